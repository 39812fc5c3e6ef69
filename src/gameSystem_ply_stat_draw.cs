/*
 * Draws the party status panels for menus and battle, builds the equipment candidate lists, counts
 * held items, keeps the item list cursor in range, and manages a 16-slot table of characters with
 * scripted movement. party_stat_draw and ply_stat_one_draw_sub lay out one panel per party slot.
 * They read the character number in each slot from app.scr_hensu[269 + slot], treat negative
 * entries as empty, and hand each panel to ply_stat_one_draw. ply_stat_one_draw picks its data
 * source by mode (save record, field variables or battle arrays) and draws a bust, an HP readout
 * and status icons. The equipment builders fill app.have_item_list and app.have_item_list_max,
 * which item_reset also rebuilds before clamping itemIdx and itemIdxSta. The movement helpers
 * share app.MoveChr, where -1 marks a free slot, and app.move_chr_cnt, which move_chr_make_idx_get
 * increments and move_chr_kill recounts.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {

    /// <summary>
    /// Draws four party panels in a row, each 158 pixels wide and 158 apart, highlighting the
    /// cursor slot and framing the _lock slot, and can register each panel as an input area through
    /// sys_key_req. Modes 0 and 1 skip empty slots. Any other mode draws every slot unhighlighted
    /// and registers nothing.
    /// </summary>
    void party_stat_draw(GameLib app, int cur, int _lock, int mode, int key_req, int ofs_y, int ofs_mode){
        int i, j, k, x, y, a = 0, up = 0, p_num, l, oy = 0, ox = 0;
        // Left edge of the first panel, indexed by party size minus one, so p_num must be 1 to 5.
        // For example, 2 members gives 318, placing the panels at 318, 476, 634 and 792.
        int[] stat_pos_x_tbl = {396, 318, 238, 160, 80};
        /*--------------------------------------
            全滅状態でスペルメニュー？
        --------------------------------------*/
        if (app.show_chr_sel == 0 && ( app.mnuFlg & (1 << 4 | 1 << 13 | 1 << 19) ) != 0 ) {
            // Nothing is drawn when no character selection is shown, the menu flags contain bit 4,
            // 13 or 19, and the selected menu is 1 or 2.
            if (app.selMnu == 2 || app.selMnu == 1 ) {
                return;
            }
        }
        if (ofs_mode == 0)/*画面スクロールのOFSを加算する*/
        {
            // With ofs_mode 0 the panels are shifted back by the screen scroll, so screen_ofx 40
            // moves them 40 pixels left. The input areas below add the scroll back, so they stay
            // in unscrolled coordinates.
            ox -= 0 + screen_ofx;
            oy -= 0 + screen_ofy;
        }
        // ポップアップ時オフセット
        if (app.battle_flg && app.mnuFlg == 0 ) {
            // In battle with no menu open, the panels are offset by the vertical scroll. The menu
            // with bit 4 and selMnu 17 instead moves them 86 pixels the other way.
            up = screen_ofy;
        } else if ((app.mnuFlg & (1 << 4)) != 0 && app.selMnu == 17) {
            up = -86;
        }
        p_num = player_num_get( app );
        l = stat_pos_x_tbl[p_num - 1];
        for ( i = 0 ; i < 4 ; i++ ){
            // Character number held in this party slot; a negative value means the slot is empty.
            a = app.scr_hensu[269 + i];
            // Panel i starts 158 pixels after the previous one. y combines the fixed row 538 with
            // the popup offset, the caller's ofs_y and the scroll offset.
            x = l + i * 158 + ox;
            y = 538 + up + ofs_y + oy;
            if (mode == 0)/*通常表示*/
            {
                if (a >= 0)
                {
                    // j becomes the highlight flag passed to ply_stat_one_draw.
                    j = 0;
                    k = 100;
                    // The locked slot is highlighted only when the cursor is exactly on it. Other
                    // slots also light up when cur is 99, so 99 selects every slot except _lock. A
                    // negative cur highlights nothing.
                    if (i == _lock)/*固定項目*/
                    {
                        if (cur >= 0)
                        {
                            if (i == cur)
                            {
                                j = 1;
                                k = icade_col_par_get();
                            }
                        }
                    }
                    else
                    {
                        if (cur >= 0)
                        {
                            if (i == cur || cur == 99)
                            {
                                j = 1;
                                k = icade_col_par_get();
                            }
                        }
                    }
                    // Panel contents are drawn before the window frames, so the frames lie over
                    // them. The second frame style marks the locked slot.
                    ply_stat_one_draw(app, x, y, i, 5, j);
                    window_draw(app, x, y, 158, 92, 1 << 4, 11, 100);
                    if (i == _lock)
                    {
                        window_draw(app, x, y, 158, 92, 1 << 8, 11, 100);
                    }
                    // key_req 1 and 2 register the same rectangle under two different key id
                    // ranges, offset by the slot index. Any other value registers nothing.
                    if (key_req == 1) {
                        if (ofs_mode == 0)/*画面スクロールのOFSを加算する*/
                            sys_key_req(KEY_DIR_13 + i, x + screen_ofx, y + screen_ofy, 158, 92, 1, 2);
                        else
                            sys_key_req(KEY_DIR_13 + i, x, y, 158, 92, 1, 2);
                    } else if (key_req == 2) {
                        if (ofs_mode == 0)/*画面スクロールのOFSを加算する*/
                            sys_key_req(KEY_DIR_14 + i, x + screen_ofx, y + screen_ofy, 158, 92, 1, 2);
                        else
                            sys_key_req(KEY_DIR_14 + i, x, y, 158, 92, 1, 2);
                    }
                }
            }
            else if (mode == 1)/*戦闘待機表示*/
            {
                // Same selection, frame and registration logic as mode 0, without the colour
                // value.
                j = 0;
                if (a >= 0)
                {
                    j = 0;
                    if (i == _lock)/*固定項目*/
                    {
                        if (cur >= 0)
                        {
                            if (i == cur)
                            {
                                j = 1;
                            }
                        }
                    }
                    else
                    {
                        if (cur >= 0)
                        {
                            if (i == cur || cur == 99)
                            {
                                j = 1;
                            }
                        }
                    }
                    ply_stat_one_draw(app, x, y, i, 5, j);
                    window_draw(app, x, y, 158, 92, 1 << 4, 11, 100);
                    if (i == _lock)
                    {
                        window_draw(app, x, y, 158, 92, 1 << 8, 11, 100);
                    }
                    if (key_req == 1) {
                        if (ofs_mode == 0)/*画面スクロールのOFSを加算する*/
                            sys_key_req(KEY_DIR_13 + i, x + screen_ofx, y + screen_ofy, 158, 92, 1, 2);
                        else
                            sys_key_req(KEY_DIR_13 + i, x, y, 158, 92, 1, 2);
                    } else if (key_req == 2) {
                        if (ofs_mode == 0)/*画面スクロールのOFSを加算する*/
                            sys_key_req(KEY_DIR_14 + i, x + screen_ofx, y + screen_ofy, 158, 92, 1, 2);
                        else
                            sys_key_req(KEY_DIR_14 + i, x, y, 158, 92, 1, 2);
                    }
                }
            }
            else
            {
                // There is no emptiness check here, but ply_stat_one_draw itself draws nothing for
                // a negative character number.
                j = 0;
                ply_stat_one_draw(app, x, y, i, 5, j);
            }
        }
    }

    //**************************************************
    //		パーティーステータス表示
    //--------------------------------------------------
    //	xx,yy	位置
    //**************************************************
    void ply_stat_one_draw_sub(GameLib app, int xx, int yy, int mode) {
        // Draws either the menu status column (any mode but 1) or the compact battle rows (mode
        // 1). One highlighted slot follows either the menu cursor or the head of the battle action
        // queue. Both branches visit four slots.
        int i, k, x, y, lock_pos, nxt = 4;
        int up = 0, uv = 0;
        int s_num;
        /*==============================================
            下地を下まとめて表示していると	上を描画した時にグロー表示が
            切れるため分ける。
        ==============================================*/
        if (mode == 1) {
            // In battle the highlight follows the first entry of the action queue. It is dropped
            // (-1) while btl_scr_ofs_x differs from its sub copy, or when the queue head is not
            // below btl_ply_max.
            lock_pos = app.btl_act_que_tbl[0];
            if (shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub || app.btl_act_que_tbl[0] >= app.btl_ply_max) {
                lock_pos = -1;
            }
            nxt = 4;
        } else {
            lock_pos = app.selCurPos;
            nxt = 4;
        }

        if (mode != 1) {
            for (i = 0; i < nxt; i++) {
                k = 0;
                s_num = app.scr_hensu[269 + i];
                int p_num = s_num;
                // Mode 7 lays slots out horizontally 188 apart, with a translucent backing
                // rectangle behind occupied slots. Mode 2 draws at the origin. Other modes stack
                // slots vertically, 144 apart.
                if (mode == 7)//杖使う時の表示
                {
                    x = xx + i * 188;
                    y = yy;
                    if (s_num != -1) {
                        fillRectRGB(x + (90 - 12), y, 110, 92, 2130706432 /* 0x7F000000 */, 0, 1);
                    }
                } else if (mode == 2) {
                    x = y = 0;
                } else {
                    x = xx;
                    y = yy + i * 144;
                    if (p_num >= 0) {
                        // Mode 8 never highlights the cursor slot.
                        if (i == lock_pos && mode != 7 && mode != 8) {
                            k = 1;
                        }
                    }
                }
                if (p_num >= 0) {
                    ply_stat_one_draw(app, x, y, i, mode, k);
                }
            }
        } else {
            // Battle rows are drawn in two passes, 25 pixels apart. The first pass draws every
            // occupied slot in mode 1 (bust, gauge and status). The second pass draws mode 12
            // shifted 18 pixels right, so each row's overlay lands after all the bases.
            bool fFlag;
            for (i = 0; i < nxt; i++) {
                k = 0;
                x = xx;
                y = yy + i * 25;
                fFlag = false;
                // During phase 6 the highlight follows target_set_chk. Otherwise a slot below
                // btl_ply_max lights up while a character is acting and lock_pos is valid, either
                // because it is lock_pos or because brave_arts_use is set and the slot holds
                // character 0.
                if (app.btl_pha == 6) {// 入れ替え時
                    if (target_set_chk(app, i) != 0) {
                        fFlag = true;
                    }
                } else if (i < app.btl_ply_max && app.act_chr_flg && lock_pos != -1) {
                    if (i == lock_pos || (app.brave_arts_use == true && app.scr_hensu[269 + i] == 0)) {
                        fFlag = true;
                    }
                }
                if (fFlag) {
                    k = 1;
                }
                if (app.scr_hensu[269 + i] >= 0) {
                    ply_stat_one_draw(app, x, y, i, 1, k);
                }
            }
            // The second pass repeats the same highlight decision, so both layers of a row agree.
            for (i = 0; i < nxt; i++) {
                k = 0;
                x = xx;
                y = yy + i * 25;
                if (app.scr_hensu[269 + i] >= 0) {
                    fFlag = false;
                    if (app.btl_pha == 6) {// 入れ替え時
                        if (target_set_chk(app, i) != 0) {
                            fFlag = true;
                        }
                    } else if (i < app.btl_ply_max && app.act_chr_flg && lock_pos != -1) {
                        if (i == lock_pos || (app.brave_arts_use == true && app.scr_hensu[269 + i] == 0)) {
                            fFlag = true;
                        }
                    }
                    if (fFlag) {
                        k = 1;
                    }
                    ply_stat_one_draw(app, x + 18, y, i, 12, k);
                }
            }
        }
        
        // ply_stat_draw_flg counts down by one per call while not_flip_cnt is zero, and stops at
        // zero.
        if (app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0) {
            app.ply_stat_draw_flg--;
        }
    }
    //**************************************************
    //	パーティーステータス表示 1P
    //--------------------------------------------------
    //**************************************************
    void ply_stat_one_draw(GameLib app, int x, int y, int party_idx, int mode, int act_flg) {
        // Draws one panel at x,y. It first gathers f (the number printed beside the HP label), h
        // (the maximum used for the gauge and the low-value colour), the low 16 status bits s_flg
        // and related values from one of three sources. It then draws the layout selected by mode.
        // Nothing is drawn when the character number is negative.
        int i = 0, a = 0, b, c, d, up, e;
        int f, g, h, cs_num, lv, s_flg, s1, s2;
        int htik = 0;
        int chr_no, str_hen;
        string str_moji;

        int[] kiul_icon_ofs = {330, 331, 332, 333};

        // Mode 10 passes a character number directly in party_idx instead of a party slot.
        if (mode == 10) {
            chr_no = party_idx;
        } else {
            chr_no = app.scr_hensu[269 + party_idx];
        }
        str_hen = 0;
        if (chr_no >= 0) {
            if (mode == 10) {
                // Mode 10 reads entry save_item_chr_idx of the save record at menu_csr, with each
                // field at a fixed base plus that index.
                htik = app.save_item_chr_idx;
                f = sint_get2(app, app.sav_tmp_dat[app.menu_csr], 24 + htik, 89 + htik);
                g = app.sav_tmp_dat[app.menu_csr][32 + htik];
                h = sint_get2(app, app.sav_tmp_dat[app.menu_csr], 48 + htik, 97 + htik);
                cs_num = app.sav_tmp_dat[app.menu_csr][56 + htik];
                // 状態異常-----------------------↓↓
                s_flg = app.sav_tmp_dat[app.menu_csr][40 + htik] & 65535;
                lv = app.sav_tmp_dat[app.menu_csr][16 + htik] + 1;
                //-----------------------------------
                d = 812 + chr_no * 6;
                s1 = app.sav_tmp_dat[app.menu_csr][105 + htik];
                s2 = app.sav_tmp_dat[app.menu_csr][113 + htik];
                // 常闇-------------------------↓↓
                str_hen = app.sav_tmp_dat[app.menu_csr][65 + htik];
            } else if (mode != 1 && mode != 12 && app.battle_flg == false) {
                // Outside battle, and for modes other than 1 and 12, values come from field
                // variables indexed by character number.
                f = sint_get2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no);
                g = app.scr_hensu[410 + chr_no];
                h = chr_para_get(app, chr_no, 8);
                cs_num = app.scr_hensu[418 + chr_no] + app.scr_hensu[554 + chr_no] + app.scr_hensu[730 + chr_no];
                // 状態異常-----------------------↓↓
                s_flg = app.scr_hensu[1040 + chr_no] & 65535;
                //-----------------------------------
                lv = app.scr_hensu[738 + chr_no] + 1;
                d = 812 + chr_no * 6;
                s1 = app.scr_hensu[800 + chr_no];
                s2 = app.scr_hensu[792 + chr_no];
            } else {
                // In battle, or for modes 1 and 12, HP values come from battle arrays indexed by
                // party slot, while level still reads the field variable by character number.
                f = app.btl_chr_hp_write[party_idx];
                g = get_btl_chr_sp_write(app, party_idx);
                h = app.btl_chr_hp_max[party_idx];
                cs_num = get_energy_max(app);
                // 状態異常-----------------------↓↓
                s_flg = app.btl_chr_stat[party_idx] & 65535;
                lv = app.scr_hensu[738 + chr_no] + 1;
                s1 = app.btl_chr_bp_write[party_idx];
                s2 = app.scr_hensu[792 + chr_no];
            }

            if (mode == 10) {
                str_moji = app.sav_tmp_dat_name[app.menu_csr][htik];
            } else {
                str_moji = get_chr_name(app, chr_no);
            }
            // Mode 6 draws the bust and then either a four-row stat block or the HP block.
            if (mode == 6)//左手に装備する時の選択
            {
                bool stat_disp = false;
                menu_bup_draw_sub(app, x + 12, y + 8, chr_no, 8, 0, 0, 0, -1);
                __setColor(app, 16777215/*0x00FFFFFF*/);
                setShadowColor(app, 0x0);
                // The stat block replaces the HP block only when menu flag bit 7 is set and column
                // 2 of the used item's row is 39 to 43 or 80.
                if ((app.mnuFlg & 1 << 7) != 0) {
                    if ((item_dat_tbl[app.use_item_num][2] >= 39 && item_dat_tbl[app.use_item_num][2] < 44) 
                        || (item_dat_tbl[app.use_item_num][2] == 80 || item_dat_tbl[app.use_item_num][2] == 43)) {
                        fillRectRGB(x + 10, y + 6, 138, 80, 2130706432, 0, 1);//0x7F000000
                        __setColor(app, 16777215/*0x00FFFFFF*/);
                        setFont(0, 18);
                        drawString_sub(app, "ＳＴＲ", x + 14, y + 8, 8, 14);
                        // Each stat is the sum of three scr_hensu entries for the character, and
                        // the rows sit 19 pixels apart.
                        a = app.scr_hensu[474 + chr_no] + app.scr_hensu[562 + chr_no] + app.scr_hensu[936 + chr_no];
                        draw_kazu_str_sub(app, a, 1, x + 124, y + 8, 1, 8, 12);

                        drawString_sub(app, "ＶＩＴ", x + 14, y + 8 + 1 * 19, 8, 14);
                        a = app.scr_hensu[490 + chr_no] + app.scr_hensu[570 + chr_no] + app.scr_hensu[944 + chr_no];
                        draw_kazu_str_sub(app, a, 1, x + 124, y + 8 + 1 * 19, 1, 8, 12);

                        drawString_sub(app, "ＩＮＴ", x + 14, y + 8 + 2 * 19, 8, 14);
                        a = app.scr_hensu[498 + chr_no] + app.scr_hensu[586 + chr_no] + app.scr_hensu[960 + chr_no];
                        draw_kazu_str_sub(app, a, 1, x + 124, y + 8 + 2 * 19, 1, 8, 12);

                        drawString_sub(app, "ＳＰＤ", x + 14, y + 8 + 3 * 19, 8, 14);
                        a = app.scr_hensu[506 + chr_no] + app.scr_hensu[578 + chr_no] + app.scr_hensu[952 + chr_no];
                        draw_kazu_str_sub(app, a, 1, x + 124, y + 8 + 3 * 19, 1, 8, 12);
                        stat_disp = true;
                    }
                }
                if (!stat_disp) {
                    fillRectRGB(x + 18, y + 58, 128, 24, 2130706432, 0, 1);
                    setFont(0, 18);
                    stat_gage_draw2(app, f, h, x + 16, y + 72, 0, 128);
                    __setColor(app, 16768512 /* 0x00FFD800 */);
                    drawString_sub(app, "Ｈ", x + 14, y + 56, 8);
                    drawString_sub(app, "Ｐ", x + 14 + 14, y + 56, 8);
                    // HP text uses one colour at zero or below and another when f is under a fifth
                    // of h. For example, h 500 gives a threshold of 100, so f 99 takes the low
                    // colour and f 100 does not. With integer division, h below 5 never gives the
                    // low colour for a positive f.
                    b = 16777215/* 0x00FFFFFF */;
                    if (f <= 0) {
                        b = 9737364 /* 0x00949494 */;
                    } else if (h / 5 > f) {
                        b = 16728878 /* 0x00FF3A2E */;
                    }
                    __setColor(app, b);
                    draw_kazu_str_sub(app, f, 1, x + 130, y + 56, 1, 8, 12);
                }
                // i counts only drawn icons, so status icons pack left to right 20 pixels apart
                // with no gaps for unset bits. Their order follows stat_darw_list.
                i = 0;
                int len = stat_darw_list.Length;
                for(a = 0; a < len; a++){
                	if((s_flg & stat_darw_list[a]) != 0){
                		draw_ptn_sub(app, stat_darw_icon_tbl[a], x + 10 + i * 20, y + 38, 66, 66, 0);
                		i++;
                    }
                }
                // Font size goes back to 24 after the 18-point text.
                setFont(0, 24);
            } else if (mode == 2) {
                //背景表示しない
            } else if (mode != 1 && mode != 12 && mode != 7 && mode != 8) {
                // Generic menu panel: m 2 marks the bust as active. str_hen is forced to -1 except
                // in mode 10, where the save record supplies it.
                int m = 0;
                if (act_flg != 0) {
                    m = 2;
                }
                if (mode != 10) {
                    str_hen = -1;
                }
                menu_bup_draw_sub(app, x + 12, y + 8, chr_no, 8, 0, m, 0, str_hen);
                fillRectRGB(x + 18, y + 58, 128, 24, 2130706432, 0, 1);
                setFont(0, 18);
                setShadowColor(app, 0);
                stat_gage_draw2(app, f, h, x + 16, y + 72, 0, 128);
                __setColor(app, 16768512 /* 0x00FFD800 */);
                drawString_sub(app, "Ｈ", x + 14, y + 56, 8);
                drawString_sub(app, "Ｐ", x + 14 + 14, y + 56, 8);
                b = 16777215/* 0x00FFFFFF */;
                if (f <= 0) {
                    b = 9737364 /* 0x00949494 */;
                } else if (h / 5 > f) {
                    b = 16728878 /* 0x00FF3A2E */;
                }
                __setColor(app, b);
                draw_kazu_str_sub(app, f, 1, x + 130, y + 56, 1, 8, 12);
                i = 0;
                int len = stat_darw_list.Length;
                for (a = 0; a < len; a++) {
                    if ((s_flg & stat_darw_list[a]) != 0) {
                        draw_ptn_sub(app, stat_darw_icon_tbl[a], x + 10 + i * 20, y + 38, 66, 66, 0);
                        i++;
                    }
                }
                setFont(0, 24);
            } else if (mode != 7) {
                //=========================================
                //	発動妨害中？
                //=========================================
                if ((app.btl_chr_flg[party_idx] & 1 << 19) == 0) {
                    int m = 0;
                    // With second flag bit 21 set, the displayed value f becomes 0, giving an
                    // empty gauge and the zero-value colour.
                    if ((app.btl_chr_flg2[party_idx] & 1 << 21) != 0) {
                        f = 0;
                    }
                    //=========================================
                    //	HPバー
                    //=========================================
                    if (mode == 1) {
                        // Only a highlighted row draws a bust. Its state is chosen by priority:
                        // dead first, then the character at the queue head during phase 4, phase
                        // 32 or a combo, then battle end, then HP below a fifth of max or any of
                        // status bits 8 to 13 and 15, else normal. Subtracting party_idx * 25
                        // cancels the row step from ply_stat_one_draw_sub, so every row's bust
                        // lands at the same y.
                        if (act_flg != 0) {
                            if (app.btl_chr_hp[party_idx] <= 0) {
                                menu_bup_draw_sub(app, x + 8, y + 8 - party_idx * 25, chr_no, 3, 2, 1, 0, -2);
                            } else if ((app.btl_pha == 4 || app.btl_pha == 32 || app.bcombo_ply_flg == true) && app.btl_act_que_tbl[0] == party_idx) {
                                menu_bup_draw_sub(app, x + 8, y + 8 - party_idx * 25, chr_no, 3, 1, m, 0, -2);
                            } else if (app.btl_end_flg == true) {
                                menu_bup_draw_sub(app, x + 8, y + 8 - party_idx * 25, chr_no, 3, 3, m, 0, -2);
                            } else if (app.btl_chr_hp_max[party_idx] / 5 > app.btl_chr_hp[party_idx] || (s_flg & (1 << 8 | 1 << 9 | 1 << 10 | 1 << 11 | 1 << 12 | 1 << 13 | 1 << 15)) != 0) {
                                menu_bup_draw_sub(app, x + 8, y + 8 - party_idx * 25, chr_no, 3, 2, m, 0, -2);
                            } else {
                                menu_bup_draw_sub(app, x + 8, y + 8 - party_idx * 25, chr_no, 3, 0, m, 0, -2);
                            }
                        }
                        stat_gage_draw(app, f, h, x + 8 + 296, y + 4 + 7, 0);
                    }
                    //=========================================
                    //	の↑の数値部分
                    //=========================================
                    if (mode == 12) {
                        // The name is shown only when all three icon counts are zero, so status
                        // icons take its place.
                        i = st_icon_draw_num_get(app, s_flg, 0);
                        i += st_icon_draw_num_get(app, s_flg, 1);
                        i += st_icon_draw_num_get_ex(app, party_idx);
                        if (i == 0) {
                            if (act_flg != 0) {
                                __setColor(app, 16776960 /* 0x00FFFF00 */);
                            } else if (app.btl_chr_hp[party_idx] <= 0) {
                                __setColor(app, 9737364 /* 0x00949494 */);
                            } else {
                                __setColor(app, 16777215/* 0x00FFFFFF */);
                            }
                            setFont(0, 20);
                            drawString_sub(app, get_chr_name(app, chr_no), x + 80 + 120, y + 4 + 2, 9);
                        }
                        // Icon brightness is 100 normally and the pulsing value from
                        // icade_col_par_get when highlighted. It drops to 70 when HP is zero or
                        // below, which overrides the highlight.
                        b = 100;
                        if (act_flg != 0) {
                            b = icade_col_par_get();
                        }
                        if (app.btl_chr_hp[party_idx] <= 0) {
                            b = 70;
                        }
                        // kiul_icon_ofs is indexed by character number, so this mode expects
                        // characters 0 to 3.
                        draw_ptn_sub2(app, kiul_icon_ofs[chr_no], x + 103 - 22, y + 7, 100, 100, 0, 100, b, 0, 0, 0, 0, 0, 0);
                        setFont(0, 20);
                        __setColor(app, 16768512 /* 0x00FFD800 */);
                        setShadowColor(app, 0);
                        drawString_sub(app, "Ｈ", x + 403 - 24, y + 6, 8);
                        drawString_sub(app, "Ｐ", x + 403 - 24 + 14, y + 6, 8);
                        b = 16777215/* 0x00FFFFFF */;
                        if (f <= 0) {
                            b = 9737364 /* 0x00949494 */;
                        } else if (h / 5 > f) {
                            b = 16728878 /* 0x00FF3A2E */;
                        }
                        __setColor(app, b);
                        draw_kazu_str_sub(app, f, 1, x + 465 - 20, y + 6, 1, 8, 12);
                        setFont(0, 24);
                    }
                    //=========================================
                    //	ステ↓
                    //=========================================
                    if (mode == 1) {
                        // Battle rows get their status pattern from btl_stat_ptn_draw, using the
                        // same s_flg.
                        btl_stat_ptn_draw(app, party_idx, x + 130, y + 4, s_flg);
                    }
                }
            } else {
                // Mode 7 draws only the bust, with no HP or status.
                menu_bup_draw_sub(app, x, y, chr_no, 1, 0, 0, 0,-2);
            }
        }
    }
    //**************************************************
    //	装備できる武器リストを作る
    //**************************************************
    void soubi_list_set(GameLib app, int soubi_chr, int mode) {
        // Rebuilds app.have_item_list with candidates for equipment kind mode. Entries are
        // filtered by the type mask and, unless soubi_chr is -1, by the character's bit in column
        // 3 of item_dat_tbl. For mode 0 the entries are indices into the owned weapon slots at
        // scr_hensu[1700 + j]. For the other modes they are item numbers.
        int i, j, k;
        int up = 0;

        // val is the type bit mask for this equipment kind, tested against column 0 of
        // item_dat_tbl.
        int val = item_type_tbl[soubi_type_tbl[mode]];
        app.have_item_list_max = 0;
        // When the character already has something in this slot, the sentinel 9999 goes first and
        // up becomes 1, so the weapon sort starts after it and the sentinel stays on top. With
        // soubi_chr -1 no sentinel is added.
        if (soubi_chr == -1) {
            ;
        } else if (app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] != -1) {
            app.have_item_list[app.have_item_list_max++] = 9999;
            up = 1;
        }
        if (mode == 0) {//武器リスト作成
            for (j = 0; j < get_now_wep_have_max(app); j++) {
                if (app.scr_hensu[1700 + j] != -1) {
                    // The low byte of the owned weapon entry plus 100 gives its item_dat_tbl row;
                    // for example, entry 0x105 gives 5 + 100 = 105.
                    k = (app.scr_hensu[1700 + j] & 255) + 100;
                    if ((item_dat_tbl[k][0] & val) != 0) {
                        if (soubi_chr == -1 || (item_dat_tbl[k][3] & (1 << soubi_chr)) != 0) {
                            app.have_item_list[app.have_item_list_max++] = (short)j;
                        }
                    }
                }
            }
            wep_sort_list(app, app.have_item_list, up, app.have_item_list_max);
        } else if (mode == 1 || mode == 2) {//盾or装飾品リスト作成
            // Modes 1 and 2 walk positions 260 to 357 through soubi_item_narabi_chg_tbl (offset by
            // 100) to get item numbers in that table's order. Only items with a positive owned
            // count in scr_flg[720 + item] are kept.
            for (j = 260; j < 358; j++) {
                if (app.scr_flg[720 + soubi_item_narabi_chg_tbl[j - 100]] > 0 && (item_dat_tbl[soubi_item_narabi_chg_tbl[j - 100]][0] & val) != 0) {
                    if (soubi_chr == -1 || (item_dat_tbl[soubi_item_narabi_chg_tbl[j - 100]][3] & (1 << soubi_chr)) != 0) {
                        app.have_item_list[app.have_item_list_max++] = (short)soubi_item_narabi_chg_tbl[j - 100];
                    }
                }
            }
        } else {//その他リスト作成
            // Every item number below 465 with a positive owned count is checked.
            for (j = 0; j < 465; j++) {
                if (app.scr_flg[720 + j] > 0 && (item_dat_tbl[j][0] & val) != 0) {
                    if (soubi_chr == -1 || (item_dat_tbl[j][3] & (1 << soubi_chr)) != 0) {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Like soubi_list_set, but it always starts with the 9999 sentinel and always requires the
    /// character's bit in column 3. It also keeps an item only when nothing is equipped in the slot
    /// or when its column 1 equals column 1 of the equipped entry. The mode &gt; 1 test bypasses
    /// that match, so the match applies only to modes 0 and 1. The list is not sorted.
    /// </summary>
    void soubi_list_set_sub(GameLib app, int soubi_chr, int mode) {
        int j, k;

        int val = item_type_tbl[soubi_type_tbl[mode]];
        app.have_item_list_max = 0;
        app.have_item_list[app.have_item_list_max++] = 9999;
        if (mode == 0) {//武器リスト作成
            for (j = 0; j < get_now_wep_have_max(app); j++) {
                if (app.scr_hensu[1700 + j] != -1) {
                    k = (app.scr_hensu[1700 + j] & 255) + 100;
                    if ((item_dat_tbl[k][0] & val) != 0 && (item_dat_tbl[k][3] & (1 << soubi_chr)) != 0) {
                        if (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[k][1] == item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1]) {
                            app.have_item_list[app.have_item_list_max++] = (short)j;
                        }
                    }
                }
            }
        } else if (mode == 1 || mode == 2) {//盾or装飾品リスト作成
            for (j = 260; j < 358; j++) {
                if (app.scr_flg[720 + soubi_item_narabi_chg_tbl[j - 100]] > 0 && (item_dat_tbl[soubi_item_narabi_chg_tbl[j - 100]][0] & val) != 0 && (item_dat_tbl[soubi_item_narabi_chg_tbl[j - 100]][3] & (1 << soubi_chr)) != 0) {
                    if (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[soubi_item_narabi_chg_tbl[j - 100]][1] == item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1]) {
                        app.have_item_list[app.have_item_list_max++] = (short)soubi_item_narabi_chg_tbl[j - 100];
                    }
                }
            }
        } else {//その他リスト作成
            for (j = 0; j < 465; j++) {
                if (app.scr_flg[720 + j] > 0 && (item_dat_tbl[j][0] & val) != 0 && (item_dat_tbl[j][3] & (1 << soubi_chr)) != 0) {
                    if (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[j][1] == item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1]) {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
                    }
                }
            }
        }
    }
    int get_mag_zoku(GameLib app, int skl_no) {
        int zoku = -1;
        return zoku;
    }
    /// <summary>
    /// Returns a palette number for image img_no at alternative pal_ofs, or -1. Images 0 to 15 use
    /// the first table, 16 to 25 give -1, and 26 to 35 use the second table at img_no - 26. For
    /// example, img_no 26 gives 73 at pal_ofs 1, while img_no 27 at pal_ofs 1 exceeds its one-entry
    /// row and gives -1.
    /// </summary>
    int bos_pal_num_get(GameLib app, int img_no, int pal_ofs) {
        int[][] pal_tbl_enemy = { new int[]{64, 73}, new int[]{65}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1} };
        int[][] pal_tbl_npc = {
            new int[]{48}, new int[]{67, 72}, new int[]{-1}, new int[]{68}, new int[]{-1}, new int[]{-1},
            new int[]{69}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{70},
            new int[]{-1}, new int[]{71}, new int[]{-1}
        };
        if (img_no < 26) {
            if (img_no >= 16 || pal_tbl_npc[img_no].Length <= pal_ofs) {
                return -1;
            }
            return pal_tbl_npc[img_no][pal_ofs];
        }
        img_no -= 26;
        if (img_no >= 10 || pal_tbl_enemy[img_no].Length <= pal_ofs) {
            return -1;
        }
        return pal_tbl_enemy[img_no][pal_ofs];
    }
    //**************************************************
    //	プリセット使用時に表示する名前のテーブルを作る
    //--------------------------------------------------
    //	タイプ再使用のため
    //**************************************************
    void use_zoku_set(GameLib app, int chr, int mode) {
        int up, uv;

        // Resets use_zoku_tbl to a single entry of 1, leaving use_zoku_max at 1.
        app.use_zoku_max = 0;
        if (mode != 2) {//魔法・特技
            app.use_zoku_tbl[app.use_zoku_max++] = 1;
        } else {//秘技
            app.use_zoku_tbl[app.use_zoku_max++] = 1;
        }
    }
    //**************************************************
    //	アイテム系のリストを作り直す
    //--------------------------------------------------
    //	dsp	表示アイコンレン数
    //	retu	表示列
    //	mode	0
    //**************************************************
    void item_reset(GameLib app, int dsp, int retu, int mode) {
        // Rebuilds the item list for the current group through item_list_make. It then keeps the
        // cursor itemIdx and first visible index itemIdxSta in range for a page of dsp * retu
        // entries. Mode 0 adjusts by whole rows; other modes snap itemIdxSta to whole pages.
        int max, up, val;

        // selGrp maps through this table unchanged, so it must be 0 to 5.
        int[] syurui_type_tbl = { 0, 1, 2, 3, 4, 5 };
        app.have_item_list_max = 0;
        item_list_make(app, syurui_type_tbl[app.selGrp]);

        if (mode == 0) {
            if (retu == 1) {
                val = app.have_item_list_max;
            } else {
                // val rounds the count up to whole rows; for example, 7 items in 3 columns gives
                // (7 + 2) / 3 * 3 = 9.
                val = (app.have_item_list_max + (retu - 1)) / retu * retu;
            }
            // When everything fits on one page, only a cursor sitting past the end moves back one.
            if (val < dsp * retu) {
                if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max) {
                    app.itemIdx--;
                }
            } else {
                // With dsp 2 and retu 3, if the count drops from 7 to 6 then val becomes 6.
                // itemIdxSta 3 then gives 3 + 6 = 9, which is past val with whole rows, so the
                // view and cursor move back one row (3 to 0). Afterwards a cursor beyond the list
                // steps back one.
                if (app.itemIdxSta + dsp * retu >= val) {
                    if (app.itemIdxSta + dsp * retu != val && app.have_item_list_max % retu == 0) {
                        app.itemIdxSta -= retu;
                        app.itemIdx -= retu;
                    }
                    if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max) {
                        app.itemIdx--;
                    }
                }
            }
        } else {
            // itemIdxSta snaps to the start of the last page. For example, 12 items with 6 per
            // page and itemIdxSta 9 gives 12 / 6 * 6 = 12, which equals the count and so becomes
            // 6, with itemIdx one lower.
            if (app.have_item_list_max <= dsp * retu) {
                app.itemIdxSta = 0;
            } else if (app.itemIdxSta + dsp * retu > app.have_item_list_max) {
                app.itemIdxSta = app.have_item_list_max / (dsp * retu) * (dsp * retu);
                if (app.itemIdxSta == app.have_item_list_max) {
                    app.itemIdxSta -= dsp * retu;
                    app.itemIdx--;
                }
            }
            // itemIdx is finally clamped to the last entry. With an empty list it is left
            // unchanged.
            while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max) {
                app.itemIdx--;
            }
        }
    }
    //**************************************************
    //	持っているアイテム数を調べる
    //--------------------------------------------------
    //	item_no	アイテム番号
    //	flg	0,アイテム数表示で使用
    //	mode	0
    //**************************************************
    int get_have_item_num(GameLib app, int item_no, int flg, int mode = 0) {
        // Returns how many of item_no the party has: the stock count, plus one per party member
        // who has it equipped when it is equipment and flg is 0 or 2. flg 2 drops the stock count.
        // For example, 2 in stock and one member wearing it gives 3 for flg 0, 1 for flg 2 and 2
        // for flg 1. Negative item numbers give 0.
        if (item_no < 0) {
            return 0;
        }

        int num = 0, i, table = 0, roop;
        int up, num_hen, up_val, rewind_val;
        // Items below 465 keep counts in scr_flg from 720; higher numbers use scr_flg from 600,
        // offset by 465.
        if (item_no < 465) {
            num = app.scr_flg[720 + item_no];
        } else {
            num = app.scr_flg[600 + (item_no - 465)];
        }
        // With a non-zero mode, item 480 reads its count from scr_flg[1711] instead.
        if (mode != 0) {
            if (item_no == 480) {
                num = app.scr_flg[1711];
            }
        }
        if (flg == 2) {
            num = 0;
        }
        if ((item_dat_tbl[item_no][0] & (1 | 2 | 4 | 8 | 256)) != 0) {
            if (flg == 0 || flg == 2) {
                // k is the scr_hensu base of the equipment slot compared for each character,
                // chosen by the first matching type bit in column 0.
                int j, k = 0x202;
                if ((item_dat_tbl[item_no][0] & 2) != 0) {
                    k = 0x20A;
                } else if ((item_dat_tbl[item_no][0] & 4) != 0) {
                    k = 0xC78;
                } else if ((item_dat_tbl[item_no][0] & 8) != 0) {
                    k = 0x212;
                } else if ((item_dat_tbl[item_no][0] & 256) != 0) {
                    k = 0x1D2;
                } else if ((item_dat_tbl[item_no][0] & 512) != 0) {
                    k = 0x252;
                } else if ((item_dat_tbl[item_no][0] & 1024) != 0) {
                    k = 0x4C3;
                }
                // Up to six party slots are checked, stopping at the first empty one.
                for (j = 0; j < 6; j++) {
                    int val = app.scr_hensu[269 + j];
                    if (val < 0) {
                        break;
                    }
                    if (app.scr_hensu[k + val] == item_no) {
                        num++;
                    }
                    // For base 0x212, five more per-character slots are also compared, so one
                    // character can add more than one.
                    if (k == 0x212) {
                        if (app.scr_hensu[466 + val] == item_no) {
                            num++;
                        }
                        if (app.scr_hensu[594 + val] == item_no) {
                            num++;
                        }
                        if (app.scr_hensu[1219 + val] == item_no) {
                            num++;
                        }
                        if (app.scr_hensu[1227 + val] == item_no) {
                            num++;
                        }
                        if (app.scr_hensu[1235 + val] == item_no) {
                            num++;
                        }
                    }
                }
            }
        }
        return num;
    }
    /// <summary>
    /// Both checks are true only while scr_msg_wait is 3 or mov_next_flg is set. This one is true
    /// when no movement is active, or when plyIdx is in the move table and num is plyIdx.
    /// </summary>
    bool move_play_chk(GameLib app, int num) {
        if (app.scr_msg_wait == 3 || app.mov_next_flg == true) {
            if (app.move_act_flg == 0 || (move_chr_chk(app, app.plyIdx) >= 0 && num == app.plyIdx)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when any movement is active or when num itself holds a move slot.
    /// </summary>
    bool move_char_chk(GameLib app, int num) {
        if (app.scr_msg_wait == 3 || app.mov_next_flg == true) {
            if (app.move_act_flg != 0 || move_chr_chk(app, num) >= 0) {
                return true;
            }
        }
        return false;
    }
    //**************************************************
    //	MOVE申請テーブルを初期化する
    //--------------------------------------------------
    //**************************************************
    void move_chr_init(GameLib app) {
        // Clears all 16 move slots and the shared counters. A -1 in MoveChr marks a free slot for
        // move_chr_chk and move_chr_make_idx_get.
        for (int i = 0; i < 16; i++) {
            app.MoveChr[i] = -1;
            app.move_pos_idx[i] = 0;
            app.move_pos_cnt[i] = 0;
            app.move_lop_flg[i] = 0;
            app.move_wait_time[i] = 0;
            app.move_alpha_spd[i] = 0;
        }
        app.move_act_flg = app.move_chr_cnt = 0;
        app.move_lop_chr = -1;
        app.move_aft_eve = -1;
        app.npc_eve_req = -1;
    }

    //**************************************************
    //	MOVE申請キャラクター用テーブルを取得
    //--------------------------------------------------
    //	num	キャラ番号
    //**************************************************
    int move_chr_make_idx_get(GameLib app, int num) {
        // Claims the first free move slot for num, returns its index and increments move_chr_cnt.
        // Returns -1 when num already has a slot, when the table is full, or when num is below 200
        // and bit 0 of its gchr_flg is clear; numbers 200 and up skip that check.
        int up = move_chr_chk(app, num);
        if (up == -1) {
            if (num < 200 && (app.gchr_flg[num] & 1) == 0) {
                return -1;
            }
            for (int i = 0; i < 16; i++) {
                if (app.MoveChr[i] == -1) {
                    app.MoveChr[i] = num;
                    app.move_chr_cnt++;
                    return i;
                }
            }
        }
        return -1;
    }

    //**************************************************
    //	MOVE申請テーブルを確認する
    //--------------------------------------------------
    //	num	キャラ番号
    //**************************************************
    int move_chr_chk(GameLib app, int num) {
        // Linear search returning the first slot holding num, or -1.
        for (int i = 0; i < 16; i++) {
            if (app.MoveChr[i] == num) {
                return i;
            }
        }
        return -1;
    }

    //**************************************************
    //	MOVE申請キャラクターの動きをキャンセルする
    //--------------------------------------------------
    //	num	キャラ番号
    //**************************************************
    void move_chr_kill(GameLib app, int num) {
        // move_chr_cnt is recounted during the loop. Freed slots are not counted and every other
        // occupied slot adds one, so it ends as the number of remaining movers.
        app.move_chr_cnt = 0;
        for (int i = 0; i < 16; i++) {
            if (app.MoveChr[i] == num) {
                // For character numbers below 200 the movement's side effects are undone. Warp
                // walking stops for the player, and a pending after-move event is passed to
                // npc_eve_req. Speed is restored from the value saved for this slot, and the move
                // direction is set to the facing direction.
                if (num < 200) {
                    if (num == app.plyIdx && app.worpWalk != 0) {
                        app.worpWalk = 0;
                    }
                    if (app.move_aft_eve == num) {
                        app.npc_eve_req = app.move_aft_eve;
                        app.move_aft_eve = -1;
                    }
                    app.gchr_spd[num] = app.move_chr_spd_mem[i];

                    app.gchr_move_muki[num] = app.gchr_muki[num];
                }
                // Every slot holding num is freed, not only the first.
                app.MoveChr[i] = -1;
                app.move_pos_idx[i] = app.move_pos_cnt[i] = 0;
                app.move_alpha_spd[i] = 0;
            } else {
                if (app.MoveChr[i] != -1) {
                    app.move_chr_cnt++;
                }
            }
        }

        // With no movers left, the active flag and loop character are reset.
        if (app.move_chr_cnt == 0) {
            app.move_act_flg = 0;
            app.move_lop_chr = -1;
        }
    }
}
