/*
 * Runs the in-game tweet prompt, downloads and checks data files, and reloads resources when the
 * map changes. twitter_ctrl and twitter_draw share twitter_req_stat (0 closed, 1 opening
 * animation, 2 waiting for a choice), twitter_sel_idx and twitter_req_mode. On a confirmed choice,
 * twitter_ctrl grants points with kakin_point_add and opens a Twitter intent URL through
 * twitter_url_req. coroutine_map_res_read spreads a map reload over many frames, running a GC and
 * asset unload before each yield and using coroutine_pha to mark its progress. The download
 * coroutines fetch a hash file and then its data file with timeouts, and report the outcome in
 * data_download_end_flg: 1 saved, 2 network error or timeout, 3 write or read failure.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;


public partial class gameSystem
{
	//==============================================================================
	//! @brief 	ランプの魔王ツイッター処理
	//! @param	app		GameLibのポインタ
	//!	@retval	なし
	//!	@note	ランプの魔王ツイッター処理
	//==============================================================================
	private void twitter_ctrl(GameLib app)
	{
		// pad_trg_flg forces the confirm branch when a shortcut button picked the choice directly.
		// reset_req is 0 to keep the dialog open, 1 to close it without tweeting and 2 to close it
		// and tweet.
		int	pad_trg_flg = 0;
		int reset_req = 0;
		string buff;
		string[] button_tbl = {
			"１０００００００",
			"５０００００００",
			"１００００００００",
			"２００００００００"
		};
		// Points for modes 4 to 7, indexed by mode minus 4; for example mode 6 gives anp_add[2] =
		// 15. twitter_draw holds the same table, so the amount shown matches the amount granted.
		int[] anp_add = {
			5,
			10,
			15,
			20,
		};

		// Key sprites are hidden while the dialog runs outside the menu and are shown again when
		// it closes.
		if(app.mnuFlg == 0)
		{
			shared_data.key_spr_not_draw = 1;
		}

		// Every call ends by zeroing all pad and key fields, so each input is read only once and
		// does not reach whatever runs after the dialog.
		switch(twitter_req_stat)
		{
			// Opening phase: after five calls it switches to state 2, and twitter_draw uses the
			// same counter to grow the window.
			case 1:
				twitter_req_time ++;
				if(twitter_req_time >= 5)
				{
					twitter_req_stat = 2;
				}
			break;

			case 2:
				//wiimote
				if(((app.joyCnt & 0x4c9) == 0) && ((app.joyTrg & 0xc000) != 0))
				{
					// This fires only when none of the 0x4c9 bits are held and a 0xc000 trigger is
					// present. get_sc_key_idx turns that trigger into a selection index, and
					// pad_trg_flg then confirms it as if select had been pressed.
					twitter_sel_idx = get_sc_key_idx(app.joyTrg & 0xc000);
					pad_trg_flg = 1;
				}

				// SOFT1 always closes the dialog without tweeting, whatever is selected.
				if(((app.joyTrg & ((long)gameSystem._KEY_DIR_SOFT1)) != 0))
				{
					snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					reset_req = 1;
				}
				else if(((app.joyTrg & ((long)gameSystem._KEY_DIR_SELECT)) != 0) || (pad_trg_flg != 0))
				{
					snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					reset_req = 1;
					// Index 0 is the first (left) button. Any other index confirms the tweet.
					if(twitter_sel_idx != 0)
					{
						reset_req = 2;
					}
				}
				else if((app.joyCnt & 0xc0) != 0)
				{
					snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
					// (idx + 1) & 1 toggles between the two buttons: 0 becomes 1, and 1 becomes 2
					// & 1 = 0.
					twitter_sel_idx = (twitter_sel_idx + 1) & 1;
				}
				if(reset_req >= 1)
				{
					// State 0 ends the dialog; neither twitter_ctrl nor twitter_draw does anything
					// in that state.
					twitter_req_stat = 0;
					if(app.mnuFlg == 0)
					{
						shared_data.key_spr_not_draw = 0;
					}

					//あんぐるグリモア
					if(reset_req == 2)
					{
						if(twitter_req_mode == 0)
						{	//メニューからのツイート
							// A tweet from the menu pays only once a day. Because the mode
							// argument is 1, daily_chk also stores today's date when it returns
							// nonzero.
							if(daily_chk(app, 1) != 0)
							{
								kakin_point_add(app, 10);
							}
							// The map name comes from map_str, indexed by scr_hensu[260], the same
							// index map_name_chk uses on map entry.
							buff = string.Format("【エンシェントハンター】ただいま{0}を冒険中！", map_str[app.scr_hensu[ 260 ]]);
							twitter_url_req(app, buff, "皆もKEMCOの超豪華『無料』ファンタジーRPG「エンシェントハンター」で遊ぼう！ #PRIRITEC #エンシェントハンター ");
						}
						else if(twitter_req_mode == 1 || twitter_req_mode == 2)
						{	//1等リエルカ、リエルカ
							kakin_point_add(app, 10);
							// Mode 1 picks gatya_rare_str_tbl[3] and mode 2 picks [4], matching
							// the text twitter_draw showed.
							buff = string.Format("【エンシェントハンター】生成釜に挑戦で{0}を獲得したよ！",
								gatya_rare_str_tbl[(twitter_req_mode - 1) + 3]);
							twitter_url_req(app, buff, "皆もKEMCOの超豪華『無料』ファンタジーRPG「エンシェントハンター」で遊ぼう！ #PRIRITEC #エンシェントハンター ");
						}
						else if(twitter_req_mode == 3)
						{	//SR以上以上10回以上
							// The reward scales with gatya_rare_cnt; for example 12 hits give 120
							// points, the same figure twitter_draw shows as gatya_rare_cnt * 10.
							kakin_point_add(app, 10 * app.gatya_rare_cnt);
							buff = string.Format("【エンシェントハンター】生成釜に挑戦でSUPER RARE以上が{0}回当たったよ！",
															get_str_large_num(app, app.gatya_rare_cnt, 1));
							twitter_url_req(app, buff, "皆もKEMCOの超豪華『無料』ファンタジーRPG「エンシェントハンター」で遊ぼう！ #PRIRITEC #エンシェントハンター ");
						}
						else if(twitter_req_mode >= 4 && twitter_req_mode <= 7)
						{
							// Modes 4 to 7 map to scr_flg[223..226] and sys_save[77..80]. For
							// example, mode 5 sets scr_flg[224] = 2 and sys_save[78] = 1, grants
							// 10 points and uses button_tbl[1]. The save entry is written to
							// storage before the URL opens.
							app.scr_flg[223 + twitter_req_mode - 4] = 2;
							kakin_point_add(app, anp_add[twitter_req_mode - 4]); 
							app.sys_save[77 + twitter_req_mode - 4] = 1;
							data_idx_save(app, app.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON);
							buff = string.Format("【エンシェントハンター】億千万の帰郷で受付嬢に{0}のダメージを与えたよ！",
															button_tbl[twitter_req_mode - 4]);
							twitter_url_req(app, buff, "皆もKEMCOの超豪華『無料』ファンタジーRPG「エンシェントハンター」で遊ぼう！ #PRIRITEC #エンシェントハンター ");
						}
					}
					else
					{
						if(twitter_req_mode >= 4 && twitter_req_mode <= 7)
						{
							// Declining resets the same scr_flg slot to 0 instead of 2.
							app.scr_flg[223 + twitter_req_mode - 4] = 0;
						}
					}
				}
				break;
		}
		//------------------------------------------------------------
		// キークリア
		//------------------------------------------------------------
		app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0;
	}

	//===========================================================================
	//!		@brief		ツイート処理描画
	//!		@param		app		GameLibのポインタ
	//!		@retval		なし
	//-------------------------------------------------------------
	private void twitter_draw(GameLib app)
	{
		int i, c, cw;
		int px0, py0, px1, py1, px2, py2;
		string[] select_name = {
			"やめる",
			"つぶやく"
		};
		string[] button_tbl = {
			"１０００００００",
			"５０００００００",
			"１００００００００",
			"２００００００００"
		};
		int[] anp_add = {
			5,
			10,
			15,
			20,
		};
		string buff;

		switch(twitter_req_stat)
		{
			case 1:
				// Dims the whole 960x640 screen behind the window.
				fillRectRGB(0, 0, 960, 640, unchecked ((int)0xb2000000), 0, 1);
				if(twitter_req_time < 5)
				{
					// The window grows from its centre (480, 283) by 20% per frame. At frame 2 it
					// is 359*2*2*20/100 = 287 wide, with x = 480 - 143 = 337. At frame 5 it
					// reaches the fixed 121, 143, 718x280 used below.
					window_draw(app,	 480 - ((359 * twitter_req_time * 20/ 100) ),
								283 - ((140 * twitter_req_time * 20/ 100) ), 
								 359 * 2 * twitter_req_time * 20/ 100 ,
								 140 * 2 * twitter_req_time * 20/ 100  ,
								0x80, 2, 100);
				}
				else
				{
					window_draw(app,	 121, 143, 718, 280, 0x80, 2, 100);
				}
				break;
			case 2:
				fillRectRGB(0, 0, 960, 640, unchecked ((int)0xb2000000), 0, 1);
				window_draw(app,	 121, 143, 718, 280, 0x80, 2, 100);
				__setColor(app, 0x00ffffff);
				setShadowColor(app, 0x000000);

				// cw is the line spacing and c is the y of the first text line; every line is
				// drawn centred at x 480 with alignment 9.
				cw = 30;
				c = 172;

				if(twitter_req_mode == 0)
				{
					drawString_sub(app,	"ツイッターで冒険の内容を皆とシェアしてみませんか？", 480, c, 9);
					drawString_sub(app,	"メニューからのツイートで、貴重なアイテムの購入に", 480, c + (cw * 2), 9);
					drawString_sub(app,	"使えるＡＮＰが１日１０ポイントもらえます！", 480, c + (cw*3), 9);
				}
				else if(twitter_req_mode == 1 || twitter_req_mode == 2)
				{
					drawString_sub(app,	"おめでとうございます！", 480, c, 9);
					buff = string.Format("{0}を獲得しました！", gatya_rare_str_tbl[(twitter_req_mode - 1) + 3]);
					drawString_sub(app,	buff, 480, c + cw, 9);
					drawString_sub(app,	"結果をツイートすることで、貴重アイテムの購入に", 480, c + (cw*3), 9);
					drawString_sub(app,	"使えるＡＮＰが１０ポイントもらえます！", 480, c + (cw*4), 9);
				}
				else if(twitter_req_mode == 3)
				{
					drawString_sub(app,	"おめでとうございます！", 480, c, 9);
					buff = string.Format("ＳＵＰＥＲ ＲＡＲＥ以上が合わせて{0}回、"
						+ "当たりました！", get_str_large_num(app, app.gatya_rare_cnt, 1));
					drawString_sub(app,	buff, 480, c + (cw*1), 9);
					drawString_sub(app,	"結果をツイートすることで、貴重アイテムの購入に", 480, c + (cw*3), 9);
					buff = string.Format("使えるＡＮＰが{0}ポイントもらえます！",
							get_str_large_num(app, app.gatya_rare_cnt * 10, 1));
					drawString_sub(app,	buff, 480, c + (cw*4), 9);
				}
				else if(twitter_req_mode >= 4 && twitter_req_mode <= 7)
				{
					drawString_sub(app,	"おめでとうございます！", 480, c, 9);
					buff = string.Format("受付嬢に{0}のダメージを与えました！", button_tbl[twitter_req_mode - 4]);
					drawString_sub(app,	buff, 480, c + cw, 9);
					drawString_sub(app,	"結果をツイートすることで、貴重アイテムの購入に", 480, c + (cw*3), 9);
					buff = string.Format("使えるＡＮＰが{0}ポイントもらえます！",
							get_str_large_num(app, anp_add[twitter_req_mode - 4], 1));
					drawString_sub(app,	buff, 480, c + (cw*4), 9);
				}

				drawString_sub(app,	"※ツイッター連携を使用しない場合、オプション画面で", 480, c + (cw*6), 9);
				drawString_sub(app,	"設定を切り替えられます。", 480, c + (cw*7), 9);

				// Draws two buttons 312 pixels apart, at x 170 and 482. A button is highlighted
				// (py0 4, bit 0x4000, yellow text) only when it is the selected one and
				// sys_save[31] is nonzero.
				for(i = 0; i < 2; i++)
				{
					__setColor(app, 0x00ffffff);
					py0 = 0;
					py1 = 0x10;
					py2 = 100;
					if(i == twitter_sel_idx && app.sys_save[31] != 0)
					{
						py0 = 4;
						py1 |= 0x4000;
						__setColor(app, 0x00ffff00);
					}					
					draw_win_cur_area(app, 170 + (i * 312), 426, 310, 70, py1, py0, py2, 14 + i);
					drawString_sub(app,	select_name[i], 325 + (i * 312), 450, 9);
				}
				menu_ckpt_item_draw(app, 0, 436 * 2, 273 * 2, 2, 0, 8);
				break;
		}
	}

	//==============================================================================
	//! @brief 	ツイート投稿用のURLを開く
	//! @param	app		GameLibのポインタ
	//!	@param	para	投稿文
	//!	@retval	なし
	//==============================================================================
	private void twitter_url_req(GameLib app, params string[] para)
	{
		// {0} receives the already-escaped post text, so the template itself is not escaped.
		string URL_TWITTER = "https://twitter.com/intent/tweet?&text={0}";
		System.Text.StringBuilder buff = new System.Text.StringBuilder();
		string req;

		//投稿文を作成
		for(int i = 0; i < para.Length; i++)
		{
			// Each part is escaped on its own, and the parts are joined with %0a, an escaped line
			// feed. Appending the separator after escaping keeps it from being escaped twice. For
			// example, parts "A" and "B" become A%0aB, followed directly by the escaped link.
			if(i > 0) buff.Append("%0a");
			buff.Append(WWW.EscapeURL(para[i]));
		}
		// URL追加
		if(japan)
		{
			buff.Append(WWW.EscapeURL("http://short.example/j/j6vLb"));
		}
		else
		{
			buff.Append(WWW.EscapeURL("http://short.example/j/j6vLb"));
		}

		//URLを作成
		req = string.Format(URL_TWITTER, buff.ToString());

		// Hands the finished intent URL to the platform to open; nothing is posted from inside the
		// game.
		Application.OpenURL(req);
	}
	
	/// <summary>
	/// Returns 1 when no date is stored (year 0) or when at least one whole day has passed since
	/// midnight of the stored date. For example, stored day 10 and now day 11 at 00:30 gives a span
	/// of 1 day and 30 minutes, so Days = 1. A nonzero mode also stores today's date: the year as 2
	/// bytes at offset 73, the month at 75 and the day at 76. It then saves sys_save.
	/// </summary>
	private int daily_chk(GameLib app,int mode)
	{
		int y,mo,day,daily_flg,yy2,mo2,day2;
		System.DateTime today = System.DateTime.Now;
		
		y = today.Year;
		mo = today.Month;
		day = today.Day;
		daily_flg = 0;
		yy2 = (int)bdat_get( app, app.sys_save, 73, 2);
		mo2 = (int)app.sys_save[75];
		day2 = (int)app.sys_save[76];
		if(yy2 != 0)
		{
			var d1 = new System.DateTime(yy2, mo2, day2);
			var span = today - d1;
			if(span.Days >= 1)
			{
				daily_flg = 1;
			}
		}
		else
		{
			daily_flg = 1;
		}
		
		if((daily_flg != 0 ) && (mode != 0))
		{
			bdat_set( app, app.sys_save, 73, (short)(y & 0xffff), 2);
			app.sys_save[75] = (sbyte)mo;
			app.sys_save[76] = (sbyte)day;
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}
		return daily_flg;
	}

	//############################################################################
	//! @brief マップ遷移時のコールチン
	//! 	@param	なし
	//! 	@retval	ステータス
	//! 	@note マップ切り替え時にリソースを読み込み直す
	//############################################################################
	public IEnumerator coroutine_map_res_read(GameLib app)
	{
		//-----------------------------------------------------
		//リソースの開放
		//-----------------------------------------------------
		System.GC.Collect();
		// Each step of the reload is followed by this collect, wait-for-finalizers, collect,
		// unload-assets sequence and a yield. This spreads the work and the freeing of memory over
		// separate frames.
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		yield return 0;
		//-----------------------------------------------------
		//マップ切り替え時の再読み込み
		//-----------------------------------------------------
		if(coroutine_pha == 1)
		{
			// A full reload happens only when the field or plane in scr_hensu[299]/[300] differs
			// from the loaded one. Otherwise the fonts are rebuilt only if map_op_del_flg says
			// they were freed.
			if((app.fldNum != app.scr_hensu[299]) || (app.plaNum != app.scr_hensu[300]))
			{
				if(app.scr_hensu[299] <= 0)
				{
					/* 対戦マップの指定 */
					app.map_put_size_x = (short)((screen_width + (60 - 1)) / 60);
					app.map_put_size_y = (short)((screen_height + (60 - 1)) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + (60 - 1)) / 60);
					app.mini_map_put_size_x = 24;
					app.mini_map_put_size_y = 24;
				}
				else
				{
					/* 対戦マップの指定 */
					app.map_put_size_x = (short)((screen_width + (60 - 1)) / 60);
					app.map_put_size_y = (short)((screen_height + (60 - 1)) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + (60 - 1)) / 60);
					app.mini_map_put_size_x = 48;
					app.mini_map_put_size_y = 48;
				}

				//-------------------------------
				//動く床判定のリセット
				//-------------------------------
				mov_yuka_chk_init(app);
				//エンカウント見た目阻止
				app.enco_chk_flg = 0;
				//---------------------------------------
				//マップの差し替え
				//---------------------------------------
				gctrl_map_png_set(app, app.scr_hensu[299],
								app.scr_hensu[300]);

				//---------------------------------------
				//リソースの開放
				//---------------------------------------
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();

				yield return 0;
		
				//---------------------------------------
				//敵パーティデータの読み込み
				//---------------------------------------
				map_emy_tbl_get(app, app.scr_hensu[299],
										app.scr_hensu[300]);
				
				//--------------------------
				//マップフィールドIDの更新
				//--------------------------
				app.fldNum = (sbyte)app.scr_hensu[299];
				// fldNum and plaNum are updated only after the new map and enemy tables are set,
				// so the comparison above sees the new map as loaded.
				app.plaNum = (sbyte)app.scr_hensu[300];

				//---------------------------------------
				//リソースの開放
				//---------------------------------------
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();

				yield return 0;

				//---------------------------------------
				//マップ全体用フォントの設定
				//---------------------------------------
				if(app.scr_hensu[299] <= 0)
				{
					// A field of 0 or less uses font size 32; other fields use 64. The same rule
					// is repeated in the unchanged-map branch.
					char_font_set(app, 32);
				}
				else
				{
					char_font_set(app, 64);
				}

				app.map_op_del_flg = false;
			}
			else
			{
				//---------------------------------------
				//マップ全体用フォントの設定
				//---------------------------------------
				if(app.map_op_del_flg)
				{
					if(app.scr_hensu[299] <= 0)
					{
						char_font_set(app, 32);
					}
					else
					{
						char_font_set(app, 64);
					}

					app.map_op_del_flg = false;
				}
			}
			//---------------------------------------
			//リソースの開放
			//---------------------------------------
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();

			yield return 0;

			//---------------------------------------
			//共有インスタンスのイメージ再読み込み
			//---------------------------------------
			image_ptn_set_name_png(app, "set", 0, null, -1, 2, 120);

			//---------------------------------------
			//リソースの開放
			//---------------------------------------
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();

			yield return 0;

			//---------------------------------------
			//ローカルインスタンスのイメージセット
			//---------------------------------------
			image_ptn_set_name_png(app, "set1", 12, null, -1, 20, 120);
			
			//---------------------------------------
			//リソースの開放
			//---------------------------------------
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();

			yield return 0;

			//-------------------------------
			//画像の再設定
			//-------------------------------
			map_chr_img_set2(app, app.scr_hensu[299]);

			//---------------------------------------
			//リソースの開放
			//---------------------------------------
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();

			yield return 0;
		}
		//-------------------------------

		coroutine_pha = 2;
		
		//-----------------------------------------------------
		//GCHR管理ツールの初期化
		//-----------------------------------------------------
		app.mapNum = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
		gctrl_gchr_init(app);
		
		//-----------------------------------------------------
		//GCHRの初期化
		//-----------------------------------------------------
		gchr_init(app);
		
		//---------------------------------------
		//リソースの開放
		//---------------------------------------
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		yield return 0;

		//---------------------------------------
		//スクリプトの読み込み
		//---------------------------------------
		
		string scFile = string.Format("{0}_{1:D3}", "mstr", 0);		//共通スクリプト
		// The common script "mstr_000" is read first. The field script is appended right after it
		// at offset scSize; for example field 2 reads "mstr_003". scr_init then covers the
		// combined length.
		int scSize = file_read(scFile, app.scr_data, 0, app.scr_data.Length);

		//---------------------------------------
		//リソースの開放
		//---------------------------------------
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		yield return 0;

		scFile = string.Format("{0}_{1:D3}", "mstr", app.scr_hensu[299] + 1);
		scSize += file_read(scFile, app.scr_data, scSize, app.scr_data.Length);

		scr_init(app, 0, scSize);
		app.scr_hensu[  0] = 3;		//スクリプトの実行開始

		//-------------------------------------------
		//演出管理初期化
		//-------------------------------------------
		effect_work_init();

		//-------------------------------
		//飛行船検知処理
		//-------------------------------
		app.air_ship_ofy = 0;
		app.air_ship_addy = 0;
		// An airship arrival is handled only on fields 0 or below. It raises the draw offset by
		// 96, records the airship type in scr_flg[37] and clears the arrival flags.
		if(app.scr_flg[62] != 0)
		{
			if(app.scr_hensu[299] <= 0)
			{
				app.air_ship_ofy = 96;
				app.scr_flg[62] = 0;
				app.scr_flg[37] = (sbyte)airship_typ_get(app);
				app.scr_flg[58] = 0;
				if(app.scr_flg[53] == 3)
				{
					efe_set(app, 11, 4, 9998, 9998, 0);
					app.scr_flg[53] = 0;
				}
			}
		}
	
		// When continuing, airship types 2 and 5 keep the 96-pixel offset, and a pending
		// scr_flg[60] suppresses the map name display.
		if(app.continue_flg != 0)
		{
			if((app.scr_flg[37] == 2) || (app.scr_flg[37] == 5))
			{
				app.air_ship_ofy = 96;
			}
			if(app.scr_flg[60] != 0)
			{
				app.map_name_cancel = 1;
			}
		}

		//---------------------------------------
		//リソースの開放
		//---------------------------------------
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		yield return 0;

		//***************************
		//作業変数初期化
		//***************************
		if(app.continue_flg == 0)
		{
			// A fresh entry clears scr_hensu[100..119]. When niku_reset_cancel_flg is set, slots
			// 100 and 101 are kept; that flag is cleared near the end of this coroutine.
			int i;
			for(i=0;i<20;i++)
			{
				if(app.niku_reset_cancel_flg != 0)
				{
					if(i < 2)
					{
						continue;
					}
				}
				app.scr_hensu[100+i] = 0;
			}
			app.encounter_init_flg = 1;
			app.scr_hensu[ 763] = 0;
			
			sp_chr_init(app);
		}
		else
		{
			// When continuing with scr_hensu[310] and [1094] both zero and scr_hensu[1106] between
			// 0 and 3, slot 310 gets a random value from 1 to 4 for a non-negative srnd result.
			if((app.scr_hensu[310] == 0) && (app.scr_hensu[1094] == 0) &&
				(app.scr_hensu[1106] >= 0) && ((app.scr_hensu[1106] + 1) < 5))
			{
				app.scr_hensu[310] = (short)((srnd(app) % 4) + 1);
			}
		}

		//---------------------------------------
		//リソースの開放
		//---------------------------------------
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		yield return 0;

		app.scr_hensu[261] = 0;
		app.mnuFlg  = 0;
		app.selMnu  = 0;
		app.map_rewrite_flg = 1;
		app.joy_wait = 8;
		app.map_effect_mode = 0;
		app.null_parts_map_num = app.scr_hensu[299];

		//---------------------------
		//ヌルパーツロードのチェック
		//---------------------------
		int idx = app.scr_hensu[300];
		app.OldmapNum = app.mapNum;
		// Only the low four bits of the plane are used to pick the per-map tables below.
		idx &= 0x000f;

		//-------------------------------
		//画像アトリビュート格納
		//-------------------------------
		gctrl_map_ptn_tbl_get(app, app.scr_hensu[299], idx);
		
		//-------------------------------
		//画像拡張アトリビュート格納
		//-------------------------------
		map_ex_ptn_tbl_get(app, app.scr_hensu[299], idx);
		
		//-------------------------------
		//スクロールセット
		//-------------------------------
		app.scr_min_x = app.scr_min_y = 0;
		// Scroll limits are in pixels, at 60 per cell; for example a 40x30 map gives 2400x1800.
		app.scr_max_x = app.map_size_x * 60;
		app.scr_max_y = app.map_size_y * 60;

		//---------------------------------------
		//リソースの開放
		//---------------------------------------
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		yield return 0;

		// When scr_hensu[290] is nonzero the screen is split into two views, each half the width.
		// With 16 columns each view gets (16 + 1) / 2 = 8, and the second view starts at x =
		// screen_width / 2.
		if(app.scr_hensu[290] == 0)
		{
			//通常
			gctrl_v2_scr_data_set(app, 0,app.scr_hensu[3701],0,0,((short)((screen_width + (60 - 1)) / 60)),((short)((screen_height + (60 - 1)) / 60)),
								screen_width, screen_height);
			//範囲設定
			gctrl_v2_scr_stop_set(app, 0,app.scr_min_x,app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}
		else
		{
			//分割
			v2_scr_cnt_set( app, 1);

			gctrl_v2_scr_data_set(app, 0,0,0,0,((((short)((screen_width + (60 - 1)) / 60) + 1) / 2)),((short)((screen_height + (60 - 1)) / 60)),
							screen_width / 2, screen_height);
			//範囲設定
			gctrl_v2_scr_stop_set(app, 0,app.scr_min_x,app.scr_min_y, app.scr_max_x, app.scr_max_y);

			gctrl_v2_scr_data_set(app, 1,1,(screen_width / 2),0,((((short)((screen_width + (60 - 1)) / 60) + 1) / 2)),((short)((screen_height + (60 - 1)) / 60)),
							screen_width / 2, screen_height);
			//範囲設定
			gctrl_v2_scr_stop_set(app, 1,app.scr_min_x,app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}

		gctrl_v2_scr_push(app, 0);
		
		//-------------------------------
		//GCTRLの高さテーブル作成
		//-------------------------------
		gctrl_map_height_get(app, app.scr_hensu[299], idx);
		
		
		//---------------------------------------
		//リソースの開放
		//---------------------------------------
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		yield return 0;
		
		//-------------------------------
		//スクロール停止マスの登録
		//-------------------------------
		gctrl_map_stop_get(app, app.scr_hensu[299], idx);

		//-------------------------------
		//ワープ情報の再作成
		//-------------------------------
		gctrl_map_worp_get(app, app.scr_hensu[299], idx);
		
		// scr_flg[60] is moved into scr_flg[59] (0 gives 0, 1 gives 1, any other value gives 3),
		// and scr_flg[60] is then cleared.
		app.map_scroll_hosei_flg = 1;
		if (app.scr_flg[60] == 0)
			app.scr_flg[59] = 0;
		else {
			if (app.scr_flg[60] == 1)
				app.scr_flg[59] = 1;
			else
				app.scr_flg[59] = 3;

			app.scr_flg[60] = 0;
		}

		//---------------------------------------
		//リソースの開放
		//---------------------------------------
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		yield return 0;

		//バトルフィールド再開
		app.scr_btl_field = -1;
		
		//マップ名表示
		map_name_chk(app, app.scr_hensu[260]);
		
		//床遅滞名表示
		map_name_floor_chk(app, app.scr_hensu[260]);

		//ひょうたんポーズ処理
		if(app.scr_flg[53] >= 2)
		{
			efe_set(app, 11, 4, 9998, 9998, 0);
			app.scr_flg[53] = 0;
		}
		
		//脱出フラグ
		if(map_escape_tbl[app.scr_hensu[260]][0] != 9999)
		{
			app.scr_hensu[268] = 0;
		}

		//実はキャンセルフラグ
		app.niku_reset_cancel_flg = 0;
		
		//相手次第
		btl_wait_jyoken_reset(app);

		//相手次第
		btl_eve_work_init(app);
		
		//巨木コック
		cock_half_wait_init(app);
		
		//巨木看板
		map_top_obj_init(app);
		
		//コルーチン終了
		coroutine_pha = 0;
		
		//---------------------------------------
		//リソースの開放
		//---------------------------------------
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		//CUTIN再開
		if(app.scr_hensu[1094] < 0)
		{
			// Negative values in scr_hensu[1094] and [1096] are clamped to 0.
			app.scr_hensu[1094] = 0;
		}
		if(app.scr_hensu[1096] < 0)
		{
			app.scr_hensu[1096] = 0;
		}
	}

	#region 初期データダウンロード
	//############################################################################
	//! @brief WWWを使ってデータをダウンロードするコルーチン
	//! 	@param	なし
	//! 	@retval	なし
	//! 	@note	データをダウンロードする
	//############################################################################
	public IEnumerator coroutine_data_download(GameLib app)
	{
		// The base URL comes from GAME_DOWNLOAD_URL when that variable is set, otherwise from the
		// built-in default.
		var url = Environment.GetEnvironmentVariable("GAME_DOWNLOAD_URL") ?? "https://download.example/apk_files/AD01200010/";
		bool time_out_flg = false;
		//保存パスの設定
		string path;
		if(storage_mode == 1)
		{
			path = sdcard_path;
		}
		else
		{
			path = mem_path;
		}
		//接続先と保存ファイル名作成
		var fname = string.Format ("{0}{1,2:d2}_hs.bin",dl_fname,data_download_tbl[data_download_idx]);
		var local_fname = string.Format ("{0}{1,2:d2}_hs.bin","data",data_download_tbl[data_download_idx]);

		//**************************
		// hsファイルのダウンロード
		//**************************
		www_load_size = 0;
		// The hash file gets a fixed 10-second deadline that is checked once per frame.
		photon_www_time_out = DateTime.Now;
		photon_www_time_out = photon_www_time_out.AddSeconds (10.0f);
		WWW www = new WWW(url + fname);
		while(!www.isDone && !time_out_flg)
		{
			if(System.DateTime.Compare (photon_www_time_out, DateTime.Now) < 0)
			{
				time_out_flg = true;
			}
			yield return 0;
		}

		if(www.error == null && !time_out_flg)
		{
			down_file_write(path + local_fname,www.bytes);
			// down_file_write sets the flag to 1 only when the hash file was saved, so the data
			// file is fetched only after a successful write.
			if(data_download_end_flg == 1)
			{
				data_download_end_flg = 0;
				// The extension comes from download_file_ext_tbl, indexed by the table value
				// rather than by data_download_idx.
				fname = string.Format ("{0}{1,2:d2}.{2}",dl_fname,data_download_tbl[data_download_idx],download_file_ext_tbl[(int)data_download_tbl[data_download_idx]]);
				local_fname = string.Format ("{0}{1,2:d2}.{2}","data",data_download_tbl[data_download_idx],download_file_ext_tbl[(int)data_download_tbl[data_download_idx]]);
				//ダウンロードチェック
				www_load_size = 0;
				photon_www_time_out = DateTime.Now;
				photon_www_time_out = photon_www_time_out.AddSeconds (10.0f);
				www = new WWW(url + fname);
				while(!www.isDone && !time_out_flg)
				{
					if(www.error == null)
					{
						data_download_progress_add = (short)(www.progress * 100);
						if(System.DateTime.Compare (photon_www_time_out, DateTime.Now) < 0)
						{
							time_out_flg = true;
						}
						// The deadline starts at 10 seconds and is pushed to 1 second from now
						// each time bytesDownloaded changes. The transfer therefore times out only
						// when it stalls, not when it is slow.
						if(www.bytesDownloaded != www_load_size)
						{
							www_load_size = www.bytesDownloaded;
							photon_www_time_out = DateTime.Now;
							photon_www_time_out = photon_www_time_out.AddSeconds (1.0f);
						}
						if(data_download_progress_keep != www.progress)
						{
							data_download_progress_keep = www.progress;
							data_download_progress_time_out = 0;
						}
					}
					yield return 0;
				}
				if(!time_out_flg)
				{
					if(www.error == null)
					{
						data_download_progress_add = (short)(www.progress * 100);
					}
				}
				//ダウンロード
				if(www.error == null && !time_out_flg)
				{
					data_download_progress_add = 100;
					// Waits one frame after reporting 100% before the file write, which may block.
					yield return 0;
					down_file_write(path + local_fname,www.bytes);
				}
				else
				{
					// 2 means a network error or timeout on the data file.
					data_download_end_flg = 2;
					data_download_progress_add = 0;
					data_download_progress_time_out = 0;
					data_download_progress_keep = 0;
				}
			}
			else
			{
				// 3 means the hash file could not be written.
				data_download_end_flg = 3;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0;
			}
		}
		else
		{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0;
		}
		// The request is disposed on every path, success or failure.
		www.Dispose ();
		www = null;
	}

	//############################################################################
	//! @brief WWWを使ってデータをチェックするコルーチン
	//! 	@param	なし
	//! 	@retval	なし
	//! 	@note	データをチェックする
	//############################################################################
	public IEnumerator coroutine_data_chk(GameLib app)
	{
		// Unlike coroutine_data_download, the file number here is data_download_idx itself, not an
		// entry of data_download_tbl.
		var url = Environment.GetEnvironmentVariable("GAME_DOWNLOAD_URL") ?? "https://download.example/apk_files/AD01200010/";
		//接続先と保存ファイル名作成
		var fname = string.Format ("{0}{1,2:d2}_hs.bin",dl_fname,data_download_idx);
		var local_fname = string.Format ("{0}{1,2:d2}_hs.bin","data",data_download_idx);
		bool time_out_flg = false;

		WWW www = new WWW(url + fname);
		while(!www.isDone && !time_out_flg)
		{
			if(www.error == null)
			{
				data_download_progress_add = (short)(www.progress * 100);
				if(data_download_progress_keep != www.progress)
				{
					data_download_progress_keep = www.progress;
					data_download_progress_time_out = 0;
				}
				else
				{
					// The stall timeout is counted in frames: 300 polls in a row with unchanged
					// progress end the wait.
					data_download_progress_time_out ++;
					if(data_download_progress_time_out >= 300)
					{
						time_out_flg = true;
					}
				}
			}
			yield return 0;
		}
		if(!time_out_flg)
		{
			if(www.error == null)
			{
				data_download_progress_add = (short)(www.progress * 100);
			}
			// Yielding the request makes Unity wait until it completes before the result is read.
			yield return www;
		}
		//ダウンロード完了
		if(www.error == null && !time_out_flg)
		{
			data_download_progress_add = 100;
			yield return 0;
			string path;
			if(storage_mode == 1)
			{
				path = sdcard_path;
			}
			else
			{
				path = mem_path;
			}
			// Only a response of exactly 16 bytes, the length of an MD5 digest, is accepted and
			// compared with the stored file.
			if(www.bytes.Length == 16)
			{
				ver_file_write(path + local_fname,www.bytes);
			}
			else
			{
				data_download_end_flg = 2;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0;
			}
		}
		else
		{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0;
		}
		www.Dispose ();
		www = null;
	}
	#endregion
	#region 内部プログラム
	//#################################################
	//! @brief ファイルを作成
	//! 	@param	pathファイル名
	//! 	@param	dataデータ
	//! 	@retval	なし
	//! 	@note	ファイルを作成
	//#################################################
	private void down_file_write(string path,byte[] data)
	{
		// Reports the outcome only through data_download_end_flg: 1 when the write succeeds, 3
		// when it throws.
		try
		{
			File.WriteAllBytes (path, data);
			data_download_end_flg = 1;
		}
		catch(Exception)
		{		
			data_download_end_flg = 3;
		}
	}
	//#################################################
	//! @brief バージョンファイルを作成
	//! 	@param	pathファイル名
	//! 	@param	dataデータ
	//! 	@retval	なし
	//! 	@note	ver擬きファイルを作成
	//#################################################
	private void ver_file_write(string path,byte[] data)
	{
		// Overwrites the stored 16 bytes only when they differ. i = 9999 is the marker for a
		// mismatch or a stored file longer than 16 bytes. If the stored file is identical, the
		// loop ends with i = 16, nothing is written and the flag is still 1.
		byte[] readdata = null;
		try
		{
			readdata = File.ReadAllBytes (path);
			//VERチェック
			int i;
			for(i = 0; i < readdata.Length; i ++)
			{
				if(i < 16)
				{
					if(readdata[i] != data[i])
					{
						i = 9999;
						break;
					}
				}
				else
				{
					i = 9999;
					break;
				}
			}
			data_download_end_flg = 1;
			if(i == 9999)
			{
				File.WriteAllBytes (path, data);
			}
		}
		catch(Exception)
		{
			// readdata is still null only if reading the existing file threw, for example because
			// it does not exist yet. In that case the data is written fresh. An exception after a
			// successful read gives 3.
			if(readdata == null)
			{
				try
				{
					File.WriteAllBytes (path, data);
					data_download_end_flg = 1;
				}
				catch(Exception)
				{
					data_download_end_flg = 3;
				}
			}
			else
			{
				data_download_end_flg = 3;
			}
		}
	}

	//#################################################
	//! @brief MD5のチェック
	//! 	@param	fname	チェックしたいファイル名
	//! 	@param	fname_hs	hashファイル
	//! 	@retval	一致すればtrue
	//! 	@note	MD5のチェック
	//#################################################
	private bool chk_md5(string fname,string fname_hs)
	{
		// Returns false unless both files exist. With hash checking enabled
		// (data_download_hash_chk_flg == 0), every byte of the computed 16-byte MD5 must match the
		// start of the hash file, and any read or index exception yields false. With checking
		// disabled, existing files pass.
		bool ret = false;
		//ファイルの存在確認
		if(System.IO.File.Exists(fname) && System.IO.File.Exists(fname_hs))
		{
			//hs比較の可否
			if(data_download_hash_chk_flg == 0)
			{
				try{
					int i;
					byte[] file_data = System.IO.File.ReadAllBytes(fname);
					byte[] hash_data = System.IO.File.ReadAllBytes(fname_hs);
					MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
					byte[] mind5 = md5.ComputeHash(file_data);

					ret = true;
					for(i = 0; i < mind5.Length; i++)
					{
						if(hash_data[i] != mind5[i])
						{
							ret = false;
							break;
						}
					}
				}catch(System.Exception){
					ret = false;
				}
			}
			else
			{
				ret = true;
			}
		}
		return ret;
	}


	//#################################################
	//! @brief 新型データダウンロード件数とIDXの取得
	//! 	@param	なし
	//! 	@retval	なし
	//! 	@note	新型データダウンロード件数とIDXの取得
	//#################################################
	private int get_all_data_download_max()
	{
		// Returns data_download_max unchanged.
		int ret = data_download_max;
		
		return ret;
	}
	private int get_all_data_download_idx(int mode)
	{
		// Returns data_download_idx whatever mode is.
		int ret = data_download_idx;
		
		return ret;
	}

	private void get_kakin_event_flg(GameLib app)
	{
	}

	private void set_kakin_event_flg(GameLib app)
	{
	}
	#endregion

	//#################################################
	//! @brief マップ画像の開放
	//! 	@param	app		GameLibのポインタ
	//! 	@retval	なし
	//! 	@note	マップで使用している画像とフォントを開放する
	//#################################################
	public void map_img_free(GameLib app)
	{
		//ガチャ画像の読み込み状態を保持
		app.gatya_img_load_flg = 0;
		// Records whether gacha image slot 48 was loaded before the slots are freed below.
		if(shared_data.all_img[48] != -1)
		{
			app.gatya_img_load_flg = 1;
		}

		image_delete(app, 39);
		image_delete(app, 59);
		image_delete(app, 31);
		image_delete(app, 48);
		image_delete(app, 58);
		image_delete(app, 52);
		image_delete(app, 44);
		image_delete(app, 53);
		// Phase 13 also frees the app images. Phases 13 and 41 free the map base slots, and slots
		// 1 and 2 only in phase 41 or on fields 0 and below.
		if(app.gamPha == 13)
		{
			app_image_delate(app);
		}
		image_delete(app, 35);
		image_delete(app, 36);
		image_delete(app, 46);
		image_delete(app, 47);
		image_delete(app, 54);
		image_delete(app, 55);
		image_delete(app, 56);

		if((app.gamPha == 13) || (app.gamPha == 41))
		{
			image_delete(app, 0);
			image_delete(app, 12);
			image_delete(app, 11);
			image_delete(app, 49);
			image_delete(app, 51);
			image_delete(app, 50);
			image_delete(app, 57);
			if((app.gamPha == 41) || (app.scr_hensu[299] <= 0))
			{
				image_delete(app, 1);
				image_delete(app, 2);
			}
		}

		//フォントの開放
		for(int i = 0; i < 2; i++)
		{
			// Both font textures are unloaded, and their tex_tbl entries 198 and 199 are cleared
			// so nothing keeps drawing them.
			Resources.UnloadAsset(tex_font_res[i]);
			tex_font_res[i] = null;
			tex_tbl[198 + i] = null;
		}

		//---------------------------------------
		//リソースの開放
		//---------------------------------------
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}
}
