public partial class gameSystem{
	///戦闘並び順のインデックスを返す(見つからない時は0)
	private int btl_narabi_idx_get(gameSystem.GameLib app, int chr) {
		// Scans the four battle slots scr_hensu[269..272] for character chr and returns the first
		// matching slot. A miss also returns 0, so a caller cannot tell a miss from a match in
		// slot 0.
		int i;
		int idx = 0;
		for(i=0;i<4;i++){
			if (app.scr_hensu[269+i]==chr) {
				idx = i;
				break;
			}
		}
		return idx;
	}
	///戦闘並び順のインデックスを返す(見つからない時は-1)
	private int btl_narabi_idx_get2(gameSystem.GameLib app, int chr) {
		int i;
		// Same four-slot scan as btl_narabi_idx_get, but a miss returns -1, so callers can test
		// for absence.
		int idx = -1;
		for(i=0;i<4;i++){
			if (app.scr_hensu[269+i]==chr) {
				idx = i;
				break;
			}
		}
		return idx;
	}
	///セミオート行動データを設定
	private void semi_auto_dat_set(gameSystem.GameLib app, int idx, int koudou, int dat) {
		// idx is a party slot and is turned into a character number through 269+idx, so the action
		// and its data are stored per character. For example, slot 1 holding character 3 writes to
		// 987 and 995. Both values are narrowed to short.
		app.scr_hensu[984+app.scr_hensu[269+idx]] = (short)koudou;
		app.scr_hensu[992+app.scr_hensu[269+idx]] = (short)dat;
	}
	///スキル選択位置を保存
	private void skl_pos_dat_set(gameSystem.GameLib app, int idx, int itemidx, int mode) {
		// Mode 0 stores to 784+chr and any other mode stores to 768+chr. These are the same cells
		// that skl_pos_dat_get reads back for modes 0 and 1.
		if (mode==0) {
			app.scr_hensu[784+app.scr_hensu[269+idx]] = (short)itemidx;
		} else {
			app.scr_hensu[768+app.scr_hensu[269+idx]] = (short)itemidx;
		}
	}
	///スキル選択位置を復元
	private void skl_pos_dat_get(gameSystem.GameLib app, int idx, int mode) {
		int pos;
		int item_no = 0;
		int chr = app.scr_hensu[269+idx];
		// selGrp is reset before the list is rebuilt, so sel_ctrl_init always starts on the first
		// group.
		app.selGrp = 0;
		if (mode==0) {
			item_no = app.scr_hensu[784+chr];
			// Mode 0 builds the list with type 4 and show mode 2, and mode 1 uses type 17 and show
			// mode 3. Any other mode leaves item_no at 0 and rebuilds no list.
			use_skill_list_set(app, 0, chr, 4);
			app.item_show_mode = 2;
		} else if (mode==1) {
			item_no = app.scr_hensu[768+chr];
			use_skill_list_set(app, 0, chr, 17);
			app.item_show_mode = 3;
		}
		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		// Finds where the saved skill number sits in the rebuilt list. A result of -1 means the
		// skill is no longer listed, and the cursor stays where sel_ctrl_init put it.
		pos = have_item_list_idx_get(app, item_no);
		if (pos!=-1) {
			app.itemIdx = pos;
			// The page start is derived from the restored itemIdx. The selBtl argument does not
			// change the result.
			app.itemIdxSta = bitem_idx_start_get(app, app.selBtl);
		}
	}
	///アクセサリで使えるスキルを再設定
	private void ace_skill_reset(gameSystem.GameLib app, int chr) {
		int i,j,s,item,num,grp;
		// Clears bits 1..87 of the character's 15-short bit block at 602+chr*15 first. A skill
		// granted by an accessory that has since been removed therefore does not survive the
		// rebuild.
		for(i=0;i<87;i++){
			sint_bit_set(app, app.scr_hensu, 602+chr*15, 15, i+1, 0);
		}
		// Walks the six accessory slots, soubi_idx_tbl[3..8]. Only items numbered 358 and up have
		// rows, and those rows are read at offset item-358.
		for(i=0;i<6;i++){
			item = app.scr_hensu[soubi_idx_tbl[3+i]+chr];
			if (item>=358) {
				// Each row holds triples of values: (source, value compared with skill_data_tbl
				// column 6, skill type).
				num = ace_use_skill_type_tbl[item-358].Length/3;
				for(j=0;j<num;j++){
					// Source 0 searches the skill group named by item_dat_tbl[item][1]. Source 1
					// searches the character's own group 5+chr. Any other source skips the triple.
					if (ace_use_skill_type_tbl[item-358][j*3]==0) {
						grp = item_dat_tbl[item][1];
					} else if (ace_use_skill_type_tbl[item-358][j*3]==1) {
						grp = 5+chr;
					} else {
						continue;
					}
					for(s=skl_start_tbl[grp];s<skl_start_tbl[grp]+skl_max_tbl[grp];s++){
						// A skill is granted only when both its type and its column 6 match. The
						// bit number is the skill number plus one, which matches the 1-based
						// clearing loop above.
						if (skill_type_tbl[s]==ace_use_skill_type_tbl[item-358][j*3+2]&&skill_data_tbl[s][6]==ace_use_skill_type_tbl[item-358][j*3+1]) {
							sint_bit_set(app, app.scr_hensu, 602+chr*15, 15, s+1, 1);
						}
					}
				}
			}
		}
	}
	private void ace_soubi_hensu_chk(gameSystem.GameLib app) {
	}
	///表示開始インデックスを返す
	private int bitem_idx_start_get(gameSystem.GameLib app, int mode) {
		int sta = 0;
		int page = 8;
		// Rounds itemIdx down to a multiple of the 8-item page. For example, itemIdx 19 gives 16,
		// and any index below 8 gives 0. The mode argument does not affect the result.
		if (app.itemIdx>=page) {
			sta = app.itemIdx/page*page;
		}
		return sta;
	}
	///HPが最大値を超えないように回復、切り捨て回復の時に使用する
	private int heel_hp_damage_get(gameSystem.GameLib app, int use_chr_mnd, int skl_no, int idx) {
		int hpup;
		int i;
		int rn_z = 0;
		int heel_hp_set_z;
		int heel_hp_set_m;
		// Column 7 is the base heal and column 11 is the cap. A cap of -1 means uncapped, and then
		// no clamping is done below.
		heel_hp_set_z = skill_data_tbl[skl_no][7];
		heel_hp_set_m = skill_data_tbl[skl_no][11];
		rn_z = 0;
		// The skill-power adjustment applies outside battle, or in battle only for slots below
		// btl_ply_max. Other slots use the raw table values.
		if (!app.battle_flg || idx<app.btl_ply_max) {
			int chr_no = app.scr_hensu[269+idx];
			heel_hp_set_z = bskill_pw_get(app, chr_no, skl_no, heel_hp_set_z, 0 );
			if (skill_data_tbl[skl_no][11]!=-1) {
				heel_hp_set_m = bskill_pw_get(app, chr_no, skl_no, heel_hp_set_m, 0 );
			}
		}
		// The heal is a percentage of use_chr_mnd with integer truncation. For example, base 50
		// with mnd 240 gives 120, and a cap of 100 then lowers it to 100.
		hpup = heel_hp_set_z*use_chr_mnd/100;
		if (skill_data_tbl[skl_no][11]!=-1) {
			// rn_z is always 0, so this clamp only stops negative results, and only when a cap
			// exists.
			if (hpup<rn_z) {//最低値調整
				hpup = rn_z;
			}
			if (hpup>heel_hp_set_m) {//最大値調整
				hpup = heel_hp_set_m;
			}
		}
		return (hpup);
	}
	///スキル説明文の&数値&を威力値に変換
	private string skl_setumei_chk(gameSystem.GameLib app, int chr, string str, int skl_no) {
		int i,j,num_len,num;
		string n_str = string.Empty;
		// j is first a flag that is 0 only before the first marker, and afterwards it holds the
		// start of the pending plain text. The first plain segment is therefore copied from index
		// 0.
		j = 0;
		num_len = str.Length;
		for(i=0;i<num_len;i++){
			if (str[i]=='&') {
				if (j!=0) {
					n_str += str.Substring(j,i-j);
				} else if (i!=0) {
					n_str = str.Substring(0,i);
				}
				j = 1;
				// Measures up to the closing '&'. If there is none, everything to the end is
				// parsed as the number. For example, "Heal &30& HP" parses "30", then sets i=8 and
				// j=9, and the tail " HP" is appended.
				for(;i+j<num_len&&str[i+j]!='&';j++) ;
				// chr -1 shows the raw table number. Otherwise the number is scaled through
				// bskill_pw_get for that character and skill.
				if (chr==-1) {
					num = int.Parse(str.Substring(i+1,j-1));
				} else {
					num = bskill_pw_get(app, chr, skl_no, int.Parse(str.Substring(i+1,j-1)), 0 );
				}
				n_str += get_str_large_num(app, num, 1);
				// Stops on the closing '&', which the loop then steps past, and makes j the start of
				// the next plain segment. From here on j is a start index, not a length.
				i = i+j;
				j = i+1;
			}
		}
		// An unclosed marker can leave j one past the end, and Min keeps Substring in range. With
		// no marker at all, j stays 0 and the whole string is appended.
		n_str += str.Substring(System.Math.Min(j,num_len));
		return n_str;
	}
	///スキル一覧表示
	private void chr_skill_draw(gameSystem.GameLib app, int m_mode) {
		int i,j,k = 0,l,chr,w,mode,t_num,soubi_num = 0,m,n,cur,x,y,r,up,uv,uaa,p_num;
		int ch_v = 0,ch_v2 = 0,item_pos,idx,kt,ng,y_ofs=0,szx,szy;
		int[] pce = new int[3];
		int tra_sel = 0,set_cur,clm = 8,items,ite_max=1,sel_c = 1,cmd=0;
		string csr,csr_str;
		int[] view_ptn = new int[]{70,71,72,73,74};
		int[] view_ptna = new int[]{KEY_DIR_MOVE,KEY_DIR_ANA_ALL,KEY_DIR_ANA_ALL2,KEY_DIR_ANA_ALL3,KEY_DIR_ANA_ALL4};
		int[] bbtn = new int[]{85,271};
		// show_chr is a party slot, and chr is the character number in it. view_ptna is indexed by
		// chr, so only characters 0..4 have an icon.
		chr = app.scr_hensu[269+app.show_chr];
		ch_v = app.show_chr;
		item_pos = app.itemIdxSta;
		mode = 0;
		// m_mode picks the layout. sel_c is the cursor style handed to item_list_draw2, clm is the
		// number of items per page, y_ofs shifts the list vertically, and tra_sel feeds set_cur
		// below.
		if (m_mode==0||m_mode==1) {
			//0:アイテムを使う|1:PS
			tra_sel = 1;
			if (m_mode==0) {
				sel_c = 2;
				// Menu flag bit 0x2000 clears tra_sel, which later forces set_cur to 2.
				if ((app.mnuFlg&0x2000)!=0) {
					tra_sel = 0;
				}
				y_ofs = -7;
			}
			//1:PA装備
			else if (m_mode==1) {
				soubi_num = 1;
				if (app.item_show_mode==6) {
					//アクションメモリー
					sel_c = 11;
					clm = 3;
				} else if (app.selBtl==2) {
					//魔人化
					sel_c = 2;
				}
				y_ofs = KEY_DIR_30;
			}
		}
		//4:装備
		else if (m_mode==4) {
			clm = 8;
			sel_c = 3;
			if (app.selSys==2) {
				sel_c = 11;
				clm = 6;
				mode = KEY_DIR_6;
			}
			y_ofs = -7;
			tra_sel = 1;
			if ((app.mnuFlg&0x2000)!=0) {
				tra_sel = 0;
			}
		//14:拾ったor選んだアイテム
		}
		else if (m_mode==14) {
			sel_c = 10;
			clm = 6;
			tra_sel = 1;
			mode = KEY_DIR_6;
		//15:材料回収
		}
		else if (m_mode==KEY_DIR_1) {
			sel_c = KEY_DIR_4;
			clm = 8;
			tra_sel = 1;
			mode = KEY_DIR_6;
		}
		//PA/メインスキルキー
		if (m_mode==1) {
			k = app.use_zoku_max;
			i = 0;
			while(i<k) {
				ng = 100;
				szx = 100;
				szy = 100;
				//キャラレイヤー
				x = 448-(k-1)*KEY_DIR_ASTER;
				y = 559;
				if (i==app.selGrp) {
					if (app.sys_save[KEY_DIR_17]!=0&&app.selSys==0) {
						ng = icade_col_par_get();
					}
					if (k>1) {
						window_draw(app, x+i*95-6, y-6, 80, 80, 256, 11, 100);
					}
				}
				// Group type 5 shows the character's own icon, and other types show pattern 59.
				// Each icon registers touch key 14+i, sized from its pattern at the szx/szy
				// percentage.
				if (app.use_zoku_tbl[i]==5) {
					draw_ptn_sub2 (app, view_ptna[chr], x+i*95, y, szx, szy, 0, 100, ng, 0, 0, 0, 0,0,0);
					sys_key_req(14+i, x+i*95, y, (get_ptn_width(app, view_ptna[chr])*szx/100), (get_ptn_height(app, view_ptna[chr])*szy/100), 1,2);
				} else {
					draw_ptn_sub2 (app, 59, x+i*95, y, szx, szy, 0, 100, ng, 0, 0, 0, 0,0,0);
					sys_key_req(14+i, x+i*95, y, (get_ptn_width(app, 59)*szx/100), (get_ptn_height(app, 59)*szy/100), 1,2);
				}
				i++;
			}
		//PS/装備
		} else {
			// The group row is skipped on equipment screens with selSys 2 or more, and on m_mode
			// 14.
			if (m_mode!=4||app.selSys<2) {//戦排以外
				if (m_mode!=14) {
					k = app.use_zoku_max;
					//スキル装備中の時
					if (app.skill_equ_flg==0) {
						i = 0;
						while(i<k) {
							ng = 100;
							szx = 100;
							szy = 100;
							//キャラレイヤー
							x = 446-(k-1)*KEY_DIR_SHARP;
							y = KEY_DIR_6;
							if (i==app.selGrp) {
								if (app.sys_save[KEY_DIR_17]!=0) {
									if ((m_mode!=4&&app.selSys==0)||(m_mode==4&&app.selPos==2)) {
										if (app.dialogFlg==0) {
											ng = icade_col_par_get();
										} else {
											ng = icade_col_par_get_sub(1, app.diaTim);
										}
									}
								}
								if (k>1) {
									window_draw(app, x+i*96-6, y-6, 80, 80, 256, 11, 100);
								}
							}
							if (app.use_zoku_tbl[i]==5) {
								draw_ptn_sub2 (app, view_ptna[chr], x+i*96, y, szx, szy, 0, 100, ng, 0, 0, 0, 0,0,0);
								// Touch keys are registered only when none of the mnuFlg bits in
								// mask 135274624 are set, no dialog is open, and the menu is not
								// sliding horizontally.
								if ((app.mnuFlg&135274624)==0&&app.dialogFlg==0&&app.menu_pos_spd_x==0) {
									sys_key_req(14+i, x+i*96, y, (get_ptn_width(app, view_ptna[chr])*szx/100), (get_ptn_height(app, view_ptna[chr])*szy/100), 1,2);
								}
							//戦排スキル装備時
							} else if (m_mode!=4||app.selSys==0) {
								draw_ptn_sub2 (app, 59, x+i*96, y, szx, szy, 0, 100, ng, 0, 0, 0, 0,0,0);
								if ((app.mnuFlg&135274624)==0&&app.dialogFlg==0&&app.menu_pos_spd_x==0) {
									sys_key_req(14+i, x+i*96, y, (get_ptn_width(app, 59)*szx/100), (get_ptn_height(app, 59)*szy/100), 1,2);
								}
							} else {
								draw_ptn_sub2 (app, view_ptn[app.use_zoku_tbl[i]], x+i*96, y, szx, szy, 0, 100, ng, 0, 0, 0, 0,0,0);
								if ((app.mnuFlg&135274624)==0&&app.dialogFlg==0&&app.menu_pos_spd_x==0) {
									sys_key_req(14+i, x+i*96, y, (get_ptn_width(app, view_ptn[app.use_zoku_tbl[i]])*szx/100), (get_ptn_height(app, view_ptn[app.use_zoku_tbl[i]])*szy/100), 1,2);
								}
							}
							i++;
						}
					/*スキル装備画面*/
					} else {
						// When skill_equ_flg is set, two fixed buttons from bbtn are drawn 104 px
						// apart instead of the group icons. Index 1 gets the highlight, and only
						// index 0 registers a key (33).
						k = 2;
						i = 0;
						while(i<k) {
							ng = 100;
							szx = 100;
							szy = 100;
							//キャラレイヤー
							x = 394;
							y = KEY_DIR_6;
							if (i==1) {
								if (app.sys_save[KEY_DIR_17]!=0&&app.selSys==0) {
									if (app.dialogFlg==0) {
										ng = icade_col_par_get();
									} else {
										ng = icade_col_par_get_sub(1, app.diaTim);
									}
								}
								window_draw(app, x+i*104-6, y-6, 80, 80, 256, 11, 100);
							}
							draw_ptn_sub2 (app, bbtn[i], x+i*104, y, szx, szy, 0, 100, ng, 0, 0, 0, 0,0,0);
							if ((app.mnuFlg&135274624)==0&&app.dialogFlg==0&&app.menu_pos_spd_x==0&&i==0) {
								sys_key_req(33, x+i*104, y, (get_ptn_width(app, 59)), (get_ptn_height(app, 59)), 1,2);
							}
							i++;
						}
					}
				}
			}
		}
		if (m_mode!=4||app.selSys<2) {//戦排以外
			if (m_mode!=14) {//アイテムもらう
				if (m_mode!=1||app.selBtl!=99) {///PA選択画面では表示しない
					if (app.menu_flick_jump_idx>=0) {
						// The page count is rounded up; for example, 17 items with clm 8 give 3
						// pages. During a flick jump the target index picks the page; otherwise
						// itemIdxSta picks it, with menu_pos_add_x as the scroll offset.
						page_window_draw(app, 480, 184+y_ofs+8, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max+clm-1)/clm, app.menu_flick_jump_idx/clm, 0, 960 );
					} else {
						page_window_draw(app, 480, 184+y_ofs+8, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max+clm-1)/clm, app.itemIdxSta/clm, app.menu_pos_add_x, 960 );
					}
				}
			}
		}
		if (m_mode==1) {
			window_draw(app, 11, 157, 938, 70, 4, 1, 100);
		} else {
			window_draw(app, 6, 102, 948, 74, 4, 1, 100);
		}
		/*ドラッグエリア設定*/
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0,0, 0,0, 0,0, 0,0);
		/*選択されているスキル名を表示*/
		if (app.have_item_list_max>0&&app.menu_pos_spd_x==0) {
			if ((m_mode!=4&&app.selSys==1)||(m_mode==4&&app.selPos==1&&(sel_c!=11&sel_c!=10||app.have_item_list[app.itemIdx]!=0))) {
				__setColor(app, 16777215);
				setShadowColor( app, 0 );
				// Negative list entries have no description and draw nothing.
				if (app.have_item_list[app.itemIdx]>=0) {
					for(i=0;i<2;i++){
						drawString_sub (app, skl_setumei_chk(app, chr, skill_setumei_tbl[app.have_item_list[app.itemIdx]*2+i], app.have_item_list[app.itemIdx]), 480, 121+y_ofs+i*32, 9 );
					}
				}
			}
		}
		// set_cur 2 means selection is turned off, 1 means focus is away from the list, and 0
		// means the list has focus.
		set_cur = 0;
		if (tra_sel==0) {
			set_cur = 2;
		} else if ((m_mode!=4&&m_mode!=14&&app.selSys!=1)||(m_mode==4&&app.selPos!=1)||(m_mode==14&&app.selOptSta!=0)) {
			set_cur = 1;
		}
		// The PA screen with selBtl 99 uses its own list positions.
		if (m_mode!=1||app.selBtl!=99) {
			//スキル
			if (sel_c!=11&&sel_c!=10) {
				//PA装備
				if (m_mode==1) {
					item_list_draw2(app,86,274,382,60,402,74,app.have_item_list, skill_name_tbl,app.itemIdxSta,clm,app.have_item_list_max,2,app.itemIdx,set_cur,sel_c,soubi_num,KEY_DIR_6);
				//装備/戦排/拾得
				} else {
					item_list_draw2(app,86,221,383,74,404,80,app.have_item_list, skill_name_tbl,app.itemIdxSta,clm,app.have_item_list_max,2,app.itemIdx,set_cur,sel_c,soubi_num,KEY_DIR_6);
				}
			//アクションメモリー/アイテム
			} else {
				//アクションメモリー/アイテム
				item_list_draw2(app,86,219,786,60,0,93,app.have_item_list,skill_name_tbl,app.itemIdxSta,clm,app.have_item_list_max,1,app.itemIdx,set_cur,sel_c,soubi_num,KEY_DIR_6);
			}
		} else {
			if (sel_c!=11) {
				item_list_draw2(app,86,221,383,74,404,80,app.have_item_list, skill_name_tbl,app.itemIdxSta,clm,app.have_item_list_max,2,app.itemIdx,set_cur,sel_c,soubi_num,KEY_DIR_6);
			} else {
				item_list_draw2(app,86,312,786,60,0,93,app.have_item_list,skill_name_tbl,app.itemIdxSta,clm,app.have_item_list_max,1,app.itemIdx,set_cur,sel_c,soubi_num,KEY_DIR_6);
			}
		}
		// Page arrows appear only when the list holds more than one page and the current mode has
		// focus on it. They wobble 0..3 px with sysTim/4%4 and register keys 12 and 13.
		if (app.have_item_list_max>clm) {
			if ((m_mode==14&&(app.selAsk!=0||app.selEqu!=0))
				||(m_mode==0&&app.selSys==1)
				||(m_mode==4&&app.selPos==1)
				||(m_mode==1&&app.selSys==1)
				||m_mode==KEY_DIR_1) {
				draw_ptn_sub2(app, 244, 10-app.sysTim/4%4, 288+y_ofs, 100,100, 0, 70, 100, 0, 0,0,0,0,0);
				sys_key_req(12, 10, 290+y_ofs,	50,60,1,2);
				draw_ptn_sub2(app, 245, 900+app.sysTim/4%4, 288+y_ofs, 100,100, 0, 70, 100, 0, 0,0,0,0,0);
				sys_key_req(13, 895, 290+y_ofs,	50,60,1,2);
			}
		}
		//PS:装備/PS:マップスキル
		if ((app.mnuFlg&0x100000)!=0) {
			// When menu flag 0x100000 is set, the world map, and effects if enabled, are drawn on
			// top of the list.
			world_map_show(app);
			if(app.efe_draw_flg != 0)efe_draw(app);
		}
	}
	///スキルアイコンパターンを返す
	private int get_skill_icon(int skill_no) {
		int i, n;
		n = -1;
		// Each row is (pattern, start, end) with end exclusive. The first row whose range holds
		// skill_no wins, and -1 means no icon.
		for (i=0;i<skill_icon_idx_tbl.GetLength(0);i++) {
			if (skill_no>=skill_icon_idx_tbl[i,1]&&skill_no<skill_icon_idx_tbl[i,2]) {
				n = skill_icon_idx_tbl[i,0];
				break;
			}
		}
		return n;
	}
	///現在戦闘参加者数を返す
	private int player_num_get(gameSystem.GameLib app) {
		int i, num;
		num = 0;
		// Counts all six slots 269..274. A negative value marks an empty slot, while the slot
		// lookups above scan only four.
		for(i=0;i<6;i++){
			if (app.scr_hensu[269+i]>=0) {
				num++;
			}
		}
		return num;
	}
	///アイテム説明表示
	private void soubi_para_draw(gameSystem.GameLib app, int chr, int i_idx, int x, int y, int mode) {
		int i,j,up,uv,n,uaa;
		int num = 0;
		int ud_num = -1;
		int temp_atk,atk,def,spd,ink,kt,sx,sy,num_len=4,vk,uab,z,uc,tem_item,ekt,ekt2 = 0,den;
		int[] wpn_list = new int[]{2,3,4,5,6};
		// chr must be 0..4 for this lookup.
		z = wpn_list[chr];
		__setColor(app, 0xffffff);
		setShadowColor( app, 0 );
		ekt = i_idx;
		// A mode of 150 or more carries a replacement slot number and is treated as mode 0. For
		// example, 152 gives ud_num 2.
		if (mode>=150) {
			//アクセサリ差し替え
			ud_num = mode-150;
			mode = 0;
		}
		/*装備中のアイテムの時は省く*/
		if ((i_idx==app.scr_hensu[soubi_idx_tbl[mode]+chr]&&mode!=0&&mode!=2)
			||(mode==2&&(i_idx==app.scr_hensu[soubi_idx_tbl[mode   ]+chr]||i_idx==app.scr_hensu[soubi_idx_tbl[mode +1]+chr]||i_idx==app.scr_hensu[soubi_idx_tbl[mode +2]+chr]))) {
			drawString_sub (app, "装備中", x+100, y+KEY_DIR_18, 9 );
		/*扱いエラー*/
		} else if ((item_dat_tbl[i_idx][3]&(1<<chr))==0) {
			draw_ptn( app, 90, x+70, y+KEY_DIR_SC_UP );
		} else {
			setFont(0, KEY_DIR_4);
			tem_item = ekt;
			ink = atk = spd = def = temp_atk = tem_item;
			/*武器*/
			atk = get_equ_wep_atk(app, chr, 0);
			def = app.scr_hensu[490+chr]+app.scr_hensu[570+chr]+app.scr_hensu[944+chr]+app.scr_hensu[976+chr];
			if (app.scr_hensu[522+chr]>=260) {
				def += amr_def_tbl[app.scr_hensu[522+chr]-260];
			}
			if (app.scr_hensu[3192+chr]>=311) {
				def += amr_def_tbl[app.scr_hensu[3192+chr]-260];
			}
			spd = app.scr_hensu[506+chr]+app.scr_hensu[578+chr]+app.scr_hensu[952+chr];
			ink = app.scr_hensu[498+chr]+app.scr_hensu[586+chr]+app.scr_hensu[960+chr];
			// den keeps the item now in the slot so it can be re-equipped after the preview.
			den = app.scr_hensu[soubi_idx_tbl[mode]+chr];
			if (mode==0) {
				ekt2 = app.scr_hensu[1694+chr];
				if (i_idx!=9999 && ud_num!=-1) {
					//および腕輪の時は再セット
					i_idx = (short)(app.scr_hensu[1700+ud_num]&0xff);
					i_idx = ((short)((app.scr_hensu[1700+ud_num]>>8)&0xff)&0xff)<<16|((i_idx&0xff)+100);
				}
			}
			// Trial-equips the candidate so the stat sums below reflect it. Every row compares the
			// new sum with the baseline.
			item_soubi_sub(app, mode, i_idx, chr, -1, 1, 1, false);
			j = 0;
			temp_atk = get_equ_wep_atk(app, chr, 0);
			// The weapon slot (base 514) always shows its row, even when the difference is zero.
			if (temp_atk-atk!=0||soubi_idx_tbl[mode]==514) {
				num_len = 3;
				if ((temp_atk-atk)/1000!=0) {
					num_len = 4;
				}
				vk = temp_atk-atk;
				if (vk<0) {
					vk *= -1;
				}
				// The sign is drawn left of the number, shifted 12 px per unit of uab. A drop is
				// drawn in 0xff432e with "－", and a gain or zero in 0xffff with "＋".
				uab = get_num_keta(app, vk);
				if (temp_atk<atk) {
					__setColor(app, 0xff432e);
					drawString_sub(app, "－", x+142-uab*12, y+6, 8);
				} else {
					__setColor(app, 0xffff);
					drawString_sub(app, "＋", x+142-uab*12, y+6, 8);
				}
				draw_kazu_str_sub(app, vk, 1, x+142, y+6, 1, 8, 12);
				// tem_item keeps the original i_idx. Items 358 and up are labelled STR and VIT
				// instead of ATK and DEF, and j moves each shown row 22 px down.
				if (tem_item<358) {
					drawString_sub(app, "ＡＴＫ", x+48, y+6, 8, 14);
				} else {
					drawString_sub(app, "ＳＴＲ", x+48, y+6, 8, 14);
				}
				j++;
			}
			/*防具*/
			temp_atk = app.scr_hensu[490+chr]+app.scr_hensu[570+chr]+app.scr_hensu[944+chr]+app.scr_hensu[976+chr];
			if (app.scr_hensu[3192+chr]>=311) {
				temp_atk += amr_def_tbl[app.scr_hensu[3192+chr]-260];
			}
			if (app.scr_hensu[522+chr]>=260) {
				temp_atk += amr_def_tbl[app.scr_hensu[522+chr]-260];
			}
			// The armor slots (522 and 3192) always show a defence row.
			if (temp_atk-def!=0||soubi_idx_tbl[mode]==522||soubi_idx_tbl[mode]==3192) {
				num_len = 3;
				if ((temp_atk-def)/1000!=0) {
					num_len = 4;
				}
				vk = temp_atk-def;
				if (vk<0) {
					vk *= -1;
				}
				uab = get_num_keta(app, vk);
				if (temp_atk<def) {
					__setColor(app, 0xff432e);
					drawString_sub(app, "－", x+142-uab*12, y+6+j*22, 8);
				} else {
					__setColor(app, 0xffff);
					drawString_sub(app, "＋", x+142-uab*12, y+6+j*22, 8);
				}
				draw_kazu_str_sub(app, vk, 1, x+142, y+6+j*22, 1, 8, 12);
				if (tem_item<358) {
					drawString_sub(app, "ＤＥＦ", x+48, y+6+j*22, 8, 14);
				} else {
					drawString_sub(app, "ＶＩＴ", x+48, y+6+j*22, 8, 14);
				}
				j++;
			}
			/*敏捷*/
			temp_atk = app.scr_hensu[506+chr]+app.scr_hensu[578+chr]+app.scr_hensu[952+chr];
			if (temp_atk-spd!=0) {
				num_len = 3;
				if ((temp_atk-spd)/1000!=0) {
					num_len = 4;
				}
				vk = temp_atk-spd;
				if (vk<0) {
					vk *= -1;
				}
				uab = get_num_keta(app, vk);
				if (temp_atk<spd) {
					__setColor(app, 0xff432e);
					drawString_sub(app, "－", x+142-uab*12, y+6+j*22, 8);
				} else {
					__setColor(app, 0xffff);
					drawString_sub(app, "＋", x+142-uab*12, y+6+j*22, 8);
				}
				draw_kazu_str_sub(app, vk, 1, x+142, y+6+j*22, 1, 8, 12);
				drawString_sub(app, "ＳＰＤ", x+48, y+6+j*22, 8, 14);
				j++;
			}
			/*知力*/
			temp_atk = app.scr_hensu[498+chr]+app.scr_hensu[586+chr]+app.scr_hensu[960+chr];
			if (temp_atk-ink!=0) {
				num_len = 3;
				if ((temp_atk-ink)/1000!=0) {
					num_len = 4;
				}
				vk = temp_atk-ink;
				if (vk<0) {
					vk *= -1;
				}
				uab = get_num_keta(app, vk);
				if (temp_atk<ink) {
					__setColor(app, 0xff432e);
					drawString_sub(app, "－", x+142-uab*12, y+6+j*22, 8);
				} else {
					__setColor(app, 0xffff);
					drawString_sub(app, "＋", x+142-uab*12, y+6+j*22, 8);
				}
				draw_kazu_str_sub(app, vk, 1, x+142, y+6+j*22, 1, 8, 12);
				drawString_sub(app, "ＩＮＴ", x+48, y+6+j*22, 8, 14);
			}
			setFont(0, KEY_DIR_10);
			//付け替え
			if (den>=0) {
				if (mode==0&&ekt2>0) {
					den = (ekt2&0xff)<<16|(den&0xffff);
				}
				item_soubi_sub(app, mode, den, chr, -1, 1, 1, false);
			} else {
				item_soubi_sub(app, mode, 9999, chr, -1, 1, 1, false);
			}
		}
	}
	///全部さいきょ～
	private void saikyou_soubi_set(gameSystem.GameLib app, int chr, int mode) {
		int atk,up,i,j,k,temp_atk;
		// Mode 0 optimises slots 0..2. Any other mode excludes accessories and stops at slot 1.
		int equ_num = 3;
		/*アクセサリ含まない*/
		if (mode!=0) {
			equ_num--;
		}
		for(i=0;i<equ_num;i++){
			// Rebuilds have_item_list for slot i before it is searched.
			soubi_list_set_sub(app, chr, i);
			//アイテム存在
			if (app.have_item_list_max>0) {
				// The weapon baseline is the real equipped attack, while other slots compare
				// get_soubi_dat values.
				if (i==0) {
					//武器
					atk = get_equ_wep_atk(app, chr, 0);
				} else {
					atk = get_soubi_dat(app, app.scr_hensu[soubi_idx_tbl[i] + chr]);
				}
				int atk_t=0,j_t=0,k_t=0,flag=0;
				j_t = -1;
				k_t = -1;
				k = -1;
				// Saves the current weapon (514+chr) and its 1694+chr value so the slot can be
				// restored after the trial equips.
				if (i==0) {
					k_t = app.scr_hensu[514+chr];
					j_t = app.scr_hensu[1694+chr];
				}
				//アイテム被る防止
				for(j=0;j<app.have_item_list_max;j++){
					if (app.have_item_list[j]!=9999) {
						//武器にマジックアームがついてる時
						if (i==0) {
							// Each weapon candidate is equipped for measurement, and flag marks
							// that the slot must be restored. The comparison is strict, so a tie
							// keeps the current gear, and among equal candidates the first one
							// found wins.
							temp_atk = (short)(app.scr_hensu[1700+app.have_item_list[j]]&0xff);
							temp_atk = ((short)((app.scr_hensu[1700+app.have_item_list[j]]>>8)&0xff)&0xff)<<16|((temp_atk&0xff)+100);
							//マジックアーム発動時仮に外しておく。
							item_soubi_sub(app, 0, temp_atk, chr, -1, 1, 1, false);
							temp_atk = get_equ_wep_atk(app, chr, 0);
							flag = 1;
						}else{
							temp_atk = get_soubi_dat(app, app.have_item_list[j]);
						}
						if (temp_atk>atk) {
							k = j;
							atk = temp_atk;
						}
					}
				}
				if (i==0&&flag==1) {
					//元に戻しておく
					if (k_t>=0) {
						item_soubi_sub(app, 0, (j_t&0xff)<<16|(k_t&0xffff), chr, -1, 1, 1, false);
					} else {
						item_soubi_sub(app, 0, 9999, chr, -1, 1, 1, false);
					}
				}
				// k stays -1 when nothing beats the current item, and then nothing is equipped.
				if (k>=0) {
					j = app.have_item_list[k];
					//武器装備時パワーアームつき武器の時は個数を見る
					if (i==0&&j!=9999) {
						j = (short)(app.scr_hensu[1700+app.have_item_list[k]]&0xff);
						j = ((short)((app.scr_hensu[1700+app.have_item_list[k]]>>8)&0xff)&0xff)<<16|((j&0xff)+100);
					}
					item_soubi(app, soubi_type_tbl2[i], j, chr, -1, 0);
				}
			}
		}
	}
}
