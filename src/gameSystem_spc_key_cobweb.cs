public partial class gameSystem {
	//********************************************************************
	//	
	//  ボスウォーアイテムパーツ作成
	//  <引き数> app     : UIのWork
	//          x,y     : 発生座標
	//          item    : アイテム番号
	//  <返り値> 1 : 作成した / 0 : 空きなし
	//
	//********************************************************************
	private int bos_war_item_parts_make(gameSystem.GameLib app, int x, int y, int item) {
		// Takes the first of the 8 item display slots whose count is 0 and fills it. If all 8 are
		// busy, it writes nothing and returns 0. The index is stored as 16384 plus the item
		// number, the count starts at 127, and the effect comes from column 11 of the item's row
		// in bos_war_item_stat_tbl. Cell coordinates become positions by multiplying by 16, so x =
		// 3 gives 48 for both the current and the base X.
		int retPos = 0;
		int idx = 0;

		for (; idx < 8; idx++) {
			if (app.itemDspCnt[idx] == 0) {
				break;
			}
		}

		if (idx < 8) {

			app.itemDspIdx[idx] = (short)(16384 + item);
			app.itemDspCnt[idx] = 127;
			app.itemDspEfe[idx] = (short)(bos_war_item_stat_tbl[item][11]);

			app.itemDspPosX[idx] = app.itemDspBseX[idx] = x * 16;
			app.itemDspPosY[idx] = app.itemDspBseY[idx] = y * 16;

			retPos = 1;
		}

		return retPos;
	}

	//********************************************************************
	//	
	//  箱乗せキャラクタのチェック
	//  <引き数> app     : UIのWork
	//  <返り値> 1 / 2 : 判定結果
	//          -1 : なにもなし
	//
	//********************************************************************
	private short hako_nose_chk(gameSystem.GameLib app) {
		int idx;
		int noseCnt;
		int otherIdx;
		int[] otherIdxTbl = new int[9];
		short  retStat;
		int cobwebStat;

		// Returns -1 when nothing is registered. Otherwise it returns 0 if any entry fails to
		// resolve, 2 if every entry resolves but one has a mismatched image or a shared target,
		// and 1 if every entry resolves to its own target with a matching image.
		if (app.hako_nose_cnt <= 0) {
			return -1;
		}
		for (idx = 0; idx < 9; idx++) {
			otherIdxTbl[idx] = 0;
		}
		retStat = 0;
		cobwebStat = 0;
		for (noseCnt = 0; noseCnt < app.hako_nose_cnt; noseCnt++) {
			int chrIdx;
			chrIdx = app.hako_nose_chr[1][noseCnt] & 255;
			otherIdx = -1;
			if (((app.gchr_flg[chrIdx] & 1) != 0) && (app.ply_act_num != chrIdx)) {
				otherIdx = talk_chk(app, chrIdx, app.gchr_x[chrIdx], app.gchr_y[chrIdx], app.gchr_move_muki[chrIdx], 0);
			}
			if (otherIdx < 0) {
				break;
			}
			for (idx = 0; idx < app.hako_nose_cnt; idx++) {
				if (app.hako_nose_chr[0][idx] == (sbyte)otherIdx) {
					break;
				}
			}
			if (idx >= app.hako_nose_cnt) {
				break;
			}
			// When the image number of the paired entry differs from this character's, the entry
			// is marked as mixed and the loop skips ahead. The target is then not stored in
			// otherIdxTbl, so duplicate detection never sees it.
			if (app.gchr_image_num[app.hako_nose_chr[1][idx]] != app.gchr_image_num[app.hako_nose_chr[1][noseCnt]]) {
				/* 同一キャラクタでない */
				cobwebStat = 1;
				continue;
			}
			otherIdxTbl[noseCnt] =  otherIdx;
			// Checks this target against those stored by earlier entries. Two characters that
			// resolve to the same target set the mixed flag, but the scan still continues.
			for (idx = 0; idx < noseCnt; idx++) {
				if (otherIdxTbl[idx] == otherIdx) {
					/* 同一対象 */
					cobwebStat = 1;
					break;
				}
			}
		}
		// Only a loop that ran to completion reaches a nonzero result; an early break keeps
		// retStat at 0.
		if (noseCnt == app.hako_nose_cnt) {
			if (cobwebStat != 0) {
				retStat = 2;
			} else {
				retStat = 1;
			}
		}

		return retStat;
	}

	//********************************************************************
	//	
	//  吸込み移動イベント初期化
	//  <引き数> app        : UIのWork
	//  <返り値> なし
	//
	//********************************************************************
	private void scr_eve_move_suikomi_init(gameSystem.GameLib app) {
		// -1 in both fields means no request is pending; scr_eve_move_suikomi_clr and
		// scr_eve_move_suikomi_chk act only when both fields are set.
		app.scr_eve_move_suikomi_eve = -1;
		app.scr_eve_move_suikomi_chr = -1;
	}
	//********************************************************************
	//	
	//  吸込み移動イベント要求
	//  <引き数> app        : UIのWork
	//           eve        : 要求元キャラクタの配列番号
	//           idx        : 要求先キャラクタの配列番号
	//  <返り値> なし
	//
	//********************************************************************
	private void scr_eve_move_suikomi_req(gameSystem.GameLib app, int eve, int idx) {
		// Only one request is held at a time, so a new call overwrites any pending eve/chr pair.
		app.scr_eve_move_suikomi_eve = (short)eve;
		app.scr_eve_move_suikomi_chr = (short)idx;
	}
	//********************************************************************
	//	
	//  吸込み移動イベント解除
	//  <引き数> app        : UIのWork
	//           idx        : 解除対象キャラクタの配列番号
	//  <返り値> なし
	//
	//********************************************************************
	private void scr_eve_move_suikomi_clr(gameSystem.GameLib app, int idx) {
		// Clears the request only when it names idx as its target; a pending request aimed at
		// another character is left alone.
		if ((app.scr_eve_move_suikomi_eve != -1) && (app.scr_eve_move_suikomi_chr != -1)) {
			if (app.scr_eve_move_suikomi_chr == idx) {
				scr_eve_move_suikomi_init(app);
			}
		}
	}
	//********************************************************************
	//	
	//  吸込み移動イベント有効チェック
	//  <引き数> app        : UIのWork
	//           idx        : 対象キャラクタの配列番号
	//           pcnt       : パスワーク配列番号
	//           vec        : 向き
	//  <返り値> ０
	//
	//********************************************************************
	private int scr_eve_move_suikomi_chk(gameSystem.GameLib app, int idx, int pcnt, int vec) {
		int otherIdx;
		
		int retflg = 0;
		
		// When a request targets idx, the path point wk_move_pos[pcnt] is snapped to the
		// requesting character's position on each axis where that character's size is 60 and the
		// positions differ. The snap clears the request, but otherIdx was already copied, so the Y
		// check still runs after an X snap. The method always returns 0.
		if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1) {	
			if (app.scr_eve_move_suikomi_chr == idx) {
				otherIdx = app.scr_eve_move_suikomi_eve;
				if ((app.gchr_atr_size_x[otherIdx] == 60) && (app.wk_move_pos_x[pcnt] != app.gchr_x[otherIdx])) {
					app.wk_move_pos_x[pcnt] = (short)(app.gchr_x[otherIdx]);
					scr_eve_move_suikomi_init(app);
				}
				if ((app.gchr_atr_size_y[otherIdx] == 60) && (app.wk_move_pos_y[pcnt] != app.gchr_y[otherIdx])) {
					app.wk_move_pos_y[pcnt] = (short)(app.gchr_y[otherIdx]);
					scr_eve_move_suikomi_init(app);
				}
			}
		}
		return retflg;
	}

	//********************************************************************
	//	
	//  モンスターステータス値取得
	//  <引き数> app  : UIのWork
	//          statIdx : 取得されるステータス番号
	//          typ   : 取得するレベル
	//  <返り値> 0
	//
	//********************************************************************
	private short monster_status_get(gameSystem.GameLib app, int statIdx, int typ) {
		short wStatus = 0;
		return wStatus;

	}

	//********************************************************************
	//	
	//  Pリスタチェック
	//  <引き数> app  : UIのWork
	//           pidx : キャラクタ
	//           status: チェックするステータス
	//  <返り値> 0
	//
	//********************************************************************
	private int soubi_status_chk(gameSystem.GameLib app, int pidx, int status) {
		int val = 0;
		return val;
	}

	//********************************************************************
	//	
	//  プレーヤー状態タイマ取得
	//  <引き数> app  : UIのWork
	//           pidx : キャラクタ
	//           zokusei : 属性
	//  <返り値> 残りタイマ値 / 0
	//
	//********************************************************************
	private int chk_ply_spc(gameSystem.GameLib app, int pidx, int zokusei) {

		// Only slot values 0 and 1 pass, so a negative (empty) slot reads as 0. Timers are laid
		// out two per attribute from 3874. For example pidx 1 and zokusei 3 read index 3874 + 1 +
		// 6 = 3881, and a timer at 0 or below returns 0.
		if (app.scr_hensu[269 + pidx] >= 0 && app.scr_hensu[269 + pidx] < 2) {
			int idx = 3874 + (pidx + zokusei * 2);
			if (app.scr_hensu[idx] > 0) {
				return app.scr_hensu[idx];
			}
		}
		return 0;
	}
	//********************************************************************
	//	
	//  状態タイマチェック
	//  <引き数> app  : UIのWork
	//  <返り値> なし
	//
	//********************************************************************
	private void chk_ply_spc_ctrl(gameSystem.GameLib app) {
		int i, j, k;
		int pidx = app.scr_hensu[269 + app.plyIdx];
		// Regeneration runs once every 10 sysTim ticks, and only while none of the listed joy bits
		// are held, movKey is 0 and worpWalk is 0.
		if ((app.sysTim % 10) == 0) {
			if (((app.joy & (1024 + 128 + 64 + 8 + 1)) == 0) && (app.movKey == 0) && (app.worpWalk == 0)) {
				i = soubi_status_chk(app, app.plyIdx, 32768);
				if (i > 0) {
					int max = app.scr_hensu[3720 + pidx];
					// The percentage is rounded up. With max 250 and i = 10, (2500 + 99) / 100 =
					// 25, and the result is then capped at max.
					int damage = (max * i + 99) / 100;
					app.gchr_hp[app.plyIdx] += (short)damage;
					if (app.gchr_hp[app.plyIdx] > max) {
						app.gchr_hp[app.plyIdx] = (short)max;
					}
					// Copies the new HP back into the script variable at 3718 + pidx so both
					// stores hold the same value.
					app.scr_hensu[3718 + pidx] = (short)(app.gchr_hp[app.plyIdx]);
				}
				i = soubi_status_chk(app, app.plyIdx, 40960);
				if (i > 0) {
					int max = app.scr_hensu[3724 + pidx];
					int damage = (max * i + 99) / 100;
					app.scr_hensu[3722 + pidx] += (short)damage;
					if (app.scr_hensu[3722 + pidx] > max) {
						app.scr_hensu[3722 + pidx] = (short)max;
					}
				}
			}
		}

		// Counts down each of the 9 attribute timers for both slots. A slot whose party index is
		// negative is skipped. A slot whose stored HP at 3718 + index is 0 or less has its timers
		// zeroed rather than decremented.
		for (i = 0; i < 9; i++) {
			j = 3874 + (i * 2);
			for (k = 0; k < 2; k++) {
				int k_pidx = app.scr_hensu[269 + k];
				if (k_pidx < 0) {
					continue;
				}
				if (app.scr_hensu[3718 + k_pidx] > 0) {
					if (app.scr_hensu[j + k] > 0) {
						app.scr_hensu[j + k]--;
					}
				} else {
					app.scr_hensu[j + k] = 0;
				}
			}
		}
	}
	private void spc_key_init(gameSystem.GameLib app) {
		// spc_key_buff is an 8-entry ring read at spc_key_st and written at spc_key_ed; equal
		// indices mean empty. Each entry holds key [0], remaining count [1], repeat count [2],
		// last key [3] and two accumulated vector components [4] and [5].
		spc_key_st = spc_key_ed = 0;
		app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
		app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
		app.suberi_key[0] = app.suberi_key[1] = 0;
	}
	private long spc_key_chk(gameSystem.GameLib app) {
		int st, ed;
		long key = -1;
		st = spc_key_st;
		ed = spc_key_ed;
		// Returns -1 when the ring is empty or the head entry has no count left. Otherwise it
		// returns the head key and uses up one count. When the count runs out, the head advances,
		// wrapping from 8 to 0, and -2 replaces the key if the ring is now empty.
		if (st != ed) {
			if (spc_key_buff[st][1] > 0) {
				key = spc_key_buff[st][0];
				spc_key_buff[st][1]--;
				if (spc_key_buff[st][1] <= 0) {
					spc_key_buff[st][1] = 0;
					st++;
					if (st >= 8) {
						st = 0;
					}
					if (st == ed) {
						key = -2;
					}
				}
			}
		}
		spc_key_st = st;
		return key;
	}
	private int spc_key_info(gameSystem.GameLib app) {
		int st, ed;
		st = spc_key_st;
		ed = spc_key_ed;
		// Reports 1 only when the head entry still has count left, without consuming anything.
		if (st != ed) {
			if (spc_key_buff[st][1] > 0) {
				return 1;
			}
		}
		return 0;
	}
	private void spc_key_set(gameSystem.GameLib app, long key, int cnt, int mode) {
		int i, j;
		int set_flg = 0;
		long wl = 0;

		i = spc_key_st;
		j = spc_key_ed;

		// Mode 2, or the player being moved by chr_mov, clears the speed, pattern-lock and slide
		// state for both characters and empties the ring.
		if ((mode == 2) || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx)) {
			app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			app.suberi_key[0] = app.suberi_key[1] = 0;
			spc_key_st = spc_key_ed = 0;
			return;
		}
		// Mode 4 only adjusts an entry that is already active, so with an empty ring it does
		// nothing.
		if ((mode == 4) && (i == j)) {
			return;
		}
		if (mode == 0) {
			set_flg = 1;
		} else if (i == j) {
			set_flg = 1;
		} else {
			// Mode 4 caps the head count at 2 and then takes one off, never letting it drop below
			// 1.
			if (mode == 4) {
				if (spc_key_buff[i][1] > 2) {
					spc_key_buff[i][1] = 2;
				}
				spc_key_buff[i][1]--;
				if (spc_key_buff[i][1] <= 0) {
					spc_key_buff[i][1] = 1;
				}
			}
			// Base speed is 60 / cel_move_cnt. It is doubled when scr_hensu[3871] is positive and
			// halved while the head count is more than 2 below its cap of 360 / (60 /
			// cel_move_cnt). With cel_move_cnt = 10 that gives 6, a cap of 60 and a halving
			// threshold of 58.
			int spd = (60 / cel_move_cnt);
			if (app.scr_hensu[3600 + 271] > 0) {
				spd *= 2;
			}
			if (spc_key_buff[i][1] < ((360 / (60 / cel_move_cnt)) - 2))
			{
				spd /= 2;
			}
			app.ply_spd_chg[app.plyIdx] = (short)spd;
			if (((app.scr_hensu[3700] & 2) != 0) && ((app.scr_hensu[3700] & 128) != 0)) {
				app.ply_spd_chg[app.ply_sub_num] = (short)spd;
			}
			if ((key & DEF_KEY_MOVE) != 0) {
				wl = spc_key_buff[i][0] & DEF_KEY_MOVE;
				key = (key & DEF_KEY_MOVE);
				// A change of direction bits sets speed to half a step, locks the pattern to the
				// new key and, when flag 2 and flag 128 of scr_hensu[3700] are both set, applies
				// the same to the sub character and trims the count. It also counts consecutive
				// repeats of the same new key, and more than 9 in a row restarts the ring with
				// half of cnt.
				if (key != wl) {
					app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
					app.ply_spd_chg[app.plyIdx] = (short)(60 / cel_move_cnt / 2);
					app.chr_ptn_lock[app.plyIdx] = key;
					if ((app.scr_hensu[3700] & 4) != 0) {
						app.suberi_key[app.ply_sub_num] = key;
					}
					if (((app.scr_hensu[3700] & 2) != 0) && ((app.scr_hensu[3700] & 128) != 0)) {
						app.ply_spd_chg[app.ply_sub_num] = (short)(60 / cel_move_cnt / 2);
						app.gchr_spd[app.ply_sub_num] = (short)(60 / cel_move_cnt / 2);
						app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = key;
						spc_key_buff[i][1] -= 60 / (60 / cel_move_cnt) / 2;
						if (spc_key_buff[i][1] <= 0) {
							spc_key_buff[i][1] = 1;
						}
					}
					if (key == spc_key_buff[i][3]) {
						spc_key_buff[i][2]++;
					} else {
						spc_key_buff[i][2] = 0;
						spc_key_buff[i][3] = key;
					}
					if (spc_key_buff[i][2] > 9) {
						set_flg = 1;
						cnt /= 2;
					}
				} else {
					app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
					// The same direction held again adds 60 / (60 / cel_move_cnt) to the count up
					// to the cap. The first time the cap is reached while first_suberi_flg is 0,
					// sound 23 plays, then the flag is set to 4.
					spc_key_buff[i][1] += 60 / (60 / cel_move_cnt);
					if (spc_key_buff[i][1] > (360 / (60 / cel_move_cnt))) {
						if (app.first_suberi_flg == 0) {
							snd_req_sub(app, 23, 1);
						}
						app.first_suberi_flg = 4;
						spc_key_buff[i][1] = 360 / (60 / cel_move_cnt);
					}
					spc_key_buff[i][2] = 0;
					spc_key_buff[i][3] = key;
					app.suberi_key[app.plyIdx] = key;
					if ((app.scr_hensu[3700] & 2) == 0) {
						app.suberi_key[app.ply_sub_num] = key;
					}
				}
				if (spc_key_buff[i][1] <= 0) {
					set_flg = 1;
				}
			}
		}
		// Restart rebuilds the ring as a single entry at slot 0. Slot 0's previous [4] and [5] are
		// passed to spc_key_vect_get as the starting values, so the vector keeps accumulating
		// across restarts. The end index then becomes 1.
		if (set_flg != 0) {
			long[] vt = new long[2];
			app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			spc_key_st = spc_key_ed = 0;
			j = 0;
			spc_key_buff[j][3] = spc_key_buff[j][0] = key;
			spc_key_buff[j][1] = cnt;
			spc_key_buff[j][2] = 0;
			vt[0] = spc_key_buff[j][4];
			vt[1] = spc_key_buff[j][5];
			spc_key_vect_get(app, key, cnt, vt);
			spc_key_buff[j][4] = vt[0];
			spc_key_buff[j][5] = vt[1];
			j++;
			if (j >= 8) {
				j = 0;
			}
			spc_key_ed = j;
		}
	}
	private int key_vect_get(long key) {
		int dir = -1;
		// Pairs are tested before single bits, so 128 with 1 gives 5 rather than 2. For example 64
		// with 8 gives 7, 1 alone gives 1, and no matching bit falls back to
		// gameLibWork.jidou_muki unless that is -1.
		if (((key & 128) != 0) && ((key & 1) != 0)) {
			dir = 5;
		} else if (((key & 128) != 0) && ((key & 8) != 0)) {
			dir = 6;
		} else if (((key & 64) != 0) && ((key & 1) != 0)) {
			dir = 4;
		} else if (((key & 64) != 0) && ((key & 8) != 0)) {
			dir = 7;
		} else if ((key & 128) != 0) {
			dir = 2;
		} else if ((key & 64) != 0) {
			dir = 0;
		} else if ((key & 1) != 0) {
			dir = 1;
		} else if ((key & 8) != 0) {
			dir = 3;
		}
		if ((dir == -1) && (gameLibWork.jidou_muki != -1)) {
			dir = (int) gameLibWork.jidou_muki;
		}
		return dir;
	}
	private void spc_key_vect_get(gameSystem.GameLib app, long key, int cnt, long[] _p_vect) {
		int dir, i;
		dir = key_vect_get(key);
		// Adds cnt times the table entry for the direction to each component. With cnt 30 and a
		// row of {2, -1}, the components grow by 60 and -30. When no direction resolves, the
		// vector is unchanged.
		if (dir != -1) {
			for (i = 0; i < 2; i++) {
				long spd;
				spd = cnt;
				spd *= (long) vect_spd_tbl[dir][i];
				spd += _p_vect[i];
				_p_vect[i] = spd;
			}
		}
	}
	private gameSystem.COBWEB_CTRL pos_cobweb_ctrl_get(gameSystem.GameLib app, int x, int y) {
		// Returns the first control area whose pixel rectangle contains the point. The bounds are
		// half-open, so a point at posX + sizX lies outside.
		if (cobweb_ctrl_cnt > 0) {
			int i;
			gameSystem.COBWEB_CTRL[] _p_wctrl;
			_p_wctrl = cobweb_ctrl_work;
			for (i = 0; i < cobweb_ctrl_cnt; i++) {
				if (((((x >= _p_wctrl[i].posX) && (x < (_p_wctrl[i].posX + _p_wctrl[i].sizX))) && (y >= _p_wctrl[i].posY)) && (y < (_p_wctrl[i].posY + _p_wctrl[i].sizY)))) {
					return _p_wctrl[i];
				}
			}
		}
		return null;
	}
	private gameSystem.COBWEB_TCB pos_cobweb_tcb_get(gameSystem.GameLib app, int x, int y) {
		int i;
		gameSystem.COBWEB_CTRL[] _p_wctrl;
		gameSystem.COBWEB_TCB tcb = null;

		if (cobweb_ctrl_cnt > 0) {
			_p_wctrl = cobweb_ctrl_work;
			for (i = 0; i < cobweb_ctrl_cnt; i++) {
				if (((((x >= _p_wctrl[i].posX) && (x < (_p_wctrl[i].posX + _p_wctrl[i].sizX))) && (y >= _p_wctrl[i].posY)) && (y < (_p_wctrl[i].posY + _p_wctrl[i].sizY)))) {
					// Pixel coordinates become absolute map cells by dividing by 60. For example x
					// 250 gives cell 4, and cobweb_tcb_get then makes the cell relative to the
					// area.
					short mx = (short)(x / 60);
					short my = (short)(y / 60);
					tcb = cobweb_tcb_get(app, _p_wctrl[i], mx, my);
					break;
				}
			}
		}
		return tcb;
	}
	private gameSystem.COBWEB_TCB chr_cobweb_tcb_get(gameSystem.GameLib app, int x, int y) {
		gameSystem.COBWEB_TCB tcb = null;
		// Samples the point at the horizontal centre and bottom pixel row of the 60-pixel cell
		// starting at (x, y), instead of its top-left corner.
		x += 60 / 2;
		y += 60 - 1;
		tcb = pos_cobweb_tcb_get(app, x, y);
		return tcb;
	}
	private int cobweb_pos_chk(gameSystem.GameLib app, int x, int y) {
		int val = -1;
		gameSystem.COBWEB_TCB tcb;
		x += 60 / 2;
		y += 60 - 1;
		tcb = pos_cobweb_tcb_get(app, x, y);
		// Returns 0 only for a cell whose act is 1 and whose pattern is not -1; otherwise, and
		// outside every area, it returns -1.
		if (((tcb != null) && (tcb.act == 1)) && (tcb.ptn != -1)) {
			val = 0;
		}
		return val;
	}
	private int cobweb_chr_chk(gameSystem.GameLib app, int x, int y) {
		x += 60 / 2;
		y += 60 - 1;
		int val = -1;
		gameSystem.COBWEB_TCB tcb;
		// The lock is reset before every lookup, so a miss leaves it null. cobweb_mag_chk spares
		// only the cell recorded here, so this call must come first.
		cobweb_mag_lock = null;
		tcb = pos_cobweb_tcb_get(app, x, y);
		if (((tcb != null) && (tcb.act == 1)) && (tcb.ptn != -1)) {
			cobweb_mag_lock = tcb;
			val = 0;
		}
		return val;
	}
	private int cobweb_speed_down_chk(gameSystem.GameLib app, int x, int y) {
		x += 60 / 2;
		y += 60 - 1;
		int val = -1;
		gameSystem.COBWEB_CTRL cctrl;
		gameSystem.COBWEB_TCB tcb;
		cobweb_mag_lock = null;
		cctrl = pos_cobweb_ctrl_get(app, x, y);
		// Only areas with ptntyp 1 can report a slowdown or set the lock. Other types return -1
		// with the lock cleared.
		if ((cctrl != null) && (cctrl.ptntyp == 1)) {
			tcb = pos_cobweb_tcb_get(app, x, y);
			if (((tcb != null) && (tcb.act == 1)) && (tcb.ptn != -1)) {
				cobweb_mag_lock = tcb;
				val = 0;
			}
		}
		return val;
	}
	private int cobweb_mag_chk(gameSystem.GameLib app, int x, int y) {
		int val=-1;
		gameSystem.COBWEB_CTRL cctrl = null;
		gameSystem.COBWEB_TCB tcb;
		cctrl = pos_cobweb_ctrl_get(app, x, y);
		// Tests the raw point without the feet offset and skips timer-type areas (typ 2). Any web
		// cell found there is removed by setting its pattern to -1, except the cell held in
		// cobweb_mag_lock. The result is 0 either way.
		if ((cctrl != null) && (cctrl.typ != 2)) {
			tcb = pos_cobweb_tcb_get(app, x, y);
			if ((tcb != null) && (tcb.ptn != -1)) {
				if ((cobweb_mag_lock == null) || (cobweb_mag_lock != tcb)) {
					tcb.ptn = -1;
				}
				val = 0;
			}
		}
		return val;
	}
	private int cobweb_timer_chk(gameSystem.GameLib app, int x, int y) {
		int val=-1;
		gameSystem.COBWEB_CTRL cctrl = null;
		gameSystem.COBWEB_TCB tcb;
		cctrl = pos_cobweb_ctrl_get(app, x, y);
		// Works only in typ 2 areas, where it sets the cell timer to 1 instead of removing the
		// pattern.
		if ((cctrl != null) && (cctrl.typ == 2)) {
			tcb = pos_cobweb_tcb_get(app, x, y);
			if ((tcb != null) && (tcb.ptn != -1)) {
				tcb.timer = 1;
				val =  0;
			}
		}
		return val;
	}
	private void cobweb_draw(gameSystem.GameLib app) {
		if (cobweb_ctrl_cnt > 0) {
			gameSystem.COBWEB_CTRL[] _p_wctrl;
			_p_wctrl = cobweb_ctrl_work;
			{
				int cidx = 0;
				{
					gameSystem.COBWEB_TCB tcb;
					short ex, ey;
					short x2, y2;
					short x, y;
					short my;
					short cnt_y, cnt_x;
					short mx;
					short ptn;
					short cut_x, cut_y;
					short par;
					short zoom, altp;
					for (; cidx < cobweb_ctrl_cnt; cidx++) {
						ex = (short)((_p_wctrl[cidx].posX) + (_p_wctrl[cidx].sizX));
						ey = (short)((_p_wctrl[cidx].posY) + (_p_wctrl[cidx].sizY));
						// Skips areas that do not overlap the scroll bounds, then converts the
						// area origin to screen space. The same y / 60 value is passed to every
						// cell drawn in the area.
						if (((((_p_wctrl[cidx].posX) < app.scr_max_x) && (app.scr_min_x < ex)) && ((_p_wctrl[cidx].posY) < app.scr_max_y)) && (app.scr_min_y < ey)) {
							x = (short)((_p_wctrl[cidx].posX) - app.scr_x);
							y = (short)((_p_wctrl[cidx].posY) - app.scr_y);
							zoom = altp = 60;
							y2 = y;
							y = (short)(y / 60);
							cnt_y = 0;
							my = _p_wctrl[cidx].mapY;
							for (; cnt_y < _p_wctrl[cidx].cntY; cnt_y++) {
								// Cells are drawn only when their screen position lies between -60
								// and 960 horizontally and -60 and 640 vertically.
								if ((y2 > (-60)) && (y2 < 640)) {
									x2 = x;
									cnt_x = 0;
									mx = _p_wctrl[cidx].mapX;
									for (; cnt_x < _p_wctrl[cidx].cntX; cnt_x++) {
										if ((x2 > (-60)) && (x2 < 960)) {
											tcb = cobweb_tcb_get(app, _p_wctrl[cidx], mx, my);
											if ((tcb != null) && (tcb.ptn != -1)) {
												int _wk_ofs_y = 0;
												int _wk_ofs_x = (int) _wk_ofs_y;
												par = 100;
												// A cell with act 2 sinks by its percentage. With
												// par 40 the Y offset is 60 * 60 / 100 = 36 and the
												// X offset is 18. Otherwise a timer of 4 or more
												// shifts X by one of two cobweb_yure_tbl values
												// chosen by sysTim parity.
												if (tcb.act == 2) {
													par = (short) tcb.par;
													_wk_ofs_y = (short)(60 * (100 - par) / 100);
													_wk_ofs_x = (int)(_wk_ofs_y / 2);
												} else if ((tcb.timer) >= 4) {
													_wk_ofs_x = (int) (cobweb_yure_tbl[((app.sysTim) & 1)]);
												}
												if (_p_wctrl[cidx].ptntyp == 0) {
													// Patterns from 3 up index a sheet three cells wide,
													// so pattern 7 gives cell 4 at cut (60, 60).
													ptn = (short)((tcb.ptn) - 3);
													cut_x = (short)((ptn % 3) * 60);
													cut_y = (short)((ptn / 3) * 60);
													par = (short)(par * 1);
													SprReq(shared_data.all_img[32], x2 + _wk_ofs_x, y2 + _wk_ofs_y, cut_x, cut_y, zoom, altp, 0, 0, par, par, 0, y, 0);
												} else if (_p_wctrl[cidx].ptntyp == 1) {
													int jcnt = 7;
													int pri = 433;
													_wk_ofs_y = 0;
													_wk_ofs_x = 0;
													// ptntyp 1 draws a fixed character entry at the cell
													// origin, discarding the sink and shake offsets.
													draw_chr_sub(app, jcnt, x2 + _wk_ofs_x, y2 + _wk_ofs_y, pri, y, 100, par);
												} else {
													int jcnt = 0;
													ptn = (short)(app.image_ptn[_p_wctrl[cidx].ptntyp] & 32767);
													jcnt = chr_ptn_idx_tbl[_p_wctrl[cidx].ptntyp][1];
													// Other types draw the character pattern for that
													// ptntyp with half the sink or shake offset.
													_wk_ofs_x = (int)(_wk_ofs_x / 2);
													_wk_ofs_y = (int)(_wk_ofs_y / 2);
													draw_chr_sub(app, jcnt, x2 + _wk_ofs_x, y2 + _wk_ofs_y, ptn, y, 100, par);
												}
											}
										}
										x2 = (short)(x2 + 60);
										mx++;
									}
								}
								y2 += 60;
								my++;
							}
						}
					}
				}
			}
		}
	}
	private short cobweb_ptn_make(gameSystem.GameLib app, gameSystem.COBWEB_CTRL _p_wctrl, short mx, short my, int step) {
		gameSystem.COBWEB_TCB wl;
		gameSystem.COBWEB_TCB wr;
		gameSystem.COBWEB_TCB wu;
		gameSystem.COBWEB_TCB wd;
		short b;
		short m;
		short ptn = -1;
		b = (short)(mx - _p_wctrl.mapX);
		m = (short)(my - _p_wctrl.mapY);
		// Cells outside the area grid return -1. Neighbour lookups outside the grid return null,
		// which counts the same as a neighbour without a web (ptn_mem -1).
		if ((((b >= 0) && (b < _p_wctrl.cntX)) && (m >= 0)) && (m < _p_wctrl.cntY)) {
			short m1, m2;
			if (_p_wctrl.typ == 0) {
				m1 = (short)(app.map_data[mx][my] & 4095);
				m2 = (short)(app.map_dat_height[mx][my] & 15);
				// For typ 0 a web needs a walkable map value below atrWlk[1] and a height nibble
				// of 1. The default is 7, and neighbours' ptn_mem is read only when step is
				// nonzero.
				if ((m1 < app.atrWlk[1]) && (m2 == 1)) {
					ptn = 7;
					if (step != 0) {
						wl = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
						wr = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
						wu = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
						wd = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));
						// A missing left neighbour gives 6, or 3 if the upper one is also missing,
						// or 9 if only the lower one is missing and the map value is 42. A missing
						// right neighbour gives 8, 5 or 11 in the same way. If only the upper
						// neighbour is missing the result is 4, and if only the lower one is
						// missing on value 42 it is 10.
						if ((wl == null) || (wl.ptn_mem == -1)) {
							ptn = 6;
							if ((wu == null) || (wu.ptn_mem == -1)) {
								ptn = 3;
							} else if ((wd == null) || (wd.ptn_mem == -1)) {
								if (m1 == 42) {
									ptn = 9;
								}
							}
						} else if ((wr == null) || (wr.ptn_mem == -1)) {
							ptn = 8;
							if ((wu == null) || (wu.ptn_mem == -1)) {
								ptn = 5;
							} else if ((wd == null) || (wd.ptn_mem == -1)) {
								if (m1 == 42) {
									ptn = 11;
								}
							}
						} else if ((wu == null) || (wu.ptn_mem == -1)) {
							ptn = 4;
						} else if ((wd == null) || (wd.ptn_mem == -1)) {
							if (m1 == 42) {
								ptn = 10;
							}
						}
						// On map values 43 to 45, patterns 3 to 5 shift down to 0 to 2.
						if (((ptn >= 3) && (ptn <= 5)) && ((m1 >= 43) && (m1 <= 45))) {
							ptn = (short)(0 + ((ptn) - 3));
						}
					}
				} else if ((m1 >= app.atrWlk[8]) && (m1 < app.atrWlk[9])) {
					wu = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
					if ((wu != null) && (wu.ptn_mem != -1)) {
						ptn = 10;
					}
				} else {
					ptn = -1;
				}
			} else if ((_p_wctrl.typ == 1) || (_p_wctrl.typ == 2)) {
				m1 = (short)(app.map_data[mx][my] & 4095);
				// typ 1 and typ 2 apply the same neighbour rules, but accept map values from
				// atrWlk[21] to atrWlk[3] inclusive and ignore height.
				if ((m1 >= app.atrWlk[21]) && (m1 <= app.atrWlk[3])) {
					ptn = 7;
					if (step != 0) {
						wl = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
						wr = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
						wu = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
						wd = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));
						if ((wl == null) || (wl.ptn_mem == -1)) {
							ptn = 6;
							if ((wu == null) || (wu.ptn_mem == -1)) {
								ptn = 3;
							} else if ((wd == null) || (wd.ptn_mem == -1)) {
								if (m1 == 42) {
									ptn = 9;
								}
							}
						} else if ((wr == null) || (wr.ptn_mem == -1)) {
							ptn = 8;
							if ((wu == null) || (wu.ptn_mem == -1)) {
								ptn = 5;
							} else if ((wd == null) || (wd.ptn_mem == -1)) {
								if (m1 == 42) {
									ptn = 11;
								}
							}
						} else if ((wu == null) || (wu.ptn_mem == -1)) {
							ptn = 4;
						} else if ((wd == null) || (wd.ptn_mem == -1)) {
							if (m1 == 42) {
								ptn = 10;
							}
						}
						if (((ptn >= 3) && (ptn <= 5)) && ((m1 >= 43) && (m1 <= 45))) {
							ptn = (short)(0 + ((ptn) - 3));
						}
					}
				} else if ((m1 >= app.atrWlk[8]) && (m1 < app.atrWlk[9])) {
					wu = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
					if ((wu != null) && (wu.ptn_mem != -1)) {
						ptn = 10;
					}
				} else {
					ptn = -1;
				}
			}
		}
		return ptn;
	}
	private gameSystem.COBWEB_TCB cobweb_tcb_get(gameSystem.GameLib app, gameSystem.COBWEB_CTRL _p_wctrl, short mx, short my) {
		gameSystem.COBWEB_TCB tcb = null;
		if (_p_wctrl.tcb != null) {
			short b = (short)((mx) - (_p_wctrl.mapX));
			short m = (short)((my) - (_p_wctrl.mapY));
			if (((((b >= 0) && (b < (_p_wctrl.cntX))) && (m >= 0)) && (m < (_p_wctrl.cntY)))) {
				// Cells are stored row by row, so relative cell (b, m) is at m * cntX + b. A null
				// tcb array, or a cell outside the grid, gives null.
				tcb = _p_wctrl.tcb[(m * _p_wctrl.cntX) + b];
			}
		}
		return tcb;
	}
	private int gchr_ptn_ctrl_idx_get(gameSystem.GameLib app, int num) {
		int idx;
		gameSystem.GCHR_PTN_CTRL[] gp;
		int cidx = 0;
		idx = 0;
		gp = gchr_ptn_ctrl_work;
		// The loop runs only once, so only entry 0 is compared: the result is 0 when its num
		// matches and -1 otherwise.
		for (; idx < 1; idx++) {
			if ((gp[cidx].num) == num) {
				return idx;
			}
			cidx++;
		}
		return -1;
	}
	private int gchr_ptn_ctrl_tbl_set(gameSystem.GameLib app, int idx, int ptn_idx) {
		gameSystem.GCHR_PTN_CTRL gp;
		gp = gchr_ptn_ctrl_work[idx];
		gameSystem.PTN_DRAW pdw = gp.tbl[ptn_idx];
		int i;
		// A negative cnt ends the sequence. It sets num to -1 and returns -1, leaving ptn_idx and
		// ptn_cnt as they were.
		if (pdw.cnt >= 0) {
			gp.ptn_idx = (short)ptn_idx;
			gp.ptn_cnt = pdw.cnt;
			i = 0;
		} else {
			gp.num = -1;
			i = -1;
		}
		return i;
	}
	private void gchr_ptn_draw(gameSystem.GameLib app, int img, short[] _p_cut, int ptn, int x, int y, int pri, int alpha, int zoom) {
		short[] get_cut_w = new short[6];
		// Each pattern takes six consecutive shorts of the cut table, so pattern 2 reads elements
		// 12 to 17.
		get_cut_w[0] = _p_cut[ptn * 6];
		get_cut_w[1] = _p_cut[(ptn * 6) + 1];
		get_cut_w[2] = _p_cut[(ptn * 6) + 2];
		get_cut_w[3] = _p_cut[(ptn * 6) + 3];
		get_cut_w[4] = _p_cut[(ptn * 6) + 4];
		get_cut_w[5] = _p_cut[(ptn * 6) + 5];
		draw_chr_cut(app, img, x, y, get_cut_w[0], get_cut_w[1], get_cut_w[2], get_cut_w[3], get_cut_w[4], get_cut_w[5], pri, alpha, zoom);
	}
	private void gchr_ptn_ctrl_draw(gameSystem.GameLib app, int idx, int x, int y, int pri, int alpha, int zoom) {
		gameSystem.GCHR_PTN_CTRL gp = gchr_ptn_ctrl_work[idx];
		gameSystem.PTN_DRAW pdw = gp.tbl[gp.ptn_idx];
		int i;
		// Draws up to two layered patterns of the current frame, skipping any that are -1.
		for (i = 0; i < 2; i++) {
			int ptn = pdw.ptn[i];
			if (ptn != -1) {
				gchr_ptn_draw(app, gp.img, gp.cut, ptn, x, y, pri, alpha, zoom);
			}
		}
		// Each draw call uses one tick of the frame. When the count reaches 0 the next table entry
		// is loaded, so timing depends on this being called once per frame.
		gp.ptn_cnt--;
		if (gp.ptn_cnt <= 0) {
			if (gchr_ptn_ctrl_tbl_set(app, idx, (gp.ptn_idx) + 1) == -1) {
			}
		}
	}
	private void mini_map_png_set(gameSystem.GameLib app, int mapNum) {
		int i;
		app.mini_map_png_act = 0;
		if (app.scr_flg[37] != 0) {
			// The table ends at a first column of -1. Nothing is looked up unless scr_flg[37] is
			// set, and mini_map_png_act stays 0 when no row matches mapNum.
			for (i = 0; mini_map_png_data_tbl[i][0] != -1; i++) {
				if (mini_map_png_data_tbl[i][0] == mapNum) {
					int tblNo = mini_map_png_data_tbl[i][1];
					app.mini_map_png_px = mini_map_png_data_tbl[i][2];
					app.mini_map_png_py = mini_map_png_data_tbl[i][3];
					// Width and height come from the already loaded image 1, so that image must be
					// in place before this runs.
					app.mini_map_png_w = (short)(Iget_image_width(shared_data.all_img[1]) * 1);
					app.mini_map_png_h = (short)(Iget_image_height(shared_data.all_img[1]) * 1);
					app.mini_map_png_siz = mini_map_png_size_tbl[tblNo];
					app.mini_map_png_act = 1;
					break;
				}
			}
		}
	}
	private void mini_map_png_clr(gameSystem.GameLib app) {
		app.mini_map_png_act = 0;
		Iimage_free(1);
	}
	private void mini_map_png_draw(gameSystem.GameLib app) {
		int x, y;
		// Centres the image on the screen; the position and frame are drawn relative to that same
		// origin.
		x = (screen_width - app.mini_map_png_w) / 2;
		y = (screen_height - app.mini_map_png_h) / 2;
		SprReq(shared_data.all_img[1], x, y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
		mini_map_pos_draw(app, x, y);
		mini_map_waku_draw(app, x, y, app.mini_map_png_w, app.mini_map_png_h);
	}
	private void game_map_show_init(gameSystem.GameLib app) {
		mini_map_png_set(app, app.mapNum);
		mini_map_obj_pos_set(app, app.scr_hensu[3708], app.scr_hensu[3709], app.scr_hensu[3710]);
		// Pixel-size setup is skipped when a prebuilt map image was found. Otherwise maps wider or
		// taller than 20 cells get double zoom and double size.
		if (app.mini_map_png_act != 0) {
			return;
		}
		int mapWidth, mapHeight;
		int zoom = 3;
		int siz = 20;
		mapWidth = (app.scr_max_x - app.scr_min_x) / 60;
		mapHeight = (app.scr_max_y - app.scr_min_y) / 60;
		if (mapWidth > 20 || mapHeight > 20) {
			zoom *= 2;
			siz *= 2;
		}
		app.mini_map_zoom = (short)zoom;
		app.mini_map_put_w = app.mini_map_put_h = (short)siz;
	}
	private void game_map_show(gameSystem.GameLib app) {
		shared_data.sys_2d_ofs_x = shared_data.sys_2d_ofs_y = 0;
		if (app.mini_map_png_act != 0) {
			mini_map_png_draw(app);
			return;
		}
		int mp_w, mp_h;
		int drw_w,  drw_h;
		int drw_x, drw_y;
		mp_w = app.mini_map_put_w;
		mp_h = app.mini_map_put_h;
		// Both cases give the same drawn size: 20 * 60 / 3 and 40 * 60 / 6 are both 400, so the
		// map sits at (280, 120) on the 960 by 640 screen.
		drw_w = (int)(mp_w) * 60 / (int) app.mini_map_zoom;
		drw_h = (int)(mp_h) * 60 / (int) app.mini_map_zoom;
		drw_x = (960 - drw_w) / 2;
		drw_y = (640 - drw_h) / 2;
		mini_map_write(app, drw_x, drw_y, mp_w, mp_h);
		mini_map_waku_draw(app, drw_x, drw_y, drw_w, drw_h);
	}
}
