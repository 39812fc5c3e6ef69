/*
 * Keeps a per-screen scroll state for one or two views, draws each view's map layers, characters
 * and overlays, and draws an inset mini map by temporarily re-pointing the live scroll fields at a
 * small viewport. The live scroll fields on GameLib serve one view at a time: gctrl_v2_scr_push
 * copies a screen's stored arrays into them, drawing and scrolling run, and gctrl_v2_scr_pop
 * writes them back, so each push must be paired with a pop for the same index. The rest resets map
 * and player work at map start, places players, builds bullet slots and wraps character sprite
 * drawing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public partial class gameSystem {

	#region カメラ制御
	/// <summary>
	/// Draws a mini map at screen point (x, y), szx by szy wide, centred on the view's character.
	/// It saves every scroll field it touches, rebuilds a small viewport, renders and flushes the
	/// map there, adds character and opponent markers, then restores all saved fields so the
	/// caller's scroll state is unchanged afterwards.
	/// </summary>
	void		mini_map_write( GameLib app , int x , int y , int szx , int szy ) {
		// Does nothing when more than one screen is active; scr_hensu[290] is the same value that
		// bounds the per-screen loop in gctrl_v2_ctrl_draw.
		if ( app.scr_hensu[290] != 0 ) {
			return;
		}
		int			dis_size_x = app.scr_put_size_x;
		int			dis_size_y = app.scr_put_size_y;
		int[]		v2_scr_ofs_x = new int[2];
		int[]		v2_scr_ofs_y = new int[2];
		int			scr_store;
		int			mw_view_x;
		int			mw_view_y;
		int			mot_scr_now_x;
		int			mot_scr_now_y;
		int			mot_scr_put_dot_size_x;
		int			mot_scr_put_dot_size_y;
		int			bk_scr_max_x , bk_scr_max_y , bk_scr_min_x , bk_scr_min_y , bk_add_scr_x , bk_add_scr_y , bk2_add_scr_x , bk2_add_scr_y;
		int			bk_scr_x , bk_scr_y ;

		v2_scr_ofs_x[0]			= app.v2_scr_ofs_x[0];
		v2_scr_ofs_y[0]			= app.v2_scr_ofs_y[0];
		v2_scr_ofs_x[1]			= app.v2_scr_ofs_x[1];
		v2_scr_ofs_y[1]			= app.v2_scr_ofs_y[1];
		scr_store				= app.next_sroll_init;
		mw_view_x				= app.view_x;
		mw_view_y				= app.view_y;
		mot_scr_now_x			= app.scr_now_x;
		mot_scr_now_y			= app.scr_now_y;
		mot_scr_put_dot_size_x	= app.scr_put_dot_size_x;
		mot_scr_put_dot_size_y	= app.scr_put_dot_size_y;
		bk_scr_max_x			= app.scr_max_x;
		bk_scr_max_y			= app.scr_max_y;
		bk_scr_min_x			= app.scr_min_x;
		bk_scr_min_y			= app.scr_min_y;
		bk_add_scr_x			= app.add_scr_x;
		bk_add_scr_y			= app.add_scr_y;
		bk2_add_scr_x			= app.add_scr_x_work;
		bk2_add_scr_y			= app.add_scr_y_work;
		bk_scr_x				= app.scr_x;
		bk_scr_y				= app.scr_y;


		// Dot sizes use the factor 60, the same factor that turns positions into map cell indexes
		// in time_tama_make; for example szx = 5 gives a 300-dot-wide viewport.
		app.scr_put_size_x		= szx;
		app.scr_put_size_y		= szy;
		app.scr_put_dot_size_x	= szx * 60; 
		app.scr_put_dot_size_y	= szy * 60;
		app.add_scr_x			= app.add_scr_y = 0;
		app.add_scr_x_work		= app.add_scr_y_work = 0;
		// Centres the viewport on the character: with a 300-dot width and the character at x =
		// 1000, scr_now_x becomes 850.
		app.scr_now_x			= app.gchr_x[app.v2_scr_chr] - app.scr_put_dot_size_x / 2;
		app.scr_now_y			= app.gchr_y[app.v2_scr_chr] - app.scr_put_dot_size_y / 2;
		app.scr_x				= app.scr_now_x;
		app.scr_y				= app.scr_now_y;

		gctrl_scroll_base_pos_get( app , app.gchr_x[app.v2_scr_chr] , app.gchr_y[app.v2_scr_chr] );
		// Set before the scroll call so the viewport is set up from scratch rather than moved from
		// the previous frame; the caller's value comes back from scr_store at the end.
		app.next_sroll_init		= 1;
		gctrl_scroll_map( app , app.gchr_x[app.v2_scr_chr] , app.gchr_y[app.v2_scr_chr] , 0 , 0 , app.scr_put_size_x * 60 , app.scr_put_size_y * 60 , 1 );
		app.scr_x				= app.scr_now_x;
		app.scr_y				= app.scr_now_y;

		// Shifts all 2D output so the map lands at the mini map's origin; reset to 0 right after
		// so later draws are not shifted.
		shared_data.sys_2d_ofs_x = x - 1;
		shared_data.sys_2d_ofs_y = y - 1;
		gctrl_scr_map_write( app , 0 , 0 , 999 );
		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;

		// Sorts and sends the queued sprites now, so the map is drawn before the markers added
		// below.
		SprReqSort( 0 , shared_data.spr_req_cnt );
		SprReqTrans( 0 , shared_data.spr_req_cnt , 1 );

		int fx , fy;
		// The fill texture is cleared for the solid marker squares and then restored from this
		// copy.
		int fill_tex_bk2 = shared_data.fill_tex_no;

		fx = x + ( app.gchr_x[app.v2_scr_chr] - app.scr_x + KEY_DIR_16 ) / app.mini_map_zoom;
		fy = y + ( app.gchr_y[app.v2_scr_chr] - app.scr_y + KEY_DIR_16 ) / app.mini_map_zoom;
		// Blinks the marker: bit 2 of sysTim switches every 4 ticks between the coloured fill and
		// black.
		if ( ( app.sysTim >> 2 & 1 ) != 0 ) {
			shared_data.fill_tex_no	= -1;
			__setColor( app , 0xff19e7 );
		} else {
			__setColor( app , 0 );
			shared_data.fill_tex_no	= -1;
		}
		// A square 60/zoom dots wide, centred on the marker point; with mini_map_zoom 4 it is 15
		// wide and starts 7 dots left and up of fx, fy.
		_fillRect( fx - 60 / ( app.mini_map_zoom ) / 2 , fy - 60 / ( app.mini_map_zoom ) / 2 , 60 / ( app.mini_map_zoom ) , 60 / ( app.mini_map_zoom ) );

		__setColor(app, 0);
		shared_data.fill_tex_no		= fill_tex_bk2;
		// The opponent marker appears only when the current map number matches scr_hensu[3708].
		// Its cell position in 3709/3710 is scaled by 60 and must overlap the viewport before it
		// is drawn.
		if (app.mapNum == app.scr_hensu[3708]) {
			int		opponent_x , opponent_y , mpp_posx , mpp_posy;
			opponent_x	= app.scr_hensu[3709] * 60;
			opponent_y	= app.scr_hensu[3710] * 60;
			mpp_posx	= opponent_x - app.scr_x;
			mpp_posy	= opponent_y - app.scr_y;
			if ( mpp_posx + ( 60 / ( app.mini_map_zoom ) ) > 0 && mpp_posx < app.scr_put_dot_size_x &&
				mpp_posy + ( 60 / ( app.mini_map_zoom ) ) > 0 && mpp_posy < app.scr_put_dot_size_y ) {
				fx = x + ( mpp_posx ) / ( app.mini_map_zoom );
				fy = y + ( mpp_posy ) / ( app.mini_map_zoom );
				mini_map_obj_pos_draw( app , fx , fy , 60 / ( app.mini_map_zoom ) );
			}
		}
		// Restores the fields saved at the start. The screen offsets and put sizes come back last,
		// so nothing read during drawing sees half-restored values.
		app.next_sroll_init	= scr_store;
		app.view_x			= mw_view_x;
		app.view_y			= mw_view_y;
		app.scr_now_x			= mot_scr_now_x;
		app.scr_now_y			= mot_scr_now_y;
		app.scr_put_dot_size_x	= mot_scr_put_dot_size_x;
		app.scr_put_dot_size_y	= mot_scr_put_dot_size_y;
		app.scr_max_x			= bk_scr_max_x;
		app.scr_max_y			= bk_scr_max_y;
		app.scr_min_x			= bk_scr_min_x;
		app.scr_min_y			= bk_scr_min_y;
		app.add_scr_x			= bk_add_scr_x;
		app.add_scr_y			= bk_add_scr_y;
		app.add_scr_x_work		= bk2_add_scr_x;
		app.add_scr_y_work		= bk2_add_scr_y;
		app.scr_x				= bk_scr_x;
		app.scr_y				= bk_scr_y;

		app.v2_scr_ofs_x[0]		= v2_scr_ofs_x[0];
		app.v2_scr_ofs_y[0]		= v2_scr_ofs_y[0];
		app.v2_scr_ofs_x[1]		= v2_scr_ofs_x[1];
		app.v2_scr_ofs_y[1]		= v2_scr_ofs_y[1];
		app.scr_put_size_x		= dis_size_x;
		app.scr_put_size_y		= dis_size_y;
	}



	/// <summary>
	/// Per frame, runs the full draw sequence once per active screen, from index 0 to
	/// scr_hensu[290]. Each pass pushes that screen's scroll state, scrolls and draws, then pops
	/// it. Afterwards it draws the mini map, the split divider, the floor number and the
	/// front-layer objects.
	/// </summary>
	void		gctrl_v2_ctrl_draw( GameLib app ) {
		/* 主人公2人のときのDraw処理と片方の時のDraw処理を統一 */

		int i, fx, fy;
		top_draw_chr_init( app );
		
		/* 0から２画面目まで描く */
		for ( i = 0 ; i <= app.scr_hensu[290] ; ++i ) {
			app.v2_scr_idx = i;
			app.v2_scr_chr = app.scr_hensu[291+i];
			v2_scr_push( app , i ); /* スクロール系をi画面目用に変更 */

			// Clipping is turned off for this screen while layer 1 is zoomed or zoom_normal_flg is
			// set, and turned back on after the pass under the same condition.
			if ( layer_zoom[1] != 1 || zoom_normal_flg != 0 ) {
				clip_enable_flg = false;
			}
			// A single screen scrolls over the whole display. In split mode the call passes an x
			// offset and width of half the screen for every index.
			if ( app.scr_hensu[290] == 0 ) {
				gctrl_scroll_map( app , app.gchr_x[app.v2_scr_chr] , app.gchr_y[app.v2_scr_chr] , 0 , 0 , screen_width , screen_height , 0 );
			} else {
				gctrl_scroll_map( app , app.gchr_x[app.v2_scr_chr] , app.gchr_y[app.v2_scr_chr] ,
					screen_width / 2 , 0 , screen_width / 2 , screen_height , 0 );
			}
			mini_map_posi_w	= mini_map_posi;		/* 一番上のイベント番号を保存する*/
			
			// When scr_flg[59] is set, the layered drawing is skipped and only a 1×1 black
			// rectangle is filled.
			if ( app.scr_flg[ 59 ] == 0 ) {	/* 突進しっぱなしの場合は何もしない */
				// Map layers are interleaved with character passes in a fixed order: layer 0,
				// char_disp_sub2, layer 2, flush, cobweb, char_disp, layers 1 and 3,
				// char_disp_sub. Reordering changes which sprites cover which tiles.
				gctrl_scr_map_write( app , app.v2_scr_ofs_x[i] , app.v2_scr_ofs_y[i] , 0 );

				char_disp_sub2( app );	/* キャラ描画2 */
				gctrl_scr_map_write( app , app.v2_scr_ofs_x[i] , app.v2_scr_ofs_y[i] , 2 );
				SprReqSort(0,shared_data.spr_req_cnt);
					SprReqTrans(0,shared_data.spr_req_cnt,1);
				cobweb_draw( app );	/* トリック 指定画面後ろに蜘蛛の巣を描く */
				/* SQRキャラ描画ここから */

				char_disp( app );	/* キャラ描画 */
				
				gctrl_scr_map_write( app , app.v2_scr_ofs_x[i] , app.v2_scr_ofs_y[i] , 1 );	//.omoteは必要
				gctrl_scr_map_write( app , app.v2_scr_ofs_x[i] , app.v2_scr_ofs_y[i] , 3 );
				
				char_disp_sub( app );	/* キャラ描画 */
				/* SQRキャラ描画ここまで */
				
				if ( app.ply_next_pos_disp_x >= 0 && app.ply_next_pos_disp_y >= 0 && app.ply_next_talk_id != 9999 ) {
					// The next-position marker is converted from map to screen coordinates using
					// the scroll and map write offsets. It is drawn only when both coordinates are
					// non-negative and ply_next_talk_id is not 9999.
					fx	= app.ply_next_pos_disp_x - app.scr_x
						+ app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
					fy	= app.ply_next_pos_disp_y - app.scr_y
						+ app.map_write_ofy - screen_ofy;
					// The alpha steps through the 10 entries of mark_alpha_tbl, moving one entry
					// every 4 ticks.
					draw_ptn_sub2(app, 140, fx, fy + KEY_DIR_18, 100, 100, 0, 100 - mark_alpha_tbl[(int)app.sysTim / 4 % 10], 100, 0, 0, 0, 0, 0, 0 );
				}
				// With sys_flag_3gs set, the queue is flushed once with the flag cleared, and the
				// flag is then put back for later passes.
				if ( shared_data.sys_flag_3gs != 0 ) {
					/* 3Dパーティクルのあとの背景を描画するなら、指定を通常に戻して再描画 */
					int sys_flag_3gs_bk = shared_data.sys_flag_3gs;
					shared_data.sys_flag_3gs = 0;
					SprReqSort(0,shared_data.spr_req_cnt);
					SprReqTrans(0,shared_data.spr_req_cnt,1);
					shared_data.sys_flag_3gs = sys_flag_3gs_bk;
				}
				fukidasi_draw( app );	/* 吹出し専用関数 */
				
				map_top_obj_chk( app );
				map_top_obj_draw( app );
				/* トップに指定のキャラを描く */
				top_draw_chr_disp( app );
				SprReqSort(0,shared_data.spr_req_cnt);
					SprReqTrans(0,shared_data.spr_req_cnt,1);
				mini_map_posi	= -1;		/* ミニマップ初期化 */
			} else {
				__setColor( app , 0 );
				_fillRect(0 , 0 , 1 , 1);
			}
			if ( layer_zoom[1] != 1 || zoom_normal_flg != 0 ) {
				clip_enable_flg = true;
			}
			v2_scr_pop( app , i );
		}
		if ( app.gamPha != KEY_DIR_27 ) {
			// && binds tighter than ||, so this passes when mnuFlg and scr_flg[KEY_DIR_MAX] are
			// both zero, or when gamPha is not KEY_DIR_SC_DN.
			if ( app.mnuFlg == 0 && app.scr_flg[ KEY_DIR_MAX ] == 0 || app.gamPha != KEY_DIR_SC_DN ) {
				if ( app.scr_hensu[ 301 ] == 0 ) {	/* イベント全力で消してる場合 */
					if ( Scr_lock_chk( app ) == false && app.scr_msg_wait == 0 || 
						(app.scr_hensu[3] == KEY_DIR_25 || app.scr_hensu[3] == KEY_DIR_26 ||
						 app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13 )) {
						// In split mode, screens are visited from the highest index down, and the
						// mini map is drawn only for the screen whose character is plyIdx, with
						// that screen's scroll state pushed.
						if ( app.scr_hensu[ 290 ] > 0 ) {
							int idx = app.scr_hensu[ 290 ];
							for ( i = idx ; i >= 0 ; --i ) {
								app.v2_scr_idx = i;
								app.v2_scr_chr = app.scr_hensu[ 291 + i ];
								v2_scr_push( app , i );
								if ( app.v2_scr_chr == app.plyIdx ) {
									mini_map_draw( app );	/* ミニマップ描画 */
								}
								v2_scr_pop( app , i );
							}
						} else {
							mini_map_draw( app );	/* ミニマップ描画 */
						}
					}
				}
			}
		}
		if ( app.scr_hensu[290] != 0 ) {
			__setColor( app , 0xffffff );
			_fillRect( app.v2_scr_ofs_x[1] - 1 , app.v2_scr_ofs_y[1] , 2 , app.v2_scr_put_dot_size_y[1] );
		}
		map_floor_num_sp_get( app );	/* フロア表示情報更新処理 */
		if ( app.map_floor_num_flo != 0 ) {
			map_floor_num_draw( app );	/* フロア表示を行うのならフロア番号表示 */
		}
			req_flush( 1 );

		g2d_req_init(layer_zoom[cam_layer]);
		map_top_obj_draw2( app );	/* 前後表示（処理のみ移動） */
		top_half_draw( app );		/* 前後表示（前方描画） */
	}

	/// <summary>
	/// Loads screen idx's stored scroll values into the live fields. The live position is read from
	/// v2_scr_x, not v2_scr_now_x.
	/// </summary>
	void gctrl_v2_scr_push( GameLib app , int idx ) {
		/* スクロール系を指定画面用に変更 */
		app.add_scr_x			= app.v2_add_scr_x[idx];
		app.add_scr_y			= app.v2_add_scr_y[idx];
		app.scr_x = app.scr_y	= -1;
		app.scr_now_x			= app.v2_scr_x[idx];
		app.scr_now_y			= app.v2_scr_y[idx];
		app.scr_x				= app.v2_old_scr_x[idx];
		app.scr_y				= app.v2_old_scr_y[idx];
		app.scr_min_x			= app.v2_scr_min_x[idx];
		app.scr_min_y			= app.v2_scr_min_y[idx];
		app.scr_max_x			= app.v2_scr_max_x[idx];
		app.scr_max_y			= app.v2_scr_max_y[idx];
		app.scr_put_size_x		= app.v2_scr_put_size_x[idx];
		app.scr_put_size_y		= app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x	= app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y	= app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x			= app.v2_scr_ofs_x[idx];
		app.scr_ofs_y			= app.v2_scr_ofs_y[idx];
	}

	/// <summary>
	/// Saves the live scroll fields back into slot idx. scr_now is written to both v2_scr_x and
	/// v2_scr_now_x, and the next push reads v2_scr_x.
	/// </summary>
	void gctrl_v2_scr_pop( GameLib app , int idx ) {
		/* スクロール系を指定画面用に変更 */
		app.v2_old_scr_x[idx]	= app.scr_x;
		app.v2_old_scr_y[idx]	= app.scr_y;
		app.v2_scr_x[idx]		= app.scr_now_x;
		app.v2_scr_y[idx]		= app.scr_now_y;
		app.v2_add_scr_x[idx]	= app.add_scr_x;
		app.v2_add_scr_y[idx]	= app.add_scr_y;
		app.v2_scr_now_x[idx]	= app.scr_now_x;
		app.v2_scr_now_y[idx]	= app.scr_now_y;
		app.v2_scr_min_x[idx]	= app.scr_min_x;
		app.v2_scr_min_y[idx]	= app.scr_min_y;
		app.v2_scr_max_x[idx]	= app.scr_max_x;
		app.v2_scr_max_y[idx]	= app.scr_max_y;
		app.v2_scr_put_size_x[idx]		= app.scr_put_size_x;
		app.v2_scr_put_size_y[idx]		= app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx]	= app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx]	= app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx]	= app.scr_ofs_x;
		app.v2_scr_ofs_y[idx]	= app.scr_ofs_y;
	}

	/// <summary>
	/// Changes only the stored limits for screen idx; they reach the live fields on the next
	/// gctrl_v2_scr_push.
	/// </summary>
	void gctrl_v2_scr_stop_set( GameLib app , int idx , int min_x , int min_y , int max_x , int max_y ) {
		app.v2_scr_min_x[idx]	= min_x;
		app.v2_scr_min_y[idx]	= min_y;
		app.v2_scr_max_x[idx]	= max_x;
		app.v2_scr_max_y[idx]	= max_y;
	}

	void gctrl_v2_scr_data_set( GameLib app , int idx , int chr , int ofs_x , int ofs_y , int put_x , int put_y , int put_dot_x , int put_dot_y ) {
		// The character, sizes and offsets for the screen are written only when map_continue_flg
		// is non-zero or bit 2048 of scr_hensu[3700] is clear. Otherwise the existing layout
		// stays.
		if ( app.map_continue_flg != 0 || ( app.scr_hensu[3700] & 2048 ) == 0 ) {	/* 画面全力事項判定 */
			app.scr_hensu[291+idx]			= ( short )chr;
			app.v2_scr_put_size_x[idx]		= put_x;
			app.v2_scr_put_size_y[idx]		= put_y;
			app.v2_scr_put_dot_size_x[idx]	= put_dot_x;
			app.v2_scr_put_dot_size_y[idx]	= put_dot_y;
			app.v2_scr_ofs_x[idx]	= ofs_x;
			app.v2_scr_ofs_y[idx]	= ofs_y;
		}
		// The stored scroll position always moves to the character, whether or not the layout was
		// written.
		app.v2_scr_x[idx]		= app.gchr_x[chr];
		app.v2_scr_y[idx]		= app.gchr_y[chr];
	}

	/// <summary>
	/// Returns 1 only when chr is screen 1's character and not screen 0's. If both screens show the
	/// same character, or neither does, it returns 0.
	/// </summary>
	int gctrl_v2_chr_view_idx_get( GameLib app , int chr ) {
		/* 主人公は画面内に二人いるが、指定が表示しているのがそのうちどっちかを取得する */
		if ( app.scr_hensu[292] == chr && app.scr_hensu[291] != chr ) {
			return 1;
		} else {
			return 0;
		}
	}
	/// <summary>
	/// Returns the first screen whose area overlaps the character's box, with the area extended 60
	/// dots to the left and top, or -1 if none does. Example: a screen at x 600 and 300 wide
	/// accepts a character at x 550 with width 20, since 570 &gt; 540 and 550 &lt; 900.
	/// </summary>
	int gctrl_v2_chr_view_idx_area_get( GameLib app , int chr ) {
		int i;
		int x	= app.gchr_x[chr];
		int y	= app.gchr_y[chr];
		int wx	= app.gchr_atr_size_x[chr];
		int wy	= app.gchr_atr_size_y[chr];
		for ( i = 0 ; i <= app.scr_hensu[290] ;  ++i ) {
			if (
				x + wx > app.v2_scr_x[ i ] - 60 && x < app.v2_scr_x[ i ] + app.v2_scr_put_dot_size_x[ i ] &&
				y + wy > app.v2_scr_y[ i ] - 60 && y < app.v2_scr_y[ i ] + app.v2_scr_put_dot_size_y[ i ] ) {
				return i;

			}
		}
		return -1;
	}

	/// <summary>
	/// Recomputes the scroll limits and base position for character num and stores them in the
	/// screen that shows it. Only the first matching slot is updated in split mode. If no slot
	/// matches, only the map stop and the counter change.
	/// </summary>
	void		gctrl_char_view_change( GameLib app , int num ) {
		/* 指定の良い位置をスクロールの枠に設定する。（スクロール移動の無しの補正） */
		gctrl_map_stop_set( app , app.gchr_x[ num ] , app.gchr_y[ num ] );
		if ( app.scr_hensu[290] == 0 ) {
			gctrl_scroll_base_pos_get( app , app.gchr_x[ num ] , app.gchr_y[ num ] );
			app.v2_scr_x[ 0 ]	= app.scr_now_x;
			app.v2_scr_y[ 0 ]	= app.scr_now_y;
			app.scr_hensu[291]	= ( short )num;
			gctrl_v2_scr_stop_set( app , 0 , app.scr_min_x , app.scr_min_y , app.scr_max_x , app.scr_max_y );
		} else {
			int		i;
			for ( i = 0 ; i < 2 ; i++ ) {
				if ( app.scr_hensu[291 + i] == num ) {
					gctrl_scroll_base_pos_get( app , app.gchr_x[ num ] , app.gchr_y[ num ] );
					app.v2_scr_x[ i ]	= app.scr_now_x;
					app.v2_scr_y[ i ]	= app.scr_now_y;
					gctrl_v2_scr_stop_set( app , i , app.scr_min_x , app.scr_min_y , app.scr_max_x , app.scr_max_y );
					break;
				}
			}
		}
		// Adds 5 rather than setting a value, so a pending scroll reinitialisation is not lost.
		app.next_sroll_init	+= 5;
	}

	/// <summary>
	/// Gives screen 0 priority when both screens show chr. Screen 1 is reported only when
	/// scr_hensu[290] is exactly 1, otherwise the result is -1.
	/// </summary>
	int		gctrl_v2_chr_view_chk( GameLib app , int chr ) {
		/* 指定の指定の画面番号を返す */
		if ( app.scr_hensu[291] == chr ) {
			return 0;
		}
		if ( app.scr_hensu[290] == 1 && app.scr_hensu[292] == chr ) {
			return 1;
		}
		return -1;
	}
	#endregion


	#region マップ移動制御

	/// <summary>
	/// Resets movement, event, effect, jump, warp and bullet work at map start. Values that are
	/// meant to carry over are handled explicitly: the saved walk-end flag, effect number 5, the
	/// pending floor damage and the continue state.
	/// </summary>
	void gctrl_gchr_init(GameLib app)
	{	/* マップ構成用ワーク初期化 */
		int k, x, y;

		gchr_rinsetu_idx = -1;				/* 搬送用付加表示指定参照用 */
		app.move_masu_flg = 0;				/* キャラ移動制御用 */
		app.chr_disp_off_y = app.chr_disp_off_x = (short)(0);/* キャラ表示オフセット値(キング用) */
		app.omori_wit_old = app.omori_wit = -1;				/* 重量判定値(キング用) */
		for (k = 0; k < 8; k++)
		{
			app.itemDspCnt[k] = 0;			/* アイテム表示フラグ */
		}

		for (k = 0; k < 1; k++)
		{	/* 弾関係初期化 */
			app.tama_flg[k] = 0;
		}
		ply_efe_draw_clr(app);						/* トリック エフェクトデータ初期化 */
		app.movKey = app.magTrg = app.play_lock_cnt = app.lif_idx_max = app.sikake_idx_max = (sbyte)(0);

		app.mst_idx_sta = 0;				/* モンスター表示開始指定 */
		app.mst_idx_max = -1;				/* モンスター表示状態なし指定 */
		app.brk_idx_sta = 0;				/* 破壊オブジェクト表示開始指定 */
		app.brk_idx_max = -1;				/* 破壊オブジェクト表示状態なし指定 */
		
		app.flo_idx_max		= 0;			/* 床オブジェクト表示状態なし指定 */
		app.flo_ply_sub_flg	= 0;			/* 敵の間だあったものを判定するフラグ */
		
		app.scr_flg[KEY_DIR_1] = 0;		/* メッセージ行使用中フラグ */
		app.iniMesFlg = 0;				/* 初期化時のメッセージ行クリアフラグ */
		app.selSys = app.selMnu = app.selItm = app.selEqu = 0;	/* アイテム装備欄Y座標 */
		app.mnuFlg = 0;					/* メニューセレクト中にフラグ */
		app.plyDth = 0;					/* 主人公死亡フラグ */
		app.magSelFlg = 0;				/* 魔法選択フラグ */
		app.squ_hit_cnt = 0;				/* セルスクウエアタイルとキャラクターが当たっているかどうか */
		app.brkChrIdx = -1;				/* 壊れているキャラクター番号 */
		app.item_chk_cnt = 1;				/* 主人公が通ったマスの中で、何マスごとにアイテムの場所をチェックするか */
		for ( k = 0 ; k < 2 ; ++k ) {
			app.ply_rep_pos_flg[k] = 0;
		}
		for (k = 0; k < 200; k++)
		{	/* フラグ初期化 */
			app.gchr_flg[k] = 0;
			app.gchr_flg2[k] = 0;
		}
		app.draw_chr_zoom = 100;			/* 地上の拡大率初期化 */
		// Rounds screen_height up to a multiple of 60: 1000 gives 1020, and 1080 stays 1080.
		app.draw_chr_line = (short)((screen_height + 59) / 60) * 60;		/* 地上の拡大線初期化 */
		app.draw_fall_line = 0;			/* 垂直拡大処理綱引き初期化 */
		app.draw_chr_line_fall[0] = app.draw_chr_line_fall[1] = (short)((screen_height + 59) / 60) * 60;	/* 垂直拡大処理地上番を地上にする */
		app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;	/* 垂直拡大処理地上番を地上にする */
		app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;	/* 垂直拡大処理地上番を地上にする */
		app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;	/* 垂直拡大処理綱引き初期化 */
		app.pshChr = app.pshCnt = -1;		/* 押しキャラクター番号 */
		app.eveChrCnt = 0;				/* イベント発生時に押していたキャラクター数 */
		app.tboxIdx = -1;					/* 台車の番号 */
		app.mov_vec = app.mov_joy_old = 0;

		// move_chr_init runs before player_walk_end_flg is restored from its backup, so the
		// restored value is the one left in place.
		move_chr_init(app);			/* 移動メイン処理 */

		app.player_walk_end_flg	= app.player_walk_end_flg_bk;
		app.player_walk_end_flg_bk	= 0;


		for (x = 0; x < app.map_size_x; x++)
		{	/* 渡ってきたマップの情報を引き継ぐ処理 */
			for (y = 0; y < app.map_size_y; y++)
			{
				// Clears the 8192 bit in every cell of the map.
				app.map_data[x][y] &= ~8192;
			}
		}
		
		app.next_sroll_init = 2;					/* スクロールの枠初期化 */
		// Both the -9999 position and next_sroll_init = 2 make the next scroll start fresh instead
		// of moving from an old position.
		app.scr_x = app.scr_y = -9999;
		app.add_scr_x = app.add_scr_y = 0;		/* 強制で枠が動いたものをクリア */
		app.ply_sub_jmp_flg_wait = 0;				/* 地形アニメ用初期化 */
		app.ply_buf_chk = app.ply_sub_num = app.ply_sub_jmp_flg = app.ply_sub_mov_flg = app.ply_sub_jmp_vec = app.ply_chg_flg = app.ply_ent_flg = app.ply_srp_flg = app.ply_sub_srp_flg = (sbyte)(0);
		app.ply_act_flg = app.ply_act_num = -1;		/* ジャンプ行動用主人公一人分のときの行動用フラグ */
		app.old_ply_act_num = -1;
		app.ply_efe_dis = 0;						/* エフェクト行き表示コントロール */
		app.chr_eve_num = app.chr_eve_num_sub = -1;	/* キャラクタ起因イベント番号 */
		app.ply_jmp_cnt = 0;						/* ジャンプ用カウンタ */
		app.ply_hit_mst = 0;						/* ジャンプ判定にひとるかどうかの変数 */
		app.ply_srp_cnt = app.ply_sub_srp_cnt = app.ply_wit_cnt = 0;
		app.chr_eve_fal_siz = 0;					/* 指定の本置く専用特殊落下値*/
		
		// Effect number 5 is kept across the reset, and every other effect is cleared.
		if (app.ply_efe_num != 5)
		{	/* エフェクト番号とエフェクトカウンタと回転量 */
			app.ply_efe_num = app.ply_efe_cnt = -1;
			app.ply_efe_level = app.ply_efe_vec = 0;
		}
		app.mag_atk_cnt = 0;				/* 魔法攻撃できるようになるまでのカウンタ */
		app.not_mag_cnt = 0;				/* 魔法攻撃してはいけないカウンタ */
		app.worp_chr_idx = -1;			/* ドアやワープのあるマスに移動したが、どれが引き金かが分からないので引数につけておく */
		app.ship_chr_idx = -1;			/* 船が起動する装置がキャラクタであったらそのキャラの番号を控えておく */
		app.ship_ori_idx = -1;			/* 船が起動する装置がオブジェであったらそのオブジェの番号を控えておく */
		app.bomb_chr_idx = -1;			/* 爆発でダメージを受けた箱 */
		app.bom_act_pha = 0;				/* 爆発が動いているかどうか */

		app.flo_start_idx	= get_map_item_num2(app,app.scr_hensu[299],app.scr_hensu[300],0);	/* 開始したフロアオブジェの番号 */

		app.lif_thw_flg = 0;				/* ライフを即座に反映させない */

		app.mst_eve_cnt = app.mst_eve_suc = (sbyte)(0);

		for (k = 0; k < KEY_DIR_6; k++)
		{	/* 初期化 */
			app.mst_eve_pat[k] = 0;
		}

		for (k = 0; k < 10; k++)
		{	/* 破壊オブジェクト判定初期化 */
			app.brk_hit_atr[k] = app.brk_hit_cnt[k] = (sbyte)(0);
		}

		for (k = 0; k < KEY_ALL_WORK_IDX; k++)
		{	/* 上投げ防止 フラグ */
			app.worp_flg[k] = 0;
		}
		app.scr_hensu[84] = -1;			/* いのり箇所初期化 */
		app.bk_talk_id = -1;				/* 対話用イベント番号初期化 */
		app.now_hit_worp_idx = -1;		/* 現在で通ったワープ */
		app.now_hit_chr_num = -1;			/* 現在でふれているキャラNo. */
		app.worpMukiSub = -1;				/* ワープ到着時の方向 */

		app.worpPosXSub = app.worpPosYSub = -1;		/* 後退装置でBACK指定になったときの場所 */
		app.worpPosAddX = app.worpPosAddY = 0;		/* 後退装置でBACK指定になったときのアディション値 */
		ply_npc_init(app);					/* NPC第一位置初期化 */
		app.worp_name_bk = -1;				/* ワーム名記憶 */
		app.worp_bit_bk = -1;
		
		ply_next_pos_init(app);				/* 次参照先表示座標初期化 */
		app.top_chg_flg = 0;				/* トップ併存処理建材用フラグ */
		app.top_chg_x = app.top_chg_y = -1;	/* トップ併存処理akaガリアクティブビュー設定用情報 */
		
		app.yuka_dam_posx = app.yuka_dam_posy = -1;	/* 床にダメージｘ情報 */
		app.yuka_dam_ptn = -1;				/* 床にダメージパターン情報 */
		
		// Floor damage stored in scr_hensu[1082..1084] is loaded once, and 1082 is zeroed so it is
		// not loaded again.
		if ((app.scr_hensu[1082]) > 0)
		{	/* 床にダメージがのこっていたら入れる */
			app.yuka_dam_posx = app.scr_hensu[1083];
			app.yuka_dam_posy = app.scr_hensu[1084];
			app.yuka_dam_ptn = app.scr_hensu[1082];
			app.scr_hensu[1082] = 0;
		}
		// Releases a talk in progress by marking its flag -1 before clearing the id.
		if ( app.gchr_talk_id != -1 ) {
			app.gchr_talk_flg[app.gchr_talk_id]	= -1;
			app.gchr_talk_id	= -1;
		}
		if ( app.continue_flg == 0 ) {
			app.scr_hensu[3536]	= -1;
		}
		cntPlayMoveStop		= 0;
	}

	void gctrl_game_init(GameLib app) {
		/* マップ構成用ワーク初期化 */
		sys_dialog_ctrl_init( app );		/* 全開の汎用ゴーグルメモを乗せるコントロールの初期化 */

		app.mst_lok_fall = 0;

		app.map_png_num = -1;					/* 背景画像番号 */
		app.worpMuki2 = 3;						/* ワープ到着地点での奥向き固定情報 */
		app.local_map_jmp = 0;					/* 門の様のエフェクト発生フラグ */
		app.chr_make_pos_typ = 0;
	}
	#endregion


	#region プレイヤー制御
	/**
		プレイヤ作成
		@param	num	プレイヤ番号
	*/
	void		gctrl_play_make( GameLib app , int num ) {
		// Places player num and records its start position. chr_make_pos_typ is a one-shot switch
		// to the warp position, set by worp_char_make_set and cleared here.
		int x , y;
		x	= app.gchr_x[ num ];
		y	= app.gchr_y[ num ];
		if ( app.chr_make_pos_typ == 1 ) {
			x	= app.worpPosX;
			y	= app.worpPosY;
		}
		app.chr_make_pos_typ = 0;
		// Snaps down to the movement step of 60 / cel_move_cnt: with cel_move_cnt 4 the step is
		// 15, so x = 97 becomes 90. Integer division truncates toward zero.
		x	= x / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt );
		y	= y / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt );
		app.gchr_old_x[ num ] = app.gchr_object_x[ num ] = app.gchr_x[ num ] = app.gchr_make_x[ num ] = ( short )x;	/* プレイヤーの位置を記憶 */
		app.gchr_old_y[ num ] = app.gchr_object_y[ num ] = app.gchr_y[ num ] = app.gchr_make_y[ num ] = ( short )y;

		if ( num == app.plyIdx ) {
			app.ply_sub_num	= 199;
		}
		/* 高さまですべて設定 */
		app.ply_fmov_x[num]	= app.gchr_x[num] * 65536;
		app.ply_fmov_y[num]	= app.gchr_y[num] * 65536;
		app.ply_fmov_muki[num]	= app.gchr_muki[num];

		// Packs scr_hensu[299] (low 6 bits) over scr_hensu[300] in the low two bits: 5 and 2 give
		// 22. Reading it back relies on 300 fitting in two bits.
		int wk	= ( app.scr_hensu[299] & 63 ) << 2 | app.scr_hensu[300];
		// Each group of slots is two apart, so num 0 and 1 get separate entries.
		app.scr_hensu[3730 + num]	= ( short )wk;
		app.scr_hensu[3732 + num]	= app.gchr_x[num];
		app.scr_hensu[3734 + num]	= app.gchr_y[num];
	}

	/**
		指定の座標参照処理
		@param	num	プレイヤ番号
	*/
	void		gctrl_play_pos_set( GameLib app , int num ) {
		// Only players 0 and 1 have fine positions, and higher numbers are ignored.
		if ( num < 2 ) {
			/* 高さ値まで指定座標に揃える処理 */
			app.ply_fmov_x[num]	= app.gchr_x[num] * 65536;
			app.ply_fmov_y[num]	= app.gchr_y[num] * 65536;
			gchr_hig_get( app , num , app.gchr_x[num] , app.gchr_y[num] );	/* 高さ値取得 */
		}
	}

	/**
		指定のむき参照調整処理
		@param	num	プレイヤ番号
	*/
	void		gctrl_play_muki_set( GameLib app , int num ) {
		if ( num < 2 ) {
			app.ply_fmov_muki[num]	= app.gchr_muki[num];	/* FIX用移動処理とOLD用移動処理の移動向きは同じにする */
		}
	}
	#endregion


	#region 移動ルート制御
	/**
		ワープ到着での指定キャラクタ作成情報設定関数 正しい位置に配置できるようにルート情報を調整する。
	*/
	void worp_char_make_set(GameLib app) {
		// The 1 is read by the next gctrl_play_make, which then places the character at
		// worpPosX/worpPosY.
		app.chr_make_pos_typ = 1;
		GSYS.route_ctrl_init(1);		/* ルート制御予約クリア処理 */

		ply_next_pos_init(app);			/* 次参照先表示座標初期化 */
	}
	#endregion


	#region 補正後位置取得処理
	/// <summary>
	/// Moves pos by size along the facing muki. When muki's low bit equals cod, muki 0 and 3 add
	/// and 1 and 2 subtract, since (muki + 1) &amp; 2 is tested. Otherwise, if bit 4 is set, bit 2
	/// clear subtracts and set adds. In all other cases pos is unchanged. Example: muki 5 with cod
	/// 0 subtracts.
	/// </summary>
	short muki_pos_get2(GameLib app , int cod , short pos , sbyte muki , int size) {
		/* 正面基礎位置取得処理 */
		if ((muki & 1) == cod) {
			if ((muki + 1 & 2) == 0) {
				pos += (short)size;
			}
			else {
				pos -= (short)size;
			}
		}
		else if ((muki & 4) != 0) {
			if ((muki & 2) == 0) {
				pos -= (short)size;
			}
			else {
				pos += (short)size;
			}
		}
		return pos;
	}

	/// <summary>
	/// Manhattan distance: (10,5) and (4,9) give 6 + 4 = 10.
	/// </summary>
	int sub_dis_get2(GameLib app , int x1 , int y1 , int x2 , int y2) {
		/* 距離絶対値取得（メイン処理用） */
		int wx = x1 - x2;
		if (wx < 0) {
			wx *= -1;
		}
		int wy = y2 - y1;
		if (wy < 0) {
			wy *= -1;
		}
		return wx + wy;
	}
	#endregion


	#region 弾関係制御
	/**
		@param	num	対象番号
		@param	deg	角度
		@param	spd	スピード 65536固定小数点
	*/
	void		chr_spd_set( GameLib app , int num , short deg , int spd ) {
		// The y speed is negated, so an angle with a positive sine yields a negative y speed. Only
		// the y value is cast to short.
		app.gchr_spd_x[ num ] = mulFX( app , spd , cos_get( deg ) );
		app.gchr_spd_y[ num ] = ( short )( mulFX( app , spd , sin_get( deg ) ) * -1 );
	}

	/**
		@param	num	対象番号
		@param	deg	角度
		@param	sped	スピード 65536固定小数点
	*/
	void		tama_spd_set( GameLib app , int num , short deg , int sped ) {
		app.tama_spd_x[ num ] = mulFX( app , sped , cos_get( deg ) );
		app.tama_spd_y[ num ] = ( short )( mulFX( app , sped , sin_get( deg ) ) * -1 );
	}

	/// <summary>
	/// Only slot 0 exists in the search, so this returns 0 if it is free and -1 if it is in use. A
	/// claimed slot is reset to defaults with its state set to 1.
	/// </summary>
	int		tama_make( GameLib app ) {
		int		i;
		int		j	= -1;
		for ( i = 0 ; i < 1 ; ++i ) {
			if ( app.tama_flg[ i ] == 0 ) {
				j	= i;
				break;
			}
		}
		if ( j != -1 ) {	/* 空いているワークがあった場合初期化 */
			app.tama_near_search_cnt[j]		= 0;
			app.tama_near_search_deg[j]		= -1;
			app.tama_lv[j] = 0;						/* 発射したレベル */
			app.tama_flg[j] = 1;					/* 状態 */
			app.tama_next[j] = 0;					/* 呼び出し先 */
			app.tama_tim[j] = 0;					/* カウンタ */
			app.tama_sch[j] = -1;					/* 当たり判定先 */
			app.tama_ofs_chr[j] = -1;				/* 通常弾から見たキャラクタ番号 */
			app.tama_img[ j ]	= 77;				/* 描画イメージ */
			app.tama_zan_pat[j] = -1;				/* 描画イメージ */
			app.tama_zan_pat2[j] = -1;				/* 描画イメージ */
			app.tama_zof_x[j] = 0;					/* 描画アジャスト用 */
			app.tama_zof_y[j] = 0;					/* 描画アジャスト用 */
			app.tama_deg_add[j] = 0;				/* 描画回転用 */
			app.tama_blink[j] = 0;					/* 点滅処理に使用 */
			app.tama_height[j] = 0;					/* 高さ */
			app.tama_map_not_hit_cnt[j] = 1;		/* 壁判定無視処理予備 */
			app.tama_efe[j] = 99;					/* 発生させるエフェクト情報 */
			app.tama_img_pat_base[j] = (byte)(0);	/* 複数パターンがあるエフェクト用ベースパターン */
			app.tama_wait[j] = (byte)(0);			/* 毎回ヒットが起こらないようにする処理 */
			app.tama_life_cnt[j] = (byte)(0);		/* ライフカウンタ */
			app.tama_make_chr[j] = (sbyte)(0);		/* 作成キャラ番号 */
			app.tama_alpha[j] = 100;				/* αテストの値を入れる */
			app.tama_zoom[j] = 100;					/* 拡大値を入れる */
			app.tama_search_wait[j] = (byte)(0);	/* 探知開始までの時間 */
			app.tama_search_dis[j] = (byte)(0);		/* 探知開始距離 */
			app.tama_data[j] = 0;					/* 汎用情報 */
		}
		return j;
	}

	/**
		指定の座標で起動する爆発を作成する。同士でダメージはない。
		@param	posX	爆発位置
		@param	posY	爆発位置
		@param	sizX	爆風X
		@param	sizY	爆風Y
		@param	str		攻撃力
		@param	tim		爆風までの時間
		@param	flg		挙動変更に送っていた情報
	*/
	int		time_tama_make( GameLib app , short posX , short posY , short sizX , short sizY , short str , short tim , int flg ) {
		// Returns -1 without changes when no bullet slot is free.
		int		num	= tama_make( app );

		if ( num != -1 ) {
			// The position is scaled by KEY_DIR_18, while the height lookup uses the unscaled
			// position divided by 60 as a cell index, so posX and posY must lie inside the map.
			app.tama_x[ num ]		= posX * KEY_DIR_18;
			app.tama_y[ num ]		= posY * KEY_DIR_18;
			app.tama_size_x[ num ]	= sizX;
			app.tama_size_y[ num ]	= sizY;
			app.tama_str[ num ]		= str;
			app.tama_height[ num ]	= ( sbyte )( app.map_dat_height[ posX / 60 ][ posY / 60 ] & KEY_DIR_1 );
			
			app.tama_spd[ num ] = app.tama_spd_x[ num ] = app.tama_spd_y[ num ] = 0;
			app.tama_tim[ num ]		= tim;
			// The flags are ORed into the 1 set by tama_make, and the byte cast drops any bits
			// above 8.
			app.tama_flg[ num ]		|= ( byte )( flg | KEY_DIR_2 | 2 | KEY_DIR_18 );
			// Starts at 1, where tama_make uses 0.
			app.tama_near_search_cnt[num]		= 1;
			app.tama_near_search_deg[num]		= -1;
		}
		return num;
	}
	#endregion


	#region キャラ描画
	/// <summary>
	/// Draws at 100 alpha and 100 zoom.
	/// </summary>
	void		draw_chr( GameLib app , int idx , int x , int y , int pat , int pri ) {
		draw_chr_sub( app , idx , x , y , pat , pri , 100 , 100 );
	}

	void		draw_chr_center( GameLib app , int idx , int x , int y , int pat , int pri , int alpha , int zoom ) {
		/* パターンの中心を指定座標に合わせて描画 */
		int		w , h;
		// Each pattern has 4 entries in chr_ptn, with the width and height bytes at +2 and +3
		// doubled. A width byte of 40 gives w = 80, so x moves 40 left.
		int		ptn_idx	= pat * 4;
		w	= ( chr_ptn[ ptn_idx + 2 ] & 255 ) * 2;
		h	= ( chr_ptn[ ptn_idx + 3 ] & 255 ) * 2;
		x	-= w / 2;
		y	-= h / 2;
		draw_chr_sub_sub( app , idx , x , y , pat , pri , alpha , zoom , zoom , 0 );
	}

	/// <summary>
	/// Applies the same zoom to both axes and passes 0 as the last argument.
	/// </summary>
	void		draw_chr_sub( GameLib app , int idx , int x , int y , int pat , int pri , int alpha , int zoom ) {
		draw_chr_sub_sub( app , idx , x , y , pat , pri , alpha , zoom , zoom , 0 );
	}
	#endregion
}
