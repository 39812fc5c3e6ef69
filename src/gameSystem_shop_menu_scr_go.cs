public partial class gameSystem
{
    /// <summary>
    /// Builds the shop menu for the mode in num by filling the parallel arrays menu_one_page_data,
    /// shop_item_list, shop_price_list and shop_buy_num_list, using mnuMax both as the entry count
    /// and as the next free slot. Modes 1, 2, 7, 8 and 9 build lists, mode 6 hands the list to
    /// menu_mission_init, and any other value builds nothing and leaves mnuMax at 0. The shared
    /// cursor and touch reset at the end runs for every num.
    /// </summary>
    private void shop_menu_make(GameLib app, int num, int shop_no)
    {
        app.mnuMax = 0;
        // num is stored in scr_hensu[301]; mode 9 later overwrites it with 0.
        app.scr_hensu[301] = (short)num;

        if (num == 1)
        {
            // Indices below 100 and from 358 up are used as item numbers directly, while 100 to
            // 357 are remapped through soubi_item_narabi_chg_tbl[i - 100], so that band is listed
            // in the table's order; for example i = 100 reads table entry 0.
            for (int i = 0; i < 465; i++)
            {
                if (i < 100 || i >= 358)
                {
                    // item_shop_tbl holds one bit per shop; shop_no 3 tests bit value 8. C# masks
                    // the shift count to five bits, so shop_no 32 would test bit 0 again.
                    if ((item_shop_tbl[i] & (1 << shop_no)) != 0)
                    {
                        // A condition entry of -1 means no condition; otherwise it is an index
                        // into scr_hensu, and the item is listed only when that variable is
                        // exactly 1.
                        if ((item_shop_jyoken_tbl[i] == -1) || app.scr_hensu[item_shop_jyoken_tbl[i]] == 1)
                        {
                            // scr_hensu[303] picks which mask item_dat_tbl[..][0] must match; a
                            // value other than 0 or 1 lists nothing.
                            if ((app.scr_hensu[303] == 0 && (item_dat_tbl[i][0] & 176) != 0) ||
                                (app.scr_hensu[303] == 1 && (item_dat_tbl[i][0] & KEY_DIR_1) != 0))
                            {
                                // Nothing checks mnuMax against the array lengths, so the arrays
                                // must hold every item that can pass the filters.
                                app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
                                app.shop_item_list[app.mnuMax] = (short)i;
                                app.shop_price_list[app.mnuMax] = item_price_tbl[i];
                                app.shop_buy_num_list[app.mnuMax] = 0;
                                app.mnuMax++;
                            }
                        }
                    }
                }
                else
                {
                    if ((item_shop_tbl[soubi_item_narabi_chg_tbl[i - 100]] & (1 << shop_no)) != 0)
                    {
                        if ((item_shop_jyoken_tbl[soubi_item_narabi_chg_tbl[i - 100]] == -1) || app.scr_hensu[item_shop_jyoken_tbl[soubi_item_narabi_chg_tbl[i - 100]]] == 1)
                        {
                            if ((app.scr_hensu[303] == 0 && (item_dat_tbl[soubi_item_narabi_chg_tbl[i - 100]][0] & 176) != 0) ||
                                (app.scr_hensu[303] == 1 && (item_dat_tbl[soubi_item_narabi_chg_tbl[i - 100]][0] & KEY_DIR_1) != 0))
                            {
                                app.menu_one_page_data[app.mnuMax] = item_nam_tbl[soubi_item_narabi_chg_tbl[i - 100]];
                                app.shop_item_list[app.mnuMax] = (short)soubi_item_narabi_chg_tbl[i - 100];
                                app.shop_price_list[app.mnuMax] = item_price_tbl[soubi_item_narabi_chg_tbl[i - 100]];
                                app.shop_buy_num_list[app.mnuMax] = 0;
                                app.mnuMax++;
                            }
                        }
                    }
                }
            }
            // Buy mode starts with an empty total and sub-menu 0.
            app.shop_mode = 0;
            app.shop_all_price = 0;
            app.selSubMnu = 0;

            app.menu_title = "購入";
        }
        else if (num == 2)
        {
            int wp_num;

            app.selGrp = 0;
            app.selOdr = 0;
            // shop_sell_type comes from scr_hensu[287] minus one; 0 builds the list from held
            // weapon slots, and any other value builds it from owned-item flags.
            app.shop_sell_type = (sbyte)(app.scr_hensu[287] - 1);

            if (app.shop_sell_type == 0)
            {
                // get_now_wep_have_max is called again on each pass; a slot value of -1 marks an
                // empty slot, and only the slot indices of filled slots are collected.
                for (int i = 0; i < get_now_wep_have_max(app); i++)
                {
                    if (app.scr_hensu[1700 + i] != -1)
                    {
                        app.have_item_list[app.mnuMax++] = (short)i;
                    }
                }

                // The slot indices are sorted before prices are built, so every list entry below
                // follows the sorted order.
                wep_sort_list(app, app.have_item_list, 0, app.mnuMax);

                for (int i = 0; i < app.mnuMax; i++)
                {
                    // The low byte of the slot value plus 100 gives the item number, and the high
                    // byte is passed on as the weapon's own value; slot value 0x0305 gives item
                    // 105 and high byte 3.
                    wp_num = (short)(app.scr_hensu[1700 + app.have_item_list[i]] & 0xff) + 100;
                    app.shop_item_list[i] = (short)wp_num;

                    // A negative table price becomes -1, which marks the entry as having no price.
                    if (item_price_tbl[wp_num] >= 0)
                    {
                        app.shop_price_list[i] = item_price_tbl[wp_num] / 2;
                        // The sell price is half the table price plus 5% per unit of
                        // get_wep_slot_num, with integer division: price 1000 gives 500, and a
                        // result of 2 adds 500 * 10 / 100 = 50, for 550.
                        app.shop_price_list[i] += app.shop_price_list[i] * (get_wep_slot_num(app, (short)((app.scr_hensu[1700 + app.have_item_list[i]] >> 8) & 0xff)) * 5) / 100;
                    }
                    else
                    {
                        app.shop_price_list[i] = -1;
                    }

                    app.shop_buy_num_list[i] = 0;
                }
            }
            else
            {
                // Same remapping as buying, but only 260 to 357 go through the table (entries 160
                // to 257), and an item is listed when its flag at scr_flg[720 + item] is set and
                // bit 0 of item_dat_tbl[item][0] is clear.
                for (int i = 0; i < 465; i++)
                {
                    if (i < 260 || i >= 358)
                    {
                        if (app.scr_flg[720 + i] != 0 && (item_dat_tbl[i][0] & 1) == 0)
                        {
                            app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
                            app.shop_item_list[app.mnuMax] = (short)i;
                            if (item_price_tbl[i] >= 0)
                            {
                                // Items sell for half the table price, truncated toward zero.
                                app.shop_price_list[app.mnuMax] = item_price_tbl[i] / 2;
                            }
                            else
                            {
                                app.shop_price_list[app.mnuMax] = -1;
                            }
                            app.shop_buy_num_list[app.mnuMax] = 0;
                            app.mnuMax++;
                        }
                    }
                    else
                    {
                        if (app.scr_flg[720 + soubi_item_narabi_chg_tbl[i - 100]] != 0 && (item_dat_tbl[soubi_item_narabi_chg_tbl[i - 100]][0] & 1) == 0)
                        {
                            app.menu_one_page_data[app.mnuMax] = item_nam_tbl[soubi_item_narabi_chg_tbl[i - 100]];
                            app.shop_item_list[app.mnuMax] = (short)soubi_item_narabi_chg_tbl[i - 100];
                            if (item_price_tbl[soubi_item_narabi_chg_tbl[i - 100]] >= 0)
                            {
                                app.shop_price_list[app.mnuMax] = item_price_tbl[soubi_item_narabi_chg_tbl[i - 100]] / 2;
                            }
                            else
                            {
                                app.shop_price_list[app.mnuMax] = -1;
                            }
                            app.shop_buy_num_list[app.mnuMax] = 0;
                            app.mnuMax++;
                        }
                    }
                }


                // A second band of 73 items, numbers 465 to 537, is appended after the first; i =
                // 0 checks scr_flg[600] and lists item 465.
                for (int i = 0; i < 73; i++)
                {
                    if (app.scr_flg[600 + i] != 0)
                    {
                        app.shop_item_list[app.mnuMax] = (short)(i + 465);
                        app.menu_one_page_data[app.mnuMax] = item_nam_tbl[app.shop_item_list[app.mnuMax]];

                        if (item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0)
                        {
                            app.shop_price_list[app.mnuMax] = item_price_tbl[app.shop_item_list[app.mnuMax]] / 2;
                        }
                        else
                        {
                            app.shop_price_list[app.mnuMax] = (-1);
                        }

                        app.shop_buy_num_list[app.mnuMax] = 0;
                        app.mnuMax++;
                    }
                }
            }

            // Sell mode also changes sftKeyChg2, which buy mode leaves alone.
            app.shop_mode = 1;
            app.shop_all_price = 0;
            app.sftKeyChg2 = KEY_DIR_16;

            app.menu_title = "売却";
        }
        else if (num == 7)
        {
            int im;

            // item_guild_shop_tbl is read as pairs of price then item; i = 1 takes price from
            // element 2 and item from element 3, and an odd trailing element is ignored.
            im = item_guild_shop_tbl.Length / 2;

            for (int i = 0; i < im; i++)
            {
                app.menu_one_page_data[app.mnuMax] = item_nam_tbl[item_guild_shop_tbl[i * 2 + 1]];
                app.shop_item_list[app.mnuMax] = item_guild_shop_tbl[i * 2 + 1];
                app.shop_price_list[app.mnuMax] = item_guild_shop_tbl[i * 2];
                app.shop_buy_num_list[app.mnuMax] = 0;
                app.mnuMax++;
            }

            app.shop_mode = 4;
            app.shop_all_price = 0;
            app.menu_title = "交換";
        }
        else if (num == 8)
        {
            // Mode 8 gathers the same entries as mode 2, but prices them through get_wep_param,
            // item_coin_price_tbl and a multiplier.
            int wp_num, val;

            app.selGrp = 0;
            app.selOdr = 0;
            app.shop_sell_type = (sbyte)(app.scr_hensu[287] - 1);

            if (app.shop_sell_type == 0)
            {
                for (int i = 0; i < get_now_wep_have_max(app); i++)
                {
                    if (app.scr_hensu[1700 + i] != -1)
                    {
                        app.have_item_list[app.mnuMax++] = (short)i;
                    }
                }

                wep_sort_list(app, app.have_item_list, 0, app.mnuMax);
                for (int i = 0; i < app.mnuMax; i++)
                {
                    wp_num = (short)(app.scr_hensu[1700 + app.have_item_list[i]] & 0xff) + 100;
                    app.shop_item_list[i] = (short)wp_num;

                    if (item_price_tbl[wp_num] >= 0)
                    {
                        app.shop_price_list[i] = 0;
                        // wp_num is reused here for the slot's high byte, after the item number
                        // has already been stored in shop_item_list.
                        wp_num = (short)((app.scr_hensu[1700 + app.have_item_list[i]] >> 8) & 0xff);
                        // Parameter 1 must be positive for the weapon to get a price, and it
                        // becomes the base value.
                        val = get_wep_param(app, wp_num, 1);
                        if (val > 0)
                        {
                            app.shop_price_list[i] += val;
                            // Parameters 10 to 13 are each tested against KEY_DIR_12, KEY_DIR_28
                            // and 0; each that passes adds five times the matching parameter 2 to
                            // 5. A base of 10 with one passing parameter of 3 gives 10 + 15 = 25.
                            for (int j = 0; j < 4; j++)
                            {
                                val = get_wep_param(app, wp_num, 10 + j);
                                if (val > KEY_DIR_12 && val != KEY_DIR_28 && val != 0)
                                {
                                    app.shop_price_list[i] += get_wep_param(app, wp_num, 2 + j) * 5;
                                }
                            }

                            // When get_have_item_num(app, 529, 1, 0) returns a positive count the
                            // price is multiplied by it, so 25 with a count of 2 gives 50; a count
                            // of 0 leaves it unchanged.
                            if (get_have_item_num(app, 529, 1, 0) > 0)
                            {
                                app.shop_price_list[i] *= get_have_item_num(app, 529, 1, 0);
                            }
                        }
                        else
                        {
                            app.shop_price_list[i] = -1;
                        }
                    }
                    else
                    {
                        app.shop_price_list[i] = -1;
                    }

                    app.shop_buy_num_list[i] = 0;
                }
            }
            else
            {
                // Unlike mode 2, this pass does not remap indices through
                // soubi_item_narabi_chg_tbl, and it uses the full item_coin_price_tbl value
                // without halving.
                for (int i = 0; i < 465; i++)
                {
                    if (app.scr_flg[720 + i] != 0 && (item_dat_tbl[i][0] & 1) == 0)
                    {
                        app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
                        app.shop_item_list[app.mnuMax] = (short)i;
                        if (item_coin_price_tbl[i] >= 0)
                        {
                            app.shop_price_list[app.mnuMax] = item_coin_price_tbl[i];
                            if (get_have_item_num(app, 529, 1, 0) > 0)
                            {
                                app.shop_price_list[app.mnuMax] *= get_have_item_num(app, 529, 1, 0);
                            }
                        }
                        else
                        {
                            app.shop_price_list[app.mnuMax] = -1;
                        }
                        app.shop_buy_num_list[app.mnuMax] = 0;
                        app.mnuMax++;
                    }
                }


                for (int i = 0; i < 73; i++)
                {
                    if (app.scr_flg[600 + i] != 0)
                    {
                        app.shop_item_list[app.mnuMax] = (short)(i + 465);
                        app.menu_one_page_data[app.mnuMax] = item_nam_tbl[app.shop_item_list[app.mnuMax]];
                        if (item_coin_price_tbl[app.shop_item_list[app.mnuMax]] >= 0)
                        {
                            app.shop_price_list[app.mnuMax] = item_coin_price_tbl[app.shop_item_list[app.mnuMax]];
                            if (get_have_item_num(app, 529, 1, 0) > 0)
                            {
                                app.shop_price_list[app.mnuMax] *= get_have_item_num(app, 529, 1, 0);
                            }
                        }
                        else
                        {
                            app.shop_price_list[app.mnuMax] = -1;
                        }
                        app.shop_buy_num_list[app.mnuMax] = 0;
                        app.mnuMax++;
                    }
                }
            }

            app.shop_mode = 7;
            app.shop_all_price = 0;
            app.sftKeyChg2 = KEY_DIR_16;

            app.menu_title = "売却";
        }
        else if (num == 9)
        {
            int len;

            // Each row of kakin_item_para supplies the item number in column 2 and the price in
            // column 0.
            len = kakin_item_para.GetLength(0);

            for (int i = 0; i < len; i++)
            {
                app.menu_one_page_data[app.mnuMax] = item_nam_tbl[kakin_item_para[i, 2]];
                app.shop_item_list[app.mnuMax] = kakin_item_para[i, 2];
                app.shop_price_list[app.mnuMax] = kakin_item_para[i, 0];
                app.shop_buy_num_list[app.mnuMax] = 0;
                app.mnuMax++;
            }
            app.shop_mode = 8;
            app.shop_all_price = 0;
            app.selSubMnu = 0;
            app.scr_hensu[301] = 0;
            // analytics_item_init runs after the list is filled.
            analytics_item_init();

            app.menu_title = "購入";
        }
        else if (num == 6)
        {
            // Mode 6 builds no list here, and unlike the other modes it does not reset
            // shop_all_price.
            menu_mission_init(app);
            app.shop_mode = 10;
        }

        // This reset runs for every num, including values that built no list.
        app.shop_sel_flg = 0;
        app.shop_sel_wait = 0;
        app.menu_csr = 0;
        app.menu_idx_start = 0;
        app.player_max = (sbyte)player_num_get(app);
        // The flick and touch setup runs after the list is complete, once mnuMax holds its final
        // value.
        menu_flick_init(app);
        page_window_touch_init(app);
    }

    /// <summary>
    /// Advances the message script: it clears per-message request and display flags, and while
    /// scr_msg_wait is nonzero it clears the message. When scr_msg_idx is -1 it also tears down the
    /// whole message scene. Otherwise it only cancels a pending message speed, and
    /// checkClearSetumeiWinCtrl always runs at the end.
    /// </summary>
    private void next_msg_set(GameLib app, int snd_flg)
    {
        // The voice request is copied into the backup before it is cleared with the sound and
        // music requests.
        app.scr_voice_req_flg_bk = app.scr_voice_req_flg;
        app.scr_voice_req_flg = app.scr_snd_req_flg = app.scr_bgm_req_flg = 0;
        app.mes_vib_flg = 0;
        app.mes_gold_flg = 0;
        app.mes_medal_flg = 0;
        app.mes_clear_save_flg = 0;
        app.mes_kakin_point_flg = 0;
        app.mes_quest_count_flg = 0;
        app.bup_not_clr = false;

        // With mov_next_flg set, the effect drawing state carries on into the next message.
        if (!app.mov_next_flg)
        {
            app.efe_draw_flg = 0;
            app.efe_draw_key_wait = 0;
        }
        // Setting msg_null_flg stops the msg_skip_wait countdown in scr_go from masking input.
        app.msg_null_flg = 1;

        if (app.scr_msg_wait != 0)
        {
            // The input delay depends on the phase: gamPha KEY_DIR_SC_DN holds joy_wait for 3, and
            // every other phase holds not_flip_cnt for 2.
            if (app.gamPha == KEY_DIR_SC_DN)
            {
                app.joy_wait = 3;
            }
            else
            {
                app.not_flip_cnt = 2;
            }

            app.mes_fuki_bit = 0;
            app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
            app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;

            // old_scr_msg_wait is set before scr_msg_clr runs.
            app.old_scr_msg_wait = 1;
            scr_msg_clr(app);

            // An index of -1 means the script has ended, so this block restores the scene as it
            // was before the message.
            if (app.scr_msg_idx == -1)
            {
                app.scr_hensu[10] = -1;
                app.scr_hensu[11] = -1;

                {
                    app.cptDrw &= ~0x8;

                    if (app.scr_hensu[7] == 0)
                    {
                        app.map_rewrite_flg = 1;
                    }
                    app.name_win_cod = 999;

                    bup_set(app, 0, 3);

                    app.scr_hensu[286] = 0;
                    app.yad_plate_flg = 0;
                    app.scr_msg_disp_up_flg = 0;
                    app.scr_msg_win_put_flg = 0;
                    fukidasi_ctrl(app, 253);

                    app.scr_hensu[84] = -1;

                    app.scr_msg_fuki_cancel_flg = 0;
                    app.scr_msg_fuki_pos_x = 0;

                    // The event character's facing is restored only when it is not the player,
                    // bits 0xC0 of its gchr_flg are clear and its image number is 0 to 57.
                    if ((app.eve_chr_num != app.plyIdx) && ((app.gchr_flg[app.eve_chr_num] & 192) == 0) && app.gchr_image_num[app.eve_chr_num] >= 0 && app.gchr_image_num[app.eve_chr_num] <= 57)
                    {
                        app.gchr_muki[app.eve_chr_num] = app.gchr_make_muki[app.eve_chr_num];
                    }

                    // Phase 10 frees image 4, while phase KEY_DIR_SC_DN frees the controller
                    // images and then images KEY_DIR_20 and 8 only if they are loaded.
                    if (app.gamPha == 10)
                    {
                        app.not_flip_cnt = 3;
                        image_delete(app, 4);
                    }
                    else if (app.gamPha == KEY_DIR_SC_DN)
                    {
                        ctl_img_free(app);
                        if (shared_data.all_img[KEY_DIR_20] != -1)
                        {
                            image_delete(app, KEY_DIR_20);
                        }
                        if (shared_data.all_img[8] != -1)
                        {
                            image_delete(app, 8);
                        }
                    }

                    // While characters are still moving and there is either no follow-up event
                    // (-1) or more than one mover, scr_msg_wait is set back to 3 so the script
                    // keeps waiting; otherwise scr_flg[13] is cleared.
                    if (app.move_chr_cnt > 0 && (app.move_aft_eve == -1 || app.move_chr_cnt > 1))
                    {
                        app.scr_msg_wait = 3;
                    }
                    else
                    {
                        if (app.scr_flg[13] != 0)
                        {
                            app.scr_flg[13] = 0;
                        }
                    }

                    app.scr_unprotect_flg = 0;

                    shared_data.sys_window_flg &= ~0x20;

                    app.ply_next_pos_wait = 5;
                    app.scr_hensu[318] = 0;
                    // An automatic save runs only when sp_chr_save_chk returns nonzero and
                    // scr_hensu[261] is 0, and game_q_save_flg is cleared just before it.
                    if (sp_chr_save_chk(app) != 0)
                    {
                        if (app.scr_hensu[261] == 0)
                        {
                            game_q_save_flg = 0;
                            game_save(app, now_get_game_time(app), 3);
                        }
                    }
                    app.player_walk_end_flg_bk = app.player_walk_end_flg = 0;
                    // bk_talk_id is recomputed from the player's tile and movement direction once
                    // the walk-end flags are cleared.
                    app.bk_talk_id = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
                    app.scr_voice_req_flg = 0;
                    app.scr_tbox_msg_flg = 0;

                    clearUpdateBustupPosition();

                    clearHideScrWindow();

                    app.mini_map_draw_wait = 3;
                }
            }

            // These checks run for every nonzero wait, not only at the end of the script.
            mes_worp_chk(app);
            msg_jmp_chk(app);
            app.scr_now_chk_msg = -1;
            app.tbox_wep_idx = 0;
        }
        else if (app.scr_msg_spd > 0)
        {
            app.scr_msg_spd = 0;
        }

        checkClearSetumeiWinCtrl(app);
    }

    /// <summary>
    /// Clears the msgFlg bits from cptDrw and then, when bupNotClr is true, sets
    /// SYS_KEY_BUTTON_OFF; because the set comes last, any bits in both masks end up set.
    /// </summary>
    private void cptDraw_clr(GameLib app, bool bupNotClr)
    {
        app.cptDrw &= ~(app.msgFlg);
        if(bupNotClr){
            app.cptDrw |= SYS_KEY_BUTTON_OFF;
        }
    }

    /// <summary>
    /// Runs scr_go_sub for one frame while input is hidden by several countdowns. It saves joyTrg
    /// and joyCnt, zeroes them while any countdown is active, and restores them afterwards, so the
    /// masking only affects scr_go_sub. It also tracks message drawing from frame to frame through
    /// scr_msg_draw_cnt_old.
    /// </summary>
    private int scr_go(GameLib app, int mode)
    {
        // When drawing starts after a frame with no drawing, spc_key_zero_cnt_time becomes 3, and
        // since it is decremented later in this same call, input is masked for this call and the
        // next two.
        if (app.scr_msg_draw_cnt_old == 0 && app.scr_msg_draw_cnt!=0)
        {
            app.spc_key_zero_cnt_time = 3;
        }

        int ret;
        long joy_trg, joy_cnt;
        int old_scr_msg_put_cnt;

        joy_trg = app.joyTrg;
        joy_cnt = app.joyCnt;

        if (app.not_key_zero_cnt_time > 0)
        {
            app.not_key_zero_cnt_time--;
            // While nothing was drawn last frame, the countdown is capped at 10.
            if(app.scr_msg_draw_cnt_old == 0 && app.not_key_zero_cnt_time > 10){
                app.not_key_zero_cnt_time = 10;
            }
        }

        // not_scr_msg_draw_cnt counts calls in a row with nothing drawn, stopping at 2, and goes
        // back to 0 as soon as something is drawn.
        if (app.scr_msg_draw_cnt_old == 0)
        {
            if (app.not_scr_msg_draw_cnt < 2)
            {
                app.not_scr_msg_draw_cnt++;
            }
        }
        else
        {
            app.not_scr_msg_draw_cnt = 0;
        }

        old_scr_msg_put_cnt = app.scr_msg_put_cnt;
        // Input is masked for two calls when no message text is out yet, the other countdown is
        // finished and fewer than two idle calls have passed.
        if (app.scr_msg_put_cnt <= 0 && app.not_key_zero_cnt_time == 0 && app.not_scr_msg_draw_cnt < 2)
        {
            app.key_zero_cnt_time = 2;
        }

        // The mask also applies while scr_msg_draw_flg_cnt is nonzero and its max is positive; in
        // that case key_zero_cnt_time is decremented even from 0 and can fall below zero, which
        // keeps the first test false.
        if (app.key_zero_cnt_time > 0 || (app.scr_msg_draw_flg_cnt != 0 && app.scr_msg_draw_flg_cnt_max > 0))
        {
            if (app.scr_msg_draw_flg_cnt_max > 0)
            {
                app.scr_msg_draw_flg_cnt_max--;
            }
            app.key_zero_cnt_time--;
            app.joyTrg = 0;
            app.joyCnt = 0;
        }

        if (app.spc_key_zero_cnt_time > 0)
        {
            app.spc_key_zero_cnt_time--;
            app.joyTrg = 0;
            app.joyCnt = 0;
        }

        // This countdown only masks while msg_null_flg is 0; next_msg_set sets that flag to 1.
        if (app.msg_null_flg == 0 && msg_skip_wait > 0)
        {
            msg_skip_wait--;
            app.joyTrg = 0;
            app.joyCnt = 0;
        }

        ret = scr_go_sub(app, mode);

        // When this call is the one that brings scr_msg_put_cnt up to scr_msg_cnt_max, two more
        // calls of masking are added through msg_skip_wait.
        if (old_scr_msg_put_cnt != app.scr_msg_cnt_max && app.scr_msg_put_cnt == app.scr_msg_cnt_max)
        {
            msg_skip_wait += 2;
        }

        // The record flag is set once the text is fully out and scr_msg_draw_chk is 0; setting
        // scr_msg_draw_chk to 999 makes the inner test fail on later calls while it stays at 999.
        if (app.scr_msg_record == 0 || old_scr_msg_put_cnt!=app.scr_msg_cnt_max){
            if(app.scr_msg_put_cnt != 0 && app.scr_msg_put_cnt == app.scr_msg_cnt_max){
                if(app.scr_msg_draw_chk == 0){
                    app.scr_msg_record = 1;
                    app.scr_msg_draw_chk = 999;
                }
            }
        }

        // The saved input is restored, so callers after scr_go still see this frame's real
        // joystick state.
        app.joyTrg = joy_trg;
        app.joyCnt = joy_cnt;

        // The draw count moves into scr_msg_draw_cnt_old and is reset to 0, so the next call's
        // start-of-drawing and idle tests compare against this frame.
        app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt;
        app.scr_msg_draw_cnt = 0;

        return ret;
    }
}
