/*
 * Runs one frame of the game's top-level state machine. After a few early exits (the first-frame
 * start draw, blank frames, game-service handling, an open dialog, a resource-loading step), it
 * advances sysTim and dispatches on app.gamPha. Each phase case draws its screen, reads the edge
 * keys in app.joyTrg and picks the next phase by writing gamPha, which is acted on at the next
 * call. Entry phases usually fall straight into their running phase with goto case. Multi-frame
 * work (loading, fades, prologue scroll) is spread over calls with counters such as
 * get_res_mode_idx, fade_cnt and genCnt, and most phases finish in the default case, which applies
 * pending soft-key labels and equipment checks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Called once per frame. The early checks run in a fixed order, and each one that returns
	/// skips key_proc, the sysTim advance and the phase switch for that frame.
	/// </summary>
	private void paint_sub(GameLib app)
	{
		// msg_show_flg counts down by one per frame; once it reaches zero, msg_skip_wait is set
		// back to 5 on every frame.
		if (msg_show_flg > 0)	msg_show_flg--;
		else					msg_skip_wait = 5;

		// The very first call only sets init_flg and draws the start screen, so input handling and
		// phases begin on the second call.
		if (app.init_flg == 0)
		{
			app.init_flg = 1;
			init_start_draw();
			return;
		}
		
		else if (back_draw_cnt > 0)
		{
			// While back_draw_cnt is positive, each frame only clears the 960x640 screen to black
			// and uses up one count. For example, a count of 3 blanks three frames before anything
			// else runs.
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			back_draw_cnt--;
			return;
		}
		
		else
		if (game_center_ctrl(app) != 0)
		{
			// A nonzero result means game_center_ctrl took this frame, so nothing below runs.
			return;
		}
		
		setFont(0, KEY_DIR_10);
		
		key_proc(app);
		
		// While keep_data_chk_start is set, chr_soubi_keep runs every frame before any dialog. The
		// default case runs the matching equipment and item-list checks after the phase.
		if (app.keep_data_chk_start != 0)
		{
			chr_soubi_keep(app);
		}
		zoom_normal_flg = 0;
		// An open dialog owns the frame. It is redrawn, and paint_sub returns without advancing
		// sysTim or running any phase. It closes only when a key in bits 0x8400 is pressed.
		if (app.dialogFlg != 0)
		{
			dialog(app, "rewrite");
			if ((app.joyTrg & 0x8400L) != 0L)
			{
				// For these two phases, closing the dialog also sets not_flip_cnt to 2.
				if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == 10)
				{
					app.not_flip_cnt = 2;
				}
				// Closing clears the dialog strings and colour indexes, requests a map redraw, and
				// sets sysTim back to diaTim.
				app.diaSubStr = "";
				for (int i = 0; i < 2; i++)
				{
					app.dia_sub_str[i] = "";
				}
				app.dia_sub_str_col_num = 0;
				app.dia_str_col_num = 0;
				app.map_rewrite_flg = 1;
				app.dialogFlg = 0;
				app.dialog_disp_flg = 0;
				app.joy_wait = 5;
				app.sysTim = app.diaTim;
				app.dlgDrwFlg = 0;
				
				// With mnuFlg bit 0x80000 set, the soft keys are reset and the selection is
				// rebuilt over selUse with player_max entries. Otherwise the previous soft-key
				// labels are restored and the close sound plays.
				if ((app.mnuFlg & (0x80000)) != 0)
				{
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = KEY_DIR_7;
					app.sftKeyNum2 = KEY_DIR_7;
					sel_ctrl_init(app, 2, app.selUse, app.player_max);
					drag_ctrl_wait_set(0, 5);
				}
				
				else
				{
					// sftKeyChg takes the old label number while sftKeyNum drops to 0. Because the
					// default case only relabels when the two differ, this forces the label to be
					// applied again.
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = app.sftKeyNum2;
					app.sftKeyNum2 = 0;
					drag_ctrl_wait_set(0, 5);
					snd_req_sub(app, KEY_DIR_9, 1);
					
					// An item or skill use that was in progress is resumed only if it can still be
					// used. f records that, and if f stays 0 the whole use state is cleared.
					if (app.item_use_mode != 0)
					{
						var f = 0;
						// Modes 1, 2 and 7 need the item still in stock. Mode 2 resumes a
						// two-entry selection; the other modes resume one with player_max entries.
						if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7)
						{
							if (get_have_item_num(app, app.use_item_num, 0, (byte)0) != 0)
							{
								f = 1;
								if (app.item_use_mode == 2)
								{
									sel_ctrl_init(app, 1, app.selUse, 2);
								}
								
								else
								{
									sel_ctrl_init(app, 1, app.selUse, app.player_max);
								}
							}
						}
						
						else if (app.item_use_mode == 5 || app.item_use_mode == 6)
						{
							// In modes 5 and 6, f is set without a new selection when the shown
							// character's parameter 6 is at or below zero or its status word has
							// any of bits 0x48400. Otherwise f is set, with a new selection, only
							// if the user's SP covers the cost from ace_shouhi_sp_get.
							if (chr_para_get(app, app.scr_hensu[269 + app.show_chr], 6) <= 0 ||
								(app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] & 0x48400) != 0)
							{
								f = 1;
							}
							else if (get_chr_sp(app, app.use_item_chr) >= ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[app.use_item_num][0], app.use_item_num))
							{
								f = 1;
								if (app.item_use_mode == 6)
								{
									sel_ctrl_init(app, 1, app.selUse, 2);
								}
								
								else
								{
									sel_ctrl_init(app, 1, app.selUse, app.player_max);
								}
							}
						}
						
						// Nothing is usable any more, so mnuFlg bits 0x2080 are cleared, the item
						// and user indexes go to -1, and selSys falls back to 0 when the item list
						// is empty.
						if (f == 0)
						{
							app.mnuFlg &= ~0x2080;
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.item_use_mode = 0;
							app.use_item_wait_cnt = 0;
							if (app.have_item_list_max <= 0)
							{
								app.selSys = 0;
							}
							app.sub_cock_draw_cancel_flg = 0;
						}
					}
				}
			}
			
			return;
		}
		
		// While get_res_mode is nonzero, the frame is a loading step. get_res_mode picks row
		// get_res_mode-1 of get_res_mode_tbl (mode 1 uses row 0), and get_res_mode_idx walks along
		// that row one entry per frame.
		if (app.get_res_mode != 0)
		{
			shared_data.sys_window_flg = KEY_DIR_18;
			// Entries 1, 2, 3, 7 and 9 fill the gauge in steps of 90, from 0 up to 360. Entry 3
			// also loads fonts 1 and 2, but first returns with err_code 2 when check_free_size
			// fails for 100*0x1000 (409600).
			switch (get_res_mode_tbl[app.get_res_mode - 1] [app.get_res_mode_idx])
			{
				case 5:	break;
				case 6:	break;
				case 1:
					app.curTim = app.sysTim;
					app.draw_gage_len = 0;
					break;
				case 2:
					app.draw_gage_len = 90;
					break;
				case 3:
					if (check_free_size(app, 100 * 0x1000) == 0) {
						shared_data.err_code = 2;
						return;
					}
					char_font_set(app, 1);
					char_font_set(app, 2);
					app.datIni = 1;
					app.draw_gage_len = 180;
					break;
				case 7:
					app.draw_gage_len = 270;
					break;
				case 9:
					app.draw_gage_len = 360;
					break;
				// Entry 8 waits on the coroutine. While coroutine_pha is 1, this decrement cancels
				// the increment below, so the same entry runs again next frame.
				case 8:
					if (coroutine_pha == 1)
					{
						app.get_res_mode_idx--;
					}
					break;
				case 10:	break;
			}

			// Entry 4 ends the row and never advances. The index stays on it until the timing
			// check below ends the load.
			if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] != 4)
			{
				app.get_res_mode_idx++;
			}
			
			// Mode 1 is the boot load and redraws the start screen. Other modes clear to white
			// when scr_flg[101] is 2 and to black otherwise, and draw the loading animation only
			// when scr_flg[101] is 0.
			if (app.get_res_mode == 1)
			{
				init_start_draw();
			}
			
			else
			{
				if (app.scr_flg [101] == 2)		__setColor(app, 0xffffff);
				else							__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				if (app.scr_flg[101] == 0)
				{
					draw_now_loading(app, app.curTim, icade_col_par_get_sub(1, app.curTim));
				}
			}
			
			// The load ends only on a frame where sysTim and curTim agree modulo 8. For example,
			// sysTim 13 and curTim 21 both give 5. sysTim then takes curTim's value, and window
			// bit 0x20 is cleared.
			if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] == 4 && app.sysTim % 8 == app.curTim % 8 )
			{
				app.get_res_mode = 0;
				app.get_res_mode_idx = 0;
				shared_data.sys_window_flg &= ~0x20;
				app.sysTim = app.curTim;
			}
			
			// During loading, curTim is the frame counter. sysTim stays frozen because this return
			// comes before the increment below.
			app.curTim++;
			return;
		}
		
		// Outside loading, sysTim ticks once per frame, and curTim and curTim2 cycle through 0 to
		// 2, changing every 2 and every 4 frames. For example, sysTim 7 gives curTim (7/2)%3 = 0
		// and curTim2 (7/4)%3 = 1.
		app.sysTim++;
		app.curTim = (app.sysTim / 2) % 3;
		app.curTim2 = (app.sysTim / 4) % 3;
		
		app.key_pad_chg_draw = 0;
		// While pad_chg_wait counts down, touch positions and the next move target are cleared on
		// each frame.
		if (app.pad_chg_wait != 0)
		{
			touch_pos_clr();
			ply_next_pos_init(app);
			app.pad_chg_wait--;
		}
		// A new request starts only when none is running, no script lock or message wait is
		// active, and scr_flg[227] is 1. The first pair with sys_save slot 77 to 80 still 0 and
		// scr_flg 223 to 226 equal to 1 picks kind 4 to 7. scr_flg[227] is cleared even when no
		// pair matches.
		if (twitter_req_stat == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.scr_flg[227] == 1)
		{
			if (app.sys_save[77] == 0 && app.scr_flg[223] == 1)
			{
				twitter_req(app, 4);
			}
			else if (app.sys_save[78] == 0 && app.scr_flg[224] == 1)
			{
				twitter_req(app, 5);
			}
			else if (app.sys_save[79] == 0 && app.scr_flg[225] == 1)
			{
				twitter_req(app, 6);
			}
			else if (app.sys_save[80] == 0 && app.scr_flg[226] == 1)
			{
				twitter_req(app, 7);
			}
			app.scr_flg[227] = 0;
		}
		else if (twitter_req_stat != 0)
		{
			// A request that is already running is driven each frame while twitter_req_stat is
			// nonzero.
			twitter_ctrl(app);
		}
		// These scratch layout variables are declared once for the whole switch and reused by many
		// of its cases.
		int x, y, w, h, x2, y2, cnt, cr, s;
		int textY, lineH;
		long key;
		switch (app.gamPha)
		{
			// Boot sequence driven by gamMod: 0 checks storage, 0x14 opens the record store, 3
			// loads the system save, 1 marks the first run, and 2 starts loader row 0 and the fade
			// in phase 9, or the notice (78) while the analytics question is unanswered.
			case 0:
				// Every boot frame clears both soft-key labels and redraws the start screen before
				// the gamMod step runs.
				_setSoftLabel(app, 0, "");
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				_setSoftLabel(app, 1, "");
				app.sftKeyChg2 = -1;
				app.sftKeyNum2 = 0;
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				init_start_draw();
				__setColor(app, 0xffffff);
				switch (app.gamMod) {
				case 0:
					shared_data.sys_window_flg = 2;
					// When err_code is already nonzero, the free-size check is skipped and boot
					// moves on. Otherwise a zero result sets err_code 1 and returns before the
					// default case.
					if (shared_data.err_code == 0 && file_free_size(app) == 0) {
						shared_data.err_code = 1;
						return;
					}
					app.gamMod = KEY_DIR_6;
					break;
				case 0x14:
					_initRecordStore (app);
					if (shared_data.err_code != 0) {
						return;
					}
					app.gamMod = 3;
					break;
				case 3:
					// The save is first read into any_buff. A zero first byte, or gamIniFlg, is
					// treated as a fresh start: the loops zero 2000 script flags, 6000 variables,
					// five 121-entry tmp_hensu blocks (605 values) and every kakin_hensu entry.
					data_idx_load (app, app.any_buff, 0, app.sys_save.Length);
					if (app.gamIniFlg || app.any_buff [0] == 0) {
						app.gamIniFlg = false;
						for (int i = 0; i < 2000; i++)
							app.scr_flg [i] = 0;
						for (int i = 0; i < 6000; i++)
							app.scr_hensu [i] = 0;
						for (int i = 0; i < 5; i++) {
							for (int j = 0; j < 121; j++)
								app.tmp_hensu [i * 121 + j] = 0;
						}
						for (int i = 0; i < app.kakin_hensu.Length; i++)
							app.kakin_hensu [i] = 0;
						app.gamMod = 1;
						snd_vol_chg (app);
					} else {
						data_idx_load (app, app.sys_save, 0, app.sys_save.Length);
						snd_vol_chg (app);
						// Two 16-bit values are rebuilt low byte first, from bytes 200-201 and
						// from bytes 202-203. For example, bytes 0x34 and 0x12 give 0x1234.
						key_pos_chg (((app.sys_save [201] & 0xff) << 8) | (app.sys_save [200] & 0xff),
							((app.sys_save [203] & 0xff) << 8) | (app.sys_save [202] & 0xff));
						// The four 32-bit words at offsets 110, 114, 118 and 122 hold the state of
						// random stream 1. If all four are zero, a new seed is made from the
						// current millisecond plus 1 (so it is never 0), its srnd_x/y/z/w words
						// are written back, and the save is stored. Otherwise the stored state is
						// restored.
						long rnd0 = bdat_get (app, app.sys_save, 110, 4) & 0xffffffff,
							 rnd1 = bdat_get (app, app.sys_save, 114, 4) & 0xffffffff,
							 rnd2 = bdat_get (app, app.sys_save, 118, 4) & 0xffffffff,
							 rnd3 = bdat_get (app, app.sys_save, 122, 4) & 0xffffffff;
						if (rnd0 == 0 && rnd1 == 0 && rnd2 == 0 && rnd3 == 0) {
							set_seed (app, 1, DateTime.Now.Millisecond + 1);
							bdat_set (app, app.sys_save, 110, (int)((app.srnd_x [1]) & 0xffffffff), 4);
							bdat_set (app, app.sys_save, 114, (int)((app.srnd_y [1]) & 0xffffffff), 4);
							bdat_set (app, app.sys_save, 118, (int)((app.srnd_z [1]) & 0xffffffff), 4);
							bdat_set (app, app.sys_save, 122, (int)((app.srnd_w [1]) & 0xffffffff), 4);
							data_idx_save (app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						} else {
							set_seed (app, 1, rnd0, rnd1, rnd2, rnd3);
						}
						// A sys_save[0] of 0 routes through gamMod 1, which sets it to 1 and saves
						// once before gamMod 2.
						if (app.sys_save [0] == 0) {
							app.gamMod = 1;
						} else {
							app.gamMod = 2;
						}
					}
					app.gage_disp_flg = 1;
					break;
				case 1:
					if (app.sys_save [0] != 1) {
						app.sys_save [0] = 1;
						data_idx_save (app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					}
					app.gamMod = 2;
					break;
				case 2:
					app.get_res_mode = 1;
					app.get_res_mode_idx = 0;
					app.draw_gage_len = 0;
					app.gamPha = (app.sys_save[KEY_DIR_MOVE] == 0) ? 78 : 9;
					app.gage_disp_flg = 0;
					// fade_cnt -1 makes phase 9 spend one extra frame before its fade starts.
					app.fade_cnt = -1;
					shared_data.key_spr_not_draw = 1;
					analytics_setting (app);
					if (icade_btn_data_init_chk ()) {
						icade_btn_data_init ();
					}
					icade_joy_data_work_set ();
					// icade_active follows sys_save[101]; phase 6 sets it the same way again when
					// the title is built.
					if (app.sys_save [101] != 0) {
						icade_active = true;
					} else {
						icade_active = false;
                    }
					icade_key_csr_init();
					// the game service: its save, then the sign-in the player left on (sys_save[50])
					game_center_ctrl_init (app);
					if (auto_sign_in_chk () != 0) {
						gc_resign_in_chk (app);
					}
					break;
				}
				// The boot phase still reaches the default case on each frame, so soft-key
				// requests are applied.
				goto default;
			case 78:
				_setSoftLabel(app, 0, "");
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				// time_f marks entry into the notice, so phase 79 can wait three seconds of
				// Time.time before it accepts input.
				app.time_f = Time.time;
				app.gamPha = 79;
				app.genCnt = 0;
				app.gamIniFlg2 = false;
				goto case 79;
			case 79:
				x = KEY_DIR_ANA_ALL;
				y = 160;
				fillRectGradationRGB(x + KEY_DIR_4, y, 824, 160, 0xff432e, 0, 100, 100, 0);
				fillRectGradationRGB(x + KEY_DIR_4, y + 160, 824, 160, 0, 0xff432e, 100, 100, 0);
				window_draw(app, x, y, 860, 320, 1, 5, 100);
				
				__setColor(app, 0xffff00);
				setShadowColor(app, 0);
				drawString_sub(app, shokai_msg_str [0], 480, 186, 9);
				
				// Entry 0 of shokai_msg_str is the yellow heading. Later entries are drawn white,
				// switching to 0xff432e from index 10 on.
				cnt = shokai_msg_str.Length;
				for (int i = 1; i < cnt; i++)
				{
					__setColor(app, 0xffffff);
					if (i >= 10)	__setColor(app, 0xff432e);
					drawString_sub(app, shokai_msg_str [i], 480, 154 + i * KEY_DIR_22, 9);
				}
				
				if (Time.time - app.time_f >= 3.0f)
				{
					// genCnt 0 means the screen is waiting for a press in bits 0x4400. A press
					// starts a five-frame fade driven by genCnt.
					if (app.genCnt == 0)
					{
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				
						draw_ptn(app, 204, 850, 400+ (app.sysTim / 4 % 5));
				
						if ((app.joyTrg & 0x4400L) != 0L)
						{
							app.genCnt = 5;
						}
					}
					
					else
					{
						// The fill strength is 255*(5-genCnt)/5, giving 0, 51, 102, 153 and 204 as
						// genCnt runs from 5 down to 1. At 0 the phase becomes 79+31 = 110, the
						// analytics question.
						fillRectRGB(0, 0, 960, 640, 0 | (((255 * (5 - app.genCnt) / 5) & 0xff) << KEY_DIR_10), 0, 1);
						app.genCnt--;
						if (app.genCnt == 0)
						{
							app.gamPha += 31;
						}
					}
				}
				goto default;
			// On entry, genFlg 1 with genCnt 5 starts the fade-in, and the two-choice selection
			// starts on selAsk 0.
			case 110:
				_setSoftLabel(app, 0, "");
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				app.gamPha = 111;
				app.genFlg = 1;
				app.genCnt = 5;
				app.selAsk = 0;
				sel_ctrl_init(app, 0, app.selAsk, 2);
				goto case 111;
			case 111:
				// genFlg drives this screen. 1 fades in, 2 waits for the first input, 0 is normal
				// selection, and 3 or more holds after a choice. The remaining branch (genFlg 0
				// with genCnt nonzero) fades out to phase 9.
				int decide = 0;
				key = 0L;
				x = -screen_ofx;
				y = 0;
				w = screen_width;
				h = 640;
				fillRectGradationRGB(x + KEY_DIR_8, y, w - KEY_DIR_30, h/2, 0xff432e, 0, 100, 100, 0);
				fillRectGradationRGB(x + KEY_DIR_8, y+h/2, w - KEY_DIR_30, h/2, 0, 0xff432e, 100, 100, 0);
				window_draw(app, x, y, w, h, 1, 5, 100);
				
				textY = KEY_DIR_ANA_ALL;
				lineH = KEY_DIR_22;
				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				cnt = analytics_qes_msg_str.Length;
				for (int i = 0; i < cnt; i++)
				{
					drawString_sub(app, analytics_qes_msg_str [i], 480, textY + i * lineH, 9);
				}

				// The link sits on the sixth text row (textY + 5*lineH). Its tap area is the text
				// width plus 10 on each side, centred. For example, a 300-pixel string gives w 320
				// at x2 (960-320)/2 = 320, and the 2-pixel underline under it has the bare text
				// width.
				int LINK_Y = textY + 5 * lineH;
				int LINK_MARGIN = 10;
				int LINK_PADDING = 4;
				int LINK_W = get_str_width(analytics_privacy_url);

				w = LINK_W + LINK_MARGIN*2;
				h = lineH;
				x2 = (960 - w) / 2;
				y2 = LINK_Y - LINK_PADDING;

				sys_key_req(KEY_DIR_10, x2, y2, w, h, 1, 2);
				__setColor(app, 0x00ffff);
				drawString_sub(app, analytics_privacy_url, 480, LINK_Y, 9);

				w = LINK_W;
				h = 2;
				LINK_PADDING = 4;

				x2 = (960 - w) / 2;
				y2 = LINK_Y + str_getHeight() + LINK_PADDING;

				_fillRect(x2, y2, w, h);
				
				// The highlight frame and yellow text appear only when genFlg is 0 or at least 3,
				// with 0x100000 added while holding after a choice. The buttons get key codes 14
				// and 15 only once genCnt is 0; until then key stays 0.
				for (int i = 0; i < app.selMax; i++)
				{
					cr = KEY_DIR_2;
					s = 0;
					__setColor(app, 0xffffff);
					if (i == app.selAsk)
					{
						if (app.genFlg == 0 || app.genFlg >= 3)
						{
							cr = 0x4010;
							if (app.genFlg >= 3)
							{
								cr |= 0x100000;
							}
							__setColor(app, 0xffff00);
							s = 4;
						}
					}
					if (app.genCnt == 0)
					{
						key = 14 + i;
					}
					w = 684;
					h = 60;
					x2 = (960 - w) / 2;
					y2 = 460 + i * (h + KEY_DIR_6);
					draw_win_cur_area(app, x2, y2, w, h, cr, s, 100, key);
					drawString_sub(app, analytics_qes_str [i], x2 + w / 2, y2 + h / 2 - 10, 9);
				}
				
				if (app.genCnt == 0)
				{
					// A tap in bits 0xc000, with no key from 0x4c9 held, selects by position.
					// Tapping the current choice decides, and tapping the other choice moves the
					// cursor, except while genFlg is 2, when it decides at once.
					if ((app.joyCnt & 0x4c9L) == 0L && (app.joyTrg & 0xc000L) != 0L)
					{
						int bfidx = app.selAsk;
						app.selAsk = get_sc_key_idx(app.joyTrg & 0xc000L);
						if (bfidx == app.selAsk)
							decide = 1;
						else
						{
							snd_req_sub(app, KEY_DIR_8, 1);
							sel_ctrl_init(app, 0, app.selAsk, app.selMax);
							if (app.genFlg == 2)
								decide = 1;
						}
					}
					// The select key decides only in genFlg 0, so it has no effect in the
					// first-input state.
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.genFlg == 0)
					{
						decide = 1;
					}
					if (decide != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						// Choice 0 stores 0 in sys_save[KEY_DIR_SHARP], and any other choice
						// stores 1. sys_save[KEY_DIR_MOVE] = 1 makes later boots skip the notice,
						// because gamMod 2 then goes straight to phase 9. The save is written, and
						// analytics_setting runs again.
						if (app.selAsk == 0)
						{
							app.sys_save[KEY_DIR_SHARP] = 0;
						}
						else
						{
							app.sys_save[KEY_DIR_SHARP] = 1;
						}
						app.sys_save[KEY_DIR_MOVE] = 1;
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

						app.genCnt = 5;
						analytics_setting(app);
						app.genFlg = 3;
					}
					else if ((app.joyTrg & 0x1000000L) != 0L)
					{
						Application.OpenURL(analytics_privacy_url);
					}
					else if (app.genFlg == 2)
					{
						// In the first-input state, keys 1 and 8 choose 0 or 1 directly and switch
						// to normal selection.
						if ((app.joyTrg & 1L) != 0L)
						{
							app.selAsk = 0;
							app.genFlg = 0;
						}
						else if ((app.joyTrg & 8L) != 0L)
						{
							app.selAsk = 1;
							app.genFlg = 0;
						}
						if (app.genFlg == 0)
						{
							snd_req_sub(app, KEY_DIR_8, 1);
							sel_ctrl_init(app, 0, app.selAsk, 2);
						}
					}
					else if (app.genFlg == 0)
					{
						app.selAsk = sel_ctrl(app);
					}
				}
				
				else if (app.genFlg == 1)
				{
					// The fade-in strength is 255*genCnt/5, falling 255, 204, 153, 102, 51 as
					// genCnt runs from 5 to 1. Then genFlg 2 waits for input.
					fillRectRGB(0, 0, 960, 640, 0 | (((255 * (app.genCnt) / 5) & 0xff) << KEY_DIR_10), 0, 1);
					app.genCnt--;
					if (app.genCnt == 0)
					{
						app.genFlg = 2;
					}
				}
				else if (app.genFlg >= 3)
				{
					// After a choice, genFlg counts up from 3 until it reaches KEY_DIR_2 and then
					// becomes 0. Since genCnt is still 5, the next frames take the fade-out
					// branch.
					app.genFlg++;
					if (app.genFlg >= KEY_DIR_2)
					{
						app.genFlg = 0;
					}
				}
				
				else
				{
					// Fades out in the same way as phase 79, then boot continues with phase 9.
					fillRectRGB(0, 0, 960, 640, 0 | (((255 * (5 - app.genCnt) / 5) & 0xff) << KEY_DIR_10), 0, 1);
					app.genCnt--;
					if (app.genCnt == 0)
					{
						app.gamPha = 9;
					}
				}
				goto default;
			// The agreement question is entered from the title when isChangeEulaQuestion is true,
			// and it starts exactly as phase 110 does.
			case 112:
				_setSoftLabel(app, 0, "");
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				app.gamPha = 113;
				app.genFlg = 1;
				app.genCnt = 5;
				app.selAsk = 0;
				sel_ctrl_init(app, 0, app.selAsk, 2);
				goto case 113;	
			case 113:
				int c3 = 0;
				key = 0L;

				x = -screen_ofx;
				y = 0;
				w = screen_width;
				h = 640;
				int color0 = 0x40c0ff;
				int color1 = 0;
				fillRectGradationRGB(x, y, w, h/2, color0, color1, 100, 100, 0);
				fillRectGradationRGB(x, y+h/2, w, h/2, color1, color0, 100, 100, 0);
				window_draw3(app, x, y, w, h, 8);

				textY = KEY_DIR_16;
				lineH = KEY_DIR_18;
				__setColor(app, 0xffffff);
				// japan chooses between the eula_ and e_eula_ string tables for all the text on
				// this screen.
				cnt = japan ? eula_qes_msg_str.Length : e_eula_qes_msg_str.Length;
				for (int i = 0; i < cnt; i++)
				{
					if (japan)	drawStringCenter(eula_qes_msg_str [i], 480, textY + i * lineH);
					else		drawStringCenter(e_eula_qes_msg_str [i], 480, textY + i * lineH);
				}

				for (int i = 0; i < app.selMax; i++)
				{
					cr = KEY_DIR_18;
					s = 1;
					__setColor(app, 0xffffff);
					if (i == app.selAsk)
					{
						if (app.genFlg == 0 || app.genFlg >= 3)
						{
							cr = 0x4020;
							if (app.genFlg >= 3)
							{
								cr |= 0x100000;
							}
							__setColor(app, 0xffff00);
							setHutiColor(app, 0);
							s |= 4;
						}
					}
					if (app.genCnt == 0)
					{
						key = 14 + i;
					}
					w = 684;
					h = 60;
                    x2 = (960 - w) / 2;
					y2 = 460 + i * (h + KEY_DIR_6);
					draw_win_cur_area(app, x2, y2, w, h, cr, key);
					if (japan){
						drawString_sub(app, eula_qes_str [i], x2 + w / 2, y2 + h / 2 - 10, s);
					}else{
						drawString_sub(app, e_eula_qes_str [i], x2 + w / 2, y2 + h / 2 - 10, s);
					}
				}
				
				// key is reset so that the agreement box gets _KEY_DIR_DOWN_R only after the
				// fade-in; the button loop may have left 14 or 15 in it.
				key = 0L;
				if (app.genCnt == 0)
				{
					key = _KEY_DIR_DOWN_R;
				}
				int east = 4;
				w = 500;
				h = 80;
				x2 = (960 - w) / 2;
				y2 = 290;
				cr = KEY_DIR_18;
				s = 1;
				__setColor(app, 0xffffff);

				draw_win_cur_area(app, x2, y2, w, h, cr, key);
				// The version from GSYS.eulaVer() is passed to String.Format with the second
				// template, drawn below the first line.
				string eulaVer = GSYS.eulaVer ();
                
				if (japan){
					drawString_sub(app, eula_pp_str[0], x2 + w / 2, y2 + h / 2 - (font_size+east), s);
					drawString_sub(app, String.Format(eula_pp_str[1], eulaVer), x2 + w / 2, y2 + h / 2 + (east), s);
				}else{
					drawString_sub(app, e_eula_pp_str[0], x2 + w / 2, y2 + h / 2 - (font_size+east), s);
					drawString_sub(app, String.Format(e_eula_pp_str[1], eulaVer), x2 + w / 2, y2 + h / 2 + (east), s);
				}
				
				if (app.genCnt == 0)
				{
					// Same tap rule as phase 111, except that the move sound plays only when the
					// move does not also decide.
					if ((app.joyCnt & 0x4c9L) == 0L && (app.joyTrg & 0xc000L) != 0L)
					{
						int bfidx = app.selAsk;
						app.selAsk = get_sc_key_idx(app.joyTrg & 0xc000L);
						if (bfidx == app.selAsk)
						{
							c3 = 1;
						}
						else
						{
							sel_ctrl_init(app, 0, app.selAsk, app.selMax);
							if (app.genFlg == 2)
								c3 = 1;
							else
								snd_req_sub(app, KEY_DIR_8, 1);
						}
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						if (app.genFlg == 0) c3 = 1;
					}
					else if ((app.joyTrg & _KEY_DIR_2) != 0L)
					{
						// _KEY_DIR_2 opens the agreement text through GSYS.eulaView() without
						// changing the choice. It is checked only when select was not pressed.
						GSYS.eulaView ();
					}
					if (c3 != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						// Declining stores 0 in sys_save[199]. Accepting calls GSYS.eulaCheckOK()
						// and stores 1. sys_save[KEY_DIR_SHARP] is then set to the same value, so
						// declining also writes 0 there before the save.
						if (app.selAsk == 0)
						{
							app.sys_save[199] = 0;
						}
						else
						{
							GSYS.eulaCheckOK();
							app.sys_save[199] = 1;
						}
						app.sys_save[KEY_DIR_SHARP] = app.sys_save[199];
						analytics_setting(app);
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						app.genCnt = 5;
						app.genFlg = 3;
					}
					else if (app.genFlg == 2)
					{
						if ((app.joyTrg & 1L) != 0L)
						{
							app.selAsk = 0;
							app.genFlg = 0;
						}
						else if ((app.joyTrg & 8L) != 0L)
						{
							app.selAsk = 1;
							app.genFlg = 0;
						}
						if (app.genFlg == 0)
						{
							snd_req_sub(app, KEY_DIR_8, 1);
							sel_ctrl_init(app, 0, app.selAsk, 2);
						}
					}
					else if (app.genFlg == 0)
					{
						app.selAsk = sel_ctrl(app);
					}
				}
				
				else if (app.genFlg == 1)
				{
					fillRectRGB(0, 0, 960, 640, 0 | (((255 * (app.genCnt) / 5) & 0xff) << KEY_DIR_10), 0, 1);
					app.genCnt--;
					if (app.genCnt == 0)
					{
						app.genFlg = 2;
					}
				}
				else if (app.genFlg >= 3)
				{
					app.genFlg++;
					if (app.genFlg >= KEY_DIR_2)
					{
						app.genFlg = 0;
					}
				}
				
				else
				{
					fillRectRGB(0, 0, 960, 640, 0 | (((255 * (5 - app.genCnt) / 5) & 0xff) << KEY_DIR_10), 0, 1);
					app.genCnt--;
					if (app.genCnt == 0)
					{
						// After the fade, an accepted agreement continues to the title entry
						// remembered in selNumMemEula and sends ver_str, with "a" appended when
						// crack_flg is set. A refusal goes back to title setup in phase 6.
						if (app.sys_save[199] != 0)
						{
							changeNextPhasePhaTit(app, selNumMemEula, false);
							string ast = "";
							if (shared_data.crack_flg != 0)	ast += "a";
							
							analytics_send_idx(app, KEY_DIR_ASTER, ver_str + ast, 1L);
						}
						else
						{
							app.gamPha = 6;
						}
					}
				}
				goto default;
			case 9:
				// fade_cnt arrives as -1. The first frame only raises it to 0. The second frame
				// loads font 128 and draws strength 51. Strengths 102 to 204 follow, and when
				// fade_cnt reaches 5, phase 2 takes over without drawing.
				int d = 1;
				if (app.fade_cnt == 0) char_font_set(app, 128);
				app.fade_cnt++;
				if (app.fade_cnt >= 5)
				{
					app.gamPha = 2;
					d = 0;
				}
				
				if (d != 0)
				{
					init_start_draw();
					if (app.fade_cnt > 0)
					{
						fillRectRGB(0, 0, 960, 640, 0 | (((255 * (app.fade_cnt) / 5) & 0xff) << KEY_DIR_10), 0, 1);
					}
				}
				goto default;
			case 2:
				// game_q_save_data -1 marks the quick-save state as unknown, so phase 7 checks it
				// again once.
				game_q_save_data = -1;
				_setSoftLabel(app, 0, "");
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				app.logo_idx = 0;
				app.fade_cnt = 0;
				ver_str = "Ver:" + Binding.ver_str_get();
                init_start_end();
				goto case 3;
			case 3:
				// logo_ptn holds one entry, so logo_idx must be 0 when this case runs.
				int[] logo_ptn = { 1 };
								
				image_ptn_set_name_png(app, "set", 1, null, -1, logo_ptn [app.logo_idx], KEY_ALL_WORK_IDX);
				
				// logo_cnt starts at this logo's duration and fade_cnt at 5, so phase 4 fades in
				// while logo_cnt counts down.
				app.logo_cnt =  logo_cnt_tim [app.logo_idx];
				app.fade_cnt = 5;
				app.gamPha = 4;
				goto default;
			case 4:
				__setColor(app, 0xffffff);
				_fillRect(0, 0, 960, 640);
				
				clip_enable_flg = false;
				
				// The 1136-wide target at x -88 overfills the 960-wide screen by 88 on each side
				// (960+2*88 = 1136). Clipping is off only for this draw.
				SprReqSubF(shared_data.all_img [1], -88, 0, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 640f / Iget_image_height(1), 0, -1, 0, 100, 100);

				clip_enable_flg = true;
				
				fillRectRGB(0, 0, 960, 640, 0 | (((255 * app.fade_cnt / 5) & 0xff) << KEY_DIR_10), 0, 1);
				i3d_flush(app);
		
				// When logo_cnt reaches 0, the next phase comes from logo_pha_chg. For phase 5,
				// the sys_save[KEY_DIR_23] counter, if it is at most 2, steps 0→2, 2→1, 1→0 and is
				// saved, and the screen is cleared.
				if (app.logo_cnt == 0)
				{
					app.gamPha = logo_pha_chg [app.logo_idx];
					app.logo_idx++;
					
					if (app.gamPha == 5)
					{
						if (app.sys_save [KEY_DIR_23] <= 2)
						{
							if (app.sys_save [KEY_DIR_23] == 0)
							{
								app.sys_save [KEY_DIR_23] = 2;
							}
							else
							{
								app.sys_save [KEY_DIR_23]--;
							}
							
							data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						}
						
						__setColor(app, 0);
						_fillRect(0, 0, 960, 640);
                        app.gamPha = 5;
						app.genCnt = 0;
					}
				}
				else
				{
					if (app.logo_cnt == logo_cnt_tim [app.logo_idx])
					{
						// On the first logo frame, while logo_cnt still equals the duration, the
						// battle materials and sys_save[KEY_DIR_29] character models are read.
						// When shadow_use_flg is false and a model loaded, a shadow model is
						// attached under the name "shadow".
						btl_chr_material_load();
						app.def_chr_obj_num = app.sys_save [KEY_DIR_29];
						for (int chr = 0; chr < app.sys_save [KEY_DIR_29]; chr++)
						{
							GSYS.fbx_data_read(chr, "cha/cha0" + chr);
							if (!app.shadow_use_flg && GSYS.cobj_data_obj[chr] != null)
							{
								GSYS.fbx_data_read(KEY_DIR_ANA_ALL3 + chr, "cha/S");
								GSYS.obj_parent_set(chr, KEY_DIR_ANA_ALL3 + chr, "shadow");
							}
						}
					}

					sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					
					// A press in bits 0x4400 after the fade-in cuts the logo short. logo_cnt 5
					// leaves five frames, each with logo_cnt below 5, so fade_cnt climbs back to 5
					// just as logo_cnt reaches 0.
					if (app.fade_cnt == 0 && (app.joyTrg & 0x4400L) != 0L)
					{
						app.logo_cnt = 5;
					}
					
					app.logo_cnt--;
					if (app.logo_cnt < 5)	app.fade_cnt++;
					else if (app.fade_cnt != 0) app.fade_cnt--;
				}
				goto default;
			case 100:
				// Reached from the title's 0x2000000 key or button 7. It releases the news window
				// and opens the page at once through phase 102.
				news_window_release();
				app.gamPha = 102;
				goto case 102;
			case 101:
				// Two-button prompt. Tapping the highlighted button or pressing select confirms,
				// with selNum 0 mapped to 2 (open the page in phase 102) and 1 mapped to 3 (back
				// to phase 5). Soft key 1 always gives 3, and tapping the other button only moves
				// the highlight.
				clip_enable_flg = false;
				
				SprReqSubF(shared_data.all_img [2], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(2), 768f / Iget_image_height(2), 0, -1, 0, 100, 100);

				clip_enable_flg = true;
				
				w = 700;
				h = 250;
				
				x = (960 - w) / 2;
				y = 640 - h - KEY_DIR_2;
				
				fillRectRGB(x, y, w, h, unchecked((int)0x80046fbc), 0, 1);
				__setColor(app, 0x252525);
				_drawRect(x, y, w, h);
				
				__setColor(app, 0xcfcddd);
				_drawRect(x+1, y+1, w-2, h-2);
				
				__setColor(app, 0x777491);
				_drawRect(x+2, y+2, w-4, h-4);
				
				int t = y + KEY_DIR_2;
				int inth = KEY_DIR_16;
				__setColor(app, 0xffffff);
				setHutiColor(app, 0);
				drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 480, t, 5);
				drawString_sub(app, "最新情報やセール情報をゲット！", 480, t + inth, 5);
				
				int uw = 660;
				int uh = 80;
				int ux = (960 - uw) / 2;
				int uy = y + 76;
				
				int tuw = 90;
				
				for (int n=0; n<2; n++)	
				{
					int cg = 1;
					if (app.selNum == n)
					{
						cg = 0x4010;
					}
					
					draw_win_cur_area(app, ux, uy+n*tuw, uw, uh, cg, 14+n);
					
					__setColor(app, 0xffffff);
					
					int si = 1;
					
					if (app.selNum == n)
					{
						__setColor(app, 0xffff00);
						setHutiColor(app, 0);
						si = si|4;
					}
					
					if (n==0)
					{
						drawString_sub(app, "KEMCOのFacebookページへ", 480, uy + n*tuw + (uh-KEY_DIR_10)/2, si);
					}
					else 
					{
						drawString_sub(app, "戻る", 480, uy + n*tuw + (uh-KEY_DIR_10)/2, si);
					}
				}
				
				shared_data.key_spr_not_draw = 1;
				cock_waku_draw(app, 0);
				
				int c4 = 0;
				if ((app.joyTrg & tap_key_get(14,2)) != 0)
				{
					int n = get_tap_key_idx(app.joyTrg,14,2);
					if (n == app.selNum)
					{
						c4 = 1;
						if (app.selNum == 0)	app.selNum = 2;
						else					app.selNum = 3;
					}
					else
					{
						app.selNum = n;
						snd_req_sub(app, KEY_DIR_8, 1);
					}
				}
				else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
				{
					c4 = 1;
					app.selNum = 3;
				}
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					c4 = 1;
					if (app.selNum == 0)	app.selNum = 2;
					else					app.selNum = 3;
				}
				else sel_ctrl(app);
				
				if (c4 != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					if (app.selNum == 2)	app.gamPha = 102;
					else					app.gamPha = 5;
				}
				
				goto default;
			case 102:
                // The phase is set back to 5 first, so the frame after the page opens rebuilds the
                // title. jump_web_page2 gets an app scheme plus a fallback web address, chosen by
                // japan.
                app.gamPha = 5;				
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				
				if (japan) {
					string fbScheme = "fb://profile/100000000000001";
					string fbFallback = "http://www.facebook.com/priritec.japan";
					jump_web_page2 (fbScheme, fbFallback);
				} else {
					string fbSchemeGlobal = "fb://profile/100000000000002";
					string fbFallbackGlobal = "http://www.facebook.com/priritec.global";
					jump_web_page2 (fbSchemeGlobal, fbFallbackGlobal);
				}
				goto default;
			case 106:
				news_window_release ();
				app.gamPha = 107;
				goto case 107;
			case 107:
				app.gamPha = 7;
				// otoiawase_wait 8 makes phase 7 hide the contact button and clear joyTrg for
				// eight frames after returning.
				otoiawase_wait = 8;
				otoiawase_req();
				goto case 7;
			case 5:
				if (app.map_op_del_flg)
				{
					// When map data was dropped, any pending btl_shouhi_agp_num is first added
					// into kakin_hensu[0] and saved, then the title images are reloaded.
					if (app.btl_shouhi_agp_num != 0)
					{
						sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
						data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
						kakin_point_update(app);
						app.btl_shouhi_agp_num = 0;
					}
					image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
					image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 358, 5, KEY_ALL_WORK_IDX);
					menu_bup_img_reset(app);
					app_image_load();

					app.map_op_del_flg = false;
				}
				game_q_save_data = -1;
				// kakin_hensu is reloaded from storage every time the title is rebuilt. This comes
				// after the save above, so a pending amount is kept.
				data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length*2);
				shared_data.sys_window_flg = 4;
				app.joy_wait = 6;
				app.joyTrg = 0;
				app.selOpt = 0;
				app.selOptSta = 0;
				
				snd_stop(app, 0);
				snd_stop(app, 1);
				
				delete_eve_field_map_tbl(app);
				ctl_img_free(app);
				btl_chr_img_init(app);
				map_chr_img_free(app);
				btl_voi_all_release();
				GSYS.game_btl_flg = false;
				app.fldNum = -1;
				app.plaNum = -1;
				app.startGameTime = app.suspendTime = 0;
				app.cur_col = 0;
				app.clr_save_flg = 0;
				if (icade_btn_data_init_chk ()) {
					icade_btn_data_init ();
				}
				icade_joy_data_work_set ();
				
				// Title setup needs check_free_size for 300*0x400 (307200). A failure sets
				// err_code 2 and returns before the default case.
				if (check_free_size(app, 300 * 0x400) == 0)
				{
					shared_data.err_code = 2;
					return;
				}
				
				app.keep_data_chk_start = 0;
				image_ptn_set_name_png(app, "set", 1, title_new_ptn, 456, 0, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", 9, kumo03_ptn, 461, 7, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", 10, null, -1, 8, KEY_ALL_WORK_IDX);
                
				app.title_bg_cnt = 0;
				app.title_bg_cnt2 = 0;
				app.title_bg_add = Int16.MaxValue;
				app.title_bg_add_hugo = 1;
                draw_title_init(app);
				app.logo_cnt = 0;
				app.fade_cnt = 5;
				for (int i = 1; i < 8; i++)
				{
					layer_zoom[i] = 1.0f;
				}
				app.bk_layer_zoom = 0f;
				app.game_load_flg = 0;
				app.kakin_shop_flg = 0;
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				menu_ret_cancel_flg = 0;
				
				chr_draw_scale_half_flg = 0;
				back_enable_flg = 1;
				cock_half_wait_init(app);
				// The collection is forced after the game-side images, voices and map data above
				// have been freed.
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				
				app.now_loading_type = 0;
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				app.soft_key_ret_hide = 0;
				app.zukan_jump_flg = 0;
				app.kakin_gatya_flg = 0;
				menu_work_init ();
				app.map_warp_fade_in_req = 0;
				app.tougijyou_next_flg = 0;
				app.zenmetu_bonus_item_cnt = 0;
				app.auto_quest_eve_flg = 0;
				app.auto_quest_lock_flg = 0;
				app.trap_btl_set_flg = false;
				app.mini_map_draw_wait = 0;
				goto case 6;
			case 6:
				game_q_save_flg = 1;
				game_q_save_data = -1;
				int listSel, firstSel;
				listSel = firstSel = 0;
				app.ttlDsp = 0;
				app.worpWalk = 0;
				app.mini_map_wait = 0;
				app.mini_map_pos = 0xff;
				
				// Load is enabled only if save_item_make filled at least one of the first five
				// sav_tmp_dat slots. In that case the cursor starts on load (2).
				int button_show_flg = 0;
				save_item_make(app);
				for (int i = 0; i < 5; i++)
				{
					if (app.sav_tmp_dat[i][0] != 0)
					{
						button_show_flg = 1;
						break;
					}
				}
				if (button_show_flg != 0)
				{
					app.ttlDsp = 1;
					firstSel = 2;
					listSel = 2;
				}
				
				sel_ctrl_init(app, 0, firstSel, 5);
                
                // A quick save moves the cursor to continue (1), overriding the load default.
                if (quick_save_chk(app) != 0)
				{
					app.selNum = 1;
					listSel = 1;
				}
				
				if (app.sys_save [101] != 0) {
					icade_active = true;
				} else {
					icade_active = false;
				}
				icade_key_csr_init();
				app.endFlg = 0;
				app.genFlg = 0;
				app.genCnt = 0;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				app.taiken_save_flg = 0;
				app.efe_wait_pha = 0;
				app.efe_wait_worp_x = -1;
				app.debComIdx = 0;
				app.bk_bgm = 0;
				app.bk_gamPha = 6;
				app.gamPha = 7;
				app.keep_data_chk_start = 0;
				shared_data.sys_window_flg = KEY_DIR_2;
				
				shared_data.key_spr_not_draw = 1;
				app.menu_act_time = 0;
				
				gctrl_game_init(app);
				app.review_flg = 0;
				movie_loop_cnt = Time.realtimeSinceStartup;
				app.mnuFlg = 0;
				app.efe_end_next_pha = 0;
				
				// The scrolling list holds indexes 0 to 5 with a quick save, and 0, 2, 3, 4, 5
				// without one, so entry 1 is left out. crack_flg trims the last entry. listSel
				// ends at 1 if either button was chosen and 0 otherwise, so dram_roll_init starts
				// at -1 or -2.
				if (quick_save_chk(app) != 0)
				{
					for (int i = 0; i < 6; i++)
					{
						app.have_item_list[i] = (short)i;
					}
					app.have_item_list_max = 6;
					if (shared_data.crack_flg != 0)
					{
						app.have_item_list_max--;
					}
				}
				else
				{
					app.have_item_list[0] = 0;
					app.have_item_list[1] = 2;
					app.have_item_list[2] = 3;
					app.have_item_list[3] = 4;
					app.have_item_list[4] = 5;
					app.have_item_list_max = 5;
					if (listSel != 0)
					{
						listSel = 1;
					}
					if (shared_data.crack_flg != 0)
					{
						app.have_item_list_max--;
					}
				}
				app.itemIdxSta = 0;
				app.itemIdx = 0;
				dram_roll_init(0, 1, 300, 262, app.have_item_list, null, null, 300, 60, ref app.have_item_list_max, 5, listSel - 2, 2);
				daily_bonus_flg = 0;
				
				goto case 7;
			case 7:
				// game_q_save_data is recomputed only when it is -1, which phases 2, 5 and 6 set.
				// It then becomes 1 with a quick save and 0 without one, and draw_ptn_key2 uses it
				// for the continue button.
				if (game_q_save_data == -1)
				{
					game_q_save_data = 0;
					if (quick_save_chk(app) != 0)	game_q_save_data =1;
				}
				shared_data.enable_vol = 1;
                app.ttl_btl_flg = false;
				app.title_jump = app.btl_jump = 0;
				app.kakin_jump_flg = 0;
				app.sync_time = 90;
				
				bgm_req(app, 0);
				app.selNum = icade_key_csr_get(app.selNum);
				
				__setColor(app, 0x0c0037);
				
				draw_title(app);
				
				i3d_flush(app);
				
				__setColor(app, 0xffff00);
				setHutiColor(app, 0);
				
				int tapLock = 0;
				
				// logo_cnt -1 means the button menu is showing. Any other value shows the
				// tap-anywhere screen: select there sets logo_cnt to -1, and tapLock keeps that
				// same frame's press from also choosing a menu entry.
				if (app.logo_cnt == -1)
				{
					// With crack_flg set, the review button is not drawn and help and options move
					// to other x positions.
					if (shared_data.crack_flg == 0)
					{
						draw_ptn_key(app, "ヘルプ", KEY_DIR_18, 514, KEY_DIR_1, 4, app.selNum);
						draw_ptn_key(app, "オプション", 347, 514, KEY_DIR_3, 3, app.selNum);
						draw_ptn_key(app, "レビュー", 662, 514, KEY_DIR_5, 5, app.selNum);
					}
					else
					{
						draw_ptn_key(app, "ヘルプ", 189, 515, KEY_DIR_1, 4, app.selNum);
						draw_ptn_key(app, "オプション", 504, 515, KEY_DIR_3, 3, app.selNum);
					}
					
					draw_ptn_key2(app, "コンティニュー", KEY_DIR_18, 395, KEY_DIR_12, 1, app.selNum, (game_q_save_data != 0)? 0 : 1);
					draw_ptn_key(app, "ニューゲーム", 347, 395, 14, 0, app.selNum);
					draw_ptn_key2(app, "ロードゲーム", 662, 395, KEY_DIR_2, 2, app.selNum, (app.ttlDsp != 0)? 0 : 1);
					
					if (app.fade_cnt == 0)
					{
						news_window_ctrl();
					}
					// The top-right contact button is registered as key 6. It is highlighted when
					// selNum is 6 and sys_save[KEY_DIR_17] is nonzero. Its label uses font
					// KEY_DIR_4, and the font is then set back to KEY_DIR_10.
					if (otoiawase_wait == 0) {
						w = 220;
						h = KEY_DIR_26;
						x2 = screen_ofx + (960 - (w + 4 + KEY_DIR_1));
						y2 = 2 - screen_ofy;
						int btnCol = KEY_DIR_2;
						int btnDeco = 0;
						__setColor(app, 0xffffff);
						setShadowColor(app, 0);
						if (app.selNum == 6 && app.sys_save[KEY_DIR_17] != 0)
						{
							btnCol = 0x4010;
							btnDeco = 4;
							__setColor(app, 0xffff00);
						}
						sys_key_req_num_tag(6, 1);
						draw_win_cur_area(app, x2, y2, w, h, btnCol, btnDeco, 100, KEY_LADDER);
						setFont(0, KEY_DIR_4);
						drawString_sub(app, "攻略／お問い合わせ", x2 + w / 2, y2 + (h - font_size) / 2 - 2, 9);
						setFont(0, KEY_DIR_10);
					} else {
						otoiawase_wait--;
						app.joyTrg = 0;
					}
					
					w = 180;
					h = KEY_DIR_26;
					x2 = KEY_DIR_5 - screen_ofx;
					y2 = 2 - screen_ofy;
					__setColor(app, 0xffffff);
					setShadowColor(app, 0);
					// The top-left image button, key 7, takes btnAlpha from icade_col_par_get when
					// it is selected and sys_save[KEY_DIR_17] is set.
					int btnAlpha = 100;
					if (app.selNum == 7 && app.sys_save [KEY_DIR_17] != 0)
					{
						btnAlpha = icade_col_par_get();
						__setColor(app, 0xffff00);
					}
					sys_key_req_num_tag(7, 1);
					SprReqSub(shared_data.all_img[10], x2, y2, -1, -1, -1, -1,
					          0, 0,
					          100, 100, 
					          0, -1, 0, 100, btnAlpha);
					sys_key_req(KEY_DIR_11, x2, y2, 150, KEY_DIR_ANA_ALL, 1, 2);
				}
				else
				{
					tapLock = 1;
					sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						app.logo_cnt = -1;
					}
				}
				
				bool titleSelDone = false;
				// Title input is taken only when no menu animation is running and no daily bonus
				// is showing, and either endFlg is set or a key in 0x41fc000 arrives after the
				// fade without tapLock.
				if (app.menu_act_time == 0 && daily_bonus_flg == 0 &&
					(app.endFlg != 0 || ((app.joyTrg & 0x41fc000L) != 0L && app.fade_cnt == 0 && tapLock == 0)))
				{
					// moved 0 confirms, because the key named the entry already selected. 1 only
					// moves the cursor. 2 ignores the press because load (with no saves) or
					// continue (with no quick save) is unavailable. In touch mode a move becomes a
					// confirm, so one tap starts the entry.
					int moved = 0;
					if ((app.joyTrg & _KEY_DIR_0) != 0L)
					{
						if (app.selNum != 0)
						{
							app.selNum = 0;
							shared_data._selNum = 0;
							moved = 1;
						}
					}
					else if ((app.joyTrg & _KEY_DIR_1) != 0L)
					{
						if (app.selNum != 4)
						{
							app.selNum = 4;
							shared_data._selNum = 4;
							moved = 1;
						}
					}
					else if ((app.joyTrg & _KEY_DIR_2) != 0L)
					{
						if (app.selNum != 2)
						{
							app.selNum = 2;
							shared_data._selNum = 2;
							moved = 1;
						}
						if (app.ttlDsp == 0)
						{
							moved = 2;
						}
					}
					else if ((app.joyTrg & _KEY_DIR_3) != 0L)
					{
						if (app.selNum != 3)
						{
							app.selNum = 3;
							shared_data._selNum = 3;
							moved = 1;
						}
					}
					else if ((app.joyTrg & _KEY_DIR_5) != 0L)
					{
						if (app.selNum != 5)
						{
							app.selNum = 5;
							shared_data._selNum = 5;
							moved = 1;
						}
					}
					else if ((app.joyTrg & 0x4000000L) != 0L)
					{
						if (app.selNum != 1)
						{
							app.selNum = 1;
							shared_data._selNum = 1;
							moved = 1;
						}
						if (game_q_save_data == 0)
						{
							moved = 2;
						}
					}
					if (touch_mode != 0 && moved == 1)
					{
						moved = 0;
					}
					if (moved == 0)
					{
						news_window_release();
						_setSoftLabel(app, 1, "");
						app.sftKeyChg2 = -1;
						app.sftKeyNum2 = 0;
						_setSoftLabel(app, 0, "");
						app.sftKeyChg = -1;
						app.sftKeyNum = 0;
						app.joy_wait = 2;
						app.continue_flg = 0;
						app.con_mst_flg = 0;
						app.worpFlg = 0;
						app.efe_draw_flg = 0;
						// Before any entry starts, isChangeEulaQuestion may divert to the
						// agreement in phase 112. The entry is saved in selNumMemEula so that
						// phase 113 can continue to it.
						if (isChangeEulaQuestion(app, app.selNum))
						{
							selNumMemEula = app.selNum;
							app.gamPha = 112;
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							changeNextPhasePhaTit(app, app.selNum, true);
						}
					}
					else if (moved == 1)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
					}
					titleSelDone = true;
				}
				
				if (!titleSelDone)
				{
					// The web-page and contact buttons act only after the fade, and only while the
					// phase is still 7, so a choice made above in this frame takes priority.
					if (app.fade_cnt == 0)
					{
						if (app.gamPha == 7)
						{
							if ((app.joyTrg & 0x1000000L) != 0L || (app.selNum == 6 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.gamPha = 106;
							}
							else if ((app.joyTrg & 0x2000000L) != 0L || (app.selNum == 7 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.gamPha = 100;
							}
						}
						snd_on_off_chk(app);
					}
					
					// A positive fade_cnt fades in, with strength 255*fade_cnt/5 from 255 at 5. A
					// negative one counts up from -5 with strength 255*(5+fade_cnt)/5 rising from
					// 0 to 204, and on reaching 0 it is set to 9999 rather than left at 0.
					if (app.fade_cnt != 0)
					{
						if (app.fade_cnt > 0)
						{
							str_canvas_flush();
							fillRectRGB(0, 0, 960, 640, 0 | (((255 * app.fade_cnt / 5) & 0xff) << KEY_DIR_10), 0, 1);
							i3d_flush(app);
							app.fade_cnt--;
						}
						else
						{
							str_canvas_flush();
							fillRectRGB(0, 0, 960, 640, 0 | (((255 * (5 + app.fade_cnt) / 5) & 0xff) << KEY_DIR_10), 0, 1);
							i3d_flush(app);
							app.fade_cnt++;
							
							if (app.fade_cnt == 0)
							{
								app.fade_cnt = 9999;
							}
						}
					}
				}
				
				if (app.menu_act_time != 0)
				{
					title_menu_back(app);
					title_menu_back_end (app);
				}
				
				goto default;
			case 57:
				bgm_req(app, 0);
				app.selNum = icade_key_csr_get(app.selNum);
				__setColor(app, 0x0c0037);
				
				draw_title(app);
				
				draw_ptn_key_sub(app, "さくさく", 142, 385, 202, 72, 14, 0, app.selNum, 0);
				draw_ptn_key_sub(app, "じっくり", 592, 385, 202, 72, KEY_DIR_2, 2, app.selNum, 0);
				
				fillRectRGB(-screen_ofx, 480 + screen_ofy, screen_width, 160, unchecked((int)0xcc000000), -1, 1);
				
				__setColor(app, 0xfff726);
				drawStringCenter("ゲームモードを選択してください。", 480, 490 + screen_ofy);
				
				__setColor(app, 0xffffff);
				drawStringCenter("さくさく: 敵の難易度は低めなので、ＲＰＧ初心者におすすめ！", 480, 535 + screen_ofy);
				
				__setColor(app, 0xff8899);
				drawStringCenter("じっくり: 敵は強くヒトクセ有り！\u3000戦闘をジックリ、プレイ！", 480, 580 + screen_ofy);
				
				// Choosing a mode takes two frames. The first confirm plays the sound and sets
				// genFlg 1. On the next frame, genFlg being nonzero enters this block with
				// modeMoved 0, frees the title images and starts the new game in phase 11.
				if ((app.joyTrg & 0x3c000L) != 0L || app.genFlg != 0) {
					int modeMoved = 0;

					if (app.genFlg == 0) {
					 if ((app.joyTrg & _KEY_DIR_0) != 0L){
						 if (app.selNum != 0) {
						    app.selNum = 0;
						    shared_data._selNum = 0;
						    modeMoved = 1;
						   }
					 } else if ((app.joyTrg & _KEY_DIR_2) != 0L) {
					    if (app.selNum != 2) {
						    app.selNum = 2;
						    shared_data._selNum = 2;
						    modeMoved = 1;
						}
					  }
				     
				     if (touch_mode != 0 && modeMoved == 1){
						   modeMoved = 0;
					  }
				   }
					
				   if (modeMoved == 0) {
					 if (app.genFlg == 0)
					 {
                        snd_req_sub(app, KEY_DIR_9, 1);
						app.genFlg = 1;
						app.sftKeyChg = 0;
					 } else {
						snd_stop(app, 0);
						image_delete(app, 1);
						app.sync_time = KEY_DIR_ALL;
						image_delete(app, 2);
						image_delete(app, 9);
						image_delete(app, 3);
						image_delete(app, 10);
						__setColor(app, 0);
						_fillRect(0, 0, 960, 640);
									                    
						game_data_init(app);
						
                        // The chosen entry, 0 or 2, is stored in scr_flg[140], copied to
                        // sys_save[KEY_DIR_11] and saved, then reported through
                        // analytics_gameLV_change.
                        app.scr_flg [140] = (sbyte)app.selNum;
						app.sys_save [KEY_DIR_11] = app.scr_flg [140];
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						analytics_gameLV_change(app, app.selNum, 0, 0);
						app.map_name_idx = app.scr_hensu[260];
						app.map_name_cancel = 0;
						app.battle_flg = false;
						app.jskl_set_flg = false;
						app.sftKeyChg = 0;
						app.gamPha = 11;
						app.genCnt = 0;
						app.genFlg = 0;
						app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
						app.startGameTime = currentTimeMillis();
						app.suspendTime = 0;
						msg_rireki_init(app);
					}
				   } else if (modeMoved == 1){
					  snd_req_sub(app, KEY_DIR_8, 1);
				   }
				} else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
					// Soft key 1 backs out to title setup in phase 6.
					snd_req_sub(app, KEY_DIR_9, 1);
					app.gamPha = 6;
					app.sftKeyChg = 0;
				}
				cock_waku_draw(app, 0);
				
				goto default;
			case 42:
				
				app.gamPha = KEY_DIR_29;
				app.proPha = 0;
				goto case 43;
			case 43:
				// draw_pos_bai_flg is forced to 0 for the whole prologue and restored at the end
				// of the case.
				int aff = draw_pos_bai_flg;
				draw_pos_bai_flg = 0;
				snd_on_off_chk(app);
				
				__setColor(app, 0x0c063a);
				_fillRect(0, 0, 960, 640);
				sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				
				// genCnt advances by 1 per frame, or by KEY_DIR_2 while select is held, which
				// speeds up the scroll.
				if ((app.joy & _KEY_DIR_SELECT) != 0L || (app.joyPad & _KEY_DIR_SELECT) != 0L)
				{
					app.genCnt = app.genCnt + KEY_DIR_2;
				}
				else
				{
					app.genCnt++;
				}
				
				// In proPha, 0 starts the music and an effect, and 5 waits for bit 128 of
				// efe_draw_flg to show the effect has finished. 6 scrolls the text, and 7 plays
				// the closing effect and picks the next phase. 8 goes straight to phase 11.
				switch (app.proPha)
				{
					case 0:
						bgm_req(app, 8);
						app.proPha = 5;
						app.pro_fill_ht = KEY_DIR_26;
						efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
						goto case 5;
					case 5:
						SprReqSubF(shared_data.all_img [1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
						disp_efe_ctrl(app);
						
						if ((app.efe_draw_flg & 128) != 0)
						{
							app.genCnt = 0;
							app.pro_str_idx = -9;
							app.proPha = 6;
						}
						else
						{
							efe_draw(app);
						}
						 
						break;
					case 6:
						SprReqSubF(shared_data.all_img [1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
						
						setClipPush ();
						
						setClip (0, 115, 960, 429);

						// pro_str_idx starts at -9, so rows with a negative index are skipped at
						// first. It steps up each time genCnt reaches (pro_str_idx+10)*KEY_DIR_12.
						// Each of the nine rows is raised by genCnt % KEY_DIR_12 and the y is
						// doubled, inside a clip from y 115 with height 429.
						if (app.genCnt >= (app.pro_str_idx + 10) * KEY_DIR_12)
						{
							app.pro_str_idx++;
						}
						
						for (int p = 0; p < 9; p++)
						{
							if (p + app.pro_str_idx < 0 || p + app.pro_str_idx >= prologue2_str.Length)	continue;
							
							// Each prologue2_str row holds a col_tbl index stored as text,
							// followed by the line to draw.
							int col = int.Parse (prologue2_str[p + app.pro_str_idx][0]);
							__setColor(app, col_tbl [col]);
							drawString_sub(app, prologue2_str [p + app.pro_str_idx][1], 480, (USER_KEY_BUTTON_MAX + p * KEY_DIR_12 - (app.genCnt % KEY_DIR_12)) * 2, 0x01);
						}
						setClipPop ();
						
						// Scrolling ends once genCnt passes
						// (prologue2_str.Length+8)*KEY_DIR_12+KEY_DIR_16, and the closing effect
						// 14 is started.
						if (app.genCnt > (prologue2_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16)
						{
							app.proPha = 7;
							efe_set(app, 14, 10, 0, 0, 0);
						}
						break;
					case 7:
						SprReqSubF(shared_data.all_img [1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
						disp_efe_ctrl(app);
						
						if ((app.efe_draw_flg & 128) != 0)
						{
							__setColor(app, 0);
							_fillRect(0, 0, 960, 640);
							image_delete(app, 1);
							// scr_hensu[90] and [89] decide the exit. Both 0 starts the game in
							// phase 11 and sets flag 60, [88] to 99 and [89] to 1. [90] at 0 with
							// [89] set goes to phase KEY_DIR_30 with credit_idx 0. Anything else
							// returns to the title (5).
							if (app.scr_hensu [90] == 0 && app.scr_hensu [89] == 0)
							{
								app.gamPha = 11;
								app.scr_flg [60] = 1;
								app.scr_hensu [88] = 99;
								app.scr_hensu [89] = 1;
							}
							else if (app.scr_hensu [90] == 0)
							{
								app.gamPha = KEY_DIR_30;
								app.credit_idx = 0;
								app.sftKeyChg = KEY_DIR_4;
								app.sftKeyChg2 = 0;
								app.genCnt = KEY_DIR_16;
							}
							else 
							{
								app.gamPha = 5;
							}
							app.efe_draw_flg = 0;
							snd_stop(app, 0);
							app.sftKeyChg = 0;
						}
						else
						{
							efe_draw(app);
						}
						
						break;
					case 8:
						__setColor(app, 0);
						_fillRect(0, 0, 960, 640);
						image_delete(app, 1);
						app.gamPha = 11;
						app.efe_draw_flg = 0;
						snd_stop(app, 0);
						app.sftKeyChg = 0;
						break;
				}
				
				draw_pos_bai_flg = aff;
				goto default;
			case 44:
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				msg_window_draw2(app, 0 - screen_ofx, 0 - screen_ofy, 0, screen_height);
				setFont(0, KEY_DIR_10);
				
				__setColor(app, 0xffffff);
				if (app.credit_idx == 0)
				{
					drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 480, 160);
					
					__setColor(app, 0x00ffff);
					drawStringCenter("「◆」マークのついたセーブデータをロードすると、", 480, 220);
					
					__setColor(app, 0xffffff);
					drawStringCenter("ギルドからスタートします。", 480, 280);
					drawStringCenter("図鑑やレシピを集めたり、さらなる強さを求めたりと", 480, 310);
					drawStringCenter("引き続き、ゲームをお楽しみください。", 480, 340);
					
					__setColor(app, 0xff0000);
					drawStringCenter("※注意！\u3000「◆」マークのセーブデータは、カナイ影との戦闘後データになりますので、", 480, 400);
					drawStringCenter("保存先には、十分ご注意ください。", 480, 430);
				}
				draw_ptn(app, 204, 894 + screen_ofx, 480 + screen_ofy + 104 - KEY_DIR_SC_UP + app.sysTim / 4 % 5);
				
				sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				
				// genCnt holds off input for its count. After that, select advances credit_idx,
				// and at 1 the code builds the clear save, sets sys_save[KEY_DIR_5] and saves it,
				// then moves to phase KEY_DIR_10 with title_jump set.
				if (app.genCnt > 0)
				{
					app.genCnt--;
				}
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
					app.credit_idx++;
					if (app.credit_idx == 1)
					{
						app.gamPha = KEY_DIR_10;
						app.clr_save_flg = 1;
						app.title_jump = 1;
						clear_save_make(app);
						app.sys_save [KEY_DIR_5] = 1;
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						app.sftKeyChg = 9;
					}
				}
				
				goto default;
			case 20:
				// The init step falls into the running phase. The menu is drawn only while
				// menu_load_ctrl leaves gamPha at KEY_DIR_7, and then only while it is animating
				// or not yet ended.
				menu_load_init(app);
				goto case 21;
			case 21:
				draw_title(app);
			
				menu_load_ctrl(app);
				if (app.gamPha == KEY_DIR_7)
				{
					title_menu_back(app);
					if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
					{
						menu_load_draw(app);
					}
					title_menu_back_end (app);
					if (app.title_jump != 0)
					{
						cock_waku_draw(app, 0);
					}
				}
				goto default;
			case 24:
				menu_save_init(app);
				goto case 25;
			case 25:
				// Save menu with the same structure as the load menu, drawn over black instead of
				// the title. The frame overlay also appears after a clear or taiken save.
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				menu_save_ctrl(app);
				if (app.gamPha == KEY_DIR_11)
				{
					title_menu_back(app);
					if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
					{
						menu_save_draw(app);
					}
					title_menu_back_end (app);
					if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0)
					{
						cock_waku_draw(app, 0);
					}
				}
				goto default;
			case 11:
				// Prepares the map load. It frees battle and map resources, hands off to the
				// loader with get_res_mode 2 (row 1) and phase KEY_DIR_SC_UP, and sets
				// coroutine_make_flg, which phase 12 waits on.
				story_notify_init(app);
				zukan_atama_init(app);
				
				ctl_img_free(app);
				btl_chr_img_init(app);
				btl_voi_all_release();
				map_chr_img_free(app);
				monster_data_all_read(app);
				image_delete(app, KEY_DIR_ANA_ALL);
				image_delete(app, KEY_DIR_ANA_ALL2);
				image_delete(app, 57);
				image_delete(app, 11);
				image_delete(app, KEY_DIR_MOVE);
				image_delete(app, 1);
				
				// A continue from a save, when scr_flg[60] is clear, sets efe_wait_pha to 2.
				if (app.continue_flg != 0 && app.scr_flg[60] == 0)
				{
					app.worpWalk = 0	;
					app.efe_wait_pha = 2;
				}
				
				app.get_res_mode = 2;
				app.get_res_mode_idx = 0;
				app.draw_gage_len = 0;
				app.gamPha = KEY_DIR_SC_UP;
				
				app.sftKeyChg = 0;
				app.bk_sftKeyChg2 = app.bk_sftKeyChg = -1;
				app.niku_reset_cancel_flg = 0;
				shared_data.key_spr_not_draw = 0;
				
				app.sub_cock_draw_cancel_flg = 0;
				
				app.game_load_flg = 0;
				layer_zoom[1] = 1.0f;
				GSYS.res_unload_req_flg = 1;
				// Collecting again after the finalizer wait reclaims objects that were only freed
				// by finalizers.
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				key_buf_clear();
				if (app.scr_flg [101] == 2)		__setColor(app, 0xffffff);
				else							__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				coroutine_make_flg = 1;
				goto default;
			case 12:
				layer_zoom[1] = 1.0f;
				if (app.scr_flg [101] == 2)		__setColor(app, 0xffffff);
				else							__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				
				if (app.scr_flg[101] == 0)
				{
					draw_now_loading(app, app.sysTim, icade_col_par_get());
				}
				
				// The map starts only when coroutine_pha is 0 and coroutine_make_flg is clear.
				// Until then each frame just shows the loading screen.
				if (coroutine_pha == 0 && coroutine_make_flg == 0)
				{
					all_kaifuku_chk = 1;
					
					GSYS.route_ctrl_init(1);
					
					zoom_tx = zoom_ty = -1;
					app.gamPha = KEY_DIR_SC_DN;
					
					app.scr_flg [KEY_DIR_14] = KEY_DIR_2;
					
					app.scr_flg [63] = 0;
					
					app.now_loading_type = 0;
					
					// With scr_hensu[299] at or below 0, cel_move_cnt is 6 with the world table
					// unless scr_flg[KEY_DIR_23] is 2. Above 0, or with that flag, it is 4 with
					// the base table. world_data_init runs only for the first case.
					if (app.scr_hensu[299] <= 0)
					{
						if (app.scr_flg[KEY_DIR_23] == 2)
						{
							cel_move_cnt = 4;
							nuru_chk_tbl = nuru_chk_tbl_base;
						}
						else
						{
							cel_move_cnt = 6;
							nuru_chk_tbl = nuru_chk_tbl_world;
						}
					}
					else
					{
						cel_move_cnt = 4;
						nuru_chk_tbl = nuru_chk_tbl_base;
					}
					
					map_bgm_req_set(app);
					
					wep_work_err_chk (app);
					
					if (app.scr_hensu[299] <= 0)
						world_data_init (app);
					
					// A pending map_warp_fade_in_req of 1 starts effect KEY_DIR_SC_DN, and 2
					// starts effect 11 at 480,320. It is then cleared.
					if (app.map_warp_fade_in_req != 0)
					{
						if (app.map_warp_fade_in_req == 1)	efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
						else if (app.map_warp_fade_in_req == 2)		efe_set(app, 11, 4, 480, 320, 0);
						app.map_warp_fade_in_req = 0;
					}
				}
				shared_data.sys_window_flg = KEY_DIR_2;
				
				goto default;
			case 32:
				pha_btl_ini(app);
				
				GSYS.route_ctrl_init(1);
				
				zoom_tx = zoom_ty = -1;
				ply_next_pos_init(app);
				goto default;
			case 49:
				pha_btl_retry_ini(app);
				goto default;
			case 33:
				pha_btl_ini_map(app);
				goto default;
			case 52:
				pha_btl_ini_map2(app);
				goto default;
			case 75:
				GSYS.game_btl_flg = true;
				
				char_font_set(app, KEY_DIR_2);
				
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				draw_now_loading(app, app.sysTim, icade_col_par_get());
				
				// ply_fbx_load_idx counts six loading-screen frames before phase 76.
				app.ply_fbx_load_idx++;
				if (app.ply_fbx_load_idx >= 6)
				{
					app.gamPha = 76;
					app.ply_fbx_load_idx = 0;
				}
				
				goto default;
			case 76:
				pha_btl_ini2(app);
				goto default;
			case 77:
				pha_btl_ini3(app);
				goto default;
			case 34:
				pha_btl(app);
				goto default;
			case 13:
				monster_zukan_ctrl_init();
				player_move_flg = 0;
				
				shared_data.sys_window_flg |= KEY_DIR_2;
				snd_on_off_chk(app);
				// sync_time starts at KEY_DIR_ALL each frame. Below it is lowered to 90 with a
				// menu or cptDrw bits 0x1408, or to 60 under a script lock or message wait.
				app.sync_time = KEY_DIR_ALL;

				// While the message history is shown, the script does not run. cptDrw takes
				// msgFlg, and bits 0x208 are dropped during effects 1 to 3 or pending effects
				// unless mov_next_flg is set.
				if (app.rireki_disp_flg != 0)
				{
					app.cptDrw |= app.msgFlg;
					if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX))
					{
						if (app.mov_next_flg == false)
						{
							app.cptDrw &= ~0x208;
						}
					}
					
					if (app.scr_msg_wait == 2)
					{
						if (app.uin_cnt > 0)	app.uin_cnt_copy = app.uin_cnt;
						app.uin_cnt = 0;
					}
					
					if (app.scr_msg_wait == 3 || app.scr_msg_wait == 4)
					{
						cptDraw_clr(app, app.bup_not_clr);
					}
				}
				
				else
				{
					// Route movement runs only when no lock, wait, running effect (a finished one,
					// with bit 128, is allowed) or menu blocks it. In blocked frames, and after
					// heal, libra, world-return or trap states, the route and move target are
					// reset.
					if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 &&
						(app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && app.mnuFlg == 0)
					{
						GSYS.route_ctrl_exec();
						if (app.sys_save [KEY_DIR_17] == 0) {
							app.key_pad_chg_draw = 1;
						}
						
						if (app.heal_auto_pha != 0 || app.libra_mode_flg != 0 || app.world_map_ret_flg != 0 || app.map_trap_menu_flg != 0)
						{
							GSYS.route_ctrl_init(1);
							ply_next_pos_init(app);
							zoom_tx = zoom_ty = -1;
						}
					}
					else
					{
						GSYS.route_ctrl_init(1);
						ply_next_pos_init(app);
					}

					run_scr(app);
					// When run_scr loads a game, the rest of this phase is skipped for the frame.
					if (app.game_load_flg != 0)
					{
						app.game_load_flg = 0;
						goto default;
					}
					
					if (app.mnuFlg != 0 || (app.cptDrw & 0x1408) != 0)
					{
						app.sync_time = 90;
					}
					
					else if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
					{
						app.sync_time = 60;
					}
				}
				paint_scr(app);
				monster_zukan_ctrl();
				story_notify_ctrl(app);
				game_end_chk(app);
				
				// cock_half_wait counts up to KEY_DIR_26 while nothing moves the player, and
				// resets to 0 on direction input or when a move target is pending.
				if (player_move_flg == 0 && shared_data.key_deg == -1 && icade_move_key_on() == false)
				{
					if (app.cock_half_wait < KEY_DIR_26)
						app.cock_half_wait++;
				}
				else if (shared_data.key_deg != -1 || icade_move_key_on() == true ||
				         app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0)
				{
					app.cock_half_wait = 0;
				}
				
				goto default;
				
			case 47:
				pha_btl_end_ini(app);
				goto default;
				
			case 37:
				pha_btl_end(app);
				goto default;
			
			case 71:
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);

				// genCnt delays the return to the map and shows the loading screen for each
				// remaining count.
				if (app.genCnt > 0)
				{
					app.genCnt--;
					draw_now_loading(app, app.sysTim, icade_col_par_get());
					goto default;
				}
				
				map_chr_img_set (app, app.scr_hensu[299]);
				
				if (app.map_op_del_flg) {
					if (app.scr_hensu [299] <= 0) {
						char_font_set (app, KEY_DIR_18);
					} else {
						char_font_set (app, USER_KEY_BUTTON_MAX);
					}
					app.map_op_del_flg = false;
				}
				
				// A scr_hensu[261] of 2 requests a fade effect once and is then cleared.
				if (app.scr_hensu [261] == 2) {
					app.scr_hensu [261] = 0;
					efe_set (app, KEY_DIR_SC_DN, 5, 0, 0, 0);
				}
				
				app.mnuFlg = 0;
				app.selMnu = 0;
				app.map_rewrite_flg = 1;
				app.gamPha = KEY_DIR_SC_DN;
				app.bk_gamPha = KEY_DIR_SC_DN;
				shared_data.sys_window_flg &= ~0x20;
				shared_data.key_spr_not_draw = 0;
				if (app.bk_layer_zoom != 0f)
				{
					layer_zoom[1] = app.bk_layer_zoom;
					app.bk_layer_zoom = 0f;
				}
				key_buf_clear();
				
				// As in phase 5, any pending btl_shouhi_agp_num is added into kakin_hensu[0] and
				// saved.
				if (app.btl_shouhi_agp_num != 0)
				{
					sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
					data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
					kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
				
				app.tougijyou_next_flg = 0;
				app.scr_flg [142] = 0;
				
				if (app.scr_hensu [317] == 250) {
					app.not_flip_cnt = 1;
				}
				app.auto_quest_eve_flg = 0;
				// auto_quest_end_chk returns -1 or a slot. The event number is
				// scr_hensu[1251+slot] minus 9001; for example, 9004 gives 3.
				int ai = auto_quest_end_chk(app);
				if (ai != -1) {
					auto_quest_eve_set (app, app.scr_hensu [1251 + ai] - 1 - 9000);
				}
				
				// Each sub_quest_mon_cnt row whose flag (column 1) is 1, and whose land (column 7)
				// is -1 or matches the land of the current map, sets scr_flg[66] to 2.
				for (int i = 0; i < sub_quest_mon_cnt.GetLength(0); i++)
				{
					if (app.scr_flg[sub_quest_mon_cnt[i, 1]] == 1)
					{
						if (sub_quest_mon_cnt[i,7] == -1 || map_land_chg(app, sub_quest_mon_cnt[i, 7], 3) == map_land_chg(app, app.scr_hensu[260], 3))
						{
							app.scr_flg[66] = 2;
						}
					}
				}
				goto default;
			case 38:
				app.gamPha = KEY_DIR_25;
				app.genCnt = 0;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;				
				app.q_active = 0;
				app.q_active2 = 0;
				goto case 39;
			case 39:
				pha_btl_game_over(app);
				goto default;
			case 40:
				app.gamPha = KEY_DIR_27;
				app.sftKeyChg2 = 0;
				app.sftKeyChg = 3;
				app.map_name_pha = 0;
				if (all_warp_use_chk(app) == 0)
					app.sftKeyChg2 = 0;
				
				app.player_max = (sbyte)player_num_get(app);
				app.selCurPos = app.show_chr = 0;
				
				world_map_show_init(app);
				shared_data.key_spr_not_draw = 1;
				app.selEqu = 0;
				app.genCnt = 0;
				app.selOpt = 0;
				app.selMnu = 0;
				app.warp_cur = 0;
				// selOdr is 0 (warp list) when scr_hensu[299] is at or below 0 and 1 (escape) when
				// it is above 0. It becomes -1, which disables the action, when
				// scr_hensu[SYS_KEY_BUTTON_ON] is set in the first case, or when the map has no
				// escape entry or scr_hensu[264] is set in the second.
				if (app.scr_hensu [299] <= 0)
				{
					app.selOdr = 0;
				}
				else
				{
					app.selOdr = 1;
				}

				if (app.scr_hensu [299] <= 0 && app.scr_hensu [SYS_KEY_BUTTON_ON] != 0
					|| app.scr_hensu [299] > 0 && (map_escape_tbl [app.scr_hensu [260]] [0] < 0 || app.scr_hensu [264] != 0)
				)
				{
					app.selOdr = -1;
				}

				goto default;
			case 41:
				app.sync_time = 90;
				snd_on_off_chk(app);

				// Event characters keep animating unless their gchr_flg has any KEY_DIR_SHARP
				// bits.
				for (int i = 0; i < app.eveChrCnt; i++)
				{
					if (app.gchr_flg [i] != 0 && (app.gchr_flg [i] & KEY_DIR_SHARP) == 0)
						gchr_cnt_ctrl (app, i);
				}
				paint_scr(app);
				
				world_map_show(app);
				
				cock_waku_draw(app, 0);
				
				if (app.efe_draw_flg == 0)
				{
					int nextAsk = 0;
					// Soft key 1 at the top level closes the map with effect 14 and returns to
					// bk_gamPha through efe_end_next_pha. Inside the list it backs out one level:
					// the confirm step first, then the list.
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						if (app.selMnu == 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							efe_set(app, 14, 5, 0, 0, 0);
							app.efe_end_next_pha = (short)app.bk_gamPha;
							app.sync_time = KEY_DIR_ALL;
						}
						else
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							if (app.genFlg == 0)
							{
								app.selMnu = 0;
								app.mnuFlg = 0;
							}
							else
								app.genFlg = 0;
						}
					}
					else
					{
						if (app.selMnu == 0)
						{
							if (app.selOdr >= 0 && (app.joyTrg & 0x4400L) != 0L)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selMnu = 1;
								app.selAsk = 1;
								// Opening the warp list clears 700 shop_item_list slots, fills
								// them with warp_list_make and builds the scrolling list from
								// mnuMax entries.
								if (app.selOdr == 0)
								{
									app.mnuFlg = 0x100000;
									for (int i = 0; i < 700; i++) {
										app.shop_item_list [i] = 0;
									}
									app.warp_cur = 0;
									app.mnuMax = (short)warp_list_make(app, app.shop_item_list, 0);
									dram_roll_init(0, 1, 300, 262, app.shop_item_list, app.menu_one_page_data, null, 300, 60, ref app.mnuMax, 5, -2, 2);
								}
							}
						}
						else if (app.selMnu == 1)
						{
							if (app.selOdr == 0)
							{
								if (app.genFlg == 0)
								{
									app.selOpt = dram_item_list_ctrl(app, 0, app.joyCnt);
									
									if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
									{
										// Selecting a row at or past mnuMax does nothing but reset
										// the drag state.
										if (app.selOpt < app.mnuMax)
										{
											snd_req_sub(app, KEY_DIR_9, 1);
											app.genFlg = 1;
											app.selAsk = 1;
											app.warp_cur = (short)app.selOpt;
										}
										else
										{
											app.selOpt = 0;
											drag_button_idx_chk2(0, -2);
										}
									}
								}
								else
								{
									// In the confirm step, a tap picks by position and decides at
									// once. Choice 0 returns to the list; any other choice starts
									// effect 14, whose end performs the warp. Held keys in 0xc0
									// toggle the choice with (selAsk+1)&1, so 0 becomes 1 and 1
									// becomes 0.
									if ((app.joyCnt & 0x4c9L) == 0L && (app.joyTrg & 0xc000L) != 0L)
									{
										app.selAsk = get_sc_key_idx(app.joyTrg & 0xc000L);
										nextAsk = 1;
									}
									
									if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || nextAsk != 0)
									{
										snd_req_sub(app, KEY_DIR_9, 1);
										if (app.selAsk == 0)	app.genFlg = 0;
										else
										{
											efe_set(app, 14, 10, 0, 0, 0);
											app.sftKeyChg = 0;
										}
									}
									
									else if ((app.joyCnt & 0xc0L) != 0L)
									{
										app.selAsk = (app.selAsk + 1) & 0x1;
										snd_req_sub(app, KEY_DIR_8, 1);
									}
								}
							}
							
							else
							{
								if ((app.joyCnt & 0x4c9L) == 0L && (app.joyTrg & 0xc000L) != 0L)
								{
									app.selAsk = get_sc_key_idx(app.joyTrg & 0xc000L);
									nextAsk = 1;
								}
									
								if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || nextAsk != 0)
								{
									snd_req_sub(app, KEY_DIR_9, 1);
									// For escape, choice 1 calls efe_wait_set(4) and any other
									// choice returns to the top level.
									if (app.selAsk == 1)
									{
										efe_wait_set(app, 4);
									}
									else
									{
										app.selMnu = 0;
									}
								}
								
								else if ((app.joyTrg & 0xc0L) != 0L)
								{
									app.selAsk = (app.selAsk + 1) & 0x1;
									snd_req_sub(app, KEY_DIR_8, 1);
								}
							}
						}
					}
				}
				
				else
				{
					disp_efe_ctrl(app);
					// When efe_end_next_pha is negative, the map-view selection state is reset.
					// The default case later turns -1 back into 0.
					if (app.efe_end_next_pha < 0)
					{
						image_delete(app, 1);
						shared_data.key_spr_not_draw = 0;
						app.sftKeyChg = 2;
						app.sftKeyChg2 = 5;
						app.selEqu = 0;
						app.genCnt = 0;
						app.selOpt = 0;
						app.selMnu = 0;
						app.selSys = 0;
						app.selGrp = 0;
					}
					if ((app.efe_draw_flg & 128) != 0)
					{
						// When the effect finishes, effect KEY_DIR_SC_DN simply ends. Otherwise
						// selOdr 0 performs the warp, and any other value performs the escape.
						if ((app.efe_draw_flg & 127) == KEY_DIR_SC_DN)
						{
							app.efe_draw_flg = 0;
						}
						else if (app.selOdr == 0)
						{
							app.mnuFlg = 0;

							image_delete(app, 1);
							image_delete(app, 2);
							
							// The target od is looked up in the current world's city list. If it
							// is found and its jump entry is nonzero, the position is that tile
							// times 60 (tile 3 gives 180); otherwise the player keeps the current
							// position. The warp map is the world index shifted left by 2.
							int od = app.shop_item_list[app.warp_cur];
							int wo = get_now_world(app);
							short[] test;
							test = new short[mini_map_town_point[wo].Length];
							int allCityNum = warp_list_make(app, test, 1);
							int p;
							for (p = 0; p < allCityNum; p++)
							{
								if (test [p] == od) {
									break;
								}
							}
							app.gamPha = 11;
							app.worpMuki = 3;
							app.scr_hensu [260] = (short)get_now_world(app);
							app.worpMap = get_now_world(app) << 2;
							app.worpFlg = 2;
							if (p < allCityNum)
							{
								if (map_jump_pos_tbl [od] [0] != 0 && map_jump_pos_tbl [od] [1] != 0)
								{
									app.worpPosX = map_jump_pos_tbl [od] [0] * 60;
									app.worpPosY = map_jump_pos_tbl [od] [1] * 60;
								}
								else
								{
									app.worpPosX = app.gchr_x[app.plyIdx];
									app.worpPosY = app.gchr_y[app.plyIdx];
								}
							}
							else
							{
								app.worpPosX = app.gchr_x[app.plyIdx];
								app.worpPosY = app.gchr_y[app.plyIdx];
							}
							app.scr_hensu[6] = 6;
							
							app.efe_draw_flg = 0;
							app.map_warp_fade_in_req = 1;
							app.map_effect_mode = 2;
							// If the ship or airship flags are set, that vehicle and the player
							// are placed at the target's entry in the ship or airship table, and
							// the vehicle's flags stay set.
							if (app.scr_flg [KEY_SENSOR_INIT] != 0 || app.scr_flg[KEY_DIR_23] == 1)
							{
								app.scr_flg[KEY_DIR_25] = 3;
								app.scr_flg [KEY_SENSOR_INIT] = 1;
								app.scr_hensu [253] = app.gchr_x[1] = app.gchr_x[app.plyIdx] = (short)(ship_jump_pos_tbl[od][0] * 60);
								app.scr_hensu [254] = app.gchr_y[1] = app.gchr_y[app.plyIdx] = (short)(ship_jump_pos_tbl[od][1] * 60);
							}
							
							if (app.scr_flg [58] != 0 || app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 3 || app.scr_flg[KEY_DIR_23] == 4)
							{
								app.air_ship_addy = 0;
								app.air_ship_ofy = 0;
								app.scr_flg[KEY_DIR_26] = 3;
								app.scr_flg [58] = 1;
								app.scr_hensu [93] = app.gchr_x[2] = app.gchr_x[app.plyIdx] = (short)(air_ship_jump_pos_tbl[od][0] * 60);
								app.scr_hensu [94] = app.gchr_y[2] = app.gchr_y[app.plyIdx] = (short)(air_ship_jump_pos_tbl[od][1] * 60);
							}
							
							app.scr_flg[KEY_DIR_23] = 0;
							app.scr_flg [65] = 0;
							shared_data.key_spr_not_draw = 0;
							app.selEqu = 0;
							app.genCnt = 0;
							app.selOpt = 0;
							app.selMnu = 0;
							app.selSys = 0;
							app.selGrp = 0;
						}
						
						else
						{
							int nx = -1, ny, ptx, arc;
							int p, q;
							int muki = app.gchr_muki [app.plyIdx];
							arc = -1;
							// An escape entry of 9999 defers to map_escape_ex_tbl, matched against
							// scr_hensu[268]; with no match the player stays in place. ptx holds
							// the map number shifted left by 2.
							if (map_escape_tbl [app.scr_hensu [260]] [0] == 9999)
							{
								q = map_escape_tbl [app.scr_hensu [260]] [1];
								for (p = 0; p < map_escape_tbl[app.scr_hensu[260]][2]; p++)
								{
									if (map_escape_ex_idx_tbl [q + p] + 1 == app.scr_hensu [268])
									{
										break;
									}
								}
								if (p < map_escape_tbl [app.scr_hensu [260]] [2])
								{
									ptx = map_escape_ex_tbl [q + p] [0] << 2;
									nx = map_escape_ex_tbl [q + p] [1] * 60;
									ny = map_escape_ex_tbl [q + p] [2] * 60;
									if (map_escape_ex_tbl [q + p] [3] >= 0)
									{
										arc = map_escape_ex_tbl [q + p] [3];
									}
								}
								else
								{
									nx = app.gchr_x [app.plyIdx];
									ny = app.gchr_y [app.plyIdx];
									ptx = app.scr_hensu [299] << 2;
								}
							}
							else
							{
								ptx = map_escape_tbl [app.scr_hensu [260]] [0] << 2;
								nx = map_escape_tbl [app.scr_hensu [260]] [1] * 60;
								ny = map_escape_tbl [app.scr_hensu [260]] [2] * 60;
								if (map_escape_tbl [app.scr_hensu [260]] [3] >= 0)
								{
									arc = map_escape_tbl [app.scr_hensu [260]] [3];
								}
							}
						
							// A different map fills the worp fields for a map change. The same map
							// moves the player in place with chara_worp and waits on effect 3.
							if (nx >= 0)
							{
								app.gamPha = KEY_DIR_SC_DN;
								image_delete(app, 1);
								shared_data.key_spr_not_draw = 0;
								app.sftKeyChg = 2;
								app.sftKeyChg2 = 5;
								app.selEqu = 0;
								app.genCnt = 0;
								app.selOpt = 0;
								app.selMnu = 0;
								app.selSys = 0;
								app.selGrp = 0;
								if (ptx >> 2 != app.scr_hensu [299])
								{
									app.worpPosX = nx;
									app.worpPosY = ny;
									app.worpMuki = (sbyte)muki;
									app.worpMap = ptx;
									app.scr_hensu [6] = 6;
								}
								else
								{
									chara_worp(app, (short)nx, (short)ny, (sbyte)muki);
									efe_wait_set(app, 3);
								}
								// arc replaces scr_hensu[260], and only a value of 1 is also
								// copied into scr_hensu[1114].
								if (arc >= 0)
								{
									app.scr_hensu [260] = (short)arc;
									if (app.scr_hensu [260] <= 1 && app.scr_hensu [260] > 0)
										app.scr_hensu [1114] = app.scr_hensu [260];
								}
							}
						}
					}
					else efe_draw(app);
				}
				
				game_end_chk(app);
				goto default;
			case 58:
				icade_config_init (app);
				app.gamPha = 59;
				goto case 59;
			case 59:
				// As in the prologue, draw_pos_bai_flg is held at 0 only while the config screen
				// runs.
				int bbdd = draw_pos_bai_flg;
				draw_pos_bai_flg = 0;
				icade_config_ctrl (app);
				draw_pos_bai_flg = bbdd;
				goto default;
			case 14:
				menu_help_init(app);
				goto case 18;
			case 18:
				draw_title(app);
			
				menu_help_ctrl(app);
				if (app.gamPha == KEY_DIR_4)
				{
					title_menu_back(app);
					if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
					{
						menu_help_draw(app);
					}
					title_menu_back_end (app);
					if (app.title_jump != 0)
					{
						cock_waku_draw(app, 0);
					}
				}
				goto default;
			case 17:
				menu_option_init(app);
				goto case 19;
			case 19:
				draw_title(app);
				
				// Options switch between the menu_option and menu_setting handlers by
				// sub_menu_flg, and draw only while the phase stays KEY_DIR_5.
				if (app.sub_menu_flg == 0)
				{
					menu_option_ctrl(app);
				}
				
				else if (app.sub_menu_flg == 1)
				{
					menu_setting_ctrl(app);
				}
				
				if (app.gamPha == KEY_DIR_5)
				{
					title_menu_back(app);
					if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
					{
						if (app.sub_menu_flg == 0)
						{
							menu_option_draw(app);
						}
						
						else if (app.sub_menu_flg == 1)
						{
							menu_setting_draw(app);
						}
					}
					title_menu_back_end (app);
					if (app.title_jump != 0)
					{
						cock_waku_draw(app, 0);
					}
				}
				goto default;
			case 80:
				app.selGrp = 5;
				app.selSys = 1;
				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				app.gamPha = 81;
				app.menu_title = "レビュー";
				goto case 81;
			case 81:
				draw_title(app);
				// kakin_chk_ctrl may change the phase, so the menu and frame are drawn only while
				// it is still 81.
				kakin_chk_ctrl(app);
				
				if (app.gamPha == 81)
				{
					kakin_menu_draw(app, 0);
					cock_waku_draw(app, 0);
				}
				goto default;
			case 50:
				app.gamPha = KEY_DIR_30;
				app.sftKeyChg = KEY_DIR_4;
				app.sftKeyChg2 = 0;
				// Credit setup sets credit_timer to -6, zeroes the indexes, stops the music and
				// holds input off for KEY_DIR_16 counts.
				app.credit_timer = -6;
				app.credit_img_idx = 0;
				app.credit_img_idx2= 0;
				app.credit_idx = 0;
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				bgm_stop(app);
				app.genCnt = KEY_DIR_16;
				goto default;
			default:
				// Shared end of the frame for every phase that reaches it, including early exits
				// from phases 13 and 71.
				pad_chg_chk(app);

				if (back_draw_cnt > 0)
				{
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
				}

				// -1 in efe_end_next_pha lasts for one frame only and is then cleared to 0.
				if (app.efe_end_next_pha == -1)	app.efe_end_next_pha = 0;
				
				// When soft_all_chg_chk reports a change, both labels are reset to sftKeyTbl[0]
				// before any request below applies.
				if (soft_all_chg_chk(app) != 0)
				{
					_setSoftLabel(app, 1, sftKeyTbl [0]);
					_setSoftLabel(app, 0, sftKeyTbl [0]);
				}

				// sftKeyChg -1 means no request. A request relabels soft key 0 only if it differs
				// from sftKeyNum, and is then consumed. Soft key 1 works the same way through
				// sftKeyChg2 and sftKeyNum2.
				if (app.sftKeyChg != -1)
				{
					if (app.sftKeyNum != app.sftKeyChg)
					{
						_setSoftLabel(app, 0, sftKeyTbl [app.sftKeyChg]);
						app.sftKeyNum = app.sftKeyChg;
					}
					app.sftKeyChg = -1;
				}
			
				if (app.sftKeyChg2 != -1)
				{
					// With btl_tut_flg set, a request for label 6 on soft key 1 is turned into 0.
					if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6)	app.sftKeyChg2 = 0;
					
					if (app.sftKeyNum2 != app.sftKeyChg2)
					{
						_setSoftLabel(app, 1, sftKeyTbl [app.sftKeyChg2]);
						app.sftKeyNum2 = app.sftKeyChg2;
					}
					app.sftKeyChg2 = -1;
				}

				// The equipment and item-list checks run after the phase, so they see its changes.
				// An item list that fails the check is rebuilt.
				if (app.keep_data_chk_start != 0)
				{
					ijyou_soubi_chk(app);
					if (have_item_list_err_chk(app) != 0)
						have_item_list_init(app);
				}
				break;
		}
	}
}
