/*
 * Draws and drives a weapon customization menu with three modes: weapon enhancement, transplanting
 * granted effects, and favorites. menu_custom_draw only reads the selection fields on app and
 * draws from them: selEqu is the depth (0 is the mode buttons, 2 is the material list, any other
 * nonzero value is the base weapon list), selGrp is the chosen mode, and selSys is the confirm or
 * result popup. menu_custom_ret handles the back action by stepping selEqu down or closing popups.
 * When backing out of the enhancement result, it calls custom_end, which writes the new weapon
 * parameters, removes the used weapons, rebuilds the owned list and clamps the cursor. Weapon ids
 * at or above 150 read their data from scr_hensu at 514+(id-150) and 1694+(id-150); lower ids read
 * one packed value at 1700+id. menu_stat_init is a separate entry point that prepares the status
 * menu and registers its handlers through add_menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Besides drawing, this method registers tap areas with sys_key_req and a drag area. Of app's
	/// fields it only reads the selection state and never writes it.
	/// </summary>
	void menu_custom_draw(GameLib app)
	{
		int pa0,pa1,pa2,pa3,pa4,pa5;
		int itemIconID, itemIconPara, itemType, fact_lv;
		
		// Both arrays are indexed by selGrp. cus_list holds the button labels (enhance, transplant
		// effects, favorites), and gry_list picks the menu_sel_str_tbl entry for the help panel
		// below the buttons.
		int[] gry_list = {KEY_DIR_19,KEY_DIR_20,KEY_DIR_MOVE};
		string[] cus_list = {"武器の強化",
							"付与効果の移植",
							"お気に入り設定"};
		
		if(app.selEqu == 0){
			
			
			// The three buttons sit 300 px apart starting at KEY_DIR_30, so pa0=2 lands at
			// KEY_DIR_30+600. sys_key_req ids 14 to 16 make each button tappable.
			for(pa0=0; pa0<3; pa0++){
				
				pa2 = KEY_DIR_30 + pa0 * 300;
				pa3 = 100;
				
				__setColor(app, 0xffffff);
				pa4 = 0;
				pa5 = KEY_DIR_2;
				pa1 = 100;
				
				if(pa0==app.selGrp && app.sys_save[KEY_DIR_17]!=0 && app.selOptSta==0){
					pa4 = 4;
					pa5 |= 0x4000;		// 選択中のウィンドウの外枠を何回か表示するフラグ
					
					__setColor(app, 0xffff00);
				}
				window_draw(app,pa2,pa3,274,70,pa5,pa4,pa1);
				drawString_sub(app,cus_list[pa0],pa2+137,pa3+KEY_DIR_10,9);
				if(pa0==app.selGrp){
					window_draw(app,pa2-6,pa3-6,286,82,SYS_KEY_BUTTON_ON,11,100);
				}
				sys_key_req(14+pa0,pa2,pa3,274,70,1,2);
			}
			
			// Favorites uses the _sub variant with a null answer list and 4 choices, while the
			// other modes offer player_max choices. show_chr is passed as the highlighted choice
			// only when selOptSta is nonzero, otherwise -1.
			if(app.selGrp!=2){
				sel_window_draw(app, 8, 205, menu_sel_str_tbl[gry_list[app.selGrp]], menu_sel_ans_str_tbl[gry_list[app.selGrp]],
					app.player_max, app.selOptSta!=0 ? app.show_chr:-1, KEY_DIR_3, 0);
			}else{
				sel_window_draw_sub(app, 8, 205, menu_sel_str_tbl[gry_list[app.selGrp]], menu_sel_ans_str_tbl[gry_list[app.selGrp]],
					null,4,app.selOptSta!=0 ? app.show_chr:-1, KEY_DIR_3, 0, 0, 1);
			}
		}else{
			// ------------------- 武器画面表示
			window_draw(app, 6, 8, 948, KEY_DIR_27, 4, 1, 100);
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			
			// ベース武器
			if(app.selGrp==2)drawString_sub(app, "お気に入り武器", KEY_DIR_ALL, KEY_DIR_2, 8);
			else drawString_sub(app, "ベース武器", KEY_DIR_ALL, KEY_DIR_2, 8);
			
			// The drag area covers the whole screen, shifted by the screen offset.
			drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			
			// お気に入り設定
			if(app.selGrp==0 || app.selGrp==2){
				window_draw(app, 6, 61, 948, 86, 4, 4, 100);
				
				if(app.selEqu==2){
					//武器データの比較
					wep_name_draw(app, (int)app.have_item_list[app.itemIdx], 480, KEY_DIR_2, 0, 9);
					
					// For ids at or above 150, the icon item comes from 514+(id-150) and the
					// parameter index from 1694+(id-150). For lower ids, the packed short gives
					// the icon item as low byte + 100 and the parameter index as the high byte.
					// For example, 0x0305 gives icon item 105 and parameter index 3.
					if(app.have_item_list[app.itemIdx] >= 150){
						itemIconID = get_item_icon(app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)]);
						itemIconPara = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
					}else{
						itemIconID = (short)((short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xFF) + 100);
						itemIconID = get_item_icon(itemIconID);
						itemIconPara = (short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xFF);
					}
					
					draw_ptn_sub2(app, itemIconID,KEY_DIR_13,66,60,60,0,100,100,0,0,0,0,0,0);
					draw_ptn(app, 254, KEY_DIR_8, 118);
					
					// The attack bonus is drawn with a "+" only when it is positive. itemType is
					// reused to hold the experience needed next when custom_add_lv levels are
					// added.
					if(app.have_item_list[app.itemIdx] >= 150){
						itemIconID = get_equ_wep_atk(app, app.have_item_list[app.itemIdx] - 150, 2);
						
						if(itemIconID>0){
							drawString_sub(app, "＋", 71, 76, 8);
							draw_kazu_str_sub(app, (int)itemIconID, 1, 135, 76, 1, 8, KEY_DIR_1);
						}
						itemType = get_equ_wep_next_exp(app, app.have_item_list[app.itemIdx] - 150, (int)app.custom_add_lv);
					}else{
						itemIconID = (short)get_have_wep_atk(app, (int)app.have_item_list[app.itemIdx], 2);
						
						if(itemIconID>0){
							drawString_sub(app, "＋", 71, 76, 8);
							draw_kazu_str_sub(app, (int)itemIconID, 1, 135, 76, 1, 8, KEY_DIR_1);
						}
						itemType = get_have_wep_next_exp(app, (int)app.have_item_list[app.itemIdx], (int)app.custom_add_lv);
					}
					
					// Field 1 of the weapon parameters is the level, the same field custom_end
					// writes the combined level to.
					fact_lv		= get_wep_param(app, itemIconPara, 1);
					// itemIconID is reused as a column offset. Any nonzero bonus (negative
					// included) becomes 5, pushing the cyan added-level text right: the "+" moves
					// to 71+KEY_DIR_2*5+4, or to 75 when there is no bonus.
					if(app.custom_add_lv > 0){
						if(itemIconID != 0){itemIconID=5;}
						__setColor(app, 0x00ffff);
						drawString_sub(app, "＋", 71 + KEY_DIR_2 * itemIconID + 4, 76, 8);
						
						draw_kazu_str_sub(app, (int)app.custom_add_lv, 1, 71 + KEY_DIR_2*(itemIconID+4), 76, 1, 8, KEY_DIR_1);
					}
					__setColor(app, 0xffffff);
					
					// At a combined level of 999 or more, both experience figures are drawn with
					// minus_draw_str instead of numbers, matching custom_end, which zeroes the
					// experience at that level.
					if(fact_lv+app.custom_add_lv>=999){
						minus_draw_str(app, 137, 113, 3, 1, 8, KEY_DIR_2);
						drawString_sub(app, "／",157,113,8);
						minus_draw_str(app, 209, 113, 3, 1, 8, KEY_DIR_2);
					}else{
						// The shown experience is base + added − subtracted, truncated to short.
						itemIconID = (short)(app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp);
						draw_kazu_str_sub(app, itemIconID, 1, 137, 113, 1, 8, KEY_DIR_1);
						drawString_sub(app, "／",157,113,8);
						draw_kazu_str_sub(app, itemType, 1, 209, 113, 1, 8, KEY_DIR_1);
					}
					
					
					wep_option_draw(app, 257, 61, itemIconPara, 1);
					// スクロールバー
					// スクロールバー（アイテム）
					if(app.menu_flick_jump_idx >= 0){
						// Page count is ceil(mnuMax/6); for example, 13 entries give (13+5)/6 = 3
						// pages. While a flick jump is pending (index ≥ 0) the page comes from it;
						// otherwise it comes from menu_idx_start plus the scroll offset.
						page_window_draw(app,480, 174, KEY_DIR_14, KEY_DIR_22, (app.mnuMax+6-1)/6, app.menu_flick_jump_idx/6, 0, 960);
					}else{
						page_window_draw(app,480, 174, KEY_DIR_14, KEY_DIR_22, (app.mnuMax+6-1)/6, app.menu_idx_start/6, app.menu_pos_add_x, 960);
					}
					
					// The material list shows shop_item_list six rows at a time with menu_csr as
					// the cursor, whereas the base list uses have_item_list and itemIdx.
					item_list_draw2(app, KEY_DIR_25, 211, 430, 102, 451, 111, app.shop_item_list, item_nam_tbl,
						app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, KEY_DIR_1, 0, 14);
					
					
					// Page arrows appear only beyond six entries. Their x wobbles by sysTim/4%4,
					// which is 0 to 3 px, and they register keys 12 and 13.
					if(app.mnuMax > 6){
						draw_ptn_sub2(app, 244,10-(app.sysTim/4%4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(12, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
						draw_ptn_sub2(app, 245,900+(app.sysTim/4%4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(13, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
					}
					
				}else{
					
					// 武器リスト
					
					// スクロールバー
					// スクロールバー（アイテム）
					if(app.menu_flick_jump_idx >= 0){
						page_window_draw(app,480, 174, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max+6-1)/6, app.menu_flick_jump_idx/6, 0, 960);
					}else{
						page_window_draw(app,480, 174, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max+6-1)/6, app.itemIdxSta/6, app.menu_pos_add_x, 960);
					}
					// Favorites and enhancement draw the same list and differ only in one
					// argument, KEY_DIR_3 versus 14.
					if(app.selGrp==2){
						item_list_draw2(app, KEY_DIR_25, 211, 430, 102, 451, 111, app.have_item_list, item_nam_tbl,
						app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, KEY_DIR_3, 0, 14);
					}else{
						item_list_draw2(app, KEY_DIR_25, 211, 430, 102, 451, 111, app.have_item_list, item_nam_tbl,
						app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14);
					}
					
					if(app.have_item_list_max > 6){
						draw_ptn_sub2(app, 244, 10-(app.sysTim/4%4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(12, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
						draw_ptn_sub2(app, 245, 900+(app.sysTim/4%4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(13, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
					}
				}
				// ------------------- カーソル選択部（下）
				__setColor(app, 0xffffff);
				// The bottom button reads shop_all_price: zero or less shows the select-all label
				// in cyan, and a positive value shows the confirm label.
				if(app.selEqu==2){
					window_draw(app, 206, 569, 548, KEY_DIR_29, 4, 4, 100);
					drawString_sub(app, "素材となる武器を選択してください。（複数可）",480,578,9);
					
					pa4 = KEY_DIR_2;
					pa5 = 0;
					// While a popup is open (selSys nonzero), the 0x4000 blink flag is cleared
					// again, so only the yellow color and pa5 remain.
					if(app.selOpt!=0 && app.sys_save[KEY_DIR_17]!=0){
						pa4 |= 0x4000;		// 選択中のウィンドウの外枠を何回か表示するフラグ
						pa5 = 4;
						
						__setColor(app, 0xffff00);
						
						if(app.selSys!=0)
							pa4 &= ~0x4000;
					}
					
					draw_win_cur_area(app, KEY_DIR_25, 555, 140, 70, pa4, pa5, 100, 20);
					
					if(app.shop_all_price <= 0){
						__setColor(app, 0x00FFFF);
						drawString_sub(app, "全選択", 109, 577, 9);
					}else{
						drawString_sub(app, "決　定", 109, 577, 9);
					}
				}else{
					if(app.selGrp==2){
						window_draw(app, 206, 569, 548, KEY_DIR_29, 4, 1, 100);
						drawString_sub(app, "お気に入り登録する武器を選択してください。",480,578,9);
					}else{
						window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
						drawString_sub(app, "ベースとなる武器を選択してください。",480,578,9);
					}
					
					// The guard keeps itemIdx from indexing an empty have_item_list.
					// item_setumei_tbl holds two lines per item at pa3*2 and pa3*2+1.
					if(app.have_item_list_max > 0){
						if(app.have_item_list[app.itemIdx]>=150){
							pa3 = app.scr_hensu[514+(app.have_item_list[app.itemIdx]-150)];
						}else{
							pa3 = (short)((ushort)(app.scr_hensu[1700+app.have_item_list[app.itemIdx]])&0xFF)+100;
						}
						
						for(pa2=0; pa2<2; pa2++){
							drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(pa3<<1)+pa2]),
								480, 76+pa2*KEY_DIR_18-6, 9);
						}
					}
				}
				
				// 完了時
				if(app.selSys!=0){
					// A half-alpha black rectangle dims the full 960x640 screen. selSys 1 or 2
					// shows the yes/no prompt with a warning that materials are consumed. Higher
					// values show the result, where a full-screen key 14 dismisses it.
					fillRectRGB(0,0,960,640,0x7F000000, 0, 1);
					
					if(app.selSys<3){
						sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_21], menu_sel_ans_str_tbl[KEY_DIR_21],
							2, app.selAsk, 14, 0);
						
						__setColor(app, 0xFF0000);
						drawString_sub(app, "（素材武器は合成してしまうと消えてしまいます。）", 480, 267, 9);
					}else{
						window_draw(app, 8, 205, 944, 230, 8, 5, 100);
						
						__setColor(app, 0xffffff);
						setShadowColor(app, 0);
						drawString_sub(app, "合成しました。",480,307,9);
						
						draw_ptn(app, 204, 902,355+(app.sysTim/4%5));
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}
				}
			}else{
				// 比較武器画面
				if(app.selEqu == 2){
					// This window is narrower (747) to leave room for the filter box drawn at x
					// 760.
					window_draw(app, 6, 61, 747, 86, 4, 4, 100);
					
					//武器データの比較
					wep_name_draw(app, (int)app.have_item_list[app.itemIdx], 480, KEY_DIR_2, 0, 9);
					
					if(app.have_item_list[app.itemIdx] >= 150){
						itemIconPara = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
					}else{
						itemIconPara = (short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xFF);
					}
					
					wep_option_draw(app, 6, 61, itemIconPara, 2);
					
					// スクロールバー
					// スクロールバー（アイテム）
					if(app.menu_flick_jump_idx >= 0){
						page_window_draw(app,480, 174, KEY_DIR_14, KEY_DIR_22, (app.mnuMax+6-1)/6, app.menu_flick_jump_idx/6, 0, 960);
					}else{
						page_window_draw(app,480, 174, KEY_DIR_14, KEY_DIR_22, (app.mnuMax+6-1)/6, app.menu_idx_start/6, app.menu_pos_add_x, 960);
					}
					item_list_draw2(app, KEY_DIR_25, 211, 430, 102, 451, 111, app.shop_item_list, item_nam_tbl,
						app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, KEY_DIR_2, 0, 14);
					
					if(app.mnuMax > 6){
						draw_ptn_sub2(app, 244, 10-(app.sysTim/4%4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(12, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
						draw_ptn_sub2(app, 245, 900+(app.sysTim/4%4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(13, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
					}
					
				}else{
					
					window_draw(app, 6, 61, 948, 86, 4, 4, 100);
					
					// 武器リスト
					// スクロールバー
					// スクロールバー（アイテム）
					if(app.menu_flick_jump_idx >= 0){
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max+6-1)/6, app.menu_flick_jump_idx/6, 0, 960);
					}else{
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max+6-1)/6, app.itemIdxSta/6, app.menu_pos_add_x, 960);
					}
					item_list_draw2(app, KEY_DIR_25, 211, 430, 102, 451, 111, app.have_item_list, item_nam_tbl,
						app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14);
					
					if(app.have_item_list_max > 6){
						draw_ptn_sub2(app, 244, 10 - (app.sysTim/4%4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(12, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
						draw_ptn_sub2(app, 245, 900 + (app.sysTim/4%4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(13, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
					}
				}
				// ------------------- カーソル選択部（下）
				__setColor(app, 0xffffff);
				
				if(app.selEqu == 2){
					window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 4, 100);
					drawString_sub(app, "素材となる武器を選択してください。",480,578,9);
					
					pa4 = KEY_DIR_2;
					pa5 = 0;
					if(app.selOpt!=0 && app.sys_save[KEY_DIR_17]!=0){
						pa4 |= 0x4000;		// 選択中のウィンドウの外枠を何回か表示するフラグ
						pa5 = 4;
						
						__setColor(app, 0xffff00);
						
						if(app.selSys!=0)
							pa4 &= ~0x4000;
					}
					
					// The cursor box also shows the material filter. selUse 0 lists every
					// transplantable weapon; otherwise the effect name comes from
					// add_para_name[wep_para_use_tbl[selUse-1]-1].
					draw_win_cur_area(app, 760, 61, 188, 86, pa4, pa5, 100,	(app.selSys==0) ? KEY_DIR_6 : 0);
					
					pa2 = setFont(0, 999);
					setFont(0, KEY_DIR_4);
					
					// 武器系統
					if(app.selUse == 0){
						drawString_sub(app, "移植可能な", 854, 81, 9);
						drawString_sub(app, "全ての武器", 854, 113, 9);
					}else{
						drawString_sub(app, add_para_name[wep_para_use_tbl[app.selUse-1] - 1], 853, 81, 9);
						drawString_sub(app, "含む武器", 854, 113, 9);
					}
					
					setFont(0, pa2);
					
				}else{
					
					window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
					drawString_sub(app, "ベースとなる武器を選択してください。",480,578,9);
					
					// 武器
					if(app.have_item_list_max > 0){
						__setColor(app, 0xffffff);
						
						if(app.have_item_list[app.itemIdx]>=150){
							pa3 = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
						}else{
							pa3 = (short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]]) & 0xFF) + 100;
						}
						
						for(pa2=0; pa2<2; pa2++){
							drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(pa3<<1)+pa2]),
								480, 76+pa2*KEY_DIR_18-6, 9);
						}
					}
				}
				// 完了時
				if(app.selSys!=0){
					fillRectRGB(0,0,960,640,0x7F000000, 0, 1);
					
					// selSys 1, 2 or 6 and above show a confirmation with a slot preview. Values 3
					// to 5 show a result: 4 means no empty slot, 5 means nothing to delete, and 3
					// means success.
					if(app.selSys<3 || (app.selSys>=6)){
						window_draw(app, 6, 8, 948, KEY_DIR_27, 4, 1, 100);
						window_draw(app, 106, 61, 747, 86, 4, 4, 100);
						
						__setColor(app, 0xFFFFFF);
						// ベース武器
						drawString_sub(app, "ベース武器", KEY_DIR_ALL, KEY_DIR_2, 8);
						
						//武器データの比較
						wep_name_draw(app, (int)app.have_item_list[app.itemIdx], 480, KEY_DIR_2, 0, 9);
						
						if(app.have_item_list[app.itemIdx] >= 150){
							itemIconPara = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
						}else{
							itemIconPara = (short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xFF);
						}
						
						wep_option_draw(app, 106, 61, itemIconPara, 2);
						
						window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
						
						// 武器を上書き時は説明と文言を変更
						if(app.shop_item_list[app.menu_csr] == 9999){
							if(app.selSys == 6){
								sel_window_draw_sub(app, 8, 205, menu_sel_str_tbl[KEY_DIR_MENU], menu_sel_ans_str_tbl[KEY_DIR_MENU],
									null, app.selPos, app.selItm, 14, 0, 1, 0);
							}else{
								sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_23], menu_sel_ans_str_tbl[KEY_DIR_23],
									2, app.selAsk, 14, 0);
							}
							
							__setColor(app, 0xFF0000);
							drawString_sub(app, "（効果の削除を行うと、やり直す事はできません。）", 480, 267, 9);
							
							__setColor(app, 0xFFFFFF);
							drawString_sub(app, "今回削除される効果", 480, 578, 9);
						}else{
							sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_22], menu_sel_ans_str_tbl[KEY_DIR_22],
								2, app.selAsk, 14, 0);
							
							__setColor(app, 0xFF0000);
							drawString_sub(app, "（素材武器は移植してしまうと消えてしまいます。）", 480, 267, 9);
							
							__setColor(app, 0xFFFFFF);
							drawString_sub(app, "今回追加される効果", 480, 578, 9);
							
							// 素材に使用した武器のパラメータ
							if(app.shop_item_list[app.menu_csr] >= 150){
								itemIconPara = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr] - 150)];
							}else{
								itemIconPara = (short)((app.scr_hensu[1700 + app.shop_item_list[app.menu_csr]] >> 8) & 0xFF);
							}
						}
						
						// pa5 counts the selected slots, those with slot_param_lv ≥ 0, up to four.
						pa5 = 0;
						for(pa4=0; pa4<4; pa4++){
							if(app.slot_param_lv[pa4] >= 0)pa5++;
						}
						
						__setColor(app, 0xffffff);
						
						// 対象スロット分繰り返し
						for(pa4=0; pa4<pa5; pa4++){
							// Windows 160 px apart are centred by shifting left (pa5-1)*80; for
							// example, three slots start at x 241, 401 and 561. Labels number from
							// shop_all_price+1, field 10+n supplies a 1-based icon type, and field
							// 2+n supplies the percentage.
							window_draw(app, (401 - (pa5-1) * 80) + pa4 * 160, 479, 158, 86, 4, 4, 100);
							drawString_sub(app, string.Format("スロット{0}", get_str_large_num(app, (app.shop_all_price + pa4 + 1), 1)),
								(480 - (pa5-1) * 80) + pa4 * 160, 494, 9);
							pa0 = get_wep_param(app, itemIconPara, 10 + app.slot_param_lv[pa4]);
							
							pa2 = getPtnScale_para_icon_tbl(pa0-1,100);
							
							draw_ptn_sub(app, getPtnNum_para_icon_tbl(pa0-1), (425 - (pa5-1) * 80) + pa4 * 160, 521, pa2, pa2, 0);
							
							pa0 = get_wep_param(app, itemIconPara, 2 + app.slot_param_lv[pa4]);
							draw_kazu_str_sub(app, pa0, 1, (498 - (pa5-1) * 80) + pa4 * 160, 532, 1, 8, KEY_DIR_1);
							drawString_sub(app, "％", (518 - (pa5-1) * 80) + pa4 * 160, 532, 8);
						}
					}else{
						window_draw(app, 8, 205, 944, 230, 8, 5, 100);
						
						if(app.selSys == 4){
							__setColor(app, 0xffffff);
							setShadowColor(app,0);
							drawString_sub(app, "空きスロットがありません。",480,307,9);
						}else if(app.selSys == 5){
							__setColor(app, 0xffffff);
							setShadowColor(app,0);
							drawString_sub(app, "削除するスロットがありません。",480,307,9);
						}else{
							__setColor(app, 0xffffff);
							setShadowColor(app,0);
							if(app.shop_item_list[app.menu_csr] == 9999){
								drawString_sub(app,"削除しました。",480,307,9);
							}else{
								drawString_sub(app,"移植しました。",480,307,9);
							}
						}
						
						draw_ptn(app, 204, 902, 355+(app.sysTim/4%5));
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// With no popup open, depth 0 closes the menu and restores the shared menu state; any deeper
	/// level steps selEqu back one and clears selOpt. All three selGrp branches do the same thing.
	/// </summary>
	void menu_custom_ret(GameLib app)
	{
		if(app.selSys == 0){
			if(app.selEqu == 0){
				//戻る
				app.sftKeyChg2 = 0;
				app.genCnt = 0;
				app.show_chr_sel = 0;
				sel_ctrl_sub_init(app,2,app.selMnu,KEY_DIR_SC_UP,6,1);
				app.menu_title = "MENU";
				app.sub_cock_draw_cancel_flg = 0;
				kill_menu();
			}else{
				if(app.selGrp == 0){
					if(app.selEqu != 0){
						app.selEqu--;
						app.selOpt = 0;
					}
				}else if(app.selGrp == 2){
					if(app.selEqu != 0){
						app.selEqu--;
						app.selOpt = 0;
					}
				}else{
					//戻る
					if(app.selEqu != 0){
						app.selEqu--;
						app.selOpt = 0;
					}
				}
			}
		}else{
			// Dismissing the enhancement result (selSys 3, selGrp 0) is what calls custom_end(app,
			// 0). For other modes it returns to the base list.
			if(app.selSys == 3){
				if(app.selGrp == 0){
					custom_end(app, 0);
				}else{
					//比較画面選択からはRETURNできない
					app.selEqu = 1;
					app.selOpt = 0;
				}
			}else if(app.selSys == 7){
				app.selSys = 6;
				return;
			}
			app.selSys = 0;
		}
	}
	
	void menu_custom_sub_init(GameLib app)
	{
		// The handlers registered here have empty bodies.
		add_menu(menu_custom_sub_ctrl,menu_custom_sub_draw,menu_custom_sub_ret);
	}
	
	
	
	void menu_custom_sub_ctrl(GameLib app)
	{
		
	}
	
	void menu_custom_sub_draw(GameLib app){}
	
	void menu_custom_sub_ret(GameLib app)
	{
		
	}
	
	/// <summary>
	/// pa5 is the base weapon's parameter index. mode 0 applies enhancement; any other mode
	/// transplants or deletes slot effects. For ids ≥ 150, the two scr_hensu values are saved in
	/// pa7 and pa6 and the entry is detached with 9999 before any parameter is changed.
	/// </summary>
	void custom_end(GameLib app, int mode){
		
		int pa0,pa1,pa2,pa3,pa4,pa5,pa8;
		int pa6 = 0;
		int pa7 = 0;
		
		if(app.have_item_list[app.itemIdx] >= 150){
			pa5 = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
		}else{
			pa5 = (short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xFF);
		}
		
		// ウィドの強化
		if(mode == 0){
			
			// ウィドに使用した武器は削除
			// ウィドに使用した武器の情報をまとめておく
			if(app.have_item_list[app.itemIdx] >= 150){
				pa7 = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
				pa6 = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
				// 使用した武器を削除
				item_soubi_sub(app, 0, 9999, app.have_item_list[app.itemIdx] - 150, -1, 1, 1, false);
			}
			
			//強化合成
			if(app.custom_base_lv + app.custom_add_lv >= 999){
				app.custom_base_exp = 0;
				app.custom_add_exp = 0;
				app.custom_sub_exp = 0;
			}
			set_wep_param(app, pa5, 1, app.custom_base_lv + app.custom_add_lv);
			set_wep_param(app, pa5, 0, app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp);
			
			// scr_hensu[1078] keeps the highest level reached, and the trophy check runs only when
			// that value rises.
			if(app.scr_hensu[1078] < app.custom_base_lv + app.custom_add_lv){
				app.scr_hensu[1078] = (short)(app.custom_base_lv + app.custom_add_lv);
				trophy_data_chk(app, 1078);
			}
			
			// スロット分をパラメータ転送する
			for(pa0=0; pa0<4; pa0++){
				pa1 = get_wep_param(app, pa5, 2 + pa0);
				pa3 = get_wep_param(app, pa5, 10 + pa0);
				
				pa4 = 100;
				if(pa3 == KEY_DIR_8){
					pa4 = KEY_DIR_11;
				}
				
				if(app.slot_param_lv[pa0] > 0 && pa1 < pa4){
					if(pa1 + app.slot_param_lv[pa0] > pa4){
						pa2 = pa4 - pa1;
					}else{
						pa2 = app.slot_param_lv[pa0];
					}
					
					set_wep_param(app, pa5, 2 + pa0, pa1 + pa2);
				}
			}
			
			// 強化した武器を装備情報に反映
			if(app.have_item_list[app.itemIdx] >= 150){
				// The saved values are repacked as (pa6&0xFF)<<16 | (pa7&0xFFFF); for example, 3
				// and 0x0120 give 0x030120. This value is then reattached to the entry at
				// scr_hensu[269+show_chr].
				pa7 = ((pa6 & 0xFF) << 16) | (pa7 & 0xFFFF);
				item_soubi_sub(app, 0, pa7, (int)app.scr_hensu[269 + app.show_chr], -1, 1, 1, false);
			}
			
			// 素材に使用した武器は削除
			pa1 = 0;
			pa2 = 0;
			// Only rows with a nonzero shop_buy_num_list count are consumed. Ids below 150 are
			// deleted immediately, while an id of 150 or more is only remembered in pa1, so just
			// the last such row is removed, after the loop with mode 2.
			for(pa0=0; pa0<app.mnuMax; pa0++){
				// 使用した武器は使用しないが素材には全て使用するので0になる
				if(app.shop_buy_num_list[pa0] != 0){
					if(app.shop_item_list[pa0] < 150){
						del_have_wep_item_list(app, app.shop_item_list[pa0], 0);
					}else{
						pa1 = app.shop_item_list[pa0];
					}
					
					pa2++;
				}
			}
			
			// ベース武器が含まれていないのでベース武器を削除
			if(pa1 >= 150){
				item_soubi_sub(app, 0, 9999, pa1 - 150, -1, 0/*装備し直し無し*/, 2, false);
			}
			
			// 最後に立て直しを行う
			del_have_wep_item_list(app,-1,1);
			
			app.selEqu = 1;
			app.selOpt = 0;
			wep_list_set(app, (int)app.scr_hensu[269 + app.show_chr]);
			
		}else{
			
			// 素材が空きスロットかどうか
			if(app.shop_item_list[app.menu_csr] == 9999){
				// 使用している武器を削除
				if(app.have_item_list[app.itemIdx] >= 150){
					pa7 = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
					pa6 = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
					// 使用した武器を削除
					item_soubi_sub(app, 0, 9999, app.have_item_list[app.itemIdx] - 150, -1, 1, 1, false);
				}
				
				// パラメータ保存処理
				for(pa0=app.slot_param_lv[0]; pa0<3; pa0++){
					pa1 = get_wep_param(app, pa5, 10 + pa0 + 1);
					set_wep_param(app, pa5, 10 + pa0, pa1);
					
					pa1 = get_wep_param(app, pa5, 2 + pa0 + 1);
					set_wep_param(app, pa5, 2 + pa0, pa1);
				}
				
				set_wep_param(app, pa5, 10 + pa0, 0);
				set_wep_param(app, pa5, 2 + pa0, 0);
				
				// 強化した武器を装備情報に反映
				if(app.have_item_list[app.itemIdx] >= 150){
					pa7 = ((pa6 & 0xFF) << 16) | (pa7 & 0xFFFF);
					item_soubi_sub(app, 0, pa7, (int)app.scr_hensu[269 + app.show_chr], -1, 1, 1, false);
				}
				
				// 要素になる空きスロットを削除する事により開放したスロットを使用できるようにする
				item_chk(app, 532, 0);
				
			}else{
				
				// 使用している武器を削除
				if(app.have_item_list[app.itemIdx] >= 150){
					pa7 = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
					pa6 = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
					// 使用した武器を削除
					item_soubi_sub(app, 0, 9999, app.have_item_list[app.itemIdx] - 150, -1, 1, 1, false);
				}
				
				// ベース武器に移植する武器のパラメータを取得する
				if(app.shop_item_list[app.menu_csr] >= 150){
					pa8 = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr] - 150)];
				}else{
					pa8 = (short)((app.scr_hensu[1700 + app.shop_item_list[app.menu_csr]] >> 8) & 0xFF);
				}
				
				pa2 = 0;
				// Each selected source slot slot_param_lv[n] of the material is copied to base
				// slot shop_all_price+k, where k counts the copies. For example, a start of 2 with
				// two selections fills slots 2 and 3.
				for(pa0=0; pa0<4; pa0++){
					if(app.slot_param_lv[pa0] >= 0){
						// 移植
						pa1 = get_wep_param(app, pa8, 10 + app.slot_param_lv[pa0]);
						set_wep_param(app, pa5, 10 + app.shop_all_price + pa2, pa1);
						pa1 = get_wep_param(app, pa8, 2 + app.slot_param_lv[pa0]);
						set_wep_param(app, pa5, 2 + app.shop_all_price + pa2, pa1);
						
						pa2++;
					}
				}
				
				// 強化した武器を装備情報に反映
				if(app.have_item_list[app.itemIdx] >= 150){
					pa7 = ((pa6 & 0xFF) << 16) | (pa7 & 0xFFFF);
					item_soubi_sub(app, 0, pa7, (int)app.scr_hensu[269 + app.show_chr], -1, 1, 1, false);
				}
				
				// 素材に使用した武器は削除
				pa1 = 0;
				// Only the single material at menu_csr is consumed here, following the same split
				// at 150 as in mode 0.
				if(app.shop_item_list[app.menu_csr] < 150){
					del_have_wep_item_list(app, app.shop_item_list[app.menu_csr], 0);
				}else{
					pa1 = app.shop_item_list[app.menu_csr];
				}
				
				// ベース武器が含まれていないのでベース武器を削除
				if(pa1 >= 150){
					item_soubi_sub(app, 0, 9999, pa1 - 150, -1, 0/*装備し直し無し*/, 2, false);
				}
				
				// 最後に立て直しを行う
				del_have_wep_item_list(app,-1,1);
				
				wep_list_set(app, (int)app.scr_hensu[269 + app.show_chr]);
			}
		}
		
		// 装備している場合は反映させといた方がいい
		pa1 = app.scr_hensu[269 + app.show_chr];
		// When character parameter 8 is below parameter 6, parameter 8 is written through
		// sint_set2 to scr_hensu at 394+pa1 and 1115+pa1.
		if(chr_para_get(app, pa1, 8) < chr_para_get(app, pa1, 6)){
			sint_set2(app, app.scr_hensu, 394 + pa1, 1115 + pa1, (int)chr_para_get(app, pa1, 8));
		}
		
		// 選択補正
		if(app.have_item_list_max <= 6){
			app.itemIdxSta = 0;
		}else if(app.itemIdxSta + 6 > app.have_item_list_max){
			app.itemIdxSta = app.have_item_list_max/6*6;
			if(app.itemIdxSta == app.have_item_list_max){
				app.itemIdxSta-=6;
				app.itemIdx--;
			}
		}
		// The loop then pulls itemIdx inside the list. An empty list leaves it untouched.
		while(app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max){
			app.itemIdx--;
		}
	}
	
	void menu_stat_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		
		app.show_chr_sel = 1;
		// pa0 is read after show_chr is set to 0, so the status image is always for the first
		// character.
		app.show_chr = 0;
		
		int pa0 = app.scr_hensu[269+app.show_chr];
		app.selGrp = 0;
		app.selSys = 0;
		app.selOpt = 0;
		app.selOptSta = 1;
		
		// ランダムで・・・
		app.genCnt = (DateTime.Now.Second%10) - 1;
		if(app.genCnt < 0) app.genCnt += 10;
		app.genFlg = 0;
		sel_ctrl_init(app, 0, app.selSys, 1);
		app.sub_cock_draw_cancel_flg = 1;
		// キャラ画像
		menu_stat_img_set(app, pa0);
		app.menu_title = "ステータス";
		menu_flick_init(app);
		
		page_window_touch_init(app);
		
		// The handlers are registered last, after all the state above is set.
		add_menu(menu_stat_ctrl,menu_stat_draw,menu_stat_ret);
	}
	
};
