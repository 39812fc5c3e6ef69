/*
 * Helpers for the message script. They restore the player's position after a warp, mark events as
 * run, set text speed from save data, find free top-message slots and split message strings around
 * T(...), %...) and %...% markers. All of them read and write state held on the shared GameLib
 * object.
 */
using System;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


//メッセージスクリプト管理
public partial class gameSystem
{

// MAP -----------------------------------------------------------------------


	//一つ前のマップに行く適正位置が指定してあるかチェック


	private void mes_worp_chk(GameLib app)
	{
		// If the warp target is map 207 or the current map and flag 1600 is clear, the player goes
		// back to the stored warp position. Otherwise the player is placed at the point held in
		// scr_hensu[260].
		if (app.mes_worp_flg != 0) {
			if (app.worpMap == 207 || app.worpMap == app.mapNum) {
				if (app.scr_flg [1600] == 0) {
					chara_worp (app, (short)app.worpPosX, (short)app.worpPosY, app.worpMuki);

					//洞窟からの帰還処理
					if (app.scr_flg [53] == 2) {		//聖堂から脱出中(帰還してきた場合　0, 脱出してきた場合　1,　何らかの理由で脱出して帰還した場合　2

						efe_set (app, 11, 4, 9998, 9998, 0);

						app.scr_flg [53] = 0;
					}
					if (app.scr_hensu[88] != -1) {
						map_bgm_req_set(app);
					}

				} else { 
					//チャートリアルはこちらの処理に行く -- 2015-07-24 ----
					set_map_pos(app, app.scr_hensu [260]);
					app.scr_hensu [6] = 6;		//昼に戻す

					if (app.scr_flg [71] == 0) {
						app.map_name_cancel = 1;
					}
					app.worp_name_bk = -1;
					app.worp_bit_bk = -1;
				}

			} else {
				//スタートとロードのポイントのマップが異なるときはスタート点へ
				set_map_pos(app, app.scr_hensu [260]);

				app.scr_hensu [6] = 6;		//昼に戻す

				if (app.scr_flg [71] == 0) {
					app.map_name_cancel = 1;
				}
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;

			}
			// Clearing the flag here means each requested warp check runs only once.
			app.mes_worp_flg = 0;
		}
	}


	// テーブルに存在するかチェック
	// 存在する場合　false を返す
	private bool flg_eve_sys_set_chk (GameLib app, int eve)
	{
		// Only events 0 to 169 can pass, so the flag written is within scr_flg[230..399]. Event 5,
		// for example, sets scr_flg[235].
		if (eve >= 0 && eve < 170) {
			for (int i = 0; i < flg_eve_sys_set_cancel_tbl.Length; i++) {
				if (eve == flg_eve_sys_set_cancel_tbl [i]) {
					return false;
				}
			}
		} else {
			return false;
		}
		return true;
	}


	//会話以外の実行時にフラグを立てる
	private void flg_eve_sys_set (GameLib app, int eve)
	{
		if (flg_eve_sys_set_chk (app, eve)) {
			app.scr_flg [230 + eve] = 1;
		}
	}


	private void txt_spd_chg(GameLib app)
	{
		//セーブ領域の情報から文字スピードセット
		if (app.sys_save[6] == 1) {
			// Any value of sys_save[6] other than 0 or 1 leaves the current speed unchanged.
			app.scr_msg_cnt_add = 10;		//速い
		} else if (app.sys_save[6] == 0) {
			app.scr_msg_cnt_add = 5;	//遅い
		}
	}


	private int get_top_msg_idx(GameLib app)
	{
		int i;
		int ret_idx = -1;
		// A row is free when its first entry is 9999. The search covers only the first KEY_DIR_16
		// rows and returns -1 when none is free.
		for (i = 0; i < KEY_DIR_16; i++) {
			if (app.top_msg_tbl[i][0] == 9999) {
				ret_idx = i;
				break;
			}
		}
		return ret_idx;
	}


	private int get_top_msg_idx2(GameLib app)
	{
		int i;
		int ret_idx = -1;
		for (i = 0; i < KEY_DIR_16; i++) {
			// In this table an empty string marks a free slot.
			if (app.top_msg[i].Length <= 0) {
				ret_idx = i;
				break;
			}
		}
		return ret_idx;
	}

// メッセージウィンドウ用２ -- 2015-07-16 ----
// msg の T( ... ) より後ろの文字列を空いているトップメッセージに格納する

	private void del_msg_com(GameLib app, string msg)
	{
		int i, j, idx;
		string msg_wk = msg;

		int cnt = msg.Length;
		// If there is no "T(", i ends at cnt and the next loop does nothing.
		for (i = 0; i < cnt; i++) {
			if (msg_wk [i] == 'T' && i + 1 < cnt && msg_wk [i + 1] == '(') {
				break;
			}
		}

		int flg = 0;
		for (; i < cnt; i++) {
			// Only the first ')' at or after "T(" is used. For "xT(3)abc", "abc" goes into the
			// first free slot. If no slot is free, the text is dropped.
			if (flg == 0 && msg_wk [i] == ')') {
				if (i < cnt) {
					idx = get_top_msg_idx2 (app);
					if (idx >= 0) {
						app.top_msg [idx] = msg.Substring (i + 1);
					}
				}
				flg = 1;
			}
		}
	}

	private void del_msg_str(GameLib app, StringBuilder ret_msg, string msg)
	{
		int i, j;
		int cnt;
		String wk_msg;

		cnt = msg.Length;
		wk_msg = "";
		j = 0;
		// Only the %...) runs are copied, brackets included, and the rest is dropped. "a%b(1)c"
		// yields "%b(1)". An unclosed run copies to the end.
		for (i=0; i<cnt; i++) {
			if ( msg[i] == '%' ) {
				for ( ; i<cnt; i++) {	//for 1 

					ret_msg.Append(msg.Substring(i, 1));

					if (msg[i] == ')') {  //  )を入れた場合がある  //
						break;		//  for 2 を抜ける
					}
				}
			}
		}
	}




	private void del_com_str(GameLib app, StringBuilder ret_msg, StringBuilder ret_msg2, string msg)
	{
		int i, j;
		int cnt;
		String wk_msg;

		cnt = msg.Length;
		wk_msg = "";
		j = 0;
		// ret_msg gets the text with each %...% removed, while ret_msg2 keeps the inner text and
		// the opening '%'. "ab%x%c" gives "abc" and "ab%xc".
		for (i = 0; i < cnt; i++) {
			if ( msg [i] == '%' ) {
				ret_msg2.Append(msg.Substring(i, 1));
				i++;

				for ( ; i<cnt; i++) {	//for 1 
					if (msg[i] == '%') {  //  閉じの%まで進んだ  //
						break;		//  for 2 を抜ける
					}
					ret_msg2.Append(msg.Substring(i, 1));
				}
			}else{
				ret_msg.Append(msg.Substring(i, 1));
				ret_msg2.Append(msg.Substring(i, 1));
			}
		}

	}
}
