/*
 * Helpers for the battle side of the partial gameSystem class. nor_atk_dam_chk_chk scales a base
 * damage through a chain of flag checks and soubi_kouka_chk percentage bonuses. renkei_dam_set
 * runs each qualifying party member's damage through that chain and then queues the numbers for
 * display. The other methods undo per-character position offsets, apply the shrink state with its
 * scale animation, and pick an idle animation. All of them work on per-character arrays in the
 * shared GameLib, where indices below btl_ply_max are party members and higher indices map to
 * monster slots by subtracting btl_ply_max.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// 通常攻撃によるダメージ確定処理
    /// </summary>
    /// <param name="app">ゲームオブジェクト</param>
    /// <param name="idx">攻撃キャラ</param>
    /// <param name="tag">攻撃対象</param>
    /// <param name="damage">攻撃ダメージ</param>
    private int nor_atk_dam_chk_chk(GameLib app, int idx, int tag, int damage)
    {
        // chk keeps the original input so that, at the end, a nonzero input is never returned
        // below 1.
        int chk;
        // long lets the ×4, ×8 and digit multipliers grow past the int range before the single
        // cast back.
        long dam_tmp, ans;

        chk = damage;
        dam_tmp = damage;

        if ((app.btl_chr_flg2[idx] & 8192) != 0)
        {
            dam_tmp *= 4;
        }

        ans = soubi_kouka_chk(app, idx, 134);
        if (ans != 0)
        {
            // Bonuses compound on the running total. For example, 1000 with ans 20 becomes 1200,
            // and a later 10% bonus adds 120 to give 1320. Integer division truncates each step.
            dam_tmp += dam_tmp * ans / 100;
        }

        if ((app.btl_chr_flg2[tag] & 4) != 0)
        {
            ans = soubi_kouka_chk(app, idx, 27);
            if (ans != 0)
            {
                dam_tmp += dam_tmp * ans / 100;
            }
        }

        if ((app.btl_chr_flg2[idx] & 4) != 0)
        {
            ans = soubi_kouka_chk(app, idx, 46);
            if (ans != 0)
            {
                dam_tmp += dam_tmp * ans / 100;
            }
        }

        // Only enemy targets have a monster_dat_tbl row, found at tag minus btl_ply_max.
        if (tag >= app.btl_ply_max)
        {
            if ((app.monster_dat_tbl[tag - app.btl_ply_max][21] & SYS_KEY_BUTTON_MOVE_END) != 0)
            {
                ans = soubi_kouka_chk(app, idx, KEY_DIR_SC_UP);
                if (ans != 0)
                {
                    dam_tmp += dam_tmp * ans / 100;
                }
            }
        }

        if ((app.other_flg & 0x8) != 0)
        {
            // When this bonus is zero, the ×8 path is tried instead; the two never both apply.
            ans = soubi_kouka_chk(app, idx, 11);
            if (ans != 0)
            {
                dam_tmp += dam_tmp * ans / 100;
            }
            else if ((app.btl_chr_flg3[idx] & 0x10000000) != 0)
            {
                dam_tmp *= 8;

                // Clearing the bit consumes it, so the eightfold multiplier applies to one hit
                // only.
                app.btl_chr_flg3[idx] &= unchecked((int)~0x10000000);
            }
        }

        if (soubi_kouka_chk(app, idx, 96) != 0)
        {
            // The multiplier is the last decimal digit of btl_chr_hp_write, so 347 gives ×7. A
            // digit of 0 would wipe the damage, which is why it is raised to 1.
            dam_tmp *= app.btl_chr_hp_write[idx] % 10;
            if (dam_tmp == 0)
            {
                dam_tmp = 1;
            }
        }

        damage = (int)dam_tmp;

        // damage_counter_stop runs after every multiplier, on the int value.
        damage = damage_counter_stop(app, damage, 0);

        // A zero input may come back as zero, but any nonzero input returns at least 1.
        if (chk != 0)
        {
            if (damage <= 0)
            {
                damage = 1;
            }
        }

        return damage;
    }

    /// <summary>
    /// 攻撃時連携ダメージ表示セット
    /// </summary>
    /// <param name="app">ゲームオブジェクト</param>
    /// <param name="tag">攻撃対象</param>
    private int renkei_dam_set(GameLib app, int tag)
    {
        int fnc_ret = 0, i, ofs, pos, atk_ofs, j, ans, tmp_dam, skl_idx;

        // Display slot counter: it rises once per drawn number and wraps to 0 after reaching 7.
        app.dam_draw_position = 1;

        ofs = KEY_DIR_SC_UP;
        // When this condition holds, ofs starts at 8 and later grows by KEY_DIR_SC_UP for each
        // number. Otherwise it starts at KEY_DIR_SC_UP and grows by 8. The loop tests the same
        // condition.
        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg)
        {
            ofs = 8;
        }

        // Only party members count, and each needs bit 0x80000, must target tag, and must not be
        // the character at the head of btl_act_que_tbl.
        for (i = 0; i < app.btl_ply_max; i++)
        {
            if ((app.btl_chr_flg2[i] & 0x80000) != 0)
            {
                if (app.renkei_atk_chr_idx[i] == tag)
                {
                    if (i != app.btl_act_que_tbl[0])
                    {
                        pos = btl_damage_get(app, i, tag, 0);

                        ans = soubi_kouka_chk(app, i, 101);
                        if (ans != 0)
                        {
                            pos += pos * ans / 100;
                        }

                        // A quarter is removed after the bonus: 200 with a 10% bonus becomes 220,
                        // then 220 − 55 = 165, before the normal-attack chain.
                        pos -= pos / 4;

                        pos = nor_atk_dam_chk_chk(app, i, tag, pos);

                        // skl_idx is fixed at 1, so the inner loop draws a single number.
                        skl_idx = 1;

                        // A miss draws 0 and leaves fnc_ret alone. A hit is forced to at least 1
                        // and marks the result.
                        if (app.renkei_atk_hit_flg[i] == false)
                        {
                            pos = 0;
                        }
                        else
                        {
                            if (pos <= 0)
                            {
                                pos = 1;
                            }

                            fnc_ret = 1;
                        }

                        atk_ofs = 2;
                        if (app.renkei_atk_clr_flg[i])
                        {
                            atk_ofs = 6;
                        }

                        tmp_dam = pos;

                        for (j = 0; j < skl_idx; j++)
                        {
                            // The damage is passed negated. A nonzero return adds to attacker i's
                            // combo count.
                            pos = dam_draw_req_sub(app, tag, pos * -1, ofs, atk_ofs);

                            if (pos != 0)
                            {
                                skl_combo_num_add(app, i);
                            }

                            if (app.btl_auto_flg_chg_chk_flg == false && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg)
                            {
                                ofs += KEY_DIR_SC_UP;
                            }
                            else
                            {
                                ofs += 8;
                            }

                            app.dam_draw_position++;

                            if (app.dam_draw_position >= 7)
                            {
                                app.dam_draw_position = 0;
                            }

                            // Restores the undrawn amount so that each pass starts from the same
                            // damage.
                            pos = tmp_dam;
                        }
                    }
                }
            }
        }

        // 1 if at least one linked attacker hit this target, otherwise 0.
        return fnc_ret;
    }

    /// <summary>
    /// 浮遊体characterポジションのリセット
    /// </summary>
    /// <param name="app">ゲームオブジェクト</param>
    /// <param name="chr_idx">リセットを行うchar番号</param>
    private void btl_fuyuu_pos_reset(GameLib app, int chr_idx)
    {
        Vector3 pos;
        int obj_no, no;

        // For party members this number selects the object slot; enemies use slot 9 plus their
        // monster index.
        no = app.scr_hensu[269 + chr_idx];

        if (chr_idx < app.btl_ply_max)
        {
            obj_no = 0 + no;

            // The child object (at KEY_DIR_ANA_ALL3 + no for party, 60 + monster index for
            // enemies) is returned to its local origin.
            GSYS.cobj_data_obj[KEY_DIR_ANA_ALL3 + no].transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        else
        {
            obj_no = 9 + (chr_idx - app.btl_ply_max);

            GSYS.cobj_data_obj[60 + (chr_idx - app.btl_ply_max)].transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        pos = GSYS.cobj_data_obj[obj_no].transform.position;
        pos.y -= app.kp_add_fuyuu_ofs_y[chr_idx];
        GSYS.cobj_data_obj[obj_no].transform.position = pos;
        // Zeroing the stored offset means a second call does not subtract it again.
        app.kp_add_fuyuu_ofs_y[chr_idx] = 0f;
    }

    /// <summary>
    /// 小体characterポジションのリセット
    /// </summary>
    /// <param name="app">ゲームオブジェクト</param>
    /// <param name="chr_idx">リセットを行うchar番号</param>
    private void btl_mini_pos_reset(GameLib app, int chr_idx)
    {
        Vector3 pos;
        int obj_no, no;

        no = app.scr_hensu[269 + chr_idx];

        if (chr_idx < app.btl_ply_max)
        {
            obj_no = 0 + no;
        }
        else
        {
            obj_no = 9 + (chr_idx - app.btl_ply_max);
        }

        pos = GSYS.cobj_data_obj[obj_no].transform.position;

        // Only the x offset is undone, and kp_add_mini_ofs_x itself is left as it is.
        pos.x -= app.kp_add_mini_ofs_x[chr_idx];

        GSYS.cobj_data_obj[obj_no].transform.position = pos;
    }
    
    /// <summary>
    /// 小体ステータス、スクリプト等のセット処理
    /// </summary>
    /// <param name="app">ゲームオブジェクト</param>
    /// <param name="idx">対象char</param>
    private void btl_mini_dat_set(gameSystem.GameLib app, int idx)
    {
        // tim is the duration handed to both scale requests; auto battle uses 3 instead.
        int tim = KEY_DIR_16;

        if (app.btl_auto_flg)
        {
            tim = 3;
        }

        stat_counter_set(app, idx, KEY_DIR_13, 5, 8);

        btl_chr_flg_set2(app, idx, 1107296256);

        // The first message is logged when the acting character is an enemy, the second when a
        // party member acts.
        if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
        {
            btl_msg_log_set(app, "体が小さくなってしまった…", string.Empty, KEY_DIR_16);
        }
        else
        {
            btl_msg_log_set(app, "体を小さくさせた", string.Empty, KEY_DIR_16);
        }

        // Facing 0 uses a single integer request of 30 × the stored x scale. Otherwise x becomes
        // −0.3 × and y 0.3 × the stored scale, so 1.0 gives −0.3 and 0.3, while z keeps the
        // current scale.
        if (app.btl_chr_vector[idx] == 0)
        {
            btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 30f), tim, 0);
        }
        else
        {
            btl_chr_scale_req_set2(
                app,
                idx,
                app.btl_chr_scale_kp[idx, 0] * 0.3f * -1f,
                app.btl_chr_scale_kp[idx, 1] * 0.3f,
                app.btl_chr_scale[idx, 2],
                tim,
                0);
        }
    }

    /// <summary>
    /// chr待機動作リセット
    /// </summary>
    /// <param name="app">ゲームオブジェクト</param>
    /// <param name="idx">対象char</param>
    private void btl_chr_wait_motion_reset(GameLib app, int idx)
    {
        int no = app.scr_hensu[269 + idx];

        // Checks run in priority order. Bit 1 gives motion 3, then the status bits or low HP give
        // motion 7, then motion_chg_chk decides. With max HP 500 the threshold is 100, so HP 99
        // plays motion 7.
        if ((app.btl_chr_flg[idx] & 1) != 0)
        {
            btl_animation_req(no, 3, 0f, 0);
        }
        else if ((app.btl_chr_stat[idx] & 48896) != 0 || app.btl_chr_hp[idx] < app.btl_chr_hp_max[idx] / 5)
        {
            btl_animation_req(app.scr_hensu[269 + idx], 7, 0f, 0);
        }
        else
        {
            btl_animation_req(app.scr_hensu[269 + idx], motion_chg_chk(app, idx, 0), 0f, 0);
        }
    }
}
