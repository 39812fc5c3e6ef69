using UnityEngine;

//------------------------------------------------------*
//	Unity エントリ										*
//------------------------------------------------------*
public partial class gameSystem
{
	void Awake() {
		Glb.Wk.game_system = this;
		shared_data = new SHARED_DATA();
		mem_path = Application.persistentDataPath + "/";
		app_mem_init(gameLibWork);
	}

	void Start() {
		set_screen_size();
		g2d_init(Defines.SCREEN_WIDTH, Defines.SCREEN_HEIGHT);
		game_sys_init();
		// the start-up picture init_start_draw shows on the first frame
		image_set_tbl(14);
		// fonts, resident images, then the map's own images
		for (map_img_set_cnt = Glb.Def.IMG_MAP_SET_FONT; map_img_set_cnt <= Glb.Def.IMG_MAP_SET_HIJYOU; map_img_set_cnt++) {
			map_img_set(gameLibWork);
		}
	}

	// One frame: the layers restart, the game runs and draws, and the requests are flushed.
	void Update() {
		// the boot waits for the initial data download once it has checked the free space and
		// opened the record store (gamMod 0 -> KEY_DIR_6 -> 3)
		if (data_dl_pha != 2 && gameLibWork.gamPha == 0 && gameLibWork.gamMod == 3) {
			if (data_dl_pha == 0) {
				data_dl_pha = 1;
				StartCoroutine(coroutine_data_dl_all(gameLibWork));
			}
			return;
		}
		req_init();
		g2d_req_init(1.0f);
		not_flip_cnt_ctrl();
		game_exec();
		req_flush(0);
		// a map change asks for its resources to be read again (1), or only for the field to be set up (2)
		if (coroutine_make_flg != 0) {
			coroutine_pha = coroutine_make_flg;
			coroutine_make_flg = 0;
			StartCoroutine(coroutine_map_res_read(gameLibWork));
		}
	}
}
