/*
 * Holds four groups of code: an item-count routine, equipment checks, a screen-effect trio, and
 * readers for script bytes. item_chk keeps item counts as bytes in app.scr_flg, or adds weapon
 * entries. It leaves a status code in scr_flg[2] and resets app.item_chk_cnt to 1. efe_set writes
 * an effect's parameters into app fields. efe_draw paints from those fields, and disp_efe_ctrl
 * counts efe_draw_time down, finishes the effect at zero and may chain the next effect through
 * efe_wait_set. efe_set must run before the other two, because they read only what it stored.
 */
using UnityEngine;

// ゲーム用システム

public partial class gameSystem {
	/// <summary>
	/// The amount comes from app.item_chk_cnt, not from a parameter. Non-weapon counts live in
	/// scr_flg[720 + num], or in scr_flg[600 + num - 465] for numbers from 465 up. For example,
	/// item 470 uses scr_flg[605]. The return is 1 or 0, and scr_flg[2] receives 0, 1 or 2 (empty,
	/// held, full). Because item_chk_cnt is reset to 1 on exit, callers must set it before each
	/// call.
	/// </summary>
	int item_chk(GameLib app, int num, int flg) {
		// item_chk_cnt個分の処理を行う
		// flg 0:所持数から減算(0以下になったら削除)
		// flg 1:所持数へ加算(上限で止まる)
		// flg 2:所持数の確認(足りなければ戻り値0)
		// flg 3:加算できるかの確認(上限を越すならscr_flg[2]が2)
		// flg 4:flg 1と同じ
		// 戻り値 1:成功 0:失敗

		int wi;
		int ret_no = -1;
		int cir;
		int scr_add;
		// item_event_name keeps the incoming number for range tests and name lookups, while num
		// may be replaced below and then rebased into a slot index.
		int item_event_name = num;
		int cflg;
		int opt_ret;
		int ret = 1;
		int have_stat = 0;
		// The cap is 99 by default. For items 260 to 464 it is lowered by the result of
		// get_have_item_num, so a result of 4 gives a cap of 95.
		int max = 99;
		short[] tbl_param = new short[8];
		short[] cur_work = new short[10];
		scr_add = 720;

		// Taking the number from scr_hensu[302] also clears that slot, so a stored number is used
		// only once.
		if ( flg == 1 || flg == 4 ) { // 0なら[302]の値を使う
			if ( num == 0 ) {
				num = app.scr_hensu[302];
				app.scr_hensu[302] = 0;
			}
		}
		if ( num >= 260 && num < 465 ) {
			max = 99 - get_have_item_num( app, item_event_name, 2, 0 );
		}

		// This rebases num into the second count area at scr_flg[600].
		if ( num >= 465 ) { // 別領域
			scr_add = 600;
			num -= 465;
		}

		if ( flg == 1 || flg == 4 ) {
			// A count of zero or less changes nothing here, but the status code is still computed
			// below.
			if ( app.item_chk_cnt > 0 ) {
				// The item is registered in the list when its count slot is empty or the list
				// lacks it. Only numbers below 100 or from 465 up are registered; 100 to 464 never
				// are.
				if ( app.scr_flg[scr_add + num] == 0 || have_item_list_chk( app, item_event_name ) == 0 ) { // 登録なし ( 装備品は登録しない )
					if ( item_event_name < 100 || item_event_name >= 465 ) {
						have_item_list_add( app, item_event_name );
					}
				}
				if ( item_event_name >= 100 && item_event_name < 260 ) { // 装備品なら
					// The number of weapons added is clamped to the free weapon slots. For
					// example, holding 28 of a maximum 30 and adding 5 gives cir = 2.
					cir = app.item_chk_cnt;
					if ( ( get_have_wep_num( app ) + cir ) > get_now_wep_have_max( app ) ) { // MAX以上になったら
						cir = get_now_wep_have_max( app ) - get_have_wep_num( app ); // 残りの装備品
					}

					// cur_work snapshots the incoming weapon parameters. Each iteration restores
					// them, so values written by wep_yusen_option_set in one pass do not leak into
					// the next weapon.
					for ( wi = 0; wi < app.tbox_wep_param.Length; wi++ ) {
						cur_work[wi] = app.tbox_wep_param[wi];
					}
					for ( cflg = 0; cflg < cir; cflg++ ) { // 最大所持数まで
						for ( wi = 0; wi < 8; wi++ ) {
							tbl_param[wi] = 0;
						}
						for ( wi = 0; wi < app.tbox_wep_param.Length; wi++ ) {
							app.tbox_wep_param[wi] = cur_work[wi];
						}

						// When tbox_wep_param[0] is nonzero, its eight entries from index 2 seed
						// tbl_param; otherwise tbl_param stays all zero.
						if ( app.tbox_wep_param[0] != 0 ) {
							for ( wi = 0; wi < 8; wi++ ) {
								tbl_param[wi] = app.tbox_wep_param[2 + wi];
							}
						}

						opt_ret = wep_yusen_option_set( app, item_event_name, tbl_param, 0 );

						// A nonzero result from wep_yusen_option_set writes its parameters back
						// and sets [0] to 1, so the weapon is added with parameters.
						if ( opt_ret != 0 ) {
							for ( wi = 0; wi < 8; wi++ ) {
								app.tbox_wep_param[2 + wi] = tbl_param[wi];
							}
							app.tbox_wep_param[0] = 1;
						}

						if ( app.tbox_wep_param[0] != 0 ) {
							// Entries 1 through 9 are passed as the parameter array. The other
							// branch passes an empty array.
							ret_no = add_have_wep_item( app, item_event_name, 0, new short[] {
								app.tbox_wep_param[1], app.tbox_wep_param[2], app.tbox_wep_param[3], app.tbox_wep_param[4], app.tbox_wep_param[5], app.tbox_wep_param[6], app.tbox_wep_param[7], app.tbox_wep_param[8], app.tbox_wep_param[9]
							} );
						} else {
							ret_no = add_have_wep_item( app, item_event_name, 0, new short[] {
							} );
						}
					}
					// When no weapon was added, ret_no is still -1, so tbox_wep_idx becomes 0.
					app.tbox_wep_param[0] = 0;
					app.tbox_wep_idx = (short)( ret_no + 1 );

				} else {
					// The slot is read through & 255 because scr_flg holds sbyte values. For
					// example, 95 held plus 10 added gives 105, which is clamped to 99.
					cir = ( app.scr_flg[scr_add + num] & 255 ) + app.item_chk_cnt;
					if ( cir > max ) {
						cir = max; // 最大値を越しているか
					}
					app.scr_flg[scr_add + num] = (sbyte)cir;
				}
			}
		} else if ( flg == 0 ) {
			if ( app.item_chk_cnt > 0 ) {
				// Weapons 100 to 259 are never subtracted here. Only other items reduce their byte
				// count.
				if ( item_event_name < 100 || item_event_name >= 260 ) { // 装備品以外
					cir = ( app.scr_flg[scr_add + num] & 255 ) - app.item_chk_cnt;

					// Reaching zero or below clears the slot. The list is reset only for numbers
					// it tracks (below 100 or from 465 up).
					if ( cir <= 0 ) {
						app.scr_flg[scr_add + num] = 0;
						if ( item_event_name < 100 || item_event_name >= 465 ) {
							have_item_list_reset( app );
						}
					} else {
						// The clamp also applies on subtraction, because max may have been lowered
						// for items 260 to 464.
						if ( cir > max ) {
							cir = max; // 最大値を越しているか
						}
						app.scr_flg[scr_add + num] = (sbyte)cir;
					}
				}
			}
		}

		// Every mode except the checks 2 and 3 (including values outside 0 to 4) sets chrMakChk, a
		// name code and scr_hensu[288].
		if ( flg != 2 && flg != 3 ) {
			app.chrMakChk = true;
			if ( item_event_name >= 100 && item_event_name < 260 ) {
				// ret_no is 0 or more only after add mode has added at least one weapon; otherwise
				// code_put_work_str[0] keeps its old value.
				if ( ret_no >= 0 ) {
					app.code_put_work_str[0] = get_have_wep_name_code( app, ret_no, 1 );
				}
			} else {
				app.code_put_work_str[0] = item_nam_tbl[item_event_name];
			}
			// cflg stops at the first item_base_tbl entry above the item, or at 6. If the item
			// lies between entries 2 and 3, scr_hensu[288] becomes (2 << 8) | (item -
			// item_base_tbl[2]).
			for ( cflg = 0; cflg < 6; cflg++ ) {
				if ( item_event_name < item_base_tbl[cflg] ) {
					break;
				}
			}
			app.scr_hensu[288] = (short)( ( ( cflg - 1 ) << 8 ) | ( item_event_name - item_base_tbl[cflg - 1] ) );
		}

		// Weapon status is based on the total number of weapons held, not on this particular item.
		// Holding none makes the return 0.
		if ( item_event_name >= 100 && item_event_name < 260 ) { // 装備品なら
			cir = get_have_wep_num( app );

			if ( cir >= get_now_wep_have_max( app ) ) {
				have_stat = 2;
			} else if ( cir > 0 ) {
				have_stat = 1;
			} else {
				ret = 0;
			}

			wi = cir;
			// Modes 2 and 3 fail when fewer weapons are held than item_chk_cnt.
			if ( flg == 2 || flg == 3 ) {
				if ( wi < app.item_chk_cnt ) {
					ret = 0;
				}
			}
		} else {
			// The status uses the signed byte. After mode 0 empties a slot, the return is 0 even
			// though the removal happened.
			if ( app.scr_flg[scr_add + num] >= max ) {
				have_stat = 2;
			} else if ( app.scr_flg[scr_add + num] > 0 ) {
				have_stat = 1;
			} else {
				ret = 0;
			}
			wi = app.scr_flg[scr_add + num];
			// Mode 2 fails on a short count. Mode 3 only raises the status to 2 when adding would
			// pass max, and leaves the return as already set.
			if ( flg == 2 && wi < app.item_chk_cnt ) {
				ret = 0;
			} else if ( flg == 3 && ( ( app.scr_flg[scr_add + num] + app.item_chk_cnt ) > max ) ) {
				have_stat = 2;
			}
		}
		app.scr_flg[2] = (sbyte)have_stat;
		app.item_chk_cnt = 1;
		return ret;
	}

	void draw_item_bar_sub(GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht) {
	}
	void cur_disp(GameLib app, int x, int y, int wh, int ht, int mode) {
	}

	void tr_gauge_add(GameLib app, int add, int idx) {
	}

	/// <summary>
	/// Routes by item number: below 260 to the weapon check, 260 to 357 to the armor check, and the
	/// rest to ace_soubi_chk. Each returns 1 on a match, else 0.
	/// </summary>
	int chr_soubi_chk(GameLib app, int idx, int item_no) {
		int ret = 0;
		if ( item_no < 260 ) {
			ret = chr_wep_chk( app, idx, item_no );
		} else if ( item_no < 358 ) {
			ret = chr_amr_chk( app, idx, item_no );
		} else {
			ret = ace_soubi_chk( app, idx, item_no );
		}
		return ret;
	}

	int chr_wep_chk(GameLib app, int idx, int wep_no) {
		int ret = 0;
		// In battle only indices below btl_ply_max are checked. Outside battle any idx is used to
		// read scr_hensu[269 + idx], whose value offsets into the equipped-weapon block at 514.
		if ( !app.battle_flg || idx < app.btl_ply_max ) {
			if ( app.scr_hensu[514 + app.scr_hensu[269 + idx]] == wep_no ) {
				ret++;
			}
		}
		return ret;
	}

	int chr_amr_chk(GameLib app, int idx, int amr_no) {
		int ret = 0;
		// Works the same way as chr_wep_chk, but reads the armor block starting at scr_hensu[522].
		if ( !app.battle_flg || idx < app.btl_ply_max ) {
			if ( app.scr_hensu[522 + app.scr_hensu[269 + idx]] == amr_no ) {
				ret++;
			}
		}
		return ret;
	}

	/// <summary>
	/// Stores one effect's parameters. efe_draw_time and efe_draw_st_time start equal, which
	/// disp_efe_ctrl uses to detect the first tick.
	/// </summary>
	void efe_set(GameLib app, int flg, int time, int spd, int bg, int key_wait) {
		// Durations are doubled, so a time of 4 gives 8 ticks.
		time = time * 2;

		// For these two flags, spd and bg are an x and y on screen. 9999 gives the fixed 480 and
		// 320, and 9998 gives the centre of character v2_scr_chr minus the scroll position.
		if ( flg == KEY_DIR_SC_UP || flg == 11 ) {
			if ( spd == 9999 ) {
				spd = 480;
			} else if ( spd == 9998 ) {
				spd = app.gchr_x[app.v2_scr_chr] + ( app.gchr_atr_size_x[app.v2_scr_chr] / 2 ) - app.scr_now_x;
			}
			if ( bg == 9999 ) {
				bg = 320;
			} else if ( bg == 9998 ) {
				bg = app.gchr_y[app.v2_scr_chr] + ( app.gchr_atr_size_y[app.v2_scr_chr] / 2 ) - app.scr_now_y;
			}
		}
		app.efe_draw_flg = flg;
		app.efe_draw_st_time = app.efe_draw_time = time;
		app.efe_draw_spd = spd;
		app.efe_draw_next_bg = bg;
		// A bg of 9 is replaced by scr_hensu[1090]. This test runs after the position substitution
		// above.
		if ( bg == 9 ) {
			app.efe_draw_next_bg = app.scr_hensu[1090];
		}

		app.efe_draw_key_wait = key_wait;

		int i;
		// Each row gets a random negative start and a speed that carries it to 1048 within the
		// duration. The speed is scaled by KEY_DIR_18, and efe_draw divides that scale back out.
		if ( flg == 5 || flg == 4 ) {
			for ( i = 0; i < KEY_DIR_18; i++ ) {
				app.efe_draw_slide_x[i] = (short)( -( KEY_DIR_26 + ( srnd( app ) % KEY_DIR_16 ) * 5 ) );
				app.efe_draw_slide_spd[i] = (short)( ( 1048 - app.efe_draw_slide_x[i] ) * KEY_DIR_18 / time );
			}
		} else if ( flg == KEY_DIR_6 || flg == KEY_DIR_5 ) {
			for ( i = 0; i < KEY_DIR_2; i++ ) {
				app.efe_draw_slide_x[i] = (short)( -8 * i );
				app.efe_draw_slide_spd[i] = (short)( 1440 / time );
			}
			for ( i = KEY_DIR_2; i < KEY_DIR_18; i++ ) {
				app.efe_draw_slide_x[i] = (short)( -128 + 8 * ( i - KEY_DIR_2 ) );
				app.efe_draw_slide_spd[i] = (short)( 1440 / time );
			}
		} else if ( flg == KEY_DIR_SC_UP || flg == 11 ) {
			// The stored spd and bg are zeroed, but the local values still feed the rates. time is
			// held at 1 or more for the divisions. efe_para_fix gets per-tick rates in shifted
			// fixed point for the top, bottom, left and right bands.
			app.efe_draw_spd = app.efe_draw_next_bg = 0;
			if ( time <= 0 ) {
				time = 1;
			}
			app.efe_para_fix[0] = ( bg << KEY_DIR_SC_UP ) / time;
			app.efe_para_fix[1] = ( ( screen_height - bg ) << KEY_DIR_SC_UP ) / time;
			app.efe_para_fix[2] = ( spd << KEY_DIR_SC_UP ) / time;
			app.efe_para_fix[3] = ( ( screen_width - spd ) << KEY_DIR_SC_UP ) / time;
		} else if ( flg == KEY_DIR_7 ) {
			// Per-tick zoom change in 16.16 fixed point, from the current layer_zoom[1] to
			// spd/100. For example, going from 1.0 to 150 over 10 ticks gives 3276 per tick. The
			// start zoom goes in efe_para_fix[0], the same two fields that case 21 reads.
			app.efe_draw_next_bg = (int)( ( ( spd / 100f ) - layer_zoom[1] ) *65536f / time );
			app.efe_para_fix[0] = (int)(layer_zoom[1] * 65536f );
		}
	}

	// 画面効果の描画
	void efe_draw(GameLib app) {
		// Elapsed ticks are efe_draw_st_time - efe_draw_time. Once disp_efe_ctrl ORs 128 into the
		// flag, no case matches and nothing is drawn.
		int i, j, k, x, y, w;
		int h_offs = 640; // 高さ
		int v_offs = 960; // 幅

		x = 0;
		y = 0;
		w = 166;

		// With a screen offset, drawing starts at the negative offset and spans the real screen
		// size instead of the 960 by 640 defaults.
		if ( screen_ofx != 0 ) {
			x = -screen_ofx;
			v_offs = screen_width;
		}

		if ( screen_ofy != 0 ) {
			y = -screen_ofy;
			h_offs = screen_height;
		}


		if ( app.gamPha == KEY_DIR_20 ) {
			str_canvas_flush();
		}

		switch ( app.efe_draw_flg ) {
		case 10:
		case 1: // 点滅
			w = screen_height;
			// Fills on two of every spd*2 values of time/2. With spd 3 the screen is lit for 4 of
			// every 12 ticks. The fill height is screen_height, not h_offs.
			if ( ( ( app.efe_draw_time / 2 ) % ( app.efe_draw_spd * 2 ) ) < 2 ) {
				__setColor( app, col_tbl[app.efe_draw_next_bg] );
				_fillRect( x, y, v_offs, w );
			}
			app.map_rewrite_flg = ( byte )1;
			break;

		case 2: // 縦幕
			__setColor( app, 0 );
			// Bar width shrinks from v_offs/12 - 2 by spd per tick and stops at 0. With 960 it
			// starts at 78, and the 12 bars are right-aligned at 20-pixel steps.
			k = ( v_offs / 12 ) - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_spd - 2;
			if ( k < 0 ) {
				k = 0;
			}
			if ( app.efe_draw_next_bg != 0 ) {
				h_offs = app.efe_draw_next_bg;
			}
			for ( i = 0; i < 12; i++ ) {
				_fillRect( x + ( ( i * 20 ) + 20 - k ), y, k, h_offs );
			}
			app.map_rewrite_flg = ( byte )1;
			break;
		case 3: // 縦幕
			__setColor( app, 0 );
			// Bars grow from 2 by spd per tick up to v_offs/12. A nonzero efe_draw_next_bg limits
			// their height.
			k = ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_spd + 2;
			if ( k > ( v_offs / 12 ) ) {
				k = v_offs / 12;
			}
			if ( app.efe_draw_next_bg != 0 ) {
				h_offs = app.efe_draw_next_bg;
			}
			for ( i = 0; i < 12; i++ ) {
				_fillRect( x + ( i * 20 ), y, k, h_offs );
			}
			app.map_rewrite_flg = ( byte )1;
			break;

		case 5: // 横スダレ
			for ( i = 0; i < KEY_DIR_18; i++ ) {
				__setColor( app, 0 );
				// Rows are 20 pixels apart. j is each row's leading edge, which advances by its
				// own speed and is drawn with a stepped tip of short rectangles.
				j = app.efe_draw_slide_x[i] + 8 + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] / KEY_DIR_18;

				_fillRect( x + j, i * 20, 8, 2 );
				_fillRect( x + j, i * 20 + 2, KEY_DIR_2, 3 );
				_fillRect( x + j, i * 20 + 5, KEY_DIR_10, 3 );
				_fillRect( x + j, i * 20 + 8, KEY_DIR_18, 4 );

				_fillRect( x + j, i * 20 + KEY_DIR_SC_UP, KEY_DIR_10, 3 );
				_fillRect( x + j, i * 20 + KEY_DIR_1, KEY_DIR_2, 3 );
				_fillRect( x + j, i * 20 + KEY_DIR_4, 8, 2 );

				_fillRect( app.efe_draw_slide_x[i], x + i * 20, 8 + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] / KEY_DIR_18, 20 );
			}
			break;
		case 4: // 横スダレ
			for ( i = 0; i < KEY_DIR_18; i++ ) {
				__setColor( app, 0 );
				j = app.efe_draw_slide_x[i] + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] / KEY_DIR_18;

				_fillRect( x + j - 8, i * 8, 8, 1 );
				_fillRect( x + j - 16, i * 8 + 1, 16, 1 );
				_fillRect( x + j - 24, i * 8 + 2, 24, 1 );
				_fillRect( x + j - 32, i * 8 + 3, 32, 1 );
				_fillRect( x + j - 24, i * 8 + 4, 24, 1 );
				_fillRect( x + j - 16, i * 8 + 5, 16, 1 );
				_fillRect( x + j - 8, i * 8 + 6, 8, 1 );

				_fillRect( x + j, i * 8, ( v_offs - j ) >= 0 ? ( v_offs - j ) : 0, 8 );
			}
			break;

		case 6: // ブラインド横
			__setColor( app, 0 );

			// The band count is screen_height/40 rounded up. Band j appears once more than j ticks
			// have passed, and its thickness is 1 + 2*(elapsed - j) capped at KEY_DIR_6. At
			// elapsed 3, bands 0, 1 and 2 are 5, 3 and 1 thick. Each band is drawn from the top
			// and mirrored from the bottom.
			i = ( screen_height + 39 ) / 40;
			for ( j = 0; j < i; j++ ) {
				if ( ( 1 + app.efe_draw_st_time - app.efe_draw_time ) <= j ) {
					break;
				}
				k = ( 1 + ( 1 + app.efe_draw_st_time - app.efe_draw_time - j - 1 ) * 2 );
				if ( k > KEY_DIR_6 ) {
					k = KEY_DIR_6;
				}
				y = ( 1 + app.efe_draw_st_time - app.efe_draw_time - 1 );
				if ( y > 14 ) {
					y = 14;
				}

				_fillRect( x, -screen_ofy + 14 + j * KEY_DIR_6 - y, v_offs, k );
				_fillRect( x, 640 + screen_ofy - 6 - j * KEY_DIR_6 - y, v_offs, k );
			}
			break;

		case 8: // アイリスアウト
			__setColor( app, 0 );
			// 7864320 is 120 * 65536, so the border shrinks from 120 to 0. For example, with
			// st_time 20 and time 10, k is 60. The top and bottom bands come first, then the side
			// columns between them.
			k = app.efe_draw_time * ( 7864320 / app.efe_draw_st_time ) / 65536;
			for ( i = 0; i < 2; i++ ) {
				_fillRect( x, 0, v_offs, k );
				_fillRect( x, 640 - k, v_offs, k );
			}
			for ( i = 0; i < 2; i++ ) {
				_fillRect( x, k, k, ( 640 - ( k << 1 ) ) );
				_fillRect( x + v_offs - k, k, k, ( 640 - ( k << 1 ) ) );
			}

			app.map_rewrite_flg = ( byte )1;
			break;

		case 9: // アイリスイン
			__setColor( app, 0 );
			// Same border as case 8, but it grows from 0 to 120 with elapsed ticks.
			k = ( app.efe_draw_st_time - app.efe_draw_time ) * ( 7864320 / app.efe_draw_st_time ) / 65536;

			for ( i = 0; i < 2; i++ ) {
				_fillRect( x, 0, v_offs, k );
				_fillRect( x, 640 - k, v_offs, k );
			}
			for ( i = 0; i < 2; i++ ) {
				_fillRect( x, k, k, ( 640 - ( k << 1 ) ) );
				_fillRect( x + v_offs - k, k, k, ( 640 - ( k << 1 ) ) );
			}

			app.map_rewrite_flg = ( byte )1;
			break;

		case 11: // 指定位置へ絞り
		case 12:
			__setColor( app, 0 );

			// Flag 11 scales the bands by the remaining ticks, so they shrink; flag 12 scales by
			// elapsed ticks, so they grow. The +1 keeps them from starting at zero.
			if ( app.efe_draw_flg == 12 ) {
				j = app.efe_draw_st_time - app.efe_draw_time;
			} else {
				j = app.efe_draw_time;
			}
			j++;
			i = (int)( app.efe_para_fix[1] * j / 4096f );
			k = (int)( app.efe_para_fix[3] * j / 4096f );

			_fillRect( x, y, v_offs, (int)( app.efe_para_fix[0] * j / 4096f ) );
			_fillRect( x, h_offs - i, v_offs, i );
			_fillRect( x, y, (int)( app.efe_para_fix[2] * j / 4096f ), h_offs );
			_fillRect( x + ( v_offs - k ), y, k, h_offs );
			break;

		case 13: // フェードイン/アウト単発
		case 14:
			if ( app.efe_draw_flg == 13 ) {
				// The integer division runs first. With st_time 10 the step is 25, so the alpha
				// peaks at 250, and a st_time above 255 gives 0. Flag 13 fades from dark toward
				// clear and flag 14 the reverse. alpha_mode is set only around the fill.
				i = 255 / app.efe_draw_st_time * app.efe_draw_time;
			} else {
				j = app.efe_draw_st_time - app.efe_draw_time;
				i = 255 / app.efe_draw_st_time * j;
				if ( i > 255 ) {
					i = 255;
				}
			}
			shared_data.alpha_mode = 2;
			if ( app.efe_draw_next_bg != 0 ) {
				h_offs = app.efe_draw_next_bg;
			}
			fillRectRGB( x, y, v_offs, h_offs, ( 0 << 24 ) | ( ( i & 255 ) << KEY_DIR_10 ), 0, 1 );
			shared_data.alpha_mode = 0;
			i3d_flush( app );
			break;
		case 15: // 白
		case 16:
			if ( app.efe_draw_flg == 15 ) {
				// Works like cases 13 and 14, but fills white under alpha_mode 1.
				i = 255 / app.efe_draw_st_time * app.efe_draw_time;
			} else {
				j = app.efe_draw_st_time - app.efe_draw_time;
				i = 255 / app.efe_draw_st_time * j;
				if ( i > 255 ) {
					i = 255;
				}
			}
			shared_data.alpha_mode = 1;
			if ( app.efe_draw_next_bg != 0 ) {
				h_offs = app.efe_draw_next_bg;
			}
			fillRectRGB( x, y, v_offs, h_offs, ( 0xffffff | ( ( i & 255 ) << KEY_DIR_10 ) ), 0, 1 );
			shared_data.alpha_mode = 0;
			i3d_flush( app );
			break;

		case 17: // 明滅
		case 18:
			// The value passed to sin_get runs from 0 toward 180 over the duration, and
			// efe_draw_spd scales the result into an alpha. Flag 17 uses efe_draw_next_bg as the
			// RGB colour; flag 18 uses white.
			i = 180 / app.efe_draw_st_time * ( app.efe_draw_st_time - app.efe_draw_time );
			i = app.efe_draw_spd * sin_get( i ) / 65536;

			if ( app.efe_draw_flg == 17 ) {
				shared_data.alpha_mode = 2;
				j = ( ( app.efe_draw_next_bg >> 0 ) & 255 & 255 ) | ( ( ( app.efe_draw_next_bg >> 8 ) & 255 & 255 ) << 8 ) | ( ( ( app.efe_draw_next_bg >> 16 ) & 255 & 255 ) << 16 ) | ( ( i & 255 ) << KEY_DIR_10 );
			} else {
				shared_data.alpha_mode = 1;
				j = ( 0xffffff | ( ( i & 255 ) << KEY_DIR_10 ) );
			}
			fillRectRGB( x, y, v_offs, h_offs, j, 0, 1 );
			shared_data.alpha_mode = 0;
			i3d_flush( app );
			break;

		case 20: // 左右から閉じる
			__setColor( app, 0 );

			// Even rows grow in from the left and odd rows from the right edge, mirrored at x +
			// v_offs. Their width gains slide_spd each tick, with 8- and 4-pixel steps at the
			// leading edge.
			for ( i = 0; i < KEY_DIR_18; i += 2 ) {
				if ( i < KEY_DIR_2 ) {
					_fillRect( app.efe_draw_slide_x[i], x + ( i * KEY_DIR_6 ), ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] + 8, 7 );
					_fillRect( app.efe_draw_slide_x[i], x + ( i * KEY_DIR_6 ) + 7, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] + 4, 7 );
					_fillRect( app.efe_draw_slide_x[i], x + ( i * KEY_DIR_6 ) + 14, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i], 6 );
				} else {
					_fillRect( app.efe_draw_slide_x[i], x + ( i * KEY_DIR_6 ), ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i], 6 );
					_fillRect( app.efe_draw_slide_x[i], x + ( i * KEY_DIR_6 ) + 6, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] + 4, 7 );
					_fillRect( app.efe_draw_slide_x[i], x + ( i * KEY_DIR_6 ) + KEY_DIR_SC_DN, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] + 8, 7 );
				}
			}
			for ( i = 1; i < KEY_DIR_18; i += 2 ) {
				if ( i < KEY_DIR_2 ) {
					_fillRect( ( x + v_offs + ( app.efe_draw_slide_x[i] * -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] ) - 8, i * KEY_DIR_6, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] + 8, 7 );
					_fillRect( ( x + v_offs + ( app.efe_draw_slide_x[i] * -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] ) - 4, i * KEY_DIR_6 + 7, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] + 4, 7 );
					_fillRect( x + v_offs + ( app.efe_draw_slide_x[i] * -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i], i * KEY_DIR_6 + 14, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i], 6 );
				} else {
					_fillRect( x + v_offs + ( app.efe_draw_slide_x[i] * -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i], i * KEY_DIR_6, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i], 6 );
					_fillRect( x + v_offs + ( app.efe_draw_slide_x[i] * -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] - 4, i * KEY_DIR_6 + 6, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] + 4, 7 );
					_fillRect( x + v_offs + ( app.efe_draw_slide_x[i] * -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] - 8, i * KEY_DIR_6 + KEY_DIR_SC_DN, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[i] + 8, 7 );
				}
			}
			break;
		case 19: // 左右へ開く
			__setColor( app, 0 );

			// The reverse of case 20: each row's width starts near the full span and loses
			// slide_spd per tick.
			for ( i = 0; i < KEY_DIR_18; i += 2 ) {
				if ( i < KEY_DIR_2 ) {
					_fillRect( x + app.efe_draw_slide_x[i], i * KEY_DIR_6, v_offs + KEY_ALL_WORK_IDX - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] + 8, 7 );
					_fillRect( x + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 7, v_offs + KEY_ALL_WORK_IDX - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] + 4, 7 );
					_fillRect( x + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 14, v_offs + KEY_ALL_WORK_IDX - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i], 6 );
				} else {
					_fillRect( x + app.efe_draw_slide_x[i], i * KEY_DIR_6, v_offs + KEY_ALL_WORK_IDX - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i], 6 );
					_fillRect( x + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 6, v_offs + KEY_ALL_WORK_IDX - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] + 4, 7 );
					_fillRect( x + app.efe_draw_slide_x[i], i * KEY_DIR_6 + KEY_DIR_SC_DN, v_offs + KEY_ALL_WORK_IDX - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] + 8, 7 );
				}
			}
			for ( i = 1; i < KEY_DIR_18; i += 2 ) {
				if ( i < KEY_DIR_2 ) {
					_fillRect( ( x - 120 + app.efe_draw_slide_x[i] * -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i], i * 20, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i], 7 );
					_fillRect( ( x - 120 + app.efe_draw_slide_x[i] * -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] + 4, i * 20 + 7, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] - 4, 7 );
					_fillRect( ( x - 120 + app.efe_draw_slide_x[i] * -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] + 8, i * 20 + 14, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] - 8, 6 );
				} else {
					_fillRect( ( x - 120 + app.efe_draw_slide_x[i] * -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] + 8, i * 20, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] - 8, 6 );
					_fillRect( ( x - 120 + app.efe_draw_slide_x[i] * -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] + 4, i * 20 + 6, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i] - 4, 7 );
					_fillRect( ( x - 120 + app.efe_draw_slide_x[i] * -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i], i * 20 + KEY_DIR_SC_DN, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[i], 7 );
				}
			}
			break;

		case 21: // ズームシーン中
			// Nothing is drawn. The zoom moves linearly from the start in efe_para_fix[0] by
			// efe_draw_next_bg per elapsed tick.
			layer_zoom[1] = ( app.efe_para_fix[0] / 65536f ) + ( app.efe_draw_next_bg / 65536f ) * ( app.efe_draw_st_time - app.efe_draw_time );
			break;
		case 22: // 画像のコマ送り
			// Each image frame lasts two ticks. Frames 0 to 2 draw nothing; frames 3 to 10 show
			// eight cells from a two-column sheet, scaled to cover the screen. After that the
			// screen is filled black.
			i = ( app.efe_draw_st_time - app.efe_draw_time ) / 2;
			if ( i < 3 ) {
				// 何もしない
			} else if ( i < 11 ) {
				i -= 3;
				SprReqSubF( shared_data.all_img[25], x, y, ( ( i % 2 ) * SYS_KEY_BUTTON_ON ), ( ( i / 2 ) * 128 ), SYS_KEY_BUTTON_ON, 128, 0, 0, ( v_offs + 2 ) / 256f, ( h_offs + 2 ) / 128f, 0, -1, 0, 100, 100 );
			} else {
				__setColor( app, 0 );
				_fillRect( 0, 0, 960, 640 );
			}
			break;

		} // switch 
	}

	// 画面効果の時間とフラグの管理
	bool disp_efe_ctrl(GameLib app) {
		// Call once per tick. The start test runs before the decrement, so it fires on the first
		// call only. For the flags listed, it clears scr_flg[59] and clears scr_flg[177] if it is
		// 2. The return is true only on the tick where the time reaches exactly zero.
		bool ret = false;

		if ( app.efe_draw_time == app.efe_draw_st_time ) { // 開始時
			if ( app.efe_draw_flg == 2 || app.efe_draw_flg == 4 || app.efe_draw_flg == 8 || app.efe_draw_flg == 11 || app.efe_draw_flg == 13 || app.efe_draw_flg == 15 || app.efe_draw_flg == 19 ) {
				app.scr_flg[59] = 0;
				if ( app.scr_flg[177] == 2 ) {
					app.scr_flg[177] = 0;
				}
			}
		}

		app.efe_draw_time--;

		if ( app.efe_draw_time == 0 ) {
			ret = true;

			// For these flags the end sets not_flip_cnt and scr_flg[59] to 1, or scr_flg[59] to 3
			// for flag 16.
			if ( app.efe_draw_flg == 3 || app.efe_draw_flg == 6 || app.efe_draw_flg == 5 || app.efe_draw_flg == 9 || app.efe_draw_flg == 12 || app.efe_draw_flg == 14 || app.efe_draw_flg == 16 || app.efe_draw_flg == 20 || app.efe_draw_flg == 22 ) {
				app.not_flip_cnt = 1;

				if ( app.efe_draw_flg != 16 ) {
					app.scr_flg[59] = 1;
				} else {
					app.scr_flg[59] = 3;
				}
			} else if ( app.efe_draw_flg == KEY_DIR_7 ) {
				// Setting the final zoom directly discards any drift left by the per-tick float
				// steps of case 21.
				layer_zoom[1] = app.efe_draw_spd / 100f;
				if ( app.efe_draw_spd == 100 ) {
					zoom_normal_flg = 1;
				}
			}
			app.efe_draw_flg = ( app.efe_draw_flg | 128 ); // 終了済み

			if ( app.game_end_flg <= 1 ) { // ゲーム終了フラグ
				// Wait chain: ending phase 1 moves to phase 2 and makes any pending warp, where an
				// x of -1 means none. If scr_hensu[6] is 0 it then starts phase 3, which replaces
				// efe_draw_flg. Ending phase 3 clears the phase and the flag.
				if ( app.efe_wait_pha == 1 ) {
					app.efe_wait_pha = 2;
					if ( app.efe_wait_worp_x != -1 ) {
						chara_worp( app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki );
						app.efe_wait_worp_x = -1;
					}
					if ( app.scr_hensu[6] == 0 ) {
						efe_wait_set( app, 3 );
					}
				} else if ( app.efe_wait_pha == 3 ) {
					app.efe_wait_pha = 0;
					app.efe_draw_flg = 0;
				}
				// The game switches to the requested phase. When the finished effect was 14, a
				// follow-up effect lasting 10 ticks starts.
				if ( app.efe_end_next_pha != 0 ) { // 指定したフェーズへ
					app.gamPha = app.efe_end_next_pha;
					app.efe_end_next_pha = -1;
					if ( ( app.efe_draw_flg & 127 ) == 14 ) {
						efe_set( app, KEY_DIR_SC_DN, 5, 0, 0, 0 );
					}
				}
			}
		}
		return ret;
	}

	void efe_wait_set(GameLib app, int pha) {
		int x, y;
		// When scr_hensu[290] is above 0, the list from scr_hensu[291] is searched backwards for
		// plyIdx, and the index found selects which v2_scr scroll and offset to use. Otherwise the
		// position comes from v2_scr_chr and the main scroll.
		if ( app.scr_hensu[290] > 0 ) {
			int ii;
			int idx = app.plyIdx;
			ii = app.scr_hensu[290];
			for ( ; ii >= 0; ii-- ) {
				if ( app.scr_hensu[291 + ii] == idx ) {
					break;
				}
			}
			x = app.gchr_x[idx] - app.v2_scr_x[ii] + KEY_DIR_16 + app.v2_scr_ofs_x[ii];
			y = app.gchr_y[idx] - app.v2_scr_y[ii] + KEY_DIR_16 + app.v2_scr_ofs_y[ii];
		} else {
			x = app.gchr_x[app.v2_scr_chr] - app.scr_now_x + KEY_DIR_16;
			y = app.gchr_y[app.v2_scr_chr] - app.scr_now_y + KEY_DIR_16;
		}

		// Phase 1 and phase 3 both start an effect and record the phase. Phase 4 starts the same
		// effect as phase 1 without setting a phase, and other values start nothing.
		switch ( pha ) {
		case 1:
			efe_set( app, KEY_DIR_SC_UP, 4, x, y, 0 );
			app.efe_wait_pha = 1;
			break;
		case 3:
			efe_set( app, 11, 4, x, y, 0 );
			app.efe_wait_pha = 3;
			break;
		case 4:
			efe_set( app, KEY_DIR_SC_UP, 4, x, y, 0 );
			break;
		} // switch 
	}

	bool isScrLabelData(GameLib app, int idx) {
		bool ret = false;

		if ( idx >= 0 && idx < 171238 ) {
			// The two bytes are read unsigned; a label is the pair 255 then 252.
			if ( ( app.scr_data[idx] & 255 ) == 255 && ( app.scr_data[idx + 1] & 255 ) == 252 ) {
				ret = true;
			}
		}

		return ret;
	}

	/// <summary>
	/// Reads a little-endian unsigned 16-bit value, so bytes 0x34 and 0x12 give 0x1234. An index
	/// out of range returns 0, the same as a stored zero.
	/// </summary>
	int getScrShortData(GameLib app, int idx) {
		int ret = 0;
		if ( idx >= 0 && idx < 171238 ) {
			ret = app.scr_data[idx] & 255;
			ret |= ( ( app.scr_data[idx + 1] & 255 ) << 8 );
		}
		return ret;
	}

	/// <summary>
	/// Both this method and delete_eve_field_map_tbl leave eve_field_map_tbl null.
	/// </summary>
	void init_eve_field_map_tbl(GameLib app) {
		eve_field_map_tbl = null;
	}
	void delete_eve_field_map_tbl(GameLib app) {
		if ( eve_field_map_tbl != null ) {
			eve_field_map_tbl = null;
		}
	}
}
