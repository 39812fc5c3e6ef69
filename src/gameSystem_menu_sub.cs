using UnityEngine;
using System;

//------------------------------------------------------*
//	メニュー枠組み・選択カーソル・キー・描画入口		*
//------------------------------------------------------*
public partial class gameSystem {
	// Open menus as a stack of (ctrl, draw, ret); delegate_idx is the count.
	private Delegate[] menu_ctrl_func = new Delegate[16];
	private Delegate[] menu_draw_func = new Delegate[16];
	private Delegate[] menu_ret_func = new Delegate[16];
	// 装備の控え [キャラ][武器,防具,装飾品,頭] (chr_soubi_keep)
	private short[,] chr_soubi_keep_tbl = new short[8 , 4];
	// 長押しリピートの残りフレーム (key_proc)
	private int joy_cnt_wait;

	//------------------------------------------------------*
	//	メニュー管理初期化									*
	//------------------------------------------------------*
	void menu_init() {
		for(int i = 0 ; i < menu_ctrl_func.Length ; i++) {
			menu_ctrl_func[i] = null;
			menu_draw_func[i] = null;
			menu_ret_func[i] = null;
		}
		delegate_idx = 0;
	}

	//------------------------------------------------------*
	//	メニューワーク初期化（開いているメニューを全て閉じる）*
	//------------------------------------------------------*
	void menu_work_init() {
		kill_menu_all();
		gameLibWork.mnuFlg = 0;
		gameLibWork.menu_act_time = 0;
		gameLibWork.show_chr_sel = 0;
		gameLibWork.menu_btl_flg = 0;
	}

	//------------------------------------------------------*
	//	メニュー追加（一番上に積む）						*
	//------------------------------------------------------*
	void add_menu(Delegate ctrl , Delegate draw , Delegate ret) {
		menu_ctrl_func[delegate_idx] = ctrl;
		menu_draw_func[delegate_idx] = draw;
		menu_ret_func[delegate_idx] = ret;
		delegate_idx++;
	}

	//------------------------------------------------------*
	//	メニュー削除（一番上を外す）						*
	//------------------------------------------------------*
	void kill_menu() {
		if(delegate_idx > 0) {
			delegate_idx--;
			menu_ctrl_func[delegate_idx] = null;
			menu_draw_func[delegate_idx] = null;
			menu_ret_func[delegate_idx] = null;
		}
	}

	void kill_menu_all() {
		while(delegate_idx > 0) {
			kill_menu();
		}
	}

	//------------------------------------------------------*
	//	メニュー削除関数：全て削除してフィールドへ戻る		*
	//------------------------------------------------------*
	void kill_menu_ret_all(GameLib app) {
		kill_menu_all();
		// Same state as the end of the menu close in menu_ctrl.
		app.mnuFlg = 0;
		app.map_rewrite_flg = 1;
		app.cptDrw &= -33;
		app.scr_hensu[7] = 0;
		app.menu_act_time = 0;
		app.show_chr_sel = 0;
	}

	//------------------------------------------------------*
	//	一番上のメニューを実行（0:制御 1:描画 2:戻る）		*
	//------------------------------------------------------*
	void menu_exec(GameLib app , int mode) {
		int i = delegate_idx - 1;
		if(i < 0) {
			return;
		}
		if(mode == 0) {
			menu_ctrl_func[i](app);
		} else if(mode == 1) {
			menu_draw_func[i](app);
		} else {
			menu_ret_func[i](app);
		}
	}

	//------------------------------------------------------*
	//	メイン項目の使用可否（0 で使えない）				*
	//------------------------------------------------------*
	int main_menu_lock_chk(GameLib app , int idx) {
		// No entry is closed by story progress; the paid-shop entry is refused by the caller.
		return 1;
	}

	//------------------------------------------------------*
	//	メインメニュー描画（12 項目 6 列 2 段）				*
	//------------------------------------------------------*
	void menu_main_draw(GameLib app , int mode , int flg) {
		int a , x , y , b , key , p_num , l;
		// An open sub-menu (bit KEY_DIR_2) draws the whole screen itself.
		if((flg & KEY_DIR_2) != 0) {
			return;
		}
		party_stat_draw(app , (app.show_chr_sel != 0) ? app.show_chr : -1 , -1 , 0 , 0 , 0 , 1);
		for(a = 0 ; a < 12 ; a++) {
			x = 90 + (a % 6) * 160;
			y = 181 + (a / 6) * 150 + (a % 2) * KEY_DIR_16;
			// menu_ctrl staggers these timers on open and close; each icon slides into place as
			// its timer counts down here, one step a frame.
			if(app.menu_move_time[a] > 0) {
				y += app.menu_move_time[a] * KEY_DIR_16;
				app.menu_move_time[a]--;
			}
			b = 100;
			if(a == app.selMnu && app.sys_save[KEY_DIR_17] != 0) {
				b = icade_col_par_get();
			}
			if((a == 11 && shared_data.crack_flg != 0) || main_menu_lock_chk(app , a) == 0) {
				b = b * KEY_DIR_ANA_ALL / 100;
			}
			// Keys as menu_ctrl reads them: entries from 14 up, or from 20 up while a character is
			// being chosen (then 14 up are the party cards).
			key = 14 + a;
			if(app.show_chr_sel != 0) {
				key = (a < 10) ? 20 + a : 0;
			}
			if(app.menu_act_time != 0 || app.dialogFlg != 0) {
				key = 0;
			}
			draw_menu_icon_button(app , fld_menu_idx_tbl[a] , x , y , 100 , key , 100 , b , 0 , 0 , 0 , 0);
		}
		if(app.show_chr_sel != 0 && app.menu_act_time == 0) {
			int[] stat_pos_x_tbl = {396 , 318 , 238 , 160 , 80};
			p_num = player_num_get(app);
			l = stat_pos_x_tbl[p_num - 1];
			for(a = 0 ; a < 4 ; a++) {
				if(app.scr_hensu[269 + a] >= 0) {
					sys_key_req(14 + a , l + a * 158 , 538 , 158 , 92 , 1 , 2);
				}
			}
		}
	}

	//------------------------------------------------------*
	//	選択カーソル初期化									*
	//	vec 0:上下 1:左右 2:上下左右（xlen 列）  loop 1:端で回る*
	//------------------------------------------------------*
	void sel_ctrl_sub_init(GameLib app , int vec , int num , int max , int xlen , int loop) {
		app.selVec = vec;
		app.selNum = num;
		app.selMax = max;
		app.selXlen = xlen;
		app.selLoopMode = loop;
	}

	void sel_ctrl_init(GameLib app , int vec , int num , int max) {
		sel_ctrl_sub_init(app , vec , num , max , (vec == 0) ? 1 : max , 1);
	}

	//------------------------------------------------------*
	//	選択カーソル移動（joyCnt: 1 上 8 下 128 左 64 右）	*
	//------------------------------------------------------*
	int sel_ctrl(GameLib app) {
		int n = app.selNum;
		int max = app.selMax;
		int xl = app.selXlen;
		int col , row , rows;
		if(max <= 0) {
			return n;
		}
		if(xl <= 0) xl = 1;
		if(app.selVec == 0) {
			if((app.joyCnt & 1) != 0) n--;
			else if((app.joyCnt & 8) != 0) n++;
		} else if(app.selVec == 1) {
			if((app.joyCnt & 128) != 0) n--;
			else if((app.joyCnt & 64) != 0) n++;
		} else {
			col = n % xl;
			row = n / xl;
			rows = (max + xl - 1) / xl;
			if((app.joyCnt & 128) != 0) {
				col--;
				if(col < 0) col = (app.selLoopMode != 0) ? xl - 1 : 0;
			} else if((app.joyCnt & 64) != 0) {
				col++;
				if(col >= xl) col = (app.selLoopMode != 0) ? 0 : xl - 1;
			} else if((app.joyCnt & 1) != 0) {
				row--;
				if(row < 0) row = (app.selLoopMode != 0) ? rows - 1 : 0;
			} else if((app.joyCnt & 8) != 0) {
				row++;
				if(row >= rows) row = (app.selLoopMode != 0) ? 0 : rows - 1;
			}
			n = row * xl + col;
			if(n >= max) n = max - 1;
		}
		if(n < 0) {
			n = (app.selLoopMode != 0) ? max - 1 : 0;
		} else if(n >= max) {
			n = (app.selLoopMode != 0) ? 0 : max - 1;
		}
		if(n != app.selNum) {
			snd_req_sub(app , KEY_DIR_8 , 1);
			app.selNum = n;
		}
		return n;
	}

	//------------------------------------------------------*
	//	キーリピート作成（joyCnt）							*
	//	押した瞬間と、押し続けて 10 フレーム後から 5 フレーム毎*
	//------------------------------------------------------*
	void key_proc(GameLib app) {
		app.joyCnt = 0;
		if(app.joy == 0) {
			joy_cnt_wait = 0;
		} else if((app.joy & ~app.joy_mem) != 0) {
			app.joyCnt = app.joy;
			joy_cnt_wait = 10;
		} else if(--joy_cnt_wait <= 0) {
			app.joyCnt = app.joy;
			joy_cnt_wait = 5;
		}
		app.joy_mem = app.joy;
	}

	//------------------------------------------------------*
	//	画面描画（毎フレーム）								*
	//------------------------------------------------------*
	void paint(GameLib app) {
		// the back key's end dialog (game_end_flg 1, then 2 up) stands in for the frame while open
		if(app.game_end_flg == 1)
			app.game_end_flg = 2;
		if(app.game_end_flg >= 2)
			draw_end_dialog(app);
		else
			paint_sub(app);
	}

	//------------------------------------------------------*
	//	フィールド画面描画（マップ・キャラ・コクピット）	*
	//------------------------------------------------------*
	void paint_scr(GameLib app) {
		gctrl_v2_ctrl_draw(app);
		if(app.mnuFlg != 0)
			app.cptDrw |= app.mnuFlg;
		// shop 6 is the quest board (shop_mode 10); leaving it clears auto_quest_lock_flg
		if(app.scr_hensu[301] != 0 && app.shop_mode == 10) {
			menu_mission_ctrl(app);
			if(app.auto_quest_lock_flg == 0)
				app.scr_hensu[301] = 0;
		}
		else if(app.scr_hensu[301] != 0)
			select_shop_item(app , app.scr_hensu[301]);
		if(app.dlgDrwFlg != 0)
			app.cptDrw |= app.dlgDrwFlg;
		cock_disp(app);
	}

	//------------------------------------------------------*
	//	バストアップ描画									*
	//	face 0:通常 1:行動 2:ピンチ 3:勝利  col 1:暗く 2:点滅	*
	//------------------------------------------------------*
	void menu_bup_draw_sub(GameLib app , int x , int y , int chr_no , int mode , int face , int col , int flg , int str_hen) {
		int rgb = 100;
		if(chr_no < 0) {
			return;
		}
		if(col == 1) {
			rgb = 50;
		} else if(col == 2) {
			rgb = icade_col_par_get();
		}
		draw_ptn_sub2(app , menu_bup_start_tbl[chr_no + 1] + face , x , y , 100 , 100 , 0 , 100 , rgb , 0 , 0 , 0 , 0 , 0 , 0);
	}

	//------------------------------------------------------*
	//	メモ画面：ストーリー／クエスト内容表示				*
	//------------------------------------------------------*
	void menu_quest_draw(GameLib app) {
		int q , i , n , x;
		if(app.have_item_list_max <= 0) {
			return;
		}
		// Story pages hold 10 entries and quest pages 5, as menu_quest_ctrl counts them.
		n = (app.show_quest == 0) ? 10 : 5;
		page_window_draw(app , 480 , 94 , KEY_DIR_14 , KEY_DIR_22 , (app.have_item_list_max + n - 1) / n , app.itemIdxSta / n , app.menu_pos_add_x , 960);
		window_draw(app , 6 , 130 , 948 , 390 , 4 , 4 , 100);
		q = app.have_item_list[app.itemIdxSta];
		// Ids from 9000 are the generated quests, which have no fixed name entry.
		if(q < 0 || q >= 9000) {
			return;
		}
		x = 480 + app.menu_pos_add_x;
		__setColor(app , 0xffd800);
		setShadowColor(app , 0);
		drawString_sub(app , get_pname_chg(app , quest_name_tbl[q]) , x , 150 , 9);
		__setColor(app , 0xffffff);
		for(i = 0 ; i < quest_setumei_tbl[q].Length ; i++) {
			drawString_sub(app , get_quest_setumei_chg(app , quest_setumei_tbl[q][i]) , x , 200 + i * KEY_DIR_16 , 9);
		}
	}

	//------------------------------------------------------*
	//	スキル画面初期化									*
	//------------------------------------------------------*
	void menu_skill_init(GameLib app) {
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		use_skill_list_set(app , 0 , app.scr_hensu[269 + app.show_chr] , 0);
		sel_ctrl_init(app , 1 , app.selGrp , app.use_zoku_max);
		menu_flick_init(app);
		page_window_touch_init(app);
		add_menu(menu_skill_ctrl , menu_skill_draw , menu_skill_ret);
	}

	//------------------------------------------------------*
	//	装備品のスキル表示画面								*
	//------------------------------------------------------*
	void menu_stat_skill_init(GameLib app) {
		// menu_stat_skill_ret puts these back.
		app.itemIdxKeep = app.itemIdx;
		app.itemIdxStaKeep = app.itemIdxSta;
		app.bcombo_work_bk[0] = app.selEqu;
		app.sftKeyChg2 = 0;
		add_menu(menu_stat_skill_ctrl , menu_stat_skill_draw , menu_stat_skill_ret);
	}

	void menu_stat_skill_ctrl(GameLib app) {
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app , KEY_DIR_9 , 1);
			menu_stat_skill_ret(app);
		}
	}

	void menu_stat_skill_draw(GameLib app) {
		int item = app.have_item_list[app.itemIdx];
		window_draw(app , 6 , 8 , 948 , 74 , 4 , 1 , 100);
		__setColor(app , 0xffffff);
		setShadowColor(app , 0);
		if(item >= 0 && item < item_nam_tbl.Length) {
			drawString_sub(app , item_nam_tbl[item] , 480 , 30 , 9);
		}
		window_draw(app , 6 , 88 , 948 , 440 , 4 , 4 , 100);
		skill_data_draw(app , 20 , 100 , app.show_chr , item , 100);
	}

	//------------------------------------------------------*
	//	装備効果発動メッセージ								*
	//------------------------------------------------------*
	void item_kouka_msg_set(GameLib app , int item , int mode) {
		string s = string.Format("{0}の効果が発動！" , item_nam_tbl[item]);
		// mode 0 comes during an attack and goes to the second line; 1 starts a turn.
		if(mode == 0) {
			btl_msg_log_set2(app , s , KEY_DIR_16);
		} else {
			btl_msg_log_set(app , s , string.Empty , KEY_DIR_16);
		}
	}

	//------------------------------------------------------*
	//	装備の控えを取る（scr_hensu 514/522/530/3192 + キャラ）*
	//------------------------------------------------------*
	void chr_soubi_keep(GameLib app) {
		for(int i = 0 ; i < 8 ; i++) {
			chr_soubi_keep_tbl[i , 0] = app.scr_hensu[514 + i];
			chr_soubi_keep_tbl[i , 1] = app.scr_hensu[522 + i];
			chr_soubi_keep_tbl[i , 2] = app.scr_hensu[530 + i];
			chr_soubi_keep_tbl[i , 3] = app.scr_hensu[3192 + i];
		}
	}

	//------------------------------------------------------*
	//	錬成（\G 13）: menu_gousei_draw の画面を動かす		*
	//------------------------------------------------------*
	/// <summary>
	/// The crafting screen one frame, as menu_gousei_draw shows it. On the slots selOpt picks a
	/// material slot (0 .. genCnt - 1) or, once gousei_item_no holds a result, the craft button
	/// (3); a slot opens the creature list (selOptSta 1, selOdr 0, made by sozai_list_set), whose
	/// right key turns to the recipe list (selOdr 1: recipe_list_set, recipe_data_get), where a
	/// recipe fills the slots from the held creatures (recipe_mon_search). The button asks
	/// (selEqu 1), adds the item and shows it (selEqu 2); the next key uses the materials up
	/// (sozai_gousei_end). Soft key 1 steps back; on the slots it ends the mini game.
	/// </summary>
	void menu_gousei_ctrl(GameLib app) {
		int i;
		long trg = app.joyTrg , cnt = app.joyCnt;
		if(!actMessageGameWait) {
			actMessageGameWait = true;
			menu_gousei_init(app);
			return;
		}
		app.cptDrw |= 0x1000000;
		// 「戻る」ラベルで戻るキーが SOFT1 になる (select_shop_item と同じく毎フレーム置く)
		app.sftKeyChg = 3;
		if(app.selEqu == 2) {
			if((trg & (_KEY_DIR_SELECT | _KEY_DIR_SOFT1)) != 0) {
				snd_req_sub(app , KEY_DIR_9 , 1);
				sozai_gousei_end(app);
				app.selEqu = 0;
				app.selOpt = 0;
			}
		} else if(app.selEqu == 1) {
			if((cnt & DEF_KEY_MOVE) != 0) {
				snd_req_sub(app , KEY_DIR_8 , 1);
				app.selAsk ^= 1;
			} else if((trg & _KEY_DIR_SELECT) != 0) {
				snd_req_sub(app , KEY_DIR_9 , 1);
				app.selEqu = 0;
				// answer 0 is はい (menu_sel_ans_str_tbl[59])
				if(app.selAsk == 0) {
					app.item_chk_cnt = 1;
					item_chk(app , app.gousei_item_no , 1);
					app.selEqu = 2;
				}
			} else if((trg & _KEY_DIR_SOFT1) != 0) {
				app.selEqu = 0;
			}
		} else if(app.selOptSta != 0 && app.selOdr == 0) {
			if((trg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app , KEY_DIR_9 , 1);
				app.selOptSta = 0;
			} else if((cnt & DEF_KEY_RIGHT) != 0) {
				snd_req_sub(app , KEY_DIR_8 , 1);
				app.selOdr = 1;
				app.mnuMax = (short)recipe_list_set(app , app.shop_item_list);
				app.menu_csr = 0;
				app.menu_idx_start = 0;
				recipe_data_get(app);
			} else if((cnt & (DEF_KEY_UP | DEF_KEY_DOWN)) != 0) {
				i = app.itemIdx + ((cnt & DEF_KEY_UP) != 0 ? -1 : 1);
				if(i >= 0 && i < app.have_item_list_max) {
					snd_req_sub(app , KEY_DIR_8 , 1);
					app.itemIdx = i;
					app.itemIdxSta = Math.Min(app.itemIdxSta , i);
					app.itemIdxSta = Math.Max(app.itemIdxSta , i - 5);
				}
			} else if((trg & _KEY_DIR_SELECT) != 0 && app.have_item_list_max > 0) {
				i = app.have_item_list[app.itemIdx];
				// -13 empties the slot; below -1 is a heading
				if(i == -13 || i > -1) {
					snd_req_sub(app , KEY_DIR_9 , 1);
					app.gousei_sozai[app.selOpt] = (short)(i == -13 ? -1 : i);
					app.selOptSta = 0;
					menu_gousei_item_set(app);
				}
			}
		} else if(app.selOptSta != 0) {
			if((trg & _KEY_DIR_SOFT1) != 0 || (cnt & DEF_KEY_LEFT) != 0) {
				snd_req_sub(app , KEY_DIR_9 , 1);
				app.selOdr = 0;
			} else if((cnt & (DEF_KEY_UP | DEF_KEY_DOWN)) != 0) {
				i = app.menu_csr + ((cnt & DEF_KEY_UP) != 0 ? -1 : 1);
				if(i >= 0 && i < app.mnuMax) {
					snd_req_sub(app , KEY_DIR_8 , 1);
					app.menu_csr = i;
					app.menu_idx_start = Math.Min(app.menu_idx_start , i);
					app.menu_idx_start = Math.Max(app.menu_idx_start , i - 5);
					recipe_data_get(app);
				}
			} else if((trg & _KEY_DIR_SELECT) != 0 && app.shop_item_list[app.menu_csr] > -1) {
				short[] soz = { -1 , -1 , -1 };
				if(recipe_mon_search(app , app.shop_item_list[app.menu_csr] , soz , app.genCnt) != 0) {
					snd_req_sub(app , KEY_DIR_9 , 1);
					for(i = 0 ; i < 3 ; i++) {
						app.gousei_sozai[i] = soz[i];
					}
					app.selOptSta = 0;
					app.selOdr = 0;
					menu_gousei_item_set(app);
				}
			}
		} else if((trg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app , KEY_DIR_9 , 1);
			shared_data.key_spr_not_draw = 0;
			app.sftKeyChg = 0;
			app.scr_hensu[276] = 1;
			app.scr_hensu[277] = 0;
		} else if((cnt & (DEF_KEY_LEFT | DEF_KEY_RIGHT)) != 0 && app.selOpt < app.genCnt) {
			i = app.selOpt + ((cnt & DEF_KEY_LEFT) != 0 ? -1 : 1);
			if(i >= 0 && i < app.genCnt) {
				snd_req_sub(app , KEY_DIR_8 , 1);
				app.selOpt = i;
			}
		} else if((cnt & DEF_KEY_DOWN) != 0 && app.gousei_item_no >= 0) {
			snd_req_sub(app , KEY_DIR_8 , 1);
			app.selOpt = 3;
		} else if((cnt & DEF_KEY_UP) != 0 && app.selOpt == 3) {
			snd_req_sub(app , KEY_DIR_8 , 1);
			app.selOpt = 0;
		} else if((trg & _KEY_DIR_SELECT) != 0) {
			snd_req_sub(app , KEY_DIR_9 , 1);
			if(app.selOpt == 3) {
				app.selEqu = 1;
				app.selAsk = 0;
			} else {
				app.have_item_list_max = (short)sozai_list_set(app , app.have_item_list , app.selOpt , app.gousei_sozai , 0);
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.selSys = 0;
				app.selOdr = 0;
				app.selOptSta = 1;
			}
		}
	}

	/// <summary>
	/// The result of the chosen materials (gousei_item_no, -1 below two materials or without a
	/// recipe); the cursor leaves a vanished craft button.
	/// </summary>
	void menu_gousei_item_set(GameLib app) {
		int n = 0;
		for(int i = 0 ; i < 3 ; i++) {
			if(app.gousei_sozai[i] != -1) {
				n++;
			}
		}
		app.gousei_item_no = n < 2 ? -1 : gousei_item_make(app , app.gousei_sozai[0] , app.gousei_sozai[1] , app.gousei_sozai[2] , 0);
		if(app.gousei_item_no < 0 && app.selOpt == 3) {
			app.selOpt = 0;
		}
	}
}
