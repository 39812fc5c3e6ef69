public partial class gameSystem {
    /// <summary>
    /// Takes the height of the map cell that holds (x, y) and copies it into all four corner slots
    /// of gchr_height[num]. The height is masked with KEY_DIR_1. The jump and throw checks below
    /// compare tiles against these per-corner heights. For example, x=130 and y=70 read cell
    /// [2][1].
    /// </summary>
    void gchr_hig_get(GameLib app, int num, short x, short y) {
        int i;
        sbyte height = (sbyte)(app.map_dat_height[x / 60][y / 60] & KEY_DIR_1);
        for (i = 0; i < 4; i++) {
            app.gchr_height[num][i] = height;
        }
    }

    /// <summary>
    /// Calls talk_chk_sub with no excluded character and no distance limit (both -1). When a hit is
    /// found for character 0 or 1 and mode is not 99, it copies chr_eve_pos_x/y into that
    /// character's fall slots. talk_chk_sub writes those positions only in mode 3, so in other
    /// modes the copied values are whatever was stored last.
    /// </summary>
    int talk_chk(GameLib app, int num, short x, short y, sbyte vec, int mode) {
        int ret = talk_chk_sub(app, num, x, y, vec, mode, -1, -1);
        if (mode != 99 && ret > 0 && num < 2) {
            app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
            app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
        }
        return ret;
    }

    /// <summary>
    /// Probes up to four points on the edges of num's bounding box, facing vec. In modes 3 and 99
    /// it classifies map tiles by atrWlk attribute bands; in other modes it looks for characters.
    /// Each probe's hit is stored as one chr_check row (id, x, y, kind). The nearest row to num's
    /// center that is within dist wins. Mode-specific checks then run, and the method returns the
    /// winning id, or -1.
    /// </summary>
    int talk_chk_sub(GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist) {
        int flg, i, x_ofs, y_ofs, j, k, mapX, mapY, chr_idx, halfX, halfY, mapX2, mapY2;
        int[][] chr_check = new int[4][];
        int chk, far_flg, chk_num;
        sbyte[] chk_pos = new sbyte[4];
        int ansX, ansY, chkX, chkY, resultX, resultY, mufla, stop_chk, chrX, chrY;
        int cobwebX = 0, cobwebY = 0, work = 0;
        
        for (i = 0; i < 4; i++) {
            chr_check[i] = new int[4];
        }
        ansX = ansY = 0;
        chrX = chrY = 0;
        // Size minus one keeps the far-edge probe inside the box. With a size of 60 and x=0, x+59
        // still falls in cell 0.
        x_ofs = app.gchr_atr_size_x[num] - 1;
        y_ofs = app.gchr_atr_size_y[num] - 1;
        
        stop_chk = mufla = chkY = chkX = resultX = resultY = cobwebY = cobwebX = 0;
        chr_idx = -1;
        far_flg = -1;
        chk_num = 2;
        chk = -1;
        // The button flag is stripped so the mode comparisons below see the plain mode. It is kept
        // in work and passed on to gctrl_chr_idx_search.
        if ((mode & SYS_KEY_BUTTON_ON) != 0) {
            mode &= (int)(~SYS_KEY_BUTTON_ON);
            work = SYS_KEY_BUTTON_ON;
        }
        // In mode 1 the probe origin is moved one gchr_spd step along vec before probing.
        if (mode == 1) {
            ansX = x;
            ansY = y;
            x = muki_pos_get2(app, 0, x, vec, app.gchr_spd[num]);
            y = muki_pos_get2(app, 1, y, vec, app.gchr_spd[num]);
        }
        // Here mufla marks player 0 with effect 1 still counting down. The variable is reused
        // after probing to hold the winning row's kind.
        if (num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0) {
            mufla = 1;
        }
        
        // Four-corner probing is used for modes 3 and up, for characters with flag 0x8000, or for
        // the effect above. The direction is reduced to the low two bits of gchr_muki, and far_flg
        // can end first-band probing early.
        if (mode >= 3 || (app.gchr_flg[num] & 0x8000) != 0 || mufla != 0) {
            chk_num = 4;
            vec = (sbyte)(app.gchr_muki[num] & 3);
            far_flg = mov_flo_dis_chk(app, num, 0, 0);
        } else if (vec >= 4 && mode != 0) {
            chk_num = 3;
        }

        // Each probe starts at (x, y), and the table value picks the corner. A value of 1 moves to
        // the far x edge, 2 to the far y edge, and 3 to the opposite corner. Any other value stays
        // at the origin corner.
        for (i = 0; i < chk_num; i++) {
            j = x;
            k = y;
            // The row is marked empty (-1), and chk_pos 4 means no side was recorded. The later
            // test chk_pos[n] < 4 relies on this.
            chr_check[i][0] = -1;
            chk_pos[i] = 4;
            int move_type = chk_num == 4 ? move_point_tbl2[vec & 3][i] : move_point_tbl[vec][i];
            switch (move_type) {
                case 1:
                    j += x_ofs;
                    break;
                case 2:
                    k += y_ofs;
                    break;
                case 3:
                    j += x_ofs;
                    k += y_ofs;
                    break;
            }
            mapX = j / 60;
            mapY = k / 60;
            // Points outside the map are skipped, so they leave their row empty.
            if (mapX < 0 || mapX >= app.map_size_x || mapY < 0 || mapY >= app.map_size_y) {
                stop_chk = 1;
                continue;
            }
            if (mode == 3 || mode == 99) {
                // Only positive map_hit_get results are treated as tiles.
                chk = map_hit_get(app, num, mapX, mapY, 0);
                if (chk <= 0) continue;
                // The attribute must lie between atrWlk[KEY_DIR_7] and atrWlk[7]. When atrWlk[7]
                // is 0, the upper bound becomes atrWlk[3] or atrWlk[5]. Inside that range there
                // are three bands: up to atrWlk[3], up to atrWlk[5], and up to atrWlk[7].
                if (chk >= app.atrWlk[KEY_DIR_7] && chk <= app.atrWlk[7] || app.atrWlk[7] == 0 && chk >= app.atrWlk[KEY_DIR_7] && (chk <= app.atrWlk[3] || chk <= app.atrWlk[5])) {
                    if (mode != 99) {
                        // The reference point is num's center. Mode 99 uses the passed x, y
                        // instead of the stored gchr_x/gchr_y.
                        mapX2 = app.gchr_x[num] + (x_ofs + 1) / 2;
                        mapY2 = app.gchr_y[num] + (y_ofs + 1) / 2;
                    } else {
                        mapX2 = x + (x_ofs + 1) / 2;
                        mapY2 = y + (y_ofs + 1) / 2;
                    }
                    // The reference point is moved a further quarter of the height along y. For a
                    // 60x60 box it ends 30 across and 45 down from the origin.
                    mapY2 += (y_ofs + 1) / 4;
                    // halfX and halfY are the per-axis distances from the reference point to the
                    // tile corner offset by KEY_DIR_16.
                    int tX = mapY * 60 + KEY_DIR_16;
                    halfX = sub_dis_get2(app, mapX2, 0, mapX * 60 + KEY_DIR_16, 0);
                    halfY = sub_dis_get2(app, 0, mapY2, 0, tX);
                    // First band. worp_on_flg is set on any first-band tile, even one that fails
                    // the tolerance test below.
                    if (chk <= app.atrWlk[3]) {
                        app.worp_on_flg = 1;
                        // If an earlier probe recorded a second-band tile, row 0 is dropped once a
                        // first-band tile appears at the second probe.
                        if (i == 1) {
                            if (cobwebY > 0) {
                                chr_check[0][0] = -1;
                            }
                        }
                        if (far_flg > 0) {
                            break;
                        }
                        int balance_valueX, balance_valueY;
                        // The tolerance is KEY_DIR_16. For characters 0 and 1 it shrinks by one
                        // move step (60/cel_move_cnt) while now_mov_flg is positive.
                        if (num < 2) {
                            if (app.now_mov_flg > 0) {
                                balance_valueX = KEY_DIR_16 - 60 / cel_move_cnt;
                                balance_valueY = KEY_DIR_16 - 60 / cel_move_cnt;
                            } else {
                                balance_valueX = KEY_DIR_16;
                                balance_valueY = KEY_DIR_16;
                            }
                        } else {
                            balance_valueX = KEY_DIR_16;
                            balance_valueY = KEY_DIR_16;
                        }
                        // A tile is accepted within tolerance on both axes, or unconditionally
                        // once any earlier probe was accepted. chk_pos records, in order, which
                        // corner each accepted probe used.
                        if (halfX <= balance_valueX && halfY <= balance_valueY || cobwebX > 0) {
                            chk_pos[chkX] = (sbyte)move_type;
                            chkX++;
                            chr_check[i][0] = chk;
                            chr_check[i][1] = mapX;
                            chr_check[i][2] = mapY;
                            chr_check[i][3] = 0;
                            resultX = 1;
                            cobwebX++;

                            // When the player's first acceptance comes from a probe after the
                            // first, cobwebX jumps from 1 to 2. That lets the two-corner snapping
                            // at the end run.
                            if (num == app.plyIdx && i > 0 && cobwebX < 2) {
                                cobwebX++;
                            }
                        }
                    } else if (chk <= app.atrWlk[5]) {
                        // A second-band tile at the first probe switches to four-corner probing.
                        // Setting i to -1 restarts the loop at probe 0. This happens at most once,
                        // because chk_num becomes 4.
                        if (i == 0 && chk_num != 4) {
                            if (vec >= 4) {
                                vec = (sbyte)(app.gchr_muki[num] & 3);
                            }
                            chk_num = 4;
                            i = -1;
                            continue;
                        }
                        // Later second-band probes count only after an earlier second-band hit.
                        // Otherwise resultX is cleared unless a first-band hit exists.
                        if (i != 0 && cobwebY <= 0) {
                            if (cobwebX == 0) resultX = 0;
                            cobwebY = 0;
                            continue;
                        }
                        chr_check[i][0] = chk;
                        chr_check[i][1] = mapX;
                        chr_check[i][2] = mapY;
                        chr_check[i][3] = 0;
                        resultX = 1;
                        // cobwebY counts second-band hits. The final check needs 4 of them for
                        // directions 0 and 2, and 2 for the other directions.
                        cobwebY++;
                    } else if (chk <= app.atrWlk[7]) {
                        // Third band. In mode 3 with warp_chk_flg set, a wider box (KEY_DIR_10 by
                        // KEY_DIR_26) is used; otherwise KEY_DIR_2 applies on both axes. A match
                        // ends probing at once, so this tile is the only candidate added.
                        if (mode == 3 && warp_chk_flg != 0) {
                            if (halfX <= KEY_DIR_10 && halfY <= KEY_DIR_26) {
                                chr_check[i][0] = chk;
                                chr_check[i][1] = mapX;
                                chr_check[i][2] = mapY;
                                chr_check[i][3] = 0;
                                resultX = 1;
                                chkY = 1;
                                break;
                            }
                        } else if (halfX <= KEY_DIR_2 && halfY <= KEY_DIR_2) {
                            chr_check[i][0] = chk;
                            chr_check[i][1] = mapX;
                            chr_check[i][2] = mapY;
                            chr_check[i][3] = 0;
                            resultX = 1;
                            chkY = 1;
                            break;
                        }
                    }
                }
            } else if (mode != 99) {
                // worp_ret is reset so the later test can only match a value written during this
                // probe's search.
                app.worp_ret = -1;
                // Mode 0, or a tile with bit 0x2000, uses the index search, and the button flag
                // and mode are passed in with 0x80.
                if (mode == 0 || (app.map_data[mapX][mapY] & 0x2000) != 0) {
                    chk = gctrl_chr_idx_search(app, num, (short)j, (short)k, 0x80 | work | mode);
                    if (chk != -1) {
                        // Mode 0 accepts only character types 2, 9, 11 and KEY_DIR_SC_UP; other
                        // modes accept every other type. The character must also pass
                        // chk_scr_area.
                        if (mode != 0 && app.gchr_char_type[chk] != 2 && app.gchr_char_type[chk] != 9 && app.gchr_char_type[chk] != 11 && app.gchr_char_type[chk] != KEY_DIR_SC_UP || 
                            mode == 0 && (app.gchr_char_type[chk] == 2 || app.gchr_char_type[chk] == 9 || app.gchr_char_type[chk] == 11 || app.gchr_char_type[chk] == KEY_DIR_SC_UP)) {
                            if (chk_scr_area(app, chk, (int)app.gchr_x[chk], (int)app.gchr_y[chk], 0, 0)) {
                                resultX = 1;
                                // Row kind 1 is a character, kind 2 is the character held in
                                // worp_chr_idx, and kind 0 (tile rows) is a map tile.
                                chr_check[i][3] = 1;
                                if (app.worp_ret != -1 && app.worp_chr_idx == chk) {
                                    chr_check[i][3] = 2;
                                }
                                chr_check[i][0] = chk;
                                // Character rows store the probe point, not a cell index.
                                chr_check[i][1] = j;
                                chr_check[i][2] = k;
                            }
                        }
                    }
                } else if ((chk = chr_hit_chk_sub(app, num, (short)j, (short)k, 0, 0, not_chk)) > 0) {
                    resultX = 1;
                    chr_check[i][3] = 1;
                    if (app.worp_ret != -1 && app.worp_chr_idx == chk) {
                        chr_check[i][3] = 2;
                    }
                    chr_check[i][0] = chk;
                    chr_check[i][1] = j;
                    chr_check[i][2] = k;
                }
            }
        }

        // No probe produced a candidate, so the method returns -1 without checking distances.
        if (resultX <= 0) return -1;

        // flg is the best distance so far, starting at dist. When dist is -1, the first candidate
        // sets the limit to the distance of the summed half-sizes. For num and a tile both 60x60,
        // that is sub_dis_get(0, 0, 60, 60).
        flg = dist;
        chk = -1;
        mufla = -1;
        // Distances are measured from num's true center, without the quarter-height shift used
        // while probing.
        mapX2 = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
        mapY2 = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;

        for (i = 0; i < chk_num; i++) {
            int akr = chr_check[i][0];
            if (akr == -1) continue;
            // Tile rows are measured as a 60x60 box at the cell origin. Character rows use that
            // character's object position and size.
            if (mode == 99 || mode == 3 || chr_check[i][3] == 0) {
                j = chr_check[i][1] * 60;
                k = chr_check[i][2] * 60;
                mapX = 60;
                mapY = 60;
            } else {
                j = app.gchr_object_x[akr];
                k = app.gchr_object_y[akr];
                mapX = app.gchr_atr_size_x[akr];
                mapY = app.gchr_atr_size_y[akr];
            }
            if (flg == -1) {
                int kkX = app.gchr_atr_size_x[num] / 2 + mapX / 2;
                int kkY = app.gchr_atr_size_y[num] / 2 + mapY / 2;
                flg = sub_dis_get(app, 0, 0, kkX, kkY);
            }
            chr_idx = sub_dis_get(app, mapX2, mapY2, j + mapX / 2, k + mapY / 2);
            // The comparison is strict, so on equal distances the earlier probe keeps the win.
            // chr_idx is reused here to hold the distance.
            if (chr_idx >= 0 && chr_idx < flg) {
                flg = chr_idx;
                chk = akr;
                mufla = chr_check[i][3];
                // In mode 3, the winning tile's pixel origin becomes the event position.
                if (mode == 3) {
                    app.chr_eve_pos_x = (short)j;
                    app.chr_eve_pos_y = (short)k;
                }
                chrX = j;
                chrY = k;
            }
        }

        if (mode == 3 || mode == 99) {
            // First band: the result is rejected when cobweb_pos_chk returns anything other than
            // -1 for the winning origin.
            if (chk <= app.atrWlk[3]) {
                if (cobweb_pos_chk(app, chrX, chrY) != -1) return -1;
                if (mode == 3) {
                    // With all four corners accepted, the event position is num's own position.
                    if (cobwebX >= 4) {
                        app.chr_eve_pos_x = app.gchr_x[num];
                        app.chr_eve_pos_y = app.gchr_y[num];
                    } else if (cobwebX > 1 && chk_pos[0] < 4 && chk_pos[1] < 4) {
                        app.chr_eve_pos_x = app.gchr_x[num];
                        app.chr_eve_pos_y = app.gchr_y[num];
                        int vfl = chr_ver_chk_tbl[chk_pos[0]][chk_pos[1]];
                        switch (vfl) {
                            case 0:
                                app.chr_eve_pos_x = (short)((app.gchr_x[num] + x_ofs) / 60 * 60);
                                break;
                            case 1:
                                app.chr_eve_pos_y = (short)(app.gchr_y[num] / 60 * 60);
                                break;
                            case 2:
                                app.chr_eve_pos_x = (short)(app.gchr_x[num] / 60 * 60);
                                break;
                            case 3:
                                app.chr_eve_pos_y = (short)((app.gchr_y[num] + y_ofs) / 60 * 60);
                                break;
                        }
                    }
                }
            } else if (chk <= app.atrWlk[5]) {
                // Second band: too few second-band hits for the direction discard the result.
                if (vec == 2 || vec == 0) {
                    if (cobwebY < 4) chk = -1;
                } else {
                    if (cobwebY < 2) chk = -1;
                }
            }
        } else {
            // Character results: mufla now holds the winning row's kind (1 or 2).
            if (chk != -1 && mufla > 0) {
                if (app.gchr_char_type[chk] == 2 || app.gchr_char_type[chk] == 9 || app.gchr_char_type[chk] == 11 || app.gchr_char_type[chk] == KEY_DIR_SC_UP) {
                    // For the player, a move type 5 target sets flag 0x8000. The next call then
                    // takes the four-corner path at the top of this method.
                    if (app.gchr_move_type[chk] == 5) {
                        if (num == app.plyIdx) {
                            app.gchr_flg[num] |= 0x8000;
                        }
                    } else if (mufla == 2) {
                        int chkX2, chkY2, objX, objY;
                        int yX = app.gchr_atr_size_x[chk] / 2;
                        int hX = app.gchr_atr_size_y[chk] / 2;
                        objX = app.gchr_x[chk] + yX;
                        objY = app.gchr_y[chk] + hX;
                        chkX2 = mapX2 - objX;
                        if (chkX2 < 0) chkX2 *= -1;
                        chkY2 = mapY2 - objY;
                        if (chkY2 < 0) chkY2 *= -1;
                        if (chkX2 > yX || chkY2 > hX) {
                            chk = -1;
                        }
                    }
                } else {
                    // Other types are dropped when they are not type 1, are farther than their
                    // size plus half a move step on both axes, and have a weight that is a
                    // multiple of 10.
                    if (app.gchr_char_type[chk] != 1 && flg > app.gchr_atr_size_x[chk] + 60 / cel_move_cnt / 2 && flg > app.gchr_atr_size_y[chk] + 60 / cel_move_cnt / 2 && app.gchr_weight[chk] % 10 == 0) {
                        chk = -1;
                    }
                }
            }
        }
        return chk;
    }

    /// <summary>
    /// Tests the four corners of num's box at (x, y) facing vec &amp; 3. With flg 1 it returns 1
    /// when all four corners are second-band tiles. With flg 2 it returns 1 when any corner is a
    /// third-band tile and atrWlk[7], read as a signed byte, is not -1. Otherwise it returns 0.
    /// </summary>
    int map_floor_chk(GameLib app, int num, int x, int y, int vec, int flg) {
        int i, j, k;
        int count = 0;
        int chk;
        int x_ofs = app.gchr_atr_size_x[num] - 1;
        int y_ofs = app.gchr_atr_size_y[num] - 1;

        for (i = 0; i < 4; i++) {
            j = x;
            k = y;
            switch (move_point_tbl2[vec & 3][i]) {
                case 1:
                    j += x_ofs;
                    break;
                case 2:
                    k += y_ofs;
                    break;
                case 3:
                    j += x_ofs;
                    k += y_ofs;
                    break;
            }
            // The low 12 bits of map_data are the tile attribute, as in the other checks in this
            // class.
            chk = app.map_data[j / 60][k / 60] & 0xFFF;
            // First-band corners are neither counted nor returned.
            if (chk >= app.atrWlk[KEY_DIR_7] && chk <= app.atrWlk[7] || app.atrWlk[7] == 0 && chk >= app.atrWlk[KEY_DIR_7] && chk <= app.atrWlk[3]) {
                if (chk <= app.atrWlk[3]) {
                    continue;
                } else if (chk <= app.atrWlk[5]) {
                    count++;
                    if (flg == 1 && count >= 4) {
                        return 1;
                    }
                } else if ((sbyte)app.atrWlk[7] != -1 && chk <= app.atrWlk[7] && flg == 2) {
                    return 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Checks whether a path segment crosses a thin strip along one edge of cell (mapX, mapY). The
    /// strip is one move step wide on the near side, or two steps on the far side. The band of toti
    /// (atrWlk[8] to [11], each with a nonzero count) picks the edge. It returns toti on a hit and
    /// -1 on a miss, and the throw check treats -1 as passable.
    /// </summary>
    int hedge_hit_chk(GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY) {
        int swp;
        // The segment ends are ordered so that sou is not greater than dis on each axis.
        if (souX > disX) {
            swp = disX;
            disX = souX;
            souX = swp;
        }
        if (souY > disY) {
            swp = disY;
            disY = souY;
            souY = swp;
        }
        mapX = mapX * 60;
        mapY = mapY * 60;
        if (toti <= app.atrWlk[8] && app.atrWlkCnt[8] > 0) {
            // Band 8 strip: y from mapY to mapY+step. A miss still counts as a hit when the probe
            // is on the far y edge (point bit 2) and the segment starts no more than a cell past
            // the strip.
            if (souY > mapY + 60 / cel_move_cnt || disY < mapY) {
                if ((point & 2) == 0 || souY - (mapY + 60 / cel_move_cnt) > 60) {
                    return -1;
                }
            }
        } else if (toti <= app.atrWlk[9] && app.atrWlkCnt[9] > 0) {
            // Band 9 strip: y from mapY+60-2*step to mapY+60. Here the forgiveness applies only to
            // probes not on the far y edge.
            if (souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2)) {
                if ((point & 2) == 2 || mapY + (60 - 60 / cel_move_cnt * 2) - souY > 60) {
                    return -1;
                }
            }
        } else if (toti <= app.atrWlk[10] && app.atrWlkCnt[10] > 0) {
            // Bands 10 and 11 repeat the same two rules on the x axis, using point bit 1.
            if (souX > mapX + 60 / cel_move_cnt || disX < mapX) {
                if ((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60) {
                    return -1;
                }
            }
        } else if (toti <= app.atrWlk[11] && app.atrWlkCnt[11] > 0) {
            if (souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2)) {
                if ((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60) {
                    return -1;
                }
            }
        }
        return toti;
    }

    /// <summary>
    /// Covers L-shaped tiles. A segment returns -1 only when it misses both a y strip and an x
    /// strip. Band KEY_DIR_SC_DN uses the near y strip, and band KEY_DIR_1 the far one. Within each
    /// band, a toti up to atrWlk[KEY_DIR_SC_UP] or atrWlk[14] uses the near x strip; larger values
    /// use the far x strip. Strip widths and the point-bit forgiveness match hedge_hit_chk.
    /// </summary>
    int L_hit_chk(GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY) {
        int swp;
        if (souX > disX) {
            swp = disX;
            disX = souX;
            souX = swp;
        }
        if (souY > disY) {
            swp = disY;
            disY = souY;
            souY = swp;
        }
        mapX = mapX * 60;
        mapY = mapY * 60;
        if (toti <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0) {
            if (souY > mapY + 60 / cel_move_cnt || disY < mapY) {
                if ((point & 2) == 0 || souY - (mapY + 60 / cel_move_cnt) > 60) {
                    if (toti <= app.atrWlk[KEY_DIR_SC_UP]) {
                        if (souX > mapX + 60 / cel_move_cnt || disX < mapX) {
                            if ((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60) {
                                return -1;
                            }
                        }
                    } else {
                        if (souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2)) {
                            if ((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60) {
                                return -1;
                            }
                        }
                    }
                }
            }
        } else if (toti <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0) {
            if (souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2)) {
                if ((point & 2) == 2 || mapY + (60 - 60 / cel_move_cnt * 2) - souY > 60) {
                    if (toti <= app.atrWlk[14]) {
                        if (souX > mapX + 60 / cel_move_cnt || disX < mapX) {
                            if ((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60) {
                                return -1;
                            }
                        }
                    } else {
                        if (souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2)) {
                            if ((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60) {
                                return -1;
                            }
                        }
                    }
                }
            }
        }
        return toti;
    }

    /// <summary>
    /// Tests a box (x, y, sizX, sizY) against a corner square of cell (mapX, mapY). Near corners
    /// are one move step wide; far corners span from 60-2*step to 60. The four bands KEY_DIR_2 to
    /// KEY_DIR_5 pick the corner. It returns -1 when the box does not overlap the square, otherwise
    /// toti.
    /// </summary>
    int blk_hit_chk(GameLib app, int toti, int point, int x, int y, int sizX, int sizY, int mapX, int mapY) {
        mapX = mapX * 60;
        mapY = mapY * 60;
        if (toti <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0) {
            if (x > mapX + 60 / cel_move_cnt || x + sizX < mapX || y > mapY + 60 / cel_move_cnt || y + sizY < mapY) {
                return -1;
            }
        } else if (toti <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0) {
            if (x > mapX + 60 || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2) || y > mapY + 60 / cel_move_cnt || y + sizY < mapY) {
                return -1;
            }
        } else if (toti <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0) {
            if (x > mapX + 60 / cel_move_cnt || x + sizX < mapX || y > mapY + 60 || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2)) {
                return -1;
            }
        } else if (toti <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0) {
            if (x > mapX + 60 || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2) || y > mapY + 60 || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2)) {
                return -1;
            }
        }
        return toti;
    }

    /// <summary>
    /// Mode 0 checks, and on success stores, the jump target.
    /// </summary>
    int ply_jump_chk(GameLib app, int x, int y, sbyte vec) {
        return ply_jump_chk_sub(app, x, y, vec, 0);
    }

    /// <summary>
    /// Checks the player's two leading corners facing vec. It returns -2 for a blocked tile or
    /// edge, -3 for a character in the path, -1 for no jump, 1 for a jump over a raised band, or 2
    /// for a drop where both corners are higher than their tiles. In mode 0 only direction 3 is
    /// allowed.
    /// </summary>
    public int ply_jump_chk_sub(GameLib app, int x, int y, sbyte vec, int mode) {
        int i, a1, a2, a3, a4, a5, chkH, jmpR, chk, mapX, mapY, rankS;
        int[] attr = new int[2];

        chkH = -1;
        if (mode == 0 && vec != 3) return -1;
        if (app.plyIdx == 0 && app.ply_efe_num >= 0) return -1;

        a4 = app.gchr_atr_size_x[app.plyIdx] - 1;
        a5 = app.gchr_atr_size_y[app.plyIdx] - 1;
        a1 = a2 = rankS = jmpR = a3 = mapX = mapY = 0;

        for (i = 0; i < 2; i++) {
            int p = x;
            int q = y;
            // jmpR resets to 1 for each corner; only a completed band jump raises it.
            int r = jmpR = 1;
            switch (move_point_tbl[vec][i]) {
                case 1:
                    p += a4;
                    break;
                case 2:
                    q += a5;
                    break;
                case 3:
                    p += a4;
                    q += a5;
                    break;
            }
            mapX = p / 60;
            mapY = q / 60;
            a1 = p;
            a2 = q;
            // An out-of-map corner ends the loop with chkH unchanged.
            if (p < 0 || q < 0 || map_over_chk(app, app.plyIdx, mapX, mapY))
                break;

            chk = app.map_data[mapX][mapY] & 0xFFF;
            // Blocked (-2) cases: atrWlk[KEY_DIR_6] equals 1499, the attribute is above that band,
            // or an even direction meets an attribute of atrWlk[1] or above.
            if (app.atrWlk[KEY_DIR_6] == 1499 || chk > app.atrWlk[KEY_DIR_6] || ((vec & 1) == 0 && chk >= app.atrWlk[1])) {
                chkH = -2;
                break;
            }

            int hgt = app.map_dat_height[mapX][mapY] & KEY_DIR_1;
            // attr is the player's stored height for this corner, as written by gchr_hig_get.
            attr[i] = app.gchr_height[app.plyIdx][move_point_tbl[vec][i]];
            if (attr[i] != hgt) {
                hgt = attr[i] - hgt;
                if (hgt < 0) {
                    // The tile is higher than the player, and on an odd direction it is in the
                    // jumpable band. The loop scans one and then two cells ahead of the player's
                    // object position, with a table correction for the second corner.
                    if ((vec & 1) == 1 && chk >= app.atrWlk[1] && chk <= app.atrWlk[KEY_DIR_6]) {
                        while (true) {
                            chkH = 0;
                            int ofsx = app.gchr_object_x[app.plyIdx];
                            int ofsy = app.gchr_object_y[app.plyIdx];
                            if (i > 0) {
                                ofsx += jmp_chk_hosei_tbl[vec][0];
                                ofsy += jmp_chk_hosei_tbl[vec][1];
                            }
                            a1 = muki_pos_get(app, 0, (short)ofsx, vec, 60 * r);
                            a2 = muki_pos_get(app, 1, (short)ofsy, vec, 60 * r);
                            mapX = a1 / 60;
                            mapY = a2 / 60;
                            if (a1 < 0 || a2 < 0 || map_over_chk(app, app.plyIdx, mapX, mapY)) {
                                chkH = -2;
                                break;
                            }
                            chk = map_data_get(app, mapX, mapY);
                            if (chk >= app.atrWlk[1]) {
                                // Band cells extend the jump, up to 2 cells; a third band cell, or
                                // anything above the band, blocks with -2.
                                if (chk <= app.atrWlk[KEY_DIR_6]) {
                                    r++;
                                    if (r <= 2) continue;
                                }
                                chkH = -2;
                                break;
                            } else {
                                // The first cell below the band is a landing when the player
                                // stands higher than it; a3 counts these landings in its units
                                // digit.
                                if (attr[i] - (app.map_dat_height[mapX][mapY] & KEY_DIR_1) > 0) {
                                    a3++;
                                    break;
                                }
                                chkH = -1;
                                break;
                            }
                        }
                        // a1/a2 point r-1 cells ahead for the character scan below. When a3 % 10
                        // is 2, both corners found a landing, so the jump is r cells.
                        if (chkH < 0) break;
                        a1 = muki_pos_get(app, 0, (short)p, vec, 60 * (r - 1));
                        a2 = muki_pos_get(app, 1, (short)q, vec, 60 * (r - 1));
                        if (a3 % 10 == 2) {
                            jmpR = r;
                            chkH = 1;
                        }
                    } else {
                        chkH = -1;
                        break;
                    }
                } else {
                    // The player is higher than the tile. The tens digit of a3 counts such
                    // corners: 0 becomes 10, then 20. Result 2 is set when the second corner also
                    // drops.
                    if (a3 / 10 == 1) {
                        chkH = 2;
                    }
                    a3 += 10;
                }
            }
            r = 0;
            // The character scan walks cel_move_cnt sub-steps of 60/cel_move_cnt from (a1, a2),
            // covering one cell. Any chr_hit_chk hit gives -3.
            while (r < 60 / (60 / cel_move_cnt)) {
                p = muki_pos_get(app, 0, (short)a1, vec, 60 / cel_move_cnt * r);
                q = muki_pos_get(app, 1, (short)a2, vec, 60 / cel_move_cnt * r);
                if (chr_hit_chk(app, app.plyIdx, (short)p, (short)q, 0) >= 0) {
                    chkH = -3;
                    break;
                }
                r++;
            }
            if (chkH == -3) break;
        }
        // A drop needs both corners to start at the same stored height.
        if (chkH == 2 && attr[0] != attr[1]) {
            chkH = -1;
        }
        // The target is jmpR cells ahead of the object position, stored in the slot pair
        // (plyIdx+1)*2. For plyIdx 0 that is indices 2 and 3; a drop stores one cell ahead.
        if (chkH > 0 && mode == 0) {
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2] = muki_pos_get(app, 0, app.gchr_object_x[app.plyIdx], vec, 60 * jmpR);
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(app, 1, app.gchr_object_y[app.plyIdx], vec, 60 * jmpR);
        }
        return chkH;
    }

    /// <summary>
    /// On success, the landing point is copied into ply_act_mov_pos. Characters 0 and 1 use slots
    /// (num+1)*2, that is 2-3 or 4-5; every other character uses slots 0 and 1.
    /// </summary>
    int chr_throw_chk(GameLib app, int num, int masu, int ofsy) {
        int ret = chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
        if (ret == 1) {
            if (num < 2) {
                app.ply_act_mov_pos[(num + 1) * 2] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
            } else {
                app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
            }
        }
        return ret;
    }

    /// <summary>
    /// Finds where character num lands when thrown up to masu cells along the thrower oya's facing.
    /// The thrower's object position is snapped to a multiple of hekiR. The method then walks
    /// forward in sub-steps, probing num's two leading corners for walls, characters and height
    /// changes. throwX2/throwY2 hold the last good landing. It returns 1 with throw_chk_pos set, or
    /// a negative code.
    /// </summary>
    int chr_throw_chk_sub(GameLib app, int num, int masu, int ofsy, int oya) {
        int throwX, throwY, throwX2, throwY2, a, chkW, chkL, ret;
        int[] chk_hig = new int[2], chk_height = new int[2], chrHg = new int[2], chk_stat = new int[2];
        
        throwX = throwY = 0;
        ret = 0;
        chkW = chkL = 0;
        
        int chkQ = 0, chkZ = 0, chkP = 0, chkN = 0;
        a = app.gchr_muki[oya];
        int chkM = app.gchr_atr_size_x[num] - 1;
        int chkO = app.gchr_atr_size_y[num] - 1;
        int rng;

        int oldX = app.gchr_object_x[oya];
        int oldY = app.gchr_object_y[oya];
        int hekiR = KEY_DIR_16;
        if (num == app.ply_sub_num) {
            hekiR = KEY_DIR_16;
        }
        int fx;
        // fx is the distance below the lower multiple, and chkW the distance to the next one. The
        // position rounds to the nearer multiple. A value 10 past a multiple and 20 short of the
        // next rounds down, and ties round up.
        fx = oldX - oldX / hekiR * hekiR;
        if (fx < 0) fx *= -1;
        chkW = (oldX / hekiR + 1) * hekiR - oldX;
        if (chkW < 0) chkW *= -1;
        if (fx < chkW) {
            if (fx < hekiR) {
                oldX = oldX / hekiR * hekiR;
            }
        } else {
            if (chkW < hekiR) {
                oldX = (oldX + hekiR - 1) / hekiR * hekiR;
            }
        }
        throwX2 = oldX;

        // The y offset is added before the y position is snapped.
        oldY += ofsy;
        int fy;
        fy = oldY - oldY / hekiR * hekiR;
        if (fy < 0) fy *= -1;
        int fh = (oldY / hekiR + 1) * hekiR - oldY;
        if (fh < 0) fh *= -1;
        if (fy < fh) {
            if (fy < hekiR) {
                oldY = oldY / hekiR * hekiR;
            }
        } else {
            if (fh < hekiR) {
                oldY = (oldY + hekiR - 1) / hekiR * hekiR;
            }
        }
        throwY2 = oldY;

        // A throw of zero cells by character 0 or 1, or by the bomb character, lands at the
        // thrower's own position.
        if (masu == 0 && (num < 2 || (app.bomb_chr_idx != -1 && num == app.bomb_chr_idx))) {
            app.throw_chk_pos[0] = app.gchr_x[oya];
            app.throw_chk_pos[1] = app.gchr_y[oya];
            return 1;
        }

        // The walk runs masu*6+2 steps of 60/cel_move_cnt, capped at masu cells. For masu 2 that
        // is 14 steps, with the distance never above 120.
        rng = masu * 6 + 2;
        int chkV = 0;
        while (chkV < rng) {
            int ofsy2 = 60 / cel_move_cnt * (chkV + chkP);
            if (ofsy2 >= masu * 60) ofsy2 = masu * 60;

            throwX = muki_pos_get(app, 0, (short)oldX, (sbyte)a, ofsy2);
            throwY = muki_pos_get(app, 1, (short)oldY, (sbyte)a, ofsy2);
            chk_stat[0] = chk_stat[1] = 0;
            chkZ = 0;
            chkQ = 0;

            while (chkQ < 2) {
                int qx = throwX;
                int qy = throwY;
                // qw/qh are the same corner on the last good position. Together with (qx, qy) they
                // form the segment given to the partial-tile checks.
                int qw = throwX2;
                int qh = throwY2;
                int q2 = move_point_tbl[a][chkQ];
                switch (q2) {
                    case 1:
                        qx += chkM;
                        qw += chkM;
                        break;
                    case 2:
                        qy += chkO;
                        qh += chkO;
                        break;
                    case 3:
                        qx += chkM;
                        qy += chkO;
                        qw += chkM;
                        qh += chkO;
                        break;
                }
                int mapX = qx / 60;
                int mapY = qy / 60;
                // Leaving the map before any climb shift fails with -1. The break leaves chkQ
                // below 2, so chk_stat is returned just below. After a shift, the range is only
                // trimmed.
                if (qx < 0 || qy < 0 || map_over_chk(app, num, mapX, mapY)) {
                    if (chkP == 0) {
                        chk_stat[chkQ] = ret = -1;
                        break;
                    } else {
                        rng = chkV;
                        chkZ = -1;
                    }
                } else {
                    chk_height[chkQ] = app.map_data[mapX][mapY] & 0xFFF;
                    // Attributes above atrWlk[KEY_DIR_6] block (-2), unless the matching
                    // partial-tile check reports a miss.
                    if (chk_height[chkQ] > app.atrWlk[KEY_DIR_6]) {
                        chk_stat[chkQ] = -2;
                        if (chk_height[chkQ] > app.atrWlk[KEY_DIR_8])  {
                            if (chk_height[chkQ] <= app.atrWlk[11]) {
                                if (hedge_hit_chk(app, chk_height[chkQ], move_point_tbl[a][chkQ], qw, qh, qx, qy, mapX, mapY) < 0) {
                                    chk_stat[chkQ] = 0;
                                }
                            } else if (chk_height[chkQ] <= app.atrWlk[KEY_DIR_1]) {
                                if (L_hit_chk(app, chk_height[chkQ], move_point_tbl[a][chkQ], qw, qh, qx, qy, mapX, mapY) < 0) {
                                    chk_stat[chkQ] = 0;
                                }
                            } else if (chk_height[chkQ] <= app.atrWlk[KEY_DIR_5]) {
                                if (blk_hit_chk(app, chk_height[chkQ], move_point_tbl[a][chkQ], throwX, throwY, chkM, chkO, mapX, mapY) < 0) {
                                    chk_stat[chkQ] = 0;
                                }
                            }
                        }
                        if (chk_stat[chkQ] < 0) {
                            rng = chkV;
                            chkZ = -1;
                        }
                    }

                    // From the second step on, a character in the path stops the throw. For num 2
                    // and up, the thrower, ply_sub_num and type 1 characters are ignored.
                    if (num >= 2) {
                        if (chkV > 0) {
                            int chk2 = chr_hit_chk_throw(app, num, (short)qx, (short)qy, 1);
                            if (chk2 >= 0 && chk2 != oya && chk2 != app.ply_sub_num && app.gchr_char_type[chk2] != 1) {
                                rng = chkV;
                                chkZ = -2;
                            }
                        }
                    } else {
                        if (chkV > 0) {
                            if (chr_hit_chk_throw(app, num, (short)qx, (short)qy, 1) >= 0) {
                                rng = chkV;
                                chkZ = -2;
                            }
                        }
                    }

                    chk_hig[chkQ] = app.map_dat_height[mapX][mapY] & KEY_DIR_1;
                    // Heights are compared with the thrower's stored height for the same corner.
                    // Once a one-level rise is recorded (chkN 888), height changes are no longer
                    // examined.
                    if (chk_hig[chkQ] != app.gchr_height[oya][move_point_tbl[a][chkQ]]) {
                        if (chkN != 888) {
                            if (chk_stat[chkQ] >= 0 && chkZ >= 0) {
                                chkN = chk_hig[chkQ] - app.gchr_height[oya][move_point_tbl[a][chkQ]];
                                if (chkN > 0) {
                                    // A rise onto a jumpable band tile, on an odd direction with
                                    // at least 6 steps left, marks the corner 99 (climb);
                                    // otherwise the walk stops. Other rises pass only at step 0 or
                                    // 1 with a rise of exactly 1. A rise of 1 also marks the
                                    // corner 888.
                                    if (chk_height[chkQ] >= app.atrWlk[1] && chk_height[chkQ] <= app.atrWlk[KEY_DIR_6]) {
                                        if (rng - chkV >= 6 && (a & 1) == 1) {
                                            chk_stat[chkQ] = 99;
                                        } else {
                                            rng = chkV;
                                            chkZ = -3;
                                        }
                                    } else {
                                        if (chkV > 1 || chkN != 1) {
                                            rng = chkV;
                                            chkZ = -4;
                                        }
                                    }
                                    if (chkN == 1) {
                                        chk_stat[chkQ] = 888;
                                    }
                                } else {
                                    // The last cell and height for each corner are kept in
                                    // app.oldMapX/oldMapY and chrHg; the app values persist
                                    // between calls until ply_status_init. A height change when
                                    // entering a new cell with fewer than 6 steps left stops the
                                    // walk. chkL restarts at each new cell.
                                    if (app.oldMapX[chkQ] != mapX || app.oldMapY[chkQ] != mapY) {
                                        if (chrHg[chkQ] != chk_hig[chkQ]) {
                                            if (rng - chkV < 6) {
                                                rng = chkV;
                                                chkZ = -5;
                                            }
                                        }
                                        app.oldMapX[chkQ] = mapX;
                                        app.oldMapY[chkQ] = mapY;
                                        chrHg[chkQ] = chk_hig[chkQ];
                                        chkL = 0;
                                    }
                                    chk_stat[chkQ] = 999;
                                }
                            }
                        }
                    }
                }
                chkQ++;
            }
            if (chkQ < 2) {
                throwX = throwX2;
                throwY = throwY2;
                return chk_stat[chkQ];
            }
            // chkW drops below atrWlk[KEY_DIR_9] when a clear step has either corner under that
            // attribute. It is compared below to decide whether an uneven step ends the walk.
            chkW = app.atrWlk[KEY_DIR_9];
            if (chkZ >= 0) {
                if (chk_height[0] < app.atrWlk[KEY_DIR_9] || chk_height[1] < app.atrWlk[KEY_DIR_9]) {
                    chkW = app.atrWlk[KEY_DIR_9] - 1;
                }
            }
            if (chkZ >= 0) {
                if (chk_stat[0] == 888 || chk_stat[1] == 888) {
                    chkN = 888;
                }
            }
            // chkL counts steps spent at a lower height since the last cell change.
            if (chk_stat[0] == 999 || chk_stat[1] == 999) {
                chkL++;
            }
            // The corners disagree in height, and either the end is near or both are below
            // atrWlk[KEY_DIR_9]. The walk then ends at the last good landing, returning -4 after a
            // one-level rise.
            if (chk_hig[0] != chk_hig[1] && (rng - chkV < 6 || chk_height[0] < app.atrWlk[KEY_DIR_9] && chk_height[1] < app.atrWlk[KEY_DIR_9])) {
                if (chkW == app.atrWlk[KEY_DIR_9] || chkN == 888) {
                    throwX = throwX2;
                    throwY = throwY2;
                    if (chkN == 888) ret = -4;
                    break;
                }
            } else if (chkZ < 0) {
                throwX = throwX2;
                throwY = throwY2;
                if (chkN == 888) {
                    chkN = 0;
                    ret = -4;
                    break;
                }
            } else if (chk_hig[0] == chk_hig[1] && chk_stat[0] != 99 && chk_stat[1] != 99) {
                if (chkL == 0 || chkL >= 6) {
                    throwX2 = throwX;
                    throwY2 = throwY;
                }
            }

            // On a climb in directions 1 or 3, chkP shifts the offset one extra step. rng and chkV
            // are decremented so the loop repeats at the same chkV, with one step less range.
            if (chk_stat[0] == 99 || chk_stat[1] == 99) {
                if (a == 1 || a == 3) {
                    chkP++;
                    rng--;
                    chkV--;
                }
            } else {
                // After a one-level rise, the walk is limited to 7 steps.
                if (chkN == 888) {
                    rng = 7;
                }
            }
            chkV++;
        }
        if (ret < 0) {
            return ret;
        }
        // A range trimmed below one cell's worth of steps, or a landing on the thrower's own
        // object position, gives -5.
        if (rng * (60 / cel_move_cnt) < 60) {
            return -5;
        }
        if (throwX == app.gchr_object_x[oya] && throwY == app.gchr_object_y[oya]) {
            return -5;
        }
        app.throw_chk_pos[0] = (short)throwX;
        app.throw_chk_pos[1] = (short)throwY;
        return 1;
    }
    
    /// <summary>
    /// Clears the per-corner cell records that chr_throw_chk_sub compares against, and the six
    /// ply_act_mov_sub entries.
    /// </summary>
    void ply_status_init(GameLib app) {
        int j;
        for (j = 0; j < 2; j++) {
            app.oldMapX[j] = app.oldMapY[j] = 0;
        }
        for (j = 0; j < 6; j++) {
            app.ply_act_mov_sub[j] = 0;
        }
    }
    bool psh_chk(GameLib app, int num) {
        return true;
    }

    /// <summary>
    /// Calls chr_hit_chk_sub with the extra argument 0 and no excluded character (-1). The jump
    /// check uses it to scan for characters in the path.
    /// </summary>
    public int chr_hit_chk(GameLib app, int num, short x, short y, int mod) {
        return chr_hit_chk_sub(app, num, x, y, mod, 0, -1);
    }
}
