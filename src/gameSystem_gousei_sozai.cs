/*
 * Runs the monster-material synthesis screen and the bookkeeping behind it. Held materials are
 * packed shorts in app.scr_hensu: six trainer slots from 3229, addressed by material ids of 9000
 * and up, and 100 home slots from 3245, addressed by ids below 9000. menu_gousei_draw renders the
 * chosen materials, the predicted item and the list or recipe overlays from GameLib state.
 * gouse_make_tbl_remake copies recipe rows and sorts them by attribute-point key, gousei_item_make
 * sums the materials' points and binary-searches that key, and gouse_make_tbl_init discards the
 * tables. recipe_mon_search and recipe_data_get work back from a target item, and sozai_gousei_end
 * consumes the used materials.
 */
using UnityEngine;
using System;
public partial class gameSystem
{

	/// <summary>
	/// Draws the whole synthesis screen from app state each frame: material slots, predicted item,
	/// confirmation or result window, then the material-list overlay (selOdr 0) or the recipe
	/// overlay (other selOdr values) when selOptSta is nonzero, and finally flushes queued 2D
	/// draws.
	/// </summary>
	void menu_gousei_draw(GameLib app)//50327E40
	{
		int x, y, l, id, seihai, i, j, k, ptd, cnt3, posx = 392, move, kid;
		string sTmp;

		string[] opt_txt = {"ＮＥＷ検索","頭出し検索","錬成リスト"};
		string[] opt_txt2 = {"ＮＥＷ検索","頭出し検索","オニゴリスト"};

		draw_menu_back(app);
		window_draw(app, 0xA, 4, 938, 78, 4, 1, 100);
		window_draw(app, 0xB, 572, 938, 24, 4, 1, 100);
		__setColor(app, 0xFFFFFF);
		setHutiColor(app, 0);
		drawString_sub(app, "■　錬成　■", 480, 14, 9);
		drawString_sub(app, "捕獲したオニゴから新たなアイテムを生み出すことができます。", 480, 44, 9);
		drawString_sub(app, "素材とするオニゴを選択してください。", 11, 582, 8);
		// Slot layout: with fewer than three slots, slot id sits at 194 + id*392 (194, 586); with
		// three it switches to 100 + id*290 (100, 390, 680), so the row stays on the 960-wide
		// screen.
		x = 194;
		if (app.genCnt >= 3)
		{
			posx = 290;
			x = 100;
		}
		for (id = 0; id < app.genCnt; id++)
		{
			//素材選択枠
			draw_ptn(app, 0x190, x + id * posx, 102);
			//属性
			draw_ptn(app, 0x191, x + 28, 326);
			if (app.genCnt >= 3)
			{
				draw_ptn(app, 0x192, x + 28 + posx, 326);
				draw_ptn(app, 0x192, x + 28 + posx + posx, 326);
			}
			else
				draw_ptn(app, 0x192, x + 28 + posx, 326);
			__setColor(app, 0xFFFFFF);
			kid = 0x102;
			// kid and seihai are recomputed per slot; only the slot under the cursor gets flag
			// 0x4000, seihai 4 and yellow text, and only while app.sys_save[0xE] is nonzero.
			seihai = 0;
			//メニューの一番上か(カーソル）
			if (app.selOpt == id && app.sys_save[0xE] != 0)
			{
				kid |= 0x4000;
				seihai = 4;
				__setColor(app, 0xFFFF00);
			}
			// The final argument is 14 + slot index only while no overlay, confirmation state or
			// dialog is open, and 0 otherwise.
			draw_win_cur_area(app, x - 30 + id * posx, 372, 268, 52, kid, seihai, 100, 0 == app.selOptSta && 0 == app.selEqu && 0 == app.dialogFlg ? 14 + id : 0);
			// A material id below 9000 is a home-slot index, 9000 and up a trainer slot (9000 +
			// index); the low 9 bits of the stored short are the monster number used to index
			// monster_name_tbl. A negative id means the slot is empty and shows a placeholder
			// label.
			if (app.gousei_sozai[id] >= 0)
			{
				if (app.gousei_sozai[id] < 9000)
					i = app.scr_hensu[3245 + app.gousei_sozai[id]] & 0x1FF;
				else
					i = app.scr_hensu[3229 + (app.gousei_sozai[id] - 9000)] & 0x1FF;
				//モンスター名
				sTmp = monster_name_tbl[i];
			}
			else
				sTmp = "素材選択";
			drawString_sub(app, sTmp, x - 30 + id * posx + 134, 386, 9);

		}
		window_draw(app, 0xEE, 436, 484, 130, 2, 3, 100);
		if (app.gousei_item_no >= 0)
		{
			__setColor(app, 0xFFFFFF);

			//アイテム画像
			i = get_item_icon(app.gousei_item_no);
			if (i >= 0)
				draw_ptn_sub2(app, i, 252, 456, 0x3C, 0x3C, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			// Item numbers 100 up to 0x103 take the weapon-style branch: name, a "+N" suffix when
			// gousei_wep_atk exceeds 9, and option icons. Any other item shows its current held
			// count instead.
			if (app.gousei_item_no >= 100 && app.gousei_item_no < 0x104)
			{
				//アイテム名
				sTmp = item_nam_tbl[app.gousei_item_no];
				//カスタムネーム
				if (app.gousei_wep_atk > 9)
				{
					sTmp += string.Format("＋{0}", get_str_large_num(app, app.gousei_wep_atk, 1));
				}
				setFont(FONT_BIG);
				cnt3 = 0;
				// Walks the four option rows and draws an icon plus value for each row whose id is
				// positive and not 28; cnt3 packs the drawn icons left with a 76-pixel stride, so
				// skipped rows leave no gap.
				for (i = 0; i < 4; i++)
				{
					if (app.gousei_wep_op[i, 0] > 0 && app.gousei_wep_op[i, 0] != 28)
					{
						j = getPtnNum_para_icon_tbl(app.gousei_wep_op[i, 0] - 1);
						k = getPtnScale_para_icon_tbl(app.gousei_wep_op[i, 0] - 1, 100);
						draw_ptn_sub(app, j, 300 + cnt3 * 76, 478, k, k, 0);
						draw_kazu_str_sub(app, app.gousei_wep_op[i, 0], 1, 354 + cnt3 * 76, 478, 1, 8, 4);
						cnt3++;
					}
				}
				setFont(FONT_NORMAL);
			}
			else
			{
				sTmp = item_nam_tbl[app.gousei_item_no];
				setFont(FONT_BIG);
				drawString_sub(app, "所持数", 602, 458, 8);
				draw_kazu_str_sub(app, get_have_item_num(app, app.gousei_item_no, 0, 0), 1, 688, 458, 1, 8, 4);
				setFont(FONT_NORMAL);
			}
			drawString_sub(app, sTmp, 300, 451, 8);


			//メニューの一番上か(カーソル）
			kid = 0x102;
			seihai = 0;
			// The synthesise button is cursor index 3, after the material slots 0 to 2.
			if (app.selOpt == 3 && app.sys_save[0xE] != 0)
			{
				kid |= 0x4000;
				seihai = 4;
				__setColor(app, 0xFFFF00);
			}
			draw_win_cur_area(app, 404, 500, 150, 52, kid, seihai, 100, (0 == app.selOptSta && 0 == app.selEqu) ? 3 : 0);
			drawString_sub(app, "錬成する", 479, 515, 9);
		}
		//メッセージウィンドウ
		if (0 == app.farm_efe_set)
		{
			// selEqu 1 shows the yes/no prompt from menu table entry 59; selEqu 2 shows the
			// finished message with a marker that bobs through 5 positions as sysTim advances, one
			// step per 4 ticks.
			if (1 == app.selEqu)
			{
				fillRectRGB(0, 0, 0x3C0, 0x280, 2130706432, 0, 1);
				sel_window_draw(app, 8, 205, menu_sel_str_tbl[59], menu_sel_ans_str_tbl[59], 2, app.selAsk, 4, 0);
			}
			else if (2 == app.selEqu)
			{
				fillRectRGB(0, 0, 0x3C0, 0x280, 2130706432, 0, 1);
				window_draw(app, 8, 205, 944, 230, 1, 5, 100);
				__setColor(app, 0xFFFFFF);
				setShadowColor(app, 0);
				drawString_sub(app, string.Format("{0}を錬成しました！", item_nam_tbl[app.gousei_item_no]), 480, 307, 9);
				draw_ptn(app, 204, 902, 355 + app.sysTim / 4 % 5);
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
		}
		if (0 != app.selOptSta)
		{
			//背景消し
			fillRectRGB(0, 0, 0x3C0, 0x280, 2130706432, 0, 1);
			if (0 == app.selOdr)
			{
				if (app.have_item_list[app.itemIdx] > -1)
				{
					// genFlg 0 renders the 3D model held in cobj_data_obj[9] between draw3d_start
					// and draw3d_end; otherwise a loading caption is shown instead, and a null
					// model is skipped.
					if (0 == app.genFlg)
					{
						cnt3 = 0;
						draw3d_start(0, 0, 0x3C0, 0x280);
						//ターゲット
						draw3d_camera2(_cam, _rot, app._up, field_of_view);
						GameObject mesh = GSYS.cobj_data_obj[9];//相棒
						if (null != mesh)
						{
							g3d_req(mesh);
                        }
						draw3d_end();
					}
					else
					{
						__setColor(app, 0xFFFFFF);
						//ローディング中
						drawStringCenter("Now Loading...", 280, 320);
					}
				}


				window_draw(app, 0xA, 4, 938, 96, 4, 1, 100);
				setColor(0xFFFFFF);
				setFont(FONT_BIG);
				if (app.have_item_list[app.itemIdx] > -1)
				{
					// Same id-to-slot decoding as the material slots; the resulting monster number
					// feeds both the catalogue number and the status panel.
					if (app.have_item_list[app.itemIdx] < 9000)
						i = app.scr_hensu[3245 + app.have_item_list[app.itemIdx]] & 0x1FF;
					else
						i = app.scr_hensu[3229 + (app.have_item_list[app.itemIdx] - 9000)] & 0x1FF;
					//図鑑No.
					drawString_sub(app, "Ｎｏ．", 24, 12, 8);
					//図鑑No
					draw_kazu_str_sub(app, zukan_no_get2(app, i), 3, 110, 12, 1, 8, 14);
					zukan_emy_status_draw(app, i, 10, 4, 0);

				}
				setFont(FONT_NORMAL);
				setColor(0xFFFFFF);
				setFont(FONT_NAME);
				for (i = 0; i < 3; i++)
				{
					__setColor(app, 0xFFFFFF);
					setShadowColor(app, 0);
					kid = 0x102;
					seihai = 0;
					//メニューの一番上か(カーソル）
					if (app.selSys == 3 - i && app.sys_save[0xE] != 0)
					{
						kid |= 0x4000;
						seihai = 4;
						__setColor(app, 0xFFFF00);
					}
					draw_win_cur_area(app, 2 + i * 170, 560, 150, 52, kid, seihai, 100, 6 + i);
					drawString_sub(app, opt_txt[i], 2 + i * 170 + 75, 576, 9);
				}
				setFont(FONT_NORMAL);
				drag_area_set(0, 496, 82, 382, 472, 0, 1000, 6, 1, 382, 52, 0, 62);
				// i becomes the grey-row argument for item_list_draw: -1 normally, -2 once the
				// cursor has left the list for the buttons.
				i = -1;
				//メニューの一番上か
				if (0 != app.selSys && app.sys_save[0xE] != 0)
				{
					//グレーにするアイテムの位置
					i = -2;
				}
				item_list_draw(app, 496, 132, 382, 52, 0, 62, app.have_item_list, app.menu_one_page_data, ref app.itemIdxSta, 6, app.have_item_list_max, 1, app.itemIdx, i, 14, -1);
				// Scroll range is (entries - 5) rows of 62 pixels, clamped at 0; with 12 entries
				// the bar covers 7 * 62 = 434 pixels, with 4 entries it is 0.
				i = app.have_item_list_max - 5;
				if (i < 0)
					i = 0;
				draw_item_bar_analog(app, 910, 188, 280, i * 62, 62, app.itemIdxSta * 62);
			}
			else
			{
				window_draw(app, 0xA, 4, 938, 96, 4, 1, 100);
				setColor(0xFFFFFF);

				if (app.shop_item_list[app.menu_csr] > -1)
				{
					for (i = 0; i < 2; i++)
					{
						// Each item owns two consecutive description lines, so item n reads
						// entries 2n and 2n+1.
						drawString_sub(app, item_setumei_tbl[(app.shop_item_list[app.menu_csr] << 1) + i], 480, 14 + i * 14, 9);
					}
				}
				setFont(FONT_NAME);
				for (i = 0; i < 3; i++)
				{
					__setColor(app, 0xFFFFFF);
					setShadowColor(app, 0);
					kid = 0x102;
					seihai = 0;
					ptd = 100;
					//メニューの一番上か
					if (app.selUse == 3 - i && app.sys_save[0xE] != 0)
					{
						kid |= 0x4000;
						seihai = 4;
						__setColor(app, 0xFFFF00);
					}
					// The leftmost recipe-mode button is drawn with 1000 instead of 100 and with
					// grey text, unlike the other two.
					if (0 == i)
					{
						ptd = 1000;
						//ボタンの文字表示
						__setColor(app, 9737364);
					}
					draw_win_cur_area(app, 2 + i * 170, 560, 150, 52, kid, seihai, ptd, 6 + i);
					drawString_sub(app, opt_txt2[i], 2 + i * 170 + 75, 576, 9);
				}
				setFont(FONT_NORMAL);
				drag_area_set(0, 496, 82, 382, 472, 0, 1000, 6, 1, 382, 52, 0, 62);
				i = -1;
				//メニューの一番上か
				if (0 != app.selUse && app.sys_save[0xE] != 0)
				{
					//グレーにするアイテムの位置
					i = -2;
				}
				item_list_draw(app, 496, 132, 382, 52, 0, 62, app.shop_item_list, item_nam_tbl, ref app.menu_idx_start, 6, app.mnuMax, 1, app.menu_csr, i, 10, -1);
				i = app.mnuMax - 5;
				if (i < 0)
					i = 0;
				draw_item_bar_analog(app, 910, 188, 280, i * 62, 62, app.menu_idx_start * 62);
				window_draw(app, 0x54, 132, 350, 404, 4, 1, 100);
				__setColor(app, 0xFFFFFF);
				drawString_sub(app, "主だった錬成レシピ", 259, 148, 9);
				setFont(FONT_BIG);
				__setColor(app, 0xC0C0EE);
				drawString_sub(app, "（メインに素材と必要属性の一つを設定し", 259, 179, 9);
				drawString_sub(app, "他のカプセルに残りの属性を追加します。）", 259, 197, 9);
				drawString_sub(app, "【属性の順番は自由です】", 259, 215, 9);
				__setColor(app, 0xFFFFFF);
				setFont(FONT_MIN);
				if (app.shop_item_list[app.menu_csr] > -1)
				{
					// At most 10 recipes are listed, 27 pixels apart. Each row shows the
					// main-material column stored in column 0 plus 1, and two or three attribute
					// names; column 3 is appended only when it is not -1.
					k = app.recipe_disp_data_max;
					if (k > 10)
						k = 10;
					for (id = l = 0; id < k; )
					{
						sTmp = "必要属性 : " + zukan_zoku_name_tbl[app.recipe_disp_data[id, 1]] + "+" + zukan_zoku_name_tbl[app.recipe_disp_data[id, 2]] + ((-1 != app.recipe_disp_data[id, 3]) ? "+" + zukan_zoku_name_tbl[app.recipe_disp_data[id, 3]] : "");
						drawString_sub(app, "メイン素材No :" + get_str_large_num(app, app.recipe_disp_data[id, 0] + 1, 2), 100, 296 + l * 27 - 21, 8);
						drawString_sub(app, sTmp, 272, 296 + l * 27 - 21, 8);
						id++;
						l++;
					}
					setFont(FONT_NORMAL);
				}
			}
		}
		draw_2d_req_draw(app);
	}
	//50328504
	void recipe_data_get(GameLib app)
	{
		// Fills app.recipe_disp_data with every way to make the item under the recipe cursor. It
		// rebuilds the filtered recipe table, records for each hit the column (main-material
		// group) and the row's point key, then expands the key's decimal digits into attribute
		// indices. It leaves gousei_item_remake_tbl allocated.
		int i, j, k, l;
		// rtd is scratch: column 0 holds the group index j - 1, column 1 the point key; at most
		// 500 hits are kept.
		short[,] rtd = new short[500, 2];
		//取得用テーブル
		int[] tbl = {
			10000,
			1000,
			100,
			10,
			1
		};
		//ソート用テーブル
		int[] tb2 = {
			0,
			1,
			2,
			3,
			4
		};
		gouse_make_tbl_remake(app, app.shop_item_list[app.menu_csr]);
		//レシピ数クリア
		app.recipe_disp_data_max = 0;
		for (i = 0; i < gousei_item_remake_cnt; i++)
		{
			// Column 0 of each row is the point key, so the search starts at column 1; one row can
			// contribute several hits when the item appears in several columns.
			for (j = 1; j < gousei_item_remake_tbl[i].Length; j++)
			{
				//設定したアイテムと同じidならリストに追加
				if (gousei_item_remake_tbl[i][j] == app.shop_item_list[app.menu_csr]
				    && (int)app.recipe_disp_data_max < rtd.GetLength(0))
				{
					//調合設置数
					rtd[(int)app.recipe_disp_data_max, 0] = (short)(j - 1);
					//取得値
					rtd[(int)app.recipe_disp_data_max, 1] = (short)gousei_item_remake_tbl[i][0];
					//レシピ数
					app.recipe_disp_data_max++;
				}
			}
		}
		//データ初期化
		for (i = 0; i < app.recipe_disp_data.GetLength(0); i++)
		{
			for (j = 0; j < app.recipe_disp_data.GetLength(1); j++)
			{
				app.recipe_disp_data[i, j] = -1;
			}
		}
		// Unused rows and columns stay -1 from the reset above, which the drawing code uses to
		// detect a missing third attribute.
		for (i = 0; i < app.recipe_disp_data_max; i++)
		{
			//一つ目のデータを格納
			app.recipe_disp_data[i, 0] = rtd[i, 0];
			for (j = l = 0; j < tb2.Length; j++)
			{
				// The key is read digit by digit from the 10000 place down; a digit d at place j
				// emits attribute j d times. Example: 1100 gives 1 then 2; 20 gives 3, 3.
				if (0 < rtd[i, 1])
				{
					//指定した属性の数
					k = rtd[i, 1] / tbl[j];
					for (int m = 0; m < k; m++)
					{
						app.recipe_disp_data[i, 1 + l++] = (short)tb2[j];
					}
					//被った数で桁を下げる
					rtd[i, 1] %= (short)tbl[j];
				}
			}
		}
	}
	//50328A34
	void gouse_make_tbl_init(GameLib app)
	{
		// Drops the filtered recipe table, its sort index and the per-monster point cache, and
		// zeroes the count; safe to call when nothing is allocated.
		int i;
		if (null != gousei_item_remake_tbl)
		{
			for (i = 0; i < gousei_item_remake_cnt; i++)
			{
				gousei_item_remake_tbl[i] = null;
			}
		}
		gousei_ms_zoku_point = null;
		gousei_item_remake_sort_tbl = null;
		gousei_item_remake_tbl = null;
		gousei_item_remake_cnt = 0;
	}
	//50328BCC
	void gouse_make_tbl_remake(GameLib app, int chk_data)
	{
		// Rebuilds gousei_item_remake_tbl from gouse_make_tbl: chk_data -1 copies every row,
		// otherwise only rows with chk_data in some column from 1 on. It then builds
		// gousei_item_remake_sort_tbl ordering rows by ascending column 0, the order
		// gousei_item_make's binary search needs.
		int i,
		j,
		k,
		cnt = 0,
		s,
		e;


		gousei_item_remake_tbl = null;
		s = gouse_make_tbl.GetLength(0);
		e = gouse_make_tbl.GetLength(1);
		// The jagged array is sized for every source row; entries past gousei_item_remake_cnt stay
		// null.
		gousei_item_remake_tbl = new int[s][];
		for (i = 0; i < s; i++)
		{
			if (0 < e)
			{
				for (j = 1; j < e; j++)
				{
					if (gouse_make_tbl[i, j] == chk_data || -1 == chk_data)
					{
						gousei_item_remake_tbl[cnt] = new int[e];
						for (k = 0; k < e; k++)
						{
							gousei_item_remake_tbl[cnt][k] = gouse_make_tbl[i, k];
						}
						cnt++;
						// Setting j to e ends the column scan after the first match, so a row
						// naming the item in several columns is copied once.
						j = e;
					}
				}
			}
		}
		gousei_item_remake_cnt = cnt;
		//調合情報テーブル作成
		if (null == gousei_ms_zoku_point)
		{
			// The point cache survives remakes and is only created when null; -1 marks a monster
			// whose attribute point has not been looked up yet.
			gousei_ms_zoku_point = new short[400];
			for (i = 0; i < 400; i++)
			{
				gousei_ms_zoku_point[i] = -1;
			}
		}
		//配列領域初期化
		gousei_item_remake_sort_tbl = new int[gousei_item_remake_cnt];
		//ソート用
		for (i = 0; i < gousei_item_remake_cnt; i++)
		{
			gousei_item_remake_sort_tbl[i] = i;
		}
		//調合情報ソート
		for (int n = 0; n < gousei_item_remake_cnt - 1; n++)
		{
			//ソート対象(ソート順、配置)
			for (i = n + 1; i < gousei_item_remake_cnt; i++)
			{
				// Exchange sort on the index array: position n keeps the smallest key seen so far,
				// so after pass n the first n+1 positions are in final order. Rows are never
				// moved.
				if (gousei_item_remake_tbl[gousei_item_remake_sort_tbl[n]][0] > gousei_item_remake_tbl[gousei_item_remake_sort_tbl[i]][0])
				{
					int w = gousei_item_remake_sort_tbl[n];
					gousei_item_remake_sort_tbl[n] = gousei_item_remake_sort_tbl[i];
					gousei_item_remake_sort_tbl[i] = w;
				}
			}
		}
	}
	/// <summary>
	/// Returns the item made from up to three material ids (-1 for an empty slot), or -1 when no
	/// row matches. mode 0 resets every cache, builds the full table and frees it afterwards; mode
	/// 1 expects the caller to have reset the caches and built a table, as recipe_mon_search does.
	/// </summary>
	int gousei_item_make(GameLib app, int sozai1, int sozai2, int sozai3, int lv, int mode = 0)
	{
		int i, j;
		int tmp = 0;
		int c;
		int result = -1;
		//調合で使用する配列を初期化
		int[] tbl = new int[5] { 10000, 1000, 100, 10, 1 };
		long soz_chk = 0;
		if (0 == mode)
		{
			//モンスター情報キャッシュを初期化
			sozai1_cash = -1;
			sozai2_cash = -1;
			sozai3_cash = -1;
			sozai1_cash_data = -1;
			sozai2_cash_data = -1;
			sozai3_cash_data = -1;
			//調合情報を初期化
			gouse_make_tbl_init(app);
			//全データで調合情報を作成
			gouse_make_tbl_remake(app, -1);
			//調合キャッシュ数とキャッシュインデックスを初期化
			soze_cash_tbl_cnt = 0;
			soze_cash_tbl_cnt_idx = 0;
		}

		//調合入力キャッシュ作成
		soz_chk = (long)(sozai1 & 0xFFFF) << 32;
		soz_chk |= (long)(sozai2 & 0xFFFF) << 16;
		soz_chk |= sozai3 & 0xFFFF;

		//調合キャッシュの参照
		for (j = soze_cash_tbl_cnt - 1; 0 <= j; j--)
		{
			// The ring buffer is searched newest first. In mode 0 its count was just reset, so
			// this never hits there.
			if (soze_cash_tbl[j] == soz_chk)
			{
				return (soze_cash_tbl_data[j]);
			}
		}

		// Each argument position remembers the last id it decoded and that id's monster number, so
		// repeated calls with the same first material skip the scr_hensu decoding.
		c = 0;
		//素材情報の取得最適化 素材データが更新されていたら更新を行う
		if (-1 != sozai1 && sozai1_cash != sozai1)
		{
			if (9000 > sozai1)
				c = app.scr_hensu[3245 + sozai1] & 0x1FF;
			else
				c = app.scr_hensu[3229 + (sozai1 - 9000)] & 0x1FF;
			sozai1_cash_data = c;
			sozai1_cash = sozai1;
		}
		if (-1 != sozai2 && sozai2_cash != sozai2)
		{
			if (9000 > sozai2)
				c = app.scr_hensu[3245 + sozai2] & 0x1FF;
			else
				c = app.scr_hensu[3229 + (sozai2 - 9000)] & 0x1FF;
			sozai2_cash_data = c;
			sozai2_cash = sozai2;
		}
		if (-1 != sozai3 && sozai3_cash != sozai3)
		{
			if (9000 > sozai3)
				c = app.scr_hensu[3245 + sozai3] & 0x1FF;
			else
				c = app.scr_hensu[3229 + (sozai3 - 9000)] & 0x1FF;
			sozai3_cash_data = c;
			sozai3_cash = sozai3;
		}

		// The recipe column comes from the group of the first non-empty material, sozai1 if set,
		// else sozai2.
		if (-1 != sozai1)
		{
			c = sozai1_cash_data;
		}
		else
		{
			c = sozai2_cash_data;
		}
		i = gousei_group_tbl[c];

		//素材の属性から調合につかうポイントを作成
		if (-1 != sozai1)
		{
			// Each material adds 10^(4 - attribute) to tmp, with its attribute read via
			// monster_set and cached per monster number. Example: attributes 1 and 2 give 1000 +
			// 100 = 1100; two attribute-3 monsters give 20. Material order therefore never changes
			// the key.
			c = sozai1_cash_data;
			//モンスター情報取得の最適化
			if (-1 == gousei_ms_zoku_point[c])
			{
				monster_set(app, c | 0x8000);
				gousei_ms_zoku_point[c] = (short)(tbl[app.zukan_monster_dat_tbl[5]]);
			}
			tmp += gousei_ms_zoku_point[c];
		}
		if (-1 != sozai2)
		{
			c = sozai2_cash_data;
			//モンスター情報取得の最適化
			if (-1 == gousei_ms_zoku_point[c])
			{
				monster_set(app, c | 0x8000);
				gousei_ms_zoku_point[c] = (short)(tbl[app.zukan_monster_dat_tbl[5]]);
			}
			tmp += gousei_ms_zoku_point[c];
		}
		if (-1 != sozai3)
		{
			c = sozai3_cash_data;
			//モンスター情報取得の最適化
			if (-1 == gousei_ms_zoku_point[c])
			{
				monster_set(app, c | 0x8000);
				gousei_ms_zoku_point[c] = (short)(tbl[app.zukan_monster_dat_tbl[5]]);
			}
			tmp += gousei_ms_zoku_point[c];
		}
		//調合結果取得二分探索
		int mim = 0;
		int max = gousei_item_remake_cnt - 1;
		result = -1;
		// Column 0 is the key, so group g is read from column g + 1.
		i += 1;
		// Binary search over the sorted index array; result stays -1 if no row has key tmp, and
		// with equal keys whichever row the probe lands on first is used.
		while ((-1 == result) && (mim <= max))
		{
			int mid = (mim + max) / 2;
			int tmpData = gousei_item_remake_tbl[gousei_item_remake_sort_tbl[mid]][0];
			if (tmpData == tmp)
			{
				result = gousei_item_remake_tbl[gousei_item_remake_sort_tbl[mid]][i];
			}
			else if (tmpData < tmp)
			{
				mim = mid + 1;
			}
			else
			{
				max = mid - 1;
			}
		}
		//配列キャッシュが溢れていなければカウントを増加
		if (soze_cash_tbl_cnt < KEY_DIR_16)
		{
			// The cache holds KEY_DIR_16 entries; once full, the write index wraps and overwrites
			// the oldest slot. Failed lookups (-1) are cached too.
			soze_cash_tbl_cnt++;
		}
		//調合入力キャッシュを上書き
		soze_cash_tbl[soze_cash_tbl_cnt_idx] = soz_chk;
		//調合結果キャッシュを上書き
		soze_cash_tbl_data[soze_cash_tbl_cnt_idx] = result;
		//参照配列調整
		soze_cash_tbl_cnt_idx++;
		//参照配列をもとに戻す
		if (soze_cash_tbl_cnt_idx >= KEY_DIR_16)
		{
			soze_cash_tbl_cnt_idx = 0;
		}

		if (0 == mode)
		{
			//初期化
			gouse_make_tbl_init(app);
		}
		return (result);
	}
	//503291FC
	int sozai_list_set(GameLib app, short[] list, int select_idx, short[] sozai, int mode)
	{
		// Fills list with material ids in catalogue order and returns how many entries were
		// written. mode 0 builds the picker for slot select_idx: it adds header rows, names, flags
		// in shop_price_list (1 registered, 2 header) and hides materials chosen in the other two
		// slots. Any other mode lists every held material with no extras.
		int i,
		j,
		cnt;
		int soz_cnt = 0;
		int mon = 0;
		int cnt2;
		cnt = 0;
		for (j = mon_zukan_narabi_tbl.Length, i = 0; i < j; i++)
		{
			// Clears the next write position each pass; cnt only advances when an entry is
			// actually written.
			list[cnt] = -1;
			if (0 == mode)
			{
				app.shop_price_list[cnt] = 0;
				// When the slot being edited already holds a material, a -13 entry is put first;
				// i-- with continue repeats index 0 so the first catalogue entry is still
				// processed.
				if (0 == i && sozai[select_idx] != -1 && cnt == 0)
				{
					list[cnt++] = -13;
					i--;
					continue;
				}
			}
			// Catalogue entries below -1 are section headers, recorded in gousei_atama_tbl for
			// jump-to-heading. Outside mode 0 they fall through and match nothing, since masked
			// monster numbers are never negative.
			if ((mon_zukan_narabi_tbl[i] < -1) && (mode == 0))
			{
				app.gousei_atama_tbl[mon++] = (short)cnt;
				app.shop_price_list[cnt] = 2;
				list[cnt++] = mon_zukan_narabi_tbl[i];
			}
			else
			{
				// For each catalogue monster, trainer slots are listed before home slots, so equal
				// monsters keep that order.
				for (cnt2 = 0; cnt2 < 6; cnt2++)
				{
					if ((0 != app.scr_hensu[3229 + cnt2]) && (mon_zukan_narabi_tbl[i] == (app.scr_hensu[3229 + cnt2] & 0x1FF)))
					{
						if (0 == mode)
						{
							//錬成素材の重複確認
							for (soz_cnt = 0; soz_cnt < 3; soz_cnt++)
							{
								// soz_cnt reaches 3 only when no other slot holds this material; a
								// break leaves it below 3 and the entry is skipped.
								if (select_idx != soz_cnt && sozai[soz_cnt] == 9000 + cnt2)
								{
									break;
								}
							}
						}
						if (3 <= soz_cnt || 0 != mode)
						{
							//モンスター	9000:トレーナー
							list[cnt] = (short)(9000 + cnt2);
							if (0 == mode)
							{
								app.menu_one_page_data[cnt] = monster_name_tbl[mon_zukan_narabi_tbl[i]];
								//図鑑登録チェック
								if (0 != byte_bit_get(app, app.scr_flg, 0x708, 1000, mon_zukan_narabi_tbl[i]))
								{
									app.shop_price_list[cnt] = 1;
								}
							}
							cnt++;
						}
					}
				}
				for (cnt2 = 0; cnt2 < 100; cnt2++)
				{
					if ((0 != app.scr_hensu[3245 + cnt2]) && (mon_zukan_narabi_tbl[i] == (app.scr_hensu[3245 + cnt2] & 0x1FF)))
					{
						if (0 == mode)
						{
							//錬成素材の重複確認
							for (soz_cnt = 0; soz_cnt < 3; soz_cnt++)
							{
								if (select_idx != soz_cnt && sozai[soz_cnt] == cnt2)
								{
									break;
								}
							}
						}
						if (3 <= soz_cnt || 0 != mode)
						{
							//モンスター
							list[cnt] = (short)(cnt2);
							if (0 == mode)
							{
								app.menu_one_page_data[cnt] = monster_name_tbl[mon_zukan_narabi_tbl[i]];
								//図鑑登録チェック
								if (0 != byte_bit_get(app, app.scr_flg, 0x708, 1000, mon_zukan_narabi_tbl[i]))
								{
									app.shop_price_list[cnt] = 1;
								}
							}
							cnt++;
						}
					}
				}
			}
		}
		return (cnt);
	}
	/// <summary>
	/// Searches held materials for a pair, then, only if use_max is at least 3, a triple, whose
	/// synthesis yields recipe_item. On success it writes them into sozai (the pair case leaves
	/// sozai[2] alone) and returns 1; otherwise returns 0. The table and caches are reset first
	/// because gousei_item_make runs in mode 1 here.
	/// </summary>
	int recipe_mon_search(GameLib app, int recipe_item, short[] sozai, int use_max)
	{
		int s1 = 0,
		s2 = 0,
		s3 = 0,
		cnt_max;
		int l,
		seihai = 0;
		short[] tmp = new short[700];
		sozai1_cash = -1;
		sozai2_cash = -1;
		sozai3_cash = -1;
		sozai1_cash_data = -1;
		sozai2_cash_data = -1;
		sozai3_cash_data = -1;
		soze_cash_tbl_cnt = 0;
		soze_cash_tbl_cnt_idx = 0;
		cnt_max = sozai_list_set(app, tmp, -1, app.gousei_sozai, 1);
		//今回入力で作成した調合
		gouse_make_tbl_init(app);
		// Filtering the table to rows that mention recipe_item keeps each binary search small; any
		// other key returns -1.
		gouse_make_tbl_remake(app, recipe_item);
		//調合可能な素材検索
		for (s1 = 0; s1 < cnt_max; s1++)
		{
			if (tmp[s1] > -1)
			{
				for (s2 = 0; s2 < cnt_max; s2++)
				{
					// Combinations are tried in index order, so the first hit in list order wins;
					// distinct indices can still be two copies of the same monster.
					if (tmp[s2] > -1 && s1 != s2)
					{
						l = gousei_item_make(app, tmp[s1], tmp[s2], -1, 0, 1);
						if (recipe_item == l)
						{
							seihai = 1;
							break;
						}
					}
				}
				if (0 != seihai)
				{
					break;
				}
			}
		}

		//複合素材検索
		if ((0 == seihai) && (use_max >= 3))
		{
			for (s1 = 0; s1 < cnt_max; s1++)
			{
				if (tmp[s1] > -1)
				{
					for (s2 = 0; s2 < cnt_max; s2++)
					{
						if (tmp[s2] > -1 && s1 != s2)
						{
							for (s3 = 0; s3 < cnt_max; s3++)
							{
								if (tmp[s3] > -1 && s1 != s3 && s2 != s3)
								{
									l = gousei_item_make(app, tmp[s1], tmp[s2], tmp[s3], 0, 1);
									if (recipe_item == l)
									{
										seihai = 1;
										break;
									}
								}
							}
							if (0 != seihai)
							{
								break;
							}
						}
					}
					if (0 != seihai)
					{
						break;
					}
				}
			}
			if (0 != seihai)
			{
				sozai[0] = tmp[s1];
				sozai[1] = tmp[s2];
				sozai[2] = tmp[s3];
			}
		}
		//素材の見つかった数で判定を変える
		else if (0 != seihai)
		{
			sozai[0] = tmp[s1];
			sozai[1] = tmp[s2];
		}
		//調合情報テーブルの破棄
		gouse_make_tbl_init(app);
		return seihai;
	}
	//50329B8C
	void sozai_gousei_end(GameLib app)
	{
		// Consumes the chosen materials and clears the slots. Deletion uses pack_flg 1 because
		// packing after each delete would shift later home entries, leaving the remaining slot ids
		// pointing at other monsters; the list is packed once afterwards. Then one scr_flg from 90
		// to 96 is set by result item, and gousei_item_no is cleared.
		int i;
		for (i = 0; i < 3; i++)
		{
			if (app.gousei_sozai[i] != -1)
			{
				int have_s;
				int mode;
				if (app.gousei_sozai[i] < 9000)
				{
					have_s = app.gousei_sozai[i];
					mode = 1;
				}
				else
				{
					have_s = app.gousei_sozai[i] - 9000;
					mode = 0;
				}
				have_sozai_del(app, have_s, mode, 1);
				app.gousei_sozai[i] = -1;
			}
		}
		//ホームアイテム情報を整列
		home_sozai_pack(app);

		switch (app.gousei_item_no)
		{
		case 119:
		case 159:
		case 199:
		case 239:
		case 279:
		case 330:
			// Flags are only raised from 0 to 1, so a higher value already stored is kept.
			if (0 == app.scr_flg[90])
				app.scr_flg[90] = 1;
			break;
		case 120:
		case 160:
		case 200:
		case 240:
		case 280:
		case 331:
			if (0 == app.scr_flg[91])
				app.scr_flg[91] = 1;
			break;
		case 121:
		case 161:
		case 201:
		case 241:
		case 281:
		case 332:
			if (0 == app.scr_flg[92])
				app.scr_flg[92] = 1;
			break;
		case 122:
		case 162:
		case 202:
		case 242:
		case 282:
		case 333:
			if (0 == app.scr_flg[93])
				app.scr_flg[93] = 1;
			break;
		case 123:
		case 163:
		case 203:
		case 243:
		case 283:
		case 334:
			if (0 == app.scr_flg[94])
				app.scr_flg[94] = 1;
			break;
		case 124:
		case 164:
		case 204:
		case 244:
		case 284:
		case 335:
			if (0 == app.scr_flg[95])
				app.scr_flg[95] = 1;
			break;
		case 125:
		case 126:
		case 165:
		case 166:
		case 205:
		case 206:
		case 245:
		case 246:
		case 285:
		case 286:
		case 336:
		case 337:
			if (0 == app.scr_flg[96])
				app.scr_flg[96] = 1;
			break;
		}
		app.gousei_item_no = -1;

	}
	//50329F1C
	int recipe_list_set(GameLib app, short[] list)
	{
		// Copies recipe_narabi_tbl into list and marks entries of 0 or more with 1 in
		// shop_buy_num_list, negative ones with 0. Returns the table length, not the count of real
		// recipes.
		int i;
		int cnt;
		cnt = 0;
		for (i = 0; i < recipe_narabi_tbl.Length; i++)
		{
			list[i] = -1;

			app.shop_buy_num_list[i] = 0;
			//配置開始
			list[i] = recipe_narabi_tbl[i];
			if (-1 < recipe_narabi_tbl[i])
			{
				app.shop_buy_num_list[i] = 1;
			}
		}
		return (i);
	}
	//5032A2C8
	void have_sozai_add_idx(GameLib app, int idx, int mon_no, int lv, int zoku, int mode)
	{
		// Writes trainer slot idx (0 to 5) directly with the packed monster and its zoku value at
		// 3450 + idx; idx 6 or more is ignored.
		if (idx < 6)
		{
			// Packing: bits 0 to 8 hold the monster number, bits 9 to 15 the level's low 7 bits.
			// Example: level 5, monster 300 gives 2560 + 300 = 2860.
			app.scr_hensu[3229 + idx] = (short)(((lv & 0x7F) << 9) | (mon_no & 0x1FF));
			app.scr_hensu[3450 + idx] = (short)zoku;
		}
	}
	//50329C00
	int have_sozai_add(GameLib app, int mon_no, int lv, int zoku, int mode, int sidx = -1)
	{
		// mode 0 targets the 6 trainer slots, mode 1 the 100 home slots; a slot holding 0 counts
		// as empty. Without sidx it fills the first empty slot, also writing zoku for trainer
		// slots, and returns 0, or 1 when all are full. With sidx it overwrites that slot without
		// zoku and returns 1.
		int i;
		int cnt = 1;
		int[] base_ofs = new int[2] { 3229, 3245 };
		int[] max_ari = new int[2] { 6, 100 };
		//index指定なし
		if (-1 == sidx)
		{
			for (i = 0; i < max_ari[mode]; i++)
			{
				if (0 == app.scr_hensu[base_ofs[mode] + i])
				{
					app.scr_hensu[base_ofs[mode] + i] = (short)(((lv & 0x7F) << 9) | (mon_no & 0x1FF));
					if (0 == mode)
					{
						app.scr_hensu[3450 + i] = (short)zoku;
					}
					cnt = 0;
					break;
				}
			}
		}
		//index指定あり
		else
		{
			if (sidx < max_ari[mode])
			{
				try
				{
					//登録場所
					app.scr_hensu[base_ofs[mode] + sidx] = (short)(((lv & 0x7F) << 9) | (mon_no & 0x1FF));
				}
				catch (System.Exception)
				{
					sidx = -1;
				}
			}
		}
		return (cnt);
	}
	//50329B10
	void have_sozai_del(GameLib app, int idx, int mode, int pack_flg = 0)
	{
		// Zeroes slot idx of the chosen list if it is occupied. For the home list (mode 1) without
		// pack_flg it then closes gaps from idx onward, keeping the order. Example: deleting A
		// from [A,B,0,C] gives [0,B,0,C], then [B,0,0,C], then [B,C,0,0].
		int i,
		j,
		k;
		int[] base_ofs = new int[2] { 3229, 3245 };
		int[] max_ari = new int[2] { 6, 100 };
		if (0 != app.scr_hensu[base_ofs[mode] + idx])
		{
			//指定のindexを削除
			app.scr_hensu[base_ofs[mode] + idx] = 0;
			//モンスター所持データであれば配列データを整列
			if (1 == mode && 0 == pack_flg)
			{
				//削除よりも後の配列の検索
				for (i = idx; i < max_ari[mode]; i++)
				{
					//空白領域を検索
					if (0 == app.scr_hensu[base_ofs[mode] + i])
					{
						//空白領域から後ろに検索
						for (j = i + 1; j < max_ari[mode]; j++)
						{
							//空白領域ではないので値を交換
							if (0 != app.scr_hensu[base_ofs[mode] + j])
							{
								//素材を排除して詰める
								k = app.scr_hensu[base_ofs[mode] + i];
								app.scr_hensu[base_ofs[mode] + i] = app.scr_hensu[base_ofs[mode] + j];
								app.scr_hensu[base_ofs[mode] + j] = (short)k;
								break;
							}
						}
					}
				}
			}
		}
	}
	//5032AB10
	//変数配列の末尾のアイテムを整列する
	void home_sozai_pack(GameLib app)
	{
		// Compacts all 100 home slots toward the front while keeping order, swapping each empty
		// slot with the next occupied one; slot 99 needs no pass because nothing follows it.
		int i, j, k;
		for (i = 0; i < 99; i++)
		{
			//空白か検索
			if (0 == app.scr_hensu[3245 + i])
			{
				//位置をずらして検索
				for (j = i + 1; j < 100; j++)
				{
					//空白ではなかったので値を交換
					if (0 != app.scr_hensu[3245 + j])
					{
						k = app.scr_hensu[3245 + i];
						app.scr_hensu[3245 + i] = app.scr_hensu[3245 + j];
						app.scr_hensu[3245 + j] = (short)k;
						break;
					}
				}
			}
		}
	}
	//5032AC90
	int get_have_sozai_num(GameLib app, int mode, int mon_no = -1)
	{
		// Counts occupied slots in the trainer (mode 0) or home (mode 1) list; with mon_no other
		// than -1 only slots whose low 9 bits equal it are counted.
		int i;
		int cnt = 0;
		int[] base_ofs = new int[2] { 3229, 3245 };
		int[] max_ari = new int[2] { 6, 100 };
		//どちらかの所持数チェック
		for (i = 0; i < max_ari[mode]; i++)
		{
			//データが存在
			if (0 != app.scr_hensu[base_ofs[mode] + i])
			{
				//データのモンスター番号と指定モンスター番号が同じ場合
				if (-1 == mon_no || (app.scr_hensu[base_ofs[mode] + i] & 0x1FF) == mon_no)
				{
					cnt++;
				}
			}
		}
		return (cnt);
	}
	//5032B368
	int zukan_no_get2(GameLib app, int mon_no)
	{
		// Returns a 1-based catalogue number: 1 plus the count of entries of 0 or more before the
		// first match, so header and -1 entries are not numbered. Example: [-2, 5, 7, -3, 9] with
		// monster 9 gives 3. A monster not in the table gets 1 plus the count of every such entry.
		int i;
		int no = 1;
		//モンスターデータ配列を検索
		for (i = 0; i < mon_zukan_narabi_tbl.Length; i++)
		{
			//指定モンスターなら抜ける
			if (mon_zukan_narabi_tbl[i] == mon_no)
			{
				break;
			}
			//モンスターのデータならNoを１増やす
			else if (-1 < mon_zukan_narabi_tbl[i])
			{
				no++;
			}
		}
		return (no);
	}
}
