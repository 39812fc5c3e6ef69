public partial class gameSystem {
    /// <summary>
    /// Writes a random value into a script flag (typ 0, index 0–1999, stored as sbyte) or a script
    /// variable (any other typ, index 0–5999, stored as short). An out-of-range index does nothing.
    /// The value is drawn as srnd % rmax and redrawn while it equals rnot, so rnot is a value to
    /// avoid. For example, rmax 3 with rnot 1 gives 0 or 2.
    /// </summary>
    void flg_hen_rnd_set(GameLib app, int typ, int ridx, int rmax, int rnot) {
        int ret;

        if (typ == 0) {
            if (ridx < 0 || ridx >= 2000) {
                return;
            }
        } else {
            if (ridx < 0 || ridx >= 6000) {
                return;
            }
        }
        // A zero or negative range becomes 1, so the modulo never divides by zero.
        if (rmax <= 0) { rmax = 1; }
        // With rmax 1 the draw can only give 0, so excluding 0 would loop forever; -1 can never be
        // drawn and disables the exclusion.
        if (rmax == 1 && rnot == 0) { rnot = -1; }
        // rnot -2 means "avoid the current value". The stored value is read through a byte mask
        // (flags) or a 16-bit mask (variables) before it is compared.
        if (rnot == -2) {
            if (typ == 0) {
                rnot = ((int)app.scr_flg[ridx] & 0xff);
            }
            else {
                rnot = ((int)app.scr_hensu[ridx] & 0xffff);
            }
        }
        // Repeated because the current value fetched for -2 may itself be 0 while rmax is 1.
        if (rmax == 1 && rnot == 0) { rnot = -1; }
        do {
            ret = (srnd(app) % rmax);
        } while (ret == rnot);
        if (typ == 0) {
            app.scr_flg[ridx] = (sbyte)ret;
        }
        else {
            app.scr_hensu[ridx] = (short)ret;
        }
    }

    /// <summary>
    /// Track 0 controls background music and any other track plays a sound effect. num 99 stops the
    /// music after remembering its number in bk_bgm. num 98 replays that remembered number. Any
    /// other num starts that piece.
    /// </summary>
    void scr_snd_req(GameLib app, int track, int num) {
        if (track == 0) {
            if (num == 99) {
                // Saved before bgm_stop so that a later 98 request can restore the piece that was
                // playing.
                app.bk_bgm = shared_data.bgm_no;
                bgm_stop(app);
            }
            else if (num == 98) {
                bgm_req(app, app.bk_bgm);
            }
            else {
                bgm_req(app, num);
                if (app.gamPha == 10) {
                    // Only while gamPha is 10, starting a piece also sets script variable 259 to
                    // 99.
                    app.scr_hensu[259] = 99;
                }
            }
        }
        else if (track == 1) {
            // Track 1 goes to sound channel 1 and every other nonzero track goes to channel 3.
            snd_req_sub(app, num, 1);
        }
        else {
            snd_req_sub(app, num, 3);
        }
    }

    /// <summary>
    /// Post-processing after a script writes variable idx; only index 289 has a rule, and every
    /// other index is ignored.
    /// </summary>
    void hen_calc_chk(GameLib app, int idx) {
        switch (idx) {
            case 289:
                // Variable 257 acts as a one-shot range request. If it is 6, variable 289 gets
                // srnd % 6 and 257 is reset to 0, so the draw happens once per request.
                if (app.scr_hensu[257] != 0) {
                    app.scr_hensu[289] = (short)(srnd(app) % app.scr_hensu[257]);
                    app.scr_hensu[257] = 0;
                }
                break;
        }
    }

    /// <summary>
    /// Parses a command of the form name=n1,n2,...&lt;end&gt; starting at idx. The text before the
    /// first '=' goes to msg_cmd_str, and each number ends at any character listed in end. Numbers
    /// are appended to msg_num, counted by msg_num_cnt. str_num_idx is left just past the last
    /// terminator and str_end_cod holds it; str_end_cod stays 0 if no terminator is met.
    /// </summary>
    void msg_cmd_get(GameLib app, string str, int idx, string end) {
        string tmp;
        int i, j, len, len2, num, nidx, ng_flg;
        char cod, wcod;
        int st_idx = idx;
        app.str_end_cod = (char)0;
        app.msg_num_cnt = 0;
        ng_flg = 0;
        len = str.Length;
        for (; idx < len; idx++) {
            cod = str[idx];
            if (cod == '=') {
                // A second '=' ends parsing at once, keeping only the numbers already stored.
                if (ng_flg == 0) {
                    app.msg_cmd_str = str.Substring(st_idx, idx - st_idx);
                    st_idx = idx + 1;
                    ng_flg = 1;
                }
                else {
                    return;
                }
            }
            len2 = end.Length;
            for (i = 0; i < len2; i++) {
                // A ',' continues only if ',' appears in end; any other terminator from end
                // finishes the command.
                if (cod == end[i]) {
                    // "0x"は16進数
                    tmp = str.Substring(st_idx, 2);
                    // The '0' and 'x' characters fall into the digit loop as value 0, so they add
                    // only leading zeros. For example, "0x1F" gives 0,0,1,15 and so 31. Characters
                    // that are not hex digits also count as 0.
                    if (tmp == "0x") {
                        num = 0;
                        for (j = st_idx; j < idx; j++) {
                            wcod = str[j];
                            nidx = 0;
                            if (wcod >= '0' && wcod <= '9') {
                                nidx = wcod - '0';
                            }
                            else if (wcod >= 'A' && wcod <= 'F') {
                                nidx = wcod - 'A' + 10;
                            }
                            else if (wcod >= 'a' && wcod <= 'f') {
                                nidx = wcod - 'a' + 10;
                            }
                            num *= 16;
                            num += nidx;
                        }
                    }
                    else {
                        try {
                            num = System.Int32.Parse(str.Substring(st_idx, idx - st_idx));
                        }
                        catch (System.Exception) {
                            // Text that Int32.Parse rejects, such as an empty field, is stored as
                            // 0 and is still counted.
                            num = 0;
                        }
                    }
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = cod;
                    app.msg_num[app.msg_num_cnt] = num;
                    app.msg_num_cnt++;
                    if (cod == ',') {
                        st_idx = idx + 1;
                    }
                    else {
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads one number starting at idx and returns it. A leading '+' is skipped, and a leading
    /// apostrophe selects base 16, as does a "0x" prefix. Parsing stops at any character in end;
    /// str_num_idx is then set past that terminator and str_end_cod holds it. If no terminator is
    /// found, the result is def_ret and str_end_cod stays 0. On return, str_num_car holds the base
    /// (10 or 16) unless a decimal point was read.
    /// </summary>
    int str_num_get(GameLib app, string str, int idx, string end, int def_ret = 0) {
        string tmp;
        int i, j, len, len2, ret, int_dt, len3, nidx;
        char cod, wcod;
        int st_idx;

        len = str.Length;
        len2 = end.Length;
        if (idx < len && str[idx] == '+') {
            idx++;
        }
        // st_idx is taken before the apostrophe is skipped, so the apostrophe enters the hex digit
        // loop as a leading 0.
        st_idx = idx;
        app.str_end_cod = (char)0;
        int_dt = 0;
        app.str_num_dec = 0;
        app.str_num_car = 10;
        if (idx < len && str[idx] == '\'') {
            app.str_num_car = 16;
            idx++;
        }
        for (; idx < len; idx++) {
            cod = str[idx];
            for (i = 0; i < len2; i++) {
                // A '.' also ends a digit run. It splits the number into an integer part and a
                // fraction part, even when '.' is not listed in end.
                if (cod == end[i] || cod == '.') {
                    // "0x"は16進数
                    tmp = str.Substring(st_idx, 2);
                    // Once base 16 has been chosen, the fraction digits after a '.' are read as
                    // hex too.
                    if (tmp == "0x" || app.str_num_car == 16) {
                        app.str_num_car = 16;
                        ret = 0;
                        for (j = st_idx; j < idx; j++) {
                            wcod = str[j];
                            nidx = 0;
                            if (wcod >= '0' && wcod <= '9') {
                                nidx = wcod - '0';
                            }
                            else if (wcod >= 'A' && wcod <= 'F') {
                                nidx = wcod - 'A' + 10;
                            }
                            else if (wcod >= 'a' && wcod <= 'f') {
                                nidx = wcod - 'a' + 10;
                            }
                            ret *= 16;
                            ret += nidx;
                        }
                    }
                    else {
                        try {
                            ret = System.Int32.Parse(str.Substring(st_idx, idx - st_idx));
                        }
                        catch (System.Exception) {
                            // An unparsable decimal run, including an empty one, yields def_ret
                            // instead of throwing.
                            ret = def_ret;
                        }
                    }
                    if (cod == '.') {
                        // The integer part is kept in int_dt, and scanning continues from the
                        // first fraction digit.
                        int_dt = ret;
                        st_idx = idx + 1;
                        app.str_num_dec = 1;
                        break;
                    }
                    else {
                        // With a fraction, the call returns the integer part. str_num_dec receives
                        // the fraction digits as an integer and str_num_car receives
                        // base^digit-count, which is the divisor for those digits. For "12.05;" it
                        // returns 12, with str_num_dec 5 and str_num_car 100.
                        if (app.str_num_dec != 0) {
                            app.str_num_dec = ret;
                            ret = int_dt;
                            int_dt = app.str_num_car;
                            len3 = st_idx + 1;
                            for (j = len3; j < idx; j++) {
                                int_dt *= app.str_num_car;
                            }
                            app.str_num_car = int_dt;
                        }
                        app.str_num_idx = idx + 1;
                        app.str_end_cod = cod;
                        return ret;
                    }
                }
            }
        }
        return def_ret;
    }


    /// <summary>
    /// Draws one piece of script text and, at the same time, records it in the message log
    /// now_scr_msg. col indexes col_tbl. cen nonzero centers the text. bold selects plain drawing,
    /// outlined drawing with per-style colors, or the default drawString_sub style.
    /// </summary>
    void code_string_draw(GameLib app, string str, int x, int y, int col, int cen, int bold) {
        int dx;

        dx = 4;
        // Message wait state 4 suppresses both drawing and logging.
        if (app.scr_msg_wait == 4) {
            return ;
        }

        if (app.scr_msg_shop_msg_flg == 0 &&app.scr_msg_wait != 2 && app.scr_keep_msg_idx2 < app.now_scr_msg.Length) {
            // scr_keep_msg_line is a running character position within the current log line. Text
            // is appended only when that position has reached the end of what is already stored. A
            // pass whose position is still inside the stored text just advances the position, so
            // it adds no duplicate text.
            if (app.scr_keep_msg_line[app.scr_keep_msg_idx2] >= app.now_scr_msg[app.scr_keep_msg_idx2].Length) {
                app.now_scr_msg[app.scr_keep_msg_idx2] += str;
            }
            app.scr_keep_msg_line[app.scr_keep_msg_idx2] += str.Length;
        }

        // While a voice request is active, the default color 0 is replaced by color 15. This is
        // checked before the wait-state-2 white rule, which therefore applies only when no voice
        // is active.
        if (app.scr_voice_req_flg != 0 && col == 0) {
            col = 15;
        }

        if (app.scr_msg_wait == 2 && col == 0) {
            __setColor(app, 0xffffff);
        }
        else {
            // An index outside col_tbl throws and falls back to entry 0.
            try {
                __setColor(app, col_tbl[col]); // 文字色
            }
            catch(System.Exception) {
                __setColor(app, col_tbl[0]);
            }
        }
        if (bold == 0) {
            if (cen != 0) {
                drawStringCenter(str, x, y);
            }
            else {
                _drawString(str, x, y);
            }
        }
        else if (bold == 2 || bold == 3 || bold == 4 || bold == 5 || bold == 6) {
            if (bold == 2) {
                __setColor(app, 0xffff00); // 文字色
                setShadowColor(app, 0);
                dx = 8;
            }
            else if (bold == 5) {
                __setColor(app, 0xffff00); // 文字色
            }
            if (bold == 3) {
                setHutiColor(app, 0); // フチの色
            }
            else if (bold == 4 || bold == 5 || bold == 6) {
                setHutiColor(app, 0); // フチの色
            }
            else {
                setHutiColor(app, 0xff6704);  // フチの色
            }
            if (cen != 0) {
                // Bit 0 of the drawString_sub flag requests centering, so the centered call passes
                // dx | 1. For example, style 2 gives 9 and the others give 5.
                drawString_sub(app, str, x, y, dx | 1);
            }
            else {
                drawString_sub(app, str, x, y, dx);
            }
        }
        else {
            // Every other bold value, such as 1, uses flag 2 or its centered form 3.
            if (cen != 0) {
                drawString_sub(app, str, x, y, 3);
            }
            else {
                drawString_sub(app, str, x, y, 2);
            }
        }
    }

    /// <summary>
    /// Syncs event characters with the current script index table. A live slot whose makFlgIdx
    /// entry has become 0 is removed. An empty slot with a nonzero entry is built from the script
    /// bytes at that index. Then warps, monsters and objects are synced the same way, and treasure
    /// boxes are created once.
    /// </summary>
    void char_make_ctrl(GameLib app) {
        int i, worp_idx;
        // The count covers the script's event slots plus the treasure-box characters that
        // tbox_chr_make appends after them.
        app.eveChrCnt = (short)(app.makFlgCnt + itemNumTbxTblMax);
        for (i = 0; i < app.eveChrCnt; i++) {
            worp_idx = app.makFlgIdx[i];
            if ((app.gchr_flg[i] & 1) != 0) {
                // Only slots below makFlgCnt are removed, so appended treasure boxes survive even
                // though their makFlgIdx entries are not event entries.
                if (worp_idx == 0 && i < app.makFlgCnt) {
                    app.gchr_flg[i] = (byte)0;
                    // The old position and size are used to remove the slot's collision attributes
                    // from the map.
                    set_hit_atr(app, app.gchr_old_x[i], app.gchr_old_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], false);
                    app.map_rewrite_flg = 1;
                    if (app.gchr_char_type[i] == 12) {
                        mini_map_point_set(app, app.gchr_x[i], app.gchr_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], 1);
                    }
                    if (app.gchr_move_type[i] == 5) {
                        kotei_flo_free(app, (short)i);
                    }
                }
            }
            else {
                if (worp_idx != 0) {
                    // Byte 2 packs two 4-bit values: the high nibble is passed first, then the low
                    // one. Bytes 13 and 12 are passed in that swapped order.
                    sbyte tmp = (sbyte)get_byte_code(app, worp_idx+1+2);
                    gchr_Chara(app, i, (short)get_byte_code(app, worp_idx+1+3), (short)get_byte_code(app, worp_idx+1+4),
                        (sbyte)get_byte_code(app, worp_idx+1+0), (sbyte)get_byte_code(app, worp_idx+1+1),
                        (sbyte)((tmp>>4)&0x0f), (sbyte)(tmp&0x0f), (short)get_byte_code(app, worp_idx+1+5),
                        (short)get_byte_code(app, worp_idx+1+6), (short)get_byte_code(app, worp_idx+1+7),
                        (short)get_byte_code(app, worp_idx+1+8), (short)get_byte_code(app, worp_idx+1+9),
                        (sbyte)get_byte_code(app, worp_idx+1+10), (sbyte)get_byte_code(app, worp_idx+1+11),
                        (sbyte)get_byte_code(app, worp_idx+1+13), (short)get_byte_code(app, worp_idx+1+12),
                        (sbyte)get_byte_code(app, worp_idx+1+14));
                }
            }
        }

        // con_mst_flg is cleared on every call, including when no characters exist.
        app.con_mst_flg = 0;
        if (app.eveChrCnt > 0) {
            worp_make_ctrl(app);
            sub_mst_make_ctrl(app);
            sub_obj_make_ctrl(app);
            // gchr_tbox_flg makes the treasure boxes appear only once, so repeated calls do not
            // append duplicates after the event slots.
            if (gchr_tbox_flg == 0) {
                gchr_tbox_flg = 1;
                tbox_chr_make(app);
            }
        }
    }


    /// <summary>
    /// Appends a treasure-box character for each tbox_data record whose first field equals script
    /// variable 299. Records are 14 entries wide and the table ends at -1. For each match, the item
    /// number goes into itemNumTbxTbl. The image is set to the open or closed picture when a
    /// picture-change entry exists. itemNumTbxTblMax becomes the number of boxes created.
    /// </summary>
    void tbox_chr_make(GameLib app) {
        int cnt, i, tw, th;
        int dat, num;
        int wakuNo;		// 枠No
        int wakuPic;		// 枠Pic
        int itemNum;		// 表示するアイテムNo
        int flg;
        int gchrIdx;
        ItemTbxPicChangeTbl ipt;

        cnt = 0;
        dat = app.scr_hensu[299];
        i = 0;
        flg = 0;

        for (; tbox_data[i] != -1 && i < tbox_data.Length; i += 14) {
            tw = tbox_data[i+0];
            th = tbox_data[i+1];
            num = tbox_data[i+2];
            itemNum = tbox_data[i+3];
            wakuNo = tbox_data[i+4];
            wakuPic = tbox_data[i+5];
            // flg counts every record scanned, matching or not, so it is the record's ordinal.
            // Multiplied by 14 it gives the record's start, as Scr_event_go_chk_sub does with
            // gchr_para1.
            if (dat == tw) {
                gchrIdx = app.eveChrCnt;
                gchr_Chara(app, app.eveChrCnt, (short)th, (short)num, 62, 3, 8, 1,
                        (short)flg, 0, (short)wakuPic, 0, 0, 0, 0, 0, 0, 0);
                itemNumTbxTbl[cnt]=itemNum;

                // The lookup uses the box's position among the matches (cnt), not the record
                // ordinal.
                ipt = getClassItemTbxPicChangeTbl(app, cnt, -1);
                cnt++;
                itemNumTbxTblMax = cnt;
                if (ipt != null) {
                    if (tbox_open_chk(app, app.scr_hensu[299], cnt-1) != 0) {
                        app.gchr_image_num[gchrIdx] = (sbyte)ipt.picOp;
                    }
                    else {
                        app.gchr_image_num[gchrIdx] = (sbyte)ipt.picCl;
                    }
                }
                // Each box takes the next free slot after the event characters, so the count grows
                // by one per match.
                app.eveChrCnt ++;
            }
            flg++;
        }
    }


    /// <summary>
    /// Syncs warp zones. Script warps occupy the first makWorpCnt slots and are created or removed
    /// like event characters. The map's own warps are appended after them once per map, while
    /// map_worp_make_flg is 0. Positions and sizes are stored in pixels, using 60 per cell.
    /// </summary>
    void worp_make_ctrl(GameLib app) {
        int i;
        int worp_idx;
        int x, y;
        app.worp_chr_cnt = app.makWorpCnt;
        for (i = 0; i < app.worp_chr_cnt; i++) {
            worp_idx = app.makWorpIdx[i];
            if (app.worp_flg[i] != 0) {
                if (worp_idx == 0) {
                    app.worp_flg[i] = 0;
                    // Mode 1 removes the warp's mini-map mark.
                    mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 1);
                    if (app.worp_image_num[i] != 0) {
                        app.map_rewrite_flg = 1;
                    }
                }
            }
            else {
                if (worp_idx != 0) {
                    int x2, y2;
                    x = get_byte_code(app, worp_idx+1+3);
                    y = get_byte_code(app, worp_idx+1+4);
                    app.worp_flg[i] = (byte)1;
                    app.worp_x[i] = (short)(x * 60);
                    app.worp_y[i] = (short)(y * 60);
                    app.worp_image_num[i] = (sbyte)get_byte_code(app, worp_idx+1+0);
                    app.worp_muki[i] = (sbyte)get_byte_code(app, worp_idx+1+1);
                    app.worp_height[i] = (sbyte)(app.map_dat_height[x][y]&0x0f);
                    // A size byte above KEY_DIR_ANA_ALL means "that many cells, offset by half a
                    // cell". For KEY_DIR_ANA_ALL+2 the width is 120 and x moves right by 30.
                    if (get_byte_code(app, worp_idx+1+5) > KEY_DIR_ANA_ALL) {
                        app.worp_atr_size_x[i] = (short)((get_byte_code(app, worp_idx+1+5)-KEY_DIR_ANA_ALL) * 60);
                        app.worp_x[i] += 30;
                    }
                    else {
                        app.worp_atr_size_x[i] = (short)(get_byte_code(app, worp_idx+1+5) * 60);
                    }
                    if (get_byte_code(app, worp_idx+1+6) > KEY_DIR_ANA_ALL) {
                        app.worp_atr_size_y[i] = (short)((get_byte_code(app, worp_idx+1+6)-KEY_DIR_ANA_ALL) * 60);
                        app.worp_y[i] += 30;
                    }
                    else {
                        app.worp_atr_size_y[i] = (short)(get_byte_code(app, worp_idx+1+6) * 60);
                    }
                    // The fine destination offsets are rounded down to multiples of 15 and clamped
                    // at 0. A byte of 37 gives 30. These offsets are added to the destination cell
                    // times 60.
                    x2 = (get_byte_code(app, worp_idx+1+11)/15*15);
                    y2 = (get_byte_code(app, worp_idx+1+12)/15*15);
                    if (x2 < 0) { x2 = 0; }
                    if (y2 < 0) { y2 = 0; }
                    app.worp_para[i][0] = get_byte_code(app, worp_idx+1+7) * 60 + x2;
                    app.worp_para[i][1] = get_byte_code(app, worp_idx+1+8) * 60 + y2;
                    app.worp_para[i][2] = (sbyte)get_byte_code(app, worp_idx+1+9);
                    app.worp_para[i][3] = (sbyte)get_byte_code(app, worp_idx+1+10);
                    // A fourth parameter of -49 limits the warp to three parameters; otherwise all
                    // four are used.
                    if (app.worp_para[i][3] == -49){
                        app.worp_para_cnt[i] = 3;
                    }
                    else {
                        app.worp_para_cnt[i] = 4;
                    }
                    app.worp_map_name[i] = (sbyte)get_byte_code(app, worp_idx+1+13);
                    app.worp_bit_num[i] = (sbyte)get_byte_code(app, worp_idx+1+14);
                    // Only warps with a nonzero bit number get a mini-map mark (mode 2).
                    if (app.worp_bit_num[i] != 0) {
                        mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 2);
                    }
                    app.worp_target_atr_size_x[i] = 60;
                    app.worp_target_atr_size_y[i] = 60;
                }
            }
        }

        if (app.map_worp_make_flg == 0) {
            i = app.worp_chr_cnt;
            worp_idx = 0;
            for (; worp_idx < app.map_worp_cnt; worp_idx++) {
                app.worp_flg[i] = (byte)8;
                // Map warps use map_cel_size for positions and flag value 8, where script warps
                // use 60 and flag value 1.
                app.worp_x[i] = (short)((app.map_worp[worp_idx][0]&0xff) * app.map_cel_size);
                app.worp_y[i] = (short)((app.map_worp[worp_idx][1]&0xff) * app.map_cel_size);
                app.worp_image_num[i] = 0;
                app.worp_muki[i] = app.map_worp[worp_idx][2];
                app.worp_height[i] = app.map_worp[worp_idx][5];
                app.worp_atr_size_x[i] = (short)(app.map_worp[worp_idx][3] * 60);
                app.worp_atr_size_y[i] = (short)(app.map_worp[worp_idx][4] * 60);
                // Centers the arrival point inside a target area that spans several cells. A
                // target 3 cells wide gives (3-1)*60/2 = 60.
                x = (app.map_worp[worp_idx][9]-1)*60/2;
                y = (app.map_worp[worp_idx][10]-1)*60/2;
                if (x < 0) { x = 0; }
                if (y < 0) { y = 0; }
                app.worp_para[i][0] = (app.map_worp[worp_idx][6]&0xff) * app.map_cel_size + x;
                app.worp_para[i][1] = (app.map_worp[worp_idx][7]&0xff) * app.map_cel_size + y;
                app.worp_para[i][2] = (sbyte)app.map_worp[worp_idx][2];
                app.worp_para_cnt[i] = 3;
                app.worp_map_name[i] = 0;
                app.worp_bit_num[i] = 0;
                app.worp_target_atr_size_x[i] = (short)(app.map_worp[worp_idx][9] * 60);
                app.worp_target_atr_size_y[i] = (short)(app.map_worp[worp_idx][10] * 60);
                mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 2);
                i++;
            }
            app.map_worp_make_flg = 1;
        }
        // Added even when the map warps were not rebuilt on this call, so slots built earlier stay
        // counted.
        app.worp_chr_cnt += app.map_worp_cnt;
    }


    /// <summary>
    /// Syncs monster slots, which start at mst_chr_idx, with the script table. A live slot whose
    /// entry became 0 is parked as flag 17, flg2 bit 2 and type 2 instead of being freed. Only
    /// slots parked this way are rebuilt when their entry becomes nonzero again. The last three
    /// build arguments are fixed at 0, -1 and 0.
    /// </summary>
    void sub_mst_make_ctrl(GameLib app) {
        int i, sub_idx;
        app.mst_chr_cnt = app.makMstCnt;
        for (i = 0; i < app.mst_chr_cnt; i++) {
            sub_idx = app.makMstIdx[i];
            if ((app.gchr_flg[i+app.mst_chr_idx] & 1) != 0 && (app.gchr_flg2[i+app.mst_chr_idx]&2) == 0) {
                if (sub_idx == 0) {
                    app.gchr_flg[i+app.mst_chr_idx] = (byte)17;
                    app.gchr_flg2[i+app.mst_chr_idx] = (byte)2;
                    app.gchr_char_type[i+app.mst_chr_idx] = 2;
                    app.map_rewrite_flg = 1;
                }
            }
            else {
                if (sub_idx != 0 && (app.gchr_flg2[i+app.mst_chr_idx]&2) != 0) {
                    app.gchr_flg[i+app.mst_chr_idx] = 0;
                    app.gchr_flg2[i+app.mst_chr_idx] = 0;
                    sbyte tmp = (sbyte)get_byte_code(app, sub_idx+1+2);
                    gchr_Chara(app, i+app.mst_chr_idx, (short)get_byte_code(app, sub_idx+1+3), (short)get_byte_code(app, sub_idx+1+4),
                            (sbyte)get_byte_code(app, sub_idx+1+0), (sbyte)get_byte_code(app, sub_idx+1+1),
                            (sbyte)((tmp>>4)&0x0f), (sbyte)(tmp&0x0f), (short)get_byte_code(app, sub_idx+1+5),
                            (short)get_byte_code(app, sub_idx+1+6), (short)get_byte_code(app, sub_idx+1+7),
                            (short)get_byte_code(app, sub_idx+1+8), (short)get_byte_code(app, sub_idx+1+9),
                            (sbyte)get_byte_code(app, sub_idx+1+10), (sbyte)get_byte_code(app, sub_idx+1+11),
                            0, -1, 0);
                }
            }
        }
    }

    /// <summary>
    /// Same logic as sub_mst_make_ctrl, applied to object slots starting at obj_chr_idx.
    /// </summary>
    void sub_obj_make_ctrl(GameLib app) {
        int i, sub_idx;
        app.obj_chr_cnt = app.makObjCnt;
        for (i = 0; i < app.obj_chr_cnt; i++) {
            sub_idx = app.makObjIdx[i];
            if ((app.gchr_flg[i+app.obj_chr_idx] & 1) != 0 && (app.gchr_flg2[i+app.obj_chr_idx]&2) == 0) {
                if (sub_idx == 0) {
                    app.gchr_flg[i+app.obj_chr_idx] = (byte)17;
                    app.gchr_flg2[i+app.obj_chr_idx] = (byte)2;
                    app.gchr_char_type[i+app.obj_chr_idx] = 2;
                    app.map_rewrite_flg = 1;
                }
            }
            else {
                if (sub_idx != 0 && (app.gchr_flg2[i+app.obj_chr_idx]&2) != 0) {
                    app.gchr_flg[i+app.obj_chr_idx] = 0;
                    app.gchr_flg2[i+app.obj_chr_idx] = 0;
                    sbyte tmp = (sbyte)get_byte_code(app, sub_idx+1+2);
                    gchr_Chara(app, i+app.obj_chr_idx, (short)get_byte_code(app, sub_idx+1+3), (short)get_byte_code(app, sub_idx+1+4),
                            (sbyte)get_byte_code(app, sub_idx+1+0), (sbyte)get_byte_code(app, sub_idx+1+1),
                            (sbyte)((tmp>>4)&0x0f), (sbyte)(tmp&0x0f), (short)get_byte_code(app, sub_idx+1+5),
                            (short)get_byte_code(app, sub_idx+1+6), (short)get_byte_code(app, sub_idx+1+7),
                            (short)get_byte_code(app, sub_idx+1+8), (short)get_byte_code(app, sub_idx+1+9),
                            (sbyte)get_byte_code(app, sub_idx+1+10), (sbyte)get_byte_code(app, sub_idx+1+11),
                            0, -1, 0);
                }
            }
        }
    }


    /// <summary>
    /// Checks whether an event can start for character ev_num and, in mode 0, starts it.
    /// </summary>
    bool Scr_event_go_chk(GameLib app, short ev_num) {
        return Scr_event_go_chk_sub(app, ev_num, (sbyte)0);
    }

    /// <summary>
    /// Returns whether character ev_num has a runnable event. The event must be allowed, no script
    /// may be running, and the character type must not be 1. Box images 62 and 64 always use label
    /// 13. Other characters look up their action through scr_action_chk_sub. Only mode 0 commits
    /// the start, by setting script variable 3 to the label and raising scr_flg[KEY_DIR_22].
    /// Variables 2, 10, 294 and 295 are written for any mode once the entry checks pass.
    /// </summary>
    bool Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode) {
        int chk_idx, jmp_lbl, areaFlg;
        bool bret = false;

        if ((app.gchr_flg[ev_num] & 0x20000000) == 0
                && app.scr_flg[KEY_DIR_22] == 0 && app.scr_hensu[3] == 0
                && app.gchr_char_type[ev_num] != 1) {
            app.scr_hensu[2] = app.scr_hensu[KEY_DIR_1];
            app.scr_hensu[10] = (short)(ev_num&0xff);
            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];

            jmp_lbl = -1;
            chk_idx = -1;

            if (app.gchr_image_num[ev_num] == 62 || app.gchr_image_num[ev_num] == 64) {
                jmp_lbl = 13;
                // gchr_para1 is the box's record ordinal, so times 14 it gives the record start.
                // makParDat receives that ordinal and the record's fields 3 and 4.
                int pidx = app.gchr_para1[ev_num] * 14;
                app.makParDat[0] = (short)app.gchr_para1[ev_num];
                app.makParDat[1] = tbox_data[pidx+3];
                app.makParDat[2] = tbox_data[pidx+4];
            }
            else {
                chk_idx = scr_action_chk_sub(app, app.scr_hensu[KEY_DIR_1], tbl_make_base[1], tbl_make_makFlg[1], mode);
            }

            if (chk_idx >= 0 || jmp_lbl != -1) {
                if (jmp_lbl == -1) {
                    // The label is the byte just after the matched action entry. Label 0 means the
                    // entry has no event.
                    jmp_lbl = get_byte_code(app, chk_idx+1);
                }
                if (jmp_lbl != 0) {
                    areaFlg = 1;
                    // Label 22 also needs a matching map message, and that check clears the
                    // message area as a side effect even in a non-zero mode.
                    if (jmp_lbl == 22 && !eve_msg_go_chk(app)) {
                        areaFlg = 0;
                    }
                    if (areaFlg == 1) {
                        // Label 4 resets the parameter count unless parameters were already
                        // supplied through set_par_flg.
                        if (jmp_lbl == 4 && app.set_par_flg == 0) {
                            app.makParCnt = 0;
                        }
                        if (mode == 0) {
                            app.movKey = (sbyte)0; // 画面モード(移動・戦闘)
                            app.eve_chr_num = ev_num;
                            app.scr_hensu[3] = (short)jmp_lbl;
                            app.scr_hensu[0] = 2;
                            app.scr_flg[KEY_DIR_22] = 1;
                        }
                        bret = true;
                    }
                }
            }
        }
        return bret;
    }

    /// <summary>
    /// Returns true while player input must stay blocked, and sets SYS_KEY_BUTTON_ON in the shared
    /// window flags whenever it blocks. A pending NPC event blocks until the player's walk has
    /// finished (state 7). Wait state 3 unblocks unless the next move is pending. Otherwise a
    /// running script, a character move, an open message or any wait state blocks.
    /// </summary>
    bool Scr_lock_chk(GameLib app) {
        if (app.npc_eve_req != -1) {
            if (app.player_walk_end_flg != 7) {
                shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
                return true;
            }
        }
        if (app.scr_msg_wait == 3 && !app.mov_next_chk) {
            return false;
        }
        if (app.scr_flg[KEY_DIR_22] != 0 || app.scr_hensu[3] != 0 ||
                app.chr_mov_flg != 0 || app.scr_msg_idx != -1 || app.scr_msg_wait != 0) {
            shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
            // In wait state 2 the button bit is cleared even though input stays blocked.
            if (app.scr_msg_wait == 2) {
                shared_data.sys_window_flg &= ~(SYS_KEY_BUTTON_ON);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Steps a character-movement script stored as bytes at idx, with chr_mov_idx as the read
    /// offset. In state 2 it reads commands until one starts a move or a wait. A move sets state 1,
    /// and chr_mov_code_get returns it to state 2 when the target is reached. It returns true only
    /// when the closing wait command finds the current character at its destination.
    /// </summary>
    bool chr_mov_ctrl(GameLib app, int idx) {
        bool ret = false;
        bool look;
        sbyte dat;
        int chk;

        // The first call starts with the player as the moving character. Speed is one cell divided
        // by cel_move_cnt frames. The character is tagged with 0x40000 while it is
        // script-controlled.
        if (app.chr_mov_flg == 0) {
            app.chr_mov_ply = (byte)0;
            app.chr_mov_idx = (byte)0;
            app.chr_mov_flg = (byte)2;
            app.chr_mov_num = (sbyte)app.plyIdx;
            app.chr_mov_spd = (sbyte)(60/cel_move_cnt);
            app.chr_mov_dis = 60;
            app.gchr_flg[app.chr_mov_num] |= 0x40000;
            app.chr_mov_x = app.chr_mov_y = -1;
        }
        if (app.chr_mov_flg == 2) { // ワークを使用
            look = true;
            while (look) {
                dat = (sbyte)get_byte_code(app, idx+app.chr_mov_idx);
                switch (dat) {
                    case -128: // 全てのキャラの移動終了待ち
                        // The offset is not advanced while waiting, so later calls test this
                        // command again until the character arrives.
                        if (app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] && app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num]) {
                            if (app.chr_mov_ply != 0) {
                                app.player_walk_end_flg = 7; // 自身の終了フラグ
                            }
                            // Clears both the script-control bit and the quick-move bits set by
                            // -126.
                            app.gchr_flg[app.chr_mov_num] &= ~(0x400c0);
                            app.chr_mov_flg = 0;
                            ret = true;
                        }
                        else {
                            app.map_rewrite_flg = 1;
                        }
                        look = false;
                        break;
                    case -127: // キャラ切り替え
                        app.gchr_flg[app.chr_mov_num] &= ~(0x400c0);
                        app.chr_mov_idx ++;
                        // The byte after -127 names the next character to control.
                        app.chr_mov_num = (sbyte)get_byte_code(app, idx+app.chr_mov_idx);
                        app.gchr_flg[app.chr_mov_num] |= 0x40000;
                        app.chr_mov_idx ++;
                        break;
                    case -126: // クイック化
                        app.gchr_flg[app.chr_mov_num] |= 0xc0;
                        app.chr_mov_idx ++;
                        break;
                    case -125: // クイック化解除
                        app.gchr_flg[app.chr_mov_num] &= ~(0xc0);
                        app.chr_mov_idx ++;
                        break;
                    case -123: // ^ 一歩移動
                        if (app.scr_hensu[3] == 27) {
                            // The ride label (27) moves the ride object instead of a character and
                            // copies the direction into character slot 1.
                            sbyte hidx = app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.chr_mov_num]; app.gchr_muki[1] = hidx;
                            world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
                        }
                        else if (app.scr_hensu[3] == KEY_DIR_27) {
                            app.gchr_muki[app.chr_mov_num] = 2;
                            if ((app.sys_save[KEY_DIR_10]&0x0f) != 0) {
                                app.chr_mov_spd = (sbyte)((60/cel_move_cnt)*2);
                            }
                            app.ply_old_x = app.gchr_x[app.plyIdx];
                            app.ply_old_y = app.gchr_y[app.plyIdx];
                        }
                        else {
                            // idx is reused as a character index (slot 1). The loop ends before
                            // idx is used again to read bytes.
                            idx = 1; // プレイヤの場合は変更する
                            if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
                                app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[idx], app.gchr_y[idx]);
                            }
                            app.chr_mov_x = app.gchr_object_x[idx];
                            app.chr_mov_y = app.gchr_object_y[idx];
                        }
                        app.chr_mov_dis = 60;
                        app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                        app.map_rewrite_flg = 1;
                        app.chr_mov_ply = 1;
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx ++;
                        look = false;
                        break;
                    case -122: // { 二歩移動
                    case -121: // | 三歩移動
                        // Two-step and three-step codes share this handling, with different ride
                        // slots for labels 29 and KEY_DIR_26. Otherwise the character faces the
                        // character found in front by talk_chk and heads for its position.
                        if (app.scr_hensu[3] == 29 || app.scr_hensu[3] == KEY_DIR_26) {
                            if (app.scr_hensu[3] == KEY_DIR_26) {
                                sbyte hidx = app.scr_flg[KEY_DIR_17] = app.gchr_muki[app.chr_mov_num]; app.gchr_muki[3] = hidx;
                                world_ride_pos_set(app, 2, 2, app.scr_flg[KEY_DIR_17]);
                            }
                            else {
                                sbyte hidx = app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.chr_mov_num]; app.gchr_muki[2] = hidx;
                                world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
                            }
                        }
                        else {
                            chk = talk_chk(app, app.plyIdx, app.gchr_x[app.chr_mov_num], app.gchr_y[app.chr_mov_num], app.gchr_move_muki[app.chr_mov_num], SYS_KEY_BUTTON_ON);
                            if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
                                app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[chk], app.gchr_y[chk]);
                            }
                            app.chr_mov_x = app.gchr_object_x[chk];
                            app.chr_mov_y = app.gchr_object_y[chk];
                        }
                        app.chr_mov_dis = 60;
                        app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                        app.map_rewrite_flg = 1;
                        app.chr_mov_ply = 1;
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx ++;
                        look = false;
                        break;
                    case -124: // 画面スクロール終了待ち
                        app.scr_flg[KEY_DIR_SC_DN] = 1; // 終了フラグON
                        app.view_x = app.view_object_x = app.scr_x;
                        app.view_y = app.view_object_y = app.scr_y;
                        // 移動量計算
                        app.chr_mov_spd = (sbyte)((60/cel_move_cnt)*2);
                        switch (app.chr_mov_cod) {
                            case 0: app.chr_mov_dis = (short)(app.scr_x + (short)(((screen_width)+59)/60)*60 - app.gchr_x[app.chr_mov_num]); break;
                            case 1:  app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y+60); break;
                            case 2:  app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x+60); break;
                            case 3:  app.chr_mov_dis = (short)(app.scr_y + (short)(((screen_height)+59)/60)*60 - app.gchr_y[app.chr_mov_num]); break;
                        }
                        // Reuses the default branch with the current direction, so scrolling
                        // starts like an ordinary direction command.
                        dat = app.chr_mov_cod; goto default;
                    // Any other byte is a direction code. The move runs in state 1 with no target
                    // point unless one was set earlier.
                    default:
                        app.map_rewrite_flg = 1;
                        if (app.chr_mov_num == app.plyIdx) {
                            app.chr_mov_ply = 1;
                        }
                        app.chr_mov_cod = dat;
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx ++;
                        look = false;
                        break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns true when character num is the one being moved in state 1. When no target point is
    /// set or the target has been reached, the state goes back to 2 so that the next chr_mov_ctrl
    /// call reads the next command; this call still returns true.
    /// </summary>
    bool chr_mov_code_get(GameLib app, int num) {
        bool ret = false;
        if (app.chr_mov_flg == 1) {
            if (app.chr_mov_num == num) {
                if (app.chr_mov_x == -1 || app.chr_mov_y == -1 || (app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num])) {
                    app.chr_mov_flg = 2;
                }
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Looks up the type-4 event for the location in variable 299, storing it in map_msg_eve and
    /// variable 275, then checks whether that event has a message.
    /// </summary>
    bool eve_msg_go_chk(GameLib app) {
        app.map_msg_eve = app.scr_hensu[275] = chk_event(app, 4, app.scr_hensu[299]);
        if (eve_msg_go_chk_sub(app, app.scr_hensu[275])) {
            return true;
        }
        return false;
    }

    bool eve_msg_go_chk_sub(GameLib app, short ev_num) {
        // 9999 means "no event". For event 12 the message key is 10012, checked against the
        // message set in variable 306. On success the key goes to variable 278 and the message
        // area is cleared; otherwise 278 is set back to 9999.
        if (ev_num != 9999) {
            int msg_key = map_eve_msg_key_get(app, ev_num);
            int ret = chk_scr_msg(app, app.scr_hensu[306], msg_key);
            if (ret != -1) {
                app.scr_hensu[278] = (short)msg_key;
                scr_msg_clr(app);
                return true;
            }
        }
        app.scr_hensu[278] = 9999;
        return false;
    }

    int map_eve_msg_key_get(GameLib app, int ev_num) {
        int ret = 10000+ev_num;
        return ret;
    }

    /// <summary>
    /// Handles a pending character-rebuild request. It rebuilds only when script variable 1 names
    /// an action that matches in the first make table. The request is dropped afterwards whether or
    /// not it matched.
    /// </summary>
    void mes_chr_make_chk(GameLib app) {
        if (app.chrMakChk && app.scr_hensu[1] != 0) {
            if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0) {
                char_make_ctrl(app);
            }
            app.chrMakChk = false;
        }
    }
}
