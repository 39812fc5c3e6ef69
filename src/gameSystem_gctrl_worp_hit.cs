public partial class gameSystem {
  /// <summary>
  /// Finds characters whose reference point lies in this floor's 60×60 box and carries them along.
  /// Each point is the character's x plus KEY_DIR_16 and its y plus 60 - 60 / cel_move_cnt.
  /// Characters are scanned from the highest index down. With a nonzero mode it only reports,
  /// returning 1 at the first one found. Otherwise it moves every one found by this floor's
  /// direction and speed and returns 0.
  /// </summary>
  private int mov_flor_hit_chk(GameLib app, int num, int x, int y, int mode) {
    int i;
    int j;
    int k;
    int l;
    int m;
    int n;
    sbyte muki;

    muki = app.gchr_move_muki[num];
    j = app.gchr_x[num] + 59;
    k = app.gchr_y[num] + 59;
    // Skips the floor itself, the active player and move type 5. Skips the sub character while bit
    // 2 of scr_hensu[3700] is clear, and index 0 while the ply_efe_num 1 effect is counting down.
    // Since && binds tighter than ||, those last two are separate alternatives.
    for (i = app.eveChrCnt - 1; i >= 0; i--){
      if (i == num || i == app.ply_act_num || 
          app.gchr_move_type[i] == 5 || 
          (i == app.ply_sub_num && 
           (app.scr_hensu[3700] & 2) == 0 || 
           i == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0))
        continue;
      
      if (!gchr_chk_life(app, i) || (app.gchr_flg[i] & KEY_DIR_18) != 0)
        continue;
      
      l = app.gchr_x[i] + KEY_DIR_16;
      m = app.gchr_y[i] + (60 - 60 / cel_move_cnt);
      // The box is inclusive on both ends: from the floor's own x and y to the floor's x and y
      // plus 59.
      if (l < app.gchr_x[num] || l > j || 
          m < app.gchr_y[num] || m > k)
        continue;
      
      if (mode != 0)
        return 1;
      
      app.now_mov_flg = 4;
      // Bit 0x80 is set only for the duration of the move call and is cleared right after it.
      app.gchr_flg[i] |= 0x80;
      if (app.plyIdx == i)
        app.flo_ply_sub_flg = 2;
      
      gctrl_gchr_move(app, i, muki, app.gchr_spd[num], 4, app.gchr_spd[num], 1);
      app.gchr_flg[i] &= ~0x80;
      // When index 0 is carried and status bit 0 holds, the active player is pinned above it. With
      // a player height of 60, the new y is index 0's y - 59 + 8, that is, 51 pixels above.
      if (i == 0 && ply_status_chk(app, 0)) {
        n = app.gchr_y[i] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
        app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = 
          app.gchr_x[i];
        app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = 
          (short) n;
        if (app.ply_act_num < 2) {
          // Slots 0 and 1 also keep their position scaled by 65536 in ply_fmov, and it must be
          // kept in step with the snapped position.
          app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 
            0x00010000;
          app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 
            0x00010000;
        }
        
      }
      
      if (i == app.ply_sub_num)
        app.ply_sub_mov_flg = 1;
    }
    
    return 0;
  }
  
  /*
    床ギミック思考処理
  */
  private void mov_flor_think(GameLib app, int num, int x, int y) {
    int xy;
    int thkVal;
    sbyte muki;

    thkVal = app.gchr_think_val[num];
    muki = app.gchr_move_muki[num];
    // Column 2 of the table row picks the axis: 0 means the floor shuttles on x, otherwise on y.
    // gchr_bef_x or gchr_bef_y holds the current target in pixels.
    if (flo_thk_tbl[thkVal][2] == 0) {
      xy = app.gchr_bef_x[num];
      // The floor has arrived once it reaches or passes the target in its direction of travel: 2
      // moving toward smaller x, 0 toward larger x. Until then nothing changes.
      if (!(muki == 2 && x <= xy || muki == 0 && x >= xy))
        return;
      
      // Snaps exactly onto the target so any overshoot from the last step is removed.
      app.gchr_x[num] = app.gchr_object_x[num] = (short) xy;
      xy = xy / 60;
      // Swaps between the two endpoint tiles in columns 3 and 4. For example, with a target of 300
      // the tile is 5; if column 3 is 5, the new target becomes the column 4 tile times 60.
      if (xy == flo_thk_tbl[thkVal][3])
        xy = flo_thk_tbl[thkVal][4];
      else
        xy = flo_thk_tbl[thkVal][3];
      
      // Column 5 is loaded into the think counter each time an endpoint is reached.
      app.gchr_think_cnt[num] = (sbyte) flo_thk_tbl[thkVal][5];
      app.gchr_bef_x[num] = (short) (xy * 60);
      // (muki + 2) & 3 reverses the direction, turning 0 into 2, 2 into 0, 1 into 3 and 3 into 1.
      app.gchr_move_muki[num] = 
        (sbyte) (app.gchr_move_muki[num] + 2 & 3);
    }
    else {
      xy = app.gchr_bef_y[num];
      // The vertical counterpart: 1 moves toward smaller y and 3 toward larger y.
      if (!(muki == 1 && y <= xy || muki == 3 && y >= xy))
        return;
      
      app.gchr_y[num] = app.gchr_object_y[num] = (short) xy;
      xy = xy / 60;
      if (xy == flo_thk_tbl[thkVal][3])
        xy = flo_thk_tbl[thkVal][4];
      else
        xy = flo_thk_tbl[thkVal][3];
      
      app.gchr_think_cnt[num] = (sbyte) flo_thk_tbl[thkVal][5];
      app.gchr_bef_y[num] = (short) (xy * 60);
      app.gchr_move_muki[num] = 
        (sbyte) (app.gchr_move_muki[num] + 2 & 3);
    }
    
  }
  
  /*
    人物判定の成立チェック
  */
  private int chr_succes_chk(GameLib app, int num, int idx, int mod) {
    int dif;
    int sx;
    int sy;
    int gx;
    int gy;
    int atr_x;
    int atr_y;

    // With mod 0 the test compares box centres. A size of 0 or less counts as 60, so a 60-wide box
    // puts its centre 29 pixels in. The check succeeds when sub_dis_get between the centres is at
    // most 16.
    if (mod == 0) {
      atr_x = app.gchr_atr_size_x[num] > 0 ? 
        app.gchr_atr_size_x[num] - 1 : 60;
      atr_y = app.gchr_atr_size_y[num] > 0 ? 
        app.gchr_atr_size_y[num] - 1 : 60;
      sx = app.gchr_x[num] + atr_x / 2;
      sy = app.gchr_y[num] + atr_y / 2;
      atr_x = app.gchr_atr_size_x[idx] > 0 ? 
        app.gchr_atr_size_x[idx] - 1 : 60;
      atr_y = app.gchr_atr_size_y[idx] > 0 ? 
        app.gchr_atr_size_y[idx] - 1 : 60;
      gx = app.gchr_x[idx] + atr_x / 2;
      gy = app.gchr_y[idx] + atr_y / 2;
      dif = sub_dis_get(app, sx, sy, gx, gy);
      if (dif <= 16)
        return 1;
      
    }
    else {
      // Any other mod is an inclusive overlap test of the two boxes. It only succeeds when idx is
      // alive and does not have flag bit KEY_DIR_18.
      sx = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
      sy = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
      if (gchr_chk_life(app, idx) && 
          (app.gchr_flg[idx] & KEY_DIR_18) == 0) {
        gx = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
        gy = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);
        if (app.gchr_x[num] <= gx && sx >= app.gchr_x[idx] && 
            app.gchr_y[num] <= gy && sy >= app.gchr_y[idx])
          return 1;
        
      }
      
    }
    
    return 0;
  }

  /*
    トラップの思考処理
  */
  private void eve_sikake_ctrl(GameLib app) {
    int i;
    int j;
    int k;
    int weitot;
    int x;
    int y;
    int w;
    int h;
    weitot = 0;
    k = 0;
    i = app.eveChrCnt - 1;
    for (; i >= 0; i--){
      // First pass: sums the weight of every character, other than the active player, that has a
      // type and a positive weight digit (weight % 10). The character's box must overlap the plate
      // region x 432–576, y 288–432 by at least KEY_DIR_18 on both axes.
      if (app.gchr_char_type[i] == 0 || 
          app.gchr_weight[i] % 10 <= 0 || i == app.ply_act_num)
        continue;
      
      x = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
      y = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);
      w = h = 0;
      // The overlap is measured from whichever edge of the box falls inside the region. A right
      // edge at 500 gives w = 68; otherwise a left edge at 550 gives w = 26.
      if (x > 432 && x < 576)
        w = x - 432;
      else if (app.gchr_x[i] > 432 && app.gchr_x[i] < 576)
        w = 576 - app.gchr_x[i];
      
      if (y > 288 && y < 432)
        h = y - 288;
      else if (app.gchr_y[i] > 288 && app.gchr_y[i] < 432)
        h = 432 - app.gchr_y[i];
      
      if (w >= KEY_DIR_18 && h >= KEY_DIR_18)
        weitot = weitot + sikake_wit[app.gchr_weight[i] % 10];
      
    }
    i = 0;
    for (; i < app.sikake_idx_max; i++){
      k = app.sikake_num[i];
      // The second plate (index 1) is shifted by the negated total, so the two plates move in
      // opposite directions by the same amount.
      if (weitot > 0) {
        j = weitot;
        if (i == 1)
          j = j * -1;
        
        app.sikake_chk_y[i] = (short) (sikake_pos[i] + j);
      }
      else {
        app.sikake_chk_y[i] = sikake_pos[i];
      }
      
      // Steps each plate one unit toward its target per call. gchr_object_y moves by one, and
      // gchr_y takes the value it had before the step.
      if (app.gchr_y[k] != app.sikake_chk_y[i]) {
        if (app.gchr_y[k] < app.sikake_chk_y[i])
          app.gchr_y[k] = app.gchr_object_y[k]++;
        else
          app.gchr_y[k] = app.gchr_object_y[k]--;
        
      }
      
    }
    
    // After the loop, k is the last plate's character index. The solve check below runs only while
    // flag 1700 is set, 1707 is unset and plates exist.
    if (app.scr_flg[1707] != 0 || app.sikake_idx_max == 0 || 
        app.scr_flg[1700] == 0)
      return;
    
    app.omori_wit = weitot;
    // The puzzle counts as solved when that plate sits at the midpoint of the two rest positions,
    // the total weight equals KEY_DIR_4, and the total has not changed since the previous call.
    if (app.scr_flg[1707] == 0 && 
        app.gchr_y[k] == (sikake_pos[0] + sikake_pos[1]) / 
        2 && app.omori_wit_old == app.omori_wit && 
        app.omori_wit == KEY_DIR_4) {
      if (ply_status_chk(app, 2))
        ply_act_end(app, app.ply_act_num);
      
      app.scr_hensu[0] = 3;
      // Flag 1707 makes the solve happen only once. The early return also leaves omori_wit_old at
      // its last value.
      app.scr_flg[1707] = 1;
      return;
    }
    
    app.omori_wit_old = app.omori_wit;
  }
  
  /*
    しんけいサクの思考処理
  */
  private void eve_sinkei_ctrl(GameLib app, int num, int img, 
                               sbyte thk) {
    int i;

    // The pairing game: an even count starts a new pair, and an odd count completes a pair only if
    // img matches the first card's pattern. When the count is 0 the short-circuit skips reading
    // index -1.
    if (app.mst_eve_cnt % 2 == 0 || 
        img == app.mst_eve_pat[app.mst_eve_cnt - 1]) {
      app.mst_eve_num[app.mst_eve_cnt] = num;
      app.mst_eve_thk[app.mst_eve_cnt] = thk;
      app.mst_eve_pat[app.mst_eve_cnt] = img;
      app.gchr_move_type[num] = 1;
      app.gchr_think_val[num] = 0;
      // A completed pair plays a sound and adds to the success count. At 4 pairs, scr_hensu[3702]
      // is set to 4 and scr_hensu[0] to 3.
      if (app.mst_eve_cnt % 2 != 0) {
        snd_req_sub(app, KEY_DIR_9, 1);
        app.mst_eve_suc++;
        if (app.mst_eve_suc >= 4) {
          app.scr_hensu[3702] = 4;
          app.scr_hensu[0] = 3;
        }
        
      }
      
      app.mst_eve_cnt++;
      return;
    }
    
    // On a mismatch, scr_hensu[3702] becomes 2. Every card picked so far gets back its saved think
    // value and the move type from mst_think_tbl, and all counters and the first KEY_DIR_6
    // patterns are cleared.
    app.scr_hensu[3702] = 2;
    i = app.mst_eve_cnt - 1;
    for (; i >= 0; i--){
      app.gchr_think_val[app.mst_eve_num[i]] = app.mst_eve_thk[i];
      app.gchr_move_type[app.mst_eve_num[i]] = 
        mst_think_tbl[app.mst_eve_thk[i]][0];
      app.mst_mov_typ[app.mst_eve_num[i]] = 0;
    }
    
    app.mst_eve_cnt = app.mst_eve_suc = 0;
    i = 0;
    for (; i < KEY_DIR_6; i++)
      app.mst_eve_pat[i] = 0;
    
  }
  
  /*
    プレイヤーの状態チェック
    @param flg チェックフラグ
    @return true:成功 false:失敗
   */
  private bool ply_status_chk(GameLib app, int flg) {
    // Each flg value from 0 to 4 tests one bit of scr_hensu[3700]: KEY_DIR_SC_UP, 4, 8, 2 and 0x80
    // in that order. Any other flg returns false.
    if (flg == 0) {
      if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
        return true;
      
    }
    else if (flg == 1) {
      if ((app.scr_hensu[3700] & 4) != 0)
        return true;
      
    }
    else if (flg == 2) {
      if ((app.scr_hensu[3700] & 8) != 0)
        return true;
      
    }
    else if (flg == 3) {
      if ((app.scr_hensu[3700] & 2) != 0)
        return true;
      
    }
    else if (flg == 4) {
      if ((app.scr_hensu[3700] & 0x80) != 0)
        return true;
      
    }
    
    return false;
  }
  
  /*
    マップ範囲チェック
    @return 範囲外の場合:true 範囲内の場合:false
    @param num 人物配列番号
    @param x   チップX
    @param y   チップY
   */
  private bool map_over_chk(GameLib app, int num, int x, int y) {
    int i;
    int sx;
    int sy;
    int ex;
    int ey;
    // The bounds are in tiles. They default to the whole map, but when the character belongs to a
    // view area, that area's pixel limits divided by 60 are used instead.
    sx = sy = 0;
    ex = app.map_size_x;
    ey = app.map_size_y;
    i = gctrl_v2_chr_view_idx_area_get(app, num);
    if (i >= 0) {
      sx = app.v2_scr_min_x[i] / 60;
      sy = app.v2_scr_min_y[i] / 60;
      ex = app.v2_scr_max_x[i] / 60;
      ey = app.v2_scr_max_y[i] / 60;
    }
    
    // Upper bounds are exclusive. With a view max_x of 600, ex is 10, so tile 10 is already out.
    if (x < sx || x >= ex || y < sy || y >= ey)
      return true;
    
    return false;
  }
  
  /*
    武器の範囲チェック
    @param num  キャラ番号
    @param i    武器配列番号
    @return true:成功 false:失敗
   */
  private bool worp_area_in_chk(GameLib app, int num, int i) {
    bool ret;
    int disx;
    int disy;
    int hitx;
    int hity;
    int chrx;
    int chry;
    int x;
    int y;
    int handx;
    int handy;
    ret = false;
    hitx = hity = 0;
    // chrx and chry are the character's centre; x and y then become the centre of the weapon box,
    // and handx and handy are its half sizes.
    x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
    y = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
    chrx = x;
    chry = y;
    handx = app.worp_atr_size_x[i] / 2;
    handy = app.worp_atr_size_y[i] / 2;
    x = app.worp_x[i] + handx;
    y = app.worp_y[i] + handy;
    disx = chrx - x;
    
    if (disx < 0)
      disx = disx * -1;
    
    disy = chry - y;
    
    if (disy < 0)
      disy = disy * -1;
    
    // The centres must first be closer than the weapon's half size on both axes. Then sub_dis_get
    // between the centres must be below its value for the summed half sizes; for two 60×60 boxes
    // that limit is sub_dis_get(0, 0, 60, 60).
    if (disx < handx && disy < handy) {
      int chrHandX;
      int chrHandY;
      chrHandX = app.gchr_atr_size_x[num] / 2 + handx;
      chrHandY = app.gchr_atr_size_y[num] / 2 + handy;
      int chkDis;
      int hndDis;
      chkDis = sub_dis_get(app, 0, 0, chrHandX, chrHandY);
      hndDis = sub_dis_get(app, chrx, chry, x, y);
      if (hndDis >= 0 && hndDis < chkDis) {
        hitx = 1;
        hity = 1;
      }
      
    }
    
    if (hitx == 1 && hity == 1)
      ret = true;
    else if (hitx != 0 && chry == app.worp_y[i] - KEY_DIR_16) {
      int atr;
      int cnt;
      int tileX;
      int tileY;
      int tileDat;
      atr = app.atrWlk[9];
      cnt = app.atrWlkCnt[9];
      if (cnt > 0) {
        tileX = chrx / 60;
        tileY = (chry + 59) / 60;
        tileDat = map_hit_get(app, num, tileX, tileY, 0);
        if (tileDat >= atr && tileDat < atr + cnt)
          ret = true;
        
      }
      
    }
    
    return ret;
  }
  
  /*
    武器との判定チェック
    @param num 人物配列番号
    @param x   チップX
    @param y   チップY
    @param mode チェックフラグ
   */
  private int gctrl_worp_hit_chk(GameLib app, int num, short x, 
                                 short y, int mode) {
    int i;
    int chkIdx;
    // Only the player index or characters of type 1 are tested. Any other caller writes KEY_DIR_3
    // into the weapon slot's flag and gets -1.
    if (num != app.plyIdx && app.gchr_char_type[num] != 1) {
      app.gchr_flg[app.worp_chr_idx] = KEY_DIR_3;
      return -1;
    }
    
    for (i = app.worp_chr_cnt - 1; i >= 0; i--){
      if (app.worp_flg[i] == 0)
        continue;
      
      // A weapon is a candidate in two cases. In the first, the point lies within its box widened
      // by KEY_DIR_1 on every side and, in addition, it has 3 parameters, status bit 8 is clear,
      // or the caller is type 1. In the second, mode is 1 and worp_hani_chk passes. Weapons are
      // checked from the highest index down.
      if (!(x >= app.worp_x[i] - KEY_DIR_1 && x < 
            app.worp_x[i] + app.worp_atr_size_x[i] + 
            KEY_DIR_1 && y >= app.worp_y[i] - KEY_DIR_1 && 
            y < app.worp_y[i] + app.worp_atr_size_y[i] + 
            KEY_DIR_1 && (app.worp_para_cnt[i] == 3 || 
                          (app.scr_hensu[3700] & 
                           8) == 0 || 
                          app.gchr_char_type[num] == 
                          1) || mode == 1 && 
          worp_hani_chk(app, x, y, i)))
        continue;
      
      // Type 1 characters get the weapon index itself back with no further checks or setup.
      if (app.gchr_char_type[num] == 1)
        return i;
      
      // The first candidate decides the result. If the finer centre test fails, lower weapons are
      // not tried.
      if (!worp_area_in_chk(app, num, i))
        return -1;
      
      // In this state, a type-2 character at j ≥ 2 containing the point can block the pickup. Its
      // facing, masked to 0–3, is compared with the player's move direction.
      if (num == app.plyIdx && 
          app.scr_flg[KEY_DIR_23] != 0 && 
          app.scr_hensu[3871] > 0) {
        for (int j = app.eveChrCnt - 1; j >= 2; j--){
          if (app.gchr_spc[j] != 2 || 
              !gchr_chk_life(app, j) || 
              (app.gchr_flg[j] & KEY_DIR_18) != 0 || 
              x < app.gchr_x[j] || 
              x >= app.gchr_x[j] + app.gchr_atr_size_x[j] || 
              y < app.gchr_y[j] || 
              y >= app.gchr_y[j] + app.gchr_atr_size_y[j])
            continue;
          
          int ret = 0;
          // Using the direction codes of muki_spd_x_get and muki_spd_y_get, a facing blocks any
          // move that has a component against it. Facing 0 (+x) blocks moves 2, 5 and 6, which all
          // go toward −x.
          switch (app.gchr_muki[j] & 3) {
            case 0:
              if (app.gchr_move_muki[num] == 2 || 
                  app.gchr_move_muki[num] == 5 || 
                  app.gchr_move_muki[num] == 6) 
                ret = 1;
              
            break;
            
            case 2:
              if (app.gchr_move_muki[num] == 0 || 
                  app.gchr_move_muki[num] == 4 || 
                  app.gchr_move_muki[num] == 7) 
                ret = 1;
              
            break;
            
            case 3:
              if (app.gchr_move_muki[num] == 1 || 
                  app.gchr_move_muki[num] == 5 || 
                  app.gchr_move_muki[num] == 4) 
                ret = 1;
              
            break;
            
            case 1:
              if (app.gchr_move_muki[num] == 3 || 
                  app.gchr_move_muki[num] == 6 || 
                  app.gchr_move_muki[num] == 7) 
                ret = 1;
              
            break;
          }
          if (ret != 0)
            return -1;
          
          // Only the first such character found is tested; if it does not block, the search stops
          // and the pickup goes ahead.
          break;
        }
        
      }
      
      chkIdx = app.worp_chr_idx;
      app.worp_on_flg = 1;
      app.worp_hit_idx = i;
      // Mode 4 only records the hit. Other modes also place the weapon slot character at the
      // weapon and copy its settings into the creation parameters, yet both return the slot index.
      if (mode != 4) {
        app.gchr_flg[chkIdx] = 1;
        app.gchr_make_x[chkIdx] = app.gchr_old_x[chkIdx] = 
          app.gchr_object_x[chkIdx] = app.gchr_x[chkIdx] = app.worp_x[i];
        app.gchr_make_y[chkIdx] = app.gchr_old_y[chkIdx] = 
          app.gchr_object_y[chkIdx] = app.gchr_y[chkIdx] = app.worp_y[i];
        app.gchr_muki[chkIdx] = app.worp_muki[i];
        // Facings above 3 are reduced by 4, so 6 becomes 2. Parameter 2 is reduced the same way
        // further down.
        if (app.gchr_muki[chkIdx] > 3)
          app.gchr_muki[chkIdx] -= 4;
        
        if (chkIdx < 2) {
          app.ply_fmov_x[chkIdx] = app.gchr_x[chkIdx] * 
            0x00010000;
          app.ply_fmov_y[chkIdx] = app.gchr_y[chkIdx] * 
            0x00010000;
          app.ply_fmov_muki[chkIdx] = app.gchr_muki[chkIdx];
        }
        
        int k = 0;
        for (; k < 4; k++)
          app.gchr_height[chkIdx][k] = app.worp_height[i];
        
        app.makParCnt = app.worp_para_cnt[i];
        for (k = 0; k < app.makParCnt; k++)
          app.makParDat[k] = app.worp_para[i][k];
        
        if (app.worp_para[i][2] > 3)
          app.makParDat[2] -= 4;
        
        // Flag bit 2 or 4 overrides the target tile column or row with the caller's current tile.
        // Bit 8 instead moves the target tile along parameter 2's direction with muki_pos_get.
        if ((app.worp_flg[i] & 2) != 0)
          app.makParDat[0] = app.gchr_object_x[num] / 
            60;
        else if ((app.worp_flg[i] & 4) != 0)
          app.makParDat[1] = app.gchr_object_y[num] / 
            60;
        else if ((app.worp_flg[i] & 8) != 0) {
          if (app.makParDat[2] == 2 || app.makParDat[2] == 0) {
            // The distance k depends on the target's size along the travel axis. A target 180 wide
            // gives (180 + 60) / 2 = 120; a size of 60 or less gives 60.
            if (app.worp_target_atr_size_x[i] > 
                60)
              k = (app.worp_target_atr_size_x[i] + 
                   60) / 2;
            else
              k = 60;
            
          }
          else if (app.makParDat[2] == 1 || 
                   app.makParDat[2] == 3) {
            if (app.worp_target_atr_size_y[i] > 
                60)
              k = (app.worp_target_atr_size_y[i] + 
                   60) / 2;
            else
              k = 60;
            
          }
          else {
            k = 60;
          }
          
          app.makParDat[0] = muki_pos_get(app, 0, 
                                          (short) app.makParDat[0], 
                                          (sbyte) app.makParDat[2], k);
          app.makParDat[1] = muki_pos_get(app, 1, 
                                          (short) app.makParDat[1], 
                                          (sbyte) app.makParDat[2], k);
        }
        
        app.gchr_atr_size_x[chkIdx] = app.worp_atr_size_x[i];
        app.gchr_atr_size_y[chkIdx] = app.worp_atr_size_y[i];
        app.worpPosAddX = app.worp_x_ofs[i];
        app.worpPosAddY = app.worp_y_ofs[i];
        // A stored map name is one-based, with 0 meaning none, so it is saved minus one. A bit
        // number is kept only when positive.
        if (app.worp_map_name[i] > 0)
          app.worp_name_bk = (sbyte) (app.worp_map_name[i] - 
                                      1);
        
        if (app.worp_bit_num[i] > 0)
          app.worp_bit_bk = app.worp_bit_num[i];
        
      }
      
      return chkIdx;
    }
    
    return -1;
  }
  
  /*
    プレイヤーが持つ特殊武器とのヒットチェック
   */
  private int gctrl_ex_worp_hit_chk(GameLib app, int num, short x, 
                                    short y) {
    int sx;
    int ret;
    ret = -1;
    // Returns -1 while a weapon hit is already in progress. It returns 0 only for an overlapped
    // weapon whose direction is above 3, with no move key held and no pending talk id equal to
    // 1000 plus that index.
    if (app.now_worp_hit != 0)
      return -1;
    
    int idx = gctrl_worp_idx_search(app, num, x, y);
    sx = idx;
    if (idx >= 0 && app.worp_muki[sx] > 3 && 
        (app.joy & DEF_KEY_MOVE) == 0 && 
        app.ply_next_talk_id - 1000 != sx)
      ret = 0;
    
    return ret;
  }
  
  private int gctrl_worp_idx_search(GameLib app, int num, short x, 
                                    short y) {
    int i;
    for (i = app.worp_chr_cnt - 1; i >= 0; i--)
    {
      // The character's box, sized by its attribute size at the candidate x and y, is tested
      // against each active weapon box. The near edges use >=, so just touching counts. The
      // highest matching index wins.
      if (app.worp_flg[i] != 0 && 
          x + app.gchr_atr_size_x[num] >= app.worp_x[i] && 
          x < app.worp_x[i] + app.worp_atr_size_x[i] && 
          y + app.gchr_atr_size_y[num] >= app.worp_y[i] && 
          y < app.worp_y[i] + app.worp_atr_size_y[i])
        return i;
      
    }
    
    return -1;
  }
  
  /*
    武器との判定チェック
    @param x   チップX
    @param y   チップY
    @return 武器IDX
   */
  public int map_worp_chk(GameLib app, short x, short y) {
    int i;

    for (i = app.worp_chr_cnt - 1; i >= 0; i--) {
      // Same overlap test as gctrl_worp_idx_search, but with a fixed 60×60 box at the given
      // position.
      if (app.worp_flg[i] != 0 && x + 60 >= app.worp_x[i] && 
          x < app.worp_x[i] + app.worp_atr_size_x[i] && 
          y + 60 >= app.worp_y[i] && 
          y < app.worp_y[i] + app.worp_atr_size_y[i])
        return i;
      
    }
    
    return -1;
  }
  
  /*
    人物配列取得
    @return -1:範囲内になし
   */
  private int gctrl_chr_idx_search(GameLib app, int num, short x, 
                                   short y, int mode) {
    // Plain lookup with no nudge. Weapons are checked first and the full character scan follows.
    return gctrl_chr_idx_search_sub(app, num, x, y, mode, 0);
  }
  
  /*
    人物配列取得
    @return -1:範囲内になし
   */
  private int gctrl_chr_idx_search_sub(GameLib app, int num, 
                                       short x, short y, int mode, 
                                       int sub) {
    int n;
    int ex;
    int ey;
    int chk_cnt;
    int chk_ent;
    int f1 = 0;
    int f2 = 0;
    int cx;
    int cy;
    int mx;
    int my;
    int shift = 0;
    int ox = x;
    int oy = y;
    int om = mode;
    // cx and cy form a probe point offset KEY_DIR_16 from the character's position. The sub bits
    // nudge it by one pixel: 1 adds to x, 2 subtracts, 4 adds to y, 8 subtracts.
    cx = app.gchr_x[num] + KEY_DIR_16;
    cy = app.gchr_y[num] + KEY_DIR_16;
    // Flag 0x80 turns the probe box into the single point x, y. Flag 0x100 skips the weapon check.
    // Both are stripped before mode is compared.
    if ((mode & 0x80) != 0) {
      mode = mode & ~0x80;
      f1 = 1;
    }
    
    if ((mode & 0x100) != 0) {
      mode = mode & ~0x100;
      f2 = 1;
    }
    
    // A weapon hit takes priority. Type 1 callers get 0x100 instead of the weapon index, and
    // worp_ret is set in both cases.
    if (sub == 0 && f2 == 0) {
      int worp = gctrl_worp_hit_chk(app, num, x, y, 0);
      if (worp >= 0) {
        if (app.gchr_char_type[num] == 1)
          worp = 0x100;
        
        app.worp_ret = 1;
        return worp;
      }
      
    }
    
    // Mode 1 scans indices upward from 0, and any other mode scans downward from the last. The
    // do/while stops when the index reaches chk_ent.
    if (mode == 1) {
      chk_cnt = 0;
      n = 1;
      chk_ent = app.eveChrCnt;
    }
    else {
      chk_cnt = app.eveChrCnt - 1;
      n = -1;
      chk_ent = -1;
    }
    
    mx = x;
    my = y;
    if (f1 == 0) {
      mx += app.gchr_atr_size_x[num] - 1;
      my += app.gchr_atr_size_y[num] - 1;
    }
    
    ex = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
    ey = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
    if ((sub & 1) != 0)
      cx++;
    else if ((sub & 2) != 0)
      cx--;
    
    if ((sub & 4) != 0)
      cy++;
    else if ((sub & 8) != 0)
      cy--;
    
    do {
      if (chk_cnt != num && 
          chk_cnt != app.ply_act_num && 
          chk_cnt != app.worp_chr_idx && 
          gchr_chk_life(app, chk_cnt) && 
          (app.gchr_flg[chk_cnt] & KEY_DIR_18) == 0 && 
          app.gchr_char_type[chk_cnt] != 14) {
        // Move type 5 characters hit when the caller's box centre lies inside them (inclusive).
        if (app.gchr_move_type[chk_cnt] == 5) {
          if (sub == 0 && ex >= app.gchr_x[chk_cnt] && 
              ex <= app.gchr_x[chk_cnt] + 
              (app.gchr_atr_size_x[chk_cnt] - 1) && 
              ey >= app.gchr_y[chk_cnt] && 
              ey <= app.gchr_y[chk_cnt] + 
              (app.gchr_atr_size_y[chk_cnt] - 1))
            return chk_cnt;
          
        }
        else if (app.gchr_char_type[chk_cnt] == 2 || 
                 app.gchr_char_type[chk_cnt] == 9 || 
                 app.gchr_char_type[chk_cnt] == 11 || 
                 app.gchr_char_type[chk_cnt] == KEY_DIR_SC_UP) {
          // For the player slots, a probe strictly inside the target's half-size box hits at once.
          // A probe lying exactly on the box edge triggers one retry with the probe nudged one
          // pixel away from the target's centre.
          if (num < 2) {
            int a_2;
            int b_2;
            int disx;
            int disy;
            int dirx;
            int diry;
            a_2 = app.gchr_atr_size_x[chk_cnt] / 2;
            disx = app.gchr_x[chk_cnt] + a_2;
            dirx = disx = cx - disx;
            if (disx < 0)
              disx = disx * -1;
            
            b_2 = app.gchr_atr_size_y[chk_cnt] / 2;
            disy = app.gchr_y[chk_cnt] + b_2;
            diry = disy = cy - disy;
            if (disy < 0)
              disy = disy * -1;
            
            if (disx < a_2 && disy < b_2)
              return chk_cnt;
            
            // Example: a 60-wide target at x 120 has a_2 = 30 and centre 150. A probe at 120 gives
            // disx = 30 with dirx < 0, so shift 2 retries at 119. That point lies strictly inside
            // a neighbour spanning 60–119.
            if (sub == 0) {
              if (disx <= a_2 && disy <= b_2) {
                if (disx == a_2 || disy == b_2) {
                  if (disx == a_2 && disy == b_2) {
                    if (dirx < 0)
                      shift = shift | 2;
                    else
                      shift = shift | 1;
                    
                    if (diry < 0)
                      shift = shift | 8;
                    else
                      shift = shift | 4;
                    
                  }
                  else if (disx == a_2) {
                    if (dirx < 0)
                      shift = shift | 2;
                    else
                      shift = shift | 1;
                  } else if (diry < 0)
                    shift = shift | 8;
                  else
                    shift = shift | 4;
                  
                }
                
              }
              
              // The retry runs with sub set, so only the strict-inside test can return from it.
              // Finding the same target does not count, and shift is cleared so later targets
              // start fresh.
              if (shift != 0 && sub == 0) {
                int mstIdx = gctrl_chr_idx_search_sub(app, num, 
                                                      (short) ox, (short) oy, om, 
                                                      shift);
                if (mstIdx != -1 && mstIdx != chk_cnt)
                  return mstIdx;
                
                shift = 0;
              }
              
            }
            
          }
          else if (sub == 0 && cx >= app.gchr_x[chk_cnt] && 
                   cx <= app.gchr_x[chk_cnt] + 
                   (app.gchr_atr_size_x[chk_cnt] - 1) && 
                   cy >= app.gchr_y[chk_cnt] && 
                   cy <= app.gchr_y[chk_cnt] + 
                   (app.gchr_atr_size_y[chk_cnt] - 1))
            return chk_cnt;
          
        }
        else {
          // All other types use an inclusive overlap of the probe box x..mx, y..my with the target
          // box, and only on the un-nudged pass.
          if (x <= app.gchr_x[chk_cnt] + 
              (app.gchr_atr_size_x[chk_cnt] - 1) && 
              mx >= app.gchr_x[chk_cnt] && 
              y <= app.gchr_y[chk_cnt] + 
              (app.gchr_atr_size_y[chk_cnt] - 1) && 
              my >= app.gchr_y[chk_cnt] && 
              sub == 0)
            return chk_cnt;
          
        }
        
      }
      
      chk_cnt = chk_cnt + n;
    } while (chk_cnt != chk_ent);
    
    return -1;
  }
  
  /*
    指定位置より最も近いキャラをリターン
    @param posX     指定位置X
    @param posY     指定位置Y
    @param disChk   指定距離チェック（0:チェック無し 1～:指定距離の範囲内で検索）
   */
  private int near_mst_get(GameLib app, short posX, short posY, 
                           int height, short disChk) {
    int i;
    int cdis;
    int dx;
    int dy;
    int ret;
    int heightChk;
    // Bit KEY_DIR_2 of height disables the height filter. Otherwise a candidate's height on its
    // current facing must equal height & KEY_DIR_1.
    heightChk = height & KEY_DIR_2;
    height = height & KEY_DIR_1;
    ret = -1;
    cdis = int.MaxValue;
    // A positive disChk becomes the starting best distance, so only candidates strictly closer
    // than it count. For example, with a limit of 120 a candidate at exactly 120 is skipped.
    if (disChk > 0)
      cdis = disChk;
    
    // The upper index is inclusive. Only living, on-screen type 1 characters with positive hp are
    // considered.
    for (i = app.mst_idx_sta; i <= app.mst_idx_max; i++) {
      if (!gchr_chk_life(app, i) || 
          scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) == 0 || 
          !chk_scr_area(app, i, app.gchr_x[i], 
                        app.gchr_y[i], 0, 0) || 
          app.gchr_hp[i] <= 0 || app.gchr_char_type[i] != 1)
        continue;
      
      if (heightChk == 0 && 
          app.gchr_height[i][app.gchr_muki[i] & 3] != 
          height)
        continue;
      
      dx = app.gchr_x[i] - posX;
      dy = app.gchr_y[i] - posY;
      if (dx < 0)
        dx = dx * -1;
      
      if (dy < 0)
        dy = dy * -1;
      
      // Distance is |dx| + |dy|. The comparison is strict, so on a tie the lower index is kept.
      dx = dx + dy;
      if (cdis > dx) {
        cdis = dx;
        ret = i;
      }
      
    }
    
    return ret;
  }
  
  /*
    指定キャラがデカキャラにかぶっているかチェック
    @return true:かぶっている false:かぶっていない
   */
  private bool char_atr_chk(GameLib app, int num, int muki, int chk) {
    bool ret;
    sbyte mut;
    ret = false;
    mut = app.gchr_mtk_cnt[chk];
    // Checked only while chk's gchr_mtk_cnt and num's gchr_act_cnt are both 0, and only between
    // characters at the same height on their current facings. A muki of 9999 skips the range test.
    if (mut == 0 && app.gchr_act_cnt[num] == 0) {
      if (app.gchr_height[num][app.gchr_muki[num] & 3] != 
          app.gchr_height[chk][app.gchr_muki[chk] & 3])
        return false;
      if (muki == 9999)
        return true;      
      if (chr_wid_range_chk(app, num, chk, muki, 8) != 0)
        return true;
      
    }
    
    return ret;
  }
  
  /*
    デカキャラがいるかチェック
    @return -1:いない 0～:いる
   */
  private int char_atr_chk2(GameLib app, int num, int tarDis) {
    int i;
    i = app.eveChrCnt - 1;
    // If no type 1 character passes, the loop ends with i at -1, which is returned. Otherwise the
    // highest passing index is returned.
    for (; i >= 0; i--) {
      if (app.gchr_char_type[i] != 1 || 
          i == num || 
          i == app.ply_act_num || 
          i == app.ply_sub_num)
        continue;
      
      if (app.gchr_height[i][app.gchr_muki[i] & 3] == 
          app.gchr_height[num][app.gchr_muki[num] & 3] && 
          chk_scr_area(app, i, app.gchr_x[i], 
                       app.gchr_y[i], 0, 0) && 
          gchr_chk_life(app, i) && 
          (app.gchr_flg[i] & KEY_DIR_18) == 0 && 
          chr_wid_range_chk(app, num, i, 127, tarDis) != 
          0)
        break;
      
    }
    
    return i;
  }

  private void run_scr_work_clr(GameLib app) {
    app.spd_mul = 0;
    app.gchr_main_sub_flg = 0;
    // Both counters count down by one per call and stop at 0.
    if (app.scr_move_flg > 0)
      app.scr_move_flg--;
    
    if (app.move_add_lock > 0)
      app.move_add_lock--;
    
    int i;
    int j;
    for (i = 0; i < app.map_size_x; i++) {
      for (j = 0; j < app.map_size_y; j++) {
        // Bit 0x2000 on a tile is dropped when its count is 0. Because every count is zeroed here,
        // the bit only survives this call if the tile was counted since the previous one.
        if ((app.map_data[i][j] & 0x2000) != 0 && 
            app.map_atr_cnt[i][j] == 0)
          app.map_data[i][j] = app.map_data[i][j] & 
          ~0x2000;
        
        app.map_atr_cnt[i][j] = 0;
      }
      
    }
    
    app.map_top_obj_wind_flg = 0;
    ship_btn_ctrl_init(app);
  }
  
  /*
    人物の向き取得（平面的な向きではない）
    @param chr_id   取得対象キャラ配列ID
    @param ply_id   対象プレイヤー配列ID
    @return -1:なし 0:4:6 1:2:8の三角エリアに位置 2:8:2 3:8:2の三角エリアに位置
   */
  private int talk_dir_chk(GameLib app, int chr_id, int ply_id) {
    int disx;
    int disy;
    int mx;
    int my;
    int ret = -1;
    // Only characters with flag 0x80 clear and image numbers 0–57 get a direction; all others
    // return -1.
    if ((app.gchr_flg[chr_id] & 0x80) == 0 &&
        app.gchr_image_num[chr_id] >= 0 && 
        app.gchr_image_num[chr_id] <= 57) {
      if (app.gchr_atr_size_x[chr_id] == 60 && 
          app.gchr_atr_size_y[chr_id] == 60) {
        // For 60×60 characters the larger axis of the offset from the player decides. On a tie the
        // x part is zeroed, so the vertical result wins. A character 60 pixels to the player's
        // right gives 2, and the same position gives -1.
        mx = disx = app.gchr_x[chr_id] - app.gchr_x[ply_id];
        my = disy = app.gchr_y[chr_id] - app.gchr_y[ply_id];
        if (mx < 0)
          mx = mx * -1;
        
        if (my < 0)
          my = my * -1;
        
        if (mx > my)
          disy = 0;
        else
          disx = 0;
        
        if (disx > 0)
          ret = 2;
        else if (disx < 0)
          ret = 0;
        
        if (disy > 0)
          ret = 1;
        else if (disy < 0)
          ret = 3;
        
      }
      else {
        // Characters of any other size report their stored facing as is.
        ret = app.gchr_muki[chr_id];
      }
      
    }
    
    return ret;
  }
  
  /*
    向き毎のスピードのＸ量取得
   */
  private int muki_spd_x_get(GameLib app, int muki, int spd) {
    int spx = 0;
    // Codes 0 and 2 are +x and −x, and 1 and 3 have no x part. The diagonals 4 and 7 (+x) and 5
    // and 6 (−x) use three quarters of the speed, so a speed of 8 gives 6. Unknown codes give 0.
    switch (muki) {
    case 0:
      spx = spd;
      break;
    case 2:
      spx = 0 - spd;
      break;
    case 4:
    case 7:
      spx = spd * 49152 / 65536;
      break;
    case 5:
    case 6:
      spx = 0 - spd * 49152 / 65536;
      break;
    }
    
    return spx;
  }
  
  /*
    向き毎のスピードのＹ量取得
   */
  private int muki_spd_y_get(GameLib app, int muki, int spd) {
    int spy = 0;
    // Code 3 is +y and 1 is −y. The diagonals 6 and 7 go +y and 4 and 5 go −y, each at three
    // quarters of the speed. Negating after the division keeps both signs the same size.
    switch (muki) {
    case 3:
      spy = spd;
      break;
    case 1:
      spy = 0 - spd;
      break;
    case 6:
    case 7:
      spy = spd * 49152 / 65536;
      break;
    case 4:
    case 5:
      spy = 0 - spd * 49152 / 65536;
      break;
    }
    
    return spy;
  }
  
  /*
    スイッチのオン、オフをチェック
    @return 0:違う 1:ＳＷ１
   */
  private int swt_on_off_chr_chk(GameLib app, int talk_id, 
                                 int bk_talk_id) {
    int ret = 0;
    if (talk_id != -1 && bk_talk_id != -1)
    {
      // Images 66 and 67, in either order, at exactly the same position count as one switch whose
      // state changed; both ids must be valid.
      if (app.gchr_image_num[talk_id] == 66 && 
          app.gchr_image_num[bk_talk_id] == 67 || 
          app.gchr_image_num[talk_id] == 67 && 
          app.gchr_image_num[bk_talk_id] == 66) 
      {
        if (app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] && 
            app.gchr_y[talk_id] == app.gchr_y[bk_talk_id])
          ret = 1;
        
      }
      
    }
    
    return ret;
  }

  /*
    操作履歴ボタンがセットチェック(Unity Ver)
   */
  private bool hp_history_btn_chk(int mode) {
    bool ret;
    ret = false;
    // Modes 0, 1 and 2 read buttons 8, 9 and 5. Any other mode returns false.
    switch (mode) {
    case 0:
      ret = Input_GetButtonDown(8);
      break;
    case 1:
      ret = Input_GetButtonDown(9);
      break;
    case 2:
      ret = Input_GetButtonDown(5);
      break;
    }
    
    return ret;
  }
}
