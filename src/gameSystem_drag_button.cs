/*
 * Turns raw multi-touch positions into drag, click, key-cell and flick results, and uses them to
 * scroll a list of buttons or a wrapping drum list with inertia and snapping. drag_ctrl is the
 * per-frame step: it follows one touch slot per drag_id through a start area and a continuation
 * area, and on release reports a click cell or a flick code. drag_button_ctrl calls it once per
 * frame and splits the finger offset into a whole-item index (drag_btn_idx plus drag_btn_add_idx)
 * and a leftover pixel offset. Over later frames it also runs the decaying inertia and the
 * fixed-step snap back to an item edge, and drag_button_draw_ctrl reads the stored values to shift
 * drawing. All state lives in per-drag_id arrays that the init calls fill, and drag_ctrl,
 * drag_button_ctrl, the check helpers and drag_button_draw_ctrl do nothing while drag_set_flg is
 * 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem
{
    //===============================================================================
    /*!
 @brief     ドラッグ処理
 @param[in] drag_id 0～2
 @return    drag状態 0=なし,1=drag中,KEY_DIR_4=個別ｴﾘｱ押下,KEY_DIR_5=ｷｰ入力,2～17=ﾌﾘｯｸ方向
 */
    //===============================================================================
    public int drag_ctrl(int drag_id, out int move_add_pos_x, out int move_add_pos_y, out int key_on_area, out int move_ofs_x, out int move_ofs_y, bool flick_on, int flick_time, int dist)
    {
        int i, del_x, del_y, area_max, area_xlen, area_addx, area_addy, width, height;
        int x1, y1, width1, height1, x2, y2, width2, height2;
        int ret_key_dir = 0;
        // Every out value is set before the first return, so a caller always gets zero movement,
        // key_on_area -1 and offsets -1 when nothing is touched or the call leaves early.
        move_add_pos_x = 0;
        move_add_pos_y = 0;
        key_on_area = -1;
        move_ofs_x = -1;
        move_ofs_y = -1;
        // Inactive slot: nothing is reported and no drag state is touched.
        if (this.drag_set_flg[drag_id] == 0)
            return 0;
        if (this.drag_wait[drag_id] > 0)
        {	// 指定されてる時間はINPUTを受け付けない
            // Counts down once per call and leaves the drag state as it is, so tracking continues
            // from the same values once the wait ends.
            this.drag_wait[drag_id]--;
            return 0;
        }

        // Area 1 is where a touch has to begin; area 2 is the region in which an already tracked
        // touch may go on.
        x1 = this.drag_area_x[drag_id];
        y1 = this.drag_area_y[drag_id];
        width1 = this.drag_area_wh[drag_id];
        height1 = this.drag_area_ht[drag_id];
        x2 = this.drag_area_x2[drag_id];
        y2 = this.drag_area_y2[drag_id];
        width2 = this.drag_area_wh2[drag_id];
        height2 = this.drag_area_ht2[drag_id];

        this.drag_reset_flg[drag_id] = 0;
        // A key press (DEF_KEY_MOVE bits in joy) cancels any touch drag outright and reports
        // KEY_DIR_5, so key and touch input never act in the same call.
        if ((this.gameLibWork.joy & gameSystem.DEF_KEY_MOVE) != 0)
        {
            drag_start_x[drag_id] = -1;
            drag_start_y[drag_id] = -1;
            drag_idx[drag_id] = -1;
            drag_mode[drag_id] = 0;
            drag_time[drag_id] = 0;
            return KEY_DIR_5;
        }

        // Picks the first of three slots that is down now and has last_touch_pos_x at -1; once
        // drag_idx holds a slot, only that slot is tested. A slot qualifies if its first contact
        // was strictly inside area 1 or, while tracked, its current position is strictly inside
        // area 2, so edge pixels count as outside.
        for (i = 0; i < 3; i++)
        {	// touch開始位置ｴﾘｱ内部判定
            if (touch_pos_x[i] == -1 || last_touch_pos_x[i] != -1)
                continue;
            if (drag_idx[drag_id] != -1 && drag_idx[drag_id] != i)
                continue;
            if (first_touch_pos_x[i] > x1 && first_touch_pos_x[i] < x1 + width1 &&
                first_touch_pos_y[i] > y1 && first_touch_pos_y[i] < y1 + height1)
                break;
            if (drag_idx[drag_id] == -1)
                continue;
            if (touch_pos_x[i] > x2 && touch_pos_x[i] < x2 + width2 &&
                touch_pos_y[i] > y2 && touch_pos_y[i] < y2 + height2)
                break;
        }

        if (i < 3)
        {	// 指定ｴﾘｱ内でTOUCHされていた場合
            drag_idx[drag_id] = i;
            // drag_time counts held calls for the flick time limit; the cap at 100 stops it from
            // growing during long holds.
            if (drag_time[drag_id] < 100)
                drag_time[drag_id]++;

            del_x = touch_pos_x[i];
            del_y = touch_pos_y[i];

            // drag_end keeps the last seen position because the release branch runs when no slot
            // qualifies and has no live position; it is not cleared on release.
            drag_end_x[drag_id] = del_x;
            drag_end_y[drag_id] = del_y;
            move_ofs_x = del_x - x1;
            move_ofs_y = del_y - y1;

            // The first call of a touch only records the start point, so move_add stays 0 for that
            // call.
            if (drag_start_x[drag_id] == -1)
            {
                this.drag_start_x[drag_id] = del_x;
                this.drag_start_y[drag_id] = del_y;
            }
            else
            {
                move_add_pos_x = del_x - drag_start_x[drag_id];
                move_add_pos_y = del_y - drag_start_y[drag_id];
                // Until the finger is dist away from the start the touch may still be a click and
                // no movement is reported; once get_distance reaches dist, drag_mode latches to 1
                // for the rest of the touch.
                if (drag_mode[drag_id] == 0)
                {
                    if (get_distance(drag_start_x[drag_id], drag_start_y[drag_id], del_x, del_y) >= dist)
                    {
                        drag_mode[drag_id] = 1;
                    }
                    else
                    {
                        move_add_pos_x = 0;
                        move_add_pos_y = 0;
                    }
                }
            }
            // Returns 0 while the touch may still be a click and 1 once it has become a drag.
            ret_key_dir = drag_mode[drag_id];
        }
        else
        {	// 指定ｴﾘｱ内でTOUCH OFF
            // Released before ever reaching dist: treated as a click at the last seen position,
            // given relative to area 1.
            if (drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1)
            {	// click処理
                move_ofs_x = drag_end_x[drag_id] - x1;
                move_ofs_y = drag_end_y[drag_id] - y1;
                // Key cells form a grid of area_xlen columns: cell i sits at column i % area_xlen
                // and row i / area_xlen, offset from area 1 by ofx/ofy, spaced by addx/addy, each
                // width by height. Example: area_xlen 3, i 4 is column 1, row 1, left edge
                // x1+ofx+addx. The first cell holding the point wins; a click outside every cell
                // returns 0.
                if (drag_key_area_max[drag_id] > 0)
                {	// 個別ｴﾘｱが指定されていた場合専用の値を返却する
                    x1 += drag_key_area_ofx[drag_id];
                    y1 += drag_key_area_ofy[drag_id];
                    area_max = drag_key_area_max[drag_id];
                    area_xlen = drag_key_area_xlen[drag_id];
                    area_addx = drag_key_area_addx[drag_id];
                    area_addy = drag_key_area_addy[drag_id];
                    width = drag_key_area_width[drag_id];
                    height = drag_key_area_height[drag_id];
                    for (i = 0; i < area_max; i++)
                    {
                        if (drag_end_x[drag_id] > x1 + i % area_xlen * area_addx &&
                            drag_end_x[drag_id] < x1 + i % area_xlen * area_addx + width &&
                            drag_end_y[drag_id] > y1 + i / area_xlen * area_addy &&
                            drag_end_y[drag_id] < y1 + i / area_xlen * area_addy + height)
                        {
                            key_on_area = i;
                            break;
                        }
                    }
                    if (key_on_area >= 0)
                        ret_key_dir = KEY_DIR_4;
                }
            }
            else if (flick_on == true &&
                drag_time[drag_id] < flick_time &&
                drag_mode[drag_id] == 1)
            {	// ﾌﾗｯｸ処理
                // Finds the tracked slot among those with last_touch_pos_x set and measures the
                // flick from drag_start to that position.
                for (i = 0; i < 3; i++)
                    if (last_touch_pos_x[i] != -1 && drag_idx[drag_id] == i)
                        break;
                if (i < 3)
                {	// 指定ｴﾘｱ内でTOUCHされていた場合
                    // Absolute distance on each axis, each then reduced by drag_sub_dist when that
                    // is non-zero.
                    del_x = this.drag_start_x[drag_id] - last_touch_pos_x[i];
                    if (del_x < 0)
                        del_x = del_x * -1;
                    del_y = this.drag_start_y[drag_id] - last_touch_pos_y[i];
                    if (del_y < 0)
                        del_y = del_y * -1;
                    if (this.drag_sub_dist_x[drag_id] != 0)
                    {
                        del_x -= this.drag_sub_dist_x[drag_id];
                    }
                    if (this.drag_sub_dist_y[drag_id] != 0)
                    {
                        del_y -= this.drag_sub_dist_y[drag_id];
                    }
                    // Only a move beyond KEY_DIR_6 on either axis is a flick; the larger axis
                    // chooses the direction and ties go to x. Base codes: 2 toward larger x, 10
                    // toward smaller x, 6 toward smaller y, 14 toward larger y; over KEY_DIR_16
                    // adds 1, over 70 adds 2, over 100 adds 3. Example: start x 200, end x 80,
                    // small y change: del_x 120, start minus end is positive so base 10, and 120 >
                    // 100 gives 13, provided 120 passes KEY_DIR_6.
                    if (del_x > gameSystem.KEY_DIR_6 || del_y > gameSystem.KEY_DIR_6)
                    {	// 20ﾄﾞｯﾄ以上離れてる際のみ
                        if (del_x >= del_y)
                        {
                            ret_key_dir = 10;
                            if ((this.drag_start_x[drag_id] - last_touch_pos_x[i]) < 0)
                                ret_key_dir = 2;
                            if (del_x > 100)
                                ret_key_dir += 3;
                            else if (del_x > 70)
                                ret_key_dir += 2;
                            else if (del_x > gameSystem.KEY_DIR_16)
                                ret_key_dir += 1;
                        }
                        else
                        {
                            ret_key_dir = 6;
                            if ((this.drag_start_y[drag_id] - last_touch_pos_y[i]) < 0)
                                ret_key_dir = 14;
                            if (del_y > 100)
                                ret_key_dir += 3;
                            else if (del_y > 70)
                                ret_key_dir += 2;
                            else if (del_y > gameSystem.KEY_DIR_16)
                                ret_key_dir += 1;
                        }
                    }
                }
                // Movement from start to the last seen in-area position is reported even when no
                // flick code results, and drag_button_ctrl snaps the list from that offset.
                move_add_pos_x = drag_end_x[drag_id] - this.drag_start_x[drag_id];
                move_add_pos_y = drag_end_y[drag_id] - this.drag_start_y[drag_id];
            }
            else if (drag_mode[drag_id] == 1)
            {	// ドラッグ時の処理
                move_add_pos_x = drag_end_x[drag_id] - this.drag_start_x[drag_id];
                move_add_pos_y = drag_end_y[drag_id] - this.drag_start_y[drag_id];
                // A plain drag release reports the total movement and the last position relative
                // to area 1.
                move_ofs_x = drag_end_x[drag_id] - x1;
                move_ofs_y = drag_end_y[drag_id] - y1;
            }
            // Whatever the release outcome, tracking is cleared so the next touch starts fresh;
            // drag_end is kept.
            drag_idx[drag_id] = -1;
            drag_time[drag_id] = 0;
            this.drag_start_x[drag_id] = -1;
            this.drag_start_y[drag_id] = -1;
            this.drag_sub_dist_x[drag_id] = 0;
            this.drag_sub_dist_y[drag_id] = 0;
            drag_mode[drag_id] = 0;
        }
        return ret_key_dir;
    }
    //===============================================================================
    /*!
 @brief     ドラッグボタン処理
 @param[in] drag_id 0～drag_max-1
 @return    なし
 */
    //===============================================================================
    void drag_button_init(int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, int idx)
    {
        // Sets up a list for drag_button_ctrl. Mode 0 scrolls along x in steps of width with gyo
        // items per view; any other mode scrolls along y in steps of height with gyo rows of retu
        // items. dsp_max becomes gyo, idx is the first shown item, and all motion and snap state
        // starts at 0, so the list begins at rest.
        this.drag_btn_mode[drag_id] = mode;
        this.drag_btn_width[drag_id] = width;		// button width
        this.drag_btn_height[drag_id] = height;	// button height
        this.drag_btn_list_all_num[drag_id] = list_all_num;
        this.drag_btn_retu[drag_id] = retu;
        // 横にスクロールの場合列 縦にスクロールの場合行 多次元リストの考え方は
        // 例		{ 0, 1, 2,
        // 				3, 4, 5, 
        // 				6, 7, 8, 
        // 				9, 10, }
        // mode 0 retu=1 gyo=4
        // mode 1 retu=3 gyo=4
        this.drag_btn_gyo[drag_id] = dsp_max;
        this.drag_btn_stat[drag_id] = 0;
        this.drag_btn_idx[drag_id] = idx;
        this.drag_btn_add_idx[drag_id] = 0;
        this.drag_btn_spdx[drag_id] = 0;
        this.drag_btn_spdy[drag_id] = 0;
        this.drag_btn_addx[drag_id] = 0;
        this.drag_btn_addy[drag_id] = 0;
        this.drag_btn_hoseix[drag_id] = 0;
        this.drag_btn_hoseiy[drag_id] = 0;
        this.drag_btn_hosei_addx[drag_id] = 0;
        this.drag_btn_hosei_addy[drag_id] = 0;
        this.drag_btn_add_posx[drag_id] = 0;
        this.drag_btn_add_posy[drag_id] = 0;
    }
    /// <summary>
    /// Lets outside code move the list to list_start only while stat is 0 and no inertia or snap is
    /// running; otherwise the request is dropped, so a moving list is not made to jump.
    /// </summary>
    void drag_button_idx_chk(int drag_id, int list_start)
    {
        if (drag_set_flg[drag_id] == 0)
            return;
        if (drag_btn_stat[drag_id] == 0 &&
            drag_btn_spdx[drag_id] == 0 &&
            drag_btn_spdy[drag_id] == 0 &&
            drag_btn_hoseix[drag_id] == 0 &&
            drag_btn_hoseiy[drag_id] == 0 &&
            list_start != drag_btn_idx[drag_id])
        {
            drag_btn_idx[drag_id] = list_start;
        }
    }
    /// <summary>
    /// Like drag_button_idx_chk, but it also accepts the request right after a key-cell tap (stat
    /// KEY_DIR_4) and wraps a negative list_start once by the list length, e.g. -1 with 10 items
    /// becomes 9.
    /// </summary>
    void drag_button_idx_chk2(int drag_id, int list_start)
    {
        if (drag_set_flg[drag_id] == 0)
            return;
        if (drag_btn_stat[drag_id] == 0 ||
            drag_btn_stat[drag_id] == gameSystem.KEY_DIR_4)
        {
            if (drag_btn_spdx[drag_id] == 0 &&
                drag_btn_spdy[drag_id] == 0 &&
                drag_btn_hoseix[drag_id] == 0 &&
                drag_btn_hoseiy[drag_id] == 0)
            {
                if (list_start < 0)
                    list_start += drag_btn_list_all_num[drag_id];
                if (list_start != drag_btn_idx[drag_id])
                {
                    drag_btn_idx[drag_id] = list_start;
                }
            }
        }
    }
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this reports 1 for a non-zero stat other than
    /// KEY_DIR_4, or for any inertia speed or snap remainder; a key-cell tap alone reports 0.
    /// </summary>
    int drag_button_stat_chk(int drag_id)
    {
        int on_flg = 0;
        if (drag_set_flg[drag_id] == 0)
            return 0;
        if (drag_btn_stat[drag_id] != 0 &&
            drag_btn_stat[drag_id] != gameSystem.KEY_DIR_4 ||
            drag_btn_spdx[drag_id] != 0 ||
            drag_btn_spdy[drag_id] != 0 ||
            drag_btn_hoseix[drag_id] != 0 ||
            drag_btn_hoseiy[drag_id] != 0)
        {
            on_flg = 1;
        }
        return on_flg;
    }
    /// <summary>
    /// Runs one frame of a scrolling list. It reads touch through drag_ctrl, runs inertia or
    /// snapping, and stores whole items and leftover pixels for drag_button_draw_ctrl. list_start
    /// receives drag_btn_idx, and list_idx is kept inside the visible window. It returns the tapped
    /// key-cell number, or -1 for everything else.
    /// </summary>
    int drag_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, int dist)
    {
        int ret_key_dir;
        int add_idx = 0;
        int add_pos_x, add_pos_y, del_x, del_y, width, height, list_all_num, retu, gyo, key_dir;
        int on_area = -1;
        int hosei_sa;
        int hosei_add_abs, list_end;
        int hosei_flg = 0;
        int hosei_stat = 0;
        int hosei_y = 0, hosei_addx = 0, hosei_addy = 0;
        if (drag_set_flg[drag_id] == 0)
            return -1;
        width = drag_btn_width[drag_id];
        height = drag_btn_height[drag_id];
        list_all_num = drag_btn_list_all_num[drag_id];
        retu = drag_btn_retu[drag_id];
        gyo = drag_btn_gyo[drag_id];
        // stat is cleared first, so every early return below leaves it at 0.
        drag_btn_stat[drag_id] = 0;
        // 7 is the flick time limit in calls. Through the out order, del_x/del_y receive
        // drag_ctrl's movement from the drag start, and add_pos_x/add_pos_y its position inside
        // area 1.
        key_dir = drag_ctrl(drag_id, out del_x, out del_y, out on_area, out add_pos_x, out add_pos_y, flick_on, 7, dist);

        //下でドラッグされていた座標を補正している間にドラッグを行った場合の対応
        if (key_dir == KEY_DIR_5 &&
            drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 ||
            list_all_num <= gyo * retu && key_dir != KEY_DIR_4 ||
            key_dir == KEY_DIR_4 && drag_btn_idx[drag_id] + on_area >= list_all_num)
        {
            // Gives up for this frame in three cases: a key was pressed and no snap is running;
            // the whole list fits in gyo*retu slots and this was not a key-cell tap; or the tapped
            // cell lies past the list end, e.g. idx 8 plus cell 3 with 10 items.
            return -1;
        }
        // A key press during a snap is treated as no touch, so the snap keeps running.
        if (key_dir == KEY_DIR_5)
            key_dir = 0;
        drag_btn_stat[drag_id] = key_dir;
        ret_key_dir = -1;
        // Inertia runs while either speed is non-zero; a speed is pixels per call scaled by 65535.
        if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
        {
            // A new touch during inertia stops it; the offset built up so far goes to the
            // hosei_stat block below, which folds it into the index and the drag start.
            if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
            {	//再度ドラッグが始まってたら
                hosei_flg = 1;
                hosei_stat = 1;
                hosei_addx = drag_btn_addx[drag_id];
                hosei_addy = drag_btn_addy[drag_id];
                drag_btn_spdx[drag_id] = 0;
                drag_btn_spdy[drag_id] = 0;
                drag_btn_addx[drag_id] = 0;
                drag_btn_addy[drag_id] = 0;
            }
            else if (drag_btn_spdx[drag_id] != 0)
            {	//慣性処理中は即座に止めれない
                // Each call moves by speed/65535 and keeps 85% of the speed; below 5 pixels per
                // call the list stops and snaps to an item edge.
                drag_btn_addx[drag_id] += drag_btn_spdx[drag_id] / 65535;
                drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id] * 85 / 100;
                del_x = drag_btn_addx[drag_id];
                if (drag_btn_spdx[drag_id] / 65535 < 5 &&
                    drag_btn_spdx[drag_id] / 65535 > -5)
                {
                    drag_btn_addx[drag_id] = 0;
                    drag_btn_spdx[drag_id] = 0;
                    // Mode 0 snap: a negative offset advances by whole widths. If more than half a
                    // width is left, it rounds forward one more item, makes the remainder positive
                    // and steps it by -10; otherwise it keeps the negative remainder and steps it
                    // by +10. Example: width 100, offset -130 gives idx+1 and hoseix -30; offset
                    // -170 gives idx+2 and hoseix 30. Either way the remainder reaches 0 in three
                    // steps.
                    hosei_sa = del_x;
                    del_x = 0;
                    //指定位置に補正
                    if (hosei_sa < 0)
                    {
                        if (drag_btn_idx[drag_id] < list_all_num - gyo)
                        {
                            drag_btn_idx[drag_id] += hosei_sa * -1 / width;
                            if (drag_btn_idx[drag_id] > list_all_num - gyo)
                            {	//端の場合の処理
                                drag_btn_idx[drag_id] = list_all_num - gyo;
                            }
                            else
                            {
                                if (hosei_sa * -1 % width > width / 2)
                                {
                                    drag_btn_idx[drag_id] += 1;
                                    hosei_sa = width + hosei_sa % width;
                                    drag_btn_hosei_addx[drag_id] = -10;
                                }
                                else
                                {
                                    drag_btn_hosei_addx[drag_id] = 10;
                                }
                                drag_btn_hoseix[drag_id] = hosei_sa % width;    //残りの距離を格納する
                                del_x = drag_btn_hoseix[drag_id];
                                hosei_flg = 1;
                            }
                        }
                    }
                    else if (hosei_sa > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        // A positive offset moves back. C# division truncates toward zero, and the
                        // extra -1 together with offset%width - width make the remainder negative
                        // before the same half-width rounding. Example: width 100, offset 30 at
                        // idx 5 gives idx 4 and remainder -70, which rounds to idx 5 with hoseix
                        // 30.
                        drag_btn_idx[drag_id] += hosei_sa * -1 / width - 1;
                        hosei_sa = hosei_sa % width - width;
                        if (drag_btn_idx[drag_id] < 0)
                        {	//端の場合の処理
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            if (hosei_sa * -1 % width > width / 2)
                            {
                                drag_btn_idx[drag_id] += 1;
                                hosei_sa = width + hosei_sa % width;
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else
                            {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }
                            drag_btn_hoseix[drag_id] = hosei_sa % width;    //残りの距離を格納する
                            del_x = drag_btn_hoseix[drag_id];
                            hosei_flg = 1;
                        }
                    }
                }
                else
                {	//慣性処理中は止める
                    // Still fast: hosei_flg sends the growing offset through the common block
                    // below, which splits it into whole items and a remainder.
                    hosei_flg = 1;
                }
            }
            else
            {	//慣性処理中は即座に止めれない
                // Same decay as the x axis, applied to y for the vertical modes.
                drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
                drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85 / 100;
                del_y = drag_btn_addy[drag_id];
                if (drag_btn_spdy[drag_id] / 65535 < 5 &&
                    drag_btn_spdy[drag_id] / 65535 > -5)
                {
                    // The last speed, made positive and at least 1, becomes the per-call snap
                    // step, so the snap carries on at the pace the inertia ended with.
                    int ds = drag_btn_spdy[drag_id] / 65535;
                    if (ds < 0)
                        ds *= -1;
                    else if (ds == 0)
                        ds = 1;
                    drag_btn_addy[drag_id] = 0;
                    drag_btn_spdy[drag_id] = 0;
                    hosei_sa = del_y;
                    del_y = 0;
                    //指定位置に補正
                    if (hosei_sa < 0)
                    {
                        // Vertical snaps always move one more row in the direction of travel, with
                        // no half-height test. Example: height 50, retu 1, offset -70 at idx 0
                        // gives idx 2 and hoseiy 30, stepped by -ds.
                        if (drag_btn_idx[drag_id] < list_all_num - gyo * retu)
                        {
                            drag_btn_idx[drag_id] += hosei_sa * -1 / height * retu;
                            if (drag_btn_idx[drag_id] > list_all_num - gyo * retu)
                            {	//端の場合の処理
                                drag_btn_idx[drag_id] = list_all_num - gyo * retu;
                            }
                            else
                            {
                                drag_btn_idx[drag_id] += retu;
                                hosei_sa = height + hosei_sa % height;
                                drag_btn_hosei_addy[drag_id] = -ds;
                                drag_btn_hoseiy[drag_id] = hosei_sa % height; //残りの距離を格納する
                                del_y = drag_btn_hoseiy[drag_id];
                            }
                            hosei_flg = 1;
                        }
                    }
                    else if (hosei_sa > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        // Example: height 50, retu 1, offset 20 at idx 5 gives idx 4 and hoseiy
                        // -30, stepped by +ds toward 0.
                        drag_btn_idx[drag_id] += hosei_sa * -1 / height * retu - retu;
                        hosei_sa = hosei_sa % height - height;
                        if (drag_btn_idx[drag_id] < 0)
                        {	//端の場合の処理
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            drag_btn_hosei_addy[drag_id] = ds;
                            drag_btn_hoseiy[drag_id] = hosei_sa % height;	//残りの距離を格納する
                            del_y = drag_btn_hoseiy[drag_id];
                        }
                        hosei_flg = 1;
                    }
                }
                else
                {	//慣性処理中は止める
                    hosei_flg = 1;
                }
            }
        }
        else if (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
        {
            // A new touch during a snap cancels it, and the remaining offset goes to the
            // hosei_stat block so the list does not jump.
            if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
            {	//再度ドラッグが始まってたら
                hosei_flg = 1;
                hosei_stat = 2;
                hosei_addx = drag_btn_hoseix[drag_id];
                hosei_addy = drag_btn_hoseiy[drag_id];
                drag_btn_hoseix[drag_id] = 0;
                drag_btn_hoseiy[drag_id] = 0;
                drag_btn_hosei_addx[drag_id] = 0;
                drag_btn_hosei_addy[drag_id] = 0;
            }
            else
            {
                if (drag_btn_hoseix[drag_id] != 0)
                {
                    // Steps the remainder toward 0 by hosei_addx; the snap ends once fewer than 10
                    // pixels remain or the remainder has grown to a full width.
                    drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
                    hosei_sa = drag_btn_hoseix[drag_id];
                    if (hosei_sa < 0)
                        hosei_sa *= -1;

                    if (hosei_sa < 10 || hosei_sa >= width)
                    {
                        drag_btn_hoseix[drag_id] = 0;
                        drag_btn_hosei_addx[drag_id] = 0;
                    }
                    del_x = drag_btn_hoseix[drag_id];
                    hosei_flg = 1;
                }
                if (drag_btn_hoseiy[drag_id] != 0)
                {
                    // The vertical snap ends once less than one step remains or the remainder has
                    // grown to a full height.
                    drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
                    hosei_sa = drag_btn_hoseiy[drag_id];
                    if (hosei_sa < 0)
                        hosei_sa *= -1;
                    hosei_add_abs = drag_btn_hosei_addy[drag_id];
                    if (hosei_add_abs < 0)
                        hosei_add_abs *= -1;

                    if (hosei_sa < hosei_add_abs || hosei_sa >= height)
                    {
                        drag_btn_hoseiy[drag_id] = 0;
                        drag_btn_hosei_addy[drag_id] = 0;
                    }
                    del_y = drag_btn_hoseiy[drag_id];
                    hosei_flg = 1;
                }
            }
        }
        else if (key_dir == 0)
        {
            // Release without a flick code: the finger offset is snapped by the same rules as
            // inertia, except that the vertical step is a fixed 10.
            if (del_x != 0 || del_y != 0)
            {
                hosei_sa = del_x;
                hosei_y = del_y;
                del_x = 0;
                del_y = 0;
                if (drag_btn_mode[drag_id] == 0)
                {
                    if (hosei_sa < 0)
                    {
                        if (drag_btn_idx[drag_id] < list_all_num - gyo)
                        {
                            drag_btn_idx[drag_id] += hosei_sa * -1 / width;
                            if (drag_btn_idx[drag_id] > list_all_num - gyo)
                            {	//端の場合の処理
                                drag_btn_idx[drag_id] = list_all_num - gyo;
                            }
                            else
                            {
                                if (hosei_sa * -1 % width > width / 2)
                                {
                                    drag_btn_idx[drag_id] += 1;
                                    hosei_sa = width + hosei_sa % width;
                                    drag_btn_hosei_addx[drag_id] = -10;
                                }
                                else
                                {
                                    drag_btn_hosei_addx[drag_id] = 10;
                                }
                                drag_btn_hoseix[drag_id] = hosei_sa % width;    //残りの距離を格納する
                                del_x = drag_btn_hoseix[drag_id];
                                hosei_flg = 1;
                            }
                        }
                    }
                    else if (hosei_sa > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        drag_btn_idx[drag_id] += hosei_sa * -1 / width - 1;
                        hosei_sa = hosei_sa % width - width;
                        if (drag_btn_idx[drag_id] < 0)
                        {	//端の場合の処理
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            if (hosei_sa * -1 % width > width / 2)
                            {
                                drag_btn_idx[drag_id] += 1;
                                hosei_sa = width + hosei_sa % width;
                                drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else
                            {
                                drag_btn_hosei_addx[drag_id] = 10;
                            }
                            drag_btn_hoseix[drag_id] = hosei_sa % width;    //残りの距離を格納する
                            del_x = drag_btn_hoseix[drag_id];
                            hosei_flg = 1;
                        }
                    }
                }
                else
                {
                    if (hosei_y < 0)
                    {
                        if (drag_btn_idx[drag_id] < list_all_num - gyo * retu)
                        {
                            drag_btn_idx[drag_id] += hosei_y * -1 / height * retu;
                            if (drag_btn_idx[drag_id] > list_all_num - gyo * retu)
                            {	//端の場合の処理
                                drag_btn_idx[drag_id] = list_all_num - gyo * retu;
                            }
                            else
                            {
                                drag_btn_idx[drag_id] += retu;
                                hosei_y = height + hosei_y % height;
                                drag_btn_hosei_addy[drag_id] = -10;
                                drag_btn_hoseiy[drag_id] = hosei_y % height;	//残りの距離を格納する
                                del_y = drag_btn_hoseiy[drag_id];
                                hosei_flg = 1;
                            }
                        }
                    }
                    else if (hosei_y > 0 && drag_btn_idx[drag_id] > 0)
                    {
                        drag_btn_idx[drag_id] += hosei_y * -1 / height * retu - retu;
                        hosei_y = hosei_y % height - height;
                        if (drag_btn_idx[drag_id] < 0)
                        {	//端の場合の処理
                            drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            drag_btn_hosei_addy[drag_id] = 10;
                            drag_btn_hoseiy[drag_id] = hosei_y % height;	//残りの距離を格納する
                            del_y = drag_btn_hoseiy[drag_id];
                            hosei_flg = 1;
                        }
                    }
                }
            }
        }
        else if (key_dir >= 2 && key_dir <= gameSystem.KEY_DIR_3)
        {	//ﾌﾘｯｸ
            // Flick: the offset goes through the splitting block below, which then starts inertia
            // from the flick code.
            hosei_flg = 3;
        }
        else if (key_dir == 1)
        {	//ﾀｯﾁ
            // Dragging: the offset is split each frame, and at a list end the drag start is moved
            // so overscroll does not build up.
            hosei_flg = 2;
        }
        else if (key_dir == KEY_DIR_4)
        {	//押した
            // Tap on a key cell: its number is returned to the caller.
            ret_key_dir = on_area;
        }

        // Runs after a new touch has cut off inertia (1) or a snap (2). The old offset's whole
        // items go into drag_btn_idx, the leftover is passed negated to drag_ctrl_start_pos_set,
        // and stat takes the current drag_mode.
        if (hosei_stat != 0)
        {
            hosei_sa = hosei_addx;
            hosei_y = hosei_addy;
            hosei_flg = 1;
            if (drag_btn_mode[drag_id] == 0)
            {
                drag_btn_idx[drag_id] += hosei_sa * -1 / width;
                del_x = hosei_sa % width;
                drag_ctrl_start_pos_set(drag_id, -del_x, 0);
            }
            else
            {
                drag_btn_idx[drag_id] += hosei_y * -1 / height * retu;
                del_y = hosei_y % height;
                drag_ctrl_start_pos_set(drag_id, 0, -del_y);
            }
            drag_btn_stat[drag_id] = drag_mode[drag_id];
        }

        if (hosei_flg != 0)
        {
            // Splits the offset into whole items (add_idx) and a remainder that is never positive,
            // so drawing starts from the item at or before the view edge. Example: width 100,
            // del_x -250 gives add_idx 2 and del_x -50; del_x 30 gives add_idx -1 and del_x -70.
            hosei_sa = del_x;
            hosei_y = del_y;
            if (drag_btn_mode[drag_id] == 0)
            {
                if (del_x < 0)
                {
                    add_idx = del_x * -1 / width;
                    del_x = del_x % width;
                    // Past the last start position the list is pinned there and inertia stops.
                    // While dragging (hosei_flg 2), drag start moves to the current finger point,
                    // so a drag back responds at once.
                    if (drag_btn_idx[drag_id] + add_idx >= list_all_num - gyo)
                    {
                        del_x = 0;
                        drag_btn_idx[drag_id] = list_all_num - gyo;
                        add_idx = 0;
                        drag_btn_addx[drag_id] = 0;
                        drag_btn_spdx[drag_id] = 0;
                        if (hosei_flg == 2)
                        {
                            drag_start_x[drag_id] = hosei_sa + drag_start_x[drag_id];
                            drag_start_y[drag_id] = hosei_y + drag_start_y[drag_id];
                        }
                    }
                }
                else if (del_x > 0)
                {
                    add_idx = del_x * -1 / width - 1;
                    del_x = del_x % width - width;
                    if (drag_btn_idx[drag_id] + add_idx < 0)
                    {
                        del_x = 0;
                        drag_btn_idx[drag_id] = 0;
                        add_idx = 0;
                        drag_btn_addx[drag_id] = 0;
                        drag_btn_spdx[drag_id] = 0;
                        if (hosei_flg == 2)
                        {
                            drag_start_x[drag_id] = hosei_sa + drag_start_x[drag_id];
                            drag_start_y[drag_id] = hosei_y + drag_start_y[drag_id];
                        }
                    }
                }

                // A flick starts inertia: the speed is KEY_DIR_6 plus 10 per strength step, scaled
                // by 65535. It is negative for codes from 10 to KEY_DIR_SC_DN and positive for 2
                // to 5, and addx starts at the raw offset so the motion continues from where the
                // finger was.
                if (key_dir >= 10 && key_dir <= gameSystem.KEY_DIR_SC_DN)
                {	//左方向
                    drag_btn_spdx[drag_id] = -(gameSystem.KEY_DIR_6 + (key_dir - 10) * 10) * 65535;
                    drag_btn_addx[drag_id] = hosei_sa;
                }
                else if (key_dir >= 2 && key_dir <= 5)
                {	//右方向
                    drag_btn_spdx[drag_id] = (gameSystem.KEY_DIR_6 + (key_dir - 2) * 10) * 65535;
                    drag_btn_addx[drag_id] = hosei_sa;
                }
            }
            else
            {
                if (del_y < 0)
                {
                    add_idx = del_y * -1 / height * retu;
                    del_y = del_y % height;
                    // Rounds the item count up to whole rows: 10 items in rows of 3 gives 12, so
                    // the last start is 12 - gyo*3 and a partial last row can still be shown.
                    list_end = (list_all_num + (retu - 1)) / retu * retu;
                    if (drag_btn_idx[drag_id] + add_idx >= list_end - gyo * retu)
                    {
                        del_y = 0;
                        drag_btn_idx[drag_id] = list_end - gyo * retu;
                        add_idx = 0;
                        drag_btn_addy[drag_id] = 0;
                        drag_btn_spdy[drag_id] = 0;
                        if (hosei_flg == 2)
                        {
                            drag_start_x[drag_id] = hosei_sa + drag_start_x[drag_id];
                            drag_start_y[drag_id] = hosei_y + drag_start_y[drag_id];
                        }
                    }
                }
                else if (del_y > 0)
                {
                    add_idx = del_y * -1 / height * retu - retu;
                    del_y = del_y % height - height;
                    if (drag_btn_idx[drag_id] + add_idx < 0)
                    {
                        del_y = 0;
                        drag_btn_idx[drag_id] = 0;
                        add_idx = 0;
                        drag_btn_addy[drag_id] = 0;
                        drag_btn_spdy[drag_id] = 0;
                        if (hosei_flg == 2)
                        {
                            drag_start_x[drag_id] = hosei_sa + drag_start_x[drag_id];
                            drag_start_y[drag_id] = hosei_y + drag_start_y[drag_id];
                        }
                    }
                }
                // Codes 6 to 9 give a negative y speed and codes 14 up to KEY_DIR_3 a positive
                // one, built the same way as on x.
                if (key_dir >= 6 && key_dir <= 9)
                {	//上方向
                    drag_btn_spdy[drag_id] = -(gameSystem.KEY_DIR_6 + (key_dir - 6) * 10) * 65535;
                    drag_btn_addy[drag_id] = hosei_y;
                }
                else if (key_dir >= 14 && key_dir <= gameSystem.KEY_DIR_3)
                {	//下方向
                    drag_btn_spdy[drag_id] = (gameSystem.KEY_DIR_6 + (key_dir - 14) * 10) * 65535;
                    drag_btn_addy[drag_id] = hosei_y;
                }
            }
        }
        list_start = drag_btn_idx[drag_id];
        // Only when the list rests on an item edge is the cursor list_idx pulled into the window
        // of gyo*retu items that starts at list_start+add_idx. From before the window it goes to
        // the first row and keeps its column; from past it, it moves back by whole rows. Example:
        // retu 3, gyo 2, start 6, list_idx 14: the window ends at 12, so 14 - ((14-12)/3 + 1)*3 =
        // 11.
        if (del_x == 0 && del_y == 0)
        {
            if (list_idx < list_start + add_idx)
            {	//下端ﾁｪｯｸ
                list_idx = list_start + add_idx + list_idx % retu;
            }
            else if (list_idx >= list_start + add_idx + gyo * retu)
            {	//上端ﾁｪｯｸ
                list_idx = list_idx - ((list_idx - (list_start + add_idx + gyo * retu)) / retu + 1) * retu;
            }
        }
        // Stored for drag_button_draw_ctrl, which adds them to the draw position.
        drag_btn_add_idx[drag_id] = add_idx;
        drag_btn_add_posx[drag_id] = del_x;
        drag_btn_add_posy[drag_id] = del_y;
        return ret_key_dir;
    }
    //===============================================================================
    /*!
 @brief     ドラッグボタン描画座標を返却する
 @param[in] drag_id 0～drag_max-1
 @param[in/out] x
 @param[in/out] y
 @param[in/out] list_start
 @return    リストのindex(list_start)
 */
    //===============================================================================
    int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
    {
        int up, total, del_x, del_y, idx, hosei_flg, on_flg;
        int list_all_num, retu, gyo;
        GameLib gameLib_work = gameLibWork;
        // Inactive slot: x, y and list_start stay unchanged and 0 is returned.
        if (drag_set_flg[drag_id] == 0)
            return 0;
        list_all_num = drag_btn_list_all_num[drag_id];
        retu = drag_btn_retu[drag_id];
        gyo = drag_btn_gyo[drag_id];
        idx = drag_btn_idx[drag_id];
        idx += drag_btn_add_idx[drag_id];
        if (drag_btn_mode[drag_id] == 0)
        {
            total = gyo;
            if (drag_btn_add_posx[drag_id] != 0 ||
                drag_btn_add_posy[drag_id] != 0 ||
                drag_btn_hoseix[drag_id] != 0 ||
                drag_btn_hoseiy[drag_id] != 0 ||
                drag_btn_spdx[drag_id] != 0 ||
                drag_btn_spdy[drag_id] != 0)
                total += 1;
        }
        else
        {
            total = gyo * retu;
            if (drag_btn_add_posx[drag_id] != 0 ||
                drag_btn_add_posy[drag_id] != 0 ||
                drag_btn_hoseix[drag_id] != 0 ||
                drag_btn_hoseiy[drag_id] != 0 ||
                drag_btn_spdx[drag_id] != 0 ||
                drag_btn_spdy[drag_id] != 0)
                total += retu;
        }
        del_y = del_x = 0;
        hosei_flg = 0;
        // While dragging (stat 1) or while inertia or a snap runs, the stored remainder is added
        // on the scroll axis only, list_start becomes drag_btn_idx plus drag_btn_add_idx, and 1 is
        // returned. At rest the caller's values are left alone and 0 is returned.
        if (drag_btn_stat[drag_id] == 1 ||
            drag_btn_spdx[drag_id] != 0 ||
            drag_btn_spdy[drag_id] != 0 ||
            drag_btn_hoseix[drag_id] != 0 ||
            drag_btn_hoseiy[drag_id] != 0)
        {
            if (drag_btn_mode[drag_id] == 0)
                del_x = drag_btn_add_posx[drag_id];
            else
                del_y = drag_btn_add_posy[drag_id];
            hosei_flg = 1;
        }
        on_flg = 0;
        if (hosei_flg != 0 || drag_btn_stat[drag_id] == 1)
        {
            on_flg = 1;
            x += del_x;
            y += del_y;
            list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
        }
        return on_flg;
    }
    //===============================================================================
    /*!
 @brief     ドラッグボタン処理
 @param[in] drag_id 0～drag_max-1
 @return    なし
 */
    //===============================================================================
    void dram_roll_init(int drag_id, int mode, int dram_width, int dram_height, short[] dram_list, string[] dram_str_list, short[] dram_icon_list, int width, int height, ref short list_all_num, int dsp_max, int idx, int select_idx)
    {
        int i, j, list_num;
        // j keeps the count as passed in, for the one-entry check at the end.
        j = list_all_num;
        // A short list is extended by appending copies of the original block to each given array
        // until the count exceeds dsp_max. Example: 2 entries with dsp_max 5 grow 2, 4, 6. The
        // arrays have to be long enough already, and the new count goes back through list_all_num.
        if (list_all_num <= dsp_max)
        {
            list_num = list_all_num;
            while (list_all_num <= dsp_max)
            {
                for (i = 0; i < list_num; i++)
                {	//倍に増やす
                    dram_list[(i + list_all_num)] = dram_list[i];
                    if (dram_str_list != null)
                        dram_str_list[(i + list_all_num)] = dram_str_list[i];
                    if (dram_icon_list != null)
                        dram_icon_list[(i + list_all_num)] = dram_icon_list[i];
                }
                list_all_num += (short)list_num;
            }
        }
        // Same state as drag_button_init, with one item per row, plus the drum's own lists and
        // size.
        drag_btn_mode[drag_id] = mode;
        drag_btn_width[drag_id] = width;		// button width
        drag_btn_height[drag_id] = height;	// button height
        drag_btn_list_all_num[drag_id] = list_all_num;
        drag_btn_retu[drag_id] = 1;//＝縦せんたく
        drag_btn_gyo[drag_id] = dsp_max;
        // A negative idx is wrapped once by the extended list length.
        if (idx < 0)
            idx += list_all_num;
        drag_btn_stat[drag_id] = 0;
        drag_btn_idx[drag_id] = idx;
        drag_btn_add_idx[drag_id] = 0;
        drag_btn_spdx[drag_id] = 0;
        drag_btn_spdy[drag_id] = 0;
        drag_btn_addx[drag_id] = 0;
        drag_btn_addy[drag_id] = 0;
        drag_btn_hoseix[drag_id] = 0;
        drag_btn_hoseiy[drag_id] = 0;
        drag_btn_hosei_addx[drag_id] = 0;
        drag_btn_hosei_addy[drag_id] = 0;
        drag_btn_add_posx[drag_id] = 0;
        drag_btn_add_posy[drag_id] = 0;
        drag_btn_select_idx[drag_id] = select_idx;
        drag_btn_select_roll_cnt[drag_id] = 0;
        dram_roll_list[drag_id] = dram_list;
        dram_roll_str_list[drag_id] = dram_str_list;
        dram_roll_icon_list[drag_id] = dram_icon_list;
        dram_roll_width[drag_id] = dram_width;
        dram_roll_height[drag_id] = dram_height;
        dram_roll_move_flg[drag_id] = 0;
        // Set when exactly one entry was passed in, even though that entry was copied above.
        if (j == 1)
        {	//list_all_numが1のみ変更不可
            dram_roll_move_flg[drag_id] = 1;
        }
    }

    //ドラッグズームリスト（1つ選択）リストのｴﾘｱを指定する
    public void dram_area_set(int drag_id, int x, int y, int x2, int y2, int wh2, int ht2)
    {
        // The touch area is the whole drum. The key-cell offset centres a button across the drum
        // width and places the cell grid so that row gyo/2, at button-height spacing, is centred
        // on the drum. Example: drum height 300, button height 50, gyo 5: 150 - 25 - 100 = 25, and
        // row 2 then covers 125 to 175.
        drag_area_set_sub(drag_id,
                          x,
                          y,
                          dram_roll_width[drag_id],
                          dram_roll_height[drag_id],
                          x2,
                          y2,
                          wh2,
                          ht2,
                          (dram_roll_width[drag_id] - drag_btn_width[drag_id]) / 2,
                          dram_roll_height[drag_id] / 2 - drag_btn_height[drag_id] / 2 - drag_btn_height[drag_id] * (drag_btn_gyo[drag_id] / 2),
                          drag_btn_gyo[drag_id],
                          1,
                          drag_btn_width[drag_id],
                          drag_btn_height[drag_id],
                          0,
                          drag_btn_height[drag_id]
        );
    }
}
