using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// chk_map_no picks the mode. -2 builds monster_life_tbl once and then scans every map. -1
	/// scans every map. A non-negative value scans that one map and collects its distinct monsters
	/// into map_set_monster_tbl. Any other negative value scans map -chk_map_no without calling
	/// get_btl_no_setting_monster.
	/// </summary>
	private void btl_monster_map_chk(gameSystem.GameLib app, int chk_map_no = -1)
	{
		int num2;
		int num3 = 0;
		int[] array2 = new int[100];
		int[] array3 = new int[100];
		int[] array4 = new int[100];
		int num5 = 0;
		bool flag = false;
		this.map_to_scr_init();
		bool flag2 = true;
		if (chk_map_no == -2)
		{
			if (this.monster_life_tbl != null)
			{
				return;
			}
			chk_map_no = -1;
			flag = true;
			this.monster_life_tbl = null;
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
			flag2 = false;
			chk_map_no *= -1;
		}
		this.map_set_monster_tbl_cnt = 0;
		int num7;
		int num8;
		if (chk_map_no == -1)
		{
			// A full scan starts at map 2, so maps 0 and 1 are never scanned.
			num7 = 2;
			num8 = gameSystem.map_ptn_file_tbl.GetLength(0);
			num5 = 0;
		}
		else
		{
			num7 = chk_map_no;
			num8 = chk_map_no + 1;
			num5 = 1;
		}
		for (int j = num7; j < num8; j++)
		{
			int num9 = this.map_idx_get(app, j, 0);
			if (flag2)
			{
				this.get_btl_no_setting_monster(app, -num9);
			}
			num3 = 0;
			int num10 = 0;
			int num11 = 0;
			int num12 = 0;
			int num13 = 0;
			int num14 = this.map_data_read(app, 5, num9, app.any_buff);
			// A map with 4 bytes or fewer of data is skipped.
			if (num14 > 4)
			{
				if (num14 > 0)
				{
					// Column count from bytes 0-1 and row count from bytes 2-3, each a low byte
					// plus a high byte times SYS_KEY_BUTTON_ON.
					num11 = (short)((app.any_buff[0] & 255) + (app.any_buff[1] & 255) * SYS_KEY_BUTTON_ON);
					num12 = (short)((app.any_buff[2] & 255) + (app.any_buff[3] & 255) * SYS_KEY_BUTTON_ON);
				}
				int k = 4;
				// Both loops also stop at the end of the read data, so a short buffer ends the
				// scan early.
				for (int num15 = num13; k < num14 && num15 < num12 + num13; num15++)
				{
					for (int num16 = num10; k < num14 && num16 < num11 + num10; num16++)
					{
						int num17 = (int)(app.any_buff[k++] & 255) & 255;
						// 255 marks a cell with no group; group ids beyond the table are skipped.
						if (num17 != 255)
						{
							if (num17 >= this.map_monster_group_tbl.Length)
							{
								continue;
							}
							for (int l = 0; l < this.map_monster_group_tbl[num17].Length; l++)
							{
								int num18 = this.map_monster_group_tbl[num17][l];
								if (num18 != -1)
								{
									// A group has at most four members; -1 is an empty member.
									for (int m = 0; m < 4; m++)
									{
										if (m >= this.monster_group_tbl[num18].Length)
										{
											break;
										}
										int num19 = this.monster_group_tbl[num18][m];
										if (num19 != -1)
										{
											if (flag)
											{
												if (num19 < this.monster_dat_tbl2.GetLength(0))
												{
													this.monster_life_all_cnt++;
													this.monster_life_cnt_tbl[num19]++;
													if (this.monster_life_tbl[num19] == -1)
													{
														// A monster whose home value (column 5) is in this
														// list gets 1000 plus its home map index instead of
														// a screen number. Values of 1000 or more mark the
														// entry so the check at 155 leaves it alone, and the
														// loop at 250 subtracts the 1000 again.
														int[] array5 = new int[]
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
														if (this.monster_dat_tbl2[num19][5] == -1)
														{
															this.monster_life_tbl[num19] = (short)this.map_to_scr(num9);
														}
														else
														{
															int num20 = 0;
															while (num20 < array5.Length)
															{
																if (this.monster_dat_tbl2[num19][5] == array5[num20])
																{
																	// 10000 ends the search and flags a match; after ++
																	// it is still at least 10000.
																	num20 = 10000;
																}
																num20++;
															}
															if (num20 >= 10000)
															{
																this.monster_life_tbl[num19] = (short)(1000 + (short)this.map_idx_get(app, this.monster_dat_tbl2[num19][5], 0));
															}
															else
															{
																this.monster_life_tbl[num19] = (short)this.map_to_scr(num9);
															}
														}
													}
													else if (this.scr_map_chg_tbl[this.map_idx_get(app, this.monster_dat_tbl2[num19][5], 0)] == num9 && this.monster_life_tbl[num19] < 1000)
													{
														this.monster_life_tbl[num19] = (short)this.map_to_scr(num9);
													}
												}
											}
											else if (num5 != 0)
											{
												// Keeps each monster id once, in first-seen order.
												for (num2 = 0; num2 < this.map_set_monster_tbl_cnt; num2++)
												{
													if (this.map_set_monster_tbl[num2] == num19)
													{
														break;
													}
												}
												if (num2 >= this.map_set_monster_tbl_cnt)
												{
													this.map_set_monster_tbl[this.map_set_monster_tbl_cnt] = num19;
													this.map_set_monster_tbl_cnt++;
												}
											}
											else if (this.map_idx_get(app, this.monster_dat_tbl2[num19][5], 0) != num9)
											{
												for (num2 = 0; num2 < num3; num2++)
												{
													if (array2[num2] == num19)
													{
														break;
													}
												}
												if (num2 >= num3)
												{
													if (this.map_atr_file_table.Length < this.map_idx_get(app, this.monster_dat_tbl2[num19][5], 0))
													{
														continue;
													}
													if (this.monster_dat_tbl2[num19][5] == -1)
													{
														array2[num3] = num19;
														array3[num3] = num17;
														array4[num3] = this.monster_dat_tbl2[num19][5];
														num3++;
													}
													else if (this.map_atr_file_table[num9][0] != this.map_atr_file_table[this.map_idx_get(app, this.monster_dat_tbl2[num19][5], 0)][0])
													{
														int num21 = 0;
														for (int n = 0; num21 == 0 && n < this.map_not_set_monster_tbl_cnt; n++)
														{
															if (this.map_not_set_monster_tbl[n] == num19)
															{
																num21 = 1;
															}
														}
														if (num21 == 0)
														{
															array2[num3] = num19;
															array3[num3] = num17;
															array4[num3] = this.monster_dat_tbl2[num19][5];
															num3++;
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
				if (flag && j == num8 - 1)
				{
					int num22 = this.monster_dat_tbl2.GetLength(0);
					if (this.monster_life_all_cnt > 0)
					{
						for (num9 = 0; num9 < num22; num9++)
						{
							// The count is masked to 16 bits, so a value that wrapped negative
							// still counts as positive. It is then rounded up to hundreds, e.g.
							// 250 becomes 3 and then rises to 10 by the band rule below.
							this.monster_life_cnt_tbl[num9] = (short)(((int)(this.monster_life_cnt_tbl[num9] & ushort.MaxValue) + 99) / 100);
							if (this.monster_life_cnt_tbl[num9] > 0 && this.monster_life_cnt_tbl[num9] < 10)
							{
								this.monster_life_cnt_tbl[num9] = 10;
							}
							else if (this.monster_life_cnt_tbl[num9] > 0 && this.monster_life_cnt_tbl[num9] < KEY_DIR_16)
							{
								this.monster_life_cnt_tbl[num9] = (short)KEY_DIR_6;
							}
							else
							{
								this.monster_life_cnt_tbl[num9] = (short)KEY_DIR_16;
							}
						}
					}
				}
				if (flag && j == num8 - 1)
				{
					for (num9 = 0; num9 < this.monster_life_tbl.GetLength(0); num9++)
					{
						if (this.monster_life_tbl[num9] >= 1000)
						{
							this.monster_life_tbl[num9] = (short)((int)this.monster_life_tbl[num9] - 1000);
						}
					}
				}
		}
	}

	private gameSystem.SetumeiWinTbl getSetumeiWinTbl(int num)
	{
		gameSystem.SetumeiWinTbl result = null;
		gameSystem.SetumeiWinTbl[] jpnSetumeiWinTbl = this.JpnSetumeiWinTbl;
		// Out-of-range numbers give null instead of throwing.
		if (num >= 0 && num < jpnSetumeiWinTbl.Length)
		{
			result = jpnSetumeiWinTbl[num];
		}
		return result;
	}

	private gameSystem.SetumeiWinTbl cloneSetumeiTbl(int num)
	{
		gameSystem.SetumeiWinTbl result = null;
		gameSystem.SetumeiWinTbl[] jpnSetumeiWinTbl = this.JpnSetumeiWinTbl;
		if (num >= 0 && num < jpnSetumeiWinTbl.Length)
		{
			result = jpnSetumeiWinTbl[num].CloneWinTbl();
		}
		return result;
	}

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

	private gameSystem.SetumeiWinCtrl getClassSetumeiWinCtrl(gameSystem.GameLib app, int num, bool make)
	{
		int num2 = -1;
		for (int i = 0; i < 2; i++)
		{
			gameSystem.SetumeiWinCtrl setumeiWinCtrl = this.workSetumeiWinCtrl[i];
			if (setumeiWinCtrl != null)
			{
				// With make, the first free slot (num -1) is remembered, but a slot already
				// holding num wins. Without make only an exact match is returned, or null.
				if (make && num2 == -1 && setumeiWinCtrl.num == -1)
				{
					num2 = i;
				}
				else if (setumeiWinCtrl.num == num)
				{
					num2 = i;
					break;
				}
			}
		}
		gameSystem.SetumeiWinCtrl result = null;
		if (num2 != -1)
		{
			result = this.workSetumeiWinCtrl[num2];
		}
		return result;
	}

	private void setSetumeiWinCtrl(gameSystem.GameLib app, int[] para, int cnt, int ofx = 0)
	{
		// At least two parameters are needed, and para[0] is the table number. Nothing is set when
		// both slots hold other numbers.
		if (cnt >= 2)
		{
			gameSystem.SetumeiWinCtrl classSetumeiWinCtrl = this.getClassSetumeiWinCtrl(app, para[0], true);
			if (classSetumeiWinCtrl != null)
			{
				classSetumeiWinCtrl.set(para, cnt, ofx);
			}
		}
	}

	private void clearSetumeiWinCtrl(gameSystem.GameLib app, int num)
	{
		gameSystem.SetumeiWinCtrl classSetumeiWinCtrl = this.getClassSetumeiWinCtrl(app, num, false);
		if (classSetumeiWinCtrl != null)
		{
			classSetumeiWinCtrl.clear();
		}
	}

	private void checkClearSetumeiWinCtrl(gameSystem.GameLib app)
	{
		for (int i = 0; i < 2; i++)
		{
			gameSystem.SetumeiWinCtrl setumeiWinCtrl = this.workSetumeiWinCtrl[i];
			if (setumeiWinCtrl != null)
			{
				bool flag = false;
				int type = setumeiWinCtrl.type;
				// Only type 0 windows are cleared here.
				if (type == 0)
				{
					flag = true;
				}
				if (flag)
				{
					setumeiWinCtrl.clear();
				}
			}
		}
	}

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

	private void getSetumeiWinItem(gameSystem.GameLib app, int item_tbl_no)
	{
		this.battle_get_item = null;
		// item_tbl_no must be in range, because the clone is null otherwise and is not checked.
		this.battle_get_item = this.cloneSetumeiTbl(item_tbl_no);
		this.result_battle_get_item = null;
		this.result_battle_get_item = new gameSystem.SetumeiWinTbl();
		int num = 0;
		// Each of the 8 entries wins when srnd % 100 is below its odds, so odds of 30 win for 30
		// of the 100 remainders. Winners are packed at the front with odds 100; the remaining
		// slots get odds 0.
		for (int i = 0; i < 8; i++)
		{
			int num2 = this.battle_get_item.rnd[i];
			if (num2 > 0 && this.srnd(app) % 100 < num2)
			{
				this.result_battle_get_item.rnd[num] = 100;
				this.result_battle_get_item.item[num] = this.battle_get_item.item[i];
				num++;
			}
		}
		while (num < 8)
		{
			this.result_battle_get_item.rnd[num] = 0;
			num++;
		}
	}

	/// <summary>
	/// Call only after getSetumeiWinItem; one of each winning item is granted.
	/// </summary>
	private void setResultSetumeiWinItem(gameSystem.GameLib app)
	{
		for (int i = 0; i < 8; i++)
		{
			int num = this.result_battle_get_item.rnd[i];
			if (num > 0)
			{
				this.item_chk(app, this.result_battle_get_item.item[i], 1);
			}
		}
	}

	private void drawSetumeiWinCtrl(gameSystem.GameLib app, gameSystem.SetumeiWinCtrl wCtrl)
	{
		gameSystem.SetumeiWinTbl setumeiWinTbl = this.getSetumeiWinTbl(wCtrl.num);
		if (setumeiWinTbl != null)
		{
			int num = this.font_size;
			string[] array = this.item_nam_tbl;
			int x = wCtrl.x;
			int y = wCtrl.y;
			int width = wCtrl.w;
			int height = wCtrl.h;
			this.window_draw(app, x, y, width, height, 1, 5, 100);
			this.setFont(0, wCtrl.fsize - 4);
			this.__setColor(app, wCtrl.tcol);
			int num2 = wCtrl.tofy;
			int num3 = wCtrl.tady;
			for (int i = 0; i < setumeiWinTbl.title.Length; i++)
			{
				this.drawString_sub(app, setumeiWinTbl.title[i], x + width / 2, y + num2, 1);
				num2 += num3;
			}
			this.setFont(0, wCtrl.fsize - 8);
			this.__setColor(app, wCtrl.fcol);
			num2 = wCtrl.iofy;
			num3 = wCtrl.iady;
			for (int j = 0; j < setumeiWinTbl.item.Length; j++)
			{
				int num5 = setumeiWinTbl.item[j];
				// Only ids 0..699 with positive odds are listed, so skipped entries leave no gap.
				// Odds print right-aligned in three places, e.g. "  5%".
				if (num5 >= 0 && num5 < 700 && setumeiWinTbl.rnd[j] > 0)
				{
					string str = string.Format("{0,3}%", setumeiWinTbl.rnd[j]);
					int str_width = this.get_str_width(str);
					this.drawString_sub(app, array[num5], x + KEY_DIR_12, y + num2, 0);
					this.drawString_sub(app, str, x + width - (str_width + KEY_DIR_12), y + num2, 0);
					num2 += num3;
				}
			}
			// The caller's font size is restored.
			this.setFont(0, num);
		}
	}

	private int getScrSelWakuX()
	{
		int num = -this.screen_ofx;
		if (this.workSetumeiWinCtrl != null && this.workSetumeiWinCtrl.Length >= 2)
		{
			gameSystem.SetumeiWinCtrl setumeiWinCtrl = this.workSetumeiWinCtrl[0];
			if (setumeiWinCtrl != null && setumeiWinCtrl.num != -1 && num < setumeiWinCtrl.x + setumeiWinCtrl.w)
			{
				num = setumeiWinCtrl.x + setumeiWinCtrl.w;
			}
		}
		return num;
	}

	private int getScrSelWakuW()
	{
		int num = this.screen_width;
		if (this.workSetumeiWinCtrl != null && this.workSetumeiWinCtrl.Length >= 2)
		{
			gameSystem.SetumeiWinCtrl setumeiWinCtrl = this.workSetumeiWinCtrl[1];
			if (setumeiWinCtrl != null && setumeiWinCtrl.num != -1)
			{
				int scrSelWakuX = this.getScrSelWakuX();
				num = setumeiWinCtrl.x - scrSelWakuX;
			}
		}
		return num;
	}

	private void initBustupPosition(gameSystem.GameLib app)
	{
		this.clearUpdateBustupPosition();
	}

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
			// Remembers the other side for the next newcomer: pos 1 gives 2, pos 2 gives 1, pos 3
			// gives 2. Only positive positions change it.
			int num = 1 + (pos - 1 + 1) % 2;
			this.updateBustupPosion = num;
		}
	}

	private int getUpdateBustupPosition(gameSystem.GameLib app, int chrNum)
	{
		int num;
		if (this.charBusupPosion[chrNum] != -1)
		{
			num = this.charBusupPosion[chrNum];
		}
		else
		{
			// Without a remembered position, a character takes the pending alternate or 2 and
			// keeps it.
			num = ((this.updateBustupPosion <= 0) ? 2 : this.updateBustupPosion);
			this.setUpdateBustupPosition(app, chrNum, num);
		}
		return num;
	}

	/// <summary>
	/// True when pos is this character's own or no character has claimed it.
	/// </summary>
	private bool isUseCharBustupPosition(int chrNum, int pos)
	{
		bool flag = false;
		if (this.charBusupPosion[chrNum] == pos)
		{
			flag = true;
		}
		else
		{
			flag = true;
			for (int i = 0; i < this.charBusupPosion.Length; i++)
			{
				if (this.charBusupPosion[i] == pos)
				{
					flag = false;
					break;
				}
			}
		}
		return flag;
	}

	private int getBustupPosition(gameSystem.GameLib app, int chrNum, bool make)
	{
		int num = -1;
		int num3;
		int num4;
		num3 = (num4 = -1);
		// The scan runs from the highest slot down to 1, so slot 0 is never used. num4 is the
		// highest empty slot and num3 the highest empty slot no other character has claimed. A
		// slot already showing chrNum is returned at once.
		for (int i = app.bupImg.Length - 1; i >= 1; i--)
		{
			if (num4 == -1 && app.bupImg[i] == 0)
			{
				num4 = i;
			}
			if (num3 == -1 && app.bupImg[i] == 0)
			{
				if (this.isUseCharBustupPosition(chrNum, i))
				{
					num3 = i;
				}
			}
			else if ((int)app.bupImg[i] == chrNum)
			{
				num = i;
				break;
			}
		}
		// Fallback order: the character's remembered position while an unclaimed empty slot
		// exists, then that unclaimed slot, then any empty slot, then the alternating default.
		if (make && num == -1)
		{
			if (num3 != -1)
			{
				if (this.charBusupPosion[chrNum] != -1)
				{
					num = this.charBusupPosion[chrNum];
				}
				else
				{
					num = num3;
					this.setUpdateBustupPosition(app, chrNum, num);
				}
			}
			else if (num4 != -1)
			{
				num = num4;
				this.setUpdateBustupPosition(app, chrNum, num);
			}
			else
			{
				num = this.getUpdateBustupPosition(app, chrNum);
			}
		}
		return num;
	}

	private void changeBustupPosition(gameSystem.GameLib app, string str, int idx, ref int pos, ref int chr)
	{
		int[] array = new int[]
		{
			0,
			4,
			7
		};
		// str[idx] is the command character and the next two characters are the character number;
		// int.Parse throws if they are not digits.
		char c = str[idx];
		chr = int.Parse(str.Substring(idx + 1, 2));
		pos = -1;
		if (c >= '0' && c <= '9')
		{
			pos = (int)(c - KEY_DIR_SHARP);
			// Position 3 with character 0 resets every remembered position.
			if (pos == 3 && chr == 0 && this.updateBustupPosion != -1)
			{
				this.clearUpdateBustupPosition();
			}
		}
		else if (c == 'w')
		{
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
			// Letters other than 'w' add an offset that wraps modulo the three array entries to
			// the allocated position.
			int num = (int)(c - KEY_ALL_WORK_IDX) % array.Length;
			pos = this.getBustupPosition(app, chr, true);
			pos += num;
		}
	}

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

	private void checkHideScrWindow()
	{
		if (!this.isSetTimeHideScrWindow)
		{
			this.isSetTimeHideScrWindow = true;
		}
	}

	private void setHideScrWindow()
	{
		if (this.maxTimeHideScrWindow > 0)
		{
			// The countdown starts only when checkHideScrWindow armed it, and starting disarms it.
			// A maximum of 0 or less clears the state instead.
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

	private void procHideScrWindow()
	{
		// Counts down once per call; isHideScrWindow is true until it reaches 0.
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

	private void makeItemNumTbxTbl(gameSystem.GameLib app)
	{
		int num = 0;
		int num2 = (int)app.scr_hensu[KEY_DIR_1] & 65535;
		while (true)
		{
			// Walks the script from the 16-bit start in scr_hensu, stopping at the 254 terminator.
			// Entries past USER_KEY_BUTTON_MAX are dropped but the scan goes on.
			num2 = this.getIdxScrCode(app, num2, 255);
			if (num2 == -1)
			{
				break;
			}
			int byte_code = this.get_byte_code(app, num2);
			if (byte_code == KEY_DIR_SC_DN)
			{
				num2 = this.getIdxScrCode(app, num2, 236);
				if (num2 == -1)
				{
					break;
				}
				if (num < USER_KEY_BUTTON_MAX)
				{
					int itemNumScrData = this.getItemNumScrData(app, num2);
					this.itemNumTbxTbl[num] = itemNumScrData;
					num++;
					this.itemNumTbxTblMax = num;
				}
			}
		}
	}

	private int getItemNumScrData(gameSystem.GameLib app, int scrIdx)
	{
		int num = this.get_byte_code(app, scrIdx);
		int num2 = this.get_byte_code(app, scrIdx + 1);
		this.get_byte_code(app, scrIdx + 2);
		int num3;
		if (num == 5)
		{
			// Kind 5 maps to the fixed number 10000. Any other kind is an offset into
			// item_base_tbl.
			num3 = 10000;
		}
		else
		{
			num3 = this.item_base_tbl[num] + num2;
		}
		return num3;
	}

	private gameSystem.ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl(gameSystem.GameLib app, int num, int mode = 0)
	{
		gameSystem.ItemTbxPicChangeTbl result = null;
		if (mode == 0)
		{
			// In mode 0 num is a box index and is made relative to app.tboxIdx first.
			num -= app.tboxIdx;
		}
		int num2 = this.itemNumTbxTbl[num];
		for (int i = 0; i < this.itemTbxPicChangeTbl.Length; i++)
		{
			bool flag = false;
			gameSystem.ItemTbxPicChangeTbl itemTbxPicChangeTbl = this.itemTbxPicChangeTbl[i];
			// itemEd 0 means an exact match on itemSt; otherwise the range is itemSt inclusive to
			// itemEd exclusive. The first matching entry wins, and null means no match.
			if (itemTbxPicChangeTbl.itemEd == 0)
			{
				if (num2 == itemTbxPicChangeTbl.itemSt)
				{
					flag = true;
				}
			}
			else if (num2 >= itemTbxPicChangeTbl.itemSt && num2 < itemTbxPicChangeTbl.itemEd)
			{
				flag = true;
			}
			if (flag)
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

	private int int_Parse(string numStr)
	{
		int result;
		try
		{
			// Null or bad text yields 0, the same as "0".
			result = int.Parse(numStr);
		}
		catch
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns the index just past the first byte equal to code, or -1 if 254 is met first. code is
	/// tested before 254, so searching for 254 itself returns the index past it.
	/// </summary>
	private int getIdxScrCode(gameSystem.GameLib app, int scrIdx, int code)
	{
		while (true)
		{
			int num = this.get_byte_code(app, scrIdx);
			scrIdx++;
			if (num == code)
			{
				break;
			}
			if (num == 254)
			{
				scrIdx = -1;
				break;
			}
		}
		return scrIdx;
	}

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

	private void setParaMessageGameWait(gameSystem.GameLib app, string cmd, int dat)
	{
		if (cmd == "FON" || cmd == "FOF" || cmd == "FEQ" || cmd == "FDE" || cmd == "FSE" || cmd == "HEQ" || cmd == "HNE" || cmd == "HDE" || cmd == "HSE")
		{
			// At most two conditions, one per slot made in initMessageGameWait.
			int num = this.messageGameWaitParaCnt;
			this.messageGameWaitPara[num].cmd = cmd;
			this.messageGameWaitPara[num].idx = dat;
			this.messageGameWaitParaCnt++;
		}
		else if (cmd == "WIN")
		{
			this.isHideWindowMessageGameWait = (dat == 0);
		}
		else
		{
			// Any other command sets dat on the latest condition, so it must follow a condition
			// command.
			int num2 = this.messageGameWaitParaCnt - 1;
			this.messageGameWaitPara[num2].dat = dat;
		}
	}

	private void procMessageGameWait(gameSystem.GameLib app)
	{
		this.actMessageGameWait = true;
		bool flag = true;
		for (int i = 0; i < this.messageGameWaitParaCnt; i++)
		{
			string cmd = this.messageGameWaitPara[i].cmd;
			int idx = this.messageGameWaitPara[i].idx;
			int dat = this.messageGameWaitPara[i].dat;
			if (!this.checkScrFlgScrHensu(app, cmd, idx, dat))
			{
				flag = false;
			}
		}
		// Every condition must hold. A failure sets scr_hensu[276] to 1, and nothing here sets it
		// back to 0.
		if (!flag)
		{
			app.scr_hensu[276] = 1;
		}
	}

	private void exitMessageGameWait(gameSystem.GameLib app)
	{
		if (this.actMessageGameWait)
		{
			if (!this.isHideWindowMessageGameWait)
			{
				// Bit 8 of cptDrw is raised only when the window was not hidden during the wait.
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
		// An unknown command passes.
		return result;
	}

	private int getStringsWidth(string[] str)
	{
		int num = 0;
		for (int i = 0; i < str.Length; i++)
		{
			int str_width = this.get_str_width(str[i]);
			if (num < str_width)
			{
				num = str_width;
			}
		}
		return num;
	}

	public int fix_div(int x, int y)
	{
		// y must be nonzero; integer division by zero throws.
		return (int)(x * _KEY_DIR_SC_UP / y);
	}

	public int fix_mul(int x, int y)
	{
		// Widened to long so the product cannot overflow before scaling; the result is truncated
		// toward zero.
		return (int)((long)x * (long)y / BFIXED);
	}

	public int _atan(int x)
	{
		int num = 12867;
		int num2 = 4096;
		int num3;
		// For |x| above 4096 the argument is inverted and the result is offset by fix_div(12867,
		// 8192), taking the sign of x.
		if (x > num2)
		{
			num3 = 1;
			x = this.fix_div(num2, x);
		}
		else if (x < -num2)
		{
			num3 = -1;
			x = this.fix_div(num2, x);
		}
		else
		{
			num3 = 0;
		}
		int num4 = 0;
		// The fraction is built innermost-first, i = 3 down to 1, each level dividing by the
		// deeper level's result.
		for (int i = 3; i >= 1; i--)
		{
			int num5 = this.fix_mul(i << KEY_DIR_SC_UP, i << KEY_DIR_SC_UP);
			num5 = this.fix_mul(num5, x);
			num5 = this.fix_mul(num5, x);
			int y = this.fix_mul(8192, i << KEY_DIR_SC_UP) + 4096 + num4;
			num4 = this.fix_div(num5, y);
		}
		int result;
		if (num3 > 0)
		{
			result = this.fix_div(num, 8192) - this.fix_div(x, num2 + num4);
		}
		else if (num3 < 0)
		{
			result = -this.fix_div(num, 8192) - this.fix_div(x, num2 + num4);
		}
		else
		{
			result = this.fix_div(x, num2 + num4);
		}
		return result;
	}

	public int _atan2(int y, int x)
	{
		int num = 0;
		int num2 = 12867;
		// Axis cases are handled before dividing, so fix_div never gets x = 0. y = 0 with x > 0
		// falls through to the general case.
		if (x == 0 && y == 0)
		{
			num = 0;
		}
		else if (x == 0)
		{
			if (y > 0)
			{
				num = num2 / 2;
			}
			else
			{
				num = -num2 / 2;
			}
		}
		else if (y == 0 && x < 0)
		{
			num = num2;
		}
		else
		{
			int y2 = this.fix_div(y, x);
			if (y > 0 && x > 0)
			{
				num = this._atan(y2);
			}
			else if (y > 0 && x < 0)
			{
				num = this._atan(y2) + num2;
			}
			else if (y < 0 && x < 0)
			{
				num = -(this._atan(-y2) + num2);
			}
			else
			{
				num = -this._atan(-y2);
			}
		}
		return num;
	}

	public int search_deg4096(int x1, int y1, int x2, int y2)
	{
		int i;
		int num = 100;
		int num2 = this.search_fixpi * num / 128 / KEY_DIR_2;
		int num3 = this._atan2((y2 - y1) * 10, (x2 - x1) * 10);
		// Negative angles are shifted up by 2 * search_fixpi. Adding half the divisor rounds to
		// nearest, and the clamp keeps the result in 0..4095.
		if (num3 < 0)
		{
			num3 = this.search_fixpi * 2 + num3;
		}
		i = (num3 * num + num2 / 2) / num2;
		if (i >= 4096)
		{
			i = 4095;
		}
		return i;
	}

	public int get_distance(int x1, int y1, int x2, int y2)
	{
		// Integer square root by Newton steps on r-1. For 10 the steps are 5, 3, 3, giving 3. For
		// 16 they are 8, 4, 3, 4, and the loop stops at 4. Inputs of 1 or less are returned
		// unchanged.
		return this.get_sqrt((long)((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)));
	}

	public int get_sqrt(long r)
	{
		long num = r - 1L;
		if (num > 0L)
		{
			long num2;
			long num4;
			do
			{
				long num3 = r;
				num2 = num3;
				num4 = (num / r + r) / 2L;
				r = num4;
			}
			while (num2 > num4);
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
		// Only player entries at position 2 are shifted.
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
		// Speed is never stored as 0; 0 becomes 1.
		if (this.shared_data.btl_scr_ofs_spd == 0)
		{
			this.shared_data.btl_scr_ofs_spd = 1;
		}
	}

	private void efe_init(int buff_no)
	{
		this.shared_data.efe_buff_data_efe_no[buff_no] = -1;
		this.shared_data.efe_buff_data_x[buff_no] = 0;
		this.shared_data.efe_buff_data_y[buff_no] = 0;
		this.shared_data.efe_buff_data_z[buff_no] = 0;
		this.efe_buff_data_mode[buff_no] = 0;
		this.efe_buff_data_act_mode[buff_no] = 0;
		this.efe_buff_data_efe_file_no[buff_no] = -1;
		this.efe_buff_data_size[buff_no] = 1f;
	}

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
		// The search starts at efe_req_idx_start, and the start is reset to 0, so only this one
		// request begins later. Free slots below the start are not examined, and the result is -1
		// if none is free from there.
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
				// Only effect numbers below 5000 count toward req_efe_idx.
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
		// -1 is ignored, so efe_req's failure result can be passed straight in. The request count
		// never drops below 0.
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
				// Once req_efe_idx falls to 0 or below, live effects are killed. The exception is
				// a positive req_efe_idx2: then the effects are kept and only battle_efe_idx is
				// cleared.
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
