/*
 * Runs the on-screen map-name banner and the bookkeeping tied to it. map_name_ctrl steps the
 * banner through slide-in, hold and slide-out phases once per call, and map_name_draw paints its
 * bars and text with a floor suffix. Other members load up to three monster images into slots 14
 * to 16 for a map, keep a packed list of owned item numbers in scr_hensu[1302..1637], and build
 * per-category item lists. Update_Counter clamps play counters and passes them to trophy_data_chk,
 * which turns some of them into levels in scr_flg. The trppy_data_ana_ach_* fields carry state
 * from the init and req calls to the analytics and achievement calls that follow.
 */
using System;
using System.Runtime;
using System.Security;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public partial class gameSystem {
/// <summary>
/// Phase machine kept in map_name_pha: 1 slides in, 2 holds, 3 slides out, 0 is idle. map_name_cnt
/// counts down through all three phases and decides each hand-off, so whoever starts the banner
/// must set pha, cnt, x and the color fields together.
/// </summary>
void map_name_ctrl(GameLib app) {
    if (app.map_name_pha != 0 && app.eveChrCnt > 0) {
        // scr_flg[71] is used up before map_name_wait, and while either one is above zero nothing
        // moves or draws.
        if (app.scr_flg[71] > 0) {
            app.scr_flg[71]--;
        } else if (app.map_name_wait > 0) {
            app.map_name_wait--;
        } else {
            if (app.map_name_pha == 1) {
                // When slide-in ends, x snaps to its target, color is set to white,
                // map_disp_col_time is set to 14 and alpha to 100. This way the hold phase always
                // draws the full, unspread text.
                if (app.map_name_cnt < KEY_DIR_20) {
                    app.map_name_x = app.map_name_pos_x;
                    app.map_name_pha = 2;
                    app.map_disp_col = 0xFFFFFF;
                    app.map_disp_col_time = 14;
                    app.map_name_alpha = 100;
                } else {
                    // x grows by KEY_DIR_16 per frame but never passes map_name_pos_x, so a short
                    // slide stops exactly on target.
                    app.map_name_x += KEY_DIR_16;
                    if (app.map_name_x > app.map_name_pos_x) {
                        app.map_name_x = app.map_name_pos_x;
                    }
                    app.map_name_cnt--;
                    int c, b, a;
                    // The same grey level, KEY_DIR_4 times map_disp_col_time, goes into all three
                    // color bytes. One copy is shifted by KEY_DIR_2, one by 8, and one is not
                    // shifted, so the text brightens as the time rises.
                    c = b = a = KEY_DIR_4 * app.map_disp_col_time;
                    app.map_disp_col = (a << KEY_DIR_2) | (b << 8) | c;
                    app.map_disp_col_time++;
                    // Alpha rises by 10 per frame and is capped at 100. From 0 it reaches full
                    // after 10 frames.
                    app.map_name_alpha += 10;
                    if (app.map_name_alpha > 100) {
                        app.map_name_alpha = 100;
                    }
                }
            } else if (app.map_name_pha == 2) {
                // The hold phase only counts down. Slide-out starts once cnt drops below 14.
                if (app.map_name_cnt < 14) {
                    app.map_name_pha = 3;
                } else {
                    app.map_name_cnt--;
                }
            } else if(app.map_name_pha == 3) {
                // A negative cnt ends the banner: the phase goes to 0 and the color goes back to
                // black, so the draw call below is skipped.
                if (app.map_name_cnt < 0) {
                    app.map_name_pha = 0;
                    app.map_disp_col = 0x000000;
                } else {
                    app.map_name_x -= KEY_DIR_16;
                    app.map_name_cnt--;
                    int c, b, a;
                    c = b = a = KEY_DIR_4 * app.map_disp_col_time;
                    app.map_disp_col = (a << KEY_DIR_2) | (b << 8) | c;
                    app.map_disp_col_time--;
                    // Alpha drops only in the final frames, once cnt is below 10, by 10 per frame
                    // and floored at 0.
                    if (app.map_name_cnt < 10) {
                        app.map_name_alpha -= 10;
                        if (app.map_name_alpha < 0) {
                            app.map_name_alpha = 0;
                        }
                    }
                }
            }
            // map_name_draw is called only while a phase is still active after this frame's
            // update, and map_rewrite_flg is raised alongside it.
            if (app.map_name_pha != 0) {
                map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y);
                app.map_rewrite_flg = 1;
            }
        }
    }
}
void map_name_draw(GameLib app, int idx, int x, int x2, int y) {
    if (screen_shot_timer > 0 || screen_shot_timer2 > 0) {
        return;
    }
    // all_kaifuku_chk is a one-shot: it is cleared on the first draw, and all_ply_kaifuku runs
    // only if that draw's idx equals KEY_DIR_24.
    if (all_kaifuku_chk == 1) {
        all_kaifuku_chk = 0;
        if (idx == KEY_DIR_24) {
            all_ply_kaifuku(app);
        }
    }
    __setColor(app, 0xFFFFFF);
    fillRectRGB(480 - (x >> 1), y + 0, x >> 1, 2, 0xFFFFFF | ((255 * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
    fillRectRGB(480         , y + 0, x >> 1, 2, 0xFFFFFF | ((255 * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
    fillRectRGB(480 - (x >> 1), y + KEY_DIR_18 + 4, x >> 1, 2, 0xFFFFFF | ((255 * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
    fillRectRGB(480         , y + KEY_DIR_18 + 4, x >> 1, 2, 0xFFFFFF | ((255 * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
    __setColor(app, 0x000000);
    fillRectRGB(480 - (x >> 1), y + 2, x >> 1, 2, 0x000000 | ((255 * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
    fillRectRGB(480         , y + 2, x >> 1, 2, 0x000000 | ((255 * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
    fillRectRGB(480 - (x >> 1), y + KEY_DIR_18 + 2 + 4, x >> 1, 2, 0x000000 | ((255 * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
    fillRectRGB(480         , y + KEY_DIR_18 + 2 + 4, x >> 1, 2, 0x000000 | ((255 * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);

    // The bars are drawn on every call, but the text appears only while map_name_cnt is at least
    // 1.
    if (app.map_name_cnt >= 1) {
        int map_disp_tbl_idx = 0;
        // A floor suffix is used only when map_name_floor_flg is not negative and the area index
        // from map_stop_area_chk for the player's position falls inside that row of map_floor_tbl.
        if (app.map_name_floor_flg >= 0 && map_floor_tbl[app.map_name_floor_flg].Length > map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx])) {
            map_disp_tbl_idx = 1;
        }
        var tmp = quest_map_str[idx];

        if (map_disp_tbl_idx != 0) {
            int j = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            if (j < map_floor_tbl[app.map_name_floor_flg].Length) {
                // Floor values: -99 and 99 each add a fixed suffix. Any other negative value adds
                // a basement prefix with its absolute value. Any other value adds its number and a
                // floor word. For example, -3 adds the basement word, the string get_str_large_num
                // makes from 3, and the floor word.
                if (map_floor_tbl[app.map_name_floor_flg][j] < 0) {
                    if (map_floor_tbl[app.map_name_floor_flg][j] == -99) {
                        tmp = quest_map_str[idx] + "最下層";
                    } else {
                        tmp = quest_map_str[idx] + "地下" + get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][j] * -1, 1) + "階";
                    }
                } else if (map_floor_tbl[app.map_name_floor_flg][j] == 99) {
                    tmp = quest_map_str[idx] + "最上階";
                } else {
                    tmp = quest_map_str[idx] + get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][j], 1) + "階";
                }
            }
        }
        __setColor(app, app.map_disp_col);
        setHutiColor(app, 0);

        // While map_disp_col_time is below 14, each letter is placed at its final offset from 480
        // scaled by time/14, so the text spreads out from the center. Letters are drawn in pairs
        // from both ends, and an odd middle letter sits at 480. For example, with length 5 and
        // time 7, letter i sits at 480 + (i*KEY_DIR_10 - 4*KEY_DIR_SC_UP)*7/14.
        if (app.map_disp_col_time < 14) {
            int l = tmp.Length;
            for (int i = 0; i < l >> 1; i++) {
                string ch = tmp.Substring(i, 1);
                drawString_sub(app, ch, 480 + (i * KEY_DIR_10 - (l - 1) * KEY_DIR_SC_UP) * app.map_disp_col_time / 14, 234, 5);
                ch = tmp.Substring(l - i - 1, 1);
                drawString_sub(app, ch, 480 + ((l - i - 1) * KEY_DIR_10 - (l - 1) * KEY_DIR_SC_UP) * app.map_disp_col_time / 14, 234, 5);
            }
            if ((l & 1) != 0) {
                string ch = tmp.Substring(l >> 1, 1);
                drawString_sub(app, ch, 480, 234, 5);
            }
        } else {
            drawString_sub(app, tmp, 480, 234, 5);
        }
    }
}
/// <summary>
/// Releases the image slots used for the map, including slots 14 to 16 that the monster loaders
/// fill.
/// </summary>
void map_chr_img_free(GameLib app) {
    image_delete(app, 0                      );
    image_delete(app, KEY_DIR_SC_UP          );
    image_delete(app, KEY_DIR_SC_DN          );
    image_delete(app, 14                     );
    image_delete(app, 14 + 1                 );
    image_delete(app, 14 + 2                 );
}
/// <summary>
/// Same as map_chr_img_set, except it does not load slots 0 and KEY_DIR_SC_UP and it stops when
/// map_num is outside map_mon_png_tbl. A map row is read as up to six triplets (image number, value
/// copied to map_mon_put_dat[n][1], palette selector), ending at -1. At most three distinct image
/// and palette pairs get a slot.
/// </summary>
void map_chr_img_set2(GameLib app, int map_num) {
    int i;
    // 9999 marks an unused entry in both map_mon_put_dat and map_mon_use_img.
    for (i = 0; i < 6; i++) {
        app.map_mon_put_dat[i][0] = 9999;
    }
    for (i = 0; i < 3; i++) {
        app.map_mon_use_img[i] = 9999;
    }
    // j steps by 3 while j/3 < 6, so j takes the values 0, 3, ..., 15: one value per triplet, six
    // in all.
    for (int j = 0; j / 3 < 6; j += 3) {
        if (map_num >= map_mon_png_tbl.Length) {
            break;
        }
        if (map_mon_png_tbl[map_num][j] == -1) {
            break;
        }
        int paletsu = 9999 + map_mon_png_tbl[map_num][j];
        int palNo = map_mon_png_tbl[map_num][j + 2];
        // palIdx is 0 for KEY_ALL_WORK_IDX and palNo+1 otherwise. The slot key is image |
        // palIdx<<8, so one image with two palettes needs two slots. For example, image 5 with
        // palNo 2 gives 5 | 3<<8 = 773.
        int palIdx;
        if (palNo == KEY_ALL_WORK_IDX) {
            palIdx = 0;
        } else {
            palIdx = palNo + 1;
        }
        // Slots fill in order and are never emptied during the call, so any slot with a matching
        // key comes before the first empty one. Stopping at whichever comes first either reuses
        // the match or takes the empty slot.
        for (i = 0; i < 3; i++) {
            if (app.map_mon_use_img[i] == 9999 || app.map_mon_use_img[i] == (map_mon_png_tbl[map_num][j] | (palIdx << 8))) {
                break;
            }
        }
        // All three slots hold other keys, so this entry and all later ones are left unset (9999).
        if (i < 3) {
            // paletsu-9999 is the image number. Images below KEY_DIR_12 use image +
            // palNo*KEY_DIR_2. Images below KEY_DIR_15 ask bos_pal_num_get, and a -1 result falls
            // back to KEY_ALL_WORK_IDX. All higher images use KEY_ALL_WORK_IDX.
            if (palNo != KEY_ALL_WORK_IDX) {
                if (map_mon_png_tbl[map_num][j] < KEY_DIR_12) {
                    palNo = 0 + (paletsu - 9999) + palNo * KEY_DIR_2;
                } else if (map_mon_png_tbl[map_num][j] < KEY_DIR_15) {
                    palNo = bos_pal_num_get(app, map_mon_png_tbl[map_num][j] - KEY_DIR_12, palNo);
                    if (palNo == -1) {
                        palNo = KEY_ALL_WORK_IDX;
                    }
                } else {
                    palNo = KEY_ALL_WORK_IDX;
                }
            }
            // The image is loaded only into a newly claimed slot. A reused slot keeps what it
            // already holds.
            if (app.map_mon_use_img[i] == 9999) {
                image_ptn_set_name(app, "set", 14 + i, null, -1, paletsu, palNo);
                app.map_mon_use_img[i] = (short)(map_mon_png_tbl[map_num][j] | (palIdx << 8));
            }
            // The entry's slot and its second triplet value are stored even when the slot is
            // shared with an earlier entry.
            app.map_mon_put_dat[j / 3][0] = (short)(14 + i);
            app.map_mon_put_dat[j / 3][1] = map_mon_png_tbl[map_num][j + 1];
            // The slot's pattern entry is size-only: fields 2 and 3 come from get_mon_image_size
            // and the rest are zero. It is rewritten with the same values on reuse.
            app.map_mon_pat_tbl[i][0] = 0;
            app.map_mon_pat_tbl[i][1] = 0;
            app.map_mon_pat_tbl[i][2] = (short)get_mon_image_size(paletsu - 9999, 0);
            app.map_mon_pat_tbl[i][3] = (short)get_mon_image_size(paletsu - 9999, 1);
            app.map_mon_pat_tbl[i][4] = 0;
            app.map_mon_pat_tbl[i][5] = 0;
        } else {
            break;
        }
    }
}
/// <summary>
/// Loads "set" into slot 0 and "set1" into KEY_DIR_SC_UP, then fills monster slots as
/// map_chr_img_set2 does. It has no check on map_num against the table length.
/// </summary>
void map_chr_img_set(GameLib app, int map_num) {
    int i;
    image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
    image_ptn_set_name_png(app, "set1", KEY_DIR_SC_UP, null, -1, KEY_DIR_6, KEY_ALL_WORK_IDX);
    for (i = 0; i < 6; i++) {
        app.map_mon_put_dat[i][0] = 9999;
    }
    for (i = 0; i < 3; i++) {
        app.map_mon_use_img[i] = 9999;
    }
    for (int j = 0; j / 3 < 6; j += 3) {
        if (map_mon_png_tbl[map_num][j] == -1) {
            break;
        }
        int paletsu = 9999 + map_mon_png_tbl[map_num][j];
        int palNo = map_mon_png_tbl[map_num][j + 2];
        int palIdx;
        if (palNo == KEY_ALL_WORK_IDX) {
            palIdx = 0;
        } else {
            palIdx = palNo + 1;
        }
        for (i = 0; i < 3; i++) {
            if (app.map_mon_use_img[i] == 9999 || app.map_mon_use_img[i] == (map_mon_png_tbl[map_num][j] | (palIdx << 8))) {
                break;
            }
        }
        if (i < 3) {
            if (palNo != KEY_ALL_WORK_IDX) {
                if (map_mon_png_tbl[map_num][j] < KEY_DIR_12) {
                    palNo = 0 + (paletsu - 9999) + palNo * KEY_DIR_2;
                } else if (map_mon_png_tbl[map_num][j] < KEY_DIR_15) {
                    palNo = bos_pal_num_get(app, map_mon_png_tbl[map_num][j] - KEY_DIR_12, palNo);
                    if (palNo == -1) {
                        palNo = KEY_ALL_WORK_IDX;
                    }
                } else {
                    palNo = KEY_ALL_WORK_IDX;
                }
            }
            if (app.map_mon_use_img[i] == 9999) {
                image_ptn_set_name(app, "set", 14 + i, null, -1, paletsu, palNo);
                app.map_mon_use_img[i] = (short)(map_mon_png_tbl[map_num][j] | (palIdx << 8));
            }
            app.map_mon_put_dat[j / 3][0] = (short)(14 + i);
            app.map_mon_put_dat[j / 3][1] = map_mon_png_tbl[map_num][j + 1];
            app.map_mon_pat_tbl[i][0] = 0;
            app.map_mon_pat_tbl[i][1] = 0;
            app.map_mon_pat_tbl[i][2] = (short)get_mon_image_size(paletsu - 9999, 0);
            app.map_mon_pat_tbl[i][3] = (short)get_mon_image_size(paletsu - 9999, 1);
            app.map_mon_pat_tbl[i][4] = 0;
            app.map_mon_pat_tbl[i][5] = 0;
        } else {
            break;
        }
    }
}
/// <summary>
/// Rebuilds the owned-item list: scr_hensu[1302] holds the count and 1303..1637 hold up to 335 item
/// numbers. Items 0..464 are listed when their scr_flg[720+i] is nonzero and item_dat_tbl[i][0] has
/// bit 7, 5 or 4 set. Then each nonzero scr_flg[600+i] adds number 465+i, giving an ascending list.
/// </summary>
void have_item_list_init(GameLib app) {
    int i;
    int j;
    // The count and the write cursor j both start at 0 and move together, and all 335 entry slots
    // are zeroed first.
    app.scr_hensu[1302] = (short)(j = 0);
    i = 1303;
    for (; i < 1638; i++) {
        app.scr_hensu[i] = 0;
    }
    for (i = 0; i < 465; i++) {
        if (app.scr_flg[720 + i] != 0 && (item_dat_tbl[i][0] & (1 << 7 | 1 << 5 | 1 << 4)) != 0) {
            app.scr_hensu[1303 + j] = (short)i;
            app.scr_hensu[1302]++;
            j++;
        }
    }
    for (i = 0; i < 73; i++) {
        if (app.scr_flg[600 + i] != 0) {
            app.scr_hensu[1303 + j] = (short)(i + 465);
            app.scr_hensu[1302]++;
            j++;
        }
    }
}
/// <summary>
/// Linear search over the first count entries only. Returns 1 on a match, otherwise 0.
/// </summary>
int have_item_list_chk(GameLib app, int item_no) {
    int i;
    int ret = 0;
    for (i = 0; i < app.scr_hensu[1302]; i++) {
        if (app.scr_hensu[1303 + i] == item_no) {
            ret = 1;
            break;
        }
    }
    return ret;
}
/// <summary>
/// Checks all 335 entry slots, including those past the count, and returns 1 if any value lies
/// outside 0..537 (537 = 465+73-1).
/// </summary>
int have_item_list_err_chk(GameLib app) {
    int i;
    int ret = 0;
    for (i = 1303; i < 1638; i++) {
        if (app.scr_hensu[i] < 0 || app.scr_hensu[i] >= 538) {
            ret = 1;
            break;
        }
    }
    return ret;
}
/// <summary>
/// Appends with no duplicate check. Once 335 entries exist, further adds are dropped without
/// notice.
/// </summary>
void have_item_list_add(GameLib app, int item_no) {
    if (app.scr_hensu[1302] < 335) {
        int idx = app.scr_hensu[1302];
        app.scr_hensu[1303 + idx] = (short)item_no;
        app.scr_hensu[1302]++;
    }
}
/// <summary>
/// Compacts the list in place, keeping order and dropping items whose ownership flag is no longer
/// above zero. Numbers below 465 are checked in scr_flg[720+n] and the rest in scr_flg[600+n-465].
/// Slots past the new count keep their old values.
/// </summary>
void have_item_list_reset(GameLib app) {
    int j;
    short[] have_item_list_t = new short[335];
    for (j = 0; j < 335; j++) {
        have_item_list_t[j] = 0;
    }
    j = 0;
    for (int i = 0; i < app.scr_hensu[1302]; i++) {
        int have_key;
        if (app.scr_hensu[1303 + i] < 465) {
            have_key = app.scr_flg[720 + app.scr_hensu[1303 + i]];
        } else {
            have_key = app.scr_flg[600 + (app.scr_hensu[1303 + i] - 465)];
        }
        if (have_key > 0) {
            have_item_list_t[j] = app.scr_hensu[1303 + i];
            j++;
        }
    }
    for (int i = 0; i < j; i++) {
        app.scr_hensu[1303 + i] = have_item_list_t[i];
    }
    app.scr_hensu[1302] = (short)j;
}
/// <summary>
/// Fills have_item_list with the numbers of one item group and sets have_item_list_max to their
/// count. The count starts at 0 on every call.
/// </summary>
void item_list_make(GameLib app, int item_grp) {
    app.have_item_list_max = 0;
    if (item_grp == 0) {//消耗
        for (int i = 0; i < 100; i++) {
            if (app.scr_flg[720 + i] > 0) {
                app.have_item_list[app.have_item_list_max++] = (short)i;
            }
        }
    } else if (item_grp == 5) {//伝説
        for (int i = 0; i < 73; i++) {
            if (app.scr_flg[600 + i] != 0) {
                app.have_item_list[app.have_item_list_max++] = (short)(i + 465);
            }
        }
    } else if (item_grp == 4) {//封武
        for (int i = 358; i < 465; i++) {
            if (app.scr_flg[720 + i] > 0) {
                app.have_item_list[app.have_item_list_max++] = (short)i;
            }
        }
    } else if (item_grp == 1) {//武器
        // Weapons are listed by slot: each scr_hensu[1700+i] that is not -1 adds i to
        // shop_item_list. wep_sort_list then orders those slots, and each sorted slot becomes its
        // stored low byte plus 100. For example, a stored 0x0203 becomes 103. Prices are zeroed
        // for these rows.
        for (int i = 0; i < get_now_wep_have_max(app); i++) {
            if (app.scr_hensu[1700 + i] != -1) {
                app.shop_item_list[app.have_item_list_max++] = (short)i;
            }
        }
        wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);
        for (int i = 0; i < app.have_item_list_max; i++) {
            app.have_item_list[i] = (short)((app.scr_hensu[1700 + app.shop_item_list[i]] & 0xff) + 100);
            app.shop_price_list[i] = 0;
        }
    } else if (item_grp == 2 || item_grp == 4) {//防具/封武
        int @base = item_base_tbl[item_grp];
        int m = item_base_tbl[item_grp + 1];
        for (int i = @base; i < m; i++) {
            // soubi_item_narabi_chg_tbl is indexed from item 100, so i maps through entry i-100.
            // The list follows the table's order and holds the table's item numbers.
            if (app.scr_flg[720 + soubi_item_narabi_chg_tbl[i - 100]] != 0) {
                app.have_item_list[app.have_item_list_max] = (short)soubi_item_narabi_chg_tbl[i - 100];
                app.have_item_list_max++;
            }
        }
    } else {
        // Other groups list each owned item from item_base_tbl[grp] up to, but not including,
        // item_base_tbl[grp+1].
        int @base = item_base_tbl[item_grp];
        int m = item_base_tbl[item_grp + 1];
        for (int i = @base; i < m; i++) {
            if (app.scr_flg[720 + i] != 0) {
                app.have_item_list[app.have_item_list_max] = (short)i;
                app.have_item_list_max++;
            }
        }
    }
}
/// <summary>
/// Inverse of soubi_item_narabi_chg_tbl. For items 100..464 it returns the table position holding
/// that item, so if entry 0 holds 150 then 150 returns 0. Other items, or ones not found, come back
/// unchanged.
/// </summary>
int get_soubi_item_narabi_idx(GameLib app, int item_no) {
    if (item_no >= 100 && item_no < 465) {
        int idx = soubi_item_narabi_chg_tbl.Length;
        int i;
        for (i = 0; i < idx; i++) {
            if (soubi_item_narabi_chg_tbl[i] == item_no) {
                break;
            }
        }
        if (i < idx) {
            item_no = i;
        }
    }
    return item_no;
}
/// <summary>
/// Each known counter has its own rule: most wide counters add through sint_add and cap at
/// 99999999, while 1003 is overwritten instead. Only upper limits are enforced, so negative data
/// can lower a counter.
/// </summary>
void Update_Counter(GameLib app, int idx, int data) {
    switch (idx) {
    case 1097:
        sint_add(app, app.scr_hensu, 1097, data);
        if (sint_get(app, app.scr_hensu, 1097) >= 99999999) {
            sint_set(app, app.scr_hensu, 1097, 99999999);
        }
        break;
    case 1099:
        sint_add(app, app.scr_hensu, 1099, data);
        if (sint_get(app, app.scr_hensu, 1099) >= 99999999) {
            sint_set(app, app.scr_hensu, 1099, 99999999);
        }
        break;
    case 1073:
        sint_add(app, app.scr_hensu, 1073, data);
        if (sint_get(app, app.scr_hensu, 1073) >= 99999999) {
            sint_set(app, app.scr_hensu, 1073, 99999999);
        }
        break;
    case 1101:
        sint_add(app, app.scr_hensu, 1101, data);
        if (sint_get(app, app.scr_hensu, 1101) >= 99999999) {
            sint_set(app, app.scr_hensu, 1101, 99999999);
        }
        break;
    case 1075:
        sint_add(app, app.scr_hensu, 1075, data);
        if (sint_get(app, app.scr_hensu, 1075) >= 99999999) {
            sint_set(app, app.scr_hensu, 1075, 99999999);
        }
        break;
    case 1003:
        sint_set(app, app.scr_hensu, 1003, data);
        if (sint_get(app, app.scr_hensu, 1003) >= 99999999) {
            sint_set(app, app.scr_hensu, 1003, 99999999);
        }
        break;
    case 1007:
        sint_add(app, app.scr_hensu, 1007, data);
        if (sint_get(app, app.scr_hensu, 1007) >= 99999999) {
            sint_set(app, app.scr_hensu, 1007, 99999999);
        }
        break;
    case 1012:
        // 1012 and 1009 keep a best value: they change only when data is higher, and they are
        // capped at 9999.
        if (data > app.scr_hensu[1012]) {
            app.scr_hensu[1012] = (short)data;
            if (app.scr_hensu[1012] >= 9999) {
                app.scr_hensu[1012] = 9999;
            }
        }
        break;
    case 1009:
        if (data > app.scr_hensu[1009]) {
            app.scr_hensu[1009] = (short)data;
            if (app.scr_hensu[1009] >= 9999) {
                app.scr_hensu[1009] = 9999;
            }
        }
        break;
    case 1085:
        sint_add(app, app.scr_hensu, 1085, data);
        if (sint_get(app, app.scr_hensu, 1085) >= 99999999) {
            sint_set(app, app.scr_hensu, 1085, 99999999);
        }
        break;
    case 1037:
        // Short counters add data cast to short and then cap at 9999, or at 999 for 3228.
        app.scr_hensu[1037] += (short)data;
        if (app.scr_hensu[1037] >= 9999) {
            app.scr_hensu[1037] = 9999;
        }
        break;
    case 1103:
        // 1103 and 1010 keep a best value as well, with data clamped to 999999 before the
        // comparison.
        if (data > 999999) {
            data = 999999;
        }
        if (data > sint_get(app, app.scr_hensu, 1103)) {
            sint_set(app, app.scr_hensu, 1103, data);
        }
        break;
    case 1010:
        if (data > 999999) {
            data = 999999;
        }
        if (data > sint_get(app, app.scr_hensu, 1010)) {
            sint_set(app, app.scr_hensu, 1010, data);
        }
        break;
    case 1105:
        app.scr_hensu[1105] += (short)data;
        if (app.scr_hensu[1105] >= 9999) {
            app.scr_hensu[1105] = 9999;
        }
        break;
    case 3228:
        app.scr_hensu[3228] += (short)data;
        if (app.scr_hensu[3228] >= 999) {
            app.scr_hensu[3228] = 999;
        }
        break;
    case 1049:
        app.scr_hensu[1049] += (short)data;
        if (app.scr_hensu[1049] >= 9999) {
            app.scr_hensu[1049] = 9999;
        }
        break;
    case 1048:
        app.scr_hensu[1048] += (short)data;
        if (app.scr_hensu[1048] >= 9999) {
            app.scr_hensu[1048] = 9999;
        }
        break;
    case 1057:
        app.scr_hensu[1057] += (short)data;
        if (app.scr_hensu[1057] >= 9999) {
            app.scr_hensu[1057] = 9999;
        }
        break;
    case 3190:
        app.scr_hensu[3190] += (short)data;
        if (app.scr_hensu[3190] >= 9999) {
            app.scr_hensu[3190] = 9999;
        }
        break;
    case 3191:
        app.scr_hensu[3191] += (short)data;
        if (app.scr_hensu[3191] >= 9999) {
            app.scr_hensu[3191] = 9999;
        }
        break;
    }
    // The trophy check runs for every idx, including ones no case above matched.
    trophy_data_chk(app, idx);
}
/// <summary>
/// With idx -1, every counter in tbl_hensu is checked and achievements use mode 0. Otherwise only
/// idx is checked, with mode 1. For counters 1037, 1048, 1057, 3190 and 3191, a level is written
/// into a scr_flg entry based on thresholds, and nothing is written below the lowest threshold.
/// </summary>
void trophy_data_chk(GameLib app, int idx) {
    int i, j;
    int check_num = 1;
    int[] tbl_hensu = new int[] {
    /*  0 */1097,
            1099,
            1101,
            1003,
            1012,
            1009,
            1085,
            1103,
            1010,
            1105,
            1079,
            1005,
            1048,
            1057,
            1037,
            3190,
            3191
    };
    long hensu_data;
    int max_item;
    if (idx == -1) {
        check_num = tbl_hensu.Length;
    }
    for (i = 0; i < check_num; i++) {
        if (idx == -1) {
            j = tbl_hensu[i];
        } else {
            j = idx;
        }
        // Reset on each pass, so counters that never call req leave hidx at -1 and both exec steps
        // return at once.
        tropy_data_analytics_achivement_init(app);
        switch (j) {
        case 1097:
            hensu_data = sint_get(app, app.scr_hensu, 1097);
            break;
        case 1099:
            hensu_data = sint_get(app, app.scr_hensu, 1099);
            break;
        case 1101:
            hensu_data = sint_get(app, app.scr_hensu, 1101);
            break;
        case 1003:
            hensu_data = sint_get(app, app.scr_hensu, 1003);
            break;
        case 1012:
            hensu_data = app.scr_hensu[1012];
            break;
        case 1009:
            hensu_data = app.scr_hensu[1009];
            break;
        case 1085:
            hensu_data = sint_get(app, app.scr_hensu, 1085);
            break;
        case 1103:
            hensu_data = sint_get(app, app.scr_hensu, 1103);
            break;
        case 1010:
            hensu_data = sint_get(app, app.scr_hensu, 1010);
            break;
        case 1105:
            hensu_data = app.scr_hensu[1105];
            max_item = 0;
            for (int k = 0; k < map_item_max_tbl.Length; k++) {
                max_item += map_item_max_tbl[k];
            }
            break;
        case 1079:
            // 1079 is read from three consecutive slots through sint_get2.
            hensu_data = sint_get2(app, app.scr_hensu, 1079, 1080, 1081);
            break;
        case 1005:
            hensu_data = sint_get(app, app.scr_hensu, 1005);
            break;
        case 1078:
            hensu_data = app.scr_hensu[1078];
            break;
        case 1037:
            hensu_data = app.scr_hensu[1037];
            tropy_data_analytics_achivement_req(app, j, 166);
            // Highest threshold wins. For example, 1037 at 25 sets scr_flg[166] to 2, and 1048 at
            // 60 sets scr_flg[164] to 3.
            if (hensu_data >= 20) {
                app.scr_flg[166] = 2;
            } else if (hensu_data >= 1) {
                app.scr_flg[166] = 1;
            }
            break;
        case 1048:
            hensu_data = app.scr_hensu[1048];
            tropy_data_analytics_achivement_req(app, j, 164);
            if (hensu_data >= 100) {
                app.scr_flg[164] = 4;
            } else if (hensu_data >= 60) {
                app.scr_flg[164] = 3;
            } else if (hensu_data >= 10) {
                app.scr_flg[164] = 2;
            } else if (hensu_data >= 1) {
                app.scr_flg[164] = 1;
            }
            break;
        case 1057:
            hensu_data = app.scr_hensu[1057];
            tropy_data_analytics_achivement_req(app, j, 165);
            if (hensu_data >= 100) {
                app.scr_flg[165] = 3;
            } else if (hensu_data >= 30) {
                app.scr_flg[165] = 2;
            } else if (hensu_data >= 5) {
                app.scr_flg[165] = 1;
            }
            break;
        case 1075:
            hensu_data = sint_get(app, app.scr_hensu, 1075);
            break;
        case 3190:
            //内部用フラグに記録されている個数から値を検知する
            hensu_data = app.scr_hensu[3190];
            // The count becomes a whole percentage of mon_zukan_narabi_tbl.Length minus
            // mon_zukan_atama_tbl_max. For example, 90 of 180 gives 50, which is level 2. Integer
            // division rounds down.
            hensu_data = hensu_data * 100 / (mon_zukan_narabi_tbl.Length - app.mon_zukan_atama_tbl_max);
            tropy_data_analytics_achivement_req(app, j, 160);
            if (hensu_data >= 100) {
                app.scr_flg[160] = 3;
            } else if (hensu_data >= 50) {
                app.scr_flg[160] = 2;
            } else if (hensu_data >= 20) {
                app.scr_flg[160] = 1;
            }
            break;
        case 3191:
            //内部用フラグに記録されている個数から値を検知する
            hensu_data = app.scr_hensu[3191];
            tropy_data_analytics_achivement_req(app, j, 161);
            if (hensu_data >= 300) {
                app.scr_flg[161] = 4;
            } else if (hensu_data >= 100) {
                app.scr_flg[161] = 3;
            } else if (hensu_data >= 30) {
                app.scr_flg[161] = 2;
            } else if (hensu_data >= 1) {
                app.scr_flg[161] = 1;
            }
            break;
        }
        tropy_data_analytics_achivement_exec(app, idx == -1 ? 0 : 1);
    }
}
void tropy_data_analytics_achivement_init(GameLib app) {
    trppy_data_ana_ach_hidx = -1;
    trppy_data_ana_ach_fmem = -1;
}
/// <summary>
/// Stores the low byte of the flag before the caller writes the new level, so the exec steps can
/// tell whether the level changed.
/// </summary>
void tropy_data_analytics_achivement_req(GameLib app, int hidx, int fidx) {
    trppy_data_ana_ach_hidx = hidx;
    trppy_data_ana_ach_fidx = fidx;
    trppy_data_ana_ach_fmem = app.scr_flg[fidx] & 255;
}
void tropy_data_analytics_achivement_exec(GameLib app, int mode) {
    tropy_data_analytics_exec(app);
    tropy_data_achivement_exec(app, mode);
}
/// <summary>
/// Looks for the table row matching the requested counter. If the flag's low byte changed and is
/// now above 0, it sends analytics index base+level-1 with value 1 and stops at the first match.
/// </summary>
void tropy_data_analytics_exec(GameLib app) {
    int[][] tropy_data_ana_conv_tbl = new int[][]{
        new int[]{-1, -1},
    };
    //手動でrequestされたものでない場合は分析データは送らない
    if (trppy_data_ana_ach_hidx == -1) {
        return;
    }
    for (int i = 0; i < tropy_data_ana_conv_tbl.Length; i++) {
        //手動でrequestされたものと一致するhenidxを探す
        if (tropy_data_ana_conv_tbl[i][0] != trppy_data_ana_ach_hidx) {
            continue;
        }
        //見つかったら、送信対象の値になっているか判定する
        int d = app.scr_flg[trppy_data_ana_ach_fidx] & 255;
        if (trppy_data_ana_ach_fmem != d) {
            if (d > 0) {
                //送信対象の値なら、分析送信処理を行う
                int idx = tropy_data_ana_conv_tbl[i][1] + d - 1;
                analytics_send_idx(app, idx, 1L);
                break;
            }
        }
        //複数ある場合は処理を継続
    }
}
/// <summary>
/// Maps a counter to the bit of its first achievement. Level d stands for achievements base through
/// base+d-1; for example, 1048 at level 3 gives 4, 5 and 6.
/// </summary>
void tropy_data_achivement_exec(GameLib app, int mode) {
    int[][] tropy_data_ach_conv_tbl = {
    /*{fidx,bit_idx}*/
    new int[]{1048, 4},
            new int[]{1057, 18},
            new int[]{1037, 21},
            new int[]{3190, 15},
            new int[]{3191, 0},
            new int[]{-1, -1},	//終端
    };

    int k;
    if (trppy_data_ana_ach_hidx == -1) {
        return;
    }
    for (int i = 0; i < tropy_data_ach_conv_tbl.Length; i++) {
        if (tropy_data_ach_conv_tbl[i][0] != trppy_data_ana_ach_hidx) {
            continue;
        }
        int d = app.scr_flg[trppy_data_ana_ach_fidx] & 255;

        if (d > 0) {
            int achv = tropy_data_ach_conv_tbl[i][1] + d - 1;
            // The top achievement is granted when the level changed, or in mode 1 when its bit is
            // missing from game_center_save or game_center_save_trans.
            if (trppy_data_ana_ach_fmem != d || (mode == 1 &&
                (bit_data_get(game_center_save, achv, 30) == 0 ||
                bit_data_get(game_center_save_trans, achv, 30) == 0))) {
                // Lower achievements are re-granted if missing from game_center_save, or, in mode
                // 1 only, if missing from game_center_save_trans. && binds tighter than || here.
                for (k = 0; k < d - 1; k++) {
                    int idx = tropy_data_ach_conv_tbl[i][1] + k;
                    if (bit_data_get(game_center_save, idx, 30) == 0 || mode == 1 &&
                        bit_data_get(game_center_save_trans, idx, 30) == 0) {
                        scr_trophy_set(app, 0, idx);
                    }
                }
                scr_trophy_set(app, 0, achv);
            }
            // Only the first matching row with a level above 0 is handled.
            break;	//途中で抜ける
        }
    }
}
}
