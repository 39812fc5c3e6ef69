using UnityEngine;

public partial class gameSystem
{
	//------------------------------------------------------*
	//	ステータス画面 (menu_stat_init)						*
	//------------------------------------------------------*
	// Cancel reaches menu_stat_ret through menu_exec; here only the shown character changes,
	// by the character tabs or left/right.
	void menu_stat_ctrl(GameLib app)
	{
		int chr = app.show_chr;

		if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 0xFC000L) != 0) {
			chr = get_sc_key_idx(app.joyTrg & 0xFC000L);
		} else if ((app.joyTrg & DEF_KEY_RIGHT) != 0) {
			chr = (chr + 1) % app.player_max;
		} else if ((app.joyTrg & DEF_KEY_LEFT) != 0) {
			chr = (chr + app.player_max - 1) % app.player_max;
		}
		if (chr >= 0 && chr < app.player_max && chr != app.show_chr) {
			snd_req_sub(app, KEY_DIR_8, 1);
			app.show_chr = (sbyte)chr;
			menu_stat_img_set(app, app.scr_hensu[269 + app.show_chr]);
		}
	}

	void menu_stat_draw(GameLib app)
	{
		window_draw(app, 6, 8, 948, 74, 4, 1, 100);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		drawString_sub(app, get_chr_name(app, app.scr_hensu[269 + app.show_chr]), 480, 30, 9);
		window_draw(app, 6, 88, 948, 440, 4, 4, 100);
		ply_stat_one_draw(app, 40, 110, app.show_chr, 0, 1);
	}

	// As the equipment screen closes: back to the top menu.
	void menu_stat_ret(GameLib app)
	{
		app.sftKeyChg2 = 0;
		app.genCnt = 0;
		image_delete(app, 4);
		app.sub_cock_draw_cancel_flg = 0;
		app.menu_title = "MENU";
		app.show_chr_sel = 0;
		sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
		kill_menu();
	}

	//------------------------------------------------------*
	//	履歴 (システムメニュー)								*
	//------------------------------------------------------*
	// rireki_draw shows the message log and closes it itself; this layer waits for that.
	void menu_rireki_init(GameLib app)
	{
		rireki_init(app);
		add_menu(menu_rireki_ctrl, menu_rireki_draw, menu_rireki_ret);
	}

	void menu_rireki_ctrl(GameLib app)
	{
		if (app.rireki_disp_flg == 0) {
			kill_menu();
		}
	}

	void menu_rireki_draw(GameLib app)
	{
	}

	void menu_rireki_ret(GameLib app)
	{
		app.rireki_disp_flg = 0;
		kill_menu();
	}
}
