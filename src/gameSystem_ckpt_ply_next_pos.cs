/*
 * Draws menu and checkpoint buttons and registers their touch areas with sys_key_req, reads
 * pattern sizes, turns tap-key ranges and analog gauge positions into list indexes, and steers the
 * player toward a touched map cell. For steering, touch_pos_chg_key runs each frame: it turns a
 * touch into a 60-pixel cell, asks the GSYS route functions for the next point and stores it
 * through ply_next_pos_set. ply_next_pos_key_get then turns that target into joy direction bits,
 * and ply_next_pos_init clears it. These share the app.ply_next_* fields and the touch, flick and
 * zoom arrays. When app.sys_save[KEY_DIR_14] is 1, the "2" variants of set, init, key_get and
 * touch handling take over.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Draws one item chosen by menu_item and, when key_req is nonzero, registers a hit area for
    /// it. w is the drawing scale in percent; it starts at 100 and becomes KEY_ALL_WORK_IDX while
    /// app.joy holds the key_idx_flg_tbl bit for key_req. add_ofs_x/y keep a rescaled image
    /// centred: for an 80-pixel pattern drawn at w 90, the offset is (80 - 72) / 2 = 4.
    /// </summary>
    private void menu_ckpt_item_draw(GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req)
    {
        // Indexed by menu_item_type, which must be 0..5. Every entry is -1, so the fallback branch
        // never draws a base pattern from it.
        int[] def_img_tbl = new int[] { -1, -1, -1, -1, -1, -1 };
        // One row per menu_item, 36 rows, so the branches that index it need menu_item 0..35.
        // Columns 0 and 1 are patterns picked by the low bit of menu_item_sel. Column 2 is an
        // index into sftKeyTbl for a text label, or -1 for no label.
        int[][] img_tbl = new int[][] {
			new int[]{ -1, -1, 3 },
			new int[]{ -1, -1, -1 },
			new int[]{ 76, 76, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ 75, 75, KEY_DIR_27 },
			new int[]{ 77, 77, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ 66, 66, KEY_DIR_SC_UP },
			new int[]{ 65, 65, KEY_DIR_SC_DN },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ -1, -1, -1 },
			new int[]{ 76, 76, 5 }
		};

        int cx, cy;
        int w = 100;
        int add_ofs_x = 0;
        int add_ofs_y = 0;

        // Whichever branch runs, the result equals app.cock_draw_alpha; it is then scaled by a
        // percentage kept in the save data.
        int key_alpha_OnOff = 100;
        if (app.cock_half_wait < KEY_DIR_26)
        {
            key_alpha_OnOff = app.cock_draw_alpha;
        }
        else
        {
            if (app.cock_draw_alpha != 100)
                key_alpha_OnOff = app.cock_draw_alpha;
        }
        //透明度調整
        key_alpha_OnOff = key_alpha_OnOff * app.sys_save[KEY_DIR_30] / 100;

        // A held key shrinks or grows the button so the press can be seen; the hit area below
        // keeps its full size.
        if ((key_req != 0) && ((app.joy & key_idx_flg_tbl[key_req]) != 0))
        {
            w = KEY_ALL_WORK_IDX;
        }

        // Items 0 and 3 are skipped entirely while soft_key_ret_hide is nonzero: nothing is drawn
        // and no key area is registered.
        if ((menu_item == 0) || (menu_item == 3))  // 専用の丸いパターンを使う
        {
            if (app.soft_key_ret_hide == 0)
            {
                if (w != 100)
                {
                    cx = get_ptn_width(app, USER_KEY_BUTTON_MAX);
                    cy = get_ptn_height(app, USER_KEY_BUTTON_MAX);
                    add_ofs_x = (cx - (cx * w / 100)) / 2;
                    add_ofs_y = (cy - (cy * w / 100)) / 2;
                }
                {
                    int brt;
                    // Brightness comes from icade_col_par_get only when that save flag is 0. These
                    // items are always drawn at alpha 100 and ignore key_alpha_OnOff.
                    if (app.sys_save[KEY_DIR_17] == 0)
                    {
                        brt = icade_col_par_get();
                    }
                    else
                    {
                        brt = 100;
                    }
                    draw_ptn_sub2(app, USER_KEY_BUTTON_MAX, x + add_ofs_x, y + add_ofs_y, w, w, 0, 100, brt, 0, 0, 0, 0, 0, 0);
                }
                // The hit box uses the unscaled pattern size at the unshifted x, y, so pressing
                // does not move or shrink the touch zone.
                cx = get_ptn_width(app, USER_KEY_BUTTON_MAX);
                cy = get_ptn_height(app, USER_KEY_BUTTON_MAX);

                if (key_req != 0)
                {
                    sys_key_req(key_req, x, y, cx, cy, 1, 2);
                }
            }
        }
        else if (menu_item == KEY_DIR_21)
        {
            if (w != 100)
            {
                cx = get_ptn_width(app, 77);
                cy = get_ptn_height(app, 77);
                add_ofs_x = (cx - (cx * w / 100)) / 2;
                add_ofs_y = (cy - (cy * w / 100)) / 2;
            }
            // Uses a fixed 105x80 hit box moved up-left by KEY_DIR_16 and 6, not the size of
            // pattern 77.
            draw_ptn_sub2(app, 77, x + add_ofs_x, y + add_ofs_y, w, w, 0, key_alpha_OnOff, 100, 0, 0, 0, 0, 0, 0);

            if (key_req != 0)
            {
                sys_key_req(key_req, x - KEY_DIR_16, y - 6, 105, 80, 1, 2);
            }
        }
        else if (menu_item == 2)
        {
            // brt and def_cngFlg are kept separate. When scr_hensu[261] is set, the item is drawn
            // dimmed at brightness 60 and its key area is left out.
            int def_cngFlg = 1;
            if (w != 100)
            {
                cx = get_ptn_width(app, img_tbl[menu_item][0]);
                cy = get_ptn_height(app, img_tbl[menu_item][0]);
                add_ofs_x = (cx - (cx * w / 100)) / 2;
                add_ofs_y = (cy - (cy * w / 100)) / 2;
            }
            int brt = 100;
            if (app.scr_hensu[261] != 0)
            {
                brt = 60;
                def_cngFlg = 0;//透明度下げる処理は必要だけど、キー判定は消してほしいので不透明度用のflgとキー判定用のflgはあえて2つもってます
            }
            draw_ptn_sub2(app, img_tbl[menu_item][0], x + add_ofs_x, y + add_ofs_y, w, w, 0, key_alpha_OnOff, brt, 0, 0, 0, 0, 0, 0);

            if ((key_req != 0) && (def_cngFlg != 0))
            {
                sys_key_req(key_req, x - KEY_DIR_16, y - 6, 105, 80, 1, 2);
            }
        }
        else if (menu_item == 5)
        {
            if (w != 100)
            {
                cx = get_ptn_width(app, img_tbl[menu_item][0]);
                cy = get_ptn_height(app, img_tbl[menu_item][0]);
                add_ofs_x = (cx - (cx * w / 100)) / 2;
                add_ofs_y = (cy - (cy * w / 100)) / 2;
            }
            // Alpha here uses only the save percentage, not key_alpha_OnOff, and the hit area is a
            // fixed 90x90 box.
            draw_ptn_sub2(app, img_tbl[menu_item][0], x + add_ofs_x, y + add_ofs_y, w, w, 0,
                100*app.sys_save[KEY_DIR_30] /100, 100, 0, 0, 0, 0, 0, 0);

            if (key_req != 0)
            {
                sys_key_req(key_req, x, y, 90, 90, 1, 2);
            }
        }
        else if ((menu_item == 9) || (menu_item == 8))
        {
            // Items 8 and 9 are never rescaled, and their hit area is the pattern's own size.
            draw_ptn_sub2(app, img_tbl[menu_item][0], x, y, 100, 100, 0, key_alpha_OnOff, 100, 0, 0, 0, 0, 0, 0);

            if (key_req != 0)
            {
                sys_key_req(key_req, x, y, get_ptn_width(app, img_tbl[menu_item][0]), get_ptn_height(app, img_tbl[menu_item][0]), 1, 2);
            }
        }
        else if (menu_item == 1)
        {
            if (w != 100)
            {
                cx = get_ptn_width(app, 78);
                cy = get_ptn_height(app, 78);
                add_ofs_x = (cx - (cx * w / 100)) / 2;
                add_ofs_y = (cy - (cy * w / 100)) / 2;
            }
            draw_ptn_sub2(app, 78, x + add_ofs_x, y + add_ofs_y, w, w, 0, key_alpha_OnOff, 100, 0, 0, 0, 0, 0, 0);

            // Item 1 always registers key 8, whatever key_req holds; key_req only decides whether
            // the button shows as pressed.
            sys_key_req(8, x - KEY_DIR_16, y - 6, 105, 80, 1, 2);
        }
        else
        {
            // Fallback for the remaining items. cx/cy end as the size of the last pattern drawn,
            // or 0x0 if none, and that size becomes the hit area.
            cx = cy = 0;

            if (def_img_tbl[menu_item_type] >= 0)
            {
                draw_ptn(app, def_img_tbl[menu_item_type], x, y);
                cx = get_ptn_width(app, def_img_tbl[menu_item_type]);
                cy = get_ptn_height(app, def_img_tbl[menu_item_type]);
            }
            if (img_tbl[menu_item][menu_item_sel & 1] >= 0)
            {
                draw_ptn(app, img_tbl[menu_item][menu_item_sel & 1], x, y);
                if ((img_tbl[menu_item][2] >= 0))
                {
                    // The label is drawn in white with outline colour 0, offset from the button's
                    // corner.
                    __setColor(app, 0xFFFFFF);
                    setHutiColor(app, 0);
                    drawString_sub(app, sftKeyTbl[img_tbl[menu_item][2]], x + KEY_DIR_ANA_ALL, y + KEY_DIR_14, 9);
                }
                cx = get_ptn_width(app, img_tbl[menu_item][menu_item_sel & 1]);
                cy = get_ptn_height(app, img_tbl[menu_item][menu_item_sel & 1]);
            }
            if (key_req != 0)
            {
                sys_key_req(key_req, x, y, cx, cy, 1, 2);
            }
        }
    }
    /// <summary>
    /// app.all_ptn holds four ints per pattern, and slot 2 is read here as the width. For pattern
    /// 77 the read is at index 77 * 4 + 2 = 310. Returns 0 while the image behind the pattern
    /// (app.all_idx into shared_data.all_img) is -1, so callers get a zero-size area instead of
    /// stale data.
    /// </summary>
    private int get_ptn_width(GameLib app, int ptn)
    {
        int p_tbl = ptn * 4;
        int all_inf_idx = app.all_idx[ptn];

        if (shared_data.all_img[all_inf_idx] == -1)
        {
            // load_all_png() 未ロードの場合
            return 0;
        }
        return app.all_ptn[p_tbl + 2];
    }
    /// <summary>
    /// Same lookup as get_ptn_width, but reads slot 3 of the four-int record.
    /// </summary>
    private int get_ptn_height(GameLib app, int ptn)
    {
        int p_tbl = ptn * 4;
        int all_inf_idx = app.all_idx[ptn];

        if (shared_data.all_img[all_inf_idx] == -1)
        {
            // load_all_png() 未ロードの場合
            return 0;
        }
        return app.all_ptn[p_tbl + 3];
    }
    /// <summary>
    /// Draws a window and registers the same rectangle as a key area. sys_key_req_hosei_flg is
    /// cleared only for the sys_key_req call and then set to 1, so it ends at 1 even if it was 0 on
    /// entry. key_req is narrowed from long to int.
    /// </summary>
    private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, long key_req)
    {
        //--------------------------------
        // window_draw3()シナリオコマンド用

        window_draw3(app, x, y, wh, ht, mode);

        if (key_req != 0)
        {
            app.sys_key_req_hosei_flg = (sbyte)0;
            sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
            app.sys_key_req_hosei_flg = (sbyte)1;
        }
    }
    /// <summary>
    /// Same as the overload above, but draws through window_draw with a colour and rgb_alpha.
    /// </summary>
    private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, int col, int rgb_alpha, long key_req)
    {
        window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
        if (key_req != 0)
        {
            app.sys_key_req_hosei_flg = (sbyte)0;
            sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
            app.sys_key_req_hosei_flg = (sbyte)1;
        }
    }
    /// <summary>
    /// Only the hit area is shifted by key_ofsx/key_ofsy; the window is still drawn at x, y.
    /// </summary>
    private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int key_ofsx, int key_ofsy, int mode, int col, int rgb_alpha, long key_req)
    {
        window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
        if (key_req != 0)
        {
            app.sys_key_req_hosei_flg = (sbyte)0;
            sys_key_req((int)key_req, x + key_ofsx, y + key_ofsy, wh, ht, 1, 2);
            app.sys_key_req_hosei_flg = (sbyte)1;
        }
    }
    /// <summary>
    /// Draws nothing. It returns how many of the two flags SYS_KEY_BUTTON_OFF and
    /// SYS_KEY_BUTTON_MOVE_END are set in stat (0, 1 or 2), and the result depends on stat alone.
    /// </summary>
    private int sys_stat_ico_draw_sub(GameLib app, int x, int y, int stat, int mode, int scale)
    {
        int no_cnt = 0;

        if ((stat & SYS_KEY_BUTTON_OFF) != 0)
        {
            ++no_cnt;
        }

        if ((stat & SYS_KEY_BUTTON_MOVE_END) != 0)
        {
            ++no_cnt;
        }

        return no_cnt;
    }
    /// <summary>
    /// Returns the first index whose sc_key_tbl bits overlap key, so the lowest index wins when
    /// several keys are set, or -1 when none match.
    /// </summary>
    private int get_sc_key_idx(long key)
    {
        int i;
        int idx = -1;

        for (i = 0; i < sc_key_tbl.Length; i++)
        {
            if ((key & sc_key_tbl[i]) != 0)
            {
                idx = i;
                break;
            }
        }
        return (idx);
    }
    /// <summary>
    /// ORs keyCnt consecutive sc_key_tbl entries starting at keySta - 14. For example, keySta 16
    /// with keyCnt 3 covers entries 2..4. keyCnt 0 gives 0, and keySta below 14 indexes before the
    /// table.
    /// </summary>
    private long tap_key_get(int keySta, int keyCnt)
    {
        long key = 0;

        keySta -= 14; //keyStaは14～ 14(フリック上)～ 25(タップ キャンセル)keyはsc_key_tblに当てはめるので-14して調整
        for (int i = keySta; i < (keySta + keyCnt); i++)
        {
            key |= sc_key_tbl[i];
        }
        return (key);
    }
    /// <summary>
    /// Masks trg to the range from tap_key_get and rebases the match to 0..keyCnt-1. With keySta 16
    /// and a match at entry 3, the result is 3 - 2 = 1. With no match the result is -1 minus the
    /// range start, for example -3, so callers should treat any negative value as no tap.
    /// </summary>
    private int get_tap_key_idx(long trg, int keySta, int keyCnt)
    {
        int idx = get_sc_key_idx(trg & tap_key_get(keySta, keyCnt)) - (keySta - 14);
        return (idx);
    }
    /// <summary>
    /// monster_image_size holds two values per idx. size_flg 1 picks the second; any other value
    /// picks the first.
    /// </summary>
    private int get_mon_image_size(int idx, int size_flg)
    {
        int i = 0;

        if (size_flg == 1) i = 1;

        return monster_image_size[idx * 2 + i];
    }
    /// <summary>
    /// Same pair layout as get_mon_image_size, read from image_file_size.
    /// </summary>
    private int get_sys_image_size(int idx, int size_flg)
    {
        int i = 0;

        if (size_flg == 1) i = 1;

        return image_file_size[idx * 2 + i];

    }
    /// <summary>
    /// Registers five patterns from the "set1" png through image_ptn_set_name_png. Each call has
    /// its own destination and pattern table.
    /// </summary>
    private void menu_bup_img_set(GameLib app)
    {
        image_ptn_set_name_png(app, "set1", KEY_DIR_21, st_bup00_ptn, 462, KEY_DIR_SC_UP, KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_22, st_bup01_ptn, 483, KEY_DIR_SC_DN, KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_MENU, st_bup02_ptn, 504, 14, KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_ASTER, st_bup03_ptn, 525, KEY_DIR_1, KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_bup04_ptn, 546, KEY_DIR_2, KEY_ALL_WORK_IDX);
    }
    private void menu_bup_sub_img_del(GameLib app)
    {

    }
    private void menu_bup_img_reset(GameLib app)
    {
        for (int i = 4; i < 6; i++)
        {
            int p_nu = app.scr_hensu[269 + i];
            switch (p_nu)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                default:
                    break;
            }
        }
    }
    private void menu_bup_img_delete(GameLib app)
    {

    }
    /// <summary>
    /// With rgb_alpha up to 100, the icon is drawn once using it as brightness. Above 100, it is
    /// drawn once at full colour and then overdrawn with the 4096 mode at 70/70. The hit area
    /// follows the current scale: a width of 80 at scale 150 gives 120, and ofw is added to that.
    /// </summary>
    private void draw_menu_icon_button(GameLib app, int ptn, int x, int y, int scale, int key_req, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh)
    {
        if (rgb_alpha <= 100)
        {
            draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
        }
        else
        {
            //color
            draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            //white params
            draw_ptn_sub2(app, ptn, x, y, scale, scale, 4096, 70, 70, 0, 0, 0, 0, 0, 0);
        }

        if (key_req != 0)//現在のボタンの大きさがkeyの大きさ
        {
            int now_cx = get_ptn_width(app, ptn) * scale / 100;
            int now_cy = get_ptn_height(app, ptn) * scale / 100;

            sys_key_req(key_req, x + ofx, y + ofy, now_cx + ofw, now_cy + ofh, 1, 2);
        }
    }
    /// <summary>
    /// mode 0 reads the vertical gauge position and any other mode the horizontal one. The result
    /// is relative to start and the screen offset, clamped to 0..dist. Example: gauge 250, start
    /// 200, screen_ofy 10 gives 40, which dist 30 clamps to 30.
    /// </summary>
    private int get_analog_item_bar_cur_pos(GameLib app, int start, int dist, int mode, int ana_key_idx)
    {
        int cur_pos;

        if (mode == 0)
        {
            cur_pos = shared_data.analog_gage_y_w[ana_key_idx] - start - screen_ofy;
        }
        else
        {
            cur_pos = shared_data.analog_gage_x_w[ana_key_idx] - start - screen_ofx;
        }

        if (cur_pos < 0)
            cur_pos = 0;
        else if (cur_pos > dist)
            cur_pos = dist;

        return (cur_pos);
    }

    /// <summary>
    /// Builds the bar track from a bottom cap, a middle piece stretched vertically to all_ht - 10
    /// pixels, and a top cap. A thumb and a touch area appear only when the content (base_ht) is
    /// taller than the view (disp_ht).
    /// </summary>
    private void draw_item_bar_analog(GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos)
    {
        int gage_ht = all_ht - 57;//gauge用の黒い 部分の縦幅

        draw_ptn_sub2(app, 291, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);//CURVE 下
        draw_ptn_sub2f(app, 292, x, y + 5, 1.0f, (float)(all_ht - 10) / (float)get_ptn_height(app, 292), 0, 100, 100, 0, 0, 0, 0, 0, 0);
        draw_ptn_sub2(app, 293, x, y + all_ht - 5, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);//CURVE 上

        if (base_ht > disp_ht)
        {
            // Fixed-point ratio scaled by 65535. Example: all_ht 257 gives gage_ht 200. With base
            // 1000, disp 400 and now_pos 300, 300 * 65535 / 600 = 32767, times 200 is 6553400, and
            // dividing by 65535 puts the thumb 99 pixels down. now_pos * 65535 must fit in an int.
            int bar_pos = (now_pos * 65535) / (base_ht - disp_ht);
            bar_pos = bar_pos * gage_ht;

            draw_ptn_sub(app, KEY_DIR_16, x - KEY_DIR_7, y + (bar_pos / 65535), 100, 100, 0);

            sys_key_req(KEY_DIR_ANA_ALL3, x - KEY_DIR_3, y - KEY_DIR_31, 63, all_ht + 90, 1, 2);
        }
        else
        {
            // Content fits the view, so a solid strip is filled instead and no key area is
            // registered.
            __setColor(app, 0xFF432E);
            _fillRect(x + 4, y + 4, 6, all_ht - 8);
        }
    }
    /// <summary>
    /// Turns the gauge position into the first visible index of a list laid out in rows of retu
    /// items. dist, retu and next_dist must be nonzero. Example: position 50 of dist 100 gives
    /// 32767. list_max 20, disp_max 8 and retu 2 give item_max 14, or 7 rows. Then 7 * 40 * 32767 /
    /// 65535 = 139 with next_dist 40, and 139 / 40 = 3 rows, so idx_start is 6.
    /// </summary>
    private void analog_item_start_idx_move(GameLib app, int ana_key_idx, int start, int dist, int next_dist, int mode,
            int list_max, int disp_max, int retu, ref int idx_start)
    {
        int item_max;
        int bar_pos = get_analog_item_bar_cur_pos(app, start, dist, mode, ana_key_idx);
        bar_pos = (bar_pos * 65535) / dist;
        item_max = list_max - (disp_max - retu);
        if (item_max < 0) item_max = 0;

        bar_pos = ((item_max / retu) * next_dist * bar_pos) / 65535;

        idx_start = (bar_pos / next_dist) * retu;

        // At the end of the list, the start is pulled back so the last row is full. list_max is
        // rounded up to a multiple of retu before disp_max is taken off, and the result never goes
        // below 0.
        if ((idx_start + disp_max) > list_max)
        {
            idx_start = ((list_max + (retu - 1)) / retu * retu) - disp_max;
            if (idx_start < 0) idx_start = 0;
        }
    }
    /// <summary>
    /// Returns the last i in 1..4 whose range [skl_start_tbl[i], skl_start_tbl[i] + skl_max_tbl[i])
    /// contains skill_no, or 0 when none does. The loop does not break, so a later range wins if
    /// ranges overlap.
    /// </summary>
    private int skill_zoku_get(int skill_no)
    {
        int i;
        int skl_zoku = 0;

        for (i = 1; i < 5; i++)
        {
            if ((skl_start_tbl[i] <= skill_no) && ((skl_start_tbl[i] + skl_max_tbl[i]) > skill_no))
            {
                skl_zoku = i;
            }
        }
        return (skl_zoku);
    }
    /// <summary>
    /// 9999 means leave that axis unchanged; other values are stored truncated to short.
    /// </summary>
    private void key_pos_chg(int ofx, int ofy)
    {
        if (ofx != 9999)
        {
            shared_data.key_disp_ofs[0].ofsX = (short)ofx;
        }
        if (ofy != 9999)
        {
            shared_data.key_disp_ofs[0].ofsY = (short)ofy;
        }
    }
    /// <summary>
    /// Stores x and y as two low-byte-first bytes each in sys_save[200..203], then saves. Only the
    /// low 16 bits survive: x = 300 stores 44 and 1. Bytes of 0x80 and above land as negative
    /// sbytes, so a reader has to mask with 0xFF.
    /// </summary>
    private void key_pos_save(GameLib app, int x, int y)
    {
        app.sys_save[200] = (sbyte)(x & 0x0ff);
        app.sys_save[201] = (sbyte)((x >> 8) & 0x0ff);
        app.sys_save[202] = (sbyte)(y & 0x0ff);
        app.sys_save[203] = (sbyte)((y >> 8) & 0x0ff);

        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
    }
    private void menu_stat_img_set(GameLib app, int chr)
    {
        image_delete(app, 4);
        // chr is merged with bits 0x80 and 0x20. A chr that already uses those bits cannot be told
        // apart from them.
        menu_stat_img_set_flg = (sbyte)(chr | 0x80 | 0x20);//bit5は、消す制御操作
    }
    /// <summary>
    /// For skills 87..150, checks the character's bit j + 1 in the scr_hensu bit field at 602 + chr
    /// * KEY_DIR_1. For each owned skill whose column 2 matches one of the six sft kinds, keeps the
    /// largest column 7 value per kind, then adds the maxima into base_per. base_per needs at least
    /// 8 entries; slots 6 and 7 only ever get 0 added.
    /// </summary>
    private void get_skill_per_up(GameLib app, int chr, int[] base_per)
    {
        int i, j, k;
        int[] sft = new int[] { KEY_DIR_SC_DN, 14, KEY_DIR_1, KEY_DIR_2, KEY_DIR_3, KEY_DIR_4 };

        int[] max_per = new int[8];

        for (i = 0; i < 8; i++)
        {
            max_per[i] = 0;
        }
        for (j = 87; j < 151; j++)
        {
            if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, j + 1) != 0)
            {
                if ((skill_data_tbl[j][2] >= KEY_DIR_SC_DN) && (skill_data_tbl[j][2] <= KEY_DIR_4))
                {
                    for (k = 0; k < 6; k++)
                    {
                        if ((sft[k] == skill_data_tbl[j][2]) && (max_per[k] < skill_data_tbl[j][7]))
                        {
                            max_per[k] = skill_data_tbl[j][7];
                            break;
                        }
                    }
                }
            }
        }

        for (i = 0; i < 8; i++)
        {
            base_per[i] += max_per[i];
        }
    }
    /// <summary>
    /// Searches party slots scr_hensu[269..274] and returns the first slot holding chr, or -1.
    /// </summary>
    private int get_party_idx(GameLib app, int chr)
    {
        int i;
        int chr_idx = -1;

        //仲間中にいるか探す
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[269 + i] == chr)
            {
                chr_idx = i;
                break;
            }
        }
        return (chr_idx);
    }
    /// <summary>
    /// Sets the auto-walk target. talk_id -3 clears every target field and the route, and -2
    /// updates only the steering target, leaving the shown marker and talk id as they were.
    /// </summary>
    private void ply_next_pos_set(GameLib app, int x, int y, int talk_id)
    {
        if (app.sys_save[KEY_DIR_14] == 1)
        {
            ply_next_pos_set2(app, x, y, talk_id);
            return;
        }

        if (talk_id == -3)
        {
            app.ply_next_pos_x = -1;
            app.ply_next_pos_y = -1;
            app.ply_next_pos_start_x = -1;
            app.ply_next_pos_start_y = -1;
            app.ply_next_pos_old_x = -1;
            app.ply_next_pos_old_y = -1;
            app.ply_next_key_dir = -1;
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_hosei_x = -1;
            app.ply_next_hosei_y = -1;
            last_touch_pos_x[0] = last_touch_pos_y[0] = -1;

            GSYS.route_ctrl_init(0);
            return;
        }

        // First target since a reset. The player position plus KEY_DIR_1, snapped down to a
        // multiple of KEY_DIR_16, becomes the alignment point used by ply_next_pos_key_get, and
        // start_x/y is the offset from there to the target. key_dir 0 prefers the x axis when |dx|
        // > |dy|; ties prefer y.
        if (app.ply_next_pos_x == -1)
        {
            app.ply_next_hosei_x = (short)(((app.gchr_x[app.plyIdx]) + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16);
            app.ply_next_hosei_y = (short)(((app.gchr_y[app.plyIdx]) + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16);
            app.ply_next_pos_start_x = (short)(x - (((app.gchr_x[app.plyIdx]) + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16));
            app.ply_next_pos_start_y = (short)(y - (((app.gchr_y[app.plyIdx]) + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16));

            int sx = app.ply_next_pos_start_x;
            int sy = app.ply_next_pos_start_y;
            if (sx < 0) sx *= -1;
            if (sy < 0) sy *= -1;

            if (sx > sy)
            {
                app.ply_next_key_dir = 0;
            }
            else
            {
                app.ply_next_key_dir = 1;
            }

            app.ply_next_key_dir_cnt = 0;
        }

        // The same target was set again. If a marker is shown, the next route point from
        // next_map_posi_ctrl is used instead, and the call is treated as -2 so the marker and talk
        // id stay.
        if ((app.ply_next_pos_x == (short)x) && (app.ply_next_pos_y == (short)y))
        {
            if (app.ply_next_pos_disp_x != -1)
            {
                Pnt.Point2D pnt = new Pnt.Point2D(0, 0);
                pnt = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

                if (pnt.x != -1)
                {
                    x = pnt.x;
                    y = pnt.y;
                }
            }
            talk_id = -2;
        }

        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;

        if (talk_id != -2)//動いてると急にボタン押したいとき 急に止まれない じゃまになる
        {
            app.ply_next_pos_disp_x = (short)x;
            app.ply_next_pos_disp_y = (short)y;
            app.ply_next_talk_id = (short)talk_id;
        }
    }
    /// <summary>
    /// Unlike the -3 path of ply_next_pos_set, this also resets ply_next_talk_id and
    /// ply_next_pos_key.
    /// </summary>
    private void ply_next_pos_init(GameLib app)
    {
        if (app.sys_save[KEY_DIR_14] == 1)
        {
            ply_next_pos_init2(app);
            return;
        }

        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_start_x = -1;
        app.ply_next_pos_start_y = -1;
        app.ply_next_key_dir = -1;
        app.ply_next_pos_old_x = -1;
        app.ply_next_pos_old_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;
        app.ply_next_pos_key = 0;
        app.ply_next_hosei_x = -1;
        app.ply_next_hosei_y = -1;

        GSYS.route_ctrl_init(0);
    }
    /// <summary>
    /// Turns the stored target into one joy direction bit for this frame. Bits are 128 for negative
    /// x, USER_KEY_BUTTON_MAX for positive x, 1 for negative y and 8 for positive y. A step is only
    /// produced when the remaining distance on that axis is at least spd.
    /// </summary>
    private int ply_next_pos_key_get(GameLib app)
    {
        if (app.sys_save[KEY_DIR_14] == 1)
        {
            return ply_next_pos_key_get2(app);
        }

        int ret_joy, spd, cx, cy;
        cx = cy = 0;
        int x_cnf, y_cnf;
        x_cnf = y_cnf = 0;

        ret_joy = 0;

        spd = app.gchr_spd[app.plyIdx];

        // Alignment phase: move to the snapped grid point, x before y. When both differences are
        // 0, the point is cleared. A nonzero difference smaller than spd gives no bit and falls
        // through to the target phase.
        if (app.ply_next_hosei_x != -1 && app.ply_next_hosei_y != -1)
        {
            int x = app.ply_next_hosei_x - app.gchr_x[app.plyIdx];
            int y = app.ply_next_hosei_y - app.gchr_y[app.plyIdx];

            cx = x;
            if (cx < 0) cx *= -1;
            cy = y;
            if (cy < 0) cy *= -1;

            if (cx != 0)
            {
                if (x <= -spd)
                {
                    x_cnf = -1;
                    ret_joy |= 128;
                }
                else if (x >= spd)
                {
                    x_cnf = 1;
                    ret_joy |= USER_KEY_BUTTON_MAX;
                }
            }
            else if (cy != 0)
            {
                if (y <= -spd)
                {
                    y_cnf = -1;
                    ret_joy |= 1;
                }
                else if (y >= spd)
                {
                    y_cnf = 1;
                    ret_joy |= 8;
                }
            }
            else
            {
                app.ply_next_hosei_x = -1;
                app.ply_next_hosei_y = -1;
            }
        }

        // While aligning, return at once so the route target is not used this frame.
        if (ret_joy != 0)
        {
            return (ret_joy);
        }

        x_cnf = y_cnf = 0;

        if (app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
        {
            spd = app.gchr_spd[app.plyIdx];

            int x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
            int y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];

            // If the position has not changed since the previous call while the target is not
            // reached, the preferred axis is flipped. After 5 such calls in a row the target is
            // dropped and 0 is returned.
            if ((x != 0 || y != 0) &&
                (app.ply_next_pos_old_x == app.gchr_x[app.plyIdx]) &&
                (app.ply_next_pos_old_y == app.gchr_y[app.plyIdx]))
            {
                app.ply_next_key_dir = (short)((app.ply_next_key_dir + 1) & 1);
                app.ply_next_key_dir_cnt++;
                if (app.ply_next_key_dir_cnt >= 5)
                {
                    ret_joy = 0;
                    ply_next_pos_init(app);
                    return (ret_joy);
                }
            }
            else
            {
                app.ply_next_key_dir_cnt = 0;
            }

            app.ply_next_pos_old_x = app.gchr_x[app.plyIdx];
            app.ply_next_pos_old_y = app.gchr_y[app.plyIdx];

            cx = x;
            if (cx < 0) cx *= -1;
            cy = y;
            if (cy < 0) cy *= -1;

            int wk_key_joy1, wk_key_joy2;
            wk_key_joy1 = wk_key_joy2 = 0;
            if (cx != 0 && app.ply_next_pos_x >= 0)
            {
                if (x <= -spd)
                {
                    wk_key_joy1 |= 128;
                    x_cnf = -1;
                }
                else if (x >= spd)
                {
                    x_cnf = 1;
                    wk_key_joy1 |= USER_KEY_BUTTON_MAX;
                }
            }
            if (cy != 0 && app.ply_next_pos_y >= 0)
            {
                if (y <= -spd)
                {
                    y_cnf = -1;
                    wk_key_joy2 |= 1;
                }
                else if (y >= spd)
                {
                    y_cnf = 1;
                    wk_key_joy2 |= 8;
                }
            }

            // The blocking check runs only when the player stands exactly on the KEY_DIR_16 grid.
            // easy_map_chk returning 0 for the neighbouring step removes that axis.
            if (wk_key_joy1 != 0 && (app.gchr_x[app.plyIdx] % KEY_DIR_16) == 0 && (app.gchr_y[app.plyIdx] % KEY_DIR_16) == 0)
            {
                if (GSYS.easy_map_chk(
                        app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], x_cnf, 0) == 0)
                {
                    wk_key_joy1 = 0;
                }
            }
            if (wk_key_joy2 != 0 && (app.gchr_x[app.plyIdx] % KEY_DIR_16) == 0 && (app.gchr_y[app.plyIdx] % KEY_DIR_16) == 0)
            {
                if (GSYS.easy_map_chk(
                        app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0, y_cnf) == 0)
                {
                    wk_key_joy2 = 0;
                }
            }
            // No usable axis, which covers arrival, a remainder below spd and both ways blocked,
            // so the target is cleared. The function then returns 0.
            if (wk_key_joy1 == 0 && wk_key_joy2 == 0)
            {
                ply_next_pos_init(app);
            }

            // The preferred axis wins when both axes have a bit. Example: spd 4, dx -20, dy 8 and
            // key_dir 0 returns 128.
            if ((app.ply_next_key_dir == 0) && (wk_key_joy1 != 0))
            {
                return (wk_key_joy1);
            }
            else if ((app.ply_next_key_dir == 1) && (wk_key_joy2 != 0))
            {
                return (wk_key_joy2);
            }

            if (wk_key_joy1 != 0)
            {
                return (wk_key_joy1);
            }
            if (wk_key_joy2 != 0)
            {
                return (wk_key_joy2);
            }
        }
        return (ret_joy);
    }
    /// <summary>
    /// Per-frame touch steering. It turns the touch into a target cell, refreshes the route, and
    /// fills mjoy only when no real input arrived. Real input cancels auto-walk with
    /// route_ctrl_init(1).
    /// </summary>
    private void touch_pos_chg_key(GameLib app, ref int mjoy, int spd)
    {
        int map_no;
        int touch_mon = -1, cx_4 = -1, cy_4 = -1;

        if (app.sys_save[KEY_DIR_14] == 1)
        {
            touch_pos_chg_key2(app, ref mjoy, spd);
            return;
        }

        Pnt.Point2D pnt = new Pnt.Point2D(0, 0);

        if (app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0 && app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0)
        {
            GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx] / KEY_DIR_16, app.gchr_y[app.plyIdx] / KEY_DIR_16);
        }
        app.ply_next_pos_key = 0;
        {
            // After a flick ends with no current touch, the last touch position is reused as a
            // tap.
            if (flick_end_flg != 0 && touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1)
            {
                touch_pos_x[0] = last_touch_pos_x[0];
                touch_pos_y[0] = last_touch_pos_y[0];
            }
        }

        // Runs for a plain tap that is not a flick, or when zoom has returned to 1 with a stored
        // zoom target. A new tap drops any stored zoom target.
        if ((layer_zoom[1] == 1f && zoom_tx != -1) || (touch_pos_x[0] != -1 && (flick_start_x[0] == -1)))
        {
            if (touch_pos_x[0] != -1 && (flick_start_x[0] == -1))
            {
                zoom_tx = zoom_ty = -1;
            }
            // The stored target is used only once zoom is back to exactly 1. The waits are cleared
            // so the route is queried this frame.
            if (zoom_tx != -1 && zoom_tx != 0)
            {
                if (layer_zoom[1] == 1f)
                {
                    cx_4 = zoom_tx;
                    cy_4 = zoom_ty;
                    zoom_tx = -1;
                    zoom_ty = -1;
                    app.ply_next_pos_set_wait = 0;
                    GSYS.route_key_wait = 0;
                }
            }
            else
            {
                // Undoes the zoom around the screen point (480, 320), adds the scroll and snaps to
                // 60-pixel cells. Example: touch x 600 at zoom 2 gives 120 / 2 + 480 = 540; with
                // scr_x 100 that is 640, snapped to 600.
                float x = touch_pos_x[0] - 480;
                float y = touch_pos_y[0] - 320;

                x = (x / (layer_zoom[1])) + 480;
                y = (y / (layer_zoom[1])) + 320;
                cx_4 = (((int)x + app.scr_x) / 60) * 60;
                cy_4 = (((int)y + app.scr_y) / 60) * 60;
                if (layer_zoom[1] != 1f)
                {
                    zoom_tx = cx_4;
                    zoom_ty = cy_4;
                }
            }

            // touch_mon classifies the tapped cell. It holds a box or character hit, or 1000 + a
            // warp index when map_no is below atrWlk[1]. It becomes -1 for character 1 while
            // scr_hensu[299] <= 0, and 9999 for a cell at or above atrWlk[1] when
            // scr_flg[KEY_DIR_23] is set.
            map_no = map_hit_get(app, app.plyIdx, cx_4 / 60, cy_4 / 60, 0);
            if (app.scr_flg[KEY_DIR_23] == 0)
            {
                touch_mon = chr_box_hit_chk(app, app.plyIdx, (short)((cx_4 / 60) * 60), (short)((cy_4 / 60) * 60));
                if (touch_mon == -1)
                {
                    touch_mon = chr_hit_chk(app, app.plyIdx, (short)((cx_4 / 60) * 60), (short)((cy_4 / 60) * 60), 0);
                    if (touch_mon < 0)
                    {
                        if ((map_no >= app.atrWlk[1]))
                        {
                            touch_mon = -1;
                        }
                        else
                        {
                            int worp_idx = gctrl_worp_idx_search(app, app.plyIdx, (short)((cx_4 / 60) * 60), (short)((cy_4 / 60) * 60));
                            if (worp_idx >= 0)
                            {
                                touch_mon = 1000 + worp_idx;
                            }
                        }
                    }
                    else if ((app.scr_hensu[299] <= 0) && (touch_mon == 1))
                    {
                        if ((map_no >= app.atrWlk[1]))
                        {
                            touch_mon = -1;
                        }
                        else
                        {
                            touch_mon = -1;
                        }
                    }
                }
            }
            else
            {
                if ((map_no >= app.atrWlk[1]))
                {
                    touch_mon = 9999;
                }
            }

            GSYS.next_map_old_set(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

            // The route is queried only when ply_next_pos_set_wait is 0 or less; afterwards it is
            // set to 8. A negative x from next_map_posi_get is negated, along with y, and used
            // without showing the marker. An immediate next step from next_map_posi_ctrl then
            // overrides it as -2.
            if (app.ply_next_pos_set_wait <= 0)
            {
                Pnt.Point2D pnt2 = new Pnt.Point2D(0, 0);
                pnt2 = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], cx_4, cy_4, touch_mon);
                if (pnt2.x != -1 && pnt2.y != -1
                    && app.ply_next_pos_wait == 0)
                {
                    if (pnt2.x < 0)
                    {
                        pnt2.x *= -1;
                        pnt2.y *= -1;
                        ply_next_pos_set(app, pnt2.x, pnt2.y, touch_mon);
                        app.ply_next_pos_disp_x = -1;
                        app.ply_next_pos_disp_y = -1;
                    }
                    else
                    {
                        ply_next_pos_set(app, pnt2.x, pnt2.y, touch_mon);
                    }
                    cx_4 = pnt2.x;
                    cy_4 = pnt2.y;

                    pnt = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                    if (pnt.x != -1)
                    {
                        ply_next_pos_set(app, pnt.x, pnt.y, -2);
                    }

                    app.ply_next_pos_wait = 0;
                    app.ply_next_pos_set_wait = 8;
                }
                else
                {
                    //経路なし
                    touch_pos_x[0] = touch_pos_y[0] = last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
                }
            }

            // A pending ply_next_pos_wait cancels the route and the tap.
            if (app.ply_next_pos_wait != 0)
            {
                GSYS.route_ctrl_init(0);
                touch_pos_x[0] = -1;
                touch_pos_y[0] = -1;
            }
        }
        // With no target while on the grid, or on reaching the target, the next route point is
        // fetched. It is set as -2 unless it is the current cell, and when the route is finished
        // -3 clears everything.
        if ((((app.ply_next_pos_x == -1) || (app.ply_next_pos_y == -1))
            && ((app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0) && (app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0)))
            || (app.ply_next_pos_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_y == app.gchr_y[app.plyIdx]))
        {
            pnt = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            if (pnt.x != -1)
            {
                if (pnt.x != (app.gchr_x[app.plyIdx] / KEY_DIR_16 * KEY_DIR_16) ||
                     pnt.y != (app.gchr_y[app.plyIdx] / KEY_DIR_16 * KEY_DIR_16))
                {
                    ply_next_pos_set(app, pnt.x, pnt.y, -2);
                }
            }
            else
            {
                ply_next_pos_set(app, pnt.x, pnt.y, -3);
            }


        }

        // Synthesised keys are used only when the caller passed no input and nothing is waiting.
        if (mjoy == 0 && app.ply_next_pos_wait == 0)
        {
            mjoy = ply_next_pos_key_get(app);
        }
        else if ((app.ply_next_pos_x != -1) || (app.ply_next_pos_y != -1))
        {
            ply_next_pos_init(app);
            GSYS.route_ctrl_init(1);
        }


        // With no target, the marker and talk id are cleared; otherwise the key used this frame is
        // recorded.
        if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
        {
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        }
        else
        {
            app.ply_next_pos_key = mjoy;
        }
    }
    /// <summary>
    /// Sets the target, the marker and the talk id directly, with no alignment, dominant axis or
    /// route lookup.
    /// </summary>
    private void ply_next_pos_set2(GameLib app, int x, int y, int talk_id)
    {
        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;

        app.ply_next_pos_disp_x = app.ply_next_pos_x;
        app.ply_next_pos_disp_y = app.ply_next_pos_y;
        app.ply_next_talk_id = (short)talk_id;
    }
    /// <summary>
    /// Shifts the target and the marker by the same offset, truncated to short. A -1 "no target"
    /// value is shifted like any other.
    /// </summary>
    private void ply_next_pos_add(GameLib app, int ofx, int ofy)
    {
        app.ply_next_pos_x += (short)ofx;
        app.ply_next_pos_y += (short)ofy;

        app.ply_next_pos_disp_x += (short)ofx;
        app.ply_next_pos_disp_y += (short)ofy;
    }
}
