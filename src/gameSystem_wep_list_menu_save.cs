/*
 * Builds and sorts weapon selection lists from the owned-weapon slots in app.scr_hensu, works out
 * weapon experience thresholds and slot-level checks, drives the sideways flick paging shared by
 * menus, draws the menu background, and runs the save menu. The list builders fill either
 * shop_item_list/mnuMax or have_item_list/have_item_list_max, put any fixed entries first, and
 * then call wep_sort_list on the range after them. A flick starts in menu_flick_chk or
 * menu_flick_set and is then advanced frame by frame in menu_flick_ctrl, which commits the cursor
 * move when the slide ends. menu_save_init must run before menu_save_ctrl: it backs up the
 * selection state, registers the menu callbacks and sets sys_menu_pha to 25. menu_save_ctrl then
 * moves through phase 25 (pick a slot), 26 (confirm) and a result phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UICanvas = UnityEngine.Canvas;
using UIImage = UnityEngine.UI.Image;
using UIText = UnityEngine.UI.Text;

public partial class gameSystem
{
	/// <summary>
	/// Fills shop_item_list with candidates and sets shop_price_list to 0 for each one. The order
	/// is: entry 9999 when item 532 is held and mode &gt;= 0; then the character's equipped weapon
	/// as 150 + chr; then every owned slot 0..149 that passes the checks. When mode is negative,
	/// the slot-level test is skipped. sort_start points past the fixed entries, so the sort leaves
	/// them at the top.
	/// </summary>
	private void wep_list_set2(GameLib app, int chr, int sel_list_idx, int mode, int duplicate = 0)
	{
		int sort_start = 0;
		int item_no = 0;
		app.mnuMax = 0;
		if (mode >= 0)
		{
			if (get_have_item_num(app, 532, 0, 0) > 0)
			{
				app.shop_price_list[(int)app.mnuMax] = (int)(sbyte)0;
				short[] item_list = app.shop_item_list;
				short item_pos = app.mnuMax;
				app.mnuMax = (short)((int)item_pos + 1);
				item_list[(int)item_pos] = 9999;
				sort_start = (int)app.mnuMax;
			}
		}
		if (sel_list_idx < 150)
		{
			if (app.scr_hensu[514 + chr] >= 100 && app.scr_hensu[514 + chr] < 260)
			{
				if (mode < 0 || this.chk_wep_slot_lv(app, 150 + chr, mode, 30, sel_list_idx, duplicate) == true)
				{
					app.shop_price_list[(int)app.mnuMax] = (int)(sbyte)0;
					short[] item_list = app.shop_item_list;
					short item_pos = app.mnuMax;
					app.mnuMax = (short)((int)item_pos + 1);
					item_list[(int)item_pos] = (short)(150 + chr);
					sort_start = (int)app.mnuMax;
				}
			}
		}
		for (int i = 0; i < 150; i++)
		{
			// When sel_list_idx names a slot (below 150), that slot is left out so a weapon is
			// never offered as its own partner. An index of 150 or more means an equipped weapon
			// was chosen, and then every slot is considered.
			if (sel_list_idx >= 150 || sel_list_idx != i)
			{
				if (app.scr_hensu[1700 + i] != -1)
				{
					if (mode < 0 || this.chk_wep_slot_lv(app, i, mode, 30, sel_list_idx, duplicate) == true)
					{
						// The low byte of a slot value plus 100 gives the item number, and the
						// high byte is the weapon number used by the param lookups. For example, a
						// value of 0x0305 gives item 105 and weapon 3.
						item_no = (int)((short)(app.scr_hensu[1700 + i] & 255) + 100);
						// Bit chr of column 3 in item_dat_tbl must be set for the item to be
						// usable by this character.
						if ((this.item_dat_tbl[item_no][3] & 1 << chr) != 0)
						{
							app.shop_price_list[(int)app.mnuMax] = (int)(sbyte)0;
							short[] item_list = app.shop_item_list;
							short item_pos = app.mnuMax;
							app.mnuMax = (short)((int)item_pos + 1);
							item_list[(int)item_pos] = (short)i;
						}
					}
				}
			}
		}
		this.wep_sort_list(app, app.shop_item_list, sort_start, (int)app.mnuMax);
	}
	/// <summary>
	/// Lists which of items 44 to 48 are held, after a leading 9999 entry when item 532 is held. It
	/// writes into the same shop_item_list and mnuMax that wep_list_set2 uses.
	/// </summary>
	private void wep_list_set3(GameLib app, int chr, int sel_list_idx)
	{
		int sort_start = 0;
		int[] item_tbl = new int[]
		{
			44,
			45,
			46,
			47,
			48
		};
		app.mnuMax = 0;
		if (get_have_item_num(app, 532, 0, 0) > 0)
		{
			app.shop_price_list[(int)app.mnuMax] = (int)(sbyte)0;
			short[] item_list = app.shop_item_list;
			short item_pos = app.mnuMax;
			app.mnuMax = (short)((int)item_pos + 1);
			item_list[(int)item_pos] = (short)9999;
			sort_start = (int)app.mnuMax;
		}
		for (int i = 0; i < item_tbl.Length; i++)
		{
			if (this.get_have_item_num(app, item_tbl[i], 0, 0) > 0)
			{
				app.shop_price_list[(int)app.mnuMax] = (int)(sbyte)0;
				short[] item_list = app.shop_item_list;
				short item_pos = app.mnuMax;
				app.mnuMax = (short)((int)item_pos + 1);
				item_list[(int)item_pos] = (short)item_tbl[i];
			}
		}
		this.wep_sort_list(app, app.shop_item_list, sort_start, (int)app.mnuMax);
	}
	/// <summary>
	/// Fills have_item_list, which is used for the inventory view. When chr is -1, one equipped
	/// entry (150 + character) is added for each occupied party position in scr_hensu[269..274],
	/// and every owned weapon follows with no user check. Otherwise only that character's equipped
	/// weapon and usable weapons are added.
	/// </summary>
	private void wep_list_set(GameLib app, int chr)
	{
		int sort_start = 0;
		int item_no = 0;
		// Each row is indexed by character. A first value of 0 means the character has no
		// condition; otherwise scr_hensu[row[0]] must be at least row[1]. All rows shown are zero,
		// so every character passes this test.
		int[][] cond_tbl = new int[][]
		{
			new int[]
			{
				0,
				0
			},
			new int[]
			{
				0,
				0
			},
			new int[]
			{
				0,
				0
			},
			new int[]
			{
				0,
				0
			},
			new int[]
			{
				0,
				0
			},
			new int[]
			{
				0,
				0
			}
		};
		app.have_item_list_max = 0;
		if (chr != -1)
		{
			if (app.scr_hensu[514 + chr] >= 100 && app.scr_hensu[514 + chr] < 260)
			{
				if (cond_tbl[chr][0] == 0 || app.scr_hensu[cond_tbl[chr][0]] >= cond_tbl[chr][1])
				{
					short[] item_list = app.have_item_list;
					short item_pos = app.have_item_list_max;
					app.have_item_list_max = (short)((int)item_pos + 1);
					item_list[(int)item_pos] = (short)(150 + chr);
					sort_start = 1;
				}
			}
		}
		else
		{
			for (int i = 0; i < 6; i++)
			{
				// A value of -1 marks an empty party position. Any other value is a character
				// index, used both for the equipped range check and as the 150 + offset.
				if (app.scr_hensu[269 + i] != -1)
				{
					if (app.scr_hensu[514 + app.scr_hensu[269 + i]] >= 100 && app.scr_hensu[514 + app.scr_hensu[269 + i]] < 260)
					{
						if (cond_tbl[(int)app.scr_hensu[269 + i]][0] == 0 || app.scr_hensu[cond_tbl[(int)app.scr_hensu[269 + i]][0]] >= cond_tbl[(int)app.scr_hensu[269 + i]][1])
						{
							short[] item_list = app.have_item_list;
							short item_pos = app.have_item_list_max;
							app.have_item_list_max = (short)((int)item_pos + 1);
							item_list[(int)item_pos] = (short)(150 + (int)app.scr_hensu[269 + i]);
							sort_start++;
						}
					}
				}
			}
		}
		for (int i = 0; i < 150; i++)
		{
			if (app.scr_hensu[1700 + i] != -1)
			{
				item_no = (int)((short)(app.scr_hensu[1700 + i] & 255) + 100);
				if (chr == -1 || (this.item_dat_tbl[item_no][3] & 1 << chr) != 0)
				{
					short[] item_list = app.have_item_list;
					short item_pos = app.have_item_list_max;
					app.have_item_list_max = (short)((int)item_pos + 1);
					item_list[(int)item_pos] = (short)i;
				}
			}
		}
		this.wep_sort_list(app, app.have_item_list, sort_start, (int)app.have_item_list_max);
	}
	/// <summary>
	/// Reorders list[start_idx..sort_max) in place. Entries are grouped by item kind, the groups
	/// are ordered by get_soubi_item_narabi_idx, and within a group entries are ordered by slot
	/// count and then by weapon param 1. Entries before start_idx are never touched. Each entry
	/// must be a slot index below 150, because it is looked up at scr_hensu[1700 + entry].
	/// </summary>
	private void wep_sort_list(GameLib app, short[] list, int start_idx, int sort_max)
	{
		int tmp = 0;
		int[] item_no_tbl = new int[150];
		int kind_max = 0;
		List<short> sort_list = new List<short>(150);
		for (int i = start_idx; i < sort_max; i++)
		{
			for (int j = 0; j < 150; j++)
			{
				// This collects the distinct kinds in the order they first appear. Reaching j ==
				// kind_max means no earlier kind matched, so the kind is appended.
				if (j == kind_max || (int)item_no_tbl[j] == (int)((short)(app.scr_hensu[1700 + (int)list[i]] & 255)))
				{
					if (j == kind_max)
					{
						item_no_tbl[j] = (int)((short)(app.scr_hensu[1700 + (int)list[i]] & 255));
						kind_max++;
					}
					break;
				}
			}
		}
		for (int i = 0; i < kind_max; i++)
		{
			for (int j = i + 1; j < kind_max; j++)
			{
				// This exchange sort swaps whenever an earlier kind has a larger ordering index,
				// which leaves item_no_tbl in ascending order.
				if (this.get_soubi_item_narabi_idx(app, item_no_tbl[i] + 100) > this.get_soubi_item_narabi_idx(app, item_no_tbl[j] + 100))
				{
					tmp = item_no_tbl[i];
					item_no_tbl[i] = item_no_tbl[j];
					item_no_tbl[j] = tmp;
				}
			}
		}
		for (int i = start_idx; i < sort_max; i++)
		{
			int item = (int)((short)(app.scr_hensu[1700 + (int)list[i]] & 255));
			// sort_list holds each kind as one contiguous run. The first entry of a kind is simply
			// appended, because the runs are read back by kind later and their position in
			// sort_list does not matter.
			int last_idx = sort_list.FindLastIndex(delegate(short list_idx)
			{
				return (int)((short)(app.scr_hensu[1700 + (int)list_idx] & 255)) == item;
			});
			if (last_idx == -1)
			{
				sort_list.Add(list[i]);
			}
			else
			{
				int waza_no = (int)this.get_wep_slot_num(app, (short)(app.scr_hensu[1700 + (int)list[i]] >> 8 & 255));
				int wep_param = (int)this.get_wep_param(app, (short)(app.scr_hensu[1700 + (int)list[i]] >> 8 & 255), 1);
				int first_idx = sort_list.FindIndex(delegate(short list_idx)
				{
					return (int)((short)(app.scr_hensu[1700 + (int)list_idx] & 255)) == item;
				});
				int j;
				// The loop scans the run from its end toward its start and inserts after the first
				// entry with fewer slots, or with equal slots and a lower param 1. This keeps each
				// run in ascending order. For example, with slot counts [1,2,3], a new 2 whose
				// param is higher than the existing 2 gives [1,2,new,3]. A new entry that ties on
				// both values goes in front of its equals.
				for (j = last_idx; j >= first_idx; j--)
				{
					if (waza_no > (int)this.get_wep_slot_num(app, (short)(app.scr_hensu[1700 + (int)sort_list[j]] >> 8 & 255)) || (waza_no == (int)this.get_wep_slot_num(app, (short)(app.scr_hensu[1700 + (int)sort_list[j]] >> 8 & 255)) && wep_param > (int)this.get_wep_param(app, (short)(app.scr_hensu[1700 + (int)sort_list[j]] >> 8 & 255), 1)))
					{
						sort_list.Insert(j + 1, list[i]);
						break;
					}
				}
				// If no weaker entry was found, the new entry is the smallest in its run and goes
				// to the run's front.
				if (j < first_idx)
				{
					sort_list.Insert(first_idx, list[i]);
				}
			}
		}
		int out_idx = 0;
		// Copies the runs back in the sorted kind order. Every entry's kind is in item_no_tbl, so
		// exactly sort_max - start_idx values are written.
		for (int i = 0; i < kind_max; i++)
		{
			int start_idx2 = sort_list.FindIndex(delegate(short list_idx)
			{
				return (int)((short)(app.scr_hensu[1700 + (int)list_idx] & 255)) == item_no_tbl[i];
			});
			if (start_idx2 >= 0)
			{
				while (sort_list.Count > start_idx2 && (int)((short)(app.scr_hensu[1700 + (int)sort_list[start_idx2]] & 255)) == item_no_tbl[i])
				{
					list[start_idx + out_idx] = sort_list[start_idx2];
					start_idx2++;
					out_idx++;
				}
			}
		}
	}
	/// <summary>
	/// Only resets the menu entry count to zero.
	/// </summary>
	private void custom_item_list_set(GameLib app, int mode)
	{
		app.mnuMax = 0;
	}
	/// <summary>
	/// The rate rises linearly from 0.5 at atk 0 to 1.0 at atk 100, so the need is atk * (0.5 +
	/// atk/200). For example, atk 40 gives rate 0.7 and 28; atk 200 gives 300; atk 400 gives 1000,
	/// which is clamped to 999.
	/// </summary>
	private int get_wep_next_exp(int atk)
	{
		float rate = 0.5f + (float)atk / 100f * 0.5f;
		int exp = (int)((float)atk * rate);
		if (exp > 999)
		{
			exp = 999;
		}
		return exp;
	}
	/// <summary>
	/// Passes the value returned by get_equ_wep_atk with argument 3 into the shared formula. The
	/// overloads with add_lv forward the extra level to the lookup.
	/// </summary>
	private int get_equ_wep_next_exp(GameLib app, int chr)
	{
		int equ_wep_atk = this.get_equ_wep_atk(app, chr, 3);
		return this.get_wep_next_exp(equ_wep_atk);
	}
	private int get_equ_wep_next_exp(GameLib app, int chr, int add_lv)
	{
		int equ_wep_atk = this.get_equ_wep_atk(app, chr, 3, add_lv);
		return this.get_wep_next_exp(equ_wep_atk);
	}
	private int get_have_wep_next_exp(GameLib app, int list_idx)
	{
		int have_wep_atk = this.get_have_wep_atk(app, list_idx, 3);
		return this.get_wep_next_exp(have_wep_atk);
	}
	private int get_have_wep_next_exp(GameLib app, int list_idx, int add_lv)
	{
		int have_wep_atk = this.get_have_wep_atk(app, list_idx, 3, add_lv);
		return this.get_wep_next_exp(have_wep_atk);
	}
	/// <summary>
	/// An index of 150 or more reads character (list_idx - 150)'s equipped weapon from
	/// scr_hensu[1694 + ...]; a lower index reads the high byte of the slot value. Only mode 1 is
	/// checked, and it reports the maximum once param 1 reaches 999. Every other mode returns
	/// false.
	/// </summary>
	private bool chk_wep_lv_max(GameLib app, int list_idx, int mode)
	{
		int wep_no;
		if (list_idx >= 150)
		{
			wep_no = app.scr_hensu[1694 + (list_idx - 150)];
		}
		else
		{
			wep_no = (int)((short)(app.scr_hensu[1700 + list_idx] >> 8 & 255));
		}
		bool result = false;
		if (mode == 1)
		{
			if ((int)this.get_wep_param(app, (short)wep_no, 1) >= 999)
			{
				result = true;
			}
		}
		return result;
	}
	/// <summary>
	/// Param 10+i is treated as slot i's kind and param 2+i as its level, for the four slots. With
	/// slot_type 0, the weapon passes if any slot other than kind 42 has level &gt;= lv and that
	/// kind is not already on the selected weapon. With a specific slot_type, only slots of that
	/// kind count. A nonzero duplicate lets a kind the selected weapon already has still pass.
	/// </summary>
	private bool chk_wep_slot_lv(GameLib app, int list_idx, int slot_type, int lv, int sel_list_idx, int duplicate = 0)
	{
		int wep_no;
		if (list_idx >= 150)
		{
			wep_no = app.scr_hensu[1694 + (list_idx - 150)];
		}
		else
		{
			wep_no = (int)((short)(app.scr_hensu[1700 + list_idx] >> 8 & 255));
		}
		bool result = false;
		int slot;
		if (slot_type == 0)
		{
			for (int i = 0; i < 4; i++)
			{
				slot = (int)this.get_wep_param(app, (short)wep_no, 10 + i);
				if (slot > 0)
				{
					if (slot != 42)
					{
						if ((int)this.get_wep_param(app, (short)wep_no, 2 + i) >= lv)
						{
							result = true;
							// A slot whose kind is already held resets the result and the loop
							// tries the next slot. The first slot that qualifies ends the loop
							// with true.
							if (this.chk_have_wep_slot(app, sel_list_idx, slot) == true && duplicate == 0)
							{
								result = false;
							}
							else
							{
								break;
							}
						}
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < 4; i++)
			{
				if ((int)this.get_wep_param(app, (short)wep_no, 10 + i) == slot_type)
				{
					if ((int)this.get_wep_param(app, (short)wep_no, 2 + i) >= lv)
					{
						result = true;
					}
				}
			}
			if (result && this.chk_have_wep_slot(app, sel_list_idx, slot_type) && duplicate == 0)
			{
				result = false;
			}
		}
		return result;
	}
	/// <summary>
	/// The capacity is 100 plus 10 for each item 531 held, capped at 150, which matches the 150
	/// slots. For example, 3 held gives 130, and 5 or more gives 150.
	/// </summary>
	private int get_now_wep_have_max(GameLib app)
	{
		int have_max = 100;
		have_max += this.get_have_item_num(app, 531, 0, 0) * 10;
		if (have_max > 150)
		{
			have_max = 150;
		}
		return have_max;
	}
	/// <summary>
	/// Rolls an optional bonus for item_no (which has 100 added). Row[0] of -1 means the item has
	/// none. Otherwise the chance is row[1] percent, the kind is row[0], and the value is row[2] +
	/// srnd % row[3]. Returns 1 when a bonus was written.
	/// </summary>
	private int wep_yusen_option_set(GameLib app, int item_no, short[] data, int mode = 0)
	{
		int result = 0;
		item_no -= 100;
		if (this.wep_yusen_kouka_tbl[item_no][0] != -1)
		{
			if ((int)(checked((short)(this.srnd(app) % 100L))) < (int)this.wep_yusen_kouka_tbl[item_no][1])
			{
				// Mode 0 moves the pairs at 0-1, 2-3 and 4-5 up one pair so the new bonus goes
				// first. Whatever was at 6-7 is dropped, and data must hold at least 8 entries.
				// Other modes overwrite pair 0.
				if (mode == 0)
				{
					for (int i = 2; i >= 0; i--)
					{
						data[(i + 1) * 2] = data[i * 2];
						data[(i + 1) * 2 + 1] = data[i * 2 + 1];
					}
				}
				data[0] = (short)this.wep_yusen_kouka_tbl[item_no][0];
				data[1] = (short)(this.srnd(app) % this.wep_yusen_kouka_tbl[item_no][3] + this.wep_yusen_kouka_tbl[item_no][2]);
				result = 1;
			}
		}
		return result;
	}
	/// <summary>
	/// Returns 0 when idle, 1 when a slide starts or is still running, 2 for a forward flick while
	/// on the last item (sel == max), and 3 for a backward flick while on item 0. Drag codes 10 to
	/// 13 set speed -1, which menu_flick_ctrl turns into sel + add, and codes 2 to 5 set speed 1.
	/// When max is 0 or less, flicks are ignored.
	/// </summary>
	private int menu_flick_chk(GameLib app, int sel, int max)
	{
		int dr_btn;
		int drag_p1;
		int drag_p2;
		int drag_p3;
		int drag_p4;
		int drag_p5;
		int result = 0;
		if (app.menu_pos_spd_x == 0)
		{
			dr_btn = this.drag_ctrl(0, out drag_p1, out drag_p2, out drag_p3, out drag_p4, out drag_p5, true, 15, 6);
			if (dr_btn == 0 || dr_btn == 19)
			{
				app.menu_pos_add_x = 0;
			}
			else if (max > 0)
			{
				if (dr_btn >= 10 && dr_btn <= 13)
				{
					if (sel == max)
					{
						result = 2;
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
						result = 1;
					}
				}
				else if (dr_btn >= 2 && dr_btn <= 5)
				{
					if (sel == 0)
					{
						result = 3;
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
						result = 1;
					}
				}
			}
		}
		else
		{
			// While a slide is running, drag input is not read, so a second flick cannot start
			// until the slide finishes.
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Each frame this moves menu_pos_add_x 85% of the way toward 960 * speed, limited to 100 per
	/// frame. For speed 1, the offset goes 0, 100, ... 900, then 951 and 958. The slide finishes
	/// once the gap measured before the step is under 10, which stops it before integer steps
	/// shrink to zero. It then shifts sel by -speed * add and clears the slide state, returning 1.
	/// </summary>
	private int menu_flick_ctrl(GameLib app, ref int sel, int add)
	{
		int result = 0;
		if (app.menu_pos_spd_x != 0)
		{
			int diff = 960 * app.menu_pos_spd_x - app.menu_pos_add_x;
			int step = diff * 85 / 100;
			if (step > 100)
			{
				step = 100;
			}
			else if (step < -100)
			{
				step = -100;
			}
			app.menu_pos_add_x += step;
			if ((app.menu_pos_spd_x < 0 && diff > -10) || (app.menu_pos_spd_x > 0 && diff < 10))
			{
				sel = sel - (short)(app.menu_pos_spd_x * add);
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				result = 1;
			}
		}
		return result;
	}
	/// <summary>
	/// Sets a jump target of jump_idx * disp_max and chooses the slide direction. With loop 0, a
	/// target after idx_start slides forward (speed -1) and any other target slides back. A nonzero
	/// loop reverses this, so wrapping from the last slot to slot 0 still slides forward, in the
	/// direction of the flick.
	/// </summary>
	private void menu_flick_set(GameLib app, int jump_idx, int idx_start, int disp_max, int loop)
	{
		app.menu_flick_jump_idx = jump_idx * disp_max;
		if (app.menu_flick_jump_idx > idx_start)
		{
			if (loop == 0)
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			}
			else
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
		}
		else if (loop == 0)
		{
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = 1;
		}
		else
		{
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = -1;
		}
	}
	/// <summary>
	/// The jump index and jump cursor use -1 to mean no pending page jump.
	/// </summary>
	private void menu_flick_init(GameLib app)
	{
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
	}
	/// <summary>
	/// Tiles pattern 89 over a 10 by 6 grid, then adds a seventh row cut 32 pixels shorter. It then
	/// lays a gradient fill and a window frame over the full 960 by 640 area.
	/// </summary>
	private void draw_menu_back(GameLib app)
	{
		int wmn_ptn_w = this.get_ptn_width(app, 89);
		int wmn_ptn_h = this.get_ptn_height(app, 89);
		int ptn_idx = 89 * 4;
		int idx = app.all_idx[89];
		int ofs_x = app.all_ptn[ptn_idx];
		int ofs_y = app.all_ptn[ptn_idx + 1];
		int ptn_w = app.all_ptn[ptn_idx + 2];
		int ptn_h = app.all_ptn[ptn_idx + 3];
		for (int i = 0; i < 10; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				this.SprReq(idx, i * wmn_ptn_w, j * wmn_ptn_h, ofs_x, ofs_y, ptn_w, ptn_h, 0, 0, 100, 100, 0, -1, 0);
			}
		}
		for (int i = 0; i < 10; i++)
		{
			this.SprReq(idx, i * wmn_ptn_w, 6 * wmn_ptn_h, ofs_x, ofs_y, ptn_w, ptn_h - 32, 0, 0, 100, 100, 0, -1, 0);
		}
		this.fillRectGradationRGB(0, 0, 960, 640, 0, 0, 0, 70, 0);
		this.window_draw(app, 0, 0, 960, 640, 512, 11, 100);
	}
	private void title_menu_back(GameLib app)
	{
		// The background is drawn while the menu animation is running or before the title menu has
		// ended.
		if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
		{
			this.draw_menu_back(app);
		}
	}
	private void title_menu_back_end(GameLib app)
	{
	}
	/// <summary>
	/// Copies the selection fields into their bk_ slots so that backing out from a title jump can
	/// restore them. It also loads the cursor from sys_save[4]. Outside a title jump it registers
	/// the save menu's control, draw and return callbacks; with a title jump it sets gamPha to 25
	/// instead. After a clear save or a taiken save, the soft-key mode is 9.
	/// </summary>
	private void menu_save_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		app.selSys = 0;
		app.menu_csr = (int)app.sys_save[4];
		app.menu_idx_start = app.menu_csr;
		this.save_item_make(app);
		if (app.title_jump == 0)
		{
			this.add_menu(new gameSystem.Delegate(this.menu_save_ctrl), new gameSystem.Delegate(this.menu_save_draw), new gameSystem.Delegate(this.menu_save_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = 25;
		}
		if (app.clr_save_flg != 0)
		{
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		if (app.taiken_save_flg != 0)
		{
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		app.genCnt = 0;
		app.genFlg = 0;
		app.selGrp = 1;
		app.selEqu = 3;
		app.selEqu = 5;
		// With five save entries, a stored cursor at 5 or beyond falls back to the first entry.
		if (app.menu_csr >= app.selEqu)
		{
			app.menu_csr = 0;
		}
		app.menu_title = "セーブ";
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		app.sys_menu_pha = 25;
	}
	private void menu_save_ctrl(GameLib app)
	{
		int touch_dec = 0;
		int ret_done = 0;
		long game_time = 0L;
		int key_idx = 0;
		// During the kakin shop states 2 and 3, or during gatya, bit 67108864 is set in cptDrw on
		// every frame.
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0)
		{
			app.cptDrw |= 67108864;
		}
		// Input is handled only when no menu animation is running and the title menu has not
		// ended.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{
			int ret;
			if (app.sys_menu_pha == 25)
			{
				ret = this.menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
				if (ret == 0)
				{
					// The page buttons split selEqu entries into pages of at most ONE_PAGE_SAVE,
					// and jump_idx is the number of entries per button. For example, if one_page
					// comes out as 5, jump_idx is 1 and button 3 targets index 2, clamped to the
					// last entry.
					int one_page = app.selEqu;
					if (one_page >= this.ONE_PAGE_SAVE)
					{
						one_page = this.ONE_PAGE_SAVE;
					}
					int jump_idx = app.selEqu / one_page;
					ret = this.page_window_touch_ctrl(app, 480, 83, 28, 36, one_page, app.menu_csr);
					if (ret > 0)
					{
						jump_idx = (ret - 1) * jump_idx;
						if (jump_idx >= app.selEqu)
						{
							jump_idx = app.selEqu - 1;
						}
						// Tapping the button for the page already shown only resets the touch
						// state. Any other button slides to the target.
						if (ret - 1 != app.menu_idx_start)
						{
							this.snd_req_sub(app, 23, 1);
							this.menu_flick_set(app, jump_idx, app.menu_idx_start, 1, 0);
						}
						else
						{
							this.page_window_touch_init(app);
						}
					}
				}
				else if (ret == 2)
				{
					// These are the wraparound cases: a forward flick past the last slot goes to
					// slot 0, and a backward flick before slot 0 goes to the last slot.
					this.menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
				}
				else if (ret == 3)
				{
					this.menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
				}
				if (app.genCnt == 0)
				{
					if (app.selGrp != 0 || app.title_jump != 0)
					{
						app.menu_sel = this.menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
					}
					else
					{
						app.menu_sel = -1;
					}
				}
				else
				{
					app.menu_sel = -1;
				}
				ret = this.menu_flick_ctrl(app, ref app.menu_csr, 1);
				if (ret != 0)
				{
					// When a slide started by menu_flick_set ends, the cursor lands on the jump
					// target and not on the single step that menu_flick_ctrl applied.
					if (app.menu_flick_jump_idx >= 0)
					{
						app.menu_idx_start = (app.menu_csr = app.menu_flick_jump_idx);
						app.menu_flick_jump_idx = -1;
					}
					else
					{
						app.menu_idx_start = app.menu_csr;
					}
				}
				if (app.selGrp != 0 || app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0 || app.genCnt != 0)
				{
					// When a slot has been picked and bits 768 are not set in joyTrg, the menu
					// moves to confirmation phase 26 with the first choice selected.
					if (app.menu_sel != -1 && (app.joyTrg & 768L) == 0L && app.genCnt == 0)
					{
						app.selAsk = 0;
						this.sel_ctrl_init(app, 1, (int)app.selAsk, 2);
						app.sys_menu_pha = 26;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.joy_wait = 3L;
					}
					else if (app.genCnt != 0)
					{
						// Handles a two-choice prompt shown while genCnt is nonzero. Touching the
						// highlighted choice confirms it, and in touch mode touching the other
						// choice both selects and confirms. Confirming choice 0 at level 1 sets
						// gamPha to 5. Any other answer steps genCnt down, with 0 as the floor.
						if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 786432L) != 0L)
						{
							key_idx = this.get_sc_key_idx(app.joyTrg & 786432L) - 4;
							if ((int)app.genFlg != key_idx)
							{
								app.genFlg = (sbyte)key_idx;
								if (this.touch_mode == 0)
								{
									this.snd_req_sub(app, 22, 1);
								}
								else
								{
									touch_dec = 1;
								}
							}
							else
							{
								touch_dec = 1;
							}
						}
						if ((app.joyTrg & 1280L) != 0L || touch_dec != 0)
						{
							if ((app.joyTrg & 1024L) != 0L || touch_dec != 0)
							{
								this.snd_req_sub(app, 23, 1);
								if (app.genCnt == 1 && (int)app.genFlg == 0)
								{
									app.gamPha = 5;
								}
								else
								{
									if (app.clr_save_flg == 0)
									{
										app.sftKeyChg = 3;
									}
									else
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									if (app.taiken_save_flg != 0)
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									app.genCnt--;
									if (app.genCnt < 0)
									{
										app.genCnt = 0;
									}
								}
							}
							else
							{
								this.snd_req_sub(app, 23, 1);
								if (app.clr_save_flg == 0)
								{
									app.sftKeyChg = 3;
								}
								else
								{
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								if (app.taiken_save_flg != 0)
								{
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								app.genCnt--;
								if (app.genCnt < 0)
								{
									app.genCnt = 0;
								}
							}
						}
						else if ((app.joyCnt & 192L) != 0L && (int)app.genCnt <= 2)
						{
							app.genFlg = (sbyte)(app.genFlg + 1 & 1);
							this.snd_req_sub(app, 22, 1);
						}
						// Unless the prompt is still at level 1, the frame ends here and the
						// title-jump cancel handling below is skipped.
						if (app.genCnt != 1)
						{
							return;
						}
					}
				}
			}
			else if (app.sys_menu_pha == 26)
			{
				game_time = this.now_get_game_time(app);
				if ((app.joyTrg & 786432L) != 0L)
				{
					// Uses the same touch rule as the prompt above: touching the highlighted
					// choice confirms it.
					key_idx = this.get_sc_key_idx(app.joyTrg & 786432L) - 4;
					if ((int)app.selAsk != key_idx)
					{
						app.selAsk = (short)key_idx;
						this.sel_ctrl_init(app, 1, (int)app.selAsk, 2);
						if (this.touch_mode == 0)
						{
							this.snd_req_sub(app, 22, 1);
						}
						else
						{
							touch_dec = 1;
						}
					}
					else
					{
						touch_dec = 1;
					}
				}
				else
				{
					app.selAsk = (short)this.sel_ctrl(app);
				}
				if ((app.joyTrg & 256L) != 0L)
				{
					this.snd_req_sub(app, 23, 1);
					app.sys_menu_pha = 25;
					ret_done = 1;
					if (app.clr_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & 1024L) != 0L || touch_dec != 0)
				{
					app.sys_menu_pha = 25;
					ret_done = 1;
					app.joy_wait = 3L;
					this.snd_req_sub(app, 23, 1);
					if (app.clr_save_flg != 0 || app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					if (app.selAsk == 0)
					{
						// In a kakin or review jump with the kakin shop closed, scr_hensu 7, 276
						// and 277 are cleared before saving. After saving they are restored from
						// keep_msg_game, so the written save holds the cleared values.
						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							if (app.kakin_shop_flg == 0)
							{
								app.scr_hensu[7] = 1;
								app.scr_hensu[276] = 0;
								app.scr_hensu[277] = 0;
							}
						}
						app.startGameTime = this.currentTimeMillis();
						// Menu entries 3 and up map to save slot index + 1, because slot 3 is
						// skipped here and written again on every save by the next call.
						if (app.menu_sel < 3)
						{
							ret = this.game_save(app, game_time, app.menu_sel);
						}
						else
						{
							ret = this.game_save(app, game_time, app.menu_sel + 1);
						}
						this.game_save(app, game_time, 3);
						this.save_item_make(app);
						// A positive result from game_save goes to the success phase 27 and sends
						// analytics. Any other result goes to the failure phase 28.
						if (ret > 0)
						{
							app.sys_menu_pha = 27;
							this.analytics_item_send(app);
						}
						else
						{
							app.sys_menu_pha = 28;
						}
						this.menu_ret_cancel_flg = 1;
						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							if (app.kakin_shop_flg == 0)
							{
								app.scr_hensu[276] = (short)app.keep_msg_game[0];
								app.scr_hensu[277] = (short)app.keep_msg_game[1];
								app.scr_hensu[7] = (short)app.keep_msg_game[2];
							}
							else
							{
								app.kakin_shop_flg = 3;
							}
						}
					}
				}
			}
			else if (app.sys_menu_pha == 28)
			{
				// Any key in mask 17664 closes the failure message, returns to slot selection and
				// restores the soft-key mode.
				if ((app.joyTrg & 17664L) != 0L)
				{
					if ((app.joyTrg & 256L) != 0L)
					{
						this.snd_req_sub(app, 23, 1);
					}
					else
					{
						this.snd_req_sub(app, 23, 1);
					}
					if (app.clr_save_flg == 0)
					{
						app.sftKeyChg = 3;
					}
					else
					{
						app.sftKeyChg = 9;
					}
					if (app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					app.sys_menu_pha = 25;
					app.joy_wait = 3L;
					this.menu_ret_cancel_flg = 0;
					ret_done = 1;
					if (app.kakin_jump_flg != 0 || app.review_flg != 0)
					{
						if (app.kakin_shop_flg != 0)
						{
							app.kakin_shop_flg = 2;
						}
					}
				}
			}
			else if ((app.joyTrg & 17664L) != 0L)
			{
				if ((app.joyTrg & 256L) != 0L)
				{
					this.snd_req_sub(app, 23, 1);
				}
				else
				{
					this.snd_req_sub(app, 23, 1);
				}
				if (app.clr_save_flg == 0)
				{
					app.sftKeyChg = 3;
				}
				else
				{
					app.sftKeyChg = 9;
				}
				if (app.taiken_save_flg != 0)
				{
					app.sftKeyChg = 9;
				}
				app.genCnt = 0;
				app.sftKeyChg2 = 0;
				app.sys_menu_pha = 25;
				app.joy_wait = 3L;
				this.menu_ret_cancel_flg = 0;
				ret_done = 1;
				if (app.kakin_jump_flg != 0 || app.review_flg != 0)
				{
					this.menu_save_ret(app);
					if (app.review_flg == 0 && app.kakin_jump_flg != 3)
					{
						// Unless this is a review jump or kakin_jump_flg is 3, the jump flag plus
						// 5 becomes the next kakin request.
						this.kakin_req_flg = (int)app.kakin_jump_flg + 5;
						this.back_draw_cnt = 3;
					}
					app.selSys = 0;
					app.selGrp = 0;
					app.kakin_jump_flg = 0;
					if (app.kakin_shop_flg == 0)
					{
						app.mnuFlg = 0;
						app.cptDrw &= -33;
						app.scr_hensu[7] = 0;
					}
					else
					{
						app.kakin_shop_flg = 1;
					}
					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					if (app.review_flg != 0)
					{
						this.review_jump_set(app);
					}
					else
					{
						app.menu_title = "ＳＨＯＰ";
					}
					this.kakin_sel_ctrl_init(app, (int)app.selGrp);
				}
				else if (app.kakin_gatya_flg > 0)
				{
					app.selOpt = 1;
					this.menu_save_ret(app);
					app.selOpt = 0;
					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					this.menu_flick_init(app);
					this.page_window_touch_init(app);
					app.menu_title = "ＳＨＯＰ";
				}
			}
		}
		// Handles cancel during a title jump, on a frame where no earlier branch already consumed
		// the input. A normal cancel restores the backed-up selection, game phase and music, and
		// clears title_jump. After a clear save or a taiken save, cancel instead opens the level-1
		// prompt with choice 1 highlighted.
		if (app.title_jump != 0)
		{
			if (app.menu_act_time == 0)
			{
				if (ret_done == 0)
				{
					if (app.sys_menu_pha == 25)
					{
						if (app.genCnt == 0)
						{
							if ((app.joyTrg & 256L) != 0L)
							{
								this.snd_req_sub(app, 23, 1);
								if (app.clr_save_flg == 0 && app.taiken_save_flg == 0)
								{
									app.selNum = app.bk_selNum;
									app.selVec = app.bk_selVec;
									app.selMax = app.bk_selMax;
									app.selXlen = app.bk_selXlen;
									app.selLoopMode = app.bk_selLoopMode;
									app.gamPha = (int)app.bk_gamPha;
									this.bgm_req(app, app.bk_bgm);
									app.sftKeyChg = 3;
									app.sftKeyChg2 = 0;
									if (app.title_jump != 0)
									{
										app.sftKeyChg2 = 20;
										app.sync_time = 55;
										app.mnuFlg &= -49;
										app.map_rewrite_flg = 1;
										app.scr_hensu[7] = 0;
									}
									this.sel_ctrl_sub_init(app, 1, (int)app.selSys, 5, 1, 1);
									app.title_jump = 0;
								}
								else
								{
									app.genCnt = 1;
									app.genFlg = 1;
									app.sftKeyChg = 3;
									app.sftKeyChg2 = 0;
								}
							}
						}
					}
				}
			}
		}
	}
}
