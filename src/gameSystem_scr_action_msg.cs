/*
 * Runs a byte-coded event script and its message-command stream. scr_action_chk_sub walks blocks
 * of condition and action opcodes: conditions lower a per-block hit result, and set actions change
 * flags, variables, items or characters. chk_scr_dat and chk_scr_msg locate a backslash-prefixed
 * decimal label in scr_data, and cmd_dat_get parses "(name=value,...)" lists, which msg_game_set
 * consumes. msg_jmp_chk turns a pending jump either into a new scr_msg_idx found by chk_scr_msg or
 * into a map warp request. All of them share state through GameLib fields such as scr_hensu,
 * scr_flg, scr_msg_idx and str_num_idx.
 */
using System;
using System.Text;

public partial class gameSystem
{
	/// <summary>
	/// Each block starts with a header byte (255, 254 or 228) followed by base_size header bytes,
	/// and the next header closes it. With makFlg other than 1, the call returns the first block
	/// whose conditions all hit, or -1 once a 254 header is reached first. makFlg 2 resumes from
	/// scr_hensu[2]. makFlg 1 records every block and returns 0 at the 254 header. Set opcodes act
	/// only when chk_mode is 0.
	/// </summary>
	private int scr_action_chk_sub(GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
	{
		int code;
		int param;
		int value;
		int step;
		int cond_code;
		int flg_val;
		int mode;
		int chr_ofs;
		int chr_hit;
		int tbl_idx;
		int count;
		int pos_x;
		int pos_y;
		int width;
		int height;
		bool hit_pos;
		int other_ply = 0;
		int keep_flg = 0;
		int obj_all = 0;
		// Keeps only the low 16 bits, so a negative index such as -2 becomes offset 65534.
		start_idx &= 0xffff;
		app.set_par_flg = 0;
		app.makFlgCnt = 0;
		app.makWorpCnt = 0;
		app.makObjCnt = 0;
		app.makMstCnt = 0;
		app.makMedalCnt = 0;
		// If scr_hensu[11] is neither plyIdx nor 200, other_ply is set. Every block then misses
		// unless opcode 238, or opcode 232 mode 0, set keep_flg inside it.
		if (makFlg == 2)
		{
			start_idx = app.scr_hensu[2] & 0xFFFF;
			app.scr_hensu[3] = 0;
			if (app.scr_hensu[11] != app.plyIdx && app.scr_hensu[11] != 200)
			{
				other_ply = 1;
			}
		}
		int blk_idx = start_idx;
		int blk_code = get_byte_code(app, start_idx);
		// A saved resume point that sits on the 254 terminator means the scan is finished, so the
		// saved offset is cleared.
		if (makFlg == 2 && blk_code == 254)
		{
			app.scr_hensu[2] = 0;
			return -1;
		}
		int hit = 1;
		int no_set = 0;
		// no_set blocks opcodes 232 to 235 for this block when the byte after the header is 13 and
		// scr_flg[2] is nonzero. It is recomputed at every header.
		if (get_byte_code(app, start_idx + 1) == 13 && app.scr_flg[2] != 0)
		{
			no_set = 1;
		}
		start_idx += base_size;
		while (true)
		{
			code = get_byte_code(app, start_idx);
			if (code == 255 || code == 254 || code == 228)
			{
				if (hit == 1 && other_ply == 1 && keep_flg == 0)
				{
					hit = 0;
				}
				keep_flg = 0;
				// The 254 header ends the scan even without a hit. makFlg 2 saves the index of
				// this next header so the following call continues after the returned block.
				if (makFlg != 1 && (hit != 0 || code == 254))
				{
					if (makFlg == 2)
					{
						app.scr_hensu[2] = (short)start_idx;
					}
					if (hit != 0)
					{
						return blk_idx;
					}
					return -1;
				}
				if (makFlg == 1)
				{
					if (blk_code == 228)
					{
						// For 228 blocks, the high nibble of the header byte at blk_idx+3 selects
						// the list. For example, byte 0xD3 shifted right by 4 gives 13, the warp
						// list.
						int obj_type = get_byte_code(app, blk_idx + 3);
						obj_type >>= 4;
						if (obj_all != 0 || obj_type == 13)
						{
							switch (obj_type)
							{
							case 13:
								app.makWorpIdx[app.makWorpCnt] = ((hit == 1) ? blk_idx : 0);
								app.makWorpCnt++;
								break;
							case 1:
								app.makMstIdx[app.makMstCnt] = ((hit == 1) ? blk_idx : 0);
								app.makMstCnt++;
								break;
							default:
								app.makObjIdx[app.makObjCnt] = ((hit == 1) ? blk_idx : 0);
								app.makObjCnt++;
								break;
							}
						}
					}
					else if (app.makFlgCnt < 200)
					{
						// Non-228 blocks fill makFlgIdx with at most 200 entries. A missed block
						// stores 0 rather than being skipped, so each slot stays aligned with the
						// block order.
						app.makFlgIdx[app.makFlgCnt] = ((hit == 1) ? blk_idx : 0);
						app.makFlgCnt++;
					}
					if (code == 254)
					{
						return 0;
					}
				}
				// Per-block state starts fresh here. This header becomes the new block, and its
				// header bytes are skipped.
				hit = 1;
				no_set = 0;
				if (get_byte_code(app, start_idx + 1) == 13 && app.scr_flg[2] != 0)
				{
					no_set = 1;
				}
				blk_idx = start_idx;
				start_idx += base_size;
				blk_code = code;
				obj_all = 0;
			}
			else
			{
				flg_val = 0;
				step = 0;
				// Each case sets step to the bytes it consumed, including the opcode but not a
				// trailing terminator byte of 228 or more.
				switch (code)
				{
				// 252 requires each listed flag to be 0, and 253 requires it to be 1. For 253 and
				// indices 6 to 9, the flag must equal itself with bit scr_flg[10] set, so only
				// that bit is tested. For example, scr_flg[10]=2 and scr_flg[7]=1 give an expected
				// value of 5, so the block misses.
				case 252:
				case 253:
					if (code == 253)
					{
						flg_val = 1;
					}
					param = -1;
					step = 1;
					// The first pass only reads a parameter (param is -1). Each parameter is
					// tested on the following pass, and the loop stops at a byte of 228 or more.
					do
					{
						if (param != -1)
						{
							if (flg_val != 0)
							{
								if (param >= 6 && param <= 9)
								{
									flg_val = app.scr_flg[param] | 1 << app.scr_flg[10];
								}
								else
								{
									flg_val = 1;
								}
							}
							// Indices 54, 65 and 58 are read from world_flg_ride_map_get with 1, 3
							// and 2 instead of from scr_flg.
							if (param == 54)
							{
								if (world_flg_ride_map_get(app, 1) != flg_val)
								{
									hit = 0;
								}
							}
							else if (param == 65)
							{
								if (world_flg_ride_map_get(app, 3) != flg_val)
								{
									hit = 0;
								}
							}
							else if (param == 58)
							{
								if (world_flg_ride_map_get(app, 2) != flg_val)
								{
									hit = 0;
								}
							}
							else if ((int)app.scr_flg[param] != flg_val)
							{
								hit = 0;
							}
						}
						code = get_byte_code(app, start_idx + step);
						if (code < 228)
						{
							param = get_byte_code(app, start_idx + step);
							step++;
						}
					}
					while (code < 228);
					break;
				case 240:
				case 241:
				case 242:
				case 243:
				case 244:
				case 245:
					// The opcode is passed through as the comparison kind, and the next two bytes
					// are the flag index and the operand.
					cond_code = code;
					code = get_byte_code(app, start_idx + 1);
					value = get_byte_code(app, start_idx + 2);
					if (chk_flg(app, code, value, cond_code) == 0)
					{
						hit = 0;
					}
					step = 3;
					break;
				case 229:
				case 230:
				case 246:
				case 247:
				case 248:
				case 249:
				case 250:
				case 251:
					cond_code = code;
					code = get_byte_code(app, start_idx + 1);
					value = get_byte_code(app, start_idx + 2);
					// Before testing variable 307 with opcode 247, the variable is refreshed: it
					// gets chk_event's result, or 9999 when scr_flg[230+value] is set.
					if (code == 307 && cond_code == 247)
					{
						if (app.scr_flg[230 + value] == 0)
						{
							app.scr_hensu[307] = (short)chk_event(app, 4, app.scr_hensu[299]);
						}
						else
						{
							app.scr_hensu[307] = 9999;
						}
					}
					if (chk_hensu(app, code, value, cond_code) == 0)
					{
						hit = 0;
					}
					step = 3;
					break;
				case 239:
					count = 1;
					tbl_idx = get_byte_code(app, start_idx + 1);
					code = get_byte_code(app, start_idx + 2);
					param = get_byte_code(app, start_idx + 3);
					step = 4;
					// The count byte is optional: a following byte of 228 or more means count 1
					// and a length of 4. Otherwise the byte is the count and the length is 5.
					value = get_byte_code(app, start_idx + 4);
					if (value < 228)
					{
						count = value;
						step++;
					}
					if (chk_data(app, item_base_tbl[tbl_idx] + code, param, count) == 0)
					{
						hit = 0;
					}
					break;
				case 237:
				case 238:
					if (code == 238)
					{
						keep_flg = 1;
					}
					// 237 checks scr_hensu[10] and 238 checks scr_hensu[11] against a list of ids.
					// chkChrHit keeps the zero-based list position of the last match. The result
					// can only turn an existing hit into a miss, never a miss into a hit.
					chr_ofs = code - 237;
					step = 1;
					chr_hit = 0;
					app.chkChrHit = -1;
					for (;;)
					{
						param = get_byte_code(app, start_idx + step);
						if (param >= 228)
						{
							if (hit != 0)
							{
								hit = chr_hit;
							}
							break;
						}
						if ((int)app.scr_hensu[10 + chr_ofs] == param)
						{
							chr_hit = 1;
							app.chkChrHit = step - 1;
						}
						step++;
					}
					break;
				case 231:
					code = (param = get_byte_code(app, start_idx + 1));
					hit_pos = false;
					step = 4;
					// Coordinates are stored in units of 60, so bytes 3 and 4 become 180 and 240.
					pos_x = get_byte_code(app, start_idx + 2) * 60;
					pos_y = get_byte_code(app, start_idx + 3) * 60;
					// Low nibble 1 means a rectangle with inclusive edges and two extra size
					// bytes. Any other value needs an exact match with scr_hensu[294] and [295].
					if ((param & 15) == 1)
					{
						step = 6;
						width = get_byte_code(app, start_idx + 4) * 60;
						height = get_byte_code(app, start_idx + 5) * 60;
						if ((int)app.scr_hensu[294] >= pos_x && (int)app.scr_hensu[294] <= pos_x + width && (int)app.scr_hensu[295] >= pos_y && (int)app.scr_hensu[295] <= pos_y + height)
						{
							hit_pos = true;
						}
					}
					else if ((int)app.scr_hensu[294] == pos_x && (int)app.scr_hensu[295] == pos_y)
					{
						hit_pos = true;
					}
					if (!hit_pos)
					{
						hit = 0;
					}
					break;
				case 236:
					// The parameter buffer is reset only when the block still hits at this point,
					// so conditions placed after this opcode cannot undo the collected bytes.
					if (hit != 0)
					{
						app.makParCnt = 0;
						app.set_par_flg = 1;
					}
					step = 1;
					for (;;)
					{
						code = get_byte_code(app, start_idx + step);
						if (code >= 228)
						{
							break;
						}
						if (chk_mode == 0 && hit != 0)
						{
							app.makParDat[app.makParCnt++] = (sbyte)code;
						}
						step++;
					}
					break;
				case 235:
					// Set actions see the hit value as evaluated so far, so the order of opcodes
					// within a block decides which conditions guard them.
					if (chk_mode == 0 && hit != 0 && no_set == 0)
					{
						code = get_byte_code(app, start_idx + 1);
						param = get_byte_code(app, start_idx + 2);
						// For flags 6 to 9, a nonzero operand sets bit scr_flg[10] and zero clears
						// it, leaving the other bits unchanged.
						if (code >= 6 && code <= 9)
						{
							if (param != 0)
							{
								param = app.scr_flg[code] | 1 << app.scr_flg[10];
							}
							else
							{
								param = app.scr_flg[code] & ~(1 << app.scr_flg[10]);
							}
						}
						app.scr_flg[code] = (sbyte)param;
						app.chrMakChk = true;
					}
					step = 3;
					break;
				case 234:
					if (chk_mode == 0 && hit != 0 && no_set == 0)
					{
						code = get_byte_code(app, start_idx + 1);
						param = get_byte_code(app, start_idx + 2);
						app.scr_hensu[code] = (short)param;
						app.chrMakChk = true;
					}
					step = 3;
					break;
				case 233:
					if (chk_mode == 0 && hit != 0 && no_set == 0)
					{
						code = get_byte_code(app, start_idx + 1);
						param = get_byte_code(app, start_idx + 2);
						item_chk(app, code, param);
					}
					step = 3;
					break;
				case 232:
					mode = get_byte_code(app, start_idx + 1);
					step = 2;
					while (true)
					{
						code = get_byte_code(app, start_idx + step);
						if (code >= 228)
						{
							break;
						}
						if (chk_mode == 0 && hit != 0 && no_set == 0)
						{
							// Mode 0 clears bit 16 (the mask -17 is ~16), resets and re-places the
							// character, requests a map redraw and sets keep_flg. Modes 1 and 2
							// set and clear bits 194 (-195 is ~194).
							if (mode == 0)
							{
								app.gchr_flg[code] &= -17;
								gchr_Reset(app, code);
								chr_idx_search(app, code, (int)app.gchr_x[code], (int)app.gchr_y[code], 1);
								app.map_rewrite_flg = 1;
								keep_flg = 1;
							}
							else if (mode == 1)
							{
								app.gchr_flg[code] |= 194;
							}
							else if (mode == 2)
							{
								app.gchr_flg[code] &= -195;
							}
						}
						step++;
					}
					break;
				}
				start_idx += step;
			}
		}
	}

	/// <summary>
	/// Returns the first index at or after start_idx whose code equals the low byte of chk_dat. It
	/// returns -1 when it reaches a 255 byte followed by 252 first.
	/// </summary>
	private int chk_scr_dat(GameLib app, int start_idx, int chk_dat)
	{
		int code;
		int target = chk_dat & 0xFF;
		while ((code = get_scr_code(app, start_idx)) != 255 || (app.scr_data[start_idx + 1] & 0xFF) != 252)
		{
			if (code == target)
			{
				return start_idx;
			}
			start_idx++;
		}
		return -1;
	}

	/// <summary>
	/// Labels are a backslash, decimal digits and a zero byte. On a match for chknum or for
	/// wildcard 9999, the method returns the index just past the zero byte. For example, with "\12"
	/// and a zero at start, i ends at 3 and the result is start+4.
	/// </summary>
	private int chk_scr_msg(GameLib app, int start, int chknum)
	{
		int result = -1;
		StringBuilder stringBuilder = new StringBuilder(string.Empty);
		app.scr_now_chk_msg = -1;
		if (start < 0)
		{
			start &= 0xFFFF;
		}
		do
		{
			start = chk_scr_dat(app, start, 92);
			if (start >= 0)
			{
				int i = 1;
				int code;
				stringBuilder.Length = 0;
				while (true)
				{
					code = get_scr_code(app, start + i);
					// The digit loop covers ASCII '0' to '9'. A label followed by anything other
					// than a zero byte is ignored.
					if (48 > code || code > 57)
					{
						break;
					}
					stringBuilder.Append((char)code);
					i++;
				}
				if (code == 0)
				{
					try
					{
						code = int.Parse(stringBuilder.ToString());
					}
					catch (Exception)
					{
						code = 0;
					}
					stringBuilder.Length = 0;
					if (code == chknum || code == 9999)
					{
						result = start + i + 1;
						app.scr_now_chk_msg = code;
					}
				}
				// Moving one byte past the backslash lets the next chk_scr_dat call find a later
				// label.
				start++;
			}
		}
		while (result == -1 && start >= 0);
		return result;
	}

	/// <summary>
	/// The parser works as a state machine. State 0 finds '(' or ','. State 1 reads the name up to
	/// '='. State 2 reads the value up to ',' or ')'. State 3 follows ')' until '\' (returns 1) or
	/// '(' (returns 0, another list follows). str_num_idx is left at the delimiter so the caller
	/// can resume there.
	/// </summary>
	private int cmd_dat_get(GameLib app, sbyte[] str, int idx, int mode = 0)
	{
		string num_str = string.Empty;
		int pos = idx;
		app.str_num_idx = idx;
		app.str_end_cod = '\0';
		int state = 0;
		int result = 1;
		while (state < 4)
		{
			sbyte ch = str[idx];
			switch (state)
			{
			case 0:
				if (ch == 40 || ch == 44)
				{
					pos = idx;
					state = 1;
				}
				pos++;
				break;
			case 1:
				if (ch == 61)
				{
					app.get_cmd = sjis_to_unicode(str, pos, idx - pos);
					pos = idx + 1;
					state = 2;
				}
				else if (mode == 1 && (ch == 44 || ch == 41))
				{
					app.get_cmd = string.Empty;
					goto case 2;
				}
				break;
			case 2:
				if (ch == 44 || ch == 41)
				{
					// The terminator character is included in the text passed to str_num_get,
					// which stops at ',' or ')'.
					num_str = sjis_to_unicode(str, pos, idx - pos + 1);
					app.get_dat = str_num_get(app, num_str, 0, ",)");
					if (ch == 44)
					{
						app.str_num_idx = idx;
						result = 0;
						state = 4;
					}
					else
					{
						state = 3;
					}
				}
				break;
			case 3:
				if (ch == 92)
				{
					app.str_num_idx = idx;
					state = 4;
				}
				else if (ch == 40)
				{
					app.str_num_idx = idx;
					state = 4;
					result = 0;
				}
				break;
			}
			idx++;
		}
		return result;
	}

	private void msg_game_set(GameLib app)
	{
		int next_code;
		int game_type = -1;
		int read_mode = 0;
		btl_wait_jyoken_reset(app);
		initMessageGameWait(app);
		// The parse begins one byte past the current script position.
		app.scr_msg_idx++;
		app.scr_hensu[276] = 2;
		int end = 0;
		while (end == 0)
		{
			end = cmd_dat_get(app, app.scr_data, app.scr_msg_idx, read_mode);
			if (app.get_cmd == "G")
			{
				app.scr_hensu[277] = (short)app.get_dat;
				game_type = app.get_dat;
			}
			else if (app.get_cmd == "P")
			{
				app.scr_hensu[317] = (short)app.get_dat;
			}
			else if (app.get_cmd == "F")
			{
				app.scr_btl_field = (short)app.get_dat;
			}
			else if (app.get_cmd == "W")
			{
				// W opens a new wait slot, and D, C and L fill the current slot, so W must come
				// before them.
				app.scr_btl_wait_idx += 1;
				app.scr_btl_wait[(int)app.scr_btl_wait_idx] = (short)app.get_dat;
			}
			else if (app.get_cmd == "D")
			{
				app.scr_btl_wait_dat[(int)app.scr_btl_wait_idx] = app.get_dat;
			}
			else if (app.get_cmd == "C")
			{
				app.scr_btl_wait_chr[(int)app.scr_btl_wait_idx] = (short)btl_chr_idx_get(app, app.get_dat);
			}
			else if (app.get_cmd == "L")
			{
				app.scr_btl_wait_label[(int)app.scr_btl_wait_idx] = app.get_dat;
			}
			else if (!(app.get_cmd == "I"))
			{
				if (app.get_cmd == "K" || app.get_cmd == "TOP" || app.get_cmd == "NXT")
				{
					// Only values 210 to 223 are placed. NXT uses queue slot 1 instead of slot 0,
					// and battle phase 5 moves either placement up by one slot.
					if (app.get_dat >= 210 && app.get_dat <= 223)
					{
						int chr_idx = btl_chr_idx_get(app, app.get_dat);
						int pos = 0;
						if (app.get_cmd == "NXT")
						{
							pos = 1;
						}
						if (app.btl_pha == 5)
						{
							pos++;
						}
						app.btl_que_chr_pos_ini[pos] = chr_idx;
						btl_que_chr_pos_set(app, chr_idx, pos);
					}
				}
				else if (!(app.get_cmd == "KS"))
				{
					if (app.get_cmd == "COM")
					{
						switch (app.get_dat)
						{
						case 2:
							app.scr_btl_sakusen_lock = 1;
							break;
						case 3:
							app.scr_btl_sakusen_lock = 0;
							break;
						case 4:
							app.btl_tut_flg = 1;
							app.scr_btl_sakusen_lock = 1;
							break;
						case 5:
						case 6:
							app.btl_last_flg = (short)app.get_dat;
							break;
						case 7:
							app.que_irekae_lock = 1;
							break;
						case 9:
							app.btl_tut_flg = 0;
							app.scr_btl_sakusen_lock = 0;
							break;
						}
					}
					else if (app.get_cmd == "US")
					{
						app.btl_skl_use_select = (short)app.get_dat;
					}
					else if (app.get_cmd == "ND")
					{
						int no_death_idx = btl_chr_idx_get(app, app.get_dat);
						// Masking the index to 5 bits keeps the shift between 0 and 31 for these
						// bitmasks.
						app.btl_chr_no_death |= 1 << (no_death_idx & 31);
					}
					else if (app.get_cmd == "OD")
					{
						int one_death_idx = btl_chr_idx_get(app, app.get_dat);
						app.btl_chr_one_death |= 1 << (one_death_idx & 31);
					}
					else if (app.get_cmd == "EC")
					{
						int end_chr_idx = btl_chr_idx_get(app, app.get_dat);
						app.btl_end_chr = end_chr_idx;
					}
					else if (app.get_cmd == "TGT")
					{
						int target_idx = btl_chr_idx_get(app, app.get_dat);
						app.btl_eve_target = (short)target_idx;
					}
					else if (app.get_cmd == "SC")
					{
						int sel_chr_idx = btl_chr_idx_get(app, app.get_dat);
						app.btl_menu_sel_chr |= 1 << (sel_chr_idx & 31);
					}
					else if (!(app.get_cmd == "EX"))
					{
						if (app.get_cmd == "TK0US")
						{
							app.toki_btl_skl_use_select[0] = (short)app.get_dat;
						}
						else if (app.get_cmd == "TK1US")
						{
							app.toki_btl_skl_use_select[1] = (short)app.get_dat;
						}
						else if (game_type == 12)
						{
							setParaMessageGameWait(app, app.get_cmd, app.get_dat);
							read_mode = 1;
						}
					}
				}
			}
			app.scr_msg_idx = app.str_num_idx;
		}
		// The character after the list decides what follows. 'K' skips two bytes. 'E' parks the
		// index in scr_msg_idx_mem and sets scr_msg_idx to -1, and msg_jmp_chk restores it.
		next_code = (int)(app.scr_data[app.scr_msg_idx + 1] & 0xFF);
		if (next_code == 75)
		{
			app.scr_msg_idx += 2;
		}
		else if (next_code == 69)
		{
			app.scr_msg_idx_mem = app.scr_msg_idx;
			app.scr_msg_idx = -1;
		}
		if (app.scr_hensu[277] != 5)
		{
			app.name_win_cod = 999;
		}
		bup_set(app, 0, 3);
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	private void msg_jmp_chk(GameLib app)
	{
		if (app.msg_if_jyoken != -1)
		{
			// Branch 0 or 1 is taken only if it is below msg_if_jmp_cnt and its label is positive.
			// A stored address selects mode 3 (direct index), otherwise mode 1 (label search).
			if (app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1 && app.msg_if_jyoken < (int)app.msg_if_jmp_cnt && app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0)
			{
				if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0)
				{
					app.msg_jmp_flg = 3;
				}
				else
				{
					app.msg_jmp_flg = 1;
				}
				app.msg_jmp_lavel = (int)app.msg_if_jmp_lavel[app.msg_if_jyoken];
				app.msg_jmp_map = (int)app.msg_if_jmp_map[app.msg_if_jyoken];
				app.msg_jmp_x = (int)app.msg_if_jmp_x[app.msg_if_jyoken];
				app.msg_jmp_y = (int)app.msg_if_jmp_y[app.msg_if_jyoken];
				app.msg_jmp_muki = (int)app.msg_if_jmp_muki[app.msg_if_jyoken];
			}
			app.msg_if_jyoken = -1;
			app.uin_cnt_max = 0;
			app.uin_cnt = 0;
			app.sel_idx = 0;
			app.uin_sindo = 0;
		}
		if (app.msg_jmp_flg != 0)
		{
			if (app.msg_jmp_flg != 3)
			{
				int eve_no;
				// Labels 10000 to 10169 also switch the event: 10025 gives event 25, after
				// flg_eve_sys_set is applied to the previous event number.
				if ((eve_no = app.msg_jmp_lavel - 10000) >= 0 && eve_no < 170)
				{
					flg_eve_sys_set(app, (int)app.scr_hensu[275]);
					app.map_msg_eve = (app.scr_hensu[275] = (short)eve_no);
				}
				app.scr_hensu[293] = (short)app.msg_jmp_lavel;
			}
			// A jump within the current map moves scr_msg_idx. Mode 1 searches forward from the
			// current index, then from scr_hensu[306], then from scr_hensu[5800]. Mode 2 searches
			// only from scr_hensu[306].
			if (app.msg_jmp_map == (int)app.scr_hensu[299])
			{
				if (app.scr_msg_idx == -1)
				{
					app.scr_msg_idx = app.scr_msg_idx_mem;
				}
				if (app.msg_jmp_flg == 3)
				{
					app.scr_msg_idx = app.msg_jmp_lavel;
				}
				else if (app.msg_jmp_flg == 2)
				{
					app.scr_msg_idx = chk_scr_msg(app, (int)app.scr_hensu[306], app.msg_jmp_lavel);
				}
				else
				{
					app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
					if (app.scr_msg_idx == -1)
					{
						app.scr_msg_idx = chk_scr_msg(app, (int)app.scr_hensu[306], app.msg_jmp_lavel);
					}
					if (app.scr_msg_idx == -1)
					{
						app.scr_msg_idx = chk_scr_msg(app, (int)app.scr_hensu[5800], app.msg_jmp_lavel);
					}
				}
				if (app.msg_jmp_x >= 0)
				{
					// Jump coordinates are in units of 60, and msg_jmp_x is reset to -1 so that no
					// warp repeats.
					chara_worp(app, (short)(app.msg_jmp_x * 60), (short)(app.msg_jmp_y * 60), (sbyte)app.msg_jmp_muki);
					app.msg_jmp_x = -1;
				}
				app.scr_hensu[293] = 9999;
			}
			else
			{
				// A jump to another map is turned into a warp request for that map, facing and
				// position, instead of a script index.
				app.scr_hensu[6] = 6;
				app.worpPosX = app.msg_jmp_x * 60;
				app.worpPosY = app.msg_jmp_y * 60;
				app.worpMuki = (sbyte)app.msg_jmp_muki;
				app.worpMap = app.msg_jmp_map;
				app.worpFlg = 2;
				app.mes_worp_flg = 1;
			}
			app.msg_jmp_flg = 0;
			app.uin_cnt_max = 0;
			app.uin_cnt = 0;
			app.sel_idx = 0;
			app.uin_sindo = 0;
		}
	}
}
