/*
 * Runs the world-map and town-menu selection screen. player_world_main reads input each frame and
 * moves `selUse`, opens or answers the yes/no ask (`map_ask_flg`), and on confirmation fills the
 * warp fields (`worpMap`, `worpPosX`/`worpPosY`, `worpMuki`, `worpFlg`). world_point_draw draws
 * the same state: the selectable points, their touch keys, new-map badges, the quests on the
 * chosen map and the ask dialog. When `home_flg` is 0 both methods work on `map_list`; otherwise
 * they work on `have_item_list` and the home tables. Per-map "new" states live as 2-bit fields in
 * `scr_hensu`, next to helpers for `scr_flg` ranges, party healing and tile and pattern drawing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Xml.Serialization;

public partial class gameSystem
{
// world_main

	private void player_world_main(GameLib app)
	{
		// wmp records what the ask step read from touch keys this frame: 0 nothing, 1 a direct
		// yes/no index, 2 a genFlg change. When it is nonzero the toggle branch below is skipped.
		int px,wmp=0;

		// No menu input is read while move_play_chk reports true for the player, or while an
		// after-move event waits with one moving character and scr_msg_wait at 3.
		if (move_play_chk(app, app.plyIdx)) {				// move chk
			return;
		}
		if (app.move_aft_eve!=-1 && app.move_chr_cnt==1 && app.scr_msg_wait==3) {
			return;
		}

		// sftKeyChg is reset only when none of these modes is active. While an ask is open it is
		// forced to 3; in the other cases it is left unchanged.
		if (app.heal_auto_pha==0 && app.libra_mode_flg==0 && app.map_ask_flg==0 && app.world_map_ret_flg==0 && app.map_trap_menu_flg==0) {//+++
			app.sftKeyChg=0;
			app.sftKeyChg2=0;
		} else if (app.map_ask_flg>0) {
			app.sftKeyChg=3;
		}
		// All selection input is ignored while scr_msg_wait is nonzero. The home_flg 0 branch
		// works on map_list and map_list_max, and the else branch works on have_item_list.
		if (app.scr_msg_wait==0) {
			if (app.home_flg==0) {				// 街中の場合
			// Soft key 1 backs out of the ask. A selected entry of 0 closes the dialog completely
			// and restores selOptIdx and sftKeyChg; any other entry steps map_ask_flg down one
			// level.
			if (app.map_ask_flg>0 && (app.joyTrg&_KEY_DIR_SOFT1)!=0) {
				if (app.map_list[app.selUse]==0) {
					app.map_ask_flg=0;
					app.selOptIdx=0;//+++
					app.sftKeyChg=0;
				} else {
					app.map_ask_flg--;
				}
				snd_req_sub(app,KEY_DIR_9,1);
				
			} else if (app.map_ask_flg==1) {
				// Touch results are read only when no joyCnt bit in 1225 is held. Bits 0xC000 give
				// selAsk directly, and bits 0x3000000 set genFlg to the key index minus 10.
				if ((app.joyCnt&1225L)==0) {					// マップ選択時
					if ((app.joyTrg&0xC000L)!=0) {
						app.selAsk=get_sc_key_idx(app.joyTrg&0xC000L);	// sel yes/no
						wmp=1;
					} else if ((app.joyTrg&0x3000000L)!=0) {
						app.genFlg=(sbyte)(get_sc_key_idx(app.joyTrg&0x3000000L)-10);
						snd_req_sub(app,KEY_DIR_9,1);
						wmp=2;
					}
				}
				// With genCnt nonzero and no direct choice, bits 0xC0 flip genFlg between 0 and 1.
				// When genFlg is 0, bits 9 flip genCnt instead.
				if (app.genCnt!=0 && wmp==0) {
					if ((app.joyCnt&0xC0L)!=0) {				// sel yes/no
						snd_req_sub(app,KEY_DIR_8,1);
						app.genFlg=(sbyte)((app.genFlg+1)&1);
					} else if (app.genFlg==0 && (app.joyCnt&9)!=0) {
						snd_req_sub(app,KEY_DIR_8,1);
						app.genCnt=(byte)((app.genCnt+1)&1);
					}
				} else {
					// Confirming needs genFlg 0 plus either the select key or a touched yes/no
					// key. selAsk 1 means go and 0 means back.
					if (app.genFlg==0 && ((app.joyTrg&_KEY_DIR_SELECT)!=0 || wmp==1)) {						// 確認種類判定
						snd_req_sub(app,KEY_DIR_9,1);
						if (app.selAsk==1) {
							// Entries 0 and 1 take the guild path: map 1 is stored as state 2 and
							// map_effect_mode becomes 3. Every other entry warps.
							if (app.map_list[app.selUse]<=1) {	// ギルドへ
								app.map_ask_flg=0;
								app.sftKeyChg=0;
								efe_set(app,KEY_DIR_SC_UP,4,9999,9999,0);
								map_new_set(app,1,2);
								app.map_effect_mode=3;
							} else {
								// The player is placed at the scroll origin plus 480,320 before
								// the wait effect starts.
								app.gchr_x[app.plyIdx]=(short)(app.scr_now_x+480);
								app.gchr_y[app.plyIdx]=(short)(app.scr_now_y+320);
								efe_wait_set(app,1);
								px=app.map_list[app.selUse];
								// Column 6 overrides column 0 for scr_hensu[260] unless it is -1.
								if (world_map_data_tbl[px,6]==-1) {
									app.scr_hensu[260]=world_map_data_tbl[px,0];
								} else {
									app.scr_hensu[260]=world_map_data_tbl[px,6];
								}
								// Storing state 2 makes map_new_icon_chk return 0 for this map, so
								// its new badge is no longer drawn.
								map_new_set(app,app.map_list[app.selUse],2);
								// The map index is shifted left 2 and tile coordinates are
								// multiplied by 60. For example, columns 1 and 2 holding 3 and 5
								// give worpPosX 180 and worpPosY 300.
								app.worpMap=world_map_data_tbl[px,0]<<2;
								app.worpPosX=world_map_data_tbl[px,1]*60;
								app.worpPosY=world_map_data_tbl[px,2]*60;
								app.worpMuki=(sbyte)world_map_data_tbl[px,3];
								// Column 4, when not -1, names a scr_hensu slot that receives
								// column 5 as a side effect of the warp.
								if (world_map_data_tbl[px,4]!=-1) {
									app.scr_hensu[world_map_data_tbl[px,4]]=world_map_data_tbl[px,5];
								}
								// worpFlg and scr_hensu[6] are set only after all other warp
								// fields are filled.
								app.worpFlg=2;
								app.map_ask_flg=0;
								app.scr_hensu[6]=6;		// ワープ上下
							}
						} else if (app.map_list[app.selUse]==0) {	// 街を出る
							app.map_ask_flg=0;
							app.sftKeyChg=0;
						} else {		// もどる
							app.map_ask_flg--;
						}
					} else if ((app.joyCnt&0xC0L)!=0) {				// sel yes/no
						snd_req_sub(app,KEY_DIR_8,1);
						app.selAsk=(sbyte)((app.selAsk+1)&1);
					} else if (app.selOptIdx==0 && app.genFlg==0 && app.shop_item_list[app.selItm]!=-1 && (app.joyCnt&(9))!=0) {			// shop で無い時があるみたい
						snd_req_sub(app,KEY_DIR_8,1);			// se straff
						app.genCnt=(byte)((app.genCnt+1)&1);
					}
				}
			} else if ((app.joyTrg&0x7FFFFFC400L)==0) {			// 同じボタン
				if ((app.joyCnt&1)!=0) {					// 選択変更
					snd_req_sub(app,KEY_DIR_8,1);
					app.selUse--;
					if (app.selUse<0) {
						app.selUse+=app.map_list_max;
					}
				} else if ((app.joyCnt&8)!=0) {
					snd_req_sub(app,KEY_DIR_8,1);
					app.selUse++;
					if (app.selUse>=app.map_list_max) {
						app.selUse=0;
					}
				}
			} else {
				// A touched key becomes selUse. Touching the entry that is already selected, or
				// pressing select, opens the ask with yes preselected and genCnt and genFlg
				// cleared. Touching another entry only moves the selection.
				int sel=0;											// 選択先を押した
				int tmp;
				if ((app.joyTrg&_KEY_DIR_SELECT)==0) {
					tmp=get_sc_key_idx(app.joyTrg&0x7FFFFFC000L);
					if (tmp==app.selUse) {
						sel=1;
					} else {
						snd_req_sub(app,KEY_DIR_8,1);		// sel se dan
					}
					app.selUse=(sbyte)tmp;
				} else {
					sel=1;
				}
				if (sel!=0) {										// マップに移動
					snd_req_sub(app,KEY_DIR_9,1);			// 行先を決める 06/4/21
					app.map_ask_flg=1;
					app.selOptIdx=1;				// option keylock off
					app.sftKeyChg=3;				// option keylock
					app.selAsk=1;
					app.genCnt=0;						// yes/no
					app.genFlg=0;						// yes/no
				}
			}
			} else {
			// This is the home menu version of the same wrapping, bounded by have_item_list_max.
			// It also accepts joyTrg bits 0x80 and 0x40.
			if ((app.joyTrg&0x7FFFFFC400L)==0) {			// 同じボタン
				if ((app.joyCnt&1)!=0 || (app.joyTrg&0x80)!=0) {	// 選択変更
					snd_req_sub(app,KEY_DIR_8,1);
					app.selUse--;
					if (app.selUse<0) {
						app.selUse+=app.have_item_list_max;
					}
				} else if ((app.joyCnt&8)!=0 || (app.joyTrg&0x40)!=0) {
					snd_req_sub(app,KEY_DIR_8,1);
					app.selUse++;
					if (app.selUse>=app.have_item_list_max) {
						app.selUse=0;
					}
				}
			} else {
				int sel=0;										// 選択先を押した
				int tmp;
				if ((app.joyTrg&_KEY_DIR_SELECT)==0) {
					tmp=get_sc_key_idx(app.joyTrg&0x7FFFFFC000L);
					if (tmp==app.selUse) {
						sel=1;
					}
					app.selUse=(sbyte)tmp;
				} else {
					sel=1;
				}
				// Home choices skip the ask step. scr_hensu[260] becomes KEY_DIR_23 plus the
				// entry, and a column 0 value of -1 in home_map_data_tbl shows map_effect_mode 4
				// instead of warping.
				if (sel!=0) {									// マップに移動
					snd_req_sub(app,KEY_DIR_9,1);			// 行先を決める 06/4/21
					efe_set(app,KEY_DIR_SC_UP,4,9999,9999,0);
					px=app.have_item_list[app.selUse];
					app.scr_hensu[260]=(short)(KEY_DIR_23+px);
					if (home_map_data_tbl[px, 0]==-1) {	// 家に帰るエラーメッセージ
						efe_set(app,KEY_DIR_SC_UP,4,9999,9999,0);
						app.map_effect_mode=4;
					} else {
						app.gchr_x[app.plyIdx]=(short)(app.scr_now_x+480);
						app.gchr_y[app.plyIdx]=(short)(app.scr_now_y+320);
						efe_wait_set(app,1);
						app.worpMap=home_map_data_tbl[px,0]<<2;
						app.worpPosX=home_map_data_tbl[px,1]*60;
						app.worpPosY=home_map_data_tbl[px,2]*60;
						app.worpMuki=(sbyte)home_map_data_tbl[px,3];
						if (home_map_data_tbl[px,4]!=-1) {
							app.scr_hensu[home_map_data_tbl[px,4]]=home_map_data_tbl[px,5];
						}
						app.worpFlg=2;
						app.scr_hensu[6]=6;		// ワープ上下
					}
				} else {		// sel sound
					snd_req_sub(app,KEY_DIR_8,1);
				}
			}
			}
		}
	}

	private void map_new_ctrl(GameLib app)
	{
	}
	/// <summary>
	/// Each scr_hensu short from index 5810 packs eight 2-bit map states, and only the low 2 bits
	/// of dat are kept. For example, map 10 gives adr 1 and sft 4, so bits 4-5 of scr_hensu[5811]
	/// are cleared and then set.
	/// </summary>
	private void map_new_set(GameLib app,int  map_num,int  dat)
	{
		int adr;
		int sft;
		int msk,flg;
		adr=map_num/8;
		sft=(map_num%8)*2;
		msk=(~(3<<sft))&65535;
		flg=app.scr_hensu[5810+adr];
		flg=(flg&msk)|(((dat&3))<<sft);
		app.scr_hensu[5810+adr]=(short)flg;
	}
	/// <summary>
	/// Reads the 2-bit state packed by map_new_set, so the result is always 0 to 3.
	/// </summary>
	private int  map_new_get(GameLib app,int  map_num)
	{
		int adr;
		int sft;
		int msk;
		int flg;
		adr=map_num/8;
		sft=(map_num%8)*2;
		msk=(3<<sft)&65535;
		flg=app.scr_hensu[5810+adr];
		flg=((flg&msk)>>sft)&3;
		return flg;
	}
	/// <summary>
	/// The first check moves state 0 to 1, so this writes as well as reads. It returns 1 for states
	/// 0 and 1 and 0 for states 2 and 3.
	/// </summary>
	private int  map_new_icon_chk(GameLib app,int  map_no)
	{
		if (map_new_get(app,map_no)==0) {
			map_new_set(app,map_no,1);			// 未入場のマップ
		}
		if (map_new_get(app,map_no)==1) {
			return 1;		// 準備が出来たマップ
		}
		return 0;						// 場所が分かっているマップ
	}
	private void world_point_draw(GameLib app)
	{
		int alp;
		int wx,wy,wx2,wy2;
		int i,j;
		int px,py;
		int hn,max_hn;
		// The labels are indexed by the home loop counter, so have_item_list_max must not exceed 5
		// in home mode.
		string[] home_menu_str_tbl={"ギルドへ行く","家に帰る","酒場へ行く","装備屋へ行く","街を出る"};
		// pr_work counts held quests per land tile, so tile ids must stay below 60. pr_work2
		// collects up to 6 have_item_list indices for the selected map.
		int[] pr_work=new int [60];		// マップ・ヘビロ用
		int[] pr_work2=new int [6];
		draw_menu_back(app);
		if (app.home_flg==0) {
			draw_ptn_sub2(app,446,0,-40,100,100,0,100,100,0,0,0,0,0,0);
			draw_ptn_sub2(app,448,1048-get_ptn_width(app,449)/2-get_ptn_height(app,449)/2,-40+get_ptn_width(app,449)/2-get_ptn_height(app,449)/2,
						100,100,0,100,100,0,0,0,0,90,0);//ivy
			draw_ptn_sub2(app,449,0-get_ptn_width(app,449)/2-get_ptn_height(app,449)/2,-40+get_ptn_width(app,449)/2-get_ptn_height(app,449)/2,
						100,100,0,100,100,0,0,0,0,90,0);//ivy

			max_hn=world_point_tbl.Length;
			hn=get_now_world(app);
			j=0;
			// Markers are drawn for points whose column 2 is at least 0, and the selected one uses
			// the blinking alpha. Touch keys 14+i are registered only while no ask is open.
			for (i=0;i<app.map_list_max;i++) {
				wx=world_point_tbl[app.map_list[i]][0];
				wy=world_point_tbl[app.map_list[i]][1];

				alp=100;
				if (app.selUse==i) {
					alp=icade_col_par_get();
				}
				if (world_point_tbl[app.map_list[i]][2]>=0) {
					int wa2=world_point_tbl[app.map_list[i]][2];
					if (wa2>=0 ) {
						draw_ptn_sub2(app,303,wx-get_ptn_width(app,303)/2,
								wy-get_ptn_height(app,303)/2,100,100,0,100,alp,0,0,0,0,0,0);
						if (app.map_ask_flg==0) {
							sys_key_req(14+i,wx-get_ptn_width(app,303)/2,wy-get_ptn_height(app,303)/2,get_ptn_width(app,303),get_ptn_height(app,303)*2,1,1);
						}
					}
				}
			}
			__setColor(app,0xffffff);
			setShadowColor(app,0);
			// Label width is the text width plus KEY_DIR_26, with a minimum of 80.
			for (i=0;i<app.map_list_max;i++) {
				wx=world_point_tbl[app.map_list[i]][0];
				wy=world_point_tbl[app.map_list[i]][1];
				if (world_point_tbl[app.map_list[i]][3]!=0) {
					alp=get_str_width(mini_map_str[app.map_list[i]])+KEY_DIR_26;
					if (alp<80) {
						alp=80;
					}//+++
					// When bit 0x8000 is set and 0x4000 is clear, the low 11 bits are absolute
					// screen coordinates; for example, 0x8000 plus 300 gives x 300. Otherwise the
					// values are offsets from the point.
					if ((world_point_str_pos_tbl[app.map_list[i],0]&0x8000)!=0 &&
  						(world_point_str_pos_tbl[app.map_list[i],0]&0x4000)==0) {
						int str_x;
						int str_y;
						str_x=world_point_str_pos_tbl[app.map_list[i],0]&2047;
						str_y=world_point_str_pos_tbl[app.map_list[i],1]&2047;
						window_draw(app,str_x-alp/2,str_y-(KEY_DIR_1),alp,KEY_DIR_MENU,KEY_DIR_2,0,100);//+++
						drawString_sub(app,mini_map_str[app.map_list[i]],str_x,-(5)+str_y,9);
					} else {
						window_draw(app,wx+world_point_str_pos_tbl[app.map_list[i],0]-alp/2,
								wy+world_point_str_pos_tbl[app.map_list[i],1]-(KEY_DIR_1),
								alp,KEY_DIR_MENU,KEY_DIR_2,0,100);//+++
						drawString_sub(app,mini_map_str[app.map_list[i]],wx+world_point_str_pos_tbl[app.map_list[i],0],-(5)+(wy+world_point_str_pos_tbl[app.map_list[i],1]),9);
					}
				}
				// Entries from 1 up get a badge while their state is 0 or 1. Calling
				// map_new_icon_chk here also marks an unseen map as state 1.
				if (app.map_list[i]>=1 && map_new_icon_chk(app,app.map_list[i])!=0) {
					wx2=world_point_tbl[app.map_list[i]][0]-KEY_DIR_MENU;
					wy2=world_point_tbl[app.map_list[i]][1]-(KEY_DIR_14);
					draw_ptn_sub2(app,294,wx2,wy2,94,94,0,100,100,0,0,0,0,0,0);
					if (map_new_icon_chk(app,app.map_list[i])!=0) {
						draw_ptn_sub2(app,258,wx2-3,wy2+4,100,100,0,100,100,0,0,0,0,0,0);
					} else {
						draw_ptn_sub2(app,301,wx2-5,wy2+4,100,100,0,100,100,0,0,0,0,0,0);
					}
				}
			}
			// Entries of 9000 and above read their tile from scr_hensu[3685 + n - 9000], and the
			// others from quest_map_data_tbl column 0. A failing lookup logs and uses tile 0, and
			// map_land_chg replaces the tile unless it returns -1.
			for (i=0;i<app.have_item_list_max;i++) {
				int iltile;
				if (app.have_item_list[i]>=9000) {
					iltile=app.scr_hensu[3685+app.have_item_list[i]-9000];
				} else {
					try {
						iltile=quest_map_data_tbl[app.have_item_list[i],0];
					} catch (System.Exception){
						iltile=0;
						Debug.LogError("#1 quest_map_data_tbl Access error "+app.have_item_list[i]);
					}
				}
				if (map_land_chg(app,iltile,1)!=-1) {
					iltile=map_land_chg(app,iltile,1);
				}
				pr_work[iltile]++;
			}
			// This reverse pass draws at most one badge per tile. It zeroes the tile's count after
			// drawing, so several quests on one tile show a single badge.
			for (i=app.have_item_list_max-1;i>=0;i--) {
				int iltile;
				if (app.have_item_list[i]>=9000) {
					iltile=app.scr_hensu[3685+app.have_item_list[i]-9000];
				} else {
					try {
						iltile=quest_map_data_tbl[app.have_item_list[i],0];
					} catch (System.Exception){
						iltile=0;
						Debug.LogError("#2 quest_map_data_tbl Access error "+app.have_item_list[i]);
					}
				}
				if (map_land_chg(app,iltile,1)!=-1) {
					iltile=map_land_chg(app,iltile,1);
				}
				if (pr_work[iltile]>0 || map_new_icon_chk(app,iltile)!=0) {
					wx2=world_point_tbl[iltile][0]-KEY_DIR_MENU;
					wy2=world_point_tbl[iltile][1]-(KEY_DIR_14);
					draw_ptn_sub2(app,294,wx2,wy2,94,94,0,100,100,0,0,0,0,0,0);
					if (map_new_icon_chk(app,iltile)!=0) {
						draw_ptn_sub2(app,258,wx2-3,wy2+4,100,100,0,100,100,0,0,0,0,0,0);
					} else {
						draw_ptn_sub2(app,301,wx2-5,wy2+4,100,100,0,100,100,0,0,0,0,0,0);
					}
					pr_work[iltile]=0;
				}
			}
		} else {//home_flg
			draw_ptn_sub2(app,452,0,-40,100,100,0,100,100,0,0,0,0,0,0);//home_gnd
			draw_ptn_sub2(app,454,1048-get_ptn_width(app,455)/2-get_ptn_height(app,455)/2,-40+get_ptn_width(app,455)/2-get_ptn_height(app,455)/2,
						100,100,0,100,100,0,0,0,0,90,0);//home_ivy
			draw_ptn_sub2(app,455,0-get_ptn_width(app,455)/2-get_ptn_height(app,455)/2,-40+get_ptn_width(app,455)/2-get_ptn_height(app,455)/2,
						100,100,0,100,100,0,0,0,0,90,0);//home_ivy
			__setColor(app,0xffffff);
			setShadowColor(app,0);
			// Point positions come from home_point_pos_tbl per entry. Entry 4 uses pattern 328
			// with its own touch box, and the others use a box three times the size of pattern
			// 303.
			for (i=0;i<app.have_item_list_max;i++) {
				wx=home_point_pos_tbl[app.have_item_list[i],0];
				wy=home_point_pos_tbl[app.have_item_list[i],1];
				if (wx>=0 && wx>=0) {
					alp=100;
					if (app.selUse==i) {
						alp=icade_col_par_get();
					}
					if (i==4) {
						draw_ptn_sub2(app,328,wx-get_ptn_width(app,328)/2,
								wy-get_ptn_height(app,328)/2,100,100,0,100,alp,0,0,0,0,0,0);
						if (app.map_ask_flg==0) {
							sys_key_req(14+i,wx-get_ptn_width(app,328)/2-KEY_DIR_6,wy-get_ptn_height(app,328)/2-6,
										get_ptn_width(app,328)+KEY_DIR_26,get_ptn_height(app,328)+60,1,1);
						}
					} else {
						draw_ptn_sub2(app,303,wx-get_ptn_width(app,303)/2,
								wy-get_ptn_height(app,303)/2,100,100,0,100,alp,0,0,0,0,0,0);
						if (app.map_ask_flg==0) {
							sys_key_req(14+i,wx-get_ptn_width(app,303)/2-KEY_DIR_ANA_ALL,wy-get_ptn_height(app,303)/2-KEY_DIR_16,
										get_ptn_width(app,303)*3,get_ptn_height(app,303)*3,1,1);
						}
					}
				}
				setFont(0,KEY_DIR_4);
				alp=get_str_width(home_menu_str_tbl[i])+KEY_DIR_26;
				if (alp<100) {
					alp=100;
				}//+++
				window_draw(app,wx+home_point_win_tbl[i,0],wy+home_point_win_tbl[i,1],alp,KEY_DIR_ANA_ALL,KEY_DIR_2,0,100);
				drawString_sub(app,home_menu_str_tbl[i],wx+home_point_win_tbl[i,0]+alp/2,wy+home_point_win_tbl[i,1]+(KEY_DIR_1),9);
			}
		}
		setFont(0,KEY_DIR_10);
		//マップ or 市街地
		if (app.home_flg==0) {
			wx=app.mini_scr_x;
			wy=0;
			setFont(0,KEY_DIR_10);
			window_draw(app,10,10,184,KEY_DIR_MAX,0x40000,5,100);
			__setColor(app,0xffffff);
			drawString_sub(app,"マップ選択",102,KEY_DIR_12,9);
			j=0;
			// j counts held quests whose resolved tile equals the selected map's tile, and their
			// indices go to pr_work2.
			for (i=0;i<app.have_item_list_max;i++) {
				int iltile;
				if (app.have_item_list[i]>=9000) {
					iltile=app.scr_hensu[3685+app.have_item_list[i]-9000];
				} else {
					try {
						iltile=quest_map_data_tbl[app.have_item_list[i],0];
					} catch (System.Exception){
						iltile=0;
						Debug.LogError("#3 quest_map_data_tbl Access error "+app.have_item_list[i]);
					}
				}
				if (map_land_chg(app,iltile,1)!=-1) {
					iltile=map_land_chg(app,iltile,1);
				}
				if (iltile==map_land_chg(app,app.map_list[app.selUse],1)) {
					pr_work2[j]=i;
					j++;
				}
			}
			// With no matching quests the standard two-choice window is shown. Otherwise a larger
			// window draws the yes/no buttons and one card per quest.
			if (app.map_ask_flg==1) {
				string[] ss=new string[2];
				ss[0]=string.Format("{0}に移動しますか？",mini_map_str2[app.map_list[app.selUse]]);
				ss[1]="";
				fillRectRGB(0,0,960,640,0x7f000000,0,1);
				if (j==0) {
					sel_window_draw(app,8,205,ss,menu_sel_ans_str_tbl[66],2,app.selAsk,14,0);
				} else {
					window_draw(app,8,85,944,450,1,5,100);
					__setColor(app,0xffffff);
					setShadowColor(app,0);
					for (i=0;i<ss.Length;i++) {
						drawString_sub(app,ss[i],480,227+(i*KEY_DIR_18)-KEY_ALL_WORK_IDX,9);
					}
					px=1;
					for (i=0;i<2;i++) {//はい
						__setColor(app,0xffffff);
						int anime=0;
						py=KEY_DIR_2;
						alp=100;
						// Yes/no highlighting is drawn only while sys_save[KEY_DIR_17] is nonzero.
						if (i==app.selAsk && app.sys_save[KEY_DIR_17]!=0) {
							anime=4;
							py|=0x4000;
							__setColor(app,0xffff00);
						}
						window_draw(app,8+sel_btn_pos_tbl[px,0]+i*sel_btn_pos_tbl[px,2],198,sel_btn_pos_tbl[px,1],70,py,anime,alp);
						drawString_sub(app,menu_sel_ans_str_tbl[66][i],8+sel_btn_pos_tbl[px,0]+i*sel_btn_pos_tbl[px,2]
							+sel_btn_pos_tbl[px,1]/2,222,9);
						sys_key_req(14+i,8+sel_btn_pos_tbl[px,0]+i*sel_btn_pos_tbl[px,2],198,
							sel_btn_pos_tbl[px,1],70,1,2);
					}
					
					__setColor(app,0xffffff);
					drawString_sub(app,"進行するクエスト",480,288,9);
					for (i=0;i<j;i++) {
						int kind=0;
						short qno=app.have_item_list[pr_work2[i]];
						px=qno;
						int qno2=qno;
						// Entries of 9000 and above are kind 2, entries below 14 are kind 0, and
						// the rest are kind 1. Kind 2 entries resolve their data index through
						// scr_hensu[3690 + n - 9000], while quest_exp_get still receives the
						// original number qno2.
						if (px>=9000) {
							kind=2;
						} else  if (px<14) {
							kind=0;
						} else {
							kind=1;
						}
						// Cards sit in two columns. For example, i=3 gives wx 510 and wy 390.
						wx=68+(442*(i%2));
						wy=318+(i/2*72);
						if (px>=9000) {
							px=app.scr_hensu[3690+px-9000];				
						}
						window_draw(app,wx,wy,382,62,KEY_DIR_2,9,100);
						draw_ptn(app,286+quest_data_tbl[px][1],14+wx,14+wy);
						setFont(0,KEY_DIR_4);
						drawString_sub(app,get_pname_chg(app,quest_name_tbl[px]),KEY_DIR_ANA_ALL3+wx,KEY_DIR_SC_UP+(wy),8);
						__setColor(app,0xffffff);
						setFont(0,KEY_DIR_2);
						if (kind==2) {
							drawString_sub(app,"最低RANK: "+"ALL",250+wx,KEY_DIR_SC_UP+(wy),8);
						} else  {
							drawString_sub(app,"最低RANK: "+hunter_rank_str[quest_data_tbl[px][0]],250+wx,KEY_DIR_SC_UP+(wy),8);
						}
						setFont(0,14);
						__setColor(app,0xe0e0ff);
						drawString_sub(app,quest_kind[kind],wx+KEY_DIR_ANA_ALL3+200-(KEY_DIR_26),KEY_DIR_21+(wy),8);
						__setColor(app,0xffffff);
						setFont(0,KEY_DIR_2);
						drawString_sub(app,quest_mini_setumei_tbl[px],wx+KEY_DIR_ANA_ALL3,KEY_DIR_20+wy,8);
						drawString_sub(app,"獲得EXP : "+quest_exp_get(app,qno2),wx+250,KEY_DIR_20+wy,8);
						setFont(0,KEY_DIR_10);
					}
				}
			} else {
				int cnt=0;
				// Three or fewer quests use a one-row strip at y 604, and more quests use a taller
				// strip at 568.
				if (j<=3) {
					fillRectRGB(0,604,960,KEY_DIR_22,0x7f000000,0,1);
				} else {
					fillRectRGB(0,568,960,72,0x7f000000,0,1);
				}
				window_draw(app,2,606,200,KEY_DIR_20,KEY_DIR_2,0,100);
				setFont(0,KEY_DIR_1);
				drawString_sub(app,mini_map_str2[app.map_list[app.selUse]],104,614,9);
				setFont(0,KEY_DIR_10);
				{
					// Slots round up to 3 or 6, and a j above 6 is kept as is. Slots past j get px
					// -1 and are drawn as blank windows.
					i=j;
					if (i<=3) {
						i=3;
					} else if(i<=6) {
						i=6;
					}
					int row_max=i;
					for (;i>0;i--,cnt++) {
					if (cnt<j) {
						short qno=app.have_item_list[pr_work2[cnt]];
						px=qno;
					} else {
						px=-1;
					}
					// For example, j=4 gives row_max 6. Slots 0-2 sit at y 572 and slots 3-5 sit
					// KEY_DIR_20 lower, each 250 wide starting from x 200.
					wx=200+(250*(cnt%3));
					wy=572;
					if (row_max==3) {
						wy+=KEY_DIR_20;
					}
					if (cnt>=3) {
						wy+=KEY_DIR_20;
					}
					if (px>=9000) {
						px=app.scr_hensu[3690+px-9000];				
					}
					window_draw(app,wx,wy,250,KEY_DIR_20,KEY_DIR_2,9,100);
					if (cnt<j) {
						setFont(0,KEY_DIR_1);
						drawString_sub(app,get_pname_chg(app,quest_name_tbl[px]),125+wx,9+wy,9);
						setFont(0,KEY_DIR_10);
					}
					}
				}
			}
		} else {
			window_draw(app,10,10,184,KEY_DIR_MAX,0x40000,5,100);
			__setColor(app,0xffffff);
			drawString_sub(app,"市街地",102,KEY_DIR_12,9);
		}
	}

	/// <summary>
	/// Returns the first nonzero scr_flg in the inclusive range from st to ed, or 0 if there is
	/// none.
	/// </summary>
	private int  chk_flg_on(GameLib app,int  st,int  ed)
	{
		int i;
		for (i=st;i<=ed;i++) {
			if (app.scr_flg[i]!=0) {
				return app.scr_flg[i];
			}
		}
		return 0;
	}
	/// <summary>
	/// The slot index is scr_flg[159] plus 70; for example, 3 gives slot 73. A scr_flg[159] of 0 or
	/// less returns -1.
	/// </summary>
	private int  chk_flg_on_senmetu(GameLib app)
	{
		int val;
		val=app.scr_flg[159]-1+71;
		if (val<71) {
			return -1;
		}
		if (app.scr_flg[val]!=0) {
			return app.scr_flg[val];
		} else {
			return 0;
		}
	}
	private void chk_flg_set(GameLib app,int  st,int  ed,int  num)
	{
		int i;
		for (i=st;i<=ed;i++) {
			app.scr_flg[i]=(sbyte)num;
		}
	}
	private void chk_flg_set_senmetu(GameLib app,int  num)
	{
		int val;
		// Nothing is written while scr_flg[159] is 0.
		if (app.scr_flg[159]!=0) {
			val=app.scr_flg[159]-1+71;
			app.scr_flg[val]=(sbyte)num;
		}
	}
	private void chk_flg_rnd_senmetu(GameLib app,int  num)
	{
		int val;
		// num 0 returns early, so the modulo below never divides by zero.
		if (num==0) {
			return;
		}
		val=app.scr_flg[159]-1+71;

		// Only a slot holding exactly 1 is replaced, with 100 plus srnd(app) modulo num.
		if (app.scr_flg[val]==1) {
			num=(srnd(app)%num)+100;
			app.scr_flg[val]=(sbyte)num;
		}
	}
	private void chk_flg_rnd(GameLib app,int  st,int  ed,int  num)
	{
		int i;
		if (num==0) {
			return;
		}
		for (i=st;i<=ed;i++) {
			// Same rule as chk_flg_rnd_senmetu, applied to every slot from st to ed inclusive.
			if (app.scr_flg[i]==1) {
				app.scr_flg[i]=(sbyte)((srnd(app)%num)+100);
			}
		}
	}
	private void all_ply_kaifuku(GameLib app)
	{
		int i;
		int now;
		// Party slots come from scr_hensu[269..274], and a negative id marks an empty slot that is
		// skipped.
		for (i=0;i<6;i++) {
			now=app.scr_hensu[i+254+15];
			if (now>=0) {
				// For each member, sint_set2 receives the value of chr_para_get with parameter 8,
				// which the line's own comment marks as hp.
				sint_set2(app,app.scr_hensu,now+379+15,now+379+736,chr_para_get(app,now,8));		// hp
				app.scr_hensu[now+395+15]=(short)(app.scr_hensu[now+403+15]+app.scr_hensu[now+539+15]+app.scr_hensu[now+715+15]);
				// This keeps only bit 0x4000 of the member's field, and the next line copies one
				// field from another.
				app.scr_hensu[now+1025+15] &= 0x4000;
				app.scr_hensu[now+785+15]=app.scr_hensu[now+777+15];
			}
		}
	}
	private bool isCracked()
	{
		
		return false;
	}
	private void drawImageMap(GameLib app,int  idx,int  x,int  y,int  ofsx,int  ofsy,int  szx,int  szy)	// 06/03/09
	{
		int sx,sy;
		int ix,iy;
		int idx3;
		int ww,hh;
		int ww2;
		ww=-screen_ofx;
		hh=-screen_ofy;
		ww2=app.scr_put_dot_size_y;
		if (layer_zoom[1]!=1 || zoom_normal_flg!=0) {
			ww=-screen_ofx-screen_width/2;
			hh=-screen_ofy-screen_height/2;
			ww2=app.scr_put_dot_size_y+screen_height/2;
		}
		// Tiles fully outside the visible area are skipped. Under zoom the bounds widen by half
		// the screen.
		if (idx>=0 && x+szx>=ww && y+szy>=hh && y<ww2) {//08/12/27
			sx=sy=0;
			{
				ix=app.map_haba;
				idx3=idx;
			}
			int c=KEY_DIR_ANA_ALL;
			{
				// iy must be computed first because the next line overwrites ix, which still holds
				// the map width here. For example, width 10 and idx 23 give iy 120 and ix 180.
				iy=sy+idx3/ix*60;
				ix=sx+idx3%ix*60;
			}
			// Drawing happens only when the image slot is not -1. The texture uses the low 15
			// bits, and the font request adds 0x8000.
			if (shared_data.all_img[c]!=-1) {
				shared_data.map_write_texture = shared_data.all_img[c]&0x7fff;
				spr_req_font_set(shared_data.map_write_texture | 0x8000);
				drawAtPointMapBuff_Write(shared_data.map_write_texture, x, y, ix + ofsx, iy + ofsy, szx, szy, 1);
			}
		}
	}
	private void drawImageMapSml(GameLib app,int  idx,int  x,int  y,int  ofsx,int  ofsy,int  szx,int  szy)	// 06/03/09
	{
		int sx,sy;
		int ix,iy;
		int idx3;
		// Culling here ignores zoom, and the source rectangle is scaled down by mini_map_zoom.
		if (idx>=0 && x+szx>=-screen_ofx && y+szy>=-screen_ofy && y<app.scr_put_dot_size_y) {//08/12/27
			sx=sy=0;
			{
				ix=app.map_haba;
				idx3=idx;
			}
			int c=KEY_DIR_ANA_ALL;
			{
				iy=sy+idx3/ix*60;
				ix=sx+idx3%ix*60;
			}
				shared_data.map_write_texture = shared_data.all_img[c]&0x7fff;
				spr_req_font_set(shared_data.map_write_texture | 0x8000);
				//ミニマップはでか過ぎしたのでちょっとちっさくしといた
				drawAtPointMapBuff_WriteScale(shared_data.map_write_texture, x, y, ix + ofsx, iy + ofsy, szx, szy,szx/app.mini_map_zoom,szy/app.mini_map_zoom, 1);

		}
	}
	private void drawImageMapUP(GameLib app,int  idx,int  x,int  y,int  ofsx,int  ofsy,int  szx,int  szy)
	{
		int sx,sy;
		int ix,iy;
		int idx3;
		
		int ww,hh;
		int ww2;
		ww=-screen_ofx;
		hh=-screen_ofy;
		ww2=app.scr_put_dot_size_y;
		
		if (layer_zoom[1]!=1 || zoom_normal_flg!=0) {
			ww=-screen_ofx-screen_width/2;
			hh=-screen_ofy-screen_height/2;
			ww2=app.scr_put_dot_size_y+screen_height/2;
		}
		// This uses the same culling and tile math as drawImageMap, but draws from image
		// KEY_DIR_ANA_ALL2 through SprReq.
		if (idx>=0 && x+szx>=ww && y+szy>=hh && y<ww2) {//08/12/27
			sx=sy=0;
			{
				ix=app.map_haba;
				idx3=idx;
			}

			int c=KEY_DIR_ANA_ALL2;
			{
				iy=sy+idx3/ix*60;
				ix=sx+idx3%ix*60;
			}

			SprReq(shared_data.all_img[c], x, y, ix + ofsx, iy + ofsy, szx, szy,0,0,100,100,0,y,0);

		}//if (idx>=0 .. )
	}

	/// <summary>
	/// The pattern's image comes from all_idx.
	/// </summary>
	private void draw_ptn_zoom(GameLib app,int  ptn,int  x,int  y,int  zoom)
	{
		draw_ptn_sub(app,ptn,x,y,(int)app.all_idx[ptn],zoom);
	}

	private void draw_ptn_sub(GameLib app,int  ptn,int  x,int  y,int  img,int  zoom)
	{
		if (shared_data.all_img[img]!=-1) {
			// all_ptn stores four ints per pattern. Each is divided by zoom/100, so zoom 200
			// halves them.
			int adr=ptn<<2;
			int sx,sy,ex,ey;
			int ww;

			ww=zoom/100;

			sx=(app.all_ptn[adr+0])/ww;
			sy=(app.all_ptn[adr+1])/ww;
			ex=(app.all_ptn[adr+2])/ww;
			ey=(app.all_ptn[adr+3])/ww;
			SprReq(shared_data.all_img[img],x,y,sx,sy,ex,ey,0,0,zoom,zoom,0,-1,0);//+++
		}
	}
}
