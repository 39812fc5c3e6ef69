/*
 * Draws the purchase menu for one frame from the selection state held on app, and does no input
 * handling of its own. selSys picks the top list (0) or a sub-screen (1); selGrp picks which
 * sub-screen; selItm picks the step within it. Besides drawing, it registers touch areas through
 * sys_key_req and through the id argument of draw_win_cur_area, so the ids it passes must match
 * whatever reads them. The background is drawn first, then the balance and count frames, and for
 * some states the method returns after those frames. While a page is dragged sideways, rendering
 * is switched to an offset, unclipped mode around a two-pass page loop and switched back
 * afterwards.
 */
using System; //-- DebugのConsole.WriteLineを使う場合はこれをつけておけばいい

public partial class gameSystem
{

	//---------------------------------------------------------
	//		課金メニュー描画
	//---------------------------------------------------------
	void kakin_menu_draw( GameLib app , int flg )
	{
		// Scratch variables reused by every branch, and their meaning changes per branch: d is
		// usually the window flag word, b the highlight width, c either a text alpha or a running
		// grid-cell counter.
		int		i , j , k , a , b , c , d , e , f;
		int		g , h , r , v , w , x , y , ad , blue_flg;
		// t is the direction of the neighbouring page drawn in the second pass of a page loop, and
		// u is the number of passes; both stay 1 unless a horizontal drag is in progress.
		int		t = 1;
		int		u = 1;
		// Icon pattern pairs, two per top-menu row: info[a*2] goes left of the label and
		// info[a*2+1] right of it. A -1 pair (row 3) means that row gets no icons.
		int[]	info = new int[9] {314,314,85,85,264,264,-1,-1,75};
		string 	str;

		//---- 課金メニュー：描画タイトルリスト
		string[] name_str = new string[] {
			"アイテムを購入する",
			"生成釜に挑戦！！",
			"広告の消去、ＡＮＰを購入する",
			"「広告消去」購入の復元/ＡＮＰ情報の更新",
			"レビューを投稿する",
		};
		// Read three entries per selected top-menu row, starting at selGrp*3; for example selGrp 2
		// shows entries 6, 7 and 8.
		string[] info_str = new string[]	{
			"ＡＮＰを使用してアイテムを購入します。",
			"セーブすると情報が保存されます。",
			"",
			"ＡＮＰや生成チケットを使用して",
			"強力な武器や防具を自動で手に入れることができます。",
			"データセーブ後に、挑戦画面にうつります。",
			"データセーブ後に、購入画面にうつります。",
			"ＡＮＰの購入は有料コンテンツです。",
			"",
			"データセーブ後に、情報取得のため通信を行い、",
			"未反映のＡＮＰがあればアプリへ反映させます。",
			"",
			"Google Playにアクセスします。",
			"",
			"",
		};
	
		// Help lines for a page whose gatya_category_tbl entry is 0; the other categories use
		// gatya_ace_help and gatya_free_help.
		string[] gatya_help = new string[]	{
			"生成チケットやＡＮＰで、強力な防具・結晶石などを",
			"入手できます。データセーブ後に、挑戦画面にうつります。",
			"ＡＮＰをつかった【武器生成】は、後ほど解放されます。",
		};
		string[] review_btn_str = new string[]	{
			"レビューを書く",
			"戻る",
		};
		
		// Entries 0 and 1 label the two tabs on the selection page; entries 2 and 3 label the two
		// buttons of a page whose category is neither 0 nor 1 (tab_str[2 + a]).
		string[] tab_str =	{
			"説明","リスト",
			"生成チケット１枚で１回挑戦！","生成チケット１０枚で１１回挑戦！",
		};

		// Setting bit 4096 in flg skips all drawing for this frame, including the background.
		if( (flg & 4096) != 0 ) return ;
		
		// The background goes first so every frame and string below is drawn over it.
		draw_menu_back(app);

		// Both frames and the early return below are skipped entirely when title_jump is nonzero.
		if(app.title_jump == 0)
		{
			//---- ＡＮＰ表示枠
			if( app.selSys == 0 && app.sys_save[KEY_DIR_ASTER] != 0 )
			{
				// The balance frame appears only on the top list before any sub-menu opens, or on
				// shop page 1 before a generation run starts.
				if( app.kakin_shop_flg == 0 && app.mnuFlg == 0 ||
					app.kakin_shop_flg == 1 && app.kakin_gatya_flg == 0 )
				{
					window_draw( app , 6 , 8 , 948 , 102 , 4 , 1 , 100 );
				}
			}
			
			//---- 所持アイテム数表示枠
			if( app.scr_hensu[277] != 9 )
			{
				// The count frame is hidden when scr_hensu[277] is 9, and in generation mode it is
				// also hidden on the help (selItm 3) and candidate (selItm 4) screens.
				if( app.kakin_shop_flg == 1 && ( app.kakin_gatya_flg == 0 ||
						app.selGrp == 1 && app.selItm != 4 && app.selItm != 3 && app.selSys != 0 ) ||
					app.kakin_shop_flg == 0 && app.mnuFlg == 0
					)
				{
					// Outside the generation screens the balance sits bottom right. Inside them a
					// smaller box sits top right, and it is only drawn while the page is not being
					// dragged (menu_pos_add_x 0).
					if( app.selGrp != 1 || app.kakin_gatya_flg == 0 )
					{
						window_draw( app , 627 , 581 , 194 , KEY_DIR_ALL  , 1 , 4 , 100 );
						draw_ptn( app , 264 , 655 , 593 );
						__setColor( app , 0xffffff );
						draw_kazu_str_sub( app , sint_get( app , app.kakin_hensu , 0 ) ,
												1 , 770 , 597 , 1 , 8 , KEY_DIR_5 );
					}
					else if( app.menu_pos_add_x == 0 )
					{
						window_draw( app , 766 , 0 , 194 , 62  , 1 , 4 , 100 );
						// e = 1 selects the same row of gatya_category_tbl that ad = 1 selects
						// further down.
						e = 1;

						// A category-2 page shows the count of held item 536 followed by "枚". Any
						// other category shows the balance returned by sint_get(app,
						// app.kakin_hensu, 0).
						if( gatya_category_tbl[e, app.itemIdxSta] == 2 )
						{
							//---- チケット所持数
						   	draw_ptn( app , 265 , 792 , KEY_DIR_3 );
							__setColor( app , 0xffffff );
							draw_kazu_str_sub( app , get_have_item_num(app,536,0,0) ,
													1 , 878 , KEY_DIR_7 , 1 , 8 , KEY_DIR_5 );
							drawString_sub( app , "枚" , 902 , KEY_DIR_7 , 8 );
						}
						else
						{
							//---- ＡＮＰ
							draw_ptn( app , 264 , 792 , KEY_DIR_6 );
							__setColor( app , 0xffffff );
							draw_kazu_str_sub( app , sint_get( app , app.kakin_hensu , 0 ) ,
													1 , 902 , KEY_DIR_7,1,8,KEY_DIR_5 );
						}
					}
				}
			}
		
			// In these states only the background and frames are drawn for this frame; nothing
			// below runs.
			if( app.kakin_shop_flg == 0 && app.mnuFlg != 0 ||
					app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 ||
					app.selGrp == 1 && app.selItm == 0 && app.selSys == 0 && app.kakin_gatya_flg > 0
				)
				return ;
		}

		if( app.selSys == 0 )
		{
			//---- メニュー
			if( app.sys_save[KEY_DIR_ASTER] == 0 )
			{
				__setColor( app , 0xffffff );
				setShadowColor(app , 0x00 );
			 	drawString_sub( app , "ここでは、ゲームをより楽しんでいただくためのアイテムを入手できます。" , 480 , 106 , 9 );
                // string.Format only inserts a fixed name here, so each line reads the same as if
                // written as a literal.
                str = string.Format("アイテム入手には「{0}」を消費します。", "ＡＮＰ");
                drawString_sub(app, str, 480, 132, 9);
                str = string.Format("「{0}」はゲーム内で入手されるほか、追加でご購入いただくこともできます。", "ＡＮＰ");
                drawString_sub(app, str, 480, 158, 9);
			 	__setColor( app , 0xff432e );
			 	drawString_sub( app , "【ご注意】" , 480 , 210 , 9 );
			 	__setColor( app , 0xffffff );
                str = string.Format("{0}ご購入時には通信が発生しますが、通信トラブルなどの原因により、", "ＡＮＰ");
                drawString_sub(app, str, 480, 262, 9);
                str = string.Format("まれに{0}の購入が失敗することがあります。", "ＡＮＰ");
                drawString_sub(app, str, 480, 288, 9);
			 	drawString_sub( app , "この場合はお手数ですが、タイトル画面の「攻略／お問い合わせ」などから" , 480 , 314 , 9 );
			 	drawString_sub( app , "KEMCOユーザサポートにご連絡下さい。トラブル解決のご案内を致します。" , 480 , 340 , 9 );
			 	
			 	//---- カーソル付き選択窓
			 	draw_win_cur_area( app , 138 , 420 , 684 , 80 , 16400 , 4 , 100,14 );
			 	__setColor( app , 0xffff00 );
			 	drawString_sub( app , "ＯＫ" , 480 , 448 , 9 );
			}
			else
			{
				// The row spacing depends on how many rows are shown: 90 for five rows,
				// KEY_ALL_WORK_IDX otherwise. Row a's top is 135 + a*g, so with five rows row 2
				// starts at 135 + 180 = 315.
				e = app.selMax;
				if( e == 5 )
				{
					g = 90;	//---- 間隔
				}
				else
				{
					g = KEY_ALL_WORK_IDX;	//---- 間隔
				}
				h = 135; //---- 表示オフセット

				//---- メニューリスト
				for( a = 0 ; a < e ; a ++ )
				{
					f = h + a*g;
					d = KEY_DIR_2;
					b = 0;

					__setColor( app , 0xffffff );
					c = 100;
					setShadowColor( app , 0x00 );
					// The selected row gets flag 16384, highlight width 4 and yellow text.
					if( a == app.selGrp )
					{
						d |= 16384;
						__setColor( app , 0xffff00 );
						b = 4;
					}
					// Row 2 is shown disabled once the balance reaches 15000. It turns grey, its
					// flags are reset to KEY_DIR_2 keeping only the selection bit, and its alpha
					// becomes KEY_DIR_ANA_ALL.
					if( a == 2 && sint_get( app , app.kakin_hensu , 0 ) >= 15000 )
					{
						__setColor( app , 0x949494 );
						d= KEY_DIR_2 | ( d & 16384 );
						c = KEY_DIR_ANA_ALL;
					}
					// Rows get touch ids 14 + a only while no dialog is open and koukoku_buy_chk
					// is 0; id 0 is passed otherwise.
					draw_win_cur_area( app , 138 , f , 684 , 80 , d , b , c,
									( app.dialogFlg == 0 && app.koukoku_buy_chk == 0 ) ? 14+a : 0 );

					// Rows 2 and 3 draw shorter labels than their name_str entries.
					str = name_str[a];
					if( a == 2 ) str = "ＡＮＰを購入する";
					if( a == 3 ) str = "ＡＮＰ情報の更新";
					
					drawString_sub( app , str , 480 , f + KEY_DIR_14 , 9 );

					// The icons are placed relative to the measured label width, left edge at 480
					// - width/2 - KEY_SENSOR_INIT - 10 and right at 480 + width/2 + 10. Row 2
					// passes 130 for both size arguments and the other rows pass 80.
					if( info[a*2] != -1 )
					{
						if( a == 2 )
						{
							draw_ptn_sub( app , info[a*2] , 
											480 - str_getWidth(str)/2 - KEY_SENSOR_INIT-10 , f + KEY_DIR_4 ,
											130 , 130 , 0 );
							draw_ptn_sub( app , info[a*2+1] , 
											480 + str_getWidth(str)/2 + 10 , f + KEY_DIR_4 ,
											130 , 130 , 0);
						}
						else
						{
							draw_ptn_sub( app , info[a*2] , 
											480 - str_getWidth(str)/2 - KEY_SENSOR_INIT-10 , f + 10 ,
											80 , 80 , 0 );
							draw_ptn_sub( app , info[a*2+1] , 
											480 + str_getWidth(str)/2 + 10 , f + 10 ,
											80 , 80 , 0);
						}
					}
				}
				
				__setColor( app , 0xffffff );
				setShadowColor( app , 0x00 );
				// While the selected row is the disabled row 2, a limit message replaces that
				// row's info_str lines.
				if( app.selGrp == 2 && sint_get( app , app.kakin_hensu , 0 ) >= 15000 )
				{
					drawString_sub( app , "ＡＮＰの所持制限を超えています。" , 480 , KEY_DIR_4 , 9 );
					drawString_sub( app , "ＡＮＰを消費した後、新たにＡＮＰを" , 480 , KEY_DIR_MENU , 9 );
					drawString_sub( app , "ご購入ください。" , 480 , 74 , 9 );
				}
				else
				{		
					drawString_sub( app , info_str[app.selGrp * 3 ] , 480 , KEY_DIR_4 , 9 );
					// For rows above 1, the second and third help lines switch to 0xfff787, while
					// the first stays white.
					if( app.selGrp > 1 ) __setColor( app , 0xfff787 );
					drawString_sub( app , info_str[app.selGrp * 3 + 1] , 480 , KEY_DIR_MENU , 9 );
					drawString_sub( app , info_str[app.selGrp * 3 + 2] , 480 , 74 , 9 );
				}
			}
			
			// While koukoku_buy_chk is 2 the screen is darkened and a notice window is shown.
			if( app.koukoku_buy_chk == 2 )
			{
				fillRectRGB(0,0,960,640 , unchecked((int)0xb2000000) , 0 , 1);

				// While genCnt counts down, the window grows by the factor (5 -
				// genCnt)*KEY_DIR_6/100. Its x is 480 minus half the scaled width of 718 and its y
				// is 320 minus half the scaled height of 280, so it stays centred on 480,320.
				if( app.genCnt > 0 )
				{
					window_draw( app ,
								480 - 359 * ( 5-app.genCnt ) *KEY_DIR_6/100,320 - 140*(5-app.genCnt)*KEY_DIR_6/100,
								 718 * ( 5-app.genCnt ) *KEY_DIR_6/100,280*( 5-app.genCnt)*KEY_DIR_6/100,
							128 , 2 , 100 );
				}
				else
				{
					window_draw( app , 121 , 180 , 718 , 280 , 128 , 2 , 100 );
				
					// Once the window is fully open, the whole screen is registered as touch id
					// 14.
					sys_key_req( 14 , -screen_ofx , 0 , screen_width , 640 , 1 , 2 );
					__setColor( app , 0xffffff );
					setShadowColor( app , 0x00 );
					f = 239;
					drawString_sub( app , "広告表示が消去されました。" , 480 , f , 9 );
					drawString_sub( app , "どこでもバトルでＨＰやＭＰを回復できる" , 480 , f + 60 , 9 );
					__setColor( app , 0xff0000 );
					drawString_sub( app , "動画広告は、広告を解除しても表示されます。" , 480 , f+90 , 9 );
					__setColor( app , 0xffffff );
					drawString_sub( app , "（オプションで動画広告を非表示にすることも可能です）" , 480 , f+KEY_ALL_WORK_IDX , 9 );
				}
			}
			
		}
		else if( app.selSys == 1 )
		{
			//---- 購入
			if( app.selGrp == 0 )
			{
				// Item purchase steps: selItm 0 is the save notice with one button, 1 is the
				// two-way choice, 5 is the save confirmation and 6 is the cancelled notice.
				if( app.selItm == 0 )
				{
					window_draw( app , 6 , 192 , 948 , 62 , 4 , 1 , 100 );
					
					__setColor( app , 0xffffff );
					drawStringCenter( "ＡＮＰでの買い物終了後" , 480 , 200 );
					drawStringCenter( "データのセーブが必要となります｡" , 480 , 224 );
					
					//---- カーソル付き選択窓
					a = 16400;
					draw_win_cur_area( app , 138 , 320 , 684 , 80 , a , 4 , 100,14 );
					__setColor( app , 0xffff00 );
					setShadowColor( app , 0x00 );
					
					 drawString_sub( app , "買い物画面へ進む" , 480 , 348 , 9 );
				}
				else if( app.selItm == 1 )
				{
					string[] ask_str1= { "アイテム購入" , "買い物終了"};
					
					// Two stacked buttons 90 px apart; the one at index selAsk is highlighted and
					// they report ids 14 and 15.
					for( a = 0 ; a < 2 ; a ++ )
					{
						b = 0;
						d= KEY_DIR_2;
						__setColor( app , 0xffffff );
						setShadowColor( app , 0x00 );
						if( app.selAsk == a )
						{
							__setColor( app , 0xffff00 );
							d |= 16384;
							b = 4;
						}
						
						draw_win_cur_area( app , 138 , 270 + a*90 , 684 , 80 , d , b , 100,14 + a );
						drawString_sub( app , ask_str1[a] , 480 , 298 + a*90 , 9 );
					}
				}
				else if( app.selItm == 5 )
				{
					__setColor( app , 0xffffff );
					drawStringCenter( "現在のデータをセーブします｡" , 480 , 150 );
					drawStringCenter( "｢いいえ｣を選ぶと購入結果は" , 480 , 280 );
					drawStringCenter( "全てキャンセルされます。　" , 480 , 304 );
					
					for( a = 0 ; a < 2 ; a ++ )
					{
						b = 0;
						d= KEY_DIR_2;
						__setColor( app , 0xffffff );
						setShadowColor( app , 0x00 );
						if( app.selAsk == a )
						{
							__setColor( app , 0xffff00 );
							d |= 16384;
							b = 4;
						}

						draw_win_cur_area( app , 138 , 370 + a*90 , 684 , 80 , d , b , 100 , 14+a);
						// The ask_str index is reversed, so the top button (a = 0, id 14) draws
						// ask_str[1].
						drawString_sub( app , ask_str[1-a] , 480 , 398 + a*90 , 9 );
					}
				}
				else if( app.selItm == 6 )
				{
					__setColor( app , 0xffffff );
					drawStringCenter( "データのセーブを" , 480 , 150 );
					drawStringCenter( "キャンセルしました｡" , 480 , 174 );

					__setColor( app , 0xffff00 );
					setHutiColor( app , 0x00 );
					b = 5;
					drawString_sub( app , "アイテムの購入は" , 480 , 250 , b );
					drawString_sub( app , "キャンセルされました｡" , 480 , 274 , b );
					
					//---- カーソル付き選択窓
					 draw_win_cur_area( app , 138 , 420,684,80 , 16400 , 4 , 100 ,14);
					 __setColor( app , 0xffff00 );
					 setHutiColor( app , 0x00 );
					 drawString_sub( app , "購入選択画面に戻る" , 480 , 448 , 5 );
				}
			}
			else if( app.selGrp == 1 )
			{
				// selItm 8 draws nothing in this group beyond the frames drawn earlier.
				if( app.selItm == 8 )
				{
					return;
				}
				
				// ad = 1 is the gatya_category_tbl row used for every category lookup in this
				// group.
				ad = 1;
				if( app.selItm == 3 )
				{
					//---- 生成釜のヘルプ画面
					__setColor( app , 0xffffff );
					setShadowColor( app , 0x00 );
					
					// The help text is chosen by the category of the page at itemIdxSta. Its lines
					// start at y 76 and step by KEY_DIR_16, and the yellow note sits at 496 for
					// category 0 and at 376 otherwise.
					if( gatya_category_tbl[ad,app.itemIdxSta] == 0 )
					{
						for(c=0;c < gatya_help.Length;c++)
						{
							drawString_sub(app,gatya_help[c],480,76 + c*KEY_DIR_16 , 9 );
						}
						if( app.gatya_event_flg != 0 )
						{
							__setColor( app , 0xffff00 );
							drawString_sub( app , "初回サービスの【武器生成】ではレアのアイテムしか当たりません。" ,480,496 , 9 );
						}
					}else if( gatya_category_tbl[ad,app.itemIdxSta] == 1 )
					{
						for(c=0;c < gatya_ace_help.Length;c++)
						{
							drawString_sub(app,gatya_ace_help[c],480,76 + c*KEY_DIR_16 , 9 );
						}
						
						if( app.gatya_event_flg != 0 )
						{
							__setColor( app , 0xffff00 );
							drawString_sub( app , "初回サービスの【武器生成】ではレアのアイテムしか当たりません。" ,480,376 , 9 );
						}
					}else{
							for(c=0;c < gatya_free_help.Length;c++)
						{
							drawString_sub(app,gatya_free_help[c],480,76 + c*KEY_DIR_16 , 9 );
						}
						
						if( app.gatya_event_flg != 0 )
						{
							__setColor( app , 0xffff00 );
							drawString_sub( app , "初回サービスの【武器生成】ではレアのアイテムしか当たりません。" ,480,376 , 9 );
						}					
					}
				}
				else if( app.selItm == 4 )
				{
					
					//---- 生成釜の候補表示
					e = app.mnuMax;

					//---- 飛んでいる先まで移動
					if( app.menu_flick_jump_idx >= 0 )
					{
						// While menu_flick_jump_idx is 0 or more, the page indicator shows that
						// target with zero offset; otherwise it shows itemIdxSta shifted by the
						// live drag offset.
						page_window_draw( app , 480 , KEY_DIR_9 , KEY_DIR_14 , KEY_DIR_22 , 
										  e , app.menu_flick_jump_idx , 0,960 );
					}
					else
					{
						page_window_draw( app , 480 , KEY_DIR_9 , KEY_DIR_14 , KEY_DIR_22 , 
										  e , app.itemIdxSta , app.menu_pos_add_x, 960 );
					}
					window_draw( app , 6 , USER_KEY_BUTTON_MAX , 948 , 570 , 4 , 1 , 100 );
					
					x = w = 0;
					y = f = 0;

					// The whole screen is registered as the drag area so a horizontal flick can be
					// picked up anywhere.
					drag_area_set( 0 , -screen_ofx , -screen_ofy , screen_width,screen_height , 0 , 0 , 0 , 0,0,0,0 , 0);

					//---- 上下スクロールバー
					if( app.menu_pos_add_x != 0 )
					{
						// During a drag, pending draws are flushed and the 2D layer is
						// re-initialised at the camera offset with clipping off. The origin is
						// shifted back by the screen offsets and u = 2, so both the current and
						// the neighbouring page are drawn. The state is restored after the loop.
						req_flush( 1 );
						g2d_req_init( layer_zoom[cam_layer] ,
										w + screen_ofx , f - screen_ofy , 960 , 640 , 480,320 );
						clip_enable_flg = false;
						w -= 0 + screen_ofx;
						f -= 0 + screen_ofy;
						u = 2;
					}

					__setColor( app , 0xffffff );
					setShadowColor( app , 0x00 );
					i = app.itemIdxSta;
					v = i * KEY_DIR_6;

					// Pass 0 draws page i at the drag offset. Pass 1 draws the neighbour 960 px
					// away: with offset 200 on page 1, t becomes -1, so page 0 is drawn at 200 -
					// 960 = -760. During a jump, the neighbour is the jump target instead.
					for( r = 0 ; r < u ; r ++ )
					{
						x = w + app.menu_pos_add_x;
						
						if( r != 0 && app.menu_pos_add_x > 0 ) t = -1;
						if( app.menu_flick_jump_idx >= 0 && r > 0 ) i = app.menu_flick_jump_idx;
						else
						{
							i += r * t;
						}
						v = i * KEY_DIR_6;

						x += 960 * ( r * t );
						y = f;

						//---- 挑戦画面のリスト描画

						if( gatya_category_tbl[ad,app.selEqu] != 1 )
						{
							if( i == 0 )
							{
								__setColor( app , 0xffff00 );
								drawString_sub( app , "出現する武器" , x + 480 , y + 76 - 2 , 9 );
								c = 0;
								//---- 武器出現率
								k = i;
								j = 0;
								while( j < 4 )
								{
									if( app.shop_price_list[k+j] > 0 )
									{
										str = gatya_rare_str_tbl[j];
										if( gatya_category_tbl[ad,app.selEqu] == 0 )
										{
											str = gatya_rare_str_tbl[j+1];
										}

										__setColor( app , 0xffff00 );
										drawString_sub( app , str + "出現確率【"
													   + get_str_large_num(app,gatya_rare_tbl[0][app.selOpt][j],1) +"％】" ,
													   x + 480 , y + 102 - 2 + c/4*KEY_DIR_14, 9);
										// c counts cells of a 4-column grid: a header takes a full
										// row, and items go to x + 80 + (c % 4)*205 on row c/4.
										// After five items c is 9, and rounding gives (9 + 3)/4*4
										// = 12, so the next header starts row 3.
										c += 4;
										setFont(0,KEY_DIR_4);
										__setColor( app , 0xffffff );
										for(b=0;b<app.shop_price_list[k+j];b++)
										{
											drawString_sub( app , item_nam_tbl[app.have_item_list[j * KEY_DIR_6 + b]] , x + 80 + c % 4 * 205 , y + 102 - 2 + c/4*KEY_DIR_14 , 8);
											c ++;
										}
										setFont(0,KEY_DIR_10);
										c = (c+3)/4*4;
									}
									j ++;
								}
							}
							else if( i == 1 )
							{
								__setColor( app , 0xffff00 );
								setFont(0,KEY_DIR_10);
								drawString_sub( app , "付与される効果" , x + 536 - KEY_DIR_MAX , y + 76 , 9 );
								c = 0;
								blue_flg = 0;
								setFont(0,KEY_DIR_4);
								//---- スロット数
								for( j = 0 ; j < gatya_op_tbl[app.selOpt].Length ; j ++ )
								{
									__setColor( app , 0xffff00 );
									setFont(0,KEY_DIR_10);
									drawString_sub( app , "付与確率【" + get_str_large_num(app,gatya_rare_tbl[1][app.selOpt][j] , 1) +"％】" ,
										x + 536 - KEY_DIR_MAX , y + 102 + c/3*KEY_DIR_15+j*KEY_DIR_15,9 );
									setFont(0,KEY_DIR_4);
									c += 3;
									for(k=0;k< gatya_op_tbl[app.selOpt][j].Length;k++)
									{
										__setColor( app , 0xffffff );
										// Option ids 9, 10 and 11 are drawn cyan and set blue_flg,
										// which adds the footnote below the list. add_para_name is
										// indexed by id - 1.
										if( gatya_op_tbl[app.selOpt][j][k] == 9 || gatya_op_tbl[app.selOpt][j][k] == 10 || gatya_op_tbl[app.selOpt][j][k] == 11 )
										{
											__setColor( app , 0x00ffff );
											blue_flg = 1;
										}

										drawString_sub( app , add_para_name[gatya_op_tbl[app.selOpt][j][k] - 1] ,
											x + 536 - KEY_DIR_MAX - 200 + c % 3 * 200 , y + 102 + c/3*KEY_DIR_15+j*KEY_DIR_15 , 9);
										c ++;
									}
									c = (c + 1 )/3*3;
								}
								setFont(0,KEY_DIR_10);
								if( blue_flg > 0 )
								{
									__setColor( app , 0x00ffff );
									drawString_sub( app , "青文字の項目は、生成釜だけで付与される効果です。" ,
										   x + 536 - KEY_DIR_MAX , y + 476 + KEY_DIR_26 , 9);
								}
							}
							else
							{
								__setColor( app , 0xffff00 );
								setFont(0,KEY_DIR_10);
								drawString_sub( app , "付与される強さ" , x + 400 - KEY_DIR_ANA_ALL , y + 76 + KEY_DIR_6 , 9 );
								drawString_sub( app , "付与されるレア度" , x + 400 - KEY_DIR_ANA_ALL + 260 , y + 76 + KEY_DIR_6 , 9 );
								
								//---- スロット数
								k = 0;
							// k shifts the rarity labels up one for category 0, matching the shift
							// used on the list page.
							if( gatya_category_tbl[ad,app.selEqu] == 0 ) k = 1;
									setFont(0,KEY_DIR_4);
									__setColor( app , 0xffffff );
								for( j = 0 ; j < gatya_atk_tbl[app.selOpt].Length ; j ++ )
								{
									drawString_sub( app , gatya_rare_str_tbl[j + k] ,
											x + 400 - KEY_DIR_ANA_ALL + 260 , y + 76 + KEY_DIR_6 + KEY_DIR_15 + j*KEY_DIR_15,9 );
									drawString_sub( app , string.Format("＋{0}",get_str_large_num(app,gatya_atk_tbl[app.selOpt][j] , 1)),
										x + 400 - KEY_DIR_ANA_ALL , y + 76 + KEY_DIR_6 + KEY_DIR_15 + j* KEY_DIR_15 , 9);
								}
								setFont(0,KEY_DIR_10);
								__setColor( app , 0xffff00 );
								drawString_sub( app , "付与サブスロットの数" , x + 400 - KEY_DIR_ANA_ALL , y + 76 + KEY_DIR_6 + 174 , 9 );
								drawString_sub( app , "付与されるレア度" , x + 400 - KEY_DIR_ANA_ALL + 260 , y + 76 + KEY_DIR_6 + 174 , 9 );
								setFont(0,KEY_DIR_4);
								__setColor( app , 0xffffff );
								for( j = 0 ; j < gatya_op_num_tbl[app.selOpt].Length ; j ++ )
								{
									drawString_sub( app , gatya_rare_str_tbl[j + k] ,
											x + 400 - KEY_DIR_ANA_ALL + 260 , y + 76 + KEY_DIR_6 + 203 + j*KEY_DIR_15,9 );
									c = gatya_op_num_tbl[app.selOpt][j];
									drawString_sub( app , get_str_large_num(app,c , 1) ,
										x + 400 - KEY_DIR_ANA_ALL , y + 76 + KEY_DIR_6 + 203 + j* KEY_DIR_15 , 9);
								}
								setFont(0,KEY_DIR_10);
								__setColor( app , 0xffff00 );
								drawString_sub( app , "付与サブスロットのレベル" , x + 400 - KEY_DIR_ANA_ALL , y + 76 + KEY_DIR_6 + 348 , 9 );
								drawString_sub( app , "付与確率" , x + 400 - KEY_DIR_ANA_ALL + 260 , y + 76 + KEY_DIR_6 + 348 , 9 );
								setFont(0,KEY_DIR_4);
								__setColor( app , 0xffffff );
								// Sub-slot levels are listed only for rows whose probability in
								// gatya_rare_tbl[2] is positive, so zero-probability levels leave
								// a blank line.
								for( j = 0 ; j < gatya_rare_tbl[2][app.selOpt].Length ; j ++ )
								{
									if( gatya_rare_tbl[2][app.selOpt][j] > 0 )
									{
										drawString_sub( app , get_str_large_num(app,gatya_rare_tbl[2][app.selOpt][j] , 1) +"％",
											x + 400 - KEY_DIR_ANA_ALL + 260 , y + 76 + KEY_DIR_6 + 377 + j*KEY_DIR_15,9 );
										drawString_sub( app , string.Format("{0}" ,get_str_large_num(app,gatya_op_lv_tbl[app.selOpt][j] , 1)),
											x + 400 - KEY_DIR_ANA_ALL , y + 76 + KEY_DIR_6 + 377 + j* KEY_DIR_15 , 9 );
									}
								}
							}
						}
						else
						{
							// Item list for category 1. d counts the items already drawn, so ids
							// are read at stride 7: a first group of three uses indices 0, 7 and
							// 14, and the next group starts at 21.
							k = 0;
							c = 0;
							d = 0;

							//---- アイテムの出現率
							j = 0;
							while( j < 4 )
							{
								if( app.shop_price_list[k + j] > 0 )
								{
									__setColor( app , 0xffff00 );
									setFont(0,KEY_DIR_10);
									drawString_sub( app , "出現する防具" , x + 480 , y + 76 - 2 , 9 );
									// The rarity label here is offset by selOpt as well as the
									// group index.
									str = gatya_rare_str_tbl[ app.selOpt + j ];
									drawString_sub( app , str + "の出現確率【" + get_str_large_num(app,gatya_rare_tbl[3][app.selOpt][j],1) +"％】" , x + 480 , y + 102 - 2 + c/4*KEY_DIR_14, 9);
									c += 4;
									__setColor( app , 0xffffff );
									setFont(0,KEY_DIR_4);
									for( b = 0 ; b < app.shop_price_list[k + j] ; b ++ )
									{
										drawString_sub( app , item_nam_tbl[app.have_item_list[ d * 7 + b * 7 ] ] , x + 80 + c % 4 * 205 , y + 102 - 2 + c/4*KEY_DIR_14 , 8);
										c ++;
									}
									d += b;
									setFont(0,KEY_DIR_10);
									c = (c+3)/4*4;
								}
								j ++;
							}
						}
					} //---- 左右描画ループ

					//---- 左右スクロールバー
					if( app.menu_pos_add_x != 0 )
					{
						// This undoes the drag setup: the default 2D layer is re-initialised and
						// clipping is turned back on.
						req_flush( 1 );
						g2d_req_init( layer_zoom[cam_layer] );
						
						clip_enable_flg = true;
					}

					if( gatya_category_tbl[ad,app.selEqu] != 1 )
					{
						__setColor( app , 0xffffff );
						// The arrows bob by sysTim/4 % 4 pixels and report KEY_DIR_SC_UP and
						// KEY_DIR_SC_DN; category 1 has no arrows.
						draw_ptn_sub2( app , 244 , 10 - app.sysTim / 4 % 4 , 288 , 100 , 100 , 0 , 70,100, 0,0,0,0,0,0 );
						sys_key_req( KEY_DIR_SC_UP , 10 , 290 , KEY_DIR_ANA_ALL , 60 , 1 , 2 );
						draw_ptn_sub2( app , 245 , 900 + app.sysTim / 4 % 4 ,288 , 100 , 100 , 0 , 70,100, 0,0,0,0,0,0);
						sys_key_req( KEY_DIR_SC_DN , 895 , 290 , KEY_DIR_ANA_ALL , 60 , 1 , 2 );
					}
				}
				else if( app.selItm == 5 || app.selItm == 6 || app.selItm == 10 )
				{
					// "生成中" is shown for selItm 10, and for selItm 5 only while genCnt is 0.
					if( app.selItm == 10 || ( app.selItm == 5 && app.genCnt == 0) )
					{
						drawString_sub( app , "生成中････" , 480 , KEY_DIR_ASTER , 9 );
					}
					
					// selItm 6 shows a blocking message over a darkened screen, with the whole
					// screen as touch id 14.
					if( app.selItm == 6 )
					{
						//---- 画面をグレー色にする
						fillRectRGB(0,0,960,640 , 0x7f000000 , 0 , 1);
						
						window_draw( app , 8 , 205 , 944 , 230 , 1, 5 , 100 );
						 __setColor( app , 0xffffff );
						 drawString_sub( app , "武器がいっぱいなので、これ以上生成釜に挑戦できません。" , 480, 307 , 9);
						draw_ptn( app , 204 , 860 , 355 + app.sysTim / 4 % 5 );

						sys_key_req( 14 , -screen_ofx , -screen_ofy , screen_width , screen_height , 1 , 2);
					}
					else
					{
						// While genCnt is 0 a skip button with id 18 is drawn. When gatya_skip_flg
						// is already set, not_flip_cnt is set to 1 instead.
						if( app.genCnt == 0 )
						{
							//----- 閉じるボタン
							if( app.gatya_skip_flg == 0 )
							{
								b = 0;
								d = KEY_DIR_2;
								__setColor( app , 0xffffff );
								setShadowColor( app , 0x00 );

								// The skip button is highlighted only while sys_save[KEY_DIR_17]
								// is nonzero.
								if( app.sys_save[KEY_DIR_17] != 0 )
								{
									__setColor( app , 0xffff00 );
									d |= 16384;
									b = 4;
								}
								draw_win_cur_area( app , 750 , 480 , 200 , 70 , d , b , 100 , 18 );
								drawString_sub( app , "スキップ" , 850, 502 , 9 );
							}
							else
							{
								app.not_flip_cnt = 1;
							}
						}
						else if( app.genCnt == 1 ) 
						{
							//---- 画面をグレー色にする
							fillRectRGB(0,0,960,640 , 0x7f000000 , 0 , 1);
							
							window_draw( app , 8 , 205,944 , 230 , 1 ,5 , 100);
							a = 0;
							// The rarity label and icon index are shifted up one unless
							// kakin_gatya_flg is 1. The icon pattern is 362 + gatya_rare + a.
							if( app.kakin_gatya_flg != 1 ) a = 1;
							__setColor( app , 0xffff00 );
							drawString_sub( app , "【" + gatya_rare_str_tbl[app.gatya_rare + a] + "】" , 480 , 227 , 9 );
							draw_ptn( app , 362 + app.gatya_rare + a , KEY_DIR_MOVE , 281);
							__setColor( app , 0xffffff );
							if( app.kakin_gatya_mode == 0 )
							{
								_code_drawString2( app , app.code_put_work_str[0] , 480 , 279 , 0 , 1 , 0);
								draw_ptn( app , 204 , 860 , 355 + app.sysTim / 4 % 5 );
								
								// For a single result, bits 8–15 of scr_hensu[1700 + selUse] go to
								// get_wep_slot_num and wep_option_draw. The options are centred,
								// so three slots start at 480 - 2*60 = 360.
								a = get_wep_slot_num(app , (short)((app.scr_hensu[1700 + app.selUse] >> 8) & 0xff) ) ;
								
								if( a > 0 )
								{
									wep_option_draw( app , 480 - (a - 1)*60 , 316 , (short)((app.scr_hensu[1700 + app.selUse] >> 8) & 0xff) , 3 );
								}
								window_draw( app , 6 , 123 , 948 , 74 , 4 , 1 , 100 );
								// The low byte plus 100 selects two description lines at (d<<1)
								// and (d<<1)+1; a low byte of 5 reads entries 210 and 211.
								d = (short)(app.scr_hensu[1700 + app.selUse] & 0xff) + 100;
								for( b = 0 ; b < 2 ; b ++ )
								{
									drawString_sub( app , get_quest_setumei_chg(app,item_setumei_tbl[(d<<1)+b]) , 480 , 138 + b*KEY_DIR_18 - 6 , 9);
								}
							}
							else
							{
								// For multiple results, generate_data[0] lines are stacked. The
								// block is lifted by (count - 1)*KEY_DIR_2 so it stays centred
								// around y 279.
								for( a =0;a<app.generate_data[0];a++)
								{
									drawString_sub( app , app.code_put_work_str[a] , 
										480 , 279 - (app.generate_data[0]-1)*KEY_DIR_2+ a*KEY_DIR_18, 9);
								}
								drawString_sub( app , "を手に入れました！" , 480 , 327 , 9 );
								draw_ptn( app , 204 , 860 , 355 + app.sysTim / 4 % 5 );
							}
							
							sys_key_req( 14 , -screen_ofx , -screen_ofy , screen_width , screen_height , 1 , 2);
						}
						else
						{
							// For later genCnt values a continue prompt is drawn unless a dialog
							// is already open. Its cost line depends on kakin_gatya_flg,
							// kakin_gatya_mode and gatya_renzoku_flg.
							if( app.dialogFlg == 0 )
							{
								//---- 画面をグレー色にする
								fillRectRGB(0,0,960,640 , 0x7f000000 , 0 , 1);
				
								//---- 続けて、挑戦しますか？
								sel_window_draw(app, 8 , 205 , menu_sel_str_tbl[KEY_DIR_26] ,	menu_sel_ans_str_tbl[KEY_DIR_26] , 2 , app.selPos ,14,0);
					
								__setColor( app , 0xffffff );
								drawString_sub( app , "続けて、挑戦しますか？" , 480 , 227 , 9 );
								__setColor( app , 0xfff787 );
								if( app.kakin_gatya_flg == 1 )
								{
									//---- Eチケット
									if( app.gatya_renzoku_flg != 0 )
										drawString_sub( app , string.Format("生成チケット{0}枚消費" ,
											get_str_large_num(app,gatya_10_price_tbl[0],1)) , 480 , 259 , 9);
									else
										drawString_sub( app , "生成チケット１枚消費" , 480 , 259 , 9);
								}else if( app.kakin_gatya_mode == 0 )
								{
									//---- ＡＮＰ
									if( app.gatya_renzoku_flg != 0 )
										drawString_sub( app , string.Format("{0}ＡＮＰ消費" ,
											get_str_large_num(app,gatya_10_price_tbl[1],1)) , 480 , 259 , 9);
									else
										drawString_sub( app , string.Format("{0}ＡＮＰ消費",
												get_str_large_num(app,gatya_price_tbl[app.selOpt],1)),480 , 259 , 9);
								}
								else
								{
									if( app.gatya_renzoku_flg != 0 )
										drawString_sub( app , string.Format("{0}ＡＮＰ消費",
											get_str_large_num(app,gatya_10_price_tbl[2],1)) , 480 , 259 , 9);
									else
										drawString_sub( app , string.Format("{0}ＡＮＰ消費" ,
												get_str_large_num(app,gatya_price_tbl[3],1)),480 , 259 , 9);
								}
							}
						}

						// Queued 2D requests are drawn after any of selItm 5 or 10.
						draw_2d_req_draw( app );
					}
				}
				else
				{
					// The selection page has three pages (e = 3).
					e = 3;
					ad = 1;
					x = w = 0;
					y = f = 0;

					//---- 左右スクロールバー
					if( app.menu_pos_add_x == 0 )
					{
						// The second tab is left out while gatya_event_flg is set.
						for( a = 0 ; a < 2 ; a ++ )
						{
							if( a != 0 )
							{
								if( app.gatya_event_flg != 0 ) break;
							}
							
							__setColor( app , 0xffffff );
							d = KEY_DIR_2;
							b = 0;
							// A tab is highlighted only when it matches selBtl, selCurSubPos is 2
							// and sys_save[KEY_DIR_17] is nonzero.
							if( app.selBtl == a && app.selCurSubPos == 2 && app.sys_save[KEY_DIR_17] != 0 )
							{
								b = 4;
								d |= 16384;
								__setColor( app , 0xffff00 );
							}

							window_draw( app , 14 + a * KEY_ALL_WORK_IDX , KEY_DIR_SC_DN , 116 , 62 , d , b , 100 );
							drawString_sub( app , tab_str[a] , 72 + a*KEY_ALL_WORK_IDX , KEY_DIR_17 , 9 );
							// Tab touch ids KEY_DIR_2 + a are registered only on step 0 with no
							// dialog open.
							if( app.selItm == 0 && app.dialogFlg == 0 )
							{
								sys_key_req( KEY_DIR_2 + a , 14 + a * KEY_ALL_WORK_IDX , KEY_DIR_SC_DN , 116 , 62 , 1 , 2);
							}
						}
					}

					if( app.menu_flick_jump_idx >= 0 )
					{
						page_window_draw( app , 480 , KEY_DIR_9 , KEY_DIR_14 , KEY_DIR_22 , 
									  e , app.menu_flick_jump_idx , 0,960 );
					}
					else
					{
						page_window_draw( app , 480 , KEY_DIR_9 , KEY_DIR_14 , KEY_DIR_22 , 
									  e , app.itemIdxSta , app.menu_pos_add_x,960 );
					}

					drag_area_set( 0 , -screen_ofx , -screen_ofy , screen_width,screen_height , 0 , 0 , 0 , 0,0,0,0 , 0);
					
					//---- 上下スクロールバー
					if( app.menu_pos_add_x != 0 )
					{
						req_flush( 1 );
						// This is the same drag setup as on the candidate screen, but the x offset
						// here starts from 0 rather than w.
						g2d_req_init( layer_zoom[cam_layer] ,
										0 + screen_ofx , f - screen_ofy , 960 , 640 , 480,320 );
						clip_enable_flg = false;
						w -= 0 + screen_ofx;
						f -= 0 + screen_ofy;
						u = 2;
					}

					__setColor( app , 0xffffff );
					setShadowColor( app , 0x00 );
					
					// v is the page index for this loop, and it steps to the neighbour exactly as
					// i does in the candidate loop.
					v = app.itemIdxSta;
					
					for( r = 0 ; r < u ; r ++ )
					{
						x = w + app.menu_pos_add_x;
						
						if( r != 0 && app.menu_pos_add_x > 0 ) t = -1;
						if( app.menu_flick_jump_idx >= 0 && r > 0 ) v = app.menu_flick_jump_idx;
						else
						{
							v += r * t;
						}

						x += 960 * ( r * t );
						y = f;

						//---- 挑戦画面のリスト描画
						draw_ptn( app , 391 + gatya_category_tbl[ad,v], x + KEY_ALL_WORK_IDX , y + 84 );
						// Category 0 uses button patterns 394 and 395 and category 1 uses 396 and
						// 397. With gatya_event_flg set, the first button becomes 398 and the
						// second is drawn at alpha KEY_DIR_16 with no touch area.
						if( gatya_category_tbl[ad,v] == 0 )
						{
							for( a = 0 ; a <2 ; a ++ )
							{
								b = 100;
								if( app.selCurSubPos == a && app.sys_save[KEY_DIR_17] != 0 )
								{
									// The focused button takes its alpha from icade_col_par_get()
									// instead of 100.
									b = icade_col_par_get();
								}
								
								if( a == 1 && app.gatya_event_flg !=0)
								{
									b = KEY_DIR_16;
								}
								c = 394 + a;
								if( a == 0 && app.gatya_event_flg != 0 ) c = 398;

								draw_ptn_sub2( app , c , x + 172 , y + 390 + a*KEY_ALL_WORK_IDX, 100 , 100 , 0 , b , 100 , 0,0,0,0,0,0);
								// Buttons are tappable (ids 14 and 15) only on step 0, while not
								// dragging and with no dialog open.
								if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 )
								{
									if( a == 0 || app.gatya_event_flg == 0 )
									{
										sys_key_req( 14 + a , x + 172 , y + 390 + a*KEY_ALL_WORK_IDX, 616 , 100 , 1 , 2);
									}
								}
							}
						}
						else if( gatya_category_tbl[ad,v] == 1 )
						{
							for( a = 0 ; a <2 ; a ++ )
							{
								b = 100;
								if( app.selCurSubPos == a && app.sys_save[KEY_DIR_17] != 0 )
								{
									b = icade_col_par_get();
								}
								
								if( a == 1 && app.gatya_event_flg !=0)
								{
									b = KEY_DIR_16;
								}
								c = 396 + a;
								if( a == 0 && app.gatya_event_flg != 0 ) c = 398;

								draw_ptn_sub2( app , c , x + 172 , y + 390 + a*KEY_ALL_WORK_IDX, 100 , 100 , 0 , b , 100 , 0,0,0,0,0,0);
								if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 )
								{
									if( a == 0 || app.gatya_event_flg == 0 )
									{
										sys_key_req( 14 + a , x + 172 , y + 390 + a*KEY_ALL_WORK_IDX, 616 , 100 , 1 , 2);
									}
								}
							}
						}
						else
						{
							// Other categories draw plain windows labelled with tab_str[2] and
							// tab_str[3] instead of button patterns.
							for( a = 0 ; a < 2 ; a ++ )
							{
								__setColor( app , 0xffffff );
								d = KEY_DIR_2;
								b = 0;
								if( app.selCurSubPos == a && app.sys_save[KEY_DIR_17] != 0 )
								{
									b = 4;
									d |= 16384;
									__setColor( app , 0xffff00 );
								}

								window_draw( app , x + 172 , y + 390 + a*KEY_ALL_WORK_IDX , 616 , 100  , d , b , 100 );
								drawString_sub( app , tab_str[2 + a] , x + 172 + 308 , y + 390 + a*KEY_ALL_WORK_IDX + KEY_DIR_24 , 9 );
								
								if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 )
								{
									sys_key_req( 14 + a , x+172 , y + 390 + a*KEY_ALL_WORK_IDX , 616 , 100 , 1 , 2);
								}
							}
						}
					} //---- 左右描画ループ

					//---- 左右スクロールバー
					if( app.menu_pos_add_x != 0 )
					{
						req_flush( 1 );
						g2d_req_init( layer_zoom[cam_layer] );
						
						clip_enable_flg = true;
					}

					// The page arrows and their touch areas (y 172) are omitted while
					// gatya_event_flg is set.
					if( app.gatya_event_flg == 0 )
					{
						draw_ptn_sub2( app , 244 , 10 - app.sysTim / 4 % 4 , 170 , 100 , 100 , 0 , 70,100, 0,0,0,0,0,0 );
	
						//----- 上下ボタン
						draw_ptn_sub2( app , 245 , 900 + app.sysTim / 4 % 4 ,170 , 100 , 100 , 0 , 70,100, 0,0,0,0,0,0);
						if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 )
							sys_key_req( KEY_DIR_SC_UP , 10 , 172 , KEY_DIR_ANA_ALL , 60 , 1 , 2 );
						if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 )
							sys_key_req( KEY_DIR_SC_DN , 895 , 172 , KEY_DIR_ANA_ALL , 60 , 1 , 2 );
					}


					// Confirmation over the selection page. When genFlg is set, only the ticket
					// prompt for kakin_gatya_flg 1 is shown. Otherwise selItm 9 shows the cost
					// prompt.
					if( app.selItm == 1 || app.selItm == 9 )
					{
						if( app.dialogFlg == 0 )
						{
							if( app.genFlg != 0 )
							{
								//---- 画面をグレー色にする
								fillRectRGB(0,0,960,640 , 0x7f000000 , 0 , 1);
	
								if( app.kakin_gatya_flg == 1 )
								{
									sel_window_draw(app, 8 , 205 , menu_sel_str_tbl[KEY_DIR_ASTER] ,
														menu_sel_ans_str_tbl[KEY_DIR_ASTER] , 2 , app.selEqu,14,0);
									__setColor( app , 0xffffff );
									drawString_sub( app , "生成チケットを消費して挑戦しますか？" , 480 , 227 , 9 );
									__setColor( app , 0xffff00 );
									drawString_sub( app , "（挑戦するを選択するとチケットを消費します。）" ,
															480, 259 , 9 );
								}
							}
							else if( app.selItm == 9 )
							{
								//---- 画面をグレー色にする
								fillRectRGB(0,0,960,640 , 0x7f000000 , 0 , 1);
								sel_window_draw(app, 8 , 205,menu_sel_str_tbl[KEY_DIR_SHARP] ,
													menu_sel_ans_str_tbl[KEY_DIR_SHARP] , 2 , app.selEqu,14,0);
								if( app.kakin_gatya_flg == 1 )
								{
									__setColor( app , 0xffffff );
									drawString_sub( app , "生成チケットを消費して挑戦しますか？" , 480 , 227 , 9 );
									__setColor( app , 0xffff00 );
									drawString_sub( app , "（挑戦するを選択するとチケットを消費します。）" ,
															480, 259 , 9 );
								}
								else
								{
									__setColor( app , 0xffffff );
									if( app.gatya_event_flg == 0 )
									{
										if( app.kakin_gatya_mode == 0 )
										{
											if( app.gatya_renzoku_flg == 0 )
											{
												// The single cost comes from gatya_price_tbl[selOpt]
												// in mode 0 and from entry 3 otherwise. The repeated
												// run quotes gatya_10_price_tbl[1] or [2] for 11
												// attempts.
												str = string.Format("{0}ＡＮＰを消費して１回挑戦しますか？",
													get_str_large_num(app,gatya_price_tbl[app.selOpt],1)) ;
											}
											else
											{
												str = string.Format("{0}ＡＮＰを消費して{1}回挑戦しますか？" ,
												get_str_large_num(app,gatya_10_price_tbl[1],1) ,get_str_large_num(app,11,1) );
											}
										}
										else
										{
											if( app.gatya_renzoku_flg == 0 )
											{
												str = string.Format("{0}ＡＮＰを消費して１回挑戦しますか？" ,
													get_str_large_num(app,gatya_price_tbl[ 3 ],1)) ;
											}
											else
											{
												str = string.Format("{0}ＡＮＰを消費して{1}回挑戦しますか？" ,
												get_str_large_num(app,gatya_10_price_tbl[2],1) ,get_str_large_num(app,11,1) );
											}
										}
										drawString_sub( app , str , 480 , 227 , 9 );
										__setColor( app , 0xffff00 );
										drawString_sub( app , "（挑戦するを選択するとＡＮＰを消費します。）" ,
															480, 259 , 9 );
										
									}
									else
									{
										// With gatya_event_flg set, no cost is shown, only a plain
										// question.
										drawString_sub( app , "挑戦しますか？" , 480 , 243 , 9 );
									}
								}
							}
						}
					}
				}
			}
			else if( app.selGrp == 2 )
			{
				//---- ＡＮＰ購入
				window_draw( app , 6 , 85 , 948 , 290 , 4 , 1 , 100 );
				// Point purchase notice: the text explains the save-then-connect sequence and is
				// followed by yes/no buttons.
				__setColor( app , 0xffffff );
				drawStringCenter( "ＡＮＰを購入するには､通信を行い" , 480 , 93 );
				drawStringCenter( "購入画面で手続きを行う必要があります。" , 480 , 123 );
				drawStringCenter( "｢は　い｣を選択すると､セーブ画面に移行し､" , 480 , 153 );
				drawStringCenter( "セーブ完了後に通信を行います。" , 480 ,183 );
				drawStringCenter( "ＡＮＰ購入後に､ＡＮＰの確認の為､" , 480 , 225 );
				drawStringCenter( "再度通信を行います。" , 480 , 255 );
				drawStringCenter( "通信後､ＡＮＰが確認できない場合は" , 480 , 285 );
				drawStringCenter( "｢ＡＮＰ情報の更新｣を選択し､" , 480 , 315 );
				drawStringCenter( "手動で行って下さい｡" , 480 , 345 );
				
				// Yes/no buttons with ids 14 and 15, using the reversed ask_str order seen above.
				for( a = 0 ; a < 2 ; a ++ )
				{
					__setColor( app , 0xffffff );
					setShadowColor( app , 0x00 );
					d = KEY_DIR_2;
					b = 0;
					if( app.selAsk == a )
					{
						__setColor( app , 0xffff00 );
						d |= 16384;
						b = 4;
					}
					
					draw_win_cur_area( app , 138 , 405 + a*90 , 684 , 80 , d , b , 100,14+a );
					drawString_sub( app , ask_str[1-a] , 480 , 433 + a*90 , 9 );
				}
			} 
			else if( app.selGrp == 3 )
			{
				//---- ＡＮＰ情報の更新
				window_draw( app , 6 , 100 , 948 , 134 , 4 , 1 , 100 );
				// The info refresh screen uses the same two-button layout as the purchase screen,
				// moved up to y 320.
				__setColor( app , 0xffffff );
				drawStringCenter( "ＡＮＰ情報の確認をするには" , 480 , 108 );
				drawStringCenter( "通信を行う必要があります｡" , 480 , 132 );
				drawStringCenter( "｢は　い｣を選択すると､セーブ画面に移行し､" , 480 , 180 );
				drawStringCenter( "セーブ完了後に通信を行います。" , 480 , 204 );

				for( a = 0 ; a < 2 ; a ++ )
				{
					__setColor( app , 0xffffff );
					setShadowColor( app , 0x00 );
					d = KEY_DIR_2;
					b = 0;
					if( app.selAsk == a )
					{
						__setColor( app , 0xffff00 );
						d |= 16384;
						b = 4;
					}
					
					draw_win_cur_area( app , 138 , 320 + a*90 , 684 , 80 , d , b , 100,14+a );
					drawString_sub( app , ask_str[1-a] , 480 , 348 + a*90 , 9 );
				}
			}
			else if( app.selGrp == 4 )
			{
				// selGrp 4 is drawn entirely by web_view_ctrl_draw.
				web_view_ctrl_draw( app );
			}
			else if( app.selGrp == 5 )
			{
				// When opened from the title (title_jump nonzero), the window is shorter and the
				// save notice lines are left out.
				if( app.title_jump == 0 )
				{
					window_draw( app , 6 , 130 , 948 , 158 , 4 , 1 , 100 );
				}
				else
				{
					window_draw( app , 6 , 130 , 948 , 62 , 4 , 1 , 100 );
				}
				__setColor( app , 0xffffff );
				drawStringCenter( "このアプリのレビューを書いてみませんか？" , 480 , 138 );
				drawStringCenter( "あなたのご意見・ご感想はゲームの発展に役立てられます！" , 480 , 162 );

				if( app.title_jump == 0 )
				{
					drawStringCenter( "｢レビューを書く｣を選択すると､セーブ画面に移行し､" , 480 , 234 );
					drawStringCenter( "セーブ完了後に通信を行います。" , 480 , 258 );
				}
				// The two buttons use review_btn_str labels in order, with ids 14 and 15.
				for( a = 0 ; a < 2 ; a ++ )
				{
					__setColor( app , 0xffffff );
					setShadowColor( app , 0x00 );
					d = KEY_DIR_2;
					b = 0;
					if( app.selAsk == a )
					{
						__setColor( app , 0xffff00 );
						d |= 16384;
						b = 4;
					}
					
					draw_win_cur_area( app , 138 , 320 + a*90 , 684 , 80 , d , b , 100 ,14+a);
					drawString_sub( app , review_btn_str[a] , 480 , 348 + a*90 , 9 );
				}
			}
		}
	}
}
