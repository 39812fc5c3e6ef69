/*
 * Provides part of gameSystem: page and cursor arithmetic for paged menus, one input step of a
 * five-entry menu, one-time allocation of the inner arrays of GameLib's jagged-array fields, sound
 * volume updates, pattern and window-frame drawing, the overlay buttons and prompts drawn by
 * cock_waku_draw, and conversion of numbers to strings of large digit glyphs. Most methods read
 * and write fields of the GameLib passed in and of shared_data, while the two paging helpers
 * change only the caller's start and cursor through ref. The inner arrays exist only after
 * app_mem_init has filled each outer slot. draw_ptn2 wraps draw_ptn by clearing two scaling flags
 * around the call and restoring them afterwards.
 */
using Slb;
using System.Text;
using UnityEngine;
public partial class gameSystem
	{
		/// <summary>
		/// Moves back one page, wrapping from the first page to the last. Example: menu_max 23,
		/// menu_show_max 10, start 0, cursor 3 gives start 20, cursor 23, then clamped to 22. With
		/// menu_max 20 and cursor 5, start would be 20, so it becomes 10 and the cursor becomes 15.
		/// </summary>
		private void menu_page_up(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max)
		{
			if (menu_start - menu_show_max < 0)
			{
				menu_start = menu_max / menu_show_max * menu_show_max;
				// When menu_max is an exact multiple of the page size, the computed start would be
				// one past the last item, so it is pulled back one full page.
				if (menu_start == menu_max)
				{
					menu_start = menu_max - menu_show_max;
					menu_csr = menu_csr + (menu_max - menu_show_max) / menu_show_max * menu_show_max;
				}
				else
				{
					menu_csr = menu_csr + menu_max / menu_show_max * menu_show_max;
				}
				// A partial last page may not contain the shifted cursor row, so the cursor is
				// clamped to the last item.
				if (menu_csr >= menu_max)
				{
					menu_csr = menu_max - 1;
				}
			}
			else
			{
				// The cursor moves by one page, so it stays on the same row within the page.
				menu_start = menu_start - menu_show_max;
				menu_csr = menu_csr - menu_show_max;
			}
		}
		/// <summary>
		/// Moves forward one page, wrapping from the last page to the first. The modulo keeps the
		/// cursor's offset within the page, so cursor 23 with page size 10 becomes 3.
		/// </summary>
		private void menu_page_down(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max, int menu_xlen)
		{
			if (menu_start + menu_show_max >= menu_max)
			{
				menu_start = 0;
				menu_csr %= menu_show_max;
			}
			else
			{
				menu_start = menu_start + menu_show_max;
				menu_csr = menu_csr + menu_show_max;
				if (menu_csr >= menu_max)
				{
					// Clamps to the first column of the last row: menu_max 23 with menu_xlen 2
					// gives 22, and with menu_xlen 3 gives 21.
					menu_csr = (menu_max - 1) / menu_xlen * menu_xlen;
				}
			}
		}
		/// <summary>
		/// Fills the background only when bcol is not -1. Input is read only when no dialog is
		/// open, max is positive and no horizontal slide is running (menu_pos_spd_x is 0). Returns
		/// the confirmed cursor index, or -1 when nothing was confirmed this call.
		/// </summary>
		private int menu_proc(gameSystem.GameLib app, string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg)
		{
			int touched = 0;
			int result = -1;
			if (bcol != -1)
			{
				this.__setColor(app, bcol);
				this._fillRect(x, y, sizex, sizey);
			}
			if (app.dialogFlg == 0 && max > 0 && app.menu_pos_spd_x == 0)
			{
				// For a newly triggered bit in mask 3932160, with no joyCnt bit of mask 1225 held,
				// get_sc_key_idx minus 4 plus menu_idx_start picks an entry. Picking a new entry
				// moves the cursor with sound 22. Picking the entry already under the cursor
				// counts as a confirm through touched.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 3932160L) != 0L)
				{
					int csr = app.menu_idx_start + this.get_sc_key_idx(app.joyTrg & 3932160L) - 4;
					if (app.menu_csr != csr)
					{
						app.menu_csr = csr;
						this.snd_req_sub(app, 22, 1);
					}
					else
					{
						touched = 1;
					}
				}
				if ((app.joyTrg & 1024L) != 0L || touched != 0)
				{
					this.snd_req_sub(app, 23, 1);
					result = app.menu_csr;
				}
				else if ((app.joyCnt & 128L) != 0L || (app.joyTrg & 4096L) != 0L)
				{
					this.snd_req_sub(app, 22, 1);
					// At entry 0, menu_flick_set wraps the cursor to entry 4. Otherwise a slide
					// starts with speed 1 and its offset reset to 0. The next branch mirrors this,
					// wrapping from entry 4 to entry 0 and using speed -1.
					if (app.menu_csr == 0)
					{
						this.menu_flick_set(app, 4, app.menu_csr, 1, 1);
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
					}
				}
				else if ((app.joyCnt & 64L) != 0L || (app.joyTrg & 8192L) != 0L)
				{
					this.snd_req_sub(app, 22, 1);
					if (app.menu_csr == 4)
					{
						this.menu_flick_set(app, 0, app.menu_csr, 1, 1);
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Each outer array on app must already exist, with at least as many slots as its loop
		/// counts, such as 256 for the map tables and 4000 for req_dam_tbl. Calling this again
		/// swaps every inner array for a fresh zero-filled one, so earlier contents are lost.
		/// </summary>
		private void app_mem_init(gameSystem.GameLib app)
		{
			for (int i = 0; i < 256; i++)
			{
				app.map_emy_data[i] = new sbyte[256];
				app.map_ex_data[i] = new short[256];
				app.map_ex2_data[i] = new short[256];
				app.map_ex_data_hit[i] = new short[256];
			}
			for (int j = 0; j < 50; j++)
			{
				app.scr_stop[j] = new short[4];
			}
			for (int k = 0; k < 102; k++)
			{
				app.map_worp[k] = new sbyte[11];
			}
			for (int l = 0; l < 5; l++)
			{
				app.sav_tmp_dat[l] = new short[121];
				app.sav_tmp_dat_name[l] = new string[6];
			}
			for (int m = 0; m < 4; m++)
			{
				app.map_item_max_keep_tbl[m] = new sbyte[2];
				app.lvup_cnt[m] = new sbyte[4];
				app.lvup_ani[m] = new sbyte[4];
			}
			for (int n = 0; n < 6; n++)
			{
				app.map_mon_put_dat[n] = new short[2];
			}
			for (int i = 0; i < 3; i++)
			{
				app.map_mon_pat_tbl[i] = new short[6];
			}
			for (int i = 0; i < 4; i++)
			{
				app.monster_dat_tbl[i] = new int[22];
				app.btl_mon_ev_cnt[i] = new sbyte[20];
				app.steal_end_chk[i] = new bool[3];
				app.btl_mon_ev_chk[i] = new bool[20];
				app.btl_emy_skill[i] = new short[5];
			}
			for (int i = 0; i < 300; i++)
			{
				app._tex_size[i] = new short[2];
			}
			for (int i = 0; i < 4; i++)
			{
				app.btl_get_skill[i] = new short[30];
			}
			for (int i = 0; i < 10; i++)
			{
				app.draw_2d_req_efe_tbl[i] = new int[4];
			}
			// Each of the 4000 iterations creates eight arrays: one for req_dam_tbl, one for
			// btl_dam_moji and six inner sbyte[3] arrays, which is 32000 arrays in total.
			for (int i = 0; i < 4000; i++)
			{
				app.req_dam_tbl[i] = new short[9];
				app.btl_dam_moji[i] = new sbyte[6][];
				for (int j = 0; j < 6; j++)
				{
					app.btl_dam_moji[i][j] = new sbyte[3];
				}
			}
			for (int i = 0; i < 12; i++)
			{
				app.btl_chr_stat_counter[i] = new sbyte[48];
				app.btl_stat_chk_start_cnt[i] = new sbyte[48];
				app.btl_stat_chk_max_cnt[i] = new sbyte[48];
			}
			// Creates 16 slots of 20 entries each. The fset, hset and cmd parameters are three
			// levels deep, with a single inner short[2] per entry.
			for (int i = 0; i < 16; i++)
			{
				app.move_pos_x[i] = new short[20];
				app.move_pos_y[i] = new short[20];
				app.move_spd[i] = new short[20];
				app.move_wait[i] = new short[20];
				app.move_muki[i] = new sbyte[20];
				app.move_jmp[i] = new sbyte[20];
				app.move_pyon_cnt[i] = new sbyte[20];
				app.move_flg_set[i] = new int[20];
				app.move_flg_clr[i] = new int[20];
				app.move_pyon_rot[i] = new sbyte[20];
				app.move_pru_cnt[i] = new sbyte[20];
				app.move_ptn_num[i] = new short[20];
				app.move_ang[i] = new sbyte[20];
				app.move_ang_cnt[i] = new sbyte[20];
				app.move_alpha[i] = new sbyte[20];
				app.move_alpha_time[i] = new sbyte[20];
				app.move_efe_para[i] = new sbyte[20][];
				app.move_snd_para[i] = new sbyte[20][];
				for (int j = 0; j < 20; j++)
				{
					app.move_efe_para[i][j] = new sbyte[7];
					app.move_snd_para[i][j] = new sbyte[2];
				}
				app.move_fset_para[i] = new short[20][][];
				app.move_hset_para[i] = new short[20][][];
				app.move_cmd_para[i] = new short[20][][];
				for (int j = 0; j < 20; j++)
				{
					app.move_fset_para[i][j] = new short[1][];
					app.move_hset_para[i][j] = new short[1][];
					app.move_cmd_para[i][j] = new short[1][];
					for (int k = 0; k < 1; k++)
					{
						app.move_fset_para[i][j][k] = new short[2];
						app.move_hset_para[i][j][k] = new short[2];
						app.move_cmd_para[i][j][k] = new short[2];
					}
				}
				app.move_pyon_rot_frame[i] = new sbyte[20];
				app.move_draw_ofx[i] = new sbyte[20];
				app.move_draw_ofy[i] = new sbyte[20];
				app.move_blend_add[i] = new sbyte[20];
				app.move_blend_add_cnt[i] = new sbyte[20];
				app.move_blend_add_time[i] = new sbyte[20];
				app.move_pos_z[i] = new int[20];
				app.move_zspd[i] = new int[20];
			}
			// The wk_ arrays match the shape of one slot of the move_* parameter arrays.
			for (int i = 0; i < 20; i++)
			{
				app.wk_move_efe_para[i] = new sbyte[7];
				app.wk_move_snd_para[i] = new sbyte[2];
				app.wk_move_fset_para[i] = new short[1][];
				app.wk_move_hset_para[i] = new short[1][];
				app.wk_move_cmd_para[i] = new short[1][];
				for (int j = 0; j < 1; j++)
				{
					app.wk_move_fset_para[i][j] = new short[2];
					app.wk_move_hset_para[i][j] = new short[2];
					app.wk_move_cmd_para[i][j] = new short[2];
				}
			}
			for (int i = 0; i < 120; i++)
			{
				app.worp_para[i] = new int[4];
			}
			for (int i = 0; i < 4; i++)
			{
				app.uin_posi[i] = new short[4];
			}
			for (int i = 0; i < 30; i++)
			{
				app.top_msg_tbl[i] = new short[9];
			}
			for (int i = 0; i < 11; i++)
			{
				// cock_waku_draw reads key_disp_ofs[0].ofsX and ofsY, so entry 0 has to be created
				// here first.
				this.shared_data.key_disp_ofs[i] = new gameSystem.KeyOfs();
			}
			this.effect_work_init();
		}
		/// <summary>
		/// The body is empty, so calling it releases nothing, and every array stays referenced from
		/// app.
		/// </summary>
		private void app_mem_free(gameSystem.GameLib app)
		{
		}
		private void snd_vol_chg(gameSystem.GameLib app)
		{
			// Each setting is divided by 100, so a stored 80 is passed on as 0.8. sys_save[2],
			// [26] and [27] are always sent together.
			this.shared_data.sound_main_vol = (float)app.sys_save[2] / 100f;
			SndDrv.vol_set(this.shared_data.sound_main_vol, (float)app.sys_save[26] / 100f, (float)app.sys_save[27] / 100f);
		}
		/// <summary>
		/// Changes one volume slot only, and the other two are passed to SndDrv.vol_set as -1. idx
		/// outside 0 to 2 throws IndexOutOfRangeException. Setting slot 0 to 0 also calls
		/// SndDrv.se_stop(0).
		/// </summary>
		private void snd_vol_chg_idx(int idx, float vol)
		{
			float[] vol_data = new float[]
			{
				-1f,
				-1f,
				-1f
			};
			vol_data[idx] = vol / 100f;
			SndDrv.vol_set(vol_data[0], vol_data[1], vol_data[2]);
			if (vol == 0f && idx == 0)
			{
				SndDrv.se_stop(0);
			}
		}
		private void draw_ptn2(gameSystem.GameLib app, int ptn, int x, int y)
		{
			// Saves the two scaling flags, clears them for the duration of draw_ptn, then puts the
			// saved values back, so a caller's flag settings survive the call.
			int cut_flg = this.draw_cut_bai_flg;
			int pos_flg = this.draw_pos_bai_flg;
			this.draw_cut_bai_flg = 0;
			this.draw_pos_bai_flg = 0;
			this.draw_ptn(app, ptn, x, y);
			this.draw_cut_bai_flg = cut_flg;
			this.draw_pos_bai_flg = pos_flg;
		}
		private void draw_ptn_center2(gameSystem.GameLib app, int ptn, int x, int y)
		{
			// all_ptn holds four entries per pattern. Half of the low 16 bits of the third entry
			// is subtracted from x, so a value of 100 drawn at x 480 starts at 430.
			int ptn_idx = ptn * 4;
			x -= ((int)app.all_ptn[ptn_idx + 2] & 65535) / 2;
			this.draw_ptn2(app, ptn, x, y);
		}
		private void window_draw3(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode)
		{
			int par = 100;
			int ptn_ofs = 0;
			if ((mode & 1048576) != 0)
			{
				// Bit 1048576 alternates par between 50 and 100 every two sysTim ticks. Bit 32768
				// is checked afterwards, so it overrides both cases with 30.
				par = 50 + (app.sysTim / 2 & 1) * 50;
			}
			else if ((mode & 16384) != 0)
			{
				par = this.icade_col_par_get();
			}
			if ((mode & 32768) != 0)
			{
				par = 30;
			}
			// Nothing is drawn unless one of the bits in 6240 is set. Bit 2048 skips the centre
			// piece and bit 4096 skips the edges and corners.
			if ((mode & 6240) != 0)
			{
				// The centre scale is a percentage based on 52 px. With wh 114: (114 - 10) / 52 =
				// 2.0, giving 200. The extra 0.009 keeps a float such as 1.99999 from truncating
				// to 199.
				float scale_w = (float)(wh - 10) / 52f;
				float scale_h = (float)(ht - 10) / 52f;
				int ofs_w = (int)(((double)scale_w + 0.009) * 100.0);
				int ofs_h = (int)(((double)scale_h + 0.009) * 100.0);
				int ptn = 29;
				if ((mode & 64) != 0)
				{
					// Bit 64 shifts every edge and corner pattern down by 9 and uses pattern 20
					// for the centre. Having both bits of 20480 set also uses pattern 20.
					ptn_ofs = 9;
					ptn = 20;
				}
				else if ((mode & 20480) == 20480)
				{
					ptn = 20;
				}
				if ((mode & 2048) == 0)
				{
					this.draw_ptn_sub2(app, ptn, x + 5, y + 5, ofs_w, ofs_h, 0, 100, par, 0, 0, 0, 0, 0, 0);
				}
				if ((mode & 4096) == 0)
				{
					// Edges are stretched over the space between two 28 px corners using a 4 px
					// base. With wh 114: (114 - 56) / 4 = 14.5, giving 1450.
					scale_w = (float)(wh - 56) / 4f;
					ofs_w = (int)(((double)scale_w + 0.009) * 100.0);
					this.draw_ptn_sub2(app, 22 - ptn_ofs, x + 28, y, ofs_w, 100, 0, 100, par, 0, 0, 0, 0, 0, 0);
					this.draw_ptn_sub2(app, 27 - ptn_ofs, x + 28, y + ht - 28, ofs_w, 100, 0, 100, par, 0, 0, 0, 0, 0, 0);
					scale_h = (float)(ht - 56) / 4f;
					ofs_h = (int)(((double)scale_h + 0.009) * 100.0);
					this.draw_ptn_sub2(app, 24 - ptn_ofs, x, y + 28, 100, ofs_h, 0, 100, par, 0, 0, 0, 0, 0, 0);
					this.draw_ptn_sub2(app, 25 - ptn_ofs, x + wh - 28, y + 28, 100, ofs_h, 0, 100, par, 0, 0, 0, 0, 0, 0);
					this.draw_ptn_sub2(app, 21 - ptn_ofs, x, y, 100, 100, 0, 100, par, 0, 0, 0, 0, 0, 0);
					this.draw_ptn_sub2(app, 23 - ptn_ofs, x + wh - 28, y, 100, 100, 0, 100, par, 0, 0, 0, 0, 0, 0);
					this.draw_ptn_sub2(app, 26 - ptn_ofs, x, y + ht - 28, 100, 100, 0, 100, par, 0, 0, 0, 0, 0, 0);
					this.draw_ptn_sub2(app, 28 - ptn_ofs, x + wh - 28, y + ht - 28, 100, 100, 0, 100, par, 0, 0, 0, 0, 0, 0);
				}
			}
		}
		private void cock_waku_draw(gameSystem.GameLib app, int mode)
		{
			int drawn = 0;
			int flg = 1;
			int key_draw = 1;
			int percent = 100;
			int scale = 100;
			int ofs_x = 0;
			int ofs_y = 0;
			// Because of && and || precedence, flg is cleared when efe_wait_pha is nonzero or when
			// the low 7 bits of efe_draw_flg are 11 or 12.
			if (app.efe_wait_pha != 0 || (app.efe_draw_flg != 0 && (app.efe_draw_flg & 127) == 11 || (app.efe_draw_flg & 127) == 12))
			{
				flg = 0;
			}
			else if (app.gamPha == 13 && (app.gchr_flg[app.plyIdx] & 1024) != 0)
			{
				flg = 0;
				key_draw = 0;
			}
			// Outside gamPha 13 the first part always passes. In gamPha 13 it also needs no script
			// lock, no message wait and zero airship offsets, unless scr_hensu[3] is 14 or 15 or
			// an effect wait is active.
			if ((app.gamPha != 13 || (!this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) || app.scr_hensu[3] == 14 || app.scr_hensu[3] == 15 || app.efe_wait_pha != 0) && this.shared_data.key_spr_not_draw == 0 && key_draw != 0)
			{
				// Draws the overlay only while none of the listed modal states is active. It also
				// requires either a positive syswindow_key_on_wait or a sys_window_flg with bits
				// 257 clear and either bit 16 set without bit 32 or all bits of 47 clear.
				if (app.heal_auto_pha == 0 && app.libra_mode_flg == 0 && app.map_trap_menu_flg == 0 && app.world_map_ret_flg == 0 && app.map_ask_flg == 0 && app.zenmetu_bonus_item_cnt == 0 && (this.shared_data.syswindow_key_on_wait > 0 || ((this.shared_data.sys_window_flg & 257) == 0 && ((this.shared_data.sys_window_flg & 32) == 0 && (this.shared_data.sys_window_flg & 16) != 0 || (this.shared_data.sys_window_flg & 47) == 0))))
				{
					if (app.scr_hensu[299] > 0)
					{
						// While cock_half_wait is below 40, alpha drops by 10 per call to a floor
						// of 40, and otherwise it rises by 10 per call to 100. When alpha is
						// already 100, percent keeps its starting 100.
						if (app.cock_half_wait < 40)
						{
							if (app.cock_draw_alpha > 40)
							{
								app.cock_draw_alpha -= 10;
							}
							else
							{
								app.cock_draw_alpha = 40;
							}
							percent = app.cock_draw_alpha;
						}
						else if (app.cock_draw_alpha != 100)
						{
							if (app.cock_draw_alpha < 100)
							{
								app.cock_draw_alpha += 10;
							}
							else
							{
								app.cock_draw_alpha = 100;
							}
							percent = app.cock_draw_alpha;
						}
						// Scaled by the sys_save[44] percentage: alpha 70 with a setting of 50
						// gives 35.
						percent = percent * app.sys_save[44] / 100;
						int btn_typ = this.select_btn_typ_get(app);
						if (btn_typ != 0)
						{
							int x = 746 + this.disp_size_ofs;
							int y = 468 + this.screen_ofy;
							this.select_btn_draw(app, btn_typ, x, y, percent);
						}
						if (app.sys_save[28] > 1 && app.sys_save[31] == 0)
						{
							int x = 30 + this.shared_data.key_disp_ofs[0].ofsX - this.disp_size_ofs;
							int y = 340 + this.shared_data.key_disp_ofs[0].ofsY + this.screen_ofy;
							int size = 100;
							if (app.sys_save[28] == 3)
							{
								size = 120;
							}
							int found = 0;
							if (this.shared_data.key_deg != -1)
							{
								// The two tables are parallel, and only an exact match of
								// analog_key_dir_flg picks a glyph. For example, 65 is entry 1 and
								// draws font 7. With no match, or key_deg -1, font 2 is drawn.
								long[] dir_flg_tbl = new long[]
								{
									64L,
									65L,
									1L,
									129L,
									128L,
									136L,
									8L,
									72L
								};
								int[] font_idx_tbl = new int[]
								{
									3,
									7,
									4,
									8,
									5,
									9,
									6,
									10
								};
								for (int i = 0; i < 8; i++)
								{
									if ((ulong)this.shared_data.analog_key_dir_flg == (ulong)dir_flg_tbl[i])
									{
										int idx = font_idx_tbl[i];
										this.SprReqSub(this.shared_data.sys_tex_font[idx], x, y, -1, -1, -1, -1, 0, 0, size, size, 0, -1, 0, percent, 100);
										found = 1;
										break;
									}
								}
							}
							if (found == 0)
							{
								this.SprReqSub(this.shared_data.sys_tex_font[2], x, y, -1, -1, -1, -1, 0, 0, size, size, 0, -1, 0, percent, 100);
							}
						}
						if (this.gchr_rinsetu_idx != -1)
						{
							int x = 746 + this.disp_size_ofs;
							int y = 468 + this.screen_ofy;
							this.select_btn_draw(app, 1, x, y, percent);
							int percent2 = 100;
							x = 726 + this.disp_size_ofs;
							y = 448 + this.screen_ofy;
							// The touch area is the image size plus 40 px, shifted 20 px up and
							// left (746 to 726, 468 to 448), so it extends 20 px past each side of
							// the button.
							this.sys_key_req(10, x, y, (this.get_sys_image_size(0, 0) + 40) * percent2 / 100, (this.get_sys_image_size(0, 1) + 40) * percent2 / 100, 1, 2);
						}
					}
					if (flg != 0)
					{
						int x;
						int y;
						if (app.scr_flg[15] == 0 && app.btl_jump == 0 && app.sys_save[55] != 0)
						{
							this.menu_ckpt_item_draw(app, 2, 885 + this.screen_ofx, 15 - this.screen_ofy, 3, 0, 16);
							this.icase_joy_act_req(106, 0);
						}
						if (app.sys_save[29] != 0)
						{
							x = 885 + this.screen_ofx;
							y = 285 - this.screen_ofy;
							int par = 100;
							scale = 100;
							ofs_x = 0;
							ofs_y = 0;
							// While the key_idx_flg_tbl[17] bit is held, pattern 67 is drawn at
							// 120%, and the negative offsets keep its centre fixed. A 60 px width
							// becomes 72 px, giving an ofs_x of -6.
							if ((app.joy & key_idx_flg_tbl[17]) != 0L && par == 100)
							{
								scale = 120;
								int wh = this.get_ptn_width(app, 67);
								int ht = this.get_ptn_height(app, 67);
								ofs_x = (wh - wh * scale / 100) / 2;
								ofs_y = (ht - ht * scale / 100) / 2;
							}
							this.draw_ptn_sub2(app, 67, x + ofs_x, y + ofs_y, scale, scale, 0, percent, par, 0, 0, 0, 0, 0, 0);
							this.sys_key_req(17, x - 30, y - 6, 105, 80, 1, 2);
						}
						this.trap_button_draw(app, percent);
						this.pad_chg_draw(app, percent);
						if (app.scr_hensu[299] > 0)
						{
							this.pad_chg_draw(app, percent);
						}
					}
					// Recording that the overlay block ran limits the c_menu_return suppression
					// below to frames in which it did not.
					drawn = 1;
				}
				if (app.heal_auto_pha != 0)
				{
					this.__setColor(app, 16777215);
					if (app.heal_auto_pha == 1)
					{
						// The highlighted choice is selAsk + 1 & 1, so selAsk 0 highlights 1 and
						// selAsk 1 highlights 0.
						this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[5], this.menu_sel_ans_str_tbl[5], 2, app.selAsk + 1 & 1, 19, 1);
					}
					else
					{
						this.window_draw(app, 8, 205, 944, 230, 8, 5, 100);
						this.setShadowColor(app, 0);
						// Phases 2 to 4 each print a fixed message. Any other phase prints no
						// message but still draws the window, the pattern and the key area.
						if (app.heal_auto_pha == 2)
						{
							this.drawString_sub(app, "ＨＰを回復しました。", 480, 307, 9);
						}
						else if (app.heal_auto_pha == 3)
						{
							this.drawString_sub(app, "全員のＨＰはすでに最大値です！", 480, 307, 9);
						}
						else if (app.heal_auto_pha == 4)
						{
							this.drawString_sub(app, "回復魔法を使用できるキャラクターがいません！", 480, 307, 9);
						}
						// sysTim / 4 % 5 makes pattern 204 bob 0 to 4 px, changing once every four
						// ticks.
						this.draw_ptn(app, 204, 860, 355 + app.sysTim / 4 % 5);
						// Registers key 18 over the whole screen, offset by the screen origin.
						this.sys_key_req(18, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
					}
				}
				if (app.map_trap_menu_flg != 0)
				{
					this.menu_trap_draw(app);
				}
				if (app.world_map_ret_flg == 1)
				{
					this.__setColor(app, 16777215);
					string[] ask_tbl = new string[2];
					// scr_hensu[299] equal to 1 selects the first prompt, and any other value
					// selects the second. The second line of the prompt is always empty.
					if (app.scr_hensu[299] == 1)
					{
						ask_tbl[0] = "外に出ますか？";
						ask_tbl[1] = string.Empty;
					}
					else
					{
						ask_tbl[0] = "マップ選択に戻りますか？";
						ask_tbl[1] = string.Empty;
					}
					this.sel_window_draw(app, 8, 205, ask_tbl, gameSystem.ask_str, 2, app.selAsk + 1 & 1, 19, 1);
				}
			}
			if (drawn == 0)
			{
				if (app.c_menu_return[0] == 2 || app.c_menu_return[1] == 5)
				{
					flg = 0;
				}
			}
			// Precedence groups this as no lock with no message wait, or scr_hensu[3] being
			// neither 26 nor 27, on top of flg and zero airship offsets.
			if (flg != 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0 && (!this.Scr_lock_chk(app) && app.scr_msg_wait == 0 || (app.scr_hensu[3] != 26 && app.scr_hensu[3] != 27)))
			{
				if (mode != 1)
				{
					if (app.c_menu_return[0] != 0)
					{
						// Outside gamPha 34, or with mnuFlg set, items use the right-side
						// positions. In phase 34 with no menu open, codes 3, 2 and 4 move to the
						// top left.
						if (app.gamPha != 34 || app.mnuFlg != 0)
						{
							if (app.c_menu_return[0] == 3)
							{
								this.menu_ckpt_item_draw(app, 0, 872, 546, 2, 0, 8);
							}
							else if (app.c_menu_return[0] == 2 && this.twitter_req_stat == 0)
							{
								this.menu_ckpt_item_draw(app, 1, 885 + this.screen_ofx, 375 - this.screen_ofy, 2, 0, 8);
							}
							else if (app.c_menu_return[0] == 4)
							{
								this.menu_ckpt_item_draw(app, 0, 872, 546, 0, 0, 8);
							}
							else if (app.c_menu_return[0] == 9)
							{
								this.menu_ckpt_item_draw(app, 3, 872, 546, 2, 0, 8);
							}
							else if (app.c_menu_return[0] == 17)
							{
								// double_touch_init runs only until double_touch_chk_flg becomes
								// true, so the later frames of code 17 just redraw the hint text.
								if (!this.double_touch_chk_flg)
								{
									this.double_touch_init(true);
								}
								this.__setColor(app, 16777215);
								this._drawString("ダブルタップでスキップ", 670, 6);
							}
						}
						else if (app.c_menu_return[0] == 3)
						{
							this.menu_ckpt_item_draw(app, 0, 14 - this.disp_size_ofs, 6 - this.screen_ofy, 0, 0, 8);
						}
						else if (app.c_menu_return[0] == 2)
						{
							this.menu_ckpt_item_draw(app, 1, 10 - this.screen_ofx, 4 - this.screen_ofy, 0, 0, 8);
						}
						else if (app.c_menu_return[0] == 4)
						{
							this.menu_ckpt_item_draw(app, 0, 14 - this.disp_size_ofs, 6 - this.screen_ofy, 0, 0, 8);
						}
					}
					if (app.c_menu_return[1] != 0)
					{
						if (app.c_menu_return[1] == 5)
						{
							if (app.sys_save[56] != 0)
							{
								this.menu_ckpt_item_draw(app, 35, 885 + this.screen_ofx, 105 - this.screen_ofy, 3, 0, 9);
								this.icase_joy_act_req(105, 0);
							}
						}
						else if (app.c_menu_return[1] == 41)
						{
							this.menu_ckpt_item_draw(app, 5, 15 - this.screen_ofx, 15 - this.screen_ofy, 3, 0, 9);
						}
						else if (app.c_menu_return[1] == 6)
						{
							this.menu_ckpt_item_draw(app, 7, 685, 18, 3, 0, 9);
						}
						else if (app.c_menu_return[1] == 16)
						{
							this.menu_ckpt_item_draw(app, 0, 685, 18, 3, 0, 9);
						}
					}
				}
				else
				{
					// mode 1 draws only the code 3 item, at the bottom right offset by the screen
					// origin.
					if (app.c_menu_return[0] != 0 && app.c_menu_return[0] == 3)
					{
						this.menu_ckpt_item_draw(app, 0, 879 + this.screen_ofx, 559 + this.screen_ofy, 2, 0, 8);
					}
				}
			}
		}
		/// <summary>
		/// Digits are taken lowest first and prepended as num_str_large glyphs. zketa pads with
		/// leading zeros: data 7 with zketa 3 gives three glyphs for 007. A zketa smaller than the
		/// digit count never cuts digits. Data 0 still yields one glyph, and negative values get a
		/// full-width minus.
		/// </summary>
		private string get_str_large_num(gameSystem.GameLib app, int data, int zketa)
		{
			int neg = 0;
			StringBuilder stringBuilder = new StringBuilder();
			if (data < 0)
			{
				neg = 1;
				data *= -1;
			}
			do
			{
				int digit = data % 10;
				data /= 10;
				stringBuilder.Insert(0, this.num_str_large[digit]);
				if (zketa != 0)
				{
					zketa--;
				}
			}
			while (data != 0 || zketa != 0);
			if (neg != 0)
			{
				stringBuilder.Insert(0, "－");
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Works the same way as get_str_large_num but on a long, and adds no minus sign.
		/// </summary>
		private string get_str_large_numL(gameSystem.GameLib app, long data, int zketa)
		{
			StringBuilder stringBuilder = new StringBuilder();
			do
			{
				long digit = data % 10L;
				data /= 10L;
				stringBuilder.Insert(0, this.num_str_large[(int)digit]);
				if (zketa != 0)
				{
					zketa--;
				}
			}
			while (data != 0L || zketa != 0);
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Returns the decimal digit count from 1 to 6. For example, 150 stops at 999 and gives 3.
		/// The loop never checks the last entry, so any value above 99999 gives 6, and zero or a
		/// negative value gives 1.
		/// </summary>
		private int get_num_keta(gameSystem.GameLib app, int data)
		{
			int[] keta_tbl = new int[]
			{
				9,
				99,
				999,
				9999,
				99999,
				999999
			};
			int i;
			for (i = 0; i < keta_tbl.Length - 1; i++)
			{
				if (data <= keta_tbl[i])
				{
					break;
				}
			}
			return i + 1;
		}
	}
