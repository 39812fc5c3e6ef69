/*
 * Draws a battle character's status icons and applies, times and clears changes to its added
 * stats, all through state held on the GameLib passed in. btl_stat_ptn_draw lays status icons out
 * in rows of four that page on app.sysTim, then draws pattern 111 with a number, then up to two
 * stat-change arrows. para_chg_dat_set clamps a change to one of four added stats, updates the
 * matching pair of flags through btl_stat_flg_set, and arms that stat's counter through
 * stat_counter_set. stat_counter_reset advances such a counter and, once it reaches its start
 * count, rolls srnd to decide whether to clear the status and re-arm the counter at zero. The
 * remaining methods are checks that return 1 or 0, or return a coordinate unchanged.
 */
using UnityEngine; 
using System; 
using System.Security.Cryptography; 
using System.Runtime.Serialization.Formatters;
using System.CodeDom.Compiler;

public partial class gameSystem
{
	/// <summary>
	/// Draws icons for character idx at (x, y) from the bits in stat and from flag bits in
	/// btl_chr_flg, flg2 and flg3. The running index k is shared by every block below, so the order
	/// of the blocks fixes each icon's slot. The column is k % 4 times icon_w.
	/// </summary>
	private void btl_stat_ptn_draw(gameSystem.GameLib app, int idx, int x, int y, int stat)
	{
		int st_idx = 0;
		int i;
		int sign;
		int icon_x;
		int icon_y;
		int ofs_y;
		int ofs_x;
		int tbl_max;
		int k;
		int up_cnt;
		int icon_w;
		int up_ofs_x;
		int col;
		int st_cnt;
		int n;
		int rest;
		int top;
		int scale;
		int num15;
		bool one_page = false;
		int[] add_lv = new int[]
		{
			Math.Abs(app.btl_chr_add_agl[idx]) / 25,
			Math.Abs(app.btl_chr_add_str[idx]) / 25,
			Math.Abs(app.btl_chr_add_def[idx]) / 25,
			Math.Abs(app.btl_chr_add_mnd[idx]) / 25
		};
		int[] flg_list = new int[]
		{
			-1,
			-1,
			-1,
			-1
		};
		k = 0;
		// The third argument selects which count st_icon_draw_num_get returns. up_cnt later
		// decides whether the arrows page, and st_cnt decides whether the icon row pages.
		up_cnt = this.st_icon_draw_num_get(app, stat, 0);
		st_cnt = this.st_icon_draw_num_get(app, stat, 1);
		// These bits add one arrow entry, matching the forced i == 0 entry in the flg_list loop
		// further down.
		if ((app.btl_chr_flg[idx] & 671088640) != 0)
		{
			up_cnt++;
		}
		st_cnt += this.st_icon_draw_num_get_ex(app, idx);
		// With this bit set, two more slots are counted for pattern 111 and its number, which are
		// drawn after the icons.
		if ((app.btl_chr_flg[idx] & 67108864) != 0)
		{
			st_cnt += 2;
		}
		else if (up_cnt <= 2 && st_cnt <= 4)
		{
			one_page = true;
		}
		// rest starts at st_cnt and drops by 4 each time k reaches a multiple of 4, so rest < 4
		// marks the last, partly filled row. For example, with st_cnt 6, rest is 2 after the
		// fourth icon.
		rest = st_cnt;
		ofs_x = 1;
		icon_w = 25;
		top = 0;
		// Status icons show four at a time. With 5 to 8 icons, two pages alternate every 30 ticks
		// of sysTim. With more than 8, three pages cycle over 90 ticks. Only icons whose running
		// index k lies in [top, top + 4) are drawn.
		if (st_cnt > 4)
		{
			if (st_cnt > 8)
			{
				// Example: sysTim 100 gives 10, so top is 8; sysTim 45 gives top 4; sysTim 70
				// leaves top at 0. Icons 8-11, then 4-7, then 0-3 are shown in turn.
				int tim = app.sysTim % 90;
				if (tim < 30)
				{
					top = 8;
				}
				else if (tim < 60)
				{
					top = 4;
				}
			}
			else if (app.sysTim % 60 < 30)
			{
				top = 4;
			}
		}
		tbl_max = this.stat_darw_list.Length;
		i = 0;
		// Every set bit advances k even when its icon is off the current page, so each icon keeps
		// the same slot from frame to frame.
		while (i < tbl_max)
		{
			if ((stat & this.stat_darw_list[i]) != 0)
			{
				if (k < top + 4 && k >= top)
				{
					// Example: with top 4, icon k = 5 is drawn at x + 1 * 25.
					this.draw_ptn_sub(app, (int)this.stat_darw_icon_tbl[i], x + k % 4 * icon_w, y, 68, 68, 0);
				}
				k++;
				if (k % 4 == 0)
				{
					rest -= 4;
				}
			}
			i++;
		}
		// col counts the arrows drawn at the end and moves each one 36 pixels right.
		col = 0;
		// Every block below works the same way. It draws when k falls on the current page, then
		// advances k and lowers rest on each full row. In an if / else-if pair like this one, only
		// the first flag that matches takes a slot.
		if ((app.btl_chr_flg[idx] & 8192) != 0 || (app.btl_chr_flg2[idx] & 65536) != 0 || (app.btl_chr_flg3[idx] & 32768) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 356, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 356, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		else if ((app.btl_chr_flg2[idx] & 16384) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 357, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 357, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		// Another exclusive pair: when both bits are set, only pattern 114 is drawn and only one
		// slot is used.
		if ((app.btl_chr_flg2[idx] & 128) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 114, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 114, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		else if ((app.btl_chr_flg2[idx] & 32768) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 116, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 116, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		if ((app.btl_chr_flg2[idx] & 8) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 115, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 115, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		if ((app.btl_chr_flg2[idx] & 16) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 117, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 117, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		if ((app.btl_chr_flg3[idx] & 67108864) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 114, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 114, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		if ((app.btl_chr_flg3[idx] & 134217728) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 116, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 116, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		if ((app.btl_chr_flg[idx] & 33554432) != 0 || (app.btl_chr_flg3[idx] & 20) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 113, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 113, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		if ((app.btl_chr_flg3[idx] & 1024) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 98, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 98, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 3;
			}
		}
		if ((app.btl_chr_flg3[idx] & 2048) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 99, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 99, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		// Any of the bits in this mask yields a single icon, however many of them are set.
		if ((app.btl_chr_flg3[idx] & 58720256) != 0)
		{
			if (k < top + 4 && k >= top)
			{
				if (rest < 4 && idx >= app.btl_ply_max)
				{
					this.draw_ptn_sub(app, 110, x + k % 4 * icon_w, y, 68, 68, 0);
				}
				else
				{
					this.draw_ptn_sub(app, 110, x + k % 4 * icon_w, y, 68, 68, 0);
				}
			}
			k++;
			if (k % 4 == 0)
			{
				rest -= 4;
			}
		}
		// The number shown is btl_stat_chk_max_cnt[idx][2] minus btl_chr_stat_counter[idx][2].
		// When k % 4 is 3, ofs_x grows by 25 and ofs_y becomes 27, which moves the pair down one
		// line.
		if ((app.btl_chr_flg[idx] & 67108864) != 0)
		{
			ofs_y = 0;
			if (k % 4 > 2)
			{
				ofs_x += (k % 4 - 2) * 25;
				ofs_y += 27;
			}
			// For indices below btl_ply_max, x is fixed: 6 + 100 - 25 - 27 - 4 places pattern 111
			// at x + 50 and the number at x + 69, whatever k % 4 is.
			if (idx < app.btl_ply_max)
			{
				this.draw_ptn_sub(app, 111, x + 6 + 100 - 25 - 27 - 4, y - 1 + k / 4 * 25 + ofs_y, 68, 68, 0);
				this.draw_kazu_img_sub(app, (int)(app.btl_stat_chk_max_cnt[idx][2] - app.btl_chr_stat_counter[idx][2]), 1, x + 100 - 27 - 4, y - 1 + k / 4 * 25 + ofs_y + 3, 50, 50, 0, 1, 2);
			}
			else if (rest < 4 && idx >= app.btl_ply_max && ofs_y == 0)
			{
				this.draw_ptn_sub(app, 111, x + 6 - rest * 13 + k % 4 * icon_w - 4, y - 1 + k / 3 * 25, 68, 68, 0);
				this.draw_kazu_img_sub(app, (int)(app.btl_stat_chk_max_cnt[idx][2] - app.btl_chr_stat_counter[idx][2]), 1, x - rest * 13 + k % 4 * icon_w + 25 - 4, y - 1 + k / 4 * 25 + 3, 50, 50, 0, 1, 2);
			}
			else
			{
				this.draw_ptn_sub(app, 111, x + 6 - ofs_x + k % 4 * icon_w - 4, y - 1 + k / 4 * 25 + ofs_y, 68, 68, 0);
				this.draw_kazu_img_sub(app, (int)(app.btl_stat_chk_max_cnt[idx][2] - app.btl_chr_stat_counter[idx][2]), 1, x - ofs_x + k % 4 * icon_w + 25 - 4, y - 1 + k / 4 * 25 + ofs_y + 3, 50, 50, 0, 1, 2);
			}
		}
		// The arrow stage reuses k to count collected entries and ofs_y as a vertical offset, and
		// draws at scale 85.
		up_ofs_x = 0;
		scale = 85;
		num15 = 50;
		ofs_y = 0;
		k = 0;
		int maxN = 4; 
		i = 0;
		// Collects up to four entries into flg_list in stat order. The down flag is taken when
		// both are set, and slot 0 is forced when the btl_chr_flg bits 671088640 are set, even if
		// stat has no bit for it.
		while (i < maxN)
		{
			if ((stat & (this.stat_up_flg_list[i] | this.stat_down_flg_list[i])) != 0 || ((app.btl_chr_flg[idx] & 671088640) != 0 && i == 0))
			{
				if ((stat & this.stat_down_flg_list[i]) != 0)
				{
					flg_list[k] = this.stat_down_flg_list[i];
				}
				else
				{
					flg_list[k] = this.stat_up_flg_list[i];
				}
				k++;
			}
			i++;
		}
		top = 0;
		// Only two arrows fit. When up_cnt exceeds 2, entries 2 and 3 are shown for the second
		// half of each 60-tick cycle. For example, sysTim 45 gives top 2.
		if (app.sysTim % 60 >= 30 && up_cnt > 2)
		{
			top = 2;
		}
		for (i = 0; i < 2; i++)
		{
			// -1 marks an unused slot, so drawing stops at the first gap.
			if (flg_list[top + i] == -1)
			{
				break;
			}
			sign = 1;
			// k now holds the arrow pattern: 205 by default, or 206 when the entry shares a bit
			// with stat & 240.
			k = 205;
			if ((stat & flg_list[top + i] & 240) != 0)
			{
				k = 206;
				sign = -1;
			}
			// The first arrow goes at x + 100 and the second at x + 136.
			icon_x = x + 100 + col * 36;
			icon_y = y + 2;
			// Entries come from these same two lists, so the first slot that shares a bit with the
			// entry picks the icon from stat_icon_list.
			for (st_idx = 0; st_idx < maxN; st_idx++)
			{
				if ((flg_list[top + i] & (this.stat_up_flg_list[st_idx] | this.stat_down_flg_list[st_idx])) != 0)
				{
					break;
				}
			}
			this.draw_ptn_sub(app, this.stat_icon_list[st_idx], icon_x + up_ofs_x , icon_y + ofs_y, scale, scale, 0);
			if (idx < app.btl_ply_max)
			{
				// The arrow pattern is drawn 18 pixels to the right of its stat icon.
				this.draw_ptn_sub(app, k, icon_x + up_ofs_x + 18, icon_y + ofs_y, scale, scale, 0);
			}
			else
			{
				this.draw_ptn_sub(app, k, icon_x + up_ofs_x + 18, icon_y + ofs_y, scale, scale, 0);
			}
			col++;
		}
	}

	/// <summary>
	/// Returns 1 only when idx passes every nested test against the row
	/// skill_data_tbl[app.skillIdxSta] and the battle state, and 0 otherwise. The outer test needs
	/// one of these: idx alive (but not kibako_idx while kibako_open_flg is set) with column 8 not
	/// 8; idx at 0 HP or below with column 8 equal to 8; column 8 equal to 92; or command 3 with an
	/// item whose item_dat_tbl column 2 is 45 or 79.
	/// </summary>
	private int zen_tag_chk(gameSystem.GameLib app, int idx)
	{
		int result = 0;
		if (app.btl_chr_hp[idx] > 0 && (!app.kibako_open_flg || app.kibako_idx != idx) && this.skill_data_tbl[app.skillIdxSta][8] != 8 || (app.btl_chr_hp[idx] <= 0 && this.skill_data_tbl[app.skillIdxSta][8] == 8) || this.skill_data_tbl[app.skillIdxSta][8] == 92 || (app.btl_com_dat == 3 && (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 45 || this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 79)))
		{
			// When column 11 is -6, the first index in btl_act_que_tbl is rejected.
			if (this.skill_data_tbl[app.skillIdxSta][11] != -6 || idx != app.btl_act_que_tbl[0])
			{
				if ((app.btl_chr_flg[idx] & 16777216) == 0)
				{
					// When column 12 is -10, an index below btl_ply_max also needs a non-zero
					// scr_hensu[269 + idx].
					if (this.skill_data_tbl[app.skillIdxSta][12] != -10 || idx >= app.btl_ply_max || app.scr_hensu[269 + idx] != 0)
					{
						// With bit 524288 set, skills whose column 2 is 10 or 11, or whose column
						// 3 is 14 or 15, are rejected.
						if ((app.btl_chr_flg[idx] & 524288) == 0 || (this.skill_data_tbl[app.skillIdxSta][2] != 11 && this.skill_data_tbl[app.skillIdxSta][2] != 10 && this.skill_data_tbl[app.skillIdxSta][3] != 14 && this.skill_data_tbl[app.skillIdxSta][3] != 15))
						{
							// Skill indices of 151 and above skip the column 3 test and return 1.
							if (app.skillIdxSta < 151)
							{
								if (this.skill_data_tbl[app.skillIdxSta][3] != 13 && this.skill_data_tbl[app.skillIdxSta][3] != 11 && this.skill_data_tbl[app.skillIdxSta][3] != 8 && this.skill_data_tbl[app.skillIdxSta][3] != 6 && ((this.skill_data_tbl[app.skillIdxSta][2] != 2 || this.skill_data_tbl[app.skillIdxSta][3] != 12) && (this.skill_data_tbl[app.skillIdxSta][2] != 1 || this.skill_data_tbl[app.skillIdxSta][3] != 12)))
								{
									result = 1;
								}
								else if (this.skill_data_tbl[app.skillIdxSta][2] == 11 || idx != app.btl_act_que_tbl[0])
								{
									result = 1;
								}
							}
							else
							{
								result = 1;
							}
						}
					}
				}
			}
		}
		return result;
	}

    /// <summary>
    /// Called once per check. It returns 1 when the status named by stat_flg is cleared. Example:
    /// with start 2 and max 4, counter 2 gives a step of 100 / 3 = 33 and a stay chance of 100 - 1
    /// * 33 = 67, so the roll must exceed 67. Counters 3 and 4 lower the stay chance to 34 and then
    /// 1.
    /// </summary>
    private int stat_counter_reset(GameLib app, int idx, int cnt_flg, int stat_flg, int mode)
    {
        int result = 0;
        int stay_per = -1;
        // A max count of 99 keeps the counter from advancing.
        if (app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99)
        {
            app.btl_chr_stat_counter[idx][cnt_flg]++;
        }
        if (app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg])
        {
            stay_per = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
            stay_per = 100 - ((int)app.btl_chr_stat_counter[idx][cnt_flg] + 1 - app.btl_stat_chk_start_cnt[idx][cnt_flg]) * stay_per;
            // A stay chance of 95 or more becomes 100. The roll tops out at 100, so removal cannot
            // happen then. Example: start 1 and max 30 give 100 - 1 * 3 = 97, which becomes 100.
            if (stay_per >= 95)
            {
                stay_per = 100;
            }
        }
        // stay_per stays -1 until the counter reaches the start count, so nothing is removed early. The
        // roll is srnd % 100 + 1, and removal needs it to beat the stay chance.
        if (stay_per != -1 && this.srnd(app) % 100 + 1 > stay_per)
        {
            // Mode 0 clears through btl_statu_reset, and modes 1 to 3 clear the bits of stat_flg
            // in flg, flg2 or flg3. Any other mode clears nothing but still re-arms the counter
            // and returns 1.
            if (mode == 0)
            {
                this.btl_statu_reset(app, idx, stat_flg);
            }
            else if (mode == 1)
            {
                app.btl_chr_flg[idx] &= ~stat_flg;
            }
            else if (mode == 2)
            {
                app.btl_chr_flg2[idx] &= ~stat_flg;
            }
            else if (mode == 3)
            {
                app.btl_chr_flg3[idx] &= ~stat_flg;
            }
            // Passing zeros means stat_counter_set leaves both counts at 0, because its overrides
            // only replace non-zero values.
            this.stat_counter_set(app, idx, cnt_flg, 0, 0);
            result = 1;
        }
        return result;
    }

	/// <summary>
	/// Returns 0 for every input. The value of 1 set first is overwritten before the return.
	/// </summary>
	private int fusegu_chk(gameSystem.GameLib app, int idx)
	{
		int result = 1;
		result = 0;
		return result;
	}

    /// <summary>
    /// Returns 0 at once for a character at 0 HP or below. Otherwise it returns 1 if any of the
    /// first dam_req_idx_max rows of req_dam_tbl targets idx with column 3 not -1, column 4 zero
    /// and a negative req_dam_tbl_num. mode is not read.
    /// </summary>
    private int dam_draw_now_chk(gameSystem.GameLib app, int idx, int mode)
    {
        int ret = 0;
        int i;

        if (app.btl_chr_hp[idx] <= 0)
        {
            return 0;
        }
        for (i = 0; i < app.dam_req_idx_max; i++)
        {
            if ((app.req_dam_tbl[i][0] == idx && app.req_dam_tbl[i][3] != -1 && app.req_dam_tbl[i][4] == 0 && app.req_dam_tbl_num[i] < 0))
            {
                ret = 1;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Zeroes counter cnt_idx for idx and stores the start and end counts. For idx &gt;=
    /// btl_ply_max, only non-zero arguments are replaced, and the second block overrides the first.
    /// Example: btl_esc_flg false, size 2, cnt_idx 1 and input (5, 7): the first block gives (2, 2)
    /// and the second gives (2, 4).
    /// </summary>
    private void stat_counter_set(GameLib app, int idx, int cnt_idx, int chk_start_time, int chk_end_time)
    {
        if (idx >= app.btl_ply_max)
        {
            if (cnt_idx <= 6)
            {
                if (this.skill_data_tbl[app.skillIdxSta][8] == 101 && this.skill_data_tbl[app.skillIdxSta][12] == 200)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 4;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 4;
                    }
                }
                else if (!app.btl_esc_flg)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 2;
                    }
                }
                else if ((app.btl_chr_flg2[idx] & 4194304) != 0)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 3;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
            }
            // This block runs after the first one and wins over it for slots 1, 2, 4 and 38.
            if (app.btl_chr_size[idx] == 2 || (app.btl_chr_flg2[idx] & 4194304) != 0)
            {
                if (cnt_idx == 1)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 4;
                    }
                }
                else if (cnt_idx == 2)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
                else if (cnt_idx == 4)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
                else if (cnt_idx == 38)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 2;
                    }
                    if (chk_end_time != 0)
                    {
                        chk_end_time = 2;
                    }
                }
            }
        }

        app.btl_chr_stat_counter[idx][cnt_idx] = 0;
        // The counts are cast to sbyte, so values outside -128 to 127 wrap around.
        app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
        app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
    }
    

	/// <summary>
	/// Modes 0 to 3 raise add_agl, str, def or mnd up to max, and modes 4 to 7 lower them down to
	/// max. attack_hit_flg is cleared first and set whenever the change gets past the blocking
	/// checks, even if clamping leaves nothing to apply. That flag then picks the dam_draw_req
	/// call.
	/// </summary>
	private void para_chg_dat_set(gameSystem.GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg)
	{
		int chg_ok = 1;
		int chg_org = chg_num;
		app.attack_hit_flg = false;
		// chg_ok = 0 blocks the change. Equipment effect 55 blocks everything. Effect 60 or flg3 bit
		// 256 block only negative changes. Mode 4 is blocked while flg bits 671088640 are set.
		if (this.soubi_kouka_chk(app, idx, 55) != 0)
		{
			chg_ok = 0;
		}
		else if ((this.soubi_kouka_chk(app, idx, 60) != 0 || (app.btl_chr_flg3[idx] & 256) != 0) && chg_num < 0)
		{
			chg_ok = 0;
		}
		else if (mode == 4 && (app.btl_chr_flg[idx] & 671088640) != 0)
		{
			chg_ok = 0;
		}
		// A btl_chr_def of -1 skips the change entirely and leaves only the miss display below.
		if (app.btl_chr_def[idx] != -1 && chg_ok != 0)
		{
			switch (mode)
			{
			case 0:
				// Example: add_agl 40, chg_num 30, max 50 gives 70 > 50, so chg_num drops by 20 to
				// 10 and add_agl ends at 50. If the stat is already at or above max, chg_num is
				// not positive. The stat then stays as it is, but the counter is still re-armed.
				if ((int)(app.btl_chr_add_agl[idx] + chg_num) > max)
				{
					chg_num -= (int)(app.btl_chr_add_agl[idx] + chg_num - max);
				}
				if (chg_num > 0)
				{
					app.btl_chr_add_agl[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					// The two btl_stat_flg_set calls follow the sign of the new total: positive
					// passes (1, 0) and (16, 1), negative passes the reverse, and zero passes 1
					// for both.
					if (app.btl_chr_add_agl[idx] > 0)
					{
						this.btl_stat_flg_set(app, idx, 1, 0);
						this.btl_stat_flg_set(app, idx, 16, 1);
					}
					else if (app.btl_chr_add_agl[idx] < 0)
					{
						this.btl_stat_flg_set(app, idx, 1, 1);
						this.btl_stat_flg_set(app, idx, 16, 0);
					}
					else
					{
						this.btl_stat_flg_set(app, idx, 1, 1);
						this.btl_stat_flg_set(app, idx, 16, 1);
					}
					// Counter slots are 10 for agl, 8 for str, 9 for def and 11 for mnd. The same
					// slots are used by the lowering modes.
					this.stat_counter_set(app, idx, 10, s_tim, e_tim);
				}
				else
				{
					app.attack_hit_flg = true;
					this.stat_counter_set(app, idx, 10, s_tim, e_tim);
				}
				break;
			case 1:
				if ((int)(app.btl_chr_add_str[idx] + chg_num) > max)
				{
					chg_num -= (int)(app.btl_chr_add_str[idx] + chg_num - max);
				}
				if (chg_num > 0)
				{
					app.btl_chr_add_str[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_str[idx] > 0)
					{
						this.btl_stat_flg_set(app, idx, 2, 0);
						this.btl_stat_flg_set(app, idx, 32, 1);
					}
					else if (app.btl_chr_add_str[idx] < 0)
					{
						this.btl_stat_flg_set(app, idx, 2, 1);
						this.btl_stat_flg_set(app, idx, 32, 0);
					}
					else
					{
						this.btl_stat_flg_set(app, idx, 2, 1);
						this.btl_stat_flg_set(app, idx, 32, 1);
					}
					this.stat_counter_set(app, idx, 8, s_tim, e_tim);
				}
				else
				{
					app.attack_hit_flg = true;
					this.stat_counter_set(app, idx, 8, s_tim, e_tim);
				}
				break;
			case 2:
				if ((int)(app.btl_chr_add_def[idx] + chg_num) > max)
				{
					chg_num -= (int)(app.btl_chr_add_def[idx] + chg_num - max);
				}
				if (chg_num > 0)
				{
					app.btl_chr_add_def[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_def[idx] > 0)
					{
						this.btl_stat_flg_set(app, idx, 4, 0);
						this.btl_stat_flg_set(app, idx, 64, 1);
					}
					else if (app.btl_chr_add_def[idx] < 0)
					{
						this.btl_stat_flg_set(app, idx, 4, 1);
						this.btl_stat_flg_set(app, idx, 64, 0);
					}
					else
					{
						this.btl_stat_flg_set(app, idx, 4, 1);
						this.btl_stat_flg_set(app, idx, 64, 1);
					}
					this.stat_counter_set(app, idx, 9, s_tim, e_tim);
				}
				else
				{
					app.attack_hit_flg = true;
					this.stat_counter_set(app, idx, 9, s_tim, e_tim);
				}
				break;
			case 3:
				if ((int)(app.btl_chr_add_mnd[idx] + chg_num) > max)
				{
					chg_num -= (int)(app.btl_chr_add_mnd[idx] + chg_num - max);
				}
				if (chg_num > 0)
				{
					app.btl_chr_add_mnd[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_mnd[idx] > 0)
					{
						this.btl_stat_flg_set(app, idx, 8, 0);
						this.btl_stat_flg_set(app, idx, 128, 1);
					}
					else if (app.btl_chr_add_mnd[idx] < 0)
					{
						this.btl_stat_flg_set(app, idx, 8, 1);
						this.btl_stat_flg_set(app, idx, 128, 0);
					}
					else
					{
						this.btl_stat_flg_set(app, idx, 8, 1);
						this.btl_stat_flg_set(app, idx, 128, 1);
					}
					this.stat_counter_set(app, idx, 11, s_tim, e_tim);
				}
				else
				{
					app.attack_hit_flg = true;
					this.stat_counter_set(app, idx, 11, s_tim, e_tim);
				}
				// add_mdef copies add_mnd on both paths, so the two stay equal after mode 3 and
				// mode 7.
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
			case 4:
				// The clamp is mirrored here. Example: add_agl -40, chg_num -30, max -50 gives -70
				// < -50, so chg_num becomes -30 - (-20) = -10 and add_agl ends at -50.
				if ((int)(app.btl_chr_add_agl[idx] + chg_num) < max)
				{
					chg_num -= (int)(app.btl_chr_add_agl[idx] + chg_num - max);
				}
				if (chg_num < 0)
				{
					app.btl_chr_add_agl[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_agl[idx] > 0)
					{
						this.btl_stat_flg_set(app, idx, 1, 0);
						this.btl_stat_flg_set(app, idx, 16, 1);
					}
					else if (app.btl_chr_add_agl[idx] < 0)
					{
						this.btl_stat_flg_set(app, idx, 1, 1);
						this.btl_stat_flg_set(app, idx, 16, 0);
					}
					else
					{
						this.btl_stat_flg_set(app, idx, 1, 1);
						this.btl_stat_flg_set(app, idx, 16, 1);
					}
					this.stat_counter_set(app, idx, 10, s_tim, e_tim);
					// When btl_esc_flg is false, both counts shrink to count / 3 + 1. For example,
					// 6 and 9 become 3 and 4, and 2 and 2 become 1 and 1.
					if (!app.btl_esc_flg)
					{
                        app.btl_stat_chk_start_cnt[idx][10] = (sbyte)(app.btl_stat_chk_start_cnt[idx][10] / 3 + 1);
                        app.btl_stat_chk_max_cnt[idx][10] = (sbyte)(app.btl_stat_chk_max_cnt[idx][10] / 3 + 1);
                    }
				}
				else
				{
					app.attack_hit_flg = true;
					this.stat_counter_set(app, idx, 10, s_tim, e_tim);
					if (!app.btl_esc_flg)
					{
                        app.btl_stat_chk_start_cnt[idx][10] = (sbyte)(app.btl_stat_chk_start_cnt[idx][10] / 3 + 1);
                        app.btl_stat_chk_max_cnt[idx][10] = (sbyte)(app.btl_stat_chk_max_cnt[idx][10] / 3 + 1);
                    }
				}
				break;
			case 5:
				if ((int)(app.btl_chr_add_str[idx] + chg_num) < max)
				{
					chg_num -= (int)(app.btl_chr_add_str[idx] + chg_num - max);
				}
				if (chg_num < 0)
				{
					app.btl_chr_add_str[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_str[idx] > 0)
					{
						this.btl_stat_flg_set(app, idx, 2, 0);
						this.btl_stat_flg_set(app, idx, 32, 1);
					}
					else if (app.btl_chr_add_str[idx] < 0)
					{
						this.btl_stat_flg_set(app, idx, 2, 1);
						this.btl_stat_flg_set(app, idx, 32, 0);
					}
					else
					{
						this.btl_stat_flg_set(app, idx, 2, 1);
						this.btl_stat_flg_set(app, idx, 32, 1);
					}
					this.stat_counter_set(app, idx, 8, s_tim, e_tim);
					if (!app.btl_esc_flg)
					{
                        app.btl_stat_chk_start_cnt[idx][8] = (sbyte)(app.btl_stat_chk_start_cnt[idx][8] / 3 + 1);
                        app.btl_stat_chk_max_cnt[idx][8] = (sbyte)(app.btl_stat_chk_max_cnt[idx][8] / 3 + 1);
                    }
				}
				else
				{
					app.attack_hit_flg = true;
					this.stat_counter_set(app, idx, 8, s_tim, e_tim);
					if (!app.btl_esc_flg)
					{
                        app.btl_stat_chk_start_cnt[idx][8] = (sbyte)(app.btl_stat_chk_start_cnt[idx][8] / 3 + 1);
                        app.btl_stat_chk_max_cnt[idx][8] = (sbyte)(app.btl_stat_chk_max_cnt[idx][8] / 3 + 1);
                    }
				}
				break;
			case 6:
				if ((int)(app.btl_chr_add_def[idx] + chg_num) < max)
				{
					chg_num -= (int)(app.btl_chr_add_def[idx] + chg_num - max);
				}
				if (chg_num < 0)
				{
					app.btl_chr_add_def[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_def[idx] > 0)
					{
						this.btl_stat_flg_set(app, idx, 4, 0);
						this.btl_stat_flg_set(app, idx, 64, 1);
					}
					else if (app.btl_chr_add_def[idx] < 0)
					{
						this.btl_stat_flg_set(app, idx, 4, 1);
						this.btl_stat_flg_set(app, idx, 64, 0);
					}
					else
					{
						this.btl_stat_flg_set(app, idx, 4, 1);
						this.btl_stat_flg_set(app, idx, 64, 1);
					}
					this.stat_counter_set(app, idx, 9, s_tim, e_tim);
					if (!app.btl_esc_flg)
					{
                        app.btl_stat_chk_start_cnt[idx][9] = (sbyte)(app.btl_stat_chk_start_cnt[idx][9] / 3 + 1);
                        app.btl_stat_chk_max_cnt[idx][9] = (sbyte)(app.btl_stat_chk_max_cnt[idx][9] / 3 + 1);
                    }
				}
				else
				{
					app.attack_hit_flg = true;
					this.stat_counter_set(app, idx, 9, s_tim, e_tim);
					if (!app.btl_esc_flg)
					{
                        app.btl_stat_chk_start_cnt[idx][9] = (sbyte)(app.btl_stat_chk_start_cnt[idx][9] / 3 + 1);
                        app.btl_stat_chk_max_cnt[idx][9] = (sbyte)(app.btl_stat_chk_max_cnt[idx][9] / 3 + 1);
                    }
				}
				break;
			case 7:
				if ((int)(app.btl_chr_add_mnd[idx] + chg_num) < max)
				{
					chg_num -= (int)(app.btl_chr_add_mnd[idx] + chg_num - max);
				}
				if (chg_num < 0)
				{
					app.btl_chr_add_mnd[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_mnd[idx] > 0)
					{
						this.btl_stat_flg_set(app, idx, 8, 0);
						this.btl_stat_flg_set(app, idx, 128, 1);
					}
					else if (app.btl_chr_add_mnd[idx] < 0)
					{
						this.btl_stat_flg_set(app, idx, 8, 1);
						this.btl_stat_flg_set(app, idx, 128, 0);
					}
					else
					{
						this.btl_stat_flg_set(app, idx, 8, 1);
						this.btl_stat_flg_set(app, idx, 128, 1);
					}
					this.stat_counter_set(app, idx, 11, s_tim, e_tim);
					if (!app.btl_esc_flg)
					{
                        app.btl_stat_chk_start_cnt[idx][11] = (sbyte)(app.btl_stat_chk_start_cnt[idx][11] / 3 + 1);
                        app.btl_stat_chk_max_cnt[idx][11] = (sbyte)(app.btl_stat_chk_max_cnt[idx][11] / 3 + 1);
                    }
				}
				else
				{
					app.attack_hit_flg = true;
					this.stat_counter_set(app, idx, 11, s_tim, e_tim);
					if (!app.btl_esc_flg)
					{
                        app.btl_stat_chk_start_cnt[idx][11] = (sbyte)(app.btl_stat_chk_start_cnt[idx][11] / 3 + 1);
                        app.btl_stat_chk_max_cnt[idx][11] = (sbyte)(app.btl_stat_chk_max_cnt[idx][11] / 3 + 1);
                    }
				}
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
			}
			// A lowering that changes nothing requests the display with d_flg 0, and only when
			// miss_flg is set.
			if (!app.attack_hit_flg)
			{
				if (miss_flg != 0 && mode >= 4)
				{
					this.dam_draw_req(app, idx, 0, 0, 10, wait);
				}
			}
			else
			{
				this.dam_draw_req(app, idx, 0, d_flg, 10, wait);
				if (idx >= app.btl_ply_max)
				{
					// For indices at or above btl_ply_max, the icon timer is kept per entry at idx
					// - btl_ply_max and set to 50.
					app.stat_icon_draw_time[idx - app.btl_ply_max] = 50;
				}
			}
		}
		else if (miss_flg != 0 && mode >= 4)
		{
			this.dam_draw_req(app, idx, 0, 0, 10, wait);
		}
	}
    
	/// <summary>
	/// Returns 1 if idx appears among the first tag_set_idx_max entries of btl_tag_set_tbl, and 0
	/// otherwise.
	/// </summary>
	private int target_set_chk(gameSystem.GameLib app, int idx)
	{
		int ret = 0;
		for (int i = 0; i < app.tag_set_idx_max; i++)
		{
			if (app.btl_tag_set_tbl[i] == idx)
			{
				ret = 1;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns x unchanged. app and idx are not read.
	/// </summary>
	private int pos_x_get(gameSystem.GameLib app, int idx, int x)
	{
		return x;
	}

	/// <summary>
	/// Returns y unchanged. app and idx are not read.
	/// </summary>
	private int pos_y_get(gameSystem.GameLib app, int idx, int y)
	{
		return y;
	}
}
