/*
 * Battle helpers: they compute and apply status-ailment chances, work out skill hit counts, apply
 * the actor's reflected or aura damage, read a target position, and pick a drop glow effect.
 * btl_status_set runs the base chance through btl_status_rnd_get, rolls srnd against it and
 * records the status bit in btl_chr_stat_chk, which that function later reads to cut an enemy's
 * chance for the same status. Damage feedback always targets app.btl_act_que_tbl[0], the front of
 * the action queue, and sets dam_ref_flg once it has run.
 */
using UnityEngine;

public partial class gameSystem 
{   
	void ref_ere_del(GameLib app, int idx) {
    // Clears bits 13 and 14 of the first flag word and bit 14 of the second for character idx.
    app.btl_chr_flg[idx] &= ~0x6000;
    app.btl_chr_flg2[idx] &= ~0x4000;
	}
	void ref_dam_set(GameLib app, int idx) {
			    if (app.dam_ref_flg == false) {		// ダメージ返し処理
				// Skill column 9 equal to 82 deals a fiftieth of the actor's max HP, e.g. 30000
				// gives 600; 60000 gives 1200, which is over 950 and becomes 950 plus srnd%100
				// minus 50; max HP under 50 gives 0, raised to 1.
				if (skill_data_tbl[app.skillIdxSta][9] == 82) {		// 闘気
					int pt = app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 50;
					if (pt > 950) {
						pt = 950+(srnd(app) % 100 - 50);
					} else if (pt <= 0) {
						pt = 1;
					}
					// Indexes at or past btl_ply_max are the enemy side, where the amount is
					// passed negated.
					if (app.btl_act_que_tbl[0] >= app.btl_ply_max) {		// プレイヤーが倍になってたら
						dam_draw_req_sub(app, app.btl_act_que_tbl[0], pt * -1, 3, 8);		// 回復
					} else {
						// On the player side a nonzero equipment effect 98 replaces pt with that
						// percent of max HP, with no 950 cap: 5000 HP at 10 gives 500.
						int e = soubi_kouka_chk(app, app.btl_act_que_tbl[0], 98);		// 回復倍率
						if (e != 0) {
                    pt = app.btl_chr_hp_max[app.btl_act_que_tbl[0]] * e / 100;
						}
						dam_draw_req_sub(app, app.btl_act_que_tbl[0], pt, 3, 0);
					}
					app.dam_ref_flg = true;
		    }
		    // ダメージ返し
		    if (app.ref_dam_pt != 0) {
			// The stored amount is negated for damage_counter_stop and negated back, then cleared
			// so it is applied only once.
			app.ref_dam_pt = damage_counter_stop(app, app.ref_dam_pt * -1, 0) * -1;
			dam_draw_req_sub(app, app.btl_act_que_tbl[0], app.ref_dam_pt, 3, 8);
			app.dam_ref_flg = true;
			app.ref_dam_pt = 0;
		    }
		}
	}
	
	/// <summary>
	/// efe_pos is saved and restored because efe_pos_set overwrites it; the values are hundredths,
	/// so 250 becomes 2.5f.
	/// </summary>
	Vector3 tag_pos_vec_get(GameLib app, int idx) {
		int[] tmp = new int[3];
		
		tmp[0] = app.efe_pos[0];
		tmp[1] = app.efe_pos[1];
		tmp[2] = app.efe_pos[2];
		efe_pos_set(app, idx, 0);		// ターゲットの位置確認
		 Vector3 vec = new Vector3(app.efe_pos[0] / 100f, app.efe_pos[1] / 100f, app.efe_pos[2] / 100f);
		
		app.efe_pos[0] = tmp[0];
		app.efe_pos[1] = tmp[1];
		app.efe_pos[2] = tmp[2];
		return vec;
	}
	
	int skl_atk_num_get(GameLib app, int skl_no, int hp, int sp, int mode, int chr_idx) {  // 攻撃回数算出
			int tmp = skill_data_tbl[skl_no][11];

			// For attack-from-work skills, a KEY_DIR_SC_DN column of 99 means fixed counts (3 to 5
			// at random, 3 on break, 5 on break counter); otherwise the normal mode adds 0 up to
			// that column and the counter mode adds all of it.
			if (skill_data_tbl[skl_no][8] == KEY_ALL_WORK_IDX || skill_data_tbl[skl_no][9] == KEY_ALL_WORK_IDX || skill_data_tbl[skl_no][8] == 114) {		// 攻撃力がワーク参照
				if (mode == 0) {		// 通常攻撃
	    			if (skill_data_tbl[skl_no][KEY_DIR_SC_DN] == 99) {
	    				tmp = (srnd(app) % 3) + 3;
	    			} else {
				    	tmp += (srnd(app) % (skill_data_tbl[skl_no][KEY_DIR_SC_DN] + 1));
				    }
				} else if (mode == 1) {		// ブレイク時
	    			if (skill_data_tbl[skl_no][KEY_DIR_SC_DN] == 99) {
	    				tmp = 3;
	    			} else {
				    	tmp = tmp;
				    }
				} else {		// ブレイク反撃時
	    			if (skill_data_tbl[skl_no][KEY_DIR_SC_DN] == 99) {
	    				tmp = 5;
	    			} else {
				    	tmp += skill_data_tbl[skl_no][KEY_DIR_SC_DN];
				    }
				}
				if (skill_data_tbl[skl_no][8] == 114) {		// 攻撃タイプがZENで自分のロンダウを参照する場合
					// Half of a script variable chosen through chr_idx is added, then capped by
					// the KEY_DIR_SC_UP column.
					tmp += app.scr_hensu[738 + app.scr_hensu[269 + chr_idx]]/2;
					if (tmp > skill_data_tbl[skl_no][KEY_DIR_SC_UP]) {
						tmp = skill_data_tbl[skl_no][KEY_DIR_SC_UP];
					}
				}
			} else if (skill_data_tbl[skl_no][8] == 172) {		// HP参照
				if (skill_data_tbl[skl_no][11] == 0) {		// そのまま
					tmp = hp % 10;
				} else if (skill_data_tbl[skl_no][11] == 1) {
					tmp = (hp % 100) / 10;
				} else if (skill_data_tbl[skl_no][11] == 2) {
					tmp = ((hp % 100) / 10) * KEY_DIR_1;
				} else if (skill_data_tbl[skl_no][11] == 3) {
					tmp = ((hp % 100) / 10) * KEY_DIR_6;
				} else if (skill_data_tbl[skl_no][11] == 4) {
					tmp = ((hp % 100) / 10) + skill_data_tbl[skl_no][KEY_DIR_SC_DN];
				} else if (skill_data_tbl[skl_no][11] == 5) {
					tmp = (hp % 100) / 10;
				} else if (skill_data_tbl[skl_no][11] == 6) {		// 攻撃タイプがウサミ参照で数値を二倍
					tmp = (hp % 10) * 2;
				} else if (skill_data_tbl[skl_no][11] == 7) {
					tmp = ((hp % 100) / 10) * 6;
				} else if (skill_data_tbl[skl_no][11] == 8) {
					tmp = ((hp % 1000) / 100) * 10;
				} else {
					tmp = ((hp % 1000) / 100) * 2;
				}
				if (tmp <= 0) {
					tmp = 1;
				}
			} else if (skill_data_tbl[skl_no][8] == 188) {		// SP参照
				// sp 257 gives 5.
				tmp = (sp % 100) / 10;
			}
			// Every path returns at least 1.
			if (tmp == 0) {
				tmp = 1;
			}
			return tmp;
	}
	
	int btl_status_rnd_get(GameLib app, int idx, int status_idx, int rnd) {
			int tmp;
			if (idx >= app.btl_ply_max) {		// 敵だったら
		  // A chance of 200 skips both enemy reductions; an enemy number of 999 still zeroes it.
		  if (rnd != 200) {
				if ((app.btl_chr_stat_chk[idx] & (1 << status_idx)) != 0 && rnd > 10) {		// 既にそのアナがかかってたら低確率に
					rnd = 10;
				}
				if (app.btl_chr_size[idx] == 2 || (app.btl_chr_flg2[idx] & (1 << 22)) != 0) {		// PSで効きにくい
					if (status_idx == KEY_DIR_1) {		// ねむり
						rnd = rnd * 10 / 100;
					} else {
						rnd = rnd * KEY_DIR_ANA_ALL / 100;
					}
				}
		  }
				if (app.btl_emy_no[idx-app.btl_ply_max] == 999 || app.btl_emy_no[idx-app.btl_ply_max] == 999 || app.btl_emy_no[idx-app.btl_ply_max] == 999 || app.btl_emy_no[idx-app.btl_ply_max] == 999) {		// ユニーク系には無効
					rnd = 0;
				}
			} else {
				tmp = soubi_kouka_chk(app, idx, 70);		// アナ成功の防御効果
				if (tmp != 0) {
					// Each nonzero reduction takes its percent off the current value, so 60 with
					// 25 gives 45, and the reductions stack.
					rnd -= rnd * tmp / 100;
				}
				if (status_idx == 9) {
					tmp = soubi_kouka_chk(app, idx, 140);		// 金縛りの防御効果
					if (tmp != 0) {
						rnd -= rnd * tmp / 100;
					}
				}
				if (status_idx == 11) {
					tmp = soubi_kouka_chk(app, idx, 141);		// 呪い
					if (tmp != 0) {
						rnd -= rnd * tmp / 100;
					}
				}
				if (status_idx == 10) {
					tmp = soubi_kouka_chk(app, idx, 142);		// 幼児化
					if (tmp != 0) {
						rnd -= rnd * tmp / 100;
					}
				}
				if (status_idx == KEY_DIR_SC_DN) {
					tmp = soubi_kouka_chk(app, idx, 143);		// 老人化
					if (tmp != 0) {
						rnd -= rnd * tmp / 100;
					}
				}
				if (status_idx == KEY_DIR_1) {		// 眠らない装備
					tmp = soubi_kouka_chk(app, idx, 144);
					if (tmp != 0) {
						rnd -= rnd * tmp / 100;
					}
				}
				if (status_idx == KEY_DIR_2 || status_idx == 8) {
					if (soubi_kouka_chk(app, idx, 52) != 0) {		// 死神時にアンデッド対策
						rnd = 0;
					}
				}
			}
					// The actor's effect 49 raises the chance, but effect 60 on the target and
					// invincibility bit 0 then force it to 0.
					tmp = soubi_kouka_chk(app, app.btl_act_que_tbl[0], 49);		// 成功の計算で割り返し無し攻撃
					if (tmp != 0) {
						rnd += rnd * tmp / 100;
					}
					if (soubi_kouka_chk(app, idx, 60) != 0) {		// セクハラ無効
						rnd = 0;
					}
					if ((app.btl_chr_flg3[idx] & (1 << 0)) != 0) {		// 無敵時はアナ攻撃無効
						rnd = 0;
					}
		return rnd;
	}
	void btl_status_set(GameLib app, int idx, int status_idx, int rnd) {		// アナ成功さーい
	rnd = btl_status_rnd_get(app, idx, status_idx, rnd);
	// rnd is a percentage compared against srnd%100.
	if (srnd(app) % 100 < rnd) {
		btl_stat_flg_set(app, idx, 1 << status_idx, 0);
		app.attack_hit_flg = true;
		app.btl_chr_stat_chk[idx] |= (1 << (status_idx & 0x1f));
			}
  }
	int drop_item_efe_no_get(GameLib app, int item_no, int rare) {		// 装備用の光
		int[] tmp = new int[] {16, 400, 403, 17, 401, 404, 18, 402, 405};
		int tmp2 = 0;
		if (item_no >= 100 && item_no < 358) {
			tmp2 = 1;
		} else if (item_no >= 358 && item_no < 465) {
			tmp2 = 2;
		}
		// Three entries per rarity: non-equipment 0, items 100 to 357 give 1, items 358 to 464
		// give 2; rare 1 with item 200 gives 401, and rare outside 0 to 2 indexes past the table.
		return tmp[(3 * rare + tmp2)];
	}
}
