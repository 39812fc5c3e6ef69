/*
 * Draws map characters and their speech balloons, and steps their animation counters. gchr_disp
 * turns a character's world position into a screen position: it subtracts the scroll and screen
 * offsets, adds the map write offsets and lifts the sprite by its height gchr_z/4096. It then
 * branches on the image number into three groups: player-type patterns, monster glyphs and NPCs.
 * Before each draw call it sets the shared app.trans_mode, shared_data.alpha_mode and
 * chr_draw_scale_half_flg, and resets them afterwards so that no state carries over to the next
 * character. gchr_cnt_ctrl and gchr_ptn_add advance gchr_ptn_cnt. fukidasi_ctrl ages balloon
 * timers, and fukidasi_draw renders the balloons, using check_up_ptn to choose the balloon number.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class gameSystem {

	//=============================================================
	//	キャラクタ描画
	//=============================================================
	void gchr_disp( GameLib app, int num )
	{
		int tmp,flg;
		int x,y,x2,y2;
		int ptn_num;
		int hflg;
		int alpha;
		int movpr;
		int mov_flg;
		int i;
		int top_flg = 0;
	
		ptn_num	= app.gchr_image_num[num];
		// Characters with the KEY_DIR_18 stop flag, or with image number 0, are not drawn.
		if( ( app.gchr_flg[num] & KEY_DIR_18 ) != 0 || ptn_num == 0 ) {
			return;
		}
		// A position of exactly (0,0) counts as unplaced and is skipped.
		if( app.gchr_x[num] == 0 && app.gchr_y[num] == 0 ) {
			return;
		}
		// With SYS_KEY_BUTTON_ON set, the character is skipped on even sysTim frames, so it blinks
		// every other frame.
		if( ( app.gchr_flg[num] & SYS_KEY_BUTTON_ON ) != 0 && ( app.sysTim & 1 ) == 0 ) {	//キャラ消し
			return;
		}
		// Only the low 8 bits of gchr_alpha are used as the draw alpha.
		alpha = app.gchr_alpha[num] & 0xff;
		
		//描画座標
		x	= app.gchr_x[num] - app.scr_x;
		y	= app.gchr_y[num] - app.scr_y;
		x	+= app.map_write_ofx;
		y	+= app.map_write_ofy;
		x	+= app.map_stop_err_ofx;
		x	-= screen_ofx;
		y	-= screen_ofy;
		// gchr_z is fixed-point with 4096 units per pixel, so z = 8192 lifts the sprite 2 pixels.
		y	-= (int)(app.gchr_z[num] / 4096.0f);
		x	+= app.gchr_ofs_x[num];
		y	+= app.gchr_ofs_y[num];
		// movpr keeps that same lift in pixels for gchr_draw_chr and for the airship flame offset.
		movpr = (int)(app.gchr_z[num] / 4096.0f);
		//描画座標補正テーブル
		if( app.gchr_add_pru_cnt[num] != 0 ) {
			// The per-character x correction applies only while gchr_add_pru_cnt is nonzero.
			x	+= app.gchr_add_pru[num];
		}
		// Flag bit 4194304 replaces alpha with a zoom-driven value: 10 below zoom 1.05, otherwise
		// 10 + (zoom-1)*200 capped at 100. For example, zoom 1.2 gives 50 and zoom 1.5 clamps to
		// 100.
		if( (app.gchr_flg[num] & 4194304 ) != 0 ){
			alpha = 10;
			if( layer_zoom[1] >= 1.05f ){
				alpha += (int)(( layer_zoom[1] - 1.0f ) * 200.0f);
				if( alpha > 100 ){
					alpha = 100;
				}
			}
		}
	//	マップ敵遠近表示の場合アルファ値を変更

		//キャラの描画
		if( ptn_num >= 62 ) {	//プレイヤー
			// tmp is the image argument taken from column 1 of chr_ptn_idx_tbl, and flg is the
			// frame chosen from facing and counter.
			tmp	= chr_ptn_idx_tbl[ptn_num][1];	//tmp=ptn_tbl配列の値
			flg = chr_pat_get( app, ptn_num, app.gchr_muki[num], app.gchr_ptn_cnt[num] );  //flg=ptn_idx_tbl配列の値
			// Patterns 83–86 are tiled over the attribute size in 60-pixel steps; a 120x60 size
			// draws copies at x and x+60.
			if( ptn_num >= 83 && ptn_num <= 86 ){  //oujiを表示
				//ブロック分繰り返し
				for( x2 = 0; x2 < app.gchr_atr_size_x[num]; x2 += 60 )
					for( y2 = 0; y2 < app.gchr_atr_size_y[num]; y2 += 60 ){
						gchr_draw_chr( app, tmp, x + x2, y + y2, (short)flg, alpha, 100, 0, 0 );  //oujiテクスチャを表示
					}
			} else { //atrを表示
				// trans_mode starts from gchr_ang and is reset to 0 after the draw below, so it
				// does not leak to other characters.
				app.trans_mode = 0;
				if( app.gchr_ang[num] != 0 ) {
					app.trans_mode = app.gchr_ang[num];
				}
				//向きによるパレット番号
				//キャラに付属した炎のエフェクトの処理
				if( ptn_num == 109 ) {	//飛空艇
					int ptn2 = 260;
					int add_x = 10;
					int add_y = 0;
					// Above 36 pixels of height (z > 36*4096), the flame switches to pattern 262
					// with a different offset.
					if( app.gchr_z[num]/4096.0f > 36.0f ) {
						ptn2 = 262;
						add_x = KEY_DIR_4;
						add_y = 4;
					}
					// Facing 0 adds 4 to the transform mode.
					if( app.gchr_muki[num] == 0 ) {
						app.trans_mode = 4;
						if( app.gchr_ang[num] != 0 ) {
							app.trans_mode = (short)(app.gchr_ang[num] + 4);
						}
					}
				
					// When scr_hensu[299] ≤ 0 and airship_top_chk holds, the flame and the ship
					// are queued to the top layer, and top_flg suppresses the normal draw.
					// Otherwise the flame is drawn at once, beneath the normal draw.
					if( app.scr_hensu[299] <= 0 && airship_top_chk( app, num ) ) {
						top_draw_chr_req( app, KEY_DIR_ANA_ALL4, x + add_x, y + add_y + KEY_DIR_22 + movpr, (short)ptn2, 70, 100, 0, 1 );
						top_draw_chr_req( app, tmp, x, y, (short)flg, 100, 100, 0, 0 );
						top_flg = 1;
					} else {
						draw_ptn_sub2( app, ptn2, x + add_x, y + add_y + KEY_DIR_22 + movpr, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					}
				} else if( ptn_num == 108 || ptn_num == 1082 ) {	//クリナ
					if( app.gchr_muki[num] == 0 ) {
						app.trans_mode = 4;
						if( app.gchr_ang[num] != 0 ) {
							app.trans_mode = (short)(app.gchr_ang[num] + 4);
						}
					}
				}
				if( top_flg == 0 ) {
					//実際の描画
					gchr_draw_chr( app, tmp, x, y, (short)flg, alpha, 100, 0, 0 );
					chr_draw_scale_half_flg = 0;
				}
				app.trans_mode = 0;
			}
			
			//ブレンド描画
			if( app.gchr_blend_add_cnt[num] != 0 ) {
				shared_data.alpha_mode = 1;
				app.trans_mode = 0;
				if( app.gchr_ang[num] != 0 ) {
					app.trans_mode = app.gchr_ang[num];
				}
				for( i = 0; i < app.gchr_blend_add_cnt[num]; i++ ){
					gchr_draw_chr( app, tmp, x, y, (short)flg, app.gchr_blend_add_num[num]*alpha/100, 100, 0, 0 );
				}
				app.trans_mode = 0;
				shared_data.alpha_mode = 0;
			}
		} else if( ptn_num >= 58 ) {	//モンスター文字
			//パレット番号
			int mnum = ptn_num - 58;
			if( app.map_mon_put_dat[mnum][0] != 9999 ) {
				int img;
				int pal = 0;
				int mono = 0;
				img	= app.map_mon_put_dat[mnum][0];
				// The low byte picks the palette and the high byte the mono flag. Palette 0 draws
				// plainly; otherwise draw_chr_trans is used, with a last argument of 1 when any
				// mono bit is set.
				pal 	= app.map_mon_put_dat[mnum][1] & 0x00ff;
				mono 	= app.map_mon_put_dat[mnum][1] & 0xff00;
				flg = -1;
				if( flg < 0 ) {
					short[] chr_tbl;
					//通常
					chr_tbl = app.map_mon_pat_tbl[img - 14];
					if( pal == 0 ) {
						draw_chr_tbl( app, img, x, y, chr_tbl );
					} else if( mono == 0 ) {
						draw_chr_trans( app, img, x, y, chr_tbl, 8, 0 );
					} else {
						draw_chr_trans( app, img, x, y, chr_tbl, 8, 1 );
					}
				} else {								//炎
					flg = chr_pat_get( app, app.image_ptn[58] + flg, app.gchr_muki[num], app.gchr_ptn_cnt[num] );
					gchr_draw_chr( app, img, x, y, (short)flg, alpha, 100, 0, 0 );
				}
			}
		} else {	//NPC
			tmp	= chr_ptn_idx_tbl[ptn_num][1];	//tmp=ptn_tbl配列の値
			// A gchr_talk_flg other than -1 overrides the stored facing for the frame choice.
			hflg = app.gchr_muki[num];
			mov_flg = 0;
			if( app.gchr_talk_flg[num] != -1 ) {
				hflg = app.gchr_talk_flg[num];
			}
			// Flag bit 8388608 rotates the stored gchr_muki on every draw, wrapping 3 back to 0,
			// so the saved facing itself changes.
			if( (app.gchr_flg[num] & 8388608) != 0 ){  //対面したキャラのテクスチャが変わる
				app.gchr_muki[num]++;
				if( app.gchr_muki[num] > 3 ){
					app.gchr_muki[num] = 0;
				}
				hflg = app.gchr_muki[num];
			}
			flg = chr_pat_get( app, ptn_num, hflg, app.gchr_ptn_cnt[num] );  //flg=ptn_idx_tbl配列の値
			// The player, when scr_flg[KEY_DIR_23] is set and scr_hensu[299] ≤ 0, is drawn as a
			// rider: value 1 uses pattern 108 and value 2 the airship pattern 109, both from image
			// 11.
			if( num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0 && app.scr_hensu[299] <= 0 ) {	//プレイヤー（炎を付加）
				app.trans_mode = 0;
				if( hflg == 0 ) {
					app.trans_mode = 4;
				}
				if( app.scr_flg[KEY_DIR_23] == 1 ) {	//箒
					int duto_num = 108;
					tmp	= 11;
					flg = chr_pat_get( app, duto_num, hflg, app.gchr_ptn_cnt[num] );
					draw_chr( app, tmp, x, y, (short)flg, 0, 0 );
				} else if( app.scr_flg[KEY_DIR_23] == 2 ) {	//飛空艇
					int ptn2 = 260;
					int add_x = 10;
					int add_y = 0;
					// The sprite is raised by air_ship_ofy, and past KEY_DIR_22 the flame switches
					// to pattern 262.
					if( app.air_ship_ofy > KEY_DIR_22 ) {
						ptn2 = 262;
						add_x = KEY_DIR_4;
						add_y = 4;
					}
	
					int airship_num = 109;
					tmp	= 11;
					flg = chr_pat_get( app, airship_num, hflg, app.gchr_ptn_cnt[num] );
					if( app.scr_flg[121] != 0 ) {	//008  透明状態にする
						alpha = 60;
					}
					if( airship_top_chk( app, num ) ) {
						top_draw_chr_req( app, KEY_DIR_ANA_ALL4, x + add_x, y + add_y + KEY_DIR_22, (short)ptn2, 70, 100, 0, 1 );  //炎テクスチャを先に表示
						// The last argument is 2 when chr_draw_scale_half_flg is 0, and 0
						// otherwise.
						top_draw_chr_req( app, tmp, x, y - app.air_ship_ofy, (short)flg, alpha, 100, 0, ((chr_draw_scale_half_flg == 0) ? 2 : 0) );  //飛空艇テクスチャを更に上に表示
					} else {
						draw_ptn_sub2( app, ptn2, x + add_x, y + add_y + KEY_DIR_22, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
						gchr_draw_chr( app, tmp, x, y - app.air_ship_ofy, (short)flg, alpha, 100, 0, 0 );
					}
					chr_draw_scale_half_flg = 0;
				}
				app.trans_mode = 0;
			} else {
				int pom = ptn_num;
				//文字キャラ以外
				//向きのアニメーションカウンタ
				if( ptn_num != KEY_DIR_28 && ptn_num < KEY_DIR_31 ) {
					tmp	= chr_ptn_idx_tbl[ptn_num][1];	//tmp=ptn_tbl配列の値
					flg = chr_pat_get( app, ptn_num, hflg, app.gchr_ptn_cnt[num] );  //flg=ptn_idx_tbl配列の値
				} else {
					if( pom != ptn_num ) {
						tmp	= chr_ptn_idx_tbl[ptn_num][1];	//tmp=ptn_tbl配列の値
						flg = chr_pat_get( app, ptn_num, hflg, app.gchr_ptn_cnt[num] );  //flg=ptn_idx_tbl配列の値
					}
				}
	
				//表示キャラの向き
				app.trans_mode = 0;
				if( app.gchr_ang[num] != 0 ) {
					app.trans_mode = app.gchr_ang[num];
				}
				//向きによるパレット番号
				if( hflg == 0 ) {
					if( ( ptn_num >= 1 && ptn_num <= 57 ) || ptn_num == 109 ) {
						app.trans_mode = 4;
						if( app.gchr_ang[num] != 0 ) {
							app.trans_mode = (short)(app.gchr_ang[num] + 4);
						}
					}
				}
				//絵が１種類のキャラクタはchr_pat_getで求めた数字が絵の並び順ではない
				if( ptn_num <= 10 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] ) {
					if( app.gchr_image_num[num] != 1 || app.mini_map_wait == 0 ) {
						flg = chr_pat_get_sub( app, app.image_ptn[ptn_num] + KEY_DIR_2, hflg, app.gchr_ptn_cnt[num] );  //flg=ptn_idx_tbl配列の値
					}
				}
				
				// mov_flg is passed with movpr for patterns 1..KEY_DIR_30, unless bit 0x40000000
				// is set.
				if( ptn_num >= 1 && ptn_num <= KEY_DIR_30 && ( app.gchr_flg[num] & 0x40000000 ) == 0 ) {
					mov_flg = 1;
				}
				//実際の描画
				chr_draw_scale_half_flg = 1;
				if( num == app.plyIdx && app.scr_flg[121] != 0 ) {	//008  透明状態にする
					alpha = 60;
				}
				gchr_draw_chr( app, tmp, x, y, (short)flg, alpha, 100, mov_flg, movpr );
				//ブレンド描画
				if( app.gchr_blend_add_cnt[num] != 0 ) {	//琥珀・影
					shared_data.alpha_mode = 1;
					for( i = 0; i < app.gchr_blend_add_cnt[num]; i++ ){
						gchr_draw_chr( app, tmp, x, y, (short)flg, app.gchr_blend_add_num[num]*alpha/100, 100, 0, 0 );
					}
					shared_data.alpha_mode = 0;
				}
				app.trans_mode = 0;
				chr_draw_scale_half_flg = 0;
			}
		}
	}

	//=============================================================
	//	キャラクタカウンタ
	//=============================================================
	void gchr_cnt_ctrl( GameLib app, int num )
	{
		//ストップ中だったらパターンは進めない
		if( ( app.gchr_flg[num] & KEY_DIR_18 ) == 0 ) {
			// The pattern advances by one step unless the character is stopped.
			gchr_ptn_add( app, num, 1 );
		}
	}
	 
	//=============================================================
	//	キャラクタパターン進行
	//=============================================================
	void gchr_ptn_add( GameLib app, int num, int add )  //add:初期値1
	{
		//アニメーションが終了したキャラは更新しない
		if( ( app.image_ptn[app.gchr_image_num[num]] & 0x8000 ) != 0 ) {
			// Bit 0x8000 in the image_ptn entry marks a finished animation.
			return;
		}
		// The USER_KEY_BUTTON_MAX flag freezes the counter, and bit 0x1000000 doubles the step.
		if( ( app.gchr_flg[num] & USER_KEY_BUTTON_MAX ) == 0 ) {
			if( ( app.gchr_flg[num] & 0x1000000 ) != 0 ) {
				add *= 2;
			}
			//アニメーション加算( gchr_ptn_cnt[] は0 - 23までの範囲 )
			app.gchr_ptn_cnt[num] = (sbyte)((app.gchr_ptn_cnt[num] + add) % KEY_DIR_10);
			// The table column is muki*4 + cnt/6, so facing 2 with counter 13 reads column 10. A
			// -1 entry ends the cycle and resets the counter to 0.
			if( chr_ptn_tbl[app.image_ptn[app.gchr_image_num[num]]][app.gchr_muki[num] * 4 + app.gchr_ptn_cnt[num] / 2 / 3] == -1 ){
				app.gchr_ptn_cnt[num] = 0;
			}
		}
	}

	//--------------------------------------------
	// 吹き出しコントロール
	//--------------------------------------------
	void fukidasi_ctrl( GameLib app, int mode )
	{
		// Across 200 slots, mode -1 clears every balloon and any other mode clears only slots
		// carrying that mode.
		for( int i = 0; i < 200; i++ ) {
			if( app.gchr_fuk_mode[i] == (sbyte)mode || mode == - 1 ) {
				app.gchr_fuk[i]				= -1;
				app.gchr_fuk_move_cnt[i]	= 0;
			} else if( mode == 100 && 
					  app.gchr_fuk[i] != -1 && 
					  app.gchr_fuk_mode[i] < 100 ) {
				// Mode 100 counts down timed balloons whose mode is below 100, except those with
				// low byte 254 or 253. A timer of 1 reaches 0, then -1 on the next tick, which
				// clears the balloon.
				if( ( app.gchr_fuk_mode[i] & 0xff ) != 254 && 
					( app.gchr_fuk_mode[i] & 0xff ) != 253 ) {
					app.gchr_fuk_mode[i]--;
					if( app.gchr_fuk_mode[i] < 0 ) {
						app.gchr_fuk_mode[i] = -1;
						app.gchr_fuk[i]=-1;
					}
				}
				if( app.gchr_fuk_move_cnt[i]>0 ) {
					app.gchr_fuk_move_cnt[i]--;
				}
			}
		}
	}

	//=============================================================
	//	吹き出し描画
	//=============================================================
	void fukidasi_draw( GameLib app )
	{
		int i,tmp,x,y;
		int ptn;
		int top;
		// ud_tbl lifts only index 2, by 4 pixels, and talk_tbl alternates arrow indices 3 and 4.
		int[] ptn_tbl = { 0,1,2,3 };
		int[][] ud_tbl = { new int[2],new int[2],new int[]{ 0,4 },new int[2],new int[2] };
		int[] talk_tbl = { 3,4,3,2 };
		int talk_index;
		
		// talk_index flips every 4 frames: sysTim values 0–3 give 0 and 4–7 give 1.
		talk_index = ( app.sysTim / 4 ) % 2;  //%( 2:整数値 )の処理に注意
		
		// Dead, off-screen and stopped characters are skipped.
		for( i = app.eveChrCnt - 1; i >= 0; i-- ) {
			if( gchr_chk_life( app, i ) == false ) {
				continue;
			}
			if( chk_scr_area( app, i, app.gchr_x[i], app.gchr_y[i], 0, 0 ) == false ) {
				continue;
			}
			if( (app.gchr_flg[i] & KEY_DIR_18 ) != 0 ){
				continue;
			}
			if( app.gchr_image_num[i] != 0 ) {
				top = check_up_ptn( app, i );
				if( top != -1 ) {
					x = app.gchr_x[i];
					y = app.gchr_y[i];
					x -= app.scr_x;
					y -= app.scr_y;
					x += app.map_write_ofx;
					y += app.map_write_ofy;
					x += app.map_stop_err_ofx;
					x -= screen_ofx;
					y -= screen_ofy;
					x += 3;
					y -= (int)( app.gchr_z[i] / 4096.0f );

					//I字用矢印
					if( app.gchr_fuk_move_cnt[i] > 0 ) {
						// While the move counter is positive, the arrow frame is 3 - cnt/4%4. For
						// example, a counter of 9 gives index 1 and pattern 128.
						tmp = ptn_tbl[3 - app.gchr_fuk_move_cnt[i]/4%4];
						ptn = 127 + tmp;
						draw_ptn( app, ptn, x - ud_tbl[tmp][0], y - 60 - ud_tbl[tmp][1] );
					} else {
						tmp = talk_tbl[talk_index];
						ptn = 127 + tmp;
						draw_ptn( app, ptn, x - ud_tbl[tmp][0], y-60 - ud_tbl[tmp][1] );
					}
					//吹き出し
					if( tmp >= 3 || app.gchr_fuk_move_cnt[i] == 0 ) {
						// Row top-1 is used. A -1 in column 1 means a static balloon; otherwise it
						// alternates between columns 0 and 1 with talk_index.
						tmp=hukidasi_ptn_tbl[top-1, 0];
						if( hukidasi_ptn_tbl[top - 1, 1] != -1 ) {
							tmp = hukidasi_ptn_tbl[top - 1, talk_index];
						}
						draw_ptn( app, tmp, x + 1, y - 60 );
					}
				}
			}
			
			//何かいいことが起こりそうな予感のする奴
			if( (app.gchr_flg[i] & 2097152 ) !=0 ){
				// Flag bit 2097152 shows a "!" balloon while the player is within
				// KEY_ALL_WORK_IDX.
				if( get_distance( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[i], app.gchr_y[i] ) < KEY_ALL_WORK_IDX ){
					// The counter starts at KEY_DIR_SC_UP and counts down, then is parked at -1 so
					// it does not restart while the player stays near. Leaving the range resets it
					// to 0.
					if( app.gchr_fuk_move_cnt[i] == 0 ){
						app.gchr_fuk_move_cnt[i] = KEY_DIR_SC_UP;
					}else if( app.gchr_fuk_move_cnt[i] > 0 ){
						app.gchr_fuk_move_cnt[i]--;
						if( app.gchr_fuk_move_cnt[i] == 0 ){
							app.gchr_fuk_move_cnt[i] = - 1;
						}
					}
					x = app.gchr_x[i];
					y = app.gchr_y[i];
					x -= app.scr_x;
					y -= app.scr_y;
					x += app.map_write_ofx;
					y += app.map_write_ofy;
					x += app.map_stop_err_ofx;
					x -= screen_ofx;
					y -= screen_ofy;
					y -= (int)( app.gchr_z[i] / 4096.0f );
					//I字用矢印
					if( app.gchr_fuk_move_cnt[i] > 0 ){
						tmp = ptn_tbl[3 - app.gchr_fuk_move_cnt[i] / 4 % 4];
						ptn = 127 + tmp;
						draw_ptn( app, ptn, x - ud_tbl[tmp][0], y - 60 - ud_tbl[tmp][1] );
					}else{
						tmp = talk_tbl[talk_index];
						ptn = 127 + tmp;
						draw_ptn( app, ptn, x - ud_tbl[tmp][0], y - 60 - ud_tbl[tmp][1] ); 
					}
					//吹き出し
					if( tmp >= 3 || app.gchr_fuk_move_cnt[i] <= 0 ){
						//！吹き出し
						draw_ptn( app, 132, x, y - 60 );
					}
				}else{
					app.gchr_fuk_move_cnt[i] = 0;	
				}
			}
		}
	}

	//--------------------------------------------
	// 吹き出し画像チェック
	//--------------------------------------------
	int check_up_ptn( GameLib app, int chr_num )
	{
		// The default -1 means no balloon.
		int i=-1;
		
		if( chr_num >= 0 ){
			if( app.gchr_eve[chr_num] != 0 ){
				// Event characters read scr_hensu[70 + gchr_eve], where 0 means none; gchr_eve 3
				// reads scr_hensu[73].
				i = app.scr_hensu[71 + app.gchr_eve[chr_num]-1];
				if( i == 0 ){
					i = -1;
				}
			}
			// An explicit gchr_fuk value overrides the event value.
			if( app.gchr_fuk[chr_num] != -1 ){
				i = app.gchr_fuk[chr_num];
			}
		}
		return i;
	}
}
