/*
 * Draws the script message box and handles script writes to the flag and variable arrays, all
 * through state kept on the GameLib object. scr_name_draw puts the speaker name over the box, and
 * scr_msg_draw reveals up to three message lines a character at a time. When the message is fully
 * shown, scr_msg_draw counts down scr_msg_draw_chk and then hands the shown lines to the history.
 * scr_flg_set and scr_hensu_set refuse writes outside fixed index ranges unless scr_unprotect_flg
 * is 1, and some indexes trigger side effects instead of a plain store. Some of these indexes must
 * be written in pairs, the first one before the second.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Text;
public partial class gameSystem {
	private void scr_name_draw(gameSystem.GameLib app) {
		// The name plate is placed 48 pixels above the message area, which starts at 480 plus the
		// vertical screen offset. A name_win_cod of 999 draws no plate at all.
		int ax = 0 - this.screen_ofx;
		int ay = 480 + this.screen_ofy - 48;
		if (app.name_win_cod != 999) {
			// The plate is drawn when no effect is active, when mov_next_flg is set, or when the
			// low seven bits of efe_draw_flg are anything other than 1, 2 or 3.
			if (app.efe_draw_flg == 0 || app.mov_next_flg || ((app.efe_draw_flg & 127) != 2 && (app.efe_draw_flg & 127) != 3 && (app.efe_draw_flg & 127) != 1)) {
				if (this.shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == 56) {
					this.name_window_draw(app, ax, ay, 0, 0);
					this.setFont(0, 32);
					int name_x = ax + 20 + 4;
					int name_y = ay + 8 + 1;
					// chr_name_col has per-speaker colours for indexes 0 to 9, and every higher
					// index shares entry 10.
					if (app.name_win_idx < 10) {
						this.__setColor(app, this.chr_name_col[(int)app.name_win_idx]);
					}
					else {
						this.__setColor(app, this.chr_name_col[10]);
					}
					this.setShadowColor(app, 0);
					this.drawString_sub(app, this.get_chr_name(app, app.name_win_idx), name_x, name_y, 8);
					app.now_scr_msg[0] = this.get_chr_name(app, app.name_win_idx);
					// A name equal to keep_scr_name is blanked in now_scr_msg, so the same speaker
					// is not recorded twice in the history.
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
		int ofs_x = 25;
		int ofs_y = 16;
		int line_hosei = 0;
		this.msg_show_flg = 4;
		app.scr_msg_draw_cnt++;
		// A scr_msg_draw_chk of 100 or more clears the current and saved history lines before this
		// frame adds anything.
		for (int i = 0; i < 4; i++) {
			app.scr_keep_msg_line[i] = 0;
			if (app.scr_msg_draw_chk >= 100) {
				app.now_scr_msg[i] = string.Empty;
				app.save_now_scr_msg[i] = string.Empty;
			}
		}
		this.setFont(0, 32);
		// The layout fields are saved here because the backups may overwrite them for the layout
		// maths. They are put back after positioning, but scr_msg_user_y keeps the backed-up
		// value.
		sbyte scr_msg_up_flg = app.scr_msg_up_flg;
		int scr_msg_user_x = (int)app.scr_msg_user_x;
		// This condition marks the frame where a choice (wait 1) has just given way to plain text
		// (wait 0) with a valid message index. The same test later redraws the backed-up lines.
		if (app.scr_msg_shop_msg_flg == 0 && ((app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && (int)app.scr_msg_wait == 0 && (int)app.old_scr_msg_wait == 1 && (int)app.scr_msg_idx != -1)) {
			app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
			app.scr_msg_user_x = app.bk_scr_msg_user_x;
			app.scr_msg_user_y = app.bk_scr_msg_user_y;
		}
		if (app.scr_msg_up_flg != 0) {
			if (app.uin_cnt_max == 2) {
				ofs_y -= 10;
			}
			else {
				ofs_y -= 20;
			}
		}
		int msg_x = 0 + ofs_x;
		int shop_y = 480 + this.screen_ofy + ofs_y + ay;
		int bk_y;
		int msg_y = bk_y = 480 + this.screen_ofy + ofs_y + ay;
		int line_h = 44;
		int bk_line_h = 44;
		// In choice mode the choice rows start at 195 when there are two options and at 180
		// otherwise, and rows are spaced 80 apart instead of 44.
		if (app.scr_msg_wait == 2) {
			if (app.uin_cnt_copy / 2 == 2) {
				msg_y = 195;
			}
			else {
				msg_y = 180;
			}
			line_h = 80;
		}
		else if ((int)app.scr_msg_user_x >= 0) {
			msg_x = 0 + (int)app.scr_msg_user_x;
			msg_y = 480 + this.screen_ofy + (int)app.scr_msg_user_y;
		}
		else if (app.scr_tbox_msg_flg != 0) {
			if (app.scr_msg_line == 1) {
				msg_y = 248;
			}
			else {
				msg_y = 226;
			}
			this.setFont(0, 24);
		}
		app.scr_msg_up_flg = scr_msg_up_flg;
		app.scr_msg_user_x = (short)scr_msg_user_x;
		app.scr_keep_msg_idx2 = 9999;
		int sel_h;
		int waku_x;
		int end_cnt;
		int waku_w;
		int line_cnt;
		if (app.scr_msg_wait == 2 && app.uin_posi[(int)app.sel_idx][2] != 0) {
			int sel_w_fx = 157284;
			int sel_h_fx = 28835;
			// Adding 58982 before dividing by 65535 gives 240 for the width value 157284 and 44
			// for the height value 28835.
			int sel_w = (sel_w_fx * 100 + 58982) / 65535;
			sel_h = (sel_h_fx * 100 + 58982) / 65535;
			// end_cnt and line_cnt only receive these frame values here; both are reset to 0
			// before the reveal loop.
			end_cnt = (waku_x = this.getScrSelWakuX());
			line_cnt = (waku_w = this.getScrSelWakuW());
			if (app.scr_msg_shop_msg_flg != 0) {
				this.setFont(0, 24);
				// scr_hensu[303] picks the money display: 2 shows none, 3 shows the coin count
				// from sint_get2, and any other value shows the amount from index 308.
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
			// uin_cnt_copy holds two entries per choice, so halving it gives the number of choice
			// rows. The selected row gets an extra window flag, and which flag depends on whether
			// scr_msg_sel_wait is still running.
			for (int i = 0; i < (int)app.uin_cnt_copy / 2; i++) {
				int win_mode = 64;
				if (i == (int)app.sel_idx) {
					if (app.scr_msg_sel_wait > 0) {
						win_mode |= 1048576;
					}
					else {
						win_mode |= 16384;
					}
				}
				int uin_max = (int)app.uin_cnt_max - 2;
				this.window_draw(app, waku_x, msg_y - 10 + i * line_h, waku_w, 54, win_mode, 11, 100);
				if (app.rireki_disp_flg == 0) {
					// A touch area for each row is registered only when the history view is
					// closed. Areas use key ids 14 upward and are 4 pixels taller on each side
					// than the window.
					this.sys_key_req(14 + i, waku_x, msg_y - 10 + i * line_h - 4, waku_w, 62, 1, 2);
				}
			}
			if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && app.scr_tbox_msg_flg == 0) {
				for (int i = 0; i < 3; i++) {
					if (app.bk_scr_msg[i] != null && app.bk_scr_msg[i].Length > 0) {
						// line_hosei shortens or lengthens the line pitch by the amount the
						// current font differs from 32. For example, font size 24 gives a pitch of
						// 44 - 8 = 36.
						if (this.font_size != 32) {
							line_hosei = this.font_size - 32;
						}
						this._code_drawString(app, app.bk_scr_msg[i], 0, 65535, msg_x, bk_y + i * (bk_line_h + line_hosei), 0, 65533);
					}
				}
			}
			this.shared_data.sys_window_flg |= 32;
		}
		else if ((int)app.scr_msg_wait != 5) {
			this.shared_data.sys_window_flg |= 1;
			if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && (int)app.scr_msg_wait == 0 && (int)app.old_scr_msg_wait == 1 && (int)app.scr_msg_idx != -1) {
				int scr_voice_req_flg = (int)app.scr_voice_req_flg;
				// The backed-up voice request is swapped in for the redraw, and the caller's value
				// is restored afterwards.
				app.scr_voice_req_flg = app.scr_voice_req_flg_bk;
				for (int i = 0; i < 3; i++) {
					if (app.bk_scr_msg[i] != null && app.bk_scr_msg[i].Length > 0) {
						// The width is measured from bk_a_msg, and lines containing %C7 get 45
						// extra pixels. This is done before drawing because cur_msg_len is set
						// here for _code_drawString.
						app.cur_msg_len = (short)this.get_str_width((string)app.bk_a_msg[i]);
						if (app.bk_scr_msg[i].IndexOf("%C7") >= 0) {
							app.cur_msg_len += (short)45;
						}
						if (this.font_size != 32) {
							line_hosei = this.font_size - 32;
						}
						this._code_drawString(app, app.bk_scr_msg[i], 0, 65535, msg_x, msg_y + i * (line_h + line_hosei), 0, 65533);
					}
				}
				app.scr_voice_req_flg = (short)scr_voice_req_flg;
				app.scr_voice_req_flg_bk = 0;
			}
		}
		int put_cnt = (int)app.scr_msg_put_cnt / 20;
		int put_sum = 0;
		app.scr_keep_msg_idx2 = 1;
		end_cnt = 0;
		line_cnt = 0;
		int line = 0;
		while (line < 3 && line <= (int)app.scr_msg_line) {
			if (line == 0 || put_cnt > put_sum) {
				line_cnt++;
				int len = put_cnt - put_sum;
				// A line drawn in full adds to end_cnt, so end_cnt equals line_cnt only when every
				// line visited so far is complete.
				if (len >= (int)app.scr_msg_cnt[line]) {
					len = (int)app.scr_msg_cnt[line];
					end_cnt++;
				}
				if (line == 0 && (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5)) {
					int shop_idx;
					// shop_idx is column 0 for the inn plate, 1 or 2 for scr_hensu[303] values 0
					// and 1, and 3 otherwise. The row comes from scr_hensu[250].
					if (app.yad_plate_flg != 0) {
						shop_idx = 0;
					}
					else if (app.scr_hensu[303] == 0) {
						shop_idx = 1;
					}
					else if (app.scr_hensu[303] == 1) {
						shop_idx = 2;
					}
					else {
						shop_idx = 3;
					}
					this._code_drawString(app, this.shop_sel_msg_tbl[(int)app.scr_hensu[250], shop_idx], 0, 65535, msg_x, shop_y, 0, 65535);
				}
				app.cur_msg_len = (short)this.get_str_width(app.a_msg[line].ToString());
				if (app.scr_msg[line].IndexOf("%C7") >= 0) {
					app.cur_msg_len += (short)45;
				}
				if (this.font_size != 32 && (int)app.scr_msg_wait != 2) {
					line_hosei = this.font_size - 32;
				}
				this._code_drawString(app, app.scr_msg[line], 0, 65535, msg_x + ay, msg_y + line * (line_h + line_hosei), 0, len);
				put_sum += (int)app.scr_msg_cnt[line];
				put_cnt = (int)app.scr_msg_put_cnt / 20;
				app.scr_keep_msg_idx2 += 1;
			}
			// Once all characters are out, a pending draw_chk above 4 drops to 4. The countdown
			// below then reaches zero after four more frames.
			if ((int)app.scr_msg_put_cnt >= app.scr_msg_cnt_max && ((app.scr_msg_draw_chk >= 0 && app.scr_msg_draw_chk < 900) || end_cnt == line_cnt) && app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 4) {
				app.scr_msg_draw_chk = 4;
			}
			line++;
		}
		// The page-wait marker appears only in choice wait 1 with everything revealed. Its y
		// offset cycles through 0 to 4, changing every four sysTim ticks.
		if (app.scr_msg_wait == 1 && app.scr_hensu[7] == 0 && (app.efe_draw_flg == 0 || ((app.msg_null_flg == 0 && (app.efe_draw_flg & 128) != 0) || ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 2))) && !app.mov_next_flg && (int)app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
			if (app.scr_tbox_msg_flg == 0) {
				this.draw_ptn(app, 204, 894 + this.screen_ofx, 480 + this.screen_ofy + 104 + ax - 12 + (int)app.sysTim / 4 % 5);
			}
			else {
				this.draw_ptn(app, 204, 790, 328 + (int)app.sysTim / 4 % 5);
			}
		}
		this.mes_chr_make_chk(app);
		// When the countdown hits zero, the shown lines are copied to save_now_scr_msg for
		// msg_rireki_set to store, and then both arrays are blanked.
		if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 0) {
			app.scr_msg_draw_chk--;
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
	/// <summary>
	/// Draws every line at scr_msg_x and scr_msg_y with fontHeight spacing, after zeroing the
	/// per-message counters. It passes 65534 as the final argument instead of a character count.
	/// </summary>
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
		int slot_val = -1;
		// The notice is tested before the range check. It fires for any index from 439 whose old
		// value is 0, even if the write below is refused.
		if (idx >= 439 && app.scr_flg[idx] == 0) {
			this.story_notify_req(app, "シナリオ進行", "クエスト情報が更新されました。");
		}
		// Writes are accepted only for indexes 53 to 599 and index 27, unless scr_unprotect_flg is
		// 1.
		if ((idx >= 53 && idx <= 599) || idx == 27 || (int)app.scr_unprotect_flg == 1) {
			int fmem = (int)(app.scr_flg[idx] & 255);
			app.scr_flg[idx] = (sbyte)data;
			switch (idx) {
			case 54:
				this.world_flg_ride_map_set(app, 1, data);
				break;
			case 58:
				this.world_flg_ride_map_set(app, 2, data);
				break;
			case 62:
				// Setting flag 62 to 2 while scr_hensu[299] is 0 or less undoes it at once. It
				// also resets flags 62 and 58, sets flag 37 to 2 and clears ride-map entry 2.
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
			this.scr_flg_set_analytics_achivement_chk(app, idx, fmem);
			// Setting a flag from 400 to 600 to 2 removes quest idx-400 from the six slots at
			// scr_hensu[1251]. Later slots shift down and the last is zeroed, so {3,5,7,0,0,0}
			// with quest 4 becomes {3,7,0,0,0,0}.
			if (idx >= 400 && idx <= 600 && data == 2) {
				int quest_no = idx - 400;
				int i;
				for (i = 0; i < 6; i++) {
					if ((int)app.scr_hensu[1251 + i] == quest_no + 1) {
						break;
					}
				}
				if (i < 6) {
					slot_val = (int)app.scr_hensu[1251 + i];
					app.scr_hensu[1251 + i] = 0;
					while (i < 5) {
						app.scr_hensu[1251 + i] = app.scr_hensu[1251 + i + 1];
						i++;
					}
					app.scr_hensu[1251 + i] = 0;
				}
				for (i = 0; i < this.quest_narabi_tbl[1].Length; i++) {
					if (quest_no == (int)this.quest_narabi_tbl[1][i]) {
						this.Update_Counter(app, 1057, 1);
						break;
					}
				}
				// slot_val stays -1 when no slot matched, and that value is passed on as is.
				if (quest_no < 30) {
					this.quest_housyu_window_req(app, slot_val);
				}
			}
		}
	}
	private void scr_hensu_set_analytics_achivement_chk(gameSystem.GameLib app, int idx, int hmem) {
	}
	private void scr_hensu_set(gameSystem.GameLib app, int idx, int data) {
		// Index 5999 only ever raises not_flip_cnt; a smaller value is ignored.
		if (idx == 5999) {
			if ((int)app.not_flip_cnt < data) {
				app.not_flip_cnt = (short)data;
			}
			return;
		}
		// Index 5817 is stored directly. No branch of the chain below matches it, so nothing else
		// happens.
		if (idx != 5817) {
			if (idx < 1262) {
				// Indexes 120 to 310 record quest idx-119 when data is 1: state 1 if no record
				// existed, otherwise 2. The value itself is stored only if the later range check
				// allows it.
				if (idx >= 120 && idx < 311) {
					int rec = this.quest_record_chk(app, idx - 120 + 1);
					if (data == 1) {
						if (idx < 135) {
							app.scr_flg[399] = 1;
							app.scr_flg[398] = 0;
						}
						else if (app.scr_flg[399] == 0) {
							app.scr_flg[398] = 1;
						}
						if (rec == 0) {
							this.quest_record_set(app, idx - 120 + 1, 1);
						}
						else {
							this.quest_record_set(app, idx - 120 + 1, 2);
						}
					}
				}
			}
			else if (idx == 1262) {
				// 1262 holds the quest number that a following write to 1263 records against, so
				// 1262 must be written first. Writing 997 also resets last_accept_quest_no.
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
		// 3998 and 3996 stage a value that the next write to 3999 or 3997 sends. A staged 0 is
		// sent as 1, and the staged value is cleared after sending.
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
			// Writing 0 to 251 or 252 moves the map to scr_hensu[299] instead of storing the
			// value.
			if (idx == 251 && data == 0 || (idx == 252 && data == 0)) {
				this.set_map_pos(app, (int)app.scr_hensu[299]);
				return;
			}
			// The value 9999 at index 50 stores a stat total instead: member 0's stat divided by
			// 10 plus the stats of members 1 to 5, capped at 30000 so it fits the short.
			if (idx == 50 && data == 9999) {
				int total = 0;
				for (int i = 0; i < 6; i++) {
					if (i == 0) {
						total += this.get_stat(app, 1, 0 + i, 2) / 10;
					}
					else {
						total += this.get_stat(app, 1, 0 + i, 2);
					}
				}
				if (total > 30000) {
					total = 30000;
				}
				app.scr_hensu[idx] = (short)total;
				return;
			}
			int hmem = (int)app.scr_hensu[idx];
			app.scr_hensu[idx] = (short)data;
			this.scr_hensu_set_analytics_achivement_chk(app, idx, hmem);
		}
	}
	private void scr_eve_move_para_set(gameSystem.GameLib app, string menustr, string cp_str, char cod, int pcnt, int idxcnt, int pmax) {
		int para_idx = 0;
		char c = cod;
		// For 'V' the code letter fills slot 0 and pmax grows by one, so parameters start at slot
		// 1. Only slot 1 is then kept, because of para_idx < 2.
		if (c == 'V') {
			app.wk_move_cmd_para[pcnt][idxcnt][para_idx] = (short)cod;
			para_idx++;
			pmax++;
		}
		app.str_num_idx += 1;
		app.str_end_cod = '\0';
		// Nothing in this loop but the str_num_get call can change str_end_cod, so parsing
		// continues until that call reports a closing parenthesis. Values past pmax are read but
		// dropped.
		while (app.str_end_cod != ')') {
			int val = this.str_num_get(app, menustr, (int)app.str_num_idx, ",)", 0);
			if (para_idx < pmax) {
				switch (cod) {
				case 'D':
				case 'F':
				case 'U':
					app.wk_move_fset_para[pcnt][idxcnt][para_idx] = (short)val;
					break;
				case 'E':
					// For effect 17 the fourth value also yields bits 8-15 into slot 5 and bits
					// 16-23 into slot 6. Slot para_idx keeps the low byte. Example: 0x030201 gives 2, 3
					// and 1.
					if (para_idx == 3 && app.wk_move_efe_para[pcnt][0] == 17) {
						app.wk_move_efe_para[pcnt][5] = (sbyte)(val >> 8 & 255);
						app.wk_move_efe_para[pcnt][6] = (sbyte)(val >> 16 & 255);
					}
					else if (app.wk_move_efe_para[pcnt][0] == 12 || (int)app.wk_move_efe_para[pcnt][0] == 11) {
						if (para_idx == 2) {
							app.wk_move_efe_para[pcnt][5] = (sbyte)(val >> 8 & 255);
						}
						else if (para_idx == 3) {
							app.wk_move_efe_para[pcnt][6] = (sbyte)(val >> 8 & 255);
						}
					}
					app.wk_move_efe_para[pcnt][para_idx] = (sbyte)val;
					break;
				case 'H':
					app.wk_move_hset_para[pcnt][idxcnt][para_idx] = (short)val;
					break;
				case 'V':
					if (para_idx < 2) {
						app.wk_move_cmd_para[pcnt][idxcnt][para_idx] = (short)val;
					}
					break;
				}
			}
			para_idx++;
		}
		app.str_end_cod = cp_str[(int)app.str_num_idx];
		app.str_num_idx += 1;
		// para_idx now counts every parameter read, so the 'D'/'U' end marker lands just after the last
		// one.
		switch (cod) {
		case 'D':
			app.wk_move_fset_para[pcnt][idxcnt][para_idx] = 0;
			break;
		case 'U':
			app.wk_move_fset_para[pcnt][idxcnt][para_idx] = 1;
			break;
		}
	}
	/// <summary>
	/// hensu_min_max_chk_tbl holds triples of index, minimum and maximum. The first triple matching
	/// hikisu clamps hiki, and an unmatched index is returned unchanged. For example, triple (5, 0,
	/// 99) turns 120 into 99.
	/// </summary>
	private int hensu_min_max_chk(int hikisu, int hiki) {
		int cnt = this.hensu_min_max_chk_tbl.Length / 3;
		for (int i = 0; i < cnt; i++) {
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
		StringBuilder plain_msg = new StringBuilder();
		StringBuilder cod_msg = new StringBuilder();
		int now_col = (int)this.shared_data.now_col;
		int huti_col = (int)app.huti_col;
		// Colour numbers above 9 are capped at 9, which keeps the value inside the four bits it
		// gets at shift 8.
		if (col_num > 9) {
			col_num = 9;
		}
		// del_com_str splits the text into a plain copy, used to measure the width, and a code
		// copy, which is the text that gets drawn.
		this.del_com_str(app, plain_msg, cod_msg, base_str);
		app.cur_msg_len = (short)this.get_str_width(plain_msg.ToString());
		if (base_str.IndexOf("%C7") >= 0) {
			app.cur_msg_len += (short)45;
		}
		// cen_flg 2 centres by moving x left by half the measured width, and then clears the flag
		// so only bit 0 of the other modes is packed.
		if (cen_flg == 2) {
			x -= (int)app.cur_msg_len / 2;
			cen_flg = 0;
		}
		// The style word packs bold at bit 12, colour at bit 8 and centring at bit 0. For example,
		// bold 1, colour 3 and centring 1 give 0x1301. The colour and outline colour saved on
		// entry are restored afterwards.
		int result = this._code_drawString(app, cod_msg.ToString(), 0, 65535, x, y, (bold_num << 12) | (col_num << 8) | (cen_flg & 1), 65535);
		this.__setColor(app, now_col);
		this.setHutiColor(app, huti_col);
		return result;
	}
}
