/*
 * Keeps the map camera in step with the game and draws the map, the split views and image
 * patterns. scroll_base_pos_get and the scroll_base_x_get/scroll_base_y_get pair work out the
 * scroll origins in app (scr_x/scr_y and the mini-map's mini_scr_x/mini_scr_y). scr_map_write and
 * map_write_ex turn those pixel origins into a first cell plus a sub-cell pixel shift, then walk
 * the visible cells column by column. v2_ctrl_draw runs the draw once per view, and v2_scr_push
 * and v2_scr_pop copy each view's saved scroll state into and out of the shared app fields around
 * it. The image helpers load images and set img_type_tbl, which the draw_ptn family checks to
 * choose a sprite request or a 3D texture draw.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
    /// <summary>
    /// Moves the main scroll origin and the mini-map origin toward (xpos, ypos), but only once the
    /// point leaves a dead zone around each window's centre. The main window allows half a cell on
    /// both sides. The mini window allows half a cell on the positive side and a full cell on the
    /// negative side. Example with map_cel_size 60, scr_x 0 and a 960-pixel window: the centre is
    /// 480, so xpos 600 gives sa 120, which exceeds 30, and scr_x becomes 90. The new centre 570
    /// then leaves sa at 30, and the window stays put.
    /// </summary>
    void scroll_base_pos_get(GameLib app, int xpos, int ypos)
    {
        // sa is the signed distance from the window's current centre to the target; positive means
        // the target is right of (or below) the centre.
        int sa = xpos - (app.scr_x + app.scr_put_dot_size_x / 2);
        if (sa > app.map_cel_size / 2)
        {
            // Only the overshoot past the dead-zone edge is added, so the target ends up exactly
            // on that edge. The clamp keeps the window's right side from passing scr_max_x.
            app.scr_x += sa - app.map_cel_size / 2;
            if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
                app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
        }
        else
        {
            if (sa < -app.map_cel_size / 2)
            {
                // sa - -(half) is sa + half, so the window moves left by the overshoot: sa -100
                // with a half cell of 30 moves scr_x by -70. It is then clamped on both sides.
                app.scr_x += (sa - -(app.map_cel_size / 2));
                if (app.scr_x < app.scr_min_x)
                    app.scr_x = app.scr_min_x;
                else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
                    app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
            }
        }
        sa = ypos - (app.scr_y + app.scr_put_dot_size_y / 2);
        if (sa > app.map_cel_size / 2)
        {
            app.scr_y += sa - app.map_cel_size / 2;
            if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
                app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
        }
        else
        {
            if (sa < -app.map_cel_size / 2)
            {
                app.scr_y += (sa - -(app.map_cel_size / 2));
                if (app.scr_y < app.scr_min_y)
                    app.scr_y = app.scr_min_y;
                else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
                    app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
            }
        }
        // The same follow rule is applied to the mini-map window, which keeps its own origin and
        // its own window size.
        sa = xpos - (app.mini_scr_x + app.mini_scr_put_dot_size_x / 2);
        if (sa > app.map_cel_size / 2)
        {
            app.mini_scr_x += sa - app.map_cel_size / 2;
            if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
            {
                // When the map is narrower than the mini window, the origin snaps to scr_min_x and
                // the mini window width itself is cut to scr_max_x. This changes
                // mini_scr_put_dot_size_x for later calls.
                if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0)
                {
                    app.mini_scr_x = app.scr_min_x;
                    app.mini_scr_put_dot_size_x = app.scr_max_x;
                }
                else
                    app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
            }
        }
        else
        {
            // On the negative side the mini window waits for a full cell of overshoot before
            // moving, and then moves by sa + map_cel_size.
            if (sa < -app.map_cel_size)
            {
                app.mini_scr_x += (sa - -(app.map_cel_size));
                if (app.mini_scr_x < app.scr_min_x)
                    app.mini_scr_x = app.scr_min_x;
                else if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
                {
                    if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0)
                    {
                        app.mini_scr_x = app.scr_min_x;
                        app.mini_scr_put_dot_size_x = app.scr_max_x;
                    }
                    else
                        app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
                }
            }
        }
        // The vertical mini-map pass mirrors the horizontal one, including the shrink of
        // mini_scr_put_dot_size_y on a short map.
        sa = ypos - (app.mini_scr_y + app.mini_scr_put_dot_size_y / 2);
        if (sa > app.map_cel_size / 2)
        {
            app.mini_scr_y += sa - app.map_cel_size / 2;
            if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
            {
                if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0)
                {
                    app.mini_scr_y = app.scr_min_y;
                    app.mini_scr_put_dot_size_y = app.scr_max_y;
                }
                else
                    app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
            }
        }
        else
        {
            if (sa < -app.map_cel_size)
            {
                app.mini_scr_y += (sa - -(app.map_cel_size));
                if (app.mini_scr_y < app.scr_min_y)
                    app.mini_scr_y = app.scr_min_y;
                else if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
                {
                    if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0)
                    {
                        app.mini_scr_y = app.scr_min_y;
                        app.mini_scr_put_dot_size_y = app.scr_max_y;
                    }
                    else
                        app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
                }
            }
        }
    }
    /// <summary>
    /// Returns the scroll origin that centres a span of siz pixels starting at xpos within the
    /// view. Example: a 960-pixel view, siz 60 and xpos 1000 give xp = 1000 - 450 = 550. The result
    /// is clamped to the scroll limits unless scr_flg[63] is nonzero, in which case it can fall
    /// outside them.
    /// </summary>
    int scroll_base_x_get(GameLib app, int xpos, int siz)
    {
        int xp = xpos - (app.scr_put_dot_size_x - siz) / 2;
        if (app.scr_flg[63] == 0)
        {
            if (xp > app.scr_max_x - app.scr_put_dot_size_x)
                xp = app.scr_max_x - app.scr_put_dot_size_x;
            else
            {
                if (xp < app.scr_min_x)
                    xp = app.scr_min_x;
            }
        }
        return xp;
    }
    /// <summary>
    /// Vertical counterpart of scroll_base_x_get, using scr_put_dot_size_y and the y limits, and
    /// bypassed by the same scr_flg[63].
    /// </summary>
    int scroll_base_y_get(GameLib app, int ypos, int siz)
    {
        int yp = ypos - (app.scr_put_dot_size_y - siz) / 2;
        if (app.scr_flg[63] == 0)
        {
            if (yp > app.scr_max_y - app.scr_put_dot_size_y)
                yp = app.scr_max_y - app.scr_put_dot_size_y;
            else
            {
                if (yp < app.scr_min_y)
                    yp = app.scr_min_y;
            }
        }
        return yp;
    }
    /// <summary>
    /// Redraws the main map only when a rewrite is requested, on odd cptDrw frames, or when
    /// scr_flg[KEY_DIR_MAX] is set. It returns at once while no map is loaded (map_size_x 0).
    /// </summary>
    void scr_map_write(GameLib app)
    {
        int ofs_x;
        int ofs_y;
        int ofx;
        int ofy;
        if (app.map_size_x == 0)
            return;
        if (app.map_rewrite_flg != 0 || (app.cptDrw & 1) != 0 || app.scr_flg[KEY_DIR_MAX] != 0)
        {
            ofs_x = (app.map_put_size_x - app.scr_put_size_x) * app.map_cel_size >> 1;
            ofs_y = (app.map_put_size_y - app.scr_put_size_y) * app.map_cel_size >> 1;
            __setColor(app, 0);
            // The origin is clamped here so that map_write never reads cells outside the scroll
            // range, whatever the scroll code left behind.
            if (app.scr_x < app.scr_min_x) app.scr_x = app.scr_min_x;
            else if (app.scr_x > (app.scr_max_x - app.scr_put_dot_size_x)) app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
            if (app.scr_y < app.scr_min_y) app.scr_y = app.scr_min_y;
            else if (app.scr_y > (app.scr_max_y - app.scr_put_dot_size_y)) app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
            ofx = ofy = 0;
            // For shake effects, the index cycles through six shake_pos_tbl entries. Effect mode 7
            // counts from the effect's elapsed time; otherwise a background shake uses sysTim. The
            // 960x640 area is filled with colour 0 before the shifted map is drawn on top.
            if (app.efe_draw_flg == 7 && app.efe_draw_time > 1)
            {
                int shake_idx = (app.efe_draw_st_time - app.efe_draw_time) % 6;
                ofx = shake_pos_tbl[shake_idx][0];
                ofy = shake_pos_tbl[shake_idx][1];
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
            }
            else
            {
                if (shared_data.back_shake != 0)
                {
                    int shake_idx = app.sysTim % 6;
                    ofx = shake_pos_tbl[shake_idx][0];
                    ofy = shake_pos_tbl[shake_idx][1];
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                }
            }
            // Passes the first visible cell rather than pixels: scr_x 150 with 60-pixel cells is
            // column 2. The 30-pixel remainder is applied inside map_write through scr_x %
            // map_cel_size.
            map_write(app, app.map_rewrite_flg, app.scr_x / app.map_cel_size, app.scr_y / app.map_cel_size, app.scr_put_size_x, app.scr_put_size_y, ofx, ofy);
        }
    }
    /// <summary>
    /// Draws the cell range starting at (sx, sy). With sml 0 it draws map_data tile images. With
    /// any other sml it draws a colour-coded collision view as small filled rectangles. Both paths
    /// finish by sorting and sending the queued sprite requests.
    /// </summary>
    void map_write(GameLib app, int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy, int sml = 0 /*ミニマップか通常マップか*/)
    {
        int lxp;
        int lyp;
        int lp_x, lp_y, q, p;
        int[] adrs_tbl = new int[3];
        int n;
        int ti;
        int ln;
        if (app.map_size_x == 0)
            return;
        if (screen_shot_timer > 0)
            fillRectRGB(0, 0, 960, 640, -1, -1, 1);
        ti = -1;
        // One extra row or column is drawn unless the range already reaches the map edge. The
        // sub-cell shift usually leaves part of a further cell visible.
        if (sx < app.map_size_x - app.scr_put_size_x) sizex++;
        if (sy < app.map_size_y - app.scr_put_size_y) sizey++;
        int last_x, last_y;
        last_x = sx + sizex;
        last_y = sy + sizey;
        if (sml == 0)
        {
            // This is the screen pixel of the first cell's top-left corner. Example: scr_ofs_x 0,
            // scr_x 150 and 60-pixel cells give -30 (before the other offsets), so the first
            // column is half off the left side.
            lxp = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx;
            lyp = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
            lxp = lxp - screen_ofx;
            lyp = lyp - screen_ofy;
        }
        else
        {
            lxp = KEY_ALL_WORK_IDX;
            lyp = KEY_DIR_26;
        }
        int tmp_lxp = lxp;
        int tmp_lyp = lyp;
        __setColor(app, 0);
        // n is an animation frame from 0 to 3 that advances every 16 sysTim ticks. It picks the
        // offset for animated tiles below.
        n = ((app.sysTim >> 4) & 3);
        ln = ((app.sysTim >> 3) & 2) >> 1;
        p = ((int)(app.sysTim / 3) & 1);
        set_tex_pofs(0.5f);
        if (sml == 0)
        {
            int size_x = app.map_cel_size;
            int size_y = app.map_cel_size;
            if (drawAtPointMapBuff_Write_id_init() != false)
            {
                // Columns form the outer loop, so lyp is reset to the top row at the start of each
                // column.
                for (lp_x = sx; lp_x < last_x; lp_x++)
                {
                    lyp = tmp_lyp;
                    for (lp_y = sy; lp_y < last_y; lp_y++)
                    {
                        // Only the low byte of a map_data entry is the tile number. 0xff marks a
                        // cell with no tile, which is drawn with ti (-1).
                        q = app.map_data[lp_x][lp_y] & 0xff;
                        if (q < 0xff)
                        {
                            if (app.scr_hensu[299] <= 0)
                            {
                                // Tiles numbered from KEY_DIR_23 to KEY_DIR_SHARP are shifted by
                                // map_sea_ofs_tbl[0][n] to animate them. This happens only while
                                // scr_hensu[299] is not positive.
                                if (q >= KEY_DIR_23 && q <= KEY_DIR_SHARP)
                                    id_drawImageNum(app, q + map_sea_ofs_tbl[0][n], lxp + ofx, lyp + ofy);
                                else
                                    id_drawImageNum(app, q, lxp + ofx, lyp + ofy);
                            }
                            else
                            {
                                if (adrs_tbl[0] != -1)
                                    id_drawImageNum(app, q, lxp + ofx, lyp + ofy);
                                else
                                    id_drawImageNum(app, q, lxp + ofx, lyp + ofy);
                            }
                        }
                        else
                        {
                            id_drawImageNum(app, ti, lxp + ofx, lyp + ofy);
                        }
                        lyp += size_y;
                    }
                    lxp += size_x;
                }
                drawAtPointMapBuff_Write_id_end();
            }
        }
        else
        {
            // The collision view samples each cell at 2x2 points. Cell coordinates are doubled,
            // and each sample is taken 30 map pixels apart. Each sample becomes a rectangle
            // map_cel_size / 60 pixels wide.
            int size_x = app.map_cel_size / 60;
            int size_y = app.map_cel_size / 60;
            int cnt = 0;
            sx <<= 1;
            last_x <<= 1;
            sy <<= 1;
            last_y <<= 1;
            for (lp_x = sx; lp_x < last_x; lp_x++)
            {
                lyp = tmp_lyp;
                for (lp_y = sy; lp_y < last_y; lp_y++)
                {
                    // A land_hit_chk4_sub result of 9 is drawn white, 0 is drawn green (0x00ff00)
                    // and anything else dark grey. A map_ex_data low-16-bit value of 283 forces
                    // the green case.
                    int n2 = land_hit_chk4_sub(app, app.plyIdx, lp_x * 30, lp_y * 30);
                    if ((app.map_ex_data[lp_x * 30 / 60][lp_y * 30 / 60] & 0xffff) == 283)
                        n2 = 0;
                    if (n2 == 9)
                    {
                        __setColor(app, 0xffffff);
                        _fillRect(lxp, lyp, size_x, size_y);
                    }
                    else if (n2 == 0)
                    {
                        __setColor(app, 0xff << 8);
                        _fillRect(lxp, lyp, size_x, size_y);
                    }
                    else
                    {
                        __setColor(app, 0x101010);
                        _fillRect(lxp, lyp, size_x, size_y);
                    }
                    cnt++;
                    // After 10000 rectangles the pending requests are flushed and the 2D request
                    // layer is restarted, which keeps one batch bounded on large maps.
                    if (cnt >= 0x2710)
                    {
                        req_flush(1);
                        g2d_req_init(layer_zoom[cam_layer]);
                        cnt = 0;
                    }
                    lyp += size_y;
                }
                lxp += size_x;
            }
        }
        // The texture batch is closed and the half-pixel texture offset set before the loops is
        // reset. Then requests 0 to spr_req_cnt are sorted and sent.
        tex_req_end();
        set_tex_pofs(0);
        SprReqSort(0, shared_data.spr_req_cnt);
        SprReqTrans(0, shared_data.spr_req_cnt, 0);
    }
    /// <summary>
    /// Draws the map_ex_data overlay layer over the visible cells, using the same first-cell,
    /// extra-column and sub-cell pixel rules as map_write. It also applies the same shake offsets,
    /// but does not clear the screen first.
    /// </summary>
    void map_write_ex(GameLib app)
    {
        int lxp;
        int lyp;
        int base_y;
        int last_x, last_y;
        int p, q;
        int lp_x, lp_y;
        int sx = app.scr_x / app.map_cel_size;
        int sy = app.scr_y / app.map_cel_size;
        int sizex = app.scr_put_size_x;
        int sizey = app.scr_put_size_y;
        int ofx = 0;
        int ofy = 0;
        if (app.efe_draw_flg == 7 && app.efe_draw_time > 1)
        {
            int shake_idx = (app.efe_draw_st_time - app.efe_draw_time) % 6;
            ofx = shake_pos_tbl[shake_idx][0];
            ofy = shake_pos_tbl[shake_idx][1];
        }
        else
        {
            if (shared_data.back_shake != 0)
            {
                int shake_idx = app.sysTim % 6;
                ofx = shake_pos_tbl[shake_idx][0];
                ofy = shake_pos_tbl[shake_idx][1];
            }
        }
        // The shake offsets above are worked out even when no map is loaded. Drawing stops here in
        // that case.
        if (app.map_size_x == 0)
            return;
        if (sx < app.map_size_x - app.scr_put_size_x) sizex++;
        if (sy < app.map_size_y - app.scr_put_size_y) sizey++;
        last_x = sx + sizex;
        last_y = sy + sizey;
        lxp = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
        lyp = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy - screen_ofy;
        base_y = lyp;
        // The overlay texture handle is taken from all_img[KEY_DIR_15] without its top bit. It is
        // passed to spr_req_font_set with bit 0x8000 set.
        shared_data.map_write_texture = shared_data.all_img[KEY_DIR_15] & 0x7fff;
        spr_req_font_set(shared_data.map_write_texture | 0x8000);
        set_tex_pofs(0.5f);
        tex_req_start(shared_data.map_write_texture);
        for (lp_x = sx; lp_x < last_x; lp_x++)
        {
            lyp = base_y;
            for (lp_y = sy; lp_y < last_y; lp_y++)
            {
                if ((app.map_ex_data[lp_x][lp_y] & 0xff) != 0xff)
                {
                    // The low 6 bits choose one of 64 patterns starting at 1406, so q runs from
                    // 1406 to 1469. p = q * 4 addresses that pattern's four all_ptn entries (x, y,
                    // width, height), each masked to 16 bits.
                    q = 1406 + (app.map_ex_data[lp_x][lp_y] & 0x3f);
                    p = q * 4;
                    // A pattern is drawn only when its all_idx entry is below 77. Cells whose low
                    // byte is 0xff have no overlay.
                    if (app.all_idx[q] < 77)
                    {
                        drawAtPointMapBuff_Write(shared_data.map_write_texture, lxp + ofx, lyp + ofy, app.all_ptn[p] & 0xffff, app.all_ptn[p + 1] & 0xffff, app.all_ptn[p + 2] & 0xffff, app.all_ptn[p + 3] & 0xffff, 1);
                    }
                }
                lyp += app.map_cel_size;
            }
            lxp += app.map_cel_size;
        }
        tex_req_end();
        set_tex_pofs(0.0f);
    }
    /// <summary>
    /// Draws every active view, from the highest index down to 0. For each view it loads that
    /// view's scroll state, follows its character when a rewrite is pending, draws the map below
    /// and above the characters, then speech balloons. Afterwards it draws the mini-map and, with
    /// two views, a divider line.
    /// </summary>
    void v2_ctrl_draw(GameLib app)
    {
        int lp2;
        for (lp2 = app.scr_hensu[290]; lp2 >= 0; lp2--)
        {
            app.v2_scr_idx = lp2;
            app.v2_scr_chr = app.scr_hensu[291 + lp2];
            gctrl_v2_scr_push(app, lp2);
            // The normal put width is saved here. It is swapped for map_stop_err_sizex while
            // scroll limits are narrower than the map, and restored after the view is drawn.
            int put_size_x = app.map_put_size_x;
            if (app.map_stop_err_flg != 0)
            {
                app.map_put_size_x = app.map_stop_err_sizex;
                app.scr_put_size_x = app.map_stop_err_sizex;
                app.scr_put_dot_size_x = app.map_stop_err_sizex * app.map_cel_size;
            }
            if (app.map_rewrite_flg != 0)
            {
                // A scr_tobi_flg of 2 skips one follow step and is then cleared, so the camera
                // follows the character again from the next frame.
                if (app.scr_tobi_flg == 0)
                {
                    gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
                }
                else if (app.scr_tobi_flg == 2)
                {
                    app.scr_tobi_flg = 0;
                }
            }
            // The map is drawn in two passes with char_disp in between, so characters appear
            // between the layer-0 and layer-1 map drawing.
            gctrl_scr_map_write(app, app.v2_scr_ofs_x[lp2], app.v2_scr_ofs_y[lp2], 0);
            char_disp(app);
            gctrl_scr_map_write(app, app.v2_scr_ofs_x[lp2], app.v2_scr_ofs_y[lp2], 1);
            fukidasi_draw(app);
            // When the view is held at a scroll limit, the part of the 960x640 screen beyond the
            // map's right edge, or before its left edge, is filled with colour 0.
            if(app.scr_hensu[299] > 0 && app.scr_stop_cnt > 0)
            {
                __setColor(app, 0);
                if(app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x)
                {
                    int sa = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x;
                    int sb = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
                    _fillRect(sa, sb, 960 - sa, 640);
                }
                if(app.scr_x <= app.scr_min_x)
                {
                    int sa = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx;
                    int sb = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
                    if (sa > 0)
                        _fillRect(0, sb, sa, 640);
                }
            }
            if(app.map_stop_err_flg == 1)
            {
                __setColor(app, 0);
            }
            else
            {
                if(app.map_stop_err_flg == 2)
                {
                    __setColor(app, 0);
                }
            }
            if (app.map_stop_err_flg != 0)
            {
                app.map_put_size_x = (short)put_size_x;
                app.scr_put_size_x = put_size_x;
                app.scr_put_dot_size_x = put_size_x * app.map_cel_size;
            }
            gctrl_v2_scr_pop(app, lp2);
        }
        // In the condition below, && binds tighter than ||. So any of the four listed scr_hensu[3]
        // values enables the mini-map even while the screen is locked or a message is waiting.
        if (app.scr_flg[KEY_DIR_MAX] == 0 || app.gamPha != KEY_DIR_SC_DN) {
            if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 || (app.scr_hensu[3] == KEY_DIR_25 || app.scr_hensu[3] == KEY_DIR_26 || app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13)) {
                // With two views, the mini-map is drawn only inside the view whose followed
                // character is plyIdx, using that view's mini scroll state.
                if (app.scr_hensu[290] > 0) {
                    int view_idx = app.scr_hensu[290];
                    while (view_idx >= 0) {
                        app.v2_scr_idx = view_idx;
                        app.v2_scr_chr = app.scr_hensu[291 + view_idx];
                        v2_scr_push(app, view_idx);
                        if (app.v2_scr_chr == app.plyIdx) {
                            mini_map_draw(app);
                        }
                        v2_scr_pop(app, view_idx);
                        view_idx--;
                    }
                } else {
                    mini_map_draw(app);
                }
            }
        }
        // With two views, a 2-pixel white divider is drawn, centred on view 1's left edge and
        // running its full height.
        if (app.scr_hensu[290] != 0)
        {
            __setColor(app, 0xffffff);
            _fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
        }
    }
    /// <summary>
    /// Stores only the low bit of cnt, so scr_hensu[290] is always 0 or 1. It holds the highest
    /// view index, not the number of views.
    /// </summary>
    void v2_scr_cnt_set(GameLib app, int cnt)
    {
        app.scr_hensu[290] = ((short)(cnt & 1));
    }
    /// <summary>
    /// Copies view idx's saved scroll, limit, size and offset values into the shared app fields
    /// that the scroll and draw code reads. It must be paired with v2_scr_pop for the same idx, or
    /// any scroll changes made while drawing are lost.
    /// </summary>
    void v2_scr_push(GameLib app, int idx)
    {
        app.scr_x = app.v2_scr_x[idx];
        app.scr_y = app.v2_scr_y[idx];
        app.scr_min_x = app.v2_scr_min_x[idx];
        app.scr_min_y = app.v2_scr_min_y[idx];
        app.scr_max_x = app.v2_scr_max_x[idx];
        app.scr_max_y = app.v2_scr_max_y[idx];
        app.scr_put_size_x = app.v2_scr_put_size_x[idx];
        app.scr_put_size_y = app.v2_scr_put_size_y[idx];
        app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
        app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
        app.scr_ofs_x = app.v2_scr_ofs_x[idx];
        app.scr_ofs_y = app.v2_scr_ofs_y[idx];
        app.mini_scr_x = app.v2_mini_scr_x[idx];
        app.mini_scr_y = app.v2_mini_scr_y[idx];
        app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
        app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
        app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
        app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
    }
    /// <summary>
    /// Writes the shared scroll fields back into view idx's slots, keeping whatever the follow
    /// logic changed during that view's draw.
    /// </summary>
    void v2_scr_pop(GameLib app, int idx)
    {
        app.v2_scr_x[idx] = app.scr_x;
        app.v2_scr_y[idx] = app.scr_y;
        app.v2_scr_min_x[idx] = app.scr_min_x;
        app.v2_scr_min_y[idx] = app.scr_min_y;
        app.v2_scr_max_x[idx] = app.scr_max_x;
        app.v2_scr_max_y[idx] = app.scr_max_y;
        app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
        app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
        app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
        app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
        app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
        app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
        app.v2_mini_scr_x[idx] = app.mini_scr_x;
        app.v2_mini_scr_y[idx] = app.mini_scr_y;
        app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
        app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
    }
    /// <summary>
    /// Sets the scroll limits for view idx. All-zero limits mean no restriction. When the allowed
    /// width is narrower than the full map window, map_stop_err_flg becomes 2, or 1 if min_x is
    /// nonzero, and the map is shifted to centre it. Example: a 16-cell window of 60-pixel cells
    /// (960 pixels) with limits 0 to 600 gives map_stop_err_ofx 180. These flags are shared by all
    /// views.
    /// </summary>
    void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
    {
        app.map_stop_err_flg = 0;
        app.map_stop_err_ofx = 0;
        if(!(min_x == 0 && max_x == 0 && min_y == 0 && max_y == 0))
        {
            if(max_x - min_x < app.map_put_size_x * app.map_cel_size)
            {
                app.map_stop_err_flg = 2;
                // The substitute put width is screen_width divided by 60, rounded up: 961 pixels
                // gives 17 cells.
                app.map_stop_err_sizex = (short)((screen_width + 59) / 60);
                app.map_stop_err_ofx = (short)((app.map_put_size_x * app.map_cel_size - (max_x - min_x)) / 2);
                if (min_x != 0)
                    app.map_stop_err_flg = 1;
            }
        }
        app.v2_scr_min_x[idx] = min_x;
        app.v2_scr_min_y[idx] = min_y;
        app.v2_scr_max_x[idx] = max_x;
        app.v2_scr_max_y[idx] = max_y;
    }
    /// <summary>
    /// Sets up view idx to follow character chr. The main and mini windows both start at the
    /// character's position, with the given screen offset and put size in cells. Pixel sizes come
    /// from multiplying by map_cel_size.
    /// </summary>
    void v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y)
    {
        app.scr_hensu[291 + idx] = ((short)chr);
        app.v2_scr_x[idx] = (app.gchr_x[chr]);
        app.v2_scr_y[idx] = (app.gchr_y[chr]);
        app.v2_scr_put_size_x[idx] = (put_x);
        app.v2_scr_put_size_y[idx] = (put_y);
        app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
        app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
        app.v2_scr_ofs_x[idx] = ofs_x;
        app.v2_scr_ofs_y[idx] = ofs_y;
        app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
        app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
        app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
        app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;
    }
    /// <summary>
    /// Returns the first view whose area overlaps character chr's box, or -1 if none does. Each
    /// view's area is stretched one cell further up and left. Example: with 60-pixel cells and a
    /// view starting at x 600, a character at x 560 that is 20 wide still matches, because 580 &gt;
    /// 540.
    /// </summary>
    int v2_chr_view_idx_area_get(GameLib app, int chr)
    {
        int i;
        int ans = app.gchr_x[chr];
        int yp = app.gchr_y[chr];
        int xs = app.gchr_atr_size_x[chr];
        int ys = app.gchr_atr_size_y[chr];

        for(i = 0; i <= app.scr_hensu[290]; i++)
        {
            if(ans + xs > (app.v2_scr_x[i] - app.map_cel_size) && ans < (app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i]))
            {
                if (yp + ys > (app.v2_scr_y[i] - app.map_cel_size) && yp < (app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i]))
                    return i;
            }
        }
        return -1;
    }
    void char_view_change(GameLib app, int num)
    {
        gctrl_char_view_change(app, num);
    }
    /// <summary>
    /// Returns the view that follows chr: 0 for the first view, or 1 for the second when two views
    /// are active. It returns -1 otherwise.
    /// </summary>
    int v2_chr_view_chk(GameLib app, int chr)
    {
        if (app.scr_hensu[291] == chr)
            return 0;
        if (app.scr_hensu[290] == 1)
        {
            if (app.scr_hensu[292] == chr)
                return 1;
        }
        return -1;
    }
    void image_ptn_set(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
    }
    void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        // The file name is name plus an underscore and num padded to three digits: "bg" and 7 give
        // "bg_007". cut_cen_data_flg decides whether 1 or 0 is passed to the loader.
        string sa = string.Format("{0}_{1:D3}", name, num);
        if (app.cut_cen_data_flg)
            java_image_ptn_set_file(app, sa, imgIdx, ptnTbl, ptnIdx, pal, 1);
        else
            java_image_ptn_set_file(app, sa, imgIdx, ptnTbl, ptnIdx, pal, 0);
        // Type 1 makes draw_ptn_sub use the sprite request path for patterns in this image.
        app.img_type_tbl[imgIdx] = 1;
    }
    void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        string sa = string.Format("{0}_{1:D3}", name, num);
        if (app.cut_cen_data_flg)
            java_image_ptn_set_file_png(app, sa, imgIdx, ptnTbl, ptnIdx, pal, 1);
        else
            java_image_ptn_set_file_png(app, sa, imgIdx, ptnTbl, ptnIdx, pal, 0);
        app.img_type_tbl[imgIdx] = 1;
    }
    /// <summary>
    /// Marks the slot as type 1 only when java_image_set did not return -1, and passes the loader's
    /// result through unchanged.
    /// </summary>
    int image_set(GameLib app, sbyte[] buf, int imgIdx, int size)
    {
        int ans = java_image_set(buf, imgIdx, size);
        if (ans != -1)
        {
            app.img_type_tbl[imgIdx] = 1;
            return ans;
        }
        return -1;
    }
    /// <summary>
    /// Returns the loaded handle from all_img, or -1 if the load left the slot empty. In that case
    /// the type is left unchanged.
    /// </summary>
    int image_set_png(GameLib app, string name, int imgIdx)
    {
        java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
        if(shared_data.all_img[imgIdx] != -1)
        {
            app.img_type_tbl[imgIdx] = 1;
        }
        return shared_data.all_img[imgIdx];
    }
    /// <summary>
    /// Clearing the type to 0 makes draw_ptn_sub and draw_ptn_sub_rgb draw nothing for patterns in
    /// this slot.
    /// </summary>
    void image_delete(GameLib app, int imgIdx)
    {
        Iimage_free(imgIdx);
        app.img_type_tbl[imgIdx] = 0;
    }
    /// <summary>
    /// A get_size_flg of 0 returns the width. Any other value returns the height.
    /// </summary>
    int get_image_size(GameLib app, int imgIdx, int get_size_flg)
    {
        int ans = 0;
        if (get_size_flg == 0)
        {
            ans = Iget_image_width(shared_data.all_img[imgIdx]);
        }
        else
            ans = Iget_image_height(shared_data.all_img[imgIdx]);
        return ans;
    }
    int chk_use_image(GameLib app, int imgIdx)
    {
        int ans = 0;
        if(shared_data.all_img[imgIdx] != -1)
        {
            ans = 1;
        }
        return ans;
    }
    int tex_image_set(GameLib app, sbyte[] buff, int texIdx, int size)
    {
        return 0;
    }
    /// <summary>
    /// Draws the pattern's rectangle from image slot img at the same zoom on both axes. Nothing is
    /// drawn if the slot is empty (-1).
    /// </summary>
    void draw_ptn_sub_old(GameLib app, int ptn, int x, int y, int img, int zoom)
    {
        if(shared_data.all_img[img] != -1)
        {
            int ptnsp = ptn * 4;
            int ptnx = app.all_ptn[ptnsp];
            int ptny = app.all_ptn[ptnsp + 1];
            int ptnw = app.all_ptn[ptnsp + 2];
            int ptnh = app.all_ptn[ptnsp + 3];
            SprReq(shared_data.all_img[img], x, y, ptnx, ptny, ptnw, ptnh, 0, 0, zoom, zoom, 0, -1, 0);
        }
    }
    void draw_ptn(GameLib app, int ptn, int x, int y)
    {
        draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
    }
    /// <summary>
    /// Draws pattern ptn from the image that all_idx maps it to. For type 1 it sends a sprite
    /// request, turning trans_mode into a rotation and flip and alpha_flg into blend settings. For
    /// type 2 it draws a 3D texture, which ignores scale and trans_mode.
    /// </summary>
    void draw_ptn_sub(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg)
    {
        int ptnsp, rot_flg;
        int alpha_tbl = 0;
        int alpha2 = 100;
        if(app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            ptnsp = ptn * 4;
            rot_flg = 0;
            // Modes 1 to 3 rotate by 90, 180 or 270 degrees, and modes 5 to 7 do the same with the
            // flip flag set. Mode 4 only flips. Any other mode draws the pattern unchanged.
            switch(app.trans_mode)
            {
                case 1:
                    rot_flg = 90;
                    break;
                case 5:
                    rot_flg = 90;
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 2:
                    rot_flg = 180;
                    break;
                case 6:
                    rot_flg = 180;
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 3:
                    rot_flg = 270;
                    break;
                case 7:
                    rot_flg = 270;
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 4:
                    shared_data.sprite_hanten_flg = 1;
                    break;
            }
            // alpha_flg 2 and 4 select blend values 4096 and 8192. A value of 1 uses
            // KEY_DIR_ANA_ALL as alpha, and 5 uses draw_req_alpha. Other values keep full alpha
            // (100) and no blend.
            if (alpha_flg == 2)
                alpha_tbl = 4096;
            else
            {
                if (alpha_flg == 1)
                    alpha2 = KEY_DIR_ANA_ALL;
                else
                {
                    if (alpha_flg == 4)
                        alpha_tbl = 8192;
                    else
                    {
                        if (alpha_flg == 5)
                            alpha2 = app.draw_req_alpha;
                    }
                }
            }
            SprReqSub(shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[ptnsp], app.all_ptn[ptnsp + 1], app.all_ptn[ptnsp + 2], app.all_ptn[ptnsp + 3], 0, 0, scalex, scaley, rot_flg, -1, alpha_tbl, alpha2, 100);
            // The flip flag is shared, so it is cleared straight after the request to keep it from
            // affecting the next sprite.
            shared_data.sprite_hanten_flg = 0;
        }
        else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
        }
    }
    /// <summary>
    /// Same as draw_ptn_sub, but tints the sprite with rgb. It passes scale as a factor, so 100
    /// becomes 1.0f.
    /// </summary>
    void draw_ptn_sub_rgb(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg, int rgb)
    {
        int ptnsp, rot_flg;
        int alpha_tbl = 0;
        int alpha2 = 100;
        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            ptnsp = ptn * 4;
            rot_flg = 0;
            switch (app.trans_mode)
            {
                case 1:
                    rot_flg = 90;
                    break;
                case 5:
                    rot_flg = 90;
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 2:
                    rot_flg = 180;
                    break;
                case 6:
                    rot_flg = 180;
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 3:
                    rot_flg = 270;
                    break;
                case 7:
                    rot_flg = 270;
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 4:
                    shared_data.sprite_hanten_flg = 1;
                    break;
            }
            if (alpha_flg == 2)
                alpha_tbl = 4096;
            else
            {
                if (alpha_flg == 1)
                    alpha2 = KEY_DIR_ANA_ALL;
                else
                {
                    if (alpha_flg == 4)
                        alpha_tbl = 8192;
                    else
                    {
                        if (alpha_flg == 5)
                            alpha2 = app.draw_req_alpha;
                    }
                }
            }
            SprReqSubRGB(shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[ptnsp], app.all_ptn[ptnsp + 1], app.all_ptn[ptnsp + 2], app.all_ptn[ptnsp + 3], 0, 0, scalex / 100.0f, scaley / 100.0f, rot_flg, -1, alpha_tbl, alpha2, rgb);
            shared_data.sprite_hanten_flg = 0;
        }
        else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
        }
    }
    /// <summary>
    /// Draws the part of the pattern at (x, y) that lies inside the clip rectangle. The clip is
    /// first cut to the pattern's own bounds. Example: pattern x 100 and width 50 with clip cx 90
    /// and width 40 becomes cx 100 and width 30.
    /// </summary>
    void draw_ptn_clip(GameLib app, int ptn, int x, int y, int cx, int cy, int cwh, int cht)
    {
        int sa = ptn * 4;
        if (cx < x)
        {
            cwh -= (x - cx);
            cx = x;
        }
        if (cy < y)
        {
            cht -= (y - cy);
            cy = y;
        }
        if (cx + cwh > x + (app.all_ptn[sa + 2] & 0xffff))
        {
            cwh -= (cx + cwh - (x + (app.all_ptn[sa + 2] & 0xffff)));
        }
        if (cy + cht > y + (app.all_ptn[sa + 3] & 0xffff))
        {
            cht -= (cy + cht - (y + (app.all_ptn[sa + 3] & 0xffff)));
        }
        // Type 2 images are clipped by the 3D texture path. All others go through
        // IdrawImageNumCut.
        if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            drawTex3D_img_sub(app, app.all_idx[ptn], ptn, x, y, 0, 0, 100, cx, cy, cwh, cht);
        }
        else
            IdrawImageNumCut(app.all_idx[ptn], cx, cy, app.all_ptn[sa], app.all_ptn[sa + 1], cwh, cht);
    }
    /// <summary>
    /// Moves x left by half the scaled pattern width so that x becomes the horizontal centre: width
    /// 80 at scale 150 moves it by 60. y is used unchanged.
    /// </summary>
    void draw_ptn_center(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha, int rgb_alpha)
    {
        int sa = ptn * 4;
        x = x - (((app.all_ptn[sa + 2] & 0xffff) * scalex) / 100 / 2);
        draw_ptn_sub2(app, ptn, x, y, scalex, scaley, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
    }
}
