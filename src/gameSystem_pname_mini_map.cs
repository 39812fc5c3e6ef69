/*
 * Builds the per-character skill lists, expands name placeholders in message text, packs player
 * names into save flags and unpacks them, draws the mini-map and its markers, counts status icons
 * and equipped items, and draws the timed messages at the top of the screen. use_skill_list_set
 * fills app.have_item_list and app.have_item_list_max, which have_item_list_idx_get then searches.
 * name_data_set writes a name into scr_flg as two-byte codes, and name_str_set reads those codes
 * back into ply_name_tbl, the table the placeholder expanders read. Each frame, mini_map_draw
 * calls mini_map_write, which draws the map image and hands the same visible window to
 * mini_map_parts_set for the marker rectangles. top_msg_draw expands each message through
 * get_pname_chg both when drawing it and when copying it to history.
 */
using UnityEngine;

public partial class gameSystem
{
/// <summary>
/// Rebuilds app.have_item_list as skill indices for character chr, chosen by mode. Every "learned"
/// test reads one bit with sint_bit_get from scr_hensu at base 602 + chr * KEY_DIR_1, using bit i +
/// 1 for skill index i. When chr is negative, only the count reset below runs.
/// </summary>
void use_skill_list_set(GameLib app, int zoku, int chr, int mode)
        {
            int i, j, uv, k, u;
            int[] pnum_tbl = { 896, 904, 912, 920, 928 };
            int[] soubi_tbl = { -1, -1, -1, -1, -1 };
            // The count is reset before any branch runs, so branches that append nothing (negative
            // chr, mode 14, the KEY_DIR_1 branch) leave the list empty.
            app.have_item_list_max = 0;

            if (chr >= 0)
            {
                if (mode <= 2)
                {
                    // When zoku is -1, the scan covers only the character's own range, which
                    // starts at skl_start_tbl[5 + chr] and has length skl_max_tbl[5 + chr]. Any
                    // other zoku scans skill indices 0 to 86.
                    if (zoku == -1)
                    {
                        j = skl_start_tbl[5 + chr];
                        u = j + skl_max_tbl[5 + chr];

                    }
                    else
                    {
                        j = 0;
                        u = 87;
                    }

                    for (i = j; i < u; i++)
                    {
                        if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0)
                        {
                            // Mode 2 accepts every learned skill. Mode 1 accepts skills whose
                            // column 2 is below KEY_DIR_SC_UP. Mode 0 accepts skills whose column
                            // 2 is 10 or KEY_DIR_SC_UP, unless column 8 is 257 or 258. The last
                            // clause does not check mode, so in modes 0 to 2 a skill whose column
                            // 2 is neither of those values is also accepted when column 8 or 9
                            // holds 250 or 133.
                            if ((mode == 2) || (mode == 1 && skill_data_tbl[i][2] < KEY_DIR_SC_UP) ||
                                    (mode == 0 && ((skill_data_tbl[i][2] == 10 || skill_data_tbl[i][2] == KEY_DIR_SC_UP) &&
                                        (skill_data_tbl[i][8] != 257 && skill_data_tbl[i][8] != 258))) ||
                                    (skill_data_tbl[i][2] != 10 && skill_data_tbl[i][2] != KEY_DIR_SC_UP &&
                                        (skill_data_tbl[i][8] == 250 || skill_data_tbl[i][9] == 250 || skill_data_tbl[i][8] == 133 || skill_data_tbl[i][9] == 133)))
                            {
                                // Entries are appended in ascending skill order. No duplicate
                                // check is made here or in any other branch.
                                app.have_item_list[app.have_item_list_max++] = (short)i;
                            }
                        }
                    }
                }
                else if (mode == 4)
                {	//ヒーリング用
                    // The healing list takes learned skills 0 to 150 whose column 2 is below
                    // KEY_DIR_SC_UP, then adds skills granted by held magic items.
                    for (i = 0; i < 151; i++)
                    {
                        if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0 &&
                                skill_data_tbl[i][2] < KEY_DIR_SC_UP)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                        }
                    }
                    for (i = 495; i < 526; i++)
                    {	// [03/18]魔法アイテムを修正
                        // Items 495 to 525 count only when at least one is held and bit chr of
                        // column 3 is set. Column 1 is an offset into the character's own skill
                        // range; for example, a range start of 300 and an offset of 4 give skill
                        // 304. The skill it points at must also pass the same column-2 test used
                        // for learned skills.
                        if (get_have_item_num(app, i, 0, 0) > 0 && (item_dat_tbl[i][3] & (1 << chr)) != 0 &&
                                skill_data_tbl[skl_start_tbl[5 + chr] + item_dat_tbl[i][1]][2] < KEY_DIR_SC_UP)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)(skl_start_tbl[5 + chr] + item_dat_tbl[i][1]);
                        }
                    }
                }
                else if (mode == 5)
                {	//パワーストーン用
                    for (i = 87; i < 151; i++)
                    {
                        // The power-stone list matches the healing list, except that learned
                        // skills start at index 87 instead of 0.
                        if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0 &&
                                skill_data_tbl[i][2] < KEY_DIR_SC_UP)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                        }
                    }
                    for (i = 495; i < 526; i++)
                    {	// [03/18]魔法アイテムを修正
                        if (get_have_item_num(app, i, 0, 0) > 0 && (item_dat_tbl[i][3] & (1 << chr)) != 0 &&
                                skill_data_tbl[skl_start_tbl[5 + chr] + item_dat_tbl[i][1]][2] < KEY_DIR_SC_UP)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)(skl_start_tbl[5 + chr] + item_dat_tbl[i][1]);
                        }
                    }
                }
                else if (mode >= 9 && mode <= KEY_DIR_SC_UP)
                {
                    //共有スキル用
                    for (i = skl_start_tbl[5 + (mode - 9)]; i < skl_start_tbl[5 + (mode - 9)] + skl_max_tbl[5 + (mode - 9)]; i++)
                    {
                        // mode - 9 selects a character slot whose skill range is scanned; mode 11,
                        // for example, scans the range stored at index 7. The learned bits are
                        // still read from chr's own flags, not from that slot's.
                        if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                        }
                    }
                }
                else if (mode == KEY_DIR_SC_DN)
                {
                    //クリティカルスキル用
                    for (i = 151; i < 259; i++)
                    {
                        // Only skill indices 151 to 258 are checked in this branch.
                        if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                        }
                    }
                }
                else if (mode == 14)
                {
                    //ファスティア用
                }
                else if (mode == KEY_DIR_1)
                {
                    // This branch fills no skill list. It refreshes battle skill data, sets the
                    // names for combo slots 0 to 5, and stores the combo maximum narrowed to
                    // sbyte.
                    bskill_data_chk(app);
                    for (i = 0; i < 6; i++)
                    {
                        bcom_name_set(app, chr, i);
                    }
                    //戦闘中のみ
                    app.bcombo_save_max = (sbyte)bcom_set_max_get(app, chr);
                }
                else if (mode == KEY_DIR_2)
                {
                    //装備用魔法取り出し
                    for (i = 0; i < 87; i++)
                    {
                        // Takes learned skills 0 to 86 without any column filter.
                        if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                        }
                    }
                }
                else if (mode == KEY_DIR_3)
                {
                    //装備用魔法取り出し
                    for (i = 87; i < 151; i++)
                    {
                        if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                        }
                    }
                    // Unlike modes 4 and 5, item-granted skills are added here without the
                    // column-2 check.
                    for (i = 495; i < 526; i++)
                    {	// [03/18]魔法アイテムを修正
                        if (get_have_item_num(app, i, 0, 0) > 0 && (item_dat_tbl[i][3] & (1 << chr)) != 0)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)(skl_start_tbl[5 + chr] + item_dat_tbl[i][1]);
                        }
                    }
                }
                else
                {
                    // Every mode not matched above gets the same list as the KEY_DIR_3 branch:
                    // learned skills 87 to 150, then skills from held magic items.
                    for (i = 87; i < 151; i++)
                    {
                        if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                        }
                    }
                    for (i = 495; i < 526; i++)
                    {	
                        if (get_have_item_num(app, i, 0, 0) > 0 && (item_dat_tbl[i][3] & (1 << chr)) != 0)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)(skl_start_tbl[5 + chr] + item_dat_tbl[i][1]);
                        }
                    }
                }

            }
        }

    /// <summary>
    /// Copies name one character at a time and expands placeholders. "%P" followed by a digit
    /// becomes ply_name_tbl[digit] when the digit is below 4. "%I" followed by a digit treats the
    /// digit as a party slot, looks up that slot's character number, and uses its name. For
    /// example, "%P0 wins" becomes the first name followed by " wins".
    /// </summary>
    string get_pname_chg(GameLib app, string name)
        {
            System.Text.StringBuilder strbld = new System.Text.StringBuilder();
            string str = string.Empty;
            string s;
            int num = -1;

            // An empty string returns an empty string without entering the loop.
            if (name != string.Empty)
            {
                int end = name.Length;

                for (int i = 0; i < end; i++)
                {
                    s = name.Substring(i, 1);
                    if (s == "%")
                    {
                        i++;
                        // A "%" must be followed by at least one more character, and "%P" or "%I"
                        // must be followed by a digit; otherwise the indexing or int.Parse throws.
                        switch (name[i])
                        {
                            case 'P':   //プレイヤー
                                i++;
                                num = int.Parse(name.Substring(i, 1));
                                // When the digit is 4 or more, s is still "%", so "%P7" becomes a
                                // lone "%" and both the letter and the digit are dropped.
                                if (num < 4)
                                {
                                    s = app.ply_name_tbl[num];
                                }
                                break;
                            case 'I':   //プレイヤー
                                i++;
                                num = int.Parse(name.Substring(i, 1));
                                if (num < app.player_max)
                                {
                                    // scr_hensu[269 + slot] holds the character number for a party
                                    // slot, the same mapping the equipment checks below use. Only
                                    // the slot is range-checked against player_max; the looked-up
                                    // number is not.
                                    num = app.scr_hensu[269 + num];
                                    s = app.ply_name_tbl[num];
                                }
                                break;
                            default:
                                // Moving back one step makes the next loop pass append the
                                // character after "%" as ordinary text. For example, "%X" stays
                                // "%X".
                                i--;
                                break;
                        }
                    }
                    strbld.Append(s);
                }

                str = strbld.ToString();
            }
            return str;
        }   
        
    string get_chr_name(GameLib app, int chr_no)
        {
            // Numbers below 6 are read straight from the player name table. Other numbers come
            // from chr_name_tbl after placeholder expansion, so an entry there can stand for a
            // player name.
            if(chr_no < 6)
            {
                return app.ply_name_tbl[chr_no];
            }

            string chr_name = get_pname_chg(app,chr_name_tbl[chr_no]);

            return chr_name;
        }

    /// <summary>
    /// Decodes the name stored at scr_flg[1352 + chr_no * 20] into ten two-byte slots, with the low
    /// byte first, and appends the matching name_str_tbl entry for each slot. This is the inverse
    /// of name_data_set.
    /// </summary>
    void name_str_set(GameLib app,int chr_no)
        {
            app.ply_name_tbl[chr_no] = string.Empty;
            int i;
            int base_idx = 1352 + chr_no * 10 * 2;

            for (i = 0; i < 10; i++)
            {
                // Slots hold signed bytes, so masking with 0xff turns -1 into 255 before the bytes
                // are combined. The short cast then turns 0xFFFF back into -1, which marks an
                // empty slot.
                short code = (short)((app.scr_flg[base_idx + i * 2] & 0xff) | ((app.scr_flg[base_idx + i * 2 + 1] & 0xff) << 8));
                if (code != -1)
                {
                    app.ply_name_tbl[chr_no] += name_str_tbl[code];
                    // Codes of 67 or more take two slots, so the following slot is skipped. For
                    // example, code 70 in slot 3 appends one entry, and slot 4 is never read.
                    if (code >= 67)
                    {
                        i++;
                    }
                }
            }
        }
    /// <summary>
    /// Encodes name into the same ten two-byte slots that name_str_set reads. It clears all slots
    /// to -1 first, so a shorter name leaves no leftover codes.
    /// </summary>
    void name_data_set(GameLib app, string name,int chr_no)
        {
            int i, j;
            int code = 0;
            int base_idx = 1352 + chr_no * 10 * 2;

            for (i = 0; i < 10; i++)
            {
                app.scr_flg[base_idx + i * 2] = -1;
                app.scr_flg[base_idx + i * 2 + 1] = -1;
            }

            int end = name.Length;
            for (i = 0, j = 0; i < end && j < 10; i++)
            {
                // Each UTF-16 character is looked up on its own, and the first matching index is
                // used. Characters missing from name_str_tbl are dropped and take no slot.
                code = name_str_tbl.IndexOf(name[i].ToString());
                if (code >= 0)
                {
                    app.scr_flg[base_idx + j * 2] = (sbyte)(code & 0xff);
                    app.scr_flg[base_idx + j * 2 + 1] = (sbyte)((code >> 8) & 0xff);
                    j++;
                    // A code of 67 or more uses two slots, and its second slot keeps the -1
                    // written during clearing. Encoding stops once j reaches 10, so a two-slot
                    // code in slot 9 still fits because nothing is written past it.
                    if (code >= 67)
                    {
                        j++;
                    }
                }
            }
        }
/// <summary>
/// Works like get_pname_chg but recognises only "%P". "%I" and any other sequence take the default
/// path and stay literal text.
/// </summary>
string get_quest_setumei_chg(GameLib app, string name)
        {
            System.Text.StringBuilder strbld = new System.Text.StringBuilder();
            string str = string.Empty;
            string s;
            int num = 0;

            if (name != string.Empty)
            {
                int end = name.Length;
                for (int i = 0; i < end; i++)
                {
                    s = name.Substring(i, 1);
                    if (s == "%")
                    {
                        i++;
                        switch (name[i])
                        {
                            case 'P':   //プレイヤー
                                i++;
                                num = int.Parse(name.Substring(i, 1));
                                if (num < 4)
                                {
                                    s = app.ply_name_tbl[num];
                                }
                                break;
                            default:
                                i--;
                                break;
                        }
                    }

                    strbld.Append(s);
                }

                str = strbld.ToString();
            }

            return str;
        }
/// <summary>
/// Uses "&amp;" as the marker. A name is shown only when title_jump is 0, num is at most
/// scr_hensu[KEY_DIR_17], and num is below 4. In every other case the placeholder becomes "？？？".
/// </summary>
string get_tut_pname_chg(GameLib app, string name)
        {
            System.Text.StringBuilder strbld = new System.Text.StringBuilder();
            string str = string.Empty;
            string s;
            int num = 0;

            if (name != string.Empty)
            {
                int end = name.Length;
                for (int i = 0; i < end; i++)
                {
                    s = name.Substring(i, 1);
                    if (s == "&")
                    {
                        i++;
                        // The character after "&" is always consumed. When it is not 'P', num
                        // keeps its earlier value, which is 0 at the start, so "&X" expands as if
                        // it were "&P0" and the X is dropped.
                        if (name[i] == 'P')
                        {
                            i++;
                            num = int.Parse(name.Substring(i, 1));
                        }
                        if (app.title_jump == 0 && num <= app.scr_hensu[KEY_DIR_17])
                        {
                            if (num < 4)
                            {
                                s = app.ply_name_tbl[num];
                            }
                            else
                            {
                                s = "？？？";
                            }
                        }
                        else
                        {
                            s = "？？？";
                        }
                    }

                    strbld.Append(s);
                }
                str = strbld.ToString();
            }

            return str;
        }
void mini_map_draw(GameLib app)
        {
            // This return comes before the countdowns below, so mini_map_wait and
            // mini_map_draw_wait pause while either screenshot timer is running.
            if (screen_shot_timer > 0 || screen_shot_timer2 > 0)
            {
                return;
            }

            int ofx, ofy, map_px, map_py, size_x, size_y;
            int sx_base = app.scr_min_x;
            int sy_base = app.scr_min_y;
            // Counts of 60-unit cells across the scroll area. The smaller of this and the count at
            // map_cel_size is passed on.
            int cel_x = (app.scr_max_x - sx_base) / 60;
            int cel_y = (app.scr_max_y - sy_base) / 60;

            ofx = ofy = 0;
            size_x = cel_x;
            size_y = cel_y;
            if ((app.scr_max_x - app.scr_min_x) / app.map_cel_size < size_x)
            {
                size_x = (app.scr_max_x - app.scr_min_x) / app.map_cel_size;
            }
            if ((app.scr_max_y - app.scr_min_y) / app.map_cel_size < size_y)
            {
                size_y = (app.scr_max_y - app.scr_min_y) / app.map_cel_size;
            }

            if (app.mini_map_wait > 0)
            {
                app.mini_map_wait--;
            }
            if (app.mini_map_draw_wait > 0)
            {
                app.mini_map_draw_wait--;
            }
            // sys_save[65] set to 0 hides the map. Effect drawing or any remaining draw wait also
            // skips it for this frame, though the wait counters above still tick.
            if (app.sys_save[65] == 0 || app.efe_draw_flg != 0 || app.mini_map_draw_wait > 0)
            {
                return;
            }

            // Negating the screen offsets puts the map at the visible top-left corner when the
            // screen is shifted.
            map_px = -screen_ofx;
            map_py = -screen_ofy;
            mini_map_write(app, app.map_rewrite_flg, sx_base, sy_base, size_x, size_y, map_px, map_py, ofx, ofy);
            if (app.map_size_x != 0 && shared_data.all_img[57] != -1)
            {
                // The KEY_DIR_20 request covers an 80×80 area at the map's origin. It is made
                // under the same condition mini_map_write checks before drawing.
                sys_key_req(KEY_DIR_20, 0 - screen_ofx, 0 - screen_ofy, 80, 80, 1, 2);
            }
        }
/// <summary>
/// Draws green rectangles for active warp points and for event characters whose type is
/// KEY_DIR_SC_UP, clipped to the mini-map window [sx, sx + size_x) × [sy, sy + size_y). Callers
/// pass 0 for map_px and map_py and supply the on-screen origin through ofx and ofy.
/// </summary>
void mini_map_parts_set(GameLib app, int sx, int sy, int size_x, int size_y, int map_px, int map_py, int ofx, int ofy)
        {
            int i;
            int px, py, scx, scy, a;
            int col;
            int map_size_x = 4;


            for (i = 0; i < app.worp_chr_cnt; i++)
            {
                if (app.worp_flg[i] == 0) continue;
                // World positions become mini-map pixels at 4 per cell. With map_cel_size 60, x =
                // 130 gives 130 / 60 * 4 = 8, and the remainder check below raises it to 9.
                px = app.worp_x[i] / app.map_cel_size * map_size_x;
                py = app.worp_y[i] / app.map_cel_size * map_size_x;
                // Only warp positions are rounded up when they are off a cell boundary; event
                // characters further down are not.
                if (app.worp_x[i] % app.map_cel_size != 0) px++;
                if (app.worp_y[i] % app.map_cel_size != 0) py++;
                scx = app.worp_atr_size_x[i] / app.map_cel_size * map_size_x;
                scy = app.worp_atr_size_y[i] / app.map_cel_size * map_size_x;
                // Rectangles whose right edge only touches sx pass this test. For example, px = 2,
                // scx = 3, sx = 5 is kept, and clipping then leaves a width of 0.
                if (px + scx < sx || px >= sx + size_x || py + scy < sy || py >= sy + size_y) continue;
                // Only one side per axis is trimmed. A rectangle that sticks out on both the left
                // and the right has only its left part removed.
                if (px < sx)
                {
                    a = sx - px;
                    px += a;
                    scx -= a;
                }
                else if (px + scx > sx + size_x)
                {
                    a = (px + scx) - (sx + size_x);
                    scx -= a;
                }
                if (py < sy)
                {
                    a = sy - py;
                    py += a;
                    scy -= a;
                }
                else if (py + scy > sy + size_y)
                {
                    a = (py + scy) - (sy + size_y);
                    scy -= a;
                }
                // Converts window coordinates to screen coordinates by subtracting the window
                // origin and adding the on-screen origin.
                px = px - sx + ofx;
                py = py - sy + ofy;

                col = 0x00ff00;
                __setColor(app, col);
                _fillRect(px, py, scx, scy);
            }
            for (i = 0; i < app.eveChrCnt; i++)
            {
                if (app.gchr_flg[i] == 0 || app.gchr_char_type[i] != KEY_DIR_SC_UP) continue;
                px = app.gchr_x[i] / app.map_cel_size * map_size_x;
                py = app.gchr_y[i] / app.map_cel_size * map_size_x;
                scx = app.gchr_atr_size_x[i] / app.map_cel_size * map_size_x;
                scy = app.gchr_atr_size_y[i] / app.map_cel_size * map_size_x;
                if (px + scx < sx || px >= sx + size_x || py + scy < sy || py >= sy + size_y) continue;
                if (px < sx)
                {
                    a = sx - px;
                    px += a;
                    scx -= a;
                }
                else if (px + scx > sx + size_x)
                {
                    a = (px + scx) - (sx + size_x);
                    scx -= a;
                }
                if (py < sy)
                {
                    a = sy - py;
                    py += a;
                    scy -= a;
                }
                else if (py + scy > sy + size_y)
                {
                    a = (py + scy) - (sy + size_y);
                    scy -= a;
                }
                px = px - sx + ofx;
                py = py - sy + ofy;

                col = 0x00ff00;
                __setColor(app, col);
                _fillRect(px, py, scx, scy);
            }
        }
/// <summary>
/// Draws image 57 as the mini-map in one of two layouts set by sys_save[65]. Value 2 shows the
/// whole map from the scroll origin; any other value shows a window that follows character
/// v2_scr_chr. In both layouts it then draws the markers and a blinking square for that character.
/// </summary>
void mini_map_write(GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, int map_px, int map_py, int ofx, int ofy)
        {
           
            int spx, spy, sxofs, syofs, l, r, c, u, d, hflip;
            int chr_px, chr_py, scx, scy;
            int mcol;
            int cp_sx, cp_sy, cp_mx, cp_my;
            int[] cpi = new int[2];
            int px, py, size_x, size_y;
            int map_size_x = 4;

            if (app.map_size_x == 0 || shared_data.all_img[57] == -1)
            {
                return;
            }

            // spx and spy are the cell indices of the scroll origin, and sxofs and syofs are the
            // remainders within the cell. A remainder converts to mini-map pixels as sxofs / (60 /
            // 4), which is sxofs / 15.
            spx = sx_base / app.map_cel_size;
            spy = sy_base / app.map_cel_size;
            sxofs = sx_base % app.map_cel_size;
            syofs = sy_base % app.map_cel_size;

            px = (app.scr_max_x-app.scr_min_x)/60; 
            py = (app.scr_max_y-app.scr_min_y)/60; 

            size_x = px;
            size_y = py;
            // The full layout shortens the size so that the cells drawn do not go past scr_max_x
            // or scr_max_y.
            if (app.sys_save[65] == 2)
            {
                // full
                if (spx + size_x > app.scr_max_x/app.map_cel_size)
                {
                    size_x = app.scr_max_x/app.map_cel_size - spx;
                }
                if (spy + size_y > app.scr_max_y/app.map_cel_size)
                {
                    size_y = app.scr_max_y/app.map_cel_size - spy;
                }
                // The source rectangle is half the mini-map pixel values the markers use. The
                // image is therefore read at 2 pixels per cell, while markers are placed at 4.
                SprReqSub(shared_data.all_img[57],
                        map_px + ofx * map_size_x, map_py + ofy * map_size_x,
                        (spx * map_size_x + sxofs / (60 / map_size_x)) / 2, (spy * map_size_x + syofs / (60 / map_size_x)) / 2,/*マップの参照座標*/
                        (size_x * map_size_x) / 2, (size_y * map_size_x) / 2,
                        0, 0, 100 * 2, 100 * 2, 0, -1, 0, 65, 100);
                mini_map_parts_set(app, spx * map_size_x + sxofs / (60 / map_size_x),
                        spy * map_size_x + syofs / (60 / map_size_x),
                        size_x * map_size_x, size_y * map_size_x, 0, 0, map_px + ofx * map_size_x, map_py + ofy * map_size_x);
                // The marker alternates color every 8 ticks of sysTim. Ticks 0 to 7 draw it in
                // color, and ticks 8 to 15 draw it white.
                if ((app.sysTim / 8 & 1) == 0)
                {
                    __setColor(app, 0xff432e);
                }
                else
                {
                    __setColor(app, 0xffffff);
                }
                // The offset is taken in half-cell steps. With map_cel_size 60, an offset of 95
                // gives 95 / 30 = 3, then 3 * 4 / 2 = 6 pixels.
                _fillRect(map_px + ofx * map_size_x + (app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * (map_size_x) / 2,
                          map_py + ofy * map_size_x + (app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * (map_size_x) / 2, map_size_x, map_size_x);
            }
            else
            {
                //裏画面(渡し)マップ
                size_x = (screen_width + 59) / 60 * 2 * map_size_x;
                // The window covers twice the screen size, rounded up to whole 60-unit cells, at 4
                // pixels per cell. A width of 960 gives 1019 / 60 = 16, then 16 * 2 * 4 = 128
                // pixels.
                size_y = (screen_height + 59) / 60 * 2 * map_size_x;

                // With the values mini_map_draw passes, map_px + screen_ofx is 0. That leaves the
                // character's mini-map pixel position measured from sx_base.
                chr_px = map_px + screen_ofx + ofx * map_size_x + (app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size * map_size_x + (app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size / (60 / map_size_x);
                chr_py = map_py + screen_ofy + ofy * map_size_x + (app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size * map_size_x + (app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size / (60 / map_size_x);
                // Subtracting half the window width centres the window on the character; for a
                // width of 960 that is 64 pixels.
                chr_px -= (screen_width + 59 ) / 60 * map_size_x;
                chr_py -= (screen_height + 59) / 60 * map_size_x;
                // Keeps the window inside the right and bottom edges of the map. The clamps to 0
                // run afterwards, so on a map narrower than the window the left and top edges take
                // priority.
                if (chr_px + ((screen_width + 59 ) / 60 * 2 * map_size_x) > (app.scr_max_x - sx_base) / app.map_cel_size*map_size_x)
                {
                    chr_px = (app.scr_max_x - sx_base) / app.map_cel_size*map_size_x - ((screen_width + 59 ) / 60 * 2 * map_size_x);
                }
                if (chr_py + ((screen_height + 59) / 60 * 2 * map_size_x) > (app.scr_max_y - sy_base) / app.map_cel_size*map_size_x)
                {
                    chr_py = (app.scr_max_y - sy_base) / app.map_cel_size*map_size_x - ((screen_height + 59) / 60 * 2 * map_size_x);
                }

                if (chr_px < 0)
                {
                     chr_px = 0;
                }
                if (chr_py < 0)
                {
                    chr_py = 0;
                }

                // The window can never be larger than the map itself.
                if (size_x > (app.scr_max_x-app.scr_min_x) / app.map_cel_size * map_size_x)
                {
                    size_x = (app.scr_max_x-app.scr_min_x) / app.map_cel_size * map_size_x;
                }
                if (size_y > (app.scr_max_y-app.scr_min_y) / app.map_cel_size * map_size_x)
                {
                    size_y = (app.scr_max_y-app.scr_min_y) / app.map_cel_size * map_size_x;
                }

                SprReqSub(shared_data.all_img[57],
                        map_px, map_py,
                         (spx * map_size_x + sxofs / (60 / map_size_x) + chr_px) / 2, (spy * map_size_x + syofs / (60 / map_size_x) + chr_py) / 2,/*マップの参照座標*/
                       size_x / 2, size_y / 2,
                        0, 0, 100 * 2, 100 * 2, 0, -1, 0, 75, 100);
                // The markers use the same window origin and size as the image, so they stay lined
                // up with it.
                mini_map_parts_set(app, spx * map_size_x + sxofs / (60 / map_size_x) + chr_px,
                        spy * map_size_x + syofs / (60 / map_size_x) + chr_py,
                        size_x, size_y, 0, 0, map_px, map_py);

                if ((app.sysTim / 8 & 1) == 0)
                {
                    __setColor(app, 0x1010e0);
                }
                else
                {
                    __setColor(app, 0xffffff);
                }
                // Subtracting chr_px places the blinking square where the character sits inside
                // the scrolled window.
                _fillRect(map_px - chr_px + (app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * (map_size_x) / 2,
                          map_py - chr_py + (app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * (map_size_x) / 2, map_size_x, map_size_x);
            }
        }
void mini_map_point_set(GameLib app, int x, int y, int size_x, int size_y, int mode)
        {
            int i;
            int col;
        }
/// <summary>
/// Draws num dashes, each ofs further left, starting at x. Mode 0 selects the half-width dash and
/// mode 1 the full-width one; for example, num 3, x 100, ofs 10 draws them at 100, 90 and 80.
/// </summary>
void minus_draw_str(GameLib app, int x, int y, int num, int mode, int type, int ofs)
        {
            int i;
            string[] hantei_name = {
                        "-",
                        "－"
            };
            for (i = 0; i < num; i++)
            {
                drawString_sub(app, hantei_name[mode], x - i * ofs, y, type);
            }
        }
    int st_icon_draw_num_get(GameLib app, int stat, int mode)
        {
            int ret_num = 0;

            // In mode 0, each of the four masks adds at most one to the count, however many of its
            // bits are set.
            if (mode == 0)
            {
                if ((stat & KEY_DIR_3) != 0)
                {
                    ret_num++;
                }
                if ((stat & KEY_DIR_20) != 0)
                {
                    ret_num++;
                }
                if ((stat & 68) != 0)
                {
                    ret_num++;
                }
                if ((stat & 136) != 0)
                {
                    ret_num++;
                }
            }
            else
            {
                // In any other mode, the count is the number of stat_darw_list masks that share at
                // least one bit with stat.
                for (int i = 0; i < stat_darw_list.Length; i++)
                {
                    if ((stat & stat_darw_list[i]) != 0)
                    {
                        ret_num++;
                    }
                }
            }
            return ret_num;
        }

    int st_icon_draw_num_get_ex(GameLib app, int idx)
        {
            int ret_num = 0;

            // Reads the three battle flag words for slot idx. Each test adds at most one icon, so
            // the result is between 0 and 10. Some icons combine masks from more than one word.
            if ((app.btl_chr_flg[idx] & 8192) != 0 || (app.btl_chr_flg2[idx] & 81920) != 0 || (app.btl_chr_flg3[idx] & 32768) != 0)
            {
                ret_num++;
            }
            if ((app.btl_chr_flg2[idx] & 32896) != 0)
            {
                ret_num++;
            }
            if ((app.btl_chr_flg2[idx] & 8) != 0)
            {
                ret_num++;
            }
            if ((app.btl_chr_flg2[idx] & KEY_DIR_2) != 0)
            {
                ret_num++;
            }
            if ((app.btl_chr_flg3[idx] & 67108864) != 0)
            {
                ret_num++;
            }
            if ((app.btl_chr_flg3[idx] & 134217728) != 0)
            {
                ret_num++;
            }
            if ((app.btl_chr_flg[idx] & 33554432) != 0 || (app.btl_chr_flg3[idx] & KEY_DIR_6) != 0)
            {
                ret_num++;
            }
            if ((app.btl_chr_flg3[idx] & SYS_KEY_BUTTON_MOVE_END) != 0)
            {
                ret_num++;
            }
            if ((app.btl_chr_flg3[idx] & 2048) != 0)
            {
                ret_num++;
            }
            if ((app.btl_chr_flg3[idx] & 58720256) != 0)
            {
                ret_num++;
            }
            return ret_num;
        }

    //所持アイテムの中から指定アイテムを捜してindexを返す
    int have_item_list_idx_get(GameLib app, int item_idx)
        {
            // Only the first have_item_list_max entries are searched, so the result refers to
            // whatever list was built most recently. The first match wins.
            int i;
            int ret_val = -1;

            for (i = 0; i < app.have_item_list_max; i++)
            {
                if (app.have_item_list[i] == item_idx)
                {
                    ret_val = i;
                    break;
                }
            }
            return ret_val;
        }

    // [02/24]アイテムを　すべてのキャラクターが　装備してるかチェック
    // mode0 プレイヤー返還者のみ  1 NPC含むパーティ
    // dst 同時装着できる個数
    // ret -1エラー 0以上 装備人数
    int all_chr_soubi_chk(GameLib app, int item_no, int mode)
        {
            int i, dst;
            int ret_num = 0;

            if (mode == 0)
            {
                // Mode 0 counts over player_num_get slots; any other mode counts over btl_ply_max
                // slots. The result is the sum of chr_soubi_chk over those slots.
                dst = player_num_get(app);
            }
            else
            {
                dst = app.btl_ply_max;
            }

            for (i = 0; i < dst; i++)
            {
                ret_num += chr_soubi_chk(app, i, item_no);
            }

            return ret_num;
        }

    int ace_soubi_chk(GameLib app, int idx, int item_no)
        {
            int ret_num = 0;

            // Counts how many of six equipment tables, each indexed by the character number in
            // party slot idx, hold item_no, so the result is 0 to 6. In battle, slots at or beyond
            // btl_ply_max return 0.
            if (!app.battle_flg || idx < app.btl_ply_max)
            {	// [12/20]バグ処理
                if (app.scr_hensu[530 + app.scr_hensu[269 + idx]] == item_no)
                {
                    ret_num++;
                }
                if (app.scr_hensu[466 + app.scr_hensu[269 + idx]] == item_no)
                {
                    ret_num++;
                }
                if (app.scr_hensu[594 + app.scr_hensu[269 + idx]] == item_no)
                {
                    ret_num++;
                }

                if (app.scr_hensu[1219 + app.scr_hensu[269 + idx]] == item_no)
                {
                    ret_num++;
                }
                if (app.scr_hensu[1227 + app.scr_hensu[269 + idx]] == item_no)
                {
                    ret_num++;
                }
                if (app.scr_hensu[1235 + app.scr_hensu[269 + idx]] == item_no)
                {
                    ret_num++;
                }
            }

            return ret_num;
        }

    int ring_soubi_ok_chk(GameLib app, int chr_idx, int soubi_idx, int soubi_item)
        {
            // Returns 1 when the item can go in the slot, 0 when the weapon's type for that slot
            // differs from the item's, and -1 when the weapon's value for the slot is below the
            // item's requirement. Item 9999 and items whose column 0 is not 8 always return 1.
            int ret_val = 1;
            int i, j;
            int wep_idx = app.scr_hensu[269 + chr_idx];

            if (soubi_item != 9999 && item_dat_tbl[soubi_item][0] == 8)
            {
                // Slot 0 skips the type check. Other slots compare the weapon's parameter 10 +
                // soubi_idx, minus KEY_DIR_13, with column 1 of the item.
                if (soubi_idx != 0 && get_wep_param(app, app.scr_hensu[1694 + wep_idx], 10 + soubi_idx)
                        - KEY_DIR_13 != item_dat_tbl[soubi_item][1])
                {
                    ret_val = 0;
                }

                if (ret_val == 1)
                {
                    // With j fixed at 1, this loop runs exactly once. It reads row soubi_item -
                    // 358 of ace_use_skill_type_tbl; item 360, for example, reads row 2.
                    for (i = 0, j = 1; i < j; i++)
                    {
                        if (get_wep_param(app, app.scr_hensu[1694 + wep_idx], 2 + soubi_idx) < ace_use_skill_type_tbl[soubi_item - 1 - 357][(i * 3) + 1])
                        {
                            ret_val = -1;
                            break;
                        }
                    }

                }
            }

            return ret_val;
        }

    /// <summary>
    /// Walks the 30 message slots. Column 0 holds the x position, and 9999 there marks a free slot.
    /// Column 1 is y, column 2 the text index, column 3 the colour index, column 4 style bits,
    /// column 5 the start delay, column 6 the frames left, column 7 the starting frame count, and
    /// column 8 the font size. Both countdowns stop while rireki_disp_flg is nonzero.
    /// </summary>
    void top_msg_draw(GameLib app)
        {
            // Resets the key counters on every call; they are set to 300 again when a message
            // expires.
            app.not_key_zero_cnt_time = 3;
            app.key_zero_cnt_time = 0;

            app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;

            for (int i = 0; i < 30; i++)
            {
                if (app.top_msg_tbl[i][0] == 9999) continue;
                // 出現待ちメッセージ
                if (app.top_msg_tbl[i][5] > 0)
                {
                    if (app.rireki_disp_flg == 0)
                        app.top_msg_tbl[i][5]--;
                    continue;
                }
                // 表示元メッセージ
                if (app.top_msg_tbl[i][6] > 0)
                {
                    int uv;
                    int color_type;
                    int ct;
                    int r, g, b;
                    int gray;
                    int w;

                    color_type = 4;
                    setHutiColor(app, 0);
                    // Bit 2 of column 4 changes the colour type from 4 to 0, and bit 1 adds 1 to
                    // it.
                    if ((app.top_msg_tbl[i][4] & 2) != 0)
                    {
                        color_type = 0;
                    }

                    if ((app.top_msg_tbl[i][4] & 1) == 1)
                    {
                        color_type |= 1;
                        setHutiColor(app, 0);
                    }
                    gray = 96;
                    // Fades in over the first frames and out over the last ones. With column 7 at
                    // 100, frames left of 100 to 98 give 33% colour, 97 to 95 give 66%, and 94
                    // give full colour. Near the end, 3 or fewer frames left give 33% and 6 or
                    // fewer give 66%.
                    if (((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3) == 0 || app.top_msg_tbl[i][6] <= 3)
                    {
                        r = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 16) & 0xff) * 33 / 100;
                        g = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 8) & 0xff) * 33 / 100;
                        b = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 0) & 0xff) * 33 / 100;
                        __setColor(app, (r << 16) | (g << 8) | b);
                        gray = 31;
                    }
                    else if (((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3) == 1 || app.top_msg_tbl[i][6] <= 6)
                    {
                        r = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 16) & 0xff) * 66 / 100;
                        g = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 8) & 0xff) * 66 / 100;
                        b = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 0) & 0xff) * 66 / 100;
                        __setColor(app, (r << 16) | (g << 8) | b);
                        gray = 63;
                    }
                    else
                    {
                        __setColor(app, top_msg_col_tbl[app.top_msg_tbl[i][3]]);
                    }

                    // The backing band's alpha follows the fade (31, 63 or 96). Its height grows
                    // with the font: font size 40 gives 44 + 8 = 52.
                    if (app.scr_flg[179] == 1)
                    {
                        int tx, tw;
                        int h;

                        tx = 0;
                        tw = 960;
                        h = 44;
                        if (screen_ofx != 0)
                        {
                            tx = -screen_ofx;
                            tw = screen_width;
                        }

                        if (app.top_msg_tbl[i][8] != 0)
                        {
                            h += app.top_msg_tbl[i][8] - 32;
                        }
                        fillRectRGB(tx, app.top_msg_tbl[i][1] - 4, tw, h, (gray & 0xff) << 24, 0, 1);
                    }
                    if (app.top_msg_tbl[i][8] == 0)
                    {
                        setFont(0, 32);
                    }
                    else
                    {
                        setFont(0, app.top_msg_tbl[i][8]);
                    }
                    drawString_sub(app, get_pname_chg(app, app.top_msg[app.top_msg_tbl[i][2]]), app.top_msg_tbl[i][0], app.top_msg_tbl[i][1], color_type);
                    // The font is set back to size 24 so that later drawing is not affected by
                    // this message's size.
                    setFont(0, 24);

                    if (app.rireki_disp_flg == 0)
                        app.top_msg_tbl[i][6]--;
                }

                // メッセージ リセット(消去)
                if (app.top_msg_tbl[i][6] == 0 )
                {
                    app.keep_scr_name = string.Empty;
                    /* 保存を履歴downへ変更 */
                    app.save_now_scr_msg[0] = string.Empty;
                    // The history text is taken from top_msg[i], using the slot's own index, and
                    // that same entry is cleared below.
                    app.save_now_scr_msg[1] = get_pname_chg(app, app.top_msg[i]);
                    for (int j = 2; j < 4; j++)
                    {
                        app.save_now_scr_msg[j] = string.Empty;
                    }
                    msg_rireki_set(app);
                    app.not_key_zero_cnt_time = 300;
                    app.key_zero_cnt_time = 0;

                    app.top_msg_tbl[i][0] = 9999;
                    app.top_msg[i] = string.Empty;
                    // Writing 9999 into column 0 frees the slot for reuse, and the active-message
                    // count drops by one.
                    app.top_msg_tbl_cnt--;
                }
            }
        }
}
