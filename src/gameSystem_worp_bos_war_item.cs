/*
 * Provides per-frame helpers for one partial game class: equipment timers that spend a shared
 * counter, snapping and comparing character positions, moving characters to new map positions,
 * starting events on contact, and a timed pickup with its on-screen bar. All state lives in the
 * GameLib object passed to each method, mostly in the scr_hensu array and the per-character gchr_
 * arrays, with indices below 2 also keeping fixed-point positions in ply_fmov_x/y.
 * worp_pos_para_set either loads table-driven transfer data or moves the character through
 * gctrl_chara_worp. ply_getItem_chk hands timed pickups to bos_war_item_get, whose timer
 * bos_war_item_ctrl counts down and bos_war_item_spc_chk reads while it runs.
 */
using System;

public partial class gameSystem {

	/******************/
	/*ブーツ機能処理 */

	int speed_max_chk(GameLib app){
		// Returns 1 when sys_save[9] is nonzero, boots_chk reports active, or column 2 of the
		// active pickup is positive, and 0 otherwise; short-circuit evaluation means boots_chk,
		// which writes boots_time, runs only when sys_save[9] is 0.
		int		chk = 0;
		if (app.sys_save[9] != 0 || boots_chk(app) != false || bos_war_item_spc_chk(app,2) > 0){
			chk = 1;
		}
		return chk;
	}

	void boots_ctrl(GameLib app){
		int		time;
		int		now_ply = -1;
		int		ipm_tim;
		
		now_ply = app.scr_hensu[KEY_DIR_1+254+app.plyIdx];
		// The counter at KEY_DIR_1+3707+now_ply is what this timer spends; nothing happens while
		// it is 0 or less.
		if (app.scr_hensu[KEY_DIR_1+3707+now_ply] > 0){
			time = app.boots_time;
			// A positive boots_time is a countdown in progress; at 0 it is reloaded from the
			// 0xf000 equipment value times 6, e.g. 5 gives 30 calls.
			if (time > 0){
				ipm_tim = soubi_status_chk(app,app.plyIdx,0xf000);
				// If the equipment value has dropped to 0, the countdown is cleared without
				// spending the counter.
				if (ipm_tim == 0){
					time = 0;
				}else{
					time --;
					// The counter loses one unit when the countdown hits zero, unless the pickup's
					// column 2 is nonzero; e.g. counter 3 and time 1 give time 0 and counter 2,
					// and the next call reloads the time.
					if (time <= 0 && bos_war_item_spc_chk(app,2) == 0){
						app.scr_hensu[KEY_DIR_1+3707+now_ply] -= 1;
						if (app.scr_hensu[KEY_DIR_1+3707+now_ply] < 0){
							app.scr_hensu[KEY_DIR_1+3707+now_ply] = 0;
						}
					}
				}
			}else{
				time = soubi_status_chk(app,app.plyIdx,0xf000);
				time *= 6;
			}
			app.boots_time = time;
		}
	}

	/// <summary>
	/// Same reload as boots_ctrl but never counts down or spends; active when the counter is
	/// positive and either the timer is positive or chk_ply_spc with 8 is nonzero.
	/// </summary>
	bool boots_chk(GameLib app){
		bool	chk_flg = false;
		int		time;
		int		now_ply = -1;
		
		now_ply = app.scr_hensu[KEY_DIR_1+254+app.plyIdx];
		if (app.scr_hensu[KEY_DIR_1+3707+now_ply] > 0){
			time = app.boots_time;
			if (time > 0){
				if (soubi_status_chk(app,app.plyIdx,0xf000) == 0){
					time = 0;
				}
			}else{
				time = soubi_status_chk(app,app.plyIdx,0xf000);
				time *= 6;
			}
			
			app.boots_time = time;
			if (time > 0 || chk_ply_spc(app,app.plyIdx,8) != 0){
				chk_flg = true;
			}
		}
		if (chk_flg == true)
		{
			// An active result is still forced to false while scr_msg_wait is 3 or Scr_lock_chk is
			// true, the same gate bos_war_item_ctrl_now uses.
			if (app.scr_msg_wait == 3 || Scr_lock_chk(app) != false){
				chk_flg = false;
			}
		}
		return chk_flg;
	}

	bool spike_chk(GameLib app)
	{
		bool	chk_flg		= false;
		int		time;
		int		now_ply = -1;
		now_ply = app.scr_hensu[KEY_DIR_1+254+app.plyIdx];
		// This timer charges up front: with spike_time at 0 the cost is the 0xd000 equipment value
		// times 5, and it is paid and becomes the duration only when the counter holds at least
		// that much; e.g. value 4 costs 20, counter 25 becomes 5, while counter 15 leaves time 0
		// and pays nothing.
		if (app.spike_time == 0){
			time = soubi_status_chk(app,app.plyIdx,0xd000);
			if (time > 0){
				time *= 5;
				if (app.scr_hensu[KEY_DIR_1+3707+now_ply] < time){
					time = 0;
				}
				app.scr_hensu[KEY_DIR_1+3707+now_ply] -= (short)(time);
				if (app.scr_hensu[KEY_DIR_1+3707+now_ply] < 0){
					app.scr_hensu[KEY_DIR_1+3707+now_ply] = 0;
				}
			}
			app.spike_time = time;
		}else{
			// A timer already running makes the result true whatever the checks below find.
			chk_flg = true;
		}
		// This countdown also runs in the same call as a fresh charge, so a new timer of 20 is
		// stored as 19.
		time = app.spike_time;
		if (time > 0){
			if (soubi_status_chk(app,app.plyIdx,0xd000) == 0){
				time = 0;
				app.spike_time = time;
			}else{
				time--;
				app.spike_time = time;
			}
		}
		// chk_ply_spc with 6 makes the result true even when no timer runs.
		if (time > 0 || chk_ply_spc(app,app.plyIdx,6) != 0){
			chk_flg = true;
		}
		return chk_flg;
	}

	/******************/
	/*ブーツ機能処理 ここまで */

	void srip_spc_key_set(GameLib app){

		app.not_srip_cnt = 0;

		// Only while worpWalkOld is 0 or less is any key written; not_srip_cnt is cleared either
		// way.
		if (app.worpWalkOld <= 0){
			long	key_wk = 0x00L;
			// Maps gchr_move_muki 0..7 to move key bits, with 4..7 each combining two single bits;
			// 127 and any value not listed leave key_wk at 0.
			switch (app.gchr_move_muki[app.plyIdx]){
				case 127 :	break;
				case 0 :	key_wk = 0x40; break;
				case 1 :	key_wk = 0x01; break;
				case 2 :	key_wk = 0x80; break;
				case 3 :	key_wk = 0x08; break;
				case 4 :	key_wk = 0x40+0x01; break;
				case 5 :	key_wk = 0x80+0x01; break;
				case 6 :	key_wk = 0x80+0x08; break;
				case 7 :	key_wk = 0x40+0x08; break;
			}
			// joy_memo of -1 skips everything; move bits in joy_memo win outright; otherwise
			// key_wk must be nonzero and joy_chk or joySripKey must hold move bits, joy_chk is
			// preferred over key_wk, and joy takes the chosen value. Every branch that sets a key
			// clears joySripKey.
			if (app.joy_memo != (-1)){
				if (( app.joy_memo & DEF_KEY_MOVE ) != 0){
					// The third argument uses integer division, e.g. cel_move_cnt 4 makes the
					// divisor 60/4 = 15.
					spc_key_set(app,app.joy_memo & DEF_KEY_MOVE,(int)(KEY_ALL_WORK_IDX / (60 / cel_move_cnt)),1);
					app.joySripKey = 0;
				}
				else if (key_wk != 0){
					if ((( app.joy_chk & DEF_KEY_MOVE ) != 0) || (( app.joySripKey & DEF_KEY_MOVE ) != 0)){
						if ((( app.joy_chk & DEF_KEY_MOVE ) != 0)){
							spc_key_set(app,app.joy_chk & DEF_KEY_MOVE,(int)(KEY_ALL_WORK_IDX / (60 / cel_move_cnt)),1);
							app.joy = app.joy_chk;
							app.joySripKey = 0;
						}
						else{
							spc_key_set(app,key_wk & DEF_KEY_MOVE,(int)(KEY_ALL_WORK_IDX / (60 / cel_move_cnt)),1);
							app.joy = key_wk;
							app.joySripKey = 0;
						}
					}
				}
			}
		}
	}
	void ply_pos_correct(GameLib app,int num,int spd){

		int		sa,ta;

		// Snaps each axis toward zero onto a multiple of spd, capped at 60/cel_move_cnt; spd must
		// be nonzero. E.g. spd 6 and x 125 give remainder 5 and x 120.
		if (spd > 60/cel_move_cnt){
			spd = 60/cel_move_cnt;
		}
		sa = app.gchr_x[num] % spd;
		ta = app.gchr_y[num] % spd;
		if (sa != 0){
			// The remainder comes from gchr_x but is subtracted from gchr_object_x, and gchr_x
			// takes that result; the fixed-point copy is the value shifted left 16.
			app.gchr_x[num] = app.gchr_object_x[num] -= (short)sa;
			app.ply_fmov_x[num] = app.gchr_x[num]<<16;
		}
		if (ta != 0){
			app.gchr_y[num] = app.gchr_object_y[num] -= (short)ta;
			app.ply_fmov_y[num] = app.gchr_y[num]<<16;
		}
	}



	sbyte line_hit_chk(GameLib app,int num,int chkNum){

		int		chr_done;
		int		chr_dtwo;
		int		trg_x,trg_y;
		
		// Tests where chkNum's centre lies against num's box; num uses gchr_x/y while chkNum uses
		// gchr_object_x/y.
		chr_done = app.gchr_atr_size_x[num]-1;
		chr_dtwo = app.gchr_atr_size_y[num]-1;
		trg_x = app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum]/2);
		trg_y = app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum]/2);
		
		// When the centre's x is inside num's span: 1 if num is at or below chkNum's bottom row, 3
		// if num's bottom is at or above chkNum's top, otherwise -1 without trying the y test.
		// E.g. num at y 100 and chkNum at y 50, both 24 high: 100 >= 73 gives 1.
		if ((app.gchr_x[num] <= trg_x) && ((app.gchr_x[num]+chr_done) >=trg_x)){
			if (app.gchr_y[num] >= (app.gchr_object_y[chkNum]+(app.gchr_atr_size_y[chkNum]-1))){
				return (sbyte)1;
			}
			if ((app.gchr_y[num]+chr_dtwo) <= (app.gchr_object_y[chkNum])){
				return (sbyte)3;
			}
		}else
		if ((app.gchr_y[num] <= trg_y) && ((app.gchr_y[num]+chr_dtwo) >=trg_y)){
			if (app.gchr_x[num] >= (app.gchr_object_x[chkNum]+(app.gchr_atr_size_x[chkNum]-1))){
				return (sbyte)2;
			}
			if ((app.gchr_x[num]+chr_done) <= (app.gchr_object_x[chkNum])){
				return (sbyte)0;
			}
		}
		return (sbyte)-1;

	}
	
	sbyte move_muki_get(GameLib app,Int16 srcX,Int16 srcY,Int16 dstX,Int16 dstY)
	{
		Int16	x,y;
		sbyte	muki;
		// Absolute differences pick the dominant axis; ties and identical points take the
		// horizontal branch, so equal points give 0.
		x = (Int16)(dstX-srcX);
		y = (Int16)(dstY-srcY);
		if (x < 0){
			x *= (-1);
		}
		if (y < 0){
			y *= (-1);
		}
		
		// E.g. src (0,0) and dst (5,-9): 5 < 9 and dstY is not greater, so 1.
		if (x < y){
			if (dstY > srcY){
				muki = (sbyte)3;
			}else{
				muki = (sbyte)1;
			}
		}else{
			if (dstX < srcX){
				muki = (sbyte)2;
			}else{
				muki = (sbyte)0;
			}
		}
		return muki;
	}
	
	sbyte move_muki_get2(GameLib app,Int16 srcX,Int16 srcY,Int16 dstX,Int16 dstY)
	{
		Int16	x,y;
		sbyte	muki;
		x = (Int16)(dstX-srcX);
		y = (Int16)(dstY-srcY);
		if (x < 0){
			x *= (-1);
		}
		if (y < 0){
			y *= (-1);
		}

		// Any move with both components nonzero takes 4..7 from the signs alone, whatever the
		// sizes; e.g. (0,0) to (1,-30) gives 4. Purely axial moves fall back to the 0..3 rule, the
		// same values srip_spc_key_set maps to keys.
		if (x != 0 && y != 0){
			if (dstY > srcY){
				if (dstX < srcX){
					muki = (sbyte)6;
				}else{
					muki = (sbyte)7;
				}
			}else{
				if (dstX < srcX){
					muki = (sbyte)5;
				}else{
					muki = (sbyte)4;
				}
			}
		}else{
			if (x < y){
				if (dstY > srcY){
					muki = (sbyte)3;
				}else{
					muki = (sbyte)1;
				}
			}else{
				if (dstX < srcX){
					muki = (sbyte)2;
				}else{
					muki = (sbyte)0;
				}
			}
		}
		return muki;
	}

	/* マップチェンジ時の各パラメータ設定処理 */
	void worp_pos_para_set(GameLib app,int num){

		int		ms_cnt;
		int		chk_cnt;
		int		ms_para;
		int		snd_wk;

		int		nx;
		int		ny;
		int		para;
		int		change_muki_flag = 0;
		int		ply_muki;
		int		i;
		int		ev;

		// For indices below 2 nothing happens while that slot's KEY_DIR_1+254 entry is negative.
		if (num < 2){
			if (app.scr_hensu[KEY_DIR_1+254+num] < 0){
				return;
			}
		}

		if (num == app.old_ply_act_num){
			app.old_ply_act_num = -1;
		}

		// Pixels become 60-pixel cells, e.g. x 130 is cell 2.
		nx = app.gchr_x[num]/60;
		ny = app.gchr_y[num]/60;

		// Packs the low six bits of scr_hensu[299], shifted by two, with scr_hensu[300]; e.g. 5
		// and 1 give 21.
		ev = ((app.scr_hensu[299]&0x3f)<<2) | app.scr_hensu[300];

		// Counts rows before the -1 in column 0.
		for (i = 0;fall_area_tbl[i][0] != -1;i++){
			;
		}

		chk_cnt = 0;
		// Takes the first row whose column 4 equals ev, whose inclusive cell box in columns 0..3
		// holds (nx,ny) and whose column 5 is 0; with no match chk_cnt equals the row count, so
		// fall_worp_tbl needs a row at that index.
		for ( chk_cnt = 0;chk_cnt < i;chk_cnt++){
			if (ev == fall_area_tbl[chk_cnt][4] &&
					nx >= fall_area_tbl[chk_cnt][0] && ny >= fall_area_tbl[chk_cnt][1] &&
					nx <= fall_area_tbl[chk_cnt][2] && ny <= fall_area_tbl[chk_cnt][3] &&
					fall_area_tbl[chk_cnt][5] == 0){
				break;
			}
		}

		app.makParCnt = fall_worp_tbl[chk_cnt][0];
		// A nonzero scr_hensu[3703] is used up here: it clears bit 0x2 of scr_hensu[3700] unless
		// bit 64 is set, and later sets mst_lok_fall for a type 0 transfer.
		if (app.scr_hensu[3703] != 0){
			app.scr_hensu[3703] = 0;
			if ((app.scr_hensu[3700] & 64) == 0){
				app.scr_hensu[3700] &= ~0x2;
			}
			change_muki_flag = 1;
		}

		if (app.makParCnt > 0){
			for (para = 0;para < 3;para++){
				app.makParDat[para] = fall_worp_tbl[chk_cnt][para+1];
			}
			// Column 4 is packed: bits 2..7 go to makParDat[3] and the low two bits to
			// makParDat[4], since para is 3 after the loop; e.g. 0x1D gives 7 and 1, and makParCnt
			// becomes 5.
			if (app.makParCnt > 3){
				snd_wk = fall_worp_tbl[chk_cnt][para+1];
				ms_para = snd_wk&0x3;
				ms_cnt = (snd_wk>>2)&0x3f;
				app.makParDat[para] = (Int16)ms_cnt;
				app.makParDat[para+1] = (Int16)ms_para;
				app.makParCnt = 5;
			}
			// Type 0 hands over through scr_hensu[11], [3] and [0]; other types only gain
			// KEY_DIR_2 in their flags.
			if (app.gchr_char_type[num] == 0){
				if ((app.scr_hensu[3700] & 8) != 0){
					app.gchr_flg[app.ply_act_num] |= KEY_DIR_2;
					app.old_ply_act_num = -1;
				}
				app.scr_hensu[11] = (Int16)num;
				app.scr_hensu[3] = KEY_DIR_MENU;
				app.scr_hensu[0] = 1;
				if (change_muki_flag != 0){
					app.mst_lok_fall = 1;
				}
			}else{
				app.gchr_flg[num] |= KEY_DIR_2;
			}
		}else{
			// Direct move: other types go to gchr_make_x/y, while type 0 goes to its stored
			// scr_hensu[3732+num]/[3734+num] position with ply_ent_flg 3, which in
			// gctrl_chara_worp stores positions but skips the worpWalk step.
			app.ply_ent_flg = 0;
			nx = app.gchr_make_x[num];
			ny = app.gchr_make_y[num];
				
			if (app.gchr_char_type[num] == 0){
				app.ply_ent_flg = 3;
				nx = app.scr_hensu[3732+num];
				ny = app.scr_hensu[3734+num];

			/* --------------------------- */
			/*	マップ移動時に固定ダメージを 	*/
			/* --------------------------- */
				ms_para = 0;
				// Takes 5% of the value at scr_hensu[3720+slot] from HP, leaving HP at 1 or more;
				// e.g. 250 costs 12. A slot outside 0..1 costs nothing.
				chk_cnt = app.scr_hensu[KEY_DIR_1+254+num];
				if (chk_cnt >= 0 && chk_cnt < 2){
					ms_para = app.scr_hensu[3720+chk_cnt]*5/100;
				}
				app.gchr_hp[num] -= (Int16)ms_para;
				if (app.gchr_hp[num] <= 0){
					app.gchr_hp[num] = 1;
				}
				if ((app.scr_hensu[3700] & 128) != 0){
					// Bit 128 charges the other index too; + binds tighter than &, so num 0 gives
					// 1 and 1 gives 0.
					ply_muki = num + 1 & 0x1;
					chk_cnt = app.scr_hensu[KEY_DIR_1+254+ply_muki];
					if (chk_cnt >= 0 && chk_cnt < 2){
						ms_para = app.scr_hensu[3720+chk_cnt]*5/100;
						app.gchr_hp[ply_muki] -= (Int16)ms_para;
						if (app.gchr_hp[ply_muki] <= 0){
							app.gchr_hp[ply_muki] = 1;
						}
					}
				}

				app.cptDrw |= 2;
				// The current player is not moved here: the target waits in worpPosX/Y, worpMuki
				// and worpMap and scr_hensu[6] becomes 6, while any other type 0 character moves
				// at once.
				if (num == app.plyIdx){
					app.worpPosX = nx;
					app.worpPosY = ny;
					app.worpMuki = app.gchr_muki[num];
					app.worpMap = app.scr_hensu[3730+app.plyIdx];
					app.scr_hensu[6] = 6;
					app.local_map_jmp = -1;
				}else{
					gctrl_chara_worp(app,num,(Int16)nx,(Int16)ny,app.gchr_muki[num]);
				}
				
			}else{
				gctrl_chara_worp(app,num,(Int16)nx,(Int16)ny,app.gchr_muki[num]);
			}
			sp_chr_hensu_set(app,num);
		}
	}

	/* --------------------------------- */
	/* マップチェンジ時の各キャラパラメータ設定処理		 */
	/* --------------------------------- */
	void gctrl_chara_worp(GameLib app,int num,Int16 chipx,Int16 chipy,Int16 muki){

		int		mkx,mky;
		int		px;
		int		i;
		int		wk;

		if (num == app.plyIdx)
		{
			// Places num at chipx/chipy facing muki and resets per-map state; the player also
			// clears ms_lock_cnt and calls fukidasi_ctrl with -1.
			app.ms_lock_cnt = 0;
			fukidasi_ctrl(app,-1);
		}
		if (num < 2){
			app.ply_dam[num] = 0;
			app.old_speed = -1;

			if (num == app.plyIdx){
				app.first_suberi_flg = 0;
			}
			app.chr_ptn_lock_wait[num] = 0;
		}

		app.scr_hensu[3700] &= ~0x20;
		app.next_sroll_init = 2;
		// Scroll values are reset on every call, whichever character moves.
		app.scr_x = app.scr_y = -9999;
		app.add_scr_x = app.add_scr_y = 0;
		// Masked to 0..255 so the byte packing below gets no sign bits.
		muki &= 255;
		if (num == app.plyIdx){
			spc_key_init(app);
		}
		app.gchr_x[num] = chipx;
		app.gchr_y[num] = chipy;
		app.gchr_object_x[num] = chipx;
		app.gchr_object_y[num] = chipy;

		if (num < 2){
			app.ply_fmov_x[num] = app.gchr_x[num]<<16;
			app.ply_fmov_y[num] = app.gchr_y[num]<<16;
			// With bit 0x800 of scr_hensu[3700] clear the new position is recorded at
			// scr_hensu[3732+num]/[3734+num]; with it set the recorded one replaces it.
			if ((app.scr_hensu[3700]&0x800) == 0){
				if (app.ply_ent_flg >= 2){
					app.scr_hensu[3732+num] = chipx;
					app.scr_hensu[3734+num] = chipy;
					if (num == 0){
						// scr_hensu[3873] keeps index 0's muki in the low byte and index 1's in
						// the high byte; e.g. 0x0203 with muki 1 for index 0 becomes 0x0201.
						app.scr_hensu[3873] = (Int16)((app.scr_hensu[3873]&0xff00)|(muki&0xff));
					}else{
						app.scr_hensu[3873] = (Int16)((app.scr_hensu[3873]&0xff)|((muki&0xff)<<8));
					}
					// For the current player with bit 0x02 clear, the partner (num+1)&1 is also
					// recorded, from worpPosXSub/YSub and worpMukiSub when set (each reset to -1
					// once used) or else from the player's own values; num flips to the partner
					// and back so the shared indexing works.
					if (app.plyIdx == num && (app.scr_hensu[3700]&0x02) == 0){
						px = muki;
						mkx = chipx;
						mky = chipy;
						if (app.worpMukiSub != -1){
							px = app.worpMukiSub;
							app.worpMukiSub= -1;
						}
						if (app.worpPosXSub != -1){
							mkx = app.worpPosXSub;
							mky = app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}
						num = num+1&0x1;
						app.scr_hensu[3732+num] = (Int16)mkx;
						app.scr_hensu[3734+num] = (Int16)mky;
						if (num == 0){
							app.scr_hensu[3873] = (Int16)((app.scr_hensu[3873]&0xff00)|(px&0xff));
						}else{
							app.scr_hensu[3873] = (Int16)((app.scr_hensu[3873]&0xff)|((px&0xff)<<8));
						}
						app.gchr_muki[num] = 
						app.gchr_move_muki[num] = (sbyte)px;
						num = num+1&0x1;
					}
				}
			}else{
				// Restores the stored position and muki, except for ply_sub_num while bit 0x02 is
				// set.
				if (num != app.ply_sub_num || (app.scr_hensu[3700]&0x02) == 0){
					app.gchr_x[num] = app.gchr_object_x[num] = chipx = app.scr_hensu[3732+num];
					app.gchr_y[num] = app.gchr_object_y[num] = chipy = app.scr_hensu[3734+num];
					if (num == 0){
						muki = (Int16)(app.scr_hensu[3873]&0xff);
					}else{
						muki = (Int16)((app.scr_hensu[3873]>>8)&0xff);
					}
				}
			}
		}

		// ply_ent_flg 1 or 2 gives the player worpWalk 4 unless a bit of 0x0880 is set; values
		// below 2 record positions here, so with 0x800 clear at most one of the two recording
		// blocks runs. The flag is cleared afterwards.
		if (app.ply_ent_flg > 0){
			if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[3700]&0x0880) == 0){
				app.worpWalk = app.worpWalkOld = (sbyte)4;
			}
			if (app.ply_ent_flg < 2 && num == app.plyIdx && (app.scr_hensu[3700]&0x800) == 0){
				app.scr_hensu[3732+num] = chipx;
				app.scr_hensu[3734+num] = chipy;
				if (num == 0){
					app.scr_hensu[3873] = (Int16)((app.scr_hensu[3873]&0xff00)|(muki&0xff));
				}else{
					app.scr_hensu[3873] = (Int16)((app.scr_hensu[3873]&0xff)|((muki&0xff)<<8));
				}
				if ((app.scr_hensu[3700]&0x02) == 0){
					px = muki;
					mkx = chipx;
					mky = chipy;
					if (app.worpMukiSub != -1){
						px = app.worpMukiSub;
						app.worpMukiSub= -1;
					}
					if (app.worpPosXSub != -1){
						mkx = app.worpPosXSub;
						mky = app.worpPosYSub;
						app.worpPosXSub = app.worpPosYSub = -1;
					}
					num = num+1&0x1;
					app.scr_hensu[3732+num] = (Int16)mkx;
					app.scr_hensu[3734+num] = (Int16)mky;
					if (num == 0){
						app.scr_hensu[3873] = (Int16)((app.scr_hensu[3873]&0xff00)|(px&0xff));
					}else{
						app.scr_hensu[3873] = (Int16)((app.scr_hensu[3873]&0xff)|((px&0xff)<<8));
					}
					app.gchr_muki[num] = 
					app.gchr_move_muki[num] = (sbyte)px;
					num = num+1&0x1;
				}
			}
			app.ply_ent_flg = 0;
		}
		
		// Applied after the restore branch, so a restored muki wins over the argument.
		app.gchr_muki[num] = 
		app.gchr_move_muki[num] = (sbyte)muki;
		chr_height_set(app,num);
		// Only when num equals scr_hensu[3701] does the view follow; with scr_hensu[290] nonzero
		// the other index is viewed first and num last.
		if (num == app.scr_hensu[3701]){
			if (app.scr_hensu[290] != 0){
				wk = num+1 & 0x1;
				app.scr_now_x = app.gchr_x[wk];
				app.scr_now_y = app.gchr_y[wk];
				gctrl_char_view_change(app,(sbyte)wk);
			}
			app.scr_now_x = app.gchr_x[num];
			app.scr_now_y = app.gchr_y[num];
			gctrl_char_view_change(app,(sbyte)num);
			app.player_walk_end_flg = app.player_walk_end_flg_bk;
			app.player_walk_end_flg_bk = 0;
			app.map_rewrite_flg = 1;
			app.view_char = -1;
			app.scr_flg[KEY_DIR_SC_DN] = 0;
			app.flo_ply_sub_flg = 0;
			app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;
			if (app.mag_atk_cnt > 0){
				app.mag_atk_cnt = 0;
			}
			app.cptDrw |= 2;
			if (app.ply_efe_num == 5){
				app.worpWalk = app.worpWalkOld = 0;
			}
			if (app.scr_flg[KEY_DIR_3] != 0){
				app.scr_flg[KEY_DIR_3] = 0;
			}
			
			// Type 1 characters with flag bit 0x1 go back to their gchr_make position, only while
			// scr_flg[KEY_DIR_1] is 0.
			for (i = app.eveChrCnt-1;i>=0 ;i--){
				if (app.gchr_char_type[i] == 1 && app.scr_flg[KEY_DIR_1] == 0 && (app.gchr_flg[i] & 0x1) != 0){
					app.gchr_x[i] = app.gchr_object_x[i] = app.gchr_make_x[i];
					app.gchr_y[i] = app.gchr_object_y[i] = app.gchr_make_y[i];
					chr_height_set(app,i);
				}
			}
			for (i = 0;i < 1;i++){
				app.tama_flg[i] = 0;
			}
		}
		
		// Only index 0 restores the ply_act_num pairing: a saved old_ply_act_num comes back and
		// sets bit 8.
		if (num == 0){
			if (app.scr_hensu[3701] == 0){
				app.ply_efe_num = app.ply_efe_cnt = -1;
				app.gchr_flg[num] &= ~0x80000;
			}
			if (app.old_ply_act_num != -1){
				app.scr_hensu[3700] |= 8;
				app.ply_act_num = app.old_ply_act_num;
				app.old_ply_act_num = -1;
			}
			if ((app.scr_hensu[3700] & 12) != 0){
				if (app.ply_act_num > 0){
					// The partner is put at chipx with y = player y + 8 - (its height - 1); e.g. y
					// 200 and height 32 give 177. Its muki becomes 3 unless ply_act_num is 1.
					chipy = (Int16)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num]-1));
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
					if (app.ply_act_num != 1){
						muki = 3;
					}
					app.gchr_muki[app.ply_act_num] = 
					app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;
					if (app.ply_act_num < 2){
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] <<16;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] <<16;
						app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
					}
				}else{
					if (app.old_ply_act_num == -1){
						app.scr_hensu[3700] &= ~(0x400|0x8|0x4);
					}else{
						app.scr_hensu[3700] |= 8;
						app.ply_act_num = app.old_ply_act_num;
						app.old_ply_act_num = -1;
					}
				}
			}
		}

		// An active fall effect is cancelled and zoom goes back to 100.
		if (app.draw_fall_line != 0){
			app.draw_fall_line = 0;
			app.draw_chr_zoom = 100;
			app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;
			if (num < 2){
				app.draw_fall_line_fall[num] = 0;
				app.draw_chr_zoom_fall[num] = 100;
			}
		}
		app.now_chr_worp_flg = 1;
		if (num == app.plyIdx){
			map_top_obj_chk(app);
		}
	}

	int chr_touch_chk(GameLib app,int num,Int16 x,Int16 y){
		int		i,ret;
		// Scans from the highest index down and returns the first character in range, or -1 once
		// the loop ends. For the player, index gchr_rinsetu_idx is returned before any other test.
		for (i = app.eveChrCnt-1;i >= 0;i--){
			if ((num == app.plyIdx) && (gchr_rinsetu_idx == i)){
				return (int)i;
			}
			if ((num == i) || (app.gchr_char_type[i] == 14)){
				continue;
			}
			// Skips num, type 14, characters failing chk_scr_area or gchr_chk_life, and those with
			// KEY_DIR_18 set; in range means a distance below num's width minus KEY_DIR_2.
			if (chk_scr_area(app,i,(int)app.gchr_x[i],(int)app.gchr_y[i],0,0) != false && gchr_chk_life(app,i) != false){
				if ((app.gchr_flg[i]&KEY_DIR_18) == 0)
				{
					ret = sub_dis_get_light(
									app,x,y,
									app.gchr_x[i],app.gchr_y[i]);
					if (ret < (app.gchr_atr_size_x[num]-KEY_DIR_2)){
						break;
					}
				}
			}
		}
		return (int)i;
	}

	/* --------------------------------- */
	/* 移動ループが終わった時にパラメータを変更する関数	 */
	/* --------------------------------- */
	void move_lop_end_set(GameLib app,int num){

		int move_num;

		// With a move entry for num, the entry's index jumps to its count, the loop flags clear
		// and the object and fixed-point positions match the current one; a negative result
		// changes nothing.
		move_num = move_chr_chk(app,num);
		if (move_num >= 0){
			app.move_pos_idx[move_num] = app.move_pos_cnt[move_num];
			app.gchr_object_x[num] = app.gchr_x[num];
			app.gchr_object_y[num] = app.gchr_y[num];
			app.move_lop_flg[move_num] = 0;
			app.move_lop_chr = -1;
			if (num < 2){
				app.ply_fmov_x[num] = app.gchr_x[num] <<16;
				app.ply_fmov_y[num] = app.gchr_y[num] <<16;
			}
		}
	}

	/* --------------------------------- */
	/* 当たり判定後の主人公等のイベント開始条件のチェック処理	 */
	/* --------------------------------- */
	bool gctrl_Scr_event_go_chk(GameLib app,Int16 ev_num)
	{
		return gctrl_Scr_event_go_chk_sub(app,ev_num,0);
	}

	bool gctrl_Scr_event_go_chk_sub(GameLib app,Int16 ev_num,sbyte mode)
	{
		sbyte ret		= 0;
		int waMode		= 0;

		int		wk;
		int		i;
		
		// Set on every call, even when no event starts.
		app.scr_move_flg = 4;
		if ((app.gchr_flg[ev_num] & 0x20000000) == 0 && app.scr_flg[KEY_DIR_22] == 0 && app.scr_hensu[3] == 0 && app.gchr_char_type[ev_num] != 1)
		{
			// The label index, ev_num and player position are stored before the search, so they
			// change even when nothing starts.
			app.scr_hensu[2] = app.scr_hensu[KEY_DIR_1];
			app.scr_hensu[10] = ev_num;
			app.scr_hensu[3714+app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[3716+app.plyIdx] = app.gchr_object_y[app.plyIdx];
			wk = scr_action_chk_sub(app,app.scr_label[app.scr_hensu[KEY_DIR_1]],tbl_make_base[1],tbl_make_makFlg[1],mode);
			if (wk >= 0)
			{
				// The byte after wk is the event kind; 0 starts nothing, 22 needs eve_msg_go_chk,
				// and 4 also clears makParCnt unless set_par_flg is set.
				i = get_byte_code(app,wk+1);
				if (i != 0)
				{
					waMode = 1;
					if(i == 22 && eve_msg_go_chk(app) == false){
						waMode = 0;
					}
					if(waMode == 1)
					{
						if (i == 4 && app.set_par_flg == 0){
							app.makParCnt = 0;
						}
						// A nonzero mode only reports true and starts nothing.
						if (mode == 0){
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (Int16)i;
							app.scr_hensu[0] = 2;
							app.scr_flg[KEY_DIR_22] = 1;
							app.scr_hensu[3704] = (Int16)app.plyIdx;
							scr_eve_move_suikomi_init(app);
							app.scr_msg_next_cnt = 0;
						}
						ret = 1;
					}
				}
			}
		}
		if (ret == 1){
			return true;
		}else{
			return false;
		}
	}

	/* --------------------------------- */
	/* 主人公とアイテムとの距離を算出して取得設定するかを調べる		 */
	/* --------------------------------- */
	void ply_getItem_chk(GameLib app,int num,int x,int y,int item)
	{
		int				wk;
		
		// Tests one point 12 pixels in, inclusive of both box edges; e.g. an item at (100,100)
		// tests (112,112).
		y += 12;
		x += 12;
		
		if (x >= app.gchr_x[app.plyIdx] && 
				x <= app.gchr_x[app.plyIdx]+app.gchr_atr_size_x[app.plyIdx] &&
					y >= app.gchr_y[app.plyIdx] &&
					y <= app.gchr_y[app.plyIdx]+app.gchr_atr_size_y[app.plyIdx]){//hitrect

			// Bit 0x4000 marks a timed pickup whose low 12 bits index bos_war_item_stat_tbl, e.g.
			// 0x4003 is row 3.
			if ((item&0x4000) != 0)
			{
				item &= 0xfff;
				bos_war_item_get(app,item);
				snd_req_sub(app,11,1);

				app.itemDspCnt[num] = 0;
				return;
			}
			wk = item_dat_tbl[item][0];
			// Bit 0x10 in item_dat_tbl column 0 only clears selUse; other items go through
			// item_chk and start scr_hensu[3] 59.
			if ((wk&0x10) != 0){
				app.selUse = 0;
			}else{
				item_chk(app,item,1);
				app.scr_hensu[3] = 59;
				app.scr_hensu[0] = 1;
			}
			snd_req_sub(app,11,1);

			app.itemDspCnt[num] = 0;
		}
	}


	void bos_war_item_init(GameLib app){
		
		// A number of -1 means no pickup, so bos_war_item_spc_chk returns 0.
		app.bosWarItemGetNum = -1;
		app.bosWarItemGetTim = app.bosWarItemGetTimMax = 0;
	}

	void bos_war_item_get(GameLib app,int item){
		int		tim;
		int		ply,hard;
		int		snd_skip;
		int		ene;
		int		data;
		int		hp,mp;
		int		val;
		
		// Column 9 is the duration; a positive one replaces any running pickup, and 0 or less
		// clears it.
		tim = bos_war_item_stat_tbl[item][9];
		if (tim > 0){
			app.bosWarItemGetNum = (short)item;
			app.bosWarItemGetTim = app.bosWarItemGetTimMax = (short)tim;
		}else{
			bos_war_item_init(app);
		}
		
		// A positive column 7 restores that percent of the maximum at scr_hensu[3720+hard], capped
		// at the maximum; e.g. max 200, HP 150 and 30 give +60 capped to +50. Full HP or hard
		// outside 0..1 changes nothing and plays no sound.
		data = bos_war_item_stat_tbl[item][7];
		if (data != 0){
			if (data > 0){
				snd_skip= 0;
				ene = data;
				
				ply =  app.plyIdx;
				hard = app.scr_hensu[269+ply];
				if (hard >= 0 && hard < 2){
					hp = data = app.scr_hensu[3720+hard];
					if (app.gchr_hp[ply] < hp){
						data = data*ene/100;
						val = app.gchr_hp[ply];
						if ((val+data) > hp){
							data = hp - val;
						}
						val += data;
						app.scr_hensu[3718+hard] = app.gchr_hp[ply] = (short)val;
						snd_skip= 1;
					}
				}
				if (snd_skip != 0){
					snd_req_sub(app,23,1);
				}
			}
		}
		
		// Column 8 does the same for scr_hensu[3722+hard] against scr_hensu[3724+hard]; a negative
		// value drains that percent of the maximum, clamped at 0, only when the value is positive,
		// e.g. max 80 and -25 remove 20.
		data = bos_war_item_stat_tbl[item][8];
		if (data != 0){
			if (data > 0){
				snd_skip= 0;
				ene = data;
				
				ply =  app.plyIdx;
				hard = app.scr_hensu[269+ply];
				if (hard >= 0 && hard < 2){
					mp = data = app.scr_hensu[3724+hard];
					if (app.scr_hensu[3722+hard] < mp){
						data = data*ene/100;
						val = app.scr_hensu[3722+hard];
						if ((val+data) > mp){
							data = mp - val;
						}
						val += data;
						app.scr_hensu[3722+hard] = (short)val;
						snd_skip= 1;
					}
				}
				if (snd_skip != 0){
					snd_req_sub(app,23,1);
				}
			}else{
				snd_skip= 0;
				ene = (data*-1);
				
				ply =  app.plyIdx;
				hard = app.scr_hensu[269+ply];
				if (hard >= 0 && hard < 2 && app.scr_hensu[3722+hard] > 0){
					data = app.scr_hensu[3724+hard];
					data = data*ene/100;
					val = app.scr_hensu[3722+hard];
					val -= data;
					if (val < 0){
						val = 0;
					}
					app.scr_hensu[3722+hard] = (short)val;
					snd_skip = 1;
				}
				if (snd_skip != 0){
					snd_req_sub(app,23,1);
				}
			}
		}
		
		return;
		
	}

	int bos_war_item_ctrl_now(GameLib app){

		int 				dsp = 0;

		// The same gate pauses the countdown in bos_war_item_ctrl and hides the bar in
		// bos_war_item_ckpt_draw.
		if (app.bosWarItemGetTim > 0 && app.scr_msg_wait != 3 && Scr_lock_chk(app) == false)
		{
			dsp = 1;
		}
		return dsp;
	}

	void bos_war_item_ctrl(GameLib app){

		if (bos_war_item_ctrl_now(app) != 0){
			// One step per call while running; reaching 0 calls bos_war_item_init, which also
			// clears the pickup number.
			app.bosWarItemGetTim--;
			if (app.bosWarItemGetTim <= 0){
				bos_war_item_init(app);
			}
		}
	}

	void bos_war_item_ckpt_draw(GameLib app){
		
		int		fx,fy,sx,sy,dx,dy;
		int		sw,sh;
		int		gs,mina;
		int		line_x,line_y;
		int		line_h;
		int		i;
		int		sizeX,sizeY;
		int		cnt_x,png_wk_x,png_wk_y;
		int		bwk;

		if (bos_war_item_ctrl_now(app) != 0){
			// 設定
			int		scale = 75;
			int		img_cha_siz;
			// Integer maths gives sw and sh 72*75/22 = 245 and img_cha_siz 16, so dx is 20 and dy
			// 8.
			sw 	   = 72*scale/22	*1;
			sh 	   = 72*scale/22	*1;
			img_cha_siz = 22*scale/100;
			dx 	   = img_cha_siz+4;
			dy 	   = img_cha_siz-8;

			// 位置調整
			gs   = 64;
			line_h 		= 4;
			line_x 		= (screen_width-gs+dx)/2;
			line_y 		= screen_height-24;

			// Remaining time scaled to the 64-pixel bar, e.g. half the time left fills about 32;
			// any time left draws at least 1 pixel.
			mina = app.bosWarItemGetTim*SYS_KEY_BUTTON_ON/(app.bosWarItemGetTimMax*SYS_KEY_BUTTON_ON/gs);
			if (app.bosWarItemGetTim > 0 && mina == 0){
				mina = 1;
			}

			// A white frame 2 pixels wider on each side, then cyan for the remaining part and
			// black for the rest.
			__setColor(app,0xffffff);
			_fillRect(line_x-2,line_y-2,gs+4,line_h+4);

			__setColor(app,0x00ffff);
			_fillRect(line_x,line_y,mina,line_h);
			__setColor(app,0x000000);
			_fillRect(line_x+mina,line_y,gs-mina,line_h);
			
			//======アイテム
			i = app.bosWarItemGetNum;
			cnt_x = 7;
			bwk = bos_war_item_stat_tbl[i][10];	// 画像番号
			// Column 10 picks the icon in a 7-column grid of 22-pixel cells; e.g. 9 is column 2,
			// row 1, at (44,22).
			png_wk_x = (bwk%cnt_x)*22/1;
			png_wk_y = (bwk/cnt_x)*22/1;

			sizeX = 22;
			sizeY = 22;
			fx = png_wk_x; fy = png_wk_y; sx = sizeX; sy = sizeY;
			dx = line_x-dx; dy = line_y-dy+line_h;
			SprReq(shared_data.sys_tex_font[2],dx,dy,fx,fy,sx,sy,0,0,sw,sh,0,-1,0);

			__setColor(app,0xffffff);
			// Column 12 indexes the name, drawn 32 pixels above the bar; a negative value draws
			// none.
			bwk = bos_war_item_stat_tbl[i][12];
			if (bwk >= 0){
				dx = line_x;
				dy = line_y-32;
				_drawString(bos_war_item_name_tbl[bwk],dx,dy);
			}
		}
		
	}


	/* --------------------------------- */
	/* 取得中アイテムの指定パラメータを返す		 */
	/* --------------------------------- */
	int bos_war_item_spc_chk(GameLib app,int chk_item_work){

		int		i;
		int		item_chk;

		item_chk = 0;
		i = app.bosWarItemGetNum;

		// Returns column chk_item_work of the active pickup's row, or 0 when the number is outside
		// 0..4.
		if (i >= 0 && i < 5){
			item_chk = bos_war_item_stat_tbl[i][chk_item_work];
		}
		return item_chk;
	}

	int bos_war_item_spc_calc(GameLib app,int dmg,int chk_item_work){
		int wk;
		wk = bos_war_item_spc_chk(app,chk_item_work);
		// Adds column percent to dmg, clamped at 0: 20 turns 50 into 60, -150 turns 50 into -25
		// and then 0; a column of 0 returns dmg as given.
		if (wk != 0){
			dmg += dmg*wk/100;
			if (dmg < 0){
				dmg = 0;
			}
		}
		return dmg;
	}
}
