/*
 * Handles per-frame input and the main frame step for gameSystem. onTouchEvent reads up to three
 * Unity touches, maps each into view coordinates and a pointer slot (0 to 2), and turns phase
 * changes into press, move and release events. onTouchEventSub thins small moves, converts the
 * position to canvas space and appends a [kind, x, y] entry to sys_touch_on_buff. game_exec runs
 * input first, then sound and key controllers, a purchase state machine on kakin_req_flg, and the
 * gameMode steps. The slot arrays old_mv_x/old_mv_y (-1 meaning free), sys_key_old_cnt and the
 * touch position arrays are shared between these methods and reset by game_sys_init.
 */
using System;
using UnityEngine;



public partial class gameSystem
{
	/* android タッチイベント対応 */
	public void onTouchEvent ()
	{
		// Each frame touches are handled in two passes: the first computes coordinates and a slot
		// for every touch, and the second sends events by phase, so each phase handler can see the
		// slots of all current contacts.
		int nX = 0;
		int nY = 0;
		int i;
		int point = 0;
		int idx, ev = 0;
		int flag = 0;

		// Positions are cleared to -1 every frame, so touch_pos, first_touch_pos and
		// last_touch_pos only hold contacts reported in this frame.
		touch_pos_clr ();
		flick_end_flg = 0;
		
		/* back key */
		if (Input.GetKeyDown (KeyCode.Backspace)) {
			// Only one of the back handler, the menu handler or the icade key check runs in a
			// frame.
			onKeyEventBack (0);
		} else if (Input.GetKeyDown (KeyCode.Menu)) {
			//2013.05.17
			onKeyEventMenu ();
		} else {
			icade_key_event_chk ();
		}

		nX = 0;

		nY = 0;

		/* マルチタッチ対応 */
		if (flag == 0) {
			// The loops over key_flgp and the slot arrays below only index 0 to 2, so the touch
			// count used by the phase pass is capped at 3.
			int
				tc = Input.touchCount;
			if (tc > 3) {
				tc = 3;
			}
			
			for (point=0; point<Input.touchCount; point++) {

				if (point >= 3) {
					break;
				}
				
				Touch
					touch = Input.GetTouch (point);
				idx = point;
				nX = (int)touch.position.x;
				nY = (int)touch.position.y;
				// Unity reports y growing upward from the bottom; subtracting from pixelHeight
				// makes y grow downward. With screen_rotate set both axes are mirrored, e.g. width
				// 960, height 640, touch (200,100) becomes (200,540), then (760,100).
				nY = camera.pixelHeight - nY;
				if (screen_rotate != 0) {
					nX = camera.pixelWidth - nX;
					nY = camera.pixelHeight - nY;
				}
				
				// Maps screen pixels into view units, e.g. nX 500, view_x 20, view_scale 2.0 gives
				// 240; the cast truncates toward zero.
				key_newx [point] = (int)(((float)nX - view_x) / view_scale);
				key_newy [point] = (int)(((float)nY - view_y) / view_scale);

				//静止判定
				int mvx = 0, mvy = 80;
				// A touch that is not moving gets tolerances of 9 and 9 for getPointerId; a moving
				// touch gets 0 horizontal and 80 vertical.
				if (touch.phase != TouchPhase.Moved) {
					mvx = 9;
					mvy = 9;
				}
				// With sys_save[413] at 0 the slot is the Unity fingerId; an id of 3 or more is
				// retried with getPointerId at tolerances times 1, then times 2, and falls back to
				// slot 2, so this path never leaves -1. With sys_save[413] set, getPointerId alone
				// decides and may return -1.
				if (gameLibWork.sys_save [413] == 0) {
					//再設定
					key_newidx [point] = touch.fingerId;
					if (key_newidx [point] >= 3) {
						int	ii = 1;
						key_newidx [point] = -1;
						// シフトしてリトライ
						while (key_newidx[point] == -1 && ii < 3) {
							key_newidx [point] = getPointerId (key_newx [point], key_newy [point], mvx * ii, mvy * ii);
							ii++;
						}
					} 
					if (key_newidx[point] == -1) {
						key_newidx[point] = 2;
					}
				} else {
					key_newidx [point] = getPointerId (key_newx [point], key_newy [point], mvx, mvy);
				}
			}
			
			for (point=0; point<tc; point++) {
				
				idx = point;
				
				Touch
					touch = Input.GetTouch (point);
				switch (touch.phase) {
				case TouchPhase.Began:
				case TouchPhase.Stationary:
				{
					// key_flgp marks, by touch position, which of the first tc entries have a
					// valid slot.
					for (i = 0; i < 3; i++) {
						key_flgp [i] = 0;
					}
					for (i = 0; i < tc; i++) {
						nX = key_newx [i];
						nY = key_newy [i];
						ev = key_newidx [i];
						if (ev != -1) {
							key_flgp [i] = 1;
						}
					}
					
					// sys_key_old_cnt starts at -1 after key_old_posi_work_init, so it is lifted
					// to 0 before the first press is counted.
					if (sys_key_old_cnt < 0) {
						sys_key_old_cnt = 0;
					}
					{
						for (i = 0; i < 3; i++) {
							if (key_flgp [i] != 0) {
								if (old_mv_x [key_newidx [i]] == -1) {
									// A press is sent only for a slot whose old_mv_x is -1;
									// onTouchEventSub then stores a position there, so a held
									// contact does not press again on later frames.
									// sys_key_old_cnt counts presses sent.
									onTouchEventSub (key_newidx [i], key_newx [i], key_newy [i], (int)fNum_Key.TOUCH_PRESS);
									sys_key_old_cnt ++;
								}
							}	
						}
					}	

					// Only the first two touches update touch_pos and spawn particles;
					// first_touch_pos is written only on the Began frame.
					if (point < 2) {
						if (gameLibWork.sys_save [420] != 0) {
							Glb.Wk.touch_particle.make_particle (nX, nY);
						}
						set_touch_pos (key_newidx [point], key_newx [point], key_newy [point]);
						if (touch.phase == TouchPhase.Began) {
							set_first_touch_pos (key_newidx [point], key_newx [point], key_newy [point]);
						}
					}
					
				}
					break;
				case TouchPhase.Canceled:
				case TouchPhase.Ended:
					{
						// count_new starts at the current touch count and drops by one for each
						// release sent, then becomes sys_key_old_cnt.
						int
							count_new = tc;		//20130522
						// When as many contacts are counted as held as there are touches now, the
						// flags are inverted: all three start set, entries with a valid slot are
						// cleared, and the ending touch's own slot is set again; each flagged
						// entry whose slot is still held is released at its last stored position.
						if (sys_key_old_cnt >= tc) {
							for (i = 0; i < 3; i++) {
								key_flgp [i] = 1;
							}
							for (i = 0; i < tc; i++) {
								nX = key_newx [i];
								nY = key_newy [i];
								ev = key_newidx [i];
								if (ev != -1) {
									key_flgp [i] = 0;
								}
							}
							if (key_newidx [point] != -1) {
								key_flgp [key_newidx [point]] = 1;
							}	//最終ポイントが押されたら
							
							for (i = 0; i < 3; i++) {
								if (key_flgp [i] != 0) {
									if (key_newidx [i] != -1 && old_mv_x [key_newidx [i]] != -1) {
										onTouchEventSub (key_newidx [i], old_mv_x [key_newidx [i]], old_mv_y [key_newidx [i]], (int)fNum_Key.TOUCH_RELEASE);
										count_new--;
									}
								}
							}
						} else {

							// Otherwise only the ending touch's slot is released, if it is held.
							ev = key_newidx[point];
							if (ev != -1 && old_mv_x[ev] != -1) {
								onTouchEventSub(ev,old_mv_x[ev], old_mv_y[ev],(int)fNum_Key.TOUCH_RELEASE);
							}
						}
					
					// last_touch_pos keeps where the ending contact was, clamped to the display.
					set_last_touch_pos (key_newidx [point], key_newx [point], key_newy [point]);
					
					sys_key_old_cnt = count_new;
				}
					break;
				}
				// For a Moved touch idx becomes -1 so no entry is skipped; for other phases the
				// touch just handled above is skipped in the move loop.
				if (touch.phase == TouchPhase.Moved) {
					idx = -1;
				}
				
				for (i = 0; i < tc; i++) {
					if (i == idx) {
						continue;
					}
					
					if (key_newidx [i] != -1) {
						nX = key_newx [i];
						nY = key_newy [i];
						ev = key_newidx [i];
						if (i != idx && old_mv_x [ev] != -1) {
							// A move is sent for each other held slot whose position changed, or
							// for every held slot when the current touch is Moved; onTouchEventSub
							// still drops moves under 3 units.
							if (old_mv_x [ev] != nX
							    || old_mv_y [ev] != nY
							    || touch.phase == TouchPhase.Moved) {
								onTouchEventSub (ev, nX, nY, (int)fNum_Key.TOUCH_MOVE);
								if (i < 2) {
									if (gameLibWork.sys_save [420] != 0) {
										Glb.Wk.touch_particle.make_particle (nX, nY);
									}
									set_touch_pos (key_newidx [i], key_newx [i], key_newy [i]);
								}	
								
							}	
						}
					}
				}
			}
			
			// pinch_old_dist of 9999 marks that no earlier distance is stored. Before a pinch
			// starts the stored distance stays at the first sample, so a change of more than 50
			// pixels from where both fingers landed starts it, e.g. 200 then 260 sets pinch_flg 1.
			// After that each frame compares with the previous frame: 265 after 260 gives 5, so
			// pinch_flg 3; below -3 gives 2; otherwise 1.
			if (Input.touchCount >= 2) {
				{
					Touch
						touch1 = Input.GetTouch (0);
					Touch
						touch2 = Input.GetTouch (1);
					// 指と指の距離を計算する
					pinch_dist = Vector2.Distance (touch1.position, touch2.position);
					
					// かつ以前のタッチデータが有るなら、ピンチを検出する
					// 新しいタッチと、古いタッチを比較して差があったらパスとする
	
					if (pinch_old_dist != 9999.0f) {
						float
							difference = pinch_dist - pinch_old_dist;
						
						if (pinch_flg == 0) {
							if (difference < 0) {
								difference *= -1;
							}
							if (difference > 50) {
								pinch_flg = 1;
	
								// Starting a pinch clears the touch positions so the two fingers
								// are not also read as taps.
								touch_pos_clr ();
							}
						} else {
							
							if (difference > 3) {
								// 指の距離が遠くなる＝ピンチアウトしている
								pinch_flg = 3;
							} else if (difference < -3) {
								// 指の距離が近くなる＝ピンチインしている
								pinch_flg = 2;
							} else {
								pinch_flg = 1;
							}
						}
					}
					if (pinch_flg != 0 || pinch_old_dist == 9999.0f) {
						pinch_old_dist = pinch_dist;
					}
				}
				
			} else {
				// With fewer than two touches the pinch ends, positions are cleared if one was
				// active, and the 9999 marker is restored.
				if (pinch_flg != 0) {
					touch_pos_clr ();
				}
				pinch_flg = 0;
				pinch_old_dist = 9999.0f;
			}
			
		}		// if (flag == 0)
		else 
			/* シングルタッチ対応 */
			if (Input.GetMouseButtonDown (0) || Input.GetMouseButtonUp (0) || Input.GetMouseButton (0)) {
		
			idx = point = 0;
			int
				tc = 1;

			//静止判定
			int mvx = 0, mvy = 80;
			if (!Input.GetMouseButton (0)) {
				mvx = 9;
				mvy = 9;
			}

			nX = (int)Input.mousePosition.x;
			nY = (int)Input.mousePosition.y;
			
			nY = camera.pixelHeight - nY;
			if (screen_rotate != 0) {
				nX = camera.pixelWidth - nX;
				nY = camera.pixelHeight - nY;
			}
			
			key_newx [point] = (int)(((float)nX - view_x) / view_scale);	//20130514
			key_newy [point] = (int)(((float)nY - view_y) / view_scale);

			if (gameLibWork.sys_save [413] == 0) {
				//再設定
				key_newidx [point] = 0;
				if (key_newidx [point] >= 3) {
					key_newidx [point] = getPointerId (key_newx [point], key_newy [point], mvx, mvy);
				}
			} else {
				key_newidx [point] = getPointerId (key_newx [point], key_newy [point], mvx, mvy);
			}
			
			if (Input.GetMouseButtonDown (0) || Input.GetMouseButton (0)) {
				/* タッチ */
				for(i = 0; i < 3; i ++){
					key_flgp[i] = 0;
				}
				for(i = 0; i < tc; i ++){
					nX = key_newx[i];
					nY = key_newy[i];
					ev = key_newidx[i];
					if(ev != -1){
						key_flgp[ev] = 1;
					}
				}
				
				if (sys_key_old_cnt < 0) {
					sys_key_old_cnt = 0;
				}
				{
					for (i = 0; i < 3; i++) {
						if (key_flgp [i] != 0) {
							if (old_mv_x [i] == -1) {
								onTouchEventSub (i, key_newx [i], key_newy [i], (int)fNum_Key.TOUCH_PRESS);
								sys_key_old_cnt ++;
							}
						}	
					}
				}
				
				if (gameLibWork.sys_save [420] != 0) {
					Glb.Wk.touch_particle.make_particle (nX, nY);
				}
				set_touch_pos (key_newidx [0], key_newx [0], key_newy [0]);
				if (Input.GetMouseButtonDown (0)) {
					set_first_touch_pos (key_newidx [0], key_newx [0], key_newy [0]);
				}
			} else if (Input.GetMouseButtonUp (0)) {
				/* リリース */
				int
					count_new = tc;
				if (sys_key_old_cnt >= tc) {
					for (i = 0; i < 3; i++) {
						key_flgp [i] = 1;
					}
					for (i = 0; i < tc; i++) {
						nX = key_newx [i];
						nY = key_newy [i];
						ev = key_newidx [i];
						if (ev != -1) {
							key_flgp [ev] = 0;
						}
					}
					if (key_newidx [idx] != -1) {
						key_flgp [key_newidx [idx]] = 1;
					}	//最終ポイントが押されたら
					
					for (i = 0; i < 3; i++) {
						if (key_flgp [i] != 0 && old_mv_x [i] != -1) {
							onTouchEventSub (i, old_mv_x [i], old_mv_y [i], (int)fNum_Key.TOUCH_RELEASE);
							count_new--;
						}
					}
				} else {
					//20130522 ポインタによるリリース
					ev = key_newidx [idx];
					if (ev != -1 && old_mv_x [ev] != -1) {
						onTouchEventSub (ev, old_mv_x [ev], old_mv_y [ev], (int)fNum_Key.TOUCH_RELEASE);
					}
				}
				set_last_touch_pos (key_newidx [0], key_newx [0], key_newy [0]);
				
				sys_key_old_cnt = count_new;
			}
			
			
			if (Input.GetMouseButton (0)) {
				idx = -1;
			}
			for (i = 0; i < tc; i++) {

				if (key_newidx [i] != -1) {
					nX = key_newx [i];
					nY = key_newy [i];
					ev = key_newidx [i];
	
					if (i != idx
					    && old_mv_x [ev] != -1) {
						if (old_mv_x [ev] != nX || old_mv_y [ev] != nY) {
							onTouchEventSub (ev, nX, nY, (int)fNum_Key.TOUCH_MOVE);
							
						}	
					}
					if (i == 0) {
						if (gameLibWork.sys_save [420] != 0) {
							Glb.Wk.touch_particle.make_particle (nX, nY);
						}
						set_touch_pos (key_newidx [i], key_newx [i], key_newy [i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns one slot event into a buffer entry with kind 0 for press, 1 for move and 2 for
	/// release. The raw view position is stored in old_mv_x/old_mv_y before conversion, so the
	/// comparisons in onTouchEvent use view units. A release sets the slot back to -1, freeing it
	/// for a new press.
	/// </summary>
	public void onTouchEventSub (int idx, int x, int y, int ev)
	{
		//座標の間引き
		if (ev == 2) {
			// For event code 2, a step of under 3 units on both axes from the stored position
			// returns early without touching old_mv or the buffer, e.g. (100,100) to (102,98) is
			// dropped, while (100,100) to (103,100) is kept.
			int dx = old_mv_x [idx] - x;
			int dy = old_mv_y [idx] - y;
			if (dx < 0) {
				dx *= -1;
			}
			if (dy < 0) {
				dy *= -1;
			}
			if (dx < 3 && dy < 3) {
				
				return;
			}
		}

		old_mv_x [idx] = x;
		old_mv_y [idx] = y;
		
		if (canvas_rotate == 180) {
			// The rotated offset is computed once, using -9999 as the not-yet-set marker: sys size
			// minus (touch offset plus touch area size). The point is then mirrored inside the
			// touch area, e.g. sys_width 1000, offset 20, area 960 gives 20, and x 100 becomes 80,
			// then 880.
			if(calac_key_x == -9999){
				calac_key_x = sys_width - (touch_offwidth + touch_screen_width);
				calac_key_y = sys_height - (touch_offheight + touch_screen_height);
			}
			x -= calac_key_x;
			y -= calac_key_y;
			x = touch_screen_width - x;
			y = touch_screen_height - y;
		}
		else{
			x -= touch_offwidth;
			y -= touch_offheight;
		}
		// Scales into canvas units; the int cast truncates.
		x = (int)((float)x / canvas_scale);	//20130514
		y = (int)((float)y / canvas_scale);
		
		
		
		old_mv_x2 [idx] = x;		//20130520
		old_mv_y2 [idx] = y;		//20130520
		
		// swap_work takes the write position before the counter advances, and the counter wraps at
		// SYS_TOUCH_MAX, so older entries are overwritten if more events arrive before they are
		// read. An unknown event code still advances the counter without writing.
		int
			swap_work = sys_touch_on_cnt [sys_touch_swap];
		sys_touch_on_cnt [sys_touch_swap] = (sys_touch_on_cnt [sys_touch_swap] + 1) % SYS_TOUCH_MAX;
		switch (ev) {
		case (int)fNum_Key.TOUCH_PRESS:
			
			// A press also sets shared_data.touch_sensor_flg.
			shared_data.touch_sensor_flg = 1;
			
			sys_touch_on_buff [sys_touch_swap, swap_work, 0] = 0;
			sys_touch_on_buff [sys_touch_swap, swap_work, 1] = x;
			sys_touch_on_buff [sys_touch_swap, swap_work, 2] = y;	//20130512
			break;
		case (int)fNum_Key.TOUCH_RELEASE:
			sys_touch_on_buff [sys_touch_swap, swap_work, 0] = 2;
			sys_touch_on_buff [sys_touch_swap, swap_work, 1] = x;
			sys_touch_on_buff [sys_touch_swap, swap_work, 2] = y;	//20130512
			
			old_mv_x [idx] = -1;
			old_mv_y [idx] = -1;
			
			old_mv_x2 [idx] = -1;	//20130520
			old_mv_y2 [idx] = -1;	//20130520
			break;
		case (int)fNum_Key.TOUCH_MOVE:
			sys_touch_on_buff [sys_touch_swap, swap_work, 0] = 1;
			sys_touch_on_buff [sys_touch_swap, swap_work, 1] = x;
			sys_touch_on_buff [sys_touch_swap, swap_work, 2] = y;	//20130512
			break;
		default:
			break;
		}
	}

	public void set_touch_pos (int idx, int x, int y)
	{
		
		// Clamps to 0..disp_width and 0..disp_height, e.g. x -5 becomes 0; set_last_touch_pos and
		// set_first_touch_pos clamp the same way.
		touch_pos_x [idx] = x;
		touch_pos_y [idx] = y;
		if (touch_pos_x [idx] < 0) {
			touch_pos_x [idx] = 0;
		} else if (touch_pos_x [idx] > disp_width) {
			touch_pos_x [idx] = disp_width;
		}
		if (touch_pos_y [idx] < 0) {
			touch_pos_y [idx] = 0;
		} else if (touch_pos_y [idx] > disp_height) {
			touch_pos_y [idx] = disp_height;
		}
		
	}
	
	public void set_last_touch_pos (int idx, int x, int y)
	{
		
		last_touch_pos_x [idx] = x;
		last_touch_pos_y [idx] = y;
		if (last_touch_pos_x [idx] < 0) {
			last_touch_pos_x [idx] = 0;
		} else if (last_touch_pos_x [idx] > disp_width) {
			last_touch_pos_x [idx] = disp_width;
		}
		if (last_touch_pos_y [idx] < 0) {
			last_touch_pos_y [idx] = 0;
		} else if (last_touch_pos_y [idx] > disp_height) {
			last_touch_pos_y [idx] = disp_height;
		}
	}
	
	public void set_first_touch_pos (int idx, int x, int y)
	{
		
		first_touch_pos_x [idx] = x;
		first_touch_pos_y [idx] = y;
		if (first_touch_pos_x [idx] < 0) {
			first_touch_pos_x [idx] = 0;
		} else if (first_touch_pos_x [idx] > disp_width) {
			first_touch_pos_x [idx] = disp_width;
		}
		if (first_touch_pos_y [idx] < 0) {
			first_touch_pos_y [idx] = 0;
		} else if (first_touch_pos_y [idx] > disp_height) {
			first_touch_pos_y [idx] = disp_height;
		}
	}
	
	public void touch_pos_clr ()
	{
		int
			i;
		// -1 in all three position arrays marks a slot with no position this frame.
		for (i = 0; i < 3; i++) {
			touch_pos_x [i] = -1;
			touch_pos_y [i] = -1;
			last_touch_pos_x [i] = -1;
			last_touch_pos_y [i] = -1;
			first_touch_pos_x [i] = -1;
			first_touch_pos_y [i] = -1;
		}
	}
	
	public void priritec_kakin_init ()
	{
		// Passes a fixed value of 15000 to Binding.priritec_point_max_set; game_exec calls this
		// once from gameMode 0.
		Binding.priritec_point_max_set (15000);
	}

	/* 毎フレーム呼び出されるゲーム処理です */
	public void game_exec()
	{
		int draw_flg = 0;

		// not_render_flg is set by not_flip_cnt_ctrl; while it is set, touch input is not read at
		// all for the frame.
		if (not_render_flg == 0) {
			onTouchEvent ();
			double_touch_ctrl ();
		}
		Slb.SndDrv.snd_drv_ctrl ();
		sys_touch_ctrl ();
		key_ctrl ();
		icade_key_ctrl ();
		
		// A SYS_TOUCH_NEW request is made every frame after the touch and key controllers have
		// run.
		sys_key_req ((int)fNum_Key.SYS_TOUCH_NEW, -1, -1, -1, -1, 0, 0);
		drag_area_reset ();		//ドラッグは1フレだけ

		// In state 8 each frame polls Binding.priritec_point_dialog and returns early, skipping
		// paint and the mode steps, until it gives -1; the points read then go to kakin_point_set,
		// first_exec_flg becomes 2, the plugin is ended and the state returns to 0. While a pause
		// is pending the screen is filled with 0xff000000 and the frame returns.
		if (kakin_req_flg == 8) {
			if (GSYS.next_pause_wait == 0 && GSYS.next_pause_on == 0) {
				if(Binding.priritec_point_dialog() != -1){
					return;
				}
				int	get_point = Binding.user_priritec_point_add_get();
				kakin_point_set(gameLibWork, get_point);
				first_exec_flg = 2;
				Binding.priritec_plugin_end();
				kakin_req_flg = 0;
			} else {
				fillRectRGB(0,0,screen_width,screen_height,unchecked((int)0xff000000),-1,1);
				return;
			}
		}	

		// paint runs only with no purchase request, or once kakin_ans_flg or kakin_cancel_flg is
		// set. States 6 and 7 start a buy or a check and move to 8; any other nonzero state ends
		// the plugin and resets to 0.
		if(kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0){
			paint(gameLibWork);
		}
		else if (kakin_req_flg == 6) {
			kakin_req_flg = 8;
			Binding.priritec_plugin_init();
			Binding.priritec_point_buy();
		} else if (kakin_req_flg == 7) {
			kakin_req_flg = 8;
			Binding.priritec_plugin_init();
			Binding.priritec_point_chk();
		}
		
		else if(kakin_req_flg != 0){
			Binding.priritec_plugin_end();
			kakin_req_flg = 0;
		}
		
		vib_ctrl ();
		jingle_play_chk ();
		// Startup takes three frames: mode 0 runs one-time setup, 1 or 2 moves to 3, and 3 sets
		// not_flip_cnt to 2 before mode 4 and above run the normal per-frame work.
		switch (gameWork.gameMode) {
		case 0:
			shared_data.sys_window_flg = (int)fNum_Key.KEY_SFT_ATK;		//0x12
			shared_data.syswindow_key_on_wait = 0;
			shared_data.crack_flg = crack_chk();
			
			model_name = Binding.model_name_get();
			xplay_ctrl_init ();
			
			notify_ctrl_init ();
			priritec_kakin_init ();
			gameWork.gameMode = 1;
			break;
		case 1:
		case 2:
			gameWork.gameMode = 3;
			break;
		case 3:
			gameLibWork.not_flip_cnt = 2;
			gameWork.gameMode = 4;
			break;
		default:
			draw_flg = 0;
			xplay_ctrl ();
			
			int ret = -1;
			int key = -1;
			if(shared_data.key_spr_not_draw == 0){
				int sz_x, sz_y;
				int sz_scale;
				// Any bit of the mask 545 in sys_window_flg clears the key-on wait.
				if((shared_data.sys_window_flg & 545) != 0){
					shared_data.syswindow_key_on_wait = 0;
				}
				if(gameLibWork.heal_auto_pha == 0 && gameLibWork.libra_mode_flg == 0 && gameLibWork.world_map_ret_flg == 0
					&& gameLibWork.map_ask_flg == 0 && gameLibWork.zenmetu_bonus_item_cnt == 0 && gameLibWork.map_trap_menu_flg == 0
					&& (shared_data.syswindow_key_on_wait > 0 || ((shared_data.sys_window_flg & 0x101) == 0
					                                             && (((shared_data.sys_window_flg & (int)fNum_Key.KEY_SFT_ATK) == 0 && shared_data.precious_menu_flg == 0 && shared_data.result_menu_flg == 0
					                                                  && (shared_data.sys_window_flg & (int)fNum_Key.KEY_SFT_DER) != 0)
					                                                 || (shared_data.sys_window_flg & KEY_DIR_ASTER) == 0)))){
					// バトル以外
					int			select_btn_typ;
					// ミニマップと大地図ボタンの表示
					select_btn_typ = select_btn_typ_get (gameLibWork);
					// A scr_hensu[299] of 0 or less hides both the map button and the analog pad.
					if(gameLibWork.scr_hensu[299] <= 0){
						select_btn_typ = 0;
					}
					if(select_btn_typ != 0){
						// The map button hit area is the image size plus 26, scaled by
						// sz_scale/100, e.g. image 64 gives 90 at scale 100.
						sz_scale = 100;
						sz_x = 726 + disp_size_ofs;
						sz_y = 448 + screen_ofy;
						//mapマップ
						sys_key_req((int)fNum_SysKeyBtn.SYS_KEY_BTN_MAP, sz_x, sz_y, (get_sys_image_size(0,0) + 26) * sz_scale / 100, (get_sys_image_size(0,1) + 26) * sz_scale / 100, 1, 2);
					}
					// The analog pad is requested only when SAVE_BUTTON_TYPE is above 1 and
					// SAVE_KEYMETHOD is 0.
					if(gameLibWork.sys_save[(int)fNum_game_Key.SAVE_BUTTON_TYPE] > 1 && gameLibWork.sys_save[(int)fNum_game_Key.SAVE_KEYMETHOD] == 0){
						// アナログボタン
						if((shared_data.sys_window_flg & (int)fNum_Key.KEY_SFT_DER) != 0 && shared_data.syswindow_key_on_wait < (int)fNum_SysKey.SYS_KEY_SC_DN){
							shared_data.syswindow_key_on_wait = (int)fNum_SysKey.SYS_KEY_SC_DN;
						}
						sz_scale = 100;
						sz_x = 172;
						sz_y = 127;
						if((gameLibWork.joy & DEF_KEY_MOVE) == 0){
							shared_data.key_deg = -1;		//20130518
						}
						
						sz_x = 30 + shared_data.key_disp_ofs[0].ofsX-disp_size_ofs;
						sz_y = 340 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;
						
						// The hit area is widened by sz_add and centred by shifting 30 left and
						// up; button type 3 shrinks the image to 60%, e.g. 150 becomes 90 and the
						// area 150.
						int	sz_add = 60;
						int sys_key_img_size_x = get_sys_image_size (2, 0);
						int sys_key_img_size_y = get_sys_image_size (2, 1);
						if(gameLibWork.sys_save[(int)fNum_game_Key.SAVE_BUTTON_TYPE] == 3){
							sys_key_img_size_x = sys_key_img_size_x * 60 / 100;
							sys_key_img_size_y = sys_key_img_size_y * 60 / 100;
						}

						draw_flg = 1;
						if(gameLibWork.scr_hensu[299] > 0){
							sys_key_req_num_tag((int)fNum_SysKeyBtn.SYS_KEY_BTN_MOVE, (int)fNum_SysKeyBtn.SYS_KEY_BTN_ANALOG);
							sys_key_req ((int)fNum_SysKeyBtn.SYS_KEY_BTN_MOVE, sz_x - sz_add / 2, sz_y - sz_add / 2,
							             sys_key_img_size_x + sz_add, sys_key_img_size_y + sz_add, 1, 3);
						}
						
		
						if(shared_data.key_deg != -1){
							long[]	key_dir_tbl = {64,65,1,129,128,136,8,72};
							for(int i=0; i<8; i++){
								if(shared_data.analog_key_dir_flg == key_dir_tbl[i]){
									break;
								}
							}
						}
						// menuKeyChk is set to SYS_SOFT1 here when menu_return[0] is 0, below when
						// it is 1, and always when key sprites are hidden.
						if(gameLibWork.menu_return[0] == 0){
							ret = (int)fNum_Key.KEY_SFT_ATK;
							key = 8;
							shared_data.menuKeyChk = (int)fNum_Key.SYS_SOFT1;
						}
					}
				}
				else if((shared_data.sys_window_flg & 0x001) != 0){
					// With bit 0x001 set the map button area covers the whole screen, shifted by
					// the screen offsets.
					sys_key_req((int)fNum_SysKeyBtn.SYS_KEY_BTN_MAP, -screen_ofx, -screen_ofy, screen_width, screen_height, 2, 2);	//ADD 2/21
				}
				if(gameLibWork.menu_return[0] == 1){
					ret = (int)fNum_Key.KEY_SFT_DER;
					key = 8;
					shared_data.menuKeyChk = (int)fNum_Key.SYS_SOFT1;
				}
			}
			else{
				key = 8;
				shared_data.menuKeyChk = (int)fNum_Key.SYS_SOFT1;
			}
			// back ステータス クリア
			shared_data.sys_window_flg &= ~(0x200 | 0x100 | 0x080 | 0x010 | 0x001);
			if(shared_data.syswindow_key_on_wait > 0){
				shared_data.syswindow_key_on_wait--;
			}
			break;
		}
		notify_ctrl();
		// key_deg is reset whenever the analog pad was not requested this frame.
		if(draw_flg == 0){
			shared_data.key_deg = -1;		//20130518
		}
		// While key_off_stop_cnt is positive it counts down and the SYS_TOUCH_RESET request is
		// skipped; at 0 the reset is requested every frame.
		if(shared_data.key_off_stop_cnt > 0){
			shared_data.key_off_stop_cnt--;
		}else{
			sys_key_req((int)fNum_SysKey.SYS_TOUCH_RESET, -1 ,-1 ,-1, -1, 0, 0);
		}
		sys_key_ctrl_end();
		drag_area_clr();	//20130312
	}

	public void not_flip_cnt_ctrl()
	{
		// A nonzero not_flip_cnt n becomes a counter of n + 1 that suppresses rendering for n + 1
		// calls, e.g. 2 from gameMode 3 gives three calls with not_render_flg set, then 0.
		not_render_flg = 0;
		if(gameLibWork.not_flip_cnt > 0){
			gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt + 1);
			gameLibWork.not_flip_cnt = 0;
		}
		if(gameLibWork.not_flip_cnt_w > 0){
			gameLibWork.not_flip_cnt_w --;
			not_render_flg = 1;
		}
	}
	
	private void key_old_posi_work_init()
	{
		
		// Frees every slot and sets sys_key_old_cnt to -1, which onTouchEvent lifts to 0 before
		// counting.
		for (int idx0=0; idx0<3; idx0++) {
			old_mv_x [idx0] = old_mv_y [idx0] = -1;
		}
		
		old_ev_time = 0;
		sys_key_old_cnt = -1;
		//2013.05.20
		last_mv_y = last_mv_x = -1;
		last_mv_timer = 0;
	}
	
	private void obj_del_flg_ini()
	{
		int
			i;
		// Clears deletion flags for all OBJ_DATA_MAX objects and TEX_MAX textures along with the
		// battle texture flags.
		for (i = 0; i < Defines.OBJ_DATA_MAX; i++) {
			cobj_data_del_flg [i] = false;
		}
		for (i = 0; i < Defines.TEX_MAX; i++) {
			cobj_tex_del_flg [i] = false;
		}
		GSYS.btl_release_tex_flg = false;
		GSYS.btl_release_tex_flg2 = false;
		GSYS.game_btl_flg = false;
	}
	
	public void game_sys_init ()
	{
		backKeyTrg = 0;
		backKeyChk = 0;
		backKeyPadFlg = 0;
		backKeyOnFlg = 0;
		touch_time = 0;
		req_efe_idx = 0;
		req_efe_idx2 = 0;
		
		cam_shake_time = 0;
		cam_shake_time2 = 0;
		cam_shake_set_id = -1;
		cam_shake_flg = false;
		cam_flush_flg [0] = false;
		cam_flush_flg [1] = false;
		cam_flush_flg [2] = false;
		
		menuKeyTrg = 0;
		shared_data.menuKeyChk = 0;
		
		// Slot and counter state is reset before sys_key_init and sys_key_req_init set up the key
		// areas.
		key_old_posi_work_init ();
		sys_key_init (Defines.SCREEN_HEIGHT, Defines.SCREEN_WIDTH);
		sys_key_req_init ();
		obj_del_flg_ini ();
		
		gameLibWork.vib_cnt = 0;
		sjis_tbl_set ();
		appCanvas (gameLibWork);
		
		menu_init ();
		pinch_flg = 0;
	}
	
	/* android バイブレータ・インターフェース */
	public void vib_ctrl ()
	{
		// One vibration call per frame while vib_cnt is positive, so vib_cnt 3 vibrates on three
		// frames.
		if (gameLibWork.vib_cnt > 0) {
			Handheld.Vibrate ();
			gameLibWork.vib_cnt--;
		}
	}

	private void set_screen_size ()
	{
		float	a;
		int		b;
		bool	set_resolution_flg = false;

		screen_width = Defines.SCREEN_WIDTH;
		screen_height = Defines.SCREEN_HEIGHT;
		screen_ofx = 0;
		screen_ofy = 0;
		screen_rotate = 0;
		disp_size_ofs = 0;
		set_draw_ofs (0, 0);
	
		// b is the aspect ratio in truncated tenths: 3:2 gives 15 and keeps the base size with
		// disp_size_ofs 16, while 16:9 gives 17 and widens the screen to 640 times the ratio, e.g.
		// 1137 by 640, centring the base width with screen_ofx.
		a = (float)Glb.Wk.main_camear.pixelWidth/(float)Glb.Wk.main_camear.pixelHeight;
		b = (int)(a * 10);
		if(b <= 16){
	        screen_width = Defines.SCREEN_WIDTH;
	        screen_height = Defines.SCREEN_HEIGHT;
	        // In this branch screen_width equals SCREEN_WIDTH, so screen_ofx works out to 0.
	        screen_ofx = (screen_width - Defines.SCREEN_WIDTH)/2;
	        disp_size_ofs = 16;
	        set_draw_ofs (screen_ofx, 0);
		}else{
			float	h = 640.0f * a;
	        if(h < 960.0f){
				float	w = 960.0f / a;
				screen_width = 960;
				screen_height = (int)w;
				screen_ofy = (screen_height - Defines.SCREEN_HEIGHT) / 2;
	            set_draw_ofs (0, screen_ofy);
	        }else{
	            screen_width = (int)h;
	            screen_height = 640;
	            screen_ofx = (screen_width - Defines.SCREEN_WIDTH)/2;
				disp_size_ofs = screen_ofx;
				set_draw_ofs (screen_ofx, 0);
	        }
		}
	
		if(!set_resolution_flg){
			// The camera clears to a solid colour and the skybox is removed.
			Glb.Wk.main_camear.clearFlags = CameraClearFlags.Color;
			RenderSettings.skybox = null;
		}
	}
	
	public int auto_sign_in_chk()
	{
		int	ret = 0;
		// Returns any_buff[50] when data_idx_load reports a positive result, otherwise 0.
		if(data_idx_load(gameLibWork, gameLibWork.any_buff, 0, (int)fNum_If_Button.SYS_BUTTON_ON) > 0){
			ret = gameLibWork.any_buff[50];
		}
		return ret;
	}
	/// <summary>
	/// xplay_flg holds the result of xplay_chk from gameMode 0; xplay_chk_cnt spaces out the
	/// controller polls.
	/// </summary>
	private int				xplay_flg;
	private int				xplay_chk_cnt;		//20120531
	private void xplay_ctrl_init()
	{
		xplay_flg = xplay_chk();
		xplay_chk_cnt = 0;
	}

	private void xplay_ctrl()
	{
		int					ctrl_key_state;
		// With xplay_flg set, xplay_key_chk is polled on one frame, then skipped for 16, so once
		// every 17 frames. sys_save[413] and icade_btn_on_cnt follow the result, and sys_save[413]
		// then picks how onTouchEvent assigns slots. Without xplay_flg, sys_save[413] follows
		// whether icade_btn_on_cnt is positive.
		if (xplay_flg != 0) {
			if (xplay_chk_cnt == 0) {
				ctrl_key_state = xplay_key_chk();
				if (ctrl_key_state != 0) {
					if (gameLibWork.sys_save [413] == 0) {
						gameLibWork.sys_save [413] = 1;
					}
					icade_btn_on_cnt = 99999;
				} else {
					if (gameLibWork.sys_save [413] != 0) {
						gameLibWork.sys_save [413] = 0;
					}
					icade_btn_on_cnt = 0;
				}
				xplay_chk_cnt = 16;
			} else {
				xplay_chk_cnt--;
			}
		} else if (icade_btn_on_cnt > 0) {
			if (gameLibWork.sys_save [413] == 0) {
				gameLibWork.sys_save [413] = 1;
			}
		} else {
			if (gameLibWork.sys_save [413] != 0) {
				gameLibWork.sys_save [413] = 0;
			}
		}
	}
	
	private bool xplay_key_down_chk (KeyCode keycode)
	{
		bool	ret = false;
		ret = Input.GetKeyDown (keycode);
		return ret;
		
	}
	
	//2013.06.12
	private int iphone_game_controller_ctrl()
	{
		int ret = -1;
		return ret;
	}
	
	/// <summary>
	/// ama_key_str caches the input-name prefix; a null result is not cached, so GetPlatformPrefix
	/// runs again on each call off Android. ama_key_str_back records the platform name once for
	/// unlisted platforms.
	/// </summary>
	private string ama_key_str;
	private string ama_key_str_back;
	private String GetPlatformPrefix ()
	{
		switch (Application.platform) {
		case RuntimePlatform.Android:
			return "Android";
			
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.WindowsEditor:
			return null;
		default:
			if(ama_key_str_back == null){
				ama_key_str_back = "" + Application.platform;
			}
			return null;
		}
	}

    private bool Input_GetButton(int no) {
        // Numbers 0 to 3 are up, down, right and left, 4 to 12 are buttons. Without a prefix they
        // read arrow and letter keys; with one they read named inputs built from the prefix and
        // ama_key.
        if (ama_key_str == null) {
            ama_key_str = GetPlatformPrefix();
        }
        if (ama_key_str == null) {
            switch(no) {
            case 0:
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    return true;
                }
                return false;
            case 1:
                if(Input.GetKey(KeyCode.DownArrow)) {
                    return true;
                }
                return false;
            case 2:
                if(Input.GetKey(KeyCode.RightArrow)) {
                   return true;
                }
                return false;
            case 3:
                if (Input.GetKey(KeyCode.LeftArrow)) {
                    return true;
                }
                return false;
            case 4:
                if (Input.GetKey(KeyCode.A)) {
                    return true;
                }
                return false;
            case 5:
                if (Input.GetKey(KeyCode.B)) {
                    return true;
                }
                return false;
            case 6:
                if (Input.GetKey(KeyCode.X)) {
                    return true;
                }
                return false;
            case 7:
                if (Input.GetKey(KeyCode.Y)) {
                    return true;
                }
                return false;
            case 8:
                if (Input.GetKey(KeyCode.R)) {
                    return true;
                }
                return false;
            case 9:
                if (Input.GetKey(KeyCode.L)) {
                    return true;
                }
                return false;
            case 10:
                if (Input.GetKey(KeyCode.P)) {
                    return true;
                }
                return false;
            case 11:
                if (Input.GetKey(KeyCode.M)) {
                    return true;
                }
                return false;
            case 12:
                if (Input.GetKey(KeyCode.H)) {
                    return true;
                }
                return false;
            default:
                return false;
            }
        }
        else {
            // While sys_key_clr_time is positive, every query on the prefixed path returns false.
            if (sys_key_clr_time > 0) {
                return false;
            }

            // Button
            if (no >= 4) {
                // Number 11 always returns false here; number 10 reads an axis and counts as
                // pressed at an absolute value of 0.2 or more.
                if (no != 11 && no != 10) {
                    if (Input.GetButton(ama_key_str + ama_key[no])) {
                        return true;
                    }
                }
                else {
                    if (no == 10) {
                        float a = Input.GetAxisRaw(ama_key_str + ama_key[no]);
                        if (a < 0) { a *= -1; }
                        a *= 100;
                        if (a >= 20) {
                            return true;
                        }

                    }
                }
                return false;
            }

            // Pad
            float pr = Input.GetAxisRaw(ama_key_str + "DpadX");
            // D-pad directions come from the sign of the DpadX and DpadY axes, with positive DpadY
            // as up.
            float pd = Input.GetAxisRaw(ama_key_str + "DpadY");
            switch(no) {
            case 0:
                if (pd > 0) {
                    return true;
                }
                return false;
            case 1:
                if (pd < 0) {
                    return true;
                }
                return false;
            case 2:
                if (pr > 0) {
                    return true;
                }
                return false;
            case 3:
                if (pr < 0) {
                    return true;
                }
                return false;
            default:
                return false;
            }
        }
    }
}
