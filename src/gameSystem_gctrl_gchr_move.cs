/*
 * Per-character movement for the partial gameSystem class, working on the GameLib arrays indexed
 * by character number (gchr_x, gchr_y, gchr_flg and the rest). gctrl_gchr_move takes a direction
 * code, a distance and a speed, snaps the target onto a grid of 60 / cel_move_cnt units and tests
 * it with mov_hit_chk and chr_nuru_move_chk. It then either stores the target in gchr_object_x/y
 * and hands it to gctrl_gchr_move_add, or handles the blocked move by turning, stepping, counting,
 * jumping, pushing or starting an event. The *_oriru_chk helpers read map_data_put and map_ex_data
 * at 60-unit cells, clearing scr_flg[23] around land_hit_chk and restoring it afterwards. The
 * kakoi_* helpers keep a list of character numbers, reset by kakoi_init and appended by kakoi_req,
 * whose rectangles kakoi_hit_chk and kakoi_wlk_chk test.
 */
using UnityEngine;

public partial class gameSystem
{
    //***************************************************************************/
    // 共通関数
    //***************************************************************************/
    private int ship_oriru_chk(GameLib app)
    {
        // ship_chk_cancel stays at 1 while the checks below run and is set back to 0 just before
        // returning, so every call in between sees it set. The result is 1 only when the cell
        // ahead is land, holds no blocking character and its tile value is outside the table.
        app.ship_chk_cancel = 1;
        int ii = 0;
        int i, t_id, px, py;
        t_id = app.plyIdx;
        // The point tested is one full 60-unit cell ahead of the player in its facing direction;
        // axis 0 gives x and axis 1 gives y.
        px = muki_pos_get(app, 0, app.gchr_x[t_id], app.gchr_muki[t_id], 60);
        py = muki_pos_get(app, 1, app.gchr_y[t_id], app.gchr_muki[t_id], 60);
        if (land_hit_chk(app, t_id, px, py) != 0)
        {
            // A negative index means no character was found there. A character of type 11 is
            // treated the same as an empty cell.
            i = chr_idx_search(app, t_id, (short)px, (short)py, 1);
            if (i < 0 || app.gchr_char_type[i] == 11)
            {
                int ay;
                int[,,] oriru_inf_tbl = new int[,,]{
                {{0,59,59}}//歩いて折れる
                };
                // ii is set to 1 and then cleared again if the tile matches a row whose first
                // entry is 0. With the single row here, only a tile value of exactly 59 gives 0;
                // for example, a cell value of 0x1003B masks to 59.
                ii = 1;
                // Cell indices come from integer division by 60, and only the low 16 bits of the
                // map word are compared.
                ay = app.map_data_put[px / 60][py / 60] & 0xffff;
                for (i = 0; i < oriru_inf_tbl.GetLength(0); i++)
                {
                    if (oriru_inf_tbl[i, 0, 0] == 0 && ay >= oriru_inf_tbl[i, 0, 1] && ay <= oriru_inf_tbl[i, 0, 2])
                    {
                        ii = 0;
                        break;
                    }
                }
            }
        }
        app.ship_chk_cancel = 0;
        return ii;
    }

    /// <summary>
    /// Returns 1 only when all of these hold: land_hit_chk is nonzero, chr_hit_chk2 and talk_chk
    /// both return -1, the cell's low 16 map bits fall in one of the table ranges, and map_ex_data
    /// for that cell is -1. Otherwise it returns 0. The value of mode matters only when it is 2.
    /// </summary>
    private int airship_oriru_chk(GameLib app, int mode)
    {
        int fly = 0;
        short px, py;
        int f,cx,cy, i;
        sbyte save_key_val;
        int[,,] oriru_inf_tbl = new int[,,] {
		{{0,22,47}},
		{{0,49,49}},
		{{0,51,52}},
		{{0,54,54}}
    };
        // scr_flg[23] is saved and restored right after land_hit_chk, so callers and the later
        // checks see the original value.
        save_key_val = app.scr_flg[23];
        app.scr_flg[23] = 0; // 乗り物着地チェック時はマップ乗り物取得しない
        px = app.gchr_x[app.plyIdx];
        py = app.gchr_y[app.plyIdx];
        if (mode == 2)
        {
            // Mode 2 tests the cell origin under the player's centre instead of its top-left
            // point. For example, x 130 with width 60 gives (130 + 30) / 60 * 60 = 120.
            px = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
            py = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
        }
        f = land_hit_chk(app, app.plyIdx, px, py);
        app.scr_flg[23] = save_key_val;
        if (f != 0 && chr_hit_chk2(app, app.plyIdx, px, py) == -1)
        {
            if (talk_chk(app, app.plyIdx, px, py, app.gchr_move_muki[app.plyIdx], 0) == -1)
            {
                cx = px / 60;
                cy = py / 60;
                f = app.map_data_put[cx][cy] & 0xffff;
                // When a row matches, i is set to -1 and the loop stops. Without a match the loop
                // ends with i equal to the row count, so the test after it fails.
                for(i = 0; i < oriru_inf_tbl.GetLength(0); i++)
                {
                    if(oriru_inf_tbl[i,0,0] == 0 && f >= oriru_inf_tbl[i,0,1] && f <= oriru_inf_tbl[i,0,2])
                    {
                        i = -1;
                        break;
                    }
                }
                if (i == -1)
                {
                    f = app.map_ex_data[cx][cy];
                    // No row here starts with 1, so this loop can only set i to -1 through f == -1
                    // on its first pass. Any other map_ex_data value leaves fly at 0.
                    for (i = 0; i < oriru_inf_tbl.GetLength(0); i++)
                    {
                        if (f == -1 || (oriru_inf_tbl[i, 0, 0] == 1 && f >= oriru_inf_tbl[i, 0, 1] && f <= oriru_inf_tbl[i, 0, 2]))
                        {
                            i = -1;
                            break;
                        }
                    }
                    if (i == -1)
                    {
                        fly = 1;
                    }
                }
            }
        }
        return fly;
    }
    /// <summary>
    /// Uses the same land, character and talk checks as airship_oriru_chk, but the logic is
    /// inverted. Once those pass, fly starts at 1 and is cleared when the tile value falls in any
    /// row whose first entry is 0. Rows starting with 1 never match in this loop.
    /// </summary>
    private int rikka_oriru_chk(GameLib app, int mode)
    {
        int fly = 0;
        short px, py;
        int i, cx, cy, f;
        sbyte save_key_val;
        int[,,] oriru_inf_tbl = new int[,,] {
        {{0,1,21}},
        {{0,48,48}},
        {{0,50,50}},
        {{0,53,53}},
        {{0,55,59}},
        {{0,110,115}},
        {{1,14,16}},
        {{1,24,24}}
    };
        save_key_val = app.scr_flg[23];
        app.scr_flg[23] = 0; // 乗り物着地チェック時はマップ乗り物取得しない
        px = app.gchr_x[app.plyIdx];
        py = app.gchr_y[app.plyIdx];
        if (mode == 2)
        {
            // Mode 2 rounds the player's centre down to its 60-unit cell origin, the same way
            // airship_ori_pos_hosei does.
            px = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
            py = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
        }
        f = land_hit_chk(app, app.plyIdx, px, py);
        app.scr_flg[23] = save_key_val;
        if (f != 0 && chr_hit_chk2(app, app.plyIdx, px, py) == -1)
        {
            if (talk_chk(app, app.plyIdx, px, py, app.gchr_move_muki[app.plyIdx], 0) == -1)
            {
                cx = px / 60;
                cy = py / 60;
                // fly is set before the table scan, so a tile outside every listed range keeps the
                // result at 1.
                fly = 1;
                f = app.map_data_put[cx][cy] & 0xffff;
                for (i = 0; i < oriru_inf_tbl.GetLength(0); i++)
                {
                    if (oriru_inf_tbl[i, 0, 0] == 0 && f >= oriru_inf_tbl[i, 0, 1] && f <= oriru_inf_tbl[i, 0, 2])
                    {
                        fly = 0;
                        break;
                    }
                }
            }
        }
        return fly;
    }
    private int airship_typ_get(GameLib app)
    {
        // The value is the constant 2 and does not depend on app.
        int typ = 2;

        return typ;
    }

    private void kakoi_init(GameLib app)
    {
        // Resetting the count empties the list that kakoi_req appends to. Old kakoi_num entries
        // are not cleared; they are simply ignored.
        app.kakoi_cnt = 0;
    }

    private void kakoi_req(GameLib app, int num)
    {
        // Appends num at the current count. Adding the same number twice stores it twice.
        int i = app.kakoi_cnt;
        app.kakoi_num[i] = num;
        app.kakoi_cnt++;
    }

    /// <summary>
    /// Returns the first listed character whose rectangle [x, x + size) in both axes contains num's
    /// top-left point, or -1 if none does. Entries are tested in the order they were added.
    /// </summary>
    private int kakoi_hit_chk(GameLib app, int num)
    {
        int idx = -1;
        int i, t;
        int px = app.gchr_x[num];
        int py = app.gchr_y[num];

        for (i = 0; i < app.kakoi_cnt; i++)
        {
            t = app.kakoi_num[i];
            if (px >= app.gchr_x[t] && px < app.gchr_x[t] + app.gchr_atr_size_x[t])
            {
                if (py >= app.gchr_y[t] && py < app.gchr_y[t] + app.gchr_atr_size_y[t])
                {
                    idx = t;
                    break;
                }
            }
        }

        return idx;
    }

    /// <summary>
    /// mx and my are cell coordinates. Each listed character's position and size are divided by 60,
    /// so partial cells are dropped. The result is -1 outside every rectangle, 0 inside one, and 1
    /// at the cell one right and two down from its top-left cell.
    /// </summary>
    private int kakoi_wlk_chk(GameLib app, int mx, int my)
    {
        int ret = -1;
        int i, t;
        int chrx, chry;
        int chrcx, chrcy;
        for (i = 0; i < app.kakoi_cnt; i++)
        {
            t = app.kakoi_num[i];
            chrx = app.gchr_x[t] / 60;
            chry = app.gchr_y[t] / 60;
            chrcx = app.gchr_atr_size_x[t] / 60;
            chrcy = app.gchr_atr_size_y[t] / 60;
            if (mx >= chrx && mx < chrx + chrcx && my >= chry && my < chry + chrcy)
            {
                ret = 0;
                // Example: a character at (120, 60) with size 180 by 180 covers cells x 2 to 4 and
                // y 1 to 3, so mx 3 and my 3 return 1 and any other covered cell returns 0.
                if (mx == chrx + 1 && my == chry + 2)
                {
                    ret = 1;
                }
                break;
            }
        }

        return ret;
    }

    private void airship_ori_pos_hosei(GameLib app)
    {
        // Stores the 60-unit cell origin under the player's centre. It matches the rounding in the
        // oriru checks with mode 2, so the stored position agrees with the cell they tested.
        app.air_ship_obj_x = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
        app.air_ship_obj_y = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
    }

    /// <summary>
    /// For the player, the result depends on scr_flg[23] being 2 and air_ship_ofy reaching 48. For
    /// any other character, it needs image 109 and a height of at least 48.
    /// </summary>
    private bool airship_top_chk(GameLib app, int num)
    {
        bool ret = false;

        if (num == app.plyIdx)
        {
            if (app.scr_flg[23] == 2)
            {
                if (app.air_ship_ofy >= 48)
                {
                    ret = true;
                }
            }
        }
        else
        {
            if (app.gchr_image_num[num] == 109)
            {
                // gchr_z is scaled by 4096, so the threshold corresponds to a raw value of 196608
                // (48 * 4096).
                if ((float)(app.gchr_z[num] / 4096f) >= 48)
                {
                    ret = true;
                }
            }
        }
        return ret;
    }
    //-----------------------------------------------------------------------------------------
    // サイコロ状態にする値に変換する
    //-----------------------------------------------------------------------------------------
    private void sai_change_set(GameLib app, int num)
    {
        // The row of saikoro_ptn_chg_tbl comes from gchr_spc minus 5. The column comes from the
        // current image number minus 87 and falls back to 0 outside the row. For example, image 90
        // selects column 3 when the row has more than 3 entries.
        int ptn = app.gchr_spc[num] - 5;
        int pcnt = app.gchr_image_num[num] - 87;
        if (pcnt < 0 || pcnt >= saikoro_ptn_chg_tbl[ptn].Length)
        {
            pcnt = 0;
        }
        app.gchr_image_num[num] = saikoro_ptn_chg_tbl[ptn][pcnt];
    }

    /// <summary>
    /// Returns 1 only when sys_save[28] is 0, num is 0 or 1, movflg is not 4, scr_msg_wait is 0 and
    /// both ply_next_pos values are set. When it returns 1, gctrl_gchr_move moves in 30-unit steps
    /// from a 30-aligned position.
    /// </summary>
    private int touch_mov_cel_chk(GameLib app, int num, int movflg)
    {
        int flg = 0;
        if (app.sys_save[28] != 0)
        {
            return 0;
        }

        if (num < 2)
        {
            if (movflg != 4)
            {
                if (app.scr_msg_wait == 0)
                {
                    if (app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
                    {
                        flg = 1;
                    }
                }
            }
        }

        return flg;
    }

    /// <summary>
    /// Moves character num one step in direction code. Codes 0 to 3 are straight and 4 to 7
    /// diagonal; code bit 16 skips both the target calculation and the hit resolution. The result
    /// is either a committed target in gchr_object_x/y or handling of the blocked case. The return
    /// value flg2 stays 0 on every path.
    /// </summary>
    private int gctrl_gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        int i, ii, index, f, flg2;
        int flx, fly;
        short x, y, x2, y2, ax, ay;
        sbyte code2 = code;
        int jump_auto_flg = 0;
        int move_flg;
        int t_temp;
        int move_add_flg = 0;
        int obj_typ = 0;
        int cel_adjust;

        if (num == 0)
        {
            move_time_cnter_w = move_time_cnter;
        }
        move_flg = 0;
        // Flags 8 or 1024 on the character force the target to be snapped to the grid further
        // down.
        if ((app.gchr_flg[num] & (8 | 1024)) != 0)
        {
            move_flg = 1;
        }

        if (num < 2)
        {
            player_move_flg = 1;
        }

        t_temp = speed;

        // A lock wait of -1 on either player slot is turned into 6 when a move starts.
        if (num < 2 && app.chr_ptn_lock_wait[num] == -1)
        {
            app.chr_ptn_lock_wait[num] = 6;
        }

        flg2 = 0;
        if (code < 0)
        {
            // Negative codes repeat the last stored move; -2 also zeroes distance and speed so
            // nothing is displaced. code2 takes the stored move as well.
            if (code == -2)
            {
                movesize = 0;
                speed = 0;
            }
            // gchr_old_move holds the code after diagonal remapping, because it is stored after
            // the switch. Repeating a diagonal therefore repeats a straight code.
            code = app.gchr_old_move[num];
            code2 = code;

        }

        // The speed recorded here comes after the zeroing for code -2 but before any rounding
        // below.
        app.gchr_spd[num] = (short)speed;

        // gchr_move_muki keeps the unmapped direction, which can be 4 to 7. gchr_muki later gets
        // the remapped one.
        app.gchr_move_muki[num] = (sbyte)(code & 15);
        // 元位置調整
        x = app.gchr_x[num];
        y = app.gchr_y[num];
        if (touch_mov_cel_chk(app, num, 0) != 0)
        {
            movesize = 30;
            // Integer division floors the start onto a 30-unit grid; for example, x 95 becomes 90.
            x = (short)(x / 30 * 30);
            y = (short)(y / 30 * 30);
        }

        // obj_typ is read for the cell containing the point 30 units right and down from the
        // start. It is later compared with the atrWlk thresholds to allow extra checks or sliding.
        obj_typ = map_hit_get(app, num, (x + 30) / 60, (y + 30) / 60, 0); // 元位置及び事前判定

        // 隠しワープ上にいる場合の登録処理
        app.now_worp_hit = 0;
        if (num == app.plyIdx && gctrl_ex_worp_hit_chk(app, num, x, y) == 0)
        {
            // ワープ発動
            app.now_worp_hit = 1;
        }

        // ---------------
        // 移動の判定確認
        // ---------------
        x2 = y2 = 0;
        // The slide target is reset to -1 so that only chr_nuru_move_chk can fill it during this
        // call.
        app.nuru_xw = app.nuru_yw = -1;
        index = 0;


        // Zeroing both values makes the hit-resolution block further down skip itself, because it
        // requires speed to be nonzero.
        if (speed == 0 || movesize == 0)
        {
            // 移動無しの場合
            movesize = 0;
            speed = 0;
        }
        else { // 移動がある場合
            if (move_add_flg == 0 && flg != 4 && movesize == speed)
            {
                // Rounds up to a multiple of the grid step. With a step of 15, a speed of 20
                // becomes (20 + 14) / 15 * 15 = 30.
                speed = movesize = (short)((movesize + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
            }
        }

        if (app.move_masu_flg == 0 && (flg != 4) && touch_mov_cel_chk(app, num, 0) == 0)
        {
            if ((speed % (60 / cel_move_cnt)) != 0)
            {
                // ドット調整 移動量に応じて告示移動量も決定する
                movesize = (short)((speed + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                speed = (movesize + speed - 1) / speed;
                speed = movesize / speed;
            }
            else
            {
                // When speed is already a multiple of the step, the distance passed in is replaced
                // by speed.
                movesize = (short)speed;
            }
        }

        // 移動方向チェック
        if ((code & 16) == 0)
        {
            if (num < 2)
            {
                app.ply_fmov_muki[num] = code;
                // The speed override applies only to the ply_sub_num slot, and only when
                // ply_spd_chg is nonzero and bits 2 and 128 of scr_hensu[3700] are both set.
                if (num == app.ply_sub_num && app.ply_spd_chg[num] != 0 && (app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0)
                {
                    movesize = app.ply_spd_chg[num];
                    speed = app.ply_spd_chg[num];
                }
            }

            // マス目に合わせるかどうか
            cel_adjust = 0;
            if (move_flg != 0 || (app.move_masu_flg == 2 && num < 2) || (move_add_flg != 0 && num == app.plyIdx))
            {
                cel_adjust = 1;
            }

            // In each case, snapping rounds the moving axis further along the move (up when
            // increasing, down when decreasing) and floors the other axis. With a step of 15, x
            // 100 moving right by 15 goes to 115 and snaps to 120. Codes outside 0 to 7 leave the
            // target at the start.
            switch (code)
            {
                case 0: // 右下
                    x += movesize;
                    x2 += movesize;
                    if (cel_adjust != 0)
                    {
                        x = (short)((x + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                        y = (short)(y / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    }
                    break;
                case 1: // 左上
                    y -= movesize;
                    y2 -= movesize;
                    if (cel_adjust != 0)
                    {
                        x = (short)(x / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                        y = (short)(y / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    }
                    break;
                case 2: // 左下
                    x -= movesize;
                    x2 -= movesize;
                    if (cel_adjust != 0)
                    {
                        x = (short)(x / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                        y = (short)(y / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    }
                    break;
                case 3: // 右上
                    y += movesize;
                    y2 += movesize;
                    if (cel_adjust != 0)
                    {
                        x = (short)(x / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                        y = (short)((y + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    }
                    break;
                case 4: // 右下斜め
                    x += movesize;
                    y -= movesize;
                    x2 += movesize;
                    y2 -= movesize;
                    // Diagonal codes are remapped to 0 or 2 for facing and for storage in
                    // gchr_old_move. code2 keeps the diagonal for the hit and slide checks.
                    code = 0;
                    if (cel_adjust != 0)
                    {
                        x = (short)((x + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                        y = (short)(y / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    }
                    break;
                case 5: // 左上斜め
                    x -= movesize;
                    y -= movesize;
                    x2 -= movesize;
                    y2 -= movesize;
                    code = 2;
                    if (cel_adjust != 0)
                    {
                        x = (short)(x / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                        y = (short)(y / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    }
                    break;
                case 6: // 左下斜め
                    x -= movesize;
                    y += movesize;
                    x2 -= movesize;
                    y2 += movesize;
                    code = 2;
                    if (cel_adjust != 0)
                    {
                        x = (short)(x / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                        y = (short)((y + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    }
                    break;
                case 7: // 右上斜め
                    x += movesize;
                    y += movesize;
                    x2 += movesize;
                    y2 += movesize;
                    if (cel_adjust != 0)
                    {
                        x = (short)((x + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                        y = (short)((y + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    }
                    code = 0; // 右方向を表示
                    break;
                default:
                    break;
            }
        }

        // 奇数の処理
        if (num < 2 && app.ply_spd_chg[num] != 0)
        {
            if ((speed % (60 / cel_move_cnt)) != 0)
            {
                x = (short)((x + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                y = (short)((y + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
            }
        }

        f = 1; // 座標が変化を見る
        if ((movesize != speed) && ((movesize % (60 / cel_move_cnt)) != 0))
        {
            movesize = (short)(movesize / (60 / cel_move_cnt) * (60 / cel_move_cnt));
        }

        // f becomes 0 when the target is still off the step grid. In that case the hit check below
        // is skipped and i is taken as 0.
        if ((x % (60 / cel_move_cnt)) != 0 || (y % (60 / cel_move_cnt)) != 0)
            f = 0; // 歩数合わせ未調整

        // Flag 128 freezes the facing; otherwise the remapped code sets it.
        if ((app.gchr_flg[num] & 128) == 0)
        {
            app.gchr_muki[num] = (sbyte)(code & 15);
        }

        if ((code & 16) == 0 && speed != 0)
        {
            if (f == 0)
            {
                i = 0;
            }
            else
            {
                // A result of atrWlk[1] or more counts as blocked, and bit 13 marks a block that
                // the sliding path cannot clear.
                i = mov_hit_chk(app, num, x, y, code2, 0);
                // On a fast move from ground whose obj_typ exceeds atrWlk[22], an open target is
                // not enough. The point at nuru_chk_tbl offset from the current position, floored
                // to the grid, is also tested, and a block there is turned into bit 13.
                if (speed > 60 / cel_move_cnt && obj_typ > app.atrWlk[22] && i < app.atrWlk[1])
                {
                    ax = (short)((app.gchr_x[num] + nuru_chk_tbl[code2][0][0]) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    ay = (short)((app.gchr_y[num] + nuru_chk_tbl[code2][0][1]) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    i = mov_hit_chk(app, num, ax, ay, code2, 0);
                    if (i >= app.atrWlk[1])
                    {
                        i = 1 << 13;
                    }
                }


            }
            if (i >= app.atrWlk[1] || (i & (1 << 13)) != 0)
            {
                // For the player, a set ply_hit_mst is consumed by this block instead of trying a
                // slide.
                if (num == app.plyIdx && app.ply_hit_mst != 0)
                {
                    app.ply_hit_mst = 0;
                }
                else
                {
                    if (!(move_add_flg == 2 && num < 2))
                    {
                        if (!(move_add_flg != 0 && num == app.plyIdx))
                        {
							// A nonzero result from chr_nuru_move_chk means a slide target exists
							// in nuru_xw/yw. Sliding is used only when obj_typ is at most
							// atrWlk[3] or above atrWlk[5]; in the range between, the block
							// becomes bit 13.
							if ((index = chr_nuru_move_chk(app, num, code2, speed)) != 0)
							{
                                if (obj_typ <= app.atrWlk[3] || obj_typ > app.atrWlk[5])
                                {
                                    if ((app.scr_hensu[3700] & 12) != 0)
                                    {
                                        x2 = (short)ply_mov_add_get(app, (int)(app.nuru_xw - app.gchr_x[num]), speed);
                                        y2 = (short)ply_mov_add_get(app, (int)(app.nuru_yw - app.gchr_y[num]), speed);
                                    }
                                    // The slide target replaces the snapped target. A fast player
                                    // move that was blocked also gets jump_auto_flg 2 for
                                    // gctrl_gchr_move_add.
                                    x = app.nuru_xw;
                                    y = app.nuru_yw;
                                    if (speed > 60 / cel_move_cnt && num < 2 && i >= app.atrWlk[1])
                                        jump_auto_flg = 2;
                                    app.move_add_muki = (sbyte)app.nuru_vec;
                                    if ((app.gchr_flg[num] & (8 | 128 | 1024)) == 0)
                                    {
                                        app.gchr_muki[num] = (sbyte)(app.nuru_vec & 3);
                                    }
                                    // i is set to 3 in place of the blocking value, so the commit
                                    // test below judges the slide by that value. A slide result of
                                    // 2 still ends as a bit 13 block.
                                    i = 3;
                                    if (index == 2)
                                    {
                                        i = 1 << 13;
                                    }
                                }
                                else
                                {
                                    i = 1 << 13;
                                }
                            }
                        }
                    }
                }
			}
            if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && (i & (1 << 13)) == 0)
            {
                // A type 1 character treats a search result of 256, or a character of type 2, 9,
                // 11 or 12 at the target, as blocked by setting i to atrWlk[1].
                ii = gctrl_chr_idx_search(app, num, x, y, 0);
                if (ii == 256 || (ii != -1 && (app.gchr_char_type[ii] == 2 || app.gchr_char_type[ii] == 9 || app.gchr_char_type[ii] == 11 || app.gchr_char_type[ii] == 12)))
                {
                    i = app.atrWlk[1];
                }
            }

            // The move path is entered when bit 13 is clear, when flg is 2, or when the mover
            // itself is of type 2, 9, 11 or 12. Inside it, flag bit 18 or flg 3 commits even a
            // blocked value.
            if ((i & (1 << 13)) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12)
            {
                if ((i < app.atrWlk[1] || (app.gchr_flg[num] & (1 << 18)) != 0 || flg == 3))
                {
                    if (app.gchr_move_type[num] == 0 && app.plyIdx == num)
                    {
                        // Only the player with move type 0 records its previous and next positions
                        // here.
                        app.ply_old_x = app.gchr_x[num];
                        app.ply_old_y = app.gchr_y[num];
                        app.ply_now_x = x;
                        app.ply_now_y = y;
                    }
                    if (app.gchr_move_type[num] == 5)
                    {
                        // Move type 5 is checked at its old position before the target is stored
                        // and handled at the new one afterwards.
                        mov_flor_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], 0);
                    }

                    app.gchr_old_move[num] = code;
                    // Only the target is stored here; gchr_x/y stays unchanged and
                    // gctrl_gchr_move_add receives the step that follows. Height is set before
                    // that call.
                    app.gchr_object_x[num] = x;
                    app.gchr_object_y[num] = y;
                    chr_height_set(app, num);
                    gctrl_gchr_move_add(app, num, jump_auto_flg, -1);
                    if (app.gchr_move_type[num] == 5)
                    {
                        mov_flor_think(app, num, x, y);
                    }
                }
                else if (app.gchr_move_type[num] == 10)
                {
                    // Move type 10 turns around ((direction + 2) & 3, so 1 becomes 3). It then
                    // steps one 60-unit cell at a time from its target, taking hitX/hitY each
                    // time, until hit_chk reports atrWlk[2] or more, and places both positions at
                    // the last cell reached.
                    code2 = (sbyte)(app.gchr_move_muki[num] + 2 & 3);
                    ax = app.gchr_object_x[num];
                    ay = app.gchr_object_y[num];
                    for (; ; )
                    {
                        if (hit_chk(app, ax, ay, code2, 60) >= app.atrWlk[2])
                            break;
                        ax = (short)app.hitX;
                        ay = (short)app.hitY;
                    }
                    app.gchr_object_x[num] = app.gchr_x[num] = ax;
                    app.gchr_object_y[num] = app.gchr_y[num] = ay;
                    app.genCnt = gctrl_chr_idx_search(app, num, ax, ay, 1);
                }

                else if (app.gchr_move_type[num] == 11)
                {
                    // Move type 11 only reverses its direction; for example, 0 becomes 2 and 3
                    // becomes 1.
                    app.gchr_move_muki[num] = (sbyte)(app.gchr_move_muki[num] + 2 & 3);

                }
                else if (app.gchr_move_type[num] == 12)
                {
                    // Move type 12 sets flag bit 4 and requests a map redraw instead of moving.
                    app.gchr_flg[num] |= (1 << 4);
                    app.map_rewrite_flg = 1;
                }
                else if (app.gchr_move_type[num] == 13)
                {
                    // Move type 13 becomes attribute type 2 and move type 1 with 0 hp, and flag
                    // bits 7 and 25 are cleared.
                    app.gchr_atr_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = (sbyte)0; // 死亡
                    app.gchr_flg[num] &= ~((1 << 7) | (1 << 25));
                }
                else
                {
                    // The blocked-step counter is capped at 80.
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num] = (sbyte)(app.gchr_stp_cnt[num] + 1);
                    }
                    if (num == app.plyIdx)
                    {
                        app.movKey = 0;
                        if (app.worpWalk != 0)
                        {
                            // While worpWalk is nonzero, a blocked player sets both warp walk
                            // values to 1 and marks bit 2 of player_walk_end_flg instead of trying
                            // a jump.
                            app.worpWalk = app.worpWalkOld = 1; // プレイヤー移動時のみ最終動作を変更しない
                            app.player_walk_end_flg |= (1 << 2); // 隠しワープが停止
                        }
                        else
                        {
                            // Jump attempts run only while scr_hensu[3700] bit 4 is clear, and a
                            // successful jump sets that bit. From a count of 0, two blocked calls
                            // only count, and the third tries ply_jump_chk and resets the count
                            // whatever the outcome.
                            if ((app.scr_hensu[3700] & (1 << 4)) == 0)
                            {
                                if (app.ply_jmp_cnt > 1)
                                {
                                    // The facing is saved before ply_jump_chk and restored only
                                    // when the jump succeeds.
                                    f = app.gchr_muki[num] & 3; // 方向保存
                                    app.ply_jmp_cnt = 0;
                                    if (ply_jump_chk(app, x, y, (sbyte)f) > 0)
                                    {
                                        app.gchr_muki[num] = (sbyte)f;
                                        app.scr_hensu[3700] |= 1 << 4;
                                        app.gchr_flg[num] |= (1 << 6);
                                        if ((app.scr_hensu[3700] & (1 << 2)) != 0)
                                        {
                                            // When scr_hensu[3700] bit 2 is set, the ply_act_num
                                            // character is turned to match before the status and
                                            // action are reinitialised with action 10.
                                            app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num];
                                        }
                                        app.ply_sub_jmp_vec = app.gchr_muki[num];
                                        ply_status_init(app);
                                        ply_act_init(app, app.plyIdx, 10);

                                    }
                                }
                                else
                                {
                                    app.ply_jmp_cnt++;
                                }

                            }
                        }

                    }
                    else
                    {
                        // A blocked non-player with flag bit 24 sets gchr_out_cnt to 16, unless it
                        // is move type 9 or has flag bit 26. It then drops flags 6, 19, 24 and 26
                        // and resets its damage and mst_mov_typ.
                        if ((app.gchr_flg[num] & (1 << 24)) != 0)
                        {
                            if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & (1 << 26)) == 0)
                            {
                                app.gchr_out_cnt[num] = 16;
                            }
                            app.gchr_flg[num] &= ~((1 << 6) | (1 << 19) | (1 << 24) | (1 << 26));
                            app.gchr_dam_acm[num] = (sbyte)0;
                            app.mst_mov_typ[num] = 0; //MOVEのみ
                        }
                    }
                }
            }
            else if (app.gchr_hp[num] > 0)
            {
                if (app.gchr_stp_cnt[num] < 80)
                {
                    app.gchr_stp_cnt[num] = (sbyte)(app.gchr_stp_cnt[num] + 1);
                }
                if (num == app.plyIdx)
                {
                    app.movKey = 0;
                    // The player's warp walk state is cleared only for a bit 13 block.
                    if ((i & (1 << 13)) != 0)
                    {
                        if (app.worpWalk > 0)
                        {
                            app.worpWalkOld = app.worpWalk = 0; // プレイヤー移動時のみ最終動作を変更しない
                        }
                    }

                    // The facing used to find a character ahead is the slide direction when the
                    // slide result was 2, and the move direction otherwise.
                    if (index == 2)
                    {
                        fly = app.nuru_vec;
                    }
                    else
                    {
                        fly = app.gchr_move_muki[num];
                    }
                    flx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], (sbyte)fly, 1);
                    // Reactions to a character ahead apply only while the player has neither flag
                    // bit 6 nor bit 7.
                    if (flx != -1 && (app.gchr_flg[app.plyIdx] & ((1 << 6) | (1 << 7))) == 0)
                    {
                        if (app.gchr_char_type[flx] == 1)
                        {
                            if (app.gchr_hp[flx] > 0)
                            {
                                if (num == 0)
                                {
                                    if ((app.scr_hensu[3700] & 12) != 0 || char_atr_chk(app, num, fly, flx) == false)
                                    {
                                        if (app.gchr_stp_cnt[flx] != 0)
                                        {
                                            if (app.gchr_out_cnt[flx] == 0)
                                            {
                                                if (app.gchr_move_type[flx] != 9)
                                                {
                                                    // The bumped type 1 character turns a quarter turn
                                                    // left or right of the player's facing at random;
                                                    // with player facing 0 and -1, it gets (0 - 1) & 3 =
                                                    // 3. It also gets flag bit 10, and its step count
                                                    // restarts.
                                                    app.gchr_muki[flx] = (sbyte)(app.gchr_muki[app.plyIdx] + (((srnd(app) & 1) != 0) ? 1 : -1) & 3);
                                                    app.gchr_flg[flx] |= (1 << 10);
                                                    app.gchr_stp_cnt[flx] = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[3700] & 12) == 0 && app.gchr_move_muki[num] < 4)
                        {
                            if (app.gchr_char_type[flx] == 4 && app.gchr_muki[flx] != 0)
                            {
                                // Only one character is pushed at a time: pshChr is -1 when idle,
                                // or equals the character already being pushed.
                                if (app.pshChr == -1 || app.pshChr == flx)
                                {
                                    // A push never moves faster than one grid step per call.
                                    if (speed > 60 / cel_move_cnt)
                                    {
                                        speed = 60 / cel_move_cnt;
                                    }
                                    // x and y now hold the pushed character's next position,
                                    // tested with its own mov_hit_chk and psh_chk.
                                    x = (short)muki_pos_get(app, 0, app.gchr_x[flx], code, speed);
                                    y = (short)muki_pos_get(app, 1, app.gchr_y[flx], code, speed);
                                    i = mov_hit_chk(app, flx, x, y, code, 0);
                                    if (i >= app.atrWlk[1] || (i & (1 << 13)) != 0 || psh_chk(app, flx) == false)
                                    {
                                        // A failed push releases any push in progress by setting
                                        // pshChr and pshCnt to -1.
                                        if (app.pshChr >= 0)
                                        {
                                            app.pshChr = app.pshCnt = -1;
                                        }
                                    }
                                    else
                                    {
                                        // The targets of both player and pushed character are one
                                        // full cell ahead, while their current positions advance
                                        // only by speed.
                                        short objOfsX = (short)muki_pos_get(app, 0, app.gchr_x[flx], code, 60);    //強制移動後の座標が必要
                                        short objOfsY = (short)muki_pos_get(app, 1, app.gchr_y[flx], code, 60);
                                        short objOfsTmpX = (short)muki_pos_get(app, 0, app.gchr_x[num], code, 60);
                                        short objOfsTmpY = (short)muki_pos_get(app, 1, app.gchr_y[num], code, 60);
                                        x2 = (short)muki_pos_get(app, 0, app.gchr_x[num], code, speed);
                                        y2 = (short)muki_pos_get(app, 1, app.gchr_y[num], code, speed);
                                        // Even codes move horizontally, so every y value is pinned
                                        // to the pushed character's y. Odd codes move vertically
                                        // and pin x the same way, keeping the pair on one line.
                                        if ((code & 1) == 0)
                                        {
                                            y2 = objOfsY = objOfsTmpY = y;
                                        }
                                        else
                                        {
                                            x2 = objOfsX = objOfsTmpX = x;
                                        }
                                        if (app.pshChr == -1)
                                        {
                                            // The sound plays only when a push starts, not on
                                            // every later step.
                                            snd_req_sub(app, 20, 1);
                                        }
                                        app.player_walk_end_flg |= (1 << 1);
                                        app.gchr_old_move[num] = code;
                                        app.gchr_object_x[num] = objOfsTmpX;
                                        app.gchr_object_y[num] = objOfsTmpY;
                                        app.gchr_x[num] = x2;
                                        app.gchr_y[num] = y2;
                                        // ply_fmov_x/y holds the position shifted left by 16 bits.
                                        app.ply_fmov_x[num] = x2 << 16;
                                        app.ply_fmov_y[num] = y2 << 16;
                                        app.gchr_think_cnt[num] = 1;
                                        app.gchr_spd[num] = (short)speed;
                                        app.pshChr = flx;
                                        app.gchr_old_move[app.pshChr] = code;
                                        app.gchr_x[app.pshChr] = x;
                                        app.gchr_y[app.pshChr] = y;
                                        app.gchr_object_x[app.pshChr] = objOfsX;
                                        app.gchr_object_y[app.pshChr] = objOfsY;
                                        app.gchr_think_cnt[app.pshChr] = 1;
                                        app.gchr_spd[app.pshChr] = (short)speed;
                                        chr_height_set(app, num);
                                        chr_height_set(app, app.pshChr);
                                        // pshCnt is set only when a push starts, to 60 / speed
                                        // with a minimum of 1; speed 15 gives 4 and speed 7 gives
                                        // 8.
                                        if (app.pshCnt < 0)
                                        {
                                            if (speed > 0)
                                            {
                                                app.pshCnt = 60 / speed;
                                            }
                                            if (app.pshCnt < 1)
                                            {
                                                app.pshCnt = 1;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Walking into a different type 4 character while one is being
                                    // pushed releases the current push.
                                    if (app.pshChr >= 0)
                                    {
                                        app.pshChr = app.pshCnt = -1;
                                    }
                                }

                            }
                        }
                    }
                }
                else
                {
                    // A blocked non-player with flag bit 24 gets the same flag reset as in the
                    // move path, but its damage value is kept.
                    if ((app.gchr_flg[num] & (1 << 24)) != 0)
                    {
                        if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & (1 << 26)) == 0)
                        {
                            app.gchr_out_cnt[num] = 16;
                        }
                        app.gchr_flg[num] &= ~((1 << 6) | (1 << 19) | (1 << 24) | (1 << 26));
                        app.mst_mov_typ[num] = 0; //MOVEのみ
                    }
                    else if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
                    {
                        // Move types 10 to 13 look for a character at the target. If that
                        // character is of type 4, the mover dies. If it has hp left, its index
                        // goes to scr_hensu[11] and Scr_event_go_chk runs for the mover.
                        app.worp_on_flg = 1;
                        app.genCnt = gctrl_chr_idx_search(app, num, x, y, 1);
                        if (app.genCnt != -1)
                        {
                            if (app.gchr_char_type[app.genCnt] == 4)
                            {
                                app.gchr_move_type[num] = 1;
                                app.gchr_hp[num] = (sbyte)0; // 死亡
                                app.gchr_flg[num] &= ~((1 << 7) | (1 << 25));
                            }
                            if (app.gchr_hp[app.genCnt] > 0)
                            {
                                app.scr_hensu[11] = (short)app.genCnt;
                                Scr_event_go_chk(app, (short)num);
                            }
                        }
                        // Move type 13 dies after this check whether or not a character was found.
                        if (app.gchr_move_type[num] == 13)
                        {
                            app.gchr_move_type[num] = 1;
                            app.gchr_hp[num] = (sbyte)0; // 死亡
                            app.gchr_flg[num] &= ~((1 << 7) | (1 << 25));
                        }
                    }
                }
            }
        }
        // flg2 is never changed after it is set to 0, so every caller gets 0.
        return flg2;
    }
}
