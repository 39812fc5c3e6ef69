/*
 * Loads battle models and textures for party members and monsters, keeps their idle animations
 * looping, raises hit-draw flags from attack animation time, and picks an action for a party
 * member under automatic control. The loaders fill GSYS.cobj_data_obj slots (party from slot 0,
 * monsters from slot 9) and record clip types in cobj_ani_type; the animation controllers later
 * read those same slots. auto_brain_set loops until an action category in koudou survives its
 * handler. Skill, item and attack handlers share state through app fields such as Attack_Target,
 * selUse, have_item_list, bh_item_list, skillIdxSta and k_skl_idx. have_skill_list_data_get
 * filters candidate skills, and bh_item_list_sort orders them by skl_pw_data_get.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{

/// <summary>
/// idx is a battle position; scr_hensu[269+idx] gives the character number, which picks the model
/// slot (0+i) and the texture slots 100+i, 114+i, 119+i and 124+i. mode 0 with read_mode other than
/// 1 reads the FBX file. A nonzero read_mode also places and sets up the object.
/// </summary>
void btl_chr_fbx_road_idx(GameLib app, int mode, int idx, int read_mode){
    int i,j,r;
    int size = 0;
    r = idx;
    // A value of -1 marks an empty position, which skips every step here except setting the unload
    // flag at the end.
    if(app.scr_hensu[269+r] != -1){
        short n = app.scr_hensu[269+r];    //キャラクター№(1〜）
        j = n;
        i = n;
        // On a first load the model and all textures are set up. On a retry the loaded object is
        // reused, and only its motion and rotation are reset.
        if(app.btl_retry_flg == 0){
            if (read_mode != 1){
                if(mode == 0){
                    GSYS.fbx_data_read(0+i,"cha/cha0"+j);
                }
                btl_animation_gobj_set(i);
            }
            else{
                btl_animation_gobj_set(i);
            }
            // Body texture variant: p1 when scr_hensu[522+i] is 303, p2 when scr_hensu[3192+i] is
            // 350, otherwise p0. The 303 test wins if both match.
            if (app.scr_hensu[522+i] == 303){
                makeTexture_png(100+i,"cha/cha0"+j+"p1",1);
            }
            else if (app.scr_hensu[3192+i] == 350){
                makeTexture_png(100+i,"cha/cha0"+j+"p2",1);
            }
            else{
                makeTexture_png(100+i,"cha/cha0"+j+"p0",1);
            }
            // Weapon values of 100 and above index wep_tex_chg_tbl at value-100, so 103 reads
            // entry 3 for the suffix. Lower values use p0.
            if (app.scr_hensu[514+i] >= 100){
                makeTexture_png(114+i,"cha/w0"+j+"p"+wep_tex_chg_tbl[app.scr_hensu[514+i]-100],1);
            }
            else{
                makeTexture_png(114+i,"cha/w0"+j+"p0",1);
            }
            String wkstr;
            // Armor values from 260 up, except 303 (the p1 body case), map through amr_tex_chg_tbl
            // at value-260 to a two-digit name. Any other value loads the a99 texture.
            if (app.scr_hensu[522+i] >= 260 && app.scr_hensu[522+i] != 303){
                wkstr = "cha/a"+NumKeta(app,amr_tex_chg_tbl[app.scr_hensu[522+i]-260],2);
            }
            else{
                wkstr = "cha/a99";
            }
            wkstr = wkstr+"p0";
            makeTexture_png(119+i,wkstr,1);
            // Head values from 311 up, except 350, use the same amr_tex_chg_tbl with the same 260
            // offset, so 311 reads entry 51. Otherwise the h99p0 texture is used.
            if (app.scr_hensu[3192+i] >= 311 && app.scr_hensu[3192+i] != 350){
                wkstr = "cha/h"+NumKeta(app,amr_tex_chg_tbl[app.scr_hensu[3192+i]-260],2)+"p0";
            }
            else{
                wkstr = "cha/h99p0";
            }
            makeTexture_png(124+i,wkstr,1);
            GSYS.set_material(0+i,-2,0,1,mode);
            // With shadow_use_flg off, a separate shadow model cha/S is read into slot
            // KEY_DIR_ANA_ALL3+i and attached to the character through obj_parent_set with the
            // name "shadow".
            if (app.shadow_use_flg == false){
                GSYS.fbx_data_read(KEY_DIR_ANA_ALL3+i,"cha/S");
                GSYS.obj_parent_set(0+i,KEY_DIR_ANA_ALL3+i,"shadow");
            }
        }
        else{	                                    //リトライ時
            // Retry path: requests the current motion from motion_chg_chk and clears any leftover
            // rotation on the existing object.
            btl_animation_req(i,motion_chg_chk(app,r,0),0,3);
            if (GSYS.cobj_data_obj[0+i] != null){
                GSYS.cobj_data_obj[0+i].transform.rotation = Quaternion.identity;
            }
        }
        // Placement and animation setup run only for a nonzero read_mode. mode 0 does full setup;
        // other modes only reapply stored colour and motion.
        if (read_mode != 0){
            if (mode == 0){
                // Party positions (r below 4) are offset on x by btl_chr_pos[r] times -0.35. For
                // example, 2 gives -0.7. Other positions sit at x 0, and both use a uniform scale
                // of 1.495.
                if(r < 4){
                    btl_chr_pos_reset(app,r,0,app.btl_chr_pos[r]*(-0.35f),1.495f,1.495f,1.495f);
                }
                else{
                    btl_chr_pos_reset(app,r,0,0,1.495f,1.495f,1.495f);
                }
                g3d_col_set_chr(app,r,1,1,1,1,6);
                if (GSYS.cobj_data_obj[0+i] != null){
                    GSYS.cobj_data_obj[0+i].GetComponent<Animation>().playAutomatically = false;
                    // Automatic playback is disabled, and each of the first KEY_DIR_10 clips gets
                    // its layer from anime_layer_tbl at the same index.
                    for(j = 0; j < KEY_DIR_10; j++){
                        GSYS.cobj_data_obj[0+i].GetComponent<Animation>()[anime_name_tbl[j]].layer = anime_layer_tbl[j];
                    }
                }
                // Positions 4 and above are passed to g3d_del_req and animate only while visible.
                // Party positions get alpha 1 and always animate.
                if(r >= 4){
                    if (GSYS.cobj_data_obj[0+i] != null){
                        g3d_del_req(GSYS.cobj_data_obj[0+i]);
                        GSYS.cobj_data_obj[0+i].GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
                    }
                }
                else{
                    app.btl_chr_alpha_now[r] = 1;
                    // On a retry the clip type is written to cobj_ani_type before playing, so
                    // btl_chr_ani_ctrl compares against the new motion. Clip 8 is then stopped.
                    if(app.btl_retry_flg != 0){
                        cobj_ani_type[0+i] = (byte)motion_chg_chk(app,r,0);
                        if (GSYS.cobj_data_obj[0+i] != null){
                            GSYS.cobj_data_obj[0+i].GetComponent<Animation>().Play(anime_name_tbl[motion_chg_chk(app,r,0)]);
                            GSYS.cobj_data_obj[0+i].GetComponent<Animation>().Stop(anime_name_tbl[8]);
                        }
                    }
                    else{
                        btl_animation_req(i,motion_chg_chk(app,r,0),0,3);
                    }
                    if (GSYS.cobj_data_obj[0+i] != null){
                        GSYS.cobj_data_obj[0+i].GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
                        Renderer[] rs = GSYS.cobj_data_obj[0+i].GetComponentsInChildren<Renderer>();
                        size = rs.Length;
                        // r is reused here as the renderer loop counter, so code added after this
                        // loop cannot treat r as the battle position.
                        for(r = 0; r < size; r++){
                            rs[r].castShadows = false;
                            rs[r].receiveShadows = false;
                        }
                    }
                }
            }
            else{
                // Non-zero modes restore the stored per-position colour and current alpha instead
                // of resetting them to 1.
                g3d_col_set_chr(app,r,app.btl_chr_col[r,0],app.btl_chr_col[r,1],app.btl_chr_col[r,2],
                                app.btl_chr_alpha_now[r],2);
                btl_animation_req(i,motion_chg_chk(app,r,0),0,3);
            }
        }
    }
    // Set even when the position was empty, so every call asks for a resource unload.
    GSYS.res_unload_req_flg = 1;
}

/// <summary>
/// Loads monster no into slot 9+no. img_no below KEY_DIR_12 selects a normal model and texture, for
/// example 7 gives "mon/mon07". Higher numbers select boss img_no-KEY_DIR_12 with no texture call
/// here. pos -1 skips the model read, and only pos 0 or above places the object.
/// </summary>
void btl_mon_fbx_road(GameLib app, int img_no,int col,int no,int pos){
    int i;
    int up;
    int size = 0;
    // up is passed as the last argument of makeTexture_png_sub. It is 1 when no model is read (pos
    // -1) or when btl_release_tex_flg2 is set.
    if (pos == -1 || GSYS.btl_release_tex_flg2 == true){	    //2011-11-12 全滅回復不具合対応
        up = 1;
    }
    else{
        up = 0;
    }
    if (img_no < KEY_DIR_12){
        if (pos != -1){
            GSYS.fbx_data_read(9+no,"mon/mon"+string.Format("{0:D2}",img_no));
        }
        // img_no equal to KEY_DIR_10 reuses the texture of the preceding number. For example, if
        // KEY_DIR_10 were 10 it would load mon09.
        if (img_no == KEY_DIR_10){
            makeTexture_png_sub(9+no,108+no,"mon/mon"+string.Format("{0:D2}",img_no-1)+"p"+col,0,1,up);
        }
        else{
            makeTexture_png_sub(9+no,108+no,"mon/mon"+string.Format("{0:D2}",img_no)+"p"+col,0,1,up);
        }
    }
    else{
        if (pos != -1){
            GSYS.fbx_data_read(9+no,"mon/boss"+string.Format("{0:D2}",img_no-KEY_DIR_12));
        }
    }
    if (pos >= 0){
        // Starts a random clip chosen from srnd modulo KEY_DIR_16 and records type 0, so the idle
        // controller treats the monster as being in its base clip.
        M_animate2_sub(9+no,(int)(srnd(app) % KEY_DIR_16),true);
        cobj_ani_type[9+no] = 0;
        // The monster's battle index is no+btl_ply_max, because monsters follow the party in the
        // shared index space. emy_pos_get columns 0-2 give translation, columns 3-5 give rotation,
        // and btl_chr_scale gives the scale.
        M_postTranslate2(9+no,emy_pos_get(app,no+app.btl_ply_max,pos,0)
                             ,emy_pos_get(app,no+app.btl_ply_max,pos,1)
                             ,emy_pos_get(app,no+app.btl_ply_max,pos,2));
        M_postRotate2(9+no,emy_pos_get(app,no+app.btl_ply_max,pos,3)
                             ,emy_pos_get(app,no+app.btl_ply_max,pos,4)
                             ,emy_pos_get(app,no+app.btl_ply_max,pos,5));
        M_postScale(9+no,app.btl_chr_scale[no+app.btl_ply_max,0]
                            ,app.btl_chr_scale[no+app.btl_ply_max,1]
                            ,app.btl_chr_scale[no+app.btl_ply_max,2]);
        if (GSYS.cobj_data_obj[9+no] != null){
            GSYS.cobj_data_obj[9+no].GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
            Renderer[] rs = GSYS.cobj_data_obj[9+no].GetComponentsInChildren<Renderer>();
            for(size = rs.Length, i = 0; i < size; i++){
                rs[i].castShadows = false;
                rs[i].receiveShadows = false;
            }
        }
    }
}

void obj_size_set(GameLib app){
}

/// <summary>
/// Returns eani_idx unchanged, so callers use clip indexes 0, 2 and 3 of emy_anime_name_tbl
/// directly.
/// </summary>
int btl_emy_ani_idx_chk(GameLib app,int eidx,int eani_idx){
    int ret = eani_idx;
    return ret;
}

/// <summary>
/// Loops enemy idle clips in slot 9+emy_idx. Monsters without the SYS_KEY_BUTTON_ON bit in
/// monster_dat_tbl[emy_idx][KEY_DIR_7] rewind clip 0. Monsters with the bit loop clip 2 and
/// sometimes request clip 3.
/// </summary>
void btl_emy_ani_ctrl(GameLib app,int emy_idx,int type){
    if (GSYS.cobj_data_obj[9+emy_idx] != null){
        AnimationState state = GSYS.cobj_data_obj[9+emy_idx].GetComponent<Animation>()[emy_anime_name_tbl[
            btl_emy_ani_idx_chk(app,emy_idx+app.btl_ply_max,0)]];
        // A rewind happens only when the recorded type is still the base clip and playback has
        // reached the clip length, so clips started by other code are left alone.
        if (cobj_ani_type[9+emy_idx] == btl_emy_ani_idx_chk(app,emy_idx+app.btl_ply_max,0) && state.time >= state.length &&
            (app.monster_dat_tbl[emy_idx][KEY_DIR_7] & SYS_KEY_BUTTON_ON) == 0){	//2011-08-03 ドラゴンボス浮遊不具合修正
            // When scr_hensu[317] holds 999 the clip is not rewound and stays at its end.
            if (app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999){	//2013-09-09 レイドボス1500回安定対応
                state.time = 0;
            }
        }
        else if ((app.monster_dat_tbl[emy_idx][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0){	//2011-08-03 ドラゴンボス浮遊不具合修正
            state = GSYS.cobj_data_obj[9+emy_idx].GetComponent<Animation>()[emy_anime_name_tbl[
                btl_emy_ani_idx_chk(app,emy_idx+app.btl_ply_max,2)]];
            if(cobj_ani_type[9+emy_idx] == btl_emy_ani_idx_chk(app,emy_idx+app.btl_ply_max,2) && state.time >= state.length){
                state.time = 0;
                if (GSYS.cobj_data_obj[9+emy_idx].GetComponent<Animation>().IsPlaying(
                    emy_anime_name_tbl[btl_emy_ani_idx_chk(app,emy_idx+app.btl_ply_max,3)]) == false){
                    // After clip 2 wraps, and while clip 3 is not already playing, a roll of srnd
                    // modulo 100 below KEY_DIR_1 blends into clip 3 over 0.1.
                    if ((int)(srnd(app) % 100) < KEY_DIR_1){
                        btl_emy_animation_req(emy_idx,btl_emy_ani_idx_chk(app,emy_idx+app.btl_ply_max,3),0.1f,1);
                    }
                }
            }
        }
    }
}

/// <summary>
/// Calls g3d_del_req on each of the four party slots 0-3 that hold an object.
/// </summary>
void btl_chr_obj_layer_reset(){
    for(int i = 0 ; i < 0+4; i++){
        if(GSYS.cobj_data_obj[0+i] != null){
            g3d_del_req(GSYS.cobj_data_obj[0+i]);
        }
    }
}

/// <summary>
/// Returns 0 when the slot is empty, so callers comparing against thresholds see an animation that
/// has not started.
/// </summary>
float obj_ani_time_get(int obj_idx,string ani_name){
    if (GSYS.cobj_data_obj[obj_idx] != null){
        AnimationState state_wait = GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>()[ani_name];
        return state_wait.time;
    }
    return 0;
}

/// <summary>
/// Party counterpart of btl_emy_ani_ctrl. c_ani_name[mode*2] is the looping clip and [mode*2+1] the
/// alternative. btl_narabi_idx_get turns the slot into the position that motion_chg_chk expects.
/// </summary>
void btl_chr_ani_ctrl(GameLib app,int cha,int mode){
    if (GSYS.cobj_data_obj[0+cha] != null){
        AnimationState state_wait = GSYS.cobj_data_obj[0+cha].GetComponent<Animation>()[c_ani_name[mode*2]];
        int i = btl_narabi_idx_get(app,cha);
        if (cobj_ani_type[0+cha] == motion_chg_chk(app,i,0) && state_wait.time >= state_wait.length){
            state_wait.time = 0;
            // A variation is only started if it is not already playing, the srnd roll passes
            // KEY_DIR_1, and no learning message is waiting.
            if (GSYS.cobj_data_obj[0+cha].GetComponent<Animation>().IsPlaying(c_ani_name[mode*2+1]) == false &&
                (int)(srnd(app) % 100) < KEY_DIR_1 && app.learning_msg_wait == 0){
                btl_animation_req(cha,motion_chg_chk(app,i,1),0,0);
            }
        }
    }
}

// 攻撃時のダメージ表示フラグ管理
void btl_atk_snd_flg_set(GameLib app,int idx){
    // Compares the attack clip time (anime_name_tbl[10]) for the character at position idx against
    // per-character thresholds in btl_atk_snd_req_tbl. Column 0 drives atk_hit_draw_flg and column
    // 1 drives atk_hit_draw_flg2.
    int i;
    float aniTime;
    float wkDiv = 1;

    // Auto mode halves the thresholds, so a threshold of 0.8 fires at 0.4. This matches a clip
    // that reaches that point in half the time.
    if(app.btl_auto_flg){
        wkDiv = 2;
    }

    i = app.scr_hensu[269+idx];
    aniTime = obj_ani_time_get(0+i,anime_name_tbl[10]);
    // Column 1 set to -1 turns off the second flag. Both _chk flags stay true once set, so each
    // draw flag is raised at most once until something else clears them.
    if (btl_atk_snd_req_tbl[i,1] != -1 && (app.atk_hit_draw_flg_chk2 == false) && 
        aniTime >= btl_atk_snd_req_tbl[i,1]/wkDiv){
        app.atk_hit_draw_flg_chk2 = app.atk_hit_draw_flg2 = true;
    }
    if (app.atk_hit_draw_flg_chk == false && aniTime >= btl_atk_snd_req_tbl[i,0]/wkDiv){
        app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg = true;
    }
}

/// <summary>
/// Picks an action category (koudou) for the party member at chr_idx and fills the targets and
/// skill or item data. Categories 1, 2 and 3 are skill selections, 5 is an item, 0 is an attack and
/// 6 runs def_action_set. Each handler that fails sets koudou back to -1, and the fallback then
/// chooses 0 or 6 for the next pass.
/// </summary>
void auto_brain_set(GameLib app,int chr_idx){
    int i,j,k,p,q;
    int n;
    int m;
    int use_koudou = KEY_DIR_2;	// 自動で使える行動選択
    int chr_num;
    int koudou;
    bool skl_sel_flg;

    // chr_num is the character number and indexes job_brain_tbl and the scr_hensu tables. chr_idx
    // is the battle position.
    chr_num = app.scr_hensu[269+chr_idx];

    app.skillIdxSta = 0;
    app.k_skl_idx = 0;

    koudou = -1;

    btl_target_reset(app);

    i = 5;
    n = -1;
    m = -1;
    
    // 使用できるスキル属性を調べる
    use_zoku_set(app,chr_num,2);
    for(j = 0; j < app.use_zoku_max; j++){
        m = m | (1 << (app.use_zoku_tbl[j]&0x1f));
    }
    
    // Scans area slots upward from 5 for the first one where area_emy_idx_get returns something
    // other than -1. Once i passes 9, n falls back to btl_ply_max, the first enemy index.
    do{
        n = area_emy_idx_get(app,i);
        i++;
        if(i > 9){
            i = 5;
            n = app.btl_ply_max;
            break;
        }

    }while(n == -1);
    
    app.Attack_Target = target_reset(app,n,0);
    n = app.Attack_Target;

    // Every pass runs one handler. The loop ends only when a handler keeps koudou set, which means
    // the fallback's choice is carried out on the next pass.
    while(true){
    	// 行動を選択する
        bool hosei_flg = false;
        // For characters whose scr_hensu[1013+chr_num] is 0 or 6, a nonzero auto_brain_hosei_chk
        // means the last action differed from job_brain_tbl column 1. This pass then forces that
        // column-1 action and clears the counter.
        if(!app.bcombo_ply_flg){	//2011-06-09 アタックアップ+コンボ(AI戦闘ループ障害対応)
            if(app.scr_hensu[1013+chr_num] == 0 || app.scr_hensu[1013+chr_num] == 6){
                if(app.auto_brain_hosei_chk[chr_idx] > 0){
                    koudou = app.job_brain_tbl[chr_num,1];
                    app.auto_brain_hosei_chk[chr_idx] = 0;
                    if(!app.bcombo_ply_flg){	//2011-06-09 アタックアップ+コンボ(AI戦闘ループ障害対応)
                        if(koudou == 3){
                            if((app.btl_chr_flg2[chr_idx] & 0x2000000) != 0 ||	//2012-12-25 メタル系AI不具合対応
                               (app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4]*3+app.scr_hensu[KEY_DIR_5] == 5)){
                                koudou = 0;
                            }
                        }
                    }
                    if(!app.bcombo_ply_flg){	//2011-06-09 アタックアップ+コンボ(AI戦闘ループ障害対応)
                        if(koudou == 1 || koudou == 2){
                            if((app.btl_chr_flg2[chr_idx] & 0x2000000) != 0 ||	//2012-12-25 メタル系AI不具合対応
                               (app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4]*3+app.scr_hensu[KEY_DIR_5] == 5)){
                                koudou = 0;
                            }
                        }
                    }
                    hosei_flg = true;
                }
            }
        }
        // Weighted draw over seven (probability, action) pairs in job_brain_tbl. The first pair
        // whose roll passes wins, and the whole table is drawn again until an action is accepted.
        while(!hosei_flg && koudou == -1){
            for(j = 0; j < 7; j++){
                p = app.job_brain_tbl[chr_num,j*2+0];
                q = app.job_brain_tbl[chr_num,j*2+1];
                // The chance is raised by one tenth of itself, rounded up, per step of the sakusen
                // modifier. For example, p 25 with modifier 2 becomes 25+3*2=31. A p of 0 stays 0
                // because (0+9)/10 is 0.
                p = p + (p+9)/10*sakusen_num_chg_get(app,q,4,chr_idx);    //行動確率修正

                if((int)(srnd(app) % 100+1) < p){
                    koudou = q;
                    // When scr_flg[142] is 1 and scr_hensu[KEY_DIR_4]*3+scr_hensu[KEY_DIR_5]
                    // equals 5 (for example 1 and 2), categories 1, 2 and 3 are rejected and the
                    // scan moves to the next pair.
                    if(koudou == 3 && app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4]*3+app.scr_hensu[KEY_DIR_5] == 5){
                        koudou = -1;
                    }
                    else{
                        if(koudou == 1 || koudou == 2){
                            if(app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4]*3+app.scr_hensu[KEY_DIR_5] == 5){
                                koudou = -1;
                                continue;
                            }
                        }
                        break;
                    }
                }
            }
        }
        // bit 0x2000000 in btl_chr_flg2 forces a normal attack on every pass, overriding both the
        // draw and the fallback.
        if((app.btl_chr_flg2[chr_idx] & 0x2000000) != 0){	//2012-12-25 メタル系AI不具合対応
            koudou = 0;
        }
        else{
            // Characters with scr_hensu[1013+chr_num] of 4 or 10 turn any attack choice into
            // category 6.
            if(app.scr_hensu[1013+chr_num] == 4 || app.scr_hensu[1013+chr_num] == 10){
                if(koudou == 0){
                    koudou = 6;
                }
            }
        }
        if(koudou != -1){
            bool ItemDropSkipFlg = false;
            // Item indexes and list sizes are cleared on every pass, so a failed handler leaves no
            // stale list for the next one.
            app.itemIdx = app.itemIdxSta = 0;
            app.have_item_list_max = 0;
            switch(koudou){
                // Calls def_action_set, then ply_charge on the first action queue entry with 10,
                // and sets btl_pha to 5.
                case 6:
                    def_action_set(app);
                    ply_charge(app,app.btl_act_que_tbl[0],10);
                    app.btl_pha = 5;
                    break;	//2013-06-05 持久度2修正
                // Normal attack: targets are rebuilt from selUse as an enemy index
                // (selUse+btl_ply_max), then nor_atk_tag_set may replace the target.
                case 0:
                    btl_attack_dat_set(app);
                    btl_target_reset(app);
                    fast_tag_set(app,1);

	                app.Attack_Target = target_reset(app,app.selUse+app.btl_ply_max,0);
	                app.Attack_Target = (short)nor_atk_tag_set(app,app.btl_act_que_tbl[0],app.Attack_Target);
	                break;
	            // Support skills: the usable skills are listed, then filtered to types 10-11. The
	            // chain below picks a skill and target by priority.
	            case 2:
                    app.have_item_list_max = 0;
                    use_skill_list_set(app,m,chr_num,use_koudou);
                    if(app.have_item_list_max != 0){
                        have_skill_list_data_get(app,10,11);	// 効果種類が回復と補助と回復気力の数値
                        if(app.bh_item_list_max != 0){

		                    // スキルが見つからない場合の検索対応
		                    app.skillIdxSta = -1;
		                    app.k_skl_idx = -1;

                            k = -1;
                        // The priority chain runs once and exits through break. It tries, in
                        // order: a best healing skill on a heavily hurt ally, list entries 63 or
                        // 62 for any hurt ally, a status-ailment case, healing at the sakusen HP
                        // threshold, then skill_all_up_kouka_tag_chk. k stays -1 when every step
                        // fails.
                        while(true){
		                    i = hp_down_chr_get(app,KEY_DIR_16,-1);			// HP大減少
		                    if(i != -1){
		                        p = sakusen_num_chg_get(app,0,3,chr_idx);
                        		k = -1;
                                k = best_heel_skill_get(app,i,0,chr_idx);
		                        if(k != -1){
                                    app.Attack_Target = (short)i;
			                        n = app.Attack_Target;
			                        break;
				                }
		                    }

		                    i = hp_down_chr_get(app,0,-1);       	        // HP減少
		                    if(i != -1){
		                        k = have_item_list_idx_get(app,63);
					            if(k != -1){
                                    app.Attack_Target = (short)i;
                                    n = app.Attack_Target;
                                    break;
					            }
					            k = have_item_list_idx_get(app,62);
					            if(k != -1){
                                    app.Attack_Target = (short)i;
                                    n = app.Attack_Target;
                                    break;
					            }
		                    }

		                    if(stat_abnormal_chr_get(app,1) != -1){
		                        k = app.itemIdx;
                                break;
		                    }

		                    i = hp_down_chr_get(app,sakusen_num_chg_get(app,0,1,chr_idx),-1);
		                    if(i != -1){
                                k = best_heel_skill_get(app,i,0,chr_idx);
			                    if(k != -1){
                                    app.Attack_Target = (short)i;
		                            n = app.Attack_Target;
			                        break;
			                    }
		                    }

		                    i = skill_all_up_kouka_tag_chk(app,0);
		                    if(i != -1){
                                app.Attack_Target = (short)i;
		                        n = app.Attack_Target;
		                        k = app.itemIdx;
		                        break;
		                    }
                            break;
                        }
		                    // k is a list position. The skill number comes from have_item_list[k].
		                    // Success leaves through the switch break with koudou still 2,
		                    // skipping the reset below.
		                    if(k != -1){
		                        app.k_skl_idx = app.have_item_list[k];
		                        app.skillIdxSta = app.have_item_list[k];
		                        if(koudou_ply_chk(app,koudou,app.Attack_Target,chr_idx) != 0){
			                        if(!app.bcombo_ply_flg){	//2011-05-24 アタックアップ
				                        app.selUse = app.Attack_Target;
				                        btl_target_set(app,app.Attack_Target);
				                        btl_skill_use_dat_set(app,k,app.Attack_Target);
			                        }
			                        break;
		                        }
		                    }
                        }
                    }
                    // Reached only when no support skill was committed. koudou -1 sends the loop
                    // to the fallback.
                    app.k_skl_idx = 0;
                    app.skillIdxSta = 0;
                    koudou = -1;	// BUGFIX:2012-01-20 メタトローネ不具合

                    break;
                // Attack (1) uses the usable skill list. Category 3 lists with -1 and KEY_DIR_3
                // instead.
                case 1:
                case 3:
                    // 攻撃と特攻スキルの使用可能な物を装備品からリストアップ
                    app.have_item_list_max = 0;
                    if(koudou == 1){
                        use_skill_list_set(app,m,chr_num,use_koudou);
                    }
                    else{
                        use_skill_list_set(app,-1,chr_num,KEY_DIR_3);
                    }

                    if(app.have_item_list_max != 0){
                        j = 6;
                        skl_sel_flg = false;
                        // Mode 0, which picks type-11 support skills cast on the user, is chosen
                        // when scr_hensu[1013+chr_num] is 4, or when no combo is running, the
                        // counter has reached 6 or it is the first turn, escape is off, and an
                        // srnd roll is below 60. Otherwise mode 1 lists types 0-8 sorted strongest
                        // first.
                        if(!app.bcombo_ply_flg && ((app.brain_action_time[chr_idx] >= j ||	//2011-06-09 アタックアップ+コンボ(AI戦闘ループ障害対応)
           						                   app.btl_chr_turn[chr_idx] == 1) && 
           						                  (app.btl_esc_flg == false && (int)(srnd(app) % 100) < 60)) ||
	                       app.scr_hensu[1013+chr_num] == 4){	//2012-10-26 斧メタル攻撃型5設定不具合対応
                            have_skill_list_data_get_sub(app,koudou,0,chr_idx);
                			app.brain_action_time[chr_idx] = 0;
                            skl_sel_flg = true;
	                    }
	                    else{
	                        have_skill_list_data_get_sub(app,koudou,1,chr_idx);
	                    }
	                        
	                    if(app.bh_item_list_max != 0){

		                    // スキルが見つからない場合の検索対応
		                    app.k_skl_idx = -1;
		                    app.skillIdxSta = -1;
		                        
		                    // At most q candidates are tried, each with its own chance from
		                    // sakusen_num_chg_get. The last entry of the list is accepted whenever
		                    // the loop reaches it.
		                    q = sakusen_num_chg_get(app,0,2,chr_idx);
                            for(j = 0;j < q && j < app.bh_item_list_max;j++){
        		                p = sakusen_num_chg_get(app,j,0,chr_idx);
        		                if((int)(srnd(app) % 100) < p || (j == app.bh_item_list_max-1)){
        		                    // スキルの使用可能コマンドが含まれているか
        		                    app.k_skl_idx = app.have_item_list[app.bh_item_list[j]];
        		                    app.skillIdxSta = app.have_item_list[app.bh_item_list[j]];
		                            // A candidate is committed only with a valid target, a nonzero
		                            // koudou_ply_chk, and column 8 not equal to 22. Otherwise both
		                            // indexes go back to -1 and the next candidate is tried.
		                            if(app.Attack_Target != -1 && koudou_ply_chk(app,koudou,app.Attack_Target,chr_idx) != 0
		                               && skill_data_tbl[app.skillIdxSta][8] != 22){
	                                    if(!app.bcombo_ply_flg){	//2011-06-09 アタックアップ+コンボ(AI戦闘ループ障害対応)
		                                    if(!skl_sel_flg){
                                                // selUse holds an enemy-relative index here, which
                                                // is why btl_ply_max is subtracted.
                                                app.selUse = app.Attack_Target - app.btl_ply_max;
		                                    }
		                                    else{
                                                // In mode 0 the skill targets the caster itself.
                                                app.Attack_Target = (short)chr_idx;
		                                        app.selUse = app.Attack_Target;
		                                    }
		                                    btl_skill_use_dat_set(app,app.bh_item_list[j],app.Attack_Target);
                                        }
	                                    break;
		                            }
		                            app.k_skl_idx = -1;
		                            app.skillIdxSta = -1;
		                        }
		                    }
		                        
		                    // A committed skill leaves the switch with koudou kept. Otherwise the
		                    // reset below runs.
		                    if(app.skillIdxSta != -1){
		                        break;
		                    }
        		        }
        		        else{
        		            // With no candidates, scr_hensu[1013+chr_num] values other than 3 and
        		            // 9 set ItemDropSkipFlg, which makes the fallback always choose a
        		            // normal attack.
        		            if(app.scr_hensu[1013+chr_num] != 3 && app.scr_hensu[1013+chr_num] != 9){	//2012-03-20 斧メタル特効発動不具合対応
        		                ItemDropSkipFlg = true;
                            }
        		        }
                    }
                    else{
        		        if(app.scr_hensu[1013+chr_num] != 3 && app.scr_hensu[1013+chr_num] != 9){	//2012-03-20 斧メタル特効発動不具合対応
        		            ItemDropSkipFlg = true;
                        }
                    }
                    app.k_skl_idx = 0;	//2012-01-11 斧メタル特法発動不具合
                    app.skillIdxSta = 0;
           	        koudou = -1;
                    break;
                // Item use: the item list is built with 100, 1 and KEY_DIR_19, then checked in
                // priority order. The order is a heavily hurt ally, status ailments, low SP
                // (best_heel_item_get mode 1), the sakusen HP threshold, entries 11 or 12 for any
                // hurt ally, and support items.
                case 5:
                        app.have_item_list_max = 0;
	                    btl_item_list_set(app,100,1,KEY_DIR_19);	// アイテム使用の場合
	                    app.itemIdx = -1;
	                    if(app.have_item_list_max != 0){
		                    while(true){
		                        i = hp_down_chr_get(app,KEY_DIR_16,-1);
		                        if(i != -1){
		                            app.itemIdx = best_heel_item_get(app,i,0);
			                        if(app.itemIdx != -1){
                                        app.Attack_Target = (short)i;
			                            n = app.Attack_Target;
			                            break;
			                        }
		                        }

		                        if(stat_abnormal_chr_get(app,0) != -1){
		                            break;
		                        }

                		        i = sp_down_chr_get(app,KEY_DIR_ANA_ALL,-1);
                		        if(i != -1){
			                        j = best_heel_item_get(app,i,1);
			                        if(j != -1){
                                        app.Attack_Target = (short)i;
			                            n = app.Attack_Target;
			                            app.itemIdx = j;
			                            break;
			                        }
			                    }

        		                i = hp_down_chr_get(app,sakusen_num_chg_get(app,0,1,chr_idx),-1);
        		                if(i != -1){
			                        j = best_heel_item_get(app,i,0);
			                        if(j != -1){
                                        app.Attack_Target = (short)i;
			                            n = app.Attack_Target;
			                            app.itemIdx = j;
			                            break;
			                        }
			                    }

			                    i = hp_down_chr_get(app,0,-1);
			                    if(i != -1 ){
					                j = have_item_list_idx_get(app,11);         //リカバリー
					                if(j == -1){
						                j = have_item_list_idx_get(app,12);     //スーパーリカバリー
					                }
					                if(j != -1){
                                        app.Attack_Target = (short)i;
    			                        n = app.Attack_Target;
				                        app.itemIdx = j;
				                        break;
					                }
			                    }

			                    // Support items are allowed only after brain_action_time reaches
			                    // q: 2 normally, or 4 while btl_esc_flg is set.
			                    q = 4;	//2012-11-23 炎じけんぼ戦闘ループ不具合対応
			                    if(!app.btl_esc_flg){
				                    q = 2;	//2012-11-23 炎じけんぼ戦闘ループ不具合対応
			                    }
			                    if(app.brain_action_time[chr_idx] >= q){	//2012-11-23 炎じけんぼ戦闘ループ不具合対応
				                    app.itemIdx = support_item_tag_set(app);
				                    if(app.itemIdx != -1){
				                        n = app.Attack_Target;
				                        break;
				                    }
				                }

				                if(app.itemIdx == -1){
				                    break;
				                }
		                    }
		                    // A found item is committed and copied to itemIdxKeep. The switch
		                    // break keeps koudou at 5.
		                    if(app.itemIdx != -1){
				                app.selUse = app.Attack_Target;
				                btl_target_set(app,app.Attack_Target);
   				                btl_item_use_dat_set(app,app.itemIdx,1,app.Attack_Target);
				                app.itemIdxKeep = app.itemIdx; //2011-06-20 敵攻1酷似対応
				                break;
		                    }
	                    }
			            koudou = -1;
			            break;
            }
            
            if(koudou != -1){
                break;
            }
            else{
            	// 行動選択時の確率計算
    			app.Attack_Target = (short)n;	//2011-04-29 アタックアップ+コンボ(AI障害対応)
            	if(!app.bcombo_ply_flg){	//2011-04-29 アタックアップ+コンボ(AI障害対応)
                    // The fallback is skipped during a combo, which makes the next pass draw
                    // again. Otherwise a roll below 90, or ItemDropSkipFlg, picks a normal attack.
                    if((int)(srnd(app) % 100) < 90 || ItemDropSkipFlg){	//2012-03-20 メタルキング敵特効修正
		                koudou = 0;
                    }
                    else if((int)(srnd(app) % 100) < 5 && (int)(srnd(app) % 100) < 50){
                        koudou = 6;
                    }

                    // When the sakusen setting at (6,4) is 2, one more roll against the (0,5)
                    // value can replace even an attack with category 6.
                    if(sakusen_num_chg_get(app,6,4,chr_idx) == 2){
                        p = sakusen_num_chg_get(app,0,5,chr_idx);
                        // 先読みを使った防御判定
                        if((int)(srnd(app) % 100) < p){
		                    koudou = 6;
                        }
	                }
                }
            }
		}
    }

    // brain_action_time counts actions other than 0 and 6, and mode 0 of the skill handler resets
    // it. It drives the thresholds 6 and q above.
    if(!app.bcombo_ply_flg){	//2011-06-09 アタックアップ+コンボ(AI戦闘ループ障害対応)
        if(koudou != 0 && koudou != 6){
            app.brain_action_time[chr_idx]++;
        }
    }
        
    if(!app.bcombo_ply_flg){	//2011-06-09 アタックアップ+コンボ(AI戦闘ループ障害対応)
        // Counts an action that differs from job_brain_tbl column 1, so the next call forces that
        // column for characters of types 0 and 6.
        if(app.scr_hensu[1013+chr_num] == 0 || app.scr_hensu[1013+chr_num] == 6){
            // 元の行動とは違う行動にしたかどうか
            if(koudou != app.job_brain_tbl[chr_num,1]){
                app.auto_brain_hosei_chk[chr_idx]++;
            }
        }
    }
}

/// <summary>
/// Returns a skill strength figure. It starts from column 7 times dat, where dat is 1 unless the
/// type or subtype columns call for skl_atk_num_get. Column 8 then picks one adjustment, and column
/// 9 value 122 can override the result.
/// </summary>
int skl_pw_data_get(GameLib app,int skl_no,int chr_idx,int mode){
    int dat = 1;
    // MODE:0...回復量,1...残りHP,2...攻撃回数込みダメージ,3...気力
    int i;
    int chr_num = app.scr_hensu[269+chr_idx];
    int rHP,rMHP,rSP,rMSP,cP;
    
    // Outside battle the HP, SP and point values come from scr_hensu (max HP sums three sources).
    // In battle they come from the live btl_chr arrays for chr_idx.
    if(!app.battle_flg){
        rHP = sint_get2(app,app.scr_hensu,394+chr_num,1115+chr_num);
        rMHP = sint_get2(app,app.scr_hensu,402+chr_num,1123+chr_num) + 
               sint_get2(app,app.scr_hensu,546+chr_num,1131+chr_num) + 
               sint_get2(app,app.scr_hensu,722+chr_num,1139+chr_num);
        rSP = app.scr_hensu[410+chr_num];
        rMSP = app.scr_hensu[418+chr_num];
        cP = app.scr_hensu[800+chr_num];
    }
    else{
        rHP = app.btl_chr_hp_write[chr_idx];
        rMHP = app.btl_chr_hp_max[chr_idx];
        rSP = get_btl_chr_sp_write(app,chr_idx);
        rMSP = app.btl_chr_sp_max[chr_idx];
        cP = app.btl_chr_bp_write[chr_idx];
    }
    
    if(skill_data_tbl[skl_no][2] == 2 || skill_data_tbl[skl_no][3] == KEY_DIR_SC_DN || skill_data_tbl[skl_no][3] == 11 ||
       skill_data_tbl[skl_no][3] == 8 || skill_data_tbl[skl_no][3] == 6 || skill_data_tbl[skl_no][2] == 1){	//2011-12-03 防御と特防と特攻モードの気力計算
       dat = skl_atk_num_get(app,skl_no,rHP,rSP,mode,chr_idx);
    }

    i = 0;
    i = skill_data_tbl[skl_no][7] * dat;
    // 112 adds column 13 and 143 scales by column 13 percent, both only in mode 2. For example,
    // 200 with 150 gives 300.
    if(skill_data_tbl[skl_no][8] == 112){
        if(mode == 2){
            i = i + skill_data_tbl[skl_no][13];
        }
    }
    else if(skill_data_tbl[skl_no][8] == 143){
        if(mode == 2){
            i = i * skill_data_tbl[skl_no][13] / 100;
        }
    }
    else if(skill_data_tbl[skl_no][8] == 132){
        // Scales by the current to maximum SP ratio in long, so the product cannot overflow int.
        // For example, 500*30/60 gives 250. rMSP must be nonzero.
        long wkLong = i;
        wkLong = wkLong * rSP / rMSP;
    	i = (int)wkLong;
    }
    // 特定条件
    else if(skill_data_tbl[skl_no][8] == 169){
        i = skill_data_tbl[skl_no][13];
    }
    else if(skill_data_tbl[skl_no][8] == 233){
        // Scales by the missing HP fraction. For example, 400*(1000-250)/1000 gives 300. rMHP must
        // be nonzero.
        long wkLong = i;
        wkLong = wkLong * (rMHP - rHP) / rMHP;
        i = (int)wkLong;
    }
    else if(skill_data_tbl[skl_no][8] == 168){
        i = 3 * cP;
    }
    else if(skill_data_tbl[skl_no][8] == 247){
        // Doubles the value when current HP is even.
        if((rHP %2) == 0){
            i = i * 2;
        }
    }
    // 攻撃したキャラの数に応じて強さUP 2012-01-09
    else if(skill_data_tbl[skl_no][8] == 121){
        // Party members only: adds (scr_hensu[738+character]+1) times column 11, capped at column
        // 13 times 100. For example, 100 plus 3*10 gives 130.
        if(chr_idx < app.btl_ply_max){
            i = i + (app.scr_hensu[738+app.scr_hensu[269+chr_idx]]+1) * skill_data_tbl[skl_no][11];
            if(i > skill_data_tbl[skl_no][13] * 100){
                i = skill_data_tbl[skl_no][13] * 100;
            }
        }
    }
    // HP満タン状態なら試合開始?時に気瀬段回復
    if(skill_data_tbl[skl_no][9] == 122){
        // With both HP and SP full, the result becomes column 13 and replaces any earlier
        // adjustment.
        if(rHP == rMHP && rSP == rMSP){
            i = skill_data_tbl[skl_no][13];
        }
    }
    return i;
}

/// <summary>
/// Sorts bh_item_list in place, strongest first by skl_pw_data_get mode 0, swapping whenever a
/// later entry is stronger. For example, strengths 10, 30, 20 become 30, 20, 10. Each comparison
/// recomputes the strength.
/// </summary>
void bh_item_list_sort(GameLib app,int chr_idx){
    int i,j,k,l,q;

    for(i = 0;i < app.bh_item_list_max-1;i++){
        k = skl_pw_data_get(app,app.have_item_list[app.bh_item_list[i]],chr_idx,0);
        for(j = i+1;j < app.bh_item_list_max;j++){
            l = skl_pw_data_get(app,app.have_item_list[app.bh_item_list[j]],chr_idx,0);
            if(k < l){
                q = app.bh_item_list[i];
                app.bh_item_list[i] = app.bh_item_list[j];
                app.bh_item_list[j] = (short)q;
                k = l;
            }
        }
    }
}

/// <summary>
/// Mode 0 gathers only type-11 skills. Mode 1 gathers types 0-8 and sorts them. Other modes leave
/// bh_item_list untouched.
/// </summary>
void have_skill_list_data_get_sub(GameLib app,int koudou,int mode,int chr_idx){
    if(mode == 0){
        have_skill_list_data_get(app,11,11);
    }
    else if(mode == 1){	// 他のみ使用
        have_skill_list_data_get(app,0,8);	// 効果種類が攻撃と特攻
        bh_item_list_sort(app,chr_idx);
    }
}

/// <summary>
/// Fills bh_item_list with positions in have_item_list, not skill numbers, whose type column 2 lies
/// in type_min..type_max. The list is scanned from the end, so the result is in reverse list order.
/// Type 11 counts only if the skill appears in sup_skill_tbl.
/// </summary>
void have_skill_list_data_get(GameLib app,int type_min,int type_max){
    int i,j;

    app.bh_item_list_max = 0;

    for(i = app.have_item_list_max-1;i >= 0;i--){
        if(skill_data_tbl[app.have_item_list[i]][2] >= type_min && skill_data_tbl[app.have_item_list[i]][2] <= type_max){
            if(skill_data_tbl[app.have_item_list[i]][2] != 11){
                app.bh_item_list[app.bh_item_list_max] = (short)i;
                app.bh_item_list_max++;
            }
            else{
                for(j = 0;j < (int)sup_skill_tbl.Length;j++){
                    if(sup_skill_tbl[j] == app.have_item_list[i]){
                        app.bh_item_list[app.bh_item_list_max] = (short)i;
                        app.bh_item_list_max++;
                        break;
                    }
                }
            }
        }
    }
}

int btl_skl_sp_get(GameLib app,int skl_no){
    return skill_data_tbl[skl_no][0];
}

}
