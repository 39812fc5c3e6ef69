using System;

public partial class gameSystem
{
	#region 位置・距離
	/// <summary>
	/// pos moved by size along muki, as muki_pos_get2 (0 right, 1 up, 2 left, 3 down).
	/// </summary>
	short muki_pos_get(GameLib app, int cod, int pos, int muki, int size)
	{
		return muki_pos_get2(app, cod, (short)pos, (sbyte)muki, size);
	}

	/// <summary>
	/// Straight-line distance.
	/// </summary>
	int sub_dis_get(GameLib app, int x1, int y1, int x2, int y2)
	{
		return get_distance(x1, y1, x2, y2);
	}

	/// <summary>
	/// Cheap distance: the longer side plus half the shorter, e.g. (30, 40) gives 55.
	/// </summary>
	int sub_dis_get_light(GameLib app, int x1, int y1, int x2, int y2)
	{
		int wx = Math.Abs(x1 - x2);
		int wy = Math.Abs(y1 - y2);
		if (wx > wy) {
			return wx + wy / 2;
		}
		return wy + wx / 2;
	}

	/// <summary>
	/// Angle 0..359 from (x1, y1) to (x2, y2) with y up on screen: right 0, up 90, left 180, down
	/// 270, the same sense as chr_spd_set.
	/// </summary>
	short sub_deg_get(GameLib app, int x1, int y1, int x2, int y2)
	{
		int deg = (int)(Math.Atan2(y1 - y2, x2 - x1) * 180.0 / Math.PI);
		if (deg < 0) {
			deg += 360;
		}
		return (short)deg;
	}

	/// <summary>
	/// Distance between two characters: mode 0 from their positions, mode 1 from the centres of
	/// their boxes.
	/// </summary>
	int chr_dis_get(GameLib app, int num, int chk, int mode)
	{
		if (mode == 0) {
			return sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[chk], app.gchr_y[chk]);
		}
		return sub_dis_get(app, app.gchr_x[num] + app.gchr_atr_size_x[num] / 2, app.gchr_y[num] + app.gchr_atr_size_y[num] / 2,
			app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2, app.gchr_y[chk] + app.gchr_atr_size_y[chk] / 2);
	}

	/// <summary>
	/// 1 when chk's box overlaps num's box grown by dis toward muki (127 grows every side).
	/// </summary>
	int chr_wid_range_chk(GameLib app, int num, int chk, int muki, int dis)
	{
		int x1 = app.gchr_x[num];
		int y1 = app.gchr_y[num];
		int x2 = x1 + app.gchr_atr_size_x[num];
		int y2 = y1 + app.gchr_atr_size_y[num];
		if (muki == 127) {
			x1 -= dis; y1 -= dis; x2 += dis; y2 += dis;
		}
		else {
			switch (muki & 3) {
			case 0: x2 += dis; break;
			case 1: y1 -= dis; break;
			case 2: x1 -= dis; break;
			case 3: y2 += dis; break;
			}
		}
		if (app.gchr_x[chk] < x2 && app.gchr_x[chk] + app.gchr_atr_size_x[chk] > x1 &&
			app.gchr_y[chk] < y2 && app.gchr_y[chk] + app.gchr_atr_size_y[chk] > y1) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// 1 while (x, y) lies in the scrolled view (one cell of margin on the left and top).
	/// </summary>
	int scroll_area_chk(GameLib app, int x, int y)
	{
		if (x + 60 > app.scr_now_x && x < app.scr_now_x + app.scr_put_dot_size_x &&
			y + 60 > app.scr_now_y && y < app.scr_now_y + app.scr_put_dot_size_y) {
			return 1;
		}
		return 0;
	}
	#endregion

	#region キャラクタ検索・当たり
	int chr_idx_search(GameLib app, int num, int x, int y, int mode)
	{
		return gctrl_chr_idx_search(app, num, (short)x, (short)y, mode);
	}

	/// <summary>
	/// Attribute at (x, y) moved by size along muki (the point is left in hitX, hitY): 0 where
	/// one can walk (below atrWlk[1]), 85 (blocked every way) on a cell a character holds, else
	/// the tile attribute of map_data_get.
	/// </summary>
	int hit_chk(GameLib app, int x, int y, int muki, int size)
	{
		int mx, my, ret;
		app.hitX = muki_pos_get(app, 0, x, muki, size);
		app.hitY = muki_pos_get(app, 1, y, muki, size);
		mx = app.hitX / 60;
		my = app.hitY / 60;
		ret = map_data_get(app, mx, my);
		if (ret < app.atrWlk[1]) {
			ret = 0;
			if (app.hitX >= 0 && app.hitY >= 0 && (app.map_data[mx][my] & 0x2000) != 0) {
				ret = 85;
			}
		}
		return ret;
	}

	/// <summary>
	/// Map part number (map_data_put) at the same probed point as hit_chk; -1 off the map.
	/// </summary>
	int hit_chk2(GameLib app, int x, int y, int muki, int size)
	{
		app.hitX = muki_pos_get(app, 0, x, muki, size);
		app.hitY = muki_pos_get(app, 1, y, muki, size);
		return map_ptn_no_get(app, app.hitX, app.hitY, 0);
	}

	/// <summary>
	/// The 2-bit part of hitatr for direction muki; bit 1 of it (mask 10 at the caller) blocks
	/// that direction, so 170 blocks all four.
	/// </summary>
	int get_muki_atr(GameLib app, int hitatr, int muki)
	{
		return (hitatr >> ((muki & 3) * 2)) & 3;
	}

	/// <summary>
	/// Marks (on) or clears the cells under a box as held by a character: bit 0x2000 of map_data,
	/// with map_atr_cnt counting the holders this frame.
	/// </summary>
	void set_hit_atr(GameLib app, int x, int y, int size_x, int size_y, bool on)
	{
		int i, j;
		for (i = x / 60; i <= (x + size_x - 1) / 60; i++) {
			for (j = y / 60; j <= (y + size_y - 1) / 60; j++) {
				if (i < 0 || j < 0 || i >= app.map_size_x || j >= app.map_size_y) {
					continue;
				}
				if (on) {
					app.map_data[i][j] |= 0x2000;
					app.map_atr_cnt[i][j]++;
				}
				else {
					app.map_data[i][j] &= ~0x2000;
				}
			}
		}
	}

	/// <summary>
	/// What stops num at (x, y): 1 &lt;&lt; 13 when a character stands in the way, atrWlk[1] (the
	/// blocking value) when the ground is not walkable, else 0.
	/// </summary>
	int mov_hit_chk(GameLib app, int num, int x, int y, int muki, int mode)
	{
		if (squ_hit_chk(app, num, x, y, mode) >= 0) {
			return 1 << 13;
		}
		if (land_hit_chk(app, num, x, y) == 0) {
			return app.atrWlk[1];
		}
		return 0;
	}
	#endregion

	#region ワープ
	/// <summary>
	/// Moves the player within the map to pixel (x, y) facing muki.
	/// </summary>
	void chara_worp(GameLib app, int x, int y, int muki)
	{
		gctrl_chara_worp(app, app.plyIdx, (short)x, (short)y, (short)muki);
	}

	/// <summary>
	/// Forgets the warp the player stood on before a script warp.
	/// </summary>
	void worp_chr_clr(GameLib app)
	{
		app.now_hit_worp_idx = -1;
		app.now_worp_hit = 0;
	}

	/// <summary>
	/// True when (x, y) is outside warp i's own area (without the KEY_DIR_1 margin).
	/// </summary>
	bool worp_hani_chk(GameLib app, int x, int y, int i)
	{
		return !(x >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i] &&
			y >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i]);
	}
	#endregion

	#region マップデータ
	int map_idx_get(GameLib app, int map_no, int pla_no)
	{
		return gctrl_map_idx_get(app, map_no, pla_no);
	}

	int gctrl_map_png_idx_get(GameLib app)
	{
		return app.map_png_num;
	}

	// マップ通し番号 → マップ番号
	short[] map_to_scr_tbl;

	void map_to_scr_init()
	{
		int i, j, n = 0;
		if (map_to_scr_tbl != null) {
			return;
		}
		for (i = 0; i < map_pla_cnt_tbl.Length && i < KEY_DIR_ANA_ALL3; i++) {
			n += map_pla_cnt_tbl[i];
		}
		map_to_scr_tbl = new short[n];
		n = 0;
		for (i = 0; i < map_pla_cnt_tbl.Length && i < KEY_DIR_ANA_ALL3; i++) {
			for (j = 0; j < map_pla_cnt_tbl[i]; j++) {
				map_to_scr_tbl[n++] = (short)i;
			}
		}
	}

	/// <summary>
	/// Map number of a running map index (map_idx_get backwards); -1 past the table.
	/// </summary>
	int map_to_scr(int idx)
	{
		if (idx < 0 || idx >= map_to_scr_tbl.Length) {
			return -1;
		}
		return map_to_scr_tbl[idx];
	}

	/// <summary>
	/// Part number at pixel (x, y) on layer kind (0 base, 1 overlay, 2 second overlay); -1 for an
	/// empty cell or off the map.
	/// </summary>
	int map_ptn_no_get(GameLib app, int x, int y, int kind)
	{
		int mx = x / 60;
		int my = y / 60;
		int ret;
		if (x < 0 || y < 0 || mx >= app.map_size_x || my >= app.map_size_y) {
			return -1;
		}
		if (kind == 1) {
			ret = app.map_ex_data[mx][my] & 0xffff;
		}
		else if (kind == 2) {
			ret = app.map_ex2_data[mx][my] & 0xffff;
		}
		else {
			ret = app.map_data_put[mx][my] & 0xffff;
		}
		if (ret == 0xffff) {
			return -1;
		}
		return ret;
	}

	/// <summary>
	/// Reads the two overlay layers (files 1 and 2, laid out like file 0: sizes at bytes 0 and 2,
	/// then 16-bit cells, 65535 empty). map_ex_data_hit gets the overlay's attribute from chgWlk.
	/// </summary>
	void map_ex_ptn_tbl_get(GameLib app, int map_no, int pla_no)
	{
		int i, j, b, d, siz;
		int idx = gctrl_map_idx_get(app, map_no, pla_no);
		for (i = 0; i < app.map_size_x; i++) {
			for (j = 0; j < app.map_size_y; j++) {
				app.map_ex_data[i][j] = -1;
				app.map_ex2_data[i][j] = -1;
				app.map_ex_data_hit[i][j] = -1;
			}
		}
		siz = map_data_read(app, 1, idx, app.any_buff);
		if (siz > 4) {
			b = 4;
			for (j = 0; j < app.map_size_y && b + 1 < siz; j++) {
				for (i = 0; i < app.map_size_x && b + 1 < siz; i++) {
					d = ((app.any_buff[b + 1] & 0xff) << 8) | (app.any_buff[b] & 0xff);
					if (d != 65535) {
						app.map_ex_data[i][j] = (short)d;
						if (d < 1500) {
							app.map_ex_data_hit[i][j] = (short)app.chgWlk[d];
						}
					}
					b += 2;
				}
			}
		}
		siz = map_data_read(app, 2, idx, app.any_buff);
		if (siz > 4) {
			b = 4;
			for (j = 0; j < app.map_size_y && b + 1 < siz; j++) {
				for (i = 0; i < app.map_size_x && b + 1 < siz; i++) {
					d = ((app.any_buff[b + 1] & 0xff) << 8) | (app.any_buff[b] & 0xff);
					if (d != 65535) {
						app.map_ex2_data[i][j] = (short)d;
					}
					b += 2;
				}
			}
		}
	}

	/// <summary>
	/// Reads the encounter groups (file 5: width and height as 2-byte values, then one group byte a
	/// cell, 255 none) into map_emy_data. map_emy_flg tells whether the map has any group.
	/// </summary>
	void map_emy_tbl_get(GameLib app, int map_no, int pla_no)
	{
		int i, j, w = 0, h = 0, k = 4;
		int siz = map_data_read(app, 5, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		app.map_emy_flg = 0;
		for (i = 0; i < app.map_emy_data.Length; i++) {
			for (j = 0; j < app.map_emy_data[i].Length; j++) {
				app.map_emy_data[i][j] = -1;
			}
		}
		if (siz > 4) {
			w = (app.any_buff[0] & 255) + (app.any_buff[1] & 255) * SYS_KEY_BUTTON_ON;
			h = (app.any_buff[2] & 255) + (app.any_buff[3] & 255) * SYS_KEY_BUTTON_ON;
		}
		for (j = 0; j < h && k < siz; j++) {
			for (i = 0; i < w && k < siz; i++) {
				app.map_emy_data[i][j] = app.any_buff[k++];
				if ((app.map_emy_data[i][j] & 255) != 255) {
					app.map_emy_flg = 1;
				}
			}
		}
	}

	/// <summary>
	/// Encounter group at sea cell (x, y); the cell's own group, or group 0 where it has none.
	/// </summary>
	int sea_monster_group_get(GameLib app, int x, int y)
	{
		int ret = monster_group_get(app, x, y);
		if (ret < 0) {
			ret = 0;
		}
		return ret;
	}

	/// <summary>
	/// Land of a map. Mode 1 and 3: the world point shown for it, its own or else the one its
	/// escape row leads to (-1 if neither has one). Mode 2: that point's world number.
	/// </summary>
	int map_land_chg(GameLib app, int map, int mode)
	{
		int ret = -1;
		if (map >= 0 && map < world_point_tbl.Length) {
			if (world_point_tbl[map][0] >= 0) {
				ret = map;
			}
			else if (map < map_escape_tbl.Length && map_escape_tbl[map][0] != 0x270f) {
				int nxt = map_escape_tbl[map][3];
				if (nxt >= 0 && nxt < world_point_tbl.Length && world_point_tbl[nxt][0] >= 0) {
					ret = nxt;
				}
			}
		}
		if (mode == 2 && ret != -1) {
			ret = world_point_tbl[ret][4];
		}
		return ret;
	}

	/// <summary>
	/// Chest count for map (the tbox_data count; the same numbers as scr_hensu[299]).
	/// </summary>
	int map_item_max_get(GameLib app, int map)
	{
		return get_map_item_cnt(app, map, 0);
	}

	/// <summary>
	/// Counts a chest placed in group grp (its char_dam - 1) and keeps its index.
	/// </summary>
	void map_item_max_add(GameLib app, int grp, int tbox_cnt)
	{
		if (grp < 0 || grp >= app.map_item_max_keep_tbl.Length) {
			return;
		}
		app.map_item_max_keep_tbl[grp][0]++;
		app.map_item_max_keep_tbl[grp][1] = (sbyte)tbox_cnt;
	}

	/// <summary>
	/// Floor shown for the stop area the player is in (map_floor_tbl); 0 shows nothing.
	/// </summary>
	void map_floor_num_sp_get(GameLib app)
	{
		int j;
		app.map_floor_num_flo = 0;
		if (app.map_name_floor_flg >= 0) {
			j = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			if (j < map_floor_tbl[app.map_name_floor_flg].Length) {
				app.map_floor_num_flo = map_floor_tbl[app.map_name_floor_flg][j];
			}
		}
	}

	/// <summary>
	/// Floor label at the top right: -99 bottom, 99 top, negative basement.
	/// </summary>
	void map_floor_num_draw(GameLib app)
	{
		string s;
		int flo = app.map_floor_num_flo;
		if (flo == -99) {
			s = "最下層";
		}
		else if (flo == 99) {
			s = "最上階";
		}
		else if (flo < 0) {
			s = "Ｂ" + get_str_large_num(app, -flo, 1) + "Ｆ";
		}
		else {
			s = get_str_large_num(app, flo, 1) + "Ｆ";
		}
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		drawString_sub(app, s, 900, 16, 9);
	}
	#endregion

	#region ミニマップ
	// ミニマップに出す相手の位置 (マップ番号, セル)
	int mini_map_obj_map = -1;
	int mini_map_obj_x;
	int mini_map_obj_y;

	void mini_map_obj_pos_set(GameLib app, int map, int x, int y)
	{
		mini_map_obj_map = map;
		mini_map_obj_x = x;
		mini_map_obj_y = y;
	}

	/// <summary>
	/// Marker square of size pixels centred on (x, y).
	/// </summary>
	void mini_map_obj_pos_draw(GameLib app, int x, int y, int size)
	{
		int fill_tex_bk = shared_data.fill_tex_no;
		shared_data.fill_tex_no = -1;
		__setColor(app, 0x19e7ff);
		_fillRect(x - size / 2, y - size / 2, size, size);
		__setColor(app, 0);
		shared_data.fill_tex_no = fill_tex_bk;
	}

	/// <summary>
	/// Player (and rival) markers on the map picture at (x, y): the picture starts at cell
	/// (mini_map_png_px, mini_map_png_py) and shows mini_map_png_siz pixels a cell.
	/// </summary>
	void mini_map_pos_draw(GameLib app, int x, int y)
	{
		int siz = app.mini_map_png_siz;
		int fx = x + (app.gchr_x[app.plyIdx] + KEY_DIR_16) * siz / 60 - app.mini_map_png_px * siz;
		int fy = y + (app.gchr_y[app.plyIdx] + KEY_DIR_16) * siz / 60 - app.mini_map_png_py * siz;
		int fill_tex_bk = shared_data.fill_tex_no;
		shared_data.fill_tex_no = -1;
		__setColor(app, ((app.sysTim >> 2 & 1) != 0) ? 0xff19e7 : 0xffffff);
		_fillRect(fx - siz / 2, fy - siz / 2, siz, siz);
		__setColor(app, 0);
		shared_data.fill_tex_no = fill_tex_bk;
		if (mini_map_obj_map == app.mapNum) {
			mini_map_obj_pos_draw(app, x + (mini_map_obj_x - app.mini_map_png_px) * siz + siz / 2,
				y + (mini_map_obj_y - app.mini_map_png_py) * siz + siz / 2, siz);
		}
	}

	/// <summary>
	/// 2-pixel white frame just outside (x, y, w, h).
	/// </summary>
	void mini_map_waku_draw(GameLib app, int x, int y, int w, int h)
	{
		int fill_tex_bk = shared_data.fill_tex_no;
		shared_data.fill_tex_no = -1;
		__setColor(app, 0xffffff);
		_fillRect(x - 2, y - 2, w + 4, 2);
		_fillRect(x - 2, y + h, w + 4, 2);
		_fillRect(x - 2, y, 2, h);
		_fillRect(x + w, y, 2, h);
		__setColor(app, 0);
		shared_data.fill_tex_no = fill_tex_bk;
	}
	#endregion

	#region 動く床
	// 動く床として動かすキャラ番号 (-1 空き)。mov_yuka_x/y はその床の一フレームの移動量
	int[] mov_yuka_ctrl_chr = new int[8];

	void mov_yuka_chk_init(GameLib app)
	{
		for (int i = 0; i < mov_yuka_ctrl_chr.Length; i++) {
			mov_yuka_ctrl_chr[i] = -1;
			app.mov_yuka_x[i] = 0;
			app.mov_yuka_y[i] = 0;
		}
	}

	/// <summary>
	/// Slot of moving floor chr, or -1.
	/// </summary>
	int mov_yuka_ctrl_idx_get(GameLib app, int chr)
	{
		return Array.IndexOf(mov_yuka_ctrl_chr, chr);
	}

	void mov_yuka_ctrl_chr_set(GameLib app, int chr)
	{
		int i = Array.IndexOf(mov_yuka_ctrl_chr, -1);
		if (i >= 0) {
			mov_yuka_ctrl_chr[i] = chr;
			app.mov_yuka_x[i] = app.mov_yuka_y[i] = 0;
		}
	}

	void mov_yuka_ctrl_chr_clr(GameLib app, int chr)
	{
		int i = Array.IndexOf(mov_yuka_ctrl_chr, chr);
		if (i >= 0) {
			mov_yuka_ctrl_chr[i] = -1;
			app.mov_yuka_x[i] = app.mov_yuka_y[i] = 0;
		}
	}

	/// <summary>
	/// Takes each floor's move this frame (position less the one before the move) and returns 1
	/// when num stands on a floor that moved.
	/// </summary>
	int mov_yuka_chk(GameLib app, int num)
	{
		int i, c, ret = 0;
		for (i = 0; i < mov_yuka_ctrl_chr.Length; i++) {
			c = mov_yuka_ctrl_chr[i];
			if (c < 0) {
				continue;
			}
			app.mov_yuka_x[i] = (short)(app.gchr_x[c] - app.gchr_bef_x[c]);
			app.mov_yuka_y[i] = (short)(app.gchr_y[c] - app.gchr_bef_y[c]);
			if (c != num && (app.mov_yuka_x[i] != 0 || app.mov_yuka_y[i] != 0) &&
				app.gchr_x[num] + KEY_DIR_16 >= app.gchr_x[c] && app.gchr_x[num] + KEY_DIR_16 < app.gchr_x[c] + app.gchr_atr_size_x[c] &&
				app.gchr_y[num] + KEY_DIR_16 >= app.gchr_y[c] && app.gchr_y[num] + KEY_DIR_16 < app.gchr_y[c] + app.gchr_atr_size_y[c]) {
				ret = 1;
			}
		}
		return ret;
	}
	#endregion

	#region プレイヤー
	/// <summary>
	/// Hands control to the other hero (plyIdx 0 and 1 swap; scr_hensu[3701] keeps it) and moves
	/// the view to it.
	/// </summary>
	void ply_main_chg(GameLib app)
	{
		int num = (app.scr_hensu[3701] + 1) & 1;
		app.scr_hensu[3701] = (short)num;
		app.ply_sub_num = app.plyIdx;
		app.plyIdx = (sbyte)num;
		app.scr_now_x = app.gchr_x[num];
		app.scr_now_y = app.gchr_y[num];
		gctrl_char_view_change(app, num);
		app.map_rewrite_flg = 1;
	}

	// 主人公についてくるNPCのキャラ番号 (-1 なし)
	int ply_npc_num = -1;

	void ply_npc_init(GameLib app)
	{
		ply_npc_num = -1;
		app.ply_npc_muki = -1;
	}

	int ply_npc_get(GameLib app)
	{
		return ply_npc_num;
	}

	int ply_npc_chk(GameLib app)
	{
		return ply_npc_num > 0 ? 1 : 0;
	}

	/// <summary>
	/// One frame of the action in ply_act_flg for num: a lifted or carried character rises to
	/// the player's head (then the action rests at 0 and it is carried), a thrown one goes to
	/// its landing point (6 by ply_act_mov_sub, 7 in ply_act_ach_max steps), one put down (9)
	/// to the cell the player faces, others to ply_act_mov_pos (4 only up or down); arrival
	/// ends those. Returns 1 on the frame the character arrives.
	/// </summary>
	int ply_act_go(GameLib app, int num)
	{
		int idx = (num < 2) ? (num + 1) * 2 : 0;
		int tx, ty, spd = 60 / cel_move_cnt;
		int act = app.ply_act_flg;
		if (act == 2 || act == 3) {
			tx = app.gchr_x[app.plyIdx];
			ty = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[num] - 1) + 8;
		}
		else if (act == 4) {
			tx = app.gchr_x[num];
			ty = app.ply_act_mov_pos[idx + 1];
		}
		else if (act == 6) {
			tx = app.ply_act_mov_sub[idx];
			ty = app.ply_act_mov_sub[idx + 1];
		}
		else if (act == 9) {
			// 降ろす: 主人公の正面のマスへ
			tx = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], app.gchr_muki[app.plyIdx], 60);
			ty = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 60);
		}
		else {
			tx = app.ply_act_mov_pos[idx];
			ty = app.ply_act_mov_pos[idx + 1];
		}
		if (act == 7 && app.ply_act_ach_cnt < app.ply_act_ach_max) {
			spd = Math.Max(Math.Abs(tx - app.gchr_x[num]), Math.Abs(ty - app.gchr_y[num])) / (app.ply_act_ach_max - app.ply_act_ach_cnt);
			app.ply_act_ach_cnt++;
		}
		app.gchr_x[num] = app.gchr_object_x[num] = (short)(app.gchr_x[num] + ply_mov_add_get(app, tx - app.gchr_x[num], spd));
		app.gchr_y[num] = app.gchr_object_y[num] = (short)(app.gchr_y[num] + ply_mov_add_get(app, ty - app.gchr_y[num], spd));
		if (num < 2) {
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
		}
		app.ply_act_time_out++;
		if ((app.gchr_x[num] == tx && app.gchr_y[num] == ty) || app.ply_act_time_out > 120) {
			if (act == 2 || act == 3) {
				app.ply_act_flg = 0;
			}
			else {
				ply_act_end(app, num);
			}
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Ends the action of num: lift, carry and throw bits go, and no one acts.
	/// </summary>
	void ply_act_end(GameLib app, int num)
	{
		if (num >= 0) {
			app.gchr_flg[num] &= ~64;
			if (num < 2) {
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}
		}
		app.scr_hensu[3700] &= ~(4 | 8 | 32 | 1024);
		app.ply_act_flg = -1;
		app.ply_act_num = -1;
		app.old_ply_act_num = -1;
		app.ply_act_time_out = 0;
	}

	/// <summary>
	/// After the view wraps on a looping map the route's targets are stale, so it is dropped.
	/// </summary>
	void route_search_loop(GameLib app, int aff, int ws)
	{
		if (aff != 0) {
			GSYS.route_ctrl_init(1);
		}
	}

	/// <summary>
	/// Party order check: members are packed to the front of scr_hensu[269..274] (-1 empty) and
	/// player_max recounted.
	/// </summary>
	void narabi_chk(GameLib app)
	{
		int i, j = 0;
		for (i = 0; i < 6; i++) {
			if (app.scr_hensu[269 + i] >= 0) {
				app.scr_hensu[269 + j++] = app.scr_hensu[269 + i];
			}
		}
		for (; j < 6; j++) {
			app.scr_hensu[269 + j] = -1;
		}
		app.player_max = (sbyte)player_num_get(app);
	}
	#endregion

	#region 船
	void ship_btn_ctrl_init(GameLib app)
	{
		app.ship_chr_idx = -1;
		app.ship_ori_idx = -1;
	}

	/// <summary>
	/// Keeps the character the player faces on board (idx from talk_chk; -1 none) as the device
	/// that works the ship.
	/// </summary>
	void ship_btn_ctrl(GameLib app, int idx)
	{
		if (idx >= 0 && idx < app.eveChrCnt) {
			app.ship_chr_idx = idx;
		}
		else {
			app.ship_chr_idx = -1;
		}
	}
	#endregion

	#region ショップ
	/// <summary>
	/// Money for shop_mode: 0 and 1 energy (scr_hensu 308/309), 4 and 7 exchange points
	/// (255/1249), 8 paid points (kakin_hensu 0).
	/// </summary>
	int shop_money_get(GameLib app)
	{
		if (app.shop_mode == 4 || app.shop_mode == 7) {
			return sint_get2(app, app.scr_hensu, 255, 1249);
		}
		if (app.shop_mode == 8) {
			return sint_get(app, app.kakin_hensu, 0);
		}
		return sint_get(app, app.scr_hensu, 308);
	}

	void shop_money_add(GameLib app, int add)
	{
		if (app.shop_mode == 4 || app.shop_mode == 7) {
			sint_add2(app, app.scr_hensu, 255, 1249, add);
		}
		else if (app.shop_mode == 8) {
			sint_add(app, app.kakin_hensu, 0, add);
		}
		else if (add > 0) {
			hen_gold_add(app, add);
		}
		else {
			sint_add(app, app.scr_hensu, 308, add);
		}
	}

	/// <summary>
	/// The shop list made by shop_menu_make, one frame: the cursor moves over the two-column list
	/// (six a page), select buys one of the item (sell modes 1 and 7 sell one), and soft key 1
	/// closes the shop (scr_hensu[301] 0). Kind 9, the paid-point shop of the menu, goes back to
	/// the skip/buy question (selItm 1) instead.
	/// </summary>
	void select_shop_item(GameLib app, int kind)
	{
		int csr, item, price;
		// 「戻る」ラベルで戻るキーが SOFT1 になる (9 は呼び元が置く)
		if (kind != 9) {
			app.sftKeyChg = 3;
		}
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, KEY_DIR_9, 1);
			if (kind == 9) {
				app.selItm = 1;
				app.selAsk = 1;
			}
			else {
				app.scr_hensu[301] = 0;
				app.sftKeyChg = 0;
				// the choice window that opened the list (0x20) closes with it, as next_msg_set does
				shared_data.sys_window_flg &= ~0x20;
			}
			return;
		}
		csr = app.menu_csr;
		if ((app.joyCnt & 1) != 0) {
			csr -= 2;
		}
		else if ((app.joyCnt & 8) != 0) {
			csr += 2;
		}
		else if ((app.joyCnt & DEF_KEY_RIGHT) != 0) {
			csr++;
		}
		else if ((app.joyCnt & DEF_KEY_LEFT) != 0) {
			csr--;
		}
		if (csr != app.menu_csr && csr >= 0 && csr < app.mnuMax) {
			snd_req_sub(app, KEY_DIR_8, 1);
			app.menu_csr = csr;
			// ページは 6 個ずつ
			app.menu_idx_start = csr / 6 * 6;
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.mnuMax > 0) {
			csr = app.menu_csr;
			item = app.shop_item_list[csr];
			price = app.shop_price_list[csr];
			app.item_chk_cnt = 1;
			// 値段 -1 は売り買いできない
			if (price >= 0 && (app.shop_mode == 1 || app.shop_mode == 7)) {
				snd_req_sub(app, KEY_DIR_9, 1);
				if (app.shop_sell_type == 0) {
					app.scr_hensu[1700 + app.have_item_list[csr]] = -1;
				}
				else {
					item_chk(app, item, 0);
				}
				shop_money_add(app, price);
				shop_menu_make(app, app.scr_hensu[301], 0);
				app.menu_csr = Math.Min(csr, Math.Max(app.mnuMax - 1, 0));
				app.menu_idx_start = app.menu_csr / 6 * 6;
			}
			else if (price >= 0 && shop_money_get(app) >= price) {
				// 確認 3 は scr_flg[2] が 2 なら持ちきれない
				item_chk(app, item, 3);
				if (app.scr_flg[2] != 2) {
					snd_req_sub(app, KEY_DIR_9, 1);
					item_chk(app, item, 1);
					shop_money_add(app, -price);
				}
			}
		}
		window_draw(app, 10, 10, 184, KEY_DIR_MAX, 8192, 5, 100);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		drawString_sub(app, app.menu_title, 96, KEY_DIR_12, 9);
		draw_kazu_str_sub(app, shop_money_get(app), 8, 900, KEY_DIR_12, 1, 8, KEY_DIR_1);
		item_list_draw2(app, KEY_DIR_25, 211, 430, 102, 451, 111, app.shop_item_list, app.menu_one_page_data,
			app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, 6, 0, 14);
	}
	#endregion

	#region トラップ
	// 6 個の罠: 3470 エリア(-1 空き) 3476/3482 位置 3488 エサ 3544 装置 3550 マップ
	// 3494/3500 設置時刻(秒) 3506 効き目(分) 3538 捕獲したオニゴ(0x7fff 失敗, bit15 通知済み)

	int trap_now_sec()
	{
		return (int)(DateTime.Now - new DateTime(2000, 1, 1)).TotalSeconds;
	}

	/// <summary>
	/// Seconds left on trap idx, never below 0.
	/// </summary>
	int trap_rest_sec(GameLib app, int idx)
	{
		int rest = app.scr_hensu[3506 + idx] * 60 - (trap_now_sec() - sint_get2(app, app.scr_hensu, 3494 + idx, 3500 + idx));
		return rest < 0 ? 0 : rest;
	}

	/// <summary>
	/// Time left on trap idx: part 0 hours, 1 minutes, 2 seconds.
	/// </summary>
	int trap_time_get(GameLib app, int idx, int part)
	{
		int rest = trap_rest_sec(app, idx);
		if (part == 0) {
			return rest / 3600;
		}
		if (part == 1) {
			return rest / 60 % 60;
		}
		return rest % 60;
	}

	/// <summary>
	/// 1 once trap idx has run its time (caught, or failed when 3538 holds 0x7fff).
	/// </summary>
	int trap_stat_get(GameLib app, int idx)
	{
		if (app.scr_hensu[3470 + idx] == -1) {
			return 0;
		}
		return trap_rest_sec(app, idx) == 0 ? 1 : 0;
	}

	/// <summary>
	/// -1 when a trap may go on cell (x, y) of area: 2 when the map has no encounters, 1 when a
	/// trap already stands there.
	/// </summary>
	int trap_data_set_chk(GameLib app, int area, int x, int y)
	{
		if (app.map_emy_flg == 0) {
			return 2;
		}
		if (trap_chr_hit_chk(app, area, x, y) >= 0) {
			return 1;
		}
		return -1;
	}

	/// <summary>
	/// Sets trap idx on cell (x, y) with bait esa and device. It runs the bait's minutes of
	/// trap_time_tbl (as the menu shows) and catches one of the map's monsters (0x7fff when the
	/// map has none).
	/// </summary>
	void trap_data_set(GameLib app, int idx, int area, int x, int y, int esa, int device)
	{
		app.scr_hensu[3470 + idx] = (short)area;
		app.scr_hensu[3476 + idx] = (short)x;
		app.scr_hensu[3482 + idx] = (short)y;
		app.scr_hensu[3488 + idx] = (short)esa;
		app.scr_hensu[3544 + idx] = (short)device;
		app.scr_hensu[3550 + idx] = app.scr_hensu[299];
		sint_set2(app, app.scr_hensu, 3494 + idx, 3500 + idx, trap_now_sec());
		app.scr_hensu[3506 + idx] = (short)trap_time_tbl[esa - KEY_DIR_31];
		btl_monster_map_chk(app, app.scr_hensu[299]);
		if (map_set_monster_tbl_cnt > 0) {
			app.scr_hensu[3538 + idx] = (short)map_set_monster_tbl[srnd(app) % map_set_monster_tbl_cnt];
		}
		else {
			app.scr_hensu[3538 + idx] = 0x7fff;
		}
	}

	/// <summary>
	/// Empties trap idx (mode 1 taken in by the player, 0 thrown away). A catch taken in joins
	/// the kept creatures, the crafting material (have_sozai_add mode 1, as a capture in battle);
	/// the trap gives no level, so it comes at level 1.
	/// </summary>
	void trap_data_del(GameLib app, int idx, int mode)
	{
		if (mode == 1 && trap_stat_get(app, idx) != 0 && (app.scr_hensu[3538 + idx] & 0x7fff) != 0x7fff) {
			have_sozai_add(app, app.scr_hensu[3538 + idx] & 0x7fff, 1, 0, 1);
		}
		app.scr_hensu[3470 + idx] = -1;
		app.scr_hensu[3476 + idx] = 0;
		app.scr_hensu[3482 + idx] = 0;
		app.scr_hensu[3488 + idx] = 0;
		app.scr_hensu[3544 + idx] = 0;
		app.scr_hensu[3550 + idx] = 0;
		app.scr_hensu[3494 + idx] = 0;
		app.scr_hensu[3500 + idx] = 0;
		app.scr_hensu[3506 + idx] = 0;
		app.scr_hensu[3538 + idx] = 0;
	}

	/// <summary>
	/// The trap of area on the cell holding pixel (x, y) (the same snapping as placement), or
	/// -1.
	/// </summary>
	int trap_chr_hit_chk(GameLib app, int area, int x, int y)
	{
		x = (x + KEY_DIR_16) / 60 * 60;
		y = (y + KEY_DIR_16) / 60 * 60;
		for (int i = 0; i < 6; i++) {
			if (app.scr_hensu[3470 + i] == area && area != -1 &&
				app.scr_hensu[3476 + i] == x && app.scr_hensu[3482 + i] == y) {
				return i;
			}
		}
		return -1;
	}
	#endregion

	//------------------------------------------------------*
	//	当たりグループ（GSYS.char_map_hit_tbl の行）取得		*
	//------------------------------------------------------*
	// The block bands atrWlk[KEY_DIR_2] .. [KEY_DIR_5] are solid in one corner quarter each (as in
	// blk_hit_chk); any other blocking tile is solid whole and gives -1.
	int map_hit_grp_chk(GameLib app, int mtyp) {
		int[] band = { KEY_DIR_2, KEY_DIR_3, KEY_DIR_4, KEY_DIR_5 };
		if (mtyp > app.atrWlk[KEY_DIR_1]) {
			for (int i = 0; i < 4; i++) {
				if (mtyp <= app.atrWlk[band[i]] && app.atrWlkCnt[band[i]] > 0) {
					return 1 << i;
				}
			}
		}
		return -1;
	}
}
