/*
 * Builds, tracks and pays out automatic hunt quests, keeping all quest data in the shared
 * scr_hensu array as five slots: status at 3600, mode, monster, target count, exp, item count and
 * up to ten reward items at 3630 + slot * 10. hunt_auto_make rolls a candidate from hunt_auto_tbl
 * into the hunt_ev_* fields. auto_quest_make copies fitting candidates into free slots, avoiding
 * maps already used by entries in the six-entry list at 1251, where an auto quest is stored as
 * 9000 + slot + 1. auto_quest_end_chk finds a list entry whose count is met, and
 * auto_quest_eve_set pays it out and clears it through auto_quest_del. menu_gousei_init separately
 * resets menu, price and camera state.
 */
using UnityEngine;

public partial class gameSystem {

	void auto_quest_make(GameLib app)
	{
		int i4;
		int cnt, j4, i3, i2, hunt_no, list_idx = 0, ari_cnt, i1, w1, icnt2;
		int map_no, rand, rand_max, rand_min;
		int[] ari = new int[KEY_DIR_ANA_ALL];
		int[] ari_life_map = new int[KEY_DIR_6];
		int[] item_ls = new int[]{ 1, KEY_DIR_26, 1, KEY_DIR_18, 1, 5, 5, KEY_DIR_27, KEY_DIR_17, 8, KEY_DIR_28, 8, 11, 11, KEY_DIR_29, KEY_DIR_SC_DN, KEY_DIR_30, KEY_DIR_SC_DN, KEY_DIR_2, KEY_DIR_31, KEY_DIR_2, KEY_DIR_5, KEY_DIR_7, KEY_DIR_10, KEY_DIR_11, KEY_DIR_12, KEY_DIR_13, KEY_DIR_14, 1, 1, 1 };

		if (app.auto_quest_lock_flg != 0) {
			return;
		} else {
			ari_cnt = 0;
			// Index i2 is read as bit i2 + 1 and stored as map number i2 + 1, so index 0 is never
			// collected.
			for (i2 = 1; i2 < KEY_DIR_ANA_ALL; ++i2) {
				if (sint_bit_get(app, app.scr_hensu, 312, 3, i2 + 1) != 0) {
					ari[ari_cnt++] = 2 + i2 - 1;
				}
			}
			icnt2 = ari_cnt;
			if (ari_cnt > 0) {
				// Slots in status 2 are kept; every other slot is emptied, so each run replaces
				// the earlier candidates.
				for (i2 = 0; i2 < 5; ++i2) {
					if (app.scr_hensu[3600 + i2] != 2) {
						app.scr_hensu[3600 + i2] = 0;
					}
				}
				cnt = 0;
				for (i3 = 0; cnt < 6 && i3 < KEY_DIR_26; ++i3) {
					// With probability KEY_DIR_ANA_ALL percent the pick leans to the upper half:
					// for ari_cnt 5, rand_min is 2 and rand is 2 or 3.
					rand_min = ari_cnt / 2;
					if (rand_min > 0 && srnd(app) % 100 < KEY_DIR_ANA_ALL) {
						rand = srnd(app) % rand_min;
						rand += rand_min;
						if (rand >= ari_cnt) {
							rand = ari_cnt - 1;
						}
					} else {
						rand = srnd(app) % ari_cnt;
					}
					// A result of 1 means hunt_auto_make has filled hunt_ev_monster, hunt_ev_mode,
					// hunt_ev_exp and the reward items that are read below.
					if (hunt_auto_make(app, ari[rand]) == 1) {
						// Finds the first slot in status 0 or 1, so status 2 slots and slots
						// filled earlier in this run (status 3) are skipped; i2 == 5 means no slot
						// is free.
						for (i2 = 0; i2 < 5; ++i2) {
							if (app.scr_hensu[3600 + i2] < 2) {
								break;
							}
						}
						if (i2 < 5) {
							// 65535 means the monster has no life-table entry; in mode 1 the
							// number is then taken from zukan_monster_dat_tbl[5] after
							// monster_set.
							hunt_no = monster_life_tbl[hunt_ev_monster] & 65535;
							if (hunt_no == 65535 || hunt_no == -1) {
								if (hunt_ev_mode == 1) {
									monster_set(app, hunt_ev_monster | 32768);
									hunt_no = app.zukan_monster_dat_tbl[5];
								}
							}
							if (hunt_no != 65535 && hunt_no != -1) {
								icnt2 = auto_quest_use_map[hunt_no].Length;
							} else {
								icnt2 = 0;
							}
							if (icnt2 > 0) {
								int j = -1;
								for (j4 = 0; j4 < icnt2; ++j4) {
									ari_life_map[j4] = auto_quest_use_map[hunt_no][j4];
								}
								// Draws map candidates at random and removes each one that does
								// not fit the mode, so the loop ends on a fitting map or with
								// icnt2 at 0.
								do {
									list_idx = srnd(app) % icnt2;
									if (j == list_idx) {
										list_idx = srnd(app) % icnt2;
									}
									j = list_idx;
									// Maps below 166 belong to mode 0 and maps from 166 upward
									// belong to mode 1.
									if (ari_life_map[list_idx] < 166 && hunt_ev_mode == 0 || ari_life_map[list_idx] >= 166 && hunt_ev_mode == 1) {
										break;
									}
									for (j4 = list_idx; j4 < icnt2 - 1; ++j4) {
										ari_life_map[j4] = ari_life_map[j4 + 1];
									}
									icnt2--;
								}while (icnt2 > 0);
							}
							if (icnt2 > 0) {
								// i1 stays at 6 only if no auto quest in the 1251 list already
								// uses the chosen map.
								for (i1 = 0; i1 < 6; ++i1) {
									if (app.scr_hensu[1251 + i1] != 0 && app.scr_hensu[1251 + i1] - 1 >= 9000 && app.scr_hensu[3690 + app.scr_hensu[1251 + i1] - 1 - 9000] == ari_life_map[list_idx]) {
										break;
									}
								}
								if (chk_without_monster(app, hunt_ev_monster) == -1 && i1 >= 6) {
									// Also rejects a map already given to a slot filled earlier in
									// this run.
									for (i1 = 0; i1 < 5; ++i1) {
										if (app.scr_hensu[3600 + i1] == 3 && app.scr_hensu[3690 + i1] == ari_life_map[list_idx]) {
											break;
										}
									}
									if (i1 >= 5 && map_life_area_chk(app, hunt_no, ari, ari_cnt) != 0) {
										if (ari_life_map[list_idx] < 166) {
											hunt_ev_mode = 0;
										} else {
											hunt_ev_mode = 1;
											// Mode-1 exp gets +20% and is rounded up to a multiple
											// of 30: 110 becomes 132, then 150.
											hunt_ev_exp = hunt_ev_exp * 120 / 100;
											hunt_ev_exp = (hunt_ev_exp + 29) / 30 * 30;
										}
										cnt++;
										// Status 3 keeps this slot out of the free-slot search for
										// the rest of the loop.
										app.scr_hensu[3600 + i2] = 3;
										app.scr_hensu[3690 + i2] = (short)ari_life_map[list_idx];
										app.scr_hensu[3685 + i2] = (short)hunt_no;
										app.scr_hensu[3695 + i2] = (short)hunt_no;
										app.scr_hensu[3605 + i2] = (short)hunt_ev_mode;
										app.scr_hensu[3610 + i2] = (short)hunt_ev_monster;
										app.scr_hensu[3615 + i2] = (short)hunt_ev_monster_cnt;
										app.scr_hensu[3620 + i2] = (short)hunt_ev_exp;
										app.scr_hensu[3625 + i2] = (short)hunt_ev_item_cnt;
										for (j4 = 0; j4 < hunt_ev_item_cnt; ++j4) {
											app.scr_hensu[3630 + i2 * 10 + j4] = (short)hunt_ev_item[j4];
										}
									}
								}
							}
						}
					}
				}
				// Candidates filled in this run become status 1 once all attempts are done.
				for (i2 = 0; i2 < 5; ++i2) {
					if (app.scr_hensu[3600 + i2] == 3) {
						app.scr_hensu[3600 + i2] = 1;
					}
				}
			}
		}
	}

	void auto_quest_del(GameLib app, int quest_idx)
	{
		int j4, i3, i2, i4;

		// Clears the slot only if its status is 2; the map at 3690 and the progress at 3680 are
		// not cleared.
		if (app.scr_hensu[3600 + quest_idx] == 2) {
			app.scr_hensu[3600 + quest_idx] = 0;
			app.scr_hensu[3685 + quest_idx] = 0;
			app.scr_hensu[3695 + quest_idx] = 0;
			app.scr_hensu[3605 + quest_idx] = 0;
			app.scr_hensu[3610 + quest_idx] = 0;
			app.scr_hensu[3615 + quest_idx] = 0;
			app.scr_hensu[3620 + quest_idx] = 0;
			app.scr_hensu[3625 + quest_idx] = 0;
			for (j4 = 0; j4 < 10; ++j4) {
				app.scr_hensu[3630 + quest_idx * 10 + j4] = 0;
			}
		}
	}

	int auto_quest_end_chk(GameLib app)
	{
		int j5, up, i2, map_no, quest_idx;
		int quest_true;

		quest_true = -1;
		for (i2 = 0; i2 < 6; ++i2) {
			if (app.scr_hensu[1251 + i2] != 0 && app.scr_hensu[1251 + i2] - 1 >= 9000) {
				quest_idx = app.scr_hensu[1251 + i2] - 1 - 9000;
				// Matches when the land group (map_land_chg mode 3) of the slot's 3695 value
				// equals that of scr_hensu[260], and the progress at 3680 has reached the target
				// count at 3615. The result is the list position, not the slot.
				if (map_land_chg(app, app.scr_hensu[3695 + quest_idx], 3) == map_land_chg(app, app.scr_hensu[260], 3) && app.scr_hensu[3680 + quest_idx] >= app.scr_hensu[3615 + quest_idx]) {
					quest_true = i2;
					break;
				}
			}
		}
		return (quest_true);
	}

	void auto_quest_eve_set(GameLib app, int quest_idx)
	{
		int i2, up, data_no_tmp;

		data_no_tmp = -1;
		app.auto_quest_eve_flg = 1;
		app.scr_hensu[1093] = app.scr_hensu[3605 + quest_idx];
		for (i2 = 0; i2 < app.scr_hensu[3625 + quest_idx]; ++i2) {
			// Grants one of each stored reward item.
			item_chk(app, app.scr_hensu[3630 + quest_idx * 10 + i2], 1);
		}
		// Reads the quest name through the slot's map field before auto_quest_del can clear the
		// slot.
		app.code_put_work_str[0] = get_pname_chg(app, quest_name_tbl[app.scr_hensu[3690 + quest_idx]]);
		quest_exp_add(app, 9000 + quest_idx, app.scr_hensu[3620 + quest_idx]);
		for (i2 = 0; i2 < 6; ++i2) {
			// List entries hold 9000 + slot + 1, so subtracting 1 matches the slot.
			if (app.scr_hensu[1251 + i2] - 1 == 9000 + quest_idx) {
				data_no_tmp = app.scr_hensu[1251 + i2];
				app.scr_hensu[1251 + i2] = 0;
				break;
			}
		}
		auto_quest_del(app, quest_idx);
	}

	void quest_housyu_window_req(GameLib app, int quest_no)
	{
		int i2, data_no_tmp;
		string[] item_name_txt = new string[10];

		if (quest_no >= 0) {
			// Auto quests list one of each stored item. Other quests read item and count pairs
			// from quest_housyu_tbl row quest_no - 1.
			if (quest_no >= 9000) {
				data_no_tmp = quest_no - 1 - 9000;
				for (i2 = 0; i2 < app.scr_hensu[3625 + data_no_tmp]; ++i2) {
					item_name_txt[i2] = item_nam_tbl[(int)app.scr_hensu[3630 + data_no_tmp * 10 + i2]] + "を１個";
				}
			} else {
				data_no_tmp = quest_no - 1;
				for (i2 = 0; i2 < quest_housyu_tbl[data_no_tmp].Length / 2; ++i2) {
					item_name_txt[i2] = item_nam_tbl[quest_housyu_tbl[data_no_tmp][i2 * 2]] + "を" + get_str_large_num(app, quest_housyu_tbl[data_no_tmp][i2 * 2 + 1], 1) + "個";
				}
			}
			i2 = 0;
			// The dialog is given entry 0 only. Its title comes from the slot's map field for auto
			// quests, or from the table row otherwise.
			sys_dialog_req(app, get_pname_chg(app, quest_name_tbl[quest_no >= 9000 ? app.scr_hensu[3690 + data_no_tmp] : data_no_tmp]), item_name_txt[i2] + "手に入れました。");
		}
	}

	int housyu_chg(int ino, int exp)
	{
		int tbl_no = -1;
		int i2;

		// Takes the first row whose column 0 equals ino; if no row matches, ino is returned
		// unchanged.
		for (i2 = 0; tbl_no == -1 && i2 < housyu_chg_tbl.GetLength(0); ++i2) {
			if (housyu_chg_tbl[i2][0] == ino) {
				tbl_no = i2;
			}
		}

		if (tbl_no != -1) {
			// Exp up to KEY_ALL_WORK_IDX keeps column 0, exp up to 500 takes column 1, and higher
			// exp takes column 2.
			if (exp <= KEY_ALL_WORK_IDX) {
				ino = housyu_chg_tbl[tbl_no][0];
			} else if (exp <= 500) {
				ino = housyu_chg_tbl[tbl_no][1];
			} else {
				ino = housyu_chg_tbl[tbl_no][2];
			}
		}
		return (ino);
	}

	int hunt_auto_make_test(GameLib app)
	{
		// Each call overwrites the hunt_ev_* fields, so only the last call's result stays.
		hunt_auto_make(app, 0);
		hunt_auto_make(app, 1);
		hunt_auto_make(app, 2);

		return (0);
	}

	int hunt_auto_make(GameLib app, int map_no)
	{
		int i2;
		int ret;

		// scr_hensu[1257] at zero blocks generation. It is also the exp floor in
		// hunt_auto_make_sub, where exp below a tenth of it may drop a row.
		if (app.scr_hensu[1257] == 0) {
			return 0;
		}
		ret = 0;
		i2 = 0;
		do {
			ret = hunt_auto_make_sub(app, map_no);
			// A success with exp under 100 is rolled once more. If that roll fails, ret is 0 and
			// the loop continues, up to 5 rounds.
			if (ret == 1 && hunt_ev_exp < 100) {
				ret = hunt_auto_make_sub(app, map_no);
			}
			i2++;
		} while (ret == 0 && i2 < 5);
		return (ret);
	}

	int hunt_auto_make_sub(GameLib app, int map_no)
	{
		int ret;

		int i;
		int k;
		int up;
		int j;
		int data_no;
		int data_no_tmp;
		int work1;
		int k2;
		int pre_ev_idx;
		int work2;
		int i3;
		int exp_wk;
		int work3;
		int j3;
		int ko2;
		int ko1;

		hunt_ev_monster = 0;
		hunt_ev_monster_cnt = 0;
		hunt_ev_item_cnt = 0;
		pre_ev_idx = -1;
		// Row layout: map, mode, chance %, count range, n, then n triples of monster, base exp and
		// chance %, then an item count, then pairs of item and chance %. The first row that yields
		// items wins.
		for (i = 0; i < hunt_auto_tbl.Length; i++) {
			work2 = 0;
			hunt_ev_monster_cnt = 0;
			hunt_ev_item_cnt = 0;
			for (k = hunt_auto_tbl[i].Length, j = 0; j < k; j++) {
				data_no = hunt_auto_tbl[i][j];
				switch (j) {
				case 0:
					// Rows in another land group, or whose map is not open, are skipped by setting
					// j = k.
					if (map_land_chg(app, data_no, 3) != map_land_chg(app, map_no, 3)) {
						j = k;
					} else if (auto_quest_map_open_chk(app, map_land_chg(app, data_no, 1)) == 0) {
						j = k;
					}
					break;
				case 1:
					hunt_ev_mode = data_no;
					break;
				case 2:
					exp_wk = data_no;
					if (srnd(app) % 100 >= exp_wk) {
						j = k;
					}
					break;
				case 3:
					work2 = data_no;
					break;
				default:
					if (hunt_ev_monster_cnt == 0) {
						pre_ev_idx = data_no;
						if (pre_ev_idx == 0) {
							j = k;
						} else {
							j++;
							// Picks one of the n triples; up is that triple's offset from j.
							k2 = (srnd(app) % 100) % pre_ev_idx;
							up = k2 * 3;
							if (srnd(app) % 100 >= hunt_auto_tbl[i][j + up + 2]) {
								j = k;
							} else {
								// With probability KEY_DIR_ALL percent the triple's base exp is
								// used. Otherwise a scan of monsters living on this map or its
								// land group may drop the base.
								if (srnd(app) % 100 < KEY_DIR_ALL) {
									hunt_ev_monster = hunt_auto_tbl[i][j + up];
									monster_set(app, hunt_ev_monster | 32768);
									// monster_set runs before zukan_monster_dat_tbl[14] is read
									// for the level bonus.
									hunt_ev_exp = hunt_auto_tbl[i][j + up + 1] + app.zukan_monster_dat_tbl[14] * 5 / 100 + 1;
								} else {
									work3 = 0;
									int no2;
									for (i3 = 0, no2 = monster_dat_tbl2.GetLength(0); work3 == 0 && i3 < no2; i3++) {
										if (monster_life_tbl[i3] == map_no || map_land_chg(app, monster_life_tbl[i3], 2) == map_land_chg(app, map_no, 2)) {
											// Fewer living monsters give a higher chance: up to 10
											// gives 30%, up to 20 gives 20%, and more gives 10%.
											if (monster_life_cnt_tbl[i3] <= 10) {
												ko2 = 30;
											} else if (monster_life_cnt_tbl[i3] <= 20) {
												ko2 = 20;
											} else {
												ko2 = 10;
											}
											if (monster_life_cnt_tbl[i3] >= 1 && srnd(app) % 100 < ko2) {
												hunt_ev_monster = hunt_auto_tbl[i][j + up];
												monster_set(app, hunt_ev_monster | 32768);
												hunt_ev_exp = app.zukan_monster_dat_tbl[14] * 5 / 100 + 1;
												work3 = 1;
											}
										}
									}
									if (work3 == 0) {
										hunt_ev_monster = hunt_auto_tbl[i][j + up];
										monster_set(app, hunt_ev_monster | 32768);
										hunt_ev_exp = hunt_auto_tbl[i][j + up + 1] + app.zukan_monster_dat_tbl[14] * 5 / 100 + 1;
									}
								}

								work1 = 0;
								exp_wk = hunt_ev_exp;
								// Up to three tries to keep exp at or below 1500. The third try
								// lowers the minimum count from 2 to 1, and the count is capped at
								// 6.
								do {
									hunt_ev_exp = exp_wk;
									if (work1 < 2) {
										// work2 (column 3) must be nonzero, or the modulo throws
										// DivideByZeroException.
										hunt_ev_monster_cnt = srnd(app) % 100 % work2 + 2;
									} else {
										hunt_ev_monster_cnt = srnd(app) % 100 % work2 + 1;
									}
									if (hunt_ev_monster_cnt > 6) {
										hunt_ev_monster_cnt = 6;
									}
									hunt_ev_exp *= hunt_ev_monster_cnt;
									hunt_ev_exp = (hunt_ev_exp + KEY_DIR_5) / 20 * 20;
									hunt_ev_exp = hunt_ev_exp * 130 / 100;
									work1++;
								}while (hunt_ev_exp > 1500 && work1 < 3);
								// Rounds exp up to a multiple of 30, e.g. 338 becomes 360.
								hunt_ev_exp = (hunt_ev_exp + 29) / 30 * 30;
								// Skips all n triples, so j now points at the item count.
								j += pre_ev_idx * 3;

								if (hunt_ev_exp < app.scr_hensu[1257] / 10 && srnd(app) % 100 < 50) {
									data_no = 0;
								} else {
									data_no = hunt_auto_tbl[i][j];
								}
								if (data_no == 0) {
									j = k;
								} else {
									k2 = data_no;
									hunt_ev_item_cnt = 0;
									// work3 marks the end of the k2 item pairs. Each item passes
									// its own chance roll, is upgraded by housyu_chg from exp, and
									// at most 10 are kept.
									for (work3 = j + k2 * 2, j++; hunt_ev_item_cnt < 10 && j < k && j < work3; j += 2) {
										data_no = hunt_auto_tbl[i][j];
										if (srnd(app) % 100 < hunt_auto_tbl[i][j + 1]) {
											data_no = housyu_chg(data_no, hunt_ev_exp);
											hunt_ev_item[hunt_ev_item_cnt] = data_no;
											hunt_ev_item_cnt++;
										}
									}
									// If no item passed, the rest of the row does nothing because
									// hunt_ev_monster_cnt is no longer 0, and the next row is
									// tried.
									if (hunt_ev_item_cnt > 0) {
										return 1;
									}
								}
							}
						}
					}
					break;
				}
			}
		}
		return 0;
	}

	void menu_gousei_init(GameLib app)
	{
		int i2;

		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.genCnt = 2;
		// scr_flg[81] equal to 1 raises genCnt from 2 to 3.
		if (app.scr_flg[81] == 1) app.genCnt = 3;
		app.selUse = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selEqu = 0;
		app.selOdr = 0;
		app.selSys = 0;
		app.genFlg = 0;
		// -1 marks an empty slot in gousei_sozai and gousei_item_no.
		for (i2 = 0; i2 < 3; ++i2) app.gousei_sozai[i2] = -1;
		for (i2 = 0; i2 < 4; ++i2) {
			app.gousei_wep_op[i2, 0] = 0;
			app.gousei_wep_op[i2, 1] = 0;
		}
		app.gousei_item_no = -1;
		app.gousei_wep_atk = 0;
		for( i2 = 0; i2 < 106; ++i2) app.shop_price_list[i2] = 0;
		shared_data.key_spr_not_draw = 1;
		image_ptn_set_name_png(app, "set", 1, sys06_ptn, 444, 11, 120);

		app.zukan_monster_group_tbl[0] = -1;
		i2 = 0;

		// Camera position, Euler rotation and field of view come from row 0 of zukan_cam_tbl.
		_cam = new Vector3(zukan_cam_tbl[i2, 0], zukan_cam_tbl[i2, 1], zukan_cam_tbl[i2, 2]);
		_rot = Quaternion.Euler(zukan_cam_tbl[i2, 3], zukan_cam_tbl[i2, 4], zukan_cam_tbl[i2, 5]);
		field_of_view = zukan_cam_tbl[i2, 6];

		draw_2d_req_init(app);
	}
}
