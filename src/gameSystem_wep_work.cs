/*
 * Keeps weapon ownership in the shared app.scr_hensu array: 150 eight-word records starting at
 * 1850, a 150-entry held-weapon list starting at 1700, and per-character equipped weapon numbers
 * at 514 with their record numbers at 1694. Each list entry packs a 1-based record number in its
 * high byte and the weapon number minus 100 in its low byte. get_wep_param and set_wep_param read
 * and write the packed fields of one record. Most other methods first turn a list index into a
 * weapon number and a record number (below 150 for the held list, 150 and up for a character's
 * equipped weapon), then call those accessors. add_have_wep_item frees unreferenced records
 * through wep_work_err_chk before filling a free record and the first free list position; the
 * delete methods clear the record and compact the list, so that filled entries come before the
 * first -1. get_have_seed_max separately checks whether gacha table rewards would push held item
 * counts past 99.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem {

    // ガチャで当たるアイテムの所有数上限を超えた数を返す
    private int get_have_seed_max(GameLib app, int mode, int play_num)
    {
        // Collects (item, count) pairs from each group k of mode whose gatya_rare_tbl[3][mode][k]
        // entry is positive. For each collected item it then adds count × play_num to the held
        // count from get_have_item_num and counts the items that end above 99.
        int i, j, k, l;
        int ret = 0;
        int ct, ct_max;
        // Each row is (item number, count), and -1 in column 0 marks an unused row;
        // KEY_DIR_ANA_ALL rows bound how many pairs can be collected.
        int[,] chr_buy_tmp = new int[KEY_DIR_ANA_ALL, 2];
        for (i = 0; i < (chr_buy_tmp.GetLength(0)); i++) {
            chr_buy_tmp[i, 0] = -1;
            chr_buy_tmp[i, 1] = 0;
        }
        for (k = 0; k < gatya_seed_item_tbl[mode].Length; k++) {
            if (gatya_rare_tbl[3][mode][k] > 0) {
                for (i = 0; i < gatya_seed_item_tbl[mode][k].Length; i++) {
                    for (j = 0; j < gatya_seed_item_tbl[mode][k][i].Length; j += 2) {
                        // Takes the first row that either holds the same item with a smaller
                        // count, where the count is raised, or is unused, where the pair is
                        // stored; a row holding another item is skipped.
                        for (l = 0; l < (chr_buy_tmp.GetLength(0)); l++) {
                            if (chr_buy_tmp[l, 0] == gatya_seed_item_tbl[mode][k][i][j] && chr_buy_tmp[l, 1] < gatya_seed_item_tbl[mode][k][i][j + 1] ||
                                chr_buy_tmp[l, 0] != gatya_seed_item_tbl[mode][k][i][j] && chr_buy_tmp[l, 0] == -1) {
                                chr_buy_tmp[l, 0] = gatya_seed_item_tbl[mode][k][i][j];
                                chr_buy_tmp[l, 1] = gatya_seed_item_tbl[mode][k][i][j + 1];
                                break;
                            }
                        }
                    }
                }
            }
        }
        ct = 0;
        for (i = 0; i < (chr_buy_tmp.GetLength(0)); i++) {
            if (chr_buy_tmp[i, 0] != -1) {
                ct_max = get_have_item_num(app, chr_buy_tmp[i, 0], 1, 0);
                // The repeated addition equals held + count × play_num; for example held 90, count
                // 5 and play_num 2 give 100, which exceeds 99 and is counted.
                for (j = 0; j < play_num; j++) {
                    ct_max += chr_buy_tmp[i, 1];
                }
                if (ct_max > 99) {
                    // Only the first over-limit item is kept as the identifier; later ones just
                    // raise ct.
                    if (ret == 0) {
                        ret = chr_buy_tmp[i, 0];
                    }
                    ct++;
                }
            }
        }
        // Packs the over-limit count above the item number, shifted by KEY_DIR_2; a result of 0
        // means no collected item passes 99.
        if (ret != 0) {
            ret = (ct << KEY_DIR_2) | ret;
        }
        return (ret);
    }

    // 武器所有ワーク初期化
    private void wep_work_init(GameLib app)
    {
        // Marks all 150 records free (word 0 = -1, words 1–7 = 0) and empties all 150 held-list
        // entries to -1, so no list entry is left pointing at a cleared record.
        int i;
        for (i = 0; i < 150; i++) {
            app.scr_hensu[1850 + 8 * i] = -1;
            for (int j = 1; j < 8; j++) {
                app.scr_hensu[1850 + 8 * i + j] = 0;
            }
        }
        for (i = 0; i < 150; i++) {
            app.scr_hensu[1700 + i] = -1;
        }
    }

    // 新規で追加可能な武器ワークのスロット番号を返す
    private int get_empty_wep_work(GameLib app)
    {
        // Returns the 0-based index of the first record whose word 0 is -1, or -1 when all 150 are
        // in use; add_have_wep_item turns it into the 1-based number stored in list entries.
        int i;
        int ret = -1;
        for (i = 0; i < 150; i++) {
            if (app.scr_hensu[1850 + 8 * i] == -1) {
                ret = i;
                break;
            }
        }
        return (ret);
    }

    // 武器ワークをクリア
    private void wep_work_clr(GameLib app, int param_idx)
    {
        int i;
        // param_idx is the 1-based record number, so record 1 starts at 1850 and record 150 at
        // 1850 + 149 × 8; numbers outside 1..150 leave everything untouched.
        int idx = (param_idx - 1) * 8;
        if (idx >= 0 && idx < (8 * 150)) {
            app.scr_hensu[1850 + idx] = -1;
            for (i = 1; i < 8; i++) {
                app.scr_hensu[1850 + idx + i] = 0;
            }
        }
    }

    // 武器のスロットの使用数を返す
    private int get_wep_slot_num(GameLib app, int param_idx)
    {
        int i, tmp;
        int ret = 0;
        // Counts slots 1–4 whose type (modes 10–13) is positive and not KEY_DIR_28. An invalid
        // record number yields -1 for every slot and so a count of 0; the count indexes
        // col_idx_tbl for the name colour.
        for (i = 0; i < 4; i++) {
            tmp = get_wep_param(app, param_idx, 10 + i);
            if (tmp > 0 && tmp != KEY_DIR_28) {
                ret++;
            }
        }
        return (ret);
    }

    // 武器のスロットの空きの数を返す
    private int get_wep_slot_num_empty(GameLib app, int param_idx)
    {
        int i, tmp;
        int ret = 0;
        // Counts slot types equal to 0; an invalid record yields -1 for each slot, so it gives 0
        // rather than 4.
        for (i = 0; i < 4; i++) {
            tmp = get_wep_param(app, param_idx, 10 + i);
            if (tmp == 0) {
                ret++;
            }
        }
        return (ret);
    }

    // 武器ワークのチェックを行う
    private void wep_work_err_chk(GameLib app)
    {
        // wep_chk[n] becomes 1 when record n+1 is referenced, either by one of the eight
        // characters holding a weapon number in 100..259 with a positive record number, or by a
        // held-list entry with a nonzero high byte.
        int[] wep_chk = new int[150];
        int i, j;
        for (i = 0; i < 8; i++) {
            if (app.scr_hensu[514 + i] >= 100 && app.scr_hensu[514 + i] < 260 &&
                app.scr_hensu[1694 + i] > 0) {
                wep_chk[app.scr_hensu[1694 + i] - 1] = 1;
            }
        }
        for (i = 0; i < 150; i++) {
            if (app.scr_hensu[1700 + i] != -1) {
                // The high byte of a list entry is the 1-based record number, e.g. entry 0x0305
                // refers to record 3.
                int tmp = (((short)app.scr_hensu[1700 + i]) >> 8) & 0xff;
                if (tmp > 0) {
                    wep_chk[tmp - 1] = 1;
                }
            }
        }
        // The inner loop breaks only when j reaches i with wep_chk[i] set, so each in-use record
        // that no character or list entry references is freed through wep_work_clr and becomes
        // available to get_empty_wep_work.
        for (i = 0; i < 150; i++) {
            if (app.scr_hensu[1850 + i * 8] != -1) {
                for (j = 0; j < 150; j++) {
                    if (j == i && wep_chk[j] == 1) {
                        break;
                    }
                }
                if (j >= 150) {
                    wep_work_clr(app, i + 1);
                }
            }
        }
    }

    // 武器派生時のアイテム名称コードを作成
    private string get_wep_name_code(GameLib app, int item_no, int atk_lv, int slot_num, int mode)
    {
        string ret;
        // Builds a markup string: %C with the colour index for the slot count, the item name, an
        // optional ＋level from get_str_large_num, then %C0. Mode 0 also wraps the name part in %
        // signs, and a level of 0 leaves out the ＋ part.
        if (atk_lv == 0) {
            if (mode == 0) {
                ret = string.Format("%C{0}%{1}%C0%", col_idx_tbl[slot_num], item_nam_tbl[item_no]);
            } else {
                ret = string.Format("%C{0}{1}%C0", col_idx_tbl[slot_num], item_nam_tbl[item_no]);
            }
        } else {
            if (mode == 0) {
                ret = string.Format("%C{0}%{1}＋{2}%C0%", col_idx_tbl[slot_num], item_nam_tbl[item_no], get_str_large_num(app, atk_lv, 1));
            } else {
                ret = string.Format("%C{0}{1}＋{2}%C0", col_idx_tbl[slot_num], item_nam_tbl[item_no], get_str_large_num(app, atk_lv, 1));
            }
        }
        return (ret);
    }

    // アイテム欄の武器の名称コードを返す
    private string get_have_wep_name_code(GameLib app, int list_idx, int mode)
    {
        int tmp, tmp2;
        // Indices of 150 and above address character list_idx-150's equipped weapon. A value
        // outside 100..259 there falls back to item 0 with record -1, so the level and slot-count
        // lookups return -1 and 0.
        if (list_idx >= 150) {
            list_idx -= 150;
            tmp = app.scr_hensu[514 + list_idx];
            if (app.scr_hensu[514 + list_idx] >= 100 && app.scr_hensu[514 + list_idx] < 260) {
                tmp2 = app.scr_hensu[1694 + list_idx];
            } else {
                tmp = 0;
                tmp2 = -1;
            }
        } else {
            // Held-list decode: the low byte plus 100 is the weapon number and the high byte is
            // the record number, e.g. 0x0305 gives weapon 105 and record 3.
            tmp = (short)((app.scr_hensu[1700 + list_idx] & 0xff)) + 100;
            tmp2 = (((short)app.scr_hensu[1700 + list_idx]) >> 8) & 0xff;
        }
        int atk = get_wep_param(app, tmp2, 1);
        string ret = get_wep_name_code(app, tmp, atk, get_wep_slot_num(app, tmp2), mode);
        return (ret);
    }

    // スロット数より武器の名称の色番号を返す
    private int get_have_wep_col_num(GameLib app, int param_idx)
    {
        // The colour index follows the number of used slots, so a weapon with two typed slots gets
        // col_idx_tbl[2].
        int ret = col_idx_tbl[get_wep_slot_num(app, param_idx)];
        return (ret);
    }

    // 武器派生時のアイテム名称を表示
    //  col_mode 0:武器パラメータによる色指定あり
    //           1:武器パラメータによる色指定なし
    private void wep_name_draw(GameLib app, int list_idx, int x, int y, int col_mode, int mode)
    {
        int tmp, tmp2, atk;
        string str3;
        // Saves the current draw colour and outline colour so that the temporary slot-count colour
        // can be undone after drawing.
        int now_col = shared_data.now_col;
        int now_huti_col = app.huti_col;

        // Same decode as get_have_wep_name_code: 150 and up is character list_idx-150's equipped
        // weapon, otherwise a held-list entry.
        if (list_idx >= 150) {
            list_idx -= 150;
            tmp = app.scr_hensu[514 + list_idx];
            if (app.scr_hensu[514 + list_idx] >= 100 && app.scr_hensu[514 + list_idx] < 260) {
                tmp2 = app.scr_hensu[1694 + list_idx];
            } else {
                tmp = 0;
                tmp2 = -1;
            }
        } else {
            tmp = (short)(app.scr_hensu[1700 + list_idx] & 0xff) + 100;
            tmp2 = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 0xff);
        }
        if (col_mode == 0) {
            __setColor(app, col_tbl[get_have_wep_col_num(app, tmp2)]);
        }
        atk = get_wep_param(app, tmp2, 1);
        // Levels of zero or less, including -1 for a missing record, print the bare name; positive
        // levels append ＋ and the level text.
        if (atk <= 0) {
            str3 = item_nam_tbl[tmp];
        } else {
            str3 = string.Format("{0}＋{1}", item_nam_tbl[tmp], get_str_large_num(app, atk, 1));
        }
        drawString_sub(app, str3, x, y, mode);
        // Only col_mode 0 changed the colour, so only that mode restores it.
        if (col_mode == 0) {
            __setColor(app, now_col);
            setHutiColor(app, now_huti_col);
        }
    }

    // 指定の武器指定のスロットの合計値を返す
    private int get_wep_param_chk(GameLib app, int param_idx, int mode)
    {
        // Sums the correction values (modes 2–5) of each slot whose type (modes 10–13) equals
        // mode. For example, types 3,0,3,5 with corrections 10,0,5,7 and mode 3 give 15. A sum of
        // zero or less returns -1.
        int ret = -1;
        int tmp = 0;

        if (get_wep_param(app, param_idx, 10) == mode) {
            tmp += get_wep_param(app, param_idx, 2);
        }
        if (get_wep_param(app, param_idx, 11) == mode) {
            tmp += get_wep_param(app, param_idx, 3);
        }
        if (get_wep_param(app, param_idx, 12) == mode) {
            tmp += get_wep_param(app, param_idx, 4);
        }
        if (get_wep_param(app, param_idx, 13) == mode) {
            tmp += get_wep_param(app, param_idx, 5);
        }
        if (tmp > 0) {
            ret = tmp;
        }
        return (ret);
    }

    // 武器パラメータを取得
    //  mode 0:武器番号  1:強化値  2-5:スロット1-4の補正値
    //       10-13:スロット1-4のスロットの種類
    private int get_wep_param(GameLib app, int param_idx, int mode)
    {
        // A record is eight words at 1850 + (param_idx-1) × 8. Word 0 is the weapon number; word 1
        // holds the level in its low 12 bits and the mode 14 field in its top 4 bits; words 2–5
        // hold two signed bytes each (high byte for modes 2–5, low byte for modes 6–9); words 6–7
        // hold the four slot types as bytes. Numbers outside 1..150 and unlisted modes return -1.
        int ret = -1;
        int i;
        i = param_idx - 1;
        if (i >= 0 && i < 150) {
            i = 1850 + i * 8;
            switch (mode) {
            case 0:
                ret = app.scr_hensu[i];
                break;
            case 1:
                ret = app.scr_hensu[i + 1] & 4095;
                break;
            case 14:
                ret = (app.scr_hensu[i + 1] & 61440) >> KEY_DIR_SC_UP;
                break;
            case 2:
                // The sbyte cast sign-extends, so a stored byte 0xFE reads back as -2.
                ret = (sbyte)(app.scr_hensu[i + 2] >> 8 & 0xff);
                break;
            case 6:
                ret = (sbyte)(app.scr_hensu[i + 2] & 0xff);
                break;
            case 3:
                ret = (sbyte)(app.scr_hensu[i + 3] >> 8 & 0xff);
                break;
            case 7:
                ret = (sbyte)(app.scr_hensu[i + 3] & 0xff);
                break;
            case 4:
                ret = (sbyte)(app.scr_hensu[i + 4] >> 8 & 0xff);
                break;
            case 8:
                ret = (sbyte)(app.scr_hensu[i + 4] & 0xff);
                break;
            case 5:
                ret = (sbyte)(app.scr_hensu[i + 5] >> 8 & 0xff);
                break;
            case 9:
                ret = (sbyte)(app.scr_hensu[i + 5] & 0xff);
                break;
            case 10:
                ret = (sbyte)(app.scr_hensu[i + 6] >> 8 & 0xff);
                break;
            case 11:
                ret = (sbyte)(app.scr_hensu[i + 6] & 0xff);
                break;
            case 12:
                ret = (sbyte)(app.scr_hensu[i + 7] >> 8 & 0xff);
                break;
            case 13:
                ret = (sbyte)(app.scr_hensu[i + 7] & 0xff);
                break;
            }
        }
        return (ret);
    }

    // 武器パラメータを設定
    //  mode 0:武器番号  1:強化値  2-5:スロット1-4の補正値
    //       10-13:スロット1-4のスロットの種類
    private void set_wep_param(GameLib app, int param_idx, int mode, int value)
    {
        // Any param_idx of 1 or more selects record param_idx; below 1 nothing is written.
        int i = param_idx - 1;

        if (i >= 0) {
            i = 1850 + i * 8;
            switch (mode) {
            case 0:
                app.scr_hensu[i] = (short)value;
                break;
            case 1:
                // Keeps the top four bits of word 1 while replacing the 12-bit level, so a level
                // above 4095 wraps, e.g. 4097 stores 1.
                app.scr_hensu[i + 1] = (short)((value & 4095) | (app.scr_hensu[i + 1] & 61440));
                break;
            case 14:
                // Replaces only the top four bits, masking value with KEY_DIR_1 before shifting,
                // and keeps the level bits.
                app.scr_hensu[i + 1] = (short)(((value & KEY_DIR_1) << KEY_DIR_SC_UP) | (app.scr_hensu[i + 1] & 4095));
                break;
            case 2:
                // Each byte write reads the other byte of the word and puts it back, so setting
                // slot 1's correction leaves the mode 6 byte intact. Only the low 8 bits of value
                // survive, e.g. -3 is stored as 0xFD and reads back as -3.
                int tmp = (sbyte)(app.scr_hensu[i + 2] & 0xff);
                app.scr_hensu[i + 2] = (short)((((sbyte)value) & 0xff) << 8 | tmp & 0xff);
                break;
            case 6:
                tmp = (sbyte)(app.scr_hensu[i + 2] >> 8 & 0xff);
                app.scr_hensu[i + 2] = (short)((tmp & 0xff) << 8 | ((sbyte)value) & 0xff);
                break;
            case 3:
                tmp = (sbyte)(app.scr_hensu[i + 3] & 0xff);
                app.scr_hensu[i + 3] = (short)((((sbyte)value) & 0xff) << 8 | tmp & 0xff);
                break;
            case 7:
                tmp = (sbyte)(app.scr_hensu[i + 3] >> 8 & 0xff);
                app.scr_hensu[i + 3] = (short)((tmp & 0xff) << 8 | ((sbyte)value) & 0xff);
                break;
            case 4:
                tmp = (sbyte)(app.scr_hensu[i + 4] & 0xff);
                app.scr_hensu[i + 4] = (short)((((sbyte)value) & 0xff) << 8 | tmp & 0xff);
                break;
            case 8:
                tmp = (sbyte)(app.scr_hensu[i + 4] >> 8 & 0xff);
                app.scr_hensu[i + 4] = (short)((tmp & 0xff) << 8 | ((sbyte)value) & 0xff);
                break;
            case 5:
                tmp = (sbyte)(app.scr_hensu[i + 5] & 0xff);
                app.scr_hensu[i + 5] = (short)((((sbyte)value) & 0xff) << 8 | tmp & 0xff);
                break;
            case 9:
                tmp = (sbyte)(app.scr_hensu[i + 5] >> 8 & 0xff);
                app.scr_hensu[i + 5] = (short)((tmp & 0xff) << 8 | ((sbyte)value) & 0xff);
                break;
            case 10:
                tmp = (sbyte)(app.scr_hensu[i + 6] & 0xff);
                app.scr_hensu[i + 6] = (short)((((sbyte)value) & 0xff) << 8 | tmp & 0xff);
                break;
            case 11:
                tmp = (sbyte)(app.scr_hensu[i + 6] >> 8 & 0xff);
                app.scr_hensu[i + 6] = (short)((tmp & 0xff) << 8 | ((sbyte)value) & 0xff);
                break;
            case 12:
                tmp = (sbyte)(app.scr_hensu[i + 7] & 0xff);
                app.scr_hensu[i + 7] = (short)((((sbyte)value) & 0xff) << 8 | tmp & 0xff);
                break;
            case 13:
                tmp = (sbyte)(app.scr_hensu[i + 7] >> 8 & 0xff);
                app.scr_hensu[i + 7] = (short)((tmp & 0xff) << 8 | ((sbyte)value) & 0xff);
                break;
            }
        }
    }

    // 現在の装備からのアイテム攻撃力を取得
    // mode 0:すべて 1:武器の基本攻撃力のみ 2:強化値のみ
    private int get_equ_wep_atk(GameLib app, int chr, int mode)
    {
        int wep_idx, atk_lv;
        int ret = 0;

        // Reads the weapon number equipped by character chr; values outside 100..259 add nothing
        // from the weapon itself.
        wep_idx = app.scr_hensu[514 + chr];
        if (wep_idx >= 100 && wep_idx < 260) {
            if (mode != 2) {
                // Base attack comes from wep_str_tbl, indexed by weapon number minus 100.
                ret += wep_str_tbl[wep_idx - 100];
            }
            if (app.scr_hensu[1694 + chr] > 0 && mode != 1) {
                atk_lv = get_wep_param(app, app.scr_hensu[1694 + chr], 1);
                // Mode 2 replaces the result with the level alone; e.g. base 40 and level 3 give
                // 43 in mode 0 before extras, 40 in mode 1 and 3 in mode 2.
                if (mode == 2) {
                    ret = atk_lv;
                } else {
                    ret += atk_lv;
                }
            }
        }
        // Only mode 0 adds the four further per-character values at offsets 474, 562, 936 and 968.
        if (mode == 0) {
            ret += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] +
                app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];
        }
        return (ret);
    }

    // 現在の装備からのアイテム攻撃力を取得(強化値加算)
    // mode 0:すべて 1:武器の基本攻撃力のみ 2:強化値のみ
    private int get_equ_wep_atk(GameLib app, int chr, int mode, int add_lv)
    {
        int wep_idx, atk_lv;
        int ret = 0;

        wep_idx = app.scr_hensu[514 + chr];
        if (wep_idx >= 100 && wep_idx < 260) {
            if (mode != 2) {
                ret += wep_str_tbl[wep_idx - 100];
            }
            if (app.scr_hensu[1694 + chr] > 0 && mode != 1) {
                atk_lv = get_wep_param(app, app.scr_hensu[1694 + chr], 1);
                // add_lv is added to the stored level before use, so level 3 with add_lv 2 counts
                // as 5 in modes 0 and 2; mode 1 ignores it.
                atk_lv += add_lv;
                if (mode == 2) {
                    ret = atk_lv;
                } else {
                    ret += atk_lv;
                }
            }
        }
        if (mode == 0) {
            ret += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] +
                app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];
        }
        return (ret);
    }

    // 武器からアイテム攻撃力を取得
    // mode 0:すべて 1:武器の基本攻撃力のみ 2:強化値のみ
    private int get_wep_atk(GameLib app, int wep, int param, int mode, int add_lv)
    {
        int atk_lv;
        int ret = 0;

        // Gives the same sums as get_equ_wep_atk for an explicit weapon number and record number,
        // without the per-character extras; a param of 0 or less skips the level.
        if (wep >= 100 && wep < 260) {
            if (mode != 2) {
                ret += wep_str_tbl[wep - 100];
            }
            if (param > 0 && mode != 1) {
                atk_lv = get_wep_param(app, param, 1);
                atk_lv += add_lv;
                if (mode == 2) {
                    ret = atk_lv;
                } else {
                    ret += atk_lv;
                }
            }
        }
        return (ret);
    }

    // アイテムの攻撃力を取得
    // list_idx 150未満はアイテム欄のアイテムインデックス指定, 150以上は装備中の武器指定
    // mode 0:すべて 1:武器の基本攻撃力のみ 2:強化値のみ
    private int get_have_wep_atk(GameLib app, int list_idx, int mode)
    {
        int wep_idx, param_no;
        int ret = 0;

        // Decodes list_idx into a weapon number and a record number, then delegates with add_lv 0;
        // an equipped entry without a weapon gives 0 because get_wep_atk range-checks the number.
        if (list_idx >= 150) {
            wep_idx = app.scr_hensu[514 + (list_idx - 150)];
            param_no = app.scr_hensu[1694 + (list_idx - 150)];
        } else {
            wep_idx = (short)((app.scr_hensu[1700 + list_idx] & 0xff)) + 100;
            param_no = (((short)app.scr_hensu[1700 + list_idx]) >> 8) & 0xff;
        }
        ret = get_wep_atk(app, wep_idx, param_no, mode, 0);

        return (ret);
    }

    // アイテムの攻撃力を取得
    // list_idx 150未満はアイテム欄のアイテムインデックス指定, 150以上は装備中の武器指定
    // mode 0:すべて 1:武器の基本攻撃力のみ 2:強化値のみ
    private int get_have_wep_atk(GameLib app, int list_idx, int mode, int add_lv)
    {
        int wep_idx, param_no;
        int ret = 0;

        // Same decode as the three-argument version, passing add_lv through to get_wep_atk.
        if (list_idx >= 150) {
            wep_idx = app.scr_hensu[514 + (list_idx - 150)];
            param_no = app.scr_hensu[1694 + (list_idx - 150)];
        } else {
            wep_idx = (short)((app.scr_hensu[1700 + list_idx] & 0xff)) + 100;
            param_no = (((short)app.scr_hensu[1700 + list_idx]) >> 8) & 0xff;
        }
        ret = get_wep_atk(app, wep_idx, param_no, mode, add_lv);

        return (ret);
    }

    // アイテム欄に残っている武器の数を返す(装備品含む)
    private int get_have_wep_num(GameLib app)
    {
        int i;
        int cnt = 0;

        // Counts the first four characters with an equipped weapon that has a record, then
        // held-list entries up to the first -1; this count relies on the list staying compacted.
        for (i = 0; i < 4; i++) {
            if (app.scr_hensu[514 + i] != -1 && app.scr_hensu[1694 + i] > 0) {
                cnt++;
            }
        }
        for (i = 0; i < 150; i++) {
            if (app.scr_hensu[1700 + i] == -1) {
                break;
            }
            cnt++;
        }
        return (cnt);
    }

    // アイテム欄に残っている指定武器の数を返す
    //  mode 0:装備品含む 1:アイテム欄のみ
    private int get_have_wep_num(GameLib app, int item_no, int mode)
    {
        int i;
        int cnt = 0;

        // Mode 0 also counts the first four characters equipping item_no with a record; the list
        // check compares each low byte with item_no - 100.
        if (mode == 0) {
            for (i = 0; i < 4; i++) {
                if (app.scr_hensu[514 + i] == item_no && app.scr_hensu[1694 + i] > 0) {
                    cnt++;
                }
            }
        }
        for (i = 0; i < 150; i++) {
            if (app.scr_hensu[1700 + i] == -1) {
                break;
            }
            if (((short)app.scr_hensu[1700 + i] & 0xff) == (item_no - 100)) {
                cnt++;
            }
        }
        return (cnt);
    }

    // idxの武器にスロットタイプが含まれているか
    private bool chk_have_wep_slot(GameLib app, int idx, int slot_type)
    {
        int i;
        int tmp = -1;
        int param_no;
        bool ret = false;
        // Only indices below get_have_wep_list_top (filled held entries) or 150 and above
        // (equipped weapons) are examined; any other index returns false.
        if (idx < (get_have_wep_list_top(app)) || idx >= 150) {
            if (idx >= 150) {
                param_no = app.scr_hensu[1694 + (idx - 150)];
            } else {
                param_no = (((short)app.scr_hensu[1700 + idx]) >> 8) & 0xff;
            }
            for (i = 0; i < 4; i++) {
                tmp = get_wep_param(app, param_no, 10 + i);
                // Types outside 1..41 never match, so a slot_type of 0 or an empty slot never
                // returns true here.
                if (tmp > 0 && tmp < 42 && tmp == slot_type) {
                    ret = true;
                    break;
                }
            }
        }
        return (ret);
    }

    // idxの武器にスロットタイプが含まれている位置を返す
    private int chk_have_wep_slot_pos(GameLib app, int idx, int slot_type)
    {
        int i;
        int tmp = -1;
        int param_no;
        int ret = -1;
        if (idx < (get_have_wep_list_top(app)) || idx >= 150) {
            if (idx >= 150) {
                param_no = app.scr_hensu[1694 + (idx - 150)];
            } else {
                param_no = (((short)app.scr_hensu[1700 + idx]) >> 8) & 0xff;
            }
            for (i = 0; i < 4; i++) {
                tmp = get_wep_param(app, param_no, 10 + i);
                // Unlike chk_have_wep_slot, type 0 is accepted, so slot_type 0 returns the first
                // empty slot; the result is 0..3, or -1 when nothing matches.
                if (tmp >= 0 && tmp < 42 && tmp == slot_type) {
                    ret = i;
                    break;
                }
            }
        }
        return (ret);
    }

    // idxの武器にスロットタイプが含まれている場所のビット位置を返す
    private int chk_have_wep_slot_pos2(GameLib app, int idx, int slot_type)
    {
        int i;
        int tmp = -1;
        int param_no;
        int ret = 0;
        if (idx < (get_have_wep_list_top(app)) || idx >= 150) {
            if (idx >= 150) {
                param_no = app.scr_hensu[1694 + (idx - 150)];
            } else {
                param_no = (((short)app.scr_hensu[1700 + idx]) >> 8) & 0xff;
            }
            for (i = 0; i < 4; i++) {
                tmp = get_wep_param(app, param_no, 10 + i);
                if (tmp >= 0 && tmp < 42 && tmp == slot_type) {
                    // Sets one bit per matching slot, e.g. matches in slots 0 and 2 give 5.
                    ret |= 1 << (i & 31);
                }
            }
        }
        return (ret);
    }

    // アイテム欄の武器のリストの先頭位置を取得
    private int get_have_wep_list_top(GameLib app)
    {
        int i;
        // The index of the first -1 entry is both the number of held entries and the next position
        // to fill; 150 means the list is full.
        int ret = 150;
        for (i = 0; i < 150; i++) {
            if (app.scr_hensu[1700 + i] == -1) {
                ret = i;
                break;
            }
        }
        return (ret);
    }

    // アイテム欄から武器を探して武器リストインデックスを返す
    private int get_have_wep_list_idx(GameLib app, int item)
    {
        int i;
        int ret = -1;
        for (i = 0; i < 150; i++) {
            // item must be the packed entry value (record number in the high byte, weapon number
            // minus 100 in the low byte), not a plain weapon number.
            if (app.scr_hensu[1700 + i] != -1 && (app.scr_hensu[1700 + i] & 0xffff) == item) {
                ret = i;
                break;
            }
        }
        return (ret);
    }

    // アイテム欄に武器を追加
    //  mode 0:ゲーム上で新規作成した武器  1:ゲームロード時の武器リスト追加用
    //  mode 2:ガチャなどで追加する武器
    //  para : para[0]:強化値  para[1,3,5,7]:スロットの種類  para[2,4,6,8]:スロットの値

    private int add_have_wep_item(GameLib app, int item, int mode, params short[] para)
    {
        int i;
        int slot_num, set_no, no, wlen;
        int have_no = -1;
        int warch_idx;
        short[] tmpwork = new short[8];

        // Freeing unreferenced records first lets get_empty_wep_work reuse them for the new
        // weapon.
        if (mode == 0 || mode == 2) {
            wep_work_err_chk(app);
        }
        // Capacity counts equipped weapons that have records plus held entries, and the total must
        // stay within get_now_wep_have_max.
        if (get_have_wep_num(app) + 1 <= get_now_wep_have_max(app)) {
            slot_num = get_have_wep_list_top(app);
            if (mode == 0 || mode == 2) {
                set_no = item & 0xffff;
                warch_idx = get_empty_wep_work(app);
                if (warch_idx >= 0 && slot_num >= 0) {
                    tmpwork[0] = 0;
                    tmpwork[1] = 0;
                    tmpwork[2] = 0;
                    tmpwork[3] = 0;
                    tmpwork[4] = 0;
                    tmpwork[5] = 0;
                    tmpwork[6] = 0;
                    tmpwork[7] = 0;

                    // Mode 0 puts the weapon's fixed (type, value) pairs from wep_fast_kouka_tbl
                    // ahead of the caller's slot pairs.
                    if (mode == 0) {
                        wlen = wep_fast_kouka_tbl[set_no - 100].Length / 2;
                        // tmpsj holds the level plus up to four pairs, so its length is capped at
                        // 9.
                        no = para.Length + (wlen * 2);
                        if (no > 9) {
                            no = 9;
                        }
                        short[] tmpsj = new short[no];
                        System.Array.Copy(para, 0, tmpsj, 0, para.Length);
                        // Shifts the caller's pairs right by wlen pairs, highest first. For
                        // example, para of length 5 with wlen 1 gives no = 1: para[3..4] moves to
                        // tmpsj[5..6] and para[1..2] to tmpsj[3..4], leaving tmpsj[1..2] for the
                        // fixed pair.
                        no = ((para.Length - (wlen * 2 + 1)) / 2);
                        for (; no >= 0; no--) {
                            if (no == 3) {
                                continue;
                            }
                            tmpsj[1 + no * 2 + wlen * 2] = para[1 + no * 2];
                            tmpsj[1 + no * 2 + wlen * 2 + 1] = para[1 + no * 2 + 1];
                        }
                        for (i = 0; i < wlen; i++) {
                            if (wep_fast_kouka_tbl[set_no - 100][i * 2] != 0) {
                                // When para carries at most the level, fixed pairs go straight
                                // into tmpwork: the value into the high byte of word 2, and the
                                // type into the high or low byte of word 6 + i/2, depending on
                                // whether i is even or odd.
                                if (para.Length <= 1) {
                                    tmpwork[2] = (short)((wep_fast_kouka_tbl[set_no - 100][i * 2 + 1] & 0xff) << 8);
                                    if (i % 2 == 0) {
                                        tmpwork[6 + (i / 2)] |= (short)((sbyte)(wep_fast_kouka_tbl[set_no - 100][i * 2] & 0xff) << 8);
                                    } else {
                                        tmpwork[6 + (i / 2)] |= (sbyte)(wep_fast_kouka_tbl[set_no - 100][i * 2] & 0xff);
                                    }
                                } else {
                                    // Otherwise the fixed pair fills pair i of tmpsj, and para is
                                    // switched to tmpsj only when the last fixed pair has a
                                    // nonzero type.
                                    tmpsj[1 + (i * 2 + 1)] = wep_fast_kouka_tbl[set_no - 100][i * 2 + 1];
                                    tmpsj[1 + i * 2] = wep_fast_kouka_tbl[set_no - 100][i * 2];
                                    if (i == wlen - 1) {
                                        para = tmpsj;
                                    }
                                }
                            }
                        }
                    }

                    // Packs para into the layout read by get_wep_param: para[0] as the 12-bit
                    // level, each slot value into the high byte of words 2–5, and each slot type
                    // into the bytes of words 6–7 in slot order.
                    if (para.Length > 0) {
                        tmpwork[1] = (short)(para[0] & 4095);
                        if (para.Length > 1) {
                            tmpwork[2] = (short)((((sbyte)para[2]) & 0xff) << 8);
                            tmpwork[6] |= (short)((sbyte)(para[1] & 0xff) << 8);
                        }
                        if (para.Length > 3) {
                            tmpwork[3] = (short)((((sbyte)para[4]) & 0xff) << 8);
                            tmpwork[6] |= (sbyte)(para[3] & 0xff);
                        }
                        if (para.Length > 5) {
                            tmpwork[4] = (short)((((sbyte)para[6]) & 0xff) << 8);
                            tmpwork[7] |= (short)((sbyte)(para[5] & 0xff) << 8);
                        }
                        if (para.Length > 7) {
                            tmpwork[5] = (short)((((sbyte)para[8]) & 0xff) << 8);
                            tmpwork[7] |= (sbyte)(para[7] & 0xff);
                        }
                    }
                    // Writes all eight words of the record, so any field not set in tmpwork is
                    // stored as 0.
                    Array.Copy(tmpwork, 0, app.scr_hensu, 1850 + warch_idx * 8, tmpwork.Length);
                    // Record numbers in list entries are 1-based, so index 0 becomes 1; a high
                    // byte of 0 gives no valid record for get_wep_param.
                    warch_idx += 1;
                    // For example, record index 2 with weapon 105 stores (3 << 8) | 5.
                    app.scr_hensu[1700 + slot_num] = (short)(((warch_idx & 0xff) << 8) | ((set_no - 100) & 0xff));
                    have_no = slot_num;
                }
            } else {
                // Other modes take an already-packed item, with the weapon number in the low 16
                // bits and the record number above the KEY_DIR_2 shift. Only the list entry is
                // written; the record is left as is.
                set_no = item & 0xffff;
                warch_idx = item >> KEY_DIR_2 & 0xffff;
                app.scr_hensu[1700 + slot_num] = (short)(((warch_idx & 0xff) << 8) | ((set_no - 100) & 0xff));
                have_no = slot_num;
            }
        }
        // Returns the list position used, or -1 when the capacity is exceeded or, in modes 0 and
        // 2, no record was free.
        return (have_no);
    }

    // アイテム欄から武器を削除
    //  mode 0:ゲーム上で破棄  1:ゲームロード時のクリア用
    private void del_have_wep_item(GameLib app, int list_idx, int mode)
    {
        // Mode 0 also clears the record named by the entry's high byte; other modes remove only
        // the list entry and keep the record.
        if (list_idx >= 0 && app.scr_hensu[1700 + list_idx] != -1) {
            int item;
            int i, j, tmp;
            if (mode == 0) {
                item = ((((short)app.scr_hensu[1700 + list_idx]) >> 8 & 0xff) - 1) * 8;
                if (item >= 0 && item < (8 * 150)) {
                    app.scr_hensu[1850 + item] = -1;
                    for (i = 1; i < 8; i++) {
                        app.scr_hensu[1850 + item + i] = 0;
                    }
                }
            }
            app.scr_hensu[1700 + list_idx] = -1;
            // Compacts the list by swapping each -1 with the next filled entry, which keeps the
            // order; e.g. A,-1,B,C becomes A,B,C,-1.
            for (i = list_idx; i < 150; i++) {
                if (app.scr_hensu[1700 + i] == -1) {
                    for (j = i + 1; j < 150; j++) {
                        if (app.scr_hensu[1700 + j] != -1) {
                            tmp = app.scr_hensu[1700 + i];
                            app.scr_hensu[1700 + i] = app.scr_hensu[1700 + j];
                            app.scr_hensu[1700 + j] = (short)tmp;
                            break;
                        }
                    }
                }
            }
        }
    }

    // アイテム欄から武器を削除
    //  mode 0:指定の武器を削除(リストは詰めない)  1:リストを詰める
    private void del_have_wep_item_list(GameLib app, int list_idx, int mode)
    {
        int i, j, tmp;
        // Mode 0 clears the record and the entry but leaves a gap, so several deletions can be
        // made before one compacting call; until then, counts and list-top lookups stop at the
        // gap.
        if (mode == 0) {
            if (list_idx >= 0 && app.scr_hensu[1700 + list_idx] != -1) {
                int item = ((((short)app.scr_hensu[1700 + list_idx]) >> 8 & 0xff) - 1) * 8;
                if (item >= 0 && item < (8 * 150)) {
                    app.scr_hensu[1850 + item] = -1;
                    for (i = 1; i < 8; i++) {
                        app.scr_hensu[1850 + item + i] = 0;
                    }
                }
                app.scr_hensu[1700 + list_idx] = -1;
            }
        }else {
            // Compacts from the start of the list, using the same swap as del_have_wep_item.
            for (i = 0; i < 150; i++) {
                if (app.scr_hensu[1700 + i] == -1) {
                    for (j = i + 1; j < 150; j++) {
                        if (app.scr_hensu[1700 + j] != -1) {
                            tmp = app.scr_hensu[1700 + i];
                            app.scr_hensu[1700 + i] = app.scr_hensu[1700 + j];
                            app.scr_hensu[1700 + j] = (short)tmp;
                            break;
                        }
                    }
                }
            }
        }
    }

    // アイテム欄から武器を削除(武器番号指定)  装備中なら装備も解除
    private void del_have_wep_item2(GameLib app, int item_no)
    {
        int i;
        int list_idx = -1;
        // Only the first character found equipping item_no goes through item_soubi and
        // ace_skill_reset.
        for (i = 0; i < player_num_get(app); i++) {
            if (app.scr_hensu[514 + i] == item_no) {
                item_soubi(app, 0, 9999, i, -1, 0);
                ace_skill_reset(app, i);
                break;
            }
        }
        // Finds the first held entry whose low byte equals item_no - 100 and deletes it together
        // with its record; the scan stops at the first -1.
        for (i = 0; i < 150; i++) {
            if (app.scr_hensu[1700 + i] == -1) {
                break;
            }
            if (((short)app.scr_hensu[1700 + i] & 0xff) == (item_no - 100)) {
                list_idx = i;
                break;
            }
        }
        if (list_idx != -1) {
            del_have_wep_item(app, list_idx, 0);
        }
    }

    // 派生の種類によるパラメータ表示用のデータ群数を返す
    private int getPtnNum_para_icon_tbl(int idx)
    {
        // Column 0 of the para_icon_tbl row is the pattern number; an index out of range gives -1.
        int ret = -1;
        if (idx >= 0 && idx < para_icon_tbl.Length) {
            ret = para_icon_tbl[idx][0];
        }
        return (ret);
    }

    // 派生の種類によるパラメータ表示用の倍率を返す
    private int getPtnScale_para_icon_tbl(int idx, int sca)
    {
        int ret = 100;
        if (idx >= 0 && idx < para_icon_tbl.Length) {
            // Scales column 1 by sca percent, e.g. 120 at sca 80 gives 96; an index out of range
            // gives 100.
            ret = para_icon_tbl[idx][1] * sca / 100;
        }
        return (ret);
    }

    // 武器派生のスロットを表示
    // mode 0,4:80% 1:100% ＋強化表示あり 2:空きスロットも表示 3:100%
    private void wep_option_draw(GameLib app, int x, int y, int param_idx, int mode)
    {
        int i;
        int wx = 0;
        int up;
        int flag;
        int tmp, tmp2;
        int mx, my;
        string str;
        // Horizontal spacing per slot, indexed by mode: 78 for modes 0 and 4, 175 for modes 1 and
        // 2, 120 for mode 3.
        int[] piece_offs_tbl = { 78, 175, 175, 120, 78 };
        flag = 0;
        for (i = flag; i < 4; i++) {
            tmp = get_wep_param(app, param_idx, 10 + i);
            // Mode 2 draws all four slots, including empty ones; other modes draw only typed
            // slots, and type 42 is never drawn.
            if (mode == 2 || tmp > 0) {
                if (tmp != 42) {
                    if (mode == 1) {
                        __setColor(app, 16777215);
                        setShadowColor(app, 0);
                        // up caps the displayed bonus: 100 normally, 25 for type KEY_DIR_8.
                        up = 100;
                        if (tmp == KEY_DIR_8) {
                            up = 25;
                        }
                        str = wepSlotStr[i];
                        drawString_sub(app, str, x + 60 + i * piece_offs_tbl[mode], y + 13, 9);
                        mx = getPtnNum_para_icon_tbl(tmp - 1);
                        my = getPtnScale_para_icon_tbl(tmp - 1, 100);
                        draw_ptn_sub(app, mx, x + i * piece_offs_tbl[mode], y + 41, my, my, 0);
                        tmp2 = get_wep_param(app, param_idx, 2 + i);
                        draw_kazu_str_sub(app, tmp2, 1, x + 138 - 65 - wx + i * piece_offs_tbl[mode], y + 52, 1, 8, 16);
                        __setColor(app, 65535);
                        // The ＋bonus is shown only while the value is under up, and it is clipped
                        // so that value plus bonus does not exceed up; e.g. value 95, level 10 and
                        // up 100 show ＋5.
                        if (app.slot_param_lv[i] > 0 && tmp2 < up) {
                            if (app.slot_param_lv[i] + tmp2 > up) {
                                tmp2 = up - tmp2;
                            } else {
                                tmp2 = app.slot_param_lv[i];
                            }
                            drawString_sub(app, "＋", x + 138 - 47 + 21 - wx + i * piece_offs_tbl[mode], y + 52, 8);
                            draw_kazu_str_sub(app, tmp2, 1, x + 138 - 47 + 53 - wx + i * piece_offs_tbl[mode], y + 52, 1, 8, KEY_DIR_1);
                        }
                    } else if (mode == 2) {
                        int x2 = x + 111;
                        int x3 = x + KEY_DIR_23;
                        int i2 = i - flag;
                        __setColor(app, 16777215);
                        setShadowColor(app, 0);
                        str = wepSlotStr[i];
                        drawString_sub(app, str, x2 + i2 * piece_offs_tbl[mode], y + 13, 9);
                        // An empty slot (type 0) shows the 空き label in place of an icon and value.
                        if (tmp > 0) {
                            mx = getPtnNum_para_icon_tbl(tmp - 1);
                            my = getPtnScale_para_icon_tbl(tmp - 1, 100);
                            draw_ptn_sub(app, mx, x3 + i2 * piece_offs_tbl[mode], y + 41, my, my, 0);
                            tmp2 = get_wep_param(app, param_idx, 2 + i);
                            draw_kazu_str_sub(app, tmp2, 1, x + 110 + i2 * piece_offs_tbl[mode], y + 52, 1, 8, KEY_DIR_1);
                        } else {
                            drawString_sub(app, "空き", x2 + i2 * piece_offs_tbl[mode], y + 52, 9);
                        }
                    } else if (mode == 3) {
                        __setColor(app, 16777215);
                        setShadowColor(app, 0);
                        mx = getPtnNum_para_icon_tbl(tmp - 1);
                        my = getPtnScale_para_icon_tbl(tmp - 1, 100);
                        draw_ptn_sub(app, mx, x - KEY_DIR_ALL + i * piece_offs_tbl[mode], y, my, my, 0);
                        tmp2 = get_wep_param(app, param_idx, 2 + i);
                        draw_kazu_str_sub(app, tmp2, 1, x + KEY_DIR_4 + i * piece_offs_tbl[mode], y + 11, 1, 8, KEY_DIR_1);
                    } else {
                        // Modes 0 and 4 draw the icon at 80% scale with the value beside it and no
                        // label.
                        mx = getPtnNum_para_icon_tbl(tmp - 1);
                        my = getPtnScale_para_icon_tbl(tmp - 1, 80);
                        draw_ptn_sub(app, mx, x + i * piece_offs_tbl[mode], y, my, my, 0);
                        draw_kazu_str_sub(app, get_wep_param(app, param_idx, 2 + i), 1, x + 61 - 4 + i * piece_offs_tbl[mode], y + 7 - 2, 1, 8, KEY_DIR_1);
                    }
                }
            }
        }
    }
}
