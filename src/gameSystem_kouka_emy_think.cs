/*
 * Battle-side helpers for a partial game class that work mostly on state held in the GameLib
 * object. btl_map_draw draws and animates the layered battle background. def_action_set applies
 * equipment-triggered stat boosts when a unit defends, using soubi_kouka_chk to sum matching
 * equipment effects and to record which item fired. Small lookups classify skills, items and enemy
 * models. Enemy AI runs in two steps: emy_think_chk finds the first think-table row whose
 * condition holds, and emy_event_chk carries it out; both share btl_mon_ev_chk, which marks rows
 * as already used.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class gameSystem{

	private void btl_map_draw( GameLib app, int ofs_x, int ab_col, int mode){
		int i,cnt,idx,wx,wy,wk;
		float nx,ny;

		// Strong shake: wk=(time/2)&3 cycles 0,1,2,3, so time 0-1 shifts +5, 2-3 none, 4-5 shifts
		// -5 and 6-7 none. The weak shake masks with 2, so wk is only 0 or 2 and alternates
		// between +1 and -1.
		if( cam_shake_flg == true  ){
			wk = ((int)cam_shake_time / 2 ) & 3;
			if( wk == 0 ){
				ofs_x += 5;
			}else if( wk == 2 ){
				ofs_x -= 5;
			}
		}else if( cam_shake_time2 != 0 ){
			wk = ((int)cam_shake_time2 ) & 2;
			if( wk == 0 ){
				ofs_x += 1;
			}else if( wk == 2 ){
				ofs_x -= 1;
			}
		}

		cnt = 0;
		// Row [0] is the piece count, and each piece takes 10 entries from 1+i*10: signed frame
		// count, base image, start x/y, end x/y, repeat count, animation frame count, and frames
		// per animation step.
		for( i = 0; i < bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][0] ; i++ ){
			// The sign of the frame count picks the layer (non-negative for mode 0, negative for
			// mode 1), while its absolute value is the loop length.
			wk = abs(bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10]);
			if( mode == 0 && bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10] >= 0 || mode == 1 && bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10] < 0 ){
				// On the last frame (counter wk-1) the piece sits exactly on the end point, so
				// truncation error can't leave it short. Example: start 0, end 100, wk 11 gives
				// step 9.09, so frame 5 is at 45 and frame 10 is at 100, not 90.
				if( app.btbg_act_koma[i] >= wk -1 ){
					wx = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+4];
					wy = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+5];
				}else{
					nx = (float)(bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+4] - bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+2]) / wk;
					ny = (float)(bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+5] - bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+3]) / wk;

					wx = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+2] + (int)(nx * app.btbg_act_koma[i])  ;
					wy = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+3] + (int)(ny * app.btbg_act_koma[i])  ;
				}
				if( bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+8] == 0 ){
					idx = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+1];
				}else{
					// Evaluates as base + (counter / step) % count. Example: step 4, count 3,
					// counter 9 gives 9/4=2 and 2%3=2, so base+2.
					idx = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+1]+app.btbg_act_koma[i] / bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+8] %  bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+7];
				}

				// Each repeat is placed one source width further right; all_ptn holds four values
				// per image, and the third one is that width.
				for(int j = 0; j < bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1+i*10+6]; j++){
					SprReqSub(  shared_data.all_img[app.all_idx[idx]]
						,wx + ofs_x + shared_data.btl_scr_ofs_x - cnt + j * app.all_ptn[idx*4+2]
						,wy
						,app.all_ptn[idx*4+0],app.all_ptn[idx*4+1]
						,app.all_ptn[idx*4+2],app.all_ptn[idx*4+3]
						,0,0,100,100,0,-1,0,100,ab_col
					);
				}
			}
			// Counters advance only on the mode 1 call, and there they advance for every piece
			// whichever layer it is on. Calling mode 1 once per frame therefore steps every
			// animation by one frame, wrapping to 0 at wk.
			if( mode == 1 ){
				app.btbg_act_koma[i] ++;
				if( app.btbg_act_koma[i] >= wk ){
					app.btbg_act_koma[i] = 0;
				}
			}
		}
	}

	/// <summary>
	/// The defending unit is the head of the action queue; scr_hensu[269+slot] maps that battle
	/// slot to a character number.
	/// </summary>
	private void def_action_set( GameLib app ){
		int pl_no = app.scr_hensu[269+app.btl_act_que_tbl[0]];
		int idx;
		int skl_no = 0;
		bool skl_set = false;

		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 1;
		btl_animation_req( pl_no, 3, 0, 0 );

		// A stat whose add value is already KEY_DIR_11 is skipped. Each stat that finds equipment
		// takes the next parameter-change slot, six entries apart; agility is checked last and so
		// does not advance it.
		if( app.btl_chr_add_str[app.btl_act_que_tbl[0]] != KEY_DIR_11 ){ 
			idx = soubi_kouka_chk( app, app.btl_act_que_tbl[0], KEY_DIR_17);
			if( idx != 0 ){ 
				para_chg_dat_set( app, app.btl_act_que_tbl[0], idx, skl_no, 1, 5, 8, KEY_DIR_SC_UP, KEY_DIR_11, 1 );
				skl_set = true;
				skl_no += 6;
			} 
		} 

		if( app.btl_chr_add_def[app.btl_act_que_tbl[0]] != KEY_DIR_11 ){ 
			idx = soubi_kouka_chk( app, app.btl_act_que_tbl[0], KEY_DIR_18);
			if( idx != 0 ){ 
				para_chg_dat_set( app, app.btl_act_que_tbl[0], idx, skl_no, 2, 5, 8, KEY_DIR_SC_DN, KEY_DIR_11, 1 );
				skl_set = true;
				skl_no += 6;
			} 
		} 

		if( app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != KEY_DIR_11 ){ 
			idx = soubi_kouka_chk( app, app.btl_act_que_tbl[0], KEY_DIR_19);
			if( idx != 0 ){ 
				para_chg_dat_set( app, app.btl_act_que_tbl[0], idx, skl_no, 3, 5, 8, KEY_DIR_SC_DN+1, KEY_DIR_11, 1 );
				skl_set = true;
				skl_no += 6;
			} 
		} 

		if( app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != KEY_DIR_11 ){ 
			idx = soubi_kouka_chk( app, app.btl_act_que_tbl[0], KEY_DIR_20);
			if( idx != 0 ){ 
				para_chg_dat_set( app, app.btl_act_que_tbl[0], idx, skl_no, 0, 5, 8, KEY_DIR_SC_DN-2, KEY_DIR_11, 1 );
				skl_set = true;
			} 
		} 

		// The all-stat boost is tried whenever at least one of the four stats is not yet
		// KEY_DIR_11.
		if(  app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != KEY_DIR_11 || 
			app.btl_chr_add_str[app.btl_act_que_tbl[0]] != KEY_DIR_11 ||
			app.btl_chr_add_def[app.btl_act_que_tbl[0]] != KEY_DIR_11 ||
			app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != KEY_DIR_11 ){ 
			idx = soubi_kouka_chk( app, app.btl_act_que_tbl[0], KEY_DIR_21);
			if( idx != 0 ){
				para_all_up_set( app, app.btl_act_que_tbl[0], idx, 0 );
				skl_set = true;
			} 
		} 


		if( skl_set == true ){
			// kouka_hatudou_soubi was set by the most recent soubi_kouka_chk call that found a
			// match, so the message names that item.
			item_kouka_msg_set( app, app.kouka_hatudou_soubi, 1 );
		}

		app.not_flip_cnt = 2;
	}

/*---------------------------------------------------
	スキルコマンド取得用
---------------------------------------------------*/
	private int btl_com_dat_get( GameLib app, int skl_dat ){
		// Returns 2 or 9. Ids below 87 give 2, ids 87-150 give 9, and higher ids are decided by
		// skill_data_tbl columns 2, 1, 9 and 12.
		int rc = 2;

		if( skl_dat < 87 ){
			rc = 2;
		}else if( skl_dat >= 87 && skl_dat < 151 ){
			rc = 9;
		}else if( skill_data_tbl[skl_dat][2] == 2 || skill_data_tbl[skl_dat][2] == 4 ){
			rc = 9;
			// Inside this branch column 2 is already 2 or 4, so only the column 9 and column 12
			// tests can drop the result back to 2.
			if( skill_data_tbl[skl_dat][9] == 118 || skill_data_tbl[skl_dat][12] == -9 || skill_data_tbl[skl_dat][2] == 1 ){
				rc = 2;
			}
		}else{
			if( ( skill_data_tbl[skl_dat][2] == 9 || skill_data_tbl[skl_dat][2] == 11 ) && skill_data_tbl[skl_dat][1] == 0 ){
				rc = 9;
			}else if( skill_data_tbl[skl_dat][9] == 119 ){
				rc = 9;
			}
		}

		return( rc );
	}

/*---------------------------------------------------
	経験値アップアイテム使用チェック
	return	0	不可
			1	可
---------------------------------------------------*/
	private int exp_up_item_use_chk( GameLib app, int item_no ){
		int rc = 1;

		// Only items with bit 2048 in effect column 2 can be refused. Such an item returns 0 when
		// scr_hensu[317] is 999, when scr_flg[142] is 1, or when effect column 3 is 0, 1 or 2.
		if( ( item_effect_no_tbl[item_no][2] & 2048 ) != 0 ){ 
			if(app.scr_hensu[317] == 999 ||
				app.scr_hensu[317] == 999 ||
				app.scr_hensu[317] == 999 ||
				app.scr_hensu[317] == 999 ||
				app.scr_hensu[317] == 999 ||
				app.scr_flg[142] == 1 ){
					rc = 0;
			}else if( item_effect_no_tbl[item_no][3] == 0 ){ 
				rc = 0;
			}else if( item_effect_no_tbl[item_no][3] == 1 ){ 
				rc = 0;
			}else if( item_effect_no_tbl[item_no][3] == 2 ){ 
				rc = 0;
			} 

		}

		return( rc );
	}

/*---------------------------------------------------
	繰り返し使用不能スキルか否かをチェック
	return	0	使用可能
			1	使用不可
---------------------------------------------------*/
	private int non_repeat_skill_chk( GameLib app, int skill_no ){
		int i,cnt;
		int rc = 1;

		// Returns 0 as soon as column 8 or column 9 of the skill matches any listed value; if
		// neither column matches, it returns 1.
		short[] non_repeat = new short[]{ 
			84, 32, 202, 92, 60, 161, 31, 99, 159, 147, 
			156, 178, 150, 227, 139, 103, 41, 270, 273 }; 

		cnt = non_repeat.Length;
		for( i = 0 ; i < cnt ; i++ ){
			if(	skill_data_tbl[skill_no][8] == non_repeat[i] ||
				skill_data_tbl[skill_no][9] == non_repeat[i] ){
	
				rc = 0;
				break;
			}
		}
		return( rc );
	}

/*---------------------------------------------------
	装備効果値の補正
	使用する事が出来る時には使用する装備番号を残す
	return		値	補正値
				0	使用可能な装備は無し
---------------------------------------------------*/
	private int soubi_kouka_chk( GameLib app, int idx, int chk_kouka ){
		int st_cnt,cnt=0;
		int i;
		int rc = 0;
		int hit = 0;

		// idx -1 sums over the whole party: btl_ply_max members in battle, player_num_get members
		// outside battle. Any other idx checks just that one slot.
		if( idx == -1 ){
			st_cnt = 0;
			if( app.battle_flg == true ){
				cnt = app.btl_ply_max;
			}else{
				cnt = player_num_get( app );
			}
		}else{
			st_cnt = idx;
			cnt = idx+1;
		}

		for( i = st_cnt ; i < cnt ; i++ ){
			if( app.battle_flg == true && i >= app.btl_ply_max ){
				continue;
			}
			int pl_no = app.scr_hensu[269+i];
			// Equipment slots store the item number plus 100, so subtracting 100 gives the
			// soubi_kouka_tbl row, and a negative result means the slot is empty. Nine slots are
			// read from separate scr_hensu blocks, each indexed by character number.
			int sb_1 = app.scr_hensu[514+pl_no]-100;
			int sb_2 = app.scr_hensu[522+pl_no]-100;
			int sb_3 = app.scr_hensu[3192+pl_no]-100;
			int sb_4=0,sb_5=0,sb_6=0;
			int sb_7=0, sb_8=0, sb_9 = 0;
			sb_4 = app.scr_hensu[530+pl_no]-100;
			sb_5 = app.scr_hensu[466+pl_no]-100;
			sb_6 = app.scr_hensu[594+pl_no]-100;
			sb_7 = app.scr_hensu[1219+pl_no]-100;
			sb_8 = app.scr_hensu[1227+pl_no]-100;
			sb_9 = app.scr_hensu[1235+pl_no]-100;

			if( sb_1 >= 0 ){
				// Column 0 is the primary effect and column 2 its value; column 1 is the secondary
				// effect and column 3 its value. When the primary matches, the secondary is not
				// tested. Values from all matching items are summed, for example 3+5 gives 8.
				if( soubi_kouka_tbl[sb_1][0] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_1][2];
					app.kouka_hatudou_soubi = (short)(sb_1+100);
					hit = 1;
				}else if( soubi_kouka_tbl[sb_1][1] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_1][3];
					app.kouka_hatudou_soubi = (short)(sb_1+100);
					hit = 1;
				}
			}
			if( sb_2 >= 0 ){
				if( soubi_kouka_tbl[sb_2][0] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_2][2];
					app.kouka_hatudou_soubi = (short)(sb_2+100);
					hit = 1;
				}else if( soubi_kouka_tbl[sb_2][1] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_2][3];
					app.kouka_hatudou_soubi = (short)(sb_2+100);
					hit = 1;
				}
			}
			if( sb_3 >= 0 ){
				if( soubi_kouka_tbl[sb_3][0] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_3][2];
					app.kouka_hatudou_soubi = (short)(sb_3+100);
					hit = 1;
				}else if( soubi_kouka_tbl[sb_3][1] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_3][3];
					app.kouka_hatudou_soubi = (short)(sb_3+100);
					hit = 1;
				}
			}
			if( sb_4 >= 0 ){
				if( soubi_kouka_tbl[sb_4][0] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_4][2];
					app.kouka_hatudou_soubi = (short)(sb_4+100);
					hit = 1;
				}else if( soubi_kouka_tbl[sb_4][1] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_4][3];
					app.kouka_hatudou_soubi = (short)(sb_4+100);
					hit = 1;
				}
			}
			if( sb_5 >= 0 ){
				if( soubi_kouka_tbl[sb_5][0] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_5][2];
					app.kouka_hatudou_soubi = (short)(sb_5+100);
					hit = 1;
				}else if( soubi_kouka_tbl[sb_5][1] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_5][3];
					app.kouka_hatudou_soubi = (short)(sb_5+100);
					hit = 1;
				}
			}
			if( sb_6 >= 0 ){
				if( soubi_kouka_tbl[sb_6][0] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_6][2];
					app.kouka_hatudou_soubi = (short)(sb_6+100);
					hit = 1;
				}else if( soubi_kouka_tbl[sb_6][1] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_6][3];
					app.kouka_hatudou_soubi = (short)(sb_6+100);
					hit = 1;
				}
			}
			if( sb_7 >= 0 ){
				if( soubi_kouka_tbl[sb_7][0] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_7][2];
					app.kouka_hatudou_soubi = (short)(sb_7+100);
					hit = 1;
				}else if( soubi_kouka_tbl[sb_7][1] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_7][3];
					app.kouka_hatudou_soubi = (short)(sb_7+100);
					hit = 1;
				}
			}
			if( sb_8 >= 0 ){
				if( soubi_kouka_tbl[sb_8][0] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_8][2];
					app.kouka_hatudou_soubi = (short)(sb_8+100);
					hit = 1;
				}else if( soubi_kouka_tbl[sb_8][1] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_8][3];
					app.kouka_hatudou_soubi = (short)(sb_8+100);
					hit = 1;
				}
			}
			if( sb_9 >= 0 ){
				if( soubi_kouka_tbl[sb_9][0] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_9][2];
					app.kouka_hatudou_soubi = (short)(sb_9+100);
					hit = 1;
				}else if( soubi_kouka_tbl[sb_9][1] == chk_kouka ){
					rc += soubi_kouka_tbl[sb_9][3];
					app.kouka_hatudou_soubi = (short)(sb_9+100);
					hit = 1;
				}
			}
		}

		// A match whose values sum to 0 still returns 1, so callers that test for non-zero can
		// tell that an item was found.
		if( hit != 0 && rc == 0 ){
			rc = 1;
		}


		return( rc );
	}

/*---------------------------------------------------
	未修得スキルか否かのテーブル
	return	1	未取得スキル
			0	取得済み
---------------------------------------------------*/
	private int un_learning_chk( int skl_no ){
		int i,max;
		int rc = 1;

		// Returns 1 when skl_no appears in un_learning_skl_list; an early break leaves i below
		// max. If the loop runs to the end, the id is not listed and 0 is returned.
		max = un_learning_skl_list.Length;
		for( i = 0 ; i < max ; i++ ){
			if( skl_no == un_learning_skl_list[i] ){
				break;
			}
		}
		if( i == max ){
			rc = 0;
		}
		return( rc );
	}

/*---------------------------------------------------
	反転描画を行うモデルかどうか否かをチェック
	return	0	通常使用可能
			1	反転描画
---------------------------------------------------*/
	private int hanten_emy_chk( int model_no ){
		int i,cnt;
		int rc = 0;
		cnt = hanten_emy_model_tbl.Length;
		for(i = 0; i < cnt ; i++ ){
			if( model_no == hanten_emy_model_tbl[i] ){
				rc = 1;
				break;
			}
		}

		return( rc );
	}

/*---------------------------------------------------
	取得される可能性のあるスキルの最大値を返す
---------------------------------------------------*/
	private int learning_skill_max_get(){
		int i,max;

		max = 151;
		// Starts from 151 and adds one for each id from 151 to 258 that is not in the list.
		// Example: three listed ids in that range give 151+108-3=256.
		for( i = 151 ; i < 259 ; i++ ){ 
			if( un_learning_chk( i ) == 0 ){
				max++;
			}
		}

		return( max );
	}


	private int hinshi_param_get( GameLib app, int idx, int num ){
		int rc = 0;
		return( rc );
	}

/*---------------------------------------------------
	指定モンスターの生存状態チェック
---------------------------------------------------*/
	private int living_emy_chk( GameLib app, int emy_no ){
		int i;
		int rc = 0;

		// Enemy battle slots run from btl_ply_max to btl_chr_max-1, and btl_emy_no is indexed from
		// 0, so the slot index is shifted down by btl_ply_max. Liveness is judged from
		// btl_chr_hp_write.
		for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ ){
			if( app.btl_emy_no[i-app.btl_ply_max] == emy_no && app.btl_chr_hp_write[i] > 0 ){
				rc = 1;
			}
		}

		return( rc );
	}

/*---------------------------------------------------
	モンスターの思考ルーチンチェック
---------------------------------------------------*/
	private sbyte[] emy_think_chk( GameLib app, int ply_max, int emy_max, int emy_idx, int act_idx ){
		int event_idx;
		// Returns {row, enemy}. A row is found when rc[1] is below emy_max. If no enemy qualifies,
		// the outer loop ends with i equal to emy_max.
		sbyte[] rc = new sbyte[2];
		int i;
		int j = 0,cnt;
		int f,ply_death_cnt;
		int next;

		// 指定されてきたキャラの思考ルーチンチェックからスタート
		for( i = 0 ; i < emy_max ; i++ ){
			if( emy_idx != -1 && i != emy_idx ){
				continue;
			}
			// Think-table rows are 6 entries wide from index 1: condition id, parameter, action
			// code (101 or above counts as an action), and further data that emy_event_chk reads.
			for( j = 0 ; ; j++ ){
				int me_flg = 0;

				// Dead enemies and enemies with flag 4 (set when emy_event_chk commits an attack)
				// get no row this time.
				if( app.btl_chr_hp[i+ply_max] <= 0 || (app.btl_chr_flg[i+ply_max] & 4) != 0 ){
					event_idx = -1;
					break;
				}

				cnt = btl_mon_thk_tbl[app.btl_mst_thk[i]].Length;
				if( 1+j*6 >= cnt ){
					event_idx = -1;
					break;
				}

				event_idx = btl_mon_thk_tbl[app.btl_mst_thk[i]][1+j*6];
				next = btl_mon_thk_tbl[app.btl_mst_thk[i]][1+j*6+1];

				// Rows already marked in btl_mon_ev_chk are not evaluated, so each row fires at
				// most once until the mark is cleared.
				if( app.btl_mon_ev_chk[i][j] == false ){
					switch( event_idx ){
						case 1:
							// Multiplication comes before division. Example: max HP 200 and
							// parameter 30 give a threshold of 60, so HP 60 fires. Unlike case 9,
							// it does not require this enemy to be the one acting.
							if( app.btl_chr_hp[(ply_max+i)] <= app.btl_chr_hp_max[ply_max+i] * next / 100 ){
								me_flg = 1;
							}
							break;
	
						case 2:
							// The parameter must be non-zero here, because the modulo would throw
							// DivideByZeroException.
							if( app.btl_chr_turn[(ply_max+i)] % next == 0 && i+ply_max == act_idx ){
								me_flg = 1;
							}
							break;
	
						case 11:
							if( app.btl_chr_turn[(ply_max+i)] == next && i+ply_max == act_idx ){
								me_flg = 1;
							}
							break;
	
						case 9:
							if( app.btl_chr_hp[ply_max+i] <= app.btl_chr_hp_max[ply_max+i] * next / 100 &&
							   i+ply_max == act_idx ){
								me_flg = 1;
							}
						break;

						case 12:
							for( f = 0 ; f < app.btl_chr_max-ply_max ; f++ ){
								// Fires when any enemy's death-turn counter has reached the
								// parameter while this enemy is acting.
								if( app.btl_chr_death_turn[f] >= next && i+ply_max == act_idx ){
									me_flg = 1;
								}
							}
							break;

						case 18:
							if( app.skl_count[ply_max+i] == next && i+ply_max == act_idx ){
								me_flg = 1;
							}
							break;

						case 17:
							if( living_chr_get( app, 1 ) <= next && i+ply_max == act_idx ){
								me_flg = 1;
							}
							break;

						case 13:
							if( i+ply_max == act_idx ){
								int cnt2 = 0;
								for( f = 0 ; f < ply_max ; f++ ){
									if( app.btl_chr_hp[f] > 0 && (app.btl_chr_flg[f] & 8192) != 0 ){
										cnt2++;
									}
								}
								if( cnt2 >= next ){
									me_flg = 1;
								}
							}
							break;

						case 6:
							// Parameter 4 means every player is down (btl_ply_death equals
							// ply_max); any other value fires as soon as one player has HP 0 or
							// below.
							if( next == 4 ){
								if( app.btl_ply_death == ply_max ){
									me_flg = 1;
								}
							}else{
								for( f = 0 ; f < ply_max ; f++ ){
									if( app.btl_chr_hp[f] <= 0 ){
										me_flg = 1;
										break;
									}
								}
							}
							break;

						case 7:
						case 10:
							ply_death_cnt = 0;
							f = event_idx;
							// Counts downed party members other than the character whose number is
							// the parameter. It fires when ply_max-1 are down; condition 10 also
							// needs this enemy to be acting.
							for( int f2 = 0 ; f2 < ply_max ; f2++ ){
								if( app.scr_hensu[269+f2] != next &&
									app.btl_chr_hp[f2] <= 0 ){
									ply_death_cnt++;
								}
							}
							if( ply_death_cnt == ply_max - 1 ){
								//ストラ専用の処理を追加
								if( f != 10 || i+ply_max == act_idx ){
									me_flg = 1;
								}
							}
							break;

						case 8:
							for( f = 0 ; f < ply_max ; f++ ){
								if( app.scr_hensu[269+f] == next ){
									me_flg = 1;
									break;
								}
							}
							break;

						case 16:
							for( f = 0 ; f < app.btl_chr_max - ply_max ; f++ ){ 
								// Fires while an enemy with id equal to the parameter is alive and
								// has none of the btl_chr_stat bits in mask 265216.
								if( app.btl_emy_no[f] == next && ( app.btl_chr_hp[f+ply_max] > 0 ) && ( app.btl_chr_stat[f+ply_max] & 265216 ) == 0 ){ 
									me_flg = 1;
									break;
								}
							}
							break;
					}
				}
				if( me_flg == 1 && btl_mon_thk_tbl[app.btl_mst_thk[i]][1+j*6+2] >= 101 ){
					break;
				}
				// A -1 in the next row's condition slot ends the table, as does running past its
				// length.
				if( btl_mon_thk_tbl[app.btl_mst_thk[i]][1+(j+1)*6] == -1 ){
					event_idx = -1;
					break;
				}
			}
			if( event_idx != -1 ){
				break;
			}
		}

		rc[0] = (sbyte)j;
		rc[1] = (sbyte)i;

		return( rc );
	}

/*---------------------------------------------------
	イベント実行
---------------------------------------------------*/
	private void emy_event_chk( GameLib app, int ev_chr, int ev_no, int mode ){
		int rc2;
		int cnt;
		bool skill_flg = false;

		app.btl_pha = KEY_DIR_16;

		// ev_no is the row offset 1+j*6, so ev_no/6 is the row number j, and entries ev_no+2 and
		// ev_no+4 hold the action code and its parameter.
		rc2 = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no+2];

		switch( rc2 ){
			case 102:		// イベント会話
			case 109:		// 会話(キャラ指定)
			case 111:		// ランダム会話
				// Dialogue starts only in mode 0 and when no battle animation is running. While
				// escaping, the timers are set to KEY_DIR_1 instead of KEY_DIR_26.
				if( app.startbtlaniTime == 0 && mode == 0 ){	//通常
					app.moji_time = app.btlaniTime = (sbyte)KEY_DIR_26;
					app.startbtlaniTime = app.btlaniTime;
					app.speak_tbl_idx = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no+4];
					app.Attack_Target = -1;
					app.btl_moji_flg |= SYS_KEY_BUTTON_MOVE_END;
					app.kaiwa_flg = true;
					if( app.btl_esc_flg == true ){
						btl_msg_set( app, app.speak_tbl_idx, KEY_DIR_1 );	//逃げる前にも会話
						app.moji_time = app.btlaniTime = KEY_DIR_1;
					}else{
						btl_msg_set( app, app.speak_tbl_idx, KEY_DIR_26 );
					}
				}
				break;

			case 107:	// 攻撃
				app.btl_chr_skill[app.btl_act_que_tbl[0]] = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no+4];
				app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = 0;
				// Skill types 10 and 11 target the user. When column 8 equals KEY_DIR_8, the
				// target becomes the first defeated enemy without flag 524288. Column 3 equal to 2
				// also forces the user as target.
				if( skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][2] == 11 || 
					skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][2] == 10  ){
					app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_act_que_tbl[0];
					if( skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][8] == KEY_DIR_8 ){
						for( cnt = app.btl_ply_max ; cnt < app.btl_chr_max ; cnt++ ){ 
							if( app.btl_chr_hp[cnt] <= 0 && (app.btl_chr_flg[cnt] & 524288 ) == 0 ){
								app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)cnt;
								break;
							}
						}
					}
				}
				if( skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][3] == 2  ){
					app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_act_que_tbl[0];
				}
				// Only mode 0 commits the attack. It sets flag 4 so emy_think_chk skips this unit,
				// marks the row as used, and resets the combo count when the actor is on the other
				// side from the previous actor.
				if( mode == 0 ){
					app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
					app.btlaniTime = 0;
					app.dcounter_end_flg = false;
					app.dcounter_chk_flg = false;
					app.btl_pha = KEY_DIR_12;
					app.btl_mon_ev_chk[ev_chr][ev_no/6] = true;
					app.btl_mon_ev_cnt[ev_chr][ev_no/6]++;
					skill_flg = true;
					if( (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.act_chr_idx < app.btl_ply_max) ||
						 (app.btl_act_que_tbl[0] < app.btl_ply_max && app.act_chr_idx >= app.btl_ply_max) ){
							 app.skl_combo_num = 0;
							 app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
					}
					app.act_chr_idx = app.btl_act_que_tbl[0];
				}
				break;

			case 103:	// 逃げる
				app.btl_ranaway_flg = true;
				app.btlaniTime = 0;
				break;

			case 112:	// 索敵
				app.btl_chr_flg2[app.btl_act_que_tbl[0]] |= 262144;
				break;
		}

		// When dialogue has started a timer, or an attack was committed, this block is skipped.
		// Otherwise dialogue rows are marked for every enemy with the same enemy number, so
		// duplicates don't repeat the line, while other rows are marked only for ev_chr.
		if( app.btlaniTime == 0 && skill_flg == false ){
			app.btl_pha = KEY_DIR_15;
			switch( rc2 ){
				case 102:
				case 109:
				case 110:
				case 111:
					app.kaiwa_flg = false;
					btl_msg_log_clear( app );
					for( int i = 0 ; i < app.btl_emy_max ; i++ ){
						if( app.btl_emy_no[ev_chr] == app.btl_emy_no[i] ){
							app.btl_mon_ev_chk[i][ev_no/6] = true;
							app.btl_mon_ev_cnt[i][ev_no/6]++;
						}
					}
					break;

				default:
					app.btl_mon_ev_chk[ev_chr][ev_no/6] = true;
					app.btl_mon_ev_cnt[ev_chr][ev_no/6]++;
					break;
			}
		}
	}
} // class 
