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
	}

	// One frame: the layers restart, the game runs and draws, and the requests are flushed.
	void Update() {
		req_init();
		g2d_req_init(1.0f);
		not_flip_cnt_ctrl();
		game_exec();
		req_flush(0);
	}
}
