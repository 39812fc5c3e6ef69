/*
 * Handles the title menu, starting a new game, restoring a loaded save, the save-slot screen,
 * modal dialogs and end or warp requests raised by the game script. All state sits on the shared
 * GameLib instance. scr_flg (2000 entries) and scr_hensu (6000 entries) hold the live game, and
 * mem_flg/mem_hensu keep the copy that load_set takes and clear_save_make puts back. gamPha names
 * the phase the main loop runs next. save_item_make must run before save_item_draw, because the
 * draw reads the sav_tmp_dat and menu_one_page_data it fills. dialog is called once with the text
 * to store it, then with "rewrite" on each frame to draw it.
 */
using System;
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;
using UnityEngine.UI;


public partial class gameSystem
{
     /// <summary>
     /// Returns the result of GSYS.eulaCheck only for selections 0 to 2, which the existing comment
     /// labels start, continue and extras. Any other selection returns false without calling the
     /// check.
     /// </summary>
     private bool isChangeEulaQuestion(GameLib app, int selNum)
    {
        bool isEULA = false;
        switch (selNum)
        {
            case 0:
            case 1:
            case 2: // 旅立ち・つづきから・おまけ
                isEULA = GSYS.eulaCheck();
                break;
        }
        return isEULA;
    }

    /// <summary>
    /// Turns a title-menu selection into the next game state. Selection 1 loads, 2 to 5 jump to
    /// fixed phases with title_jump set, and every other value, 0 included, enters phase 57 with
    /// soft key 3 and a fresh cursor and selection state.
    /// </summary>
    private void changeNextPhasePhaTit(GameLib app, int selNum, bool isTitle)
    {
		// Loading first stops the BGM and sound channel 0 and frees images 1, 2, 9, 3 and 10, then
		// calls game_load with 3; not_flip_cnt is then set to 2.
		if (selNum == 1) {
			bgm_stop (app);
			snd_stop (app, 0);
			image_delete (app, 1);
			image_delete (app, 2);
			image_delete (app, 9);
			image_delete (app, 3);
			image_delete (app, 10);
			game_load(app,3);
			app.not_flip_cnt = 2;
		} else if (selNum == 3) {
			app.sftKeyChg = 0;
			app.selOpt = 0;
			app.selOptSta = 0;
			app.gamPha = KEY_DIR_3;
			app.selMnu = 8;
			app.title_jump = 1;
			app.selSys = app.selGrp = 4;
		} else if (selNum == 4) {
			// The three help indices are zeroed before phase 14 is entered.
			app.help_idx = app.help_sub_idx = 0;
			app.help_idx_sta = 0;
			app.sftKeyChg = 0;
			app.selMnu = 8;
			app.gamPha = 14;
			app.title_jump = 1;
			app.selSys = app.selGrp = 3;
		} else if (selNum == 2) {
			app.gamPha = KEY_DIR_6;
			app.selMnu = 8;
			app.title_jump = 1;
			app.selSys = app.selGrp = 1;
		} else if (selNum == 5) {
			app.gamPha = 80;
			app.title_jump = 1;
		} else {
			app.gamPha = 57;
			app.sftKeyChg = 3;
			icade_key_csr_init ();
			sel_ctrl_init (app, 1, 1, 2);
			app.genFlg = 0;
		}
	}

	/// <summary>
	/// Sets up the runtime once a save's contents are in scr_flg/scr_hensu: it rebuilds the four
	/// party names, resets map and timing state and moves on to phase 11.
	/// </summary>
	void load_set(GameLib app, bool qflg)
	{
		short i;

		for (i = 0;i < 4;i++){
			name_str_set(app, i );
		}
		app.fldNum = -1;
		app.plaNum = -1;
		app.continue_flg = 1;
		app.gamPha = 11;
		app.mini_map_pos = 255;
		app.mini_map_wait = 0;
		// Takes the snapshot of flags and variables that clear_save_make later copies back.
		for(i = 0;i < 2000;i++){
			app.mem_flg[i] = app.scr_flg[i];
		}
		for(i = 0;i < 6000;i++){
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		app.sftKeyChg = 0;
		app.title_jump = app.btl_jump = 0;
		// scr_hensu[269] is the first party slot; game_data_init sets it to character 0.
		app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
		// Play-time measuring restarts from now with no suspended time carried over.
		app.startGameTime = currentTimeMillis();
		app.suspendTime =0;
		app.map_name_idx = -1;
		app.map_name_cancel = 0;
		app.battle_flg = false;
		if(!qflg){
			// Only values 0 to 4, the five save slots listed by save_item_make, are stored in
			// sys_save[4] and written out.
			if(app.menu_sel < 5){
				app.sys_save[4] = (SByte)app.menu_sel;
				data_idx_save(app, app.sys_save,0,0,SYS_KEY_BUTTON_ON);
			}
			if (app.bk_gamPha == KEY_DIR_20)
				app.bk_gamPha = KEY_DIR_7;
		}
		// scr_flg[140] is the difficulty index that save_item_make reads back as byte 140 of a
		// save. It is copied into system save data here, as it is in game_data_init.
		app.sys_save[KEY_DIR_11] = app.scr_flg[140];

		app.keep_data_chk_start = 1;
		app.debComIdx = 0;
		msg_rireki_init(app);
	}

	/// <summary>
	/// Counts the soft-key slots whose requested value (sftKeyChg/sftKeyChg2, -1 meaning none)
	/// differs from the current one, and returns 1 only when both differ. Example: sftKeyChg 3,
	/// sftKeyNum 0, sftKeyChg2 -1 gives a count of 1 and so returns 0.
	/// </summary>
	int soft_all_chg_chk(GameLib app)
	{
		int cnt = 0;

		if ((app.sftKeyChg != -1) && (app.sftKeyNum != app.sftKeyChg))
			cnt++;
		if ((app.sftKeyChg2 != -1) && (app.sftKeyNum2 != app.sftKeyChg2))
			cnt++;
		
		if (cnt > 1)
			return 1;
		return 0;
	}

	void dialog(GameLib app, string bstr)
	{
		string str = string.Empty;
		int i;
		int x, wid;
		int ty = 0;
		// Indexed by dialogFlg-1, so dialogFlg must stay between 1 and 5. Every entry is 300.
		int[] ydat = { 300, 300, 300, 300, 300};
		int dp = 0;

		int col = 0xffffff;

		// The first call after the dialog closes marks it open as style 1 and asks that the screen
		// not be flipped.
		if(app.dialogFlg == 0){
			app.now_not_flip_flg = true;
			app.dialogFlg = 1;
		}
		_setSoftLabel(app, 1, string.Empty);
		_setSoftLabel(app, 0, string.Empty);
		// Any text other than "rewrite" is only stored, along with a joystick wait of 5 and a
		// start time, and nothing is drawn. "rewrite" draws the stored text.
		switch (bstr) {
		case "rewrite": str = app.diaStr;
			app.dialog_disp_flg = 1;
			break;

		default: app.diaStr = bstr;
			app.joy_wait = 5;
			app.diaTim = app.sysTim;
			return;
		}

		// len grows past KEY_DIR_2 only when diaSubStr has text, and that later decides whether
		// the second line is drawn. dp moves the block up 16 for a sub line and 32 when
		// dia_sub_str[0] is also set, so with both the main line sits at 300-32 = 268.
		int len = KEY_DIR_2;
		if (app.diaSubStr.Length > 0) 
		{
			len += (1 * KEY_DIR_2);
			dp = -16;
			if (app.dia_sub_str [0].Length > 0)
				dp = -32;
		}
		// In phase 0 the text goes on a black full screen, left-aligned so the widest string is
		// centred. A width of 400 gives x = (960-400)/2 = 280.
		if (app.gamPha == 0) {
			__setColor (app, 0x000000);
			_fillRect (0, 0, 960, 640);
			if (app.draw_gage_flg != 0)
			{
				draw_gage (app, app.draw_gage_len);
			}

			wid = get_str_width (str);
			if (len != KEY_DIR_10) {
				i = get_str_width (app.diaSubStr);
				if (wid < i)
					wid = i;
			}
			x = (960 - wid) / 2;
			__setColor (app, 0xffffff);
		} else {
			if (app.gamPha == KEY_DIR_SC_DN)
				gctrl_v2_ctrl_draw (app);
			else if (app.gamPha == KEY_DIR_7) {
				if (app.ttl_btl_flg) {
					draw_title (app);
					title_menu_back (app);
					menu_load_draw (app);
					title_menu_back_end (app);
				}
			}
			if (app.mnuFlg != 0)
				app.cptDrw |= app.mnuFlg;
			if (app.scr_hensu [301] != 0)
				select_shop_item (app, app.scr_hensu [301]);
			if (app.dlgDrwFlg != 0)
				app.cptDrw |= app.dlgDrwFlg;
			if (app.gamPha != KEY_DIR_7 || app.ttl_btl_flg == false)
				cock_disp (app);
			str_canvas_flush ();
			// Style 1 draws the window with no dimming. Styles 2 and 3 dim the top 534 or 464
			// pixels with translucent black, and any other style dims the whole 640.
			if (app.dialogFlg == 1) {
				window_draw (app, 8, 205, 944, 230, 1, 5, 100);
				// The animated marker cycles through patterns 355 to 359, moving one step every 4
				// ticks. diaTim 9 gives 9/4 = 2, so pattern 357.
				draw_ptn (app, 204, 860, 355 + ((app.diaTim / 4) % 5));

				x = 480;
				ty = 9;
				setShadowColor (app, 0);
				// The main text is 0xff432e unless dia_str_col_num is nonzero, in which case it is
				// white.
				col = 0xff432e;
				if (app.dia_str_col_num != 0)
					col = 0xffffff;
				app.dia_sub_str_col_num = -1;
				sys_key_req (KEY_DIR_1, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}else if(app.dialogFlg==2){
				fillRectRGB(0, 0, 960,534,0x7f000000,0,1);
				window_draw(app,8,205,944,230,1,5,100);
				draw_ptn(app,204,860,355+((app.diaTim/4)%5));
				
				x=480;
				ty=9;
				setShadowColor(app,0);
				col=0xff432e;
				if(app.dia_str_col_num!=0)col=0xffffff;
				app.dia_sub_str_col_num = -1;
				sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
			}else if(app.dialogFlg==3){
				fillRectRGB(0, 0, 960,464,0x7f000000,0,1);
				window_draw(app,8,205,944,230,1,5,100);
				draw_ptn(app,204,860,355+((app.diaTim/4)%5));
				
				x=480;
				ty=9;
				setShadowColor(app,0);
				col=0xff432e;
				if(app.dia_str_col_num!=0)col=0xffffff;
				app.dia_sub_str_col_num = -1;
				sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
			}else{
				fillRectRGB(0, 0, 960,640,0x7f000000,0,1);
				window_draw(app,8,205,944,230,1,5,100);
				draw_ptn(app,204,860,355+((app.diaTim/4)%5));
				
				x=480;
				ty=9;
				setShadowColor(app,0);
				col=0xff432e;
				if(app.dia_str_col_num!=0)col=0xffffff;
				app.dia_sub_str_col_num = -1;
				sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
			}
			// diaTim only advances in this branch, so the marker stays still in phase 0.
			app.diaTim++;
		}
		setFont(0,KEY_DIR_18);
		__setColor(app, col);
		// Outside phase 0, x is the screen centre 480 and ty 9 is passed to the draw call.
		drawString_sub(app, str, x, ydat[app.dialogFlg-1]+dp, ty);
		if(len!=KEY_DIR_2)drawString_sub(app, app.diaSubStr, x, ydat[app.dialogFlg-1]+KEY_DIR_22+dp, ty);

		// color change
		if (app.dia_sub_str_col_num == 0)  __setColor(app, 0xffd622);
		else if (app.dia_sub_str_col_num != -1)  __setColor(app, 0xffffff);
		// The extra lines take the third and fourth line positions, one KEY_DIR_22 apart, and
		// empty entries are skipped.
		for (i = 0;i < 2;i++)
		{
			if (app.dia_sub_str[i].Length > 0)
				drawString_sub(app, app.dia_sub_str[i], x, ydat[app.dialogFlg-1]+(i+2)*KEY_DIR_22+dp, ty);
		}
		setFont(0,KEY_DIR_10);

	}

	/// <summary>
	/// Builds a new game: it clears every flag and variable, sets up all eight characters from
	/// ini_ply_data, forms a one-member party and sets the starting map, items and display options.
	/// </summary>
	void game_data_init(GameLib app)
	{
		short i, j, m;

		monster_zukan_ctrl_all_init ();
		exp_event_req_flg = 0;
		app.plyIdx = 0;

		for(i = 0;i < 2000;i++){
			app.scr_flg[i] = 0;
		}
		for(i = 0;i < 6000;i++){
			app.scr_hensu[i] = 0;
		}
		sint_set(app, app.scr_hensu,308,300);
		wep_work_init(app);
		bcombo_data_init(app);
		// Each row of ini_ply_data gives column 0 (the job, as save_item_make labels variable
		// 738+k), columns 1 to 3 (stored with a stride of 4), columns 4 to 7 (starting equipment)
		// and columns 8 to 16 (bit entries).
		for(i = 0;i < 8;i++){
			app.scr_hensu[738+i] = ini_ply_data[i][0];
			app.scr_hensu[514+i] = -1;			// 頭
			app.scr_hensu[522+i] = -1;			// 体
			// 靴
			app.scr_hensu[3192 + i] = -1;
			// その他を追加
			app.scr_hensu[530 + i] = -1;
			app.scr_hensu[466 + i] = -1;
			app.scr_hensu[594 + i] = -1;
			// MISTスキル
			app.scr_hensu[1219 + i] = -1;
			// MISTアバター
			app.scr_hensu[1227 + i] = -1;
			// 召喚
			app.scr_hensu[1235 + i] = -1;
			app.scr_hensu[864+(i*4)] = ini_ply_data[i][1];
			app.scr_hensu[865+(i*4)] = ini_ply_data[i][2];
			app.scr_hensu[866+(i*4)] = ini_ply_data[i][3];
			app.scr_hensu[867+(i*4)] = -1;
			app.scr_hensu[538+i] = 0;
			app.scr_hensu[984+i] = 0;
			app.scr_hensu[992+i] = 0;
			lvup_dat_set(app, i, 2);
			app.scr_hensu[792+i] = 100;
			app.scr_hensu[800+i] = 100;

			// 装備品は武器→盾→頭→体→その他とする
			if(ini_ply_data[i][4] >= 0)item_soubi(app, 0, -1, i, ini_ply_data[i][4], 0);
			if(ini_ply_data[i][5] >= 0)item_soubi(app, 1, -1, i, ini_ply_data[i][5], 0);
			if(ini_ply_data[i][6] >= 0)item_soubi(app, 3, -1, i, ini_ply_data[i][6], 0);
			if(ini_ply_data[i][7] >= 0)item_soubi(app, 4, -1, i, ini_ply_data[i][7], 0);
			j = 0;
			// Each non-negative entry in columns 8 to 16 sets bit value+1 in the block at 602 +
			// i*KEY_DIR_1. Negative entries are skipped.
			for(m = 8;m <= 16;m++){
				if(ini_ply_data[i][m] >= 0){
					sint_bit_set(app,app.scr_hensu, 602 + (i*KEY_DIR_1), KEY_DIR_1, (ini_ply_data[i][m]+1),1);
				}
			}
			ace_skill_reset(app, i);
			// Writes the value that save_item_make reads back as the level, split across variables
			// 394+i and 1115+i.
			sint_set2(app, app.scr_hensu,394+i, 1115+i, chr_para_get(app, i, 8));
			// Variable 410+i becomes the sum of the three parts at 418, 554 and 730.
			// save_item_make adds up the same three.
			app.scr_hensu[410+i] = (Int16)(app.scr_hensu[418+i] + app.scr_hensu[554+i] + app.scr_hensu[730+i]);
			// Five attribute values per character are stored with a stride of 8, and their
			// matching counters at 426 are zeroed.
			for(j = 0;j < 5;j++){
				app.scr_hensu[896+j*8+i] = ini_zoku_data[i][j];
				app.scr_hensu[426+i+j*8] = 0;
			}
			// Only the first four characters get an entry in the name table.
			if(i < 4){
				app.ply_name_tbl[i] = chr_name_tbl[i];
				name_data_set(app, app.ply_name_tbl[i],i);
			}
			app.scr_hensu[1013+i] = 2;
			app.scr_hensu[776+i] = 3;
			app.scr_hensu[784+i] = 0;
			app.scr_hensu[768+i] = 0;
		}
		app.scr_hensu[275] = 9999;
		app.scr_hensu[293] = 9999;
		app.scr_hensu[299] = 2;
		app.scr_flg[140] = 0;
		// The difficulty flag was just reset to 0, and it is mirrored into system save data and
		// written out.
		app.sys_save[KEY_DIR_11] = app.scr_flg[140];
		data_idx_save(app, app.sys_save,0,0,SYS_KEY_BUTTON_ON);
		// Variable 260 is the map-name index shown on the save screen through quest_map_str, and
		// 1114 keeps a copy.
		app.scr_hensu[260] = 2;
		app.scr_hensu[1114] = app.scr_hensu[260];
		sint_bit_set(app, app.scr_hensu, 312, 3, 1, 1);
		map_new_set(app, 1, 2);
		// All six party slots at 269 to 274 are emptied with -1, then slot 0 is given character 0.
		for(i = 0;i < 6;i++){
			app.scr_hensu[269+i] = -1;
		}
		app.scr_hensu[269] = 0;
		app.encounter_init_flg = 1;
		app.scr_hensu[88] = 0;
		app.scr_hensu[258] = -1;
		app.scr_hensu[98] = -1;
		app.scr_hensu[393] = 0;
		app.scr_hensu[762] = 111;
		app.scr_hensu[1000] = 0;
		have_item_list_init(app);

		effect_work_init ();

		app.scr_flg[60] = 1;
		app.scr_flg[101] = 0;
		app.keep_data_chk_start = 1;
		app.ship_chk_cancel = 0;
		app.gchr_talk_id = -1;
		trap_data_init (app);

		// When sys_save[147] is set, one item 537 is added, but only if none is held.
		if (app.sys_save[147] != 0) {
			if (get_have_item_num (app, 537, 0, 0) == 0)
				item_chk (app, 537, 1);
		}

		// scr_flg[KEY_DIR_15] mirrors crack_flg as 0 or 1.
		if (shared_data.crack_flg == 0)
			app.scr_flg [KEY_DIR_15] = 0;
		else
			app.scr_flg [KEY_DIR_15] = 1;

		app.scr_hensu [59] = 0;

		// モンスター表示
		app.scr_flg [185] = 0;
		// The monster display flag becomes 2 when crack_flg is set, otherwise 1 when
		// sys_save[KEY_DIR_18] is set, otherwise 0.
		if (shared_data.crack_flg != 0)
			app.scr_flg [185] = 2;
		else if (app.sys_save [KEY_DIR_18] != 0)
			app.scr_flg [185] = 1;
		// 装備品画面
		app.scr_flg[137] = 1;
		// 仲間の並び順
		app.scr_flg [177] = 1;
	}

	/// <summary>
	/// Reads each of the five save slots and condenses it into sav_tmp_dat/sav_tmp_dat_name for the
	/// save screen. Slots 0 to 2 map to save indices 0 to 2 and slots 3 to 4 to indices 5 to 6,
	/// which are loaded from data index 2+k.
	/// </summary>
	void save_item_make(GameLib app)
	{
		int i, j, k, l, m;
		SByte[] any_buff = new SByte[(0 + 2000)];
		Int16[] any_buffS = new Int16[(0 + 6000)];
		int[] idx = {0, 5};
		Int16 wp;

		for(i = 0;i < 5;i++){
			if (i < 3)
			{
				app.menu_one_page_data[i] = string.Format("データ．{0}", get_str_large_num(app, i + 1, 1));
				k = idx[0] + i;
			}
			else
			{
				app.menu_one_page_data[i] = string.Format("データ．{0}", get_str_large_num(app, i + 1, 1));
				k = idx[1] + (i - 3);
			}
			// A loaded record holds 2000 flag bytes followed by 6000 variables as shorts.
			if (data_idx_load(app, app.any_buff, 2 + k, (0 + 14000)) > 0)
			{
				data_move_byte2byte (any_buff, app.any_buff, 0, 0, (0 + 2000));
				data_move_byte2short (any_buffS, app.any_buff, 0, (0 + 2000), (0 + 6000));

				// Bit 0 marks the slot as present, and bits 1 to 2 keep the two low bits of
				// variable 90. A value of 2 gives 1|(4&6) = 5, which save_item_draw reads as
				// edition 2.
				app.sav_tmp_dat [i] [0] = (Int16)(1 | ((any_buffS [90] << 1) & 6));
				app.sav_tmp_dat [i] [1] = (SByte)any_buffS [260];
				app.sav_tmp_dat [i] [2] = any_buffS [284];			// play_h
				// Packs variable 285 into two bytes for save_item_draw: the quotient by 60 goes in
				// the high byte and the remainder in the low byte. 185 becomes (3<<8)|5 = 773,
				// which draws as 3 and 5.
				app.sav_tmp_dat [i] [3] = (Int16)((any_buffS [285]/60) << 8 | (any_buffS [285]%60));	// play_s
				app.sav_tmp_dat [i] [4] = any_buffS [765];			// QuestNo
				app.sav_tmp_dat [i] [5] = 0;
				app.sav_tmp_dat [i] [6] = any_buffS [308];
				app.sav_tmp_dat [i] [7] = any_buffS [309];
				app.sav_tmp_dat [i] [USER_KEY_BUTTON_MAX] = any_buff[140];

				// Only party entries with character index 0 to 5 get stats and a name. Other
				// values keep just the raw index.
				for(j = 0;j < 6;j++){
					k = app.sav_tmp_dat[i][8+j] = any_buffS[269+j];
					if((k >= 0)&&( k < 6)){
						app.sav_tmp_dat[i][16+j] = any_buffS[738+k];	// 職業
						sint_set2(app,app.sav_tmp_dat[i], KEY_DIR_10 +j, 89 +j,sint_get2(app,any_buffS,394+k, 1115+k));	// レベル
						app.sav_tmp_dat[i][KEY_DIR_18+j] = any_buffS[410+k];			 // HP
						app.sav_tmp_dat[i][KEY_DIR_26+j] = any_buffS[1040+k];			// LP

	                    sint_set2(app, app.sav_tmp_dat[i], KEY_DIR_SHARP + j, 97 + j, (sint_get2(app, any_buffS, 402 + k, 1123 + k) + sint_get2(app, any_buffS, 546 + k, 1131 + k) + sint_get2(app, any_buffS, 722 + k, 1139 + k)));

						// 合計LP
						app.sav_tmp_dat [i] [KEY_DIR_MAX + j] = (Int16)(any_buffS [418 + k] + any_buffS [554 + k] + any_buffS [730 + k]);

		               // 現在攻撃
                        app.sav_tmp_dat[i][105 + j] = any_buffS[800 + k];
		               // 現在防御
                        app.sav_tmp_dat[i][113 + j] = any_buffS[792 + k];

						// Character 0 has no entry in the KEY_DIR_25 table, so its slot is set to
						// 0 and character k reads entry KEY_DIR_25+k-1.
						if(k == 0)
							app.sav_tmp_dat[i][65+j] = 0;
						else
							app.sav_tmp_dat[i][65+j] = any_buffS[KEY_DIR_25+k-1];	// 寄生モンスター
						app.sav_tmp_dat_name[i][j] = string.Empty;

						for(l = 0;l < 10;l++){
                            // Names are ten little-endian 16-bit indices into name_str_tbl,
                            // starting at byte 1352 + k*20 of the flag area (k 2 gives byte 1392).
                            // Entries of -1 are skipped.
                            m = 1352 + k * 10 * 2;
							wp =(Int16)((any_buff[m + l * 2] & 0xff) | ((any_buff[m + l * 2 + 1] & 0xff)<<8));
							if(wp != -1)
								app.sav_tmp_dat_name[i][j] += name_str_tbl[wp];
						}
					}
				}
			}
			else
			{
				// An empty slot is marked not present, with map index 47 and difficulty column 1.
				app.sav_tmp_dat [i] [0] = 0;
				app.sav_tmp_dat [i] [1] = 47;
				app.sav_tmp_dat [i] [USER_KEY_BUTTON_MAX] = 1;
			}
		}
	}

	/// <summary>
	/// Draws one save slot's page at x,y. The action button and party cards appear only while the
	/// menu is not sliding, and the cards only for the selected slot.
	/// </summary>
	void save_item_draw(GameLib app, int idx, int x, int y, int sel)
	{
		int i, j, k, l, m, step;
		int[] xtbl = {396,318,238,160,80};
		int wx;

		if(app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0)
		{
			wx = 8;
			__setColor(app, 0x949494);
			setShadowColor(app, 0);
			int rate = 50;
			// The button is drawn at 50% in grey unless saving (selSys 0) or the selected slot has
			// data.
			if(app.selSys==0 || app.sav_tmp_dat[sel][0]!=0){
				wx=KEY_DIR_2;
				__setColor(app, 0xffffff);
				rate = 100;
				if (app.sys_save[KEY_DIR_17] != 0) {
					if (app.sys_menu_pha == KEY_DIR_11 || app.sys_menu_pha == KEY_DIR_7)
						wx |= (1 << 14);
					__setColor(app, 0xffff00);
				}  
			}

			window_draw (app, 326, y + 354, 310, 70, wx, 3, rate);
			// The touch area for the button is registered only in these phase and menu-phase
			// pairs, and only while genCnt is 0.
			if ( ( (app.gamPha == KEY_DIR_7) || (app.gamPha == KEY_DIR_SC_DN) || (app.gamPha == KEY_DIR_20)
				&& app.sys_menu_pha == KEY_DIR_7) 
				|| ((app.gamPha == KEY_DIR_11 || app.gamPha == KEY_DIR_SC_DN)
				&& app.sys_menu_pha == KEY_DIR_11) || (app.gamPha == KEY_DIR_2)) {
				if (app.genCnt == 0) {
					sys_key_req (KEY_DIR_4, 326, y + 354, 310, 70, 1, 2);	
				}
			}

			drawString_sub(app, app.selSys==1?"ロードをする":"セーブをする", x, y+354+KEY_DIR_11, 9);
		}

		__setColor(app, 0xffffff);
		setShadowColor(app, 0);

		step = 8;
		if(app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0 && idx == sel)
		{
			if(app.sav_tmp_dat[sel][0] != 0)
			{
				j = 0;
				// Counts the filled entries among the first four party slots and uses the count to
				// pick the first card's x from xtbl. Two members start at 318, so the 158-wide
				// cards sit at 318 and 476.
				for(k = 0;k < 4;k++){
					if(app.sav_tmp_dat[idx][8+k] >= 0)j++;
				}
				for(k = 0;k < 4;k++){
					l = xtbl[j-1]+k*158;
					m = 538;
					i = app.sav_tmp_dat [idx] [8+k];
					if(i >= 0)
					{
						app.save_item_chr_idx = (Int16)k;
						ply_stat_one_draw(app, l, m, i, 10, 0);
						window_draw(app, l, m, 158, 92, KEY_DIR_2, 11, 100);
					}
				}
			}
		}

		__setColor(app, 0xffb000);
		setShadowColor(app, 0);
		drawString_sub(app, app.menu_one_page_data[idx], x, y+64, 9);
		drawString_sub(app, "進行中のＳＴＯＲＹ", x, y+150, 9);
		drawString_sub(app, "プレイ時間", x, y+278, 9);

		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		if(app.sav_tmp_dat[idx][0] != 0)
		{
			drawString_sub(app, quest_map_str[app.sav_tmp_dat[idx][1]], x, y+98, step|1);
			draw_ptn(app, 263, x + 0x16c - KEY_DIR_9 + (96-180), y + 356-7);
			__setColor(app, 0xffffff);
			// Joins the two halves read from variables 308 and 309, the pair game_data_init fills
			// with sint_set, into one number and draws it.
			draw_kazu_str_sub(app, (app.sav_tmp_dat [idx] [7] & 0xffff) << KEY_DIR_2 | (app.sav_tmp_dat [idx] [6] & 0xffff), 1, x + 0x16c - KEY_DIR_9 + (96), y + 356, 1, 8, KEY_DIR_5);
			__setColor(app, 0xffffff);
			// The quest is shown by its place in its type's order table plus one, not by its raw
			// number.
			if(app.sav_tmp_dat[idx][4] >= 0)
			{
				i = get_quest_type(app, app.sav_tmp_dat[idx][4]);
				j = Array.IndexOf(quest_narabi_tbl[i], app.sav_tmp_dat[idx][4]);
			drawString_sub(app, "ＮＯ．" + get_str_large_num(app, j+1, 1), x, y+184, 9);
				drawString_sub(app, get_pname_chg(app, quest_name_tbl[app.sav_tmp_dat[idx][4]]), x, y+218, 9);
			}
			time_draw(app, x+66, y+302, 1, app.sav_tmp_dat[idx][2], (app.sav_tmp_dat[idx][3] >> 8) & 0xff, app.sav_tmp_dat[idx][3] & 0xff);
			__setColor(app, 0xffb000);
			// Takes the edition from bits 1 to 2 of the header: 1 or 3 draws ◆ (旅版), 2 draws ■
			// (冒険版) and 0 draws nothing.
			if (((app.sav_tmp_dat[idx][0] & 6) >> 1) == 1 || ((app.sav_tmp_dat[idx][0] & 6) >> 1) == 3)	// 旅版
				if (idx < 3)
					drawString_sub(app, "◆", x-100, y+64, step);
				else
					drawString_sub(app, "◆", x-100, y+64, step);
			else if (((app.sav_tmp_dat[idx][0] & 6) >> 1) == 2)	// 冒険版
				if (idx < 3)
					drawString_sub(app, "■", x-100, y+64, step);
				else
					drawString_sub(app, "■", x-100, y+64, step);
			// The difficulty text comes from option row opt_dat_idx_nor[6], indexed by the saved
			// difficulty.
			i = opt_dat_idx_nor[6];
			setFont(0, KEY_DIR_10);
			drawString_sub(app, "難易度：", x-480+KEY_DIR_16, y+356, step);
			__setColor(app, 0xffffff);
			drawString_sub(app, opt_dat_str[i][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]], x-480+KEY_DIR_16+get_str_width("難易度："), y+356, step);
		}
		else
		{
			// A slot with no data shows dashes and a time drawn from -1 values.
			drawString_sub(app, "－－－－－－－－－－", x, y+218, 9);
			time_draw(app, x+66, y+302, 1, -1, -1, -1);
		}
	}

	/// <summary>
	/// Makes the post-clear save state: it puts back the snapshot from load_set, then sets the
	/// clear flags, clear count and starting values.
	/// </summary>
	void clear_save_make(GameLib app)
	{
		Int16 i;

		// Any changes made since the load are overwritten by the snapshot.
		for(i = 0;i < 2000;i++){
			app.scr_flg[i] = app.mem_flg[i];
		}
		for(i = 0;i < 6000;i++){
			app.scr_hensu[i] = app.mem_hensu[i];
		}

		app.scr_flg[KEY_DIR_MAX] = 0;			// クリア済
		mon_zukan_set(app,226,1);
		monster_zukan_info_set(app, 266, 2);

		app.scr_hensu[3190]++;			// クリア回数
		app.scr_flg[60] = 1;			// アカシック有効
		app.scr_hensu[88] = 4;			// アカシックの力
		// These store 60*39 = 2340 and 20*99 = 1980.
		app.scr_hensu[294] = 60*39;		// 砂時計
		app.scr_hensu[295] = 20*99;		// 砂時計
		app.scr_hensu[1110] = 3;		// 引継度INDEX
		app.scr_hensu[299] = 1;
		app.scr_hensu[260] = KEY_DIR_23;
		app.scr_hensu[300] = 0;
		app.scr_flg[178] = 0;
		app.scr_hensu[KEY_DIR_MAX] = 1;
		app.scr_flg[83]=1;
		app.scr_flg[416]=2;
		app.scr_flg[538]=2;
		app.scr_flg[539]=1;
		app.scr_hensu[136] = KEY_DIR_1;
		app.scr_hensu[KEY_DIR_7] = 65;
		// Value 1 puts edition bits 1 into the save header, so the slot draws ◆.
		app.scr_hensu[90] = 1;
	}

	/// <summary>
	/// Acts on the request code in scr_hensu[6]. 0 does nothing and 8 is turned into 3 for the next
	/// call. Any other code clears both soft keys, fills the screen, frees control images and then
	/// chooses the next phase.
	/// </summary>
	void game_end_chk(GameLib app)
	{
		if(app.efe_wait_pha == 1)return;		// エフェクトの変わり目はスルー

		if(app.scr_hensu[6] == 8) {
			app.scr_hensu[6] = 3;
		}else if(app.scr_hensu[6] != 0){
			_setSoftLabel(app, 1, "");
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			_setSoftLabel(app, 0, "");
			app.sftKeyChg=-1;
			app.sftKeyNum = 0;

			// Sound channel 0 stops unless the code is 6, or the code is 10 while in phase
			// KEY_DIR_SC_DN.
			if((app.gamPha != KEY_DIR_SC_DN) || ((app.scr_hensu[6] != 10) && (app.scr_hensu[6] != 6)))
			{
				if (app.scr_hensu[6] != 6)
					snd_stop (app, 0);
			}
			// The screen is filled white when scr_flg[101] is 2, otherwise black.
			if(app.scr_flg[101] == 2)
				__setColor(app, 0xffffff);
			else
				__setColor(app, 0x000000);
			_fillRect(0, 0, 960, 640);
			ctl_img_free(app);
			// In phase 13, any code but 6 resets the field and place numbers to -1 and clears flag
			// KEY_DIR_1.
			if(app.gamPha == 13 && app.scr_hensu[6] != 6){
				app.fldNum = -1;
				app.plaNum = -1;
				app.scr_flg[KEY_DIR_1] = 0;
			}
			if(app.scr_hensu[6] == 7){
				app.gamPha = KEY_DIR_30;
				app.sftKeyChg = KEY_DIR_4;
				app.sftKeyChg2 = 0;
				app.credit_idx = 0;
				shared_data.sys_window_flg |= KEY_DIR_18;
				app.genCnt = KEY_DIR_16;
			}else if(app.scr_hensu[6] == 10){
				app.gamPha = KEY_DIR_29;
				app.proPha = 0;
				shared_data.key_spr_not_draw = 1;
				image_ptn_set_name_png(app, "set1", 1, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);
			}else if(app.scr_hensu[6] == 1){
				app.gamPha = 5;
			}else if(app.scr_hensu[6] == 2){
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
					app.worpWalk = 4;
					app.gamPha = 11;
			}else if(app.scr_hensu[6] == 6){
				// worpMap holds the entry point in its low 2 bits and the map in bits 2 to 7. 41
				// gives entry point 1 and map 10.
				short spln = (short)(app.worpMap & 3);
				short wbmp = (short)((app.worpMap & 252)>>2);
                worp_char_make_set(app);
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				// Warping to the current map and entry point with no reload request goes to phase
				// 12 and skips the map reload.
				if(app.scr_hensu[299] == wbmp && app.scr_hensu[300] == spln && app.map_reload_flg == 0){
					app.gamPha = 12;	// 同じ座標へのワープ
					app.niku_reset_cancel_flg = 1;
					coroutine_make_flg = 2;
				}else{
					if(app.scr_hensu[299] == KEY_DIR_20)set_map_pos(app, wbmp);
					if(app.scr_hensu[299] == 1 && wbmp == 0)app.home_flg=1;
					if(app.scr_hensu[299] == 0 && wbmp == 1)random_quest_set(app, 0);
	            	app.scr_flg[KEY_DIR_1] = 0;
					app.scr_hensu[299] = wbmp;
					app.scr_hensu[300] = spln;
					app.scr_hensu[5802]=wbmp;
					app.gamPha = 11;
					app.map_reload_flg = 0;
	                if (app.worp_name_bk != -1)
	                {
	                    app.scr_hensu[260] = app.worp_name_bk;
	                    // For an integer this passes only when the value is 1, and only then is
	                    // 1114 updated.
	                    if ((app.scr_hensu[260] <= 1) && (app.scr_hensu[260] > 0))
	                        app.scr_hensu[1114] = app.scr_hensu[260];
	                }
	                // A saved bit is stored in 268 and set in the bit block at 312 if it is not
	                // already set.
	                if (app.worp_bit_bk > 0)
	                {
	                    app.scr_hensu[268] = app.worp_bit_bk;
	                    if (sint_bit_get(app, app.scr_hensu, 312, 3, (Int16)(app.worp_bit_bk)) == 0)
	                        sint_bit_set(app, app.scr_hensu, 312, 3, (Int16)(app.worp_bit_bk), 1);
	                }
				}
                // The warp backups go back to -1 so a later warp does not apply them again.
                app.worp_name_bk = -1;
                app.worp_bit_bk = -1;
				app.scr_flg[59] = 0;
                app.scr_flg[KEY_DIR_MAX] = 0;		// 帰還不可
				app.worpWalk = 4;
			}else{
				// Codes with no branch of their own, 3 included, only reset not_flip_cnt after the
				// common clearing.
				app.not_flip_cnt = 0;
			}
		}
	}
}
