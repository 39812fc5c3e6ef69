/*
 * Runs the per-action bookkeeping of a battle and the defeat menu that follows a lost battle.
 * btl_data_ini resets the shared GameLib state at the start of each queued action, and
 * tag_req_wait_set and tag_emy_chr_chg_chk use that state to stagger hit timing and decide whether
 * a target may be changed. dam_draw_req_sub, all_stat_set and the parameter helpers draw damage,
 * track overkill and apply status bundles. q_select drives the three-entry menu shown after
 * defeat: revive for a pending 50-point cost, retry, or leave. Retry relies on btl_retry_data_init
 * having copied the script flags, variables and field before the fight, because btl_retry writes
 * those copies back.
 */
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Gives enemies that appear in btl_tag_set_tbl staggered request wait times, 6 apart in scan
    /// order. It acts only when the saved BattleSpeedUp option is 1, auto battle is off and
    /// btl_auto_flg_chg_chk_flg is false. Example: three distinct matching indices receive 0, 6 and
    /// 12.
    /// </summary>
    void tag_req_wait_set(GameLib app, int tag)
    {
        int i;
        int t1;
        int dat;
        int start;
        int j;
        int chr_idx;

        dat = 0;

        if (app.btl_auto_flg_chg_chk_flg == false && app.sys_save[SID.BattleSpeedUp] == 1)
        {
            if (app.btl_auto_flg == false)
            {
                // The 100 check flags are cleared first, so each call numbers its targets again
                // from 0.
                for (i = 0; i < 100; i++)
                {
                    app.btl_req_wait_time_chk[i] = false;
                }
                start = 0;
                chr_idx = start + app.btl_ply_max;

                // A tag below btl_ply_max scans slots 0 to btl_ply_max-1. Any other tag scans the
                // fixed range 5 to 10, because the loop bound is exclusive.
                if (tag >= app.btl_ply_max)
                {
                    start = 5;
                    chr_idx = 11;

                }

                for (j = start; j < chr_idx; j++)
                {
                    t1 = area_emy_idx_get(app, j);

                    if (t1 != -1)
                    {
                        for (i = 0; i < app.tag_set_idx_max; i++)
                        {
                            if (app.btl_tag_set_tbl[i] == t1)
                            {
                                // The check flag stops an index that two slots map to from being
                                // given a second, later wait. The break ends the table search once
                                // that index has its wait.
                                if (app.btl_req_wait_time_chk[t1] == false)
                                {
                                    // The wait is stored as an sbyte, so the running total must
                                    // stay within that range for the value to be kept as computed.
                                    app.btl_req_wait_time[t1] = (sbyte)dat;
                                    app.btl_req_wait_time_chk[t1] = true;
                                    dat += 6;
                                    break;
                                }
                            }
                        }
                    }

                }

            }
        }


    }

    /// <summary>
    /// Returns 1 when the chosen item or skill allows the target to be changed and 0 when it does
    /// not. selBtl 1 checks the selected item and selBtl 2 or 99 checks the starting skill. Any
    /// other selBtl returns 1 unchanged.
    /// </summary>
    int tag_emy_chr_chg_chk(GameLib app)
    {
        int ret;
        int t1;
        ret = 1;

        if (app.selBtl == 1)
        {
            // Column 2 of the item's effect row is a bit set. If any of bits 30, 20, 19, 17, 16 or
            // 9 is set, changing the target is refused.
            if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & ((1 << 30) | (1 << 20) | (1 << 19) | (1 << 17) | (1 << 16) | (1 << 9))) != 0)
            {
                ret = 0;
            }
            else
            {
                ret = 1;
            }

        }
        else if (app.selBtl == 99 || app.selBtl == 2 || app.selBtl == 99)
        {
            // Skills in the range from Chr2_128_MeteoEX up to, but not including, Mahou_Str_Kaihi
            // always give 0.
            if (app.skillIdxSta >= (int)SID.Chr2_128_MeteoEX && app.skillIdxSta < (int)SID.Mahou_Str_Kaihi)
            {
                ret = 0;
            }
            else if (skill_data_tbl[app.skillIdxSta][3] == 2 ||
                skill_data_tbl[app.skillIdxSta][3] == 10 ||
                skill_data_tbl[app.skillIdxSta][3] == 11 ||
                skill_data_tbl[app.skillIdxSta][3] == 8 ||
                skill_data_tbl[app.skillIdxSta][3] == 6 ||
                (skill_data_tbl[app.skillIdxSta][2] == 2 && skill_data_tbl[app.skillIdxSta][3] == 16) ||
                (skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == 16))
            {
                // For the listed skill kinds (column 3), the target is locked only when
                // living_chr_get reports at most one and the skill lies from Botan_Kaihuku up to
                // Chr2_128_MeteoEX.
                if (living_chr_get(app, 0) <= 1 && app.skillIdxSta >= (int)SID.Botan_Kaihuku && app.skillIdxSta < (int)SID.Chr2_128_MeteoEX)
                {
                    ret = 0;
                }

            }

            // Column 8 holds the target type, and every type listed here, plus kind 2 in column 3,
            // gives 0. Because this check follows the earlier ones, it can set 0 but never
            // restores 1.
            if (skill_data_tbl[app.skillIdxSta][8] == (int)BATTLE_TARGET.SraightAll
                || skill_data_tbl[app.skillIdxSta][8] ==(int)BATTLE_TARGET.Extra_inferno || skill_data_tbl[app.skillIdxSta][8] ==(int)BATTLE_TARGET.Name_flare || skill_data_tbl[app.skillIdxSta][8] ==(int) BATTLE_TARGET.Perfect_gate || skill_data_tbl[app.skillIdxSta][8] ==(int)BATTLE_TARGET.Con_trass || skill_data_tbl[app.skillIdxSta][8] ==(int)BATTLE_TARGET.Cardinal || skill_data_tbl[app.skillIdxSta][8] ==(int)BATTLE_TARGET.Cosmic || skill_data_tbl[app.skillIdxSta][3] == 2 ||
                skill_data_tbl[app.skillIdxSta][8] == (int)BATTLE_TARGET.Out_logi || skill_data_tbl[app.skillIdxSta][8] ==(int)BATTLE_TARGET.Crimson || skill_data_tbl[app.skillIdxSta][8] ==(int)BATTLE_TARGET.Meteo_ex || skill_data_tbl[app.skillIdxSta][8] == (int)BATTLE_TARGET.Intention
                || skill_data_tbl[app.skillIdxSta][8] == (int)BATTLE_TARGET.Alice_idle || skill_data_tbl[app.skillIdxSta][8] ==(int)BATTLE_TARGET.Punish_stab)
            {
                ret = 0;
            }
            else if (ret != 0 && (skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 6 ||
                skill_data_tbl[app.skillIdxSta][3] == 5))
            {
                // Kinds 4, 5 and 6 allow a target change only if a living player stands at
                // position 0. The scan starts from 0 and stops at the first such player. The ret
                // != 0 test keeps a 0 set above from being overturned.
                ret = 0;
                for (t1 = 0; t1 < app.btl_ply_max; t1++)
                {
                    if (app.btl_chr_pos[t1] == 0 && app.btl_chr_hp[t1] > 0)
                    {
                        ret = 1;
                        break;
                    }
                }
            }


        }

        return ret;
    }

    /// <summary>
    /// Resets the shared battle state for the action at the head of btl_act_que_tbl. Turn counters
    /// and combo counters change only outside a combo chain (bcombo_ply_flg). Per-target damage and
    /// overkill tables are kept during a chain, so totals can build up across its hits.
    /// </summary>
    void btl_data_ini(GameLib app)
    {
        int i;
        int t1;
        int val;
        short trp_init;
        int wait_time;
        int br;
        int start;
        app.btl_auto_flg = app.btl_auto_flg_keep;
        app.trans_action_time = 0;
        app.trans_chg_flg = false;
        app.ret_btl_pha_idx = 0;
        app.skillIdxSta = 0;
        app.moji_time = 0;
        app.btl_moji_flg = 0;
        app.selBtl = 3;
        app.selBtlBk = 3;
        app.other_flg = 0;
        app.btlemyTime = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.nor_atk_num = 1;

        // Bit 4 of the actor's flag word skips turn counting. Combo counters are then cleared only
        // when the actor differs from the previous one, which keep_act_chr_idx still holds at this
        // point.
        if (0 != (app.btl_chr_flg[app.btl_act_que_tbl[0]] & (4)))
        {
            if (app.keep_act_chr_idx != app.btl_act_que_tbl[0])
            {
                if (!app.skl_combo_num_flg && !app.bcombo_ply_flg)
                {
                    trp_init = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
                }
            }
        }
        else
        {
            // The turn is counted unless a combo chain is running or this actor is
            // turn_through_chr.
            if (!app.bcombo_ply_flg && app.turn_through_chr != app.btl_act_que_tbl[0])
            {
                app.btl_chr_turn[app.btl_act_que_tbl[0]]++;
                if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
                {
                    if (app.btl_act_que_tbl[0] == app.btl_ply_max + 999)
                    {
                        // Only the actor index btl_ply_max + 999 counts death turns. It adds 1 for
                        // each enemy whose HP is 0 or less.
                        for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
                        {
                            if (app.btl_chr_hp[i] <= 0)
                            {
                                app.btl_chr_death_turn[i - app.btl_ply_max]++;
                            }
                        }
                    }
                    // The enemy's stored think data is cleared before its new turn: four target
                    // entries in row 0 are set to 0, and the skill entry is set to -1.
                    for (i = 0; i < 4; i++)
                    {
                        app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max, 0, i] = 0;
                        app.emy_chk_think_skill[app.btl_act_que_tbl[0] - app.btl_ply_max, 0] = -1;
                    }

                }
                else
                {
                    br = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
                    val = 10 + (app.scr_hensu[738 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] + 1) / 3;

                    if (val > 100)
                        val = 100;

                    // A player actor gains 5 on the gauge when the AniRyac equipment effect is
                    // present and 1 otherwise.
                    if (soubi_kouka_chk(app, app.btl_act_que_tbl[0], (int)skillAcEffect.AniRyac) != 0)
                    {
                        tr_gauge_add(app, 5, app.btl_act_que_tbl[0]);
                    }
                    else
                        tr_gauge_add(app, 1, app.btl_act_que_tbl[0]);

                }
                app.btl_all_trun++;
                // keep_act_chr_idx still names the previous actor here. The damage of a player's
                // finished action can therefore become the high record before btl_total_dam2 is
                // zeroed for the new action.
                if (app.keep_act_chr_idx < app.btl_ply_max)
                {
                    if (app.btl_high_total_dam2 < app.btl_total_dam2)
                        app.btl_high_total_dam2 = app.btl_total_dam2;
                }
                app.btl_total_dam2 = 0;
            }

            if (!app.skl_combo_num_flg && !app.bcombo_ply_flg)
            {
                trp_init = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
            }
        }
        if (app.btl_code_msg_draw_flg)
            btl_msg_log_clear(app);

        // The actor is stored only after the comparisons above, which need the previous value.
        app.keep_act_chr_idx = (sbyte)app.btl_act_que_tbl[0];

        for (i = 0; i < 4; i++)
        {
            app.renkei_atk_clr_flg[i] = false;
        }

        // These four 100-entry tables are indexed by character and are cleared at every action,
        // including actions inside a combo chain.
        for (i = 0; i < 100; i++)
        {
            app.btl_chr_drain_damage[i] = 0;
            app.btl_req_wait_time[i] = 0;
            app.buki_kouka_chk_flg[i] = false;
            app.tuigeki_tag_keep[i] = 0;
        }

        if (!app.bcombo_ply_flg)
        {
            // Damage and overkill totals are cleared only when no combo chain is running, so
            // overkill display in dam_draw_req_sub can carry across the chain.
            for (i = 0; i < 100; i++)
            {
                app.dam_keep_tbl[i] = 0;
                app.over_kill_num[i] = 0;
            }

            app.btl_auto_flg_chg_chk_flg = false;

            app.subsuteyu_flg = false;
            app.skill_act_flg = false;
            app.skl_death_set_flg = false;

            app.bcombo_num_idx = 0;
            app.stan_chk_dam_idx = -1;
        }
        else
        {
            // Inside a combo chain the animation and message timers start at 100 instead of
            // keeping their earlier values.
            wait_time = app.btlaniTime = app.moji_time = 100;

        }
        app.emy_attack_flg = false;

        app.btl_damage_point = 0;
        app.battle_efe_idx = -1;

        app.selUse = 0;
        app.damage_wait = 0;

        shared_data.effect_data_num = 0;

        app.reflect_cnt = 0;
        app.reflect_cnt_keep = 0;

        app.double_atk_death_time = -1;
        app.mov_chk_cnt
        = app.efe_chk_cnt = 0;
        app.btlaniTime2 = -1;

        app.btl_shouhi_hp = app.btl_shouhi_ep = 0;


        for (i = 0; i < 2; i++)
        {
            app.steal_item_no[i] = -1;
            app.steal_msg[i] = "";
        }
        app.kibako_idx = 0;
        app.top_tag_idx = -1;
        app.get_bskill_num = -1;
        app.dam_req_num = 0;
        app.dam_req_idx = -1;
        app.steal_msg_idx
        = app.steal_msg_draw_idx = 0;

        shared_data.wait_ofs = 0;
        app.ref_dam_pt = 0;
        app.btl_keep_sp = 0;
        app.btl_keep_bp = 0;
        app.stan_button_draw_time = 0;

        app.btl_menu_flg = false;
        app.kaiwa_flg = false;
        app.inferno_flg = false;
        app.d_dnt_chk = false;
        app.esc_win_flg = false;
        app.death_set_flg = false;
        app.non_act_flg = false;
        app.mahi_sleep_flg = false;
        app.rand_dam_req_flg = false;
        app.dam_limit_flg = false;
        app.dam_ref_flg = false;
        app.non_pos_reset_flg = false;
        app.ran_dam_flg = false;
        app.nor_atk_heel_flg = false;
        app.tag_set_flg = false;
        app.nakama_kougeki_flg = false;
        app.steal_msg_flg = false;
        app.semi_auto_flg = false;
        app.trust_skill_flg = false;
        app.she_hit_flg = false;
        app.jyogai_flg = false;
        app.atk_tuigeki_flg = false;

        shared_data.efe_chr_draw_flg = 0;

        app.now_turn_chr = app.btl_act_que_tbl[0];

        app.item_show_mode = 0;

        if (!app.bcombo_ply_flg)
            app.skl_combo_num_flg = false;

        app.skill_miss_flg = false;


        // The menu cursor is set up only when the actor is on the player side.
        if (app.btl_act_que_tbl[0] < app.btl_ply_max)
        { //入力者がプレイヤーのとき

            sel_ctrl_sub_init(app, 0, app.selBtl, 4, 1, 1); //通常入力中のカーソル記録

        }

        // A negative log timer clears the message log, except during a combo chain.
        if (app.btl_msg_log_time < 0)
        {
            if (!app.bcombo_ply_flg)
                btl_msg_log_clear(app);
        }

        for (i = 0; i < 25; i++)
        {
            shared_data.one_draw_efe_idx[i] = -1;
        }
        app.ply_stat_draw_flg = 1;
        app.dam_ref_cnt = 0;
        app.skill_dam_up_flg = false;
        app.atk_critical_flg = false;
        app.hoshoku_flg = false;
        app.ncall_idx = 0;
        app.btl_counter_use_idx = -1;

        app.btl_emy_sum_damage = 0;

        app.btl_skill_idx_bak = -1;

        app.btl_acm_mov_wait = 0;
        app.death_voi_wait = 0;

        app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
        app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
        app.dam_draw_num = 0;

        app.btl_efe_cam_roll_flg = false;
        app.tag_chg_flg = false;
        app.atk_rot_req_flg = false;
        app.tag_area_draw_wait = 0;

        app.drop_item_msg_idx = 0;
        app.keep_snd_wait = app.keep_atk_wait = 0;

        app.btl_com_pha = 0;

        app.btl_over_kill_max = 0;
        app.btl_damage_max = 0;
        app.btl_item_use_cnt = 0;

        app.kp_tag_lock_idx = -1;
        app.btl_menu_move_set_time = 0;

        app.voice_req_dat = -1;
        app.voice_req_wait = 0;
        app.ran_critical_flash_wait = 0;
        app.learning_skill_no = -1;
        app.learning_msg_wait = 0;
        app.moshasu_chg_idx = 0;
        app.moshasu_wait = 0;
        app.tuigeki_tag_keep_idx = 0;
        app.brave_arts_use = false;
        app.btl_menu_move_set_flg = false;
        app.dcounter_end_flg = false;
        app.dcounter_chk_flg = false;
        app.hinshi_hit_flg = false;

        now_act_ply_obj = now_tag_obj = null;
        del_motion_name = "";
        now_act_ply_pos = now_tag_pos = now_act_ply_scale = Vector3.zero;
        now_ply_motion_name = "";
        // From the second turn on, all battle voices are released and the garbage collector runs
        // twice, with a wait for pending finalizers between the two runs, so objects freed by
        // finalizers are collected too.
        if (app.btl_all_trun > 1)
        {
            btl_voi_all_release();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
        app.atk_spd_up_flg = false;
        app.efe_req_wait_chk = false;
        app.two_active_flg = false;
        app.kiri_kouka_set_flg = false;
        app.stat_wep_kouka_chk = false;
        app.blvup_efe_req_flg = false;

        app.tap_key_select = false;
        app.pre_action_csr = 5;
        // A taihou_csr_flg value of 2 is kept across actions, and every other value returns to 0.
        if (app.taihou_csr_flg != 2)
            app.taihou_csr_flg = 0;
        app.skill_use_flg = false;

        app.doubling_flg = false;

    }

    /// <summary>
    /// Returns 0 if any living player slot holds chr in scr_hensu[269 + slot], and 1 otherwise. A
    /// chr not placed in any slot, or placed only in slots with HP of 0 or less, gives 1.
    /// </summary>
    int chr_death_get(GameLib app, int chr)
    {
        int ret = 1;
        int i;

        for (i = 0; i < app.btl_ply_max; i++)
        {
            if (app.btl_chr_hp[i] > 0 && app.scr_hensu[269 + i] == chr)
            {
                ret = 0;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Requests the damage number for idx and returns the value it used. Enemy damage also adds to
    /// that enemy's running damage total and may raise its overkill count. A dam_flg of 0 selects
    /// the default mode 8.
    /// </summary>
    int dam_draw_req_sub(GameLib app, int idx, int dam, int wait,
       int dam_flg)
    {
        int damMode;
        damMode = 8;
        if (dam_flg != 0)
        {
            damMode = dam_flg;
        }

        // Negative dam is damage, since it is added to the total below with its sign flipped. Once
        // overkill has begun, a hit is drawn as a marker with value 0 followed by the number 4
        // frames later.
        if (app.over_kill_num[idx] != 0 && dam < 0)
        {
            if ((idx >= app.btl_ply_max && !(app.scr_hensu[317] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999 ||
                app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999
                || app.btl_emy_no[idx - app.btl_ply_max] == 999))
                  || (idx < app.btl_ply_max)
                )
            { //ボスだった時は文字が多いので表示しない。
                dam_draw_req(app, idx, 0, 7, 10, wait);

                if (idx < app.btl_ply_max)
                {
                    // Player damage in this path is shown at one sixth and never as 0. Example:
                    // -100 gives -16, and -5 gives 0, which becomes -1. The return of this request
                    // is not assigned back, so the reduced value is what this method returns.
                    dam /= 6;
                    if (dam == 0)
                        dam = -1;

                    dam_draw_req(app, idx, dam, 6, 14, wait + 4);
                }
                else
                    dam = dam_draw_req(app, idx, dam, damMode, 14, wait + 4);


            }
            else
                dam = dam_draw_req(app, idx, dam, damMode, 14, wait);
        }
        else
        {
            dam = dam_draw_req(app, idx, dam, damMode, 14, wait);
        }

        if (dam != 0 && non_death_chk(app, idx) == 0)
        {
            // Only enemies build up a damage total, and modes 1, 13, 14 and 15 are left out.
            // Nothing is added when dam is 0 or when non_death_chk returns nonzero.
            if (damMode != 1 && damMode != 13 && damMode != 15 && damMode != 14
                && idx >= app.btl_ply_max)
            {
                if (app.over_kill_num[idx] == 0 || dam < 0)
                {
                    // Flipping the sign makes damage raise the total, and a positive dam lowers
                    // it. The total is capped at 99999999.
                    app.dam_keep_tbl[idx] += dam * -1;
                    if (app.dam_keep_tbl[idx] > 99999999)
                        app.dam_keep_tbl[idx] = 99999999;

                    // Mode 8 cannot start overkill: while the count is 0, the total is held at HP
                    // - 1. Example: HP 500 and a total of 600 leave 499.
                    if (damMode == 8
                        && app.over_kill_num[idx] == 0 && app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx]
                        )
                        app.dam_keep_tbl[idx] = app.btl_chr_hp[idx] - 1;

                    // Each further qualifying hit with a total at or above HP adds 1 to the
                    // overkill count. Modes 10, 8 and 16 never add to it.
                    if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx]
                        && damMode != 10 && damMode != 8 && damMode != 16)
                        app.over_kill_num[idx]++;

                }

            }
        }
        return dam;
    }

    /// <summary>
    /// Applies a bundle of statuses to idx, but only if the first btl_status_set call with kind 10
    /// and chance rnd hits. Mode 0 adds kind 9. Mode 1 adds kinds 9, 11 and 13 and flag bit 18.
    /// Mode 2 adds kinds 9, 20 and 11, bit 18 and a drop of every parameter. Any other mode does
    /// nothing and leaves attack_hit_flg false.
    /// </summary>
    void all_stat_set(GameLib app, int idx, int mode, int rnd, int wait)
    {
        int t1;
        int val;
        int mnd;
        t1 = 0;
        val = 5;
        mnd = 5;
        // The flag is cleared so the first status call alone decides whether the bundle applies.
        app.attack_hit_flg
            = false;
        if (mode == 0)
        {
            btl_status_set(app, idx, 10, rnd);

            if (app.attack_hit_flg)
            {
                t1 = 1;
                stat_counter_set(app, idx, 2, val, mnd);

                btl_status_set(app, idx, 9, 200);

                stat_counter_set(app, idx, 1, val, mnd);

                btl_mini_dat_set(app, idx);
                efe_pos_set(app, idx, 0
);
            }
        }
        else if (mode == 1)
        {
            btl_status_set(app, idx, 10, rnd);

            if (app.attack_hit_flg)
            {
                t1 = 1;

                stat_counter_set(app, idx, 2, val, mnd);

                btl_status_set(app, idx, 9, 200);

                stat_counter_set(app, idx, 1, val, mnd);

                btl_status_set(app, idx, 11, 200);

                stat_counter_set(app, idx, 4, val, mnd);

                app.btl_chr_flg[idx]
                     |= 1 << 18;

                btl_status_set(app, idx, 13, 200);

                stat_counter_set(app, idx, 24, val, mnd);

                efe_pos_set(app, idx, 0
);
            }
        }
        else if (mode == 2)
        {
            btl_status_set(app, idx, 10, rnd);

            if (app.attack_hit_flg)
            {
                t1 = 1;
                stat_counter_set(app, idx, 2, val, mnd);

                btl_status_set(app, idx, 9, 200);

                stat_counter_set(app, idx, 1, val, mnd);

                btl_status_set(app, idx, 20, 200);

                stat_counter_set(app, idx, 6, val, mnd);

                btl_status_set(app, idx, 11, 200);

                stat_counter_set(app, idx, 4, val, mnd);

                app.btl_chr_flg[idx]
                     |= 1 << 18;

                efe_pos_set(app, idx, 0
);
                // A chance of 200 always passes in para_all_down_set, because srnd(app) % 100 is
                // always below 100, so this drop of 25 always applies, starting 10 frames after
                // wait.
                para_all_down_set(app, idx, 25, 200, wait + 10, 0);
            }
        }

        // t1 remembers the first hit, so attack_hit_flg ends true whatever the later calls leave
        // in it.
        if (t1 == 1)
            app.attack_hit_flg = true;

    }

    /// <summary>
    /// With a chance of rnd percent, lowers several parameters by dat: three of them when mode is 2
    /// and four otherwise, with mode 1 leaving out the last. Each change starts 6, 12 or 16 frames
    /// after wait. Example: dat 25 sends -25 to each call.
    /// </summary>
    void para_all_down_set(GameLib app, int idx, int dat, int rnd, int wait, int
          mode)
    {
        if (srnd(app) % 100 < rnd)
        {
            int val;
            val = -25;
            if (!app.btl_esc_flg && idx >= app.btl_ply_max && rnd !=
                200)  //敵で逃げ成功の後でなく、状態回復でないとき
                val = -25;

            int para_dat;
            para_dat = dat * -1;
            if (mode == 2)
            {
                para_chg_dat_set(app, idx, para_dat, wait, 4, 5, 8, 4, val, 1);

                para_chg_dat_set(app, idx, para_dat, wait + 6, 5, 5, 8, 5, val, 1);

                para_chg_dat_set(app, idx, para_dat, wait + 12, 6, 5, 8, 6, val, 1);
            }
            else
            {
                para_chg_dat_set(app, idx, para_dat, wait, 4, 5, 8, 4, val, 1);

                para_chg_dat_set(app, idx, para_dat, wait + 6, 5, 5, 8, 5, val, 1);

                para_chg_dat_set(app, idx, para_dat, wait + 12, 7, 5, 8, 7, val, 1);

                if (mode != 1)
                {
                    para_chg_dat_set(app, idx, para_dat, wait + 16, 6, 5, 8, 6, val, 1);
                }
            }
            // The hit flag is set only when the roll passes. A failed roll leaves it as it was.
            app.attack_hit_flg = true;
        }
    }

    /// <summary>
    /// Raises four parameters by dat without a roll, at wait, wait + 6, wait + 12 and wait + 16.
    /// </summary>
    void para_all_up_set(GameLib app, int idx, int dat, int wait)
    {
        para_chg_dat_set(app, idx, dat, wait, 0, 5, 8, 11, 25, 1);

        para_chg_dat_set(app, idx, dat, wait + 6, 1, 5, 8, 12, 25, 1);

        para_chg_dat_set(app, idx, dat, wait + 12, 2, 5, 8, 13, 25, 1);

        para_chg_dat_set(app, idx, dat, wait + 16, 3, 5, 8, 14, 25, 1);
    }

    /// <summary>
    /// Returns 0 when idx has the FlyDown equipment effect and 1 otherwise.
    /// </summary>
    int fly_down_chk(GameLib app, int idx)
    {
        int ret = 1;
        if (soubi_kouka_chk(app, idx, (int)skillAcEffect.FlyDown) != 0)
            ret = 0;
        return ret;
    }

    /// <summary>
    /// Returns 1 and requests an effect on idx when the current command btl_com_dat meets one of
    /// the flag or equipment conditions. Effect 437 is used for player indices and 440 for enemy
    /// indices, at the position efe_pos_set just stored. Command values other than 1, 2 and 9
    /// always return 0.
    /// </summary>
    int ace_shade_chk(GameLib app, int idx, int mode)
    {
        int ret;
        ret = 0;
        if (app.btl_com_dat == 2)
        {
            // For command 2, bits 24, 19 or 14 of the character flags, or the Investigator effect,
            // are enough.
            if ((app.btl_chr_flg[idx] & ((1 << 24) | (1 << 19) | (1 << 14))) != 0 || soubi_kouka_chk(app, idx, (int)skillAcEffect.Investigator) != 0)
            {
                ret = 1;

                efe_pos_set(app, idx, 0);

                //効果エフェクト
                if (idx < app.btl_ply_max)
                {
                    effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
                else
                {
                    effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
            }
        }
        else if (app.btl_com_dat == 9 || app.btl_com_dat == 1)
        {
            // For commands 9 and 1, bit 20 of the third flag word counts only when mode is 0. The
            // MerAce effect counts only for command 9.
            if (((app.btl_chr_flg3[idx] & ((1 << 20))) != 0 && mode == 0) || (app.btl_com_dat == 9 && soubi_kouka_chk(app, idx, (int)skillAcEffect.MerAce) != 0 /*ブレイブアーツ時に消えないよう調整(ドッペ除外)*/
                && !app.brave_arts_use))
            {
                ret = 1;
                efe_pos_set(app, idx, 0);
                //効果エフェクト
                if (idx < app.btl_ply_max)
                {
                    effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
                else
                {
                    effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Raises every negative agility, strength, defence and mind bonus to 0 and leaves positive
    /// bonuses as they are. It then calls btl_stat_flg_set with kinds 2, 18, 12 and 128.
    /// </summary>
    void bad_stat_del(GameLib app, int idx)
    {
        if (app.btl_chr_add_agl[idx] < 0)
        {
            app.btl_chr_add_agl[idx] = 0;
        }
        if (app.btl_chr_add_str[idx] < 0)
        {
            app.btl_chr_add_str[idx] = 0;
        }
        if (app.btl_chr_add_def[idx] < 0)
        {
            app.btl_chr_add_def[idx] = 0;
        }
        if (app.btl_chr_add_mnd[idx] < 0)
        {
            app.btl_chr_add_mnd[idx] = 0;
        }

        btl_stat_flg_set(app, idx, 2, 1);
        btl_stat_flg_set(app, idx, 18, 1);
        btl_stat_flg_set(app, idx, 12, 1);
        btl_stat_flg_set(app, idx, 128, 1);
    }

    /// <summary>
    /// Runs the defeat menu every frame. While efe_draw_flg is 0 it reads input and draws the three
    /// entries. A confirm stores 1 + the choice in q_active2, which stops drawing. Once bit 7 of
    /// efe_draw_flg is set, the chosen entry is carried out. Entry 0 revives, entry 1 retries, and
    /// entry 2 leaves the battle.
    /// </summary>
    void q_select(GameLib app)
    {
        int i, j, no;
        int kbd;
        int tflg = 0; //タッチ音フラグ
        int val;
        string str;

        if (app.efe_draw_flg == 0)
        { //アニメ中でないとき
            if ((app.joyCnt & 1225L) == 0)
            {
                if ((app.joyTrg & 114688L) != 0)
                { //入力
                    no = app.selAsk;
                    // Touching the entry that is already highlighted confirms it at once. In
                    // touch_mode 0, touching another entry only moves the cursor and plays a
                    // sound, and tflg 2 stops that same frame from confirming.
                    app.selAsk = get_sc_key_idx(app.joyTrg & 114688L);
                    if (no == app.selAsk)
                    { //カーソルがタッチされた
                        tflg = 1;
                    }
                    else if (touch_mode == 0)
                    {   //選択音
                        snd_req_sub(app, SD_SID_CURSOR2, 1);
                        tflg = 2;
                    }
                    else
                        tflg = 1;
                }

            }
            if (tflg != 2 && (((app.joyTrg & PAD_KEY_DIR_SELECT) != 0) || (tflg != 0)))
            { //決定ボタンが押された
                // By operator precedence, entries 1 and 2 always confirm. Entry 0 needs gold plus
                // the pending change btl_shouhi_agp_num to be at least 50, and llboss_death_flg to
                // be false.
                if (app.selAsk != 0 || sint_get(app, app.kakin_hensu, (int)CND.gold) + app.btl_shouhi_agp_num >= 50 && !app.llboss_death_flg)
                {
                    snd_req_sub(app, SD_SID_ENTER, 1);
                    app.q_active2 = (short)(1 + app.selAsk);
                    app.q_selAsk = 1;
                    app.joyTrg &= ~50176L;
                    app.not_flip_cnt = 2;
                }
            }
            else if (tflg != 2)
            {
                if ((app.joyCnt & 1L) != 0)
                {
                    snd_req_sub(app, SD_SID_CURSOR2, 1);
                    // Up and down wrap the cursor within 0 to 2.
                    app.selAsk--;
                    if (app.selAsk < 0)
                        app.selAsk = 2;
                }
                else if ((app.joyCnt & 8L) != 0)
                {
                    snd_req_sub(app, SD_SID_CURSOR2, 1);
                    app.selAsk++;
                    if (app.selAsk > 2)
                        app.selAsk = 0;
                }
            }
        }
        else
        {
            if ((app.efe_draw_flg & (1 << 7)) != 0)
            {
                if (app.selAsk == 1)
                {
                    btl_end_fbx_mov_reset(app);
                    // btl_shouhi_agp_num holds gold changes made during the battle that are not
                    // yet committed. Here they are added to the saved gold before the battle state
                    // is restored.
                    if (app.btl_shouhi_agp_num != 0)
                    {
                        sint_add(app, app.kakin_hensu, (int)CND.gold, app.btl_shouhi_agp_num);
                        data_idx_save_short(app, app.kakin_hensu, (int)GSYS.Kakin, (int)CND.gold, app.kakin_hensu.Length);
                        kakin_point_update(app);
                        app.btl_shouhi_agp_num = 0;
                    }
                    btl_retry(app);
                }
                else if (app.selAsk == 0)
                {
                    // The balance is checked again when the revive is carried out. The 50 is taken
                    // only as a pending change. Example: gold 120 allows one revive, leaving 70
                    // for the next check. A second revive leaves 20, so a third is refused.
                    if (sint_get(app, app.kakin_hensu, (int)CND.gold) + app.btl_shouhi_agp_num >= 50 && !app.llboss_death_flg)
                    {
                        app.gamPha = (int)MODE.btl_field_index;

                        app.btl_pha = 5;

                        btl_end_fbx_mov_reset(app);
                        for (i = 0; i < app.btl_ply_max; i++)
                        {
                            // Bit 7 of the third flag word is set on each player slot as part of
                            // the revive.
                            app.btl_chr_flg3[i] |= 1 << 7;
                        }

                        tr_gauge_add(app, app.scr_hensu[(int)HEN.抽出Max], 0);

                        app.zenmetu_flg = false;
                        app.battle_flg = true;
                        app.battle_end_flg = false;
                        app.scr_flg[(int)FLG.セーブ禁止]
                       = 0; //ゲームオーバーになる戦闘で、戦闘中にセーブ禁止になり戦闘から戻ってしまうのを防ぐ

                        btl_msg_log_set(app, "全回復で復活！！", "", 16);

                        app.btl_auto_flg = app.btl_auto_flg_keep = false;
                        app.btl_shouhi_agp_num += -(50);

                        bgm_stop(app);
                        bgm_req(app, app.keep_bgm_no);
                        analytics_send_idx_label_num(app, (int)unityID.moveMode, 1, app.scr_hensu[(int)HEN.現在のボス番号]);
                    }
                }
                else if (app.scr_flg[(int)FLG.ゲームオーバー中] == 2)
                {
                    app.gamPha = (int)MODE.rank_movie_index;
                }
                else
                {
                    app.gamPha = 5;

                    app.fade_cnt = 5;

                    if (app.map_op_del_flg)
                    {
                        image_ptn_set_name_png(app, "set1", 25, null, -1, 11, 800);
                        image_ptn_set_name_png(app, "set", 30, sys01_ptn, 358, 5, 800);

                        menu_bup_img_reset(app);

                        app_image_load(); //念のため復活させる

                        app.map_op_del_flg = false;
                    }

                    // Leaving the battle commits any pending gold change and saves it, in the same
                    // way as the retry path.
                    if (app.btl_shouhi_agp_num != 0)
                    {
                        sint_add(app, app.kakin_hensu, (int)CND.gold, app.btl_shouhi_agp_num);
                        data_idx_save_short(app, app.kakin_hensu, (int)GSYS.Kakin, (int)CND.gold, app.kakin_hensu.Length);
                        kakin_point_update(app);
                        app.btl_shouhi_agp_num = 0;
                    }
                }

                // Every choice except revive clears combo counts and battle rewards. It also
                // destroys each enemy's effect object and sets res_unload_req_flg.
                if (app.selAsk != 0)
                {
                    app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
                    app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
                    app.btl_get_exp = 0;
                    app.btl_get_gold = 0;
                    app.get_item_cnt = 0;

                    for (i = 0; i < app.btl_chr_max; i++)
                    {
                        if (i >= app.btl_ply_max && app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null)
                        {
                            GameObject.Destroy(app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
                            app.btl_efe_obj_id_emy[i - app.btl_ply_max] = null;
                            GSYS.res_unload_req_flg = 1;
                        }
                    }
                    efe_all_reset(0, 0);
                }
                // Clearing the flag makes the next frame handle input and drawing again.
                app.efe_draw_flg = 0;
            }
        }


        // Draws each row 82 pixels below the previous one, with the window at 250 + i * 82 - 7.
        // Example: row 2 has its window at 407, its touch area at 405 and its text at 416.
        if (app.q_active2 == 0)
        {
            setFont(0, 24);
            for (i = 0; i < 3; i++)
            {
                j = 0;
                kbd = 8;
                val = 1;
                __setColor(app, 0xFFFFFF);
                // The highlighted row is drawn yellow and gets bit 16384 in the window style and
                // bit 4 in the text style.
                if (i == app.selAsk)
                {
                    j = 4;
                    kbd |= 16384;
                    __setColor(app, 0xFFFF00);
                    setHutiColor(app, 0);
                    val |= 4;
                }

                if (i == 0)
                {
                    // The revive row is drawn grey when it cannot be paid for, and its highlight
                    // bit is removed even while selected.
                    if (sint_get(app, app.kakin_hensu, (int)CND.gold) + app.btl_shouhi_agp_num < 50
                        || app.llboss_death_flg)
                    {
                        if (i == app.selAsk)
                            val &= ~4;
                        __setColor(app, 0x808080);
                    }
                }

                // sys_key_req_hosei_flg is 0 only around the window and touch-area calls, then set
                // back to 1.
                app.sys_key_req_hosei_flg = 0;
                window_draw(app, 80, 250 + i * 82 - 7, 800, 62, kbd, j, 100);
                sys_key_req(14 + i, 80, 250 + i * 82 - 9, 800, 77, 1, 2);
                app.sys_key_req_hosei_flg = 1;

                // While the game-over flag is 2, the third row shows its own label instead of
                // retry_str[2].
                if (i == 2 && app.scr_flg[(int)FLG.ゲームオーバー中] == 2)
                {
                    str = "戦闘を終了する";
                }
                else
                {
                    str = retry_str[i];
                }
                drawString_sub(app, str, 480, 252 + i * 82, val);
            }
            setFont(0, 20);
        }

    }

    /// <summary>
    /// Copies all 2000 script flags, all 6000 script variables and the battle field into the mem_
    /// arrays, and sets btl_retry_flg to 0. It must run before the battle changes those values,
    /// because btl_retry writes these copies back.
    /// </summary>
    void btl_retry_data_init(GameLib app)
    {
        int i;

        for (i = 0; i < 2000; i++)
        {
            app.mem_flg_btl[i] = app.scr_flg[i];
        }

        for (i = 0; i < 6000; i++)
        {
            app.mem_hensu_btl[i] = app.scr_hensu[i];
        }

        app.mem_scr_btl_field = app.scr_btl_field;

        app.btl_retry_flg = 0;
    }

    /// <summary>
    /// Restores the flags, variables and field saved by btl_retry_data_init, moves to the location
    /// phase, stops the music and sets btl_retry_flg to 1. It then removes the records 9 to 12 and
    /// 60 to 63, the textures 108 to 111, and resets the scale of 2D object 1.
    /// </summary>
    void btl_retry(GameLib app)
    {
        int i;

        for (i = 0; i < 2000; i++)
        {
            app.scr_flg[i] = app.mem_flg_btl[i];
        }

        for (i = 0; i < 6000; i++)
        {
            app.scr_hensu[i] = app.mem_hensu_btl[i];

        }

        app.gamPha = (int)MODE.loc_index;

        app.scr_btl_field = app.mem_scr_btl_field;

        bgm_stop(app);

        app.btl_retry_flg = 1;
        for (i = 0; i < 4; i++)
        {
            deleteGameObjectRec(9 + i);
            // Records 60 to 63 are removed when shadows are off. When shadows are on, they are
            // removed unless scr_hensu[317] is 999.
            if (!app.shadow_use_flg)
            {
                deleteGameObjectRec(60 + i);
            }
            else
            {
                if (app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999)
                {
                    deleteGameObjectRec(60 + i);
                }
            }

            deleteTexRec(108 + i);
        }

        gobj2d_tbl[1].transform.localScale = new Vector3(1, 1, 1);

    }

}
