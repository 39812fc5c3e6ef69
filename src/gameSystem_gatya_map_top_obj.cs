/*
 * Runs the gatya draw, keeps the point balance stored at offset 0 of kakin_hensu, and manages a
 * pool of up to 400 map top objects. gatya_play picks a single draw or an 11-draw batch and calls
 * gatya_item_generate for each result. It then grants each result through add_have_wep_item or
 * item_chk, subtracts the price from kakin_hensu, saves, and reports the balance through
 * kakin_point_update. map_top_obj_init clears the pool and calls map_top_obj_chk to decide whether
 * objects spawn and of which type. Each frame map_top_obj_draw spawns, moves, frees and draws
 * objects, and map_top_obj_draw2 lays a full-screen fill over them whose strength follows
 * map_top_obj_mode.
 */
using UnityEngine;

public partial class gameSystem
{
	private void review_jump_set(GameLib app)
	{
		Application.OpenURL("market://details?id=" + pack_name);
		app.review_flg = 0;
		back_draw_cnt = 3;
		if (app.title_jump == 0)
		{
			app.scr_flg[185] = 1;
		}
		// The flag in sys_save is set before the save below so that it is written out; sys_save is
		// saved first, then kakin_hensu.
		app.sys_save[KEY_DIR_18] = 1;
		data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		data_idx_save_short(app, app.kakin_hensu, 2 * 3, 0, app.kakin_hensu.Length);
		// Called after the save, so the reported balance matches the stored value.
		kakin_point_update(app);
		if (app.title_jump == 0)
		{
			// When scr_hensu[277] holds 9, the pair is reset to 276 = 1 and 277 = 0.
			if (app.scr_hensu[277] == 9)
			{
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
			}
			// Clears only the 0x04000000 bit and keeps every other bit of cptDrw.
			app.cptDrw &= ~0x04000000;
		}
	}

	/// <summary>
	/// The mode argument picks the follow-up: a nonzero mode goes into kakin_jump_flg, with mode 3
	/// also setting kakin_point_henkou, while mode 0 sets review_flg instead. When kakin_shop_flg
	/// is 0, the method snapshots the player's state and resets the menu cursors before calling
	/// menu_save_init. Otherwise it only calls menu_save_init and moves kakin_shop_flg to 2.
	/// </summary>
	private void kakin_menu_save_init(GameLib app, short mode)
	{
		// These copies must come first, because selSys and selGrp are reset to 0 further down.
		app.selOpt = app.selSys;
		app.selUse = app.selGrp;
		app.selSubMnu = app.selAsk;
		if (mode != 0)
		{
			app.kakin_jump_flg = mode;
			if (mode == 3)
			{
				kakin_point_henkou = true;
			}
		}
		else
		{
			app.review_flg = 1;
		}
		if (app.kakin_shop_flg == 0)
		{
			app.selMnu = 8;
			app.selSys = 0;
			app.not_flip_cnt = 2;
			// Player x, y and direction are kept in scr_hensu[294], [295] and [1110] (2 * 555).
			app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
			app.scr_hensu[2 * 555] = app.gchr_muki[app.plyIdx];
			// Three scr_hensu values are copied into keep_msg_game, including the 276/277 pair
			// that review_jump_set also touches.
			app.keep_msg_game[0] = app.scr_hensu[276];
			app.keep_msg_game[1] = app.scr_hensu[277];
			app.keep_msg_game[2] = app.scr_hensu[7];
			app.mnuFlg = KEY_DIR_SHARP;
			app.player_max = (sbyte)player_num_get(app);
			app.map_name_pha = 0;
			app.itemIdxSta = 0;
			app.itemIdx = 0;
			app.show_stat_sel = 0;
			app.show_chr = 0;
			app.selGrp = 0;
			app.selCurPos = -1;
			app.selCurSubPos = -1;
			app.item_use_mode = 0;
			app.use_item_num = -1;
			app.use_item_chr = -1;
			app.sub_cock_draw_cancel_flg = 0;
			menu_save_init(app);
			app.sftKeyChg = 0;
		}
		else
		{
			menu_save_init(app);
			app.kakin_shop_flg = 2;
		}

	}

	/// <summary>
	/// Zero and negative amounts are ignored; only positive amounts reach kakin_point_add.
	/// </summary>
	private void kakin_point_set(GameLib app, int setPoint)
	{
		if (setPoint > 0)
		{
			kakin_point_add(app, setPoint);
		}
	}
	/// <summary>
	/// Reads the stored balance, adds the amount, caps the sum at 99999, writes it back, saves
	/// kakin_hensu and reports the new value. Example: 99990 + 50 = 100040, which is stored as
	/// 99999. There is no lower bound here.
	/// </summary>
	private void kakin_point_add(GameLib app, int addPoint)
	{
		int setPoint = sint_get(app, app.kakin_hensu, 0);
		setPoint += addPoint;
		if (setPoint > 99999)
		{
			setPoint = 99999;
		}
		sint_set(app, app.kakin_hensu, 0, setPoint);
		data_idx_save_short(app, app.kakin_hensu, 2 * 3, 0, app.kakin_hensu.Length);
		kakin_point_update(app);
	}

	private void kakin_point_update(GameLib app)
	{
		// Passes whatever is currently stored at offset 0 to Binding.user_priritec_point_update.
		int nowPoint = sint_get(app, app.kakin_hensu, 0);
		Binding.user_priritec_point_update(nowPoint);
	}

	/// <summary>
	/// Returns the tier index i, which callers use as the prize level. When kakin_gatya_mode is 0,
	/// wep_data receives [0] the item, [1] the attack, [2] the option count r, then (id, level)
	/// pairs from index 3 with unused pairs set to -1. Otherwise wep_data receives [0] the pair
	/// count, [1] a flat entry index, then (item, count) pairs from index 2.
	/// </summary>
	private int gatya_item_generate(GameLib app, int wep_type, int rank, short[] wep_data)
	{
		int i;
		int j;
		int k;
		int l;
		int m;
		int n;
		int r;
		int c;
		int prob;
		short itm;
		short atk;
		short ttmp;
		short tm;
		// opts holds up to four (id, level) pairs. ops holds three option groups padded with -1,
		// and ops_cnt holds the live length of each group.
		short[,] opts = new short[4, 2];
		short[,] ops = new short[3, KEY_DIR_6];
		int[] ops_cnt = new int[3];
		prob = srnd_i(app, 1, 100);
		if (app.kakin_gatya_mode == 0)
		{
			// Walks the weights cumulatively and stops at the first weight that exceeds the
			// remainder. Example: weights {70, 25, 5} with prob 80 give 80 - 70 = 10, and 10 < 25
			// stops at i = 1.
			for (i = 0; i < gatya_rare_tbl[0][rank].Length; i++)
			{
				if (prob < gatya_rare_tbl[0][rank][i])
				{
					break;
				}
				prob -= gatya_rare_tbl[0][rank][i];
			}
			// An active gatya event forces tier 0, whatever was rolled.
			if (app.gatya_event_flg != 0)
			{
				i = 0;
			}
			l = gatya_item_tbl[rank][wep_type][i].Length;
			prob = srnd_i(app, 1, l);
			// The item is chosen by index srnd_i(app, 1, l) within the tier's list for this rank
			// and wep_type.
			itm = gatya_item_tbl[rank][wep_type][i][prob];
			atk = gatya_atk_tbl[rank][i];
			// Copies each group of gatya_op_tbl[rank] into ops and pads the rest with -1, so the
			// removal loop below can compact each group in place.
			for (j = 0; j < 3; j++)
			{
				l = gatya_op_tbl[rank][j].Length;
				ops_cnt[j] = 0;
				for (k = 0; k < KEY_DIR_6; k++)
				{
					if (k < l)
					{
						ops[j, k] = gatya_op_tbl[rank][j][k];
						ops_cnt[j]++;
					}
					else
					{
						ops[j, k] = -1;
					}
				}
			}
			// r counts filled pairs in opts. Fixed effects are placed first, then the drawn
			// options follow them.
			r = 0;
			// Rows of wep_fast_kouka_tbl are indexed by item number minus 100 and hold (id, value)
			// pairs; pairs whose id is 0 are skipped.
			for (k = 0; k < wep_fast_kouka_tbl[itm - 100].Length / 2; k++)
			{
				if (wep_fast_kouka_tbl[itm - 100][k * 2] != 0)
				{
					opts[r, 0] = wep_fast_kouka_tbl[itm - 100][k * 2];
					opts[r, 1] = wep_fast_kouka_tbl[itm - 100][k * 2 + 1];
					r++;
				}
			}
			// Draws the number of extra options set by gatya_op_num_tbl. A roll that passes every
			// group weight adds nothing.
			for (k = 0; k < gatya_op_num_tbl[rank][i]; k++)
			{
				prob = srnd_i(app, 1, 100);
				for (j = 0; j < gatya_rare_tbl[1][rank].Length; j++)
				{
					if (prob < gatya_rare_tbl[1][rank][j])
					{
						c = srnd_i(app, 1, ops_cnt[j]);
						opts[r, 0] = ops[j, c];
						tm = ops[j, c];
						// Removes the drawn id from every group so it cannot be drawn again. The
						// slot is set to -1 and bubbled to the end, then the count drops. Example:
						// {5, 7, 9} with 7 drawn becomes {5, 9, -1} with count 2.
						for (m = 0; m < 3; m++)
						{
							for (n = 0; n < ops_cnt[m]; n++)
							{
								if (ops[m, n] == tm)
								{
									break;
								}
							}
							if (n < ops_cnt[m])
							{
								ops[m, n] = -1;
								for (; n < ops_cnt[m] - 1; n++)
								{
									ttmp = ops[m, n];
									ops[m, n] = ops[m, n + 1];
									ops[m, n + 1] = ttmp;
								}
								ops_cnt[m]--;
							}
						}
						prob = srnd_i(app, 1, 100);
						// The option level uses the same cumulative walk, over gatya_rare_tbl[2],
						// and maps the result to gatya_op_lv_tbl.
						for (l = 0; l < gatya_rare_tbl[2][rank].Length; l++)
						{
							if (prob < gatya_rare_tbl[2][rank][l])
							{
								opts[r, 1] = gatya_op_lv_tbl[rank][l];
								break;
							}
							prob -= gatya_rare_tbl[2][rank][l];
						}
						// The option with id KEY_DIR_8 gets a quarter of its level, with a minimum
						// of 1. Example: 6 becomes 1, and 3 becomes 0, which is raised to 1.
						if (opts[r, 0] == KEY_DIR_8)
						{
							opts[r, 1] /= 4;
							if (opts[r, 1] == 0)
							{
								opts[r, 1] = 1;
							}
						}
						r++;
						break;
					}
					prob -= gatya_rare_tbl[1][rank][j];
				}
			}
			wep_data[0] = itm;
			wep_data[1] = atk;
			wep_data[2] = (short)r;
			l = 0;
			// Spreads the r pairs into wep_data from index 3. Every remaining pair becomes (-1,
			// -1), so gatya_play can copy a fixed number of slots.
			for (c = 3; c < wep_data.Length; c += 2)
			{
				if (l < r)
				{
					wep_data[c] = opts[l, 0];
					wep_data[c + 1] = opts[l, 1];
					l++;
				}
				else
				{
					wep_data[c] = -1;
					wep_data[c + 1] = -1;
				}
			}
		}
		else
		{
			// This mode rolls its tier from gatya_rare_tbl[3] and takes an entry from
			// gatya_seed_item_tbl instead of building a weapon.
			for (i = 0; i < gatya_rare_tbl[3][rank].Length; i++)
			{
				if (prob < gatya_rare_tbl[3][rank][i])
				{
					break;
				}
				prob -= gatya_rare_tbl[3][rank][i];
			}
			if (app.gatya_event_flg != 0)
			{
				i = 0;
			}
			l = gatya_seed_item_tbl[rank][i].Length;
			itm = (short)srnd_i(app, 1, l);
			// wep_data is cleared first because entries have different lengths and shorter ones
			// would otherwise leave stale values behind.
			for (c = 0; c < wep_data.Length; c++)
			{
				wep_data[c] = 0;
			}
			wep_data[0] = (short)(gatya_seed_item_tbl[rank][i][itm].Length / 2);
			j = 0;
			// Builds a flat index by adding the lengths of all earlier tiers. Example: tier
			// lengths 4 and 3, with i = 1 and itm = 2, give 4 + 2 = 6.
			for (c = 0; c < i; c++)
			{
				j += gatya_seed_item_tbl[rank][c].Length;
			}
			wep_data[1] = (short)(j + itm);
			for (c = 0; c < gatya_seed_item_tbl[rank][i][itm].Length; c++)
			{
				wep_data[2 + c] = (short)gatya_seed_item_tbl[rank][i][itm][c];
			}
		}
		return i;
	}

	/// <summary>
	/// With test_flg set, the method only generates results into generate_data: nothing is granted,
	/// charged or saved, and ret_wep_idx is -1. Otherwise gatya_renzoku_flg chooses an 11-draw
	/// batch or a single draw. Both paths pick rank and wep_type from mode: mode 1 uses 0 for both,
	/// and other modes use selOdr and selOpt + 1. The return value is the tier of the first or only
	/// result.
	/// </summary>
	private short gatya_play(GameLib app, byte mode, out int ret_wep_idx, bool test_flg)
	{
		short gt_prize = 0;
		if (!test_flg)
		{
			if (app.gatya_renzoku_flg != 0)
			{
				app.gatya_renzoku_idx = 1;
				// gatya_rare_cnt counts batch results whose tier is 2 or higher.
				app.gatya_rare_cnt = 0;
				draw_2d_req_init(app);
				if (app.kakin_gatya_mode == 0)
				{
					for (int i = 0; i < 11; i++)
					{
						if (mode == 1)
						{
							app.renzoku_wep_rare_save[i] = (short)gatya_item_generate(app, 0, 0, app.generate_data);
						}
						else
						{
							app.renzoku_wep_rare_save[i] = (short)gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
						}
						// The length of the array passed to add_have_wep_item follows the option
						// count in generate_data[2]: 1, 2 or 3 pairs, and 4 pairs for any other
						// value. The attack value in generate_data[1] always comes first.
						if (app.generate_data[2] == 1)
						{
							app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] });
						}
						else if (app.generate_data[2] == 2)
						{
							app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6] });
						}
						else if (app.generate_data[2] == 3)
						{
							app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8] });
						}
						else
						{
							app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10] });
						}
						if (app.renzoku_wep_rare_save[i] >= 2)
						{
							app.gatya_rare_cnt++;
						}
					}
					gt_prize = app.renzoku_wep_rare_save[0];
					ret_wep_idx = app.renzoku_wep_idx_save[0];
					// Mode 1 pays through item_chk on item 536 with the count from
					// gatya_10_price_tbl[0]. Other modes subtract gatya_10_price_tbl[1] from the
					// balance.
					if (mode == 1)
					{
						app.item_chk_cnt = gatya_10_price_tbl[0];
						item_chk(app, 536, 0);
						analytics_send_idx(app, KEY_DIR_12, 1L);
					}
					else
					{
						sint_add(app, app.kakin_hensu, 0, gatya_10_price_tbl[1] * -1);
						analytics_send_idx(app, KEY_DIR_14, 1L);
					}
					// The result sprite is 5163 + tier, shifted by one more when kakin_gatya_flg
					// is not 1.
					if (app.kakin_gatya_flg == 1)
					{
						draw_2d_req(app, 5163 + gt_prize, 480 + screen_ofx, 320 + screen_ofy);
					}
					else
					{
						draw_2d_req(app, 5163 + gt_prize + 1, 480 + screen_ofx, 320 + screen_ofy);
					}
				}
				else
				{
					for (int i = 0; i < 11; i++)
					{
						if (mode == 1)
						{
							app.renzoku_wep_rare_save[i] = (short)gatya_item_generate(app, 0, 0, app.generate_data);
						}
						else
						{
							app.renzoku_wep_rare_save[i] = (short)gatya_item_generate(app, 0, app.selOpt + 1, app.generate_data);
						}
						if (app.renzoku_wep_rare_save[i] >= 2)
						{
							app.gatya_rare_cnt++;
						}
						// In this mode renzoku_wep_idx_save holds the pair count. Each (item,
						// count) pair is kept for later use and granted through item_chk, with
						// item_chk_cnt set to that count.
						app.renzoku_wep_idx_save[i] = app.generate_data[0];
						for (int j = 0; j < app.generate_data[0]; j++)
						{
							app.renzoku_item_no_save[i, j] = app.generate_data[2 + j * 2];
							app.renzoku_item_num_save[i, j] = app.generate_data[3 + j * 2];
							app.item_chk_cnt = app.generate_data[3 + j * 2];
							item_chk(app, app.generate_data[2 + j * 2], 1);
						}
					}
					gt_prize = app.renzoku_wep_rare_save[0];
					ret_wep_idx = 0;
					sint_add(app, app.kakin_hensu, 0, gatya_10_price_tbl[2] * -1);
					analytics_send_idx(app, KEY_DIR_16, 1L);
					if (app.kakin_gatya_flg == 1)
					{
						draw_2d_req(app, 5163 + gt_prize, 480 + screen_ofx, 320 + screen_ofy);
					}
					else
					{
						draw_2d_req(app, 5163 + gt_prize + 1, 480 + screen_ofx, 320 + screen_ofy);
					}
				}
				// The game time is read before startGameTime is reset, so saveTime still covers
				// the elapsed interval.
				long saveTime = now_get_game_time(app);
				app.startGameTime = currentTimeMillis();
				// The first save goes to slot sys_save[4], moved up by one when that value is 3 or
				// more, so it never lands on slot 3, which is written right after. Example: 2
				// writes slots 2 and 3; 3 writes slots 4 and 3.
				if (app.sys_save[4] < 3)
				{
					game_save(app, saveTime, app.sys_save[4]);
				}
				else
				{
					game_save(app, saveTime, app.sys_save[4] + 1);
				}
				game_save(app, saveTime, 3);
				data_idx_save_short(app, app.kakin_hensu, 2 * 3, 0, app.kakin_hensu.Length);
				kakin_point_update(app);
			}
			else
			{
				draw_2d_req_init(app);
				if (app.kakin_gatya_mode == 0)
				{
					if (mode == 1)
					{
						gt_prize = (short)gatya_item_generate(app, 0, 0, app.generate_data);
						item_chk(app, 536, 0);
						analytics_send_idx(app, KEY_DIR_11, 1L);
					}
					else
					{
						gt_prize = (short)gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
						// During a gatya event the single draw is not charged, and the save block
						// below is skipped as well.
						if (app.gatya_event_flg == 0)
						{
							sint_add(app, app.kakin_hensu, 0, gatya_price_tbl[app.selOpt] * -1);
							analytics_send_idx(app, KEY_DIR_13, 1L);
						}
					}
					if (app.kakin_gatya_flg == 1)
					{
						draw_2d_req(app, 5163 + gt_prize, 480 + screen_ofx, 320 + screen_ofy);
					}
					else
					{
						draw_2d_req(app, 5163 + gt_prize + 1, 480 + screen_ofx, 320 + screen_ofy);
					}
					if (app.generate_data[2] == 1)
					{
						ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] });
					}
					else if (app.generate_data[2] == 2)
					{
						ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6] });
					}
					else if (app.generate_data[2] == 3)
					{
						ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8] });
					}
					else
					{
						ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10] });
					}
				}
				else
				{
					// In this mode only a mode other than 1 generates a result, always at rank 1,
					// and it is charged gatya_price_tbl[3].
					if (mode != 1)
					{
						gt_prize = (short)gatya_item_generate(app, 0, 1, app.generate_data);
						if (app.gatya_event_flg == 0)
						{
							sint_add(app, app.kakin_hensu, 0, gatya_price_tbl[3] * -1);
							analytics_send_idx(app, KEY_DIR_15, 1L);
						}
					}
					if (app.kakin_gatya_flg == 1)
					{
						draw_2d_req(app, 5163 + gt_prize, 480 + screen_ofx, 320 + screen_ofy);
					}
					else
					{
						draw_2d_req(app, 5163 + gt_prize + 1, 480 + screen_ofx, 320 + screen_ofy);
					}
					// Grants each (item, count) pair that gatya_item_generate stored from index 2
					// of generate_data.
					for (int i = 0; i < app.generate_data[0]; i++)
					{
						app.item_chk_cnt = app.generate_data[3 + i * 2];
						item_chk(app, app.generate_data[2 + i * 2], 1);
					}
					ret_wep_idx = 0;
				}
				if (app.gatya_event_flg == 0)
				{
					long saveTime = now_get_game_time(app);
					app.startGameTime = currentTimeMillis();
					if (app.sys_save[4] < 3)
					{
						game_save(app, saveTime, app.sys_save[4]);
					}
					else
					{
						game_save(app, saveTime, app.sys_save[4] + 1);
					}
					game_save(app, saveTime, 3);
					data_idx_save_short(app, app.kakin_hensu, 2 * 3, 0, app.kakin_hensu.Length);
					kakin_point_update(app);
				}
			}
		}
		else
		{
			if (app.kakin_gatya_mode == 0)
			{
				if (mode == 1)
				{
					gt_prize = (short)gatya_item_generate(app, 0, 0, app.generate_data);
				}
				else
				{
					gt_prize = (short)gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
				}
			}
			else
			{
				if (mode != 1)
				{
					gt_prize = (short)gatya_item_generate(app, 0, 1, app.generate_data);
				}
			}
			ret_wep_idx = -1;
		}
		return gt_prize;
	}

	/// <summary>
	/// Sets the wind value that map_top_obj_draw applies to type 1 objects each frame. vec 0 and 2
	/// give a magnitude of 5 when scr_hensu[299] is positive, and otherwise 4 or 8 depending on
	/// scr_flg[KEY_DIR_23]. vec 0 negates the magnitude, and any other vec gives 0. Example: vec 0
	/// with scr_hensu[299] = 2 gives -5.
	/// </summary>
	private void map_top_obj_wind_set(GameLib app, int vec)
	{
		app.map_top_obj_wind = 0;
		if (vec == 0 || vec == 2)
		{
			if (app.scr_hensu[299] <= 0)
			{
				if (app.scr_flg[KEY_DIR_23] == 0)
				{
					app.map_top_obj_wind = 4;
				}
				else
				{
					app.map_top_obj_wind = 8;
				}
			}
			else
			{
				app.map_top_obj_wind = 5;
			}
			if (vec == 0)
			{
				app.map_top_obj_wind *= -1;
			}
		}
	}

	/// <summary>
	/// Returns 1 when the point lies inside any row of world_snow_area_tbl, read as (x0, y0, x1,
	/// y1) with the left and top edges inclusive and the right and bottom edges exclusive, and 0
	/// otherwise. Example: (100, 10) is outside (0, 0, 100, 50).
	/// </summary>
	private int snow_area_chk(GameLib app, int x, int y)
	{
		int i;
		int j;
		int Ret = 0;
		for (j = world_snow_area_tbl.GetLength(0), i = 0; i < j; i++)
		{
			if (x >= world_snow_area_tbl[i, 0] && x < world_snow_area_tbl[i, 2] && y >= world_snow_area_tbl[i, 1] && y < world_snow_area_tbl[i, 3])
			{
				Ret = 1;
				break;
			}
		}
		return Ret;
	}

	/// <summary>
	/// Returns the index of the first scr_stop rectangle that contains the point, or 0 when none
	/// does, so a miss and a hit on rectangle 0 return the same value.
	/// </summary>
	private int map_stop_area_chk(GameLib app, int x, int y)
	{
		int i;
		int Ret = 0;
		for (i = 0; i < app.scr_stop_cnt; i++)
		{
			if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3])
			{
				Ret = i;
				break;
			}
		}
		return Ret;
	}

	/// <summary>
	/// Marks all 400 slots free (use and ptn set to -1) and resets the spawn counters. The per-slot
	/// speed, time, alpha and work values are filled in by map_top_obj_make.
	/// </summary>
	private void map_top_obj_init(GameLib app)
	{
		app.map_top_obj_on = 0;
		app.map_top_obj_make_time = 0;
		app.map_top_obj_make_time_max = 0;
		app.map_top_obj_type = 0;
		app.map_top_obj_mode = 0;
		app.map_top_obj_sub_time = 0;
		for (int i = 0; i < 400; i++)
		{
			app.map_top_obj_use[i] = -1;
			app.map_top_obj_x[i] = 0;
			app.map_top_obj_y[i] = 0;
			app.map_top_obj_ptn[i] = -1;
		}
		map_top_obj_chk(app);

	}

	/// <summary>
	/// Takes the first slot whose use is -1 and fills it, starting alpha at 100 and the timer at 0.
	/// Returns the slot index, or -1 when all 400 slots are taken. Positions and speeds are
	/// expected in units of 65535 per pixel.
	/// </summary>
	private int map_top_obj_make(GameLib app, int type, int x, int y, int ptn, int spdx, int spdy)
	{
		int i;
		for (i = 0; i < 400; i++)
		{
			if (app.map_top_obj_use[i] == -1)
			{
				break;
			}
		}
		if (i < 400)
		{
			app.map_top_obj_use[i] = (sbyte)type;
			app.map_top_obj_x[i] = x;
			app.map_top_obj_y[i] = y;
			app.map_top_obj_ptn[i] = ptn;
			app.map_top_obj_spdx[i] = spdx;
			app.map_top_obj_spdy[i] = spdy;
			app.map_top_obj_time[i] = 0;
			app.map_top_obj_alpha[i] = 100;
			app.map_top_obj_work[i] = 0;
			return i;
		}
		return -1;
	}

	/// <summary>
	/// When scr_hensu[299] is 0 or less, objects are on with type 0. Otherwise row scr_hensu[299] -
	/// 1 of top_obj_make_area_tbl holds the type at element 0, followed by the stop-area indices
	/// where spawning is allowed. Example: with row {2, 3, 5}, the player in area 5 gives on with
	/// type 2; area 4 gives off and leaves the type unchanged.
	/// </summary>
	private void map_top_obj_chk(GameLib app)
	{
		int i;
		int map_stop_area;
		sbyte skflg = 0;
		if (app.scr_hensu[299] <= 0)
		{
			app.map_top_obj_on = 1;
			app.map_top_obj_type = 0;
			return;
		}
		map_stop_area = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		for (i = 1; i < top_obj_make_area_tbl[app.scr_hensu[299] - 1].Length; i++)
		{
			if (top_obj_make_area_tbl[app.scr_hensu[299] - 1][i] == map_stop_area)
			{
				skflg = 1;
				app.map_top_obj_type = top_obj_make_area_tbl[app.scr_hensu[299] - 1][0];
				break;
			}
		}
		app.map_top_obj_on = skflg;
	}

	private void map_top_obj_draw(GameLib app)
	{
		int i;
		int j;
		int px = 0;
		int py = 0;
		int ptn = 0;
		int pattern = -1;
		// ±32767 in position units is about half a pixel of jitter, picked per frame for type 1
		// objects.
		int[] wind = new int[] { -32767, 0, 32767 };
		int windx = 0;
		int ptn_number;
		int iro;
		int ctr;
		int wk1;
		int wk2;
		int[] w = new int[3];
		if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
		{
			// Spawning and mode changes happen only while rireki_disp_flg is 0. Objects that are
			// already alive are still moved and drawn below.
			if (app.rireki_disp_flg == 0)
			{
				app.map_top_obj_make_time++;
				if (app.map_top_obj_type == 0 || app.map_top_obj_type == 3)
				{
					// Every 600 ticks one type 0 object spawns from one of 8 rows of
					// top_obj_make_tbl (srnd & 7), with pattern set to column 1 plus srnd(app) %
					// 3. For type 3 the same tick may start mode 1 instead; once mode is not 0,
					// type 3 stops spawning these objects.
					if (app.map_top_obj_make_time % 600 == 0 && app.scr_flg[182] == 0)
					{
						if (app.map_top_obj_type == 3 && app.map_top_obj_mode == 0 && srnd(app) % 100 < KEY_DIR_16 && !Scr_lock_chk(app) && app.scr_msg_wait == 0)
						{
							app.map_top_obj_mode = 1;
						}
						if (app.map_top_obj_type == 0 || app.map_top_obj_mode == 0)
						{
							ptn = srnd(app) & 0x00000007;
							pattern = top_obj_make_tbl[ptn, 1] + srnd(app) % 3;
							// When zoomed, or when zoom_normal_flg is set, the spawn point is
							// shifted by half the screen width and uses twice the table offset.
							if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
							{
								px = app.scr_x - screen_width / 2 + top_obj_make_tbl[ptn, 0] * 2 + srnd(app) % KEY_ALL_WORK_IDX - 60;
								py = app.scr_y - (640 / 2) - get_ptn_height(app, pattern) * 2;
							}
							else
							{
								px = app.scr_x + top_obj_make_tbl[ptn, 0] + srnd(app) % KEY_ALL_WORK_IDX - 60;
								py = app.scr_y - get_ptn_height(app, pattern) * 2;
							}
							map_top_obj_make(app, 0, px * 65535, py * 65535, pattern, top_obj_make_tbl[ptn, 2], top_obj_make_tbl[ptn, 3]);
						}
					}
					// Mode sequence for type 3: mode 1 lasts 10 ticks, then mode 2 runs until a
					// lock or message wait, or a random check every 300 ticks, moves it to mode 3.
					// Mode 3 lasts KEY_DIR_6 ticks and then returns to 0. map_top_obj_draw2 fades
					// its overlay to match.
					if (app.map_top_obj_type == 3 && app.map_top_obj_mode >= 1)
					{
						if (app.map_top_obj_mode == 3)
						{
							app.map_top_obj_sub_time++;
							if (app.map_top_obj_sub_time >= KEY_DIR_6)
							{
								app.map_top_obj_mode = 0;
								app.map_top_obj_sub_time = 0;
							}
						}
						else if (app.map_top_obj_mode == 1)
						{
							app.map_top_obj_sub_time++;
							if (app.map_top_obj_sub_time >= 10)
							{
								app.map_top_obj_mode = 2;
								app.map_top_obj_sub_time = 0;
							}
						}
						else if (app.map_top_obj_mode == 2)
						{
							if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
							{
								app.map_top_obj_mode = 3;
								app.map_top_obj_sub_time = 0;
							}
							else if (app.map_top_obj_make_time % 300 == 0 && srnd(app) % 100 < KEY_DIR_26)
							{
								app.map_top_obj_mode = 3;
								app.map_top_obj_sub_time = 0;
							}
							// Every 5 ticks in mode 2, a row of KEY_DIR_10 type 3 objects is
							// spawned across one and a half screen widths. Their ptn is -1, so
							// they move but are never drawn.
							if (app.map_top_obj_make_time % 5 == 0)
							{
								pattern = app.map_top_obj_make_time % 10;
								ctr = KEY_DIR_10;
								for (i = 0; i < ctr; i++)
								{
									px = -screen_ofx - screen_width / 2 + (screen_width + screen_width / 2) / ctr * i + srnd(app) % KEY_DIR_6 - 10 - (screen_width + screen_width / 2) / ctr / 10 * pattern;
									py = -screen_ofy - KEY_DIR_ANA_ALL + srnd(app) % KEY_DIR_16;
									ptn = map_top_obj_make(app, 3, px * 65535, py * 65535, -1, (KEY_DIR_6 - (srnd(app) % KEY_DIR_6 - 10)) * 65535, (KEY_DIR_26 - (srnd(app) % KEY_DIR_6 - 10)) * 65535);
									if (ptn >= 0)
									{
										app.map_top_obj_work[ptn] = 330;
									}
								}
							}
						}
					}
				}
				else if (app.map_top_obj_type == 2 && app.map_top_obj_make_time % 600 == 0)
				{
					// Type 2 uses rows 8 to 15 of the table. A random value from 0 to 7 is packed
					// above the pattern by shifting left by KEY_DIR_10, and it is read back as
					// ptn_number when drawing; the mask 0x00ffffff recovers the pattern.
					ptn = (srnd(app) & 0x00000007) + 8;
					pattern = top_obj_make_tbl[ptn, 1] | ((srnd(app) & 0x00000007) << KEY_DIR_10);
					if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
					{
						px = app.scr_x - screen_width / 2 + top_obj_make_tbl[ptn, 0] * 2 + srnd(app) % KEY_ALL_WORK_IDX - 60;
						py = app.scr_y - (640 / 2) - get_ptn_height(app, pattern & 0x00ffffff);
					}
					else
					{
						px = app.scr_x + top_obj_make_tbl[ptn, 0] + srnd(app) % KEY_ALL_WORK_IDX - 60;
						py = app.scr_y - get_ptn_height(app, pattern & 0x00ffffff);
					}
					map_top_obj_make(app, 2, px * 65535, py * 65535, pattern, top_obj_make_tbl[ptn, 2], top_obj_make_tbl[ptn, 3]);
				}
			}
			// Wind is converted to position units once per frame.
			windx = app.map_top_obj_wind * 65535;
			clip_enable_flg = false;
			for (i = 0; i < 400; i++)
			{
				if (app.map_top_obj_use[i] >= 0)
				{
					// Type 0 and type 2 positions are world coordinates, drawn relative to scr_x
					// and scr_y. Type 0 fades by 10 per frame while map_top_obj_mode is 1 or more,
					// so a full alpha of 100 reaches 0 in 10 frames and the object is freed.
					if (app.map_top_obj_use[i] == 0)
					{
						app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
						app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
						px = app.map_top_obj_x[i] / 65535 - app.scr_x;
						py = app.map_top_obj_y[i] / 65535 - app.scr_y;
						if (app.map_top_obj_mode >= 1)
						{
							app.map_top_obj_alpha[i] -= 10;
							if (app.map_top_obj_alpha[i] <= 0)
							{
								app.map_top_obj_alpha[i] = 0;
							}
						}
					}
					else if (app.map_top_obj_use[i] == 1)
					{
						// Type 1 positions are screen coordinates. Wind is added only while the
						// object is within the horizontal screen range. When wind is nonzero, an
						// object up to 10 pixels past either edge wraps to the opposite edge.
						if (app.rireki_disp_flg == 0)
						{
							app.map_top_obj_x[i] += wind[srnd(app) % 3];
							app.map_top_obj_y[i] += ((srnd(app) % 3) * 65535) + app.map_top_obj_spdy[i];
							if (app.map_top_obj_x[i] / 65535 >= -screen_ofx && app.map_top_obj_x[i] / 65535 < 960 + screen_ofx)
							{
								app.map_top_obj_x[i] += windx;
							}
						}
						px = app.map_top_obj_x[i] / 65535;
						py = app.map_top_obj_y[i] / 65535;
						if (app.map_top_obj_wind != 0)
						{
							if (app.map_top_obj_x[i] / 65535 >= 960 + screen_ofx && app.map_top_obj_x[i] / 65535 < 960 + screen_ofx + 10)
							{
								app.map_top_obj_x[i] = -screen_ofx * 65535;
							}
							else if (app.map_top_obj_x[i] / 65535 < -screen_ofx && app.map_top_obj_x[i] / 65535 > -screen_ofx - 10)
							{
								app.map_top_obj_x[i] = (960 + screen_ofx - 1) * 65535;
							}
						}
					}
					else if (app.map_top_obj_use[i] == 2)
					{
						if (app.rireki_disp_flg == 0)
						{
							app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
							app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
						}
						px = app.map_top_obj_x[i] / 65535 - app.scr_x;
						py = app.map_top_obj_y[i] / 65535 - app.scr_y;
					}
					else if (app.map_top_obj_use[i] == 3)
					{
						app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
						app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
						px = app.map_top_obj_x[i] / 65535;
						py = app.map_top_obj_y[i] / 65535;
					}
					if (app.rireki_disp_flg == 0)
					{
						app.map_top_obj_time[i]++;
					}
					// Frees type 3 objects past the bottom or right edge, and any object below one
					// and a half screen heights or fully faded.
					if ((app.map_top_obj_use[i] == 3 && (py >= (640 + screen_ofy) || px >= (960 + screen_ofx)))
						|| (py >= (screen_height + screen_height / 2) || app.map_top_obj_alpha[i] == 0))
					{
						app.map_top_obj_use[i] = -1;
					}
					else if (app.map_top_obj_ptn[i] >= 0)
					{
						if (app.map_top_obj_use[i] == 2)
						{
							ptn_number = (app.map_top_obj_ptn[i] >> KEY_DIR_10) & 0x000000ff;
							pattern = app.map_top_obj_ptn[i] & 0x00ffffff;
							// Each of the three channels follows a triangle wave from column 0 to
							// column 1 and back over the period in column 2. Example: (80, 100,
							// 40) at time 10 gives 80 + 20 * 10 / 20 = 90. w[2] and w[1] are used
							// as percent scales for width and height, and the sprite is centred by
							// subtracting half its scaled size.
							for (j = 0; j < 3; j++)
							{
								wk1 = app.map_top_obj_time[i] % kumo2_ctrl_tbl[ptn_number, j, 2];
								wk2 = kumo2_ctrl_tbl[ptn_number, j, 2];
								if (wk1 < wk2 / 2)
								{
									w[j] = kumo2_ctrl_tbl[ptn_number, j, 0] + (kumo2_ctrl_tbl[ptn_number, j, 1] - kumo2_ctrl_tbl[ptn_number, j, 0]) * wk1 / (wk2 / 2);
								}
								else
								{
									wk1 -= wk2 / 2;
									w[j] = kumo2_ctrl_tbl[ptn_number, j, 1] + (kumo2_ctrl_tbl[ptn_number, j, 0] - kumo2_ctrl_tbl[ptn_number, j, 1]) * wk1 / (wk2 / 2);
								}
							}
							j = app.all_idx[pattern];
							ptn = pattern * 4;
							// The tint is taken from kumo2_col_tbl by scr_hensu[299] - 1.
							iro = kumo2_col_tbl[app.scr_hensu[299] - 1];
							SprReqSubRGB(shared_data.all_img[j], px - app.all_ptn[ptn + 2] * w[2] / 100 / 2, py - app.all_ptn[ptn + 3] * w[1] / 100 / 2, app.all_ptn[ptn], app.all_ptn[ptn + 1], app.all_ptn[ptn + 2], app.all_ptn[ptn + 3], 0, 0, (float)w[2] / 100, (float)w[1] / 100, 0, 0, 0, w[0], iro);
						}
						else if (app.map_top_obj_use[i] == 0)
						{
							draw_ptn_sub2(app, app.map_top_obj_ptn[i], px, py, 200, 200, 0, app.map_top_obj_alpha[i], 100, 0, 0, 0, 0, 0, 0);
						}
						else
						{
							draw_ptn(app, app.map_top_obj_ptn[i], px, py);
						}
					}
				}
			}
			// Clipping is turned off for the whole object loop and turned back on here.
			clip_enable_flg = true;
		}

	}

	/// <summary>
	/// Draws the full-screen fill that goes with map_top_obj_mode. Mode 1 rises with sub_time: at
	/// sub_time 8, i = 4 gives 40 * 255 / 100 = 102 before the shift. Mode 3 holds its starting
	/// value for 10 ticks, then falls; at sub_time 14, i = 2 gives 30 * 255 / 100 = 76. Mode 2 uses
	/// the fixed 0x7f000000.
	/// </summary>
	private void map_top_obj_draw2(GameLib app)
	{
		int i;
		if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
		{
			if (app.map_top_obj_mode == 1)
			{
				i = app.map_top_obj_sub_time / 2;
				fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, ((i * 10) * 255 / 100) << KEY_DIR_10, 0, 1);
			}
			else if (app.map_top_obj_mode == 3)
			{
				i = 0;
				if (app.map_top_obj_sub_time >= 10)
				{
					i = (app.map_top_obj_sub_time - 10) / 2;
				}
				fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, (((5 - i) * 10) * 255 / 100) << KEY_DIR_10, 0, 1);
			}
			else if (app.map_top_obj_mode == 2)
			{
				fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0x7f000000, 0, 1);
			}
			clip_enable_flg = true;
		}
	}

	/// <summary>
	/// Moves every live type 0 object by a pixel offset converted to position units. This runs only
	/// when scr_hensu[299] is 0 or less, which is the case where map_top_obj_chk always spawns type
	/// 0.
	/// </summary>
	private void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
	{
		if (app.scr_hensu[299] <= 0 && app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
		{
			for (int i = 0; i < 400; i++)
			{
				if (app.map_top_obj_use[i] >= 0 && app.map_top_obj_use[i] == 0)
				{
					app.map_top_obj_x[i] += ofx * 65535;
					app.map_top_obj_y[i] += ofy * 65535;
				}
			}
		}
	}
}
