/*
 * The item menu's per-frame input handling, its drawing, its back-button handler and the setup of
 * the warp destination list. menu_item_ctrl reads the trigger and hold bits in app.joyTrg and
 * app.joyCnt. It updates the shared selection state: selGrp, itemIdx, itemIdxSta, selSys,
 * item_dust_flg and the mnuFlg bits. menu_item_draw renders from those same fields and registers
 * the touch areas. Entries in groups 1 and 5 are first marked in shop_price_list, then confirmed
 * in a yes/no window while mnuFlg bit 0x08000000 is set. menu_item_ret closes that window or
 * leaves the menu, and menu_item_warp_init pushes a new menu through add_menu.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	//--------------------------------
	//  メニュー[アイテム]-選択制御
	//--------------------------------
	private void menu_item_ctrl( GameLib app )
	{
		int id;
		int i;
		// Set to 1 when a second tap on the already-selected answer or row should act like the
		// select key. Set to 2 by the 0x8000000 trigger bit, which starts the discard
		// confirmation.
		int mouse_pushed = 0;
		// Set when a group tab was handled by touch this frame, so the sel_ctrl tab navigation
		// below is skipped.
		int mouse_pushed0 = 0;
		int wep_flag = 0;
		// Rows per page: 8 by default and 6 for group 1, matching the layout chosen in
		// menu_item_draw.
		int item_max = 8;
		int	page;
		int max_page;

		if( app.selGrp == 1 )
		{
			item_max = 6;
		}
		
		// While this bit is set, only the yes/no confirmation and its result message are handled,
		// and the list below is frozen.
		if( (app.mnuFlg & 0x08000000) != 0 )
		{
			// genCnt 0 means the question is still open; a nonzero value means the result message
			// is showing.
			if( app.genCnt == 0 )
			{
				// A tap on one of the two answers is read only when none of the 0x4c9 hold bits is
				// set. A tap on a new answer moves selAsk; in touch mode, or on a second tap of
				// the same answer, it also confirms.
				if( (app.joyCnt & 0x4c9L ) == 0 && (app.joyTrg & 0xc000L) != 0 )
				{
					id = get_sc_key_idx( app.joyTrg & 0xc000L );
					if( app.selAsk != id )
					{
						app.selAsk = id;
						if( touch_mode == 0 )
						{
							snd_req_sub( app, KEY_DIR_8, 1 );
						}
						else
						{
							mouse_pushed = 1;
						}
					}
					else
					{
						mouse_pushed = 1;
					}
				}
				if( (app.joyTrg & _KEY_DIR_SELECT) != 0 || mouse_pushed != 0 )
				{
					snd_req_sub( app, KEY_DIR_9, 1 );
					// selAsk 1 carries out the discard or release; any other answer closes the
					// window unchanged.
					if( app.selAsk == 1 )
					{
						app.genCnt = 1;
						// For group 1, each marked entry is removed through
						// del_have_wep_item_list, followed by a closing call with -1. The list is
						// then rebuilt from the 150 slots at scr_hensu[1700..1849], keeping every
						// slot that is not -1.
						if( app.selGrp == 1 )
						{
							int i1;
							for( i1 = 0; i1 < app.have_item_list_max; i1++ )
							{
								if( app.shop_price_list[i1] != 0 )
								{
									del_have_wep_item_list( app, app.shop_item_list[i1], 0 );
								}
							}
							del_have_wep_item_list( app, -1, 1 );
							app.have_item_list_max = 0;
							for( i1 = 0; i1 < 150; i1++ )
							{
								if( app.scr_hensu[1700 + i1] != -1 )
								{
									app.shop_item_list[app.have_item_list_max++] = (short)i1;
								}
							}
							// Sorting runs before the display ids are filled in, so have_item_list
							// follows the sorted slot order. Each display id is the slot's low
							// byte plus 100, and every mark is cleared.
							wep_sort_list( app, app.shop_item_list, 0, app.have_item_list_max );
							for( i1 = 0; i1 < app.have_item_list_max; i1++ )
							{
								app.have_item_list[i1] = (short)( (app.scr_hensu[1700 + app.shop_item_list[i1]] & 0xff) + 100 );
								app.shop_price_list[i1] = 0;
							}
							// Keeps the page start valid after the list shrinks. Example: with 12
							// items left and itemIdxSta 12, 12/6*6 equals 12, so the start moves
							// back to 6 and the cursor moves up one. With 13 items the start stays
							// 12.
							if( app.have_item_list_max <= 6 )
							{
								app.itemIdxSta = 0;
							}
							else if( app.itemIdxSta + 6 > app.have_item_list_max )
							{
								app.itemIdxSta = app.have_item_list_max / 6 * 6;
								if( app.itemIdxSta == app.have_item_list_max )
								{
									app.itemIdxSta -= 6;
									app.itemIdx--;
								}
							}
							// Clamps the cursor to the last entry; on an empty list the cursor is
							// left as it is.
							while( app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max )
							{
								app.itemIdx--;
							}
						}
						else
						{
							// For group 5, each marked slot is zeroed in scr_hensu[3229+i] and
							// blanked to -1. The list length stays 6, so empty slots remain
							// visible.
							for( i = 0; i < app.have_item_list_max; i++ )
							{
								if( app.shop_price_list[i] != 0 )
								{
									app.scr_hensu[3229+i] = 0;
									app.have_item_list[i] = -1;
									app.shop_item_list[i] = -1;
									app.shop_price_list[i] = 0;
								}
							}
						}
					}
					else
					{
						// Any other answer closes the confirmation and forgets the remembered
						// item.
						app.mnuFlg ^= 0x08000000;
						app.use_item_num = -1;
					}
				}
				else if( (app.joyTrg & 0xc0L) != 0 )
				{
					snd_req_sub( app, KEY_DIR_8, 1 );
					// Toggles between the two answers; + binds tighter than &, so 0 becomes 1 and
					// 1 becomes 0.
					app.selAsk = app.selAsk + 1 & 1;
				}
			}
			else
			{
				// On the result message, the 0x4400 bits dismiss it. If nothing is left in the
				// list, the cursor returns to the group tabs.
				if( ( app.joyTrg & 0x4400L ) != 0 )
				{
					snd_req_sub( app, KEY_DIR_9, 1 );
					app.mnuFlg ^= 0x08000000;
					app.use_item_num = -1;
					app.genCnt = 0;
					if( app.have_item_list_max <= 0 )
					{
						app.selSys = 0;
						sel_ctrl_init( app, 1, app.selGrp, 6 );
					}
				}
			}
		}
		else if( (app.mnuFlg & 0x10000080) == 0 )
		{
			if( app.battle_flg == true )
			{
				// In battle the page window is drawn KEY_DIR_30 pixels lower, and its touch area
				// must match.
				wep_flag = KEY_DIR_30;
			}
			
			if( app.item_chg_flg == 0 )
			{
				// Direct touch input is ignored while the menu is still sliding horizontally
				// (menu_pos_add_x nonzero).
				if( (app.joyCnt & 0x4c9L) == 0 && app.menu_pos_add_x == 0 )
				{
					if( (app.joyTrg & 0x7c000L) != 0 )
					{
						// A tap on a different tab rebuilds the list for that group and puts the
						// cursor in the list if it has entries. A tap on the current tab only
						// moves the cursor from the tabs into the list.
						id = get_sc_key_idx( app.joyTrg & 0x7c000L );
						if( app.selGrp != id )
						{
							snd_req_sub( app, KEY_DIR_8, 1 );
							app.selGrp = id;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							item_list_make( app, item_grp_tbl[app.selGrp] );
							sel_ctrl_init( app, 1, app.selGrp, 6 );
							app.selSys = 0;
							if( app.have_item_list_max > 0 )
							{
								app.selSys = 1;
							}
							app.item_dust_flg = 0;
							// Only group 1 shows the discard button on this path.
							if( app.selGrp == 1 )
							{
								app.item_dust_flg = 1;
							}
						}
						else if( app.selSys == 0 && app.have_item_list_max > 0 )
						{
							snd_req_sub( app, KEY_DIR_9, 1 );
							app.selSys = 1;
						}
						mouse_pushed0 = 1;
					}
					else if( (app.joyTrg & 0x7f80000L ) != 0 )
					{
						// The key index minus 5 gives the row on the current page, and adding
						// itemIdxSta makes it absolute. Example: a key index of 7 with itemIdxSta
						// 8 selects entry 10.
						id = get_sc_key_idx( app.joyTrg & 0x7f80000L ) - 5 + app.itemIdxSta;
						if( app.itemIdx != id )
						{
							snd_req_sub( app, KEY_DIR_8, 1 );
							app.itemIdx = id;
						}
						else
						{
							mouse_pushed = 1;
						}
						app.selSys = 1;
					}
					else if( (app.joyTrg & 0x8000000L) != 0 )
					{
						mouse_pushed = 2;
					}
					else if( (app.joyTrg & _KEY_DIR_14) != 0 )
					{
						if( app.selGrp != 5 )
						{
							snd_req_sub( app, KEY_DIR_8, 1 );
							app.selGrp = 5;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							app.have_item_list_max = 0;
							for( i = 0; i < 6; i++ )
							{
								app.have_item_list[i] = -1;
								app.shop_item_list[i] = -1;
								app.shop_price_list[i] = 0;
								if( app.scr_hensu[3229+i] != 0 )
								{
									id = app.scr_hensu[3229+i] & 0x1ff;
									app.zukan_monster_group_tbl[0] = (short)id;
									monster_set( app, -1 );
									app.have_item_list[i] = (short)app.zukan_monster_dat_tbl[KEY_DIR_SC_DN];	/* data_base_no */
									app.shop_item_list[i] = (short)id;
								}
							}
							// The length is always 6, so empty slots (-1) stay in place as rows.
							app.have_item_list_max = 6;
							sel_ctrl_init( app, 1, app.selGrp, 6 );
							app.selSys = 0;
							if( app.have_item_list_max > 0 )
							{
								app.selSys = 1;
							}
							app.item_dust_flg = 1;
						}
						else if( app.selSys == 0 && app.have_item_list_max > 0 )
						{
							snd_req_sub( app, KEY_DIR_9, 1 );
							app.selSys = 1;
						}
						mouse_pushed0 = 1;
					}
				}

				if( mouse_pushed0 == 0 )
				{
					if( app.selSys == 0 && app.menu_pos_add_x == 0 )
					{
						// sel_ctrl returns the group under the tab cursor. Unlike a tap, a change
						// here leaves the cursor on the tabs (selSys stays 0).
						id = sel_ctrl( app );
						if( id != app.selGrp )
						{
							app.selGrp = id;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							if( id == 5 )
							{
								app.have_item_list_max = 0;
								for( i = 0; i < 6; i++ )
								{
									app.have_item_list[i] = -1;
									app.shop_item_list[i] = -1;
									app.shop_price_list[i] = 0;
									if( app.scr_hensu[3229+i] != 0 )
									{
										id = app.scr_hensu[3229+i] & 0x1ff;
										app.zukan_monster_group_tbl[0] = (short)id;
										monster_set( app, -1 );
										app.have_item_list[i] = (short)app.zukan_monster_dat_tbl[KEY_DIR_SC_DN];	/* data_base_no */
										app.shop_item_list[i] = (short)id;
									}
								}
								app.have_item_list_max = 6;
							}
							else
							{
								item_list_make( app, item_grp_tbl[app.selGrp] );
							}
							app.item_dust_flg = 0;
							// Groups 1 and 5 both show the discard/release button.
							if( app.selGrp == 1 || app.selGrp == 5 )
							{
								app.item_dust_flg = 1;
							}
						}
						else if( app.have_item_list_max > 0 )
						{
							if( (app.joyTrg & 1L) != 0 )
							{
								snd_req_sub( app, KEY_DIR_8, 1 );
								app.selSys = 1;
								// Entering the list from below lands on the last row of the page
								// in the same column; each step of 2 moves up one row. Example:
								// itemIdxSta 8, 8 rows and 11 items gives 14, then 12, then 10.
								app.itemIdx = app.itemIdxSta + item_max - 2;
								while( app.itemIdx >= app.have_item_list_max )
								{
									app.itemIdx-=2;
								}
							}
							else if( (app.joyTrg & 8L) != 0 )
							{
								snd_req_sub( app, KEY_DIR_8, 1 );
								app.selSys = 1;
								app.itemIdx = app.itemIdxSta;
							}
						}
					}
					else
					{
						// max_page is the start index of the last page. Example: 17 items with 8
						// rows gives 16, while 16 items gives 16, which equals the count, so it
						// becomes 8.
						max_page = app.have_item_list_max / item_max * item_max;
						if( max_page == app.have_item_list_max )
						{
							max_page -= item_max;
						}
						// A return of 0 means no flick; 2 and 3 jump to the first and last page.
						// Any nonzero result skips selection handling for this frame.
						page = menu_flick_chk( app, app.itemIdxSta, max_page );
						if( page == 0 )
						{
							// Returns a 1-based page when the page indicator is touched. The same
							// page only resets that touch state, while a different page starts a
							// flick to it.
							page = page_window_touch_ctrl( app, 480, 184+wep_flag+0, KEY_DIR_14, KEY_DIR_22,
							                               (app.have_item_list_max + item_max -1) / item_max, app.itemIdxSta / item_max );
							if( page > 0 )
							{
								if( (page-1) != ( app.itemIdxSta / item_max ) )
								{
									snd_req_sub( app, KEY_DIR_9, 1 );
									menu_flick_set( app, page-1, app.itemIdxSta, item_max, 0 );
								}
								else
								{
									page_window_touch_init( app );
								}
							}
						}
						else if( page == 2 )
						{
							menu_flick_set( app, 0, app.itemIdxSta, item_max, 1 );
						}
						else if( page == 3 )
						{
							menu_flick_set( app, max_page / item_max, app.itemIdxSta, item_max, 1 );
						}

						if( page == 0 )
						{
							// The select key counts only while the cursor is not on the discard
							// button; a repeated row tap (mouse_pushed 1) always counts. Coming
							// from the button, the cursor is set back to the list.
							if( ( app.item_dust_flg != 2 && (app.joyTrg & _KEY_DIR_SELECT) != 0 ) || mouse_pushed == 1 )
							{
								if( app.item_dust_flg >= 2 )
								{
									app.item_dust_flg = 1;
								}

								if( app.have_item_list_max > 0 )
								{
									if( app.selGrp == 0 )
									{
										// joy_wait 3 is set before any item use in group 0.
										app.joy_wait = 3;
										if( app.battle_flg == true )
										{
											// The use is attempted when any of the four tests
											// holds. The last test passes whenever the
											// living-plus-excluded count differs from btl_ply_max.
											if( item_dat_tbl[app.have_item_list[app.itemIdx]][2] != KEY_DIR_19 ||
											    item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 ||
											    item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79 ||
											    living_chr_get( app, 0 ) + jyogai_chk( app, 0 ) != app.btl_ply_max )
											{
												if( exp_up_item_use_chk( app, app.have_item_list[app.itemIdx] ) != 0 )
												{
													// The current battle phase is pushed onto
													// ret_btl_pha, and itemIdx and itemIdxSta are kept
													// so the battle can come back to this menu.
													int in_btl_pha = app.btl_pha;
													app.btl_pha = 6;
													app.btl_com_dat = 3;
													app.tag_set_flg = false;
													app.not_flip_cnt = 1;
													app.itemIdxKeep = app.itemIdx;
													app.itemIdxStaKeep = app.itemIdxSta;
													// KEY_DIR_21 items go to phase 7 with targeting mode
													// 1, and skillIdxSta is taken from column 4 of
													// item_effect_no_tbl. All other items use mode 0 and
													// reset the battle alpha positions.
													if( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_21 )
													{
														app.area_check = 0;
														app.btl_pha = 7;
														app.skillIdxSta = item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
														fast_tag_set_sub( app, 1, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
													}
													else
													{
														fast_tag_set_sub( app, 0, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
														btl_alpha_pos_reset( app );
													}
													if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 )
													{
														app.tap_key_select = true;
													}
													snd_req_sub( app, KEY_DIR_9, 1 );
													app.ret_btl_pha[app.ret_btl_pha_idx++] = in_btl_pha;
												}
											}
										}
										else
										{
											// Outside battle, ids below 465 are checked at
											// scr_flg[720+id] and ids from 465 upward at
											// scr_flg[600+id-465]. Example: id 470 checks
											// scr_flg[605]. Column 0 of item_dat_tbl must also
											// carry the KEY_DIR_2 bit.
											id = 720;
											i = app.have_item_list[app.itemIdx];
											if( app.have_item_list[app.itemIdx] >= 465 )
											{
												id = 600;
												i = app.have_item_list[app.itemIdx] - 465;
											}
											if( app.scr_flg[id+i] != 0 && (item_dat_tbl[app.have_item_list[app.itemIdx]][0] & KEY_DIR_2) != 0 )
											{
												snd_req_sub( app, KEY_DIR_9, 1 );
												app.sftKeyChg2 = 0;
												app.max_use_flg = 0;
												// The categories listed here open the two-choice use
												// window (selUse over 2 entries) instead of a
												// per-character target list.
												if( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_30 ||
												    item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_MENU ||
												    item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_ASTER ||
												    ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] >=  7 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= 11 ) ||
												    ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_10 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_11 ) ||
												    ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 ||
												      item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79 ||
												      item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 68 ) )
												{
													// && binds tighter than ||, so KEY_DIR_MENU is
													// refused when its map_escape_tbl entry is negative
													// or scr_hensu[264] is set. KEY_DIR_ASTER is refused
													// on scr_hensu[1089], KEY_DIR_30 on scr_flg[183],
													// and the dialog reports that the item could not be
													// used.
													if( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_MENU &&
													    ( map_escape_tbl[app.scr_hensu[260]][0] < 0 ||
													      app.scr_hensu[264] != 0 ) ||
													    ( ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_ASTER &&
													        app.scr_hensu[1089] != 0 ) ||
													      ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_30 &&
													        app.scr_flg[183] != 0 ) ) )
													{
														app.sftKeyChg = 0;
														app.dialogFlg = 2;
														dialog( app, "使用できませんでした｡" );
													}
													else
													{
														app.item_use_mode = 2;
														app.selUse = 0;
														sel_ctrl_init( app, 1, app.selUse, 2 );
														app.mnuFlg |= 0x80;
														if( item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_11 )
														{
															app.max_use_flg = 1;
														}
													}
												}
												else if( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_MOVE )
												{
													if( app.scr_hensu[SYS_KEY_BUTTON_ON] == 0 &&
													    app.scr_hensu[299] <= 0 )
													{
														app.mnuFlg |= 0x100000;
														menu_item_warp_init( app, menu_item_draw );
														app.item_use_mode = 1;
													}
													else
													{
														app.sftKeyChg = 0;
														app.dialogFlg = 2;
														dialog( app, "使用できませんでした｡" );
													}
												}
												else
												{
													// All other items pick a target among player_max
													// characters. Category 76 uses mnuFlg bit 0x10000000
													// instead of 0x80.
													app.item_use_mode = 1;
													app.selUse = 0;
													sel_ctrl_init( app, 1, app.selUse, app.player_max );
													if( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 76 )
													{
														app.mnuFlg |= 0x10000000;
													}
													else
													{
														app.mnuFlg |= 0x80;
													}
													if( ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_11 &&
													      item_dat_tbl[app.have_item_list[app.itemIdx]][2] != KEY_DIR_5 ) ||
													    ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_23 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_28 ) ||
													    ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= 72 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= 75 ) ||
													    ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_29 ||
													      item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 77 ||
													      item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 80 ||
													      item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 81 ) )
													{
														app.max_use_flg = 1;
													}
												}
												// use_item_num is what menu_item_draw describes
												// while bit 0x80 is set.
												app.use_item_num = app.have_item_list[app.itemIdx];
												app.use_item_wait_cnt = 0;
												app.last_cur_col = app.cur_col;
												app.max_use_mode = 0;
											}
										}
									}
									else if( app.selGrp == 1 )
									{
										snd_req_sub( app, KEY_DIR_9, 1 );
										// The weapon id is bits 8–15 of the entry's scr_hensu
										// slot. Items whose column 0 has the USER_KEY_BUTTON_MAX
										// bit get a dialog saying they cannot be discarded.
										// Otherwise the mark toggles between 0 and 1 only when
										// get_wep_param field 14 is 0.
										id = (app.scr_hensu[1700 + app.shop_item_list[app.itemIdx]] >> 8 ) & 0xff;
										if( ( item_dat_tbl[app.have_item_list[app.itemIdx]][0] & USER_KEY_BUTTON_MAX ) != 0 )
										{
											app.sftKeyChg = 0;
											app.dialogFlg = 2;
											dialog( app, "このアイテムは捨てられません｡" );
										}
										else if( get_wep_param( app, (short)id, 14 ) == 0 )
										{
											app.shop_price_list[app.itemIdx] = ( ( app.shop_price_list[app.itemIdx] + 1 ) & 1 );
										}
									}
									else if( app.selGrp == 5 && app.have_item_list[app.itemIdx] != -1 )
									{
										snd_req_sub( app, KEY_DIR_9, 1 );
										// Group 5 toggles the mark on occupied slots only.
										app.shop_price_list[app.itemIdx] = ( ( app.shop_price_list[app.itemIdx] + 1 ) & 1 );
									}
								}
							}
							else if( ( app.selGrp == 1 || app.selGrp == 5 ) && app.selSys == 1 && app.have_item_list_max > 0 &&
							         ( ( app.item_dust_flg == 2 && (app.joyTrg & _KEY_DIR_SELECT) != 0 ) || mouse_pushed == 2 ) )
							{
								id = 0;
								for( ; id < app.have_item_list_max; id++ )
								{
									if( app.shop_price_list[id] != 0 )
									{
										break;
									}
								}
								if( id < app.have_item_list_max )
								{
									snd_req_sub( app, KEY_DIR_9, 1 );
									app.mnuFlg |= 0x08000000;
									app.use_item_num = app.have_item_list[app.itemIdx];
									app.selAsk = 0;
								}
							}
							else
							{
								// Remembers the cursor so the edge handling below runs only when
								// item_csr_ctrl3 did not move it; on the button the cursor is not
								// moved at all.
								i = app.itemIdx;
								if( app.item_dust_flg != 2 )
								{
 									item_csr_ctrl3( app, item_max / 2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
								}
								if( i == app.itemIdx )
								{
									// Outside battle, an unchanged cursor lets the 1 and 8 hold
									// bits move between list, discard button and tabs. Without a
									// discard button (item_dust_flg 0) it goes straight to the
									// tabs. The 0xc0 bits on the button go back to the tabs.
									if( app.battle_flg==false )
									{
										if( (app.joyCnt & 1L) != 0 )
										{
											snd_req_sub( app, KEY_DIR_8, 1 );
											if( app.item_dust_flg == 2 )
											{
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta + item_max - 2;
												while( app.itemIdx >= app.have_item_list_max )
												{
													app.itemIdx-=2;
												}
											}
											else if( app.item_dust_flg == 1 )
											{
												app.item_dust_flg = 2;
											}
											else
											{
												app.selSys = 0;
											}
										}
										else if( (app.joyCnt & 8L) != 0 )
										{
											snd_req_sub( app, KEY_DIR_8, 1 );
											if( app.item_dust_flg == 1 )
											{
												app.item_dust_flg = 2;
											}
											else if( app.item_dust_flg == 2 )
											{
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta;
											}
											else
											{
												app.selSys = 0;
											}
										}
										else if( app.item_dust_flg == 2 && (app.joyCnt & 0xc0L) != 0 )
										{
											snd_req_sub( app, KEY_DIR_8, 1 );
											app.item_dust_flg = 1;
											app.selSys = 0;
										}
									}
									else
									{
										// In battle the cursor stays in the list instead. Bit 1
										// jumps to the bottom rows in the same column, and bit 8
										// jumps to the page's top row, keeping the column parity
										// itemIdx % 2.
										if( (app.joyCnt & 1L) != 0 )
										{
											snd_req_sub( app, KEY_DIR_8, 1 );
											app.itemIdx = app.itemIdx + item_max - 2;
											while( app.itemIdx >= app.have_item_list_max )
											{
												app.itemIdx-=2;
											}
										}
										else if( (app.joyCnt & 8L) != 0 )
										{
											snd_req_sub( app, KEY_DIR_8, 1 );
											app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
										}
									}
								}
							}
						}

						// The old page start is kept to measure how far the flick moved it.
						i = app.itemIdxSta;
						id = menu_flick_ctrl( app, ref app.itemIdxSta, item_max );
						if( id != 0 )
						{
							if( app.menu_flick_jump_idx >= 0 )
							{
								// A requested jump puts the page start, and the cursor (or
								// menu_flick_jump_csr when set), on the target; both requests are
								// then cleared.
								app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
								if( app.menu_flick_jump_csr >= 0 )
								{
									app.itemIdx = app.menu_flick_jump_csr;
								}
								app.menu_flick_jump_idx = -1;
								app.menu_flick_jump_csr = -1;
							}
							else
							{
								// Otherwise the cursor moves by the same amount as the page,
								// keeping its row. Example: a start of 0→8 moves itemIdx 3→11, and
								// with 10 items it is clamped to 9.
								app.itemIdx += app.itemIdxSta-i;
							}
							if( app.itemIdx >= app.have_item_list_max )
							{
								app.itemIdx = app.have_item_list_max - 1;
							}
						}
					}
				}
			}
		}
	}
	
	//--------------------------------
	//  メニュー[アイテム]-描画
	//--------------------------------
	private void menu_item_draw( GameLib app )
	{
		int wc;
		int w;
		int id;
		int i;
		int j;
		int cg;
		int wep_flag = 0;
		int item_max = 8;
		int x0, x1, y1, w1, h0;
		int pointer_on = 0;
		// One pattern per group tab; the index equals the group number compared with selGrp.
		int[] btn_tbl = new int[]{57,85,
		                              KEY_SENSOR_INIT,
		                              KEY_DIR_ALL,
		                              KEY_DIR_MAX,60};
		x0 = 86;
		w1 = 215;
		w  = 383;
		h0 = 74;
		x1 = 404;
		y1 = 80;

		// Group 1 uses the 6-row layout with wider rows and a different pointer.
		if( app.selGrp == 1 )
		{
			item_max = 6;
			x0 = KEY_DIR_25;
			w  = 430;
			h0 = 102;
			x1 = 450;
			y1 = 111;
			pointer_on = 9;
		}
		else if( app.selGrp == 5 )
		{
			pointer_on = KEY_DIR_8;
		}

		// In battle only the first tab pattern is drawn, no tab touch areas or discard button are
		// registered, and a shorter layout is used.
		if( app.battle_flg == true )
		{
			draw_ptn_sub2( app, btn_tbl[0], 448,559, 100,100,0, 100,100,0, 0,0,0,0,0,0 );
			w1 = 274;
			w  = 382;
			h0 = 60;
			x1 = 402;
			y1 = 70;
			wep_flag = KEY_DIR_30;
		}
		else
		{
			{
			int xc, yc, sizc;
			// ボタン
			for( i = 0; i < btn_tbl.Length; i++ )
			{
				wc  = 100;
				sizc = 100;
				xc = 268;
				yc = KEY_DIR_6;
				if( i == app.selGrp )
				{
					// The selected tab blinks only when sys_save[KEY_DIR_17] is set and the cursor
					// is on the tabs; a dialog switches the blink to its own timer.
					if( app.sys_save[KEY_DIR_17] != 0 && app.selSys == 0 )
					{
						if( app.dialogFlg == 0 )
						{
							wc = icade_col_par_get();
						}
						else
						{
							wc = icade_col_par_get_sub( 1, app.diaTim );
						}
					}
					window_draw( app, xc+i*95-6, yc-6, 80, 80, SYS_KEY_BUTTON_ON, 11, 100 );
				}
		 		draw_ptn_sub2( app, btn_tbl[i], xc+i*95, yc, sizc, sizc, 0, 100, wc, 0,0,0,0,0,0 );
				// Touch areas are registered only when no overlay bit in 0x18102080 is set, no
				// dialog is open and the menu is not sliding. Tab 5 uses KEY_DIR_14 and the others
				// use 14+i.
				if( (app.mnuFlg & 0x18102080) == 0 && app.dialogFlg == 0
					 && app.menu_pos_spd_x == 0 )
				{
					if( i == 5 )
					{
						sys_key_req( KEY_DIR_14, xc+i*95, yc, get_ptn_width( app, btn_tbl[i] ) * sizc/100, get_ptn_height( app, btn_tbl[i] ) * sizc/100, 1,2 );
					}
					else
					{
						sys_key_req( 14+i, xc+i*95, yc, get_ptn_width( app, btn_tbl[i] ) * sizc/100, get_ptn_height( app, btn_tbl[i] ) * sizc/100, 1,2 );
					}
				}
			}
			}
			
			if( app.item_dust_flg != 0 )
			{
				__setColor( app, 0xffffff );
				setShadowColor( app, 0x000000 );
				cg = KEY_DIR_2;
				j = 0;
				// The button is drawn as the cursor position, in yellow, when it holds the cursor
				// (item_dust_flg 2) and the same sys_save flag is set.
				if( app.sys_save[KEY_DIR_17] != 0 && app.item_dust_flg == 2 && app.selSys != 0 )
				{
					cg |= 0x4000;
					if( ( app.mnuFlg & 0x08000000 ) != 0 )
					{
						cg = KEY_DIR_2;
					}
					j = 4;
					__setColor( app, 0xffff00 );
				}
				
				i = 0;
				if( ( app.mnuFlg & 0x08000000 ) == 0 )
				{
					i = KEY_DIR_13;
				}
				// The label turns grey when the search finds no marked entry, since confirming
				// would then do nothing.
				for( wc = 0; wc < app.have_item_list_max; wc++ )
				{
					if( app.shop_price_list[wc] != 0 )
					{
						break;
					}
				}
				if( wc >= app.have_item_list_max )
				{
					__setColor( app, 0x949494 );
				}
				draw_win_cur_area( app, KEY_DIR_25, KEY_DIR_6, 200,70, cg, j, 100, i );
				if( app.selGrp == 1 )
				{
					drawString_sub( app, "捨てる", 139, KEY_DIR_28, 9 );
				}
				else
				{
					drawString_sub( app, "逃がす", 139, KEY_DIR_28, 9 );
				}
			}
		}
		// During a flick jump the indicator already shows the target page. The page count is
		// rounded up, so 17 items with 8 rows gives 3.
		if( app.menu_flick_jump_idx >= 0 )
		{
			page_window_draw( app, 480, 184+wep_flag+8, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + item_max -1) / item_max, app.menu_flick_jump_idx / item_max, 0, 960 );
		}
		else
		{
			page_window_draw( app, 480, 184+wep_flag+8, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + item_max -1) / item_max, app.itemIdxSta / item_max, app.menu_pos_add_x, 960 );
		}
		// 説明表示ウィンドウ
		window_draw( app, 11, 96+wep_flag+KEY_DIR_3, 938, 70, 4, 1, 100 );

		drag_area_set( 0, -screen_ofx,-screen_ofy,screen_width,screen_height, 0, 0,0,0,0,0,0,0 );
		// -1 means no description. Outside the confirmation, a description is picked only for
		// owned items (other groups) or group 1 display ids 100–259. While the use window is open,
		// use_item_num is described instead.
		id = -1;
		if( ( app.mnuFlg & 0x08000000 ) == 0 )
		{
			if( app.have_item_list_max > 0 )
			{
				if( ( app.selGrp != 1 && 
				      ( ( app.have_item_list[app.itemIdx] < 465 && app.scr_flg[720+app.have_item_list[app.itemIdx]] != 0 ) ||
						    ( app.have_item_list[app.itemIdx] >= 465 && app.scr_flg[600+app.have_item_list[app.itemIdx]-465] != 0 ) ) ) ||
				  ( app.selGrp == 1 && app.have_item_list[app.itemIdx] >= 100 && app.have_item_list[app.itemIdx] < 260 ) )
				{
					if( ( app.mnuFlg & 0x80 ) == 0 )
					{
						id = app.have_item_list[app.itemIdx];
					}
					else
					{
						id = app.use_item_num;
					}
				}
			}
			else if( app.use_item_num > 0 )
			{
				id = app.use_item_num;
			}
		}
		else if( app.have_item_list_max > 0 )
		{
			id = app.have_item_list[app.itemIdx];
		}
		
		// The id < 538 bound guards the two-line lookup at item_setumei_tbl[(id<<1)+i].
		if( id >= 0 && id < 538 && app.selSys != 0 && app.menu_pos_spd_x == 0 )
		{
			__setColor( app, 0xffffff );
			setShadowColor( app, 0x000000 );
			if( app.item_dust_flg == 2 )
			{
				if( app.selGrp == 1 )
				{
					drawString_sub( app, "選択した武器を捨てます。", 480, 90+31 + wep_flag, 9 );
				}
				else
				{
					drawString_sub( app, "選択したオニゴを逃します。", 480, 90+31 + wep_flag, 9 );
				}
			}
			else if( app.selGrp != 5 )
			{
				// Group 5 entries have no description lines.
				for( i = 0; i < 2; i++ )
				{
					drawString_sub( app, get_quest_setumei_chg(app, item_setumei_tbl[(id<<1)+i]), 480, 90+37+ i*KEY_DIR_18 - 6 + wep_flag, 9 );
				}
			}
		}
		
		// The list state is 2 while a use, warp or confirmation overlay is active, and 1 while the
		// cursor is on the tabs or the discard button.
		i = 0;
		if( ( app.mnuFlg & 0x80 ) != 0 || ( app.mnuFlg & 0x100000 ) != 0 ||
		    ( ( app.mnuFlg & 0x08000000 ) != 0 && app.sys_save[KEY_DIR_17] == 0 ) )
			i = 2;
		else if( app.selSys == 0 || app.item_dust_flg == 2 )
			i = 1;

		item_list_draw2( app, x0, w1, w, h0, x1, y1, app.have_item_list, item_nam_tbl, app.itemIdxSta, item_max, app.have_item_list_max,
		                 2, app.itemIdx, i, pointer_on, 0, KEY_DIR_5 );

		// Scroll arrows appear only when the list has more than one page and the cursor is in the
		// list. They sway by 0–3 pixels every 4 ticks of sysTim.
		if( app.have_item_list_max > item_max && ( app.mnuFlg & 0x18000080 ) == 0
		 && app.item_chg_flg == 0 && app.selSys != 0 && app.item_dust_flg != 2 )
		{
			// 武器/防具/アイテムのスクロールバー
			draw_ptn_sub2( app, 0xf4, 10-app.sysTim / 4 % 4, 288+wep_flag, 100,100,0, 70,100,0, 0,0,0,0,0,0 );
			sys_key_req( KEY_DIR_SC_UP, 10, 290+wep_flag, KEY_DIR_ANA_ALL, 60, 1,2 );
			draw_ptn_sub2( app, 0xf5, 900+app.sysTim / 4 % 4, 288+wep_flag, 100,100,0, 70,100,0, 0,0,0,0,0,0 );
			sys_key_req( KEY_DIR_SC_DN, 895, 290+wep_flag, KEY_DIR_ANA_ALL, 60, 1,2 );
		}

		if( ( app.mnuFlg & 0x100000 ) != 0 )
		{
			world_map_show( app );
			if( app.efe_draw_flg != 0 )
			{
				efe_draw( app );
			}
		}
		else if( ( app.mnuFlg & 0x08000000 ) != 0 )
		{
			fillRectRGB( 0, 0, 960, 640, (127<<24)+(0<<16)+(0<<8)+0, 0, 1 );
			
			if( app.genCnt == 0 )
			{
				if( app.selGrp == 1 )
				{
					sel_window_draw( app, 8, 205, menu_sel_str_tbl[KEY_DIR_10], menu_sel_ans_str_tbl[KEY_DIR_10], 2, app.selAsk, 14, 0 );
				}
				else
				{
					sel_window_draw( app, 8, 205, menu_sel_str_tbl[70], menu_sel_ans_str_tbl[70], 2, app.selAsk, 14, 0 );
				}
			}
			else
			{
				window_draw( app, 8, 205, 944,230, 1, 5, 100 );
				__setColor( app, 0xffffff );
				setShadowColor( app, 0x000000 );
				
				if( app.selGrp == 1 )
				{
					drawString_sub( app, "武器を捨てました。", 480, 307, 9 );
				}
				else
				{
					drawString_sub( app, "オニゴを逃しました。", 480, 307, 9 );
				}
				
				draw_ptn( app, 204, 902, 355 + app.sysTim / 4 % 5 );
				// The result message registers a full-screen touch area so any tap can dismiss it.
				sys_key_req( 14, -screen_ofx,-screen_ofy,screen_width,screen_height, 1,2 );
			}
		}
	}
	
	//--------------------------------
	//  [アイテム]選択終了時の戻り
	//--------------------------------
	private void menu_item_ret( GameLib app )
	{
		// Back from the list leaves the item menu: the main menu cursor is restored, discard mode
		// is cleared, the title is reset and a resource unload is requested. Back during the
		// confirmation only closes that window.
		if( ( app.mnuFlg & 0x08000000 ) == 0 )
		{
			app.selSys = 0;
			sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 );
			app.sftKeyChg2 = 0;
			app.item_dust_flg = 0;
			app.menu_title = "MENU";
			GSYS.res_unload_req_flg = 1;
			kill_menu( );
		}
		else
		{
			app.mnuFlg ^= 0x08000000;
			app.use_item_num = -1;
		}
	}

	//--------------------------------
	//  [アイテム]転移先に移動する選択開始時の初期化
	//--------------------------------
	private void menu_item_warp_init( GameLib app, Delegate func_draw )
	{
		int i, j;
		int town_id;

		// Prepares the world map for the warp choice; genCnt 3 and the cleared genFlg and selOpt
		// start the state shared with the warp menu.
		world_map_show_init( app );
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.not_flip_cnt = 1;
		app.menu_title = item_nam_tbl[app.have_item_list[app.itemIdx]];

		// 解放されたポイント（ローテーション）
		app.mnuMax = 0;
		town_id = get_now_world( app );
		for( i = 0; i < mini_map_town_point[town_id].Length; i++ )
		{
			for( j = 0; j < 2; j++ )
			{
				if( map_bit_tbl[mini_map_town_point[town_id][i]][j] >= 0 && sint_bit_get( app, app.scr_hensu, 312, 3, map_bit_tbl[mini_map_town_point[town_id][i]][j]+1 ) != 0 )
				{
					app.shop_item_list[app.mnuMax] = (short)map_bit_tbl[mini_map_town_point[town_id][i]][j];
					app.menu_one_page_data[app.mnuMax++] = mini_map_str[map_bit_tbl[mini_map_town_point[town_id][i]][j]];
					break;
				}
			}
		}

		// The roll list reads mnuMax by ref as its entry count, and the new menu entry then takes
		// over control, drawing and return.
		dram_roll_init( 0, 1, 300, 262, app.shop_item_list, app.menu_one_page_data, null, 300, 60, ref app.mnuMax,
		                5, -2, 2 );
		add_menu( new Delegate(menu_item_warp_ctrl), func_draw, new Delegate(menu_item_warp_ret) );
	}
}
