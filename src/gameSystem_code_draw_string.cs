public partial class gameSystem
{
    /// <summary>
    /// Renders one message string and runs the control codes embedded in it. put_cnt sets the pass
    /// type. At 0xfffe commands run and nothing is drawn. At 0xffff commands run and all text is
    /// drawn. Below 0xfffe no guarded command runs and only the first put_cnt printable characters
    /// are drawn. The return value is 1 when an E, e or T code was parsed, -1 when parsing reached
    /// the end of the string, and 0 when it stopped earlier.
    /// </summary>
    private int _code_drawString(GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt)
    {
        // These locals are scratch shared by every command case. param, value and third to seventh
        // hold parsed numbers whose meaning changes from code to code. idx is both the scan
        // position and, inside the j and c cases, a loop counter, which is why those cases rebuild
        // it from app.str_num_idx before breaking. work, aux, target and slot are reused the same
        // way, so a value left by one case must never be relied on in another.
        int idx;
        int work;
        int cnt;
        int keta;
        int flagMask;
        char ch;
        char subCh;
        int startX;
        int param;
        int value;
        int third;
        int fourth;
        int fifth;
        int sixth;
        int seventh;
        int strLen;
        int color;
        int result;
        string buf;
        int center;
        int style;
        char nextCh;
        int aux;
        int target;
        int posX;
        int posY;
        int moveCnt;
        int mode;
        int loopFlg;
        int slot;
        int offX;
        int offY;
        bool outerLoop;
        bool innerLoop;
        // charCnt counts only literal characters appended in the default case, across every line
        // of the call. Text inserted by W or w goes into buf without raising it, so in a gradual
        // reveal a whole inserted number or string appears in a single step together with the next
        // literal character.
        int charCnt = 0;
        int offsetY = 0;
        string str;

        // Every append follows one pattern: the old buf, then the new piece, then ToString and
        // Length = 0. buf therefore holds all pending text, and sb is always empty again when the
        // next case starts, so no case sees leftovers from another.
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        // A length of 0 means no caller limit, and SYS_KEY_BUTTON_OFF is used instead. len caps
        // loop iterations, and a whole control code counts as one.
        if (len == 0)
        {
            len = SYS_KEY_BUTTON_OFF;
        }
        // result becomes 1 only in the E, e and T cases and is never set back to 0, so one such
        // code anywhere in the parsed part decides the return value.
        result = 0;
        startX = x;
        // put_flg packs several settings. The low byte is centering, bits 8 to 11 the colour, bits
        // 12 to 14 the style and bit 15 immediate drawing. 0x8105 gives centering 5, colour 1,
        // style 0 and put_flg 0x8000.
        style = (put_flg & 0x7000) >> KEY_DIR_SC_UP;
        center = put_flg & 0xff;
        color = (put_flg & 0xf00) >> 8;
        // After this mask put_flg is only ever 0 or 0x8000. G sets it to 0, and C and B set it to
        // 0x8000. The flush test at the end of each iteration only asks whether it is above 0, so
        // any other bit would behave like 0x8000.
        put_flg &= 0x8000;
        buf = string.Empty;
        keta = 0;
        // For an immediately drawn centred string, x moves left by half the width of the whole
        // string. A width of 200 starts 100 to the left.
        if ((put_flg > 0) && (center != 0))
        {
            x -= get_str_width(menustr) >> 1;
        }
        // strLen is taken once and the string is never changed, so the loop bound stays fixed even
        // when a case moves idx past a whole argument list.
        strLen = menustr.Length;
        str = menustr;
        // Parsing may begin in the middle of the string. cnt counts iterations from start, so len
        // limits the items parsed from start rather than marking an absolute end. With start 10
        // and len 5, at most the characters at 10 to 14 are visited when none of them begins a
        // control code.
        idx = start;
        // startX keeps the x before centering, so a newline returns there.
        for (cnt = 0; (idx < strLen) && (cnt < len); idx++, cnt++)
        {
            // Each iteration reads one character at idx. A control code moves idx past its own
            // arguments inside the switch, and the for increment then steps past the last
            // character it used, so idx must always be left on that last character.
            ch = str[idx];
            switch (ch)
            {
                case '\n':
                    // On the command-only pass nothing is drawn, but the newline still moves y
                    // down and resets x, so later position-dependent codes such as '@' markers and
                    // C flushes see the same coordinates whichever pass type runs.
                    if ((put_cnt != 0xfffe) && (buf.Length > 0))
                    {
                        code_string_draw(app, buf, x, y, color, center, style);
                    }
                    // Pending text on the finished line is drawn first. The next line starts one
                    // font height lower at startX.
                    y += app.fontHeight;
                    x = startX;
                    buf = string.Empty;
                    break;

                case '%':
                    // The character after '%' is the command letter. '%' must not be the last
                    // character of the string.
                    ch = str[idx = idx + 1];
                    // A digit after the letter is the one-digit argument, taken as its code minus
                    // KEY_DIR_SHARP. Codes whose argument has another form ignore param.
                    if (((idx + 1) < str.Length) && ((str[idx + 1] >= '0') && (str[idx + 1] <= '9')))
                    {
                        param = str[idx + 1] - KEY_DIR_SHARP;
                    }
                    else
                    {
                        param = 0;
                    }
                    // idx now points one past the command letter. A one-digit code consumes just
                    // that digit through the loop's own increment, and longer forms move idx on
                    // from here.
                    idx++;
                    switch (ch)
                    {
                        case '@':
                            {
                                // On the 0xfffe pass a marker records nothing and uin_cnt does not
                                // move; only passes that draw or reveal store choice positions.
                                if (put_cnt != 0xfffe)
                                {
                                    offsetY = 0;
                                    // Each row of uin_posi holds two points. An even marker writes
                                    // x,y into entries 0 and 1, and an odd marker into entries 2
                                    // and 3. Marker 5 writes row 2, entries 2 and 3.
                                    int posIdx = (app.uin_cnt & 1) * 2;
                                    app.uin_posi[app.uin_cnt / 2][posIdx] = (short)(get_str_width(buf) + x);
                                    app.uin_posi[app.uin_cnt / 2][posIdx + 1] = (short)y;
                                    // The opening marker of the row equal to sel_idx switches to
                                    // style 2 for the text that follows.
                                    if ((app.uin_cnt % 2) == 0)
                                    {
                                        if (app.sel_idx == (app.uin_cnt / 2))
                                        {
                                            style = 2;
                                        }
                                    }
                                    // uin_cnt is only ever increased here, so markers fill
                                    // uin_posi in pairs: uin_cnt 0 and 1 write row 0, and 2 and 3
                                    // write row 1. The rows are therefore numbered by marker order
                                    // in the string.
                                    app.uin_cnt++;
                                    // In a gradual reveal, a choice marker makes the counter jump
                                    // so the rest of the text appears at once.
                                    if (put_cnt < 0xffff)
                                    {
                                        app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                        // 0x7bc is still below 0xfffe, so guarded commands later
                                        // in the string still do not run on this reveal pass. Only
                                        // the character limit is raised, letting the following
                                        // text be drawn at once.
                                        put_cnt = 0x7bc;
                                    }
                                }
                                // '@' takes no argument, so the character after it is left to be
                                // parsed next.
                                idx--;
                                break;
                            }
                        case '~':
                            // Plus the loop's increment this skips three characters after '~'
                            // without acting on them.
                            idx += 2;
                            break;

                        case 'D':
                        case 'F':
                        case 'U':
                        case 'f':
                            // str_num_idx skips the character right after the letter, which the
                            // code takes to be '('. The list is then read through str_num_get,
                            // which moves str_num_idx past each delimiter it stops at.
                            app.str_num_idx = idx + 1;
                            value = 0;
                            // D sets the flag to 0 and U sets it to 1, each taking one number. F
                            // sets it to the second number and f adds the second number to the
                            // current value.
                            if (((ch != 'F') && (ch != 'f')))
                            {
                                // Single-number forms stop only at ')'; the two-number forms stop
                                // at ',' or ')'. Example: %F(12,3) gives param 12 and value 3, and
                                // %D(12) gives param 12, so on a command pass flag 12 is set to 0.
                                param = str_num_get(app, menustr, app.str_num_idx, ")", 0);
                            }
                            else
                            {
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                value = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                            }

                            // Trace for "%D(12)x" with '%' at 0: the letter is at 1, reading
                            // starts at 3, str_num_idx ends at 6 past ')', idx becomes 5, and the
                            // for increment moves to 6, the 'x'. Every argument case restores idx
                            // this way; leaving it out would make the loop reparse the argument
                            // text as printable characters.
                            idx = app.str_num_idx - 1;
                            // Each F, f, D or U code that runs takes the bit at position
                            // mes_flg_cnt in mes_flg_bit, and the counter advances only when one
                            // runs. A command whose bit is already set is skipped without
                            // advancing. In C# an int shift uses only the low five bits of the
                            // count, so a 33rd command tests the same bit as the first.
                            if ((put_cnt >= 0xfffe) && ((app.mes_flg_bit & (1 << app.mes_flg_cnt)) == 0))
                            {
                                if (ch == 'U')
                                {
                                    // U always stores 1 and D keeps the initial 0, so only F and f
                                    // use the parsed second number.
                                    value = 1;
                                }
                                else if (ch == 'f')
                                {
                                    // f adds to the flag's current value before storing, so
                                    // %f(5,2) raises flag 5 by 2. No range check is made here,
                                    // unlike the A code, which passes its sum through
                                    // hensu_min_max_chk.
                                    value += app.scr_flg[param];
                                }
                                scr_flg_set(app, param, value);
                                // chrMakChk is set after every flag or variable change made in
                                // this method: F, f, D, U, A, H, B_OFF, and FRND or HRND with a
                                // non-zero fourth number.
                                app.chrMakChk = true;
                                // The test above shifts by mes_flg_cnt directly and this line
                                // masks it with KEY_DIR_17. Both must select the same bit, so the
                                // mask has to keep every counter value the test can see.
                                app.mes_flg_bit |= (1 << (app.mes_flg_cnt & KEY_DIR_17));
                                app.mes_flg_cnt++;
                            }
                            break;

                        case 'A':
                        case 'H':
                            app.str_num_idx = idx + 1;
                            param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                            value = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                            idx = app.str_num_idx - 1;
                            // A and H have their own guard pair, mes_hen_bit with mes_hen_cnt,
                            // separate from the flag codes, so a flag code and a variable code in
                            // one message never share a bit position.
                            if ((put_cnt >= 0xfffe) && ((app.mes_hen_bit & (1 << app.mes_hen_cnt)) == 0))
                            {
                                // H sets the variable. A adds to the current value and then passes
                                // the result through hensu_min_max_chk.
                                if (ch == 'A')
                                {
                                    value += app.scr_hensu[param];
                                    value = hensu_min_max_chk(param, value);
                                }
                                scr_hensu_set(app, param, value);
                                app.chrMakChk = true;
                                app.mes_hen_bit |= (1 << (app.mes_hen_cnt & KEY_DIR_17));
                                app.mes_hen_cnt++;
                            }
                            break;

                        case 'W':
                            {
                                // The number is appended to buf rather than drawn, so it is drawn
                                // together with the surrounding text at the next flush and takes
                                // the colour and style in effect then.
                                sb.Append(buf);
                                // keta is never changed in this method, so NumKeta and StrKeta
                                // always receive 0.
                                sb.Append(NumKeta(app, app.code_put_work[param], keta));
                                buf = sb.ToString();
                                sb.Length = 0;
                                break;
                            }
                        case 'w':
                            {
                                work = 0;
                                // Arguments 2 and above select entry param - 2 and leave x
                                // unshifted. 0 and 1 shift x left by half the width of everything
                                // buffered so far.
                                if (param >= 2)
                                {
                                    // Example: %w3 reads code_put_work_str[1] and leaves x alone,
                                    // while %w1 reads the same entry and then shifts x.
                                    param -= 2;
                                    work = 1;
                                }
                                sb.Append(buf);
                                sb.Append(StrKeta(app, app.code_put_work_str[param], keta));
                                buf = sb.ToString();
                                sb.Length = 0;
                                if (work == 0)
                                {
                                    // The shift uses the width of all of buf after the append, not
                                    // just the inserted string, so text already buffered on the
                                    // same line is included in the centering.
                                    x -= get_str_width(buf) >> 1;
                                }

                                // While scr_hensu[318] is set, the text takes the item colour.
                                // When a box weapon is selected, its option marks are drawn from
                                // the high byte of its stored entry.
                                if ((app.scr_hensu[318] != 0) && (put_cnt != 0xfffe))
                                {
                                    color = app.item_col_idx;
                                    if (app.tbox_wep_idx > 0)
                                    {
                                        // The same high byte of scr_hensu[0x6a4 + tbox_wep_idx -
                                        // 1] is passed to both get_wep_slot_num and
                                        // wep_option_draw. A tbox_wep_idx of 0 skips the marks
                                        // entirely.
                                        value = get_wep_slot_num(app, (short)((app.scr_hensu[0x6a4 + app.tbox_wep_idx - 1] >> 8) & 0xff));
                                        if (value > 0)
                                        {
                                            // Marks end at x 0x1e0 (480) and extend left by 60 per
                                            // slot. One slot starts at 480 and three start at 360.
                                            wep_option_draw(app, 0x1e0 - ((value - 1) * 60), 0x13c, (short)((app.scr_hensu[0x6a4 + app.tbox_wep_idx - 1] >> 8) & 0xff), 3);
                                        }
                                    }
                                }
                                break;
                            }
                        case 'C':
                            // Text before a colour code is drawn first in the old colour. The new
                            // colour then applies only to what follows.
                            if (((put_cnt != 0xfffe) && (put_flg == 0)) && (buf.Length > 0))
                            {
                                if (center != 0)
                                {
                                    // Centred text is placed about x 480 using the measured width
                                    // in cur_msg_len. A width of 300 starts at 330. The width is
                                    // then cleared and centering ends.
                                    x = 480 - (app.cur_msg_len / 2);
                                    if ((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2))
                                    {
                                        x = 480 - (app.cur_msg_len / 2);
                                    }
                                    app.cur_msg_len = 0;
                                    center = 0;
                                }
                                // After drawing, x moves on by the measured width, so text after
                                // the colour change continues on the same line right where the old
                                // text ended.
                                code_string_draw(app, buf, x, y + offsetY, color, center, style);
                                x += get_str_width(buf);
                                buf = string.Empty;
                            }
                            else if (center != 0)
                            {
                                // This branch runs when nothing was pending or nothing is drawn on
                                // this pass. It still ends centering and recomputes x, so text
                                // after the code is placed the same way on every pass type.
                                center = 0;
                                x = 480 - (app.cur_msg_len / 2);
                                if ((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2))
                                {
                                    // In the choice layout, row uin_cnt_max - 2 of sel_btn_pos_tbl
                                    // gives the layout. x is column 0, plus uin_cnt / 2 times
                                    // column 2, plus half of column 1, minus the whole cur_msg_len
                                    // across the two subtractions.
                                    work = app.uin_cnt_max - 2;
                                    // A uin_cnt_max below 2 gives a negative row. The table is
                                    // then not read, and x keeps the value computed from
                                    // cur_msg_len above.
                                    if (work >= 0)
                                    {
                                        x = (0 + sel_btn_pos_tbl[work, 0]) + (((app.uin_cnt / 2) * sel_btn_pos_tbl[work, 2]) + (sel_btn_pos_tbl[work, 1] / 2)) - (app.cur_msg_len / 2);
                                        x -= app.cur_msg_len / 2;
                                    }
                                }
                                app.cur_msg_len = 0;
                            }
                            // Colour 7 is the item colour. While drawing, the item icon is drawn
                            // 60 by 60 just above the line, 6 pixels higher when scr_hensu[318] is
                            // set, and x moves on by KEY_DIR_31.
                            if (param == 7)
                            {
                                // An item_col_idx2 of -1 means there is no icon. x is then not
                                // moved either, so only the colour changes.
                                if ((put_cnt != 0xfffe) && (app.item_col_idx2 != -1))
                                {
                                    if (app.scr_hensu[318] == 0)
                                    {
                                        draw_ptn_sub(app, app.item_col_idx2, x, (y + offsetY) - 8, 60, 60, 0);
                                    }
                                    else
                                    {
                                        draw_ptn_sub(app, app.item_col_idx2, x, ((y + offsetY) - 6) - 8, 60, 60, 0);
                                    }
                                    x += KEY_DIR_31;
                                }
                                color = app.item_col_idx;
                            }
                            else
                            {
                                color = param;
                            }
                            // After a colour or style code, text is flushed as it builds up
                            // instead of waiting for the end of the line.
                            put_flg = 0x8000;
                            break;

                        case 'G':
                            // Starts centering about x 480. Buffering replaces immediate drawing
                            // so the width can be measured. With argument 0 in a gradual reveal,
                            // the rest of the text is shown at once.
                            x = 480;
                            if ((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2))
                            {
                                x = 480;
                            }
                            put_flg = 0;
                            center = 1;
                            // cur_center_flg lives on app, so the centering request stays visible
                            // after this call returns, unlike center, which is local and reset by
                            // C.
                            app.cur_center_flg = 1;
                            if ((put_cnt < 0xfffe) && (param == 0))
                            {
                                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                            }
                            break;

                        case 'B':
                            // This is the same flush as in C: pending text is drawn at the current
                            // x only when drawing is not immediate and this pass draws.
                            if (((put_cnt != 0xfffe) && (put_flg == 0)) && (buf.Length > 0))
                            {
                                code_string_draw(app, buf, x, y + offsetY, color, center, style);
                                x += get_str_width(buf);
                                buf = string.Empty;
                            }
                            // Like C, pending text is drawn in the old style before the new style
                            // applies.
                            style = param;
                            put_flg = 0x8000;
                            break;

                        case 'K':
                            nextCh = str[idx];
                            if (nextCh == '(')
                            {
                                // K without '(' reads nothing more. The character after the letter
                                // is then parsed as ordinary text by the next iteration.
                                app.str_num_idx = idx + 1;
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                idx = app.str_num_idx - 1;
                                if ((put_cnt >= 0xfffe) && (app.mes_medal_flg == 0))
                                {
                                    // The value is a 32-bit number kept in two scr_hensu entries,
                                    // 0xff and 0x4e1. For a gain, each held item 0x211 adds the
                                    // amount once more, so +10 while holding 2 adds 30.
                                    sint_add2(app, app.scr_hensu, 0xff, 0x4e1, param);
                                    if ((param > 0) && (get_have_item_num(app, 0x211, 1, 0) > 0))
                                    {
                                        sint_add2(app, app.scr_hensu, 0xff, 0x4e1, param * get_have_item_num(app, 0x211, 1, 0));
                                    }
                                    // Clamped to the range 0..0x5f5e0ff (0..99,999,999) after both
                                    // additions.
                                    if (sint_cmp2(app, app.scr_hensu, 0xff, 0x4e1, 0x5f5e0ff) >= 0)
                                    {
                                        sint_set2(app, app.scr_hensu, 0xff, 0x4e1, 0x5f5e0ff);
                                    }
                                    else if (sint_cmp2(app, app.scr_hensu, 0xff, 0x4e1, 0) < 0)
                                    {
                                        sint_set2(app, app.scr_hensu, 0xff, 0x4e1, 0);
                                    }
                                    // A loss is also added, as a positive number, to the counter
                                    // at scr_hensu[0x3ef], under the same upper limit.
                                    if (param < 0)
                                    {
                                        sint_add(app, app.scr_hensu, 0x3ef, param * -1);
                                        if (sint_get(app, app.scr_hensu, 0x3ef) > 0x5f5e0ff)
                                        {
                                            sint_set(app, app.scr_hensu, 0x3ef, 0x5f5e0ff);
                                        }
                                    }
                                    // A single flag rather than a per-occurrence bit. Once set,
                                    // later K codes are parsed but skipped until mes_medal_flg is
                                    // cleared.
                                    app.mes_medal_flg = 1;
                                }
                            }
                            break;

                        case 'h':
                            if ((put_cnt >= 0xfffe))
                            {
                                // Both outputs start at -1, so if changeBustupPosition gives
                                // nothing usable they stay -1 and the whole block is skipped.
                                param = value = -1;
                                // changeBustupPosition returns the position in param and the image
                                // in value. -1 in either means nothing is applied.
                                changeBustupPosition(app, menustr, idx, ref param, ref value);
                                if (param != -1 && value != -1)
                                {
                                    // Position 3 clears all three slots, but only once per message
                                    // through bup_all_clr_flg.
                                    if ((param != 3) || (app.bup_all_clr_flg == 0))
                                    {
                                        if (param == 3)
                                        {
                                            work = 0;
                                            while (work < 3)
                                            {
                                                app.face_type[work] = 0;
                                                app.mouth_type[work] = 0;
                                                app.tere_type[work] = 0;
                                                work++;
                                            }
                                            app.bup_all_clr_flg = 1;
                                        }
                                        else
                                        {
                                            // For positions 4 to 6 the slot is (param - 4) % 3, so
                                            // 4 gives slot 0, 5 gives 1 and 6 gives 2.
                                            work = param;
                                            if (work > 3)
                                            {
                                                work -= 4;
                                                work %= 3;
                                            }
                                            app.face_type[work] = 0;
                                            app.mouth_type[work] = 0;
                                            app.tere_type[work] = 0;
                                        }
                                        // Positions 4 to 6 address slots 0 to 2 and also set
                                        // tere_type to 1.
                                        if (param > 3)
                                        {
                                            param -= 4;
                                            app.tere_type[param] = 1;
                                        }
                                        // If the slot already shows the same image, only a redraw
                                        // is requested through cptDrw bits 0x201. The slot becomes
                                        // active when the old image is between 1 and 10.
                                        if ((param == 3) || (app.bupOldNum[param] != value))
                                        {
                                            bup_set(app, value, param);
                                        }
                                        else
                                        {
                                            app.cptDrw |= 0x201;
                                            if ((app.bupOldNum[param] != 0) && (app.bupOldNum[param] < 11))
                                            {
                                                app.bup_active_pos = (short)param;
                                            }
                                        }
                                    }
                                }
                            }
                            // Plus the loop's increment this consumes the three-character
                            // argument.
                            idx += 2;
                            break;

                        case 'l':
                            {
                                if (put_cnt >= 0xfffe)
                                {
                                    param = value = -1;
                                    // The position and image are decoded as in h. The face and
                                    // mouth codes are then read from the string as well, and the
                                    // sub types are cleared so an older split code cannot remain.
                                    changeBustupPosition(app, menustr, idx, ref param, ref value);
                                    if (param != -1 && value != -1)
                                    {
                                        if ((param != 3) || (app.bup_all_clr_flg == 0))
                                        {
                                            if (param == 3)
                                            {
                                                work = 0;
                                                while (work < 3)
                                                {
                                                    app.face_type[work] = 0;
                                                    app.mouth_type[work] = 0;
                                                    app.tere_type[work] = 0;
                                                    app.face_sub_type[work] = 0;
                                                    app.mouth_sub_type[work] = 0;
                                                    work++;
                                                }
                                                app.bup_all_clr_flg = 1;
                                            }
                                            else
                                            {
                                                // Positions 4 to 9 all fold onto slots 0 to 2
                                                // through (param - 4) % 3, so 7 gives 0, 8 gives 1
                                                // and 9 gives 2.
                                                work = param;
                                                if (work > 3)
                                                {
                                                    work -= 4;
                                                    work %= 3;
                                                }
                                                app.face_type[work] = 0;
                                                app.mouth_type[work] = 0;
                                                app.tere_type[work] = 0;
                                                app.face_sub_type[work] = 0;
                                                app.mouth_sub_type[work] = 0;
                                                // The face and mouth codes are fixed two-digit
                                                // fields at offsets 3 and 5. int.Parse throws on
                                                // anything else.
                                                app.face_type[work] = (sbyte)(int.Parse(menustr.Substring(idx + 3, 2)));
                                                app.mouth_type[work] = (sbyte)(int.Parse(menustr.Substring(idx + 5, 2)));
                                            }
                                            if (param > 3)
                                            {
                                                // Positions 7 to 9 address slots 0 to 2 with
                                                // tere_type 2, and split each code by digit. A face
                                                // 37 gives sub type 3 and type 7.
                                                if (param >= 7)
                                                {
                                                    param -= 7;
                                                    app.tere_type[param] = 2;
                                                    app.face_sub_type[param] = (sbyte)(app.face_type[param] / 10);
                                                    app.mouth_sub_type[param] = (sbyte)(app.mouth_type[param] / 10);
                                                    app.face_type[param] = (sbyte)(app.face_type[param] % 10);
                                                    app.mouth_type[param] = (sbyte)(app.mouth_type[param] % 10);
                                                }
                                                else
                                                {
                                                    // Positions 4 to 6 keep the full two-digit codes and
                                                    // only set tere_type to 1, unlike 7 to 9, which
                                                    // split them.
                                                    param -= 4;
                                                    app.tere_type[param] = 1;
                                                }
                                            }
                                            // From here on the choice between loading a new image
                                            // and only redrawing follows the same rule as the h
                                            // code.
                                            if ((param == 3) || (app.bupOldNum[param] != value))
                                            {
                                                bup_set(app, value, param);
                                            }
                                            else
                                            {
                                                app.cptDrw |= 0x201;
                                                if ((app.bupOldNum[param] != 0) && (app.bupOldNum[param] < 11))
                                                {
                                                    app.bup_active_pos = (short)param;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Plus the loop's increment this consumes all seven characters:
                                // three for position and image, then two each for face and mouth.
                                idx += 6;
                                break;
                            }
                        case 'E':
                            {
                                // result is set while parsing, on draw-only passes as well.
                                result = 1;
                                // nextCh is the character after 'E'. '(' selects the list form,
                                // and anything else selects the fixed nine-digit form.
                                nextCh = str[idx];
                                // While an effect is already playing, its arguments are skipped.
                                // disp_efe_ctrl advances the effect, and when bit 0x80 becomes set
                                // with a key wait pending, the wait becomes 2.
                                if (app.efe_draw_flg == 0)
                                {
                                    if (nextCh == '(')
                                    {
                                        app.str_num_idx = idx + 1;
                                        // The five numbers reach efe_set in the order read: value,
                                        // param, third, fourth, fifth.
                                        value = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        third = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        fourth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        fifth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        idx = app.str_num_idx - 1;
                                        if (put_cnt >= 0xfffe)
                                        {
                                            efe_set(app, value, param, third, fourth, fifth);
                                        }
                                    }
                                    else
                                    {
                                        // The fixed form is nine digits: one, then four pairs of
                                        // two.
                                        if (put_cnt >= 0xfffe)
                                        {
                                            // Example: "E102030405" gives efe_set(1, 2, 3, 4, 5)
                                            // from the digits 1, 02, 03, 04 and 05. int.Parse
                                            // throws on a non-digit.
                                            param = int.Parse(menustr.Substring(idx, 1));
                                            efe_set(app, param, int.Parse(menustr.Substring(idx + 1, 2)), int.Parse(menustr.Substring(idx + 3, 2)), int.Parse(menustr.Substring(idx + 5, 2)), int.Parse(menustr.Substring(idx + 7, 2)));
                                        }
                                        // Plus the loop's increment this consumes all nine digits,
                                        // on every pass type.
                                        idx += 8;
                                    }
                                    if (put_cnt >= 0xfffe)
                                    {
                                        // The next-background values 99 and 9 are rewritten: 99 to
                                        // 0, and 9 to the value in scr_hensu[1090].
                                        if (app.efe_draw_next_bg == 99)
                                        {
                                            app.efe_draw_next_bg = 0;
                                        }
                                        else if (app.efe_draw_next_bg == 9)
                                        {
                                            app.efe_draw_next_bg = app.scr_hensu[1090];
                                        }
                                    }
                                }
                                else
                                {
                                    // While efe_draw_flg is non-zero, each command pass advances
                                    // the running effect through disp_efe_ctrl instead of starting
                                    // another. The arguments are still skipped so that the rest of
                                    // the string parses normally.
                                    if (((put_cnt >= 0xfffe) && ((app.efe_draw_flg & 0x80) == 0)))
                                    {
                                        disp_efe_ctrl(app);
                                        if (((app.efe_draw_flg & 0x80) != 0) && (app.efe_draw_key_wait != 0))
                                        {
                                            app.efe_draw_key_wait = 2;
                                        }
                                    }
                                    if (nextCh == '(')
                                    {
                                        app.str_num_idx = idx + 1;
                                        // The list is read up to ')' and its numbers are
                                        // discarded. The fixed form is skipped with the same idx
                                        // += 8 used above.
                                        str_num_get(app, menustr, app.str_num_idx, ")", 0);
                                        idx = app.str_num_idx - 1;
                                    }
                                    else
                                    {
                                        idx += 8;
                                    }
                                }

                                break;
                            }
                        case 'M':
                            if ((put_cnt >= 0xfffe))
                            {
                                // The channel is one digit and the sound number two digits, so
                                // "M012" requests number 12 on channel 0. The idx += 2 below
                                // consumes all three digits on every pass.
                                param = int.Parse(menustr.Substring(idx, 1));
                                value = int.Parse(menustr.Substring(idx + 1, 2));
                                // 0x61 (97) records the last sound played and 0x60 (96) replays
                                // the recorded one. Channel 0 and every other channel each accept
                                // one request per message through their own flags.
                                if (value == 0x61)
                                {
                                    // 0x61 plays nothing. It only stores the number last played,
                                    // which a later 0x60 request replays.
                                    scr_snd_memo = Slb.SndDrv.last_snd_no;
                                }
                                else
                                {
                                    if (value == 0x60)
                                    {
                                        value = scr_snd_memo;
                                    }

                                    if (param == 0)
                                    {
                                        if (app.scr_bgm_req_flg == 0)
                                        {
                                            // Channel 0 uses scr_bgm_req_flg and the others use
                                            // scr_snd_req_flg. One request on channel 0 and one on
                                            // any other channel can therefore both happen in the
                                            // same message.
                                            scr_snd_req(app, param, value);
                                            app.scr_bgm_req_flg = 1;
                                        }
                                    }
                                    else if (app.scr_snd_req_flg == 0)
                                    {
                                        scr_snd_req(app, param, value);
                                        app.scr_snd_req_flg = 1;
                                    }
                                }
                            }
                            idx += 2;
                            break;

                        case 'N':
                            if ((put_cnt >= 0xfffe))
                            {
                                // Three digits. 999 hides the name window and clears the active
                                // bust-up. Codes below 10 are also bust-up numbers, and other
                                // codes use KEY_DIR_SC_DN.
                                param = int.Parse(menustr.Substring(idx, 3));
                                // The name state changes only when the code differs from the
                                // current one, so repeated passes over the same code leave it as
                                // it is.
                                if (app.name_win_cod != param)
                                {
                                    app.name_win_cod = (short)param;
                                    if (app.name_win_cod != 999)
                                    {
                                        app.name_win_idx = app.name_win_cod;
                                        if (app.name_win_cod < 10)
                                        {
                                            // Example: %N003 makes 3 the active bust-up number,
                                            // while %N045 sets name_win_idx to 45 and
                                            // bup_active_num to KEY_DIR_SC_DN.
                                            app.bup_active_num = app.name_win_cod;
                                        }
                                        else
                                        {
                                            app.bup_active_num = KEY_DIR_SC_DN;
                                        }
                                    }
                                    else
                                    {
                                        app.bup_active_num = -1;
                                    }
                                }
                            }
                            // Three digits are consumed on every pass, together with the for
                            // increment.
                            idx += 2;
                            break;

                        case 'i':
                            nextCh = str[idx];
                            if (nextCh == '(')
                            {
                                app.str_num_idx = idx + 1;
                                // The read order is kind, then number, then an optional count.
                                // Example: %i(2,5) checks item item_base_tbl[2] + 5 with count 1,
                                // and %i(2,5,3) uses count 3.
                                third = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);

                                // The count defaults to 1 and is read only when the item number
                                // ended in ',' rather than ')'.
                                value = 1;
                                // str_end_cod holds the delimiter at which the last str_num_get
                                // stopped, which is how a missing count is detected.
                                if (app.str_end_cod != ')')
                                {
                                    value = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                }
                                idx = app.str_num_idx - 1;
                                // This uses the usual one-bit-per-occurrence guard, with
                                // item_set_flg and item_set_cnt.
                                if ((put_cnt >= 0xfffe) && ((app.item_set_flg & (1 << app.item_set_cnt)) == 0))
                                {
                                    // The icon and colour are stored so that a later %C7 in the
                                    // text can draw the icon and use that colour.
                                    app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[third] + param);
                                    app.item_col_idx = 10 + third;
                                    // Item ids 100 to 259 take colour 11, and other ids take 10
                                    // plus the item kind. item_chk is called with 1, and its
                                    // result goes into scr_flg[1].
                                    if (((item_base_tbl[third] + param) >= 100) && ((item_base_tbl[third] + param) < 260))
                                    {
                                        app.item_col_idx = 11;
                                    }
                                    app.item_chk_cnt = value;
                                    // item_chk receives the count through app.item_chk_cnt, which
                                    // is set just before the call.
                                    app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[third] + param, 1);
                                    app.item_set_flg |= (1 << (app.item_set_cnt & KEY_DIR_17));
                                    app.item_set_cnt++;
                                }
                            }
                            else
                            {
                                if (((put_cnt >= 0xfffe) && ((app.item_set_flg & (1 << app.item_set_cnt)) == 0)))
                                {
                                    // The short form is a two-digit item id used directly, with no
                                    // kind table.
                                    param = int.Parse(menustr.Substring(idx, 2));
                                    app.scr_flg[1] = (sbyte)item_chk(app, param, 1);
                                    app.item_set_flg |= (1 << (app.item_set_cnt & KEY_DIR_17));
                                    app.item_set_cnt++;
                                }
                                // idx moves on one here and once more through the loop increment,
                                // consuming both digits on every pass.
                                idx++;
                            }
                            break;

                        case 'I':
                            nextCh = str[idx];
                            if (nextCh == '(')
                            {
                                app.str_num_idx = idx + 1;
                                third = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                value = 1;
                                if (app.str_end_cod != ')')
                                {
                                    value = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                }
                                idx = app.str_num_idx - 1;
                                if ((put_cnt >= 0xfffe) && ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0))
                                {
                                    app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[third] + param);
                                    app.item_col_idx = 10 + third;
                                    // Items 100 to 259 are removed with del_have_wep_item2 and the
                                    // count is ignored. Others go through item_chk with 0, and the
                                    // result goes into scr_flg[1].
                                    if (((item_base_tbl[third] + param) >= 100) && ((item_base_tbl[third] + param) < 260))
                                    {
                                        // For ids 100 to 259 scr_flg[1] is not updated, since
                                        // item_chk is not called.
                                        del_have_wep_item2(app, item_base_tbl[third] + param);
                                    }
                                    else
                                    {
                                        app.item_chk_cnt = value;
                                        app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[third] + param, 0);
                                    }
                                    app.item_clr_flg |= (1 << (app.item_clr_cnt & KEY_DIR_17));
                                    app.item_clr_cnt++;
                                }
                            }
                            else
                            {
                                if (put_cnt >= 0xfffe)
                                {
                                    param = int.Parse(menustr.Substring(idx, 2));
                                    // The two digits are parsed before the guard is tested, so a
                                    // non-digit throws even when this occurrence has already run.
                                    if ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0)
                                    {
                                        app.scr_flg[1] = (sbyte)item_chk(app, param, 0);
                                        app.item_clr_flg |= (1 << (app.item_clr_cnt & KEY_DIR_17));
                                        app.item_clr_cnt++;
                                    }
                                }
                                idx++;
                            }
                            break;

                        case 'j':
                            app.str_num_idx = idx + 1;
                            // str_end_cod is cleared so that the loop below starts even if an
                            // earlier code left ')' in it.
                            app.str_end_cod = '\0';
                            // value is the phase (0 reads conditions, 1 reads targets), param is
                            // the failure marker, and sixth and seventh carry the map and label of
                            // each target.
                            seventh = sixth = param = value = 0;
                            // A condition list is evaluated only on command passes and only while
                            // msg_if_jyoken is -1, meaning no branch has been chosen yet. Every
                            // other pass just skips to ')'.
                            if ((put_cnt >= 0xfffe) && (app.msg_if_jyoken == -1))
                            {
                                // The jump list is rebuilt from empty every time the condition
                                // list is evaluated.
                                app.msg_if_jmp_cnt = 0;
                                // Two phases alternate. While value is 0, condition terms
                                // separated by '&' are read, and any failing term sets param to 1.
                                // A ':' switches value to 1, and then jump targets are read and
                                // appended to the msg_if_jmp_* arrays.
                                while (app.str_end_cod != ')')
                                {
                                    if (value == 0)
                                    {
                                        // msg_cmd_get reads one term into msg_cmd_str, msg_num and
                                        // msg_num_cnt and stops at '&', ':', ',' or ')', leaving
                                        // that character in str_end_cod for the tests below.
                                        msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
                                        // A term with no numbers is ignored. Because the ':' test
                                        // sits inside this block, a ':' after such a term does not
                                        // switch to reading targets.
                                        if (app.msg_num_cnt > 0)
                                        {
                                            // Each test sets param to 1 when it fails. FON passes
                                            // when bit 0 of the flag is on, FOF when it is off,
                                            // FEQ when equal, FDE when at least the given number,
                                            // and FSE when at most the given number. The H tests
                                            // do the same for variables, with HNE passing on not
                                            // equal and HBIT on a set bit.
                                            if ((app.msg_cmd_str == "FON" ? 0 : -1) == 0)
                                            {
                                                if ((flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) & 1) == 0)
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "FOF" ? 0 : -1) == 0)
                                            {
                                                if ((flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) & 1) != 0)
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "FEQ" ? 0 : -1) == 0)
                                            {
                                                // FEQ compares the whole returned value with the
                                                // same msg_num[1] that is also passed to
                                                // flg_chk_data_get.
                                                if (flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "FDE" ? 0 : -1) == 0)
                                            {
                                                if (flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "FSE" ? 0 : -1) == 0)
                                            {
                                                if (flg_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "HEQ" ? 0 : -1) == 0)
                                            {
                                                // hen_calc_chk runs on the variable before each H
                                                // test, so every H comparison reads the value after
                                                // that call.
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "HNE" ? 0 : -1) == 0)
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "HDE" ? 0 : -1) == 0)
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "HSE" ? 0 : -1) == 0)
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "HBIT" ? 0 : -1) == 0)
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                // msg_num[2] + 1 is passed as the bit number,
                                                // together with msg_num[0] and msg_num[1]; the test
                                                // fails when that bit is clear.
                                                if (sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0)
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "IEQ2" ? 0 : -1) == 0)
                                            {
                                                // idx is reused here to hold the item kind. This is
                                                // why idx is rebuilt after the block.
                                                idx = app.msg_num[0];
                                                // The forms ending in 2 compare the held count from
                                                // get_have_item_num with msg_num[2]. The forms
                                                // without 2 compare the low byte of a scr_flg entry
                                                // instead.
                                                sixth = item_base_tbl[idx] + app.msg_num[1];
                                                if (get_have_item_num(app, (short)sixth, 0, 0) != app.msg_num[2])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "IDE2" ? 0 : -1) == 0)
                                            {
                                                idx = app.msg_num[0];
                                                sixth = item_base_tbl[idx] + app.msg_num[1];
                                                if (get_have_item_num(app, (short)sixth, 0, 0) < app.msg_num[2])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "ISE2" ? 0 : -1) == 0)
                                            {
                                                idx = app.msg_num[0];
                                                sixth = item_base_tbl[idx] + app.msg_num[1];
                                                if (get_have_item_num(app, (short)sixth, 0, 0) > app.msg_num[2])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "IEQ" ? 0 : -1) == 0)
                                            {
                                                idx = app.msg_num[0];
                                                // Item ids below 0x1d1 (465) map to scr_flg index
                                                // 0x2d0 + id, and higher ids map to 0x258 + id -
                                                // 0x1d1. Example: id 10 reads scr_flg[730] and id
                                                // 470 reads scr_flg[605]. Only the low byte of the
                                                // flag is compared.
                                                if ((item_base_tbl[idx] + app.msg_num[1]) < 0x1d1)
                                                {
                                                    sixth = 0x2d0 + (item_base_tbl[idx] + app.msg_num[1]);
                                                }
                                                else
                                                {
                                                    sixth = (0x258 + (item_base_tbl[idx] + app.msg_num[1])) - 0x1d1;
                                                }
                                                if ((app.scr_flg[sixth] & 0xff) != app.msg_num[2])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "IDE" ? 0 : -1) == 0)
                                            {
                                                idx = app.msg_num[0];
                                                if ((item_base_tbl[idx] + app.msg_num[1]) < 0x1d1)
                                                {
                                                    sixth = 0x2d0 + (item_base_tbl[idx] + app.msg_num[1]);
                                                }
                                                else
                                                {
                                                    sixth = (0x258 + (item_base_tbl[idx] + app.msg_num[1])) - 0x1d1;
                                                }
                                                // IDE fails when the low byte is below msg_num[2]
                                                // and ISE when it is above, using the same scr_flg
                                                // index as IEQ.
                                                if ((app.scr_flg[sixth] & 0xff) < app.msg_num[2])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "ISE" ? 0 : -1) == 0)
                                            {
                                                idx = app.msg_num[0];
                                                if ((item_base_tbl[idx] + app.msg_num[1]) < 0x1d1)
                                                {
                                                    sixth = 0x2d0 + (item_base_tbl[idx] + app.msg_num[1]);
                                                }
                                                else
                                                {
                                                    sixth = (0x258 + (item_base_tbl[idx] + app.msg_num[1])) - 0x1d1;
                                                }
                                                if ((app.scr_flg[sixth] & 0xff) > app.msg_num[2])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "GEQ" ? 0 : -1) == 0)
                                            {
                                                // The G tests compare the 32-bit value read by
                                                // sint_get at scr_hensu[0x134] with the first number
                                                // only.
                                                if (sint_get(app, app.scr_hensu, 0x134) != app.msg_num[0])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "GDE" ? 0 : -1) == 0)
                                            {
                                                if (sint_get(app, app.scr_hensu, 0x134) < app.msg_num[0])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((app.msg_cmd_str == "GSE" ? 0 : -1) == 0)
                                            {
                                                if (sint_get(app, app.scr_hensu, 0x134) > app.msg_num[0])
                                                {
                                                    param = 1;
                                                }
                                            }
                                            else if ((((app.msg_cmd_str == "SKLCHK" ? 0 : -1) == 0) && (sint_bit_get(app, app.scr_hensu, 0x25a + (app.msg_num[0] * KEY_DIR_1), KEY_DIR_1, app.msg_num[1] + 1) == 0)))
                                            {
                                                param = 1;
                                            }
                                            // A ':' ends the condition part. Terms ended by '&' or
                                            // ',' keep value 0, so further terms are ANDed into
                                            // the same result.
                                            if (app.str_end_cod == ':')
                                            {
                                                value = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A target that starts with a quote is marked 1 in
                                        // msg_if_jmp_lavel_adr. The map defaults to
                                        // scr_hensu[0x12b] unless the first number ends in ','. In
                                        // that case the numbers are read in the order map, x, y,
                                        // direction, label.
                                        app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
                                        // The quote test reads the first character of the target
                                        // before any number in it is parsed.
                                        if (menustr[app.str_num_idx] == '\'')
                                        {
                                            app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
                                        }
                                        sixth = app.scr_hensu[0x12b];
                                        // The first number stops at '#', ':', ',' or ')', so a
                                        // clause may end here. When it ends in ',', that number
                                        // becomes the map and four more numbers follow.
                                        seventh = str_num_get(app, menustr, app.str_num_idx, "#:,)", 0);
                                        fifth = fourth = third = -1;
                                        if (app.str_end_cod == ',')
                                        {
                                            sixth = seventh;
                                            fifth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            fourth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            third = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            seventh = str_num_get(app, menustr, app.str_num_idx, "#:,)", 0);
                                        }
                                        // Each target is appended at msg_if_jmp_cnt in parallel
                                        // arrays, so index 0 holds the first target and index 1
                                        // the second.
                                        app.msg_if_jmp_map[app.msg_if_jmp_cnt] = sixth;
                                        app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = seventh;
                                        app.msg_if_jmp_x[app.msg_if_jmp_cnt] = fifth;
                                        app.msg_if_jmp_y[app.msg_if_jmp_cnt] = fourth;
                                        app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = third;
                                        app.msg_if_jmp_cnt++;
                                        // '#' separates whole clauses of the form
                                        // conditions:target. If this clause's conditions all
                                        // passed and its label is non-zero, the rest of the list
                                        // up to ')' is skipped and this target alone is kept.
                                        // Otherwise all state is cleared and value returns to 0,
                                        // so the next clause's conditions are read.
                                        if (app.str_end_cod == '#')
                                        {
                                            if (param == 0)
                                            {
                                                if (app.msg_if_jmp_lavel[param] != 0)
                                                {
                                                    // Reading up to ')' leaves str_end_cod at ')', so
                                                    // the while loop ends after this clause and no later
                                                    // clause is examined.
                                                    str_num_get(app, menustr, app.str_num_idx, ")", 0);
                                                    app.msg_if_jmp_cnt = 1;
                                                }
                                                else
                                                {
                                                    seventh = sixth = param = value = 0;
                                                    app.msg_if_jmp_cnt = 0;
                                                }
                                            }
                                            else
                                            {
                                                seventh = sixth = param = value = 0;
                                                app.msg_if_jmp_cnt = 0;
                                            }
                                        }
                                    }
                                }
                                // Without '#', param is 0 when every term passed and 1 when any
                                // failed, so it picks the first or the second target. A chosen
                                // target with label 0 cancels the jump by clearing the target
                                // count.
                                if (param < app.msg_if_jmp_cnt)
                                {
                                    // A failed term makes param 1 and picks the second target. If
                                    // only one target was given, 1 is not below the count and
                                    // nothing is chosen, so msg_if_jyoken stays -1.
                                    if (app.msg_if_jmp_lavel[param] != 0)
                                    {
                                        // Once msg_if_jyoken is set, later j codes in the same
                                        // message are only skipped, because the outer guard
                                        // requires -1.
                                        app.msg_if_jyoken = param;
                                    }
                                    else
                                    {
                                        app.msg_if_jmp_cnt = 0;
                                    }
                                }
                            }
                            else
                            {
                                // Passes that do not evaluate only move the parse position past
                                // the list.
                                str_num_get(app, menustr, app.str_num_idx, ")", 0);
                            }
                            // The item comparisons use idx as scratch. Setting it back to one
                            // before app.str_num_idx is what lets the for loop continue after the
                            // closing ')'.
                            idx = app.str_num_idx - 1;
                            break;

                        case 'J':
                        case 'R':
                        case 'Z':
                            nextCh = str[idx];
                            if (nextCh == '(')
                            {
                                // A quote right after '(' marks the label as quoted. Only the jump
                                // kind records that.
                                int quote = 0;
                                app.str_num_idx = idx + 1;
                                // Without a map number the jump stays on the map in
                                // scr_hensu[0x12b].
                                value = app.scr_hensu[0x12b];
                                if (menustr[app.str_num_idx] == '\'')
                                {
                                    quote = 1;
                                }
                                // Example: J(20) jumps to label 20 on the current map, and
                                // J(5,3,4,1,20) gives map 5, x 3, y 4, direction 1 and label 20,
                                // read into value, fifth, fourth, third and param.
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                fifth = fourth = third = -1;
                                if (app.str_end_cod == ',')
                                {
                                    value = param;
                                    if (ch != 'Z')
                                    {
                                        fifth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        fourth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        third = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    }
                                    else
                                    {
                                        // For Z the two extra numbers are optional. str_num_get
                                        // returns -1 as its default, and then the position is
                                        // wound back so the closing ')' is still found.
                                        int savedIdx = app.str_num_idx;
                                        // Example: Z(0) gives kind 4 and Z(1) kind 5. In both, the
                                        // saved character and return key stay -1 because no ','
                                        // follows the first number.
                                        fifth = str_num_get(app, menustr, app.str_num_idx, ",)", -1);
                                        if (fifth == -1)
                                        {
                                            app.str_num_idx = savedIdx;
                                        }
                                        else
                                        {
                                            savedIdx = app.str_num_idx;
                                            fourth = str_num_get(app, menustr, app.str_num_idx, ",)", -1);
                                            if (fourth == -1)
                                            {
                                                app.str_num_idx = savedIdx;
                                            }
                                        }
                                    }
                                }
                                idx = app.str_num_idx - 1;
                                // Only the first jump in a message is recorded, and later J, R or
                                // Z codes are skipped while msg_jmp_flg is non-zero.
                                if ((put_cnt >= 0xfffe) && (app.msg_jmp_flg == 0))
                                {
                                    // For Z the first number decides the kind: 5 when it is
                                    // non-zero and 4 when it is 0. The two extra numbers become
                                    // the saved character and return key.
                                    if (ch == 'Z')
                                    {
                                        if (param != 0)
                                        {
                                            app.msg_jmp_flg = 5;
                                        }
                                        else
                                        {
                                            app.msg_jmp_flg = 4;
                                        }
                                        app.wk_scr_gosub_chr = fifth;
                                        app.wk_scr_gosub_ret_key = fourth;
                                    }
                                    else
                                    {
                                        // Kinds: 3 for a quoted label, 2 for R and 1 for J.
                                        // Without a map number, the map is the current
                                        // scr_hensu[0x12b] and x, y and direction stay -1.
                                        if (quote != 0)
                                        {
                                            app.msg_jmp_flg = 3;
                                        }
                                        else if (ch == 'R')
                                        {
                                            app.msg_jmp_flg = 2;
                                        }
                                        else
                                        {
                                            app.msg_jmp_flg = 1;
                                        }
                                        app.msg_jmp_lavel = param;
                                        app.msg_jmp_map = value;
                                        app.msg_jmp_x = fifth;
                                        app.msg_jmp_y = fourth;
                                        app.msg_jmp_muki = third;
                                    }
                                }
                            }
                            break;

                        case 'c':
                            app.str_num_idx = idx + 1;
                            app.str_end_cod = '\0';
                            // Sub-commands are read one after another until msg_cmd_get stops at
                            // ')', so a list may hold several names, each with its own numbers.
                            while (app.str_end_cod != ')')
                            {
                                msg_cmd_get(app, menustr, app.str_num_idx, ",)");
                                // Sub-commands run only on passes with put_cnt of at least 0xfffe
                                // and only when msg_cmd_get found at least one number. Names
                                // without numbers are still scanned, so the parse position always
                                // reaches ')'.
                                if (put_cnt >= 0xfffe && app.msg_num_cnt > 0)
                                {
                                    if (((app.msg_cmd_str == "YAD" ? 0 : -1) == 0))
                                    {
                                        // Applied once per message through scr_yad_flg. With no
                                        // extra numbers every party member is updated, and
                                        // otherwise only the characters listed.
                                        if (app.scr_yad_flg == 0)
                                        {
                                            // A msg_num_cnt of 1 means only the required first
                                            // number was given. Its value is never used to pick
                                            // characters.
                                            if (app.msg_num_cnt == 1)
                                            {
                                                idx = 0;

                                                while (idx < 6)
                                                {
                                                    // scr_hensu[0x10d] to [0x112] are the six party
                                                    // slots, each holding a character number, or a
                                                    // negative value when empty.
                                                    work = app.scr_hensu[0x10d + idx];
                                                    if (work >= 0)
                                                    {
                                                        // A party slot below 0 is empty. For each member the
                                                        // 32-bit value is taken from chr_para_get(work, 8),
                                                        // entry 0x19a is rebuilt as the sum of three
                                                        // components, and entry 0x318 is copied to 800.
                                                        sint_set2(app, app.scr_hensu, 0x18a + work, 0x45b + work, chr_para_get(app, work, 8));
                                                        app.scr_hensu[0x19a + work] = (short)((app.scr_hensu[0x1a2 + work] + app.scr_hensu[0x22a + work]) + app.scr_hensu[0x2da + work]);
                                                        // &= 0x4000 keeps only that bit and clears every
                                                        // other bit of scr_hensu[0x410 + work].
                                                        app.scr_hensu[0x410 + work] &= (short)(flagMask = 0x4000);
                                                        app.scr_hensu[800 + work] = app.scr_hensu[0x318 + work];
                                                    }
                                                    idx++;
                                                }
                                            }
                                            else
                                            {
                                                aux = 1;
                                                // Example: YAD(0,2,5) updates characters 2 and 5 if
                                                // they are in the party. The leading 0 only has to
                                                // be present.
                                                while (aux < app.msg_num_cnt)
                                                {
                                                    idx = 0;
                                                    while (idx < 6)
                                                    {
                                                        work = app.scr_hensu[0x10d + idx];
                                                        if ((work >= 0) && (work == app.msg_num[aux]))
                                                        {
                                                            sint_set2(app, app.scr_hensu, 0x18a + work, 0x45b + work, chr_para_get(app, work, 8));
                                                            app.scr_hensu[0x19a + work] = (short)((app.scr_hensu[0x1a2 + work] + app.scr_hensu[0x22a + work]) + app.scr_hensu[0x2da + work]);
                                                            app.scr_hensu[0x410 + work] &= (short)(flagMask = 0x4000);
                                                            app.scr_hensu[800 + work] = app.scr_hensu[0x318 + work];
                                                        }
                                                        idx++;
                                                    }
                                                    aux++;
                                                }
                                            }
                                            app.scr_yad_flg = 1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "CSTC" ? 0 : -1) == 0))
                                    {
                                        idx = 0;
                                        while (idx < 6)
                                        {
                                            // For the first party slot holding character
                                            // msg_num[0], scr_hensu[0x410 + slot] is cleared,
                                            // indexed by slot position rather than by character
                                            // number. Nothing changes when the character is
                                            // absent.
                                            if (app.scr_hensu[0x10d + idx] == app.msg_num[0])
                                            {
                                                app.scr_hensu[0x410 + idx] = 0;
                                                break;
                                            }
                                            idx++;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "COF" ? 0 : -1) == 0))
                                    {
                                        idx = 0;
                                        while (idx < 6)
                                        {
                                            // idx stops at the party slot holding msg_num[0], or
                                            // at 6 when it is absent, and then nothing is removed.
                                            if (app.scr_hensu[0x10d + idx] == app.msg_num[0])
                                            {
                                                break;
                                            }
                                            idx++;
                                        }
                                        // Removes a member by shifting later party slots forward
                                        // and ending with -1. [3,5,1,-1,-1,-1] without 5 becomes
                                        // [3,1,-1,-1,-1,-1].
                                        if (idx < 6)
                                        {
                                            work = idx;
                                            while (work < 5)
                                            {
                                                app.scr_hensu[0x10d + work] = app.scr_hensu[0x10d + work + 1];
                                                work++;
                                            }
                                            // work is 5 after the shift, so the last slot always
                                            // becomes -1.
                                            app.scr_hensu[0x10d + work] = -1;
                                            // Counts, among the first four filled slots, the
                                            // members whose 32-bit value is at or below 0. If
                                            // every counted member is, the front member's value is
                                            // set to 1.
                                            work = 0;
                                            idx = 0;
                                            while (idx < 4)
                                            {
                                                if (app.scr_hensu[0x10d + idx] < 0)
                                                {
                                                    break;
                                                }
                                                if (sint_get2(app, app.scr_hensu, 0x18a + app.scr_hensu[0x10d + idx], 0x45b + app.scr_hensu[0x10d + idx]) <= 0)
                                                {
                                                    work++;
                                                }
                                                idx++;
                                            }
                                            // idx equals work when every member counted, up to the
                                            // first empty slot and at most four, had a value at or
                                            // below 0.
                                            if (idx == work)
                                            {
                                                sint_set2(app, app.scr_hensu, 0x18a + app.scr_hensu[0x10d], 0x45b + app.scr_hensu[0x10d], 1);
                                            }
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "CON" ? 0 : -1) == 0))
                                    {
                                        // Finding the character already in the party sets idx to
                                        // 6, which skips the add. Otherwise idx stops at the first
                                        // empty slot. A full party also leaves idx at 6.
                                        idx = 0;
                                        while (idx < 6)
                                        {
                                            if (app.scr_hensu[0x10d + idx] == app.msg_num[0])
                                            {
                                                idx = 6;
                                                break;
                                            }
                                            if (app.scr_hensu[0x10d + idx] < 0)
                                            {
                                                break;
                                            }
                                            idx++;
                                        }
                                        if (idx < 6)
                                        {
                                            var equipBase = new int[] { 0x202, 0x20a, 0xc78, 0x212, 0x1d2, 0x252, 0x4c3, 0x4cb, 0x4d3 };
                                            // The new character takes the first empty slot found
                                            // by the search above.
                                            app.scr_hensu[0x10d + idx] = (short)app.msg_num[0];
                                            idx = 0;
                                            // Only the first four entries of equipBase are
                                            // visited. For each equipped item whose held count is
                                            // above 0x63 (99), item_chk is called with 0.
                                            while (idx < 4)
                                            {
                                                // The entry at equipBase[k] + character is taken as
                                                // an item id. Negative ids are skipped, and item_chk
                                                // runs only when the held count is above 99.
                                                if ((app.scr_hensu[equipBase[idx] + app.msg_num[0]] >= 0) && (get_have_item_num(app, app.scr_hensu[equipBase[idx] + app.msg_num[0]], 0, 0) > 0x63))
                                                {
                                                    item_chk(app, app.scr_hensu[equipBase[idx] + app.msg_num[0]], 0);
                                                }
                                                idx++;
                                            }
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "PSAV" ? 0 : -1) == 0))
                                    {
                                        // 0 saves the party order and each member's
                                        // scr_hensu[0x21a + member] into scr_flg and copies
                                        // scr_hensu[0x3e8] into scr_hensu[0x430]. 1 restores all
                                        // of them. The values are narrowed to sbyte, so they must
                                        // fit -128..127 to survive.
                                        if (app.msg_num[0] == 0)
                                        {
                                            idx = 0;
                                            while (idx < 6)
                                            {
                                                app.scr_flg[KEY_DIR_27 + idx] = (sbyte)app.scr_hensu[0x10d + idx];
                                                if (app.scr_hensu[0x10d + idx] >= 0)
                                                {
                                                    app.scr_flg[KEY_DIR_ASTER + idx] = (sbyte)app.scr_hensu[0x21a + app.scr_hensu[0x10d + idx]];
                                                }
                                                idx++;
                                            }
                                            app.scr_hensu[0x430] = app.scr_hensu[0x3e8];
                                        }
                                        else if (app.msg_num[0] == 1)
                                        {
                                            idx = 0;
                                            while (idx < 6)
                                            {
                                                // Restoring copies the saved order back, including
                                                // negative entries for empty slots.
                                                app.scr_hensu[0x10d + idx] = app.scr_flg[KEY_DIR_27 + idx];
                                                if (app.scr_hensu[0x10d + idx] >= 0)
                                                {
                                                    app.scr_hensu[0x21a + app.scr_hensu[0x10d + idx]] = app.scr_flg[KEY_DIR_ASTER + idx];
                                                }
                                                idx++;
                                            }
                                            app.scr_hensu[0x3e8] = app.scr_hensu[0x430];
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "CSET" ? 0 : -1) == 0))
                                    {
                                        // Character numbers of 8 or more use the front party
                                        // member's image.
                                        if (app.msg_num[0] < 8)
                                        {
                                            app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
                                        }
                                        else
                                        {
                                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[0x10d]);
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "VLOCK" ? 0 : -1) == 0))
                                    {
                                        // Any argument that differs from the current state flips
                                        // the lock. Turning it on anchors the view and its goal at
                                        // the current scroll position.
                                        if (app.scr_flg[KEY_DIR_SC_DN] != (sbyte)app.msg_num[0])
                                        {
                                            if (app.scr_flg[KEY_DIR_SC_DN] == 0)
                                            {
                                                app.scr_flg[KEY_DIR_SC_DN] = 1;
                                                app.view_x = app.view_object_x = app.scr_x;
                                                app.view_y = app.view_object_y = app.scr_y;
                                            }
                                            else
                                            {
                                                app.scr_flg[KEY_DIR_SC_DN] = 0;
                                            }
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "VCHAR" ? 0 : -1) == 0))
                                    {
                                        target = 0;
                                        // The second number selects the view and defaults to 0.
                                        // The scroll base is recomputed only when that view
                                        // follows a different character.
                                        if (app.msg_num_cnt >= 2)
                                        {
                                            target = app.msg_num[1];
                                        }
                                        if (app.scr_hensu[0x123 + target] != (short)app.msg_num[0])
                                        {
                                            sixth = app.msg_num[0];
                                            // The position of character msg_num[0] is passed to
                                            // scroll_base_pos_get. The scroll values it leaves in
                                            // scr_x, scr_y, mini_scr_x and mini_scr_y are copied
                                            // into slot target.
                                            scroll_base_pos_get(app, app.gchr_x[sixth], app.gchr_y[sixth]);
                                            app.v2_scr_x[target] = app.scr_x;
                                            app.v2_scr_y[target] = app.scr_y;
                                            app.v2_mini_scr_x[target] = app.mini_scr_x;
                                            app.v2_mini_scr_y[target] = app.mini_scr_y;
                                            app.scr_hensu[0x123 + target] = (short)sixth;
                                            // The stop limits are reset to the current scroll
                                            // bounds after the view changes.
                                            v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "LSET" ? 0 : -1) == 0))
                                    {
                                        // Character numbers of 8 or more are ignored. Mode 0
                                        // raises the value at scr_hensu[738 + character] to the
                                        // highest among the party plus the third number, with a
                                        // cap of 98. Mode 1 copies the value of the character
                                        // given in the third number.
                                        if (app.msg_num[0] < 8)
                                        {
                                            // idx holds the third number: the amount added in mode
                                            // 0, or the source character in mode 1.
                                            idx = app.msg_num[2];
                                            if (app.msg_num[1] == 0)
                                            {
                                                aux = app.scr_hensu[738 + app.msg_num[0]];
                                                work = 0;
                                                while (work < 6)
                                                {
                                                    if ((app.scr_hensu[0x10d + work] >= 0) && (aux < app.scr_hensu[738 + app.scr_hensu[0x10d + work]]))
                                                    {
                                                        aux = app.scr_hensu[738 + app.scr_hensu[0x10d + work]];
                                                    }
                                                    work++;
                                                }
                                                // A raise happens only when another member is ahead,
                                                // and -1 marks no change. Own 10, party best 15,
                                                // plus 2 gives 17. A party best of 97 plus 5 is
                                                // capped at 98.
                                                if (aux > app.scr_hensu[738 + app.msg_num[0]])
                                                {
                                                    aux += idx;
                                                    if (aux <= app.scr_hensu[738 + app.msg_num[0]])
                                                    {
                                                        aux = -1;
                                                    }
                                                    else if (aux >= 98)
                                                    {
                                                        aux = 98;
                                                    }
                                                    idx = aux;
                                                }
                                                else
                                                {
                                                    idx = -1;
                                                }
                                            }
                                            else if (app.msg_num[1] == 1)
                                            {
                                                // Mode 1 never lowers the value. A source below the
                                                // current value gives -1, so nothing changes.
                                                idx = app.scr_hensu[738 + idx];
                                                if (idx < app.scr_hensu[738 + app.msg_num[0]])
                                                {
                                                    idx = -1;
                                                }
                                            }
                                            // A result of -1 means no change. Otherwise the new
                                            // value is stored and lvup_dat_set refreshes the
                                            // dependent data.
                                            if (idx >= 0)
                                            {
                                                app.scr_hensu[738 + app.msg_num[0]] = (short)idx;
                                                // lvup_dat_set is called with mode 2 for the changed
                                                // character.
                                                lvup_dat_set(app, app.msg_num[0], 2);
                                            }
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "YDPLT" ? 0 : -1) == 0))
                                    {
                                        app.yad_plate_flg = (sbyte)app.msg_num[0];
                                    }
                                    else if (((app.msg_cmd_str == "MWIN" ? 0 : -1) == 0))
                                    {
                                        // MWIN, like WIN_PUT, copies its first number into a
                                        // display flag narrowed to sbyte; the comparison only
                                        // avoids rewriting an equal value.
                                        if (app.scr_msg_disp_up_flg != app.msg_num[0])
                                        {
                                            app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "MBIT" ? 0 : -1) == 0))
                                    {
                                        // MBIT and MBITCLR set and clear the same bit, msg_num[0],
                                        // in the three entries starting at scr_hensu[0x138].
                                        sint_bit_set(app, app.scr_hensu, 0x138, 3, app.msg_num[0], 1);
                                    }
                                    else if (((app.msg_cmd_str == "CLRSAV" ? 0 : -1) == 0))
                                    {
                                        // CLRSAV and TKSAV share mes_clear_save_flg, so at most
                                        // one snapshot is taken per message. All 2000 flags and
                                        // 6000 variables are copied into mem_flg and mem_hensu
                                        // before the fixed entries are overwritten.
                                        if (app.mes_clear_save_flg == 0)
                                        {
                                            idx = 0;
                                            while (idx < 2000)
                                            {
                                                // The copies cover scr_flg[0..1999] and
                                                // scr_hensu[0..5999], so both source and snapshot
                                                // arrays must be at least that long.
                                                app.mem_flg[idx] = app.scr_flg[idx];
                                                idx++;
                                            }
                                            idx = 0;
                                            while (idx < 6000)
                                            {
                                                app.mem_hensu[idx] = app.scr_hensu[idx];
                                                idx++;
                                            }
                                            idx = 0;
                                            while (idx < 4)
                                            {
                                                // For characters 0 to 3 only, the snapshot's 32-bit
                                                // value is rebuilt as the sum of three stored pairs,
                                                // and entry 410 (0x19a) as the sum of three
                                                // components.
                                                sint_set2(app, app.mem_hensu, 0x18a + idx, 0x45b + idx, (sint_get2(app, app.mem_hensu, 0x192 + idx, 0x463 + idx) + sint_get2(app, app.mem_hensu, 0x222 + idx, 0x46b + idx)) + sint_get2(app, app.mem_hensu, 0x2d2 + idx, 0x473 + idx));
                                                app.mem_hensu[410 + idx] = (short)((app.mem_hensu[0x1a2 + idx] + app.mem_hensu[0x22a + idx]) + app.mem_hensu[0x2da + idx]);
                                                app.mem_hensu[0x410 + idx] &= (short)(flagMask = 0x4000);
                                                idx++;
                                            }
                                            // The fixed entries below are written only into the
                                            // snapshot; scr_flg and scr_hensu keep their current
                                            // values.
                                            app.mem_hensu[3] = 0;
                                            app.mem_hensu[0] = 0;
                                            app.mem_hensu[2] = 0;
                                            app.mem_flg[KEY_DIR_22] = 0;
                                            app.mem_hensu[10] = 200;
                                            app.mem_hensu[11] = 200;
                                            app.mem_hensu[7] = 1;
                                            app.mem_hensu[0x126] = 780;
                                            app.mem_hensu[0x127] = 0x1338;
                                            app.mem_hensu[0x456] = 1;
                                            app.mem_hensu[90] = 1;
                                            app.mem_hensu[KEY_DIR_MAX] = 1;
                                            app.mes_clear_save_flg = 1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "TKSAV" ? 0 : -1) == 0))
                                    {
                                        if (app.mes_clear_save_flg == 0)
                                        {
                                            idx = 0;
                                            while (idx < 2000)
                                            {
                                                app.mem_flg[idx] = app.scr_flg[idx];
                                                idx++;
                                            }
                                            idx = 0;
                                            while (idx < 6000)
                                            {
                                                app.mem_hensu[idx] = app.scr_hensu[idx];
                                                idx++;
                                            }
                                            // TKSAV takes the same snapshot as CLRSAV but skips
                                            // the per-character rebuild. It writes different
                                            // values to 0x126 and 0x127, sets 0x456 to 0, and
                                            // leaves entries 90 and KEY_DIR_MAX as copied.
                                            app.mem_hensu[3] = 0;
                                            app.mem_hensu[0] = 0;
                                            app.mem_hensu[2] = 0;
                                            app.mem_flg[KEY_DIR_22] = 0;
                                            app.mem_hensu[10] = 200;
                                            app.mem_hensu[11] = 200;
                                            app.mem_hensu[7] = 1;
                                            app.mem_hensu[0x126] = 0x654;
                                            app.mem_hensu[0x127] = 0x564;
                                            app.mem_hensu[0x456] = 0;
                                            app.mes_clear_save_flg = 1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "SKLSET" ? 0 : -1) == 0))
                                    {
                                        // The test only avoids a write that would change nothing;
                                        // the bit ends up set either way.
                                        if (sint_bit_get(app, app.scr_hensu, 0x25a + (app.msg_num[0] * KEY_DIR_1), KEY_DIR_1, app.msg_num[1] + 1) == 0)
                                        {
                                            sint_bit_set(app, app.scr_hensu, 0x25a + (app.msg_num[0] * KEY_DIR_1), KEY_DIR_1, app.msg_num[1] + 1, 1);
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "EQU_SET" ? 0 : -1) == 0))
                                    {
                                        target = app.msg_num[0];
                                        if (target < 8)
                                        {
                                            int itemNo = app.msg_num[2];
                                            int slotType = app.msg_num[1];
                                            int slotIdx = -1;
                                            // Slot codes 1 to 4 map to slots 0 to 3. Code 8 maps
                                            // to slot 4 but takes its item base from
                                            // item_base_tbl[4]. Any other code does nothing.
                                            if (slotType == 1)
                                            {
                                                slotIdx = 0;
                                            }
                                            else if (slotType == 2)
                                            {
                                                slotIdx = 1;
                                            }
                                            else if (slotType == 3)
                                            {
                                                slotIdx = 2;
                                            }
                                            else if (slotType == 4)
                                            {
                                                slotIdx = 3;
                                            }
                                            else if (slotType == 8)
                                            {
                                                slotIdx = 4;
                                                slotType = 4;
                                            }
                                            if (slotIdx != -1)
                                            {
                                                // 9999 as the item number is passed through
                                                // unchanged in the other argument position, with -1
                                                // as the item.
                                                if (itemNo != 9999)
                                                {
                                                    itemNo = item_base_tbl[slotType] + app.msg_num[2];
                                                    // A normal item goes in the fourth argument with -1
                                                    // in the second. For 9999 the two positions swap.
                                                    item_soubi(app, slotIdx, -1, target, itemNo, 0);
                                                }
                                                else
                                                {
                                                    item_soubi(app, slotIdx, itemNo, target, -1, 0);
                                                }
                                            }
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "MSG_UP" ? 0 : -1) == 0))
                                    {
                                        app.scr_msg_up_flg = 1;
                                    }
                                    else if (((app.msg_cmd_str == "JIN_SET" ? 0 : -1) == 0))
                                    {
                                        jinkei_set(app, app.msg_num[0]);
                                    }
                                    else if (((app.msg_cmd_str == "HALF" ? 0 : -1) == 0))
                                    {
                                        // HALF is applied again when the mode changes. It is also
                                        // applied when, with a non-zero mode, the 32-bit value at
                                        // scr_hensu[0x106] or the stored alpha differs from the
                                        // arguments.
                                        if (((app.scr_flg[KEY_DIR_MAX] != app.msg_num[0]) || (((app.msg_num_cnt >= 2) && (app.msg_num[0] >= 1)) && ((sint_cmp(app, app.scr_hensu, 0x106, app.msg_num[1]) != 0) || (app.scr_flg[USER_KEY_BUTTON_MAX] != app.msg_num[2]))))
                                          || (((app.msg_num[0] >= 1) && (sint_cmp(app, app.scr_hensu, 0x106, app.msg_num[1]) != 0))))
                                        {
                                            // Every reapply first stops any fade in progress by
                                            // zeroing the wait. The branches below may then start
                                            // a new one.
                                            app.data_FlgHalfDrawAlphaWait = 0;
                                            app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
                                            if (app.scr_flg[KEY_DIR_MAX] != 0)
                                            {
                                                sint_set(app, app.scr_hensu, 0x106, app.msg_num[1]);
                                                // The alpha is clamped to 0..100 before being
                                                // narrowed to sbyte.
                                                if (app.msg_num_cnt > 2)
                                                {
                                                    // With three or four numbers the alpha is set at
                                                    // once. With five or more, a fade runs from the
                                                    // third number to the fourth over the number of
                                                    // steps given by the fifth.
                                                    app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.msg_num[2];
                                                    if (app.scr_flg[USER_KEY_BUTTON_MAX] < 0)
                                                    {
                                                        app.scr_flg[USER_KEY_BUTTON_MAX] = 0;
                                                    }
                                                    else if (app.scr_flg[USER_KEY_BUTTON_MAX] > 100)
                                                    {
                                                        app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
                                                    }
                                                    app.data_FlgHalfDrawAlphaObj = app.scr_flg[USER_KEY_BUTTON_MAX];
                                                    if (app.msg_num_cnt > 4)
                                                    {
                                                        // Fades are fixed point, shifted by KEY_DIR_SC_UP.
                                                        // From 20 to 80 over 30 steps, the per-step change
                                                        // is (60 << KEY_DIR_SC_UP) / 30, or 2 <<
                                                        // KEY_DIR_SC_UP.
                                                        app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP;
                                                        app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
                                                        if (app.data_FlgHalfDrawAlphaObj < 0)
                                                        {
                                                            app.data_FlgHalfDrawAlphaObj = 0;
                                                        }
                                                        else if (app.data_FlgHalfDrawAlphaObj > 100)
                                                        {
                                                            app.data_FlgHalfDrawAlphaObj = 100;
                                                        }
                                                        app.data_FlgHalfDrawAlphaAdd = (app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP) - app.data_FlgHalfDrawAlphaWork;
                                                        app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
                                                        // A wait of 0 or less applies the target alpha at
                                                        // once and avoids dividing by zero.
                                                        if (app.data_FlgHalfDrawAlphaWait > 0)
                                                        {
                                                            // Integer division truncates the per-step change
                                                            // toward zero.
                                                            app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
                                                        }
                                                        else
                                                        {
                                                            app.data_FlgHalfDrawAlphaWait = 0;
                                                        }
                                                    }
                                                }
                                                else if (app.scr_flg[KEY_DIR_MAX] == 1)
                                                {
                                                    // With only two numbers, mode 1 takes
                                                    // KEY_DIR_ANA_ALL as its alpha and any other
                                                    // non-zero mode takes 100.
                                                    app.scr_flg[USER_KEY_BUTTON_MAX] = KEY_DIR_ANA_ALL;
                                                }
                                                else
                                                {
                                                    app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
                                                }
                                            }
                                            else if (app.msg_num_cnt > 1)
                                            {
                                                // Mode 0 with a wait fades the current alpha down to
                                                // 0. The mode flag is set back to 1 so the layer
                                                // stays visible while it fades.
                                                app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
                                                if (app.data_FlgHalfDrawAlphaWait > 0)
                                                {
                                                    // & 0xff reads the sbyte as 0..255. Since the alpha
                                                    // was clamped to 0..100, the value is unchanged.
                                                    app.data_FlgHalfDrawAlphaWork = (app.scr_flg[USER_KEY_BUTTON_MAX] & 0xff) << KEY_DIR_SC_UP;
                                                    app.data_FlgHalfDrawAlphaObj = 0;
                                                    app.data_FlgHalfDrawAlphaAdd = (0 - app.data_FlgHalfDrawAlphaWork) / app.data_FlgHalfDrawAlphaWait;
                                                    app.scr_flg[KEY_DIR_MAX] = 1;
                                                }
                                                else
                                                {
                                                    app.data_FlgHalfDrawAlphaWait = 0;
                                                }
                                            }
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "WIN_PUT" ? 0 : -1) == 0))
                                    {
                                        if (app.scr_msg_win_put_flg != app.msg_num[0])
                                        {
                                            app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "SH_MSG" ? 0 : -1) == 0))
                                    {
                                        if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0])
                                        {
                                            app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
                                            // Turning the shop message on sets not_flip_cnt to 2.
                                            // While it stays on, every occurrence shows the whole
                                            // message at once.
                                            if (app.scr_msg_shop_msg_flg != 0)
                                            {
                                                app.not_flip_cnt = 2;
                                            }
                                        }
                                        if (app.scr_msg_shop_msg_flg != 0)
                                        {
                                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "ENC_LOK" ? 0 : -1) == 0))
                                    {
                                        // ENC_LOK, TRE_LOK and ESCNUM each copy their first number
                                        // into one scr_hensu entry (0x440, 0x441, 0x10c), and
                                        // write only when the value differs.
                                        if (app.scr_hensu[0x440] != app.msg_num[0])
                                        {
                                            app.scr_hensu[0x440] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "TRE_LOK" ? 0 : -1) == 0))
                                    {
                                        if (app.scr_hensu[0x441] != app.msg_num[0])
                                        {
                                            app.scr_hensu[0x441] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "ESCNUM" ? 0 : -1) == 0))
                                    {
                                        if (app.scr_hensu[0x10c] != app.msg_num[0])
                                        {
                                            app.scr_hensu[0x10c] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "B_OFF" ? 0 : -1) == 0))
                                    {
                                        // Each ride kind stores the player's position and
                                        // direction as that ride's parked spot in both scr_hensu
                                        // and the world tables. The kind is then cleared and the
                                        // player's image pattern is rebuilt from the front party
                                        // member.
                                        if (app.scr_flg[KEY_DIR_23] != 0)
                                        {
                                            // Kinds 1 and 2 also move character 1 or 2 to the
                                            // player's pixel position. Any other kind writes only
                                            // scr_hensu and the world tables, and its direction is
                                            // always stored as 2 rather than the player's
                                            // direction.
                                            switch (app.scr_flg[KEY_DIR_23])
                                            {
                                                case 1:
                                                    app.scr_flg[KEY_SENSOR_INIT] = 1;
                                                    app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
                                                    app.scr_hensu[0xfd] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[0xfe] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                                    world_flg_ride_map_set(app, 1, 1);
                                                    world_ride_pos_set(app, 0, 0, app.scr_hensu[0xfd]);
                                                    world_ride_pos_set(app, 0, 1, app.scr_hensu[0xfe]);
                                                    world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
                                                    break;

                                                case 2:
                                                    app.air_ship_ofy = 0;
                                                    app.scr_flg[0x3a] = 1;
                                                    app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
                                                    app.scr_hensu[0x5d] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[0x5e] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                                                    world_flg_ride_map_set(app, 2, 1);
                                                    world_ride_pos_set(app, 1, 0, app.scr_hensu[0x5d]);
                                                    world_ride_pos_set(app, 1, 1, app.scr_hensu[0x5e]);
                                                    world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
                                                    break;

                                                default:
                                                    app.scr_flg[0x41] = 1;
                                                    app.scr_flg[KEY_DIR_17] = 2;
                                                    app.scr_hensu[95] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[0x60] = app.gchr_y[app.plyIdx];
                                                    world_flg_ride_map_set(app, 3, 1);
                                                    world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
                                                    world_ride_pos_set(app, 2, 1, app.scr_hensu[0x60]);
                                                    world_ride_pos_set(app, 2, 2, app.scr_flg[KEY_DIR_17]);
                                                    break;
                                            }
                                            app.scr_flg[KEY_DIR_23] = 0;
                                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[0x10d]);
                                            app.chrMakChk = true;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "FUKI" ? 0 : -1) == 0))
                                    {
                                        // Guarded by the mes_fuki_bit and mes_fuki_cnt pair, one
                                        // bit per occurrence. 0xff stands for the character saved
                                        // by the last Z jump, and only numbers below 200 change a
                                        // character.
                                        if ((app.mes_fuki_bit & (1 << app.mes_fuki_cnt)) == 0)
                                        {
                                            sixth = app.msg_num[0];
                                            if (sixth == 0xff)
                                            {
                                                sixth = app.wk_scr_gosub_chr;
                                            }
                                            if (sixth < 200)
                                            {
                                                // The second and third numbers set gchr_fuk and
                                                // gchr_fuk_mode, narrowed to sbyte.
                                                app.gchr_fuk[sixth] = (sbyte)app.msg_num[1];
                                                app.gchr_fuk_mode[sixth] = (sbyte)app.msg_num[2];
                                                app.gchr_fuk_move_cnt[sixth] = KEY_DIR_SC_UP;
                                            }
                                            app.mes_fuki_bit |= (1 << (app.mes_fuki_cnt & KEY_DIR_17));
                                            app.mes_fuki_cnt++;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "MCKL" ? 0 : -1) == 0))
                                    {
                                        // After stopping the movement, the goal position is
                                        // snapped to the current position and any height is reset.
                                        // A stopped character is then not left heading for its old
                                        // target.
                                        if (app.move_chr_cnt > 0)
                                        {
                                            // The stop is skipped when move_chr_chk returns -1 for
                                            // this character.
                                            if (move_chr_chk(app, app.msg_num[0]) != -1)
                                            {
                                                // If the stopped character was the one an
                                                // after-movement event was waiting on, that wait is
                                                // cancelled before the movement is killed.
                                                if (app.move_aft_eve == app.msg_num[0])
                                                {
                                                    app.move_aft_eve = -1;
                                                }
                                                move_chr_kill(app, app.msg_num[0]);
                                                if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]])
                                                {
                                                    app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
                                                }
                                                if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]])
                                                {
                                                    app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
                                                }
                                                if (app.gchr_old_z[app.msg_num[0]] != 0)
                                                {
                                                    app.gchr_old_z[app.msg_num[0]] = 0;
                                                    app.gchr_z[app.msg_num[0]] = 0;
                                                    app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
                                                }
                                            }
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "MYCS" ? 0 : -1) == 0))
                                    {
                                        // MYCS registers the character only when
                                        // mov_yuka_ctrl_idx_get finds no entry, and MYCC clears
                                        // only an existing one, so repeating either has no further
                                        // effect.
                                        if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1)
                                        {
                                            mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "MYCC" ? 0 : -1) == 0))
                                    {
                                        if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1)
                                        {
                                            mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "MSG_F_POS" ? 0 : -1) == 0))
                                    {
                                        // Positions above 240 cancel the custom x for the next
                                        // message instead of setting it.
                                        if (app.msg_num[0] > 240)
                                        {
                                            app.scr_msg_fuki_cancel_flg = 1;
                                        }
                                        else
                                        {
                                            app.scr_msg_fuki_cancel_flg = 0;
                                            app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "PTRST" ? 0 : -1) == 0))
                                    {
                                        // The pattern counter of character msg_num[1] is copied to
                                        // character msg_num[0], so the first continues from the
                                        // second's count.
                                        app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
                                    }
                                    else if (((app.msg_cmd_str == "ICH" ? 0 : -1) == 0))
                                    {
                                        int chrIdx = app.msg_num[0];
                                        int imgNum = app.msg_num[1];
                                        if (app.gchr_image_num[chrIdx] != imgNum)
                                        {
                                            app.gchr_image_num[chrIdx] = (sbyte)imgNum;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "KP_ADD" ? 0 : -1) == 0))
                                    {
                                        // KP_ADD, ST_ADD, QUEST_SET, H_EXP_ADD, R_QUEST_SET and
                                        // AUTO_QUEST_CHK all share mes_kakin_point_flg. Only the
                                        // first of them in a message runs.
                                        if (app.mes_kakin_point_flg == 0)
                                        {
                                            // The amount is added to kakin_hensu entry 0 through
                                            // sint_add, so a negative number lowers it; only the
                                            // upper bound is checked below.
                                            sint_add(app, app.kakin_hensu, 0, app.msg_num[0]);
                                            // Capped at 0x1869f (99,999) and written out through
                                            // data_idx_save_short before kakin_point_update is
                                            // called.
                                            if (sint_get(app, app.kakin_hensu, 0) >= 0x1869f)
                                            {
                                                sint_set(app, app.kakin_hensu, 0, 0x1869f);
                                            }
                                            data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                                            kakin_point_update(app);
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if ((((app.msg_cmd_str == "FRND" ? 0 : -1) == 0) || ((app.msg_cmd_str == "HRND" ? 0 : -1) == 0)))
                                    {
                                        if ((app.mes_flg_hen_rnd_bit & (1 << app.mes_flg_hen_rnd_cnt)) == 0)
                                        {
                                            // The first argument is 0 for FRND and -1 for HRND. A
                                            // non-zero fourth number also sets chrMakChk.
                                            flg_hen_rnd_set(app, app.msg_cmd_str == "FRND" ? 0 : -1, app.msg_num[0], app.msg_num[1], app.msg_num[2]);
                                            if (app.msg_num[3] != 0)
                                            {
                                                app.chrMakChk = true;
                                            }
                                            app.mes_flg_hen_rnd_bit |= (1 << (app.mes_flg_hen_rnd_cnt & KEY_DIR_17));
                                            app.mes_flg_hen_rnd_cnt++;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "ENC_RESET" ? 0 : -1) == 0))
                                    {
                                        if (app.encounter_init_flg == 0)
                                        {
                                            app.encounter_init_flg = 1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "MBITCLR" ? 0 : -1) == 0))
                                    {
                                        sint_bit_set(app, app.scr_hensu, 0x138, 3, app.msg_num[0], 0);
                                    }
                                    else if (((app.msg_cmd_str == "SAVPOS" ? 0 : -1) == 0))
                                    {
                                        // The player's pixel position and direction are stored,
                                        // and the e code uses the stored x and y when it is given
                                        // -1.
                                        app.scr_hensu[0x109] = app.gchr_x[app.plyIdx];
                                        app.scr_hensu[0x10a] = app.gchr_y[app.plyIdx];
                                        app.scr_hensu[0x10b] = app.gchr_muki[app.plyIdx];
                                    }
                                    else if (((app.msg_cmd_str == "MAPOBJCLR" ? 0 : -1) == 0))
                                    {
                                        map_top_obj_init(app);
                                    }
                                    else if (((app.msg_cmd_str == "ST_ADD" ? 0 : -1) == 0))
                                    {
                                        if (app.mes_kakin_point_flg == 0)
                                        {
                                            if (app.msg_num_cnt > 2)
                                            {
                                                // Numbers after the first are taken as pairs, with
                                                // the first number passed to every call. The loop
                                                // only runs with more than two numbers.
                                                idx = 1;
                                                while (idx < app.msg_num_cnt)
                                                {
                                                    // Example: ST_ADD(3,1,10,2,5) calls stat_add_set(3,
                                                    // 1, 10) and stat_add_set(3, 2, 5), each with a
                                                    // final argument of 1.
                                                    stat_add_set(app, app.msg_num[0], 0 + app.msg_num[idx], app.msg_num[idx + 1], 1);
                                                    idx += 2;
                                                }
                                            }
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "SETUMEI" ? 0 : -1) == 0))
                                    {
                                        // The whole number list is passed with its count and
                                        // screen_ofx.
                                        setSetumeiWinCtrl(app, app.msg_num, app.msg_num_cnt, screen_ofx);
                                    }
                                    else if (((app.msg_cmd_str == "TRAP_GET" ? 0 : -1) == 0))
                                    {
                                        if (app.scr_hensu[0xdd0] != -1)
                                        {
                                            if (app.msg_num[0] == 0)
                                            {
                                                // A first number of 0 passes 1 to trap_data_del, and
                                                // any other number passes 0. The slot is then set to
                                                // -1, so the trap is handled once.
                                                trap_data_del(app, app.scr_hensu[0xdd0], 1);
                                            }
                                            else
                                            {
                                                trap_data_del(app, app.scr_hensu[0xdd0], 0);
                                            }
                                            app.scr_hensu[0xdd0] = -1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "QUEST_SET" ? 0 : -1) == 0))
                                    {
                                        if (app.mes_kakin_point_flg == 0)
                                        {
                                            quest_accept(app, app.msg_num[0]);
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "H_EXP_ADD" ? 0 : -1) == 0))
                                    {
                                        if (app.mes_kakin_point_flg == 0)
                                        {
                                            quest_exp_add(app, app.msg_num[0], app.msg_num[1]);
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "R_QUEST_SET" ? 0 : -1) == 0))
                                    {
                                        if (app.mes_kakin_point_flg == 0)
                                        {
                                            // R_QUEST_SET does nothing else, but it still sets
                                            // mes_kakin_point_flg and so blocks the other commands
                                            // of that group later in the same message.
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "AUTO_QUEST_CHK" ? 0 : -1) == 0))
                                    {
                                        if (app.mes_kakin_point_flg == 0)
                                        {
                                            idx = auto_quest_end_chk(app);
                                            if (idx != -1)
                                            {
                                                // The stored value is offset by 0x2328 (9000). A
                                                // stored 9001 gives 2 + (9001 - 1 - 9000) = 2.
                                                app.auto_quest_eve_flg = (sbyte)(2 + (app.scr_hensu[0x4e3 + idx] - 1 - 0x2328));
                                            }
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if (((app.msg_cmd_str == "QUEST_END_COUNT_UP" ? 0 : -1) == 0) && (app.mes_quest_count_flg == 0))
                                    {
                                        // Update_Counter(0x421, 1) runs once per message through
                                        // mes_quest_count_flg, a flag separate from the group
                                        // above.
                                        Update_Counter(app, 0x421, 1);
                                        app.mes_quest_count_flg = 1;
                                    }
                                    // Runs after every sub-command that reaches this block,
                                    // whichever branch matched, including names that match
                                    // nothing.
                                    ace_soubi_hensu_chk(app);
                                }
                            }
                            // Earlier branches use idx as a loop counter, so it is rebuilt here
                            // from app.str_num_idx. The for loop's increment then resumes just
                            // past ')'. Removing this line would resume parsing at an unrelated
                            // index.
                            idx = app.str_num_idx - 1;
                            break;

                        case 'V':
                            // Two digits, applied once per message through mes_vib_flg.
                            if ((put_cnt >= 0xfffe))
                            {
                                // Example: %V30 passes 30 to vib_time_set. idx++ plus the loop
                                // increment consume both digits on every pass.
                                param = int.Parse(menustr.Substring(idx, 2));
                                if (app.mes_vib_flg == 0)
                                {
                                    vib_time_set(app, param);
                                    app.mes_vib_flg = 1;
                                }
                            }
                            idx++;
                            break;

                        case 'X':
                            {
                                // The digit comes right after the letter, so an optional '(' list
                                // starts one character later than for most codes. Without it only
                                // the digit is consumed.
                                param = int.Parse(menustr.Substring(idx, 1));
                                // Reading str[idx + 1] requires at least one more character after
                                // the digit.
                                nextCh = str[idx + 1];
                                if (param == 0)
                                {
                                    // Unlike most codes, X has no put_cnt guard and runs on every
                                    // pass. It only rebuilds the views when the requested split
                                    // differs from the one stored in scr_hensu[290] and
                                    // scr_hensu[0x123..0x124].
                                    int[] views = {
                                        0,
                                        1
                                    };
                                    if (nextCh == '(')
                                    {
                                        // idx + 2 skips the digit and the '(' before the list is
                                        // read.
                                        app.str_num_idx = idx + 2;
                                        views[0] = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        views[1] = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        idx = app.str_num_idx - 1;
                                    }
                                    if ((app.scr_hensu[290] == 0) || (app.scr_hensu[0x123] != views[0]) || (app.scr_hensu[0x124] != views[1]))
                                    {
                                        // Two views are requested with v2_scr_cnt_set(app, 1), and
                                        // the single-view branch uses 0, before the view data is
                                        // set.
                                        v2_scr_cnt_set(app, 1);
                                        // Columns are rounded up from the 60-pixel tile and then
                                        // halved, rounding up. A width of 960 gives (1019 / 60 +
                                        // 1) / 2 = 8 columns, and a height of 540 gives 599 / 60 =
                                        // 9 rows.
                                        v2_scr_data_set(app, 0, views[0], 0, 0, (short)((((screen_width + 0x3b) / 60) + 1) / 2), (short)((screen_height + 0x3b) / 60));
                                        // The second view uses the same size as the first and is
                                        // placed 140 units across.
                                        v2_scr_data_set(app, 1, views[1], 140, 0, (short)((((screen_width + 0x3b) / 60) + 1) / 2), (short)((screen_height + 0x3b) / 60));
                                        char_view_change(app, views[0]);
                                        char_view_change(app, views[1]);
                                        // Rebuilding the split also clears scr_flg[KEY_DIR_SC_DN],
                                        // the flag VLOCK toggles. The single-view branch leaves it
                                        // as it is.
                                        app.scr_flg[KEY_DIR_SC_DN] = 0;
                                        app.map_rewrite_flg = 1;
                                    }
                                }
                                else
                                {
                                    int view = 0;
                                    if (nextCh == '(')
                                    {
                                        app.str_num_idx = idx + 2;
                                        // Example: %X1(3) shows view 3 alone, and %X1 without a
                                        // list uses view 0.
                                        view = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        idx = app.str_num_idx - 1;
                                    }
                                    if ((app.scr_hensu[290] != 0) || (app.scr_hensu[0x123] != view))
                                    {
                                        v2_scr_cnt_set(app, 0);
                                        // A single view uses the full rounded-up width, for
                                        // example 16 columns for 960.
                                        v2_scr_data_set(app, 0, view, 0, 0, (short)((screen_width + 0x3b) / 60), (short)((screen_height + 0x3b) / 60));
                                        char_view_change(app, view);
                                        app.map_rewrite_flg = 1;
                                    }
                                }
                                break;
                            }
                        case 'e':
                            {
                                // result is set as soon as the code is parsed, on every pass type,
                                // so the caller sees 1 even on draw-only passes.
                                result = 1;
                                nextCh = str[idx];
                                if (nextCh == '(')
                                {
                                    app.str_num_idx = idx + 1;
                                    // The read order is value, then param as x, third as y,
                                    // fourth, and fifth as the lock slot.
                                    value = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    third = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    fourth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    fifth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    idx = app.str_num_idx - 1;
                                    // -1 for either coordinate takes the matching value that
                                    // SAVPOS stored in scr_hensu[0x109] and scr_hensu[0x10a].
                                    if (param == -1)
                                    {
                                        param = app.scr_hensu[0x109];
                                    }
                                    if (third == -1)
                                    {
                                        third = app.scr_hensu[0x10a];
                                    }
                                    // tefe_set_flg and tefe_set_cnt give the usual
                                    // one-bit-per-occurrence guard.
                                    if ((put_cnt >= 0xfffe) && ((app.tefe_set_flg & (1 << app.tefe_set_cnt)) == 0))
                                    {
                                        // 0x270f (9999) in the first number removes the effect
                                        // locked in slot fifth - 1, and fifth must then be at
                                        // least 1. Any other value records the current
                                        // battle_efe_idx in that slot when fifth is above 0.
                                        if (value == 0x270f)
                                        {
                                            if (app.tefe_lock_tbl[fifth - 1] >= 0)
                                            {
                                                efe_kill(app.tefe_lock_tbl[fifth - 1]);
                                                shared_data.back_shake = 0;
                                                app.tefe_lock_tbl[fifth - 1] = -1;
                                                app.tefe_lock_cnt--;
                                            }
                                        }
                                        else
                                        {
                                            if (fifth > 0)
                                            {
                                                // Slots are numbered from 1 in the text, so fifth 1
                                                // uses tefe_lock_tbl[0]. A fifth of 0 records
                                                // nothing.
                                                app.tefe_lock_tbl[fifth - 1] = app.battle_efe_idx;
                                                app.tefe_lock_cnt++;
                                            }
                                        }
                                        app.tefe_set_flg |= (1 << (app.tefe_set_cnt & KEY_DIR_17));
                                        app.tefe_set_cnt++;
                                    }
                                }
                                break;
                            }
                        case 't':
                            {
                                app.str_num_idx = idx + 1;
                                // Defaults when an item is absent: map 207, the player's current
                                // tile and the player's current direction.
                                target = 207;
                                // Pixel positions become tiles by division by 60, so a player at x
                                // 250 starts at tile 4.
                                posX = app.gchr_x[app.plyIdx] / 60;
                                posY = app.gchr_y[app.plyIdx] / 60;
                                offX = offY = 0;
                                mode = app.gchr_muki[app.plyIdx];
                                app.str_end_cod = '\0';
                                // Items may come in any order and each may be left out, keeping
                                // its default.
                                while (app.str_end_cod != ')')
                                {
                                    // Items are single letters read one at a time until ')'. The
                                    // direction letters also consume the delimiter after them, and
                                    // X and Y leave it to str_num_get.
                                    app.str_end_cod = str[app.str_num_idx];
                                    app.str_num_idx++;
                                    switch (app.str_end_cod)
                                    {
                                        case '0':
                                            {
                                                nextCh = str[app.str_num_idx];
                                                // A '0' is re-read as a number starting at that
                                                // digit. It replaces the map only when the '0' is
                                                // followed by 'x'.
                                                slot = str_num_get(app, menustr, app.str_num_idx - 1, ",)", 0);
                                                if (nextCh == 'x')
                                                {
                                                    target = slot;
                                                }
                                                break;
                                            }
                                        case 'X':
                                            posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            // The decimal part becomes a pixel offset within the
                                            // tile. Example: Y2.25 read as 25 over 100 gives 120 +
                                            // 15 = 135.
                                            offX = (app.str_num_dec * 60) / app.str_num_car;
                                            break;

                                        case 'Y':
                                            posY = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            offY = (app.str_num_dec * 60) / app.str_num_car;
                                            break;

                                        case 'R':
                                            // R, U, L and D give directions 0, 1, 2 and 3, the
                                            // same numbering as the bare direction letters in the
                                            // m code.
                                            mode = 0;
                                            app.str_end_cod = str[app.str_num_idx];
                                            app.str_num_idx++;
                                            break;

                                        case 'U':
                                            mode = 1;
                                            app.str_end_cod = str[app.str_num_idx];
                                            app.str_num_idx++;
                                            break;

                                        case 'L':
                                            mode = 2;
                                            app.str_end_cod = str[app.str_num_idx];
                                            app.str_num_idx++;
                                            break;

                                        case 'D':
                                            mode = 3;
                                            app.str_end_cod = str[app.str_num_idx];
                                            app.str_num_idx++;
                                            break;
                                    }
                                }
                                // Only one warp per message is taken. mes_worp_flg blocks later t
                                // codes until something else clears it.
                                idx = app.str_num_idx - 1;
                                if ((put_cnt >= 0xfffe) && (app.mes_worp_flg == 0))
                                {
                                    // Tile and offset combine: tile 4 with offset 30 gives x 270.
                                    app.worpPosX = (posX * 60) + offX;
                                    app.worpPosY = (posY * 60) + offY;
                                    app.worpMuki = (sbyte)mode;
                                    app.worpMap = target;
                                    // worpFlg 2 requests the warp. The destination set here may
                                    // still be replaced by the overrides below.
                                    app.worpFlg = 2;
                                    app.mes_worp_flg = 1;
                                    // When scr_flg[KEY_DIR_ANA_ALL4] is 1, the requested
                                    // destination is replaced with a row of map_escape_tbl picked
                                    // by scr_hensu[260]. After the override the flag becomes 2, so
                                    // it is applied only once.
                                    if (app.scr_flg[KEY_DIR_ANA_ALL4] == 1)
                                    {
                                        // A first column of 0x270f (9999) marks a row that points
                                        // into the extension tables. Column 1 is the start index
                                        // and column 2 the number of candidates. The candidate
                                        // whose id + 1 equals scr_hensu[268] is used.
                                        if (map_escape_tbl[app.scr_hensu[260]][0] == 0x270f)
                                        {
                                            work = map_escape_tbl[app.scr_hensu[260]][1];
                                            aux = 0;
                                            while (aux < map_escape_tbl[app.scr_hensu[260]][2])
                                            {
                                                // The candidates are map_escape_ex_idx_tbl[start] to
                                                // [start + count - 1], each compared with
                                                // scr_hensu[268] after adding 1.
                                                if ((map_escape_ex_idx_tbl[work + aux] + 1) == app.scr_hensu[268])
                                                {
                                                    break;
                                                }
                                                aux++;
                                            }
                                            if (aux < map_escape_tbl[app.scr_hensu[260]][2])
                                            {
                                                // Map numbers are stored shifted left by two and
                                                // positions are in tiles times 60. Map 5 at tile 3,4
                                                // becomes worpMap 20 at 180,240.
                                                app.worpMap = map_escape_ex_tbl[work + aux][0] << 2;
                                                app.worpPosX = map_escape_ex_tbl[work + aux][1] * 60;
                                                app.worpPosY = map_escape_ex_tbl[work + aux][2] * 60;
                                                if (map_escape_ex_tbl[work + aux][3] >= 0)
                                                {
                                                    app.scr_hensu[260] = map_escape_ex_tbl[work + aux][3];
                                                    // Both bounds hold only for the value 1, so only a
                                                    // new area of 1 is copied into scr_hensu[0x45a].
                                                    if ((app.scr_hensu[260] <= 1) && (0 < app.scr_hensu[260]))
                                                    {
                                                        app.scr_hensu[0x45a] = app.scr_hensu[260];
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // No matching candidate keeps the player's position
                                                // and direction and only switches to the map stored
                                                // in scr_hensu[299].
                                                app.worpPosX = app.gchr_x[app.plyIdx];
                                                app.worpPosY = app.gchr_y[app.plyIdx];
                                                app.worpMuki = (sbyte)app.gchr_muki[app.plyIdx];
                                                app.worpMap = app.scr_hensu[299] << 2;
                                            }
                                        }
                                        else
                                        {
                                            // An ordinary row is used directly: column 0 the map,
                                            // columns 1 and 2 the tile x and y, and column 3 the
                                            // next scr_hensu[260] when it is not negative.
                                            app.worpMap = map_escape_tbl[app.scr_hensu[260]][0] << 2;
                                            app.worpPosX = map_escape_tbl[app.scr_hensu[260]][1] * 60;
                                            app.worpPosY = map_escape_tbl[app.scr_hensu[260]][2] * 60;
                                            if (map_escape_tbl[app.scr_hensu[260]][3] >= 0)
                                            {
                                                app.scr_hensu[260] = map_escape_tbl[app.scr_hensu[260]][3];
                                                if ((app.scr_hensu[260] <= 1) && (0 < app.scr_hensu[260]))
                                                {
                                                    app.scr_hensu[0x45a] = app.scr_hensu[260];
                                                }
                                            }
                                        }
                                        // Setting 2 after either path means later warps no longer
                                        // take this override while the flag stays 2.
                                        app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
                                    }
                                    else if (app.scr_flg[62] != 0)
                                    {
                                        // The alternative overrides take the position and
                                        // direction stored in scr_hensu[265..267]. The first marks
                                        // scr_flg[KEY_DIR_ANA_ALL4] with 3 and the second clears
                                        // its own flag.
                                        app.worpPosX = app.scr_hensu[265];
                                        app.worpPosY = app.scr_hensu[266];
                                        app.worpMuki = (sbyte)app.scr_hensu[267];
                                        app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
                                    }
                                    else if (app.scr_flg[KEY_DIR_13] != 0)
                                    {
                                        app.worpPosX = app.scr_hensu[265];
                                        app.worpPosY = app.scr_hensu[266];
                                        app.worpMuki = (sbyte)app.scr_hensu[267];
                                        app.scr_flg[KEY_DIR_13] = 0;
                                    }
                                    // 0x270f (9999) in scr_hensu[275] means no event. Any other
                                    // value is handed to flg_eve_sys_set with every warp.
                                    if (app.scr_hensu[275] != 0x270f)
                                    {
                                        // The event is requested whether or not an override
                                        // replaced the destination.
                                        flg_eve_sys_set(app, app.scr_hensu[275]);
                                    }
                                }
                                break;
                            }
                        case 'm':
                            {
                                int btlIdx = 0;
                                int[] paraCnt = new int[2];
                                int aftEve = 0;
                                int posCont = 0;
                                int cmdCnt = 0;
                                int ofsOnly = 0;
                                int seq;
                                int elem;
                                // str_num_idx starts at the character right after 'm', because the
                                // character number is written before the '('.
                                app.str_num_idx = idx;
                                // loopFlg, mode and moveCnt cover the whole command, including
                                // every chained group.
                                loopFlg = mode = moveCnt = 0;
                                // The character number comes before '('. 0xff stands for the
                                // character saved by the last Z jump.
                                target = str_num_get(app, menustr, app.str_num_idx, "(", 0);
                                if (target == 0xff)
                                {
                                    target = app.wk_scr_gosub_chr;
                                }
                                outerLoop = true;
                                while (outerLoop)
                                {
                                    if (moveCnt == 0)
                                    {
                                        // Targets 210 to 223 address battle figures. 210 to 219
                                        // are mapped through btl_narabi_idx_get(target - 210), and
                                        // 220 to 223 index directly as target - 220. Their X and Y
                                        // values are raw pixels rather than tiles.
                                        if ((target >= 210) && (target <= 223))
                                        {
                                            if (target < 220)
                                            {
                                                // Example: target 212 is mapped through
                                                // btl_narabi_idx_get(2), while target 221 uses
                                                // battle slot 1 directly.
                                                btlIdx = btl_narabi_idx_get(app, target - 210);
                                            }
                                            else
                                            {
                                                btlIdx = target - 220;
                                            }
                                            app.wk_move_pos_x[moveCnt] = app.btl_chr_cen_x[btlIdx];
                                            app.wk_move_pos_y[moveCnt] = app.btl_chr_cen_y[btlIdx];
                                            // Battle figures start their first step at speed 8.
                                            app.wk_move_spd[moveCnt] = 8;
                                        }
                                        else if ((target == 200) || (target == 201))
                                        {
                                            // Targets 200 and 201 move the view. The view and its
                                            // goal are snapped to the first split's scroll
                                            // position first, so the movement starts from where
                                            // the screen is now.
                                            app.view_x =
                                                app.view_object_x =
                                                app.wk_move_pos_x[moveCnt] = (short)app.v2_scr_x[0];
                                            app.view_y =
                                                app.view_object_y =
                                                app.wk_move_pos_y[moveCnt] = (short)app.v2_scr_y[0];
                                            // The view moves one tile per cel_move_cnt frames.
                                            // Example: 60 / 15 gives speed 4.
                                            app.wk_move_spd[moveCnt] = (short)(60 / cel_move_cnt);
                                        }
                                        else
                                        {
                                            app.wk_move_pos_x[moveCnt] = app.gchr_x[target];
                                            app.wk_move_pos_y[moveCnt] = app.gchr_y[target];
                                            // Field characters start from their current pixel
                                            // position and their base speed gchr_bas_spd.
                                            app.wk_move_spd[moveCnt] = app.gchr_bas_spd[target];
                                        }
                                    }
                                    else
                                    {
                                        // Every step after the first starts from the previous
                                        // step's position and speed. Items such as R, U, L and D
                                        // then move it relative to that point.
                                        app.wk_move_pos_x[moveCnt] = app.wk_move_pos_x[moveCnt - 1];
                                        app.wk_move_pos_y[moveCnt] = app.wk_move_pos_y[moveCnt - 1];
                                        app.wk_move_spd[moveCnt] = app.wk_move_spd[moveCnt - 1];
                                    }
                                    // Per-step defaults. A direction of 127 and an alpha or blend
                                    // of -1 mean the value is left unchanged. A sound value of 99
                                    // and an effect or flag entry of -1 mean no sound, effect or
                                    // flag for the step.
                                    app.wk_move_muki[moveCnt] = 127;
                                    app.wk_move_ang[moveCnt] = 0;
                                    app.wk_move_wait[moveCnt] = 0;
                                    app.wk_move_jmp[moveCnt] = 0;
                                    // Both flag masks start at 0 and are only ever ORed by the T,
                                    // Q, C, H and r items.
                                    app.wk_move_flg_set[moveCnt] = app.wk_move_flg_clr[moveCnt] = 0;
                                    app.wk_move_pyon_cnt[moveCnt] = 0;
                                    app.wk_move_pyon_rot[moveCnt] = 0;
                                    app.wk_move_pyon_rot_frame[moveCnt] = 0;
                                    app.wk_move_draw_ofx[moveCnt] = 0;
                                    app.wk_move_draw_ofy[moveCnt] = 0;
                                    app.wk_move_ang_cnt[moveCnt] = 0;
                                    app.wk_move_pru_cnt[moveCnt] = 0;
                                    app.wk_move_efe_para[moveCnt][0] = 0;
                                    app.wk_move_snd_para[moveCnt][0] = 99;
                                    app.wk_move_alpha[moveCnt] = -1;
                                    app.wk_move_alpha_time[moveCnt] = 0;
                                    app.wk_move_blend_add[moveCnt] = -1;
                                    app.wk_move_blend_add_cnt[moveCnt] = 0;
                                    app.wk_move_blend_add_time[moveCnt] = 0;
                                    app.wk_move_pos_z[moveCnt] = 0;
                                    app.wk_move_zspd[moveCnt] = 1;
                                    // The f, h and command parameter rows have one entry each, so
                                    // these loops clear and mark only row 0.
                                    seq = 0;
                                    while (seq < 1)
                                    {
                                        app.wk_move_fset_para[moveCnt][seq][0] = -1;
                                        app.wk_move_hset_para[moveCnt][seq][0] = -1;
                                        seq++;
                                    }
                                    seq = 0;
                                    while (seq < 2)
                                    {
                                        // paraCnt[0] counts rows for *D, *U and *F, and paraCnt[1]
                                        // counts rows for *H. Both restart at 0 for each step.
                                        paraCnt[seq] = 0;
                                        seq++;
                                    }
                                    seq = 0;
                                    while (seq < 1)
                                    {
                                        app.wk_move_cmd_para[moveCnt][seq][0] = 0;
                                        seq++;
                                    }
                                    cmdCnt = 0;
                                    // The pattern number stays -1 unless a PT item gives one.
                                    app.wk_move_ptn_num[moveCnt] = -1;
                                    // After a PC item the current step ended early. The next step
                                    // starts at 0,0 with the jump flag set, and its item reading
                                    // continues from the delimiter PC left in str_end_cod instead
                                    // of starting fresh.
                                    if (posCont != 0)
                                    {
                                        posCont = 0;
                                        app.wk_move_pos_x[moveCnt] = 0;
                                        app.wk_move_pos_y[moveCnt] = 0;
                                        app.wk_move_jmp[moveCnt] = 1;
                                    }
                                    else
                                    {
                                        app.str_end_cod = '\0';
                                    }
                                    // Items of one step are read until the ')' closing its group.
                                    // Each item consumes its own letters and its number. Items
                                    // with no number copy the following delimiter into str_end_cod
                                    // themselves, so this loop sees the ')' at the right time.
                                    while (app.str_end_cod != ')')
                                    {
                                        // Each item begins with a letter, read and consumed here.
                                        // The case then reads its own number or following letters.
                                        nextCh = str[app.str_num_idx];
                                        app.str_num_idx++;
                                        switch (nextCh)
                                        {
                                            case 'V':
                                                nextCh = str[app.str_num_idx];
                                                app.str_num_idx++;
                                                // The number is read for every V form, and a letter
                                                // other than R, U, L or D after V consumes it with
                                                // no effect.
                                                value = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                switch (nextCh)
                                                {
                                                    case 'R':
                                                        // The V forms measure from the screen edge rather
                                                        // than from the step. Right and down start at scroll
                                                        // plus the visible size, and left and up start one
                                                        // tile (60) outside the scroll origin. Whole tiles
                                                        // and the decimal fraction are then added outward.
                                                        app.wk_move_pos_x[moveCnt] = (short)(app.scr_x + app.scr_put_dot_size_x);
                                                        app.wk_move_pos_x[moveCnt] =
                                                            (short)(app.wk_move_pos_x[moveCnt] + (short)(value * 60));
                                                        app.wk_move_pos_x[moveCnt] =
                                                            (short)(app.wk_move_pos_x[moveCnt] + (short)((app.str_num_dec * 60) / app.str_num_car));
                                                        break;

                                                    case 'U':
                                                        app.wk_move_pos_y[moveCnt] = (short)(app.scr_y - 60);
                                                        app.wk_move_pos_y[moveCnt] =
                                                            (short)(app.wk_move_pos_y[moveCnt] - (short)(value * 60));
                                                        app.wk_move_pos_y[moveCnt] =
                                                            (short)(app.wk_move_pos_y[moveCnt] - (short)((app.str_num_dec * 60) / app.str_num_car));
                                                        break;

                                                    case 'L':
                                                        app.wk_move_pos_x[moveCnt] = (short)(app.scr_x - 60);
                                                        app.wk_move_pos_x[moveCnt] =
                                                            (short)(app.wk_move_pos_x[moveCnt] - (short)(value * 60));
                                                        app.wk_move_pos_x[moveCnt] =
                                                            (short)(app.wk_move_pos_x[moveCnt] - (short)((app.str_num_dec * 60) / app.str_num_car));
                                                        break;

                                                    case 'D':
                                                        app.wk_move_pos_y[moveCnt] = (short)(app.scr_y + app.scr_put_dot_size_y);
                                                        app.wk_move_pos_y[moveCnt] =
                                                            (short)(app.wk_move_pos_y[moveCnt] + (short)(value * 60));
                                                        app.wk_move_pos_y[moveCnt] =
                                                            (short)(app.wk_move_pos_y[moveCnt] + (short)((app.str_num_dec * 60) / app.str_num_car));
                                                        break;
                                                }
                                                break;

                                            // G sets the angle: R 1, U 0, L 3, D 2. GM with the
                                            // same letters gives 5, 4, 7, 6, four higher. Any
                                            // other letter leaves the angle as it was.
                                            case 'G':
                                                nextCh = str[app.str_num_idx];
                                                app.str_num_idx++;
                                                switch (nextCh)
                                                {
                                                    case 'R':
                                                        app.wk_move_ang[moveCnt] = 1;
                                                        break;

                                                    case 'U':
                                                        app.wk_move_ang[moveCnt] = 0;
                                                        break;

                                                    case 'L':
                                                        app.wk_move_ang[moveCnt] = 3;
                                                        break;

                                                    case 'D':
                                                        app.wk_move_ang[moveCnt] = 2;
                                                        break;

                                                    case 'M':
                                                        nextCh = str[app.str_num_idx];
                                                        app.str_num_idx++;
                                                        switch (nextCh)
                                                        {
                                                            case 'R':
                                                                app.wk_move_ang[moveCnt] = 5;
                                                                break;

                                                            case 'U':
                                                                app.wk_move_ang[moveCnt] = 4;
                                                                break;

                                                            case 'L':
                                                                app.wk_move_ang[moveCnt] = 7;
                                                                break;

                                                            case 'D':
                                                                app.wk_move_ang[moveCnt] = 6;
                                                                break;
                                                        }
                                                        break;
                                                }
                                                // A turn letter may carry a count. When the next
                                                // character is already a delimiter, it is consumed
                                                // here so the item loop sees ')' when the group
                                                // ends.
                                                if ((str[app.str_num_idx] != ',') && (str[app.str_num_idx] != ')'))
                                                {
                                                    // Example: GR3 sets angle 1 with count 3. GR
                                                    // followed directly by ',' keeps the count at its
                                                    // initial 0.
                                                    app.wk_move_ang_cnt[moveCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                }
                                                else
                                                {
                                                    app.str_end_cod = str[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;

                                            case 'X':
                                                // X and Y are absolute positions: tiles for field
                                                // characters and raw pixels for battle figures.
                                                posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if ((target >= 210) && (target <= 223))
                                                {
                                                    // 0xff stands for the player's or the battle
                                                    // figure's current position, minus the scroll
                                                    // offset, because the offset is added back at
                                                    // commit.
                                                    if (posX != 0xff)
                                                    {
                                                        // For battle figures the decimal part is not used.
                                                        app.wk_move_pos_x[moveCnt] = (short)posX;
                                                    }
                                                    else
                                                    {
                                                        app.wk_move_pos_x[moveCnt] = (short)(app.btl_chr_cen_x[btlIdx] - (short)app.wk_scr_ofs_x);
                                                    }
                                                }
                                                else if (posX != 0xff)
                                                {
                                                    // Tiles are 60 pixels. The decimal part scales by
                                                    // str_num_dec * 60 / str_num_car, so an X of 3.5
                                                    // read as 5 over 10 gives 180 + 30 = 210.
                                                    app.wk_move_pos_x[moveCnt] = (short)(posX * 60);
                                                    app.wk_move_pos_x[moveCnt] =
                                                        (short)(app.wk_move_pos_x[moveCnt] + (short)((app.str_num_dec * 60) / app.str_num_car));
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_x[moveCnt] =
                                                        (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
                                                }
                                                break;

                                            case 'Y':
                                                posY = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if ((target >= 210) && (target <= 223))
                                                {
                                                    if (posY != 0xff)
                                                    {
                                                        app.wk_move_pos_y[moveCnt] = (short)posY;
                                                    }
                                                    else
                                                    {
                                                        app.wk_move_pos_y[moveCnt] = (short)(app.btl_chr_cen_y[btlIdx] - (short)app.wk_scr_ofs_y);
                                                    }
                                                }
                                                else if (posY != 0xff)
                                                {
                                                    app.wk_move_pos_y[moveCnt] = (short)(posY * 60);
                                                    app.wk_move_pos_y[moveCnt] =
                                                        (short)(app.wk_move_pos_y[moveCnt] + (short)((app.str_num_dec * 60) / app.str_num_car));
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_y[moveCnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
                                                }
                                                break;

                                            case 'S':
                                                // S replaces the step speed and W sets the step
                                                // wait, both as plain numbers.
                                                app.wk_move_spd[moveCnt] = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                break;

                                            case 'W':
                                                app.wk_move_wait[moveCnt] = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                break;

                                            case 'R':
                                                // A number after R, U, L or D moves that many tiles
                                                // from the step's start. A bare letter instead turns
                                                // the figure to direction 0, 1, 2 or 3 and consumes
                                                // the delimiter.
                                                if ((str[app.str_num_idx] != ',') && (str[app.str_num_idx] != ')'))
                                                {
                                                    posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    // Example: R2 moves the goal 120 pixels right of the
                                                    // step's start, and R2.5 read as 5 over 10 adds 30
                                                    // more, giving 150.
                                                    app.wk_move_pos_x[moveCnt] = (short)(app.wk_move_pos_x[moveCnt] + (short)(posX * 60));
                                                    app.wk_move_pos_x[moveCnt] =
                                                        (short)(app.wk_move_pos_x[moveCnt] + (short)((app.str_num_dec * 60) / app.str_num_car));
                                                }
                                                else
                                                {
                                                    app.wk_move_muki[moveCnt] = 0;
                                                    app.str_end_cod = str[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;

                                            case 'U':
                                                if ((str[app.str_num_idx] != ',') && (str[app.str_num_idx] != ')'))
                                                {
                                                    posY = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    app.wk_move_pos_y[moveCnt] =
                                                        (short)(app.wk_move_pos_y[moveCnt] - (short)(posY * 60));
                                                    app.wk_move_pos_y[moveCnt] =
                                                        (short)(app.wk_move_pos_y[moveCnt] - (short)((app.str_num_dec * 60) / app.str_num_car));
                                                }
                                                else
                                                {
                                                    app.wk_move_muki[moveCnt] = 1;
                                                    app.str_end_cod = str[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;

                                            case 'L':
                                                if ((str[app.str_num_idx] != ',') && (str[app.str_num_idx] != ')'))
                                                {
                                                    posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    app.wk_move_pos_x[moveCnt] =
                                                        (short)(app.wk_move_pos_x[moveCnt] - (short)(posX * 60));
                                                    app.wk_move_pos_x[moveCnt] =
                                                        (short)(app.wk_move_pos_x[moveCnt] - (short)((app.str_num_dec * 60) / app.str_num_car));
                                                }
                                                else
                                                {
                                                    app.wk_move_muki[moveCnt] = 2;
                                                    app.str_end_cod = str[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;

                                            case 'D':
                                                if ((str[app.str_num_idx] != ',') && (str[app.str_num_idx] != ')'))
                                                {
                                                    posY = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    app.wk_move_pos_y[moveCnt] = (short)(app.wk_move_pos_y[moveCnt] + (short)(posY * 60));
                                                    app.wk_move_pos_y[moveCnt] =
                                                        (short)(app.wk_move_pos_y[moveCnt] + (short)((app.str_num_dec * 60) / app.str_num_car));
                                                }
                                                else
                                                {
                                                    app.wk_move_muki[moveCnt] = 3;
                                                    app.str_end_cod = str[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;

                                            case 'F':
                                                // F places the step at a stored position with a
                                                // stored direction and jumps there. Like J, it also
                                                // sets quick_save_flg to 2.
                                                app.wk_move_pos_x[moveCnt] =
                                                    (short)(app.scr_hensu[0x457] - (short)app.wk_scr_ofs_x);
                                                app.wk_move_pos_y[moveCnt] =
                                                    (short)(app.scr_hensu[0x458] - (short)app.wk_scr_ofs_y);
                                                app.wk_move_muki[moveCnt] = (sbyte)app.scr_hensu[0x13c];
                                                app.wk_move_jmp[moveCnt] = 1;
                                                app.str_end_cod = str[app.str_num_idx];
                                                app.str_num_idx++;
                                                // quick_save_flg is set when these items are parsed,
                                                // on every pass, even when the command is not
                                                // committed.
                                                app.quick_save_flg = 2;
                                                break;

                                            case 'J':
                                                app.wk_move_jmp[moveCnt] = 1;
                                                app.str_end_cod = str[app.str_num_idx];
                                                app.str_num_idx++;
                                                app.quick_save_flg = 2;

                                                break;

                                            case 'T':
                                                posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                // Any number other than 1 clears the bit, so T0 and
                                                // T2 both clear SYS_KEY_BUTTON_ON. Q, C, H and r
                                                // follow the same rule with their own bits.
                                                if (posX == 1)
                                                {
                                                    app.wk_move_flg_set[moveCnt] |= SYS_KEY_BUTTON_ON;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[moveCnt] |= SYS_KEY_BUTTON_ON;
                                                }
                                                break;

                                            case 'P':
                                                subCh = str[app.str_num_idx];
                                                if (subCh == 'T')
                                                {
                                                    app.str_num_idx++;
                                                    // PT gives the step a pattern number, stored in
                                                    // wk_move_ptn_num.
                                                    app.wk_move_ptn_num[moveCnt] = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                }
                                                else if (subCh == 'C')
                                                {
                                                    // With PCN only the N is skipped. With PC the step
                                                    // is first placed on the player, minus the scroll
                                                    // offset. Either way the following delimiter is
                                                    // stored so the step's item loop can end.
                                                    posCont = 1;
                                                    // The test looks at the character after the 'C',
                                                    // which decides between PC and PCN.
                                                    if (str[app.str_num_idx + 1] == 'N')
                                                    {
                                                        app.str_num_idx++;
                                                    }
                                                    else
                                                    {
                                                        app.wk_move_pos_x[moveCnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
                                                        app.wk_move_pos_y[moveCnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
                                                    }
                                                    app.str_num_idx++;
                                                    app.str_end_cod = str[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                else if (subCh == 'O')
                                                {
                                                    app.wk_move_pos_x[moveCnt] =
                                                        (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
                                                    app.wk_move_pos_y[moveCnt] =
                                                        (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
                                                    app.wk_move_jmp[moveCnt] = 1;
                                                    app.str_num_idx++;
                                                    app.str_end_cod = str[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                else if (subCh == 'R')
                                                {
                                                    app.str_num_idx++;
                                                    // PR sets the pru count, and a plain P sets the pyon
                                                    // count. Both are narrowed to sbyte.
                                                    app.wk_move_pru_cnt[moveCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                }
                                                else
                                                {
                                                    app.wk_move_pyon_cnt[moveCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                }
                                                break;

                                            case 'K':
                                                // K and k set the pyon rotation and its frame count,
                                                // narrowed to sbyte.
                                                app.wk_move_pyon_rot[moveCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                break;

                                            case 'k':
                                                app.wk_move_pyon_rot_frame[moveCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                break;

                                            case 'Q':
                                                posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if (posX == 1)
                                                {
                                                    app.wk_move_flg_set[moveCnt] |= USER_KEY_BUTTON_MAX;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[moveCnt] |= USER_KEY_BUTTON_MAX;
                                                }
                                                break;

                                            case 'C':
                                                posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if (posX == 1)
                                                {
                                                    app.wk_move_flg_set[moveCnt] |= KEY_DIR_18;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[moveCnt] |= KEY_DIR_18;
                                                }
                                                break;

                                            case 'A':
                                                subCh = str[app.str_num_idx];
                                                if (subCh == 'L')
                                                {
                                                    app.str_num_idx++;
                                                    posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    // AL and AAN are clamped to 0..100, and the time and
                                                    // count forms only to at least 0, before being
                                                    // narrowed to sbyte.
                                                    if (posX > 100)
                                                    {
                                                        posX = 100;
                                                    }
                                                    else if (posX < 0)
                                                    {
                                                        posX = 0;
                                                    }
                                                    app.wk_move_alpha[moveCnt] = (sbyte)posX;
                                                }
                                                else if (subCh == 'S')
                                                {
                                                    app.str_num_idx++;
                                                    posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    if (posX < 0)
                                                    {
                                                        posX = 0;
                                                    }
                                                    app.wk_move_alpha_time[moveCnt] = (sbyte)posX;
                                                }
                                                else if (subCh == 'A')
                                                {
                                                    app.str_num_idx++;
                                                    subCh = str[app.str_num_idx];
                                                    if (subCh == 'N')
                                                    {
                                                        app.str_num_idx++;
                                                        posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                        if (posX > 100)
                                                        {
                                                            posX = 100;
                                                        }
                                                        else if (posX < 0)
                                                        {
                                                            posX = 0;
                                                        }
                                                        app.wk_move_blend_add[moveCnt] = (sbyte)posX;
                                                    }
                                                    else if (subCh == 'C')
                                                    {
                                                        app.str_num_idx++;
                                                        posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                        if (posX < 0)
                                                        {
                                                            posX = 0;
                                                        }
                                                        app.wk_move_blend_add_cnt[moveCnt] = (sbyte)posX;
                                                    }
                                                    else if (subCh == 'S')
                                                    {
                                                        app.str_num_idx++;
                                                        posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                        if (posX < 0)
                                                        {
                                                            posX = 0;
                                                        }
                                                        app.wk_move_blend_add_time[moveCnt] = (sbyte)posX;
                                                    }
                                                }
                                                break;

                                            case 'H':
                                                posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if (posX == 1)
                                                {
                                                    app.wk_move_flg_set[moveCnt] |= 0x40000000;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[moveCnt] |= 0x40000000;
                                                }
                                                break;

                                            case '*':
                                                nextCh = str[app.str_num_idx];
                                                app.str_num_idx++;
                                                switch (nextCh)
                                                {
                                                    case 'E':
                                                        // *E calls scr_eve_move_para_set with 0 and 5,
                                                        // without using either counter.
                                                        scr_eve_move_para_set(app, menustr, str, nextCh, moveCnt, 0, 5);
                                                        break;

                                                    case 'M':
                                                        posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                        // One number carries two values. 1205 gives 12 for
                                                        // the first entry and 5 for the second.
                                                        app.wk_move_snd_para[moveCnt][0] = (sbyte)(((posX / 100) & 0xff));
                                                        app.wk_move_snd_para[moveCnt][1] = (sbyte)(((posX % 100) & 0xff));
                                                        break;

                                                    case 'D':
                                                    case 'U':
                                                        // D and U share one counter for effect-parameter
                                                        // rows, and so does F. H keeps its own counter.
                                                        scr_eve_move_para_set(app, menustr, str, nextCh, moveCnt, paraCnt[0], 1);
                                                        paraCnt[0] += 1;
                                                        break;

                                                    case 'F':
                                                        scr_eve_move_para_set(app, menustr, str, nextCh, moveCnt, paraCnt[0], 2);
                                                        paraCnt[0] += 1;
                                                        break;

                                                    case 'H':
                                                        scr_eve_move_para_set(app, menustr, str, nextCh, moveCnt, paraCnt[1], 2);
                                                        paraCnt[1] += 1;
                                                        break;

                                                    case 'V':
                                                        posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                        // Each V entry stores the letter code with its
                                                        // number in the next command row. cmdCnt restarts at
                                                        // 0 for every step.
                                                        app.wk_move_cmd_para[moveCnt][cmdCnt][0] = (short)nextCh;
                                                        app.wk_move_cmd_para[moveCnt][cmdCnt][1] = (short)posX;
                                                        cmdCnt++;
                                                        break;
                                                }
                                                break;

                                            case 'c':
                                                // c, B and b set the shared offsets wk_scr_ofs_chr,
                                                // wk_scr_ofs_x and wk_scr_ofs_y. B and b take tiles,
                                                // so B3 gives 180.
                                                app.wk_scr_ofs_chr = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                ofsOnly = 1;
                                                break;

                                            case 'B':
                                                app.wk_scr_ofs_x = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0) * 60;
                                                ofsOnly = 1;
                                                break;

                                            case 'b':
                                                app.wk_scr_ofs_y = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0) * 60;
                                                ofsOnly = 1;
                                                break;

                                            case 'O':
                                                // O and o are per-step drawing offsets in pixels,
                                                // narrowed to sbyte.
                                                app.wk_move_draw_ofx[moveCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                break;

                                            case 'o':
                                                app.wk_move_draw_ofy[moveCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                break;

                                            case 'z':
                                                subCh = str[app.str_num_idx];
                                                app.str_num_idx++;
                                                if (subCh == 'a')
                                                {
                                                    // Heights and z speeds are fixed point, shifted left
                                                    // by KEY_DIR_SC_UP, and the decimal fraction is
                                                    // added at the same scale.
                                                    app.wk_move_pos_z[moveCnt] = str_num_get(app, menustr, app.str_num_idx, ",)", 0) << KEY_DIR_SC_UP;
                                                    app.wk_move_pos_z[moveCnt] =
                                                        app.wk_move_pos_z[moveCnt] + ((app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car);
                                                }
                                                else if (subCh == 's')
                                                {
                                                    app.wk_move_zspd[moveCnt] = str_num_get(app, menustr, app.str_num_idx, ",)", 0) << KEY_DIR_SC_UP;
                                                    app.wk_move_zspd[moveCnt] =
                                                        app.wk_move_zspd[moveCnt] + ((app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car);
                                                }
                                                break;

                                            case 'r':
                                                posX = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if (posX == 1)
                                                {
                                                    app.wk_move_flg_set[moveCnt] |= 0x800000;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[moveCnt] |= 0x800000;
                                                }
                                                break;
                                        }
                                    }
                                    // For field characters, a step whose goal differs from the
                                    // current position never keeps speed 0. It gets KEY_DIR_SC_UP
                                    // instead.
                                    if (target < 200)
                                    {
                                        if ((app.wk_move_pos_x[moveCnt] != app.gchr_x[target]) ||
                                            (app.wk_move_pos_y[moveCnt] != app.gchr_y[target]))
                                        {
                                            if (app.wk_move_spd[moveCnt] == 0)
                                            {
                                                app.wk_move_spd[moveCnt] = KEY_DIR_SC_UP;
                                            }
                                        }
                                    }
                                    // An offset item (c, B or b) sets ofsOnly, and it is never
                                    // cleared for the rest of the command. From then on no step is
                                    // counted, and the commit below is skipped, so such a command
                                    // only changes the shared offsets.
                                    if (ofsOnly == 0)
                                    {
                                        // moveCnt counts the steps that will be committed and
                                        // indexes the wk_move_* arrays for the next group.
                                        moveCnt++;
                                    }
                                    innerLoop = true;
                                    while (innerLoop)
                                    {
                                        if (posCont != 0)
                                        {
                                            innerLoop = false;
                                        }
                                        else
                                        {
                                            if (app.str_num_idx >= strLen)
                                            {
                                                outerLoop = innerLoop = false;
                                            }
                                            else
                                            {
                                                nextCh = str[app.str_num_idx];
                                                // A '+' chains the next part. "+(" opens another
                                                // step, and "+E", "+A" and "+L" each skip four
                                                // characters and set after-event, mode 1 or looping.
                                                // Any other character after '+' matches no case,
                                                // does not move the position and leaves the loop
                                                // running, so '+' must be followed by one of these.
                                                if (nextCh == '+')
                                                {
                                                    nextCh = str[app.str_num_idx + 1];
                                                    switch (nextCh)
                                                    {
                                                        case '(':
                                                            // "+(" skips both characters, so the next step's
                                                            // items start right after the '('.
                                                            app.str_num_idx += 2;
                                                            innerLoop = false;
                                                            break;

                                                        case 'E':
                                                            aftEve = 1;
                                                            // Each of these skips four characters. The next
                                                            // character is then checked again for another '+'.
                                                            app.str_num_idx += 4;
                                                            mode = 1;
                                                            break;

                                                        case 'A':
                                                            app.str_num_idx += 4;
                                                            mode = 1;
                                                            break;

                                                        case 'L':
                                                            app.str_num_idx += 4;
                                                            loopFlg = 1;
                                                            break;
                                                    }
                                                }
                                                else
                                                {
                                                    // Any other character, such as the text after the
                                                    // last ')', ends the command.
                                                    outerLoop = innerLoop = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Equivalent to idx = app.str_num_idx - 1, so the for loop's
                                // increment lands on the character after the last group.
                                idx += app.str_num_idx - idx - 1;
                                if ((put_cnt >= 0xfffe) && (ofsOnly == 0))
                                {
                                    // Offsets were subtracted from every position while parsing
                                    // and are added back in the copy below. The slot is looked up
                                    // with the character number shifted by wk_scr_ofs_chr.
                                    slot = move_chr_make_idx_get(app, target + app.wk_scr_ofs_chr);
                                    // A negative slot commits nothing.
                                    if (slot >= 0)
                                    {
                                        if (aftEve != 0)
                                        {
                                            app.move_aft_eve = target;
                                        }
                                        // mode is only ever 0 or 1 here and is ORed into
                                        // move_act_flg, so this line can raise that bit but never
                                        // clears it.
                                        app.move_act_flg |= mode;
                                        // Loop state and counters are reset so the new path starts
                                        // from its first step.
                                        app.move_lop_flg[slot] = loopFlg;
                                        if (loopFlg != 0)
                                        {
                                            app.move_lop_chr = target;
                                        }
                                        app.move_wait_time[slot] = 0;
                                        app.move_pos_idx[slot] = 0;
                                        // move_pos_cnt holds the number of steps copied below.
                                        app.move_pos_cnt[slot] = moveCnt;
                                        // Moving the view sets scr_flg[KEY_DIR_SC_DN], the same
                                        // flag VLOCK and X change. The speed of a field character
                                        // is saved in move_chr_spd_mem only when its shifted
                                        // number is below 200.
                                        if ((target == 200) || (target == 201))
                                        {
                                            app.scr_flg[KEY_DIR_SC_DN] = 1;
                                        }
                                        else if ((target + app.wk_scr_ofs_chr) < 200)
                                        {
                                            // The character's current speed gchr_spd is saved in
                                            // move_chr_spd_mem.
                                            app.move_chr_spd_mem[slot] = app.gchr_spd[target];
                                        }
                                        aux = 0;
                                        // Copies the moveCnt parsed steps from the wk_move_* work
                                        // arrays into the slot's own tables, adding back the
                                        // scroll offsets.
                                        while (aux < moveCnt)
                                        {
                                            app.move_pos_x[slot][aux] =
                                                (short)(app.wk_move_pos_x[aux] + (short)app.wk_scr_ofs_x);
                                            app.move_pos_y[slot][aux] =
                                                (short)(app.wk_move_pos_y[aux] + (short)app.wk_scr_ofs_y);
                                            app.move_spd[slot][aux] = app.wk_move_spd[aux];
                                            app.move_ang[slot][aux] = app.wk_move_ang[aux];
                                            app.move_ang_cnt[slot][aux] = app.wk_move_ang_cnt[aux];
                                            app.move_muki[slot][aux] = app.wk_move_muki[aux];
                                            app.move_wait[slot][aux] = app.wk_move_wait[aux];
                                            app.move_jmp[slot][aux] = app.wk_move_jmp[aux];
                                            app.move_flg_set[slot][aux] = app.wk_move_flg_set[aux];
                                            app.move_flg_clr[slot][aux] = app.wk_move_flg_clr[aux];
                                            app.move_pyon_cnt[slot][aux] = app.wk_move_pyon_cnt[aux];
                                            app.move_pyon_rot[slot][aux] = app.wk_move_pyon_rot[aux];
                                            app.move_pyon_rot_frame[slot][aux] = app.wk_move_pyon_rot_frame[aux];
                                            app.move_draw_ofx[slot][aux] = app.wk_move_draw_ofx[aux];
                                            app.move_draw_ofy[slot][aux] = app.wk_move_draw_ofy[aux];
                                            app.move_pru_cnt[slot][aux] = app.wk_move_pru_cnt[aux];
                                            app.move_ptn_num[slot][aux] = app.wk_move_ptn_num[aux];
                                            app.move_alpha[slot][aux] = app.wk_move_alpha[aux];
                                            app.move_alpha_time[slot][aux] = app.wk_move_alpha_time[aux];
                                            app.move_blend_add[slot][aux] = app.wk_move_blend_add[aux];
                                            app.move_blend_add_cnt[slot][aux] = app.wk_move_blend_add_cnt[aux];
                                            app.move_blend_add_time[slot][aux] = app.wk_move_blend_add_time[aux];
                                            app.move_pos_z[slot][aux] = app.wk_move_pos_z[aux];
                                            app.move_zspd[slot][aux] = app.wk_move_zspd[aux];
                                            elem = 0;
                                            // Each step copies seven effect parameters, two sound
                                            // values, and one row of two values each for the f, h
                                            // and command parameters.
                                            while (elem < 7)
                                            {
                                                app.move_efe_para[slot][aux][elem] = app.wk_move_efe_para[aux][elem];
                                                elem++;
                                            }
                                            elem = 0;
                                            while (elem < 2)
                                            {
                                                app.move_snd_para[slot][aux][elem] = app.wk_move_snd_para[aux][elem];
                                                elem++;
                                            }
                                            seq = 0;
                                            while (seq < 1)
                                            {
                                                elem = 0;
                                                while (elem < 2)
                                                {
                                                    app.move_fset_para[slot][aux][seq][elem] = app.wk_move_fset_para[aux][seq][elem];
                                                    elem++;
                                                }
                                                elem = 0;
                                                while (elem < 2)
                                                {
                                                    app.move_hset_para[slot][aux][seq][elem] = app.wk_move_hset_para[aux][seq][elem];
                                                    elem++;
                                                }
                                                seq++;
                                            }
                                            seq = 0;
                                            while (seq < 1)
                                            {
                                                elem = 0;
                                                while (elem < 2)
                                                {
                                                    app.move_cmd_para[slot][aux][seq][elem] = app.wk_move_cmd_para[aux][seq][elem];
                                                    elem++;
                                                }
                                                seq++;
                                            }
                                            aux++;
                                        }
                                    }
                                }
                                break;
                            }
                        case 'y':
                            nextCh = str[idx];
                            if (nextCh == '(')
                            {
                                app.str_num_idx = idx + 1;
                                // One number is read, and hen_gold_add receives it once per
                                // message through mes_gold_flg.
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                idx = app.str_num_idx - 1;
                                // Applied once per message through mes_gold_flg.
                                if ((put_cnt >= 0xfffe) && (app.mes_gold_flg == 0))
                                {
                                    hen_gold_add(app, param);
                                    app.mes_gold_flg = 1;
                                }
                            }
                            break;

                        case 'T':
                            result = 1;
                            nextCh = str[idx];
                            if (nextCh == '(')
                            {
                                app.str_num_idx = idx + 1;
                                // Seven numbers are read in order before the optional eighth.
                                value = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                third = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                fourth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                fifth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                sixth = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                seventh = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                idx = app.str_num_idx - 1;
                                // The eighth number is optional. When it is 0 or missing, the
                                // position is wound back to just after the seventh, so the closing
                                // text is parsed normally.
                                aux = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                if (aux > 0)
                                {
                                    idx = app.str_num_idx - 1;
                                }
                                else
                                {
                                    app.str_num_idx = idx + 1;
                                }
                                // Top messages use the same one-bit-per-occurrence guard as the
                                // flag codes, with top_msg_set_bit and top_msg_set_cnt. Nothing is
                                // recorded when get_top_msg_idx returns a negative slot.
                                if ((put_cnt >= 0xfffe) && ((app.top_msg_set_flg & (1 << app.top_msg_set_cnt)) == 0))
                                {
                                    slot = get_top_msg_idx(app);
                                    if (slot >= 0)
                                    {
                                        // Entry 8 gets aux as read, even when it was 0 or negative
                                        // and the parse position was wound back.
                                        app.top_msg_tbl[slot][0] = (short)value;
                                        app.top_msg_tbl[slot][1] = (short)param;
                                        // Entry 2 stores the slot itself, so the third parsed
                                        // number is read but not kept. Entries 6 and 7 both start
                                        // from the seventh number.
                                        app.top_msg_tbl[slot][2] = (short)slot;
                                        app.top_msg_tbl[slot][3] = (short)fourth;
                                        app.top_msg_tbl[slot][4] = (short)fifth;
                                        app.top_msg_tbl[slot][5] = (short)sixth;
                                        app.top_msg_tbl[slot][6] = app.top_msg_tbl[slot][7] = (short)seventh;
                                        app.top_msg_tbl[slot][8] = (short)aux;
                                        app.top_msg_tbl_cnt++;
                                        app.top_msg_set_flg |= (1 << (app.top_msg_set_cnt & KEY_DIR_17));
                                        app.top_msg_set_cnt++;
                                        // Adding a top message resets the key counters:
                                        // key_zero_cnt_time to 0 and not_key_zero_cnt_time to 0xc8
                                        // (200).
                                        app.key_zero_cnt_time = 0;
                                        app.not_key_zero_cnt_time = 0xc8;
                                    }
                                }
                            }
                            break;

                        case 'd':
                            // No put_cnt guard, so gamPha becomes 5 on any pass that reaches this
                            // code.
                            app.gamPha = 5;
                            break;

                        case 'O':
                            nextCh = str[idx];
                            if (nextCh == '(')
                            {
                                app.str_num_idx = idx + 1;
                                // One number, passed to setFont with 0 as the first argument.
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                // The font is changed on every pass that draws, but not on the
                                // command-only pass.
                                if (put_cnt != 0xfffe)
                                {
                                    setFont(0, param);
                                }
                                idx = app.str_num_idx - 1;
                            }
                            break;

                        case 'p':
                            nextCh = str[idx];
                            if (nextCh == '(')
                            {
                                app.str_num_idx = idx + 1;
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                value = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                // Only the command pass stores and applies the position. y is
                                // measured from 480 plus screen_ofy.
                                if (put_cnt >= 0xfffe)
                                {
                                    app.scr_msg_user_x = param;
                                    app.scr_msg_user_y = value;
                                    // x and y move only on passes with put_cnt at least 0xfffe. A
                                    // gradual-reveal pass therefore draws the following text at
                                    // the caller's position.
                                    x = 0 + param;
                                    y = 480 + screen_ofy + value;
                                }
                                idx = app.str_num_idx - 1;
                            }
                            break;

                        case 'o':
                            nextCh = str[idx];
                            if (nextCh == '(')
                            {
                                app.str_num_idx = idx + 1;
                                param = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                // One voice request per message through scr_voice_req_flg.
                                if ((put_cnt >= 0xfffe) && (app.scr_voice_req_flg == 0))
                                {
                                    // The number goes to voice_req_trans with "evoi", once per
                                    // message.
                                    voice_req_trans("evoi", param);
                                    app.scr_voice_req_flg = 1;
                                }
                                idx = app.str_num_idx - 1;
                            }
                            break;
                    }
                    break;

                default:
                    // Printable characters build up in buf. charCnt counts them for the gradual
                    // reveal.
                    sb.Append(buf);
                    // Characters past the reveal point are still appended and counted here. The
                    // flush check below then decides whether they are drawn.
                    sb.Append(ch);
                    buf = sb.ToString();
                    sb.Length = 0;
                    charCnt++;
                    break;
            }
            // Text is flushed after every character while drawing is immediate (put_flg set) or
            // while revealing gradually, unless a centering code is active. With centering on,
            // text builds up in buf until a newline, a C code or the end, because its width must
            // be known before it is placed.
            if (((put_flg > 0) && (center == 0)) || (put_cnt < 0xfffe && center == 0))
            {
                if ((put_cnt != 0xfffe) && (buf.Length > 0))
                {
                    if ((put_cnt == 0xffff) || (charCnt <= put_cnt))
                    {
                        code_string_draw(app, buf, x, y + offsetY, color, center, style);
                        x += get_str_width(buf);
                        buf = string.Empty;
                        // This break leaves the whole for loop, not a switch, so the rest of the
                        // string is not parsed on this pass. Commands placed after the reveal
                        // point are therefore not reached until put_cnt grows past them. Example:
                        // with put_cnt 5, the loop stops right after the fifth printable character
                        // is drawn.
                        if ((put_cnt != 0xffff) && (charCnt == put_cnt))
                        {
                            break;
                        }
                    }
                    else if (charCnt > put_cnt)
                    {
                        // The character that went past put_cnt is dropped instead of drawn.
                        // Parsing stops so the reveal never runs ahead of the counter.
                        buf = string.Empty;
                        break;
                    }
                }
            }
        }
        // Whatever is still buffered, such as centred text or the tail of the line, is drawn here
        // on every pass that draws.
        if (((put_cnt != 0xfffe) && (buf.Length > 0)))
        {
            code_string_draw(app, buf, x, y + offsetY, color, center, style);
        }
        // E, e or T take precedence: 1 is returned even when parsing reached the end of the
        // string.
        if (result != 0)
        {
            return result;
        }
        // Parsing ran to the end of the string. Leaving earlier through len or the reveal cut-off
        // returns 0.
        if (idx >= strLen)
        {
            return -1;
        }
        // 0 is also returned when a reveal cut-off or the len limit stopped the loop with idx
        // still inside the string.
        return 0;
    }

}
