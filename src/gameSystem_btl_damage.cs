public partial class gameSystem
{
        /// <summary>
        /// Scales a base damage value through a fixed sequence of percentage and multiplier steps
        /// and returns the adjusted damage. Each step works on the running value dm, so the steps
        /// compound and integer division truncates at every one. mode 0 reads the str/def stat
        /// arrays and mode 1 reads the mnd/mdef arrays, and the remaining steps are shared. Indices
        /// below app.btl_ply_max are players and the rest are monsters, offset by btl_ply_max. Row
        /// app.skillIdxSta of skill_data_tbl selects the skill, and the method may also advance
        /// app.dam_req_num.
        /// </summary>
        private int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int dam, int mode)
        {
            int i = 0, k = 0;
            int use_obj, sta_obj, end_obj;
            // dm is a long so that products such as dm * tmp can exceed the int range before they
            // are divided by 100; it is only narrowed back to int at the end.
            long dm = (long)dam, bdm = 0;
            long dam_work = (long)dam;

            use_obj = (int)use_idx;
            sta_obj = 0;
            end_obj = 1;
            for (k = sta_obj; k < end_obj; k++)
            {
                long tmp;
                if (mode == 0)
                {
                    // The user's two str bonuses are summed and applied as a percentage, and a
                    // zero sum skips the step.
                    if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) != 0)
                    {
                        // Only a positive sum counts add_str twice. Example with dm = 100: add_str
                        // 10 and add_str2 5 give 100 + 100 * 25 / 100 = 125, while add_str -10 and
                        // add_str2 5 give 100 + 100 * -5 / 100 = 95.
                        if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) > 0)
                        {
                            dm = dm + ((dm * ((app.btl_chr_add_str[use_idx] * 2) + app.btl_chr_add_str2[use_idx])) / 100);
                        }
                        else
                        {
                            dm = dm + ((dm * (app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx])) / 100);
                        }
                    }
                    // When skill column 8 equals 174, a non-negative def total on the target is
                    // ignored, but a negative total still applies and raises the damage.
                    if ((skill_data_tbl[app.skillIdxSta][8] != 174) || ((app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) < 0))
                    {
                        if ((app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) != 0)
                        {
                            // Subtracts the target's def percentage: a total of 20 turns 100 into
                            // 80, and a total of -20 turns it into 120.
                            dm = dm - ((dm * (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx])) / 100);
                        }
                    }
                    // soubi_kouka_chk is called with code 75 for both user and target, so the same
                    // reduction can apply twice. A zero return means no adjustment.
                    tmp = soubi_kouka_chk(app, use_idx, 75);
                    if (tmp != 0)
                    {
                        dm = dm - ((dm * tmp) / 100);
                    }
                    tmp = soubi_kouka_chk(app, target_idx, 75);
                    if (tmp != 0)
                    {
                        dm = dm - ((dm * tmp) / 100);
                    }
                    tmp = soubi_kouka_chk(app, target_idx, 113);
                    if (tmp != 0)
                    {
                        dm = dm - ((dm * tmp) / 100);
                    }
                    // Code 66 raises damage, checked for both the user and the target.
                    tmp = soubi_kouka_chk(app, use_idx, 66);
                    if (tmp != 0)
                    {
                        dm = dm + ((dm * tmp) / 100);
                    }
                    tmp = soubi_kouka_chk(app, target_idx, 66);
                    if (tmp != 0)
                    {
                        dm = dm + ((dm * tmp) / 100);
                    }
                    // The element branches run only for btl_com_dat 1, 2 or 9. In each condition
                    // below, && binds tighter than ||, so a branch matches on (command 1 or 9 and
                    // a player user with the given btl_ply_zoku) or on (command 9 or 2 and the
                    // given value in skill column 1).
                    if ((app.btl_com_dat == 9) || (app.btl_com_dat == 2) || (app.btl_com_dat == 1))
                    {
                        // Pairs user btl_ply_zoku 1 with skill column 1 value 2. The later
                        // branches pair 2 with 4, 3 with 8, 4 with 16 and 0 with 1, and the first
                        // match in this chain wins.
                        if (((app.btl_com_dat == 1) || (app.btl_com_dat == 9)) && ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 1)) || ((app.btl_com_dat == 9) || (app.btl_com_dat == 2)) && (skill_data_tbl[app.skillIdxSta][1] == 2))
                        {
                            // Applies only when a player hits a monster, and the monster's
                            // btl_mst_zoku index is target_idx - btl_ply_max. Zoku 2 cuts 100 to
                            // 80 and zoku 4 raises it to 120.
                            if ((use_idx < app.btl_ply_max) && (target_idx >= app.btl_ply_max))
                            {
                                if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2)
                                {
                                    dm = dm - ((dm * 20) / 100);
                                }
                                else if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 4)
                                {
                                    dm = dm + ((dm * 20) / 100);
                                }
                                // The value for get_wep_param_chk is found through two scr_hensu
                                // lookups keyed by the user's slot. A result of -1 means no
                                // adjustment, and any other value is added as a percentage.
                                i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]], 34);
                                if (i != -1)
                                {
                                    dm = dm + ((dm * i) / 100);
                                }
                            }
                            // taihou_str replaces dm with a percentage of itself rather than
                            // adding to it: 150 turns 100 into 150. It still requires the user's
                            // own zoku to match, even when the branch was entered through the
                            // skill column.
                            if ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 1))
                            {
                                dm = (dm * app.taihou_str) / 100;
                            }
                            // Each element branch checks the target with its own soubi_kouka_chk
                            // code (121, 122, 123, 156) for a percentage reduction.
                            tmp = soubi_kouka_chk(app, target_idx, 121);
                            if (tmp != 0)
                            {
                                dm = dm - ((dm * tmp) / 100);
                            }
                        }
                        else if (((app.btl_com_dat == 1) || (app.btl_com_dat == 9)) && ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 2)) || ((app.btl_com_dat == 9) || (app.btl_com_dat == 2)) && (skill_data_tbl[app.skillIdxSta][1] == 4))
                        {
                            // Same scheme as the first branch: monster zoku 3 reduces by 20%, zoku
                            // 1 adds 20%, and get_wep_param_chk uses code 35.
                            if ((use_idx < app.btl_ply_max) && (target_idx >= app.btl_ply_max))
                            {
                                if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 3)
                                {
                                    dm = dm - ((dm * 20) / 100);
                                }
                                else if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1)
                                {
                                    dm = dm + ((dm * 20) / 100);
                                }
                                i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]], 35);
                                if (i != -1)
                                {
                                    dm = dm + ((dm * i) / 100);
                                }
                            }
                            if ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 2))
                            {
                                dm = (dm * app.taihou_str) / 100;
                            }
                            tmp = soubi_kouka_chk(app, target_idx, 122);
                            if (tmp != 0)
                            {
                                dm = dm - ((dm * tmp) / 100);
                            }
                        }
                        else if (((app.btl_com_dat == 1) || (app.btl_com_dat == 9)) && ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 3)) || ((app.btl_com_dat == 9) || (app.btl_com_dat == 2)) && (skill_data_tbl[app.skillIdxSta][1] == 8))
                        {
                            // Monster zoku 4 reduces by 20%, zoku 2 adds 20%, and
                            // get_wep_param_chk uses code 36.
                            if ((use_idx < app.btl_ply_max) && (target_idx >= app.btl_ply_max))
                            {
                                if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 4)
                                {
                                    dm = dm - ((dm * 20) / 100);
                                }
                                else if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2)
                                {
                                    dm = dm + ((dm * 20) / 100);
                                }
                                i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]], 36);
                                if (i != -1)
                                {
                                    dm = dm + ((dm * i) / 100);
                                }
                            }
                            if ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 3))
                            {
                                dm = (dm * app.taihou_str) / 100;
                            }
                            tmp = soubi_kouka_chk(app, target_idx, 123);
                            if (tmp != 0)
                            {
                                dm = dm - ((dm * tmp) / 100);
                            }
                        }
                        else if (((app.btl_com_dat == 1) || (app.btl_com_dat == 9)) && ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 4)) || ((app.btl_com_dat == 9) || (app.btl_com_dat == 2)) && (skill_data_tbl[app.skillIdxSta][1] == 16))
                        {
                            // Monster zoku 1 reduces by 20%, zoku 3 adds 20%, and
                            // get_wep_param_chk uses code 37.
                            if ((use_idx < app.btl_ply_max) && (target_idx >= app.btl_ply_max))
                            {
                                if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1)
                                {
                                    dm = dm - ((dm * 20) / 100);
                                }
                                else if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 3)
                                {
                                    dm = dm + ((dm * 20) / 100);
                                }
                                i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]], 37);
                                if (i != -1)
                                {
                                    dm = dm + ((dm * i) / 100);
                                }
                            }
                            if ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 4))
                            {
                                dm = (dm * app.taihou_str) / 100;
                            }
                            tmp = soubi_kouka_chk(app, target_idx, 156);
                            if (tmp != 0)
                            {
                                dm = dm - ((dm * tmp) / 100);
                            }
                        }
                        else if (((app.btl_com_dat == 1) || (app.btl_com_dat == 9)) && ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 0)) || ((app.btl_com_dat == 9) || (app.btl_com_dat == 2)) && (skill_data_tbl[app.skillIdxSta][1] == 1))
                        {
                            if ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 0))
                            {
                                dm = (dm * app.taihou_str) / 100;
                            }
                        }
                    }
                    // Integer division by 3 truncates, so 100 becomes 33.
                    if (((app.btl_chr_flg3[target_idx]) & 0x00000040) != 0)
                    {
                        dm = dm / 3;
                    }
                }
                else if (mode == 1)
                {
                    // Same scheme as the str bonus: a positive mnd total counts add_mnd twice, and
                    // a negative total counts it once.
                    if ((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) != 0)
                    {
                        if ((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) > 0)
                        {
                            dm = dm + ((dm * ((app.btl_chr_add_mnd[use_idx] * 2) + app.btl_chr_add_mnd2[use_idx])) / 100);
                        }
                        else
                        {
                            dm = dm + ((dm * (app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx])) / 100);
                        }
                    }
                    // Unlike def in mode 0, a negative mdef total doubles add_mdef. With dm = 100,
                    // add_mdef -10 and add_mdef2 0 give 100 - 100 * -20 / 100 = 120, while a total
                    // of 10 gives 90.
                    if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) != 0)
                    {
                        // Skill column 8 equal to 220 ignores a positive mdef total, but a
                        // negative total still applies.
                        if ((skill_data_tbl[app.skillIdxSta][8] != 220) || ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0))
                        {
                            if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0)
                            {
                                dm = dm - ((dm * ((app.btl_chr_add_mdef[target_idx] * 2) + app.btl_chr_add_mdef2[target_idx])) / 100);
                            }
                            else
                            {
                                dm = dm - ((dm * (app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx])) / 100);
                            }
                        }
                    }
                    // btl_com_dat 3 skips every element step and the code 23 bonus. Otherwise the
                    // element branch is chosen from skill column 1 alone, not from the user's
                    // zoku.
                    if (app.btl_com_dat != 3)
                    {
                        if (skill_data_tbl[app.skillIdxSta][1] == 2)
                        {
                            if ((use_idx < app.btl_ply_max) && (target_idx >= app.btl_ply_max))
                            {
                                if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2)
                                {
                                    dm = dm - ((dm * 20) / 100);
                                }
                                else if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 4)
                                {
                                    dm = dm + ((dm * 20) / 100);
                                }
                                i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]], 34);
                                if (i != -1)
                                {
                                    dm = dm + ((dm * i) / 100);
                                }
                            }
                            if ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 1))
                            {
                                dm = (dm * app.taihou_str) / 100;
                            }
                            tmp = soubi_kouka_chk(app, target_idx, 121);
                            if (tmp != 0)
                            {
                                dm = dm - ((dm * tmp) / 100);
                            }
                        }
                        else if (skill_data_tbl[app.skillIdxSta][1] == 4)
                        {
                            if ((use_idx < app.btl_ply_max) && (target_idx >= app.btl_ply_max))
                            {
                                if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 3)
                                {
                                    dm = dm - ((dm * 20) / 100);
                                }
                                else if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1)
                                {
                                    dm = dm + ((dm * 20) / 100);
                                }
                                i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]], 35);
                                if (i != -1)
                                {
                                    dm = dm + ((dm * i) / 100);
                                }
                            }
                            if ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 2))
                            {
                                dm = (dm * app.taihou_str) / 100;
                            }
                            tmp = soubi_kouka_chk(app, target_idx, 122);
                            if (tmp != 0)
                            {
                                dm = dm - ((dm * tmp) / 100);
                            }
                        }
                        else if (skill_data_tbl[app.skillIdxSta][1] == 8)
                        {
                            if ((use_idx < app.btl_ply_max) && (target_idx >= app.btl_ply_max))
                            {
                                if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 4)
                                {
                                    dm = dm - ((dm * 20) / 100);
                                }
                                else if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2)
                                {
                                    dm = dm + ((dm * 20) / 100);
                                }
                                i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]], 36);
                                if (i != -1)
                                {
                                    dm = dm + ((dm * i) / 100);
                                }
                            }
                            if ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 3))
                            {
                                dm = (dm * app.taihou_str) / 100;
                            }
                            tmp = soubi_kouka_chk(app, target_idx, 123);
                            if (tmp != 0)
                            {
                                dm = dm - ((dm * tmp) / 100);
                            }
                        }
                        else if (skill_data_tbl[app.skillIdxSta][1] == 16)
                        {
                            if ((use_idx < app.btl_ply_max) && (target_idx >= app.btl_ply_max))
                            {
                                if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1)
                                {
                                    dm = dm - ((dm * 20) / 100);
                                }
                                else if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 3)
                                {
                                    dm = dm + ((dm * 20) / 100);
                                }
                                i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]], 37);
                                if (i != -1)
                                {
                                    dm = dm + ((dm * i) / 100);
                                }
                            }
                            if ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 4))
                            {
                                dm = (dm * app.taihou_str) / 100;
                            }
                            tmp = soubi_kouka_chk(app, target_idx, 156);
                            if (tmp != 0)
                            {
                                dm = dm - ((dm * tmp) / 100);
                            }
                        }
                        else if ((skill_data_tbl[app.skillIdxSta][1] == 1) && ((use_idx < app.btl_ply_max) && (app.btl_ply_zoku[use_idx] == 0)))
                        {
                            dm = (dm * app.taihou_str) / 100;
                        }
                        // The code 23 bonus is withheld while app.bcombo_ply_flg is set.
                        if (!app.bcombo_ply_flg)
                        {
                            tmp = soubi_kouka_chk(app, use_idx, 23);
                            if (tmp != 0)
                            {
                                dm = dm + ((dm * tmp) / 100);
                            }
                        }
                    }
                    tmp = soubi_kouka_chk(app, target_idx, 153);
                    if (tmp != 0)
                    {
                        dm = dm - ((dm * tmp) / 100);
                    }
                    // Halving applies after the code 153 reduction, so the two compound.
                    if (((app.btl_chr_flg3[target_idx]) & 0x00080000) != 0)
                    {
                        dm = dm / 2;
                    }
                }
                // Monster targets get nothing here. For player targets, damage doubles when
                // scr_flg[142] is 1 and scr_hensu[18] * 3 + scr_hensu[19] equals 2, for example
                // values 0 and 2.
                if (target_idx >= app.btl_ply_max)
                {
                }
                else
                {
                    if ((app.scr_flg[142] == 1) && (((app.scr_hensu[18] * 3) + app.scr_hensu[19]) == 2))
                    {
                        dm = dm * 2;
                    }
                }
                // Skill column 8 equal to 190 scales damage by the user's combined agl value
                // divided by 200, so an i of 200 leaves dm unchanged and an i of 100 halves it.
                if (skill_data_tbl[app.skillIdxSta][8] == 190)
                {
                    // With agl 80, agl2 20 and add_agl totals of 10, i is 80 + 20 + 8 = 108, plus
                    // whatever hinshi_param_get returns.
                    i = ((app.btl_chr_agl[use_idx] + app.btl_chr_agl2[use_idx] + ((app.btl_chr_agl[use_idx] * (app.btl_chr_add_agl[use_idx] + app.btl_chr_add_agl2[use_idx])) / 100)) + hinshi_param_get(app, use_idx, app.btl_chr_agl[use_idx]));
                    // This flag bit raises i by 60% in int arithmetic before the division by 200.
                    if (((app.btl_chr_flg[use_idx]) & 0x20000000) != 0)
                    {
                        i += (i * 60) / 100;
                    }
                    dm = ((dm * i) / 200);
                }
                // Bit 0x4 on the target gives skills with 124 in column 8 or 9 a 50% increase. The
                // column 12 scaling for column 9 value 179 applies only when that bit is clear.
                if (((app.btl_chr_flg2[target_idx]) & 0x00000004) != 0)
                {
                    if ((skill_data_tbl[app.skillIdxSta][8] == 124) || (skill_data_tbl[app.skillIdxSta][9] == 124))
                    {
                        dm = dm + ((dm * 5) / 10);
                    }
                }
                else
                {
                    if (skill_data_tbl[app.skillIdxSta][9] == 179)
                    {
                        dm = (dm * skill_data_tbl[app.skillIdxSta][12]) / 100;
                    }
                }
                // These user and target flag steps stack multiplicatively: +30%, x3, x2, x3, x1.5
                // for the target, and x2. For example, both 0x1000 and 0x2000 set on flg3 turn 100
                // into 600.
                if (((app.btl_chr_flg2[use_idx]) & 0x00000800) != 0)
                {
                    dm = dm + ((dm * 30) / 100);
                }
                if (((app.btl_chr_flg2[use_idx]) & 0x00000100) != 0)
                {
                    dm = dm + (dm * 2);
                }
                if (((app.btl_chr_flg3[use_idx]) & 0x00001000) != 0)
                {
                    dm = dm + dm;
                }
                if (((app.btl_chr_flg3[use_idx]) & 0x00002000) != 0)
                {
                    dm = dm + (dm * 2);
                }
                if (((app.btl_chr_flg2[target_idx]) & 0x00000100) != 0)
                {
                    dm = dm + (dm / 2);
                }
                if (((app.btl_chr_flg3[use_idx]) & 0x00400000) != 0)
                {
                    dm = dm + dm;
                }
                // The code 37 bonus on the user is checked only when the target carries flg2 bit
                // 0x400000.
                if (((app.btl_chr_flg2[target_idx]) & 0x00400000) != 0)
                {
                    tmp = soubi_kouka_chk(app, use_idx, 37);
                    if (tmp != 0)
                    {
                        dm = dm + ((dm * tmp) / 100);
                    }
                }
                // The +30% status bit takes precedence over the 0x100 bit, which removes a quarter
                // via dm >> 2, so 100 becomes 75.
                if (((app.btl_chr_stat[use_idx]) & 0x00010000) != 0)
                {
                    dm = dm + ((dm * 30) / 100);
                }
                else if (((app.btl_chr_stat[use_idx]) & 0x00000100) != 0)
                {
                    dm = dm - (dm >> 2);
                }
                if (((app.btl_chr_stat[target_idx]) & 0x00010000) != 0)
                {
                    dm = dm + ((dm * 30) / 100);
                }
                // The doubling applies only when user and target are on opposite sides of
                // btl_ply_max and the target's btl_chr_vector is non-zero.
                if (((target_idx < app.btl_ply_max) && (use_idx >= app.btl_ply_max)) || ((target_idx >= app.btl_ply_max) && (use_idx < app.btl_ply_max)))
                {
                    if (app.btl_chr_vector[target_idx] != 0)
                    {
                        dm = dm << 1;
                    }
                }
                if (app.nakama_kougeki_flg)
                {
                    dm = dm >> 1;
                }
                // The combo count is capped at 200 and divided by 5 before multiplying. dm = 100
                // with 50 combos gives 100 + 100 * 10 / 25 = 140, the cap gives +160%, and counts
                // below 5 add nothing.
                if (app.skl_combo_num > 0)
                {
                    int x = app.skl_combo_num;
                    if (x >= 200) x = 200;
                    dm += dm * (x / 5) / 25;
                }
                // Halving for skill column 9 value 160 happens only for commands 9 or 2 and only
                // while btl_esc_flg is false.
                if ((app.btl_com_dat == 9) || (app.btl_com_dat == 2))
                {
                    if ((skill_data_tbl[app.skillIdxSta][9] == 160) && (!app.btl_esc_flg))
                    {
                        dm = dm >> 1;
                    }
                }
                // Skills with 189 in column 8 or 9 do half damage to a target whose btl_chr_pos is
                // non-zero.
                if ((skill_data_tbl[app.skillIdxSta][8] == 189) || (skill_data_tbl[app.skillIdxSta][9] == 189))
                {
                    if (app.btl_chr_pos[target_idx] != 0)
                    {
                        dm = dm >> 1;
                    }
                }
                if (((app.btl_chr_flg[use_idx]) & 0x00800000) != 0)
                {
                    dm = dm + dm;
                }
                // On the user, flg2 bit 0x80000000 multiplies by 8 and overrides bit 0x02000000,
                // which halves. On the target the same bits work the other way round, halving and
                // doubling respectively.
                if (((app.btl_chr_flg2[use_idx]) & 0x80000000) != 0)
                {
                    dm = dm * 8;
                }
                else if (((app.btl_chr_flg2[use_idx]) & 0x02000000) != 0)
                {
                    dm = dm / 2;
                }
                if (((app.btl_chr_flg2[target_idx]) & 0x80000000) != 0)
                {
                    dm = dm / 2;
                }
                else if (((app.btl_chr_flg2[target_idx]) & 0x02000000) != 0)
                {
                    dm = dm * 2;
                }
                if (app.sensei_flg)
                {
                    tmp = soubi_kouka_chk(app, use_idx, 20);
                    if (tmp != 0)
                    {
                        dm = dm + ((dm * tmp) / 100);
                    }
                }
                // btl_up_damage is a per-character percentage, and a negative value would reduce
                // the damage.
                if (app.btl_up_damage[use_idx] != 0)
                {
                    dm = dm + ((dm * app.btl_up_damage[use_idx]) / 100);
                }
                // Any non-zero code 80 result adds the combo count itself as a percentage, capped
                // at 400, so up to five times the damage. i is reused here after the agl step.
                if (soubi_kouka_chk(app, use_idx, 80) != 0)
                {

                    i = app.skl_combo_num;
                    if (i > 400) i = 400;
                    dm = dm + ((dm * i) / 100);
                }
                tmp = soubi_kouka_chk(app, use_idx, 21);
                if (tmp != 0)
                {
                    dm = dm + ((dm * tmp) / 100);
                }
                tmp = soubi_kouka_chk(app, target_idx, 115);
                if (tmp != 0)
                {
                    dm = dm - ((dm * tmp) / 100);
                }
                if (app.btl_com_dat == 9)
                {
                    tmp = soubi_kouka_chk(app, use_idx, 28);
                    if (tmp != 0)
                    {
                        dm = dm + ((dm * tmp) / 100);
                    }
                }


                // Code 13 applies for command 9 or while bcombo_ply_flg is set. The combo flag
                // then removes one sixth, so 120 becomes 100.
                if ((app.btl_com_dat == 9) || (app.bcombo_ply_flg))
                {
                    tmp = soubi_kouka_chk(app, use_idx, 13);
                    if (tmp != 0)
                    {
                        dm = dm + ((dm * tmp) / 100);
                    }
                }
                if (app.bcombo_ply_flg)
                {
                    dm = dm - (dm / 6);
                }
            }
            // These steps run after the loop, once every earlier adjustment has been applied. In
            // mode 0 a player target is scaled by a buturi_dam_bairitu percentage chosen through
            // scr_hensu[269 + target_idx].
            if (mode == 0)
            {
                if (target_idx < app.btl_ply_max)
                {
                    dm = (dm * buturi_dam_bairitu[app.scr_hensu[269 + target_idx]]) / 100;
                }
                else if (((app.monster_dat_tbl[target_idx - app.btl_ply_max][21]) & 0x00002000) != 0)
                {
                    dm = dm / 2;
                }
                else if (((app.monster_dat_tbl[target_idx - app.btl_ply_max][21]) & 0x00000040) != 0)
                {
                    dm = 1;
                }
            }
            else
            {
                // Every non-zero mode takes this branch, and only player targets are scaled, here
                // by mahou_dam_bairitu.
                if (target_idx < app.btl_ply_max)
                {
                    dm = (dm * mahou_dam_bairitu[app.scr_hensu[269 + target_idx]]) / 100;
                }
            }
            // Skills with 187 in column 8 or 9 whose column 3 or column 2 matches the listed
            // values adjust damage by app.dam_req_num, which is shared across calls, so the order
            // of calls changes each result.
            if ((skill_data_tbl[app.skillIdxSta][8] == 187) || (skill_data_tbl[app.skillIdxSta][9] == 187))
            {
                if ((skill_data_tbl[app.skillIdxSta][3] == 13) || (skill_data_tbl[app.skillIdxSta][3] == 15) || (skill_data_tbl[app.skillIdxSta][3] == 11) || (skill_data_tbl[app.skillIdxSta][3] == 6) || (skill_data_tbl[app.skillIdxSta][3] == 8) || (skill_data_tbl[app.skillIdxSta][2] == 2) || (skill_data_tbl[app.skillIdxSta][2] == 1))
                {
                    // Column 9 value 226 adds half of dm for each count above 1, so a count of 3
                    // turns 100 into 200. This path leaves dam_req_num unchanged.
                    if (skill_data_tbl[app.skillIdxSta][9] == 226)
                    {
                        dm = dm + ((dm >> 1) * (app.dam_req_num - 1));
                    }
                    else
                    {
                        // The other path subtracts 5% per count before the count is advanced: a
                        // count of 2 turns 100 into 90.
                        dm = dm - ((dm * (app.dam_req_num * 5)) / 100);
                        // For column 9 value 197, or column 2 of 1 or 2 with a non-zero column 3,
                        // the count advances only when app.dam_req_idx equals target_idx. In every
                        // other case it advances on each call.
                        if (((skill_data_tbl[app.skillIdxSta][9] == 197)) || ((((skill_data_tbl[app.skillIdxSta][2] == 2) || (skill_data_tbl[app.skillIdxSta][2] == 1)) && ((skill_data_tbl[app.skillIdxSta][3]) != 0))))
                        {
                            if (app.dam_req_idx == target_idx)
                            {
                                app.dam_req_num = app.dam_req_num + 1;
                            }
                        }
                        else
                        {
                            app.dam_req_num = app.dam_req_num + 1;
                        }
                    }
                }
            }
            // long_damage_counter_stop receives the full long value. Its result is cast to int,
            // stored back into dam and returned.
            dm = long_damage_counter_stop(app, dm);
            dam = (int)dm;
            return dam;
        }
}
