/*
 * Runs one frame of input handling for the customise menu as a state machine kept entirely in
 * fields of the GameLib instance. selEqu 0 picks a group (selGrp 0 to 2) and a character, and
 * selEqu 1 picks one owned entry from have_item_list in a six-per-page, two-column grid. Any other
 * selEqu value hands control to the group's list, whose sub-state lives in selSys. In every list,
 * touch flicks and page-window taps are resolved first, and keys are read only when neither
 * reported anything. Totals such as shop_all_price, custom_add_exp and slot_param_lv are cleared
 * when an owned entry is confirmed and are then updated as list entries change.
 */
using UnityEngine;
using System;


public partial class gameSystem
{
	/// <summary>
	/// Returns nothing. It reads app.joyCnt and app.joyTrg and works only by changing app fields,
	/// so the next call resumes from whatever state this one left.
	/// </summary>
	private void menu_custom_ctrl(GameLib app)
	{
		int ret;
		int tmp;
		int no;
		int a_s;
		int b_s;
		int c_s;
		int d_s;
		// i is the local confirm flag. It is set when a soft key taps the entry already under the
		// cursor, or picks a character or the second target directly, and it is tested together
		// with _KEY_DIR_SELECT so both paths share one confirm branch. It starts at 0 on each
		// call, so a confirm never carries into the next frame.
		int i = 0;
		int pow;
		int atk;
		int par;
		int par_s;
		int idx;
		int idx_r;
		int idx_s;
		int check_flag;
		// These are offsets subtracted from attack values before the wep_atk_upper_idx lookup. The
		// array is indexed by scr_hensu[269 + show_chr], so that value must stay within 0..3. The
		// entries evaluate to 100, 140, 180 and 220.
		int[] sys_pos = { 200 - 100, 240 - 100, 280 - 100, 320 - 100 };
		// This marks slot values a_s already merged for the current material, so each distinct a_s
		// is handled once per shop entry. a_s must stay below KEY_DIR_29.
		int[] slot_buff = new int[KEY_DIR_29];
		if (app.selEqu == 0)
		{
			// Soft-key picks are handled only while none of the direction bits or select are set
			// in joyCnt.
			if ((app.joyCnt & (0x01 | 0x08 | 0x40 | 0x80 | _KEY_DIR_SELECT)) == 0)//ロングチェック用
			{
				if ((app.joyTrg & (0x04000 | 0x08000 | 0x10000)) != 0)//+KEY-チェックはしない
				{
					// Picking a group this way leaves selOptSta untouched, so focus stays where it
					// was. The character selector is still re-initialised with the count for the
					// new group.
					tmp = get_sc_key_idx(app.joyTrg & (0x04000 | 0x08000 | 0x10000));
					if (tmp != app.selGrp)
					{
						snd_req_sub(app, KEY_DIR_8, 1);//カーソル
						app.selGrp = tmp;
					}
					// Group 2 offers 3 or 4 characters, depending on whether scr_hensu[KEY_DIR_6]
					// is below KEY_DIR_16. The other groups offer player_max.
					if (app.selGrp != (2))
					{
						sel_ctrl_init(app, 1, app.show_chr, app.player_max);
					}
					else
					{
						if (app.scr_hensu[KEY_DIR_6] < KEY_DIR_16)
						{
							sel_ctrl_init(app, 1, app.show_chr, 3);
						}
						else
						{
							sel_ctrl_init(app, 1, app.show_chr, 4);
						}
					}
				}
				else if ((app.joyTrg & (0x20000 | 0x40000 | 0x80000 | 0x100000 | 0x200000)) != 0)//+KEY-チェックはしない
				{
					// show_chr becomes the get_sc_key_idx result minus 3. Setting selOptSta and i
					// here makes the else branch below confirm in this same frame, because the
					// selOptSta test comes after this block.
					app.show_chr = (sbyte)(get_sc_key_idx(app.joyTrg & (0x20000 | 0x40000 | 0x80000 | 0x100000 | 0x200000)) - 3);
					app.selOptSta = 1;
					i = 1;
				}
			}
			// selOptSta 0 means the group column has focus. LR moves focus to the characters, and
			// up or down cycles selGrp through 0, 1, 2 with wrap-around, re-running sel_ctrl_init
			// each time.
			if (app.selOptSta == 0)
			{
				if ((app.joyCnt & (0x01 | 0x08)) != 0)//LR
				{
					snd_req_sub(app, KEY_DIR_8, 1);//カーソル
					app.selOptSta = 1;
				}
				else if ((app.joyCnt & (0x080)) != 0)//↑
				{
					snd_req_sub(app, KEY_DIR_8, 1);//カーソル
					app.selGrp--;
					if (app.selGrp < 0)
					{
						app.selGrp = 2;
					}
					if (app.selGrp != (2))
					{
						sel_ctrl_init(app, 1, app.show_chr, app.player_max);
					}
					else
					{
						if (app.scr_hensu[KEY_DIR_6] < KEY_DIR_16)
						{
							sel_ctrl_init(app, 1, app.show_chr, 3);
						}
						else
						{
							sel_ctrl_init(app, 1, app.show_chr, 4);
						}
					}
				}
				else if ((app.joyCnt & (0x040)) != 0)//↓
				{
					snd_req_sub(app, KEY_DIR_8, 1);//カーソル
					app.selGrp++;
					if (app.selGrp >= (3))
					{
						app.selGrp = 0;
					}
					if (app.selGrp != (2))
					{
						sel_ctrl_init(app, 1, app.show_chr, app.player_max);
					}
					else
					{
						if (app.scr_hensu[KEY_DIR_6] < KEY_DIR_16)
						{
							sel_ctrl_init(app, 1, app.show_chr, 3);
						}
						else
						{
							sel_ctrl_init(app, 1, app.show_chr, 4);
						}
					}
				}
			}
			else
			{
				// Confirming a character enters selEqu 1 with the owned-list cursor and page at 0
				// and the sub-state cleared. Groups 0 and 1 build the owned list from
				// scr_hensu[269 + show_chr], while group 2 passes show_chr itself.
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);//決定

					app.itemIdx = 0;
					app.itemIdxSta = 0;

					app.selEqu = 1;

					app.selSys = 0;
					app.genCnt = 0;
					app.selOpt = 0;
					app.lock_ani_wep_idx = -1;
					app.lock_ani_time = 0;
					if (app.selGrp != (2))
					{
						wep_list_set(app, app.scr_hensu[269 + app.show_chr]);
					}
					else
					{
						wep_list_set(app, app.show_chr);
					}
				}
				else
				{
					// sel_ctrl returns the new character. A held LR hands focus back to the group
					// column only when sel_ctrl left show_chr unchanged.
					tmp = app.show_chr;
					app.show_chr = (sbyte)sel_ctrl(app);
					if (tmp == app.show_chr)
					{
						if ((app.joyCnt & (0x01 | 0x08)) != 0)
						{
							snd_req_sub(app, KEY_DIR_8, 1);//カーソル
							app.selOptSta = 0;
						}
					}
				}
			}
		}
		else if (app.selEqu == 1)
		{
			// tmp becomes the first index of the last page. For 14 entries it is 14 / 6 * 6 = 12.
			// For exactly 12 entries that would be an empty page, so it drops to 6. With 0 entries
			// it becomes -6.
			tmp = app.have_item_list_max / 6 * 6;
			if (tmp == app.have_item_list_max)
			{
				tmp -= 6;
			}
			// menu_flick_chk returns 0 when no flick applies. Results 2 and 3 start a scroll to
			// the first or last page. Any nonzero result skips the key handling below for this
			// frame.
			ret = menu_flick_chk(app, app.itemIdxSta,
				tmp);
			if (ret == 0)
			{
				//0：ウィンドウ外タッチ
				//n>0：タッチしているウィンドウ番号確認
				ret = page_window_touch_ctrl(app, 480, 200 - 26, KEY_DIR_14
					, KEY_DIR_22, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6);
				// The page window receives the page count, rounded up (14 entries give 3 pages),
				// and the current page, and a positive result is a 1-based page number. Tapping
				// another page starts a scroll to it, and tapping the current page only resets the
				// window state.
				if (ret > 0)
				{
					if (ret - 1 != app.itemIdxSta / 6) {
						//ページ送りウィンドウタッチ
						//指定の項目idxに移動開始
						snd_req_sub(app, KEY_DIR_9, 1);
						menu_flick_set(app, (ret - 1), app.itemIdxSta, 6, 0);
					} else {
						page_window_touch_init(app);
					}
				}
			}
			else if (ret == 2)
			{
				//先頭に移動開始
				menu_flick_set(app, 0, app.itemIdxSta, 6, 1);
			}
			else if (ret == 3)
			{
				//最終ページに移動開始
				menu_flick_set(app, tmp / 6, app.itemIdxSta, 6, 1);
			}
			// ret is tested again because the page-window call may have overwritten it. A tapped
			// page window therefore also suppresses key input this frame.
			if (ret == 0)
			{
				if (app.have_item_list_max > 0)
				{
					if (((app.joyCnt & (0x01 | 0x08 | 0x40 | 0x80 | _KEY_DIR_SELECT)) == 0) && (app.joyTrg & (0x04000 | 0x08000 | 0x10000 | 0x20000 | 0x40000 | 0x80000)) != 0)
					{
						// Soft keys address the six visible cells relative to itemIdxSta. A second
						// tap on the cell already under the cursor confirms it.
						tmp = get_sc_key_idx(app.joyTrg & (0x04000 | 0x08000 | 0x10000 | 0x20000 | 0x40000 | 0x80000)) + app.itemIdxSta;
						if (app.itemIdx != tmp)
						{
							snd_req_sub(app, KEY_DIR_8, 1);//カーソル
							app.itemIdx = tmp;
						}
						else
						{
							i = 1;
						}
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);//決定
						// Groups 0 and 1 advance to the list state (selEqu 2) with every total and
						// the four slot levels cleared. Group 2 instead toggles a flag on the
						// owned entry and stays in this state.
						if (app.selGrp != 2)
						{
							app.menu_csr = 0;
							app.menu_idx_start = 0;

							app.selEqu = 2;
							app.selOpt = 0;
							app.selUse = 0;

							app.shop_all_price = 0;
							app.custom_add_exp = 0;
							app.custom_sub_exp = 0;
							app.custom_base_exp = 0;
							app.custom_base_lv = 0;
							for (tmp = 0; tmp < 4; tmp++)
							{
								app.slot_param_lv[tmp] = 0;
							}

							if (app.selGrp == 0)
							{
								app.menu_csr = 0;
								app.menu_idx_start = 0;
								// Filter -1 fills the list for group 0. The loop below walks the
								// first mnuMax entries of shop_item_list and precomputes, for
								// each, the experience it would add (custom_exp_list) and the
								// packed slot levels it would add (shop_price_list). Later toggles
								// then only add or subtract these values.
								wep_list_set2(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx], -1, 1);

								// Entry IDs at or above 0x96 read their parameter index from
								// scr_hensu[1694 + id - 0x96]. Lower IDs keep it in bits 8 to 15
								// of scr_hensu[1700 + id]. Every par lookup in this method uses
								// the same split.
								if (app.have_item_list[app.itemIdx] >= 0x96)
								{
									par = app.scr_hensu[1694 /*武器図鑑装備パラメータオプション2*/ + app.have_item_list[app.itemIdx] - 0x96];
								}
								else
								{
									par = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xff);
								}
								// Parameter 0 of the owned entry is stored as custom_base_exp and
								// parameter 1 as custom_base_lv. The level projection further down
								// starts from these.
								app.custom_base_exp = get_wep_param(app, par, 0);
								app.custom_base_lv = (short)get_wep_param(app, par, 1);
								app.shop_price_list[0] = 0;
								app.shop_buy_num_list[0] = 0;
								app.custom_exp_list[0] = 0;
								app.custom_add_lv = 0;
								for (tmp = 0; tmp < app.mnuMax; tmp++)
								{
									app.shop_price_list[tmp] = 0;
									app.shop_buy_num_list[tmp] = 0;
									app.custom_exp_list[tmp] = 0;
									for (idx_s = 0; idx_s < KEY_DIR_29; idx_s++)
									{
										slot_buff[idx_s] = 0;
									}
									// Both par_s and atk are read for each material. For low IDs,
									// atk is the low byte of the packed scr_hensu[1700 + id] word
									// plus 100, matching how idx_s is built for the owned entry.
									if (app.shop_item_list[tmp] >= 0x96)
									{
										par_s = app.scr_hensu[1694 /*武器図鑑装備パラメータオプション2*/ + app.shop_item_list[tmp] - 0x96];
										atk = app.scr_hensu[514 /*武器図鑑：威力参照用配列(100番台)*/ + app.shop_item_list[tmp] - 0x96];
									}
									else
									{
										par_s = (short)(app.scr_hensu[1700 + app.shop_item_list[tmp]] >> 8 & 0xff);
										atk = (short)(app.scr_hensu[1700 + app.shop_item_list[tmp]] & 0xff) + 100;
									}
									pow = get_wep_param(app, par_s, 1);
									if (pow >= 0)//x6
									{
										if (app.have_item_list[app.itemIdx] >= 0x96)
										{
											idx_s = app.scr_hensu[514 /*武器図鑑：威力参照用配列(100番台)*/ + app.have_item_list[app.itemIdx] - 0x96];
										}
										else
										{
											idx_s = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 100;
										}
										// idx_r and idx are the positions, in wep_atk_upper_idx,
										// of the material's and the owned entry's atk values after
										// subtracting sys_pos. Array.IndexOf gives -1 for a value
										// missing from the table. check_flag holds their
										// difference.
										idx_r = Array.IndexOf(wep_atk_upper_idx, atk - sys_pos[app.scr_hensu[269 + app.show_chr]]);
										idx = Array.IndexOf(wep_atk_upper_idx, idx_s - sys_pos[app.scr_hensu[269 + app.show_chr]]);
										check_flag = idx - idx_r;
										// Any distance lowers the gain by 3 percent per step,
										// because the negative branch adds a negative check_flag.
										// Example: pow 2, next requirement 100 and distance 2 give
										// 3 * 100 * 70 / 100 = 210, then 210 * 94 / 100 = 197.
										if (check_flag > 0)
										{
											app.custom_exp_list[tmp] = (pow + 1) * get_have_wep_next_exp(app, (int)app.shop_item_list[tmp]) * 70 / 100 * (100 - check_flag * 3) / 100;
										}
										else if (check_flag < 0)
										{
											app.custom_exp_list[tmp] = (pow + 1) * get_have_wep_next_exp(app, (int)app.shop_item_list[tmp]) * 70 / 100 * (100 + check_flag * 3) / 100;
										}
										else
										{
											app.custom_exp_list[tmp] = (pow + 1) * get_have_wep_next_exp(app, (int)app.shop_item_list[tmp]) * 70 / 100;
										}
										// A gain of zero or less is raised to 1, so each entry
										// with pow >= 0 adds at least 1.
										if (app.custom_exp_list[tmp] <= 0)
										{
											app.custom_exp_list[tmp] = 1;
										}
									}
									// From here check_flag is reused as the packed result, where
									// byte n holds the level added to slot n of the owned entry.
									check_flag = 0;
									for (b_s = 0; b_s < 4; b_s++)
									{
										// For each of the owned entry's parameters 10 to 13 whose
										// value is positive and not KEY_DIR_28,
										// chk_have_wep_slot_pos2 gives a bit mask of the
										// material's slots that match it.
										a_s = get_wep_param(app, par, 10 + b_s);
										if (a_s > 0 && a_s != KEY_DIR_28)
										{
											c_s = chk_have_wep_slot_pos2(app, app.shop_item_list[tmp], a_s);
											if (c_s != 0)
											{
												if (slot_buff[a_s] == 0)
												{
													slot_buff[a_s] = 1;
													d_s = 0;
													// d_s packs no / 5 into byte n for each matching
													// material slot whose parameter 2 + n is at least 5.
													// Example: no = 12 in slot 1 gives 2 << 8.
													for (idx_s = 0; idx_s < 4; idx_s++)
													{
														if ((c_s & (0x01 << idx_s)) != 0)
														{
															no = get_wep_param(app, par_s, 2 + idx_s);
															if (no >= 5)//属性共通 5以上
															{
																d_s = (0xff & (no / 5)) << (8 * idx_s) | d_s;
															}
														}
													}

													// Each matching slot of the owned entry then takes
													// the lowest non-zero byte still in d_s, stores it
													// at its own byte position in check_flag, and clears
													// that byte from d_s. Each material value is
													// therefore handed out once.
													c_s = chk_have_wep_slot_pos2(app, app.have_item_list[app.itemIdx], a_s);
													for (idx_s = 0; idx_s < 4; idx_s++)
													{
														if ((c_s & (0x01 << idx_s)) != 0)
														{
															for (idx = 0; idx < 4; idx++)
															{
																if (((d_s >> (8 * idx)) & 0xff) != 0)
																	break;
															}
															if (idx < 4)
															{
																check_flag = (((d_s >> (8 * idx)) & 0xff) << (8 * idx_s)) | check_flag;
																// The shift amount is 8 * idx masked by 0x0FFFFFFF,
																// which leaves 0, 8, 16 or 24 unchanged, so only
																// byte idx is cleared.
																d_s &= ~(0xff << ((8 * idx) & ~(((0x1 << 31) >> (4 - 1)))));
															}
														}
													}
												}
											}
										}
									}
									// When nothing matched, shop_price_list keeps the 0 set at the
									// top of the loop.
									if (check_flag != 0)
									{
										app.shop_price_list[tmp] = check_flag;
									}
								}
							}
							else
							{
								app.menu_csr = 0;
								app.menu_idx_start = 0;
								// Group 1 starts with filter 0, the same filter that selUse 0 maps
								// to in the filter cycling further down.
								wep_list_set2(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx], 0, 1);
							}
						}
						else
						{
							if (app.have_item_list[app.itemIdx] >= 0x96)
							{
								par = app.scr_hensu[1694 /*武器図鑑装備パラメータオプション2*/ + app.have_item_list[app.itemIdx] - 0x96];
							}
							else
							{
								par = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xff);
							}
							// (x + 1) & 1 flips parameter 14 between 0 and 1. Entries with a
							// non-zero parameter 14 are refused by the list handlers below and
							// skipped by select-all. lock_ani_wep_idx and lock_ani_time record
							// that parameter index with a count of 4.
							set_wep_param(app, par, 14, get_wep_param(app, par, 14) + 1 & 1);
							app.lock_ani_wep_idx = (short)par;
							app.lock_ani_time = 4;
						}
					}
					else
					{
						tmp = app.itemIdx;
						// item_csr_ctrl3 moves the cursor over a two-column layout, with % 2
						// giving the column. If it leaves the cursor unchanged, key 0x01 jumps
						// four entries forward and steps back a row while past the end (5 entries,
						// index 1: 5 becomes 3). Key 0x08 returns to the page's top row in the
						// same column.
						item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
						if (tmp == app.itemIdx)
						{
							if ((app.joyCnt & 0x01) != 0)
							{
								snd_req_sub(app, KEY_DIR_8, 1);//カーソル
								app.itemIdx = app.itemIdx + 6 - 2;
								while (app.itemIdx >= app.have_item_list_max)
								{
									app.itemIdx -= 2;
								}
							}
							else if ((app.joyCnt & 0x08) != 0)
							{
								snd_req_sub(app, KEY_DIR_8, 1);//カーソル
								app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
							}
						}
					}
				}
			}

			tmp = app.itemIdxSta;
			// This applies any running scroll to itemIdxSta. A pending jump (menu_flick_jump_idx
			// >= 0) sets page start and cursor together, optionally overridden by
			// menu_flick_jump_csr, and both are reset to -1 so the jump fires once. Otherwise the
			// cursor moves by the same amount as the page start. Either way the cursor is clamped
			// to the last entry.
			ret = menu_flick_ctrl(app, ref app.itemIdxSta, 6);
			if (ret != 0)
			{
				if (app.menu_flick_jump_idx >= 0)
				{
					app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
					if (app.menu_flick_jump_csr >= 0)
					{
						app.itemIdx = app.menu_flick_jump_csr;
					}
					app.menu_flick_jump_idx = -1;
					app.menu_flick_jump_csr = -1;
				}
				else
				{
					app.itemIdx += app.itemIdxSta - tmp;
				}
				if (app.itemIdx >= app.have_item_list_max)
				{
					app.itemIdx = app.have_item_list_max - 1;
				}
			}
		}
		else if (app.selGrp == 0)//武器
		{
			// In group 0's list, each entry is toggled in or out of the selection. selOpt 1 is a
			// second focus target, reached with LR or soft key 0x100000.
			if (app.selSys == 0)
			{
				tmp = app.mnuMax / 6 * 6;
				if (tmp == app.mnuMax)
				{
					tmp -= 6;
				}
				ret = menu_flick_chk(app, app.menu_idx_start, tmp);
				if (ret == 0)
				{
					//0：ウィンドウ外タッチ
					//n>0：タッチしているウィンドウ番号確認
					ret = page_window_touch_ctrl(app, 480, 200 - 26, KEY_DIR_14
						, KEY_DIR_22, (app.mnuMax + 6 - 1) / 6, app.menu_idx_start / 6);
					if (ret > 0)
					{
						if (ret - 1 != app.menu_idx_start / 6) {
							//ページ送りウィンドウタッチ
							//指定の項目idxに移動開始
							snd_req_sub(app, KEY_DIR_9, 1);
							menu_flick_set(app, (ret - 1), app.menu_idx_start, 6, 0);
						} else {
							page_window_touch_init(app);
						}
					}
				}
				else if (ret == 2)
				{
					//先頭に移動開始
					menu_flick_set(app, 0, app.menu_idx_start, 6, 1);
				}
				else if (ret == 3)
				{
					//最終ページに移動開始
					menu_flick_set(app, tmp / 6, app.menu_idx_start, 6, 1);
				}
				if (ret == 0)
				{
					if (app.mnuMax > 0)
					{
						if ((app.joyCnt & (0x01 | 0x08 | 0x40 | 0x80 | _KEY_DIR_SELECT)) == 0)//ロングチェック用
						{
							if ((app.joyTrg & (0x04000 | 0x08000 | 0x10000 | 0x20000 | 0x40000 | 0x80000)) != 0)//+KEY-
							{
								tmp = get_sc_key_idx(app.joyTrg & (0x04000 | 0x08000 | 0x10000 | 0x20000 | 0x40000 | 0x80000)) + app.menu_idx_start;
								if (app.menu_csr != tmp)
								{
									snd_req_sub(app, KEY_DIR_8, 1);//カーソル
									app.menu_csr = tmp;
								}
								else
								{
									i = 1;
								}
								app.selOpt = 0;
							}
							else if ((app.joyTrg & (0x100000)) != 0)//+KEYの2左
							{
								// Soft key 0x100000 focuses the second target and confirms it in
								// the same frame.
								app.selOpt = 1;
								i = 1;
							}
						}
						if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
						{
							if (app.selOpt == 0)
							{
								if (app.shop_item_list[app.menu_csr] >= 0x96)
								{
									par = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr] - 0x96)/*武器図鑑*/];
								}
								else
								{
									par = (short)(app.scr_hensu[1700 + app.shop_item_list[app.menu_csr]] >> 8 & 0xff) /*武器図鑑*/;
								}
								// Only entries whose parameter 14 is 0 can be toggled; for any
								// other entry confirm does nothing, not even a sound.
								if (get_wep_param(app, par, 14) == 0)
								{
						            snd_req_sub(app, KEY_DIR_9, 1);
						            // shop_buy_num_list holds a 0/1 mark and shop_all_price counts
						            // the marked entries. Each toggle adds or removes that entry's
						            // packed bytes in slot_param_lv and its gain in
						            // custom_add_exp.
						            app.shop_buy_num_list[app.menu_csr] = (short)(app.shop_buy_num_list[app.menu_csr] + 1 & 1);
						            if(app.shop_buy_num_list[app.menu_csr] == 0)
						            {
										app.shop_all_price--;
										for (tmp = 0; tmp < 4; tmp++)
										{
											pow = (app.shop_price_list[app.menu_csr] >> (8 * tmp) & 0xff);
											if (pow > 0)
											{
												app.slot_param_lv[tmp] -= (short)pow;
											}
										}
										app.custom_add_exp -= app.custom_exp_list[app.menu_csr];
									}
									else
									{
										app.shop_all_price++;
										for (tmp = 0; tmp < 4; tmp++)
										{
											pow = (app.shop_price_list[app.menu_csr] >> (8 * tmp) & 0xff);
											if (pow > 0)
											{
												app.slot_param_lv[tmp] += (short)pow;
											}
										}
										app.custom_add_exp += app.custom_exp_list[app.menu_csr];
									}
									if (app.have_item_list[app.itemIdx] >= 0x96)
									{
										par = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 0x96)/*武器図鑑*/];
									}
									else
									{
										par = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xff) /*武器図鑑*/;
									}
									// The projected level gain is recomputed from zero. While base
									// + added - consumed experience reaches the next requirement
									// and the total level is below 999, the requirement is
									// consumed, custom_add_lv is raised, and the requirement for
									// the new level is fetched. Example: base 50, added 200 and
									// requirements of 100, 120 and 130 give two levels, 220
									// consumed and 30 left.
									app.custom_add_lv = 0;
									app.custom_sub_exp = 0;
									if (app.custom_add_exp > 0)
									{
										check_flag = get_have_wep_next_exp(app, (int)app.have_item_list[app.itemIdx]);
										while (true)
										{
											if (app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp >= check_flag && app.custom_base_lv + app.custom_add_lv < 999)
											{
												app.custom_sub_exp += check_flag;
												app.custom_add_lv++;
												check_flag = get_have_wep_next_exp(app, (int)app.have_item_list[app.itemIdx], (int)app.custom_add_lv);
											}
											else
											{
												break;
											}
										}
									}
								}
							}
							else
							{
								// With anything marked, the second target opens the confirm dialog
								// (selSys 1, selAsk 1). With nothing marked, it marks every entry
								// whose parameter 14 is 0 and rebuilds the totals. When reached by
								// soft key, focus returns to the list in both cases.
								if(app.shop_all_price > 0) {
									snd_req_sub(app, KEY_DIR_9, 1);
									if ((app.joyTrg & (0x100000)) != 0)//+KEYの2左
									{
										app.selOpt = 0;
									}
									app.selSys = 1;
									app.selAsk = 1;
								} else {
									snd_req_sub(app, KEY_DIR_9, 1);
									if ((app.joyTrg & (0x100000)) != 0)//+KEYの2左
									{
										app.selOpt = 0;
									}
									app.shop_all_price = 0;
									app.custom_add_exp = 0;
									for (tmp = 0; tmp < app.mnuMax; tmp++)
									{
										if (app.shop_item_list[tmp] >= 0x96)
										{
											par = app.scr_hensu[1694 + (app.shop_item_list[tmp] - 0x96)/*武器図鑑*/];
										}
										else
										{
											par = (short)(app.scr_hensu[1700 + app.shop_item_list[tmp]] >> 8 & 0xff) /*武器図鑑*/;
										}
										if (get_wep_param(app, par, 14) == 0)
										{
											app.shop_all_price++;
											app.shop_buy_num_list[tmp] = 1;
											for (idx = 0; idx < 4; idx++)
											{
												idx_s = (app.shop_price_list[tmp] >> (8 * idx) & 0xff);
												if (idx_s > 0)
												{
													app.slot_param_lv[idx] += (short)idx_s;
												}
											}
											app.custom_add_exp += app.custom_exp_list[tmp];
										}
									}
									if (app.have_item_list[app.itemIdx] >= 0x96)
									{
										par = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 0x96)/*武器図鑑*/];
									}
									else
									{
										par = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xff) /*武器図鑑*/;
									}
									// This is the same level projection as after a single toggle,
									// now run over the select-all totals.
									app.custom_add_lv = 0;
									app.custom_sub_exp = 0;
									if (app.custom_add_exp > 0)
									{
										check_flag = get_have_wep_next_exp(app, (int)app.have_item_list[app.itemIdx]);
										while (true)
										{
											if (app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp >= check_flag && app.custom_base_lv + app.custom_add_lv < 999)
											{
												app.custom_sub_exp += check_flag;
												app.custom_add_lv++;
												check_flag = get_have_wep_next_exp(app, (int)app.have_item_list[app.itemIdx], (int)app.custom_add_lv);
											}
											else
											{
												break;
											}
										}
									}
								}
							}
						}
						else if (app.selOpt == 0)
						{
							tmp = app.menu_csr;
							// If the cursor did not move, LR moves focus to the second target.
							item_csr_ctrl3(app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
							if ((app.joyCnt & (0x01 | 0x08)) != 0 && tmp == app.menu_csr)
							{
								snd_req_sub(app, KEY_DIR_8, 1);//カーソル
								app.selOpt = 1;
							}
						}
						else
						{
							if ((app.joyCnt & 0x01) != 0)
							{
								snd_req_sub(app, KEY_DIR_8, 1);//カーソル
								// From the second target, key 0x01 returns to the page's bottom
								// row in the cursor's column (start + 4 + column), stepping up a
								// row while past the end. Key 0x08 returns to the top row.
								app.menu_csr = app.menu_idx_start + 6 - 2 + app.menu_csr % 2;
								while (app.menu_csr >= app.mnuMax)
								{
									app.menu_csr -= 2;
								}
								app.selOpt = 0;
							}
							else if ((app.joyCnt & 0x08) != 0)
							{
								snd_req_sub(app, KEY_DIR_8, 1);//カーソル
								app.menu_csr = app.menu_idx_start + app.menu_csr % 2;
								app.selOpt = 0;
							}
						}
					}
				}
				tmp = app.menu_idx_start;
				// This is the same scroll handling as for the owned list, applied to menu_csr and
				// menu_idx_start.
				ret = menu_flick_ctrl(app, ref app.menu_idx_start, 6);
				if (ret != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						if (app.menu_flick_jump_csr >= 0)
						{
							app.menu_csr = app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					}
					else
					{
						app.menu_csr += app.menu_idx_start - tmp;
					}
					if (app.menu_csr >= app.mnuMax)
					{
						app.menu_csr = app.mnuMax - 1;
					}
				}
			}
			else if (app.selSys < 3)//is 1 or 2
			{
				// selSys 1 and 2 are a two-choice dialog. Soft keys 0x4000 and 0x8000 choose and
				// confirm at once, and up or down flips selAsk between 0 and 1. Confirming with
				// selAsk 1 goes to selSys 3; any other answer returns to the list.
				if (((app.joyCnt & (0x01 | 0x08 | 0x40 | 0x80 | _KEY_DIR_SELECT)) == 0) && ((app.joyTrg & (0x4000 | 0x8000)) != 0))
				{
					app.selAsk = get_sc_key_idx(app.joyTrg & (0x4000 | 0x8000));
					i = 1;
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);//決定
					app.selSys = 0;
					if (app.selAsk == 1)
					{
						app.selSys = 3;
					}
				}
				else if ((app.joyCnt & (0x80 | 0x40)) != 0)
				{
					app.selAsk = app.selAsk + 1 & 1;
					snd_req_sub(app, KEY_DIR_8, 1);//カーソル
				}
			}
			else if ((app.joyTrg & (0x0400 | 0x4000)) != 0)
			{
				// selSys 3 or higher waits for trigger 0x0400 or 0x4000, then returns selSys to 0
				// and calls custom_end with 0.
				app.selSys = 0;
				snd_req_sub(app, KEY_DIR_9, 1);//ファンクション
				custom_end(app, 0);
			}
		}
		else/* (app.selGrp == 1 || app.selGrp == 2) */
		{
			//改造店選択
			if (app.selSys == 0)
			{
				tmp = app.mnuMax / 6 * 6;
				if (tmp == app.mnuMax)
				{
					tmp -= 6;
				}
				// Groups 1 and 2 share this list. Confirming an entry starts a slot operation
				// instead of toggling a mark.
				ret = menu_flick_chk(app, app.menu_idx_start, tmp);
				if (ret == 0)
				{
					//0：ウィンドウ外タッチ
					//n>0：タッチしているウィンドウ番号確認
					ret = page_window_touch_ctrl(app, 480, 200 - 26, KEY_DIR_14
						, KEY_DIR_22, (app.mnuMax + 6 - 1) / 6, app.menu_idx_start / 6);
					if (ret > 0)
					{
						if (ret - 1 != app.menu_idx_start / 6) {
							//ページ送りウィンドウタッチ
							//指定の項目idxに移動開始
							snd_req_sub(app, KEY_DIR_9, 1);
							menu_flick_set(app, (ret - 1), app.menu_idx_start, 6, 0);
						} else {
							page_window_touch_init(app);
						}
					}
				}
				else if (ret == 2)
				{
					//先頭に移動開始
					menu_flick_set(app, 0, app.menu_idx_start, 6, 1);
				}
				else if (ret == 3)
				{
					//最終ページに移動開始
					menu_flick_set(app, tmp / 6, app.menu_idx_start, 6, 1);
				}
				if (ret == 0)
				{
					if ((app.joyCnt & (0x01 | 0x08 | 0x40 | 0x80 | _KEY_DIR_SELECT)) == 0)//ロングチェック用
					{
						if ((app.joyTrg & (0x04000 | 0x08000 | 0x10000 | 0x20000 | 0x40000 | 0x80000)) != 0)//+KEY-
						{
							tmp = get_sc_key_idx(app.joyTrg & (0x04000 | 0x08000 | 0x10000 | 0x20000 | 0x40000 | 0x80000)) + app.menu_idx_start;
							if (app.menu_csr != tmp)
							{
								snd_req_sub(app, KEY_DIR_8, 1);//カーソル
								app.menu_csr = tmp;
							}
							else
							{
								i = 1;
							}
							app.selOpt = 0;
						}
						else if ((app.selUse != 0 || app.mnuMax > 0) && (app.joyTrg & (0x100000)) != 0)//+KEYの2左
						{
							// The filter target is reachable by soft key only while a filter is
							// active or the list is non-empty.
							app.selOpt = 1;
							i = 1;
						}
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
					{
						if (app.selOpt == 0)
						{
							if (app.mnuMax > 0)
							{
								// ID 9999 is a special entry that skips the parameter lookup (par
								// 0). It is accepted unconditionally; other entries need parameter
								// 14 equal to 0.
								if (app.shop_item_list[app.menu_csr] != 9999)
								{
									if (app.shop_item_list[app.menu_csr] >= 0x96)
									{
										par = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr] - 0x96)/*武器図鑑*/];
									}
									else
									{
										par = (short)(app.scr_hensu[1700 + app.shop_item_list[app.menu_csr]] >> 8 & 0xff) /*武器図鑑*/;
									}
								}
								else
								{
									par = 0;
								}
								if(app.shop_item_list[app.menu_csr] == 9999 || get_wep_param(app, par, 14) == 0)
								{
									snd_req_sub(app, KEY_DIR_9, 1);
									// Accepting opens the confirm dialog with selAsk 1 and sets
									// all four slot_param_lv entries to -1. The branches below may
									// move straight to another state instead.
									app.selSys = 2;
									app.selAsk = 1;
									for (tmp = 0; tmp < 4; tmp++)
									{
										app.slot_param_lv[tmp] = -1;
									}
									if (app.have_item_list[app.itemIdx] >= 0x96)
									{
										par = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 0x96)/*武器図鑑*/];
									}
									else
					                {
					                    par = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xff) /*武器図鑑*/;
					                }
					                // For 9999, an owned entry with 0 slots goes to selSys 5. With
					                // more than one slot it goes to selSys 6 to choose among
					                // selPos of them; with exactly one it stays in the dialog.
					                // Slot 0 starts selected in both slot_param_lv[0] and
					                // shop_all_price.
					                if(app.shop_item_list[app.menu_csr] == 9999) {
					                    //商品コンスロ解放
					                    if(get_wep_slot_num(app, par) == 0) {
					                        app.selSys = 5;
					                    } else {
					                        tmp = get_wep_slot_num(app, par);
					                        if(tmp > 1) {
					                            app.selSys = 6;
					                            app.selPos = (short)tmp;
					                        }
					                        app.selItm = 0;
					                        app.slot_param_lv[0] = (short)app.selItm;
					                        app.shop_all_price = app.selItm;
					                    }
					                } else if(get_wep_slot_num(app, par) == 4) {
										// An owned entry that already reports 4 slots goes to
										// selSys 4 instead of the dialog.
										app.selSys = 4;
									} else {
										if (app.shop_item_list[app.menu_csr] >= 0x96)
										{
											idx_r = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr] - 0x96)/*武器図鑑*/];
										}
										else
					                    {
					                        idx_r = (short)(app.scr_hensu[1700 + app.shop_item_list[app.menu_csr]] >> 8 & 0xff) /*武器図鑑*/;
										}
										// Otherwise the material's slot numbers n (0 to 3) are
										// collected where parameter 10 + n is positive and not
										// KEY_DIR_28 and parameter 2 + n is at least KEY_DIR_16,
										// up to the owned entry's empty-slot count. Unused places
										// stay -1. shop_all_price is then overwritten with
										// chk_have_wep_slot_pos for the owned entry.
										no = 0;
										app.shop_all_price = -1;
										c_s = get_wep_slot_num_empty(app, par);
										for (tmp = 0; tmp < 4; tmp++)
										{
											idx = get_wep_param(app, idx_r, 10 + tmp);
											if (idx > 0 && idx != KEY_DIR_28 && c_s > 0/*空きあり*/
												 && get_wep_param(app, idx_r, 2 + tmp) >= KEY_DIR_16/*ストック必須武器除き*/)
											{
												app.slot_param_lv[no++] = (short)tmp;
												c_s--;
											}
										}
										app.shop_all_price = chk_have_wep_slot_pos(app, app.have_item_list[app.itemIdx], 0);
					                }
								}
							}
						}
						else
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							// The second target cycles selUse through 0..wep_para_use_tbl.Length,
							// stepping once past a table value equal to KEY_DIR_8. Example: length
							// 3 with entry 1 equal to KEY_DIR_8 gives 0, 1, 3, 0. selUse n filters
							// by wep_para_use_tbl[n - 1] and selUse 0 by 0, and the list is
							// rebuilt with cursor and page reset.
							app.selUse++;
							if (app.selUse >= (wep_para_use_tbl.Length + 1))
							{
								app.selUse = 0;
							}
							else if (wep_para_use_tbl[(app.selUse - 1)] == KEY_DIR_8)
							{
								app.selUse++;
								if (app.selUse >= (wep_para_use_tbl.Length + 1))
								{
									app.selUse = 0;
								}
							}
							if (app.selUse == 0)
							{
								idx = 0;
							}
							else
			                {
			                    idx = wep_para_use_tbl[(app.selUse - 1)];
							}
							app.menu_csr = 0;
							app.menu_idx_start = 0;
							wep_list_set2(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx], idx, 1);
						}
					}
					else if (app.selOpt == 0)
					{
						tmp = app.menu_csr;
						item_csr_ctrl3(app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
						// LR moves focus to the filter target only when the list is non-empty and
						// the cursor did not move.
						if (app.mnuMax > 0 && (app.joyCnt & (0x01 | 0x08)) != 0 && tmp == app.menu_csr)
						{
							snd_req_sub(app, KEY_DIR_8, 1);//カーソル
							app.selOpt = 1;
						}
					}
					else if (app.mnuMax > 0)
					{
						if ((app.joyCnt & 0x01) != 0)
						{
							snd_req_sub(app, KEY_DIR_8, 1);//カーソル
							app.menu_csr = app.menu_idx_start + 6 - 2 + app.menu_csr % 2;
							while (app.menu_csr >= app.mnuMax)
							{
								app.menu_csr -= 2;
							}
							app.selOpt = 0;
						}
						else if ((app.joyCnt & 0x08) != 0)
						{
							snd_req_sub(app, KEY_DIR_8, 1);//カーソル
							app.menu_csr = app.menu_idx_start + app.menu_csr % 2;
							app.selOpt = 0;
						}
					}
				}
				tmp = app.menu_idx_start;
				ret = menu_flick_ctrl(app, ref app.menu_idx_start, 6);
				if (ret != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						if (app.menu_flick_jump_csr >= 0)
						{
							app.menu_csr = app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					}
					else
					{
						app.menu_csr += app.menu_idx_start - tmp;
					}
					if (app.menu_csr >= app.mnuMax)
					{
						app.menu_csr = app.mnuMax - 1;
					}
				}
			}
			else if (app.selSys < 3 || app.selSys == 7)
			{
				// selSys 1, 2 and 7 share the dialog logic. Confirming with selAsk 1 leads to
				// selSys 3. Otherwise selSys 7 returns to the slot choice (selSys 6) and the
				// others return to the list.
				if (((app.joyCnt & (0x01 | 0x08 | 0x40 | 0x80 | _KEY_DIR_SELECT)) == 0) && ((app.joyTrg & (0x4000 | 0x8000)) != 0))
				{
					app.selAsk = get_sc_key_idx(app.joyTrg & (0x4000 | 0x8000));
					i = 1;
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);//決定
					if (app.selSys == 7)
					{
						app.selSys = 6;
					}
					else
					{
						app.selSys = 0;
					}
					if (app.selAsk == 1)
					{
						app.selSys = 3;
					}
				}
				else if ((app.joyCnt & (0x80 | 0x40)) != 0)
				{
					app.selAsk = app.selAsk + 1 & 1;
					snd_req_sub(app, KEY_DIR_8, 1);//カーソル
				}
			}
			else if (app.selSys == 6)
			{
				// selSys 6 chooses one of selPos slots in selItm. Up and down wrap within
				// 0..selPos - 1, a soft key picks directly, and a second tap on the same slot
				// confirms into the selSys 7 dialog. Any change is copied into slot_param_lv[0]
				// and shop_all_price.
				idx = app.selItm;
				if (((app.joyCnt & (0x01 | 0x08 | 0x40 | 0x80 | _KEY_DIR_SELECT)) == 0) && ((app.joyTrg & (0x4000 | 0x8000 | 0x10000 | 0x20000)) != 0))
				{
					app.selItm = get_sc_key_idx(app.joyTrg & (0x4000 | 0x8000 | 0x10000 | 0x20000));
					if (idx == app.selItm)
					{
						i = 1;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_8, 1);//カーソル
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
				{
					snd_req_sub(app, KEY_DIR_9, 1);//決定
					app.selSys = 7;
					app.selAsk = 1;
				}
				else if ((app.joyCnt & 0x80) != 0)
				{
					app.selItm--;
					if (app.selItm < 0)
					{
						app.selItm += app.selPos;
					}
					snd_req_sub(app, KEY_DIR_8, 1);//カーソル
				}
				else if ((app.joyCnt & 0x40) != 0)
				{
					app.selItm++;
					if (app.selItm >= app.selPos)
					{
						app.selItm = 0;
					}
					snd_req_sub(app, KEY_DIR_8, 1);//カーソル
				}
				if (idx != app.selItm)
				{
					app.slot_param_lv[0] = (short)app.selItm;
					app.shop_all_price = app.selItm;
				}
			}
			else if ((app.joyTrg & (0x0400 | 0x4000)) != 0)
			{
				// Any other selSys (such as 3, 4 or 5) waits for trigger 0x0400 or 0x4000 and then
				// returns to selSys 0. Only selSys 3 also goes back to the owned list (selEqu 1)
				// with selOpt 0 and calls custom_end with 1.
				snd_req_sub(app, KEY_DIR_9, 1);//ファンクション
				if (app.selSys == 3)
				{
					app.selEqu = 1;
					app.selOpt = 0;
					custom_end(app, 1);
				}
				app.selSys = 0;
			}
		}
	}
}
