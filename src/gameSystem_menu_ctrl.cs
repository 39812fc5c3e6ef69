/*
 * Runs one step of the in-game menu on each call, reading and writing almost all of its state on
 * the shared app object and in shared_data. It first sets the soft-key mode, loads a delayed
 * status image, and handles two timed paths: an effect that ends in a warp, and the open/close
 * countdown in menu_act_time. It then dispatches on the bits of app.mnuFlg to one of four
 * handlers: item use with its gauge variant, skill use, an open submenu driven by menu_exec, or
 * the top menu itself. The top menu opens submenus through the bM delegate table. Last, mnuFlg is
 * merged into cptDrw.
 */
using System;

public partial class gameSystem
{
  /// <summary>
  /// Takes all state through app and the class fields it shares with other menu code
  /// (menu_stat_img_set_flg, menu_ret_req_flg, twitter_button_flg, delegate_idx). Nothing is
  /// returned. Only the field-skill teleport branch leaves early; every other path reaches the
  /// cptDrw merge at the end.
  /// </summary>
  private void menu_ctrl(GameLib app)
  {
    // i and j are scratch indices reused by many branches. chr holds a character id read from a
    // party slot in scr_hensu[269 + slot]. rep counts repetitions when several items are used with
    // one confirm.
    int i, j, chr, rep;
    // keyRes records what a direct tap meant. 0 means no tap was decoded. 1 means a tap picked a
    // target or entry. 2 and 3 come from the 0x300000 keys and set max_use_mode. At the top menu,
    // 2 also comes from _KEY_DIR_20 and leads to twitter_req.
    int keyRes = 0;
    // The soft-key mode is recomputed only while mnuFlg bit 0x100000 is clear and kakin_shop_flg
    // is 0 or 2. It defaults to 3 and is forced to 0 in two cases: while menu 8 is showing an
    // effect, or while the menu still slides horizontally (menu_pos_spd_x nonzero).
    if ((app.mnuFlg & 0x100000) == 0)
    {
      if ((app.kakin_shop_flg == 0) || (app.kakin_shop_flg == 2))
      {
        app.sftKeyChg = 3;
        if (((app.selMnu == 8) && (app.efe_draw_flg != 0)) || (app.menu_pos_spd_x != 0))
          app.sftKeyChg = 0;
      }
    }
    // menu_stat_img_set_flg packs a countdown in its high nibble and an image choice j in its low
    // nibble, each masked with KEY_DIR_1. Each call takes one off the countdown. For example, with
    // a masked high field of 2, the first call stores 1 back, and the next call reaches 0, loads
    // image j and clears the flag.
    if (menu_stat_img_set_flg != 0)
    {
      i = (menu_stat_img_set_flg >> 4) & KEY_DIR_1;
      j = (menu_stat_img_set_flg) & KEY_DIR_1;
      --i;
      if (i == 0)
      {
        if (j == 0)
        {
          // Each of the five choices passes its own pattern table, its own number and its own
          // index to image_ptn_set_name_png. A j outside 0–4 loads nothing, but the flag is still
          // cleared just below.
          image_ptn_set_name_png(app, "set1", 4, bup00_ptn, 811, 0, KEY_ALL_WORK_IDX);
        }
        else if (j == 1)
        {
          image_ptn_set_name_png(app, "set1", 4, bup01_ptn, 865, 1, KEY_ALL_WORK_IDX);
        }
        else if (j == 2)
        {
          image_ptn_set_name_png(app, "set1", 4, bup02_ptn, 919, 2, KEY_ALL_WORK_IDX);
        }
        else if (j == 3)
        {
          image_ptn_set_name_png(app, "set1", 4, bup03_ptn, 973, 3, KEY_ALL_WORK_IDX);
        }
        else if (j == 4)
        {
          image_ptn_set_name_png(app, "set1", 4, bup04_ptn, 1027, 4, KEY_ALL_WORK_IDX);
        }
        // Clearing the flag here makes the load happen once, on the call where the countdown runs
        // out.
        menu_stat_img_set_flg = 0;
      }
      else
      {
        // The decremented count is packed back with the unchanged choice. The result is cast to
        // sbyte, so both fields must stay small enough for the packed value to fit.
        menu_stat_img_set_flg = (sbyte)(((i & KEY_DIR_1) << 4) | (j & KEY_DIR_1));
      }
    }
    // This path runs only while an effect is active and the battle-menu question is open; it is
    // started by the effect set at the selAsk prompt further down. disp_efe_ctrl advances the
    // effect. When bit 0x80 of efe_draw_flg comes up, the effect is over and the map change below
    // is set up.
    if ((app.efe_draw_flg != 0) && (app.menu_btl_flg != 0))
    {
      disp_efe_ctrl(app);
      if ((app.efe_draw_flg & 0x80) != 0)
      {
        app.efe_draw_flg = 0;
        kill_menu_ret_all(app);
        // The player's grid position and the current values of scr_hensu 299, 1114 and 260 and of
        // scr_flg[KEY_DIR_23] are copied into slots 1243–1248. This must happen before the lines
        // below overwrite 299, 260 and that scr_flg entry, or the values from before the warp
        // would be lost.
        app.scr_hensu[1243] = app.gchr_x[app.plyIdx];
        app.scr_hensu[1244] = app.gchr_y[app.plyIdx];
        app.scr_hensu[1245] = app.scr_hensu[299];
        app.scr_hensu[1246] = app.scr_hensu[1114];
        app.scr_hensu[1247] = app.scr_hensu[260];
        app.scr_hensu[1248] = app.scr_flg[KEY_DIR_23];
        // This requests the warp: phase 11, no field (-1), destination map KEY_DIR_2 at 540,960
        // facing 1, and worpFlg 2. efe_set with KEY_DIR_SC_DN starts the transition effect that
        // goes with it.
        app.gamPha = 11;
        app.fldNum = -1;
        app.worpPosX = 540;
        app.worpPosY = 960;
        app.worpMuki = 1;
        app.scr_hensu[299] = KEY_DIR_15;
        app.scr_hensu[260] = KEY_DIR_15;
        if ((app.scr_hensu[260] <= 1) && (app.scr_hensu[260] > 0))
        {
          app.scr_hensu[1114] = app.scr_hensu[260];
        }
        app.worpMap = KEY_DIR_2;
        app.worpFlg = 2;
        efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
        app.map_effect_mode = 2;
        // The scr_flg entry is cleared only after its old value was saved in slot 1248 above.
        app.scr_flg[KEY_DIR_23] = 0;
        shared_data.key_spr_not_draw = 0;
        // Clearing menu_btl_flg ends this branch, so the warp is set up once per effect.
        app.menu_btl_flg = 0;
      }
    }
    else if (app.menu_act_time != 0)
    {
      // While menu_act_time is nonzero, soft keys are off and no menu input is read. A negative
      // value only counts up toward zero. A positive value counts down, and on the call where it
      // reaches zero the menu closes. The top-level cancel sets it to 10; a shortcut save sets it
      // to 1.
      app.sftKeyChg = 0;
      if (app.menu_act_time < 0)
      {
        app.menu_act_time++;
      }
      else if (app.menu_act_time > 0)
      {
        app.menu_act_time--;
        if (app.menu_act_time == 0)
        {
          // Closing the menu: the map is redrawn, mnuFlg becomes 0, cptDrw bit 0x20 is cleared
          // (-33 is ~0x20), scr_hensu[7] is cleared, and joyTrg bit 0x100 is cleared (-0x101 is
          // ~0x100).
          app.map_rewrite_flg = 1;
          app.mnuFlg = 0;
          shared_data.key_spr_not_draw = 0;
          app.cptDrw &= -33;
          app.scr_hensu[7] = 0;
          app.joyTrg &= -0x101;
          app.sftKeyChg = 2;
          // In the KEY_DIR_SC_DN phase, all menu windows are removed. sftKeyChg2 becomes 5 only
          // when scr_hensu[299] is positive and world_flg_ride_map_get reports nonzero; otherwise
          // it stays 0. The player then waits 5 before the next position step.
          if (app.gamPha == KEY_DIR_SC_DN)
          {
            kill_menu_ret_all(app);
            app.sftKeyChg2 = 0;
            if ((app.scr_hensu[299] > 0) && (world_flg_ride_map_get(app, 0) != 0))
            {
              app.sftKeyChg2 = 5;
            }
            app.ply_next_pos_wait = 5;
          }
          else if (app.btl_jump != 0)
          {
            // When btl_jump is set, the close returns to the command cursor instead. That cursor
            // is rebuilt from selBtlBk with 4 entries, sync_time is set to 80, key sprites are
            // hidden, the KEY_DIR_18 window bit is set, and the menu's sub image is released.
            kill_menu_ret_all(app);
            app.btl_jump = 0;
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);
            app.ply_stat_draw_flg = 1;
            app.sync_time = 80;
            app.ply_stat_draw_flg = 2;
            shared_data.key_spr_not_draw = 1;
            shared_data.sys_window_flg |= KEY_DIR_18;
            menu_bup_sub_img_del(app);
          }
        }
      }
    }
    else
    {
      // Item-use mode is active when either mnuFlg bit 0x10000000 or bit 0x80 is set. It has three
      // sub-states, tested in order: the wait after the last item ran out, the gauge animation
      // (which needs bit 0x10000000 and genFlg), and normal target selection.
      if ((app.mnuFlg & 0x10000080) != 0)
      {
        // use_item_wait_cnt is set to KEY_DIR_6 once the item in use runs out, further down. It
        // counts down to KEY_DIR_1. From then on, any key in mask 34048 (0x8500) leaves item use.
        if (app.use_item_wait_cnt != 0)
        {
          if (app.use_item_wait_cnt > KEY_DIR_1)
          {
            app.use_item_wait_cnt--;
          }
          if ((app.use_item_wait_cnt <= KEY_DIR_1) && ((app.joyTrg & 34048L) != 0))
          {
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
              snd_req_sub(app, KEY_DIR_9, 1);
            }
            else
            {
              snd_req_sub(app, KEY_DIR_9, 1);
            }
            // Leaving item use resets the item, character and mode, and clears only bit 0x80 (-129
            // is ~0x80). When the held-item list is empty, selSys goes back to 0. The item cursor
            // is then rebuilt from selGrp with 5 entries.
            app.use_item_wait_cnt = 0;
            app.use_item_num = -1;
            app.use_item_chr = -1;
            app.item_use_mode = 0;
            app.mnuFlg &= -129;
            efe_all_reset(0, 0);
            if (app.have_item_list_max <= 0)
            {
              app.selSys = 0;
            }
            sel_ctrl_init(app, 1, app.selGrp, 5);
            app.sub_cock_draw_cancel_flg = 0;
            app.sftKeyChg2 = 0;
          }
        }
        else if (((app.mnuFlg & 0x10000000) != 0) && (app.genFlg != 0))
        {
          if ((app.selEqu != 9999) && (app.selEqu > 0))
          {
            app.selEqu--;
          }
          if (app.selEqu == 0)
          {
            if (app.genCnt != app.selOpt)
            {
              if (app.selOpt < 0)
              {
                app.genCnt--;
              }
              else if (app.selOpt > 0)
              {
                app.genCnt++;
              }
            }
            else
            {
              app.selEqu = 9999;
            }
          }
          else if (((app.selEqu == 9999) && (app.genCnt == app.selOpt)) && ((app.joyTrg & 34048L) != 0))
          {
            // Only after the animation ends and a key in 0x8500 is pressed is genCnt applied to
            // scr_hensu[KEY_DIR_25 + genFlg - 1], clamped to 0–100. For example, 95 plus 10 gives
            // 105, which is stored as 100; 3 minus 10 gives -7, which is stored as 0.
            snd_req_sub(app, KEY_DIR_9, 1);
            app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] += (short)app.genCnt;
            if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] < 0)
            {
              app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 0;
            }
            else if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] > 100)
            {
              app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 100;
            }
            app.genFlg = 0;
            // If none of the item is left, item use ends. Bit 0x10000000 is cleared (-268435457 is
            // ~0x10000000), and selSys is reset when the list is empty. Otherwise the mode stays,
            // so another of the same item can be used.
            if (get_have_item_num(app, app.use_item_num, 0, 0) == 0)
            {
              app.use_item_num = -1;
              app.use_item_chr = -1;
              app.item_use_mode = 0;
              app.mnuFlg &= -268435457;
              efe_all_reset(0, 0);
              app.sub_cock_draw_cancel_flg = 0;
              if (app.have_item_list_max <= 0)
              {
                app.selSys = 0;
              }
            }
          }
        }
        else
        {
          // Taps are read only when no key in 0x500 is pressed. A key in 0x300000 yields keyRes as
          // the key index minus 4; for example, index 6 gives 2 and index 7 gives 3. A key in
          // 0xFC000 picks target slot i and always yields keyRes 1, so tapping the current target
          // confirms at once.
          keyRes = 0;
          if (((app.joyTrg & 0x500L) == 0) && ((app.joyTrg & 0x3FC000L) != 0))
          {
            if ((app.joyTrg & 0x300000L) != 0)
            {
              keyRes = 2 + get_sc_key_idx(app.joyTrg & 0x300000L) - 6;
            }
            else
            {
              i = get_sc_key_idx(app.joyTrg & 0xFC000L);
              if (app.selUse != i)
              {
                app.selUse = i;
                // In item_use_mode 2, only selUse changes. In the other modes, the target cursor
                // is rebuilt over player_max entries.
                if (app.item_use_mode == 2)
                {
                  keyRes = 1;
                }
                else
                {
                  sel_ctrl_init(app, 1, app.selUse, app.player_max);
                  keyRes = 1;
                }
              }
              else
              {
                keyRes = 1;
              }
            }
          }
          if (((app.joyTrg & 0x500L) != 0) || (keyRes != 0))
          {
            // useCnt is how many items one confirm tries to use: 1, or the scr_flg count in
            // max-use mode. sndDone makes the success sound play at most once. itemUsed tells the
            // code after this block whether a use was attempted; if not, the input was a mode
            // switch or a cancel.
            int useCnt = 1, sndDone = 0;
            bool itemUsed = false;
            // A use is attempted on the select key (unless max_use_flg is 2, where select only
            // toggles) or on a target tap. Item mode 1 accepts the use when the item's kind lies
            // outside KEY_DIR_SC_UP–KEY_DIR_5 or a target other than slot 0 is chosen; mode 2
            // needs a target other than 0.
            if ((((app.joyTrg & _KEY_DIR_SELECT) != 0) && (app.max_use_flg != 2)) || (keyRes == 1))
            {
              if (((app.item_use_mode == 1) && ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] < KEY_DIR_SC_UP) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] > KEY_DIR_5) || (app.selUse != 0))) || ((app.selUse != 0) && (app.item_use_mode == 2)))
              {
                // A nonzero max_use_flg drops back to 1 once a use is attempted.
                if (app.max_use_flg != 0)
                {
                  app.max_use_flg = 1;
                }
                if (app.max_use_mode != 0)
                {
                  // In max-use mode, the repetition count is read from scr_flg[720 + item id].
                  useCnt = app.scr_flg[720 + app.have_item_list[app.itemIdx]];
                }
                // usable nonzero means the item counts as used. hitCnt counts the targets changed
                // in the current repetition. played is set once any sound has been requested.
                // useNum counts the repetitions that changed something; it is the number of items
                // used up.
                int usable = 1;
                int hitCnt = 0;
                int played = 0;
                int useNum = 0;
                // joy_wait is set to 3 after a use is attempted.
                app.joy_wait = 3;
                // itemFlg is column 0 of the item row. Only items with its KEY_DIR_2 bit go
                // through the effect dispatch; other items get the cannot-use dialog. Its
                // KEY_DIR_18 and USER_KEY_BUTTON_MAX bits later decide whether the item is used
                // up.
                sbyte itemFlg = (sbyte)item_dat_tbl[app.have_item_list[app.itemIdx]][0];
                if (app.item_use_mode != 4)
                {
                  if ((itemFlg & KEY_DIR_2) != 0)
                  {
                    // kind is column 2 of the item row and selects the effect. The range tests run
                    // in order, so each later range only gets kinds not taken by an earlier
                    // branch.
                    int kind = item_dat_tbl[app.have_item_list[app.itemIdx]][2];
                    int maxVal, addVal, baseVal, nowVal;
                    short addShort = 0;
                    short targetNum = 1;
                    // chr defaults to the character in the selected slot. Single-target branches
                    // use it directly; the party-wide loops overwrite it.
                    chr = app.scr_hensu[269 + app.selUse];
                    // Kinds up to 11 raise the value stored in the pair at 394+chr and 1115+chr
                    // (read through sint_get2) by item_heal_hp_add_tbl[kind - 1]. The cap is
                    // chr_para_get(...,8). Kinds 7 to 11 reach every party slot; smaller kinds
                    // reach only the selected slot.
                    if (kind <= 11)
                    {
                      if (kind >= 7)
                      {
                        targetNum = app.player_max;
                      }
                      for (rep = 0; rep < useCnt; rep++)
                      {
                        hitCnt = 0;
                        // For a party-wide item, slot i is used. For a single target, the selected
                        // slot is used. A negative id marks an empty slot and is skipped.
                        for (i = 0; i < targetNum; i++)
                        {
                          if (targetNum > 1)
                          {
                            j = i;
                          }
                          else
                          {
                            j = app.selUse;
                          }
                          chr = app.scr_hensu[269 + j];
                          if (chr < 0) continue;
                          maxVal = chr_para_get(app, chr, 8);
                          // Only a target whose value is above 0 and below the cap gains. Any
                          // other target sets usable to 0, but the result still counts if another
                          // target gained. An overshoot is clamped: with a cap of 500, 480 plus 50
                          // is stored as 500.
                          if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) < maxVal)
                          {
                            if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
                            {
                              addShort = item_heal_hp_add_tbl[kind - 1];
                              sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, addShort);
                              if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > maxVal)
                              {
                                sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, maxVal);
                              }
                              app.cptDrw |= 2;
                              if (sndDone == 0)
                              {
                                snd_req_sub(app, KEY_DIR_3, 1);
                                sndDone = 1;
                              }
                              played = 1;
                              hitCnt++;
                            }
                            else
                            {
                              usable = 0;
                            }
                          }
                          else
                          {
                            usable = 0;
                          }
                        }
                        // A repetition counts only if at least one target changed. With several
                        // repetitions, the first one that changes nothing stops the loop, so the
                        // rest are not used up. For example, useCnt 5 on a target that fills up
                        // during the third repetition gives useNum 3.
                        if (hitCnt != 0)
                        {
                          useNum++;
                        }
                        else if (useCnt > 1)
                        {
                          break;
                        }
                      }
                      // If not even the first repetition changed anything, the already-at-maximum
                      // dialog is shown.
                      if (useNum == 0)
                      {
                        app.dialogFlg = 2;
                        dialog(app, "すでに最大値なので使用できません！");
                      }
                    }
                    else if (kind <= KEY_DIR_5)
                    {
                      // These kinds need the selected character's pair value above 0. Each
                      // repetition adds item_heal_mp_add_tbl[kind - KEY_DIR_SC_UP] through
                      // add_chr_sp, as long as get_chr_sp is below get_energy_max. The early stop
                      // rule is the same as for the heal kinds.
                      if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
                      {
                        for (rep = 0; rep < useCnt; rep++)
                        {
                          hitCnt = 0;
                          maxVal = get_energy_max(app);
                          if (get_chr_sp(app, chr) < maxVal)
                          {
                            addVal = item_heal_mp_add_tbl[kind - KEY_DIR_SC_UP];
                            add_chr_sp(app, chr, addVal);
                            app.cptDrw |= 2;
                            if (sndDone == 0)
                            {
                              snd_req_sub(app, KEY_DIR_3, 1);
                              sndDone = 1;
                            }
                            played = 1;
                            hitCnt++;
                          }
                          else
                          {
                            usable = 0;
                          }
                          if (hitCnt != 0)
                          {
                            useNum++;
                          }
                          else if (useCnt > 1)
                          {
                            break;
                          }
                        }
                        if (useNum == 0)
                        {
                          app.dialogFlg = 2;
                          dialog(app, "すでに最大値なので使用できません！");
                        }
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "使用できません！");
                      }
                    }
                    else if (kind <= KEY_DIR_11)
                    {
                      // These kinds restore two values per target from the two rows of
                      // item_heal_hmp_add_tbl: the pair value, capped by chr_para_get(...,8), and
                      // scr_hensu[410+chr], capped by the sum of slots 418, 554 and 730. Kinds
                      // from KEY_DIR_10 on reach every party slot.
                      if (kind >= KEY_DIR_10)
                      {
                        targetNum = app.player_max;
                      }
                      for (rep = 0; rep < useCnt; rep++)
                      {
                        hitCnt = 0;
                        for (i = 0; i < targetNum; i++)
                        {
                          if (targetNum > 1)
                          {
                            j = i;
                          }
                          else
                          {
                            j = app.selUse;
                          }
                          chr = app.scr_hensu[269 + j];
                          if (chr < 0) continue;
                          if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
                          {
                            // usable starts at 2 and loses 1 for each value already at its cap, so
                            // it ends at 0 only when both were full. The next check turns any
                            // remaining count back into 1.
                            usable = 2;
                            maxVal = chr_para_get(app, chr, 8);
                            if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) < maxVal)
                            {
                              addVal = item_heal_hmp_add_tbl[0][kind - KEY_DIR_6];
                              sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, addVal);
                              if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > maxVal)
                              {
                                sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, maxVal);
                              }
                            }
                            else
                            {
                              usable--;
                            }
                            maxVal = (short)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
                            if (app.scr_hensu[410 + chr] < maxVal)
                            {
                              addShort = (short)item_heal_hmp_add_tbl[1][kind - KEY_DIR_6];
                              app.scr_hensu[410 + chr] += addShort;
                              if (app.scr_hensu[410 + chr] > maxVal)
                              {
                                app.scr_hensu[410 + chr] = (short)maxVal;
                              }
                            }
                            else
                            {
                              usable--;
                            }
                            if (usable != 0)
                            {
                              usable = 1;
                              app.cptDrw |= 2;
                              if (sndDone == 0)
                              {
                                snd_req_sub(app, KEY_DIR_3, 1);
                                sndDone = 1;
                              }
                              played = 1;
                              hitCnt++;
                            }
                          }
                        }
                        if (hitCnt != 0)
                        {
                          useNum++;
                        }
                        else if (useCnt > 1)
                        {
                          break;
                        }
                      }
                      if (useNum == 0)
                      {
                        app.dialogFlg = 2;
                        dialog(app, "すでに最大値なので使用できません！");
                      }
                    }
                    else if (kind == KEY_DIR_13)
                    {
                      // This kind, and the next two, each clear one bit of status word
                      // scr_hensu[1040+chr] and fail with a dialog if that bit is clear. This one
                      // clears bit 0x200 (-513 is ~0x200), the next clears bit 0x400 (-1025 is
                      // ~0x400), and kind 83 clears bit 0x8000.
                      if ((app.scr_hensu[1040 + chr] & SYS_KEY_BUTTON_OFF) != 0)
                      {
                        app.scr_hensu[1040 + chr] &= -513;
                        app.cptDrw |= 2;
                        snd_req_sub(app, KEY_DIR_17, 1);
                        played = 1;
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "使用できません！");
                      }
                    }
                    else if (kind == KEY_DIR_14)
                    {
                      if ((app.scr_hensu[1040 + chr] & SYS_KEY_BUTTON_MOVE_END) != 0)
                      {
                        app.scr_hensu[1040 + chr] &= -1025;
                        app.cptDrw |= 2;
                        snd_req_sub(app, KEY_DIR_17, 1);
                        played = 1;
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "使用できません！");
                      }
                    }
                    else if (kind == 83)
                    {
                      if ((app.scr_hensu[1040 + chr] & 0x8000) != 0)
                      {
                        app.scr_hensu[1040 + chr] &= 0x7FFF;
                        app.cptDrw |= 2;
                        snd_req_sub(app, KEY_DIR_17, 1);
                        played = 1;
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "使用できません！");
                      }
                    }
                    else if (kind == KEY_DIR_12)
                    {
                      // Kinds KEY_DIR_12 and 62 act when any bit of 0xBE00 is set: 0x8000, 0x2000,
                      // 0x1000, 0x800, 0x400 or 0x200. The &= 0x4000 keeps only bit 0x4000, so
                      // every other bit of the word is cleared too. When one or no item is left,
                      // diaSubStr gets the used-up line before dialog is called.
                      if ((app.scr_hensu[1040 + chr] & 0xBE00) != 0)
                      {
                        app.scr_hensu[1040 + chr] &= 0x4000;
                        app.cptDrw |= 2;
                        snd_req_sub(app, KEY_DIR_17, 1);
                        played = 1;
                        app.dialogFlg = 2;
                        if (get_have_item_num(app, app.use_item_num, 0, 0) <= 1)
                        {
                          app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
                        }
                        dialog(app, "状態異常が回復しました。");
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "使用できません！");
                      }
                    }
                    else if (kind == 62)
                    {
                      if ((app.scr_hensu[1040 + chr] & 0xBE00) != 0)
                      {
                        app.scr_hensu[1040 + chr] &= 0x4000;
                        app.cptDrw |= 2;
                        snd_req_sub(app, KEY_DIR_17, 1);
                        played = 1;
                        app.dialogFlg = 2;
                        if (get_have_item_num(app, app.use_item_num, 0, 0) <= 1)
                        {
                          app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
                        }
                        dialog(app, "状態異常が回復しました。");
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "使用できません！");
                      }
                    }
                    else if (kind == 67)
                    {
                      // Kind 67 toggles bit 0x4000 of the status word and zeroes
                      // scr_hensu[1029+chr] either way. Setting the bit always succeeds. Clearing
                      // it needs fly_down_chk to return nonzero for the character's order index.
                      // Unlike the other branches, neither path sets played, so the cancel sound
                      // below still follows.
                      if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
                      {
                        if ((app.scr_hensu[1040 + chr] & 0x4000) == 0)
                        {
                          app.scr_hensu[1040 + chr] |= 0x4000;
                          app.scr_hensu[1029 + chr] = 0;
                          app.cptDrw |= 2;
                          snd_req_sub(app, KEY_DIR_17, 1);
                        }
                        else if (fly_down_chk(app, btl_narabi_idx_get(app, chr)) != 0)
                        {
                          app.scr_hensu[1040 + chr] &= -16385;
                          app.scr_hensu[1029 + chr] = 0;
                          app.cptDrw |= 2;
                          snd_req_sub(app, KEY_DIR_17, 1);
                        }
                        else
                        {
                          usable = 0;
                          app.dialogFlg = 2;
                          dialog(app, "効果がありませんでした!");
                        }
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "使用できません!");
                      }
                    }
                    else if (kind == KEY_DIR_30)
                    {
                      // Kind KEY_DIR_30 sets scr_hensu[1094] to 200 times cel_move_cnt, clears
                      // 1095, and writes scr_hensu[3] and scr_hensu[0]. It then shuts the whole
                      // menu at once: mnuFlg 0, soft keys off, windows and images released,
                      // encount_off_mode 0. usable stays 1, so the item is still used up below.
                      app.scr_hensu[1095] = 0;
                      app.scr_hensu[1094] = 200;
                      app.scr_hensu[1094] *= cel_move_cnt;
                      snd_req_sub(app, KEY_DIR_17, 1);
                      played = 1;
                      app.scr_hensu[3] = KEY_DIR_23;
                      app.scr_hensu[0] = 1;
                      app.map_rewrite_flg = 1;
                      app.mnuFlg = 0;
                      app.scr_hensu[7] = 0;
                      app.sftKeyChg = 0;
                      app.sftKeyChg2 = 0;
                      app.not_flip_cnt = 2;
                      app.encount_off_mode = 0;
                      kill_menu_ret_all(app);
                      menu_bup_img_delete(app);
                      shared_data.key_spr_not_draw = 0;
                    }
                    else if (((kind >= KEY_DIR_23) && (kind < KEY_DIR_30)) || (kind == 77) || (kind == 80) || (kind == 81))
                    {
                      // Stat-raising kinds: KEY_DIR_23 up to KEY_DIR_30 (excluded), plus 77, 80
                      // and 81. The target's pair value must be above 0. maxVal is the cap used in
                      // the tests: 999 by default, and 9999 for KEY_DIR_23.
                      if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
                      {
                        maxVal = 999;
                        if (kind == KEY_DIR_23)
                        {
                          maxVal = 9999;
                        }
                        else if (kind == KEY_DIR_24)
                        {
                          maxVal = 999;
                        }
                        int maxedCnt = 0;
                        if ((kind == 80) || (kind == 81))
                        {
                          // addTbl sums the gain per stat index 0–5 for the message. pick marks
                          // the stats chosen in the current repetition.
                          int[] addTbl = new int[6];
                          bool[] pick = new bool[4];
                          int found = 0;
                          // Column 1 of the item row chooses the amount for kind 80:
                          // KEY_DIR_ANA_ALL when it is 0, otherwise 100.
                          if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
                          {
                            addShort = KEY_DIR_ANA_ALL;
                          }
                          else
                          {
                            addShort = 100;
                          }
                          for (rep = 0; rep < useCnt; rep++)
                          {
                            hitCnt = 0;
                            if (kind == 80)
                            {
                              found = 0;
                              int picks = 0;
                              // Kind 80 counts the stats 2–5 whose base value (get_stat mode 0)
                              // and current value (mode 2) are both below the cap. A stat whose
                              // current value is at or above the cap is added to maxedCnt instead.
                              for (i = 0; i < 4; i++)
                              {
                                if ((get_stat(app, chr, 2 + i, 0) < maxVal) && (get_stat(app, chr, 2 + i, 2) < maxVal))
                                {
                                  found = 1;
                                  picks++;
                                }
                                else if (get_stat(app, chr, 2 + i, 2) >= maxVal)
                                {
                                  maxedCnt++;
                                }
                                pick[i] = false;
                              }
                              if (found != 0)
                              {
                                // At most two of the eligible stats are raised, chosen at random.
                                // A draw that hits a capped or already-picked stat undoes i and
                                // draws again. The loop ends because picks never exceeds the
                                // number of eligible stats: with three eligible, picks is 2, and a
                                // repeat draw of the same index is retried.
                                if (picks > 2)
                                {
                                  picks = 2;
                                }
                                for (i = 0; i < picks; i++)
                                {
                                  int idx = srnd(app) % 4;
                                  if ((get_stat(app, chr, 2 + idx, 0) < maxVal) && (get_stat(app, chr, 2 + idx, 2) < maxVal) && (!pick[idx]))
                                  {
                                    pick[idx] = true;
                                  }
                                  else
                                  {
                                    i--;
                                  }
                                }
                                for (i = 0; i < 4; i++)
                                {
                                  if (pick[i])
                                  {
                                    nowVal = get_stat(app, chr, 2 + i, 2);
                                    if (nowVal < maxVal)
                                    {
                                      stat_add_set(app, chr, 2 + i, addShort, 1);
                                      hitCnt++;
                                      addTbl[2 + i] += addShort;
                                    }
                                  }
                                }
                              }
                            }
                            else
                            {
                              // Kind 81 raises index 0 by 1000 or 2000, or index 1 by a fifth of
                              // that (200 or 400). Index 0 is tried first, with a chance of srnd %
                              // 100 < KEY_DIR_ANA_ALL and a cap of 9999. Otherwise index 1 is
                              // tried, with a cap of 999; if index 1 is already full, it falls
                              // back to index 0.
                              if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
                              {
                                addShort = 1000;
                              }
                              else
                              {
                                addShort = 2000;
                              }
                              found = 0;
                              pick[0] = pick[1] = false;
                              if (srnd(app) % 100 < KEY_DIR_ANA_ALL)
                              {
                                if ((get_stat(app, chr, 0, 0) < 9999) && (get_stat(app, chr, 0, 2) < 9999))
                                {
                                  found = 1;
                                  pick[0] = true;
                                }
                                else if (get_stat(app, chr, 0, 2) >= 9999)
                                {
                                  maxedCnt++;
                                }
                              }
                              if (!pick[0])
                              {
                                if ((get_stat(app, chr, 1, 0) < 999) && (get_stat(app, chr, 1, 2) < 999))
                                {
                                  found = 1;
                                  pick[1] = true;
                                }
                                else if (get_stat(app, chr, 1, 2) >= 999)
                                {
                                  if ((get_stat(app, chr, 0, 0) < 9999) && (get_stat(app, chr, 0, 2) < 9999))
                                  {
                                    found = 1;
                                    pick[0] = true;
                                  }
                                  else if (get_stat(app, chr, 0, 2) >= 9999)
                                  {
                                    maxedCnt++;
                                  }
                                }
                              }
                              if (found != 0)
                              {
                                if ((get_stat(app, chr, 0, 2) < 9999) && pick[0])
                                {
                                  stat_add_set(app, chr, 0, addShort, 1);
                                  hitCnt++;
                                  addTbl[0] += addShort;
                                }
                                if ((get_stat(app, chr, 1, 2) < 999) && pick[1])
                                {
                                  stat_add_set(app, chr, 1, addShort / 5, 1);
                                  hitCnt++;
                                  addTbl[1] += addShort / 5;
                                }
                              }
                            }
                            if (hitCnt != 0)
                            {
                              useNum++;
                            }
                            else if (useCnt > 1)
                            {
                              break;
                            }
                          }
                          // Every outcome below uses a dialog, so dialogFlg is set first.
                          app.dialogFlg = 2;
                          if (useNum == 0)
                          {
                            usable = 0;
                            // useNum 0 means the first repetition already failed, so maxedCnt
                            // covers only that pass. A count of 4 for kind 80, or 2 for kind 81,
                            // means every current value is at the cap and gives the two-part
                            // message. A lower count gives the already-at-maximum message.
                            if (((kind == 80) && (maxedCnt < 4)) || ((kind == 81) && (maxedCnt < 2)))
                            {
                              dialog(app, "すでに最大値なので使用できません！");
                            }
                            else
                            {
                              app.diaSubStr = "使用できません！";
                              if (kind == 80)
                              {
                                dialog(app, "全パラメータの基本値が最大値なので");
                              }
                              else
                              {
                                dialog(app, "ＨＰ、ＥＮの基本値が最大値なので");
                              }
                            }
                          }
                          else
                          {
                            string subStr = string.Empty;
                            snd_req_sub(app, KEY_DIR_17, 1);
                            played = 1;
                            app.cptDrw |= 2;
                            string mainStr = string.Empty;
                            if (kind == 80)
                            {
                              // Raised stats are listed in index order. The first two go into
                              // mainStr and later ones into subStr; more than two can appear
                              // because several repetitions may pick different stats. For example,
                              // if STR, INT and SPD were raised, j ends at 3, so the closing
                              // phrase is added to subStr instead of mainStr.
                              string[] statNames = {"ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ"};
                              j = 0;
                              for (i = 0; i < 4; i++)
                              {
                                if (addTbl[2 + i] != 0)
                                {
                                  if (j < 2)
                                  {
                                    if (mainStr != string.Empty)
                                    {
                                      mainStr += "、";
                                    }
                                    mainStr = mainStr + statNames[i] + "が" + addTbl[2 + i];
                                  }
                                  else
                                  {
                                    if (subStr != string.Empty)
                                    {
                                      subStr += "、";
                                    }
                                    subStr = subStr + statNames[i] + "が" + addTbl[2 + i];
                                  }
                                  j++;
                                }
                              }
                              if (j < 3)
                              {
                                mainStr += "増加しました。";
                              }
                              else
                              {
                                subStr += "増加しました。";
                              }
                            }
                            else
                            {
                              string[] maxNames = {"最大ＨＰ", "最大ＥＮ"};
                              for (i = 0; i < 2; i++)
                              {
                                if (addTbl[i] != 0)
                                {
                                  if (mainStr != string.Empty)
                                  {
                                    mainStr += "、";
                                  }
                                  mainStr = mainStr + maxNames[i] + "が" + addTbl[i];
                                }
                              }
                              mainStr += "増加しました。";
                            }
                            app.diaSubStr = subStr;
                            // When no items would be left after useNum are used, the used-up line
                            // is added. It goes into dia_sub_str[0] when subStr already occupies
                            // diaSubStr, and otherwise into diaSubStr.
                            if ((get_have_item_num(app, app.use_item_num, 0, 0) - useNum) <= 0)
                            {
                              if (subStr != string.Empty)
                              {
                                app.dia_sub_str[0] = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
                              }
                              else
                              {
                                app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
                              }
                            }
                            dialog(app, mainStr);
                          }
                        }
                        else if ((kind == KEY_DIR_29) || (kind == 77))
                        {
                          // Kinds KEY_DIR_29 and 77 share one loop. statAdd is 3 or 5, chosen by
                          // column 1 of the item row. The totals collect the gains for the final
                          // message.
                          int hpTotal = 0, flag = 0, enTotal = 0, statTotal = 0, enAdd = 0, statAdd = 0;
                          if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
                          {
                            statAdd = 3;
                          }
                          else
                          {
                            statAdd = 5;
                          }
                          for (rep = 0; rep < useCnt; rep++)
                          {
                            hitCnt = 0;
                            if (kind == KEY_DIR_29)
                            {
                              flag = 0;
                              // For kind KEY_DIR_29, all four stats 2–5 are raised together by
                              // statAdd once any one of them is eligible, skipping those whose
                              // current value is at the cap. Each raised stat adds 100 to hitCnt.
                              for (i = 0; i < 4; i++)
                              {
                                if ((get_stat(app, chr, 2 + i, 0) < maxVal) && (get_stat(app, chr, 2 + i, 2) < maxVal))
                                {
                                  flag = 1;
                                }
                                else if (get_stat(app, chr, 2 + i, 2) >= maxVal)
                                {
                                  maxedCnt++;
                                }
                              }
                              if (flag != 0)
                              {
                                for (i = 0; i < 4; i++)
                                {
                                  nowVal = get_stat(app, chr, 2 + i, 2);
                                  if (nowVal < maxVal)
                                  {
                                    stat_add_set(app, chr, 2 + i, statAdd, 1);
                                    hitCnt += 100;
                                  }
                                }
                              }
                            }
                            if ((kind == 77) || (kind == KEY_DIR_29))
                            {
                              // Index 0 gains addShort, 10 or KEY_DIR_6; each success adds 1 to
                              // hitCnt. For kind 77 only, index 1 gains enAdd, 5 or 10, under a
                              // cap of 999; that success adds 10 to hitCnt.
                              if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
                              {
                                addShort = 10;
                                enAdd = 5;
                              }
                              else
                              {
                                addShort = KEY_DIR_6;
                                enAdd = 10;
                              }
                              flag = 0;
                              if ((get_stat(app, chr, 0, 0) < 9999) && (get_stat(app, chr, 0, 2) < 9999))
                              {
                                flag = 1;
                              }
                              else if (get_stat(app, chr, 0, 2) >= 9999)
                              {
                                maxedCnt++;
                              }
                              if ((flag != 0) && (get_stat(app, chr, 0, 2) < 9999))
                              {
                                stat_add_set(app, chr, 0, addShort, 1);
                                hitCnt++;
                              }
                              if ((kind == 77) && (get_stat(app, chr, 1, 0) < 999) && (get_stat(app, chr, 1, 2) < 999))
                              {
                                stat_add_set(app, chr, 1, enAdd, 1);
                                hitCnt += 10;
                              }
                              else if ((kind == 77) && (get_stat(app, chr, 1, 2) >= 999))
                              {
                                maxedCnt++;
                              }
                            }
                            // hitCnt packs what changed into digits. For example, kind 77 raising
                            // both indices gives 11: 11 % 10 = 1 adds to hpTotal, 11 / 10 = 1 adds
                            // to enTotal, and 11 / 100 = 0 leaves statTotal alone. A kind
                            // KEY_DIR_29 pass raising four stats and index 0 gives 401, which adds
                            // to all three totals.
                            if (hitCnt != 0)
                            {
                              useNum++;
                              if ((hitCnt % 10) != 0)
                              {
                                hpTotal += addShort;
                              }
                              if ((hitCnt / 10) != 0)
                              {
                                enTotal += enAdd;
                              }
                              if ((hitCnt / 100) != 0)
                              {
                                statTotal += statAdd;
                              }
                            }
                            else if (useCnt > 1)
                            {
                              break;
                            }
                          }
                          app.dialogFlg = 2;
                          if (useNum == 0)
                          {
                            usable = 0;
                            if (((kind == KEY_DIR_29) && (maxedCnt < 4)) || ((kind == 77) && (maxedCnt < 2)))
                            {
                              dialog(app, "すでに最大値なので使用できません！");
                            }
                            else
                            {
                              app.diaSubStr = "使用できません！";
                              if (kind == KEY_DIR_29)
                              {
                                dialog(app, "全ステータスの基本値が最大値なので");
                              }
                              else
                              {
                                dialog(app, "ＨＰ、ＥＮの基本値が最大値なので");
                              }
                            }
                          }
                          else
                          {
                            string mainStr;
                            snd_req_sub(app, KEY_DIR_17, 1);
                            played = 1;
                            app.cptDrw |= 2;
                            if (kind == KEY_DIR_29)
                            {
                              // The kind KEY_DIR_29 message names all four stats with statTotal
                              // and puts the index 0 total in diaSubStr. That is why its used-up
                              // line goes into dia_sub_str[0] further down.
                              mainStr = string.Format("ＳＴＲ、ＶＩＴ、ＩＮＴ、ＳＰＤが{0}増加しました。", get_str_large_num(app, statTotal, 1));
                              app.diaSubStr = string.Format("最大ＨＰが{0}増加しました。", get_str_large_num(app, hpTotal, 1));
                            }
                            else
                            {
                              mainStr = string.Format("最大ＨＰが{0}、ＥＮが{1}増加しました。", get_str_large_num(app, hpTotal, 1), get_str_large_num(app, enTotal, 1));
                            }
                            if ((get_have_item_num(app, app.use_item_num, 0, 0) - useNum) <= 0)
                            {
                              if (kind == KEY_DIR_29)
                              {
                                app.dia_sub_str[0] = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
                              }
                              else
                              {
                                app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
                              }
                            }
                            dialog(app, mainStr);
                          }
                        }
                        else
                        {
                          // The remaining kinds each raise one stat, index kind - KEY_DIR_23,
                          // which also picks the name from statNames. When column 1 is 0, the gain
                          // is 10 for KEY_DIR_23, 5 for KEY_DIR_24 and 3 for the rest. Otherwise
                          // it is KEY_DIR_6, 7 and 10 respectively.
                          string[] statNames = {"最大ＨＰ", "最大ＥＮ", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ"};
                          int total = 0;
                          for (rep = 0; rep < useCnt; rep++)
                          {
                            hitCnt = 0;
                            baseVal = get_stat(app, chr, kind - KEY_DIR_23, 0);
                            nowVal = get_stat(app, chr, kind - KEY_DIR_23, 2);
                            if ((baseVal < maxVal) && (nowVal < maxVal))
                            {
                              if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0)
                              {
                                addShort = 3;
                                if (kind == KEY_DIR_23)
                                {
                                  addShort = 10;
                                }
                                else if (kind == KEY_DIR_24)
                                {
                                  addShort = 5;
                                }
                              }
                              else
                              {
                                addShort = 10;
                                if (kind == KEY_DIR_23)
                                {
                                  addShort = KEY_DIR_6;
                                }
                                else if (kind == KEY_DIR_24)
                                {
                                  addShort = 7;
                                }
                              }
                              stat_add_set(app, chr, kind - KEY_DIR_23, addShort, 1);
                              app.cptDrw |= 2;
                              if (sndDone == 0)
                              {
                                snd_req_sub(app, KEY_DIR_17, 1);
                                sndDone = 1;
                              }
                              played = 1;
                              hitCnt++;
                              total += addShort;
                            }
                            else
                            {
                              usable = 0;
                              // maxedCnt becomes 1 only when the base value is below the cap but
                              // the current value is not. With no repetition succeeding, that case
                              // shows the two-part message naming the stat, and any other failure
                              // shows the already-at-maximum message.
                              if ((baseVal < maxVal) && (nowVal >= maxVal))
                              {
                                maxedCnt = 1;
                              }
                            }
                            if (hitCnt != 0)
                            {
                              useNum++;
                            }
                            else if (useCnt > 1)
                            {
                              break;
                            }
                          }
                          app.dialogFlg = 2;
                          if (useNum == 0)
                          {
                            if (maxedCnt == 0)
                            {
                              dialog(app, "すでに最大値なので使用できません！");
                            }
                            else
                            {
                              app.diaSubStr = "使用できません！";
                              dialog(app, string.Format("{0}の基本値が最大値なので", statNames[kind - KEY_DIR_23]));
                            }
                          }
                          else
                          {
                            string mainStr = string.Format("{0}が{1}増加しました。", statNames[kind - KEY_DIR_23], get_str_large_num(app, total, 1));
                            if ((get_have_item_num(app, app.use_item_num, 0, 0) - useNum) <= 0)
                            {
                              app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
                            }
                            dialog(app, mainStr);
                          }
                        }
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "使用できません！");
                      }
                    }
                    else if (kind == KEY_DIR_MENU)
                    {
                      // Kind KEY_DIR_MENU writes scr_hensu[3] and [0] and closes the menu. If the
                      // first column of map_escape_tbl for the current map (scr_hensu[260]) is
                      // negative, scr_hensu[264] is set to 2 when it was 0, and the item is not
                      // used up. Any nonzero scr_hensu[264] also keeps the item.
                      app.scr_hensu[3] = KEY_DIR_19;
                      app.scr_hensu[0] = 1;
                      app.map_rewrite_flg = 1;
                      app.mnuFlg = 0;
                      app.scr_hensu[7] = 0;
                      app.sftKeyChg = 0;
                      app.sftKeyChg2 = 0;
                      app.not_flip_cnt = 2;
                      if (map_escape_tbl[app.scr_hensu[260]][0] < 0)
                      {
                        if (app.scr_hensu[264] == 0)
                          app.scr_hensu[264] = 2;
                        usable = 0;
                      }
                      app.item_use_mode = 0;
                      if (app.scr_hensu[264] == 0)
                      {
                        // ply_atr_now_eve and bk_talk_id are reset to -1 only when scr_hensu[264]
                        // is 0.
                        app.ply_atr_now_eve = -1;
                        app.bk_talk_id = -1;
                      }
                      else
                      {
                        usable = 0;
                      }
                      kill_menu_ret_all(app);
                      menu_bup_img_delete(app);
                      shared_data.key_spr_not_draw = 0;
                    }
                    else if (kind == 71)
                    {
                      // Kind 71 succeeds only while scr_hensu[800+chr] is above 0; otherwise it
                      // shows a dialog.
                      if (app.scr_hensu[800 + chr] > 0)
                      {
                        app.scr_hensu[800 + chr] = 0;	// no amount is given: lowered to 0, as a fallen member's is
                        app.cptDrw |= 2;
                        snd_req_sub(app, KEY_DIR_17, 1);
                        played = 1;
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "これ以上下げられません！");
                      }
                    }
                    else if (kind == KEY_DIR_31 || kind == 79)
                    {
                      // Kinds KEY_DIR_31 and 79 act once on every party slot whose pair value is
                      // above 0, whatever useCnt is. Each such slot has its pair value and slot
                      // 410 restored, and its 0xBE00 status bits cleared. KEY_DIR_31 adds
                      // KEY_DIR_16 percent of each cap, with integer division truncating; kind 79
                      // adds the full cap, clamped.
                      hitCnt = 0;
                      for (i = 0; i < app.player_max; i++)
                      {
                        chr = app.scr_hensu[269 + i];
                        if (chr < 0) continue;
                        if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
                        {
                          // usable starts at 3 and loses 1 for each part that needed nothing. It
                          // is left at the value from the last slot examined. The check that uses
                          // up the item also accepts hitCnt or useNum, so a fully healthy last
                          // member does not block use when earlier members changed.
                          usable = 3;
                          maxVal = chr_para_get(app, chr, 8);
                          if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) < maxVal)
                          {
                            if (kind == KEY_DIR_31)
                            {
                              addVal = maxVal * KEY_DIR_16 / 100;
                            }
                            else
                            {
                              addVal = maxVal;
                            }
                            sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, addVal);
                            if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > maxVal)
                            {
                              sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, maxVal);
                            }
                          }
                          else
                          {
                            usable--;
                          }
                          maxVal = (short)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
                          if (app.scr_hensu[410 + chr] < maxVal)
                          {
                            if (kind == KEY_DIR_31)
                            {
                              addShort = (short)(maxVal * KEY_DIR_16 / 100);
                            }
                            else
                            {
                              addShort = (short)maxVal;
                            }
                            app.scr_hensu[410 + chr] += addShort;
                            if (app.scr_hensu[410 + chr] > maxVal)
                            {
                              app.scr_hensu[410 + chr] = (short)maxVal;
                            }
                          }
                          else
                          {
                            usable--;
                          }
                          if ((app.scr_hensu[1040 + chr] & 0xBE00) != 0)
                          {
                            app.scr_hensu[1040 + chr] &= 0x4000;
                          }
                          else
                          {
                            usable--;
                          }
                          if (usable != 0)
                          {
                            usable = 1;
                            app.cptDrw |= 2;
                            if (sndDone == 0)
                            {
                              snd_req_sub(app, KEY_DIR_3, 1);
                              sndDone = 1;
                            }
                            played = 1;
                            hitCnt++;
                          }
                        }
                      }
                      // This branch runs a single pass, so at most one item is used up even in
                      // max-use mode.
                      if (hitCnt != 0)
                      {
                        useNum++;
                      }
                      if (useNum == 0)
                      {
                        app.dialogFlg = 2;
                        dialog(app, "使用する必要がありません！");
                      }
                    }
                    else if (kind >= 72 && kind <= 75)
                    {
                      // Kinds 72–75 need the selected character's pair value above 0. They raise
                      // scr_hensu[800+chr] by item_skill_gage_add_tbl[kind - 72], capped at
                      // scr_hensu[792+chr], and repeat with the same early stop as the other
                      // kinds.
                      if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
                      {
                        for (rep = 0; rep < useCnt; rep++)
                        {
                          hitCnt = 0;
                          maxVal = app.scr_hensu[792 + chr];
                          if (app.scr_hensu[800 + chr] < maxVal)
                          {
                            addShort = item_skill_gage_add_tbl[kind - 72];
                            app.scr_hensu[800 + chr] += addShort;
                            if (app.scr_hensu[800 + chr] > maxVal)
                            {
                              app.scr_hensu[800 + chr] = (short)maxVal;
                            }
                            app.cptDrw |= 2;
                            if (sndDone == 0)
                            {
                              snd_req_sub(app, KEY_DIR_3, 1);
                              sndDone = 1;
                            }
                            played = 1;
                            hitCnt++;
                          }
                          else
                          {
                            usable = 0;
                          }
                          if (hitCnt != 0)
                          {
                            useNum++;
                          }
                          else if (useCnt > 1)
                          {
                            break;
                          }
                        }
                        if (useNum == 0)
                        {
                          app.dialogFlg = 2;
                          dialog(app, "すでに最大値なので使用できません！");
                        }
                      }
                      else
                      {
                        usable = 0;
                        app.dialogFlg = 2;
                        dialog(app, "使用できません！");
                      }
                    }
                    else if (kind == KEY_DIR_ASTER)
                    {
                      // Kind KEY_DIR_ASTER stores a result code in scr_hensu[1093]. The code is 10
                      // when the map has no boxes. It is KEY_DIR_16 when some are unopened, with
                      // the count in code_put_work[0]; for example, 5 boxes with 3 opened store 2.
                      // It is KEY_DIR_6 when all are opened. Each code then selects its dialog.
                      int boxMax = map_item_max_get(app, app.scr_hensu[260]);
                      if (boxMax == 0)
                      {
                        app.scr_hensu[1093] = 10;
                      }
                      else
                      {
                        j = tbx_open_num_get(app, app.scr_hensu[299]);
                        if ((boxMax - j) > 0)
                        {
                          app.code_put_work[0] = boxMax - j;
                          app.scr_hensu[1093] = KEY_DIR_16;
                        }
                        else
                        {
                          app.scr_hensu[1093] = KEY_DIR_6;
                        }
                      }
                      app.dialogFlg = 2;
                      int boxMsg = 0;
                      if (app.scr_hensu[1093] == KEY_DIR_26)
                      {
                        usable = 0;
                        dialog(app, "ここでは使用できません！");
                      }
                      else
                      {
                        if (app.scr_hensu[1093] == KEY_DIR_6)
                        {
                          boxMsg = 3;
                        }
                        else if (app.scr_hensu[1093] == KEY_DIR_16)
                        {
                          boxMsg = 4;
                        }
                        if (boxMsg == 0)
                        {
                          dialog(app, "ここには､宝箱はありません･･");
                        }
                        else if (boxMsg == 3)
                        {
                          dialog(app, "ここの宝箱は全て収集済みです！");
                        }
                        else if (boxMsg == 4)
                        {
                          dialog(app, string.Format("ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0]));
                        }
                      }
                    }
                    else if (kind == 68)
                    {
                      // Kind 68 works like kind KEY_DIR_30 but writes scr_hensu[1096], and a
                      // different value into scr_hensu[3]. It leaves encount_off_mode unchanged.
                      app.scr_hensu[1095] = 0;
                      app.scr_hensu[1096] = 200;
                      app.scr_hensu[1096] *= cel_move_cnt;
                      snd_req_sub(app, KEY_DIR_17, 1);
                      played = 1;
                      app.scr_hensu[3] = KEY_DIR_28;
                      app.scr_hensu[0] = 1;
                      app.map_rewrite_flg = 1;
                      app.mnuFlg = 0;
                      app.scr_hensu[7] = 0;
                      app.sftKeyChg = 0;
                      app.sftKeyChg2 = 0;
                      app.not_flip_cnt = 2;
                      kill_menu_ret_all(app);
                      menu_bup_img_delete(app);
                      shared_data.key_spr_not_draw = 0;
                    }
                  }
                  else
                  {
                    // Items without the KEY_DIR_2 bit in itemFlg cannot be used from this menu.
                    usable = 0;
                    app.dialogFlg = 2;
                    dialog(app, "使用できません！");
                  }
                }
                else if (app.selUse != 0)
                {
                  // In item mode 4, no effect runs. Choosing a target other than slot 0 marks the
                  // item as not used.
                  usable = 0;
                }
                // If no effect sound was requested, the KEY_DIR_9 sound plays instead.
                if (played == 0)
                {
                  snd_req_sub(app, KEY_DIR_9, 1);
                }
                // The item is used up when usable, hitCnt or useNum is nonzero. Using it up is
                // allowed when itemFlg lacks the KEY_DIR_18 bit or has the USER_KEY_BUTTON_MAX
                // bit; otherwise a refusal dialog appears. item_chk_cnt carries useNum, so a
                // multi-use removes that many items.
                if ((usable != 0) || (hitCnt > 0) || (useNum > 0))
                {
                  if (((itemFlg & KEY_DIR_18) == 0) || ((itemFlg & USER_KEY_BUTTON_MAX) != 0))
                  {
                    if (useNum > 0)
                    {
                      app.item_chk_cnt = useNum;
                    }
                    item_chk(app, app.have_item_list[app.itemIdx], 0);
                    item_reset(app, 4, 2, 1);
                    // When the last of the item is gone, and the menu is still open with no
                    // dialog, use_item_wait_cnt starts the wait handled at the top of this mode.
                    // Branches that set mnuFlg to 0 skip it.
                    if (get_have_item_num(app, app.use_item_num, 0, 0) == 0)
                    {
                      if (app.mnuFlg != 0 && app.dialogFlg == 0)
                      {
                        app.use_item_wait_cnt = KEY_DIR_6;
                      }
                      app.sftKeyChg2 = 0;
                    }
                  }
                  else
                  {
                    app.dialogFlg = 2;
                    dialog(app, "捨てられません！");
                  }
                }
                // When a dialog was opened, not_flip_cnt is set to 1.
                if (app.dialogFlg != 0)
                {
                  app.not_flip_cnt = 1;
                }
                itemUsed = true;
              }
            }
            // When no use was attempted, keyRes 2 or 3 sets max_use_mode to 0 or 1. With
            // max_use_flg 2 and no _KEY_DIR_SOFT1 press, nothing happens. Any other case cancels:
            // bit 0x80 and sftKeyChg2 are cleared when bit 0x10000000 is clear, otherwise only
            // 0x10000000 is cleared, and the item cursor is rebuilt.
            if (!itemUsed)
            {
              if ((keyRes >= 2) || ((app.max_use_flg == 2) && ((app.joyTrg & _KEY_DIR_SOFT1) == 0)))
              {
                if (keyRes == 2)
                {
                  snd_req_sub(app, KEY_DIR_9, 1);
                  app.max_use_mode = 0;
                }
                else if (keyRes == 3)
                {
                  snd_req_sub(app, KEY_DIR_9, 1);
                  app.max_use_mode = 1;
                }
              }
              else
              {
                snd_req_sub(app, KEY_DIR_9, 1);
                app.use_item_num = -1;
                app.use_item_chr = -1;
                app.item_use_mode = 0;
                if ((app.mnuFlg & 0x10000000) == 0)
                {
                  app.mnuFlg &= -129;
                  app.sftKeyChg2 = 0;
                }
                else
                {
                  app.mnuFlg &= -268435457;
                }
                efe_all_reset(0, 0);
                sel_ctrl_init(app, 1, app.selGrp, 5);
                app.sub_cock_draw_cancel_flg = 0;
              }
            }
            app.cptDrw |= 2;
          }
          else if (((app.max_use_flg == 2) && ((app.joyTrg & 0xC0L) != 0)))
          {
            // While max_use_flg is 2, keys in 0xC0 flip max_use_mode between 0 and 1.
            snd_req_sub(app, KEY_DIR_8, 1);
            app.max_use_mode = (sbyte)((app.max_use_mode + 1) & 1);
          }
          else
          {
            // The target cursor moves only when max_use_flg is not 2. If the cursor did not move,
            // max_use_flg is at least 1 and a key in 0x9 is pressed, (~flg & 3) switches the flag:
            // 1 becomes 2, and 2 becomes 1.
            i = app.selUse;
            if (app.max_use_flg != 2)
            {
              app.selUse = sel_ctrl(app);
            }
            if (((i == app.selUse) && (app.max_use_flg >= 1)) && ((app.joyTrg & 0x9L) != 0))
            {
              snd_req_sub(app, KEY_DIR_8, 1);
              app.max_use_flg = (sbyte)(~app.max_use_flg & 3);
            }
          }
        }
      }
      else if ((app.mnuFlg & 0x2000) != 0)
      {
        // Skill-use mode, on mnuFlg bit 0x2000, has the same wait after use as item mode. Here the
        // wait starts when the remaining points can no longer pay the skill's cost. On leaving,
        // the list is rebuilt over use_zoku_max entries and bit 0x2000 is cleared (-8193 is
        // ~0x2000).
        if (app.use_item_wait_cnt != 0)
        {
          if (app.use_item_wait_cnt > KEY_DIR_1)
          {
            app.use_item_wait_cnt--;
          }
          if ((app.use_item_wait_cnt <= KEY_DIR_1) && ((app.joyTrg & 34048L) != 0))
          {
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
              snd_req_sub(app, KEY_DIR_9, 1);
            }
            else
            {
              snd_req_sub(app, KEY_DIR_9, 1);
            }
            app.use_item_wait_cnt = 0;
            app.use_item_chr = -1;
            app.use_item_num = -1;
            app.item_use_mode = 0;
            app.mnuFlg &= -8193;
            efe_all_reset(0, 0);
            sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
            // Character selection comes back only when the current menu is not entry 2.
            if (app.selMnu != 2)
            {
              app.show_chr_sel = 1;
              app.sub_cock_draw_cancel_flg = 0;
            }
          }
        }
        else
        {
          // A tap on a target in 0xFC000 always yields keyRes 1, so tapping the current target
          // confirms. In skill mode 5, the sub-cursor is also rebuilt over player_max entries.
          keyRes = 0;
          if (((app.joyTrg & 0x500L) == 0) && ((app.joyTrg & 0xFC000L) != 0))
          {
            i = get_sc_key_idx(app.joyTrg & 0xFC000L);
            if (app.selUse != i)
            {
              app.selUse = i;
              if (app.item_use_mode == 5)
              {
                sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
                keyRes = 1;
              }
              else
              {
                keyRes = 1;
              }
            }
            else
            {
              keyRes = 1;
            }
          }
          if (((app.joyTrg & 0x500L) != 0) || (keyRes != 0))
          {
            if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (keyRes != 0))
            {
              // A skill runs in mode 5, or in mode 6 with a target other than slot 0.
              if ((app.item_use_mode == 5) || ((app.selUse != 0) && (app.item_use_mode == 6)))
              {
                int spCost = 0;
                app.joy_wait = 3;
                // The skill id comes from the current list entry. Its row supplies the type
                // (column 2), two effect codes (columns 8 and 9), a range flag (column 3) and a
                // percentage (column 7). spCost and healVal come from the user's order index, and
                // healVal also uses the sum of the user's slots 498, 586 and 960.
                int skill = app.have_item_list[app.itemIdx];
                int skillType = skill_data_tbl[skill][2];
                int eff1 = skill_data_tbl[skill][8];
                int eff2 = skill_data_tbl[skill][9];
                spCost = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[skill][0], skill);
                int healVal = heel_hp_damage_get(app, app.scr_hensu[498 + app.use_item_chr] + app.scr_hensu[586 + app.use_item_chr] + app.scr_hensu[960 + app.use_item_chr], skill, btl_narabi_idx_get(app, app.use_item_chr));
                int endIdx;
                // Skills of type 10, or with effect KEY_DIR_6 or 133, target the selected slot
                // only when column 3 is 0, and every party slot otherwise. All other skills loop
                // over slot 0 alone.
                if ((skillType == 10) || (eff1 == KEY_DIR_6) || (eff2 == KEY_DIR_6) || (eff1 == 133) || (eff2 == 133))
                {
                  if (skill_data_tbl[skill][3] == 0)
                  {
                    chr = app.selUse;
                    endIdx = chr + 1;
                  }
                  else
                  {
                    chr = 0;
                    endIdx = app.player_max;
                  }
                }
                else
                {
                  chr = 0;
                  endIdx = 1;
                }
                int doneCnt = 0;
                int target = 0;
                for (i = chr; i < endIdx; i++)
                {
                  target = app.scr_hensu[269 + i];
                  // Effects are tested in a fixed order and only the first match acts. KEY_DIR_6
                  // clears bit 0x400 if set, or else bit 0x200, so one use fixes one of them.
                  // KEY_DIR_5 works like the item branch that keeps only bit 0x4000. KEY_DIR_3
                  // clears 0x200, KEY_DIR_4 clears 0x400, and 259 clears 0x8000.
                  if ((eff1 == KEY_DIR_6) || (eff2 == KEY_DIR_6))
                  {
                    if ((app.scr_hensu[1040 + target] & SYS_KEY_BUTTON_MOVE_END) != 0)
                    {
                      app.scr_hensu[1040 + target] &= -1025;
                      doneCnt++;
                    }
                    else if ((app.scr_hensu[1040 + target] & SYS_KEY_BUTTON_OFF) != 0)
                    {
                      app.scr_hensu[1040 + target] &= -513;
                      doneCnt++;
                    }
                  }
                  else if ((eff1 == KEY_DIR_5) || (eff2 == KEY_DIR_5))
                  {
                    if ((app.scr_hensu[1040 + target] & 0xBE00) != 0)
                    {
                      app.scr_hensu[1040 + target] &= 0x4000;
                      doneCnt++;
                    }
                  }
                  else if (eff1 == KEY_DIR_3 || eff2 == KEY_DIR_3)
                  {
                    if ((app.scr_hensu[1040 + target] & SYS_KEY_BUTTON_OFF) != 0)
                    {
                      app.scr_hensu[1040 + target] &= -513;
                      doneCnt++;
                    }
                  }
                  else if (eff1 == KEY_DIR_4 || eff2 == KEY_DIR_4)
                  {
                    if ((app.scr_hensu[1040 + target] & SYS_KEY_BUTTON_MOVE_END) != 0)
                    {
                      app.scr_hensu[1040 + target] &= -1025;
                      doneCnt++;
                    }
                  }
                  else if (eff1 == 259 || eff2 == 259)
                  {
                    if ((app.scr_hensu[1040 + target] & 0x8000) != 0)
                    {
                      app.scr_hensu[1040 + target] &= 0x7FFF;
                      doneCnt++;
                    }
                  }
                  else if (eff1 == 133)
                  {
                    if ((app.scr_hensu[1040 + target] & 0x4000) == 0)
                    {
                      app.scr_hensu[1040 + target] |= 0x4000;
                      app.scr_hensu[1029 + target] = 0;
                      doneCnt++;
                      app.dialogFlg = 2;
                      dialog(app, "浮遊状態が切り替わりました！");
                    }
                    else if (fly_down_chk(app, btl_narabi_idx_get(app, target)) != 0)
                    {
                      app.scr_hensu[1040 + target] &= -16385;
                      app.scr_hensu[1029 + target] = 0;
                      doneCnt++;
                      app.dialogFlg = 2;
                      dialog(app, "浮遊状態が切り替わりました！");
                    }
                  }
                  else if (eff1 == 250 || eff2 == 250)
                  {
                    // Effect 250 writes the same values as item kind KEY_DIR_30 but with
                    // encount_off_mode 1. It pays the cost, adds skill experience, increases
                    // counter 1101, closes the menu, and returns at once, so no other target or
                    // message code runs.
                    app.scr_hensu[1095] = 0;
                    app.scr_hensu[1094] = 200;
                    app.scr_hensu[1094] *= cel_move_cnt;
                    snd_req_sub(app, KEY_DIR_17, 1);
                    app.scr_hensu[3] = KEY_DIR_23;
                    app.scr_hensu[0] = 1;
                    app.map_rewrite_flg = 1;
                    app.mnuFlg = 0;
                    app.scr_hensu[7] = 0;
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                    app.not_flip_cnt = 2;
                    app.encount_off_mode = 1;
                    add_chr_sp(app, app.scr_hensu[269 + app.show_chr], -spCost);
                    bskill_exp_add(app, btl_narabi_idx_get(app, app.use_item_chr), skill);
                    Update_Counter(app, 1101, 1);
                    kill_menu_ret_all(app);
                    menu_bup_img_delete(app);
                    shared_data.key_spr_not_draw = 0;
                    return;
                  }
                  // Type 10 skills without a cure effect also heal targets whose pair value is
                  // above 0. The cap is chr_para_get(...,8) but never more than 9999. When column
                  // 8 is 59, the amount becomes column 7 percent of that cap. For example, a cap
                  // of 12000 becomes 9999, and 30 percent gives 2999.
                  if ((skillType == 10) && (healVal > 0) && (eff1 != KEY_DIR_5) && (eff2 != KEY_DIR_5)
                    && (eff1 != KEY_DIR_3) && (eff2 != KEY_DIR_3) && (eff1 != KEY_DIR_4) && (eff2 != KEY_DIR_4)
                    && (eff1 != 259) && (eff2 != 259) && (sint_get2(app, app.scr_hensu, 394 + target, 1115 + target) > 0))
                  {
                    int maxHp = chr_para_get(app, target, 8);
                    if (maxHp > 9999)
                    {
                      maxHp = 9999;
                    }
                    if (skill_data_tbl[skill][8] == 59)
                    {
                      healVal = maxHp * skill_data_tbl[skill][7] / 100;
                    }
                    if (sint_get2(app, app.scr_hensu, 394 + target, 1115 + target) < maxHp)
                    {
                      sint_add2(app, app.scr_hensu, 394 + target, 1115 + target, healVal);
                      if (sint_get2(app, app.scr_hensu, 394 + target, 1115 + target) > maxHp)
                      {
                        sint_set2(app, app.scr_hensu, 394 + target, 1115 + target, maxHp);
                      }
                      doneCnt++;
                    }
                  }
                }
                app.cptDrw |= 2;
                // If no target changed, nothing is paid. A cure-only effect with healVal 0 shows
                // the cannot-use message; anything else shows the already-at-maximum message.
                if (doneCnt == 0)
                {
                  if (((eff1 == 133) || (eff1 == KEY_DIR_5) || (eff1 == KEY_DIR_6) || (eff1 == KEY_DIR_3) || (eff1 == KEY_DIR_4) || (eff1 == 259)) && (healVal == 0))
                  {
                    app.dialogFlg = 2;
                    dialog(app, "使用できません！");
                  }
                  else
                  {
                    app.dialogFlg = 2;
                    dialog(app, "すでに最大値なので使用できません！");
                  }
                  snd_req_sub(app, KEY_DIR_9, 1);
                }
                else
                {
                  // On success, the cost is taken from the character in the show_chr slot, skill
                  // experience is added, and counter 1101 increases. The cost is taken before the
                  // check, so the wait starts as soon as what is left cannot pay for another use.
                  snd_req_sub(app, KEY_DIR_3, 1);
                  Update_Counter(app, 1101, 1);
                  app.use_item_wait_cnt = 0;
                  add_chr_sp(app, app.scr_hensu[269 + app.show_chr], -spCost);
                  bskill_exp_add(app, btl_narabi_idx_get(app, app.use_item_chr), skill);
                  if ((get_chr_sp(app, app.scr_hensu[269 + app.show_chr]) < spCost) && (app.mnuFlg != 0) && (app.dialogFlg == 0))
                  {
                    app.use_item_wait_cnt = KEY_DIR_6;
                  }
                }
                if (app.dialogFlg != 0)
                {
                  app.not_flip_cnt = 1;
                }
              }
            }
            // _KEY_DIR_SOFT1, or slot 0 chosen in mode 6, leaves skill mode. This is checked after
            // any use, so both can happen in the same call.
            if (((app.joyTrg & _KEY_DIR_SOFT1) != 0) || ((app.selUse == 0) && (app.item_use_mode == 6)))
            {
              snd_req_sub(app, KEY_DIR_9, 1);
              app.mnuFlg &= -8193;
              app.item_use_mode = 0;
              efe_all_reset(0, 0);
              sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
              if (app.selMnu != 2)
              {
                app.show_chr_sel = 1;
                app.sub_cock_draw_cancel_flg = 0;
              }
            }
            app.cptDrw |= 2;
          }
          else
          {
            // Without a press or tap, the skill target cursor moves through sel_ctrl.
            app.selUse = sel_ctrl(app);
          }
        }
      }
      else if ((app.mnuFlg & KEY_DIR_2) != 0)
      {
        // A submenu is open, on mnuFlg bit KEY_DIR_2. A back request (_KEY_DIR_SOFT1 or
        // menu_ret_req_flg) is handled only when menu_ret_cancel_flg is 0 and the menu is not
        // sliding. Otherwise menu_exec(app, 0) runs the submenu for this call.
        app.cptDrw |= 2;
        if ((((app.joyTrg & _KEY_DIR_SOFT1) != 0) || (menu_ret_req_flg != 0)) && (menu_ret_cancel_flg == 0) && (app.menu_pos_spd_x == 0))
        {
          menu_ret_req_flg = 0;
          // When mnuFlg has its USER_KEY_BUTTON_MAX bit, a back request only clears bit 0x40 (-65
          // is ~0x40). In phase KEY_DIR_20, it also sets battle_flg.
          if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
          {
            snd_req_sub(app, KEY_DIR_9, 1);
            app.mnuFlg &= -65;
            if ((app.gamPha == KEY_DIR_20))
            {
              app.battle_flg = true;
            }
          }
          else
          {
            if (app.gamPha == 10)
            {
              app.cptDrw |= 8;
            }
            // menu_exec(app, 2) performs the back step. A set menu_ret_snd_cancel_flg suppresses
            // the sound once and is then cleared. The exits below run only when delegate_idx is 0
            // after that call.
            menu_exec(app, 2);
            if (menu_ret_snd_cancel_flg == 0)
            {
              snd_req_sub(app, KEY_DIR_9, 1);
            }
            else
            {
              menu_ret_snd_cancel_flg = 0;
            }
            if (delegate_idx == 0)
            {
              // In phase KEY_DIR_20, backing out closes the whole menu and returns to the command
              // cursor, as the btl_jump close does above.
              if ((app.gamPha == KEY_DIR_20))
              {
                app.mnuFlg = 0;
                app.map_rewrite_flg = 1;
                app.scr_hensu[7] = 0;
                app.joyTrg &= -0x101;
                app.not_flip_cnt = 2;
                app.btl_jump = 0;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);
                app.ply_stat_draw_flg = 1;
                app.sync_time = 80;
                app.ply_stat_draw_flg = 2;
                menu_bup_sub_img_del(app);
              }
              else if ((app.kakin_jump_flg != 0) || (app.review_flg != 0))
              {
                // After a kakin or review jump, the menu closes and the cursors kept in selEqu,
                // selUse and selSubMnu are copied into selSys, selGrp and selAsk before
                // kakin_sel_ctrl_init.
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.review_flg = 0;
                app.kakin_jump_flg = 0;
                app.map_rewrite_flg = 1;
                app.mnuFlg = 0;
                app.cptDrw &= -33;
                app.scr_hensu[7] = 0;
                app.joyTrg &= -0x101;
                app.selSys = app.selEqu;
                app.selGrp = app.selUse;
                app.selAsk = app.selSubMnu;
                kakin_sel_ctrl_init(app, app.selGrp);
              }
              else if (app.scut_save_flg != 0)
              {
                // After a shortcut save, menu_act_time is set to 1, so the close runs on the next
                // call through the countdown branch.
                app.scut_save_flg = 0;
                app.menu_act_time = 1;
                app.not_flip_cnt = 1;
              }
              else
              {
                // Otherwise mnuFlg bit 0x10 is cleared and the map is redrawn.
                app.mnuFlg &= -17;
                app.map_rewrite_flg = 1;
                app.sftKeyChg2 = 0;
              }
            }
          }
        }
        else
        {
          menu_exec(app, 0);
        }
      }
      else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
      {
        // Cancel at the top menu goes back one level: first out of character selection, then out
        // of the battle-menu question, and finally into the close countdown.
        snd_req_sub(app, KEY_DIR_9, 1);
        if (app.show_chr_sel != 0)
        {
          app.show_chr_sel = 0;
          sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
          app.sftKeyChg2 = 0;
        }
        else if (app.menu_btl_flg != 0)
        {
          app.menu_btl_flg = 0;
        }
        else
        {
          app.menu_act_time = 10;
          // These loops fill menu_move_time with delays for the twelve entries. Indices 0–2 get 1,
          // 3, 5; indices 3–5 get 7, 5, 3; indices 6–8 get 5, 3, 1; indices 9–11 get 1, 3, 5.
          for (i = 0; i <= 2; i++)
          {
            app.menu_move_time[i] = 5 - (2 - i) * 2;
          }
          for (i = 5; i > 2; i--)
          {
            app.menu_move_time[i] = 5 - ((i - 3) - 1) * 2;
          }
          for (i = 8; i > 5; i--)
          {
            app.menu_move_time[i] = 5 - ((i - 5) - 1) * 2;
          }
          for (i = 9; i <= 11; i++)
          {
            app.menu_move_time[i] = 5 - (11 - i) * 2;
          }
        }
      }
      else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || ((app.joyTrg & 52613332992L) != 0 && app.menu_act_time == 0))
      {
        // 52613332992 is 0xC3FFFC000. It covers the tap masks tested below: 0xC000, 0xFC000 and
        // 0x3FF00000. Taps count only while menu_act_time is 0.
        int locked = 0;
        if (app.show_chr_sel == 0 && app.menu_btl_flg == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0)
        {
          // A top-level tap on _KEY_DIR_20 sets keyRes 2. Any other tap moves the menu cursor to
          // the tapped entry and clears twitter_button_flg.
          if ((app.joyTrg & _KEY_DIR_20) != 0)
          {
            keyRes = 2;
          }
          else
          {
            i = get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
            twitter_button_flg = 0;
            app.top_change_menu_flg = 0;
            if (app.selMnu != i)
            {
              app.selMnu = i;
              sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
            }
          }
        }
        else if (app.show_chr_sel != 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0)
        {
          // In character selection, tapping a character sets show_chr, and tapping a menu entry
          // (index minus 6) leaves selection. Outside touch_mode, such a tap sets keyRes 1, so it
          // only moves a cursor. In touch_mode, keyRes stays 0 and the entry opens at once.
          if ((app.joyTrg & 0xFC000L) != 0)
          {
            i = get_sc_key_idx(app.joyTrg & 0xFC000L);
            if (app.show_chr != i)
            {
              app.show_chr = (sbyte)i;
              if (touch_mode == 0)
              {
                snd_req_sub(app, KEY_DIR_8, 1);
                keyRes = 1;
              }
            }
          }
          else if ((app.joyTrg & 0x3FF00000L) != 0)
          {
            i = get_sc_key_idx(app.joyTrg & 0x3FF00000L) - 6;
            if (app.selMnu != i)
            {
              app.selMnu = i;
              sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 5, 1);
              app.show_chr_sel = 0;
              if (touch_mode == 0)
              {
                keyRes = 1;
                snd_req_sub(app, KEY_DIR_8, 1);
              }
            }
            else
            {
              keyRes = 1;
            }
          }
        }
        else if (app.menu_btl_flg != 0 && (app.joyTrg & 0xC000L) != 0)
        {
          // When the battle-menu question is shown, a tap in 0xC000 picks the answer. Outside
          // touch_mode, a changed answer only moves the cursor.
          i = get_sc_key_idx(app.joyTrg & 0xC000L);
          if (app.selAsk != i)
          {
            app.selAsk = i;
            if (touch_mode == 0)
            {
              snd_req_sub(app, KEY_DIR_8, 1);
              keyRes = 1;
            }
          }
        }
        // keyRes 1 means the tap only moved a cursor, so nothing opens on this call.
        if (keyRes == 0 || keyRes == 2 || keyRes == 3)
        {
          // bM is indexed by selMnu and has twelve entries, so selMnu must stay between 0 and 11
          // when a menu opens.
          gameSystem.Delegate[] bM = {
            new gameSystem.Delegate(menu_item_init),
            new gameSystem.Delegate(menu_soubi_init),
            new gameSystem.Delegate(menu_stat_init),
            new gameSystem.Delegate(menu_memo_init),
            new gameSystem.Delegate(menu_zukan_init),
            new gameSystem.Delegate(menu_custom_init),
            new gameSystem.Delegate(menu_skill_soubi_init),
            new gameSystem.Delegate(menu_senryaku_init),
            new gameSystem.Delegate(menu_sys_init),
            new gameSystem.Delegate(menu_help_init),
            new gameSystem.Delegate(menu_farm_init),
            new gameSystem.Delegate(menu_kakin_init)
          };
          if (app.show_chr_sel == 0 && app.menu_act_time == 0)
          {
            // && binds tighter than ||, so twitter_req runs when the button is focused with no
            // tap, or when the _KEY_DIR_20 tap set keyRes 2.
            if (twitter_button_flg != 0 && keyRes == 0 || keyRes == 2)
            {
              snd_req_sub(app, KEY_DIR_9, 1);
              twitter_req(app, 0);
            }
            else if (app.menu_btl_flg != 0)
            {
              snd_req_sub(app, KEY_DIR_9, 1);
              // Answer 0 closes the question. Any other answer starts effect 14 and turns soft
              // keys off; while menu_btl_flg stays set, the effect branch at the top of this
              // method runs the warp once efe_draw_flg reports the effect done.
              if (app.selAsk == 0)
              {
                app.menu_btl_flg = 0;
              }
              else
              {
                efe_set(app, 14, 10, 0, 0, 0);
                app.sftKeyChg = 0;
              }
            }
            else
            {
              // Entry 11 is locked while shared_data.crack_flg is set, and any entry is locked
              // when main_menu_lock_chk returns 0. A locked entry does nothing, not even a sound.
              if (((app.selMnu == 11) && (shared_data.crack_flg != 0)) || (main_menu_lock_chk(app, app.selMnu) == 0))
              {
                locked = 1;
              }
              if (locked == 0)
              {
                // Every list and selection cursor is reset before the init delegate runs, so each
                // submenu opens on its first entry with no item or character in use.
                snd_req_sub(app, KEY_DIR_9, 1);
                app.cptDrw &= -9;
                app.mnuFlg |= KEY_DIR_2;
                app.itemIdxSta = 0;
                app.itemIdx = 0;
                app.show_stat_sel = 0;
                app.show_chr = 0;
                app.selGrp = 0;
                app.selSys = 0;
                app.selCurPos = -1;
                app.selCurSubPos = -1;
                app.item_use_mode = 0;
                app.use_item_num = -1;
                app.use_item_chr = -1;
                app.selEqu = 0;
                app.selUse = 0;
                app.selSubMnu = 0;
                app.sftKeyChg2 = 0;
                if (app.gamPha == 10)
                {
                  app.cptDrw |= 2;
                }
                bM[app.selMnu](app);
              }
            }
          }
          else if (app.show_chr_sel != 0)
          {
            // From character selection, the chosen entry opens without resetting the cursors, so
            // the show_chr just chosen is kept.
            snd_req_sub(app, KEY_DIR_9, 1);
            app.mnuFlg |= KEY_DIR_2;
            bM[app.selMnu](app);
          }
        }
      }
      else if (app.show_chr_sel == 0 && app.menu_act_time == 0)
      {
        // With no press, the cursor moves. While the share button is focused, joyCnt bit 1 moves
        // focus to entry 8 and bit 8 moves it to entry 2, unfocusing the button.
        if (twitter_button_flg != 0)
        {
          if ((app.joyCnt & 1) != 0)
          {
            snd_req_sub(app, KEY_DIR_8, 1);
            app.selMnu = 8;
            sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
            twitter_button_flg = 0;
          }
          else if ((app.joyCnt & 8) != 0)
          {
            snd_req_sub(app, KEY_DIR_8, 1);
            app.selMnu = 2;
            sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
            twitter_button_flg = 0;
          }
        }
        else if (app.menu_btl_flg != 0)
        {
          if ((app.joyCnt & 0xC0) != 0)
          {
            snd_req_sub(app, KEY_DIR_8, 1);
            // Bits 0xC0 flip the question cursor between 0 and 1.
            app.selAsk = (app.selAsk + 1) & 1;
          }
        }
        else
        {
          // i keeps the entry from before the move. When sys_save[72] is set, bit 1 on the first
          // row (i / 6 == 0, entries 0–5) or bit 8 on the second row (entries 6–11) focuses the
          // share button. For example, i = 3 with bit 1 focuses it.
          i = app.selMnu;
          app.selMnu = sel_ctrl(app);
          if (app.sys_save[72] != 0)
          {
            if ((i / 6) == 0 && (app.joyCnt & 1) != 0 || (i / 6) == 1 && (app.joyCnt & 8) != 0)
            {
              twitter_button_flg = 1;
            }
          }
        }
      }
      else if (app.show_chr_sel != 0 && (app.joyCnt & 0xC0) != 0)
      {
        // In character selection, keys in 0xC0 move show_chr through sel_ctrl.
        app.show_chr = (sbyte)sel_ctrl(app);
      }
    }
    // In phase 10, cptDrw bit 1 is set when mnuFlg equals KEY_DIR_18. Then every mnuFlg bit is
    // OR-ed into cptDrw, so the flags set by this call reach cptDrw.
    if (app.gamPha == 10 && app.mnuFlg == KEY_DIR_18)
    {
      app.cptDrw |= 1;
    }
    app.cptDrw |= app.mnuFlg;
  }
}
