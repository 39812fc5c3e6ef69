public partial class gameSystem{

	//==============================================================================
	/**
	 * 総合描画制御
	 * @param flg フラグ情報
	 */
	private int cock_wrt(GameLib app,int flg){

		// ret collects one bit for each section this pass handled and is handed back to the
		// caller. Bits that called methods put into app.clrDrw during the pass are merged in just
		// before returning.
		int ret = 0;
		int fillColor, idx, work, work2, work3;
		int posX = 0;
		int posY = 0;

		// clrDrw is cleared here so that only bits set during this pass are merged into ret at the
		// end.
		app.clrDrw = 0;

		app.draw_name_flg = false;

		// Bit 1 draws nothing. It is only echoed back in ret.
		if((flg & 1) != 0){
			ret |= 1;
		}
		// Bit 2 draws the battle HUD, but only in three gamPha values and only while no result,
		// jump or end state is active. Every y coordinate subtracts command_ini_wait_time * 70.
		// With a wait of 2 the panel sits 140 pixels higher, and it reaches its resting place only
		// when that value is 0.
		if((flg & 2) != 0){
			if(app.gamPha == KEY_DIR_20 || app.gamPha == KEY_DIR_ALL || app.gamPha == KEY_DIR_MAX){
				if((!app.btl_result_flg) && (app.btl_jump != 1) && (!app.btl_end_flg)){

					if(app.btl_pha==9 || app.btl_pha==8){
						window_draw(app,0,144,960,496,KEY_DIR_18,11,100);
					}
					window_draw(app,(472 + screen_ofx),(0 - screen_ofy) - app.command_ini_wait_time * 70,488,108,0x800,8,100);
					// These are three thin bars at y = KEY_DIR_11, 2*KEY_DIR_11 and 3*KEY_DIR_11.
					// The scale factors stretch pattern 310 to 384 by 6 pixels whatever its native
					// size. A 64-pixel-wide pattern, for example, gets an x scale of 384/64 = 6.
					for(idx = 0; idx < 3; idx++){
						draw_ptn_sub2f(app,310,(570 + screen_ofx),((KEY_DIR_11 + idx * KEY_DIR_11) - screen_ofy) - app.command_ini_wait_time * 70,(384f / get_ptn_width(app,310)),(6f / get_ptn_height(app,310)),0,100,100,0,0,0,0,0,0);
					}
					window_draw(app,(570 + screen_ofx),(107 - screen_ofy) - app.command_ini_wait_time * 70,390,KEY_DIR_16,0x800,8,100);
					energy_gage_draw(app,(570 + screen_ofx),(110 - screen_ofy) - app.command_ini_wait_time * 70);
					ply_stat_one_draw_sub(app,(472 + screen_ofx),(- screen_ofy) - app.command_ini_wait_time * 70,1);
					emy_stat_draw(app,(0 - screen_ofx),(0 - screen_ofy) - app.command_ini_wait_time * 70);
					// This timer counts down once per frame, but only while the HUD is actually
					// drawn. It stops at zero.
					if(app.draw_stat_str_chg_tim != 0){
						app.draw_stat_str_chg_tim--;
					}
				}
			}
			// When the menu bit KEY_DIR_2 is also set, bit 8 is removed from flg so the message
			// window section further down is skipped. Bit 8 is still reported in ret.
			if((flg & KEY_DIR_2) != 0){
				flg &= ~8;
				ret |= 8;
			}
			ret |= 2;
		}
		// For the script message bit, scr_msg_code_set must run before the window test. Only the
		// low 7 bits of efe_draw_flg are compared here; bit 0x80 is tested separately near the
		// end. On a match, and unless mov_next_flg is set, bit 8 is dropped so no message window
		// is drawn.
		if((flg & SYS_KEY_BUTTON_MOVE_END) != 0){
			scr_msg_code_set(app);
			if((app.efe_draw_flg & 0x7f) == 2 || (app.efe_draw_flg & 0x7f) == 3 || (app.efe_draw_flg & 0x7f) == 1 || (app.efe_draw_flg & 0x7f) == 0xe || (app.efe_draw_flg & 0x7f) == KEY_DIR_SC_DN || (app.efe_draw_flg & 0x7f) == KEY_DIR_2 || (app.efe_draw_flg & 0x7f) == KEY_DIR_1){
				if(!app.mov_next_flg){
					flg &= ~8;
				}
			}
			ret |= SYS_KEY_BUTTON_MOVE_END;
		}
		// A nonzero scr_flg[KEY_DIR_MAX] turns on a full-screen tint. alpha_mode is set to that
		// value minus one for the fill. The tint is skipped whenever cptDrw has bit 0x1000.
		if(app.scr_flg[KEY_DIR_MAX] != 0){
			if((app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26)){
				if((app.cptDrw & 0x1000) == 0){
					shared_data.alpha_mode = (sbyte)(0 + (app.scr_flg[KEY_DIR_MAX] - 1));
					fillColor = sint_get(app,app.scr_hensu,0x106);
					// The RGB bytes come from script variable 0x106, and the alpha byte comes from
					// the percentage in scr_flg[USER_KEY_BUTTON_MAX]. For example, 50 percent
					// gives 50*255/100 = 127.
					fillRectRGB(0,0,960,640,((fillColor&0xff)&0xff)|(((fillColor>>8)&0xff)&0xff)<<8|(((fillColor>>KEY_DIR_2)&0xff)&0xff)<<KEY_DIR_2|(((app.scr_flg[USER_KEY_BUTTON_MAX] * 0xff) / 100)&0xff)<<KEY_DIR_10,0,1);

					// This is a frame countdown for a tint fade. While the wait is above 1, Work
					// grows by Add each frame and the percentage is Work/4096 (12 fractional
					// bits), so a Work of 204800 gives 50. On the last frame the percentage snaps
					// to Obj.
					if(app.data_FlgHalfDrawAlphaWait > 0){
						if(app.data_FlgHalfDrawAlphaWait == 1){
							//	最終用
							app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.data_FlgHalfDrawAlphaObj;
							// When the fade ends at 0 percent, the tint is switched off entirely
							// by clearing its enable flag.
							if(app.scr_flg[USER_KEY_BUTTON_MAX] == 0){
								app.scr_flg[KEY_DIR_MAX] = 0;
							}
						}else{
							//	ふにふにする
							app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
							app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)(app.data_FlgHalfDrawAlphaWork / 4096f);
						}
						app.data_FlgHalfDrawAlphaWait--;
					}

					// alpha_mode is reset before i3d_flush so that anything drawn after this uses
					// mode 0.
					shared_data.alpha_mode = 0;
					i3d_flush(app);
					// The mini map is drawn only inside the tint branch, and only when no menu,
					// lock, message wait or scr_hensu[0x12d] is active.
					if(app.mnuFlg == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.scr_hensu[0x12d] == 0){

						mini_map_draw(app);
					}
				}
			}
		}
		// A scr_flg[0x3b] value of 2 fills the screen opaque black and 4 fills it white. Either
		// fill covers everything drawn earlier in this pass.
		if(app.scr_flg[0x3b] == 2 || app.scr_flg[0x3b] == 4){
			if(app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26){
				if(app.mnuFlg == 0){
					if(app.scr_flg[0x3b] == 2){
						__setColor(app,0);
					}else{
						__setColor(app,0xFFFFFF);
					}
					_fillRect(0,0,960,640);
				}
			}
		}

		// 0x428 includes bit 8. Clearing these bits before kakin_menu_draw means the message
		// window and the other cleared sections do not run later in this pass.
		if((flg & 0x4000000) != 0){
			flg &= ~0x428;
			kakin_menu_draw(app,flg);
			ret |= 0x4000000;
		}
		// The main menu is skipped while kakin_shop_flg is set. Its bit is reported only when
		// KEY_DIR_2 is absent.
		if((flg & KEY_DIR_18) != 0 && app.kakin_shop_flg==0){
			menu_main_draw(app,0,flg);
			if((flg & KEY_DIR_2) == 0){
				ret |= KEY_DIR_18;
			}
		}
		// menu_exec runs after menu_main_draw, so whatever it draws lands on top of the main menu.
		if((flg & KEY_DIR_2) != 0){
			menu_exec(app,1);
			ret |= KEY_DIR_2;
		}

		// One section serves bits 0x80, 0x2000 and 0x10000000, and all three come back in ret
		// together. It lays out the party panels and then the chooser or notice that goes with
		// them.
		if((flg & 0x10002080) != 0){
			string msg;
			// 158 はキャラクター間の横の距離
			int[] statPosX=new int[]{396,318,238,160,80 };
			for(idx = 0; idx < app.player_max; idx++){

				posX = statPosX[player_num_get(app) - 1] + (idx * 158);
				posY = 538;
				work2 = 0;

				// work2 = 1 highlights a panel. It applies to the selected member, or to everyone
				// in item_use_mode 6 and 2, and only when sys_save[KEY_DIR_17] is set. Modes 6 and
				// 2 force the highlight on in the call below regardless.
				if((app.selUse == idx || app.item_use_mode == 6 || app.item_use_mode == 2) && app.sys_save[KEY_DIR_17] != 0){
					work2 = 1;
				}

				// 味方選択する
				if(app.item_use_mode == 6 || app.item_use_mode == 2){
					ply_stat_one_draw(app,posX,posY,idx,6,1);
				}else{
					ply_stat_one_draw(app,posX,posY,idx,6,work2);
				}
				window_draw(app,posX,posY,158,92,KEY_DIR_2,11,100);
				// Modes 5 and 6 add an extra frame around the panel of show_chr.
				if(app.item_use_mode == 5 || app.item_use_mode == 6){
					if(idx == app.show_chr){
						window_draw(app,posX,posY,158,92,SYS_KEY_BUTTON_ON,11,100);
					}
				}
			}

			// While use_item_wait_cnt is nonzero, a notice replaces the chooser. The cursor
			// pattern y adds sysTim/4%5, so it steps through 0..4, changing every 4 ticks. The
			// whole screen is registered as input area KEY_DIR_1. The font is restored to
			// KEY_DIR_10 afterwards.
			if(app.use_item_wait_cnt != 0){
				fillRectRGB(0,0,960,544,0x7F000000,0,1);
				window_draw(app,8,205,944,230,8,5,100);

				setFont(0,KEY_DIR_18);
				__setColor(app,0xFF452E);
				setShadowColor(app,0);
				if(app.item_use_mode == 1 || app.item_use_mode == 2){
					msg = string.Format("{0}を使い切りました｡",item_nam_tbl[app.use_item_num]);
					drawString_sub(app,msg,480,307,9);
				}else{
					drawString_sub(app,"ＥＮが足りなくなりました。",480,307,9);
				}
				draw_ptn(app,204,860,355 + app.sysTim / 4 % 5);
				sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
				setFont(0,KEY_DIR_10);
			}else{
				if(app.dialogFlg==0) {
					fillRectRGB(0,0,960,534,0x7F000000,0,1);
					if(app.item_use_mode == 6 || app.item_use_mode == 2){
						// When max_use_flg is 2, -1 is passed instead of selUse as the selected
						// row.
						idx = app.selUse;
						if(app.max_use_flg == 2){
							idx = -1;
						}
						if(app.item_use_mode == 2 && item_dat_tbl[app.use_item_num][2]==KEY_DIR_ASTER){
							sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_SC_UP],menu_sel_ans_str_tbl[KEY_DIR_SC_UP],2,idx,14,0);
						}else{
							sel_window_draw(app,8,205,menu_sel_str_tbl[11],menu_sel_ans_str_tbl[11],2,idx,14,0);
						}
					}else if((flg & 0x10000000) != 0){
						// This is the character response view. work3 picks the portrait variant
						// from the sign of selOpt: positive gives 3, negative gives 1 and zero
						// gives 0. The two text lines come from pre_response_tbl at selOptSta*2
						// and selOptSta*2+1.
						if(app.genFlg != 0){
							window_draw(app,8,205,944,230,8,5,100);
							work3 = 0;
							if(app.selOpt > 0){
								work3 = 3;
							}else if(app.selOpt < 0){
								work3 = 1;
							}
							menu_bup_draw_sub(app,14,211,app.genFlg,5,work3,0,0,-1);
							__setColor(app,0xFFFFFF);
							setShadowColor(app,0);
							drawString_sub(app,get_chr_name(app,app.genFlg),281,250,8);
							for(idx = 0; idx < 2; idx++){
								drawString_sub(app,get_pname_chg(app,pre_response_tbl[app.genFlg - 1][(app.selOptSta << 1) + idx]),281,284 + idx * KEY_DIR_20,8);
							}
							draw_ptn(app,212,282,356);
							draw_ptn(app,213,468,356);
							// The gauge shows the stored value plus genCnt, clamped to 0..100. For
							// example, 95 + 10 is drawn as 100.
							work3 = app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] + app.genCnt;
							if(work3 < 0){
								work3 = 0;
							}else if(work3 > 100){
								work3 = 100;
							}
							stat_gage_draw(app,work3,100L,326,363,4);
							draw_kazu_str_sub(app,work3,1,548,362,1,8,KEY_DIR_8);
							// The continue cursor and its input area appear only once genCnt
							// equals selOpt while selEqu holds 0x270f.
							if(app.selEqu == 0x270f && app.genCnt == app.selOpt){
								draw_ptn(app,204,860,355 + app.sysTim / 4 % 5);
								sys_key_req(KEY_DIR_1,-screen_ofx,0,screen_width,640,1,2);
							}
						}else{
							sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_24],menu_sel_ans_str_tbl[KEY_DIR_24],app.player_max,app.selUse,14,0);
						}
					}else{
						idx = app.selUse;
						if(app.max_use_flg == 2){
							idx = -1;
						}
						// If the item category in column 2 lies in KEY_DIR_SC_UP..KEY_DIR_5, a
						// two-choice window is shown. Otherwise there is one choice per party
						// member.
						if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_SC_UP && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_5){
							sel_window_draw(app,8,0xcd,menu_sel_str_tbl[KEY_DIR_SC_UP],menu_sel_ans_str_tbl[KEY_DIR_SC_UP],2,idx,14,0);
						}else{
							sel_window_draw(app,8,0xcd,menu_sel_str_tbl[10],menu_sel_ans_str_tbl[10],app.player_max,idx,14,0);
						}
					}
					// In modes 1 and 2 a pair of icons toggles between single and all use. The
					// current mode's icon gets the label, the frame and the optional
					// icade_col_par_get tint. The other icon is registered with sys_key_req under
					// its own id.
					if(app.max_use_flg != 0){
						if(app.item_use_mode == 1 || app.item_use_mode == 2){
							if(app.max_use_mode == 0){
								draw_ptn_sub(app,66,833,0xd9,100,100,0);
								sys_key_req(KEY_DIR_7,833,0xd9,get_ptn_width(app,66),get_ptn_height(app,66),1,2);
								__setColor(app,0xFFFFFF);
								setShadowColor(app,0);
								drawString_sub(app,"単品使用モード",733,0x125,8);
								idx = 100;
								if(app.max_use_flg == 2 && app.sys_save[KEY_DIR_17] != 0){
									idx = icade_col_par_get();
								}
								draw_ptn_sub2(app,65,733,0xd9,100,100,0,100,idx,0,0,0,0,0,0);
								window_draw(app,727,211,80,80,SYS_KEY_BUTTON_ON,11,100);
							}else{
								draw_ptn_sub(app,65,733,0xd9,100,100,0);
								sys_key_req(KEY_DIR_6,733,0xd9,get_ptn_width(app,65),get_ptn_height(app,65),1,2);
								__setColor(app,0xFFFFFF);
								setShadowColor(app,0);
								drawString_sub(app,"全品使用モード",733,0x125,8);
								idx = 100;
								if(app.max_use_flg == 2 && app.sys_save[KEY_DIR_17] != 0){
									idx = icade_col_par_get();
								}
								draw_ptn_sub2(app,66,833,0xd9,100,100,0,100,idx,0,0,0,0,0,0);
								window_draw(app,827,211,80,80,SYS_KEY_BUTTON_ON,11,100);
							}
						}
					}
				}
				// This info strip is at (299, 437). Items show an icon, a stock count and a name;
				// skills go through skill_data_draw.
				work = 299;
				work2 = 437;
				window_draw(app,work,work2,389,74,8,0,100);
				__setColor(app,0xFFFFFF);
				setShadowColor(app,0);
				if(app.item_use_mode == 1 || app.item_use_mode == 2){
					draw_ptn_sub2(app,get_item_icon(app.use_item_num),(work + KEY_DIR_7),(work2 + KEY_DIR_3),60,60,0,100,100,0,0,0,0,0,0);
					// Stock counts live in two ranges of scr_flg. Numbers below 465 map to 720 +
					// num. Higher numbers map to 600 + (num - 0x1d1), so item 470 reads
					// scr_flg[605].
					if(app.use_item_num < 465){
						idx = app.scr_flg[720 + app.use_item_num];
					}else{
						idx = app.scr_flg[600 + (app.use_item_num - 0x1d1)];
					}
					draw_kazu_str_sub(app,idx,1,(work + 358) - 8,work2 + KEY_DIR_11,1,8,KEY_DIR_3);
					drawString_sub(app,item_nam_tbl[app.use_item_num],work + 68,work2 + KEY_DIR_11,8);
				}else{
					skill_data_draw(app,work + 8,work2,app.show_chr,app.use_item_num,100);
				}
			}
			// The money box appears for bit 0x2000, or for bit 0x80 when the used item's category
			// lies in KEY_DIR_SC_UP..KEY_DIR_5.
			if((flg & 0x2000) != 0 || ((flg & 0x80) != 0 && (item_dat_tbl[app.use_item_num][2] >= KEY_DIR_SC_UP && item_dat_tbl[app.use_item_num][2] <= KEY_DIR_5))){
				posX = 733;
				posY = 0;
				window_draw(app,posX,posY,0xE3,60,1,2,100);
				__setColor(app,0xFFFFFF);
				setShadowColor(app,0);
				draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,0x134),1,posX + 0xb9,posY + KEY_DIR_2,1,8,KEY_DIR_5);
				draw_ptn(app,263,posX + KEY_DIR_8,posY + 14);
			}
			ret |= 0x10002080;
		}
		if((flg & 0x800) != 0){
			// Drawing the battle result also clears bit 0x4000 from flg.
			btl_draw_result(app);
			flg &= ~0x4000;
			ret |= 0x800;
		}
		if((flg & 4) != 0){
			btl_skill_item_menu(app);

			ret |= 4;
		}
		if((flg & 0x10000) != 0){
			// Name input and the gousei menu both clear 0x408, which suppresses the message window
			// section later in this pass.
			flg &= ~0x408;
			name_input_draw(app,0);
			ret |= 0x10000;
		}
		if((flg & 0x1000000) != 0){
			flg &= ~0x408;
			menu_gousei_draw(app);
			ret |= 0x1000000;
		}
		if((flg & 0x1000) != 0){
			// actionName is indexed by shop_mode, so entries 5 and 6 are empty strings.
			// selectLabel row 0 is used for mode 1 and row 1 for the other sell-type mode, 7.
			string[] actionName = new string[]{//文字列テーブル
				"購入","売却","強化","生成","交換","","","交換"
			};
			string[,] selectLabel = new string[,]{//文字列テーブル
				{ "全選択","売却" },
				{ "全選択","交換" }
			};
			int pageItems = 6;
			int count = 0;
			string text = "";
			int baseX, baseY, alpha, winAttr, maxCount;
			int buyLimit = 0;
			int haveNum, totalNum;
			int pageParam1 = KEY_DIR_14;
			int pageParam2 = KEY_DIR_22;
			// Mode 10 only draws the mission menu. None of the shop layout below runs, but bit
			// 0x1000 is still reported.
			if(app.shop_mode == 10)
			{
				menu_mission_draw(app);
			}
			else
			{
				// Sell modes with a nonzero shop_sell_type use different page window parameters.
				if(app.shop_mode == 1 || app.shop_mode == 7){
					if(app.shop_sell_type != 0){
						pageParam1 = KEY_DIR_7;
						pageParam2 = KEY_DIR_12;
					}
				}

				draw_menu_back(app);
				window_draw(app,6,0x66,948,74,4,1,100);
				__setColor(app,0xffffff);
				setShadowColor(app,0);
				// The currency shown follows the mode. Modes 0 and 1 show money from variable
				// 0x134, modes 4 and 7 show coins via sint_get2, and mode 8 shows kakin_hensu[0].
				if(app.shop_mode == 0 || app.shop_mode == 1){
					__setColor(app,0xffa600);
					drawString_sub(app,"所持金",582,0x241,8);
					__setColor(app,0xffffff);
					draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,0x134),1,786,0x241,1,8,KEY_DIR_1);
					__setColor(app,0xffa600);
					drawString_sub(app,"EN",0x327,0x241,8);
				}
				else if(app.shop_mode == 4 || app.shop_mode == 7){
					__setColor(app,0xffa600);
					drawString_sub(app,"所持コイン",552,0x241,8);
					__setColor(app,0xffffff);
					draw_kazu_str_sub(app,sint_get2(app,app.scr_hensu,0xff,0x4e1),1,786,0x241,1,8,KEY_DIR_1);
					__setColor(app,0xffa600);
					drawString_sub(app,"枚",809,0x241,8);
				}
				else if(app.shop_mode == 8){
					__setColor(app,0xffa600);
					window_draw(app,627,0x245,194,KEY_DIR_ALL,1,4,100);

					draw_ptn(app,264,655,0x251);
					__setColor(app,0xffffff);
					draw_kazu_str_sub(app,sint_get(app,app.kakin_hensu,0),1,770,597,1,8,KEY_DIR_5);
				}
				__setColor(app,0xffffff);
				setShadowColor(app,0);

				// Two buttons for sell modes with shop_sell_type 0 are drawn. The cursor frame
				// (0x4000) and yellow text go to the button at selGrp only when selOdr is set. The
				// frame is dropped again while a dialog is open.
				if(app.shop_mode == 1|| app.shop_mode == 7){
					if(app.shop_sell_type == 0){
						for(idx = 0; idx < 2; idx++){
							if(idx == 0){
								__setColor(app,0xffffff);
							}else{
								__setColor(app,0xFF452E);
							}
							winAttr = KEY_DIR_2;
							work = 0;
							alpha = 100;
							if(app.selOdr != 0 && idx == app.selGrp && app.sys_save[KEY_DIR_17] != 0){
								winAttr |= 0x4000;
								work = 4;
								__setColor(app,0xffff00);
								if(app.shop_sel_flg != 0){
									winAttr &= ~0x4000;
								}
							}
							// The second button is dimmed whenever shop_all_price is zero or less.
							if(idx == 1 && app.shop_all_price <= 0){
								alpha = KEY_DIR_ANA_ALL;
								__setColor(app,0x7f0000);
							}
							// count here is the input id given to draw_win_cur_area. It is
							// KEY_DIR_10 + idx only when no shop dialog or dialogFlg is open, and
							// 0 otherwise.
							count = 0;
							if(app.shop_sel_flg == 0 && app.dialogFlg == 0){
								count = KEY_DIR_10 + idx;
							}
							draw_win_cur_area(app,KEY_DIR_25 + idx * 0xe6,555,200,70,winAttr,work,alpha,count);
							if(app.shop_mode == 1){
								drawString_sub(app,selectLabel[0,idx],139 + idx * 0xe6,0x241,9);
							}else{
								drawString_sub(app,selectLabel[1,idx],139 + idx * 0xe6,0x241,9);
							}
						}
					}
				}
				// The page count is rounded up. 13 entries give (13+5)/6 = 3 pages, and 0 entries
				// give 0.
				count = (app.mnuMax + pageItems - 1) / pageItems;

				// During a flick jump (index >= 0) the page comes from the jump target and the x
				// offset is 0. Otherwise it comes from menu_idx_start, so a start of 12 gives page
				// 2.
				if(app.menu_flick_jump_idx >= 0){
					page_window_draw(app,480,184,pageParam1,pageParam2,count,app.menu_flick_jump_idx / pageItems,0,960);
				}else{
					page_window_draw(app,480,184,pageParam1,pageParam2,count,app.menu_idx_start / pageItems,app.menu_pos_add_x,960);
				}
				if(app.mnuMax > 0){
					drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height,0,0,0,0,0,0,0,0);
				}
				idx = 0;
				// The list gets 2 in this argument while a shop dialog is open, and 0 otherwise.
				if(app.shop_sel_flg != 0){
					idx = 2;
				}
				item_list_draw2(app,KEY_DIR_25,0xdd,430,0x66,451,0x6f,app.shop_item_list,app.menu_one_page_data,app.menu_idx_start,pageItems,app.mnuMax,2,app.menu_csr,idx,6,0,14);
				// Paging arrows appear only when there is more than one page and no dialog is
				// open. Their x wobbles by sysTim/4%4.
				if(app.mnuMax > pageItems && app.shop_sel_flg == 0){
					draw_ptn_sub2(app,244,10 - app.sysTim / 4 % 4,0x120,100,100,0,70,100,0,0,0,0,0,0);
					sys_key_req(KEY_DIR_SC_UP,10,0x122,KEY_DIR_ANA_ALL,60,1,2);
					draw_ptn_sub2(app,245,900 + app.sysTim / 4 % 4,0x120,100,100,0,70,100,0,0,0,0,0,0);
					sys_key_req(KEY_DIR_SC_DN,895,0x122,KEY_DIR_ANA_ALL,60,1,2);
				}
				// Text appears only while the list is not scrolling. In mode 8, if the owned count
				// already meets the limit in kakin_item_para column 4, a limit warning replaces
				// the description. The second warning line depends on the price table entry being
				// non-negative.
				if(app.mnuMax > 0 && app.menu_pos_spd_x == 0){
					if(app.shop_mode == 8 && get_have_item_num(app,app.shop_item_list[app.menu_csr],0,1) >= kakin_item_para[app.menu_csr,4])
					{
						__setColor(app,0xFF452E);
						if(app.shop_item_list[app.menu_csr] < 538){
							drawString_sub(app,"所持限界数を超えるため購入する事が出来ません。",0x1e0,110,9);
							if(item_price_tbl[app.shop_item_list[app.menu_csr]]>=0)
							{
								drawString_sub(app,"再度購入するには一定個数を売却または消費する必要があります。",480,140,9);
							}
						}
					}
					else
					{
						__setColor(app,0xFFFFFF);
						// Only item ids below 538 get the two description lines, which are read at
						// id*2 and id*2+1.
						if(app.shop_item_list[app.menu_csr] < 538 && app.menu_pos_spd_x == 0){
							for(work = 0; work < 2; work++){
								drawString_sub(app,get_quest_setumei_chg(app,item_setumei_tbl[(app.shop_item_list[app.menu_csr] << 1) + work]),0x1e0,114 + work * KEY_DIR_16,9);
							}
						}
					}
				}
				// Values of shop_sel_flg below KEY_DIR_7 are dialogs still in progress. Other
				// nonzero values show a completion notice.
				if(app.shop_sel_flg != 0){
					if(app.shop_sel_flg < KEY_DIR_7){

						if((app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type == 0){

							fillRectRGB(0,176,960,0x1d0,0x7F000000,0,1);
							window_draw(app,8,0xcd,940,0xe6,1,5,100);
							__setColor(app,0xFFFFFF);
							if(app.shop_mode == 7){
								drawString_sub(app,"本当に交換しますか？",480,0xe3,9);
								__setColor(app,0xffff00);
								drawString_sub(app,"合計枚数",480,0x101,9);
							}else{
								drawString_sub(app,"本当に売却しますか？",480,0xe3,9);
								__setColor(app,0xffff00);
								drawString_sub(app,"合計金額",480,0x101,9);
							}
							__setColor(app,0xffffff);
							draw_kazu_str_sub(app,app.shop_all_price,1,520,289,1,8,KEY_DIR_1);
							__setColor(app,0xffa600);
							if(app.shop_mode != 8 && app.shop_mode != 4){
								if(app.shop_mode == 7){
									drawString_sub(app,"枚",541,0x121,8);
								}else{
									drawString_sub(app,"EN",541,0x121,8);
								}
							}
							for(idx = 0; idx < 2; idx++){
								__setColor(app,0xffffff);
								winAttr = KEY_DIR_2;
								work = 0;
								if(idx == app.selAsk && app.sys_save[KEY_DIR_17] != 0){
									winAttr |= 0x4000;
									work = 4;
									__setColor(app,0xffff00);
								}
								// Button x is sel_btn_pos_tbl[1,0] + idx*[1,2] and its width is
								// [1,1]. The label is centred at x + width/2.
								draw_win_cur_area(app,sel_btn_pos_tbl[1,0] + idx * sel_btn_pos_tbl[1,2],335,(int)sel_btn_pos_tbl[1,1],70,winAttr,work,100,14 + idx);
								if(app.shop_mode == 1){
									drawString_sub(app,menu_sel_ans_str_tbl[KEY_DIR_5][idx],sel_btn_pos_tbl[1,0] + idx * sel_btn_pos_tbl[1,2] + sel_btn_pos_tbl[1,1] / 2,0x167,9);
								}else{
									drawString_sub(app,menu_sel_ans_str_tbl[KEY_DIR_6][idx],sel_btn_pos_tbl[1,0] + idx * sel_btn_pos_tbl[1,2] + sel_btn_pos_tbl[1,1] / 2,0x167,9);
								}
							}
						}
						else
						{
							if(app.shop_mode == 8)//@@課金
							{
								fillRectRGB(0,176,960,368,0x7F000000,0,1);
							}
							else
							{
								fillRectRGB(0,176,960,0x1d0,0x7F000000,0,1);
							}
							window_draw(app,10,176,940,350,1,5,100);
							__setColor(app,0xFFa700);
							setShadowColor(app,0);

							if(app.shop_mode == 8)//@@課金
							{
							}
							else if(app.shop_mode == 4 || app.shop_mode == 7)
							{
								drawString_sub(app,"所持コイン",0x281,0x1e4,8);
								drawString_sub(app,"枚",0x382,0x1e4,8,KEY_DIR_4);
								__setColor(app,0xffffff);
								draw_kazu_str_sub(app,sint_get2(app,app.scr_hensu,0xff,0x4e1),1,875,0x1e4,1,8,KEY_DIR_1);
							}else{
								drawString_sub(app,"所持金",682,0x1ee,9);
								drawString_sub(app,"EN",896,0x1ee,8);
								__setColor(app,0xffffff);
								draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,0x134),1,875,0x1ee,1,8,KEY_DIR_1);
							}
							__setColor(app,0xffff00);
							setShadowColor(app,0);
							if(app.shop_mode == 8)//@@課金
							{
								drawString_sub(app,"合計個数",0x30c,0x126,9);
							}
							else if(app.shop_mode == 4 || app.shop_mode == 7)
							{
								drawString_sub(app,"合計枚数",0x30c,0x126,9);
							}
							else
							{
								drawString_sub(app,"合計金額",0x30c,0x126,9);
							}

							// In mode 8 the total is centred on x = 780. The icon goes left of the
							// centre by half of (digits*KEY_DIR_2 + KEY_DIR_16), and the number
							// goes to its right. The icon is drawn only while drag button 2
							// reports 0.
							if(app.shop_mode==8)//@@課金
							{
								if(drag_button_stat_chk(2)==0)
								{
									draw_ptn(app,264,780 - ((kazu_keta_get(app,app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2) - 3,0x144);
								}
							}
							else if(app.shop_mode==4 || app.shop_mode == 7)
							{
								__setColor(app,0xffa600);
								drawString_sub(app,"枚",0x33B,0x146,8);
							}
							else
							{
								__setColor(app,0xffa600);
								drawString_sub(app,"EN",0x339,0x146,8);
							}
							__setColor(app,0xffffff);

							// The total is shown once the final confirm is reached (11 or more),
							// or while drag button 2 reports 0.
							if(app.shop_sel_flg >= 11 || drag_button_stat_chk(2) == 0){
								if(app.shop_mode == 8)//@@課金
								{
									draw_kazu_str_sub(app,app.shop_all_price,1,780 + (((kazu_keta_get(app,app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2 - KEY_DIR_2)) - 3,326,1,8,KEY_DIR_1);
								}
								else
								{
									draw_kazu_str_sub(app,app.shop_all_price,1,804,326,1,8,KEY_DIR_1);
								}
							}

							if(app.shop_sel_flg < KEY_DIR_7){
								// count is the step added per press, and maxCount is the ownership
								// cap. In mode 8 both come from kakin_item_para: column 3 is the
								// set size and column 4 the limit, so maxCount is count + limit -
								// 1.
								count = 1;
								maxCount = 99;
								if(app.shop_mode == 8)//@@課金
								{
									count = kakin_item_para[app.menu_csr,3];
									maxCount = count + kakin_item_para[app.menu_csr,4] - 1;
								}
								// work2 becomes 1 only if one more step still fits. In buy mode
								// the money must cover the total plus price*count. A non-weapon
								// must also stay at 99 or less: owning 97 with 2 queued and count
								// 1 makes 100, so work2 stays 0. Weapons, marked by bit 0 of
								// column 0, are checked against get_now_wep_have_max.
								work2 = 0;
								if(app.shop_mode == 0){
									if(sint_cmp(app,app.scr_hensu,0x134,app.shop_all_price + app.shop_price_list[app.menu_csr] * count) >= 0){
										if((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0) && ((get_have_item_num(app,app.shop_item_list[app.menu_csr],0,0) + (app.shop_buy_num_list[app.menu_csr] + count)) <= 99)) || 
											(((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0) && ((get_have_wep_num(app) + (app.shop_buy_num_list[app.menu_csr] + count)) <= get_now_wep_have_max(app)))){
												work2 = 1;
										}
									}
								}else if(app.shop_mode == 1 || app.shop_mode == 7){
									// Sell modes need the owned count minus the queued amount plus
									// count to stay at zero or above.
									if(get_have_item_num(app,app.shop_item_list[app.menu_csr],1,0) - (app.shop_buy_num_list[app.menu_csr] + count) >= 0){
										work2 = 1;
									}
								}else if(app.shop_mode == 4){
									if(sint_cmp2(app,app.scr_hensu,0xff,0x4e1,app.shop_all_price + app.shop_price_list[app.menu_csr] * count) >= 0){
										if(get_have_item_num(app,app.shop_item_list[app.menu_csr],0,0) + (app.shop_buy_num_list[app.menu_csr] + count) <= 99){
											work2 = 1;
										}
									}
								}else if(app.shop_mode==8 && (
									sint_get(app,app.kakin_hensu,0)>=app.shop_all_price+app.shop_price_list[app.menu_csr] &&
									(get_have_item_num(app,app.shop_item_list[app.menu_csr],0,1)+(app.shop_buy_num_list[app.menu_csr]+count))<=maxCount)){
										if((app.scr_hensu[90])!=0 || app.menu_csr<kakin_item_para.GetLength(0))
										{
											work2=1;
										}
								}
								// buyLimit is count when no further step fits. It goes back to 0
								// once the queued amount exceeds count. buyLimit 0 selects the
								// generic "how many" prompt below.
								if(work2 == 0){
									buyLimit = count;
								}
								if(app.shop_buy_num_list[app.menu_csr] > count){
									buyLimit = 0;
								}
								dram_area_set(2,321,235,271,185,400,362);
								// itemIdxSta is passed by ref, so this call can change
								// app.itemIdxSta.
								dram_roll_item_draw(app,2,321,235,ref app.itemIdxSta,1,4);

								__setColor(app,0xffffff);
								if(buyLimit == 0){
									if(app.shop_mode==8)
									{
										text = "いくつ購入しますか？";
									}
									else
									{
										text = string.Format("いくつ{0}しますか？",actionName[app.shop_mode]);
									}
								}else if(count == 1){
									if(app.shop_mode==8)
									{
										text = "１つ購入しますか？";
									}
									else
									{
										text = string.Format("１つ{0}しますか？",actionName[app.shop_mode]);
									}
								}else if(app.shop_mode==8)
								{
									text = string.Format("{0}個購入しますか？",get_str_large_num(app,count,1));
								}
								else{
									text = string.Format("１つ{0}しますか？",actionName[app.shop_mode]);
								}
								drawString_sub(app,text,480,0xbc,9);
								// This loop runs once, so only the cancel button is drawn and
								// registered, with input id 0x0e.
								for(idx = 0; idx < 1; idx++){
									winAttr = KEY_DIR_2;
									work = 0;
									__setColor(app,0xffffff);
									if(idx == app.selMnu && app.sys_save[KEY_DIR_17] != 0){
										winAttr |= 0x4000;
										work = 4;
										__setColor(app,0xffff00);
									}
									window_draw(app,73 + idx * 600,330,200,70,winAttr,work,100);
									sys_key_req(0x0e + idx,73 + idx * 600,330,200,70,1,2);
									text = "キャンセル";
									drawString_sub(app,text,173 + idx * 600,0x162,9);
								}
								__setColor(app,0xffffff);
								baseX = 265;
								baseY = 528;

								// The item detail box sits at the bottom (y 528) normally, but at
								// the top in mode 8.
								if(app.shop_mode == 8){//@@課金
									baseY = 0;
								}

								idx = app.shop_item_list[app.menu_csr];
								window_draw(app,baseX - 10,baseY,450,102,128,0,100);
								draw_ptn_sub2(app,get_item_icon(idx),baseX + KEY_DIR_5,baseY + KEY_DIR_17,60,60,0,100,100,0,0,0,0,0,0);

								if((app.shop_mode==8)&&(kakin_item_para[app.menu_csr,3]>1))
								{
									drawString_sub(app,app.menu_one_page_data[app.menu_csr],baseX + 60,baseY + 14,8);
								}
								else
								{
									drawString_sub(app,app.menu_one_page_data[app.menu_csr],baseX + 60,baseY + KEY_DIR_9,8);
								}

								// The low three bits of column 0 mark equipment. Bit 0 selects
								// weapons, which read wep_str_tbl at id-100; the rest read
								// amr_def_tbl at id-260. Both show two counts separated by a
								// slash.
								if((item_dat_tbl[idx][0] & 7)!=0){
									if((item_dat_tbl[idx][0] & 1)!=0){
										haveNum = get_have_wep_num(app,idx,0);
										totalNum = get_have_wep_num(app,idx,1);
										drawString_sub(app,"ＡＴＫ",baseX + 265,baseY + 0x3c,8,KEY_DIR_6);
										draw_kazu_str_sub(app,wep_str_tbl[idx-100],1,baseX + 365,baseY + 0x3c,1,8,KEY_DIR_1);
									}else{
										drawString_sub(app,"ＤＥＦ",baseX + 265,baseY + 0x3c,8,KEY_DIR_6);
										draw_kazu_str_sub(app,amr_def_tbl[idx-260],1,baseX + 365,baseY + 0x3c,1,8,KEY_DIR_1);
										haveNum = get_have_item_num(app,idx,0,0);
										totalNum = get_have_item_num(app,idx,1,0);
									}
									draw_kazu_str_sub(app,haveNum,1,baseX + 240,baseY + 0x3c,1,8,KEY_DIR_1);
									drawString_sub(app,"／",baseX + 240 - KEY_DIR_18 - 4,baseY + 0x3c,8);
									draw_kazu_str_sub(app,totalNum,1,baseX + 240 - KEY_DIR_SHARP - 8,baseY + 0x3c,1,8,KEY_DIR_1);
									drawString_sub(app,"所持数",baseX + 84,baseY + 0x3c,8);
								}
								else
								{
									draw_kazu_str_sub(app,get_have_item_num(app,idx,0,0),1,baseX + 240,baseY + 0x3c,1,8,KEY_DIR_1);

									// Non-equipment items show the second count only when bits
									// 0x108 are set. Otherwise, mode 8 sets of more than one unit
									// show the set size instead.
									if((item_dat_tbl[idx][0] & 0x108)!=0){
										drawString_sub(app,"／",baseX + 240 - KEY_DIR_18 - 4,baseY + 0x3c,8);
										draw_kazu_str_sub(app,get_have_item_num(app,idx,1,0),1,baseX + 240 - KEY_DIR_SHARP - 8,baseY + 0x3c,1,8,KEY_DIR_1);
									}
									else if((app.shop_mode==8)&&(kakin_item_para[app.menu_csr,3]>1))
									{
										drawString_sub(app,kakin_item_para[app.menu_csr,3]+"個セット",baseX + 84,baseY + KEY_DIR_23,8);
									}

									drawString_sub(app,"所持数",baseX + 84,baseY + 0x3c,8);
								}

								if(app.shop_mode==8)//@@課金
								{
									draw_kazu_str_sub(app,app.shop_price_list[app.menu_csr],1,baseX + 365 + KEY_DIR_2,baseY + KEY_DIR_13,1,8,KEY_DIR_1);
								}
								else
								{
									draw_kazu_str_sub(app,app.shop_price_list[app.menu_csr],1,baseX + 365,baseY + KEY_DIR_13,1,8,KEY_DIR_1);
								}
								if(app.shop_mode==8)//@@課金
								{
									__setColor(app,0xffa600);
									draw_ptn(app,264,baseX + 365 - KEY_DIR_MENU,baseY + KEY_DIR_9);
								}
								else if(app.shop_mode==4 || app.shop_mode == 7)
								{
									__setColor(app,0xffa600);
									drawString_sub(app,"枚",baseX + 365 + KEY_DIR_2 + 7,baseY + KEY_DIR_13,8);
								}
								else
								{
									__setColor(app,0xffa600);
									drawString_sub(app,"EN",baseX + 365 + KEY_DIR_2 + 5,baseY + KEY_DIR_13,8);
								}
							}
							// In the final confirm, modes 4 and 7 share the same question text.
							if(app.shop_sel_flg >= 11){
								if(app.shop_mode == 8)//@@課金
								{
									fillRectRGB(0,176,960,368,0x7F000000,0,1);
								}
								else
								{
									fillRectRGB(0,176,960,0x1d0,0x7F000000,0,1);
								}
								if(app.shop_mode == 1){
									sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_5],menu_sel_ans_str_tbl[KEY_DIR_5],2,app.selAsk,14,0);
								}else if(app.shop_mode == 7){
									sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_6],menu_sel_ans_str_tbl[KEY_DIR_6],2,app.selAsk,14,0);
								}else if(app.shop_mode == 4){
									sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_6],menu_sel_ans_str_tbl[KEY_DIR_6],2,app.selAsk,14,0);
								}else{
									sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_4],menu_sel_ans_str_tbl[KEY_DIR_4],2,app.selAsk,14,0);
								}
								__setColor(app,0xffff00);
								setShadowColor(app,0);
								if(app.shop_mode == 8){
									drawString_sub(app,"合計個数",480,259,9);
								}else if(app.shop_mode == 4 || app.shop_mode == 7){
									drawString_sub(app,"合計枚数",480,259,9);
								}else{
									drawString_sub(app,"合計金額",480,259,9);
								}
								__setColor(app,0xffffff);
								if(app.shop_mode == 8){
									draw_kazu_str_sub(app,app.shop_all_price,1,480 + (((kazu_keta_get(app,app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2 - KEY_DIR_2)) - 3,291,1,8,KEY_DIR_1);
								}else{
									draw_kazu_str_sub(app,app.shop_all_price,1,520,291,1,8,KEY_DIR_1);
								}
								__setColor(app,0xffa600);
								if(app.shop_mode == 8){
									draw_ptn(app,264,480 - ((kazu_keta_get(app,app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2) - 3,290);
								}else if(app.shop_mode == 4 || app.shop_mode == 7){
									drawString_sub(app,"枚",543,291,8,KEY_DIR_4);
								}else{
									drawString_sub(app,"EN",541,291,8);
								}
							}
						}
					}else{
						// The completion notice is picked from the exact shop_sel_flg value. The
						// whole screen is registered as input id 0x0e to close it.
						fillRectRGB(0,0,960,640,0x7F000000,0,1);
						window_draw(app,8,0xcd,944,0xe6,1,5,100);
						__setColor(app,0xffffff);
						if(app.shop_sel_flg == KEY_DIR_7 || app.shop_sel_flg == KEY_DIR_14){
							drawString_sub(app,"購入しました。",480,0x133,9);
						}else if(app.shop_sel_flg == KEY_DIR_10 || app.shop_sel_flg == KEY_DIR_13){
							drawString_sub(app,"交換しました。",480,0x133,9);
						}else if(app.shop_sel_flg == KEY_DIR_8){
							drawString_sub(app,"売却しました。",480,0x133,9);
						}
						draw_ptn(app,204,860,355 + app.sysTim / 4 % 5);
						sys_key_req(0x0e,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
					}
				}
				if(app.shop_sel_flg==0 || app.shop_mode!=8){
					// The status strip is left-shifted by 94 for each member beyond the first.
					// With 3 members it starts at 386 - 188 = 198.
					baseX = 386 - (player_num_get(app) - 1) * 94;
					ply_stat_one_draw_sub(app,baseX,7,7);
					// The comparison is shown only for item ids below 465 whose column 0 has any
					// of the bits 0x10F, and only while the list is still.
					if(app.mnuMax > 0 && app.shop_item_list[app.menu_csr] < 465 && app.menu_pos_spd_x == 0 && (item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 0x10F) != 0){
						for(idx = 0; idx < app.player_max; idx++){
							// work is picked from the id range, checked from the top down. Ids 358
							// and up give 3, 0x137 and up give 2, and 260 and up give 1. Lower ids
							// in sell modes with type 0 give 0x96 + have_item_list[menu_csr].
							work = 0;
							if(app.shop_item_list[app.menu_csr] >= 358)
							{
								work = 3;
							}
							else if(app.shop_item_list[app.menu_csr] >= 0x137)
							{
								work = 2;
							}
							else if(app.shop_item_list[app.menu_csr] >= 260)
							{
								work = 1;
							}
							else if(app.shop_mode == 1 || app.shop_mode == 7){
								if(app.shop_sell_type == 0){
									work = 0x96 + app.have_item_list[app.menu_csr];
								}
							}
							soubi_para_draw(app,app.scr_hensu[269 + idx],app.shop_item_list[app.menu_csr],(baseX + KEY_DIR_16) + (idx * 188),7,work);
						}
					}
				}
			}
			ret |= 0x1000;
		}
		if((flg & SYS_KEY_BUTTON_OFF) != 0){
			int alpha, bupX, bupY;
			// Slots are drawn from 2 down to 0, so slot 0 ends up on top. An image number of 11 or
			// more draws image 4 instead of a character.
			for(idx = 2; idx >= 0; idx--){
				if(app.bupNum[idx] != 0){
					bupX = app.bupPosX[idx];
					bupY = app.bupPosY[idx];
					if(app.bupImg[idx] >= 11){
						_drawImageNum(app,4,bupX,bupY);
					}else{
						// Slot 2 moves right with screen_ofx and slot 1 moves left.
						if(idx == 2){
							bupX += screen_ofx;
						}else if(idx == 1){
							bupX -= screen_ofx;
						}
						// Slot 1 is mirrored unless its character is 2. The flag is reset after
						// every draw so the mirroring does not carry over to the next slot.
						if(idx == 1 && app.bupChr[idx] != 2){
							shared_data.sprite_hanten_flg = 1;
						}
						if(app.bup_active_pos == idx){
							alpha = 100;
						}else{
							alpha = KEY_DIR_ANA_ALL;
						}
						msg_bup_draw(app,bupX,bupY,app.bupChr[idx],app.bupNum[idx],app.face_type[idx],app.mouth_type[idx],app.tere_type[idx],app.bupCnt[idx],alpha);
						shared_data.sprite_hanten_flg = 0;
					}
				}
			}
		}
		// The window appears if bit 8 survived the earlier clears, or if scr_msg_win_put_flg
		// forces it. The text box variant is not drawn while scr_msg_wait is 2.
		if((flg & 8) != 0 || app.scr_msg_win_put_flg != 0){
			if(!isHideMessageWindow(app)){
				if(app.scr_tbox_msg_flg != 0){
					if(app.scr_msg_wait != 2){
						window_draw(app,80,160,800,242,8,5,100);
					}
				}else{
					msg_window_draw(app,0 - screen_ofx,480 + screen_ofy,0);
				}
			}
			ret |= 8;
		}
		if((flg & SYS_KEY_BUTTON_MOVE_END) != 0){
			scr_msg_draw(app);
			// ORing in cptDrw can switch on sections that come later, such as the name draw just
			// below and the 0x8000 lines. This happens even when the caller did not set those
			// bits.
			flg |= app.cptDrw;
			ret |= SYS_KEY_BUTTON_MOVE_END;
		}
		if((flg & SYS_KEY_BUTTON_MOVE_END) != 0){
			scr_name_draw(app);
			ret |= SYS_KEY_BUTTON_MOVE_END;
		}
		if((flg & 0x8000) != 0){
			for(idx = 0; idx < 4; idx++){
				// The four lines are spaced one fontHeight apart, starting at y 186.
				_code_drawString(app,app.any_str[idx],0,0xffff,USER_KEY_BUTTON_MAX,186 + idx * app.fontHeight,0,0xffff);
			}
			// The cursor shows when efe_draw_flg is zero or has bit 0x80 set.
			if(app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0){
				draw_ptn(app,204,894 + screen_ofx,480 + screen_ofy + 104 + app.sysTim / 4 % 5);
			}
			ret |= 0x8000;
		}
		// mini_map_wait counts down once per call, whatever the flags, and stops at zero.
		if(app.mini_map_wait > 0)
		{
			app.mini_map_wait--;
		}

		// This merges the bits that callees raised in clrDrw during this pass. clrDrw is then
		// cleared again so they are not reported twice.
		ret |= app.clrDrw;
		app.clrDrw = 0;

		return ret;
	}
}
