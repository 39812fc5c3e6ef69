/*
 * Runs three menu screens. The first is a placement screen: the user moves a sprite, by analog
 * touch or by stepped digital keys, inside a bounded rectangle, and then chooses confirm, reset or
 * a cycling percentage value. The position is kept as x/y offsets in selEqu and genCnt, and it is
 * saved only when confirmed. The second is a help viewer with two phases: phase 0 picks one of ten
 * topics, and phase 1 scrolls that topic's lines by keys, drag with inertia or a scroll bar, while
 * the draw routine reads inline markup in each line. Each menu's ctrl, draw and ret routines are
 * registered together with add_menu, and they share state through fields on GameLib.
 */
using System.Text;

public partial class gameSystem
{
    //---------------------------------------------------------
    /*メニュー設定*/
    private void menu_setting_ctrl(GameLib app)
    {
        int h, size_x, size_y;
        int flg = 0;
        // by is the base y of the sprite. menu_setting_draw uses the literal 340 for the same
        // base, so the two values must change together.
        int by = 340;

        // Input is processed only when no menu transition is running (menu_act_time 0) and the
        // title-side menu is not closing.
        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
        {
            if ((app.selGrp != 0) || (app.title_jump != 0))
            {
                // A direct pick from the 114688 mask counts only when no bit of 1225 is held in
                // joyCnt. Picking the item that is already current sets flg, so it acts like a
                // select press below. Picking a new item moves the cursor, or in touch mode
                // activates it at once.
                if (((app.joyCnt & 1225L) == 0) && ((app.joyTrg & 114688L) != 0))
                {
                    h = get_sc_key_idx(app.joyTrg & 114688L);
                    if (h != app.selAsk)
                    {
                        app.selAsk = h;
                        if (touch_mode == 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                        }
                        else
                        {
                            flg = 1;
                        }
                    }
                    else
                    {
                        flg = 1;
                    }
                }

                // Move branch. It runs for any held analog bit, or for the move keys once selItm
                // has switched into move mode.
                if (((app.joy & _KEY_DIR_ANA_ALL2) != 0) || ((app.selItm != 0) && ((app.joy & DEF_KEY_MOVE) != 0)))
                {
                    // The sprite size is scaled by KEY_ALL_WORK_IDX percent under the same
                    // sys_save condition that the reset and draw code test, so the clamps below
                    // use the size that is actually drawn.
                    size_x = get_sys_image_size(2, 0);
                    size_y = get_sys_image_size(2, 1);
                    if ((app.sys_save[KEY_DIR_14] == 3) || (app.sys_save[KEY_DIR_28] == 1))
                    {
                        size_x = size_x * KEY_ALL_WORK_IDX / 100;
                        size_y = size_y * KEY_ALL_WORK_IDX / 100;
                    }

                    if ((app.joy & _KEY_DIR_ANA_ALL2) != 0)
                    {
                        // Touch input treats the gauge point as the sprite centre: half the size
                        // is subtracted, then the base origin. Example with screen_ofy 0 and
                        // size_y 100: a touch at y 500 gives genCnt = 500 - 50 - 340 = 110.
                        app.selEqu = (shared_data.analog_gage_x_w[1] - size_x / 2) - KEY_DIR_30;
                        app.genCnt = (shared_data.analog_gage_y_w[1] - size_y / 2) - by - (screen_ofy * 2);
                    }
                    else
                    {
                        // Digital steps accelerate. Each held frame moves by 10 + selUse, and
                        // selUse grows to a cap of 10, so steps run 10, 11, … 20 and then stay at
                        // 20. selUse is reset once the move keys are released.
                        if ((app.joy & 1L) != 0)
                        {
                            app.genCnt -= 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }
                        if ((app.joy & 8L) != 0)
                        {
                            app.genCnt += 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }
                        if ((app.joy & 128L) != 0)
                        {
                            app.selEqu -= 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }
                        if ((app.joy & 64L) != 0)
                        {
                            app.selEqu += 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }
                    }

                    // Clamps x so that the sprite's left edge is not below KEY_DIR_16 and its
                    // right edge is not beyond 470.
                    if (KEY_DIR_30 + app.selEqu < KEY_DIR_16)
                    {
                        app.selEqu = KEY_DIR_16 - KEY_DIR_30;
                    }
                    else if ((KEY_DIR_30 + app.selEqu) + size_x > 470)
                    {
                        app.selEqu = (470 - KEY_DIR_30) - size_x;
                    }

                    // Clamps y so that the sprite stays within 170..610 in absolute terms. With
                    // size_y 100, genCnt stays in -170..170 (170 - 340 and 610 - 340 - 100).
                    if (by + app.genCnt < 170)
                    {
                        app.genCnt = 170 - by;
                    }
                    else if ((by + app.genCnt) + size_y > 610)
                    {
                        app.genCnt = (610 - by) - size_y;
                    }
                }
                else if ((app.selItm == 0) || (flg == 1))
                {
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (flg == 1))
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        // selAsk 0 confirms. Reached from the title, it applies and saves the
                        // position and stays on screen. Otherwise genFlg = 1 makes
                        // menu_setting_ret apply and save it before closing.
                        if (app.selAsk == 0)
                        {
                            app.genFlg = 1;
                            if (app.title_jump != 0)
                            {
                                app.genFlg = 0;
                                app.sub_menu_flg = 0;
                                app.selItm = 0;
                                app.selUse = 0;
                                key_pos_chg(app.selEqu, app.genCnt);
                                key_pos_save(app, app.selEqu, app.genCnt);
                            }
                            else
                            {
                                app.selItm = 0;
                                app.selUse = 0;
                                menu_setting_ret(app);
                            }
                        }
                        else if (app.selAsk == 1)
                        {
                            // selAsk 1 resets the offsets to 0. Under the scaled condition y is
                            // set so that the scaled sprite's bottom touches 610; a scaled height
                            // of 100 gives genCnt 170.
                            app.selEqu = 0;
                            app.genCnt = 0;
                            
                            if ((app.sys_save[KEY_DIR_14] == 3) || (app.sys_save[KEY_DIR_28] == 1))
                            {
                                app.genCnt = 610 - (by + get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX / 100);
                            }
                        }
                        else
                        {
                            // selAsk 2 cycles the stored value through 10, 20 … 100 and wraps back
                            // to 10, then persists it. The draw routine passes this value to
                            // SprReqSub and shows it with a % sign.
                            app.sys_save[KEY_DIR_30] += 10;
                            if (app.sys_save[KEY_DIR_30] > 100)
                            {
                                app.sys_save[KEY_DIR_30] = 10;
                            }
                            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        }
                    }
                    else if ((app.joyCnt & 128L) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        app.selItm = 1;
                    }
                    else if ((app.joyCnt & 9L) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        if ((app.joyCnt & 8L) != 0)
                        {
                            app.selAsk++;
                            if (app.selAsk > 2)
                            {
                                app.selAsk = 0;
                            }
                        }
                        else
                        {
                            app.selAsk--;
                            if (app.selAsk < 0)
                            {
                                app.selAsk = 2;
                            }
                        }
                    }
                }
                else if ((app.joy & DEF_KEY_MOVE) == 0)
                {
                    // In move mode with the move keys released, the step acceleration restarts
                    // from 10.
                    app.selUse = 0;
                }
            }
        }

        // Reached from the title screen, this menu has no kill_menu path. An end flag hands each
        // frame to menu_option_ctrl. The first soft-key press leaves move mode; the next discards
        // the unsaved offsets and returns to the option title.
        if ((app.title_jump != 0) && (app.menu_act_time == 0))
        {
            if (app.title_menu_end_flg != 0)
            {
                app.sub_menu_flg = 0;
                app.genFlg = 0;
                app.genCnt = 0;
                menu_option_ctrl(app);
            }
            else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, KEY_DIR_9, 1);
                if (app.selItm != 0)
                {
                    app.selItm = 0;
                }
                else
                {
                    app.genFlg = 0;
                    app.genCnt = 0;
                    app.selEqu = 0;
                    app.sub_menu_flg = 0;
                    app.menu_title = "オプション";
                }
            }
        }
    }

    private void menu_setting_draw(GameLib app)
    {
        int i, x, y, flg, cc, size_x;
        string [] size_p=new string[]{"決　定", "やりなおし"};

        // Fills the 440x440 placement rectangle (y 170..610), the same y bounds that
        // menu_setting_ctrl clamps against.
        window_draw(app, 6, 8, 948, 74, 4, 1, 100);
        fillRectRGB(KEY_DIR_16 - disp_size_ofs, 170 + screen_ofy, 440, 440, -855694593, 0, 1);
        // Screen position uses the same offset formula as the ctrl routine, shifted by
        // disp_size_ofs horizontally and screen_ofy vertically.
        x = KEY_DIR_30 + app.selEqu - disp_size_ofs;
        y = 340 + app.genCnt + screen_ofy;
        size_x = 100;
        if ((app.sys_save[KEY_DIR_14] == 3) || (app.sys_save[KEY_DIR_28] == 1))
        {
            size_x = size_x * KEY_ALL_WORK_IDX / 100;
        }
        // The last two arguments pass the saved percentage from sys_save[KEY_DIR_30] against a
        // base of 100.
        SprReqSub(shared_data.sys_tex_font[2], x, y, -1, -1, -1, -1, 0, 0, size_x, size_x, 0, -1, 0, app.sys_save[KEY_DIR_30], 100);
        sys_key_req(KEY_DIR_ANA_ALL2, KEY_DIR_16 - disp_size_ofs, 170 + screen_ofy, 440, 440, 1, 2);
        __setColor(app, 0xffffff);
        setShadowColor(app, 0);
        drawString_sub(app, "操作パッド、ボタンの透明度設定", 710, 128, 9);
        flg = KEY_DIR_2;
        cc = 0;
        __setColor(app, 0xffffff);
        // An item is highlighted (flag bit 16384, cc 4, yellow text) only when it is selected,
        // sys_save[KEY_DIR_17] is nonzero and move mode is off. The buttons below use the same
        // rule.
        if (((app.selAsk == 2) && (app.sys_save[KEY_DIR_17] != 0)) && (app.selItm == 0))
        {
            flg |= 16384;
            __setColor(app, 0xffff00);
            cc = 4;
        }
        draw_win_cur_area(app, 614, 163, 208, 70, flg, cc, 100, _KEY_DIR_DOWN_R);
        drawString_sub(app, string.Empty + get_str_large_num(app, app.sys_save[KEY_DIR_30], 1) + "%", 718, 186, 9);
        __setColor(app, 0xffffff);
        drawString_sub(app, "画面左下の操作パッドをお好みの位置へタップ、もしくはドラッグしてください。", 480, KEY_DIR_2, 9);
        drawString_sub(app, "左の四角いエリア内であればどこでも自由に配置できます。", 480, KEY_DIR_MENU, 9);
        // Draws the two buttons for selAsk 0 and 1, 110 pixels apart at y 343 and 453, with ids 14
        // and 15.
        for (i = 0; i < 2; i++)
        {
            x = 564;
            y = 340 + 3 + i * 110;
            flg = KEY_DIR_2;
            cc = 0;
            __setColor(app, 0xffffff);
            if (((i == app.selAsk) && (app.sys_save[KEY_DIR_17] != 0)) && (app.selItm == 0))
            {
                flg |= 16384;
                __setColor(app, 0xffff00);
                cc = 4;
            }
            draw_win_cur_area(app, x, y, 310, 70, flg, cc, 100, 14 + i);
            drawString_sub(app, size_p[i], x + 155, y + KEY_DIR_9, 9);
        }
    }

    /// <summary>
    /// Back handling takes two steps. The first press only leaves move mode. The next applies and
    /// saves the position if confirm set genFlg, clears the shared offsets and removes this menu.
    /// </summary>
    private void menu_setting_ret(GameLib app)
    {
        if (app.selItm != 0)
        {
            app.selItm = 0;
        }
        else
        {
            if (app.genFlg != 0)
            {
                key_pos_chg(app.selEqu, app.genCnt);
                key_pos_save(app, app.selEqu, app.genCnt);
            }
            app.menu_title = "オプション";
            app.genFlg = 0;
            app.genCnt = 0;
            app.selEqu = 0;
            kill_menu();
        }
    }

    /*ヘルプ*/
    private void menu_help_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        
        // Resets the topic cursor and scroll state so that every entry starts at the first topic
        // in list phase 0.
        app.help_idx = app.help_sub_idx = 0;
        app.help_idx_sta = 0;
        app.selGrp = 3;
        GSYS.res_unload_req_flg = 1;

        // In the normal menu, the three help routines are registered as a menu. From the title,
        // gamPha is changed instead and the title path at the end of menu_help_ctrl handles exit.
        if (app.title_jump == 0)
        {
            add_menu(menu_help_ctrl, menu_help_draw, menu_help_ret);
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg2 = KEY_DIR_17;
            app.gamPha = KEY_DIR_4;
        }

        sel_ctrl_sub_init(app, 2, app.help_sub_idx, 10, 2, 1);
        app.sys_menu_pha = 0;

        // -1 marks "no drag in progress", so the first drag frame records its base scroll position
        // instead of applying a delta.
        app.help_idx_ana_y = -1;
        app.help_idx_ana_spd = 0;
        app.genCnt = 0;
        app.menu_title = "ヘルプ";
    }

    private void menu_help_ctrl(GameLib app)
    {
        int dx, h, h2;
        int flg = 0;
        int cnt = 0;

        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
        {
            if ((app.selGrp != 0) || (app.title_jump != 0))
            {
                int param;
                int spd, deg;
                int start_x;
                int start_y;

                if (app.sys_menu_pha == 0)
                {
                    // A direct topic pick counts only when no bit of 1225 is held. Picking the
                    // current topic opens it (cnt 1). A different topic moves the cursor, and flg
                    // blocks select and sel_ctrl for this frame.
                    if (((app.joyCnt & 1225L) == 0) && ((app.joyTrg & 16760832L) != 0))
                    {
                        h = get_sc_key_idx(app.joyTrg & 16760832L);
                        if (h == app.help_sub_idx)
                        {
                            cnt = 1;
                        }
                        else
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            flg = 1;
                            app.help_sub_idx = (sbyte)h;
                            sel_ctrl_sub_init(app, 2, app.help_sub_idx, 10, 2, 1);
                        }
                    }
                    if (flg == 0)
                    {
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (cnt != 0))
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            // Opening a topic enters phase 1, resets the scroll and inertia, and
                            // takes the title from help_head. It then loads the topic's image set
                            // into slot KEY_DIR_26, using table_help indexed by topic 0..9. That
                            // slot is freed on return to the list.
                            app.sys_menu_pha = 1;
                            app.help_idx = 0;
                            app.help_idx_sta = 0;
                            app.help_idx_ana_spd = 0;
                            app.menu_title = get_pname_chg(app, help_head[app.help_sub_idx]);

                            int[] table_help =
                            {
                                4, 4, 4, 4, 12,
                                13, 13, 13, 13, 13
                            };
                            image_ptn_set_name_png(app, "set", KEY_DIR_26, help_ptn, 1346, table_help[app.help_sub_idx], KEY_ALL_WORK_IDX);
                        }
                        else
                        {
                            app.help_sub_idx = (sbyte)sel_ctrl(app);
                        }
                    }
                }
                else
                {
                    // Triggers become scroll codes that act like held keys below: cnt 1 like bit
                    // 128, cnt 2 like bit 64, cnt 3 like bit 1 and cnt 4 like bit 8.
                    if ((app.joyCnt & 1225L) == 0)
                    {
                        if ((app.joyTrg & _KEY_DIR_4) != 0)
                        {
                            cnt = 1;
                        }
                        else if ((app.joyTrg & _KEY_DIR_5) != 0)
                        {
                            cnt = 2;
                        }
                        else if ((app.joyCnt & _KEY_DIR_SC_UP) != 0)
                        {
                            cnt = 3;
                        }
                        else if ((app.joyCnt & _KEY_DIR_SC_DN) != 0)
                        {
                            cnt = 4;
                        }
                    }
                    dx = drag_ctrl(0, out param, out spd, out deg, out start_x, out start_y, true, 7, 6);
                    // Touch scrolling runs while a drag reports speed or while inertia from an
                    // earlier fling is still active.
                    if (spd != 0 || app.help_idx_ana_spd != 0)
                    {
                        if (app.help_idx_ana_spd != 0)
                        {
                            // A new drag (drag_start_y[0] set) stops the inertia and rebases on
                            // the current scroll. Otherwise the scroll moves by -speed/65535 and
                            // the speed decays to 85% each frame. Example: 20*65535 scrolls by
                            // -20, then 17, 14, 12, 10, 8, 7, 6, and stops once the whole part is
                            // within ±5.
                            if (drag_start_y[0] != -1)
                            {
                                app.help_idx_ana_y = 0;
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_spd = 0;
                            }
                            else
                            {
                                app.help_idx_sta = (short)(app.help_idx_sta + (app.help_idx_ana_spd * -1 / 65535));
                                app.help_idx_ana_spd = app.help_idx_ana_spd * 85 / 100;
                                if ((app.help_idx_ana_spd / 65535 <= 5) && (app.help_idx_ana_spd / 65535 >= -5))
                                {
                                    app.help_idx_ana_spd = 0;
                                }
                            }
                        }
                        else
                        {
                            spd *= -1;
                            // The first drag frame stores the base offset. Later frames set the
                            // scroll to that base plus the negated drag distance. A dx of 6..9 or
                            // 14..KEY_DIR_3 also sets a fling speed KEY_DIR_6 + steps*KEY_DIR_1,
                            // scaled by 65535, negative for the first range.
                            if (app.help_idx_ana_y == -1)
                            {
                                app.help_idx_ana_y = 0;
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_spd = 0;
                            }
                            else
                            {
                                app.help_idx_sta = (short)(app.help_idx_sta_bk + spd);
                                if (dx >= 6 && dx <= 9)
                                {
                                    app.help_idx_ana_spd = -(KEY_DIR_6 + (dx - 6) * KEY_DIR_1) * 65535;
                                }
                                else if (dx >= 14 && dx <= KEY_DIR_3)
                                {
                                    app.help_idx_ana_spd = (KEY_DIR_6 + (dx - 14) * KEY_DIR_1) * 65535;
                                }
                            }
                        }
                        // The touch scroll is clamped to 0..(lines - KEY_DIR_1)*KEY_DIR_16. At
                        // either end the inertia stops and the drag start is reset, so the next
                        // frame rebases instead of jumping.
                        if (app.help_idx_sta < 0)
                        {
                            app.help_idx_sta = 0;
                            app.help_idx_sta_bk = app.help_idx_sta;
                            app.help_idx_ana_spd = 0;
                            drag_ctrl_start_pos_set(0, 0, 0);
                        }
                        else if (app.help_idx_sta > (help[(int)app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16)
                        {
                            app.help_idx_sta = (short)((help[(int)app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
                            app.help_idx_sta_bk = app.help_idx_sta;
                            app.help_idx_ana_spd = 0;
                            drag_ctrl_start_pos_set(0, 0, 0);
                        }
                    }
                    else
                    {
                        // With no drag the marker returns to -1. The analog bar maps the cursor
                        // over 322 pixels to the full range: h2 161 gives deg 32767, which is
                        // about half the maximum scroll.
                        app.help_idx_ana_y = -1;
                        if ((app.joy & _KEY_DIR_ANA_ALL3) != 0)
                        {
                            h2 = get_analog_item_bar_cur_pos(app, 160, 322, 0, 2);
                            deg = (h2 * 65535 / 322);
                            app.help_idx_sta = (short)((help[(int)app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16 * deg / 65535);
                        }
                        else if ((app.joyCnt & 1L) != 0 || cnt == 3)
                        {
                            // Held scrolling accelerates. genCnt grows by 2 per frame up to
                            // KEY_DIR_14, and each frame moves 6*genCnt pixels. At the top, a
                            // further press wraps to the last scroll position.
                            app.genCnt += 2;
                            if (app.genCnt > KEY_DIR_14)
                            {
                                app.genCnt = KEY_DIR_14;
                            }
                            if (app.help_idx_sta > 0)
                            {
                                app.help_idx_sta -= (short)((2+ 4)  * app.genCnt);
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                            else
                            {
                                app.help_idx_sta = (short)((help[(int)app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                        }
                        else if ((app.joyCnt & 8L) != 0 || cnt == 4)
                        {
                            app.genCnt += 2;
                            if (app.genCnt > KEY_DIR_14)
                            {
                                app.genCnt = KEY_DIR_14;
                            }
                            // The downward limit keeps the 450-pixel view inside the text height
                            // (lines*KEY_DIR_16). An exact match means the view is already at the
                            // bottom, so the press wraps to the top.
                            if (app.help_idx_sta + 450 == help[(int)app.help_sub_idx].Length * KEY_DIR_16)
                            {
                                app.help_idx_sta = 0;
                            }
                            else
                            {
                                app.help_idx_sta += (short)((2+4) * app.genCnt);
                                if (app.help_idx_sta + 450 > help[(int)app.help_sub_idx].Length * KEY_DIR_16)
                                {
                                    app.help_idx_sta = (short)(help[(int)app.help_sub_idx].Length * KEY_DIR_16 - 450);
                                }
                            }
                        }
                        else if ((app.joyCnt & 128L) != 0 || cnt == 1)
                        {
                            if (app.help_idx_sta > 0)
                            {
                                // Page steps move a fixed 14*15 = 210 pixels, with the same wrap
                                // at the top and bottom as the held scroll.
                                app.help_idx_sta -= (14*15);
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                            else
                            {
                                app.help_idx_sta = (short)((help[(int)app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                        }
                        else if ((app.joyCnt & 64L) != 0 || cnt == 2)
                        {
                            if (app.help_idx_sta + 450 == help[(int)app.help_sub_idx].Length * KEY_DIR_16)
                            {
                                app.help_idx_sta = 0;
                            }
                            else
                            {
                                app.help_idx_sta += (14*15);
                                if (app.help_idx_sta + 450 > help[(int)app.help_sub_idx].Length * KEY_DIR_16)
                                {
                                    app.help_idx_sta = (short)(help[(int)app.help_sub_idx].Length * KEY_DIR_16 - 450);
                                }
                            }
                        }
                        // Acceleration restarts whenever neither bit 1 nor bit 8 is held.
                        if ((app.joy & 9L) == 0)
                        {
                            app.genCnt = 0;
                        }
                    }
                }
            }
        }

        if (app.title_jump != 0 && app.menu_act_time == 0)
        {
            // Title-side exit runs one frame after title_menu_end_flg is raised. It restores the
            // saved game phase and music, resets the soft keys, puts the cursor back on selSys and
            // clears the title-jump state.
            if (app.title_menu_end_flg != 0)
            {
                app.gamPha = app.bk_gamPha;
                bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.not_flip_cnt = 1;
                if (app.title_jump != 0)
                {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);

                app.title_jump = 0;
                app.sys_menu_pha = 0;
                app.title_menu_end_flg = 0;
                GSYS.res_unload_req_flg = 1;
            }
            else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, KEY_DIR_9, 1);
                // In phase 0 the press raises title_menu_end_flg, which the branch above handles
                // on a later frame. In phase 1 it frees the topic images and returns to the list,
                // like menu_help_ret.
                if ((app.sys_menu_pha == 0) || ((app.joyTrg & _KEY_DIR_SOFT1) == 0))
                {
                    app.title_menu_end_flg = 1;
                    app.sftKeyChg = 0;
                }
                else
                {
                    image_delete(app, KEY_DIR_26);
                    app.menu_title = "ヘルプ";
                    app.sys_menu_pha = 0;
                }
            }
        }
    }

    private void menu_help_draw(GameLib app)
    {
        int x=463;
        int y, w;
        int i, j, h, l, m, n, mode, flg, cc;
        int yy = 94;
        int cnt = 0;
        // Colour table used by the "@d" line prefix, indexed by a single digit.
        int [] help_col_tbl = new int [] {  0xf3d700, 0x815e2d, 0x9ae200, 0x110bbff, 0x4becff, 0x4becff };
        StringBuilder s = new StringBuilder();

        snd_on_off_chk(app);

        if (app.sys_menu_pha == 0)
        {
            for (i = 0; i < 10; i++)
            {
                // Ten topic boxes in two columns. For example, i = 3 gives x = 89 + 394 = 483 and
                // y = 115 + 105 = 220.
                x = 89 + i % 2 * 394;
                yy = 115 + i / 2 * 105;
                flg = KEY_DIR_2;
                cc = 0;
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                if (i == app.help_sub_idx)
                {
                    cc = 4;
                    flg |= 16384;
                    __setColor(app, 0xffff00);
                }
                draw_win_cur_area(app, x, yy, 376, 70, flg, cc, 100, 14 + i);
                drawString_sub(app, get_pname_chg(app, help_head[i]), x + 200 - KEY_DIR_SC_UP, yy + KEY_DIR_9, 9);
            }
            window_draw(app, 6, 8, 948, 74, 4, 1, 100);  // 注意書き枠
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            for (i = 0; i < 2; i++)
            {
                // Each topic has two description lines in help_head_setumei, at index topic*2 and
                // topic*2+1.
                drawString_sub(app, get_pname_chg(app, help_head_setumei[app.help_sub_idx * 2 + i]), 480, KEY_DIR_2 + i * KEY_DIR_16, 9);
            }
        }
        else
        {
            // The scroll offset splits into the first visible line (mode) and a pixel remainder
            // (h). A partial scroll draws one extra line, and every line is raised by h.
            mode = app.help_idx_sta / KEY_DIR_16;
            h = app.help_idx_sta % KEY_DIR_16;
            // Area 0 is the drag region that drag_ctrl(0, …) reads in menu_help_ctrl.
            drag_area_set(0, 4, 70, 863, 516, 0, 0, 0, 0, 0, 0, 0, 0);
            setClipPush();
            setClip(0, yy, 960, 450);
            l = KEY_DIR_1;
            if (h != 0)
            {
                l++;
            }
            w = x;
            for (i = 0; i < l; i++)
            {
                if (i >= help[(int)app.help_sub_idx].Length)
                {
                    break;
                }
                j = 0;
                x = w;
                if (help [(int)app.help_sub_idx] [i + cnt + mode].Length > 0)
                {
                    __setColor(app, 0xffffff);
                    // Line markup is read in a fixed order: any number of "#NNN" image entries
                    // (three digits into help_ptn_tbl, drawn when entry 0 is not negative), then
                    // an optional "$n$" x shift, then an optional "@d" colour, and finally the
                    // text.
                    while (help [(int)app.help_sub_idx] [i + cnt + mode] [j] == '#')
                    {
                        n = int.Parse(help [(int)app.help_sub_idx] [i + cnt + mode].Substring(j + 1, 3));
                        if (help_ptn_tbl[n][0] >= 0)
                        {
                            draw_ptn(app, help_ptn_tbl[n][0], help_ptn_tbl[n][1], yy + help_ptn_tbl[n][2] - h);
                        }
                        j += 4;
                    }

                    // Reads the digits between the two '$' signs and adds them to x. Example:
                    // "$40$text" finds the closing '$' at m = 3, parses "40", shifts x by 40 and
                    // continues at j = 4.
                    if (help [(int)app.help_sub_idx] [i + cnt + mode] [j] == '$')
                    {
                        m = 1;
                        while (help [(int)app.help_sub_idx] [i + cnt + mode] [j + m] != '$')
                        {
                            m++;
                            if (j + m >= help [(int)app.help_sub_idx] [i + cnt + mode].Length)
                            {
                                break;
                            }
                        }
                        n = int.Parse(help [(int)app.help_sub_idx] [i + cnt + mode].Substring(j + 1, m - 1));
                        x += n;
                        j += m + 1;
                    }

                    if (help [(int)app.help_sub_idx] [i + cnt + mode] [j] == '@')
                    {
                        n = int.Parse(help [(int)app.help_sub_idx] [i + cnt + mode].Substring(j + 1, 1));
                        __setColor(app, help_col_tbl[n]);
                        j += 2;
                    }

                    // '*' draws the rest of the line centred on x 479. '&' allows inline colour
                    // changes. Any other character starts plain text drawn from x.
                    if (help [(int)app.help_sub_idx] [i + cnt + mode] [j] == '*')
                    {
                        drawStringCenter(get_pname_chg(app, help [(int)app.help_sub_idx] [i + cnt + mode].Substring(j + 1)), 479, yy - h);
                    }
                    else if (help [(int)app.help_sub_idx] [i + cnt + mode] [j] == '&')
                    {
                        s.Length = 0;
                        // Text is drawn in segments: each "%Cd" draws the text gathered so far,
                        // advances x by its width and switches to col_tbl[d]. Example:
                        // "@2&abc%C1def" draws "abc" in colour 2 and then "def" in col_tbl[1] just
                        // after it.
                        for (m = j + 1; m < help [(int)app.help_sub_idx] [i + cnt + mode].Length; m++)
                        {
                            if (help [(int)app.help_sub_idx] [i + cnt + mode] [m] == '%' && help [(int)app.help_sub_idx] [i + cnt + mode] [m + 1] == 'C')
                            {
                                _drawString(get_pname_chg(app, s.ToString()), x, yy - h);
                                x += get_str_width(s.ToString());
                                s.Length = 0;
                                n = int.Parse(help [(int)app.help_sub_idx] [i + cnt + mode].Substring(m + 2, 1));
                                __setColor(app, col_tbl[n]);
                                m += 2;
                            }
                            else
                            {
                                s.Append(help [(int)app.help_sub_idx] [i + cnt + mode] [m]);
                            }
                        }
                        if (s.Length > 0)
                        {
                            _drawString(get_pname_chg(app, s.ToString()), x, yy - h);
                        }
                    }
                    else
                    {
                        _drawString(get_pname_chg(app, help [(int)app.help_sub_idx] [i + cnt + mode].Substring(j)), x, yy - h);
                    }
                }
                // Lines are KEY_DIR_16 pixels apart, the same unit that turns help_idx_sta into a
                // line index above.
                yy += KEY_DIR_16;
            }
            setClipPop();
            // The scroll bar takes the total text height, the 450-pixel view (the clip height
            // above) and the current offset.
            draw_item_bar_analog(app, 910, 130, 382, help [(int)app.help_sub_idx].Length * KEY_DIR_16, 450, app.help_idx_sta);
        }
    }

    private void menu_help_ret(GameLib app)
    {
        // In phase 0, back closes help and restores the main menu cursor on selMnu. In phase 1 it
        // only returns to the topic list and frees the topic images.
        if (app.sys_menu_pha == 0)
        {
            sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
            app.sub_cock_draw_cancel_flg = 0;
            app.genCnt = 0;
            app.menu_title = "MENU";
            kill_menu();
        }
        else
        {
            image_delete(app, KEY_DIR_26);
            app.menu_title = "ヘルプ";
            app.sys_menu_pha = 0;
        }
    }

    private void menu_item_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.have_item_list_max = 0;
        app.show_item_sel = 0;
        app.selGrp = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.player_max = (sbyte)player_num_get(app);
        // Builds the held-item list, which sets have_item_list_max; selSys becomes 1 only when at
        // least one item exists.
        item_list_make(app, 0);

        if (app.have_item_list_max > 0)
        {
            app.selSys = 1;
        }

        sel_ctrl_init(app, 1, app.selGrp, 6);
        GSYS.res_unload_req_flg = 1;
        app.genCnt = 0;
        app.menu_title = "アイテム";
        menu_flick_init(app);
        page_window_touch_init(app);
        app.item_dust_flg = 0;
        app.genFlg = 0;

        // The ctrl, draw and ret routines are registered after all fields are reset, so the first
        // frame sees the initial state.
        add_menu(menu_item_ctrl, menu_item_draw, menu_item_ret);
    }
}
