/*
 * Turns the saved script variables into a ready battle over two phases. pha_btl_ini2 builds up to
 * four party characters, a fixed kind-2 character, and up to four monster groups. It places and
 * scales the monsters and may turn one of them into a big or small variant. It then decides on a
 * first strike or an ambush, may skip straight to result phase 5, and sets gamPha to 77.
 * pha_btl_ini3 sets gamPha to 34, slides the party models in, resets the camera, forces a garbage
 * collection and picks the music. On a retry (btl_retry_flg nonzero), monster groups, areas and
 * variant flags kept from the earlier attempt are reused instead of rolled again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class gameSystem{

	private void pha_btl_ini2(GameLib app){
		// Guards the variant branch below, so at most one enemy per battle becomes big or small.
		bool rare_set = false;
		narabi_chk(app);
		app.nor_atk_num = 1;
		app.battle_flg = false;

		//味方
		for(int i = 0; i < 4; i++){
			// player_max can be under four; the loop stops there instead of reading empty slots.
			if(i == app.player_max){
				break;
			}
			int chr_no = app.scr_hensu[269 + i];
			// Each stat is the sum of tables offset by chr_no. The 999 caps apply only to the
			// current values: the *_base values and luck stay uncapped.
			int atk_base = app.scr_hensu[474 + chr_no] + app.scr_hensu[562 + chr_no] + app.scr_hensu[936 + chr_no] + app.scr_hensu[968 + chr_no];
			int atk = atk_base;
			int agi_base = app.scr_hensu[498 + chr_no] + app.scr_hensu[586 + chr_no] + app.scr_hensu[960 + chr_no];
			int agi = agi_base;
			int def_base = app.scr_hensu[490 + chr_no] + app.scr_hensu[570 + chr_no] + app.scr_hensu[944 + chr_no] + app.scr_hensu[976 + chr_no];
			int def = def_base;
			int luck = app.scr_hensu[506 + chr_no] + app.scr_hensu[578 + chr_no] + app.scr_hensu[952 + chr_no];
			if(def > 999) def = 999;
			if(atk > 999) atk = 999;
			if(agi > 999) agi = 999;
			// Effect 74 halves the uncapped base defence and adds that half to attack. For
			// example, def_base 1200 gives def 600 and atk +600, which also replaces the 999 cap
			// on def.
			if(soubi_kouka_chk(app, i, 74) != 0){
				def = def_base = def_base / 2;
				atk += def_base;
			}
			if(app.scr_hensu[514 + chr_no] >= 100){
				atk += get_equ_wep_atk(app, chr_no, 3);
			}
			if(app.scr_hensu[522 + chr_no] >= 260){
				def += amr_def_tbl[app.scr_hensu[522 + chr_no] - 260];
			}
			// This check uses threshold 311 but the same offset of 260 as above, so it reads
			// amr_def_tbl from index 51 upward.
			if(app.scr_hensu[3192 + chr_no] >= 311){
				def += amr_def_tbl[app.scr_hensu[3192 + chr_no] - 260];
			}
			int hp = chr_para_get(app, chr_no, 8);
			int hp_max = chr_para_get(app, chr_no, 6);
			int energy_max = get_energy_max(app);
			int energy = sint_get(app, app.scr_hensu, 308);
			btl_chr_make(app, 0, hp, hp_max, energy_max, energy, atk, atk_base, def, def_base, agi, agi_base, luck, -(1 + chr_no), btl_ptn_start[chr_no], app.scr_hensu[1040 + chr_no], 1, i, app.scr_hensu[738 + chr_no], 0);
			jskill_chk(app, i);
			int kouka = soubi_kouka_chk(app, i, 82);
			if(kouka == 1){
				app.btl_chr_flg3[i] |= 16;
			}else if(kouka == 2){
				app.btl_chr_flg3[i] |= 4;
			}
			if(soubi_kouka_chk(app, i, 18) != 0){
				// Effect 18 refills HP and SP after btl_chr_make has set the maxima, and writes
				// both back into scr_hensu so the full values outlast the battle.
				app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = app.btl_chr_hp_max[i];
				app.btl_chr_sp[i] = app.btl_chr_sp_write[i] = app.btl_chr_sp_max[i];
				sint_set2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no, app.btl_chr_hp[i]);
				app.scr_hensu[410 + chr_no] = (short)app.btl_chr_sp[i];
			}
			kouka = soubi_kouka_chk(app, i, 19);
			if(kouka != 0){
				para_all_up_set(app, i, kouka, 20);
			}
			// Later slots are drawn larger: slot 0 gets 1.495 - 0.0575*4 = 1.265, and slot 3 gets
			// 1.4375.
			app.btl_chr_scale_kp[i, 0] = app.btl_chr_scale[i, 0] = 1.495f - 0.0575f * (5 - (i + 1));
			app.btl_chr_scale_kp[i, 1] = app.btl_chr_scale[i, 1] = 1.495f - 0.0575f * (5 - (i + 1));
			app.btl_chr_scale_kp[i, 2] = app.btl_chr_scale[i, 2] = 1f;
		}

		//大砲
		int taihou_atk = taihou_str_tbl[app.scr_hensu[743]];
		btl_chr_make(app, 2, 9999999, 9999999, 9999, 9999, taihou_atk, taihou_atk, 1, 1, 1, 1, 30, -1, -1, 0, 1, 0, 99, 0);
		btl_brain_set(app);
		// battle_flg stays false while the party and the kind-2 character are built, and becomes
		// true only after btl_brain_set.
		app.battle_flg = true;
		app.btl_energy_write = sint_get(app, app.scr_hensu, 308);

		//敵配置
		int btl_no = app.scr_hensu[317];
		// Only the first attempt picks the monster groups; a retry keeps them.
		if(app.btl_retry_flg == 0){
			now_monster_set(app, btl_no, 0);
		}
		monster_set(app, btl_no);
		btl_mon_name_get(app, btl_no);
		area_data_del(app, -1);
		app.wlong_emy_num = 0;
		int group_num = 0;
		for(int i = 0; i < 4; i++){
			if(app.now_monster_group_tbl[i] != -1){
				group_num++;
			}
		}
		int max_lv = 0;
		app.leader_kouka = -1;
		app.middle_emy_flg = false;
		app.big_emy_flg = app.emy_heni_flg = app.emy_taru_iwa_flg = app.leader_emy_flg = false;
		// Counts battles; it is reset to 0 only when a big or small variant appears.
		app.scr_hensu[1058]++;
		int emy_num = 0;
		for(int i = 0; i < 4; i++){
			if(app.now_monster_group_tbl[i] < 0){
				continue;
			}
			// Indexed by emy_num, the count of groups placed so far, not by i, so a skipped group
			// does not leave a hole.
			int size = app.monster_dat_tbl[emy_num][1];
			int area;
			// Battle numbers below 250 get random areas; all others use the fixed boss_area
			// layout.
			if(app.scr_hensu[317] < 250){
				if(app.btl_retry_flg == 0){
					int retry = 0;
					if(area_free_chk(app, size, group_num) == 0){
						continue;
					}
					// Areas 5..10 are rolled. (area-5)%3==0 together with (area-5)/3==0 allows
					// only area 5, and area 8 must also be free.
					if(size == 4){
						do{
							area = 5 + srnd(app) % 6;
							retry++;
							if(retry >= 200) break;
						}while((area - 5) % 3 != 0 || (area - 5) / 3 != 0 || area_chr_chk(app, area, 1) != 0 || area_chr_chk(app, area + 3, 1) != 0);
					}else if(size == 3){
						// Allows areas 6 or 9, with the area to the left (area-1) also free.
						do{
							area = 5 + srnd(app) % 6;
							retry++;
							if(retry >= 200) break;
						}while((area - 5) % 3 != 1 || area_chr_chk(app, area, 1) != 0 || area_chr_chk(app, area - 1, 1) != 0);
					}else if(emy_num == 0){
						// The first enemy of any other size takes area 5 or 6 without an occupancy
						// check.
						area = 5 + srnd(app) % 2;
					}else{
						// Rolls 5..13 and rejects the third column and the third row, leaving
						// areas 5, 6, 8 and 9.
						do{
							area = 5 + srnd(app) % 9;
							retry++;
							if(retry >= 200) break;
						}while((area - 5) % 3 == 2 || (area - 5) / 3 == 2 || area_chr_chk(app, area, 1) != 0);
					}
					// A lone group is forced to area 9. If 200 rolls fail, the group is skipped
					// and never placed.
					if(group_num <= 1 && i == 0){
						area = 9;
					}
					if(retry >= 200){
						continue;
					}
				}else if(app.mon_set_area_tbl[emy_num] >= 0){
					area = app.mon_set_area_tbl[emy_num];
				}else{
					continue;
				}
			}else{
				int[] boss_area = new int[]{0, 1, 3, 4, 6, 7};
				// Group i maps to area 5, 6, 8, 9, 11 or 12.
				area = 5 + boss_area[i];
			}
			// Enemy slots follow the player slots in the shared btl_chr arrays.
			int emy_chr = emy_num + app.btl_ply_max;
			app.big_emy_flg = app.big_emy_flg2 = false;
			app.mon_set_area_tbl[emy_num] = (short)area;
			// dat[2] is a percentage. Battle 999 uses it as is; other battles add 50%, so 80 gives
			// a scale of 1.2.
			if(app.scr_hensu[317] == 999){
				app.btl_chr_scale[emy_chr, 0] = app.monster_dat_tbl[emy_num][2] / 100f;
				app.btl_chr_scale[emy_chr, 1] = app.monster_dat_tbl[emy_num][2] / 100f;
			}else{
				app.btl_chr_scale[emy_chr, 0] = app.monster_dat_tbl[emy_num][2] * 1.5f / 100f;
				app.btl_chr_scale[emy_chr, 1] = app.monster_dat_tbl[emy_num][2] * 1.5f / 100f;
			}
			app.btl_chr_scale[emy_chr, 2] = 1f;
			area_emy_idx_set(app, area, emy_chr, app.monster_dat_tbl[emy_num][1]);
			if(app.btl_retry_flg == 0){
				app.kp_small_emy_flg[emy_num] = false;
				app.kp_big_emy_flg[emy_num] = false;
				app.kp_leader_emy_flg[emy_num] = false;
				app.kp_kachin_emy_flg[emy_num] = false;
			}
			// When scr_flg[142] is 1 and scr_hensu[18]*3+scr_hensu[19] is 11, the enemy gets flag
			// bit 134217728 instead of a size variant. That bit later forces its defence to -1.
			if(app.scr_flg[142] == 1 && app.scr_hensu[18] * 3 + app.scr_hensu[19] == 11){
				app.btl_chr_flg2[emy_chr] |= 134217728;
				app.kp_kachin_emy_flg[emy_num] = true;
				app.emy_heni_flg = true;
			}else if(app.btl_esc_flg && player_num_get(app) >= 4 && app.now_monster_group_tbl[i] != 999 && !rare_set){
				int rare_per = 0;
				bool force_big = false;
				if(app.btl_retry_flg == 0 && srnd(app) % 100 < soubi_kouka_chk(app, -1, 85)){
					force_big = true;
				}
				// With rare_per at 0, a first attempt hits only when srnd%16 is 0 (1 in 16). A
				// retry repeats an earlier variant, and force_big succeeds with the percent chance
				// given by effect 85.
				if(srnd(app) % 16 <= rare_per && app.btl_retry_flg == 0 || (app.btl_retry_flg != 0 && (app.kp_big_emy_flg[emy_num] || app.kp_small_emy_flg[emy_num])) || force_big){
					rare_set = true;
					// Big wins 70% of the time unless the enemy was small before; a kept big flag
					// or force_big always gives big.
					if(srnd(app) % 100 < 70 && !app.kp_small_emy_flg[emy_num] || app.kp_big_emy_flg[emy_num] || force_big){
						//大きい敵
						app.btl_short_cut_num -= 5;
						app.btl_chr_flg2[emy_chr] |= 4194304;
						app.btl_chr_col[emy_chr, 0] = 1f;
						app.btl_chr_col[emy_chr, 1] = 0.1f;
						app.btl_chr_col[emy_chr, 2] = 0.1f;
						// Sizes 1, 2 and 4 grow by 10%; every other size grows by 20%.
						if(size == 1 || size == 4 || size == 2){
							app.btl_chr_scale[emy_chr, 0] *= 1.1f;
							app.btl_chr_scale[emy_chr, 1] *= 1.1f;
						}else{
							app.btl_chr_scale[emy_chr, 0] *= 1.2f;
							app.btl_chr_scale[emy_chr, 1] *= 1.2f;
						}
						app.big_emy_flg = true;
						app.emy_heni_flg = true;
						app.kp_big_emy_flg[emy_num] = true;
					}else{
						//小さい敵
						app.btl_chr_flg2[emy_chr] |= 16777216;
						app.btl_chr_col[emy_chr, 0] = 0.4f;
						app.btl_chr_col[emy_chr, 1] = 0.4f;
						app.btl_chr_col[emy_chr, 2] = 1f;
						app.btl_chr_scale[emy_chr, 0] *= 0.75f;
						app.btl_chr_scale[emy_chr, 1] *= 0.75f;
						app.kp_small_emy_flg[emy_num] = true;
						app.emy_heni_flg = true;
					}
					app.scr_hensu[1058] = 0;
				}
			}
			// The _kp copies keep the scale as it stands after any variant.
			app.btl_chr_scale_kp[emy_chr, 0] = app.btl_chr_scale[emy_chr, 0];
			app.btl_chr_scale_kp[emy_chr, 1] = app.btl_chr_scale[emy_chr, 1];
			app.btl_chr_scale_kp[emy_chr, 2] = app.btl_chr_scale[emy_chr, 2];
			if(max_lv < app.btl_emy_lv[emy_num]){
				max_lv = app.btl_emy_lv[emy_num];
			}
			emy_num++;
		}
		app.takara_num = 0;
		// Each player beyond the enemy count adds 1 to the skip counter, and each extra enemy
		// subtracts 1.
		app.btl_short_cut_num += (short)(app.btl_ply_max - emy_num);
		int lv_total = 0;
		for(int i = 0; i < app.btl_ply_max; i++){
			lv_total += app.scr_hensu[738 + app.scr_hensu[269 + i]] + 1;
		}
		app.btl_chr_lv_ave = (sbyte)(lv_total / app.btl_ply_max);
		// slv_late gives a percentage for the difficulty in scr_flg[140].
		app.btl_emy_max_lv = (sbyte)(max_lv * slv_late[app.scr_flg[140]] / 100);
		// Without btl_esc_flg and bit 0 of sys_save[45], the counter is zeroed and the battle is
		// never skipped. Otherwise the level gap is added: average level 30 against a scaled max
		// level 10 adds 20, which is enough for a skip.
		if(app.btl_esc_flg && (app.sys_save[45] & 1) != 0){
			app.btl_short_cut_num += (short)(lv_total / app.btl_ply_max - max_lv * slv_late[app.scr_flg[140]] / 100);
		}else{
			app.btl_short_cut_num = 0;
		}

		//敵パラメータ
		app.fast_emy_num = 0;
		for(int i = 0; i < 4; i++){
			// mon is the next enemy index, taken from the current btl_chr_max. The area call after
			// btl_chr_make treats btl_chr_max-1 as the character just made.
			int mon = app.btl_chr_max - app.btl_ply_max;
			if(app.now_monster_group_tbl[i] < 0 || app.mon_set_area_tbl[mon] < 0){
				continue;
			}
			var dat = app.monster_dat_tbl[mon];
			int para6 = dat[6];
			int para7 = dat[7];
			int para12 = dat[12];
			int area = app.mon_set_area_tbl[mon];
			int size = dat[1];
			// Matches the lone-group override above, except for size 8.
			if(group_num <= 1 && i == 0 && size != 8){
				area = 9;
			}
			// Bit 0 of dat[21] multiplies HP and the para7 value by 10.
			if((dat[21] & 1) != 0){
				para6 *= 10;
				para7 *= 10;
			}
			int mon_kind = dat[0] >= 0 ? dat[0] & 255 : -1;
			int nanido = app.scr_flg[140];
			int[] per = new int[6];
			for(int j = 0; j < 6; j++){
				per[j] = emy_nanido_per_tbl[mon_kind, nanido, j];
			}
			int lv_per = game_lv_late[nanido];
			int flg2 = app.btl_chr_flg2[mon + app.btl_ply_max];
			// 20971520 is 4194304|16777216, the big and small variant bits. Going by the argument
			// order of the party call, per[0] scales HP, per[1] attack, per[2] defence, per[3] and
			// per[4] the two agility slots, and per[5] luck, while lv_per scales para7.
			if((flg2 & 20971520) != 0){
				if((flg2 & 4194304) != 0){
					per[0] = per[0] * 200 / 100;
					per[1] = per[1] * 200 / 100;
					per[2] = per[2] * 135 / 100;
					per[3] = per[3] * 200 / 100;
					per[4] = per[4] * 135 / 100;
					per[5] = per[5] * 75 / 100;
					lv_per = 200;
					if(size == 0){
						size = 1;
					}
				}else{
					per[2] = per[2] * 75 / 100;
					per[4] = per[4] * 75 / 100;
					per[5] = per[5] * 200 / 100;
				}
			}
			if(app.scr_flg[142] == 1){
				lv_per += app.scr_hensu[19] * 8;
			}
			// This writes into the monster_dat_tbl row itself, and the dat[9] == -1 branch below
			// leaves the defence at -1*100/100 = -1.
			if((flg2 & 134217728) != 0){
				dat[9] = -1;
			}
			// Battle 999 ignores the difficulty for para7, and a zero HP becomes 9999999.
			if(app.scr_hensu[317] == 999){
				lv_per = 100;
				if(para6 == 0){
					para6 = 9999999;
				}
			}
			if(app.scr_flg[29] != 0 && app.scr_hensu[317] == 250){
				per[5] = 1000000;
				per[0] = 2000000;
				per[2] = 10000;
				per[4] = 10000;
				per[1] = 100000;
				per[3] = 100000;
				lv_per = 1000000;
			}
			if(dat[9] == -1){
				per[2] = 100;
				per[4] = 100;
			}
			mon_zukan_set(app, app.now_monster_group_tbl[i], 1);
			// A negative x scale mirrors the model; the _kp copies are taken after the flip.
			if(hanten_emy_chk(mon_kind) != 0){
				app.btl_chr_scale[mon + app.btl_ply_max, 0] *= -1f;
			}
			app.btl_chr_scale_kp[mon + app.btl_ply_max, 0] = app.btl_chr_scale[mon + app.btl_ply_max, 0];
			app.btl_chr_scale_kp[mon + app.btl_ply_max, 1] = app.btl_chr_scale[mon + app.btl_ply_max, 1];
			app.btl_chr_scale_kp[mon + app.btl_ply_max, 2] = app.btl_chr_scale[mon + app.btl_ply_max, 2];
			btl_chr_make(app, 1, para6 * per[0] / 100, para6 * per[0] / 100, para7 * lv_per / 100, para7 * lv_per / 100, dat[8] * per[1] / 100, dat[8] * per[1] / 100, dat[9] * per[2] / 100, 0, dat[10] * per[3] / 100, dat[11] * per[4] / 100, para12 * per[5] / 100, dat[0], 0, 0, size, area, 0, dat[21]);
			area_emy_idx_set(app, area, app.btl_chr_max - 1, dat[1]);
			app.btl_emy_no[mon] = app.now_monster_group_tbl[i];
			if(dat[20] != 0){
				monster_skill_tbl_set(app, mon, dat[20] - 1, 5);
			}
			app.btl_mst_thk[mon] = (short)dat[5];
			// thk_tbl holds (percent, value) pairs that are tried in order. With {30,a,50,b,0,c},
			// a comes 30% of the time, then b 50% of what remains, and c otherwise; the last pair
			// is taken if none hits.
			sbyte[] thk_tbl = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[mon]][0]];
			int thk = 0;
			while(true){
				int thk_per = thk_tbl[thk];
				if(srnd(app) % 100 < thk_per || thk + 2 >= thk_tbl.Length){
					break;
				}
				thk += 2;
			}
			app.btl_mst_tag_thk[mon] = thk_tbl[thk + 1];
			app.btl_mst_zoku[mon] = (sbyte)dat[13];
			jskill_chk(app, mon + app.btl_ply_max);
			app.btl_mst_max++;
			app.fast_emy_num++;
		}

		// Effect 50 lowers every enemy. up_add becomes 24 only then, and it is passed to the
		// setting-1 boost below.
		int down_val = soubi_kouka_chk(app, -1, 50);
		int up_add = 0;
		if(down_val != 0){
			for(int i = app.btl_ply_max; i < app.btl_chr_max; i++){
				para_all_down_set(app, i, down_val, 100, 0, 0);
				up_add = 24;
			}
		}
		if(app.scr_flg[142] == 1){
			int setting = app.scr_hensu[18] * 3 + app.scr_hensu[19];
			if(setting == 1){
				for(int i = app.btl_ply_max; i < app.btl_chr_max; i++){
					para_all_up_set(app, i, 25, up_add);
				}
			}else if(setting == 4){
				// Setting 4 turns the party around, using btl_chr_vector 1 and a negated x scale.
				for(int i = 0; i < app.btl_ply_max; i++){
					app.btl_chr_vector[i] = 1;
					M_postScale(0 + app.scr_hensu[269 + i], app.btl_chr_scale[i, 0] * -1f, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				}
			}
		}
		btl_chr_pos_set(app);
		obj_size_set(app);
		btl_cam_alpha_tra_reset(app, 0);
		que_tbl_fset(app, 0, 0, app.btl_chr_max);
		// The start time is the average agility of the first and last characters in the queue.
		// Every counter starts at 50 times that value, and srnd is advanced once per character.
		app.btl_act_stn_time = (short)((app.btl_chr_agl[app.btl_act_que_tbl[0]] + app.btl_chr_agl[app.btl_act_que_tbl[app.btl_chr_max - 1]]) / 2);
		for(int i = 0; i < app.btl_chr_max; i++){
			app.btl_act_que_time_cnt[i] = app.btl_act_stn_time * 50;
			srnd(app);
		}

		//先制・不意打ち
		int roll = srnd(app) % 100;
		int sensei_per, fuiuchi_per;
		if(app.btl_esc_flg && app.btl_retry_flg == 0 && app.btl_short_cut_num < 16){
			sensei_per = 10;
			fuiuchi_per = 2;
			if(srnd(app) % 100 < soubi_kouka_chk(app, -1, 2)){
				sensei_per = roll + 1;
			}
		}else{
			sensei_per = -200;
			fuiuchi_per = 0;
		}
		// A retry replays the earlier outcome. For an ambush, roll = sensei_per with fuiuchi_per 1
		// lands in the window, but it still needs no big enemy and at least three players.
		if(app.btl_retry_flg != 0){
			if(app.sensei_flg){
				roll = sensei_per - 1;
			}else if(app.fuiuchi_flg){
				roll = sensei_per;
				fuiuchi_per = 1;
			}
		}
		if(roll < sensei_per){
			btl_que_tbl_set(app, 1);
			btl_msg_log_set(app, string.Empty, "先制攻撃！", 20);
			app.sensei_flg = true;
		}else if(roll < sensei_per + fuiuchi_per && !app.big_emy_flg && player_num_get(app) >= 3){
			btl_que_tbl_set(app, 2);
			btl_msg_log_set(app, string.Empty, "不意をつかれた！", 20);
			app.fuiuchi_flg = true;
		}else{
			btl_que_tbl_set(app, 0);
		}
		act_tbl_copy(app);
		for(int i = 0; i < app.btl_ply_max; i++){
			if(soubi_kouka_chk(app, i, 83) != 0){
				app.btl_act_que_time_cnt[i] = 0;
			}
			// Mask 48896 on the status, or HP below a fifth of max, requests animation 7.
			if((app.btl_chr_stat[i] & 48896) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5){
				btl_animation_req(app.scr_hensu[269 + i], 7, 0f, 0);
			}
		}
		app.result_start_flg = false;
		app.btl_menu_move_time = 0;
		app.btl_pha = 0;
		// A skipped battle kills every enemy, clears messages and loot, resets the gain rates to 1
		// and jumps to phase 5.
		if(app.btl_short_cut_num >= 16){
			btl_data_ini(app);
			for(int i = app.btl_ply_max; i < app.btl_chr_max; i++){
				btl_death_set(app, i, 1);
				app.btl_chr_flg[i] &= ~32;
				app.btl_chr_flg3[i] &= ~32;
			}
			app.btldeathTime = 0;
			shared_data.btl_scr_ofs_x = 0;
			shared_data.btl_scr_ofs_spd = 0;
			app.btl_pha = 5;
			btl_msg_log_clear(app);
			app.kibako_set_flg = false;
			app.kibako_open_flg = false;
			app.takara_num = 0;
			app.sftKeyChg2 = 0;
			app.get_exp_late = app.get_gold_late = app.get_exp_late2 = app.get_gold_late2 = 1;
		}
		app.sync_time = 80;
		app.command_ini_wait_time = 4;
		GSYS.res_unload_req_flg = 1;
		app.gamPha = 77;
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}

	/// <summary>
	/// Reads btl_short_cut_num as left by pha_btl_ini2, so a skipped battle gets no entry slide.
	/// </summary>
	private void pha_btl_ini3(GameLib app){
		app.gamPha = 34;
		if(app.btl_short_cut_num < 16){
			app.btl_start_mov_wait = 8;
			for(int i = 0; i < app.btl_chr_max; i++){
				if(i < app.btl_ply_max && GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]] != null){
					Vector3 pos = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position;
					// Each model starts 5 units to the left and is sent back to its original
					// position after btl_start_mov_wait.
					GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position = new Vector3(pos.x - 5f, pos.y, pos.z);
					btl_chr_trans_req_set(app, i, pos, 20f, app.btl_start_mov_wait, 0);
				}
			}
		}else{
			app.btl_start_mov_wait = 0;
		}
		if(app.btl_retry_flg == 0){
			btl_voi_data_set(app, app.scr_hensu[317]);
		}
		app.btl_in_voi_req_flg = false;
		if(app.fuiuchi_flg){
			app.btl_in_voi_req_flg = true;
		}
		app.btl_gcam_type = -1;
		app._up = new Vector3(0f, 1f, 0f);
		set_3d_camera(app, 0, 0, 0, 0);
		app.btl_start_mov = true;
		app.gcam_angle = 6f;
		app.gcam_angle_add = -0.01f;
		app.chr_move_flg = false;
		app.kp_ye_cam = new Vector3(0f, 0f, 0f);
		player_move_flg = 0;
		GSYS.btl_release_tex_flg2 = false;
		btl_chr_icade_reset(app);
		// The second collection reclaims objects whose finalizers ran during the wait.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		draw_now_loading(app, app.sysTim, icade_col_par_get());
		GSYS.res_unload_req_flg = 1;
		// Stores the music playing before the battle.
		app.bk_bgm2 = shared_data.bgm_no;
		int bos_num = btl_bgm_bos_tbl.GetLength(0);
		int idx;
		// Linear search of the boss table by battle number; with no match, BGM 1 is used.
		for(idx = 0; idx < bos_num; idx++){
			if(btl_bgm_bos_tbl[idx, 0] == app.scr_hensu[317]){
				break;
			}
		}
		if(idx < bos_num){
			bgm_req(app, btl_bgm_bos_tbl[idx, 1]);
			app.keep_bgm_no = (sbyte)btl_bgm_bos_tbl[idx, 1];
		}else{
			bgm_req(app, 1);
			app.keep_bgm_no = 1;
		}
		app.now_loading_type = 0;
	}
}
