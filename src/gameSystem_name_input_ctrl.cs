public partial class gameSystem
{
	/// <summary>
	/// Clears the touch-move target: both target coordinates, the display position and the talk id
	/// go to -1, and the stored key and ply_next_move_not_cnt go to 0. touch_pos_chg_key2 calls it
	/// when other input cancels a target.
	/// </summary>
	private void ply_next_pos_init2(gameSystem.GameLib app)
	{
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0L;
		app.ply_next_move_not_cnt = 0;
	}

	/// <summary>
	/// Builds the same direction bits that touch_pos_chg_key2 derives, comparing the target with
	/// the plyIdx character's position, but leaves the target unchanged. An axis adds a bit only
	/// when it is at least one speed step away: with spd 4 and target x 100, x 97 adds nothing, x
	/// 96 adds 64 and x 104 adds 128. A negative target on an axis adds nothing.
	/// </summary>
	private int ply_next_pos_key_get2(gameSystem.GameLib app)
	{
		int key = 0;
		int spd = (int)app.gchr_spd[app.plyIdx];
		if (app.ply_next_pos_x >= 0)
		{
			int diff = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
			if (diff <= -spd)
			{
				key |= 128;
			}
			else if (diff >= spd)
			{
				key |= 64;
			}
		}
		if (app.ply_next_pos_y >= 0)
		{
			int diff = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
			if (diff <= -spd)
			{
				key |= 1;
			}
			else if (diff >= spd)
			{
				key |= 8;
			}
		}
		return key;
	}

	/// <summary>
	/// Turns a touch into a target cell, then into direction bits in mjoy while mjoy carries no
	/// other input. The target holds until each axis is within spd of it, and a nonzero mjoy on
	/// entry cancels it. ply_next_pos_key is reset to 0 first and refilled from mjoy only while a
	/// target remains.
	/// </summary>
	private void touch_pos_chg_key2(gameSystem.GameLib app, ref int mjoy, int spd)
	{
		int hitId = -1;
		app.ply_next_pos_key = 0L;
		// After a flick ends with no live touch, the last touch position is reused so the release
		// point still sets a target.
		if (this.flick_end_flg != 0 && this.touch_pos_x[0] == -1 && this.last_touch_pos_x[0] != -1)
		{
			this.touch_pos_x[0] = this.last_touch_pos_x[0];
			this.touch_pos_y[0] = this.last_touch_pos_y[0];
		}
		// A touch sets a target only when no flick has started.
		if (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1)
		{
			// Snaps the touch to the 60-unit grid in scrolled map coordinates: touch x 130 with
			// scr_x 50 gives 180, which is map cell 3.
			int posX = (this.touch_pos_x[0] + app.scr_x) / 60 * 60;
			int posY = (this.touch_pos_y[0] + app.scr_y) / 60 * 60;
			int mapHit = this.map_hit_get(app, app.plyIdx, posX / 60, posY / 60, 0);
			// hitId becomes chr_hit_chk's index for a character, 9999 when the cell's map value is
			// at least atrWlk[1], or 1000 plus the index from gctrl_worp_idx_search; otherwise it
			// stays -1. With scr_flg[37] nonzero, only the 9999 case is checked.
			if ((int)app.scr_flg[37] == 0)
			{
				hitId = this.chr_hit_chk(app, app.plyIdx, (short)posX, (short)posY, 0);
				if (hitId < 0)
				{
					if (mapHit >= (int)app.atrWlk[1])
					{
						hitId = 9999;
					}
					else
					{
						int worpIdx = this.gctrl_worp_idx_search(app, app.plyIdx, (short)posX, (short)posY);
						if (worpIdx >= 0)
						{
							hitId = 1000 + worpIdx;
						}
					}
				}
				else if ((int)app.scr_hensu[299] <= 0 && hitId == 1)
				{
					// Reached on a hit on character 1 while scr_hensu[299] is not positive: the
					// character hit is dropped and only the map check decides.
					if (mapHit >= (int)app.atrWlk[1])
					{
						hitId = 9999;
					}
					else
					{
						hitId = -1;
					}
				}
			}
			else if (mapHit >= (int)app.atrWlk[1])
			{
				hitId = 9999;
			}
			// While ply_next_pos_wait is nonzero, the touch is consumed without setting a target.
			if (app.ply_next_pos_wait == 0)
			{
				this.ply_next_pos_set(app, posX, posY, hitId);
			}
			else
			{
				this.touch_pos_x[0] = -1;
				this.touch_pos_y[0] = -1;
			}
		}
		// Works like ply_next_pos_key_get2, except that an axis within spd of its target is
		// cleared so it stops steering.
		if (mjoy == 0)
		{
			if (app.ply_next_pos_x >= 0)
			{
				int diff = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
				if (diff <= -spd)
				{
					mjoy |= 128;
				}
				else if (diff >= spd)
				{
					mjoy |= 64;
				}
				else
				{
					app.ply_next_pos_x = -1;
				}
			}
			if (app.ply_next_pos_y >= 0)
			{
				int diff = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
				if (diff <= -spd)
				{
					mjoy |= 1;
				}
				else if (diff >= spd)
				{
					mjoy |= 8;
				}
				else
				{
					app.ply_next_pos_y = -1;
				}
			}
		}
		else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
		{
			// Any other input in mjoy cancels the touch target.
			this.ply_next_pos_init2(app);
		}
		// Once both axes are reached, the display position and talk id are dropped too; otherwise
		// the bits are kept in ply_next_pos_key.
		if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}
		else
		{
			app.ply_next_pos_key = (long)mjoy;
		}
	}

	/// <summary>
	/// Prepares the name screen state. With chr -1 it starts at character choice (selGrp 0).
	/// Otherwise it goes straight to the entry grid (selGrp 1) with the name of chr's slot loaded,
	/// as name_input_ctrl does when a character is chosen.
	/// </summary>
	private void name_input_init(gameSystem.GameLib app, int chr)
	{
		app.selGrp = 0;
		app.selEqu = 0;
		app.show_chr = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.selUse = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.name_input_on_flg = 0;
		app.name_input_cnt = 0;
		this.shared_data.key_spr_not_draw = 1;
		// player_max, taken from player_num_get, sizes sel_ctrl_init and gates sel_ctrl in group
		// 0.
		app.player_max = (sbyte)this.player_num_get(app);
		this.sel_ctrl_init(app, 1, (int)app.selEqu, (int)app.player_max);
		app.sftKeyChg = 3;
		app.name_input_end_chk = 0;
		app.input_chr_no = (short)chr;
		if (app.input_chr_no != -1)
		{
			app.show_chr = (sbyte)this.btl_narabi_idx_get(app, chr);
			app.selGrp = 1;
			app.name_input_idx = 0;
			// Each name slot holds 10 codes, each made of two scr_flg bytes with the low byte
			// first, starting at 1352 plus 20 per slot: slot 2 starts at 1392, and code 3 reads
			// 1398 and 1399. Bytes 255 and 255 become -1, the empty mark, after the short cast.
			for (int i = 0; i < 10; i++)
			{
				int flgIdx = 1352 + (int)app.scr_hensu[269 + (int)app.show_chr] * 10 * 2;
				app.input_name[i] = (short)(((int)app.scr_flg[flgIdx + i * 2] & 255) | (((int)app.scr_flg[flgIdx + i * 2 + 1] & 255) << 8));
				// name_input_idx counts the filled slots plus each slot that follows a code of 67
				// or more, since such a code takes two slots.
				if ((i > 0 && (int)app.input_name[i - 1] >= 67) || (int)app.input_name[i] != -1)
				{
					app.name_input_idx++;
				}
			}
			// The starting keyboard mode is 3 when gameSystem.japan is set, else 0.
			if (gameSystem.japan)
			{
				app.name_input_mode = 3;
			}
			else
			{
				app.name_input_mode = 0;
			}
			app.name_input_end_chk = 1;
		}
	}

	/// <summary>
	/// Runs one step of the name screen, driven by app.selGrp: 0 picks a character, 1 is the entry
	/// grid, 4 waits after a refused entry, and every other value is a two-way question held in
	/// selAsk. input_mode 0 allows 10 slots and goes through a question to leave; any other
	/// input_mode allows 18, and trigger 256 sets bcombo_name_end.
	/// </summary>
	private void name_input_ctrl(gameSystem.GameLib app, int input_mode)
	{
		int keyIdx;
		bool touched = false;
		int nameMax = 10;
		if (input_mode == 0)
		{
			app.cptDrw |= 65536;
		}
		else
		{
			nameMax = 18;
		}
		if (app.selGrp == 0)
		{
			// Direct key hits count only while no bit of mask 1225 is held. Hitting the entry
			// already selected, or any entry in touch mode, sets touched, which is handled like
			// the 1024 trigger.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 507904L) != 0L)
			{
				keyIdx = this.get_sc_key_idx(app.joyTrg & 507904L);
				if (keyIdx != (int)app.show_chr)
				{
					app.show_chr = (sbyte)keyIdx;
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 22, 1);
					}
					else
					{
						touched = true;
					}
				}
				else
				{
					touched = true;
				}
			}
			// Trigger 256 leaves the screen: scr_hensu[276] is set to 1 and the key sprites are
			// drawn again.
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
				this.shared_data.key_spr_not_draw = 0;
			}
			else if ((app.joyTrg & 1024L) != 0L || touched)
			{
				// Choosing a character loads its stored name exactly as name_input_init does and
				// opens the grid.
				this.snd_req_sub(app, 23, 1);
				app.selGrp = 1;
				app.selEqu = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.name_input_idx = 0;
				for (int i = 0; i < 10; i++)
				{
					int flgIdx = 1352 + (int)app.scr_hensu[269 + (int)app.show_chr] * 10 * 2;
					app.input_name[i] = (short)(((int)app.scr_flg[flgIdx + i * 2] & 255) | (((int)app.scr_flg[flgIdx + i * 2 + 1] & 255) << 8));
					if ((i > 0 && (int)app.input_name[i - 1] >= 67) || (int)app.input_name[i] != -1)
					{
						app.name_input_idx++;
					}
				}
				if (gameSystem.japan)
				{
					app.name_input_mode = 3;
				}
				else
				{
					app.name_input_mode = 0;
				}
				app.name_input_end_chk = 1;
			}
			else if ((int)app.player_max > 1)
			{
				app.show_chr = (sbyte)this.sel_ctrl(app);
			}
		}
		else if (app.selGrp == 1)
		{
			// In the grid, itemIdx is a cell in a 5 by 5 layout (row times 5 plus column); direct
			// hits set it only while the sub-page is closed.
			if ((app.joyCnt & 1225L) == 0L && (int)app.selOptSta == 0 && (app.joyTrg & 549755797504L) != 0L)
			{
				keyIdx = this.get_sc_key_idx(app.joyTrg & 549755797504L);
				if (keyIdx != (int)app.itemIdx)
				{
					app.itemIdx = (sbyte)keyIdx;
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 22, 1);
					}
					else
					{
						touched = true;
					}
				}
				else
				{
					touched = true;
				}
			}
			bool committed = false;
			// genCnt counts down from 20 after each entered code. At zero the code is committed
			// and the cursor moves past it, by two slots for a code of 67 or more, but never past
			// nameMax. While the countdown runs, pressing the same button again can cycle that
			// code.
			if ((int)app.genCnt > 0)
			{
				app.genCnt -= 1;
				if (app.genCnt == 0)
				{
					app.name_input_cnt = 0;
					int lastChr = (int)app.input_name[(int)app.name_input_idx];
					if (app.name_input_idx < nameMax)
					{
						app.name_input_idx += 1;
						if (lastChr >= 67)
						{
							app.name_input_idx += 1;
						}
					}
					if ((int)app.selOptSta == 0 && app.name_input_idx > 0)
					{
						app.name_input_end_chk = 1;
					}
					// Nothing else is read in the step that commits a code.
					committed = true;
				}
			}
			if (!committed)
			{
				// Trigger 256 backs out. From the main grid it asks a question (input_mode 0) or
				// ends entry; from the sub-page it restores the saved cursor and mode.
				if ((app.joyTrg & 256L) != 0L)
				{
					if (input_mode == 0)
					{
						this.snd_req_sub(app, 23, 1);
					}
					if ((int)app.selOptSta == 0)
					{
						if (input_mode == 0)
						{
							app.selGrp = 3;
							app.selAsk = 1;
							app.name_input_end_chk = 0;
						}
						else
						{
							app.not_flip_cnt = 1;
							app.bcombo_name_end = 1;
						}
					}
					else
					{
						app.genFlg = 0;
						app.selOptSta = 0;
						app.itemIdx = app.menu_csr;
						app.itemIdxSta = 0;
						app.name_input_mode = (short)app.menu_idx_start;
						if (app.name_input_idx > 0)
						{
							app.name_input_end_chk = 1;
						}
					}
				}
				else if ((int)app.genFlg != 0 && (app.joyCnt & 201L) != 0L)
				{
					// A nonzero genFlg means the cursor is outside the 3-column sub-page grid.
					// With 1, selUse is 3; with 2, selUse is 0 to 2 and moves with bits 1 and 8,
					// wrapping at the ends.
					if ((int)app.genFlg == 1)
					{
						if ((app.joyCnt & 128L) != 0L)
						{
							app.selUse = 2;
							app.genFlg = 2;
							this.snd_req_sub(app, 22, 1);
						}
						else if ((app.joyCnt & 64L) != 0L)
						{
							// Bit 64 returns to grid cell 9.
							app.itemIdx = 9;
							app.genFlg = 0;
							this.snd_req_sub(app, 22, 1);
						}
					}
					else
					{
						if ((app.joyCnt & 1L) != 0L)
						{
							app.selUse -= 1;
							if ((int)app.selUse < 0)
							{
								app.selUse = 2;
							}
						}
						else if ((app.joyCnt & 8L) != 0L)
						{
							app.selUse += 1;
							if ((int)app.selUse >= 3)
							{
								app.selUse = 0;
							}
						}
						else if ((app.joyCnt & 128L) != 0L)
						{
							// Bit 128 returns to the grid's last column: selUse 0, 1 and 2 give
							// cells 5, 8 and 11.
							app.itemIdx = (sbyte)(3 * ((int)app.selUse + 2) - 1);
							app.genFlg = 0;
						}
						else if ((int)app.selUse == 2)
						{
							app.selUse = 3;
							app.genFlg = 1;
						}
						else
						{
							// Bit 64 returns to the first column: selUse 0 gives cell 3 and selUse
							// 1 gives cell 6.
							app.itemIdx = (sbyte)(3 * ((int)app.selUse + 1));
							app.genFlg = 0;
						}
						this.snd_req_sub(app, 22, 1);
					}
				}
				else if ((int)app.selOptSta == 0)
				{
					if ((app.joyTrg & 1024L) != 0L || touched)
					{
						// In column 0, rows 0 to 2 choose modes 0 to 2 and row 3 deletes. In
						// column 4, rows 0 to 2 choose modes 3 to 5, with row 2 also opening the
						// sub-page, and the lower rows open the finish question when
						// name_input_end_chk allows it. Columns 1 to 3 enter a code.
						int col = (int)app.itemIdx % 5;
						if (col == 0)
						{
							int row = (int)app.itemIdx / 5;
							if (row < 3)
							{
								app.name_input_mode = (short)row;
								this.snd_req_sub(app, 23, 1);
								app.name_input_on_flg = 1;
							}
							else if (row == 3 && app.name_input_idx > 0)
							{
								// Deleting a committed code steps back one slot, or two when the
								// slot before holds a code of 67 or more. Deleting during the
								// countdown cancels it and clears the pending slot without moving.
								if ((int)app.genCnt == 0)
								{
									app.name_input_idx -= 1;
									app.input_name[(int)app.name_input_idx] = -1;
									if (app.name_input_idx > 0 && (int)app.input_name[(int)app.name_input_idx - 1] >= 67)
									{
										app.name_input_idx -= 1;
										app.input_name[(int)app.name_input_idx] = -1;
									}
								}
								else
								{
									app.genCnt = 0;
									app.input_name[(int)app.name_input_idx] = -1;
								}
								if (app.name_input_idx == 0)
								{
									app.name_input_end_chk = 0;
								}
								this.snd_req_sub(app, 23, 1);
								app.name_input_on_flg = 1;
							}
						}
						else if (col == 4)
						{
							int row = (int)app.itemIdx / 5;
							if (row < 3)
							{
								// Mode 5 saves the earlier mode in menu_idx_start and the grid
								// cursor in menu_csr, so leaving the sub-page restores both.
								int prevMode = (int)app.name_input_mode;
								app.name_input_mode = (short)(row + 3);
								this.snd_req_sub(app, 23, 1);
								app.name_input_on_flg = 1;
								if (row == 2)
								{
									app.selOptSta = 1;
									app.menu_csr = app.itemIdx;
									app.itemIdx = 0;
									app.selOpt = 0;
									app.menu_idx_start = (short)prevMode;
									app.name_input_on_flg = 0;
									app.name_input_end_chk = 0;
								}
							}
							else if (app.name_input_end_chk != 0)
							{
								this.snd_req_sub(app, 23, 1);
								app.selGrp = 2;
								app.selAsk = 1;
							}
						}
						else
						{
							// The button index is row times 3 plus column minus 1: itemIdx 7 is
							// row 1, column 2, which gives button 4.
							int btnIdx = (int)app.itemIdx / 5;
							int btnCol = (int)app.itemIdx % 5 - 1;
							btnIdx = btnIdx * 3 + btnCol;
							int btnCount = this.name_input_btn_tbl[(int)app.name_input_mode].Length;
							bool rejected = false;
							// Ignored buttons are those past the mode's table, mode 2 buttons
							// whose first code is -1, and mode 5 buttons from 15 on.
							if ((app.name_input_mode == 0 && btnIdx >= btnCount) || (app.name_input_mode == 1 && btnIdx >= btnCount) || (app.name_input_mode == 2 && (btnIdx >= btnCount || this.name_input_btn_tbl[(int)app.name_input_mode][btnIdx][0] == -1)) || (app.name_input_mode >= 3 && app.name_input_mode < 5 && btnIdx >= btnCount) || (app.name_input_mode == 5 && btnIdx >= 15))
							{
								rejected = true;
							}
							if (!rejected)
							{
								// Modes 0 to 2 need one free slot and modes 3 and up need two;
								// when the name is full, control moves to group 4 instead.
								if ((app.name_input_mode < 3 && (int)app.name_input_idx < nameMax) || (app.name_input_mode >= 3 && (int)app.name_input_idx + 1 < nameMax))
								{
									btnCount = this.name_input_btn_tbl[(int)app.name_input_mode][btnIdx].Length;
									int curSub;
									int curKind = curSub = -1;
									// With the current slot empty, the button's first code goes
									// there; otherwise get_input_info compares the code already
									// there with the button's code at name_input_cnt.
									int curChr = (int)app.input_name[(int)app.name_input_idx];
									if (curChr != -1)
									{
										curKind = this.get_input_info(app, curChr, out curSub);
									}
									if (curChr == -1)
									{
										app.name_input_cnt = 0;
										// In modes 0 to 2, a code of 67 or more is refused when
										// only one slot is left.
										if (app.name_input_mode < 3 && (int)this.name_input_btn_tbl[(int)app.name_input_mode][btnIdx][(int)app.name_input_cnt] >= 67 && (int)app.name_input_idx + 1 >= nameMax)
										{
											rejected = true;
										}
									}
									else
									{
										if ((int)app.name_input_cnt >= btnCount)
										{
											app.name_input_cnt = 0;
										}
										int newSub;
										int newKind = this.get_input_info(app, (int)this.name_input_btn_tbl[(int)app.name_input_mode][btnIdx][(int)app.name_input_cnt], out newSub);
										// Same kind and same sub value, for kinds other than 2 and
										// 5, cycles name_input_cnt through the button's codes and
										// wraps to 0. Anything else moves to the next slot and
										// starts at the button's first code.
										if (newKind != 2 && newKind != 5 && curKind == newKind && newSub == curSub)
										{
											app.name_input_cnt += 1;
											if ((int)app.name_input_cnt >= btnCount)
											{
												app.name_input_cnt = 0;
											}
										}
										else
										{
											app.name_input_cnt = 0;
											// nextIdx is where the cursor would land after the
											// current character; the new one goes there when there
											// is room.
											int nextIdx = (int)app.name_input_idx;
											if (nextIdx < nameMax)
											{
												nextIdx++;
												if (curChr >= 67)
												{
													nextIdx++;
												}
											}
											// Refused when the next slot is past the end, or when
											// a code of 67 or more would not fit in two slots.
											if (nextIdx >= nameMax || ((int)this.name_input_btn_tbl[(int)app.name_input_mode][btnIdx][(int)app.name_input_cnt] >= 67 && nextIdx + 1 >= nameMax))
											{
												rejected = true;
											}
											else
											{
												app.name_input_idx = nextIdx;
											}
										}
									}
									if (!rejected)
									{
										// A code of 67 or more also clears the slot after it, its
										// second half.
										app.input_name[(int)app.name_input_idx] = this.name_input_btn_tbl[(int)app.name_input_mode][btnIdx][(int)app.name_input_cnt];
										if ((int)app.input_name[(int)app.name_input_idx] >= 67)
										{
											app.input_name[(int)app.name_input_idx + 1] = -1;
										}
										this.snd_req_sub(app, 23, 1);
										// Restarts the 20-step countdown before commit.
										app.genCnt = 20;
										app.name_input_on_flg = 1;
									}
									else
									{
										// A refusal switches to group 4, which waits for a trigger
										// in mask 17664.
										this.snd_req_sub(app, 23, 1);
										app.selGrp = 4;
										app.name_input_end_chk = 0;
									}
								}
								else
								{
									this.snd_req_sub(app, 23, 1);
									app.selGrp = 4;
									app.name_input_end_chk = 0;
								}
							}
						}
					}
					else
					{
						int oldIdx = (int)app.itemIdx;
						// Outside japan, column 4 ignores movement while bit 1 or 8 is held.
						if (gameSystem.japan || oldIdx % 5 != 4 || (app.joyCnt & 9L) == 0L)
						{
							this.item_csr_ctrl(app, 5, 25, 5);
							int oldRow = oldIdx / 5;
							int oldCol = oldIdx % 5;
							if (gameSystem.japan)
							{
								// From columns 0 and 4, landing on row 4 with bit 1 goes back up a
								// row, and landing there with bit 8 wraps to row 0 of that column.
								if (oldCol == 0)
								{
									if ((app.joyCnt & 1L) != 0L && (int)app.itemIdx / 5 == 4)
									{
										app.itemIdx -= 5;
									}
									else if ((app.joyCnt & 8L) != 0L && (int)app.itemIdx / 5 == 4)
									{
										app.itemIdx = 0;
									}
								}
								else if (oldCol == 4)
								{
									if ((app.joyCnt & 1L) != 0L && (int)app.itemIdx / 5 == 4)
									{
										app.itemIdx -= 5;
									}
									else if ((app.joyCnt & 8L) != 0L && (int)app.itemIdx / 5 == 4)
									{
										app.itemIdx = 4;
									}
								}
								else if (oldRow == 4)
								{
									// Along row 4, columns 0 and 4 are skipped: bit 128 onto
									// column 0 lands on column 3, and bit 64 onto column 4 lands
									// on column 1.
									if ((app.joyCnt & 128L) != 0L && (int)app.itemIdx % 5 == 0)
									{
										app.itemIdx = (sbyte)((int)app.itemIdx / 5 * 5 + 3);
									}
									else if ((app.joyCnt & 64L) != 0L && (int)app.itemIdx % 5 == 4)
									{
										app.itemIdx = (sbyte)((int)app.itemIdx / 5 * 5 + 1);
									}
								}
							}
							else if (oldCol == 0)
							{
								if ((app.joyCnt & 1L) != 0L && (int)app.itemIdx / 5 == 4)
								{
									app.itemIdx -= 5;
								}
								else if ((app.joyCnt & 8L) != 0L && (int)app.itemIdx / 5 == 4)
								{
									app.itemIdx = 0;
								}
							}
							else if (oldRow == 4)
							{
								if ((app.joyCnt & 128L) != 0L && (int)app.itemIdx % 5 == 0)
								{
									app.itemIdx = (sbyte)((int)app.itemIdx / 5 * 5 + 3);
								}
								else if ((app.joyCnt & 64L) != 0L && (int)app.itemIdx % 5 == 4)
								{
									app.itemIdx = (sbyte)((int)app.itemIdx / 5 * 5 + 1);
								}
							}
							else if ((app.joyCnt & 128L) != 0L && (int)app.itemIdx % 5 == 4)
							{
								// Outside japan, moving onto column 4 from the upper rows lands on
								// cell 19, which is row 3.
								app.itemIdx = 19;
							}
							else if ((app.joyCnt & 64L) != 0L && (int)app.itemIdx % 5 == 4)
							{
								if ((int)app.itemIdx / 5 == 4)
								{
									app.itemIdx = (sbyte)((int)app.itemIdx / 5 * 5 + 1);
								}
								else
								{
									app.itemIdx = 19;
								}
							}
						}
					}
				}
				else
				{
					// Direct hits on the sub-page: mask 245760 sets selUse, with genFlg 1 when bit
					// 131072 is held and 2 otherwise, and mask 8589672448 picks a grid cell equal
					// to its key index minus 4.
					if ((app.joyCnt & 1225L) == 0L)
					{
						if ((app.joyTrg & 245760L) != 0L)
						{
							app.selUse = (sbyte)this.get_sc_key_idx(app.joyTrg & 245760L);
							touched = true;
							if ((app.joyCnt & 131072L) != 0L)
							{
								app.genFlg = 1;
							}
							else
							{
								app.genFlg = 2;
							}
						}
						else if ((app.joyTrg & 8589672448L) != 0L)
						{
							app.itemIdx = (sbyte)(this.get_sc_key_idx(app.joyTrg & 8589672448L) - 4);
							app.genFlg = 0;
							touched = true;
						}
					}
					if ((app.joyTrg & 1024L) != 0L || touched)
					{
						if ((int)app.genFlg == 0)
						{
							// A sub-page code needs two free slots; otherwise control goes to
							// group 4.
							if (app.name_input_idx + 1 < nameMax)
							{
								// The sub-page shows 15 codes per page. selSys is the page offset
								// (0, 15 or 30), and the table used is name_input_mode plus
								// selOpt.
								int chrIdx = (int)app.selSys + (int)app.itemIdx;
								app.name_input_cnt = 0;
								if (chrIdx < this.name_input_btn_tbl[(int)(app.name_input_mode + app.selOpt)].Length)
								{
									app.input_name[(int)app.name_input_idx] = this.name_input_btn_tbl[(int)(app.name_input_mode + app.selOpt)][chrIdx][(int)app.name_input_cnt];
									app.input_name[(int)app.name_input_idx + 1] = -1;
									this.snd_req_sub(app, 23, 1);
									app.genCnt = 20;
									app.name_input_on_flg = 1;
								}
							}
							else
							{
								this.snd_req_sub(app, 23, 1);
								app.selGrp = 4;
							}
							app.genFlg = 0;
						}
						else
						{
							this.snd_req_sub(app, 23, 1);
							// selUse 0 and 1 page backward and forward with wrap, 2 leaves the
							// sub-page and restores menu_csr and menu_idx_start, and 3 deletes as
							// in the main grid.
							if ((int)app.selUse == 0)
							{
								app.selSys -= 15;
								if ((int)app.selSys < 0)
								{
									app.selSys = 30;
								}
								app.name_input_on_flg = 1;
							}
							else if ((int)app.selUse == 1)
							{
								app.selSys += 15;
								if ((int)app.selSys >= 45)
								{
									app.selSys = 0;
								}
								app.name_input_on_flg = 1;
							}
							else if ((int)app.selUse == 2)
							{
								app.genFlg = 0;
								app.selOptSta = 0;
								app.itemIdx = app.menu_csr;
								app.selSys = 0;
								app.name_input_mode = (short)app.menu_idx_start;
								if (app.name_input_idx > 0)
								{
									app.name_input_end_chk = 1;
								}
							}
							else if (app.name_input_idx > 0)
							{
								if ((int)app.genCnt == 0)
								{
									app.name_input_idx -= 1;
									app.input_name[(int)app.name_input_idx] = -1;
									if (app.name_input_idx > 0 && (int)app.input_name[(int)app.name_input_idx - 1] >= 67)
									{
										app.name_input_idx -= 1;
										app.input_name[(int)app.name_input_idx] = -1;
									}
								}
								else
								{
									app.genCnt = 0;
									app.input_name[(int)app.name_input_idx] = -1;
								}
								app.name_input_on_flg = 1;
							}
						}
					}
					else
					{
						int oldIdx = (int)app.itemIdx;
						this.item_csr_ctrl(app, 5, 15, 3);
						// Moving with bit 128 from column 0, or with bit 64 from column 2, leaves
						// the grid. The first goes to selUse 3; the second goes to selUse 0, 1 or
						// 2 for rows 0-1, 2 and 3-4.
						if (((app.joyCnt & 128L) != 0L && oldIdx % 3 == 0) || ((app.joyCnt & 64L) != 0L && oldIdx % 3 == 2))
						{
							if (oldIdx % 3 == 0)
							{
								app.genFlg = 1;
								app.selUse = 3;
							}
							else
							{
								app.genFlg = 2;
								if (oldIdx / 3 < 2)
								{
									app.selUse = 0;
								}
								else if (oldIdx / 3 >= 3)
								{
									app.selUse = 2;
								}
								else
								{
									app.selUse = 1;
								}
							}
						}
					}
				}
			}
		}
		else if (app.selGrp == 4)
		{
			// Any trigger in mask 17664 returns to the grid and re-enables finishing if the name
			// has content.
			if ((app.joyTrg & 17664L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				app.selGrp = 1;
				if (app.name_input_idx > 0)
				{
					app.name_input_end_chk = 1;
				}
			}
		}
		else
		{
			// In a question, selAsk 1 with a trigger other than 256 accepts; trigger 256, or
			// selAsk 0, returns to the grid.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
			{
				keyIdx = this.get_sc_key_idx(app.joyTrg & 49152L);
				if (keyIdx != (int)app.selAsk)
				{
					app.selAsk = (sbyte)keyIdx;
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 22, 1);
					}
					else
					{
						touched = true;
					}
				}
				else
				{
					touched = true;
				}
			}
			if ((app.joyTrg & 1280L) != 0L || touched)
			{
				this.snd_req_sub(app, 23, 1);
				if ((app.joyTrg & 256L) == 0L && (int)app.selAsk == 1)
				{
					// Accepting group 3 goes back to character choice when no character was given,
					// and otherwise leaves the screen.
					if (app.selGrp == 3)
					{
						if (app.input_chr_no == -1)
						{
							app.selGrp = 0;
							app.name_input_end_chk = 0;
						}
						else
						{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.not_flip_cnt = 1;
							this.shared_data.key_spr_not_draw = 0;
							app.sftKeyChg = 0;
						}
					}
					else if (input_mode == 0)
					{
						// The string skips every -1 slot and the second slot of each code of 67 or
						// more, and is stored with name_data_set for the character's slot.
						System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
						int pos = 0;
						while (pos < nameMax)
						{
							if ((int)app.input_name[pos] != -1)
							{
								stringBuilder.Append(this.name_str_tbl[(int)app.input_name[pos]].ToString());
								if ((int)app.input_name[pos] >= 67)
								{
									pos++;
								}
							}
							pos++;
						}
						this.name_data_set(app, stringBuilder.ToString(), (int)app.scr_hensu[269 + (int)app.show_chr]);
						this.name_str_set(app, (int)app.scr_hensu[269 + (int)app.show_chr]);
						// Without a given character, name_input_init restarts at character choice
						// so another name can be edited.
						if (app.input_chr_no == -1)
						{
							this.name_input_init(app, -1);
						}
						else
						{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.not_flip_cnt = 1;
							this.shared_data.key_spr_not_draw = 0;
							app.sftKeyChg = 0;
						}
					}
					else
					{
						app.not_flip_cnt = 1;
					}
				}
				else
				{
					app.selGrp = 1;
					if (app.name_input_idx > 0)
					{
						app.name_input_end_chk = 1;
					}
				}
			}
			else if ((app.joyCnt & 192L) != 0L)
			{
				this.snd_req_sub(app, 22, 1);
				// Bits 128 and 64 toggle selAsk between 0 and 1.
				app.selAsk = (sbyte)((int)app.selAsk + 1 & 1);
			}
		}
	}
}
