/*
 * Runs several in-game menu screens, each registering a control, draw and return callback through
 * add_menu and closing with kill_menu: a formation screen that moves party members between two
 * columns, a strategy screen that switches between that formation view and a tactics view, a
 * system screen that opens save, load, history or option screens or asks a two-answer question, a
 * shop screen driven by kakin_chk_ctrl, and a monster list. Cursor and sub-mode values such as
 * selPos, selSys, selOpt, selEqu, selAsk and genCnt live on the GameLib object, so a screen's init
 * must set them before its ctrl, draw and ret run. scr_hensu holds a character id per party slot
 * from index 269 and a column index per character from index 538. A skill builder fills
 * have_item_list with owned skills that pass element and level checks.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;

public partial class gameSystem {

	// メニュー画面　陣形選択

	private void menu_narabi_draw( GameLib app ){
		int	a;
		int	b;
		int	c;
		int	d;
		int	e;
		int	f;
		int	g;
		int	h;
		int	i;
		int	k;

		// Draws three background windows: one across the top for the prompt line, and two panels
		// of equal size below it for the column captions.
		window_draw( app, ((0006) & 0xFFFF), KEY_DIR_SC_UP, ((948) & 0xFFFF), KEY_DIR_29, ((4) & 0xFFFF), ((1) & 0xFFFF), ((100) & 0xFFFF ));
		window_draw( app, KEY_DIR_26, ((203) & 0xFFFF), ((285) & 0xFFFF), KEY_ALL_WORK_IDX, ((4) & 0xFFFF), ((4) & 0xFFFF), ((100) & 0xFFFF ));
		window_draw( app, ((630) & 0xFFFF), ((203) & 0xFFFF), ((285) & 0xFFFF), KEY_ALL_WORK_IDX, ((4) & 0xFFFF), ((4) & 0xFFFF), ((100) & 0xFFFF ));

		__setColor( app, ((0xffffff) & 0xFFFFFF) );

		// A negative selCurPos means no character is held yet, so the prompt asks for a character;
		// once one is held, it asks for a destination.
		if( app.selCurPos < 0 ){
			drawString_sub( app, "移動させたいキャラを選んでください。", 480, KEY_DIR_6, 9 );
		} else {
			drawString_sub( app, "移動させたい場所を選んでください。", 480, KEY_DIR_6, 9 );
		}

		drawString_sub( app, "前　列", 185, 215, 9 );
		drawString_sub( app, "与えるダメージ１００％", 185, 251, 9 );
		drawString_sub( app, "受けるダメージ１００％", 185, 287, 9 );

		drawString_sub( app, "後　列", 775, 215, 9 );
		drawString_sub( app, "与えるダメージ６６％", 775, 251, 9 );
		drawString_sub( app, "受けるダメージ６６％", 775, 287, 9 );
		// k is the y of party slot 0 and g is the row pitch; slot 2's boxes sit at y k+152, with x
		// 376 for box 0 and 506 for box 1.
		k = KEY_ALL_WORK_IDX;

		g = 76;
		f = app.player_max;
		a = 0;
		for( ; a < f; a++ ){
			// e is the character id placed in slot a; the column it occupies is read from
			// scr_hensu[538+e].
			e = app.scr_hensu[269 + a];
			i = e;

			b = 0;
			// Each slot has two boxes, b 0 and 1, one per column, 130 pixels apart.
			for( ; b < 2; b++ ){
				c = KEY_DIR_2;
				d = ((0) & 0xFFFF);
				if( a == 0 ){
					c = KEY_DIR_2;
				}
				// The key cursor highlight shows only while the content area has focus (selOptSta
				// nonzero) and the sys_save flag is on; a held box uses a different style flag
				// instead.
				if( a == app.selPos && b == app.selSubPos && app.sys_save[KEY_DIR_17] != 0 && app.selOptSta != 0 ){
					c = (c | ((16384) & 0xFFFF));
					d = ((4) & 0xFFFF);
				} else if( a == app.selCurPos && b == app.selCurSubPos ){
					c = (c | 0x14000);
					d = ((4) & 0xFFFF);
				}

				h = 0;

				// Touch id 14+a*2+b is unique per box, so slot 1 box 1 gets 17. While choosing a
				// character, only the box the character occupies is touchable; while choosing a
				// destination, both boxes are.
				if( app.selCurPos < 0 && app.scr_hensu[538+e] == b ){
					h = ((14+a*2+b) & 0xFFFF);

				} else if( app.selCurPos >= 0 ){
					h = ((14+a*2+b) & 0xFFFF);
				}

				window_draw( app, ((364+6*a+b*130) & 0xFFFF), ((k+a*g) & 0xFFFF), ((78) & 0xFFFF), ((62) & 0xFFFF), c, ((d) & 0xFFFF), ((100) & 0xFFFF) );

				// A zero id means the box gets no touch area.
				if( h != 0 ){
					sys_key_req( h, ((364+6*a+b*130) & 0xFFFF), ((k+a*g) & 0xFFFF), ((78) & 0xFFFF), ((62) & 0xFFFF), ((1) & 0xFFFF), ((2) & 0xFFFF) );
				}

			}

			// The half-scale flag is raised only around this sprite draw and cleared right after,
			// so later drawing is unaffected.
			chr_draw_scale_half_flg = ((1) & 0xFFFF);

			// The held character uses pose 3 and the others pose 2; the frame cycles with sysTim
			// modulo KEY_DIR_10.
			c = 2;
			if( app.selCurPos >= 0 && app.selCurPos == a ){
				c = 3;
			}
			b = chr_pat_get( app, app.scr_hensu[269 + a]+2, c, app.sysTim % KEY_DIR_10 );

			// The sprite x adds the character's current column times 130, so it sits inside the
			// box it occupies.
			gchr_draw_chr( app, ((0) & 0xFFFF), 364+6*a+app.scr_hensu[538+e]*130+KEY_DIR_SC_UP, k+a*g, (short)b, ((100) & 0xFFFF ), ((100) & 0xFFFF ), ((0) & 0xFFFF), ((0) & 0xFFFF));

			chr_draw_scale_half_flg = 0;
		}
	}


	private void menu_narabi_ret( GameLib app ){

		// While a character is held, back cancels the hold and puts the cursor on that slot and
		// its current column instead of leaving.
		if( app.selCurPos >= 0 ){
			app.selPos = app.selCurPos;
			app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269+app.selPos]];
			app.selCurPos = -1;
		} else {
			// When leaving, the pattern for the character in slot 0 is restored into image_ptn[1],
			// and main menu entry 7 is reselected before kill_menu pops this screen.
			app.image_ptn[1] = get_ply_ptn( app, app.scr_hensu[269+0] );
			app.selSys = ((0) & 0xFFFF);
			app.genCnt = ((0) & 0xFFFF);
			app.menu_title = "MENU";
			app.sub_cock_draw_cancel_flg = ((0) & 0xFFFF);
			app.selMnu = ((7) & 0xFFFF);
			sel_ctrl_sub_init( app, 1, app.selSys, 2, 1, 1 );

			kill_menu();
		}
	}


	///////////////////////////////////////////////////////


	private void jinkei_set( GameLib app, int jinkei_no ){
	}


	///////////////////////////////////////////////////////



	// メニュー画面　作戦選択

	private void menu_senryaku_init( GameLib app ){

		// The formation view is built first, so it is the default content. Focus stays on the tab
		// row only when the select key triggered this entry; otherwise selOptSta 1 puts focus in
		// the content.
		app.sftKeyChg = ((3) & 0xFFFF);

		app.selGrp = ((0) & 0xFFFF);
		app.selOpt = ((0) & 0xFFFF);
		app.selOptSta = ((0) & 0xFFFF);
		app.selEqu = ((0) & 0xFFFF);
		app.genCnt = ((0) & 0xFFFF);
		app.selMnu = KEY_DIR_3;

		menu_narabi_init( app );
		if( (app.joyTrg & _KEY_DIR_SELECT) == 0 ){
			app.selOptSta = ((1) & 0xFFFF);
		}

		add_menu(new Delegate( menu_senryaku_ctrl ), new Delegate( menu_senryaku_draw ), new Delegate( menu_senryaku_ret ));
	}



	private void menu_senryaku_ctrl( GameLib app ){
		int	a;
		int	b;

		a = 0;

		// A touch on one of the two tab keys counts only when none of the joyCnt bits in 1225 are
		// held. The tab index is the key index minus KEY_DIR_6. Touching a different tab forces a
		// switch and moves focus into the content.
		if( (app.joyCnt & 1225L) == 0 &&
			( app.joyTrg & 51539607552L) != 0 ){
			b = get_sc_key_idx( app.joyTrg & 51539607552L )-KEY_DIR_6;
			if( b != app.selOpt ){
				app.selOpt = b;
				a = 1;
				app.selOptSta = ((1) & 0xFFFF);
			}
		}

		// selOptSta 0 means the tab row has focus; a touched tab is handled here as well.
		if( app.selOptSta == 0 || a != 0 ){
			if( (app.joyTrg & _KEY_DIR_SELECT) != 0 || a != 0 ){
				// A view is rebuilt only when the chosen tab differs from the active view in
				// selEqu, so confirming the current tab does nothing.
				if( app.selEqu != app.selOpt ){
					snd_req_sub( app, KEY_DIR_9, 1 );
					app.sub_cock_draw_cancel_flg = ((0) & 0xFFFF);
					b = app.selOpt;
					app.selMnu = KEY_DIR_3+app.selOpt;
					app.selEqu = ((b) & 0xFFFF);

					// Table index 0 builds the formation view and 1 the tactics view; selOpt can
					// only be 0 or 1 here.
					Delegate[] d = new Delegate[2]{
						new Delegate( menu_narabi_init ),
						new Delegate( menu_tactics_init )
					} ;
					d[b](app);

				}
			} else if( (app.joyCnt & 192L) != 0 ){
				snd_req_sub( app, KEY_DIR_8, 1 );
				// (selOpt+1)&1 toggles between the two tabs: 0 becomes 1 and 1 becomes 0.
				app.selOpt = ((app.selOpt+1 & 1) & 0xFFFF);
			} else if( (app.joyCnt & 1L) != 0 ){
				app.selOptSta = ((1) & 0xFFFF);
				if( app.selEqu == 0 ){
					app.selPos = (short)(app.player_max-1);
					sel_ctrl_sub_init( app, 2, app.selPos, app.player_max, 1, 0 );
					// selSubPos starts on the column the slot's character already occupies.
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
				} else {
					app.selSys = app.player_max;
					sel_ctrl_sub_init( app, 0, app.selSys, app.player_max+1, 1, 1 );
					tactics_cur_init( app );
				}
			} else if( (app.joyCnt & 8L) != 0 ){
				app.selOptSta = ((1) & 0xFFFF);
				if( app.selEqu == 0 ){
					app.selPos = ((0) & 0xFFFF);
					sel_ctrl_sub_init( app, 2, app.selPos, app.player_max, 1, 0 );
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
				} else {
					app.selSys = ((0) & 0xFFFF);
					sel_ctrl_sub_init( app, 0, app.selSys, app.player_max+1, 1, 1 );
					tactics_cur_init( app );
				}
			}

		} else {
			// With focus in the content, input goes to whichever view selEqu marks as active.
			if( app.selEqu == 0 ){
				menu_narabi_ctrl( app );
			} else {
				menu_tactics_ctrl( app );
			}
		}
	}


	private void menu_senryaku_draw( GameLib app ){
		int	a;
		int	b;
		int	c;
		int	d;
		int	e;
		int	f;
		int g = 1;

		for( a = 0; a < 2; a++ ){
			// Tab x comes from row 1 of sel_btn_pos_tbl, column 0 plus a times column 2; column 1
			// is the width. The label is centred on half that width.
			c = 8+sel_btn_pos_tbl[g,0] +a*sel_btn_pos_tbl[g,2];

			d = 556;
			__setColor( app, 0xffffff );
			e = 0;
			f = KEY_DIR_2;
			b = 100;
			// Yellow text and the highlight style show only while the tab row has focus and the
			// sys_save flag is on.
			if( a == app.selOpt && app.sys_save[KEY_DIR_17] != 0 && app.selOptSta == 0 )
			{
				e = 4;
				f = (f | 16384);
				__setColor( app, 0xffff00 );
			}
			window_draw( app, c, d, sel_btn_pos_tbl[g,1], 70, f, e, b );
			drawString_sub( app, menu_sel_ans_str_tbl[KEY_DIR_7][a], c+sel_btn_pos_tbl[g,1]/2, d+KEY_DIR_10, 9 );

			// The active view gets an extra frame 6 pixels larger on each side, whether or not the
			// row has focus.
			if( a == app.selEqu ){
				window_draw( app, c-6, d-6, sel_btn_pos_tbl[g,1]+KEY_DIR_SC_UP, 82, SYS_KEY_BUTTON_ON, 11, 100 );
			}
			sys_key_req( KEY_DIR_20+a, c, d, sel_btn_pos_tbl[g,1], 70, ((1) & 0xFFFF), ((2) & 0xFFFF) );
		}

		if( app.selEqu == 0 ){
			menu_narabi_draw( app );
		} else {
			menu_tactics_draw( app );
		}

	}


	private void menu_senryaku_ret( GameLib app ){
		int	a;

		// While an effect runs, back only sets menu_ret_snd_cancel_flg. A nonzero genCnt is
		// cleared first, so one back press closes a pending sub-state before the screen.
		if( app.efe_draw_flg == 0 )
		{
			if( app.genCnt != 0 )
			{
				app.genCnt = ((0) & 0xFFFF);
			} else {
				if( app.btl_jump == 0 )
				{
					// delegate_idx is saved before the child's return handler runs; it changes
					// only if that handler popped a menu with kill_menu. Only then is main menu
					// state restored here.
					a = delegate_idx;
					if( app.selEqu == 0 )
					{
						menu_narabi_ret( app );
					}
					else
					{
						menu_tactics_ret( app );
					}
					if( a != delegate_idx )
					{
						app.image_ptn[1] = get_ply_ptn( app, app.scr_hensu[269+0] );
						app.sftKeyChg2 = ((0) & 0xFFFF);

						app.selMnu = ((7) & 0xFFFF);
						sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 );
						app.selSys = ((0) & 0xFFFF);
						app.selGrp = ((0) & 0xFFFF);
						app.selOpt = ((0) & 0xFFFF);
					}
				}
				else
				{
					// After a jump in from battle, the battle selection and status display are
					// restored and the menu closes directly, without returning to the main menu.
					app.btl_jump = ((0) & 0xFFFF);
					app.sftKeyChg = ((0) & 0xFFFF);
					app.sftKeyChg2 = ((6) & 0xFFFF);
					sel_ctrl_sub_init( app, 0, app.selBtlBk, 4, 1, 1 );
					app.ply_stat_draw_flg = ((1) & 0xFFFF);

					app.sync_time = ((8*10) & 0xFFFF);
					app.ply_stat_draw_flg = ((2) & 0xFFFF);

					shared_data.key_spr_not_draw = ((1) & 0xFFFF);
					shared_data.sys_window_flg = (shared_data.sys_window_flg | KEY_DIR_18);
					menu_bup_sub_img_del( app );
					kill_menu();
				}

				app.menu_title = "MENU";
			}
		} else {
			menu_ret_snd_cancel_flg = ((1) & 0xFFFF);
		}
	}



	//////////////////////////////////////////
	// メニュー画面　ＳＹＳＴＥＭ
	//////////////////////////////////////////

	private void menu_sys_init( GameLib app ){
		int a;

		app.sftKeyChg = ((3) & 0xFFFF);

		app.selSys = ((0) & 0xFFFF);
		app.selGrp = ((0) & 0xFFFF);
		app.selOpt = ((0) & 0xFFFF);

		// The game phase and BGM number are saved before the system sub-screens can change them.
		app.bk_gamPha = app.gamPha;
		app.bk_bgm = shared_data.bgm_no;

		app.genCnt = ((0) & 0xFFFF);
		app.ttlDsp = ((0) & 0xFFFF);

		// ttlDsp becomes 1 if any of the five save entries built by save_item_make has a nonzero
		// first value. It enables button 1 in ctrl and draw.
		save_item_make( app );
		for( a = 0; a < 5; a++ )
		{
			if( app.sav_tmp_dat[a][0] != 0 )
			{
				app.ttlDsp = ((1) & 0xFFFF);
				break;
			}
		}

		sel_ctrl_sub_init( app, 1, app.selSys, 5, 1, 1 );
		gpg_key_init( app );
		add_menu(new Delegate( menu_sys_ctrl ), new Delegate( menu_sys_draw ), new Delegate( menu_sys_ret ));
	}



	private void menu_sys_ctrl( GameLib app ){
		int	b;
		int	a;

		a = 0;

		if( app.efe_draw_flg == 0 )
		{
			// genCnt 0 means the five-icon row has focus; a nonzero genCnt means the two-answer
			// question is shown.
			if( app.genCnt == 0 )
			{
				gpg_key_ctrl( app );
			}
			if( (app.joyCnt & 1225L) == 0 )
			{
				if( app.genCnt == 0 )
				{
					if( (app.joyTrg & (0x7C000L | 0x38000L)) != 0 )
					{
						b = get_sc_key_idx( app.joyTrg & (0x7C000L | 0x38000L) );
						// A touch sets a=1 whether or not it moved the cursor, so touching an icon
						// selects it at once.
						if( app.selSys != b )
						{
							app.selSys = b;
							sel_ctrl_sub_init( app, 1, app.selSys, 5, 1, 1 );
							a = 1;
						}
						else
						{
							a = 1;
						}
					}
				} else {
					if( (app.joyTrg & (0x8000L | 0x4000L)) != 0 ){
						b = get_sc_key_idx( app.joyTrg & (0x8000L | 0x4000L) );
						if( app.selAsk != b )
						{
							app.selAsk = b;
							// In the question, touching a different answer with touch_mode 0 only
							// moves the cursor with a sound; otherwise the touch confirms.
							if( touch_mode == 0 )
							{
								snd_req_sub( app, KEY_DIR_8, 1 );
							}
							else
							{
								a = 1;
							}
						}
						else
						{
							a = 1;
						}
					}
				}
			}

			if( (app.joyTrg & _KEY_DIR_SELECT) != 0 || a != 0 )
			{
				// Button 1 needs ttlDsp, and button 0 needs scr_hensu[261] to be zero; these match
				// the dimmed buttons in draw.
				if( app.selSys != 1 || app.ttlDsp != 0 )
				{
					if( app.selSys != 0 || app.scr_hensu[261] == 0 )
					{
						snd_req_sub( app, KEY_DIR_9, 1 );
						if( app.genCnt == 0 )
						{
							// Buttons 0 to 3 open their sub-screens through the table; button 4
							// opens the question with answer 0 preselected.
							if( app.selSys < 4 )
							{
								app.not_flip_cnt = ((1) & 0xFFFF);
								app.selMnu = KEY_DIR_SC_UP + app.selSys;

								Delegate[] d = new Delegate[4]{
									new Delegate( menu_save_init ),
									new Delegate( menu_load_init ),
									new Delegate( menu_rireki_init ),
									new Delegate( menu_option_init )
								} ;
								d[app.selSys](app);

							} else {

								app.selAsk = ((0) & 0xFFFF);
								app.genCnt = ((1) & 0xFFFF);

							}
						} else {
							// A nonzero answer starts effect 14; answer 0 closes the question. The
							// effect's completion is handled in the else branch below.
							if( app.selAsk != 0 )
							{
								efe_set( app, 10+ 4, 10, 0, 0, (0 & 0xFFFF) );
							}
							else
							{
								app.genCnt = ((0) & 0xFFFF);
							}
						}
					}
				}
			} else if( app.genCnt == 0 ){
				app.selSys = sel_ctrl( app );

			} else if( (app.joyCnt & 192L) != 0 ){

				app.selAsk = ((app.selAsk+1 & 1) & 0xFFFF);
				snd_req_sub( app, KEY_DIR_8, 1 );
			}
		} else {
			disp_efe_ctrl( app );
			// Bit 128 marks the effect as finished.
			if( (app.efe_draw_flg & 128) != 0 ){
				app.efe_draw_flg = ((0) & 0xFFFF);
				if( app.selEqu == 1 ){
					app.selEqu = ((0) & 0xFFFF);
				} else {
					// For a battle jump, btl_shouhi_agp_num is added to kakin_hensu element 0,
					// written with data_idx_save_short, and then zeroed, so it is applied once.
					// All menus then close and gamPha becomes 5.
					if( app.btl_jump != 0 && app.btl_shouhi_agp_num != 0 ){
						sint_add( app, app.kakin_hensu, 0, app.btl_shouhi_agp_num );
						data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
						kakin_point_update( app );

						app.btl_shouhi_agp_num = ((0) & 0xFFFF);
					}

					kill_menu_ret_all( app );
					app.gamPha = ((5) & 0xFFFF);

				}
			}
		}
	}


	private void menu_sys_draw( GameLib app ){
		int	c;
		int	d;
		int	b;
		int	a;
		int e;

		if( app.genCnt == 0 ){
			for( a = 0; a < 5; a++ ){
				// Icons step 160 pixels across and alternate height: icon 3 sits at x 570, y
				// 181+KEY_DIR_16.
				c = 90+a*160;
				d = 181+(a % 2)*KEY_DIR_16;

				b = 100;
				if( a == app.selSys && app.sys_save[KEY_DIR_17] != 0 )
				{
					b = icade_col_par_get();
				}

				e = 14+a;
				// Disabled buttons have their alpha scaled by KEY_DIR_ANA_ALL/100 and touch id 0,
				// so they cannot be touched. An open dialog removes every touch id.
				if( ( (a == 1 && app.ttlDsp == 0) ||
					  (a == 0 && app.scr_hensu[261] != 0)) ){
					b = b*KEY_DIR_ANA_ALL/100;
					e = ((0) & 0xFFFF);
				}

				if( app.dialogFlg != 0 ){
					e = ((0) & 0xFFFF);
				}

				draw_menu_icon_button( app, fld_menu_idx_tbl[KEY_DIR_SC_UP+a] ,c, d, 100, ((e) & 0xFFFF), 100, b, 0, (0 & 0xFFFF), (0 & 0xFFFF), (0 & 0xFFFF) );
			}
			gpg_key_draw( app );
		} else {
			sel_window_draw( app, 8, 205, menu_sel_str_tbl[4], menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, (0 & 0xFFFF) );
		}

		if( app.efe_draw_flg != 0 ){
			efe_draw( app );
		}
	}


	private void menu_sys_ret( GameLib app ){

		// Same ordering as the strategy return handler: an effect blocks back, and an open
		// question closes first. Unlike that handler, this one always pops the menu itself.
		if( app.efe_draw_flg == 0 ){
			if( app.genCnt != 0 ){
				app.genCnt = ((0) & 0xFFFF);

			} else {
				if( app.btl_jump == 0 ){
					app.sftKeyChg2 = ((0) & 0xFFFF);
					sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 );
					app.selSys = ((0) & 0xFFFF);
					app.selGrp = ((0) & 0xFFFF);
					app.selOpt = ((0) & 0xFFFF);
				} else {
					app.btl_jump = ((0) & 0xFFFF);
					app.sftKeyChg = ((0) & 0xFFFF);
					app.sftKeyChg2 = ((6) & 0xFFFF);
					sel_ctrl_sub_init( app, 0, app.selBtlBk, 4, 1, 1 );
					app.ply_stat_draw_flg = ((1) & 0xFFFF);

					app.sync_time = ((8*10) & 0xFFFF);
					app.ply_stat_draw_flg = ((2) & 0xFFFF);
					shared_data.key_spr_not_draw = ((1) & 0xFFFF);
					shared_data.sys_window_flg = (shared_data.sys_window_flg | KEY_DIR_18);
					menu_bup_sub_img_del( app );
				}

				app.menu_title = "MENU";
				kill_menu();
			}
		} else {
			menu_ret_snd_cancel_flg = ((1) & 0xFFFF);

		}
	}








	//////////////////////////////////////////
	// メニュー画面　ショップ
	//////////////////////////////////////////

	private void menu_kakin_init( GameLib app ){

		// selSys is stashed in selOptSta so the return handler can restore it when the shop
		// closes.
		app.selOptSta = app.selSys;
		app.selGrp = ((0) & 0xFFFF);
		app.selSys = ((0) & 0xFFFF);
		app.itemIdx = ((0) & 0xFFFF);
		app.itemIdxSta = ((0) & 0xFFFF);

		app.sftKeyChg = ((4) & 0xFFFF);
		app.sftKeyChg2 = ((0) & 0xFFFF);
		app.player_max = (sbyte)((player_num_get( app )) & 0xFF);

		kakin_sel_ctrl_init( app, 0 );

		app.kakin_shop_flg = ((1) & 0xFFFF);
		app.gatya_event_flg = ((0) & 0xFFFF);

		app.cptDrw |= 0x4000000;

		add_menu(new Delegate( menu_kakin_ctrl ),
				new Delegate( menu_kakin_draw ),
				new Delegate( menu_kakin_ret ));
		app.selEqu = ((0) & 0xFFFF);
		app.menu_title = "ＳＨＯＰ";

		// The two images loaded into slots KEY_DIR_SHARP and 58 are deleted by menu_kakin_ret on
		// exit.
		image_ptn_set_name_png( app, "set", KEY_DIR_SHARP, sys03_ptn, 391, KEY_DIR_6, KEY_ALL_WORK_IDX );
		image_ptn_set_name_png( app, "set", ((58) & 0xFFFF), sys04_ptn, 394, KEY_DIR_12, KEY_ALL_WORK_IDX );

		app.koukoku_buy_chk = ((0) & 0xFFFF);
		// -1 is stored so any real point value compares as different.
		app.bk_kakin_point = -1;

		app.sub_cock_draw_cancel_flg = ((1) & 0xFFFF);

	}


	private void menu_kakin_ctrl( GameLib app ){
		// All shop input and state changes go through kakin_chk_ctrl; the return handler calls it
		// too.
		kakin_chk_ctrl( app );
	}


	private void menu_kakin_draw( GameLib app ){

		app.cptDrw |= 0x4000000;

		if( app.kakin_shop_flg == 1 && app.selSys == 0 )
		{
			app.sftKeyChg = ((3) & 0xFFFF);
		}

	}


	private void menu_kakin_ret( GameLib app ){

		kakin_chk_ctrl( app );
		menu_ret_snd_cancel_flg = ((1) & 0xFFFF);
		// The shop closes only after kakin_chk_ctrl has set kakin_shop_flg to 99; any other back
		// press leaves it open.
		if( app.kakin_shop_flg == 99 )
		{
			app.selOpt = ((1) & 0xFFFF);
			app.kakin_shop_flg = ((0) & 0xFFFF);
			app.selSys = app.selOptSta;
			image_delete( app, KEY_DIR_SHARP );
			image_delete( app, 58 );
			sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 );
			app.sub_cock_draw_cancel_flg = ((0) & 0xFFFF);
			kill_menu();
		}

	}


	//////////////////////////////////////////
	// 戦闘チェック
	//////////////////////////////////////////

	private void bcombo_data_init( GameLib app ){
	}


private void bcom_name_set( GameLib app, int chr_no, int bcom_idx ){

	}

	private int bcom_set_max_get( GameLib app, int chr ){

		int a = 0;
		return a;
	}

	private int bcom_parts_set_max_get( GameLib app, int chr, int combo_no ){

		int a = 0;

		return a;
	}

	private void bcname_data_get( GameLib app, int chr_no, int bcon_idx ){
	}

	private void bskill_data_chk( GameLib app ){
	}

	private int combo_cost_get( GameLib app, int chr, int combo_sel ){
		int	a;

		a = 0;

		return a;

	}

	private void combo_setumei_draw( GameLib app, int chr, int combo_sel, int x, int y ){
	}


	///////////////////////////////////////////////////

	private int combo_skill_use_chk( GameLib app, int chr, int skl_no ){

		int a = 0;
		return a;
	}






	/////////////////////////////////////////////////////
	// 使用できる魔法を持ってくる
	/////////////////////////////////////////////////////

	private void magic_list_set( GameLib app, int mag_chr, int zoku, int mode ){
		int	a;

		// The list is rebuilt from empty, in ascending skill index order, and have_item_list_max
		// ends as the count.
		app.have_item_list_max = ((0) & 0xFFFF);
		for( a = 0; a < 87; a++ ){
			// Bit a+1 of the character's ownership bitfield in scr_hensu, which starts at
			// 602+mag_chr*KEY_DIR_1, marks skill a as owned.
			if( sint_bit_get( app, app.scr_hensu, 602+mag_chr*KEY_DIR_1, KEY_DIR_1, a+1 ) != 0 ){ // 持っている
				// Skills whose column 2 value is KEY_DIR_SC_UP or more are included only when mode
				// is nonzero.
				if( skill_data_tbl[a][2] < KEY_DIR_SC_UP || mode != 0 ){	// 必殺技チェック
					// Column 1 is an element bitmask tested with 1<<(zoku-1); for zoku 3, the mask
					// is 4.
					if( ( (skill_data_tbl[a][1] & (1 << (zoku-1) )) != 0 && a < 87) || (zoku == 5 && a >= 87) ){
						// A skill passes if zoku is the character's first element slot, or mode is
						// 1. Otherwise, zoku must match one of the three other slots, and that
						// slot's level (840, 848 or 856 plus mag_chr) must reach column 6 of the
						// skill table.
						if( a >= 87 || zoku == app.scr_hensu[864+mag_chr*4] || mode == 1 ||	// レベル足りてる
								( (zoku == app.scr_hensu[865+mag_chr*4] && app.scr_hensu[840+mag_chr] >= skill_data_tbl[a][6]) ||
								  (zoku == app.scr_hensu[866+mag_chr*4] && app.scr_hensu[848+mag_chr] >= skill_data_tbl[a][6]) ||
								  (zoku == app.scr_hensu[867+mag_chr*4] && app.scr_hensu[856+mag_chr] >= skill_data_tbl[a][6]) ) ){
							app.have_item_list[app.have_item_list_max++] = (short)a;
						}
					}
				}
			}
		}
	}


	///////////////////////////////////////////////////////
	// Ｂ武
	///////////////////////////////////////////////////////

	private void bcombo_name_input_init( GameLib app, int chr, int idx ){
	}



	private int get_now_bcombo_max( GameLib app ){
		return 3;
	}



	private int get_now_bcombo_parts_max( GameLib app ){
		return 4;
	}




	private void menu_bcombo_init( GameLib app ){
	}



	private void menu_bcombo_ctrl( GameLib app ){
	}



	private void menu_bcombo_draw( GameLib app ){
	}



	private void menu_bcombo_ret( GameLib app ){
	}


	///////////////////////////////////////////////////////

	private void menu_zukan_init( GameLib app ){
		int	b, a;

		app.itemIdx = ((0) & 0xFFFF);
		app.itemIdxSta = ((0) & 0xFFFF);
		app.have_item_list_max = ((0) & 0xFFFF);
		app.genCnt = ((0) & 0xFFFF);
		app.selAsk = ((0) & 0xFFFF);

		app.selGrp = ((0) & 0xFFFF);

		app.zukan_draw_chg_time = ((0) & 0xFFFF);
		// -1 in the group table means no monster is loaded yet.
		app.zukan_monster_group_tbl[0] = -1;

		b = mon_zukan_narabi_tbl.Length;

		a = 0;
		// Every table entry produces exactly one row, so have_item_list_max ends equal to the
		// table length. Rows stay -1 unless a check below fills them.
		for( ; a < b; a++ ){
			app.have_item_list[app.have_item_list_max] = -1;
			app.shop_price_list[app.have_item_list_max] = ((0) & 0xFFFF);

			// Values below -1 are always kept, with no name. A monster is kept if its bit id*2 in
			// the scr_flg block at 1601 is set. shop_price_list flags it when its bit id*2+1 is
			// still clear.
			if( mon_zukan_narabi_tbl[a] < -1 ||
				byte_bit_get( app, app.scr_flg, 1601, 100, mon_zukan_narabi_tbl[a]*2 ) != 0 ){
				app.have_item_list[app.have_item_list_max] = mon_zukan_narabi_tbl[a];
				if( mon_zukan_narabi_tbl[a] > -1 ){
					app.menu_one_page_data[app.have_item_list_max] = monster_name_tbl[mon_zukan_narabi_tbl[a]];
					if( byte_bit_get( app, app.scr_flg, 1601, 100, mon_zukan_narabi_tbl[a]*2+1 ) == 0 ){
						app.shop_price_list[app.have_item_list_max] = ((1) & 0xFFFF);
					}
				}
			} else if( monster_zukan_info( app, mon_zukan_narabi_tbl[a] ) != 0 ){
				app.have_item_list[app.have_item_list_max] = mon_zukan_narabi_tbl[a];
				app.menu_one_page_data[app.have_item_list_max] = monster_name_tbl[mon_zukan_narabi_tbl[a]];
			}
			app.have_item_list_max++;
		}
		app.itemIdx = app.scr_hensu[3570];
		app.itemIdxSta = app.itemIdx;
		// The first visible row is pulled back so six rows fill the page: with 40 rows and a saved
		// cursor of 38, the start becomes 34.
		if( app.itemIdxSta+6 >= app.have_item_list_max ){
			app.itemIdxSta = app.have_item_list_max-6;
		}
		// genCnt 5 delays loading the monster image by five frames; ctrl counts it down.
		if( app.have_item_list[app.itemIdx] >= 0 ){
			app.genCnt = ((5) & 0xFFFF);
		}
		drag_button_init( 0, 1, 373, 61, app.have_item_list_max, 6, 1, app.itemIdxSta );

		app.sub_cock_draw_cancel_flg = ((1) & 0xFFFF);
		a = 0;
		_cam = new Vector3((float)zukan_cam_tbl[a,0],(float)zukan_cam_tbl[a,1],(float)zukan_cam_tbl[a,2]);
		_rot = Quaternion.Euler((float)zukan_cam_tbl[a,3],(float)zukan_cam_tbl[a,4],(float)zukan_cam_tbl[a,5]);
		field_of_view = (float)zukan_cam_tbl[a,6];

		add_menu(new Delegate( menu_zukan_ctrl ), new Delegate( menu_zukan_draw ), new Delegate( menu_zukan_ret ));
	}


	private void menu_zukan_ctrl( GameLib app ){
		int	a;
		int	b;
		int	c;
		int	d;

		c = 0;
		d = 0;
		if( app.efe_draw_flg == 0 ){
			if( (app.joyCnt & 1225L) == 0 &&
				( app.joyTrg & 0x700000L) != 0 ){
				// The three action buttons map to selAsk 0 to 2 by subtracting 6 from the key
				// index.
				app.selAsk = get_sc_key_idx( app.joyTrg & 0x700000L )-6;
				c = 1;
			}

			if( (app.joyTrg & _KEY_DIR_SELECT) != 0 )
			{
				d = 1;
			}

			// b keeps the cursor from before this frame so a move can be detected below.
			b = app.itemIdx;
			if( (app.joy & _KEY_DIR_ANA_ALL3) != 0 && drag_button_stat_chk( 0 ) == 0 ){
				// Analog scrolling moves the page start and keeps the cursor at the same offset
				// within the page.
				a = app.itemIdx-app.itemIdxSta;
				analog_item_start_idx_move( app, 2, 228, 264, 74, ((0) & 0xFFFF), app.have_item_list_max, ((6) & 0xFFFF), ((1) & 0xFFFF), ref app.itemIdxSta );
				app.itemIdx = app.itemIdxSta+a;
				drag_button_idx_chk( 0, app.itemIdxSta );
			} else {
				app.itemIdx = item_list_ctrl( app, app.itemIdx, app.itemIdxSta, 0, 6, 0 );
			}
			// Extra cursor handling runs only if nothing moved this frame, no drag is active, the
			// list has focus, and none of the joy bits in 192 are held.
			if( b == app.itemIdx && drag_button_stat_chk( 0 ) == 0 && app.selGrp == 0 &&
				(app.joy & 192L) == 0 ){
				item_csr_ctrl( app, 6, app.have_item_list_max, 1 );
				drag_button_idx_chk( 0, app.itemIdxSta );
			}

			if( drag_button_stat_chk( 0 ) == 0 ){
				// A cursor move drops the old image. For a real monster, it loads the monster
				// data, restarts the five-frame delay, and sets bit id*2+1 so the entry is marked
				// as viewed.
				if( b != app.itemIdx ){
					zukan_mon_img_del( app, 0 );
					if( app.have_item_list[ app.itemIdx ] > -1 ){
						app.zukan_monster_group_tbl[0] =  app.have_item_list[app.itemIdx];
						monster_set( app, -1 );
						app.genCnt = ((5) & 0xFFFF);
						if( byte_bit_get( app, app.scr_flg, 1601, 100, app.have_item_list[app.itemIdx]*2+1 ) == 0 ){
							byte_bit_set( app, app.scr_flg, 1601, 100, app.have_item_list[app.itemIdx]*2+1, 1 );
						}

					} else {
						app.genCnt = ((0) & 0xFFFF);
					}
				} else if( c != 0 || (app.selGrp != 0 &&  d != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0)){
					if( app.selAsk == 0 ){
						snd_req_sub( app, KEY_DIR_9, 1 );
						b = 0;
						// Searches forward from the row after the cursor for a flagged row, then
						// wraps to the start. With flags at rows 3 and 10 and the cursor on 10, it
						// lands on 3. If none is found, nothing moves.
						a = app.itemIdx+1;
						for( ; a < app.have_item_list_max; a++ ){
							if( app.shop_price_list[a] != 0 ){
								b = 1;
								break;
							}
						}
						if( b == 0 ){
							a = 0;
							for( ; a < app.itemIdx; a++ ){
								if( app.shop_price_list[a] != 0 ){
									b = 1;
									break;
								}
							}
						}
						if( b != 0 ){
							app.itemIdx = ((a) & 0xFFFF);
							app.itemIdxSta = ((app.itemIdx) & 0xFFFF);
							if( app.itemIdxSta+6 > app.have_item_list_max ){
								app.itemIdxSta = app.have_item_list_max-6;
							}
							drag_button_idx_chk( 0, app.itemIdxSta );
							app.not_flip_cnt = ((1) & 0xFFFF);
							zukan_mon_img_del( app, 0 );
							if( app.have_item_list[ app.itemIdx ] > -1 ){
								app.zukan_monster_group_tbl[0] =  app.have_item_list[app.itemIdx];
								monster_set( app, -1 );
								app.genCnt = ((5) & 0xFFFF);
								if( byte_bit_get( app, app.scr_flg, 1601, 100, app.have_item_list[app.itemIdx]*2+1 ) == 0 ){
									byte_bit_set( app, app.scr_flg, 1601, 100, app.have_item_list[app.itemIdx]*2+1, 1 );
								}
							}
						}

					} else if( app.selAsk == 1 ){
						snd_req_sub( app, KEY_DIR_9, 1 );
						zukan_mon_img_del( app, 0 );
						b = app.mon_zukan_atama_tbl_max;
						a = 0;
						// Finds the first entry of mon_zukan_atama_tbl greater than the cursor,
						// wrapping to entry 0 when none is. The search relies on ascending order.
						for( ; a < b; a++ ){
							if( app.itemIdx < app.mon_zukan_atama_tbl[a] ){
								break;
							}
						}
						if( a == b ){
							a = ((0) & 0xFFFF);
						}
						app.itemIdx = ((app.mon_zukan_atama_tbl[a]) & 0xFFFF);
						app.itemIdxSta = ((app.itemIdx) & 0xFFFF);
						if( app.itemIdxSta+6 > app.have_item_list_max ){
							app.itemIdxSta = app.have_item_list_max-6;
						}
						drag_button_idx_chk( 0, app.itemIdxSta );

						app.not_flip_cnt = ((1) & 0xFFFF);
					} else if( app.have_item_list[app.itemIdx] > -1 &&
								 app.zukan_monster_dat_tbl[5] != -1 ){
						snd_req_sub( app, KEY_DIR_9, 1 );
						app.zukan_jump_flg = (byte)(1+seisoku_point_tbl[app.zukan_monster_dat_tbl[5],2]);
						app.zukan_map_new_flg = ((1) & 0xFFFF);
						app.genFlg = ((0) & 0xFFFF);
						menu_zukan_map_init( app );
					}
				} else if( app.selGrp == 0 ){
					// From the list, bit 0x80 enters the button row at button 2 and bit 0x40
					// enters it at button 0. Within the row, stepping past either end returns
					// focus to the list.
					if( (app.joyTrg & 0x00080) != 0 ){
						app.selGrp = ((1) & 0xFFFF);
						app.selAsk = ((2) & 0xFFFF);

						snd_req_sub( app, KEY_DIR_8, 1 );
					} else if( (app.joyTrg & 0x00040) != 0 ){
						app.selGrp = ((1) & 0xFFFF);
						app.selAsk = ((0) & 0xFFFF);

						snd_req_sub( app, KEY_DIR_8, 1 );
					}
				} else {
					if( (app.joyTrg & 0x00080) != 0 ){
						if( app.selAsk == 0 ){
							app.selGrp = ((0x0000) & 0xFFFF);
						} else {
							app.selAsk--;
						}
						snd_req_sub( app, KEY_DIR_8, 1 );
					} else if( (app.joyTrg & 0x00040) != 0 ){
						if( app.selAsk == 2 ){
							app.selGrp = ((0x0000) & 0xFFFF);
						} else {
							app.selAsk++;
						}
						snd_req_sub( app, KEY_DIR_8, 1 );
					}
				}
			} else {
				// While a drag is active, a pending image load is cancelled.
				app.genCnt = ((0) & 0xFFFF);
			}

			if( app.genCnt != 0 ){
				app.genCnt--;
				if( app.genCnt == 0 ){
					if( app.zukan_monster_group_tbl[0] == 999 ){
						zukan_mon_img_get( app, app.zukan_monster_dat_tbl[0], 0,
										 (float)(1.4),
										 (float)(1.4),
										 (float)(1.0) );
					} else if( app.zukan_monster_group_tbl[0] == 999 ||
							 app.zukan_monster_group_tbl[0] == 999 ||
							 app.zukan_monster_group_tbl[0] == 999 ){
						zukan_mon_img_get( app, app.zukan_monster_dat_tbl[0], 0,
									   (float)(1.0),
									   (float)(1.0),
									   (float)(1.0) );
					} else {
						// When hanten_emy_chk is nonzero, the monster is drawn with a negative x
						// scale of -1.5, which mirrors it.
						if( hanten_emy_chk( app.zukan_monster_dat_tbl[0] >= 0 ?  app.zukan_monster_dat_tbl[0] & 0xFF : -1) != 0 ){
							zukan_mon_img_get( app, app.zukan_monster_dat_tbl[0], 0,
										   (float)(-1.5),
										   (float)(1.5),
										   (float)(1.0) );
						} else {
							zukan_mon_img_get( app, app.zukan_monster_dat_tbl[0], 0,
										   (float)(1.5),
										   (float)(1.5),
										   (float)(1.0) );
						}
					}

					// The camera x and y come from zukan_mon_cam_tbl, indexed by the low byte of
					// monster data slot 0.
					_cam.x = zukan_mon_cam_tbl[app.zukan_monster_dat_tbl[0] >= 0 ?  app.zukan_monster_dat_tbl[0] & 0xFF : -1,0];
					_cam.y = zukan_mon_cam_tbl[app.zukan_monster_dat_tbl[0] >= 0 ?  app.zukan_monster_dat_tbl[0] & 0xFF : -1,1];

					if( (app.zukan_monster_dat_tbl[KEY_DIR_7] & 0x04000) != 0 ||
						(app.zukan_monster_group_tbl[0] >= 999 && app.zukan_monster_group_tbl[0] < 999)){
						btl_obj_animation_req( 9, emy_anime_name_tbl[2], (float)(0), 0 );	// 待機でストップ
						obj_ani_end_set( app, 9, emy_anime_name_tbl[0] );	// ループアニメ
					}
				}
			}
		} else {
			// While an effect plays, only the effect advances; bit 128 marks it as finished and
			// clears the flag.
			disp_efe_ctrl( app );
			if( (app.efe_draw_flg & 128) != 0 ){
				app.efe_draw_flg = ((0) & 0xFFFF);
			}
		}
	}
}
