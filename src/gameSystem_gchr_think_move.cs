/*
 * Per-frame movement for field characters. gchr_think moves a character toward its target through
 * gchr_move_add and plays any pending hop, turn, spin, wobble, Z lift or alpha/blend fade. Once
 * the character is idle, it either fires the event of a pushed object or reads the next waypoint
 * of the character's scripted route into the character's arrays. gchr_move starts one step from a
 * direction code, checks the hit attributes at the destination, reserves them with set_hit_atr,
 * and can start the player pushing an object. State lives in GameLib arrays indexed by character
 * number; route data is indexed by the slot that move_chr_chk returns, and pshChr links the three
 * methods across frames during a push.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Returns 0 when nothing was pending. Otherwise it returns gchr_move_add's result (2 on
	/// arrival, 255 while moving or during the push delay), or 2 when a pushed object's event
	/// starts. ret_gml decides whether the idle stage at the end runs: it starts at 1 (2 for move
	/// type 9) and drops to 0 once any motion is pending.
	/// </summary>
	int gchr_think(GameLib app,int num,int flg)
	{
		// キャラクタの次の動作のセット

		int ret;
		int moveChrIdx;

		// -1 when the character has no scripted route; the route array accesses below sit behind a
		// check of this value.
		moveChrIdx = move_chr_chk(app,num);

		// Records the position before this frame's step.
		app.gchr_bef_x[num] = app.gchr_x[num];
		app.gchr_bef_y[num] = app.gchr_y[num];


	
		int kyori;
		int ret_gml;

		ret = 0;
		ret_gml = 1;

		
		if (app.gchr_move_type[num] == 9)
		{
			ret_gml = 2;
		}

		kyori = sub_dis_get(app,app.gchr_x[num],app.gchr_y[num],app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);

		// Any unfinished motion keeps the character in the movement stage: not yet on target, a
		// hop in progress, a wobble count, a turn, a spin count, an alpha or blend fade, or Z lift
		// still left.
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] ||
			app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 ||
			app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || 
			move_char_exec_chk(app,moveChrIdx,num) != 0 || app.gchr_add_z[num] != 0)
		{
			// Skips the idle stage this frame unless one of the cases below sets it back to 1.
			ret_gml = 0;
			// 移動
			ret = gchr_move_add(app,num);	// ret =02:移動終了


			// Resets the refused-step counter that gchr_move raises while a move is blocked.
			app.gchr_stp_cnt[num] = 0;

			// While the player is moving with no script lock or message wait, pressing the
			// direction-select input with both settings enabled sets jidou_muki to -1.
			if (num == app.plyIdx && ret != 0)
			{
				if(!Scr_lock_chk(app) && app.scr_msg_wait == 0)
				{
					if (app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.sys_save[KEY_DIR_14] > 1)
					{
						if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
						{
		
							app.jidou_muki = -1;
						}
					}
				}
			}

			// 移動終了
			if (app.pshChr == num && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num])
			{
				// The pushed object has reached its target. Special kinds 5 and 6 go through
				// sai_change_set first. Setting ret_gml to 1 then lets the idle stage clear pshChr
				// and look for an event at the target.
				if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
				{
					sai_change_set(app,num);
				}
				sp_chr_hensu_set(app,num);
				ret_gml = 1;
			}

			// Wobble toggles gchr_add_pru between 3 and 0. A frame that finds it at 0 spends one
			// count and sets it back to 3, unless the count is used up. Example: count 2 starting
			// at 3 gives 0, 3, 0, 0 over four frames.
			if (app.gchr_add_pru_cnt[num] != 0)
			{
				if(app.gchr_add_pru[num] == 0)
				{
					app.gchr_add_pru_cnt[num]--;
					if (app.gchr_add_pru_cnt[num] == 0)
					{
						app.gchr_add_pru[num] = 0;
					}
					else
					{
						app.gchr_add_pru[num] = 3;
					}
				}
				else
				{
					app.gchr_add_pru[num] = 0;
				}
			}

			// 回転値設定
			if (app.gchr_rot_add[num] != 0)
			{
				// Values 1 and 3 turn the facing by -1 per step, all others by +1. The &3 wraps
				// the result, so 0 - 1 becomes 3.
				int dir = 1;
				if (app.gchr_rot_add[num] == 1 || app.gchr_rot_add[num] == 3)
				{
					dir = -1;
				}
				int rot_add_chk = 0;

				// With an interval set, the facing changes only on the frame where the counter
				// reaches it; an interval of 3 turns every third frame. An interval of 0 turns
				// every frame.
				if (app.gchr_rot_add_frame[num] != 0)
				{
					rot_add_chk = 1;
					app.gchr_rot_add_frame_add[num]++;
					if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
					{
						rot_add_chk = 0;
						app.gchr_rot_add_frame_add[num] = 0;
					}
				}
				if (rot_add_chk == 0)
				{
					app.gchr_muki[num] += (sbyte)dir;
				}
				app.gchr_muki[num] &= 3;
				// A talk flag other than -1 follows the facing.
				if (app.gchr_talk_flg[num] != -1)
				{
					app.gchr_talk_flg[num] = app.gchr_muki[num];
				}
				// Values 1 and 2 stop when the facing comes back to gchr_rot_muki. The waypoint
				// stored the starting facing there, and the facing changes before this test, so
				// that takes a full turn of four steps. Values 3 and above keep turning.
				if (app.gchr_muki[num] == app.gchr_rot_muki[num] && app.gchr_rot_add[num] < 3)
				{
					app.gchr_rot_add[num] = 0;
					app.gchr_rot_add_frame[num] = 0;
				}
			}

			// gchr_ang steps through 0–3 (+1 for index 1, -1 otherwise). Each return to 0 spends
			// one gchr_ang_cnt, so a count of 2 gives two cycles of four steps.
			if (app.gchr_ang_idx[num] != 0)
			{
				int ang_dir = 1;
				if (app.gchr_ang_idx[num] != 1)
				{
					ang_dir = -1;
				}
				app.gchr_ang[num] += (sbyte)ang_dir;
				app.gchr_ang[num] &= 3;
				if (app.gchr_ang[num] == 0)
				{
					app.gchr_ang_cnt[num]--;
					if (app.gchr_ang_cnt[num] <= 0)
					{
						app.gchr_ang_idx[num] = 0;
					}
				}
			}

			// 移動キャラの回転描画追加
			move_char_exec(app,moveChrIdx,num);
			// キャラクタ描画Z値設定
			if (app.gchr_old_z[num] != 0)
			{
				// gchr_old_z packs the hop. The tens digit selects the pyon_spd_tbl row and the
				// units digit counts hops left; for example 23 is row 2 with three hops.
				int pyonMuki = app.gchr_old_z[num] / 10;
				int pyonCnt = app.gchr_old_z[num] % 10;
				int pyonManual = 0;
				// The hop advances only on frames where the counter was 0 before incrementing.
				// With gchr_rot_add_frame at 2, it advances every other frame.
				if (app.gchr_rot_add_frame_add[num] == 0)
				{
					pyonManual = 1;
				}
				app.gchr_rot_add_frame_add[num]++;
				if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
				{
					app.gchr_rot_add_frame_add[num] = 0;
				}
				if (pyonManual != 0)
				{
					// gchr_bef_z holds the waypoint's spin during hops: 1 turns by -1 per hop
					// step, any other nonzero value by +1.
					if (app.gchr_bef_z[num] != 0)
					{
						int rotDir = 1;
						if (app.gchr_bef_z[num] == 1)
						{
							rotDir = -1;
						}
						app.gchr_muki[num] += (sbyte)rotDir;
						app.gchr_muki[num] &= 3;
					}
					// gchr_object_z is the vertical speed, reduced by the row's second entry and
					// then added to the height. Example with a row of {12, 3}: speeds 9, 6, 3, 0,
					// -3, -6, -9 give heights 9, 15, 18, 18, 15, 9, 0, where the hop lands.
					app.gchr_object_z[num] -= pyon_spd_tbl[pyonMuki][1];
					app.gchr_z[num] += app.gchr_object_z[num];

					// On landing the height is clamped to 0. If hops remain, the speed restarts
					// from gchr_make_z. Otherwise the packed value becomes 0 and no longer holds
					// the character in the movement stage.
					if (app.gchr_z[num] <= 0)
					{
						app.gchr_z[num] = 0;

						pyonCnt-- ;
						if (pyonCnt > 0)
						{
							app.gchr_object_z[num] = app.gchr_make_z[num];
						}
						else
						{
							pyonMuki = pyonCnt = 0;
							app.gchr_rot_add_frame_add[num] = 0;
						}
						app.gchr_old_z[num] = pyonMuki * 10 + pyonCnt;
					}
				}
			}
			else if (app.gchr_add_z[num] != 0)
			{
				// gchr_add_z is the Z distance left and gchr_add_zspd the step per frame; the last
				// step is cut to the remainder. Example: 10 at speed 4 adds 4, 4, then 2 and
				// leaves gchr_add_z at 0. Negative distances work the same way.
				int zMoveAdd = app.gchr_add_z[num] - app.gchr_add_zspd[num];
				int zSpdBak = app.gchr_add_zspd[num];
				if (zSpdBak > 0 && zMoveAdd < 0)
				{
					zSpdBak = app.gchr_add_z[num];
					zMoveAdd = 0;
				}
				else if (zSpdBak < 0 && zMoveAdd > 0)
				{
					zSpdBak = app.gchr_add_z[num];
					zMoveAdd = 0;
				}
				app.gchr_z[num] += zSpdBak;
				app.gchr_add_z[num] = zMoveAdd;
			}
			// 移動処理追加
			else if(moveChrIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_add_pru_cnt[num] == 0)
			{
				// キャラクタ回避動作代入
				if (app.gchr_rot_add[num] == 0 || app.gchr_rot_add[num] >= 3)
				{
					// 回転中はよける動きをしない
					if (app.gchr_ang_idx[num] == 0)
					{
						// 回転中もよける動きをしないで見た目が回転している
						int yukaIdx = mov_yuka_ctrl_idx_get(app,num);
						// On a moving floor with nonzero motion, the current waypoint slot is
						// overwritten with the character's target, which here equals its present
						// position.
						if (yukaIdx != -1 && (app.mov_yuka_x[yukaIdx] != 0 || app.mov_yuka_y[yukaIdx] != 0))
						{
							app.move_pos_x[moveChrIdx][app.move_pos_idx[moveChrIdx]] = app.gchr_object_x[num];
							app.move_pos_y[moveChrIdx][app.move_pos_idx[moveChrIdx]] = app.gchr_object_y[num];
						}
						// A route character that has arrived and has no fade running re-enters the
						// idle stage in this same call, so its next waypoint is read this frame.
						if (move_char_exec_chk(app,moveChrIdx,num) == 0)
						{
							ret_gml = 1;
						}
					}
				}
			}


			if (num == app.plyIdx)
			{
				// Encounters are checked only for the player, only when it is exactly on its
				// target, and not while it is on a moving floor.
				if (app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
				{
					encounter_chk(app);
				}
			}
		}

		if (ret_gml != 0)
		{
			// Bit 2 of gchr_flg suppresses the whole idle stage.
			if ((app.gchr_flg[num] & 2) == 0)
			{
				// 主人公タイプが方向によってすかる
				if (
						app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_SC_DN
					)
				{
					// Move types from 10 up to KEY_DIR_SC_DN start a new 60-unit step in the last
					// move direction at the current speed on each idle frame.
					gctrl_gchr_move(app,num,app.gchr_move_muki[num],60,1,app.gchr_spd[num],60);
				}

				if (app.pshChr == num)
				{
					// 方向転換のみで移動していない時方向を戻しておく
					if (app.gchr_muki[num] == 1)
					{
						app.gchr_muki[num] = 0;
					}

					app.pshChr = -1;
					// The event is searched at the pushed object's final position. Starting it
					// returns 2 at once, which skips the route step below.
					int event_num = chr_idx_search(app,num,app.gchr_object_x[num],app.gchr_object_y[num],0);
					if (event_num != -1)
					{
						app.scr_flg[10] = 2;
						if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
						{
							// サイコロのとき
							int sai_num = app.gchr_image_num[num] - 87;
							// Dice objects store 5 plus their image number minus 87 (image 88
							// gives 6); other pushed objects store 3. scr_hensu[11] receives the
							// pushed character's number.
							app.scr_hensu[KEY_DIR_SC_DN] = (short)(5 + sai_num);
						}
						else
						{
							app.scr_hensu[KEY_DIR_SC_DN] = 3;
						}
						app.scr_hensu[11] = (short)num;
						if (Scr_event_go_chk(app, (short)event_num))
						{
							return 2;
						}
					}
				}

				// Bit 512 of gchr_flg is cleared on every idle frame that gets this far.
				app.gchr_flg[num] &= ~512;
				if(moveChrIdx != -1)
				{
					// 動いたのちに移動位置を終了並行での変更チェックはこちら

					if (mov_yuka_chk(app,num) == 0)
					{
						// Route steps are held while the character is on a moving floor. Otherwise
						// the previous waypoint's wait counts down by one per idle frame before
						// the next waypoint is read.
						if (app.move_wait_time[moveChrIdx] > 0)
						{
							app.move_wait_time[moveChrIdx]--;
						}
						else
						{
							// A waypoint is read only while the index is below the count. Every
							// field below is read at the same index, which advances only after all
							// of them.
							if(app.move_pos_idx[moveChrIdx] < app.move_pos_cnt[moveChrIdx])
							{
								// vCheck records whether this waypoint started anything besides a
								// plain walk: a jump onto a viewed character, a facing change,
								// flags, a hop, a turn, offsets, a spin, a wobble, a fade or Z
								// lift. The removal check at the end needs it to be 0.
								int vCheck = 0;
								// 移動を記録する場所を進める
								app.gchr_object_x[num]					= app.move_pos_x[moveChrIdx][app.move_pos_idx[moveChrIdx]];
								app.gchr_object_y[num]					= app.move_pos_y[moveChrIdx][app.move_pos_idx[moveChrIdx]];

								if (num == app.plyIdx)
								{
									app.ply_old_x = app.gchr_object_x[num];
									app.ply_old_y = app.gchr_object_y[num];
								}
								
								// A jump waypoint puts the character on its target directly,
								// leaving gchr_move_add no distance to cover.
								if (app.move_jmp[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									// ジャンプ状態
									app.gchr_x[num] = app.move_pos_x[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									app.gchr_y[num] = app.move_pos_y[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									
									// プレイヤーのマップ右端左端チェック追加
									gctrl_play_pos_set(app,num);

									// For the player, with scr_hensu[261] at 0, each jump raises
									// q_save_flg.
									if (num == app.plyIdx && app.scr_hensu[261] == 0)
									{
										// 関守子子処理・場所変更随時書き込み
										app.q_save_flg = true;
									}
									// v2_chr_view_chk gives -1 unless the character has a view
									// entry. If the new spot lies outside that entry's min/max
									// box, scr_flg[KEY_DIR_SC_DN] is cleared.
									int tx = v2_chr_view_chk(app,num);
									if (tx != -1)

									{
										// カメラの移動範囲を超えているか
										if (app.v2_scr_min_x[tx] > app.gchr_x[num] || app.v2_scr_max_x[tx] < app.gchr_x[num] || app.v2_scr_min_y[tx] > app.gchr_y[num] || app.v2_scr_max_y[tx] < app.gchr_y[num])
										{
											// カメラ固定リセット
											app.scr_flg[KEY_DIR_SC_DN] = 0;
										}

										// 移動させるキャラクタが画面に映っているキャラクタの場合処理追加
										char_view_change(app,num);
										vCheck = 1;
									}
								}
						
								
								// 移動速度および方向を書き込む

								// キャラの移動速度を 「移動させるキャラクタ」で逐次チェンジ
								app.gchr_spd[num]						= app.move_spd[moveChrIdx][app.move_pos_idx[moveChrIdx]];
								app.gchr_ang[num]						= app.move_ang[moveChrIdx][app.move_pos_idx[moveChrIdx]];

								// Facing changes only when bit 128 of gchr_flg is clear, or when
								// bit 8 of gchr_flg2 is set.
								if((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
								{
									// 向きかえ不可能でない
									if(app.move_muki[moveChrIdx][app.move_pos_idx[moveChrIdx]] == 127)
									{
										// 目標の方向をあららかじめむいておく
										if(app.gchr_x[num] != app.move_pos_x[moveChrIdx][app.move_pos_idx[moveChrIdx]] || app.gchr_y[num] != app.move_pos_y[moveChrIdx][app.move_pos_idx[moveChrIdx]])
										{
											// 移動
											short target_deg =  sub_deg_get(app,app.gchr_x[num],app.gchr_y[num],app.gchr_object_x[num],app.gchr_object_y[num]);
											// For waypoint facing 127, when the character is not
											// yet on the waypoint, the angle from position to
											// target becomes a facing 0–3: add KEY_DIR_31, divide
											// by 90, mask with 3.
											app.gchr_muki[num] = (sbyte)(((target_deg + KEY_DIR_31) / 90) & 3);
											if (app.gchr_talk_flg[num] != -1)
											{
												app.gchr_talk_flg[num] = app.gchr_muki[num];
											}
											gctrl_play_muki_set(app,num);

											vCheck = 1;
										}
									}
									else
									{
										// キャラの方向を 「移動させるキャラクタ」で逐次チェンジ
										app.gchr_muki[num]						= app.move_muki[moveChrIdx][app.move_pos_idx[moveChrIdx]];
										if (app.gchr_talk_flg[num] != -1)
										{
											app.gchr_talk_flg[num] = app.gchr_muki[num];
										}
										gctrl_play_muki_set(app,num);

										vCheck = 1;
									}
								}

								// 移動速度

								app.move_wait_time[moveChrIdx] = app.move_wait[moveChrIdx][app.move_pos_idx[moveChrIdx]];
								
								
								// フラグの書き換え
								if(app.move_flg_set[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									// Bits from move_flg_set are ORed in. If they include
									// KEY_DIR_18, set_hit_atr is called at once on gchr_old_x/y
									// with false.
									app.gchr_flg[num] |= app.move_flg_set[moveChrIdx][app.move_pos_idx[moveChrIdx]];

									if ((app.move_flg_set[moveChrIdx][app.move_pos_idx[moveChrIdx]] & KEY_DIR_18) != 0)
									{
										// だめだめ属性をすぐに設定
										set_hit_atr(app,app.gchr_old_x[num],app.gchr_old_y[num],app.gchr_atr_size_x[num],app.gchr_atr_size_y[num],false);

										vCheck = 1;
									}

								}
								if(app.move_flg_clr[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									// Clear bits are applied after the set bits, so a bit present
									// in both ends up cleared.
									app.gchr_flg[num] &= ~app.move_flg_clr[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									
									vCheck = 1;
								}

								if (app.move_pyon_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									// ぴょんぴょんさせる
									app.gchr_old_z[num] = app.move_pyon_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]];

									// The tens digit selects the pyon_spd_tbl row. Its first entry
									// is both the launch speed and the gchr_make_z value used to
									// relaunch after each landing. An interval of 1 runs the hop
									// every frame unless the waypoint gives another interval.
									int pyonMuki = app.gchr_old_z[num] / 10;

									app.gchr_make_z[num] = app.gchr_object_z[num] = pyon_spd_tbl[pyonMuki][0];
									app.gchr_bef_z[num] = app.move_pyon_rot[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									app.gchr_rot_add_frame[num] = 1;
									app.gchr_rot_add_frame_add[num] = 0;
									if (app.move_pyon_rot_frame[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
									{
										app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									}

									vCheck = 1;
								}
								else if (app.move_pyon_rot[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									// 向きをかえる
									// １８０度回転時はひかびかするとまずいので回避して回転０値にセットしておく
									if (app.move_pyon_rot[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 5)
									{
										app.gchr_rot_add[num]    = app.move_pyon_rot[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									}
									else
									{
										app.gchr_rot_add[num]				= 0;
									}
									// The turn stops at the current facing. If a talk flag is set,
									// the turn stops at the talk flag instead, and the facing is
									// reset to it.
									if (app.gchr_talk_flg[num] != -1)
									{
										app.gchr_rot_muki[num] = app.gchr_talk_flg[num];
										app.gchr_muki[num] = app.gchr_talk_flg[num];
									}
									else
									{
										app.gchr_rot_muki[num]	= app.gchr_muki[num];
									}
									app.gchr_rot_add_frame[num] = 0;
									// Setting the counter equal to the interval makes the first
									// turn happen on the next frame rather than after a whole
									// interval.
									if (app.move_pyon_rot_frame[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
									{
										app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveChrIdx][app.move_pos_idx[moveChrIdx]];
										app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
									}


									vCheck = 1;
								}

								// Draw offsets accumulate: each waypoint adds to gchr_ofs_x/y
								// rather than replacing it.
								if (app.move_draw_ofx[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									// 描画座標を直接変更する
									app.gchr_ofs_x[num] += app.move_draw_ofx[moveChrIdx][app.move_pos_idx[moveChrIdx]];

									vCheck = 1;
								}
								if (app.move_draw_ofy[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									app.gchr_ofs_y[num] += app.move_draw_ofy[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									vCheck = 1;
								}

								// Spin is counted in cycles of gchr_ang starting from 0. move_ang
								// 3 selects index 2 (decreasing); any other value selects index 1
								// (increasing).
								if (app.move_ang_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									// 回転カウント設定
									app.gchr_ang_cnt[num] = app.move_ang_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									app.gchr_ang_idx[num] = 1;
									if (app.move_ang[moveChrIdx][app.move_pos_idx[moveChrIdx]] == 3)
									{
										app.gchr_ang_idx[num] = 2;
									}
									app.gchr_ang[num] = 0;

									vCheck = 1;
								}

								if (app.move_pru_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									// キャラクタのプルプル
									app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									// The wobble starts at 3, so its first movement-stage frame
									// sets it to 0.
									app.gchr_add_pru[num] = 3;

									vCheck = 1;
								}

								// -1 means no alpha change, and a time of 0 or less sets the alpha
								// at once. Otherwise the current and target alpha are shifted left
								// by KEY_DIR_SC_UP bits, and the difference divided by the time
								// becomes the per-frame step for move_char_exec. Example: 0 to 100
								// over 4 frames steps by a quarter of the shifted difference.
								if (app.move_alpha[moveChrIdx][app.move_pos_idx[moveChrIdx]] !=  -1)
								{
									sbyte obj,time;
									obj		= app.move_alpha[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									time	= app.move_alpha_time[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									app.move_alpha_spd[moveChrIdx] = 0;
									if (time <= 0)
									{
										app.gchr_alpha[num] = obj;
									}
									else
									{
										if (app.gchr_alpha[num] != obj)
										{
											app.move_alpha_obj[moveChrIdx] = obj << KEY_DIR_SC_UP;
											app.move_alpha_now[moveChrIdx] = app.gchr_alpha[num] << KEY_DIR_SC_UP;
											app.move_alpha_spd[moveChrIdx] = (app.move_alpha_obj[moveChrIdx] - app.move_alpha_now[moveChrIdx]) / time;

											vCheck = 1;
										}
									}
								}
								// -1 means no blend change, and the shifted target count goes to
								// move_blend_add_cnt_max. With a time of 0 or less, the count and
								// blend number are written at once. Otherwise a per-frame step
								// from the current count is set for move_char_exec, which also
								// writes the blend number.
								if (app.move_blend_add[moveChrIdx][app.move_pos_idx[moveChrIdx]] !=  -1)
								{
									int time;
									app.move_blend_add_base[moveChrIdx] = app.move_blend_add[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									time = app.move_blend_add_time[moveChrIdx][app.move_pos_idx[moveChrIdx]];

									app.move_blend_add_cnt_max[moveChrIdx] = app.move_blend_add_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]] << KEY_DIR_SC_UP;
									app.move_blend_add_cnt_now[moveChrIdx] = 0;
									app.move_blend_add_spd[moveChrIdx] = 0;

									if (time <= 0)
									{
										app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]];
										app.gchr_blend_add_num[num] = app.move_blend_add[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									}
									else
									{
										app.move_blend_add_cnt_now[moveChrIdx] = app.gchr_blend_add_cnt[num] << KEY_DIR_SC_UP;
										app.move_blend_add_spd[moveChrIdx] = (app.move_blend_add_cnt_max[moveChrIdx] - ((int)app.gchr_blend_add_cnt[num] << (int)KEY_DIR_SC_UP)) / time;
										vCheck = 1;
									}
								}
								// A nonzero Z distance starts the lift that the movement stage
								// plays at this waypoint's Z speed.
								if (app.move_pos_z[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0)
								{
									// Z軸動作変更
									app.gchr_add_z[num] = app.move_pos_z[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									app.gchr_add_zspd[num] = app.move_zspd[moveChrIdx][app.move_pos_idx[moveChrIdx]];
									vCheck = 1;
								}

								// エフェクトコマンド
								if (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] != 0 && app.scr_flg[136] != 2)
								{
									// Effects are skipped while scr_flg[136] is 2, and parameter
									// slots are read as bytes. Type 17 packs slots 6, 5 and 3 into
									// dat (slot 6 highest), with w from slot 2. Types 11 and 12
									// take dat from slots 3 (low) and 6, and w from slots 2 (low)
									// and 5. Other types use slots 3 and 2 alone.
									int dat,w;
									if ((app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & 0xff) == 17)
									{
										dat = ((app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][6] & 0xff) << 16) | ((app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][5] & 0xff) << 8) | (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][3] & 0xff);
										w   = (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][2] & 0xff);
									}
									else if (((app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & 0xff) == 12) || ((app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & 0xff) == 11))
									{
										dat = (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][3] & 0xff) | ((app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][6] & 0xff) << 8);
										w   = (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][2] & 0xff) | ((app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][5] & 0xff) << 8);
									}
									else
									{
										dat = (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][3] & 0xff);
										w   = (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][2] & 0xff);
									}
									efe_set(app,app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & (int)0xff,app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][1] & (int)0xff,w,dat,app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][4] & (int)0xff);
								}

								// SEコマンド
								if (app.move_snd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] != 99)
								{
									// 99 in the first field means no sound.
									scr_snd_req(app,app.move_snd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & (int)0xff,app.move_snd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][1] & (int)0xff);
								}

								// フラグ操作コマンド
								// 数値操作コマンド
								// １回の移動時に１命令のみとする。
								int max_idx = 1;
								// Only the first entry of the flag and variable tables is read; -1
								// in its first field means none.
								for (int i = 0;i < max_idx;i++)
								{
									if(app.move_fset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][i][0] != -1)
									{
										scr_flg_set(app,app.move_fset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][i][0],app.move_fset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][i][1]);
									}
									if(app.move_hset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][i][0] != -1)
									{
										scr_hensu_set(app,app.move_hset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][i][0],app.move_hset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][i][1]);
									}
								}

								// スクリプトコマンドを呼び出し
								// １回の移動に１コマンドのみ対応
								int max_scr_idx = 1;
								// Only the first command slot is read. Command 86 is the only one
								// handled and passes its argument to vib_time_set.
								for (int i = 0;i < max_scr_idx;i++)
								{
									short cmd = app.move_cmd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][i][0];
									switch(cmd)
									{
						case 86:
										vib_time_set(app,app.move_cmd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][i][1]);
										break;
									}
								}
								// 次の書き込み座標へ
								app.move_pos_idx[moveChrIdx]++;

								// After the last waypoint of a non-looping route, a character that
								// started nothing, has no wait and already stands on its target is
								// removed now rather than on the next idle frame.
								if (vCheck == 0 && app.move_lop_flg[moveChrIdx] == 0 && app.move_wait_time[moveChrIdx] == 0 && app.move_pos_idx[moveChrIdx] >= app.move_pos_cnt[moveChrIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num])
								{
									// キャラクタの削除追加
									move_chr_kill(app,num);
								}
							}
							else
							{
								// ループフラグの条件
								if(app.move_lop_flg[moveChrIdx] != 0)
								{
									// At the end of the route a looping route restarts at its
									// first waypoint; otherwise the character is removed.
									app.move_pos_idx[moveChrIdx] = 0;
								}
								else
								{
									// ループしない場合
									move_chr_kill(app,num);
								}
							}
						}
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns 1 while an alpha or blend fade is still stepping for the route slot, which keeps
	/// gchr_think in its movement stage so move_char_exec runs. Returns 0 for slot -1 or when no
	/// fade is running.
	/// </summary>
	int move_char_exec_chk(GameLib app,int moveChrIdx,int num)
	{
		int ret = 0;
		if (moveChrIdx != -1)
		{
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				ret = 1;
			}
			else if (app.move_blend_add_spd[moveChrIdx] != 0)
			{
				ret = 1;
			}
		}
		return ret;
	}

	/// <summary>
	/// Advances one fade per call, alpha before blend, so a blend fade waits until the alpha fade
	/// ends. On reaching or passing the target, the value is clamped and the step zeroed. The
	/// shifted value divided by 4096 (1 &lt;&lt; 12) is truncated by the sbyte cast.
	/// </summary>
	void move_char_exec(GameLib app,int moveChrIdx,int num)
	{
		if (moveChrIdx != -1)
		{
			// 移動キャラのα値代入
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
				if ((app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx]) || (app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx]))
				{
					app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
					app.move_alpha_spd[moveChrIdx] = 0;
				}
				app.gchr_alpha[num] = (sbyte)(app.move_alpha_now[moveChrIdx] / (float)(1 << 12));
			}
			else if (app.move_blend_add_spd[moveChrIdx] != 0)
			{
				app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
				if ((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx]) || (app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx]))
				{
					app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
					app.move_blend_add_spd[moveChrIdx] = 0;
				}
				app.gchr_blend_add_cnt[num] = (sbyte)(app.move_blend_add_cnt_now[moveChrIdx] / (float)(1 << 12));
				app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
			}
		}
	
	}

	/*====================================================
	キャラクタ移動
	code	0～3：通常方向移動　4～7：斜め方向移動　負値：前回の移動方向で移動(-2は停止)
	====================================================*/
	void gchr_move(GameLib app,int num,sbyte code,short movesize,int flg,int speed,int chrSiz)
	{
		// キャラクタの移動

		int hitatr = 0;
		int tmp1 = 0;
		int hitradi;
		short x,y;
		int up_chk = -1;
		int char_idx;

		short gx,gy;
		short hx,hy;

		sbyte key;
		short pyon_dir;

		int jax,jay;
		pyon_dir = 0;
		// Negative codes repeat gchr_old_move. -2 also zeroes size and speed, so only the speed
		// and facing are set and the movement block is skipped.
		if (code < 0)
		{
			if (code == -2) 
			{
				movesize = 0;
				speed = 0;
			}
			code = app.gchr_old_move[num];
		}


		// The speed is stored even when the move is later refused.
		app.gchr_spd[num] = (short)speed;

		gx = app.gchr_x[num];
		gy = app.gchr_y[num];

		// Bit 16 in code leaves the position unchanged and skips the movement block; the low four
		// bits select the direction.
		if ((code & 16) == 0)
		{
			up_chk = code & 15;
			switch ((code & 15))
			{
			case 0:
				// 右移動
				gx += movesize;
				hx = (short)(gx + movesize);
				jax = movesize;

				break;
			case 1:
				// 上移動
				gy -= movesize;
				hy = gy;
				jay = -movesize;
				break;
			case 2:
				// 左移動
				gx -= movesize;
				hx = gx;
				jax = -movesize;
				break;
			case 3:
				// 下移動
				gy += movesize;
				hy = (short)(gy + movesize);
				jay = movesize;
				break;
			case 4:
				// 右上移動
				gx += movesize;
				gy -= movesize;

				// Diagonals move on both axes but record code 0 or 2, so the facing and
				// gchr_old_move stay horizontal.
				code = 0;
				pyon_dir = -1;
				break;
			case 5:
				// 左上移動
				gx -= movesize;
				gy -= movesize;

				code = 2;
				pyon_dir = -1;
				break;
			case 6:
				// 左下移動
				gx -= movesize;
				gy += movesize;

				code = 2;
				pyon_dir = (short)1;
				break;
			case 7:
				// 右下移動
				gx += movesize;
				gy += movesize;

				code = 0;
				pyon_dir = 1;
			break;
			}
		}

		// 通常移動する向きをチェック可能な移動なら
		app.gchr_move_muki[num] = (sbyte)(code & 15);
		// Bit 128 keeps the facing fixed, while gchr_move_muki still follows the move.
		if ((app.gchr_flg[num] & 128) == 0)
		{
			app.gchr_muki[num] = (sbyte)(code & 15);
		}

		
		// 接触判定方向
		key = app.gchr_muki[num];
		if ((app.gchr_flg[num] & 3072) != 0)
		{
			key = app.gchr_move_muki[num];
		}
		
		// The movement block runs only for a real direction with nonzero speed.
		if (((code & 16) == 0) && (speed != 0))
		{
			code &= 15;


			if (chrSiz > 1)
			{
			}
			else
			{
				hy = gy;
				hx = gx;

				if (app.gchr_move_muki[num] == 0)
				{
					hx = (short)(gx + movesize);
				}
				else if (app.gchr_move_muki[num] == 3)
				{
					hy = (short)(gy + movesize);
				}

				// hitatr is the attribute at the destination, and tmp1 is its direction-filtered
				// form from get_muki_atr; the tests below use different masks on each.
				hitatr = hit_chk(app,gx,gy,0,0);
				tmp1 = get_muki_atr(app,hitatr,app.gchr_move_muki[num]);

				// With scr_flg[KEY_DIR_23] set, the player's destination values are replaced: 85
				// blocks, and 0 clears both.
				if (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0)
				{
					// キャラの位置によるかいひのチェックチェンジ
					// 情報取得なので触れるだけでOK

					if (app.scr_flg[KEY_DIR_23] == 1)
					{
						// 回避なしに移動可能なキャラ(２：かかしのみ)

						int chr_idx = chr_idx_search(app, app.plyIdx, gx, gy, 0);
						
						// Mode 1 lets the player onto an empty spot or a character of type 2, 11
						// or KEY_DIR_SC_UP, and only when hit_chk2 lies from KEY_DIR_ASTER to
						// KEY_DIR_ANA_ALL.
						if (chr_idx == -1 || app.gchr_char_type[chr_idx] == 2 || app.gchr_char_type[chr_idx] == 11 || app.gchr_char_type[chr_idx] == KEY_DIR_SC_UP)
						{
							// キャラクタがいないかうごかせる！

							hitradi = hit_chk2(app, gx, gy, 0, 0);
							if (((hitradi >= KEY_DIR_ASTER) && (hitradi <= KEY_DIR_ANA_ALL)))
							
							{
								// Day1の魔女の攻撃回避・本を取る前のアイテムか階段属性か穴属性はだめ属性を排除
								hitatr = tmp1 = 0;
							}
							else
							{
								// だめ属性追加
								hitatr = 85;
							}
						}
						else
						{
							// だめ属性追加
							hitatr = 85;
						}
					}
					else
					{
						// 回避ありのキャラが重なった場合チェック
						hitradi = hit_chk2(app, gx, gy, 0, 0);
						// Other modes block only when hit_chk2 returns exactly 60.
						if (hitradi >= 60 && hitradi <= 60)
						{
							hitatr = 85;
						}
						else
						{
							hitatr = tmp1 = 0;
						}
					}
				}

				// A type-1 character not yet blocked by bits 170 becomes blocked when
				// chr_idx_search reports 256, or a character of type 2 or KEY_DIR_SC_UP, at the
				// destination.
				if (app.gchr_char_type[num] == 1)
				{
						if ((hitatr & 170) == 0)
						{
							char_idx = chr_idx_search(app, num, gx, gy, 0);
							if (char_idx == 256 || (char_idx != -1 && (app.gchr_char_type[char_idx] == 2 || app.gchr_char_type[char_idx] == KEY_DIR_SC_UP)))
							{
								// ぶつかる処理
								hitatr |= 170;	// 急遽属性だめに設定
							}
						}
				}
			}

			// The move goes ahead when tmp1 has no bits of 10, when flg is 2, or for character
			// types 2, 9, 11 and 12. It then also needs no bits of 85 in hitatr, unless bit 262144
			// of gchr_flg is set.
			if ((tmp1 & 10) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12)
			{
				// 開始前の属性保存処理追加
				if  ((hitatr & 85) == 0 || (app.gchr_flg[num] & 262144) != 0)
				{
					if (hitatr == 256)
					{
						// 広い時に移動しない処理(戻らずに先にすすんじゃうためここで排除)
						return;
					}
						
					if (num == app.plyIdx)
					{
						// 移動してるとき
						app.player_walk_end_flg |= 2;
					}
					// The target is recorded and its hit area reserved (except for types 2, 11 and
					// 12). gchr_move_add then takes the first step at once, so motion starts this
					// frame.
					app.gchr_old_move[num] = code;
					app.gchr_object_x[num] = gx;
					app.gchr_object_y[num] = gy;

					if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != 12)
					{
						set_hit_atr(app,app.gchr_object_x[num],app.gchr_object_y[num],app.gchr_atr_size_x[num],app.gchr_atr_size_y[num],true);
					}

					// 移動開始
					gchr_move_add(app,num);
					if (num == app.plyIdx)
					{
						// とりあえずプレイヤーのみ処理
						if (app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app,app.plyIdx) == 0)
						{
							encounter_chk(app);
						}
					}
				}
				else
				{
					// だめだめ属性だったら
					if (app.gchr_stp_cnt[num] < 80)
					{
						// gchr_stp_cnt counts refused steps and stops at 80; gchr_think resets it
						// once motion is under way.
						app.gchr_stp_cnt[num]++;
					}

					if (num == app.plyIdx)
					{
						// Stops the player: movKey is cleared, and an active worpWalk is set to 1
						// with walk-end bit 4.
						app.movKey = 0;
						if (app.worpWalk != 0)
						{
							app.worpWalk = 1;
							app.player_walk_end_flg |= 4;
						}
					}
				}
			}
			else if(app.gchr_hp[num] > 0)
			{
				// だめだめ処理
				if (app.gchr_stp_cnt[num] < 80)
				{
					app.gchr_stp_cnt[num]++;
				}

				if (num == app.plyIdx)
				{
					app.movKey = 0;
					// おしているオブジェクトチェック追加
					int osi_chr = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
					// A push needs talk_chk to find a character ahead and the player to have
					// neither bit of 192 set. A type-1 character with hp left ends the call.
					if (osi_chr != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0)
					{
						if(app.gchr_char_type[osi_chr] == 1)
						{
							if (app.gchr_hp[osi_chr] > 0)
							{
								return;
							}
						}

						// A type-4 object with a nonzero facing is pushable when its Manhattan
						// distance from the player is at most 60. A neighbour straight ahead at 60
						// qualifies; a diagonal one at 60 + 60 does not.
						if(app.gchr_char_type[osi_chr] == 4)
						{
							if (app.gchr_muki[osi_chr] != 0)
							{
								hx = (short)(app.gchr_x[osi_chr] - app.gchr_x[app.plyIdx]);
								if(hx < 0)
								{
									hx *= -1;
								}
								hy = (short)(app.gchr_y[osi_chr] - app.gchr_y[app.plyIdx]);
								if(hy < 0)
								{
									hy *= -1;
								}
								hx = (short)(hx + hy);
								if(hx <= 60)
								{
									// Player and object each get a target one 60-unit cell further
									// along code. The push happens only when hit_chk at the
									// object's target returns 0.
									x = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, 60);
									y = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, 60);
									gx = muki_pos_get(app, 0, app.gchr_x[osi_chr], code, 60);
									gy = muki_pos_get(app, 1, app.gchr_y[osi_chr], code, 60);
									hitatr = hit_chk(app, gx, gy, 0, 0);
									if (hitatr == 0)
									{
										app.player_walk_end_flg |= 2;
										app.gchr_old_move[num] = code;
										app.gchr_object_x[num] = x;
										app.gchr_object_y[num] = y;

										set_hit_atr(app,app.gchr_object_x[num],app.gchr_object_y[num],app.gchr_atr_size_x[num],app.gchr_atr_size_y[num],true);

										// gchr_think_cnt of 1 makes gchr_move_add hold the pushed
										// object for one frame. The object then covers 60 units at
										// 60 / cel_move_cnt per frame, and its hit area is
										// reserved with the player's size.
										app.gchr_think_cnt[num] = 1;
										app.pshChr = osi_chr;
										app.gchr_think_cnt[app.pshChr] = 1;
										app.gchr_spd[app.pshChr] = (short)(60 / gameSystem.cel_move_cnt);
										app.gchr_ang[app.pshChr] = 0;
										app.gchr_old_move[app.pshChr] = code;
										app.gchr_object_x[app.pshChr] = gx;
										app.gchr_object_y[app.pshChr] = gy;

										set_hit_atr(app,app.gchr_object_x[app.pshChr],app.gchr_object_y[app.pshChr],app.gchr_atr_size_x[num],app.gchr_atr_size_y[num],true);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves toward the target by at most gchr_spd on each axis. Returns 2 once both coordinates
	/// match and 255 while still moving. Example: 25 units at speed 10 moves 10, 10, then 5,
	/// returning 255, 255, 2.
	/// </summary>
	int gchr_move_add(GameLib app,int num)
	{
		// キャラクタの移動(追加分のみ)
		int ret;

		short x;
		short y;

		ret = 2;

		if (app.pshChr == num)
		{
			// For the pushed object, the first call after gchr_move set gchr_think_cnt only counts
			// it down and reports 255.
			if(app.gchr_think_cnt[num] != 0)
			{
				app.gchr_think_cnt[num]--;
				return 255;
			}
		}


		short difx,dify;
		// Each axis is clamped separately, so a diagonal target moves on both axes at full speed,
		// and one axis can arrive before the other.
		difx = x = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
		dify = y = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
		if (difx < 0)
		{
			difx *= -1;
		}
		if (dify < 0)
		{
			dify *= -1;
		}
		if (difx > app.gchr_spd[num])
		{
			difx = app.gchr_spd[num];
		}
		if (dify > app.gchr_spd[num])
		{
			dify = app.gchr_spd[num];
		}
		if (x < 0)
		{
			difx *= -1;
		}
		if (y < 0)
		{
			dify *= -1;
		}
		app.gchr_x[num] += difx;
		app.gchr_y[num] += dify;

		// プレイヤー座標をセット
		gctrl_play_pos_set(app,num);

		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
		{
			ret = 255;
		}

		

		if (ret == 2)
		{
			// On arrival, the player's player_walk_end_flg gains bit 4; gchr_move sets bit 2 when
			// a step starts.
			if (num == app.plyIdx)
			{
				app.player_walk_end_flg |= 4;
			}
		}
		return ret;
	}
}
