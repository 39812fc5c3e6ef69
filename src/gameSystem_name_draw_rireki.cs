/*
 * Draws and drives the name-entry screen and the message history (backlog) screen. name_input_draw
 * renders either a paged character grid or an alternate option layout, then the name slots with a
 * blinking cursor and any prompt chosen by selGrp; get_input_info and get_char_to_idx map
 * characters to indexes in name_str_tbl and the button tables. msg_rireki_set moves the current
 * message lines into a 50-entry history that msg_rireki_init clears. rireki_init positions the
 * view at the newest lines, and rireki_draw draws up to 18 lines per frame and updates scrolling
 * from drag, flick momentum, the analog bar or keys. Scroll position is itemIdxSta (committed
 * pixels) plus itemIdx (in-progress drag delta), at 32 pixels per line.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class gameSystem {
	/// <summary>
	/// Draws one frame of the name entry screen, reading selection state from app and registering
	/// touch areas through sys_key_req only while selGrp is 1.
	/// </summary>
	private void name_input_draw(gameSystem.GameLib app, int input_mode)
	{
		// A nonzero input_mode allows 18 name slots instead of 10; name_max only sets how many
		// slots are drawn and how they are centred.
		int name_max = 10;
		if (input_mode != 0)
		{
			name_max = 18;
		}
		this.draw_menu_back(app);
		// selGrp 0 shows party-member selection instead of the keyboard; 1 is live key entry, 2
		// and 3 are prompts and 4 is the limit popup, all drawn over the keyboard.
		if (app.selGrp == 0)
		{
			this.party_stat_draw(app, -1, -1, 0, 0, 0, 1);
			this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[30], this.menu_sel_ans_str_tbl[30], app.player_max, app.show_chr, 14, 0);
		}
		else
		{
			// Set while the keyboard registers its touch areas and cleared again once the name
			// slots are drawn.
			app.sys_key_req_hosei_flg = 1;
			this.setFont(0, 48);
			int side_x = 24;
			int grid_x = 240;
			// selOptSta 0 draws the main 5x5 keyboard; any other value draws the alternate layout
			// over a dimmed copy of the side columns.
			if (app.selOptSta == 0)
			{
				this.window_draw(app, 6, 8, 948, 74, 4, 1, 100);
				int btn_idx = app.itemIdxSta;
				// A 5x5 grid. Columns 0 and 4 are side buttons and columns 1..3 are characters.
				// Key ids are 14 + row*5 + column, and btn_idx advances only on character cells, so
				// one page shows 15 characters from itemIdxSta.
				for (int i = 0; i < 5; i++)
				{
					for (int j = 0; j < 5; j++)
					{
						int win_mode = 16;
						int win_col = 0;
						int lock_flg = 0;
						// A cell is highlighted only when the cursor matches, no prompt is open
						// (selGrp below 2) and sys_save[31] is nonzero; itemIdx counts all 25
						// cells, side columns included.
						if (app.itemIdx == i * 5 + j && app.selGrp < 2 && app.sys_save[31] != 0)
						{
							win_mode |= 16384;
							win_col = 4;
						}
						if (j == 0 || j == 4)
						{
							if (j == 0)
							{
								if (i < this.name_input_str_tbl.Length)
								{
									if (lock_flg == 0)
									{
										this.window_draw(app, side_x, 94 + i * 110, 167, 86, win_mode, win_col, 100);
									}
									else
									{
										this.window_draw(app, side_x, 94 + i * 110, 167, 86, 16, 4, 100);
									}
									if (app.selGrp == 1)
									{
										this.sys_key_req(14 + i * 5 + j, side_x, 94 + i * 110, 167, 86, 1, 2);
									}
									this.__setColor(app, 16777215);
									if ((win_mode & 16384) != 0)
									{
										this.__setColor(app, 16776960);
									}
									// The "ret" entry is shown with a fixed label instead of its
									// table text.
									if (this.name_input_str_tbl[i] == "ret")
									{
										this.drawString_sub(app, "削除", side_x + 83, 114 + i * 110, 9);
									}
									else
									{
										this.drawString_sub(app, this.name_input_str_tbl[i], side_x + 83, 114 + i * 110, 9);
									}
								}
							}
							else if (i < this.name_input_str2_tbl.Length && (gameSystem.japan || i == 3))
							{
								// Reached only for rows present in name_input_str2_tbl, and
								// outside Japanese mode only for row 3.
								if (lock_flg == 0)
								{
									this.window_draw(app, side_x + 745, 94 + i * 110, 167, 86, win_mode, win_col, 100);
								}
								else
								{
									this.window_draw(app, side_x + 745, 94 + i * 110, 167, 86, 16, 4, 100);
								}
								if (app.selGrp == 1)
								{
									this.sys_key_req(14 + i * 5 + j, side_x + 745, 94 + i * 110, 167, 86, 1, 2);
								}
								this.__setColor(app, 16777215);
								if ((win_mode & 16384) != 0)
								{
									this.__setColor(app, 16776960);
								}
								// Row 3 of the right column is drawn in a dimmed colour while
								// name_input_end_chk is 0.
								if (i == 3 && app.name_input_end_chk == 0)
								{
									this.__setColor(app, 9737364);
								}
								this.drawString_sub(app, this.name_input_str2_tbl[i], side_x + 745 + 83, 114 + i * 110, 9);
							}
						}
						else
						{
							if (lock_flg == 0)
							{
								this.window_draw(app, grid_x + (j - 1) * 162, 94 + i * 110, 155, 86, win_mode, win_col, 100);
							}
							else
							{
								this.window_draw(app, grid_x + (j - 1) * 162, 94 + i * 110, 155, 86, 16, 4, 100);
							}
							if (app.selGrp == 1)
							{
								this.sys_key_req(14 + i * 5 + j, grid_x + (j - 1) * 162, 94 + i * 110, 155, 86, 1, 2);
							}
							// Mode 5 is drawn from table 3 on this page; selOptSta is already 0
							// here, so the second test always holds.
							int mode = (int)app.name_input_mode;
							if (app.name_input_mode == 5 && app.selOptSta == 0)
							{
								mode = 3;
							}
							// Cells past the end of the table are drawn as empty windows, but
							// btn_idx still advances so later cells keep their positions.
							if (btn_idx < this.name_input_btn_str_tbl[mode].Length)
							{
								this.__setColor(app, 16777215);
								if ((win_mode & 16384) != 0)
								{
									this.__setColor(app, 16776960);
								}
								this.drawString_sub(app, this.name_input_btn_str_tbl[mode][btn_idx], grid_x + 77 + (j - 1) * 162, 114 + i * 110, 9);
							}
							btn_idx++;
						}
					}
				}
			}
			else
			{
				// Redraws rows 0-2 of the left column and row 0 of the right column unhighlighted
				// as a backdrop.
				for (int k = 0; k < 5; k++)
				{
					for (int l = 0; l < 2; l++)
					{
						if (l == 0 && k < 3)
						{
							this.window_draw(app, side_x, 94 + k * 110, 167, 86, 16, 0, 100);
							if (k < this.name_input_str_tbl.Length)
							{
								this.__setColor(app, 16777215);
								if (this.name_input_str_tbl[k] == "ret")
								{
									this.drawString_sub(app, "削除", side_x + 30, 104 + k * 110, 8);
								}
								else
								{
									this.drawString_sub(app, this.name_input_str_tbl[k], side_x + 83, 114 + k * 110, 1);
								}
							}
						}
						else if (k == 0)
						{
							this.window_draw(app, side_x + 745, 94 + k * 110, 167, 86, 16, 0, 100);
							if (k < this.name_input_str2_tbl.Length)
							{
								this.__setColor(app, 16777215);
								this.drawString_sub(app, this.name_input_str2_tbl[k], side_x + 745 + 83, 114 + k * 110, 1);
							}
						}
					}
				}
				// Darkens the whole screen over that backdrop before the option buttons are drawn
				// on top.
				this.fillRectRGB(-this.screen_ofx, 0, this.screen_width, this.screen_height, -1728053248, 0, 1);
				this.window_draw(app, 6, 8, 948, 74, 4, 1, 100);
				// Four option buttons: m 0-2 sit in rows 1-3 of the right column and m 3 in row 3
				// of the left column, with key ids 14-17.
				for (int m = 0; m < 4; m++)
				{
					int win_mode = 16;
					int win_col = 0;
					int lock_flg = 0;
					// These options highlight by selUse only while genFlg is nonzero, and the grid
					// below highlights only when genFlg is 0, so genFlg decides which group has
					// focus.
					if (app.selUse == m && app.genFlg != 0 && app.sys_save[31] != 0)
					{
						win_col = 4;
						win_mode |= 16384;
					}
					int row;
					int x;
					if (m < 3)
					{
						row = m + 1;
						x = side_x + 745;
					}
					else
					{
						row = 3;
						x = side_x;
					}
					if (lock_flg == 0)
					{
						this.window_draw(app, x, 94 + row * 110, 167, 86, win_mode, win_col, 100);
					}
					else
					{
						this.window_draw(app, x, 94 + row * 110, 167, 86, 16, 4, 100);
					}
					this.__setColor(app, 16777215);
					if ((win_mode & 16384) != 0)
					{
						this.__setColor(app, 16776960);
					}
					this.drawString_sub(app, this.name_input_str3_tbl[m], x + 83, 114 + row * 110, 9);
					if (app.selGrp == 1)
					{
						this.sys_key_req(14 + m, x, 94 + row * 110, 167, 86, 1, 2);
					}
				}
				// A 5x3 grid with key ids from 18, clear of the option ids; labels come from table
				// name_input_mode + selOpt starting at entry selSys. Example: mode 1, selOpt 2,
				// selSys 6 gives table 3 with entry 6 in the first cell.
				int btn_idx = (int)app.selSys;
				for (int n = 0; n < 5; n++)
				{
					for (int col = 0; col < 3; col++)
					{
						int win_mode = 16;
						int win_col = 0;
						int lock_flg = 0;
						if (app.itemIdx == n * 3 + col && app.selGrp < 2 && app.genFlg == 0 && app.sys_save[31] != 0)
						{
							win_mode |= 16384;
							win_col = 4;
						}
						if (lock_flg == 0)
						{
							this.window_draw(app, grid_x + col * 162, 94 + n * 110, 155, 86, win_mode, win_col, 100);
						}
						else
						{
							this.window_draw(app, grid_x + col * 162, 94 + n * 110, 155, 86, 16, 4, 100);
						}
						if (app.selGrp == 1)
						{
							this.sys_key_req(18 + n * 3 + col, grid_x + col * 162, 94 + n * 110, 155, 86, 1, 2);
						}
						if (btn_idx < this.name_input_btn_str_tbl[(int)app.name_input_mode + (int)app.selOpt].Length)
						{
							this.__setColor(app, 16777215);
							if ((win_mode & 16384) != 0)
							{
								this.__setColor(app, 16776960);
							}
							this.drawString_sub(app, this.name_input_btn_str_tbl[(int)app.name_input_mode + (int)app.selOpt][btn_idx], grid_x + 77 + col * 162, 114 + n * 110, 9);
						}
						btn_idx++;
					}
				}
			}
			this.setFont(0, 24);
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			this.drawString_sub(app, "名前を決めてください", 480, 16, 9);
			// Centres the slots at 480 minus name_max*6: 10 slots start at 420, 18 at 372; each
			// filled slot then advances by its glyph's measured width.
			int name_x = 480 - 24 * name_max / 4;
			for (int slot = 0; slot < name_max; slot++)
			{
				this.__setColor(app, 16777215);
				// The cursor block shows when sysTim/10 is even, so it toggles every 10 ticks; the
				// character on it is then drawn in colour 0.
				if ((int)app.name_input_idx == slot && (ulong)(app.sysTim / 10) % 2uL == 0uL)
				{
					this.drawString_sub(app, "■", name_x, 46, 8);
					this.__setColor(app, 0);
				}
				// -1 marks an empty slot, which takes no width.
				if (app.input_name[slot] != -1)
				{
					string text = this.name_str_tbl[(int)app.input_name[slot]].ToString();
					this.drawString_sub(app, text, name_x, 46, 8);
					// Indexes of 67 or more occupy two slots, so slot skips one extra entry; 18
					// slots hold 9 such characters.
					if ((int)app.input_name[slot] >= 67)
					{
						slot++;
					}
					name_x += this.get_str_width(text);
				}
			}
			app.sys_key_req_hosei_flg = 0;
			app.name_input_on_flg = 0;
			// selGrp 4 shows the limit message with an animated pattern and a full-screen key 14
			// to dismiss it; 2 and 3 show two-choice prompts from tables 31 and 32 with selAsk as
			// the current choice.
			if (app.selGrp == 4)
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 5, 100);
				this.__setColor(app, 16777215);
				this.drawString_sub(app, "これ以上入力できません！", 480, 307, 9);
				this.draw_ptn(app, 204, 860, (int)(355U + app.sysTim / 4 % 5U));
				this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			else if (app.selGrp >= 2)
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				if (app.selGrp == 2)
				{
					this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[31], this.menu_sel_ans_str_tbl[31], 2, (int)app.selAsk, 14, 0);
				}
				else
				{
					this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[32], this.menu_sel_ans_str_tbl[32], 2, (int)app.selAsk, 14, 0);
				}
			}
		}
	}
	/// <summary>
	/// Groups end below 26, 52, 67, 148 and 277, with 9999 catching the rest, but 229-252 count as
	/// group 0 and 253-276 as group 1. Example: 100 gives group 3, 240 gives group 0. btn_pos is
	/// the first list in name_input_btn_tbl[group] holding the index, or -1 when none matches or
	/// for groups 2 and 5, which are not searched.
	/// </summary>
	private int get_input_info(gameSystem.GameLib app, int moji_idx, out int btn_pos)
	{
		int result = 0;
		int[] grp_max = new int[]
		{
			26,
			52,
			67,
			148,
			277,
			9999
		};
		int cnt = grp_max.Length;
		int lp;
		for (lp = 0; lp < cnt; lp++)
		{
			if (((lp == 0 && moji_idx >= 229 && moji_idx < 253) || (lp == 1 && moji_idx >= 253 && moji_idx < 277) || moji_idx < grp_max[lp]))
			{
				break;
			}
		}
		result = lp;
		btn_pos = -1;
		if (result != 2 && result != 5)
		{
			cnt = (int)this.name_input_btn_tbl[result].Length;
			lp = 0;
			while (lp < cnt)
			{
				int len = (int)this.name_input_btn_tbl[result][lp].Length;
				for (int i = 0; i < len; i++)
				{
					if ((int)this.name_input_btn_tbl[result][lp][i] == moji_idx)
					{
						btn_pos = lp;
						// Setting lp to cnt with the break leaves both loops at the first match.
						lp = cnt;
						break;
					}
				}
				lp++;
			}
		}
		return result;
	}
	/// <summary>
	/// Returns -1 when the character is not in name_str_tbl.
	/// </summary>
	private int get_char_to_idx(char moji)
	{
		return this.name_str_tbl.IndexOf(moji);
	}
	/// <summary>
	/// Clears all 50 history entries; -1 in scr_keep_name_idx marks a line that is not a speaker
	/// name.
	/// </summary>
	private void msg_rireki_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < 50; i++)
		{
			app.scr_keep_msg[i] = string.Empty;
			app.scr_keep_name_idx[i] = -1;
		}
		app.keep_scr_name = string.Empty;
		app.scr_keep_msg_idx = 0;
	}
	private void msg_rireki_set(gameSystem.GameLib app)
	{
		for (int i = 0; i < 4; i++)
		{
			if (app.save_now_scr_msg[i] != string.Empty && app.save_now_scr_msg[i] != " ")
			{
				if (app.scr_keep_msg_idx == 50)
				{
					for (int j = 1; j < 50; j++)
					{
						app.scr_keep_msg[j - 1] = app.scr_keep_msg[j];
						app.scr_keep_name_idx[j - 1] = app.scr_keep_name_idx[j];
					}
					app.scr_keep_msg_idx -= 1;
				}
				app.scr_keep_msg[(int)app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
				app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = -1;
				if (i == 0)
				{
					app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = 1;
					app.keep_scr_name = app.save_now_scr_msg[i];
				}
				app.save_now_scr_msg[i] = string.Empty;
				app.scr_keep_msg_idx += 1;
			}
			app.now_scr_msg[i] = string.Empty;
			app.key_zero_cnt_time = 0;
		}
	}
	private void rireki_init(gameSystem.GameLib app)
	{
		app.itemIdx = 0;
		// Starts with the last 17 lines in view: (count-17)*32 pixels, clamped to 0 below 17
		// lines; 30 lines start at 416.
		app.itemIdxSta = (int)((app.scr_keep_msg_idx - 17) * 32);
		if (app.itemIdxSta < 0)
		{
			app.itemIdxSta = 0;
		}
		app.sftKeyChg2 = 0;
		app.sftKeyChg = 0;
		app.rireki_disp_flg = 1;
		app.genCnt = 0;
		// genFlg 10 starts a 10-frame fade in rireki_draw; lines are neither drawn nor scrolled
		// until it reaches 0.
		app.genFlg = 10;
		app.menu_title = "履歴";
	}
	private void rireki_draw(gameSystem.GameLib app)
	{
		int bar_y = 92;
		int bar_ht = 382;
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = (app.scr_msg_draw_cnt = 0);
		// Every frame clears the lowest bit and sets the 32 bit of the shared window flags.
		this.shared_data.sys_window_flg &= -2;
		this.shared_data.sys_window_flg |= 32;
		if (app.genFlg > 0)
		{
			app.genFlg -= 1;
			// The gradient values grow by 8 per frame from 8 to 80, matching the fixed 80 used
			// after the fade; at 0 the double-touch state is reset.
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, (int)((10 - app.genFlg) * 8), (int)((10 - app.genFlg) * 8), 0);
			if (app.genFlg == 0)
			{
				this.double_touch_init(false);
			}
		}
		else
		{
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 80, 80, 0);
			// Splits the pixel offset into the first line and a remainder; a remainder adds an
			// 18th line. Example: 100 pixels gives top_line 3, ofs 4, lines drawn from y 24.
			int top_line = (int)((app.itemIdxSta + app.itemIdx) / 32);
			int ofs = (int)((app.itemIdxSta + app.itemIdx) % 32);
			int line_cnt = 17;
			if (ofs != 0)
			{
				line_cnt++;
			}
			this.setClipPush();
			this.setClip(120, 28, 800, 552);
			int i = 0;
			while (i < line_cnt)
			{
				if ((int)((short)i) >= app.scr_keep_msg_idx)
				{
					break;
				}
				this.__setColor(app, 16777215);
				if (app.scr_keep_name_idx[(int)((ushort)((short)i + top_line))] != -1)
				{
					this.__setColor(app, 16776960);
				}
				this._drawString(app.scr_keep_msg[(int)((ushort)((short)i + top_line))], 124, 28 + i * 32 - ofs);
				i++;
			}
			this.setClipPop();
			// The bar and drag area exist only from 17 lines up; the scroll range is count*32
			// minus the 544 visible pixels.
			if (app.scr_keep_msg_idx >= 17)
			{
				this.draw_item_bar_analog(app, 892, bar_y, bar_ht, (int)app.scr_keep_msg_idx * 32, 544, app.itemIdxSta + app.itemIdx);
				this.drag_area_set(0, 0 - this.screen_ofx, 0 - this.screen_ofy, 860 + this.screen_ofx, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			}
			app.sftKeyChg = 3;
			// This button closes the history with a sound; when Scr_lock_chk holds, sftKeyChg2
			// becomes 41 and sftKeyChg 0.
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				app.rireki_disp_flg = 0;
				if (this.Scr_lock_chk(app))
				{
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 41;
				}
			}
			else
			{
				int move_ofs_y;
				// drag_ctrl overwrites top_line, ofs, line_cnt and i; only ofs, negated into
				// itemIdx, and the returned state are used.
				int drag_stat = this.drag_ctrl(0, out top_line, out ofs, out line_cnt, out i, out move_ofs_y, true, 7, 6);
				if (ofs != 0 || app.genCnt != 0)
				{
					// genCnt is flick momentum in 1/65535-pixel units: each frame moves itemIdxSta
					// opposite its sign, then decays to 85% and stops within 5 pixels. Example:
					// -30*65535 moves 30, then 25. A new touch cancels it.
					if (app.genCnt != 0)
					{
						if (this.drag_start_y[0] != -1)
						{
							app.genCnt = 0;
						}
						else
						{
							app.itemIdxSta += (int)(app.genCnt * -1) / 65535;
							app.genCnt = app.genCnt * 85 / 100;
							if (app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5)
							{
								app.genCnt = 0;
							}
						}
						// Reaching either end clamps there, stops momentum and resets the drag
						// start.
						if (app.itemIdxSta + app.itemIdx < 0)
						{
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.genCnt = 0;
							this.drag_ctrl_start_pos_set(0, 0, 0);
						}
						else if (app.itemIdxSta + app.itemIdx + 544 > (int)app.scr_keep_msg_idx * 32)
						{
							app.itemIdxSta = (int)app.scr_keep_msg_idx * 32 - 544;
							app.itemIdx = 0;
							app.genCnt = 0;
							this.drag_ctrl_start_pos_set(0, 0, 0);
						}
					}
					else
					{
						ofs *= -1;
						app.itemIdx = (short)ofs;
						// State 0 commits the drag into itemIdxSta and clamps; 1 clamps while
						// dragging; 6-9 and 14-17 start momentum of 20, 30, 40 or 50 pixels per
						// frame, downward and upward.
						if (drag_stat == 0)
						{
							app.itemIdxSta += (int)app.itemIdx;
							app.itemIdx = 0;
							if (app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
							else if (app.itemIdxSta + 544 > (int)app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = (int)app.scr_keep_msg_idx * 32 - 544;
							}
						}
						else if (drag_stat == 1)
						{
							if (app.itemIdxSta + app.itemIdx < 0)
							{
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								this.drag_ctrl_start_pos_set(0, 0, 0);
							}
							else if (app.itemIdxSta + app.itemIdx + 544 > (int)app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = (int)app.scr_keep_msg_idx * 32 - 544;
								app.itemIdx = 0;
								this.drag_ctrl_start_pos_set(0, 0, 0);
							}
						}
						else if (drag_stat >= 6 && drag_stat <= 9)
						{
							app.genCnt = -(20 + (drag_stat - 6) * 10) * 65535;
							app.itemIdxSta += (int)app.itemIdx;
							app.itemIdx = 0;
						}
						else if (drag_stat >= 14 && drag_stat <= 17)
						{
							app.genCnt = (20 + (drag_stat - 14) * 10) * 65535;
							app.itemIdxSta += (int)app.itemIdx;
							app.itemIdx = 0;
						}
					}
				}
				else if ((app.joy & 4503599627370496L) != 0L)
				{
					// The bar position becomes a 0-65535 fraction of its 317-pixel track scaled
					// onto (count-17)*32; halfway with 30 lines gives about 207.
					ofs = this.get_analog_item_bar_cur_pos(app, bar_y + 32, bar_ht - 65, 0, 2);
					int per = ofs * 65535 / (bar_ht - 65);
					app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32 * per / 65535;
					if (app.itemIdxSta < 0)
					{
						app.itemIdxSta = 0;
					}
				}
				else if (app.scr_keep_msg_idx > 17)
				{
					// Keys move one line and wrap: up at the top jumps to the bottom, down at the
					// bottom to the top; active only above 17 lines.
					if ((app.joyCnt & 1L) != 0L)
					{
						if (app.itemIdxSta > 0)
						{
							app.itemIdxSta -= 32;
							if (app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
						}
						else
						{
							app.itemIdxSta = (int)((app.scr_keep_msg_idx - 17) * 32);
							if (app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
						}
						app.itemIdx = 0;
					}
					else if ((app.joyCnt & 8L) != 0L)
					{
						if (app.itemIdxSta + 544 == (int)app.scr_keep_msg_idx * 32)
						{
							app.itemIdxSta = 0;
						}
						else
						{
							app.itemIdxSta += 32;
							if (app.itemIdxSta + 544 > (int)app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = (int)app.scr_keep_msg_idx * 32 - 544;
							}
						}
						app.itemIdx = 0;
					}
				}
			}
		}
		// The frame is drawn in every state, fade included.
		this.cock_waku_draw(app, 0);
	}
	/// <summary>
	/// Passes a fixed count of 4 with sel to sel_ctrl_init.
	/// </summary>
	private void kakin_sel_ctrl_init(gameSystem.GameLib app, int sel)
	{
		int num = 4;
		this.sel_ctrl_init(app, 0, sel, num);
	}
}
