/*
 * Gathers several routines that share the GameLib instance passed as app: a staged image loader
 * chosen by map_img_set_cnt, an iCade settings screen that maps a flat cursor index onto option
 * rows in sys_save, time stamps compared against DateTime.UtcNow, a draw-without-repeat for
 * tougijyou groups, enemy status and energy gauge drawing, a four-corner land hit test, and world
 * map list setup. Most methods return nothing and work by changing fields on app.
 * icade_config_init must run before the per-frame icade_config_ctrl, because the -1 it puts in
 * shared_data._selNum is how ctrl detects its first frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public partial class gameSystem {

	/// <summary>
	/// Returns 1 when map_img_set_cnt names a known stage; for any other value it returns 0 until
	/// the tenth call in a row, then clears reset_cnt and returns 1, so a caller that polls on this
	/// result cannot wait forever.
	/// </summary>
	public int map_img_set(gameSystem.GameLib app) {
		int j;
		int ret = 0;
		if(map_img_set_cnt == Glb.Def.IMG_MAP_SET_FONT) {
			
			for(j = 0;j < 2;j++) {
				// Loads font/Nasu1 and font/Nasu2 and puts their material textures into tex_tbl
				// slots 198 and 199.
				tex_font_res[j] = Resources.Load("font/Nasu" + (j+1)) as Font;
				tex_tbl[198+j] = (Texture2D)tex_font_res[j].material.mainTexture;
			}
			ret = 1;
			
		} else if(map_img_set_cnt == Glb.Def.IMG_MAP_SET_JYOU) {
			image_ptn_set_name_png(app, "set", KEY_DIR_ANA_ALL3, sys00_ptn, 0, 6, KEY_ALL_WORK_IDX);	
			image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 358, 5, KEY_ALL_WORK_IDX); 
			image_ptn_set_name_png(app, "set", KEY_DIR_17, sys05_ptn, 399, KEY_DIR_5, KEY_ALL_WORK_IDX);
			// The gatya patterns load only while gatya_img_load_flg is set, and clearing it makes
			// later passes skip them until the flag is set again.
			if(app.gatya_img_load_flg != 0) {
				image_ptn_set_name_png(app, "set", KEY_DIR_SHARP, sys03_ptn, 391, KEY_DIR_6, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", 58, sys04_ptn, 394, KEY_DIR_12, KEY_ALL_WORK_IDX);
				app.gatya_img_load_flg = 0;
			}
			image_ptn_set_name_png(app, "set", 59, sys06_ptn, 400, KEY_DIR_11, KEY_ALL_WORK_IDX);
			
			image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
			if(app.gamPha == KEY_DIR_SC_DN) {
				app_image_load();
			}
			menu_bup_img_set(app);
			ret = 1;
		
		} else if(map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU) {
			if(app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_27) {
				// scr_hensu[299] selects the map; values of zero or below get a different font set
				// than positive ones.
				map_chr_img_set(app, app.scr_hensu[299]);
				if(app.scr_hensu[299] <= 0) {
					char_font_set(app, KEY_DIR_18);
				} else {
					char_font_set(app, 64);
				}
				gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
				// In phase KEY_DIR_27 the set-1 image comes from world_map_img_tbl for the current
				// world; otherwise, for maps of zero or below, worldmap_ptn fills sets 1 and 2, as
				// in world_data_init.
				if(app.gamPha == KEY_DIR_27) {
					image_ptn_set_name_png(app, "set", 1, null, -1, world_map_img_tbl[get_now_world(app)], KEY_ALL_WORK_IDX);	
				} else if(app.scr_hensu[299] <= 0) {
					image_ptn_set_name_png(app, "set", 1, worldmap_ptn, 444, 11, KEY_ALL_WORK_IDX);	
					image_ptn_set_name_png(app, "set", 2, worldmap_ptn, 450, KEY_DIR_7, KEY_ALL_WORK_IDX);
				}
			}
			ret = 1;
		}
		
		// Collect, wait for finalizers, collect again, so objects released by finalizers are gone
		// before UnloadUnusedAssets frees assets that nothing references.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
								
		// Example: with an unknown stage, reset_cnt climbs 1 to 9 with a result of 0, and the
		// tenth call resets it and returns 1.
		if(ret == 0) {
			app.reset_cnt++;
			if(app.reset_cnt >= 10) {
				app.reset_cnt = 0;
				ret = 1;
			}
		} else {
			app.reset_cnt = 0;
		}
		
		return ret;
	}

	int check_free_size(gameSystem.GameLib app, int size) {
        return 1; 
	}
	
	void clip_display(gameSystem.GameLib app, int x, int y, int wh, int ht) {
	}
	
	void reset_clip_display(gameSystem.GameLib app) {
	}
		
	int file_free_size(gameSystem.GameLib app) {
		return 1;
	}
	
	void _paint_err(gameSystem.GameLib app) {
	}

	
//Config　画面//////////////////////////////////////////////////////////////////////////////////////
//始めに
	void icade_config_init(gameSystem.GameLib app) {
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selOption = 0;
		shared_data._selNum = -1;
		icade_active = true;
	}
	
	/// <summary>
	/// Runs once per frame: draws the title, the window and three option rows, follows cursor moves
	/// in shared_data._selNum, writes choices into sys_save from index 101 and saves them, and
	/// leaves on soft key 1.
	/// </summary>
	void icade_config_ctrl(gameSystem.GameLib app) {
		
		shared_data.key_spr_not_draw = 0;//Keeperのスプライト表示ON
		
		__setColor(app,0xFFFFFF);
	 	
		if(japan) {
	 		drawString_sub(app,"iCade 設定",screen_width/2,KEY_DIR_10,1);
		} else {
			drawString_sub(app,"iCade Setting",screen_width/2,KEY_DIR_10,1);
		}
	 	
	 	int y2=0;
		int SELX= 176;
		int SELY= 80;
		int WIDTH= 608;
		int HEIGHT= 240;
		window_draw3(app,SELX,SELY,WIDTH,HEIGHT,8);
		
		
		if(shared_data.menu_select_flg != 0) {
			shared_data.menu_select_flg = 0;
		}
		
		int i;
		int j;
		int x1,y1;
		int x1w = SELX;
		int x1h = SELY;
		int selbw = WIDTH;
		int selbh = HEIGHT;
		int dat = 0;

		int w;
		int num = 0;
		
		int checkkey_ChgFlg = 0;

		// First frame: adopt selOption and mark change type 1, so the saved value moves the cursor
		// onto the current choice.
		if(shared_data._selNum == -1) {
			shared_data._selNum = app.selOption;
			checkkey_ChgFlg = 1;
			check_dem_key_csr_pos_set(shared_data._selNum,-1);
		}
		
		// On later frames icade_opt_chk may move _selNum; any difference from selOption counts as
		// a new choice, plays a sound and leads to a save below.
		if(checkkey_ChgFlg == 0) {
			icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl);
			if(app.selOption != shared_data._selNum) {
				checkkey_ChgFlg = 2;
				snd_req_sub(app, KEY_DIR_8, 1);
			}
		}
		app.selOption = shared_data._selNum;
		
		// 101 is the start of the iCade block in sys_save; selOpt holds an option's offset from
		// it.
		int bseidx = 101; 
		selOpt_selOptNum_set(app, app.selOption, bseidx, icade_opt_idx_cnt, icade_opt_syssave_idx);
		
		if(checkkey_ChgFlg != 0) {
			int opttyp = icade_opt_typ_tbl[app.selOptIdx];
			if(checkkey_ChgFlg == 1) {
				switch(opttyp) {
				case 0://offset
				  	// Offset rows add the saved value to the flat index. Example: row 0 with two
				  	// choices and saved value 1 turns index 0 into 1, so the cursor starts on ON.
				  	app.selOption += app.sys_save[bseidx+app.selOpt];
					break;
				case 1:
					break;
				}
				shared_data._selNum = app.selOption;
				selOpt_selOptNum_set(app, app.selOption, bseidx, icade_opt_idx_cnt, icade_opt_syssave_idx);
			 } else {
				switch(opttyp) {
				case 0://offset
					// Offset rows store the choice index within the row as the value; type 1 rows
					// store nothing here, but the full sys_save is still saved.
					app.sys_save[bseidx+app.selOpt] = (sbyte)app.selOptNum;
					break;
				case 1:
				 break;
				}
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			check_dem_key_csr_pos_set(shared_data._selNum,-1);
		}
		
		
		int req_idx=0;
		
		x1=208;
		y1=112;
		y2=60;

		// req_idx counts choice boxes across all three rows, so each box gets its own touch area
		// from 14 upward.
		for(j=0;j<3;j++) {
			// dat is the saved value of row j and decides which choice is drawn in gray.
			dat = app.sys_save[icade_opt_syssave_idx[j]];
	
			//項目：ここから
			__setColor(app,0xFCFF00);
			if(japan) {
				drawString(icade_opt_str[j],x1,y1,-1,1);
			} else {
				drawString(eng_icade_opt_str[j],x1,y1,-1,1);
			}
			//項目：ここまで
			
			//選択肢：ここから
			for(i=0;i<icade_opt_idx_cnt[j];i++) {		
				int bw=100;
				int opttyp = icade_opt_typ_tbl[j];
				switch(opttyp) {
				case 0:
					// Offset rows place choices 128 px apart, 300 px right of the label; choice 0
					// is OFF and 1 is ON, and the one that does not match dat (zero or nonzero) is
					// grayed, which overrides the cursor colour.
					x1w = x1 + 300 + 128 * i;
					x1h = y1-16;
					selbw = 100;
					selbh = 60;
					w = x1w + selbw / 2;
					num = 11;
					
					__setColor(app,0xFFFFFF);
					if(check_dim_key_csr_x == i && check_dim_key_csr_y == j) {
						bw = icade_col_par_get();
						__setColor(app,icade_fnt_col_get());
					}
					//Draw "ON/OFF" text
					int txt_col = 0;
					if(i == 0) {
						if(dat != 0) {
							txt_col = 1;
							__setColor(app,0x808080);
						}
						drawString_sub(app,"OFF",w,y1,1);
					} else {
						if(dat == 0) {
							txt_col = 1;
							__setColor(app,0x808080);
						}
						drawString_sub(app,"ON",w,y1,1);
					}

					break;
				case 1:
					x1w = x1 + 300;
					x1h = y1-16;
					selbw = 228;
					selbh = 60;
					w = x1w + selbw / 2;
					num = 12;
					
					__setColor(app,0xFFFFFF);
					if(check_dim_key_csr_x == i && check_dim_key_csr_y == j) {
						__setColor(app,icade_fnt_col_get());
					}
					// Type 1 rows show one box naming the saved button; only values 4 to 11 have
					// text, shifted down by 4 into the string tables, and other values leave the
					// box empty.
					if(dat >= 4 && dat <= 11)
					{
						if (japan)
						{
							drawString_sub(app, icade_opt_btn_str[dat - 4], w, y1, 1);
						}
						else
						{
							drawString_sub(app, eng_icade_opt_btn_str[dat - 4], w, y1, 1);
						}
					}
				 break;
				}
				
				sys_key_req_num_tag(req_idx, num);
				sys_key_req(14+req_idx, x1w, x1h, selbw, selbh, 1, 1);

				req_idx++;
			}
			//選択肢：ここまで
			
			y1+= y2;
		}
		
		menu_ckpt_item_draw(app, 0, 8, KEY_DIR_4, 2, 0, 8);
			
		 // Soft key 1 leaves to phase KEY_DIR_3, and icade_active follows the first option's saved
		 // value at sys_save[101].
		 if((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app,KEY_DIR_9,1);	
			app.selOpt = app.selOption = 0;
			app.gamPha = KEY_DIR_3;
			if(app.sys_save[bseidx] != 0) {
				icade_active = true;
			} else {
				icade_active = false;
			}
		}
	}
		
	/// <summary>
	/// Turns a flat index into row i, column selOptNum and a sys_save offset by subtracting each
	/// row's choice count. Example: counts {2,2,1} and selOption 3 give row 1, column 1. selOption
	/// must be below the sum of counts, or i runs past the table.
	/// </summary>
	void selOpt_selOptNum_set(gameSystem.GameLib app, int selOption, int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl) {
		
		int i = 0;
		int beforeVal;
		int sbVal;
		
		beforeVal = 0;
		sbVal = 0;
		while(true) {
			sbVal = idx_cnt_tbl[i];
			if(selOption < (beforeVal + sbVal)) {
				break;
			}
			beforeVal += sbVal;
			i++;
		}
		int optIdx = syssave_idx_tbl[i];
		
		app.selOptIdx = i;
		app.selOpt = optIdx - bseidx;
		app.selOptNum = selOption - beforeVal;
	}
	
	/// <summary>
	/// Stores the current UTC time for slot ueki_idx in six scr_hensu fields spaced three apart
	/// (year at 3210, month 3213, up to second 3225), so the three slots, 0 to 2, interleave.
	/// </summary>
	void set_ueki_time(gameSystem.GameLib app, int ueki_idx) {
		System.DateTime csTime = System.DateTime.UtcNow;
		
		app.scr_hensu[3210+ueki_idx] = (short)csTime.Year;
		app.scr_hensu[3213+ueki_idx] = (short)csTime.Month;
		app.scr_hensu[3216+ueki_idx] = (short)csTime.Day;
		app.scr_hensu[3219+ueki_idx] = (short)csTime.Hour;
		app.scr_hensu[3222+ueki_idx] = (short)csTime.Minute;
		app.scr_hensu[3225+ueki_idx] = (short)csTime.Second;
	}
	
	/// <summary>
	/// Moves the stored time back one day, so the span that ueki_time_get sees grows by 24 hours;
	/// from a stored time not later than now, this alone makes it return 0.
	/// </summary>
	void use_seichouzai(gameSystem.GameLib app, int ueki_idx) {
		System.DateTime csTime = new System.DateTime(app.scr_hensu[3210+ueki_idx],
													  app.scr_hensu[3213+ueki_idx],
													  app.scr_hensu[3216+ueki_idx],
													  app.scr_hensu[3219+ueki_idx],
													  app.scr_hensu[3222+ueki_idx],
													  app.scr_hensu[3225+ueki_idx]);
		csTime = csTime.AddDays(-1);
		app.scr_hensu[3210+ueki_idx] = (short)csTime.Year;
		app.scr_hensu[3213+ueki_idx] = (short)csTime.Month;
		app.scr_hensu[3216+ueki_idx] = (short)csTime.Day;
		app.scr_hensu[3219+ueki_idx] = (short)csTime.Hour;
		app.scr_hensu[3222+ueki_idx] = (short)csTime.Minute;
		app.scr_hensu[3225+ueki_idx] = (short)csTime.Second;
	}
	/// <summary>
	/// For each of the three slots whose state in scr_hensu[3201+i] is at least KEY_DIR_3, a stored
	/// time later than now is replaced with now, so the span never goes negative.
	/// </summary>
	public void ueki_time_reset_chk(gameSystem.GameLib app) {
		
		int i;
		System.TimeSpan span;
		System.DateTime utcTime = System.DateTime.UtcNow;
		System.DateTime csTime;
		for(i = 0;i < 3;i++) {
			if(app.scr_hensu[3201+i] >= KEY_DIR_3) {
				csTime = new System.DateTime(app.scr_hensu[3210+i],
											  app.scr_hensu[3213+i],
											  app.scr_hensu[3216+i],
											  app.scr_hensu[3219+i],
											  app.scr_hensu[3222+i],
											  app.scr_hensu[3225+i]);
				span = utcTime - csTime;													  
				if(span.TotalSeconds < 0) {
					set_ueki_time(app, i);
				}
			}
		}
	}
	
	/// <summary>
	/// Remaining time from the ueki_syuukaku_time entry (scaled as hours) for the slot's state
	/// minus KEY_DIR_3: mode 0 gives whole hours, 1 the minute part, 2 the second part; it returns
	/// 0 after a full day or when nothing remains. Example: 3 h entry and 1 h 20 m 30 s elapsed
	/// give 1, 39 and 30.
	/// </summary>
	int ueki_time_get(gameSystem.GameLib app, int ueki_idx, int mode) {
		int ret = 0;
		System.TimeSpan span;
		System.DateTime csTime = new System.DateTime(app.scr_hensu[3210+ueki_idx],
													  app.scr_hensu[3213+ueki_idx],
													  app.scr_hensu[3216+ueki_idx],
													  app.scr_hensu[3219+ueki_idx],
													  app.scr_hensu[3222+ueki_idx],
													  app.scr_hensu[3225+ueki_idx]);
		System.DateTime utcTime = System.DateTime.UtcNow;
		span = utcTime - csTime;
		if(span.TotalDays >= 1) {
			ret = 0;
		} else if(mode == 0) {
			// The int cast truncates, so 1.66 remaining hours read as 1.
			ret = (int)(((double)(ueki_syuukaku_time[app.scr_hensu[3201+ueki_idx] - KEY_DIR_3])) - span.TotalHours);
			if(ret < 0) {
				ret = 0;
			}
		} else if(mode == 1) {
			ret = (int)(((double)(ueki_syuukaku_time[app.scr_hensu[3201+ueki_idx] - KEY_DIR_3]) * 60) - span.TotalMinutes) % 60;
			if(ret < 0) {
				ret = 0;
			}
		} else if(mode == 2) {
			ret = (int)((ueki_syuukaku_time[app.scr_hensu[3201+ueki_idx] - KEY_DIR_3] * 3600) - span.TotalSeconds) % 60;
			if(ret < 0) {
				ret = 0;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Writes the current UTC year to minute as two-byte values at sys_save 90, 92, 94, 96 and 98,
	/// then saves.
	/// </summary>
	void syuukaku_time_keep(gameSystem.GameLib app) {
		System.DateTime utcTime = System.DateTime.UtcNow;
		bdat_set(app, app.sys_save, 90, (short)(utcTime.Year & 0xFFFF), 2);
		bdat_set(app, app.sys_save, 92, (short)(utcTime.Month & 0xFFFF), 2);
		bdat_set(app, app.sys_save, 94, (short)(utcTime.Day & 0xFFFF), 2);
		bdat_set(app, app.sys_save, 96, (short)(utcTime.Hour & 0xFFFF), 2);
		bdat_set(app, app.sys_save, 98, (short)(utcTime.Minute & 0xFFFF), 2);
		data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	}
	
	void syuukaku_time_err_chk(gameSystem.GameLib app) {
		
		// A year of zero means no time was kept; otherwise the seconds are taken as zero, and a
		// kept time more than one hour after now is overwritten with now.
		if(bdat_get(app, app.sys_save, 90, 2) != 0) {
			System.DateTime szTime = new System.DateTime(bdat_get(app, app.sys_save, 90, 2),
															 bdat_get(app, app.sys_save, 92, 2),
															 bdat_get(app, app.sys_save, 94, 2),
															 bdat_get(app, app.sys_save, 96, 2),
															 bdat_get(app, app.sys_save, 98, 2),
															 0);
			System.DateTime utcTime = System.DateTime.UtcNow;
			if(((utcTime - szTime).TotalHours) < -1) {
				syuukaku_time_keep(app);
			}
		}
	}
	
	/// <summary>
	/// Floor of the base-2 log by halving; 1 or less gives 0, and 10 goes 5, 2, 1 for a result of
	/// 3.
	/// </summary>
	int math_log(int dat) {
		int ret = 0;
		
		while(dat > 1) {
			dat /= 2;
			ret++;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns 1 when scr_flg[102] is 1, or when map scr_hensu[299] equals one of three values and
	/// its flag (104, or 105 for the last two) is at least 1.
	/// </summary>
	int encount_off_chk(gameSystem.GameLib app) {
		int ret = 0;
		
		if((app.scr_flg[102] == 1) ||
		   (app.scr_hensu[299] == KEY_DIR_SC_UP && app.scr_flg[104] >= 1) ||
		   (app.scr_hensu[299] == KEY_DIR_13 && app.scr_flg[105] >= 1) ||
		   (app.scr_hensu[299] == KEY_DIR_14 && app.scr_flg[105] >= 1)) {
			ret = 1;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Copies the groups of btl_guild_tbl[nanido] into shop_buy_num_list, group i from offset
	/// i*100, and puts each group's entry count in shop_price_list[i]; a group must hold at most
	/// 100 entries or it runs into the next block.
	/// </summary>
	void tougijyou_group_init(gameSystem.GameLib app, int nanido) {
		int i,j;
		int tmp_idx = 0;
		
		app.tougijyou_btl_cnt = 0;
		
		for(i = 0;i < btl_guild_tbl[nanido].Length;i++) {
			app.shop_price_list[i] = 0;
			for(j = 0;j < btl_guild_tbl[nanido][i].Length;j++) {
				app.shop_buy_num_list[tmp_idx] = btl_guild_tbl[nanido][i][j];
				tmp_idx++;
				app.shop_price_list[i]++;
			}
			tmp_idx = (i+1) * 100;
		}
	}
	
	/// <summary>
	/// Five battles share one group (battle count / 5); for nanido 3 the last battle uses the next
	/// group. A random remaining entry is taken and the later ones shift left, so none repeats.
	/// Example: count 7, four entries left, roll 2: 102 is returned and 103 moves to 102. An empty
	/// group gives 0, and the count still grows.
	/// </summary>
	int get_toubijyou_group(gameSystem.GameLib app, int nanido) {
		int i;
		int mon_idx = 0;
		int tmp_idx;
		int check_idx = app.tougijyou_btl_cnt / 5;
		
		if(nanido == 3 && app.tougijyou_btl_cnt == tougijyou_btl_cnt_tbl[nanido] - 1) {
			check_idx++;
		}
		
		if(app.shop_price_list[check_idx] > 0) {
			tmp_idx = srnd(app) % app.shop_price_list[check_idx];
			tmp_idx = tmp_idx + check_idx * 100;
			mon_idx = app.shop_buy_num_list[tmp_idx];
			
			for(i = tmp_idx;i < (check_idx * 100 + app.shop_price_list[check_idx]-1);i++) {
				app.shop_buy_num_list[i] = app.shop_buy_num_list[i+1];
			}
			app.shop_price_list[check_idx]--;
		}
		
		app.tougijyou_btl_cnt++;
		
		return mon_idx;
	}
	
	/// <summary>
	/// Draws each living enemy into a 2x2 grid: chr_pitch_tbl maps btl_chr_area minus 5 to a cell
	/// whose column is idx%2 (208 px apart) and row idx/2 (54 px apart); area 5 gives cell 1, top
	/// right.
	/// </summary>
	void emy_stat_draw(gameSystem.GameLib app, int x, int y)
	{
		int i, j;
		int kind;
		int[] chr_pitch_tbl = {1, 3, 0, 0, 2, 0};
		int[] emy_zoku_img_tbl = {348, 345, 346, 347, 349};
		
		window_draw(app, x, y, 414, 112, 2048, 8, 100);
		for(i = 0;i < 2;i++) {
			draw_ptn_sub2f(app, 310, x+3+i*202, y+50, 196f / get_ptn_width(app, 310), 6f / get_ptn_height(app, 310),0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		for(i = app.btl_ply_max;i < app.btl_chr_max;i++) {
			if(app.btl_chr_hp[i] > 0) {
				int idx = chr_pitch_tbl[app.btl_chr_area[i] - 5];
				// When either flag bit is set, the bar shows 0 current HP unless bcombo_ply_flg is
				// true.
				if((((app.btl_chr_flg2[i] & 2097152) != 0)) || (app.btl_chr_flg[i] & 131072) != 0) {
					if(!app.bcombo_ply_flg){
						stat_emy_hp_draw2(app, 0, app.btl_chr_hp_max[i], app.btl_mst_zoku[i-app.btl_ply_max], x+46+idx%2*208, y+8+idx/2 * 54, i);
					} else {
					    stat_emy_hp_draw2(app, app.btl_chr_hp_write[i], app.btl_chr_hp_max[i], app.btl_mst_zoku[i-app.btl_ply_max], x+46+idx%2*208, y+8+idx/2 * 54, i);
					}
				} else {
					stat_emy_hp_draw2(app, app.btl_chr_hp_write[i], app.btl_chr_hp_max[i], app.btl_mst_zoku[i-app.btl_ply_max], x+46+idx%2*208, y+8+idx/2 * 54, i);
				}
				
				__setColor(app,0xFFFFFF);
				setFont(0, 17);
				drawString_sub(app,"Lv" + app.btl_emy_lv[i - app.btl_ply_max], x+26+idx%2*208, y+8+idx/2 * 54, 8);
				setFont(0, KEY_DIR_10);
				// The name appears only when btl_chr_stat is 0 and none of the masked flag bits
				// are set.
				if(app.btl_chr_stat[i] == 0 && ((app.btl_chr_flg3[i] & 201327616) == 0) && ((app.btl_chr_flg2[i] & 114840) == 0))
				{
					__setColor(app,0xFFFFFF);
					setFont(0, 17);
					drawString_sub(app,app.btl_mon_name[i - app.btl_ply_max], x+26+idx%2*208, y+33+idx/2 * 54, 8);
					setFont(0, KEY_DIR_10);
				}
				btl_stat_ptn_draw(app, i, x+28+idx%2*208, y+24+idx/2 * 54, app.btl_chr_stat[i]);
				// For enemies that pass hokaku_emy_chk, a square behind pattern 334 takes its
				// colour from the gauge number, in bands below 25, 50 and 75 and above.
				if(hokaku_emy_chk(app, i - app.btl_ply_max)) {
					kind = monster_kind_chg((app.monster_dat_tbl[i - app.btl_ply_max][KEY_DIR_7] & 492544));
					draw_ptn_sub2(app, emy_zoku_img_tbl[kind], x+6+idx%2*208, y+30+idx/2 * 54, 65, 65,0, 100, 100, 0, 0, 0, 0, 0, 0);
					kind = get_hokaku_gage_num(app, i);
					if(kind < 25) {
						j = 0xFF00;
					} else if(kind < 50) {
						j = 0x00FF;
					} else if(kind < 75) {
						j = 0xFFFF00;
					} else {
						j = 0xFF0000;
					}
					if(app.btl_chr_hp[i] <= 0) {
						j = 0xFF0000;
					}
					__setColor(app,j);
					_fillRect(x+40+28+10+idx%2*208, y+8+idx/2 * 54, 14, 14);
					draw_ptn(app, 334, x+40+25+10+idx%2*208, y+6+idx/2 * 54);
				} else {
					draw_ptn(app, 334, x+40+25+10+idx%2*208, y+6+idx/2 * 54);
					draw_ptn(app, 350, x+40+25+10+idx%2*208, y+6+idx/2 * 54);
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the energy bar against get_energy_max with an EN label and number, then sets the font
	/// size back to KEY_DIR_10 as the other draw routines do.
	/// </summary>
	void energy_gage_draw(gameSystem.GameLib app, int x,int y)
	{
		stat_gage_draw2(app, app.btl_energy_write, get_energy_max(app), x+11, y+4, 5, 240);
		setFont(0, 20);
		__setColor(app,0xFFFFFF);
		drawString_sub(app,"EN",x+250,y+2, 8, 16);
		draw_kazu_str_sub(app, app.btl_energy_write, 1, x+366, y+2, 1, 8, 12);
		setFont(0, KEY_DIR_10);
	}
	
	
	/// <summary>
	/// Tests four corners, KEY_DIR_16 apart on each axis, and returns 0 at the first blocked one, 1
	/// only when all four are free.
	/// </summary>
	int land_hit_chk4(gameSystem.GameLib app, int idx, int x, int y) {
		int result = land_hit_chk4_sub(app, idx, x, y);
		if(result == 0) {
			return 0;
		}
		result = land_hit_chk4_sub(app, idx, x + KEY_DIR_16, y);
		if(result == 0) {
			return 0;
		}
		result = land_hit_chk4_sub(app, idx, x, y + KEY_DIR_16);
		if(result == 0) {
			return 0;
		}
		result = land_hit_chk4_sub(app, idx, x + KEY_DIR_16, y + KEY_DIR_16);
		if(result == 0) {
			return 0;
		}
		return 1;
	}
	
	/// <summary>
	/// Splits pixel coordinates into 60 px tiles and offsets. A spc_land_hit_chk result of 0 means
	/// free, 2 blocked; any other looks up the tile's hit group, where -1 is blocked and otherwise
	/// one 30 px quarter is checked for '#'. Example: (95, 40) gives tile (1,0), quarter (1,1). The
	/// result is inverted: 1 free, 0 blocked.
	/// </summary>
	int land_hit_chk4_sub(gameSystem.GameLib app, int idx, int x, int y) {
		
		int result;
		int min_x = x % 60;
		int min_y = y % 60;
		x = x / 60;
		y = y / 60;
		int ret = 0;
		
		result = spc_land_hit_chk(app, 0, x, y);
		if(result != 0) {
			if(result == 2) {
				ret = 1;
			} else {
				int map_hit_chk_result = Glb.Wk.game_system.map_data_get(Glb.Wk.game_system.gameLibWork, x, y);

				map_hit_chk_result = Glb.Wk.game_system.map_hit_grp_chk(Glb.Wk.game_system.gameLibWork, map_hit_chk_result);
				if(map_hit_chk_result == -1) {
					ret = 1;
				} else {
					char[,] grid = new char[2,2];
					min_x = min_x / 30;
					min_y = min_y / 30;
					// Table columns 0 and 1 are the upper quarters and 2 and 3 the lower, because
					// grid is indexed [x,y].
					grid[0,0] = GSYS.char_map_hit_tbl[map_hit_chk_result, 0];
					grid[1,0] = GSYS.char_map_hit_tbl[map_hit_chk_result, 1];
					grid[0,1] = GSYS.char_map_hit_tbl[map_hit_chk_result, 2];
					grid[1,1] = GSYS.char_map_hit_tbl[map_hit_chk_result, 3];
					if(grid[min_x,min_y] == '#') {
						ret = 1;
					}
				}
			}
		}
		if(ret == 0) {
			return 1;
		}
		return 0;
	}
	
	
	/// <summary>
	/// Resets world map cursor and help state, rebuilds the item and map lists, and loads
	/// worldmap_ptn into sets 1 and 2.
	/// </summary>
	void world_data_init(gameSystem.GameLib app) {
	
		app.map_ask_flg = 0;
		world_point_list_set(app);
		app.genFlg = 0;
		app.selUse = 0;
		app.map_ask_flg = 0;
		shared_data.key_spr_not_draw = 1;//Keeperのスプライト非表示ON
		app.selOpt = 0;
		app.selOptIdx = 0;
		app.genCnt = 0;
		image_ptn_set_name_png(app, "set", 1, worldmap_ptn, 444, 11, KEY_ALL_WORK_IDX);	
		image_ptn_set_name_png(app, "set", 2, worldmap_ptn, 450, KEY_DIR_7, KEY_ALL_WORK_IDX);
		app.mini_scr_x = 0;
		app.help_idx_ana_y = -1;
		app.help_idx_ana_spd = 0;
		
	}
	/// <summary>
	/// Outside home (home_flg 0), fills have_item_list from scr_hensu 1251 to 1256 and map_list
	/// with world_point_tbl entries from index 1 that pass the coordinate checks, match the current
	/// world in field 4 and have their bit set in the array at scr_hensu 312. At home the item list
	/// is 0 to 4 and map_list stays as it was.
	/// </summary>
	void world_point_list_set(gameSystem.GameLib app) {
		int i,j;
		int max_world = world_point_tbl.Length;
		int scnnum;
		scnnum = get_now_world(app);
		
		app.have_item_list_max = 0;
		if(app.home_flg == 0) {
			for(i = 0;i < 6;i++) {
				if(app.scr_hensu[1251+i] != 0) {
					// Stored values are one-based, so 0 marks an empty slot and the list gets
					// value minus one.
					app.have_item_list[app.have_item_list_max] = (short)(app.scr_hensu[1251+i] - 1);
					app.have_item_list_max++;
				}
			}

			j = 0;
			for(i = 1;i < max_world;i++) {
				if((world_point_tbl[i][0] >= 0 && world_point_tbl[i][1] >= 0) && 
				   (scnnum == world_point_tbl[i][4]) && 
				   (sint_bit_get(app, app.scr_hensu, 312, 3, i) != 0) &&
				   (world_point_tbl[i][2] >= 0) &&
				   (world_point_tbl[i][0] != -1)) {
						app.map_list[j++] = (short)i;
				}
			}
			app.map_list_max = (short)j;
		} else {
			for(i = 0;i < 5;i++) {
				app.have_item_list[app.have_item_list_max++] = (short)i;
			}
		}
	}
	
}
