/*
 * Battle-screen helpers for the partial gameSystem class, all working on state held in the GameLib
 * passed in. que_tbl_move_chk lowers each living fighter's countdown in btl_act_que_time_cnt by a
 * speed built from its agility until one reaches zero. que_tbl_reset then sorts the living
 * fighters into btl_act_que_tbl by countdown, so slot 0 is the next to act. The attack, skill and
 * item setters read that slot, mark the actor in btl_chr_flg and set btl_com_dat, btl_effect and
 * btl_pha to 4. que_tbl_move_draw places each fighter's icon along a bar at a distance
 * proportional to its countdown, act_time_ini staggers the starting countdowns, and
 * btl_chr_img_init releases the images, objects and effects the battle created.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Releases what a battle loaded: images, game objects, textures, animation requests and effect
    /// objects. Every effect slot is set to null after it is destroyed, so later null checks treat
    /// it as empty.
    /// </summary>
    private void btl_chr_img_init(GameLib app)
    {
        // These six images are released only when tougijyou_next_flg is 0; otherwise they stay
        // loaded.
        if (app.tougijyou_next_flg == 0)
        {
            image_delete(app, KEY_DIR_3);
            image_delete(app, KEY_DIR_4);
            image_delete(app, KEY_DIR_18);
            image_delete(app, 7);
            image_delete(app, KEY_DIR_23);
            image_delete(app, 60);
        }
        
        // The four images from KEY_DIR_9 are the slots that btl_chr_img_set hands out, and they
        // are always released.
        int i = 0;
        while (i < 4)
        {
            image_delete(app, (KEY_DIR_9 + i));
            i++;
        }
        
        // Marks all four slots free (-1) to match the images just released, because
        // btl_chr_img_set treats any negative entry as an empty slot.
        i = 0;
        while (i < 4)
        {
            app.mst_img_tbl[i] = -1;
            i++;
        }
        
        i = 0;
        // Objects 0 to 5 are removed only from index sys_save[KEY_DIR_29] upward; for example, a
        // value of 3 deletes 3, 4 and 5 and keeps 0 to 2. The i < 5 block clears five per-index
        // groups: three object ranges with a stride of 6, and four texture ranges.
        while (i < 6)
        {
            if (i >= app.sys_save[KEY_DIR_29])
            {
                deleteGameObjectRec(0 + i);
            }
            if (i < 5)
            {
                deleteGameObjectRec(KEY_DIR_1 + i);
                deleteGameObjectRec(KEY_DIR_7 + i * 6);
                deleteGameObjectRec(KEY_DIR_8 + i * 6);
                deleteGameObjectRec(KEY_DIR_9 + i * 6);
                // These objects, and those at 0x42 to 0x44 below, are deleted only when
                // shadow_use_flg is false.
                if (!app.shadow_use_flg)
                {
                    deleteGameObjectRec(KEY_DIR_ANA_ALL3 + i);
                }
                deleteTexRec(0x64 + i);
                deleteTexRec(0x72 + i);
                deleteTexRec(0x77 + i);
                deleteTexRec(0x7c + i);
            }
            i++;
        }
        
        deleteGameObjectRec(8);
        if (!app.shadow_use_flg)
        {
            deleteGameObjectRec(0x42);
            deleteGameObjectRec(0x43);
            deleteGameObjectRec(0x44);
        }
        
        // The four objects from 9 and the textures from 0x6c are cleared only when
        // btl_short_cut_num is below KEY_DIR_2.
        if (app.btl_short_cut_num < KEY_DIR_2)
        {
            i = 0;
            while (i < 4)
            {
                deleteGameObjectRec(9 + i);
                if (!app.shadow_use_flg)
                {
                    deleteGameObjectRec(0x3c + i);
                }
                else if (app.scr_hensu[0x13d] != 999 && app.scr_hensu[0x13d] != 999 && app.scr_hensu[0x13d] != 999)
                {
                    deleteGameObjectRec(0x3c + i);
                }
                deleteTexRec(0x6c + i);
                i++;
            }
        }
        
        deleteGameObjectRec(KEY_DIR_29);
        
        // Clears all 0x18 (24) animation request entries.
        i = 0;
        while (i < 0x18)
        {
            app.btl_obj_ani_req[i] = null;
            i++;
        }
        
        i = 0;
        while (i < 8)
        {
            if (app.btl_efe_obj_id_tag[i] != null)
            {
                GameObject.Destroy(app.btl_efe_obj_id_tag[i]);
                app.btl_efe_obj_id_tag[i] = null;
            }
            i++;
        }
        
        i = 0;
        while (i < 8)
        {
            if (app.btl_efe_obj_id[i] != null)
            {
                GameObject.Destroy(app.btl_efe_obj_id[i]);
                app.btl_efe_obj_id[i] = null;
            }
            if (app.btl_efe_obj_id_ijou[i] != null)
            {
                GameObject.Destroy(app.btl_efe_obj_id_ijou[i]);
                app.btl_efe_obj_id_ijou[i] = null;
            }
            if (app.limit_efe_obj_id[i] != null)
            {
                GameObject.Destroy(app.limit_efe_obj_id[i]);
                app.limit_efe_obj_id[i] = null;
            }
            i++;
        }
        
        i = 0;
        while (i < 4)
        {
            if (app.btl_efe_obj_id_emy[i] != null)
            {
                GameObject.Destroy(app.btl_efe_obj_id_emy[i]);
                app.btl_efe_obj_id_emy[i] = null;
            }
            i++;
        }
        
        // Finishes by resetting the scale of gobj2d_tbl[1] to 1 on each axis.
        keep_read_tex_name_reset();
        gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Returns the image number for img_no. A negative img_no always gives KEY_DIR_3. Otherwise,
    /// with pal_flg at 0, a slot already holding img_no is reused; if there is none, the first free
    /// slot is claimed. For example, with mst_img_tbl {12,-1,-1,-1}, img_no 12 gives KEY_DIR_9, and
    /// img_no 20 is stored in slot 1 and gives KEY_DIR_9 + 1. When all four slots are taken, the
    /// result is -1.
    /// </summary>
    private short btl_chr_img_set(GameLib app, int img_no, int pal_flg, int idx)
    {
        int i;
        int cnt;
        short reg_no;

        reg_no = -1;

        if (img_no < 0)
        {
            reg_no = KEY_DIR_3;
        }
        else
        {
            if (pal_flg == 0)
            {
                for (i = 0; i < 4; i = i + 1)
                {
                    if (app.mst_img_tbl[i] == img_no)
                    {
                        break;
                    }
                }
            }
            else
            {
                // A nonzero pal_flg skips the reuse search, so a free slot is always claimed.
                i = 4;
            }

            cnt = 4;

            if (i < cnt)
            {
                reg_no = (short)(KEY_DIR_9 + i + pal_flg * 4);
            }
            else
            {
                for (i = 0; i < 4; i = i + 1)
                {
                    if (app.mst_img_tbl[i] < 0)
                    {
                        break;
                    }
                }

                if (i < 4)
                {
                    app.mst_img_tbl[i] = (short)img_no;
                    // Zeroes the four-value all_ptn record for the claimed slot; slot 1, for
                    // example, clears entries 2296 to 2299 ((573 + 1) * 4 onward).
                    app.all_ptn[(573 + i * 1) * 4 + 0] = 0;
                    app.all_ptn[(573 + i * 1) * 4 + 1] = 0;
                    app.all_ptn[(573 + i * 1) * 4 + 2] = 0;
                    app.all_ptn[(573 + i * 1) * 4 + 3] = 0;

                    reg_no = (short)(KEY_DIR_9 + i);
                }
            }
        }

        return reg_no;
    }

    /// <summary>
    /// Sets up a normal attack for the fighter in queue slot 0, which must hold a valid fighter
    /// index because it indexes btl_chr_flg and scr_hensu.
    /// </summary>
    private void btl_attack_dat_set(GameLib app)
    {
        int work1, work2;
        work1 = work2 = -1;
        int work = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

        if (app.scr_hensu[514 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] >= 100) work1 = (int)item_dat_tbl[(int)app.scr_hensu[514 + work]][1];

        app.skillIdxSta = 0;
        app.btlaniTime = (app.startbtlaniTime = (sbyte)KEY_DIR_1);
        // The wait of 5 and the KEY_DIR_1 animation time apply only when btl_auto_flg_chg_chk_flg
        // and btl_auto_flg are false and sys_save[KEY_DIR_8] is 1. Otherwise the animation time
        // drops to 3, there is no wait, and atk_auto_flg is set.
        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg)
        {
            app.atk_btl_wait = 5;
        }
        else
        {
            app.btlaniTime = 3;
            app.atk_btl_wait = 0;
            app.atk_auto_flg = true;
        }

        app.selBtl = 3;
        app.btl_com_dat = 1;
        app.btl_effect = KEY_DIR_SC_DN;
        app.btl_pha = 4;
        
        // Bit 2 marks the actor as attacking. Skill use sets bit 4 and item use sets bit 268435456
        // (0x10000000) in the same field.
        app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 2;
        
        ply_charge(app, (int)app.btl_act_que_tbl[0], 2);
    }

    /// <summary>
    /// Sets up a skill for the fighter in queue slot 0. The have_item_list entry at s_idx is used
    /// as the skill index for k_skl_idx, skillIdxSta and btl_chr_skill, and tag is stored as the
    /// skill's target.
    /// </summary>
    private void btl_skill_use_dat_set(GameLib app, int s_idx, int tag)
    {
        app.btl_com_dat = 2;
        app.k_skl_idx = (int)app.have_item_list[s_idx];
        app.skillIdxSta = (int)app.have_item_list[s_idx];
        // Bit 4 is what que_tbl_move_draw tests to draw marker 151 over queued fighters other than
        // slot 0.
        app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 4;
        app.btl_chr_skill[(int)app.btl_act_que_tbl[0]] = (short)app.k_skl_idx;
        app.btl_moji_flg |= 0x800;
        app.btlaniTime = KEY_DIR_SC_UP;
        app.moji_time = 0xb;
        app.btl_chr_skill_tag[(int)app.btl_act_que_tbl[0]] = (sbyte)tag;
        app.btl_effect = KEY_DIR_10;
        app.btl_pha = 4;

        int work = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

        // When column 4 of the skill's data is not 10, a particle named "efe_wait" plus the
        // fighter's scr_hensu[269 + actor] value is created at the actor's position and stored in
        // btl_efe_obj_id, where btl_chr_img_init later destroys it. Otherwise only
        // non_pos_reset_flg is set.
        if (skill_data_tbl[app.skillIdxSta][4] - 10 != 0)
        {
            string obj_nam = string.Format("efe_wait{0}", work);
            efe_pos_set(app, (int)app.btl_act_que_tbl[0], 1);
            efe_particle_set(5, (float)app.efe_pos[0] / 100f, (float)app.efe_pos[1] / 100f, (float)app.efe_pos[2] / 100f, 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), obj_nam);
            // GameObject.Find matches by name and returns null when no active object has that
            // name, which leaves the slot empty.
            app.btl_efe_obj_id[work] = GameObject.Find(obj_nam);
        }
        else
        {
            app.non_pos_reset_flg = true;
        }
    }

    /// <summary>
    /// Appends to have_item_list each id from the list at scr_hensu[1303], whose length is
    /// scr_hensu[1302], when the id is below no_max and item_dat_tbl[id][2] lies between efe_min
    /// and efe_max inclusive. The count is not reset here, so matches go after any entries already
    /// counted.
    /// </summary>
    private void btl_item_list_set(GameLib app, int no_max, int efe_min, int efe_max)
    {
        for (int i = 0; i < (int)app.scr_hensu[1302]; i++)
        {
            if (app.scr_hensu[1303 + i] < no_max && item_dat_tbl[(int)app.scr_hensu[1303 + i]][2] >= efe_min && item_dat_tbl[(int)app.scr_hensu[1303 + i]][2] <= efe_max)
            {
                short[] have_item_list = app.have_item_list;
                short list_idx;
                // list_idx takes the old count and the count grows by one, so with a count of 2
                // the id is written at index 2 and the count becomes 3.
                app.have_item_list_max = (short)((list_idx = app.have_item_list_max) + 1);
                have_item_list[(int)list_idx] = app.scr_hensu[1303 + i];
            }
        }
    }

    /// <summary>
    /// Draws the turn-order bar. Each fighter's icon sits at x = home_x_i + icon_x + 11, where
    /// icon_x = W * countdown / icon_siz, capped at W, and W = 419 + screen_ofx - 44. For example,
    /// W 375, icon_siz 3000 and a countdown of 1500 give icon_x 187, so x = 294. Players are drawn
    /// above the bar at enemy_x_i - 15 and enemies below it at enemy_x_i + 5; the names enemy_x_i
    /// and enemy_y_i hold y and x values.
    /// </summary>
    private void que_tbl_move_draw(GameLib app)
    {
        int icon_x;
        int ptn_w0;
        int ptn_w1;

        int home_x_i;
        int enemy_x_i;
        int enemy_y_i;

        int k;

        int j;
        int m;
        int n = 0;
        int tsu_tim_st_wk;
        int ptn_w2;
        int icon_siz;
        int[] wac_ptn = new int[]
        {
            0x8f,
            0x90,
            0x91,
            0x92,
            0x11d
        };

        Color col_wk;

        tsu_tim_st_wk = app.btl_start_mov_wait * 7;

        home_x_i = 96;
        enemy_x_i = 117 - screen_ofy + 4;
        enemy_y_i = 430;

        // req_col2 is saved and put back, so the setColor(0) call leaves it as it was.
        col_wk = req_col2;
        setColor(0);
        req_col2 = col_wk;
        draw_ptn_sub(app, 313, 90, 117 - screen_ofy + 4, 100, 100, 0);
        
        // The two 237-wide gradients sit side by side at x 96 and 333 (96 + 237) and differ only
        // in their eighth argument, 100 against 0.
        fillRectGradationRGB(96, 117 - screen_ofy + 4, 237, 14, 0xff0000, 0xff0000, 100, 100, 1);
        fillRectGradationRGB(333, 117 - screen_ofy + 4, 237, 14, 0xff0000, 0xff0000, 100, 0, 1);

        ptn_w0 = get_ptn_width(app, 0x190);
        ptn_w1 = get_ptn_width(app, 0x191);
        ptn_w2 = get_ptn_width(app, 0x192);
        icon_x = enemy_y_i - (ptn_w0 + ptn_w1);

        // Slot 0 is swapped for turn_through_chr or active_copy_chr while drawing, so the j != 0
        // tests treat that fighter as current. The old value kept in n is written back after the
        // loop.
        if (app.turn_through_chr != -1)
        {
            n = (int)app.btl_act_que_tbl[0];
            app.btl_act_que_tbl[0] = app.turn_through_chr;
        }
        else if (app.active_copy_chr != -1)
        {
            n = (int)app.btl_act_que_tbl[0];
            app.btl_act_que_tbl[0] = app.active_copy_chr;
        }

        // icon_siz is the countdown that maps to the full bar width; act_time_ini's modes 2 and 3
        // use the same product.
        icon_siz = app.btl_act_stn_time * KEY_DIR_ANA_ALL;
        // Draws from the back of the queue to the front, so the fighters due sooner are drawn last
        // and appear on top.
        j = app.btl_chr_max - 1;
        while (j >= 0)
        {
            // Skips entries that are not valid fighter indexes and fighters with no HP left.
            if (app.btl_act_que_tbl[j] < app.btl_chr_max && app.btl_chr_hp[(int)app.btl_act_que_tbl[j]] > 0)
            {
                icon_x = (419 + screen_ofx - 0x2c) * (int)app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[j]] / icon_siz;
                if (icon_x > 419 + screen_ofx - 0x2c)
                {
                    icon_x = 419 + screen_ofx - 0x2c;
                }

                if (app.btl_act_que_tbl[j] < app.btl_ply_max)
                {
                    // wac_ptn has five entries, so the player's scr_hensu[269 + index] value must
                    // be 0 to 4.
                    draw_ptn(app, wac_ptn[(int)app.scr_hensu[269 + (int)app.btl_act_que_tbl[j]]], home_x_i + icon_x + 11, enemy_x_i - 15);
                    if ((app.btl_chr_flg[(int)app.btl_act_que_tbl[j]] & 4) != 0 && j != 0)
                    {
                        draw_ptn(app, 151, home_x_i + icon_x + 11 - 1, enemy_x_i - 15 - 1 + 4);
                    }
                }
                else
                {
                    m = 100;
                    // A nonzero btl_mst_zoku value v selects frame 0x93 + v - 1; zero selects
                    // 0x95.
                    if ((int)app.btl_mst_zoku[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max] != 0)
                    {
                        draw_ptn(app, 0x93 + (int)app.btl_mst_zoku[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max] - 1, home_x_i + icon_x + 11, enemy_x_i + 1 + 4);
                    }
                    else
                    {
                        draw_ptn(app, 0x95, home_x_i + icon_x + 11, enemy_x_i + 1 + 4);
                    }
                    
                    // Enemies with btl_emy_no from 999 to 1004 and nonzero btl_chr_agl use the
                    // next icon in mon_icon_tbl. Those with bit 8 set in monster_dat_tbl column
                    // KEY_DIR_7 use pattern 168, drawn 4 px further right and 1 px higher.
                    if (app.btl_emy_no[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max] >= 999 && app.btl_emy_no[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max] < 1005 && (int)app.btl_chr_agl[(int)app.btl_act_que_tbl[j]] != 0)
                    {
                        draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[(int)app.btl_act_que_tbl[j]]] + 1, home_x_i + icon_x + 11 + 6, enemy_x_i + 1 + 3 + 4, m, m, 0);
                    }
                    else if ((app.monster_dat_tbl[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max][KEY_DIR_7] & 8) != 0)
                    {
                        draw_ptn_sub(app, 168, home_x_i + icon_x + 11 + 10, enemy_x_i + 1 + 2 + 4, m, m, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[(int)app.btl_act_que_tbl[j]]], home_x_i + icon_x + 11 + 6, enemy_x_i + 1 + 3 + 4, m, m, 0);
                    }
                    if ((app.btl_chr_flg[(int)app.btl_act_que_tbl[j]] & 4) != 0 && j != 0)
                    {
                        draw_ptn(app, 151, home_x_i + icon_x + 11 - 1, enemy_x_i + 1 - 1 + 4);
                    }
                }
            }
            j--;
        }

        if (app.turn_through_chr != -1 || app.active_copy_chr != -1)
        {
            app.btl_act_que_tbl[0] = (short)n;
        }

        // In phase 2, while an enemy is chosen in com_set_selUse and the actor has no pending
        // skill, a preview icon for that enemy is drawn. Frame 152 blinks on it: sysTim % 12 < 6
        // shows it for 6 ticks out of every 12.
        if (app.btl_pha == 2 && app.com_set_selUse != -1 && (app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0)
        {
            icon_x = (419 + screen_ofx - 44) * (int)app.btl_act_que_time_cnt[app.com_set_selUse + (int)app.btl_ply_max] / icon_siz;
            if (icon_x > 419 + screen_ofx - 44)
            {
                icon_x = 419 + screen_ofx - 44;
            }
            m = 100;
            if ((int)app.btl_mst_zoku[app.com_set_selUse] != 0)
            {
                draw_ptn(app, 147 + (int)app.btl_mst_zoku[app.com_set_selUse] - 1, home_x_i + icon_x + 11, enemy_x_i + 1 + 4);
            }
            else
            {
                draw_ptn(app, 149, home_x_i + icon_x + 11, enemy_x_i + 1 + 4);
            }
            
            if (app.btl_emy_no[app.com_set_selUse] >= 999 && app.btl_emy_no[app.com_set_selUse] < 1005 && (int)app.btl_chr_agl[app.com_set_selUse + (int)app.btl_ply_max] != 0)
            {
                draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[app.com_set_selUse + (int)app.btl_ply_max]] + 1, home_x_i + icon_x + 11 + 6, enemy_x_i + 1 + 3 + 4, m, m, 0);
            }
            else
            {
                draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[app.com_set_selUse + (int)app.btl_ply_max]], home_x_i + icon_x + 11 + 6, enemy_x_i + 1 + 3 + 4, m, m, 0);
            }
            if (app.sysTim % 12 < 6)
            {
                draw_ptn(app, 152, home_x_i + icon_x + 11 - 1, enemy_x_i + 1 - 1 + 4);
            }
        }
        else if (app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == 4)
        {
            if (app.turn_through_chr != -1)
            {
                n = (int)app.btl_act_que_tbl[0];
                app.btl_act_que_tbl[0] = app.turn_through_chr;
            }
            else if (app.active_copy_chr != -1)
            {
                n = (int)app.btl_act_que_tbl[0];
                app.btl_act_que_tbl[0] = app.active_copy_chr;
            }

            if (app.Attack_Target != -1)
            {
                // Scans only the first btl_chr_max - btl_chr_death queue entries.
                j = app.btl_chr_max - (int)app.btl_chr_death - 1;
                while (j >= 0)
                {
                    k = 0;
                    // Linear search of all 4000 btl_tag_set_tbl entries; k reaching 4000 means the
                    // fighter is not a target.
                    while (k < 4000)
                    {
                        if (app.btl_act_que_tbl[j] == (int)app.btl_tag_set_tbl[k])
                        {
                            break;
                        }
                        k++;
                    }
                    if (k < 4000)
                    {
                        icon_x = (419 + screen_ofx - 0x2c) * (int)app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[j]] / icon_siz;
                        if (icon_x > 419 + screen_ofx - 0x2c)
                        {
                            icon_x = 419 + screen_ofx - 0x2c;
                        }
                        
                        if (app.btl_act_que_tbl[j] < app.btl_ply_max)
                        {
                            draw_ptn(app, wac_ptn[(int)app.scr_hensu[269 + (int)app.btl_act_que_tbl[j]]], home_x_i + icon_x + 11, enemy_x_i - 15);
                            if (app.sysTim % 12 < 6)
                            {
                                draw_ptn(app, 152, home_x_i + icon_x + 11 - 1, enemy_x_i - 15 - 1);
                            }
                        }
                        else
                        {
                            m = 100;
                            if ((int)app.btl_mst_zoku[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max] != 0)
                            {
                                draw_ptn(app, 147 + (int)app.btl_mst_zoku[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max] - 1, home_x_i + icon_x + 11, enemy_x_i + 1 + 4);
                            }
                            else
                            {
                                draw_ptn(app, 149, home_x_i + icon_x + 11, enemy_x_i + 1 + 4);
                            }
                            
                            if (app.btl_emy_no[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max] >= 999 && app.btl_emy_no[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max] < 1005 && (int)app.btl_chr_agl[(int)app.btl_act_que_tbl[j]] != 0)
                            {
                                draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[(int)app.btl_act_que_tbl[j]]] + 1, home_x_i + icon_x + 11 + 6, enemy_x_i + 1 + 3 + 4, m, m, 0);
                            }
                            else if ((app.monster_dat_tbl[(int)app.btl_act_que_tbl[j] - (int)app.btl_ply_max][KEY_DIR_7] & 8) != 0)
                            {
                                draw_ptn_sub(app, 168, home_x_i + icon_x + 11 + 6, enemy_x_i + 1 + 3 + 4, m, m, 0);
                            }
                            else
                            {
                                draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[(int)app.btl_act_que_tbl[j]]], home_x_i + icon_x + 11 + 6, enemy_x_i + 1 + 3 + 4, m, m, 0);
                            }
                            if (app.sysTim % 12 < 6)
                            {
                                draw_ptn(app, 152, home_x_i + icon_x + 11 - 1, enemy_x_i + 1 - 1 + 4);
                            }
                        }
                    }
                    j--;
                }
            }

            if (app.turn_through_chr != -1 || app.active_copy_chr != -1)
            {
                app.btl_act_que_tbl[0] = (short)n;
            }
        }
    }

    /// <summary>
    /// Advances battle time until some fighter can act. It does nothing while act_chr_flg or
    /// kakure_end_flg is set, and act_chr_flg being set is what stops later calls.
    /// </summary>
    private void que_tbl_move_chk(GameLib app)
    {
        int i;

        int work;
        int loop_cnt;

        bool zero_flg = false;
        if (!app.act_chr_flg && !app.kakure_end_flg)
        {
            loop_cnt = 0;
            while (true)
            {
                // The countdowns are lowered only when no living fighter is already at zero. The
                // check runs again afterwards so that a fighter reaching zero sets act_chr_flg.
                zero_flg = act_que_time_cnt_zero_chk(app);
                if (!zero_flg)
                {
                    i = 0;
                    while (i < app.btl_chr_max)
                    {
                        // Fighters with bit 0x1000000 set in btl_chr_flg keep their countdown.
                        if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x1000000) == 0)
                        {
                            // The speed is agility plus agl2, plus agility times the summed
                            // percentage bonuses, plus hinshi_param_get. For example, agility 50,
                            // agl2 0, bonuses 20 and 0, and hinshi 0 give 50 + 10 = 60.
                            work = (int)(app.btl_chr_agl[i] + app.btl_chr_agl2[i] + app.btl_chr_agl[i] * ((int)app.btl_chr_add_agl[i] + (int)app.btl_chr_add_agl2[i]) / 100 + hinshi_param_get(app, i, (int)app.btl_chr_agl[i]));
                            // Bit 0x20000000 adds 60% (60 becomes 96); failing that, bit
                            // 0x08000000 doubles the speed (60 becomes 120). leader_kouka 8 adds
                            // 15% for enemies only, and the top bit of btl_chr_flg2 doubles again
                            // on top of the rest.
                            if ((app.btl_chr_flg[i] & 536870912) != 0)
                            {
                                work += work * 60 / 100;
                            }
                            else if ((app.btl_chr_flg[i] & 134217728) != 0)
                            {
                                work += work;
                            }
                            if (app.leader_kouka == 8 && i >= app.btl_ply_max)
                            {
                                work += work * 15 / 100;
                            }
                            if ((app.btl_chr_flg2[i] & int.MinValue) != 0)
                            {
                                work += work;
                            }
                            app.btl_act_que_time_cnt[i] = (short)(app.btl_act_que_time_cnt[i] - (short)work);
                            // Countdowns never go below zero; zero means ready to act.
                            if (app.btl_act_que_time_cnt[i] <= 0)
                            {
                                app.btl_act_que_time_cnt[i] = 0;
                            }
                        }
                        i++;
                    }
                    act_que_time_cnt_zero_chk(app);
                }

                que_tbl_reset(app);
                // Stops once a fighter can act, or when btl_auto_flg is false, so manual battles
                // advance one step per call. Auto battles repeat, and after 201 passes without a
                // ready fighter act_chr_flg is forced on.
                if (app.act_chr_flg || zero_flg || !app.btl_auto_flg)
                {
                    break;
                }
                loop_cnt++;
                if (loop_cnt > 200)
                {
                    app.act_chr_flg = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Finds the first living fighter in index order whose countdown is at or below zero, clamps it
    /// to 0, re-sorts the queue, sets act_chr_flg and returns true. Only that one fighter is
    /// handled per call; false means nobody is ready.
    /// </summary>
    private bool act_que_time_cnt_zero_chk(GameLib app)
    {
        int i;
        bool result = false;
        for (i = 0; i < app.btl_chr_max; i++)
        {
            if (app.btl_chr_hp[i] > 0 && app.btl_act_que_time_cnt[i] <= 0)
            {
                app.btl_act_que_time_cnt[i] = 0;
                que_tbl_reset(app);
                app.act_chr_flg = true;
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Insertion-sorts the living fighters into btl_act_que_tbl by ascending countdown, so slot 0
    /// is the next to act. It returns with the queue unchanged when scr_btl_wait_idx is not -1 and
    /// btl_tut_flg is nonzero.
    /// </summary>
    private void que_tbl_reset(GameLib app)
    {
        if (app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0) return;

        int i;
        int j;
        int cnt = 1;

        // If no fighter has HP left, slot 0 stays -1. Entries past the living count keep their old
        // values, which is why que_tbl_move_draw checks HP again.
        app.btl_act_que_tbl[0] = -1;
        
        for (i = 0; i < app.btl_chr_max; i++)
        {
            if (app.btl_chr_hp[i] > 0)
            {
                if (app.btl_act_que_tbl[0] == -1)
                {
                    app.btl_act_que_tbl[0] = (short)i;
                }
                else
                {
                    for (j = cnt - 1; j >= 0; j--)
                    {
                        // An equal countdown stops the shift, so ties keep index order. For
                        // example, countdowns 300, 100 and 300 for fighters 0, 1 and 2 give the
                        // queue [1, 0, 2].
                        if ((int)app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[j]] == (int)app.btl_act_que_time_cnt[i])
                        {
                            break;
                        }
                        if ((int)app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[j]] > (int)app.btl_act_que_time_cnt[i])
                        {
                            app.btl_act_que_tbl[j + 1] = app.btl_act_que_tbl[j];
                        }
                        else
                        {
                            break;
                        }
                    }
                    app.btl_act_que_tbl[j + 1] = (short)i;
                    cnt++;
                }
            }
        }
    }

    /// <summary>
    /// Staggers the starting countdowns. cnt starts at the larger side count minus one and changes
    /// by one per fighter in queue order.
    /// </summary>
    private void act_time_ini(GameLib app, int mode, int add_rnd = 0)
    {
        int i;
        int cnt = (int)app.btl_ply_max;
        if (app.btl_ply_max < app.btl_emy_max)
        {
            cnt = (int)app.btl_emy_max;
        }
        cnt--;
        
        if (mode == 0)
        {
            for (i = 0; i < (int)app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] < app.btl_ply_max)
                {
                    // Scales by a whole percent, (W - step*cnt)*100/W, with W = 419 + screen_ofx -
                    // 44. For example, W 375, step 25 and cnt 2 give 32500/375 = 86, so a
                    // countdown of 1000 becomes 860. The first fighter in queue order gets the
                    // largest cut.
                    app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] = (short)((int)app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] * ((419 + screen_ofx - 44 - KEY_DIR_SC_DN * cnt) * 100 / (419 + screen_ofx - 44)) / 100);
                    cnt--;
                    if (add_rnd != 0)
                    {
                        // Adds KEY_DIR_6 times a value from 0 to 8 to each player's countdown.
                        app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] += (short)(KEY_DIR_6 * ((int)srnd(app) % 9));
                    }
                }
            }
        }
        else if (mode == 1)
        {
            // Mode 1 scales only the enemies, using the same percentage formula. When add_rnd is
            // set it adds 140 times a value from 1 to KEY_DIR_4.
            for (i = 0; i < (int)app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] >= app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] = (short)((int)app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] * ((419 + screen_ofx - 44 - KEY_DIR_SC_DN * cnt) * 100 / (419 + screen_ofx - 44)) / 100);
                    if (add_rnd != 0)
                    {
                        app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] += (short)(140 * ((int)srnd(app) % KEY_DIR_4 + 1));
                    }
                    cnt--;
                }
            }
        }
        else if (mode == 2)
        {
            // Mode 2 gives the players countdowns that place their icons KEY_DIR_SC_DN * cnt px
            // along the bar. que_tbl_move_draw maps a countdown c to W * c / icon_siz, and c =
            // icon_siz * step * cnt / W maps back to step * cnt. The first player in queue order
            // gets 0 and is ready at once.
            cnt = 0;
            for (i = 0; i < (int)app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] < app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] = (short)(app.btl_act_stn_time * KEY_DIR_ANA_ALL * (KEY_DIR_SC_DN * cnt) / (419 + screen_ofx - 44));
                    cnt++;
                }
            }
            // The enemies are then scaled down as in mode 0, with cnt starting at btl_emy_max - 1.
            cnt = (int)app.btl_emy_max - 1;
            for (i = 0; i < (int)app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] >= app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] = (short)((int)app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] * ((419 + screen_ofx - 44 - KEY_DIR_SC_DN * cnt) * 100 / (419 + screen_ofx - 44)) / 100);
                    cnt--;
                }
            }
        }
        else if (mode == 3)
        {
            // Mode 3 mirrors mode 2: the enemies get evenly spaced countdowns from 0, and the
            // players are scaled down with cnt starting at btl_ply_max - 1.
            cnt = 0;
            for (i = 0; i < (int)app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] >= app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] = (short)(app.btl_act_stn_time * KEY_DIR_ANA_ALL * (KEY_DIR_SC_DN * cnt) / (419 + screen_ofx - 44));
                    cnt++;
                }
            }
            cnt = (int)app.btl_ply_max - 1;
            for (i = 0; i < (int)app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] < app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] = (short)((int)app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i]] * ((419 + screen_ofx - 44 - KEY_DIR_SC_DN * cnt) * 100 / (419 + screen_ofx - 44)) / 100);
                    cnt--;
                }
            }
        }
    }

    /// <summary>
    /// Sets up item use by the fighter in queue slot 0: it spends one of the item, works out its
    /// value, sets the targets, requests effects and damage numbers, logs the item name and charges
    /// the actor.
    /// </summary>
    private void btl_item_use_dat_set(GameLib app, int i_idx, int mode, int tag)
    {
        app.btl_com_dat = 3;
        app.btl_effect = 14;
        app.btl_pha = 4;

        // btl_item_use_cnt counts uses and stops at 4.
        app.btl_item_use_cnt++;
        if (app.btl_item_use_cnt > 4)
        {
            app.btl_item_use_cnt = 4;
        }

        // scr_flg[720 + id] holds the item's stock. Reaching 0 for an id below 100 rebuilds the
        // list through have_item_list_reset.
        app.scr_flg[720 + (int)app.have_item_list[i_idx]]--;

        if (app.scr_flg[720 + (int)app.have_item_list[i_idx]] == 0 && (int)app.have_item_list[i_idx] < 100)
        {
            have_item_list_reset(app);
        }

        app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 268435456;
        app.moji_time = KEY_DIR_6;

        // Mode 0 restores the actor's alpha and colour and takes the skill index from column 4 of
        // item_effect_no_tbl. Other modes work out btl_damage_point from the effect flags in
        // column 2: bits 1 and 2 together read the hmp table, bit 1 the hp table, bit 2 the mp
        // table and bit 0x20000000 the skill gauge table. Each table is indexed by
        // item_dat_tbl[id][2] minus an offset, and the value stays -1 when no flag matches.
        if (mode == 0)
        {
            app.btl_chr_alpha[(int)app.btl_act_que_tbl[0]] = 100;
            g3d_col_set_chr(app, (int)app.btl_act_que_tbl[0], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 0], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 1], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 2], 1f, 0);
            app.skillIdxSta = (int)item_effect_no_tbl[(int)app.have_item_list[i_idx]][4];
        }
        else
        {
            app.btl_damage_point = -1;
            if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 1) != 0)
            {
                if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 2) != 0)
                {
                    app.btl_damage_point = (int)item_heal_hmp_add_tbl[1][(int)(item_dat_tbl[(int)app.have_item_list[i_idx]][2] - KEY_DIR_6)];
                }
                else
                {
                    app.btl_damage_point = (int)item_heal_hp_add_tbl[item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 1];
                }
            }
            else if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 2) != 0)
            {
                app.btl_damage_point = (int)item_heal_mp_add_tbl[item_dat_tbl[(int)app.have_item_list[i_idx]][2] - KEY_DIR_SC_UP];
            }
            else if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 536870912) != 0)
            {
                app.btl_damage_point = (int)item_skill_gage_add_tbl[item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 72];
            }
        }

        // The targets are rebuilt from tag and column 1 of item_effect_no_tbl, and their wait
        // times are set, before the first target becomes Attack_Target.
        btl_target_reset(app);
        skl_target_set(app, tag, (int)item_effect_no_tbl[(int)app.have_item_list[i_idx]][1]);
        tag_req_wait_set(app, tag);
        app.Attack_Target = (sbyte)app.btl_tag_set_tbl[0];

        int work1, work2;
        if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1)
        {
            app.btl_acm_mov_wait = KEY_DIR_18;
        }

        // For skill types 1 and 2, each of the skl_atk_num_get hits requests a damage number of -1
        // at Attack_Target, delayed by 5 per hit. The effect and lighting are requested only when
        // sys_save[KEY_DIR_8] is 1 and btl_auto_flg is false.
        if (skill_data_tbl[app.skillIdxSta][2] == 2 || skill_data_tbl[app.skillIdxSta][2] == 1)
        {
            work2 = skl_atk_num_get(app, app.skillIdxSta, (int)app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]], get_btl_chr_sp_write(app, (int)app.btl_act_que_tbl[0]), 0, (int)app.btl_act_que_tbl[0]);
            
            efe_pos_set(app, (int)app.Attack_Target, 0);
            
            for (work1 = 0; work1 < work2; work1++)
            {
                if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1)
                {
                    app.battle_efe_idx = (short)effect_request(item_effect_no_tbl[(int)app.have_item_list[i_idx]][0], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (int)(app.btl_tag_set_tbl[work1] + 1), KEY_DIR_20 + work1 * 5, btl_efe_size_get(app, app.btl_tag_set_tbl[work1]), tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), tag_pos_vec_get(app, (int)app.Attack_Target));
                }
                
                app.btl_damage_point = 1;
                app.btl_damage_point = dam_draw_req_sub(app, (int)app.Attack_Target, app.btl_damage_point * -1, KEY_DIR_21 + work1 * 5, KEY_DIR_12);
                
                if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1)
                {
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }

                // dam_draw_position cycles through 0 to 6.
                app.dam_draw_position++;
                
                if (app.dam_draw_position >= 7)
                {
                    app.dam_draw_position = 0;
                }
            }
        }
        else if (app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg)
        {
            // For other skill types, one effect is requested at each target that is not -1,
            // delayed by KEY_DIR_20 plus that target's btl_req_wait_time. battle_efe_idx keeps the
            // last request that did not return -1.
            for (work1 = 0; work1 < (int)app.tag_set_idx_max; work1++)
            {
                if (app.btl_tag_set_tbl[work1] != -1)
                {
                    // efe_pos is zeroed so that each target's position starts from zero before
                    // efe_pos_set fills it.
                    app.efe_pos[0] = 0;
                    app.efe_pos[1] = 0;
                    app.efe_pos[2] = 0;
                    efe_pos_set(app, (int)app.btl_tag_set_tbl[work1], 0);
                    work2 = effect_request(item_effect_no_tbl[(int)app.have_item_list[i_idx]][0], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (int)(app.btl_tag_set_tbl[work1] + 1), KEY_DIR_20 + (int)app.btl_req_wait_time[(int)app.btl_tag_set_tbl[work1]], btl_efe_size_get(app, app.btl_tag_set_tbl[work1]), tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), tag_pos_vec_get(app, (int)app.btl_tag_set_tbl[work1]));
                    
                    if (work2 != -1)
                    {
                        app.battle_efe_idx = (short)work2;
                    }
                    
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }
            }
            app.not_flip_cnt = 3;
        }

        btl_msg_log_set(app, item_nam_tbl[(int)app.have_item_list[i_idx]], string.Empty, -1);
        ply_charge(app, (int)app.btl_act_que_tbl[0], 2);
    }

    /// <summary>
    /// Returns 122 plus the player's scr_hensu[269 + chr_idx] value, so a value of 2 gives 124.
    /// Enemy indexes (chr_idx &gt;= btl_ply_max) return -1.
    /// </summary>
    private int get_eishou_efe(GameLib app, int chr_idx)
    {
        int result = -1;
        if (chr_idx < app.btl_ply_max)
        {
            result = 122 + (int)app.scr_hensu[269 + chr_idx];
        }
        return result;
    }
}
