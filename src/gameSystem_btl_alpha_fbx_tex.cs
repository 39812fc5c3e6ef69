/*
 * Battle-side helpers for the partial gameSystem class. They start and stop clips on battle model
 * objects, compute effect anchor points, and restore colour, alpha and position after camera or
 * effect sequences. They also show a one-time chart popup, track surviving enemies, pick a
 * character from a row of areas, and free and rebuild models and textures around battle. Party
 * models use GSYS.cobj_data_obj slots from 0 and enemies use slot 9 plus their enemy-relative
 * index. btl_fbx_tex_release and btl_fbx_tex_reset are meant to be called as a pair, linked
 * through GSYS.btl_release_tex_flg and app.btl_model_del_flg.
 */
using UnityEngine;
using System.IO;					// ファイル入出力

public partial class gameSystem {

	/// <summary>
	/// Stops every clip in anime_name_tbl that is playing on party object chr, except the clip at
	/// index non_ani_idx. Passing -1, or any index outside the table, stops all of them. A missing
	/// object is skipped for each name.
	/// </summary>
	void chr_btl_animation_all_stop(GameLib app, int chr, int non_ani_idx) {
		for(int i = 0; i<anime_name_tbl.Length; i++) {
			if(GSYS.cobj_data_obj[0 + chr] != null && GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>().IsPlaying(anime_name_tbl[i])) {
				if(non_ani_idx == -1 || non_ani_idx != i) {
					GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>().Stop(anime_name_tbl[i]);
				}
			}
		}

		return;
	}

	/// <summary>
	/// idx is a battle-wide index, so the enemy object slot is 9 + idx - btl_ply_max. For example,
	/// with btl_ply_max 4 and idx 5 the slot is 10.
	/// </summary>
	void emy_btl_animation_all_stop(GameLib app, int idx) {
		int i;
		int j = anime_name_tbl.Length;

		// When neither flag bit of the monster's KEY_DIR_7 entry is set and scr_hensu[317] is not
		// 999, only the first six clip names are checked. Otherwise every name in anime_name_tbl
		// is checked.
		if((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x00004100) == 0 &&
            app.scr_hensu[317] != 999 &&
            app.scr_hensu[317] != 999 &&
            app.scr_hensu[317] != 999) {
			j = 6;
		}

		for(i = 0; i<j; i++) {
			if(GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null && GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].GetComponent<Animation>().IsPlaying(anime_name_tbl[i])) {
				GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].GetComponent<Animation>().Stop(anime_name_tbl[i]);
			}
		}

		return;
	}

	/// <summary>
	/// Returns ani_idx as given, so callers index anime_name_tbl with the index they asked for.
	/// </summary>
	int btl_obj_animation_idx_chk(GameLib app, int chr, int ani_idx) {
		int c;
		c = btl_narabi_idx_get(app, chr);

		return ani_idx;
	}

	/// <summary>
	/// Plays a named party clip through btl_obj_animation_req2 with the app, fade and wait
	/// arguments passed straight through.
	/// </summary>
	void btl_animation_req2(GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait) {
		ani_idx = btl_obj_animation_idx_chk(Glb.Wk.game_system.gameLibWork, chr, ani_idx);

		btl_obj_animation_req2(app, 0 + chr, anime_name_tbl[ani_idx], fade_time, mode, wait);
		
		// Only looping or ping-pong clips are written to cobj_ani_type, so a one-shot clip leaves
		// the last looping motion recorded. btl_chr_fbx_road in mode 1 replays that recorded value
		// after a reload.
		if(GSYS.cobj_data_obj[0 + chr] != null)
		if(GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.PingPong) {
			cobj_ani_type[0 + chr] = (byte) ani_idx;
		}

		return;
	}

	/// <summary>
	/// Same as btl_animation_req2 but uses btl_obj_animation_req, which takes no app or wait
	/// argument. It records looping motions the same way.
	/// </summary>
	void btl_animation_req(int chr, int ani_idx, float fade_time, int mode) {
		ani_idx = btl_obj_animation_idx_chk(Glb.Wk.game_system.gameLibWork, chr, ani_idx);

		btl_obj_animation_req(0 + chr, anime_name_tbl[ani_idx], fade_time, mode);
		
		if(GSYS.cobj_data_obj[0 + chr] != null)
		if(GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.PingPong) {
			cobj_ani_type[0 + chr] = (byte) ani_idx;
		}

		return;
	}

	/// <summary>
	/// chr is enemy-relative, starting at 0, and selects object slot 9 + chr. ani_idx indexes
	/// emy_anime_name_tbl, not the party table.
	/// </summary>
	void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode) {
		btl_obj_animation_req(9 + chr, emy_anime_name_tbl[ani_idx], fade_time, mode);
		if(GSYS.cobj_data_obj[9 + chr] != null)
		if(GSYS.cobj_data_obj[9 + chr].GetComponent<Animation>()[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[9 + chr].GetComponent<Animation>()[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.PingPong) {
			cobj_ani_type[9 + chr] = (byte) ani_idx;
		}

		return;
	}

	/// <summary>
	/// Writes an effect anchor into app.efe_pos in hundredths of a world unit, truncated to int.
	/// Indices at or above btl_chr_max leave efe_pos unchanged.
	/// </summary>
	void efe_pos_set(GameLib app, int idx, int mode) {
		if(idx < app.btl_ply_max) {
			// The party x position is shifted by btl_chr_pos * -0.35, the same offset
			// btl_chr_pos_reset receives. For example, a stored x of 1.2 with btl_chr_pos 2 gives
			// (1.2 - 0.7) * 100 = 50.
			app.efe_pos[0] = (int) ((app.btl_chr_pos_dat[idx, 0] + app.btl_chr_pos[idx] * -0.35f) * 100);
			app.efe_pos[1] = (int) (app.btl_chr_pos_dat[idx, 1] * 100);
			app.efe_pos[2] = (int) (app.btl_chr_pos_dat[idx, 2] * 100);
			// Mode 2 replaces the table position with the live transform of the object whose slot
			// is stored in scr_hensu[269 + idx]. The table values stay in place if that object is
			// null.
			if(mode == 2) {
				if(GSYS.cobj_data_obj[0 + app.scr_hensu[269 + idx]] != null) {
					app.efe_pos[0] = (int) (GSYS.cobj_data_obj[0 + app.scr_hensu[269 + idx]].transform.position.x * 100);
					app.efe_pos[1] = (int) (GSYS.cobj_data_obj[0 + app.scr_hensu[269 + idx]].transform.position.y * 100);
					app.efe_pos[2] = (int) (GSYS.cobj_data_obj[0 + app.scr_hensu[269 + idx]].transform.position.z * 100);
				}
			}
		}
		else if(idx < app.btl_chr_max) {
            // Enemy positions come from emy_pos_get using the character's area minus 5, with
            // btl_chr_pos_ofsz added to z before scaling.
            app.efe_pos[0] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 0) * 100);
            app.efe_pos[1] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 1) * 100);
            app.efe_pos[2] = (int)((emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 2) + app.btl_chr_pos_ofsz[idx]) * 100);
			if(app.scr_hensu[317] == 999) {
				app.efe_pos[1] += 200;
			}
		}

		return;
	}

	/// <summary>
	/// Mode 0 covers party indices [0, btl_ply_max), mode 1 covers enemies [btl_ply_max,
	/// btl_chr_max), and mode 2 covers both. Any other mode behaves like mode 0.
	/// </summary>
	void btl_cha_alpha_reset(GameLib app, int mode) {
		int i;
		int j = 0;
		int k = app.btl_ply_max;
		if(mode == 1) {
			j = app.btl_ply_max;
			k = app.btl_chr_max;
		}
		else if(mode == 2) {
			k = app.btl_chr_max;
		}

		for(i = j; i<k; i++) {
			// Party members are always restored to full opacity with their stored colour. An enemy
			// is restored only if it is alive or non_jaaku_mon_chk returns non-zero.
			if(non_jaaku_mon_chk(app, i) != 0 || app.btl_chr_hp[i] > 0 || i < app.btl_ply_max) {
				g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1.0f, 0);
				app.btl_chr_alpha[i] = 100;
			}
		}

		return;
	}

	/// <summary>
	/// Sends alpha requests rather than setting colour directly. Party members with flag bit
	/// 0x80000 are requested fully transparent, and the rest fully opaque.
	/// </summary>
	void btl_alpha_pos_reset(GameLib app) {
		int i = 0;

		for(;i<app.btl_ply_max;i++) {
			if(i < app.btl_ply_max) {
				if((app.btl_chr_flg[i] & 0x80000) == 0) {
					btl_chr_alpha_req_set(app, i, 100, 1, 0);
				}
				else {
					btl_chr_alpha_req_set(app, i, 0, 1, 0);
				}
			}
		}

		i = 0;
		for(;i<app.btl_ply_max;i++) {
			// Only visible party members without bit 0x01000000 are moved back to their base
			// position and scale.
			if(app.btl_chr_alpha[i] != 0 && (app.btl_chr_flg[i] & 0x01000000) == 0) {
				btl_chr_pos_reset(app, i, 1, app.btl_chr_pos[i] * -0.35f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				// During a rolling effect camera, the acting character (head of btl_act_que_tbl)
				// is also turned back to the rotation stored in btl_chr_pos_dat columns 3 to 5.
				if(app.btl_efe_cam_roll_flg && i == app.btl_act_que_tbl[0]) {
					btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
				}
			}
		}

		return;
	}

	/// <summary>
	/// Applies colour directly instead of through alpha requests. btl_fbx_tex_reset calls it after
	/// rebuilding the models.
	/// </summary>
	void btl_alpha_pos_rreset(GameLib app) {
		// For these three camera types only the acting character gets its colour back at full
		// alpha. No one is moved.
		if(app.btl_gcam_type == KEY_DIR_17 || app.btl_gcam_type == KEY_DIR_22 || app.btl_gcam_type == KEY_DIR_21) {
			g3d_col_set_chr(app, app.btl_act_que_tbl[0], app.btl_chr_col[app.btl_act_que_tbl[0], 0], app.btl_chr_col[app.btl_act_que_tbl[0], 1], app.btl_chr_col[app.btl_act_que_tbl[0], 2], 1.0f, 0);
		}
		else if(app.btl_pha == 6) {
			for(int i = 0; i<app.btl_ply_max; i++) {
				if(app.btl_chr_alpha[i] != 0) {
					if((app.btl_chr_flg[i] & 0x80000) == 0) {
						g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1.0f, 0);
					}
					else {
						g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 0.0f, 0);
					}

					if((app.btl_chr_flg[i] & 0x01000000) == 0) {
						btl_chr_pos_reset(app, i, 1, app.btl_chr_pos[i] * -0.35f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
						if(app.btl_efe_cam_roll_flg && i == app.btl_act_que_tbl[0]) {
							btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
						}
					}
				}
			}
		}

		return;
	}

	/// <summary>
	/// Restores alpha, positions, enemy placement and camera after a camera or effect sequence.
	/// Mode 1 keeps the current alpha values and leaves the camera alone.
	/// </summary>
	void btl_cam_alpha_tra_reset(GameLib app, int mode) {
		int i = 0;

		for(;i<app.btl_chr_max;i++) {
			// Enemies are processed only while btl_short_cut_num is below KEY_DIR_2, while party
			// members are always processed. Hidden characters (bit 0x80000) and dead enemies are
			// requested at alpha 0.
			if(app.btl_short_cut_num < KEY_DIR_2 || i < app.btl_ply_max) {
				if((app.btl_chr_flg[i] & 0x80000) == 0) {
					if(app.btl_chr_hp[i] > 0 || i < app.btl_ply_max) {
						if(mode != 1) {
							btl_chr_alpha_req_set(app, i, 100, 1, 0);
						}
						else {
							btl_chr_alpha_req_set(app, i, app.btl_chr_alpha[i], 1, 0);
						}
					}
					else {
						btl_chr_alpha_req_set(app, i, 0, 1, 0);
					}
					continue;
				}

				btl_chr_alpha_req_set(app, i, 0, 1, 0);
			}
		}

		i = 0;
		for(; i<app.btl_ply_max; i++) {
			// The mask 0x01080000 combines the hidden bit with the bit that btl_alpha_pos_reset
			// checks, so a character with either bit set is not moved.
			if(app.btl_chr_alpha[i] != 0 && (app.btl_chr_flg[i] & 0x01080000) == 0) {
				btl_chr_pos_reset(app, i, 1, app.btl_chr_pos[i] * -0.35f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				if(app.btl_efe_cam_roll_flg && i == app.btl_act_que_tbl[0]) {
					btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
				}
			}
		}

		// Each enemy is placed back at its area position. Dead or hidden enemies are raised 7
		// units on y.
		if(app.btl_short_cut_num < KEY_DIR_2) {
			i = app.btl_ply_max;
			for(;i<app.btl_chr_max;i++) {
				if(app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x80000) == 0) {
					M_postTranslate2(9 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 5, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 5, 1), emy_pos_get(app, i, app.btl_chr_area[i] - 5, 2) + app.btl_chr_pos_ofsz[i]);
				}
				else {
					M_postTranslate2(9 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 5, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 5, 1) + 7, emy_pos_get(app, i, app.btl_chr_area[i] - 5, 2) + app.btl_chr_pos_ofsz[i]);
				}

				app.kp_add_fuyuu_ofs_y[i] = 0;
				// stat_icon_draw_time is indexed by enemy-relative position, unlike the
				// battle-wide kp_add_fuyuu_ofs_y.
				app.stat_icon_draw_time[i - app.btl_ply_max] = 0;
			}
		}

		// A pending attacker rotation is applied once, only for a party attacker, and only while
		// bit KEY_DIR_2 of other_flg is clear. The request flag is then cleared so it does not
		// repeat.
		if((app.other_flg & KEY_DIR_2) == 0 && app.atk_rot_req_flg && app.btl_act_que_tbl[0] < app.btl_ply_max) {
			btl_chr_rotate_req_set(app, app.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 3], app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 4], app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 5]), 5, 0);
			app.atk_rot_req_flg = false;
		}

		if(mode != 1) {
			int j = app.now_def_cam_type;

			// btl_default_cam_type_get returns 0 as shown here, so camera row 0 is used. j holds
			// the previous default type to detect a change in mode 2.
			i = btl_default_cam_type_get(app, 1);
			// After a rolling effect camera, KEY_DIR_8 is rotated to the camera table's stored
			// angles and the roll flag is cleared. In that case set_3d_camera is not called.
			if(app.btl_efe_cam_roll_flg) {
				btl_chr_rotate_req_set(app, KEY_DIR_8, new Vector3(btl_cam_dat[i, 3], btl_cam_dat[i, 4], btl_cam_dat[i, 5]), 8, 0);
				app.btl_efe_cam_roll_flg = false;
				app.btl_gcam_type = i;
			}
			else if(mode == 2 && i != j) {
					set_3d_camera(app, i, 1, 0, 0);
			}
			else {
				set_3d_camera(app, i, 0, 0, 0);
			}
		}

		// The ambient light timer starts only when a skill effect was active. The flag is then
		// cleared in either case.
		if(app.skl_effect_on) {
			app.ambient_light_chg_tim = 10;
		}
		app.skl_effect_on = false;

		return;
	}

	void skl_item_act_set(GameLib app, int mode, byte top_target_flg, int skl_tag, int wait) {
		return;
	}

	float btl_efe_size_get(GameLib app, int idx) {
		float f = 1;

		return f;
	}

	/// <summary>
	/// Each row of chart_chk_tbl holds a scr_flg index, the value that triggers the chart, and the
	/// image to load. Returns 1 when the chart is opened and 0 otherwise.
	/// </summary>
	int btl_chart_draw_chk(GameLib app, int chk_no) {
		int ret = 0;

		if(app.scr_flg[chart_chk_tbl[chk_no][0]] == chart_chk_tbl[chk_no][1]) {
			// Check 4 is skipped when only one enemy is present.
			if(chk_no != 4 || app.btl_emy_max > 1) {
                app.soft_label[0] = string.Empty;
				app.c_menu_return[0] = 0;
				// The current phase is saved in kepp_btl_pha, so btl_chart_draw can restore it
				// when the chart is dismissed.
				app.kepp_btl_pha = app.btl_pha;
				app.btl_pha = KEY_DIR_24;
				app.btl_chart_draw_cnt = 5;
				// Writing 1 into the flag stops the check from matching again, unless the table's
				// trigger value is itself 1.
				app.scr_flg[chart_chk_tbl[chk_no][0]] = 1;
				image_ptn_set_name_png(app, "set1", KEY_DIR_16, null, -1, chart_chk_tbl[chk_no][2], KEY_ALL_WORK_IDX);
				ret = 1;
			}
		}

		return ret;
	}

	/// <summary>
	/// Draws the chart image centred at (480, 320). It grows as btl_chart_draw_cnt counts down from
	/// 5, reaching 100 percent size when the count is 0.
	/// </summary>
	void btl_chart_draw(GameLib app) {
		int sw;
		int sh;
		int per = 100 - KEY_DIR_6 * app.btl_chart_draw_cnt;
		sw = SYS_KEY_BUTTON_MOVE_END * per / 100;
		sh = SYS_KEY_BUTTON_OFF * per / 100;
		SprReq(shared_data.all_img[KEY_DIR_16], (480 - sw / 2), (320 - sh / 2), -1, -1, -1, -1, 0, 0, per, per, 0, -1, 0);
		// Input is ignored until the grow-in count reaches zero. After that, the button prompt is
		// drawn with a small bob driven by sysTim.
		if(app.btl_chart_draw_cnt != 0) {
			app.btl_chart_draw_cnt--;
		}
		else {
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			draw_ptn(app, 204, (480 + sw / 2 - 88), (320 + sh / 2 - 70 + app.sysTim / 4 % 5));
			// Any of the checked joyTrg bits closes the chart. It frees image slot KEY_DIR_16,
			// restores the saved phase and plays a sound.
			if((app.joyTrg & 0x00004400L) != 0) {
				app.sftKeyChg = app.sftKeyNum;
				app.sftKeyNum = 0;
				image_delete(app, KEY_DIR_16);
				app.btl_pha = app.kepp_btl_pha;
				app.not_flip_cnt = 1;
				snd_req_sub(app, KEY_DIR_9, 1);
			}
		}

		return;
	}

	/// <summary>
	/// death counts every character with hp at or below zero, party included. emy_num counts only
	/// living enemies.
	/// </summary>
	int emy_zenmetu_chk(GameLib app) {
		int i;
		int chg = 0;
		short death = 0;
		short emy_num = 0;

		for(i = 0; i<app.btl_chr_max; i++) {
			if(app.btl_chr_hp[i] <= 0) {
				death++;
			}
		}

		for(i = app.btl_ply_max; i<app.btl_chr_max; i++) {
			if(app. btl_chr_hp[i] > 0) {
				emy_num++;
			}
		}

		// btl_mst_max and btl_chr_death are updated only when the living-enemy count has changed,
		// and that change is what produces a return of 1.
		if(app.btl_mst_max != emy_num) {
			app.btl_mst_max = emy_num;

			if(app.btl_chr_death != death) {
				app.btl_chr_death = death;
			}

			chg = 1;
		}

		// The change is not reported once the living enemies number no more than takara_num. For
		// example, 2 alive with takara_num 1 returns 1, but 1 alive with takara_num 1 returns 0.
		if(chg != 0 && app.btl_mst_max - app.takara_num <= 0) {
			chg = 0;
		}

		return chg;
	}

	/// <summary>
	/// Returns the character in the first occupied area of a row, or -1 if none qualifies. idx_mode
	/// 0 scans areas 0 to 4, and any other value scans 5 up to KEY_DIR_4 - 1.
	/// </summary>
	int get_fast_chr_idx(GameLib app, int idx_mode, int chk_mode) {
		int i;
		int j;
		int k;
		int ret = -1;

		j = 0;
		k = 5;
		if(idx_mode != 0) {
			j = 5;
			k = KEY_DIR_4;
		}

		// chk_mode 0 takes the lowest occupied area with no extra filtering.
		if(chk_mode == 0) {
			i = j;
			for(;i<k;i++) {
				ret = area_chr_idx_get(app, i);
				if(ret != -1) {
					break;
				}
			}
		}
		else {
			// Other modes scan from the highest area down. Candidates may be rejected based on
			// btl_com_dat, the skill type in column 3 of skill_data_tbl, btl_atk_chk, size and
			// position. btl_com_dat 3 disables the filter.
			i = k - 1;
			for(;i >= j; i--) {
				ret = area_chr_idx_get(app, i);
				if(ret != -1 && app.btl_com_dat != 3) {
					if(((app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][3] == 5) && btl_atk_chk(app, ret) == 0) || (app.btl_com_dat != 1 && app.btl_chr_size[ret] != 2 && (skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 6) && app.btl_chr_pos[ret] != 0)) {
						ret = -1;
					}
				}

				if(ret != -1) {
					break;
				}
			}
		}

		return ret;
	}

	int btl_default_cam_type_get(GameLib app, int mode) {
		return 0;
	}

    /// <summary>
    /// Frees textures and model objects around battle and then forces asset unloading and garbage
    /// collection. During battle it sets btl_release_tex_flg, which btl_fbx_tex_reset checks to
    /// know it must rebuild.
    /// </summary>
    public void btl_fbx_tex_release(GameLib app) {	// unload assets/texture/model

		if(GSYS.game_btl_flg) {		// 戦闘中
			// Texture slots 100 to 107 are freed even when non_tex_load_flg is set. The wider
			// release below is skipped in that case.
			for(int i=100;i<108;i++) {
				if(tex_tbl[i] != null) {
					Resources.UnloadAsset(tex_tbl[i]);
					tex_tbl[i] = null;
				}
			}

			if(!app.non_tex_load_flg) {
				for(int i=108;i<=113;i++) {
					if(tex_tbl[i] != null) {
						Resources.UnloadAsset(tex_tbl[i]);
						tex_tbl[i] = null;
					}
				}

				// 3Dモデル開放 14
				for(int i=9;i<=14;i++) {
					if(GSYS.gobj3d_tbl[i] != null) {
						GSYS.gobj3d_tbl[i] = null;
					}
					if(GSYS.cobj_data_obj[i] != null) {
						Destroy(GSYS.cobj_data_obj[i]);
						GSYS.cobj_data_obj[i] = null;
					}
					GSYS.keep_read_fbx_name[i] = "\0";
					GSYS.cobj_ply_motion_name[i] = string.Empty;
				}

				for(int i=114;i<=118;i++) {
					if(tex_tbl[i] != null) {
						Resources.UnloadAsset(tex_tbl[i]);
						tex_tbl[i] = null;
					}
				}

				for(int i=119;i<=123;i++) {
					if(tex_tbl[i] != null) {
						Resources.UnloadAsset(tex_tbl[i]);
						tex_tbl[i] = null;
					}
				}

				for(int i=124; i<=127; i++) {
	            	if(tex_tbl[i] != null) {
						Resources.UnloadAsset(tex_tbl[i]);
						tex_tbl[i] = null;
					}
				}

				for(int i=128;i<138;i++) {
					if(tex_tbl[i] != null) {
						Resources.UnloadAsset(tex_tbl[i]);
						tex_tbl[i] = null;
					}
				}
				// Slots 60 to 65 are released only when shadows are not in use.
				if(!app.shadow_use_flg) {
					for(int i=60;i<=65;i++) {
						if(GSYS.gobj3d_tbl[i] != null) {
							GSYS.gobj3d_tbl[i] = null;
						}
						if(GSYS.cobj_data_obj[i] != null) {
							Destroy(GSYS.cobj_data_obj[i]);
							GSYS.cobj_data_obj[i] = null;
						}
						GSYS.keep_read_fbx_name[i] = "\0";
					}
				}
			}

			keep_read_tex_name_reset();
			GSYS.btl_release_tex_flg = true;
			GSYS.btl_release_tex_flg2 = false;
			GSYS.emy_tex_png_flg = false;
		}
		else {
			if(app.btl_model_load_flg == 0) {
				// The party count comes from sys_save[KEY_DIR_29], and btl_fbx_tex_reset reloads
				// that same range.
				for(int i=0;i < app.sys_save[KEY_DIR_29];i++) {
					if(GSYS.gobj3d_tbl[0 + i] != null) {
						GSYS.gobj3d_tbl[0 + i] = null;
					}
					if(GSYS.cobj_data_obj[0 + i] != null) {
						Destroy(GSYS.cobj_data_obj[0 + i]);
						GSYS.cobj_data_obj[0 + i] = null;
					}
					GSYS.keep_read_fbx_name[0 + i] = "\0";
					GSYS.cobj_ply_motion_name[0 + i] = string.Empty;

					if(!app.shadow_use_flg) {
						GSYS.keep_read_fbx_name[i] = "\0";
					}
				}
			}
			else {
				// This branch always covers four slots. It records each destroyed slot as a bit in
				// btl_model_del_flg, so btl_fbx_tex_reset reloads only those slots.
				for(int i=0;i <4;i++) {
					if(GSYS.gobj3d_tbl[0 + i] != null) {
						GSYS.gobj3d_tbl[0 + i] = null;
					}
					if(GSYS.cobj_data_obj[0 + i] != null) {
						Destroy(GSYS.cobj_data_obj[0 + i]);
						GSYS.cobj_data_obj[0 + i] = null;
						app.btl_model_del_flg |= 1 << (i % 32);
					}
					GSYS.keep_read_fbx_name[0 + i] = "\0";
					GSYS.cobj_ply_motion_name[0 + i] = string.Empty;

					if(!app.shadow_use_flg) {
						GSYS.keep_read_fbx_name[i] = "\0";
					}
				}
			}
		}

		// The collect, wait for finalizers, collect sequence lets objects freed by finalizers be
		// reclaimed in the second pass.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
	}

	public void btl_fbx_tex_reset(GameLib app) {
		// When btl_release_tex_flg is set, the party objects were kept and only enemies, textures
		// and the map were released. So the party is refreshed with btl_chr_fbx_road mode 1 while
		// enemies are rebuilt.
		if(GSYS.btl_release_tex_flg) {		// 戦闘から復帰時
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			btl_chr_fbx_road(app, 1);

			for(int i=0;i<app.btl_ply_max;i++) {
				g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 0);
			}
			for(int i=app.btl_ply_max;i<app.btl_chr_max;i++) {
				// Enemies with bit 0x00004000 in their KEY_DIR_7 entry restart on clip 2, with
				// clip 0 queued for when it ends. Type 2 is recorded as their current motion.
				btl_emy_model_set(app, i, app.btl_chr_area[i], app.monster_dat_tbl[i-app.btl_ply_max][KEY_DIR_7]);
				if((app.monster_dat_tbl[i-app.btl_ply_max][KEY_DIR_7] & 0x00004000) != 0) {
					btl_obj_animation_req(9 + i-app.btl_ply_max, emy_anime_name_tbl[2], 0, 0);
					obj_ani_end_set(app, 9 + i-app.btl_ply_max, emy_anime_name_tbl[0]);
					cobj_ani_type[9 + i - app.btl_ply_max] = 2;
				}
				M_postTranslate2(9 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 5, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 5, 1), emy_pos_get(app, i, app.btl_chr_area[i] - 5, 2) + app.btl_chr_pos_ofsz[i]);
				// A non-zero btl_chr_vector mirrors the enemy by negating its x scale.
				if(app.btl_chr_vector[i] == 0) {
					M_postScale(9 + i - app.btl_ply_max, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				}
				else {
					M_postScale(9 + i - app.btl_ply_max, app.btl_chr_scale[i, 0] * -1, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				}
				g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 0);
			}

			btl_map_png_set(app, app.keep_btl_field);
			// btl_alpha_pos_rreset runs last, after the map is set, so colours and positions apply
			// to the rebuilt objects.
			btl_alpha_pos_rreset(app);
			GSYS.btl_release_tex_flg = false;
		}
		else {
			// The outside-battle path reloads party models from the "cha/cha0" prefix followed by
			// the slot number, mirroring the two branches of btl_fbx_tex_release.
			if(app.btl_model_load_flg == 0) {
				for(int i=0;i < app.sys_save[KEY_DIR_29];i++) {
					GSYS.fbx_data_read(0 + i, "cha/cha0" + i);
					btl_animation_gobj_set(i);
				}
			}
			else {
				for(int i=0;i <4;i++) {
					// Only slots whose bit was set by btl_fbx_tex_release are reloaded, retextured
					// and scaled by 3. The mask is cleared afterwards so the next release starts
					// empty.
					if((app.btl_model_del_flg & 1 << i) != 0) {
						GSYS.fbx_data_read(0 + i, "cha/cha0" + i);
						btl_animation_gobj_set(i);
                        SetTexture(app, i);
                        M_postScale(0 + i, 3, 3, 3);
                    }
				}
				app.btl_model_del_flg = 0;
			}
		}

		return;
	}

	/// <summary>
	/// Sets up up to six battle characters. scr_hensu[269 + ii] gives the model slot k, or -1 for
	/// an empty position. Battle data is indexed by ii and objects by k.
	/// </summary>
	void btl_chr_fbx_road(GameLib app, int mode) {
		int j;
		int k;
		int ii;

		for(ii = 0; ii < 6; ii++) {
			if(app.scr_hensu[269 + ii] != -1) {
				j = app.scr_hensu[269 + ii];
				k = j;

				// Models are read only in mode 0 without a retry. On a retry the existing object
				// is kept and its rotation is cleared instead.
				if(app.btl_retry_flg == 0) {
					if(mode == 0) {
						GSYS.fbx_data_read(0 + k, "cha/cha0" + j);
						btl_animation_gobj_set(k);
					}
				}
				else {
					if(GSYS.cobj_data_obj[0 + k] != null) {
						GSYS.cobj_data_obj[0 + k].transform.rotation = Quaternion.identity;
					}
				}

				if(mode == 0) {
					if(ii < 4) {
						// Positions 0 to 3 get the usual btl_chr_pos * -0.35 x offset, while
						// positions 4 and 5 sit at offset 0. All use a uniform scale of 1.495.
						btl_chr_pos_reset(app, ii, 0, app.btl_chr_pos[ii] * -0.35f, 1.495f, 1.495f, 1.495f);
					}
					else {
						btl_chr_pos_reset(app, ii, 0, 0.0f, 1.495f, 1.495f, 1.495f);
					}
				}

				if(mode == 0) {
					g3d_col_set_chr(app, ii, 1.0f, 1.0f, 1.0f, 1.0f, 6);
					if(GSYS.cobj_data_obj[0 + k] != null) {
						Animation ani = GSYS.cobj_data_obj[0 + k].GetComponent<Animation>();
						ani.playAutomatically = false;
						// Clip layers are read from anime_layer_tbl starting at offset k.
						for(int m = 0; m < KEY_DIR_10; m++) {
							ani[anime_name_tbl[m]].layer = anime_layer_tbl[m + k];
						}
					}

					// Positions 4 and above are passed to g3d_del_req and only animate while
					// rendered. Positions 0 to 3 always animate.
					if(ii >= 4) {
						if(GSYS.cobj_data_obj[0 + k] != null) {
							g3d_del_req(GSYS.cobj_data_obj[0 + k]);
							GSYS.cobj_data_obj[0 + k].GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
						}
					}
					else {
						app.btl_chr_alpha_now[ii] = 1.0f;
						// On a retry the starting motion is also forced to play directly, and clip
						// 8 is stopped.
						if(app.btl_retry_flg != 0) {
							btl_animation_req(k, motion_chg_chk(app, ii, 0), 0, 3);
							cobj_ani_type[0 + k] = (byte) motion_chg_chk(app, ii, 0);
							if(GSYS.cobj_data_obj[0 + k] != null) {
								GSYS.cobj_data_obj[0 + k].GetComponent<Animation>().Play(anime_name_tbl[motion_chg_chk(app, ii, 0)]);
								GSYS.cobj_data_obj[0 + k].GetComponent<Animation>().Stop(anime_name_tbl[8]);
							}
						}
						else {
							btl_animation_req(k, motion_chg_chk(app, ii, 0), 0, 3);
						}
						if(GSYS.cobj_data_obj[0 + k] != null) {
							GSYS.cobj_data_obj[0 + k].GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
						}
					}
				}
				else {
					// Any mode other than 0 restores the stored colour and alpha and replays the
					// looping motion recorded in cobj_ani_type.
					g3d_col_set_chr(app, ii, app.btl_chr_col[ii, 0], app.btl_chr_col[ii, 1], app.btl_chr_col[ii, 2], app.btl_chr_alpha_now[ii], 2);
					btl_animation_req(k, cobj_ani_type[0 + k], 0, 3);
				}
			}
		}

		return;
	}
}
