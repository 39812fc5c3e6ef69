/*
 * Runs the skill menu, drawing and control alike, for both the field menu and battle.
 * menu_skill_ctrl is called each frame to turn touch taps and key input into a focus area in
 * selSys (0 group row, 1 skill list, 2 the character portrait the comments call 立ち絵), a group, a
 * cursor and page inside have_item_list, and a party member in show_chr. Choosing a skill starts
 * either a field use effect or target selection, or pushes a battle phase. menu_skill_ret leaves
 * the menu through kill_menu, and menu_skill_soubi_init readies the equipment screen's models and
 * camera before it registers its own handlers with add_menu.
 */
using UnityEngine;

public partial class @gameSystem {
	/// <summary>
	/// Takes one frame of input for the skill menu. Local tap_key_select is 1 when the tapped list
	/// row was already under the cursor, so the tap confirms it, and 2 when a tapped portrait
	/// changed show_chr; the code below treats both like key presses.
	/// </summary>
	void menu_skill_ctrl(GameLib app)
	{
		int a;
		int ix = 0;
		int b;
		int tap_key_select = 0;
		int grp_tap_on = 0;
		int f;
		int g;
		int tap_key_mode = 0;
		// b is the scr_hensu value at an offset indexed by show_chr. The list builders below use
		// it, and it is read again after show_chr changes.
		b = app.scr_hensu[(int)(269 + app.show_chr)];
		// g keeps show_chr from the start of the frame, so a change made this frame can be
		// detected and the previous character's model released.
		g = app.show_chr;
		if (app.battle_flg)
		{
			// In battle the page window's vertical position is shifted by KEY_DIR_30.
			tap_key_mode = KEY_DIR_30;
		}
		// ディアログ表示中は動作ストップ
		if (app.dialogFlg == 0)
		{
			// Taps are ignored while any of these held-key bits is set or while menu_pos_add_x is
			// nonzero, so a tap cannot conflict with a key press or a sliding menu.
			if (((app.joyCnt & ((1024 | 1024|128|64|1|8))) == 0) && (app.menu_pos_add_x == 0))
			{
				if ((app.joyTrg & ((63 << 14))) != 0)
				{
					// Tap bits 14 to 19 pick a group. Tapping the group that is already selected
					// only moves focus into the list, and only when the list has entries.
					a = get_sc_key_idx(app.joyTrg & ((63 << 14)) );
					if (app.selGrp != a)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						app.selGrp = a;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						
						if (app.battle_flg == false){
							// Outside battle the list is rebuilt with mask 0 whatever the group,
							// and focus goes to the list when it has entries, or to the group row
							// when it is empty.
							use_skill_list_set(app, 0, b, 0);
							sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
							app.selSys = 0;
							if (app.have_item_list_max > 0)
							{
								app.selSys = 1;
							}
						}
						else
						{
							// Battle groups: each index below use_zoku_max - 1 filters by the
							// attribute bit 1 << use_zoku_tbl[selGrp], index use_zoku_max - 1
							// builds with -1 in mode 4, and any higher index builds the formation
							// list.
							if (app.selGrp < app.use_zoku_max - 1)
							{
								use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], b, 1);
								app.item_show_mode = 2;
							}
							else if (app.selGrp < app.use_zoku_max)
							{
								use_skill_list_set(app, -1, b, 4);
								app.item_show_mode = 3;
							}
							else
							{
								// 並び順を設定
								app.have_item_list_max = 0;
								for (a = 0; a < 3; a++)
								{
									if (btl_narabi_idx_get2(app, a + 1) != -1)
									{
										// Only slots for which btl_narabi_idx_get2 gives an index
										// add an entry. For example with a = 1 and a scr_hensu
										// value of 85 at 40, the entry is 151 + 3 + 85/40 = 156.
										app.have_item_list[(int)(app.have_item_list_max++)] = (short)(151 + (a * 3) + (app.scr_hensu[(int)(25 + 14 + a)] / 40));
									}
								}
								app.item_show_mode = 6;
							}
							sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
						}
					}
					else
					{
						if ((app.selSys == 0) && (app.have_item_list_max > 0))
						{
							app.selSys = 1;
						}
					}
					grp_tap_on = 1;

				}else if ((app.joyTrg & ((255 << 20))) != 0)
				{
					// Tap bits 20 to 27 map to list rows relative to the current page start. A
					// second tap on the same row sets tap_key_select to 1 so the selection code
					// below uses it.
					ix = get_sc_key_idx(app.joyTrg & ((255 << 20))) - 6 + app.itemIdxSta;
					if (app.itemIdx != ix)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						app.itemIdx = ix;
					}
					else
					{
						tap_key_select = 1;
					}
					app.selSys = 1;
				}else if ((app.battle_flg == false) && ((app.joyTrg & ((31L << 28))) != 0))
				{
					// Tap bits 28 to 32 pick a party member (index minus 14). This only works
					// outside battle and only when the member differs, after which the
					// character-change block below rebuilds the menu.
					a = get_sc_key_idx(app.joyTrg & ((31L << 28))) - 14;
					if (app.show_chr != a)
					{
						app.show_chr = (sbyte)a;
						tap_key_select = 2;
						app.selSys = 1;
					}
				}else if ((app.skill_equ_flg != 0) && ((app.joyTrg & _KEY_DIR_19) != 0))
				{
					// In skill_equ_flg mode, this tap closes the skill menu. Setting the flag to 2
					// first means menu_skill_ret clears it without calling menu_skill_soubi_ret.
					app.skill_equ_flg = 2;
					menu_skill_ret(app);
					grp_tap_on = 1;
					app.selOptSta = 1;
					// ヒントメッセージ
					skill_soubi_chk(app, app.scr_hensu[(int)(269 + app.show_chr)]);
				}

			}
			// A group tap this frame skips all key and list handling, so one press is not handled
			// twice.
			if (grp_tap_on == 0)
			{
				// ページこうどうのこんとろーる
				if ((app.selSys == 0) && (app.menu_pos_add_x == 0))
				{
					// In skill_equ_flg mode, pressing left or right (64 or 128) on the group row
					// closes the menu the same way the tap above does.
					if ((app.skill_equ_flg != 0) && ((app.joyCnt & ((64|128)))) != 0)
					{
						app.skill_equ_flg = 2;
						menu_skill_ret(app);
						app.selOptSta = 2;
						// ヒントメッセージ
						skill_soubi_chk(app, app.scr_hensu[(int)(269 + app.show_chr)]);
					}else
					{
						// sel_ctrl moves along the group row. A new group resets the cursor and
						// page and rebuilds the list, following the same branches as the tap path.
						a = sel_ctrl(app);
						if (a != app.selGrp)
						{
							app.selGrp = a;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							if (app.battle_flg == false)
							{
								use_skill_list_set(app, 0, b, 0);
							}
							else
							{
								if (app.selGrp < app.use_zoku_max - 1)
								{
									use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], b, 1);
									app.item_show_mode = 2;
								}
								else if (app.selGrp < app.use_zoku_max)
								{
									use_skill_list_set(app, -1, b, 4);
									app.item_show_mode = 3;
								}
								else
								{
									// 並び順を設定
									app.have_item_list_max = 0;
									for (a = 0; a < 3; a++)
									{
										if (btl_narabi_idx_get2(app, a + 1) != -1)
										{
											app.have_item_list[(int)(app.have_item_list_max++)] = (short)(151 + (a * 3) + (app.scr_hensu[(int)(25 + 14 + a)] / 40));
										}
									}
									app.item_show_mode = 6;
								}
							}
						}else
						{
							if (app.have_item_list_max > 0)
							{
								if (app.battle_flg == false)
								{
									// Outside battle, bit 1 (up per the comments below) moves
									// focus to the portrait, while bit 8 (down) enters the list at
									// the page's first entry.
									if ((app.joyTrg & 1) != 0)
									{
										snd_req_sub(app, KEY_DIR_8, 1);
										app.selSys = 2;
									}else if ((app.joyTrg & 8) != 0)
									{
										snd_req_sub(app, KEY_DIR_8, 1);
										app.selSys = 1;
										app.itemIdx = app.itemIdxSta;
									}
								}else
								{
									if (app.have_item_list_max > 0)
									{
										if ((app.joyTrg & 1) != 0)
										{
											snd_req_sub(app, KEY_DIR_8, 1);
											app.selSys = 1;
											// Up wraps to the bottom row of the page in the same
											// column. For example with itemIdxSta 8 and 11
											// entries, 8 + 6 = 14 steps back to 12 and then 10.
											app.itemIdx = app.itemIdxSta + 8 - 2;
											while (app.itemIdx >= app.have_item_list_max)
											{
												app.itemIdx -= 2;
											}
										}else if ((app.joyTrg & 8) != 0)
										{
											snd_req_sub(app, KEY_DIR_8, 1);
											app.selSys = 1;
											app.itemIdx = app.itemIdxSta;
										}
									}
								}
							}else
							{
								// With an empty list, up or down outside battle can only move
								// focus to the portrait.
								if ((app.battle_flg == false) && ((app.joyTrg & (1 | 8)) != 0))
								{
									snd_req_sub(app, KEY_DIR_8, 1);
									app.selSys = 2;
								}
							}
						}
					}
				}else
				{
					// The portrait branch runs for selSys 2 and for a portrait tap. Once the
					// portrait keys are handled it returns at the end of the frame, so the list
					// and flick code below never run in the same frame.
					if ((app.selSys == 2) || (tap_key_select == 2))
					{
						if (app.menu_pos_add_x == 0)
						{
							if ((app.joyTrg & 128) != 0)
							{
								// 左キー
								app.show_chr--;
								// Left wraps around, so with player_max 3 index 0 goes to -1 and
								// becomes 2.
								if ((int)app.show_chr < 0)
								{
									app.show_chr += app.player_max;
								}
							}else if ((app.joyTrg & 64) != 0)
							{
								// 右キー
								app.show_chr++;
								if ((int)app.show_chr >= app.player_max)
								{
									app.show_chr = 0;
								}
							}else if ((app.joyTrg & 1) != 0)
							{
								a = app.selSys;
								// Up from the portrait lands on the last row of the current list
								// page, using the same column back-off as above.
								if (app.have_item_list_max > 0)
								{
									app.selSys = 1;
									app.itemIdx = app.itemIdxSta + 8 - 2;
									while (app.itemIdx >= app.have_item_list_max)
									{
										app.itemIdx -= 2;
									}
								}
								else if (!app.battle_flg && app.skill_equ_flg == 0)
								{
									// グループ開始位置に戻す
									if (app.use_zoku_max > 1)
									{
										app.selSys = 0;
									}
								}
								else
								{
									app.selSys = 0;
								}
								// SE
								if (a != app.selSys)
								{
									snd_req_sub(app, KEY_DIR_8, 1);
								}
							}else if ((app.joyTrg & 8) != 0)
							{
								a = app.selSys;
								if (!app.battle_flg && app.skill_equ_flg == 0)
								{
									// 脱力は選択状態を戻さない
									app.selSys = 0;
									// With only one group, down goes straight to the list, and
									// back to the portrait when the list is empty.
									if (app.use_zoku_max == 1)
									{
										app.selSys = 1;
										app.itemIdx = app.itemIdxSta;
									}
									if ((app.selSys == 1) && (app.have_item_list_max == 0))
									{
										app.selSys = 2;
									}
								}
								else
								{
									app.selSys = 0;
								}
								// SE
								if (a != app.selSys)
								{
									snd_req_sub(app, KEY_DIR_8, 1);
								}
							}
							// 使用者の属性に変化があるなら一覧を再作成
							if (g != app.show_chr)
							{
								snd_req_sub(app, KEY_DIR_8, 1);
								// A new character means the menu is rebuilt from scratch:
								// selection, page and group are reset and the list is rebuilt in
								// mode 2 for the new value of b.
								b = app.scr_hensu[(int)(269 + app.show_chr)];
								app.selPos = 0;
								app.selGrp = 0;
								app.itemIdx = 0;
								app.itemIdxSta = 0;
								app.selSubMnu = 0;
								app.sftKeyChg2 = 0;
								use_skill_list_set(app, 0, b, 2);
								app.menu_title = "SKILL";
								menu_flick_init(app);
								page_window_touch_init(app);
								sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
								// タップ操作のキーだったらステータスにフォーカスを移す
								if (tap_key_select == 2)
								{
									app.selSys = 0;
									if (app.have_item_list_max > 0)
									{
										app.selSys = 1;
									}
								}
								// 装備更新する場合
								if (app.skill_equ_flg != 0)
								{
									app.genCnt = 5;
									// Releases the model of the character shown before the change
									// (g). A clear bit in btl_model_load_flg, which
									// menu_skill_soubi_init sets, means the image is deleted
									// through soubi_chr_img_del, and a set bit means the 3D object
									// is queued for deletion.
									if ((app.btl_model_load_flg & (1 << (int)(app.scr_hensu[(int)(269 + g)]))) == 0)
									{
										soubi_chr_img_del(app, (int)(app.scr_hensu[(int)(269 + g)]));
									}
									else
									{
										g3d_del_req(GSYS.cobj_data_obj[0 + (int)(app.scr_hensu[(int)(269 + g)])]);
									}
								}
							}
							return;
						}
					}
					// a is the start index of the last page of eight. 13 entries give 8, and 16
					// entries give 16, which is then reduced to 8.
					a = app.have_item_list_max / 8 * 8;
					if (a == app.have_item_list_max)
					{
						a -= 8;
					}
					f = menu_flick_chk(app, app.itemIdxSta, a);
					if (f == 0)
					{
						// Page count rounds up, so 13 entries give (13 + 7) / 8 = 2 pages, and the
						// current page is itemIdxSta / 8. A positive result is the tapped page
						// number plus one.
						f = page_window_touch_ctrl(app, ((60 * 8)) * 1, ((23 * 8) + tap_key_mode), KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
						if (f > 0)
						{
							if (f - 1 != app.itemIdxSta / 8)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								// ページ切り替え
								menu_flick_set(app, f - 1, app.itemIdxSta, 8, 0);
							}
							else
							{
								// ページウィンドウのタッチを開放
								page_window_touch_init(app);
							}
						}
					}else if (f == 2)
					{
						// Flick results 2 and 3 jump to the first page or the last page.
						menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
					}else if (f == 3)
					{
						menu_flick_set(app, a / 8, app.itemIdxSta, 8, 1);
					}
					if (f == 0)
					{
						// Selection goes ahead on the select key or on a tap that confirms, and
						// only when the list has entries.
						if ((((app.joyTrg & _KEY_DIR_SELECT) != 0) || (tap_key_select != 0)) && (app.have_item_list_max > 0))
						{
							if (app.battle_flg == false)
							{
								// Field use requires chr_para_get field 6 above zero and none of
								// the three flag bits set in the character's scr_hensu word.
								// Otherwise a dialog reports the character cannot act.
								if ((chr_para_get(app, app.scr_hensu[(int)(269 + app.show_chr)], 6) > 0) && ((app.scr_hensu[(int)(1040 + app.scr_hensu[(int)(269 + app.show_chr)])] & (1024 + 32768 + 262144)) == 0))
								{
									// Nothing happens when skill_use_chk returns nonzero.
									if (skill_use_chk(app, app.scr_hensu[(int)(269 + app.show_chr)], app.have_item_list[app.itemIdx], get_chr_sp(app, app.scr_hensu[(int)(269 + app.show_chr)]), 0) == 0)
									{
										snd_req_sub(app, KEY_DIR_9, 1);
										
										// 連携技か逃走の場合は、使用メッセージ
										if (((skill_data_tbl[app.have_item_list[(int)(app.itemIdx)]][2 + 6] == 117) || (skill_data_tbl[app.have_item_list[(int)(app.itemIdx)]][3 + 6] == 117)) && (skill_data_tbl[app.have_item_list[(int)(app.itemIdx)]][1 + 6] == 0))
										{
											// ア・カータイムの時は効果再生しない、通知をテキストで
											// 執行猶予中の場合もテキストで通知するだけ
											if ((app.scr_hensu[(int)(SYS_KEY_BUTTON_ON)] == 0) && (app.scr_hensu[(int)(299)] <= 0))
											{
												// mnuFlg bit 1048576 together with
												// menu_item_warp_init starts the use effect, with
												// menu_skill_draw as the draw delegate. The use_item
												// fields record which skill is used and by whom for
												// that effect.
												app.mnuFlg |= 1048576;
												// アイテム演出デリゲート
												menu_item_warp_init(app, menu_skill_draw);
												app.item_use_mode = 5;
												app.use_item_num = (int)app.have_item_list[(int)(app.itemIdx)];
												app.use_item_chr = app.scr_hensu[(int)(269 + app.show_chr)];
												app.use_item_wait_cnt = 0;
											}
											else
											{
												app.sftKeyChg = 0;
												app.dialogFlg = 2;
												dialog(app, "使用できませんでした｡");
											}
										}
										else
										{
											app.joy_wait = 3;
											// 使用効果音
											if (((skill_data_tbl[app.have_item_list[(int)(app.itemIdx)]][2] == 10) || (skill_data_tbl[app.have_item_list[(int)(app.itemIdx)]][2 + 6] == 133) || (skill_data_tbl[app.have_item_list[(int)(app.itemIdx)]][2 + 7] == 133)))
											{
												if (skill_data_tbl[app.have_item_list[(int)(app.itemIdx)]][3] == 0)
												{
													app.item_use_mode = 5;
													app.selUse = 0;
													// 自分
													sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
												}
												else
												{
													app.item_use_mode = 6;
													app.selUse = 0;
													// 自分以外
													sel_ctrl_init(app, 1, app.selUse, 2);
												}
											}else
											{
												app.item_use_mode = 6;
												app.selUse = 0;
												// 自分以外
												sel_ctrl_init(app, 1, app.selUse, 2);
											}
											app.use_item_num = (int) app.have_item_list[app.itemIdx];
											app.use_item_chr = app.scr_hensu[(int)(269 + app.show_chr)];
											// mnuFlg bit 8192 marks target selection, and
											// menu_skill_draw stops drawing its extra window while
											// the bit is set.
											app.mnuFlg |= 8192;
											app.sftKeyChg2 = 0;
											app.show_chr_sel = 0;
											app.not_flip_cnt = 1;
											app.use_item_wait_cnt = 0;
											// コックの吹き出し描画するな
											app.sub_cock_draw_cancel_flg = 1;
										}
									}
								}
								else
								{
									app.dialogFlg = 2;
									dialog(app, "使用できる状態ではありません！");
								}
							}
							else
							{
								int skill_se_ve;
								skill_se_ve = app.have_item_list[(int)(app.itemIdx)];
								if (skill_se_ve != -1)
								{
									// Skills with column 8 equal to 22 are refused when
									// living_chr_get plus jyogai_chk equals btl_ply_max.
									if ((skill_data_tbl[skill_se_ve][8] != 22) || (living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max))
									{
										// 逃走技は最後の項目以外無効（実行猶予の対応）
										if ((skill_data_tbl[skill_se_ve][8] != 117) || (app.btl_esc_flg)){
											a = (int)app.scr_hensu[(int)(269 + app.btl_act_que_tbl[0])];
											app.skillIdxSta = skill_se_ve;
											// The current battle phase is pushed onto ret_btl_pha
											// before the check, and it is popped back below if the
											// check fails.
											app.ret_btl_pha[(int)app.ret_btl_pha_idx++] = app.btl_pha;
											app.selUse = 0;
											app.btl_com_dat = 2;
											// The check is skipped while bcombo_ply_flg is set.
											// Otherwise the acting character's SP from
											// get_btl_chr_sp_write must satisfy skill_use_chk.
											if (app.bcombo_ply_flg || (skill_use_chk(app, a, app.skillIdxSta, get_btl_chr_sp_write(app, app.btl_act_que_tbl[0]), 1) == 0))
											{
												snd_req_sub(app, KEY_DIR_9, 1);
												app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 4;
												app.btl_chr_skill[(int)app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
												app.not_flip_cnt = 1;
												app.sftKeyChg2 = 0;
												app.tag_set_flg = false;
												// The cursor and page are saved in itemIdxKeep and
												// itemIdxStaKeep so the list can be reopened at the
												// same spot.
												app.itemIdxKeep = app.itemIdx;
												app.itemIdxStaKeep = app.itemIdxSta;
												// Skills with column 2 equal to 10 or 11 and column
												// 3 not 14 go to phase 6 with fast_tag_set(0) and a
												// reset of the alpha positions. All other skills go
												// to phase 7 with fast_tag_set(1).
												if ((skill_data_tbl[app.skillIdxSta][2] == 10) || (skill_data_tbl[app.skillIdxSta][2] == 11))
												{
													// HP回復してポーズの処置を変更
													if (skill_data_tbl[app.skillIdxSta][3] != 14)
													{
														app.btl_pha = 6;
														fast_tag_set(app, 0);
														btl_alpha_pos_reset(app);
													}
													else
													{
														app.btl_pha = 7;
														fast_tag_set(app, 1);
													}
												}else
												{
													app.btl_pha = 7;
													fast_tag_set(app, 1);
												}
												if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
												{
													// Sets the app field rather than the local variable,
													// and only on a select key press. A tap confirmation
													// leaves the field unchanged.
													app.tap_key_select = true;
												}
											}
											else
											{
												app.ret_btl_pha_idx--;
												app.btl_pha = app.ret_btl_pha[(int)app.ret_btl_pha_idx];
											}
										}
									}
								}
							}
						}
						else
						{
							a = app.itemIdx;
							if (app.item_show_mode == 6){
								// In the single-column formation list, holding down on the last
								// entry or up on the first skips cursor movement, so the unchanged
								// index reaches the edge handling below.
								if ((((app.joyCnt & 8) == 0) || (app.itemIdx != app.have_item_list_max - 1)) && (((app.joyCnt & 1) == 0) || (app.itemIdx != 0)))
								{
									item_csr_ctrl3(app, 3, app.have_item_list_max, 1, ref app.itemIdx, ref app.itemIdxSta);
								}
							}else
							{
								item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
							}
							// The cursor did not move, so the press reached an edge of the list
							// and is handled here as a focus change or a wrap.
							if (a == app.itemIdx)
							{
		
								if (app.battle_flg == false)
								{
									if ((app.joyCnt & 1) != 0)
									{
										// 上
										snd_req_sub(app, KEY_DIR_8, 1);
										if (app.skill_equ_flg == 0)
										{
											// グループが１個以下だとポップアップ移動させない
											if (app.use_zoku_max == 1)
											{
												app.selSys = 2;
											}
											else
											{
												app.selSys = 0;
											}
										}
										else
										{
											app.selSys = 0;
										}
									}else if ((app.joyCnt & 8) != 0)
									{
										// 下
										snd_req_sub(app, KEY_DIR_8, 1);
										// グループが無いと右キーを立ち絵に鎮座
										if (app.skill_equ_flg == 0)
										{
											// スキル一覧が１個以上あると立ち絵へ移動
											if (app.have_item_list_max > 0)
											{
												app.selSys = 2;
											}
											else
											{
												app.selSys = 0;
											}
										}
										else
										{
											app.selSys = 2;
										}
									}
									
								}else
								{
									if ((app.joyCnt & 1) != 0)
									{
										// 上
										snd_req_sub(app, KEY_DIR_8, 1);
										// In battle, up at the top wraps to the bottom row in the
										// same column, and down at the bottom returns to the
										// page's first row. itemIdx % 2 keeps the column.
										app.itemIdx = app.itemIdx + 8 - 2;
										while (app.itemIdx >= app.have_item_list_max)
										{
											app.itemIdx -= 2;
										}
									}else if ((app.joyCnt & 8) != 0)
									{
										// 下
										snd_req_sub(app, KEY_DIR_8, 1);
										app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
									}
								}
							}
						}
					}
					a = app.itemIdxSta;
					// Runs every frame the list has focus. When the page moves, the cursor either
					// jumps to the position the flick requested or moves by the same amount as the
					// page start, and is then limited to the last entry. For example, with the
					// cursor at 3 and the page start moving from 0 to 8, the cursor goes to 11, or
					// to 9 when there are 10 entries.
					f = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
					if (f != 0)
					{
						if (app.menu_flick_jump_idx >= 0)
						{
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if (app.menu_flick_jump_csr >= 0)
							{
								app.itemIdx = app.menu_flick_jump_csr;
							}
							// The jump targets are cleared to -1 so they are used only once.
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}
						else
						{
							app.itemIdx += app.itemIdxSta - a;
						}
						if (app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx = app.have_item_list_max - 1;
						}
					}
				}
			}
		}
	}
	void menu_skill_draw(GameLib app)
	{
		chr_skill_draw(app, 0);
		// The window showing the number read from scr_hensu at 308 is drawn only while target
		// selection is off.
		if ((app.mnuFlg & 8192) == 0)
		{
			int x;
			int y;
			x = 733;
			y = 0 << 3;
			window_draw(app, x + 0, y + 0, (28 << 3) + 3, 60, 1, 2, 100);
			__setColor(app, 0xffffff);
			setShadowColor(app, 0x000000);
			draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, (int)(308)), 1, x + 185, y + 16, 1, 8, 19);
			draw_ptn(app, 263, x + 22, y + 14);
		}
	}
	/// <summary>
	/// Closes the skill menu. With skill_equ_flg 0 it restores the main menu selection and title.
	/// Otherwise it clears the flag, and when the flag was 1, it calls menu_skill_soubi_ret after
	/// kill_menu has removed this menu. Callers that set the flag to 2 skip that call.
	/// </summary>
	void menu_skill_ret(GameLib app)
	{
		int menu_skill_ttl_dsp_flg = 0;
		app.selSys = 0;
		app.sftKeyChg2 = 0;
		if (app.skill_equ_flg == 0)
		{
			app.show_chr_sel = 0;
			sel_ctrl_sub_init(app, 2, app.selMnu, ((3 + 9)), 6, 1);
			app.menu_title = "MENU";
		}
		else
		{
			if (app.skill_equ_flg == 1)
			{
				menu_skill_ttl_dsp_flg = 1;
			}
			app.sub_cock_draw_cancel_flg = 1;
			app.skill_equ_flg = 0;
		}
		kill_menu();
		if (menu_skill_ttl_dsp_flg != 0)
		{
			menu_skill_soubi_ret(app);
		}
	}
	/// <summary>
	/// Prepares the equipment screen. For each of the four party slots that has a non-negative
	/// value and a loaded model, it sets that member's equipment fields, applies the texture, scale
	/// 3, zero offset and an idle animation request, and records bit (b &amp; 31) in
	/// btl_model_load_flg so a later character change knows how to release it.
	/// </summary>
	void menu_skill_soubi_init(GameLib app)
	{
		int a;
		int b;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		app.show_equ_sel = 0;
		app.selEqu = 3;
		app.selAsk = 0;
		app.genCnt = 5;
		app.selOptSta = 1;
		app.btl_model_del_flg = 0;
		app.btl_model_load_flg = 0;
		for (a = 0; a < 4; a++)
		{
			if (app.scr_hensu[(int)(269 + a)] >= 0)
			{
				b = (int)app.scr_hensu[(int)(269 + a)];
				if (GSYS.cobj_data_obj[0 + b] != null)
				{
					// The equ fields hold this slot's values at the moment SetTexture runs for b.
					// They are set again for the shown character after the loop.
					app.equ_wep = app.scr_hensu[(int)(514 + b)];
					app.equ_amr = app.scr_hensu[(int)(522 + b)];
					app.equ_ace = app.scr_hensu[(int)(530 + b)];
					app.equ_hed = app.scr_hensu[(int)(3192 + b)];
					SetTexture(app, b);
					M_postScale(0 + b, 3f, 3f, 3f);
					M_postTranslate2(0 + b, 0f, 0f, 0f);
					chr_btl_animation_all_stop(app, b, -1);
					btl_animation_req(b, 0, 0, 0);
					app.btl_model_load_flg |= (1 << (int)(b & 31));
				}
			}
		}
		b = (int)app.scr_hensu[(int)(269 + app.show_chr)];
		app.equ_wep = app.scr_hensu[(int)(514 + b)];
		app.equ_amr = app.scr_hensu[(int)(522 + b)];
		app.equ_ace = app.scr_hensu[(int)(530 + b)];
		app.equ_hed = app.scr_hensu[(int)(3192 + b)];
		app.sub_cock_draw_cancel_flg = 1;
		app.menu_title = "装備";
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		// The list for slot selEqu 3 is built for the first member before skill_soubi_chk runs on
		// the same member.
		soubi_list_set(app, app.scr_hensu[(int)(269 + app.show_chr)], app.selEqu);
		skill_soubi_chk(app, app.scr_hensu[(int)(269 + app.show_chr)]);
		a = 0;
		// The camera comes from row 0 of zukan_cam_tbl, and its x and y are then overridden by
		// fixed values.
		_cam = new Vector3(zukan_cam_tbl[a,0],zukan_cam_tbl[a,1],zukan_cam_tbl[a,2]);
		_rot = Quaternion.Euler(zukan_cam_tbl[a,3],zukan_cam_tbl[a,4],zukan_cam_tbl[a,5]);
		field_of_view = zukan_cam_tbl[a,6];
		_cam.x = -1.73f;
		_cam.y = 1.88f;
		// Registers the equipment control, draw and return handlers. This is the last step, so the
		// state above is ready before they are called.
		add_menu(menu_skill_soubi_ctrl, menu_skill_soubi_draw, menu_skill_soubi_ret);
		
	}
}
