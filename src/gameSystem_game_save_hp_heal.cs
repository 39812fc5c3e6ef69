/*
 * Holds a mixed set of gameSystem routines that mostly read and write the GameLib state: the
 * script flag array scr_flg (2000 sbytes) and the script variable array scr_hensu (6000 shorts),
 * with mem_flg and mem_hensu as their copies. game_save packs both arrays into any_buff as 2000
 * flag bytes followed by the variables, and writes it to a numbered slot; game_load clears both
 * array pairs, reads the slot back and then calls load_set. draw_title_init must run before
 * draw_title, because it seeds the ten title_bg slots that draw_title then spawns, moves and frees
 * each frame. hp_auto_heal repeatedly spends party SP on heal skills until nobody is hurt or no
 * caster can pay. The rest are table-driven lookups over scr_hensu[299] and per-world tables, plus
 * small HUD drawing helpers.
 */
using System;
using System.IO;

using UnityEngine;

public partial class gameSystem
{
	private void top_half_draw(gameSystem.GameLib app)
	{
		int i,j;
		// Finds the first row of top_half_area_tbl that matches the current map (column 1 against
		// scr_hensu[299]). Column 0 is a gating flag index, where a negative value means always
		// on. Columns 5 onward list the areas where the fill applies. If no row matches, nothing
		// is drawn.
		int area = this.map_stop_area_chk(app, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx]);
		int row_cnt = gameSystem.top_half_area_tbl.Length;
		for (i = 0; i < row_cnt; i++)
		{
			if ((int)gameSystem.top_half_area_tbl[i][1] == (int)app.scr_hensu[299])
			{
				if ((int)gameSystem.top_half_area_tbl[i][0] < 0 || (int)app.scr_flg[(int)gameSystem.top_half_area_tbl[i][0]] != 0)
				{
					int col_cnt = gameSystem.top_half_area_tbl[i].Length;
					for (j = 5; j < col_cnt; j++)
					{
						// j only stays below col_cnt when the break fires, so the test after the
						// loop means the player's area is in this row's list.
						if ((int)gameSystem.top_half_area_tbl[i][j] == (int)area)
						{
							break;
						}
					}
					if (j < col_cnt)
					{
						this.shared_data.alpha_mode = (sbyte)((int)gameSystem.top_half_area_tbl[i][4]);
						// Column 3 is a percentage scaled to 0..255 and shifted above the colour
						// in column 2. For example, 50 gives 50*255/100 = 127. Column 4 is applied
						// as alpha_mode only for this fill and is reset to 0 straight after it.
						this.fillRectRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, (int)gameSystem.top_half_area_tbl[i][2] | (int)gameSystem.top_half_area_tbl[i][3] * 255 / 100 << KEY_DIR_10, 0, 1);
						this.shared_data.alpha_mode = 0;
						return;
					}
				}
			}
		}
	}

	private short get_ply_ptn(gameSystem.GameLib app, int chr)
	{
		short result = (short)(KEY_DIR_MOVE + chr);
		return result;
	}

	private int item_icon_ptn_get(gameSystem.GameLib app, int item_no)
	{
		int result = this.get_item_icon(item_no);
		return result;
	}

	private void draw_title_init(gameSystem.GameLib app)
	{
		int i;
		int[] x_tbl = new int[]
		{
			200,
			400,
			600,
			800
		};
		app.title_bg_cnt = 0;
		app.title_bg_cnt2 = 0;
		// Positions are stored as pixel × 65535 and divided by 65535 when drawn, so the per-frame
		// speeds from title_bg_spd_tbl can move a sprite by fractions of a pixel.
		app.title_bg_add = 32767;
		for (i = 0; i < 10; i++)
		{
			app.title_bg_use[i] = 0;
		}
		// The srnd state is saved here and restored at the end, so the clock-driven scatter below
		// leaves the random sequence after this call exactly as it was before it.
		long x_bak = (long)((ulong)app.srnd_x[0]);
		long y_bak = (long)((ulong)app.srnd_y[0]);
		long z_bak = (long)((ulong)app.srnd_z[0]);
		long w_bak = (long)((ulong)app.srnd_w[0]);
		System.DateTime now = System.DateTime.Now;
		// Advances the generator 0–99 times, depending on the current millisecond, so the opening
		// layout varies between runs.
		int rnd_cnt = now.Millisecond % 100;
		for (i = 0; i < rnd_cnt; i++)
		{
			this.srnd(app);
		}
		for (i = 0; i < 3; i++)
		{
			app.title_bg_use[i] = 1;
			// The three initial sprites pick x from x_tbl and are staggered further by i ×
			// KEY_DIR_16.
			app.title_bg_x[i] = (x_tbl[this.srnd(app) % 4] + i * KEY_DIR_16) * 65535;
			app.title_bg_y[i] = gameSystem.title_bg_y_tbl[this.srnd(app) % 4];
			app.title_bg_spd[i] = gameSystem.title_bg_spd_tbl[this.srnd(app) % 3];
		}
		app.srnd_x[0] = (int)x_bak;
		app.srnd_y[0] = (int)y_bak;
		app.srnd_z[0] = (int)z_bak;
		app.srnd_w[0] = (int)w_bak;
		return;
	}

	private void draw_title(gameSystem.GameLib app)
	{
		int i,done_cnt,ptn,logo_y;
		logo_y = 10;
		this.clip_enable_flg = false;
		// Draws image 2 stretched to 1136×720 from (-88,-40), with clipping turned off only for
		// this call.
		this.SprReqSubF(this.shared_data.all_img[2], -88, -40, -1, -1, -1, -1, 0, 0, 1136f / (float)this.Iget_image_width(2), 720f / (float)this.Iget_image_height(2), 0, -1, 0, 100, 100);
		this.clip_enable_flg = true;
		ptn = 1844;
		// One new sprite is spawned every 1000 ticks of title_bg_cnt2, in the first free slot,
		// entering at the right screen edge. When all ten slots are busy, the spawn is skipped.
		if (app.title_bg_cnt2 % 1000 == 0)
		{
			for (i = 0; i < 10; i++)
			{
				if ((int)app.title_bg_use[i] == 0)
				{
					app.title_bg_use[i] = 1;
					app.title_bg_x[i] = this.screen_width * 65535;
					app.title_bg_y[i] = gameSystem.title_bg_y_tbl[this.srnd(app) % 4];
					app.title_bg_spd[i] = gameSystem.title_bg_spd_tbl[this.srnd(app) % 3];
					break;
				}
			}
		}
		app.title_bg_cnt2++;
		// Wrapping at 30000, a multiple of 1000, keeps the spawn interval even across the wrap.
		if (app.title_bg_cnt2 >= 30000)
		{
			app.title_bg_cnt2 = 0;
		}
		for (i = 0; i < 10; i++)
		{
			if ((int)app.title_bg_use[i] != 0)
			{
				this.SprReqSubRGB(this.shared_data.all_img[(int)app.all_idx[461]], app.title_bg_x[i] / 65535, app.title_bg_y[i], app.all_ptn[ptn], app.all_ptn[ptn + 1], app.all_ptn[ptn + 2], app.all_ptn[ptn + 3], 0, 0, 1f, 1f, 0, 0, 0, 100, 16777215);
				app.title_bg_x[i] -= app.title_bg_spd[i];
				// A sprite is freed once its right edge, x plus the pattern width all_ptn[ptn +
				// 2], has passed the left edge of the screen.
				if (app.title_bg_x[i] / 65535 < -this.screen_ofx - app.all_ptn[ptn + 2])
				{
					app.title_bg_use[i] = 0;
				}
			}
		}
		if ((int)app.logo_cnt != -1)
		{
			ptn = 1824;
			app.logo_cnt += 1;
			done_cnt = 0;
			// The logo is revealed in 10-pixel columns, rounded up. For example, width 95 gives 10
			// columns, and the last one is 5 pixels wide. Column i starts when logo_cnt exceeds i,
			// and its alpha is (logo_cnt − i) × 2, so each column turns fully opaque 51 ticks
			// after it starts.
			for (i = 0; i < (app.all_ptn[ptn + 2] + 9) / 10; i++)
			{
				if ((int)app.logo_cnt > i)
				{
					int col_alpha = ((int)app.logo_cnt - i) * 2;
					if (col_alpha > 100)
					{
						done_cnt = i + 1;
						if (done_cnt * 10 >= (int)app.all_ptn[ptn + 2])
						{
							app.logo_cnt = -1;
						}
					}
					else
					{
						int col_w = 10;
						if (i * 10 + 10 > (int)app.all_ptn[ptn + 2])
						{
							col_w = (int)app.all_ptn[ptn + 2] - i * 10;
						}
						this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[456]], 480 - (int)app.all_ptn[ptn + 2] / 2 + i * 10, -this.screen_ofy + logo_y, (int)app.all_ptn[ptn] + i * 10, (int)app.all_ptn[ptn + 1], col_w, (int)app.all_ptn[ptn + 3], 0, 0, 100, 100, 0, -1, 0, col_alpha, 100);
					}
				}
			}
			// The opaque columns always form a leading run, which is drawn as a single strip done_cnt
			// × 10 wide. Once that run covers the full width, logo_cnt becomes -1 and the whole
			// pattern is drawn.
			if (done_cnt > 0)
			{
				this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[456]], 480 - (int)app.all_ptn[ptn + 2] / 2, -this.screen_ofy + logo_y, (int)app.all_ptn[ptn], (int)app.all_ptn[ptn + 1], done_cnt * 10, (int)app.all_ptn[ptn + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
			}
		}
		else
		{
			// Once logo_cnt is -1 the reveal is finished, and the logo is drawn whole, centred on
			// x = 480.
			this.draw_ptn(app, 456, 480 - this.get_ptn_width(app, 456) / 2, -this.screen_ofy + logo_y);
		}
		this._drawImageNum(app, 3, 480 - this.Iget_image_width(3) / 2, 610 + this.screen_ofy);
		return;
	}

	private int game_save(gameSystem.GameLib app, long timew, int save_no)
	{
		int num,num2,num3;
		int result = 1;
		int[] array = new int[]
		{
			0,
			5
		};
		// Maps the slot to a storage index. Slots up to 3 keep their number, and slot 4 and above
		// shift up by one; for example, 4 gives 5 and 5 gives 6. Slot 3 becomes index 5, so 2 +
		// num2 is 5, the number quick_save_chk uses in its file name.
		if (save_no <= 3)
		{
			num2 = array[0] + save_no;
		}
		else
		{
			num2 = array[1] + (save_no - 3 - 1);
		}
		app.startGameTime = this.currentTimeMillis();
		// Splits timew into four 16-bit pieces in scr_hensu[280..283] for the save.
		app.scr_hensu[280] = (short)(timew & 65535L);
		app.scr_hensu[281] = (short)(timew >> KEY_DIR_2 & 65535L);
		app.scr_hensu[282] = (short)(timew >> KEY_DIR_18 & 65535L);
		app.scr_hensu[283] = (short)(timew >> KEY_DIR_SHARP & 65535L);
		// After conversion to seconds, 284 holds whole hours and 285 the leftover seconds. For
		// example, 7,384,000 ms gives 7384 s, so 284 = 2 and 285 = 184.
		timew /= 1000L;
		app.scr_hensu[284] = (short)(timew / 3600L);
		timew %= 3600L;
		app.scr_hensu[285] = (short)timew;
		this.sp_chr_save(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300]);
		if ((int)app.yuka_dam_ptn != -1)
		{
			app.scr_hensu[1083] = (short)app.yuka_dam_posx;
			app.scr_hensu[1084] = (short)app.yuka_dam_posy;
			app.scr_hensu[1082] = (short)app.yuka_dam_ptn;
		}
		// Slot 3 is the only slot that skips refreshing scr_hensu[765] from get_now_quest.
		if (save_no != 3)
		{
			app.scr_hensu[765] = this.get_now_quest(app, app.scr_flg, 0);
		}
		// The scr copies into mem come before the slot-3 block, which then writes the player's
		// position into both arrays together so they agree.
		for (num = 0; num < 2000; num++)
		{
			app.mem_flg[num] = app.scr_flg[num];
		}
		for (num = 0; num < 6000; num++)
		{
			app.mem_hensu[num] = app.scr_hensu[num];
		}
		if (save_no == 3)
		{
			if (app.clr_save_flg == 0)
			{
				app.mem_hensu[294] = (app.scr_hensu[294] = app.gchr_object_x[(int)app.plyIdx]);
				app.mem_hensu[295] = (app.scr_hensu[295] = app.gchr_object_y[(int)app.plyIdx]);
				app.mem_hensu[1110] = (app.scr_hensu[1110] = (short)app.gchr_muki[(int)app.plyIdx]);
			}
		}
		else
		{
			this.q_save(app, (int)app.scr_hensu[294], (int)app.scr_hensu[295], (int)app.scr_hensu[1110]);
		}
		// Buffer layout: bytes 0–1999 hold the flags, and the 6000 variables follow from offset
		// 2000, for a total of 14000 bytes.
		this.data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 2000);
		this.data_move_short2byte(app.any_buff, app.scr_hensu, 2000, 0, 6000);
		num3 = this.data_idx_save(app, app.any_buff, 2 + num2, 0, 14000);
		// Covers every slot except 3.
		if (save_no < 3 || save_no > 3)
		{
			if ((int)app.sys_save[147] == 0 && this.get_have_item_num(app, 537, 0, 0) != 0)
			{
				app.sys_save[147] = 1;
			}
			if (save_no < 3)
			{
				// sys_save[4] records the last-used slot with 3 skipped, so the numbers stay
				// contiguous; slot 4 is stored as 3.
				app.sys_save[4] = (sbyte)save_no;
			}
			else
			{
				app.sys_save[4] = (sbyte)(save_no - 1);
			}
			this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			if (gameSystem.kakin_point_henkou)
			{
				gameSystem.kakin_point_henkou = false;
				this.kakin_point_update(app);
			}
		}
		else
		{
			// For slot 3, sys_save[KEY_DIR_3] is set to 1 and sys_save is written only if the slot
			// write returned a positive value.
			if (save_no == 3 && num3 > 0)
			{
				app.sys_save[KEY_DIR_3] = 1;
				this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
		}
		// Any negative result from data_idx_save is normalised to -1. Otherwise the data_idx_save
		// value is returned unchanged.
		if (num3 < 0 || result < 0)
		{
			num3 = -1;
		}
		return num3;
	}

	private void game_load(gameSystem.GameLib app, int load_no)
	{
		int num,num2;
		int[] array = new int[]
		{
			0,
			5
		};
		// Same slot-to-index mapping as game_save, so a slot saved there is read back from the
		// same storage index.
		if (load_no <= 3)
		{
			num2 = array[0] + load_no;
		}
		else
		{
			num2 = array[1] + (load_no - 3 - 1);
		}
		// Both the scr and mem arrays are zeroed before reading, so any part the read does not
		// fill stays 0.
		for (num = 0; num < 2000; num++)
		{
			app.mem_flg[num] = (app.scr_flg[num] = 0);
		}
		for (num = 0; num < 6000; num++)
		{
			app.mem_hensu[num] = (app.scr_hensu[num] = 0);
		}
		this.data_idx_load(app, app.any_buff, 2 + num2, 14000);
		this.data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 2000);
		this.data_move_byte2short(app.scr_hensu, app.any_buff, 0, 2000, 6000);
		// Reconciles sys_save[147] with item 537. If the flag is set and the item is missing,
		// item_chk is called for 537; if the item is held but the flag is clear, the flag is set
		// and sys_save is written at once.
		if ((int)app.sys_save[147] != 0 && this.get_have_item_num(app, 537, 0, 0) == 0)
		{
			this.item_chk(app, 537, 1);
		}
		else
		{
			if ((int)app.sys_save[147] == 0 && this.get_have_item_num(app, 537, 0, 0) != 0)
			{
				app.sys_save[147] = 1;
				this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
		}
		if (this.shared_data.crack_flg == 0)
		{
			app.scr_flg[KEY_DIR_15] = 0;
		}
		else
		{
			app.scr_flg[KEY_DIR_15] = 1;
		}
		app.scr_hensu[59] = 0;
		app.scr_flg[185] = 0;
		// scr_flg[185] becomes 2 when crack_flg is set, 1 when sys_save[KEY_DIR_18] is set, and 0
		// otherwise.
		if (this.shared_data.crack_flg != 0)
		{
			app.scr_flg[185] = 2;
		}
		else
		{

			if ((int)app.sys_save[KEY_DIR_18] != 0)
			{
				app.scr_flg[185] = 1;
			}
		}
		// Only a slot-3 load copies the loaded arrays into mem before load_set(app, true). Other
		// slots call load_set(app, false) and leave mem as zeroed above.
		if (load_no < 3 || load_no > 3)
		{
			this.load_set(app, false);
		}
		else
		{
			for (num = 0; num < 2000; num++)
			{
				app.mem_flg[num] = app.scr_flg[num];
			}
			for (num = 0; num < 6000; num++)
			{
				app.mem_hensu[num] = app.scr_hensu[num];
			}
			this.load_set(app, true);
		}
		gameSystem.game_q_save_flg = 1L;
		app.bk_layer_zoom = 0f;
		app.game_load_flg = 1;
		this.trophy_data_chk(app, -1);
		this.monster_zukan_ctrl_all_init();
		gameSystem.story_notify_init(app);
		gameSystem.exp_event_req_flg = 0;
		return;
	}

	private int quick_save_chk(gameSystem.GameLib app)
	{
		int result = 0;
		// Returns 1 when the file savedata5 exists under mem_path, and 0 otherwise.
		string path = this.mem_path + string.Format("savedata{0}", 5);
		if (File.Exists(path))
		{
			result = 1;
		}
		return result;
	}

	private void cock_half_wait_init(gameSystem.GameLib app)
	{
		// The wait is zeroed while directional input is active, whether from key_deg or
		// icade_move_key_on. Otherwise it is set to KEY_DIR_26 with cock_draw_alpha at 100.
		if (this.shared_data.key_deg != -1 || this.icade_move_key_on())
		{
			app.cock_half_wait = 0;
		}
		else
		{
			app.cock_half_wait = KEY_DIR_26;
			app.cock_draw_alpha = 100;
		}
	}

	private int map_data_read(gameSystem.GameLib app, int type, int idx, sbyte[] data)
	{
		int result = -1;
		// An empty file name in map_ptn_file_tbl counts as success (1) without reading. Otherwise
		// the result is file_read's return for a read of up to 524288 bytes into data.
		if (gameSystem.map_ptn_file_tbl[idx][type].Length > 0)
		{
			result = this.file_read(gameSystem.map_ptn_file_tbl[idx][type], data, 0, 524288);
		}
		else
		{
			result = 1;
		}
		return result;
	}

	private int map_zoom_limit_chk(gameSystem.GameLib app)
	{
		int i,area;
		// Defaults to 10. Map 0 always gets 10, and map n uses row n − 1 of map_zoom_limit_tbl,
		// which is read as (area, limit) pairs. The first pair matching the player's area wins.
		int result = 10;
		if ((int)app.scr_hensu[299] > 0)
		{
			area = this.map_stop_area_chk(app, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx]);
			for (i = 0; i < gameSystem.map_zoom_limit_tbl[(int)app.scr_hensu[299] - 1].Length; i += 2)
			{
				if (gameSystem.map_zoom_limit_tbl[(int)app.scr_hensu[299] - 1][i] == area)
				{
					result = gameSystem.map_zoom_limit_tbl[(int)app.scr_hensu[299] - 1][i + 1];
					break;
				}
			}
		}
		return result;
	}

	private void pad_chg_draw(gameSystem.GameLib app, int alpha)
	{
		int scale = 100;
		int ofs_x = 0;
		int ofs_y = 0;
		if (app.key_pad_chg_draw != 0)
		{
			// While pad_chg_wait is positive, pattern 168 is drawn in place of 167, and no button
			// hit area is registered.
			if ((int)app.pad_chg_wait > 0)
			{
				this.draw_ptn_sub2(app, 168, 896 + this.screen_ofx, 485 - this.screen_ofy, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			}
			else
			{
				if ((app.joy & gameSystem.key_idx_flg_tbl[KEY_DIR_21]) != 0L)
				{
					scale = KEY_ALL_WORK_IDX;
					int ptn_width = this.get_ptn_width(app, 167) / 2;
					int ptn_height = this.get_ptn_height(app, 167) / 2;
					// Scaling happens around the centre: the offset is half of the lost size. Size
					// is taken from half the pattern dimensions, so the drawn scale
					// KEY_ALL_WORK_IDX shrinks the button toward its middle while the key is held.
					ofs_x = (ptn_width - ptn_width * scale / 100) / 2;
					ofs_y = (ptn_height - ptn_height * scale / 100) / 2;
				}
				this.draw_ptn_sub2(app, 167, 896 + this.screen_ofx + ofs_x, 485 - this.screen_ofy + ofs_y, KEY_DIR_ANA_ALL * scale / 100, KEY_DIR_ANA_ALL * scale / 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
				this.sys_key_req(KEY_DIR_21, 887 + this.screen_ofx, 467 - this.screen_ofy, 73, USER_KEY_BUTTON_MAX, 1, 2);
			}
		}
		return;
	}

	private void pad_chg_chk(gameSystem.GameLib app)
	{
		// The toggle fires only on a fresh press, when no pending move target is set (both
		// ply_next_pos values are -1) and the cooldown is 0.
		if (app.key_pad_chg_draw != 0 && (app.joyTrg & _KEY_DIR_21) != 0L && (int)app.pad_chg_wait == 0 && (int)app.ply_next_pos_x == -1 && (int)app.ply_next_pos_y == -1)
		{
			this.snd_req_sub(app, KEY_DIR_9, 1);
			this.ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);
			gameSystem.zoom_tx = gameSystem.zoom_ty = -1;
			// sys_save[KEY_DIR_14] is switched between two states. Values of 1 or less become
			// sys_save[KEY_DIR_28] + 2, and anything higher is restored from sys_save[62].
			if ((int)app.sys_save[KEY_DIR_14] <= 1)
			{
				app.sys_save[KEY_DIR_14] = (sbyte)((int)app.sys_save[KEY_DIR_28] + 2);
			}
			else
			{
				app.sys_save[KEY_DIR_14] = app.sys_save[62];
			}
			// pad_chg_wait = 5 blocks a repeat toggle and makes pad_chg_draw show pattern 168
			// until it counts back down.
			app.pad_chg_wait = 5;
		}
		return;
	}

	private int hp_auto_heal(gameSystem.GameLib app)
	{
		int i,j,wk,chr,heal,target,item;
		// Return codes: 1 when no living member lacks HP, 2 when someone is hurt but no one can
		// cast, and 0 when healing brought everyone to full. The initial 3 is returned if the
		// casters run out of SP first.
		int result = 3;
		int pos;
		int lack_hp = 0;
		int cost;
		int tmp;
		int lp;
		int skl;
		// Row 0 lists single-target heal skills and row 1 whole-party ones; in each row the first
		// skill the character has is chosen. heal_tbl is indexed [chr, row, {SP cost, heal amount,
		// skill}], so chr values must be 0–5.
		int[][] skl_tbl = new int[][]
		{
			new int[]
			{
				KEY_DIR_28,
				KEY_DIR_29,
				KEY_DIR_30,
				KEY_DIR_31,
				KEY_DIR_MENU
			},
			new int[]
			{
				KEY_DIR_ASTER,
				KEY_DIR_SHARP,
				KEY_DIR_MOVE,
				KEY_DIR_ANA_ALL,
				KEY_DIR_ANA_ALL2
			}
		};
		int[,,] heal_tbl = new int[6, 2, 3];
		int one_cnt = 0;
		int all_cnt = 0;
		int[] one_list = new int[6];
		int[] all_list = new int[6];
		// Makes at most two passes over the party. A second pass runs only when someone lacks HP
		// but no caster qualified in the first.
		for (lp = 0; lp < 2; lp++)
		{
			lack_hp = 0;
			one_cnt = 0;
			all_cnt = 0;
			for (i = 0; i < 6; i++)
			{
				chr = (int)app.scr_hensu[269 + i];
				if (chr != -1)
				{
					this.use_skill_list_set(app, KEY_DIR_9, chr, 0);
					for (tmp = 0; tmp < skl_tbl.Length; tmp++)
					{
						for (j = 0; j < skl_tbl[tmp].Length; j++)
						{
							// use_skill_list_set is called before this loop, and the loop reads
							// have_item_list as filled by that call, so the per-character order of
							// these two steps matters.
							for (wk = 0; wk < app.have_item_list_max; wk++)
							{
								item = (int)app.have_item_list[wk];
								if (skl_tbl[tmp][j] == item)
								{
									heal_tbl[chr, tmp, 0] = this.ace_shouhi_sp_get(app, i, (int)this.skill_data_tbl[item][0], item);
									heal_tbl[chr, tmp, 1] = this.heel_hp_damage_get(app, (int)(app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr]), item, this.btl_narabi_idx_get(app, chr));
									heal_tbl[chr, tmp, 2] = item;
									break;
								}
							}
							if (wk < app.have_item_list_max)
							{
								break;
							}
						}
						// If no skill in the row is found, all three entries are set to -1. The
						// cost test below then rejects this character for that row.
						if (j >= skl_tbl[tmp].Length)
						{
							heal_tbl[chr, tmp, 0] = -1;
							heal_tbl[chr, tmp, 1] = -1;
							heal_tbl[chr, tmp, 2] = -1;
						}
					}
					// A caster must have current HP above 0 and the mask 33792 bits of
					// scr_hensu[1040 + chr] clear. A character who can afford a single-target heal
					// joins one_list; otherwise, one who can afford a party heal joins all_list.
					if (this.sint_get2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr)) > 0 && ((int)app.scr_hensu[1040 + chr] & 33792) == 0)
					{
						if ((int)heal_tbl[chr, 0, 0] >= 0 && (int)this.get_chr_sp(app, chr) >= (int)heal_tbl[chr, 0, 0])
						{
							one_list[one_cnt++] = chr;
						}
						else
						{
							if ((int)heal_tbl[chr, 1, 0] >= 0 && (int)this.get_chr_sp(app, chr) >= (int)heal_tbl[chr, 1, 0])
							{
								all_list[all_cnt++] = chr;
							}
						}
					}
					if (this.sint_get2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr)) > 0)
					{
						lack_hp += this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr));
					}
				}
			}
			if (lack_hp == 0 || one_cnt > 0 || all_cnt > 0)
			{
				break;
			}
		}
		if (lack_hp == 0)
		{
			return 1;
		}
		if (one_cnt == 0 && all_cnt == 0)
		{
			return 2;
		}
		float rate;
		float rate_prev;
		// Bubble sort that puts the best heal-per-SP ratio first in one_list. For example, 60 HP
		// for 6 SP (10) comes before 40 HP for 5 SP (8).
		for (i = 0; i < one_cnt - 1; i++)
		{
			for (j = one_cnt - 1; j > i;j--) 
			{

				rate = (float)heal_tbl[(int)one_list[j], 0, 1] / (float)heal_tbl[(int)one_list[j], 0, 0];
				rate_prev = (float)heal_tbl[(int)one_list[j - 1], 0, 1] / (float)heal_tbl[(int)one_list[j - 1], 0, 0];
				if (rate_prev < rate)
				{
					chr = (int)one_list[j];
					one_list[j] = one_list[j - 1];
					one_list[j - 1] = (short)chr;
				}
			}
		}
		// Here the swap condition is reversed, so all_list ends up ordered by ascending
		// heal-per-SP ratio.
		for (i = 0; i < all_cnt - 1; i++)
		{
			for (j = all_cnt - 1; j > i; j--)
			{
				rate = (float)heal_tbl[(int)all_list[j], 1, 1] / (float)heal_tbl[(int)all_list[j], 1, 0];
				rate_prev = (float)heal_tbl[(int)all_list[j - 1], 1, 1] / (float)heal_tbl[(int)all_list[j - 1], 1, 0];
				if (rate < rate_prev)
				{
					chr = (int)all_list[j];
					all_list[j] = all_list[j - 1];
					all_list[j - 1] = (short)chr;
				}
			}
		}
		pos = 0;
		int caster;
		do
		{
			wk = 0;
			target = -1;
			for (i = 0; i < 6; i++)
			{
				chr = (int)app.scr_hensu[269 + i];
				if (chr != -1)
				{
					// Recomputes the total missing HP each round. Members at 0 HP count as 0, so
					// they neither keep the loop going nor become targets.
					tmp = this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr));
					if (this.sint_get2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr)) <= 0)
					{
						tmp = 0;
					}
					wk += tmp;
					// The single-heal target is the first living party member, in party order,
					// whose HP is below its maximum.
					if (tmp != 0 && (int)target < 0)
					{
						target = (int)((short)chr);
					}
				}
			}
			if (wk == 0)
			{
				result = 0;
				break;
			}
			heal = 0;
			caster = -1;
			cost = 0;
			skl = 0;
			// Single-target casters take priority; all_list is used only once one_list is empty.
			if (one_cnt > 0)
			{
				caster = (int)one_list[pos];
				cost = (int)heal_tbl[caster, 0, 0];
				heal = (int)heal_tbl[caster, 0, 1];
				skl = (int)heal_tbl[caster, 0, 2];
			}
			else
			{
				if (all_cnt > 0)
				{
					caster = (int)all_list[pos];
					cost = (int)heal_tbl[caster, 1, 0];
					heal = (int)heal_tbl[caster, 1, 1];
					skl = (int)heal_tbl[caster, 1, 2];
				}
			}
			if (heal > 0)
			{
				tmp = 0;
				if (one_cnt > 0)
				{
					wk = this.get_party_idx(app, (int)((short)target));
					tmp = wk + 1;
				}
				else
				{
					if (all_cnt > 0)
					{
						wk = 0;
						tmp = this.player_num_get(app);
					}
				}
				// The range is just the target's party slot for a single heal, or slots 0 to
				// player_num_get − 1 for a party heal.
				for (i = wk; i < tmp; i++)
				{
					chr = (int)app.scr_hensu[269 + i];
					if (this.sint_get2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr)) > 0)
					{
						j = this.chr_para_get(app, chr, 8);
						// Healing is capped at the smaller of the member's maximum and 9999, and
						// members already at that cap are skipped.
						if (j > 9999)
						{
							j = 9999;
						}
						if (this.sint_get2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr)) < j)
						{
							this.sint_add2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr), heal);
							if (this.sint_get2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr)) > j)
							{
								this.sint_set2(app, app.scr_hensu, (int)(394 + (short)chr), (int)(1115 + chr), j);
							}
						}
					}
				}
				this.Update_Counter(app, 1101, 1);
				this.add_chr_sp(app, caster, -cost);
				this.bskill_exp_add(app, this.btl_narabi_idx_get(app, caster), skl);
				// A caster that can no longer pay its cost is removed from the list. pos is
				// stepped back here so that the step forward below keeps the same position, which
				// now holds the next caster.
				if (this.get_chr_sp(app, caster) < cost)
				{
					if (one_cnt > 0)
					{
						// Removes the caster by shifting the following entries left. When one_list
						// empties, pos becomes -1 and is reset to 0, so all_list starts from its
						// head.
						for (tmp = pos; tmp < one_cnt - 1; tmp++)
						{
							one_list[tmp] = one_list[tmp + 1];
						}
						one_cnt--;
						if (one_cnt == 0)
						{
							pos = -1;
						}
					}
					else
					{
						if (all_cnt > 0)
						{
							for (tmp = pos; tmp < all_cnt - 1; tmp++)
							{
								all_list[tmp] = all_list[tmp + 1];
							}
							all_cnt--;
						}
					}
					if (pos >= 0)
					{
						pos--;
					}
				}
			}
			// Advances round-robin through the active list, wrapping to 0 past the end.
			if (pos >= 0)
			{
				pos++;
				if (one_cnt > 0)
				{
					if (pos >= one_cnt)
					{
						pos = 0;
					}
				}
				else
				{
					if (all_cnt > 0 && pos >= all_cnt)
					{
						pos = 0;
					}
				}
			}
			else
			{
				pos = 0;
			}
		}
		while (one_cnt > 0 || all_cnt > 0);
		return result;
	}

	private void trap_button_draw(gameSystem.GameLib app, int alpha)
	{
		int[] bob_tbl = new int[]
		{
			0,
			-1,
			-2,
			-1,
			0,
			1,
			2,
			1
		};
		int x = 885 + this.screen_ofx;
		int y = 195 - this.screen_ofy;
		int rgb_alpha = 100;
		int scale = 100;
		int ofs_x = 0;
		int ofs_y = 0;
		int icon_ofs_x = 0;
		int icon_ofs_y = 0;
		// rgb_alpha is always 100 at this point, so the scale-down depends only on whether the
		// KEY_DIR_4 key is held.
		if ((app.joy & gameSystem.key_idx_flg_tbl[KEY_DIR_4]) != 0L && rgb_alpha == 100)
		{
			scale = KEY_ALL_WORK_IDX;
			int ptn_width = this.get_ptn_width(app, 83);
			int ptn_height = this.get_ptn_height(app, 83);
			ofs_x = (ptn_width - ptn_width * scale / 100) / 2;
			ofs_y = (ptn_height - ptn_height * scale / 100) / 2;
			ptn_width = this.get_ptn_width(app, 270) * 80 / 100;
			ptn_height = this.get_ptn_height(app, 270) * 80 / 100;
			icon_ofs_x = (ptn_width - ptn_width * scale / 100) / 2;
			icon_ofs_y = (ptn_height - ptn_height * scale / 100) / 2;
		}
		this.draw_ptn_sub2(app, 83, x + ofs_x, y + ofs_y, scale, scale, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
		int i;
		// The bobbing icon is shown if any of the six slots scr_hensu[3470..3475] is not -1 and
		// has a non-zero trap_stat_get.
		for (i = 0; i < 6; i++)
		{
			if ((int)app.scr_hensu[3470 + i] != -1 && this.trap_stat_get(app, i) != 0)
			{
				break;
			}
		}
		if (i < 6)
		{
			// bob_tbl is stepped once every 6 sysTim ticks, so one 8-step cycle takes 48 ticks and
			// shifts the icon by up to 2 pixels.
			this.draw_ptn_sub2(app, 270, x + icon_ofs_x, y + icon_ofs_y + (int)bob_tbl[(int)((short)((int)app.sysTim / 6 % 8))], 60 * scale / 100, 60 * scale / 100, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		this.sys_key_req(KEY_DIR_4, x - KEY_DIR_16, y - 6, 105, 80, 1, 2);
		return;
	}

	private void eat_data_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < app.eat_keep_data.GetLength(0); i++)
		{
			app.eat_keep_data[i, 0] = -1;
			app.eat_keep_data[i, 1] = -1;
		}
		app.eat_keep_max = 0;
	}

	private void set_eat_data(gameSystem.GameLib app, int mode, int idx)
	{
		// Appends a (mode, idx) pair while capacity remains. Once eat_keep_data is full, further
		// calls are silently ignored; eat_data_init empties it again.
		if ((int)app.eat_keep_max < app.eat_keep_data.GetLength(0))
		{
			app.eat_keep_data[(int)app.eat_keep_max, 0] = mode;
			app.eat_keep_data[(int)app.eat_keep_max, 1] = idx;
			app.eat_keep_max = (byte)((int)app.eat_keep_max + 1);
		}
	}

	private int tex_fbx_chg_soubi_chk(int item_no)
	{
		int result = 0;
		return result;
	}

	private int get_item_icon(int item_no)
	{
		int i;
		int icon = -1;
		// Each row holds (icon, first item, end item, alternate icon), with item ranges half-open.
		// For example, item 400 falls in 358–465. Items below 0 or at 538 and above return -1.
		int[,] range_tbl = new int[,]
		{
			{
				82,
				0,
				100,
				-1
			},
			{
				80,
				100,
				140,
				-1
			},
			{
				80,
				140,
				180,
				-1
			},
			{
				80,
				180,
				220,
				-1
			},
			{
				80,
				220,
				260,
				-1
			},
			{
				86,
				260,
				358,
				-1
			},
			{
				81,
				358,
				465,
				-1
			},
			{
				272,
				465,
				538,
				-1
			}
		};
		int[] type_icon_tbl = new int[]
		{
			74,
			70,
			71,
			73,
			72
		};
		for (i = 0; i < range_tbl.GetLength(0); i++)
		{
			if (item_no >= range_tbl[i, 1] && item_no < range_tbl[i, 2])
			{
				icon = range_tbl[i, 0];
				// Every row has -1 in column 3 and tex_fbx_chg_soubi_chk returns 0, so the
				// alternate icon is never chosen.
				if (range_tbl[i, 3] != -1 && this.tex_fbx_chg_soubi_chk(item_no) != 0)
				{
					icon = range_tbl[i, 3];
				}
				else
				{
					if (range_tbl[i, 0] == 81)
					{
						// For the 358–465 range, the icon comes from the item's skill type, column
						// 2 of ace_use_skill_type_tbl at item − 358, minus 5. This requires the
						// type to be between 5 and 9.
						icon = type_icon_tbl[(int)gameSystem.ace_use_skill_type_tbl[item_no - range_tbl[i, 1]][2] - 5];
					}
				}
				break;
			}
		}
		return icon;
	}

	private int all_zoku_max_chk(gameSystem.GameLib app, int chr)
	{
		int i;
		int result = 1;
		int[] idx_tbl = new int[]
		{
			896,
			904,
			912,
			920
		};
		for (i = 0; i < 4; i++)
		{
			// Returns 1 only if all four values scr_hensu[896/904/912/920 + chr] are at least 98;
			// the first value below 98 gives 0.
			if ((int)app.scr_hensu[idx_tbl[i] + chr] < 98)
			{
				result = 0;
				break;
			}
		}
		return result;
	}

	private void draw_now_loading(gameSystem.GameLib app, int time, int alpha)
	{
		if ((int)app.now_loading_type == 0)
		{
			// Chosen once from the clock, second / 10 % 3 + 1, giving 1 to 3; for example, second
			// 47 gives 2. The value stays fixed until something resets now_loading_type to 0.
			app.now_loading_type = (byte)(System.DateTime.Now.Second / 10 % 3 + 1);
		}
		this.draw_ptn_sub2(app, KEY_DIR_17, 685, 608 + this.screen_ofy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		this.draw_ptn_sub2(app, 154, 600, 610 + this.screen_ofy - 60, 100, 100, 0, 100, 100, 0, 0, 0, 0, time % 8 * KEY_DIR_31, 0);
	}

	private void prologue_img_set(gameSystem.GameLib app, int mode)
	{
		int i;
		int cnt = 0;
		// Loads at most KEY_DIR_1 images into image slots 61 and up, in table order, skipping
		// entries of -1. prologue_img_clr deletes the same slot range.
		for (i = 0; i < gameSystem.prologue_img_tbl[mode].Length && cnt < KEY_DIR_1; i++)
		{
			if (gameSystem.prologue_img_tbl[mode][i][0] != -1)
			{
				this.image_ptn_set_name_png(app,  "set1", 61 + cnt, null, -1, 0 + gameSystem.prologue_img_tbl[mode][i][0], KEY_ALL_WORK_IDX);
				cnt++;
			}
		}
		app.pro_img_pha_idx = 0;
		app.pro_img_idx = -1;
		app.pro_img_old_idx = -1;
	}

	private void prologue_img_clr(gameSystem.GameLib app)
	{
		for (int i = 0; i < KEY_DIR_1; i++)
		{
			this.image_delete(app, 61 + i);
		}
	}

	private void msg_bup_draw(gameSystem.GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type, int bup_cnt, int rgb_alpha)
	{
		this.draw_ptn_sub2(app, base_ptn, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		int face_ptn = -1;
		int mouth_ptn = -1;
		// With tere_type set, the face offset comes from the block at KEY_DIR_22 + face_type, even
		// when face_type is 0. Without it, face_type 0 means no face overlay.
		if (tere_type != 0)
		{
			face_ptn = base_ptn + gameSystem.face_ptn_ofs_tbl[KEY_DIR_22 + face_type];
		}
		else
		{
			if (face_type > 0)
			{
				face_ptn = base_ptn + gameSystem.face_ptn_ofs_tbl[face_type - 1];
			}
		}
		int py;
		int px;
		if (face_ptn >= 0)
		{
			px = x + gameSystem.face_pos_tbl[bup_chr][0];
			py = y + gameSystem.face_pos_tbl[bup_chr][1];
			if ((int)this.shared_data.sprite_hanten_flg == 1)
			{
				// When sprites are mirrored, the overlay x is reflected within the base pattern:
				// base width − table offset − overlay width.
				px = x + this.get_ptn_width(app, base_ptn) - gameSystem.face_pos_tbl[bup_chr][0] - this.get_ptn_width(app, face_ptn);
			}
			this.draw_ptn_sub2(app, face_ptn, px, py, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		if (mouth_type > 0)
		{
			mouth_ptn = base_ptn + gameSystem.face_ptn_ofs_tbl[KEY_DIR_4 + (mouth_type - 1)];
		}
		if (mouth_ptn >= 0)
		{
			px = x + gameSystem.face_pos_tbl[bup_chr][2];
			py = y + gameSystem.face_pos_tbl[bup_chr][3];
			if ((int)this.shared_data.sprite_hanten_flg == 1)
			{
				px = x + this.get_ptn_width(app, base_ptn) - gameSystem.face_pos_tbl[bup_chr][2] - this.get_ptn_width(app, mouth_ptn);
			}
			this.draw_ptn_sub2(app, mouth_ptn, px, py, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		return;
	}

	private int get_now_world(gameSystem.GameLib app)
	{
		// world_tbl is a new zero-filled array, so this returns 0 for any map number within its
		// KEY_DIR_27 length.
		int[] tbl = new int[KEY_DIR_27];
		int[] world_tbl = tbl;
		short map_no = app.scr_hensu[299];
		return world_tbl[(int)map_no];
	}

	private int world_flg_ride_map_get(gameSystem.GameLib app, int mode)
	{
		int result = 0;
		int now_world = this.get_now_world(app);
		// These helpers act only when the world index is 0 or less, and a table entry of -1 means
		// there is no slot. In that case the get returns 0 and the set does nothing.
		if (now_world <= 0)
		{
			if ((int)gameSystem.world_ride_map_flg_idx_tbl[mode, now_world] != -1)
			{
				result = (int)app.scr_flg[(int)gameSystem.world_ride_map_flg_idx_tbl[mode, now_world]];
			}
		}
		return result;
	}

	private void world_flg_ride_map_set(gameSystem.GameLib app, int mode, int value)
	{
		int now_world = this.get_now_world(app);
		if (now_world <= 0)
		{
			if ((int)gameSystem.world_ride_map_flg_idx_tbl[mode, now_world] != -1)
			{
				app.scr_flg[(int)gameSystem.world_ride_map_flg_idx_tbl[mode, now_world]] = (sbyte)value;
			}
		}
		return;
	}

	private short world_ride_pos_get(gameSystem.GameLib app, int mode, int pos_mode)
	{
		short result = 0;
		int now_world = this.get_now_world(app);
		if (now_world <= 0)
		{
			// Layout of world_ride_pos_idx_tbl: rows mode*2 and mode*2+1 hold scr_hensu slot
			// numbers for pos_mode 0 and 1, and row 6+mode holds an scr_flg slot number for
			// pos_mode 2.
			if (pos_mode != 2)
			{
				if ((int)gameSystem.world_ride_pos_idx_tbl[mode * 2 + pos_mode, now_world] != -1)
				{
					result = app.scr_hensu[(int)gameSystem.world_ride_pos_idx_tbl[mode * 2 + pos_mode, now_world]];
					return result;
				}
			}
			else
			{
				if ((int)gameSystem.world_ride_pos_idx_tbl[6 + mode, now_world] != -1)
				{
					result = (short)app.scr_flg[(int)gameSystem.world_ride_pos_idx_tbl[6 + mode, now_world]];
				}
			}
		}
		return result;
	}

	private void world_ride_pos_set(gameSystem.GameLib app, int mode, int pos_mode, int value)
	{
		int now_world = this.get_now_world(app);
		if (now_world <= 0)
		{
			if (pos_mode != 2)
			{
				if ((int)gameSystem.world_ride_pos_idx_tbl[mode * 2 + pos_mode, now_world] != -1)
				{
					app.scr_hensu[(int)gameSystem.world_ride_pos_idx_tbl[mode * 2 + pos_mode, now_world]] = (short)value;
				}
			}
			else
			{
				if ((int)gameSystem.world_ride_pos_idx_tbl[6 + mode, now_world] != -1)
				{
					app.scr_flg[(int)gameSystem.world_ride_pos_idx_tbl[6 + mode, now_world]] = (sbyte)value;
				}
			}
		}
		return;
	}

	private void map_name_floor_chk(gameSystem.GameLib app, int place)
	{
		app.map_name_floor_flg = -1;
		// place is 1-based. map_name_floor_flg becomes place − 1 when that floor-table row has a
		// non-zero first entry or more than one entry, and -1 otherwise.
		if (place > 0)
		{
			if ((int)gameSystem.map_floor_tbl[place - 1][0] != 0 || gameSystem.map_floor_tbl[place - 1].Length > 1)
			{
				app.map_name_floor_flg = place - 1;
			}
		}
		return;
	}

	private int warp_list_make(gameSystem.GameLib app, short[] list, int mode)
	{
		int i,j;
		int result = 0;
		int now_world = this.get_now_world(app);
		for (i = 0; i < gameSystem.mini_map_town_point[now_world].Length; i++)
		{
			for (j = 0; j < 2; j++)
			{
				// Each town point checks up to two map numbers. The first one whose bit (number +
				// 1) is set in the bit field at scr_hensu[312] is added, then break moves on, so
				// each town point adds at most one entry.
				if ((int)gameSystem.map_bit_tbl[(int)gameSystem.mini_map_town_point[now_world][i]][j] >= 0)
				{
					if (this.sint_bit_get(app, app.scr_hensu, 312, 3, (int)(gameSystem.map_bit_tbl[(int)gameSystem.mini_map_town_point[now_world][i]][j] + 1)) != 0)
					{
						list[result] = gameSystem.map_bit_tbl[(int)gameSystem.mini_map_town_point[now_world][i]][j];
						if (mode == 0)
						{
							// Only mode 0 also fills menu_one_page_data with the map names. The
							// caller's list must hold one entry per town point of the world.
							app.menu_one_page_data[result] = gameSystem.map_str[gameSystem.map_bit_tbl[(int)gameSystem.mini_map_town_point[now_world][i]][j] + 1];
						}
						result++;
						break;
					}
				}
			}
		}
		return result;
	}

	private void twitter_req(gameSystem.GameLib app, int mode)
	{
		// Does nothing unless sys_save[72] is non-zero. Otherwise it records the mode, resets the
		// request timer and selection, and sets not_flip_cnt to 1.
		if ((int)app.sys_save[72] != 0)
		{
			gameSystem.twitter_req_mode = mode;
			this.twitter_req_stat = 1;
			gameSystem.twitter_req_time = 0;
			gameSystem.twitter_sel_idx = 0;
			app.not_flip_cnt = 1;
		}
		return;
	}
}
