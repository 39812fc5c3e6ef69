using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;

public partial class gameSystem{

	void btl_death_set(GameLib app,int idx,int mode){	//死亡キャラクター設定
		long work,work1,work2,work3;
		int zoku = 0;
		int jaaku = 0;
		int i,j;
		int bonus_per_exp = 1;
		int bonus_per_gold = 1;
#if true

		bool delflg = false;
		bool dmmad = false;
		bool ao_flg = false;
		bool no_death = false;
		bool fuyu = false;
		bool dragon = false;
		bool ex_si = false;
		if(idx >= app.btl_ply_max){
			monster_zukan_info_set_req(app,app.btl_emy_no[idx - app.btl_ply_max], 2 );		//対戦図鑑情報セット
		}
		if((app.btl_chr_flg2[idx] & (int)CHRFLG2.STICK) != 0 ){
			if(idx >= app.btl_ply_max){
				fuyu = true;
			}else{
				btl_fuyuu_pos_reset(app,idx);
			}
		}
		if((app.btl_chr_flg2[idx] & (int)CHRFLG2.DRAGONICON) != 0){
			dragon = true;
		}

		if(idx == app.btl_act_que_tbl[0] ){
			app.other_flg |= KEY_DIR_2;
			app.bcombo_ply_flg = false;
		}

		if((app.btl_chr_flg[idx] & (int)CHRFLG1.DMMAD) != 0 ){
			dmmad = true;
		}
		if((app.btl_chr_flg3[idx] & (int)CHRFLG3.AOYASHI) != 0){
			ao_flg = true;
		}
		if((app.btl_chr_flg3[idx] & (int)CHRFLG3.NO_DEATH) != 0){
			no_death = true;
		}
		if((app.btl_chr_flg3[idx] & (int)CHRFLG3.YINYANG) != 0){
			ex_si = true;
		}
		if((app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_ON) != 0 || (app.btl_chr_flg[idx] & (int)CHRFLG1.GLASSMASK) != 0){
			if((app.btl_chr_flg2[idx] & (int)CHRFLG2.GLASSMASK) != 0){
				//ブルー
				btl_chr_color_req_set(app,idx, 102, 102, 255, KEY_DIR_16, 0);
			}else{
				btl_chr_color_req_set(app,idx, 255, 255, 255, KEY_DIR_16, 0);
			}
		}



		if(idx >= app.btl_ply_max){
			app.keep_death_hp[idx - app.btl_ply_max] = app.btl_chr_hp[idx];

			if( app.btl_act_que_tbl[0] < app.btl_ply_max){//自分のターンのみ
				if( app.btl_esc_flg == false ){
					tr_gauge_add(app,10,app.btl_act_que_tbl[0]);
				}else{
					tr_gauge_add(app,2,app.btl_act_que_tbl[0]);
				}
			}

		}
		app.btl_chr_hp[idx] = 0;
		app.btl_chr_hp_write[idx] = 0;
		btl_chr_clear(app,idx);	//キャラクター状態クリア()
		btl_que_chr_del(app,idx);	//キューからキャラクター削除
		app.btl_chr_death++;

		if(idx < app.btl_ply_max){

			app.btl_ply_death++;
			app.scr_hensu[800 + app.scr_hensu[269+idx] ] = 0;		//2st

			app.btl_chr_bp_write[idx] = 0;
			tr_gauge_add(app,-20,idx);

			for(i = app.btl_ply_max ; i < app.btl_chr_max ; i ++){
				if(app.tag_lock_idx[ i - app.btl_ply_max ] == idx ){
					app.tag_lock_idx[ i - app.btl_ply_max ] = -1;
				}
			}

			btl_obj_animation_req_clear(app,0 + app.scr_hensu[269+idx]);
			btl_animation_req(app.scr_hensu[269+idx],8,0.0f,0);			//誰かの死亡ｱﾆﾒ

			//戦闘状態を解除
			if(app.btl_efe_obj_id[app.scr_hensu[269+idx]] != null ){
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[269+idx]] );
				app.btl_efe_obj_id[app.scr_hensu[269+idx]] = null;
				GSYS.res_unload_req_flg = 1;
			}
			if(app.btl_efe_obj_id_ijou[idx] != null ){
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[idx] );
				app.btl_efe_obj_id_ijou[idx] = null;
				GSYS.res_unload_req_flg = 1;
			}

			if(app.limit_efe_obj_id[idx] != null ){
				UnityEngine.Object.Destroy(app.limit_efe_obj_id[idx] );
				app.limit_efe_obj_id[idx] = null;
				GSYS.res_unload_req_flg = 1;
			}

			app.btl_ply_zoku[zoku] = -1;


			if(app.btl_chr_hp_max[idx] > chr_para_get(app,app.scr_hensu[269+idx],8) ){
				app.btl_chr_hp_max[idx] = chr_para_get(app,app.scr_hensu[269+idx],8);
			}
			if(get_btl_chr_sp_write(app,idx) > app.btl_chr_sp_max[idx] ){
				set_btl_chr_sp_write(app,idx,app.btl_chr_sp_max[idx]);
			}
			set_btl_chr_sp(app,idx,get_btl_chr_sp_write(app,idx));

			if(dragon){
				btl_chr_scale_req_set(app,idx,(int)(app.btl_chr_scale_kp[idx,0] * 100),KEY_DIR_16 , 10);
			}
		}else{
			if(app.com_set_selUse == idx - app.btl_ply_max){
				app.com_set_selUse = -1;
				app.com_set_area_check = -1;
			}

			if(non_jaaku_mon_chk(app,idx) == 0 && mode != 2){//LUCKY以外で生け捕りでない
				if( (app.btl_emy_no[idx - app.btl_ply_max] < 999 )|| (app.btl_emy_no[idx - app.btl_ply_max] >= 999 && app.btl_emy_no[idx - app.btl_ply_max] < 999 ) ||(app.btl_emy_no[idx - app.btl_ply_max] >= 1005) ) {
					efe_pos_set(app,idx,0 );
					effect_request2(7,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0 ,btl_efe_size_get(app,idx),Vector3.zero,Vector3.zero);
				}
			}

			app.btl_mst_max--;

			area_data_del(app,idx);			//カルマ値格納領域から削除

			if(app.hoshoku_flg == false && mode != 2){
				int star = 0;
				if(app.scr_flg[140] == 2){
					star = 7;
				}else if(app.scr_flg[140] == 3){
					star = 14;
				}

				int exp_penalty =  100;

				if(app.btl_chr_lv_ave > app.btl_emy_lv[idx-app.btl_ply_max]){
					exp_penalty -= 10 * (app.btl_chr_lv_ave - (app.btl_emy_lv[idx-app.btl_ply_max] + star) );
					if(exp_penalty < KEY_DIR_ANA_ALL){
						exp_penalty = KEY_DIR_ANA_ALL;
					}
				}
				i = j = 0;
				work = work1 =0;
				if((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & (int)QADATA1.CUSTOM) != 0 ){
					work = app.monster_dat_tbl[ idx - app.btl_ply_max][14] * 100 / 100 * 10;	//意味不明
					work1 = app.monster_dat_tbl[ idx - app.btl_ply_max][KEY_DIR_1] * 100 / 100 * 10;	//意味不明
				}else{
					work = app.monster_dat_tbl[ idx - app.btl_ply_max][14] * 100 / 100;
					work1 = app.monster_dat_tbl[ idx - app.btl_ply_max][KEY_DIR_1] * 100 / 100;
				}
				if(mode == 3){
					work1 = work1 *130/100;
				}
				if(app.btl_esc_flg && (app.btl_chr_flg2[idx] & (int)CHRFLG2.SECRET) != 0 ){
					work = work * 300/100;
					work1 = work1 * 300/100;
				}
				work = work * emy_nanido_per_tbl[( app.monster_dat_tbl[idx - app.btl_ply_max][0] >= 0 ? (app.monster_dat_tbl[idx - app.btl_ply_max][0] & 255) : -1),(int)app.scr_flg[140],6] /100;
				work1 = work1 * emy_nanido_per_tbl[( app.monster_dat_tbl[idx - app.btl_ply_max][0] >= 0 ? (app.monster_dat_tbl[idx - app.btl_ply_max][0] & 255) : -1),(int)app.scr_flg[140],7] /100;
				if((app.btl_chr_flg2[idx] & (int)CHRFLG2.SEALCUSTOM) != 0   ){
					work = work * 4000/100;	//etc
					work1 = work1 * 4000/100;	//etc
				}

				work = work * exp_penalty /100;
				if(work == 0){
					work =1;
				}
				work1 = work1 * exp_penalty /100;

				if(app.over_kill_num[idx] > 1){
					work2 = work * (5 * (app.over_kill_num[idx] - 1 ) )/100;	//exp
					if(work2 <= 0){
						work2 = 1;
					}
					app.btl_get_exp_bonus += (int)work2;

					work3 = ( app.over_kill_num[idx] - 2 )/2 + 5;
					if(work3 > 10){
						work3 = 10;
					}
					work2 = work1 * work3/100;		//ゴールド
					if(work2 <= 0){
						work2 = 1;
					}
					app.btl_get_gold_bonus += (int)work2;
				}

				app.btl_get_exp += (int)work;
				app.btl_get_gold += (int)work1;

				app.btl_get_exp_bonus +=  (int)(work * ( bonus_per_exp - 1 ) );	//経験値増加!!
				app.btl_get_gold_bonus += (int)(work1 * ( bonus_per_gold - 1 ) );

				if(app.btl_get_exp > 9999999){
					app.btl_get_exp = 9999999;
				}
				if(app.btl_get_gold > get_energy_max(app) ){
					app.btl_get_gold = get_energy_max(app);
				}
				if(app.btl_get_exp_bonus > 9999999){
					app.btl_get_exp_bonus = 9999999;
				}
				if(app.btl_get_gold_bonus > get_energy_max(app) ){
					app.btl_get_gold_bonus = get_energy_max(app);
				}

				if(app.scr_flg[142] == 2 ){		//生け捕り
					app.btl_get_exp = 0;
					app.btl_get_gold = 0;
					app.btl_get_exp_bonus = 0;
					app.btl_get_gold_bonus = 0;
				}

				if(app.btl_get_skill_point >= 9999){
					app.btl_get_skill_point = 9999;
				}
				if(app.btl_get_skill_point_bonus >= 9999){
					app.btl_get_skill_point_bonus = 9999;
				}

				if(app.get_item_cnt < 8 && app.scr_flg[142] != 1){
					if(app.btl_esc_flg == false ){

						//雑魚　確率アイテム化
						if(app.scr_flg[142] == 2 ){	//生け捕り
							if(srnd(app)%100 < KEY_DIR_ANA_ALL){
								//奇蹟か捨て札50％
								if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ 17] != -1){
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 1;		//奇跡
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3];
									delflg = true;
								}else if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_2] != -1){
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 0;		//捨て札
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][ KEY_DIR_2];
									delflg = true;
								}
							}else{
								//捨て札50％
								if(app.monster_dat_tbl[ idx - app.btl_ply_max][ KEY_DIR_2] != -1){
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 0;		//捨て札
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][ KEY_DIR_2];
									delflg = true;
								}else if(app.monster_dat_tbl[ idx - app.btl_ply_max][ KEY_DIR_3] != -1){
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 1;		//奇跡
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3];
									delflg = true;
								}
							}
						}else{
							//雑魚　確率アイテム化
							if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_3] != -1 ){
								app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
								app.getItemRareLv[app.get_item_cnt] = 1;		//奇跡
								app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_3];
								delflg = true;
							}else if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_2] != -1 ){
								app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
								app.getItemRareLv[app.get_item_cnt] = 0;		//捨て札
								app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][ KEY_DIR_2];
								delflg = true;
							}
						}
					}else{
						//逃亡成功
						i = 20;
						if(app.over_kill_num[idx] > 1){
							i += app.over_kill_num[idx] -1;
						}
						if(get_have_item_num(app,530,1,0) > 0){
							i += KEY_DIR_ANA_ALL;
						}
						if(srnd(app)%100 < i){
							//半分の確率で
							if(srnd(app)%100 < KEY_DIR_ANA_ALL){
								//キセキ10　ステイ90
								if(srnd(app)%100 < 10){
									if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_3] != -1 ){
										app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
										app.getItemRareLv[app.get_item_cnt] = 1;		//奇跡
										app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_3];
										delflg = true;
										efe_pos_set(app,idx,0 );
										effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_3],1),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0 ,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
									}
								}else{
									if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_2] != -1 ){
										app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
										app.getItemRareLv[app.get_item_cnt] = 0;		//捨て札
										app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][ KEY_DIR_2];
										delflg = true;
										efe_pos_set(app,idx,0 );
										effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_2],0),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0 ,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
									}
								}
							}else{
								//捨て札50％
								if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_2] != -1 ){
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 0;		//捨て札
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][ KEY_DIR_2];
									delflg = true;
									efe_pos_set(app,idx,0 );
									effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_2],0),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0 ,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));

								}
							}
						}
					}

					//雑魚　外し
					if(delflg == false && app.get_item_cnt < 8 ){
						i = (short)soubi_kouka_chk(app,-1,92);
						if(srnd(app)%100 < i){
							//奇跡２％　ステイ10
							if(srnd(app)%100 < 66){
								//終戦２%　捨て札10
								if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_3] != -1 ){
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 1;		//奇跡
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_3];
									delflg = true;
									efe_pos_set(app,idx,0 );
									effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_3],1),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0 ,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
								}
							}else{
								//捨て札10
								if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_4] != -1 ){
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 2;		//夢幻
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][ KEY_DIR_4];
									delflg = true;
									efe_pos_set(app,idx,0 );
									effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_4],2),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0 ,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
								}
							}

						}
					}
					//特定雑魚のみ　ドロップ
					if(delflg == false && app.get_item_cnt < 8){
						if(srnd(app)%100 < app.rare_percentage_up ){
							//出る場合
							i = srnd(app)%100;
							if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_2] != -1 && i < 70){	//捨て札70%
								app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
								app.getItemRareLv[app.get_item_cnt] = 0;		//捨て札
								app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_2 ];
								delflg = true;

								efe_pos_set(app,idx,0 );
								effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_2 ],0),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0 ,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));

							}else if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_3] != -1 && i < 95){	//ステ25％
								app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
								app.getItemRareLv[app.get_item_cnt] = 1;		//奇跡
								app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_3 ];
								delflg = true;

								efe_pos_set(app,idx,0 );
								effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_3 ],1),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0 ,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));

							}else if(app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_4] != -1 ){	//夢幻5％
								app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
								app.getItemRareLv[app.get_item_cnt] = 2;		//夢幻
								app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_4 ];
								delflg = true;

								efe_pos_set(app,idx,0 );
								effect_request2(drop_item_efe_no_get(app,app.monster_dat_tbl[idx - app.btl_ply_max ][KEY_DIR_4 ],2),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0 ,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
							}
						}
					}

					//ドロップ率up(11.15)レイジア捨て札追加
					if(delflg == true && (app.other_flg & KEY_DIR_2) == 0 && app.get_item_cnt < 8 && soubi_kouka_chk(app,app.btl_act_que_tbl[0],68) != 0){
						app.getItemEmyLv[app.get_item_cnt] = app.getItemEmyLv[app.get_item_cnt -1 ];
						app.getItemRareLv[app.get_item_cnt] = app.getItemRareLv[app.get_item_cnt -1 ];
						app.getItem[app.get_item_cnt ] = app.getItem[app.get_item_cnt -1 ];
						efe_pos_set(app,idx,0 );
						effect_request2(drop_item_efe_no_get(app,app.getItem[app.get_item_cnt],app.getItemRareLv[app.get_item_cnt]) ,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,10 ,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
						app.get_item_cnt++;
					}

					app.rare_percentage_up = 0;

				}

				if(mode != 3){
					Update_Counter(app,(int)SAVEVAR.CNT_BTLWIN, 1);
				}

			}

			app.btl_chr_flg[idx] |= (int)CHRFLG1.DELWAIT;
			app.btldeathTime = 21;
			if( app.btl_emy_no[ idx - app.btl_ply_max ] == 999 || app.btl_emy_no[ idx - app.btl_ply_max ] == 999 || app.btl_emy_no[ idx - app.btl_ply_max ] == 999 || app.btl_emy_no[ idx - app.btl_ply_max ] == 999 ){
				app.btldeathTime = KEY_DIR_28;
			}

			if(app.scr_hensu[317] == 999){
				app.btl_act_que_time_cnt[app.btl_ply_max + 1] = 0;
			}

			i = 0;
			zoku = 0;
			for(j = 0 ; j < sub_quest_mon_cnt.GetLength(0) ; j ++){
				if(app.scr_flg[ sub_quest_mon_cnt[j,1] ] == 1
				&& app.btl_emy_no[ idx -app.btl_ply_max ] == sub_quest_mon_cnt[j,4]){
					if(sub_quest_mon_cnt[j,7] == -1 || map_land_chg(app,app.scr_hensu[260],3) == map_land_chg(app,sub_quest_mon_cnt[j,7],3)){
						if((sub_quest_mon_cnt[j,5] == 0 && mode != 3 )|| ( sub_quest_mon_cnt[j,5] == 1 && mode == 3)){
							//殺害カウント or 生け捕りカウント

							if(sub_quest_mon_cnt[j,6] == 0){
								if(app.scr_hensu[ sub_quest_mon_cnt[j,3] ] < sub_quest_mon_cnt[j,2]){
									app.scr_hensu[ sub_quest_mon_cnt[j,3]] ++;
									i = 1;
								}
							}else{
								if( app.scr_flg[ sub_quest_mon_cnt[j,3] ]  < sub_quest_mon_cnt[j,2]){
									app.scr_flg[ sub_quest_mon_cnt[j,3]] ++;
									i = 1;
								}
							}
						}
					}
				}
			}

			for(j = 0 ; j < 6 ; j ++){
				if(app.scr_hensu[1251+j] != 0 && app.scr_hensu[1251+j] -1 >= 9000){
					zoku = app.scr_hensu[1251+j] - 1 - 9000;
					jaaku = app.scr_hensu[3690+zoku];
					if(jaaku < 166){
						app.scr_hensu[3605+zoku] = 0;
					}else{
						app.scr_hensu[3605+zoku] = 1;
					}

					if(((app.scr_hensu[3605+zoku] == 0 && mode != 3)|| (app.scr_hensu[3605+zoku] == 1 && mode == 3))
					&& map_land_chg(app,app.scr_hensu[3695+zoku],3) == map_land_chg(app,app.scr_hensu[260],3)){
						if(app.btl_emy_no[ idx - app.btl_ply_max ] == app.scr_hensu[3610+zoku]
						&& app.scr_hensu[3680+zoku] < app.scr_hensu[3615+zoku]){
							//殺害カウント or 生け捕りカウント
							app.scr_hensu[3680+zoku]++;
							i = 1;
						}
					}
				}
			}

			if(i != 0){//クエスト情報
				if(mode == 3){
					notify_req("クエスト情報","クエスト対象のオニゴが捕獲されました。");
				}else{
					notify_req("クエスト情報","クエスト対象のオニゴを討伐しました。");
				}
			}

			btl_emy_animation_req(idx - app.btl_ply_max,btl_emy_ani_idx_chk(app,idx,5),0.05f,1);	//DEADｱﾆﾒｰｼｮﾝ
			if(app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != null ){
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[idx - app.btl_ply_max] );
				app.btl_efe_obj_id_emy[idx - app.btl_ply_max] = null;
				GSYS.res_unload_req_flg = 1;
			}
			for(i = 0 ; i < 4 ; i ++){
				app.emy_chk_think_target[ idx - app.btl_ply_max,0,i] = 0;	//思考ターゲット取得
				app.emy_chk_think_skill[idx - app.btl_ply_max ,0] = -1;		//思考スキル取得
			}

		}
		if(idx < app.btl_ply_max){
			sint_set2(app,app.scr_hensu,394+app.scr_hensu[269+idx],1115 + app.scr_hensu[269+idx] ,app.btl_chr_hp[idx] );
		}

#endif

		for(i = 0 ; i < app.btl_chr_max ; i ++){
			if((app.btl_chr_flg3[i] & (int)CHRFLG3.MADMADDO) != 0 && app.madmaddo_idx[i] == idx){
				app.btl_chr_flg3[i] &= (~(int)CHRFLG3.MADMADDO);
				app.madmaddo_idx[i] = 0;
			}
		}
		//****vvv 死亡時復活フラグは外す vvv**************************************************************
		if(dmmad == true){
			app.btl_chr_flg[idx] |= (int)CHRFLG1.DMMAD;
		}
		if(ao_flg == true){
			app.btl_chr_flg3[idx] |= (int)CHRFLG3.AOYASHI;
		}
		if(no_death == true){
			app.btl_chr_flg3[idx] |= (int)CHRFLG3.NO_DEATH;
		}
		if(ex_si == true){
			app.btl_chr_flg3[idx] |= (int)CHRFLG3.YINYANG;
		}
		if(fuyu == true){
			app.btl_chr_flg2[idx] |= (int)CHRFLG2.STICK;
			app.btl_chr_stat[idx] |= (int)STAT.RATION;
		}
		//****^^^ 死亡時復活フラグは外す ^^^**************************************************************


		if(app.over_kill_num[idx] > 1 && idx >= app.btl_ply_max){
			Update_Counter(app,(int)SAVEVAR.CNT_BTLCONT, app.over_kill_num[idx] - 1);	//連鎖撃破動機
		}
		app.over_kill_num[idx] = 0;
	}

	void btl_que_chr_del(GameLib app,int idx){		//キャラクター行動順から消す
		int now_id = que_tbl_pos_get(app,idx);
		for(now_id++ ; now_id < app.btl_chr_max - app.btl_chr_death ; now_id ++){	/* 2017-09-15 注 idx基準ではなくact_que_tbl_pos基準 */
			app.btl_act_que_tbl[ now_id - 1 ] = app.btl_act_que_tbl[ now_id ];
		}
		now_id = que_tbl_pos_get2(app,idx);
		for(now_id++ ; now_id < app.btl_chr_max - app.btl_chr_death ; now_id ++){	/* 2017-09-15 注 idx基準ではなくact_que_tbl_pos基準 */
			app.btl_act_que_tbl_back[ now_id - 1 ] = app.btl_act_que_tbl_back[ now_id ];
		}

	}

	int que_tbl_pos_get(GameLib app,int idx){						//キャラクター行動順の位置取得
		int now_id = 0;
		for(;now_id < KEY_DIR_SC_UP && app.btl_act_que_tbl[ now_id ] != idx ;now_id ++ ){}
		return now_id;
	}

	int que_tbl_pos_get2(GameLib app,int idx){						//キャラクター行動順の位置取得
		int now_id = 0;
		for(;now_id < KEY_DIR_SC_UP && app.btl_act_que_tbl_back[ now_id ] != idx ;now_id ++ ){}
		return now_id;
	}



	void btl_que_chr_pos_set(GameLib app,int idx,int set_idx){		//行動順に割り込む（行動順の並び順をセット）
		if(app.btl_chr_hp[ idx ] < 0){
			return;
		}
		int i ;
		int que_id = que_tbl_pos_get(app,idx);
		if(que_id >= KEY_DIR_SC_UP){
			return;
		}
		btl_que_chr_del(app,idx);				//キャラクター行動順から消す

		for( i = app.btl_chr_max - app.btl_chr_death - 1 ; i >= 0 ; i -- ){	//キャラクター数分繰り返し
			if( i <= set_idx ){		//水色より後ろ(インデックスがそれ以下）なら
				app.btl_act_que_tbl[ i ] = (short)idx;
				break;
			}else if(i > 0){				//先頭以外ならば
				app.btl_act_que_tbl[ i ] = app.btl_act_que_tbl[ i - 1];//割り込むキャラクターの情報をキャラクター行動順に格納
			}
		}
		if(app.btl_tut_flg != 0){
			for(i = 0 ; i < KEY_DIR_SC_UP ; i ++){
				app.btl_act_que_time_cnt[i] = 0;
			}
		}
	}


	void btl_que_chr_pos_ini_init(GameLib app){//配列初期化
		for(int i = 0 ; i < KEY_DIR_SC_UP ; i ++){
			app.btl_que_chr_pos_ini[i] = -1;
		}
	}
	void btl_que_chr_pos_ini_chk(GameLib app){					//指定された行動順に割り込ませる
		for(int i = 0 ; i < KEY_DIR_SC_UP ; i ++){
			if(app.btl_que_chr_pos_ini[i] != -1){
				btl_que_chr_pos_set(app,app.btl_que_chr_pos_ini[i],i);
			}
		}
	}

}
