/*
 * Runs the warp destination menu and sets up the customize menu. menu_item_warp_ctrl is called
 * once per frame: it lets the player pick a destination from a list, then answer a two-choice
 * prompt. A confirm starts effect 14, and once that effect reports it has finished, the item or
 * skill is paid for, the menus are removed and the warp fields are filled in. menu_item_warp_ret
 * steps back one stage, and menu_custom_init prepares the state and registers the customize
 * handlers.
 */
using System;
using UnityEngine.UI;

//	┏━━━━━━━━━━━━━━━━┓
//	┃		　ゲーム処理系		 			   	         	       	 ┃
//	┗━━━━━━━━━━━━━━━━┛

public partial class gameSystem
{
	private void menu_item_warp_ctrl(GameLib app){
		int	sel_reserve;
		int n = 0;

		// genCnt drops by one on each call, and input is only read once it reaches zero.
		if(app.genCnt == 0){
			if(app.efe_draw_flg == 0){
				if(app.genFlg == 0){
					// selOpt keeps the highlighted list index, and later it picks the destination
					// entry from shop_item_list.
					app.selOpt = dram_item_list_ctrl(app, 0, app.joyCnt);
					if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ){
						snd_req_sub(app, 23, 1);
						app.genFlg = 1;
						app.selAsk = 0;
					}
				}	else	{
					// When no bit of 1225 is held and a bit of 49152 is newly pressed,
					// get_sc_key_idx maps that key to an answer, and n makes it count as a
					// confirm.
					if( ( app.joyCnt & 1225L ) == 0 && ( app.joyTrg & 49152L ) != 0 ){
						app.selAsk = get_sc_key_idx( app.joyTrg & 49152L );
						n = 1;
					}
					if(( app.joyTrg & _KEY_DIR_SELECT ) != 0 || n != 0){
						snd_req_sub(app, 23, 1);
						// An answer of 0 returns to the list; any other answer starts effect 14
						// and waits for it to finish.
						if(app.selAsk== 0){
							menu_item_warp_ret(app);
						}	else	{
							efe_set(app, 14, 10, 0, 0, 0);
							app.sftKeyChg = 0;
						}
					}	else if( (app.joyCnt & 192L ) != 0 ){
						// This toggles between the two answers, for example 1 becomes (1+1)&1 = 0.
						app.selAsk = ( app.selAsk + 1 ) & 1;
						snd_req_sub(app, 22, 1);
					}
				}
			}	else	{
				disp_efe_ctrl(app);
				// Bit 128 marks the effect as finished, and resetting efe_draw_flg to 0 keeps this
				// block from running again on later frames.
				if( ( app.efe_draw_flg & 128 ) != 0 ){
					app.efe_draw_flg = 0;
					if(app.item_use_mode == 1){
						item_chk(app, app.use_item_num, 0);
					}	else	{
						// For a skill, the SP cost is subtracted as a negative amount, counter
						// 1101 is updated and skill experience is added.
						sel_reserve	= ace_shouhi_sp_get(app,btl_narabi_idx_get(app, app.use_item_chr),skill_data_tbl[(int)app.use_item_num][0],app.use_item_num);
						Update_Counter(app, 1101, 1);						
						add_chr_sp(app,app.use_item_chr , (- (sel_reserve) ));		                                                                                                                                                                        /* プレイヤーのＳＰを減らす */
						bskill_exp_add(app,btl_narabi_idx_get(app, app.use_item_chr), app.use_item_num);							/* Ｓスキル熟練度を加算 */
					}

					// sel_reserve is reused here to hold the destination index for every jump
					// table.
					sel_reserve = app.shop_item_list[app.selOpt];	/* 休息地の場合、移動先の休息地のインデックスを取得する */

					kill_menu_ret_all(app);	/* メニュー削除関数：全て削除 */

					app.gamPha	= 11;
					// Table entries are scaled by 60, so an entry of 5 gives 300.
					app.worpPosX = map_jump_pos_tbl[sel_reserve][0] * 60;
					app.worpPosY = map_jump_pos_tbl[sel_reserve][1] * 60;
					app.worpMuki = 3;
					app.scr_hensu[260] = (short)get_now_world(app);
					// The current world shifted left by 2 is the world times 4.
					app.worpMap	 = get_now_world(app) << 2;
					app.worpFlg	 = 2;
					app.scr_hensu[6] = 6;
					efe_set(app, 13, 10, 0,0, 0);
					app.map_effect_mode = 2;
					// In each vehicle block the vehicle is moved to its own table's entry if it is
					// being ridden or scr_flg[37] names it, and the player index is moved with it.
					if( world_flg_ride_map_get(app,1) != 0 || app.scr_flg[37] == 1 ){
						app.scr_flg[39] = 3;
						app.scr_flg[54] = 1;

						app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[ app.plyIdx ] = (short)( ship_jump_pos_tbl[sel_reserve][0] * 60 );
						app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[ app.plyIdx ] = (short)( ship_jump_pos_tbl[sel_reserve][1] * 60 );
						world_flg_ride_map_set(  app,1,1);
						world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
						world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
						world_ride_pos_set(app, 0, 2, app.scr_flg[39]);
					}
					if( world_flg_ride_map_get(app,2) != 0 || app.scr_flg[37] == 2 || app.scr_flg[37] == 3 || app.scr_flg[37] == 4 ){
						app.air_ship_addy = 0;
						app.air_ship_ofy = 0;
						app.scr_flg[40] = 3;
						app.scr_flg[58] = 1;

						app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[ app.plyIdx ] = (short)( air_ship_jump_pos_tbl[sel_reserve][0] * 60 );
						app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[ app.plyIdx ] = (short)( air_ship_jump_pos_tbl[sel_reserve][1] * 60 );
						world_flg_ride_map_set(app, 2, 1);
						world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
						world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
						world_ride_pos_set(app, 1, 2, app.scr_flg[40]);
					}
					if( world_flg_ride_map_get(app,3) != 0 || app.scr_flg[37] == 5 ){
						app.air_ship_addy = 0;
						app.air_ship_ofy = 0;
						app.scr_flg[31] = 3;
						app.scr_flg[65] = 1;

						app.scr_hensu[95] = app.gchr_x[3] = app.gchr_x[ app.plyIdx ] = (short)( rikka_jump_pos_tbl[sel_reserve][0] * 60 );
						app.scr_hensu[96] = app.gchr_y[3] = app.gchr_y[ app.plyIdx ] = (short)( rikka_jump_pos_tbl[sel_reserve][1] * 60 );
						world_flg_ride_map_set(app, 3, 1);
						world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
						world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
						world_ride_pos_set(app, 2, 2, app.scr_flg[31]);
					}

					// This reset comes after the three checks because they read scr_flg[37].
					app.scr_flg[37] = 0;
					shared_data.key_spr_not_draw = 0;
				}
			}
		}	else	{
			app.genCnt--;
		}
	}	

	/*  ワープ移動のキャンセル処理 */
	private void menu_item_warp_ret(GameLib app)
	{
		// While an effect is running, this only sets menu_ret_snd_cancel_flg; otherwise it either
		// closes the item menu and sets the use fields to -1, or leaves the prompt.
		if(app.efe_draw_flg == 0){
			if(app.genFlg == 0){
				image_delete(app, 1);
				app.mnuFlg &= ~0x100000;
				app.use_item_num= -1;
				app.item_use_mode = -1;
				app.use_item_chr= -1;
				app.menu_title = "アイテム";
				kill_menu();
			}	else	{
				app.genFlg = 0;
			}
		}	else	{
			menu_ret_snd_cancel_flg = 1;
		}
	}
	/* メニューカスタマイズ初期化 */
	private void menu_custom_init(GameLib app)
	{
		app.sftKeyChg	 = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel	= 1;
		app.show_chr	 		= 0;
		app.selEqu			= 0;
		app.selGrp			= 0;
		app.selOptSta		= 1;

		sel_ctrl_init(app, 1, app.show_chr, app.player_max);
		app.menu_title = "CUSTOM";
		menu_flick_init(app);
		page_window_touch_init(app);
		app.sub_cock_draw_cancel_flg = 1;
		// The ctrl, draw and ret delegates are registered last, after all the state they read has
		// been set.
		add_menu(new Delegate(menu_custom_ctrl), new Delegate(menu_custom_draw), new Delegate(menu_custom_ret));
	}
}
