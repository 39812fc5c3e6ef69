/*
 * Scrolls a grid of buttons for each drag_id by touch drag, key press, inertia and snap-back, and
 * adds flick direction detection, key buffer clearing, double-tap detection and cursor table
 * setup. Each frame dram_button_ctrl turns drag_ctrl's result into a scroll index (drag_btn_idx)
 * plus a pixel remainder, and stores the remainder in drag_btn_add_posx/posy and the pending index
 * step in drag_btn_add_idx. dram_button_draw_ctrl reads those stored values to shift drawing, so
 * it only reflects what dram_button_ctrl already ran. Scrolling passes through three phases kept
 * in per-drag_id arrays: inertia (spd/add), snap correction (hosei), then idle input.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Returns pos when an accepted KEY_DIR_4 press is handled in the idle phase, else -1.
	/// list_start is always overwritten with drag_btn_idx, and list_idx is written only when no
	/// pixel remainder is left.
	/// </summary>
	private int dram_button_ctrl(int drag_id,	/* IN:ドラッグID */
								ref int  list_start, /* IN：ロール画面開始位置 */
								ref int  list_idx,	/* OUT:押している場合のIDX */
								bool flick_on,	/* IN:リクエストがフリックなら強そうとして処理する */
								long key)	/* IN:ボタンキー */
	{
		int drag_stat = 0;
		int ctrlSts = 0;
		int mvx, mvy, pos;
		int reset = 0;
		int add_idx = 0;
		int key_move = 0;
		int offset_start_x;
		int offset_start_y;
		int offset_addx = 0, offset_addy = 0;
		int return_sts = -1;
		int roll_num;

		//ドラッグ中に画面外に入った時に項目名を動かすために値をセットする
		int btn_width;	/* ボタンドラッグ時のボタンの横サイズ保持 */
		int btn_height;	/* ボタンドラッグ時のボタンの縦サイズ保持 */
		int btn_all_num;	/* ボタンドラッグ時のボタンの数保持 */
		int btn_retu;	/* ボタンドラッグ時のボタンの列数 */
		int btn_gyo;	/* ボタンドラッグ時のボタンの行数 */
		int tmpx,tmpy;

		// A drag_id that was never set up produces -1 and changes nothing.
		if(drag_set_flg[drag_id]==0)
		{
			return -1;
		}

		btn_width = drag_btn_width[drag_id];
		btn_height = drag_btn_height[drag_id];
		btn_all_num = drag_btn_list_all_num[drag_id];
		btn_retu = drag_btn_retu[drag_id];
		btn_gyo = drag_btn_gyo[drag_id];


		// Cleared before the early returns below, so a skipped frame leaves the status at 0.
		drag_btn_stat[drag_id] = 0;

		//タッチ(あれば)
		//ドラッグ状況調査
		drag_stat = drag_ctrl(drag_id,		/* IN:ドラッグID */
							out mvx,		/* OUT:ドラッグ位置 */
							out mvy,		/* OUT:ドラッグ位置 */
							out pos,		/* OUT:ドラッグ状況 */
							out offset_start_x, /* OUT: 開始位置 */
							out offset_start_y, /* OUT: 開始位置 */
							flick_on,		/* IN: フリックだったらそっち優先 */
							7,/* IN: 代用キーその1 */
							6);	/* IN: 代用キーその2 */
		// When every button fits (for example 12 buttons with btn_gyo 3 and btn_retu 4), nothing
		// scrolls and only a KEY_DIR_4 press goes on.
		if(btn_all_num <= btn_gyo * btn_retu && drag_stat!=KEY_DIR_4)
		{
			return -1;
		}
		else if(dram_roll_move_flg[drag_id]!=0 && drag_stat!=KEY_DIR_4)
		{
			return -1;	//ドラッグで外に行った時に無理やりオーバーランさせてるための対策
		}
			
		if(drag_stat == KEY_DIR_4 && drag_btn_select_idx[drag_id]!=-1)
		{
			// A press is dropped when a roll is in progress and pos is not the selected slot, or
			// otherwise when pos is more than one slot away; for example select idx 3 and pos 5
			// gives 3+1<5, so drag_stat becomes 0.
			if( (dram_roll_move_flg[drag_id]!=0 && drag_btn_select_idx[drag_id]!=pos)					/* ドラッグでオーバーランしてきたところを駒を押したらずれるのを防止 */
		    	|| (dram_roll_move_flg[drag_id]==0
			                  && (drag_btn_select_idx[drag_id]-1>pos||drag_btn_select_idx[drag_id]+1<pos)))	/* ドラッグ位置とボタンを押して移動する場所が大きいとずれるのを防止 */
			{
				drag_stat = 0;
			}
		}

		//アナログ方向キーがずれる対策
		if(drag_stat == KEY_DIR_5 )//ボタンドラッグの時にこれは無条件で止める
		{
			// KEY_DIR_5 is always ignored here.
			drag_stat=0;
		}

		drag_btn_stat[drag_id] = drag_stat;

		//指定した位置がボタンの上か
		add_idx=0;

		//指定位置によるチェック
		/* 方向キー チェック */

		if( drag_btn_spdx[drag_id] != 0 ||
			drag_btn_spdy[drag_id] != 0)
		{
			// A new touch start during inertia stops it; the offset built up so far is kept in
			// offset_addx/addy and folded into the index by the recovery step near the end (reset
			// 1).
			if(drag_start_x[drag_id]!=-1 || drag_start_y[drag_id]!=-1)
			{
				//ドラッグされた
				ctrlSts = 1;
				reset = 1;

				offset_addx = drag_btn_addx[drag_id];
				offset_addy = drag_btn_addy[drag_id];

				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;

				drag_btn_select_roll_cnt[drag_id] = 0;
			}
			else if(drag_btn_spdx[drag_id] != 0)
			{
				// Horizontal inertia adds the speed to the offset, then moves the speed 5 toward
				// zero; from -30 the offsets run -30, -55, -75, -90, -100, -105, and the run ends
				// when the speed reaches 0.
				drag_btn_addx[drag_id] += drag_btn_spdx[drag_id];


				//加減算
				if(drag_btn_spdx[drag_id] > 0)
					drag_btn_spdx[drag_id] -= 5;
				else if(drag_btn_spdx[drag_id] < 0)
					drag_btn_spdx[drag_id] += 5;

				mvx = drag_btn_addx[drag_id];

				// At the end, whole button widths of the offset go into drag_btn_idx and the
				// remainder becomes a snap distance for the hosei phase.
				if(drag_btn_spdx[drag_id] < 5 && drag_btn_spdx[drag_id] > -5)
				{
					//終了
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;

					tmpx = mvx;
					mvx = 0;

					// With btn_width 100 and tmpx -105, idx rises by 1 and hoseix is -5 (C# %
					// keeps the sign); it snaps by +10 per frame. With tmpx -160, idx rises by 2
					// and hoseix is 40, sliding back by -10 per frame. The index is clamped to
					// btn_all_num - btn_gyo.
					if(tmpx<0 && drag_btn_idx[drag_id] < btn_all_num - btn_gyo)
					{
						drag_btn_idx[drag_id] += (tmpx*-1)/btn_width;
						if(drag_btn_idx[drag_id] > btn_all_num - btn_gyo)
						{
							drag_btn_idx[drag_id] = btn_all_num - btn_gyo;
						}
						else
						{
							//横の補正を出す為にドラッグされたかを怪しまなければならない
							if(((tmpx*-1)%btn_width)>btn_width/2)
							{
								//端数が超えてる場合はs位置まで戻すひつようがあるので
								//補正のためにソンナンシタ引いてまた足す
								drag_btn_idx[drag_id] += 1;
								tmpx = btn_width + (tmpx%btn_width);
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = tmpx%btn_width;
							mvx = drag_btn_hoseix[drag_id];
							ctrlSts = 1;
						}
					}
					else if(tmpx > 0 && drag_btn_idx[drag_id] > 0)
					{
						// For a positive offset the index first steps back one extra button and
						// the remainder is made negative; for example tmpx 30 gives idx -1 and
						// tmpx -70, and since 70 > 50 the step is undone and hoseix becomes 30.
						drag_btn_idx[drag_id] += (tmpx*-1)/btn_width - 1;
						tmpx = (tmpx%btn_width)-btn_width;
						if(drag_btn_idx[drag_id] < 0)
						{
							drag_btn_idx[drag_id] = 0;
						}
						else
						{
							//横の補正を出す為にドラッグされたかを怪しまなければならない
							if(((tmpx*-1)%btn_width)>btn_width/2)
							{
								//端数が超えてる場合はs位置まで戻すひつようがあるので
								//補正のためにソンナンシタ引いてまた足す
								drag_btn_idx[drag_id] += 1;
								tmpx = btn_width + (tmpx%btn_width);
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = tmpx%btn_width;
							mvx = drag_btn_hoseix[drag_id];
							ctrlSts = 1;
						}
					}
				}
				else
				{
				 	//継続
				 	ctrlSts = 1;
				}
			}
			else
			{
				// Vertical speed is held scaled by 65535; each frame adds speed/65535 pixels and
				// keeps 85 percent of the speed, so 20 gives steps of 20, 17, 14 and so on.
				drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
				drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85 / 100;

				mvy = drag_btn_addy[drag_id];



				// The last per-frame step size, at least 1, becomes the vertical snap increment.
				if(drag_btn_spdy[drag_id] /65535< 5 && drag_btn_spdy[drag_id] / 65535 > -5)
				{
					int step;
					//終了
					step = drag_btn_spdy[drag_id] / 65535;
					if(step < 0)
						step *= -1;
					else if(step == 0)
						step =	1;
						
					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;

					tmpy = mvy;
					mvy = 0;

					// Vertical positions wrap around drag_btn_list_all_num instead of clamping.
					// With btn_height 100, btn_retu 3 and tmpy -130, idx rises by 3 plus 3 for the
					// remainder, and hoseiy is 70, snapping down by step.
					if(tmpy<0)
					{
						drag_btn_idx[drag_id] += (tmpy*-1)/btn_height*btn_retu;
						//補正を入れるためのテンサン

						if((tmpy*-1)%btn_height!=0)
						{
							drag_btn_idx[drag_id] += btn_retu;
						}

						tmpy = btn_height + (tmpy%btn_height);
						drag_btn_hosei_addy[drag_id] = -step;
							if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id])
							{
								drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
							}
							drag_btn_hoseiy[drag_id] = tmpy%btn_height;
							mvy = drag_btn_hoseiy[drag_id];
							ctrlSts = 1;
					}
					else if(tmpy > 0)
					{
						// With tmpy 130, idx falls by 6 and tmpy becomes -70; a negative index is
						// wrapped by adding the list count.
						if(drag_btn_idx[drag_id] > 0 ||
							drag_btn_add_idx[drag_id] < 0)	//この条件は古いドラッグ情報が残っていた場合なので
						{
							if(tmpy%btn_height==0)
							{
								drag_btn_idx[drag_id] += (tmpy*-1)/btn_height*btn_retu;
							}
							else
							{
								drag_btn_idx[drag_id] += (tmpy*-1)/btn_height*btn_retu - btn_retu;
							}
							tmpy = (tmpy%btn_height)-btn_height;
							if(drag_btn_idx[drag_id] < 0)
							{
								drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
							}
							drag_btn_hosei_addy[drag_id] = step;
							drag_btn_hoseiy[drag_id] = tmpy%btn_height;
							mvy = drag_btn_hoseiy[drag_id];
							ctrlSts = 1;
						}
					}
				}
				else
				{
					//継続
					ctrlSts = 1;
				}

			}
		}
		else if(drag_btn_hoseix[drag_id] != 0 ||
				drag_btn_hoseiy[drag_id] != 0)
		{
			// A touch start during snap stops it the same way, keeping the snap distance for the
			// recovery step (reset 2).
			if(drag_start_x[drag_id]!=-1 || drag_start_y[drag_id]!=-1)
			{
				//ドラッグされた
				ctrlSts = 1;
				reset = 2;

				offset_addx = drag_btn_hoseix[drag_id];
				offset_addy = drag_btn_hoseiy[drag_id];

				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;

				drag_btn_select_roll_cnt[drag_id] = 0;
			}
			else
			{
				if( drag_btn_hoseix[drag_id] != 0 )
				{
					// Horizontal snap moves 10 per frame and ends once the distance is under 10 or
					// reaches a full button width.
					drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];

					tmpx = drag_btn_hoseix[drag_id];
					if(tmpx < 0)
						tmpx *= -1;

					if(tmpx < 10 || tmpx >= btn_width)
					{
						drag_btn_hoseix[drag_id] = 0;
						drag_btn_hosei_addx[drag_id] = 0;
					}
					mvx = drag_btn_hoseix[drag_id];
					ctrlSts = 1;
				}
				if( drag_btn_hoseiy[drag_id] != 0 )
				{
					// Vertical snap ends once the distance is smaller than its own step or reaches
					// btn_height.
					drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];

					tmpx = drag_btn_hoseiy[drag_id];
					if(tmpx < 0)
						tmpx *= -1;

					tmpy = drag_btn_hosei_addy[drag_id];
					if(tmpy < 0)
						tmpy *= -1;

					if(tmpx < tmpy || tmpx >= btn_height)
					{
						drag_btn_hoseiy[drag_id] = 0;
						drag_btn_hosei_addy[drag_id] = 0;
					}
					mvy = drag_btn_hoseiy[drag_id];
					ctrlSts = 1;
				}
			}
		}
		else
		{

			// select_roll_cnt is set when a press on a neighbouring slot started a one-step
			// scroll; once that has settled, the press is replayed as KEY_DIR_4 on the selected
			// slot, which then falls through to return_sts.
			if(drag_btn_select_roll_cnt[drag_id] > 0)
			{
				drag_btn_select_roll_cnt[drag_id]=0;
				pos=drag_btn_select_idx[drag_id];
				drag_btn_stat[drag_id] = KEY_DIR_4;
				drag_stat = KEY_DIR_4;
			}

			//条件は
			//ドラッグ中が0か
			//ドラック中にドラッグ移動でオーバーランしてきたのを戻すとき
			//若干ボタンを押した時に随時赤い中に入る感じになるので
			//処理を強制的に止める
			//位置にまだあるかの認知が少し必要だった
			if(drag_stat==0 || (drag_stat == KEY_DIR_4 && drag_btn_select_idx[drag_id]!=-1 
				&&(drag_btn_select_idx[drag_id]-1>=pos||drag_btn_select_idx[drag_id]+1<=pos)))
			{
				//実際に方向キーを押したときの継続ドラッグを行う箇所
				if((key & 9) != 0 && mvx == 0 && mvy == 0)
				{
					// Key bit 1 scrolls by +10 and the other bit in the mask by -10, only while no
					// offset is pending; key_move makes the step below advance a full row.
					if((key & 1) != 0)
					{
						mvy = 10;
					}
					else
					{
						mvy = -10;
					}
					key_move=1;
				}
				else if(drag_stat == KEY_DIR_4 && drag_btn_select_idx[drag_id]!=-1 )	//ボタンで押した時は移動結果を出すためのテンサン
				{
					// A press on the slot before or after the selected one starts a 10 pixel
					// scroll toward it and marks the press for replay in a later frame.
					if(drag_btn_select_idx[drag_id]-1>=pos)
					{
						mvy = 10;
					}
					else if(drag_btn_select_idx[drag_id]+1<=pos)
					{
						mvy = -10;
					}
					key_move=1;
					drag_stat = 0;
					drag_btn_stat[drag_id] = drag_stat;
					drag_btn_select_roll_cnt[drag_id] = 1;
				}

				if(mvx != 0 || mvy != 0)
				{
					tmpx = mvx;	/* ドラッグ位置保存（矢印が中心位置を求める為） */
					tmpy = mvy;

					mvx = 0;
					mvy = 0;

					// drag_btn_mode 0 scrolls horizontally and clamps; any other mode scrolls
					// vertically by whole rows of btn_retu and wraps.
					if(drag_btn_mode[drag_id]==0)
					{
						if(tmpx<0 && drag_btn_idx[drag_id] < btn_all_num - btn_gyo)
						{
							drag_btn_idx[drag_id] += (tmpx*-1)/btn_width;
							if(drag_btn_idx[drag_id]>btn_all_num - btn_gyo)
							{
								drag_btn_idx[drag_id] = btn_all_num - btn_gyo;
							}
							else
							{
								//横の補正を出す為にドラッグされたかを怪しまなければならない
								if(((tmpx*-1)%btn_width)>btn_width/2)
								{
									//端数が超えてる場合はs位置まで戻すひつようがあるので
									//補正のためにソンナンシタ引いてまた足す
									drag_btn_idx[drag_id] += 1;
									tmpx = btn_width + (tmpx%btn_width);
									drag_btn_hosei_addx[drag_id] = -10;
								}
								else
								{
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = tmpx%btn_width;
								mvx = drag_btn_hoseix[drag_id];
								ctrlSts = 1;
							}
						}
						else if(tmpx > 0 && drag_btn_idx[drag_id] > 0)
						{
							drag_btn_idx[drag_id] += (tmpx*-1)/btn_width - 1;
							tmpx = (tmpx%btn_width)-btn_width;

							if(drag_btn_idx[drag_id] < 0)
							{
								drag_btn_idx[drag_id] = 0;
							}
							else
							{
								//横の補正を出す為にドラッグされたかを怪しまなければならない
								if(((tmpx*-1)%btn_width)>btn_width/2)
								{
									//端数が超えてる場合はs位置まで戻すひつようがあるので
									//補正のためにソンナンシタ引いてまた足す
									drag_btn_idx[drag_id] += 1;
									tmpx = btn_width + (tmpx%btn_width);
									drag_btn_hosei_addx[drag_id] = -10;
								}
								else
								{
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = tmpx%btn_width;
								mvx = drag_btn_hoseix[drag_id];
								ctrlSts = 1;
							}
						}
					}
					else
					{
						if(tmpy<0)
						{
							// A key step of tmpy -10 with btn_height 100 moves idx by one row,
							// leaves hoseiy at 90, and animates 90, 80, ... down to 0.
							drag_btn_idx[drag_id] += (tmpy*-1)/btn_height*btn_retu;
							//補正を入れるためのテンサン
							if((tmpy*-1)%btn_height>btn_height/2 || key_move!=0)
							{
								if(tmpy%btn_height!=0)
								{
									drag_btn_idx[drag_id] += btn_retu;
								}
								if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id])
								{
									drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
								}
								tmpy = btn_height + (tmpy%btn_height);
								drag_btn_hosei_addy[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addy[drag_id] = 10;
							}
							drag_btn_hoseiy[drag_id] = tmpy%btn_height;
							mvy = drag_btn_hoseiy[drag_id];
							ctrlSts = 1;
						}
						else if(tmpy > 0)
						{
							if(tmpy%btn_height==0)
							{
								drag_btn_idx[drag_id] += (tmpy*-1)/btn_height*btn_retu;
							}
							else
							{
								drag_btn_idx[drag_id] += (tmpy*-1)/btn_height*btn_retu - btn_retu;
							}
							tmpy = (tmpy%btn_height)-btn_height;
							if(drag_btn_idx[drag_id] < 0)
							{
								drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
							}
							// Rolling back to the next row happens only for a drag remainder over
							// half a button; a key step of +10 leaves hoseiy at -90 and slides up
							// by 10.
							if((tmpy*-1)%btn_height>btn_height/2 && key_move==0)
							{
								drag_btn_idx[drag_id] += btn_retu;
								tmpy = btn_height + (tmpy%btn_height);
								drag_btn_hosei_addy[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addy[drag_id] = 10;
							}
							drag_btn_hoseiy[drag_id] = tmpy%btn_height;
							mvy = drag_btn_hoseiy[drag_id];
							ctrlSts = 1;
						}
					}
				}
			}
			else if(2 <= drag_stat && drag_stat <= KEY_DIR_3)
			{
				// Statuses 2 to KEY_DIR_3 and status 1 keep drag_ctrl's raw offset and only reach
				// the end-of-range step; ctrlSts 2 also moves the drag start there.
				ctrlSts = 3;
			}
			else if(drag_stat == 1)
			{
				ctrlSts = 2;
			}
			else if(drag_stat == KEY_DIR_4)
			{
				return_sts = pos;
			}
		}

		//復帰情報
		if(reset != 0)
		{
			// Whole buttons of the saved offset go into the index, and the negated remainder
			// restarts drag_ctrl from where the list is shown, so the new drag does not jump.
			tmpx = offset_addx;	/* ドラッグ位置保存（矢印が中心位置を求める為） */
			tmpy = offset_addy;

			ctrlSts = 1;

			//ドラッグ量を求める
			if(drag_btn_mode[drag_id]==0)
			{
				drag_btn_idx[drag_id] += (tmpx*-1)/btn_width;
				mvx = tmpx % btn_width;

				//ドラッグ情報を設定
				drag_ctrl_start_pos_set(drag_id,-mvx,0);
			}
			else
			{
				drag_btn_idx[drag_id] += (tmpy*-1)/btn_height*btn_retu;
				mvy = tmpy % btn_height;
				drag_ctrl_start_pos_set(drag_id,0,-mvy);
			}

			if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id])
			{
				drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
			}
			else if(drag_btn_idx[drag_id] < 0 )
			{
				drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
			}

			drag_btn_stat[drag_id] = drag_mode[drag_id];

		}

		// tmpx/tmpy keep the offset before splitting; when a clamp hits during a live drag,
		// drag_start is moved by it so further movement counts from the edge.
		if(ctrlSts != 0)
		{
			tmpx = mvx;
			tmpy = mvy;

			/* 端挙動 */
			//下にスクロールしていく場合
			if(drag_btn_mode[drag_id] == 0)
			{
					// add_idx is the button step that is shown but not yet committed; it is stored
					// for the draw step. The horizontal range is 0 to btn_all_num - btn_gyo.
					if(mvx < 0)
					{
						add_idx = (mvx*-1)/btn_width;
						mvx = (mvx%btn_width);
						if(drag_btn_idx[drag_id]+add_idx >= btn_all_num - btn_gyo)
						{
							mvx = 0;
							drag_btn_idx[drag_id]=btn_all_num - btn_gyo;
							add_idx=0;
							if(ctrlSts == 2)
							{
								drag_start_x[drag_id]=tmpx+drag_start_x[drag_id];
								drag_start_y[drag_id]=tmpy+drag_start_y[drag_id];
							}
						}
					}
					else if(mvx > 0)
					{
						add_idx = (mvx*-1)/btn_width - 1;
						mvx = (mvx%btn_width) - btn_width;
						
						if( drag_btn_idx[drag_id] + add_idx < 0)
						{
							mvx = 0;
							drag_btn_idx[drag_id]=0;
							add_idx=0;
							if(ctrlSts == 2)
							{
								drag_start_x[drag_id]=tmpx+drag_start_x[drag_id];
								drag_start_y[drag_id]=tmpy+drag_start_y[drag_id];
							}
						}
					}

				//慣性を残す場合
				if(drag_stat >= 10 && drag_stat <= KEY_DIR_SC_DN)
				{
					// Statuses 10 to KEY_DIR_SC_DN start horizontal inertia at -30 (-60 for 11),
					// and statuses 2 to 5 start it at KEY_DIR_16 (doubled for 3), beginning from
					// the current offset.
					drag_btn_spdx[drag_id]=-30;
					if(drag_stat ==	11)
					{
						drag_btn_spdx[drag_id]*=2;
					}
					drag_btn_addx[drag_id] = tmpx;
				}
				else if(drag_stat >= 2 && drag_stat <= 5)
				{
					drag_btn_spdx[drag_id]=KEY_DIR_16;
					if(drag_stat ==	3)
					{
						drag_btn_spdx[drag_id]*=2;
					}
					drag_btn_addx[drag_id] = tmpx;
				}
			}
			else
			{
				//下にスクロールしていく場合
					if(mvy < 0)
					{
						add_idx = (mvy*-1)/btn_height*btn_retu;
						mvy = mvy % btn_height;

						// Rounds up to a full row: 10 buttons with btn_retu 3 gives 12.
						roll_num = (btn_all_num + (btn_retu-1))/ btn_retu * btn_retu;	//v_setに仕様するボタン数を実際に行で使う数に合わせる
							
						// Only during inertia, scrolling down stops at roll_num - (btn_gyo -
						// btn_gyo/2)*btn_retu; with 12, btn_gyo 5 and btn_retu 3 that is 3. It
						// applies only if the index was more than a row short.
						if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id]!=0)
						{
							//遊んでる所を超えてる場合はのこり処理を踏ませない為にやる
							//指定位置以上に行かない為のテンサン
							if( drag_btn_idx[drag_id] + add_idx  >= roll_num - (btn_gyo - (btn_gyo / 2))*btn_retu &&
								drag_btn_idx[drag_id] < roll_num - (btn_gyo - (btn_gyo / 2))*btn_retu - btn_retu )
							{
								mvy = 0;
								drag_btn_idx[drag_id]= roll_num - (btn_gyo - (btn_gyo / 2))*btn_retu;
								add_idx=0;
								drag_btn_addy[drag_id]=0;
								drag_btn_spdy[drag_id]=0;
								if(ctrlSts == 2)
								{
									drag_start_x[drag_id]=tmpx+drag_start_x[drag_id];
									drag_start_y[drag_id]=tmpy+drag_start_y[drag_id];
								}
							}
						}
					}
					else if(mvy > 0)
					{
						//この計算式でロールリストの終端を移動させる時は数字だけの計算で良くなった
						add_idx = (mvy*-1)/btn_height*btn_retu - btn_retu;
						mvy = (mvy%btn_height) - btn_height;

						if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id]!=0)
						{
							// Upward inertia stops below -(btn_gyo/2*btn_retu), and the index is
							// stored wrapped; with btn_gyo 5, btn_retu 3 and 12 items it is 6.
							if( drag_btn_idx[drag_id] + add_idx < btn_gyo / 2 * btn_retu * -1)
							{
								mvy = 0;
								drag_btn_idx[drag_id]= btn_gyo / 2 * btn_retu * -1 + drag_btn_list_all_num[drag_id];
								add_idx=0;
								drag_btn_addy[drag_id]=0;
								drag_btn_spdy[drag_id]=0;
								if(ctrlSts == 2)
								{
									drag_start_x[drag_id]=tmpx+drag_start_x[drag_id];
									drag_start_y[drag_id]=tmpy+drag_start_y[drag_id];
								}
							}
						}
					}

				// Statuses 6 to 9 start negative vertical inertia and 14 to KEY_DIR_3 positive
				// inertia, 10 more per status step, scaled by 65535.
				if(drag_stat >= 6 && drag_stat <= 9)
				{
					drag_btn_spdy[drag_id]=-(KEY_DIR_6 + (drag_stat - 6)*10)*65535;
					drag_btn_addy[drag_id] = tmpy;
				}
				else if(drag_stat >= 14 && drag_stat <= KEY_DIR_3)
				{
					drag_btn_spdy[drag_id]=(KEY_DIR_6 + (drag_stat - 14)*10)*65535;
					drag_btn_addy[drag_id] = tmpy;
				}
			}
		}
		// When settled, list_idx wraps once; list_start 10, select idx 3 and 12 buttons give 1.
		list_start = drag_btn_idx[drag_id];
		/* ボタン処理 */
		if(mvx==0 && mvy==0)
		{
			//ドラッグした産物の移動結果を入れる物
			list_idx = list_start + drag_btn_select_idx[drag_id];
			if(list_idx >= btn_all_num)
			{
				list_idx = list_idx - btn_all_num;
			}
		}

		// These become the draw offsets for dram_button_draw_ctrl in this frame.
		drag_btn_add_idx[drag_id] = add_idx;

		drag_btn_add_posx[drag_id] = mvx;
		drag_btn_add_posy[drag_id] = mvy;

		return return_sts;
	}
	
	/// <summary>
	/// Returns 1 and shifts x or y along the mode's axis by the stored remainder while dragging
	/// (status 1), in inertia or in snap. list_start then includes the pending add_idx step;
	/// otherwise it is the committed index and the result is 0.
	/// </summary>
	private int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
	{
	int mvx, mvy;
	int flg=0;

	if(drag_set_flg[drag_id]==0)
	{
		return 0;
	}

	mvx=mvy=0;

	/* ドラッグ処理 */
	if(drag_btn_stat[drag_id]== 1 || drag_btn_spdx[drag_id]!=0 || drag_btn_spdy[drag_id]!=0 ||
		drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 )
	{
		if(drag_btn_mode[drag_id]==0)
		{
			mvx = drag_btn_add_posx[drag_id];
		}
		else
		{
			mvy = drag_btn_add_posy[drag_id];
		}
		flg=1;
	}

	if(flg!=0 || drag_btn_stat[drag_id]==1 )
	{
		x += mvx;
		y += mvy;
		list_start = drag_btn_idx[drag_id]+drag_btn_add_idx[drag_id];
		return 1;
	}

	list_start = drag_btn_idx[drag_id];
	return 0;
}

	//フリックチェックとキーワークの設定処理
	//KEY_DIR_ANAの下位ビット(32個*64bit)を使用してる（0～31まで）必ずページは0の物とする
	public int flick_chk(
		int	key_idx,	//IN:キーを扱う箇所（0から）
		int	x,		//IN:フリック処理を行う位置
		int	y,
		int wh,		//IN:フリックを行う幅
		int ht,
		int st_x,		//IN:フリック開始位置(0で左端と思ってくれ。画面解像度の値である。)
		int	st_y,
		int st_wh,	//IN:フリック開始幅
		int st_ht)	//どちらの値も0で計算してます(調整は中身で行う)
	{
		// Index into the flick arrays, counted from KEY_DIR_ANA_ALL.
		int key_type = key_idx - KEY_DIR_ANA_ALL;
		int dir = -1;
		int pos_x,pos_y;

		// Set to 1 only in the frame a tracked touch is released.
		flick_end_flg=0;

		//押した場合は処理を一旦リセットしアウト
		if((gameLibWork.joy & DEF_KEY_MOVE) != 0)
		{
			// Any DEF_KEY_MOVE bit held cancels tracking and reports no flick.
			flick_start_x[key_type] = -1;
			flick_start_y[key_type] = -1;
			flick_time[key_type] = 0;
			return -1;
		}
		if(touch_pos_x[0]!= -1)
		{
			pos_x = touch_pos_x[0];
			pos_y = touch_pos_y[0];

			// Tracking begins only inside the start rectangle, measured after removing
			// screen_ofx/ofy, with strict edges.
			if(			pos_x - screen_ofx > st_x && pos_x - screen_ofx < st_x+st_wh
					&&	pos_y - screen_ofy > st_y && pos_y - screen_ofy < st_y+st_ht	)
			{
				// The start point is taken on the first frame inside; while inside, the timer
				// holds at 1, and outside it counts up to 10, which makes the release ignored.
				if(flick_time[key_type]==0)
				{
					flick_start_x[key_type] = pos_x;
					flick_start_y[key_type] = pos_y;
				}
				//時間を繋ぐために保障してでも動かしてる
				flick_time[key_type] = 1;
			}
			else if(flick_time[key_type] < 10)
			{
				flick_time[key_type]++;
			}
		}
		else
		{
			// On release, a move over 20 pixels on either axis gives a direction by the larger
			// axis: 0 or 2 for x (0 when x grew) and 3 or 1 for y (3 when y grew). Start (100,100)
			// and end (160,110) give 0.
			int distance_x, distance_y;

			//フリック終了時
			if( flick_start_x[key_type] >= 0 && flick_time[key_type] < 10 && last_touch_pos_x[0] != -1)
			{
				//フリックの終端をベクトルで見る（座標系の問題なので見る位置は±に分けてる）
				distance_x = flick_start_x[key_type] - last_touch_pos_x[0];
				if(distance_x < 0)
					distance_x *= -1;
				distance_y = flick_start_y[key_type] - last_touch_pos_y[0];
				if(distance_y < 0)
					distance_y *= -1;

				//距離が指定値液よりなら
				if( distance_x > 20 || distance_y > 20)
				{
					//漏れなくキャッチするために二重の判定処理
					if(distance_x >= distance_y)
					{
						dir = 2;
						if( flick_start_x[key_type] - last_touch_pos_x[0] < 0 )
						{
							dir = 0;
						}
					}
					else
					{
						dir = 1;
						if( flick_start_y[key_type] - last_touch_pos_y[0] < 0)
						{
							dir = 3;
						}
					}
				}

				flick_end_flg=1;

			}
			//フリック終了したので
			flick_start_x[key_type] = -1;
			flick_start_y[key_type] = -1;
			flick_time[key_type] = 0;

		}

		return dir;
	}
	/// <summary>
	/// Resets analog and key buffers and touch state; the on buffers become 0 and the off buffers
	/// -1. Every work slot gets -1 button keys and move data, so check_dim_csr_idx reads -1 until a
	/// slot is filled again.
	/// </summary>
	private void key_buf_clear()
	{
		//クリアTBL
		shared_data.analog_key_dir_flg = 0;
		shared_data.analog_key_dir_flg_old = 0;	//共通化汁とくに問題はねぇだろう
		shared_data.analog_key_dir_idx_old = 0;

		sys_key_old_cnt = 0;
		sys_key_old_cnt_w = 0;


		//基本はタッチ情報もクリアしてしまう
		touch_ctrl_init();


		sys_on_key_buff[0]=0;sys_off_key_buff[0]=-1;
		sys_on_key_buff[1]=0;sys_off_key_buff[1]=-1;

		last_sys_key_buff[0]=0;
		last_sys_key_buff[1]=0;

		up_sys_key_buff[0]=0;
		up_sys_key_buff[1]=0;

		sys_key_buff_idx=0;

		for(int i=0; i<KEY_ALL_WORK_IDX; i++ )
		{
			//全読み取りでクリアされる物
			for(int j=0; j<8; j++)
			{
				sys_button_key[i,j]	= -1;
			}
			//可能なキーをアナログスティックで使う場合の変数
			sys_key_ana[i,0]=0;
			sys_key_ana[i,1]=0;

			for(int j=0; j<3; j++)
			{
				for(int k=0; k<2; k++)
				{
					sys_button_set_move[i,j,k]= -1;
				}
			}
			sys_key_proc[i]=0;
			sys_key_draw_proc[i]=0;
			//-1にしないとダメだった
			sys_button_set_idx[i]		= -1;
			sys_button_key[i,KEY_DIR_SC_UP]	= -1;
		}

		for(int i=0; i<3; i++ )
		{
			old_mv_x[i]	= -1;
			old_mv_y[i]	= -1;
			old_mv_x2[i]	= -1;
			old_mv_y2[i]	= -1;
		}
	}

	//ダブルタップ
	/* ダブルタップ処理用 */
	private void double_touch_init(bool mode)
	{
		// mode turns detection on or off; only the first three finger ids are tracked.
		double_touch_chk_flg = mode;
		for(int i=0;i<3;i++)
		{
			double_touch_chk_time[i] = 0;
			double_touch_stat[i] = 0;
		}
	}

	//ダブルタップチェック
	private bool double_touch_chk(int tid)
	{
		// A tid of 0 to 2 checks that finger; any other value checks all three. The result is
		// always false while disabled.
		bool ret = false;
		if(double_touch_chk_flg)
		{
			if(0<=tid && tid < 3)
			{
				if(double_touch_stat[tid]==2)
				{
					ret = true;
				}
			}
			else
			{
				for(int i=0;i<3;i++)
				{
					if(double_touch_stat[i]==2)
					{
						ret = true;
						break;
					}
				}
			}
		}
		return ret;
	}

	//ダブルタップ判定処理
	//UPDATEの下あたりでやると良い
	private void double_touch_ctrl()
	{
		// State 2 lasts one frame, because the next call clears it, so this must run once per
		// frame before double_touch_chk.
		if(double_touch_chk_flg)
		{
			//初期化(必ず入れとかないとダメだ。)
			for(int i=0;i<3;i++)
			{
				if(double_touch_stat[i]==2)
				{
					double_touch_stat[i]=0;
				}
			}

			int id;
			//ダブルタップ
			int touches = Input.touchCount;
			for (int i=0; i < touches;i++)
			{
				Touch touch = Input.GetTouch(i);
				id=touch.fingerId;
				if(id<3)
				{
					if(double_touch_stat[id]==1)
					{
						// A second touch began within 0.3 seconds of real time marks a double tap;
						// a later one starts a new first tap.
						if(Time.realtimeSinceStartup - double_touch_chk_time[id] < 0.3f)
						{
							if( touch.phase == TouchPhase.Began)
							{
								double_touch_stat[id] = 2;
								double_touch_chk_time[id] = 0;
							}

						}
						else
						{
							if( touch.phase == TouchPhase.Began)
							{
								double_touch_stat[id] = 1;
								double_touch_chk_time[id] = Time.realtimeSinceStartup;
							}
						}
					}
					else
					{
						if( touch.phase == TouchPhase.Began)
						{
							double_touch_stat[id] = 1;
							double_touch_chk_time[id] = Time.realtimeSinceStartup;
						}
					}
				}
			}
		}
	}

	private void dim_key_work_init()
	{
		// Builds the 10 by 10 cursor table that check_dim_csr_idx reads; new cells hold 0, so an
		// unfilled cell maps to work slot 0.
		for(int i=0;i<10;i++)
		{
			check_key_dim_tbl[i]=new int[10];
		}
	}
	private void dim_key_work_free()
	{
		for(int i=0;i<10;i++)
		{
			check_key_dim_tbl[i]=null;
		}
	}

	private void dim_key_reset()
	{
		sys_key_flg = sys_key_wait = 0;
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
	}

	private void check_dim_key_init()
	{
		check_key_dim_sx = check_key_dim_sy = 0;
		check_key_dim_min_x = 9999;
		check_key_dim_min_y = 9999;
		check_key_dim_min_idx = -1;
		sys_menu_csr_select = 0;
		sys_menu_csr_add_x = 0;
		sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
		check_dim_key_csr_init();
		dim_key_flg = 0;

		icade_btn_num = icade_btn_num_trg = -1;
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;

		menu_ok_wait = 0;

	}

	private void check_dim_key_csr_init()
	{
		check_dim_key_csr_x = check_dim_key_csr_y = 0;
		check_dim_key_csr_num = -1;
		check_dim_key_csr_num_chg_wait = 0;
	}

	private void check_dem_key_csr_pos_set(int num, int wait)
	{
		check_dim_key_csr_num = num;
		check_dim_key_csr_num_chg_wait = wait;
	}

	/// <summary>
	/// Two lookups: the table cell at the cursor gives a work slot, and that slot's KEY_DIR_SC_UP
	/// entry gives the item index.
	/// </summary>
	private int check_dim_csr_idx()
	{
		//選択中の項目の数値を取る
		int idx = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
		//数値から選択項目のIDXを取る
		idx = (int)sys_button_key[idx,KEY_DIR_SC_UP];
		return idx;
	}
}
