/*
 * Draws skill rows and a row of page tabs, tracks touches on those tabs, and runs the "magic
 * flowerpot" menu of three pots. menu_farm_init resets state and registers menu_farm_ctrl,
 * menu_farm_draw and menu_farm_ret through add_menu. These share state on app: selCurPos picks the
 * pot, genCnt is 0 on the pot screen and nonzero on the seed list, and bit 0x20000000 of mnuFlg
 * marks an open choice window whose kind is selOpt and whose stage is selAsk. Per pot p,
 * scr_hensu[3201+p] holds the planted seed, [3204+p] the harvest item and [3207+p] the count,
 * while a nonzero sys_save[130+p] marks a pot not yet bought.
 */
#pragma warning disable 108
using System;
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Draws one skill row: its EN cost, name and icon. battle_flg selects between two layouts with
	/// different offsets. The cost is computed for app.show_chr.
	/// </summary>
	private void skill_data_draw(gameSystem.GameLib app, int xw, int yw, int show_chr, int skill_no, int rgb_col) {        			    	// スキルデータ表示
		int img, en;
		
		en = app.scr_hensu[269 + show_chr];                                                     // キャラクターのＥＮ取得

		// In battle, the EN label uses a 16-size font and then restores 24. The menu layout leaves
		// the current font unchanged.
		if(app.battle_flg == true) {
			setFont(0, 16);
			drawString_sub(app, "ＥＮ",       xw + 284 + KEY_DIR_16 - 3,    yw + 9,    8, 16);
			draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no), 1, xw + 350 - 2, yw + KEY_DIR_13,   1, 8, 15);
			setFont(0, 24);

		} else {
			drawString_sub(app, "ＥＮ",       xw + 291 - KEY_DIR_2 - 3,     yw + KEY_DIR_11 - KEY_DIR_2,    8,  20);
			draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no), 1, xw + 360 - KEY_DIR_2 + 4 - 2, yw + KEY_DIR_11 - KEY_DIR_2, 1, 8, 15);
		}
			

		if(app.battle_flg == true) {                                                                                    // バトル中の場合
			drawString_sub(app, skill_name_tbl[skill_no], xw + USER_KEY_BUTTON_MAX,     yw + 14, 8);                             // スキル名
            
            img = get_skill_icon(skill_no);                                                                             // 表示するアイコンの取得
			// An icon index of -1 is skipped, so the row shows only text.
			if(img != -1) {
                draw_ptn_sub2(app, img, xw + KEY_DIR_4, yw + 9, 60, 60, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);        		// アイコン表示
			}
		} else {
			drawString_sub(app, skill_name_tbl[skill_no], xw + 60 - 8,    yw + KEY_DIR_11 - 14, 8);                             // スキル名

			img = get_skill_icon(skill_no);                                                                             // 表示するアイコンの取得
			if(img != -1) {
				draw_ptn_sub2(app, img, xw + KEY_DIR_SC_DN, yw + KEY_DIR_3, 60, 60, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);    		// アイコン表示
			}
		}
	}

	/// <summary>
	/// Turns a skill's power into a star count. Column 8 of skill_data_tbl selects one of three
	/// rules.
	/// </summary>
	private int skl_star_num_get(gameSystem.GameLib app, int skl_no, int pow_mode, int chr_idx) {				 // スキル威力表示個数取得
		int star_num = 0;
		int ssp, lp;
        int max;
	    
		max = skl_iryoku_tbl.Length;                                                   // Length取得

		if(skill_data_tbl[skl_no][8] == KEY_DIR_24) {                                                                   // スキルの攻撃注意データで"全"指定の場合
			// Integer division by 10. For example, a column-11 value of 35 gives 3 stars.
			star_num = skill_data_tbl[skl_no][11] / 10;                                                                 // スキルプラスの割合で取得
        } else if(skill_data_tbl[skl_no][8] == KEY_DIR_30) {                                                            // スキルの攻撃注意データで"攻撃緩和"の場合
			// A zero column 11 gives half the power-table length, with integer division. Any other
			// value gives the full length.
			if(skill_data_tbl[skl_no][11] == 0) {
                star_num = max / 2;
			} else {
                star_num = max;
            }
        } else {
			int dat_no;
			int target;
			
			dat_no = btl_com_dat_get(app, skl_no);                                                                      // スキル属性を取得
			
			target = skl_pw_data_get(app, skl_no, chr_idx, pow_mode);                                                   // スキルワークから威力を取得
			// Linear search for the first entry that is at least the target. Attribute 9 searches
			// skl_iryoku_tbl and every other attribute searches mag_iryoku_tbl. With table
			// {10,20,30} and target 25 the loop stops at index 2, giving 3 stars.
			for(lp = 0; lp < max; lp++) {                                                                               // 威力決めテーブルから威力を検索
				if(dat_no == 9) {                                                                                       // 属性が"9"(物理)の場合
					if(skl_iryoku_tbl[lp] >= target) {
						break;
					}
				} else {                                                                                                // 属性がそれ以外(魔法)の場合
					if(mag_iryoku_tbl[lp] >= target) {
						break;
					}
				}
			}
			// If no entry reaches the target, lp ends equal to max, so the result is max + 1.
			star_num = lp + 1;                                                                                          // 星の個数を決定
		}
		return(star_num);
	}


	/// <summary>
	/// Returns 1 for every character and skill.
	/// </summary>
	private int chr_zoku_chk(gameSystem.GameLib app, int chr, int skill_no) {					 // キャラ属性チェック
		int idx;
		int zoku;
		
	    idx = btl_narabi_idx_get(app, chr);
		zoku = skill_zoku_get(skill_no);
		
		return(1);
	}


	/// <summary>
	/// Draws max tabs with pattern 179, ofx apart and centred on x. It underlines the selected tab,
	/// or draws a sliding bar while add is nonzero.
	/// </summary>
	private void page_window_draw(gameSystem.GameLib app, int x, int y, int width, int ofx, int max, int sel, int add, int dist) {			// ページ送りウィンドウ表示
		int lp;
		int xw;

		// Horizontal scale as a percentage of the pattern width. A width of 120 over a 240-wide
		// pattern gives 50.
		xw = width * 100 / get_ptn_width(app, 179);

		if(add != 0) {
			__setColor(app, 0xff00);
			// The bar starts at tab sel and shifts left by ofx*add/dist. Multiplying and dividing
			// by 65535 keeps the fraction through integer math: with ofx 200, dist 10 and add 5
			// the shift is 100, half a tab.
			_fillRect(x - width / 2 - (max - 1) * (ofx / 2) + (sel) * ofx - ofx * 65535 / dist * add / 65535 + 6, y + 6 - 4,  width - KEY_DIR_SC_UP,               KEY_DIR_4);
		}
		for(lp = 0; lp < max; lp++) {
			if(lp == sel && add == 0) {
				// The first tab's left edge is x - width/2 - (max-1)*(ofx/2). For x 480, width
				// 160, ofx 200 and max 3, tabs start at 200, 400 and 600, centred on 480. The
				// green channel scales with icade_col_par_get as a percentage.
				fillRectRGB(x - width / 2 - (max - 1) * (ofx / 2) + lp * ofx + 6, y + 6,        width - KEY_DIR_SC_UP,                KEY_DIR_2, ((255 * icade_col_par_get() /100) & 0xff) << 8 | unchecked((int)0xff000000), 0, 1);
			}			
			draw_ptn_sub2(app, 179, x - width / 2 - (max - 1) * (ofx / 2) + lp * ofx,     y - 2,      xw - 2, 85,              0, 100, 100, 0,0,0,0,0,0);
		}
	}


	/// <summary>
	/// -1 in both fields means no touch slot is tracked and no tab is armed. page_window_touch_ctrl
	/// relies on this reset before its first call.
	/// </summary>
	private void page_window_touch_init(gameSystem.GameLib app) {												// ページ送りウィンドウ用タッチ用変数初期化
		page_window_touch_id  = -1;
		page_window_touch_idx = -1;
	}


	/// <summary>
	/// Checks three touch slots against the same tab rectangles page_window_draw uses, with height
	/// KEY_DIR_14. It returns the armed tab index plus 1, so tab 0 gives 1, or 0 when nothing
	/// fires.
	/// </summary>
	private int page_window_touch_ctrl(gameSystem.GameLib app, int x, int y, int width, int ofx, int max, int sel) {			// ページ送りウィンドウにタッチしたかチェック
	    int lp;
	    int next = 0;
		int i = 0;
	    int x2;
		
		// Shifts the tab origin by the screen offset so it matches the coordinates of the touch
		// arrays.
		x += screen_ofx;
		y += screen_ofy;
		
		for(lp = 0; lp < 3; lp++) {
			// Only a slot that is down this frame but was up last frame counts as a new press.
			if(touch_pos_x[lp] != -1 && last_touch_pos_x[lp] == -1) {
				if(page_window_touch_id == -1 || page_window_touch_id == lp) {
					for(i = 0; i < max; i++) {
						x2 = x - width / 2 - (max - 1) * (ofx / 2) + (i) * ofx;
						if(first_touch_pos_x[lp] > x2 && first_touch_pos_x[lp] < (x2 + width) && first_touch_pos_y[lp] > y && first_touch_pos_y[lp] < (y + KEY_DIR_14)) {
							break;
						} else {
							// Once a slot is tracked, its current position inside a tab also
							// counts as a hit, not only its press origin.
							if(page_window_touch_id != -1 && touch_pos_x[lp] > x2 && touch_pos_x[lp] < (x2 + width) && touch_pos_y[lp] > y && touch_pos_y[lp] < (y + KEY_DIR_14)) {
								break;
							}
						}
					}
					if(i < max) {
						break;
					}
				}
			}
		}
		// The first hit records the slot and tab. A later hit on a different tab clears the armed
		// index, so nothing will fire.
		if(lp < 3) {
			if(page_window_touch_id == -1) {
				page_window_touch_id  = lp;
				page_window_touch_idx = i;
			} else {
				if(page_window_touch_idx != -1 && page_window_touch_idx != i) {
					page_window_touch_idx = -1;
				}
			}
		} else {
			// On a frame with no new press, the tracked slot's previous position is tested against
			// the armed tab. Still inside means the tab fires.
			if(page_window_touch_idx != -1) {
				for(lp = 0; lp < 3; lp++) {
					if(last_touch_pos_x[lp] != -1) {
						if(page_window_touch_id == lp) {
							for(i = 0; i < max; i++) {
								x2 = x - width / 2 - (max - 1) * (ofx / 2) + (i) * ofx;
								if(last_touch_pos_x[lp] > x2 && last_touch_pos_x[lp] < (x2 + width) && last_touch_pos_y[lp] > y && last_touch_pos_y[lp] < (y + KEY_DIR_14)) {
									break;
								}
							}
							if(i < max && page_window_touch_idx == i) {
								break;
							}
						}
					}
				}
				if(lp < 3) {
					next = page_window_touch_idx + 1;
				}
			}
			// Tracking resets on every frame without a new press, whether or not a tab fired.
			page_window_touch_id  = -1;
			page_window_touch_idx = -1;
		}
		
		return(next);			
	}

	private void menu_farm_init(gameSystem.GameLib app) {																	// 魔法の植木鉢初期化														
		// Keeps selSys in show_quest before the cursor fields are zeroed.
		app.show_quest      = (sbyte)app.selSys;
		app.sftKeyChg       = 3;
		app.sftKeyChg2      = 0;
		app.selCurPos       = 0;
		app.selPos          = 0;
		app.itemIdx         = 0;
		app.itemIdxSta      = 0;
		app.genCnt          = 0;
		app.genFlg          = 0;
		app.selAsk          = 0;
		app.selOdr          = 0;
		app.selOpt          = 0;
		app.farm_efe_set		= 0;
		app.menu_title      = "魔法の植木鉢";

		menu_flick_init(app);
        page_window_touch_init(app);
        draw_2d_req_init(app);
		app.sub_cock_draw_cancel_flg= 1;

		// Sets up cursor control over the three pots.
		sel_ctrl_sub_init(app, 1, app.selCurPos, 3, 1, 1);

		ueki_time_reset_chk(app);

		// Loads the image set into slot KEY_DIR_31. menu_farm_ret deletes that slot when the menu
		// closes.
		image_ptn_set_name_png(app, "set", KEY_DIR_31, sys02_ptn, 368, 18, KEY_ALL_WORK_IDX);

		add_menu(new Delegate(menu_farm_ctrl), new Delegate(menu_farm_draw), new Delegate(menu_farm_ret));
	}

	/// <summary>
	/// Runs once per frame. It handles the harvest effect, the pot screen, the seed list, or the
	/// choice window when the mnuFlg bit is set.
	/// </summary>
	private void menu_farm_ctrl(gameSystem.GameLib app) {												// 魔法の植木鉢コントローラ
		int ofsw = 0;
		int tempSelPos;
		int lp;
		int tp;
		int[] rtbl;
		short[,] ptbl;

		if(!((app.mnuFlg & 0x20000000) != 0)) {

			//エフェクト発生中は操作不可
			if(app.farm_efe_set != 0) {
				app.sftKeyChg = 0;
				if(req_efe_idx == 0) { //エフェクトが発生中かどうか
					app.selOpt = 0;
					app.dialogFlg = 4;
					app.farm_efe_set = 0;
					app.sftKeyChg = 3;
					// Item ids of 100 and above are treated as weapons, and one is added. Lower
					// ids are treated as stock items in the quantity stored at 3207+pot. Both
					// paths clear 3201+pot, which empties the pot.
					if(app.scr_hensu[3204 + app.selCurPos] >= 100) {
						dialog(app,item_nam_tbl[app.scr_hensu[3204 + app.selCurPos]] + "　を収穫した！");
						add_have_wep_item(app, app.scr_hensu[3204 + app.selCurPos], 0, new short[] {0,9,30});
						app.scr_hensu[3201+app.selCurPos]=0;
						Update_Counter(app, 1037,1);
					} else {
						dialog(app, item_nam_tbl[app.scr_hensu[3204 + app.selCurPos]] + "　を" + get_str_large_num(app, app.scr_hensu[3207 + app.selCurPos], 1) + "個収穫した！");
						// item_chk_cnt must hold the quantity before item_chk is called.
						app.item_chk_cnt=app.scr_hensu[3207+app.selCurPos];
						Update_Counter(app, 1037,1);
						item_chk(app, app.scr_hensu[3204 + app.selCurPos], 1);
						app.scr_hensu[3201 + app.selCurPos] = 0;
					}
					analytics_send_idx(app,KEY_DIR_ANA_ALL4,1);
					syuukaku_time_keep(app);		//収穫した時刻を書き込む	
				}			
			} else {
				if(app.genCnt == 0) {
					// A direct key index is split as pot = tp % 3 and selPos = tp / 3, so tp 4
					// selects pot 1. ofsw then treats the touch as a select.
					if(!((app.joyCnt & 0x4C9) != 0) && ((app.joyTrg & 0xfc000) != 0)) {
						tempSelPos = app.selCurPos;
						tp = (short)get_sc_key_idx(app.joyTrg & 0xfc000);
	
						app.selPos    = (short)(tp / 3);
						app.selCurPos = (short)(tp % 3);
						sel_ctrl_sub_init(app, 1, app.selCurPos, 3, 1, 1);
						
						ofsw = 1;
					}					
					if(((app.joyTrg & _KEY_DIR_SELECT) != 0) || (ofsw != 0)) {
						snd_req_sub(app, KEY_DIR_9, 1);
							
						if(app.sys_save[130+app.selCurPos]==0) {
							if(app.scr_hensu[3201+app.selCurPos]>=KEY_DIR_3) {
								int hour,minutes,seconds;
								
								hour   = ueki_time_get(app, app.selCurPos, 0);
								minutes = ueki_time_get(app, app.selCurPos, 1);
								seconds = ueki_time_get(app, app.selCurPos, 2);
								
								// Partial hours round up: 0:30:00 needs 1 growth agent and 1:00:01
								// needs 2. The draw code and the confirm step use the same
								// rounding.
								if(minutes!=0 || seconds!=0) {
									hour++;
								}	
								
								if(minutes==0 && hour==0 && seconds==0) {
									// A ripe pot is refused when weapon slots are full. For items,
									// it is refused when the held count plus the harvest count
									// reaches 99.
									if(app.scr_hensu[3204+app.selCurPos]>=100 && get_have_wep_num(app)>=get_now_wep_have_max(app)) {
										app.selOpt = 0;
										app.dialogFlg = 2;
										app.diaSubStr = "所持数を減らしてから収穫してください。";
										dialog(app, "武器これ以上持てません！");									
									} else if (app.scr_hensu[3204+app.selCurPos]<100 && get_have_item_num(app,app.scr_hensu[3204+app.selCurPos],1,0)+app.scr_hensu[3207+app.selCurPos] >= 99) {
										app.selOpt = 0;
										app.dialogFlg = 2;
										app.diaSubStr = "所持数を減らしてから収穫してください。";
										dialog(app,item_nam_tbl[app.scr_hensu[3204 + app.selCurPos]]+"はこれ以上収穫できません！");											
										
									} else {
										app.sftKeyChg = 0;
										app.farm_efe_set=1;
										//収穫中！？
										draw_2d_req_init(app);
										
										// Weapons or counts of 6 and above queue patterns 434 and
										// 436, and others queue 433 and 435. Each queued effect
										// increments req_efe_idx, which the wait above depends on.
										if(app.scr_hensu[3204+app.selCurPos]>=100 || app.scr_hensu[3207+app.selCurPos]>=6) {
											draw_2d_req(app, 434,480+screen_ofx+(app.selCurPos*280-280),320+screen_ofy+80);
											req_efe_idx++;
											draw_2d_req(app, 436,480+screen_ofx+(app.selCurPos*280-280),320+screen_ofy+80);
											req_efe_idx++;
										} else {

											draw_2d_req(app, 433,480+screen_ofx+(app.selCurPos*280-280),320+screen_ofy+80);
											req_efe_idx++;
											draw_2d_req(app, 435,480+screen_ofx+(app.selCurPos*280-280),320+screen_ofy+80);
											req_efe_idx++;
										}								
									}	
								} else {
									//残り時間が存在する場合は成長剤Ｚで急速収穫							
									if(get_have_item_num(app,533,1,0)>=hour) {
										app.selOpt = 1;
										app.selAsk = 1;
										app.selOdr = 0;
										app.mnuFlg |= 0x20000000;	
									} else {
										app.dialogFlg = 2;										
										app.dia_str_col_num = 1;
										app.diaSubStr = "成長剤Ｚは【メニュー】⇒【ショップ】から購入できます。";
										dialog(app,"所持している成長剤Ｚが足りません！");
									}
								}
							} else {
								// An empty pot opens the seed list. The list is built from seed
								// ids KEY_DIR_3 to KEY_DIR_8 whose stock in scr_flg[720+id] is
								// above zero.
								app.selOpt = 3;
								app.genCnt = 1;
								app.itemIdx = 0;
								app.itemIdxSta = 0;
								app.have_item_list_max = 0;
								for(lp = KEY_DIR_3; lp <= KEY_DIR_8; lp++) {
									if(app.scr_flg[720 + lp] > 0) {
										app.have_item_list[app.have_item_list_max++] = (short)lp;
									}
								}								
							}	
						}else {
							// An unbought pot costs 100 from slot 0 of kakin_hensu and opens
							// choice window kind 2.
							if(sint_get(app, app.kakin_hensu, 0)>=100) {
								app.selOpt   = 2;
								app.selAsk   = 1;
								app.selOdr   = 0;
								app.mnuFlg  |= 0x20000000;
							} else {
								app.dialogFlg = 4;							
								dialog(app,"所持しているＡＮＰが足りません！");
							}
						}							
					} else {
						if((app.joyCnt & 0xc0) != 0) {
							app.selCurPos = (short)sel_ctrl(app);
						}
					}
				} else {																					// 鉢小画面時
					// A tap on a different entry only moves the cursor. A tap on the entry already
					// under the cursor plants it.
					if(!((app.joyCnt & 0x4C9) != 0) && ((app.joyTrg & 0xffc000) != 0)) {
						tp = get_sc_key_idx(app.joyTrg & 0xffc000);

						if(app.itemIdx != tp) {
							snd_req_sub(app, KEY_DIR_8, 1);
							app.itemIdx = tp;
						} else {
		                	ofsw = 1;
						}
					}					
					if(((app.joyTrg & _KEY_DIR_SELECT) != 0) || (ofsw != 0)) {				// 植える
						// Planting is ignored when no seeds are listed.
						if(app.have_item_list_max > 0) {
							snd_req_sub(app, KEY_DIR_9, 1);

							app.selOpt   = 4;
							app.selAsk   = 1;
							app.selOdr   = 0;
							app.mnuFlg  |= 0x20000000;
						}
					} else {
						tempSelPos = app.itemIdx;
						item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);		// カーソル処理
						if(tempSelPos == app.itemIdx) {
							// If the cursor did not move, bit 0x01 adds 8, then steps back by 2
							// until inside the list, which keeps the column. With 7 entries, index
							// 1 goes 9, 7, 5. Bit 0x08 goes to the top row and keeps the column.
							if((app.joyCnt & 0x01) != 0) {
								snd_req_sub(app, KEY_DIR_8, 1);
								
								app.itemIdx+= 10 - 2;
								while(app.itemIdx >= app.have_item_list_max) {
									app.itemIdx-= 2;
								}
							} else if((app.joyCnt & 0x08) != 0) {
								snd_req_sub(app, KEY_DIR_8, 1);
								
								app.itemIdx%= 2;
							}
						}
					}
				}
			}
		} else {																						// 選択肢表示
			ofsw = 0;
			if(!((app.joyCnt & 0x4C9) != 0)) {
				if(app.selAsk == 1) {
					if(((app.joyTrg & 0x600000) != 0)) {
						// Subtracting 7 maps the two answer keys to selOdr 0 and 1. With
						// touch_mode nonzero, the first tap also confirms.
						tp = get_sc_key_idx(app.joyTrg & 0x600000) - 7;
						if(app.selOdr != tp) {
							app.selOdr = tp;

							if (touch_mode == 0) {
								snd_req_sub(app, KEY_DIR_8, 1);
							} else {
								ofsw = 1;
							}
						} else {
							ofsw = 1;
						}
					}
				} else {
					if(((app.joyTrg & 0x00800000) != 0)) {
						ofsw = 1;
					}					
				}
			}
			
			if((app.joyTrg & 0x500) != 0 || ofsw != 0) {
				if(((app.joyTrg & _KEY_DIR_SELECT) != 0) || (ofsw != 0)) {
					snd_req_sub(app, KEY_DIR_9, 1);
					if(app.selAsk == 1) {
						// Answer 0 closes the window with no action.
						if(app.selOdr == 0) {
							app.mnuFlg &= ~0x20000000;
						} else {
							// Kinds 1 and 2 act at once, then move to stage 2, which shows a
							// confirmation that the next select closes.
							if(app.selOpt != 4) {
								app.selAsk = 2;
								if(app.selOpt == 1) {
									int hour,minutes,seconds;
									
									hour   = ueki_time_get(app, app.selCurPos, 0);
									minutes = ueki_time_get(app, app.selCurPos, 1);
									seconds = ueki_time_get(app, app.selCurPos, 2);
									
									
									if(minutes!=0 || seconds!=0) {
										hour++;
									}
								
									// Consumes the rounded hour count of item 533 through
									// item_chk_cnt and then calls use_seichouzai.
									app.item_chk_cnt = hour;
									item_chk(app, 533, 0);
									use_seichouzai(app, app.selCurPos);							
									
								} else if(app.selOpt == 2) {
 
									// Marks the pot as bought, pays 100, and saves both sys_save
									// and kakin_hensu.
									app.sys_save[130+app.selCurPos]=0;
									sint_add(app, app.kakin_hensu, 0, -100);
									data_idx_save(app, app.sys_save , 0, 0, SYS_KEY_BUTTON_ON);
									data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
									kakin_point_update(app);

									//「魔法の植木鉢」の購入状態
									analytics_send_idx(app,KEY_DIR_6 ,1);
									
								}
							} else {
								// Planting rolls 0..99 against cumulative bounds 70, 86, 96 and
								// 100 to pick a column. The seed id picks the row. For example, a
								// roll of 90 on a seed below KEY_DIR_7 gives column 2 of row 0, a
								// count of 5.
								rtbl = new int[] {70,86,96,100};
								ptbl = new short[,] {{3,4,5,10},{2,3,4,8},{1,2,3,6}};
								app.mnuFlg &= ~0x20000000;
								app.selAsk  = 0;
								app.selOdr  = 0;
								app.genCnt  = 0;
								app.scr_flg[720 + app.have_item_list[app.itemIdx]]--;
								app.scr_hensu[3201+app.selCurPos]=app.have_item_list[app.itemIdx];
								// The harvest item id is 61 plus the seed's offset from KEY_DIR_3.
								app.scr_hensu[3204+app.selCurPos]=(short)(61 + (app.have_item_list[app.itemIdx] - KEY_DIR_3));
								tp = (short)(srnd(app) % 100);
								for(lp = 0; lp < 4; lp++) {
									if(tp < rtbl[lp]) {
										break;
									}
								}
								if(app.have_item_list[app.itemIdx] < KEY_DIR_7) {
									app.scr_hensu[3207+app.selCurPos]=ptbl[0,lp];
								} else if(app.have_item_list[app.itemIdx] < KEY_DIR_8) {
									app.scr_hensu[3207+app.selCurPos]=ptbl[1,lp];
								} else {
									app.scr_hensu[3207 + app.selCurPos]=ptbl[2,lp];
								}
								// scr_hensu[3228] is incremented once per planting.
								app.scr_hensu[3228]++;
								set_ueki_time(app, app.selCurPos);
								app.itemIdx = 0;
								app.joy_wait = 5;
							}
						}
					} else if(app.selAsk == 2) {
						app.mnuFlg &= ~0x20000000;
						app.selAsk  = 0;
						app.selOdr  = 0;
					}
				} else if((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, KEY_DIR_9, 1);
					app.mnuFlg &= ~0x20000000;
				}
			} else if((app.joyCnt & 0xc0) != 0) {				
				if(app.selAsk == 1) {
					snd_req_sub(app, KEY_DIR_8, 1);				
					// Up or down toggles the answer between 0 and 1.
					app.selOdr = (byte)(app.selOdr + 1 & 1);
				}
			}
		}
		
	}

	/// <summary>
	/// Draws the pot screen or the seed list with the same flags the control step reads. It also
	/// registers touch keys 14 to 16 for the pots.
	/// </summary>
	private void menu_farm_draw(gameSystem.GameLib app) {
		string work;
		
		int hour,minutes,seconds;
		int seichouzai_num;
		int lp;
		int x;
		
		if(app.genCnt == 0) {					
			window_draw(app, 6, 8, 948, 102, 4, 1, 100);
			window_draw(app, 710,110,244,74,1,2,100);
		
			draw_ptn(app,264,751,116);
			
			__setColor(app, 0xffffff);
			
			setShadowColor(app, 0);

			// Shows slot 0 of kakin_hensu and the held count of item 533.
			draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, 892, 121,    1, 8, 19);
			drawString_sub(app,"成長剤Ｚ",752,151,8);
			draw_kazu_str_sub (app, get_have_item_num(app,533,1,0), 1, 892, 151,    1, 8, 19);
			
			drawString_sub(app,"■　魔法の植木鉢　■",480,15,9);
			drawString_sub(app,"植えたい鉢を選択して種を植えると、一定時間で収穫出来ます。",480,47,9);
			drawString_sub(app,"「すぐに収穫！！」を選択すると成長剤Ｚを消費してすぐに収穫も可能です。",480,79,9);	
			for(lp = 0; lp < 3; lp++) {
				// Pots sit at x 116, 396 and 676.
				x = 116 + lp * 280;
										
				window_draw(app, x - 2, 446, 160, 78, 4, 6, 100);
				draw_ptn(app, 368, x + 10, 294);
				
				
				if(lp == app.selCurPos) {
                    draw_ptn_sub2(app, 376, x - 23, 536, 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0);
                    
				} else {																				// 画像
					draw_ptn(app, 376, x - 23, 536);								        
				}

				if(app.sys_save[130+lp]==0) {
					if(app.scr_hensu[3201+lp]>=KEY_DIR_3) {
						draw_ptn(app, 378 + (app.scr_hensu[3201+lp] - KEY_DIR_3), x + 10 + KEY_DIR_7, 371);
						
						__setColor(app, 0xFFff00);
						
						drawString_sub(app, "残り時間", x-2 + 80 + 5,458,9);
						
						hour   = ueki_time_get(app, lp, 0);
						minutes = ueki_time_get(app, lp, 1);
						seconds = ueki_time_get(app, lp, 2);
						
						// D2 pads each field, so 1 h 5 min 9 s shows as "01：05：09".
						work = string.Format("{0:D2}：{1:D2}：{2:D2}",hour,minutes,seconds);								
						drawString_sub(app, work, x-2 + 80 + 5,488,9);								
						if(minutes==0 && hour==0 && seconds==0) {
							// The harvesting text replaces the ready sprite only on the selected
							// pot while its effect is queued.
							if(app.farm_efe_set != 0 && req_efe_idx != 0 && lp==app.selCurPos) {
								__setColor(app, 0xFFff00);
								
								setShadowColor(app, 0);
								drawString_sub(app, "収穫中・・・", x - 23+100 + 5,563,9);																
							} else {
								draw_ptn(app, 389, x - 23 + 36, 559);
								
							}								
							if(app.scr_hensu[3204+lp]<100) {
								draw_ptn(app, 371, x + 10 + 4, 181);
							} else {
								int[] rtbl = new int[]{42,101,30,62,25,96,14,53};
								// rtbl holds (x, y) offset pairs, with element 2k as x and 2k+1 as
								// y. k is column 1 of item_dat_tbl for the weapon.
								draw_ptn(app, 372 + item_dat_tbl[app.scr_hensu[3204+lp]][1], x + 10 + rtbl[item_dat_tbl[app.scr_hensu[3204+lp]][1]*2], 294 - rtbl[item_dat_tbl[app.scr_hensu[3204+lp]][1]*2 + 1]);
								
							}
							if(app.dialogFlg == 0) {
								sys_key_req(14 + lp, x - 23, 536, 211, 77, 1, 2);
							}
						} else {
							draw_ptn(app, 388, x-23+36, 543);													
							seichouzai_num = hour;
							if(minutes!=0 || seconds!=0) {
								seichouzai_num++;
							}
							work = "成長剤Ｚ" + get_str_large_num(app, seichouzai_num, 1) + "個";
							drawString_sub(app,work,x-23+100 + 5,578,9);							
							// Compares remaining minutes with three quarters of the seed's harvest
							// time, read as hours. A time of 4 gives 180 minutes: more remaining
							// shows sprite 377, otherwise sprite 370.
							if(hour * 60 + minutes > ueki_syuukaku_time[app.scr_hensu[3201+lp]- KEY_DIR_3] * 60 / 4 * 3) {
								draw_ptn(app, 377, x + 8 + 53, 326);
							} else {
								draw_ptn(app, 370, x - 12 + 51, 281);
							}
							if((app.mnuFlg & 0x20000000)==0 && app.dialogFlg == 0) {	
								sys_key_req(14 + lp, x - 23, 536, 211, 77, 1, 2);
							}
						}
					} else {
						__setColor(app, 0xffffff);

						setShadowColor(app, 0);						
						drawString_sub(app, "種を植える", x-23+100 + 5,563,9);
						if(app.dialogFlg == 0) {
							sys_key_req(14 + lp, x - 23, 536, 211, 77, 1, 2);
						}
					}					
				} else {
					// An unbought pot shows its price of 100 instead of growth state.
					draw_ptn(app, 369, x - 1, 319);
					draw_ptn(app, 390, x - 23 + 36, 544);
					draw_ptn(app, 264, x - 23 + 66, 577);
					
					__setColor(app, 0xffffff);
					
					setShadowColor(app, 0);
					
					draw_kazu_str_sub(app, 100, 1, x-23 + 67 + 60, 579,    1, 8, 19);
					if((app.mnuFlg & 0x20000000)==0 && app.dialogFlg == 0) {
						sys_key_req(14 + lp, x - 23, 536, 211, 77, 1, 2);
					}					
				}								
			}
			if((app.mnuFlg & 0x20000000) != 0) { 		// 選択肢表示時処理					
				
				// A half-alpha black overlay dims the screen under the choice window.
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);				

                if (app.selAsk == 1) {                                      // 選択肢表示時
					string[] tmp_menu_sel_str_tbl = new string[2];
					if(app.selOpt == 1) {
						hour   = ueki_time_get(app, app.selCurPos, 0);
						minutes = ueki_time_get(app, app.selCurPos, 1);
						seconds = ueki_time_get(app, app.selCurPos, 2);
						
						
						seichouzai_num = hour;
						if(minutes!=0 || seconds!=0) {
							seichouzai_num++;
						}		
						
						// Inserts the rounded agent count into the prompt text.
						tmp_menu_sel_str_tbl[0] = string.Format(menu_sel_str_tbl[KEY_DIR_ANA_ALL4][0],seichouzai_num);
						tmp_menu_sel_str_tbl[1] =        menu_sel_str_tbl[KEY_DIR_ANA_ALL4][1];
						sel_window_draw(app, 8, 205, tmp_menu_sel_str_tbl, menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL4], 2, app.selOdr, KEY_DIR_7, 0);						
					} else if(app.selOpt == 2) {
						tmp_menu_sel_str_tbl[0] = string.Format(menu_sel_str_tbl[KEY_SENSOR_INIT][0],get_str_large_num(app, 100, 1));
						tmp_menu_sel_str_tbl[1] = string.Empty;
						sel_window_draw(app, 8,205, tmp_menu_sel_str_tbl, menu_sel_ans_str_tbl[KEY_SENSOR_INIT], 2, app.selOdr, KEY_DIR_7, 0);							
					}
                } else if(app.selAsk == 2) {                                // 確認ウィンドウ表示時
					window_draw(app, 8,205, 944, 230, 1, 5, 100);

					__setColor(app, 0xffffff);
					
					setShadowColor(app, 0);
					
					if(app.selOpt == 1) {
						drawString_sub(app,"成長剤Ｚで急速に成長した！",480,307,9);										
					} else if(app.selOpt == 2) {
						drawString_sub(app,"植木鉢を購入しました！",480,307,9);
					}

					draw_ptn(app, 204, 902, 355 + (app.sysTim / 4 % 5));
					// Stage 2 registers a full-screen key, so a touch anywhere dismisses it.
					sys_key_req(23, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				}
				app.clrDrw |= 0x20000000;
			}
			
			//エフェクト
			draw_2d_req_draw_sub(app, 3);
		} else {																						// 鉢小画面時
			window_draw(app, 6, 8, 948, 74, 4, 1, 100);	
			if(app.have_item_list_max != 0) {			
				__setColor(app, 0xffffff);
				
				setShadowColor(app, 0);
				
				for(lp = 0; lp < 2; lp++) {
					// Each seed has two description lines at item_setumei_tbl[id*2] and [id*2+1].
					drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + lp]), 480,16 + lp * 30,9);
				}
			}					
			if((app.mnuFlg & 0x20000000) != 0) { 		// 選択肢表示時処理
				// Draws the list beneath the dimmed overlay while the plant prompt is open.
				item_list_draw2(app, 69, 156,400,76,421,82,app.have_item_list,item_nam_tbl,app.itemIdxSta,10,app.have_item_list_max,2,app.itemIdx,2,0,0,-1);														
			    fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

			    sel_window_draw(app, 8,205, menu_sel_str_tbl[KEY_DIR_ANA_ALL3], menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL3], 2, app.selOdr, KEY_DIR_7, 0);


				app.clrDrw |= 0x20000000;
			} else {
				item_list_draw2(app, 69, 156,400,76,421,82,app.have_item_list,item_nam_tbl,app.itemIdxSta,10,app.have_item_list_max,2,app.itemIdx,0,0,0,14);							
			}
		}
	}

	/// <summary>
	/// Back steps out one layer at a time: first the choice window, then the seed list, then the
	/// whole menu. Leaving the menu restores the main menu cursor, frees the image slot and
	/// requests a resource unload.
	/// </summary>
	private void  menu_farm_ret(gameSystem.GameLib app) {
		
		if((app.mnuFlg & 0x20000000) != 0) {          // 選択肢表示時
			app.mnuFlg &= ~0x20000000;                             // 選択肢非表示に
		} else {
			if(app.genCnt != 0) {
				app.genCnt--;
			} else {
				app.sftKeyChg        = 3;
				app.sftKeyChg2       = 0;
				app.sub_cock_draw_cancel_flg = 0;
				app.genCnt           = 0;
				app.menu_title       = "MENU";
				sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
				kill_menu();
				image_delete(app, KEY_DIR_31);
				GSYS.res_unload_req_flg = 1;                    // アンロードリクエスト
				// Collects, waits for finalizers, then collects again, so objects freed by
				// finalizers are reclaimed too.
				GC.Collect();
                GC.WaitForPendingFinalizers();    		// ガベージコレクション
                GC.Collect();    						// ガベージコレクション				
			}
		}		
		// Runs on every back path, including the one that only closes a window.
		syuukaku_time_err_chk(app);
	}

	/// <summary>
	/// Returns 1 as soon as any bought, planted pot has zero time left, otherwise 0. It uses the
	/// same ripeness test as the draw code.
	/// </summary>
	private int farm_syuukaku_chk(gameSystem.GameLib app) {													// 鉢の中に収穫できるものがあるかどうか			
		int res=0;
		int loptr;
		int hour,minutes,seconds;
		
		for(loptr=0;loptr<3;loptr++) {
			if(app.sys_save[130+loptr]==0) {
				if(app.scr_hensu[3201+loptr]>=KEY_DIR_3) {
					hour   = ueki_time_get(app, loptr, 0);
					minutes = ueki_time_get(app, loptr, 1);
					seconds = ueki_time_get(app, loptr, 2);
					if(minutes==0 && hour==0 && seconds==0) {
						res=1;
						break;
					}		
				}
			}
		}
		return(res);
	}

}
