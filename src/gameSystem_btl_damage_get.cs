/*
 * Resolves battle attacks. atk_hit_chk rolls miss and critical for an attack and can pull other
 * party members into a joint attack through renkei_set. btl_damage_get turns attacker and target
 * stats and the current skill row into a damage number. dam_draw_req adjusts a signed amount for
 * the target's flags and queues it in req_dam_tbl. These steps share state on the GameLib passed
 * as app: other_flg bit 256 (the critical result of atk_hit_chk), attack_hit_flg,
 * atk_critical_flg, renkei_atk_clr_flg and the per-character flag arrays. The roll methods must
 * therefore run before btl_damage_get reads them. Helpers reset a character, apply traits at
 * battle start, pick a replacement target and build the agility order.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Returns one character slot to its start-of-battle state. Base stats are copied back from the
    /// _keep arrays and every bonus field is zeroed. The 48 status counters are cleared one by one
    /// through stat_counter_set.
    /// </summary>
    private void btl_chr_clear(gameSystem.GameLib app, int idx)
    {
        app.btl_chr_flg[idx] = 0;
        // Only the bits in this mask survive in btl_chr_flg2; every other bit is cleared.
        // btl_chr_flg on the line above is cleared outright.
        app.btl_chr_flg2[idx] = (app.btl_chr_flg2[idx] & 222299136);
        // Likewise keeps a single bit of btl_chr_flg3 and drops the rest.
        app.btl_chr_flg3[idx] = (app.btl_chr_flg3[idx] & 65536);
        app.btl_chr_stat[idx] = 0;
        app.btl_chr_add_str[idx] = 0;
        app.btl_chr_add_def[idx] = 0;
        app.btl_chr_add_agl[idx] = 0;
        app.btl_chr_add_mnd[idx] = 0;
        app.btl_chr_add_mdef[idx] = 0;
        app.btl_chr_add_str2[idx] = 0;
        app.btl_chr_add_def2[idx] = 0;
        app.btl_chr_add_agl2[idx] = 0;
        app.btl_chr_add_mnd2[idx] = 0;
        app.btl_chr_add_mdef2[idx] = 0;
        app.btl_chr_atk2[idx] = 0;
        app.btl_chr_mnd2[idx] = 0;
        app.btl_chr_mdef2[idx] = 0;
        // Visibility goes back to fully shown in both forms: 100 in the integer field and 1f in
        // the float field.
        app.btl_chr_alpha[idx] = 100;
        app.btl_chr_alpha_now[idx] = 1f;
        app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
        app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
        app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
        app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
        app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
        app.kp_add_fuyuu_ofs_y[idx] = 0f;
        app.kp_add_mini_ofs_x[idx] = 0f;
        app.btl_up_damage[idx] = 0;
        for (int i = 0; i < 48; i++)
        {
            this.stat_counter_set(app, idx, i, 0, 0);
        }
    }

    /// <summary>
    /// Scans the 151 bits stored in the 15-entry block of scr_hensu that starts at 602 + cha * 15,
    /// using 1-based bit numbers. It returns 1 as soon as any bit is set and 0 when none is. For
    /// example, cha 2 reads the block starting at index 632.
    /// </summary>
    private int cha_skill_master_chk(gameSystem.GameLib app, int cha, int skill_no)
    {
        int result = 0;
        for (int i = 0; i < 151; i++)
        {
            if (this.sint_bit_get(app, app.scr_hensu, 602 + cha * 15, 15, i + 1) != 0)
            {
                result = 1;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Applies traits a character has at battle start. jskl_set_flg is held true for the whole
    /// call, so the helpers it calls can tell they run from here. Player slots (below btl_ply_max)
    /// are checked through equipment effects and script flags; enemy slots are checked through
    /// column 21 of their monster_dat_tbl row.
    /// </summary>
    private void jskill_chk(gameSystem.GameLib app, int idx)
    {
        app.jskl_set_flg = true;
        if (idx < app.btl_ply_max)
        {
            // A zero result from fly_down_chk sets the same flg2 bit 4, stat bit 16384 and counter
            // 31 that the monster bit 4096 sets below, but with a count of 5 instead of 99.
            if (this.fly_down_chk(app, idx) == 0)
            {
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 16384;
                this.stat_counter_set(app, idx, 31, 5, 5);
            }
            if (this.soubi_kouka_chk(app, idx, 84) != 0)
            {
                // Equipment effect 84 gives a count of 3, 4 or 5, taken from srnd modulo 3.
                this.dcount_dat_set(app, idx, 3 + this.srnd(app) % 3, 0);
            }
            if (app.scr_flg[142] == 1)
            {
                // The two script variables form one key, scr_hensu[18] * 3 + scr_hensu[19]. Keys
                // 6, 7 and 8 give counts of 9, 7 and 5; any other key sets nothing. For example,
                // values 2 and 1 give key 7 and a count of 7.
                if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 6)
                {
                    this.dcount_dat_set(app, idx, 9, 0);
                }
                else
                {
                    if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 7)
                    {
                        this.dcount_dat_set(app, idx, 7, 0);
                    }
                    else
                    {
                        if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 8)
                        {
                            this.dcount_dat_set(app, idx, 5, 0);
                        }
                    }
                }
            }
        }
        else
        {
            // Enemy slots start at btl_ply_max, so subtracting it gives the row in
            // monster_dat_tbl.
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 16) != 0)
            {
                app.btl_chr_flg2[idx] |= 262144;
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 4096) != 0)
            {
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 16384;
                this.stat_counter_set(app, idx, 31, 99, 99);
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 32) != 0)
            {
                app.btl_chr_flg[idx] |= 8192;
                this.stat_counter_set(app, idx, 7, 5, 5);
            }
        }
        app.jskl_set_flg = false;
    }

    /// <summary>
    /// Computes the damage use_idx deals to target_idx. Mode 0 squares attack over defense; any
    /// other mode squares twice the user's mnd over the target's mdef. Several skill effects in
    /// column 8 of the current skill row (skillIdxSta) return early with fixed or HP-based values.
    /// A normal result gets position cuts, a critical boost, a random spread of about 10%, a
    /// halving for flagged player targets, and a final clamp by damage_counter_stop.
    /// </summary>
    private int btl_damage_get(gameSystem.GameLib app, int use_idx, int target_idx, int mode)
    {
        // Each stat is its base value plus its second bonus field plus whatever hinshi_param_get
        // adds for that character. Note that the defense bonus is looked up from btl_chr_vit, and
        // the attack bonus from btl_chr_str2.
        int def = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx] + this.hinshi_param_get(app, target_idx, app.btl_chr_vit[target_idx]);
        int mnd = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx] + this.hinshi_param_get(app, use_idx, app.btl_chr_mnd[use_idx]);
        int mdef = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx] + this.hinshi_param_get(app, target_idx, app.btl_chr_mdef[target_idx]);
        int dam = 0;
        int atk = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx] + this.hinshi_param_get(app, use_idx, app.btl_chr_str2[use_idx]);
        // Slot 11 ignores its own stats and uses taihou_str as its attack.
        if (use_idx == 11)
        {
            atk = app.taihou_str;
        }
        // For commands 9 and 2 with a skill index of 151 or more, the mode argument is replaced.
        // It becomes 1 when skill column 9 is 118, column 12 is -9 or the command is 2; otherwise
        // it is 0.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
        {
            if (app.skillIdxSta >= 151)
            {
                mode = 0;
                if (this.skill_data_tbl[app.skillIdxSta][9] == 118 || this.skill_data_tbl[app.skillIdxSta][12] == -9 || app.btl_com_dat == 2)
                {
                    mode = 1;
                }
            }
        }
        if (mode == 0)
        {
            // A target defense of -1 or below short-circuits mode 0, unless the user has equipment
            // effect 112.
            if (app.btl_chr_def[target_idx] <= -1 && this.soubi_kouka_chk(app, use_idx, 112) == 0)
            {
                if (app.btl_com_dat == 1)
                {
                    // On command 1, a nonzero equipment effect 48 value is returned directly as
                    // the damage.
                    dam = this.soubi_kouka_chk(app, use_idx, 48);
                    if (dam != 0)
                    {
                        return dam;
                    }
                }
                if (this.skill_data_tbl[app.skillIdxSta][8] == 79)
                {
                    dam = (int)this.skill_data_tbl[app.skillIdxSta][7];
                    return dam;
                }
                // With no critical of any kind, the result is only 0 or 1. srnd % 100 below 70
                // gives 0 and clears attack_hit_flg. Equipment effect 67 on command 1 restores the
                // 1 but leaves attack_hit_flg false.
                if ((app.other_flg & 256) == 0 && !app.renkei_atk_clr_flg[use_idx] && !app.nor_atk_cri_flg[target_idx] && !app.atk_critical_flg)
                {
                    int hit = 1;
                    if (this.srnd(app) % 100 < 70)
                    {
                        app.attack_hit_flg = false;
                        hit = 0;
                    }
                    if (app.btl_com_dat == 1 && this.soubi_kouka_chk(app, use_idx, 67) != 0)
                    {
                        hit = 1;
                    }
                    return hit;
                }
                // When a critical flag is set, the negative defense is replaced by 100 and the
                // normal formula below runs.
                def = 100;
            }
        }
        else
        {
            // Outside mode 0, only a defense of exactly -1 short-circuits, and any critical skips
            // it. The result is 0 with 70% chance and 1 otherwise.
            if (app.btl_chr_def[target_idx] == -1 && this.soubi_kouka_chk(app, use_idx, 112) == 0 && !app.atk_critical_flg)
            {
                int hit = 1;
                if (this.srnd(app) % 100 < 70)
                {
                    app.attack_hit_flg = false;
                    hit = 0;
                }
                return hit;
            }
        }
        // Effect 38 applies only while btl_esc_flg is set or the target is a player. It takes
        // column 11 as a percentage of the target's current HP. For example, 800 HP at 25 gives
        // 200, or 100 after the halving for a player target with flag bit 1.
        if (this.skill_data_tbl[app.skillIdxSta][8] == 38)
        {
            if (app.btl_esc_flg || target_idx < app.btl_ply_max)
            {
                int hp_dam = (int)this.skill_data_tbl[app.skillIdxSta][11];
                int hp = app.btl_chr_hp_write[target_idx];
                hp_dam = hp * hp_dam / 100;
                hp_dam = this.damage_counter_stop(app, hp_dam, 0);
                if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max)
                {
                    hp_dam /= 2;
                }
                return hp_dam;
            }
        }
        // Effect 51 returns the user's own current HP as the damage.
        if (this.skill_data_tbl[app.skillIdxSta][8] == 51)
        {
            return app.btl_chr_hp_write[use_idx];
        }
        // Effect 44 returns 9999 when column 11 is 0 and 99999 otherwise. It sets dam_limit_flg
        // before returning.
        if (this.skill_data_tbl[app.skillIdxSta][8] == 44)
        {
            app.dam_limit_flg = true;
            if (this.skill_data_tbl[app.skillIdxSta][11] == 0)
            {
                return 9999;
            }
            return 99999;
        }
        else
        {
            // Effect 70 rolls column 11 as a percent chance under the same escape-or-player-target
            // condition. On success it returns the target's HP minus one and writes a log message.
            if (this.skill_data_tbl[app.skillIdxSta][8] == 70 && this.srnd(app) % 100 < (int)this.skill_data_tbl[app.skillIdxSta][11] && (app.btl_esc_flg || target_idx < app.btl_ply_max))
            {
                app.dam_limit_flg = true;
                app.hinshi_hit_flg = true;
                int result = app.btl_chr_hp_write[target_idx] - 1;
                this.btl_msg_log_set(app, "急所に当たった！！", string.Empty, 30);
                return result;
            }
        }
        app.dam_limit_flg = true;
        if (mode != 0)
        {
            // Example: mnd 50 against mdef 100 gives 100 * 100 / 100 = 100 before
            // add_para_hosei_dam_get.
            dam = mnd * 2 * (mnd * 2) / mdef;
            dam = this.add_para_hosei_dam_get(app, use_idx, target_idx, dam, mode);
        }
        else
        {
            // Example: atk 60 against def 40 gives 3600 / 40 = 90 before add_para_hosei_dam_get.
            dam = atk * atk / def;
            dam = this.add_para_hosei_dam_get(app, use_idx, target_idx, dam, mode);
            if (use_idx < app.btl_ply_max)
            {
                int chr = app.scr_hensu[269 + use_idx];
                // For a player user, the position cuts apply when the character's slot at
                // scr_hensu[514 + chr] is negative. They also apply when flg2 bit 1073741824 is
                // clear and the item in that slot has type column 1 other than 1 or 2. Otherwise
                // the damage passes through uncut.
                if (app.scr_hensu[514 + chr] < 0 || ((app.btl_chr_flg2[use_idx] & 1073741824) == 0 && this.item_dat_tbl[(int)app.scr_hensu[514 + chr]][1] != 1 && this.item_dat_tbl[(int)app.scr_hensu[514 + chr]][1] != 2))
                {
                    // User in position 1 loses a quarter, position 2 loses a third. The target's
                    // position is cut the same way below. Example: 90 with the user at 2 gives 60,
                    // and a target at 1 then gives 45.
                    if (app.btl_chr_pos[use_idx] == 1)
                    {
                        dam -= dam / 4;
                    }
                    else
                    {
                        if (app.btl_chr_pos[use_idx] == 2)
                        {
                            dam -= dam / 3;
                        }
                    }
                    // When the target has flg2 bit 4 and the user does not, a further quarter is
                    // removed (dam >> 2).
                    if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0)
                    {
                        dam -= dam >> 2;
                    }
                    if (app.btl_chr_pos[target_idx] == 2)
                    {
                        dam -= dam / 3;
                    }
                    else
                    {
                        if (app.btl_chr_pos[target_idx] == 1)
                        {
                            dam -= dam / 4;
                        }
                    }
                }
                // A player hitting another player slot deals only a quarter, after all other cuts.
                if (target_idx < app.btl_ply_max)
                {
                    dam /= 4;
                }
            }
            else
            {
                if (app.btl_chr_pos[use_idx] == 2)
                {
                    dam -= dam / 3;
                }
                else
                {
                    if (app.btl_chr_pos[use_idx] == 1)
                    {
                        dam -= dam / 4;
                    }
                }
                if (app.btl_chr_pos[target_idx] == 2)
                {
                    dam -= dam / 3;
                }
                else
                {
                    if (app.btl_chr_pos[target_idx] == 1)
                    {
                        dam -= dam / 4;
                    }
                }
                if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0)
                {
                    dam -= dam >> 2;
                }
            }
        }
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0)
        {
            // The result of zoku_hosei_chk replaces the damage; it is given skill column 1.
            // zoku_hosei_chk as written returns the damage it receives.
            dam = this.zoku_hosei_chk(app, use_idx, target_idx, dam, (int)this.skill_data_tbl[app.skillIdxSta][1]);
        }
        int rnd;
        // Any of the four critical sources adds half. Example: 45 becomes 67.
        if ((app.other_flg & 256) != 0 || app.renkei_atk_clr_flg[use_idx] || app.nor_atk_cri_flg[target_idx] || app.atk_critical_flg)
        {
            dam += dam / 2;
            // The spread is srnd modulo (dam / 10 * 2 + 1), minus dam / 10. That divisor is always
            // odd and so never zero, even when dam is small or negative. For 67 it is srnd % 13 -
            // 6.
            rnd = this.srnd(app) % (dam / 10 * 2 + 1) - dam / 10;
            dam += rnd;
            // The extra draw request with flag 3 is skipped for skills whose column 3 is 6, 8, 11,
            // 13 or 15, or whose column 2 is 1 or 2.
            if (this.skill_data_tbl[app.skillIdxSta][3] != 13 && this.skill_data_tbl[app.skillIdxSta][3] != 15 && this.skill_data_tbl[app.skillIdxSta][3] != 11 && this.skill_data_tbl[app.skillIdxSta][3] != 8 && this.skill_data_tbl[app.skillIdxSta][3] != 6 && this.skill_data_tbl[app.skillIdxSta][2] != 2 && this.skill_data_tbl[app.skillIdxSta][2] != 1)
            {
                this.dam_draw_req(app, target_idx, 0, 3, 4, 0);
            }
        }
        else
        {
            rnd = this.srnd(app) % (dam / 10 * 2 + 1) - dam / 10;
            dam += rnd;
        }
        // A player target with btl_chr_flg bit 1 takes half. The same test halves the HP-based
        // damage of effect 38 above.
        if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max)
        {
            dam >>= 1;
        }
        dam = this.damage_counter_stop(app, dam, 0);
        return dam;
    }

    /// <summary>
    /// Returns damage unchanged; use_idx, target_idx and zoku are not read.
    /// </summary>
    private int zoku_hosei_chk(gameSystem.GameLib app, int use_idx, int target_idx, int damage, int zoku)
    {
        return damage;
    }

    /// <summary>
    /// Tries to add other party members to an attack on tag and returns how many joined. The
    /// current actor (btl_act_que_tbl[0]) is left out, and each candidate must be alive, free of
    /// the blocking stat and flag bits, and have equipment effect 79. Each one then joins on a 50%
    /// roll, or always with effect 108. other_flg and atk_btl_wait are saved on entry and restored
    /// at the end, so the per-member hit rolls do not overwrite the actor's own result.
    /// </summary>
    private int renkei_set(gameSystem.GameLib app, int tag)
    {
        int cnt = 0;
        int draw_cnt = 0;
        short other_flg = app.other_flg;
        sbyte atk_btl_wait = app.atk_btl_wait;
        int wait = 6;
        app.atk_btl_wait = 5;
        for (int i = 0; i < app.btl_ply_max; i++)
        {
            // Members are taken in slot order; the animation wait starts at 6 and grows by 6 per
            // joiner, so their swings play one after another.
            if (i != (int)app.btl_act_que_tbl[0] && app.btl_chr_hp[i] > 0 && (app.btl_chr_stat[i] & 11520) == 0 && this.soubi_kouka_chk(app, i, 79) != 0 && (app.btl_chr_flg2[i] & 1107820544) == 0 && tag != i && app.btl_chr_vector[i] == 0 && (app.btl_chr_flg[i] & 17432580) == 0)
            {
                if (this.srnd(app) % 100 < 50 || this.soubi_kouka_chk(app, i, 108) != 0)
                {
                    app.btl_chr_flg2[i] |= 524288;
                    app.other_flg &= -257;
                    // Mode 2 keeps atk_hit_chk from calling renkei_set again, because that call is
                    // made only in mode 0.
                    this.atk_hit_chk(app, i, tag, 2);
                    app.renkei_atk_hit_flg[i] = app.attack_hit_flg;
                    app.renkei_atk_clr_flg[i] = false;
                    // The member's critical is read from bit 256, which atk_hit_chk may have just
                    // set. Bit 256 was cleared just before the call, so an earlier result cannot
                    // leak in.
                    if ((app.other_flg & 256) != 0)
                    {
                        app.renkei_atk_clr_flg[i] = true;
                    }
                    app.renkei_atk_chr_idx[i] = (sbyte)tag;
                    if (app.attack_hit_flg && !app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
                    {
                        // Enemy scene objects are indexed from 9 and player objects from 0 by
                        // character number, as in M_postScale elsewhere in this file.
                        Vector3 tag_pos = GSYS.cobj_data_obj[9 + tag - app.btl_ply_max].transform.position;
                        Vector3 position = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position;
                        // Each drawn joiner stands 0.7 further along z than the one before, and
                        // moves left by an amount that grows with the target's width. The second
                        // trans request sends it back to its own position 30 frames later.
                        tag_pos.z += 0.7f * (float)(draw_cnt + 1);
                        tag_pos.x -= 1f + app.btl_chr_width[tag] * 105 / 100 / 200f;
                        if (app.scr_hensu[317] == 999)
                        {
                            tag_pos.y += 2f;
                        }
                        this.btl_chr_trans_req_set(app, i, tag_pos, 10f, app.atk_btl_wait, 0 + wait);
                        this.btl_chr_trans_req_set(app, i, position, 10f, app.atk_btl_wait, 30 + wait);
                        draw_cnt++;
                        app.battle_efe_idx = (short)this.btl_nor_atk_efe_set(app, i, tag + 1, wait);
                    }
                    this.btl_animation_req2(app, app.scr_hensu[269 + i], 11, 0f, 0, wait);
                    this.btl_animation_req2(app, app.scr_hensu[269 + i], 12, 0f, 0, wait + 3);
                    this.btl_animation_req2(app, app.scr_hensu[269 + i], 0, 0f, 0, wait + 10);
                    cnt++;
                    wait += 6;
                }
            }
        }
        // Restoring other_flg brings back the actor's own critical bit from before the loop.
        // attack_hit_flg is reset to true because the member rolls changed it.
        app.other_flg = other_flg;
        app.attack_hit_flg = true;
        // When anyone joined, the actor is marked with the same flg2 bit as the members and bit 2
        // of btl_chr_flg is cleared. Its critical moves from other_flg bit 256 into
        // renkei_atk_clr_flg, and the bit is then cleared. btl_damage_get reads either source as a
        // critical.
        if (cnt != 0)
        {
            app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= -3;
            app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] |= 524288;
            app.renkei_atk_clr_flg[(int)app.btl_act_que_tbl[0]] = false;
            if ((app.other_flg & 256) != 0)
            {
                app.renkei_atk_clr_flg[(int)app.btl_act_que_tbl[0]] = true;
            }
            if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
            {
                app.battle_efe_idx = (short)this.btl_nor_atk_efe_set(app, (int)app.btl_act_que_tbl[0], tag + 1, 0);
            }
            app.other_flg &= -257;
        }
        app.atk_btl_wait = atk_btl_wait;
        return cnt;
    }

    /// <summary>
    /// Rolls a skill critical into atk_critical_flg. The roll happens only when the target is an
    /// enemy slot; against a player slot the flag simply stays false.
    /// </summary>
    private void skl_critical_chk(gameSystem.GameLib app, int idx, int tag)
    {
        // The base is 3%. A player user adds the weapon's parameter 24 (unless it is -1) and the
        // equipment effect 152 value. For example, a weapon value of 5 gives an 8% chance.
        int cri = 3;
        app.atk_critical_flg = false;
        if (tag >= app.btl_ply_max)
        {
            if (idx < app.btl_ply_max)
            {
                int wep = this.get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + idx]], 24);
                if (wep != -1)
                {
                    cri += wep;
                }
                int kouka = this.soubi_kouka_chk(app, idx, 152);
                if (kouka != 0)
                {
                    cri += kouka;
                }
            }
            if (this.srnd(app) % 100 < cri)
            {
                app.atk_critical_flg = true;
                this.vib_time_set(app, 3);
            }
        }
    }

    /// <summary>
    /// Rolls a normal attack for idx against target. The outcome goes into attack_hit_flg and
    /// other_flg bit 256 (critical), which btl_damage_get and renkei_set read afterwards. mode 0 is
    /// the only mode that may start a joint attack.
    /// </summary>
    private void atk_hit_chk(gameSystem.GameLib app, int idx, int target, int mode)
    {
        int cri = 3;
        int miss = 2;
        // This flg2 bit makes the critical chance 100 before any additions, so the non-miss roll
        // below always passes.
        if ((app.btl_chr_flg2[idx] & 536870912) != 0)
        {
            cri = 100;
        }
        if (idx < app.btl_ply_max)
        {
            int wep = this.get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + idx]], 24);
            if (wep != -1)
            {
                cri += wep;
            }
            int kouka = this.soubi_kouka_chk(app, idx, 152);
            if (kouka != 0)
            {
                cri += kouka;
            }
        }
        // A target with flg2 bit 134217728 lets equipment effect 86 add to the critical chance.
        if ((app.btl_chr_flg2[target] & 134217728) != 0)
        {
            cri += this.soubi_kouka_chk(app, idx, 86);
        }
        // Equipment effect 67, or flg3 bit 4194304, removes the 2% miss chance.
        if (this.soubi_kouka_chk(app, idx, 67) != 0 || (app.btl_chr_flg3[idx] & 4194304) != 0)
        {
            miss = 0;
        }
        app.other_flg &= -257;
        app.nor_atk_hit_flg[target] = false;
        app.nor_atk_cri_flg[target] = false;
        app.attack_hit_flg = true;
        // In a tutorial battle the reset state above stands: always a hit, never a critical.
        if (app.btl_tut_flg != 0)
        {
            return;
        }
        // Miss is rolled first, and critical is rolled only on a non-miss. With miss 2 and cri 3,
        // the critical chance is 98% of 3%.
        if (this.srnd(app) % 100 < miss)
        {
            app.attack_hit_flg = false;
        }
        else
        {
            if (this.srnd(app) % 100 < cri)
            {
                app.other_flg |= 256;
            }
        }
        // A target with any stat bit in 3328 is always hit, even after a miss roll. Its critical
        // stays unset in that case, because critical is rolled only on a non-miss.
        if ((app.btl_chr_stat[target] & 3328) != 0)
        {
            app.attack_hit_flg = true;
        }
        // A joint attack is tried only for a player hitting an enemy in mode 0 while other_flg bit
        // 8 is clear.
        if (idx < app.btl_ply_max && (app.other_flg & 8) == 0 && mode == 0 && app.attack_hit_flg && target >= app.btl_ply_max && this.renkei_set(app, target) != 0)
        {
            this.item_kouka_msg_set(app, app.kouka_hatudou_soubi, 0);
        }
        // When a joint attack happened, renkei_set has already cleared bit 256, so no gauge change
        // is made here. Otherwise a critical adds 1 for a player attacker and 2 is removed (-2)
        // for an enemy.
        if ((app.other_flg & 256) != 0)
        {
            if (idx < app.btl_ply_max)
            {
                this.tr_gauge_add(app, 1, idx);
            }
            else
            {
                this.tr_gauge_add(app, -2, idx);
            }
        }
    }

    /// <summary>
    /// Returns idx unchanged while that character is alive and lacks flag bit 16777216. Otherwise
    /// it returns a replacement from the same side: slots 0 to btl_ply_max for players, or
    /// btl_ply_max to btl_chr_max for enemies. Mode 3 prefers the first standing character whose
    /// position is neither 1 nor 2; mode 0 picks deterministically; any other mode picks at random.
    /// </summary>
    private short target_reset(gameSystem.GameLib app, int idx, int mode)
    {
        int i = 0;
        int max = 0;
        int wk = 0;
        int area = 5;
        int area_max = area + 9;
        if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 16777216) != 0)
        {
            i = app.btl_ply_max;
            max = app.btl_chr_max;
            if (idx < app.btl_ply_max)
            {
                i = 0;
                max = app.btl_ply_max;
            }
            int sta_idx = i;
            // If mode 3 finds no such character, i is rewound and control falls through to the
            // random pick, because mode is not 0.
            if (mode == 3)
            {
                while (i < max)
                {
                    if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 16777216) == 0 && app.btl_chr_pos[i] != 2 && app.btl_chr_pos[i] != 1)
                    {
                        break;
                    }
                    i++;
                }
                if (i != max)
                {
                    return (short)i;
                }
                i = sta_idx;
            }
            // For the player side wk follows i, so the first standing slot wins. If no one is
            // standing, idx stays 0 from this assignment.
            if (mode == 0)
            {
                idx = 0;
                while (i < max)
                {
                    wk = i;
                    if (sta_idx == app.btl_ply_max)
                    {
                        // On the enemy side, areas 5 to 13 are searched in order, and the first
                        // standing enemy in the lowest such area is taken. If every area is empty,
                        // wk falls back to the first enemy slot.
                        while (true)
                        {
                            wk = sta_idx;
                            while (wk < max)
                            {
                                if (area == app.btl_chr_area[wk] && app.btl_chr_hp[wk] > 0 && (app.btl_chr_flg[wk] & 16777216) == 0)
                                {
                                    break;
                                }
                                wk++;
                            }
                            if (wk != max)
                            {
                                break;
                            }
                            area++;
                            if (area >= area_max)
                            {
                                if (sta_idx == app.btl_ply_max)
                                {
                                    area = 5;
                                }
                                else
                                {
                                    area = 0;
                                }
                                wk = sta_idx;
                                break;
                            }
                        }
                    }
                    if (app.btl_chr_hp[wk] > 0 && (app.btl_chr_flg[wk] & 16777216) == 0)
                    {
                        idx = wk;
                        break;
                    }
                    i++;
                }
            }
            else
            {
                // Each pass gives every standing character a 50% chance in slot order, so within a
                // pass the first gets 50%, the second 25%, and so on. Passes repeat until one is
                // picked. If a pass counts no one standing, the first slot of the side is
                // returned.
                while (true)
                {
                    idx = -1;
                    i = sta_idx;
                    wk = 0;
                    while (i < max)
                    {
                        if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 16777216) == 0)
                        {
                            wk++;
                            if (this.srnd(app) % 100 < 50)
                            {
                                idx = i;
                                break;
                            }
                        }
                        i++;
                    }
                    if (idx != -1)
                    {
                        break;
                    }
                    if (wk == 0)
                    {
                        idx = sta_idx;
                        break;
                    }
                }
            }
        }
        return (short)idx;
    }

    /// <summary>
    /// Builds btl_act_que_tbl, the turn order. Mode 1 puts all players, sorted by agility, ahead of
    /// the enemies. Mode 2 puts the enemies first and turns the party around, swapping positions 0
    /// and 1 and mirroring their scale. Any other mode sorts everyone together and clears the
    /// animation and message timers.
    /// </summary>
    private void btl_que_tbl_set(gameSystem.GameLib app, int mode)
    {
        int i = 0;
        app.moji_time = 6;
        if (mode == 1)
        {
            app.btl_moji_flg |= 4;
            // que_tbl_fset needs the first entry of each block written before it runs, because its
            // first comparison reads that entry. The first index of the block is stored there.
            app.btl_act_que_tbl[0] = 0;
            this.que_tbl_fset(app, 0, 0, (int)app.btl_ply_max);
            app.btl_act_que_tbl[(int)app.btl_ply_max] = app.btl_ply_max;
            this.que_tbl_fset(app, (int)app.btl_ply_max, (int)app.btl_ply_max, (int)app.btl_emy_max);
            this.act_time_ini(app, 2, 0);
            if (app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999)
            {
                // Enemy slots whose enemy number is 999 are skipped; the rest have btl_chr_vector
                // set to 1 and their x scale flipped.
                for (i = (int)app.btl_ply_max; i < (int)app.btl_chr_max; i++)
                {
                    if (app.btl_emy_no[i - app.btl_ply_max] != 999)
                    {
                        app.btl_chr_vector[i] = 1;
                        this.M_postScale(9 + i - app.btl_ply_max, app.btl_chr_scale[i, 0] * -1f, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                    }
                }
                return;
            }
        }
        else
        {
            if (mode == 2)
            {
                app.btl_moji_flg |= 8;
                app.btl_act_que_tbl[0] = app.btl_ply_max;
                this.que_tbl_fset(app, 0, (int)app.btl_ply_max, (int)app.btl_emy_max);
                app.btl_act_que_tbl[(int)app.btl_emy_max] = 0;
                this.que_tbl_fset(app, (int)app.btl_emy_max, 0, (int)app.btl_ply_max);
                i = 0;
                while (i < (int)app.btl_ply_max)
                {
                    app.btl_chr_vector[i] = 1;
                    // Position 0 becomes 1 and any other value becomes 0. The character is then
                    // placed at -0.35 times its new position.
                    if (app.btl_chr_pos[i] == 0)
                    {
                        app.btl_chr_pos[i] = 1;
                    }
                    else
                    {
                        app.btl_chr_pos[i] = 0;
                    }
                    this.btl_chr_pos_reset(app, i, 0, (float)app.btl_chr_pos[i] * -0.35f, 1.495f, 1.495f, 1.495f);
                    this.M_postScale(0 + app.scr_hensu[269 + i], app.btl_chr_scale[i, 0] * -1f, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                    i++;
                }
                this.act_time_ini(app, 3, 0);
                return;
            }
            app.btlaniTime = 0;
            app.moji_time = 0;
            app.btl_act_que_tbl[0] = 0;
            this.que_tbl_fset(app, 0, 0, (int)app.btl_chr_max);
            this.act_time_ini(app, 0, 1);
            this.act_time_ini(app, 1, 1);
        }
    }

    /// <summary>
    /// Insertion-sorts max characters, numbered min_idx to min_idx + max - 1, into btl_act_que_tbl
    /// starting at str_idx, fastest first. Equal agility keeps the lower index ahead, because the
    /// shift stops at the first entry that is not slower. Example with agility 5, 9, 7 for indices
    /// 0 to 2: the table goes to [1, 0] and then to [1, 2, 0].
    /// </summary>
    private void que_tbl_fset(gameSystem.GameLib app, int str_idx, int min_idx, int max)
    {
        for (int i = 1; i < max; i++)
        {
            int j;
            for (j = i - 1; j >= 0; j--)
            {
                int tbl_agl = app.btl_chr_agl[(int)app.btl_act_que_tbl[j + str_idx]];
                int agl = app.btl_chr_agl[i + min_idx];
                if (tbl_agl < agl)
                {
                    // The index reduces to j + 1 + str_idx: the slower entry moves one place right
                    // to open room.
                    app.btl_act_que_tbl[i - (i - (j + 1)) + str_idx] = app.btl_act_que_tbl[j + str_idx];
                }
                else
                {
                    break;
                }
            }
            app.btl_act_que_tbl[j + 1 + str_idx] = (short)(i + min_idx);
        }
    }

    /// <summary>
    /// Adjusts a signed amount aimed at idx and queues it in the first free req_dam_tbl slot,
    /// returning the adjusted amount. Negative amounts are clamped on their magnitude with
    /// damage_counter_stop mode 0 and then altered by the target's guard flags. Positive amounts
    /// get the user's equipment effect 128 percentage and a clamp with mode 1. use_idx is the
    /// current actor, or Attack_Target when other_flg bit 8 is set.
    /// </summary>
    private int dam_draw_req(gameSystem.GameLib app, int idx, int damage, int flg, int time, int wait)
    {
        int use_idx = (int)app.btl_act_que_tbl[0];
        if ((app.other_flg & 8) != 0)
        {
            use_idx = (int)app.Attack_Target;
        }
        if (damage < 0)
        {
            // Flags 26 and 8 skip every adjustment in this branch and are queued as given.
            if (flg != 26 && flg != 8)
            {
                damage = this.damage_counter_stop(app, damage * -1, 0) * -1;
                if (damage < 0)
                {
                    // An enemy with btl_chr_flg bit 1 takes exactly -1 whatever the amount. Later
                    // checks in this branch can still change that.
                    if ((app.btl_chr_flg[idx] & 1) != 0 && idx >= app.btl_ply_max)
                    {
                        damage = -1;
                    }
                    if (app.btl_com_dat == 1 || app.btl_com_dat == 9)
                    {
                        // With flg2 bit 65536, the amount is sent to dam_draw_req_sub against the
                        // user instead, with code 30 for flag 6 and 24 otherwise, and the target
                        // takes 0. Flags 24, 7 and 30 and user slot 11 are exempt from this.
                        if ((app.btl_chr_flg2[idx] & 65536) != 0 && flg != 24 && flg != 7 && flg != 30 && use_idx != 11)
                        {
                            if (flg == 6)
                            {
                                this.dam_draw_req_sub(app, use_idx, damage, wait, 30);
                            }
                            else
                            {
                                this.dam_draw_req_sub(app, use_idx, damage, wait, 24);
                            }
                            damage = 0;
                        }
                        else
                        {
                            // Flg2 bit 8 absorbs one hit: the amount becomes 0, the bit is
                            // cleared, and effect 437 plays for a player or 440 for an enemy.
                            if ((app.btl_chr_flg2[idx] & 8) != 0)
                            {
                                damage = 0;
                                app.btl_chr_flg2[idx] &= -9;
                                this.efe_pos_set(app, idx, 0);
                                if (idx < app.btl_ply_max)
                                {
                                    this.effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
                                }
                                else
                                {
                                    this.effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
                                }
                            }
                            else
                            {
                                if ((app.btl_chr_flg2[idx] & 128) != 0)
                                {
                                    damage = -1;
                                }
                                else
                                {
                                    if ((app.btl_chr_flg3[idx] & 67108864) != 0)
                                    {
                                        damage /= 2;
                                    }
                                    else
                                    {
                                        if (app.btl_com_dat != 9)
                                        {
                                            if (app.btl_com_dat == 1)
                                            {
                                                if ((app.btl_chr_flg3[idx] & 32768) != 0)
                                                {
                                                    this.dam_draw_req_sub(app, use_idx, damage, wait, 24);
                                                    damage = 0;
                                                }
                                                if ((app.btl_chr_flg[idx] & 1048576) != 0)
                                                {
                                                    damage = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (app.btl_com_dat == 2)
                        {
                            // Command 2 mirrors the checks made for commands 1 and 9 above, using
                            // its own bits: 16 absorbs once, 32768 forces -1, and 16384 redirects.
                            // The redirect is skipped while bcombo_ply_flg is set.
                            if ((app.btl_chr_flg2[idx] & 16) != 0)
                            {
                                damage = 0;
                                app.btl_chr_flg2[idx] &= -17;
                                this.efe_pos_set(app, idx, 0);
                                if (idx < app.btl_ply_max)
                                {
                                    this.effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
                                }
                                else
                                {
                                    this.effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
                                }
                            }
                            else
                            {
                                if ((app.btl_chr_flg2[idx] & 32768) != 0)
                                {
                                    damage = -1;
                                }
                                else
                                {
                                    if ((app.btl_chr_flg2[idx] & 16384) != 0 && flg != 24 && flg != 7 && flg != 30 && !app.bcombo_ply_flg)
                                    {
                                        if (flg == 6)
                                        {
                                            this.dam_draw_req_sub(app, use_idx, damage, wait, 30);
                                        }
                                        else
                                        {
                                            this.dam_draw_req_sub(app, use_idx, damage, wait, 24);
                                        }
                                        damage = 0;
                                    }
                                    else
                                    {
                                        if ((app.btl_chr_flg3[idx] & 134217728) != 0)
                                        {
                                            damage /= 2;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // These two flag tests come last and set 0 regardless of anything decided
                    // above.
                    if ((app.btl_chr_flg[idx] & 1077936128) != 0)
                    {
                        damage = 0;
                    }
                    if ((app.btl_chr_flg3[idx] & 268435456) != 0)
                    {
                        damage = 0;
                    }
                }
                // Except for flags 25, 27, 28, 29, 20 and 1, flg2 bit 1048576 flips the sign and
                // changes the flag to 0.
                if (flg != 25 && flg != 27 && flg != 28 && flg != 29 && flg != 20 && flg != 1)
                {
                    if ((app.btl_chr_flg2[idx] & 1048576) != 0)
                    {
                        if (flg == 2)
                        {
                            app.nor_atk_heel_flg = true;
                        }
                        damage *= -1;
                        flg = 0;
                    }
                    else
                    {
                        // Flg2 bit 268435456 queues a second, positive request for half the
                        // magnitude with flag 7, six frames later. For example, -40 queues +20.
                        if ((app.btl_chr_flg2[idx] & 268435456) != 0)
                        {
                            int heal = damage * -1 / 2;
                            if (heal > 0)
                            {
                                this.dam_draw_req(app, idx, heal, 7, time, wait + 6);
                            }
                        }
                    }
                }
            }
            // doubling_flg is set before the nested call, so that call skips this block. The copy
            // goes to draw position 7, which is restored afterwards. The test uses the user's flg3
            // sign bit with command 1 or 9.
            if (!app.doubling_flg)
            {
                if (flg == 0 || flg == 2 || flg == 6 || flg == 22)
                {
                    if ((app.btl_chr_flg3[use_idx] & -2147483648) != 0)
                    {
                        if (app.btl_com_dat == 1 || app.btl_com_dat == 9)
                        {
                            app.doubling_flg = true;
                            int dam_draw_position = (int)app.dam_draw_position;
                            app.dam_draw_position = 7;
                            if (flg == 6)
                            {
                                this.dam_draw_req(app, idx, damage, 6, time, wait);
                            }
                            else
                            {
                                this.dam_draw_req(app, idx, damage, 31, time, wait);
                            }
                            app.dam_draw_position = (sbyte)dam_draw_position;
                        }
                    }
                }
            }
        }
        else
        {
            if (damage > 0)
            {
                int heal_per = this.soubi_kouka_chk(app, use_idx, 128);
                if (heal_per != 0)
                {
                    // Example: 200 with effect 128 at 10 becomes 220 before the clamp.
                    damage += damage * heal_per / 100;
                }
                damage = this.damage_counter_stop(app, damage, 1);
                if (flg != 8 && flg != 25 && flg != 27 && flg != 28 && flg != 29 && flg != 20 && flg != 1 && (app.btl_chr_flg2[idx] & 1048576) != 0)
                {
                    damage *= -1;
                }
            }
        }
        // The first slot whose column 0 is -1 receives the request. If all 4000 slots are taken,
        // nothing is queued, but the adjusted amount is still returned.
        for (int i = 0; i < 4000; i++)
        {
            if (app.req_dam_tbl[i][0] == -1)
            {
                app.req_dam_tbl[i][0] = (short)idx;
                app.req_dam_tbl_num[i] = damage;
                app.req_dam_tbl[i][2] = (short)flg;
                app.req_dam_tbl[i][3] = (short)time;
                app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
                // The delay is the caller's wait plus the target's btl_req_wait_time. Columns 3
                // and 6 both start at time.
                app.req_dam_tbl[i][4] = (short)(wait + (int)app.btl_req_wait_time[idx]);
                app.req_dam_tbl[i][5] = app.dam_draw_position;
                app.req_dam_tbl[i][1] = (short)use_idx;
                app.req_dam_tbl[i][7] = 0;
                if (app.btl_auto_flg)
                {
                    // In auto battle a non-negative delay becomes 0 and a negative one becomes
                    // half its magnitude. For example, -10 becomes 5.
                    if ((int)app.req_dam_tbl[i][4] >= 0)
                    {
                        app.req_dam_tbl[i][4] = 0;
                    }
                    else
                    {
                        app.req_dam_tbl[i][4] = (short)((int)app.req_dam_tbl[i][4] * -1 / 2);
                    }
                }
                else
                {
                    if ((int)app.req_dam_tbl[i][4] < 0)
                    {
                        app.req_dam_tbl[i][4] = (short)((int)app.req_dam_tbl[i][4] * -1);
                    }
                    // damage_bunkai_set returns a count, keta. At 4 or more the time grows by keta
                    // - 2, so a value of 5 adds 3 frames.
                    int keta = this.damage_bunkai_set(app, i, damage);
                    if (keta >= 4)
                    {
                        app.req_dam_tbl[i][3] += (short)(keta - 2);
                        app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
                    }
                }
                // dam_req_idx_max is kept at one past the highest slot used.
                if (app.dam_req_idx_max < (short)(i + 1))
                {
                    app.dam_req_idx_max = (short)(i + 1);
                }
                break;
            }
        }
        return damage;
    }
}
