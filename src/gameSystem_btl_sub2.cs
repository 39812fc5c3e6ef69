/*
 * Runs the battle frame by frame and draws its screens. btl_main dispatches on app.btl_pha. Player
 * input (btl_com_input, btl_tag_input, btl_auto_act) or the enemy turn (btl_emy_act) prepares an
 * action. btl_skl_exec or the normal-attack path then queues damage numbers and moves to phase 4,
 * where btl_act_main waits for moves and damage display to finish. btl_turn_end then settles HP,
 * checks for victory or defeat and hands control to the next head of btl_act_que_tbl. Alpha and
 * colour requests share slot tables of KEY_DIR_16 entries, where -1 in column 0 marks a free slot,
 * and btl_chr_alpha_req_chk and btl_chr_color_req_chk must run every frame to advance them.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Reset to 0 by btl_skl_exec and by btl_act_main when an action starts, then raised once per
	/// waiting frame in btl_act_main. At 300 the wait ends regardless of what is still busy.
	/// </summary>
	private int btl_wait_cnt;			// 行動の終了待ちフレーム数 (詰まり防止)
	/// <summary>
	/// Written by btl_emy_act when emy_think_chk picks an event, and read again by btl_main in
	/// phase KEY_DIR_16 once btlaniTime runs out, so both must stay unchanged in between. btl_ev_no
	/// is 1 + rc[0] * 6, so rc[0] 2 gives 13.
	/// </summary>
	private int btl_ev_chr, btl_ev_no;	// 実行中の敵イベント
	/// <summary>
	/// Holds the last pose requested for each party slot. btl_chr_ptn_chg_chk only calls
	/// btl_animation_req when the computed pose differs, so the same animation is not restarted
	/// every frame.
	/// </summary>
	private int[] btl_chr_ptn_kp = new int[12];	// 味方の待機ポーズ (0 通常, 7 瀕死)

//--------------------------------------------------------------
/*	移動・透明度・色リクエスト
--------------------------------------------------------------*/
	/// <summary>
	/// 空きスロットに移動を入れる。fov はカメラ (idx KEY_DIR_8) の画角、time はフレーム数、
	/// wait は開始までの待ち。
	/// </summary>
	void btl_chr_trans_req_set(GameLib app, int idx, Vector3 pos, float fov, int time, int wait){
		// Takes the first slot whose column 0 is -1 and stops. When all KEY_DIR_16 slots are busy
		// the request is dropped without notice, and a second move for the same idx gets its own
		// slot rather than replacing the first.
		for(int i = 0; i < KEY_DIR_16; i++){
			if(app.btl_chr_trans_req[i, 0] == -1){
				app.btl_chr_trans_req[i, 0] = (short)idx;
				app.btl_chr_trans_req[i, 1] = (short)time;
				app.btl_chr_trans_req[i, 2] = (short)wait;
				app.btl_chr_trans_req[i, 3] = 0;
				// The field of view is stored in hundredths as a short, truncated toward zero, so
				// 45.5 becomes 4550 and 0.123 becomes 12.
				app.btl_chr_trans_req[i, 4] = (short)(fov * 100f);
				app.btl_chr_trans_req[i, 5] = 0;
				app.btl_chr_trans_reqf[i, 0] = pos;
				app.btl_chr_trans_reqf[i, 1] = Vector3.zero;
				// btl_main phase 0 and the busy check in btl_act_main both wait while chr_move_flg
				// is set.
				app.chr_move_flg = true;
				break;
			}
		}
	}

	// alpha は 0-100
	void btl_chr_alpha_req_set(GameLib app, int idx, int alpha, int time, int wait){
		for(int i = 0; i < KEY_DIR_16; i++){
			// The first slot that is free or already owned by idx is taken, so an unfinished fade
			// for the same character is replaced only when no free slot lies before it.
			if(btl_chr_alpha_req[i, 0] == -1 || btl_chr_alpha_req[i, 0] == idx){
				btl_chr_alpha_req[i, 0] = (short)idx;
				btl_chr_alpha_req[i, 1] = (short)time;
				btl_chr_alpha_req[i, 2] = (short)wait;
				btl_chr_alpha_req[i, 3] = 0;
				btl_chr_alpha_req[i, 4] = (short)alpha;
				// The fade starts from the alpha currently shown, so a request issued mid-fade
				// continues from where the old one had reached.
				btl_chr_alpha_req_st[i] = app.btl_chr_alpha_now[idx];
				break;
			}
		}
	}

	/// <summary>
	/// Column 2 counts the start delay down first; only then does column 3 count active frames, and
	/// the alpha moves linearly from start to target. Example: start 1.0, alpha 0, time 4 gives
	/// 0.75, 0.5 and 0.25, then 0 on the fourth frame, when the slot is freed. A time of 0 or 1
	/// finishes on the first active frame, so the division is never reached with a zero time.
	/// </summary>
	void btl_chr_alpha_req_chk(GameLib app){
		for(int i = 0; i < KEY_DIR_16; i++){
			int idx = btl_chr_alpha_req[i, 0];
			if(idx == -1){
				continue;
			}
			if(btl_chr_alpha_req[i, 2] > 0){
				btl_chr_alpha_req[i, 2]--;
				continue;
			}
			btl_chr_alpha_req[i, 3]++;
			float to = btl_chr_alpha_req[i, 4] / 100f;
			if(btl_chr_alpha_req[i, 3] >= btl_chr_alpha_req[i, 1]){
				app.btl_chr_alpha_now[idx] = to;
				app.btl_chr_alpha[idx] = btl_chr_alpha_req[i, 4];
				btl_chr_alpha_req[i, 0] = -1;
			}else{
				// The float difference makes the whole expression float arithmetic, so the short
				// step and time columns do not truncate the fraction.
				app.btl_chr_alpha_now[idx] = btl_chr_alpha_req_st[i] + (to - btl_chr_alpha_req_st[i]) * btl_chr_alpha_req[i, 3] / btl_chr_alpha_req[i, 1];
			}
			// Colour and alpha are applied together, so the stored colour is passed back unchanged
			// while only the alpha moves.
			g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], app.btl_chr_alpha_now[idx], 0);
		}
	}

	// r, g, b は 0-255
	void btl_chr_color_req_set(GameLib app, int idx, int r, int g, int b, int time, int wait){
		for(int i = 0; i < KEY_DIR_16; i++){
			// Same slot rule as the alpha requests: the first slot that is free or already holds
			// idx is used.
			if(btl_chr_color_req[i, 0] == -1 || btl_chr_color_req[i, 0] == idx){
				btl_chr_color_req[i, 0] = (short)idx;
				btl_chr_color_req[i, 1] = (short)time;
				btl_chr_color_req[i, 2] = (short)wait;
				btl_chr_color_req[i, 3] = 0;
				btl_chr_color_req[i, 4] = (short)r;
				btl_chr_color_req[i, 5] = (short)g;
				btl_chr_color_req[i, 6] = (short)b;
				// The start colour is read in the 0.0-1.0 range, while targets stay 0-255 integers
				// until the check scales them.
				btl_chr_color_req_st[i] = new Vector3(app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2]);
				break;
			}
		}
	}

	void btl_chr_color_req_chk(GameLib app){
		for(int i = 0; i < KEY_DIR_16; i++){
			int idx = btl_chr_color_req[i, 0];
			if(idx == -1){
				continue;
			}
			if(btl_chr_color_req[i, 2] > 0){
				btl_chr_color_req[i, 2]--;
				continue;
			}
			btl_chr_color_req[i, 3]++;
			// Example: r 255 gives 1.0 and r 128 gives about 0.502.
			Vector3 to = new Vector3(btl_chr_color_req[i, 4] / 255f, btl_chr_color_req[i, 5] / 255f, btl_chr_color_req[i, 6] / 255f);
			Vector3 c;
			if(btl_chr_color_req[i, 3] >= btl_chr_color_req[i, 1]){
				c = to;
				btl_chr_color_req[i, 0] = -1;
			}else{
				// With time 10, step 5 gives fraction 0.5, halfway from start to target.
				c = Vector3.Lerp(btl_chr_color_req_st[i], to, (float)btl_chr_color_req[i, 3] / btl_chr_color_req[i, 1]);
			}
			app.btl_chr_col[idx, 0] = c.x;
			app.btl_chr_col[idx, 1] = c.y;
			app.btl_chr_col[idx, 2] = c.z;
			// The current alpha is passed so a colour change does not undo a fade in progress.
			g3d_col_set_chr(app, idx, c.x, c.y, c.z, app.btl_chr_alpha_now[idx], 0);
		}
	}

	/// <summary>
	/// 待機中の味方のポーズを状態に合わせる。状態異常か HP 1/5 未満で 7、それ以外 0。
	/// </summary>
	void btl_chr_ptn_chg_chk(GameLib app){
		// Poses follow the state only during command input (2) and turn end (5), not in the middle
		// of an action.
		if(app.btl_pha != 2 && app.btl_pha != 5){
			return;
		}
		for(int i = 0; i < app.btl_ply_max; i++){
			if(app.btl_chr_hp[i] <= 0){
				continue;
			}
			// Pending HP in btl_chr_hp_write is used, not the settled btl_chr_hp. The fifth uses
			// integer division: with a maximum of 99 the limit is 19, so 18 gives pose 7 and 19
			// gives 0.
			int p = ((app.btl_chr_stat[i] & 48896) != 0 || app.btl_chr_hp_write[i] < app.btl_chr_hp_max[i] / 5) ? 7 : 0;
			if(p != btl_chr_ptn_kp[i]){
				btl_chr_ptn_kp[i] = p;
				btl_animation_req(app.scr_hensu[269 + i], p, 0.2f, 0);
			}
		}
	}

//--------------------------------------------------------------
/*	表示
--------------------------------------------------------------*/
	// 画面上の位置 (btl_chr_down_x/y) をモデルから取る
	void btl_char_disp(GameLib app){
		for(int i = 0; i < app.btl_chr_max; i++){
			if(i < app.btl_ply_max){
				// Party slots take their index from scr_hensu[269 + i]; enemies use 9 plus their
				// position among enemies, so with btl_ply_max 3, slot 4 uses 10.
				btl_chr_2d_pos_set(app, i, 0 + app.scr_hensu[269 + i]);
			}else{
				btl_chr_2d_pos_set(app, i, 9 + i - app.btl_ply_max);
			}
		}
	}

	// コマンド表示、敵 HP バー、ターゲット表示
	void btl_cock_draw(GameLib app){
		int i;
		string[] com_str = { "逃げる", "防御", "おまかせ", "攻撃" };
		string[] com_str2 = { "アイテム", "スキル" };
		if(app.btl_pha == 2 || app.btl_pha == 6 || app.btl_pha == 7){
			for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
				if(app.btl_chr_hp[i] > 0){
					emy_hp_bar_draw(app, i);
				}
			}
		}
		if(app.btl_pha == 2 || app.btl_pha == 4 || app.btl_pha == 6 || app.btl_pha == 7 || app.btl_pha == 23){
			tag_sel_draw(app);
		}
		// The command windows appear only on a player's turn: input phase, auto battle off, and a
		// queue head that is a party slot.
		if(app.btl_pha == 2 && !app.btl_auto_flg && app.btl_act_que_tbl[0] < app.btl_ply_max){
			if(app.btl_com_pha == 2){
				// In the list phase the menu is drawn through cptDrw bit 4, and returning here
				// skips both command windows.
				app.cptDrw |= 4;	// btl_skill_item_menu
				return;
			}
			window_draw(app, 20 - screen_ofx, 400 - screen_ofy, 200, 4 * 40 + 16, 0x800, 8, 100);
			window_draw(app, 230 - screen_ofx, 440 - screen_ofy, 200, 2 * 40 + 16, 0x800, 8, 100);
			// rows as tap keys (btl_com_input reads them): 14 + selBtl on the left, 17 + selBtl on the right
			app.sys_key_req_hosei_flg = 0;
			for(i = 0; i < 4; i++){
				__setColor(app, (i == app.selBtl && app.btl_com_pha == 0) ? 0xFFFF00 : 0xFFFFFF);
				drawString_sub(app, com_str[i], 50 - screen_ofx, 408 + i * 40 - screen_ofy, 8);
				sys_key_req(14 + i, 20 - screen_ofx, 404 + i * 40 - screen_ofy, 200, 40, 1, 2);
			}
			// The loop starts at 1 so that i matches selBtl 1 and 2; these rows sit at y 448 and
			// 488 and register tap keys 18 and 19.
			for(i = 1; i < 3; i++){
				__setColor(app, (i == app.selBtl && app.btl_com_pha == 1) ? 0xFFFF00 : 0xFFFFFF);
				drawString_sub(app, com_str2[i - 1], 260 - screen_ofx, 408 + i * 40 - screen_ofy, 8);
				sys_key_req(17 + i, 230 - screen_ofx, 404 + i * 40 - screen_ofy, 200, 40, 1, 2);
			}
			app.sys_key_req_hosei_flg = 1;
		}
	}

	// 技名・メッセージログの表示
	void btl_moji_disp(GameLib app){
		if(app.moji_time > 0){
			app.moji_time--;
			if((app.btl_moji_flg & 0x800) != 0 && app.skillIdxSta >= 0 && app.skillIdxSta < skill_name_tbl.Length){
				window_draw(app, 280, 150 - screen_ofy, 400, 48, 0x800, 8, 100);
				__setColor(app, 0xFFFFFF);
				drawString_sub(app, skill_name_tbl[app.skillIdxSta], 480, 162 - screen_ofy, 17);
			}
			if(app.moji_time == 0){
				// The bits are cleared only on the frame the timer reaches 0; if moji_time is
				// already 0 on entry they are left untouched.
				app.btl_moji_flg &= ~(0x800 | 512 | 8 | 4);
			}
		}
		btl_msg_log_draw(app);
	}

	// 数字の色: 0 白, 1 赤, 2 緑 (回復), 3 青 (AP), 6 橙
	void draw_btl_kazu_img(GameLib app, long num, int zketa, int x, int y, int col, int mode, int type){
		int[] col_tbl = { 0xFFFFFF, 0xFF3030, 0x30FF30, 0x4080FF, 0xFFFFFF, 0xFFFFFF, 0xFF9020 };
		// A colour outside the table falls back to entry 0, white.
		__setColor(app, col_tbl[(col >= 0 && col < col_tbl.Length) ? col : 0]);
		setShadowColor(app, 0);
		draw_kazu_str_sub(app, num, zketa, x, y, 1, 0, 17);
	}

	// 桁の多いダメージ: damage_bunkai_set の順に上の桁から出す
	void btl_kazu_ani_draw(GameLib app, int i, int x, int y, int keta, int col, int mode){
		long num = Math.Abs((long)app.req_dam_tbl_num[i]);
		int t = app.req_dam_tbl[i][6] - app.req_dam_tbl[i][3];
		int n = 0;
		// n counts digits whose btl_dam_moji entry is set and whose time column is at most the
		// elapsed t. It stops at the first digit that is not due, at keta, or at 6.
		while(n < keta && n < 6 && app.btl_dam_moji[i][n][0] != -1 && app.btl_dam_moji[i][n][1] <= t){
			n++;
		}
		// Dividing drops the lower digits: 12345 with keta 5 and n 2 divides by 1000 and shows 12.
		// Once n reaches keta the whole number is drawn.
		if(n < 6 && n < keta){
			long d = 1;
			for(int k = 0; k < keta - n; k++){
				d *= 10;
			}
			num /= d;
		}
		if(n > 0){
			draw_btl_kazu_img(app, num, 1, x, y - 30, col, 0, 0);
		}
	}

	// 戦闘結果 (経験値, ゴールド, 入手アイテム)
	void btl_draw_result(GameLib app){
		int x = 180, y = 120;
		window_draw(app, x, y, 600, 360, 0x800, 8, 100);
		__setColor(app, 0xFFFFFF);
		drawString_sub(app, "戦闘に勝利した！", x + 300, y + 20, 17);
		drawString_sub(app, "経験値", x + 40, y + 80, 8);
		// Base and bonus are added as long, so the sum cannot overflow int.
		draw_kazu_str_sub(app, (long)app.btl_get_exp + app.btl_get_exp_bonus, 1, x + 540, y + 80, 1, 0, 17);
		drawString_sub(app, "ゴールド", x + 40, y + 120, 8);
		draw_kazu_str_sub(app, (long)app.btl_get_gold + app.btl_get_gold_bonus, 1, x + 540, y + 120, 1, 0, 17);
		// At most four items are listed. An id outside item_nam_tbl is skipped, but its row stays
		// empty because the row position comes from i.
		for(int i = 0; i < app.get_item_cnt && i < 4; i++){
			if(app.getItem[i] >= 0 && app.getItem[i] < item_nam_tbl.Length){
				drawString_sub(app, item_nam_tbl[app.getItem[i]], x + 40, y + 170 + i * 40, 8);
			}
		}
		sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);	// 画面のどこを触っても閉じる
	}

	/// <summary>
	/// 通常攻撃のエフェクト。tag は対象+1 (effect_request の mode)、wait は開始待ち
	/// (負は早送り)。会心 (other_flg 256) は別の絵。
	/// </summary>
	int btl_nor_atk_efe_set(GameLib app, int idx, int tag, int wait){
		int efe_no = ((app.other_flg & 256) != 0) ? 1 : 0;
		// A negative wait starts the effect at once; any other wait is pushed back by KEY_DIR_8
		// frames.
		if(wait < 0){
			wait = 0;
		}else{
			wait += KEY_DIR_8;
		}
		// efe_pos_set fills app.efe_pos for target tag - 1 and effect_request reads those values
		// next, so this call must come first.
		efe_pos_set(app, tag - 1, 0);
		return effect_request(efe_no, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag, wait, btl_efe_size_get(app, tag - 1), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, tag - 1));
	}

//--------------------------------------------------------------
/*	戦闘メイン
--------------------------------------------------------------*/
	/// <summary>
	/// 毎フレームの戦闘進行。btl_pha: 0 開始, 2 コマンド入力, 3 逃走中, 4 行動中, 5 行動終了,
	/// 6/7 味方/敵のターゲット選択, KEY_DIR_2 逃走成功, KEY_DIR_5 結果, KEY_DIR_12 敵の技,
	/// KEY_DIR_15 敵イベント終了, KEY_DIR_16 敵イベント中。
	/// </summary>
	void btl_main(GameLib app){
		int head;
		btl_msg_log_ctrl(app);
		// The command delay counts down in every phase except 0, so a delay set during the opening
		// waits until the battle proper starts.
		if(app.command_ini_wait_time > 0 && app.btl_pha != 0){
			app.command_ini_wait_time--;
		}
		head = app.btl_act_que_tbl[0];
		switch(app.btl_pha){
			case 0:
				// Phase 0 waits out btl_start_mov_wait, then any pending moves, then hands over to
				// phase 5 so that btl_turn_end picks the first actor.
				if(app.btl_start_mov_wait > 0){
					app.btl_start_mov_wait--;
				}else if(!app.chr_move_flg){
					app.btl_start_mov = false;
					app.btl_pha = 5;
				}
				break;
			case 2:
				btl_com_input(app);
				break;
			case 3:
				btl_escape_set(app, 0);
				break;
			case 4:
				btl_act_main(app);
				break;
			case 5:
				btl_turn_end(app);
				break;
			case 6:
			case 7:
				btl_tag_input(app);
				break;
			case KEY_DIR_2:
				app.btl_end_flg = true;
				app.gamPha = KEY_DIR_ASTER;
				break;
			case KEY_DIR_5:
				btl_result_main(app);
				break;
			case KEY_DIR_12:
				app.btl_com_dat = 2;
				app.skillIdxSta = app.btl_chr_skill[head];
				// 攻撃技は味方へ。倒れていれば生きている者に変える
				if(skill_data_tbl[app.skillIdxSta][2] < 10){
					int t = app.btl_chr_skill_tag[head];
					if(t < 0 || t >= app.btl_ply_max){
						t = srnd(app) % app.btl_ply_max;
					}
					app.btl_chr_skill_tag[head] = (sbyte)target_reset(app, t, 1);
				}
				btl_skl_exec(app, head, app.btl_chr_skill_tag[head]);
				break;
			case KEY_DIR_15:
				if(app.btl_ranaway_flg){
					// 敵の逃走: 場から外す
					app.btl_ranaway_flg = false;
					// Both HP values are zeroed, so btl_turn_end, which looks for btl_chr_hp above
					// 0 with btl_chr_hp_write at or below 0, does not treat this enemy as a new
					// death.
					app.btl_chr_hp[head] = app.btl_chr_hp_write[head] = 0;
					app.btl_chr_flg[head] |= 0x80000;
					area_data_del(app, head);
					btl_que_chr_del(app, head);
					app.btl_mst_max--;
					M_postScale(9 + head - app.btl_ply_max, 0f, app.btl_chr_scale[head, 1], app.btl_chr_scale[head, 2]);
					app.btl_pha = 5;
				}else{
					btl_emy_act(app, head);
				}
				break;
			case KEY_DIR_16:
				if(app.btlaniTime > 0){
					app.btlaniTime--;
				}
				// With the timer at 0, emy_event_chk runs with mode 1 on every frame until the
				// phase changes.
				if(app.btlaniTime <= 0){
					app.startbtlaniTime = 0;
					emy_event_chk(app, btl_ev_chr, btl_ev_no, 1);
				}
				break;
		}
	}

	/// <summary>
	/// コマンド入力。btl_com_pha 0 は左の列 (selBtl: 0 逃げる, 1 防御, 2 おまかせ, 3 攻撃)、
	/// 1 は右の列 (selBtl: 1 アイテム, 2 スキル)、2 は一覧 (item_show_mode 1 アイテム, 2 スキル) の選択中。
	/// 一覧で決めると menu_item_ctrl / menu_skill_ctrl がターゲット選択 (6/7) へ進める。
	/// </summary>
	void btl_com_input(GameLib app){
		int head = app.btl_act_que_tbl[0];
		if(app.btl_auto_flg || (app.btl_chr_flg[head] & 0x80000) != 0){
			btl_auto_act(app, head);
			return;
		}
		// No input is read until btl_main has counted command_ini_wait_time down to 0.
		if(app.command_ini_wait_time > 0){
			return;
		}
		if(app.btl_com_pha == 2){
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
				snd_req_sub(app, KEY_DIR_9, 1);
				app.item_show_mode = 0;
				app.btl_com_pha = 1;
				app.sftKeyChg = 0;
			}else if(app.item_show_mode == 1){
				menu_item_ctrl(app);
			}else{
				menu_skill_ctrl(app);
			}
			return;
		}
		// a tap picks a row, a tap on the picked row decides it
		bool tap_dec = false;
		// k below 4 is a left-column row; 4 and above go to the right column with selBtl k - 3, so
		// k 5 selects スキル. A first tap only moves the cursor and returns; a tap on the selected
		// row falls through as a decision.
		if((app.joyTrg & 0xFC000L) != 0){
			int k = get_sc_key_idx(app.joyTrg & 0xFC000L);
			int pha = (k < 4) ? 0 : 1;
			int sel = (k < 4) ? k : k - 3;
			tap_dec = (pha == app.btl_com_pha && sel == app.selBtl);
			if(!tap_dec){
				app.btl_com_pha = pha;
				app.selBtl = (sbyte)sel;
				snd_req_sub(app, KEY_DIR_8, 1);
				return;
			}
		}
		if((app.joyTrg & (DEF_KEY_LEFT | DEF_KEY_RIGHT)) != 0){
			app.btl_com_pha ^= 1;
			// The right column has only rows 1 and 2, so arriving from row 0 or 3 lands on row 2.
			if(app.btl_com_pha == 1 && (app.selBtl == 0 || app.selBtl == 3)){
				app.selBtl = 2;
			}
			snd_req_sub(app, KEY_DIR_8, 1);
		}else if((app.joyTrg & (DEF_KEY_UP | DEF_KEY_DOWN)) != 0){
			if(app.btl_com_pha == 1){
				// In the right column 3 - selBtl swaps 1 and 2. In the left column up adds 3
				// modulo 4, so row 0 wraps to 3, and down wraps 3 to 0.
				app.selBtl = (sbyte)(3 - app.selBtl);
			}else if((app.joyTrg & DEF_KEY_UP) != 0){
				app.selBtl = (sbyte)((app.selBtl + 3) % 4);
			}else{
				app.selBtl = (sbyte)((app.selBtl + 1) % 4);
			}
			snd_req_sub(app, KEY_DIR_8, 1);
		}else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || tap_dec){
			snd_req_sub(app, KEY_DIR_9, 1);
			app.selBtlBk = app.selBtl;
			if(app.btl_com_pha == 1){
				app.show_chr = (sbyte)head;
				app.itemIdx = app.itemIdxSta = 0;
				if(app.selBtl == 1){
					app.selGrp = 0;
					item_list_make(app, 0);
					sel_ctrl_init(app, 1, app.selGrp, 6);
					app.item_show_mode = 1;
				}else{
					skl_pos_dat_get(app, head, 0);
				}
				app.selSys = (app.have_item_list_max > 0) ? 1 : 0;
				app.sftKeyChg = 3;	// 戻る
				app.btl_com_pha = 2;
				return;
			}
			switch(app.selBtl){
				case 0:
					// Escape switches to phase 3 and calls btl_escape_set at once; btl_main keeps
					// calling it each frame after that.
					app.btl_pha = 3;
					btl_escape_set(app, 0);
					break;
				case 1:
					def_action_set(app);
					// Defending ends the turn straight away through phase 5, passing a charge of
					// 10 to ply_charge instead of the 2 used elsewhere.
					ply_charge(app, head, 10);
					app.btl_pha = 5;
					break;
				case 2:
					btl_auto_act(app, head);
					break;
				default:
					btl_attack_dat_set(app);
					fast_tag_set(app, 1);
					// selUse counts among the enemies only, so btl_ply_max is added to get the
					// battle slot.
					app.Attack_Target = target_reset(app, app.selUse + app.btl_ply_max, 0);
					app.Attack_Target = (short)nor_atk_tag_set(app, head, app.Attack_Target);
					break;
			}
		}
	}

	// おまかせ行動。技・アイテムは決まったところで実行する
	void btl_auto_act(GameLib app, int head){
		// Skills and items run here only when auto_brain_set leaves phase 4 with btl_com_dat 2 or
		// 3; other choices, such as a normal attack, are carried out by btl_act_main.
		app.btl_com_pha = 0;
		auto_brain_set(app, head);
		if(app.btl_pha == 4 && app.btl_com_dat == 2){
			btl_skl_exec(app, head, app.btl_chr_skill_tag[head]);
		}else if(app.btl_pha == 4 && app.btl_com_dat == 3){
			btl_item_exec(app);
		}
	}

	// ターゲット選択 (6 味方, 7 敵)。決定で技かアイテムを使う。取り消しで前の段階へ戻る
	void btl_tag_input(GameLib app){
		int st = (app.btl_pha == 6) ? 0 : app.btl_ply_max;
		int ed = (app.btl_pha == 6) ? app.btl_ply_max : app.btl_chr_max;
		int n = ed - st;
		if(n <= 0){
			return;
		}
		if((app.joyTrg & (DEF_KEY_RIGHT | DEF_KEY_LEFT)) != 0){
			// Left adds n - 1, one step back modulo n. Enemies with no HP are skipped for up to n
			// steps; party targets are never skipped, so a fallen ally can be picked.
			int add = ((app.joyTrg & DEF_KEY_RIGHT) != 0) ? 1 : n - 1;
			for(int k = 0; k < n; k++){
				app.selUse = (app.selUse + add) % n;
				if(app.btl_chr_hp[st + app.selUse] > 0 || app.btl_pha == 6){
					break;
				}
			}
			snd_req_sub(app, KEY_DIR_8, 1);
		}else if((app.joyTrg & _KEY_DIR_SELECT) != 0){
			int tag = st + app.selUse;
			app.ret_btl_pha_idx = 0;
			app.sftKeyChg = 0;
			if(app.btl_com_dat == 3){
				btl_item_use_dat_set(app, app.itemIdx, 1, tag);
				btl_item_exec(app);
			}else{
				btl_skill_use_dat_set(app, app.itemIdx, tag);
				btl_skl_exec(app, app.btl_act_que_tbl[0], tag);
			}
		}else if((app.joyTrg & _KEY_DIR_SOFT1) != 0 && app.ret_btl_pha_idx > 0){
			app.ret_btl_pha_idx--;
			app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
			btl_target_reset(app);
			btl_chr_icade_reset(app);
		}
	}

	// アイテムの回復を入れる (効果は btl_item_use_dat_set が出す)
	void btl_item_exec(GameLib app){
		for(int k = 0; k < app.tag_set_idx_max; k++){
			int t = app.btl_tag_set_tbl[k];
			// btl_damage_point is the same for every target, so when it is 0 or below no number is
			// shown for anyone.
			if(t < 0 || app.btl_damage_point <= 0){
				continue;
			}
			int kind = ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1) == 0) ? 10 : 0;
			dam_draw_req(app, t, app.btl_damage_point, kind, 14, KEY_DIR_20 + app.btl_req_wait_time[t]);
		}
		app.btl_com_pha = 1;
	}

	/// <summary>
	/// 技の実行: SP を払い、範囲の対象に回復・補助・ダメージを出して行動中 (4) へ。
	/// </summary>
	void btl_skl_exec(GameLib app, int head, int tag){
		int skl = app.skillIdxSta;
		int wait = KEY_DIR_20;
		// The cost is subtracted first and the SP raised back to 0 if negative, so a cost above
		// current SP empties it.
		add_btl_chr_sp_write(app, head, -ace_shouhi_sp_get(app, head, skill_data_tbl[skl][0], skl));
		if(get_btl_chr_sp_write(app, head) < 0){
			set_btl_chr_sp_write(app, head, 0);
		}
		// skl_target_set fills btl_tag_set_tbl and tag_set_idx_max for the skill's range, and
		// tag_req_wait_set gives each target its own wait.
		skl_target_set(app, tag, skill_data_tbl[skl][3]);
		tag_req_wait_set(app, tag);
		app.Attack_Target = (short)app.btl_tag_set_tbl[0];
		int atk_num = skl_atk_num_get(app, skl, app.btl_chr_hp_write[head], get_btl_chr_sp_write(app, head), 0, head);
		if(atk_num < 1){
			atk_num = 1;
		}
		for(int k = 0; k < app.tag_set_idx_max; k++){
			int t = app.btl_tag_set_tbl[k];
			if(t < 0){
				continue;
			}
			if(skill_data_tbl[skl][2] == 10){
				int pw = (head < app.btl_ply_max) ? skl_pw_data_get(app, skl, head, 0) : skill_data_tbl[skl][7];
				dam_draw_req(app, t, pw, 0, 14, wait + app.btl_req_wait_time[t]);
			}else if(skill_data_tbl[skl][2] == 11){
				para_all_up_set(app, t, 25, wait);
			}else{
				// Hits are staggered 5 frames apart, so three hits appear at wait, wait + 5 and
				// wait + 10. A hit does at least 1 damage, and a miss shows kind 3 with no amount.
				for(int n = 0; n < atk_num; n++){
					atk_hit_chk(app, head, t, 1);
					if(app.attack_hit_flg){
						int dmg = btl_damage_get(app, head, t, 0);
						if(dmg <= 0){
							dmg = 1;
						}
						if(dam_draw_req_sub(app, t, -dmg, wait + n * 5, 2) != 0){
							skl_combo_num_add(app, head);
						}
					}else{
						dam_draw_req(app, t, 0, 3, 4, wait + n * 5);
					}
					app.dam_draw_position++;
					if(app.dam_draw_position >= 7){
						app.dam_draw_position = 0;
					}
				}
			}
		}
		btl_msg_log_set(app, skill_name_tbl[skl], string.Empty, -1);
		// btl_com_pha 1 sends btl_act_main straight to waiting, with btl_wait_cnt restarted.
		app.btl_pha = 4;
		app.btl_com_pha = 1;
		btl_wait_cnt = 0;
	}

	/// <summary>
	/// 行動中: btl_com_pha 0 で通常攻撃のダメージを出し、1 で移動・ダメージ表示の終わりを待つ。
	/// </summary>
	void btl_act_main(GameLib app){
		int head = app.btl_act_que_tbl[0];
		if(app.btl_com_pha == 0){
			if(app.btl_com_dat == 2 || app.btl_com_dat == 10){
				btl_skl_exec(app, head, app.btl_chr_skill_tag[head]);
				return;
			}
			if(app.btl_com_dat == 1){
				for(int k = 0; k < app.tag_set_idx_max; k++){
					int t = app.btl_tag_set_tbl[k];
					if(t < 0){
						continue;
					}
					// The hit result was stored earlier, for example by btl_emy_act, so no new
					// roll is made here.
					if(app.nor_atk_hit_flg[t]){
						int dmg = btl_damage_get(app, head, t, 0);
						dmg = nor_atk_dam_chk_chk(app, head, t, dmg);
						if(dam_draw_req_sub(app, t, -dmg, KEY_DIR_SC_UP + app.atk_btl_wait, 2) != 0){
							skl_combo_num_add(app, head);
						}
						renkei_dam_set(app, t);
					}else{
						dam_draw_req(app, t, 0, 3, 4, KEY_DIR_SC_UP + app.atk_btl_wait);
					}
				}
			}
			app.btl_com_pha = 1;
			btl_wait_cnt = 0;
			return;
		}
		btl_wait_cnt++;
		// The action counts as busy while moves are pending, or while any damage slot has neither
		// column 0 nor column 3 at -1.
		bool busy = app.chr_move_flg;
		for(int i = 0; i < app.dam_req_idx_max; i++){
			if(app.req_dam_tbl[i][0] != -1 && app.req_dam_tbl[i][3] != -1){
				busy = true;
				break;
			}
		}
		// 最低 KEY_DIR_10 フレーム、詰まっても 300 フレームで次へ
		if((busy || btl_wait_cnt < KEY_DIR_10) && btl_wait_cnt < 300){
			return;
		}
		app.btl_com_pha = 0;
		app.btl_pha = 5;
	}

	/// <summary>
	/// 行動終了: HP を確定させて死亡を処理し、勝敗を見て、次の行動者を決める。
	/// </summary>
	void btl_turn_end(GameLib app){
		int i;
		int head = app.btl_act_que_tbl[0];
		// 表示の終わったダメージ枠を空ける
		for(i = 0; i < app.dam_req_idx_max; i++){
			if(app.req_dam_tbl[i][3] == -1){
				app.req_dam_tbl[i][0] = -1;
			}
		}
		while(app.dam_req_idx_max > 0 && app.req_dam_tbl[app.dam_req_idx_max - 1][0] == -1){
			app.dam_req_idx_max--;
		}
		for(i = 0; i < app.btl_chr_max; i++){
			// A character alive in btl_chr_hp but with btl_chr_hp_write at or below 0 dies now.
			// Otherwise a positive pending HP is copied, which also restores a character whose
			// btl_chr_hp was 0.
			if(app.btl_chr_hp[i] > 0 && app.btl_chr_hp_write[i] <= 0){
				// 捕獲できる敵は倒すと (捕獲ゲージ 100) 生け捕り (mode 3): 預かりのオニゴ、錬成の素材になる
				if(i >= app.btl_ply_max && hokaku_emy_chk(app, i - app.btl_ply_max)
					&& have_sozai_add(app, app.btl_emy_no[i - app.btl_ply_max], app.btl_emy_lv[i - app.btl_ply_max], 0, 1) == 0){
					// have_sozai_add runs only when hokaku_emy_chk succeeds, and the capture is
					// taken only when it returns 0; otherwise the enemy dies normally.
					btl_death_set(app, i, 3);
					continue;
				}
				btl_death_set(app, i, 0);
			}else if(app.btl_chr_hp_write[i] > 0){
				app.btl_chr_hp[i] = app.btl_chr_hp_write[i];
			}
		}
		if(head >= 0 && app.btl_chr_max > 0){
			app.btl_chr_flg[head] &= ~(2 | 4 | 16);
			// 溜め直していない行動者 (敵の技など) は標準の待ちに戻す
			if(app.btl_act_que_time_cnt[head] <= 0){
				ply_charge(app, head, 2);
			}
		}
		set_btl_chr_sp(app, 0, app.btl_energy_write);
		// Victory is tested before defeat, so if both sides are emptied by one action the result
		// screen is shown.
		if(living_chr_get(app, 1) == 0 || app.btl_mst_max <= 0){
			app.btl_com_pha = 0;
			btl_pha_result_ini_set(app);
			return;
		}
		if(living_chr_get(app, 0) == 0){
			app.btl_end_flg = true;
			app.gamPha = 38;
			return;
		}
		// Until act_chr_flg is true this returns early, and phase 5 runs again next frame.
		que_tbl_move_chk(app);
		if(!app.act_chr_flg){
			return;
		}
		app.act_chr_flg = false;
		btl_data_ini(app);
		head = app.btl_act_que_tbl[0];
		if(head < 0){
			return;
		}
		app.btl_com_pha = 0;
		if(head < app.btl_ply_max){
			app.selBtl = 3;
			app.btl_pha = 2;
			if(app.btl_auto_flg){
				btl_auto_act(app, head);
			}
		}else{
			// 番の始めは演出の待ちが残っていない
			app.btlaniTime = 0;
			app.startbtlaniTime = 0;
			btl_emy_act(app, head);
		}
	}

	/// <summary>
	/// 敵の行動: 思考表のイベントがあれば実行し、無ければ生きている味方へ通常攻撃。
	/// </summary>
	void btl_emy_act(GameLib app, int head){
		sbyte[] rc = emy_think_chk(app, app.btl_ply_max, app.btl_emy_max, head - app.btl_ply_max, head);
		// An index below btl_emy_max means emy_think_chk chose an event, which runs instead of a
		// normal attack.
		if(rc[1] < app.btl_emy_max){
			btl_ev_chr = rc[1];
			btl_ev_no = 1 + rc[0] * 6;
			emy_event_chk(app, btl_ev_chr, btl_ev_no, 0);
			return;
		}
		int t = target_reset(app, srnd(app) % app.btl_ply_max, 1);
		app.btl_com_dat = 1;
		app.skillIdxSta = 0;
		app.atk_btl_wait = 0;
		skl_target_set(app, t, 0);
		app.Attack_Target = (short)t;
		// The hit is rolled now and kept in nor_atk_hit_flg, which btl_act_main reads when it
		// shows the damage.
		atk_hit_chk(app, head, t, 0);
		app.nor_atk_hit_flg[t] = app.attack_hit_flg;
		app.btl_chr_flg[head] |= 2;
		ply_charge(app, head, 2);
		app.btl_com_pha = 0;
		app.btl_pha = 4;
	}

	/// <summary>
	/// 結果: 最初に戦闘の HP をフィールドへ戻し、経験値を入れてレベルを上げ、決定かタップで戦闘を終える。
	/// </summary>
	void btl_result_main(GameLib app){
		app.cptDrw |= 0x800;
		if(app.btl_com_pha == 0){
			// This block runs on the first frame only, because btl_com_pha becomes 1 right after
			// it.
			for(int i = 0; i < app.btl_ply_max; i++){
				int a = app.scr_hensu[269 + i];
				sint_set2(app, app.scr_hensu, 394 + a, 1115 + a, app.btl_chr_hp[i]);
				exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
				if(app.lvup_cnt[0][i] > 0){
					app.scr_hensu[738 + a] += app.lvup_cnt[0][i];
					app.lvup_cnt[0][i] = 0;
					// Parameter 6 is read before lvup_dat_set runs, and that value then overwrites
					// the HP written just above.
					int hp = chr_para_get(app, a, 6);
					lvup_dat_set(app, a, 0);
					sint_set2(app, app.scr_hensu, 394 + a, 1115 + a, hp);
				}
			}
			app.btl_com_pha = 1;
			app.command_ini_wait_time = KEY_DIR_10;
			return;
		}
		// Input bits 0x4400 close the screen once the KEY_DIR_10 frame delay has been counted
		// down.
		if(app.command_ini_wait_time == 0 && (app.joyTrg & 0x4400) != 0){
			app.btl_com_pha = 0;
			app.btl_end_flg = true;
			app.battle_flg = false;	// back to the field, as btl_escape_set clears it
			app.gamPha = KEY_DIR_ASTER;
		}
	}
}
