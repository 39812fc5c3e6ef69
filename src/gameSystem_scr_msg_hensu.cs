using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Text;
public partial class gameSystem {
	private void scr_name_draw(gameSystem.GameLib app) {
		int ax = 0 - this.screen_ofx;
		int ay = 480 + this.screen_ofy - 48;
		if (app.name_win_cod != 999) {
			// Low seven bits of 1, 2 or 3 hide the name unless mov_next_flg is set.
			if (app.efe_draw_flg == 0 || app.mov_next_flg || ((app.efe_draw_flg & 127) != 2 && (app.efe_draw_flg & 127) != 3 && (app.efe_draw_flg & 127) != 1)) {
				if (this.shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == 56) {
					this.name_window_draw(app, ax, ay, 0, 0);
					this.setFont(0, 32);
					int ax2 = ax + 20 + 4;
					int ay2 = ay + 8 + 1;
					// Name indexes of 10 and above share color slot 10.
					if (app.name_win_idx < 10) {
						this.__setColor(app, this.chr_name_col[(int)app.name_win_idx]);
					}
					else {
						this.__setColor(app, this.chr_name_col[10]);
					}
					this.setShadowColor(app, 0);
					this.drawString_sub(app, this.get_chr_name(app, app.name_win_idx), ax2, ay2, 8);
					app.now_scr_msg[0] = this.get_chr_name(app, app.name_win_idx);
					// A name equal to keep_scr_name is blanked, so it does not go into history
					// again.
					if (app.now_scr_msg[0] == app.keep_scr_name) {
						app.now_scr_msg[0] = string.Empty;
					}
					this.setFont(0, 24);
				}
			}
		}
	}
	private void scr_msg_draw(gameSystem.GameLib app) {
		int ax = 0;
		int ay = 0;
		int ay2 = 25;
		int ay3 = 16;
		int ay4 = 0;
		this.msg_show_flg = 4;
		app.scr_msg_draw_cnt++;
		for (int i = 0; i < 4; i++) {
			app.scr_keep_msg_line[i] = 0;
			if (app.scr_msg_draw_chk >= 100) {
				app.now_scr_msg[i] = string.Empty;
				app.save_now_scr_msg[i] = string.Empty;
			}
		}
		this.setFont(0, 32);
		// The backup offsets are used only for layout, and then the up flag and x are restored; y
		// is not.
		sbyte scr_msg_up_flg = app.scr_msg_up_flg;
		int scr_msg_user_x = (int)app.scr_msg_user_x;
		if (app.scr_msg_shop_msg_flg == 0 && ((app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && (int)app.scr_msg_wait == 0 && (int)app.old_scr_msg_wait == 1 && (int)app.scr_msg_idx != -1)) {
			app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
			app.scr_msg_user_x = app.bk_scr_msg_user_x;
			app.scr_msg_user_y = app.bk_scr_msg_user_y;
		}
		if (app.scr_msg_up_flg != 0) {
			if (app.uin_cnt_max == 2) {
				ay3 -= 10;
			}
			else {
				ay3 -= 20;
			}
		}
		int num = 0 + ay2;
		int num3 = 480 + this.screen_ofy + ay3 + ay;
		int num5;
		int num4 = num5 = 480 + this.screen_ofy + ay3 + ay;
		int num6 = 44;
		int num7 = 44;
		if (app.scr_msg_wait == 2) {
			if (app.uin_cnt_copy / 2 == 2) {
				num4 = 195;
			}
			else {
				num4 = 180;
			}
			num6 = 80;
		}
		else if ((int)app.scr_msg_user_x >= 0) {
			num = 0 + (int)app.scr_msg_user_x;
			num4 = 480 + this.screen_ofy + (int)app.scr_msg_user_y;
		}
		else if (app.scr_tbox_msg_flg != 0) {
			if (app.scr_msg_line == 1) {
				num4 = 248;
			}
			else {
				num4 = 226;
			}
			this.setFont(0, 24);
		}
		app.scr_msg_up_flg = scr_msg_up_flg;
		app.scr_msg_user_x = (short)scr_msg_user_x;
		app.scr_keep_msg_idx2 = 9999;
		int num11;
		int num13;
		int num12;
		int num15;
		int num14;
		if (app.scr_msg_wait == 2 && app.uin_posi[(int)app.sel_idx][2] != 0) {
			int num8 = 157284;
			int num9 = 28835;
			int num10 = (num8 * 100 + 58982) / 65535;
			num11 = (num9 * 100 + 58982) / 65535;
			num12 = (num13 = this.getScrSelWakuX());
			num14 = (num15 = this.getScrSelWakuW());
			if (app.scr_msg_shop_msg_flg != 0) {
				this.setFont(0, 24);
				if (app.scr_hensu[303] != 2) {
					this.__setColor(app, 16759296);
					this.setShadowColor(app, 0);
					if (app.scr_hensu[303] == 3) {
						this.drawString_sub(app, "所持コイン", 609, 9, 8);
						this.__setColor(app, 16777215);
						this.draw_kazu_str_sub(app, this.sint_get2(app, app.scr_hensu, 255, 1249), 1, 842, 9, 1, 8, 15);
						this.__setColor(app, 16759296);
						this.drawString_sub(app, "枚", 865, 9, 8);
					}
					else {
						this.drawString_sub(app, "所持金", 639, 9, 8);
						this.__setColor(app, 16777215);
						this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, 15);
						this.__setColor(app, 16759296);
						this.drawString_sub(app, "ENERGY", 863, 9, 8);
					}
				}
				this.setFont(0, 32);
			}
			else if (app.yad_plate_flg == 0) {
				if (app.scr_tbox_msg_flg == 0) {
					this.fillRectGradationRGB(0 - this.screen_ofx, 0 - this.screen_ofy, this.screen_width, 480 + this.screen_ofy + this.screen_ofy, 127, 0, 30, 30, 0);
				}
				else {
					this.fillRectGradationRGB(0 - this.screen_ofx, 0 - this.screen_ofy, this.screen_width, this.screen_height, 127, 0, 30, 30, 0);
				}
			}
			if (app.yad_plate_flg != 0) {
				this.__setColor(app, 16777215);
				this.setShadowColor(app, 0);
				this.setFont(0, 24);
				this.setShadowColor(app, 0);
				this.__setColor(app, 16759296);
				this.drawString_sub(app, "所持金", 639, 9, 8);
				this.__setColor(app, 16777215);
				this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, 15);
				this.__setColor(app, 16759296);
				this.drawString_sub(app, "ENERGY", 863, 9, 8);
				this.setFont(0, 32);
			}
			for (int i = 0; i < (int)app.uin_cnt_copy / 2; i++) {
				int num18 = 64;
				// The selected choice gets one style while scr_msg_sel_wait runs and another after
				// it.
				if (i == (int)app.sel_idx) {
					if (app.scr_msg_sel_wait > 0) {
						num18 |= 1048576;
					}
					else {
						num18 |= 16384;
					}
				}
				int num19 = (int)app.uin_cnt_max - 2;
				this.window_draw(app, num13, num4 - 10 + i * num6, num15, 54, num18, 11, 100);
				if (app.rireki_disp_flg == 0) {
					this.sys_key_req(14 + i, num13, num4 - 10 + i * num6 - 4, num15, 62, 1, 2);
				}
			}
			if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && app.scr_tbox_msg_flg == 0) {
				for (int i = 0; i < 3; i++) {
					if (app.bk_scr_msg[i] != null && app.bk_scr_msg[i].Length > 0) {
						if (this.font_size != 32) {
							ay4 = this.font_size - 32;
						}
						this._code_drawString(app, app.bk_scr_msg[i], 0, 65535, num, num5 + i * (num7 + ay4), 0, 65533);
					}
				}
			}
			this.shared_data.sys_window_flg |= 32;
		}
		else if ((int)app.scr_msg_wait != 5) {
			this.shared_data.sys_window_flg |= 1;
			if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && (int)app.scr_msg_wait == 0 && (int)app.old_scr_msg_wait == 1 && (int)app.scr_msg_idx != -1) {
				int scr_voice_req_flg = (int)app.scr_voice_req_flg;
				app.scr_voice_req_flg = app.scr_voice_req_flg_bk;
				for (int i = 0; i < 3; i++) {
					if (app.bk_scr_msg[i] != null && app.bk_scr_msg[i].Length > 0) {
						app.cur_msg_len = (short)this.get_str_width((string)app.bk_a_msg[i]);
						if (app.bk_scr_msg[i].IndexOf("%C7") >= 0) {
							app.cur_msg_len += (short)45;
						}
						// Line spacing follows font size; 24 gives -8, so 44 becomes 36.
						if (this.font_size != 32) {
							ay4 = this.font_size - 32;
						}
						this._code_drawString(app, app.bk_scr_msg[i], 0, 65535, num, num4 + i * (num6 + ay4), 0, 65533);
					}
				}
				app.scr_voice_req_flg = (short)scr_voice_req_flg;
				app.scr_voice_req_flg_bk = 0;
			}
		}
		// Reveal counter runs at 20 per character; 130 shows 6.
		int num20 = (int)app.scr_msg_put_cnt / 20;
		int num21 = 0;
		app.scr_keep_msg_idx2 = 1;
		num12 = 0;
		num14 = 0;
		int num22 = 0;
		while (num22 < 3 && num22 <= (int)app.scr_msg_line) {
			if (num22 == 0 || num20 > num21) {
				num14++;
				int num23 = num20 - num21;
				if (num23 >= (int)app.scr_msg_cnt[num22]) {
					num23 = (int)app.scr_msg_cnt[num22];
					num12++;
				}
				if (num22 == 0 && (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5)) {
					int num24;
					if (app.yad_plate_flg != 0) {
						num24 = 0;
					}
					else if (app.scr_hensu[303] == 0) {
						num24 = 1;
					}
					else if (app.scr_hensu[303] == 1) {
						num24 = 2;
					}
					else {
						num24 = 3;
					}
					this._code_drawString(app, this.shop_sel_msg_tbl[(int)app.scr_hensu[250], num24], 0, 65535, num, num3, 0, 65535);
				}
				app.cur_msg_len = (short)this.get_str_width(app.a_msg[num22].ToString());
				if (app.scr_msg[num22].IndexOf("%C7") >= 0) {
					app.cur_msg_len += (short)45;
				}
				if (this.font_size != 32 && (int)app.scr_msg_wait != 2) {
					ay4 = this.font_size - 32;
				}
				this._code_drawString(app, app.scr_msg[num22], 0, 65535, num + ay, num4 + num22 * (num6 + ay4), 0, num23);
				num21 += (int)app.scr_msg_cnt[num22];
				num20 = (int)app.scr_msg_put_cnt / 20;
				app.scr_keep_msg_idx2 += 1;
			}
			// When fully revealed, a countdown above 4 drops to 4, so history is committed four
			// calls later.
			if ((int)app.scr_msg_put_cnt >= app.scr_msg_cnt_max && ((app.scr_msg_draw_chk >= 0 && app.scr_msg_draw_chk < 900) || num12 == num14) && app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 4) {
				app.scr_msg_draw_chk = 4;
			}
			num22++;
		}
		if (app.scr_msg_wait == 1 && app.scr_hensu[7] == 0 && (app.efe_draw_flg == 0 || ((app.msg_null_flg == 0 && (app.efe_draw_flg & 128) != 0) || ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 2))) && !app.mov_next_flg && (int)app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
			if (app.scr_tbox_msg_flg == 0) {
				// sysTim/4%5 bobs the cursor 0-4 pixels.
				this.draw_ptn(app, 204, 894 + this.screen_ofx, 480 + this.screen_ofy + 104 + ax - 12 + (int)app.sysTim / 4 % 5);
			}
			else {
				this.draw_ptn(app, 204, 790, 328 + (int)app.sysTim / 4 % 5);
			}
		}
		this.mes_chr_make_chk(app);
		if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 0) {
			app.scr_msg_draw_chk--;
			// Snapshot, push to history, then clear both buffers, in that order.
			if (app.scr_msg_draw_chk == 0) {
				for (int i = 0; i < 4; i++) {
					app.save_now_scr_msg[i] = app.now_scr_msg[i];
				}
				this.msg_rireki_set(app);
				for (int i = 0; i < 4; i++) {
					app.save_now_scr_msg[i] = (app.now_scr_msg[i] = string.Empty);
				}
				app.scr_msg_draw_flg_cnt = 0;
				app.scr_msg_draw_flg_cnt_max = 0;
			}
		}
		this.setFont(0, 24);
	}
	private void scr_msg_code_set(gameSystem.GameLib app) {
		app.mes_fuki_cnt = 0;
		app.mes_flg_cnt = (app.mes_hen_cnt = (app.mes_befe_cnt = (app.item_set_cnt = (app.item_clr_cnt = (app.top_msg_set_cnt = (app.tefe_set_cnt = 0))))));
		for (int i = 0; i < 3 && i <= (int)app.scr_msg_line; i++) {
			app.cur_msg_len = (short)this.get_str_width(app.a_msg[i].ToString());
			if (app.scr_msg[i].IndexOf("%C7") >= 0) {
				app.cur_msg_len += (short)45;
			}
			this._code_drawString(app, app.scr_msg[i], 0, 65535, (int)app.scr_msg_x, (int)app.scr_msg_y + i * (int)app.fontHeight, 0, 65534);
		}
	}
	private void scr_flg_set_analytics_achivement_chk(gameSystem.GameLib app, int idx, int fmem) {
	}
	private void scr_flg_set(gameSystem.GameLib app, int idx, int data) {
		int num = -1;
		// This runs before the write-range check, only when the flag is still zero.
		if (idx >= 439 && app.scr_flg[idx] == 0) {
			this.story_notify_req(app, "シナリオ進行", "クエスト情報が更新されました。");
		}
		// Writes outside 53-599 and 27 are ignored unless hensu 9999 has set scr_unprotect_flg to
		// 1.
		if ((idx >= 53 && idx <= 599) || idx == 27 || (int)app.scr_unprotect_flg == 1) {
			// Old value taken as unsigned 0-255. The new value is stored as sbyte, so data above
			// 127 wraps.
			int num2 = (int)(app.scr_flg[idx] & 255);
			app.scr_flg[idx] = (sbyte)data;
			switch (idx) {
			case 54:
				this.world_flg_ride_map_set(app, 1, data);
				break;
			case 58:
				this.world_flg_ride_map_set(app, 2, data);
				break;
			case 62:
				// Flag 62 at 2 while hensu 299 is not positive resets 62, 58 and the ride map, and
				// sets 37 to 2.
				if (app.scr_flg[62] == 2 && (int)app.scr_hensu[299] <= 0) {
					app.air_ship_ofy = 96;
					app.scr_flg[62] = 0;
					app.scr_flg[37] = 2;
					app.scr_flg[58] = 0;
					this.world_flg_ride_map_set(app, 2, 0);
				}
				break;
			case 65:
				this.world_flg_ride_map_set(app, 3, data);
				if (data == 1) {
					app.scr_flg[31] = 2;
				}
				break;
			}
			this.scr_flg_set_analytics_achivement_chk(app, idx, num2);
			// Writing 2 to a flag from 400 up completes quest idx-400. Its slot in 1251-1256 holds
			// quest+1 (idx 405 looks for 6). That slot is removed, later slots shift left, and the
			// last slot is zeroed.
			if (idx >= 400 && idx <= 600 && data == 2) {
				int num3 = idx - 400;
				int i;
				for (i = 0; i < 6; i++) {
					if ((int)app.scr_hensu[1251 + i] == num3 + 1) {
						break;
					}
				}
				if (i < 6) {
					num = (int)app.scr_hensu[1251 + i];
					app.scr_hensu[1251 + i] = 0;
					while (i < 5) {
						app.scr_hensu[1251 + i] = app.scr_hensu[1251 + i + 1];
						i++;
					}
					app.scr_hensu[1251 + i] = 0;
				}
				for (i = 0; i < this.quest_narabi_tbl[1].Length; i++) {
					if (num3 == (int)this.quest_narabi_tbl[1][i]) {
						this.Update_Counter(app, 1057, 1);
						break;
					}
				}
				// num stays -1 when no slot matched, and that value is passed on as is.
				if (num3 < 30) {
					this.quest_housyu_window_req(app, num);
				}
			}
		}
	}
	private void scr_hensu_set_analytics_achivement_chk(gameSystem.GameLib app, int idx, int hmem) {
	}
	private void scr_hensu_set(gameSystem.GameLib app, int idx, int data) {
		// Raises not_flip_cnt only, never lowers it, and stores nothing in hensu.
		if (idx == 5999) {
			if ((int)app.not_flip_cnt < data) {
				app.not_flip_cnt = (short)data;
			}
			return;
		}
		if (idx != 5817) {
			if (idx < 1262) {
				// Hensu 120-310 map to quest record idx-119 (120 gives 1). A 1 records state 1 on
				// first sight and 2 after that.
				if (idx >= 120 && idx < 311) {
					int num = this.quest_record_chk(app, idx - 120 + 1);
					if (data == 1) {
						// Below 135, flag 399 is set and 398 cleared. Higher entries set 398 only
						// while 399 is still 0.
						if (idx < 135) {
							app.scr_flg[399] = 1;
							app.scr_flg[398] = 0;
						}
						else if (app.scr_flg[399] == 0) {
							app.scr_flg[398] = 1;
						}
						if (num == 0) {
							this.quest_record_set(app, idx - 120 + 1, 1);
						}
						else {
							this.quest_record_set(app, idx - 120 + 1, 2);
						}
					}
				}
			}
			else if (idx == 1262) {
				// Returns early, so 1262 and 1263 skip the common store below. 1263 is never
				// stored; it writes the record of the quest held in 1262.
				if (data == 997) {
					gameSystem.last_accept_quest_no = -1;
				}
				app.scr_hensu[1262] = (short)data;
				return;
			}
			else if (idx == 1263) {
				this.quest_record_set(app, (int)app.scr_hensu[1262], data);
				return;
			}
		}
		else {
			app.scr_hensu[idx] = (short)data;
		}
		// 3998 stages a value that 3999 sends with its event (1 when nothing is staged), then
		// clears it. 3996 and 3997 pair the same way for trophies. None of these four is stored.
		if (idx == 3998) {
			gameSystem.code_analytics_value = data;
		}
		else if (idx == 3999) {
			if (data != 0) {
				if (gameSystem.code_analytics_value == 0) {
					gameSystem.code_analytics_value = 1;
				}
				this.analytics_send_idx(app, data, (long)gameSystem.code_analytics_value);
				gameSystem.code_analytics_value = 0;
			}
			this.analytics_check_point(app, data);
		}
		else if (idx == 3996) {
			this.code_trophy_num = data;
		}
		else if (idx == 3997) {
			this.scr_trophy_set(app, this.code_trophy_num, data);
		}
		else if (idx == 9999) {
			app.scr_unprotect_flg = (sbyte)data;
		}
		else if ((idx >= 18 && idx <= 268) || (int)app.scr_unprotect_flg == 1) {
			// Writing 0 to 251 or 252 only repositions the map from hensu 299 and keeps the old
			// value.
			if (idx == 251 && data == 0 || (idx == 252 && data == 0)) {
				this.set_map_pos(app, (int)app.scr_hensu[299]);
				return;
			}
			// 9999 in hensu 50 stores a total of stat 2 over six entries, the first divided by 10.
			// Example: 500, then 100 x5, gives 550. It is capped at 30000 to stay within short.
			if (idx == 50 && data == 9999) {
				int num2 = 0;
				for (int i = 0; i < 6; i++) {
					if (i == 0) {
						num2 += this.get_stat(app, 1, 0 + i, 2) / 10;
					}
					else {
						num2 += this.get_stat(app, 1, 0 + i, 2);
					}
				}
				if (num2 > 30000) {
					num2 = 30000;
				}
				app.scr_hensu[idx] = (short)num2;
				return;
			}
			int hmem = (int)app.scr_hensu[idx];
			app.scr_hensu[idx] = (short)data;
			this.scr_hensu_set_analytics_achivement_chk(app, idx, hmem);
		}
	}
	private void scr_eve_move_para_set(gameSystem.GameLib app, string menustr, string cp_str, char cod, int pcnt, int idxcnt, int pmax) {
		int num = 0;
		char c = cod;
		// For 'V' the code letter fills slot 0 and pmax grows by one, so parameters start at slot
		// 1. Only slot 1 is then kept, because of num < 2.
		if (c == 'V') {
			app.wk_move_cmd_para[pcnt][idxcnt][num] = (short)cod;
			num++;
			pmax++;
		}
		app.str_num_idx += 1;
		app.str_end_cod = '\0';
		// Stops only once str_num_get leaves str_end_cod at ')'. Parameters past pmax are still
		// read but dropped.
		while (app.str_end_cod != ')') {
			int num2 = this.str_num_get(app, menustr, (int)app.str_num_idx, ",)", 0);
			if (num < pmax) {
				switch (cod) {
				case 'D':
				case 'F':
				case 'U':
					app.wk_move_fset_para[pcnt][idxcnt][num] = (short)num2;
					break;
				case 'E':
					// For effect 17 the fourth value also yields bits 8-15 into slot 5 and bits
					// 16-23 into slot 6. Slot num keeps the low byte. Example: 0x030201 gives 2, 3
					// and 1.
					if (num == 3 && app.wk_move_efe_para[pcnt][0] == 17) {
						app.wk_move_efe_para[pcnt][5] = (sbyte)(num2 >> 8 & 255);
						app.wk_move_efe_para[pcnt][6] = (sbyte)(num2 >> 16 & 255);
					}
					else if (app.wk_move_efe_para[pcnt][0] == 12 || (int)app.wk_move_efe_para[pcnt][0] == 11) {
						if (num == 2) {
							app.wk_move_efe_para[pcnt][5] = (sbyte)(num2 >> 8 & 255);
						}
						else if (num == 3) {
							app.wk_move_efe_para[pcnt][6] = (sbyte)(num2 >> 8 & 255);
						}
					}
					app.wk_move_efe_para[pcnt][num] = (sbyte)num2;
					break;
				case 'H':
					app.wk_move_hset_para[pcnt][idxcnt][num] = (short)num2;
					break;
				case 'V':
					if (num < 2) {
						app.wk_move_cmd_para[pcnt][idxcnt][num] = (short)num2;
					}
					break;
				}
			}
			num++;
		}
		app.str_end_cod = cp_str[(int)app.str_num_idx];
		app.str_num_idx += 1;
		// num now counts every parameter read, so the 'D'/'U' end marker lands just after the last
		// one.
		switch (cod) {
		case 'D':
			app.wk_move_fset_para[pcnt][idxcnt][num] = 0;
			break;
		case 'U':
			app.wk_move_fset_para[pcnt][idxcnt][num] = 1;
			break;
		}
	}
	/// <summary>
	/// Table rows are (id, min, max). The first row with a matching id clamps the value. With no
	/// match the value is returned unchanged.
	/// </summary>
	private int hensu_min_max_chk(int hikisu, int hiki) {
		int num = this.hensu_min_max_chk_tbl.Length / 3;
		for (int i = 0; i < num; i++) {
			if ((int)this.hensu_min_max_chk_tbl[i * 3] == hikisu) {
				if ((int)this.hensu_min_max_chk_tbl[i * 3 + 1] > hiki) {
					hiki = (int)this.hensu_min_max_chk_tbl[i * 3 + 1];
				}
				else if ((int)this.hensu_min_max_chk_tbl[i * 3 + 2] < hiki) {
					hiki = (int)this.hensu_min_max_chk_tbl[i * 3 + 2];
				}
				break;
			}
		}
		return hiki;
	}
	private int _code_drawString2(gameSystem.GameLib app, string base_str, int x, int y, int col_num, int cen_flg, int bold_num) {
		StringBuilder stringBuilder = new StringBuilder();
		StringBuilder stringBuilder2 = new StringBuilder();
		int now_col = (int)this.shared_data.now_col;
		int huti_col = (int)app.huti_col;
		if (col_num > 9) {
			col_num = 9;
		}
		this.del_com_str(app, stringBuilder, stringBuilder2, base_str);
		app.cur_msg_len = (short)this.get_str_width(stringBuilder.ToString());
		if (base_str.IndexOf("%C7") >= 0) {
			app.cur_msg_len += (short)45;
		}
		// Mode 2 shifts x left by half the measured width and then clears the flag, so the draw
		// call does not center it a second time.
		if (cen_flg == 2) {
			x -= (int)app.cur_msg_len / 2;
			cen_flg = 0;
		}
		// Packs the draw options into one int: bold from bit 12 up, color in bits 8-11 (clamped to
		// 9 above so it fits), and only bit 0 of cen_flg. Example: bold 1, color 3, cen 1 gives
		// 0x1301.
		int result = this._code_drawString(app, stringBuilder2.ToString(), 0, 65535, x, y, (bold_num << 12) | (col_num << 8) | (cen_flg & 1), 65535);
		// Puts back the color and edge color saved on entry, which the draw call may have changed.
		this.__setColor(app, now_col);
		this.setHutiColor(app, huti_col);
		return result;
	}
}
