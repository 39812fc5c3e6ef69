/*
 * Advances the script engine by one step for the given GameLib state. While a message is open or
 * pending (scr_msg_idx is not -1 or scr_msg_wait is nonzero), it decodes message bytes from
 * scr_data into the scr_msg lines and a_msg buffers and reacts to backslash control codes and
 * inline codes. It then runs the button or window logic that the current scr_msg_wait state calls
 * for. Otherwise it interprets bytecode at scr_idx through get_scr_code until an opcode opens a
 * message or sets dx to yield, and later calls resume from the stored indexes. Mode 1 decodes
 * without per-character pacing and skips all button and wait-state handling. The result is 1 from
 * the message branch and 0 from the bytecode branch.
 */
using System;
using System.Text;

public partial class gameSystem
{
    // ゲーム実行
    private int scr_go_sub(GameLib app, int mode)
    {
        // Locals are reused freely. The same one- and two-letter names hold different roles in the
        // message branch and in the bytecode branch, so read each one from its latest assignment
        // rather than from its name.
        int a; int b;
        int c;
        int d;
        int e;
        int f;
        int g;
        int h;
        int i;
        int k;
        int l;
        int m;
        // n is one of the few locals given a start value. Within one call, a backslash followed by
        // a byte from KEY_DIR_SHARP through 57 sets it to 1, so the next line feed empties the
        // current line instead of moving down. Every line feed resets it to 0.
        int n = 0;
        int o;
        int p;
        // Scratch builder for string concatenation. Each use empties it again with Length = 0, so
        // it starts blank the next time it is used.
        StringBuilder fm = new StringBuilder();
        string r;
        int ret;
        int u;
        int w;

        StringBuilder x;
        int y;
        int z;
        int ad;
        int ah;

        string ab;
        bool aj;
        int ak;

        int ca;
        int cb;
        bool cm;

        int cy;
        int cz;
        int d0;
        int da;
        int db;

        int dx;
        int dy;
        int ed;
        int ev;
        int ex;
        int ey;

        sbyte ee;
        int hb;
        int ht;
        int @in;
        int @is;
        int lv;
        int mh;
        int ms;
        int mw;
        int mx;
        int my;

        // h is the return value. It becomes 1 only at label L0, which the bytecode branch never
        // reaches, so that branch returns 0.
        h = 0;

        // 継続消化
        if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
        {
            // While a map name is shown (map_name_pha nonzero) and scr_flg[71] is clear, message
            // decoding is paused. A running effect is stepped, a finished one (bit 128 set) is
            // cleared, and the call reports 1 without touching the text.
            if (app.map_name_pha != 0 && app.scr_flg[71] == 0)
            {
                if (app.efe_draw_flg != 0)
                {
                    if ((app.efe_draw_flg & 128) == 0X00)
                    {
                        disp_efe_ctrl(app);
                    }
                    else
                    {
                        app.efe_draw_flg = 0;
                    }
                }
                return 1;
            }
            // While the window-hide sequence is active, the window is cleared and
            // procHideScrWindow moves the sequence on. Decoding resumes on a later call once
            // isHideScrWindow reports false.
            if (isHideScrWindow())
            {
                // メッセージウインドウ消去（ブロック移動演出中）
                cptDraw_clr(app, app.bup_not_clr);
                procHideScrWindow();
                return 1;
            }

            // Repeats decoding when a page chains straight into the next message (wait 6). k
            // starts at 1 and drops to 0 once a visible character is stored. l becomes 1 when an
            // inline code is read. ret stays 1 only while every inline code's letter byte is 106.
            // Together these let the K and E codes detect a page that showed nothing.
            do
            {
                ret = 1;
                k = 1;
                l = 0;
                m = 0;
                a = 0;
                // At normal speed one character is decoded per call. In mode 1, or with
                // scr_msg_spd 0 and no wait or W counter pending, the loop keeps going until the
                // message ends or a wait is set.
                do
                {
                    if (app.scr_msg_idx != -1)
                    {
                        // A 255 byte followed by a byte of 252 or more ends the message. The
                        // position is kept in scr_msg_idx_mem, scr_msg_idx becomes -1, and wait 1
                        // is set unless old_scr_msg_wait shows the window was just closed by state
                        // 4.
                        c = (int)app.scr_data[app.scr_msg_idx] & 0XFF;
                        if (c == 255 && ((int)app.scr_data[app.scr_msg_idx + 1] & 0XFF) >= 252)
                        {
                            if (app.old_scr_msg_wait == 0)
                            {
                                app.scr_msg_wait = 1;
                            }
                            app.scr_msg_idx_mem = app.scr_msg_idx;
                            app.scr_msg_idx = -1;
                        }
                        // m records that this call consumed message bytes. The idle branch further
                        // down only treats keys as an advance request while m is still 0. Each
                        // fetched byte also counts down a pending W delay.
                        if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0)
                        { // メッセージ取得
                            m = 1;
                            if (app.scr_msg_wait_cnt != 0)
                            {
                                app.scr_msg_wait_cnt--;
                            }
                            if (c == 0)
                            { // 行送り
                                if (app.old_scr_msg_wait == 0)
                                {
                                    if (app.scr_msg_line < 3)
                                    {
                                        if (n == 0)
                                        {
                                            app.scr_msg_line++;
                                        }
                                        else
                                        {
                                            app.scr_msg[app.scr_msg_line] = "";
                                            app.a_msg[app.scr_msg_line].Length = 0;
                                            if (app.scr_msg_line == 0)
                                            {
                                                k = 1;
                                                l = 0;
                                                m = 0;
                                                ret = 1;
                                            }
                                        }
                                    }
                                    else {
                                        app.scr_msg_wait = 1;
                                    }
                                }
                                app.scr_msg_idx++;
                                n = 0;
                            }
                            else {  // 文字取得
                                // o counts how many visible characters this step adds to the
                                // reveal totals. p keeps the start position of the character, so a
                                // top message can rewind to it and have it read again.
                                r = "";
                                o = 0;
                                p = app.scr_msg_idx;
                                app.scr_msg_idx++;
                                d = (int)app.scr_data[app.scr_msg_idx] & 0XFF;
                                // Bytes 128-159 and 224 upward are Shift_JIS lead bytes, so the
                                // byte pair is converted as one character and counts as one
                                // visible character. Any other byte is treated as a single-byte
                                // code.
                                if (c >= 128 && (c < 160 || c >= 224))
                                {
                                    r = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);
                                    app.scr_msg_idx++;
                                    k = 0;
                                    app.msg_null_flg = 0;
                                    o = 1;
                                    app.a_msg[app.scr_msg_line].Append(r);
                                }
                                else // 00以上128以下はASCIIコード扱い
                                if (c == 92)
                                {    // 0x5c：制御コード
                                    // G starts the message minigame through msg_game_set and parks
                                    // the engine in wait 5 until scr_hensu[276] becomes 1.
                                    if (d == 71)
                                    { // G
                                        msg_game_set(app);
                                        app.scr_msg_wait = 5;
                                    }
                                    else if (d == 80)
                                    { // P
                                        // P marks a choice. The "%@" marker is written into the
                                        // line and sel_cnt counts it. rnd_line_sta and
                                        // rnd_line_end widen to include this line, so a later R
                                        // code knows which lines hold choices.
                                        r = "%@";
                                        app.scr_msg_idx++;
                                        app.sel_cnt++;
                                        if (app.rnd_line_sta > (int)app.scr_msg_line)
                                        {
                                            app.rnd_line_sta = (int)app.scr_msg_line;
                                        }
                                        if (app.rnd_line_end < (int)app.scr_msg_line)
                                        {
                                            app.rnd_line_end = (int)app.scr_msg_line;
                                        }
                                    }
                                    else if (d == 85)
                                    { // U
                                        // U waits for a choice. An optional next byte from
                                        // KEY_DIR_SHARP to 57 is consumed and sets uin_sindo to
                                        // its distance from KEY_DIR_SHARP, and the increment makes
                                        // a bare U give 1. The confirmed choice jumps to label
                                        // 4000 + sel_idx + (uin_sindo - 1) * 10; an offset of 1
                                        // with choice 2 gives 4012.
                                        w = (int)app.scr_data[app.scr_msg_idx + 1] & 0xFF;
                                        app.uin_sindo = 0;
                                        if (w >= KEY_DIR_SHARP && w <= 57)
                                        {
                                            app.uin_sindo = (short)(w - KEY_DIR_SHARP);
                                            app.scr_msg_idx++;
                                        }
                                        app.uin_sindo++;
                                        app.scr_msg_wait = 2;       // 入力待ち
                                        app.scr_msg_idx++;
                                        // This method only advances scr_msg_put_cnt while
                                        // not_flip_cnt is 0. A pending shop_sel_wait replaces the
                                        // default hold of 1.
                                        app.not_flip_cnt = 1;
                                        if (app.shop_sel_wait != 0)
                                        {
                                            app.not_flip_cnt = app.shop_sel_wait;
                                        }
                                    }
                                    else if (d == 67)
                                    {     // C
                                        // C reads one character as the default choice can_idx,
                                        // then skips that character and the space after it.
                                        app.can_idx = int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                                        app.scr_msg_idx += 2;   // 1byte + 1byte(空白)
                                    }
                                    else if (d == 82)
                                    {     // R
                                        // R shuffles the lines marked by P codes, where g is their
                                        // count. Two lines draw rnd_idx 0-1 and more draw 0-7, and
                                        // line f takes the old text at rnd_sel_tbl[rnd_idx][f].
                                        // The same rnd_idx later maps a cursor pick back to the
                                        // scripted order.
                                        g = app.rnd_line_end - app.rnd_line_sta + 1;
                                        for (f = 0; f < g; f++)
                                        {
                                            app.rnd_msg_tmp[f] = app.scr_msg[app.rnd_line_sta + f];
                                        }
                                        if (g == 2)
                                        {
                                            app.rnd_idx = srnd(app) & 1;
                                        }
                                        else {
                                            app.rnd_idx = srnd(app) & 7;
                                        }
                                        for (f = 0; f < g; f++)
                                        {
                                            app.scr_msg[app.rnd_line_sta + f] = app.rnd_msg_tmp[rnd_sel_tbl[app.rnd_idx][f]];
                                        }
                                        app.scr_msg_idx++;
                                    }
                                    else if (d == 84)
                                    {     // T
                                        // T makes the choice timed. Three characters are parsed,
                                        // divided by 10 and capped at KEY_DIR_16, so "120" gives
                                        // 12. The choice is forced once kaiwa_time reaches 270,
                                        // and the code skips the three digits plus a space.
                                        app.kaiwa_sel_flg = 1;
                                        app.kaiwa_time = 0;
                                        // UNICODEから変換
                                        app.kaiwa_time_add = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
                                        app.kaiwa_time_add /= 10;
                                        if (app.kaiwa_time_add > KEY_DIR_16)
                                        {
                                            app.kaiwa_time_add = KEY_DIR_16;
                                        }
                                        app.scr_msg_idx += 4;   // 3Byte + 1Byte (空白)
                                    }
                                    else if (d == 83)
                                    {
                                        // S reads one character as the preselected choice in
                                        // sel_idx and zeroes the third entry of that choice's
                                        // uin_posi row.
                                        app.sel_idx = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                                        app.scr_msg_idx += 2;   // 1byte + 1byte
                                        app.uin_posi[app.sel_idx][2] = 0;
                                    }
                                    else if (d == 75 || d == 78 || d == 66)
                                    {   // K or N
                                        // K, N and B end the page. N also sets mov_next_chk, which
                                        // closing state 3 turns into an automatic advance. B sets
                                        // bup_not_clr, which is passed to every cptDraw_clr call
                                        // here.
                                        if (d == 78)
                                        {
                                            app.mov_next_chk = true;
                                        }
                                        else if (d == 66)
                                        {
                                            // ウインドウ消去回避
                                            app.bup_not_clr = true;
                                        }
                                        app.scr_msg_idx++;
                                        // With no top message the page waits (1). If nothing
                                        // visible was stored but an inline code ran (k and l both
                                        // set), it closes at once (4). It chains to the next
                                        // message (6) when every inline code had letter byte 106.
                                        // In all other cases setHideScrWindow is called.
                                        if (app.top_msg_flg == 0)
                                        {
                                            app.scr_msg_wait = 1;
                                            if (k != 0 && l != 0)
                                            {
                                                app.scr_msg_wait = 4;
                                                if (ret == 1)
                                                {
                                                    app.scr_msg_wait = 6;
                                                }
                                                checkHideScrWindow();
                                            }
                                            else {
                                                setHideScrWindow();
                                            }
                                        }
                                        else {
                                            // With a top message active, the current line is
                                            // stripped by del_msg_com and del_msg_str, appended to
                                            // the previous line, and the line counter returns to
                                            // 0. top_msg_flg 2 then stops further text being
                                            // stored until the next character closes the window.
                                            x = new StringBuilder();
                                            del_msg_com(app, app.scr_msg[app.scr_msg_line]);
                                            del_msg_str(app, x, app.scr_msg[app.scr_msg_line]);
                                            app.scr_msg[app.scr_msg_line] = x.ToString();

                                            if (app.scr_msg_line > 0)
                                            {
                                                app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
                                                app.scr_msg[app.scr_msg_line] = "";
                                                app.scr_msg_line = 0;
                                            }
                                            app.top_msg_flg = 2;
                                            a = 0;
                                        }
                                    }
                                    else if (d == 87)
                                    {     // W
                                        // W pauses: wait 1 plus a counter of KEY_DIR_16. Each
                                        // later fetched byte decrements the counter, and while it
                                        // is nonzero the fast path of the decode loop is blocked.
                                        app.scr_msg_wait_cnt = KEY_DIR_16;
                                        app.scr_msg_wait = 1;
                                        app.scr_msg_idx++;
                                    }
                                    else if (d == 77)
                                    {     // M
                                        // M reads one character as uin_cnt_max, then skips it and
                                        // the byte after.
                                        app.uin_cnt_max = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                                        app.scr_msg_idx += 2;
                                    }
                                    else if (d == 69 || d == 70) {    // E or F
                                        // E and F end the message in the same way as the 255
                                        // marker, after resetting the work scroll offsets; F also
                                        // sets a reveal hold of 3. If nothing visible was shown
                                        // but an inline code ran, wait 4 closes the window
                                        // straight away.
                                        if (d == 70)
                                        {
                                            app.not_flip_cnt = 3;
                                        }
                                        app.wk_scr_ofs_x = 0;
                                        app.wk_scr_ofs_y = 0;
                                        app.wk_scr_ofs_chr = 0;

                                        app.scr_msg_idx_mem = app.scr_msg_idx;
                                        app.scr_msg_idx = -1;
                                        if (app.old_scr_msg_wait == 0)
                                        {
                                            app.scr_msg_wait = 1;
                                        }
                                        if (k != 0 && l != 0)
                                        {
                                            app.scr_msg_wait = 4;
                                        }
                                    }
                                    else if (d >= KEY_DIR_SHARP && d <= 57)
                                    {
                                        // A backslash followed by a byte in this range sets n, so
                                        // the next line feed clears the line instead of advancing.
                                        n = 1;
                                    }
                                }
                                else {
                                    r = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);
                                    // A KEY_DIR_23 byte opens an inline code, and its letter byte
                                    // picks the handler. Using the code's own labels: n for a name
                                    // or number, T for a top message, b for stored text, and Q or
                                    // q for a flag or variable value. Any other letter is copied
                                    // as written.
                                    if (c == KEY_DIR_23)
                                    {
                                        // ZEN
                                        y = 0;
                                        z = 0;
                                        ad = 0;
                                        ah = 0;
                                        c = (int)app.scr_data[app.scr_msg_idx] & 0XFF;
                                        l = 1;
                                        if (c != 106)
                                        {
                                            ret = 0;
                                        }
                                        if (c == 110)     // n
                                        {
                                            z = 1;
                                        }
                                        else if (c == 84)   // T
                                        {
                                            app.top_msg_flg = 1;
                                            a = 1;
                                        }
                                        else if (c == 98) {   // b
                                            ad = 1;
                                        }
                                        else if (c == 81)   // Q
                                        {
                                            ah = 1;
                                        }
                                        else if (c == 113)  // q
                                        {
                                            ah = 2;
                                        }
                                        // Collects the code into r up to a closing KEY_DIR_23,
                                        // which is consumed, or up to a 0 or 255 byte, which is
                                        // left for the main loop. r holds the opening byte, the
                                        // letter and the parameters, so r[2] is the first
                                        // parameter.
                                        do
                                        {
                                            c = (int)app.scr_data[app.scr_msg_idx] & 0XFF;
                                            if (c != 0 && c != 255)
                                            {
                                                if (c == KEY_DIR_23)
                                                {
                                                    y = 1;
                                                }
                                                else {
                                                    fm.Append(r);
                                                    fm.Append(sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
                                                    r = fm.ToString();
                                                    fm.Length = 0;
                                                }
                                                app.scr_msg_idx++;
                                            }
                                            else {
                                                y = 1;
                                            }
                                        } while (y == 0);

                                        // For n, r[2] picks the source and r[3] the length, with
                                        // "A" meaning 10. Sources 0-7 give the start of a party
                                        // name, trimmed to the name's length. Source 8 gives the
                                        // number chosen by the first set flag among 201, 202, 221
                                        // and 222, and leaves r as the raw code if none is set.
                                        if (z != 0)
                                        {
                                            // n
                                            c = int.Parse(r.Substring(2, 1));
                                            ab = r.Substring(3, 1);
                                            if (ab == "A")
                                            {
                                                d = 10;
                                            }
                                            else {
                                                d = int.Parse(ab);
                                            }
                                            if (c < 8)
                                            {               //味方の載っているｷｬﾗ(名前で指定)
                                                if (d > app.ply_name_tbl[c].Length)
                                                {
                                                    d = app.ply_name_tbl[c].Length;
                                                }
                                                r = app.ply_name_tbl[c].Substring(0, d);
                                            }
                                            else if (c == 8) {
                                                if (app.scr_flg[201] != 0)
                                                {
                                                    r = "" + slong_get(app, app.scr_hensu, 1079);
                                                }
                                                else if (app.scr_flg[202] != 0)
                                                {
                                                    r = "" + app.btl_total_dam;
                                                }
                                                else if (app.scr_flg[221] != 0)
                                                {
                                                    r = "" + (app.scr_hensu[764] + 1);
                                                }
                                                else if (app.scr_flg[222] != 0)
                                                {
                                                    r = "" + (app.btl_toppa_klv + 1);
                                                }
                                            }
                                            else {
                                                // Other source digits name an arena enemy group at
                                                // index scr_hensu[KEY_DIR_4]*12 +
                                                // scr_hensu[KEY_DIR_5]*4 + scr_hensu[KEY_DIR_SHARP].
                                                // For example, values 1, 2 and 3 give 12 + 8 + 3 =
                                                // 23.
                                                r = tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_4] * 4 * 3 + app.scr_hensu[KEY_DIR_5] * 4 + app.scr_hensu[KEY_DIR_SHARP]];
                                            }
                                            o = r.Length;
                                            app.a_msg[app.scr_msg_line].Append(r);
                                        }
                                        else if (ad != 0)
                                        {
                                            // Zenb
                                            d = c = int.Parse(r.Substring(2, 1));
                                            // For b, r[2] selects a code_put_work_str slot. A
                                            // stored string containing "%C" is cut to the text
                                            // between position 3 and the next "%C" at or after 3,
                                            // so "%C1Sword%C" gives "Sword". The cut text is saved
                                            // back, so later uses see it already trimmed.
                                            ab = r = app.code_put_work_str[c];
                                            o = r.Length;
                                            if (r.IndexOf("%C") >= 0)
                                            {
                                                ak = r.IndexOf("%C", 3);
                                                ab = r.Substring(3, ak - 3);
                                                o = ab.Length;
                                                app.code_put_work_str[d] = ab;
                                            }
                                            // a_msg receives the text, but scr_msg receives the
                                            // "%w2" code in its place, while o still counts the
                                            // full text length for the reveal totals.
                                            r = "%w2";
                                            app.a_msg[app.scr_msg_line].Append(ab);
                                        }
                                        else if (ah != 0)
                                        {
                                            // Zenq
                                            try
                                            {
                                                // For Q and q, r[3] chooses flags (0) or variables
                                                // (any other digit), r[4] is a digit added to the
                                                // value, and r[6] up to the last character but one
                                                // is the index. Source 1, offset 2 and index 12 give
                                                // scr_hensu[12] + 2. Q formats through
                                                // get_str_large_num and q prints the plain number.
                                                // Any exception writes "##エラー##" instead.
                                                c = int.Parse(r.Substring(3, 1));
                                                d = int.Parse(r.Substring(4, 1));
                                                g = int.Parse(r.Substring(6, r.Length - 6 - 1));
                                                if (c == 0)
                                                {
                                                    if (ah == 1)
                                                    {
                                                        r = get_str_large_num(app, app.scr_flg[g] + d, 1);
                                                    }
                                                    else {
                                                        r = ""
                                                            + (app.scr_flg[g] + d);
                                                    }
                                                }
                                                else {
                                                    if (ah == 1)
                                                    {
                                                        r = get_str_large_num(app, app.scr_hensu[g] + d, 1);
                                                    }
                                                    else {
                                                        r = "" + (app.scr_hensu[g] + d);
                                                    }
                                                }
                                                o = r.Length;
                                                app.a_msg[app.scr_msg_line].Append(r);
                                            }
                                            catch (Exception)
                                            {
                                                r = "##エラー##";
                                                o = r.Length;
                                                app.a_msg[app.scr_msg_line].Append(r);
                                            }
                                        }
                                    }
                                    else {
                                        // A plain single-byte character counts as visible: k and
                                        // msg_null_flg drop to 0, and it adds one to the reveal
                                        // count.
                                        k = 0;
                                        app.msg_null_flg = 0;
                                        o = 1;
                                        app.a_msg[app.scr_msg_line].Append(r);
                                    }
                                    // When a top message flag is set and a is 0, as after a
                                    // top-message K, this character closes the window with wait 4.
                                    // scr_msg_idx rewinds to p, so the same character is read
                                    // again on a later pass.
                                    if (app.top_msg_flg != 0 && a == 0)
                                    {
                                        app.top_msg_flg = 0;
                                        app.scr_msg_wait = 4;
                                        a = 2;
                                        app.scr_msg_idx = p;
                                    }
                                }
                                // Any fetched character clears old_scr_msg_wait, which lets line
                                // feeds and end markers set waits again.
                                app.old_scr_msg_wait = 0;
                                if (app.top_msg_flg != 2 && a != 2)
                                {
                                    if (app.scr_msg_line < 3)
                                    {
                                        fm.Append(app.scr_msg[app.scr_msg_line]);
                                        fm.Append(r);
                                        app.scr_msg[app.scr_msg_line] = fm.ToString();
                                        fm.Length = 0;
                                        app.scr_msg_cnt[app.scr_msg_line] += o;
                                        app.scr_msg_cnt_max += o * KEY_DIR_6;
                                    }
                                }
                            }
                        }
                    }
                } while (app.scr_msg_idx != -1 && (mode == 1 || (app.scr_msg_spd == 0.0f && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0)));
                // Wait 6 means the page held only inline codes with letter byte 106. The codes are
                // applied and the next message is loaded, and decoding repeats within the same
                // call.
                u = 0;
                if (app.scr_msg_wait == 6)
                {
                    scr_msg_code_set(app);
                    next_msg_set(app, 0);
                    u = 1;
                }
            } while (u != 0);

            // Decoding may have armed the hide sequence through a K-type code. If so, the window
            // is cleared now and the rest of this call is skipped.
            if (isHideScrWindow())
            {
                // メッセージウインドウ消去（ブロック移動演出中）
                cptDraw_clr(app, app.bup_not_clr);
                return 1;
            }

            // The soft-key labels are reset on every call except during the minigame wait. The
            // blocks below set them again when their buttons apply.
            if (app.scr_msg_wait != 5)
            {
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
            }

            app.cptDrw |= app.msgFlg;

            // While an effect of kind 1, 2 or 3 runs, or more effects are requested than
            // tefe_lock_cnt allows outside phase KEY_DIR_MAX, bits 8 and 512 of cptDrw are cleared
            // unless mov_next_flg is set. The gamPha test binds only to the effect count term,
            // because && groups before ||.
            if ((app.efe_draw_flg & 0X7F) == 2 ||
                    (app.efe_draw_flg & 0X7F) == 3 ||
                    (app.efe_draw_flg & 0X7F) == 1 ||
                    shared_data.effect_req_cnt > app.tefe_lock_cnt
                    && app.gamPha != KEY_DIR_MAX)
            {
                if (!app.mov_next_flg)
                {
                    app.cptDrw &= ~520;
                }
            }

            // Only mode 0 handles buttons and the wait states; a mode 1 call goes straight to L0
            // after decoding.
            if (mode == 0)
            {
                app.map_rewrite_flg = 1;
                // Skip button, offered in scenes 4 and KEY_DIR_8 while scr_flg[137], scr_flg[136],
                // scr_hensu[276], the history view and mes_worp_flg are all clear. A double touch
                // or SOFT1 sets scr_flg[136] to 2, drops the current message and loads the next
                // one. Top messages are then capped: a display state above 2 becomes 2, and
                // entries with a positive [5] get [0] = 9999 and empty text.
                if (app.scr_flg[137] == 0)
                {
                    if (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8)
                    {
                        if (app.rireki_disp_flg == 0 && app.mes_worp_flg == 0 && app.scr_hensu[276] == 0 && app.scr_flg[136] == 0)
                        {
                            app.sftKeyChg = KEY_DIR_3;
                            if (double_touch_chk(-1) || (app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);
                                app.scr_flg[136] = 2;
                                app.old_scr_msg_wait = 0;
                                app.scr_msg_wait = 1;
                                app.scr_msg_idx = -1;
                                app.move_act_flg = app.move_chr_cnt = 0;
                                next_msg_set(app, 1);
                                for (f = 0; f < KEY_DIR_16; f++)
                                {
                                    if (app.top_msg_tbl[f][6] > 2)
                                    {
                                        app.top_msg_tbl[f][6] = 2;
                                    }
                                    if (app.top_msg_tbl[f][5] > 0)
                                    {
                                        app.top_msg_tbl[f][0] = 9999;
                                        app.top_msg[f] = "";
                                    }
                                }

                                double_touch_init(false);
                                return 1;
                            }
                        }
                    }
                }
                // History button, shown unless the history view, the plate, a shop menu or one of
                // the listed scr_hensu[277] states is active. While scr_hensu[276] is set, it also
                // needs 277 to be neither 0 nor 2. Opening it during a choice saves uin_cnt into
                // uin_cnt_copy and zeroes it, and during a closing window (3 or 4) it clears the
                // window first.
                if (app.scr_flg[177] == 0 && app.scr_flg[136] != 2)
                {
                    f = 0;
                    if ((app.rireki_disp_flg == 0
                            && app.yad_plate_flg == 0
                            && app.scr_hensu[277] != 5  // 酒場引いた表示中以外は履歴ボタンを表示する
                            && app.scr_hensu[301] == 0  // ショップメニュー表示中だったら表示しない
                            && app.scr_msg_shop_msg_flg == 0  // ショップメニュー表示中だったら表示しない
                            && app.scr_hensu[277] != 8  // ショップメニュー表示中だったら表示しない
                            && app.scr_hensu[277] != 9  // ショップメニュー表示中だったら表示しない
                            && app.scr_hensu[277] != 4  // ショップメニュー表示中だったら表示しない
                            && app.scr_hensu[277] != 10 // ショップメニュー表示中だったら表示しない
                            && app.scr_hensu[277] != KEY_DIR_SC_DN // ショップメニュー表示中だったら表示しない
                    ) && (
                            (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2))
                    ))
                    {
                        app.sftKeyChg2 = KEY_DIR_27;
                        if (((app.joyTrg & 512L) != 0) || hp_history_btn_chk(1))
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            rireki_init(app);
                            if (app.scr_msg_wait == 2)
                            {
                                if (app.uin_cnt > 0)
                                {
                                    app.uin_cnt_copy = app.uin_cnt;
                                }
                                app.uin_cnt = 0;
                            }
                            else if (app.scr_msg_wait == 3 || app.scr_msg_wait == 4)
                            {
                                cptDraw_clr(app, app.bup_not_clr);
                            }
                            return 1;
                        }
                    }
                }
                // Choice input. Half of uin_cnt is the number of choices, used for cursor wrap.
                // uin_cnt is zeroed at the end of every pass through this state, so a later pass
                // sees choices only if uin_cnt was set again after this call.
                if (app.scr_msg_wait == 2)
                {
                    if (app.uin_cnt > 0)
                    {
                        // aj marks a pick made by a dedicated button. ak is 1 for a direct pick
                        // and 2 when the confirm delay has run out.
                        aj = false;
                        ak = 0;

                        // scr_msg_sel_wait 0 means input is live. A nonzero value is a confirm
                        // delay started further down, and it is counted down instead of reading
                        // keys.
                        if (app.scr_msg_sel_wait == 0)
                        {      // ★セレクト待ち
                            if ((app.mnuFlg & KEY_DIR_2) != 0)
                            { // 進行度選択Wait
                                ca = SYS_KEY_BUTTON_ON;
                                app.sftKeyChg = 3;
                                if ((app.joyTrg & ca) != 0)
                                {
                                    // Progress-select menu. Without a C default, 4 or more P
                                    // markers pick sel_cnt/2 - 1, so 6 markers give 2, and fewer
                                    // markers pick 0. With a C default, can_idx is used instead.
                                    if (app.can_idx == -1)
                                    {
                                        if (app.sel_cnt >= 4)
                                        {    // 選択肢か4
                                            app.sel_idx = (short)(app.sel_cnt / 2 - 1);
                                        }
                                        else {
                                            app.sel_idx = 0;
                                        }
                                    }
                                    else {
                                        app.sel_idx = (short)app.can_idx;
                                    }
                                    aj = true;
                                }
                            }
                            else if (app.scr_hensu[3] == KEY_DIR_9
                                    || app.scr_hensu[3] == KEY_DIR_10
                                    || app.scr_hensu[3] == KEY_DIR_11
                                    || app.scr_hensu[3] == KEY_DIR_22
                                    || app.scr_hensu[3] == KEY_DIR_16
                                    || app.scr_hensu[3] == KEY_DIR_18
                                    || app.scr_hensu[3] == KEY_DIR_17)
                            {
                                // 酒場セレクト
                                cb = SYS_KEY_BUTTON_ON;
                                // Tavern-type scenes: the button picks choice 9 in scene
                                // KEY_DIR_16 and choice 2 in the others.
                                if ((app.joyTrg & cb) != 0)
                                {
                                    if (app.scr_hensu[3] == KEY_DIR_16)
                                    {
                                        app.sel_idx = 9;    // 迷宮入口へ
                                    }
                                    else {
                                        app.sel_idx = 2;
                                    }
                                    aj = true;
                                }
                            }
                            else if (app.scr_hensu[3] == 4 && app.scr_flg[KEY_DIR_ALL] != 0)
                            {
                                // Scene 4 with scr_flg[KEY_DIR_ALL] set: SOFT1 picks choice 9.
                                app.sftKeyChg = 3;
                                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                                {
                                    app.sel_idx = 9;    // 大交易所マッチングへ
                                    aj = true;
                                }
                            }
                            // A new press in mask 114688, while nothing in mask 1225 is held,
                            // selects the choice get_sc_key_idx returns. Pressing the choice
                            // already selected confirms it (ak 1). In the listed scenes, with
                            // touch_mode 0, or with yad_plate_flg 2, a different choice only moves
                            // the cursor with a sound; otherwise it confirms directly.
                            if ((app.joyCnt & 1225L) == 0 && !aj && (app.joyTrg & 114688L) != 0)
                            { // 前のﾎﾞﾀﾝと異なるﾎﾞﾀﾝが押されている
                                f = get_sc_key_idx(app.joyTrg & 114688L);
                                if (app.sel_idx == f)
                                {
                                    ak = 1;
                                }
                                else if (touch_mode == 0 || app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8 || app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10 || app.scr_hensu[3] == KEY_DIR_16 || app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_22 || app.scr_hensu[3] == KEY_DIR_18 || app.yad_plate_flg == 2)
                                {
                                    snd_req_sub(app, KEY_DIR_8, 1);
                                }
                                else {
                                    ak = 1;
                                }
                                app.sel_idx = (short)f;
                            }
                        }
                        else {
                            // Counts the confirm delay down. Reaching 0 sets ak to 2, so the
                            // commit below runs on this same pass.
                            app.scr_msg_sel_wait--;
                            if (app.scr_msg_sel_wait == 0)
                            {
                                ak = 2;
                            }
                        }

                        // Nothing is confirmed or moved until the delay is over and
                        // scr_msg_draw_chk is 0.
                        if (app.scr_msg_sel_wait == 0 && app.scr_msg_draw_chk == 0)
                        {
                            if (aj || ak != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0 || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270))
                            {
                                // 流れでWindowを消す
                                if (ak != 2 && !aj
                                        && (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2))
                                {
                                    // First stage of a key confirmation: the sound plays and, for
                                    // a pick or SELECT, the KEY_DIR_1 delay starts, so the jump
                                    // happens only when the delay returns ak 2. Picks by a
                                    // dedicated button and delay expiry go straight to the commit
                                    // branch.
                                    if (!aj)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                    }
                                    else {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                    }
                                    if (ak != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0)
                                    {
                                        app.scr_msg_sel_wait = KEY_DIR_1;
                                    }
                                }
                                else
                                {
                                    // The sound plays again only for a dedicated-button pick, a
                                    // direct pick or a fresh SELECT, not when the delay simply ran
                                    // out.
                                    if (aj || ak == 1 || (ak == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0))
                                    {
                                        if (!aj)
                                        {
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                        }
                                        else {
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                        }
                                    }
                                    // Commit. When an R shuffle ran (rnd_idx not -1) and the pick
                                    // came from the cursor, sel_idx is mapped back through
                                    // rnd_sel_tbl. The result is stored in scr_hensu[4], and
                                    // scr_msg_idx moves to the 4000-based label that chk_scr_msg
                                    // finds. The per-message request flags are then reset for the
                                    // new text.
                                    app.scr_msg_wait = 0;
                                    if (!aj && app.rnd_idx != -1)
                                    {
                                        app.sel_idx = (short)rnd_sel_tbl[app.rnd_idx][app.sel_idx];
                                    }
                                    app.scr_hensu[4] = app.sel_idx;
                                    app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, (int)(4000 + app.sel_idx + (app.uin_sindo - 1) * 10));
                                    scr_msg_clr(app);
                                    app.scr_bgm_req_flg = 0;
                                    app.scr_snd_req_flg = 0;
                                    app.mes_gold_flg = app.mes_vib_flg = app.mes_medal_flg = 0;
                                    app.mes_fuki_bit = 0;
                                    app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = app.item_set_flg =
                                            app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
                                    app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
                                    app.mes_kakin_point_flg = 0;
                                    app.mes_quest_count_flg = 0;
                                    app.cptDrw &= ~8;
                                    if (app.scr_hensu[7] == 0)
                                    {
                                        app.map_rewrite_flg = 1;
                                    }
                                    // After a choice, not_flip_cnt is 3, except 0 in scene
                                    // KEY_DIR_19 and 4 in scenes KEY_DIR_9 and KEY_DIR_10.
                                    bup_set(app, 0, 3);
                                    app.not_flip_cnt = 3;
                                    if (app.scr_hensu[3] == KEY_DIR_19)
                                    {    // 酒場
                                        app.not_flip_cnt = 0;
                                    }
                                    else if (app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10)
                                    {
                                        app.not_flip_cnt = 4;
                                    }
                                    // If menu bit USER_KEY_BUTTON_MAX is on, bit 64 is cleared
                                    // from mnuFlg and cptDrw, the saved cursor colour is restored,
                                    // and the map is redrawn.
                                    if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
                                    {
                                        app.mnuFlg &= ~64;
                                        app.cptDrw &= ~64;
                                        app.cur_col = app.last_cur_col;
                                        app.map_rewrite_flg = 1;
                                    }
                                    checkClearSetumeiWinCtrl(app);
                                }
                            }
                            else if ((app.joyCnt & 8L) != 0)
                            {
                                // Cursor moves wrap around. With uin_cnt 6 there are 3 choices, so
                                // 2 + 1 becomes 0 and 0 - 1 becomes 2.
                                app.sel_idx++;
                                app.sel_idx %= (short)(app.uin_cnt / 2);
                                snd_req_sub(app, KEY_DIR_8, 1);
                            }
                            else if ((app.joyCnt & 1L) != 0)
                            {
                                app.sel_idx--;
                                if (app.sel_idx < 0)
                                {
                                    app.sel_idx += (short)(app.uin_cnt / 2);
                                }
                                snd_req_sub(app, KEY_DIR_8, 1);
                            }
                        }
                        app.uin_cnt_copy = app.uin_cnt;
                    }
                    app.uin_cnt = 0;
                }
                else if (app.scr_msg_wait == 5)
                {
                    // The minigame wait ends once scr_hensu[276] is 1. The flag is cleared, the
                    // next message is loaded, the bust-up and choice counters are reset, and
                    // exitMessageGameWait is called.
                    if (app.scr_hensu[276] == 1)
                    {
                        app.scr_hensu[276] = 0;
                        next_msg_set(app, 0);
                        bup_init(app);
                        app.sel_idx = app.uin_sindo = app.uin_cnt = app.uin_cnt_max = app.uin_cnt_copy = 0;
                        app.map_rewrite_flg = 1;
                        app.cptDrw &= ~8;

                        exitMessageGameWait(app);
                    }
                }
                else if (app.scr_msg_wait == 3)
                {
                    // Window closing. cm keeps bup_not_clr from before the calls below, so
                    // cptDraw_clr uses that value even if those calls change the field. A running
                    // effect is stepped or cleared first. The next message loads only when effects
                    // are within tefe_lock_cnt and character movement is done (none moving, or one
                    // with move_aft_eve set), or when an N code asked for it, which turns on
                    // mov_next_flg.
                    cm = app.bup_not_clr;
                    if (app.efe_draw_flg != 0)
                    {
                        if ((app.efe_draw_flg & 128) == 0)
                        {
                            disp_efe_ctrl(app);
                        }
                        else {
                            app.efe_draw_flg = 0;
                        }
                    }
                    else {
                        if (shared_data.effect_req_cnt <= app.tefe_lock_cnt && (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1) || app.mov_next_chk))
                        {
                            if (app.mov_next_chk)
                            {
                                app.mov_next_flg = true;
                                app.mov_next_chk = false;
                            }
                            next_msg_set(app, 0);
                        }
                    }
                    cptDraw_clr(app, cm);
                    // sys_window_flg gets bit value 1 in both closing states, 3 and 4.
                    shared_data.sys_window_flg |= 1;
                }
                else if (app.scr_msg_wait == 4)
                {
                    // Applies the page's inline codes, clears the window and text, and moves to
                    // state 3. old_scr_msg_wait 1 stops line feeds and end markers from setting a
                    // new wait until a character is fetched.
                    scr_msg_code_set(app);
                    cptDraw_clr(app, app.bup_not_clr);
                    app.old_scr_msg_wait = 1;
                    scr_msg_clr(app);
                    app.scr_msg_wait = 3;
                    mes_chr_make_chk(app);
                    shared_data.sys_window_flg |= 1;
                }
                else {
                    // Text is being revealed or is waiting for a key. Input only counts when no
                    // byte was decoded this call (m 0) and no effect is running or pending.
                    if (m == 0)
                    {
                        if (app.efe_draw_flg == 0
                                || (app.efe_draw_flg & 128) != 0
                           )
                        {
                            if (shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX)
                            {
                                // The text advances on SELECT held (pad or keys) for a non-empty
                                // page without auto-advance, on auto-advance once movement is
                                // done, or for an empty page whose effect finished with no key
                                // wait. The first such request completes the reveal and sets
                                // joy_wait to 3. A request when everything is already shown stops
                                // the sound and loads the next message.
                                if ((app.msg_null_flg == 0
                                        && !app.mov_next_flg
                                        && ((app.joyCntPad & _KEY_DIR_SELECT) != 0 || (app.joyCnt & _KEY_DIR_SELECT) != 0)
                                    )
                                        || (
                                                app.mov_next_flg
                                                && (app.move_chr_cnt == 0
                                                    || (app.move_aft_eve != -1 && app.move_chr_cnt == 1)
                                                )
                                        )
                                        || (
                                                app.msg_null_flg == 1
                                                && (app.efe_draw_flg & 0X80) != 0
                                                && app.efe_draw_key_wait == 0
                                        )
                                    )
                                {
                                    // joyCntPadCnt is set to 10 whenever the pad itself is not
                                    // held, which covers key presses and auto-advance.
                                    if (app.joyCntPad == 0)
                                    {
                                        app.joyCntPadCnt = 10L;
                                    }
                                    if ((app.efe_draw_flg & 0X80) != 0
                                            && app.efe_draw_key_wait == 0
                                       )
                                    {
                                        app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                    }
                                    app.mov_next_flg = false;
                                    if (app.scr_msg_draw_chk <= 0)
                                    {
                                        if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
                                        {
                                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                            app.joy_wait = 3L;
                                        }
                                        else {
                                            snd_stop(app, 1);
                                            next_msg_set(app, 1);
                                        }
                                    }
                                }
                                else {
                                    // No advance this frame. The reveal grows by scr_msg_cnt_add
                                    // unless not_flip_cnt holds it, then clamps to the maximum; 10
                                    // + 4 with a maximum of 12 gives 12. sys_save[6] equal to 2
                                    // shows everything at once.
                                    if (app.not_flip_cnt == 0)
                                    {
                                        app.scr_msg_put_cnt += app.scr_msg_cnt_add;
                                    }
                                    if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
                                    {
                                        app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                    }
                                }
                                // Jumps past the duplicate reveal step below, which serves the
                                // cases where input was not considered.
                                goto L0;
                            }
                        }
                    }
                    // Reached when bytes were decoded this call or an effect blocks input. The
                    // reveal still advances, and during auto-advance a running effect is stepped
                    // or cleared.
                    if (app.not_flip_cnt == 0)
                    {
                        app.scr_msg_put_cnt += app.scr_msg_cnt_add;
                    }
                    if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
                    {
                        app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                    }
                    if (app.mov_next_flg && app.efe_draw_flg != 0)
                    {
                        if ((app.efe_draw_flg & 128) == 0)
                        {
                            disp_efe_ctrl(app);
                        }
                        else {
                            app.efe_draw_flg = 0;
                        }
                    }
                }
            }
        L0:
            h = 1;
        }
        else {
            // Bytecode interpreter. Each opcode is read at scr_idx, which then moves past the
            // operands (2 bytes each) or to a jump target. dx = 1 ends the call. Opening a message
            // (scr_msg_idx not -1) also ends it and hands the next calls to the message branch.
            dx = 0;
            app.uin_sindo = 0;
            // A shop message flag is dropped once no message is open.
            if (app.scr_msg_idx == -1 && app.scr_msg_shop_msg_flg != 0)
            {
                app.scr_msg_shop_msg_flg = 0;
            }
            do
            {
                a = get_scr_code(app, app.scr_idx++, 0);
                switch (a)
                {
                    // セットフラグ
                    case 23:
                        // Set flag: dy is the flag and ed the value. Clearing is always allowed.
                        // Setting a flag from 230 to 399 needs flg_eve_sys_set_chk on dy - 230, so
                        // flag 240 checks entry 10. Flags KEY_SENSOR_INIT and 65 also go through
                        // scr_flg_set.
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        if (ed == 0 || dy < 230 || dy >= 400
                           || flg_eve_sys_set_chk(app, dy - 230))
                        {
                            app.scr_flg[dy] = (sbyte)ed;
                            if (dy == KEY_SENSOR_INIT || dy == 65)
                            {    // 宇宙船と船は画面の起動時にリセット
                                scr_flg_set(app, dy, ed);
                            }
                        }
                        // Flag 1 turns the event character one step whatever value is written, and
                        // facing 0 wraps to 3.
                        if (dy == 1)
                        {
                            app.gchr_muki[app.eve_chr_num] -= 1;
                            if (app.gchr_muki[app.eve_chr_num] < 0)
                            {
                                app.gchr_muki[app.eve_chr_num] = 3;
                            }
                        }
                        else if (dy == KEY_SENSOR_INIT && ed == 1 && app.scr_flg[KEY_DIR_23] == 1)
                        {
                            // Setting flag KEY_SENSOR_INIT, 58 or 65 to 1 while
                            // scr_flg[KEY_DIR_23] is 1, 2 or 5 stores the player's facing and
                            // places the matching vehicle with world_ride_pos_set index 0, 1 or 2.
                            app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
                            world_ride_pos_set(app, 0, 2, app.gchr_muki[app.plyIdx]);
                        }
                        else if (dy == 58 && ed == 1 && app.scr_flg[KEY_DIR_23] == 2)
                        {
                            app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
                            world_ride_pos_set(app, 1, 2, app.gchr_muki[app.plyIdx]);
                        }
                        else if (dy == 65 && ed == 1 && app.scr_flg[KEY_DIR_23] == 5)
                        {
                            app.scr_flg[KEY_DIR_17] = app.gchr_muki[app.plyIdx];
                            world_ride_pos_set(app, 2, 2, app.gchr_muki[app.plyIdx]);
                        }
                        else if (dy == KEY_DIR_23 && ed == 2)
                        {
                            // Setting flag KEY_DIR_23 to 2 resets the air ship offset when
                            // kakoi_hit_chk(2) is positive.
                            if (kakoi_hit_chk(app, 2) > 0)
                            {
                                app.air_ship_ofy = 0;
                                app.air_ship_addy = KEY_DIR_SC_UP;
                            }
                        }
                        app.scr_idx += 4;
                        // chrMakChk asks opcode 0 to rebuild characters. Writes to flag KEY_DIR_22
                        // do not request a rebuild.
                        if (dy != KEY_DIR_22)
                        {
                            app.chrMakChk = true;
                        }
                        break;
                    case 24:                            // 変数代入
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        // Addresses 3996-3999 are commands rather than storage. 3998 stores an
                        // analytics value, and 3999 sends index ed with it (or with 1 if none is
                        // stored) and then clears it. 3996 stores a trophy number and 3997 applies
                        // it. dy -1 skips the variable write.
                        if (dy == 3998)
                        {
                            code_analytics_value = ed;
                            dy = -1;
                        }
                        else if (dy == 3999)
                        {
                            if (code_analytics_value == 0)
                            {
                                code_analytics_value = 1;
                            }
                            analytics_send_idx(app, ed, (long)code_analytics_value);
                            code_analytics_value = 0;
                            dy = -1;
                        }
                        else if (dy == 3996)
                        {
                            code_trophy_num = ed;
                            dy = -1;
                        }
                        else if (dy == 3997)
                        {
                            scr_trophy_set(app, code_trophy_num, ed);
                            dy = -1;
                        }
                        else if (dy == KEY_DIR_SC_UP && ed != 2)
                        {
                            // Variable KEY_DIR_SC_UP replaces any value other than 2. 3 becomes a
                            // random number from 0 to scr_hensu[298], 14 becomes 30000 +
                            // makParDat[0], and anything else becomes 0.
                            if (ed == 3)
                            {
                                ed = srnd(app) % (app.scr_hensu[298] + 1);
                            }
                            else if (ed == 14)
                            {
                                ed = 30000 + app.makParDat[0];
                            }
                            else {
                                ed = 0;
                            }
                        }
                        if (dy >= 0)
                        {
                            // Values are cast to short on storage, so numbers outside
                            // -32768..32767 wrap.
                            app.scr_hensu[dy] = (short)ed;
                        }
                        if (dy == 278)
                        {
                            // Writing 278 runs event checks. 0 sets 275 to 9999, runs
                            // eve_msg_go_chk_sub, and marks flag 230 + map_msg_eve when it is
                            // below 2000 and allowed. 1 runs eve_msg_go_chk, and 2 reruns the sub
                            // check for the stored scr_hensu[275].
                            if (ed == 0)
                            {
                                ev = 9999;
                                app.scr_hensu[275] = (short)ev;
                                eve_msg_go_chk_sub(app, (short)ev);
                                if (ev == 9999)
                                {
                                    ex = 230 + app.map_msg_eve;
                                    if (ex < 2000 && flg_eve_sys_set_chk(app, ex - 230))
                                    {
                                        app.scr_flg[ex] = 1;
                                    }
                                }
                            }
                            else if (ed == 1)
                            {
                                eve_msg_go_chk(app);
                            }
                            else if (ed == 2)
                            {
                                eve_msg_go_chk_sub(app, app.scr_hensu[275]);
                            }
                        }
                        else if (dy == 275 && ed == 9998)
                        {
                            // Writing 9998 to variable 275 replaces it with the result chk_event
                            // gives for scr_hensu[1090].
                            app.scr_hensu[275] = chk_event(app, 0, app.scr_hensu[1090]);
                        }
                        else if (dy == 301)
                        {		// ショップメニュー作成
                            // Writing 301 builds the shop menu from the new value and
                            // makParDat[0].
                            shop_menu_make(app, app.scr_hensu[301], app.makParDat[0]);
                        }
                        app.scr_idx += 4;
                        app.chrMakChk = true;
                        break;
                    // フラグの内容（任意・値）が完全に一致したら飛ばす
                    case 25:
                        // Jumps to the 2-byte address ev when scr_flg[dy] equals ed; otherwise it
                        // steps over the 6 operand bytes.
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        ev = get_scr_code(app, app.scr_idx + 4, 2);
                        if (app.scr_flg[dy] == ed)
                        {
                            app.scr_idx = ev;
                        }
                        else {
                            app.scr_idx += 6;
                        }
                        break;
                    // 変数の内容（任意・値）が完全に一致したら飛ばす
                    case 26:
                        // chk_hensu compares variable dy with ev in the way ed selects. A nonzero
                        // result jumps to ex; otherwise the 8 operand bytes are skipped.
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        ev = get_scr_code(app, app.scr_idx + 4, 1);
                        ex = get_scr_code(app, app.scr_idx + 6, 2);
                        if (chk_hensu(app, ed, ev, dy) != 0)
                        {
                            app.scr_idx = ex;
                        }
                        else {
                            app.scr_idx += 8;
                        }
                        break;
                    // 制御文（任意・値）変数の内容を反映
                    case 27:
                    case 28:
                        // Opcodes 27 and 28 copy a flag or a variable, indexed by ed, into work
                        // target dy. The test against KEY_DIR_13 picks the flag table.
                        dy = get_scr_code(app, app.scr_idx, 2);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        if (a == KEY_DIR_13)
                        {
                            ed = (int)app.scr_flg[ed];
                        }
                        else {
                            ed = (int)app.scr_hensu[ed];
                        }
                        set_scr_work(app, dy, ed);
                        app.scr_idx += 4;
                        break;
                    case 22: // ゴットメッセージ
                    case 37: // ゴットスクリプト
                        app.joy_wait = 3L;
                        // Opens message dy/ed through chk_scr_msg. A value above 65535 parked in
                        // scr_work32 by opcode 38 replaces the second operand once and is then
                        // cleared.
                        dy = get_scr_code(app, app.scr_idx, a == KEY_DIR_8 ? 2 : 1);
                        if (app.scr_work32 != 0)
                        {
                            ed = app.scr_work32;
                            app.scr_work32 = 0;
                        }else{
                            ed = get_scr_code(app, app.scr_idx + 2, 1);
                        }
                        app.scr_msg_idx = chk_scr_msg(app, dy, ed);
                        if (app.scr_msg_idx != -1)
                        {
                            scr_msg_clr(app);
                        }
                        app.scr_idx += 4;
                        break;
                    case 21:  // 制御文INPUT2
                    case 32:  // 制御文INPUT3
                        // Stores the second operand into work target dy. The test against
                        // KEY_DIR_7 reads it with get_scr_code mode 1; otherwise mode 2 is used.
                        ed = get_scr_code(app, app.scr_idx + 2, a == KEY_DIR_7 ? 1 : 2);
                        dy = get_scr_code(app, app.scr_idx, 2);
                        set_scr_work(app, dy, ed);
                        app.scr_idx += 4;
                        break;
                    // フラグの値が同じだったらジャンプ
                    case 9:
                        // Opcodes 9-14 compare their two operand values and jump to the third
                        // operand. For example, opcode 11 with 3 and 5 jumps since 3 < 5, and a
                        // false test skips 6 bytes.
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        if (dy == ed)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else {
                            app.scr_idx += 6;
                        }
                        break;
                    // フラグの値が違う時ジャンプ
                    case 10:
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        if (dy != ed)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else {
                            app.scr_idx += 6;
                        }
                        break;
                    // フラグの値が小さかったらジャンプ
                    case 11:
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        if (dy < ed)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else {
                            app.scr_idx += 6;
                        }
                        break;
                    // フラグの値が大きかったらジャンプ
                    case 12:
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        if (dy > ed)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else {
                            app.scr_idx += 6;
                        }
                        break;
                    // フラグの値が小さいか同じだったらジャンプ
                    case 13:
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        if (dy <= ed)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else {
                            app.scr_idx += 6;
                        }
                        break;
                    // フラグの値が大きいか同じだったらジャンプ
                    case 14:
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        if (dy >= ed)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else {
                            app.scr_idx += 6;
                        }
                        break;
                    // 四則演算
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                        // Arithmetic. The first operand is read with mode 1 as the left value and
                        // with mode 2 as the destination passed to set_scr_work. Division or
                        // remainder by 0 gives 0. Opcode 16 with 10 and 3 stores 7.
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ev = get_scr_code(app, app.scr_idx, 2);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        switch (a)
                        {
                            case 15:
                                dy += ed;
                                break;
                            case 16:
                                dy -= ed;
                                break;
                            case 17:
                                dy *= ed;
                                break;
                            case 18:
                                if (ed == 0)
                                {
                                    dy = 0;
                                }
                                else {
                                    dy /= ed;
                                }
                                break;
                            case 19:
                                if (ed == 0)
                                {
                                    dy = 0;
                                }
                                else {
                                    dy %= ed;
                                }
                                break;
                        }
                        set_scr_work(app, ev, dy);
                        app.scr_idx += 4;
                        break;
                    case 255:
                        // Opcode 255 does nothing but skip one 2-byte operand.
                        app.scr_idx += 2;
                        break;
                    case 0: // オブジェクト生成
                        // End of the step. A pending character rebuild runs if scr_hensu[1] passes
                        // scr_action_chk, and the call then yields.
                        if (app.chrMakChk && app.scr_hensu[1] != 0)
                        {
                            if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0)
                            {
                                char_make_ctrl(app);
                            }
                            app.chrMakChk = false;
                        }
                        dx = 1;
                        break;
                    case 4:
                        // Table jump. The byte at address cz holds an index, and the target is the
                        // word at cy + index*2; a table at 100 with index 3 reads address 106.
                        cy = get_scr_code(app, app.scr_idx, 2);
                        cz = get_scr_code(app, app.scr_idx + 2, 2);
                        d0 = get_scr_code(app, cz, 1);
                        cy += d0 * 2;
                        app.scr_idx = get_scr_code(app, cy, 2);
                        break;
                    case 1: // ●飛ばす管理番号へ
                        app.scr_idx = get_scr_code(app, app.scr_idx, 2);
                        break;
                    case 35: // ●飛んだら戻ってくる管理番号
                        // Table call: resolves the target like opcode 4, but first pushes the
                        // address after its 4 operand bytes. It is taken only while fewer than 7
                        // return addresses are stored.
                        if (app.ret_cnt < 7)
                        {
                            cy = get_scr_code(app, app.scr_idx, 2);
                            cz = get_scr_code(app, app.scr_idx + 2, 2);
                            d0 = get_scr_code(app, cz, 1);
                            cy += d0 * 2;
                            app.ret_idx[app.ret_cnt++] = app.scr_idx + 4;
                            app.scr_idx = get_scr_code(app, cy, 2);
                        }
                        break;
                    case 29:
                    case 30:
                        // Direct call. The return address is the one after the 2-byte operand, and
                        // the test against KEY_DIR_15 chooses the mode used to read the target.
                        if (app.ret_cnt < 7)
                        {
                            app.ret_idx[app.ret_cnt++] = app.scr_idx + 2;
                            app.scr_idx = get_scr_code(app, app.scr_idx, a == KEY_DIR_15 ? 2 : 1);
                        }
                        break;
                    case 31: // ●GOSUBからの戻り
                        // Return pops the most recent address. An empty stack leaves scr_idx where
                        // it is.
                        if (app.ret_cnt > 0)
                        {
                            app.scr_idx = app.ret_idx[--app.ret_cnt];
                        }
                        break;
                    case 2:
                        app.joy_wait = 3L;
                        // Opens the message at the literal address operand and clears the message
                        // buffers.
                        app.scr_msg_idx = get_scr_code(app, app.scr_idx, 2);
                        app.scr_idx += 2;
                        scr_msg_clr(app);
                        break;
                    case 3:
                        // Stores c, with 0 turned into 1, into work target e. A negative e skips
                        // the write.
                        c = get_scr_code(app, app.scr_idx, 1);
                        if (c == 0)
                        {
                            c = 1;
                        }
                        e = get_scr_code(app, app.scr_idx + 2, 2);
                        if (e >= 0)
                        {
                            set_scr_work(app, e, c);
                        }
                        app.scr_idx += 4;
                        break;
                    case 6:
                    case 7:
                    case 8:
                        // Looks up an action for ht in table a - 6, and on a match b points at the
                        // byte after it. Opcode 6 builds characters. Opcode 7 sets scene
                        // scr_hensu[3] and, in scenes 4 and KEY_DIR_8 with the player's gchr_flg
                        // 0, builds characters and yields. Opcode 8 opens the message addressed
                        // there.
                        ht = get_scr_code(app, app.scr_idx, 2);
                        app.scr_idx += 2;
                        i = tbl_make_base[a - 6];
                        b = scr_action_chk(app, ht, i, tbl_make_makFlg[a - 6]);
                        if (b >= 0)
                        {
                            b++;
                            switch (a)
                            {
                                case 6:
                                    char_make_ctrl(app);
                                    break;
                                case 7:
                                    app.scr_hensu[3] = (short)get_byte_code(app, b);
                                    if (app.gchr_flg[app.plyIdx] == 0)
                                    {
                                        if (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8)
                                        {
                                            char_make_ctrl(app);
                                            dx = 1;
                                        }
                                    }
                                    break;
                                case 8:
                                    app.scr_msg_idx = get_scr_code(app, b, 2);
                                    break;
                            }
                        }

                        break;
                    // ワープ
                    case 33:
                        // Warp. Characters and routes are cleared first, and with the player's hp
                        // at 0 nothing else happens. worpFlg is 1 for operand 99 and 2 otherwise.
                        worp_chr_clr(app);
                        GSYS.route_ctrl_init(1);
                        zoom_tx = zoom_ty = -1;
                        if (app.gchr_hp[app.plyIdx] == 0)
                        {
                            break;
                        }
                        efe_wait_set(app, 1);
                        dy = get_scr_code(app, app.scr_idx, 1);
                        app.worpPosX = -1;
                        if (dy == 99)
                        {
                            app.worpFlg = 1;
                        }
                        else {
                            app.worpFlg = 2;
                        }
                        // The parameter count decides the target. One parameter is a map, except
                        // that 192-196 set scr_hensu[6] to 3. Four or more give x, y, facing and
                        // map. Three move within the map with chara_worp and refresh the map name.
                        // None use map scr_hensu[299]*4 + scr_hensu[300], so 5 and 1 give 21. Two
                        // set no target.
                        if (app.makParCnt == 1)
                        {
                            switch (app.makParDat[0])
                            {
                                case 192:
                                case 193:
                                case 194:
                                case 195:
                                case 196:
                                    app.scr_hensu[6] = 3;
                                    break;
                                default:
                                    app.worpMap = app.makParDat[0];
                                    app.scr_hensu[6] = 6;
                                    break;
                            }
                        }
                        else if (app.makParCnt > 3)
                        {
                            app.worpPosX = app.makParDat[0];
                            app.worpPosY = app.makParDat[1];
                            app.worpMuki = (sbyte)app.makParDat[2];
                            app.worpMap = app.makParDat[3];
                            app.scr_hensu[6] = 6;
                        }
                        else if (app.makParCnt == 3)
                        {
                            chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
                            if (app.scr_tobi_flg != 0)
                            {
                                app.scr_tobi_flg = 2;
                            }
                            if (app.map_name_floor_flg >= 0)
                            {
                                app.map_name_idx = -1;
                                app.map_name_cancel = 0;
                                map_name_chk(app, app.scr_hensu[260]);
                                app.map_name_wait = 7;
                            }
                        }
                        else if (app.makParCnt == 0)
                        {
                            app.worpMap = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
                            app.scr_hensu[6] = 6;
                        }
                        app.scr_idx += 2;
                        break;
                    case 34:
                        // Character movement. While chr_mov_ctrl returns false, scr_idx steps back
                        // onto this opcode and the call yields, so the opcode repeats each call
                        // until the movement reports done.
                        dy = get_scr_code(app, app.scr_idx, 2);
                        if (chr_mov_ctrl(app, dy))
                        {
                            app.scr_idx += 2;
                        }
                        else {
                            app.scr_idx--;
                            dx = 1;
                        }
                        break;
                    // アイテムチェック
                    case 36:
                        // Item check: the result goes to scr_flg[1]. dy 65535 skips the check, but
                        // item_chk_cnt is still set from the third operand.
                        dy = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 1);
                        app.item_chk_cnt = get_scr_code(app, app.scr_idx + 4, 1);
                        if (dy != 65535)
                        {
                            app.scr_flg[1] = (sbyte)item_chk(app, dy, ed);
                        }
                        app.scr_idx += 6;
                        break;
                    // 値を代入
                    case 38:
                        dy = get_scr_code(app, app.scr_idx, 1);

                        // For 6666, ed packs scr_hensu[288] as 20000 + high byte * 1000 + low
                        // byte, so 0x0305 gives 23005.
                        if (dy == 6666)
                        {
                            dy = get_scr_code(app, app.scr_idx, 2);
                            ed = 20000 + ((app.scr_hensu[288] >> 8) & 255) * 1000 + (app.scr_hensu[288] & 255);
                            set_scr_work(app, dy, ed);
                            app.scr_idx += 2;                           // 次のアドレス
                        }
                        else {
                            // Otherwise ed starts from scr_hensu[10], with 200 counting as 0. With
                            // 4 or more parameters, flag makParDat[2] gates the result: mode 0
                            // needs the flag to be 0, and other modes need 1, 2 or 4. A failed
                            // gate stores 8888.
                            dy = get_scr_code(app, app.scr_idx, 2);
                            ed = app.scr_hensu[10];
                            if (ed == 200)
                            {
                                ed = 0;
                            }

                            ee = 1;
                            if (app.makParCnt >= 4)
                            {
                                if (app.makParDat[3] == 0)
                                {
                                    if (app.scr_flg[app.makParDat[2]] != 0)
                                    {
                                        ee = 0;
                                    }
                                }
                                else {
                                    if (app.scr_flg[app.makParDat[2]] != 1 && app.scr_flg[app.makParDat[2]] != 2 && app.scr_flg[app.makParDat[2]] != 4)
                                    {
                                        ee = 0;
                                    }
                                }
                            }
                            if (ee != 0)
                            {
                                // With 3 or more parameters: 30000 + p0*10000 + p1*100 + p2%100,
                                // so 1, 2, 34 give 41234. With fewer: p1 (or the base) modulo
                                // 1000, plus p0*1000, so 3 and 45 give 3045.
                                if (app.makParCnt >= 3)
                                {
                                    ed = app.makParDat[2] % 100;
                                    ed += 30000 + app.makParDat[0] * 10000 + app.makParDat[1] * 100;
                                }
                                else {
                                    if (app.makParCnt >= 2)
                                    {
                                        ed = app.makParDat[1];
                                    }
                                    ed %= 1000;
                                    if (app.makParCnt >= 1)
                                    {
                                        ed += app.makParDat[0] * 1000;
                                    }
                                }
                            }
                            else {
                                ed = 8888;
                            }
                            // Results above 65535 are not written to a work slot but parked in
                            // scr_work32 for the next opcode 22 or 37.
                            app.scr_work32 = 0;
                            if (ed > 65535)
                            {
                                app.scr_work32 = ed;
                            }else {
                                set_scr_work(app, dy, ed);
                            }
                            app.scr_idx += 2;
                            break;
                        }
                        break;
                    // tbox宝箱
                    case 39:

                        dy = get_scr_code(app, app.scr_idx, 2);

                        mh = 0; // 取得済みフラグ
                        ms = 0; // お金分岐
                        ev = -1;

                        // Each box record has 14 entries starting at makParDat[0]*14. Entry 3 is
                        // the item id, entry 4 the amount or count, and entries 5-13 are weapon
                        // parameters.
                        int ofs = app.makParDat[0] * 14;

                        hb = tbox_data[ofs + 3];

                        @in = hb;
                        ev = hb;
                        @is = tbox_data[ofs + 4];

                        // scr_flg[3] equal to 99 marks the box as already taken. That suppresses
                        // the opening sequence and the final work write below.
                        if (app.scr_flg[3] == 99)
                        { // 宝箱取得済み
                            mh = 1;
                        }

                        // Ids beyond the length of item_dat_tbl are treated as energy rather than
                        // items.
                        if (item_dat_tbl.Length < @in)
                        {
                            // お金
                            ms = 1;
                        }

                        // Energy is added only if the new total stays within get_energy_max.
                        // scr_flg[2] becomes 1 on success and 2 when full, and on success counter
                        // 3188 is raised and capped at 99999999.
                        if (ms != 0)
                        {
                            // お金
                            lv = sint_get(app, app.scr_hensu, 308);
                            lv += @is;
                            if (lv <= get_energy_max(app))
                            {
                                sint_set(app, app.scr_hensu, 308, lv);
                                app.scr_flg[2] = 1;
                                sint_add(app, app.scr_hensu, 3188, @is);
                                if (sint_get(app, app.scr_hensu, 3188) > 99999999)
                                {
                                    sint_set(app, app.scr_hensu, 3188, 99999999);
                                }
                            }
                            else {
                                app.scr_flg[2] = 2;
                            }

                            app.item_col_idx2 = -1;
                            app.item_col_idx = 10; // エナジー
                            app.code_put_work_str[0] = @is + " ENERGY";
                            app.code_put_work[0] = 1;

                        }else if(item_dat_tbl[@in][0] == 1){
                            //武器
                            mw = 0;
                            mx = 0;

                            for (c = 0; c < app.tbox_wep_param.Length; c++)
                            {
                                app.tbox_wep_param[c] = 0;
                            }

                            // Weapon: the nine parameter bytes go to tbox_wep_param[1..9], and [0]
                            // becomes 1 if any is nonzero. More than four nonzero give colour
                            // index mx/2, so 6 give 3.
                            for (c = 0; c < 9; c++)
                            {
                                app.tbox_wep_param[c + 1] = (short)(tbox_data[ofs + 5 + c] & 0xFF);
                                if (app.tbox_wep_param[c + 1] != 0)
                                {
                                    app.tbox_wep_param[0] = 1;
                                    mx++;
                                }
                            }

                            if (mx > 4)
                            {
                                mw = (short)(mx / 2);
                            }

                            app.item_col_idx2 = item_icon_ptn_get(app, @in);

                            app.item_col_idx = (int)col_idx_tbl[mw];
                            item_chk(app, ev, 2);
                            app.code_put_work_str[0] = get_wep_name_code(app, ev, app.tbox_wep_param[1], mw, 1);

                            app.code_put_work[0] = @is;
                        }
                        else {
                            // アイテム
                            app.item_col_idx2 = item_icon_ptn_get(app, @in);
                            // Other items take colour 10 + their category and set item_chk_cnt
                            // before item_chk adds them.
                            app.item_col_idx = 10 + item_dat_tbl[@in][0];
                            app.item_chk_cnt = @is;
                            item_chk(app, ev, 3);
                            app.code_put_work_str[0] = item_nam_tbl[ev];
                            app.code_put_work[0] = @is;
                        }

                        // The shown amount is mirrored into scr_hensu[318], and the record offset
                        // is stored in scr_flg[3] as an sbyte.
                        app.scr_hensu[318] = (short)app.code_put_work[0];

                        app.scr_flg[3] = (sbyte)ofs;

                        // On first opening, the box index is the event character minus tboxIdx. It
                        // must be below USER_KEY_BUTTON_MAX and below the map's item count before
                        // the box is opened, counted and marked on the mini map.
                        if (mh == 0)
                        {
                            snd_req_sub(app, 11, 3);
                            my = app.eve_chr_num;
                            mx = my - app.tboxIdx;
                            int nic = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
                            if (mx < USER_KEY_BUTTON_MAX && nic > 0 && (my - app.tboxIdx < nic))
                            {
                                tbox_open(app, app.scr_hensu[299], mx);
                                Update_Counter(app, 1105, 1);
                                tbx_open_set(app, my);
                                mini_map_point_set(app, app.gchr_x[my], app.gchr_y[my], app.gchr_atr_size_x[my], app.gchr_atr_size_y[my], -1);
                            }
                        }
                        app.scr_tbox_msg_flg = 1;

                        if (mh == 0)
                        {
                            ed = @in;
                            set_scr_work(app, dy, ed);
                        }

                        app.scr_idx += 2;
                        break;
                    case 40:
                        // Table read into a work slot: the index is the byte at da, and the value
                        // is the word at cy + index*2, stored to dy.
                        dy = get_scr_code(app, app.scr_idx, 2);
                        cy = get_scr_code(app, app.scr_idx + 2, 2);
                        da = get_scr_code(app, app.scr_idx + 4, 2);
                        db = get_scr_code(app, da, 1);
                        cy += db * 2;
                        ed = get_scr_code(app, cy, 2);
                        set_scr_work(app, dy, ed);
                        app.scr_idx += 6;
                        break;
                    case 41:
                        // Copies parameter number ed to work target dy when that many parameters
                        // exist.
                        ed = get_scr_code(app, app.scr_idx, 1);
                        if (app.makParCnt > ed)
                        {
                            dy = get_scr_code(app, app.scr_idx + 2, 2);
                            set_scr_work(app, dy, app.makParDat[ed]);
                        }
                        app.scr_idx += 4;
                        break;
                    case 42:
                        // Effect. The first call starts it and stays on this opcode. Later calls
                        // step disp_efe_ctrl, and once it returns true they skip the 10 operand
                        // bytes and clear efe_draw_flg.
                        dy = get_scr_code(app, app.scr_idx, 1);
                        if (app.efe_draw_flg == 0)
                        {
                            ed = get_scr_code(app, app.scr_idx + 2, 1);
                            ev = get_scr_code(app, app.scr_idx + 4, 1);
                            ex = get_scr_code(app, app.scr_idx + 6, 1);
                            ey = get_scr_code(app, app.scr_idx + 8, 1);
                            efe_set(app, dy, ed, ev, ex, ey);
                            app.scr_idx--;
                            dx = 1;
                        }
                        else if (disp_efe_ctrl(app))
                        {
                            app.scr_idx += 10;
                            app.efe_draw_flg = 0;
                        }
                        else {
                            app.scr_idx--;
                            dx = 1;
                        }
                        break;
                    case 45:
                        // Sound effect: 5555 takes the low byte of makParDat[0], and ids from
                        // KEY_DIR_28 up are not played.
                        dy = get_scr_code(app, app.scr_idx, 1);
                        if (dy == 5555)
                        {
                            dy = app.makParDat[0] & 255;
                        }
                        if (dy < KEY_DIR_28)
                        {
                            // 単音を鳴らす
                            snd_req_sub(app, dy, 1);
                        }
                        app.scr_idx += 2;                              // 次のアドレス
                        break;
                    case 43:                            // BGM
                        // BGM: 9997 remembers the last track in scr_snd_memo and 9996 plays it
                        // back. 9999 stops the sound, 9998 requests the map's BGM, and any other
                        // value plays that track.
                        dy = get_scr_code(app, app.scr_idx, 1);
                        if (dy == 9996)
                        {
                            bgm_req(app, scr_snd_memo);
                        }
                        else if (dy == 9997)
                        {
                            scr_snd_memo = Slb.SndDrv.last_snd_no;
                        }
                        else if (dy == 9999)
                        {
                            snd_stop(app, 0);
                        }
                        else if (dy == 9998)
                        {
                            map_bgm_req_set(app);
                        }
                        else {
                            bgm_req(app, dy);
                        }
                        app.scr_idx += 2;                               // 次のアドレス
                        break;
                    case 44:
                        app.scr_idx += 2;
                        break;
                    case 46:
                        // Builds a lookup table: kind 0 for field events of ed, kind 1 for
                        // item-count boxes. A negative ed builds nothing.
                        a = get_scr_code(app, app.scr_idx, 1);
                        ed = get_scr_code(app, app.scr_idx + 2, 2);
                        if (ed >= 0)
                        {
                            switch (a)
                            {
                                case 0:             // フィールドイベント
                                    make_eve_field_map_tbl(app, ed);
                                    break;
                                case 1:              // アイテム数設置箱
                                    makeItemNumTbxTbl(app);
                                    break;
                            }
                        }
                        app.scr_idx += 4;
                        break;
                    // Unknown opcodes do nothing, and the next read starts right after the opcode.
                    default:
                        // スクリプトがおかしい。
                        break;
                }
            } while (app.scr_msg_idx == -1 && dx == 0);

            // scr_flg[KEY_DIR_21] is cleared after every bytecode run.
            app.scr_flg[KEY_DIR_21] = 0;
        }
        return h;
    }
}
