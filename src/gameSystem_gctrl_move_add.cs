/*
 * Moves map characters toward their targets, tests where a character box may stand, and sets up
 * the player's action states. gctrl_gchr_move_add is the per-frame step. For the player it keeps
 * 16.16 fixed-point positions in ply_fmov_x/y, and when the player arrives with the same direction
 * still held it checks whether the walk may run on into the next cell. land_hit_chk tests box
 * corners against 60-pixel map cells and squ_hit_chk tests the box against other characters;
 * chr_nuru_move_chk and presence_chk combine the two. ply_act_chk returns an action code, and
 * ply_act_init writes flags in scr_hensu[3700], target pairs and speeds for an action.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	/// <summary>
	/// Advances character num one frame toward gchr_object_x/y. It returns 255 while the character
	/// is still moving, 2 once it arrives, and 0 when the player arrives but the next cell is
	/// blocked. eve == -1 marks an ordinary walk: only then do the speed overrides, arrival
	/// handling and carry-on logic run, and any other eve returns right after the position update.
	/// In mode 2 the fixed-point overshoot is dropped on arrival; in mode 1 the slip and boots
	/// checks run on landing.
	/// </summary>
	private int gctrl_gchr_move_add(gameSystem.GameLib app, int num, int mode, int eve) {
		int step = 0;
		int stepX = 0;
		int fixX = 0;
		int fixY = 0;
		int stepY = 0;
		int diffX = 0;
		int diffY = 0;
		if (eve == -1 && num == app.plyIdx) {
			this.player_old_mov = 2;
		}
		int result = 2;
		int speed = app.gchr_spd[num];
		if (eve == -1) {
			if (app.plyIdx == num) {
				app.old_speed = speed;
			}
			// The partner (ply_sub_num) reuses the player's last speed while Scr_lock_chk is
			// false, no character is being moved and the low two bits of scr_hensu[3700] are
			// clear. old_speed -1 means none is stored, so it falls back to half a grid unit, e.g.
			// 7 when 60 / cel_move_cnt is 15.
			if (app.ply_sub_num == num && !(this.Scr_lock_chk(app) || app.move_chr_cnt != 0 || (app.scr_hensu[3700] & 3) != 0)) {
				if (app.old_speed != -1) {
					speed = (int)app.old_speed;
				} else {
					speed = (int)(60 / gameSystem.cel_move_cnt / 2);
				}
			}
			// A nonzero ply_spd_chg overrides all of the above for slots 0 and 1.
			if (num < 2 && app.ply_spd_chg[num] != 0) {
				speed = (int)app.ply_spd_chg[num];
			}
		}
		// While the pushed character's think counter runs, each call spends one count and reports
		// 255 without moving it.
		if (app.pshChr == num && app.gchr_think_cnt[num] != 0) {
			app.gchr_think_cnt[num] -= 1;
			return 255;
		}
		short distX;
		short distY;
		short addX;
		short addY;
		// distX/distY keep the signed distance to the target; addX/addY become its magnitude.
		addX = (distX = (short)((int)app.gchr_object_x[num] - (int)app.gchr_x[num]));
		addY = (distY = (short)((int)app.gchr_object_y[num] - (int)app.gchr_y[num]));
		if (addX < 0) {
			addX *= -1;
		}
		if (addY < 0) {
			addY *= -1;
		}
		if (num == app.plyIdx && eve == -1) {
			// Player path: target and current position are scaled by 65536 so fractional steps add
			// up across frames.
			int ply_fmov_x = (int)app.gchr_object_x[num] * 65536;
			int ply_fmov_y = (int)app.gchr_object_y[num] * 65536;
			fixX = (int)app.ply_fmov_x[num];
			fixY = (int)app.ply_fmov_y[num];
			int moveX;
			diffX = moveX = ply_fmov_x - (int)app.ply_fmov_x[num];
			int moveY;
			diffY = moveY = ply_fmov_y - (int)app.ply_fmov_y[num];
			// A nonzero ply_fmov_spd is already a fixed-point step; otherwise the pixel speed is
			// scaled, so speed 8 gives 524288.
			if (app.ply_fmov_spd[num] != 0) {
				step = (int)app.ply_fmov_spd[num];
			} else {
				step = speed * 65536;
			}
			// Moving on both axes scales the step by 49152/65536, three quarters: 524288 becomes
			// 393216, six pixels per axis, with a floor of 49152. The cut is skipped while
			// chg_key_flg is set, or while effect 3 to 5 runs with a non-negative count.
			if (app.chg_key_flg == 0L && (app.ply_efe_num < 3 || app.ply_efe_num > 5 || app.ply_efe_cnt < 0) && diffX != 0 && diffY != 0) {
				long diagRate = 49152L;
				long work = (long)step;
				work = work * diagRate;
				work /= 65536L;
				step = (int)work;
				if (step < diagRate) {
					step = (int)diagRate;
				}
				app.ply_buf_chk = 0;
			}
			if (diffX > 0) {
				stepX = step;
			} else if (diffX < 0) {
				stepX = step * -1;
			}
			if (diffY > 0) {
				stepY = step;
			} else if (diffY < 0) {
				stepY = step * -1;
			}
			// ply_fmov advances by the full step even past the target, while fixX below is clamped
			// to the remaining distance. On arrival the gap between them is the overshoot that the
			// carry-on check further down reuses.
			app.ply_fmov_x[num] += stepX;
			app.ply_fmov_y[num] += stepY;
			if (moveX < 0) {
				moveX *= -1;
			}
			if (moveY < 0) {
				moveY *= -1;
			}
			if (moveX > step) {
				moveX = step;
			}
			if (moveY > step) {
				moveY = step;
			}
			if (diffX < 0) {
				moveX *= -1;
			}
			if (diffY < 0) {
				moveY *= -1;
			}
			fixX += moveX;
			fixY += moveY;
			app.gchr_x[num] = (short)(fixX / 65536);
			app.gchr_y[num] = (short)(fixY / 65536);
			// Not there yet: report 255. When slip attributes exist, a tile attribute above
			// atrWlk[3] and up to atrWlk[5] sets the slip key unless spike_chk holds.
			if (fixX != ply_fmov_x || fixY != ply_fmov_y) {
				this.shared_data.sys_window_flg |= gameSystem.KEY_DIR_2;
				result = 255;
				if (app.atrWlk[5] > 0) {
					int atr = this.talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
					if (atr > app.atrWlk[3] && atr <= app.atrWlk[5] && !this.spike_chk(app)) {
						this.srip_spc_key_set(app);
					}
				}
			} else {
				// Arrived. Mode 2 snaps ply_fmov to the target, removing the overshoot, so the
				// carry-on branch below cannot fire in that mode.
				if (mode == 2) {
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				}
				if (app.chg_key_flg != 0L) {
					app.chg_key_flgw = -1L;
				}
			}
		} else {
			// Each axis moves at most speed pixels with the sign of the remaining distance: distX
			// -25 at speed 8 moves -8, and a distance of 5 moves 5 and lands.
			if (addX > speed) {
				addX = (short)speed;
			}
			if (addY > speed) {
				addY = (short)speed;
			}
			if (distX < 0) {
				addX *= -1;
			}
			if (distY < 0) {
				addY *= -1;
			}
			app.gchr_x[num] += (short)addX;
			app.gchr_y[num] += (short)addY;
			if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) {
				if (num == (int)app.ply_sub_num && eve == -1) {
					app.old_speed = -1;
				}
				result = 255;
			}
			// Slots 0 and 1 keep their fixed-point copy in step, so a later player-path move
			// starts from the pixel position.
			if (num < 2) {
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}
		}
		// Event-driven moves stop here; the arrival handling below applies only to ordinary
		// walking.
		if (eve != -1) {
			return result;
		}
		if (result == 2) {
			if (num == app.plyIdx) {
				// Bit value 4 marks the walk as ended; it is cleared again if the walk carries on.
				app.player_walk_end_flg = (sbyte)((int)app.player_walk_end_flg | (1 << 2));
				if (app.scr_hensu[304] == 0 && !this.Scr_lock_chk(app) && app.scr_msg_wait == 0) {
					app.dmg_yuka_chk = 1;
				}
				// A difference means this frame's step went past the target. The direction comes
				// from ply_next_pos_key_get when sys_save[28] is at most 1 and no joy bit in 201
				// is held; otherwise it comes from joy, which also clears a pending route. With
				// flag 1024 set, no direction is read.
				if (fixX != (int)app.ply_fmov_x[num] || fixY != (int)app.ply_fmov_y[num]) {
					int keyVec = -1;
					if ((app.gchr_flg[num] & 1024L) == 0L) {
						if (app.sys_save[28] <= 1 && (app.joy & 201L) == 0L) {
							keyVec = this.key_vect_get(this.ply_next_pos_key_get(app));
						} else {
							keyVec = this.key_vect_get(app.joy);
							if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
								this.ply_next_pos_init(app);
							}
						}
					}
					// The walk runs on only when that direction equals the current facing.
					if (keyVec == (int)app.ply_fmov_muki[num]) {
						// nextX is where one more step would land. nextX and objX are snapped to
						// the 60 / cel_move_cnt grid, up when moving right and down when moving
						// left, so objX becomes the next cell boundary. On a 15-pixel grid,
						// overshooting target 45 to pixel 47 gives objX 60; moving left to 43
						// gives 30.
						int nextFixX = (int)app.ply_fmov_x[num];
						int nextX;
						if (stepX != 0) {
							nextFixX += stepX;
							nextX = nextFixX / 65536;
						} else {
							nextX = (int)app.ply_fmov_x[num] / 65536;
						}
						int objX = (int)app.ply_fmov_x[num] / 65536;
						if (diffX > 0) {
							nextX = (nextX + (int)(60 / gameSystem.cel_move_cnt - 1)) / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
							objX = (objX + (int)(60 / gameSystem.cel_move_cnt - 1)) / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
						} else if (diffX < 0) {
							nextX = nextX / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
							objX = objX / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
						}
						int nextFixY = (int)app.ply_fmov_y[num];
						int nextY;
						if (stepY != 0) {
							nextFixY += stepY;
							nextY = nextFixY / 65536;
						} else {
							nextY = (int)app.ply_fmov_y[num] / 65536;
						}
						int objY = (int)app.ply_fmov_y[num] / 65536;
						if (diffY > 0) {
							nextY = (nextY + (int)(60 / gameSystem.cel_move_cnt - 1)) / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
							objY = (objY + (int)(60 / gameSystem.cel_move_cnt - 1)) / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
						} else if (diffY < 0) {
							nextY = nextY / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
							objY = objY / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
						}
						// The next position is blocked by a character there with move type 16, by
						// one whose Scr_event_go_chk_sub says so, by map_fal_chk, or by a mode-99
						// attribute from 0 up to a positive atrWlk[3]. A blocked position ends the
						// walk with result 0.
						bool blocked = false;
						int hit = this.talk_chk(app, num, (short)nextX, (short)nextY, (sbyte)keyVec, 0);
						if (hit != -1) {
							if (app.gchr_move_type[hit] == 16) {
								blocked = true;
							} else {
								blocked = this.Scr_event_go_chk_sub(app, (short)hit, 1);
							}
						} else {
							app.bk_talk_id = hit;
							app.makParCnt = 0;
						}
						if (!blocked) {
							if (this.map_fal_chk(app, num) != 0) {
								blocked = true;
							} else {
								hit = this.talk_chk(app, num, (short)nextX, (short)nextY, (sbyte)keyVec, 99);
								if (hit >= 0 && app.atrWlk[3] > 0 && hit <= app.atrWlk[3]) {
									blocked = true;
								}
							}
						}
						if (blocked) {
							result = 0;
						} else {
							// If the facing has bit value 4 and the next position is passable, a
							// second cell must also be passable: the current pixel position plus
							// nuru_chk_tbl[facing][0], snapped down to the grid. If it is not,
							// 8192 is forced so the move fails.
							hit = this.mov_hit_chk(app, num, (short)nextX, (short)nextY, app.ply_fmov_muki[num], 0);
							if ((app.ply_fmov_muki[num] & 4) != 0 && hit < app.atrWlk[1] && (hit & 8192) == 0) {
								sbyte muki = app.ply_fmov_muki[num];
								int chkX = (app.gchr_x[num] + this.nuru_chk_tbl[(int)muki][0][0]) / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
								int chkY = (app.gchr_y[num] + this.nuru_chk_tbl[(int)muki][0][1]) / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt);
								hit = this.mov_hit_chk(app, num, (short)chkX, (short)chkY, muki, 0);
								if (hit >= app.atrWlk[1]) {
									hit = 8192;
								}
							}
							if (hit < app.atrWlk[1] && (hit & 8192) == 0) {
								// Carry on: the pixel position takes the overshoot, the target
								// moves to the next cell, the walk-end bit is cleared, and the
								// slip and boots checks of a new step run.
								app.gchr_x[num] = (short)(app.ply_fmov_x[num] / 65536);
								app.gchr_y[num] = (short)(app.ply_fmov_y[num] / 65536);
								app.gchr_object_x[num] = (short)objX;
								app.gchr_object_y[num] = (short)objY;
								app.player_walk_end_flg = (sbyte)((int)((byte)app.player_walk_end_flg & 251));
								this.shared_data.sys_window_flg |= gameSystem.KEY_DIR_2;
								result = 255;
								if (app.atrWlk[5] > 0) {
									hit = this.talk_chk(app, num, (short)nextX, (short)nextY, app.ply_fmov_muki[num], 3);
									if (hit > app.atrWlk[3] && hit <= app.atrWlk[5] && !this.spike_chk(app)) {
										this.srip_spc_key_set(app);
									}
								}
								this.boots_ctrl(app);
							}
						}
					}
				}
				// When the walk stops with 2 or 0, the fixed-point position is snapped to the
				// pixel one so no overshoot leaks into the next walk.
				if (result != 255) {
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
					if (mode == 1) {
						if (app.atrWlk[5] > 0) {
							int landAtr = this.talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
							if (landAtr > app.atrWlk[3] && landAtr <= app.atrWlk[5] && !this.spike_chk(app)) {
								this.srip_spc_key_set(app);
							}
						}
						this.boots_ctrl(app);
					}
				}
			} else if (app.gchr_char_type[num] == 4 && (app.gchr_flg[num] & 33554432L) != 0L) {
				int groundAtr = this.hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);
				if (groundAtr >= app.atrWlk[5]) {
					app.gchr_move_type[num] = 1;
					app.gchr_hp[num] = 0;
					app.gchr_flg[num] &= -33554561;
				}
			}
		}
		// While the player moves and scr_hensu[3700] has both bits 128 and 2, its speed and facing
		// are copied to chr_ind_spd and chr_ind_muki.
		if (result == 255 && num == app.plyIdx && (app.scr_hensu[3700] & 130) == 130) {
			app.chr_ind_spd = speed;
			app.chr_ind_muki = (sbyte)app.ply_fmov_muki[num];
		}
		if (app.gchr_move_type[num] == 0 && num == app.plyIdx) {
			app.ply_buf_chk = 0;
		}
		return result;
	}

	/// <summary>
	/// Walks the rows of nuru_chk_tbl[vec] and returns 1 or 2 when a row group allows the move,
	/// else 0. Each row holds an x offset, a y offset and a direction. A row with x -1 is a marker:
	/// y -2 ends a group checked by mov_hit_chk, y -1 ends the list, and any other y ends a group.
	/// The loop ends only on a return or a break at a marker row.
	/// </summary>
	private int chr_nuru_move_chk(gameSystem.GameLib app, int num, int vec, int speed) {
		// Only a type-0 character without flag 1024, with worpWalkOld at most 0, and with no
		// pending route unless sys_save[28] is set, is checked.
		if ((app.sys_save[28] != 0 || app.ply_next_pos_x == -1) && app.gchr_char_type[num] == 0 && (app.gchr_flg[num] & 1024L) == 0L && app.worpWalkOld <= 0) {
			if (app.gchr_char_type[num] == 0) {
				if (app.ply_fal_flg >= 2 || (app.scr_hensu[3700] & 128) != 0) {
					return 0;
				}
			}
			if ((app.gchr_flg[num] & 262144L) != 0L) {
				return 0;
			}
			app.nuru_vec = 0;
			int ret = 0;
			int idx;
			// A speed above one grid unit starts at row 0, a slower one at row 2.
			if (speed > (int)(60 / gameSystem.cel_move_cnt)) {
				idx = 0;
			} else {
				idx = 2;
			}
			int hitIdx = 0;
			for (;;) {
				if (hitIdx == 0) {
					// Each probe point is the current position plus the row offset, snapped down
					// to the grid. It is kept in nuru_xw/nuru_yw, with the row's direction in
					// nuru_vec.
					app.nuru_xw = (short)((int)(app.gchr_x[num] + this.nuru_chk_tbl[vec][idx][0]) / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt));
					app.nuru_yw = (short)((int)(app.gchr_y[num] + this.nuru_chk_tbl[vec][idx][1]) / (int)(60 / gameSystem.cel_move_cnt) * (int)(60 / gameSystem.cel_move_cnt));
					int chkX = (int)app.nuru_xw;
					int chkY = (int)app.nuru_yw;
					app.nuru_vec = this.nuru_chk_tbl[vec][idx][2];
					// Rows after row 0 test the probe point, shifted by muki_pos_get for move
					// directions up to 3. Passable land with no character and no warp hit returns
					// 0, and so does a type-4 character or any character while scr_flg[15] is set.
					// An image-1 character returns 2 only if it is type 1 and passes char_atr_chk.
					// A warp hit leaves hitIdx -1, which pauses probing until the next marker.
					if (idx > 0) {
						if (app.gchr_move_muki[num] <= 3) {
							chkX = this.muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], (int)(60 / gameSystem.cel_move_cnt));
							chkY = this.muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], (int)(60 / gameSystem.cel_move_cnt));
						}
						if (this.land_hit_chk(app, num, chkX, chkY) != 0) {
							hitIdx = this.squ_hit_chk(app, num, chkX, chkY, 0);
							if (hitIdx == -1 && this.gctrl_ex_worp_hit_chk(app, num, (short)chkX, (short)chkY) == 0) {
								return 0;
							}
							if (hitIdx >= 0) {
								if (app.gchr_char_type[hitIdx] == 4 || app.scr_flg[15] != 0) {
									return 0;
								}
								sbyte image = app.gchr_image_num[hitIdx];
								if (image == 1) {
									if (app.gchr_char_type[num] == 0 && app.gchr_char_type[hitIdx] == 1 && this.char_atr_chk(app, app.plyIdx, app.nuru_vec, hitIdx)) {
										return 2;
									}
									return 0;
								}
								hitIdx = 0;
							}
						}
					}
				}
				idx++;
				// At a -2 marker, the last probe is checked with mov_hit_chk in direction vec & 3
				// unless a result is pending. If passable it returns 1, otherwise the next group
				// starts. Other markers return 1 after a warp hit, end with 0 at y -1, or start
				// the next group.
				if (this.nuru_chk_tbl[vec][idx][0] == -1) {
					if (this.nuru_chk_tbl[vec][idx][1] == -2) {
						if (hitIdx == 0) {
							hitIdx = this.mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec & 3), 0);
						}
						if (hitIdx < 0 || hitIdx >= app.atrWlk[1] || (hitIdx & 8192) != 0) {
							idx++;
							hitIdx = 0;
						} else {
							ret = 1;
							break;
						}
					} else {
						if (hitIdx < 0) {
							ret = 1;
							break;
						}
						if (this.nuru_chk_tbl[vec][idx][1] == -1) {
							break;
						}
						idx++;
						hitIdx = 0;
					}
				}
			}
			return ret;
		}
		return 0;
	}

	/// <summary>
	/// Returns the index of a live, on-screen character whose box overlaps num's box placed at x,y,
	/// scanning from eveChrCnt - 1 down. num, ply_act_num, ply_sub_num, type 14 and flag 32 are
	/// skipped, and mod 0 also skips types 2, 9, 11 and 12, which otherwise use a 60 by 60 box.
	/// Except in mod 2, the first hit (highest index) is returned, or -1 when the loop runs out.
	/// Mod 2 counts every hit in squ_hit_cnt and returns the first.
	/// </summary>
	private int squ_hit_chk(gameSystem.GameLib app, int num, int x, int y, int mod) {
		int found = -1;
		// The mover's box shrinks by one pixel per side, so boxes that only touch miss: at x 100
		// with width 60 it spans 101 to 158, clear of a box starting at 159.
		int right = x + ((int)app.gchr_atr_size_x[num] - 2);
		int bottom = y + ((int)app.gchr_atr_size_y[num] - 2);
		x++;
		y++;
		app.squ_hit_cnt = 0;
		int i;
		for (i = app.eveChrCnt - 1; i >= 0; i--) {
			if (i != num && i != (int)app.ply_act_num && i != (int)app.ply_sub_num && app.gchr_char_type[i] != 14) {
				if (this.chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0, 0) && this.gchr_chk_life(app, i) && (app.gchr_flg[i] & 32L) == 0L && (mod != 0 || (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12))) {
					int chrX = (int)app.gchr_x[i];
					int chrY = (int)app.gchr_y[i];
					int chrRight;
					int chrBottom;
					if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12) {
						chrRight = (int)(app.gchr_x[i] + (short)(app.gchr_atr_size_x[i] - 1));
						chrBottom = (int)(app.gchr_y[i] + (short)(app.gchr_atr_size_y[i] - 1));
					} else {
						chrRight = (int)(app.gchr_x[i] + (short)(60 - 1));
						chrBottom = (int)(app.gchr_y[i] + (short)(60 - 1));
					}
					if (x <= chrRight && right >= chrX && y <= chrBottom && bottom >= chrY) {
						if (mod != 2) {
							break;
						}
						if (app.squ_hit_cnt == 0) {
							found = i;
						}
						app.squ_hit_cnt++;
					}
				}
			}
		}
		if (mod == 2) {
			i = found;
		}
		return i;
	}

	/// <summary>
	/// Returns 2 when the cell's height nibble is 15, 1 when its attribute is atrWlk[1] or more,
	/// else 0. x and y index the cell arrays directly.
	/// </summary>
	private int spc_land_hit_chk(gameSystem.GameLib app, int num, int x, int y) {
		int result = 0;
		int height = (int)app.map_dat_height[x][y] & 15;
		if (height == 15) {
			return 2;
		}
		int hit = this.map_hit_get(app, 0, x, y, 1);
		if (hit >= app.atrWlk[1]) {
			return 1;
		}
		return result;
	}

	/// <summary>
	/// Returns 1 when all four corners of num's box at pixel x,y may be entered, and 2 when they
	/// may and one is on a height-15 cell. It returns 0 when a corner is blocked and also when
	/// stairs were met. Corners are visited in the order move_point_tbl2 gives for the low two
	/// facing bits: 0 origin, 1 right, 2 bottom, 3 bottom-right.
	/// </summary>
	private int land_hit_chk(gameSystem.GameLib app, int num, int x, int y) {
		int highFlg = 0;
		bool stairs = false;
		int sizeX = (int)(app.gchr_atr_size_x[num] - 1);
		int sizeY = (int)(app.gchr_atr_size_y[num] - 1);
		int muki = (int)(app.gchr_muki[num] & 3);
		int i;
		for (i = 0; i < 4; i++) {
			int chkX = x;
			int chkY = y;
			int curX = (int)app.gchr_x[num];
			int curY = (int)app.gchr_y[num];
			switch (this.move_point_tbl2[muki][i]) {
			case 1:
				chkX += sizeX;
				curX += sizeX;
				break;
			case 2:
				chkY += sizeY;
				curY += sizeY;
				break;
			case 3:
				chkX += sizeX;
				chkY += sizeY;
				curX += sizeX;
				curY += sizeY;
				break;
			}
			// Pixels map to 60-pixel cells; a negative coordinate or a cell outside the map
			// blocks.
			int mapX = chkX / 60;
			int mapY = chkY / 60;
			int hit;
			if (chkX < 0 || chkY < 0 || this.map_over_chk(app, num, mapX, mapY)) {
				hit = app.atrWlk[1];
				break;
			}
			hit = this.map_hit_get(app, num, mapX, mapY, 0);
			int height = (int)app.map_dat_height[mapX][mapY] & 15;
			if (height == 15) {
				highFlg = 1;
			}
			// Moving between two cells whose attributes are both atrWlk[23] or above is blocked
			// unless the target height equals num's stored height for that corner.
			int curHit = this.map_hit_get(app, num, curX / 60, curY / 60, 0);
			if (curHit >= app.atrWlk[23] && hit >= app.atrWlk[23] && height != (int)app.gchr_height[num][(int)this.move_point_tbl2[muki][i]]) {
				hit = app.atrWlk[1];
				break;
			}
			// Attributes above atrWlk[22] on cells below height 15 get a shape test chosen by
			// range: up to atrWlk[11], [15] or [19]. A negative result makes the corner passable.
			// blk_hit_chk receives the box origin and size rather than the corner.
			if (hit > app.atrWlk[22] && height < 15) {
				if (hit <= app.atrWlk[11]) {
					if (this.hedge_hit_chk(app, hit, this.move_point_tbl2[muki][i], curX, curY, chkX, chkY, mapX, mapY) < 0) {
						hit = 0;
					}
				} else if (hit <= app.atrWlk[15]) {
					if (this.L_hit_chk(app, hit, this.move_point_tbl2[muki][i], curX, curY, chkX, chkY, mapX, mapY) < 0) {
						hit = 0;
					}
				} else if (hit <= app.atrWlk[19]) {
					if (this.blk_hit_chk(app, hit, this.move_point_tbl2[muki][i], x, y, sizeX, sizeY, mapX, mapY) < 0) {
						hit = 0;
					}
				}
			} else if (height >= 15 && this.toti_kaidan_chk(app, hit)) {
				stairs = true;
			}
			// A corner still at atrWlk[1] or above stops the scan with i below 4, giving 0.
			if (hit >= app.atrWlk[1]) {
				break;
			}
		}
		if (i == 4) {
			if (stairs) {
				return 0;
			}
			if (highFlg != 0) {
				return 2;
			}
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Returns 1 when the cell one 60-pixel step ahead in num's facing is land that land_hit_chk
	/// accepts with no other character on it, else 0.
	/// </summary>
	private int presence_chk(gameSystem.GameLib app, int num) {
		int x = this.muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], 60);
		int y = this.muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], 60);
		if (this.land_hit_chk(app, num, x, y) != 0 && this.squ_hit_chk(app, num, x, y, 0) < 0) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Clamps a signed distance to at most spd in size, keeping its sign: -25 with spd 8 gives -8,
	/// and 5 gives 5.
	/// </summary>
	private int ply_mov_add_get(gameSystem.GameLib app, int pos, int spd) {
		int add = pos;
		int sign = pos;
		if (add < 0) {
			add *= -1;
		}
		if (add > spd) {
			add = spd;
		}
		if (sign < 0) {
			add *= -1;
		}
		return add;
	}

	/// <summary>
	/// For a character with gchr_flg bit 1, stores its hp at scr_hensu[3718 + slot] when its slot
	/// at 269 + pidx is 0 or 1. For the partner while bit value 2 of scr_hensu[3700] is set, it
	/// also stores the pixel position at 3714/3716 + pidx and clears ply_sub_mov_flg.
	/// </summary>
	private void ply_status_set(gameSystem.GameLib app, int pidx, int mode) {
		int idx = (int)app.scr_hensu[269 + pidx];
		if ((app.gchr_flg[pidx] & 1L) != 0L) {
			if (idx >= 0 && idx < 2) {
				app.scr_hensu[3718 + idx] = (short)app.gchr_hp[pidx];
			}
			if (pidx == (int)app.ply_sub_num && (app.scr_hensu[3700] & 2) != 0) {
				app.scr_hensu[3714 + pidx] = (short)app.gchr_x[pidx];
				app.scr_hensu[3716 + pidx] = (short)app.gchr_y[pidx];
				app.ply_sub_mov_flg = 0;
			}
		}
	}

	/// <summary>
	/// Returns 1 for every call.
	/// </summary>
	private int gchr_shadow_disp(gameSystem.GameLib app, int num, int ChrX, int ChrY) {
		return 1;
	}

	/// <summary>
	/// Returns -1 for no action. Returns 2 when player slot 0 is within 68 of character 1 and under
	/// 60 pixels apart horizontally, turning the player toward it. Returns 3 for another non-type-0
	/// character, and 2 or 3 become 4 while facing 1. While bit 4 or 8 of scr_hensu[3700] is set,
	/// it returns 5 if chr_throw_chk succeeds, else 100.
	/// </summary>
	private int ply_act_chk(gameSystem.GameLib app, int num) {
		int ret = -1;
		if ((app.scr_hensu[3700] & 12) == 0 && app.ply_fal_flg != 2) {
			if (app.plyIdx == 0) {
				if (num == 1) {
					int deg = this.sub_deg_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
					// The angle is cut into 90-degree sectors centred on 0, 90, 180 and 270. For
					// 100 degrees, (2 + 1) & 7 = 3, halved gives direction 1; for 350 degrees, 8 &
					// 7 = 0 gives direction 0.
					int muki = ((deg / 45 + 1) & 7) / 2;
					if (this.chr_dis_get(app, app.plyIdx, num, 1) <= 68) {
						// The two +30 terms cancel, so dx is the plain horizontal distance.
						int dx = app.gchr_x[app.plyIdx] + 30 - (app.gchr_x[num] + 30);
						if (dx < 0) {
							dx *= -1;
						}
						if (dx < 60) {
							app.scr_hensu[3700] &= -3;
							ret = 2;
							app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.ply_fmov_muki[app.plyIdx] = (sbyte)muki;
						}
					}
				} else if (app.gchr_char_type[num] != 0) {
					ret = 3;
				}
				if (app.gchr_muki[app.plyIdx] == 1) {
					if (ret == 2 || ret == 3) {
						ret = 4;
					}
				}
			}
		} else if ((app.scr_hensu[3700] & 12) != 0) {
			this.ply_status_init(app);
			// Range comes from ply_act_kyori_tbl by the acting character's weight mod 10. Slots
			// from 2 up retry with offset minus one grid unit, and the partner or bomb character
			// retries with range 0.
			ret = this.chr_throw_chk(app, app.ply_act_num, this.ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], 0);
			if (ret <= 0) {
				if (app.ply_act_num >= 2) {
					ret = this.chr_throw_chk(app, app.ply_act_num, this.ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], -(60 / gameSystem.cel_move_cnt));
				}
				if (ret <= 0) {
					if (app.ply_act_num == app.ply_sub_num || (app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx)) {
						ret = this.chr_throw_chk(app, app.ply_act_num, 0, 0);
					}
				}
			}
			if (ret > 0) {
				ret = 5;
				// -1037 is the complement of 1036, clearing bits 4, 8 and 1024.
				app.scr_hensu[3700] &= -1037;
			} else {
				ret = 100;
			}
		}
		return ret;
	}

	private void ply_act_init(gameSystem.GameLib app, int num, int act) {
		// The key wait grows by 4 on every call, including calls that return early.
		this.shared_data.syswindow_key_on_wait += 4;
		int idx;
		// Slots 0 and 1 use the pair at (num + 1) * 2 in ply_act_mov_pos, i.e. 2/3 or 4/5; all
		// other slots share 0/1. Action 10 on the partner while bit 4 is set, or any action for a
		// player with 0 hp, stops here.
		if (num < 2) {
			if (act == 10 && num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0) {
				return;
			}
			idx = (num + 1) * 2;
			if (num == app.plyIdx && app.gchr_hp[num] == 0) {
				return;
			}
		} else {
			idx = 0;
		}
		app.ply_act_time_out = 0;
		if (act == 4) {
			app.ply_act_flg = act;
			app.ply_act_num = num;
			app.gchr_flg[num] |= 64L;
			// Action 4 sets gchr_flg bit 64 and a y target a quarter of num's height above the
			// player's target.
			app.ply_act_mov_pos[idx + 1] = (short)(app.gchr_object_y[app.plyIdx] - app.gchr_atr_size_y[num] / 4);
		} else if (act == 2 || act == 3) {
			// Actions 2 and 3 run only while bits 4 and 8 are both clear. num heads from the
			// bottom centre of its target box toward the player's horizontal centre, 8 pixels
			// below the player's target top, at speed 10 * 32 = 320.
			if ((app.scr_hensu[3700] & 12) == 0) {
				app.ply_act_flg = act;
				app.ply_act_num = num;
				if (act == 2) {
					app.scr_hensu[3700] |= 4;
				} else {
					app.scr_hensu[3700] |= 8;
				}
				int fromX = app.gchr_object_x[num] + app.gchr_atr_size_x[num] / 2;
				int fromY = app.gchr_object_y[num] + (app.gchr_atr_size_y[num] - 1);
				app.ply_act_mov_pos[idx] = (short)(app.gchr_object_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2);
				app.ply_act_mov_pos[idx + 1] = (short)(app.gchr_object_y[app.plyIdx] + 8);
				short deg = this.sub_deg_get(app, fromX, fromY, app.ply_act_mov_pos[idx], app.ply_act_mov_pos[idx + 1]);
				int spd = 10;
				this.chr_spd_set(app, num, deg, spd * 32);
				app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
				app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
			}
		} else if (act == 5 || act == 10) {
			// Actions 5 and 10 keep the key wait at 22 or more. Facings 1 and 3 use flag 6 with a
			// target above the player and an upward speed. Even facings use flag 7 with a
			// horizontal speed spread over ply_act_ach_max steps.
			if (this.shared_data.syswindow_key_on_wait < 22) {
				this.shared_data.syswindow_key_on_wait = 22;
			}
			this.snd_req_sub(app, 27, 1);
			int muki = app.gchr_muki[app.plyIdx];
			app.throw_ofs = 0;
			if ((muki & 1) == 1) {
				app.ply_act_flg = 6;
				if (muki == 1) {
					if (act == 10) {
						// For facing 1, action 10 aims 60 plus two grid units above the player.
						// The partner aims 120 plus one unit above when its stored target is over
						// 8 pixels off on either axis, else one unit above at half the speed.
						app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - 60 - 60 / gameSystem.cel_move_cnt * 2);
						app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num] = -10;
					} else if (num == app.ply_sub_num) {
						int dx = app.ply_act_mov_pos[(num + 1) * 2] - app.gchr_x[app.plyIdx];
						int dy = app.ply_act_mov_pos[(num + 1) * 2 + 1] - app.gchr_y[app.plyIdx];
						if (dx < 0) {
							dx *= -1;
						}
						if (dy < 0) {
							dy *= -1;
						}
						if (dx > 8 || dy > 8) {
							app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - 120 - 60 / gameSystem.cel_move_cnt);
							app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
							app.gchr_spd_y[num] = -10;
						} else {
							app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
							app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - 60 / gameSystem.cel_move_cnt);
							app.gchr_spd_y[num] = -5;
						}
					} else {
						app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - 120 - 60 / gameSystem.cel_move_cnt);
						app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num] = -10;
					}
				} else if (muki == 3) {
					app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
					app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - 60 / gameSystem.cel_move_cnt);
					app.gchr_spd_y[num] = -5;
				}
			} else {
				// throw_ofs keeps the vertical gap between the player and num.
				app.throw_ofs = app.gchr_y[app.plyIdx] - app.gchr_y[num];
				app.ply_act_flg = 7;
				app.ply_act_ach_cnt = 0;
				if (num == app.plyIdx) {
					app.ply_act_ach_max = 4;
				} else {
					// The step count comes from the horizontal gap in 60-pixel cells: under 3
					// cells gives 5, 3 gives 6, and 4 or more gives 7, so 250 pixels is 4 cells
					// and 7 steps.
					int dist = app.gchr_x[num] - app.ply_act_mov_pos[idx];
					if (dist < 0) {
						dist *= -1;
					}
					dist /= 60;
					app.ply_act_ach_max = 5;
					if (dist >= 4) {
						app.ply_act_ach_max = 7;
					} else if (dist >= 3) {
						app.ply_act_ach_max = 6;
					}
				}
				// A target 250 pixels right of the player's target over 7 steps gives 35 per step.
				app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[idx] - app.gchr_object_x[app.plyIdx]) / app.ply_act_ach_max);
			}
		} else if (act == 9) {
			app.ply_act_flg = act;
		} else if (act == 8) {
			// Action 8 sets bit value 2 and stores ((scr_hensu[299] & 63) << 2) | scr_hensu[300]
			// for both characters, e.g. 5 and 2 give 22. It also stores the partner's hp and
			// target position.
			int subIdx = app.scr_hensu[269 + app.ply_sub_num];
			app.scr_hensu[3700] |= 2;
			app.scr_hensu[3730 + app.plyIdx] = (short)(((app.scr_hensu[299] & 63) << 2) | app.scr_hensu[300]);
			app.scr_hensu[3730 + app.ply_sub_num] = app.scr_hensu[3730 + app.plyIdx];
			if (subIdx >= 0 && subIdx < 2) {
				app.scr_hensu[3718 + subIdx] = app.gchr_hp[app.ply_sub_num];
			}
			app.scr_hensu[3714 + app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
			app.scr_hensu[3716 + app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
		} else if (act >= 11 && act <= 13) {
			// Actions 11 to 13 run only when num or act changes. During action 11, a different num
			// in slot 0 or 1 sets bit 4096 and uses that character's own fall position; outside
			// action 11, sound 23 plays.
			if (num != app.ply_act_num || app.ply_act_flg != act) {
				this.shared_data.sys_key_req_wait = 15;
				if (num < 2 && app.ply_act_flg == 11) {
					if (num != app.ply_act_num) {
						app.scr_hensu[3700] |= 4096;
					}
				} else {
					this.snd_req_sub(app, 23, 1);
				}
				app.ply_act_mov_pos[idx] = app.chr_eve_pos_x;
				app.ply_act_mov_pos[idx + 1] = app.chr_eve_pos_y;
				if (num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num) {
					app.chr_eve_pos_x = app.ply_act_mov_pos[idx] = app.chr_eve_pos_fall_x[num];
					app.chr_eve_pos_y = app.ply_act_mov_pos[idx + 1] = app.chr_eve_pos_fall_y[num];
				}
				app.ply_act_flg = act;
				// num heads for the event position at one grid unit times 32, and the zoom and
				// fall-line values reset.
				short deg = this.sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);
				this.chr_spd_set(app, num, deg, 60 / gameSystem.cel_move_cnt * 32);
				app.draw_chr_zoom = 100;
				app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
				app.draw_fall_line = 0;
				app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
				app.chr_eve_fal_siz = -1;
				app.inhala_dis = 100;
				// Without bit 4096, num becomes the action character and bit 32 is set; the
				// previous action character is kept only if bit 8 was set. With bit 4096, a
				// non-player takes over without bit 32, and the player only sets bit 32.
				if ((app.scr_hensu[3700] & 4096) == 0) {
					if ((app.scr_hensu[3700] & 8) != 0) {
						app.old_ply_act_num = app.ply_act_num;
					} else {
						app.old_ply_act_num = -1;
					}
					app.ply_act_num = num;
					app.scr_hensu[3700] |= 32;
				} else if (num != app.plyIdx) {
					app.ply_act_num = num;
				} else {
					app.scr_hensu[3700] |= 32;
				}
			}
		}
	}
}
