/*
 * Loads one map's data records into the shared GameLib state (tile parts, height nibbles,
 * scroll-stop rectangles and warp records), builds the attribute remap tables for the map's tile
 * parts, and then positions and draws the scroll window over a 60-pixel cell grid.
 * gctrl_map_idx_get turns a map and place number into the flat record index that each reader
 * passes to map_data_read. gctrl_map_ptn_tbl_get converts raw part numbers through chgWlk, which
 * gctrl_map_png_set fills, so the png set must run first. gctrl_scroll_map and the base-position
 * helpers compute the target scr_now_x/y, clamped to scr_min/max, which gctrl_map_stop_set takes
 * from the stop rectangles. gctrl_scr_map_write then eases scr_x/y toward that target and passes
 * it to gctrl_map_write, which walks the visible cells and draws each part.
 */
using UnityEngine;

public partial class gameSystem : MonoBehaviour
{
    /// <summary>
    /// chr_ptn holds four bytes per pattern, and byte 2 is the width. It is masked to an unsigned
    /// value and doubled, so pattern 3 reads chr_ptn[14], and a stored 0x20 gives a width of 64.
    /// </summary>
    int get_chr_ptn_width(gameSystem.GameLib app, int pat)
    {
        int a = pat * 4;
        int w = ((chr_ptn[a + 2] & 0xff) * 2);
        return w;
    }

    /// <summary>
    /// Same layout as the width getter, but byte 3 of the four-byte pattern entry holds the height,
    /// which is also read unsigned and doubled.
    /// </summary>
    int get_chr_ptn_height(gameSystem.GameLib app, int pat)
    {
        int a = pat * 4;
        int h = ((chr_ptn[a + 3] & 0xff) * 2);
        return h;
    }

    //-----------------------------------------------
    //  マップデータの通し番号取得
    //-----------------------------------------------
    int gctrl_map_idx_get(gameSystem.GameLib app, int map_no, int pla_no)
    {
        int i;
        int idx = 0;
        // Adds up the place counts of every map before map_no and then adds the place number. With
        // map_pla_cnt_tbl starting {3, 2, ...}, map 2 place 1 gives 3 + 2 + 1 = 6. The loop also
        // stops at KEY_DIR_ANA_ALL3, so a map number past the table sums only that many entries.
        for (i = 0; i < map_no && i < KEY_DIR_ANA_ALL3; i++)
        {
            idx += map_pla_cnt_tbl[i];
        }
        idx += pla_no;
        return (idx);
    }

    //----------------------
    //このシナリオ環境専用の
    //エンジン処理
    //----------------------	
    //
    void gctrl_map_stop_get(gameSystem.GameLib app, int map_no, int pla_no)
    {
        int a, b;
        // Record kind 3 is the scroll-stop list. Byte 0 is the rectangle count, followed by four
        // 2-byte values per rectangle read with bdat_get. When the read returns no data, the count
        // stays 0.
        int siz = map_data_read(app, 3, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
        app.map_stop_no = (sbyte)pla_no;
        app.scr_stop_cnt = 0;
        if (siz > 0)
        {
            app.scr_stop_cnt = app.any_buff[0];
            if (app.scr_stop_cnt <= KEY_DIR_ANA_ALL)
            {
                int idx = 1;
                int max = KEY_DIR_ANA_ALL;
                for (a = 0; a < app.scr_stop_cnt; a++)
                {
                    for (b = 0; b < 4; b++)
                    {
                        // Each stored value is in cells and is multiplied by 60 to get pixels. The
                        // four values are used later as min x, min y, max x and max y, with both
                        // max values exclusive.
                        app.scr_stop[a][b] = (short)bdat_get(app, app.any_buff, idx, 2);
                        app.scr_stop[a][b] = (short)(app.scr_stop[a][b] * 60);
                        idx += 2;
                    }
                }
            }
        }
        // -1 means no rectangle is selected until one of the stop_set methods runs for a position.
        app.scr_stop_idx = -1;
    }

    /// <summary>
    /// Picks the first rectangle that contains (x, y) but leaves the scroll bounds unchanged. When
    /// no rectangle matches, the index falls back to 0.
    /// </summary>
    void gctrl_map_stop_set_sub(gameSystem.GameLib app, short x, short y)
    {
        app.scr_stop_idx = 0;
        for (int i = 0; i < app.scr_stop_cnt; i++)
        {
            if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3])
            {
                app.scr_stop_idx = i;
                return;
            }
        }
    }

    /// <summary>
    /// Does the same search as the _sub variant and also copies the matching rectangle into
    /// scr_min/max, which limits scrolling to that area.
    /// </summary>
    void gctrl_map_stop_set(gameSystem.GameLib app, short x, short y)
    {
        app.scr_stop_idx = 0;
        int a = 0;
        for (; a < app.scr_stop_cnt; a++)
        {
            if (x >= app.scr_stop[a][0] && x < app.scr_stop[a][2] && y >= app.scr_stop[a][1] && y < app.scr_stop[a][3])
            {
                app.scr_stop_idx = a;
                app.scr_min_x = app.scr_stop[a][0];
                app.scr_min_y = app.scr_stop[a][1];
                app.scr_max_x = app.scr_stop[a][2];
                app.scr_max_y = app.scr_stop[a][3];
                break;
            }
        }
        // When no rectangle contains the point, the whole map becomes the scroll range in pixels.
        // A 20 x 15 cell map gives bounds of 0..1200 and 0..900.
        if (a >= app.scr_stop_cnt)
        {
            app.scr_min_x = app.scr_min_y = 0;
            app.scr_max_x = app.map_size_x * 60;
            app.scr_max_y = app.map_size_y * 60;
        }
    }

    void gctrl_map_worp_get(gameSystem.GameLib app, int map_no, int pla_no)
    {
        int i, j;
        // Record kind 4 holds the warps. Byte 0 is the count, which must be 102 or less to be
        // used, followed by 11 bytes per warp.
        int siz = map_data_read(app, 4, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
        app.map_worp_make_flg = 0;
        app.map_worp_cnt = 0;
        if (siz > 0)
        {
            app.map_worp_cnt = app.any_buff[0];
            if (app.map_worp_cnt <= 102)
            {
                int idx = 1;
                for (i = 0; i < app.map_worp_cnt; i++)
                {
                    // worp_data_get_tbl maps byte position j of a record to a field of
                    // map_worp[i], and a negative entry drops that byte. idx still advances for
                    // every byte, so records stay 11 bytes apart.
                    for (j = 0; j < 11; j++)
                    {
                        int idx2 = worp_data_get_tbl[j];
                        if (idx2 >= 0)
                        {
                            app.map_worp[i][idx2] = app.any_buff[idx];
                            idx2++;
                        }
                        idx++;
                    }
                }
            }
        }
    }

    void gctrl_map_height_get(gameSystem.GameLib app, int map_no, int pla_no)
    {
        int i, j, siz, siz2;
        siz = siz2 = 0;
        int put;
        int x, y, t = 0;
        x = y = 0;
        //----------サイズ修正部
        while (siz == 0 && siz2 < KEY_DIR_ANA_ALL)
        {
            // Retries the read up to KEY_DIR_ANA_ALL times while it returns zero size. Bytes 0 and
            // 1 are the width and height in cells. If every read fails, x and y stay 0 and no
            // heights are written.
            siz = map_data_read(app, 7, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
            if (siz > 0)
            {
                x = (short)(app.any_buff[0] & 0xff);
                y = (short)(app.any_buff[1] & 0xff);
            }
            else
                siz2++;
        }
        t = 0;
        int b = 2;
        int k = 0;
        // Two cells are packed into each byte, high nibble first. k counts across the whole grid
        // rather than per row, so with an odd width a new row continues in the low nibble of the
        // previous row's last byte. The byte 0x3A yields cells 3 and 10.
        for (j = 0; j < y; j++)
        {
            for (i = 0; i < x; i++)
            {
                if ((k & 1) == 0)
                {
                    t = app.any_buff[b++] & 0xff;
                    put = t >> 4;
                }
                else
                {
                    put = t & 0xf;
                }
                k++;
                // A stored 0 is treated as height 14.
                if (put == 0)
                {
                    put = 14;
                }
                app.map_dat_height[i][j] = (sbyte)put;
            }
        }
    }

    void gctrl_map_ptn_tbl_get(gameSystem.GameLib app, int map_no, int pla_no)
    {
        int i, j, siz, siz2;
        siz = siz2 = 0;
        //----------サイズ修正部
        while (siz == 0 && siz2 < KEY_DIR_ANA_ALL)
        {
            // Record kind 0 holds the base layer. Bytes 0 and 2 give the width and height, and
            // only their low bytes are used. It is read with the same retry loop as the height
            // record.
            siz = map_data_read(app, 0, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
            if (siz > 0)
            {
                app.map_size_x = (short)(app.any_buff[0] & 0xff);
                app.map_size_y = (short)(app.any_buff[2] & 0xff);
            }
            else
                siz2++;
        }
        //----------パーツ修正部
        int b = 4;
        for (j = 0; j < app.map_size_y; j++)
        {
            for (i = 0; i < app.map_size_x; i++)
            {
                // Each cell is a little-endian 16-bit part number starting at byte 4. The bytes
                // 0x05 0x01 give 261, and map_data then takes chgWlk[261].
                app.map_data_put[i][j] = ((app.any_buff[b + 1] & 0xff) << 8) | (app.any_buff[b] & 0xff);
                // 65535 marks an empty cell and maps through the last table slot, 1499. Numbers of
                // 1500 or more are only logged, and that cell of map_data keeps its previous
                // value.
                if (app.map_data_put[i][j] == 65535)
                {
                    app.map_data[i][j] = app.chgWlk[1499];
                }
                else if (app.map_data_put[i][j] >= 1500)
                {
                    Debug.LogError("Basic MAP Parts err =" + i + " " + j + " " + app.map_data_put[i][j]);   //パーツ数の修正要
                }
                else
                {
                    app.map_data[i][j] = app.chgWlk[app.map_data_put[i][j]];
                }
                b += 2;
            }
        }
    }
    //-----------------------------------------------
    //  マップファイルテーブルの索引作成
    //-----------------------------------------------
    int map_file_tbl_idx_get(gameSystem.GameLib app, int map_no, int pla_no)
    {
        int i;
        int put = map_no;
        // Packs the map and place into one key, with the place in the low two bits, so places 0..3
        // do not collide. Map 5 place 2 gives 22.
        int flg = (map_no << 2) | pla_no;
        // map_file_chg_tbl is scanned up to the row whose first column is -1. The first matching
        // key supplies the file row, and with no match the map number itself is used.
        for (i = 0; map_file_chg_tbl[i][0] != -1; i++)
        {
            if (flg == map_file_chg_tbl[i][0])
            {
                put = map_file_chg_tbl[i][1];
                break;
            }
        }
        return (put);
    }

    //----------------------------------------------
    //マップ初期化
    //----------------------------------------------
    void gctrl_map_png_set(gameSystem.GameLib app, int map_no, int pla_no)
    {
        // Resets route control and, as the comment above says, holds off quick saves for three
        // frames after the load.
        GSYS.route_ctrl_init(1);
        //マップ読み込み後、３フレームが経過するまでは介入時はＱセーブを行わずに常に０とする作戦
        game_q_save_wait = 3;
        app.scr_loop_flg = 0;

        // A map number of zero or less turns on loop scrolling, which gctrl_scroll_map uses to
        // wrap the player across the map edges.
        if (map_no <= 0)
        {
            app.scr_loop_flg = 1;
        }

        int a, s;
        int i, j, k, min, max;

        // sys_flag_3gs is forced to 0 while loading and restored from rewrite_sv at the end, so
        // every early part of this method runs with it cleared.
        int rewrite_sv = shared_data.sys_flag_3gs;
        shared_data.sys_flag_3gs = 0;
        shared_data.sys_spc_col_flg = 2;
        //----------------------------
        // map画面ずれ　コントローラ
        // をキャンセル
        //----------------------------
        mini_map_wait = kumo_stop = 0;

        // s selects the row of map_atr_file_table. Column 0 is the attribute file, columns 1 and 2
        // are part images, and an optional column 3 is an extra image.
        s = map_file_tbl_idx_get(app, map_no, pla_no);
        int id = 0;
        //---------------------------
        //  削除が必要
        //---------------------------
        app.map_png_num = (sbyte)s;
        Iimage_free(KEY_DIR_ANA_ALL);

        //------------------
        //  属性テーブル
        //------------------

        int[]      kjo = {
                KEY_DIR_9       , 0 , 2 , KEY_DIR_7   , 3  , 4  , 5  , 6 , 7 , 1 ,
                KEY_DIR_6       , KEY_DIR_8 , 8 , 9   , 10 , 11 ,KEY_DIR_SC_UP ,KEY_DIR_SC_DN , 14 , KEY_DIR_1   , KEY_DIR_2   ,
                KEY_DIR_3       , KEY_DIR_4 , KEY_DIR_5   , -1
        };

        // The kjo list just above gives the attribute codes to process, in order, up to its -1
        // terminator. Because one running counter, max, numbers the parts across all codes, this
        // order decides the new index range each code receives.
        min = 0;
        // If the attribute file cannot be cached, a stays -1 and every chgWlk slot stays -1.
        a = file_cash_set(map_atr_file_table[s][0]);
        sbyte[] ptr = null;
        if (a != -1)
        {
            min = file_cash_size_get(a);
            ptr = file_cash_buff_get(a);
        }
        app.chgWlkCnt = 0;
        // Clears all 1500 slots. Part n takes as its attribute code the byte at offset 123 + n of
        // the file, read unsigned. A 223-byte file fills chgWlk[0..99].
        for (i = 0; i < 1500; i++)
        {
            app.atrWlk[i] = 0;
            app.atrWlkCnt[i] = 0;
            app.chgWlk[i] = -1;
            if (a != -1)
            {
                if (i < min - 123)
                {
                    app.chgWlk[app.chgWlkCnt] = (short)(ptr[i + 123] & 0xff);
                    app.chgWlkCnt++;
                }
            }
        }
        max = 0;

        // Every part whose code is k, or the variant k + KEY_DIR_20, is renumbered to the next
        // value of max. Setting 0x8000 makes the stored short negative, so a renumbered part can
        // never match a later code. A variant part also carries 0x4000. If parts 0, 2 and 3 carry
        // code k, they become max, max+1 and max+2.
        for (i = 0; kjo[i] != -1; i++)
        {
            k = kjo[i];
            int reck = k + KEY_DIR_20;
            j = 0;
            int stk = -1;
            app.atrWlk[k] = 0;
            app.atrWlkCnt[k] = 0;
            for (int n = 0; n < 1500; n++)
            {
                if ((app.chgWlk[n] == k || app.chgWlk[n] == reck))
                {
                    // While the KEY_DIR_6 group is numbered, atrWlk[1] takes the first index of
                    // that group, but only when the earlier pass for code 1 left it at 0 and at
                    // least one part has already been numbered.
                    if (k == KEY_DIR_6 && app.atrWlk[1] == 0 && max > 0)
                    {
                        app.atrWlk[1] = (short)max;
                    }
                    if (stk == -1) stk = max;
                    if (app.chgWlk[n] == reck)
                    {
                        app.chgWlk[n] = (short)(max | 0x8000 | 0x4000);
                    }
                    else
                    {
                        app.chgWlk[n] = (short)(max | 0x8000);
                    }
                    max++;
                    j++;
                }
            }
            // For a group that found parts, atrWlk[k] is set to the group's last new index, except
            // code 23, which stores one past the end and saves its first index in atrWlkStiStart.
            // atrWlkCnt[k] holds the group size.
            if (j > 0)
            {
                switch (k)
                {
                    case 23:
                        app.atrWlkStiStart = (short)stk;
                        app.atrWlk[k] = (short)max;
                        break;

                    case 22:
                        app.atrWlk[k] = (short)(max - 1);
                        break;
                    case 20:
                    case 21:
                    case 1:
                        app.atrWlk[k] = (short)(max - 1);
                        break;
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                        app.atrWlk[k] = (short)(max - 1);
                        break;
                    default:
                        app.atrWlk[k] = (short)(max - 1);
                        break;
                }
                app.atrWlkCnt[k] = (short)j;
            }
            else if (k == 22)
            {
                // An empty group has j of 0 and so stk of -1, so code 22 takes the current running
                // count, which is one past every index assigned so far.
                if (stk != -1)
                    app.atrWlk[k] = (short)stk;
                else
                    app.atrWlk[k] = (short)max;
            }
        }
        // Fallback chain for codes that got no parts. 21 uses atrWlk[3]-1, then atrWlk[7], then
        // 1499. 20 uses 7, then 21. 1 uses 20, unless that is 1499, in which case it uses 0. 2
        // uses 1.
        if (app.atrWlk[21] == 0)
        {
            app.atrWlk[21] = (short)(app.atrWlk[3] - 1);
            if (app.atrWlk[21] <= 0)
            {
                app.atrWlk[21] = app.atrWlk[7];
                if (app.atrWlk[21] == 0)
                {
                    app.atrWlk[21] = 1499;
                }
            }
        }
        if (app.atrWlk[20] == 0)
        {
            app.atrWlk[20] = app.atrWlk[7];
            if (app.atrWlk[20] == 0)
            {
                app.atrWlk[20] = app.atrWlk[21];
            }
        }
        if (app.atrWlk[1] == 0)
        {
            app.atrWlk[1] = app.atrWlk[20];
            if (app.atrWlk[1] == 1499)
            {
                app.atrWlk[1] = app.atrWlk[0];
            }
        }
        if (app.atrWlk[2] == 0)
        {
            app.atrWlk[2] = app.atrWlk[1];
        }

        // Clears the 0x8000 marker so every renumbered slot holds its new index, with 0x4000 still
        // set on variant parts. Slots left at -1 are skipped.
        for (i = 0; i < 1500; i++)
        {
            if ((app.chgWlk[i] != -1) && ((app.chgWlk[i]) & 0x8000) != 0)
            {
                app.chgWlk[i] &= (0x7FFF);
            }
        }

        //-----------------------------------
        //zのみ設定される場の救済
        //-----------------------------------
        if (app.atrWlk[KEY_DIR_SC_UP] > app.atrWlk[15])
        {
            // When the first entry of this range is larger than the entry for 15, the largest
            // value in the range (minw, despite its name) is copied into every empty entry of the
            // range.
            short minw = -1;
            for (i = KEY_DIR_SC_UP; i <= 15; i++)
            {
                if (minw < app.atrWlk[i])
                {
                    minw = app.atrWlk[i];
                }
            }
            for (i = KEY_DIR_SC_UP; i <= 15; i++)
            {
                if (app.atrWlk[i] == 0)
                {
                    app.atrWlk[i] = minw;
                }
            }
        }

        // Entries from 8 to KEY_DIR_5 that are still 0 take the last nonzero value before them.
        // With atrWlk[8] = 5, [9] = 0 and [10] = 9, entry 9 becomes 5. Only when entry 8 itself is
        // empty does it take atrWlk[KEY_DIR_8] + 1.
        short bkt = (short)(app.atrWlk[KEY_DIR_8] + 1);
        for (i = 8; i <= KEY_DIR_5; i++)
        {
            if (app.atrWlk[i] == 0)
            {
                app.atrWlk[i] = bkt;
            }
            else
            {
                bkt = app.atrWlk[i];
            }
        }

        //----------------------------------
        //桁落ち対策
        //alk 数と、壁数を同時計算し
        //値が違っていると桁落ち
        //----------------------------------
        app.atrCnt_hedge_hit = app.atrWlkCnt[8] + app.atrWlkCnt[9] + app.atrWlkCnt[10] + app.atrWlkCnt[11];
        // Total part counts for codes 8-11, 12-15 and 16-19.
        app.atrCnt_L_hit = app.atrWlkCnt[12] + app.atrWlkCnt[13] + app.atrWlkCnt[14] + app.atrWlkCnt[15];
        app.atrCnt_blk_hit = app.atrWlkCnt[16] + app.atrWlkCnt[17] + app.atrWlkCnt[18] + app.atrWlkCnt[19];

        //-----------------------------------------------------------------
        //ＭＡＰパーツ画像ファイルをセット

        Iimage_free(KEY_DIR_ANA_ALL2);
        // id is always 0 here, so columns 2 and 1 go to the KEY_DIR_ANA_ALL2 and KEY_DIR_ANA_ALL
        // image slots.
        image_set_png(app, map_atr_file_table[s][2 + id], KEY_DIR_ANA_ALL2);
        image_set_png(app, map_atr_file_table[s][1 + id], KEY_DIR_ANA_ALL);

        // Slot 57 is deleted first, so a row with only three columns leaves it empty instead of
        // keeping the previous map's image.
        image_delete(app, 57);

        if (map_atr_file_table[s].Length > 3)
        {
            image_set_png(app, map_atr_file_table[s][3 + id], 57);
        }
        //-----------------------------------------------
        //  通常ＭＡＰ高さ > 値にした時、柱が表示されない
        //-----------------------------------------------
        app.map_haba = 17;

        // Restores the flag saved on entry and clears the special color flag set at the start.
        shared_data.sys_flag_3gs = rewrite_sv;
        shared_data.sys_spc_col_flg = 0;
    }
    //------------------------------------
    //drw_ctrl.pnz
    //		FileName=m_environment.pnz
    //		Proc_Name=gctrl_scroll_map
    //------------------------------------
    void gctrl_scroll_map(gameSystem.GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode)
    {
        int i, j, k, ofx, ofy, stx, sty;

        // Mode 0 with this scroll flag set follows view_x/y directly. The camera is clamped only
        // on the side it is moving toward, and not at all when the overscan flag 63 is set.
        if (mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0)
        {
            stx = app.scr_now_x;
            i = (int)(app.view_x - app.scr_now_x);
            if (i > 0)
            {
                app.scr_now_x = (int)app.view_x;
                if (app.scr_flg[63] == 0)  //n364	//マップオーバースキャンフラグ
                {
                    if (app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
                    {
                        app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
                    }
                }
            }
            else if (i < 0)
            {
                app.scr_now_x = (int)app.view_x;
                if (app.scr_flg[63] == 0) //n365
                {
                    if (app.scr_now_x < app.scr_min_x)
                    {
                        app.scr_now_x = app.scr_min_x;
                    }
                }
            }
            //n366
            i = (int)(app.view_y - app.scr_now_y);
            //n367
            if (i > 0)
            {
                //n368
                app.scr_now_y = (int)app.view_y;
                //n369
                if (app.scr_flg[63] == 0)
                {
                    //n370
                    if (app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
                    {
                        //n371
                        app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
                    }
                }
            }
            else if (i < 0)
            {
                //n373
                app.scr_now_y = (int)app.view_y;
                //n374
                if (app.scr_flg[63] == 0)
                {
                    //n375
                    if (app.scr_now_y < app.scr_min_y)
                    {
                        //n376
                        app.scr_now_y = app.scr_min_y;
                    }
                }
            }
            //n378
        }
        //n379
        else
        {
            //n380
            stx = app.scr_now_x;
            // In the other branch the camera is centred on (xpos, ypos), shifted by KEY_DIR_16 on
            // both axes.
            sty = app.scr_now_y;
            //n381
            app.scr_now_x = xpos - app.scr_put_dot_size_x / 2 + KEY_DIR_16;
            app.scr_now_y = ypos - app.scr_put_dot_size_y / 2 + KEY_DIR_16;
            int aff = 0;
            // ws is a 600-pixel margin. On a looping map, a player closer than ws to an edge is
            // moved to the mirrored spot inside the opposite margin. With bounds 0..3000, px = 450
            // is 150 short of 600 and becomes 2400 - 150 = 2250.
            int ws = 600;
            int px = app.gchr_x[app.plyIdx];
            int py = app.gchr_y[app.plyIdx];
            //n382
            if (app.scr_loop_flg != 0)
            {
                if (px < app.scr_min_x + ws)
                {
                    int key = (app.scr_min_x + ws) - px;
                    px = (app.scr_max_x - ws) - key;
                    // aff records which edges wrapped: bits 1 and 4 for left and right, and bits 2
                    // and 8 for top and bottom. On a looping map the camera is not clamped.
                    aff |= 1;
                }
                else if (px > app.scr_max_x - ws)
                {
                    int key = px - (app.scr_max_x - ws);
                    px = (app.scr_min_x + ws) + key;
                    aff |= 4;
                }
            }
            //n383
            else
            {
                //n384
                if (app.scr_flg[63] == 0)
                {
                    //n385
                    if (app.scr_now_x < app.scr_min_x)
                    {
                        //n386
                        app.scr_now_x = app.scr_min_x;
                    }
                    //n387
                    else if (app.scr_now_x + app.scr_put_dot_size_x >= app.scr_max_x)
                    {
                        //n388
                        app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
                    }
                }
            }
            //n390
            if (app.scr_loop_flg != 0)
            {
                if (py < app.scr_min_y + ws)
                {
                    int key = (app.scr_min_y + ws) - py;
                    py = (app.scr_max_y - ws) - key;
                    aff |= 2;
                }
                else if (py > app.scr_max_y - ws)
                {
                    int key = py - (app.scr_max_y - ws);
                    py = (app.scr_min_y + ws) + key;
                    aff |= 8;
                }
            }
            //n391
            else
            {
                //n392
                if (app.scr_flg[63] == 0)
                {
                    //n393
                    if (app.scr_now_y < app.scr_min_y)
                    {
                        //n394
                        app.scr_now_y = app.scr_min_y;
                    }
                    //n395
                    else if (app.scr_now_y + app.scr_put_dot_size_y >= app.scr_max_y)
                    {
                        //n396
                        app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
                    }
                }
            }
            //n398
            if (aff != 0)
            {
                // tpx and tpy are the distance the player was moved. The same shift is applied to
                // the top objects, to any pending move target when sys_save[KEY_DIR_14] is 1, and
                // to the player through gctrl_chara_worp. Route search is rerun when that save
                // value is 0.
                int tpx, tpy;
                tpx = tpy = 0;
                if ((aff & 0x5) != 0)
                {
                    tpx = px - app.gchr_x[app.plyIdx];
                }
                if ((aff & 0xA) != 0)
                {
                    tpy = py - app.gchr_y[app.plyIdx];
                }
                map_top_obj_ofs_add(app, tpx, tpy);

                if (app.sys_save[KEY_DIR_14] == 1)
                {
                    if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                    {
                        ply_next_pos_add(app, tpx, tpy);
                    }
                }
                gctrl_chara_worp(app, app.plyIdx, (short)px, (short)py, app.gchr_muki[app.plyIdx]);
                if (app.sys_save[KEY_DIR_14] == 0)
                {
                    route_search_loop(app, aff, ws);
                }
            }
        }
        //n401
        ofx = app.scr_max_x - app.scr_min_x - ssizex;
        ofy = app.scr_max_y - app.scr_min_y - ssizey;
        //n402
        if (ofx <= 0)
        {
            //n403 //Xがスクロールしない幅であったら
            ofx /= 2;
            app.scr_now_x = app.scr_min_x + ofx;
        }
        //n404
        if (ofy <= 0)
        {
            //n405 //Yがスクロールしない幅であったら
            ofy /= 2;
            app.scr_now_y = app.scr_min_y + ofy;
            //n406
        }

        // Wind objects are refreshed only when the horizontal camera position changed during this
        // call.
        if (app.map_top_obj_wind_flg != 0 && stx != app.scr_now_x)
        {
            map_top_obj_wind_set(app, app.map_top_obj_wind_flg - 1);
        }

        ofx = ofy = 0;
        app.add_scr_x_work = 0;
        app.add_scr_y_work = 0;
        // While next_sroll_init is positive, the extra scroll offsets are cleared, and any mode
        // other than 0 clears them as well.
        if (app.next_sroll_init > 0)
        {
            app.add_scr_x = app.add_scr_y = 0;
        }
        //n507
        mini_map_posi = -1;

        if (mode == 0)
        {
            ;
        }
        //n508
        else
        {
            //n509
            app.add_scr_x_work = 0;
            //n510
            app.add_scr_y_work = 0;
            //n511
            app.add_scr_x = 0;
            //n512
            app.add_scr_y = 0;
        }
        //n516
        app.map_rewrite_flg = 1;

    }
    //------------------------------------
    //drw_ctrl.pnz
    //		FileName=m_environment.pnz
    //		Proc_Name=gctrl_scroll_base_pos_get
    //------------------------------------
    void gctrl_scroll_base_pos_get(gameSystem.GameLib app, int xpos, int ypos)
    {
        // Moves the camera only when the target is more than half a cell from the screen centre,
        // and only by the excess. With a 60-pixel cell and the target 50 pixels right of centre,
        // scr_now_x moves by 20. Each direction clamps only its own side.
        int buff = xpos - (app.scr_now_x + app.scr_put_dot_size_x / 2);
        if (buff > app.map_cel_size / 2)
        {
            app.scr_now_x += buff - (app.map_cel_size / 2);
            //n335
            if (app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
                app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
        }
        //n337
        if (buff < -app.map_cel_size / 2)
        {
            //n338
            app.scr_now_x += buff - -(app.map_cel_size / 2);
            //n339
            if (app.scr_now_x < app.scr_min_x)
                app.scr_now_x = app.scr_min_x;
        }
        //n340
        buff = ypos - (app.scr_now_y + app.scr_put_dot_size_y / 2);
        //n341
        if (buff > app.map_cel_size / 2)
        {
            //n342
            app.scr_now_y += buff - (app.map_cel_size / 2);
            //n343
            if (app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
                app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
            //n344
        }
        //n345
        if (buff < -app.map_cel_size / 2)
        {
            //n346
            app.scr_now_y += buff - -(app.map_cel_size / 2);
            //n347
            if (app.scr_now_y < app.scr_min_y)
                app.scr_now_y = app.scr_min_y;
        }
    }

    //------------------------------------
    //drw_ctrl.pnz
    //		FileName=m_environment.pnz
    //		Proc_Name=gctrl_scroll_base_x_get
    //------------------------------------
    int gctrl_scroll_base_x_get(gameSystem.GameLib app, int xpos, int siz)
    {
        // Returns the left edge that centres an object of width siz in the view. The max bound is
        // checked first, so a map narrower than the view ends at scr_min_x. With a 960-pixel view,
        // siz 60 and xpos 1000, the result is 1000 - 450 = 550.
        int buff = xpos - (app.scr_put_dot_size_x - siz) / 2;
        //n329 //これを行えば一番上には何があっても
        if (buff > app.scr_max_x - app.scr_put_dot_size_x)
            buff = app.scr_max_x - app.scr_put_dot_size_x;
        //n331//一番下には行かない
        else if (buff < app.scr_min_x)
            buff = app.scr_min_x;
        return (buff);
    }
    //------------------------------------
    //drw_ctrl.pnz
    //		FileName=m_environment.pnz
    //		Proc_Name=gctrl_scroll_base_y_get
    //------------------------------------
    int gctrl_scroll_base_y_get(gameSystem.GameLib app, int ypos, int siz)
    {
        // Vertical version of gctrl_scroll_base_x_get, using the same clamping order.
        int buff = ypos - (app.scr_put_dot_size_y - siz) / 2;
        //n311 //これを行えば一番上には何時へっても
        if (buff > app.scr_max_y - app.scr_put_dot_size_y)
            buff = app.scr_max_y - app.scr_put_dot_size_y;
        //n313//一番下には行かない
        else if (buff < app.scr_min_y)
            buff = app.scr_min_y;
        return (buff);
    }
    //------------------------------------
    //drw_ctrl.pnz
    //		FileName=m_environment.pnz
    //		Proc_Name=gctrl_scr_map_write
    //------------------------------------
    void gctrl_scr_map_write(gameSystem.GameLib app, int xpos, int ypos, int put_mode)
    {
        //------------------------------------
        //
        //
        //emu.pnzの仕様変更に伴い、修正
        //
        //！！注意
        //
        //app.scr_x は１つしか存在しない共有変数なので、
        //他所が参照して
        //書き換えてしまうと、ドットずれる。
        //
        //
        //------------------------------------
        if (app.libra_mode_flg != 0)
        {
            //n067 //メニューから戻って来たときの戦闘中
            if (app.libra_mode_flg == 2)
            {
                // Mode 2 restores the camera saved before the menu and runs once before the flag
                // is cleared. Any other nonzero mode pins the camera to libra_cam_x/y every call.
                app.scr_x = app.scr_now_x = app.libra_scr_x_bk;
                app.scr_y = app.scr_now_y = app.libra_scr_y_bk;
                //n069 //一度だけ
                app.libra_mode_flg = 0;
            }
            else
            {
                app.scr_x = app.scr_now_x = app.libra_cam_x;
                app.scr_y = app.scr_now_y = app.libra_cam_y;
            }
        }
        //n071
        if (app.map_size_x == 0)
            return;
        // Redraws only for the minimap (mode 999), when a rewrite is pending, or when bit 0 of
        // cptDrw is set.
        if (put_mode == 999 || app.map_rewrite_flg != 0 || (app.cptDrw & 0x1) != 0)
        {
            if (put_mode == 0 || put_mode == 999)
            {
                int i, j;
                // i and j keep the signed distance from the drawn position scr_x/y to the target,
                // while x and y take its absolute size for the step checks.
                int x = i = app.scr_now_x + app.add_scr_x - app.scr_x;
                int y = j = app.scr_now_y + app.add_scr_y - app.scr_y;
                if (x < 0) x = x * -1;
                if (y < 0) y = y * -1;

                //n079
                if (app.next_sroll_init !=0 || app.scr_x == -9999 || x > 300 || y > 300)
                {

                    // Snaps straight to the target while next_sroll_init is set, when scr_x still
                    // holds -9999, or after a jump of more than 300 pixels. next_sroll_init counts
                    // down one per snap.
                    app.scr_x = app.scr_now_x + app.add_scr_x;
                    app.scr_y = app.scr_now_y + app.add_scr_y;
                    if( app.next_sroll_init > 0) app.next_sroll_init--;
                }
                else
                {
                    int shk;
                    // Otherwise the camera moves at most shk pixels per call. In free-camera mode
                    // shk is 600; otherwise it is 60 / cel_move_cnt, so 6 gives 10 pixels, doubled
                    // to 20 under the listed conditions.
                    if (put_mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0)
                    {
                        shk = 600;
                    }
                    else
                    {
                        shk = 60 / cel_move_cnt;
                        //睫毛・早する
                        if (((app.worpWalk == 0) && (!Scr_lock_chk(app)) && (app.pshChr == -1)))
                        {
                            if (speed_max_chk(app) != 0 || app.scr_flg[KEY_DIR_23] != 0 || (app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0)
                            {
                                shk = 60 / cel_move_cnt * 2;
                            }
                        }
                    }
                    //n084
                    if (x + app.add_scr_x_work <= shk)
                    {
                        //n085
                        app.scr_x = app.scr_now_x + app.add_scr_x;
                        //n086
                    }
                    //n087
                    else
                    {
                        //n088
                        if (x + app.add_scr_x_work > shk)
                        {
                            //n089
                            x = shk - app.add_scr_x_work;
                            //n090
                        }
                        //n091
                        if (i < 0)
                        {
                            //n092
                            x *= -1;
                        }
                        // When the distance exceeds the step, the move is cut to the step size and
                        // given the sign of i, so the camera closes in over several frames.
                        app.scr_x += x + app.add_scr_y_work;
                    }
                    //n096
                    if (y + app.add_scr_y_work <= shk)
                    {
                        //n097
                        app.scr_y = app.scr_now_y + app.add_scr_y;
                    }
                    else
                    {
                        //n099
                        if (y + app.add_scr_y_work > shk)
                        {
                            //n100
                            y = shk - app.add_scr_y_work;
                        }
                        //n102
                        if (j < 0)
                        {
                            //n103
                            y *= -1;
                        }
                        app.scr_y += y + app.add_scr_y_work;
                        //n105
                    }
                }
            }
            int tpx, tpy;
            tpx = tpy = 0;

            //-----------------------
            //地震2013-12-23
            //-----------------------
            if (put_mode == 0 || put_mode == 1 || put_mode == 2 || put_mode == 3)
            {
                // Shake effect 7 offsets the drawing by a shake_pos_tbl entry chosen by elapsed
                // effect time modulo 6. In mode 0 the whole screen is first filled with color 0,
                // so the strip uncovered by the offset is filled.
                if (app.efe_draw_flg == 7 && app.efe_draw_time > 1)
                {
                    int tim = (app.efe_draw_st_time - app.efe_draw_time) % 6;
                    tpx = shake_pos_tbl[tim][0];
                    tpy = shake_pos_tbl[tim][1];

                    //--
                    if (put_mode == 0)
                    {
                        __setColor(app, 0);
                        shared_data.fill_tex_no = -1;
                        _fillRect(
                            -screen_ofx, -screen_ofy, screen_width, screen_height
                        );
                    }
                }
            }
            // The shake offset is passed only to drawing, so scr_x/y themselves keep the unshaken
            // position.
            gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos, app.scr_x + tpx, app.scr_y + tpy, app.scr_put_size_x, app.scr_put_size_y, put_mode);
        }
    }

    //------------------------------------
    //drw_ctrl.pnz
    //		FileName=m_environment.pnz
    //		Proc_Name=gctrl_map_write
    //------------------------------------
    void gctrl_map_write(GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode)
    {
        // Draws one layer cell by cell. sx/sy are the top-left of the view in map pixels, wx/wy
        // the screen origin, and sizex/sizey the view size in cells. put_mode 0 is the base layer,
        // 1 to 3 are overlays and 999 is the minimap.
        int kx, ky, stx, sty, edx, edy, ofx, ofy, ofsy, jj, i, j, s, tuud, tmapkind, kumosu, rewrite_flg;
        int t = 0;
        int hensu_flg = 9999;
        int workxx = sizex;
        int workyy = sizey;
        int workxsiz;
        int workysiz;
        int workxsizsv;
        int workysizsv;
        int okurix;
        int okuriy;
        int bkumo = 65535;
        int ptn_mode = put_mode;

        //マップが１Byteの場合、スカし防止
        if (app.map_size_x == 0)
        {
            return;
        }
        wx -= screen_ofx;
        wy -= screen_ofy;

        // sizex and sizey are reused from here on as the right and bottom screen edges, not cell
        // counts.
        edx = sizex = wx + 60 * sizex;
        edy = sizey = wy + 60 * sizey;
        okurix = okuriy = 60;
        // ofx is the pixel offset inside the first column, kept in 0..59 for negative positions
        // too. sx = -70 gives 70 % 60 = 10, so ofx = 50, and cell (-70-59)/60 = -2, since -120 +
        // 50 = -70. okurix is the visible width of that first partial column.
        if (sx < 0)
        {
            ofx = 60 - (-sx % 60);
            ofx %= 60;
        }
        else
        {
            ofx = sx % 60;
        }
        if (ofx != 0)
        {
            okurix = 60 - ofx;
        }
        if (sy < 0)
        {
            ofy = 60 - (-sy % 60);
            ofy %= 60;
        }
        else
        {
            ofy = sy % 60;
        }
        if (ofy != 0)
        {
            okuriy = 60 - ofy;
        }
        ofsy = okuriy;
        if (sx < 0)
        {
            // Subtracting 59 before dividing makes a negative position round down to the cell that
            // contains it, because C# division truncates toward zero.
            sx = (sx - 59) / 60;
        }
        else
        {
            sx /= 60;
        }
        if (sy < 0)
        {
            sy = (sy - 59) / 60;
        }
        else
        {
            sy /= 60;
        }
        // kx keeps the starting row so that each column restarts from the same row.
        kx = sy;

        // jj..i-1 and j..s-1 are the column and row ranges of the current scroll area in cells. A
        // scr_min_x of 120 gives jj = 2.
        jj = app.scr_min_x / 60;
        i = app.scr_max_x / 60;
        j = app.scr_min_y / 60;
        s = app.scr_max_y / 60;

        //n340
        __setColor(app, 0);

        if (put_mode == 999)
        {
            // For the minimap, the end coordinates are divided by its zoom.
            sizex /= app.mini_map_zoom;
            sizey /= app.mini_map_zoom;
        }

        // sys_flag_3gs is kept as 1 or 0 for the minimap and forced to 0 for the other modes, then
        // restored at the end.
        rewrite_flg = shared_data.sys_flag_3gs;
        if (put_mode == 999)
        {
            if (rewrite_flg != 0)
            {
            shared_data.sys_flag_3gs = 1;
            }
            else
            {
            shared_data.sys_flag_3gs = 0;
            }
        }
        else
        {
            shared_data.sys_flag_3gs = 0;
            // Modes 2 and 3 share animation row 2.
            if (ptn_mode >= 2)
            {
                ptn_mode = 2;
            }
            // Animation is used only when scroll flag 139 is clear and the table row for this
            // image has a real first entry. Otherwise hensu_flg stays 9999, and t stays 0 in mode
            // 999.
            t = gctrl_map_png_idx_get(app);


            //n345
            if (((app.scr_flg[139] == 0)) &&
                (t >= 0 && t < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[t][ptn_mode][0][0] != -1)
            )
            {
                hensu_flg = t;
            }
        }
        if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0)
        {
            // When zoom is active, the drawn area is widened by half the view's cell count,
            // rounded up, on every side. A 15-cell width adds 8 cells, or 480 pixels, to the left
            // and right. kx is reset to the new first row.
            tuud = (workxx + 1) / 2;
            wx -= tuud * 60;
            sx -= tuud;
            sizex += tuud * 60;

            tuud = (workyy + 1) / 2;
            wy -= tuud * 60;
            sy -= tuud;
            sizey += tuud * 60;
            kx = sy;
        }
        if (put_mode == 0)
        {
            // In mode 0, the area the player stands in picks a filler part for cells outside the
            // scroll area. The table row holds pairs of area and part. With no match, bkumo stays
            // 65535, which is -1 as a short and later becomes the null part.
            workxsiz = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            for (tuud = 0; tuud < map_over_ptn_tbl[(int)(app.scr_hensu[299])].Length; tuud += 2)
            {
                if (map_over_ptn_tbl[(int)(app.scr_hensu[299])][tuud] == workxsiz)
                {
                    bkumo = map_over_ptn_tbl[(int)(app.scr_hensu[299])][tuud + 1];
                    break;
                }
            }
        }
        set_tex_pofs(0.5f);
        stx = wx;
        while (stx < sizex)
        {
            sy = kx;
            ky = ofy;
            okuriy = ofsy;
            sty = wy;
            while (sty < sizey)
            {
                // Cells outside the scroll area get nothing in the overlay modes and the filler
                // part in modes 0 and 999.
                if (sy < j || sy >= s || sx < jj || sx >= i)
                {
                    if (put_mode == 1 || put_mode == 2 || put_mode == 3)
                    {
                        ///n364
                        tmapkind = -1;
                    }
                    else
                    {
                        //n365
                        tmapkind = bkumo;
                    }
                }
                else if (put_mode == 1 || put_mode == 2)
                {
                    // Overlay cells keep -1 as empty. Any other value is masked to 16 bits.
                    tmapkind = app.map_ex_data[sx][sy];
                    if ((short)(tmapkind) != -1)
                    {
                        tmapkind &= 0xffff;
                    }
                }
                else if (put_mode == 3)
                {
                    tmapkind = app.map_ex2_data[sx][sy];
                    if ((short)(tmapkind) != -1)
                    {
                        tmapkind &= 0xffff;
                    }
                }
                else
                {
                    tmapkind = app.map_data_put[sx][sy] & 0xffff;
                    // While scr_hensu[1096] is positive, the hidden-floor part in row t of
                    // kakusi_yuka_tbl is drawn as its replacement part.
                    if (app.scr_hensu[1096] > 0 && tmapkind == kakusi_yuka_tbl[t][0])
                    {
                        tmapkind = kakusi_yuka_tbl[t][1];
                    }
                }

                // In the base layer an empty cell becomes this map's null part, while the minimap
                // keeps -1.
                if ((short)(tmapkind) == -1 && put_mode == 0)
                {
                    //n367
                    tmapkind = map_null_parts_idx_tbl[(int)(app.null_parts_map_num)] & 0xffff;
                }
                if ((short)(tmapkind) == -1)
                {
                    if (put_mode == 0)
                    {
                        drawImageMap(app, -1, stx, sty, ofx, ky, okurix, okuriy);
                    }
                    else if (put_mode == 999)
                    {

                        drawImageMapSml(app, -1, stx, sty, ofx, ky, okurix, okuriy);
                    }
                }
                else
                {
                    //------------------------------------
                    //tmapkindが変化部のスタートである場合、
                    //時間に応じたパーツに差し替える
                    //------------------------------------
                    if ((put_mode != 999) && (hensu_flg != 9999))
                    {
                        // Each animation entry holds the base part, a frame duration in sysTim
                        // units, and the alternate parts, so there are Length - 1 frames. For
                        // {100, 10, 101, 102}, a sysTim of 25 gives 25/10 = 2 and 2 % 3 = 2, which
                        // selects element 3, part 102. A sysTim of 5 gives frame 0 and keeps the
                        // base part.
                        for (int k = 0; k < map_ani_ofs_tbl[hensu_flg][ptn_mode].Length; k++)
                        {
                            workxsizsv = (map_ani_ofs_tbl[hensu_flg][ptn_mode][k].Length - 2) + 1;
                            workysiz = map_ani_ofs_tbl[hensu_flg][ptn_mode][k][0];
                            workysizsv = map_ani_ofs_tbl[hensu_flg][ptn_mode][k][1];
                            if (workysiz == tmapkind)
                            {
                                tuud = ((app.sysTim / workysizsv) % workxsizsv);
                                if (tuud != 0)
                                {
                                    tmapkind = map_ani_ofs_tbl[hensu_flg][ptn_mode][k][tuud + 2 - 1];
                                    break;
                                }
                            }
                        }
                    }
                    switch (put_mode)
                    {
                        case 0:
                            drawImageMap(app, tmapkind, stx, sty, ofx, ky, okurix, okuriy);
                            break;
                        case 999:
                            drawImageMapSml(app, tmapkind, stx, sty, ofx, ky, okurix, okuriy);
                            break;
                        default:
                            // Overlays are drawn only for cells with nonnegative indexes. Mode 1
                            // draws parts at or above the map's cover threshold, mode 2 draws
                            // parts below it, and mode 3 draws all of them.
                            if (sx >= 0 && sy >= 0 && tmapkind != -1)
                            {
                                switch (put_mode)
                                {
                                    case 1:
                                        if (tmapkind >= map_kabuse_start_tbl[(int)(app.null_parts_map_num)] * KEY_DIR_3)
                                        {
                                            drawImageMapUP(app, tmapkind, stx, sty, ofx, ky, okurix, okuriy);
                                        }
                                        break;
                                    case 2:
                                        if (tmapkind < map_kabuse_start_tbl[(int)(app.null_parts_map_num)] * KEY_DIR_3)
                                        {
                                            drawImageMapUP(app, tmapkind, stx, sty, ofx, ky, okurix, okuriy);
                                        }
                                        break;
                                    case 3:
                            drawImageMapUP(app, tmapkind, stx, sty, ofx, ky, okurix, okuriy);
                            break;
                                }
                            }
                            break;
                    }
                }
                // Only the first row uses the sub-cell offset ky, so every later row starts at the
                // top of its cell.
                ky = 0;
                if (put_mode == 999)
                {
                    // On the minimap the screen step is scaled down by the zoom. The part of the
                    // last row that runs past the edge is scaled back up to source pixels and cut
                    // from okuriy.
                    sty += okuriy / app.mini_map_zoom;
                    okuriy = 60;

                    if (sty + 60 / app.mini_map_zoom > sizey)
                    {
                        kumosu = sty + 60 / app.mini_map_zoom - sizey;
                        kumosu *= app.mini_map_zoom;
                        okuriy -= kumosu;
                    }
                }
                else
                {
                    // Rows after the first are 60 pixels high, and the last one is trimmed to end
                    // at sizey. With sizey 500 and sty 460, okuriy becomes 40. In mode 99 sty
                    // jumps to sizey instead, which ends the column.
                    sty += okuriy;
                    okuriy = 60;
                    if (sty + 60 > sizey)
                    {
                        if (put_mode != 99)
                        {
                            kumosu = sty + 60 - sizey;
                            okuriy -= kumosu;
                        }
                        else
                        {
                            sty = sizey;
                        }
                    }
                }
                sy++;
            }

            // The horizontal sub-cell offset applies only to the first column. Columns advance the
            // same way rows do.
            ofx = 0;
            if (put_mode == 999)
            {
                stx += okurix / app.mini_map_zoom;
                okurix = 60;
                if (stx + 60 / app.mini_map_zoom > sizex)
                {
                    kumosu = stx + 60 / app.mini_map_zoom - sizex;
                    kumosu *= app.mini_map_zoom;
                    okurix -= kumosu;
                }
            }
            else
            {
                stx += okurix;
                okurix = 60;
                if (stx + 60 > sizex)
                {
                    if (put_mode != 99)
                    {
                        kumosu = stx + 60 - sizex;
                        okurix -= kumosu;
                    }
                    else
                    {
                        stx = sizex;
                    }
                }
            }
            sx++;
        }
        //n451	set_tex_pofs(0);
        set_tex_pofs(0);

        // Only the base layer sorts and sends the sprite requests queued by the draws, and then
        // the flag saved on entry is restored.
        if (put_mode == 0)
        {
            //描画実行
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 0);
        }
        shared_data.sys_flag_3gs = rewrite_flg;
    }
}
