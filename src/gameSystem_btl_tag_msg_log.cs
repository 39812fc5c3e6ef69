/*
 * Runs several battle chores on the shared GameLib state: it reorders the action queue, applies
 * random status changes, keeps a two-line message log, picks default targets and draws target
 * markers and enemy HP bars. The message log works as a set, count down, draw and clear cycle:
 * btl_msg_log_set and btl_msg_log_set2 store text and frame timers, btl_msg_log_ctrl lowers the
 * timers each call and empties a line when its timer hits zero, and btl_msg_log_draw shows only
 * lines whose timer is nonzero. For targeting, fast_tag_set_sub fills selUse and area_check and
 * then builds the target table through skl_target_set or btl_target_set. tag_sel_draw then redraws
 * markers from btl_tag_set_tbl according to the battle phase.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 戦闘処理
/// </summary>
public partial class gameSystem
{
	/// <summary>
	/// Takes idx out of the queue with btl_que_chr_del and puts it back. The walk starts at the
	/// last live slot, btl_chr_max - btl_chr_death - 1, and shifts each entry one slot later until
	/// it reaches slot 0 or idx's old slot, or until idx's time count is no greater than the entry
	/// before it. Because the walk stops at old_pos, idx can stay put or move later but never moves
	/// ahead of where it was. Characters with negative HP are left alone; zero HP is still sorted.
	/// </summary>
	private void btl_que_chr_sort(gameSystem.GameLib app, int idx)
	{
		if (app.btl_chr_hp[idx] < 0)
		{
			return;
		}
		int old_pos = this.que_tbl_pos_get(app, idx);
		this.btl_que_chr_del(app, idx);
		for (int i = app.btl_chr_max - app.btl_chr_death - 1; i >= 0; i--)
		{
			if (i == 0 || app.btl_act_que_time_cnt[idx] <= app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i - 1]] || i == old_pos)
			{
				app.btl_act_que_tbl[i] = (short)idx;
				break;
			}
			app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i - 1];
		}
	}
	/// <summary>
	/// mode sets how many kinds can be drawn and how many picks are made: mode 1 draws from 3
	/// kinds, mode 2 from 4, mode 3 from 5 with two picks, and any other mode from 6 with one pick.
	/// </summary>
	private void rand_ijyou_set(gameSystem.GameLib app, int idx, int mode, int wait)
	{
		bool[] used_tbl = new bool[5];
		for (int i = 0; i < used_tbl.Length; i++)
		{
			used_tbl[i] = false;
		}
		int rnd_max = 6;
		int set_cnt = 1;
		if (mode == 1)
		{
			rnd_max = 3;
		}
		else
		{
			if (mode == 2)
			{
				rnd_max = 4;
			}
			else
			{
				if (mode == 3)
				{
					rnd_max = 5;
					set_cnt = 2;
				}
			}
		}
		int kind = 0;
		int chr_idx = idx;
		// The effect position is set once, so both picks in mode 3 play their effects at the same
		// spot.
		this.efe_pos_set(app, idx, 0);
		for (int j = 0; j < set_cnt; j++)
		{
			// Draws again while the kind has already been used, so the two picks in mode 3 are
			// always different kinds.
			do
			{
				kind = this.srnd(app) % rnd_max;
			}
			while (used_tbl[kind]);
			// Cleared before each pick so the check after btl_status_set reflects this pick only.
			app.attack_hit_flg = false;
			if (kind == 0)
			{
				this.btl_status_set(app, chr_idx, 10, 100);
				if (app.attack_hit_flg)
				{
					this.stat_counter_set(app, chr_idx, 2, 5, 5);
					this.effect_request2(gameSystem.KEY_DIR_SC_UP, (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], chr_idx + 1, wait, this.btl_efe_size_get(app, chr_idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
				}
			}
			else
			{
				if (kind == 1)
				{
					this.btl_status_set(app, chr_idx, 11, 100);
					if (app.attack_hit_flg)
					{
						this.stat_counter_set(app, chr_idx, 4, 5, 5);
						app.btl_chr_flg[chr_idx] |= 262144;
						this.effect_request2(gameSystem.KEY_DIR_SC_DN, (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], chr_idx + 1, wait, this.btl_efe_size_get(app, chr_idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
					}
				}
				else
				{
					if (kind == 2)
					{
						this.btl_status_set(app, chr_idx, 9, 100);
						if (app.attack_hit_flg)
						{
							this.stat_counter_set(app, chr_idx, 1, 5, 5);
							this.effect_request2(11, (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], chr_idx + 1, wait, this.btl_efe_size_get(app, chr_idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
						}
					}
					else
					{
						if (kind == 3)
						{
							this.btl_status_set(app, chr_idx, gameSystem.KEY_DIR_1, 100);
							if (app.attack_hit_flg)
							{
								this.stat_counter_set(app, chr_idx, gameSystem.KEY_DIR_24, 5, 5);
								this.effect_request2(gameSystem.KEY_DIR_1, (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], chr_idx + 1, wait, this.btl_efe_size_get(app, chr_idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
							}
						}
					}
				}
			}
			// A kind with no branch above, such as kind 4 in mode 3, applies nothing but still
			// counts as one of the picks.
			used_tbl[kind] = true;
		}
	}
	/// <summary>
	/// Line one holds msg followed by msg2. A positive time gets 5 extra frames, so 30 becomes 35.
	/// A time of 0 leaves the timer at zero, so the line is neither counted down nor drawn.
	/// </summary>
	private void btl_msg_log_set(gameSystem.GameLib app, string msg, string msg2, int time)
	{
		app.btl_msg_log_tbl = string.Format("{0}{1}", msg, msg2);
		app.btl_msg_log_time = (short)time;
		if (time > 0)
		{
			app.btl_msg_log_time += 5;
		}
		// Resets the skill style; a caller that wants line one drawn with font mode 6 has to set
		// this flag after this call.
		app.btl_skl_msg_flg = false;
		app.moji_time = time + 5;
	}
	/// <summary>
	/// In auto battle the whole log is cleared and msg becomes the only line one. Otherwise only
	/// line two is written, and line one keeps its text and timer.
	/// </summary>
	private void btl_msg_log_set2(gameSystem.GameLib app, string msg, int time)
	{
		if (app.btl_auto_flg)
		{
			this.btl_msg_log_clear(app);
			this.btl_msg_log_set(app, msg, string.Empty, time);
		}
		else
		{
			app.btl_msg_log_tbl2 = msg;
			app.btl_msg_log_time2 = (short)time;
			if (time > 0)
			{
				app.btl_msg_log_time2 += 5;
			}
			app.moji_time = (time = time + 5);
		}
	}
	/// <summary>
	/// Meant to run once per frame. Each timer drops by one, and the tick that reaches zero empties
	/// that line. Line one also drops its skill style at that point.
	/// </summary>
	private void btl_msg_log_ctrl(gameSystem.GameLib app)
	{
		if (app.btl_msg_log_time > 0)
		{
			app.btl_msg_log_time -= 1;
			if (app.btl_msg_log_time == 0)
			{
				app.btl_msg_log_tbl = string.Empty;
				app.btl_skl_msg_flg = false;
			}
		}
		if (app.btl_msg_log_time2 > 0)
		{
			app.btl_msg_log_time2 -= 1;
			if (app.btl_msg_log_time2 == 0)
			{
				app.btl_msg_log_tbl2 = string.Empty;
			}
		}
	}
	/// <summary>
	/// The dark band starts at y 158 minus screen_ofy and is KEY_DIR_12 tall for each visible line.
	/// It is made of three strips, 80, 620 and 80 wide starting at x 80, whose last colour
	/// arguments go 0 to 75, stay at 75, then go 75 to 0.
	/// </summary>
	private void btl_msg_log_draw(gameSystem.GameLib app)
	{
		int moji = 0;
		int x = 80;
		if (app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0)
		{
			int height = 0;
			if (app.btl_msg_log_time != 0)
			{
				height += gameSystem.KEY_DIR_12;
			}
			if (app.btl_msg_log_time2 != 0)
			{
				height += gameSystem.KEY_DIR_12;
			}
			// req_col2 is saved and put back so the gradient fills leave the current draw colour
			// as they found it.
			Color color = this.req_col2;
			this.fillRectGradationRGB(x, 158 - this.screen_ofy, 80, height, 0, 0, 0, 75, 1);
			this.fillRectGradationRGB(x + 80, 158 - this.screen_ofy, 620, height, 0, 0, 75, 75, 1);
			this.fillRectGradationRGB(x + 80 + 620, 158 - this.screen_ofy, 80, height, 0, 0, 75, 0, 1);
			this.req_col2 = color;
		}
		// The log is drawn in font KEY_DIR_9, and the font is set back to KEY_DIR_10 at the end.
		this.setFont(0, gameSystem.KEY_DIR_9);
		if (app.btl_msg_log_time != 0)
		{
			moji = 0;
			if (app.btl_skl_msg_flg)
			{
				moji = 6;
			}
			int add_y = 0;
			this._code_drawString2(app, app.btl_msg_log_tbl, 480, 158 - this.screen_ofy + 1 + add_y, moji, 1, 0);
		}
		if (app.btl_msg_log_time2 != 0)
		{
			int add_y = 0;
			// Line two moves down by KEY_DIR_8 only when line one is also shown; otherwise it
			// takes line one's place.
			if (app.btl_msg_log_time != 0)
			{
				add_y = gameSystem.KEY_DIR_8;
			}
			moji = 0;
			this._code_drawString2(app, app.btl_msg_log_tbl2, 480, 158 - this.screen_ofy + 1 + add_y, 0, 1, 0);
		}
		this.setFont(0, gameSystem.KEY_DIR_10);
	}
	/// <summary>
	/// Besides both lines and timers, this also resets the skill style and two text-display flags.
	/// </summary>
	private void btl_msg_log_clear(gameSystem.GameLib app)
	{
		app.btl_msg_log_tbl = string.Empty;
		app.btl_msg_log_time = 0;
		app.btl_msg_log_tbl2 = string.Empty;
		app.btl_msg_log_time2 = 0;
		app.btl_skl_msg_flg = false;
		app.btl_code_msg_draw_flg = false;
		app.auto_moji_non_kasoku_flg = false;
	}
	/// <summary>
	/// mode 0 returns -1. Otherwise the method scans area slots 5 up to KEY_DIR_4 - 1 and returns
	/// the character index of the first enemy that is present, lacks flag 131072, passes the HP
	/// test and, when forward_chk_flg is set, stands at position 0. hp_chk_mode 0 wants HP above
	/// zero and 1 wants HP at or below zero; any other value matches nothing. With no match it
	/// returns btl_ply_max, which callers turn into enemy number 0 by subtracting btl_ply_max.
	/// </summary>
	private int fast_area_tag_get(gameSystem.GameLib app, int mode, int hp_chk_mode, int forward_chk_flg)
	{
		int result = -1;
		if (mode == 0)
		{
			return result;
		}
		result = app.btl_ply_max;
		for (int i = 5; i < gameSystem.KEY_DIR_4; i++)
		{
			int emy_idx = this.area_emy_idx_get(app, i);
			if (emy_idx != -1 && (app.btl_chr_flg[emy_idx] & 131072) == 0)
			{
				if ((hp_chk_mode == 0 && app.btl_chr_hp[emy_idx] > 0) || (hp_chk_mode == 1 && app.btl_chr_hp[emy_idx] <= 0))
				{
					if (forward_chk_flg == 0 || app.btl_chr_pos[emy_idx] == 0)
					{
						result = emy_idx;
						break;
					}
				}
			}
		}
		return result;
	}
	private void fast_tag_set(gameSystem.GameLib app, int mode)
	{
		// The target type comes from column 3 of the current skill's data.
		this.fast_tag_set_sub(app, mode, 0, (int)this.skill_data_tbl[app.skillIdxSta][3]);
	}
	/// <summary>
	/// mode 0 picks a party member and any other mode picks an enemy. Both paths end with a filled
	/// target table and area_check set to the chosen character's area.
	/// </summary>
	private void fast_tag_set_sub(gameSystem.GameLib app, int mode, int sel_mode, int target)
	{
		int chr = 0;
		this.btl_target_reset(app);
		app.area_check = 0;
		if (mode == 0)
		{
			if (sel_mode == 0)
			{
				while (true)
				{
					// Self-targeting: target type 2, or skill column 11 equal to -2, selects the
					// character at the front of the action queue.
					if (target == 2 || (int)this.skill_data_tbl[app.skillIdxSta][11] == -2)
					{
						app.selUse = (sbyte)app.btl_act_que_tbl[0];
						break;
					}
					if (chr >= 0 && (app.btl_chr_flg[chr] & 17301504) == 0)
					{
						if (app.btl_com_dat == 3)
						{
							// itemIdx is read only when btl_com_dat is 3, because the && stops
							// evaluation before the lookup otherwise. Items of kind KEY_DIR_31 or
							// 79 take the first member without flags 17301504, whatever that
							// member's HP is.
							if (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == gameSystem.KEY_DIR_31 || this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 79)
							{
								app.selUse = chr;
								break;
							}
						}
						if ((app.btl_com_dat == 3 && (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == gameSystem.KEY_DIR_19 || this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == gameSystem.KEY_DIR_20)) || ((app.btl_com_dat == 2 || app.btl_com_dat == 10) && this.skill_data_tbl[app.skillIdxSta][8] == gameSystem.KEY_DIR_8))
						{
							// Revive-type commands take the first member at or below zero HP that
							// also lacks flag 524288.
							if (app.btl_chr_hp[chr] <= 0 && (app.btl_chr_flg[chr] & 524288) == 0)
							{
								app.selUse = chr;
								break;
							}
						}
						else if (app.btl_chr_hp[chr] > 0)
						{
							// Target types 4, 5 and 6 only accept a living member at position 0.
							if (target == 4 || target == 6 || target == 5)
							{
								if (app.btl_chr_pos[chr] == 0)
								{
									app.selUse = chr;
									break;
								}
							}
							else
							{
								app.selUse = chr;
								break;
							}
						}
					}
					chr++;
					// When the scan passes the last party slot, the fallback is the first living
					// member without flags 17301504. If there is none, selUse keeps its previous
					// value.
					if (chr >= app.btl_ply_max)
					{
						chr = 0;
						while (chr < app.btl_ply_max)
						{
							if (app.btl_chr_hp[chr] > 0 && (app.btl_chr_flg[chr] & 17301504) == 0)
							{
								app.selUse = chr;
								break;
							}
							chr++;
						}
						break;
					}
				}
			}
			// Single-target item and revive cases go through btl_target_set. Every other case lets
			// skl_target_set spread the selection according to the target type.
			if (app.btl_com_dat == 3 && (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == gameSystem.KEY_DIR_31 || this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 79))
			{
				this.btl_target_set(app, (int)app.selUse);
			}
			else if ((app.btl_com_dat == 3 && (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == gameSystem.KEY_DIR_19 || this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == gameSystem.KEY_DIR_20)) || ((app.btl_com_dat == 2 || app.btl_com_dat == 10) && this.skill_data_tbl[app.skillIdxSta][8] == gameSystem.KEY_DIR_8))
			{
				this.btl_target_set(app, (int)app.selUse);
			}
			else
			{
				this.skl_target_set(app, (int)app.selUse, target);
			}
			app.area_check = (sbyte)app.btl_chr_area[(int)app.selUse];
		}
		else
		{
			// A stored choice in com_set_selUse takes priority over searching.
			if (app.com_set_selUse != -1)
			{
				app.selUse = app.com_set_selUse;
				app.area_check = app.com_set_area_check;
			}
			else
			{
				if (sel_mode == 0)
				{
					if (target == 4 || target == 6)
					{
						// Target types 4 and 6 ask for a front-row enemy. Subtracting btl_ply_max
						// turns the character index into an enemy number.
						app.selUse = this.fast_area_tag_get(app, 1, 0, 1) - app.btl_ply_max;
					}
					else
					{
						app.selUse = this.fast_area_tag_get(app, 1, 0, 0) - app.btl_ply_max;
					}
				}
				if (app.selUse >= 0)
				{
					// Enemy areas are numbered from 5, so an enemy in area 7 gives area_check 2.
					app.area_check = (sbyte)(app.btl_chr_area[app.selUse + app.btl_ply_max] - 5);
				}
				else
				{
					app.selUse = 0;
					app.area_check = 0;
				}
			}
			// skl_target_set takes the absolute character index, so btl_ply_max is added back
			// here.
			this.skl_target_set(app, (int)(app.selUse + app.btl_ply_max), target);
		}
	}
	private void tag_sel_draw(gameSystem.GameLib app)
	{
		// Phase 2 shows a stored enemy preselection unless the front-of-queue character has flag
		// 4. Phases 4 and 23 redraw the current table, and phases 6 and 7 rebuild party or enemy
		// targets. tag_set_flg is set whatever the phase.
		switch (app.btl_pha)
		{
		case 2:
		{
			if (app.com_set_selUse != -1 && (app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0)
			{
				this.btl_chr_icade_reset(app);
				this.tag_area_draw(app, app.com_set_selUse + app.btl_ply_max);
			}
			break;
		}
		case 4:
		case 23:
			this.tag_area_draw_sub(app);
			break;
		case 6:
			this.btl_pha_com_sel_chr_set(app);
			break;
		case 7:
			this.btl_pha_com_sel_emy_set(app);
			break;
		}
		app.tag_set_flg = true;
	}
	/// <summary>
	/// For items (btl_com_dat 3) the target type comes from column 1 of the item's effect table;
	/// otherwise it comes from skill column 3.
	/// </summary>
	private void btl_pha_com_sel_chr_set(gameSystem.GameLib app)
	{
		this.btl_target_reset(app);
		this.btl_chr_icade_reset(app);
		if (app.btl_com_dat == 3)
		{
			this.skl_target_set(app, (int)app.selUse, (int)this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]);
			this.tag_area_draw_sub(app);
			return;
		}
		this.skl_target_set(app, (int)app.selUse, (int)this.skill_data_tbl[app.skillIdxSta][3]);
		this.tag_area_draw_sub(app);
	}
	/// <summary>
	/// Colours are reset first and then enemies that cannot be chosen are dimmed to half their base
	/// RGB. For items with effect types 4 to 6, and for skills of type 4 or 6, those are enemies of
	/// size other than 2 that are not at position 0. For attacks and type-5 skills, those are
	/// enemies for which btl_atk_chk returns 0.
	/// </summary>
	private void btl_pha_com_sel_emy_set(gameSystem.GameLib app)
	{
		this.btl_target_reset(app);
		this.btl_chr_icade_reset(app);
		if (app.btl_com_dat == 3)
		{
			int i = app.btl_ply_max;
			while (i < app.btl_chr_max)
			{
				if (app.btl_chr_size[i] != 2 && this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] >= 4 && this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] <= 6 && app.btl_chr_pos[i] != 0)
				{
					this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0] * 0.5f, app.btl_chr_col[i, 1] * 0.5f, app.btl_chr_col[i, 2] * 0.5f, app.btl_chr_alpha_now[i], 0);
				}
				i++;
			}
			this.skl_target_set(app, (int)(app.selUse + app.btl_ply_max), (int)this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]);
		}
		else
		{
			int j = app.btl_ply_max;
			while (j < app.btl_chr_max)
			{
				if (((app.btl_com_dat == 1 || this.skill_data_tbl[app.skillIdxSta][3] == 5) && this.btl_atk_chk(app, j) == 0) || (app.btl_com_dat != 1 && app.btl_chr_size[j] != 2 && (this.skill_data_tbl[app.skillIdxSta][3] == 4 || this.skill_data_tbl[app.skillIdxSta][3] == 6) && app.btl_chr_pos[j] != 0))
				{
					this.g3d_col_set_chr(app, j, app.btl_chr_col[j, 0] * 0.5f, app.btl_chr_col[j, 1] * 0.5f, app.btl_chr_col[j, 2] * 0.5f, app.btl_chr_alpha_now[j], 0);
				}
				j++;
			}
			this.skl_target_set(app, (int)(app.selUse + app.btl_ply_max), (int)this.skill_data_tbl[app.skillIdxSta][3]);
		}
		this.tag_area_draw_sub(app);
	}
	private void tag_area_draw_sub(gameSystem.GameLib app)
	{
		// Only the first tag_set_idx_max slots are read, and -1 marks an empty slot.
		for (int i = 0; i < app.tag_set_idx_max; i++)
		{
			if (app.btl_tag_set_tbl[i] != -1)
			{
				this.tag_area_draw(app, (int)app.btl_tag_set_tbl[i]);
			}
		}
	}
	/// <summary>
	/// Restores base colours, which removes earlier dimming. Enemies are skipped when
	/// btl_short_cut_num is KEY_DIR_2 or more.
	/// </summary>
	private void btl_chr_icade_reset(gameSystem.GameLib app)
	{
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			if (app.btl_short_cut_num < gameSystem.KEY_DIR_2 || i < app.btl_ply_max)
			{
				this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 0);
			}
		}
	}
	private void tag_area_draw(gameSystem.GameLib app, int idx)
	{
		// Party markers are drawn with no draw offset, so they ignore screen scrolling. The offset
		// is restored at the end.
		if (idx < app.btl_ply_max)
		{
			this.set_draw_ofs(0f, 0f);
		}
		if (app.btl_pha == 7 || app.btl_pha == 23 || app.btl_pha == 2 || (app.btl_pha == 6 && this.skill_data_tbl[app.skillIdxSta][11] != -2 && this.skill_data_tbl[app.skillIdxSta][3] != 2) || (app.btl_pha == 4 && (app.btl_moji_flg & 2048) != 0))
		{
			int x = this.pos_x_get(app, idx, (int)app.btl_chr_down_x[idx]);
			int y = this.pos_y_get(app, idx, (int)app.btl_chr_down_y[idx]);
			app.Attack_Target = (sbyte)idx;
			if (app.btl_pha == 7 || app.btl_pha == 23 || app.btl_pha == 6 || app.btl_pha == 2)
			{
				// The moji flag and a one-frame moji_time are set only when none of the bits in
				// 16785408 are set, and never in phase 23.
				if ((app.btl_moji_flg & 16785408) == 0 && app.btl_pha != 23)
				{
					app.btl_moji_flg |= 512;
					app.moji_time = 1;
				}
				if (idx < app.btl_ply_max)
				{
					// A party marker sits 90 pixels above the top of the character.
					y = y - (int)app.btl_chr_height[idx] - 90;
				}
				else
				{
					// Enemy position starts from the foot point minus half the width, with width
					// and height scaled by the draw rate percent, plus offsets for each image from
					// btl_mon_tap_aera_ofs_tbl.
					x = (int)(app.btl_chr_down_x[idx] - (int)(app.btl_chr_width[idx] >> 1) * this.emy_draw_rate_get(app, idx) / 100 + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][0]);
					y = (int)(app.btl_chr_down_y[idx] - (int)app.btl_chr_height[idx] * this.emy_draw_rate_get(app, idx) / 100 + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][1] + 20);
					int add_w = (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][2];
					int w;
					if (app.btl_chr_scale[idx, 0] <= 1.5f)
					{
						y -= (int)(app.btl_chr_pos_ofsz[idx] * 90f);
						w = (int)app.btl_chr_width[idx] + add_w;
					}
					else
					{
						if ((app.btl_chr_flg2[idx] & 4194304) != 0)
						{
							y += (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][4];
						}
						if (app.big_emy_flg && (app.monster_dat_tbl[idx - app.btl_ply_max][gameSystem.KEY_DIR_7] & 4096) != 0)
						{
							y -= gameSystem.KEY_DIR_26;
						}
						// When the scale is above 1.5, the extra size is centred. For example,
						// scale 2.0, width 100 and add_w 20 give x -= 25, w = 120 + 60 = 180, and
						// then x += 90.
						x -= (int)((app.btl_chr_scale[idx, 0] - 1.5f) * (float)app.btl_chr_width[idx]) / 2;
						y -= (int)((app.btl_chr_scale[idx, 1] - 1.5f) * (float)app.btl_chr_height[idx]) / 2 - (int)(app.btl_chr_pos_ofsz[idx] * 90f);
						w = (int)app.btl_chr_width[idx] + add_w + (int)((app.btl_chr_scale[idx, 0] - 1.5f) * (float)(app.btl_chr_width[idx] + add_w));
					}
					x += w / 2;
					// The enemy y is clamped to at least 146 before the 90-pixel lift, and every
					// marker is kept at y 69 or more.
					if (y < 146)
					{
						y = 146;
					}
					y -= 90;
				}
				if (y < 69)
				{
					y = 69;
				}
				// Pattern 243 is the marker, and adding curTim2 makes it bob over time.
				this.draw_ptn_sub(app, 243, x - gameSystem.KEY_DIR_3, y + gameSystem.KEY_DIR_16 + (int)app.curTim2, 100, 100, 0);
			}
			float rate = 1f;
			// Puts the target back at its full base colour so it stands out among dimmed enemies.
			this.g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0] * rate, app.btl_chr_col[idx, 1] * rate, app.btl_chr_col[idx, 2] * rate, app.btl_chr_alpha_now[idx], 0);
		}
		if (idx < app.btl_ply_max)
		{
			this.set_draw_ofs((float)this.screen_ofx, (float)this.screen_ofy);
		}
	}
	/// <summary>
	/// x is clamped to 0, and the gauge is drawn with the same arguments whatever zoku is.
	/// </summary>
	private void stat_emy_hp_draw(gameSystem.GameLib app, int num, int num_max, int zoku, int x, int y, int idx)
	{
		if (x < 0)
		{
			x = 0;
		}
		if (zoku != 0)
		{
			this.stat_gage_draw2(app, num, num_max, x, y, 0, 156);
			return;
		}
		this.stat_gage_draw2(app, num, num_max, x, y, 0, 156);
	}
	private void stat_emy_hp_draw2(gameSystem.GameLib app, int num, int num_max, int zoku, int x, int y, int idx)
	{
		// The icon comes from mon_zoku_icon_tbl by zoku, or pattern 74 when zoku is 0. The gauge
		// is drawn to the right of the icon.
		if (zoku != 0)
		{
			this.draw_ptn_sub(app, this.mon_zoku_icon_tbl[zoku], x - gameSystem.KEY_DIR_6 - gameSystem.KEY_DIR_6, y - 4, gameSystem.KEY_DIR_13, gameSystem.KEY_DIR_13, 0);
			this.stat_gage_draw2(app, num, num_max, x + gameSystem.KEY_DIR_26 + 10, y, 0, 100);
			return;
		}
		this.draw_ptn_sub(app, 74, x - gameSystem.KEY_DIR_6 - gameSystem.KEY_DIR_6, y - 4, gameSystem.KEY_DIR_13, gameSystem.KEY_DIR_13, 0);
		this.stat_gage_draw2(app, num, num_max, x + gameSystem.KEY_DIR_26 + 10, y, 0, 100);
	}
	private void emy_hp_bar_draw(gameSystem.GameLib app, int idx)
	{
		// Uses the same enemy geometry as tag_area_draw, but adds the battle scroll offset
		// btl_scr_ofs_x and skips the 90-pixel lift.
		int x = app.btl_chr_down_x[idx] - (int)(app.btl_chr_width[idx] >> 1) * this.emy_draw_rate_get(app, idx) / 100 + this.shared_data.btl_scr_ofs_x + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][0];
		int y = app.btl_chr_down_y[idx] - (int)app.btl_chr_height[idx] * this.emy_draw_rate_get(app, idx) / 100 + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][1] + 20;
		int add_w = (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][2];
		int w;
		if (app.btl_chr_scale[idx, 0] <= 1.5f)
		{
			y -= (int)(app.btl_chr_pos_ofsz[idx] * 90f);
			w = (int)app.btl_chr_width[idx] + add_w;
		}
		else
		{
			if ((app.btl_chr_flg2[idx] & 4194304) != 0)
			{
				y += (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][4];
			}
			if (app.big_emy_flg && (app.monster_dat_tbl[idx - app.btl_ply_max][gameSystem.KEY_DIR_7] & 4096) != 0)
			{
				y -= gameSystem.KEY_DIR_26;
			}
			x -= (int)((app.btl_chr_scale[idx, 0] - 1.5f) * (float)app.btl_chr_width[idx]) / 2;
			y -= (int)((app.btl_chr_scale[idx, 1] - 1.5f) * (float)app.btl_chr_height[idx]) / 2 - (int)(app.btl_chr_pos_ofsz[idx] * 90f);
			w = (int)app.btl_chr_width[idx] + add_w + (int)((app.btl_chr_scale[idx, 0] - 1.5f) * (float)(app.btl_chr_width[idx] + add_w));
		}
		x += w / 2 - gameSystem.KEY_DIR_ANA_ALL4;
		if (y < 146)
		{
			y = 146;
		}
		// An empty gauge is shown for enemies with flag2 2097152 or flag 131072, except during
		// bcombo_ply_flg; otherwise the displayed HP value hp_write is used.
		if (((app.btl_chr_flg2[idx] & 2097152) != 0 || (app.btl_chr_flg[idx] & 131072) != 0) && !app.bcombo_ply_flg)
		{
			this.stat_emy_hp_draw(app, 0, (int)app.btl_chr_hp_max[idx], (int)app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx);
		}
		else
		{
			this.stat_emy_hp_draw(app, (int)app.btl_chr_hp_write[idx], (int)app.btl_chr_hp_max[idx], (int)app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx);
		}
		this.btl_stat_ptn_draw(app, idx, x + 65, y + gameSystem.KEY_DIR_SC_DN, app.btl_chr_stat[idx]);
	}
	private void btl_skl_motion_reset(gameSystem.GameLib app)
	{
		// Acts only when the front-of-queue character is a party member and other_flg bit 16 is
		// clear. Motion 7 is chosen for status bits 48896 or HP below a fifth of maximum; for
		// example, with a maximum of 250 an HP of 49 gets motion 7.
		if (app.btl_act_que_tbl[0] < app.btl_ply_max && (app.other_flg & 16) == 0)
		{
			if (this.skl_hatudou_motion_type[app.skillIdxSta] == 0)
			{
				if ((app.btl_chr_stat[(int)app.btl_act_que_tbl[0]] & 48896) != 0 || (int)app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] < (int)app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] / 5)
				{
					this.btl_animation_req(app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], 7, 0f, 0);
					return;
				}
				// For motion type 0, skills 106 and 110 request no motion unless the check above
				// fires.
				if (app.skillIdxSta != 106 && app.skillIdxSta != 110)
				{
					this.btl_animation_req(app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], this.motion_chg_chk(app, (int)app.btl_act_que_tbl[0], 0), 0f, 0);
					return;
				}
			}
			else
			{
				if ((app.btl_chr_stat[(int)app.btl_act_que_tbl[0]] & 48896) != 0 || (int)app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] < (int)app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] / 5)
				{
					this.btl_animation_req(app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], 7, 0f, 0);
					return;
				}
				this.btl_animation_req(app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], this.motion_chg_chk(app, (int)app.btl_act_que_tbl[0], 0), 0f, 0);
			}
		}
	}
	private void cha_btl_trans_obj_reset(gameSystem.GameLib app, int chr)
	{
	}
	/// <summary>
	/// Returns 1 when flag2 has any of bits 2304 or the equipment has effect KEY_DIR_8, and 0
	/// otherwise.
	/// </summary>
	private int berserker_chk(gameSystem.GameLib app, int idx)
	{
		int result = 0;
		if ((app.btl_chr_flg2[idx] & 2304) != 0 || this.soubi_kouka_chk(app, idx, gameSystem.KEY_DIR_8) != 0)
		{
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Starts a frame delay. A wait of 0 never fires.
	/// </summary>
	private void ran_critical_flash_req(gameSystem.GameLib app, int wait)
	{
		app.ran_critical_flash_wait = (byte)wait;
	}
	/// <summary>
	/// On the tick that reaches zero, sets other_flg bit 512 and asks for a vibration of 3.
	/// </summary>
	private void ran_critical_flash_chk(gameSystem.GameLib app)
	{
		if (app.ran_critical_flash_wait != 0)
		{
			app.ran_critical_flash_wait -= 1;
			if (app.ran_critical_flash_wait == 0)
			{
				app.other_flg |= 512;
				this.vib_time_set(app, 3);
			}
		}
	}
	/// <summary>
	/// emy_skill_chg_model is read as pairs of skill number and model number. The first pair whose
	/// skill matches gives the model, and no match returns -1.
	/// </summary>
	private int rupi_emy_model_chg_skl_chk(gameSystem.GameLib app, int skl_no)
	{
		int result = -1;
		for (int cnt = this.emy_skill_chg_model.Length / 2, i = 0; i < cnt; i++)
		{
			if ((int)this.emy_skill_chg_model[i * 2] == skl_no)
			{
				result = (int)this.emy_skill_chg_model[i * 2 + 1];
				break;
			}
		}
		return result;
	}
}
