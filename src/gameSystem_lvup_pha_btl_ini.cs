/*
 * Handles level-up bookkeeping and the setup steps of a battle. Small checks scan per-party arrays
 * on the shared GameLib object: level-up animation counters, acquired-skill tables and queued
 * actions. exp_dat_set and magic_lv_up_chk spend points stored in the scr_hensu array, carry the
 * remainder from one level to the next, and return how many levels were gained. Each pha_* method
 * releases or reloads resources, draws the loading screen and ends by writing the next phase value
 * into app.gamPha. That value selects which step runs next.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public partial class gameSystem : MonoBehaviour {

    /// <summary>
    /// Scans a fixed 4000 entries, so btl_tag_set_tbl must hold at least that many. Returns 1 at
    /// the first entry equal to tag, otherwise 0.
    /// </summary>
    int tag_sel_chk(gameSystem.GameLib app,int tag) {//控え選択タグのチェック
        int a;
        int num = 0;
        for(a=0 ;a<4000;a++) {
            if(app.btl_tag_set_tbl[a] == tag) {
                num=1;
                break;
            }
        }
        return num;
    }
    /// <summary>
    /// When time is -1, returns 1 if any battle player still has a positive value in any of the
    /// four lvup_ani or lvup_cnt rows. For any other time, only row 0 of lvup_ani is compared, and
    /// only for an exact match.
    /// </summary>
    int party_lvup_ani_end_chk(gameSystem.GameLib app,int time) {//LVUP菓子が終了したかをチェック
        int a;
        int num = 0;
        for(a=0 ;a<app.btl_ply_max;a++) {
            if(time == -1) {
                if(app.lvup_ani[0][a]>0 || app.lvup_cnt[0][a]>0 || app.lvup_ani[1][a]>0 || app.lvup_cnt[1][a]>0 ||
                   app.lvup_ani[2][a]>0 || app.lvup_cnt[2][a]>0 || app.lvup_ani[3][a]>0 || app.lvup_cnt[3][a]>0) {
                    num = 1;
                    break;
                }
            }else {
                if(app.lvup_ani[0][a] == time) {
                    num = 1;
                    break;
                }
            }
        }
        return num;
    }
    /// <summary>
    /// Mode 0 returns 1 as soon as any player's now_get_skill_max count is nonzero. Other modes
    /// count the players whose get_skill_tbl_idx has reached that count. For example, with three
    /// players of whom two have reached it, the result is 2.
    /// </summary>
    int party_skill_get_chk(gameSystem.GameLib app,int mode) {//スキルをゲットしているかチェック
        int a;
        int num = 0;
        if (mode==0) {
            for (a=0;a<app.btl_ply_max;a++) {
                if(now_get_skill_max(app,a)!=0) {
                    num = 1;
                    break;
                }
            }
        }else {
            for (a=0;a<app.btl_ply_max;a++) {
                if(app.get_skill_tbl_idx[a]>=now_get_skill_max(app,a)) {
                    num++;
                }
            }
        }
        return num;
    }
    /// <summary>
    /// Clears every request slot. Integer slots become -1, position slots become the zero vector
    /// and rotation slots become Quaternion.identity.
    /// </summary>
    void mov_rol_req_reset(gameSystem.GameLib app) {//カメラ移動、ロールリクエストリセット1
        int a;
        int b;
        for (a=0;a<KEY_DIR_16;a++) {
            for (b=0;b<6;b++) {
                app.btl_chr_trans_req[a,b] = -1;
            }
            for (b=0;b<2;b++) {
                app.btl_chr_trans_reqf[a,b].x = 0f;
                app.btl_chr_trans_reqf[a,b].y = 0f;
                app.btl_chr_trans_reqf[a,b].z = 0f;
            }
        }
        for (a=0;a<KEY_DIR_16;a++) {
            for (b=0;b<4;b++) {
                app.btl_chr_rotate_req[a,b] = -1;
            }
            for (b=0;b<2;b++) {
                app.btl_chr_rotate_reqf[a,b] = Quaternion.identity;
            }
        }
    }
    /// <summary>
    /// Column 0 holds a snapshot of btl_act_que_tbl, which keep_act_tbl_chk compares against.
    /// Column 1 is a per-entry counter of calls made while the entry differed, and is zeroed here.
    /// </summary>
    void act_tbl_copy(gameSystem.GameLib app) {//行動テーブルのコピーを取る
        int a;

        for(a=0;a<KEY_DIR_SC_UP;a++) {
            app.keep_act_que_tbl[a,0] = app.btl_act_que_tbl[a];
            app.keep_act_que_tbl[a,1] = 0;
        }
    }
    int keep_act_tbl_chk(gameSystem.GameLib app,int mode) {//行動テーブルの選択を保持かを確認
        int a;
        int num;
        // In auto mode the snapshot is retaken on every call, so this call never reports a
        // difference.
        if(app.btl_auto_flg == true) {
            act_tbl_copy(app);
            return 0;
        }
        // Returns 1 if any entry differs from its snapshot. In mode 1 each differing entry's
        // counter rises once per call, and the counter is not reset if the entry matches again.
        // When it reaches 6, the current value becomes the snapshot: an entry that stays changed
        // for six mode-1 calls is adopted on the sixth.
        for(a=0,num=0;a<KEY_DIR_SC_UP;a++) {
            if(app.keep_act_que_tbl[a,0] != app.btl_act_que_tbl[a]) {
                num = 1;
                if(mode == 1) {
                    app.keep_act_que_tbl[a,1]++;
                    if(app.keep_act_que_tbl[a,1] >= 6) {
                        app.keep_act_que_tbl[a,0] = app.btl_act_que_tbl[a];
                        app.keep_act_que_tbl[a,1] = 0;
                    }
                }
            }
        }
        return num;
    }
    /// <summary>
    /// Returns the first index whose snapshot equals dat. When nothing matches, the result is
    /// KEY_DIR_SC_UP, one past the last valid index.
    /// </summary>
    int keep_act_tbl_idx_get(gameSystem.GameLib app,int dat) {//行動テーブルのカーソル位置を取る
        int a;
        for(a=0;a<KEY_DIR_SC_UP;a++) {
            if(app.keep_act_que_tbl[a,0] == dat) {
                break;
            }
        }
        return a;
    }
    /// <summary>
    /// Mode 0 uses a fixed cap of 99. Other modes read the cap from scr_hensu at
    /// 840+chr+(mode-1)*8; for example, chr 2 in mode 2 reads index 850. Returns 1 when lv is at or
    /// above the cap.
    /// </summary>
    int lv_up_cap_chk(gameSystem.GameLib app,int chr,int lv,int mode) {//LVUP上限値かを確認
        int res = 0;
        if(mode == 0) {
            if(lv >= 99) {
                res = 1;
            }
        }else {
            if(app.scr_hensu[840+chr+((mode-1)*8)] <= lv) {
                res = 1;
            }
        }
        return res;
    }
    /// <summary>
    /// Returns pow as given.
    /// </summary>
    int bskill_pw_get(gameSystem.GameLib app,int chr,int skl_idx,int pow,int mode) {//武器スキルの効果値を取る
        return pow;
    }
    void bskill_exp_add(gameSystem.GameLib app,int idx,int skl_idx) {//武器スキルの経験値アップ
    }
    /// <summary>
    /// idx is a party slot and chr is the character stored for it at scr_hensu[269+idx]. The loop
    /// walks the skill range for that character's weapon type. Each skill whose column-6
    /// requirement is at most the stored value at 738+chr plus one gets its bit set in the
    /// character's bit field. Only a skill whose bit was clear is handled, so nothing is recorded
    /// twice. In mode 0 the skill number a+1 is also appended to btl_get_skill at position
    /// now_get_skill_max. It is dropped once KEY_DIR_16 entries are filled.
    /// </summary>
    void bskill_master_chk(gameSystem.GameLib app,int idx,int mode) {//新しく武器スキルはゲットしているかチェック
        int a;
        int num;
        int chr = app.scr_hensu[269+idx];
        int type = get_wep_type(app,chr,0);
        for(a=skl_start_tbl[5+type];a<skl_start_tbl[5+type]+skl_max_tbl[5+type];a++) {
            if(app.scr_hensu[738+chr]+1 >= skill_data_tbl[a][6]) {
                if(sint_bit_get(app,app.scr_hensu,602+(chr*KEY_DIR_1),KEY_DIR_1,a+1)==0) {
                    sint_bit_set(app,app.scr_hensu,602+(chr*KEY_DIR_1),KEY_DIR_1,a+1,1);
                    if(mode == 0) {
                        num = now_get_skill_max(app,idx);
                        if(num < KEY_DIR_16) {
                            app.btl_get_skill[idx][num] = (short)(a+1);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Points are stored at 426+chr+h_zoku*8 and the level at 896+chr+h_zoku*8. cnt is the number
    /// of levels already gained, and the stored level is never changed here. For example, with
    /// level 5, cnt 0, 30 points and thresholds 10, 15 and 20 at indices 5, 6 and 7: 30 becomes 20
    /// with cnt 1, then 5 with cnt 2, and 5 &lt; 20 stops the loop, returning 2.
    /// </summary>
    int magic_lv_up_chk(gameSystem.GameLib app,int chr,int h_zoku,int cnt,int mode) {//魔法レベルが上がるかチェック
        for(;;) {
            if(app.scr_hensu[426+chr+(h_zoku*8)]>=ply_next_skill_lv[app.scr_hensu[896+chr+(h_zoku*8)]+cnt]) {
                // When the next level would reach 99 or the cap from lv_up_cap_chk, the points are
                // zeroed rather than spent, so leftovers cannot build up at the ceiling.
                if(app.scr_hensu[896+chr+(h_zoku*8)]+cnt+1 >= 99 || lv_up_cap_chk(app,chr,app.scr_hensu[896+chr+(h_zoku*8)]+cnt+1,mode) != 0) {
                    app.scr_hensu[426+chr+(h_zoku*8)] = 0;
                    break;
                }
                app.scr_hensu[426+chr+(h_zoku*8)] -= ply_next_skill_lv[app.scr_hensu[896+chr+(h_zoku*8)]+cnt];
                cnt++;
                // Rechecks the ceiling after a gain, so a level that lands on the cap discards its
                // leftover points immediately.
                if(app.scr_hensu[896+chr+(h_zoku*8)]+cnt+1 >= 99 || lv_up_cap_chk(app,chr,app.scr_hensu[896+chr+(h_zoku*8)]+cnt+1,mode) != 0) {
                    app.scr_hensu[426+chr+(h_zoku*8)] = 0;
                    break;
                }
            }else {
                break;
            }
        }
        return cnt;
    }
    void skl_point_dat_set(gameSystem.GameLib app,int idx,int num) {//スキルポイントをセットする
    }
    /// <summary>
    /// Slot 11 always uses character 5, and other slots look up their character at 269+i. num is
    /// subtracted from the remaining-to-next-level counter at 746+a*2. While that counter is at or
    /// below zero, the next requirement is added back, so the overflow carries on. For example, 50
    /// remaining and num 120 gives -70; adding a requirement of 100 leaves 30, one level. Returns
    /// the levels gained.
    /// </summary>
    int exp_dat_set(gameSystem.GameLib app,int i,int num) {//EXP処理
        int a;
        int lv_up = 0;
        int max_lv = 0;
        if(i == 11) {
            a = 5;
        }else {
            a = app.scr_hensu[269+i];
        }
        // Nothing is applied when the sint_get2 value is not positive or when bit 0x80000 of
        // btl_chr_flg is set for the slot.
        if(sint_get2(app,app.scr_hensu,394+a,1115+a)>0 && (app.btl_chr_flg[i]&0x80000) == 0) {
            sint_add(app,app.scr_hensu,746+(a*2),-num);
            while(sint_get(app,app.scr_hensu,746+(a*2))<=0) {
                int lv;
                // Slot 11 raises the stored level at once. Other slots only add to lvup_cnt[0][i]
                // and compare stored level plus pending count, leaving the stored level unchanged
                // here.
                if(i == 11) {
                    if(app.scr_hensu[738+a]>=98) {
                        sint_set(app,app.scr_hensu,746+(a*2),0);
                        break;
                    }
                    app.scr_hensu[738+a]++;
                    if(app.scr_hensu[738+a]<98) {
                        sint_add(app,app.scr_hensu,746+(a*2),ply_next_lv[app.scr_hensu[738+a]]);
                    }else {
                        // Only reached when the level has just become 98, because the check above
                        // stops at 98. (98-99)/100 truncates to 0 in C#, so entry 0 of
                        // ply_next_lv2 is used. The clamp keeps any other result inside the table.
                        lv = ((app.scr_hensu[738+a]-99)/100);
                        if( lv<0) {
                            lv = 0;
                        }else if(lv >= ply_next_lv2.Length ) {
                            lv = ply_next_lv2.Length-1;
                        }
                        sint_add(app,app.scr_hensu,746+(a*2),ply_next_lv2[lv]);
                    }
                    lv_up++;
                }else {
                    if(app.scr_hensu[738+a]+app.lvup_cnt[0][i]>=98) {
                        sint_set(app,app.scr_hensu,746+(a*2),0);
                        break;
                    }
                    app.lvup_cnt[0][i]++;
                    if(app.scr_hensu[738+a]+app.lvup_cnt[0][i]<98) {
                        sint_add(app,app.scr_hensu,746+(a*2),ply_next_lv[app.scr_hensu[738+a]+app.lvup_cnt[0][i]]);
                    }else {
                        lv = (((app.scr_hensu[738+a]+app.lvup_cnt[0][i]-99)/100));
                        if( lv<0) {
                            lv = 0;
                        }else if(lv >= ply_next_lv2.Length ) {
                            lv = ply_next_lv2.Length-1;
                        }
                        sint_add(app,app.scr_hensu,746+(a*2),ply_next_lv2[lv]);
                    }
                    lv_up++;
                }
            }
            // The running total at 808+a*2 is capped at 999999999.
            sint_add(app,app.scr_hensu,808+(a*2),num);
            if(sint_get(app,app.scr_hensu,808+(a*2))>999999999) {
                sint_set(app,app.scr_hensu,808+(a*2),999999999);
            }
        }
        return lv_up;
    }
    void magic_master_chk(gameSystem.GameLib app,int idx,int h_zoku) {//新しく魔法をゲットしているかをチェック
    }
    void get_skill_tbl_clear(gameSystem.GameLib app) {//ゲットしたスキルテーブルをクリア
        int i,j;
        // Clears four slots regardless of btl_ply_max.
        for(i=0;i<4;i++) {
            app.get_skill_tbl_idx[i] = 0;
            for(j=0;j<KEY_DIR_16;j++) {
                app.btl_get_skill[i][j] = 0;
            }
        }
    }
    /// <summary>
    /// Frees map-side images and textures, requests a resource unload and shows the loading screen.
    /// It then collects garbage twice with a finalizer wait in between, so objects released by
    /// finalizers are reclaimed in the second pass. Finally it resizes the loaded character objects
    /// to sys_save[KEY_DIR_29].
    /// </summary>
    void pha_btl_ini(gameSystem.GameLib app) {
        btl_chr_obj_layer_reset();
        GSYS.route_ctrl_init(1);
        ply_next_pos_init(app);
        shared_data.sys_window_flg |= KEY_DIR_18;
        shared_data.key_spr_not_draw = 1;
        btl_retry_data_init(app);
        ctl_img_free(app);
        map_chr_img_free(app);
        keep_read_tex_name_reset();
        image_delete(app,11);
        image_delete(app,KEY_DIR_MOVE);
        image_delete(app,KEY_DIR_25);
        image_delete(app,KEY_DIR_30);
        menu_bup_sub_img_del(app);
        app_image_delate(app);
        app.map_op_del_flg = true;
        GSYS.res_unload_req_flg = 1;
        // The old zoom is saved only when it differs from 1, so a saved value is not replaced by 1
        // if this runs again.
        if(layer_zoom[1] != 1) {
            app.bk_layer_zoom = layer_zoom[1];
            layer_zoom[1] = 1f;
        }
        draw_now_loading(app,app.sysTim,icade_col_par_get());
        app.gamPha = KEY_DIR_MOVE;
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        int i;
        // def_chr_obj_num tracks how many character objects are loaded. For example, with 4 loaded
        // and 2 wanted, objects 2 and 3 are deleted. With 6 wanted, "cha/cha04" and "cha/cha05"
        // are loaded and given animations.
        if(app.def_chr_obj_num > app.sys_save[KEY_DIR_29]) {
            for(i=app.sys_save[KEY_DIR_29];i<app.def_chr_obj_num;i++) {
                deleteGameObjectRec(0+i);
            }
        }else if(app.def_chr_obj_num < app.sys_save[KEY_DIR_29]) {
            for(i=app.def_chr_obj_num;i<app.sys_save[KEY_DIR_29];i++) {
                GSYS.fbx_data_read(0+i,"cha/cha0"+i);
                btl_animation_gobj_set(i);
            }
        }
        app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
    }
    void pha_btl_retry_ini(gameSystem.GameLib app) {
        int i;
        app.jidou_muki = -1;
        // A zero in scr_hensu[261] is replaced by 2; other values are kept.
        if(app.scr_hensu[261] == 0) {
            app.scr_hensu[261] = 2;
        }
        app.scr_flg[59] = 0;
        app.snow_btl_map_flg = false;
        app.btl_pause_flg = 0;
        app.gamPha = KEY_DIR_19;
        app.sftKeyChg = 0;
        app.ply_stat_draw_flg = 1;
        // On a retry the battle images and voices stay loaded; they are released only for a fresh
        // battle.
        if(app.btl_retry_flg == 0) {
            btl_chr_img_init(app);
            btl_voi_all_release();
        }
        draw_now_loading(app,app.sysTim,icade_col_par_get());
        for(i=0;i<6;i++) {
            // Only slots below the loaded count with a live object are reset. Each has its
            // animations stopped, its transform returned to the origin and deletion requested.
            // Animation culling becomes BasedOnRenderers, so Unity stops evaluating the animation
            // while its renderers are not visible.
            if(i < app.sys_save[KEY_DIR_29] && GSYS.cobj_data_obj[0+i] != null) {
                chr_btl_animation_all_stop(app,i,-1);
                GSYS.cobj_data_obj[0+i].transform.rotation = Quaternion.identity;
                GSYS.cobj_data_obj[0+i].transform.position = new Vector3(0,0,0);
                g3d_del_req(GSYS.cobj_data_obj[0+i]);
                GSYS.cobj_data_obj[0+i].GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
            }
        }
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }
    void pha_btl_ini_map(gameSystem.GameLib app) {
        int idx;
        app.sftKeyChg2 = 0;
        if(app.btl_retry_flg != 0) {
            app.sftKeyChg2 = 0;
        }
        idx = 1;
        // A forced field in scr_btl_field is used once: it takes layout 0 and is reset to -1.
        // Otherwise the background comes from the map value in scr_hensu[299], and a layout is
        // picked at random with srnd modulo the list length.
        if(app.scr_btl_field < 0) {
            if(app.scr_hensu[299] == 2 || app.scr_hensu[299] == 9 || app.scr_hensu[299] == KEY_DIR_3 || app.scr_hensu[299] == KEY_DIR_6 || app.scr_hensu[299] == KEY_DIR_8 || app.scr_hensu[299] == KEY_DIR_19) {
                int cnt;
                int idx2;
                int blen;
                // Map coordinates are divided by 60 to get the tile under the player. The low 16
                // bits of that tile are matched against the ranges in world_ptn_btl_btbg_tbl; for
                // example, x 185 gives column 3.
                int x = app.gchr_x[app.plyIdx]/60;
                int y = app.gchr_y[app.plyIdx]/60;
                idx2 = app.map_data_put[x][y]&0xffff;
                if(app.scr_flg[KEY_DIR_23] == 1) {
                    idx = 9;
                }else {
                    blen = world_ptn_btl_btbg_tbl.Length;
                    for(cnt=0;cnt<blen;cnt++) {
                        if(idx2 >= world_ptn_btl_btbg_tbl[cnt][0] && idx2 <= world_ptn_btl_btbg_tbl[cnt][1]) {
                            idx = world_ptn_btl_btbg_tbl[cnt][2];
                            break;
                        }
                    }
                    // No range matched, so background 1 is used.
                    if(cnt == blen) {
                        idx = 1;
                    }
                }
                app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[idx][srnd(app)%bt_map_kousei_dat_sub[idx].Length];
            }else {
                idx = btl_map_num_set(app,app.scr_hensu[299]-1);
                // If btl_map_num_set chose the map's default background, the per-map layout list
                // is used; otherwise the layout comes from the general list for the chosen
                // background.
                if(idx != btl_btbg_tbl[app.scr_hensu[299]-1]) {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[idx][srnd(app)%bt_map_kousei_dat_sub[idx].Length];
                }else {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub2[app.scr_hensu[299]-1][srnd(app)%bt_map_kousei_dat_sub2[app.scr_hensu[299]-1].Length];
                }
            }
        }else {
            idx = 0+app.scr_btl_field;
            app.scr_btl_field = -1;
            app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[idx][0];
        }
        app.keep_btl_field = (short)idx;
        if(app.btl_retry_flg == 0) {
            btl_chr_img_init(app);
            btl_voi_all_release();
            // A nonzero tougijyou_next_flg skips reloading the map and shadow images for this one
            // battle, and is cleared just below.
            if(app.tougijyou_next_flg == 0) {
                btl_map_png_set(app,idx);
                image_ptn_set_name_png(app,"set",60,sys07_ptn,404,KEY_DIR_10,KEY_ALL_WORK_IDX);//影読み込み
            }
        }
        app.tougijyou_next_flg = 0;
        app.gamPha = KEY_DIR_ANA_ALL3;
        draw_now_loading(app,app.sysTim,icade_col_par_get());
    }
    /// <summary>
    /// Resets the effect request values and the menu and battle state, then runs btl_init with
    /// player_max already set. It then decides btl_esc_flg and copies formation positions for each
    /// occupied slot.
    /// </summary>
    void pha_btl_ini_map2(gameSystem.GameLib app) {
        int i,j;
        req_efe_idx = 0;
        req_efe_idx2 = 0;
        req_efe_speed = 1f;
        req_efe_delay = 0f;
        req_efe_size = 1f;
        cam_shake_flg = false;
        app.now_def_cam_type = 0;
        app.mnuFlg = 0;
        app.selMnu = 0;
        app.selBtl = 0;
        app.map_rewrite_flg = 1;
        app.gamPha = KEY_DIR_20;
        app.btl_pha = 0;
        app.joy_wait = 2;
        app.btl_mst_max = 0;
        app.efe_draw_flg = 0;
        app.worpWalk = 0;
        app.player_max = (sbyte)player_num_get(app);
        app.btl_jinkei_type = 0;
        btl_init(app);
        app.trap_btl_flg = false;
        // trap_btl_set_flg is consumed, so a trap battle applies only to the next battle set up.
        if(app.trap_btl_set_flg == true) {
            app.trap_btl_flg = true;
            app.trap_btl_set_flg = false;
        }
        app.btl_esc_flg = false;
        // The flag is set when scr_hensu[276] is 0, or when scr_hensu[277] is anything other than
        // 0, 2 or 11. If neither holds, it is also set when scr_hensu[317] appears in
        // eve_btl_esc_tbl.
        if(app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2 && app.scr_hensu[277] != 11)) {
            app.btl_esc_flg = true;
        }
        if(app.btl_esc_flg == false) {
            for(i=0;i<eve_btl_esc_tbl.Length;i++) {
                if(eve_btl_esc_tbl[i]==app.scr_hensu[317]) {
                    app.btl_esc_flg = true;
                    break;
                }
            }
        }
        // Positions come from the btl_chr_pos_dat_sub row for the current party size. Slots with a
        // negative character number keep their previous values.
        for(i=0;i<app.player_max;i++) {
            if(app.scr_hensu[269+i] >= 0) {
                for(j=0;j<6;j++) {
                    app.btl_chr_pos_dat[i,j] = btl_chr_pos_dat_sub[app.player_max-1][i][j];
                }
            }
        }
        app.btl_short_cut_num = 0;
        app.btl_chr_lv_ave = 0;
        app.btl_emy_max_lv = 0;
        app.emy_iwa_num = 0;
        app.emy_takara_num = 0;
        // gamPha holds KEY_DIR_20 while btl_init runs and leaves this method as 75.
        app.gamPha = 75;
        app.ply_fbx_load_idx = 0;
        draw_now_loading(app,app.sysTim,icade_col_par_get());
    }
}
