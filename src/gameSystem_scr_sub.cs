using System;

public partial class gameSystem
{
	// スクリプトのワーク: 0-1999 は scr_flg, 2000-7999 は scr_hensu (セーブと同じ並び)
	// 2 バイトの被演算子は下位が先。0x8000 が立っていて残りがワーク番号ならワークの値を読む。

	/// <summary>
	/// Unsigned byte of the script at idx.
	/// </summary>
	int get_byte_code(GameLib app, int idx)
	{
		return app.scr_data[idx] & 0xFF;
	}

	/// <summary>
	/// mode 0 reads the opcode byte. Mode 2 reads the raw word, a jump address or a work number,
	/// with 65535 (no destination) as -1. Mode 1 reads the word as a value: 0x8000 plus a work
	/// number below 8000 gives that work's value, and any other word is itself (so 65535 stays
	/// 65535).
	/// </summary>
	int get_scr_code(GameLib app, int idx, int mode = 0)
	{
		int w;
		if (mode == 0) {
			return app.scr_data[idx] & 0xFF;
		}
		w = (app.scr_data[idx] & 0xFF) | ((app.scr_data[idx + 1] & 0xFF) << 8);
		if (mode == 2) {
			return w == 0xFFFF ? -1 : w;
		}
		if ((w & 0x8000) != 0 && (w & 0x7FFF) < 8000) {
			w &= 0x7FFF;
			if (w < 2000) {
				return app.scr_flg[w];
			}
			return app.scr_hensu[w - 2000];
		}
		return w;
	}

	/// <summary>
	/// Stores val in the work named by dst (mode 2 word; the 0x8000 mark is ignored).
	/// </summary>
	void set_scr_work(GameLib app, int dst, int val)
	{
		dst &= 0x7FFF;
		if (dst < 2000) {
			app.scr_flg[dst] = (sbyte)val;
		}
		else if (dst < 8000) {
			app.scr_hensu[dst - 2000] = (short)val;
		}
	}

	/// <summary>
	/// Starts the loaded script (size bytes) at idx with no message, no return and no pending
	/// value. scr_label[n] gets the position after the n-th 255,252 label mark.
	/// </summary>
	void scr_init(GameLib app, int idx, int size)
	{
		int i, n = 0;
		app.scr_idx = idx;
		app.ret_cnt = 0;
		app.scr_msg_idx = -1;
		app.scr_msg_wait = 0;
		app.scr_work32 = 0;
		app.chrMakChk = false;
		for (i = idx; i < size - 1 && n < app.scr_label.Length; i++) {
			if ((app.scr_data[i] & 0xFF) == 255 && (app.scr_data[i + 1] & 0xFF) == 252) {
				app.scr_label[n++] = i + 2;
				i++;
			}
		}
		scr_msg_clr(app);
	}

	/// <summary>
	/// One script step a frame. The script itself polls the requests left in scr_hensu[0] and
	/// scr_hensu[3].
	/// </summary>
	void run_scr(GameLib app)
	{
		int i;
		// this frame's counts and cell holds start afresh before anyone moves
		run_scr_work_clr(app);
		// with no message up, a screen effect (a warp's fade) steps here; a finished one is cleared
		if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.efe_draw_flg != 0) {
			if ((app.efe_draw_flg & 128) == 0) {
				disp_efe_ctrl(app);
			}
			else {
				app.efe_draw_flg = 0;
				// the encounter flash (encounter_chk) has ended: the battle with group scr_hensu[317]
				if (app.map_effect_mode == 1) {
					app.map_effect_mode = 0;
					app.gamPha = 32;
					return;
				}
				// the world-map prompt (gctrl_player_main) said yes: the map screen of case 40, escape on a
				// field map, the warp list on the world map; its soft key 1 comes back to this phase
				if (app.map_effect_mode == 4) {
					app.map_effect_mode = 0;
					app.world_map_ret_flg = 0;
					app.bk_gamPha = app.gamPha;
					app.gamPha = 40;
					return;
				}
			}
		}
		// a map change's warp (or a continue) leaves the screen closed, efe_wait_pha 2: once the new map's
		// script has taken the request, it opens again (3), whose end clears the wait
		if (app.efe_wait_pha == 2 && app.efe_draw_flg == 0 && app.scr_hensu[6] == 0) {
			efe_wait_set(app, 3);
		}
		// fresh encounter counters asked for by a map load, a new game or the script
		if (app.encounter_init_flg != 0) {
			encounter_init(app);
		}
		// under a script lock or a message gctrl_player_main reads no keys
		app.play_lock_cnt = Scr_lock_chk(app) ? 1 : 0;
		// an open menu, or the shop list (select_shop_item) or the name input (\G kind 14, whose grid
		// state genFlg gctrl_player_main would set), takes the input instead of the hero
		if (app.mnuFlg != 0 && app.scr_msg_idx == -1 && app.scr_msg_wait == 0) {
			kakin_chk_ctrl(app);
		}
		else if (app.scr_hensu[301] != 0 || (app.scr_hensu[276] == 2 && app.scr_hensu[277] == 14)) {
		}
		// the hero moves before the script: the town list (home_flg, set on leaving map 1 for the world
		// map) or, on the world map (299 <= 0, where the ride code runs) and a field map, on foot
		else if (app.scr_hensu[299] <= 0 && app.home_flg != 0) {
			player_world_main(app);
		}
		else {
			gctrl_player_main(app);
		}
		// the other characters (the hero moved above), then every character's animation count;
		// game_think_cnt counts these frames (gctrl_gchr_think skips off-screen thinkers by its parity)
		app.game_think_cnt++;
		for (i = 0; i < app.eveChrCnt; i++) {
			if (i != app.plyIdx && gchr_chk_life(app, i)) {
				gchr_think(app, i, 0);
			}
		}
		for (i = 0; i < app.eveChrCnt; i++) {
			if (app.gchr_flg[i] != 0 && (app.gchr_flg[i] & KEY_DIR_SHARP) == 0) {
				gchr_cnt_ctrl(app, i);
			}
		}
		// a \G mini game (msg_game_set) runs by its kind until it sets scr_hensu[276] to 1
		if (app.scr_hensu[276] == 2) {
			switch (app.scr_hensu[277]) {
			case 0:
			case 2:
			case 11:
				// an event battle with the group (P) and set-up msg_game_set read; pha_btl_end sets 276 to
				// 1, and the message window comes back as after any acting message game
				actMessageGameWait = true;
				app.gamPha = 32;
				return;
			case 9:
				// the point shop stays behind the licence check, as field menu entry 11 does
				if (shared_data.crack_flg != 0) {
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				}
				else {
					kakin_chk_ctrl(app);
				}
				break;
			case 12:
				procMessageGameWait(app);
				break;
			case 4:
			case 5:
			case 8:
			case 10:
				scr_game_shop(app);
				break;
			case 13:
				menu_gousei_ctrl(app);
				break;
			case 14:	// the name input for character P: kind 14 has no other meaning in the first commit
				if (!actMessageGameWait) {
					actMessageGameWait = true;
					name_input_init(app, app.scr_hensu[317]);
				}
				name_input_ctrl(app, 0);
				break;
			}
		}
		scr_go(app, 0);
	}

	/// <summary>
	/// A \G shop kind: the first frame opens the list shop_menu_make makes for it (shop number
	/// scr_hensu[250], the shop whose plate line the tavern display draws); the existing list
	/// control runs it while scr_hensu[301] is set, and its back key (301 to 0) ends the mini game.
	/// </summary>
	void scr_game_shop(GameLib app)
	{
		if (!actMessageGameWait) {
			actMessageGameWait = true;
			// the first commit names 4, 8, 10 shop menus and 5 the tavern, not their lists: 4 the
			// exchange (shop_mode 4 交換), 8 the coin sale (7), 10 the quest board (10), 5 a purchase
			shop_menu_make(app, app.scr_hensu[277] == 4 ? 7 : app.scr_hensu[277] == 8 ? 8 : app.scr_hensu[277] == 10 ? 6 : 1, app.scr_hensu[250]);
		}
		else if (app.scr_hensu[301] == 0) {
			app.scr_hensu[276] = 1;
			app.scr_hensu[277] = 0;
		}
	}

	/// <summary>
	/// Empties the message lines and the typing count and ends the wait before a new message is
	/// laid out (or the script goes on after the last page).
	/// </summary>
	void scr_msg_clr(GameLib app)
	{
		app.scr_msg_wait = 0;
		app.scr_msg_line = 0;
		app.scr_msg_put_cnt = 0;
		app.scr_msg_cnt_max = 0;
		int i;
		for (i = 0; i < app.scr_msg.Length; i++) {
			app.scr_msg[i] = "";
			app.scr_msg_cnt[i] = 0;
		}
		for (i = 0; i < app.a_msg.Length; i++) {
			app.a_msg[i].Length = 0;
		}
	}

	/// <summary>
	/// Walks the event blocks from idx with chk_mode 0; see scr_action_chk_sub.
	/// </summary>
	int scr_action_chk(GameLib app, int idx, int base_size, int makFlg)
	{
		return scr_action_chk_sub(app, idx, base_size, makFlg, 0);
	}

	/// <summary>
	/// Flag value as the condition tests see it. 54, 58 and 65 live in the ride map, and 6-9 are
	/// bit sets read at bit scr_flg[10]. A dat above 127 reads the flag unsigned.
	/// </summary>
	int flg_chk_data_get(GameLib app, int idx, int dat)
	{
		if (idx == 54) {
			return world_flg_ride_map_get(app, 1);
		}
		if (idx == 58) {
			return world_flg_ride_map_get(app, 2);
		}
		if (idx == 65) {
			return world_flg_ride_map_get(app, 3);
		}
		if (idx >= 6 && idx <= 9) {
			return (app.scr_flg[idx] >> app.scr_flg[10]) & 1;
		}
		if (dat > 127) {
			return app.scr_flg[idx] & 0xFF;
		}
		return app.scr_flg[idx];
	}

	/// <summary>
	/// Variable value as the condition tests see it; a dat above 32767 reads it unsigned.
	/// </summary>
	int hensu_chk_data_get(GameLib app, int idx, int dat)
	{
		if (dat > 32767) {
			return app.scr_hensu[idx] & 0xFFFF;
		}
		return app.scr_hensu[idx];
	}

	/// <summary>
	/// Compares a against b for a condition code counted from its group's first code: +0 not
	/// equal, +1 equal, +2 less, +3 greater, +4 at most, +5 at least. 1 when it holds.
	/// </summary>
	int chk_cond_sub(int a, int b, int cond)
	{
		bool ret = false;
		switch (cond) {
		case 0: ret = a != b; break;
		case 1: ret = a == b; break;
		case 2: ret = a < b; break;
		case 3: ret = a > b; break;
		case 4: ret = a <= b; break;
		case 5: ret = a >= b; break;
		}
		return ret ? 1 : 0;
	}

	/// <summary>
	/// Flag conditions 240-245.
	/// </summary>
	int chk_flg(GameLib app, int code, int value, int cond_code)
	{
		return chk_cond_sub(flg_chk_data_get(app, code, value), value, cond_code - 240);
	}

	/// <summary>
	/// Variable conditions 246-251, and 229 / 230 for bit value of the words from code clear /
	/// set.
	/// </summary>
	int chk_hensu(GameLib app, int code, int value, int cond_code)
	{
		hen_calc_chk(app, code);
		if (cond_code == 229 || cond_code == 230) {
			return sint_bit_get(app, app.scr_hensu, code, 16, value + 1) == cond_code - 229 ? 1 : 0;
		}
		return chk_cond_sub(hensu_chk_data_get(app, code, value), value, cond_code - 246);
	}

	/// <summary>
	/// Item condition 239: param 0 needs at least count of item idx, 1 fewer than count, any
	/// other exactly count.
	/// </summary>
	int chk_data(GameLib app, int idx, int param, int count)
	{
		int num = get_have_item_num(app, idx, 0, 0);
		if (param == 0) {
			return num >= count ? 1 : 0;
		}
		if (param == 1) {
			return num < count ? 1 : 0;
		}
		return num == count ? 1 : 0;
	}

	/// <summary>
	/// Adds energy (scr_hensu 308/309) within 0..get_energy_max. A gain also goes to the total in
	/// 3188, capped at 99999999.
	/// </summary>
	void hen_gold_add(GameLib app, long gold)
	{
		long lv = sint_get(app, app.scr_hensu, 308) + gold;
		if (lv > get_energy_max(app)) {
			lv = get_energy_max(app);
		}
		if (lv < 0) {
			lv = 0;
		}
		sint_set(app, app.scr_hensu, 308, (int)lv);
		if (gold > 0) {
			sint_add(app, app.scr_hensu, 3188, (int)gold);
			if (sint_get(app, app.scr_hensu, 3188) > 99999999) {
				sint_set(app, app.scr_hensu, 3188, 99999999);
			}
		}
	}

	// 表示待ちのストーリー通知 (一フレームに一回だけ出す)
	static int story_notify_flg;
	static string story_notify_tit;
	static string story_notify_mes;

	static void story_notify_init(GameLib app)
	{
		story_notify_flg = 0;
	}

	/// <summary>
	/// Keeps the latest request; story_notify_ctrl shows it once.
	/// </summary>
	void story_notify_req(GameLib app, string tit, string mes)
	{
		story_notify_tit = tit;
		story_notify_mes = mes;
		story_notify_flg = 1;
	}

	void story_notify_ctrl(GameLib app)
	{
		if (story_notify_flg != 0) {
			notify_req(story_notify_tit, story_notify_mes);
			story_notify_flg = 0;
		}
	}

	/// <summary>
	/// The last quest of row mode of quest_narabi_tbl whose flag is 1 (in progress), or -1.
	/// </summary>
	short get_now_quest(GameLib app, sbyte[] flg, int mode)
	{
		int i;
		for (i = quest_narabi_tbl[mode].Length - 1; i >= 0; i--) {
			if (flg[400 + quest_narabi_tbl[mode][i]] == 1) {
				return (short)quest_narabi_tbl[mode][i];
			}
		}
		return -1;
	}

	/// <summary>
	/// The quest_narabi_tbl row holding quest_no (1 the random-type row); 0 when none does.
	/// </summary>
	int get_quest_type(GameLib app, int quest_no)
	{
		for (int i = 0; i < quest_narabi_tbl.Length; i++) {
			if (Array.IndexOf(quest_narabi_tbl[i], (short)quest_no) >= 0) {
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Position in have_item_list of the newest quest in progress that is not a companion quest
	/// (9000 and above); else of the newest such quest; -1 when there is none.
	/// </summary>
	int get_top_quest_no(GameLib app)
	{
		int i, ret = -1;
		for (i = app.have_item_list_max - 1; i >= 0; i--) {
			if (app.have_item_list[i] < 9000) {
				if (app.scr_flg[400 + app.have_item_list[i]] == 1) {
					return i;
				}
				if (ret == -1) {
					ret = i;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// On accepting quest_no, restarts the hunt counters of its sub_quest_mon_cnt rows (column 1
	/// is the quest flag, column 3 the counter, column 6 0 for scr_hensu or 1 for scr_flg).
	/// </summary>
	void chk_get_quest_monster(GameLib app, int quest_no)
	{
		for (int j = 0; j < sub_quest_mon_cnt.GetLength(0); j++) {
			if (sub_quest_mon_cnt[j, 1] == 400 + quest_no) {
				if (sub_quest_mon_cnt[j, 6] == 0) {
					app.scr_hensu[sub_quest_mon_cnt[j, 3]] = 0;
				}
				else {
					app.scr_flg[sub_quest_mon_cnt[j, 3]] = 0;
				}
			}
		}
	}

	// クエストの記録 (0 未確認, 1 初見, 2 以降)
	System.Collections.Generic.Dictionary<int, int> quest_record_tbl = new System.Collections.Generic.Dictionary<int, int>();

	int quest_record_chk(GameLib app, int no)
	{
		int ret;
		if (quest_record_tbl.TryGetValue(no, out ret)) {
			return ret;
		}
		return 0;
	}

	void quest_record_set(GameLib app, int no, int dat)
	{
		quest_record_tbl[no] = dat;
	}
}
