/*
 * Handles two battle events: a character being knocked out of the fight, and the stat changes that
 * follow a status attack. jyogai_set zeroes the target's HP, removes it from the action queue, and
 * updates the death counters. It also releases any other character tied to the target through
 * madmaddo_idx, then logs a message and starts a scale change. kyoutuu_stat_set branches on flg.
 * Values 4 to 7 go straight to para_chg_dat_set, while the other handled values first call
 * btl_status_set and act only when app.attack_hit_flg is true afterwards. Indices below
 * btl_ply_max are players and the rest are monsters.
 */
using UnityEngine;

public partial class gameSystem {

	void jyogai_set(GameLib app,int idx){
		// Both HP fields are cleared before the character is taken out of the action queue.
		app.btl_chr_hp[idx]=0;
		app.btl_chr_hp_write[idx]=0;
		btl_que_chr_del(app,idx);

		app.btl_chr_death++;
		// A player only raises btl_ply_death, while a monster also loses its area data and lowers
		// btl_mst_max by one.
		if(idx<app.btl_ply_max){
			app.btl_ply_death++;
		}
		else{
			area_data_del(app,idx);
			app.btl_mst_max--;
		}

		// A character keeps flg3 bit 0x04000000 unless its madmaddo_idx names the removed index;
		// in that case the bit is cleared and the link is reset to 0.
		for(int i=0;i<app.btl_chr_max;i++){//疎開お化けフラグ落とし
			if((app.btl_chr_flg3[i]&0x04000000)!=0){//お化け
				if(app.madmaddo_idx[i]==idx){		//同じならお化け解除
					app.btl_chr_flg3[i]&=unchecked((int)0xFBFFFFFF);
					app.madmaddo_idx[i]=0;
				}
			}
		}

		// The two AND masks run first, so the OR below leaves 0x00080000 set whatever they
		// cleared.
		app.btl_chr_flg[idx]&=0x2FDA6000;
		app.btl_chr_flg[idx]&=unchecked((int)0xBDBF9FFF);
		app.btl_chr_flg2[idx]&=unchecked((int)0xFFEFB6FF);
		app.btl_chr_flg[idx]|=0x00080000;
		app.bcombo_ply_flg=false;
		// Slot 0 of btl_act_que_tbl is the acting character, so the message wording depends on
		// whether the actor is a player.
		if(app.btl_act_que_tbl[0]<app.btl_ply_max)		btl_msg_log_set2(app,"弾き飛ばした！",KEY_DIR_16);
		else											btl_msg_log_set2(app,"弾き飛ばされた！",KEY_DIR_16);
		// The first argument is 9+idx-btl_ply_max; for example, with btl_ply_max 4 and idx 5 it is
		// 10. The x scale is set to 0 and the other two axes are kept.
		M_postScale(9+idx-app.btl_ply_max,0.0f,app.btl_chr_scale[idx,1],app.btl_chr_scale[idx,2]);			//広げて3D
	}


//--------------------------------------------------------------
/*	戦闘時能力
--------------------------------------------------------------*/

	int btl_skl_act_cha_get(GameLib app){
		// The acting character is the head of the action queue.
		int rtn=app.btl_act_que_tbl[0];
		return rtn;
	}


	//正常汎用
	void kyoutuu_stat_set(GameLib app,int tag,int flg,int num,int rnd,int wait,int miss_flg){
		// st_rate stays 0 and is passed to every efe_pos_set call below.
		int st_rate=0;

		// The flag is cleared first so a hit left from an earlier call cannot trigger the effects
		// of the branches that read it after btl_status_set.
		app.attack_hit_flg=false;
		// s_rate is -25 on both paths. Branches 4 to 7 differ only in the flg value and code
		// passed to para_chg_dat_set, and btl_com_dat 8 passes 5 instead of 8.
		if(flg==4){									//Kや遠隔は、ステータス変化4,5として扱う
			int s_rate=-25;
			if(!app.btl_esc_flg&&tag>=app.btl_ply_max){		//相手が怪物である時
				s_rate=-25;
			}

			if(app.btl_com_dat==8){					//速さ変更
				para_chg_dat_set(app,tag,num,wait,4,5,5,0x0f,s_rate,miss_flg);
			}
			else{
				para_chg_dat_set(app,tag,num,wait,4,5,8,0x0f,s_rate,miss_flg);
			}
			app.ply_stat_draw_flg=1;
		}
		else if(flg==7){
			int s_rate=-25;
			if(!app.btl_esc_flg&&tag>=app.btl_ply_max){		//相手が怪物である時
				s_rate=-25;
			}

			if(app.btl_com_dat==8){					//速さ変更
				para_chg_dat_set(app,tag,num,wait,7,5,5,0x12,s_rate,miss_flg);
			}
			else{
				para_chg_dat_set(app,tag,num,wait,7,5,8,0x12,s_rate,miss_flg);
			}
			app.ply_stat_draw_flg=1;
		}
		else if(flg==6){
			int s_rate=-25;
			if(!app.btl_esc_flg&&tag>=app.btl_ply_max){		//相手が怪物である時
				s_rate=-25;
			}

			if(app.btl_com_dat==8){					//速さ変更
				para_chg_dat_set(app,tag,num,wait,6,5,5,0x11,s_rate,miss_flg);
			}
			else{
				para_chg_dat_set(app,tag,num,wait,6,5,8,0x11,s_rate,miss_flg);
			}
			app.ply_stat_draw_flg=1;
		}
		else if(flg==5){
			int s_rate=-25;
			if(!app.btl_esc_flg&&tag>=app.btl_ply_max){		//相手が怪物である時
				s_rate=-25;
			}

			if(app.btl_com_dat==8){					//速さ変更
				para_chg_dat_set(app,tag,num,wait,5,5,5,0x10,s_rate,miss_flg);
			}
			else{
				para_chg_dat_set(app,tag,num,wait,5,5,8,0x10,s_rate,miss_flg);
			}
			app.ply_stat_draw_flg=1;
		}
		else if(flg==11){						//HP攻撃⇒硬さ下がる
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				app.btl_chr_flg[tag]|=0x00040000;				//守備力アップ
				stat_counter_set(app,tag,4,5,8);					//STATUSのままでは、硬さ下がった、固くなった　 2013/07/06
				efe_pos_set(app,tag,st_rate);
				effect_request2((int)KEY_DIR_SC_DN,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
			}
		}
		else if(flg==KEY_DIR_SC_DN){						//「スキル攻撃を行い、硬さを下げる」攻撃(ステータス攻撃)
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				app.btl_chr_flg[tag]|=0x00010000;				//スキル攻撃アップ
				stat_counter_set(app,tag,KEY_DIR_23,5,8);		//STATUSのままでは、スキル攻撃下がった、上がった 2013/07/06
				efe_pos_set(app,tag,st_rate);
				effect_request2((int)0x0e,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
			}

		}
		else if(flg==KEY_DIR_1){						//HP攻撃⇒攻撃力下がる
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				// When a monster is hit and btl_esc_flg is false, the counter uses 1,1 instead of
				// 1,3.
				if(tag>=app.btl_ply_max&&!app.btl_esc_flg){		//怪物へ使用で、隠れてない⇒さらに減り0.5×0.5=4倍アップ
					stat_counter_set(app,tag,KEY_DIR_24,1,1);
				}
				else{
					stat_counter_set(app,tag,KEY_DIR_24,1,3);			//STATUSのままでは、攻撃力下がった、上がった 2013/07/06
				}
				efe_pos_set(app,tag,st_rate);
				effect_request2((int)KEY_DIR_1,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
			}
		}
		else if(flg==10){						//死亡攻撃⇒素早さ・運平均化
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				// A btl_com_dat of 8 passes 4,4 instead of 5,8.
				if(app.btl_com_dat==8){				//寝てるのは下がりやすさアップ
					stat_counter_set(app,tag,2, 4,4);	//STATUSのままでは、運・速さが平均化された 2013/07/06
				}
				else{
					stat_counter_set(app,tag,2, 5,8);	//STATUSのままでは、運・速さが平均化された 2013/07/06
				}

				efe_pos_set(app,tag,st_rate);
				effect_request2((int)KEY_DIR_SC_UP,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
			}
		}
		else if(flg==KEY_DIR_SC_UP){						//「スキル攻撃を行い、硬さを下げる」攻撃(ステータス攻撃)
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				stat_counter_set(app,tag,6,5,8);
				efe_pos_set(app,tag,st_rate);
				effect_request2((int)0x0e,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
			}

		}
		else if(flg==9){						//星▽攻撃⇒防御力が下がる
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				stat_counter_set(app,tag,1, 5,8);		//STATUSのままでは、魔防下がった、 2013/07/06
				efe_pos_set(app,tag,st_rate);
				effect_request2((int)0x0b,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
			}
		}
		else if(flg==KEY_DIR_2){						//エース攻撃⇒運
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				// If the target has the SYS_KEY_BUTTON_ON bit, those status bits are cleared and
				// no counter or effect is applied; otherwise the counter and effect_request run.
				if((app.btl_chr_stat[tag]&SYS_KEY_BUTTON_ON)!=0){//攻撃を受けたキャラ状態維持
					app.btl_chr_stat[tag]&=unchecked((int)0xFFFEFEFF);			//守り撃破⇒追い打ちの時防止
				}
				else{
					if(app.btl_com_dat==8){				//寝てるのは下がりやすさアップ
						stat_counter_set(app,tag,0, 4,4);	//STATUSのままでは、機転が利かなくなった 2013/07/06
					}
					else{
						stat_counter_set(app,tag,0, 5,8);	//STATUSのままでは、機転が利かなくなった 2013/07/06
					}
					efe_pos_set(app,tag,st_rate);
					effect_request((int)0x0e,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
				}
			}
		}
		else if(flg==8){						//魔法攻撃⇒三世代判別
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				// Same rule as the previous branch, testing bit 0x00010000 instead.
				if((app.btl_chr_stat[tag]&0x00010000)!=0){//攻撃を受けたキャラ状態維持
					app.btl_chr_stat[tag]&=unchecked((int)0xFFFEFEFF);			//守り撃破⇒追い打ちの時防止
				}
				else{
					stat_counter_set(app,tag,3, 5,8);		//STATUSのままでは、魅力が下がった、上がった 2013/07/06
					efe_pos_set(app,tag,st_rate);
					effect_request((int)0x0e,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0,0,0),new Vector3(0,0,0));
				}
			}
		}
	}
}
