/*
 * Runs the battle phase one frame at a time, along with the screens that end it. pha_btl runs the
 * battle logic, then, unless gamPha equals KEY_DIR_ASTER, draws the map, characters, combo and
 * damage banners, camera flashes and effects, before the overlays common to both branches.
 * pha_btl_end restores music, destroys enemy effect objects, clamps each party member's values and
 * picks the next phase. pha_btl_game_over draws a question screen whose answers are confirmed
 * through q_active2 and q_selAsk.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public partial class gameSystem
{
#region "Derived JClass"
	private void pha_btl(GameLib app)
	{
		snd_on_off_chk(app);
		app.cptDrw |= 2;
		int		i, j;
		// Battle logic is skipped while the KEY_DIR_SC_UP bit of btl_moji_flg is set, but a
		// nonzero btl_retry_flg forces it to run anyway.
		if (((app.btl_moji_flg & KEY_DIR_SC_UP) == 0) || (app.btl_retry_flg != 0)) {
			srnd(app);
			i = 0;
			btl_main(app);
			i++;
		}
		// A load raised during btl_main consumes the flag and ends the frame, skipping all
		// drawing, game_end_chk and the clearing of btl_pause_flg.
		if (app.game_load_flg != 0) {
			app.game_load_flg = 0;
			return;
		}
		if (app.gamPha != KEY_DIR_ASTER) {
			ran_critical_flash_chk(app);
			// j is the map brightness percent given to both btl_map_draw calls; it stays 100
			// unless a lighting transition is counting down.
			j = 100;
			// With the bit set and no attack wait, a white half-alpha fill replaces the map draw,
			// and req_col2 is saved and restored around it. The mask -513 clears only bit 0x200.
			if (((app.other_flg & SYS_KEY_BUTTON_OFF) != 0) && (app.atk_btl_wait == 0)) {
				Color	_col = req_col2;
				req_flush(1);
				g2d_req_init(1.0f);
				setColor(0x00FFFFFF);
				fillRect_half(-screen_ofx, 0 - screen_ofy, screen_width, 640 + screen_ofy * 2, 70);
				req_col2 = _col;
				app.other_flg &= -513;
				draw3d_start(0, 0, 960, 640);
				draw3d_camera2(_cam, _rot, app._up, field_of_view);
			} else {
				req_flush(1);
				g2d_req_init(1.0f);
				app.chr_move_flg = false;
				if (app.skl_effect_on) {
					// With a skill effect on, brightness falls as the timer runs down: timer 10
					// gives 1.0, so 100, and timer 0 gives about 0.3, so about 30. The timer stops
					// at zero, so the dimmed level holds.
					float	a = 1f - (10 - app.ambient_light_chg_tim) * 0.07f;
					j = (int)(a * 100f);
					if (app.ambient_light_chg_tim != 0) {
						app.ambient_light_chg_tim--;
					}
				}
				else if (app.ambient_light_chg_tim != 0) {
					// Mirror of the dimming: timer 10 gives about 30 and timer 9 about 37, rising
					// toward 100; once the timer is zero this branch is skipped and j stays 100.
					float	b = 0.3f + (10 - app.ambient_light_chg_tim) * 0.07f;
					j = (int)(b * 100f);
					app.ambient_light_chg_tim--;
				}
				// The map is drawn twice with the same brightness, with last argument 0 before the
				// characters and 1 after btl_char_disp.
				btl_map_draw(app, 0, j, 0);
				draw3d_start(0, 0, 960, 640);
				draw3d_camera2(_cam, _rot, app._up, field_of_view);
			}
			app.chr_move_flg = false;
			btl_chr_color_req_chk(app);
			btl_chr_alpha_req_chk(app);
			btl_chr_trans_req_chk(app);
			btl_chr_rotate_req_chk(app);
			btl_chr_scale_req_chk(app);
			btl_chr_scale_req_chk2(app);
			obj_ani_end_set_chk(app);
			btl_obj_animation_chk(app);
			btl_char_disp(app);
			btl_map_draw(app, 0, j, 1);
			int		k = KEY_DIR_6;
			int		l = 1;
			// The combo box shows only from two hits. When the total-damage banner is also shown,
			// it is pushed down by KEY_DIR_12 so the two stack.
			if (app.skl_combo_draw_num > 1) {
				string	combo_str = get_str_large_num(app, app.skl_combo_draw_num, 1);
				set_font_type2(KEY_DIR_8);
				i = 57;
				j = 0;
				if (app.btl_total_dam2 > 1L) {
					j = KEY_DIR_12;
				}
				fillRectGradationRGB(screen_ofx + 132 + k + 570, l + 170 - screen_ofy + j, 80, KEY_DIR_12, 0, 0, 0, 75, 1);
				fillRectGradationRGB(screen_ofx + 132 + k + 650, l + 170 - screen_ofy + j, 76, KEY_DIR_12, 0, 0, 75, 75, 1);
				__setColor(app, 0x00FFFFFF);
				draw_kazu_str_sub(app, app.skl_combo_draw_num, 1, screen_ofx + 5 + k + 570 + 194, l + 170 + 2 - screen_ofy + j, 1, 0, 17);
				drawString_sub(app, "ＨＩＴ", screen_ofx + 7 + k + 570 + 214, l + 170 + 1 - screen_ofy + j, 0, 17);
			}
			// The total-damage banner is built from three gradient strips at the unshifted row.
			if (app.btl_total_dam2 > 1L) {
				string	str_Ds4 = "総ダメージ：";
				string	total_str = get_str_large_numL(app, app.btl_total_dam2, 1);
				set_font_type2(KEY_DIR_9);
				i = 145;
				j = 0;
				fillRectGradationRGB(screen_ofx + k + 570, l + 170 - screen_ofy, 80, KEY_DIR_10, 0, 0, 0, 75, 1);
				fillRectGradationRGB(screen_ofx + k + 650, l + 170 - screen_ofy, 130, KEY_DIR_10, 0, 0, 75, 75, 1);
				fillRectGradationRGB(screen_ofx + k + 780, l + 170 - screen_ofy, 80, KEY_DIR_10, 0, 0, 75, 0, 1);
				__setColor(app, 0x00FFFFFF);
				_drawString(str_Ds4, screen_ofx + k + 570 + KEY_DIR_28, l + 170 + 1 - screen_ofy);
				draw_kazu_str_sub(app, app.btl_total_dam2, 1, screen_ofx + k + 570 + 250, l + 170 + 1 - screen_ofy, 1, 0, 17);
			}
			i = 0;
			// Each of three flash slots fills the screen with its colour on every fourth tick and
			// uses one count per flash. For example, count 2 flashes at ticks 0 and 4, then the
			// slot turns off. Red is shifted by KEY_DIR_2, green by 8, and blue is unshifted.
			while (i < 3) {
				if (cam_flush_flg[i]) {
					if ((cam_flush_tim[i] % 4) == 0) {
						__setColor(app, ((int)(cam_flush_col[i].r * 255f) << KEY_DIR_2) | ((int)(cam_flush_col[i].g * 255f) << 8) | (int)(cam_flush_col[i].b * 255f));
						_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
						cam_flush_num[i]--;
					}
					if (cam_flush_num[i] != 0) {
						cam_flush_tim[i]++;
					} else {
						cam_flush_flg[i] = false;
					}
				}
				i++;
			}
			efe_control();
			dam_draw(app);
			// The displayed combo catches up to the target by at most two per frame, so a gap of 3
			// closes in two frames.
			if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
				app.skl_combo_draw_num++;
				if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
					app.skl_combo_draw_num++;
				}
			}
			// The queue table is drawn only while the battle is still running and the short-cut
			// count is below KEY_DIR_2.
			if (!app.result_start_flg && !app.btl_end_flg && app.btl_short_cut_num < KEY_DIR_2) {
				que_tbl_move_draw(app);
			}
			app.dram_draw_flg = false;
			if (app.btl_jump != 1) {
				btl_cock_draw(app);
			}
		}
		// btl_moji_disp runs once per frame, before the cockpit when btl_pha is KEY_DIR_14 and
		// after it otherwise, and not at all during a retry.
		if (app.btl_pha == KEY_DIR_14 && app.btl_retry_flg == 0) {
			btl_moji_disp(app);
		}
		cock_disp(app);
		cock_waku_draw(app, 1);
		if (app.btl_pha == KEY_DIR_24) {
			btl_chart_draw(app);
		}
		obj_ani_end_chk(app);
		if (app.btl_pha != KEY_DIR_14 && app.btl_retry_flg == 0) {
			btl_moji_disp(app);
		}
		if (app.gamPha != KEY_DIR_ASTER) {
			btl_chr_ptn_chg_chk(app);
			snd_req_chk(app);
			keep_act_tbl_chk(app, 1);
		} else {
			// In the KEY_DIR_ASTER phase, the screen is blacked out and event work is reset
			// instead of the pattern, sound and action checks.
			if (app.gamPha == KEY_DIR_ASTER) {
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				btl_eve_work_init(app);
			}
		}
		game_end_chk(app);
		app.btl_pause_flg = 0;
	}
	private void pha_btl_end_ini(GameLib app)
	{
		app.gamPha = KEY_DIR_23;
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		GSYS.game_btl_flg = false;
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}

	private void pha_btl_end(GameLib app)
	{
		// Stops sound and clears result and snow flags before deciding on music.
		app.sync_time = KEY_DIR_ALL;
		snd_stop(app, 1);
		app.result_start_flg = false;
		app.snow_btl_map_flg = false;
		// When scr_hensu[276] is zero, map music returns, with sftKeyChg2 set to 5 on a ride map.
		// Otherwise music stops unless the battle continues to a next fight with selAsk nonzero.
		if (app.scr_hensu[276] == 0) {
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (world_flg_ride_map_get(app, 0) != 0) {
				app.sftKeyChg2 = 5;
			}
			map_bgm_req_set(app);
			app.joy_wait = 6L;
		} else if (app.tougijyou_next_flg == 0 || app.selAsk == 0) {
			app.scr_hensu[276] = 1;
			bgm_stop(app);
		}
		int i;
		// Enemy effect objects are indexed from zero by subtracting btl_ply_max; each is destroyed
		// and nulled so it is not destroyed twice.
		for (i = app.btl_ply_max; i < app.btl_chr_max; ++i) {
			if (app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null) {
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
				app.btl_efe_obj_id_emy[i - app.btl_ply_max] = null;
			}
		}
		efe_all_reset(0, 0);	// the battle's effect requests end with it, as on escape and retry
		i = 0;
		while (i < app.btl_ply_max) {
			// For each member slot scr_hensu[269+i], the paired value is clamped when parameter 6
			// exceeds parameter 8, and scr_hensu[410+slot] is capped at the sum at 418, 554 and
			// 730.
			if (chr_para_get(app, app.scr_hensu[269 + i], 6) > chr_para_get(app, app.scr_hensu[269 + i], 8)) {
				sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i], chr_para_get(app, app.scr_hensu[269 + i], 8));
			}
			if (app.scr_hensu[410 + app.scr_hensu[269 + i]] > app.scr_hensu[418 + app.scr_hensu[269 + i]] + app.scr_hensu[554 + app.scr_hensu[269 + i]] + app.scr_hensu[730 + app.scr_hensu[269 + i]]) {
				app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)(app.scr_hensu[418 + app.scr_hensu[269 + i]] + app.scr_hensu[554 + app.scr_hensu[269 + i]] + app.scr_hensu[730 + app.scr_hensu[269 + i]]);
			}
			// Living members with equipment effect 54 are reset to j percent of both maxima, so a
			// maximum of 480 with j of 50 gives 240. Members at zero or below are set to 1.
			if (sint_get2(app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i]) > 0) {
				int j = soubi_kouka_chk(app, i, 54);
				if (j != 0) {
					sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i], chr_para_get(app, app.scr_hensu[269 + i], 8) * j / 100);
					app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)((app.scr_hensu[418 + app.scr_hensu[269 + i]] + app.scr_hensu[554 + app.scr_hensu[269 + i]] + app.scr_hensu[730 + app.scr_hensu[269 + i]]) * j / 100);
				}
			} else {
				sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i], 1);
			}
			// The slot is restored from keep_chr_narabi only after every step above has used the
			// old slot index.
			app.scr_hensu[269 + i] = app.keep_chr_narabi[i];
			i++;
		}
		GSYS.res_unload_req_flg = 1;
		// Continuing to the next fight moves to KEY_DIR_MOVE with group data from scr_hensu[28].
		// Otherwise battle images and voices are released and phase 71 follows.
		if (app.tougijyou_next_flg != 0 && app.selAsk != 0) {
			app.gamPha = KEY_DIR_MOVE;
			app.scr_hensu[317] = (short)get_toubijyou_group(app, app.scr_hensu[28]);
			btl_retry_data_init(app);
		} else {
			btl_chr_img_init(app);
			btl_voi_all_release();
			app.gamPha = 71;
			app.genCnt = 5;
			if (app.scr_hensu[317] == 250) {
				app.scr_flg[72] = 1;
				app.chrMakChk = true;
			}
			if (app.scr_flg[143] != 0) {
				app.scr_flg[143] = 0;
			}
		}
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, icade_col_par_get());
		btl_end_key_wait = 3;
	}

	private void pha_btl_game_over(GameLib app) {
		// genCnt counts frames here, and once it passes 5 the question opens with the cursor on
		// row 1.
		shared_data.sys_window_flg = KEY_DIR_2;
		snd_on_off_chk(app);
		app.genCnt++;
		if ((app.q_active == 0) && (app.genCnt > 5)) {
			app.q_active = 1;
			app.selAsk = 0;
			app.q_selAsk = 1;
		}
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		req_flush(1);
		g2d_req_init(1f);
		__setColor(app, 0xFFFFFF);
		setFont(0, 32);
		if (app.q_active2 == 0) {
			_drawStringWidthCenter("ゲームオーバー", 480, 188 + app.fonty);
		}
		// The ANP shown adds btl_shouhi_agp_num to the stored amount.
		_drawStringWidthCenter("現在の所持ＡＮＰ：" + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 468 + app.fonty);
		setFont(0, 24);
		if (app.q_active == 1) {
			// q_select runs until an answer is chosen, and keeps running while an effect plays.
			if ((app.q_active2 == 0) || app.efe_draw_flg != 0) {
				q_select(app);
			}
			if (app.q_active2 != 0) {
				int	_pushKey = 0;
				setFont(0, 30);
				if (app.q_active2 == 1) {
					_drawStringWidthCenter("５０ＡＮＰで全回復し、途中から戦闘を再開します。", 480, 188 + app.fonty);
				}
				else if (app.q_active2 == 2) {
					_drawStringWidthCenter("この戦闘の始めから再挑戦します。", 480, 188 + app.fonty);
				}
				else if (app.q_active2 == 3) {
					if (app.scr_flg[142] == 2) {
						_drawStringWidthCenter("戦闘を終了します。", 480, 188 + app.fonty);
					}
					else {
						_drawStringWidthCenter("タイトルへ戻ります。", 480, 188 + app.fonty);
					}
				}
				_drawStringWidthCenter("よろしいですか？", 480, 250 + app.fonty);
				int	j = 0;
				// Two rows 82 pixels apart are drawn; the selected row gets bit 16384, yellow text
				// and a border colour.
				while (j < 2) {
					int	i = 8;
					int	_color = 0;
					int	_flag = 1;
					__setColor(app, 0xFFFFFF);
					if (j == app.q_selAsk) {
						i |= 16384;
						__setColor(app, 0xFFFF00);
						_color = 4;
						_flag |= 4;
						setHutiColor(app, 0);
					}
					// sys_key_req_hosei_flg is cleared only around the window draw.
					app.sys_key_req_hosei_flg = 0;
					draw_win_cur_area(app, 80, 322 + j * 82 - 7, 800, KEY_DIR_MENU, i, _color, 100, 14 + j);
					app.sys_key_req_hosei_flg = 1;
					drawString_sub(app, ask_str2[j], 480, 322 + j * 82, _flag);
					j++;
				}
				setFont(0, 24);
				// A direct row pick with no 1225 bits held moves the cursor. Picking the row that
				// is already selected counts as confirm (1), while a different row only moves (2)
				// and blocks confirming this frame.
				if (((app.joyCnt & 1225) == 0) && ((app.joyTrg & 49152) != 0)) {
					int	_curpos = app.q_selAsk;
					app.q_selAsk = (sbyte)get_sc_key_idx(app.joyTrg & 49152);
					if (_curpos == app.q_selAsk) {
						_pushKey = 1;
					}
					else {
						snd_req_sub(app, KEY_DIR_8, 1);
						_pushKey = 2;
					}
				}
				if (_pushKey != 2) {
					if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (_pushKey != 0)) {
						snd_req_sub(app, KEY_DIR_9, 1);
						// Confirming row 0 starts effect 14; row 1 returns to the first question
						// by zeroing q_active2. The up/down bits in mask 9 toggle the row between
						// 0 and 1.
						if (app.q_selAsk == 0) {
							efe_set(app, 14, 5, 0, 0, 0);
						}
						else {
							app.q_active2 = 0;
						}
					}
					else if ((app.joyCnt & 9) != 0) {
						snd_req_sub(app, KEY_DIR_8, 1);
						app.q_selAsk = (sbyte)(app.q_selAsk + 1 & 1);
					}
				}
			}
		}
		cock_waku_draw(app, 1);
		// While an effect runs, bit 128 blacks out the screen instead of drawing it. With no
		// effect and gamPha not KEY_DIR_25, the screen is blacked out and scr_flg[59] is cleared.
		if (app.efe_draw_flg != 0) {
			disp_efe_ctrl(app);
			if ((app.efe_draw_flg & 128) != 0) {
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
			}
			else {
				efe_draw(app);
			}
		}
		else if (app.gamPha != KEY_DIR_25) {
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			app.scr_flg[59] = 0;
		}
	}
	private void btl_skill_item_menu(GameLib app) {
		// Any item_show_mode other than 1 shows the status and skill menu.
		if (app.item_show_mode == 1) {
			menu_item_draw(app);
		}
		else {
			menu_stat_skill_draw(app);
		}
	}
#endregion
}
