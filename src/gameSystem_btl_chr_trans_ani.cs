/*
 * Animates battle characters and the camera by stepping fixed-size slot tables of queued move,
 * rotate and scale requests, and issues legacy Animation plays and stops on objects in
 * GSYS.cobj_data_obj, either queued or at once. Each *_set method fills the first slot whose
 * column 0 is -1. Each matching *_chk method counts down that slot's wait, then interpolates from
 * a start value captured on the first active frame toward the target, and frees the slot once the
 * elapsed count reaches the duration. Characters below btl_ply_max reach their object through
 * scr_hensu, later ones map to object 9 onward, and the target KEY_DIR_8 means the camera. Every
 * active slot keeps chr_move_flg set. The other helpers place enemies from position tables, pick
 * battle backgrounds and pass animation modes to Unity.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Steps every queued move request once. Columns of btl_chr_trans_req are: 0 target, 1 duration
	/// in frames, 2 frames left to wait, 3 elapsed frames, 4 camera field of view times 100, and 5
	/// per-frame field-of-view change times 100. btl_chr_trans_reqf holds the target position in 0
	/// and the start position in 1.
	/// </summary>
	private void btl_chr_trans_req_chk(GameLib app)
	{
		int slot = 0;
		int obj_idx = 0;
		float rate = 0f;
		float step = 0f;
		Vector3 pos = new Vector3(0f, 0f, 0f);
		for (slot = 0; slot < KEY_DIR_16; slot++)
		{
			if (app.btl_chr_trans_req[slot, 0] != -1)
			{
				app.chr_move_flg = true;
				// No motion happens until the wait in column 2 reaches 0; until then the slot is
				// only counted down in the else branch.
				if (app.btl_chr_trans_req[slot, 2] == 0)
				{
					int chr = app.btl_chr_trans_req[slot, 0];
					if (chr == KEY_DIR_8)
					{
						// The start is captured only on the first active frame, so moves of the
						// object during the tween don't shift the origin.
						if (app.btl_chr_trans_req[slot, 3] == 0)
						{
							app.btl_chr_trans_reqf[slot, 1] = app.kp_cam;
							// Per-frame field-of-view change in hundredths, truncated to short.
							// For example, field of view 60 moving toward 4500 over 10 frames
							// gives (4500 - 6000) / 10 = -150, applied as -1.5 per frame.
							app.btl_chr_trans_req[slot, 5] = (short)((app.btl_chr_trans_req[slot, 4] - field_of_view * 100f) / (float)app.btl_chr_trans_req[slot, 1]);
						}
					}
					else
					{
						if (chr < app.btl_ply_max)
						{
							// Players reach their object through scr_hensu; enemies take objects
							// from 9 on. For example, with btl_ply_max 3, character 4 uses object
							// 10.
							obj_idx = 0 + app.scr_hensu[269 + chr];
						}
						else
						{
							obj_idx = 9 + chr - app.btl_ply_max;
						}
						if (app.btl_chr_trans_req[slot, 3] == 0 && GSYS.cobj_data_obj[obj_idx] != null)
						{
							app.btl_chr_trans_reqf[slot, 1] = GSYS.cobj_data_obj[obj_idx].transform.position;
						}
					}
					// Ease-out: rate is the sum over past frames of 1.5/time - i/time², so it
					// grows fast and then slows. For time 4 it is 0, 0.375, 0.6875, 0.9375 over
					// frames 0 to 3; frame 4 would give 1.125 but is snapped to the target below.
					step = 1f / (float)app.btl_chr_trans_req[slot, 1];
					rate = 0f;
					for (int i = 0; i < app.btl_chr_trans_req[slot, 3]; i++)
					{
						rate += step * 1.5f - step * (float)i / (float)app.btl_chr_trans_req[slot, 1];
					}
					pos = Vector3.Lerp(app.btl_chr_trans_reqf[slot, 1], app.btl_chr_trans_reqf[slot, 0], rate);
					// The field of view moves by the same truncated step every frame, independent
					// of rate, so zoom is linear while the position eases.
					if (chr == KEY_DIR_8 && app.btl_chr_trans_req[slot, 5] != 0)
					{
						float fov_add = (float)app.btl_chr_trans_req[slot, 5] / 100f;
						field_of_view += fov_add;
					}
					// When elapsed equals duration, the exact target is used and the field of view
					// is set from column 4, which removes drift from the truncated steps. Columns
					// 0 to 3 and both positions are then cleared to free the slot.
					if (app.btl_chr_trans_req[slot, 3] >= app.btl_chr_trans_req[slot, 1])
					{
						pos = app.btl_chr_trans_reqf[slot, 0];
						if (chr == KEY_DIR_8)
						{
							field_of_view = (float)app.btl_chr_trans_req[slot, 4] / 100f;
						}
						app.btl_chr_trans_req[slot, 0] = -1;
						app.btl_chr_trans_req[slot, 1] = -1;
						app.btl_chr_trans_req[slot, 2] = -1;
						app.btl_chr_trans_req[slot, 3] = -1;
						app.btl_chr_trans_reqf[slot, 0].x = 0f;
						app.btl_chr_trans_reqf[slot, 0].y = 0f;
						app.btl_chr_trans_reqf[slot, 0].z = 0f;
						app.btl_chr_trans_reqf[slot, 1].x = 0f;
						app.btl_chr_trans_reqf[slot, 1].y = 0f;
						app.btl_chr_trans_reqf[slot, 1].z = 0f;
					}
					else
					{
						app.btl_chr_trans_req[slot, 3]++;
					}
					// Camera moves write _cam instead of a transform; when the object is missing,
					// the slot still advances but nothing visible moves.
					if (chr == KEY_DIR_8)
					{
						_cam = pos;
					}
					else if (GSYS.cobj_data_obj[obj_idx] != null)
					{
						GSYS.cobj_data_obj[obj_idx].transform.position = pos;
					}
				}
				else
				{
					app.btl_chr_trans_req[slot, 2]--;
				}
			}
		}
	}

	/// <summary>
	/// Queues a rotation toward the Euler angles vec in the first free slot; with no free slot the
	/// request is dropped. The start stays identity here and is replaced by the current rotation on
	/// the first active frame of btl_chr_rotate_req_chk.
	/// </summary>
	private void btl_chr_rotate_req_set(GameLib app, int idx, Vector3 vec, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; i++)
		{
			if (app.btl_chr_rotate_req[i, 0] == -1)
			{
				app.btl_chr_rotate_req[i, 0] = (short)idx;
				app.btl_chr_rotate_req[i, 1] = (short)time;
				app.btl_chr_rotate_req[i, 2] = (short)wait;
				app.btl_chr_rotate_req[i, 3] = 0;
				app.btl_chr_rotate_reqf[i, 0] = Quaternion.Euler(vec);
				app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}

	/// <summary>
	/// Same as btl_chr_rotate_req_set, but the target is given as a quaternion.
	/// </summary>
	private void btl_chr_rotate_req_set2(GameLib app, int idx, Quaternion qua, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; i++)
		{
			if (app.btl_chr_rotate_req[i, 0] == -1)
			{
				app.btl_chr_rotate_req[i, 0] = (short)idx;
				app.btl_chr_rotate_req[i, 1] = (short)time;
				app.btl_chr_rotate_req[i, 2] = (short)wait;
				app.btl_chr_rotate_req[i, 3] = 0;
				app.btl_chr_rotate_reqf[i, 0] = qua;
				app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}

	/// <summary>
	/// Rotation counterpart of btl_chr_trans_req_chk, with the same columns 0 to 3, easing curve
	/// and snap on the last frame. The camera start comes from kp_qua and the result goes to _rot.
	/// </summary>
	private void btl_chr_rotate_req_chk(GameLib app)
	{
		int slot = 0;
		int obj_idx = 0;
		float rate = 0f;
		float step = 0f;
		Quaternion rotation = Quaternion.identity;
		for (slot = 0; slot < KEY_DIR_16; slot++)
		{
			if (app.btl_chr_rotate_req[slot, 0] != -1)
			{
				app.chr_move_flg = true;
				if (app.btl_chr_rotate_req[slot, 2] == 0)
				{
					int chr = app.btl_chr_rotate_req[slot, 0];
					if (chr == KEY_DIR_8)
					{
						if (app.btl_chr_rotate_req[slot, 3] == 0)
						{
							app.btl_chr_rotate_reqf[slot, 1] = app.kp_qua;
						}
					}
					else
					{
						if (chr < app.btl_ply_max)
						{
							obj_idx = 0 + app.scr_hensu[269 + chr];
						}
						else
						{
							obj_idx = 9 + chr - app.btl_ply_max;
						}
						if (app.btl_chr_rotate_req[slot, 3] == 0 && GSYS.cobj_data_obj[obj_idx] != null)
						{
							app.btl_chr_rotate_reqf[slot, 1] = GSYS.cobj_data_obj[obj_idx].transform.rotation;
						}
					}
					step = 1f / (float)app.btl_chr_rotate_req[slot, 1];
					rate = 0f;
					for (int i = 0; i < app.btl_chr_rotate_req[slot, 3]; i++)
					{
						rate += step * 1.5f - step * (float)i / (float)app.btl_chr_rotate_req[slot, 1];
					}
					rotation = Quaternion.Lerp(app.btl_chr_rotate_reqf[slot, 1], app.btl_chr_rotate_reqf[slot, 0], rate);
					if (app.btl_chr_rotate_req[slot, 3] >= app.btl_chr_rotate_req[slot, 1])
					{
						rotation = app.btl_chr_rotate_reqf[slot, 0];
						app.btl_chr_rotate_req[slot, 0] = -1;
						app.btl_chr_rotate_req[slot, 1] = -1;
						app.btl_chr_rotate_req[slot, 2] = -1;
						app.btl_chr_rotate_req[slot, 3] = -1;
						app.btl_chr_rotate_reqf[slot, 0] = Quaternion.identity;
						app.btl_chr_rotate_reqf[slot, 1] = Quaternion.identity;
					}
					else
					{
						app.btl_chr_rotate_req[slot, 3]++;
					}
					if (chr == KEY_DIR_8)
					{
						_rot = rotation;
					}
					else if (GSYS.cobj_data_obj[obj_idx] != null)
					{
						GSYS.cobj_data_obj[obj_idx].transform.rotation = rotation;
					}
				}
				else
				{
					app.btl_chr_rotate_req[slot, 2]--;
				}
			}
		}
	}

	/// <summary>
	/// Queues a linear uniform-scale change. Column 4 holds the target and column 5 the current x
	/// scale, both times 100 and truncated to short, so a current scale of 1.257 is stored as 125.
	/// </summary>
	private void btl_chr_scale_req_set(GameLib app, int idx, int scale, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; i++)
		{
			if (app.btl_chr_scale_req[i, 0] == -1)
			{
				app.btl_chr_scale_req[i, 0] = (short)idx;
				app.btl_chr_scale_req[i, 1] = (short)time;
				app.btl_chr_scale_req[i, 2] = (short)wait;
				app.btl_chr_scale_req[i, 3] = 0;
				app.btl_chr_scale_req[i, 4] = (short)scale;
				app.btl_chr_scale_req[i, 5] = (short)(app.btl_chr_scale[idx, 0] * 100f);
				app.chr_move_flg = true;
				break;
			}
		}
	}

	/// <summary>
	/// Linear, not eased: each frame adds step × elapsed to the stored x and y scale without
	/// writing it back, so btl_chr_scale keeps its start value until the final frame. Example:
	/// start 100, target 150 and duration 5 give step 0.1 and posted scales 1.0, 1.1 … 1.4, then
	/// 1.5.
	/// </summary>
	private void btl_chr_scale_req_chk(GameLib app)
	{
		int slot = 0;
		int up = 0;
		for (slot = 0; slot < KEY_DIR_16; slot++)
		{
			if (app.btl_chr_scale_req[slot, 0] != -1)
			{
				app.chr_move_flg = true;
				if (app.btl_chr_scale_req[slot, 2] == 0)
				{
					int chr = app.btl_chr_scale_req[slot, 0];
					if (chr < app.btl_ply_max)
					{
						up = 0 + app.scr_hensu[269 + chr];
					}
					else
					{
						up = 9 + chr - app.btl_ply_max;
					}
					float step = (float)(app.btl_chr_scale_req[slot, 4] - app.btl_chr_scale_req[slot, 5]) / (float)app.btl_chr_scale_req[slot, 1] / 100f;
					float ofs = step * (float)app.btl_chr_scale_req[slot, 3];
					if (app.btl_chr_scale_req[slot, 3] >= app.btl_chr_scale_req[slot, 1])
					{
						// On the final frame, the gap from the stored x scale to the target is
						// added to both x and y, so y moves by the same amount rather than to the
						// target. ofs is then zeroed so M_postScale sends the stored values.
						ofs = (float)app.btl_chr_scale_req[slot, 4] / 100f - app.btl_chr_scale[chr, 0];
						app.btl_chr_scale[chr, 0] += ofs;
						app.btl_chr_scale[chr, 1] += ofs;
						ofs = 0f;
						app.btl_chr_scale_req[slot, 0] = -1;
						app.btl_chr_scale_req[slot, 1] = -1;
						app.btl_chr_scale_req[slot, 2] = -1;
						app.btl_chr_scale_req[slot, 3] = -1;
						app.btl_chr_scale_req[slot, 4] = 0;
						app.btl_chr_scale_req[slot, 5] = 0;
					}
					else
					{
						app.btl_chr_scale_req[slot, 3]++;
					}
					// z scale is never changed by this request. The character index chr selects
					// the btl_chr_scale row, while up selects the object.
					M_postScale(up, app.btl_chr_scale[chr, 0] + ofs, app.btl_chr_scale[chr, 1] + ofs, app.btl_chr_scale[chr, 2]);
				}
				else
				{
					app.btl_chr_scale_req[slot, 2]--;
				}
			}
		}
	}

	/// <summary>
	/// Queues an eased per-axis scale toward (scale_x, scale_y, scale_z). The start x is negated
	/// when btl_chr_vector is nonzero, so the interpolation begins from the negative x scale the
	/// object is posted with in that case.
	/// </summary>
	private void btl_chr_scale_req_set2(GameLib app, int idx, float scale_x, float scale_y, float scale_z, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; i++)
		{
			if (app.btl_chr_scale_req2[i, 0] == -1)
			{
				app.btl_chr_scale_req2[i, 0] = (short)idx;
				app.btl_chr_scale_req2[i, 1] = (short)time;
				app.btl_chr_scale_req2[i, 2] = (short)wait;
				app.btl_chr_scale_req2[i, 3] = 0;
				app.btl_chr_scale_req2f[i, 0] = new Vector3(scale_x, scale_y, scale_z);
				if (app.btl_chr_vector[idx] == 0)
				{
					app.btl_chr_scale_req2f[i, 1] = new Vector3(app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
				}
				else
				{
					app.btl_chr_scale_req2f[i, 1] = new Vector3(app.btl_chr_scale[idx, 0] * -1f, app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
				}
				app.chr_move_flg = true;
				break;
			}
		}
	}

	/// <summary>
	/// Steps btl_chr_scale_req2 slots with the same wait, easing and snap rules as
	/// btl_chr_trans_req_chk.
	/// </summary>
	private void btl_chr_scale_req_chk2(GameLib app)
	{
		int slot = 0;
		int num2 = 0;
		int obj_idx = 0;
		float num4 = 0f;
		float num5 = 0f;
		Vector3 vector;
		for (slot = 0; slot < KEY_DIR_16; slot++)
		{
			if (app.btl_chr_scale_req2[slot, 0] != -1)
			{
				app.chr_move_flg = true;
				if (app.btl_chr_scale_req2[slot, 2] == 0)
				{
					int chr = app.btl_chr_scale_req2[slot, 0];
					if (chr < app.btl_ply_max)
					{
						obj_idx = 0 + app.scr_hensu[269 + chr];
					}
					else
					{
						obj_idx = 9 + chr - app.btl_ply_max;
					}
					float step = 1f / (float)app.btl_chr_scale_req2[slot, 1];
					float rate = 0f;
					for (int i = 0; i < app.btl_chr_scale_req2[slot, 3]; i++)
					{
						rate += step * 1.5f - step * (float)i / (float)app.btl_chr_scale_req2[slot, 1];
					}
					// Vector3.Lerp clamps rate to 1, so on the last frame, where rate reaches 1 +
					// 1/(2·time), vector equals the target.
					vector = Vector3.Lerp(app.btl_chr_scale_req2f[slot, 1], app.btl_chr_scale_req2f[slot, 0], rate);
					if (app.btl_chr_scale_req2[slot, 3] >= app.btl_chr_scale_req2[slot, 1])
					{
						// Only the magnitude of x and the y value are stored. The sign of x
						// reaches the object only through the posted scale, and the target z is
						// dropped because z is posted from btl_chr_scale.
						app.btl_chr_scale[chr, 0] = absf(app.btl_chr_scale_req2f[slot, 0].x);
						app.btl_chr_scale[chr, 1] = app.btl_chr_scale_req2f[slot, 0].y;
						rate = 0f;
						app.btl_chr_scale_req2[slot, 0] = -1;
						app.btl_chr_scale_req2[slot, 1] = -1;
						app.btl_chr_scale_req2[slot, 2] = -1;
						app.btl_chr_scale_req2[slot, 3] = -1;
						app.btl_chr_scale_req2f[slot, 0] = Vector3.zero;
						app.btl_chr_scale_req2f[slot, 1] = Vector3.zero;
					}
					else
					{
						app.btl_chr_scale_req2[slot, 3]++;
					}
					M_postScale(obj_idx, vector.x, vector.y, app.btl_chr_scale[chr, 2]);
				}
				else
				{
					app.btl_chr_scale_req2[slot, 2]--;
				}
			}
		}
	}

	/// <summary>
	/// Reads the enemy's size from column 1 of its monster_dat_tbl row, where the first enemy is
	/// row 0, and returns one coordinate. Any exception in either lookup, including an out-of-range
	/// index, is logged and replaced by 1.
	/// </summary>
	private float emy_pos_get(GameLib app, int emy_idx, int area, int pos)
	{
		float result;
		try
		{
			result = emy_pos_get_sub(app, emy_idx, area, pos, app.monster_dat_tbl[emy_idx - app.btl_ply_max][1]);
		}
		catch (Exception)
		{
			Debug.LogError("emy_idx=" + emy_idx);
			result = 1f;
		}
		return result;
	}

	/// <summary>
	/// Picks the btl_mon_pos_dat row for area, shifted into a size-specific block when area is
	/// below 9 and size is 1, 4, 2 or 8. Any other size, or an area from 9 up, uses the base row.
	/// Columns 0 to 2 are then corrected per enemy image through monster_pos_hosei; higher columns
	/// are returned uncorrected.
	/// </summary>
	private float emy_pos_get_sub(GameLib app, int emy_idx, int area, int pos, int size)
	{
		float result = btl_mon_pos_dat[area, pos];
		if (size == 1 && area < 9)
		{
			result = btl_mon_pos_dat[area + 9, pos];
		}
		else if (size == 4 && area < 9)
		{
			result = btl_mon_pos_dat[area + KEY_DIR_4, pos];
		}
		else if (size == 2 && area < 9)
		{
			result = btl_mon_pos_dat[area + KEY_DIR_13, pos];
		}
		else if (size == 8 && area < 9)
		{
			result = btl_mon_pos_dat[area + KEY_DIR_22, pos];
		}
		if (pos < 3)
		{
			result += monster_pos_hosei[(int)app.btl_chr_img_no[emy_idx]][pos];
		}
		return result;
	}

	/// <summary>
	/// When soubi_kouka_chk returns 0 for code 124, sets flag bit 26 (67108864) and starts stat
	/// counter KEY_DIR_2 at turn. Otherwise it only calls dam_draw_req with code 14 and the given
	/// wait.
	/// </summary>
	private void dcount_dat_set(GameLib app, int idx, int turn, int wait)
	{
		int count = soubi_kouka_chk(app, idx, 124);
		if (count == 0)
		{
			btl_chr_flg_set(app, idx, 67108864);
			stat_counter_set(app, idx, KEY_DIR_2, turn, turn);
		}
		else
		{
			dam_draw_req(app, idx, 0, 0, 14, wait);
		}
	}

	private void btl_chr_material_load()
	{
	}

	/// <summary>
	/// Lowers visible players (nonzero btl_chr_alpha) by 60 units from their battle positions.
	/// Enemies are lowered too, but only while btl_short_cut_num is below KEY_DIR_2.
	/// btl_end_fbx_mov_reset restores the same x and z without the offset.
	/// </summary>
	private void btl_end_fbx_mov(GameLib app)
	{
		int i;
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_alpha[i] != 0)
			{
				// The x offset is btl_chr_pos scaled by -0.35, matching btl_end_fbx_mov_reset, so
				// both place the model in the same column.
				M_postTranslate2(0 + app.scr_hensu[269 + i], app.btl_chr_pos_dat[i, 0] + app.btl_chr_pos[i] * -0.35f, app.btl_chr_pos_dat[i, 1] - 60f, app.btl_chr_pos_dat[i, 2]);
			}
		}
		if (app.btl_short_cut_num < KEY_DIR_2)
		{
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				// Enemy areas are passed to emy_pos_get reduced by 5 to select the btl_mon_pos_dat
				// row.
				M_postTranslate2(9 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 5, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 5, 1) - 60f, emy_pos_get(app, i, app.btl_chr_area[i] - 5, 2) + app.btl_chr_pos_ofsz[i]);
			}
		}
	}

	private void btl_end_fbx_mov_reset(GameLib app)
	{
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_alpha[i] != 0)
			{
				M_postTranslate2(0 + app.scr_hensu[269 + i], app.btl_chr_pos_dat[i, 0] + app.btl_chr_pos[i] * -0.35f, app.btl_chr_pos_dat[i, 1], app.btl_chr_pos_dat[i, 2]);
			}
		}
		// Unlike btl_end_fbx_mov, enemies are restored whatever btl_short_cut_num is.
		for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			M_postTranslate2(9 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 5, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 5, 1), emy_pos_get(app, i, app.btl_chr_area[i] - 5, 2) + app.btl_chr_pos_ofsz[i]);
		}
	}

	private void btl_3d_map_read(int field_num, int mode)
	{
	}

	/// <summary>
	/// Each recognized field number loads its own btbg pattern table with its own target number
	/// into the same "set" slot and work index. Any unmatched field number loads nothing.
	/// </summary>
	private void btl_map_png_set(GameLib app, int field_num)
	{
		if (field_num == 0)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg00_ptn, 1316, KEY_DIR_ANA_ALL, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 1)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg01_ptn, 1316, KEY_DIR_ANA_ALL2, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 2)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg02_ptn, 1316, KEY_DIR_ANA_ALL3, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 3)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg03_ptn, 1316, KEY_DIR_ANA_ALL4, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 4)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg04_ptn, 1316, KEY_SENSOR_INIT, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 5)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg05_ptn, 1316, KEY_DIR_ALL, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 6)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg06_ptn, 1316, KEY_DIR_MAX, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 7)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg07_ptn, 1316, 57, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 8)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg08_ptn, 1316, 58, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 9)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg09_ptn, 1316, 59, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 10)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg10_ptn, 1316, 60, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 11)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg11_ptn, 1316, 61, KEY_ALL_WORK_IDX);
		}
		else if (field_num == KEY_DIR_SC_UP)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg12_ptn, 1316, 62, KEY_ALL_WORK_IDX);
		}
		else if (field_num == KEY_DIR_SC_DN)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg13_ptn, 1316, 63, KEY_ALL_WORK_IDX);
		}
		else if (field_num == 14)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg14_ptn, 1316, USER_KEY_BUTTON_MAX, KEY_ALL_WORK_IDX);
		}
		else if (field_num == KEY_DIR_1)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg15_ptn, 1316, 65, KEY_ALL_WORK_IDX);
		}
		else if (field_num == KEY_DIR_2)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg16_ptn, 1316, 66, KEY_ALL_WORK_IDX);
		}
		else if (field_num == KEY_DIR_3)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg17_ptn, 1316, 67, KEY_ALL_WORK_IDX);
		}
		else if (field_num == KEY_DIR_4)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg18_ptn, 1316, 68, KEY_ALL_WORK_IDX);
		}
	}

	/// <summary>
	/// Returns btl_btbg_tbl[map_num] by default. The change table applies only when its first entry
	/// is not negative and the player stands inside a scroll-stop rectangle, taken half-open as
	/// [col 0, col 2) in x and [col 1, col 3) in y. The first such rectangle's index is then looked
	/// up in the change table.
	/// </summary>
	private int btl_map_num_set(GameLib app, int map_num)
	{
		int i = 0;
		int hit = 0;
		int bg_no = btl_btbg_tbl[map_num];
		int grp_bg = 0;
		int stop_idx = 9999;
		if (btl_btbg_chg_tbl[map_num][0] >= 0)
		{
			i = 0;
			while (i < app.scr_stop_cnt)
			{
				if (app.gchr_x[app.plyIdx] >= app.scr_stop[i][0] && app.gchr_x[app.plyIdx] < app.scr_stop[i][2] && app.gchr_y[app.plyIdx] >= app.scr_stop[i][1] && app.gchr_y[app.plyIdx] < app.scr_stop[i][3])
				{
					stop_idx = i;
					break;
				}
				i = checked(i + 1);
			}
			if (stop_idx < app.scr_stop_cnt)
			{
				i = 0;
				hit = 0;
				// The change table is a run of groups, each a background number followed by stop
				// indices and closed by -1; the first group listing stop_idx wins. For example,
				// {5, 0, 2, -1, 7, 1, -1} gives 7 for stop_idx 1 and keeps the default for
				// stop_idx 3.
				while (i < btl_btbg_chg_tbl[map_num].Length)
				{
					grp_bg = btl_btbg_chg_tbl[map_num][i++];
					// i advances as each entry is read, so i - 1 is the entry just read. The scan
					// relies on every group ending in -1.
					while (btl_btbg_chg_tbl[map_num][i++] != -1)
					{
						if (btl_btbg_chg_tbl[map_num][i - 1] == stop_idx)
						{
							hit = -1;
							break;
						}
					}
					if (hit == -1)
					{
						bg_no = grp_bg;
						break;
					}
				}
			}
		}
		return bg_no;
	}

	/// <summary>
	/// Queues a delayed Animation.Stop of ani_name on obj_idx in the first free of the KEY_DIR_10
	/// slots; with none free the request is dropped. obj_ani_end_set_chk services the queue.
	/// </summary>
	private void obj_ani_end_set2(GameLib app, int obj_idx, string ani_name, int wait)
	{
		for (int i = 0; i < KEY_DIR_10; i++)
		{
			if (app.obj_ani_end_req_dat[i, 0] == -1)
			{
				app.obj_ani_end_req_dat[i, 0] = obj_idx;
				app.obj_ani_end_req_dat[i, 1] = wait;
				app.obj_ani_end_req_name[i] = ani_name;
				break;
			}
		}
	}

	/// <summary>
	/// Counts each queued stop down; a wait of 0 stops the clip on the next call. The slot is freed
	/// even when the object is gone.
	/// </summary>
	private void obj_ani_end_set_chk(GameLib app)
	{
		for (int i = 0; i < KEY_DIR_10; i++)
		{
			if (app.obj_ani_end_req_dat[i, 0] != -1)
			{
				if (app.obj_ani_end_req_dat[i, 1] == 0)
				{
					if (GSYS.cobj_data_obj[app.obj_ani_end_req_dat[i, 0]] != null)
					{
						GSYS.cobj_data_obj[app.obj_ani_end_req_dat[i, 0]].GetComponent<Animation>().Stop(app.obj_ani_end_req_name[i]);
					}
					app.obj_ani_end_req_dat[i, 0] = -1;
					app.obj_ani_end_req_dat[i, 1] = 0;
					app.obj_ani_end_req_name[i] = string.Empty;
				}
				else
				{
					app.obj_ani_end_req_dat[i, 1]--;
				}
			}
		}
	}

	private int motion_chg_chk(GameLib app, int idx, int mmode)
	{
		return mmode;
	}

	/// <summary>
	/// Handles each living player whose flag value 4 is clear and whose current animation type is
	/// above 0. It stops every clip in chk_ani_name_tbl_idx_list other than the current type, then
	/// replays the current type with mode 0.
	/// </summary>
	private void chr_ani_chg_chk(GameLib app)
	{
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			int obj_no = 0;
			int list_max = 0;
			int j = 0;
			obj_no = app.scr_hensu[269 + i];
			if ((app.btl_chr_flg[i] & 4) == 0 && app.btl_chr_hp[i] > 0 && cobj_ani_type[0 + obj_no] > 0)
			{
				int stop_cnt = 0;
				list_max = chk_ani_name_tbl_idx_list.Length;
				j = 0;
				while (j < list_max)
				{
					if (GSYS.cobj_data_obj[0 + obj_no] != null && motion_chg_chk(app, i, chk_ani_name_tbl_idx_list[j]) != cobj_ani_type[0 + obj_no])
					{
						GSYS.cobj_data_obj[0 + obj_no].GetComponent<Animation>().Stop(anime_name_tbl[motion_chg_chk(app, i, chk_ani_name_tbl_idx_list[j])]);
						// stop_cnt counts list entries that differ from the current type, not
						// clips that were actually playing.
						stop_cnt++;
					}
					j = checked(j + 1);
				}
				if (stop_cnt != 0 || (GSYS.cobj_data_obj[0 + obj_no] != null && !GSYS.cobj_data_obj[0 + obj_no].GetComponent<Animation>().IsPlaying(anime_name_tbl[(int)cobj_ani_type[0 + obj_no]])))
				{
					btl_obj_animation_req(0 + obj_no, anime_name_tbl[(int)cobj_ani_type[0 + obj_no]], 0f, 0);
				}
			}
		}
	}

	/// <summary>
	/// Stops ani_name on obj_idx at once when the object exists, with no queueing.
	/// </summary>
	private void obj_ani_end_set(GameLib app, int obj_idx, string ani_name)
	{
		if (GSYS.cobj_data_obj[obj_idx] != null)
		{
			GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Stop(ani_name);
		}
	}

	/// <summary>
	/// Services chr_ani_end_req, whose columns are: 0 index into anime_name_tbl, 1 object index, 2
	/// wait. Once the wait reaches 0 it stops the clip and frees the slot.
	/// </summary>
	private void obj_ani_end_chk(GameLib app)
	{
		for (int i = 0; i < KEY_DIR_10; i++)
		{
			if (app.chr_ani_end_req[i, 0] != -1)
			{
				if (app.chr_ani_end_req[i, 2] != 0)
				{
					app.chr_ani_end_req[i, 2]--;
				}
				else
				{
					obj_ani_end_set(app, (int)app.chr_ani_end_req[i, 1], anime_name_tbl[(int)app.chr_ani_end_req[i, 0]]);
					app.chr_ani_end_req[i, 0] = -1;
					app.chr_ani_end_req[i, 1] = (app.chr_ani_end_req[i, 2] = 0);
				}
			}
		}
	}

	/// <summary>
	/// Queues a delayed stop of animation no on obj_idx. Values are stored as sbyte, so they must
	/// fit in -128..127. If the object's current type is no, it is reset to 0 at once, which makes
	/// chr_ani_chg_chk stop replaying it.
	/// </summary>
	private void obj_ani_end_set(GameLib app, int no, int obj_idx, int wait)
	{
		for (int i = 0; i < KEY_DIR_10; i++)
		{
			if (app.chr_ani_end_req[i, 0] == -1)
			{
				app.chr_ani_end_req[i, 0] = (sbyte)no;
				app.chr_ani_end_req[i, 1] = (sbyte)obj_idx;
				app.chr_ani_end_req[i, 2] = (sbyte)wait;
				if (cobj_ani_type[obj_idx] == no)
				{
					cobj_ani_type[obj_idx] = 0;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Returns a player to its base position shifted by ofsx and applies scale (sx, sy, sz), with x
	/// negated when btl_chr_vector is nonzero. It then clears the player's kp_add_mini_ofs_x and
	/// kp_add_fuyuu_ofs_y offsets.
	/// </summary>
	private void btl_chr_pos_reset(GameLib app, int idx, int mode, float ofsx, float sx, float sy, float sz)
	{
		M_postTranslate2(0 + app.scr_hensu[269 + idx], app.btl_chr_pos_dat[idx, 0] + ofsx, app.btl_chr_pos_dat[idx, 1], app.btl_chr_pos_dat[idx, 2]);
		if (app.btl_chr_vector[idx] != 0)
		{
			M_postScale(0 + app.scr_hensu[269 + idx], sx * -1f, sy, sz);
		}
		else
		{
			M_postScale(0 + app.scr_hensu[269 + idx], sx, sy, sz);
		}
		app.kp_add_mini_ofs_x[idx] = 0f;
		app.kp_add_fuyuu_ofs_y[idx] = 0f;
	}

	/// <summary>
	/// Cancels every queued request for obj_idx, not only the first.
	/// </summary>
	private void btl_obj_animation_req_clear(GameLib app, int obj_idx)
	{
		for (int i = 0; i < KEY_DIR_10; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx == obj_idx)
			{
				app.btl_obj_ani_req[i].obj_idx = -1;
				app.btl_obj_ani_req[i].mode = 0;
				app.btl_obj_ani_req[i].wait = 0;
				app.btl_obj_ani_req[i].fade_time = 0f;
				app.btl_obj_ani_req[i].ani_name = string.Empty;
			}
		}
	}

	/// <summary>
	/// Queues the arguments of btl_obj_animation_req in the first free of the KEY_DIR_10 slots, to
	/// run after wait calls of btl_obj_animation_chk; the request is dropped when no slot is free.
	/// </summary>
	private void btl_obj_animation_req2(GameLib app, int obj_idx, string ani_name, float fade_time, int mode, int wait)
	{
		for (int i = 0; i < KEY_DIR_10; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx == -1)
			{
				app.btl_obj_ani_req[i].obj_idx = obj_idx;
				app.btl_obj_ani_req[i].mode = mode;
				app.btl_obj_ani_req[i].wait = wait;
				app.btl_obj_ani_req[i].fade_time = fade_time;
				app.btl_obj_ani_req[i].ani_name = ani_name;
				break;
			}
		}
	}

	/// <summary>
	/// Counts each request down, dispatches it once its wait is 0, and then frees the slot.
	/// </summary>
	private void btl_obj_animation_chk(GameLib app)
	{
		for (int i = 0; i < KEY_DIR_10; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx != -1)
			{
				if (app.btl_obj_ani_req[i].wait == 0)
				{
					btl_obj_animation_req(app.btl_obj_ani_req[i].obj_idx, app.btl_obj_ani_req[i].ani_name, app.btl_obj_ani_req[i].fade_time, app.btl_obj_ani_req[i].mode);
					app.btl_obj_ani_req[i].obj_idx = -1;
					app.btl_obj_ani_req[i].mode = 0;
					app.btl_obj_ani_req[i].wait = 0;
					app.btl_obj_ani_req[i].fade_time = 0f;
					app.btl_obj_ani_req[i].ani_name = string.Empty;
				}
				else
				{
					app.btl_obj_ani_req[i].wait--;
				}
			}
		}
	}

	/// <summary>
	/// Linear search over anime_name_tbl using string.Compare; the last matching index wins. A name
	/// that matches nothing also returns 0, the same as a match at index 0.
	/// </summary>
	private int btl_chr_ani_name_idx_get(string ani_name)
	{
		int i = 0;
		int result = 0;
		int last = anime_name_tbl.Length - 1;
		i = 0;
		while (i <= last)
		{
			if (string.Compare(ani_name, anime_name_tbl[i]) == 0)
			{
				result = i;
			}
			i = checked(i + 1);
		}
		return result;
	}

	private void btl_animation_gobj_set(int chr_idx)
	{
	}

	private void btl_animation_gobj_set2(int chr_idx, int model_idx)
	{
	}

	/// <summary>
	/// Forwards only object indices below 9; indices from 9 up are the objects this code assigns to
	/// enemies.
	/// </summary>
	public void btl_animation_obj_chg_sub(int obj_idx, string anime_name)
	{
		if (obj_idx < 9)
		{
			btl_animation_obj_chg(obj_idx, btl_chr_ani_name_idx_get(anime_name));
		}
	}

	private void btl_animation_obj_chg(int obj_idx, int anime_idx)
	{
	}

	/// <summary>
	/// mode selects the legacy Animation call: 0 Play, 2 PlayQueued after the others complete, 3
	/// Blend to weight 1 over fade_time, 4 Rewind, and anything else, including 1, CrossFade over
	/// fade_time. The clip name is recorded in cobj_ply_motion_name only when the object exists.
	/// </summary>
	private void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode)
	{
		if (GSYS.cobj_data_obj[obj_idx] != null)
		{
			if (mode == 0)
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Play(ani_name);
			}
			else if (mode == 2)
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().PlayQueued(ani_name, QueueMode.CompleteOthers);
			}
			else if (mode == 3)
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Blend(ani_name, 1f, fade_time);
			}
			else if (mode == 4)
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Rewind(ani_name);
			}
			else
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().CrossFade(ani_name, fade_time);
			}
			GSYS.cobj_ply_motion_name[obj_idx] = ani_name;
		}
	}
}
