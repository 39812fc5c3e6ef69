/*
 * Handles the end of a battle: resolving an escape attempt, working out and granting post-battle
 * rewards, rolling dropped weapons, and small helpers for effect timing, multi-hit damage, slot
 * lookup and table copying. btl_escape_set is called repeatedly. While the acting character's flag
 * lacks the KEY_DIR_10 bit, it resolves the attempt and writes party status back into scr_hensu.
 * Otherwise it counts btlaniTime down and picks the next btl_pha. btl_pha_result_ini_set turns the
 * btl_get_* totals into final values through multipliers, percentage bonuses and caps, grants gold
 * and items, and calls btl_wep_get for weapon drops while there is room. Every method shares state
 * through the GameLib passed in, chiefly scr_hensu and sys_save, where a member's data sits at a
 * fixed base plus the member id read from scr_hensu[269 + slot].
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Escape step keyed on the acting character, app.btl_act_que_tbl[0]. mode 0 is the normal
    /// escape with movement, message and fade. Any nonzero mode can't fail, skips those, and sets
    /// btl_pha to KEY_DIR_2 directly.
    /// </summary>
    private void btl_escape_set(GameLib app, int mode)
    {
        int i, j;
        string s;
        Vector3 v;
        float f;
        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & KEY_DIR_10) == 0)
        {
            // Failure needs all three: btl_esc_flg false, mode 0 and scr_flg[142] not 2. So
            // scr_flg[142] == 2 or a nonzero mode forces success. The KEY_DIR_2 bit set here marks
            // the failure for the countdown branch, which then chooses phase 5.
            if (!app.btl_esc_flg && mode == 0 && app.scr_flg[142] != 2)
            {
                app.btlaniTime = 0;
                app.btl_chr_flg[app.btl_act_que_tbl[0]] |= KEY_DIR_2;
                btl_msg_log_set(app, string.Empty, "まわりこまれた！", KEY_DIR_16);
            }
            else
            {
                // Escaping forfeits everything gathered: experience, gold, item drops and every
                // bonus are zeroed.
                app.btl_mst_max = 0;
                app.btl_get_hunter_exp = 0;
                app.btl_get_exp = 0;
                app.btl_get_gold = 0;
                app.get_item_cnt = 0;
                app.btl_get_gold_bonus = (app.btl_get_exp_bonus = (app.btl_get_skill_point_bonus = 0));
                // Flags are cleared for every fighter in queue order. The status write-back below
                // uses i as a player slot and only runs for the first btl_ply_max values.
                for (i = 0; i < app.btl_chr_max; i++)
                {
                    app.btl_chr_flg[app.btl_act_que_tbl[i]] = 0;
                    app.btl_chr_flg2[app.btl_act_que_tbl[i]] &= 222299140;
                    if (i < app.btl_ply_max)
                    {
                        // j is the member id in party slot i. The status bits masked with 50688,
                        // and the counter of each active status, are copied into per-member
                        // scr_hensu entries so they outlive the battle. btl_pha_result_ini_set
                        // repeats the same write-back.
                        j = app.scr_hensu[269 + i];
                        app.scr_hensu[1040 + j] = (short)(app.btl_chr_stat[i] & 50688);
                        if ((app.btl_chr_stat[i] & SYS_KEY_BUTTON_OFF) != 0)
                        {
                            app.scr_hensu[832 + j] = app.btl_chr_stat_counter[i][1];
                        }
                        if ((app.btl_chr_stat[i] & SYS_KEY_BUTTON_MOVE_END) != 0)
                        {
                            app.scr_hensu[824 + j] = app.btl_chr_stat_counter[i][2];
                        }
                        if ((app.btl_chr_stat[i] & 16384) != 0)
                        {
                            app.scr_hensu[1029 + j] = app.btl_chr_stat_counter[i][KEY_DIR_17];
                        }
                        if ((app.btl_chr_stat[i] & 32768) != 0)
                        {
                            app.scr_hensu[1021 + j] = app.btl_chr_stat_counter[i][KEY_DIR_24];
                        }
                        // Only living players that have a scene object are moved, and only for
                        // mode 0. Each steps 5 units toward negative x through a transfer request.
                        if (app.btl_chr_hp[i] > 0 && GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]] != null && mode == 0)
                        {
                            v = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position;
                            v.x = v.x - 5f;
                            // A btl_chr_vector of 0 triggers one mirror of the model along x.
                            // Setting it to 1 stops a second flip.
                            if (app.btl_chr_hp[i] > 0 && app.btl_chr_vector[i] == 0)
                            {
                                app.btl_chr_vector[i] = 1;
                                M_postScale(0 + app.scr_hensu[269 + i], app.btl_chr_scale[i, 0] * -1f, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                            }
                            btl_chr_trans_req_set(app, i, v, 20f, 10, 0);
                        }
                        if (app.limit_efe_obj_id[i] != null)
                        {
                            g3d_del_req(app.limit_efe_obj_id[i]);
                        }
                    }
                }
                // Bit 8 is set only after the loop, which zeroed every fighter flag including this
                // one, so setting it earlier would be lost. The countdown branch reads it to run
                // the fade.
                app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 8;
                if (mode == 0)
                {
                    // With more than one player, the plural suffix follows the leader's name.
                    if (app.btl_ply_max != 1)
                    {
                        s = string.Format("{0}たちは", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                    }
                    else
                    {
                        s = string.Format("{0}は", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                    }
                    btl_msg_log_set(app, s, "逃げ出した", KEY_DIR_16);
                }
                efe_all_reset(0, 0);
                app.sftKeyChg = (app.sftKeyChg2 = 0);
                app.battle_flg = false;
                app.ply_escape_flg = true;
                if (app.scr_flg[142] == 2)
                {
                    app.scr_flg[KEY_DIR_24] = 1;
                }
            }
            // A successful mode-0 escape waits KEY_DIR_10 ticks for the fade, and a failed one
            // waits moji_time - 1. moji_time is then set to the same count.
            if (mode == 0)
            {
                if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0)
                {
                    app.btlaniTime = KEY_DIR_10;
                }
                else
                {
                    app.btlaniTime = (sbyte)(app.moji_time - 1);
                }
            }
            else
            {
                app.btl_pha = KEY_DIR_2;
            }
            app.moji_time = app.btlaniTime;
        }
        else
        {
            // Countdown branch. On reaching zero, the phase moves to KEY_DIR_2, or to 5 after a
            // failure. The failure case also clears bits 16 and 4 of the actor flag, since -17 and
            // -5 are their complements.
            app.btlaniTime--;
            if (app.btlaniTime <= 0)
            {
                app.btlaniTime = 0;
                app.btl_pha = KEY_DIR_2;
                if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & KEY_DIR_2) != 0)
                {
                    app.btl_pha = 5;
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -17;
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -5;
                }
            }
            if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0 && mode == 0)
            {
                // f starts at 1 and drops by 2/24 per elapsed tick, clamped at 0. For example, 6
                // ticks after KEY_DIR_10 gives 1 - 0.5 = 0.5, and 12 ticks reach 0. f is passed
                // with each player's stored colour.
                f = 1f - 0.041666668f * (KEY_DIR_10 - app.btlaniTime) * 2;
                if (f < 0f)
                {
                    f = 0f;
                }
                for (i = 0; i < app.btl_ply_max; i++)
                {
                    g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], f, 0);
                }
            }
        }
    }

    /// <summary>
    /// Builds the final battle rewards, stores them back into app, grants gold and items, and
    /// prepares result-screen counters. The math runs in long locals so products aren't bound by
    /// int range, and every figure is clamped before the casts back to int.
    /// </summary>
    private void btl_pha_result_ini_set(GameLib app)
    {
        int i, j, l;
        long org_hunter_exp = app.btl_get_hunter_exp;
        long org_exp = app.btl_get_exp;
        long org_exp_bonus = app.btl_get_exp_bonus;
        long org_gold = app.btl_get_gold;
        long org_gold_bonus = app.btl_get_gold_bonus;
        long org_skill_point = app.btl_get_skill_point;
        long org_skill_point_bonus = app.btl_get_skill_point_bonus;
        app.sftKeyChg = (app.sftKeyChg2 = 0);
        // The phase moves to KEY_DIR_5 and event work is reset before any reward math.
        app.btl_pha = KEY_DIR_5;
        btl_eve_work_init(app);
        // The rate factor is the sum of both rates minus one: rates 1 and 1 leave exp unchanged,
        // while 2 and 1 double it. Each deb* value multiplies by a further value + 1.
        org_exp *= app.get_exp_late + app.get_exp_late2 - 1;
        org_gold *= app.get_gold_late + app.get_gold_late2 - 1;
        org_exp *= app.debExpFlg + 1;
        org_skill_point *= app.debSklExpFlg + 1;
        org_gold *= app.debGldNum + 1;
        // This first cap means the bonuses below are computed from capped base amounts.
        if (org_exp > 9999999)
        {
            org_exp = 9999999;
        }
        if (org_gold > get_energy_max(app))
        {
            org_gold = get_energy_max(app);
        }
        if (org_skill_point > 9999)
        {
            org_skill_point = 9999;
        }
        // btl_exp_up_flg and btl_gold_up_flg add a full copy of the base to the bonus. The taihou
        // values are percentages, so 1000 gold with taihou_bonus_gold 20 adds 200.
        if (app.btl_exp_up_flg)
        {
            org_exp_bonus += org_exp;
        }
        if (app.btl_gold_up_flg)
        {
            org_gold_bonus += org_gold;
        }
        if (app.taihou_bonus_gold > 0)
        {
            org_gold_bonus += org_gold * app.taihou_bonus_gold / 100L;
        }
        if (app.taihou_bonus_exp > 0)
        {
            org_exp_bonus += org_exp * app.taihou_bonus_exp / 100L;
        }
        // For each living player, weapon parameters 9, 10 and 11 are percentage bonuses on exp,
        // skill points and gold, with -1 meaning absent. The weapon is read at scr_hensu[1694 +
        // member id].
        for (l = 0; l < app.btl_ply_max; l++)
        {
            long chk;
            if (app.btl_chr_hp[l] > 0)
            {
                chk = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + l]], 9);
                if (chk != -1)
                {
                    org_exp_bonus += org_exp * chk / 100L;
                }
                chk = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + l]], 10);
                if (chk != -1)
                {
                    org_skill_point_bonus += org_skill_point * chk / 100L;
                }
                chk = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + l]], 11);
                if (chk != -1)
                {
                    org_gold_bonus += org_gold * chk / 100L;
                }
                // The value of effect 133 is a repeat count. For each of the 151 bits set in the
                // member's bit field at 602 + id * KEY_DIR_1, bskill_exp_add runs that many times.
                // A count of 2 with 3 bits set makes 6 calls.
                chk = soubi_kouka_chk(app, l, 133);
                if (chk != 0)
                {
                    for (i = 0; i < 151; i++)
                    {
                        if (sint_bit_get(app, app.scr_hensu, 602 + app.scr_hensu[269 + l] * KEY_DIR_1, KEY_DIR_1, i + 1) != 0)
                        {
                            for (j = 0; j < chk; j++)
                            {
                                bskill_exp_add(app, l, i);
                            }
                        }
                    }
                }
            }
        }
        // Caps are reapplied after each bonus stage so the next stage starts from bounded values.
        if (org_exp > 9999999)
        {
            org_exp = 9999999;
        }
        if (org_gold > get_energy_max(app))
        {
            org_gold = get_energy_max(app);
        }
        if (org_exp_bonus > 9999999)
        {
            org_exp_bonus = 9999999;
        }
        if (org_skill_point_bonus > 9999)
        {
            org_skill_point_bonus = 9999;
        }
        if (org_gold_bonus > 9999999)
        {
            org_gold_bonus = get_energy_max(app);
        }
        // These three checks pass -1 instead of a player index. Their results are percentages
        // added on exp, skill points and gold.
        long chk2 = soubi_kouka_chk(app, -1, KEY_DIR_28);
        if (chk2 != 0)
        {
            org_exp_bonus += org_exp * chk2 / 100L;
        }
        chk2 = soubi_kouka_chk(app, -1, KEY_DIR_30);
        if (chk2 != -1)
        {
            org_skill_point_bonus += org_skill_point * chk2 / 100L;
        }
        chk2 = soubi_kouka_chk(app, -1, KEY_DIR_29);
        if (chk2 != -1)
        {
            org_gold_bonus += org_gold * chk2 / 100L;
        }
        if (org_exp > 9999999)
        {
            org_exp = 9999999;
        }
        if (org_gold > get_energy_max(app))
        {
            org_gold = get_energy_max(app);
        }
        if (org_exp_bonus > 9999999)
        {
            org_exp_bonus = 9999999;
        }
        if (org_skill_point_bonus > 9999)
        {
            org_skill_point_bonus = 9999;
        }
        if (org_gold_bonus > 9999999)
        {
            org_gold_bonus = get_energy_max(app);
        }
        // Each copy of item 527 adds the current bonus and the base again. With one copy, exp 100
        // and bonus 20 become a bonus of 20 + 20 + 100 = 140. Item 528 does the same for gold.
        if (get_have_item_num(app, 527, 1, 0) > 0)
        {
            org_exp_bonus += org_exp_bonus * get_have_item_num(app, 527, 1, 0);
            org_exp_bonus += org_exp * get_have_item_num(app, 527, 1, 0);
        }
        if (get_have_item_num(app, 528, 1, 0) > 0)
        {
            org_gold_bonus += org_gold_bonus * get_have_item_num(app, 528, 1, 0);
            org_gold_bonus += org_gold * get_have_item_num(app, 528, 1, 0);
        }
        if (org_exp > 9999999)
        {
            org_exp = 9999999;
        }
        if (org_gold > get_energy_max(app))
        {
            org_gold = get_energy_max(app);
        }
        if (org_skill_point >= 9999)
        {
            org_skill_point = 9999;
        }
        if (org_exp_bonus > 9999999)
        {
            org_exp_bonus = 9999999;
        }
        if (org_gold_bonus > 9999999)
        {
            org_gold_bonus = get_energy_max(app);
        }
        if (org_skill_point_bonus >= 9999)
        {
            org_skill_point_bonus = 9999;
        }
        // Hunter experience passes through unchanged, untouched by any multiplier or cap.
        app.btl_get_hunter_exp = (int)org_hunter_exp;
        app.btl_get_exp = (int)org_exp;
        app.btl_get_exp_bonus = (int)org_exp_bonus;
        app.btl_get_gold = (int)org_gold;
        app.btl_get_gold_bonus = (int)org_gold_bonus;
        app.btl_get_skill_point = (int)org_skill_point;
        app.btl_get_skill_point_bonus = (int)org_skill_point_bonus;
        // i counts how many of 20, 200, 2000 and 20000 org_exp reaches, stopping at 4.
        // loop_exp_point is 8·(i-1)·i + 6. Under 200 gives 6, 200–1999 gives 22, 2000–19999 gives
        // 54, and 20000 up gives 102.
        i = 0;
        j = 10;
        while (i < 4)
        {
            if (org_exp / (j * 2) == 0L)
            {
                break;
            }
            i++;
            j *= 10;
        }
        app.loop_exp_point = (short)(8 * (i - 1) * i + 6);
        // All six party slots are scanned, skipping -1. The status write-back applies only inside
        // btl_ply_max. The check on 394 + id and 1115 + id runs for every member: when positive, a
        // negative value at 746 + id * 2 is raised to 0.
        for (i = 0; i < 6; i++)
        {
            int member_id = app.scr_hensu[269 + i];
            if (member_id != -1)
            {
                if (i < app.btl_ply_max)
                {
                    app.scr_hensu[1040 + member_id] = (short)(app.btl_chr_stat[i] & 50688);
                    if ((app.btl_chr_stat[i] & SYS_KEY_BUTTON_OFF) != 0)
                    {
                        app.scr_hensu[832 + member_id] = app.btl_chr_stat_counter[i][1];
                    }
                    if ((app.btl_chr_stat[i] & SYS_KEY_BUTTON_MOVE_END) != 0)
                    {
                        app.scr_hensu[824 + member_id] = app.btl_chr_stat_counter[i][2];
                    }
                    if ((app.btl_chr_stat[i] & 16384) != 0)
                    {
                        app.scr_hensu[1029 + member_id] = app.btl_chr_stat_counter[i][KEY_DIR_17];
                    }
                    if ((app.btl_chr_stat[i] & 32768) != 0)
                    {
                        app.scr_hensu[1021 + member_id] = app.btl_chr_stat_counter[i][KEY_DIR_24];
                    }
                }
                if (sint_get2(app, app.scr_hensu, 394 + member_id, 1115 + member_id) > 0)
                {
                    if (sint_get(app, app.scr_hensu, 746 + member_id * 2) < 0)
                    {
                        sint_set(app, app.scr_hensu, 746 + member_id * 2, 0);
                    }
                }
            }
        }
        // Drop numbers 100–259 are weapons. They are built with rolled slots only while below
        // get_now_wep_have_max; otherwise getWepSetIdx is -1. Counter 1073 grows for every weapon
        // drop, kept or not. Other items are added only while fewer than 99 are held, and negative
        // entries are skipped.
        for (i = 0; i < app.get_item_cnt; i++)
        {
            if (app.getItem[i] >= 0)
            {
                if (app.getItem[i] >= 100 && app.getItem[i] < 260)
                {
                    if (get_have_wep_num(app) < get_now_wep_have_max(app))
                    {
                        app.getWepSetIdx[i] = (short)btl_wep_get(app, app.getItem[i], app.getItemEmyLv[i], app.getItemRareLv[i]);
                    }
                    else
                    {
                        app.getWepSetIdx[i] = -1;
                    }
                    Update_Counter(app, 1073, 1);
                }
                else if (get_have_item_num(app, app.getItem[i], 0, 0) < 99)
                {
                    item_chk(app, app.getItem[i], 1);
                }
            }
        }
        // Base gold and bonus gold are granted in two separate calls.
        hen_gold_add(app, app.btl_get_gold);
        hen_gold_add(app, app.btl_get_gold_bonus);
        app.eat_gem_no = 0;
        app.genCnt = 0;
        app.result_phase = 0;
        app.btl_result_flg = true;
        app.btlaniTime2 = 0;
        app.kakin_makechisiki_flg = false;
        // sys_save[81] counts results. Every sixth one resets it and picks a random pair index
        // from result_kmame_chishiki. All other results step sys_save[89] through the
        // result_mame_chishiki pairs in order, wrapping to 0.
        app.sys_save[81]++;
        if (app.sys_save[81] == 6)
        {
            app.kakin_makechisiki_flg = true;
            app.sys_save[81] = 0;
            app.kakin_mamechisiki_idx = (sbyte)(srnd(app) % (result_kmame_chishiki.Length / 2));
        }
        else
        {
            app.mamechisiki_idx = app.sys_save[89];
            app.sys_save[89]++;
            if (app.sys_save[89] >= result_mame_chishiki.Length / 2)
            {
                app.sys_save[89] = 0;
            }
        }
        // Runs only when btl_short_cut_num is under KEY_DIR_2 and scr_flg[142] isn't 2. Every
        // third such battle adds 1 to kakin_hensu[0], capped at 99999, saves it, and appends item
        // 98. Every sixth appends item 536 and grants it if under 99. Both are appended after the
        // drop loop, so that loop never handles them.
        if (app.btl_short_cut_num < KEY_DIR_2 && app.scr_flg[142] != 2)
        {
            app.sys_save[KEY_DIR_ANA_ALL3]++;
            if (app.sys_save[KEY_DIR_ANA_ALL3] >= 3)
            {
                app.sys_save[KEY_DIR_ANA_ALL3] = 0;
                sint_add(app, app.kakin_hensu, 0, 1);
                if (sint_get(app, app.kakin_hensu, 0) >= 99999)
                {
                    sint_set(app, app.kakin_hensu, 0, 99999);
                }
                data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                kakin_point_update(app);
                app.getItem[(int)app.get_item_cnt] = 98;
                app.get_item_cnt++;
            }
            app.sys_save[69]++;
            if (app.sys_save[69] >= 6)
            {
                app.getItem[(int)app.get_item_cnt] = 536;
                app.sys_save[69] = 0;
                if (get_have_item_num(app, app.getItem[(int)app.get_item_cnt], 0, 0) < 99)
                {
                    item_chk(app, app.getItem[(int)app.get_item_cnt], 1);
                }
                app.get_item_cnt++;
            }
        }
    }
    
    private void btl_rank_achivement_chk(GameLib app, int rank) {
    }

    /// <summary>
    /// Creates one owned weapon of item_no and returns the index given by add_have_wep_item.
    /// lv_range = emy_lv / 2, clamped to 1..100, so 0 and 1 both give 1. rare raises both the plus
    /// value and the slot levels. app.slot_param_mode and slot_param_lv hold up to 4 (mode, level)
    /// pairs while the weapon is built.
    /// </summary>
    private int btl_wep_get(GameLib app, int item_no, int emy_lv, int rare)
    {
        int lv_range = emy_lv / 2;
        int fixed_cnt = 0;
        int plus_val = 0;
        int slot_max = 0;
        int rnd_max, i, j, rnd;
        int set_idx = -1;
        for (i = 0; i < 4; i++)
        {
            app.slot_param_mode[i] = 0;
            app.slot_param_lv[i] = 0;
        }
        if (lv_range > 100)
        {
            lv_range = 100;
        }
        else if (lv_range == 0)
        {
            lv_range = 1;
        }
        // There is a KEY_DIR_6 percent chance of a plus value. Each try draws 1..lv_range and
        // keeps it when srnd % value is 0 or less. So 1 always stays and 5 stays about one time in
        // five. A rejected try resets to 0 and retries, which favours small values.
        if (srnd(app) % 100 < KEY_DIR_6)
        {
            while (true)
            {
                plus_val += srnd(app) % lv_range + 1;
                if (srnd(app) % plus_val <= 0)
                {
                    break;
                }
                plus_val = 0;
            }
        }
        // rare adds 5 per level on top, even when no plus value was rolled.
        plus_val += rare * 5;
        // slot_param_mode_rnd_tbl holds (threshold, used) pairs. The used flags are cleared per
        // weapon, so each mode can be picked at most once.
        rnd_max = slot_param_mode_rnd_tbl.Length / 2;
        for (j = 0; j < rnd_max; j++)
        {
            slot_param_mode_rnd_tbl[j * 2 + 1] = 0;
        }
        // Fixed effects from wep_fast_kouka_tbl[item_no - 100] fill the slots that have nonzero
        // modes. slot_max becomes one more than the fixed count, at most 4, so a weapon gets one
        // random slot unless four are fixed. An empty row leaves slot_max at 0.
        for (i = 0; i < wep_fast_kouka_tbl[item_no - 100].Length / 2; i++)
        {
            if (wep_fast_kouka_tbl[item_no - 100][i * 2] != 0)
            {
                app.slot_param_mode[i] = wep_fast_kouka_tbl[item_no - 100][i * 2];
                app.slot_param_lv[i] = wep_fast_kouka_tbl[item_no - 100][i * 2 + 1];
                fixed_cnt++;
            }
            if (fixed_cnt < 4)
            {
                slot_max = fixed_cnt + 1;
            }
            else
            {
                slot_max = fixed_cnt;
            }
        }
        // Random slot: rnd in 0..109 picks the first mode j whose threshold exceeds it. A
        // threshold of -1, or a mode already used, decrements i so the same slot is rolled again.
        // If rnd isn't below any threshold, the slot keeps mode 0.
        for (i = fixed_cnt; i < slot_max; i++)
        {
            rnd = srnd(app) % 110;
            for (j = 0; j < rnd_max; j++)
            {
                if (rnd < slot_param_mode_rnd_tbl[j * 2])
                {
                    if (slot_param_mode_rnd_tbl[j * 2] != -1 && slot_param_mode_rnd_tbl[j * 2 + 1] == 0)
                    {
                        int param_lv;
                        app.slot_param_mode[i] = (short)(1 + j);
                        // Level = 10 + (1..lv_range) + 4 per rare. It is accepted when srnd %
                        // (level - 10) is 0 or less, so 11 always passes and 20 about one time in
                        // ten. Mode KEY_DIR_8 quarters the level, tests level - 1 instead, and
                        // caps at KEY_DIR_11; other modes cap at 100.
                        while (true)
                        {
                            param_lv = 10;
                            param_lv += srnd(app) % lv_range + 1;
                            param_lv += rare * 4;
                            if (app.slot_param_mode[i] == KEY_DIR_8)
                            {
                                param_lv /= 4;
                                if (srnd(app) % (param_lv - 1) <= 0)
                                {
                                    break;
                                }
                            }
                            else if (srnd(app) % (param_lv - 10) <= 0)
                            {
                                break;
                            }
                        }
                        if (app.slot_param_mode[i] == KEY_DIR_8)
                        {
                            if (param_lv > KEY_DIR_11)
                            {
                                param_lv = KEY_DIR_11;
                            }
                        }
                        else if (param_lv > 100)
                        {
                            param_lv = 100;
                        }
                        app.slot_param_lv[i] = (short)param_lv;
                        slot_param_mode_rnd_tbl[j * 2 + 1] = 1;
                    }
                    else
                    {
                        i--;
                    }
                    break;
                }
            }
        }
        // The pairs are packed into an 8-entry array for wep_yusen_option_set, which may rewrite
        // them, and then copied back.
        short[] array = new short[8];
        for (i = 0; i < 4; i++)
        {
            array[i * 2] = app.slot_param_mode[i];
            array[i * 2 + 1] = app.slot_param_lv[i];
        }
        wep_yusen_option_set(app, item_no, array, 0);
        for (i = 0; i < 4; i++)
        {
            app.slot_param_mode[i] = array[i * 2];
            app.slot_param_lv[i] = array[i * 2 + 1];
        }
        // Each branch passes plus_val followed by the first slot_max (mode, level) pairs. slot_max
        // can only be 0 to 4.
        if (slot_max == 0)
        {
            set_idx = add_have_wep_item(app, item_no, 2, new short[]
            {
                (short)plus_val
            });
        }
        else if (slot_max == 1)
        {
            set_idx = add_have_wep_item(app, item_no, 2, new short[]
            {
                (short)plus_val,
                app.slot_param_mode[0],
                app.slot_param_lv[0]
            });
        }
        else if (slot_max == 2)
        {
            set_idx = add_have_wep_item(app, item_no, 2, new short[]
            {
                (short)plus_val,
                app.slot_param_mode[0],
                app.slot_param_lv[0],
                app.slot_param_mode[1],
                app.slot_param_lv[1]
            });
        }
        else if (slot_max == 3)
        {
            set_idx = add_have_wep_item(app, item_no, 2, new short[]
            {
                (short)plus_val,
                app.slot_param_mode[0],
                app.slot_param_lv[0],
                app.slot_param_mode[1],
                app.slot_param_lv[1],
                app.slot_param_mode[2],
                app.slot_param_lv[2]
            });
        }
        else if (slot_max == 4)
        {
            set_idx = add_have_wep_item(app, item_no, 2, new short[]
            {
                (short)plus_val,
                app.slot_param_mode[0],
                app.slot_param_lv[0],
                app.slot_param_mode[1],
                app.slot_param_lv[1],
                app.slot_param_mode[2],
                app.slot_param_lv[2],
                app.slot_param_mode[3],
                app.slot_param_lv[3]
            });
        }
        return set_idx;
    }

    /// <summary>
    /// Clears event locks and flags, and resets queue positions through btl_que_chr_pos_ini_init.
    /// </summary>
    private void btl_eve_work_init(GameLib app) {
        app.btl_last_flg = (app.btl_tut_flg = 0);
        app.scr_btl_sakusen_lock = 0;
        app.unipar_tenmetu_cnt = (app.unipar_tenmetu_flg = 0);
        app.gpst_disp_flg = 0;
        btl_que_chr_pos_ini_init(app);
        app.efe_tame_lock = (app.que_irekae_lock = 0);
    }
    
    /// <summary>
    /// Resets battle wait conditions: indices and labels go to -1 and wait data to 0. The first
    /// KEY_DIR_SC_UP entries of toki_btl_skl_use_select also go to -1.
    /// </summary>
    private void btl_wait_jyoken_reset(GameLib app) {
        app.scr_btl_wait_idx = -1;
        for (int i = 0; i < 4; i++)
        {
            app.scr_btl_wait[i] = 0;
            app.scr_btl_wait_chr[i] = 0;
            app.scr_btl_wait_dat[i] = 0;
            app.scr_btl_wait_label[i] = -1;
        }
        app.btl_skl_use_select = -1;
        app.btl_chr_no_death = 0;
        app.btl_chr_one_death = 0;
        app.btl_end_chr = -1;
        app.btl_eve_target = -1;
        app.btl_menu_sel_chr = 0;
        for (int i = 0; i < KEY_DIR_SC_UP; i++)
        {
            app.toki_btl_skl_use_select[i] = -1;
        }
    }

    /// <summary>
    /// Maps a script character number to a battle slot. Numbers 220 and up count the filled leading
    /// party slots (up to 4) and add num - 220, so three members and num 221 give 4. Numbers
    /// 210–219 search the party for member id num - 210. Unmatched ids and numbers below 210 give
    /// 0.
    /// </summary>
    private int btl_chr_idx_get(GameLib app, int num) {
        int idx = 0;
        if (num >= 220)
        {
            int i;
            for (i = 0; i < 4; i++)
            {
                if (app.scr_hensu[269 + i] < 0)
                {
                    break;
                }
            }
            idx = i + (num - 220);
        }
        else if (num >= 210)
        {
            int member_id = num - 210;
            for (int i = 0; i < 4; i++)
            {
                if (app.scr_hensu[269 + i] == member_id)
                {
                    idx = i;
                    break;
                }
            }
        }
        return idx;
    }

    /// <summary>
    /// Returns 1 only for enemy slots (idx &gt;= btl_ply_max) whose monster number, read at idx -
    /// btl_ply_max, appears in non_jaaku_mon_tbl. Player slots give 0.
    /// </summary>
    private int non_jaaku_mon_chk(GameLib app, int idx) {
        int result = 0;
        if (idx >= app.btl_ply_max)
        {
            int max = non_jaaku_mon_tbl.Length;
            for (int i = 0; i < max; i++)
            {
                if (non_jaaku_mon_tbl[i] == app.btl_emy_no[idx - app.btl_ply_max])
                {
                    result = 1;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Requests the visual effects for one hit of a skill, only outside auto battle and when
    /// sys_save[KEY_DIR_8] is 1. Table rows are (skill, effect, wait offset, wait mode), and only
    /// the first row matching app.skillIdxSta is used. Wait mode 1 passes the wait as is; other
    /// modes scale it by 100 / KEY_DIR_16 and negate it. effect_set_flg stays true only while
    /// requests are made.
    /// </summary>
    private void skl_ran_efe_req(GameLib app, int wait, int tag, int atk_num, int max_atk_num) {
        if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1)
        {
            int i, max;
            float size = 1f;
            int atk_chr = app.btl_act_que_tbl[0];
            app.effect_set_flg = true;
            efe_pos_set(app, tag, 0);
            max = ran_efe_draw_tbl.Length;
            for (i = 0; i < max; i++)
            {
                if (ran_efe_draw_tbl[i][0] == app.skillIdxSta)
                {
                    // Skills 87 through 150 keep size 1; all others are sized to the target.
                    if (app.skillIdxSta < 87 || app.skillIdxSta >= 151)
                    {
                        size = btl_efe_size_get(app, tag);
                    }
                    if (ran_efe_draw_tbl[i][3] == 1)
                    {
                        app.battle_efe_idx = (short)effect_request(ran_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait - ran_efe_draw_tbl[i][2], size, tag_pos_vec_get(app, atk_chr), tag_pos_vec_get(app, tag));
                    }
                    else
                    {
                        app.battle_efe_idx = (short)effect_request(ran_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, (wait - ran_efe_draw_tbl[i][2]) * 100 / KEY_DIR_16 * -1, size, tag_pos_vec_get(app, atk_chr), tag_pos_vec_get(app, tag));
                    }
                    break;
                }
            }
            // On the last hit (atk_num equal to max_atk_num - 1), the end-effect table is also
            // searched. Its offset is added to wait instead of subtracted, and its size always
            // comes from the target.
            if (max_atk_num - 1 == atk_num)
            {
                max = ran_end_efe_draw_tbl.Length;
                for (i = 0; i < max; i++)
                {
                    if (ran_end_efe_draw_tbl[i][0] == app.skillIdxSta)
                    {
                        if (ran_end_efe_draw_tbl[i][3] == 1)
                        {
                            app.battle_efe_idx = (short)effect_request(ran_end_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait + ran_end_efe_draw_tbl[i][2], btl_efe_size_get(app, tag), tag_pos_vec_get(app, atk_chr), tag_pos_vec_get(app, tag));
                        }
                        else
                        {
                            app.battle_efe_idx = (short)effect_request(ran_end_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, (wait + ran_end_efe_draw_tbl[i][2]) * 100 / KEY_DIR_16 * -1, btl_efe_size_get(app, tag), tag_pos_vec_get(app, atk_chr), tag_pos_vec_get(app, tag));
                        }
                        break;
                    }
                }
            }
            app.effect_set_flg = false;
        }
    }

    /// <summary>
    /// Returns the damage display wait for hit wait_idx of skill skl_idx. A row with -1 in column 1
    /// is linear: column 2 + column 3 × wait_idx, so 10 + 4 × 2 = 18. Otherwise columns 1 onward
    /// list each hit's wait. shared_data.wait_ofs is added in both cases, but an out-of-range hit
    /// or unknown skill returns plain 0.
    /// </summary>
    private int skill_draw_dam_wait_get(GameLib app, int skl_idx, int wait_idx, int max) {
        int tbl_max = ran_dam_draw_wait.Length;
        for (int i = 0; i < tbl_max; i++)
        {
            if (ran_dam_draw_wait[i][0] == skl_idx)
            {
                if (ran_dam_draw_wait[i][1] == -1)
                {
                    return ran_dam_draw_wait[i][2] + ran_dam_draw_wait[i][3] * wait_idx + shared_data.wait_ofs;
                }
                if (ran_dam_draw_wait[i].Length <= 1 + wait_idx)
                {
                    return 0;
                }
                return ran_dam_draw_wait[i][1 + wait_idx] + shared_data.wait_ofs;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns 1 when equipment effect 94 is present for idx, else 0.
    /// </summary>
    private int non_death_chk(GameLib app, int idx) {
        int result = 0;
        if (soubi_kouka_chk(app, idx, 94) != 0)
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Splits dam into max hits and sends each to dam_draw_req_sub, with the wait rising by one per
    /// hit. The returned damage is totalled in all_damage_point. flg 99 skips every hit and only
    /// sets keep_snd_wait; other flags set keep_atk_wait. Both end as wait + (max - 1) × 2, so wait
    /// 10 with 3 hits gives 14.
    /// </summary>
    private void plu_hit_dam_set(GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg) {
        int i;
        int org_dam = dam;
        if (flg != 99)
        {
            app.all_damage_point = 0;
        }
        for (i = 0; i < max; i++)
        {
            if (flg != 99)
            {
                dam = org_dam;
                // Unless dam_non_hendou is set, mode 0 halves each hit and other modes divide by
                // max, keeping at least 1 for nonzero damage. For example, 100 over 4 hits is 50
                // each in mode 0 and 25 in mode 1.
                if (org_dam != 0 && !app.dam_non_hendou)
                {
                    if (mode == 0)
                    {
                        dam >>= 1;
                    }
                    else
                    {
                        dam /= max;
                    }
                    if (dam <= 0)
                    {
                        dam = 1;
                    }
                }
                // A btl_chr_def of -1 gives a KEY_DIR_ANA_ALL percent chance to zero the hit. flg
                // 6 or equipment effect 112 blocks this.
                if (app.btl_chr_def[idx] == -1 && flg != 6 && soubi_kouka_chk(app, idx, 112) == 0 && srnd(app) % 100 < KEY_DIR_ANA_ALL)
                {
                    dam = 0;
                }
                // Damage is passed in negated, and the result is negated again for the total.
                dam = dam_draw_req_sub(app, idx, dam * -1, wait + i, flg);
                app.all_damage_point += dam * -1;
                if (dam != 0)
                {
                    skl_combo_num_add(app, use_idx);
                }
                // dam_draw_position steps once per hit and cycles through 0..6.
                app.dam_draw_position++;
                if (app.dam_draw_position >= 7)
                {
                    app.dam_draw_position = 0;
                }
            }
        }
        if (flg != 99)
        {
            app.keep_atk_wait = (sbyte)(wait + (i - 1) * 2);
        }
        else
        {
            app.keep_snd_wait = (sbyte)(wait + (i - 1) * 2);
        }
    }
    
    private void chr_non_draw_req(GameLib app, int skl_no, int chr_no) {
    }
    
    private void dam_sound_req(GameLib app, int skl_idx, int num, int wait) {
    }
    
    private void one_btl_mon_name_get(GameLib app, int tbl_idx, System.Text.StringBuilder name) {
        name.Append(monster_name_tbl[tbl_idx]);
    }
    
    /// <summary>
    /// Fills btl_mon_name with the names of the group's non-negative entries among its 4 slots,
    /// packed from index 0 so gaps leave no holes. One StringBuilder is reused for every name.
    /// </summary>
    private void btl_mon_name_get(GameLib app, int tbl_idx) {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        int num = 0;
        for (int i = 0; i < 4; i++)
        {
            int mon_idx = app.now_monster_group_tbl[i];
            if (mon_idx >= 0)
            {
                stringBuilder.Length = 0;
                one_btl_mon_name_get(app, mon_idx, stringBuilder);
                app.btl_mon_name[num] = stringBuilder.ToString();
                num++;
            }
        }
    }

    /// <summary>
    /// Copies the first max skill ids of monster table row tbl_idx into the enemy's skill list. Ids
    /// at or past the length of skill_name_tbl are replaced with 109.
    /// </summary>
    private void monster_skill_tbl_set(GameLib app, int chr_idx, int tbl_idx, int max) {
        int num = skill_name_tbl.Length;
        for (int i = 0; i < max; i++)
        {
            app.btl_emy_skill[chr_idx][i] = monster_skill_tbl[tbl_idx][i];
            if (app.btl_emy_skill[chr_idx][i] >= num)
            {
                app.btl_emy_skill[chr_idx][i] = 109;
            }
        }
    }
}
