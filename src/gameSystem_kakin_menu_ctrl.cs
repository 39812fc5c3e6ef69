using UnityEngine;
using System.Xml.Serialization;

#if UNITY_WSA_10_0 && !UNITY_EDITOR
#endif

public partial class gameSystem : MonoBehaviour
{
	private void kakin_chk_ctrl(GameLib app)
	{
		int _len, _sub_len, _fetch_point;
		int _sub_fetch, _sub_fetch_1, _kakin_menu_tbl_idx;
		int _reset_flg = 0;


		app.cptDrw |= CPT_STK_TEST;

		if(app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0)
		{
			menu_ctrl(app);
			return;
		}

		/* 課金メニュー */
		if(app.selSys == 0)
		{

			/* バックアップ取らず抜けてきた時は戻す */
			/* 通常の画面復帰でも動くが一応しておく */
			if(app.bk_kakin_point >= 0)
			{
				sint_cmp(app, app.kakin_hensu, 0, app.bk_kakin_point);
				app.bk_kakin_point = -1;
			}

			/* 広告ポイント取得解除 */
			if(app.koukoku_buy_chk == 1)
				app.koukoku_buy_chk = 0;

			/* 広告確認中 */
			if(app.koukoku_buy_chk == 2)
			{
				if(app.genCnt > 0)
				{
					app.genCnt--;
				}
				else if((app.joyTrg & (KEY_DIR_9 | KEY_DIR_SOFT1 | KEY_ENTER | KEY_LEFT_CLICK)) != 0)
				{
					if((app.joyTrg & (KEY_DIR_SOFT1)) != 0)
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);
					else
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

					app.koukoku_buy_chk = 0;
				}

			}
			/* 戻る */
			else if((app.joyTrg & KEY_DIR_SOFT1) != 0)
			{
				snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

				if(app.kakin_shop_flg == 0)
				{
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				}
				else
					app.kakin_shop_flg = 99;

				app.not_flip_cnt = 1;
			}
			else if(app.sys_save[SYS_KEY_BUTTON_ON] == 0)
			{
				if((app.joyTrg & (KEY_ENTER | KEY_LEFT_CLICK)) != 0)
				{
					snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

					app.sys_save[SYS_KEY_BUTTON_ON] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
			}
			/* グループ選択 */
			else
			{
				/* グループ移動 */
				if((app.joyCnt & 1225) == 0 && (app.joyTrg & 507904) != 0)
				{
					_sub_len = get_sc_key_idx(app.joyTrg & 507904);
					
					if(app.selGrp != _sub_len)
					{
						app.selGrp = _sub_len;
						
						kakin_sel_ctrl_init(app, app.selGrp);
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
					}
					else
						_reset_flg = 1;
				}

				/* 項目決定 */
				if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
				{
					if(app.selGrp != 2 || sint_get(app, app.kakin_hensu, 0) < 15000)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						app.sftKeyChg = 3;

						/* 項目決定するメニューへ */
						app.selSys = 1;
						app.selItm = 0;
						app.selAsk = 1;

						/* ＳＨＯＰ */
						if(app.selGrp == 0)
						{
							shop_menu_make(app, 9, 0);
						}
						/* 武器生成 */
						else if(app.selGrp == 1)
						{
							app.selItm = 0;
							app.kakin_gatya_flg = 1;

							app.selSys = 0;
							app.selOpt = app.selSys;
							app.selUse = app.selGrp;
							app.selCurSubPos = 0;
							app.selBtl = 0;
							app.itemIdxSta = 0;

							if(shared_data.all_img[FILE_IMG_SYS03] == -1)
							{
								image_ptn_set_name_png(app, "set",
									FILE_IMG_SYS03, sys03_ptn,
									391, IMG_ALPHA_ADD,
									KEY_ALL_WORK_IDX);
							}
							if(shared_data.all_img[58] == -1)
							{
								image_ptn_set_name_png(app, "set",
									58, sys04_ptn,
									394, IMG_ALPHA_8B,
									KEY_ALL_WORK_IDX);
							}

							/* 確率変動確認 */
							app.kakin_gatya_level = 0;

							if(app.scr_hensu[HENSU_SHOP_KAKUSHIN_LVUP] >= 70)
								app.kakin_gatya_level = 2;
							else if(app.scr_hensu[HENSU_SHOP_KAKUSHIN_LVUP2] >= GATYA_KAKUSHIN_01_LEVEL_MAX)
								app.kakin_gatya_level = 1;
							
							menu_save_init(app);
						}
						/* ＨＥＬＰ */
						else if(app.selGrp == 4)
						{
						    int _request_x;
						    int _request_y;
						    int _request_w = 900;
						    int _request_h = 500;

						    _request_x = (screen_width - _request_w) / 2;
						    _request_y = 26;

						    web_view_req("http://www.publisher.example/asct/asct.html", _request_x, _request_y, _request_w, _request_h);
                        }
					}
				}
				/* キー操作 */
				else
				{
					app.selGrp = (sbyte)sel_ctrl(app);
				}
			}
		}
		/* 項目決定 */
		else if(app.selSys == 1)
		{
			/* ＳＨＯＰ */
			if(app.selGrp == 0)
			{
				/* 項目決定 */
				if(app.selItm == 0)
				{
					/* 戻る */
					if((app.joyTrg & KEY_DIR_SOFT1) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						app.selSys = 0;
						app.menu_title = "ＳＨＯＰ";
					}
					/* 決定 */
					else if((app.joyTrg & (KEY_DIR_9 | KEY_ENTER | KEY_LEFT_CLICK)) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						app.selItm = 2;

						app.selAsk = 0;

						app.keep_kakin_point = sint_get(app, app.kakin_hensu, 0);

						for(_len = 0; _len < 2000; _len++)
						{
							app.mem_flg_btl[_len] = app.scr_flg[_len];
						}
					}
				}
				/* 全種類の選択 */
				else if(app.selItm == 1)
				{
					if((app.joyTrg & KEY_DIR_SOFT1) != 0)
						_reset_flg = 2;

					/* 項目移動 */
					if((app.joyCnt & 1225) == 0 && _reset_flg == 0 && (app.joyTrg & 49152) != 0)
					{
						_sub_len = get_sc_key_idx(app.joyTrg & 49152);

						if(app.selAsk != _sub_len)
						{
							app.selAsk = _sub_len;
							/* SE */
							snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
						}
						else
							_reset_flg = 1;
					}

					/* 項目決定 */
					if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
					{
						/* 戻る */
						if(_reset_flg == 2)
						{
							app.selAsk = 1;

							/* SE */
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);
						}
						else
						{
							/* SE */
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);
						}

						/* ｽｷｯﾌﾟする(戻る) */
						if(app.selAsk == 0)
						{
							app.selItm = 2;
							app.sftKeyChg = 3;
						}
						/* 必要ＡＮＰチェック(購入を選択した) */
						else if(app.keep_kakin_point != sint_get(app, app.kakin_hensu, 0))
						{
							app.selItm = 5;
							app.selAsk = 1;
							
							app.sftKeyChg = 3;
						}
						/* 必要ＡＮＰ同じ */
						else
						{
							app.sftKeyChg = 4;
							app.selSys = 0;
							app.menu_title = "ＳＨＯＰ";

							kakin_sel_ctrl_init(app, app.selGrp);
						}
					}
					else if((app.joyTrg & (KEY_DIR_1 | KEY_DIR_7)) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

						app.selAsk = (sbyte)((app.selAsk + 1) & 1);
					}
				}
				/* アイテム選択中 */
				else if(app.selItm >= 2 && app.selItm <= 4)
				{
					select_shop_item(app, 9);
				}
				/* 必要ＡＮＰチェック */
				else if(app.selItm == 5)
				{
					if((app.joyTrg & KEY_DIR_SOFT1) != 0)
						_reset_flg = 2;

					/* 項目移動 */
					if((app.joyCnt & 1225) == 0 && _reset_flg == 0 && (app.joyTrg & 49152) != 0)
					{
						_sub_len = get_sc_key_idx(app.joyTrg & 49152);

						if(app.selAsk != _sub_len)
						{
							app.selAsk = _sub_len;
							/* SE */
							snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
						}
						else
							_reset_flg = 1;
					}

					/* 項目決定 */
					if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
					{
						/* 戻る */
						if(_reset_flg == 2)
						{
							app.selAsk = 1;

							/* SE */
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);
						}
						else
						{
							/* SE */
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);
						}

						if(app.selAsk == 0)
						{
							kakin_menu_save_init(app, 3);
						}
						else
						{
							app.selItm = 6;

							/* ｱｲﾃﾑ所持状況を元に戻す */
							sint_set(app, app.kakin_hensu, 0, app.keep_kakin_point);

							for(_len = 0; _len < 2000; _len++)
							{
								app.scr_flg[_len] = app.mem_flg_btl[_len];
							}

							have_item_list_reset(app);
						}
					}
					else if((app.joyTrg & (KEY_DIR_1 | KEY_DIR_7)) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

						app.selAsk = (sbyte)((app.selAsk + 1) & 1);
					}
				}
				/* 決定終了後 */
				else if(app.selItm == 6)
				{
					if((app.joyTrg & (KEY_DIR_9 | KEY_DIR_SOFT1 | KEY_ENTER | KEY_LEFT_CLICK)) != 0)
					{
						/* SE */
						if((app.joyTrg & KEY_DIR_SOFT1) != 0)
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);
						else
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						app.sftKeyChg = 4;

						app.selSys = 0;
						app.menu_title = "ＳＨＯＰ";

						kakin_sel_ctrl_init(app, app.selGrp);
					}
				}
			}
			/* 生成 */
			else if(app.selGrp == 1)
			{
				/* 確率変動確認 */
				if(app.selItm == 8)
				{
					if((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
					{
						_sub_len = get_sc_key_idx(app.joyTrg & 49152);

						if((byte)_sub_len != app.kakin_gatya_mode)
						{
							app.kakin_gatya_mode = (byte)_sub_len;
							/* SE */
							snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
						}
						else
							_reset_flg = 1;
					}
					
					/* 戻る */
					if((app.joyTrg & (KEY_DIR_SOFT1)) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);
						
						app.selSys = 0;
						app.menu_title = "ＳＨＯＰ";

						app.sftKeyChg = 4;
						kakin_sel_ctrl_init(app, app.selGrp);
					}
					/* 決定 */
					else if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						app.selItm = 0;

						app.selAsk = 0;
					}
					/* メニュー変更 */
					else if((app.joyCnt & (KEY_DIR_1 | KEY_DIR_7)) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

						app.kakin_gatya_mode = (byte)((app.kakin_gatya_mode + 1) & 1);
					}
				}
				else if(app.selItm == 1 ||
						app.selItm == 7)
				{
					if(app.selItm == 7)
					{
						if(app.kakin_gatya_mode == 0 && app.kakin_gatya_flg == 2)
							app.selOpt = app.kakin_gatya_level;

						app.selItm = 1;
					}

					/* 追加フェーズ中 */
					if(app.genFlg == 0)
					{
						return;
					}

					/* 項目移動 */
					if((app.joyCnt & 1225) == 0 && (app.joyTrg & 114688) != 0)
					{
						app.selEqu = get_sc_key_idx(app.joyTrg & 114688);
						
						_reset_flg = 1;
					}

					/* 戻る */
					if((app.joyTrg & KEY_DIR_SOFT1) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						app.genFlg = 0;
						
						app.selEqu = 0;
						app.selItm = 0;
					}
					/* 項目決定 */
					else if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						app.genFlg = 0;

						if(app.selEqu == 0)
						{
							app.selEqu = 0;
							app.selItm = 0;
						}
						else if(app.selEqu >= 1)
						{
							_fetch_point = 0;

							if(_fetch_point == 0)
							{
								if(app.kakin_gatya_flg == 1 ||
								   app.gatya_event_flg != 0)
								{
									app.genCnt = 0;
									app.selItm = 10;	/* 武器生成開始 */
								}
								else
								{
									app.selItm = 9;

									if(app.selEqu == 2)
									{
										app.gatya_renzoku_flg = 1;
									}

									app.selEqu = 1;
								}
							}
						}
					}
					/* メニュー変更 */
					else if((app.joyCnt & 128) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

						app.selEqu--;

						if(app.selEqu < 0)
						{
							if(app.kakin_gatya_flg == 1 ||
							   app.gatya_event_flg != 0)
							{
								app.selEqu = 1;
							}
							else
							{
								app.selEqu = 2;
							}
						}
					}
					/* メニュー変更 */
					else if((app.joyCnt & 64) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

						app.selEqu++;

						if(app.kakin_gatya_flg == 1 ||
						   app.gatya_event_flg != 0)
						{
							_len = 1;
						}
						else
						{
							_len = 2;
						}
						
						if(app.selEqu > _len)
							app.selEqu = 0;

					}
				}
				else if(app.selItm == 9)
				{
					/* 項目移動 */
					if((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
					{
						app.selEqu = get_sc_key_idx(app.joyTrg & 49152);

						_reset_flg = 1;
					}

					_fetch_point = 0;

					/* 戻る */
					if((app.joyTrg & KEY_DIR_SOFT1) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						_fetch_point = 1;
					}
					/* 項目決定 */
					else if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						if(app.selEqu == 1)
						{
							app.genCnt = 0;
							app.selItm = 10;	/* 武器生成開始 */
						}
						else
						{
							_fetch_point = 1;
						}
					}
					/* メニュー変更 */
					else if((app.joyCnt & 192) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

						app.selEqu = (sbyte)((app.selEqu + 1) & 1);
					}

					/* 終了 */
					if(_fetch_point != 0)
					{
						app.gatya_renzoku_flg = 0;
						
						app.genFlg = 0;
						
						app.selEqu = 0;
						app.selItm = 0;
					}
				}
				/* ＬＩＳＴ中 */
				else if(app.selItm == 6)
				{
					/* 確認 */
					if(app.genCnt > 0)
					{
						app.genCnt--;
					}
					/* リスト終了 */
					else if((app.joyTrg & (KEY_DIR_9 | KEY_DIR_SOFT1 | KEY_ENTER | KEY_LEFT_CLICK)) != 0)
					{
						// SE
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						app.selItm = 0;
						app.kakin_gatya_flg = 1;

						app.genFlg = 0;
						app.selEqu = 0;
					}
				}
				/* 装備指定 */
				else if(app.selItm == 4)
				{
					_sub_len = app.mnuMax;
					_kakin_menu_tbl_idx = 1;

					_sub_len = menu_flick_chk(app, app.itemIdxSta, _sub_len - 1);

					if(_sub_len == 0)
					{
						_sub_len = page_window_touch_ctrl(app, 480, SA_CHECK_INTBASE >> SA_STR_SHIFT, KAKIN_GATYA_LIST_YL, WINDOW_TOUCH_CLICK_Y_LINE_06, app.mnuMax, app.itemIdxSta);

						if(_sub_len > 0)
						{
							if(_sub_len - 1 != app.itemIdxSta)
							{
								/* SE */
								snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

								menu_flick_set(app, _sub_len - 1, app.itemIdxSta, 1, 0);
							}
							else
							{
								page_window_touch_init(app);
							}
						}
					}
					else if(_sub_len == 2)
					{
						menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
					}
					else if(_sub_len == 3)
					{
						menu_flick_set(app, app.mnuMax - 1, app.itemIdxSta, 1, 1);
					}

					if(_sub_len == 0)
					{
						_len = app.selOdr;

						/* 項目移動 */
						if((app.joyCnt & 1225) == 0 && (app.joyTrg & 507904) != 0)
						{
							app.selOdr = get_sc_key_idx(app.joyTrg & 507904);
						}

						/* 戻る */
						if((app.joyTrg & KEY_DIR_SOFT1) != 0)
						{
							/* SE */
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

							app.selItm = 0;
							app.kakin_gatya_flg = 1;
							app.selAsk = app.selSubMnu;
							app.itemIdxSta = app.selEqu;
						}
						/* メニュー変更 */
						else if(app.mnuMax > 1)
						{	
							if((app.joyCnt & 128) != 0 || (app.joyTrg & KEY_DIR_SC_UP) != 0)
							{
								/* SE */
								snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

								if(app.itemIdxSta > 0)
								{
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = 1;
								}
								else
								{
									menu_flick_set(app, app.mnuMax - 1, app.itemIdxSta, 1, 1);
								}
							}
							else if((app.joyCnt & 64) != 0 || (app.joyTrg & KEY_DIR_SC_DN) != 0)
							{
								/* SE */
								snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

								if(app.itemIdxSta < app.mnuMax - 1)
								{
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = -1;
								}
								else
								{
									menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
								}
							}
						}

						/* リスト更新 */
						if(_len != app.selOdr)
						{
							// SE
							snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

							if(gatya_category_tbl[_kakin_menu_tbl_idx, app.selEqu] == 0)
							{
								app.selOpt = app.kakin_gatya_level + 1;
							}
							else if(gatya_category_tbl[_kakin_menu_tbl_idx, app.selEqu] == 1)
							{
								app.selOpt = 1;
							}
							else
							{
								app.selOpt = 0;
							}

							_len = app.selOdr;

							app.have_item_list_max = 0;
							app.mnuMax = 0;

							for(_fetch_point = 0; _fetch_point < 16; _fetch_point++)
							{
								app.shop_price_list[_fetch_point] = 0;
							}

							if(gatya_category_tbl[_kakin_menu_tbl_idx, app.selEqu] == 0 ||
							   gatya_category_tbl[_kakin_menu_tbl_idx, app.selEqu] == 2)
							{
								for(_fetch_point = 0; _fetch_point < gatya_item_tbl[app.selOpt][_len].Length; _fetch_point++)
								{
									_sub_len = 0;

									for(_sub_fetch = 0; _sub_fetch < gatya_item_tbl[app.selOpt][_len][_fetch_point].Length; _sub_fetch++)
									{
										app.have_item_list[app.have_item_list_max + _sub_len] = gatya_item_tbl[app.selOpt][_len][_fetch_point][_sub_fetch];
										app.shop_price_list[_fetch_point]++;
										_sub_len++;
									}

									app.have_item_list_max = (short)((_fetch_point + 1) * 6);

									if(gatya_rare_tbl[0][app.selOpt][_fetch_point] > 0)
									{
										app.mnuMax++;
									}
								}
							}
							else
							{
								_len = 0;

								for(_sub_fetch_1 = 0; _sub_fetch_1 < gatya_seed_item_tbl[app.selOpt].Length; _sub_fetch_1++)
								{
									_sub_len = 0;

									for(_fetch_point = 0; _fetch_point < gatya_seed_item_tbl[app.selOpt][_sub_fetch_1].Length; _fetch_point++)
									{
										for(_sub_fetch = 0; _sub_fetch < gatya_seed_item_tbl[app.selOpt][_sub_fetch_1][_fetch_point].Length; _sub_fetch++)
										{
											app.have_item_list[_len + _sub_fetch] = gatya_seed_item_tbl[app.selOpt][_sub_fetch_1][_fetch_point][_sub_fetch];
										}

										for(; _sub_fetch < 7; _sub_fetch++)
										{
											app.have_item_list[_len + _sub_fetch] = -1;
										}

										app.have_item_list_max++;
										_len = app.have_item_list_max * 7;

										_sub_len++;
									}

									if(gatya_rare_tbl[3][app.selOpt][_sub_fetch_1] > 0)
									{
										app.shop_price_list[_sub_fetch_1] = _sub_len;
										app.mnuMax++;
									}
								}
							}

							menu_flick_init(app);
							page_window_touch_init(app);
						}
					}

					_sub_len = menu_flick_ctrl(app, ref app.itemIdxSta, 1);

					if(_sub_len != 0)
					{
						if(app.menu_flick_jump_idx >= 0)
						{
							app.itemIdxSta = (sbyte)app.menu_flick_jump_idx;
							app.menu_flick_jump_idx = -1;
						}
					}
				}
				else if(app.selItm == 3)
				{
					/* 戻る */
					if((app.joyTrg & KEY_DIR_SOFT1) != 0)
					{
						/* SE */
						snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

						app.selItm = 0;
						app.kakin_gatya_flg = 1;
					}
				}
				/* 生成開始 */
				else if(app.selItm == 10)
				{
					/* 決定 */
					_fetch_point = 0;
					_fetch_point = 1;

					/* 終了 */
					if(_fetch_point != 0)
					{
						app.selItm = 5;

						app.genCnt = 0;
						app.selEqu = 0;
						app.gatya_skip_flg = 0;

						app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
					}
				}
				/* 演出 */
				else if(app.selItm == 5)
				{
					/* 通常(生成終了） */
					if(app.genCnt == 0)
					{
						/* ７：注目召喚 */
						if(req_efe_idx != 0)
						{
							if((app.joyTrg & 263424) != 0)
							{
								/* SE */
								snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

								draw_2d_req_init(app);

								string[][][] _name_list;

								_name_list = new string[][][]
			 					{
			 						new string[][] {new string[] { "ef256", "ef261" },
			 									    new string[] { "ef257", "ef262" },
			 									    new string[] { "ef258", "ef263" },
			 									    new string[] { "ef259", "ef264" },
			 									    new string[] { "ef260", "ef265" }},
			 						new string[][] {new string[] { "ef256", "ef261" },
			 									    new string[] { "ef257", "ef262" },
			 									    new string[] { "ef258", "ef263" },
			 									    new string[] { "ef259", "ef264" },
			 									    new string[] { "ef260", "ef265" }}
			 					};

								_sub_len = 0;

								if(app.kakin_gatya_flg != 1)
								{
									_sub_len = 1;
								}

								GameObject _obj;

								for(_len = 0; _len < _name_list[app.kakin_gatya_mode][app.gatya_rare + _sub_len].Length; _len++)
								{
									_obj = GameObject.Find(_name_list[app.kakin_gatya_mode][app.gatya_rare + _sub_len][_len] + "(Clone)");
									if(_obj != null)
										Destroy(_obj);
								}

								req_efe_idx = 0;
								req_efe_idx2 = 0;

								_obj = null;

								/* 終了通知 */
								app.genCnt = 1;
								app.gatya_skip_flg = 1;
							}
						}
						else
						{
							/* 終了通知 */
							app.genCnt = 1;
						}

						/* 生成結果のメッセージ */
						if(app.genCnt == 1)
						{

							/* 武器 */
							if(app.kakin_gatya_mode == 0)
							{
								if(app.gatya_renzoku_flg != 0)
								{
									_len = (app.scr_hensu[1700 + app.selUse] & 0xFF) + 100;
									_sub_len = (app.scr_hensu[1700 + app.selUse] >> 8) & 0xFF;

									app.code_put_work_str[0] = string.Format("{0}を手に入れました！攻撃値{1}",
															get_wep_name_code(app, _len, get_wep_param(app, _sub_len, 1), get_wep_slot_num(app, _sub_len), 0),
															get_str_large_num(app, get_wep_atk(app, _len, _sub_len, 3, 0), 1));
								}
								else
								{
									app.code_put_work_str[0] = string.Format("{0}を手に入れました！攻撃値{1}",
															get_wep_name_code(app, app.generate_data[0], app.generate_data[1], app.generate_data[2], 0),
															get_str_large_num(app, app.generate_data[1] + wep_str_tbl[app.generate_data[0] - 100], 1));
								}
							}
							/* 防具 */
							else
							{
								if(app.gatya_renzoku_flg != 0)
								{
									app.generate_data[0] = (short)app.renzoku_wep_idx_save[app.selUse];

									for(_len = 0; _len < app.generate_data[0]; _len++)
									{
										app.code_put_work_str[_len] = item_nam_tbl[app.renzoku_item_no_save[app.selUse, _len]];
										app.generate_data[3 + (_len * 2)] = app.renzoku_item_num_save[app.selUse, _len];
									}
								}
								else
								{
									for(_len = 0; _len < app.generate_data[0]; _len++)
									{
										app.code_put_work_str[_len] = item_nam_tbl[app.generate_data[2 + (_len * 2)]];
									}
								}
							}
						}
					}
					/* 終了 */
					else if(app.genCnt == 1)
					{
						if((app.joyTrg & (KEY_DIR_9 | KEY_DIR_SOFT1 | KEY_ENTER | KEY_LEFT_CLICK)) != 0)
						{
							/* SE */
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

							_sub_len = 0;

							/* カウント再生終了 */
							if(app.gatya_renzoku_flg != 0 &&
							   app.gatya_renzoku_idx < 11)
							{
								app.selItm = 5;

								app.genFlg = 0;
								app.genCnt = 0;
								app.selEqu = 0;

								/* 武器 */
								if(app.kakin_gatya_mode == 0)
								{
									app.gatya_rare = app.renzoku_wep_rare_save[app.gatya_renzoku_idx];
									app.selUse = app.renzoku_wep_idx_save[app.gatya_renzoku_idx];

									if(app.gatya_skip_flg == 0)
									{
										draw_2d_req_init(app);

										/* 武器 */
										if(app.kakin_gatya_flg == 1)
										{
											draw_2d_req(app, 5163 + app.gatya_rare, 480 + screen_ofx, 320 + screen_ofy);
										}
										/* 課金 */
										else
										{
											draw_2d_req(app, 5163 + app.gatya_rare + 1, 480 + screen_ofx, 320 + screen_ofy);
										}
									}

									_len = (app.scr_hensu[1700 + app.selUse] & 0xFF) + 100;
									_sub_len = (app.scr_hensu[1700 + app.selUse] >> 8) & 0xFF;

									app.code_put_work_str[0] = string.Format("{0}を手に入れました！攻撃値{1}",
															get_wep_name_code(app, _len, get_wep_param(app, _sub_len, 1), get_wep_slot_num(app, _sub_len), 0),
															get_str_large_num(app, get_wep_atk(app, _len, _sub_len, 3, 0), 1));
								}
								else
								{
									app.gatya_rare = app.renzoku_wep_rare_save[app.gatya_renzoku_idx];
									app.selUse = app.gatya_renzoku_idx;

									if(app.gatya_skip_flg == 0)
									{
										draw_2d_req_init(app);

										/* 武器 */
										if(app.kakin_gatya_flg == 1)
										{
											draw_2d_req(app, 5163 + app.gatya_rare, 480 + screen_ofx, 320 + screen_ofy);
										}
										/* 課金 */
										else
										{
											draw_2d_req(app, 5163 + app.gatya_rare + 1, 480 + screen_ofx, 320 + screen_ofy);
										}
									}
								}
								
								_sub_len = 1;
								app.gatya_renzoku_idx++;
							}

							if(_sub_len == 0)
							{
								/* ＣＧ鑑賞 */
								if(app.gatya_event_flg != 0)
								{
									app.selSys = 0;
									app.kakin_gatya_flg = 0;
									app.kakin_shop_flg = 0;
									app.gatya_event_flg = 0;
									app.genFlg = 0;
									
									app.scr_hensu[276] = 1;
									app.scr_hensu[277] = 0;

									app.cptDrw &= ~CPT_STK_TEST;

									app.not_flip_cnt = 1;
								}
								/* アイテム生成 */
								else
								{
									/* 武器 */
									if(app.kakin_gatya_mode == 0)
									{
										if(get_have_wep_num(app) >= get_now_wep_have_max(app))
										{
											app.selItm = 6;

											app.genFlg = 1;
											app.genCnt = 5;

											app.sftKeyChg = 3;
										}
										else
										{
											app.genCnt = 2;
											app.selPos = 1;   /* はい選択 */
										}
									}
									/* 防具 */
									else
									{
										_len = get_have_seed_max(app, app.kakin_gatya_flg - 1, 1);
										if(_len != 0)
										{
											app.selItm = 6;
											
											app.genFlg = 1;
											app.genCnt = 5;
											
											app.sftKeyChg = 3;
										}
										else
										{
											app.genCnt = 2;
											app.selPos = 1;   /* はい選択 */
										}
									}

									/* でんどろ */
									if(app.gatya_renzoku_flg == 0)
									{
										if(app.gatya_rare >= 2)
										{
											twitter_req(app, 1 + (app.gatya_rare - 2));	/* paraseがけっこうかかるみたいだから遅延注意 */
										}
									}
									/* 連生成は全てでんどろ */
									else
									{
										if(app.gatya_rare_cnt > 0)
										{
											twitter_req(app, 3);		/* paraseがけっこうかかるみたいだから遅延注意 */
										}
									}
								}
							}
						}
					}
					/* リトライ */
					else
					{
						/* 項目移動 */
						if((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
						{
							app.selPos = (short)get_sc_key_idx(app.joyTrg & 49152);

							_reset_flg = 1;
						}

						/* 項目決定 */
						if((app.joyTrg & 1280) != 0 || _reset_flg != 0)
						{
							/* SE */
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

							/* はい */
							if((app.joyTrg & KEY_DIR_SOFT1) == 0 && app.selPos == 1)
							{
								if(app.gatya_renzoku_flg != 0)
								{
									/* 新武器 */
									if(app.kakin_gatya_mode == 0)
									{
										/* チケット不足 */
										if(app.kakin_gatya_flg == 1 &&
										   get_have_item_num(app, 536, 0, 0) - gatya_10_price_tbl[0] < 0)
										{
											app.dialogFlg = 4;
											dialog(app, "生成チケットが足りません！");
											app.not_flip_cnt = 1;
										}
										/* 武器所持数が足りない */
										else if(get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
										{
											app.dialogFlg = 4;
											dialog(app, "武器が持ちきれません！");
											app.not_flip_cnt = 1;
										}
										/* ＡＮＰ不足： */
										else if(app.kakin_gatya_flg == 2 &&
												sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[1])
										{
											app.dialogFlg = 4;
											app.diaSubStr = string.Format("【武器生成】{0}回で{1}ＡＮＰ必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[1], 1));
											dialog(app, "ＡＮＰが足りません！");
											app.not_flip_cnt = 1;
										}
										/* 生成 */
										else
										{
											app.selItm = 5;

											app.genFlg = 0;
											app.genCnt = 0;
											app.selEqu = 0;
											app.gatya_skip_flg = 0;

											app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
										}
									}
									/* 防具生成 */
									else
									{
										/* アイテム持ち過ぎ */
										_len = get_have_seed_max(app, app.kakin_gatya_flg - 1, 11);
										if(_len != 0)
										{
											app.dialogFlg = 4;
											app.diaSubStr = "可能性があります！";
											if(((_len >> 16) & 0xFFFF) > 1)
												dialog(app, item_nam_tbl[_len & 0xFFFF] + "等が持ちきれなくなる");
											else
												dialog(app, item_nam_tbl[_len & 0xFFFF] + "が持ちきれなくなる");

											app.not_flip_cnt = 1;
										}
										/* ＡＮＰ不足： */
										else if(app.kakin_gatya_flg == 2 &&
												sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[2])
										{
											app.dialogFlg = 4;
											app.diaSubStr = string.Format("【防具生成】{0}回で{1}ＡＮＰ必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[2], 1));
											dialog(app, "ＡＮＰが足りません！");
											app.not_flip_cnt = 1;
										}
										/* 生成 */
										else
										{
											app.selItm = 5;

											app.genFlg = 0;
											app.genCnt = 0;
											app.selEqu = 0;
											app.gatya_skip_flg = 0;

											app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
										}
									}
								}
								else
								{
									/* 新武器 */
									if(app.kakin_gatya_mode == 0)
									{
										/* チケット不足 */
										if(app.kakin_gatya_flg == 1 &&
										   get_have_item_num(app, 536, 0, 0) <= 0)
										{
											app.dialogFlg = 4;
											dialog(app, "生成チケットが足りません！");
											app.not_flip_cnt = 1;
										}
										/* ＡＮＰ不足： */
										else if(app.kakin_gatya_flg == 2 &&
												sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[app.selOpt])
										{
											app.dialogFlg = 4;
											app.diaSubStr = string.Format("【武器生成】１回で{0}ＡＮＰ必要です。", get_str_large_num(app, gatya_price_tbl[app.selOpt], 1));
											dialog(app, "ＡＮＰが足りません！");
											app.not_flip_cnt = 1;
										}
										/* 生成 */
										else
										{
											app.selItm = 5;

											app.genFlg = 0;
											app.genCnt = 0;
											app.selEqu = 0;
											app.gatya_skip_flg = 0;

											app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
										}
									}
									/* 防具生成 */
									else
									{
										/* ＡＮＰ不足： */
										if(app.kakin_gatya_flg == 2 &&
												sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[3])
										{
											app.dialogFlg = 4;
											app.diaSubStr = string.Format("【防具生成】１回で{0}ＡＮＰ必要です。", get_str_large_num(app, gatya_price_tbl[3], 1));
											dialog(app, "ＡＮＰが足りません！");
											app.not_flip_cnt = 1;
										}
										/* 生成 */
										else
										{
											app.selItm = 5;

											app.genFlg = 0;
											app.genCnt = 0;
											app.selEqu = 0;
											app.gatya_skip_flg = 0;

											app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
										}
									}
								}
							}
							/* いいえ(戻る） */
							else
							{
								app.sftKeyChg = 3;

								app.gatya_renzoku_flg = 0;

								app.genFlg = 0;
								app.selEqu = 0;
								app.selItm = 0;
							}
						}
						else if((app.joyCnt & 192) != 0)
						{
							/* SE */
							snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
							
							app.selPos = (short)((app.selPos + 1) & 1);
						}
					}
				}
				/* 選択項目始め */
				else
				{

					_fetch_point = 3;
					_kakin_menu_tbl_idx = 1;

					/* 通常 */
					if(app.gatya_event_flg == 0)
					{
						_sub_len = menu_flick_chk(app, app.itemIdxSta, _fetch_point - 1);

						if(_sub_len == 0)
						{
							_sub_len = page_window_touch_ctrl(app, 480, SA_CHECK_INTBASE >> SA_STR_SHIFT, KAKIN_GATYA_LIST_YL, WINDOW_TOUCH_CLICK_Y_LINE_06, _fetch_point, app.itemIdxSta);

							if(_sub_len > 0)
							{
								if(_sub_len - 1 != app.itemIdxSta)
								{
									/* SE */
									snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

									menu_flick_set(app, _sub_len - 1, app.itemIdxSta, 1, 0);
								}
								else
								{
									page_window_touch_init(app);
								}
							}
						}
						else if(_sub_len == 2)
						{
							menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
						}
						else if(_sub_len == 3)
						{
							menu_flick_set(app, _fetch_point - 1, app.itemIdxSta, 1, 1);
						}
					}
					else
					{
						_sub_len = 0;
					}

					/* リトライパネルオフ＆フリック状態じゃなかったら */
					if(_sub_len == 0)
					{

						_len = app.selCurSubPos;

						/* サブカーソル移動 */
						if((app.joyCnt & 1225) == 0 && (app.joyTrg & 507904) != 0)
						{
							_sub_fetch = get_sc_key_idx(app.joyTrg & 507904);
							
							if(_sub_fetch < 2 || _sub_fetch == 4)
							{
								app.selCurSubPos = (sbyte)_sub_fetch;
							}
							else
							{
								app.selCurSubPos = 2;
								app.selBtl = (sbyte)(_sub_fetch - 2);
							}
	
							_reset_flg = 1;
						}

						/* 戻る */
						if((app.joyTrg & KEY_DIR_SOFT1) != 0)
						{
							if(app.gatya_event_flg == 0)
							{
								/* SE */
								snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

								app.selSys = 0;
								app.kakin_gatya_flg = 0;
								app.menu_title = "ＳＨＯＰ";

								app.sftKeyChg = 4;

								kakin_sel_ctrl_init(app, app.selGrp);
							}
						}
						/* メニュー変更 */
						else if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
						{
							/* SE */
							snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

							_sub_fetch = 0;

							/* 通常武器 */
							if(app.selCurSubPos == 0)
							{
								if(gatya_category_tbl[_kakin_menu_tbl_idx, app.itemIdxSta] == 0)
								{
									if(app.gatya_event_flg == 0 && get_have_wep_num(app) >= get_now_wep_have_max(app))
									{
										app.dialogFlg = 4;
										dialog(app, "武器が持ちきれません！");
									}
									else if(app.gatya_event_flg == 0 && sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[0])
									{
										app.dialogFlg = 4;
										app.diaSubStr = string.Format("【武器生成】１回で{0}ＡＮＰ必要です。", get_str_large_num(app, gatya_price_tbl[0], 1));
										dialog(app, "ＡＮＰが足りません！");
									}
									else
									{
										app.kakin_gatya_flg = 2;

										app.genFlg = 1;
										app.selEqu = 1;
										
										_sub_fetch = 1;
									}
								}
								/* 防御具 */
								else if(gatya_category_tbl[_kakin_menu_tbl_idx, app.itemIdxSta] == 1)
								{
									_len = get_have_seed_max(app, 1, 1);
									if(app.gatya_event_flg == 0 && _len != 0)
									{
										app.dialogFlg = 4;
										app.diaSubStr = "可能性があります！";
										if(((_len >> 16) & 0xFFFF) > 1)
											dialog(app, item_nam_tbl[_len & 0xFFFF] + "等が持ちきれなくなる");
										else
											dialog(app, item_nam_tbl[_len & 0xFFFF] + "が持ちきれなくなる");
									}
									else if(app.gatya_event_flg == 0 && sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[3])
									{
										app.dialogFlg = 4;
										app.diaSubStr = string.Format("【防具生成】１回で{0}ＡＮＰ必要です。", get_str_large_num(app, gatya_price_tbl[3], 1));
										dialog(app, "ＡＮＰが足りません！");
									}
									else
									{
										app.kakin_gatya_flg = 2;

										app.genFlg = 1;
										app.selEqu = 1;
										
										_sub_fetch = 1;
									}
								}
								else
								{
									if(get_have_wep_num(app) >= get_now_wep_have_max(app))
									{
										app.dialogFlg = 4;
										dialog(app, "武器が持ちきれません！");
									}
									else if(get_have_item_num(app, 536, 0, 0) <= 0)
									{
										app.dialogFlg = 4;
										dialog(app, "生成チケットが足りません！");
									}
									else
									{
										app.kakin_gatya_flg = 1;

										app.genFlg = 1;
										app.selEqu = 1;
										
										_sub_fetch = 1;
									}
								}
								
								/* 生成実施 */
								if(_sub_fetch != 0)
								{
									app.selOpt = 0;
									app.selOdr = 0;

									app.selItm = 1;

									app.gatya_renzoku_flg = 0;

									app.kakin_gatya_mode = 0;

									if(app.kakin_gatya_flg == 2)
									{
										/*
										   防御具はアカウント限定リストの
										   位置が異なる（アカウント限定ではない）
										*/
										app.selItm = 9;

										app.genFlg = 0;
									}

									/* 武器 */
									if(gatya_category_tbl[_kakin_menu_tbl_idx, app.itemIdxSta] == 0)
									{
										app.selOpt = app.kakin_gatya_level;
									}
									/* 防具 */
									else if(gatya_category_tbl[_kakin_menu_tbl_idx, app.itemIdxSta] == 1)
									{
										app.kakin_gatya_mode = 1;
									}
								}
							}
							/* リトライする */
							else if(app.selCurSubPos == 1)
							{
								/* 通常武器 */
								if(gatya_category_tbl[_kakin_menu_tbl_idx, app.itemIdxSta] == 0)
								{
									if(get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
									{
										app.dialogFlg = 4;
										
										dialog(app, "武器が持ちきれません！");
										app.not_flip_cnt = 1;
										app.genFlg = 1;
									}
									else if(sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[1])
									{
										app.dialogFlg = 4;
										
										app.diaSubStr = string.Format("【武器生成】{0}回で{1}ＡＮＰ必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[1], 1));
										dialog(app, "ＡＮＰが足りません！");
										app.not_flip_cnt = 1;
										app.genFlg = 1;
									}
									else
									{
										app.kakin_gatya_flg = 2;

										app.genFlg = 1;
										app.selEqu = 1;

										_sub_fetch = 1;
									}
								}
								/* 防御具 */
								else if(gatya_category_tbl[_kakin_menu_tbl_idx, app.itemIdxSta] == 1)
								{
									/* アイテム持ち過ぎ */
									_len = get_have_seed_max(app, 1, 11);
									if(_len != 0)
									{
										app.dialogFlg = 4;
										app.diaSubStr = "可能性があります！";
										if(((_len >> 16) & 0xFFFF) > 1)
											dialog(app, item_nam_tbl[_len & 0xFFFF] + "等が持ちきれなくなる");
										else
											dialog(app, item_nam_tbl[_len & 0xFFFF] + "が持ちきれなくなる");
									}
									else if(sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[2])
									{
										app.dialogFlg = 4;
										app.diaSubStr = string.Format("【防具生成】{0}回で{1}ＡＮＰ必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[2], 1));
										dialog(app, "ＡＮＰが足りません！");
									}
									else
									{
										app.kakin_gatya_flg = 2;

										app.genFlg = 1;
										app.selEqu = 1;
										
										_sub_fetch = 1;
									}
								}
								else
								{
									if(get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
									{
										app.dialogFlg = 4;
										dialog(app, "武器が持ちきれません！");
									}
									else if(get_have_item_num(app, 536, 0, 0) - gatya_10_price_tbl[0] < 0)
									{
										app.dialogFlg = 4;
										dialog(app, "生成チケットが足りません！");
									}
									else
									{
										app.kakin_gatya_flg = 1;

										app.genFlg = 1;
										app.selEqu = 1;
										
										_sub_fetch = 1;
									}
								}
								
								/* 生成実施 */
								if(_sub_fetch != 0)
								{
									app.selOpt = 0;
									app.selOdr = 0;

									app.selItm = 1;

									app.gatya_renzoku_flg = 1;

									app.kakin_gatya_mode = 0;

									if(app.kakin_gatya_flg == 2)
									{
										/*
										   防御具はアカウント限定リストの
										   位置が異なる（アカウント限定ではない）
										*/
										app.selItm = 9;

										app.genFlg = 0;
									}

									/* 武器 */
									if(gatya_category_tbl[_kakin_menu_tbl_idx, app.itemIdxSta] == 0)
									{
										app.selOpt = app.kakin_gatya_level;
									}
									/* 防具 */
									else if(gatya_category_tbl[_kakin_menu_tbl_idx, app.itemIdxSta] == 1)
									{
										app.kakin_gatya_mode = 1;
									}
								}
							}
							/* 広告 */
							else if(app.selBtl == 0)
							{
								app.selItm = 3;
							}
							/* リストを見る */
							else
							{


								app.selItm = 4;
								app.selAsk = 0;

								app.selOpt = 0;
								app.selOdr = 0;
								app.selEqu = app.itemIdxSta;	/* ダミー押し付け */

								menu_flick_init(app);
								page_window_touch_init(app);

								app.itemIdx = 0;            /* リスト用項目番号 */
								app.itemIdxSta = 0;         /* リスト用表示位置 */

								app.have_item_list_max = 0;	/* 実際に取得しているリスト数 */
								app.mnuMax = 1;				/* リスト最大数 */

								if(gatya_category_tbl[_kakin_menu_tbl_idx, app.selEqu] == 0)
								{
									app.selOpt = app.kakin_gatya_level + 1;
								}
								else if(gatya_category_tbl[_kakin_menu_tbl_idx, app.selEqu] == 1)
								{
									app.selOpt = 1;
								}
								else
								{
									app.selOpt = 0;
								}

								_len = app.selOdr;

								for(_fetch_point = 0; _fetch_point < 16; _fetch_point++)
								{
									app.shop_price_list[_fetch_point] = 0;
								}

								/* 通常防御具のみで生成 */
								if(gatya_category_tbl[_kakin_menu_tbl_idx, app.selEqu] != 1)
								{
									for(_fetch_point = 0; _fetch_point < gatya_item_tbl[app.selOpt][app.selOdr].Length; _fetch_point++)
									{
										_sub_len = 0;

										for(_sub_fetch = 0; _sub_fetch < gatya_item_tbl[app.selOpt][app.selOdr][_fetch_point].Length; _sub_fetch++)
										{
											app.have_item_list[app.have_item_list_max + _sub_len] = gatya_item_tbl[app.selOpt][app.selOdr][_fetch_point][_sub_fetch];
											app.shop_price_list[_fetch_point]++;
											_sub_len++;
										}

										app.have_item_list_max = (short)((_fetch_point + 1) * 6);
									}

									app.mnuMax = 3;
								}
								/* アカウント限定防具で生成 */
								else
								{
									for(_sub_fetch_1 = 0; _sub_fetch_1 < gatya_seed_item_tbl[app.selOpt].Length; _sub_fetch_1++)
									{
										_sub_len = 0;

										for(_fetch_point = 0; _fetch_point < gatya_seed_item_tbl[app.selOpt][_sub_fetch_1].Length; _fetch_point++)
										{
											for(_sub_fetch = 0; _sub_fetch < gatya_seed_item_tbl[app.selOpt][_sub_fetch_1][_fetch_point].Length; _sub_fetch++)
											{
												app.have_item_list[_len + _sub_fetch] = gatya_seed_item_tbl[app.selOpt][_sub_fetch_1][_fetch_point][_sub_fetch];
											}

											for(; _sub_fetch < 7; _sub_fetch++)
											{
												app.have_item_list[_len + _sub_fetch] = -1;
											}

											app.have_item_list_max++;
											_len = app.have_item_list_max * 7;

											_sub_len++;
										}

										if(gatya_rare_tbl[3][app.selOpt][_sub_fetch_1] > 0)
										{
											app.shop_price_list[_sub_fetch_1] = _sub_len;
										}
									}
								}
							}
						}
						/* ｻﾌﾞｱｲﾃﾑｶｰｿﾙ操作 */
						else if((app.joyCnt & 128) != 0 || (app.joyTrg & KEY_DIR_SC_UP) != 0)
						{
							_sub_len = 0;

							if(app.gatya_event_flg == 0)
							{
								/* SE */
								if((app.joyCnt & 128) != 0 && app.selCurSubPos == 2)
								{
									app.selBtl = (sbyte)((app.selBtl + 1) & 1);
									
									_sub_len = 1;
								}
								/* リスト表示 */
								else
								{
									app.selCurSubPos = 0;
									
									if(app.itemIdxSta > 0)
									{
										app.menu_pos_add_x = 0;
										app.menu_pos_spd_x = 1;
									}
									else
									{
										menu_flick_set(app, _fetch_point - 1, app.itemIdxSta, 1, 1);
									}
									
									_sub_len = 1;
								}
							}
							
							if(_sub_len != 0)
							{
								snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
							}
						}
						else if((app.joyCnt & 64) != 0 || (app.joyTrg & KEY_DIR_SC_DN) != 0)
						{
							_sub_len = 0;

							if(app.gatya_event_flg == 0)
							{
								/* SE */
								if((app.joyCnt & 64) != 0 && app.selCurSubPos == 2)
								{
									app.selBtl = (sbyte)((app.selBtl + 1) & 1);
									
									_sub_len = 1;
								}
								/* リスト表示 */
								else
								{
									app.selCurSubPos = 0;
									
									if(app.itemIdxSta < _fetch_point - 1)
									{
										app.menu_pos_add_x = 0;
										app.menu_pos_spd_x = -1;
									}
									else
									{
										menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
									}
									
									_sub_len = 1;
								}
							}
							
							if(_sub_len != 0)
							{
								snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
							}
						}
						/* サブアイテムカーソル操作 */
						else
						{
							/* サブカーソル */
							if((app.joyCnt & 1) != 0)
							{
								app.selCurSubPos--;

								if(app.gatya_event_flg != 0 &&
								   app.selCurSubPos == 1)
								{
									app.selCurSubPos--;
								}

								if(app.selCurSubPos < 0)
								{
									app.selCurSubPos = 2;
								}
							}
							else if((app.joyCnt & 8) != 0)
							{
								app.selCurSubPos++;

								if(app.gatya_event_flg != 0 &&
								   app.selCurSubPos == 1)
								{
									app.selCurSubPos++;
								}

								if(app.selCurSubPos >= 3)
								{
									app.selCurSubPos = 0;
								}
							}

							/* 戻るカーソル入れ替え */
							if(_len != app.selCurSubPos)
							{
								if(_len != 2 && app.selCurSubPos == 2)
									app.selBtl = 0;

								/* SE */
								snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
							}
						}
					}

					_sub_len = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
					if(_sub_len != 0)
					{
						if(app.menu_flick_jump_idx >= 0)
						{
							app.itemIdxSta = (sbyte)app.menu_flick_jump_idx;
							app.menu_flick_jump_idx = -1;
						}
					}
				}
			}
			/* 全種類の選択 */
			else if(app.selGrp == 2)
			{
				if((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
				{
					_sub_len = get_sc_key_idx(app.joyTrg & 49152);

					if(app.selAsk != _sub_len)
					{
						app.selAsk = _sub_len;
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
					}
					else
						_reset_flg = 1;
				}

				/* 戻る */
				if((app.joyTrg & KEY_DIR_SOFT1) != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

					app.selSys = 0;
					app.menu_title = "ＳＨＯＰ";

					app.sftKeyChg = 4;
				}
				/* 決定 */
				else if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

					if(app.selAsk == 0)
					{
						kakin_menu_save_init(app, 1);

						app.bk_kakin_point = sint_get(app, app.kakin_hensu, 0);
					}
					else
					{
						app.selSys = 0;
						app.sftKeyChg = 4;

						app.menu_title = "ＳＨＯＰ";
					}
				}
				/* メニュー変更 */
				else if((app.joyTrg & (KEY_DIR_1 | KEY_DIR_7)) != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

					app.selAsk = (sbyte)((app.selAsk + 1) & 1);
				}
			}
			/* ３：データ転送 */
			else if(app.selGrp == 3)
			{
				if((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
				{
					_sub_len = get_sc_key_idx(app.joyTrg & 49152);

					if(app.selAsk != _sub_len)
					{
						app.selAsk = _sub_len;
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
					}
					else
						_reset_flg = 1;
				}

				/* 戻る */
				if((app.joyTrg & KEY_DIR_SOFT1) != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

					app.selSys = 0;
					app.sftKeyChg = 4;
					app.menu_title = "ＳＨＯＰ";
				}
				/* 決定 */
				else if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

					if(app.selAsk == 0)
					{
						kakin_menu_save_init(app, 2);
					}
					else
					{
						app.selSys = 0;
						app.sftKeyChg = 4;

						app.menu_title = "ＳＨＯＰ";
					}
				}
				/* メニュー変更 */
				else if((app.joyTrg & (KEY_DIR_1 | KEY_DIR_7)) != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

					app.selAsk = (sbyte)((app.selAsk + 1) & 1);
				}
			}
			/* ４：ヘルプ */
			else if(app.selGrp == 4)
			{
				if(web_view_ctrl(app) != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

					app.selSys = 0;
					app.sftKeyChg = 4;
					app.menu_title = "ＳＨＯＰ";
				}
			}
			/* ５：現状復帰 */
			else if(app.selGrp == 5)
			{
				if((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
				{
					_sub_len = get_sc_key_idx(app.joyTrg & 49152);

					if(app.selAsk != _sub_len)
					{
						app.selAsk = _sub_len;
						/* SE */
						snd_req_sub(app, MENU_SND_BUTTON_OK, 1);
					}
					else
						_reset_flg = 1;
				}

				/* 戻る */
				if((app.joyTrg & KEY_DIR_SOFT1) != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

					if(app.title_jump == 0)
					{
						if(app.scr_hensu[277] == 9)
						{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
						}
						else
						{
							app.selSys = 0;
							app.sftKeyChg = 4;
						}
					}
					else
					{
						app.title_jump = 0;

						app.gamPha = app.bk_gamPha;

						bgm_req(app, app.bk_bgm);

						app.selSys = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
				}
				/* 決定 */
				else if((app.joyTrg & KEY_DIR_SELECT) != 0 || _reset_flg != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_PAGE_MOVE, 1);

					if(app.selAsk == 0)
					{
						if(app.title_jump == 0)
						{
							kakin_menu_save_init(app, 0);
						}
						else
						{
							review_jump_set(app);

							app.title_jump = 0;

							app.gamPha = app.bk_gamPha;
							bgm_req(app, app.bk_bgm);

							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					}
					else
					{
						if(app.title_jump == 0)
						{
							if(app.scr_hensu[277] == 9)
							{
								app.scr_hensu[276] = 1;
								app.scr_hensu[277] = 0;
							}
							else
							{
								app.selSys = 0;
								app.sftKeyChg = 4;
							}
						}
						else
						{
							app.title_jump = 0;

							app.gamPha = app.bk_gamPha;

							bgm_req(app, app.bk_bgm);

							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					}
				}
				/* メニュー変更 */
				else if((app.joyTrg & (KEY_DIR_1 | KEY_DIR_7)) != 0)
				{
					/* SE */
					snd_req_sub(app, MENU_SND_BUTTON_OK, 1);

					app.selAsk = (sbyte)((app.selAsk + 1) & 1);
				}
			}
		}
	}
}
