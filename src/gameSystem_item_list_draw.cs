/*
 * Draws and handles input for two kinds of menu lists: a grid of window cells that scrolls by
 * drag, and a wrap-around drum-roll picker. item_list_draw lays out the cells from draw_idx_sta
 * and picks the text, icons and colors for each one by draw_type; item_list_ctrl turns a tap or a
 * shortcut key into a selection index. dram_roll_item_draw and dram_item_list_ctrl do the same for
 * a drum-roll picked by drag_id, and they share the per-id arrays for rows, item count and value,
 * string and icon lists. When app.list_camera_cancel is 0, both draw methods flush and open a clip
 * region before their loop, then flush and reset it afterwards.
 */
using System;
using UnityEngine;

public partial class gameSystem
{

  private void item_list_draw(gameSystem.GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st)
  {
    int itemX, itemY, cnt, work, idx, dragMove, monRecSize, monNo;
    int cursorOn = 1;
    // rowMax keeps the original visible count, because draw_dip_max may grow by one row below. The
    // clip height and the bottom fade are both based on rowMax.
    int rowMax = draw_dip_max;
    int leftPad = 0;
    string str;
    int baseX = itemX = x;
    int baseY = itemY = y;

    // drag_button_draw_ctrl may shift x, y and draw_idx_sta by the current scroll, and returns
    // nonzero while the list is moving.
    dragMove = drag_button_draw_ctrl(0, ref x, ref y, ref draw_idx_sta);
    if (dragMove != 0)
    {
      // While dragging, one extra row is drawn so a row that is partly scrolled in is filled, but
      // only if items remain past the window. Example: list_max 20, draw_dip_max 6, x_line 2,
      // draw_idx_sta 10 gives 10 < 14, so 8 cells are drawn.
      if (draw_idx_sta < list_max - draw_dip_max)
      {
        draw_dip_max += x_line;
      }
      cursorOn = 0;
    }
    if (draw_type == 9)
    {
      leftPad = KEY_DIR_2;
    }
    if (app.list_camera_cancel == 0)
    {
      int colWidth = xwh;
      // When xwh is 0 the clip width falls back to the cell width wh.
      if (xwh == 0)
      {
        colWidth = wh;
      }
      int clipW = colWidth * x_line + leftPad;
      // The clip height is the visible rows times the row pitch, minus the gap under the last row.
      // Example: wht 80, ht 70, rowMax 6, x_line 2 gives 80*6/2 - 10 = 230.
      int clipH = wht * rowMax / x_line - (wht - ht);
      // Pending draws are flushed first so they are not cut by the new clip region.
      req_flush(1);
      g2d_req_init(layer_zoom[cam_layer], (float)(itemX - leftPad + screen_ofx), (float)(itemY - screen_ofy), (float)clipW, (float)clipH, (float)(clipW / 2), (float)(clipH / 2));
      clip_enable_flg = false;
      // After this, x and y are relative to the clip origin, so the loop below draws in clip
      // space.
      x -= itemX - leftPad + screen_ofx;
      y -= itemY + screen_ofy;
    }

    idx = draw_idx_sta;
    for (cnt = 0; cnt < draw_dip_max; cnt++, idx++)
    {
      // Cells fill row by row: the column is cnt % x_line and the row is cnt / x_line. Example:
      // with x_line 2, cnt 5 is column 1, row 2.
      itemX = x + cnt % x_line * xwh;
      itemY = y + cnt / x_line * wht;
      int alpha = 100;
      int winType = KEY_DIR_2;
      int winColor = 0;
      __setColor(app, 16777215);
      setShadowColor(app, 0);
      // A stop_sel of -2 hides the cursor highlight. The highlight is also off while dragging.
      if (idx == now_sel && cursorOn != 0 && stop_sel != -2)
      {
        winType |= 16384;
        winColor = 4;
        __setColor(app, 16776960);
      }
      if (draw_type == 0)
      {
        // For draw_type 0 this overrides the highlight style set above. It applies to the selected
        // entry when it is not entry 0, selGrp is 0 and selOptSta is set.
        if (idx == now_sel && idx != 0 && app.selGrp == 0 && app.selOptSta != 0)
        {
          winType = 8;
          winColor = 4;
        }
      }
      else if (draw_type == KEY_DIR_SC_DN)
      {
        if (idx < list_max)
        {
          // Scans six scr_hensu slots from 1251 for this item's id plus one. A match leaves work
          // below 6 and gives winColor 9.
          for (work = 0; work < 6; work++)
          {
            if (app.scr_hensu[1251 + work] == app.have_item_list[idx] + 1)
            {
              break;
            }
          }
          if (work < 6)
          {
            winColor = 9;
          }
          work = app.have_item_list[idx];
          // Ids of 9000 and above are indirect: the real quest index is read from scr_hensu[3690 +
          // id - 9000]. Example: 9002 reads scr_hensu[3692].
          if (app.have_item_list[idx] >= 9000)
          {
            work = app.scr_hensu[3690 + work - 9000];
          }
          try
          {
            // The entry is dimmed when scr_hensu[KEY_DIR_12] is below the quest's first table
            // value, the same value printed as the minimum rank further down.
            if (app.scr_hensu[KEY_DIR_12] < quest_data_tbl[work][0])
            {
              alpha = KEY_DIR_ANA_ALL;
            }
          }
          catch (Exception)
          {
            // If the lookup fails, the error is logged and the cell is drawn at full alpha.
            Debug.LogError("K= :" + work + " app.have_item_list[idx]=" + app.have_item_list[idx]);
          }
        }
      }
      else if (draw_type == 14 && idx < list_max && list[idx] >= 9000)
      {
        winColor = 9;
      }

      // Slots past the list end still draw an empty window, so the grid keeps its shape during a
      // drag or at the end of the list.
      if (idx >= list_max)
      {
        window_draw(app, itemX, itemY, wh, ht, 1, 4, 100);
      }
      else
      {
        window_draw(app, itemX, itemY, wh, ht, winType, winColor, alpha);
        if (sys_key_st >= 0)
        {
          // A touch area is registered per visible slot, numbered sys_key_st + cnt. A negative
          // sys_key_st registers none.
          sys_key_req(sys_key_st + cnt, itemX, itemY, wh, ht, 1, 2);
        }
        if (alpha != 100)
        {
          __setColor(app, 9737364);
        }
        if (draw_type == 0)
        {
          // draw_str_tbl holds three strings per id. Index id*3 and id*3+2 go on two lines on the
          // left, and id*3+1 goes 400 pixels to the right with alignment 9.
          drawString_sub(app, draw_str_tbl[list[idx] * 3], itemX + KEY_DIR_10, itemY + 14, 8);
          drawString_sub(app, draw_str_tbl[list[idx] * 3 + 2], itemX + KEY_DIR_10, itemY + KEY_DIR_ANA_ALL, 8);
          __setColor(app, 16777215);
          drawString_sub(app, draw_str_tbl[list[idx] * 3 + 1], itemX + KEY_DIR_10 + 400, itemY + 14, 9);
        }
        else if (draw_type == 9)
        {
          // Values above -1 are entries, -1 is an unknown placeholder, and lower values are
          // headings: -2 maps to zukan_kasira_str[0], -3 to [1]. The entry text is looked up by
          // list position idx, not by value.
          if (list[idx] > -1)
          {
            drawString_sub(app, draw_str_tbl[idx], itemX + KEY_DIR_16, itemY + KEY_DIR_3, 8);
            // Pattern 258 marks entries whose shop_price_list value at this position is nonzero.
            if (app.shop_price_list[idx] != 0)
            {
              draw_ptn(app, 258, itemX, itemY);
            }
          }
          else if (list[idx] == -1)
          {
            drawString_sub(app, "？？？？？？？？？", x + KEY_DIR_16, itemY + KEY_DIR_3, 8);
          }
          else
          {
            str = string.Format("【{0}】", zukan_kasira_str[list[idx] * -1 - 2]);
            drawString_sub(app, str, x + KEY_DIR_16, itemY + KEY_DIR_3, 8);
          }
        }
        else if (draw_type == KEY_DIR_SC_UP)
        {
          // The value 9999 is a special entry drawn as text only.
          if (list[idx] == 9999)
          {
            drawString_sub(app, "装備を外す", itemX + 65, itemY + 14, 8);
          }
          else
          {
            // The EN cost comes from skill_data_tbl row list[idx] - 358, so ids here are expected
            // to be 358 or more.
            draw_ptn_sub2(app, get_item_icon(list[idx]), itemX + KEY_DIR_4, itemY + KEY_DIR_SC_UP, 58, 58, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            drawString_sub(app, item_nam_tbl[list[idx]], itemX + USER_KEY_BUTTON_MAX, itemY + KEY_DIR_2, 8);
            setFont(0, KEY_DIR_2);
            drawString_sub(app, "ＥＮ", itemX + 284 + 8 - 3, itemY + 11, 8);
            draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[list[idx] - 358][0], list[idx] - 358), 1, itemX + 350 - 2, itemY + KEY_DIR_16, 1, 8, KEY_DIR_1);
            setFont(0, KEY_DIR_10);
          }
        }
        else if (draw_type == KEY_DIR_SC_DN)
        {
          int questCategory;
          int questNo = list[idx];
          int questId = questNo;
          // The category is 2 for ids of 9000 and above, 0 below 14, and 1 otherwise. It picks the
          // quest_kind label and the rank text.
          if (questId >= 9000)
          {
            questCategory = 2;
          }
          else if (questId < 14)
          {
            questCategory = 0;
          }
          else
          {
            questCategory = 1;
          }
          if (list[idx] >= 9000)
          {
            questId = app.scr_hensu[3690 + questId - 9000];
          }
          draw_ptn(app, 286 + quest_data_tbl[questId][1], itemX + 14, itemY + 14);
          setFont(0, KEY_DIR_4);
          drawString_sub(app, get_pname_chg(app, quest_name_tbl[questId]), itemX + KEY_DIR_ANA_ALL3, itemY + KEY_DIR_SC_UP, 8);
          setFont(0, KEY_DIR_2);
          __setColor(app, 16777215);
          if (questCategory == 2)
          {
            // Category 2 shows no rank requirement, so quest_data_tbl is not read for the rank.
            drawString_sub(app, "最低RANK: ALL", itemX + 250, itemY + KEY_DIR_SC_UP, 8);
          }
          else
          {
            drawString_sub(app, "最低RANK: " + hunter_rank_str[quest_data_tbl[questId][0]], itemX + 250, itemY + KEY_DIR_SC_UP, 8);
          }
          setFont(0, 14);
          __setColor(app, 14737663);
          drawString_sub(app, quest_kind[questCategory], itemX + KEY_DIR_ANA_ALL3 + 200 - KEY_DIR_26, itemY + KEY_DIR_21, 8);
          setFont(0, KEY_DIR_2);
          drawString_sub(app, quest_mini_setumei_tbl[questId], itemX + KEY_DIR_ANA_ALL3, itemY + KEY_DIR_20, 8);
          // quest_exp_get receives the raw list value questNo, not the resolved questId.
          drawString_sub(app, "獲得EXP : " + quest_exp_get(app, questNo), itemX + 250, itemY + KEY_DIR_20, 8);
          setFont(0, KEY_DIR_10);
        }
        else if (draw_type == 14 || draw_type == KEY_DIR_2)
        {
          if (list[idx] > -1)
          {
            // The monster number is the low 9 bits (0 to 511) of a scr_hensu slot. The slot is at
            // 3245 + id for normal ids and at 3229 + (id - 9000) for ids of 9000 and above.
            if (list[idx] < 9000)
            {
              monNo = app.scr_hensu[3245 + list[idx]] & 511;
            }
            else
            {
              monNo = app.scr_hensu[3229 + (list[idx] - 9000)] & 511;
            }
            str = draw_str_tbl[idx];
            if (app.monster_all_data != null)
            {
              // Bytes 2 and 3 of monster_all_data form the record size, low byte first. The field
              // offset skips a 4-byte header and counts in 4-byte units: record monNo, field
              // KEY_DIR_SC_DN - 6.
              monRecSize = (app.monster_all_data[3] & 255) << 8 | app.monster_all_data[2] & 255;
              work = 4 + (monNo * monRecSize + KEY_DIR_SC_DN - 6) * 4;
              // Joins the four bytes into one value, with byte work+3 highest and byte work
              // lowest. The value indexes both mon_zoku_icon_tbl and zukan_zoku_name_tbl.
              work = (app.monster_all_data[work + 3] & 255) << KEY_DIR_10 | (app.monster_all_data[work + 2] & 255) << KEY_DIR_2 | (app.monster_all_data[work + 1] & 255) << 8 | app.monster_all_data[work] & 255;
              draw_ptn_sub(app, mon_zoku_icon_tbl[work], itemX + KEY_DIR_4, itemY + 10, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
              setFont(0, KEY_DIR_2);
              // If the name lookup throws, the line is drawn again without the name.
              try
              {
                drawString_sub(app, "素材No :" + get_str_large_num(app, gousei_group_tbl[monNo] + 1, 2) + " " + zukan_zoku_name_tbl[work], itemX + 230 + KEY_DIR_26 - 4, itemY + KEY_DIR_3, 8);
              }
              catch (Exception)
              {
                drawString_sub(app, "素材No :" + get_str_large_num(app, gousei_group_tbl[monNo] + 1, 2), itemX + 230 + KEY_DIR_26 - 4, itemY + KEY_DIR_3, 8);
              }
              setFont(0, KEY_DIR_10);
            }
            // Only draw_type 14 marks entries with pattern 258, and here it is for a zero
            // shop_price_list value, unlike the rule in draw_type 9.
            if (app.shop_price_list[idx] == 0 && draw_type == 14)
            {
              draw_ptn(app, 258, itemX, itemY);
            }
          }
          else if (list[idx] == -13)
          {
            str = "はずす";
          }
          else
          {
            // Negative values other than -13 are headings, decoded as in draw_type 9. The one str
            // is then drawn for all three cases.
            str = string.Format("【{0}】", zukan_kasira_str[list[idx] * -1 - 2]);
          }
          setFont(0, KEY_DIR_4);
          drawString_sub(app, str, itemX + USER_KEY_BUTTON_MAX, itemY + KEY_DIR_2, 8);
          setFont(0, KEY_DIR_10);
        }
        else if (draw_type == KEY_DIR_1)
        {
          if (list[idx] > -1)
          {
            // The text is taken by id. Ids 260 to 357 show a DEF value from amr_def_tbl, and ids
            // 358 to 464 show an EN value from skill_data_tbl.
            str = draw_str_tbl[list[idx]];
            if (list[idx] >= 260 && list[idx] < 358)
            {
              setFont(0, KEY_DIR_2);
              drawString_sub(app, "ＤＥＦ", itemX + 270 - 3, itemY + 11, 8);
              draw_kazu_str_sub(app, amr_def_tbl[list[idx] - 260], 1, itemX + 320 + KEY_DIR_18 - 2, itemY + KEY_DIR_16, 1, 8, KEY_DIR_1);
            }
            else if (list[idx] >= 358 && list[idx] < 465)
            {
              setFont(0, KEY_DIR_2);
              drawString_sub(app, "ＥＮ", itemX + 270 - 3, itemY + 11, 8);
              draw_kazu_str_sub(app, skill_data_tbl[list[idx] - 358][0], 1, itemX + 320 - 2, itemY + KEY_DIR_16, 1, 8, KEY_DIR_1);
              setFont(0, KEY_DIR_10);
            }
            draw_ptn_sub2(app, get_item_icon(list[idx]), itemX + KEY_DIR_2 + 2, itemY + 14 - 4, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            // Pattern 258 marks entries whose shop_buy_num_list value at this position is 0.
            if (app.shop_buy_num_list[idx] == 0)
            {
              draw_ptn(app, 258, itemX, itemY);
            }
          }
          else if (list[idx] == -1)
          {
            str = "？？？？？？？？？";
          }
          else
          {
            str = string.Format("【{0}】", zukan_kasira_str[list[idx] * -1 - 2]);
          }
          setFont(0, KEY_DIR_4);
          drawString_sub(app, str, itemX + USER_KEY_BUTTON_MAX, itemY + KEY_DIR_2, 8);
          setFont(0, KEY_DIR_10);
        }
      }
    }

    if (app.list_camera_cancel == 0)
    {
      // Restores the full camera and clipping, so drawing after this call is not cut.
      req_flush(1);
      g2d_req_init(layer_zoom[cam_layer]);
      clip_enable_flg = true;
    }
    if (stop_sel != -2)
    {
      // The top fade shows when items lie above the window or the list is mid-drag with a y
      // offset. The bottom fade shows when items lie below.
      if (draw_idx_sta > 0 || dragMove != 0 && y != 0)
      {
        fillRectGradationRGB(baseX, baseY - 2, wh, ht / 2, 0, 0, 100, 0, 0);
      }
      if (draw_idx_sta + draw_dip_max < list_max || dragMove != 0 && y != 0)
      {
        // The bottom fade sits over the lower half of the last original row. Example: baseY 100,
        // wht 80, rowMax 3, ht 70 gives 100+160+70-35+2 = 297, with height 35.
        fillRectGradationRGB(baseX, baseY + wht * (rowMax - 1) + ht - ht / 2 + 2, wh, ht / 2, 0, 0, 0, 100, 0);
      }
    }
  }

  /// <summary>
  /// Returns the new selection index. A drag tap is handled first: in sel_mode 0 the first tap
  /// moves the cursor and a tap on the current item confirms it, while other modes select and
  /// confirm in one tap. Confirming sets _KEY_DIR_SELECT in app.joyTrg.
  /// </summary>
  private int item_list_ctrl(gameSystem.GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode)
  {
    int sel, keyNo;
    int dragIdx = drag_button_ctrl(0, ref app.itemIdxSta, ref app.itemIdx, true, 10);
    if (dragIdx != -1)
    {
      sel = sel_sta + dragIdx;
      if (sel_mode == 0)
      {
        if (now_sel != sel)
        {
          snd_req_sub(app, KEY_DIR_8, 1);
          now_sel = sel;
        }
        else
        {
          app.joyTrg |= _KEY_DIR_SELECT;
        }
      }
      else
      {
        now_sel = sel;
        app.joyTrg |= _KEY_DIR_SELECT;
      }
      return now_sel;
    }
    // With no tap, the selection follows app.itemIdx, which drag_button_ctrl may have updated
    // through its ref argument.
    if (now_sel != app.itemIdx)
    {
      now_sel = app.itemIdx;
    }
    for (keyNo = 0; keyNo < chk_key_max; keyNo++)
    {
      // Shortcut keys are key_def_tbl entries chk_key_str to chk_key_str+chk_key_max-1. They are
      // ignored while any bit of mask 1225 is set in joyCnt. Only the first matching key counts,
      // because of the break below.
      if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & key_def_tbl[chk_key_str + keyNo]) != 0L)
      {
        // get_sc_key_idx maps the pressed bits to a table index. Subtracting chk_key_str gives the
        // offset from sel_sta.
        sel = get_sc_key_idx(app.joyTrg & key_def_tbl[chk_key_str + keyNo]) - chk_key_str;
        if (now_sel != sel_sta + sel)
        {
          snd_req_sub(app, KEY_DIR_8, 1);
          now_sel = sel_sta + sel;
        }
        else
        {
          app.joyTrg |= _KEY_DIR_SELECT;
        }
        break;
      }
    }
    return now_sel;
  }

  /// <summary>
  /// Draws drum-roll drag_id at x, y. It reads the row count, item count and value, string and icon
  /// lists from per-id arrays, and wraps the item index so the roll loops.
  /// </summary>
  private void dram_roll_item_draw(gameSystem.GameLib app, int drag_id, int x, int y, ref int draw_idx_sta, int stop_sel, int draw_type)
  {
    setFont(0, KEY_DIR_12);
    int baseX, baseY, itemY, cnt, idx, dragMove, icon, shadeHeight;
    int cursorOn = 1;
    string str;
    int winAlpha = 75;
    int rowNum = drag_btn_gyo[drag_id];
    int listNum = drag_btn_list_all_num[drag_id];
    int ptnWidth, ptnScale;
    short[] valList = dram_roll_list[drag_id];
    string[] strList = dram_roll_str_list[drag_id];
    short[] iconList = dram_roll_icon_list[drag_id];
    // A nonzero sys_save[63] makes the background opaque.
    if (app.sys_save[63] != 0)
    {
      winAlpha = 100;
    }
    if (dram_roll_move_flg[drag_id] == 0)
    {
      // The alpha byte is 255*75/100 = 191 by default. It is masked to a byte, shifted by
      // KEY_DIR_10 and ORed into the background color.
      fillRectRGB(x + 1, y + 1, dram_roll_width[drag_id] - 2, dram_roll_height[drag_id] - 2, win_col_tbl[4][0] | (255 * winAlpha / 100 & 255) << KEY_DIR_10, 0, 1);
    }
    else
    {
      // While the roll is flagged as moving, only the strip of the selected row gets a background.
      fillRectRGB(x + 1, y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id] + 1, dram_roll_width[drag_id] - 2, drag_btn_height[drag_id] - 2, win_col_tbl[4][0] | (255 * winAlpha / 100 & 255) << KEY_DIR_10, 0, 1);
    }
    baseX = x;
    baseY = y;
    y += drag_key_area_ofy[drag_id];
    dragMove = dram_button_draw_ctrl(drag_id, ref x, ref y, ref draw_idx_sta);
    if (dragMove != 0)
    {
      // While dragging, one extra row is drawn for the row that is partly scrolled in.
      rowNum++;
      cursorOn = 0;
    }
    if (app.list_camera_cancel == 0)
    {
      req_flush(1);
      g2d_req_init(layer_zoom[cam_layer], (float)(baseX + screen_ofx), (float)(baseY + 1 - screen_ofy), (float)dram_roll_width[drag_id], (float)(dram_roll_height[drag_id] - 2), (float)(dram_roll_width[drag_id] / 2), (float)((dram_roll_height[drag_id] - 2) / 2));
      clip_enable_flg = false;
      x -= baseX + screen_ofx;
      y -= baseY + 1 + screen_ofy;
    }

    idx = draw_idx_sta;
    for (cnt = 0; cnt < rowNum; cnt++, idx++)
    {
      // While the move flag is set, only the middle row cnt == rowNum/2 is drawn. Example: rowNum
      // 5 draws only cnt 2.
      if (dram_roll_move_flg[drag_id] != 0 && cnt != rowNum / 2)
      {
        continue;
      }
      itemY = y + cnt * drag_btn_height[drag_id];
      // Wraps idx into 0 to listNum-1 in both directions. Example: with listNum 10, 12 becomes 2
      // and -1 becomes 9. listNum must be above zero for these loops to end.
      while (idx >= listNum)
      {
        idx -= listNum;
      }
      while (idx < 0)
      {
        idx += listNum;
      }
      int alpha = 100;
      int align = 9;
      __setColor(app, 16777215);
      setShadowColor(app, 0);
      // A select index of -1 highlights every row. Otherwise only the row equal to the select
      // index is highlighted.
      if (drag_btn_select_idx[drag_id] == -1 || cnt == drag_btn_select_idx[drag_id])
      {
        if (cursorOn != 0 && stop_sel != -2)
        {
          __setColor(app, 16776960);
        }
      }
      int textX = x + dram_roll_width[drag_id] / 2;
      int textY = itemY + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN;
      if (draw_type == 1)
      {
        // Title entries with value 2 are greyed while app.ttlDsp is 0.
        if (valList[idx] == 2 && app.ttlDsp == 0)
        {
          __setColor(app, 9737364);
          alpha = KEY_DIR_ANA_ALL;
        }
        drawString_sub(app, string.Empty + title_str_tbl[valList[idx]], textX, textY, align);
      }
      else if (draw_type == 2)
      {
        if (app.shop_item_list[idx] == 1)
        {
          __setColor(app, 9737364);
          alpha = KEY_DIR_ANA_ALL;
        }
        // draw_type 2 looks up the string and icon by value, while types 3, 5 and the default use
        // the position idx.
        str = strList[valList[idx]];
        icon = iconList[valList[idx]];
        drawString_sub(app, string.Empty + str, textX, textY, align);
        draw_ptn_sub2(app, icon, x + KEY_DIR_16 - 5, itemY + 5, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
      }
      else if (draw_type == 3)
      {
        drawString_sub(app, string.Empty + strList[idx], textX, textY, align);
      }
      else if (draw_type == 4)
      {
        draw_kazu_str_sub(app, valList[idx], 1, textX, textY, 1, align, KEY_DIR_5);
      }
      else if (draw_type == 5)
      {
        if (valList[idx] > -1)
        {
          drawString_sub(app, strList[idx], textX, textY, align);
        }
        else if (valList[idx] == -1)
        {
          drawString_sub(app, "？？？？？？？？？", textX, textY, align);
        }
        else
        {
          str = string.Format("【{0}】", zukan_kasira_str[valList[idx] * -1 - 2]);
          drawString_sub(app, str, textX, textY, align);
        }
      }
      else
      {
        drawString_sub(app, string.Empty + strList[idx], textX, textY, align);
      }
    }

    if (app.list_camera_cancel == 0)
    {
      req_flush(1);
      g2d_req_init(layer_zoom[cam_layer]);
      clip_enable_flg = true;
    }
    if (dram_roll_move_flg[drag_id] == 0)
    {
      // The top and bottom fades are each KEY_DIR_16 percent of the roll height.
      shadeHeight = dram_roll_height[drag_id] * KEY_DIR_16 / 100;
      fillRectGradationRGB(baseX + 2, baseY + 2, dram_roll_width[drag_id] - 4, shadeHeight, 2627341, 2627341, 100, 0, 0);
      fillRectGradationRGB(baseX + 2, baseY + dram_roll_height[drag_id] - 2 - shadeHeight, dram_roll_width[drag_id] - 4, shadeHeight, 2627341, 2627341, 0, 100, 0);
      window_draw(app, baseX, baseY, dram_roll_width[drag_id], dram_roll_height[drag_id], KEY_DIR_2, 11, 100);
    }
    else
    {
      window_draw(app, baseX, baseY + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id], dram_roll_width[drag_id], drag_btn_height[drag_id], KEY_DIR_2, 11, 100);
    }
    itemY = baseY + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id];
    // The two steps give (width+2)*100/8, rounded through 16-bit fixed point. Example: width 198
    // gives 1638375, then (163837500+58982)/65535 = 2500.
    ptnWidth = (dram_roll_width[drag_id] + 2) * 65535 / 8;
    ptnScale = (ptnWidth * 100 + 58982) / 65535;
    // The alpha of the pattern comes from icade_col_par_get_sub with app.sysTim, so it changes
    // from frame to frame.
    draw_ptn_sub2(app, 242, baseX - 1, itemY + 3, ptnScale, 100, 0, 100, icade_col_par_get_sub(2, app.sysTim), 0, 0, 0, 0, 0, 0);
    draw_ptn(app, 138, baseX - KEY_DIR_SC_UP, itemY + 3);
    draw_ptn(app, 139, baseX + dram_roll_width[drag_id] - KEY_DIR_SC_DN, itemY + 3);
    setFont(0, KEY_DIR_10);
  }

  /// <summary>
  /// Returns the picked index of drum-roll drag_id. A tap also sets _KEY_DIR_SELECT. staIdx and
  /// curIdx start at 0, so without a tap the result is whatever dram_button_ctrl wrote to curIdx.
  /// </summary>
  private int dram_item_list_ctrl(gameSystem.GameLib app, int drag_id, long key)
  {
    int sel, dragIdx;
    int staIdx = 0;
    int curIdx = 0;
    dragIdx = dram_button_ctrl(drag_id, ref staIdx, ref curIdx, true, key);
    if (dragIdx != -1)
    {
      sel = staIdx + dragIdx;
      // A single subtraction wraps the tapped index. Example: count 10, staIdx 8, dragIdx 3 gives
      // 11, which becomes 1.
      if (sel >= drag_btn_list_all_num[drag_id])
      {
        sel -= drag_btn_list_all_num[drag_id];
      }
      app.joyTrg |= _KEY_DIR_SELECT;
      return sel;
    }
    return curIdx;
  }

  private void menu_title_draw(gameSystem.GameLib app, int x, int y)
  {
  }
}
