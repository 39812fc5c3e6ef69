/*
 * Runs hit tests between characters, checks map tiles under characters, finds moving floors near a
 * character, and keeps the saved state of special characters and floors, all on the parallel
 * gchr_* arrays and the shared scr_hensu store in GameLib. The hit tests scan the event character
 * slots 0..eveChrCnt-1 and return the index of the first slot whose box holds a point or overlaps
 * a box, or -1 when none does. Map checks turn pixel coordinates into tile cells by dividing by
 * 60. The sp_chr_* methods keep up to 20 character records in scr_hensu, with the record count at
 * 3736. Moving floors are set up from flo_thk_tbl rows, and a floor with no matching row goes into
 * a 16-slot fixed-floor table.
 */
using UnityEngine;


public partial class gameSystem {
	//-------------------------------------------------------------------------
	// red_throw用
	//-------------------------------------------------------------------------
	private int chr_hit_chk_throw(GameLib app, int num, short x, short y, int mod) {
		// chk_mode 1 makes the sub scan run from the last slot down and skip move type 9
		// characters, and not_chk -1 excludes no slot.
		return(chr_hit_chk_sub(app, num, x, y, mod, 1, -1));
	}
	
	/// <summary>
	/// Returns the first slot whose half-open attribute box [gchr_x, gchr_x+size) holds (x, y) in
	/// the chosen scan order. If no slot matches, a descending scan ends with i at ee-1, which is
	/// -1 when ee is 0, and an ascending scan is reset to -1 below.
	/// </summary>
	private int chr_hit_chk_sub(GameLib app, int num, short x, short y, int mod, int chk_mode, int not_chk) {
		int i, ss, ee, wspd, ret, cx, cy;
		//mod=0:red_kdma_ck 1:map_chr_click 2:obj_act_sta_ck
		int chk_up = 1;
		
		// chk_mode 1 makes the scan run from eveChrCnt-1 down to 0; any other mode scans upward.
		if(chk_mode == 1) {
			chk_up = 0;
		}
		if(chk_up == 0) {
			ss = app.eveChrCnt - 1;
			ee = 0;
			wspd = -1;
			ret = ss;
		}
		else {
			ss = 0;
			ee = app.eveChrCnt - 1;
			wspd = 1;
			ret = ee;
		}
		// A num of move type 11 scans only slots 1 and 0. Setting ret to 1 also makes the
		// visibility test below pass for both slots.
		if(app.gchr_move_type[num] == 11) {
			ss = 1; ee = 0; wspd = -1;
			ret = ss;
		}
		for(i = ss; (wspd > 0 ? i <= ee : i >= ee); i += wspd) {
		
			// not_chk lets a caller exclude one extra slot; -1 excludes none.
			if(not_chk == i) {
				continue;
			}
			// Move type 9 targets are skipped unless chk_mode is 0.
			if(app.gchr_move_type[i] == 9 && chk_mode != 0) {
				continue;
			}
			// Skips num itself, ply_act_num, the player when num is ply_sub_num, the NPC from
			// ply_npc_get when num is the player, and char type 14.
			if(i == num ||
			i == app.ply_act_num ||
			((num == app.ply_sub_num) && (i == app.plyIdx)) ||
			(ply_npc_chk(app) != 0 && ((ply_npc_get(app) == i && (num == app.plyIdx)))) ||
			app.gchr_char_type[i] == 14) {
				continue;
			}
			// ply_sub_num stays a candidate only when num has move type 5 or char type 4, or when
			// mod is neither 0 nor 2 and bit 2 of scr_hensu[3700] is set.
			if((i == app.ply_sub_num) &&
			app.gchr_move_type[num] != 5 &&
			app.gchr_char_type[num] != 4 &&
			(mod == 0 || mod == 2 || ((app.scr_hensu[3700] & 2) == 0))) {
				continue;
			}
			// With flag 131072 set, num does not hit the slot named in gchr_bur_chr.
			if ((app.gchr_flg[num] & 131072) != 0) {
				if(app.gchr_bur_chr[num] == i) {
					continue;
				}
			}
			// If num has flg2 bit 128, every slot is skipped, so the scan finds no hit.
			if((app.gchr_flg2[num] & 128) != 0)	{
				continue;
			}
				// When ret is 1, the screen-area, life and flag checks are bypassed for every
				// slot, because || binds looser than &&.
				if (ret == 1 || 
					chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], KEY_ALL_WORK_IDX, 0) &&
					gchr_chk_life(app, i) &&
					(app.gchr_flg[i] & 32) == 0 && 
					(app.gchr_flg2[i] & 128) == 0
				) {
					cx = 0;
					cy = 0;
					// For a move type 9 num, bos_correc_pos may move the probe 60 pixels back on
					// one axis. For example, with odd gchr_move_muki, gchr_x 100 and x 130, cx is
					// 70, and it is a hit if 70 and y fall inside slot i's box.
					if(app.gchr_move_type[num] == 9) {
						cx = bos_correc_pos(app, num, 0, x);
						cy = bos_correc_pos(app, num, 1, y);
						if(cx != 0) {
							if(cx >= app.gchr_x[i] &&
							cx < (app.gchr_x[i] + app.gchr_atr_size_x[i]) &&
							y >= app.gchr_y[i] &&
							y < (app.gchr_y[i] + app.gchr_atr_size_y[i])) {
								break;
							}
						}
						else if(cy != 0) {
							if(x >= app.gchr_x[i] &&
							x < (app.gchr_x[i] + app.gchr_atr_size_x[i]) &&
							cy >= app.gchr_y[i] &&
							cy < (app.gchr_y[i] + app.gchr_atr_size_y[i])) {
								break;
							}
						}
					}
					// Char types 2, 9, 11 and 12 are excluded from the plain containment test;
					// they are handled in the else-if below.
					if (
						app.gchr_char_type[i] != 2 &&
						app.gchr_char_type[i] != 9 &&
						app.gchr_char_type[i] != 11 &&
						app.gchr_char_type[i] != 12 &&
						x >= app.gchr_x[i] &&
						x < (app.gchr_x[i] + app.gchr_atr_size_x[i]) &&
						y >= app.gchr_y[i] &&
						y < (app.gchr_y[i] + app.gchr_atr_size_y[i])
						) {
						bool hit_chk_go = false;
						// When either character has SYS_KEY_BUTTON_OFF in flg2, they collide only
						// if any of num's four corner heights from chr_height_set equals any of
						// i's four corner heights.
						if((app.gchr_flg2[num] & SYS_KEY_BUTTON_OFF) != 0 ||
						(app.gchr_flg2[i] & SYS_KEY_BUTTON_OFF) != 0) {
							for(int hit_chk_loop1 = 0; hit_chk_loop1 < 4; hit_chk_loop1 += 1) {
								for(int hit_chk_loop2 = 0; hit_chk_loop2 < 4; hit_chk_loop2 += 1) {
									if(app.gchr_height[num][hit_chk_loop1] ==
									app.gchr_height[i][hit_chk_loop2]) {
										hit_chk_go = true;
									}
								}
							}
						}
						else {
							hit_chk_go = true;
						}
						// Besides a height match, a hit needs i to have a nonzero image, or char
						// type 3 or 10, or nul_floor_chk to return true at i's position.
						if(hit_chk_go &&
						(
						app.gchr_image_num[i] != 0 
						|| app.gchr_char_type[i] == 3 
						|| app.gchr_char_type[i] == 10 
						|| nul_floor_chk(app, app.gchr_x[i], app.gchr_y[i])
						)) {
							break;
						}
					}
					else if(app.gchr_char_type[num] == 1 &&
					mod == 2 &&
					(app.gchr_char_type[i] == 2 ||
					app.gchr_char_type[i] == 9 ||
					app.gchr_char_type[i] == 11 ||
					app.gchr_char_type[i] == 12) &&
					(x >= app.gchr_x[i] &&
					x < (app.gchr_x[i] + app.gchr_atr_size_x[i]) &&
					y >= app.gchr_y[i] &&
					y < (app.gchr_y[i] + app.gchr_atr_size_y[i]))
					) {
						// Targets of char type 2, 9, 11 or 12 can still be hit, but only by a char
						// type 1 num with mod 2.
						break;
					}
				}
		}
		// An ascending scan that ran out leaves i at ee+1, so it is turned into -1.
		if(wspd > 0 && i > ee) {
			i = -1;
		}
		// When air_ship_ofy is positive, num is the player and scr_flg[KEY_DIR_23] is 2, only a
		// char type 10 hit is reported.
		if(app.air_ship_ofy > 0 && num == app.plyIdx && app.scr_flg[KEY_DIR_23] == 2) {
			if(i >= 0 && app.gchr_char_type[i] == 10) {
				return(i);
			}
			else {
				return(-1);
			}
		}
		return(i);
	}

	//-------------------------------------------------------------------------
	// turabo_throw用（object以外の当たり判定）
	//-------------------------------------------------------------------------
	private int chr_hit_chk2(GameLib app, int num, int x, int y) {
		int i;
		int sx1, sy1, sx2, sy2;
		
		sx2 = x + (int)app.gchr_atr_size_x[num];
		sy2 = y + (int)app.gchr_atr_size_y[num];
		i = app.eveChrCnt - 1;
		for(; i >= 0; i--) {
			if(
			i == num ||
			i == app.ply_act_num ||
			i == app.ply_sub_num ||
			app.gchr_char_type[i] == 14) {
				continue;
			}
			sx1 = sx2;
			sy1 = sy2;
			if(gchr_chk_life(app, i) &&
			(app.gchr_flg[i] & 32) == 0 &&
			app.gchr_char_type[i] != 2 &&
			app.gchr_char_type[i] != 9 &&
			app.gchr_char_type[i] != 11 &&
			app.gchr_char_type[i] != 12) {
				int sx3, sy3;
				sx3 = app.gchr_x[i] + app.gchr_atr_size_x[i];
				sy3 = app.gchr_y[i] + app.gchr_atr_size_y[i];
				if(x < sx3 && sx1 > app.gchr_x[i] &&
				y < sy3 && sy1 > app.gchr_y[i]) {
					break;
				}
			}
		}
		return(i);
	}
	
	//-------------------------------------------------------------------------
	// object同士の当たり判定
	//-------------------------------------------------------------------------
	public int chr_box_hit_chk(GameLib app, int num, int x, int y) {
		int i, box_flg = 0;
		int sx1, sx2, sy1, sy2;
		
		sx2 = x + 60;
		sy2 = y + 60;
		for(i = (app.eveChrCnt - 1); i >= 0; i--) {
			box_flg = 0;
			if(i == num ||
			i == app.ply_act_num ||
			i == app.ply_sub_num ||
			app.gchr_char_type[i] == 14) {
				continue;
			}
			sx1 = sx2;
			sy1 = sy2;
			if(gchr_chk_life(app, i)) {
				switch (app.gchr_image_num[i]) {
				case 62:
					box_flg = 1;
					break;
				case 63:
					box_flg = 1;
					break;
				case 64:
					box_flg = 1;
					break;
				case 65:
					box_flg = 1;
					break;
				case 66:
					box_flg = 1;
					break;
				case 67:
					box_flg = 1;
					break;
				}
				if (box_flg != 0) {
					int sx3, sy3;
					sx3 = app.gchr_x[i] + 60;
					sy3 = app.gchr_y[i] + 60;
					if(x < sx3 && sx1 > app.gchr_x[i] &&
					y < sy3 && sy1 > app.gchr_y[i]) {
						return(i);
					}
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Does the same overlap test as chr_hit_chk2, but both boxes are fixed 60x60 squares; the loop
	/// ends with i at -1 when nothing overlaps.
	/// </summary>
	public int chr_hit_chk3(GameLib app, int num, int x, int y) {
		int i;
		int sx1, sy1, sx2, sy2;
		
		sx2 = x + 60;
		sy2 = y + 60;
		i = app.eveChrCnt-1;
		for(; i >= 0; i--) {
			if(i == num ||
			i == app.ply_act_num ||
			i == app.ply_sub_num ||
			app.gchr_char_type[i] == 14) {
				continue;
			}
			sx1 = sx2;
			sy1 = sy2;
			if(gchr_chk_life(app, i) &&
			(app.gchr_flg[i] & 32) == 0 &&
			app.gchr_char_type[i] != 2 &&
			app.gchr_char_type[i] != 9 &&
			app.gchr_char_type[i] != 11 &&
			app.gchr_char_type[i] != 12) {//OBJ2SND
				int sx3, sy3;
				sx3 = app.gchr_x[i] + 60;
				sy3 = app.gchr_y[i] + 60;
				if(x < sx3 && sx1 > app.gchr_x[i] &&
				y < sy3 && sy1 > app.gchr_y[i]) {
					break;
				}
			}
		}
		return(i);
	}
	
	// タマゴ移動時、壁を超えている時の対象高さ
	private void chr_height_set(GameLib app, int num) {
		int i, j, k;
		int x2, y2;
		int smx, smy;
		
		// Heights are left as they are once SYS_KEY_BUTTON_MOVE_END is set in flg2.
		if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_MOVE_END) != 0) {
			return;
		}
		// Uses size-1, so each corner falls inside the box. Pass 0 samples top-left, 1 top-right,
		// 2 bottom-left and 3 bottom-right; an object at (120, 60) of size 60 samples (120,60),
		// (179,60), (120,119) and (179,119), which all lie in cell (2,1).
		x2 = app.gchr_atr_size_x[num] - 1;
		y2 = app.gchr_atr_size_y[num] - 1;
		
		for(i = 0; i < 4; i += 1) {
			j = app.gchr_object_x[num];
			k = app.gchr_object_y[num];
			switch(i) {
			case 1:
				j += x2;
				break;
			case 2:
				k += y2;
				break;
			case 3:
				j += x2;
				k += y2;
				break;
			}
			smx = j / 60;
			smy = k / 60;
				// A corner outside the map keeps its earlier height. Only the low 4 bits of the
				// map height are stored.
				if(smx >= 0 && smx < app.map_size_x && smy >= 0 && smy < app.map_size_y) {
					app.gchr_height[num][i] = (sbyte)(app.map_dat_height[smx][smy] & 0x000f);
				}
		}
	}
	
	//-------------------------------------------------------------------------
	// object AREA との当たり判定
	//-------------------------------------------------------------------------
	private int chr_area_hit_chk(GameLib app, 
	int num, int x, int y, int chk, int par) {
		int i;
		int sx1, sx2, sy1, sy2;
		int len, wsx;
		
		i = -1;
		if (gchr_chk_life(app, chk) &&
		(app.gchr_flg[chk] & 32) == 0 &&
		app.gchr_char_type[chk] != 2 &&
		app.gchr_char_type[chk] != 9 &&
		app.gchr_char_type[chk] != 11 &&
		app.gchr_char_type[chk] != 12) {
			wsx = (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
			wsx = (wsx * par / 100);
			sx1 = x + app.gchr_atr_size_x[num] / 2;
			sy1 = y + app.gchr_atr_size_y[num] / 2;
			sx2 = app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2;
			sy2 = app.gchr_y[chk] + app.gchr_atr_size_y[chk] / 2;
			len = sub_dis_get(app, sx1, sy1, sx2, sy2);
			if(len <= wsx) {
				i = chk;
			}
		}
		return(i);
	}
	
	/// <summary>
	/// Tracks whether characters 0 and 1 stand on switch num, using bits 2 and 4 of scr_flg[6], and
	/// fires the switch event when that set goes from empty to non-empty or back.
	/// </summary>
	private void switch_on_chr_chk(GameLib app, int num) {
		int i;
		int bit_on_flg = 0;
		int chk_mod = 0;
		int wflg;
		int wscr, eve_idx;
		int hit_num;
		int h1, w1;
		
		eve_idx = 6;
		wscr = app.scr_hensu[269 + app.ply_sub_num];
		// Runs only when the player's fixed-point position, ply_fmov scaled by 0x10000, equals its
		// pixel position times 0x10000.
		w1 = (int)app.gchr_x[app.plyIdx] * 0x10000;
		h1 = (int)app.gchr_y[app.plyIdx] * 0x10000;
		
		if(app.ply_fmov_x[app.plyIdx] == w1 &&
		app.ply_fmov_y[app.plyIdx] == h1) {
			for (i = 0; i < 2; i += 1) {
				if (i == app.plyIdx ||
				(wscr >= 0 && wscr < 2 && ((app.scr_hensu[3700] & 2) != 0))) {
					wflg = KEY_DIR_ANA_ALL;
					// A slot already standing on the switch is tested with radius percent 80
					// instead of KEY_DIR_ANA_ALL.
					if ((app.scr_flg[eve_idx] & (1 << (1 + i))) != 0) {
						wflg = (80);
					}
					if (chr_area_hit_chk(app, num, 
					(int)app.gchr_x[num], (int)app.gchr_y[num], i, 
						(int)wflg) != -1) {
						bit_on_flg |= (1 << ((1 + i) & 31));
					}
					chk_mod = 1;
				}
			}
		}
		
		if (chk_mod != 0) {
			hit_num = -1;
			// Changes between two non-empty bit sets store the new bits but do not fire the event.
			if (app.scr_flg[eve_idx] == 0) {
				if (bit_on_flg != 0) {
					hit_num = num;
				}
			} else if(bit_on_flg == 0) {
				hit_num = num;
			}
			app.scr_flg[eve_idx] = (sbyte)(bit_on_flg);
			if (hit_num != -1) {
				app.scr_hensu[KEY_DIR_SC_DN] = 1;
				Scr_event_go_chk(app, (short)num);
			}
		}
	}
	
	// 出る確率が無い(tbox)
	private void tbox_tmp_think(GameLib app, int num) {
		// フラグ　2:を判定を行わない
		if((app.gchr_flg[num] & KEY_DIR_2) == 0 && app.gchr_think_cnt[num] > 0) {
			// While KEY_DIR_2 is clear and the counter is positive, each call counts down and
			// clears flag 32. Below 6, even counts set KEY_DIR_18, and reaching 0 sets KEY_DIR_2,
			// which ends the countdown; for example, 6 counts down to 5, then 4 sets 18, 2 sets
			// 18, and 0 sets 18 and 2. KEY_DIR_18 is never cleared here.
			app.gchr_think_cnt[num] -= 1;
			app.gchr_flg[num] &= (~32);
			if(app.gchr_think_cnt[num] < 6 && (app.gchr_think_cnt[num] & 1) == 0) {
				// フラグ　18:dat　を描かないフラグ
				app.gchr_flg[num] |= KEY_DIR_18;
			}
			if(app.gchr_think_cnt[num] == 0) {
				app.gchr_flg[num] |= KEY_DIR_2;
			}
		}
	}
	
	// 足場を置けるかどうか
	private bool nul_floor_chk(GameLib app, int x, int y) {
		int ck1, floor_x, floor_y;
		
		// Returns false when the tile's low 12 bits lie within atrWlk[KEY_DIR_7]..atrWlk[3], and
		// true otherwise.
		floor_x = x / 60;
		floor_y = y / 60;
		ck1 = app.map_data[floor_x][floor_y] & 0x0fff;
		// GIGAふつうの足場は怒る
		if(ck1 >= app.atrWlk[KEY_DIR_7] && ck1 <= app.atrWlk[3]) {
			return false;
		}
		return true;
	}
	
	// 足場とのDISが最大かのチェック
	private int mov_flo_dis_chk(GameLib app, int num, int ofsx, int ofsy) {
		int ck1, px, py, yt;
		
		// The probe point is the horizontal centre plus ofsx. With a negative ofsy, py is the top
		// edge plus ofsy and yt is -1; otherwise py lies one step of 60/cel_move_cnt above the
		// bottom edge, so a cel_move_cnt of 4 gives a 15-pixel step.
		px = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + ofsx;
		if(ofsy < 0) {
			py = app.gchr_y[num] + ofsy;
			yt = -1;
		}
		else {
			py = app.gchr_y[num] + (app.gchr_atr_size_y[num] - (60 / cel_move_cnt)) + ofsy;
			yt = app.gchr_y[num] + app.gchr_atr_size_y[num];
		}
		// Scans live move type 5 floors from the top slot down and returns the first match; if
		// none match, the loop leaves ck1 at -1.
		for(ck1 = app.eveChrCnt - 1; ck1 >= 0; ck1 -= 1) {
			if(app.gchr_move_type[ck1] == 5 && gchr_chk_life(app, ck1)) {
				int gx, gy;
				if(app.plyIdx == num) {
					gx = app.gchr_atr_size_x[ck1];
					gy = app.gchr_atr_size_y[ck1];
					if(px >= app.gchr_x[ck1] && px <= app.gchr_x[ck1] + gx &&
					py >= app.gchr_y[ck1] && py <= app.gchr_y[ck1] + gy) {
						// For the player, the bottom edge yt may sit up to three steps below the
						// floor's bottom when now_mov_flg is 0, and up to one step otherwise.
						if(app.now_mov_flg == 0) {
							if(yt <= app.gchr_y[ck1] + gy + ((60 / cel_move_cnt) * 3)) {
								return(ck1);
							}
						}
						else if(yt <= app.gchr_y[ck1] + gy + ((60 / cel_move_cnt) * 1)) {
							return(ck1);
						}
					}
				}
				else if(app.lif_thw_flg == 0) {
					gx = app.gchr_atr_size_x[ck1];
					gy = app.gchr_atr_size_y[ck1];
					if(px >= app.gchr_x[ck1] && px <= app.gchr_x[ck1] + gx) {
						if(num == app.plyIdx || num == app.ply_sub_num) {
							// red carry
							if(ofsy == 0 && ofsx == 0) {
								// 坂道底
								if(py <= app.gchr_y[ck1] + (gy / 2)) {
									if(py + (60 / cel_move_cnt) >= app.gchr_y[ck1] && py + (60 / cel_move_cnt) <= app.gchr_y[ck1] + gy) {
										return(ck1);
									}
								}
								else if(py - (60 / cel_move_cnt) >= app.gchr_y[ck1] &&
								py - (60 / cel_move_cnt) <= app.gchr_y[ck1] + (gy / 2) + ((60 / cel_move_cnt) * 2)) {
									return(ck1);
								}
							}
							// 坂道斜面
							else if(py + (60 / cel_move_cnt) >= app.gchr_y[ck1] && py + (60 / cel_move_cnt) <= app.gchr_y[ck1] + gy) {
								return(ck1);
							}
						}
						else if(py + (60 / cel_move_cnt) >= app.gchr_y[ck1] && py + (60 / cel_move_cnt) <= app.gchr_y[ck1] + gy) {
							return(ck1);
						}
					}
				}
				else if(app.gchr_char_type[num] == 0) {
					gx = app.gchr_atr_size_x[ck1];
					gy = app.gchr_atr_size_y[ck1];
					if(px > app.gchr_x[ck1] && px < app.gchr_x[ck1] + gx &&
					py > app.gchr_y[ck1] && py < app.gchr_y[ck1] + gy) {
						return(ck1);
					}
				}
				else {
					// When lif_thw_flg is set and num is not char type 0, the first live floor
					// found ends the search with -1.
					return(-1);
				}
			}
		}
		return(ck1);
	}

	// ブロックの上に乗っているかどうか
	private int map_fal_chk(GameLib app, int num) {
		int fx, fy, hit_typ, hy;
		
		// Reports no block (0) while scr_hensu[3] is KEY_DIR_MENU or ply_ent_flg is set.
		if(app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) {
			return 0;
		}
		// Both the centre tile and the tile at 3/4 of the height must be within
		// atrWlk[KEY_DIR_7]..atrWlk[3]. For example, y 100 with height 60 gives rows 130/60 = 2
		// and 145/60 = 2.
		fx = (app.gchr_x[num] + (int)app.gchr_atr_size_x[num] / 2) / 60;
		fy = (app.gchr_y[num] + (int)app.gchr_atr_size_y[num] / 2) / 60;
		hit_typ = map_hit_get(app, num, fx, fy, 0);
		if(hit_typ >= app.atrWlk[KEY_DIR_7] && hit_typ <= app.atrWlk[3]) {
			hy = (app.gchr_y[num] + app.gchr_atr_size_y[num] * 3 / 4) / 60;
			hit_typ = map_hit_get(app, num, fx, hy, 0);
			if(hit_typ < app.atrWlk[KEY_DIR_7] || hit_typ > app.atrWlk[3]) {
				return 0;
			}
			// cobwebが無いか調べる
			if(cobweb_pos_chk(app, fx * 60, fy * 60) != -1) {
				return 0;
			}
			return 1;
		}
		return 0;
	}
	
	// sapuriの判定
	private int mov_srp_chk(GameLib app, int num, int spd, int mod) {
		int wtyp;
		int tx, ty, nx, ny;
		int wmuki;
		
		// mod 0 uses the move direction, and any other mod uses the facing direction. The next
		// position is taken spd pixels ahead using muki_pos_get2.
		wmuki = mod == 0 ? app.gchr_move_muki[num] :
		app.gchr_muki[num];
		tx = muki_pos_get2(app, 0, (short)app.gchr_x[num], (sbyte)wmuki, spd);
		ty = muki_pos_get2(app, 1, (short)app.gchr_y[num], (sbyte)wmuki, spd);
		if(mod == 0) {
		// sp 歩き
			if(wmuki == 1 || wmuki == 5 || wmuki == 4) {
				ty -= 1;
			}
			if(wmuki == 2 || wmuki == 5 || wmuki == 6) {
				tx -= 1;
			}
			if(wmuki == 4) {
				tx += 1;
			}
			nx = tx + (int)app.gchr_atr_size_x[num] / 2;
			ny = ty + (int)app.gchr_atr_size_y[num] / 2;
		} else {
		//sp 投げ下げ
			//斜め時？
			if((wmuki & 1) == 0) {
				ty += (int)app.gchr_atr_size_y[num] / 2;
			} else {
				tx += (int)app.gchr_atr_size_x[num] / 2;
			}
			if(wmuki == 0) {
				tx += (int)app.gchr_atr_size_x[num] - 1;
			}
			if(wmuki == 3) {
				ty += (int)app.gchr_atr_size_y[num] - 1;
			}
			nx = tx;
			ny = ty;
		}
		nx = nx / 60;
		ny = ny / 60;
		// The mask 0x20ff keeps the low byte and bit 0x2000 of the map cell.
		wtyp = app.map_data[nx][ny] & 0x20ff;
		if(mod == 0) {
			// mod 0 keeps full speed only on tiles in (atrWlk[3], atrWlk[5]]; otherwise it falls
			// through and returns spd/2.
			if(wtyp > (int)app.atrWlk[3] && wtyp <= (int)app.atrWlk[5]) {
				return(spd);
			}
		}
		else {
			// Otherwise, when the probe tile is above atrWlk[3], spd becomes the distance to the
			// cell edge. For example, gchr_x 130 gives |120-130| = 10, and for wmuki 0 this
			// becomes 60-10 = 50; an aligned position gives 0.
			if(wtyp > app.atrWlk[3]) {
				if((wmuki & 1) == 0) {
					spd = app.gchr_x[num] / 60 * 60 - app.gchr_x[num];
				}
				else {
					spd = app.gchr_y[num] / 60 * 60 - app.gchr_y[num];
				}
				if(spd < 0) {
					spd *= (-1);
				}
				if(wmuki == 0 || wmuki == 3) {
					if(spd > 0) {
						spd = 60 - spd;
					}
				}
			}
			return(spd);
		}
		return(spd / 2);
	}
	
	// objectスパーク座標補正
	private int bos_correc_pos(GameLib app, int num, int cod, int pos) {
		// Returns pos-60 when pos lies past the character's own coordinate on the given axis and
		// the move direction has the matching parity: odd for cod 0 (x) and even for cod 1 (y).
		// Otherwise it returns 0, which chr_hit_chk_sub reads as no corrected point.
		int ret = 0;
		
		if(cod == 0 && (app.gchr_move_muki[num] & 1) == 1) {
			if(pos - app.gchr_x[num] > 0) {
				ret = pos - 60;
			}
		} else if(cod == 1 &&
		(app.gchr_move_muki[num] & 1) == 0 &&
		pos - app.gchr_y[num] > 0) {
			ret = pos - 60;
		}
		return(ret);
	}
	
	/// <summary>
	/// For mod 0, sums map_flo_max_tbl[map][0..pla-1]; for example, a row {2,1,3} with pla 2 gives
	/// 3. Any other mod, or a pla of 0 or less, gives 0.
	/// </summary>
	private int get_map_item_num2(GameLib app, int map, int pla, int mod)
	{
		int i;
		int ret = 0;
		
		for (i = 0; i < pla; i++) {
			if (mod == 0) {
				ret += map_flo_max_tbl[map][i];
			}
		}
		return(ret);
	}
	
	private void sp_chr_init(GameLib app) {
		// Clears the 20 ids at 3780 and the count at 3736; the x, y, image and direction columns
		// at 3740, 3760, 3800 and 3820 keep their old values.
		for (int i = 0; i < 20; i += 1) {
			app.scr_hensu[3780+i] = 0;
		}
		app.scr_hensu[3736] = 0;
	}
	
	/// <summary>
	/// Record k is stored as id 3780+k, x 3740+k, y 3760+k, image 3800+k and direction 3820+k. A
	/// known num gets its saved state restored into both its live and object coordinates.
	/// </summary>
	private void sp_chr_req(GameLib app, int num) {
		int i, ofs;
		int flg = 0;
		
		ofs = app.scr_hensu[3736];
		for (i = 0; i < ofs; i++) {
			flg = i;
			if (app.scr_hensu[3780+flg] == num) {
				app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3740+flg];
				app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3760+flg];
				app.gchr_image_num[num] = (sbyte)(app.scr_hensu[3800+flg] & 0xff);
				app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(app.scr_hensu[3820+flg] & 0xff);
				break;
			}
		}
		// The break leaves i below ofs, so a new record is added only when num was not found and
		// fewer than 20 records exist.
		if (i == ofs && i < 20) {
			flg = i;
			app.scr_hensu[3780+flg] = (short)num;
			app.scr_hensu[3740+flg] = (short)app.gchr_object_x[num];
			app.scr_hensu[3760+flg] = (short)app.gchr_object_y[num];
			app.scr_hensu[3800+flg] = (short)(app.gchr_image_num[num] & 0xff);
			app.scr_hensu[3820+flg] = (short)(app.gchr_muki[num] & 0xff);
			app.scr_hensu[3736] += 1;
		}
	}
	
	private int sp_chr_idx_get(GameLib app, int num) {
		int i, ofs;
		int ret = -1;
		
		ofs = app.scr_hensu[3736];
		for (i = 0; i < ofs; i += 1) {
			int a = app.scr_hensu[3780+i];
			// An id of 0 never matches, so slot 0 cannot be found, and -1 is returned.
			if (a != 0 && a == num) {
				ret = i;
				break;
			}
		}
		return(ret);
	}
	
	private void sp_chr_hensu_set(GameLib app, int num) {
		int i;
		
		i = sp_chr_idx_get(app, num);
		// Characters with no record are ignored.
		if (i >= 0) {
			app.scr_hensu[3740+i] = app.gchr_x[num];
			app.scr_hensu[3760+i] = app.gchr_y[num];
			app.scr_hensu[3800+i] = (short)(app.gchr_image_num[num] & 0xff);
			app.scr_hensu[3820+i] = (short)(app.gchr_muki[num] & 0xff);
		}
	}
	
	/// <summary>
	/// Returns 1 as soon as any saved floor or sp_chr record differs from the live state, and 0
	/// otherwise.
	/// </summary>
	private int sp_chr_save_chk(GameLib app) {
		int ofs;
		int a1, idx, a5, a6, a7;
		int ret;
		int wmap, wplayer;
		
		ret = 0;
		a6 = 0;
		wmap = app.scr_hensu[299];
		wplayer = app.scr_hensu[300];
		// Floors are compared only when the map_flo_max_tbl entry for the current map
		// (scr_hensu[299]) and player (scr_hensu[300]) is positive. The scan starts at slot 2.
		a5 = map_flo_max_tbl[wmap][wplayer];
		if (a5 > 0) {
			ofs = 2;
			for (; ofs < app.eveChrCnt; ofs += 1) {
				if (app.gchr_move_type[ofs] == 5 && gchr_chk_life(app, ofs)) {
					// After flo_idx_max floors have been compared, the remaining floors are passed
					// over.
					if (a6 == app.flo_idx_max) {
						continue;
					}
					// The floor's record base is flo_start_idx plus column 1 of its flo_thk_tbl
					// row. The third word packs speed<<8 | direction, so speed 4 with direction 1
					// gives 1025.
					idx = app.flo_start_idx + (int)flo_thk_tbl[app.gchr_think_val[ofs]][1];
					if (app.scr_hensu[3737+idx] != (int)app.gchr_x[ofs] ||
					app.scr_hensu[3738+idx] != (int)app.gchr_y[ofs] ||
					app.scr_hensu[3739+idx] != (short)((app.gchr_spd[ofs] << 8) | (sbyte)app.gchr_move_muki[ofs])) {
						ret = 1;
						break;
					}
					a6 += 1;
				}
			}
		}
		a5 = app.scr_hensu[3736];
		ofs = 0;
		for (; ofs < a5; ofs += 1) {
			a7 = ofs;
			a1 = app.scr_hensu[3780+a7];
			// Only records with a positive id are compared.
			if (a1 > 0) {
				if (app.scr_hensu[3740+a7] != (int)app.gchr_x[a1] ||
				app.scr_hensu[3760+a7] != (int)app.gchr_y[a1] ||
				app.scr_hensu[3800+a7] != ((int)app.gchr_image_num[a1] & 0xff) ||
				app.scr_hensu[3820+a7] != ((int)app.gchr_muki[a1] & 0xff)) {
					ret = 1;
					break;
				}
			}
		}
		return(ret);
	}
	
	/// <summary>
	/// Goes through the same floors and records as sp_chr_save_chk but writes the live values into
	/// scr_hensu.
	/// </summary>
	private void sp_chr_save(GameLib app, int map, int pla) {
		int ofs;
		int a1, idx, a5, a6, a7;
		
		a6 = 0;
		a5 = map_flo_max_tbl[map][pla];
		if (a5 > 0) {
			ofs = 2;
			for (; ofs < app.eveChrCnt; ofs += 1) {
				if (app.gchr_move_type[ofs] == 5 && gchr_chk_life(app, ofs)) {
					if (a6 == app.flo_idx_max) {
						continue;
					}
					idx = app.flo_start_idx + (int)flo_thk_tbl[app.gchr_think_val[ofs]][1];
					app.scr_hensu[3737+idx] = (short)app.gchr_x[ofs];
					app.scr_hensu[3738+idx] = (short)app.gchr_y[ofs];
					app.scr_hensu[3739+idx] = (short)((app.gchr_spd[ofs] << 8) | (sbyte)app.gchr_move_muki[ofs]);
					a6 += 1;
				}
			}
		}
		a5 = app.scr_hensu[3736];
		ofs = 0;
		for (; ofs < a5; ofs += 1) {
			a7 = ofs;
			a1 = app.scr_hensu[3780+a7];
			if (a1 > 0) {
				app.scr_hensu[3740+a7] = (short)app.gchr_x[a1];
				app.scr_hensu[3760+a7] = (short)app.gchr_y[a1];
				app.scr_hensu[3800+a7] = (short)((int)app.gchr_image_num[a1] & 0xff);
				app.scr_hensu[3820+a7] = (short)((int)app.gchr_muki[a1] & 0xff);
			}
		}
	}

	private void chr_lift_save(GameLib app, int map, int pla, int num, int mode) {
		int i, ofs, a1;
		
		ofs = app.scr_hensu[3736];
		i = 0;
		for (; i < ofs; i += 1) {
			int j = i;
			a1 = app.scr_hensu[3780+j];
			// Mode 0 refreshes every record with a nonzero id; any other mode refreshes only num's
			// record.
			if (mode == 0) {
				if (a1 != 0) {
					app.scr_hensu[3740+j] = (short)app.gchr_x[a1];
					app.scr_hensu[3760+j] = (short)app.gchr_y[a1];
					app.scr_hensu[3800+j] = (short)((int)app.gchr_image_num[a1] & 0xff);
					app.scr_hensu[3820+j] = (short)((int)app.gchr_muki[a1] & 0xff);
				}
			}	// 単体保存
			else {
				if(a1 != 0 && a1 == num) {
					app.scr_hensu[3740+j] = (short)app.gchr_x[a1];
					app.scr_hensu[3760+j] = (short)app.gchr_y[a1];
					app.scr_hensu[3800+j] = (short)((int)app.gchr_image_num[a1] & 0xff);
					app.scr_hensu[3820+j] = (short)((int)app.gchr_muki[a1] & 0xff);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns false when the box (x, y, sizX, sizY) overlaps the 60x60 saved cell of any other
	/// record, or the player's box when num is not the player. Edges that touch count as overlap,
	/// because px2 = x+sizX is compared inclusively.
	/// </summary>
	private bool lift_suc_chk(GameLib app, int num, int x, int y, int sizX, int sizY) {
		int i, ofs;
		int a1;
		int px1, px2, py1, py2;
		
		px1 = x;
		px2 = px1 + sizX;
		py1 = y;
		py2 = py1 + sizY;
		ofs = app.scr_hensu[3736];
		i = 0;
		// nのロープチェック
		for (; i < ofs; i += 1) {
			int j = i;
			a1 = app.scr_hensu[3780+j];
			if(a1 != 0 && a1 != num) {
				int ax, bx, ay, by;
				ax = app.scr_hensu[3740+j];
				ay = app.scr_hensu[3760+j];
				bx = ax + 60 - 1;
				by = ay + 60 - 1;
				if (px1 <= bx && px2 >= ax &&
				py1 <= by && py2 >= ay) {
					return false;
				}
			}
		}
		if (num != app.plyIdx) {
			int ax, bx, ay, by;
			ax = (int)app.gchr_x[app.plyIdx];
			ay = (int)app.gchr_y[app.plyIdx];
			bx = ax + ((int)app.gchr_atr_size_x[app.plyIdx] - 1);
			by = ay + ((int)app.gchr_atr_size_y[app.plyIdx] - 1);
			if (px1 <= bx && px2 >= ax &&
			py1 <= by && py2 >= ay) {
				return false;
			}
		}
		return true;
	}

	private void kotei_flo_init(GameLib app) {
		app.kotei_flo_cnt = 0;
		for (int n = 0; n < 16; n += 1) {
			app.kotei_flo_num[n] = -1;
		}
	}

	/// <summary>
	/// Remembers the first free slot. Finding num already present sets idx and breaks early, so i
	/// stays below 16 and nothing is written.
	/// </summary>
	private void kotei_flo_req(GameLib app, int num) {
		int i;
		int idx = -1;
		
		for (i = 0; i < 16; ++i) {
			if (app.kotei_flo_num[i] == -1 && idx == -1) {
				idx = i;
			} else if (app.kotei_flo_num[i] == num) {
				idx = i;
				break;
			}
		}
		if (i == 16 && idx != -1) {
			app.kotei_flo_num[idx] = (short)num;
			// Position and size are stored in tiles; for example, x 125 with width 120 gives tile
			// 2 and width 2.
			app.kotei_flo_x[idx] = (short)(app.gchr_x[num] / 60);
			app.kotei_flo_y[idx] = (short)(app.gchr_y[num] / 60);
			app.kotei_flo_sx[idx] = (short)(app.gchr_atr_size_x[num] / 60);
			app.kotei_flo_sy[idx] = (short)(app.gchr_atr_size_y[num] / 60);
			app.kotei_flo_cnt += 1; 
		}
	}
	
	private void kotei_flo_free(GameLib app, int num) {
		int i;
		int idx = -1;
		
		for (i = 0; i < 16; i += 1) {
			if (app.kotei_flo_num[i] == num) {
				idx = i;
				break;
			}
		}
		// Freeing an id that is not in the table does nothing; a count below zero resets the whole
		// table.
		if (idx != -1) {
			app.kotei_flo_num[idx] = -1;
			app.kotei_flo_cnt -= 1;
			if (app.kotei_flo_cnt < 0) {
				kotei_flo_init(app);
			}
		}
	}
	
	private int kotei_flo_chk(GameLib app, int mx, int my) {
		int i, i2;
		int ret = 0;
		
		i2 = 0;
		i = 0;
		// i2 counts occupied slots, so the scan stops after kotei_flo_cnt entries. A rectangle at
		// tile 2 with width 2 covers mx 2 and 3.
		for (; i2 < app.kotei_flo_cnt && i < 16; i+=1) {
			if (app.kotei_flo_num[i] != -1) {
				if (mx >= app.kotei_flo_x[i] && mx < app.kotei_flo_x[i] + app.kotei_flo_sx[i] &&
					my >= app.kotei_flo_y[i] && my < app.kotei_flo_y[i] + app.kotei_flo_sy[i]) {
						 ret = 1;
						break;
				}
				i2 += 1;
			}
		}
		return(ret);
	}

	// 移動床初期設定
	private void mov_flor_init(GameLib app, int num) {
		int i, x;
		int a1a, a1b, wmuki, a1d, work;
		int hit_flg = 0;
		
		// The lookup key is (scr_hensu[299] & 0x3f) << 2 | scr_hensu[300]; for example, 5 and 2
		// give 22. The table ends at a row whose column 0 is -1.
		work = ((app.scr_hensu[299] & 0x3f) << 0x02) | app.scr_hensu[300]; 
		for (i = 0; flo_thk_tbl[i][0] != -1; i++) {
			// The row must also have column 1 equal to flo_idx_max, so the nth floor set up for a
			// key takes that key's nth row.
			if (flo_thk_tbl[i][0] == work && flo_thk_tbl[i][1] == app.flo_idx_max ) {
				hit_flg = 1;
				app.gchr_think_val[num] = (short)i;
				a1a = flo_thk_tbl[i][3];
				a1b = flo_thk_tbl[i][4];
				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[i][5];
				x = flo_thk_tbl[i][6] * 2;
				app.gchr_bas_spd[num] = (short)x;
				app.gchr_flg[num] |= 128;
				app.gchr_spd[num] = app.gchr_bas_spd[num];
				// Column 7 names a scr_flg switch, with 999 meaning none. The floor stays still
				// until that flag is set, and mov_flor_flg_chk later starts it.
				if (flo_thk_tbl[i][7] != 999 && app.scr_flg[flo_thk_tbl[i][7]] == 0) {
					app.gchr_spd[num] = 0;
				}
				// An even column 2 gives direction 2 when column 3 is greater than column 4, or 0
				// otherwise; an odd column 2 gives 1 or 3 the same way.
				wmuki = (flo_thk_tbl[i][2] & 1) == 0 ?
				a1a > a1b ? 2 : 0 : a1a > a1b ? 1 : 3;
				app.gchr_move_muki[num] = (sbyte)wmuki;
				x = (int)flo_thk_tbl[i][4] * 60;
				work = app.flo_start_idx + app.flo_idx_max;
				a1d = (app.scr_hensu[3739+work] >> 8) & 0xff;
				// With no saved x (-1) or a zero saved speed byte, the current object position is
				// recorded. Otherwise the saved position and direction are restored, and the
				// target end switches to column 3 when the restored direction differs.
				if ((app.scr_hensu[3737+work] == -1) || (a1d <= 0)) {
					app.scr_hensu[3737+work] = app.gchr_object_x[num];
					app.scr_hensu[3738+work] = app.gchr_object_y[num];
				} else {
					app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3737+work];
					app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3738+work];
					app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[3739+work] & 0xff);
					app.gchr_think_cnt[num] = 0;
					if (wmuki != app.gchr_move_muki[num]) {
						x = flo_thk_tbl[i][3] * 60;
					}
				}
				// The target pixel goes to gchr_bef_x when column 2 is 0, and to gchr_bef_y
				// otherwise.
				if (flo_thk_tbl[i][2] == 0) {
					app.gchr_bef_x[num] = (short)x;
				} else {
					app.gchr_bef_y[num] = (short)x;
				}
				app.flo_idx_max += 1;
				break;
			}
		}
		// A floor with no matching row is registered as a fixed floor instead.
		if(hit_flg == 0) {
			kotei_flo_req(app, num);
		}
	}
	
	private int mov_flor_flg_chk(GameLib app, int num) {
		int ret = 0;
		int a1;
		
		a1 = app.gchr_think_val[num];
		// Returns 1 and restores the base speed only for a stopped floor whose switch flag is now
		// set; any other case returns 0.
		if(flo_thk_tbl[a1][7] != 999 && app.gchr_spd[num] == 0 && 
		app.scr_flg[flo_thk_tbl[a1][7]] != 0) {
			app.gchr_spd[num] = app.gchr_bas_spd[num];
			ret = 1;
		}
		return(ret);
	}
}
