/*
 * Runs map-side jobs of the game loop on shared GameLib state: moving the camera along a scripted
 * path, drawing the world map window, counting the player's steps toward the next random
 * encounter, and starting the area name banner. view_scrl_ctrl walks the move_* arrays of the path
 * slot that move_chr_chk returns, easing view_x/view_y toward each point. world_map_show_init
 * loads the map image into pattern 444 and saves the quest index that world_map_show later reads,
 * so it has to run first. encounter_init fills the step counters scr_hensu[1092] and [1106];
 * encounter_chk lowers them on each move and calls encounter_init again when [1092] runs out.
 */
using UnityEngine;
using UnityEngine.Networking;


public partial class gameSystem {

    //-------------------------------------------------------
	// スクロールの制御
	//-------------------------------------------------------

    private void view_scrl_ctrl(GameLib app)
    {
        // Called once per tick. It moves view_x/view_y at most view_spd pixels per axis toward
        // view_object_x/y. Only after the view has arrived and the current point's wait has run
        // out does it load the next path point. i and k keep the signed deltas so the sign can be
        // put back after clamping.
        int i,k,wait_time, x_spd, y_spd;
        int range;

        // Scrolling runs only while scr_msg_wait is 3 or mov_next_flg is set; in any other state
        // the camera stays where it is.
        if (app.scr_msg_wait != 3 && app.mov_next_flg == false)
        {
            return;
        }
        // The path slot lookup tries kind 201 first and falls back to 200. range records which
        // kind matched, because 201 points go through scroll_base_x_get/scroll_base_y_get and
        // move_chr_kill removes that kind at the end. A result of -1 from both means there is no
        // active path, and nothing moves.
        range = 201;
        wait_time = move_chr_chk(app, range);
        if (wait_time == -1)
        {
            range = 200;
            wait_time = move_chr_chk(app, range);
        }

        if (wait_time != -1)
        {
            {
	            if (app.view_x != app.view_object_x || app.view_y != app.view_object_y)
	            {
                    {
                        // The difference is cut to 16 bits before use, so only deltas inside the
                        // short range come through unchanged.
                        short value_a = (short)(app.view_object_x - app.view_x);
                        i = value_a;
                        x_spd = value_a;
                    }
                    {
                        short value_b = (short)(app.view_object_y - app.view_y);
                        k = value_b;
                        y_spd = value_b;
                    }
                    // Speed per axis is the absolute delta clamped to view_spd, with the sign
                    // restored from i or k afterwards. Example: view_x 100, target 40, view_spd 25
                    // gives delta -60, magnitude 60 clamped to 25, sign restored to -25, and
                    // view_x becomes 75. The last step covers whatever remainder is smaller than
                    // view_spd, so the target is reached exactly.
                    if (x_spd < 0)        //位置の調整
                    {
                        x_spd *= -1;
                    }
                    if (y_spd < 0)
                    {
                        y_spd *= -1;
                    }
                    if (x_spd > app.view_spd)        //速度より少なければそのまま更新する
                    {
                        x_spd = app.view_spd;
                    }
                    if (y_spd > app.view_spd)
                    {
                        y_spd = app.view_spd;
                    }
                    if (i < 0)              //差分が負の時は速度も負に
                    {
                        x_spd *= -1;
                    }
                    if (k < 0)
                    {
                        y_spd *= -1;
                    }
                    app.view_x += x_spd;
                    app.view_y += y_spd;
	            }
	              else if (app.move_wait_time[wait_time] > 0) { //移動ウェイトをカウントする
	                // Once the view sits on its target, the point's wait counts down by one per
	                // tick. scr_flg[136] equal to 2 zeroes it at once, so the next point loads on
	                // the following call.
	                app.move_wait_time[wait_time]--;
	                  if (app.scr_flg[136] == 2) { //キーが押されていたらすぐに進む
	                    app.move_wait_time[wait_time] = 0;
	                }
	              }
	              else if (app.move_pos_idx[wait_time] < app.move_pos_cnt[wait_time]) {
	                // Loading a point sets the new target, speed and wait, then advances
	                // move_pos_idx. Every per-point array (x, y, jump, speed, wait) is read with
	                // the index before the increment, so they must all line up by index.
	                int x = app.move_pos_x[wait_time][app.move_pos_idx[wait_time]];
	                  int y = app.move_pos_y[wait_time][app.move_pos_idx[wait_time]];
	                  // Kind 201 coordinates are converted by scroll_base_x_get/scroll_base_y_get
	                  // with 60; kind 200 coordinates are used as they stand.
	                  if (range == 201) {
	                    x = scroll_base_x_get(app, x, 60);
	                    y = scroll_base_y_get(app, y, 60);
	                }
	                app.view_object_x = x;
	                app.view_object_y = y;
	                  // A non-zero jump entry snaps the view straight to the target, so that point
	                  // gets no easing.
	                  if (app.move_jmp[wait_time][app.move_pos_idx[wait_time]] != 0) {  //移動と同時にスクロールする
	                    app.view_x = x;
	                    app.view_y = y;
	                }
	                app.view_spd = app.move_spd[wait_time][app.move_pos_idx[wait_time]];
	                app.move_wait_time[wait_time] = app.move_wait[wait_time][app.move_pos_idx[wait_time]];
	                app.move_pos_idx[wait_time]++;
	                  // A non-looping path whose last point has no wait, with the view already on
	                  // target (as after a jump), is removed right away instead of spending
	                  // another tick in the final else branch.
	                  if (app.move_lop_flg[wait_time] == 0 && app.move_wait_time[wait_time] == 0 && app.move_pos_idx[wait_time] >= app.move_pos_cnt[wait_time] && app.view_x == app.view_object_x && app.view_y == app.view_object_y) {
	                    move_chr_kill(app, range);
	                }
	              } else {
	                // When all points are used, a looping path restarts from point 0 on the next
	                // call; any other path is removed through move_chr_kill for the kind that was
	                // found.
	                if (app.move_lop_flg[wait_time] != 0) {   //スクロールループタイプの時は、最初に戻る
	                    app.move_pos_idx[wait_time] = 0;
	                }else {
	                    move_chr_kill(app, range);
	                }
	            }
            }
        }
    }

	//-------------------------------------------------------
	// 地図ウィンドウの初期化
	//-------------------------------------------------------

    private void world_map_show_init(GameLib app)
    {
        // The world shown is the current one unless zukan_jump_flg is set, in which case the flag
        // holds the world number plus one. world_map_show repeats the same choice, so the loaded
        // image and the drawn markers belong to the same world.
        int i= get_now_world(app);

        if (app.zukan_jump_flg > 0)
        {
            i = app.zukan_jump_flg - 1;
        }
        // The chosen world's image goes into pattern 444. world_map_show stretches it to 938x496
        // and uses its size as the reference for label and marker placement.
        image_ptn_set_name_png(app, "set", 1, this.worldmap_ptn , 444, world_map_img_tbl[i], KEY_ALL_WORK_IDX);
        // world_map_show multiplies ride positions by these two factors, on x and y respectively,
        // after subtracting 360 from each coordinate.
        app.map_scale_f = 3.121f;
        app.map_scale_f2 = 2.7682118f;
        app.menu_title= "世界地図";
        // world_map_show uses the quest index saved here to pick description lines; a negative
        // value skips the description.
        app.scr_hensu[765]= get_now_quest(app, app.scr_flg, 0);
    }

	//-------------------------------------------------------
	// 地図ウィンドウの表示
	//-------------------------------------------------------

    private void world_map_show(GameLib app)
    {
        // Bit 1048576 of mnuFlg switches between two layouts. When it is clear, the full map image
        // is drawn with markers, labels, a header and special markers. When it is set, a scrolling
        // list of selectable points is drawn at 80% size, with a confirm dialog. pos_idx and m_cnt
        // stay 0 in the map layout and become 65 and 5 in the list layout, which shifts every
        // point marker.
        int i,j,k,x,y,alpha,cnt, wait_time;
        int map_ofs_x = 75;
        int map_ofs_y = 119;
        int px = 0;
        int py = KEY_DIR_20;
        int pw = KEY_DIR_22;
        string[] load_msg = {"現在地","目的地","街・拠点","ダンジョン"};
        float posx,posy;
        int tmp_x=0,tmp_y=0;

        int pos_idx=0;
        int m_cnt=0;

        posx = posy = 1.0f;
        int[] ponm_idx={155,157,206,207 };

        int[,] ponm_pos={{95,596},{305,600},{510,603},{710,603}};

        int[] map_str_no={140,340,540,740};

        int worp_num= get_now_world(app);

        if (app.zukan_jump_flg != 0)
        {
            worp_num = app.zukan_jump_flg - 1;
        }

        alpha= 100;
        if ((app.mnuFlg & 1048576)!=0 || app.zukan_jump_flg != 0)
        {
            draw_menu_back(app);
        }else {
            draw_menu_back(app);
            m_cnt = 0;
        }
        // Point positions scale world pixels (tile coordinates times 60) to screen pixels by
        // 0.0496.
        posx = 0.0496f;
        posy= 0.0496f;
        if ((app.mnuFlg & 1048576)==0)
        {
            // The map image is stretched to 938x496 at (10,122) by dividing the target size by the
            // pattern's own size, so a source image of any size fills the same area.
            draw_ptn_sub2f(app, 444, 10, 122, 938.0f / get_ptn_width(app, 444), 496.0f / get_ptn_height(app, 444), 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }else {
            SprReqSub(shared_data.all_img[1], 140, 6, -1, -1, -1, -1, 0, 0, 80, 80, 0, -1, 0, alpha, 100);
            pos_idx = 65;
            m_cnt = 5;
        }
        if ((app.mnuFlg & 1048576)==0)
        {
            window_draw(app, 10, KEY_DIR_4, 938, 96, 4, 1, 100);
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            if (app.zukan_jump_flg == 0)
            {
                // Each description string of the saved quest is drawn centred at x 480, one row
                // every KEY_DIR_16 pixels. In zukan mode the habitat point name from
                // zukan_monster_dat_tbl[5] is shown instead.
                if (app.scr_hensu[765]>=0)
                {
                    i= 0;
                    while(i<quest_setumei_tbl[app.scr_hensu[765]].Length)
                    {
                        drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[app.scr_hensu[765]][i]), 480, KEY_DIR_2 + i * KEY_DIR_16, 9);
                        i += 1;
                    }
                }
            }else {
                drawString_sub(app, seisoku_point_name[app.zukan_monster_dat_tbl[5]], 480, KEY_DIR_ALL, 9);
            }
        }

        __setColor(app, 0xf1e1c7);
        setShadowColor(app, 0);
        // cnt holds the number of world points. In the map layout it keeps this value down to the
        // destination marker check.
        cnt = world_point_tbl.Length;
        if ((app.mnuFlg & 1048576)==0)
        {
            i=0;
            //オブジェクト
            while (i < cnt)
            {
                // A point gets a marker only if all of these hold: both coordinates are
                // non-negative, it belongs to the shown world (column 4), its flag read by
                // sint_bit_get from scr_hensu at 312 with index i - 1 is set, and
                // zukan_map_new_flg is 0. Column 2 selects the marker pattern through
                // point_col_tb.
                if (world_point_tbl[i][0] >= 0 && world_point_tbl[i][1] >= 0 && worp_num == world_point_tbl[i][4] && sint_bit_get(app, app.scr_hensu, 312, 3, i - 1) != 0 && app.zukan_map_new_flg == 0)
                {
                    // Tile coordinates become world pixels (x60), then screen pixels: (px - 570) *
                    // 0.0496 + 130 + pos_idx. Example: tile x 20 gives 1200, (1200 - 570) * 0.0496
                    // = 31.248, and adding 130 gives 161 after the int cast. The marker is then
                    // centred by subtracting half its pattern size.
                    x= map_jump_pos_tbl[i][0] * 60;
                    y = map_jump_pos_tbl[i][1] * 60;
                    x = (int)((x - 600 + 30) * posx + 130 + pos_idx);
                    y = (int)((y - 600 + 30) * posy + 122 + m_cnt);
                    if (world_point_tbl[i][2] >= 0)
                    {
                        int a = world_point_tbl[i][2];
                        if (a >= 0)
                        {
                            draw_ptn(app, point_col_tb[world_point_tbl[i][2]], x - get_ptn_width(app, point_col_tb[world_point_tbl[i][2]]) / 2, y - get_ptn_height(app, point_col_tb[world_point_tbl[i][2]]) / 2);
                        }
                    }
                }
                i += 1;
            }
            string tmp_str = string.Empty;
            i=0;
            // Labels are drawn in a second pass after all markers, so label windows sit on top of
            // every marker.
            while (i < cnt)
            {
                if (world_point_tbl[i][0] >= 0 && world_point_tbl[i][1] >= 0 && worp_num == world_point_tbl[i][4] && sint_bit_get(app, app.scr_hensu, 312, 3, i - 1) != 0)
                {
                    if (app.zukan_map_new_flg == 0)
                    {
                        x = map_jump_pos_tbl[i][0] * 60;
                        y = map_jump_pos_tbl[i][1] * 60;
                        x = (int)((x - 600 + 30) * posx + 130 + pos_idx);
                        y = (int)((y - 600 + 30) * posy + 122 + m_cnt);

                        // A non-zero column 3 means the point has a label. The label window is the
                        // text width plus 40, and never narrower than 80.
                        if (world_point_tbl[i][3] != 0)
                        {
                            j = get_str_width(mini_map_str[i]) + 40;
                            if (j < 80)
                            {
                                j = 80;
                            }
                            // When bit 32768 is set and bit 16384 is clear, columns 0 and 1 of
                            // world_point_str_pos_tbl are absolute screen positions held in their
                            // low 11 bits (0 to 2047). Otherwise they are offsets added to the
                            // marker position.
                            if ((world_point_str_pos_tbl[i, 0] & 32768) != 0 && (world_point_str_pos_tbl[i, 0] & 16384) == 0)
                            {
                                tmp_x = world_point_str_pos_tbl[i, 0] & 2047;
                                tmp_y = world_point_str_pos_tbl[i, 1] & 2047;
                                window_draw(app, tmp_x - j / 2, tmp_y - KEY_DIR_1, j, 60, KEY_DIR_2, 0, 100);
                                drawString_sub(app, mini_map_str[i], tmp_x, tmp_y, 9);
                            }else {
                                window_draw(app, x + world_point_str_pos_tbl[i, 0] - j / 2, y + world_point_str_pos_tbl[i, 1] - KEY_DIR_1, j, 60, KEY_DIR_2, 0, 100);

                                drawString_sub(app, mini_map_str[i], x + world_point_str_pos_tbl[i, 0], y + world_point_str_pos_tbl[i, 1], 9);
                            }
                        }
                    }else {
                        // When zukan_map_new_flg is set, each visible point is mapped through
                        // map_land_chg, and points that map to -1 are skipped. The label is placed
                        // from world_point_tbl coordinates scaled to the 938x496 image, with a
                        // narrower window (text plus 30, at least 60) and font KEY_DIR_6.
                        int land_idx = map_land_chg(app, i, 1);
                        if (land_idx != -1)
                        {
                            x = world_point_tbl[land_idx][0];
                            y = world_point_tbl[land_idx][1];
                            if (world_point_tbl[land_idx][3] != 0)
                            {
                                j = get_str_width(mini_map_str[land_idx]) + 30;
                                if (j < 60)
                                {
                                    j = 60;
                                }
                                // tmp_str remembers the last label drawn, so neighbouring points
                                // that map to the same name draw it only once. The same name
                                // reached again after a different one is drawn again.
                                if (tmp_str != mini_map_str[land_idx])
                                {
                                    if ((world_point_str_pos_tbl[land_idx, 0] & 32768) != 0 && (world_point_str_pos_tbl[land_idx, 0] & 16384) == 0)
                                    {
                                        tmp_x = world_point_str_pos_tbl[land_idx, 0] & 2047;
                                        tmp_y = world_point_str_pos_tbl[land_idx, 1] & 2047;
                                        window_draw(app, 10 + (int)(tmp_x * (938.0f / get_ptn_width(app, 444))) - j / 2, 122 + (int)((40 + tmp_y) * (496.0f / get_ptn_height(app, 444))) - 10, j, 40, KEY_DIR_2, 0, 100);
                                        setFont(0, KEY_DIR_6);
                                        drawString_sub(app, mini_map_str[land_idx], 10 + (int)(tmp_x * (938.0f / get_ptn_width(app, 444))), 122 + (int)((40 + tmp_y) * (496.0f / get_ptn_height(app, 444))) - 2, 9);
                                    }else {
                                        window_draw(app, 10 + (int)((x + world_point_str_pos_tbl[land_idx, 0]) * (938f / get_ptn_width(app, 444))) - j / 2, 122 + (int)((y + 40 + world_point_str_pos_tbl[land_idx, 1]) * (496f / get_ptn_height(app, 444))) - 10, j, 40, KEY_DIR_2, 0, 100);
                                        setFont(0, KEY_DIR_6);
                                        drawString_sub(app, mini_map_str[land_idx], 10 + (int)((x + world_point_str_pos_tbl[land_idx, 0]) * (938f / get_ptn_width(app, 444))), 122 + (int)((y + 40 + world_point_str_pos_tbl[land_idx, 1]) * (496f / get_ptn_height(app, 444))) - 2, 9);
                                    }
                                }
                                tmp_str = mini_map_str[land_idx];
                            }
                        }
                    }
                }
                i += 1;
            }
        }else {
            // In the list layout the roll area and item list are drawn first. Then each of the
            // mnuMax entries of shop_item_list, which holds point indices, gets its marker at 80%
            // size.
            dram_area_set(0, 330, 370, 280, 330, 400, 362);
            dram_roll_item_draw(app, 0, 330, 370, ref app.menu_idx_start, 0, 0);
            setFont(0, KEY_DIR_SC_UP);
            setHutiColor(app, 0);
            i = 0;
            while(i < app.mnuMax)
            {
                x = map_jump_pos_tbl[app.shop_item_list[i]][0] * 60;
                y = map_jump_pos_tbl[app.shop_item_list[i]][1] * 60;
                // This is the same tile-to-screen conversion as in the map layout, except that the
                // 130/122 base is also scaled. The result is then reduced to 80% and shifted by
                // map_ofs_x/map_ofs_y.
                x = (int)((x - 600 + 30) * posx + (int)(130 * posx) + pos_idx);
                y = (int)((y - 600 + 30) * posy + (int)(122 * posy) + m_cnt);
                x = map_ofs_x + KEY_DIR_ANA_ALL3 + x * 80 / 100;
                y = map_ofs_y - KEY_ALL_WORK_IDX + y * 80 / 100;
                cnt = 100;
                // The marker whose point equals the selected entry takes its alpha from
                // icade_col_par_get while no drag is in progress; all others draw at 100.
                if (app.shop_item_list[i] == app.shop_item_list[app.selOpt] && drag_button_stat_chk(0) == 0)
                {
                    cnt = icade_col_par_get();
                }
                if (world_point_tbl[app.shop_item_list[i]][2] >= 0)
                {
                    draw_ptn_sub2(app, point_col_tb[world_point_tbl[app.shop_item_list[i]][2]], x - get_ptn_width(app, point_col_tb[world_point_tbl[app.shop_item_list[i]][2]]) * 80 / 100 / 2, y - get_ptn_height(app, point_col_tb[world_point_tbl[app.shop_item_list[i]][2]]) * 80 / 100 / 2, 80, 80, 0, 100, cnt, 0, 0, 0, 0, 0, 0);
                    if (world_point_tbl[app.shop_item_list[i]][3] != 0)
                    {
                        drawString_sub(app, mini_map_str[app.shop_item_list[i]], x + world_point_str_pos_tbl[app.shop_item_list[i], 2] * 0 / 100, y + world_point_str_pos_tbl[app.shop_item_list[i], 3] * 80 / 100, 5);
                    }
                }
                i += 1;
            }
            // Restores font KEY_DIR_10 after the list entries, which were drawn with
            // KEY_DIR_SC_UP.
            setFont(0, KEY_DIR_10);
        }
        if ((app.mnuFlg & 1048576)==0)
        {
            // Ride markers (patterns 156 and 196) appear only outside zukan mode and when
            // world_flg_ride_map_get reports them. Each is hidden when scr_flg[KEY_DIR_23] equals
            // its own number (1 or 2). Positions subtract 360, scale by the factors set in
            // world_map_show_init, and are cut to short.
            if (app.zukan_jump_flg == 0 && world_flg_ride_map_get(app, 1) != 0 && app.scr_flg[KEY_DIR_23] != 1)
            {
                x =(short)(0 + (world_ride_pos_get(app, 0, 0) - 360) * app.map_scale_f + map_ofs_x + py);
                y = (short)(0 + (world_ride_pos_get(app, 0, 1) - 360) * app.map_scale_f2 + map_ofs_y + pw);
                draw_ptn(app, 156, x - get_ptn_width(app, 156) / 2, y - get_ptn_height(app, 156) / 2);
            }
            if (app.zukan_jump_flg == 0 && world_flg_ride_map_get(app, 2) != 0 && app.scr_flg[KEY_DIR_23] != 2)
            {
                x = (short)(0 + (world_ride_pos_get(app, 1, 0) - 360) * app.map_scale_f + map_ofs_x + py);
                y = (short)(0 + (world_ride_pos_get(app, 1, 1) - 360) * app.map_scale_f2 + map_ofs_y + pw);
                draw_ptn(app, 196, x - get_ptn_width(app, 196) / 2, y - get_ptn_height(app, 196) / 2);
            }
            // The current position comes from set_map_pos, and -1 in either slot hides the marker.
            // These values are already world pixels, so there is no x60 step, and the base is
            // 128/120 instead of 130/122.
            if (app.zukan_jump_flg == 0 && app.scr_hensu[251] != -1 && app.scr_hensu[252] != -1)
            {
                x = (int)((app.scr_hensu[251] - 600 + 30) * posx + 128 + pos_idx);
                y = (int)((app.scr_hensu[252] - 600 + 30) * posy + 120 + m_cnt);
                draw_ptn(app, 155, x - get_ptn_width(app, 155) / 2, y - get_ptn_height(app, 155) / 2);
            }
            // The destination index in scr_hensu[258] is checked against cnt, which still equals
            // world_point_tbl.Length because the list branch that overwrites cnt never runs in
            // this layout. The marker cycles through patterns 157, 158 and 159, changing every
            // three sysTim ticks. At sysTim 7, 7 / 3 = 2 and 2 % 3 = 2, which gives 159.
            if (app.zukan_jump_flg == 0 && app.scr_hensu[258] >= 0 && app.scr_hensu[258] < cnt && worp_num == world_point_tbl[app.scr_hensu[258]][4])
            {
                x = map_jump_pos_tbl[app.scr_hensu[258]][0] * 60;
                y = map_jump_pos_tbl[app.scr_hensu[258]][1] * 60;
                x = (int)((x - 600 + 30) * posx + 130 + pos_idx);
                y = (int)((y - 600 + 30) * posy + 122 + m_cnt);
                i = 157 + app.sysTim / 3 % 3;
                draw_ptn(app, i, 0+x - get_ptn_width(app, i) / 2, 0+y - get_ptn_height(app, i) / 2);
            }
            // When scr_hensu[KEY_DIR_19] is non-zero, world point KEY_DIR_31 gets the same
            // animated marker, placed from its table coordinates plus the map offsets.
            if (app.zukan_jump_flg==0 && app.scr_hensu[KEY_DIR_19] != 0 )
            {
                x = world_point_tbl[KEY_DIR_31][0] + map_ofs_x + py;
                y = world_point_tbl[KEY_DIR_31][1] + map_ofs_y + pw;
                i = 157 + app.sysTim / 3 % 3;
                draw_ptn(app, i, 0+x - get_ptn_width(app, i) / 2, 0+y - get_ptn_height(app, i) / 2);
            }
        }

        // In the list layout a non-zero genFlg opens the confirm dialog. Its first line is
        // menu_sel_str_tbl[KEY_DIR_2][0] formatted with the name at the selected point index plus
        // one, and it is drawn over a full-screen fill.
        if ((app.mnuFlg & 1048576)!=0 && app.genFlg != 0)
        {
            string[]  bg2=new string[2];
            bg2[0]=string.Format(menu_sel_str_tbl[KEY_DIR_2][0], mini_map_str[app.shop_item_list[app.selOpt] + 1]);
            bg2[1] = menu_sel_str_tbl[KEY_DIR_2][1];
            fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
            sel_window_draw(app, 8, 205, bg2, menu_sel_ans_str_tbl[KEY_DIR_2], 2, app.selAsk, 14, 0);
        }

        // Draws the habitat marker in zukan mode, skipped when zukan_monster_dat_tbl[5] is -1.
        // Here genFlg is an animation counter from 0 to 8: pattern 353 + genFlg / 3 steps through
        // 353, 354 and 355, each held for three calls, and the counter wraps to 0 on reaching 9.
        if (app.zukan_jump_flg != 0 && app.zukan_monster_dat_tbl[5] != -1)
        {
            if (app.zukan_map_new_flg == 0)
            {
                x = 0 + seisoku_point_tbl[app.zukan_monster_dat_tbl[5], 0] + map_ofs_x + py;
                y = 0 + seisoku_point_tbl[app.zukan_monster_dat_tbl[5], 1] + map_ofs_y + pw;
                shared_data.alpha_mode = 0;
                draw_ptn(app, 353 + app.genFlg / 3, 0+x - get_ptn_width(app, 353 + app.genFlg / 3) / 2, 0+y - get_ptn_height(app, 353 + app.genFlg / 3) / 2);
            }else {
                // With zukan_map_new_flg set, the position comes from the mapped world point
                // scaled to the 938x496 image. It is centred by pattern 303's size and again by
                // the drawn pattern's size, and the (10,122) image origin is added when drawing.
                int wp = map_land_chg(app, app.zukan_monster_dat_tbl[5], 1);
                if (wp != -1)
                {
                    x = KEY_DIR_16 + (int)(world_point_tbl[wp][0] * (938.0f / get_ptn_width(app, 444))) - get_ptn_width(app, 303) / 2;
                    y = KEY_DIR_10 + (int)((world_point_tbl[wp][1] + KEY_DIR_9) * (496.0f / get_ptn_height(app, 444))) - get_ptn_height(app, 303) / 2;
                    shared_data.alpha_mode = 0;
                    draw_ptn(app, 353 + app.genFlg / 3, 10 + x - get_ptn_width(app, 353 + app.genFlg / 3) / 2, 122 + y - get_ptn_height(app, 353 + app.genFlg / 3) / 2);
                }
            }
            i3d_flush(app);
            app.genFlg++;
            if (app.genFlg >= 9)
            {
                app.genFlg = 0;
            }
        }
        // The menu icon button is drawn only when scr_hensu[299] is non-negative. With selMnu 0 it
        // uses alpha 82, takes its colour value from icade_col_par_get when sys_save[KEY_DIR_17]
        // is set, and switches to 0 and KEY_DIR_ANA_ALL when selOdr is -1. With selOdr 1 the
        // screen is filled and the KEY_DIR_1 confirm dialog is shown.
        if (app.scr_hensu[299] >= 0)
        {
            if (app.selMnu == 0)
            {
                if (app.scr_hensu[299] <= 0)
                {
                    alpha = 82;
                }else {
                    alpha = 82;
                }
                cnt = 14;
                wait_time = 100;
                if (app.sys_save[KEY_DIR_17] != 0)
                {
                    wait_time = icade_col_par_get();
                }
                if (app.selOdr == -1)
                {
                    cnt = 0;
                    wait_time = KEY_DIR_ANA_ALL;
                }
                draw_menu_icon_button(app, alpha, 860, 10, 100, cnt, 100, wait_time, 0, 0, 0, 0);
            }else if (app.selOdr == 1)
            {
                fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                sel_window_draw(app, 0, 205, menu_sel_str_tbl[KEY_DIR_1], menu_sel_ans_str_tbl[KEY_DIR_1], 2, app.selAsk, 14, 0);
            }
        }
    }

    private void set_map_pos(GameLib app, int worp_num)
    {
        // worp_num is one-based, and 0 or less leaves the stored position unchanged. Otherwise
        // entry worp_num - 1 of map_pos_tbl is converted from tiles to world pixels (x60) and
        // stored in scr_hensu[251]/[252], which world_map_show reads for the current position
        // marker. Example: entry {10, 7} gives 600 and 420. The short cast wraps values above
        // 32767.
        if (worp_num <= 0)
        {
            return;
        }
        app.scr_hensu[251] = (short)(map_pos_tbl[worp_num - 1][0] * 60);
        app.scr_hensu[252] = (short)(map_pos_tbl[worp_num - 1][1] * 60);
    }

	//-------------------------------------------------------
	// エンカウント初期化
	//-------------------------------------------------------

    private void encounter_init(GameLib app)
    {
        int i, k, g;
        int lv_par, rnd_par2, lv_par2, ene_red=0;

        // Clears encounter_init_flg, and a pending enco_chk_flg of 1, before rebuilding both step
        // counters.
        app.encounter_init_flg = 0;

        // lv_par stays 0, so every "x + x * lv_par / 100" term below equals x.
        lv_par = 0;
        if (app.enco_chk_flg == 1)
        {
            app.enco_chk_flg = 0;
        }

        // There are three base cases. When scr_hensu[299] <= 0 and scr_flg[KEY_DIR_23] is not 1,
        // the values are KEY_DIR_11/KEY_DIR_5 with spread KEY_DIR_1. When scr_flg[KEY_DIR_23] is
        // 1, they are KEY_DIR_ANA_ALL/KEY_DIR_6 with spread KEY_DIR_7. A positive scr_hensu[299]
        // takes its pair from encount_hosuu_tbl with spread KEY_DIR_5. i is the base step count, k
        // the lower bound of the second counter, and rnd_par2 the random spread.
        if (app.scr_hensu[299] <= 0)
        {
            if (app.scr_flg[KEY_DIR_23] != 1)
            {
                i = KEY_DIR_11 + KEY_DIR_11 * lv_par / 100;
                k = KEY_DIR_5 + KEY_DIR_5 * lv_par / 100;
                rnd_par2 = KEY_DIR_1;
                int wk_gr_idx = monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
                // monster_lv_chk_sub on the group under the player gives g. A positive g is capped
                // at 10 and becomes an ene_red of -10 to -100, which enlarges i, k and rnd_par2 by
                // that percentage. Example: g 3 gives -30, so an i of 20 becomes 20 * 130 / 100 =
                // 26.
                g = monster_lv_chk_sub(app, wk_gr_idx);
                if (g > 0)
                {
                    if (g > 10)
                    {
                        g = 10;
                    }
                    lv_par2 = -(g * 10);
                    ene_red = lv_par2;
                }
                if (ene_red > 100)
                {
                    ene_red = 100;
                }
                if (ene_red != 9999)
                {
                    if (ene_red > 0)
                    {
                        i = i* (100 - ene_red) / 100;
                        k = k * (100 - ene_red) / 100;
                        rnd_par2 = rnd_par2 * (100 - ene_red) / 100;
                    }else if (ene_red < 0)
                    {
                        ene_red *= -1;
                        i = i * (100 + ene_red) / 100;
                        k = k * (100 + ene_red) / 100;
                        rnd_par2 = rnd_par2 * (100 + ene_red) / 100;
                    }
                    // The spread is kept at 1 or more so the modulo below never divides by zero.
                    if (rnd_par2 == 0)
                    {
                        rnd_par2 = 1;
                    }
                }
                // scr_hensu[1092] becomes i plus srnd modulo rnd_par2. scr_hensu[1106] becomes k
                // plus srnd modulo (scr_hensu[1092] - k). Both are then multiplied by
                // cel_move_cnt.
                app.scr_hensu[1092] =(short)(i + srnd(app) % rnd_par2);
                g = srnd(app) % (app.scr_hensu[1092] - k) + k;
                app.scr_hensu[1106] =(short)(g * cel_move_cnt);
                app.scr_hensu[1092] *= cel_move_cnt;
            }else
            {
                i = KEY_DIR_ANA_ALL + KEY_DIR_ANA_ALL * lv_par / 100;
                k = KEY_DIR_6 + KEY_DIR_6 * lv_par / 100;
                rnd_par2 = KEY_DIR_7;
                int wk_gr_idx = monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
                g = monster_lv_chk_sub(app, wk_gr_idx);
                if (g > 0)
                {
                    if (g > 10)
                    {
                        g = 10;
                    }
                    lv_par2 = -(g * 10);
                    ene_red = lv_par2;
                }
                if (ene_red > 100)
                {
                    ene_red = 100;
                }
                if (ene_red != 9999)
                {
                    if (ene_red > 0)
                    {
                        i = i* (100 - ene_red) / 100;
                        k = k * (100 - ene_red) / 100;
                        rnd_par2 = rnd_par2 * (100 - ene_red) / 100;
                    }else if (ene_red < 0)
                    {
                        ene_red *= -1;
                        i = i * (100 + ene_red) / 100;
                        k = k * (100 + ene_red) / 100;
                        rnd_par2 = rnd_par2 * (100 + ene_red) / 100;
                    }
                    if (rnd_par2 == 0)
                    {
                        rnd_par2 = 1;
                    }
                }
                app.scr_hensu[1092] =(short)(i + srnd(app) % rnd_par2);
                if (app.scr_hensu[1092] == 0)
                {
                    app.scr_hensu[1092] = 1;
                }
                g = srnd(app) % (app.scr_hensu[1092] - k) + k;
                app.scr_hensu[1106] =(short)(g * cel_move_cnt);
                app.scr_hensu[1092] *= cel_move_cnt;
            }
        }else
        {
            // Row scr_hensu[299] of encount_hosuu_tbl gives the base step count in column 0 and
            // the lower bound in column 1.
            i = encount_hosuu_tbl[app.scr_hensu[299]][0] + encount_hosuu_tbl[app.scr_hensu[299]][0] * lv_par / 100;
            k = encount_hosuu_tbl[app.scr_hensu[299]][1] + encount_hosuu_tbl[app.scr_hensu[299]][1] * lv_par / 100;
            rnd_par2 = KEY_DIR_5;
            int wk_gr_idx = monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
            g = monster_lv_chk_sub(app, wk_gr_idx);
            if (g > 0)
            {
                if (g > 10)
                {
                    g = 10;
                }
                lv_par2 = -(g * 10);
                ene_red = lv_par2;
            }
            if (ene_red > 100)
            {
                ene_red = 100;
            }
            if (ene_red != 9999)
            {
                if (ene_red > 0)
                {
                    i= i* (100 - ene_red) / 100;
                    k = k * (100 - ene_red) / 100;
                    rnd_par2 = rnd_par2 * (100 - ene_red) / 100;
                }else if (ene_red < 0)
                {
                    ene_red *= -1;
                    i = i * (100 + ene_red) / 100;
                    k = k * (100 + ene_red) / 100;
                    rnd_par2 = rnd_par2 * (100 + ene_red) / 100;
                }
                if (rnd_par2 == 0)
                {
                    rnd_par2 = 1;
                }
            }
            app.scr_hensu[1092] =(short)(i + srnd(app) % rnd_par2);
            if (app.scr_hensu[1092] == 0)
            {
                app.scr_hensu[1092] = 1;
            }
            g = srnd(app) % (app.scr_hensu[1092] - k) + k;
            app.scr_hensu[1106] =(short)(g * cel_move_cnt);
            app.scr_hensu[1092] *= cel_move_cnt;
        }
        // Both counters are multiplied by 8. encounter_chk subtracts step_par (8 plus any tile
        // bonus) per counted step, so at the base rate one unit of the cel_move_cnt-scaled count
        // is one step. Example: 15 base steps with cel_move_cnt 4 gives 15 * 4 * 8 = 480, which
        // steps of 8 use up in 60 steps. scr_hensu[310] is cleared too.
        app.scr_hensu[1106] *= 8;
        app.scr_hensu[1092] *= 8;
        app.scr_hensu[310] = 0;

    }

	//-------------------------------------------------------
	// エンカウントチェック
	//-------------------------------------------------------

    private void encounter_chk(GameLib app)
    {
        int i,k,x=0;
        int sum;
        int tmp,tmpx,tmpy, idx_sum;
        int im;
        int chk_flg = 0;
        // kfg is 1 when scr_flg[KEY_DIR_23] is 1. In that state groups come from
        // sea_monster_group_get further down, and the no-group branch is skipped.
        int kfg = (app.scr_flg[KEY_DIR_23] == 1 ? 1 : 0);
        int add_spd = 0;
        int bad_flg = 0;
        int wk1,wk2;
        // clp is the step count passed to Update_Counter and taken off scr_hensu[1094]. It stays 1
        // unless a counted move below sets it.
        int clp=1;
        // step_par is how much each counted step removes from the encounter counters; the base of
        // 8 matches the x8 scaling in encounter_init.
        int step_par=8;
        // A non-zero scr_hensu[3] stops the whole check, including the counter and scr_hensu[1094]
        // updates at the end.
        if (app.scr_hensu[3] != 0)
        {
            return;
        }
        // When scr_hensu[299] <= 0, the map tile under the player (60-pixel cells, low 16 bits of
        // map_data_put) is looked up in world_ptn_enc_tbl. Its rows are inclusive [low, high]
        // ranges with a bonus in column 2, and only the first matching row adds to step_par.
        if (app.scr_hensu[299] <= 0)
        {
            tmpx= app.gchr_x[app.plyIdx] / 60;
            tmpy= app.gchr_y[app.plyIdx] / 60;
            tmp = app.map_data_put[tmpx][tmpy]&0xffff;
            i = 0;
            while (i < world_ptn_enc_tbl.GetLength(0))
            {
                if (tmp >= world_ptn_enc_tbl[i, 0] && tmp <= world_ptn_enc_tbl[i, 1])
                {
                    step_par += world_ptn_enc_tbl[i, 2];
                    break;
                }
                i += 1;
            }
        }

        i = 0;
        // sys_save[KEY_SENSOR_INIT] scales the rate: 1 halves step_par (never below 1) and 3
        // doubles it. Example: a tile bonus of 4 gives 12, which becomes 6 or 24.
        if (app.sys_save[KEY_SENSOR_INIT] == 1)
        {
            step_par /= 2;
            if (step_par == 0)
            {
                step_par = 1;
            }
        }else if (app.sys_save[KEY_SENSOR_INIT] == 3)
        {
            step_par *= 2;
        }
        // Counting happens only when encount_off_chk returns 0; any other result leaves the
        // encounter counters and scr_flg[KEY_DIR_14] unchanged.
        sum = encount_off_chk(app);

        if (add_spd == 9999)
        {
            add_spd = 1;
        }else
        {
            add_spd = 0;
        }
        // Counting also needs no message wait, no character movement, map_emy_flg set, and
        // scr_flg[KEY_DIR_23] other than 2 or 5.
        if (sum == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0 && app.scr_flg[KEY_DIR_23] != 2 && app.scr_flg[KEY_DIR_23] != 5 && add_spd == 0)
        {
            // bad_flg marks a move that changed both x and y since the previous position. Such a
            // move is counted as several steps below.
            if (app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx]) {
                bad_flg = 1;
            }
            app.enco_chk_flg = 1;
            // If gctrl_chr_idx_search with mode 4 finds a character at the player position,
            // chk_flg becomes 1 and both counting branches are skipped for this call.
            i = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            if (i >= 0)
            {
                chk_flg = 1;
            }
            if (chk_flg == 0)
            {
                i = app.gchr_x[app.plyIdx] / app.map_cel_size;
                k = app.gchr_y[app.plyIdx] / app.map_cel_size;
                // Outside any monster group, and with kfg 0, no encounter is counted. Instead
                // scr_flg[KEY_DIR_14] rises by the step count while it is below KEY_DIR_2, and clp
                // is set to that step count in both cases.
                if (monster_group_get(app, i, k) < 0 && kfg == 0)
                {
                    chk_flg = 2;
                    sum = 1;
                    if (bad_flg != 0)
                    {
                        // Steps in a diagonal move: each axis delta is divided by 60 /
                        // cel_move_cnt and made positive, with 0 raised to 1, and the two are
                        // summed. Example: cel_move_cnt 4 gives 15-pixel units, so moving 15 right
                        // and 15 up counts as 1 + 1 = 2 steps.
                        wk1= (app.gchr_x[app.plyIdx] - app.ply_old_x) /(60/ cel_move_cnt);
                        if (wk1 < 0)
                        {
                            wk1 *= -1;
                        }else if (wk1 == 0)
                        {
                            wk1 = 1;
                        }
                        wk2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt);
                        if (wk2 < 0)
                        {
                            wk2 *= -1;
                        }else if (wk2 == 0)
                        {
                            wk2 = 1;
                        }
                        sum = wk1 + wk2;
                    }
                    if (app.scr_flg[KEY_DIR_14] < KEY_DIR_2)
                    {
                        clp = 0;
                        i = 0;
                        while (i < sum)
                        {
                            app.scr_flg[KEY_DIR_14] += 1;
                            clp++;
                            i += 1;
                        }
                    }else
                    {
                        clp = sum;
                    }
                }
                // Inside a monster group, or with kfg 1, scr_flg[KEY_DIR_14] is reset and the
                // encounter counters are worked.
                if (chk_flg == 0)
                {
                    app.scr_flg[KEY_DIR_14] = 0;
                    // When soubi_kouka_chk with -1 and 76 returns non-zero, scr_hensu[310], [1106]
                    // and [1092] are zeroed. If debBtlFlg is 0, the loop below then finds [1106]
                    // at 0 and sets im, and [1092] going below 0 makes encounter_init rebuild both
                    // counters.
                    if (soubi_kouka_chk(app, -1, 76) != 0)
                    {
                        app.scr_hensu[310] = 0;
                        app.scr_hensu[1106] = 0;
                        app.scr_hensu[1092] = 0;
                    }
                    // While scr_hensu[310] is positive, steps only count it down (by two on a
                    // diagonal while it stays above 0), and the encounter counters are left alone.
                    if (app.scr_hensu[310] > 0)
                    {
                        app.scr_hensu[310]--;
                        if (bad_flg != 0 && app.scr_hensu[310] > 0)
                        {
                            app.scr_hensu[310]--;
                        }
                    }else
                    {
                        // A non-zero debBtlFlg skips the encounter counting entirely.
                        if (app.debBtlFlg == 0)
                        {
                            im = 0;
                            i = 0;
                            k = 0;
                            sum = 1;
                            if (bad_flg != 0)
                            {
                                wk1= (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60/ cel_move_cnt);
                                if (wk1 < 0)
                                {
                                    wk1 *= -1;
                                }else if (wk1 == 0)
                                {
                                    wk1 = 1;
                                }
                                wk2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt);
                                if (wk2 < 0)
                                {
                                    wk2 *= -1;
                                }else if (wk2 == 0)
                                {
                                    wk2 = 1;
                                }
                                sum = wk1 + wk2;
                            }
                            clp=0;
                            i=0;
                            // Each counted step lowers both counters by step_par. When [1106] is
                            // exactly 0 it sets im and drops to -1, so the encounter fires once,
                            // on the step after the counter reaches 0. It then stays negative
                            // until encounter_init refills it. Example: 10 with step_par 8 goes to
                            // 2, then 0, then fires on the third step.
                            while(i<sum)
                            {
                                clp += 1;
                                if (app.scr_hensu[1106] == 0)
                                {
                                    im = 1;
                                }
								if (app.scr_hensu[1106]>=0) {
									if (app.scr_hensu[1106]==0) {
										app.scr_hensu[1106]=-1;
									}else {
										app.scr_hensu[1106]-=(short)(step_par);
										if (app.scr_hensu[1106]<0) {
											app.scr_hensu[1106]=0;
											}
									}
								}
                                // When [1092] reaches 0 or less, encounter_init rebuilds both
                                // counters and the remaining steps of this move are dropped.
                                app.scr_hensu[1092] -=(short)(step_par);
                                if (app.scr_hensu[1092] <= 0)
                                {
                                    encounter_init(app);
                                    break;
                                }
                                i += 1;
                            }
                            // Picks the monster group. With scr_flg[KEY_DIR_23] at 1 it comes from
                            // sea_monster_group_get; otherwise from the land group under the
                            // player, if there is one. A value of -1 in scr_hensu[317] means no
                            // encounter.
                            if (im != 0)
                            {
                                i = app.gchr_x[app.plyIdx] / app.map_cel_size;
                                k = app.gchr_y[app.plyIdx] / app.map_cel_size;
                                app.scr_hensu[317] =(short)(-1);
                                if (app.scr_flg[KEY_DIR_23] == 1)
                                {
                                    app.scr_hensu[1107] =(short)(0);
                                    sum = sea_monster_group_get(app, i, k);

                                    idx_sum = srnd(app) % map_monster_group_tbl[sum].Length;
                                    app.scr_hensu[317] =(short)(map_monster_group_tbl[sum][idx_sum]);
                                }else if (monster_group_get(app, i, k) >= 0)
                                {
                                    app.scr_hensu[1107] =(short)(0);
                                    sum = monster_group_get(app, i, k);
                                    idx_sum = srnd(app) % map_monster_group_tbl[sum].Length;
                                    // A land pick equal to last_encount_idx is drawn again once.
                                    // This makes a repeat of the previous entry less likely but
                                    // does not rule it out.
                                    if (last_encount_idx == idx_sum)
                                    {
                                        idx_sum = srnd(app) % map_monster_group_tbl[sum].Length;
                                    }
                                    last_encount_idx = idx_sum;
                                    app.scr_hensu[317] =(short)(map_monster_group_tbl[sum][idx_sum]);
                                }
                                // A non-zero scr_hensu[1094] cancels the picked encounter.
                                if (app.scr_hensu[1094] != 0)
                                {
                                    app.scr_hensu[317] =(short)(-1);
                                }
                                // A valid group starts the encounter effect and sound and sets
                                // map_effect_mode to 1. x is set to 1 so the scr_hensu[1094]
                                // countdown below is skipped on this call.
                                if (app.scr_hensu[317] >= 0)
                                {
                                    efe_set(app, KEY_DIR_8, KEY_DIR_SC_UP, 0,0, 0);
                                    app.map_effect_mode = 1;
                                    snd_req_sub(app, KEY_DIR_15, 1);
                                    x=1;
                                    ply_next_pos_init(app);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Whenever no message or movement is in progress, Update_Counter receives clp for slot
        // 1097. This happens even when counting above was skipped, in which case clp is still 1.
        if (app.scr_msg_wait == 0 && app.chr_mov_flg == 0)
        {
            Update_Counter(app, 1097, clp);
            // scr_hensu[1094] counts down by clp. On reaching 0 or less, set_eat_data is called
            // with arguments chosen by encount_off_mode, the mode and counter are cleared, and
            // fresh encounter counters are built.
            if (app.scr_hensu[1094] > 0 && x == 0)
            {
                app.scr_hensu[1094] -=(short)(clp);
                if (app.scr_hensu[1094] <= 0)
                {
                    if (app.encount_off_mode == 0)
                    {
                        set_eat_data(app, 0, KEY_DIR_30);
                    }else
                    {
                        set_eat_data(app, 1, KEY_DIR_13);
                    }
                    app.scr_hensu[1094] = 0;
                    app.encount_off_mode = 0;
                    encounter_init(app);
                }
            }
        }
    }

    private void map_name_chk(GameLib app, int idx)
    {
        // A new idx starts the name banner only when map_name_cancel is 0. A positive idx resets
        // the position, colour, alpha and wait fields and enters phase 1 with map_name_cnt
        // KEY_DIR_SHARP; an idx of 0 or less sets phase 0.
        if (app.map_name_idx != idx && app.map_name_cancel == 0)
        {
            app.map_name_idx = idx;
            if (idx > 0)
            {
                app.map_name_pos_x = 480;
                app.map_name_pos_x2 = 0;
                app.map_disp_col = 0;
                app.map_disp_col_time = 0;
                app.map_name_x = 79;
                app.map_name_y = 226;
                app.map_name_pha = 1;
                app.map_name_cnt = KEY_DIR_SHARP;
                app.map_name_alpha = 0;
                app.map_name_wait = 0;
            }else
            {
                app.map_name_pha =(sbyte)(0);
            }
        }else
        {
            // A cancelled request or an unchanged idx comes here. The phase goes to 0, idx is
            // stored, and the cancel flag and wait are cleared, so a later change of idx can start
            // the banner again.
            app.map_name_pha =(sbyte)(0);
            app.map_name_idx = idx;
            app.map_name_cancel =(sbyte)(0);
            app.map_name_wait = 0;
        }
    }
}
