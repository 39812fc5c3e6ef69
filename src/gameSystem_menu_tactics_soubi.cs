/*
 * Runs the status return, tactics and equipment menu screens. It keeps its state in GameLib
 * fields: selSys is the selected row, selGrp tells which of two steps is active, itemIdx and
 * itemIdxSta are the list cursor and the top of its visible window, and scr_hensu holds the saved
 * data. On the tactics screen the player picks a row (all members at once, or one character) and
 * then one of five tactics, which is written to each affected character's scr_hensu[1013 +
 * character] entry. The equipment screen works in a fixed order: menu_soubi_init builds the canvas
 * and registers menu_soubi_ctrl, menu_soubi_draw and menu_soubi_ret with add_menu. The ctrl method
 * then applies canvas input each frame, the draw method previews the highlighted item on a 3D
 * model and shows the stat changes, and the ret method tears everything down and calls kill_menu.
 */
using System.Collections.Generic;
using UnityEngine;

/* ------------------------------------------------ ***

	メニュー系

** ------------------------------------------------ */

public partial class gameSystem {
	/// <summary>
	/// Leaves the status screen. When selSys is 0 it restores the cursor state saved in
	/// bcombo_work_bk, if the combo item list was open, and reselects the equipment row. Otherwise
	/// it restores the item list cursor and rebuilds the list for selSys 1 or 4.
	/// </summary>
	private void menu_stat_skill_ret(GameLib app)        // ステータス画面
	{
		if (app.selSys == 0) {               /* 前画面( 装備 or スキル ) へ */
			if (app.bcombo_list_show != 0) {  /* コンボアイテム画面表示 */
				app.selEqu = app.bcombo_work_bk[0];
				app.selOpt = app.bcombo_work_bk[1];
				app.selSys = app.bcombo_work_bk[2];
				app.selOptSta = app.bcombo_work_bk[3];
				app.bcombo_list_show = 0;
			}
			app.selPos = 0;
			app.selGrp = app.selEqu;
			app.menu_title = "ステータス";
			sel_ctrl_init(app, 0, app.selSys, 1);

			// scr_hensu[269 + position] holds the character number at that party position, so the
			// status image is reloaded only when the shown character differs from selOpt.
			if(app.selOpt != app.show_chr) {
				menu_stat_img_set(app, app.scr_hensu[269 + app.show_chr]);
			}
		} else {
			app.itemIdx = app.itemIdxKeep;
			app.itemIdxSta = app.itemIdxStaKeep;

			// A genCnt of 0 means no delayed model rebuild is pending when control returns to the
			// equipment list.
			app.genCnt = 0;                 /* 装備更新タイミング */
			app.selEqu = app.bcombo_work_bk[0];
			if(app.selSys == 1 || app.selSys == 4) {
				soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
				menu_flick_init(app);              /* アイテムフリック操作・アイテム一覧タッチ操作時の表示設定初期化  */
				page_window_touch_init(app);             /* ページ送りボタン タッチ操作有効領域セット                    */
				// Bit 22 in both mnuFlg and clrDrw is only set when returning to selSys 1. It
				// blocks status and skill flicks on that screen and hides the flick guide.
				if(app.selSys == 1) {
					app.mnuFlg |= 1 << 22;                /* メニュ装備画面中は、ステ・スキルのフリック操作を受けないようにする */
					app.clrDrw |= 1 << 22;    /* フリックガイドは非表示 */
				}
			}
		}
		kill_menu();
	}

	/// <summary>
	/// Row 0 of the selector is the bulk setting and rows 1 to player_max are characters, so the
	/// selector gets player_max + 1 entries.
	/// </summary>
	private void menu_tactics_init(GameLib app)      /* 作戦の初期化 */
	{
		/* グローバル */
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selGrp = 0;

		/* ローカル */
		app.sub_cock_draw_cancel_flg = 1;
		sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);

		/* 全ての行動設定で表示 */
		app.have_item_list_max = 0;
		// The list always holds the five tactics 0 to 4, whatever the party holds.
		for (int no = 0; no < 5; no++) {
			app.have_item_list[app.have_item_list_max++] = (short)no;
		}

		app.list_camera_cancel = 0;
		app.menu_title = "作　戦";
	}
	private void menu_tactics_ctrl(GameLib app)      /* 作戦を練るキャラ選択 */
	{
		int rt;
		// chgFlg records the result of a shortcut key: 0 when no shortcut key was pressed, 1 when
		// the key named the row already selected (treated like a select), and 2 when it jumped to
		// another row. The shortcut is only read while no key in mask 0x4c9 is held.
		int chgFlg = 0;

		/* カーソル操作 */
		if ((app.joyCnt & 0x4c9L) == 0 && (app.joyTrg & 0xfc000L) != 0) {
			rt = get_sc_key_idx(app.joyTrg & 0xfc000L);
			if (app.selSys != rt) {
				app.selSys = rt;
				sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
				snd_req_sub(app, KEY_DIR_8, 1);
				chgFlg = 2;
			} else {
				chgFlg = 1;
			}
		}
		// After a jump, the tactic cursor is moved to the new row's current tactic before the rest
		// of the frame runs.
		if (chgFlg == 2) {
			tactics_cur_init(app);
		}
		if (app.selGrp == 0) {        /* 作戦を練るキャラ選択中 */
			// A jump (chgFlg 2) never opens the tactic list in the same frame, but pressing the
			// key of the current row does.
			if (chgFlg != 2 && (((app.joyTrg & _KEY_DIR_SELECT)!=0) || chgFlg == 1)) {
				snd_req_sub(app, KEY_DIR_9, 1);
				app.selGrp = 1;
				tactics_cur_init(app);
			} else if(chgFlg == 0) {
				rt = app.selSys;
				app.selSys = sel_ctrl(app);
				if(rt != app.selSys) {
					// When the cursor moves from row 0 to the last row with joyTrg bit 1 set, or
					// from the last row to row 0 with bit 8 set, selOpt and selOptSta are cleared
					// instead of refreshing the list. The draw highlights a row only while
					// selOptSta is nonzero.
					if(rt == 0 && app.selSys == app.player_max && (app.joyTrg & 1L) != 0
					   || rt == app.player_max && app.selSys == 0 && (app.joyTrg & 8L) != 0) {
						app.selOptSta = app.selOpt = 0;
					}else {
						tactics_cur_init(app);
					}
				}
			}
		} else {                        /* 行動決定中 */
			// The tactic list only takes input on frames without a shortcut key.
			if (chgFlg == 0) {
				app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 5, 0);
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
					snd_req_sub(app, KEY_DIR_9, 1);
					// Row 0 writes the chosen tactic to every party member. Any other row n writes
					// it to the character at party position n - 1; for example, selSys 2 updates
					// scr_hensu[1013 + scr_hensu[270]].
					if (app.selSys == 0) {           /* 全体設定 */
						for (int mplay = 0; mplay < app.player_max; mplay++) {
							rt = app.scr_hensu[269 + mplay];
							app.scr_hensu[1013 + rt] = (short)app.itemIdx;       /* 位置の行動状態更新 */
						}
					} else {
						rt = app.scr_hensu[269 + app.selSys - 1];
						app.scr_hensu[1013 + rt] = (short)app.itemIdx;       /* 位置の行動状態更新 */
					}
					app.selGrp = 0;
				} else {
					// Without a select, the cursor and the drag scroll bar are kept in step with
					// itemIdxSta.
					item_csr_ctrl(app, 5, app.have_item_list_max, 1);
					drag_button_idx_chk(0, app.itemIdxSta);
				}
			}
		}
	}
	/// <summary>
	/// Draws one 92 px high row per entry from 0 to player_max. Each character row shows the name
	/// of its current tactic.
	/// </summary>
	private void menu_tactics_draw(GameLib app)    /* 作戦 */
	{
		int i, x, fx, fy, ft;
		// The table holds three strings per tactic: name, description and rating line. Tactic t
		// therefore starts at index t * 3; for example, tactic 2 starts at index 6.
		string[] mode_setumei = {
			"全力で戦え！" ,"スキルを多用し戦う。", "攻撃：○　スキル：◎　アイテム：×",
			"バランス重視で！", "攻守バランス良く戦う。", "攻撃：○　スキル：○　アイテム：△",
			"殴りに専念しろ！", "通常攻撃のみで戦う。", "攻撃：◎　スキル：×　アイテム：×",
			"体力に気をつけろ！", "ＨＰを良くみて、戦う。", "攻撃：△　スキル：○　アイテム：○",
			"防御に徹せよ！", "攻撃せず、防御・回復を重視。", "攻撃：×　スキル：○　アイテム：○",
		};
		int[] idxWork = {2, 3, 4, 5, 6};
		int chrno;
		window_draw(app, 6, 8, 948, 74, 4, 1, 100);       /* 作戦ウィンドウ */
		x =  92;
		fx = 30;
		fy = 101;

		/* 先頭カーソル */
		for (int mplay = 0; mplay <= app.player_max; mplay++) {
			// Rows are white by default. The selected row turns yellow while selOptSta is nonzero,
			// and it keeps bit 14 only while the row itself is being chosen (selGrp 0).
			i = 16;
			ft = 0;
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			if ((mplay == app.selSys) && (app.selOptSta != 0)) {            /* 作戦を練るキャラ選択位置 */
				i |= 1 << 14;
				ft = 4;
				if (app.selGrp != 0) {
					i &= ~(1 << 14);     /* 解除 */
				}
				__setColor(app, 0xffff00);
			}
			draw_win_cur_area(app, 25, 87 + mplay * x, 280, 86, i, ft, 100, 14 + mplay);          /* 一括設定・キャラ */
			if (mplay == 0) {
				drawString_sub(app, "一括設定", 45, fy + mplay * x, 8);
			} else {
				chrno = app.scr_hensu[269 + mplay - 1];
				drawString_sub(app, get_chr_name(app, chrno), 45, fy + mplay * x, 8);
				// The row shows only the tactic name, which is the first of the three strings
				// stored for each tactic.
				drawString_sub(app, mode_setumei[app.scr_hensu[1013 + chrno] * 3], 45, fy + fx + mplay * x, 8);
			}
		}

		__setColor(app, 0xffffff);
		setHutiColor(app, 0);
		drawString_sub(app, "作戦を練るキャラを選んでください。", 480, 16, 9);
		drawString_sub(app, "行動率　◎高い　〇普通　△低い　×しない", 480, 46, 9);

		drag_area_set(0, 335, 37, 600, 530, 0, 50, 5, 1, 600, 86, 0, 92);
		// The list gets -2 while a row is still being chosen and -1 while a tactic is being
		// chosen.
		i = -1;
		if (app.selGrp == 0) { /* 作戦一択 */
			i = -2;
		}
		item_list_draw(app, 335, 87, 600, 86, 0, 92, app.have_item_list, mode_setumei, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, i, 0, -1);
		// While a row is being chosen, the tactic list is covered by a fill.
		if (app.selGrp == 0) { /* 作戦一択 */
			fillRectRGB(335, 87, 600, 458, 0x7f000000, 0, 1);
		}
	}
	/// <summary>
	/// Back steps out one level at a time. From the tactic list it returns to row selection. From
	/// row selection it leaves for the main menu with menu entry 7 reselected.
	/// </summary>
	private void menu_tactics_ret(GameLib app)      /* 作戦 */
	{
		if (app.selGrp != 0) {                /* 作戦を練るキャラ選択 */
			app.selGrp = 0;
			sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
		} else {                        /* メニュ */
			app.selSys = 1;
			app.sftKeyChg2 = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 7;
			sel_ctrl_sub_init(app, 1, app.selSys, 2, 1, 1);
			kill_menu();
		}
	}

	/// <summary>
	/// Puts the tactic cursor on the selected row's current tactic (0 for the bulk row), then
	/// scrolls the five-line window so the cursor stays visible.
	/// </summary>
	private void tactics_cur_init(GameLib app)       /* 私有 */
	{
		if (app.selSys == 0) {
			app.itemIdx = 0;
		} else {
			app.itemIdx = app.scr_hensu[1013 + app.scr_hensu[269 + app.selSys - 1]];   /* アイテム位置 */
		}
		// The window shows five entries from itemIdxSta. For example, itemIdx 6 with itemIdxSta 0
		// would move the top to 2; with five tactics and a top of 0, the window never has to move.
		if (app.itemIdx >= app.itemIdxSta + 5) {
			app.itemIdxSta = app.itemIdx - 5 + 1;
		} else if (app.itemIdx < app.itemIdxSta) {
			app.itemIdxSta = app.itemIdx;
		}
		drag_button_init(0, 1, 600 - 76, 100, (short)app.have_item_list_max, 5, 1, app.itemIdxSta);
	}

/* ------------------------------------------------ ***

	装備

** ------------------------------------------------ */

	private void menu_soubi_init(GameLib app) {
		// menu_soubi_no holds the item id last previewed by menu_soubi_draw. A value of -1 forces
		// the first preview.
		menu_soubi_no = -1;
		int chr;
		// The canvas renders through its own UI camera. It gets the character numbers of all party
		// positions, in position order.
		CanvasMenu.EquipCanvas canvas = CanvasMenu.UIObject.Create<CanvasMenu.EquipCanvas>("ui/EquipCanvas");
		CanvasMenu.UIObject camera = CanvasMenu.UIObject.Create<CanvasMenu.UIObject>("ui/UICamera");
		canvas.GetComponent<Canvas>().worldCamera = camera.GetComponent<Camera>();

		List<int> list = new List<int>();
		for (int i = 0; i < player_num_get(app); i++) {
			list.Add(app.scr_hensu[269 + i]);
		}
		canvas.Init(list);
		MenuCanvas = canvas;

		// btl_model_load_flg gets bit c for character c whose model already exists in slot c.
		// Those models are reused and only hidden on exit, while others are built for this screen
		// and deleted.
		app.btl_model_del_flg = 0;
		app.btl_model_load_flg = 0;
		for (int mplay = 0; mplay < 4; mplay++) {
			if (app.scr_hensu[269 + mplay] >= 0) {
				chr = app.scr_hensu[269 + mplay];
				if (GSYS.cobj_data_obj[chr] != null) {
					app.equ_wep = app.scr_hensu[514 + chr];
					app.equ_amr = app.scr_hensu[522 + chr];
					app.equ_ace = app.scr_hensu[530 + chr];
					app.equ_hed = app.scr_hensu[3192 + chr];
					SetTexture(app, chr);

					// A reused model is scaled by 3, moved to the origin and has every animation
					// stopped before motion 0 starts. menu_soubi_ret later sets such models back
					// to scale 1.495.
					M_postScale(chr, 3, 3, 3);
					M_postTranslate2(chr, 0, 0, 0);
					chr_btl_animation_all_stop(app, chr, -1);
					btl_animation_req(chr, 0, 0, 0x00);
					app.btl_model_load_flg |= 1 << (chr & 0x1f);
				}
			}
		}

		// The equipment preview values equ_wep, equ_amr, equ_ace and equ_hed start as the saved
		// equipment of the shown character.
		chr = app.scr_hensu[269 + app.show_chr];
		app.equ_wep = app.scr_hensu[514 + chr];
		app.equ_amr = app.scr_hensu[522 + chr];
		app.equ_ace = app.scr_hensu[530 + chr];
		app.equ_hed = app.scr_hensu[3192 + chr];
		// The camera position is fixed at x -1.73 and y 1.88. Its z, rotation and field of view
		// come from row 0 of zukan_cam_tbl.
		_cam = new Vector3(-1.73f, 1.88f, zukan_cam_tbl[0, 2]);
		_rot = Quaternion.Euler(zukan_cam_tbl[0, 3], zukan_cam_tbl[0, 4], zukan_cam_tbl[0, 5]);
		field_of_view = zukan_cam_tbl[0, 6];

		app.sftKeyChg = 3;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		app.show_equ_sel = 0;
		app.selEqu = 0;
		app.selAsk = 0;
		// A genCnt of 5 delays building the shown model by five ctrl frames. Until it reaches 0,
		// draw shows Now Loading and skips the 3D pass.
		app.genCnt = 5;

		/* 装備選択位置 */
		app.selOptSta = 1;        /* ステータス：キャラ位置 */

		app.sub_cock_draw_cancel_flg = 1;

		/* ステータス画面 */
		menu_stat_img_set(app, chr);
		app.menu_title = "装備";

		/* 装備アイテムスキル */
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		soubi_list_set(app, chr, app.selEqu);

		// The three handlers are registered last, after all state they read has been set.
		add_menu(menu_soubi_ctrl, menu_soubi_draw, menu_soubi_ret);
	}
	/// <summary>
	/// Each frame it mirrors the canvas state into GameLib, carries out a submitted choice, and
	/// rebuilds the model when the character or its equipment set changed.
	/// </summary>
	private void menu_soubi_ctrl(GameLib app) {
		int nowChr;
		int chkSkill = 0;
		var can = MenuCanvas;
		if (!can.Active) {
			can.Active = true;
		}

		// nowChr keeps the previous party position so a change of character can be detected after
		// reading the canvas.
		nowChr = app.show_chr;
		chkSkill = 0;
		app.show_chr = (sbyte)can.GetSelectChara();
		int chr = app.scr_hensu[269 + app.show_chr];
		if (can.endFlag) {
			menu_ret_req_flg = 1;
			menu_ret_snd_cancel_flg = 1;
		}
		// A sound queued by the canvas is played only when SoundFlag is set, but it is always
		// cleared so it is handled once.
		if (CanvasMenu.UICanvasBase.Sound != -1) {
			if (CanvasMenu.UICanvasBase.SoundFlag)
				snd_req_sub(app, CanvasMenu.UICanvasBase.Sound, 1);
			CanvasMenu.UICanvasBase.Sound = -1;
		}
		// Top mode entries: 0 weapon, 1 head, 2 armour, 3 best equipment for this character, and 4
		// best equipment for the whole party. The list kinds passed to soubi_list_set are 0
		// weapon, 1 armour, 2 head.
		if (can.submitFlag) {
			if (can.Mode == CanvasMenu.EquipMode.TOP) {
				string resource = "ui/Equip/";
				switch (can.Index) {
				case 0: can.ChangeMode(CanvasMenu.EquipMode.WEAPON);
					resource += "WeaponButton";
					soubi_list_set(app, chr, 0);
					// The list value 0x270f stands for the unequip entry. Its button carries Index
					// 0x270f, which later code checks instead of a list position.
					for (int i = 0; i < app.have_item_list_max; i++) {
						if (app.have_item_list[i] == 0x270f) {
							var blankItem = CanvasMenu.UIObject.Create<CanvasMenu.UIButton>("ui/Equip/NoEquip");
							can.GetScrollView().AddList(blankItem);
							blankItem.Index = 0x270f;
							continue;
						}
						var item = CanvasMenu.UIObject.Create<CanvasMenu.WeaponButton>(resource);
						SetWeapon(app, app.scr_hensu[1700 + app.have_item_list[i]], item);
						can.GetScrollView().AddList(item);
					}
					// Each list ends with an empty button after the real entries.
					can.GetScrollView().AddEmptyButton();
					break;
				case 1: can.ChangeMode(CanvasMenu.EquipMode.HEAD);
					resource += "HeadButton";
					soubi_list_set(app, chr, 2);
					for (int i = 0; i < app.have_item_list_max; i++) {
						if (app.have_item_list[i] == 0x270f) {
							var blankItem = CanvasMenu.UIObject.Create<CanvasMenu.UIButton>("ui/Equip/NoEquip");
							can.GetScrollView().AddList(blankItem);
							blankItem.Index = 0x270f;
							continue;
						}
						var item = CanvasMenu.UIObject.Create<CanvasMenu.ArmourButton>(resource);
						SetArmour(app, app.have_item_list[i], item);
						can.GetScrollView().AddList(item);
					}
					can.GetScrollView().AddEmptyButton();
					break;
				case 2: can.ChangeMode(CanvasMenu.EquipMode.ARMOUR);
					resource += "ArmourButton";
					soubi_list_set(app, chr, 1);
					for (int i = 0; i < app.have_item_list_max; i++) {
						if (app.have_item_list[i] == 0x270f) {
							var blankItem = CanvasMenu.UIObject.Create<CanvasMenu.UIButton>("ui/Equip/NoEquip");
							can.GetScrollView().AddList(blankItem);
							blankItem.Index = 0x270f;
							continue;
						}
						var item = CanvasMenu.UIObject.Create<CanvasMenu.ArmourButton>(resource);
						SetArmour(app, app.have_item_list[i], item);
						can.GetScrollView().AddList(item);
					}
					can.GetScrollView().AddEmptyButton();
					break;
				// Best equipment changes the stored equipment, so chkSkill forces the skill check
				// and a model rebuild below.
				case 3: saikyou_soubi_set(app, chr, 0);
					chkSkill = 1;
					break;
				case 4:
					for (int mplay = 0; mplay < player_num_get(app); mplay++) {
						int mchr = app.scr_hensu[269 + mplay];
						saikyou_soubi_set(app, mchr, 0);
					}
					chkSkill = 1;
					break;
				default:break;
				}
				// can.Index is set back to 0 for the newly opened list.
				menu_soubi_no = 0;
				can.Index = 0;
			} else {
				int nowItem = 0;
				// The kind numbers match soubi_list_set and soubi_idx_tbl: weapon 0, armour 1,
				// head 2.
				switch (can.Mode) {
				case CanvasMenu.EquipMode.WEAPON:
					nowItem = 0;
					break;
				case CanvasMenu.EquipMode.HEAD:
					nowItem = 2;
					break;
				case CanvasMenu.EquipMode.ARMOUR:
					nowItem = 1;
					break;
				}
				int itemNo = 0;
				// Cancelling undoes the live preview by restoring the saved equipment and
				// reapplying its textures.
				if (can.cancelFlag) {
					app.equ_wep = app.scr_hensu[514 + chr];
					app.equ_amr = app.scr_hensu[522 + chr];
					app.equ_ace = app.scr_hensu[530 + chr];
					app.equ_hed = app.scr_hensu[3192 + chr];
					SetTexture(app, chr);
				} else {
					if (can.Index == 0x270f) {
						itemNo = 0x270f;
					} else {
						itemNo = app.have_item_list[can.Index];
						// A weapon entry is a packed value with the item in its low byte and its
						// parameter id in the next byte. It is repacked as (param << 16) | (item +
						// 100); for example, 0x0305 becomes (3 << 16) | 105.
						if (nowItem == 0) {
							itemNo = (short)(app.scr_hensu[1700 + app.have_item_list[can.Index]] & 0xff);
							itemNo = ((short)(((app.scr_hensu[1700 + app.have_item_list[can.Index]] >> 8) & 0xff) & 0xff) << 16) | ((itemNo & 0xff) + 100);
						}
					}
					// After equipping, the list of that kind is rebuilt so it reflects the new
					// holdings.
					item_soubi(app, nowItem, itemNo, chr, -1, 0);
					soubi_list_set(app, chr, nowItem);
				}
				can.ChangeMode(CanvasMenu.EquipMode.TOP);
			}

			can.submitFlag = false;
			can.cancelFlag = false;
		}

		// Switching character also needs the model swap and skill check.
		if (nowChr != app.show_chr) {
			chkSkill = 1;
		}
		if (chkSkill != 0) {
			// The model of the previously shown character is dropped. One built by this screen is
			// deleted, while a reused model is only removed from the draw queue.
			if ((app.btl_model_load_flg & (1 << app.scr_hensu[269 + nowChr])) == 0) {
				soubi_chr_img_del(app, app.scr_hensu[269 + nowChr]);
			} else {
				g3d_del_req(GSYS.cobj_data_obj[app.scr_hensu[269 + nowChr]]);
			}
			skill_soubi_chk(app, chr);
			app.genCnt = 5;
			app.equ_wep = app.scr_hensu[514 + chr];
			app.equ_amr = app.scr_hensu[522 + chr];
			app.equ_ace = app.scr_hensu[530 + chr];
			app.equ_hed = app.scr_hensu[3192 + chr];
		}
		// The rebuild runs when the countdown started by chkSkill or init reaches 0. A model is
		// only built for characters without a reused model, and textures are applied in either
		// case.
		if (app.genCnt != 0) {
			app.genCnt--;
			if (app.genCnt == 0) {
				if ((app.btl_model_load_flg & (1 << app.scr_hensu[269 + app.show_chr])) == 0) {
					soubi_chr_img_get(app, app.show_chr, 3, 3, 3, app.equ_wep, app.equ_amr, app.equ_ace, app.equ_hed);
				}
				SetTexture(app, chr);
			}
		}
	}
	/// <summary>
	/// Fills a weapon list button from a packed weapon value. It takes the display name (with a
	/// full-width plus level when parameter 1 is positive), two description lines, the title colour
	/// and four parameter pairs.
	/// </summary>
	public void SetWeapon(GameLib app, int id, CanvasMenu.WeaponButton item) {
		List<int> p = new List<int>();
		List<int> v = new List<int>();
		// The name and description index is the low byte of id plus 100. The high byte, id >> 8,
		// is what selects the weapon's upgrade level, colour and parameters.
		string title = item_nam_tbl[(short)((id & 0xff) + 100)];
		int n = get_wep_param(app, (short)((id >> 8) & 0xff), 1);
		if (n > 0) {
			title += "＋" + CanvasMenu.UIObject.GetZenNum(n.ToString());
		}
		item.SetTitle(title);
		item.SetText(get_quest_setumei_chg(app, item_setumei_tbl[((short)((id & 0xff) + 100) * 2) + 0]) + "\n" + get_quest_setumei_chg(app, item_setumei_tbl[((short)((id & 0xff) + 100) * 2) + 1]));
		item.SetTitleColor(col_tbl[get_have_wep_col_num(app, (short)((id >> 8) & 0xff))]);
		// Parameters 2 to 5 go to p and parameters 10 to 13 go to v, one pair per j, both read for
		// the weapon's high-byte id.
		for (int j = 0; j < 4; j++) {
			n = get_wep_param(app, (short)((id >> 8) & 0xff), 10 + j);
			int m = get_wep_param(app, (short)((id >> 8) & 0xff), 2 + j);
			v.Add(n);
			p.Add(m);
		}
		item.SetParameters(p, v);
	}
	/// <summary>
	/// id is a plain item id. Defence is read from amr_def_tbl[id - 260], so id must be at least
	/// 260.
	/// </summary>
	public void SetArmour(GameLib app, int id, CanvasMenu.ArmourButton button) {
		button.SetTitle(item_nam_tbl[id]);
		button.SetText(get_quest_setumei_chg(app, item_setumei_tbl[id * 2]) + "\n" + get_quest_setumei_chg(app, item_setumei_tbl[id * 2 + 1]));
		button.SetParameters(amr_def_tbl[id - 260]);
	}
	/// <summary>
	/// Draws the equipment screen for the character selected on the canvas. It fills the three
	/// equipped slots in top mode, previews the highlighted list entry on the model, then draws the
	/// stat panel and the 3D model.
	/// </summary>
	private void menu_soubi_draw(GameLib app) {
		CanvasMenu.EquipCanvas can = MenuCanvas;
		app.show_chr = (sbyte)can.GetSelectChara();
		int chr = app.scr_hensu[269 + app.show_chr];
		// Now Loading shows while genCnt is above 1.
		if (app.genCnt > 1) {
			__setColor(app, 0xffffff);
			drawStringCenter("Now Loading...", 248, 377);
		}

		// All three slots start as unequipped and are overwritten only when the stored item falls
		// in that slot's range.
		if (can.Mode == CanvasMenu.EquipMode.TOP) {
			for (int i = 0; i < 3; i++) {
				can.SetTitle(i, "未装備", "何も装備されていません。");
			}

			//武器
			int soubi = app.scr_hensu[soubi_idx_tbl[0] + chr];
			// A weapon is shown only for ids 100 to 259. Its level, colour and parameters use the
			// weapon parameter id in scr_hensu[1694 + character].
			if (soubi >= 100 && soubi < 260) {
				var w = can.Button[0].GetComponent<CanvasMenu.WeaponButton>();
				//名前
				string title = item_nam_tbl[soubi];
				int n = get_wep_param(app, app.scr_hensu[1694 + chr], 1);
				if (n > 0) {
					title += "＋" + CanvasMenu.UIObject.GetZenNum(n.ToString());
				}
				w.SetTitle(title);
				//説明
				w.SetText(get_quest_setumei_chg(app, item_setumei_tbl[soubi * 2]) + "\n" + get_quest_setumei_chg(app, item_setumei_tbl[soubi * 2 + 1]));
				w.SetTitleColor(col_tbl[get_have_wep_col_num(app, app.scr_hensu[1694 + chr])]);
				List<int> p = new List<int>();
				List<int> v = new List<int>();
				for (int j = 0; j < 4; j++) {
					n = get_wep_param(app, app.scr_hensu[1694 + chr], 10 + j);
					int m = get_wep_param(app, app.scr_hensu[1694 + chr], 2 + j);
					v.Add(n);
					p.Add(m);
				}
				w.SetParameters(p, v);
			} else {
				can.Button[0].GetComponent<CanvasMenu.WeaponButton>().SetParameters();
			}

			// The head slot (kind 2) counts as equipped from id 311 upward and fills button 1. The
			// armour slot (kind 1) counts from 100 to 310 and fills button 2.
			soubi = app.scr_hensu[soubi_idx_tbl[2] + chr];
			if (soubi >= 311) {
				SetArmour(app, soubi, can.Button[1].GetComponent<CanvasMenu.ArmourButton>());
			} else {
				can.Button[1].GetComponent<CanvasMenu.ArmourButton>().SetParameters();
			}

			soubi = app.scr_hensu[soubi_idx_tbl[1] + chr];
			if (soubi >= 100 && soubi < 311) {
				SetArmour(app, soubi, can.Button[2].GetComponent<CanvasMenu.ArmourButton>());
			} else {
				can.Button[2].GetComponent<CanvasMenu.ArmourButton>().SetParameters();
			}

			can.SetTitle(3, get_chr_name(app, chr) + "\n最強装備", "装備を最強にします。");
		}
		else if (app.have_item_list_max > 0) {
			// Both the unequip button and an unequip list entry become -1. For a weapon, only the
			// item's display id (low byte + 100) is kept for the preview.
			short itemID = can.Index == 0x270f ? (short)-1 : app.have_item_list[can.Index];
			if (itemID == 0x270f) {
				itemID = -1;
			}
			if (can.Mode == CanvasMenu.EquipMode.WEAPON && itemID != -1) {
				itemID = (short)(app.scr_hensu[1700 + itemID] & 255);
				itemID += 100;
			}
			// Textures are rebuilt only when the highlighted id changes, because SetTexture
			// deletes and reloads four textures each time.
			if (menu_soubi_no != itemID) {
				menu_soubi_no = itemID;
				switch (can.Mode) {
				case CanvasMenu.EquipMode.WEAPON:
					app.equ_wep = itemID;
					break;
				case CanvasMenu.EquipMode.HEAD:
					app.equ_hed = itemID;
					break;
				case CanvasMenu.EquipMode.ARMOUR:
					app.equ_amr = itemID;
					break;
				}
				SetTexture(app, chr);
			}
		}
		soubi_param_draw(app, 6, 88, chr, -1);
		draw3d_start(0, 0, 960, 640);
		draw3d_camera2(_cam, _rot, app._up, field_of_view);
		// The model is only drawn once the genCnt countdown has finished and the slot holds an
		// object.
		if (app.genCnt == 0 && GSYS.cobj_data_obj[chr] != null) {
			g3d_req(GSYS.cobj_data_obj[chr]);
		}
		draw3d_end();/* 3D描画終了            */
	}
	/// <summary>
	/// Rebuilds the four texture slots of character chr from the preview values equ_wep, equ_amr
	/// and equ_hed, and gives them to the model's renderers.
	/// </summary>
	private void SetTexture(GameLib app, int chr) {
		string resource = string.Empty;
		int p = chr;

		// The old textures are released first and the name cache is reset, so the loads below do
		// not reuse stale textures.
		deleteTexRec(114 + chr);
		deleteTexRec(124 + chr);
		deleteTexRec(119 + chr);
		deleteTexRec(100 + chr);
		keep_read_tex_name_reset();
		GSYS.res_unload_req_flg = 1;       /* テクスチャ解放要求ＯＮ */

		// Armour 303 selects body variant p1 and head 350 selects variant p2. Armour wins when
		// both apply.
		if (app.equ_amr == 303) {
			makeTexture_png(100 + chr, "cha/cha0" + p + "p1", 1);
		} else if (app.equ_hed == 350) {
			makeTexture_png(100 + chr, "cha/cha0" + p + "p2", 1);
		} else {
			makeTexture_png(100 + chr, "cha/cha0" + p + "p0", 1);
		}

		// Weapon ids from 100 pick a variant from wep_tex_chg_tbl. When that resource is missing,
		// or there is no weapon (-1), variant p0 is used.
		if(app.equ_wep >= 100) {
			resource = "cha/w0" + p + "p" + wep_tex_chg_tbl[app.equ_wep - 100];
			if(Resources.Load<Texture2D>(resource) == null) {

				resource = "cha/w0" + p + "p0";
			}
		} else {
			resource = "cha/w0" + p + "p0";
		}

		makeTexture_png(114 + chr, resource, 1);

		// The head texture index comes from amr_tex_chg_tbl[id - 260] through NumKeta(..., 2).
		// h00p0 is the fallback for a missing resource and h99p0 is used when no head item counts
		// (below 311, or 350).
		if (app.equ_hed >= 311 && app.equ_hed != 350) {
			resource = "cha/h" + NumKeta(app, amr_tex_chg_tbl[app.equ_hed - 260], 2) + "p0";
			if(Resources.Load<Texture2D>(resource) == null) {
				
				resource = "cha/h00p0";
			}
		} else {
			resource = "cha/h99p0";
		}

		makeTexture_png(124 + chr, resource, 1);
		
		// Armour works the same way from id 260 upward, except 303, which is already drawn by the
		// body variant. The fallback is a00p0 and the bare case is a99p0.
		if (app.equ_amr >= 260 && app.equ_amr != 303) {
			resource = "cha/a" + NumKeta(app, amr_tex_chg_tbl[app.equ_amr - 260], 2) + "p0";
			if(Resources.Load<Texture2D>(resource) == null) {
				
				resource = "cha/a00p0";
			}

		} else {
			resource = "cha/a99p0";
		}

		makeTexture_png(119 + chr, resource, 1);

		// With -2, set_material gives renderer i the texture slot {100, 114, 119, 124}[i % 4] +
		// chr. For chr 2 that is 102, 116, 121, 126, repeating from the fifth renderer.
		GSYS.set_material(chr, -2, 0, 1, 1);
	}

	/// <summary>
	/// Draws a 140 by 48 skill check button. When ace is -1 it uses window bit 15, grey text and
	/// priority 50 instead of 100, and a key other than -1 attaches a system key to the same
	/// rectangle.
	/// </summary>
	private void skill_chk_btn_draw(GameLib app, int x, int y, int ace, int key) {
		int mode = 16;
		int pri;
		int type = 0;

		pri = 100;

		int strCol = 0xffffff;
		if (ace == -1) {                            /* アビリティー選択なし */
			mode |= 1 << 15;
			strCol = 0x808080;
			pri = 50;
		}

		window_draw(app, x, y, 140, 48, mode, type, pri);
		if (key != -1) {
			sys_key_req(key, x, y, 140, 48, 1, 2);   /* システム説明ボタン */
		}
		__setColor(app, strCol);
		drawString_sub(app, "スキル確認", x + 140 / 2, y + 12, 9);
	}
	/// <summary>
	/// Returns eight stats in a fixed order: parameter 8, five stats each summed from three
	/// scr_hensu arrays, weapon attack, and total defence. soubi_param_draw compares these lists
	/// entry by entry.
	/// </summary>
	private List<int> GetParametersList(GameLib app, int chr) {
		List<int> list = new List<int>();
		// Row 0 is only a placeholder, because the first value comes from chr_para_get instead.
		int[][] mParam = {new int[] { 402 }, 
			new int[] { 418, 554, 730 }, 
			new int[] { 474, 562, 936 },
			new int[] { 490, 570, 944 },
			new int[] { 498, 586, 960 },
			new int[] { 506, 578, 952 },
		};
		int n;
		// Each summed stat is capped at 999. The last two values are not capped.
		for (int i = 0; i < 6; i++) {
			if (i == 0) {
				n = chr_para_get(app, chr, 8);
			} else {
				n = app.scr_hensu[mParam[i][0] + chr] + app.scr_hensu[mParam[i][1] + chr] + app.scr_hensu[mParam[i][2] + chr];
				if (n > 999) {
					n = 999;
				}
			}
			list.Add(n);
		}
		n = get_equ_wep_atk(app, chr, 0);
		list.Add(n);
		// Defence starts from the same three sums as row 3. It adds the head defence from id 311
		// and the armour defence from id 260, so an unequipped slot adds nothing.
		n = (app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr]);
		if(app.scr_hensu[3192 + chr] >= 311) {
			n += amr_def_tbl[app.scr_hensu[3192 + chr] - 260];
		}
		if(app.scr_hensu[522 + chr] >= 260) {
			n += amr_def_tbl[app.scr_hensu[522 + chr] - 260];
		}
		list.Add(n);
		return list;
	}
	/// <summary>
	/// Shows the character's stats. In list mode it trial-equips the highlighted entry, shows each
	/// change as old value, sign and difference, then re-equips the previous item.
	/// </summary>
	private void soubi_param_draw(GameLib app, int x,int y, int chr,int chkItem = -1) {
		var script = MenuCanvas.GetComponent<CanvasMenu.EquipCanvas>();
		List<string> stringlist = new List<string>();
		List<int> colList = new List<int>();
		var olist = GetParametersList(app, chr);
		foreach (int num in olist) {
			stringlist.Add(CanvasMenu.UIObject.GetNumberString(num));
			colList.Add(col_tbl[0]);
		}

		// The trial only runs in list mode with a non-empty list. Kind numbers follow the canvas
		// mode as elsewhere: weapon 0, armour 1, head 2.
		if (app.have_item_list_max > 0 && script.Mode != CanvasMenu.EquipMode.TOP) {
			int itemNo;
			int chk = 0;
			int mode = 0;
			int selNo = script.Index;
			switch (script.Mode) {
			case CanvasMenu.EquipMode.WEAPON:
				mode = 0;
				break;
			case CanvasMenu.EquipMode.HEAD:
				mode = 2;
				break;
			case CanvasMenu.EquipMode.ARMOUR:
				mode = 1;
				break;
			}
			int soubiItem = app.scr_hensu[soubi_idx_tbl[mode] + chr];
			// chk keeps the current weapon parameter id so the weapon can be repacked when it is
			// put back.
			if(selNo == 0x270f) {
				itemNo = 0x270f;
				if(mode == 0) {
					chk = app.scr_hensu[1694 + chr];
				}
			}else {
				// A weapon entry is unpacked as in menu_soubi_ctrl before the trial equip.
				itemNo = app.have_item_list[selNo];
				if(mode == 0) {
					chk = app.scr_hensu[1694 + chr];
					if(itemNo != 0x270f) {
						itemNo = (short)(app.scr_hensu[1700 + app.have_item_list[selNo]] & 255);
						itemNo = ((short)(((app.scr_hensu[1700 + app.have_item_list[selNo]] >> 8) & 255) & 255)
						          << 16) | ((itemNo & 255) + 100);
					}
				}
			}
			// This call changes the stored values that GetParametersList reads, so nlist holds the
			// stats with the candidate item.
			item_soubi_sub(app, mode, itemNo, chr, -1, 1, 1, false);
			var nlist = GetParametersList(app, chr);
			for(int  k = 0; k < nlist.Count; k++) {
				string o = string.Empty;
				// A rise is shown in 0x00ffff and a fall in 0xff432e. For example, 120 going to
				// 135 reads 120＋15 and 120 going to 110 reads 120－10.
				if(nlist[k] - olist[k] != 0) {
					if(nlist[k] - olist[k] > 0) {
						o = "＋";
						colList[k] = 0x00ffff;
					}else {
						o = "－";
						colList[k] = 0xff432e;
					}
					stringlist[k] = CanvasMenu.UIObject.GetNumberString(olist[k]);
					stringlist[k] += o;
					stringlist[k] += CanvasMenu.UIObject.GetNumberString(System.Math.Abs(nlist[k] - olist[k]));
				}
			}
			// Puts back what was held before the trial. A weapon is repacked from chk and the low
			// 16 bits of soubiItem, and a negative stored item means the slot goes back to
			// unequipped.
			if (soubiItem >= 0) {
				if (chkItem != -1) {
					item_soubi_sub(app, mode, soubiItem, chr, -1, 1, 1, true);
				} else {
					if (mode == 0) {
						soubiItem = ((chk & 255) << 16) | (soubiItem & 65535);
					}
					item_soubi_sub(app, mode, soubiItem, chr, -1, 1, 1, false);
				}
			} else {
				item_soubi_sub(app, mode, 0x270f, chr, -1, 1, 1, false);
			}
		}
		script.SetParameters(stringlist, colList);
	}

	/// <summary>
	/// Back is first passed to the canvas. Only once the canvas reports endFlag is the canvas
	/// deleted and the screen torn down.
	/// </summary>
	public void menu_soubi_ret(GameLib app) {		//装備画面
		var can = MenuCanvas;
		if(!can.endFlag) {
			can.ClickBackButton();
			return;
		}else {
			can.Delete();
			MenuCanvas = null;
		}

		int i;

		// Slots 0 to 5 are cleared. A model built for this screen is deleted, while a reused one
		// is only taken out of the draw queue.
		for (i = 0; i < 6; i++) {
			if ((app.btl_model_load_flg & (1 << i)) == 0) {
				deleteGameObjectRec(i);
			} else {
				g3d_del_req(GSYS.cobj_data_obj[i]);
			}
		}
		// When mnuFlg bit 17 or 19 is set, only those bits are cleared. When show_equ_sel is set,
		// control goes back to the equipment slot selection. Neither case closes the menu.
		if ((app.mnuFlg & (1 << 17 | 1 << 19)) != 0) {
			app.mnuFlg &= ~(1 << 17 | 1 << 19);
		} else if (app.show_equ_sel != 0) {
			app.show_equ_sel = 0;
			sel_ctrl_init(app, 0, app.selEqu, 10);
		} else {      
			// Full exit: the main menu state is restored and reused models get their 1.495 scale
			// back, undoing the scale of 3 set in init. The flags are cleared before kill_menu.
			app.sftKeyChg2 = 0;
			app.genCnt = 0;
			image_delete(app, 4);
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "MENU";
			app.show_chr_sel = 0;
			sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
			for (i = 0; i < 6; i++) {
				if ((app.btl_model_load_flg & (1 << i)) != 0) {     /* 戦闘モデルあり */
					M_postScale(i, 1.495f, 1.495f, 1.495f);
				}
			}
			app.btl_model_del_flg = 0;
			app.btl_model_load_flg = 0;
			kill_menu();
		}
	}
}
