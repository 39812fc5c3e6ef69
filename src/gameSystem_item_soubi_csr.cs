/*
 * Builds and queries per-map event condition tables, equips and unequips items for party members,
 * moves menu list cursors, assembles quest lists, counts treasure boxes, applies party damage and
 * draws gauge bars. make_eve_field_map_tbl reads the same script stream three times through
 * calc_eve_field_map_tbl: once to count rows, once to measure each row and once to fill the table
 * that chk_event later walks. The cursor helpers copy an index/start pair into a two-element
 * array, let item_csr_move_sub adjust it from the joystick bits in app, then write it back. Most
 * game state lives in app.scr_hensu and app.scr_flg, which these methods read and write directly.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class gameSystem {

	/// <summary>
	/// Reads 16-bit words from the script at idx until a label is reached. The word 0xA5A5 closes a
	/// row: its length jj goes to paraMax[ii] when paraMax is given and ii is in range, and the
	/// next row starts. A word with any bit of 0xFE00 set has the following word OR-ed into it, and
	/// the pair is stored as one entry. With mapNum -1 nothing is written, so the call only counts.
	/// Example: A, 0xA5A5, B, C, 0xA5A5, label gives itemMax 2 and paraMax {1, 2}.
	/// </summary>
	void calc_eve_field_map_tbl(GameLib app, int idx, ref int itemMax, ref int[] paraMax, int mapNum) {
		int	i, tmp;
		int ii;
		int jj;

		// ii is the row being read and jj the entry within that row.
		ii = jj = 0;
		while (isScrLabelData(app, idx)==false) {
			tmp = getScrShortData(app, idx);
			if (0xA5A5 == tmp) {
				if (paraMax != null) {
					if (ii < itemMax) {
						paraMax[ii] = jj;
					}
				}
				jj = 0;
				ii++;
			} else 
				if ((tmp & 0xFE00) != 0) {
					// Skips to the second word of the pair so that the idx += 2 below lands past
					// both words.
					idx += 2;
					i = getScrShortData(app, idx);
					tmp |= i;
					if (mapNum != -1) {
						eve_field_map_tbl[mapNum][ii][jj] = (System.Int16)tmp;
					}
					jj++;
				} else {
					if (mapNum != -1) {
						eve_field_map_tbl[mapNum][ii][jj] = (System.Int16)tmp;
					}
					jj++;
				}
			// Each entry is one 16-bit word, so the script offset advances by two bytes.
			idx += 2;
		}
		// itemMax is only ever raised, so a second pass over the same data leaves it unchanged.
		if (itemMax < ii) {
			itemMax = ii;
		}
	}

	/// <summary>
	/// Builds the table for the place in scr_hensu[299] once; a later call for a place whose slot
	/// is already filled does nothing. The first pass (paraMax null) yields the row count, the
	/// second fills paraMax with row lengths, and the third writes the entries. If any row has no
	/// entries, allocation stops and the fill pass is skipped.
	/// </summary>
	void make_eve_field_map_tbl(GameLib app, int idx)
	{
		int	i;
		int	chk_place;

		int	itemMax=0;
		int[]	paraMax=null;

		if (eve_field_map_tbl==null) {
			// The outer array has one slot per place, sized by KEY_DIR_ANA_ALL3.
			eve_field_map_tbl = new System.Int16[gameSystem.KEY_DIR_ANA_ALL3][][];
		}
		if (eve_field_map_tbl!=null) {
			chk_place = app.scr_hensu[299];
			if (eve_field_map_tbl[chk_place] == null) {
				calc_eve_field_map_tbl(app, idx, ref itemMax, ref paraMax , -1);
				if (itemMax>0) {

					paraMax = new int[itemMax];

					if (paraMax != null) {

						calc_eve_field_map_tbl(app, idx, ref itemMax, ref paraMax, -1);

						eve_field_map_tbl[chk_place] = new System.Int16[itemMax][];
						if (eve_field_map_tbl[chk_place] != null) {
							bool ok = true;
							for (i=0;i<itemMax;i++) {
								if (paraMax[i] > 0) {
									eve_field_map_tbl[chk_place][i] = new System.Int16[paraMax[i]];
								} else {
									ok = false;
									break;
								}
							}

							if (ok) {
								calc_eve_field_map_tbl(app, idx, ref itemMax, ref paraMax, chk_place);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the id of the first row in place chk_num's table whose conditions all pass, or 9999
	/// if none do. Entry 0 of a row is the id; a negative id ends the scan, and a row is skipped
	/// while scr_flg[230 + id] is set. Each later entry carries a kind in bits 0xFE00 and an index
	/// in the low 9 bits. Example: row {3, 0x2005} returns 3 when scr_flg[233] is 0 and scr_flg[5]
	/// is nonzero.
	/// </summary>
	short chk_event(GameLib app, int place, int chk_num)
	{
		System.Int16[][][] eve_fiel_map_p;

		System.Int16 ret = 9999;

		// 9999 is also the result when no table has been built for this place.
		if (eve_field_map_tbl==null || eve_field_map_tbl[chk_num] == null) {
			return 9999;
		}

		eve_fiel_map_p = eve_field_map_tbl;

			int i_max, j_max;
			System.Int16 ii, jj;
			int chk_flg;
			System.Int16 chk_id;
			System.Int16 chk_no;
			System.Int16 chk_p;
			System.Int16 chk_pp;
			System.Int16 chk_get_num;
			i_max = eve_fiel_map_p[chk_num].Length;
			for (ii=0; ii<i_max; ii++) {
				chk_id = eve_fiel_map_p[chk_num] [ii][0];
				if (chk_id < 0) {
					break;
				}
				if (app.scr_flg[230+chk_id] == 0) {
					chk_flg = 0;
					if (eve_fiel_map_p[chk_num] [ii].Length > 1) {
						j_max = eve_fiel_map_p[chk_num] [ii].Length;
						for (jj=1; jj<j_max; jj++) {
							// 0x2000 fails when the flag is clear, 0x1000 when it is set,
							// 0x200/0x400/0x800 when the variable is below, unequal to or above
							// the operand, and 0x4000 when fewer items are held than the operand.
							// A kind matching no case never fails.
							chk_p = (System.Int16)(eve_fiel_map_p[chk_num] [ii] [jj] & 0xFE00);
							chk_no = (System.Int16)(eve_fiel_map_p[chk_num] [ii] [jj] & 0x1FF);
							chk_pp = 0;
							// Kinds with any of the bits 0x4E00 take an operand from the next
							// entry, which is consumed here so the loop does not treat it as a
							// condition.
							if ((chk_p & 0x4E00) != 0) {
								jj++;
								chk_pp = eve_fiel_map_p[chk_num] [ii] [jj];
							}
							switch (chk_p) {
							case 0x2000:
								if (app.scr_flg[chk_no] == 0) {
									chk_flg = 1;
								}
							break;
							case 0x1000:
								if (app.scr_flg[chk_no]!=0) {
									chk_flg = 1;
								}
							break;
							case 0x200:
								if ((app.scr_hensu[chk_no] < chk_pp)) {
									chk_flg = 1;
								}
							break;
							case 0x400:
								if ((app.scr_hensu[chk_no] != chk_pp)) {
									chk_flg = 1;
								}
							break;
							case 0x800:
								if ((app.scr_hensu[chk_no] > chk_pp)) {
									chk_flg = 1;
								}
							break;
							case 0x4000:
								chk_get_num = (System.Int16)get_have_item_num(app, chk_no, 0, 0);
								if (chk_get_num < chk_pp) {
									chk_flg = 1;
								}
							break;
							}
							if (chk_flg!=0) {
								break;
							}
						}
					}
					if (chk_flg==0) {
							ret = chk_id;
						break;
					}
				}
			}
		return	ret;
	}

	/// <summary>
	/// Equips with list_mode 0, which moves items between the inventory and the slot.
	/// </summary>
	void item_soubi(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode)
	{
		item_soubi_sub(app, mode, item_no, soubi_chr, ini_soubi, hp_mode, 0);
	}
	
	/// <summary>
	/// Writes the new item into slot scr_hensu[soubi_idx_tbl[mode] + soubi_chr]; 9999 clears the
	/// slot to -1. For mode 0, scr_hensu[1694 + chr] holds an extra per-weapon value, taken from
	/// the bits above KEY_DIR_2 of the combined number unless isCheck is set. Stats are then
	/// recomputed. list_mode 0 adjusts inventory, list_mode 2 only calls wep_work_clr for the old
	/// weapon, and any other value leaves inventory alone.
	/// </summary>
	void item_soubi_sub(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode, int list_mode , bool isCheck = false)
	{
		int z;
		int idx;
		int itemType = item_type_tbl[soubi_type_tbl[mode]];
		int	move_item;
		int i;
		int chkHAIRI=0 , soubi_wep_no , soubi_wep_remake , soubi_flg = 0;

		// A negative ini_soubi means item_no is used. Otherwise, when bits 0xF000 are set, the low
		// 12 bits are briefly added to the weapon list so that the high byte of its scr_hensu[1700
		// + slot] value can be read, and the entry is then removed again.
		if (ini_soubi < 0) {
			soubi_wep_no = item_no;
		} else {
			if ((ini_soubi & 0xF000)!=0) {
				chkHAIRI = add_have_wep_item(app, (ini_soubi & 0x0FFF) , 0, new System.Int16[]{});
				soubi_wep_no = ((app.scr_hensu[1700 + chkHAIRI] & 0xFF00) << 8) | ((ini_soubi & 0x0FFF));
				ini_soubi &= 0x0FFF;
				del_have_wep_item(app, chkHAIRI , 1);
			} else {
				soubi_wep_no = ini_soubi;
			}
		}
		soubi_wep_remake = soubi_wep_no;

		soubi_wep_no &= 0xFFFF;

		// The previous item and, for mode 0, its extra value are captured before the slot is
		// overwritten, so they can be returned to inventory below.
		move_item = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];

		if (mode == 0) {
			soubi_flg = app.scr_hensu[1694 +  soubi_chr];
		}

		if (soubi_wep_no == 9999) {
			app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = -1;
			if (mode == 0) {
				app.scr_hensu[1694 +  soubi_chr] = 0;
			}
		} else {
			app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = (System.Int16)soubi_wep_no;
			if (mode==0) {
				if (!isCheck) {
					app.scr_hensu[1694 +  soubi_chr] = (System.Int16)((soubi_wep_remake >> KEY_DIR_2) & 0xFFFF);
				}
			}
		}

		idx = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];
		// Only item type 8 runs ace_soubi_hensu_chk after equipping.
		if (itemType == 8) {
			for (i = 0; i < 6; i++) {
				z = app.scr_hensu[soubi_idx_tbl[3+i] + soubi_chr];
			}
			ace_soubi_hensu_chk(app);
		}

		all_stat_add(app, soubi_chr, hp_mode);

		if (list_mode == 0) {
			if (mode == 0) {
				if (ini_soubi < 0) {
					if (soubi_wep_no != 9999) {
						// Builds the inventory key from the upper value byte and the weapon number
						// minus 100. Example: 0x30065 gives (0x300 & 0xFF00) | 1 = 0x0301.
						del_have_wep_item(app, get_have_wep_list_idx(app, ((soubi_wep_remake >> 8) & 0xFF00) | ((soubi_wep_no - 100) & 0xFF)) , 1);
					}
				}
				if (move_item >= 0) {
					if (soubi_flg > 0) {
						// The old weapon is returned only when it had a positive extra value,
						// which is packed back above KEY_DIR_2.
						add_have_wep_item(app, ((soubi_flg & 0xFF) << KEY_DIR_2) | move_item, 1, new System.Int16[]{});
					}
				}
			} else {
				if (move_item >= 0) {
					// For the other modes, held counts are kept in scr_flg[720 + item]: the old
					// item gains one, and the new item loses one only when it came from inventory
					// (ini_soubi < 0).
					app.scr_flg[720 + move_item]++;
				}
				if (ini_soubi < 0) {
					if (soubi_wep_no!=9999) {
						app.scr_flg[720 + soubi_wep_no]--;
					}
				}
			}
		} else {
			if (list_mode == 2) {
				if (mode == 0) {
					if (move_item >= 0) {
						if (soubi_flg > 0) {
							wep_work_clr(app, soubi_flg);
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Items 100 to 259 return wep_str_tbl[item - 100] and items 260 to 357 return amr_def_tbl[item
	/// - 260]; anything else returns 0. Example: 105 reads wep_str_tbl[5].
	/// </summary>
	int get_soubi_dat(GameLib app, int item_no)
	{
		int	ret = 0;
		if ((item_no >= 100) && (item_no < 260)) {
			ret = wep_str_tbl[item_no - 100];
		} else 
			if ((item_no >= 260) && (item_no < 358)) {
				ret = amr_def_tbl[item_no - 260];
			}
		return ret;
	}

	/// <summary>
	/// Works on the cursor relative to selOptSta, so the view start passed in is always 0, and uses
	/// mode 0 with one column; the base is added back afterwards.
	/// </summary>
	void opt_csr_ctrl(GameLib app, int dsp_max, int max)
	{
		int[]	tmp = new int[] {app.selOpt-app.selOptSta , app.selOptSta-app.selOptSta};

		app.item_csr_mode = 0;
		item_csr_move_sub(app, tmp, dsp_max, max, 1);

		app.selOpt = tmp[0] + app.selOptSta;
		app.selOptSta = tmp[1] + app.selOptSta;
	}

	/// <summary>
	/// retu is the number of columns per row. One column uses wrap mode 0, and a grid uses mode 1,
	/// which wraps within a row.
	/// </summary>
	void item_csr_ctrl(GameLib app, int dsp_max, int max, int retu)
	{
		int[] tmp = new int[] {app.itemIdx, app.itemIdxSta};

		if (retu == 1) {
			app.item_csr_mode = 0;
		} else {
			app.item_csr_mode = 1;
		}

		item_csr_move_sub(app, tmp, dsp_max, max, retu);

		app.itemIdx = tmp[0];
		app.itemIdxSta = tmp[1];
	}

	/// <summary>
	/// Same as item_csr_ctrl, but a grid uses mode 2, which keeps the cursor within the visible
	/// page.
	/// </summary>
	void item_csr_ctrl2(GameLib app, int dsp_max, int max, int retu)
	{
		int[] tmp = new int[] {app.itemIdx, app.itemIdxSta};

		if (retu == 1) {
			app.item_csr_mode = 0;
		} else {
			app.item_csr_mode = 2;
		}

		item_csr_move_sub(app, tmp, dsp_max, max, retu);

		app.itemIdx = tmp[0];
		app.itemIdxSta = tmp[1];
	}

	/// <summary>
	/// Grid cursor with paging. A page holds dsp_max * retu items and the page number is csr_start
	/// divided by that. Example: dsp_max 3, retu 4, max 30 give a page of 12 and a last page of 29
	/// / 12 = 2. Mode 3 is kept if already set.
	/// </summary>
	void item_csr_ctrl3(GameLib app, int dsp_max, int max, int retu, ref int csr_idx , ref int csr_start)
	{
		int[] tmp = new int[] {csr_idx , csr_start};

		if (retu == 1) {
			app.item_csr_mode = 0;
		} else {
			if (app.item_csr_mode != 3) {
				app.item_csr_mode = 2;
			}
		}

		item_csr_move_sub(app, tmp, dsp_max, max, retu);

		// When the move changed the view start through left (128) or right (64), the new pair is
		// not stored. A page slide is started instead, or a flick to the other end, and csr_idx is
		// stepped by one.
		if (csr_start!=tmp[1]) {
			if ((app.joyCnt & 128) != 0) {
				if (csr_start / (dsp_max * retu) > 0) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
					csr_idx++;
				} else {
					menu_flick_set(app, (max-1)/(dsp_max * retu), csr_idx, dsp_max * retu, 1);
					app.menu_flick_jump_csr = app.menu_flick_jump_idx+csr_idx+1;
				}
			} else 
				if ((app.joyCnt & 64) != 0) {
					if (csr_start / (dsp_max * retu) < (max-1)/(dsp_max * retu)) {
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
						csr_idx--;
					} else {
						menu_flick_set(app, 0, csr_idx, dsp_max * retu, 1);
						app.menu_flick_jump_csr = (csr_idx % (dsp_max * retu)) - 1;
					}
				}
		} else 
			if ((app.joyTrg & _KEY_DIR_SC_UP) != 0) {
				snd_req_sub(app, KEY_DIR_8, 1);
				if (csr_start / (dsp_max * retu) > 0) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
				} else {
					menu_flick_set(app, (max-1)/(dsp_max * retu), csr_idx, dsp_max * retu, 1);
				}
			} else 
				if ((app.joyTrg & _KEY_DIR_SC_DN) != 0) {
					snd_req_sub(app, KEY_DIR_8, 1);
					if (csr_start / (dsp_max * retu) < (max-1)/(dsp_max * retu)) {
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
					} else {
						menu_flick_set(app, 0, csr_idx, dsp_max * retu, 1);
					}
				} else {
					csr_idx = tmp[0];
					csr_start = tmp[1];
				}
	}
	

	/// <summary>
	/// csr[0] is the cursor and csr[1] the first visible item. Held bits 1 and 8 move one row up or
	/// down; bits 128 and 64 move left or right, read from joyTrg when retu is 1 and from joyCnt
	/// otherwise. Mode 0 wraps to the other end, mode 1 wraps within a row, mode 2 stops at the
	/// page edge and mode 3 wraps within the page. A sound plays whenever the cursor index changed.
	/// </summary>
	void item_csr_move_sub(GameLib app, int[] csr, int dsp_max, int max, int retu)
	{
		int	save;
		int	start_csr;
		start_csr = csr[0];
		// An empty list leaves the cursor pair untouched and plays no sound.
		if (max <= 0)
			return;

		int	set_max;
		int	now_joyCnt;
		
		if (retu == 1) {
			set_max = max;
			now_joyCnt = (int)app.joyTrg;
		} else {
			// set_max rounds max up to whole rows. Example: max 10 and retu 4 give 12.
			set_max = ((max + (retu - 1)) / retu) * retu;
			now_joyCnt = (int)app.joyCnt;
		}

		if ((app.joyCnt & 1) != 0) {
			// Modes 2 and 3 never scroll on up. Mode 2 undoes the move, and mode 3 jumps to the
			// same column in the page's bottom row, stepping back a row while past max.
			if ((app.item_csr_mode == 2) || (app.item_csr_mode == 3)) {
				csr[0] -= retu;
				if (csr[0] < csr[1]) {
					if (app.item_csr_mode == 2) {
						csr[0] += retu;
					} else {
						csr[0] += dsp_max * retu;
						while (csr[0] >= max) {
							csr[0] -= retu;
						}
					}
				}
			} else {
				// When the view would go above 0, it wraps to the last page at set_max - dsp_max *
				// retu. Example: max 10, retu 4, dsp_max 2, cursor 1 at start 0 in mode 1 gives
				// start 4 and cursor -3 + 12 = 9.
				csr[0] -= retu;
				if (csr[0] < csr[1]) {
					csr[1] -= retu;
					if (csr[1] < 0) {
						if (max <= (dsp_max * retu)) {
							csr[1] = 0;
						} else {
							csr[1] = set_max - (dsp_max * retu);
						}
						if (app.item_csr_mode == 0) {
							csr[0] = max - 1;
						} else {
							csr[0] += set_max;
							if (csr[0] >= max) {
								csr[0] -=retu;
							}
						}
					}
				}
			}
		} else 
			if ((app.joyCnt & 8) != 0) {
				csr[0] += retu;

				if (csr[0] >= (csr[1] + (dsp_max * retu))) {
					if ((app.item_csr_mode == 2) || (app.item_csr_mode == 3)) {
						if (app.item_csr_mode == 2) {
							csr[0] -=retu;
						} else {
							// Mode 3 goes back to the same column in the page's top row.
							csr[0] = csr[1] + (csr[0] % retu);
						}
					} else {
						if (max <= (dsp_max * retu)) {
							if (csr[0] >= max) {
								if (app.item_csr_mode == 0) {
									csr[0] = 0;
								} else {
									csr[0] %= retu;
								}
							} else {
								csr[0] %= max;
							}
						} else {
							// Scrolls the view one row down; past the last page start, or when the
							// cursor passes max, both return to the top.
							csr[1] += retu;
							if ((csr[1] > (set_max - (dsp_max * retu))) || (csr[0] >= max)) {
								csr[1] = 0;
								if (app.item_csr_mode == 0) {
									csr[0] = 0;
								} else {
									csr[0] %= retu;
								}
							}
						}
					}
				} else {
					if ((app.item_csr_mode == 2) || (app.item_csr_mode == 3)) {
						if (csr[0] >= max) {
							if (app.item_csr_mode == 2) {
								csr[0] -=retu;
							} else {
								csr[0] = csr[1] + (csr[0] % retu);
							}
						}
					} else {
						if (csr[0] >= max) {
							if (app.item_csr_mode == 0) {
								csr[0] = 0;
							} else {
								csr[0] %= retu;
							}
							csr[1] = 0;
						} else {
							csr[0] %= max;
						}
					}
				}
			} else 
				if ((now_joyCnt & 128) != 0) {
					// In a single column, left pages up by dsp_max, clamped at 0, and the cursor
					// jumps to the new top only when the view moved.
					if (retu == 1) {
						if (max > dsp_max) {
							save = csr[1];
							csr[1] -= dsp_max;
							if (csr[1] < 0) {
								csr[1] = 0;
							}
							if (save != csr[1]) {
								csr[0] = csr[1];
							}
						}
					} else {
						// Mode 0 in a grid steps back one item in a line, scrolling and wrapping
						// like up.
						if (app.item_csr_mode == 0) {
							csr[0]--;
							if (csr[0] < csr[1]) {
								csr[1] -= retu;
								if (csr[1] < 0) {
									if (set_max <= (dsp_max * retu)) {
										csr[1] = 0;
									} else {
										csr[1] = set_max - (dsp_max * retu);
									}
									csr[0] = max - 1;
								}
							}
						} else 
							if (app.item_csr_mode == 1) {
								// Mode 1 wraps within the row. Example: retu 4 and cursor 4 gives
								// 3, which changes row, so 7 is used, lowered while at or past
								// max.
								save = csr[0] / retu;
								csr[0]--;
								if ((csr[0] < 0) || ((csr[0] / retu) != save)) {
									csr[0] += retu;
									while (csr[0] >= max) {
										csr[0]--;
									}
								}
							} else {
								// Modes 2 and 3 move left from the first column to the previous
								// page's last column, or to the last page from the first.
								save = csr[0] / retu;
								csr[0]--;
								if ((csr[0] < 0) || ((csr[0] / retu) != save)) {
									csr[0]++;
									if (max <= (dsp_max * retu)) {
										csr[0] += (retu - 1);
										if (csr[0] >= max) {
											csr[0] = max - 1;
										}
									} else {
										if ((csr[1] - (dsp_max * retu)) < 0) {
											// The last page starts at the largest multiple of the
											// page size not above max; when max is an exact
											// multiple, it moves back one page.
											csr[1] = (max / (dsp_max * retu)) * (dsp_max * retu);
											if (csr[1] == max) {
												csr[1] -= (dsp_max * retu);
												csr[0] += ((max - (dsp_max * retu)) / (dsp_max * retu)) * (dsp_max * retu);
											} else {
												csr[0] += ((max / (dsp_max * retu)) * (dsp_max * retu));
											}
											csr[0] += (retu - 1);
											if (csr[0] >= max) {
												csr[0] = max - 1;
											}
										} else {
											csr[1] -= (dsp_max * retu);
											csr[0] -= (dsp_max * retu);
											csr[0] += (retu - 1);
										}
									}
								}
							}
					}
				} else 
					if ((now_joyCnt & 64) != 0) {
						// In a single column, right pages down by dsp_max, clamped so the view
						// ends at max. Example: max 25, dsp_max 10, start 10 gives 20, then 30 >
						// 25 pulls it back to 15.
						if (retu == 1) {
							if (max > dsp_max) {
								save = csr[1];
								csr[1] += dsp_max;
								if ((csr[1] + dsp_max) > (max)) {
									csr[1] -= csr[1] + dsp_max - (max);
								}
								if (save != csr[1]) {
									csr[0] = csr[1];
								}
							}
						} else {
							if (app.item_csr_mode == 0) {
								csr[0]++;
								if (csr[0] >= (csr[1] + (dsp_max * retu))) {
									if ((max) < (dsp_max * retu)) {
										csr[0] %= (max);
									} else {
										csr[1] += retu;
										if (csr[1] > (set_max - (dsp_max * retu))) {
											csr[1] = 0;
											csr[0] = 0;
										}
									}
								} else {
									if (csr[0] == (max)) {
										csr[0] = 0;
										csr[1] = 0;
									} else {
										csr[0] %= (max);
									}
								}
							} else 
								if (app.item_csr_mode == 1) {
									// Mode 1 wraps to the row's first column; stepping past max in
									// a short last row also returns to the row start.
									save = csr[0] / retu;
									csr[0]++;
									if ((csr[0] / retu) != save) {
										csr[0] -= retu;
									} else {
										if (csr[0] >= max) {
											csr[0] = save * retu;
										}
									}
								} else {
									// Modes 2 and 3 move right from the last column to the next
									// page's first column, or back to the first page from the
									// last.
									save = csr[0] / retu;
									csr[0]++;
									if ((csr[0] / retu) != save) {
										csr[0]--;
										if (max <= (dsp_max * retu)) {
											csr[0] -= (retu - 1);
											if (csr[0] >= max) {
												csr[0] = max - 1;
											}
										} else {
											if ((csr[1] + (dsp_max * retu)) >= max) {
												csr[1] = 0;
												csr[0] %= (dsp_max * retu);
												csr[0] -= (retu - 1); 
											} else {
												csr[1] += (dsp_max * retu);
												csr[0] += (dsp_max * retu);
												csr[0] -= (retu - 1);
												if (csr[0] >= max) {
													csr[0] = (((max - 1) / retu) * retu);
												}
											}
										}
									} else {
										if (csr[0] >= max) {
											if (max <= (dsp_max * retu)) {
												csr[0] = save * retu;
											} else {
												csr[1] = 0;
												csr[0] = save * retu;
												csr[0] %= (dsp_max * retu);
											}
										}
									}
								}
						}
					}
				if (start_csr != csr[0]) {
					snd_req_sub(app, KEY_DIR_8, 1);
				}
	}

	/// <summary>
	/// Finds the last position in the order table quest_narabi_tbl[mode] whose quest flag
	/// scr_flg[400 + id] is nonzero, then lists every nonzero quest up to it in have_item_list. A
	/// nonzero mode also appends ids 9000 + y for each y from 0 to 4 whose scr_hensu[3600 + y] is
	/// 2.
	/// </summary>
	void set_quest_list(GameLib app, int mode)
	{
		int setFlg;
		int size,size2,save;
		System.Int16[]	tmp = new System.Int16[5];
		int x,y;
		
		size = 0;
		size2 = quest_narabi_tbl[0].Length;
		if (mode!=0) {
		size = 0;
		size2 = quest_narabi_tbl[1].Length;
		}
			
		setFlg = 0;
		for(y=size;y<size2;y++) {

			if (app.scr_flg[400 + quest_narabi_tbl[mode][y]]!=0) {
				if ((mode==0) ||(app.scr_flg[400 + quest_narabi_tbl[mode][y]]>=1)) {
					setFlg = y;
				}
			}
		}

		app.have_item_list_max = 0;
		if (setFlg>=0) {
			for(y=size;y<(setFlg+1);y++) {
				if (app.scr_flg[400 + quest_narabi_tbl[mode][y]]!=0) {
					app.have_item_list[app.have_item_list_max++] = quest_narabi_tbl[mode][y];
				}
			}
		}

		if (mode!=0) {
			setFlg = 0;
			for(y=0;y<5;y++) {
				if (app.scr_hensu[3600+y]==2) {
					tmp[setFlg++] = (System.Int16)(9000+y);
				}
			}
			// Orders the appended entries ascending by scr_hensu[3690 + y] with pairwise swaps.
			// Example: y 1 and 3 marked, with values 5 and 2, list 9003 before 9001.
			for(y=0;y<(setFlg-1);y++) {
				for(x=(y+1);x<setFlg;x++) {
					if (app.scr_hensu[3690+tmp[y]-9000]>app.scr_hensu[3690+tmp[x]-9000]) {
						save = tmp[y];
						tmp[y] = tmp[x];
						tmp[x] = (System.Int16)save;
					}
				}
			}
			for(y=0;y<setFlg;y++) {
				app.have_item_list[app.have_item_list_max++] = tmp[y];
			}
		}
	}

	/// <summary>
	/// Counts quests in the order table: flg 0 counts flags equal to 2, any other flg counts
	/// nonzero flags.
	/// </summary>
	System.Int16 get_quest_num(GameLib app, int flg, int mode)
	{
		int y,size,size2;
		System.Int16 setFlg;

		setFlg = 0;
		
		size = 0;
		size2 = quest_narabi_tbl[0].Length;
		if (mode!=0) {
			size = 0;
			size2 = quest_narabi_tbl[1].Length;
		}

		for(y=size;y<size2;y++) {

			if (flg==0) {
				if (app.scr_flg[400 + quest_narabi_tbl[mode][y]]==2) {
					setFlg =(System.Int16)(setFlg+1);
				}
			} else {
				if (app.scr_flg[400 + quest_narabi_tbl[mode][y]]!=0) {
					setFlg =(System.Int16)(setFlg+1);
				}
			}
		}

		return	setFlg;

	}
	
	/// <summary>
	/// From now_csr, searches backward (vec 0) or forward for an entry that is 9000 or above or
	/// whose quest flag is 1. When the first scan runs off the end, it rescans the whole list from
	/// the far end, and it returns -1 if nothing matches. Example: max 5, now 4, forward finds
	/// nothing past 4, so it scans from 0.
	/// </summary>
	System.Int16 get_quest_no_end_num(GameLib app, int flg, int now_csr, int vec)
	{
		System.Int16	ret = -1;
		int i;
		if (vec == 0) {
			for(i=now_csr-1;i>=0;i--) {
				if (app.have_item_list[i]>=9000) {
					ret =(System.Int16)i;
					break;
				} else 
					if (app.scr_flg[400+app.have_item_list[i]]==1) {
						ret =(System.Int16)i;
						break;
					}
			}
			if (i<0) {
				for(i=app.have_item_list_max-1;i>=0;i--) {
					if (app.have_item_list[i]>=9000) {
						ret =(System.Int16)i;
						break;
					} else 
						if (app.scr_flg[400+app.have_item_list[i]]==1) {
							ret =(System.Int16)i;
							break;
						}
				}
			}
		} else {
			for(i=now_csr+1;i<app.have_item_list_max;i++) {
				if (app.have_item_list[i]>=9000) {
					ret =(System.Int16)i;
					break;
				} else 
					if (app.scr_flg[400+app.have_item_list[i]]==1) {
						ret =(System.Int16)i;
						break;
					}
			}
			if (i>=app.have_item_list_max) {
				for(i=0;i<app.have_item_list_max;i++) {
					if (app.have_item_list[i]>=9000) {
						ret =(System.Int16)i;
						break;
					} else 
						if (app.scr_flg[400+app.have_item_list[i]]==1) {
							ret =(System.Int16)i;
							break;
						}
				}
			}
		}
		return	ret;
	}

	/// <summary>
	/// Runs only while map_item_max_tbl_cnt is 0. It walks tbox_data in 14-value records up to a
	/// -1, counting boxes that have an item or an event, records per map, and each map's start
	/// offset.
	/// </summary>
	void get_map_item_init(GameLib app)
	{
		int i;
		int sum;
		int set_num;

		sum = 0;
		set_num = 0;
		if (map_item_max_tbl_cnt == 0) {
			tbox_all_box_cnt = 0;
			for(i=0;i<100;i++) {
				map_item_max_sum[i] = -1;
				map_item_max_tbl[i] = 0;
			}
			i = 0;
			while ((tbox_data[i] != -1) && (i < tbox_data.Length)) {
				int map_no;
				int item;
				int eve;
				int pos_x;
				int pos_y;

				map_no = tbox_data[i]; 
				item = tbox_data[i+1]; 
				eve  = tbox_data[i+2]; 
				pos_x= tbox_data[i+3]; 
				pos_y= tbox_data[i+4]; 

				if ((item!=0) || (eve!=0)) {
					if (map_no!=-1) {
						tbox_all_box_cnt++;
					}
				}

				if (map_item_max_sum[map_no]==-1) {
					// A map's offset is the running record count rounded up to a multiple of 8.
					// Example: map 2 has 3 records from offset 0, so the next new map starts at 8.
					sum = (((sum + 7) / 8) * 8);
					map_item_max_sum[map_no] = sum;
				}

				if (map_no<map_item_max_tbl.Length) {
					map_item_max_tbl[map_no]++;
				}
				i += 14;
				set_num++;
				sum++;
			}
			map_item_max_tbl_cnt = set_num;
			// -1 marks an empty scan so that the scan is not repeated.
			if (set_num==0) {
				map_item_max_tbl_cnt = -1;
			}
		}
	}

	/// <summary>
	/// Total box count minus 6 for each of scr_flg[85] to scr_flg[89] that is zero.
	/// </summary>
	int get_box_data_cnt(GameLib app)
	{
		int set_num = 0;
		get_map_item_init(app);
		set_num = tbox_all_box_cnt;
		if (app.scr_flg[85]==0) set_num -=6;
		if (app.scr_flg[86]==0) set_num -=6;
		if (app.scr_flg[87]==0) set_num -=6;
		if (app.scr_flg[88]==0) set_num -=6;
		if (app.scr_flg[89]==0) set_num -=6;

		return set_num;
	}


	/// <summary>
	/// Returns the record count for the map after making sure the table is built.
	/// </summary>
	int get_map_item_num(GameLib app, int map, int pla)
	{
		int set_num = 0;

		get_map_item_init(app);


		set_num = map_item_max_tbl[map];
		return set_num;
	}

	int get_map_item_cnt(GameLib app, int map, int pla)
	{
		get_map_item_init(app);
		int set_num;
		set_num = map_item_max_tbl[map];
		return set_num;
	}

	/// <summary>
	/// For each of 6 party slots in scr_hensu[269 + i] (negative is empty) that match idx, or every
	/// slot when idx is negative, and whose scr_hensu[1040 + id] lacks bit 0x4000, subtracts dmg
	/// percent of stat 8, at least 1. The result is floored at 1, and the number of members hit is
	/// returned. Example: stat 250 and dmg 10 take 25; stat 5 takes 1.
	/// </summary>
	int party_dmg(GameLib app, int idx , int dmg)
	{
		int i;
		int ret = 0;
		int set_num;
		for(i=0;i<6;i++) {
			set_num = app.scr_hensu[269 + i];
			if (set_num >= 0) {
				if ((idx == set_num) || (idx < 0)) {
					if ((app.scr_hensu[1040 + set_num] & 0x4000) ==0) {
						int tmp;
						tmp = chr_para_get(app, set_num, 8);
						tmp = (tmp * dmg) / 100;
						if (tmp ==0) {
							tmp = 1;
						}
						sint_add2(app, app.scr_hensu, 394 + set_num, 1115 + set_num, tmp * (-1));
						if (sint_get2(app, app.scr_hensu, 394 + set_num, 1115 + set_num) <=0) {
							sint_set2(app, app.scr_hensu, 394 + set_num, 1115 + set_num, 1);
						}
						ret++;
					}
				}
			}
		}
		return	ret;
	}

	/// <summary>
	/// A positive gain is raised by the percent from equipment effect 58 when the character has a
	/// battle order index. Example: 20 with a 50 percent bonus adds 30. The gauge at scr_hensu[800
	/// + chr] is then clamped to 0..100.
	/// </summary>
	void chr_bskill_gauge_add(GameLib app, int chr, int num)
	{
		if (num > 0x0) {
			int idx;
			int set_num;
			idx = btl_narabi_idx_get2(app, chr);
			if (idx != -1) {
				set_num = soubi_kouka_chk(app, idx, 58);
				if (set_num != 0) {
					num += ((num * set_num) / 100);
				}
			}
		}

		app.scr_hensu[800 + chr] += (System.Int16)num;
		if (app.scr_hensu[800 + chr] > 100) {
			app.scr_hensu[800 + chr] = 100;
		} else if (app.scr_hensu[800 + chr] < 0) {
			app.scr_hensu[800 + chr] = 0;
		}
	}

	/// <summary>
	/// Draws at full scale for both the frame and the fill.
	/// </summary>
	void stat_gage_draw(GameLib app, long num, long num_max, int x, int y, int col)
	{
		stat_gage_draw_sub(app, num, num_max , x, y, col, 100, 100);
	}
		
		
	/// <summary>
	/// Draws the frame pattern set_tbl[col, 0], then the fill. For every col but 4, the fill scale
	/// is num * b_scale / num_max, at least 2 when num &gt; 0 and exactly b_scale when full.
	/// Example: 1 of 1000 gives 0, which is raised to 2.
	/// </summary>
	void stat_gage_draw_sub(GameLib app, long num, long num_max, int x, int y, int col, int f_scale, int b_scale)
	{
		long set_num;

		int ptn_rect_pos;

		int[,] set_tbl = new int[,] {{161, 192},{161, 193},{-1, -1},{161, 194},{217,218}};


		draw_ptn_sub(app, set_tbl[col, 0], x, y, f_scale, 100, 0);

		if (num_max>0) {
			if (col != 4) {
				set_num = ((num * b_scale) / num_max);

				if ((num > 0) && (set_num <= 1)) {
					set_num = 2;
				} else 
					if (num_max == num) {
						set_num = b_scale;
					}
				draw_ptn_sub(app, set_tbl[col , 1], x + ((3 * b_scale) / 100), y , (int)set_num, 100, 0);
			} else {
				// all_ptn holds four values per pattern; entry 2 is the width that SprReq
				// receives, replaced here by the fill width. The width is multiplied by 65536
				// before dividing by num_max to keep precision, and it is at least 8 when num > 0.
				ptn_rect_pos = set_tbl[col, 1] * 4;
				set_num = ((app.all_ptn[ptn_rect_pos+2] * 65536) / (long)num_max);
				set_num = ((long)(set_num * num) / _KEY_DIR_2);
				if ((num > 0) && (set_num < 8)) {
					set_num = 8;
				} else 
					if (num_max == num) {
						set_num = app.all_ptn[ptn_rect_pos+2];
					}
				if (num != 0) {
					SprReq(shared_data.all_img[(int)app.all_idx[set_tbl[col, 1]]], x , y , app.all_ptn[ptn_rect_pos+0], app.all_ptn[ptn_rect_pos+1], (int)set_num, app.all_ptn[ptn_rect_pos+3] , 0, 0, 100, 100, 0, -1, 0);
				}
			}
		}
	}

	/// <summary>
	/// Draws a white box with a black inner box, then a fill of width wid - 2 scaled by num /
	/// num_max in 16.16 fixed point, at least 2 when num &gt; 0 and full at the maximum. A knob
	/// pattern is drawn at the fill's end. Example: wid 100, num 50, max 100 give 98 * 65536 / 100
	/// = 64225, and 64225 * 50 / 65536 = 49.
	/// </summary>
	void vol_gage_draw(GameLib app, int num , int num_max, int x, int y, int wid)
	{
		int xx;
		int j;

		__setColor(app, 0xFFFFFF);
		_fillRect(x+1 , y+1, (int)wid, gameSystem.KEY_DIR_28);
		__setColor(app, 0x000000);
		_fillRect(x+1+1+1 , y+1+1+1, (int)wid - 4, gameSystem.KEY_DIR_24);
		wid -= 2;
		x++;
		y++;

		if (num_max>0) {
			xx = ((wid * 65536) / num_max);
			xx = ((xx * num) / 65536);

			if ((num > 0) && (xx == 0)) {
				xx = 2;
			} else 
				if (num_max == num) {
					xx = wid;
				}

			if (num != 0) {
				j = 364;
	        	SprReq(shared_data.all_img[(int)app.all_idx[91]], x + 0, y, app.all_ptn[j+0], app.all_ptn[j+1], (int)xx, app.all_ptn[j+3] , 0, 0, 100, 100, 0, -1, 0);
			}

			
			draw_ptn(app, gameSystem.KEY_DIR_16, x + xx - gameSystem.KEY_DIR_14, y - 2);
		}
	}

	/// <summary>
	/// Draws a three-piece frame: left cap, a middle stretched to width minus both caps, and a
	/// right cap. The fill spans num / num_max of width - 6, inset by 3. At one pixel or less only
	/// the end pattern is drawn; otherwise the stretched body is drawn and the end pattern goes
	/// over its left. Example: width 106 at half gives 50.
	/// </summary>
	void stat_gage_draw2(GameLib app, long num, long num_max, int x, int y, int col, int width)
	{
		float		net;
		int			set_x;
		int[,] set_tbl = new int[,] {{320, 314},{320, 316},{-1, -1},{320, 318},{217,218},{325,323}};

		set_x = get_ptn_width(app, set_tbl[col , 0]);
		draw_ptn_sub2f(app, set_tbl[col , 0], x , y , 1.0f, 1.0f, 0, 100, 100, 0, 0 , 0, 0, 0, 0);
		draw_ptn_sub2f(app, set_tbl[col , 0] + 1, x + set_x, y , ((float)(width - (set_x * 2))/(float)get_ptn_width(app, set_tbl[col , 0] + 1)), 1.0f, 0, 100, 100, 0, 0 , 0, 0, 0, 0);
		draw_ptn_sub2f(app, set_tbl[col , 0] + 2, x + width - set_x, y , 1.0f, 1.0f, 0, 100, 100, 0, 0 , 0, 0, 0, 0);


		if (num_max > 0 && num > 0) {
				net = (float)num / (float)num_max;
				net *= (float)(width - 6);
				if ((net <= (float)1) && (num > 0)) {
					draw_ptn_sub2f(app, set_tbl[col , 1] , x + 3 , y , 1.0f, 1.0f, 0, 100, 100, 0, 0 , 0, 0, 0, 0);
				} else {
					if (num_max == num) {
						net = width - 6;
					}
					draw_ptn_sub2f(app, set_tbl[col , 1] + 1, x + 3 , y , net / get_ptn_width(app, set_tbl[col , 1] + 1), 1.0f, 0, 100, 100, 0, 0 , 0, 0, 0, 0);
					draw_ptn_sub2f(app, set_tbl[col , 1], x + 3 , y , 1.0f, 1.0f, 0, 100, 100, 0, 0 , 0, 0, 0, 0);
				}
		}
	}
}
