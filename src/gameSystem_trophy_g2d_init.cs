// code:CP932

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Tracks 30 achievement bits, shows pop-up notices, and persists the bits, with the platform
	/// service calls, input buttons, log buffering and 2D camera and material setup also found
	/// here. trophy_set marks a bit in game_center_save through the bit helpers. It checks the id
	/// against the parallel trophy_tbl, notify_achievement_tbl and achievement_id_tbl, rewrites the
	/// gc_save file, and sets game_center_access while any bit is set in game_center_save but clear
	/// in game_center_save_trans. notify_ctrl runs once per frame and drains a 10-slot ring filled
	/// by notify_req. For drawing, g2d_init builds seven camera and mesh pairs; each frame req_init
	/// deactivates them and g2d_req_init activates the pair at cam_layer.
	/// </summary>
	private void gc_reportAchievement(float percent, string identifier)
	{
		// gc_authenticateLocalPlayer_result records the outcome: 0 when the service is unavailable
		// and nothing is reported, 1 after the percent is passed to GSYS.
		if (!gc_isGameCenterAvailable())
		{
			this.gc_authenticateLocalPlayer_result = 0;
			return;
		}
		GSYS.gpg_achievement_set(identifier, percent);
		this.gc_authenticateLocalPlayer_result = 1;
	}
	private void gc_resetAchievement()
	{
	}
	/// <summary>
	/// The title and message are not used; this only raises the access request with mode 0, the
	/// same request trophy_set makes.
	/// </summary>
	private void gc_notifyAchievement(string title, string message)
	{
		this.game_center_access_mode = 0;
		this.game_center_access = 1;
	}
	private void gc_showLeaderboard()
	{
	}
	private void gc_showTrophyboard()
	{
		GSYS.gpg_achievement_show();
	}
	/// <summary>
	/// Bit num is stored LSB-first in byte num/8; for num 13 that is byte 1, mask 1&lt;&lt;5 = 32.
	/// A num of len or more reads as 0.
	/// </summary>
	private int bit_data_get(sbyte[] bdat, int num, int len)
	{
		int result = 0;
		if (num < len)
		{
			int idx = num / 8;
			int mask = 1 << (num & 7);
			if ((bdat[idx] & mask) != 0)
			{
				result = 1;
			}
		}
		return result;
	}
	/// <summary>
	/// Out-of-range num is ignored. The &amp; 255 keeps the mask to 8 bits before the sbyte cast,
	/// so clearing bit 5 ANDs with 223 and keeps the other seven bits.
	/// </summary>
	private void bit_data_set(sbyte[] bdat, int num, int len, int setDat)
	{
		if (num < len)
		{
			int idx = num / 8;
			int mask = 1 << (num & 7);
			if (setDat != 0)
			{
				bdat[idx] |= (sbyte)(mask & 255);
			}
			else
			{
				bdat[idx] &= (sbyte)(~mask & 255);
			}
		}
	}
	/// <summary>
	/// Counts set bits among the first len positions when chk is nonzero, clear bits otherwise;
	/// with byte 0 = 5, len 3 and chk 1 the result is 2 (bits 0 and 2).
	/// </summary>
	private int bit_data_cnt_get(sbyte[] bdat, int chk, int len)
	{
		int i;
		int cnt = 0;
		for (i = 0; i < len; i++)
		{
			int idx = i / 8;
			int mask = 1 << (i & 7);
			if (chk != 0)
			{
				if ((bdat[idx] & mask) != 0)
				{
					cnt++;
				}
			}
			else if ((bdat[idx] & mask) == 0)
			{
				cnt++;
			}
		}
		return cnt;
	}
	private void scr_trophy_set(gameSystem.GameLib app, int mode, int num)
	{
		this.trophy_set(app, mode, num);
	}
	/// <summary>
	/// True as soon as one of the 30 positions is set in game_center_save but still clear in
	/// game_center_save_trans.
	/// </summary>
	private bool trophy_trans_chk(gameSystem.GameLib app)
	{
		int i;
		bool result = false;
		for (i = 0; i < 30; i++)
		{
			int bit = this.bit_data_get(this.game_center_save, i, 30);
			if (bit == 1 && this.bit_data_get(this.game_center_save_trans, i, 30) == 0)
			{
				result = true;
				break;
			}
		}
		return result;
	}
	private void trophy_set(gameSystem.GameLib app, int mode, int num)
	{
		this.trophy_set_sub(app, mode, num, 0);
		// Checked after every set, so the request is raised again on each call while any bit is
		// still pending.
		if (this.trophy_trans_chk(app))
		{
			this.game_center_access_mode = 0;
			this.game_center_access = 1;
		}
	}
	private int trophy_set_sub(gameSystem.GameLib app, int mode, int num, int reset)
	{
		int ret;
		int wmode;
		int wnum;
		wmode = (wnum = -1);
		ret = 0;
		// Only mode 0 passes this range check; any other mode leaves wmode at -1 and returns 0
		// without touching the bits or the file.
		if (mode >= 0 && mode < 1)
		{
			wmode = mode;
			wnum = num;
		}
		if (wmode != -1)
		{
			// Mode 3 only asks whether the (mode, num) pair exists in trophy_tbl; an unknown pair
			// returns 0 here.
			if (this.trophy_id_chk_trans(this.game_center_save, null, mode, wnum, 3) == null)
			{
				return ret;
			}
			int bit = this.bit_data_get(this.game_center_save, wnum, 30);
			// Reset clears the bit and reports 1 only if it was set; clearing an already clear bit
			// returns 0 and skips the save.
			if (reset != 0)
			{
				if (bit != 0)
				{
					ret = 1;
					bit = 0;
				}
			}
			else
			{
				ret = 1;
				// The notice appears only the first time, while the bit is still 0. A repeat set
				// still returns 1 and rewrites the save file.
				if (this.trophy_id_chk_trans(this.game_center_save, null, mode, wnum, 0) != null && bit == 0)
				{
					string[] tit = new string[1];
					string[] mes = new string[1];
					this.notify_achievement_msg_get(mode, wnum, tit, mes);
					this.gc_notifyAchievement(tit[0], mes[0]);
				}
				bit = 1;
			}
			// A num of 30 or more is ignored by the bit helpers, so nothing is stored for it.
			this.bit_data_set(this.game_center_save, wnum, 30, bit);
			if (ret != 0)
			{
				this.game_center_data_save();
			}
		}
		return ret;
	}
	/// <summary>
	/// Linear scan that depends on trophy_tbl ending with a row whose first value is -1; returns -1
	/// when no row matches both id and num.
	/// </summary>
	private int trophy_tbl_idx_get(int id, int num)
	{
		int i;
		int result = -1;
		for (i = 0; this.trophy_tbl[i][0] != -1; i++)
		{
			if (this.trophy_tbl[i][0] == id && this.trophy_tbl[i][1] == num)
			{
				result = i;
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// title and message are one-element arrays used as out parameters. An unknown pair yields
	/// ns_msg_null for both; otherwise the row of notify_achievement_tbl with the same index as the
	/// trophy_tbl row is used.
	/// </summary>
	private void notify_achievement_msg_get(int id, int num, string[] title, string[] message)
	{
		int idx = this.trophy_tbl_idx_get(id, num);
		if (idx < 0)
		{
			title[0] = this.ns_msg_null;
			message[0] = this.ns_msg_null;
		}
		else
		{
			title[0] = this.notify_achievement_tbl[idx][0];
			message[0] = this.notify_achievement_tbl[idx][1];
		}
	}
	/// <summary>
	/// Returns the achievement_id_tbl entry at the matching trophy_tbl row, or null. Modes 0 and 3
	/// match regardless of the bit. Mode 1 never matches, and any other mode needs the bit set in
	/// buff. A non-null buff_trans gets the same bit set on a match.
	/// </summary>
	private string trophy_id_chk_trans(sbyte[] buff, sbyte[] buff_trans, int id, int num, int mode)
	{
		int i;
		int bit;
		int trans;
		gameSystem.GameLib gameLib = this.gameLibWork;
		i = 0;
		// all_trophy_cnt counts rows visited, so it holds the full table size only when the scan
		// reaches the sentinel, as it always does in mode 1.
		this.all_trophy_cnt = 0;
		bit = this.bit_data_get(buff, num, 30);
		while (this.trophy_tbl[i][0] != -1)
		{
			this.all_trophy_cnt++;
			if (mode != 1 && this.trophy_tbl[i][0] == id && this.trophy_tbl[i][1] == num)
			{
				if (mode == 3 || mode == 0 || bit != 0)
				{
					if (buff_trans != null)
					{
						trans = this.bit_data_get(buff_trans, num, 30);
						this.bit_data_set(buff_trans, num, 30, 1);
					}
					return this.achievement_id_tbl[i];
				}
			}
			i++;
		}
		return null;
	}
	/// <summary>
	/// The ring holds 10 entries; draw and request indices and the pending count all start at 0.
	/// </summary>
	private void notify_ctrl_init()
	{
		for (int i = 0; i < 10; i++)
		{
			this.notify_tit[i] = null;
			this.notify_mes[i] = null;
		}
		this.notify_draw_idx = 0;
		this.notify_req_idx = 0;
		this.notify_req_cnt = 0;
		this.notify_pha = 0;
	}
	/// <summary>
	/// Writes at notify_req_idx and wraps after slot 9. notify_req_cnt has no cap, so an eleventh
	/// pending request reuses the slot of the oldest undrawn one.
	/// </summary>
	private void notify_req(string tit, string mes)
	{
		this.notify_tit[this.notify_req_idx] = tit;
		this.notify_mes[this.notify_req_idx] = mes;
		this.notify_req_cnt++;
		this.notify_req_idx++;
		if (this.notify_req_idx >= 10)
		{
			this.notify_req_idx = 0;
		}
	}
	/// <summary>
	/// Phases: 0 idle, 1 take the next queued notice, 2 slide in, 3 hold for 50 frames, 4 slide
	/// out. Phase 1 skips the count check because it is only entered when more notices remain.
	/// </summary>
	private void notify_ctrl()
	{
		gameSystem.GameLib gameLib = this.gameLibWork;
		switch (this.notify_pha)
		{
		case 0:
		case 1:
			if (this.notify_pha == 1 || this.notify_req_cnt != 0)
			{
				this.notify_draw_tit = this.notify_tit[this.notify_draw_idx];
				this.notify_draw_mes = this.notify_mes[this.notify_draw_idx];
				this.notify_draw_idx++;
				if (this.notify_draw_idx >= 10)
				{
					this.notify_draw_idx = 0;
				}
				// Each string is measured in the font it is drawn with, then 32 is restored as the
				// default. The panel is the wider width plus 32, so a title of 200 and a message
				// of 150 give 232.
				this.setFont(0, 28);
				int tit_w = this.get_str_width(this.notify_draw_tit);
				this.setFont(0, 24);
				int mes_w = this.get_str_width(this.notify_draw_mes);
				this.setFont(0, 32);
				if (mes_w < tit_w)
				{
					mes_w = tit_w;
				}
				this.notify_w = mes_w + 32;
				this.notify_th = 46;
				this.notify_mh = 34;
				this.notify_h = this.notify_th + this.notify_mh;
				this.n_icon_w = 0;
				// Resets y above the screen, so every notice, including one queued behind another,
				// slides in from the top.
				this.setPosNotifyCtrl();
				this.notify_wait = 50;
				this.notify_pha = 2;
				// This first call already moves the panel one step.
				if (this.isNotifyCtrlIn())
				{
					this.notify_pha = 3;
				}
			}
			break;
		case 2:
			if (this.isNotifyCtrlIn())
			{
				this.notify_pha = 3;
			}
			break;
		case 3:
			this.notify_wait--;
			if (this.notify_wait <= 0)
			{
				this.notify_wait = 0;
				// One notice is done after 50 frames in phase 3; the count drops and the next
				// starts, or the panel leaves when none remain.
				this.notify_req_cnt--;
				if (this.notify_req_cnt > 0)
				{
					this.notify_pha = 1;
				}
				else
				{
					this.notify_pha = 4;
				}
			}
			break;
		case 4:
			if (this.isNotifyCtrlOut())
			{
				this.notify_pha = 0;
			}
			break;
		}
		// Draws a 46-high title band over a 34-high message band with an outline. Text is centred
		// at x + w/2; the title top is y + (46-32)/2 = y+7, the message top y + 46 + (34-24)/2 =
		// y+51.
		if (this.notify_pha != 0)
		{
			int x = this.notify_x;
			int y = this.notify_y;
			int icon_x = x - this.n_icon_w;
			this.__setColor(gameLib, 12632256);
			this._fillRect(x, y, this.notify_w, this.notify_th);
			this.__setColor(gameLib, 15790320);
			this._fillRect(x, y + this.notify_th, this.notify_w, this.notify_mh);
			this.__setColor(gameLib, 6316128);
			this._drawRect(icon_x, y, this.n_icon_w + this.notify_w, this.notify_h);
			this.__setColor(gameLib, 0);
			this.setFont(0, 28);
			this.drawStringCenter(this.notify_draw_tit, x + this.notify_w / 2, y + (this.notify_th - 32) / 2);
			this.setFont(0, 24);
			this.drawStringCenter(this.notify_draw_mes, x + this.notify_w / 2, y + this.notify_th + (this.notify_mh - 24) / 2);
			this.setFont(0, 32);
		}
	}
	private void setPosNotifyCtrl()
	{
		// Centres the panel on a 960-wide screen; n_icon_w is 0 here, so a 232-wide panel sits at
		// x 364.
		this.n_icon_x = (960 - (this.n_icon_w + this.notify_w)) / 2;
		this.notify_x = this.n_icon_x + this.n_icon_w;
		this.notify_y = 0 - this.notify_h;
		this.notify_dy = 100;
		this.notify_spd = 20;
	}
	/// <summary>
	/// Moves down 20 per call and clamps at notify_dy; from -80 to 100 the ninth call returns true.
	/// </summary>
	private bool isNotifyCtrlIn()
	{
		bool result = false;
		this.notify_y += this.notify_spd;
		if (this.notify_y >= this.notify_dy)
		{
			this.notify_y = this.notify_dy;
			result = true;
		}
		return result;
	}
	/// <summary>
	/// Moves up 20 per call until the panel is fully above the top edge at -notify_h.
	/// </summary>
	private bool isNotifyCtrlOut()
	{
		bool result = false;
		this.notify_y -= this.notify_spd;
		if (this.notify_y <= 0 - this.notify_h)
		{
			this.notify_y = 0 - this.notify_h;
			result = true;
		}
		return result;
	}
	/// <summary>
	/// Packs 8 bytes of game_center_save at offset 0 and 8 bytes of game_center_save_trans at
	/// offset 8, so both arrays need at least 8 bytes. Returns 16, or -1 after five failed
	/// attempts.
	/// </summary>
	private int game_center_data_save()
	{
		FileStream fileStream = null;
		byte[] buff = new byte[16];
		int lp;
		int err;
		int len;
		string fname = "gc_save";
		len = 16;
		Buffer.BlockCopy(this.game_center_save, 0, buff, 0, 8);
		Buffer.BlockCopy(this.game_center_save_trans, 0, buff, 8, 8);
		// A successful write breaks with lp below 5; only five failures leave lp at 5.
		for (lp = 0; lp < 5; lp++)
		{
			err = 0;
			try
			{
				fileStream = new FileStream(this.mem_path + fname, FileMode.OpenOrCreate, FileAccess.Write);
				fileStream.Write(buff, 0, len);
			}
			catch (Exception)
			{
				err = 1;
			}
			finally
			{
				try
				{
					if (fileStream != null)
					{
						fileStream.Close();
						fileStream.Dispose();
					}
				}
				catch (Exception)
				{
					err = 1;
				}
			}
			if (err == 0)
			{
				break;
			}
		}
		if (lp >= 5)
		{
			return -1;
		}
		return len;
	}
	/// <summary>
	/// Reads the whole file, retrying up to five times; FileMode.Open fails on a missing file, so
	/// that case returns -1. The first min(8, length) bytes go to game_center_save and any bytes up
	/// to 16 go to game_center_save_trans. A 12-byte file fills 8 and 4 bytes and returns 12.
	/// </summary>
	private int game_center_data_load()
	{
		FileStream fileStream = null;
		byte[] buff = null;
		int lp;
		int err;
		int len;
		int ofs;
		int read;
		int result;
		string fname = "gc_save";
		result = 16;
		lp = 0;
		while (lp < 5)
		{
			err = 0;
			try
			{
				fileStream = new FileStream(this.mem_path + fname, FileMode.Open, FileAccess.Read);
				len = (int)fileStream.Length;
				if (buff != null)
				{
					buff = null;
				}
				buff = new byte[len];
				for (ofs = 0; len > 0; ofs += read)
				{
					read = fileStream.Read(buff, ofs, len);
					len -= read;
				}
			}
			catch (Exception)
			{
				err = 1;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
					fileStream.Dispose();
				}
			}
			if (err == 0)
			{
				break;
			}
			lp++;
		}
		if (lp >= 5)
		{
			return -1;
		}
		if (result > buff.Length)
		{
			result = buff.Length;
		}
		Buffer.BlockCopy(buff, 0, this.game_center_save, 0, Math.Min(8, result));
		if (result > 8)
		{
			Buffer.BlockCopy(buff, 8, this.game_center_save_trans, 0, result - 8);
		}
		return result;
	}
	private void gms_sign_in_btn_ctrl_init()
	{
		this.gms_sign_in_btn_ctrl_wait = 0;
		this.gms_sign_in_btn_ctrl_draw = 0;
		this.gms_sign_in_btn_ctrl_mode = 0;
	}
	/// <summary>
	/// Mode 0 hides the button; any other mode shows it with mode stored one lower.
	/// </summary>
	private void gms_sign_in_btn_ctrl_draw_req(int mode)
	{
		if (mode == 0)
		{
			this.gms_sign_in_btn_ctrl_draw = 0;
			this.gms_sign_in_btn_ctrl_mode = 0;
		}
		else
		{
			this.gms_sign_in_btn_ctrl_draw = 1;
			this.gms_sign_in_btn_ctrl_mode = mode - 1;
		}
	}
	/// <summary>
	/// Bit 1 of mode handles input and bit 2 draws, matching the calls from gpg_key_ctrl and
	/// gpg_key_draw. The 246x84 button sits at x = 960-246-23 = 691, y 5, and a press is read from
	/// bit 30 of joyTrg.
	/// </summary>
	private void gms_sign_in_btn_ctrl(gameSystem.GameLib app, int mode)
	{
		int key_dir = 30;
		int x;
		int y;
		int w = 246;
		int h = 84;
		x = 960 - w - 23;
		y = 5;
		long key_bit = 1L << key_dir;
		if ((mode & 1) != 0)
		{
			this.sys_key_req(key_dir, x, y, w, h, 1, 1);
		}
		if ((mode & 2) != 0)
		{
			// Signed out shows sprite 11; signed in draws a window with a sign-out label in the
			// current language.
			if (!this.gc_isGameCenterAvailable())
			{
				int ofs_x = 8;
				int ofs_y = 10;
				this.SprReq(this.shared_data.sys_tex_font[11], x + ofs_x, y + ofs_y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
			}
			else
			{
				int ofs_x = 8;
				int ofs_y = 8;
				this.window_draw3(app, x + ofs_x, y + ofs_y, w - ofs_x * 2, h - ofs_y * 2, 32);
				this.__setColor(app, 16777215);
				this.setHutiColor(app, 0);
				string str;
				if (gameSystem.japan)
				{
					str = "ログアウト";
				}
				else
				{
					str = "Sign Out";
				}
				this.drawString_sub(app, str, x + w / 2, y + (h - this.font_size) / 2, 5);
			}
		}
		if ((mode & 1) != 0)
		{
			// After a press, the next four input calls are ignored. The wait also blocks the
			// achievements button, which needs it at 0.
			if (this.gms_sign_in_btn_ctrl_wait == 0)
			{
				if ((app.joyTrg & key_bit) != 0L)
				{
					this.snd_req_sub(app, 23, 1);
					if (!this.gc_isGameCenterAvailable())
					{
						this.gc_SignIn();
						// sys_save[50] keeps the chosen sign-in state and is written out with
						// sys_save right after.
						app.sys_save[50] = 1;
					}
					else
					{
						this.gc_SignOut();
						app.sys_save[50] = 0;
					}
					this.gms_sign_in_btn_ctrl_wait = 4;
					this.data_idx_save(app, app.sys_save, 0, 0, 256);
					return;
				}
			}
			else
			{
				this.gms_sign_in_btn_ctrl_wait--;
			}
		}
	}
	/// <summary>
	/// A 110x84 button centred at the bottom, x = (960-110)/2 = 425 and y 545, read from joyTrg bit
	/// 43. It is active and drawn only while the service is available. A press requests access mode
	/// 2.
	/// </summary>
	private void gc_achivement_ctrl(gameSystem.GameLib app, int mode)
	{
		int key_dir = 43;
		int x;
		int y;
		int w = 110;
		int h = 84;
		x = (960 - w) / 2;
		y = 545;
		long key_bit = 1L << key_dir;
		if ((mode & 1) != 0 && this.gc_isGameCenterAvailable() && this.gms_sign_in_btn_ctrl_wait == 0)
		{
			this.sys_key_req(key_dir, x, y, w, h, 1, 1);
			if ((app.joyTrg & key_bit) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				this.game_center_access_mode = 2;
				this.game_center_access = 1;
			}
		}
		if ((mode & 2) != 0 && this.gc_isGameCenterAvailable())
		{
			// Centres the 90x64 icon inside the button, an offset of 10 by 10.
			this.SprReq(this.shared_data.sys_tex_font[12], x + (w - 90) / 2, y + (h - 64) / 2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
		}
	}
	private void gpg_key_init(gameSystem.GameLib app)
	{
		this.gms_sign_in_btn_ctrl_init();
	}
	private void gpg_key_ctrl(gameSystem.GameLib app)
	{
		this.gms_sign_in_btn_ctrl(app, 1);
		this.gc_achivement_ctrl(app, 1);
	}
	private void gpg_key_draw(gameSystem.GameLib app)
	{
		this.gms_sign_in_btn_ctrl(app, 2);
		this.gc_achivement_ctrl(app, 2);
	}
	public static void log_file_init()
	{
		gameSystem.log_file_init_sub(0);
	}
	/// <summary>
	/// Mode 0 starts an empty list and resets the file counter. Any other mode flushes an existing
	/// list to "LogFile" plus the counter.
	/// </summary>
	public static void log_file_init_sub(int mode)
	{
		if (mode != 0)
		{
			if (gameSystem.logfile != null)
			{
				gameSystem.LogOut("LogFile" + gameSystem.log_file_cnt);
				return;
			}
		}
		else
		{
			gameSystem.log_file_cnt = 0;
			gameSystem.logfile = null;
			gameSystem.logfile = new ArrayList();
		}
	}
	/// <summary>
	/// At 1000 lines the list is flushed and recreated. The counter is taken first because
	/// log_file_init zeroes it, so flushes go to LogFile0, LogFile1 and so on.
	/// </summary>
	public static void LogFile(string dat)
	{
		if (gameSystem.logfile == null)
		{
			gameSystem.log_file_init();
		}
		int file_no = gameSystem.log_file_cnt;
		int count = gameSystem.logfile.Count;
		if (count >= 1000)
		{
			gameSystem.log_file_init_sub(1);
			gameSystem.log_file_init();
			gameSystem.log_file_cnt = file_no + 1;
		}
		string value = dat;
		gameSystem.logfile.Add(value);
	}
	public void _LogFile(string dat)
	{
		if (gameSystem.logfile == null)
		{
			gameSystem.log_file_init();
		}
		int file_no = gameSystem.log_file_cnt;
		int count = gameSystem.logfile.Count;
		if (count >= 1000)
		{
			gameSystem.log_file_init_sub(1);
			gameSystem.log_file_init();
			gameSystem.log_file_cnt = file_no + 1;
		}
		string value = dat;
		gameSystem.logfile.Add(value);
	}
	/// <summary>
	/// Writes nothing for an empty list. The list is always dropped, so after a direct LogOut the
	/// next LogFile restarts the counter at 0.
	/// </summary>
	public static void LogOut(string fname)
	{
		if (gameSystem.logfile == null)
		{
			return;
		}
		int i;
		int count = gameSystem.logfile.Count;
		string[] lines = new string[count];
		for (i = 0; i < count; i++)
		{
			lines[i] = (string)gameSystem.logfile[i];
		}
		if (count > 0)
		{
			gameSystem.file_save_string(fname, lines, count);
		}
		gameSystem.logfile = null;
	}
	/// <summary>
	/// Writes each line as UTF-8 plus CRLF into a fixed relative folder, replacing any existing
	/// file. Up to five attempts, each failure logged; returns len, or -1.
	/// </summary>
	private static int file_save_string(string name, string[] str, int len)
	{
		FileStream fileStream = null;
		int i = 0;
		while (i < 5)
		{
			int j;
			int err = 0;
			try
			{
				string dir = "../savefolder/hunter/";
				fileStream = new FileStream(dir + name, FileMode.Create, FileAccess.Write);
				for (j = 0; j < len; j++)
				{
					byte[] bytes = Encoding.GetEncoding("utf-8").GetBytes(str[j] + "\r\n");
					int count = bytes.Length;
					fileStream.Write(bytes, 0, count);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Empty + ex);
				err = 1;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
					fileStream.Dispose();
				}
			}
			if (err == 0)
			{
				break;
			}
			i++;
		}
		if (i >= 5)
		{
			return -1;
		}
		return len;
	}
	public void g2d_camera_enable()
	{
		// Slot 0 is always null, so only the seven layer cameras are switched.
		for (int i = 1; i < 8; i++)
		{
			if (this.gcam_tbl[i] != null)
			{
				this.gcam_tbl[i].GetComponent<Camera>().enabled = true;
			}
		}
	}
	public void g2d_camera_disable()
	{
		for (int i = 1; i < 8; i++)
		{
			if (this.gcam_tbl[i] != null)
			{
				this.gcam_tbl[i].GetComponent<Camera>().enabled = false;
			}
		}
	}
	/// <summary>
	/// The main camera culls nothing and all drawing goes through seven layer cameras. Layer 1
	/// clears to black; layers 2 to 7 clear depth only, so they stack over the lower ones.
	/// </summary>
	private void g2d_init(int w, int h)
	{
		this.camera.cullingMask = 0;
		this.gcam_tbl[0] = null;
		for (int i = 1; i < 8; i++)
		{
			this.gcam_tbl[i] = new GameObject();
			this.gcam_tbl[i].name = "camera " + i;
			this.gcam_tbl[i].AddComponent<Camera>();
			if (i == 1)
			{
				this.gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
				this.gcam_tbl[i].GetComponent<Camera>().backgroundColor = new Color(0f, 0f, 0f);
			}
			else
			{
				this.gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
			}
			this.gobj2d_tbl[i] = new GameObject();
			this.gobj2d_tbl[i].name = "mesh " + i;
			this.gobj2d_tbl[i].AddComponent<MeshFilter>();
			this.gobj2d_tbl[i].AddComponent<MeshRenderer>();
			MeshRenderer mesh_renderer = this.gobj2d_tbl[i].GetComponent<MeshRenderer>();
			mesh_renderer.receiveShadows = false;
			mesh_renderer.castShadows = false;
			MeshFilter mesh_filter = this.gobj2d_tbl[i].GetComponent<MeshFilter>();
			mesh_filter.mesh = new Mesh();
			this.layer_zoom[i] = 1f;
		}
		this.mtl_dict = new Dictionary<long, int>();
		this.mtl_idx = 0;
		// Preallocates 5000 quads of 4 vertices, UVs and colours each.
		for (int j = 0; j < 5000; j++)
		{
			this.req_vert[j] = new Vector3[4];
			this.req_uv[j] = new Vector2[4];
			this.req_col[j] = new Color[4];
		}
		this.pofs = 0f;
		this.draw_pofs = 0f;
		this.tex_font_init();
		for (int k = 0; k < 10; k++)
		{
			this.save_clip[k] = new int[4];
		}
		this.disp_width = w;
		this.disp_height = h;
		this.setClip(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height);
		this.save_clip_idx = 0;
		this.clip_enable_flg = true;
	}
	private void g2d_camera_init(float zoom)
	{
		// Uses the smaller of the two scales so the whole display fits with borders. A 1920x1080
		// window and a 960x640 display give 1.6875, a 1620x1080 view and ofs_x 150.
		float scale_x = (float)this.camera.pixelWidth / (float)this.disp_width;
		float scale_y = (float)this.camera.pixelHeight / (float)this.disp_height;
		float ofs_x;
		float ofs_y;
		float w;
		float h;
		bool rect_set = true;
		this.gcam.GetComponent<Camera>().depth = (float)this.cam_layer;
		this.gcam.GetComponent<Camera>().cullingMask = 1 << this.cam_layer;
		if (scale_x < scale_y)
		{
			this.view_scale = scale_x;
		}
		else
		{
			this.view_scale = scale_y;
		}
		w = (float)this.disp_width * this.view_scale;
		h = (float)this.disp_height * this.view_scale;
		ofs_x = ((float)this.camera.pixelWidth - w) / 2f;
		ofs_y = ((float)this.camera.pixelHeight - h) / 2f;
		if (rect_set)
		{
			this.gcam.GetComponent<Camera>().rect = new Rect(ofs_x / (float)this.camera.pixelWidth, ofs_y / (float)this.camera.pixelHeight, w / (float)this.camera.pixelWidth, h / (float)this.camera.pixelHeight);
			// disp_height / 2 is integer division before the zoom is applied.
			this.gcam.GetComponent<Camera>().orthographicSize = (float)(this.disp_height / 2) / zoom;
		}
		this.view_x = ofs_x;
		this.view_y = ofs_y;
		this.gcam.GetComponent<Camera>().orthographic = true;
		this.gcam.GetComponent<Camera>().nearClipPlane = 0.3f;
		this.gcam.GetComponent<Camera>().farClipPlane = 5001f;
		// Centres on the display with a half-pixel shift at z 5000; with far 5001 the camera sees
		// down to about z -1.
		this.gcam.GetComponent<Camera>().transform.position = new Vector3((float)(this.disp_width / 2) + 0.5f, (float)(this.disp_height / 2) + 0.5f, 5000f);
		if (this.screen_rotate == 0)
		{
			// A 180-degree turn about X flips Y, so y grows downward on screen; a nonzero
			// screen_rotate turns about Y instead.
			this.gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1f, 0f, 0f, 0f);
			return;
		}
		this.gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0f, 1f, 0f, 0f);
	}
	/// <summary>
	/// Takes an explicit viewport in window pixels; h2 is the unscaled height used for
	/// orthographicSize, and cx, cy set the centre.
	/// </summary>
	private void g2d_camera_init(float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy)
	{
		bool rect_set = true;
		this.gcam.GetComponent<Camera>().depth = (float)this.cam_layer;
		this.gcam.GetComponent<Camera>().cullingMask = 1 << this.cam_layer;
		if (rect_set)
		{
			this.gcam.GetComponent<Camera>().rect = new Rect(x / (float)this.camera.pixelWidth, y / (float)this.camera.pixelHeight, w / (float)this.camera.pixelWidth, h / (float)this.camera.pixelHeight);
			this.gcam.GetComponent<Camera>().orthographicSize = h2 / 2f / zoom;
		}
		this.gcam.GetComponent<Camera>().orthographic = true;
		this.gcam.GetComponent<Camera>().nearClipPlane = 0.3f;
		this.gcam.GetComponent<Camera>().farClipPlane = 5001f;
		this.gcam.GetComponent<Camera>().transform.position = new Vector3(cx + 0.5f, cy + 0.5f, 5000f);
		this.gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1f, 0f, 0f, 0f);
	}
	/// <summary>
	/// Per-frame reset; it must come before g2d_req_init, which activates only the pair at
	/// cam_layer.
	/// </summary>
	public void req_init()
	{
		for (int i = 1; i < 8; i++)
		{
			this.gcam_tbl[i].SetActiveRecursively(false);
			this.gobj2d_tbl[i].SetActiveRecursively(false);
		}
		this.req_cnt = 0;
		this.g3d_req_cnt = 0;
		this.cam_layer = 1;
		if (this.gameLibWork.game_end_flg == 4)
		{
			this.gameLibWork.game_end_flg = 0;
		}
	}
	public void g2d_req_init(float zoom)
	{
		// The pair index is also the Unity layer, so the mesh matches the camera's culling mask 1
		// << cam_layer.
		this.gcam = this.gcam_tbl[this.cam_layer];
		this.gobj2d = this.gobj2d_tbl[this.cam_layer];
		this.g2d_camera_init(zoom);
		this.gobj2d.layer = this.cam_layer;
		this.gcam.SetActiveRecursively(true);
		this.gobj2d.SetActiveRecursively(true);
	}
	public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy)
	{
		this.gcam = this.gcam_tbl[this.cam_layer];
		this.gobj2d = this.gobj2d_tbl[this.cam_layer];
		// Converts a top-left y on a 640-high display to a bottom-up viewport; y 0 with h 100
		// becomes 540. view_x, view_y and view_scale must already be set by the zoom-only
		// overload.
		y = 640f - (y + h);
		this.g2d_camera_init(zoom, this.view_x + x * this.view_scale, this.view_y + y * this.view_scale, w * this.view_scale, h * this.view_scale, w, h, cx, cy);
		this.gobj2d.layer = this.cam_layer;
		this.gcam.SetActiveRecursively(true);
		this.gobj2d.SetActiveRecursively(true);
	}
	/// <summary>
	/// Returns 1 when the name exactly equals either entry, else 0.
	/// </summary>
	public int KasanMaterialChk(string mat_name)
	{
		int len;
		int i;
		int result = 0;
		string[] name_tbl = new string[]
		{
			"mon08_2 (Instance)",
			"mon08_g_2 (Instance)"
		};
		for (len = name_tbl.Length, i = 0; i < len; i++)
		{
			if (name_tbl[i] == mat_name)
			{
				result = 1;
			}
		}
		return result;
	}
	/// <summary>
	/// Builds the shader name from the indices; zwrite 0, dblend 2, bind 1 and combine 3 give
	/// "zw0db2bi1co3", and a nonzero zwrite leaves out its part. Only cull 1 with light 0 creates a
	/// material; other cases, or a failed lookup, return null.
	/// </summary>
	public Material loadMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx)
	{
		string shader_name = string.Empty;
		Material result = null;
		if (zwrite_idx == 0)
		{
			shader_name = shader_name + "zw" + zwrite_idx;
		}
		shader_name = shader_name + "db" + dblend_idx;
		shader_name = shader_name + "bi" + bind_idx;
		if (bind_idx == 1)
		{
			shader_name = shader_name + "co" + combine_idx;
		}
		try
		{
			if (cull_idx == 1 && light_idx == 0)
			{
				result = new Material(Shader.Find(shader_name));
			}
		}
		catch (Exception)
		{
		}
		return result;
	}
	public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode)
	{
		Material material;
		int old_idx;
		// Packs the indices as decimal digits times 1000 plus tno: properties 1, dblend 2, cull 1,
		// bind 1 and tno 5 give 11201005. Keys stay distinct only with indices below 10 and tno
		// below 1000.
		long key = ((long)properties_idx + (long)(zwrite_idx * 10) + dblend_idx * 100 + cull_idx * 1000 + bind_idx * 10000 + combine_idx * 100000 + light_idx * 1000000) * 1000L + tno;
		old_idx = -1;
		// A reset drops the cached entry but reloads into the same slot, so mtl_idx does not grow.
		if (reset_mode != 0 && this.mtl_dict.ContainsKey(key))
		{
			old_idx = this.mtl_dict[key];
			this.mtl_tbl[old_idx] = null;
			this.mtl_dict.Remove(key);
		}
		if (this.mtl_dict.ContainsKey(key))
		{
			int idx = this.mtl_dict[key];
			material = this.mtl_tbl[idx];
		}
		else if (old_idx == -1)
		{
			this.mtl_dict.Add(key, this.mtl_idx);
			material = (this.mtl_tbl[this.mtl_idx] = this.loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx));
			this.mtl_idx++;
		}
		else
		{
			this.mtl_dict.Add(key, old_idx);
			material = (this.mtl_tbl[old_idx] = this.loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx));
		}
		if (bind_idx == 1)
		{
			material.mainTexture = this.tex_tbl[tno];
		}
		return material;
	}
	/// <summary>
	/// Only marks the slot for deletion; nothing is destroyed here.
	/// </summary>
	public void deleteGameObjectRec(int no)
	{
		if (GSYS.cobj_data_obj[no] != null)
		{
			this.cobj_data_del_flg[no] = true;
		}
	}
	/// <summary>
	/// Negative numbers and empty texture slots are ignored.
	/// </summary>
	public void deleteTexRec(int no)
	{
		if (no >= 0 && this.tex_tbl[no] != null)
		{
			this.cobj_tex_del_flg[no] = true;
		}
	}
	/// <summary>
	/// Clears the first 500 material slots; mtl_dict and mtl_idx are left unchanged.
	/// </summary>
	private void deleteMaterial()
	{
		for (int i = 0; i < 500; i++)
		{
			if (this.mtl_tbl[i] != null)
			{
				this.mtl_tbl[i] = null;
			}
		}
	}
}
