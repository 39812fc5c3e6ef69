/*
 * Handles input and drawing for a screen that shows each party member's six skill slots. From it a
 * slot can be equipped, and two of the slots can be unlocked for 100 points; the file also handles
 * leaving the screen and a formation screen that reorders the party. menu_skill_soubi_ctrl and
 * menu_skill_soubi_draw share state on app. show_chr is the party slot and scr_hensu[269+show_chr]
 * is its character number. selOptSta puts focus on the portrait row (0), the slot list (1) or the
 * top icons (2), and selUse switches to an item list. Any bit of 655360 in mnuFlg marks a modal
 * prompt. skill_soubi_chk fills shop_item_list for the shown character, and model loading after a
 * character change is delayed through genCnt into soubi_chr_img_get.
 */
using System;
using UnityEngine;

public partial class	gameSystem {
	/// <summary>
	/// Runs once per frame for the slot screen. Slots are numbered 3 to 8 in selEqu, and
	/// shop_item_list[selEqu-3] holds each slot's state: 0 open, 1 locked by level, 2 buyable. act
	/// carries touch results into the key handling below: 1 confirms the slot, 2 means a portrait
	/// was tapped, 4 means the skill-menu icon was tapped.
	/// </summary>
	private void menu_skill_soubi_ctrl( GameLib app ) {
		int act=0;
		int idx;
		int cursor;
		int chr;
		int keyHit=0;
		int prevChr;
		int wrap=0;
		
		// Kept so that, after any change of show_chr this frame, the previous character's model
		// can still be found and released.
		prevChr=app.show_chr;
		
		// 655360 includes the 131072 bit that the unlock prompt sets, so any prompt sends input to
		// the dialog branch instead.
		if( ( app.mnuFlg & 655360 )==0 ) {	//ダイアログなし
			act=0;
			// Touch keys are ignored while any bit of 1225 is set in joyCnt; that mask includes
			// the 1, 8, 64 and 128 bits read below.
			if( ( app.joyCnt & 1225 )==0 ) {
				// Tapping a slot row moves the cursor to it with a sound. Tapping the row already
				// selected sets act=1 and clears keyHit, so the select branch below opens it in
				// the same frame.
				if( app.selUse==0 && ( app.joyTrg & 1032192L )!=0 ) {
					idx=get_sc_key_idx( app.joyTrg&1032192L )+3;
					keyHit=1;
					if( app.selEqu!=idx ) {
						app.selEqu=idx;
						snd_req_sub( app,KEY_DIR_8,1 );
					} else {
						act=1;
						keyHit=0;
					}
					
					app.selOptSta=1;
				} else if( ( app.joyTrg & _KEY_DIR_15 )!=0 ) {
					act=4;
					app.selUse=0;
				} else if( ( app.joyTrg & 520093696L )!=0 ) {
					// A portrait tap changes show_chr directly. act=2 then sends the frame through
					// the character branch, where prevChr differs and the reload runs.
					idx=get_sc_key_idx( app.joyTrg&520093696L )-10;
					if( app.show_chr!=idx ) {
						app.show_chr=(sbyte)idx;
						act=2;
					}
					
					app.selOptSta=1;
					// Keeps the slot cursor inside 3..8 once focus moves to the slot list.
					if( app.selEqu<3 ) app.selEqu=3;
					app.selUse=0;
				}
			}
			
			if( app.selUse==0 ) {
				// keyHit skips key handling on a frame where a tap only moved the slot cursor.
				if( app.dialogFlg==0 && keyHit==0 ) {
					if( act==3 ) {
						if( app.selEqu >= 3 && app.selEqu < 9 ) {
							if( app.scr_hensu[ soubi_idx_tbl[app.selEqu]+app.scr_hensu[ 269+app.show_chr ] ] >= 358 ) {
								snd_req_sub( app,KEY_DIR_9,1 );
								
								app.itemIdx=0;
								app.itemIdxSta=0;
								app.have_item_list[0]= app.scr_hensu[ soubi_idx_tbl[app.selEqu]+app.scr_hensu[ 269+app.show_chr ] ];
								app.selSys=3;
								
								menu_stat_skill_init( app );
							}
						}
					} else if( ( app.selOptSta==0 && act!=4 ) || act==2 ) {
						if( ( app.joyTrg & 128L )!=0 ) {
							app.show_chr--;
							if( app.show_chr<0 ) app.show_chr+=app.player_max;
						} else if( ( app.joyTrg & 64L )!=0 ) {
							app.show_chr++;
							if( app.show_chr>=app.player_max ) app.show_chr=0;
						} else if( ( app.joyTrg & 1L )!=0 ) {
							snd_req_sub( app,KEY_DIR_8,1 );
							app.selOptSta=1;
							app.selEqu=8;
						} else if( ( app.joyTrg & 8L )!=0 ) {
							snd_req_sub( app,KEY_DIR_8,1 );
							app.selOptSta=2;
							app.selEqu=0;
						}
						if( prevChr!=app.show_chr ) {
							snd_req_sub( app,KEY_DIR_8,1 );

							// Bit n of btl_model_load_flg marks character n's battle model as
							// loaded. Only that model is removed through g3d_del_req; otherwise
							// the menu's own images are deleted.
							if( ( app.btl_model_load_flg & ( 1<<app.scr_hensu[ 269+prevChr ] ) )==0 ) {
								//戦闘モデルでない場合
								soubi_chr_img_del( app, app.scr_hensu[ 269+prevChr ] );
							} else {
								//戦闘モデルである場合
								g3d_del_req( GSYS.cobj_data_obj[ 0+app.scr_hensu[ 269+prevChr ] ] );
							}
							
							// Slot states, then the cached equipment used for the model textures,
							// are refreshed for the new character. genCnt=5 delays the model load
							// by five frames, and the draw shows "Now Loading..." meanwhile.
							skill_soubi_chk( app, app.scr_hensu[ 269+app.show_chr ] );
							
							app.genCnt=5;
							app.equ_wep=app.scr_hensu[ 514+app.scr_hensu[ 269+app.show_chr ] ];
							app.equ_amr=app.scr_hensu[ 522+app.scr_hensu[ 269+app.show_chr ] ];
							app.equ_ace=app.scr_hensu[ 530+app.scr_hensu[ 269+app.show_chr ] ];
							app.equ_hed=app.scr_hensu[ 3192+app.scr_hensu[ 269+app.show_chr ] ];
						}
					} else if( app.selOptSta==2 || act==4 ) {
						if( ( app.joyCnt & 1L )!=0 ) {
							snd_req_sub( app,KEY_DIR_8,1 );
							app.selOptSta=0;
						} else if( ( app.joyCnt & 8L )!=0 ) {
							snd_req_sub( app,KEY_DIR_8,1 );
							app.selOptSta=1;
							app.selEqu=3;
						} else if( ( app.joyCnt & 192L )!=0 || act==4 ) {
							snd_req_sub( app,KEY_DIR_8,1 );
							
							app.skill_equ_flg=1;
							app.sub_cock_draw_cancel_flg=0;
							menu_skill_init( app );
						}
					} else if( ( app.joyTrg & _KEY_DIR_SELECT )!=0 || act==1 ) {
						if( app.shop_item_list[app.selEqu-3]==0 ) {
							snd_req_sub( app,KEY_DIR_9,1 );
							app.selUse=1;
							
							app.itemIdx=0;
							app.itemIdxSta=0;
							
							soubi_list_set( app,app.scr_hensu[269+app.show_chr],app.selEqu );
							
							// Sets up dragging for the list with have_item_list_max entries and
							// six visible rows, starting from itemIdxSta.
							drag_button_init( 0,1,373,61,app.have_item_list_max,6,1,app.itemIdxSta );
						} else if( app.shop_item_list[app.selEqu-3]==2 ) {
							snd_req_sub( app,KEY_DIR_9,1 );
							if( sint_get( app,app.kakin_hensu,0 ) >= 100 ) {
								app.selAsk=1;
								app.selOdr=0;
								app.mnuFlg|=131072;
							} else {
								app.dialogFlg=4;
								dialog( app,"所持しているＡＮＰが足りません！" );
							}
						}
					} else {
						// Slot-list navigation. Moving past either end wraps selEqu and moves
						// focus instead. Up from 3 gives 2+6=8 with wrap=-1, which moves focus to
						// the top icons; down from 8 gives 3 with wrap=1, which moves focus to the
						// portraits.
						idx=app.selEqu;
						if( ( app.joyCnt & 1L )!=0 ) {
							app.selEqu--;
							if( app.selEqu<3 ) {
								app.selEqu+=6;
								wrap=-1;
							}
						} else if( ( app.joyCnt & 8L )!=0 ) {
							app.selEqu++;
							if( app.selEqu>=9 ) {
								app.selEqu=3;
								wrap=1;
							}
						}
						
						if( idx!=app.selEqu ) {
							snd_req_sub( app,KEY_DIR_8,1 );
							
							if( wrap>0 ) {
								app.selOptSta=0;
							} else if( wrap<0 ) {
								app.selOptSta=2;
							}
						}
					}
				}
			} else {
				// Item-list mode. cursor records itemIdx before this frame's movement so that a
				// press which also moved the cursor does not equip.
				cursor=app.itemIdx;
				if( ( app.joy & _KEY_DIR_ANA_ALL3 )!=(long)0 && drag_button_stat_chk( 0 )==0 ) {
					// Analog scrolling moves the window start and keeps the cursor on the same
					// visible row. For example, itemIdx 7 with itemIdxSta 5 is offset 2, so a new
					// start of 6 gives itemIdx 8.
					idx=app.itemIdx-app.itemIdxSta;
					analog_item_start_idx_move( app,2,268,220,62,0,app.have_item_list_max,6,1,
					                            ref app.itemIdxSta );
					app.itemIdx=app.itemIdxSta+idx;
					
					drag_button_idx_chk( 0,app.itemIdxSta );
				} else {
					app.itemIdx=item_list_ctrl( app,app.itemIdx,
												app.itemIdxSta,0,6,0 ); //方向キー押下で位置移動
				}
				
				if( cursor==app.itemIdx && drag_button_stat_chk( 0 )==0 ) {
					item_csr_ctrl( app,6,app.have_item_list_max,1 );
					
					drag_button_idx_chk( 0,app.itemIdxSta );
				}
				
				if( drag_button_stat_chk( 0 )==0 ) {
					// Equipping needs a non-empty list, no drag in progress and an entry of at
					// least 0. ace_skill_reset then runs for the same character after item_soubi
					// changes the slot.
					if( cursor==app.itemIdx && ( app.joyTrg & _KEY_DIR_SELECT )!=0 && app.have_item_list_max>0 && app.have_item_list[app.itemIdx] >= 0 ) {
						snd_req_sub( app,KEY_DIR_9,1 );
						app.selUse=0;

						item_soubi( app,app.selEqu,app.have_item_list[app.itemIdx],app.scr_hensu[ 269+app.show_chr ],-1,0 );
						
						ace_skill_reset( app,app.scr_hensu[ 269+app.show_chr ] );
					}
				}
			}
			// The model is loaded on the frame genCnt reaches 0. soubi_chr_img_get is passed the
			// party slot, not the character number; it skips loading when the battle model is
			// already present, but SetTexture runs either way.
			if( app.genCnt!=0 ) {
				app.genCnt--;
				if( app.genCnt==0 ) {
					if( ( app.btl_model_load_flg & ( 1<<app.scr_hensu[ 269+app.show_chr ] ) )==0 ) {
						soubi_chr_img_get( app,app.show_chr,
										   3f,3f,3f,
										   app.equ_wep,app.equ_amr,app.equ_ace,app.equ_hed );
					}
					SetTexture( app,app.scr_hensu[ 269+app.show_chr ] );
				}
			}
		} else {		//ダイアログ
			act=0;
			if( ( app.joyCnt & 1225 )==0 ) {
				// In the yes/no prompt, tapping an option that is not selected only moves to it
				// when touch_mode is 0, and confirms at once otherwise. Tapping the selected
				// option always confirms.
				if( app.selAsk==1 ) {
					if( ( app.joyTrg & 12582912L )!=0 ) {
						idx=get_sc_key_idx( app.joyTrg&12582912L )-8;
						if( app.selOdr!=idx ) {
							app.selOdr=idx;
							if( touch_mode==0 ) {
								snd_req_sub( app,KEY_DIR_8,1 );
							} else {
								act=1;
							}
						} else {
							act=1;
						}
					}
				} else if( ( app.joyTrg & _KEY_DIR_9 )!=0 ) {
					act=1;
				}
			}
			
			if( ( app.joyTrg & ( _KEY_DIR_SELECT|_KEY_DIR_SOFT1 ) )!=0 || act!=0 ) {
				if( ( app.joyTrg & _KEY_DIR_SELECT )!=0 || act!=0 ) {
					snd_req_sub( app,KEY_DIR_9,1 );
					if( app.selAsk==1 ) {
						// Option 0 closes the prompt by clearing every 655360 bit.
						if( app.selOdr==0 ) {
							app.mnuFlg&= ~655360;
						} else {
							//装備枠開放
							if( ( app.mnuFlg & 131072 )!=0 ) {
								// The unlock flag lives in sys_save at 133+character for slot 7
								// and 143+character for slot 8, the same indexes skill_soubi_chk
								// reads. The flag, the 100-point charge and the open slot state
								// are all set before both saves run.
								idx=133;
								if( app.selEqu==8 ) idx=143;
								idx+=app.scr_hensu[ 269+app.show_chr ];
								
								app.sys_save[idx]=1;
								sint_add( app,app.kakin_hensu,0,-100 );

								app.shop_item_list[app.selEqu-3]=0;

								data_idx_save( app,app.sys_save,0,0,SYS_KEY_BUTTON_ON );
								data_idx_save_short( app,app.kakin_hensu,6,0,app.kakin_hensu.Length );
								
								kakin_point_update( app );
								
								analytics_send_idx( app,KEY_DIR_5,1 );
							} else if( app.selEqu==9 ) {
								chr=app.scr_hensu[ 269+app.show_chr ];
								
								saikyou_soubi_set( app,chr,0 );
							} else {
								for( idx=0;idx < player_num_get( app );idx++ ) {
									chr=app.scr_hensu[ 269+idx ];
									
									saikyou_soubi_set( app,chr,0 );
								}
							}
							// Moves to the result message; the next confirm in the selAsk==2
							// branch closes it and clears the prompt state.
							app.selAsk=2;
						}
					} else if( app.selAsk==2 ) {
						app.mnuFlg&= ~655360;
						app.selAsk=0;
						app.selOdr=0;
					}
				} else if( ( app.joyTrg & _KEY_DIR_SOFT1 )!=0 ) {
					snd_req_sub( app,KEY_DIR_9,1 );
					app.mnuFlg&= ~655360;
				}
				
				app.cptDrw|=2;
			} else if( ( app.joyCnt & 192L )!=0 && app.selAsk==1 ) {
				snd_req_sub( app,KEY_DIR_8,1 );
				// Adding 1 and masking with 1 flips selOdr between 0 and 1.
				app.selOdr=( app.selOdr+1 ) & 1;
			}
		}
	}
	



	/// <summary>
	/// Draws the slot screen from the state menu_skill_soubi_ctrl leaves. It also registers the
	/// touch keys that ctrl reads on the next frame, and registers most of them only while no
	/// prompt or dialog is open.
	/// </summary>
	private void menu_skill_soubi_draw( GameLib app ) {
		int i;
		int chr;
		int item;
		int col;
		int winMode;
		int winPar;
		int x;
		int y;
		int w;
		int h;
		String str;
		
		// Level needed for the four level-gated slots, matching skill_soubi_chk. The trailing 999s
		// are only indexed for the two buyable slots.
		int[]	lvTbl	=new int[] { 1,KEY_DIR_6,KEY_DIR_26,60,999,999 };
		int[]	ptnTbl	=new int[] { 85,271 };
		
		chr=app.scr_hensu[ 269+app.show_chr ];
		
		window_draw( app,10,96,938,78,4,1,100 );
		
		for( i=0;i < ptnTbl.Length;i++ ) {
			col=100;
			x=394;
			y=20;

			if( i==0 ) {
				// The frame around the first icon is only highlighted when selOptSta is 2 and
				// sys_save[KEY_DIR_17] is set; the same flag gates the portrait highlight.
				if( app.sys_save[KEY_DIR_17]!=0 && app.selOptSta==2 ) {
					if( app.dialogFlg==0 ) {
						col=icade_col_par_get();
					} else {
						col=icade_col_par_get_sub( 1,app.diaTim );
					}
				}
				
				window_draw( app,x+i*104-6,y-6,80,80,256,11,100 );
			}

			draw_ptn_sub2( app,ptnTbl[i],x+i*104,y,100,100,0,100,col,0,0,0,0,0,0 );
			
			if( ( app.mnuFlg & 131072 )==0 && app.dialogFlg==0 && i==1 ) {
				sys_key_req( KEY_DIR_15,x+i*104,y,get_ptn_width( app,ptnTbl[i] ),get_ptn_height( app,ptnTbl[i] ),1,2 );
			}
		}

		for( i=0;i < app.player_max;i++ ) {
			// Portraits are 136 apart and centred on x 512. With player_max 3, x is 376, 512 and
			// 648.
			x=512-(app.player_max-1)*68+i*136;
			y=559;
			col=0;
			
			if( i==app.show_chr && app.selOptSta==0 && app.sys_save[KEY_DIR_17]!=0 ) {
				col=2;
			}
			
			menu_bup_draw_sub( app,x,y,app.scr_hensu[ 269+i ],0,0,col,0,-1 );
			sys_key_req( KEY_DIR_10+i,x,y,90,66,1,2 );
					
			if( i==app.show_chr ) {
				window_draw( app,x,y,90,66,SYS_KEY_BUTTON_ON,11,100 );
			}
		}

		if( app.selUse==0 ) {			
			for( i=3;i < 9;i++ )
			{
				x=496;
				y=182+(i-3)*62;
				w=382;
				h=KEY_SENSOR_INIT;
				winMode=KEY_DIR_2;
				col=0;
				__setColor( app,16777215 );
				setShadowColor( app,0 );
				if( i==app.selEqu && app.selOptSta==1 ) {
					winMode|=16384;
					col=4;
					__setColor( app,16776960 );
				}
				winPar=100;

				// Level-locked slots are greyed and drawn with a lower window value. Touch keys 14
				// to 19 are only registered while no prompt or dialog is open.
				if( i >= 3 && app.shop_item_list[i-3]==1 ) {
					__setColor( app,0x00949494 );
					winPar=KEY_DIR_ANA_ALL;
				}

				draw_win_cur_area( app,x,y,w,h,winMode,col,winPar,( app.mnuFlg & 131072 )==0 && app.dialogFlg==0?(14+i-3):0 );

				item=app.scr_hensu[ soubi_idx_tbl[i]+chr ];
				
				// A value of at least 100 is treated as an equipped item. Its EN cost comes from
				// ace_shouhi_sp_get using row item-358 of skill_data_tbl.
				if( item >= 100 ) {
					draw_ptn_sub2( app,get_item_icon( item ),x+KEY_DIR_4,y+9,60,60,0,100,100,0,0,0,0,0,0 );
					
					drawString_sub( app,item_nam_tbl[item],x+USER_KEY_BUTTON_MAX,y+14,8 );
					
					setFont( 0,KEY_DIR_2 );
					drawString_sub( app,"ＥＮ",x+284+8-3,y+9,8 );
					draw_kazu_str_sub( app,ace_shouhi_sp_get( app,app.show_chr,skill_data_tbl[item-358][0],item-358 ),1,x+350-2,y+KEY_DIR_13,1,8,KEY_DIR_1 );
					setFont( 0,KEY_DIR_10 );
				} else if( app.shop_item_list[i-3]==0 ) {
					drawString_sub( app,"未装備",x+KEY_DIR_ANA_ALL3,y+KEY_DIR_2,8 );
				} else if( app.shop_item_list[i-3]==2 ) {
					str=string.Format( "{0}Ｐで開放",100 );
					drawString_sub( app,str,x+191,y+14,9 );
					draw_ptn( app,264,x+191-str_getWidth( str )/2-KEY_DIR_16,y+KEY_DIR_SC_UP );
				} else {
					drawString_sub( app,string.Format( "Ｌｖ．{0}で開放",lvTbl[i-3] ),x+191,y+14,9 );
				}
			}
			
			if( app.selOptSta==1 ) {
				item=app.scr_hensu[ soubi_idx_tbl[app.selEqu]+chr ];
				
				__setColor( app,16777215 );
				setShadowColor( app,0 );

				if( item >= 100 ) {
					// Descriptions exist only below 538. Item n uses entries 2n and 2n+1 of
					// item_setumei_tbl, so item 400 reads 800 and 801.
					if( item < 97+441 ) {
						for( i=0;i < 2;i++ ) {
							drawString_sub( app,get_quest_setumei_chg( app,item_setumei_tbl[(item<<1)+i] ),480,106+i*KEY_DIR_18,9 );
						}
					}
				} else if( app.shop_item_list[app.selEqu-3]==0 ) {
					drawString_sub( app,"何も装備されていません。",480,122,9 );
				} else {
					drawString_sub( app,"開放されていません。",480,122,9 );
				}
			}
		}
		
		if( app.genCnt > 0 ) {
			__setColor( app,16777215 );
			drawStringCenter( "Now Loading...",120*2+8,377 );
		}
		
		x=733;
		y=0;

		window_draw( app,x,y,227,20*3,1,2,100 );
		__setColor( app,16777215 );
		setShadowColor( app,0 );
		draw_kazu_str_sub( app,sint_get( app,app.kakin_hensu,0 ),1,x+185,y+KEY_DIR_2,1,8,KEY_DIR_5 );
		draw_ptn( app,264,x+KEY_DIR_8,y+14 );
		
		draw3d_start( 0,0,960,640 );
		draw3d_camera2( _cam,_rot,app._up,field_of_view );
		
		// The character model is only drawn after genCnt has run out and its object exists.
		if( app.genCnt==0 && (UnityEngine.Object)GSYS.cobj_data_obj[ 0+app.scr_hensu[269+app.show_chr] ]!=(UnityEngine.Object)null ) {
			g3d_req( GSYS.cobj_data_obj[ 0+app.scr_hensu[269+app.show_chr] ] );
		}
		
		draw3d_end();

		if( app.selUse!=0 ) {
			__setColor( app,16777215 );
			setShadowColor( app,0 );
			
			if( app.have_item_list_max > 0 ) {
				// The entry 9999 stands for removing the equipment and gets its own text instead
				// of a description.
				if( app.have_item_list[app.itemIdx]!=9999 ) {
					if( app.have_item_list[app.itemIdx] < 97+441 ) {
						for( i=0;i < 2;i++ ) {
							drawString_sub( app,get_quest_setumei_chg( app,item_setumei_tbl[(app.have_item_list[app.itemIdx]<<1)+i] ),
											480,106+i*KEY_DIR_18,9 );
						}
					}
				} else {
					drawString_sub( app,"装備を外します。",480,122,9 );
				}
			}
			
			drag_area_set( 0,496,132,382,472,0,KEY_DIR_ANA_ALL,6,1,382,KEY_SENSOR_INIT,0,62 );
			item_list_draw( app,496,182,382,KEY_SENSOR_INIT,0,62,
							app.have_item_list,
							item_nam_tbl,ref app.itemIdxSta,
							6,app.have_item_list_max,1,
							app.itemIdx,-1,KEY_DIR_SC_UP,-1 );
			
			// The scroll range is (count-5) rows of 62, clamped at 0. For example, 8 entries give
			// 3*62=186.
			i=app.have_item_list_max-5;
			if( i<0 ) i=0;
			draw_item_bar_analog( app,910,238,280,i*62,62,app.itemIdxSta*62 );
		}
		
		// While the unlock prompt is up, the screen is dimmed. The result message registers
		// KEY_DIR_9 over the whole screen, which ctrl treats as confirm.
		if( ( app.mnuFlg & 131072 )!=0 ) {
			fillRectRGB( 0,0,960,640,0x7f000000,0,1 );
			
			if( app.selAsk==1 ) {
				sel_window_draw( app,8,205,menu_sel_str_tbl[KEY_DIR_ALL],menu_sel_ans_str_tbl[KEY_DIR_ALL],2,app.selOdr,KEY_DIR_8,0 );
			} else if( app.selAsk==2 ) {
				window_draw( app,8,205,944,230,1,5,100 );
				__setColor( app,16777215 );
				setShadowColor( app,0 );
				drawString_sub( app,"装備枠を開放しました。",480,307,9 );
				draw_ptn( app,204,902,355+app.sysTim/4%5 );
				sys_key_req( KEY_DIR_9,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2 );
			}
		}
	}
	


	/// <summary>
	/// Back-key handling, in priority order: close a prompt, leave the item list, clear
	/// show_equ_sel, or else leave the screen entirely.
	/// </summary>
	private void menu_skill_soubi_ret( GameLib app ) {
		int i;
		
		if( ( app.mnuFlg & 655360 )!=0 ) {
			app.mnuFlg&= ~655360;
		} else if( app.selUse!=0 ) {
			app.selUse=0;
			
			// Leaving the list from slot 3 reloads the equ_* values from the saved equipment.
			if( app.selEqu==3 ) {
				app.equ_wep=app.scr_hensu[ 514+app.scr_hensu[269+app.show_chr] ];
				app.equ_amr=app.scr_hensu[ 522+app.scr_hensu[269+app.show_chr] ];
				app.equ_ace=app.scr_hensu[ 530+app.scr_hensu[269+app.show_chr] ];
				app.equ_hed=app.scr_hensu[ 3192+app.scr_hensu[269+app.show_chr] ];
			}
		} else if( app.show_equ_sel!=0 ) {
			app.show_equ_sel=0;
			sel_ctrl_init( app,0,app.selEqu,6 );
		} else {
			app.sftKeyChg2=0;
			app.selUse=0;
			
			app.genCnt=0;

			image_delete( app,4 );

			app.sub_cock_draw_cancel_flg=0;
		
			// Releases the shown character's model before btl_model_load_flg is cleared below,
			// since that flag decides which release path applies.
			if( ( app.btl_model_load_flg & ( 1<<app.scr_hensu[ 269+app.show_chr ] ) )==0 ) {
				//戦闘モデルでない場合
				soubi_chr_img_del( app,app.scr_hensu[ 269+app.show_chr ] );
			} else {
				//戦闘モデルである場合
				g3d_del_req( GSYS.cobj_data_obj[ 0+app.scr_hensu[269+app.show_chr] ] );
			}
			
			app.menu_title="MENU";
			app.show_chr_sel=0;
			
			sel_ctrl_sub_init( app,2,app.selMnu,KEY_DIR_SC_UP,6,1 );
			
			// Each of the six model slots with a loaded battle model is scaled to 1.495 before the
			// load and delete flags are reset.
			for( i=0;i < 6;i++ ) {
				if( ( app.btl_model_load_flg & (1 << i) ) != 0 ) {
					M_postScale( 0+i,1.495f,1.495f,1.495f );
				}
			}
			
			app.btl_model_del_flg=0;
			app.btl_model_load_flg=0;
			
			kill_menu();
		}
	}

	
	
	


	/// <summary>
	/// Fills shop_item_list for one character number. The first four slots open when the value at
	/// scr_hensu[738+chr] plus 1 reaches lvTbl; against 60, a value of 58 stays locked (59) and 59
	/// opens (60). The last two are buyable (2) unless their sys_save flag is set.
	/// </summary>
	private void skill_soubi_chk( GameLib app,int chr ) {
		int i;
		int[]	lvTbl		=new int[]{ 1,KEY_DIR_6,KEY_DIR_26,60 };
		int[]	saveTbl		=new int[]{ 133,143 };
		
		//装備枠開放状況設定
		for( i=0;i < 4;i++ ) {
			app.shop_item_list[i]= 0;
			if( app.scr_hensu[ 738+chr ]+1 < lvTbl[i] ) {
				app.shop_item_list[i]=1;
			}
		}
		for( i=4;i < 6;i++ ) {
			app.shop_item_list[i]=2;
			
			if( app.sys_save[ saveTbl[i-4]+chr ]!=0 ) {
				app.shop_item_list[i]=0;
			}
		}
	}
	
	/// <summary>
	/// idx is a party slot and is turned into a character number here. Nothing loads when the slot
	/// holds -1, but the unload request is still raised.
	/// </summary>
	private void soubi_chr_img_get( GameLib app,int idx,float scalex,float scaley,float scalez,short wep,short amr,short ace,short hed ) {
		int slot;
		int objIdx;
		int chrNo;
		String texName;

		slot=idx;
		
		if( app.scr_hensu[ 269+slot ]!=-1 ) {
			chrNo=app.scr_hensu[ 269+slot ];
			objIdx=chrNo;
			GSYS.fbx_data_read( 0+objIdx,"cha/cha0"+chrNo );
		
			if( (UnityEngine.Object)GSYS.cobj_data_obj[ 0+objIdx ]!=(UnityEngine.Object)null ) {
				M_postScale( 0+objIdx,scalex,scaley,scalez );
			}
					
			btl_animation_gobj_set( objIdx );
			
			// Body texture variant: p1 when amr is 303, else p2 when hed is 350, else p0.
			if( amr==303 ) {
				makeTexture_png( 100+objIdx,"cha/cha0"+chrNo+"p1",1 );
			} else if( hed==350 ) {
				makeTexture_png( 100+objIdx,"cha/cha0"+chrNo+"p2",1 );
			} else {
				makeTexture_png( 100+objIdx,"cha/cha0"+chrNo+"p0",1 );
			}

			// Weapon, armour and head textures fall back to a default name when Resources.Load
			// finds no Texture2D under the name built from the tables.
			if( wep>=100 ) {
				texName="cha/w0"+chrNo+"p"+wep_tex_chg_tbl[wep-100];
				if( UnityEngine.Resources.Load<Texture2D>( texName )==null ) {
					texName="cha/w0"+chrNo+"p0";
				}
				makeTexture_png( 114+objIdx,texName,1 );
			} else {
				makeTexture_png( 114+objIdx,"cha/w0"+chrNo+"p0",1 );
			}
			
			if( amr>=260 && amr!=303 ) {
				texName="cha/a"+NumKeta( app,amr_tex_chg_tbl[amr-260],2 );
				if( UnityEngine.Resources.Load<Texture2D>( texName )==null ) {
					texName="cha/a00";
				}
				texName+="p0";
			} else {
				texName="cha/a99p0";
			}
			makeTexture_png( 119+objIdx,texName,1 );
			
			if( hed>=311 && hed!=350 ) {
				// Head textures are also looked up in amr_tex_chg_tbl, offset by 260.
				texName="cha/h"+NumKeta( app,amr_tex_chg_tbl[hed-260],2 )+"p0";
				if( UnityEngine.Resources.Load<Texture2D>( texName )==null ) {
					texName="cha/h00p0";
				}
			} else {
				texName="cha/h99p0";
			}
			makeTexture_png( 124+objIdx,texName,1 );
			
			GSYS.set_material( 0+objIdx,-2,0,1,0 );
		}
		
		GSYS.res_unload_req_flg=1;
	}
			
	/// <summary>
	/// Takes a character number and frees the model and the four texture slots (100, 114, 119 and
	/// 124 plus the number) that soubi_chr_img_get fills.
	/// </summary>
	private void soubi_chr_img_del( GameLib app,int chr ) {
		deleteGameObjectRec( 0+chr );
		deleteTexRec( 100+chr );
		deleteTexRec( 114+chr );
		deleteTexRec( 119+chr );
		deleteTexRec( 124+chr );

		keep_read_tex_name_reset();
		GSYS.res_unload_req_flg=1;
	}

	/// <summary>
	/// Starts the formation screen with nothing picked (selCurPos -1), the cursor on party slot 0
	/// and selSubPos set to that character's saved value at scr_hensu[538+character].
	/// </summary>
	private void menu_narabi_init( GameLib app ) {
		app.sftKeyChg=3;

		app.selCurPos=-1;
		app.selPos=0;
		
		narabi_chk( app );
		
		sel_ctrl_sub_init( app,2,0,app.player_max,1,0 );
		
		app.selSubPos=app.scr_hensu[ 538+app.scr_hensu[ 269+app.selPos ] ];
		
		app.menu_title="陣\u3000形";
	}
	
	/// <summary>
	/// Picks one party slot, then a target slot and a sub position (0 or 1). When the target is
	/// confirmed, the two characters trade places in the party order.
	/// </summary>
	private void menu_narabi_ctrl( GameLib app ) {
		int key,cur;
		int hit=0;
		
		if( ( app.joyCnt & 1225 )==0 ) {
			// Each party slot has two touch keys: key/2 is the slot and key&1 is the sub position.
			// Before a pick, only the slot is taken, and hit confirms it.
			if( ( app.joyTrg & 16760832L )!=0 ) {
				if( app.selCurPos < 0 ) {
					key=get_sc_key_idx( app.joyTrg & 16760832L );
					key/=2;
					if( key==app.selPos ) {
						hit=1;
					} else {
						app.selPos=(short)key;
						app.selSubPos=app.scr_hensu[ 538+app.scr_hensu[ 269+app.selPos ] ];
						hit=1;
					}
				} else {
					key=get_sc_key_idx( app.joyTrg & 16760832L );
					cur=app.selPos*2+app.selSubPos;
					if( key==cur ) {
						hit=1;
					} else {
						app.selPos=(short)( key/2 );
						app.selSubPos=(short)( key & 1 );
						hit=1;
					}
				}
			}
		}
		
		if( ( app.joyTrg & _KEY_DIR_SELECT )!=0 || hit!=0 ) {
			snd_req_sub( app,KEY_DIR_9,1 );
			
			if( app.selCurPos < 0 ) {
				app.selCurPos=app.selPos;
				app.selCurSubPos=app.scr_hensu[ 538+app.scr_hensu[ 269+app.selCurPos ] ];
			} else {
				// If the target's value equals the chosen sub position, the two values swap;
				// otherwise the picked character takes the chosen value. For example, A (slot 0,
				// value 0) onto slot 1 holding B (value 1) with selSubPos 1 leaves A at slot 1
				// with 1 and B at slot 0 with 0.
				if( app.scr_hensu[ 538+app.scr_hensu[ 269+app.selPos ] ]==app.selSubPos ) {
					key=app.scr_hensu[ 538+app.scr_hensu[ 269+app.selCurPos ] ];
					app.scr_hensu[ 538+app.scr_hensu[ 269+app.selCurPos ] ]=app.scr_hensu[ 538+app.scr_hensu[ 269+app.selPos ] ];
					app.scr_hensu[ 538+app.scr_hensu[ 269+app.selPos ] ]=(short)key;
				} else {
					app.scr_hensu[ 538+app.scr_hensu[ 269+app.selCurPos ] ]=app.selSubPos;
				}
				
				// The party order swaps in both cases. Confirming the picked slot itself is a
				// self-swap, so only its value can change.
				key=app.scr_hensu[ 269+app.selCurPos ];
				app.scr_hensu[ 269+app.selCurPos ]=app.scr_hensu[ 269+app.selPos ];
				app.scr_hensu[ 269+app.selPos ]=(short)key;
				
				app.selCurPos=-1;
			}
		} else if( ( app.joyCnt & 1L )!=0 ) {
			// Stepping past the first or last party slot moves focus out of the list (selOptSta 0,
			// selOpt 1) instead of wrapping.
			key=app.selPos-1;
			if( key < 0 ) {
				snd_req_sub( app,KEY_DIR_8,1 );
				
				app.selOptSta=0;
				app.selOpt=1;
			} else {
				app.selPos--;
				if( app.selPos < 0 ) {
					app.selPos+=app.player_max;
				}
				if( app.selCurPos < 0 ) {
					app.selSubPos=app.scr_hensu[ 538+app.scr_hensu[ 269+app.selPos ] ];
				}
				if( app.player_max > 1 ) {
					snd_req_sub( app,KEY_DIR_8,1 );
				}
			}
		} else if( ( app.joyCnt & 8L )!=0 ) {
			key=app.selPos+1;
			if( key >= app.player_max ) {
				snd_req_sub( app,KEY_DIR_8,1 );
				
				app.selOptSta=0;
				app.selOpt=1;
			} else {
				app.selPos++;
				if( app.selPos >= app.player_max ) {
					app.selPos=0;
				}
				if( app.selCurPos < 0 ) {
					app.selSubPos=app.scr_hensu[ 538+app.scr_hensu[ 269+app.selPos ] ];
				}
				if( app.player_max > 1 ) {
					snd_req_sub( app,KEY_DIR_8,1 );
				}
			}
		} else if( ( app.joyCnt & 192L )!=0 && app.selCurPos >= 0 ) {
			if( ( app.joyCnt & 64L )!=0 ) {
				app.selSubPos++;
				if( app.selSubPos >= 2 ) {
					app.selSubPos=0;
				}
			} else if( ( app.joyCnt & 128L )!=0 ) {
				app.selSubPos--;
				if( app.selSubPos < 0 ) {
					app.selSubPos=1;
				}
			}
			
			snd_req_sub( app,KEY_DIR_8,1 );
		}
	}
}
