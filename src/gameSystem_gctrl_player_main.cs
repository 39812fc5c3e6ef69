/*
 * Runs one call's worth of player control on the map and returns 10 only on the path that calls
 * ply_main_chg, and 0 on every other path. Each call passes through ordered gates that can end it
 * early: queued eaten-item messages, the auto quest, the bonus-item wait, and airship sliding and
 * height changes. When gctrl_gchr_think returns 0 for the player and HP is positive, it handles a
 * stop on a cell (characters, floor attributes, encounters), then dialogs, menus and action keys,
 * then turns key bits into a direction 0-7 for gctrl_gchr_move and handles bumping into
 * attributes; otherwise it only services the step already under way. Calls that reach the end then
 * check trap contact and damage floors. All state lives in app fields and gameSystem fields such
 * as cel_move_cnt, game_synch_timer and gchr_rinsetu_idx, so the order of these steps matters.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem : MonoBehaviour
{
	private int gctrl_player_main(GameLib app/*プレイヤー処理*/)
    {
        // ret is set to 0 here and never changed, so the three early exits that return it give 0,
        // the same value mov_idx holds until the lead-switch branch sets it to 10.
        int chk, no, ret = 0;
        int plyIdx;
        int np_x, px;
        int npy;
        int idx;
        int ix;
        int i;
        int mov_idx;
        int map_x, map_y;
        int ev;
        int ok;
        int trap_idx;
        // bDownPartner is raised only when the player is on the ship and mov_flo_dis_chk reports a
        // positive distance, and it then blocks action 9 from the 0x1000000 key. bPlayerEvent is
        // raised when map_fal_chk fires with ply_fal_flg at 0 and a negative floor distance, and
        // it later starts action 11 unless a jump state takes priority.
        sbyte bDownPartner = 0, bPlayerEvent = 0;
        int ship_oriru_eve;

        int last_mouse_click_chr;
        int move_spd;

        // Pixels per step are 60 / cel_move_cnt. With cel_move_cnt at 6, as set on landing, this
        // is 10; with 4, as set on boarding a flying ride, it is 15. The movement block computes
        // it again before use.
        int turn_num = 60 / cel_move_cnt;

        int town_in_flg_bk;

        // sys_trap_ctrl runs with argument 0 on every call, before any gate; opening the main menu
        // later calls it again with 1.
        sys_trap_ctrl(app, 0);
        // Input housekeeping runs only while there is no script lock, no message wait and no trap
        // menu; the trap-contact check near the end uses the same three conditions.
        if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.map_trap_menu_flg == 0)
        {
            monster_zukan_info_set_ctrl(app);
            sys_dialog_ctrl(app);
            // While btl_end_key_wait is positive, each call wipes every key word and reinitialises
            // the keys, so input held through the end of a battle is dropped for that many calls.
            if (btl_end_key_wait > 0)
            {
                btl_end_key_wait -= 1;
                app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = 0;
                sys_key_init(-1, -1);
            }
            // exp_event_req_flg counts down the same way, and the call that brings it to 0 sets
            // scr_hensu[KEY_DIR_13]. Starting at 3, keys are wiped on three calls and the flag is
            // set on the third.
            if (exp_event_req_flg > 0)
            {
                app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = 0;
                sys_key_init(-1, -1);
                exp_event_req_flg -= 1;
                if (exp_event_req_flg == 0)
                {
                    app.scr_hensu[KEY_DIR_13] = 1;
                }
            }
        }

        int me_x = app.gchr_x[app.plyIdx];
        int me_y = app.gchr_y[app.plyIdx];
        // eat_keep_data works as a stack with eat_keep_max entries: each call reads the top row
        // (index eat_keep_max - 1), starts one script message, pops the row and returns before any
        // movement. Column 0 picks the name table (0 for items, anything else for skills) and
        // column 1 is the index. With 2 entries queued, row 1 is shown on this call and row 0 on
        // the next.
        if (0 != app.eat_keep_max)  //食べたアイテム
        {
            app.scr_hensu[1095] = 0;
            if (0 <= app.eat_keep_data[app.eat_keep_max - 1, 1])
            {
                if (0 == app.eat_keep_data[app.eat_keep_max - 1, 0])
                {
                    app.code_put_work_str[0] = item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                }
                else
                {
                    app.code_put_work_str[0] = skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                }
            }
            else
            {
                // A negative name index clears both strings and sets scr_hensu[1095] to 1 instead
                // of looking up a name; 1095 was zeroed above, so it is 1 only in this case.
                app.code_put_work_str[0] = string.Empty;
                app.code_put_work_str[1] = string.Empty;
                app.scr_hensu[1095] = 1;
            }

            // The script id goes into scr_hensu[3] before scr_hensu[0] is set to 1; every script
            // start in this method writes this same pair.
            app.eve_chr_num = 0;
            app.scr_hensu[3] = KEY_DIR_24;
            app.scr_hensu[0] = 1;
            app.eat_keep_max -= 1;
            return ret;
        }

        // A value of 2 or more passes the value minus 2 to auto_quest_eve_set (5 gives 3), while 1
        // skips that call. Either way the flag is cleared, the KEY_DIR_MENU script id is set and
        // the call ends.
        if (app.auto_quest_eve_flg != 0)
        {
            if (app.auto_quest_eve_flg >= 2)
            {
                auto_quest_eve_set(app, app.auto_quest_eve_flg - 2);
            }
            app.auto_quest_eve_flg = 0;

            app.scr_hensu[3] = KEY_DIR_MENU;
            app.scr_hensu[0] = 1;
            return ret;
        }

        // One-shot: scr_flg[66] at 2 puts 3 into scr_hensu[0] and clears itself, and processing
        // continues.
        if (app.scr_flg[66] == 2)
        {
            app.scr_hensu[0] = 3;
            app.scr_flg[66] = 0;
        }

        // Every call ends here while zenmetu_bonus_item_cnt is non-zero. genCnt counts down first
        // as a delay; only after it reaches 0 can a trigger in mask 0x4500 play the sound and
        // clear the count.
        if (app.zenmetu_bonus_item_cnt != 0)
        {
            if (app.genCnt > 0)
            {
                app.genCnt -= 1;
            }
            else
            {
                if ((app.joyTrg & 0x4500L) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.zenmetu_bonus_item_cnt = 0;
                }
            }
            return ret;
        }

        // Keeps ply_next_pos_set_wait within 0..8 and counts it down once per call: 20 becomes 8
        // and then 7, 3 becomes 2, and a negative value becomes 0.
        if (8 < app.ply_next_pos_set_wait)
        {
            app.ply_next_pos_set_wait = 8;
        }
        if (0 < app.ply_next_pos_set_wait)
        {
            app.ply_next_pos_set_wait -= 1;
        }
        if (app.ply_next_pos_set_wait < 0)
        {
            app.ply_next_pos_set_wait = 0;
        }

        // mov_idx is the return value for every later exit and stays 0 unless the lead switch sets
        // 10. idx starts at -1, meaning no character found.
        mov_idx = 0;
        sbyte bSpcFlg = 0;
        sbyte no_buffer1 = 0, no_buffer0 = 0;
        idx = last_mouse_click_chr = -1;
        plyIdx = 0;
        // game_synch_timer advances once per call. The input gate compares it with
        // game_synch_timer_old and adds one extra tick when more than one tick has passed since
        // the last gate.
        game_synch_timer += 1;          //60fps基準に補正するための独自タイマー。

        app.map_top_obj_wind = 0;
        app.dmg_yuka_chk = 0;
        // A positive old_select_out_flg is cleared after one call; zero or negative values are
        // left as they are.
        if (0 < old_select_out_flg)
        {
            old_select_out_flg = 0;
        }


        // A select trigger sets mag_trg_flg. When select is neither held nor triggered, a set flag
        // is cleared and mag_trg_cnt counts that release, stopping at 2: two press-release cycles
        // from 0 give 1 and then 2, and further ones leave it at 2.
        if (((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0)    //magTrg
        {
            if (mag_trg_flg != 0)
            {
                mag_trg_flg = 0;
                mag_trg_cnt += 1;
                if (1 < mag_trg_cnt)
                {
                    mag_trg_cnt = 2;
                }
            }
        }
        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
        {
            mag_trg_flg = 1;
        }

        // chg_key_flgw is a countdown that the switch and action branches set to 5 or 7. At 0 it
        // clears chg_key_flg only once chg_not_cnt and last_sepa_cnt are both 0; positive values
        // count down; a negative value resets both fields.
        if (app.chg_key_flgw == 0)
        {
            if (app.chg_not_cnt == 0 && app.last_sepa_cnt == 0)
            {
                app.chg_key_flg = 0;
            }
        }
        else if (0 < app.chg_key_flgw)
        {
            app.chg_key_flgw -= 1;
        }
        else
        {
            app.chg_key_flgw = 0;
            app.chg_key_flg = 0;
        }

        // now_mov_flg decays to 0 and is never left negative; while it is still positive, the
        // wall-bump wait below uses a base of 1.
        if (0 < app.now_mov_flg)
        {
            app.now_mov_flg -= 1;
        }
        else
        {
            app.now_mov_flg = 0;
        }

        if (0 < app.first_suberi_flg)
        {
            app.first_suberi_flg -= 1;
        }

        // chr_ind_spd is cleared on each call, so the partner move in the in-step branch happens
        // only if it becomes non-zero again during this call.
        app.chr_ind_spd = 0;

        // When scr_hensu[3700] has both bits 2 and 128 set, move_masu_flg becomes 2. The same pair
        // of bits makes the partner copy the player's move and stops the step doubling.
        app.move_masu_flg = 0;
        if ((app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0)
        {
            app.move_masu_flg = 2;
        }

        if ((app.joy & _KEY_DIR_SELECT) == 0)
        {
            app.select_cnt = 0;
        }

        app.map_rewrite_flg = 1;
        if (0 < app.last_sepa_cnt)
        {
            app.last_sepa_cnt -= 1;
        }

        if (0 < app.ply_next_pos_wait)
        {
            app.ply_next_pos_wait -= 1;
        }

        // app.plyIdx is reloaded from scr_hensu[3701] on each call and indexes every gchr array
        // below. The local plyIdx set later is a different value, taken from scr_hensu[269 +
        // app.plyIdx].
        app.plyIdx = (sbyte)app.scr_hensu[3701];
        move_spd = 60 / cel_move_cnt;
        // town_in_flg_bk gates the select-to-magTrg path during a step, which needs it at 0; it is
        // forced to 1 when chk_ply_spc reports mode 0 or mode 4 for the player.
        town_in_flg_bk = app.town_in_flg;
        if (chk_ply_spc(app, app.plyIdx, 0) != 0/*スケートボード*/ || chk_ply_spc(app, app.plyIdx, 4) != 0/*ターザンに乗っているとき*/)
        {
            town_in_flg_bk = 1;
        }
        // Returns 0 before any movement state is touched.
        if (move_play_chk(app, app.plyIdx))
        {
            return mov_idx;
        }
        // Also leaves with 0 when move_aft_eve is set, exactly one character is moving and the
        // message wait is 3.
        if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3)
        {
            return mov_idx;
        }
        if (app.scr_flg[59] != 0)
        {
            app.scr_flg[59] = 0;
        }

        // One-shot lookup of whatever already stands at the player's spot, so that arriving on it
        // does not fire it. If the hit is the worp character, worp_hit_idx is stored and a second
        // search passes 1 to gctrl_chr_idx_search_sub. Any non-negative result goes into
        // now_hit_chr_num, which the stop check then ignores.
        if (app.ply_atr_now_eve_set_flg == true)
        {
            int hit_idx = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            if (hit_idx == app.worp_chr_idx)
            {
                app.now_hit_worp_idx = (short)app.worp_hit_idx;
                hit_idx = gctrl_chr_idx_search_sub(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1);
            }
            if (0 <= hit_idx)
            {
                app.now_hit_chr_num = (short)hit_idx;
                app.makParCnt = 0;
            }
            app.ply_atr_now_eve_set_flg = false;
        }

        
        // Airship mode lasts while any of air_ship_addy, air_ship_obj_x or air_ship_obj_y is
        // non-zero. The player slides toward the x and y targets at one step per call on each
        // axis, and air_ship_ofy changes only after both targets are cleared. A target of 0
        // therefore means no target.
        if (app.air_ship_addy != 0 ||
            app.air_ship_obj_x != 0 ||
            app.air_ship_obj_y != 0)        //空飛ぶ船
        {
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;

            if (app.air_ship_obj_x != 0)
            {
                // Moves one step toward air_ship_obj_x and snaps to it once within a step. With a
                // step of 10, x at 100 and a target of 135, x goes to 110, 120 and 130; the
                // remaining gap of 5 then snaps to 135 and clears the target. Facing is 2 while x
                // decreases and 0 while it increases; y uses 1 and 3 the same way.
                int dist_x = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
                int abs_x = dist_x;
                int new_x;
                int step_x = 60 / cel_move_cnt;
                if (abs_x < 0)
                {
                    abs_x *= -1;
                    step_x *= -1;
                    app.gchr_muki[app.plyIdx] = 2;
                }
                else if (abs_x > 0)
                {
                    app.gchr_muki[app.plyIdx] = 0;
                }

                if (abs_x <= (60 / cel_move_cnt))
                {
                    new_x = app.air_ship_obj_x;
                    app.air_ship_obj_x = 0;
                }
                else
                {
                    new_x = app.gchr_x[app.plyIdx] + step_x;
                }

                app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)new_x;
                // ply_fmov_x holds the position in 16.16 fixed point, so x 135 is stored as
                // 8847360; the bump code below writes the same form with a shift by 16.
                app.ply_fmov_x[app.plyIdx] = new_x * 65536;
            }

            if (app.air_ship_obj_y != 0)
            {
                int dist_y = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
                int abs_y = dist_y;
                int new_y;
                int step_y = 60 / cel_move_cnt;
                if (abs_y < 0)
                {
                    abs_y *= -1;
                    step_y *= -1;
                    app.gchr_muki[app.plyIdx] = 1;
                }
                else if (abs_y > 0)
                {
                    app.gchr_muki[app.plyIdx] = 3;
                }

                if (abs_y <= (60 / cel_move_cnt))
                {
                    new_y = app.air_ship_obj_y;
                    app.air_ship_obj_y = 0;
                }
                else
                {
                    new_y = app.gchr_y[app.plyIdx] + step_y;
                }

                app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)new_y;
                app.ply_fmov_y[app.plyIdx] = new_y * 65536;
            }

            if (app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0)
            {
                chk = app.air_ship_ofy;
                app.air_ship_ofy += app.air_ship_addy;
                // air_ship_ofy changes by air_ship_addy on each call and is kept within 0 and 96;
                // descending from 96 with -12 takes 8 calls. At 0, airship_oriru_chk decides: a
                // result of 0 sets air_ship_addy to KEY_DIR_SC_UP, and anything else lands and
                // stores the spot.
                if (app.air_ship_ofy <= 0)
                {
                    app.air_ship_ofy = 0;

                    ship_oriru_eve = airship_oriru_chk(app, 0);
                    if (ship_oriru_eve == 0)
                    {
                        app.air_ship_addy = KEY_DIR_SC_UP;
                    }
                    else
                    {
                        app.air_ship_addy = 0;

                        // With scr_flg[KEY_DIR_23] at 5, the landing spot is stored in character 3
                        // and ride slot 2. Otherwise it goes to character 2 and ride slot 1, and
                        // the map music is requested. Both paths reset encounters and, as a world-map
                        // load does, the hero's step and passable tiles on foot.
                        if (app.scr_flg[KEY_DIR_23] == 5)
                        {
                            app.scr_hensu[3] = KEY_DIR_26;
                            app.scr_hensu[0] = 1;

                            app.scr_hensu[95] = app.gchr_x[3] = app.gchr_x[app.plyIdx];
                            app.scr_hensu[96] = app.gchr_y[3] = app.gchr_y[app.plyIdx];
                            world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
                            world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
                        }
                        else
                        {
                            app.scr_hensu[3] = KEY_DIR_15;
                            app.scr_hensu[0] = 1;

                            app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                            app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                            world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
                            world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
                            map_bgm_req_set(app);
                        }
                        encounter_init(app);
                        cel_move_cnt = 6;
                        nuru_chk_tbl = nuru_chk_tbl_world;
                    }
                }
                else if (app.air_ship_ofy >= 96)
                {
                    // At 96 the height is clamped and air_ship_addy is zeroed; with no targets
                    // left, the next call is outside airship mode.
                    app.air_ship_ofy = 96;
                    app.air_ship_addy = 0;
                }
            }

            // Every call in airship mode ends here, so no input, trap or floor checks run while it
            // lasts.
            return mov_idx;
        }
        else if ((app.gchr_flg[app.plyIdx] & (1024 | 2048)) == 0 && app.heal_auto_pha == 0 && app.libra_mode_flg == 0 && app.zenmetu_bonus_item_cnt == 0 && app.world_map_ret_flg == 0 && app.map_trap_menu_flg == 0)
        {
            // Outside airship mode, the soft keys are restored when the player's 1024/2048 flags
            // are clear and no dialog, trap menu or bonus wait is open: sftKeyChg becomes 2,
            // sftKeyChg2 becomes 5 on a ride map, and sftKeyChg becomes 0 while scr_flg[219] is
            // set. The two yes/no dialogs repeat the first two settings when they close.
            app.sftKeyChg = 2;
            app.sftKeyChg2 = 0;
            if (world_flg_ride_map_get(app, 0) != 0)
            {
                app.sftKeyChg2 = 5;
            }
            if (app.scr_flg[219] != 0)
            {
                app.sftKeyChg = 0;
            }
        }

        // 201 is the sum of bits 1, 8, 64 and 128, the four bits the direction decode reads. Any
        // other key here, when GSYS.route_ctrl_init(3) is non-zero, is stored in next_key_trg and
        // the touch target is dropped; the key is replayed into joy and joyTrg on the next call
        // where the player can act.
        if (((app.joy | app.joyTrg) & ~201L) != 0)
        {
            if (0 != GSYS.route_ctrl_init(3))
            {
                app.next_key_trg = app.joyTrg;
                ply_next_pos_init(app);
            }
        }

        int my;
        int ed, ofs_x, ofs_y;

        bool new_sw;
        int hpNow;
        int atr_old, atr_xxx;
        int save_muki;
        // Backups for the wall probe: the player's speed and position are saved, overwritten for a
        // talk_chk look-ahead and restored afterwards.
        int spd_bk, pos_x_bk, pos_y_bk, hit_muki, hit_spd, hit_wait, masu_flg_bk;

#region move_chk

        // The decision branch runs when gctrl_gchr_think returns 0 for the player and HP is above
        // 0; otherwise the else branch only services a step already under way. Everything up to
        // the trap check depends on which of the two ran.
        if (0 == gctrl_gchr_think(app, app.plyIdx, 1)/*移動できる*/ && 0 < app.gchr_hp[app.plyIdx])    //移動力で分割したコマンドの処理
        {
            // A key stored while the player was busy is replayed once, and next_key_trg goes back
            // to -1 so that it is not replayed again.
            if ((long)-1 != app.next_key_trg)
            {
                app.joy = app.joyTrg = app.next_key_trg;
            }
            app.next_key_trg = -1;

            // scr_hensu[251] and [252] follow the player's position only while scr_hensu[299] is 0
            // or below; otherwise they keep the last such position.
            if (app.scr_hensu[299] <= 0)//player[1]に変身してない
            {
                app.scr_hensu[251] = app.gchr_x[app.plyIdx];
                app.scr_hensu[252] = app.gchr_y[app.plyIdx];
            }

            // The local plyIdx is used only to pick scr_hensu[3712 + plyIdx] in the action branch.
            plyIdx = app.scr_hensu[269 + app.plyIdx];
            // While ply_efe_cnt is negative, flag bits 0x40 and 0x80 are cleared from the player;
            // the sliding and partner code sets the same pair as 64 | 128.
            if (app.ply_efe_cnt < 0)
            {
                app.gchr_flg[app.plyIdx] &= ~(0x40 | 0x80);
            }

            app.scr_flg[10] = (sbyte)(1 + app.plyIdx);
            // ply_fal_flg starts each decision at 0, and the fall, blown and floor checks below
            // read it after map_fal_chk has run.
            app.ply_fal_flg = 0;
            // An opening message takes the whole call: 1 selects script id 4, and any other
            // non-zero value selects KEY_DIR_8 and runs eve_msg_go_chk. The flag is then cleared
            // and 0 is returned.
            if (app.iniMesFlg != 0)
            {
                if (app.iniMesFlg == 1)
                {
                    app.scr_hensu[3] = 4;
                }
                else
                {
                    app.scr_hensu[3] = KEY_DIR_8;
                    eve_msg_go_chk(app);
                }
                app.scr_hensu[0] = 1;
                app.iniMesFlg = 0;
                return mov_idx;
            }

            // On the ship (ply_status_chk 2) with floating objects present, a positive
            // mov_flo_dis_chk result raises bDownPartner and clears sftKeyChg2.
            if (0 < app.flo_idx_max)
            {
                if (ply_status_chk(app, 2)/*船に乗っている*/)
                {
                    ed = mov_flo_dis_chk(app, app.plyIdx, 0, 0);
                    if (ed > 0)
                    {
                        bDownPartner = 1;
                        app.sftKeyChg2 = 0;
                    }
                }
            }
            // When map_fal_chk fires, a ply_fal_flg that is already set escalates to 2, and
            // SYS_KEY_BUTTON_ON is added to scr_hensu[3700] if its bit 2 is clear. With
            // ply_fal_flg at 0, a negative floor distance raises bPlayerEvent instead.
            if (0 != map_fal_chk(app, app.plyIdx))/*飛ばされる*/
            {
                if (app.ply_fal_flg != 0)
                {
                    app.ply_fal_flg = 2;
                    if ((app.scr_hensu[3700] & 2) == 0)
                    {
                        app.scr_hensu[3700] |= SYS_KEY_BUTTON_ON;
                    }
                }
                else if (mov_flo_dis_chk(app, app.plyIdx, 0, 0) < 0)
                {
                    bPlayerEvent = 1;
                }
            }
            else if (app.ply_fal_flg != 0 || (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3/*3: 滑る床*/] != 0))//はみ出し処理
            {
                // Realigns the player to the step grid using the remainder of gchr_x and gchr_y
                // divided by the step. gchr_object is reduced by that remainder and gchr takes the
                // result: with a step of 10, gchr_x and gchr_object_x both at 127 become 120.
                ofs_x = app.gchr_x[app.plyIdx] % (60 / cel_move_cnt);
                ofs_y = app.gchr_y[app.plyIdx] % (60 / cel_move_cnt);
                if (ofs_x != 0)
                {
                    app.gchr_x[app.plyIdx] = (short)(app.gchr_object_x[app.plyIdx] -= (short)ofs_x);
                }
                if (ofs_y != 0)
                {
                    app.gchr_y[app.plyIdx] = (short)(app.gchr_object_y[app.plyIdx] -= (short)ofs_y);
                }
            }

            // scr_flg[2] is cleared when scr_flg[KEY_DIR_3] is set and ply_slw_cnt is used up; the
            // same condition also triggers the realignment above.
            if (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3/*3: 滑る床*/] != 0)//滑る床
            {
                app.scr_flg[2] = 0;
            }

            // worpWalkOld keeps the value from before this call's countdown.
            app.worpWalkOld = app.worpWalk;
            // Cell-stop handling runs when no character is being pushed (pshChr -1) and bit 4 of
            // player_walk_end_flg is set. The flag is cleared inside, so the block does not repeat
            // until bit 4 is set again.
            if (-1 == app.pshChr && (app.player_walk_end_flg & 4) != 0/*停止直前*/)
            {
                // worpWalk counts down once per stop. When touch_mov_cel_chk is non-zero and
                // worpWalk is above 2, it is first cut to 2, so it ends at 1: 5 becomes 1 with
                // such a hit and 4 without one.
                if (0 != app.worpWalk)
                {
                    if (!(touch_mov_cel_chk(app, app.plyIdx, 0) == 0 || 2 >= app.worpWalk))
                    {
                        app.worpWalk = 2;
                    }
                    --app.worpWalk;
                }
                app.player_walk_end_flg = 0;

                // A dead player leaves here with 0 after the walk flag has been cleared.
                if (0 >= app.gchr_hp[app.plyIdx])
                {
                    return mov_idx;	// 死んでたら閉じる
                }

                app.worp_on_flg = 0;
                // While ms_lock_cnt is positive, no character is looked up at the stop.
                if (0 < app.ms_lock_cnt)
                {
                    idx = -1;
                }
                else
                {
                    idx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
                    // Filters the touched character; a result of exactly 0 bypasses the filter.
                    // Type 11 characters are dropped unless scr_flg[KEY_DIR_23] is 2 or 5, in
                    // those states only type 11 is kept, and a character that passes but has move
                    // type KEY_DIR_3 is dropped.
                    if ((0 < idx))
                    {
                        if (2 != app.scr_flg[KEY_DIR_23] && 5 != app.scr_flg[KEY_DIR_23] && 11 == app.gchr_char_type[idx])
                        {
                            idx = -1;
                        }
                        else
                        {
                            if ((2 == app.scr_flg[KEY_DIR_23] || 5 == app.scr_flg[KEY_DIR_23]) && 11 != app.gchr_char_type[idx])
                            {
                                idx = -1;
                            }
                            else
                            {
                                if (app.gchr_move_type[idx] == KEY_DIR_3)
                                {
                                    idx = -1;
                                }
                            }
                        }
                    }
                }

                // ix keeps the raw hit. A worp hit is ignored while now_hit_worp_idx still equals
                // worp_hit_idx; otherwise, unless the hit is the remembered character, the worp
                // memory is cleared.
                ix = idx;
                if (idx == app.worp_chr_idx)//ワーム
                {
                    if (app.now_hit_worp_idx == app.worp_hit_idx)
                    {
                        idx = -1;
                    }
                }
                else if (0 > ix || ix != app.now_hit_chr_num)
                {
                    app.now_hit_worp_idx = -1;
                }

                // The character recorded on arrival is ignored while it is still touched. Touching
                // nothing, or anything other than the remembered worp state, clears
                // now_hit_chr_num, so that character can fire again after the player leaves.
                if (idx == app.now_hit_chr_num)
                {
                    idx = -1;
                }
                else if (0 > ix || ix != app.worp_chr_idx || app.now_hit_worp_idx != app.worp_hit_idx)
                {
                    app.now_hit_chr_num = -1;
                }

                // A miss stores the negative result in bk_talk_id, so the next touch of any
                // character counts as new. A hit sets scr_move_flg to 4, which later skips the
                // wall probe, and is dropped if it equals bk_talk_id or if swt_on_off_chr_chk
                // returns non-zero for it and bk_talk_id.
                if (idx < 0)
                {
                    app.bk_talk_id = idx;
                    app.makParCnt = 0;
                }
                else
                {
                    app.scr_move_flg = 4;
                    if ((idx == app.bk_talk_id) || (swt_on_off_chr_chk(app, idx, app.bk_talk_id) != 0))
                    {
                        idx = -1;
                    }
                }

                if (-1 != idx && idx != app.bk_talk_id)
                {
                    app.bk_talk_id = idx;
                    // A new contact is remembered first. Move type 5 with an image other than 8 is
                    // not an event: a moving one (speed above 0) sets flo_ply_sub_flg to 2, and
                    // the contact is forgotten. A non-zero map_floor_chk in mode 2 also forgets
                    // it.
                    if (app.gchr_move_type[idx] == 5 && app.gchr_image_num[idx] != 8)
                    {
                        if (app.gchr_spd[idx] > 0)
                        {
                            app.flo_ply_sub_flg = 2;
                        }
                        idx = app.bk_talk_id = -1;
                    }
                    else if (map_floor_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2) != 0)
                    {
                        idx = app.bk_talk_id = -1;
                    }
                    else
                    {
                        // scr_hensu[11] records which player started the event. Move type
                        // KEY_DIR_2 starts script 58 with the character in scr_hensu[10].
                        // Otherwise Scr_event_go_chk decides: on success the message lock, palette
                        // count, map name and jidou_muki are reset, and scr_eve_move_suikomi_req
                        // is called unless the character is the worp character.
                        app.scr_hensu[11] = (short)app.plyIdx;
                        if (KEY_DIR_2 == app.gchr_move_type[idx])
                        {
                            app.scr_hensu[10] = (short)idx;
                            app.scr_hensu[3] = 58;
                            app.scr_hensu[0] = 1;
                        }
                        else if (Scr_event_go_chk(app, (short)idx))
                        {
                            app.msg_next_lock = 1;
                            app.ply_plt_cnt = 0;
                            app.map_name_pha = 0;
                            app.jidou_muki = -1;
                            if (idx != app.worp_chr_idx/*ワーム*/)
                            {
                                scr_eve_move_suikomi_req(app, idx, app.plyIdx);
                            }
                        }
                        else
                        {
                            idx = app.bk_talk_id = -1;
                        }
                    }
                }
                else if (2 == app.ply_fal_flg/*隣のマスへ飛ばされる*/)
                {
                    // Blown toward the next cell: when scr_hensu[3700] has bit 4 without bit 1, or
                    // has bit 8, action 9 starts and idx becomes -2, which keeps the input branch
                    // from running on this call.
                    if ((app.scr_hensu[3700] & 5) == 4 || 0 != (app.scr_hensu[3700] & 8))
                    {
                        ply_act_init(app, app.plyIdx, 9);
                        idx = -2;
                    }
                }
                else/*マスタッチ*/
                {
                    // Cell touch: talk_chk mode 3 returns a floor attribute index, negative for
                    // none; flag bit 32768 is cleared from the player first.
                    int atr_idx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);

                    app.gchr_flg[app.plyIdx] &= ~(32768);

                    if (0 <= atr_idx)
                    {
                        // atrWlk holds upper bounds of attribute ranges. An index up to atrWlk[3]
                        // takes the action path: with ply_fal_flg at 1 only the action 9 condition
                        // applies, otherwise action 11 starts. Failing that, an index up to
                        // atrWlk[5] calls srip_spc_key_set unless spike_chk holds. With atrWlk[3]
                        // at 4 and atrWlk[5] at 9, index 3 takes the first path and index 7 the
                        // second.
                        if (0 < app.atrWlk[3] && atr_idx <= app.atrWlk[3])
                        {
                            if (app.ply_fal_flg == 1)//見えない床
                            {
                                if ((app.scr_hensu[3700] & 5) == 4 || 0 != (app.scr_hensu[3700] & 8))
                                {
                                    ply_act_init(app, app.plyIdx, 9);
                                    idx = -2;
                                }
                            }
                            else
                            {
                                ply_act_init(app, app.plyIdx, 11/*落とし穴*/);
                                idx = -2;
                            }
                        }
                        else if (0 < app.atrWlk[5] && atr_idx <= app.atrWlk[5] && !spike_chk(app))
                        {
                            srip_spc_key_set(app);
                        }
                    }

                    // encounter_chk runs only while ply_act_flg is -1 after the checks above.
                    if (app.ply_act_flg == -1)
                    {
                        encounter_chk(app);
                    }
                }

                // not_srip_cnt counts stops; on the fifth it returns to 0 and spc_key_set is
                // called with mode 2.
                app.not_srip_cnt++;
                if (app.not_srip_cnt > 4)
                {
                    app.not_srip_cnt = 0;
                    spc_key_set(app, 0, 0, 2);
                }

                // npy receives the x centre of the player's hit box and np_x the y centre, and
                // they are passed to cobweb_timer_chk in that order; boots_ctrl follows on each
                // stop.
                npy = app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2;
                np_x = app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2;
                cobweb_timer_chk(app,npy, np_x);
                boots_ctrl(app);
            }//一歩止まってイベント判定

            // Only one of three follow-ups runs. A jump state (bit KEY_DIR_SHARP of
            // scr_hensu[3700], or ply_sub_jmp_flg) just clears ply_buf_chk unless bit KEY_DIR_18
            // is set. A pending bPlayerEvent records the spot and starts action 11. Otherwise,
            // with no event found (idx -1) and no map effect, input is read.
            if ((app.scr_hensu[3700] & KEY_DIR_SHARP) != 0 || app.ply_sub_jmp_flg != 0)
            {
                if ((app.scr_hensu[3700] & KEY_DIR_18) == 0)
                {
                    app.ply_buf_chk = 0;
                }
            }
            else if (0 != bPlayerEvent)
            {
                app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
                app.chr_eve_pos_y = app.gchr_y[app.plyIdx];
                ply_act_init(app, app.plyIdx, 11/*落とし穴*/);
            }
            else if (idx == -1 && app.map_effect_mode == 0)
            {
                // Ends the previous conversation by resetting the last talker's talk direction to
                // -1.
                if (app.gchr_talk_id != -1)
                {
                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                    app.gchr_talk_id = -1;
                }
                // The adjacent character in gchr_rinsetu_idx takes priority. Otherwise talk_chk
                // mode 1 looks along the move direction, and then along the facing when
                // ply_srp_cnt is 0. ship_btn_ctrl receives that result, or a SYS_KEY_BUTTON_ON
                // lookup when nothing is found.
                if (gchr_rinsetu_idx == -1)
                {
                    idx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1);
                }
                else
                {
                    idx = gchr_rinsetu_idx;
                }
                if (app.ply_srp_cnt == 0 && idx == -1)
                {
                    idx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                }
                if (idx == -1)
                {
                    ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
                }
                else
                {
                    ship_btn_ctrl(app, idx);
                }

                // Input is read when the think counter is 0, or when tnk_act_chk holds and nothing
                // is being pushed.
                if (app.gchr_think_cnt[app.plyIdx] == 0 || (tnk_act_chk(app, app.plyIdx) && app.pshChr == -1))
                {
                    // With a looping mover active and a message wait of 3, a select trigger on
                    // that same character ends its loop; genFlg stays 0, so no step is taken on
                    // this call.
                    if (app.move_lop_chr >= 0 && app.scr_msg_wait == 3 && 0 != (app.joyTrg & _KEY_DIR_SELECT))
                    {
                        idx = chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                        if (app.move_lop_chr == idx)
                        {
                            move_lop_end_set(app, app.move_lop_chr);
                        }
                        app.genFlg = 0;
                    }
                    else if (app.scr_msg_wait == 0 && app.play_lock_cnt == 0 && 0 == bSpcFlg && 0 > app.ply_efe_cnt && 0 == no_buffer1)
                    {
                        // Main input gate. genFlg is cleared here, and only the action branch or
                        // the free-walk fallback sets it back to 1, so taking any menu or dialog
                        // branch below also blocks this call's step. Timer example: with
                        // game_synch_timer_old at 100 and game_synch_timer at 103, the gap of 3
                        // adds a tick and both become 104.
                        shared_data.sys_window_flg |= KEY_DIR_2;
                        ed = (int)(game_synch_timer - game_synch_timer_old);
                        if (ed > 1)
                        {
                            game_synch_timer += 1;
                        }
                        game_synch_timer_old = game_synch_timer;

                        app.genFlg = 0;
                        // For player index 1, a trigger of 0x8000000 or 0x4000000 becomes
                        // _KEY_DIR_17 and ply_nor_skill_button is cleared, unless move_add_lock is
                        // set.
                        if (1 == app.plyIdx && 0 != (app.joyTrg & (0x8000000 | 0x4000000)) && app.move_add_lock == 0)
                        {
                            app.ply_nor_skill_button = 0;
                            app.joyTrg |= _KEY_DIR_17;
                        }

                        // With sys_save[KEY_DIR_SC_DN] at 0, bit 0x4000000 is held back. On each
                        // call where it appears in any key word, it and 0x8000000 are removed, and
                        // ply_up_cnt counts up to KEY_DIR_6. Reaching KEY_DIR_6 while
                        // scr_flg[KEY_DIR_23] is 0 injects 0x1000000 into all four words once.
                        // After release, a non-zero count is reset and player 0 gets 0x4000000
                        // back in joy and joyTrg.
                        if (app.sys_save[KEY_DIR_SC_DN/*クイック起動*/] == 0)
                        {
                            if (0 != (app.joy & 0x4000000) || 0 != (app.joyTrg & 0x4000000) || 0 != (app.joyAddTrg & 0x4000000) || 0 != (app.joyAdd & 0x4000000))
                            {
                                app.joy &= ~(0x4000000L | 0x8000000L);
                                app.joyTrg &= ~(0x4000000L | 0x8000000L);
                                app.joyAddTrg &= ~(0x4000000L | 0x8000000L);
                                app.joyAdd &= ~(0x4000000L | 0x8000000L);
                                if (app.ply_up_cnt < KEY_DIR_6)
                                {
                                    app.ply_up_cnt += 1;
                                    if (app.ply_up_cnt == KEY_DIR_6 && 0 == (app.scr_flg[KEY_DIR_23]))
                                    {
                                        app.joy |= 0x1000000;
                                        app.joyTrg |= 0x1000000;
                                        app.joyAddTrg |= 0x1000000;
                                        app.joyAdd |= 0x1000000;
                                    }
                                }
                            }
                            else if (0 < app.ply_up_cnt)
                            {
                                app.ply_up_cnt = 0;
                                if (0 == app.plyIdx)
                                {
                                    app.joyTrg |= 0x4000000;
                                    app.joy |= 0x4000000;
                                }
                            }
                        }
                        else
                        {
                            // With that setting on, 0x4000000 is removed outright. A 0x8000000
                            // trigger is then turned into 0x4000000 in all four words; failing
                            // that, a _KEY_DIR_14 trigger is turned into 0x1000000.
                            app.joy &= ~(0x4000000L);
                            app.joyTrg &= ~(0x4000000L);
                            app.joyAddTrg &= ~(0x4000000L);
                            app.joyAdd &= ~(0x4000000L);
                            if (0 != (app.joyTrg & 0x8000000))
                            {
                                app.joy |= 0x4000000;
                                app.joyTrg |= 0x4000000;
                                app.joyAddTrg |= 0x4000000;
                                app.joyAdd |= 0x4000000;
                            }
                            else if (0 != (app.joyTrg & _KEY_DIR_14))
                            {
                                app.joy |= 0x1000000;
                                app.joyTrg |= 0x1000000;
                                app.joyAddTrg |= 0x1000000;
                                app.joyAdd |= 0x1000000;
                            }
                        }

                        // For player 0, a select trigger while scr_hensu[3700] has bit
                        // KEY_DIR_SC_UP replaces bit 1024 with 0x4000000 in joyTrg.
                        if (0 == app.plyIdx && 0 != (app.joyTrg & _KEY_DIR_SELECT) && 0 != (app.scr_hensu[3700] & KEY_DIR_SC_UP))
                        {
                            app.joyTrg &= ~(1024L);
                            app.joyTrg |= 0x4000000;
                        }

                        // Mask 0x21C00000 holds the keys the lead-switch branch compares. In the
                        // listed states they are stripped and chg_not_cnt is set to 5, and the
                        // strip below then repeats while the count lasts. A state seen on one call
                        // therefore strips on that call and on the next four, as the count goes 5,
                        // 4, 3, 2, 1, 0.
                        if ((app.scr_hensu[3700] & (4 | 8 | 64)) != 0 || 3 == app.ply_act_flg/*謝って歩き出す*/ || 2 == app.ply_act_flg/*飛ばされる*/ || 0!=app.scr_flg[1702])
                        {
                            app.joyTrg &= ~0x21C00000L;
                            app.joyAddTrg &= ~0x21C00000L;
                            app.joyAdd &= ~0x21C00000L;

                            app.chg_not_cnt = 5;
                        }

                        if (app.chg_not_cnt > 0)
                        {
                            app.joyTrg &= ~0x21C00000L;
                            app.joyAddTrg &= ~0x21C00000L;
                            app.joyAdd &= ~0x21C00000L;
                        }

						if (app.chg_not_cnt > 0)
						{
							app.chg_not_cnt-=1;
						}

						// When idle, with no movKey, no worpWalk and no move key held, menuKeyChk
						// is set to _KEY_DIR_SOFT1.
						if (app.movKey == 0 && app.worpWalk == 0 && 0 == (app.joy & DEF_KEY_MOVE))
						{
							shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						}

						// While layer_zoom[1] is not 1, a trigger in mask 0x38300 calls efe_set
						// with KEY_DIR_7, clears pinch_flg and is consumed; the move and action
						// paths do the same when zoomed.
						if (layer_zoom[1] != 1f && 0 != (app.joyTrg & 0x38300L))
						{
							efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
							pinch_flg = 0;
							app.joyTrg &= ~0x38300L;
						}

                        // Heal dialog, open while heal_auto_pha is non-zero. Phase 1 waits for a
                        // choice; phases 2 to 4 hold the hp_auto_heal outcome until a trigger in
                        // mask 263424 closes the dialog.
                        if (0 != app.heal_auto_pha)
                        {
                            /*	問答選択処理	*/
                            if (0 != (app.joyCnt & 192L))
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                // selAsk + 1 & 1 parses as (selAsk + 1) & 1, so each key in mask
                                // 192 flips the choice between 0 and 1.
                                app.selAsk = app.selAsk + 1 & 1;
                            }
                            else if (0 != (app.joyTrg & 263424L))
                            {
                                // In phase 1 without _KEY_DIR_SOFT1, either _KEY_DIR_4 or a selAsk
                                // of 0 accepts: an hp_auto_heal result of 1 gives phase 3, 2 gives
                                // phase 4, and anything else gives phase 2. A selAsk of 1 closes
                                // the dialog.
                                if (0 == (app.joyTrg & _KEY_DIR_SOFT1) && 1 == app.heal_auto_pha)
                                {
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                    if (0 != (app.joyTrg & _KEY_DIR_4) || 0 == app.selAsk)
                                    {
                                        hpNow = hp_auto_heal(app);
                                        app.heal_auto_pha = 2;
                                        if (1 == hpNow)
                                        {
                                            app.heal_auto_pha = 3;
                                        }
                                        else if (2 == hpNow)
                                        {
                                            app.heal_auto_pha = 4;
                                        }
                                    }
                                    else
                                    {
                                        app.heal_auto_pha = 0;
                                    }
                                }
                                else
                                {
                                    // In phases 2 to 4, or with _KEY_DIR_SOFT1 in the trigger, the
                                    // confirm keys just close the dialog.
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                    app.heal_auto_pha = 0;
                                }
                            }
                            else if (1 == app.heal_auto_pha && 0 != (app.joyTrg & _KEY_DIR_5))
                            {
                                // _KEY_DIR_5 cancels only during phase 1.
                                snd_req_sub(app, KEY_DIR_9, 1);
                                app.heal_auto_pha = 0;
                            }
                            // On close the soft keys come back and ply_next_pos_wait is set to 5.
                            if (0 == app.heal_auto_pha)
                            {
                                app.sftKeyChg = 2;
                                if (0 != world_flg_ride_map_get(app, 0))
                                {
                                    app.sftKeyChg2 = 5;
                                }
                                app.ply_next_pos_wait = 5;
                            }

                        }
                        else
                        {
                            if (app.libra_mode_flg != 0)
                            {
                            }
                            else if (0 != app.world_map_ret_flg)
                            {
                                // World-map return question, with the same controls as the heal
                                // dialog. Accepting sets world_map_ret_flg to 2, calls efe_set
                                // with KEY_DIR_SC_UP and sets map_effect_mode to 4; a non-zero
                                // map_effect_mode keeps the input branch from running on later
                                // calls. At 2 this branch does nothing more.
                                if (1 == app.world_map_ret_flg)
                                {
                                    new_sw = false;
                                    if (0 != (app.joyCnt & 192L))
                                    {
                                        snd_req_sub(app, KEY_DIR_8, 1);
                                        app.selAsk = app.selAsk + 1 & 1;
                                    }
                                    else if (0 != (app.joyTrg & 263424L))
                                    {
                                        if (0 == (app.joyTrg & _KEY_DIR_SOFT1))
                                        {
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                            if (0 != (app.joyTrg & _KEY_DIR_4) || 0 == app.selAsk)
                                            {
                                                app.world_map_ret_flg = 2;
                                                efe_set(app, KEY_DIR_SC_UP, 4, 9999, 9999, 0);
                                                app.map_effect_mode = 4;
                                            }
                                            else
                                            {
                                                app.world_map_ret_flg = 0;
                                            }
                                        }
                                        else
                                        {
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                            app.world_map_ret_flg = 0;
                                        }
                                    }
                                    else if (0 != (app.joyTrg & _KEY_DIR_5))
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.world_map_ret_flg = 0;
                                    }
                                    if (0 == app.world_map_ret_flg)
                                    {
                                        app.sftKeyChg = 2;
                                        if (0 != world_flg_ride_map_get(app, 0))
                                        {
                                            app.sftKeyChg2 = 5;
                                        }
                                        app.ply_next_pos_wait = 5;
                                    }
                                }
                            }
                            else if (app.map_trap_menu_flg != 0)
                            {
                                // While the trap menu is open, menu_trap_ctrl receives all input
                                // in this branch.
                                menu_trap_ctrl(app);
                            }
                            else
                            {
                                // Each button branch below is picked when its key is held but acts
                                // only on a trigger, and the chain stops at the first match.
                                // Holding one key therefore blocks later buttons and, with genFlg
                                // at 0, the step. Most branches also require movKey 0 and no touch
                                // target (ply_next_pos_x and ply_next_pos_y both -1).
                                if (app.movKey == 0 && -1 == app.ply_next_pos_x && -1 == app.ply_next_pos_y && ((app.joy & _KEY_DIR_SOFT1) != 0 || (app.joyTrg & _KEY_DIR_SOFT1) != 0) && app.scr_flg[219] == 0)
                                {
                                    // Opening the main menu: sys_trap_ctrl runs with 1, the soft
                                    // keys are cleared, and the player's object position and
                                    // facing are saved in scr_hensu[294], [295] and [1110].
                                    if (0 != (app.joyTrg & _KEY_DIR_SOFT1))
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        sys_trap_ctrl(app, 1);
                                        app.mnuFlg = KEY_DIR_18;
                                        app.sftKeyChg2 = 0;
                                        app.sftKeyChg = 0;
                                        app.scr_hensu[7] = 1;
                                        app.selMnu = 0;
                                        draw_2d_req_init(app);
                                        syuukaku_time_err_chk(app);
                                        sel_ctrl_sub_init(app, 2, app.selMnu/*行カーソル*/,
                                            KEY_DIR_SC_UP, 6, 1);
                                        app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                        app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                        app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];

                                        app.cur_col = 0; //列カーソル

                                        app.show_stat_sel = 0; //ステータスフラグ
                                        app.show_chr = 0;
                                        app.show_skill_flg = 0;
                                        app.show_chr_sel = 0;
                                        app.sub_menu_flg = 0;
                                        app.item_chg_flg = 0;
                                        app.player_max = (sbyte)player_num_get(app);
                                        app.map_name_pha = 0;
                                        app.show_item_sel = 0;
                                        app.show_quest_sel = 0;
                                        app.jidou_muki = -1;
                                        app.genCnt = 0;
                                        app.menu_btl_flg = 0;
                                        app.menu_act_time = -10;
                                        // Fills menu_move_time[0..11] in four groups of three,
                                        // each counting 5, 3, 1 from one end, so the array becomes
                                        // 5,3,1, 1,3,5, 1,3,5, 5,3,1.
                                        for (i = 0; i <= 2; i++)
                                        {
                                            app.menu_move_time[i] = 5 - (i * 2);
                                        }
                                        for (i = 5; i > 2; i--)
                                        {
                                            app.menu_move_time[i] = 5 - ((5 - i) * 2);
                                        }
                                        for (i = 8; i > 5; i--)
                                        {
                                            app.menu_move_time[i] = 5 - ((8 - i) * 2);
                                        }
                                        for (i = 9; i <= 11; i++)
                                        {
                                            app.menu_move_time[i] = 5 - ((i - 9) * 2);
                                        }

                                        app.sub_cock_draw_cancel_flg = 0; //サブメニュー時デバッグアイコン動作不良対策
                                        app.menu_title = "MENU";
                                        shared_data.key_spr_not_draw = 1;       //キーウィンド横

                                        cock_half_wait_init(app);
                                        ply_next_pos_init(app);
                                        sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                                        wep_work_err_chk(app);
                                        app.top_change_menu_flg = 0;
                                    }
                                }
                                else if (app.movKey == 0 && -1 == app.ply_next_pos_x && -1 == app.ply_next_pos_y && 0 != (app.joy & _KEY_DIR_2) && app.sys_save[KEY_DIR_ALL] != 0)
                                {
                                    // The submenu opens on a _KEY_DIR_2 trigger only when
                                    // sys_save[KEY_DIR_ALL] is set, scr_flg[KEY_DIR_1] and
                                    // scr_hensu[261] are 0 and btl_jump is 0. It saves the same
                                    // position and facing as the main menu, resets the selection
                                    // cursors and item indexes, and calls menu_save_init.
                                    if (0 != (app.joyTrg & _KEY_DIR_2) && app.scr_flg[KEY_DIR_1] == 0 && app.scr_hensu[261] == 0 && 0 == app.btl_jump)	//サブメニュー
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.mnuFlg = KEY_DIR_SHARP;
                                        app.sftKeyChg2 = 0;
                                        app.scr_hensu[7] = 1;
                                        app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                        app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                        app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                        app.selMnu = KEY_DIR_SC_UP;
                                        app.selSys = 0;
                                        app.player_max = (sbyte)player_num_get(app);
                                        app.map_name_pha = 0;
                                        app.itemIdxSta = 0;
                                        app.itemIdx = 0;
                                        app.show_stat_sel = 0;
                                        app.show_chr = 0;
                                        app.selGrp = 0;
                                        app.selCurPos = -1;
                                        app.selCurSubPos = -1;
                                        app.item_use_mode = 0;
                                        app.use_item_num = -1;
                                        app.use_item_chr = -1;
                                        app.selEqu = 0;
                                        app.selUse = 0;
                                        app.selSubMnu = 0;
                                        app.jidou_muki = -1;
                                        app.menu_act_time = -1;
                                        app.sub_cock_draw_cancel_flg = 0;
                                        app.scut_save_flg = 1;
                                        shared_data.key_spr_not_draw = 1;//キーウィンド横
                                        cock_half_wait_init(app);
                                        draw_2d_req_init(app);
                                        ply_next_pos_init(app);
                                        menu_save_init(app);
                                        app.sftKeyChg = 0;
                                    }
                                }
                                else
                                {
                                    // The heal dialog opens from _KEY_DIR_3 or
                                    // hp_history_btn_chk(1), only with sys_save[KEY_DIR_15] set
                                    // and the dialog closed. selAsk starts at 0, which accepts by
                                    // default.
                                    if (app.movKey == 0 && -1 == app.ply_next_pos_x && -1 == app.ply_next_pos_y && ((app.joy & _KEY_DIR_3) != 0 || hp_history_btn_chk(1)))
                                    {
                                        if (app.sys_save[KEY_DIR_15] != 0)
                                        {
                                            if ((app.joyTrg & _KEY_DIR_3) != 0 || hp_history_btn_chk(1))
                                            {
                                                if (app.heal_auto_pha == 0)
                                                {
                                                    snd_req_sub(app, KEY_DIR_9, 1);
                                                    app.heal_auto_pha = 1;
                                                    app.selAsk = 0;
                                                    ply_next_pos_init(app);
                                                    app.sftKeyChg = 3;
                                                    app.sftKeyChg2 = 0;
                                                    app.map_name_pha = 0;
                                                }
                                            }
                                        }
                                    }
                                    else if (app.movKey == 0 && -1 == app.ply_next_pos_x && -1 == app.ply_next_pos_y && 0 != (app.joy & _KEY_DIR_4))
                                    {
                                        // _KEY_DIR_4 opens the trap menu, which then receives
                                        // input through menu_trap_ctrl.
                                        if (0 != (app.joyTrg & _KEY_DIR_4) && 0 == app.map_trap_menu_flg)
                                        {
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                            menu_trap_init(app);
                                            ply_next_pos_init(app);
                                            app.map_name_pha = 0;
                                        }
                                    }
                                    else if (app.movKey == 0 && -1 == app.ply_next_pos_x && -1 == app.ply_next_pos_y && 0 != (app.joy & _KEY_DIR_21))
                                    {
                                        // _KEY_DIR_21 only calls ply_next_pos_init, but holding it
                                        // still stops the branches after it.
                                        if (0 != (app.joyTrg & _KEY_DIR_21))
                                        {
                                            ply_next_pos_init(app);
                                        }
                                    }
                                    else if (app.movKey == 0 && -1 == app.ply_next_pos_x && -1 == app.ply_next_pos_y && 0 != (app.joy & _KEY_DIR_20))
                                    {
                                        // _KEY_DIR_20 flips sys_save[65] between 1 and 2 (any
                                        // value other than 1 becomes 1) and stores it with
                                        // data_idx_save. It needs a non-zero map_size_x and
                                        // all_img[57] other than -1.
                                        if (app.map_size_x != 0 && -1 != shared_data.all_img[57] && 0 != (app.joyTrg & _KEY_DIR_20))
                                        {
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                            if (1 == app.sys_save[65])
                                            {
                                                app.sys_save[65] = 2;
                                            }
                                            else
                                            {
                                                app.sys_save[65] = 1;
                                            }
                                            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                        }
                                    }
                                    else if (app.movKey == 0 && (app.scr_hensu[3700] & 1) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.ply_fal_flg != 2/*隣のマスへ飛ばされる*/ && app.last_sepa_cnt == 0 && ((app.joyAddTrg | app.joyAdd) & 0x1000000) == 0x1000000)
                                    {
                                        // Partner branch on bit 0x1000000, the bit the long hold
                                        // above injects. It needs scr_hensu[269] and [270] both in
                                        // 0..1 and bit 1 of scr_hensu[3700] clear. If bit 2 is set
                                        // and chr_dis_get reports the partner less than 60 away,
                                        // bit 2 and ply_sub_mov_flg are cleared; if bit 2 is
                                        // clear, action 8 starts and the partner faces 3. Either
                                        // case sets a 7-call last_sepa_cnt.
                                        if ((app.scr_hensu[3700] & 2) != 0 && chr_dis_get(app, app.plyIdx, app.ply_sub_num, 0) < 60)
                                        {
                                            app.scr_hensu[3700] &= ~2;
                                            app.ply_sub_mov_flg = 0;
                                            app.last_sepa_cnt = 7;
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                        }
                                        else if ((app.scr_hensu[3700] & 2) == 0)
                                        {
                                            ply_act_init(app, app.plyIdx, 8);
                                            app.gchr_muki[app.ply_sub_num] = 3;
                                            app.last_sepa_cnt = 7;
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                        }
                                        // chg_key_flgw is set to 7 even when neither case applied,
                                        // for example with bit 2 set and the partner 60 or more
                                        // away.
                                        app.chg_key_flg = 0;
                                        app.chg_key_flgw = 7;
                                    }
                                    else if (app.movKey == 0 && 0 != (app.joyTrg & _KEY_DIR_MENU))
                                    {
                                        // A _KEY_DIR_MENU trigger sets magSelFlg, clears player
                                        // effects and the map name, sets sftKeyChg to 3 and the
                                        // shared selection to -1; it needs no touch-target check.
                                        snd_req_sub(app, KEY_DIR_8, 1);
                                        app.magSelFlg = 1;
                                        ply_efe_draw_clr(app);
                                        app.map_name_pha = 0;
                                        app.sftKeyChg = 3;
                                        app.sftKeyChg2 = 0;
                                        shared_data._selNum = -1;
                                        shared_data.syswindow_key_on_wait = 1;
                                        shared_data.sys_window_flg &= ~16;
                                    }
                                    else if (app.movKey == 0 && -1 == app.ply_next_pos_x && -1 == app.ply_next_pos_y && 0 != (app.joy & 512L) && 0 != app.sys_save[KEY_DIR_MAX])
                                    {
                                        // Key 512 opens the world-map return question when
                                        // sys_save[KEY_DIR_MAX] is set, with selAsk 0 as the
                                        // default.
                                        if (0 != (app.joyTrg & 512L))
                                        {
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                            app.world_map_ret_flg = 1;
                                            app.selAsk = 0;
                                            ply_next_pos_init(app);
                                            app.sftKeyChg = 3;
                                            app.sftKeyChg2 = 0;
                                            app.map_name_pha = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Lead switch: joyAddTrg masked with 0x21C00000 must equal
                                        // exactly one of _KEY_DIR_8, _KEY_DIR_9 or _KEY_DIR_15, so
                                        // pressing several of them together does nothing. It also
                                        // needs no worpWalk and last_sepa_cnt at 0, and it sets a
                                        // 5-call chg_key_flgw.
                                        if (app.movKey == 0 && 0 == app.worpWalk && app.last_sepa_cnt == 0 && ((app.joyAddTrg & 0x21C00000L) == _KEY_DIR_8 || (app.joyAddTrg & 0x21C00000L) == _KEY_DIR_9 || (app.joyAddTrg & 0x21C00000L) == _KEY_DIR_15))
                                        {
                                            app.chg_key_flg = 0;
                                            app.chg_key_flgw = 5;
                                            if ((app.scr_hensu[3700] & USER_KEY_BUTTON_MAX) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.scr_flg[1702/*ミニマップモード*/] == 0)
                                            {
                                                // A 0x1000000 trigger in the same scr_hensu[3700]
                                                // state that allows action 9 starts that action,
                                                // unless bDownPartner is set, with a 6-call cooldown
                                                // and all key words cleared.
                                                if (0 != (app.joyTrg & 0x1000000) && ((app.scr_hensu[3700] & 5) == 4 || 0 != (app.scr_hensu[3700] & 8)))
                                                {
                                                    if (0 == bDownPartner)
                                                    {
                                                        app.last_sepa_cnt = 6;
                                                        ply_act_init(app, app.plyIdx, 9);
                                                        snd_req_sub(app, KEY_DIR_9, 1);
                                                        app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
                                                    }
                                                }
                                                else if ((app.scr_hensu[3700] & 1) == 0)
                                                {
                                                    // Player 0 switches on _KEY_DIR_9, player 1 on
                                                    // _KEY_DIR_8, and either player on _KEY_DIR_15.
                                                    // ply_main_chg does the switch, and the call returns
                                                    // 10.
                                                    if ((0 == app.plyIdx && 0 != (app.joyAddTrg & _KEY_DIR_9)) || (1 == app.plyIdx && 0 != (app.joyAddTrg & _KEY_DIR_8)) || 0 != (app.joyAddTrg & _KEY_DIR_15))
                                                    {
                                                        app.last_sepa_cnt = 6;
                                                        ply_main_chg(app);
                                                        // When continue_flg is 2, the cooldown becomes
                                                        // KEY_DIR_6 and sp_chr_save is skipped.
                                                        if (app.continue_flg != 2)
                                                        {
                                                            sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                                                        }
                                                        else
                                                        {
                                                            app.last_sepa_cnt = KEY_DIR_6;
                                                        }
                                                        app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
                                                        snd_req_sub(app, KEY_DIR_9, 1);
                                                        mov_idx = 10;   //カーソル表示変更フラグ
                                                    }
                                                }
                                            }
                                        }
                                        else if (app.movKey == 0 && ((app.joyTrg & 0x8C000000L) != 0 || (app.joy & _KEY_DIR_SELECT) != 0 || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == idx && app.gchr_x[app.plyIdx] % 60 == 0 && app.gchr_y[app.plyIdx] % 60 == 0) || (0 != app.magTrg || app.mag_atk_cnt != 0)))
                                        {
                                            // Action and talk branch, entered on a trigger in
                                            // 0x8C000000, on select held, on magTrg or
                                            // mag_atk_cnt, or on reaching a pending talk target
                                            // while exactly on the 60-unit grid. When zoomed, it
                                            // only resets the zoom and any touch target.
                                            if (layer_zoom[1] != 1f)
                                            {
                                                efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                                                pinch_flg = 0;
                                                if (-1 != app.ply_next_pos_x || -1 != app.ply_next_pos_y)
                                                {
                                                    ply_next_pos_init(app);
                                                }
                                            }
                                            else
                                            {
                                                // genFlg 1 lets the movement block run on the same
                                                // call; new_sw becomes true only when
                                                // Scr_event_go_chk starts an event.
                                                new_sw = false;
                                                app.genFlg = 1;
                                                app.chg_key_flg = 0;
                                                app.chg_key_flgw = 5;
                                                // For player 0, a 0x4000000 trigger marks the found
                                                // character as the action target when its type is 3,
                                                // 8 or 10, or type 1 with flag 8 clear and gchr_dmg
                                                // at -1, and gchr_weight % 10 is above 0. A weight
                                                // of 25 qualifies; 30 does not.
                                                if (0 != (app.joyTrg & 67108864))
                                                {
                                                    if (-1 != idx && 0 == app.plyIdx)
                                                    {
                                                        if (app.gchr_char_type[idx] == 3 || app.gchr_char_type[idx] == 8 || app.gchr_char_type[idx] == 10 || (app.gchr_char_type[idx] == 1 && 0 == (app.gchr_flg[idx] & 8) && -1 == app.gchr_dmg[idx]))
                                                        {
                                                            if ((0 < (app.gchr_weight[idx] % 10)))
                                                            {
                                                                last_mouse_click_chr = idx;
                                                                new_sw = false;
                                                            }
                                                        }
                                                    }
                                                }
                                                else if ((0 != (app.joyNowTrg & _KEY_DIR_SELECT)) || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == idx))
                                                {
                                                    // Talking happens only in state 0
                                                    // (scr_flg[KEY_DIR_23] at 0) with a character found.
                                                    // An adjacent character of spc type 2 first turns
                                                    // the player toward the target, and gchr_rinsetu_idx
                                                    // is consumed.
                                                    app.jidou_muki = -1;
                                                    if (-1 != idx && 0 == app.scr_flg[KEY_DIR_23])
                                                    {
                                                        if (-1 != idx && -1 != gchr_rinsetu_idx)
                                                        {

                                                            switch (app.gchr_spc_type[gchr_rinsetu_idx])
                                                            {
                                                                case 1:
                                                                    break;
                                                                case 2:
                                                                    app.gchr_muki[app.plyIdx] = (sbyte)talk_dir_chk(app, app.plyIdx, idx);
                                                                    break;
                                                            }

                                                            gchr_rinsetu_idx = -1;
                                                        }

                                                        app.scr_hensu[11] = (short)app.plyIdx;
                                                        new_sw = Scr_event_go_chk(app, (short)idx);
                                                        if (new_sw)
                                                        {
                                                            app.genFlg = 0;
                                                            app.gchr_talk_id = idx;
                                                            // On a started event, the character's talk direction
                                                            // is stored and the player turns to the opposite
                                                            // direction with + 2 & 3, so 1 gives 3 and 2 gives
                                                            // 0. With no talk direction (-1) and the facing off
                                                            // the move direction, move_muki_get aims the player
                                                            // at the character.
                                                            app.gchr_talk_flg[idx] = (sbyte)talk_dir_chk(app, idx, app.plyIdx);
                                                            if ((app.gchr_talk_flg[idx] != -1))
                                                            {
                                                                app.gchr_muki[app.plyIdx] = (sbyte)(app.gchr_talk_flg[idx] + 2 & 3);
                                                            }
                                                            else if (app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx])
                                                            {
                                                                save_muki = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[idx], app.gchr_y[idx]);
                                                                app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] = (sbyte)save_muki;
                                                            }
                                                            app.map_name_pha = 0;
                                                        }
                                                    }
                                                    else if (app.scr_hensu[299] <= 0)
                                                    {
                                                        // Ride handling, reached when no talk applies and
                                                        // scr_hensu[299] is 0 or below; scr_flg[KEY_DIR_23]
                                                        // selects the state. In state 0, a SYS_KEY_BUTTON_ON
                                                        // lookup that returns 2 or 3 boards that ride if
                                                        // world_flg_ride_map_get agrees. The script id is
                                                        // set, air_ship_ofy starts at 0 and air_ship_addy at
                                                        // KEY_DIR_SC_UP, so later calls enter airship mode.
                                                        if (app.scr_flg[KEY_DIR_23] == 0)
                                                        {
                                                            idx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON);
                                                            if (idx == 2 && 0 != world_flg_ride_map_get(app, 2))
                                                            {
                                                                app.scr_hensu[3] = KEY_DIR_14;
                                                                app.scr_hensu[0] = 1;
                                                                app.air_ship_ofy = 0;
                                                                app.air_ship_addy = KEY_DIR_SC_UP;
                                                                app.jidou_muki = -1;
                                                                // Boarding sets cel_move_cnt to 4, a 15-pixel step,
                                                                // and the base passability table.
                                                                cel_move_cnt = 4;
                                                                nuru_chk_tbl = nuru_chk_tbl_base;
                                                            }
                                                            else if (idx == 3 && 0 != world_flg_ride_map_get(app, 3))
                                                            {
                                                                app.scr_hensu[3] = KEY_DIR_25;
                                                                app.scr_hensu[0] = 1;
                                                                app.air_ship_ofy = 0;
                                                                app.air_ship_addy = KEY_DIR_SC_UP;
                                                                app.jidou_muki = -1;
                                                                cel_move_cnt = 4;
                                                                nuru_chk_tbl = nuru_chk_tbl_base;
                                                            }
                                                        }
                                                        else if (app.scr_flg[KEY_DIR_23] == 1)
                                                        {
                                                            // In state 1, a non-zero ship_oriru_chk starts
                                                            // script KEY_DIR_13 and stores the player's spot in
                                                            // character 1, in scr_hensu[253] and [254], and in
                                                            // ride slot 0.
                                                            if (0 != ship_oriru_chk(app))
                                                            {
                                                                app.scr_hensu[3] = KEY_DIR_13;
                                                                app.scr_hensu[0] = 1;
                                                                app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                                app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                                                world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
                                                                world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
                                                                app.jidou_muki = -1;
                                                            }
                                                        }
                                                        else if (app.scr_flg[KEY_DIR_23] == 2)
                                                        {
                                                            // States 2 and 5 start a descent instead: after
                                                            // airship_ori_pos_hosei, an air_ship_addy of -12
                                                            // brings the height from 96 to 0 in 8 calls of the
                                                            // airship block.
                                                            if (airship_oriru_chk(app, 2) != 0)
                                                            {
                                                                airship_ori_pos_hosei(app);
                                                                app.air_ship_addy = -12;
                                                                app.jidou_muki = -1;
                                                            }
                                                        }
                                                        else if (app.scr_flg[KEY_DIR_23] == 5)
                                                        {
                                                            if (rikka_oriru_chk(app, 2) != 0)
                                                            {
                                                                airship_ori_pos_hosei(app);
                                                                app.air_ship_addy = -12;
                                                                app.jidou_muki = -1;
                                                            }
                                                        }
                                                    }
                                                }

                                                // With no event started and the player not blown,
                                                // the action target falls back to ply_act_num when
                                                // that is positive, or else to ply_sub_num if
                                                // nothing was marked. A 0x4000000 trigger from a
                                                // player other than 1, with mag_atk_cnt at 0, then
                                                // starts ply_act_chk's action on that target when
                                                // the action is positive.
                                                if (!new_sw && 2 != app.ply_fal_flg/*隣のマスへ飛ばされる*/)
                                                {
                                                    save_muki = app.scr_hensu[3712 + plyIdx];
                                                    if (app.ply_act_num > 0)
                                                    {
                                                        last_mouse_click_chr = app.ply_act_num;
                                                    }
                                                    else if (last_mouse_click_chr < 0)
                                                    {
                                                        last_mouse_click_chr = app.ply_sub_num;
                                                    }

                                                    if (((app.joyTrg & 67108864) != 0) && (app.plyIdx != 1) && (0 == app.mag_atk_cnt))
                                                    {
                                                        if ((atr_old = ply_act_chk(app, last_mouse_click_chr)) > 0)
                                                        {
                                                            ply_act_init(app, last_mouse_click_chr, atr_old);
                                                        }
                                                    }

                                                    app.spCnt = 0;
                                                }
                                            }
                                        }
                                        else if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0)
                                        {
                                            // Free-walk fallback: when the player's
                                            // SYS_KEY_BUTTON_MOVE_END flag is clear, the step may
                                            // proceed, and a pending quick save is written at the
                                            // current spot.
                                            app.genFlg = 1;
                                            if (app.q_save_flg)
                                            {
                                                q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                                app.q_save_flg = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Input gate closed: the step still proceeds, and a pending quick save is
                        // written when the player's 1024/2048 flags are clear, nothing is locked
                        // and movKey is 0.
                        app.genFlg = 1;
                        if ((app.gchr_flg[app.plyIdx] & (1024 | 2048)) == 0 && app.play_lock_cnt == 0)
                        {
                            if (0 == bSpcFlg || app.ply_srp_cnt == 0)
                            {
                                if (0 == no_buffer1 && 0 == app.movKey && app.q_save_flg)
                                {
                                    q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                    app.q_save_flg = false;
                                }
                            }
                        }
                    }

                    if (app.genFlg == 1)
                    {
                        // Movement block. no is the direction to move, -1 for none; 0 to 3 are the
                        // single directions and 4 to 7 the diagonals.
                        app.gchr_think_cnt[app.plyIdx] = 0;
                        no = -1;

                        // turn_num is the base step, doubled when speed_max_chk allows it and
                        // scr_hensu[3700] does not have both bits 2 and 128. Any ride uses double,
                        // except state 1, which uses single. With cel_move_cnt at 4 this gives 15
                        // as the base, 30 when fast or flying, and 15 on the ship.
                        turn_num = 60 / cel_move_cnt;
                        if ((app.scr_hensu[3700] & 2) == 0 || (app.scr_hensu[3700] & 128) == 0)
                        {
                            if (0 == app.worpWalk && !Scr_lock_chk(app) && -1 == app.pshChr && speed_max_chk(app) != 0)
                            {
                                turn_num *= 2;
                            }
                        }
                        if (app.scr_flg[KEY_DIR_23] != 0)
                        {
                            turn_num = (60 / cel_move_cnt) * 2;
                            if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0)
                            {
                                turn_num = (60 / cel_move_cnt) * 2;
                            }
                            if (((app.scr_flg[KEY_DIR_23]) & 0xFF) == 1)
                            {
                                turn_num = 60 / cel_move_cnt;
                            }
                        }
                        if (0 == bSpcFlg)
                        {
                            app.ply_srp_cnt = 0;
                        }

                        // During worpWalk the facing is reused as the direction and joy_wait is
                        // raised to at least 3.
                        if (0 != app.worpWalk)
                        {
                            no = app.gchr_muki[app.plyIdx];
                            if (app.joy_wait < 3)
                            {
                                app.joy_wait = 3;
                            }
                        }
                        else if (app.play_lock_cnt == 0)
                        {
                            if (0 == bSpcFlg || app.ply_srp_cnt == 0)
                            {
                                // Keys are read only with no movKey, no pinch and none of mask
                                // 0xC400 held.
                                if (0 == no_buffer1 && 0 == app.movKey && 0 == pinch_flg && 0 == (app.joy & 0xC400L))
                                {
                                    app.itemIdx = app.itemIdxSta = 0;
                                    app.player_walk_end_flg_bk = 0;
                                    chk_ply_spc_ctrl(app);
                                    shared_data.sys_window_flg |= KEY_DIR_2;
                                    if (app.sys_save[KEY_DIR_14] > 1)//通常操作
                                    {
                                        // ed keeps only the move keys pressed since the previous
                                        // call: with mov_joy_old at 64 and joy at 65, ed is 1.
                                        // Drag mode also lets touch_pos_chg_key turn a touch into
                                        // key bits, and any touch target cancels jidou_muki.
                                        ed = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                    }
                                    else//ドラッグ操作
                                    {
                                        ed = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                        touch_pos_chg_key(app, ref ed, turn_num);
                                        if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                        {
                                            app.jidou_muki = -1;
                                        }
                                    }
                                    // While zoomed, new movement or an active touch resets the
                                    // zoom and clears joy instead of moving.
                                    if ((ed != 0 || (app.sys_save[KEY_DIR_14] <= 1 && touch_pos_x[0] != -1)) && layer_zoom[1] != 1f)
                                    {
                                        ed = 0;
                                        app.joy = 0;
                                        efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                                        pinch_flg = 0;
                                        if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                        {
                                            ply_next_pos_init(app);
                                        }
                                    }
                                    else if (0 == (ed & DEF_KEY_MOVE) && 0 != (app.joy & DEF_KEY_MOVE) && (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE))
                                    {
                                        // With the same move keys as last call and none new, the
                                        // previous direction in mov_vec is kept.
                                        no = app.mov_vec;
                                    }
                                    else
                                    {
                                        // px adds still-held keys to the new ones. Two held bits
                                        // give a diagonal: 128+1 is 5, 128+8 is 6, 64+1 is 4 and
                                        // 64+8 is 7. Otherwise only a new key counts: 128 is 2, 64
                                        // is 0, 1 is 1 and 8 is 3. Holding 64 and adding 8 puts
                                        // 64|8 in px, which gives direction 7.
                                        px = (int)((app.mov_joy_old & app.joy | ed) & DEF_KEY_MOVE);
                                        if (0 != (px & 128) && 0 != (px & 1))
                                        {
                                            no = 5;
                                        }
                                        else if (0 != (px & 128) && 0 != (px & 8))
                                        {
                                            no = 6;
                                        }
                                        else if (0 != (px & 64) && 0 != (px & 1))
                                        {
                                            no = 4;
                                        }
                                        else if (0 != (px & 64) && 0 != (px & 8))
                                        {
                                            no = 7;
                                        }
                                        else if (0 != (ed & 128))
                                        {
                                            no = 2;
                                        }
                                        else if (0 != (ed & 64))
                                        {
                                            no = 0;
                                        }
                                        else if (0 != (ed & 1))
                                        {
                                            no = 1;
                                        }
                                        else if (0 != (ed & 8))
                                        {
                                            no = 3;
                                        }
                                        // With no direction, the quick-save countdown runs. A
                                        // moving call sets game_q_save_wait to 1 and bumps
                                        // game_q_save_flg; the first idle call drops the wait to
                                        // 0, and the second writes game_save with mode 3 and
                                        // clears the flag, unless scr_hensu[261] is non-zero.
                                        if (-1 == no)
                                        {
                                            if (game_q_save_wait > 0)
                                            {
                                                game_q_save_wait -= 1;
                                            }
                                            else if (game_q_save_flg > 0 && app.scr_hensu[261] == 0)
                                            {
                                                game_q_save_flg = 0;
                                                game_save(app, now_get_game_time(app), 3);
                                            }
                                        }
                                        else
                                        {
                                            game_q_save_flg += 1;
                                            game_q_save_wait = 1;
                                        }
                                    }

                                    // If no direction was decoded, key_vect_get reads one from
                                    // joy; the keys and the direction are kept for the next call's
                                    // comparison.
                                    if (-1 == no)
                                    {
                                        no = key_vect_get(app.joy);
                                    }
                                    app.mov_joy_old = (int)app.joy;
                                    app.mov_vec = no;

                                }
                            }
                        }

                        // With the 16-direction setting, no key keeps the stored jidou_muki
                        // direction, which is saved below whenever a direction is taken with no
                        // touch target.
                        if (-1 == no && 0 != app.sys_save[KEY_DIR_ANA_ALL2]/*キー16方向移動設定*/)
                        {
                            no = app.jidou_muki;
                        }


                        if (no >= 0)
                        {
                            // scr_flg[KEY_DIR_2] latches movKey, which keeps the step going on
                            // later calls that have no key.
                            if (0 != app.scr_flg[KEY_DIR_2])
                            {
                                app.movKey = 1;
                            }

                            app.ply_srp_flg = 0;
                            if (2 == app.ply_fal_flg)
                            {
                                // While blown, diagonals fold down by 4 (5 becomes 1), and
                                // scr_hensu[3] at KEY_DIR_MENU or a non-zero ply_ent_flg cancels
                                // the move.
                                if (no > 3)
                                {
                                    no -= 4;
                                }
                                if (app.scr_hensu[3] == KEY_DIR_MENU || 0 != app.ply_ent_flg)
                                {
                                    no = -1;
                                }
                            }
                            else if (app.scr_hensu[3] == KEY_DIR_MENU || 0 != app.ply_ent_flg)
                            {
                                no = -1;
                            }
                            else if (app.gchr_move_muki[app.plyIdx] != no)
                            {
                                // A direction change stores no as the move direction and sets the
                                // facing: 0 to 3 are unchanged, diagonals 4 and 7 face 0, and 5
                                // and 6 face 2. With player_old_mov at 0, the change only turns
                                // the player on this call.
                                atr_xxx = no;
                                if (no > 3)
                                {
                                    switch (no)
                                    {
                                        case 4:
                                            atr_xxx = 0;
                                            break;
                                        case 5:
                                            atr_xxx = 2;
                                            break;
                                        case 6:
                                            atr_xxx = 2;
                                            break;
                                        case 7:
                                            atr_xxx = 0;
                                            break;
                                    }
                                }
                                app.ply_fmov_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = (sbyte)no;
                                app.gchr_muki[app.plyIdx] = (sbyte)atr_xxx;
                                if (player_old_mov == 0)
                                {
                                    no = -1;
                                    app.movKey = 0;
                                }
                            }
                            if (app.sys_save[KEY_DIR_ANA_ALL2/*キー16方向移動設定*/] != 0 && -1 == app.ply_next_pos_x && -1 == app.ply_next_pos_y)
                            {
                                app.jidou_muki = (sbyte)no;
                            }
                        }

                        else
                        {
                            // With no direction but still sliding or latched, the player's 64|128
                            // flags are set, and the current facing becomes the direction with a
                            // single step. mov_srp_chk then gives the speed, which also becomes
                            // turn_num.
                            if (1 == app.movKey || ((0 != bSpcFlg && app.ply_srp_cnt > 0) || 0 != no_buffer1))
                            {
                                no_buffer0 = 1;
                                app.gchr_flg[app.plyIdx] |= 64 | 128;


                                if (0 != bSpcFlg)
                                {
                                    turn_num = 60 / cel_move_cnt;
                                    no = app.gchr_move_muki[app.plyIdx];
                                    turn_num *= 2;


                                    if (app.gchr_move_muki[app.plyIdx] <= 3)
                                    {
                                        int back_muki = (sbyte)(app.gchr_move_muki[app.plyIdx] + 2 & 3);
                                        if (app.gchr_muki[app.plyIdx] != app.gchr_move_muki[app.plyIdx] && app.gchr_muki[app.plyIdx] != back_muki)
                                        {
                                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx];
                                        }
                                    }
                                }
                                else
                                {
                                    no = app.gchr_muki[app.plyIdx];
                                    turn_num = 60 / cel_move_cnt;
                                }

                                move_spd = mov_srp_chk(app, app.plyIdx, turn_num, (0 == bSpcFlg) ? 1 : 0);
                                turn_num = move_spd;

                            }

                            // With no direction decoded, the step and jump counters are reset.
                            app.gchr_stp_cnt[app.plyIdx] = 0;
                            app.ply_jmp_cnt = 0;
                        }

                        // scr_hensu[92] mirrors the facing after any turn above.
                        app.scr_hensu[92] = app.gchr_muki[app.plyIdx];

                        //no＝-1：なにもしない；else：移動する
                        if (no >= 0)
                        {
                            // In a cobweb, an even turn_num is halved and an odd one is divided by
                            // 3: 30 becomes 15 and 15 becomes 5.
                            if (cobweb_ctrl_cnt > 0 && -1 != cobweb_speed_down_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]))//蜘蛛の巣
                            {
                                if ((turn_num / 2) * 2 == turn_num)
                                {
                                    turn_num /= 2;
                                }
                                else
                                {
                                    turn_num /= 3;
                                }
                            }

                            // player_walk_end_flg 1 marks the player as walking; the stop handling
                            // waits for its bit 4.
                            app.player_walk_end_flg = 1;
                            if (0 == app.ply_fal_flg && 0 == bSpcFlg)
                            {
                                /*	屋上スレスレ折り返し位置補正	*/
                                ply_pos_correct(app, app.plyIdx, turn_num);
                            }

                            // atr_old and atr_xxx now hold the position before the move, to tell
                            // whether gctrl_gchr_move changed it.
                            atr_old = app.gchr_x[app.plyIdx];
                            atr_xxx = app.gchr_y[app.plyIdx];
                            app.move_add_muki = (sbyte)no;

                            chk = gctrl_gchr_move(app, app.plyIdx, (sbyte)no, (short)move_spd, 0, turn_num, 1);
                            //移動量０か、ほかのキャラにぶつかった
                            if (chk == 0)
                            {
                                // A zero result with an unchanged position counts blocked calls:
                                // spc_key_set runs with mode 4 each time, and chr_height_set runs
                                // once when the count first reaches 4. Any movement resets the
                                // count.
                                if (app.gchr_x[app.plyIdx] == atr_old && app.gchr_y[app.plyIdx] == atr_xxx)
                                {
                                    spc_key_set(app, 0, 0, 4);
                                    if (cntPlayMoveStop < 4)
                                    {
                                        cntPlayMoveStop++;
                                        if (cntPlayMoveStop == 4)
                                        {
                                            chr_height_set(app, app.plyIdx);
                                        }
                                    }
                                }
                                else
                                {
                                    cntPlayMoveStop = 0;
                                }

                                // Horizontal movement records the direction plus 1 (1 to 8) in
                                // map_top_obj_wind_flg.
                                if (app.gchr_x[app.plyIdx] != atr_old)
                                {
                                    app.map_top_obj_wind_flg = (sbyte)(no + 1);
                                }

                                // In drag mode (sys_save[KEY_DIR_14] at 1), six blocked calls in a
                                // row drop the touch target.
                                if (app.sys_save[KEY_DIR_14] == 1 && app.gchr_x[app.plyIdx] == atr_old && app.gchr_y[app.plyIdx] == atr_xxx)
                                {//移動なし
                                    app.ply_next_move_not_cnt++;
                                    if (app.ply_next_move_not_cnt > 5)
                                    {
                                        ply_next_pos_init(app);
                                        app.ply_next_move_not_cnt = 0;
                                    }
                                }
                                else
                                {
                                    app.ply_next_move_not_cnt = 0;
                                }


                                // With no event from the stop check (scr_move_flg 0), and with the
                                // player not blown unless doing action 11, a look-ahead runs from
                                // the object position. The probe speed is twice the step, or three
                                // times for directions 6 and 7; talk_chk mode 99 returns the
                                // attribute index ahead, and the speed is then restored.
                                if (app.scr_move_flg == 0)
                                {
                                    if (app.ply_fal_flg != 2 || app.ply_act_flg == 11)
                                    {
                                        spd_bk = app.gchr_spd[app.plyIdx];
                                        pos_x_bk = app.gchr_x[app.plyIdx];
                                        app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];
                                        pos_y_bk = app.gchr_y[app.plyIdx];
                                        app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];
                                        hit_muki = no;
                                        switch (app.move_add_muki)
                                        {
                                            case 3:
                                                hit_spd = app.gchr_spd[app.plyIdx] = (short)((60 / cel_move_cnt) * 2);
                                                break;
                                            case 6:
                                            case 7:
                                                hit_spd = app.gchr_spd[app.plyIdx] = (short)((60 / cel_move_cnt) * 3);
                                                break;
                                            default:
                                                hit_spd = app.gchr_spd[app.plyIdx] = (short)((60 / cel_move_cnt) * 2);
                                                break;
                                        }
                                        np_x = talk_chk(app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], (sbyte)hit_muki, 99);
                                        app.gchr_spd[app.plyIdx] = (short)spd_bk;
                                        if (np_x >= 0)
                                        {
                                            // Pushing into an attribute up to atrWlk[3] holds the
                                            // player in place while ply_hit_mv_cnt counts to
                                            // hit_wait. After that, gctrl_gchr_move is called with
                                            // twice hit_spd, a one-step turn count and
                                            // move_masu_flg at 1. hit_wait is 1 while now_mov_flg
                                            // is positive, otherwise 6 or 7 by japan; 10 is added
                                            // when spc_key_info is non-zero, and the sum is
                                            // doubled, so 7 gives 14 calls and 17 gives 34.
                                            if (app.atrWlk[3] > 0 && np_x <= app.atrWlk[3])
                                            {
                                                if (app.now_mov_flg > 0)
                                                {
                                                    if (japan) hit_wait = 1;
                                                    else hit_wait = 1;
                                                }
                                                else
                                                {
                                                    if (japan) hit_wait = 6;
                                                    else hit_wait = 7;
                                                }
                                                if (0 != spc_key_info(app))
                                                {
                                                    hit_wait += 10;
                                                }
                                                app.gchr_x[app.plyIdx] = (short)atr_old;
                                                app.gchr_y[app.plyIdx] = (short)atr_xxx;
                                                app.ply_fmov_x[app.plyIdx] = atr_old << 16;
                                                app.ply_fmov_y[app.plyIdx] = atr_xxx << 16;
                                                hit_wait *= 2;
                                                if (app.ply_hit_mv_cnt < hit_wait)
                                                {
                                                    app.ply_hit_mv_cnt += 1;
                                                    // Past KEY_DIR_SC_UP pushes, with srnd(app) &
                                                    // KEY_DIR_1 at 0, an active special key goes through
                                                    // spc_key_set mode 4. Otherwise, past 6 pushes,
                                                    // spc_key_chk runs. In either case, if the special
                                                    // key ends, 10 is taken off the count, which does
                                                    // not go below 0.
                                                    if (app.ply_hit_mv_cnt > KEY_DIR_SC_UP && 0 == (srnd(app) & KEY_DIR_1))
                                                    {
                                                        if (0 != spc_key_info(app))
                                                        {
                                                            spc_key_set(app, 0, 0, 4);
                                                            if (0 == spc_key_info(app))
                                                            {
                                                                app.ply_hit_mv_cnt -= 10;
                                                            }
                                                            if (app.ply_hit_mv_cnt < 0)
                                                            {
                                                                app.ply_hit_mv_cnt = 0;
                                                            }
                                                        }
                                                    }
                                                    else if (app.ply_hit_mv_cnt > 6 && 0 != spc_key_info(app))
                                                    {
                                                        spc_key_chk(app);
                                                        if (0 == spc_key_info(app))
                                                        {
                                                            app.ply_hit_mv_cnt -= 10;
                                                        }
                                                        if (app.ply_hit_mv_cnt < 0)
                                                        {
                                                            app.ply_hit_mv_cnt = 0;
                                                        }
                                                    }
                                                    app.gchr_object_x[app.plyIdx] = (short)atr_old;
                                                    app.gchr_object_y[app.plyIdx] = (short)atr_xxx;
                                                }
                                                else
                                                {
                                                    app.gchr_object_x[app.plyIdx] = (short)atr_old;
                                                    app.gchr_object_y[app.plyIdx] = (short)atr_xxx;
                                                    masu_flg_bk = app.move_masu_flg;
                                                    app.move_masu_flg = 1;
                                                    chk = gctrl_gchr_move(app, app.plyIdx, (sbyte)hit_muki, (short)(hit_spd * 2), 0, 60 / cel_move_cnt, 1);
                                                    app.move_masu_flg = masu_flg_bk;
                                                    app.ply_hit_mv_cnt = 0;
                                                }
                                            }
                                            else if (app.atrWlk[5] > 0 && np_x <= app.atrWlk[5])
                                            {
                                                // An attribute up to atrWlk[5] starts special keys
                                                // with the held move keys and KEY_ALL_WORK_IDX
                                                // divided by the step, unless spc_key_on is set or
                                                // spike_chk holds. The position is then put back to
                                                // where gctrl_gchr_move left it.
                                                if (app.spc_key_on == 0 && !spike_chk(app))
                                                {
                                                    spc_key_set(app, app.joy & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
                                                }
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)pos_x_bk;
                                                app.gchr_y[app.plyIdx] = (short)pos_y_bk;
                                            }
                                            else
                                            {
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)pos_x_bk;
                                                app.gchr_y[app.plyIdx] = (short)pos_y_bk;
                                            }
                                        }
                                        else
                                        {
                                            // With nothing ahead, the post-move position is
                                            // restored and mini_map_wait is set.
                                            app.ply_hit_mv_cnt = 0;
                                            app.gchr_x[app.plyIdx] = (short)pos_x_bk;
                                            app.gchr_y[app.plyIdx] = (short)pos_y_bk;
                                            app.mini_map_wait = KEY_DIR_2;
                                        }
                                    }
                                    else
                                    {
                                        // While the player is blown and not doing action 11, the
                                        // probe is skipped and the push count reset.
                                        app.ply_hit_mv_cnt = 0;
                                    }
                                }
                                else
                                {
                                    // After an event contact the probe is skipped, and
                                    // mini_map_wait is set only if the player moved.
                                    app.ply_hit_mv_cnt = 0;
                                    if (app.gchr_x[app.plyIdx] != atr_old || app.gchr_y[app.plyIdx] != atr_xxx)
                                    {
                                        app.mini_map_wait = KEY_DIR_2;
                                    }
                                }
                            }
                            else
                            {
                                app.ply_hit_mv_cnt = 0;
                            }

                            // When scr_hensu[3700] has bits 2 and 128, the partner makes the same
                            // move with the same speed and turn count.
                            if ((app.scr_hensu[3700] & 2) != 0 && (app.scr_hensu[3700] & 128) != 0)
                            {
                                gctrl_gchr_move(app, app.ply_sub_num, (sbyte)no, (short)move_spd, 0, turn_num, 1);
                            }
                        }
                        else
                        {
                            cntPlayMoveStop = 0;
                        }

                        // ply_nor_skill_button counts down to 0: for player 0 only while
                        // ply_nor_skill is 0, and for any other player always.
                        if ((app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && app.plyIdx == 0) || (app.ply_nor_skill_button != 0 && app.plyIdx != 0))
                        {
                            if (app.ply_nor_skill_button > 0)
                            {
                                app.ply_nor_skill_button -= 1;
                            }
                        }
                    }
                }
            }


            // The in-step branch sets magTrg, the action branch reads it on the next decision
            // call, and it is cleared here.
            app.magTrg = 0;

            // Floor damage is armed only when the player rests exactly on the object position,
            // with scr_hensu[304] at 0 and no lock or message.
            if (0 == app.scr_hensu[304] && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
            {
                app.dmg_yuka_chk = 2;
            }

            // With bits 2 and 4 of scr_hensu[3700] both clear, the partner's 64|128 flags are
            // cleared. my is ply_sub_num & 1 and no is its pair, so sub 1 gives my 1 and no 0. If
            // the pair has flag 8, character my gets 64|128 and copies the pair's facing; sliding
            // also sets the partner's flags.
            if ((app.scr_hensu[3700] & 6) == 0)
            {
                app.gchr_flg[app.ply_sub_num] &= ~(64 | 128);
                my = app.ply_sub_num & 1;
                no = my + 1 & 1;
                if ((app.gchr_flg[no] & 8) != 0)
                {
                    app.gchr_flg[my] |= 64 | 128;
                    app.gchr_muki[my] = app.gchr_muki[no];
                }

                if (app.ply_srp_cnt > 0 || 0 != no_buffer1)
                {
                    app.gchr_flg[app.ply_sub_num] |= (64 | 128);
                }
            }
        }
		#endregion

		#region move_up

		else
        {
            //	移動力で分割したコマンド中の処理

            if (0 == town_in_flg_bk && 0 != app.player_walk_end_flg && 0 != (app.joyTrg & _KEY_DIR_SELECT))
            {
                // During a step, a select trigger is kept in magTrg when town_in_flg_bk is 0 and
                // the player is walking.
                app.magTrg = 1;
            }

            // A non-zero chr_ind_spd moves the partner in chr_ind_muki for one step of that
            // length.
            if (0 != app.chr_ind_spd)
            {
                gctrl_gchr_move(app, app.ply_sub_num, app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd, 1);
            }

            // While riding, the ship button is refreshed on every in-step call.
            if (app.scr_flg[KEY_DIR_23] != 0)
            {
                ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
            }
        }
		#endregion

		#region other

		// Trap contact: trap_chr_hit_chk looks for a trap at the player's spot using
		// scr_hensu[260]. A trap index different from scr_hensu[3536] starts script KEY_DIR_31
		// once and is recorded. Touching no trap stores -1, so re-entering a trap fires it again.
		if( false==Scr_lock_chk(app)/*スクリプト処理を止める*/ && 0==app.scr_msg_wait && app.map_trap_menu_flg==0 ){
			//罠のキャラへの影響

			trap_idx=trap_chr_hit_chk( app, app.scr_hensu[260], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );
			if( 0<=trap_idx ){
				if( app.scr_hensu[3536]!=trap_idx ){
					app.scr_hensu[3]=KEY_DIR_31;
					app.scr_hensu[0]=1;
					app.scr_hensu[3536]=(short)trap_idx;
					
					// scr_hensu[3537] gives the trap state: 0 when trap_stat_get returns 0, 2 when
					// the low 15 bits of scr_hensu[3538 + index] are all set (0x7fff or 0xffff),
					// and 1 otherwise, for example 0x0100.
					if(trap_stat_get(app,trap_idx)==0 ){
						app.scr_hensu[3537]=0;
					}else{
						if( (app.scr_hensu[3538+trap_idx]&0x7fff)!=0x7fff ){
							app.scr_hensu[3537]=1;
						}else{
							app.scr_hensu[3537]=2;
						}
					}
					
					app.dmg_yuka_chk=0; 	// 一マス一回だけに限定
				}
			}else{
				app.scr_hensu[3536]=-1;
			}
		}

		#endregion

        // no_buffer0 is set only when the step continued without a key, so ply_srp_cnt counts down
        // only on those calls.
        if (0 != no_buffer0 && app.ply_srp_cnt > 0)
        {
            app.ply_srp_cnt -= 1;
        }

        // Damage floor, run when dmg_yuka_chk was set on this call and not cleared by a trap, and
        // no dialog or trap menu is open. Row ev of map_dmg_ptn_tbl holds the lowest and highest
        // damaging pattern in columns 0 and 1, and column 2 holds the value passed to
        // map_ptn_no_get. An ev of -1, or -1 in column 0, skips the check.
        if (0 != app.dmg_yuka_chk && 0 == app.map_trap_menu_flg && 0 == app.heal_auto_pha && 0 == app.world_map_ret_flg)
        {
            /*	足元ダメージ	*/
            ok = 0;
            map_x = map_y = 0;
            ev = gctrl_map_png_idx_get(app);
            px = -1;
            if (ev != -1 && map_dmg_ptn_tbl[ev, 0] != -1)//ダメージ床
            {
                // Samples four points: i % 2 adds KEY_DIR_15 to the x offset and i / 2 adds
                // KEY_DIR_6 to the y offset, so i from 0 to 3 covers both columns and both rows.
                // The first point on a damaging pattern wins, and its 60-unit cell is kept.
                for (i = 0; i < 4; i++)
                {
                    px = map_ptn_no_get(app, app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + i % 2 * KEY_DIR_15, app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + i / 2 * KEY_DIR_6, map_dmg_ptn_tbl[ev, 2]);
                    if (px >= map_dmg_ptn_tbl[ev, 0] && px <= map_dmg_ptn_tbl[ev, 1])
                    {
                        ok = 1;
                        map_x = (app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + i % 2 * KEY_DIR_15) / 60;
                        map_y = (app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + i / 2 * KEY_DIR_6) / 60;
                        break;
                    }
                }
            }

            if (ok != 0)
            {
                // Damage is dealt once per cell. The first hit calls party_dmg, and if that
                // reports damage, it plays a sound and an effect and remembers the pattern and
                // cell. Later calls deal no damage while any sample point lies in that cell; once
                // none does, the memory is cleared and the next check can deal damage again.
                if (-1 == app.yuka_dam_ptn)
                {
                    if (0 != party_dmg(app, -1, KEY_DIR_1))    //マップダメージ
                    {
                        snd_req_sub(app, KEY_DIR_1, 1);
                        efe_set(app, 1, 1, 1, 2, 0);
                        app.yuka_dam_ptn = (short)px;
                        app.yuka_dam_posx = (short)map_x;
                        app.yuka_dam_posy = (short)map_y;
                    }
                }
                else
                {
                    ok = 0;
                    for (idx = 0; idx < 4; idx++)
                    {
                        if (app.yuka_dam_posx == (app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + idx % 2 * KEY_DIR_15) / 60
                                 && app.yuka_dam_posy == (app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + idx / 2 * KEY_DIR_6) / 60)
                        {
                            ok = 1;
                            break;
                        }
                    }
                    // None of the four points is still in the remembered cell, so the memory is
                    // dropped.
                    if (0 == ok)
                    {
                        app.yuka_dam_posx = -1;// clear. (player moved to other place)
                        app.yuka_dam_posy = -1;
                        app.yuka_dam_ptn = -1;
                    }
                }
            }
            else
            {
                // Standing off any damaging pattern clears the memory as well.
                app.yuka_dam_ptn = -1;
                app.yuka_dam_posx = -1;
                app.yuka_dam_posy = -1;
            }
            app.dmg_yuka_chk = 0;
        }
        // Returns 10 when the lead was switched on this call, otherwise 0.
        return mov_idx;
    }
}
