/*
 * Holds the save-slot screen's drawing and return handling, the load menu's full cycle, two
 * bottom-of-screen buttons (the EULA/PP button and the font-privacy button), and the option menu's
 * setup. The load menu is registered through add_menu as control, draw and return callbacks, or,
 * when title_jump is set, run directly by setting gamPha. Both slot screens share the same
 * page-slide drawing driven by menu_csr, menu_pos_add_x and menu_flick_jump_idx, with the dialog
 * shown chosen by sys_menu_pha. The two buttons are laid out as one centred pair, each measuring
 * the other's width. Their wait counters and message-window flag suppress the other button's
 * highlight and swallow input while running.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Draws the save-slot window, page indicator and slot pages, then an overlay picked by
	/// sys_menu_pha: a return prompt, save confirmation, failure notice, or (for any other phase)
	/// the saved notice. While a page slide is in progress (menu_pos_add_x nonzero) two slot pages
	/// are drawn side by side so the outgoing and incoming pages move together.
	/// </summary>
	private void menu_save_draw(GameLib app) {
		String[] str = new String[2];
		int i,c;
		int loop_max = 1;
		int pos = 0;
		int pos_y = 0;
		int x,y;
        int sign = 1;

		snd_on_off_chk(app);

		c = app.menu_csr;
		window_draw(app ,6 ,66 ,948 ,456 ,4 ,1 ,100);

        // The indicator's page count is selEqu capped at ONE_PAGE_SAVE.
        int menuOnePage = app.selEqu;
        if (menuOnePage >= ONE_PAGE_SAVE)
        {
            menuOnePage = ONE_PAGE_SAVE;
        }

        // While a flick jump is pending, the indicator shows the jump target with no shift, so it
        // does not trail the animation; otherwise it follows the cursor and the live slide offset.
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app,
                480,    // ｘ
                83,     // ｙ
                KEY_DIR_14,
                KEY_DIR_22,
                menuOnePage,    // load_num
                app.menu_flick_jump_idx, // 現在数
                0,  // ページ送り位置のシフト
                960);  // 横幅
        }
        else
        {
            page_window_draw(app,
                480,    // ｘ
                83,     // ｙ
                KEY_DIR_14,
                KEY_DIR_22,
                menuOnePage,    // load_num
                app.menu_csr, // 現在数
                app.menu_pos_add_x, // ページ送り位置のシフト
                960);  // 横幅
        }

		//画面タッチエリアを画面全体に広げる
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        // During a slide, queued draws are flushed and the 2D layer is reinitialised with the
        // screen offset and clipping turned off, so the neighbouring page outside the window is
        // still drawn. pos and pos_y are moved back by the same offset to compensate.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], pos + screen_ofx, pos_y - screen_ofy, 960f, 640f, 480f, 320f);
            clip_enable_flg = false;
            pos -= 0 + screen_ofx;
            pos_y -= 0 + screen_ofy;
            loop_max = 2;   // ２描画
        }
        // Trace with menu_csr 2 and menu_pos_add_x 300: pass 0 draws slot 2 at pos+780. On pass 1,
        // sign becomes -1, so slot 1 is drawn at pos-180, coming in from the left. A negative
        // offset keeps sign at 1 and draws slot 3 one screen width to the right.
        for (i = 0; i < loop_max; i++)
		{
			// メインウィンドウ
            x = pos + 480 + app.menu_pos_add_x;
            if ((i != 0) && (app.menu_pos_add_x > 0))
            {
                sign = -1;  // 左方向からスライド
            }
            // On the second pass of a jump the target slot is drawn directly instead of the
            // neighbour, while x still moves by one screen width.
            if ((app.menu_flick_jump_idx >= 0) && (i > 0))
            {
                // ジャンプ時に２が入るとき用に、ダイレクトにセンターを指定
                c = app.menu_flick_jump_idx;
            }
            else
            {
                c += (i * sign);
            }
            x += (960 * (i * sign));
            y = pos_y + 106 - KEY_DIR_26;
            save_item_draw(app,
            c,  // 選択しているNO
            x,  // ｘの表示場所
            y,  // ｙの表示場所
            c   // カーソル動き
                );
        }
        // Undoes the earlier layer setup and re-enables clipping; the two blocks must stay paired
        // or later drawing keeps the shifted, unclipped state.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }

		// 次へカーソル
        draw_ptn_sub2(app, 244,
            10 - (app.sysTim / 4 % 4), 0x120, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        // The touch area beside the left arrow is mapped to KEY_DIR_SC_UP, and the one beside the
        // right arrow to KEY_DIR_SC_DN.
        sys_key_req(gameSystem.KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);

		// 前へカーソル
        draw_ptn_sub2(app, 245,
            900 + (app.sysTim / 4 % 4), 0x120, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        sys_key_req(gameSystem.KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);

		// メニュー選択
        if (app.sys_menu_pha == KEY_DIR_11)
        {
			// The return-to-title prompt is drawn only while genCnt is 1; ((genFlg + 1) & 1)
			// inverts the parity of genFlg for the highlighted answer index.
			if (app.genCnt == 1)
            {
				str[0] = "タイトルに戻りますか？";
				str[1] = "";
				// 背景フェードアウト
				fillRectRGB(0 ,0 ,960 ,640 ,0x7F000000 ,0, 1);
                sel_window_draw(app, 8, 205, str, ask_str, 2, ((app.genFlg + 1) & 1), KEY_DIR_5, 1);	//ノーマルモード
			}
        }
        else if (app.sys_menu_pha == KEY_DIR_12)
        {
			//セーブ確認
			if (app.sav_tmp_dat[app.menu_sel][0] != 0)
            {
				str[0] = "データ．" + get_str_large_num(app, app.menu_sel + 1 ,(byte)1) + "を上書きしてセーブしますか？";
			}
            else
            {
				str[0] = "データ．" + get_str_large_num(app, app.menu_sel + 1 ,(byte)1) + "にセーブしますか？";
			}
			str[1] = "";
			// 背景フェードアウト
			fillRectRGB(0 ,0 ,960 ,640 ,0x7F000000 ,0, 1);
            sel_window_draw(app, 8, 205, str, menu_sel_ans_str_tbl[6], 2, ((app.selAsk + 1) & 1), KEY_DIR_5, 1);

            // When kakin_gatya_flg is set, a yellow line is added under the confirmation.
            if (app.kakin_gatya_flg != 0)
            {
                __setColor(app, 0xffff00);
                drawString_sub(app,
                    "（挑戦１回ごとに、このデータに自動でセーブされます）",
                    480, 257, 9);
            }
        }
        else if (app.sys_menu_pha == KEY_DIR_14)
        {
            // Failure phase: dims the screen, shows the message, and maps a full-screen touch area
            // to key 14 so any tap dismisses it.
            fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);

            window_draw(app, 8, 205, 944, 230, KEY_DIR_2, 5, 100);
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            str[0] = "データ．" + get_str_large_num(app, app.menu_sel + 1, (byte)1) + "にセーブできませんでした｡";
            drawString_sub(app, str[0], 480, 205 + 89, 9);
            drawString_sub(app, "空き容量や設定等をご確認ください。", 480, 205 + 115, 9);
            draw_ptn(app ,204 ,902 ,355 + (app.sysTim / 4 % 5));

            //「メニューに戻る」
            sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
        }
        else
        {
            // 背景フェードアウト
            fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);

            // 窓(横幅*縦幅)
            if (app.kakin_gatya_flg == 0)
            {
                window_draw(app, 8, 205, 944, 230, 1, 5, 100);
				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
                str[0] = "データ．" + get_str_large_num(app, app.menu_sel + 1, (byte)1) + "にセーブしました｡";
                drawString_sub(app, str[0], 480, 205 + 102, 9);
            }
            else
            {
                // With kakin_gatya_flg set, the success line is drawn higher and two red notice
                // lines are added beneath it.
                window_draw(app, 8, 205, 944, 230, 1, 5, 100);
                __setColor(app, 0xffffff);
				setShadowColor(app, 0);
				str[0] = "データ．" + get_str_large_num(app ,app.menu_sel + 1 ,(byte)1) + "にセーブしました｡";
                drawString_sub(app, str[0], 480, 183 + 94, 9);
                __setColor(app, 0xff7676);
                drawString_sub(app,
					"（生成釜に１回挑戦するたびにセーブが行われます。データ破損を防ぐため、",
                    480, 239 + 68, 9);
                drawString_sub(app,
					"生成釜に挑戦中は電源を切ったりしないようお願いします）",
                    480, 263 + 74, 9);
            }
            // The pattern's y bobs between 355 and 359 as sysTim/4 % 5 cycles through 0–4.
            draw_ptn(app, 204, 902, 355 + (app.sysTim / 4 % 5));

            //「メニューに戻る」
            sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
        }
	}

	/// <summary>
	/// Return handler for the save screen. It first marks the held points for redraw (bit 0x4000000
	/// of cptDrw) when a shop or gatya flow is active. In phase KEY_DIR_11 it restores the
	/// selection state and closes the menu, routing back to the shop, review, gatya or system menu.
	/// In phase KEY_DIR_12 it only steps back to phase KEY_DIR_11.
	/// </summary>
	private void menu_save_ret(GameLib app) {
		kakin_point_henkou = false;
		if ( (app.kakin_shop_flg == 2) ||
				(app.kakin_shop_flg == 3) ||
				(app.kakin_gatya_flg > 0) ) {
			app.cptDrw |= 0x4000000;	// 所持点数変更
		}
        if (app.sys_menu_pha == KEY_DIR_11)
        {
			// Restores the selection state backed up in the bk_ fields, so the underlying menu's
			// cursor and layout come back unchanged.
			app.selNum		= app.bk_selNum;
			app.selVec		= app.bk_selVec;
			app.selMax		= app.bk_selMax;					//選択肢の最大
			app.selXlen		= app.bk_selXlen;					//左半分の選択肢内の最大文字数
			app.selLoopMode	= app.bk_selLoopMode;				//true = ループ , false(通常) = ループしない
			sel_ctrl_sub_init(app ,1 ,app.selSys ,5 ,1 ,1);
			app.sub_cock_draw_cancel_flg = 0;
			// Shop flag 2 goes back to 1 and restores the shop's selection from selOpt, selUse and
			// selSubMnu; selUse 0 picks the purchase title, otherwise the SHOP title with the
			// ad-purchase check and cached points reset.
			if (app.kakin_shop_flg == 2)
            {
				app.kakin_shop_flg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.selUse == 0)
                {
					app.menu_title = "購入";
				}
                else
                {
					app.menu_title = "ＳＨＯＰ";
					app.koukoku_buy_chk = 0;
					app.bk_kakin_point = -1;
				}
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				app.map_rewrite_flg = 1;
				app.selSys = app.selOpt;
				app.selGrp = app.selUse;
				app.selAsk = app.selSubMnu;
				kakin_sel_ctrl_init(app, app.selGrp);
			}
            else if (app.review_flg != 0)
            {
				//レビュー
				app.menu_title = "レビュー";
			}
            else if (app.kakin_gatya_flg > 0)
            {
				app.selSys = app.selOpt;
				app.selGrp = app.selUse;
				// Returning with selSys 0 ends the gatya flow by clearing its flag.
				if (app.selSys == 0)
                {
					app.kakin_gatya_flg = 0;
				}
				kakin_sel_ctrl_init(app, app.selGrp);
			}
            else
            {
				// Plain return goes to system menu entry 8, or to 11 when shop flag 3 is set.
				app.selMnu = 8;
				if (app.kakin_shop_flg == 3)
                {
					app.selMnu = 11;
				}
			}
			kill_menu();
        }
        else if (app.sys_menu_pha == KEY_DIR_12)
        {
            // Backs out of the save confirmation to phase KEY_DIR_11; the soft-key label becomes 9
            // only when clr_save_flg is set.
            app.sys_menu_pha = KEY_DIR_11;
			if (app.clr_save_flg != 0)
            {
				app.sftKeyChg = 9;
			}
			app.sftKeyChg2 = 0;
		}
	}

	/// <summary>
	/// Opens the load screen. It backs up the current selection state into the bk_ fields, which
	/// menu_load_ret and the title_jump exit in menu_load_ctrl restore later. It then places the
	/// cursor at sys_save[4], builds the slot items, and either registers the load callbacks or,
	/// with title_jump set, switches gamPha directly.
	/// </summary>
	private void menu_load_init(GameLib app) {
		app.bk_selNum		= app.selNum;
		app.bk_selVec		= app.selVec;
		app.bk_selMax		= app.selMax;						//選択肢の最大
		app.bk_selXlen		= app.selXlen;						//左半分の選択肢内の最大文字数
		app.bk_selLoopMode	= app.selLoopMode;					//true = ループ , false(通常) = ループしない

		app.menu_csr = app.sys_save[4];
		app.selSys = 1;
        app.menu_idx_start = app.menu_csr;
		save_item_make(app);
		app.sftKeyChg = 3;
		app.genFlg = 0;

		app.selGrp = 1;
		app.loadAsk = 0;
        if (app.title_jump == 0)
        {
            add_menu(new Delegate(this.menu_load_ctrl),
                new Delegate(this.menu_load_draw),
                new Delegate(this.menu_load_ret));
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg2 = 0;
            app.gamPha = KEY_DIR_7;
        }
        // データロード
        app.selEqu = 3;
		// selEqu ends as 5, the number of load slots, and bounds the cursor below; for example, a
		// stored cursor of 7 resets to 0.
		app.selEqu = 5;

		//最大値を超えた場合
		if (app.menu_csr >= app.selEqu)
        {
			//一番上にカーソルを合わす
			app.menu_csr = 0;
        }
		app.menu_title = "ロード";
        menu_flick_init(app);
        // タッチ制御初期化
        page_window_touch_init(app);
        // The screen starts in phase KEY_DIR_7, the slot list.
        app.sys_menu_pha = KEY_DIR_7;
	}

	/// <summary>
	/// Runs only while no menu animation is active (menu_act_time 0) and no title exit is pending.
	/// In phase KEY_DIR_7 it handles flicks, page-indicator taps, slot selection and the slide
	/// animation, then moves to phase KEY_DIR_8 when a nonempty slot is picked. In phase KEY_DIR_8
	/// it handles the yes/back answer and performs the load. The title_jump block at the end runs
	/// even during phase handling.
	/// </summary>
	private void menu_load_ctrl(GameLib app) {
        int wait_flag = 0;          // ウェイトフラグ
        int cancel_flag = 0;          // キャンセルフラグ
		if ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0)) {
            if (app.sys_menu_pha == KEY_DIR_7) {
                // ret 0 means no flick, so the page indicator is checked; 2 and 3 force a slide to
                // the first or last slot.
                int ret = menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
                if (ret == 0)
                {
                    int seek = app.selEqu;
                    if (seek >= ONE_PAGE_SAVE)
                    {
                        seek = ONE_PAGE_SAVE;
                    }
                    // When selEqu does not exceed ONE_PAGE_SAVE, seek equals selEqu and this step
                    // is 1, so a tap on page ret targets slot ret-1. For example, ret 3 targets
                    // slot 2, clamped to selEqu-1.
                    int howto_item_seek = app.selEqu / seek;
                    // ページ送りがタッチされたら、ページをめくる
                    ret = page_window_touch_ctrl(app, 480, 83, KEY_DIR_14, KEY_DIR_22, seek, app.menu_csr);
                    if (ret > 0)
                    {
                        howto_item_seek = ((ret) - 1) * howto_item_seek;
                        if (howto_item_seek >= app.selEqu)
                        {
                            howto_item_seek = app.selEqu - 1;   // 移動しすぎた時は、末尾に
                        }
                        // ページ送りの動きをさせる
                        if ((ret - 1) != app.menu_idx_start)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            menu_flick_set(app, howto_item_seek, app.menu_idx_start, 1, 0);
                        }
                        else 
                        {
                            // 変数の初期化だけして終了
                            page_window_touch_init(app);
                        }
                    }
                }
                else if (ret == 2)
                {
                    // 強制移動で前へ
                    menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
                }
                else if (ret == 3)
                {
                    // 強制移動で次へ
                    menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
                }

                // Slot selection via menu_proc is read only when genCnt is 0 and selGrp or
                // title_jump is set; otherwise menu_sel is forced to -1 so nothing below fires.
                if (app.genCnt == 0)
                {
                    if ((app.selGrp != 0) || (app.title_jump != 0))
                    {
                        app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1,
                            app.cur_col, -1, USER_KEY_BUTTON_MAX, 3);
                    }
                    else
                    {
                        app.menu_sel = -1;
                    }
                }
                else
                {
                    app.menu_sel = -1;
                }

                // menu_flick_ctrl updates menu_csr through ref and returns nonzero when the slide
                // finishes. A pending jump index is then committed and reset to -1 so drawing
                // stops treating it as pending.
                ret = menu_flick_ctrl(app, ref app.menu_csr, 1);
                if (ret != 0)
                {
                    if (app.menu_flick_jump_idx >= 0)
                    {
                        // 制御終わりのタイミングで、指定のページに移動
                        app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
                        app.menu_flick_jump_idx = -1;
                    }
                    else
                    {
                        app.menu_idx_start = app.menu_csr;
                    }
                }

                if ((app.selGrp != 0) || (app.title_jump != 0))
                {
                    // A pick counts only with no 0x300 bits in joyTrg and a nonzero first entry in
                    // the slot's data. Slot data whose index-4 entry is 0 is refused with a dialog
                    // when opened for ttl_btl_flg.
                    if ((app.menu_sel != -1) && ((app.joyTrg & 0x300L) == 0) &&
                        (app.sav_tmp_dat[app.menu_sel][0] != 0))
                    {
                        if ((app.sav_tmp_dat[app.menu_sel][4 /* SAV_VER */] == 0) && (app.ttl_btl_flg != false))
                        {
                            app.dialogFlg = 4;
                            dialog(app, "どこでもバトルに使用できないセーブデータです。");
                        }
                        else
                        {
                            // Opens the confirmation with answer 0 highlighted.
                            app.selAsk = 0;
                            sel_ctrl_init(app, 1, app.selAsk, 2);
                            app.sys_menu_pha = KEY_DIR_8;
                            app.sftKeyChg2 = 0;
                        }
                    }
                }
            } else if (app.sys_menu_pha == KEY_DIR_8) {
                // The 0x0c0000 bits pick an answer directly; get_sc_key_idx minus 4 turns them
                // into an answer index. Pressing the already-highlighted answer sets wait_flag,
                // which confirms it below; in touch mode a newly picked answer confirms at once
                // too, while other modes only move the highlight with a sound.
                if ((app.joyTrg & (0x0c0000)) != 0)
                {
                    int ans = get_sc_key_idx(app.joyTrg & 0x0c0000L) - 4;
                    if (app.selAsk != ans)
                    {
                        app.selAsk = ans;
                        sel_ctrl_init(app, 1, app.selAsk, 2);
                        if (touch_mode == 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                        }
                        else
                        {
                            wait_flag = 1;
                        }
                    }
                    else
                    {
                        wait_flag = 1;
                    }
                }
                else
                {
                    app.selAsk = sel_ctrl(app);
                }

                // キャンセルボタン入力
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.sys_menu_pha = KEY_DIR_7;
                    cancel_flag = 1;
                    app.sftKeyChg2 = 0;
                }
                else if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (wait_flag != 0))
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
					cancel_flag = 1;
					// "はい・戻る"選択
					if (app.selAsk == 1) {
						app.sys_menu_pha = KEY_DIR_7;
						app.sftKeyChg2 = 0;
					} else {
						app.sync_time = KEY_DIR_ALL;
						snd_stop(app, 0);
						image_delete(app, 1);
						image_delete(app, 2);
						image_delete(app, 9);
						image_delete(app, 3);
						image_delete(app, 10);
                        // 購入用アイテム数を減らす
                        if ((app.btl_jump != 0) && (app.btl_shouhi_agp_num != 0))
                        {
                            sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                            data_idx_save_short(app, app.kakin_hensu, 0x6,
                                0, app.kakin_hensu.Length);
                            kakin_point_update(app);
                            app.btl_shouhi_agp_num = 0;     // 再購入防止
                        }
                        // Slot numbers skip 3: menu entries 0–2 load slots 0–2, and entries 3 and
                        // 4 load slots 4 and 5.
                        if (app.menu_sel < 3)
                        {
                            game_load(app, app.menu_sel);
                        }
                        else
                        {
                            game_load(app, app.menu_sel + 1);
                        }
						app.not_flip_cnt = 1;
                        // The menu stack is cleared only when the screen was opened as a menu; a
                        // title_jump launch was never pushed.
                        if (app.title_jump == 0)
                        {
    						kill_menu_all();
                        }
						//メニュー「0：データロード」から選んだ時対策
						if (app.ttl_btl_flg) {
							if (app.scr_hensu[299] != KEY_DIR_15) {
								app.scr_hensu[1243] = app.scr_hensu[294];
								app.scr_hensu[1244] = app.scr_hensu[295];
								app.scr_hensu[1245] = app.scr_hensu[299];
								app.scr_hensu[1246] = app.scr_hensu[1114];
								app.scr_hensu[1247] = app.scr_hensu[260];
								app.scr_hensu[1248] = app.scr_flg[KEY_DIR_23];
								//位置ずれなしに固定
								app.scr_hensu[294] = 540;
								app.scr_hensu[295] = 960;
								app.scr_hensu[1110] = 1;
								app.scr_hensu[299] = KEY_DIR_15;
								app.scr_hensu[260] = KEY_DIR_15;
								if ((app.scr_hensu[260] <= 1) && (app.scr_hensu[260] > 0)) {
									app.scr_hensu[1114] = app.scr_hensu[260];
								}
								app.scr_flg[KEY_DIR_23] = 0;
							}
							app.ttl_btl_flg = false;
						}
					}
				}
			}
		}
		// Exit for a title_jump launch takes two calls. A soft-key cancel in the list sets
		// title_menu_end_flg, which also blocks the phase handling above. The next call with no
		// animation active restores the backed-up selection, gamPha and BGM, then clears both
		// flags. sftKeyChg2 ends as 7, since title_jump is nonzero inside this block.
		if ((app.title_jump != 0) && (app.menu_act_time == 0)) {
			//どこでもバトルから呼ばれたロードならここへ
			if (app.title_menu_end_flg != 0) {
				app.selNum		= app.bk_selNum;
				app.selVec		= app.bk_selVec;
				app.selMax		= app.bk_selMax;					//選択肢の最大
				app.selXlen		= app.bk_selXlen;					//左半分の選択肢内の最大文字数
				app.selLoopMode	= app.bk_selLoopMode;				//true = ループ , false(通常) = ループしない
				app.gamPha = app.bk_gamPha;							//遊戯制御用
				bgm_req(app, app.bk_bgm);							//開始時に流れていたＢＧＭ
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0) {
					app.sftKeyChg2 = 7;
				}
				sel_ctrl_sub_init(app ,1 ,app.selSys ,5 ,1 ,1);
				app.map_rewrite_flg = 1;
				app.title_jump = 0;
				app.title_menu_end_flg = 0;
			} else if ((cancel_flag == 0) && (app.sys_menu_pha == KEY_DIR_7) && (app.genCnt == 0) &&
                ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)) {
				/* '/-----------------------------------------------------------------------------
				'  キャンセル入力
				 '-----------------------------------------------------------------------------*/
                snd_req_sub(app, KEY_DIR_9, 1);
                app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}
		}
	}

	/// <summary>
	/// Draws the load screen with the same window, page indicator, two-page slide and arrows as
	/// menu_save_draw; only the load confirmation overlay is added, in phase KEY_DIR_8.
	/// </summary>
	private void menu_load_draw(GameLib app) {
		String[] str = new String[2];
		int i,c;
		int loop_max = 1;
		int pos = 0;
		int pos_y = 0;
		int x,y;
        int sign = 1;

		snd_on_off_chk(app);

		c = app.menu_csr;
		window_draw(app ,6 ,66 ,948 ,456 ,4 ,1 ,100);

        int menuOnePage = app.selEqu;
        if (menuOnePage >= ONE_PAGE_SAVE)
        {
            menuOnePage = ONE_PAGE_SAVE;
        }

        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app,
                480,    // ｘ
                83,     // ｙ
                KEY_DIR_14,
                KEY_DIR_22,
                menuOnePage,    // load_num
                app.menu_flick_jump_idx, // 現在数
                0,  // ページ送り位置のシフト
                960);  // 横幅
        }
        else
        {
            page_window_draw(app,
                480,    // ｘ
                83,     // ｙ
                KEY_DIR_14,
                KEY_DIR_22,
                menuOnePage,    // load_num
                app.menu_csr, // 現在数
                app.menu_pos_add_x, // ページ送り位置のシフト
                960);  // 横幅
        }

		//画面タッチエリアを画面全体に広げる
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        // During a slide, the layer is offset and clipping disabled so the neighbouring page
        // draws; it is restored after the loop.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], pos + screen_ofx, pos_y - screen_ofy, 960f, 640f, 480f, 320f);
            clip_enable_flg = false;
            pos -= 0 + screen_ofx;
            pos_y -= 0 + screen_ofy;
            loop_max = 2;   // ２描画
        }
        // Same trace as the save screen: a positive slide offset draws menu_csr-1 one screen width
        // to the left, a negative one draws menu_csr+1 to the right.
        for (i = 0; i < loop_max; i++)
		{
			// メインウィンドウ
            x = pos + 480 + app.menu_pos_add_x;
            if ((i != 0) && (app.menu_pos_add_x > 0))
            {
                sign = -1;  // 左方向からスライド
            }
            if ((app.menu_flick_jump_idx >= 0) && (i > 0))
            {
                // ジャンプ時に２が入るとき用に、ダイレクトにセンターを指定
                c = app.menu_flick_jump_idx;
            }
            else
            {
                c += (i * sign);
            }
            x += (960 * (i * sign));
            y = pos_y + 106 - KEY_DIR_26;
            save_item_draw(app,
            c,  // 選択しているNO
            x,  // ｘの表示場所
            y,  // ｙの表示場所
            c   // カーソル動き
                );
        }
        // Restores the default layer and clipping; must stay paired with the setup above.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }

		// 次へカーソル
        draw_ptn_sub2(app, 244, 10 - (app.sysTim / 4 % 4), 0x120, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        // The touch area beside the left arrow is mapped to KEY_DIR_SC_UP.
        sys_key_req(gameSystem.KEY_DIR_SC_UP, 10, 290, gameSystem.KEY_DIR_ANA_ALL, 60, 1, 2);

		// 前へカーソル
        draw_ptn_sub2(app, 245, 900 + (app.sysTim / 4 % 4), 0x120, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        // The touch area beside the right arrow is mapped to KEY_DIR_SC_DN.
        sys_key_req(gameSystem.KEY_DIR_SC_DN, 895, 290, gameSystem.KEY_DIR_ANA_ALL, 60, 1, 2);

        //  メニュー選択
        if (app.sys_menu_pha == KEY_DIR_8)
        {
			str[0] = "データ．" + get_str_large_num(app, app.menu_sel + 1 ,(byte)1) + "をロードしますか？";
			// The warning line is shown only when opened from the in-game menu; a title_jump
			// launch leaves the second line empty.
			if (app.title_jump == 0)
            {
				str[1] = "注意：現在のプレイ状況は失われます！";
			}
            else
            {
				str[1] = "";
			}
			// 背景フェードアウト
			fillRectRGB(0 ,0 ,960 ,640 ,0x7F000000 ,0, 1);
            // ((selAsk + 1) & 1) inverts selAsk's parity for the highlight index passed to
            // sel_window_draw.
            sel_window_draw(app, 8, 205, str, menu_sel_ans_str_tbl[7], 2, ((app.selAsk + 1) & 1), KEY_DIR_5, 1);
        }
	}

	/// <summary>
	/// Return handler for the load screen. From the list it restores the backed-up selection,
	/// clears title_jump and closes back to the SYSTEM menu at entry 8. From the confirmation it
	/// only returns to the list phase.
	/// </summary>
	private void menu_load_ret(GameLib app) {
		if (app.sys_menu_pha == KEY_DIR_7) {
			/* '/-----------------------------------------------------------------------------
			'  キャンセル
			 '-----------------------------------------------------------------------------*/
			app.selNum		= app.bk_selNum;
			app.selVec		= app.bk_selVec;
			app.selMax		= app.bk_selMax;					//選択肢の最大
			app.selXlen		= app.bk_selXlen;					//左半分の選択肢内の最大文字数
			app.selLoopMode	= app.bk_selLoopMode;				//true = ループ , false(通常) = ループしない
			sel_ctrl_sub_init(app ,1 ,app.selSys ,5 ,1 ,1);
			app.title_jump = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "SYSTEM";
			app.selMnu = 8;
			kill_menu();
        }
        else if (app.sys_menu_pha == KEY_DIR_8)
        {
			/* '/-----------------------------------------------------------------------------
			'  キャンセル
			 '-----------------------------------------------------------------------------*/
			app.sys_menu_pha = KEY_DIR_7;
		}
	}

    /// <summary>
    /// EULA&PPボタン初期化.
    /// </summary>
    /// <param name="app">app.</param>
    private void initButtonEula(GameLib app)
    {
        // The button key index is used as a bit position in joyTrg by ctrlButtonEula.
        eula_wait = 0;
        keyButtonEula = KEY_DIR_13;
    }

    /// <summary>
    /// EULA&PPボタンがアクティブか.
    /// </summary>
    /// <returns><c>true</c>, if active button eula was ised, <c>false</c> otherwise.</returns>
    private bool isActiveButtonEula()
    {
        bool ret = false;
        // Active only while the countdown started by a press is still running.
        if (eula_wait > 0)
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// EULA&PPボタンの幅取得.
    /// </summary>
    /// <returns>The width button eula.</returns>
    private int getWidthButtonEula()
    {
        // Label width plus two paddings; drawButtonNasuFont uses it to centre the two buttons as a
        // pair.
        return get_str_width(japan ? eula_pp_str[0] : e_eula_pp_str[0]) + KEY_DIR_26 + KEY_DIR_6;
    }

    /// <summary>
    /// EULA&PPボタンのコントロール.
    /// </summary>
    /// <param name="app">app.</param>
    private void ctrlButtonEula(GameLib app)
    {
        // When idle, the button's joyTrg bit calls GSYS.eulaView and starts an 8-call wait. During
        // the wait joyTrg is cleared on each call, so later code sees no new presses.
        if (eula_wait == 0)
        {
            if ((app.joyTrg & (1L << keyButtonEula)) != 0)
            {
                eula_wait = 8;
                GSYS.eulaView();
            }
        }
        else
        {
            eula_wait--;
            app.joyTrg = 0;
        }
    }

    /// <summary>
    /// EULA&PPボタンの描画.
    /// </summary>
    /// <param name="app">app.</param>
    private void drawButtonEula(GameLib app)
    {
        // Drawn only while no wait is running.
        if (eula_wait == 0)
        {
            int x, y, w, h, r, dir, type, alpha, alp;
            string str = japan ? eula_pp_str[0] : e_eula_pp_str[0];
            int tmp_font = font_size;

            // EULA&PPボタンのフォント設定
            setFont(0, KEY_DIR_4);

            // 戻り値初期化
            w = 0;
            w = getWidthButtonNasuFont();

            // ボタンのサイズ
            h = get_str_width(str) + KEY_DIR_26;
            r = font_size + KEY_DIR_8;

            // The pair's total width (this button's h plus the other's width) is centred on the
            // 960-wide screen. For example, h 200 and w 180 give x 290; the other button starts to
            // the right at the offset computed in drawButtonNasuFont.
            x = (480 * 2 - (h + w)) / 2;

            // ボタンの座標
            y = (320 * 2 - (r + 4));

            // 表示する枠の方向
            dir = 1;

            // ボタンの形
            type = 0;

            // ボタンの透過度
            alpha = 100;

            // ボタンの文字配置色指定
            __setColor(app, 0xffffff);

            // ボタンの文字領域影色指定
            setShadowColor(app, 0);

            // ボタンを選択しているキーコードを確認
            alp = keyButtonEula;

            // ボタンが選択されている状態
            if (isActiveButtonNasuFont())
            {
                // ボタン描画不可
                alp = 0;
            }

            // ボタンの描画
            draw_win_cur_area(app, x, y, h, r, dir, type, alpha, alp);

            // ボタン上に文字表示
            drawString_sub(app, str, x + h / 2, y + (r - font_size) / 2, 9);

            // フォント設定を元に戻す
            setFont(0, tmp_font);
        }
    }

    /// <summary>
    /// なすふぉんと制御の初期化.
    /// </summary>
    /// <param name="app">app.</param>
    private void initButtonNasuFont(GameLib app)
    {
        // Closes the message window, clears the wait, and sets the button's bit index in joyTrg.
        isDrawMsgWin = false;
        waitNasuFont = 0;
        keyButtonNasuFont = KEY_DIR_14;
    }

    /// <summary>
    /// なすふぉんとボタンがアクティブか.
    /// </summary>
    /// <returns><c>true</c>, if active button nasu font was ised, <c>false</c> otherwise.</returns>
    private bool isActiveButtonNasuFont()
    {
        bool ret = false;
        // Active while the message window is open or during the post-press wait.
        if ((isDrawMsgWin) || (waitNasuFont > 0))
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// なすふぉんと制御の領域取得.
    /// </summary>
    /// <returns>The width button nasu font.</returns>
    private int getWidthButtonNasuFont()
    {
        return get_str_width(japan ? NasuFontButtonStr[0] : eNasuFontButtonStr[0]) + KEY_DIR_26 + KEY_DIR_6;
    }

    /// <summary>
    /// なすふぉんと制御のコントロール.
    /// </summary>
    /// <param name="app">app.</param>
    private void ctrlButtonNasuFont(GameLib app)
    {
        // While the message window is open, the soft key closes it and the button key opens
        // NasuFontPrivacyUrl via Application.OpenURL and starts an 8-call wait. Whichever happens,
        // all joy state is zeroed on every call so input does not reach the menu underneath.
        if (isDrawMsgWin)
        {
            if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, KEY_DIR_9, 1);
                isDrawMsgWin = false;
            }
            else if ((app.joyTrg & (1L << keyButtonNasuFont)) != 0)
            {
                Application.OpenURL(NasuFontPrivacyUrl);
                waitNasuFont = 8;
                isDrawMsgWin = false;
            }
            // ウィンドウ表示と消すのを終わったとき、すべてのボタン無しに
            app.joy = 0;
            app.joyTrg = 0;  // ジョイボタントリガー
            app.joyOld = 0;
            // カウンタ
            app.joyCnt = 0;
            app.joyCntPad = 0;
            app.joyCntPadCnt = 0;
            //ウエイトフラグ
            app.joy_wait = 0;
            app.joy_mem = 0;   // メモリ
            app.joyNowTrg = 0;  // 今回のジョイパッドトリガー
            app.joyPad = 0;
            // menu_ret_cancel_flg is set when the window opens and cleared once it closes,
            // blocking the menu's return handling while it is shown.
            if (!isDrawMsgWin)
            {
                menu_ret_cancel_flg = 0;
            }
        }
        else if (waitNasuFont == 0)
        {
            // A press opens the message window with a click sound and starts the wait.
            if ((app.joyTrg & (1L << keyButtonNasuFont)) != 0)
            {
                snd_req_sub(app, KEY_DIR_9, 1);
                waitNasuFont = 8;
                isDrawMsgWin = true;
                menu_ret_cancel_flg = 1;
            }
        }
        else
        {
            // During the wait, input is swallowed each call until the counter reaches 0.
            waitNasuFont--;
            app.joyTrg = 0;
        }
    }

    /// <summary>
    /// なすふぉんと制御の描画.
    /// </summary>
    /// <param name="app">app.</param>
    private void drawButtonNasuFont(GameLib app)
    {
        int x, y, w, h, r, dir, type, alpha, alp;
        string[] str;
        int tmp_font = font_size;

        // With the window open, the message lines are drawn in a box padded by KEY_DIR_ANA_ALL on
        // each side and centred on screen. For example, 5 lines at font size 24 give a line step
        // of 28 and a text height of 140 before padding.
        if (isDrawMsgWin)
        {
            // 画面表示
            str = japan ? NasuFontMsgStr : NasuFontMsgStr;

            int sideSp = gameSystem.KEY_DIR_ANA_ALL;
            int lineSp = (font_size + 4);
            int w1 = getStringsWidth(str);
            int h1 = str.Length * lineSp;
            int width = w1 + (sideSp * 2);
            int height = h1 + (sideSp * 2);
            int x1 = (480 * 2 - width) / 2;
            int y1 = (320 * 2 - height) / 2;

            // Dims the whole screen before drawing the window.
            fillRectRGB(0, 0, 480 * 2, 320 * 2, unchecked((int)0xB2000000), 0, 1);
            window_draw(app, x1, y1, width, height, 128, 2, 100);

            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            for (int i = 0; i < str.Length; i++)
            {
                drawString_sub(app, str[i], x1 + sideSp, y1 + sideSp + i * lineSp, 8);
            }

            // なすふぉんとのプライバシー表示
            int toff = 10;
            int toffy = KEY_DIR_6;
            w1 = get_str_width(NasuFontPrivacyUrl);
            width = w1 + 80;
            h1 = font_size + (toffy * 2);
            x1 = (480 * 2 - width) / 2;
            y1 = y1 + sideSp + (toff * lineSp) - toffy;

            type = 0x4010;
            dir = 0x4;

            // ボタンの透過度
            alpha = 100;

            // ボタンの文字配置色指定
            __setColor(app, 0xc080ff);

            // Highlighted with keyButtonNasuFont so it responds to the same key as the bottom
            // button.
            draw_win_cur_area(app, x1, y1, width, h1, type, dir, alpha, keyButtonNasuFont);
            drawString_sub(app, NasuFontPrivacyUrl, x1 + width / 2, y1 + (h1 - font_size) / 2, 9);
        }
        else if (waitNasuFont == 0)
        {
            // なすふぉんとのプライバシー表示のフォント設定
            setFont(0, KEY_DIR_4);

            // Otherwise, when no wait is running, the bottom button is drawn beside the EULA
            // button.
            str = japan ? NasuFontButtonStr : eNasuFontButtonStr;

            // 戻り値初期化
            w = 0;

            w = getWidthButtonEula();

            // ボタンのサイズ
            h = get_str_width(str[0]) + KEY_DIR_26;
            r = font_size + KEY_DIR_8;

            // Starts at the pair's centred left edge plus the EULA button's width, placing this
            // button to its right.
            x = ((480 * 2 - (h + w)) / 2) + w;

            // ボタンの座標
            y = (320 * 2 - (r + 4));

            // 表示する枠の方向
            dir = 1;

            // ボタンの形
            type = 0;

            // ボタンの透過度
            alpha = 100;

            // ボタンの文字配置色指定
            __setColor(app, 0xffffff);

            // ボタンの文字領域影色指定
            setShadowColor(app, 0);

            // ボタンを選択しているキーコードを確認
            alp = keyButtonNasuFont;

            // ボタンが選択されている状態
            if (isActiveButtonEula())
            {
                // ボタン描画不可
                alp = 0;
            }

            // ボタンの描画
            draw_win_cur_area(app, x, y, h, r, dir, type, alpha, alp);

            // ボタン上に文字表示
            drawString_sub(app, str[0], x + h / 2, y + (r - font_size) / 2, 9);
        }

        // フォント設定を元に戻す
        setFont(0, tmp_font);
    }

    // オプションメニュー初期設定
    private void menu_option_init(GameLib app)
    {
        // Resets the option menu's selection state, copies the current BGM into bk_bgm and
        // bk_bgm2, and clears the two sound-change flags. It then registers the option callbacks,
        // or sets gamPha directly when title_jump is set. Finally it starts the analytics check
        // and resets both bottom buttons, so they begin idle on each opening.
        sel_ctrl_init(app, 0, 0, KEY_DIR_5);
        app.selOptSta = 0;
        app.selOpt = 0;
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selGrp = 4;
        app.selSubMnu = 0;
        app.genCnt = 0;
        app.selEqu = 0;
        app.bk_bgm = shared_data.bgm_no;
        app.selItm = 0;
        app.selPos = 0;
        app.bk_bgm2 = app.bk_bgm;
        for (int i = 0; i < 2; i++) {	//サウンド制御初期化
            app.opt_sound_chg_flg[i] = 0;
        }
        if (app.title_jump == 0) {
            add_menu(new Delegate(this.menu_option_ctrl),
                    new Delegate(this.menu_option_draw),
                    new Delegate(this.menu_option_ret));
            app.sub_cock_draw_cancel_flg = 1;
        } else {
            app.sftKeyChg2 = 0;
            // A title_jump launch is not pushed onto the menu stack; gamPha is switched instead.
            app.gamPha = KEY_DIR_5;
        }
        app.menu_title = "オプション";
        menu_flick_init(app);
        // タッチ制御初期化
        page_window_touch_init(app);

        // Starts tracking option changes for analytics from this opening.
        analytics_option_change_chk_start(app);     // オプションパートの計測準備

        //EULAボタンの初期化
        initButtonEula(app);

        //少フォントボタンの初期化
        initButtonNasuFont(app);
    }
}
