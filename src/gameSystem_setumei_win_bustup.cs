/*
 * Runs several small subsystems that share fields on gameSystem. One scan reads each map's cell
 * data to build per-monster tables: a home screen and a rounded appearance count, or a
 * de-duplicated list of monsters on one map. Two description-window slots are set, cleared and
 * drawn from JpnSetumeiWinTbl, and the item-drop rolls use the same table type. Other parts place
 * bust-up images, run a hide-window countdown, and read item numbers from script bytes for
 * treasure-box picture swaps. The rest checks message-wait flag conditions, does fixed-point angle
 * and distance math, and manages a pool of 200 battle effect slots.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// chk_map_no picks the mode. -2 builds the life tables across all maps and returns at once if
	/// monster_life_tbl already exists. -1 scans all maps. Any other negative value scans only map
	/// |value| and skips get_btl_no_setting_monster. A non-negative value scans that one map and
	/// collects its distinct monsters into map_set_monster_tbl.
	/// </summary>
	private void btl_monster_map_chk(gameSystem.GameLib app, int chk_map_no = -1)
	{
		int idx;
		int other_cnt = 0;
		// These arrays hold up to 100 monsters per map whose home map is another map; other_cnt
		// goes back to zero for each map.
		int[] other_mon = new int[100];
		int[] other_grp = new int[100];
		int[] other_home = new int[100];
		int set_mode = 0;
		bool life_flg = false;
		// Runs once before the scan, ahead of every map_to_scr call below.
		this.map_to_scr_init();
		bool btl_no_set = true;
		if (chk_map_no == -2)
		{
			// The life tables are built only once while monster_life_tbl stays non-null.
			if (this.monster_life_tbl != null)
			{
				return;
			}
			chk_map_no = -1;
			life_flg = true;
			this.monster_life_tbl = null;
			// Each table has one entry per monster_dat_tbl2 row. A life entry of -1 means the
			// monster has not been seen on any map yet.
			this.monster_life_tbl = new short[this.monster_dat_tbl2.GetLength(0)];
			this.monster_life_cnt_tbl = new short[this.monster_dat_tbl2.GetLength(0)];
			for (int i = 0; i < this.monster_dat_tbl2.GetLength(0); i++)
			{
				this.monster_life_tbl[i] = -1;
				this.monster_life_cnt_tbl[i] = 0;
			}
			this.monster_life_all_cnt = 0;
		}
		else if (chk_map_no != -1 && chk_map_no < 0)
		{
			// For example, -7 scans map 7 alone and leaves btl_no setting untouched.
			btl_no_set = false;
			chk_map_no *= -1;
		}
		this.map_set_monster_tbl_cnt = 0;
		int map_st;
		int map_ed;
		if (chk_map_no == -1)
		{
			// All-maps mode runs j from 2 up to the map_ptn_file_tbl row count.
			map_st = 2;
			map_ed = gameSystem.map_ptn_file_tbl.GetLength(0);
			set_mode = 0;
		}
		else
		{
			// Single-map mode covers the half-open range [n, n+1), so the loop runs once.
			map_st = chk_map_no;
			map_ed = chk_map_no + 1;
			set_mode = 1;
		}
		for (int j = map_st; j < map_ed; j++)
		{
			// j is only a loop index; every table and read below uses the converted map_no.
			int map_no = this.map_idx_get(app, j, 0);
			if (btl_no_set)
			{
				this.get_btl_no_setting_monster(app, -map_no);
			}
			other_cnt = 0;
			int ofs_x = 0;
			int map_w = 0;
			int map_h = 0;
			int ofs_y = 0;
			// Kind-5 data starts with two sizes, width and height. Each is a low byte plus the
			// next byte times SYS_KEY_BUTTON_ON. One group byte per cell then follows, row by row.
			int len = this.map_data_read(app, 5, map_no, app.any_buff);
			if (len > 4)
			{
				if (len > 0)
				{
					map_w = (short)((app.any_buff[0] & 255) + (app.any_buff[1] & 255) * SYS_KEY_BUTTON_ON);
					map_h = (short)((app.any_buff[2] & 255) + (app.any_buff[3] & 255) * SYS_KEY_BUTTON_ON);
				}
				int k = 4;
				// The loops end at whichever comes first, the end of the buffer or the declared
				// map size, so short data ends the scan early.
				for (int y = ofs_y; k < len && y < map_h + ofs_y; y++)
				{
					for (int x = ofs_x; k < len && x < map_w + ofs_x; x++)
					{
						// A cell value of 255 means no group. Values past map_monster_group_tbl
						// are skipped.
						int map_grp = (int)(app.any_buff[k++] & 255) & 255;
						if (map_grp != 255)
						{
							if (map_grp >= this.map_monster_group_tbl.Length)
							{
								continue;
							}
							// A map group lists monster groups, with -1 entries skipped. A monster
							// group adds at most 4 monsters.
							for (int l = 0; l < this.map_monster_group_tbl[map_grp].Length; l++)
							{
								int grp = this.map_monster_group_tbl[map_grp][l];
								if (grp != -1)
								{
									for (int m = 0; m < 4; m++)
									{
										if (m >= this.monster_group_tbl[grp].Length)
										{
											break;
										}
										int mon = this.monster_group_tbl[grp][m];
										if (mon != -1)
										{
											// Life mode, single-map collect mode and all-maps
											// "other home" mode exclude each other, in that order.
											if (life_flg)
											{
												if (mon < this.monster_dat_tbl2.GetLength(0))
												{
													// Every cell appearance counts, so a monster placed
													// in many cells builds up a large raw count.
													this.monster_life_all_cnt++;
													this.monster_life_cnt_tbl[mon]++;
													if (this.monster_life_tbl[mon] == -1)
													{
														int[] home_tbl = new int[]
														{
															2,
															5,
															6,
															9,
															KEY_DIR_SC_UP,
															14,
															KEY_DIR_3,
															KEY_DIR_6,
															KEY_DIR_8,
															KEY_DIR_27,
															KEY_DIR_28,
															KEY_DIR_MENU,
															KEY_DIR_31,
															KEY_DIR_30,
															KEY_DIR_29
														};
														// Column 5 of monster_dat_tbl2 is read as the
														// monster's home map. -1 means none, so the current
														// map's screen is used.
														if (this.monster_dat_tbl2[mon][5] == -1)
														{
															this.monster_life_tbl[mon] = (short)this.map_to_scr(map_no);
														}
														else
														{
															// On a match home_idx is set to 10000 and the ++
															// makes it 10001, which ends the loop. A result of
															// 10000 or more therefore means "found".
															int home_idx = 0;
															while (home_idx < home_tbl.Length)
															{
																if (this.monster_dat_tbl2[mon][5] == home_tbl[home_idx])
																{
																	home_idx = 10000;
																}
																home_idx++;
															}
															if (home_idx >= 10000)
															{
																// A listed home map is stored as 1000 plus its
																// index. The branch below only updates values under
																// 1000, so this entry stays fixed until the offset
																// is removed at the end. Example: index 12 is stored
																// as 1012 and becomes 12.
																this.monster_life_tbl[mon] = (short)(1000 + (short)this.map_idx_get(app, this.monster_dat_tbl2[mon][5], 0));
															}
															else
															{
																this.monster_life_tbl[mon] = (short)this.map_to_scr(map_no);
															}
														}
													}
													else if (this.scr_map_chg_tbl[this.map_idx_get(app, this.monster_dat_tbl2[mon][5], 0)] == map_no && this.monster_life_tbl[mon] < 1000)
													{
														// A later sighting replaces the entry only when
														// scr_map_chg_tbl maps the home map to this map and
														// the entry is not a fixed 1000-offset one.
														this.monster_life_tbl[mon] = (short)this.map_to_scr(map_no);
													}
												}
											}
											else if (set_mode != 0)
											{
												// A linear search keeps each monster at most once in
												// map_set_monster_tbl.
												for (idx = 0; idx < this.map_set_monster_tbl_cnt; idx++)
												{
													if (this.map_set_monster_tbl[idx] == mon)
													{
														break;
													}
												}
												if (idx >= this.map_set_monster_tbl_cnt)
												{
													this.map_set_monster_tbl[this.map_set_monster_tbl_cnt] = mon;
													this.map_set_monster_tbl_cnt++;
												}
											}
											else if (this.map_idx_get(app, this.monster_dat_tbl2[mon][5], 0) != map_no)
											{
												// Monsters already recorded for this map are
												// skipped.
												for (idx = 0; idx < other_cnt; idx++)
												{
													if (other_mon[idx] == mon)
													{
														break;
													}
												}
												if (idx >= other_cnt)
												{
													// The continue moves on to the next monster slot m,
													// not the next cell.
													if (this.map_atr_file_table.Length < this.map_idx_get(app, this.monster_dat_tbl2[mon][5], 0))
													{
														continue;
													}
													// Monsters with no home map (-1) are recorded
													// without further checks.
													if (this.monster_dat_tbl2[mon][5] == -1)
													{
														other_mon[other_cnt] = mon;
														other_grp[other_cnt] = map_grp;
														other_home[other_cnt] = this.monster_dat_tbl2[mon][5];
														other_cnt++;
													}
													else if (this.map_atr_file_table[map_no][0] != this.map_atr_file_table[this.map_idx_get(app, this.monster_dat_tbl2[mon][5], 0)][0])
													{
														// A monster with a home map is recorded only when
														// the first map_atr_file_table entry differs between
														// this map and its home map, and it is not in
														// map_not_set_monster_tbl.
														int found = 0;
														for (int n = 0; found == 0 && n < this.map_not_set_monster_tbl_cnt; n++)
														{
															if (this.map_not_set_monster_tbl[n] == mon)
															{
																found = 1;
															}
														}
														if (found == 0)
														{
															other_mon[other_cnt] = mon;
															other_grp[other_cnt] = map_grp;
															other_home[other_cnt] = this.monster_dat_tbl2[mon][5];
															other_cnt++;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
				// After the last map, raw counts become bands. The count is divided by 100 and
				// rounded up, with the short read as unsigned. 1–9 becomes 10, 10 up to KEY_DIR_16
				// becomes KEY_DIR_6, and anything else, zero included, becomes KEY_DIR_16.
				// Example: 250 → 3 → 10.
				if (life_flg && j == map_ed - 1)
				{
					int mon_max = this.monster_dat_tbl2.GetLength(0);
					if (this.monster_life_all_cnt > 0)
					{
						// map_no is reused here as the monster index.
						for (map_no = 0; map_no < mon_max; map_no++)
						{
							this.monster_life_cnt_tbl[map_no] = (short)(((int)(this.monster_life_cnt_tbl[map_no] & ushort.MaxValue) + 99) / 100);
							if (this.monster_life_cnt_tbl[map_no] > 0 && this.monster_life_cnt_tbl[map_no] < 10)
							{
								this.monster_life_cnt_tbl[map_no] = 10;
							}
							else if (this.monster_life_cnt_tbl[map_no] > 0 && this.monster_life_cnt_tbl[map_no] < KEY_DIR_16)
							{
								this.monster_life_cnt_tbl[map_no] = (short)KEY_DIR_6;
							}
							else
							{
								this.monster_life_cnt_tbl[map_no] = (short)KEY_DIR_16;
							}
						}
					}
				}
				if (life_flg && j == map_ed - 1)
				{
					// Removes the 1000 offset that marked fixed home-map entries, leaving plain
					// map indexes.
					for (map_no = 0; map_no < this.monster_life_tbl.GetLength(0); map_no++)
					{
						if (this.monster_life_tbl[map_no] >= 1000)
						{
							this.monster_life_tbl[map_no] = (short)((int)this.monster_life_tbl[map_no] - 1000);
						}
					}
				}
		}
	}

	/// <summary>
	/// Returns null for any number outside JpnSetumeiWinTbl, including the free-slot value -1.
	/// </summary>
	private gameSystem.SetumeiWinTbl getSetumeiWinTbl(int tbl_no)
	{
		gameSystem.SetumeiWinTbl result = null;
		gameSystem.SetumeiWinTbl[] jpnSetumeiWinTbl = this.JpnSetumeiWinTbl;
		if (tbl_no >= 0 && tbl_no < jpnSetumeiWinTbl.Length)
		{
			result = jpnSetumeiWinTbl[tbl_no];
		}
		return result;
	}

	/// <summary>
	/// Returns the result of CloneWinTbl on the entry, or null when tbl_no is out of range.
	/// </summary>
	private gameSystem.SetumeiWinTbl cloneSetumeiTbl(int tbl_no)
	{
		gameSystem.SetumeiWinTbl result = null;
		gameSystem.SetumeiWinTbl[] jpnSetumeiWinTbl = this.JpnSetumeiWinTbl;
		if (tbl_no >= 0 && tbl_no < jpnSetumeiWinTbl.Length)
		{
			result = jpnSetumeiWinTbl[tbl_no].CloneWinTbl();
		}
		return result;
	}

	/// <summary>
	/// The two slots are created on first use and re-initialised on every call.
	/// </summary>
	private void initSetumeiWinCtrl(gameSystem.GameLib app)
	{
		for (int i = 0; i < 2; i++)
		{
			if (this.workSetumeiWinCtrl[i] == null)
			{
				this.workSetumeiWinCtrl[i] = new gameSystem.SetumeiWinCtrl();
			}
			if (this.workSetumeiWinCtrl[i] != null)
			{
				this.workSetumeiWinCtrl[i].init();
			}
		}
	}

	/// <summary>
	/// setSetumeiWinCtrl calls this with make true to find or reserve a slot; clearSetumeiWinCtrl
	/// calls it with make false.
	/// </summary>
	private gameSystem.SetumeiWinCtrl getClassSetumeiWinCtrl(gameSystem.GameLib app, int tbl_no, bool make)
	{
		int slot = -1;
		for (int i = 0; i < 2; i++)
		{
			gameSystem.SetumeiWinCtrl setumeiWinCtrl = this.workSetumeiWinCtrl[i];
			if (setumeiWinCtrl != null)
			{
				// With make, the first free slot (num -1) is remembered, but a slot already
				// holding tbl_no wins. Without make only an exact match is returned, or null.
				if (make && slot == -1 && setumeiWinCtrl.num == -1)
				{
					slot = i;
				}
				else if (setumeiWinCtrl.num == tbl_no)
				{
					slot = i;
					break;
				}
			}
		}
		// If both slots are busy with other tables, the result is null and the caller drops the
		// request.
		gameSystem.SetumeiWinCtrl result = null;
		if (slot != -1)
		{
			result = this.workSetumeiWinCtrl[slot];
		}
		return result;
	}

	private void setSetumeiWinCtrl(gameSystem.GameLib app, int[] para, int cnt, int ofx = 0)
	{
		// para[0] is the table number. Fewer than two values are ignored.
		if (cnt >= 2)
		{
			gameSystem.SetumeiWinCtrl classSetumeiWinCtrl = this.getClassSetumeiWinCtrl(app, para[0], true);
			if (classSetumeiWinCtrl != null)
			{
				classSetumeiWinCtrl.set(para, cnt, ofx);
			}
		}
	}

	private void clearSetumeiWinCtrl(gameSystem.GameLib app, int tbl_no)
	{
		gameSystem.SetumeiWinCtrl classSetumeiWinCtrl = this.getClassSetumeiWinCtrl(app, tbl_no, false);
		if (classSetumeiWinCtrl != null)
		{
			classSetumeiWinCtrl.clear();
		}
	}

	/// <summary>
	/// Clears only slots whose type is 0; slots of any other type stay open.
	/// </summary>
	private void checkClearSetumeiWinCtrl(gameSystem.GameLib app)
	{
		for (int i = 0; i < 2; i++)
		{
			gameSystem.SetumeiWinCtrl setumeiWinCtrl = this.workSetumeiWinCtrl[i];
			if (setumeiWinCtrl != null)
			{
				bool clr = false;
				int type = setumeiWinCtrl.type;
				if (type == 0)
				{
					clr = true;
				}
				if (clr)
				{
					setumeiWinCtrl.clear();
				}
			}
		}
	}

	/// <summary>
	/// Draws both slots each call. drawSetumeiWinCtrl itself skips a slot whose num has no table.
	/// </summary>
	private void procSetumeiWinCtrl(gameSystem.GameLib app)
	{
		for (int i = 0; i < 2; i++)
		{
			gameSystem.SetumeiWinCtrl setumeiWinCtrl = this.workSetumeiWinCtrl[i];
			if (setumeiWinCtrl != null)
			{
				this.drawSetumeiWinCtrl(app, setumeiWinCtrl);
			}
		}
	}

	/// <summary>
	/// Rolls each of the 8 entries with a rnd[i] percent chance. Any int % 100 is below 100, so
	/// odds of 100 or more always win. Winners are packed to the front with rnd 100.
	/// </summary>
	private void getSetumeiWinItem(gameSystem.GameLib app, int item_tbl_no)
	{
		this.battle_get_item = null;
		this.battle_get_item = this.cloneSetumeiTbl(item_tbl_no);
		this.result_battle_get_item = null;
		this.result_battle_get_item = new gameSystem.SetumeiWinTbl();
		int cnt = 0;
		for (int i = 0; i < 8; i++)
		{
			int odds = this.battle_get_item.rnd[i];
			if (odds > 0 && this.srnd(app) % 100 < odds)
			{
				this.result_battle_get_item.rnd[cnt] = 100;
				this.result_battle_get_item.item[cnt] = this.battle_get_item.item[i];
				cnt++;
			}
		}
		// Slots after the winners get rnd 0, which both setResultSetumeiWinItem and
		// drawSetumeiWinCtrl treat as empty.
		while (cnt < 8)
		{
			this.result_battle_get_item.rnd[cnt] = 0;
			cnt++;
		}
	}

	/// <summary>
	/// Gives the player each item won in the last getSetumeiWinItem roll.
	/// </summary>
	private void setResultSetumeiWinItem(gameSystem.GameLib app)
	{
		for (int i = 0; i < 8; i++)
		{
			int odds = this.result_battle_get_item.rnd[i];
			if (odds > 0)
			{
				this.item_chk(app, this.result_battle_get_item.item[i], 1);
			}
		}
	}

	/// <summary>
	/// Titles are drawn centred at font size fsize-4, with rows spaced by tady. Items are drawn at
	/// fsize-8, with the name on the left and the percent right-aligned. An item outside 0..699 or
	/// with rnd 0 takes no row. The previous font size is restored.
	/// </summary>
	private void drawSetumeiWinCtrl(gameSystem.GameLib app, gameSystem.SetumeiWinCtrl wCtrl)
	{
		gameSystem.SetumeiWinTbl setumeiWinTbl = this.getSetumeiWinTbl(wCtrl.num);
		if (setumeiWinTbl != null)
		{
			int old_font = this.font_size;
			string[] nam_tbl = this.item_nam_tbl;
			int x = wCtrl.x;
			int y = wCtrl.y;
			int width = wCtrl.w;
			int height = wCtrl.h;
			this.window_draw(app, x, y, width, height, 1, 5, 100);
			this.setFont(0, wCtrl.fsize - 4);
			this.__setColor(app, wCtrl.tcol);
			int ofy = wCtrl.tofy;
			int ady = wCtrl.tady;
			for (int i = 0; i < setumeiWinTbl.title.Length; i++)
			{
				this.drawString_sub(app, setumeiWinTbl.title[i], x + width / 2, y + ofy, 1);
				ofy += ady;
			}
			this.setFont(0, wCtrl.fsize - 8);
			this.__setColor(app, wCtrl.fcol);
			ofy = wCtrl.iofy;
			ady = wCtrl.iady;
			for (int j = 0; j < setumeiWinTbl.item.Length; j++)
			{
				int item_no = setumeiWinTbl.item[j];
				if (item_no >= 0 && item_no < 700 && setumeiWinTbl.rnd[j] > 0)
				{
					// {0,3} pads the number to three characters, so 30 becomes " 30%".
					string str = string.Format("{0,3}%", setumeiWinTbl.rnd[j]);
					int str_width = this.get_str_width(str);
					this.drawString_sub(app, nam_tbl[item_no], x + KEY_DIR_12, y + ofy, 0);
					// Right-aligns the percent with the same KEY_DIR_12 margin the name uses on
					// the left.
					this.drawString_sub(app, str, x + width - (str_width + KEY_DIR_12), y + ofy, 0);
					ofy += ady;
				}
			}
			this.setFont(0, old_font);
		}
	}

	/// <summary>
	/// The left edge is -screen_ofx, moved right to the right edge of slot 0's window while that
	/// slot is in use. Example: screen_ofx 0, x 10, w 200 → 210.
	/// </summary>
	private int getScrSelWakuX()
	{
		int waku_x = -this.screen_ofx;
		if (this.workSetumeiWinCtrl != null && this.workSetumeiWinCtrl.Length >= 2)
		{
			gameSystem.SetumeiWinCtrl setumeiWinCtrl = this.workSetumeiWinCtrl[0];
			if (setumeiWinCtrl != null && setumeiWinCtrl.num != -1 && waku_x < setumeiWinCtrl.x + setumeiWinCtrl.w)
			{
				waku_x = setumeiWinCtrl.x + setumeiWinCtrl.w;
			}
		}
		return waku_x;
	}

	/// <summary>
	/// The width is the full screen, or the gap from the left edge to slot 1's x while slot 1 is in
	/// use. Example: left 210, slot 1 x 600 → 390.
	/// </summary>
	private int getScrSelWakuW()
	{
		int waku_w = this.screen_width;
		if (this.workSetumeiWinCtrl != null && this.workSetumeiWinCtrl.Length >= 2)
		{
			gameSystem.SetumeiWinCtrl setumeiWinCtrl = this.workSetumeiWinCtrl[1];
			if (setumeiWinCtrl != null && setumeiWinCtrl.num != -1)
			{
				int scrSelWakuX = this.getScrSelWakuX();
				waku_w = setumeiWinCtrl.x - scrSelWakuX;
			}
		}
		return waku_w;
	}

	private void initBustupPosition(gameSystem.GameLib app)
	{
		this.clearUpdateBustupPosition();
	}

	/// <summary>
	/// -1 in charBusupPosion means the character has no remembered position.
	/// </summary>
	private void clearCharBustupPosition(int chrNum)
	{
		this.charBusupPosion[chrNum] = -1;
	}

	private void clearUpdateBustupPosition()
	{
		for (int i = 0; i < this.charBusupPosion.Length; i++)
		{
			this.clearCharBustupPosition(i);
		}
		this.updateBustupPosion = -1;
	}

	private void setUpdateBustupPosition(gameSystem.GameLib app, int chrNum, int pos)
	{
		this.charBusupPosion[chrNum] = pos;
		if (pos > 0)
		{
			// Stores the next default position as 1 + pos % 2, so positions alternate: 1 → 2, 2 →
			// 1, 3 → 2.
			int next_pos = 1 + (pos - 1 + 1) % 2;
			this.updateBustupPosion = next_pos;
		}
	}

	/// <summary>
	/// A remembered position wins. Otherwise the next default is used (2 if none is set) and
	/// recorded for this character.
	/// </summary>
	private int getUpdateBustupPosition(gameSystem.GameLib app, int chrNum)
	{
		int pos;
		if (this.charBusupPosion[chrNum] != -1)
		{
			pos = this.charBusupPosion[chrNum];
		}
		else
		{
			pos = ((this.updateBustupPosion <= 0) ? 2 : this.updateBustupPosion);
			this.setUpdateBustupPosition(app, chrNum, pos);
		}
		return pos;
	}

	/// <summary>
	/// True when the character already owns pos or no character has claimed it.
	/// </summary>
	private bool isUseCharBustupPosition(int chrNum, int pos)
	{
		bool can_use = false;
		if (this.charBusupPosion[chrNum] == pos)
		{
			can_use = true;
		}
		else
		{
			can_use = true;
			for (int i = 0; i < this.charBusupPosion.Length; i++)
			{
				if (this.charBusupPosion[i] == pos)
				{
					can_use = false;
					break;
				}
			}
		}
		return can_use;
	}

	private int getBustupPosition(gameSystem.GameLib app, int chrNum, bool make)
	{
		int pos = -1;
		int free_pos;
		int empty_pos;
		free_pos = (empty_pos = -1);
		// The scan runs from the highest slot down to 1, so slot 0 is never used. empty_pos is the
		// highest empty slot and free_pos the highest empty slot no other character has claimed. A
		// slot already showing chrNum is returned at once.
		for (int i = app.bupImg.Length - 1; i >= 1; i--)
		{
			if (empty_pos == -1 && app.bupImg[i] == 0)
			{
				empty_pos = i;
			}
			if (free_pos == -1 && app.bupImg[i] == 0)
			{
				if (this.isUseCharBustupPosition(chrNum, i))
				{
					free_pos = i;
				}
			}
			else if ((int)app.bupImg[i] == chrNum)
			{
				pos = i;
				break;
			}
		}
		// When allocating for a character not on screen, a remembered position beats the free
		// slot. Failing a free slot, the highest empty slot is taken even if another character
		// claimed it. With every slot filled, the alternating default is used. Without make, -1
		// comes back.
		if (make && pos == -1)
		{
			if (free_pos != -1)
			{
				if (this.charBusupPosion[chrNum] != -1)
				{
					pos = this.charBusupPosion[chrNum];
				}
				else
				{
					pos = free_pos;
					this.setUpdateBustupPosition(app, chrNum, pos);
				}
			}
			else if (empty_pos != -1)
			{
				pos = empty_pos;
				this.setUpdateBustupPosition(app, chrNum, pos);
			}
			else
			{
				pos = this.getUpdateBustupPosition(app, chrNum);
			}
		}
		return pos;
	}

	/// <summary>
	/// str[idx] is a command character followed by a two-digit character number. int.Parse throws
	/// if those two characters are not digits.
	/// </summary>
	private void changeBustupPosition(gameSystem.GameLib app, string str, int idx, ref int pos, ref int chr)
	{
		int[] ofs_tbl = new int[]
		{
			0,
			4,
			7
		};
		char c = str[idx];
		chr = int.Parse(str.Substring(idx + 1, 2));
		pos = -1;
		if (c >= '0' && c <= '9')
		{
			// Position 3 with character 0 clears every remembered position, but only when a next
			// default has been set.
			pos = (int)(c - KEY_DIR_SHARP);
			if (pos == 3 && chr == 0 && this.updateBustupPosion != -1)
			{
				this.clearUpdateBustupPosition();
			}
		}
		else if (c == 'w')
		{
			// 'w' finds the character's current slot without allocating and forgets its remembered
			// position. chr is set to 0 when that slot shows the character.
			pos = this.getBustupPosition(app, chr, false);
			if (pos != -1)
			{
				this.clearCharBustupPosition(chr);
				if ((int)app.bupImg[pos] == chr)
				{
					chr = 0;
				}
			}
		}
		else
		{
			// Letters other than 'w' add an offset that wraps modulo the three ofs_tbl entries to
			// the allocated position.
			int ofs = (int)(c - KEY_ALL_WORK_IDX) % ofs_tbl.Length;
			pos = this.getBustupPosition(app, chr, true);
			pos += ofs;
		}
	}

	/// <summary>
	/// Sets the default hide duration to 10 proc calls.
	/// </summary>
	private void initHideScrWindow()
	{
		this.clearHideScrWindow();
		this.setMaxTimeHideScrWindow(10);
	}

	private void clearHideScrWindow()
	{
		this.cntTimeHideScrWindow = 0;
		this.isSetTimeHideScrWindow = false;
	}

	private void setMaxTimeHideScrWindow(int max)
	{
		this.maxTimeHideScrWindow = max;
	}

	/// <summary>
	/// Arms the next setHideScrWindow. The call order is check, then set, then procHideScrWindow
	/// once per frame.
	/// </summary>
	private void checkHideScrWindow()
	{
		if (!this.isSetTimeHideScrWindow)
		{
			this.isSetTimeHideScrWindow = true;
		}
	}

	/// <summary>
	/// When armed, starts a countdown of maxTimeHideScrWindow and disarms. A max of 0 or less
	/// cancels any countdown.
	/// </summary>
	private void setHideScrWindow()
	{
		if (this.maxTimeHideScrWindow > 0)
		{
			if (this.isSetTimeHideScrWindow)
			{
				this.cntTimeHideScrWindow = this.maxTimeHideScrWindow;
				this.isSetTimeHideScrWindow = false;
			}
		}
		else
		{
			this.clearHideScrWindow();
		}
	}

	private bool isHideScrWindow()
	{
		return this.cntTimeHideScrWindow > 0;
	}

	/// <summary>
	/// Example: max 10 keeps isHideScrWindow true for 10 proc calls.
	/// </summary>
	private void procHideScrWindow()
	{
		if (this.maxTimeHideScrWindow > 0 && this.cntTimeHideScrWindow > 0)
		{
			this.cntTimeHideScrWindow--;
		}
	}

	private void initTbxPicChange(gameSystem.GameLib app)
	{
		this.clearTbxPicChange();
	}

	private void clearTbxPicChange()
	{
		for (int i = 0; i < USER_KEY_BUTTON_MAX; i++)
		{
			this.itemNumTbxTbl[i] = 0;
		}
		this.itemNumTbxTblMax = 0;
	}

	/// <summary>
	/// Scans the script from the low 16 bits of scr_hensu[KEY_DIR_1]. Each 255 byte followed by
	/// KEY_DIR_SC_DN yields the item data after the next 236 byte. The scan ends at the 254 end
	/// marker. Entries past USER_KEY_BUTTON_MAX are not stored.
	/// </summary>
	private void makeItemNumTbxTbl(gameSystem.GameLib app)
	{
		int cnt = 0;
		int code_idx = (int)app.scr_hensu[KEY_DIR_1] & 65535;
		while (true)
		{
			code_idx = this.getIdxScrCode(app, code_idx, 255);
			if (code_idx == -1)
			{
				break;
			}
			int byte_code = this.get_byte_code(app, code_idx);
			if (byte_code == KEY_DIR_SC_DN)
			{
				code_idx = this.getIdxScrCode(app, code_idx, 236);
				if (code_idx == -1)
				{
					break;
				}
				if (cnt < USER_KEY_BUTTON_MAX)
				{
					int itemNumScrData = this.getItemNumScrData(app, code_idx);
					this.itemNumTbxTbl[cnt] = itemNumScrData;
					cnt++;
					this.itemNumTbxTblMax = cnt;
				}
			}
		}
	}

	/// <summary>
	/// Kind 5 maps to 10000. Any other kind is item_base_tbl[kind] plus the item byte; for example,
	/// base 100 and item 3 give 103.
	/// </summary>
	private int getItemNumScrData(gameSystem.GameLib app, int scrIdx)
	{
		int kind = this.get_byte_code(app, scrIdx);
		int item_no = this.get_byte_code(app, scrIdx + 1);
		this.get_byte_code(app, scrIdx + 2);
		int item_num;
		if (kind == 5)
		{
			item_num = 10000;
		}
		else
		{
			item_num = this.item_base_tbl[kind] + item_no;
		}
		return item_num;
	}

	/// <summary>
	/// An entry with itemEd 0 matches itemSt exactly. Other entries match the half-open range
	/// [itemSt, itemEd). The first match wins, and null means no match.
	/// </summary>
	private gameSystem.ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl(gameSystem.GameLib app, int tbx_idx, int mode = 0)
	{
		gameSystem.ItemTbxPicChangeTbl result = null;
		if (mode == 0)
		{
			// In mode 0 tbx_idx is a box index and is made relative to app.tboxIdx first.
			tbx_idx -= app.tboxIdx;
		}
		int item_num = this.itemNumTbxTbl[tbx_idx];
		for (int i = 0; i < this.itemTbxPicChangeTbl.Length; i++)
		{
			bool hit = false;
			gameSystem.ItemTbxPicChangeTbl itemTbxPicChangeTbl = this.itemTbxPicChangeTbl[i];
			if (itemTbxPicChangeTbl.itemEd == 0)
			{
				if (item_num == itemTbxPicChangeTbl.itemSt)
				{
					hit = true;
				}
			}
			else if (item_num >= itemTbxPicChangeTbl.itemSt && item_num < itemTbxPicChangeTbl.itemEd)
			{
				hit = true;
			}
			if (hit)
			{
				result = itemTbxPicChangeTbl;
				break;
			}
		}
		return result;
	}

	private void initScrSub(gameSystem.GameLib app)
	{
		this.initSetumeiWinCtrl(app);
		this.initBustupPosition(app);
		this.initHideScrWindow();
		this.initTbxPicChange(app);
		this.initMessageGameWait(app);
	}

	/// <summary>
	/// Any parse failure, such as null, empty, non-numeric or overflow, gives 0.
	/// </summary>
	private int int_Parse(string numStr)
	{
		int result;
		try
		{
			result = int.Parse(numStr);
		}
		catch
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns the index just past the first byte equal to code, or -1 once 254 is met first.
	/// Example: bytes 3, 255 starting at 10 give 12 when searching for 255.
	/// </summary>
	private int getIdxScrCode(gameSystem.GameLib app, int scrIdx, int code)
	{
		while (true)
		{
			int byte_code = this.get_byte_code(app, scrIdx);
			scrIdx++;
			if (byte_code == code)
			{
				break;
			}
			if (byte_code == 254)
			{
				scrIdx = -1;
				break;
			}
		}
		return scrIdx;
	}

	/// <summary>
	/// The two parameter objects are made once and reused; only the count and flags are reset.
	/// </summary>
	private void initMessageGameWait(gameSystem.GameLib app)
	{
		for (int i = 0; i < 2; i++)
		{
			if (this.messageGameWaitPara[i] == null)
			{
				this.messageGameWaitPara[i] = new gameSystem.MessageGameWaitPara(string.Empty, 0, 0);
			}
		}
		this.messageGameWaitParaCnt = 0;
		this.actMessageGameWait = false;
		this.isHideWindowMessageGameWait = false;
	}

	/// <summary>
	/// Each condition command appends an entry whose idx is dat. "WIN" with dat 0 marks the window
	/// hidden. Any other command sets dat on the last entry, so it has to follow a condition
	/// command.
	/// </summary>
	private void setParaMessageGameWait(gameSystem.GameLib app, string cmd, int dat)
	{
		if (cmd == "FON" || cmd == "FOF" || cmd == "FEQ" || cmd == "FDE" || cmd == "FSE" || cmd == "HEQ" || cmd == "HNE" || cmd == "HDE" || cmd == "HSE")
		{
			int slot = this.messageGameWaitParaCnt;
			this.messageGameWaitPara[slot].cmd = cmd;
			this.messageGameWaitPara[slot].idx = dat;
			this.messageGameWaitParaCnt++;
		}
		else if (cmd == "WIN")
		{
			this.isHideWindowMessageGameWait = (dat == 0);
		}
		else
		{
			int last = this.messageGameWaitParaCnt - 1;
			this.messageGameWaitPara[last].dat = dat;
		}
	}

	/// <summary>
	/// All conditions must pass. Any failure sets scr_hensu[276] to 1, and nothing here sets it
	/// back.
	/// </summary>
	private void procMessageGameWait(gameSystem.GameLib app)
	{
		this.actMessageGameWait = true;
		bool all_ok = true;
		for (int i = 0; i < this.messageGameWaitParaCnt; i++)
		{
			string cmd = this.messageGameWaitPara[i].cmd;
			int idx = this.messageGameWaitPara[i].idx;
			int dat = this.messageGameWaitPara[i].dat;
			if (!this.checkScrFlgScrHensu(app, cmd, idx, dat))
			{
				all_ok = false;
			}
		}
		if (!all_ok)
		{
			app.scr_hensu[276] = 1;
		}
	}

	/// <summary>
	/// Unless the window was hidden, sets bit 8 of cptDrw before resetting the wait state.
	/// </summary>
	private void exitMessageGameWait(gameSystem.GameLib app)
	{
		if (this.actMessageGameWait)
		{
			if (!this.isHideWindowMessageGameWait)
			{
				app.cptDrw |= 8;
			}
			this.initMessageGameWait(app);
		}
	}

	private bool isHideMessageWindow(gameSystem.GameLib app)
	{
		bool result = false;
		if (this.actMessageGameWait)
		{
			result = this.isHideWindowMessageGameWait;
		}
		return result;
	}

	/// <summary>
	/// F commands test flg_chk_data_get and H commands test hensu_chk_data_get. ON/OFF test bit 0,
	/// EQ and NE test equality, DE means at least dat and SE at most dat. Example: HDE with value 5
	/// and dat 3 passes. Unknown commands pass.
	/// </summary>
	private bool checkScrFlgScrHensu(gameSystem.GameLib app, string cmd, int idx, int dat)
	{
		bool result = true;
		if (cmd == "FON")
		{
			if ((this.flg_chk_data_get(app, idx, dat) & 1) == 0)
			{
				result = false;
			}
		}
		else if (cmd == "FOF")
		{
			if ((this.flg_chk_data_get(app, idx, dat) & 1) != 0)
			{
				result = false;
			}
		}
		else if (cmd == "FEQ")
		{
			if (this.flg_chk_data_get(app, idx, dat) != dat)
			{
				result = false;
			}
		}
		else if (cmd == "FDE")
		{
			if (this.flg_chk_data_get(app, idx, dat) < dat)
			{
				result = false;
			}
		}
		else if (cmd == "FSE")
		{
			if (this.flg_chk_data_get(app, idx, dat) > dat)
			{
				result = false;
			}
		}
		else if (cmd == "HEQ")
		{
			if (this.hensu_chk_data_get(app, idx, dat) != dat)
			{
				result = false;
			}
		}
		else if (cmd == "HNE")
		{
			if (this.hensu_chk_data_get(app, idx, dat) == dat)
			{
				result = false;
			}
		}
		else if (cmd == "HDE")
		{
			if (this.hensu_chk_data_get(app, idx, dat) < dat)
			{
				result = false;
			}
		}
		else if (cmd == "HSE")
		{
			if (this.hensu_chk_data_get(app, idx, dat) > dat)
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the widest string width, or 0 for an empty array.
	/// </summary>
	private int getStringsWidth(string[] str)
	{
		int max_w = 0;
		for (int i = 0; i < str.Length; i++)
		{
			int str_width = this.get_str_width(str[i]);
			if (max_w < str_width)
			{
				max_w = str_width;
			}
		}
		return max_w;
	}

	public int fix_div(int x, int y)
	{
		return (int)(x * _KEY_DIR_SC_UP / y);
	}

	public int fix_mul(int x, int y)
	{
		// Multiplies in 64 bits before dividing by BFIXED, so the product does not overflow int
		// first.
		return (int)((long)x * (long)y / BFIXED);
	}

	/// <summary>
	/// For |x| above one, the argument is replaced by fix_div(one, x). The reduced value is then
	/// subtracted from fix_div(pi, 8192), negated on the negative side. The loop builds a
	/// three-level fraction from i=3 down to 1, each level's denominator including the previous
	/// frac, and the base value is x / (one + frac).
	/// </summary>
	public int _atan(int x)
	{
		int pi = 12867;
		int one = 4096;
		int sgn;
		if (x > one)
		{
			sgn = 1;
			x = this.fix_div(one, x);
		}
		else if (x < -one)
		{
			sgn = -1;
			x = this.fix_div(one, x);
		}
		else
		{
			sgn = 0;
		}
		int frac = 0;
		for (int i = 3; i >= 1; i--)
		{
			int top = this.fix_mul(i << KEY_DIR_SC_UP, i << KEY_DIR_SC_UP);
			top = this.fix_mul(top, x);
			top = this.fix_mul(top, x);
			int y = this.fix_mul(8192, i << KEY_DIR_SC_UP) + 4096 + frac;
			frac = this.fix_div(top, y);
		}
		int result;
		if (sgn > 0)
		{
			result = this.fix_div(pi, 8192) - this.fix_div(x, one + frac);
		}
		else if (sgn < 0)
		{
			result = -this.fix_div(pi, 8192) - this.fix_div(x, one + frac);
		}
		else
		{
			result = this.fix_div(x, one + frac);
		}
		return result;
	}

	/// <summary>
	/// Zero input gives 0, the y axis gives ±pi/2 and the negative x axis gives pi. Other cases use
	/// _atan of y/x, shifted by pi in the left-hand quadrants.
	/// </summary>
	public int _atan2(int y, int x)
	{
		int ang = 0;
		int pi = 12867;
		if (x == 0 && y == 0)
		{
			ang = 0;
		}
		else if (x == 0)
		{
			if (y > 0)
			{
				ang = pi / 2;
			}
			else
			{
				ang = -pi / 2;
			}
		}
		else if (y == 0 && x < 0)
		{
			ang = pi;
		}
		else
		{
			int ratio = this.fix_div(y, x);
			if (y > 0 && x > 0)
			{
				ang = this._atan(ratio);
			}
			else if (y > 0 && x < 0)
			{
				ang = this._atan(ratio) + pi;
			}
			else if (y < 0 && x < 0)
			{
				ang = -(this._atan(-ratio) + pi);
			}
			else
			{
				ang = -this._atan(-ratio);
			}
		}
		return ang;
	}

	/// <summary>
	/// Turns the direction from point 1 to point 2 into an index 0..4095. The deltas are scaled by
	/// 10, negative angles are lifted by search_fixpi*2, half the divisor is added to round, and
	/// the result is clamped to 4095.
	/// </summary>
	public int search_deg4096(int x1, int y1, int x2, int y2)
	{
		int i;
		int scale = 100;
		int div = this.search_fixpi * scale / 128 / KEY_DIR_2;
		int ang = this._atan2((y2 - y1) * 10, (x2 - x1) * 10);
		if (ang < 0)
		{
			ang = this.search_fixpi * 2 + ang;
		}
		i = (ang * scale + div / 2) / div;
		if (i >= 4096)
		{
			i = 4095;
		}
		return i;
	}

	public int get_distance(int x1, int y1, int x2, int y2)
	{
		return this.get_sqrt((long)((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)));
	}

	/// <summary>
	/// Values of 1 or less come back unchanged. Otherwise the update repeats until a step fails to
	/// lower the value.
	/// </summary>
	public int get_sqrt(long r)
	{
		long val = r - 1L;
		if (val > 0L)
		{
			long prev;
			long next;
			do
			{
				long tmp = r;
				prev = tmp;
				next = (val / r + r) / 2L;
				r = next;
			}
			while (prev > next);
		}
		return (int)r;
	}

	private void btl_chr_work_init()
	{
		for (int i = 0; i < KEY_DIR_SC_UP; i++)
		{
			this.gameLibWork.btl_chr_pos[i] = 0;
			this.gameLibWork.btl_chr_down_x[i] = 0;
			this.gameLibWork.btl_chr_down_y[i] = 0;
			this.gameLibWork.btl_chr_top_y[i] = 0;
			this.gameLibWork.btl_chr_cen_x[i] = 0;
			this.gameLibWork.btl_chr_cen_y[i] = 0;
		}
	}

	private void i3d_flush()
	{
	}

	private int pos_x_get(int idx, int x)
	{
		// Only player indices below btl_ply_max in position 2 are shifted by KEY_DIR_29.
		if (idx < this.gameLibWork.btl_ply_max && this.gameLibWork.btl_chr_pos[idx] == 2)
		{
			x += KEY_DIR_29;
		}
		return x;
	}

	private int pos_y_get(int idx, int y)
	{
		return y;
	}

	private void camera_ofs_set(int ofs_x, int spd)
	{
		this.shared_data.btl_scr_ofs_x_sub = ofs_x;
		this.shared_data.btl_scr_ofs_spd = spd;
		// A speed of 0 is stored as 1.
		if (this.shared_data.btl_scr_ofs_spd == 0)
		{
			this.shared_data.btl_scr_ofs_spd = 1;
		}
	}

	private void efe_init(int buff_no)
	{
		// efe_no -1 marks the slot free. efe_req uses that to find slots and efe_control uses it
		// to skip them.
		this.shared_data.efe_buff_data_efe_no[buff_no] = -1;
		this.shared_data.efe_buff_data_x[buff_no] = 0;
		this.shared_data.efe_buff_data_y[buff_no] = 0;
		this.shared_data.efe_buff_data_z[buff_no] = 0;
		this.efe_buff_data_mode[buff_no] = 0;
		this.efe_buff_data_act_mode[buff_no] = 0;
		this.efe_buff_data_efe_file_no[buff_no] = -1;
		this.efe_buff_data_size[buff_no] = 1f;
	}

	/// <summary>
	/// Frees all 200 slots and resets the request counter and search start.
	/// </summary>
	private void efe_all_reset(int bmp_st, int cut_st)
	{
		for (int i = 0; i < 200; i++)
		{
			this.efe_init(i);
		}
		this.shared_data.effect_req_cnt = 0;
		this.shared_data.efe_req_idx_start = 0;
	}

	private void effect_req_cnt_reset()
	{
		this.shared_data.effect_req_cnt = 0;
	}

	private int efe_req(int efe_file_no, int efe_no, int x, int y, int z, int mode, int wait, int pal, float size, Vector3 tag, Vector3 tag2)
	{
		// The search starts at efe_req_idx_start, and that start is reset to 0 at once, so it
		// applies to a single request. Slots below it are not searched. -1 means no free slot.
		int i = this.shared_data.efe_req_idx_start;
		this.shared_data.efe_req_idx_start = 0;
		while (i < 200)
		{
			if (this.shared_data.efe_buff_data_efe_no[i] == -1)
			{
				this.efe_init(i);
				this.shared_data.efe_buff_data_efe_no[i] = (short)efe_no;
				this.shared_data.efe_buff_data_x[i] = (short)x;
				this.shared_data.efe_buff_data_y[i] = (short)y;
				this.shared_data.efe_buff_data_z[i] = (short)z;
				this.efe_buff_data_mode[i] = (sbyte)mode;
				this.efe_buff_data_efe_file_no[i] = (short)efe_file_no;
				this.efe_buff_data_mk_wait[i] = (short)wait;
				this.efe_buff_hatudou_pos[i] = tag;
				this.efe_buff_target_pos[i] = tag2;
				this.efe_buff_data_size[i] = size;
				this.efe_buff_data_act_mode[i] = (sbyte)pal;
				this.shared_data.efe_buff_data_flg[i] = 0;
				this.shared_data.effect_req_cnt ++;
				// Only effect numbers under 5000 raise req_efe_idx, which efe_control reads to
				// keep effects alive.
				if (efe_no < 5000)
				{
					this.req_efe_idx++;
				}
				return i;
			}
			i++;
		}
		return -1;
	}

	private void efe_kill(int buff_no)
	{
		// -1, the failed-request value, is ignored. The count never drops below 0.
		if (buff_no != -1)
		{
			this.efe_init(buff_no);
			if (this.shared_data.effect_req_cnt > 0)
			{
				this.shared_data.effect_req_cnt -= 1;
			}
		}
	}

	private void efe_control()
	{
		this.shared_data.now_effect_draw_flg = 0;
		this.shared_data.efe_chr_draw_flg = 0;
		for (int i = 0; i < 200; i++)
		{
			if (this.shared_data.efe_buff_data_efe_no[i] != -1)
			{
				// With no pending requests, each active slot is killed unless req_efe_idx2 is
				// positive. In that case only battle_efe_idx is set to -1 and the slot stays. Any
				// pending request marks an effect as drawing this frame.
				if (this.req_efe_idx <= 0)
				{
					if (this.req_efe_idx2 > 0)
					{
						Glb.Wk.game_system.gameLibWork.battle_efe_idx = -1;
					}
					else
					{
						this.efe_kill(i);
						this.req_efe_idx2 = 0;
					}
					this.req_efe_idx = 0;
				}
				else
				{
					this.shared_data.now_effect_draw_flg = 1;
				}
			}
		}
	}
}
