/*
 * Implements two menu screens as control, draw and back-button triples that each init registers
 * with add_menu: an equipment picker for one slot of the shown character, and a two-tab memo
 * screen whose tabs both use the quest list. Both lists share GameLib fields: have_item_list and
 * have_item_list_max hold the entries, itemIdx is the cursor and itemIdxSta is the first visible
 * index. Paging goes through menu_flick_chk, page_window_touch_ctrl and menu_flick_ctrl, and a
 * pending jump is passed from control to draw in menu_flick_jump_idx. In the equipment screen,
 * bits 0x400000 and 0x800000 of mnuFlg (together 0xc00000) each open a confirmation dialog whose
 * answer is held in selOdr.
 */
using System;

using UnityEngine;


public partial class gameSystem
{
  /// <summary>
  /// The list must be built by soubi_list_set before add_menu, because the control and draw
  /// callbacks index have_item_list from the first frame. scr_hensu[269 + show_chr] is the base
  /// that every slot lookup in this screen adds to soubi_idx_tbl.
  /// </summary>
  void menu_soubi_sub_init(GameLib app)
  {    
    app.joy_wait = 5;
    app.itemIdx = app.itemIdxSta = 0;
    app.genCnt = 0;
    app.show_equ_sel = 1;
    soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
    menu_flick_init(app);
    page_window_touch_init(app);
    add_menu(menu_soubi_sub_ctrl, menu_soubi_sub_draw, menu_soubi_sub_ret);
  }

  /// <summary>
  /// Runs one frame of the equipment picker. While no dialog bit is set it handles paging, cursor
  /// moves and choosing an entry; while a dialog is open it moves selOdr among that dialog's
  /// answers. Equipping calls item_soubi, rebuilds the list and closes the menu.
  /// </summary>
  void menu_soubi_sub_ctrl(GameLib app)
  {
    int idx_dif, flick_flg = 0, cursor_flg = 0, sub_flg;

    // idx_dif becomes the first index of the last 8-entry page, for example 20 entries give 16 and
    // exactly 16 entries give 8, so a full final page is not followed by an empty one.
    idx_dif = (app.have_item_list_max / 8) * 8;
    if (idx_dif == app.have_item_list_max)
    {
      idx_dif -= 8;
    }
    if ((app.mnuFlg & 0xc00000) == 0)
    {
      // 画面スクロール
      flick_flg = menu_flick_chk(app, app.itemIdxSta, idx_dif);

      // ウィンドウ
      if (flick_flg == 0)
      {
        // The page count rounds up, so 20 entries give (20 + 7) / 8 = 3 pages. A return value
        // above zero is the touched page number plus one.
        flick_flg = page_window_touch_ctrl(app, 480, 561, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
        if (flick_flg > 0)
        {
          // Touching the page already shown only resets the page widget, and nothing scrolls.
          if (flick_flg - 1 != app.itemIdxSta / 8)
          {
            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
            menu_flick_set(app, flick_flg - 1, app.itemIdxSta, 8, 0);
          }
          else
          {
            page_window_touch_init(app);
          }
        }
      }
      else if (flick_flg == 2)
      {
        menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
      }
      else if (flick_flg == 3)
      {
        menu_flick_set(app, idx_dif / 8, app.itemIdxSta, 8, 1);
      }
    }

    if (flick_flg == 0)
    {
      // With none of the 0x4c9 bits held in joyCnt, only touch input is read here.
      if ((app.joyCnt & 0x4c9L) == 0)
      {
        if ((app.mnuFlg & 0xc00000) == 0)
        {
          // マウスのみ
          if ((app.joyTrg & 0x3fc000L) != 0)
          {
            // The touched row key gives an offset within the page, which is turned into an
            // absolute list index. A second touch on the entry that is already selected confirms
            // it.
            idx_dif = get_sc_key_idx(app.joyTrg & 0x3fc000L) + app.itemIdxSta;
            if (app.itemIdx != idx_dif)
            {
              snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
              app.itemIdx = idx_dif;
            }
            else
            {
              cursor_flg = 1;
            }
          }
          else if ((app.joyTrg & gameSystem._KEY_DIR_15) != 0 || Input_GetButtonDown(9))
          {
            cursor_flg = 3;
          }
        }
        else
        {
          // スキル画面
          if ((app.joyTrg & 0x1c00000L) != 0)
          {
            // The dialog's answer keys are offset by 8 so that they map to selOdr values 0 to 2.
            // When touch_mode is nonzero, the first touch on an answer confirms it straight away.
            idx_dif = get_sc_key_idx(app.joyTrg & 0x1c00000L) - 8;
            if (app.selOdr != idx_dif)
            {
              app.selOdr = idx_dif;
              if (touch_mode == 0)
              {
                snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
              }
              else
              {
                cursor_flg = 1;
              }
            }
            else
            {
              cursor_flg = 1;
            }
          }
        }
      }

      // 確定
      if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || cursor_flg != 0)
      {
        if (cursor_flg == 3)
        {
          // Viewing skills is allowed only for slots 3 to 8 and for a real item, which is the same
          // test the draw uses to show the skill button.
          if (app.selEqu >= 3 && app.selEqu < 9 && app.have_item_list[app.itemIdx] != 9999)
          {
            // スキル見る
            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
            app.selSys = 4;
            menu_stat_skill_init(app);
          }
        }
        else if ((app.mnuFlg & 0xc00000) != 0 && app.selOdr == 0)
        {
          // ウェポンウィンドウ
          snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
          app.mnuFlg &= ~0xc00000;
        }
        else if ((app.mnuFlg & 0x400000) != 0 && app.selOdr == 2)
        {
          // スキル
          snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
          app.selSys = 1;
          menu_stat_skill_init(app);
        }
        else
        {
          if (app.have_item_list_max > 0)
          {
            if (app.have_item_list[app.itemIdx] == 9999 || app.selEqu < 2 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 0 || chr_soubi_chk(app, app.show_chr, app.have_item_list[app.itemIdx]) == 0 ||
                app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] == app.have_item_list[app.itemIdx])
            {
            sub_flg = 0;
            // For slots 3 to 6, once the 0x400000 dialog has been shown, a result other than 1
            // from ring_soubi_ok_chk blocks the equip. The draw shows the reason for results 0 and
            // -1.
            if (app.selEqu >= 3 && app.selEqu <= 6 && (app.mnuFlg & 0x400000) != 0 && ring_soubi_ok_chk(app, app.show_chr, app.selEqu - 2, app.have_item_list[app.itemIdx]) != 1)
            {
              sub_flg = 1;
            }
            if (sub_flg == 0)
            {
              snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
              // アイテム装備
              sub_flg = app.have_item_list[app.itemIdx];
              if (app.selEqu == 0)
              {
                if (sub_flg != 9999)
                {
                  // For slot 0 each entry indexes a packed value at scr_hensu[1700 + entry]. Its
                  // low byte plus 100 is the item number, and its high byte is kept above bit
                  // KEY_DIR_2 for item_soubi and is also passed to get_wep_param.
                  sub_flg = (Int16)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff);
                  sub_flg = ((Int16)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xff) & 0xff) << gameSystem.KEY_DIR_2 | ((sub_flg & 0xff) + 100);
                  if ((app.mnuFlg & 0x800000) == 0)
                  {
                    // 全員ウェポンチェック
                    for (int i = 0; i < 6; i++)
                    {
                      if (app.scr_hensu[soubi_idx_tbl[3 + i] + app.scr_hensu[269 + app.show_chr]] >= 358)
                      {
                        // ウェポンガンナー以上
                        if (get_wep_param(app, (Int16)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xff), 10 + i) != gameSystem.KEY_DIR_12 &&
                            item_dat_tbl[app.scr_hensu[soubi_idx_tbl[3 + i] + app.scr_hensu[269 + app.show_chr]]][1] != get_wep_param(app, (Int16)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xff), 10 + i) - gameSystem.KEY_DIR_13 ||
                          ace_use_skill_type_tbl[app.scr_hensu[soubi_idx_tbl[3 + i] + app.scr_hensu[269 + app.show_chr]] - 358][1] > get_wep_param(app, (Int16)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xff), 2 + i))
                        {
                          app.selOdr = 0;
                          app.mnuFlg |= 0x800000;
                          break;
                        }
                      }
                    }
                  }
                }
                else
                {
                  // 全員ウェポンチェック
                  if ((app.mnuFlg & 0x800000) == 0)
                  {
                    // When the 9999 entry is chosen for slot 0, only slot 3 is checked, and any
                    // item numbered 358 or higher there opens the same dialog.
                    if (app.scr_hensu[soubi_idx_tbl[3] + app.scr_hensu[269 + app.show_chr]] >= 358)
                    {
                      app.selOdr = 0;
                      app.mnuFlg |= 0x800000;
                    }
                  }
                }
              }
              else if (app.selEqu >= 3 && app.selEqu <= 6 && (app.mnuFlg & 0x400000) == 0 && sub_flg != 9999)
              {
                app.selOdr = 0;
                app.mnuFlg |= 0x400000;
              }

              // A dialog opened during this frame has just set selOdr to 0, so equipping waits
              // until the player answers it.
              if ((app.mnuFlg & 0xc00000) == 0 || app.selOdr != 0)
              {
                item_soubi(app, app.selEqu, sub_flg, app.scr_hensu[269 + app.show_chr], -1, 0);
                // The skill reset and the list rebuild both use the character base, so they must
                // follow item_soubi to see the new equipment.
                ace_skill_reset(app, app.scr_hensu[269 + app.show_chr]);
                soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                app.itemIdx = app.itemIdxSta = 0;
                app.mnuFlg &= ~0xc00000;
                app.show_equ_sel = 0;
                app.joy_wait = 5;
                kill_menu();
              }
            }
          }
          }
        }
      }
      else
      {
        // 上下
        if ((app.mnuFlg & 0xc00000) == 0)
        {
          sub_flg = app.itemIdx;
          // item_csr_ctrl3 moves the cursor over a grid that is 2 columns wide. If it did not
          // move, joyCnt bits 1 and 8 are handled here instead.
          item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
          if (sub_flg == app.itemIdx)
          {
            if ((app.joyCnt & 1L) != 0)
            {
              snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
              // Bit 1 moves the cursor forward 6 entries and then steps back by 2 until it is
              // inside the list, so the column is kept. For example, with 5 entries, index 1
              // becomes 7, then 5, then 3.
              app.itemIdx += 8 - 2;
              while (app.itemIdx >= app.have_item_list_max)
              {
                app.itemIdx -= 2;
              }
            }
            else if ((app.joyCnt & 8L) != 0)
            {
              snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
              // Bit 8 returns the cursor to the first row of the page while keeping its column,
              // for example index 13 with start 8 becomes 9.
              app.itemIdx = app.itemIdxSta + (app.itemIdx % 2);
            }
          }
        }
      }
    }

    // スクロール
    if ((app.mnuFlg & 0xc00000) == 0)
    {
      sub_flg = app.itemIdxSta;
      // While a flick scrolls the list, the cursor moves by the same amount as the page start. A
      // pending jump instead sets both values directly, and the cursor is then limited to the last
      // entry.
      cursor_flg = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
      if (cursor_flg != 0) {
        if (app.menu_flick_jump_idx >= 0) {
          app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
          if (app.menu_flick_jump_csr >= 0) {
            app.itemIdx = app.menu_flick_jump_csr;
          }
          app.menu_flick_jump_idx = app.menu_flick_jump_csr = -1;
        } else {
          app.itemIdx += app.itemIdxSta - sub_flg;
        }
        if (app.itemIdx >= app.have_item_list_max) {
          app.itemIdx = app.have_item_list_max - 1;
        }
      }
    }
    else
    {
      if ((app.joyCnt & 192L) != 0)
      {
        snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
        if ((app.mnuFlg & 0x800000) != 0)
        {
          // The 0x800000 dialog has two answers, so any press toggles between them. The 0x400000
          // dialog has three: bit 128 moves back and wraps 0 to 2, and other presses move forward
          // modulo 3.
          app.selOdr = (app.selOdr + 1) & 1;
        }
        else if ((app.joyCnt & 128L) != 0)
        {
          app.selOdr -= 1;
          if (app.selOdr < 0)
          {
            app.selOdr = 2;
          }
        }
        else
        {
          app.selOdr = (app.selOdr + 1) % 3;
        }
      }
    }
  }

  /// <summary>
  /// Draws the page widget, the item grid, the description of the entry under the cursor, the slot
  /// parameters and the skill button, with any open dialog drawn last over a darkened screen.
  /// </summary>
  void menu_soubi_sub_draw(GameLib app)
  {
    int selEqu, equ_plus_max, d, a;
    d = app.scr_hensu[269 + app.show_chr];

    // 武器、防具、装飾品、クリエイトアイテム、小物アイテム
    if (app.menu_flick_jump_idx >= 0) {
      // While a jump is pending, the page widget already shows the target page with no slide
      // offset.
      page_window_draw(app, 480, 551, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.menu_flick_jump_idx / 8, 0, 960);
    } else {
      page_window_draw(app, 480, 551, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8, app.menu_pos_add_x, 960);
    }

    // 各情報
    window_draw(app, 6, 8, 948, 74, 4, 1, 100);
    window_draw(app, 6, 88, 948, 110, 4, 4, 100);

    // 画面
    drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

    if ((app.mnuFlg & 0xc00000) == 0)
    {
      // The final argument of 14 is only given when no dialog is open. With a dialog open, -1 is
      // passed.
      item_list_draw2(app, 69, 211, 400, 76, 421, 82, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);
      if (app.have_item_list_max > 8)
      {
        // The scroll arrows and their touch keys appear only when there are more than one page of
        // entries. (sysTim / 4) % 4 makes them bob by up to 3 pixels.
        draw_ptn_sub2(app, 244, 10 - (app.sysTim / 4) % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        sys_key_req(gameSystem.KEY_DIR_SC_UP, 10, 290, gameSystem.KEY_DIR_ANA_ALL, 70 - 10, 1, 2);
        draw_ptn_sub2(app, 245, 900 + (app.sysTim / 4) % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        sys_key_req(gameSystem.KEY_DIR_SC_DN, 900 - 5, 290, gameSystem.KEY_DIR_ANA_ALL, 70 - 10, 1, 2);
      }
    }
    else
    {
      item_list_draw2(app, 69, 211, 400, 76, 421, 82, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, -1);
    }

    // The description is skipped while the list is sliding, when menu_pos_spd_x is nonzero.
    if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
    {
      // 装備情報
      a = app.have_item_list[app.itemIdx];
      if (app.selEqu == 0 && a != 9999)
      {
        // Slot 0 entries are decoded in the same way as in the control method, so the description
        // matches the item that would be equipped.
        a = (Int16)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 100;
      }
      __setColor(app, 0xffffff);
      setShadowColor(app, 0);
      if (a != 9999)
      {
        // 直接装備
        if (a >= 100 && a < 538)
        {
          for (int i = 0; i < 2; i++)
          {
            drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(a << 1) + i]), 480, 16 + i * 30, 9);
          }
        }
      }
      else
      {
        drawString_sub(app, "装備を外します", 480, 16, 9);
      }
    }

    // 装備パラメータ
    soubi_param_draw(app, 6, 88, d, -1);

    // Iボタンスキル（詳細）
    selEqu = app.selEqu;
    equ_plus_max = gameSystem.KEY_DIR_15;
    // Entries that cannot open the skill view are drawn with -1 for the slot and the maximum.
    if (app.selEqu < 3 || app.selEqu >= 9 || app.have_item_list[app.itemIdx] == 9999)
    {
      selEqu = -1;
      equ_plus_max = -1;
    }
    skill_chk_btn_draw(app, 8, 580, selEqu, equ_plus_max);

    if ((app.mnuFlg & 0x800000) != 0)
    {
      string[] str = new string[] { "武器を外すと装備している結晶石も", "装備から外されますがよろしいですか？" };
      string[] ans = new string[] { "キャンセル", "装備を外す" };
      fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
      // The built-in message and answers are used only for the 9999 entry, and table entry
      // KEY_DIR_MAX is used for real items.
      if (app.have_item_list[app.itemIdx] != 9999)
      {
        str = menu_sel_str_tbl[gameSystem.KEY_DIR_MAX];
        ans = menu_sel_ans_str_tbl[gameSystem.KEY_DIR_MAX];
      }
      sel_window_draw(app, 8, 205, str, ans, 2, app.selOdr, gameSystem.KEY_DIR_8, 0);
      app.clrDrw |= 0x800000;
    }

    if ((app.mnuFlg & 0x400000) != 0)
    {
      string[] str = new string[2];
      int[] add_w = new int[3];
      // The same ring_soubi_ok_chk result that blocks equipping in the control method chooses
      // which error line is shown here, and a result other than 1 sets add_w[1].
      int b2 = ring_soubi_ok_chk(app, app.show_chr, app.selEqu - 2, app.have_item_list[app.itemIdx]);
      str[0] = item_nam_tbl[app.have_item_list[app.itemIdx]] + menu_sel_str_tbl[57][0];
      str[1] = menu_sel_str_tbl[57][1];
      if (b2 != 1) {
        add_w[1] = 1;
      }
      fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
      sel_window_draw_sub(app, 8, 205, str, menu_sel_ans_str_tbl[57], add_w, 3, app.selOdr, gameSystem.KEY_DIR_8, 0, 0, 0);
      if (b2 == 0)
      {
        __setColor(app, 0xff432e);
        drawString_sub(app, "スロットの属性が合っていないので装備できません。", 480, 267, 9);
      }
      else if (b2 == -1)
      {
        __setColor(app, 0xff432e);
        drawString_sub(app, "スロットＬＶが足りないので装備できません。", 480, 267, 9);
      }
      app.clrDrw |= 0x400000;
    }
  }

  /// <summary>
  /// The back button first closes an open dialog, and it leaves the equipment screen only if no
  /// dialog is open.
  /// </summary>
  void menu_soubi_sub_ret(GameLib app)
  {
    if ((app.mnuFlg & 0xc00000) != 0)
    {
      app.mnuFlg &= ~0xc00000;
    }
    else
    {
      app.show_equ_sel = 0;
      kill_menu();
    }
  }
  /// <summary>
  /// selOptSta is 1 when input goes to the quest list and 0 when it goes to the tab bar, so the
  /// screen starts on the list. selSys chooses which of the two tabs menu_quest_init loads.
  /// </summary>
  void menu_memo_init(GameLib app)
  {
    app.sftKeyChg = 3;
    app.selSys = app.selOpt = 0;
    app.selOptSta = 1;
    sel_ctrl_init(app, 1, app.selOpt, 2);
    menu_quest_init(app);
    app.sub_cock_draw_cancel_flg = 1;
    add_menu(menu_memo_ctrl, menu_memo_draw, menu_memo_ret);
  }
  
  /// <summary>
  /// Touching a tab switches to it and keeps focus on the list. Otherwise, while the tab bar has
  /// focus, sel_ctrl moves selOpt. Any change of tab loads the matching list again.
  /// </summary>
  void menu_memo_ctrl(GameLib app)
  {
    int a = 0, b, c;
    c = app.selOpt;
    if ((app.joyCnt & 0x4c9L) == 0 && 
        (app.joyTrg & 0x18000L) != 0)
      {
        // マウスのみ
        b = get_sc_key_idx(app.joyTrg & 0x18000L) - 1;
      if (b != app.selOpt)
      {
        snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
        app.selOpt = b;
        sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
        a = 1;
        app.selOptSta = 1;
      }
      }

    // 上下
    if (app.selOptSta == 0 || a != 0)
    {
      // Either bit 1 or bit 8 returns focus from the tab bar to the list.
      if ((app.joyCnt & 9L) != 0)
      {
        app.selOptSta = 1;
      }
      else 
      {
        if (a == 0)
        {
          app.selOpt = sel_ctrl(app);
        }
      }

      // 選択メニュー変更判定
      if (c != app.selOpt) {
        app.selSys = app.selOpt;
        // Both tabs map to menu_quest_init, which chooses its list from selSys.
        gameSystem.Delegate[] a2=new gameSystem.Delegate[] {menu_quest_init, menu_quest_init};
        app.sub_cock_draw_cancel_flg = 1;
        a2[app.selSys](app);
      }
    }
    else
    {
      menu_quest_ctrl(app);
    }
  }
  
  /// <summary>
  /// Draws the two tab buttons with touch keys KEY_DIR_1 and KEY_DIR_1 + 1. A tab is highlighted in
  /// yellow only while the tab bar has focus and the sys_save setting at index KEY_DIR_17 is
  /// nonzero, and the active tab gets an extra frame.
  /// </summary>
  void menu_memo_draw(GameLib app)
  {
    int a, bx, by, b13 = 1;
    int sel, uv, bo;

    for (a = 0; a < 2; a++)
    {
      bx = 8 + sel_btn_pos_tbl[b13, 0] + a * sel_btn_pos_tbl[b13, 2];
      by = 556;
      __setColor(app, 0xffffff);
      sel = 0;
      uv = gameSystem.KEY_DIR_2;
      bo = 100;
      if (a == app.selOpt && app.sys_save[gameSystem.KEY_DIR_17] != 0 && app.selOptSta == 0)
      {
        sel = 4;
        uv |= 0x4000;
        __setColor(app, 0xffff00);
      }
      window_draw(app, bx, by, sel_btn_pos_tbl[b13, 1], 70, uv, sel, bo);

      drawString_sub(app, menu_sel_ans_str_tbl[gameSystem.KEY_DIR_15][a], bx + sel_btn_pos_tbl[b13, 1] / 2, by + gameSystem.KEY_DIR_10, 9);
      if (a == app.selSys)
      {
        window_draw(app, bx - 6, by - 6, sel_btn_pos_tbl[b13, 1] + 8 + 4, 70 + 9 + 3, gameSystem.SYS_KEY_BUTTON_ON, 8 + 3, 100);
      }

      sys_key_req(gameSystem.KEY_DIR_1 + a, bx, by, sel_btn_pos_tbl[b13, 1], 70, 1, 2);
    }

    menu_quest_draw(app);
  }
  
  void menu_memo_ret(GameLib app)
  {
    // Restores the parent menu's selection cursor from selMnu before the screen closes.
    sel_ctrl_sub_init(app, 2, app.selMnu, gameSystem.KEY_DIR_SC_UP, 6, 1);
    app.sub_cock_draw_cancel_flg = 0;
    app.genCnt = 0;
    kill_menu();
  }
  /// <summary>
  /// show_quest is taken from selSys, so 0 gives the "STORY" list and 1 gives the quest list.
  /// </summary>
  void menu_quest_init(GameLib app)
  {
    app.show_quest = (sbyte)app.selSys;
    app.sftKeyChg = 3;
    app.sftKeyChg2 = 0;
    app.selCurPos = -1;
    if (app.show_quest == 0)
    {
      app.itemIdx = app.itemIdxSta = 0;
      app.have_item_list_max = 0;
      set_quest_list(app, app.selSys);
      // The list opens at get_top_quest_no, with a negative result treated as 0. For example, with
      // 5 entries a result of 4 or more sets the page start to 4, a result of 2 sets it to 2, and
      // 0 leaves it at 0.
      app.itemIdx = get_top_quest_no(app);
      if (app.itemIdx < 0)
      {
        app.itemIdx = 0;
      }
      else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
      {
        app.itemIdxSta = app.have_item_list_max - 1;
      }
      else if (app.itemIdx >= 1)
      {
        app.itemIdxSta = app.itemIdx;
      }
    }
    else
    {
      set_quest_list(app, app.selSys);
      app.itemIdxSta = 0;
      app.itemIdx = get_top_quest_no(app);
      if (app.itemIdx < 0)
      {
        app.itemIdx = 0;
      }
      else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
      {
        app.itemIdxSta = app.have_item_list_max - 1;
      }
      else if (app.itemIdx >= 1)
      {
        app.itemIdxSta = app.itemIdx;
      }
    }
    app.genCnt = 0;
    app.menu_title = "STORY";
    if (app.show_quest == 1)
    {
      // For the quest tab, genCnt counts entries numbered 9000 or above, or whose scr_flg at 400 +
      // entry equals 1. The control method needs at least one such entry before a jump is allowed.
      for (int i = 0; i < app.have_item_list_max; i++)
      {
        if (app.have_item_list[i] >= 9000 || app.scr_flg[400 + app.have_item_list[i]] == 1)
        {
          app.genCnt++;
        }
      }
      app.menu_title = "クエスト";
    }

    menu_flick_init(app);
    page_window_touch_init(app);

    app.sub_cock_draw_cancel_flg = 1;
  }
  /// <summary>
  /// Runs the quest list, which shows one entry per flick step. It handles page touches, choosing
  /// an entry to jump with get_quest_no_end_num, the bits that return focus to the tabs, and moving
  /// to the previous or next entry with wrap-around. The cursor then follows the scroll position.
  /// </summary>
  void menu_quest_ctrl(GameLib app)
  {
    int a, b, c, d, e, f = app.show_quest;

    // ダウンロード&スクロール
    c = menu_flick_chk(app, app.itemIdxSta, app.have_item_list_max - 1);
    if (c == 0)
    {
      if (app.show_quest == 0)
      {
        // The story list is shown as pages of 10 entries and the quest list as pages of 5. Unlike
        // the equipment screen, the flick target here is an entry index, which is (page - 1) times
        // the page size.
        c = page_window_touch_ctrl(app, 480, 94, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, (app.have_item_list_max + 10 - 1) / 10, app.itemIdxSta / 10);
      }
      else
      {
        c = page_window_touch_ctrl(app, 480, 94, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, (app.have_item_list_max + 5 - 1) / 5, app.itemIdxSta / 5);
      }
      if (c > 0)
      {
        if (app.show_quest == 0)
        {
          if ((c - 1) * 10 != app.itemIdxSta)
          {
            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
            menu_flick_set(app, (c - 1) * 10, app.itemIdxSta, 1, 0);
          }
          else
          {
            page_window_touch_init(app);
          }
        }
        else
        {
          if ((c - 1) * 5 != app.itemIdxSta)
          {
            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
            menu_flick_set(app, (c - 1) * 5, app.itemIdxSta, 1, 0);
          }
          else
          {
            page_window_touch_init(app);
          }
        }
      }
    }
    else if (c == 2)
    {
      menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
    }
    else if (c == 3)
    {
      menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
    }

    if (c == 0)
    {
      a = 0;
      if ((app.joyCnt & 0x4c9L) == 0 && (app.joyTrg & gameSystem._KEY_DIR_0) != 0)
      {
        // マウスのみ
        a = 1;
      }
      if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || a != 0)
      {
        // The story list does not allow a jump from its last entry, and the quest list needs a
        // nonzero genCnt.
        if (f == 0 && app.itemIdx != app.have_item_list_max - 1 || f == 1 && (app.genCnt >= 2 || app.genCnt == 1))
        {
          b = get_quest_no_end_num(app, 0, app.itemIdx, 1);
          if (b >= 0)
          {
            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
            // The new page start is worked out on the cursor fields, but only saved as
            // menu_flick_jump_idx. Both fields are then restored, so the jump takes effect only
            // when menu_flick_ctrl reports the finished slide.
            d = app.itemIdx;
            e = app.itemIdxSta;
            app.itemIdx = b;
            if (app.have_item_list_max > 1)
            {
              if (app.itemIdx > app.itemIdxSta)
              {
                app.itemIdxSta = app.itemIdx;
              }
              else if (app.itemIdx < app.itemIdxSta)
              {
                if (app.itemIdx < 1)
                {
                  app.itemIdxSta = 0;
                }
                else
                {
                  app.itemIdxSta = app.itemIdx;
                }
              }
            }
            app.menu_flick_jump_idx = app.itemIdxSta;
            app.menu_pos_add_x = 0;
            app.menu_pos_spd_x = -1;
            app.itemIdx = d;
            app.itemIdxSta = e;
          }
        }
      }
      else if ((app.joyCnt & 9L) != 0)
      {
        snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
        app.selOptSta = 0;
        app.selOpt = app.selSys;
        sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
      }
      else if (app.have_item_list_max > 1)
      {
        if ((app.joyCnt & 128L) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0)
        {
          snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
          // A speed of 1 slides to the previous entry. At the first entry it wraps to the last one
          // instead.
          if (app.itemIdx > 0)
          {
            app.menu_pos_add_x = 0;
            app.menu_pos_spd_x = 1;
          }
          else
          {
            menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
          }
        }
        else if ((app.joyCnt & 64L) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0)
        {
          snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
          // A speed of -1 slides to the next entry. At the last entry it wraps back to 0.
          if (app.itemIdx < app.have_item_list_max - 1)
          {
            app.menu_pos_add_x = 0;
            app.menu_pos_spd_x = -1;
          }
          else
          {
            menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
          }
        }
      }
    }

    // スクロール
    c = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
    // With one entry per step, the cursor always equals the page start once a scroll finishes.
    if (c != 0) {
      if (app.menu_flick_jump_idx >= 0) {
        app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
        app.menu_flick_jump_idx = -1;
      } else {
        app.itemIdx = app.itemIdxSta;
      }
    }
  }
}
