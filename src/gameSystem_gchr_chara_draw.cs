/*
 * Sets up map characters from their spawn parameters, tracks which treasure chests are open, and
 * draws character sprites. gchr_Chara fills every per-slot array in app for one character and then
 * hands off to special setup such as player, ride, chest, floor or warp marker. Chest open state
 * is one bit per chest, packed 16 to a short in app.scr_hensu from index 320 on; map_item_max_sum
 * gives each map's first bit and map_item_max_tbl its chest count. Character drawing looks up a
 * six-entry record in chr_ptn, culls against the screen band and picks an opaque or alpha path.
 * Two requests can be queued with top_draw_chr_req and drawn later by top_draw_chr_disp.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public partial class gameSystem
{
    /*********
    チャラ設定
    *********/
    private void gchr_Chara(GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang)
	{
		int tbox_cnt;
		int item_cnt;
		short soc;
		short val;
		// Row char_think - 1 gives the bits ORed into gchr_flg (column 0) and gchr_flg2 (column
		// 1), so char_think must be 1 to 8; for example char_think 4 reads row 3 and sets 0x80 and
		// 0x8.
		int[][] USER_KEY_BUTTON_ON_get_tbl = new int[][]{new int[]{0x40
		                                                          ,0x0}
		                                                ,new int[]{0x100
		                                                          ,0x0}
		                                                ,new int[]{0x80
		                                                          ,0x0}
		                                                ,new int[]{0x80
		                                                          ,0x8}
		                                                ,new int[]{0xc0
		                                                          ,0x8}
		                                                ,new int[]{0x200000
		                                                          ,0x0}
		                                                ,new int[]{0x400000
		                                                          ,0x0}
		                                                ,new int[]{0x800000
		                                                          ,0x0}};
		// Slot numbers of 200 and above are ignored, so per-character arrays need only 200
		// entries.
		if(num >= 200)
		{
			return ;
		}
		// Spawn coordinates come in tiles and are stored in 60-unit pixels: tile 3 becomes 180.
		x *= (short) 60;
		y *= (short) 60;
		// When the player is placed after a warp, the unmodified spawn point and facing are saved
		// first, then overridden by the warp target if one is set; clearing worpFlg makes this
		// happen once only.
		if(num == app.plyIdx && app.worpFlg != 0)
		{
			app.scr_hensu[1111] = (short) x;
			app.scr_hensu[1112] = (short) y;
			app.scr_hensu[316] = (short) muki;
			if(app.worpPosX >= 0)
			{
				x = (short) app.worpPosX;
				y = (short) app.worpPosY;
				muki = app.worpMuki;
			}
			// Warp kind 2 cancels the walk-in offset applied further down and requests a quick
			// save.
			if(app.worpFlg == 2)
			{
				app.worpWalk = 0;
				app.quick_save_flg = (byte) 2;
			}
			app.worpFlg = 0;
		}
		// gchr_spc stays -1 except for type 5, where it keeps the original move_type even after
		// moves 5 and 6 are rewritten to type 4 with move 1.
		app.gchr_spc[num] = (sbyte) -1;
		if(char_type == 5)
		{
			app.gchr_spc[num] = move_type;
			switch(move_type)
			{
			case 5:
			case 6:
				char_type = (sbyte) 4;
				move_type = (sbyte) 1;
				break;
			}
		}
		app.gchr_eve[num] = (sbyte) char_eve;
		app.gchr_flg[num] |= (int) 0x1;
		app.gchr_image_num[num] = image_num;
		app.gchr_ofs_x[num] = (sbyte) 0;
		app.gchr_ofs_y[num] = (sbyte) 0;
		// Image 0x3e uses char_hp as para1 and skips the offsets; for other images, def2 and spd
		// above 100 become draw offsets and smaller values shift the position: def2 105 gives
		// ofs_x 5, while def2 20 moves x right by 20.
		if(image_num == (sbyte) 0x3e)
		{
			app.gchr_para1[num] = char_hp;
		}
		else
		{
			if(char_def2 > (short) 0x64)
			{
				app.gchr_ofs_x[num] = (sbyte) (char_def2 - (short) 0x64);
			}
			else
			{
				x += char_def2;
			}
			if(char_spd > (short) 0x64)
			{
				app.gchr_ofs_y[num] = (sbyte) (char_spd - (short) 0x64);
			}
			else
			{
				y += char_spd;
			}
		}
		// val and soc keep the home position; the player continue branch replaces them with saved
		// values and writes them back to make_x and make_y.
		app.gchr_make_x[num] = val = x;
		app.gchr_make_y[num] = soc = y;
		int alp;
		ItemTbxPicChangeTbl pic_tbl;
		app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
		app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang;
		app.gchr_move_type[num] = move_type;
		app.gchr_ptn_cnt[num] = (sbyte) 0;
		app.gchr_think_cnt[num] = (sbyte) 0;
		app.gchr_muki_chg[num] = app.gchr_act_cnt[num] = app.gchr_stp_cnt[num] = (sbyte) 0;
		// Current, previous and object positions all start equal, so no movement is seen on the
		// first frame.
		app.gchr_old_x[num] = app.gchr_object_x[num] = (short) (app.gchr_x[num] = x);
		app.gchr_old_y[num] = app.gchr_object_y[num] = (short) (app.gchr_y[num] = y);
		app.gchr_char_type[num] = char_type;
		app.gchr_atr_type[num] = (sbyte) 1;
		if(image_num == (sbyte) 0x3e)
		{
			app.gchr_atr_size_x[num] = (sbyte) 0x3c;
			app.gchr_atr_size_y[num] = (sbyte) 0x3c;
		}
		else
		{
			// char_str and char_def1 give the collision size in tiles, scaled by 60 like the
			// position.
			app.gchr_atr_size_x[num] = char_str * (short) 0x3c;
			app.gchr_atr_size_y[num] = char_def1 * (short) 0x3c;
		}
		if(char_think != (sbyte) 0)
		{
			app.gchr_flg[num] |= (int) USER_KEY_BUTTON_ON_get_tbl[(int) char_think - 1][0];
			app.gchr_flg2[num] |= (int) USER_KEY_BUTTON_ON_get_tbl[(int) char_think - 1][1];
		}
		// The alpha byte is read unsigned; values above 100 set flag 0x40000000 and keep the
		// excess: a byte of -106 reads as 150 and becomes alpha 50 with the flag set.
		if(char_alp != (sbyte) 0)
		{
			alp = (int) char_alp & 0xff;
			if(alp > 100)
			{
				char_alp = (sbyte) (alp - 100);
				app.gchr_flg[num] |= (int) 0x40000000;
			}
		}
		// Alpha outside 1 to 100 becomes fully opaque (100), and exactly 1 becomes 0.
		if(char_alp <= (sbyte) 0 || char_alp > (sbyte) 0x64)
		{
			char_alp = (sbyte) 0x64;
		}
		else
		{
			if((int) char_alp == 1)
			{
				char_alp = (sbyte) 0;
			}
		}
		app.gchr_alpha[num] = char_alp;
		// Image 0x3e gets no special type and hp 1; other images store char_hp as their special
		// type and start with hp 0.
		if(image_num == (sbyte) 0x3e)
		{
			app.gchr_spc_type[num] = (sbyte) 0;
			app.gchr_hp[num] = app.gchr_hp_max[num] = (short) 1;
		}
		else
		{
			app.gchr_spc_type[num] = (sbyte) char_hp;
			app.gchr_hp[num] = app.gchr_hp_max[num] = (short) 0;
		}
		app.gchr_spd[num] = (short) 0xc;
		app.gchr_bas_spd[num] = (short) 0x8;
		app.gchr_make_z[num] = app.gchr_old_z[num] = app.gchr_object_z[num] = app.gchr_z[num] = app.gchr_bef_z[num] = (sbyte) 0;
		app.gchr_add_pru[num] = (sbyte) 0;
		app.gchr_add_pru_cnt[num] = app.gchr_rot_add[num] = app.gchr_rot_add_frame[num] = (sbyte) 0;
		app.gchr_talk_flg[num] = (sbyte) -1;
		app.gchr_ang_idx[num] = (sbyte) 0;
		app.gchr_blend_add_cnt[num] = (sbyte) 0;
		if(num == app.plyIdx)
		{
			app.con_mst_flg = (sbyte) 0;
			// On continue, position, home position and facing come from the saved slots (294 to
			// 297 and 1110) instead of the map data, and the angle resets to 0.
			if(app.continue_flg != 0)
			{
				x = app.scr_hensu[294];
				app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
				y = app.scr_hensu[295];
				app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
				val = app.scr_hensu[296];
				soc = app.scr_hensu[297];
				muki = (sbyte) app.scr_hensu[1110];
				app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
				app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = (sbyte) 0;
				app.con_mst_flg = (sbyte) 1;
				app.continue_flg = (byte) 0;
				app.quick_save_cansel = (byte) 0;
				app.ply_old_x = x;
				app.ply_old_y = y;
			}
			else
			{
				// worpWalk moves the player back along the facing so they walk into the map: even
				// muki shifts x by (muki - 1) * (worpWalk / 4) * 60, odd muki shifts y by (2 -
				// muki) * the same step. With muki 0 and worpWalk 8, x drops by 120.
				if(app.worpWalk != 0)
				{
					if((muki & 1) == 0)
					{
						x += (short) ((muki - 1) * (app.worpWalk / 4) * 60);
						app.gchr_old_x[num] = app.gchr_object_x[num] = (short) (app.gchr_x[num] = x);
					}
					else
					{
						y += (short) ((2 - muki) * (app.worpWalk / 4) * 60);
						app.gchr_old_y[num] = app.gchr_object_y[num] = (short) (app.gchr_y[num] = y);
					}
				}
			}
			// Slots 251 and 252 are refreshed with the player position only while slot 299 is zero
			// or below.
			if(app.scr_hensu[299] <= 0)
			{
				app.scr_hensu[251] = (short) app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = (short) app.gchr_y[app.plyIdx];
			}
			app.gchr_hp[num] = (short) 1;
			app.gchr_hp_max[num] = (short) 1;
			// Writing the final position back to the same saved slots keeps the continue data in
			// step with this placement.
			app.scr_hensu[294] = (short) x;
			app.scr_hensu[295] = (short) y;
			app.scr_hensu[296] = val = app.gchr_make_x[app.plyIdx] = val;
			app.scr_hensu[297] = soc = app.gchr_make_y[app.plyIdx] = soc;
			app.scr_hensu[1110] = (short) muki;
			chara_worp(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
			app.gchr_flg[num] |= (int) 0x6000;
			app.gchr_atr_type[num] = (sbyte) 1;
			app.scr_hensu[92] = (short) app.gchr_muki[app.plyIdx];
			gctrl_play_make(app, num);
		}
		else
		{
			// Slot 1 with image 0x6c and slot 2 with image 0x6d take position and facing from
			// world_ride_pos_get, with table 0 or 1 and field 0, 1, 2 for x, y, facing; slot 2
			// also gets flag 0x40.
			if(num == 1 && image_num == (sbyte) 0x6c)
			{
				x = world_ride_pos_get(app, 0, 0);
				app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
				y = world_ride_pos_get(app, 0, 1);
				app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
				muki = (sbyte) world_ride_pos_get(app, 0, 2);
				app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
				app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = (sbyte) 0;
			}
			else
			{
				if(num == 2 && image_num == (sbyte) 0x6d)
				{
					x = world_ride_pos_get(app, 1, 0);
					app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
					y = world_ride_pos_get(app, 1, 1);
					app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
					muki = (sbyte) world_ride_pos_get(app, 1, 2);
					app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
					app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = (sbyte) 0;
					app.gchr_flg[num] |= (int) 0x40;
				}
				else
				{
					// Chests are numbered by their offset from the first chest slot seen, so chest
					// slots are counted as consecutive from tboxIdx.
					if(image_num == (sbyte) 0x3e || image_num == (sbyte) 0x40)
					{
						if(app.tboxIdx == -1)
						{
							app.tboxIdx = num;
						}
						tbox_cnt = num - app.tboxIdx;
						item_cnt = get_map_item_cnt(app, (int) app.scr_hensu[299], (int) app.scr_hensu[300]);
						// Only the first 64 chests and only as many as the map's item count can be
						// open; an open chest shows its open picture and minimap mark -1, while a
						// closed one uses the closed picture from the table, if one exists, and
						// mark 3.
						if(tbox_cnt < 0x40 && tbox_cnt < item_cnt && tbox_open_chk(app, (int) app.scr_hensu[299], tbox_cnt) != 0)
						{
							tbx_open_set(app, num);
							mini_map_point_set(app, x, y, (int) app.gchr_atr_size_x[num], (int) app.gchr_atr_size_y[num], (int) (sbyte) -1);
						}
						else
						{
							pic_tbl = getClassItemTbxPicChangeTbl(app, num, 0);
							if(pic_tbl != null)
							{
								app.gchr_image_num[num] = (sbyte) pic_tbl.picCl;
							}
							mini_map_point_set(app, x, y, (int) app.gchr_atr_size_x[num], (int) app.gchr_atr_size_y[num], (int) (sbyte) 3);
						}
						map_item_max_add(app, (int) char_dam - 1, tbox_cnt);
					}
					else
					{
						if(char_type == 0xc)
						{
							mini_map_point_set(app, (int) app.gchr_x[num], (int) app.gchr_y[num], (int) app.gchr_atr_size_x[num], (int) app.gchr_atr_size_y[num], (int) (sbyte) 2);
						}
						else
						{
							// Type 0xd sets gchr_flg2 to 2 rather than ORing it. Move 0 records
							// the slot as worp_chr_idx, with the last one placed winning, while
							// moves 1 and 2 keep the lowest slot seen. Moves 0 to 2 also become
							// type 2, move 1 with flag 0x10, so gchr_chk_life reports them as not
							// alive.
							if(char_type == (sbyte) 0xd)
							{
								app.gchr_flg2[num] = (short) 2;
								switch(move_type)
								{
								case 0:
									app.worp_chr_idx = num;
									app.gchr_flg[num] |= (int) 0x10;
									app.gchr_char_type[num] = 2;
									app.gchr_move_type[num] = 1;
									break;
								case 1:
									if(app.mst_chr_idx > num)
									{
										app.mst_chr_idx = num;
									}
									app.gchr_flg[num] |= (int) 0x10;
									app.gchr_char_type[num] = 2;
									app.gchr_move_type[num] = 1;
									break;
								case 2:
									if(app.obj_chr_idx > num)
									{
										app.obj_chr_idx = num;
									}
									app.gchr_flg[num] |= (int) 0x10;
									app.gchr_char_type[num] = 2;
									app.gchr_move_type[num] = 1;
									break;
								case 3:
									break;
								}
							}
							else
							{
								if(char_type == (sbyte) 4)
								{
									sp_chr_req(app, num);
								}
								else
								{
									if(move_type == (sbyte) 5)
									{
										mov_flor_init(app, num);
									}
									else
									{
										// Moves 10 to 13 start with hp 1 and speed 6 instead of
										// the default 12 and base speed 8.
										if(move_type >= (sbyte) 10 && move_type <= (sbyte) 0xd)
										{
											app.gchr_hp[num] = (short) 1;
											app.gchr_spd[num] = app.gchr_bas_spd[num] = (short) 0x6;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		// Runs after every branch so the height lookup uses the final position, including
		// continue, ride and worp changes.
		gchr_hig_get(app, num, (short) app.gchr_x[num], (short) app.gchr_y[num]);
	}

    /*************
    宝箱オープン設定
    *************/
    private void tbx_open_set (GameLib app, int num)
	{
		// Maps closed chest images to open ones and ends with a -1 row; an image with no match and
		// no pic table entry ends up as image 0.
		sbyte[][] imagechange_tbl = new sbyte[][]{new sbyte[]{(sbyte) 0x3e
		                                                     ,(sbyte) 0x3f}
		                                         ,new sbyte[]{(sbyte) 0x40
		                                                     ,(sbyte) 0x41}
		                                         ,new sbyte[]{(sbyte) -1
		                                                     ,(sbyte) 0}};
		int i = 0;
		sbyte imagenum = 0;
		ItemTbxPicChangeTbl tp = getClassItemTbxPicChangeTbl(app, num, 0);
		if(tp != null)
		{
			imagenum = (sbyte)tp.picOp;
		}
		else
		{
			while(imagechange_tbl[i][0] != (sbyte) -1)
			{
				if(app.gchr_image_num[num] == imagechange_tbl[i][0])
				{
					imagenum = imagechange_tbl[i][1];
					break;
				}
				i++;
			}
		}
		app.gchr_image_num[num] = imagenum;
		// Flag 0x20000000 marks the chest as shown open.
		app.gchr_flg[num] |= (int)0x20000000;
	}
	
	/// <summary>
	/// Sets the open bit for chest cnt of map_num; maps whose sum is -1 and counts past the map's
	/// chest count are ignored.
	/// </summary>
	private void tbox_open (GameLib app, int map_num, int cnt)
	{
		if (map_item_max_sum [map_num] != -1) {
			if (map_item_max_tbl [map_num] <= cnt) {
				return;
			}
			int top = 320;
			// Bit index is the map's first bit plus cnt: sum 20 and cnt 5 give bit 25, which is
			// bit 9 of scr_hensu[321].
			int i = cnt + map_item_max_sum [map_num];
			int idx = i % 16;
			int ary = i / 16;
			app.scr_hensu [top + ary] = (short)((app.scr_hensu [top + ary] & 0xFFFF | 1 << idx) & 0xFFFF);
		}
	}
	
	/// <summary>
	/// Clears every chest bit of maps 0 to 99 after get_map_item_init has filled the count tables.
	/// </summary>
	private void tbox_all_close (GameLib app)
	{
		int j;
		int i;
		get_map_item_init (app);
		for (i = 0; i < 100; i++) {
			for (j = 0; j < map_item_max_tbl [i]; j++) {
				tbox_close (app, i, j);
			}
		}
	}
	
	private void tbox_close (GameLib app, int map_num, int cnt)
	{
		if (map_item_max_sum [map_num] != -1) {
			if (map_item_max_tbl [map_num] <= cnt) {
				return;
			}
			int top = 320;
			int i = cnt + map_item_max_sum [map_num];
			int idx = i % 16;
			int ary = i / 16;
			// Same bit layout as tbox_open, but the bit is cleared.
			app.scr_hensu [top + ary] = (short)(app.scr_hensu [top + ary] & 0xFFFF & ~ (1 << idx) & 0xFFFF);
		}
	}
	
	/// <summary>
	/// Returns 1 if the chest's bit is set, otherwise 0; a nonzero slot 319 first closes every
	/// chest and resets itself, so one request clears all state before the next check.
	/// </summary>
	private int tbox_open_chk (GameLib app, int map_num, int cnt)
	{
		get_map_item_init (app);
		if (map_item_max_sum [map_num] == -1) {
			return 0;
		}
		if (app.scr_hensu [319] != 0) {
			tbox_all_close (app);
			app.scr_hensu [319] = 0;
		}
		if (map_item_max_tbl [map_num] <= cnt) {
			return 0;
		}
		int top = 320;
		int i = cnt + map_item_max_sum [map_num];
		int idx = i % 16;
		int ary = i / 16;
		if (app.scr_hensu [319] != 0) {
			tbox_all_close (app);
		}
		if ((app.scr_hensu [top + ary] & 0xFFFF & 1 << idx) != 0) {
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Counts open chests of one map by checking each chest index up to the map's count.
	/// </summary>
	private int tbx_open_num_get (GameLib app, int map_num)
	{
		int i;
		int j = 0;
		get_map_item_init (app);
		for (i = 0; i < map_item_max_tbl [map_num]; i++) {
			if (tbox_open_chk (app, map_num, i) != 0) {
				j++;
			}
		}
		return j;
	}

    /**************
    チャラ生死チェック
    **************/
    private bool gchr_chk_life (GameLib app, int num)
	{
		// Alive means bit 0x1 set and bit 0x10 clear.
		if ((app.gchr_flg [num] & 0x11) == 1) {
			return true;
		}
		return false;
	}

    /*********
    チャラリセット
    *********/
    private void gchr_Reset (GameLib app, int num)
	{
		// Clears the hit area at the current object position before restoring position, facing and
		// angle from the home values.
		set_hit_atr (app, app.gchr_object_x [num], app.gchr_object_y [num], (int)app.gchr_atr_size_x [num], (int)app.gchr_atr_size_y [num], false);
		app.gchr_old_x [num] = app.gchr_object_x [num] = app.gchr_x [num] = app.gchr_make_x [num];
		app.gchr_old_y [num] = app.gchr_object_y [num] = app.gchr_y [num] = app.gchr_make_y [num];
		app.gchr_muki [num] = app.gchr_move_muki [num] = app.gchr_make_muki [num];
		app.gchr_ang [num] = app.gchr_make_ang [num];
	}

    /**********
    チャラ描画
    **********/
    private void top_draw_chr_init (GameLib app)
	{
		app.top_draw_cnt = 0;
	}
	
	private void top_draw_chr_req (GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int img_mode)
	{
		// Only two requests are kept; later ones in the same frame are dropped until
		// top_draw_chr_init resets the count.
		if (app.top_draw_cnt < 2) {
			int i = app.top_draw_cnt;
			app.top_draw_idx [i] = idx;
			app.top_draw_x [i] = x;
			app.top_draw_y [i] = y;
			app.top_draw_pat [i] = pat;
			app.top_draw_alpha [i] = alpha;
			app.top_draw_rgb_alpha [i] = rgb_alpha;
			app.top_draw_kage [i] = kage;
			// The current trans_mode is saved with each request and set back at display time,
			// because it controls flipping and rotation in the draw calls.
			app.top_draw_mode [i] = app.trans_mode;
			app.top_draw_img_mode [i] = (short)img_mode;
			app.top_draw_cnt++;
		}
	}
	
	private void top_draw_chr_disp (GameLib app)
	{
		for (int i = 0; i < app.top_draw_cnt; i++) {
			app.trans_mode = app.top_draw_mode [i];
			// Image mode 0 draws at half scale and mode 2 at full scale through the character
			// path; any other mode passes pat straight to draw_ptn_sub2 as a pattern number.
			if (app.top_draw_alpha [i] == 100 && app.top_draw_rgb_alpha [i] == 100) {
				if (app.top_draw_img_mode [i] == 0 || app.top_draw_img_mode [i] == 2) {
					if (app.top_draw_img_mode [i] == 0) {
						chr_draw_scale_half_flg = 1;
					}
					draw_chr (app, app.top_draw_idx [i], app.top_draw_x [i], app.top_draw_y [i], app.top_draw_pat [i], app.top_draw_kage [i], 0);
					chr_draw_scale_half_flg = 0;
				} else {
					draw_ptn_sub2 (app, (int)app.top_draw_pat [i], app.top_draw_x [i], app.top_draw_y [i], 100, 100, 0, app.top_draw_alpha [i], app.top_draw_rgb_alpha [i], 0, 0, 0, 0, 0, 0);
				}
			} else if (app.top_draw_img_mode [i] == 0 || app.top_draw_img_mode [i] == 2) {
				if (app.top_draw_img_mode [i] == 0) {
					chr_draw_scale_half_flg = 1;
				}
				draw_chr_alpha (app, app.top_draw_idx [i], app.top_draw_x [i], app.top_draw_y [i], app.top_draw_pat [i], app.top_draw_alpha [i], app.top_draw_rgb_alpha [i], app.top_draw_kage [i], 0);
				chr_draw_scale_half_flg = 0;
			} else {
				draw_ptn_sub2 (app, (int)app.top_draw_pat [i], app.top_draw_x [i], app.top_draw_y [i], 100, 100, 0, app.top_draw_alpha [i], app.top_draw_rgb_alpha [i], 0, 0, 0, 0, 0, 0);
			}
		}
		// trans_mode is reset so the modes taken from the queue do not apply to later drawing.
		app.trans_mode = 0;
	}
	
	private void draw_chr_alpha (GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy)
	{
		int wide;
		int high;
		int ofy;
		int apy;
		int cut_rst = 0;
		int cut_rst_x = 0;
		int cut_rst_y = 0;
		int cut_rst_flg = 0;
		int scale = 100;
		// Each pattern takes six chr_ptn entries: 0 and 1 are passed to the draw call with width
		// (2) and height (3), while 4 is subtracted from x and 5 from y.
		pat *= 6;
		high = chr_ptn [(int)pat + 3];
		apy = (int)chr_ptn [(int)pat + 4];
		ofy = (int)chr_ptn [(int)pat + 5];
		wide = (int)chr_ptn [(int)pat + 2];
		int dotx_minus = -screen_ofx;
		int dotx_plus = app.scr_put_dot_size_x;
		// With zoom on, the cull band widens by half a screen width on each side.
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
			dotx_minus = -screen_ofx - screen_width / 2;
			dotx_plus = app.scr_put_dot_size_x + screen_width / 2;
		}
		// A sprite past the right edge is narrowed and skipped if nothing is left; one ending at
		// or before the left edge is skipped.
		if (x - apy + wide > dotx_plus) {
			wide = dotx_plus - (x - apy);
			if (wide <= 0) {
				return;
			}
		} else {
			if (x - apy + wide <= dotx_minus) {
				return;
			}
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (kage != 0) {
			// The shadow fades with the sprite at 70 percent of its alpha: alpha 50 gives a shadow
			// of 35.
			int kage_alpha = 70 * alpha / 100;
			draw_ptn_sub2 (app, 260, x + 11 - apy, y + 0x24 + kage_ofy, 100, 100, 0, kage_alpha, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4) {
			shared_data.sprite_hanten_flg = 1;
		}
		cut_rst_x = cut_rst_y = 0;
		// The low two bits of trans_mode are scaled by 90 and sent as the rotation with a centre
		// point at half width and height; the width is read again from chr_ptn here, undoing the
		// right-edge narrowing.
		cut_rst = app.trans_mode & 3;
		if (cut_rst != 0) {
			wide = (int)chr_ptn [(int)pat + 2];
			cut_rst *= 90;
			cut_rst_x = wide / 2;
			cut_rst_y = high / 2;
		}
		cut_rst_flg = 0;
		// Alpha mode 1 adds flag 4096 to the sprite request.
		if (shared_data.alpha_mode == 1) {
			cut_rst_flg = 4096;
		}
		if (chr_draw_scale_half_flg != 0) {
			scale = 50;
		}
		SprReqSub (shared_data.all_img [idx], x - apy, y - ofy, (int)chr_ptn [(int)pat], (int)chr_ptn [(int)pat + 1], (int)chr_ptn [(int)pat + 2], high, cut_rst_x, cut_rst_y, scale, scale, cut_rst, -1, cut_rst_flg, alpha, rgb_alpha);
		shared_data.sprite_hanten_flg = 0;
	}
	
	/// <summary>
	/// Opaque version of draw_chr_alpha with the same record layout and culling; the shadow is
	/// fixed at 70 and its position does not depend on the anchor.
	/// </summary>
	private void draw_chr (GameLib app, int idx, int x, int y, short pat, int kage, int kage_ofy)
	{
		int wide;
		int high;
		int ofy;
		int apy;
		int[] tbl = new int[4];
		pat *= 6;
		high = chr_ptn [(int)pat + 3];
		apy = (int)chr_ptn [(int)pat + 4];
		ofy = (int)chr_ptn [(int)pat + 5];
		wide = (int)chr_ptn [(int)pat + 2];
		int cx;
		int cy;
		int cw;
		int ch;
		int dotx_minus = -screen_ofx;
		int dotx_plus = app.scr_put_dot_size_x;
		if (layer_zoom [1] != 1f || zoom_normal_flg != 0) {
			dotx_minus = -screen_ofx - screen_width / 2;
			dotx_plus = app.scr_put_dot_size_x + screen_width / 2;
		}
		if (x - apy + wide > dotx_plus) {
			wide = dotx_plus - (x - apy);
			if (wide <= 0) {
				return;
			}
		} else {
			if (x - apy + wide <= dotx_minus) {
				return;
			}
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (kage != 0) {
			draw_ptn_sub2 (app, 260, x + 9, y + 0x24 - 2 + kage_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4) {
			shared_data.sprite_hanten_flg = 1;
		}
		// Image type 1 draws by number, and type 2 uses a texture draw that is skipped when
		// clipping at the top or left leaves no width or height.
		if (app.img_type_tbl [idx] == 1) {
			IdrawImageNumCut (idx, x - apy, y - ofy, (int)chr_ptn [(int)pat], (int)chr_ptn [(int)pat + 1], (int)chr_ptn [(int)pat + 2], high);
		} else if (app.img_type_tbl [idx] == 2) {
			cx = x - apy;
			cy = y - ofy;
			tbl [0] = (int)chr_ptn [(int)pat];
			tbl [1] = (int)chr_ptn [(int)pat + 1];
			cw = wide;
			ch = high;
			if (cx < 0) {
				cw += cx;
				cx = 0;
			}
			if (cy < 0) {
				ch += cy;
				cy = 0;
			}
			if (cw > 0 && ch > 0) {
				tbl [2] = (int)chr_ptn [(int)pat + 2];
				tbl [3] = (int)chr_ptn [(int)pat + 3];
				drawTex_cut (app, idx, x - apy, y - ofy, 0, 0, 1, tbl);
			}
		}
		shared_data.sprite_hanten_flg = 0;
	}

	/// <summary>
	/// Draws from a caller's six-entry record instead of chr_ptn; flg values 1, 2, 4, 8, 16, 32 and
	/// 64 map to trans_mode 1 to 7, and any other value maps to 0.
	/// </summary>
	private void draw_chr_trans (GameLib app, int idx, int x, int y, short[] tbl, int flg, int alpha)
	{
		int high;
		int ofy;
		int apy;
		int[] tbl2 = new int[4];
		int cx;
		int cy;
		int cw;
		int ch;
		apy = tbl [4];
		ofy = tbl [5];
		high = tbl [3];
		if (flg == 8) {
			shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl [idx] == 1) {
			IdrawImageNumCut (idx, x - apy, y - ofy, (int)tbl [0], (int)tbl [1], (int)tbl [2], high);
		} else if (app.img_type_tbl [idx] == 2) {
			switch (flg) {
			case 1:
				app.trans_mode = 1;
				break;
			case 2:
				app.trans_mode = 2;
				break;
			case 4:
				app.trans_mode = 3;
				break;
			case 8:
				app.trans_mode = 4;
				break;
			case 16:
				app.trans_mode = 5;
				break;
			case 32:
				app.trans_mode = 6;
				break;
			case 64:
				app.trans_mode = 7;
				break;
			default:
				app.trans_mode = 0;
				break;
			}
			cx = x - apy;
			cy = y - ofy;
			tbl2 [0] = (int)tbl [0];
			tbl2 [1] = (int)tbl [1];
			tbl2 [2] = (int)tbl [2];
			tbl2 [3] = (int)tbl [3];
			cw = (int)tbl [2];
			ch = (int)tbl [3];
			if (cx < 0) {
				cw += cx;
				cx = 0;
			}
			if (cy < 0) {
				ch += cy;
				cy = 0;
			}
			// Odd modes swap the clipped width and height before the size check.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7) {
				tbl2 [2] = cw;
				cw = ch;
				ch = tbl2 [2];
			}
			if (cw > 0 && ch > 0) {
				drawTex_cut (app, idx, x - apy, y - ofy, alpha, 0, 1, tbl2);
			}
			// trans_mode is reset only on the texture path; flg 8 also sets the flip flag for both
			// image types.
			app.trans_mode = 0;
		}
		shared_data.sprite_hanten_flg = 0;
	}

    /***************
    テーブル描画
    ***************/
    private void draw_chr_tbl (GameLib app, int idx, int x, int y, short[] tbl)
	{
		// Draws a caller's record with no flip, alpha or culling, clipping the size at the top and
		// left only for the empty check.
		int high;
		int ofy;
		int apy;
		int[] tbl2 = new int[4];
		int cx;
		int cy;
		int cw;
		int ch;
		apy = (int)tbl [4];
		ofy = (int)tbl [5];
		high = tbl [3];
		if (app.img_type_tbl [idx] == 1) {
			IdrawImageNumCut (idx, x - apy, y - ofy, (int)tbl [0], (int)tbl [1], (int)tbl [2], high);
		} else if (app.img_type_tbl [idx] == 2) {
			cx = x - apy;
			cy = y - ofy;
			tbl2 [0] = (int)tbl [0];
			tbl2 [1] = (int)tbl [1];
			tbl2 [2] = (int)tbl [2];
			tbl2 [3] = (int)tbl [3];
			cw = (int)tbl[2];
			ch = (int)tbl[3];
			if (cx < 0) {
				cw += cx;
				cx = 0;
			}
			if (cy < 0) {
				ch += cy;
				cy = 0;
			}
			if (cw > 0 && ch > 0) {
				drawTex_cut (app, idx, x - apy, y - ofy, 0, 0, 1, tbl2);
			}
		}
	}
	
	/// <summary>
	/// The character's image_ptn entry picks its pattern, which chr_pat_get_sub turns into a frame.
	/// </summary>
	private int chr_pat_get (GameLib app, int chr, int muki, int cnt)
	{
		int ret_pat = (int)app.image_ptn [chr];
		ret_pat = chr_pat_get_sub (app, ret_pat, muki, cnt);
		return ret_pat;
	}
	
	private int chr_pat_get_sub (GameLib app, int pat, int muki, int cnt)
	{
		// With bit 15 clear, pat is a chr_ptn_tbl row and the column is muki * 4 + cnt / 6, so
		// muki 2 and cnt 13 read column 10; with bit 15 set, the low 15 bits are the pattern
		// itself.
		if ((pat & 32768) == 0) {
			pat = (int)chr_ptn_tbl [pat][muki * 4 + cnt / 2 / 3];
		} else {
			pat &= 32767;
		}
		return pat;
	}

	private void gchr_draw_chr (GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy)
	{
		// The opaque path is used only when both alphas are 100 and alpha mode is not 1.
		if (alpha == 100 && rgb_alpha == 100 && shared_data.alpha_mode != 1) {
			draw_chr (app, idx, x, y, pat, kage, kage_ofy);
		} else {
			draw_chr_alpha (app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofy);
		}
	}
}
