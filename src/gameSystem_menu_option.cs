/*
 * Runs the options screen: menu_option_ctrl reads touch, pad and analog input each frame and edits
 * app.sys_save, and menu_option_draw renders the same state. The two methods share the paging
 * rule: rows come from opt_dat_idx_nor or, when sys_save[KEY_DIR_5] is set, from opt_dat_idx_clr,
 * and are shown four per page, except that page 0 shows only three. Rows 0 and 1 are volume
 * sliders, and the other rows cycle through values, open a confirmation sub-menu, the sound test
 * list or the position editor. Settings are written back through data_idx_save after each change.
 * menu_option_ret handles the back action, and menu_setting_init opens the key position editor.
 */
using UnityEngine;

public partial class gameSystem
{
	/**
	 オプション
	 @mnu_grp 1:オプション
	*/
	private void menu_option_ctrl(gameSystem.GameLib app)
	{
		// i, a, b and f are reused scratch values. k is set once a volume row has taken input this
		// frame, so the drag loop further down skips it.
		int i;
		int sel_ctrl = 0;
		int a, b, c, d, e, f, h, k = 0, vol;

		// Index 0 and index 1 are the analog bar keys for volume rows 0 and 1. The loops here only
		// go up to 2, so the third entry is never read in this method.
		long[] key_anaall2 = { gameSystem._KEY_DIR_ANA_ALL2, gameSystem._KEY_DIR_ANA_ALL3, gameSystem._KEY_DIR_ANA_ALL4 };
		int flick_chk;

		sbyte[] opt_dat_idx;

		opt_dat_idx = opt_dat_idx_nor;
		if (app.sys_save[gameSystem.KEY_DIR_5] != 0)
		{
			opt_dat_idx = opt_dat_idx_clr;
		}

		ctrlButtonEula(app);
		ctrlButtonNasuFont(app);

		// d is the number of rows on the current page, and opt_csr_ctrl uses it as the cursor
		// range.
		d = 4;
		vol = opt_dat_idx.Length;

		h = opt_dat_idx.Length;
		// e is the start index of the last page. For 10 rows, e is 8 and a page starting at 8
		// shows 10 % 4 = 2 rows. For 12 rows, e is 12, which equals h, so e becomes 8 and the last
		// page keeps 4 rows.
		e = h / 4 * 4;
		if (e == h)
		{
			e -= 4;
		}
		else if (app.selOptSta >= e)
		{
			d = h % 4;
		}

		// Page 0 shows only three rows, which matches end_num in menu_option_draw.
		if (app.selOptSta == 0)
		{
			d = 3;
		}

		// Input is only read once the menu opening is finished and no title exit is pending.
		if ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0))
		{
			if ((app.selGrp != 0) || (app.title_jump != 0))
			{

				// While vib_time_cnt is nonzero, all input is skipped and the else branch only
				// runs the sysTim countdown.
				if (app.vib_time_cnt == 0)
				{
					// The loop ends with a >= 2 only when no volume bar of the selected row is
					// being held. Flicking and page taps are allowed only in that case, so
					// dragging a slider does not scroll the page.
					for (a = 0; a < 2; a++)
					{
						if ((app.selOpt == (0 + a)) && ((app.joy & key_anaall2[a]) != 0))
						{
							break;
						}
					}

					flick_chk = 0;
					if (isActiveButtonNasuFont())
					{
					}
					else if ((a >= 2) && (app.selSubMnu == 0) && (app.selItm == 0))
					{
						// フリック・スクロール
						flick_chk = menu_flick_chk(app, app.selOptSta, e);
						if (flick_chk == 0)
						{
							// The page count is rounded up, so 10 rows gives (10 + 3) / 4 = 3
							// pages. A positive return is the tapped page plus one. Tapping a
							// different page starts a scroll to that page, and tapping the current
							// page only resets the touch state.
							flick_chk = page_window_touch_ctrl(app, 480, 127, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, (int)((vol + 4 - 1) / 4), (int)(app.selOptSta / 4));
							if (flick_chk > 0)
							{
								if ((flick_chk - 1) != (int)(app.selOptSta / 4))
								{
									snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
									menu_flick_set(app, flick_chk - 1, app.selOptSta, 4, 0);
								}
								else
								{
									page_window_touch_init(app);
								}
							}
						}
						else if (flick_chk == 2)
						{
							// A flick result of 2 scrolls to page 0 and a result of 3 scrolls to
							// the last page, whose start index is e.
							menu_flick_set(app, 0, app.selOptSta, 4, 1);
						}
						else if (flick_chk == 3)
						{
							menu_flick_set(app, e / 4, app.selOptSta, 4, 1);
						}
					}

					if (flick_chk == 0)
					{

						// Tap and trigger handling below only runs when none of the 1225L bits are
						// held in joyCnt. Any trigger found here sets sel_ctrl, which later counts
						// as a confirm press.
						if ((app.joyCnt & 1225L) == 0)
						{
							if (app.selItm != 0)
							{
								if ((app.joyTrg & 49152L) != 0)
								{
									// The touch index is doubled, so a tap selects position 0
									// (stop) or 2 (play). Position 1 is the list itself.
									app.selPos = (short)(get_sc_key_idx(app.joyTrg & 49152L) * 2);
									sel_ctrl = 1;
								}
							}
							else if (app.selSubMnu == 0)
							{
								c = app.selOpt;
								for (a = 0; a < 2; a++)
								{
									// Touching the other volume bar only moves the selection to
									// it. k then blocks the drag on the same frame.
									if ((app.joyTrg & key_anaall2[a]) != 0)
									{
										if (app.selOpt != (0 + a))
										{
											k = 1;
											app.selOpt = (0 + a);
											snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
										}
										break;
									}
								}
								if ((a >= 2) && ((app.joyTrg & 8323072L) != 0))
								{
									// The touched row index is taken relative to the page start. A
									// tap on the row that is already selected confirms it, and a
									// tap on another row only moves the cursor.
									c = app.selOptSta + get_sc_key_idx(app.joyTrg & 8323072L) - 2;
									if (app.selOpt == c)
									{
										sel_ctrl = 1;
									}
									else
									{
										app.selOpt = c;
										snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
									}
								}
							}
							else if (app.selSubMnu == 1)
							{
								if ((app.joyTrg & 49152L) != 0)
								{
									app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
									sel_ctrl = 1;
								}
							}
							else if ((app.joyTrg & gameSystem._KEY_DIR_6) != 0)
							{
								sel_ctrl = 1;
							}
						}
						if (app.selItm != 0)
						{
							// a records whether select was pressed. b is derived from it and is
							// tested together with selPos.
							a = ((app.joyTrg & gameSystem._KEY_DIR_SELECT) == 0 ? 0 : 1);
							app.itemIdx = dram_item_list_ctrl(app, 2, app.selPos != 1 ? 0 : app.joyCnt);
							if (((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0) || (sel_ctrl != 0))
							{
								b = 0;
								if ((a == 0) && ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0))
								{
									b = 1;
								}

								// Confirming with position 2 (play) plays the highlighted track
								// from have_item_list and remembers it in bk_bgm. menu_option_draw
								// requests bk_bgm again every frame. Position 0 stops the music
								// and sets bk_bgm to -1, so the draw no longer requests it.
								if ((app.selPos == 2) || (b != 0))
								{
									snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
									app.bk_bgm = app.have_item_list[app.itemIdx];
									bgm_req(app, app.bk_bgm);
								}
								else if (app.selPos == 0)
								{
									snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
									app.bk_bgm = -1;
									bgm_stop(app);
								}
							}
							else
							{
								// Left and right move selPos through 0, 1 and 2 and wrap at both
								// ends. A sound plays only if the position changed.
								a = app.selPos;
								if ((app.joyTrg & 128L) != 0)
								{
									app.selPos--;
									if (app.selPos < 0)
									{
										app.selPos = 2;
									}
								}
								else if ((app.joyTrg & 64L) != 0)
								{
									app.selPos++;
									if (app.selPos > 2)
									{
										app.selPos = 0;
									}
								}
								if (a != app.selPos)
								{
									snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
								}
							}
						}
						else if (app.selSubMnu == 0)
						{
							if ((app.joyTrg & 33554432L) != 0)
							{
								snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
								// This toggles selEqu between 0 and 1. menu_option_draw shows one
								// of two footer strings depending on it.
								app.selEqu = (app.selEqu + 1) & 1;
							}
							else if ((app.joyCnt & 9L) != 0)
							{
								// Cursor moves reset genCnt, so holding a key on a volume row
								// again starts at the slow step.
								opt_csr_ctrl(app, 4, d);
								app.genCnt = 0;
							}
							else if (((app.selOpt >= 0) && (app.selOpt <= 1)) &&
									 ((app.joyCnt & 192L) != 0))
							{
								// Holding left or right on a volume row changes it by genCnt, and
								// genCnt grows by one each frame up to KEY_DIR_6. For example, a
								// volume of 5 goes to 4, then 2, then is clamped to 0. The value
								// wraps: left at 0 jumps to 100, and right at 100 jumps to 0.
								a = opt_dat_idx[app.selOpt];
								app.genCnt++;
								if (app.genCnt >= gameSystem.KEY_DIR_6)
								{
									app.genCnt = gameSystem.KEY_DIR_6;
								}
								if ((app.joyCnt & 128L) != 0)
								{
									if (app.sys_save[sys_sav_tbl[a]] == 0)
									{
										app.sys_save[sys_sav_tbl[a]] = 100;
									}
									else
									{
										app.sys_save[sys_sav_tbl[a]] -= (sbyte)(app.genCnt);
										if (app.sys_save[sys_sav_tbl[a]] < 0)
										{
											app.sys_save[sys_sav_tbl[a]] = 0;
										}
									}
								}
								else
								{
									if (app.sys_save[sys_sav_tbl[a]] == 100)
									{
										app.sys_save[sys_sav_tbl[a]] = 0;
									}
									else
									{
										app.sys_save[sys_sav_tbl[a]] += (sbyte)(app.genCnt);
										if (app.sys_save[sys_sav_tbl[a]] > 100)
										{
											app.sys_save[sys_sav_tbl[a]] = 100;
										}
									}
								}
								// The new level is applied to the sound channel right away, not
								// only when the settings are saved.
								snd_vol_chg_idx(a, app.sys_save[sys_sav_tbl[a]]);
							}
							else if (((app.joyCnt & 128L) != 0) || (sel_ctrl == 2) ||
									 ((app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0))
							{
								// Paging up from a later page starts a slide animation by setting
								// a direction in menu_pos_spd_x. On page 0 it jumps to the last
								// page instead, so paging wraps. Paging down works the same way in
								// the other direction.
								if (app.selOptSta > 0)
								{
									snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = 1;
								}
								else
								{
									snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
									menu_flick_set(app, e / 4, app.selOptSta, 4, 1);
								}
							}
							else if (((app.joyCnt & 64L) != 0) || (sel_ctrl == 3) ||
									 ((app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0))
							{
								if (app.selOptSta < e)
								{
									snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = -1;
								}
								else
								{
									snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
									menu_flick_set(app, 0, app.selOptSta, 4, 1);
								}
							}
							else
							{
								// Releasing left and right on a volume row resets the step size.
								if (((app.selOpt >= 0) && (app.selOpt <= 1)) && ((app.joy & 192L) == 0))
								{
									app.genCnt = 0;
								}
								for (a = 0; a < 2; a++)
								{
									if ((k == 0) && (app.selOpt == (0 + a)))
									{
										if ((app.joy & key_anaall2[a]) != 0)
										{
											// b is the cursor offset along the 504-pixel bar that
											// starts at x 359. It is scaled to 0–100 through a
											// 65535 step. For example, b = 252 gives 252 * 65535 /
											// 504 = 32767, then 32767 * 100 / 65535 = 49.
											b = get_analog_item_bar_cur_pos(app, 359, 504, 1, a + 1);
											i = (int)((b * 65535 / 504) * 100 / 65535);
											b = app.sys_save[sys_sav_tbl[opt_dat_idx[0 + a]]];
											app.sys_save[sys_sav_tbl[opt_dat_idx[0 + a]]] = (sbyte)i;
											// The level is reapplied and the row is marked as
											// changed only when the dragged value differs from the
											// stored one.
											if (b != app.sys_save[sys_sav_tbl[opt_dat_idx[0 + a]]])
											{
												snd_vol_chg_idx(a, i);
												app.opt_sound_chg_flg[a] = 1;
											}
											k = 1;
										}
										else
										{
											// When the bar is released after a change, a sample
											// sound plays once and the flag is cleared.
											if (app.opt_sound_chg_flg[a] != 0)
											{
												// BGM & SE
												if (a == 1)
												{
													snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
												}
												// VOICE
												else if (a == 2)
												{
													voice_req_trans("voi", 1);
												}
												app.opt_sound_chg_flg[a] = 0;
											}
										}
									}
								}

								// SYSボタン
								if ((app.selOpt < 0) || (app.selOpt > 1))
								{
									if ((((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0) || (sel_ctrl != 0)))
									{
										// Row 6 is locked when the menu is opened from the title
										// or battle screen. It then neither plays the confirm
										// sound nor takes the cycling branch below.
										if ((app.selOpt != 6) || ((app.btl_jump == 0) && (app.title_jump == 0)))
										{
											snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
										}

										// Row 8 opens the position editor. Rows 2 and 99 open the
										// yes/no confirmation with "yes" preselected. Row
										// KEY_DIR_4 fills have_item_list from the first nine
										// sound_test_num_tbl entries and starts the scroll list
										// for the sound test.
										if (app.selOpt == 8)
										{
											menu_setting_init(app);
										}
										else if ((app.selOpt == 2) || (app.selOpt == 99))
										{
											app.selSubMnu = 1;
											app.selAsk = 0;
										}
										else if (app.selOpt == gameSystem.KEY_DIR_4)
										{
											app.selItm = 1;
											app.have_item_list_max = 9;
											for (a = 0; a < app.have_item_list_max; a++)
											{
												app.have_item_list[a] = sound_test_num_tbl[a];
											}
											app.itemIdxSta = 0;
											app.itemIdx = 0;
											dram_roll_init(2, 1, 300, 262, app.have_item_list, sound_test_str_tbl, null, 300, 60, ref app.have_item_list_max, 5, -2, 2);
										}
										else if ((opt_dat_idx[app.selOpt] == 22) && (app.title_jump != 0))
										{
											// iCade settings (row id 22); leaving them returns to gamPha 17
											app.gamPha = 58;
										}
										else if ((app.selOpt != 6) || ((app.btl_jump == 0) && (app.title_jump == 0)))
										{
											// f is the option id of the row. The row's value steps
											// up to opt_idx_cnt[f] - 1 and then wraps to 0. The
											// result is stored and saved at the end of this block.
											f = opt_dat_idx[app.selOpt];
											if ((app.selOpt == 99) && (app.sys_save[gameSystem.KEY_DIR_6] != 0))
											{
												app.sys_save[gameSystem.KEY_DIR_6] = 0;
												app.sys_save[sys_sav_tbl[f]] = 0;
												app.sys_save[1] = 1;
												shared_data._soundFlg = 1;
											}

											i = app.sys_save[sys_sav_tbl[f]];

											if (i < (opt_idx_cnt[f] - 1))
											{
												i++;
												if (app.selOpt == gameSystem.KEY_DIR_SC_DN)
												{
													app.sys_save[sys_sav_tbl[f]] = (sbyte)(i);
													vib_time_set(app, 3);
												}
												else if (app.selOpt == 6)
												{
													i = 2;
												}
											}
											else
											{
												i = 0;
												if (app.selOpt == gameSystem.KEY_DIR_SC_DN)
												{
													app.sys_save[sys_sav_tbl[f]] = (sbyte)(i);
													vib_time_set(app, 99);
												}
											}

											if (app.selOpt == 7)
											{
												ply_next_pos_init(app);

												// Value 3 of row 7 checks the scaled key image
												// against the screen edges. If the image would go
												// past the right or bottom limit, its position is
												// pulled back and saved. Values above 1 are stored
												// as i - 2 in sys_save[KEY_DIR_28], and lower values
												// go to sys_save[62].
												if (i == 3)
												{
													a = get_sys_image_size(2, 0) * gameSystem.KEY_ALL_WORK_IDX / 100;
													b = get_sys_image_size(2, 1) * gameSystem.KEY_ALL_WORK_IDX / 100;
													if ((gameSystem.KEY_DIR_30 + shared_data.key_disp_ofs[0].ofsX + a) > (480 - 10))
													{
														//画面の幅からはみ出す時は、その分を表示ずらす
														key_pos_chg(426 - a, 9999);
													}
													if ((340 + shared_data.key_disp_ofs[0].ofsY + b) > 610)
													{
														key_pos_chg(9999, 270 - b);
													}
													key_pos_save(app, shared_data.key_disp_ofs[0].ofsX, shared_data.key_disp_ofs[0].ofsY);
												}
												if (i > 1)
												{
													app.sys_save[gameSystem.KEY_DIR_28] = (sbyte)(i - 2);
												}
												else
												{
													app.sys_save[62] = (sbyte)(i);
												}
											}
											else if ((app.selOpt == 99))
											{
												app.selSubMnu = 2;
											}
											app.sys_save[sys_sav_tbl[f]] = (sbyte)(i);

											data_idx_save(app, app.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON);
										}
									}
								}
							}
						}
						else if (app.selSubMnu == 1)
						{
							// In the confirmation, selAsk 0 means "yes". A "yes" resets the volume
							// levels and reapplies them.
							if (((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0) || (sel_ctrl != 0))
							{
								snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
								app.selSubMnu = 0;
								if (app.selAsk == 0)
								{
									app.sys_save[2] = gameSystem.KEY_DIR_26;				// SE
									app.sys_save[gameSystem.KEY_DIR_12] = 60;					// MUSIC
									app.sys_save[gameSystem.KEY_DIR_13] = 0;					// VOICE

									for (a = 0; a < 2; a++)
									{
										snd_vol_chg_idx(a, app.sys_save[sys_sav_tbl[opt_dat_idx[0 + a]]]);
									}

									// Confirming row 99 also restores the listed display and
									// control settings, clears sys_save[200] to sys_save[243], and
									// resets the key position.
									if (app.selOpt == 99)
									{
										app.sys_save[3] = 1;						// 低負荷表示
										app.sys_save[gameSystem.KEY_DIR_4] = 0;		// ICADE調整
										app.sys_save[gameSystem.KEY_DIR_14] = 0;					// ダメージ演出
										app.sys_save[gameSystem.KEY_DIR_16] = 0;					// 小矢印表示
										app.sys_save[gameSystem.KEY_DIR_31] = 0;					// 常駐ガイド
										app.sys_save[gameSystem.KEY_DIR_8] = 1;						// 文字送り
										app.sys_save[gameSystem.KEY_DIR_30] = 100;					// テキスト速度
										app.sys_save[gameSystem.KEY_DIR_MENU] = 1;						// キーパッド
										app.sys_save[gameSystem.KEY_DIR_28] = 0;					// メッセージ位置
										app.sys_save[gameSystem.KEY_DIR_15] = 1;					// テキスト枠
										app.sys_save[gameSystem.KEY_DIR_ANA_ALL2] = 0;					// シンプルパッドボタン
										app.sys_save[gameSystem.KEY_DIR_ANA_ALL4] = 0;					// スタンダードパッドボタン
										app.sys_save[gameSystem.KEY_SENSOR_INIT] = 2;				// センサー補正値
										app.sys_save[gameSystem.KEY_DIR_ALL] = 1;					// 離脱モーダル
										app.sys_save[gameSystem.KEY_DIR_MAX] = 1;				// 全画面パッド表示
										app.sys_save[61] = 1;				// 設定かんたんモード
										app.sys_save[62] = 0;				// シンクロボタンON/OFF
										app.sys_save[63] = 0;				// シンクロ大小
										app.sys_save[USER_KEY_BUTTON_MAX] = 1;					// ユーザーキーパッド
										app.sys_save[65] = 1;				// シンクロボタンの出現タイミングの変更
										app.sys_save[67] = 0;				// OT-他のプレイヤーの立ち絵
										
										app.sys_save[6] = 1;						// 戦闘画面スキップ
										for (a = 200; a < 244; a++)
										{
											app.sys_save[a] = 0;
										}

										key_pos_chg(0, 0);
									}
									// 離脱モーダルで強制終了時にオプションの設定を保存する必要が有る為にここでオプションの設定保存処理を追加
									data_idx_save(app, app.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON);
								}
							}
							else if ((app.joyCnt & 192L) != 0)
							{
								snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
								// Left or right flips the answer between 0 and 1.
								app.selAsk = (app.selAsk + 1) & 1;
							}
						}
						else if (((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0) || (sel_ctrl != 0))
						{
							// In any other sub-menu state, select or a tap only returns to the
							// option list.
							snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							app.selSubMnu = 0;
						}
					}

					// フリック処理
					flick_chk = menu_flick_ctrl(app, ref app.selOptSta, 4);
					if (flick_chk != 0)
					{
						if (app.menu_flick_jump_idx >= 0)
						{
							app.selOpt = app.selOptSta = app.menu_flick_jump_idx;
							app.menu_flick_jump_idx = -1;
						}
						else
						{
							app.selOpt = app.selOptSta;
						}
						app.genCnt = 0;
					}
				}
				else
				{
					// curTim cycles through 0, 1 and 2 while the countdown runs.
					app.sysTim--;
					app.curTim = (app.sysTim % 3);
				}
			}
		}

		// タイトル、バトル選択画面からの呼び出しによって動作を変更
		if ((app.title_jump != 0) && (app.menu_act_time == 0))
		{
			// システムメニューから離れます
			if (app.title_menu_end_flg != 0)
			{
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);

				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 7;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				vib_time_set(app, 99);
				txt_spd_chg(app);
				// scr_flg[140] keeps the value of sys_save[KEY_DIR_11] that was in effect when the
				// menu was left. menu_option_ret compares against it to detect a change.
				app.scr_flg[140] = app.sys_save[gameSystem.KEY_DIR_11];

				app.title_jump = 0;
				data_idx_save(app, app.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON);

				analytics_setting(app);
				analytics_option_change_chk_exec(app);
				app.title_menu_end_flg = 0;
			}
			else if ((app.selItm != 0) && ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0))
			{
				snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
				app.selItm = 0;
				app.bk_bgm = app.bk_bgm2;
			}
			else if ((app.selSubMnu == 0) && ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0))
			{
				snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}
			else if ((app.selSubMnu != 0) && ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0))
			{
				snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
				app.selSubMnu = 0;
			}
		}
	}

	// 描画---------------------

	/**
	　オプション
	*/
	private void menu_option_draw(gameSystem.GameLib app)
	{
		// x and y are the page origin, z is the row on the page, and j is the option id of that
		// row. cd is reused as colour strength, blink value or font size.
		int i, j, x, y, z;
		int ad = 1;
		int during_work;
		string tmp_str;
		int cd;

		int layer_count = 1;
		int move_x = 0;
		int move_y = 0;
		int disp_crnt_pos;
		int ret_wk;

		int end_num;
		int view_num;
		int page_view_idx;
		int bar_col;
		int uv = 0;
		int vib_time = 0;
		int uab;

		sbyte[] opt_dat_idx;
		opt_dat_idx = opt_dat_idx_nor;
		if (app.sys_save[gameSystem.KEY_DIR_5] != 0)
		{
			opt_dat_idx = opt_dat_idx_clr;
		}

		// オーディオセッション調整
		snd_on_off_chk(app);

		// オプション ページ戻し
		view_num = opt_dat_idx.Length;
		page_view_idx = app.selOptSta;

		// While a jump is running, the page indicator already shows the target page and is not
		// shifted by menu_pos_add_x.
		if (app.menu_flick_jump_idx >= 0)
		{
			// ジャンプ中はスクロール位置が違っているのでページレイアウトを動かない状態に見える
			page_window_draw(app, 480, 127, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, (int)((view_num + 4 - 1) / 4), (int)(app.menu_flick_jump_idx / 4), 0, gameSystem.KEY_ALL_WORK_IDX * 8);
		}
		else
		{
			page_window_draw(app, 480, 127, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, (int)((view_num + 4 - 1) / 4), (int)(app.selOptSta / 4),
							 app.menu_pos_add_x, gameSystem.KEY_ALL_WORK_IDX * 8);
		}

		window_draw(app, 6, 8, 948, 104, 4, 1, 100);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		// The three description lines of the selected option are read from opt_setumei_tbl at
		// option id * 3 + line. They are only drawn while the page is not sliding.
		if (app.menu_pos_add_x == 0)
		{
			if ((app.selOpt == 6) && (app.title_jump != 0))
			{
				// 現在タイトルまたはバトル選択画面からの起動
				drawString_sub(app, "タイトルでは変更できません。", 480, gameSystem.KEY_DIR_2, 9);
			}
			else
			{
				for (i = 0; i < 3; i++)
				{
					drawString_sub(app, opt_setumei_tbl[opt_dat_idx[app.selOpt] * 3 + i], 480, gameSystem.KEY_DIR_2 + i * gameSystem.KEY_DIR_16, 9);
				}
			}
		}
		if (app.bk_bgm >= 0)
		{
			bgm_req(app, app.bk_bgm);
		}

		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

		// During a slide, clipping is turned off and the camera is reset so that two pages can be
		// drawn side by side. Both are restored after the row loop.
		if (app.menu_pos_add_x != 0)
		{
			req_flush(1);
			// カメラ行列
			g2d_req_init(layer_zoom[cam_layer],
						 (float)(move_x + screen_ofx),
						 (float)(move_y - screen_ofy), 960f, 640f, 480f, 320f);
			clip_enable_flg = false;
			move_x -= (int)(0 + screen_ofx);
			move_y -= (int)(0 + screen_ofy);
			layer_count = 2;
		}

		// The second layer is the neighbouring page, placed 960 pixels away. When menu_pos_add_x
		// is positive, ad becomes -1, so the previous page is drawn on the left. Otherwise the
		// next page is drawn on the right.
		for (i = 0; i < layer_count; i++)
		{
			x = 0 + move_x + app.menu_pos_add_x;
			if ((i != 0) && (app.menu_pos_add_x > 0))
			{
				ad = -1;
			}
			if ((app.menu_flick_jump_idx >= 0) && (i > 0))
			{
				// ジャンプ中４ページ目の欄が残らないための対応
				page_view_idx = app.menu_flick_jump_idx;
			}
			else
			{
				page_view_idx += (4 * i * ad);
			}
			x += (int)(960 * (i * ad));
			y = 0 + move_y;

			// The row count per page follows the same rule as the ctrl method: 3 rows on page 0,
			// and on the last page of a list that does not fill it, length % 4.
			end_num = 4;
			if ((page_view_idx == 0))
			{
				end_num = 3;
			}

			view_num = opt_dat_idx.Length;

			// 回すと４個ずつになるようにずらすしてる
			disp_crnt_pos = view_num / 4 * 4;	// 表示中最大数
			if (disp_crnt_pos == view_num)
			{
				disp_crnt_pos -= 4;
			}
			else if (page_view_idx >= disp_crnt_pos)
			{
				end_num = view_num % 4;	// 余剰分の表示数
			}

			for (z = 0; z < end_num; z++)
			{
				during_work = (int)((page_view_idx + z));
				j = (int)(opt_dat_idx[during_work]);
				cd = 3;
				if (app.selOpt == during_work)
				{
					if ((app.selGrp != 0) || (app.title_jump != 0))
					{
						cd = 0;
					}
				}

				// Rows 0 to 2 are shifted down by uv.
				uv = 0;
				if (during_work <= 2)
				{
					uv = gameSystem.KEY_DIR_ANA_ALL2;
				}
				ret_wk = gameSystem.KEY_DIR_2;
				bar_col = 0;
				if (app.menu_pos_add_x == 0)
				{
					// Touch areas are only registered while the page is still and no sub-menu or
					// list is open. The selected row registers a narrower area, which starts at
					// the bar or value box instead of the left edge.
					if ((app.selSubMnu == 0) && (app.selItm == 0))
					{
						if ((during_work == 0))
						{
							if (app.selOpt == during_work)
							{
								sys_key_req(gameSystem.KEY_DIR_ANA_ALL2, 309, 185 + uv, 604, gameSystem.KEY_DIR_28, 1, 2);
							}
							else
							{
								sys_key_req(gameSystem.KEY_DIR_ANA_ALL2, 0, 185 + uv, gameSystem.KEY_ALL_WORK_IDX * 8, gameSystem.KEY_DIR_28, 1, 2);
							}
						}
						else if ((during_work == 1))
						{
							if (app.selOpt == during_work)
							{
								sys_key_req(gameSystem.KEY_DIR_ANA_ALL3, 309, 287 + uv, 604, gameSystem.KEY_DIR_28, 1, 2);
							}
							else
							{
								sys_key_req(gameSystem.KEY_DIR_ANA_ALL3, 0, 287 + uv, gameSystem.KEY_ALL_WORK_IDX * 8, gameSystem.KEY_DIR_28, 1, 2);
							}
						}
						else
						{
							vib_time = 0;
							uab = gameSystem.KEY_ALL_WORK_IDX * 8;
							if (app.selOpt == during_work)
							{
								vib_time = 443;
								uab = 420;
							}
							sys_key_req(gameSystem.KEY_DIR_2 + z, vib_time, 171 + z * 102 + uv, uab, 70, 1, 2);
						}
					}
					if ((app.selOpt == during_work))
					{
						ret_wk |= 0x4000;	// カーソル表示
						bar_col = 4;	// カーソル位置＆枠
						cd = 100;
						if ((app.selSubMnu == 0) && (app.selItm == 0))
						{
							cd = icade_col_par_get();
						}
						else
						{
							bar_col = 0;
						}
						if ((during_work >= 0) && (during_work <= 1))
						{
							// The highlight colour scales the channel values 255, 128 and 128 by
							// cd percent. For example, cd = 50 gives 127, 64 and 64. The same
							// fixed high byte is added in both cases.
							fillRectRGB(x + 4, y + 171 + z * 102 + uv, 948, 70,
										((255 * (int)cd / 100) & 255) + ((128 * (int)cd / 100) & 255) * 0x100 + ((128 * (int)cd / 100) & 255) * 0x10000 + 2130706432, 0, 1);
						}
						else
						{
							fillRectRGB(x + 4, y + 171 + z * 102 + uv, 948, 70,
										(((255 * (int)cd / 100) & 255) + ((128 * (int)cd / 100) & 255) * 0x100 + ((128 * (int)cd / 100) & 255) * 0x10000 + 2130706432), 0, 1);
						}
					}
				}
				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				cd = 100;

				// When row 6 is locked by a title or battle launch, it is drawn in grey and shows
				// "－－－" instead of its value.
				if (during_work == 6)
				{
					if ((app.btl_jump != 0) || (app.title_jump != 0))
					{
						__setColor(app, 0x949494);
						cd = gameSystem.KEY_DIR_ANA_ALL;
					}
				}

				if ((during_work >= 0) && (during_work <= 1))
				{
					drawString_sub(app, opt_idx_str[j], x + 105, y + (197 + 102 * z) + uv, 8);
				}
				else
				{
					window_draw(app, x + 443, y + 171 + z * 102 + uv, 420, 70, ret_wk, bar_col, (int)(cd));
					drawString_sub(app, opt_idx_str[j], x + 105, y + (197 + 102 * z) + uv, 8);
				}
				cd = 9;
				setShadowColor(app, 0);
				if (app.selOpt == during_work)
				{
					if ((app.selGrp != 0) || (app.title_jump != 0))
					{
						__setColor(app, 0xffff00);
					}
				}
				else
				{
					__setColor(app, 0xffffff);
				}
				if (during_work == 6)
				{
					if ((app.btl_jump != 0) || (app.title_jump != 0))
					{
						__setColor(app, 0x949494);
					}
				}
				if ((during_work < 0) || (during_work > 1))
				{
					ret_wk = 653;
					disp_crnt_pos = 194 + 102 * z + uv;
					// A row whose sys_sav_tbl entry is negative has no stored value and always
					// shows its first string. Otherwise the stored value indexes opt_dat_str.
					tmp_str = gameSystem.opt_dat_str[j][0];
					if (sys_sav_tbl[j] >= 0)
					{
						tmp_str = gameSystem.opt_dat_str[j][app.sys_save[sys_sav_tbl[j]]];
					}

					if (during_work == 6)
					{
						if ((app.btl_jump != 0) || (app.title_jump != 0))
						{
							drawString_sub(app, "－－－", x + ret_wk, y + disp_crnt_pos, cd);
							continue;
						}
					}
					drawString_sub(app, tmp_str, x + ret_wk, y + disp_crnt_pos, cd);
				}
				// The volume gauges read sys_save[2] and sys_save[KEY_DIR_12] directly.
				if (during_work == 0)
				{
					vol_gage_draw(app, app.sys_save[2], 100, x + 359, y + 185 + uv, 504);
				}
				if (during_work == 1)
				{
					vol_gage_draw(app, app.sys_save[gameSystem.KEY_DIR_12], 100, x + 359, y + 185 + 102 + uv, 504);
				}

			}

		}

		if (app.menu_pos_add_x != 0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}

		// sysTim / 4 % 4 makes the two page arrows move by 0 to 3 pixels in opposite directions as
		// the timer changes. Each arrow also registers a touch area for paging.
		draw_ptn_sub2(app, 244, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(gameSystem.KEY_DIR_SC_UP, 10, 290, gameSystem.KEY_DIR_ANA_ALL, 60, 1, 2);
		draw_ptn_sub2(app, 245, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(gameSystem.KEY_DIR_SC_DN, 895, 290, gameSystem.KEY_DIR_ANA_ALL, 60, 1, 2);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		tmp_str = string.Empty;
		if (shared_data.crack_flg != 0)
		{
			tmp_str += "a";
		}
		// The footer text and the width of its touch area depend on selEqu.
		if (app.selEqu == 0)
		{
			drawString_sub(app, "" + ver_str + tmp_str, gameSystem.KEY_DIR_26, 610, 8);
			sys_key_req(gameSystem.KEY_DIR_11, gameSystem.KEY_DIR_16, 595, 150, gameSystem.KEY_DIR_MENU, 1, 2);
		}
		else
		{
			drawString_sub(app, "2016" + "/" + "10" + "/" + "23 21:48", gameSystem.KEY_DIR_26, 610, 8);
			sys_key_req(gameSystem.KEY_DIR_11, gameSystem.KEY_DIR_16, 595, 306, gameSystem.KEY_DIR_MENU, 1, 2);
		}

		if (app.selSubMnu != 0)
		{
			if (app.selSubMnu == 1)
			{
				// 確認画面
				fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);

				if (app.selOpt == 2)
				{
					// The answer index is drawn as (selAsk + 1) & 1, so the window's choice order
					// is the reverse of selAsk.
					sel_window_draw(app, 8, 205, menu_sel_str_tbl[8], menu_sel_ans_str_tbl[8], 2, (app.selAsk + 1) & 1, gameSystem.KEY_DIR_1, 1);
				}
				else
				{
					sel_window_draw(app, 8, 205, menu_sel_str_tbl[9], menu_sel_ans_str_tbl[9], 2, (app.selAsk + 1) & 1, gameSystem.KEY_DIR_1, 1);
				}
			}
		}
		else if (app.selItm != 0)
		{
			//選曲画面
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			window_draw(app, 0, 190, 960, 345, 1, 5, 100);
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);

			dram_area_set(2, 321, 249, 271, 185, 400, 362);
			dram_roll_item_draw(app, 2, 321, 249, ref app.itemIdxSta, 1, 6);

			__setColor(app, 0xffffff);
			setFont(0, 30);
			drawString_sub(app, "選曲してください", 480, 200, 9);

			for (j = 0; j < 2; j++)
			{
				ret_wk = gameSystem.KEY_DIR_2;
				bar_col = 0;
				__setColor(app, 0xffffff);
				// The stop and play buttons are highlighted only when sys_save[KEY_DIR_17] is
				// nonzero. They use selPos 0 and 2 for j = 0 and j = 1.
				if (((j * 2) == app.selPos) && (app.sys_save[gameSystem.KEY_DIR_17] != 0))
				{
					ret_wk |= 0x4000;	// カーソル表示
					__setColor(app, 0xffff00);
					bar_col = 4;
				}
				setFont(0, gameSystem.KEY_DIR_10);
				window_draw(app, 80 + j * 640, 331, 160, 100, ret_wk, bar_col, 100);
				sys_key_req(14 + j, 80 + j * 640, 331, 160, 100, 1, 2);

				if (j == 0)
				{
					tmp_str = "停止";
				}
				else
				{
					tmp_str = "再生";
				}
				drawString_sub(app, tmp_str, 160 + j * 640, 369, 9);

			}
			setFont(0, gameSystem.KEY_DIR_10);
		}

		drawButtonEula(app);
		drawButtonNasuFont(app);
	}

	/**
	オプション　戻る。
	*/
	private void menu_option_ret(gameSystem.GameLib app)
	{
		int k;
		// The back action closes the sound test first, then a sub-menu. Only from the option list
		// does it save, send the analytics, and return to the system menu with the option cursor
		// state reset.
		if(app.selItm != 0)
		{
			app.selItm = 0;
			app.bk_bgm = app.bk_bgm2;
		}
		else if(app.selSubMnu == 0)
		{
			data_idx_save(app, app.sys_save,0, 0, gameSystem.SYS_KEY_BUTTON_ON);
			analytics_setting( app );
			analytics_option_change_chk_exec( app );
			vib_time_set( app , 99 );
			txt_spd_chg( app );
			// A game level change event is sent only if sys_save[KEY_DIR_11] differs from the
			// value recorded in scr_flg[140]. The new value is then recorded.
			if(app.scr_flg[140] != app.sys_save[gameSystem.KEY_DIR_11])
			{
				k = get_story_quest_num(app);
				analytics_gameLV_change( app, (app.sys_save[gameSystem.KEY_DIR_11] & 255 ), k, 1 );
			}
			app.scr_flg[140] = app.sys_save[gameSystem.KEY_DIR_11];

			app.chrMakChk = true;

			app.selMnu = 8;
			sel_ctrl_sub_init(app, 1,app.selSys,5,1,1);
			app.sub_cock_draw_cancel_flg = 0;

			app.menu_title = "SYSTEM";
			app.selGrp = 0;
			app.selOpt = 0;
			app.genCnt = 0;
			app.selEqu = 0;
			app.selItm = 0;
			app.selPos = 0;
			kill_menu();
		}
		else
		{
			app.selSubMnu = 0;
		}
	}

	/**
	オプション　位置設定の設定。
	@mnu_grp 内部処理専用
	*/
	private void menu_setting_init(gameSystem.GameLib app)
	{
		app.selAsk = 0;
		app.genFlg = 0;	// 編集中の変更対象 0;+x,1;-x,2;+y,3;-y
		// The editor reuses selEqu and genCnt to hold the current key display offsets as its
		// editable X and Y.
		app.selEqu = shared_data.key_disp_ofs[0].ofsX;		// 初期値として保存値を表示したい
		app.genCnt = shared_data.key_disp_ofs[0].ofsY;
		app.selItm = 0;
		app.selUse = 0;

		app.menu_title = "位置設定";

		// When the menu was opened from the title, only sub_menu_flg is set. Otherwise the
		// editor's control, draw and return handlers are added with add_menu.
		if( app.title_jump != 0 )
		{
			app.sub_menu_flg = 1;
		}
		else
		{
			add_menu(menu_setting_ctrl,menu_setting_draw,menu_setting_ret);
		}
	}
}
