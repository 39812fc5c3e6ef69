/*
 * Runs the map trap menu and a weapon-fusion parameter roll. menu_trap_init opens the menu and
 * loads the backdrop image. menu_trap_ctrl then handles input each frame, while menu_trap_draw
 * renders the same state. Both read shared fields on app: selUse chooses the slot list (0) or the
 * trap builder (1), selOdr the confirmation sub-step, and selAsk, selEqu, selOpt and menu_csr the
 * cursors. Per-slot trap data for six slots lives in app.scr_hensu at fixed offsets plus the slot
 * index, where -1 at 3470+slot marks an empty slot. sys_trap_ctrl polls those slots to post
 * capture notices, and trap_data_init resets them.
 */
using System;
using UnityEngine;

//-------------------------------------------
//■システムクラス
//-------------------------------------------
public partial class gameSystem {
	//------------------------------
	//■合成分岐処理
	//
	//・武器画面用
	//------------------------------
	private void gousei_wep_slot_set(GameLib app,short[] sozai,short[] param_tbl) {
		// bonus is the number of param_tbl pairs the loop below walks, and tokugi_cnt sums how far
		// each material's level exceeds its base level.
		int bonus,tokugi_cnt;
		int start;
		int l;
		var rateTbl = new int[,] {
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//ＨＰ 
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//ＭＰ
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//攻撃UP
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//攻撃DOWN
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//バリアUP
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//バリアDOWN
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//精神UP
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//精神DOWN
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//素早UP
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//素早DOWN
			{10,KEY_DIR_11,5,KEY_DIR_1,1,10,1,5},//安定UP
			{KEY_DIR_6,KEY_DIR_ANA_ALL,10,KEY_DIR_16,1,KEY_DIR_1,1,10},//敵全攻撃UP
			{KEY_DIR_6,KEY_DIR_ANA_ALL,10,KEY_DIR_16,1,KEY_DIR_1,1,10},//敵全攻撃DOWN
			{KEY_DIR_6,KEY_DIR_ANA_ALL,10,KEY_DIR_16,1,KEY_DIR_1,1,10},//敵全バリアUP
			{KEY_DIR_6,KEY_DIR_ANA_ALL,10,KEY_DIR_16,1,KEY_DIR_1,1,10},//敵全バリアDOWN
			{10,KEY_DIR_6,5,KEY_DIR_1,1,10,1,5},
			{10,KEY_DIR_6,5,KEY_DIR_1,1,10,1,5},
			{10,KEY_DIR_6,5,KEY_DIR_1,1,10,1,5},
			{10,KEY_DIR_6,5,KEY_DIR_1,1,10,1,5},
			{10,KEY_DIR_6,5,KEY_DIR_1,1,10,1,5},
			{10,KEY_DIR_6,5,KEY_DIR_1,1,10,1,5},
			{10,KEY_DIR_6,5,KEY_DIR_1,1,10,1,5},
		};

		// A nonzero param_tbl[0] keeps pair 0 as it is, so the loop starts writing at pair 1.
		start = 0;
		if(param_tbl[0] != 0) {
			start = 1;
		}

		//特級エサチェック
		tokugi_cnt = 0;
		// Scans the three material slots, and -1 marks an empty slot that adds nothing.
		for(l=0;l<3;l++) {
			if(sozai[l] != -1) {
				int bNo;
				int bLv;
				
				//武器か武器エサか
				if(sozai[l] < 9000) {
					//武器
					bNo = app.scr_hensu[3245+sozai[l]] & 511;
					// Indices below 9000 read from 3245+index, and indices of 9000 and up read
					// from 3229+(index-9000). The low 9 bits hold bNo and the 7 bits above them
					// hold bLv. For example, 2565 gives bNo 2565&511 = 5 and bLv 2565>>9&127 = 5.
					bLv = app.scr_hensu[3245+sozai[l]] >> 9 & 127;
				} else {
					//武器エサ
					bNo = app.scr_hensu[3229+(sozai[l]-9000)] & 511;
					bLv = app.scr_hensu[3229+(sozai[l]-9000)] >> 9 & 127;
				}
				
				// Only the part above column 3 of the monster_dat_tbl2 row counts. A level of 12
				// against a base of 10 adds 2, and a level at or below the base adds nothing.
				if(bLv-monster_dat_tbl2[bNo][3] > 0) {
					tokugi_cnt += bLv-monster_dat_tbl2[bNo][3];
				}
			}
		}

		//火力選出用
		if(tokugi_cnt <= 4) {
			// A tokugi_cnt of 0–4 gives bonus 2, 5–9 gives 3, and 10 or more gives 4.
			bonus = 2;
		} else if(tokugi_cnt <= 9) {
			bonus = 3;
		} else {
			bonus = 4;
		}
		// When pair 0 is kept, bonus rises by one, capped at 4. The new pairs written are then 2,
		// 3 or 3 for a base bonus of 2, 3 or 4.
		if(start != 0) {
			bonus ++;
			if(bonus >= 4) {
				bonus = 4;
			}
		}

		//出力上増減
		int bonus2;
		// bonus2 picks the column pair of rateTbl used below. A tokugi_cnt of 0 gives 3 (columns
		// 6,7), 1–4 gives 2, 5–7 gives 1, and 8 or more gives 0 (columns 0,1).
		if(tokugi_cnt <= 0) {
			bonus2 = 3;
		} else if(tokugi_cnt <= 4) {
			bonus2 = 2;
		} else if(tokugi_cnt <= 7) {
			bonus2 = 1;
		} else {
			bonus2 = 0;
		}

		// Writes pairs start..bonus-1, so param_tbl must hold at least bonus*2 entries, which is
		// up to 8.
		for(l=0;l<bonus;l++) {
			if(l < start) {
				continue;
			}
			int k;

			//武器決定
			k = 0;
			int ss;
			// Rerolls until the picked entry is neither 9 nor 11. After KEY_DIR_16 tries it stops
			// and keeps the last pick.
			try {
				for(;;) {
					ss = srnd(app) % wep_para_use_tbl.Length;
					k ++;
					
					if(wep_para_use_tbl[ss] != 9 && wep_para_use_tbl[ss] != 11) {
						break;
					}
				
					if(k >= KEY_DIR_16) {
						break;
					}
				}
			} catch(Exception) {
				// If anything in the pick throws, row 0 is used instead.
				ss = 0;
			}

			//出力決定
			int ut;
			// The value comes from two columns of the row picked by ss: column bonus2*2 and
			// bonus2*2+1. For example, bonus2 = 1 uses columns 2 and 3. The result runs from the
			// first column's value up to the second column's value.
			ut = srnd(app) % (rateTbl[ss,bonus2*2+1] - rateTbl[ss,bonus2*2] +1) + rateTbl[ss,bonus2*2];
			//設定
			param_tbl[l*2+0] = (short)wep_para_use_tbl[ss];
			// The even cell holds the parameter kind from wep_para_use_tbl, and the following odd
			// cell holds its rolled amount.
			param_tbl[l*2+1] = (short)ut;
		}
	}
	
	//------------------------------
	//■トラップメニュー初期化
	//------------------------------
	private void menu_trap_init(GameLib app) {
		app.selUse = 0;
		app.selOdr = 0;
		app.selOpt = 0;
		// Loads pattern 444, which menu_trap_draw scales as the map backdrop of the slot list.
		image_ptn_set_name_png(app,"set",1,worldmap_ptn,444,11,KEY_ALL_WORK_IDX);
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		// menu_trap_ctrl clears this flag when cancel is pressed from the top level.
		app.map_trap_menu_flg = 1;
	}
	
	//------------------------------
	//■トラップメニュー
	//------------------------------
	private void menu_trap_ctrl(GameLib app) {
		int l = 0;
		// k carries pointer input into the key logic below. 0 means none, 1 acts like pressing
		// select, and 2 jumps from the builder straight to the placement prompt.
		int k=0;

		// Cancel backs out one level. From selOdr 2 it returns to the slot list, from 3 or 4 it
		// returns to prompt 1, and from 1 it clears the prompt. Otherwise it leaves the builder,
		// or closes the menu and frees image 1.
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			snd_req_sub(app,KEY_DIR_9,1);
			if(app.selOdr > 0) {
				l = app.selOdr;
				app.selOdr = 0;
				if(l == 2) {
					app.selUse = 0;
				} else if(l == 3 || l == 4) {
					app.selOdr = 1;
				}
			} else if(app.selUse > 0) {
				app.selUse = 0;
			} else {
				app.map_trap_menu_flg = 0;
				image_delete(app,1);
			}
		} else {
			//マウス処理
			if((app.joyCnt & 1225L) == 0) {
				//トラップ選択
				if(app.selUse == 0) {
					//マウスの操作が可能な場合
					if((app.joyTrg & 1032192L) != 0){
						l = get_sc_key_idx(app.joyTrg & 1032192L);
						// Tapping a different slot only moves the cursor, and tapping the slot
						// already selected confirms it.
						if(app.itemIdx != l) {
							app.itemIdx = l;
							snd_req_sub(app,KEY_DIR_8,1);
						} else {
							k = 1;
						}
					} else if((app.joyTrg & 117440512L) != 0) {
						// The key index, offset by 10, becomes the option index used by the
						// confirmation step.
						app.selAsk = get_sc_key_idx(app.joyTrg & 117440512L) - 10;
						k = 1;
					} else if((app.joyTrg & 402653184L) != 0) {
						app.selEqu = get_sc_key_idx(app.joyTrg & 402653184L) - KEY_DIR_SC_DN;
						k = 1;
					} else if((app.joyTrg & _KEY_DIR_15) != 0) {
						k = 1;
					}
				//トラップ編集
				} else if(app.selUse == 1) {
					//マウスの操作が可能な場合
					if((app.joyTrg & 4177920L) != 0){
						// In the builder a tapped cell becomes menu_csr, and k = 1 then marks it
						// as the column's choice below.
						app.menu_csr = get_sc_key_idx(app.joyTrg & 4177920L);
						k = 1;
					} else if(app.selOdr != 0 && (app.joyTrg & 50331648L) != 0){
						app.selAsk = get_sc_key_idx(app.joyTrg & 50331648L) - 10;
						k = 1;
					} else if(app.selOdr == 0 && (app.joyTrg & 16777216L) != 0){
						// The place button only counts while no prompt is open.
						k = 2;
					}
				}
			}
			//トラップ選択
			if(app.selUse == 0) {
				//アイテムを選ぶ
				if(app.selOdr == 0) {
					// Confirm on the list opens the builder for an empty slot, or the option
					// prompt for an occupied one.
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || k != 0) {
						snd_req_sub(app,KEY_DIR_9,1);
						//未使用なら新規登録
						if(app.scr_hensu[3470+app.itemIdx] == -1) {
							// Placing needs scr_hensu[299] above 1 and a negative result from
							// trap_data_set_chk. The player position is offset by KEY_DIR_16 and
							// cut down to a multiple of 60, so a sum of 130 becomes 120.
							if(app.scr_hensu[299] <= 1 || (l = trap_data_set_chk(app,app.scr_hensu[260],(app.gchr_x[app.plyIdx]+KEY_DIR_16)/60*60,(app.gchr_y[app.plyIdx]+KEY_DIR_16)/60*60)) >= 0) {
								app.dialogFlg = 5;
								// A result of 2, or the scr_hensu[299] test, gives the area
								// message, and any other non-negative result gives the
								// current-spot message.
								if(l == 2 || app.scr_hensu[299] <= 1) {
									dialog(app,"このエリアには設置できません！");
								} else {
									dialog(app,"現在地には設置できません！");
								}
							} else {
								//トラップメイン処理
								app.selUse = 1;
								app.menu_csr = 0;
								app.selOpt = 0;
								// The builder grid has 8 cells. Even cells hold owned items
								// KEY_DIR_31+0..2 and odd cells hold KEY_DIR_SHARP+0..3, and a
								// nonzero shop_price_list cell marks the one chosen item of its
								// column. Cell 6 is never filled, so it stays -1.
								for(l=0;l<8;l++) {
									app.shop_price_list[l] = 0;
									app.have_item_list[l] = -1;
								}
								var cnt = 0;
								for(l=0;l<3;l++) {
									if(get_have_item_num(app,KEY_DIR_31+l,0,0) > 0) {
										app.have_item_list[cnt*2] = (short)(KEY_DIR_31+l);
										//エサはトラップあたり1種類まで
										if(cnt == 0) {
											// The first owned item in each column starts marked,
											// so each filled column has exactly one mark.
											app.shop_price_list[cnt*2] = 1;
										}
										cnt ++;
									}
								}
								var cnt2 = 0;
								for(l=0;l<4;l++) {
									if(get_have_item_num(app,KEY_DIR_SHARP+l,0,0) > 0) {
										app.have_item_list[cnt2*2+1] = (short)(KEY_DIR_SHARP+l);
										//装置はトラップあたり1種類まで
										if(cnt2 == 0) {
											app.shop_price_list[cnt2*2+1] = 1;
										}
										cnt2 ++;
									}
								}
								// If either column has no owned item, the builder closes again
								// before it is shown.
								if(cnt == 0 || cnt2 == 0) {
									app.selUse = 0;
									app.dialogFlg = 5;
									dialog(app,"罠の材料が足りません！");
								}
							}
						//使用中なら回収オプション
						} else {
							// An occupied slot opens option prompt 1 with its first option
							// selected.
							app.selOdr = 1;
							app.selAsk = 0;
						}
					} else if((app.joyCnt & 1L) != 0){
						snd_req_sub(app,KEY_DIR_8,1);
						// Up and down wrap itemIdx through the six slots, so 0 minus one becomes
						// 5.
						app.itemIdx --;
						if(app.itemIdx < 0) {
							app.itemIdx += 6;
						}
					} else if((app.joyCnt & 8L) != 0){
						snd_req_sub(app,KEY_DIR_8,1);
						app.itemIdx ++;
						if(app.itemIdx >= 6) {
							app.itemIdx = 0;
						}
					}
				//注文確認処理
				} else {
					// From prompt 1, option 1 leads to step 4, option 2 leads to step 3, and
					// option 0 closes. selEqu is reset to 0, and at steps 3 and 4 only selEqu 1
					// acts, while 0 returns to prompt 1.
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || k != 0) {
						snd_req_sub(app,KEY_DIR_9,1);
						if(app.selOdr == 1) {
							app.selOdr = 0;
							app.selEqu = 0;
							if(app.selAsk == 1) {
								app.selOdr = 4;
							} else if(app.selAsk == 2) {
								app.selOdr = 3;
							}
						} else if(app.selOdr == 2) {
							app.selOdr = 0;
						} else if(app.selOdr == 3) {
							if(app.selEqu == 1) {
								app.selOdr = 2;
								// Deletes the slot's trap data and shows the step 2 message.
								trap_data_del(app,app.itemIdx,0);
							} else {
								app.selOdr = 1;
							}
						} else if(app.selOdr == 4) {
							if(app.selEqu == 1) {
								// Starts an effect and sets map_effect_mode 5, leaving selOdr at
								// 4.
								efe_set(app,KEY_DIR_SC_UP, 4, 9999, 9999, 0);
								app.map_effect_mode = 5;
							} else {
								app.selOdr = 1;
							}
						}
					} else if((app.joyCnt & 192L) != 0){
						// Bit 128 moves selAsk back and the other bit moves it forward through
						// 0..2 with wrap. At steps 3 and 4 either bit toggles selEqu.
						if(app.selOdr == 1) {
							snd_req_sub(app,KEY_DIR_8,1);
							if((app.joyCnt & 128L) != 0){
								app.selAsk --;
								if(app.selAsk < 0) {
									app.selAsk = 2;
								}
							} else {
								app.selAsk ++;
								if(app.selAsk > 2) {
									app.selAsk = 0;
								}
							}
						} else if(app.selOdr == 3 || app.selOdr == 4) {
							snd_req_sub(app,KEY_DIR_8,1);
							// Parsed as (selEqu+1)&1, so this flips between 0 and 1.
							app.selEqu = app.selEqu+1 & 1;
						}
					}
				}
			} else if(app.selOdr == 0) {
				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || k != 0) {
					// Either the pointer's place button or select while focus is on the place
					// button (selOpt nonzero) opens the placement prompt, with option 1
					// preselected.
					if(k == 2 || (k == 0 && app.selOpt != 0)) {
						snd_req_sub(app,KEY_DIR_9,1);
						app.selOdr = 1;
						app.selAsk = 1;
					//エサもしくは装置の場合
					} else if(app.menu_csr%2 == 0) {
						for(l=0;l<3;l++){
							if(app.shop_price_list[l*2] != 0){
								break;
							}
						}
						if(l < 3 && app.menu_csr != l*2) {
							snd_req_sub(app,KEY_DIR_9,1);
							app.shop_price_list[l*2] = 0;
							app.shop_price_list[app.menu_csr] = 1;
						}
					} else {
						for(l=0;l<4;l++){
							if(app.shop_price_list[l*2+1] != 0){
								break;
							}
						}
						if(l < 4 && app.menu_csr != l*2+1) {
							snd_req_sub(app,KEY_DIR_9,1);
							app.shop_price_list[l*2+1] = 0;
							app.shop_price_list[app.menu_csr] = 1;
						}
					}
				//装置とエサの二択！
				} else if(app.selOpt == 0) {
					int k2;
					int l2;
					int m2;
					k2 = 0;
					//上下カーソル
					l2 = app.menu_csr;
					if((app.joyCnt & 192L) != 0){
						// Left or right swaps column within the same row. For example, 4 becomes
						// 4/2*2 + (5&1) = 5, and 5 becomes 4.
						app.menu_csr = app.menu_csr /2*2 + (app.menu_csr+1 &1);
					} else if((app.joyCnt & 1L) != 0){
						app.menu_csr -= 2;
					} else if((app.joyCnt & 8L) != 0){
						app.menu_csr += 2;
					}
					// Up and down step by 2 through the 8 cells. Wrapping past either end also
					// moves focus to the place button by setting selOpt to 1.
					if(app.menu_csr < 0) {
						app.menu_csr += 8;
						k2 = 1;
					} else if(app.menu_csr >= 8) {
						app.menu_csr -= 8;
						k2 = 1;
					}
					//所持アイテムチェック
					if(app.have_item_list[app.menu_csr] == -1) {
						m2 = app.menu_csr;
						do{
							if((app.joyCnt & 8L) != 0){
								app.menu_csr += 2;
							} else {
								app.menu_csr -= 2;
							}
							if(app.menu_csr < 0) {
								app.menu_csr += 8;
								k2 = 1;
							} else if(app.menu_csr >= 8) {
								app.menu_csr -= 8;
								k2 = 1;
							}
						} while(app.have_item_list[app.menu_csr] == -1 && m2 != app.menu_csr);
					}
					if(k2 != 0) {
						app.selOpt = 1;
						snd_req_sub(app,KEY_DIR_8,1);
					} else if(l2 != app.menu_csr) {
						snd_req_sub(app,KEY_DIR_8,1);
					}
				} else if((app.joyCnt & 1L) != 0){
					int m2;
					snd_req_sub(app,KEY_DIR_8,1);
					app.selOpt = 0;
					app.menu_csr = 6;
					m2 = -1;
					while(app.have_item_list[app.menu_csr] == -1 && (m2 != app.menu_csr || m2 == -1)) {
						if(m2 == -1) {
							m2 = app.menu_csr;
						}
						app.menu_csr -= 2;
						if(app.menu_csr < 0) {
							app.menu_csr += 8;
						}
					}
				} else if((app.joyCnt & 8L) != 0){
					snd_req_sub(app,KEY_DIR_8,1);
					app.selOpt = 0;
					app.menu_csr = 0;
				}
			} else if(app.selOdr == 1) {
				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || k != 0) {
					snd_req_sub(app,KEY_DIR_9,1);
					app.selOdr = 0;
					// A nonzero selAsk places the trap. It finds the marked cell of each column,
					// passes both items to item_chk, and stores the trap for itemIdx at the
					// snapped position, then shows the done message at step 2.
					if(app.selAsk != 0) {
						app.selOdr = 2;
						int l2;
						
						for(l=0;l<3;l++){
							if(app.shop_price_list[l*2] != 0){
								break;
							}
						}
						for(l2=0;l2<4;l2++){
							if(app.shop_price_list[l2*2+1] != 0){
								break;
							}
						}
						item_chk(app,app.have_item_list[l*2],0);
						item_chk(app,app.have_item_list[l2*2+1],0);
						trap_data_set(app,app.itemIdx,app.scr_hensu[260],(app.gchr_x[app.plyIdx]+KEY_DIR_16)/60*60,(app.gchr_y[app.plyIdx]+KEY_DIR_16)/60*60,app.have_item_list[l*2],app.have_item_list[l2*2+1]);
					}
				} else if((app.joyCnt & 192L) != 0){
					snd_req_sub(app,KEY_DIR_8,1);
					// Toggles between the two options, so any other value of selAsk collapses to 0
					// or 1.
					app.selAsk = app.selAsk+1 & 1;
				}
			} else if((app.joyTrg & 17408L) != 0){
				snd_req_sub(app,KEY_DIR_9,1);
				app.selUse = 0;
				app.selOdr = 0;
			}
		}
	}
	
	//------------------------------
	//■トラップシーン処理
	//
	//・mode:0の場合60frame→mode:1の場合10fps
	//------------------------------
	private void sys_trap_ctrl(GameLib app,int mode=0) {
		int l;
		int k;
		int cnt=0;
		int cnt2=0;
		
		// With mode 0 the body runs on every 11th call. The wait is set to 10, then counts down
		// once per call before the next pass. Mode 1 runs the body on every call.
		if(mode == 0 && sys_tarp_cnt_wait > 0){
			sys_tarp_cnt_wait --;
			return;
		}
		sys_tarp_cnt_wait = 10;
		
		sys_tarp_cnt ++;
		// sys_tarp_cnt cycles through 0..9, one step per pass.
		if(sys_tarp_cnt >= 10) {
			sys_tarp_cnt = 0;
		}
	
		for(l=0,k=6;l<k && k <= 6;l++) {
			// Counts occupied slots whose trap_stat_get is nonzero. Bit 15 of scr_hensu[3538+slot]
			// is set after the first count, so each trap is reported once.
			if(app.scr_hensu[3470+l] != -1 && trap_stat_get(app,l) != 0) {
				if((app.scr_hensu[3538+l] & 32768) == 0) {
					//初回と限界捕獲の判定
					if((app.scr_hensu[3538+l] & 32767) == 32767) {
						cnt2 ++;
					} else {
						cnt ++;
					}
					app.scr_hensu[3538+l] = (short)(app.scr_hensu[3538+l] | 32768);
				}
			}
		}
		// One notice is posted per outcome, worded for one trap or several.
		if(cnt > 0) {
			if(cnt == 1) {
				notify_req("TRAP情報","罠にオニゴが捕獲されました");
			} else {
				notify_req("TRAP情報","複数の罠にオニゴが捕獲されました");
			}
		} if(cnt2 > 0) {
			if(cnt2 == 1) {
				notify_req("TRAP情報","罠の効力が切れましたので回収ください。");
			} else {
				notify_req("TRAP情報","複数の罠の効力が切れましたので回収ください。");
			}
		}
	}
	
	//------------------------------
	//■トラップ描画処理
	//------------------------------
	private void menu_trap_draw(GameLib app) {
		int x;
		int y;
		int i;
		int l;
		int pl;
		string s;
		
		string []str = {"やめておく","回収に向かう","破棄する"};
		string []str2 = {"装　置","エ　サ"};
		string []str3 = {"やめておく","設置する"};

		draw_menu_back(app);
		
		if(app.selUse == 0) {
			x = KEY_DIR_SHARP;
			y = 138;
			// The backdrop is scaled to 458x334 pixels regardless of the pattern's size.
			draw_ptn_sub2f(app,444,x + 4,y + 4,458.0f / get_ptn_width(app, 444),334.0f / get_ptn_height(app, 444),0,100,100,0,0,0,0,0,0);
			
			window_draw(app,x,y,464,340,SYS_KEY_BUTTON_OFF,11,100);
			
			window_draw(app,140,470,280,KEY_SENSOR_INIT,(1 << 18),5,100);
			__setColor(app,16777215);
			if(app.scr_hensu[3470+app.itemIdx] != -1) {
				drawString_sub(app,quest_map_str[app.scr_hensu[3470+app.itemIdx]],280,485,9);
				// If the slot's map resolves to a world point, marker 303 is drawn at 80% size and
				// centered there. The point is scaled by the same ratios as the backdrop.
				if((pl = map_land_chg(app,app.scr_hensu[3470+app.itemIdx],1)) != -1 && world_point_tbl[pl][0] != -1) {
					x += (int)(world_point_tbl[pl][0] * (458.0f / get_ptn_width(app, 444)));
					y += (int)((world_point_tbl[pl][1]+KEY_DIR_26) * (334.0f / get_ptn_height(app, 444)));
					draw_ptn_sub2(app,303,x + 4 - get_ptn_width(app, 303)*80/100/2,y + 4- get_ptn_height(app, 303)*80/100/2,80,80,0,100,100,0,0,0,0,0,0);
				}
			}
			
			window_draw(app,11,572,938,KEY_DIR_24,4,1,100);
			drawString_sub(app,"確認したいトラップを選択してください。",KEY_DIR_SC_UP,582,8);
			window_draw(app,10,10,184,KEY_DIR_MAX,8192,5,100);
			__setColor(app,16777215);
			drawString_sub(app,"トラップ",96,KEY_DIR_12,9);
			window_draw(app,468,10,481,KEY_DIR_MAX,(8 << 14),5,100);
			drawString_sub(app,"ダンジョンに仕掛けたトラップ一覧",494,KEY_DIR_12,8);
			// Six slot rows sit 70 px apart. The selected row is highlighted, and its area id 14+i
			// is passed only while no prompt or dialog is open.
			for(i=0;i<6;i++) {
				x = 550;
				y = 100 + i*70;
				
				__setColor(app,16777215);
				setShadowColor(app,0);
				int tes;
				tes = KEY_DIR_2;
				l = 0;
				if(app.itemIdx == i) {
					__setColor(app,16776960);
					tes |= (1 << 14);
					l = 4;
				}
				draw_win_cur_area(app,x,y,330,62,tes,l,100,(app.selOdr == 0 && app.dialogFlg == 0)?14 + i:0);
				
				draw_ptn(app,286,x + KEY_DIR_2,y + KEY_DIR_SC_UP);
				
				setFont(0, KEY_DIR_4);
				if(app.scr_hensu[3470+i] == -1) {
					drawString_sub(app,"現在地にトラップを設置する",x + 165,y + KEY_DIR_8,9);
				} else {
					drawString_sub(app,"トラップ"+get_str_large_num(app,i+1,2),x + KEY_DIR_MAX,y + 9,8);
					if(trap_stat_get(app,i) != 0) {
						if((app.scr_hensu[3538+i] & 32767) != 32767) {
							drawString_sub(app,"【捕獲中】",x + 200,y + 9,8);
						} else {
							drawString_sub(app,"【捕獲失敗】",x + 200,y + 9,8);
						}
					}
					
					setFont(0, KEY_DIR_2);
					drawString_sub(app,"残り時間",x + 82,y + KEY_DIR_20,8);
					// Remaining time is drawn right to left from trap_time_get parts 2, 1 and 0,
					// with colons between them.
					draw_kazu_str_sub(app,trap_time_get(app,i,2),2,x + 292,y + KEY_DIR_20,1,8,KEY_DIR_1);
					drawString_sub(app,"：",x + 292-KEY_DIR_18,y + KEY_DIR_20,8);
					draw_kazu_str_sub(app,trap_time_get(app,i,1),2,x + 292-KEY_DIR_SHARP,y + KEY_DIR_20,1,8,KEY_DIR_1);
					drawString_sub(app,"：",x + 292-80,y + KEY_DIR_20,8);
					draw_kazu_str_sub(app,trap_time_get(app,i,0),1,x + 292-96,y + KEY_DIR_20,1,8,KEY_DIR_1);
				}
			}
			setFont(0, KEY_DIR_10);
			//注文確認
			if(app.selOdr != 0) {
				// Dims the whole 960x640 screen with half-transparent black behind the prompt.
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
				window_draw(app,8,185,944,270,1,5,100);
				__setColor(app,16777215);
				setShadowColor(app,0);
				if(app.selOdr == 1) {
					drawString_sub(app,"トラップ"+get_str_large_num(app,app.itemIdx+1,2),480,211,9);
					drawString_sub(app,"設置アイテム",342,269,9);
					drawString_sub(app,"設置場所",342,297,9);
					// The prompt names the two items stored at 3488 and 3544, and shows the map
					// name from 3550 only when it is positive.
					s = string.Format("：{0}＋{1}",item_nam_tbl[app.scr_hensu[3488+app.itemIdx]],item_nam_tbl[app.scr_hensu[3544+app.itemIdx]]);
					drawString_sub(app,s,422,267,8);
					if(app.scr_hensu[3550+app.itemIdx] > 0) {
						drawString_sub(app,"：" + quest_map_str[app.scr_hensu[3550+app.itemIdx]],422,297,8);
					}
					
					for(i=0;i<3;i++) {
						__setColor(app,16777215);
						setShadowColor(app,0);
						int tes;
						tes = KEY_DIR_2;
						l = 0;
						// The highlight only shows while sys_save[KEY_DIR_17] is nonzero.
						if(app.selAsk == i && app.sys_save[KEY_DIR_17] != 0) {
							__setColor(app,16776960);
							tes |= (1 << 14);
							l = 4;
						}
						draw_win_cur_area(app,92 + i*270,371,228,68,tes,l,100,KEY_DIR_10 + i);
						drawString_sub(app,str[i],206 + i*270,393,9);
					}
				} else if(app.selOdr == 3 || app.selOdr == 4) {
					if(app.selOdr == 3) {
						drawString_sub(app,"トラップを破棄しますか？",480,211,9);
					} else {
						drawString_sub(app,"トラップを回収しに行きますか？",480,211,9);
					}
					drawString_sub(app,"設置アイテム",342,269,9);
					drawString_sub(app,"設置場所",342,297,9);
					s = string.Format("：{0}＋{1}",item_nam_tbl[app.scr_hensu[3488+app.itemIdx]],item_nam_tbl[app.scr_hensu[3544+app.itemIdx]]);
					drawString_sub(app,s,422,267,8);
					if(app.scr_hensu[3550+app.itemIdx] > 0) {
						drawString_sub(app,"：" + quest_map_str[app.scr_hensu[3550+app.itemIdx]],422,297,8);
					}
					
					for(i=0;i<2;i++) {
						__setColor(app,16777215);
						setShadowColor(app,0);
						int tes;
						tes = KEY_DIR_2;
						l = 0;
						if(app.selEqu == i && app.sys_save[KEY_DIR_17] != 0) {
							__setColor(app,16776960);
							tes |= (1 << 14);
							l = 4;
						}
						draw_win_cur_area(app,222 + i*270,371,228,68,tes,l,100,KEY_DIR_13 + i);
						drawString_sub(app,ask_str[i],336 + i*270,393,9);
					}
				} else if(app.selOdr == 2) {
					drawString_sub(app,"破棄しました。",480,297,9);
					// sysTim/4%5 bobs the pattern through offsets 0..4, changing once every 4
					// ticks.
					draw_ptn(app,204,902,355 + (app.sysTim/4%5));
					sys_key_req(KEY_DIR_15,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
				}
			}
		//トラップ設置
		} else {
			__setColor(app,16777215);
			window_draw(app,10,KEY_DIR_22,938,78,4,1,100);
			for(i=0;i<2;i++) {
				// Two description lines for the item under the cursor come from item_setumei_tbl
				// at item*2 and item*2+1.
				drawString_sub(app,item_setumei_tbl[app.have_item_list[app.menu_csr]*2+i],480,KEY_DIR_MENU + i*KEY_DIR_18,9);
			}
			window_draw(app,11,572,938,KEY_DIR_24,4,1,100);
			drawString_sub(app,"設置するトラップの装置とエサを選択してください。",11,582,8);
			for(i=0;i<2;i++) {
				window_draw(app,160 + i*444,KEY_ALL_WORK_IDX,196,KEY_DIR_MAX,(1 << 18),5,100);
				drawString_sub(app,str2[i],SYS_KEY_BUTTON_ON + i*444,136,9);
			}
			for(i=0;i<8;i++) {
				if(app.have_item_list[i] >= 0) {
					// Cell i sits in column i%2 and row i/2, so cell 5 is drawn at x 510, y 336.
					x = 66 + i%2*444;
					y = 196 + i/2*70;
					
					__setColor(app,16777215);
					setShadowColor(app,0);
					int tes;
					tes = KEY_DIR_2;
					l = 0;
					if(app.selOpt == 0 && app.menu_csr == i && app.sys_save[KEY_DIR_17] != 0) {
						__setColor(app,16776960);
						tes |= (1 << 14);
						l = 4;
					}
					draw_win_cur_area(app,x,y,382,KEY_SENSOR_INIT,tes,l,100,(app.selOdr == 0)?14 + i:0);
					l = get_item_icon(app.have_item_list[i]);
					if(l >= 0) {
						draw_ptn_sub2(app,l,x + KEY_DIR_4,y + 9,60,60,0,100,100,0,0,0,0,0,0);
					}
					
					drawString_sub(app,item_nam_tbl[app.have_item_list[i]],x + USER_KEY_BUTTON_MAX,y + 14,8);
					setFont(0, KEY_DIR_2);
					draw_kazu_str_sub(app,get_have_item_num(app,app.have_item_list[i],0,0),1,x + 314,y + KEY_DIR_4,1,8,KEY_DIR_1);
					// Marked cells get a filled square under pattern 179.
					if(app.shop_price_list[i] != 0) {
						__setColor(app,0x00ff0700);
						_fillRect(x + 334+6,y + KEY_DIR_SC_UP+6,KEY_DIR_2,KEY_DIR_2);
					}
					draw_ptn(app,179,x + 334,y + KEY_DIR_SC_UP);
					
					setFont(0, KEY_DIR_10);
				}
			}
			__setColor(app,16777215);
			int sel1;
			sel1 = KEY_DIR_2;
			l = 0;
			if(app.selOpt != 0 && app.sys_save[KEY_DIR_17] != 0) {
				__setColor(app,16776960);
				sel1 |= (1 << 14);
				l = 4;
			}
			draw_win_cur_area(app,324,488,310,70,sel1,l,100,(app.selOdr == 0)?KEY_DIR_10:0);
			drawString_sub(app,"設置する",479,SYS_KEY_BUTTON_OFF,9);
			
			//注文確認
			if(app.selOdr != 0) {
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
				window_draw(app,8,185,944,270,1,5,100);
				__setColor(app,16777215);
				setShadowColor(app,0);
				if(app.selOdr == 1) {
					drawString_sub(app,"トラップを現在地に設置しますか？",480,211,9);
					drawString_sub(app,"設置アイテム",342,269,9);
					// Finds the marked cell of each column the same way menu_trap_ctrl does before
					// placing.
					for(i=0;i<3;i++){
						if(app.shop_price_list[i*2] != 0){
							break;
						}
					}
					for(l=0;l<4;l++){
						if(app.shop_price_list[l*2+1] != 0){
							break;
						}
					}
					s = string.Format("：{0}＋{1}",item_nam_tbl[app.have_item_list[i*2]],item_nam_tbl[app.have_item_list[l*2+1]]);
					drawString_sub(app,s,422,267,8);
					drawString_sub(app,"待機時間",342,297,9);
					// The three fields come from the table value v as v*60%60, v%60 and v/60. For
					// example, 90 shows as 1:30:00.
					l = trap_time_tbl[app.have_item_list[i*2]-KEY_DIR_31] * 60 % 60;
					draw_kazu_str_sub(app,l,2,480+86,297,1,8,KEY_DIR_1);
					drawString_sub(app,"：",480+54,297,8);
					l = trap_time_tbl[app.have_item_list[i*2]-KEY_DIR_31] % 60;
					draw_kazu_str_sub(app,l,2,480+38,297,1,8,KEY_DIR_1);
					drawString_sub(app,"：",480+6,297,8);
					l = trap_time_tbl[app.have_item_list[i*2]-KEY_DIR_31] / 60;
					draw_kazu_str_sub(app,l,1,480-10,297,1,8,KEY_DIR_1);
					
					for(i=0;i<2;i++) {
						__setColor(app,16777215);
						setShadowColor(app,0);
						int item_setu;
						item_setu = KEY_DIR_2;
						l = 0;
						if(app.selAsk == i && app.sys_save[KEY_DIR_17] != 0) {
							__setColor(app,16776960);
							item_setu |= (1 << 14);
							l = 4;
						}
						draw_win_cur_area(app,222 + i*270,371,228,68,item_setu,l,100,KEY_DIR_10 + i);
						drawString_sub(app,str3[i],336 + i*270,393,9);
					}
				} else {
					drawString_sub(app,"罠を設置しました！",480,307,9);
					draw_ptn(app,204,902,355 + (app.sysTim/4%5));
					sys_key_req(14,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
				}
			}
		}
		//エフェクト描画処理
		efe_draw(app);
	}
	
	//------------------------------
	//■トラップ関連データ初期化
	//------------------------------
	//メインの処理とセーブデータの初期化用
	//------------------------------
	private void trap_data_init(GameLib app) {
		// Clears all six slots, and -1 at 3470+slot is the empty marker that the menu and
		// sys_trap_ctrl test.
		for(var e=0;e<6;e++) {
			app.scr_hensu[3470+e] = -1;
			app.scr_hensu[3476+e] = 0;
			app.scr_hensu[3482+e] = 0;
			app.scr_hensu[3488+e] = 0;
			app.scr_hensu[3544+e] = 0;
			app.scr_hensu[3530+e] = 0;
			app.scr_hensu[3494+e] = 0;
			app.scr_hensu[3500+e] = 0;
			app.scr_hensu[3506+e] = 0;
		}
	}
}
