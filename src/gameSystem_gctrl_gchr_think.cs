public partial class gameSystem
{
    //--------------------------------------------------------------
    //	キャラ（ポリゴン）描画(自由座標)、汎用
    //--------------------------------------------------------------
    void draw_chr_sub_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg)
    {
        int sizeX;
        int sizeY;
        int oldx;
        int oldy;
        int dot_line;
        // These offsets are added to the source-image position, not to the screen position, so
        // they shift which part of the image is cut out.
        int baseScOfsX = app.chr_disp_off_x;
        int baseScOfsY = app.chr_disp_off_y;

        // dot_line is the bottom clip edge. The right edge comes from app.scr_put_dot_size_x.
        dot_line = app.draw_chr_line;
        /*pri<0 1=表示優先度最前面 -1=表示優先度最前面 -9999=キング以下 -20000=デリート以下(計算しない) 優先度計算しない*/
        if (pri < -10000)
        {
            // Anything below -10000 becomes -1. Values from -10000 to -1 match neither branch and
            // are passed on unchanged.
            pri = -1;
        }
        else if (pri >= 0)
        {
            if (pri == 0)
            {
                // The y used is the caller's value, taken before clipping and before the scroll
                // offset, so a sprite at y=120 gets priority 120.
                pri = y;  //0=表示優先度にＹ座標をセット
            }
            else
            {
                // 0x2400 is 9216, so an explicit priority of 5 becomes 9221, numerically above any
                // y-derived priority from a y below 9216.
                pri += 0x2400; //Ｙ座標にゾーンより＋をして基点座標をキャラクタの表
            }
        }

        // Each pattern takes four chr_ptn entries: source x, source y, width and height, in the
        // order the sprite request below uses them. They are doubled into dot units here and
        // halved again in the request.
        pat *= 4;
        sizeX = chr_ptn[pat + 2] * 2;
        oldx = 0;
        // With zoomFlg set, the sprite is neither clipped nor shifted for negative coordinates, so
        // oldx and oldy stay zero.
        if (zoomFlg == 0)
        {		//拡大縮小が有るときは無し
            /*左右の座標チェック*/
            if (x + sizeX > app.scr_put_dot_size_x)
            {
                // Right-edge clip trims the width to what still fits. With a 480-dot area, x=460
                // and sizeX=64, the width becomes 20; zero or less means nothing is visible.
                sizeX = app.scr_put_dot_size_x - x;
                if (sizeX <= 0)
                {
                    return;
                }
            }
            else if (x + sizeX <= 0)
            {
                // The sprite lies entirely left of the area.
                return;
            }

            /*負の座標を補正*/
            oldx = 0;
            // A negative x moves the drawing to 0 and records the hidden amount in oldx. For
            // example, x=-10 gives oldx=10, which later advances the source x and shrinks the
            // drawn width by the same amount.
            if (x < 0)
            {
                oldx = 0 - x;
                x = 0;
            }
        }

        // Vertical handling mirrors the horizontal one, clipping against dot_line instead of the
        // screen width.
        sizeY = chr_ptn[pat + 3] * 2;
        oldy = 0;
        if (zoomFlg == 0)
        {		//拡大縮小が有るときは無し

            /*上下の座標チェック*/
            if (y + sizeY > dot_line)
            {
                sizeY = dot_line - y;
                if (sizeY <= 0)
                {
                    return;
                }
            }
            else if (y + sizeY <= 0)
            {
                return;
            }

            /*負の座標を補正*/
            oldy = 0;
            if (y < 0)
            {
                oldy = 0 - y;
                y = 0;
            }
        }

        /*座標補正*/
        x += app.scr_ofs_x;
        // Scroll offsets are applied only after clipping, so the clip tests work in
        // screen-relative coordinates.
        y += app.scr_ofs_y;

        // A zoom under 100 on either axis shrinks the sprite. The position is then moved so the
        // sprite stays centred horizontally and keeps its bottom edge; zoom values from 100 up
        // leave the position alone.
        if (zoomX < 100 || zoomY < 100)
        {
            // A zoom below 1 on either axis draws nothing.
            if (zoomX < 1 || zoomY < 1)
            {
                return;
            }
            else
            {
                if (zoomFlg == 0)
                {
                    // Example: sizeX=64, oldx=0 and zoomX=50 add 32-16=16 to x; sizeY=80, oldy=0
                    // and zoomY=50 add 80-40=40 to y. The shift only happens when zoomFlg is 0,
                    // the same case in which clipping ran.
                    x += (sizeX / 2) - (((sizeX / 2) - oldx) * zoomX) / 100;
                    y += sizeY - ((sizeY - oldy) * zoomY) / 100;
                }
            }
        }

        // At least two dots must remain on each axis, which leaves at least one source unit after
        // halving.
        if ((oldx >= 0) && (oldy >= 0) &&
            (sizeY - oldy > 1) && (sizeX - oldx > 1))
        {
            // A negative idx, or an all_img slot holding -1, means no sprite is requested.
            if ((idx >= 0) && (shared_data.all_img[idx] != -1))
            {
                /*各情報をセット*/
                SprReqSub(shared_data.all_img[idx],
                           x,	//x
                           y,	//y
                           (chr_ptn[pat] * 2 + oldx + baseScOfsX) / 2,	//img_x//oldx追加
                           (chr_ptn[pat + 1] * 2 + oldy + baseScOfsY) / 2,	//img_y//oldy追加
                           (sizeX - oldx) / 2,	//size_x//oldx引く
                           (sizeY - oldy) / 2,	//size_y//oldy引く
                           0,0,//headx,heady
                           zoomX * 2,
                           zoomY * 2,
                           0,//degre
                           pri,//pri
                           0,//chgCol
                           alpha,//alpha
                           100//volume
                            );
            }
        }
    }

    //--------------------------------------------------------------
    //	キャラ（ポリゴン）切り出し描画(自由座標)、汎用
    //--------------------------------------------------------------
    void draw_chr_cut(GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY, int ofsx, int ofsy, int pri, int alpha, int zoom)
    {
        // The ofsx/ofsy anchor is removed first, so every later test, including the pri=0 case,
        // uses the shifted position.
        x -= ofsx;
        y -= ofsy;

        int sizeX;
        int sizeY;
        int oldx;
        int oldy;
        // Unlike draw_chr_sub_sub, this always clips. It takes its source rectangle (sx, sy, sizX,
        // sizY) directly in dot units instead of from chr_ptn.
        int dot_line = app.draw_chr_line;
        /*pri<0 1=表示優先度最前面 -1=表示優先度最前面 -9999=キング以下 -20000=デリート以下(計算しない) 優先度計算しない*/
        if (pri < -10000)
        {
            pri = -1;//表示優先度最前面(見合ったイメージを入力)
        }
        else if (pri != -1)
        {
            // Every value other than -1 is rewritten here, negatives included. For example, -9999
            // becomes -9999+0x2400=-783, whereas draw_chr_sub_sub passes negatives through
            // unchanged.
            if (pri == 0)
            {
                // y here already has ofsy subtracted, but no clipping or scroll has been applied.
                pri = y;  //0=表示優先度にＹ座標をセット
            }
            else
            {
                pri += 0x2400; //Ｙ座標にゾーンより＋をして基点座標をキャラクタの表
            }
        }

        sizeX = sizX;
        oldx = 0;
        /*左右の座標チェック*/
        if (x + sizeX > app.scr_put_dot_size_x)
        {
            // Right-edge clip: x=460 with sizX=64 on a 480-dot area leaves 20 dots; zero or less
            // returns without drawing.
            sizeX = app.scr_put_dot_size_x - x;
            if (sizeX <= 0)
            {
                return;
            }
        }
        else if (x + sizeX <= 0)
        {
            return;
        }

        /*負の座標を補正*/
        oldx = 0;
        if (x < 0)
        {
            // The hidden left part is recorded in oldx; it is added to sx and subtracted from the
            // width in the request, so the source skips exactly what is off-screen.
            oldx = 0 - x;
            x = 0;
        }

        sizeY = sizY;
        oldy = 0;

        /*上下の座標チェック*/
        if (y + sizeY > dot_line)
        {
            // Bottom clip against dot_line, the same way as the right edge.
            sizeY = dot_line - y;
            if (sizeY <= 0)
            {
                return;
            }
        }
        else if (y + sizeY <= 0)
        {
            return;
        }

        /*負の座標を補正*/
        oldy = 0;
        if (y < 0)
        {
            // Same for the top: the hidden rows go into oldy and are skipped in the source.
            oldy = 0 - y;
            y = 0;
        }

        /*座標補正*/
        x += app.scr_ofs_x;
        // Scroll offsets are added only after clipping.
        y += app.scr_ofs_y;

        // One zoom value serves both axes. Below 100 the sprite is kept centred horizontally and
        // bottom-aligned; below 1 nothing is drawn.
        if (zoom < 100)
        {
            if (zoom < 1)
            {
                return;
            }
            else
            {
                // Example: sizeX=40, sizeY=40 and zoom 25 add 20-5=15 to x and 40-10=30 to y.
                x += (sizeX / 2) - (((sizeX / 2) - oldx) * zoom) / 100;
                y += sizeY - ((sizeY - oldy) * zoom) / 100;
            }
        }

        // At least two visible dots per axis are needed, giving at least one source unit after
        // halving.
        if ((oldx >= 0) && (oldy >= 0) && (sizeY - oldy > 1) && (sizeX - oldx > 1))
        {
            if ((idx >= 0) && (shared_data.all_img[idx] != -1))
            {
                // The dot-unit rectangle is halved back to source units, and the zoom is passed
                // doubled on both axes.
                SprReq(shared_data.all_img[idx],
                        x,	//x
                        y,	//y
                        (sx + oldx) / 2,	//img_x//oldx追加
                        (sy + oldy) / 2,	//img_y//oldy追加
                        (sizeX - oldx) / 2,	//size_x//oldx引く
                        (sizeY - oldy) / 2,	//size_y//oldy引く
                        0, 0,//headx,heady
                        zoom * 2,
                        zoom * 2,
                        0,//degre
                        pri,//pri
                        0//chgCol
                         );
            }
        }
    }

    //--------------------------------------------------------------
    // 描画チェック(object)
    //--------------------------------------------------------------
    bool obj_draw_chk(GameLib app, int num)
    {
        //--------------------------------------------------------------
        //	戦闘中のプレイヤ表示では無い
        //--------------------------------------------------------------
        if ((num == app.ply_act_num) && (app.ply_act_flg != 4) && (app.ply_act_flg != 11))
        {
            // The acting character is hidden unless ply_act_flg is 4 or 11; with ply_act_flg 2, a
            // num equal to ply_act_num returns false.
            return false;
        }

        //--------------------------------------------------------------
        //	エフェクトのプレイヤ集中線では無い
        //--------------------------------------------------------------
        if ((app.ply_efe_cnt >= 0) && (num != 1) && ((app.ply_efe_num == 3) || (app.ply_efe_num == 4)))
        {
            // While player effect 3 or 4 runs (ply_efe_cnt at 0 or more), every object except
            // index 1 is hidden.
            return false;
        }

        return true;
    }


    //--------------------------------------------------------------
    // プレイヤー描画チェック
    //--------------------------------------------------------------

    int ply_disp_chk(GameLib app, int num)
    {
        //--------------------------------------------------------------
        //種別がキャラクタでは無い（イベントマップパーツの表示の場合）
        //--------------------------------------------------------------
        if (((app.gchr_flg[num] & 1) == 0) || (app.gchr_char_type[num] != 1))
        {
            // Returns -1 unless bit 0 of gchr_flg is set and gchr_char_type is 1; only then does
            // it return 1.
            return -1;
        }
        return 1;
    }

    //--------------------------------------------------------------
    // 敵やNPCの影描画判定
    //--------------------------------------------------------------

    int monster_shadow_disp_chk(GameLib app, int num)
    {
        int flg = 1;
        int statIdx;
        int actstat;

        // Only the low 16 bits of gchr_stat_idx select the status entry.
        statIdx = (app.gchr_stat_idx[num]) & 0xffff;

        // Field 13 of the monster status is a bit set. Bit value 2 turns the shadow off (result
        // 0); otherwise the result stays 1.
        actstat = monster_status_get(app, statIdx, 13);
        if ((actstat & 2) != 0)
        {
            flg = 0;
        }

        return flg;
    }

    // 画面内にキャラクターがいるかチェックする
    //--------------------------------------------------------------
    bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mod)
    {
        int sizX, sizY;
        // mod 0 tests a character using its gchr_atr_size box. Any other mod tests a tama entry
        // using tama_size_x/y.
        if (mod == 0)
        {
            // These count as on-screen without a position test: indices 0 and 1 while scr_flg[15]
            // is set, the acting character, and characters with flag 0x2000.
            if (((num < 2) && (app.scr_flg[15] != 0)) ||
                ((app.ply_act_num == num) || (app.gchr_flg[num] & 0x2000) != 0))
            {
                return true;
            }
            sizX = app.gchr_atr_size_x[num];
            sizY = app.gchr_atr_size_y[num];
            // A character with no positive x size is tested as a 60x60 box; its y size is replaced
            // too, even if it was set.
            if (sizX <= 0)
            {
                sizX = sizY = 60;
            }
        }
        else
        {
            sizX = app.tama_size_x[num];
            sizY = app.tama_size_y[num];
        }

        // Views 0 through scr_hensu[290] inclusive are tested, so a value of 0 still checks one
        // view.
        for (int i = 0; i <= app.scr_hensu[290]; i++)
        {
            // A box counts if it overlaps the view grown by ofs on every side, plus a further 60
            // dots on the left and top. With a view at x 0 and ofs 0, a box at x=-100 with width
            // 50 has its right edge at -50, past -60, so it counts.
            if (((x + sizX) > (app.v2_scr_x[i] - ofs - 60)) &&
                (x < (app.v2_scr_x[i] + ofs + app.v2_scr_put_dot_size_x[i])) &&
                ((y + sizY) > (app.v2_scr_y[i] - ofs - 60)) &&
                (y < (app.v2_scr_y[i] + ofs + app.v2_scr_put_dot_size_y[i])))
            {
                // The first overlapping view is enough.
                return true;
            }
        }
        return false;
    }

    //--------------------------------------------------------------
    // プレイヤー表示
    //--------------------------------------------------------------
    void ply_efe_draw_clr(GameLib app)
    {
        // Only ply_plt_cnt is reset to 0.
        app.ply_plt_cnt = 0;
    }

    //--------------------------------------------------------------
    //	キャラクタ単体思考
    //--------------------------------------------------------------
    //戻り値 1:イベントチェックを行う  0:イベントチェックを行わない
    int gctrl_gchr_think(GameLib app, int num, int flg)
    {
        sbyte temp;
        int typ;
        int hit;
        int pos_hit;
        int nx;
        int npx;
        int act_next_px;
        int addp;
        int mod;
        int mxx;
        int py;
        int sta;
        int img;
        int wsnd;
        int k;
        int npc;
        // px_s is 1 for normal characters and 2 for large ones (set below). It is passed to every
        // gctrl_gchr_move call in this method.
        int px_s = 1;

        // mod drops to 0 only in the branch for a character still travelling or with a bounce,
        // pulse or turn pending. The movement-script step further down needs mod nonzero.
        mod = 1;
        // typ 1 skips this frame entirely, -1 marks an off-screen character that is still
        // processed, and 0 is a normal run.
        typ = 0;

        // Characters from index 2 up with char type 1, not acting and move type not 9, lying
        // outside the scroll area, are skipped. When the frame-skip test below also applies, it
        // overwrites typ.
        if ((num >= 2) && (app.gchr_move_type[num] != 9) && (app.gchr_char_type[num] == 1) &&
                (app.ply_act_num != num) && (scroll_area_chk(app, app.gchr_x[num], app.gchr_y[num]) == 0))
        {
            //スクロールで非表示範囲にある
            typ = 1;
        }
        // Characters outside every view think on alternate frames, split by index parity. When
        // game_think_cnt is even, even indices are skipped and odd ones run; the next frame swaps.
        if ((app.gchr_move_type[num] != 9) && ((app.gchr_flg[num] & 0x10000) == 0) && (app.gchr_atr_type[num] != 1) && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], KEY_ALL_WORK_IDX, 0))
        {
            //--------------------------------------------------------------
            //思考ルーチンを毎度行わない(フレーム飛ばし)
            //--------------------------------------------------------------
            if (((app.game_think_cnt) & 1) == (num & 1))
            {
                typ = 1;
            }
            else
            {
                typ = -1;
            }
        }

        // hit is the movement-script slot driving this character, or -1 when it has none. It
        // indexes all the move_* tables below.
        hit = move_chr_chk(app, num);

        // Also skipped: dead characters, and off-screen characters with no script, no 0x2000 flag
        // and a move type other than 5. These skip every frame, not just alternate ones.
        if ((typ == 1) || !gchr_chk_life(app, num) || (((app.gchr_flg[num] & 0x2000) == 0) && (hit == -1)
            && (app.gchr_move_type[num] != 5) && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], KEY_ALL_WORK_IDX, 0)))
        {
            // On a skip, a pending gchr_out_cnt is turned into flag 16 and a 120-frame
            // gchr_think_cnt, and the count is cleared.
            if (app.gchr_out_cnt[num] > 0)
            {
                app.gchr_flg[num] |= 16;
                app.gchr_think_cnt[num] = 120;
                app.gchr_out_cnt[num] = 0;
            }
            // Returning 1 asks the caller to run its event check.
            return 1;
        }

        // The pre-move position is saved for all move types except 5.
        if (app.gchr_move_type[num] != 5)
        {
            app.gchr_bef_x[num] = app.gchr_x[num];
            app.gchr_bef_y[num] = app.gchr_y[num];
        }

        addp = 0;

        // px_s becomes 2 for image numbers under 62 whose attribute width exceeds 60 dots.
        if (app.gchr_image_num[num] < 62 && app.gchr_atr_size_x[num] > 60)
        {
            //軍艦に乗っている以外で大サイズのキャラクタ
            px_s = 2;
        }

        // At most one of these branches runs, tested in this order: battle action, effects 3 to 5,
        // move type 5, still moving, acting character attached to the player.
        if (app.ply_act_flg > 0)
        {
            //--------------------------------------------------------------
            //プレイヤーキャラクタ戦闘中思考ルーチン                          
            //--------------------------------------------------------------
            if ((app.ply_act_flg == 10) && (num >= 2) && (app.ply_act_num != num))
            {
                // Action flag 10 stops every non-acting character from index 2 upward.
                return 1;
            }
            else if (((app.ply_act_flg != 11) || (num >= 2)) && ((app.scr_hensu[3700] & 0x30) != 0))
            {
                // With bits 0x30 of scr_hensu[3700] set, only the acting character and the player
                // index carry on.
                if (((num != app.ply_act_num) && (num != app.plyIdx)))
                {
                    return 1;
                }
            }
            else if ((app.ply_act_flg != 11) || (app.move_masu_flg != 2))
            {
                // Otherwise only the acting character carries on, except under action flag 11 with
                // move_masu_flg 2, where all indices reach the next test.
                if (num != app.ply_act_num)
                {
                    return 1;
                }
            }

            if ((app.ply_act_flg == 11) && (num >= 2))
            {
                // Under action flag 11, indices 2 and up always stop here, so only 0 and 1 reach
                // ply_act_go.
                return 1;
            }

            // ply_act_go supplies the return value. mod is still 1, so the script step below can
            // also run.
            addp = ply_act_go(app, num);
        }
        else if ((app.ply_efe_num >= 3) && (app.ply_efe_num <= 5) && (app.ply_efe_cnt >= 0))
        {
            // During player effects 3, 4 and 5, only the player index continues, reaching the
            // script step with addp 0.
            if (num != app.plyIdx)
            {
                return 1;
            }
        }
        else if (app.gchr_move_type[num] == 5)
        {
            if (app.plyDth == 0)
            {
                // Move type 5 moves only while plyDth is 0; its speed is also the step length.
                sta = app.gchr_spd[num];
                if (sta > 0)
                {
                    // gchr_think_cnt acts as a delay. It counts down, clamped at 0, and movement
                    // along gchr_move_muki resumes once it is 0.
                    if (app.gchr_think_cnt[num] == 0)
                    {
                        gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)sta, 3, app.gchr_spd[num], px_s);
                    }
                    else
                    {
                        app.gchr_think_cnt[num]--;
                        if (app.gchr_think_cnt[num] < 0)
                        {
                            app.gchr_think_cnt[num] = 0;
                        }
                    }
                }
                else
                {
                    // A speed of zero or less hands the character to mov_flor_flg_chk instead.
                    mov_flor_flg_chk(app, num);
                }
            }
        }
        else if (((num == app.plyIdx) &&
            ((app.ply_fmov_x[num] != app.gchr_object_x[num] * 65536) ||
            (app.ply_fmov_y[num] != app.gchr_object_y[num] * 65536))) ||
            ((num != app.plyIdx) &&
            ((app.gchr_x[num] != app.gchr_object_x[num]) || (app.gchr_y[num] != app.gchr_object_y[num]))) ||
            (app.gchr_old_z[num] != 0) || (app.gchr_add_pru_cnt[num] != 0) || (app.gchr_rot_add[num] != 0))
        {
            // The player index compares its 16.16 fixed-point position (ply_fmov, pixel times
            // 65536) with the target; other characters compare whole pixels. mod 0 keeps the
            // script waypoint from advancing this frame.
            mod = 0;

            // Applies while a queued next-position key is held by the player and
            // sys_save[KEY_DIR_14] is at most 1. Key bits are dropped on an axis once the player
            // is closer than one step on it.
            if ((num == app.plyIdx) && (app.sys_save[KEY_DIR_14] <= 1) && (app.ply_next_pos_key != 0))
            {
                // nx and npx become absolute distances. For example, next x 100, current x 97 and
                // speed 4 give 3, so bits 0xc0 are cleared.
                nx = app.ply_next_pos_x - app.gchr_x[num];
                npx = app.ply_next_pos_y - app.gchr_y[num];

                if (nx < 0)
                {
                    nx *= -1;
                }
                if (npx < 0)
                {
                    npx *= -1;
                }

                if (nx < app.gchr_spd[num])
                {
                    app.ply_next_pos_key &= ~(long)0x000000c0;
                }
                if (npx < app.gchr_spd[num])
                {
                    app.ply_next_pos_key &= ~(long)0x00000009;
                }
            }

            // gctrl_gchr_move_add advances the movement and sets addp; the key handling below may
            // force it back to 0.
            addp = gctrl_gchr_move_add(app, num, 1, hit);

            app.gchr_stp_cnt[num] = 0;

            // chg_key_flgw of -1 on the player marks a pending switch. Both outcomes set it to 6,
            // so this block runs once.
            if ((num == app.plyIdx) && (app.chg_key_flgw == -1))
            {
                // Needs one of the 0x20c00000 bits in chg_key_flg, with scr_hensu[269] and [270]
                // each 0 or 1.
                if (((app.chg_key_flg & 0x20c00000) != 0) && (app.scr_hensu[269] >= 0) && (app.scr_hensu[269] < 2)
                    && (app.scr_hensu[270] >= 0) && (app.scr_hensu[270] < 2))
                {
                    //			続けて戦闘の場合	
                    app.chg_key_flgw = 6;
                    app.chg_key_flg = 0;
                    app.last_sepa_cnt = 6;

                    // The full switch also needs bits 0x4c of scr_hensu[3700] and scr_flg[1702] to
                    // be clear.
                    if ((((app.scr_hensu[3700]) & 0x4c) == 0) && (app.scr_flg[1702] == 0))
                    {
                        ply_main_chg(app);

                        // Only a continue_flg other than 2 calls sp_chr_save with scr_hensu[299]
                        // and [300].
                        if (app.continue_flg != 2)
                        {
                            sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                        }
                        else
                        {
                            app.last_sepa_cnt = 20;	//プレイヤ位置で保存の際は最後に通過した分けれ目から
                        }

                        // All four joystick words are zeroed here; the other branch clears only
                        // joyTrg and joy.
                        app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0x00000000;

                        snd_req_sub(app, KEY_DIR_9, 1);
                        addp = 0;
                    }
                }
                else
                {
                    //			ダンジョン内で戦闘の時(戦闘だけは戻る)
                    app.chg_key_flgw = 6;
                    app.joyTrg = app.joy = 0x00000000;
                    addp = 0;
                }
            }

            app.gchr_stp_cnt[num] = 0;

            // The pulse alternates gchr_add_pru between 3 and 0, and the count drops each time the
            // value is found at 0. A count of 2 starting at 3 yields 0, 3, 0, 0 over four frames
            // and then stops.
            if (app.gchr_add_pru_cnt[num] != 0)
            {
                if (app.gchr_add_pru[num] == 0)
                {
                    app.gchr_add_pru_cnt[num]--;
                    if (app.gchr_add_pru_cnt[num] == 0)
                    {
                        app.gchr_add_pru[num] = 0;
                    }
                    else
                    {
                        app.gchr_add_pru[num] = 3;
                    }
                }
                else
                {
                    app.gchr_add_pru[num] = 0;
                }
            }
            if (app.gchr_rot_add[num] != 0)
            {

                // The last decimal digit of gchr_rot_add is the wait. With 12, k=2 and a quarter
                // turn happens every third frame: the counter runs 0, 1, 2 and steps at 2. Values
                // below KEY_DIR_6 turn by -1, others by +1.
                k = app.gchr_rot_add[num] % 10;
                mxx = 1;
                if (app.gchr_rot_add[num] < KEY_DIR_6)
                {
                    mxx = -1;
                }

                if ((app.gchr_rot_cnt[num] & 0xff) >= k)
                {
                    app.gchr_muki[num] += (sbyte)mxx;
                    // Facing wraps over four values, so 3+1 gives 0. The turn ends when facing
                    // returns to gchr_rot_muki, the facing it had when the turn was started below,
                    // which takes four steps.
                    app.gchr_muki[num] &= 3;
                    if (app.gchr_muki[num] == app.gchr_rot_muki[num])
                    {
                        app.gchr_rot_add[num] = 0;
                    }
                    app.gchr_rot_cnt[num] = 0;
                }
                else
                {
                    app.gchr_rot_cnt[num]++;
                }
            }

            // A bounce: gchr_object_z is the vertical speed, reduced by 256 each frame and added
            // to gchr_z. gchr_old_z counts the bounces left.
            if (app.gchr_old_z[num] != 0)
            {
                // A nonzero gchr_bef_z spins the character a quarter turn every frame while
                // airborne: 1 turns by -1, any other value by +1.
                if (app.gchr_bef_z[num] != 0)
                {
                    mxx = 1;
                    if (app.gchr_bef_z[num] == 1)
                    {
                        mxx = -1;
                    }
                    app.gchr_muki[num] += (sbyte)mxx;	//方向転換
                    app.gchr_muki[num] = (sbyte)(app.gchr_muki[num] & 3);
                }

                app.gchr_object_z[num] -= 256;
                app.gchr_z[num] += app.gchr_object_z[num];
                // Starting from speed 576, the height runs 320, 384, 192, then clamps to 0 on the
                // fourth frame. A further bounce restarts from gchr_make_z.
                if (app.gchr_z[num] <= 0)
                {
                    app.gchr_z[num] = 0;
                    app.gchr_old_z[num]--;
                    if (app.gchr_old_z[num] > 0)
                    {
                        app.gchr_object_z[num] = app.gchr_make_z[num];
                    }
                }
            }
            else if ((hit != -1) &&
                (app.gchr_x[num] == app.gchr_object_x[num]) && (app.gchr_y[num] == app.gchr_object_y[num]) &&
                (app.gchr_old_z[num] != 0) && (app.gchr_add_pru_cnt[num] == 0) && (app.gchr_rot_add[num] == 0))
            {
                mod = 1;
            }
        }
        else if ((app.ply_act_num == num) && ply_status_chk(app, 0))
        {
            if (app.ply_act_num == 1)
            {
                // When the acting character is index 1, it also copies the player's facing.
                app.gchr_move_muki[num] = temp = app.gchr_muki[num] = app.gchr_muki[app.plyIdx];//二号機（痛い…）
            }

            // Puts the acting character on the player's x. Its y is the player's y minus its
            // height plus 9: player y 200 with size y 48 gives 200-47+8=161.
            py = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
            app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
            app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)py;

            if (app.ply_act_num < 2)
            {
                // Indices 0 and 1 also get their 16.16 positions set to match the new pixel
                // position.
                app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
                app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
            }
        }

        // Skipped in a frame where the moving branch ran, and whenever gchr_flg bit value 2 is
        // set.
        if ((mod != 0) && ((app.gchr_flg[num] & 2) == 0))	//後に描画するルーチンの違いを考慮
        {
            app.gchr_flg[num] &= ~0x0200;		//移動中ビットをおろす

            // Flag 0x400 starts a one-time wrap-up; the flag is cleared below, either now or once
            // gchr_stp_cnt turns positive.
            if ((app.gchr_flg[num] & 0x0400) != 0)
            {
                //--------------------------------------------------------------
                //	移動処理終了中の描画向き処理
                //--------------------------------------------------------------
                pos_hit = -1;

                app.gchr_flg[num] |= 192;		//壁判定をありにする

                //--------------------------------------------------------------
                //	移動終了後の向きからアニメーションの向きを計算
                //--------------------------------------------------------------
                temp = (sbyte)((app.gchr_muki[num] + 2) & 3);
                // temp is the opposite facing, so muki 1 gives 3. The step length is 60 divided by
                // cel_move_cnt, which is 15 when cel_move_cnt is 4.
                act_next_px = 60 / cel_move_cnt;

                gctrl_gchr_move(app, num, temp, (short)act_next_px, 1, act_next_px, px_s);

                if (num == app.plyIdx)
                {
                    // talk_chk in mode 3 returns a hit value from the player's position and
                    // facing. A value from 0 to atrWlk[3] starts action 11; otherwise one from 0
                    // to atrWlk[5] sets ply_srp_flg with an 8-frame count.
                    pos_hit = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num], 3);
                    if ((app.atrWlk[3] > 0) && (pos_hit >= 0) && (pos_hit <= app.atrWlk[3]))
                    {
                        ply_act_init(app, num, 11);
                    }
                    else
                    {
                        if ((app.atrWlk[5] > 0) && (pos_hit >= 0) && (pos_hit <= app.atrWlk[5]))
                        {
                            app.ply_srp_flg = 1;
                            app.ply_srp_cnt = 8;
                        }
                    }
                    // The player always returns 1 after this wrap-up.
                    addp = 1;
                }

                // With no hit and flag 0x00100000 set, the bits 0x400, 0xc0 and 0x00100000 are
                // kept until gchr_stp_cnt becomes positive. In every other case they are cleared
                // now.
                if ((pos_hit < 0) && ((app.gchr_flg[num] & 0x00100000) != 0))
                {
                    if (app.gchr_stp_cnt[num] > 0)
                    {
                        app.gchr_flg[num] &= ~(int)0x001004c0;	//移動系以外
                    }
                }
                else
                {
                    app.gchr_flg[num] &= ~(int)0x001004c0;
                    if (app.ply_srp_flg == 0)
                    {
                        // While ply_srp_flg is set, the move direction keeps its old value.
                        app.gchr_move_muki[num] = app.gchr_muki[num];		//歩行以外が終了した時に向いている方角へ
                    }
                    if (app.gchr_dam_cnt[num] > 6)
                    {
                        // The damage counter is capped at 6.
                        app.gchr_dam_cnt[num] = 6;
                    }
                }
            }
            else if (app.gchr_out_cnt[num] != 0)
            {
                // gchr_out_cnt is not changed here. Whenever its low two bits are 0, the facing
                // steps by one, so values 4, 8 and 12 each turn the character.
                if ((app.gchr_out_cnt[num] & 0x0003) == 0)
                {
                    app.gchr_move_muki[num] = temp = app.gchr_muki[num] = (sbyte)((app.gchr_muki[num] + 1) & 3);
                }
            }

            // With a script slot, the character waits, takes the next waypoint or finishes.
            // Without one, the idle checks at the end run instead.
            if (hit != -1)
            {
                // While move_wait_time is positive, it counts down once per think and no other
                // script work happens.
                if (app.move_wait_time[hit] > 0)
                {
                    //--------------------------------------------------------------
                    //待ち処理
                    //--------------------------------------------------------------
                    app.move_wait_time[hit]--;
                    // Holding select on index 0 while scr_flg[59] is set raises
                    // shared_data.frate_high to 200.
                    if (((app.joy & _KEY_DIR_SELECT) != 0) && (app.scr_flg[59] != 0) && (num == 0))
                    {
                        shared_data.frate_high = 200;
                    }
                }
                else if (app.move_pos_idx[hit] < app.move_pos_cnt[hit])
                {
                    //--------------------------------------------------------------
                    //移動座標決定
                    //--------------------------------------------------------------
                    wsnd = 0;
                    mxx = 0;

                    // The waypoint becomes the target. Travel toward it happens on later thinks
                    // through the moving branch above.
                    app.gchr_object_x[num] = app.move_pos_x[hit][app.move_pos_idx[hit]];
                    app.gchr_object_y[num] = app.move_pos_y[hit][app.move_pos_idx[hit]];

                    // A move_jmp value of 2 places the character on the waypoint at once; any
                    // other nonzero value is handled as a warp.
                    if (app.move_jmp[hit][app.move_pos_idx[hit]] == 2)
                    {
                        //--------------------------------------------------------------
                        //	瞬間移動
                        //--------------------------------------------------------------
                        app.gchr_x[num] = app.move_pos_x[hit][app.move_pos_idx[hit]];
                        app.gchr_y[num] = app.move_pos_y[hit][app.move_pos_idx[hit]];

                        if (num < 2)
                        {
                            app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                            app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                        }
                    }
                    else if (app.move_jmp[hit][app.move_pos_idx[hit]] != 0)
                    {
                        //--------------------------------------------------------------
                        //	フェードアウトしてワープ
                        //--------------------------------------------------------------
                        if (app.plyIdx == num)
                        {
                            // For the player, the warp is only recorded (position, facing, current
                            // map) and handed over through local_map_jmp 2 and scr_hensu[6] 6; the
                            // player is not moved here.
                            app.player_walk_end_flg_bk = app.player_walk_end_flg;	//セーブを行わないのでバックアップ必須
                            app.worpPosX = app.move_pos_x[hit][app.move_pos_idx[hit]];
                            app.worpPosY = app.move_pos_y[hit][app.move_pos_idx[hit]];
                            app.worpMuki = app.gchr_muki[num];
                            app.worpMap = app.mapNum;
                            app.local_map_jmp = 2;
                            app.scr_hensu[6] = 6;

                            if (app.scr_hensu[261] == 0)
                            {
                                // q_save_flg is set only when scr_hensu[261] is 0.
                                app.q_save_flg = true;
                            }
                        }
                        else
                        {
                            // Other characters move immediately; indices 0 and 1 keep their
                            // fixed-point copies in step. Their view is refreshed when
                            // v2_chr_view_chk returns something other than -1.
                            app.gchr_x[num] = app.move_pos_x[hit][app.move_pos_idx[hit]];
                            app.gchr_y[num] = app.move_pos_y[hit][app.move_pos_idx[hit]];

                            if (num < 2)
                            {
                                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                            }

                            img = v2_chr_view_chk(app, num);
                            if (img != -1)
                            {
                                gctrl_char_view_change(app, num);
                            }
                        }
                        // mxx 1 records that a warp happened; the sub-player check below reads it.
                        mxx = 1;
                    }

                    // Speed for the leg toward this waypoint.
                    app.gchr_spd[num] = app.move_spd[hit][app.move_pos_idx[hit]];

                    // Facing is updated only when flag 0x80 is clear, or when flg2 bit 8 is set.
                    if (((app.gchr_flg[num] & 0x0080) == 0) || ((app.gchr_flg2[num] & 0x0008) != 0))
                    {
                        // Direction 127 means face the target, and only when not already standing
                        // on it.
                        if (app.move_muki[hit][app.move_pos_idx[hit]] == 127)
                        {
                            if ((app.gchr_x[num] != app.move_pos_x[hit][app.move_pos_idx[hit]]) ||
                                (app.gchr_y[num] != app.move_pos_y[hit][app.move_pos_idx[hit]]))
                            {
                                sta = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num],
                                                  app.gchr_object_x[num], app.gchr_object_y[num]);

                                // The angle from sub_deg_get is rounded to the nearest of four
                                // 90-degree steps. For example, 100 gives 145/90=1, and 350 gives
                                // 395/90=4, which &3 wraps to 0.
                                app.gchr_move_muki[num] = temp = app.gchr_muki[num] = (sbyte)((sta + 45) / 90 & 3);

                                if (num == app.plyIdx)
                                {
                                    app.worpMuki = app.gchr_move_muki[num];
                                }

                                app.gchr_talk_flg[num] = -1;

                                if (num < 2)
                                {
                                    app.ply_fmov_muki[num] = app.gchr_move_muki[num];
                                }

                                wsnd = 1;
                            }
                        }
                        else
                        {
                            // Any other value is used directly as the facing. For the player, this
                            // also clears the talk flag of the character in gchr_talk_id and
                            // resets that id to -1.
                            app.gchr_move_muki[num] = temp = app.gchr_muki[num] = app.move_muki[hit][app.move_pos_idx[hit]];

                            if (num == app.plyIdx)
                            {
                                app.worpMuki = app.gchr_move_muki[num];
                                if (app.gchr_talk_id != -1)
                                {
                                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                                    app.gchr_talk_id = -1;
                                }
                            }

                            if (num < 2)
                            {
                                app.ply_fmov_muki[num] = app.gchr_move_muki[num];
                            }

                            wsnd = 1;
                        }
                    }

                    if ((mxx != 0) && (num == app.ply_sub_num))
                    {
                        // After a warp, the sub-player's new position and facing are stored in the
                        // worp*Sub fields.
                        app.worpMukiSub = app.gchr_move_muki[num];
                        app.worpPosXSub = app.gchr_x[num];
                        app.worpPosYSub = app.gchr_y[num];
                    }

                    npc = ply_npc_get(app);
                    // The character returned by ply_npc_get, when positive and equal to num, has
                    // its facing mirrored into ply_npc_muki.
                    if ((npc > 0) && (npc == num))
                    {
                        app.ply_npc_muki = app.gchr_muki[num];
                    }

                    // The waypoint's wait is loaded now and counted down on later thinks before
                    // the next waypoint is taken.
                    app.move_wait_time[hit] = app.move_wait[hit][app.move_pos_idx[hit]];

                    if (app.move_flg_set[hit][app.move_pos_idx[hit]] != 0)
                    {
                        // Waypoint flag bits are ORed into gchr_flg. move_flg_clr is applied
                        // after, so a bit named in both ends up cleared.
                        app.gchr_flg[num] |= app.move_flg_set[hit][app.move_pos_idx[hit]];

                        if ((app.move_flg_set[hit][app.move_pos_idx[hit]] & 0x20) != 0)
                        {
                            wsnd = 1;
                        }
                    }

                    if ((app.move_flg_clr[hit][app.move_pos_idx[hit]]) != 0)
                    {
                        app.gchr_flg[num] &= ~app.move_flg_clr[hit][app.move_pos_idx[hit]];
                        wsnd = 1;
                    }

                    if (app.move_pyon_cnt[hit][app.move_pos_idx[hit]] != 0)
                    {
                        // A bounce count starts a jump with vertical speed 576, and move_pyon_rot
                        // then selects the spin during it.
                        app.gchr_old_z[num] = app.move_pyon_cnt[hit][app.move_pos_idx[hit]];
                        app.gchr_object_z[num] = app.gchr_make_z[num] = 576;
                        app.gchr_bef_z[num] = app.move_pyon_rot[hit][app.move_pos_idx[hit]];
                        wsnd = 1;
                    }
                    else if (app.move_pyon_rot[hit][app.move_pos_idx[hit]] != 0)
                    {
                        // Without a bounce, move_pyon_rot starts a turn instead. Its low byte,
                        // times 10 when under 10, becomes gchr_rot_add, so 3 becomes 30 and, with
                        // a last digit of 0, turns one step every frame.
                        sta = app.move_pyon_rot[hit][app.move_pos_idx[hit]] & 255;
                        if (sta < 10)
                        {
                            sta *= 10;
                        }
                        app.gchr_rot_add[num] = (sbyte)sta;
                        app.gchr_rot_cnt[num] = 0;
                        app.gchr_rot_muki[num] = app.gchr_muki[num];
                        wsnd = 1;
                    }

                    if (app.move_pru_cnt[hit][app.move_pos_idx[hit]] != 0)
                    {
                        // The pulse count is copied and the pulse starts at 3.
                        app.gchr_add_pru_cnt[num] = app.move_pru_cnt[hit][app.move_pos_idx[hit]];
                        app.gchr_add_pru[num] = 3;
                        wsnd = 1;
                    }

                    // Only the first command slot of the waypoint is read. Its first entry is a
                    // character code and the rest are parameters; codes not listed below do
                    // nothing.
                    for (k = 0; k < 1; k++)
                    {
                        switch ((int)app.move_cmd_para[hit][app.move_pos_idx[hit]][k][0])
                        {
                            case 'E':// エフェクト
                                efe_set(app,
                                         app.move_cmd_para[hit][app.move_pos_idx[hit]][k][1],
                                         app.move_cmd_para[hit][app.move_pos_idx[hit]][k][2],
                                         app.move_cmd_para[hit][app.move_pos_idx[hit]][k][3],
                                         app.move_cmd_para[hit][app.move_pos_idx[hit]][k][4],
                                         app.move_cmd_para[hit][app.move_pos_idx[hit]][k][5]);
                                break;

                            case 'M':// サウンド
                                scr_snd_req(app, app.move_cmd_para[hit][app.move_pos_idx[hit]][k][1],
                                             app.move_cmd_para[hit][app.move_pos_idx[hit]][k][2]);
                                break;

                            // 'D', 'F' and 'U' all go to scr_flg_set with the same two parameters.
                            case 'D':
                            case 'F':// フラグ
                            case 'U':
                                scr_flg_set(app,
                                             app.move_cmd_para[hit][app.move_pos_idx[hit]][k][1],
                                             app.move_cmd_para[hit][app.move_pos_idx[hit]][k][2]);
                                break;

                            case 'H':// 変数
                                scr_hensu_set(app,
                                               app.move_cmd_para[hit][app.move_pos_idx[hit]][k][1],
                                               app.move_cmd_para[hit][app.move_pos_idx[hit]][k][2]);
                                break;

                            case 'V':// バイブ
                                vib_time_set(app,
                                              app.move_cmd_para[hit][app.move_pos_idx[hit]][k][1]);
                                break;
                        }
                    }

                    // The index moves past the waypoint just used.
                    app.move_pos_idx[hit]++;

                    // A non-looping script ends now, not on a later think, when its last waypoint
                    // needs no wait and no travel and leaves no bounce, pulse or turn.
                    if ((app.move_lop_flg[hit] == 0) && (app.move_wait_time[hit] == 0) && (app.move_pos_idx[hit] >= app.move_pos_cnt[hit]) &&
                       (app.gchr_object_x[num] == app.gchr_x[num]) && (app.gchr_object_y[num] == app.gchr_y[num]) &&
                       (app.gchr_old_z[num] == 0) && (app.gchr_add_pru_cnt[num] == 0) && (app.gchr_rot_add[num] == 0))
                    {
                        move_chr_kill(app, num);
                    }
                }
                else
                {
                    //--------------------------------------------------------------
                    //移動終了
                    //--------------------------------------------------------------
                    if (app.move_lop_flg[hit] != 0)
                    {
                        // A looping script starts again from its first waypoint; otherwise the
                        // character's script ends.
                        app.move_pos_idx[hit] = 0;
                    }
                    else
                    {
                        move_chr_kill(app, num);
                    }
                }
            }
            //--------------------------------------------------------------
            //向きチェックで停止する
            //--------------------------------------------------------------
            else if (tnk_act_chk(app, num) && muki_chg_chk(app, num))
            {
                //--------------------------------------------------------------
                //トリガーボックス
                //--------------------------------------------------------------
                if (app.gchr_move_type[num] == KEY_DIR_3)
                {
                    // Without a script, tnk_act_chk is asked first, and muki_chg_chk counts down
                    // only when it passes. Move type KEY_DIR_3 then runs switch_on_chr_chk,
                    // KEY_DIR_5 runs tbox_tmp_think, and other types do nothing.
                    switch_on_chr_chk(app, num);
                }
                else if (app.gchr_move_type[num] == KEY_DIR_5)
                {
                    tbox_tmp_think(app, num);
                }
            }
        }

        // addp is 0 unless ply_act_go, gctrl_gchr_move_add or the player's wrap-up set it.
        return addp;
    }

    bool muki_chg_chk(GameLib app, int num)
    {
        // A countdown: a value of 2 gives false, false, then true on the third call, with each
        // false call decrementing it.
        if (app.gchr_muki_chg[num] != 0)
        {
            app.gchr_muki_chg[num]--;
            return false;
        }

        return true;
    }

    //--------------------------------------------------------------
    //	壁の属性から足元で歩けると言う属性に返す
    //--------------------------------------------------------------
    int move_ok_hit_get(GameLib app)
    {
        int hit;

        // atrWlk[1] is treated as blocking elsewhere in this class, so one less is used as
        // walkable. For example, 40 gives 39, and 0 is clamped to 0.
        hit = app.atrWlk[1] - 1;
        if (hit < 0)
        {
            hit = 0;
        }
        return hit;
    }

    //--------------------------------------------------------------
    // 戦闘以外で歩けるタイルかどうか判定
    //--------------------------------------------------------------
    public bool toti_kaidan_chk(GameLib app, int hit)
    {
        bool flg = false;

        // Walkable means from atrWlkStiStart up to, but not including, atrWlk[KEY_DIR_9].
        if ((hit >= app.atrWlkStiStart) && (hit < app.atrWlk[KEY_DIR_9]))
        {
            flg = true;
        }
        else if (hit != app.map_hit_base)
        {
            // Otherwise the base-layer value saved by the last map_data_get call is tried, so the
            // result depends on that earlier lookup. For an overlaid cell, that is the tile
            // beneath the overlay.
            hit = app.map_hit_base;
            if ((hit >= app.atrWlkStiStart) && (hit < app.atrWlk[KEY_DIR_9]))
            {
                flg = true;
            }
        }

        return flg;
    }

    //--------------------------------------------------------------
    //	ダンジョンマップチェック
    //--------------------------------------------------------------
    public int map_data_get(GameLib app, int mx, int my)
    {
        int mtyp;

        if ((mx < 0) || (my < 0) ||
            (mx >= app.map_size_x) || (my >= app.map_size_y))
        {
            // Out-of-bounds cells return atrWlk[1] and leave map_hit_base and map_hit_umi as they
            // were.
            mtyp = app.atrWlk[1];//接地できる壁と同じにして歩けないようにする
            return mtyp;
        }
        // Only the low 12 bits hold the attribute.
        mtyp = app.map_data[mx][my] & 0xfff;

        // map_hit_base keeps the base-layer value even when the overlay below replaces the result.
        app.map_hit_base = mtyp;
        app.map_hit_umi = 0;
        // map_hit_umi is set for base values above atrWlk[1] and up to atrWlk[3], and only when
        // atrWlkCnt[3] is positive.
        if ((app.atrWlkCnt[3] > 0) &&
            (mtyp > app.atrWlk[1]) && (mtyp <= app.atrWlk[3]))
        {
            app.map_hit_umi = 1;
        }

        // The overlay is consulted only for base values below atrWlk[1] or in that map_hit_umi
        // range. A map_ex_data of -1 means the cell has no overlay.
        if ((mtyp < app.atrWlk[1]) || (app.map_hit_umi != 0))
        {
            if (app.map_ex_data[mx][my] != -1)
            {
                mtyp = app.map_ex_data_hit[mx][my] & 0xfff;
            }
        }
        return mtyp;
    }

    public int map_hit_get(GameLib app, int num, int mx, int my, int mode = 0)
    {
        int hitTyp;
        // Characters other than the player index get the map value unchanged.
        hitTyp = map_data_get(app, mx, my);

        if (num == app.plyIdx)
        {
            //--------------------------------------------------------------
            // 毒の沼などで固定の床か判定
            //--------------------------------------------------------------
            if (kotei_flo_chk(app, mx, my) != 0)
            {
                // A nonzero kotei_flo_chk makes the cell walkable regardless of the map.
                hitTyp = move_ok_hit_get(app);
            }

            // With mode nonzero or scr_flg[37] at 0, kakoi_wlk_chk decides; otherwise scr_flg[37]
            // selects a ship rule.
            if ((mode != 0) || (app.scr_flg[37] == 0))
            {
                //--------------------------------------------------------------
                //カクイでの動き処理(船のイベント中とシャドウ以外)
                //--------------------------------------------------------------
                int flg;
                flg = kakoi_wlk_chk(app, mx, my);
                // -1 from kakoi_wlk_chk leaves the value alone; nonzero makes the cell walkable
                // and 0 makes it blocking.
                if (flg != -1)
                {
                    if (flg != 0)
                    {
                        hitTyp = move_ok_hit_get(app);
                    }
                    else
                    {
                        hitTyp = app.atrWlk[1];
                    }
                }
            }
            else
            {
                // A nonzero ship_chk_cancel leaves the map value as it is.
                if (app.ship_chk_cancel == 0)
                {
                    // scr_flg[37] at 2 makes every cell walkable.
                    if (app.scr_flg[37] == 2)
                    {
                        hitTyp = move_ok_hit_get(app);
                    }
                    else if (app.scr_flg[37] == 5)
                    {
                        // Mode 5 opens two ranges, atrWlk[KEY_DIR_7] to atrWlk[3] and
                        // atrWlk[KEY_DIR_2] to atrWlk[KEY_DIR_5], both inclusive.
                        if (((hitTyp >= app.atrWlk[KEY_DIR_7])
                             && (hitTyp <= app.atrWlk[3])) ||
                            ((hitTyp >= app.atrWlk[KEY_DIR_2])
                            && (hitTyp <= app.atrWlk[KEY_DIR_5])))
                        {
                            hitTyp = move_ok_hit_get(app);
                        }
                    }
                    else
                    {
                        //--------------------------------------------------------------
                        //船に乗っている時での動き(カクイと海
                        //--------------------------------------------------------------
                        if ((hitTyp >= app.atrWlk[KEY_DIR_7])
                             && (hitTyp <= app.atrWlk[3]))
                        {
                            // In other ship modes, only atrWlk[KEY_DIR_7] to atrWlk[3] is opened
                            // outright.
                            hitTyp = move_ok_hit_get(app);
                        }
                        else if ((app.map_hit_umi != 0) &&
                                  (hitTyp > app.atrWlk[3]) &&
                                  (hitTyp <= app.atrWlk[KEY_DIR_5]))
                        {
                            // With map_hit_umi set by the map_data_get call above, values above
                            // atrWlk[3] up to atrWlk[KEY_DIR_5] are passed through
                            // map_toti_hanten.
                            hitTyp = map_toti_hanten(app, hitTyp);
                        }
                        else if ((hitTyp < app.atrWlk[1]) ||
                                  ((hitTyp > app.atrWlk[1])
                                  && (app.map_hit_umi == 0)))
                        {
                            // Remaining values below atrWlk[1], or above it outside the
                            // map_hit_umi band, become blocking. Values equal to atrWlk[1] already
                            // block.
                            hitTyp = app.atrWlk[1];
                        }
                    }
                }
            }
        }

        return hitTyp;
    }

    //--------------------------------------------------------------
    //	方向で属性を逆転する
    //--------------------------------------------------------------
    int map_toti_hanten(GameLib app, int hit)
    {
        // Bands are tested in the order written. The first whose bound is at least hit and whose
        // atrWlkCnt entry is positive wins; a hit beyond every band is returned unchanged.
        if ((hit <= app.atrWlk[KEY_DIR_8]) && (app.atrWlkCnt[KEY_DIR_8] > 0))
        {
            hit = move_ok_hit_get(app);//ok
        }
        else if ((hit <= app.atrWlk[8]) && (app.atrWlkCnt[8] > 0))
        {
            // Each later band maps to its partner's bound: 8 and 9 swap, as do 10 and 11,
            // KEY_DIR_SC_UP and KEY_DIR_5, KEY_DIR_SC_DN and KEY_DIR_4, 14 and KEY_DIR_3, and
            // KEY_DIR_1 and KEY_DIR_2.
            hit = app.atrWlk[9];//right
        }
        else if ((hit <= app.atrWlk[9]) && (app.atrWlkCnt[9] > 0))
        {
            hit = app.atrWlk[8];//left
        }
        else if ((hit <= app.atrWlk[10]) && (app.atrWlkCnt[10] > 0))
        {
            hit = app.atrWlk[11];//up
        }
        else if ((hit <= app.atrWlk[11]) && (app.atrWlkCnt[11] > 0))
        {
            hit = app.atrWlk[10];//down
        }
        else if ((hit <= app.atrWlk[KEY_DIR_SC_UP]) && (app.atrWlkCnt[KEY_DIR_SC_UP] > 0))
        {
            hit = app.atrWlk[KEY_DIR_5];//bottom left
        }
        else if ((hit <= app.atrWlk[KEY_DIR_SC_DN]) && (app.atrWlkCnt[KEY_DIR_SC_DN] > 0))
        {
            hit = app.atrWlk[KEY_DIR_4];//top left
        }
        else if ((hit <= app.atrWlk[14]) && (app.atrWlkCnt[14] > 0))
        {
            hit = app.atrWlk[KEY_DIR_3];//top right
        }
        else if ((hit <= app.atrWlk[KEY_DIR_1]) && (app.atrWlkCnt[KEY_DIR_1] > 0))
        {
            hit = app.atrWlk[KEY_DIR_2];//bottom right
        }
        else if ((hit <= app.atrWlk[KEY_DIR_2]) && (app.atrWlkCnt[KEY_DIR_2] > 0))
        {
            hit = app.atrWlk[KEY_DIR_1];
        }
        else if ((hit <= app.atrWlk[KEY_DIR_3]) && (app.atrWlkCnt[KEY_DIR_3] > 0))
        {
            hit = app.atrWlk[14];
        }
        else if ((hit <= app.atrWlk[KEY_DIR_4]) && (app.atrWlkCnt[KEY_DIR_4] > 0))
        {
            hit = app.atrWlk[KEY_DIR_SC_DN];
        }
        else if ((hit <= app.atrWlk[KEY_DIR_5]) && (app.atrWlkCnt[KEY_DIR_5] > 0))
        {
            hit = app.atrWlk[KEY_DIR_SC_UP];
        }

        return hit;
    }
}
