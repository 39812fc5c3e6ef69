/*
 * Queues and spawns particle effects, and wraps 2D drawing, sound, font and random-number helpers
 * for the game system. Effect requests enter through effect_request or effect_request2; numbers
 * from 5100 up expand through an anime link table into one efe_req per entry, with pos_mov_efe_chk
 * moving positions and a one-shot table suppressing repeats. draw_req_effect later counts down
 * each of 200 buffered slots and spawns its particle through efe_particle_set_sub. Most 2D drawing
 * wrappers follow one order: double coordinates when draw_pos_bai_flg is set, add shared_data's 2D
 * offset, then call the lower drawing routine. The random functions advance a four-word state held
 * in GameLib that set_seed fills and srnd_push and srnd_pop save and restore.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

//------------------------------------------------------*
//	ゲーム用　システム									*
//------------------------------------------------------*
public partial class gameSystem {
	//------------------------------------------------------*
	//	スプライト回転										*
	//------------------------------------------------------*
	void spr_rotate(int rt, int cx, int cy, int[] pos) {
		// Folds rt into 0..359 by repeated steps, then negates it, so the angle given to sin_get
		// and cos_get lies in -359..0; sin_get lifts negatives by 360. Because of the negation, a
		// given rt turns points the opposite way from spr_rotate2.
		while (rt >= 360) {rt -= 360;}
		while (rt < 0)    {rt += 360;}
		rt = -rt;

		int s = sin_get(rt);
		int c = cos_get(rt);
		
		// Rotates pos in place about (cx, cy): the offset from the center is turned with the usual
		// 2D rotation and the center added back. Each product is divided by KEY_DIR_2 on its own
		// with truncation toward zero, so small offsets can lose a unit.
		int x  = pos[0] - cx;
		int y  = pos[1] - cy;
		pos[0] = ((x * c / KEY_DIR_2) - (y * s / KEY_DIR_2)) + cx;
		pos[1] = ((x * s / KEY_DIR_2) + (y * c / KEY_DIR_2)) + cy;
	}

	/// <summary>
	/// Same rotation as spr_rotate but with rt used as given, neither folded nor negated, so rt
	/// must lie in -360..719 for the table lookups to stay in range.
	/// </summary>
	void spr_rotate2(int rt, int cx, int cy, int[] pos) {
		int s, c;

		s = sin_get(rt	 );
		c = cos_get(rt	 );
	
		int x = pos[0] - cx;
		int y = pos[1] - cy;
		pos[0] = ((x * c / KEY_DIR_2) - (y * s / KEY_DIR_2)) + cx;
		pos[1] = ((x * s / KEY_DIR_2) + (y * c / KEY_DIR_2)) + cy;
	}

	//------------------------------------------------------*
	//	エフェクトリクエスト						*
	//------------------------------------------------------*
	int effect_request2(int efe_no , int x , int y , int z , int mode , int wait , float size , UnityEngine.Vector3 tag , UnityEngine.Vector3 tag2) {
		int ret;
		// Requests with act_mode 1, which sends anime link numbers to ani_link_req2, then moves
		// one count from req_efe_idx to req_efe_idx2; draw_req_effect turns occlusion culling off
		// while either counter is nonzero.
		ret = effect_request_sub(efe_no , x , y , z , mode , wait , size , 1 , tag , tag2);
		req_efe_idx--;
		req_efe_idx2++;
		return ret;
	}

	int effect_request(int efe_no , int x , int y , int z , int mode , int wait , float size , UnityEngine.Vector3 tag , UnityEngine.Vector3 tag2) {
		// act_mode 0 sends anime link numbers to ani_link_req; numbers below 5100 behave the same
		// through both entry points.
		return effect_request_sub(efe_no , x , y , z , mode , wait , size , 0 , tag , tag2);
	}

	int effect_request_sub(int efe_no , int x , int y , int z , int mode , int wait , float size , int act_mode , UnityEngine.Vector3 tag , UnityEngine.Vector3 tag2) {
		// Every request first resets the camera-follow state: efe_cam_idx to -1, efe_cam_time to 2
		// and the off flag to false.
		efe_cam_idx = -1;	//カメラを追うか
		efe_cam_time = 2;
		efe_cam_idx_off_flg = false;

		// effect_data_num restarts at 0 and ends as the number of entries handled: 1 for a single
		// effect, or one per anime link entry, skipped one-shot entries included.
		shared_data.effect_data_num = 0;
		
		// Numbers from 5100 up select anime link row efe_no - 5100, so 5103 reads row 3; act_mode
		// only matters for these numbers.
		if(efe_no >= 5100) {	//アニメリンク
			if(act_mode != 0) {
				return ani_link_req2(efe_no, x, y, z, mode, wait, size, tag, tag2);
			} else {
				return ani_link_req(efe_no, x, y, z, mode, wait, size, tag, tag2);
			}
		} else {
			shared_data.effect_data_num++;
			return efe_req(0 , efe_no , x , y , z , mode , wait , 0 , size , tag , tag2 );
		}
	}
	
	//------------------------------------------------------*
	//	エフェクトリクエストデータの描画				*
	//------------------------------------------------------*
	void draw_req_effect(int mode , int z_mode) {
		int i;
		byte wk_ply_objidx;
		GameObject wk_ply_obj;
		string wk_ply_motion_name;
		Vector3 wk_ply_pos;
		bool make_wait;
		
		// The current main actor fields are saved so that slots with a nonzero act mode can swap
		// in the *2 actor fields for their spawn and then put these back.
		wk_ply_objidx = now_act_ply_obj_idx;					//メインオブジェクト保存
		wk_ply_obj = now_act_ply_obj;
		wk_ply_motion_name = now_ply_motion_name;
		wk_ply_pos = now_act_ply_pos;
		
		// Occlusion culling stays on only while both request counters are zero.
		if(req_efe_idx == 0 && req_efe_idx2 == 0) {
			gcam.GetComponent<UnityEngine.Camera>().useOcclusionCulling = true;
		} else {
			gcam.GetComponent<UnityEngine.Camera>().useOcclusionCulling = false;
		}

		// efe_req_wait_chk ends true if any slot is still counting down during this call.
		gameLibWork.efe_req_wait_chk = false;
		// Scans all 200 buffer slots; a slot is live when neither its effect number nor its file
		// number is -1.
		for(i = 0; i < 200; i++) {		//登録数のみ
			if(shared_data.efe_buff_data_efe_no[i] != -1 && efe_buff_data_efe_file_no[i] != -1) {
				// A slot spawns once its wait is 0 or below; otherwise the wait drops by one per
				// call, so a wait of 3 spawns on the fourth call.
				if(efe_buff_data_mk_wait[i] <= 0) {
					
					//生成アニメリンク
					if(efe_buff_data_act_mode[i] != 0) {
						now_act_ply_obj_idx = now_act_ply_obj_idx2;
						now_act_ply_obj = now_act_ply_obj2;
						now_ply_motion_name = now_ply_motion_name2;
						now_act_ply_pos = now_act_ply_pos2;
					}

					//相手キャラクターモーションチェック
					make_wait = true;
					if(efe_buff_data_mode[i] > 0 && gameLibWork.btl_req_wait_time[efe_buff_data_mode[i] - 1] != 0) {
						make_wait = false;
					}

					// Modes 1..btl_ply_max spawn with rot_y 0 and x_vec -1; mode 0 and higher
					// modes get rot_y 180 and x_vec 1. Positions are stored in hundredths, and the
					// remaining wait, now 0 or below, becomes a non-negative delay: -250 gives
					// 2.5.
					if(efe_buff_data_mode[i] - 1 < gameLibWork.btl_ply_max && efe_buff_data_mode[i] != 0) {
						efe_particle_set_sub(shared_data.efe_buff_data_efe_no[i] , shared_data.efe_buff_data_x[i]/100f , shared_data.efe_buff_data_y[i]/100f , shared_data.efe_buff_data_z[i]/100f , 0f , -1 , efe_buff_data_size[i] , efe_buff_data_mk_wait[i]/-100f + 0f , efe_buff_hatudou_pos[i] , efe_buff_target_pos[i] , "" , efe_buff_data_mode[i] , make_wait);
					} else {
						efe_particle_set_sub(shared_data.efe_buff_data_efe_no[i] , shared_data.efe_buff_data_x[i]/100f , shared_data.efe_buff_data_y[i]/100f , shared_data.efe_buff_data_z[i]/100f , 180 , 1 , efe_buff_data_size[i] , efe_buff_data_mk_wait[i]/-100f + 0f , efe_buff_hatudou_pos[i] , efe_buff_target_pos[i] , "" , efe_buff_data_mode[i] , make_wait);
					}

					if(efe_buff_data_act_mode[i] != 0) {		//生成アニメリンク
						now_act_ply_obj_idx = wk_ply_objidx;	//メインオブジェクト復元
						now_act_ply_obj = wk_ply_obj;
						now_ply_motion_name = wk_ply_motion_name;
						now_act_ply_pos = wk_ply_pos;
					}
				
					// Clearing the file number takes the slot out of the live test, so each
					// buffered effect spawns once.
					efe_buff_data_efe_file_no[i] = -1;		//エフェクトデータクリア
				} else {
					efe_buff_data_mk_wait[i]--;
					gameLibWork.efe_req_wait_chk = true;
				}
			}
		}

		shared_data.draw_counter = 0;	// for debug
	}

	//------------------------------------------------------*
	//	エフェクトワークイニシャライズ					*
	//------------------------------------------------------*
	void effect_work_init() {
		efe_all_reset(0 , 0);
	}
	
	//------------------------------------------------------*
	//	1回のみ描画エフェクト								*
	//------------------------------------------------------*
	void one_draw_efe_no_set(int no , int wait) {
		int i;
		// one_draw_efe_idx holds KEY_DIR_3 pairs of (effect, wait) with -1 marking a free slot,
		// and the pair goes into the first free one. Duplicates are not checked, the pair is
		// dropped when every slot is taken, and both values are narrowed to short.
		for(i = 0 ; i < KEY_DIR_3 ; i++) {
			if(shared_data.one_draw_efe_idx[i * 2 + 0] == -1) {
				shared_data.one_draw_efe_idx[i * 2 + 0] = (short)no;
				shared_data.one_draw_efe_idx[i * 2 + 1] = (short)wait;
				break;
			}
		}
	}

	int one_draw_efe_chk(int no , int wait) {
		int i , a;
		a = 0;
		// Returns 1 only when the exact (no, wait) pair is registered, else 0; the same effect
		// with another wait is not found.
		for(i = 0 ; i < KEY_DIR_3 ; i++) {
			if(shared_data.one_draw_efe_idx[i * 2 + 0] == no && shared_data.one_draw_efe_idx[i * 2 + 1] == wait) {
				a = 1;
				break;
			}
		}
		return a;
	}

	//------------------------------------------------------*
	//	位置変更エフェクトの調整							*
	//------------------------------------------------------*
	void pos_mov_efe_chk(int efe_idx , int tag , int[] epos) {	//tag:入力に使用したパラメータの相手先
		// tag is a 1-based battle slot; 0 or less leaves epos untouched. After the decrement,
		// slots below btl_ply_max and slots at or above it take different positions below.
		if(tag > 0) {
			tag--;
			{ int i,j;
				int mov_efe_tbl_max = mov_efe_tbl.Length;
				for(i = 0 ; i < mov_efe_tbl_max ; i++) {
					// Only the first mov_efe_tbl row whose column 0 matches efe_idx is used;
					// column 1 picks the positioning kind, and a kind outside 0..4 leaves epos
					// unchanged.
					if(mov_efe_tbl[i][0] == efe_idx) {
						if(mov_efe_tbl[i][1] == 0){
							// Kind 0 moves only slots at or above btl_ply_max, to the
							// btl_mon_pos_dat row starting the slot's area group of three: area 9
							// gives ((9-5)/3)*3 = 3, area 7 gives 0.
							if(tag >= gameLibWork.btl_ply_max) {
								//相手エリアによって変える必要有り
								j = ((gameLibWork.btl_chr_area[tag] - 5) / 3)*3;
								
								// Table positions are multiplied by 100 and truncated into the
								// hundredths units epos carries.
								epos[0] = (int)(btl_mon_pos_dat[j , 0] * 100);
								epos[1] = (int)(btl_mon_pos_dat[j , 1] * 100);
								epos[2] = (int)(btl_mon_pos_dat[j , 2] * 100);
								
							}
						} else if(mov_efe_tbl[i][1] == 1){
							if(tag >= gameLibWork.btl_ply_max) {
								//相手エリアによって変える必要有り
								j = (gameLibWork.btl_chr_area[tag] - 5) % 3;
								epos[0] = (int)(btl_mon_pos_dat[j , 0] * 100);
								epos[1] = (int)(btl_mon_pos_dat[j , 1] * 100);
								epos[2] = (int)(btl_mon_pos_dat[j , 2] * 100);
							} else {
								epos[0] = (int)(gameLibWork.btl_chr_pos_dat[tag , 0] * 100);
								epos[1] = (int)(gameLibWork.btl_chr_pos_dat[tag , 1] * 100);
								epos[2] = (int)(gameLibWork.btl_chr_pos_dat[tag , 2] * 100);
							}
						} else if(mov_efe_tbl[i][1] == 2){
							// Kind 2 places the effect at a fixed x of -530 hundredths for every
							// slot.
							epos[0] = -530;
							epos[1] = 0;
							epos[2] = 0;
						} else if(mov_efe_tbl[i][1] == 3){
							// Kinds 3 and 4 choose between x -770 and -350 by side, with the sides
							// swapped: kind 3 gives -770 to slots below btl_ply_max, kind 4 to the
							// others.
							if(tag < gameLibWork.btl_ply_max) {
								epos[0] = -770;//-7.7
								epos[1] = 0;
								epos[2] = 0;
							} else {
								epos[0] = -350;
								epos[1] = 0;
								epos[2] = 0;
							}
						} else if(mov_efe_tbl[i][1] == 4){
							if(tag >= gameLibWork.btl_ply_max) {
								epos[0] = -770;//-7.7
								epos[1] = 0;
								epos[2] = 0;
							} else {
								epos[0] = -350;
								epos[1] = 0;
								epos[2] = 0;
							}
						}
						break;
					}
				}
			}
		}
	}

	//------------------------------------------------------*
	//	アニメリンクリクエスト						*
	//------------------------------------------------------*
	int ani_link_req(int ani_no , int x , int y , int z , int mode, int wait , float size , UnityEngine.Vector3 tag , UnityEngine.Vector3 tag2) {
		int wk=-1;
		int i;
		int efe_no;
		int org_req_idx;	//アニメリンクの１つ分のみ
		int[] epos = new int[3];
		int org_mode = mode;
		// Anime link numbers start at 5100, so 5100 reads row 0 of anime_link_tbl.
		ani_no -= 5100;

		// efe_req_idx_start is restored to this value after every entry and cleared to 0 once the
		// row ends.
		org_req_idx = shared_data.efe_req_idx_start;
		// Each row is a flat list of (effect, wait) pairs ending at an effect value of -1. A
		// negative effect marks a one-shot entry and 8192 or more an entry tied to the target's
		// movement; the absolute value is used for the one-shot table and position lookups.
		for(i = 0 ; anime_link_tbl[ani_no][0 + i * 2] != -1 ; i++) {
			efe_no = anime_link_tbl[ani_no][0 + i * 2];
			if(efe_no < 0) {
				efe_no *= -1;
			}

			// Any pair already registered as one-shot is skipped. Its first use registers it and
			// clears btl_req_wait_time[mode - 1] when mode names a target (1 or more).
			if(one_draw_efe_chk(efe_no , anime_link_tbl[ani_no][0 + i * 2 + 1]) == 0) {
				if(anime_link_tbl[ani_no][0 + i * 2] < 0) { //-0は使用しないだろう
					one_draw_efe_no_set(efe_no , anime_link_tbl[ani_no][0 + i * 2 + 1]);
					if(mode > 0) gameLibWork.btl_req_wait_time[mode - 1] = 0;		//モーションのタイミングと調整
				}
		
				mode = org_mode;											//各エフェクトによって異なる可能性あり
				epos[0] = x;
				epos[1] = y;
				epos[2] = z;
				// pos_mov_efe_chk receives the effect number before the 8192 offset is removed, so
				// mov_efe_tbl rows for such entries must hold the offset value.
				pos_mov_efe_chk(efe_no , mode , epos);	//位置変更

				// Entries of 8192 or more are requested only when mode - 1 differs from
				// btl_act_que_tbl[0].
				if(anime_link_tbl[ani_no][0 + i * 2] >= 8192) {				//相手の動きに合わせて
					efe_no = anime_link_tbl[ani_no][0 + i * 2] - 8192;				
					if(mode - 1 != gameLibWork.btl_act_que_tbl[0]) {			//死亡したばあい
						wk = efe_req(0 , efe_no , epos[0] , epos[1] , epos[2] , mode , (anime_link_tbl[ani_no][0 + i * 2 + 1] + wait * 100 / KEY_DIR_16)*-1 , 0 , size , tag , tag2 );
					}
				} else if(anime_link_tbl[ani_no][0 + i * 2 + 1] < 0) {
					wk = efe_req(0 , efe_no , epos[0] , epos[1] , epos[2] , mode , anime_link_tbl[ani_no][0 + i * 2 + 1] * -1 + wait , 0 , size , tag , tag2 );
				} else {
					// Other entries, like the 8192 ones, pass the negated sum (table wait +
					// wait*100/KEY_DIR_16) with integer division, so table wait 20 with caller
					// wait 0 gives -20.
					wk = efe_req(0 , efe_no , epos[0] , epos[1] , epos[2] , mode , (anime_link_tbl[ani_no][0 + i * 2 + 1] + wait * 100 / KEY_DIR_16)*-1 , 0 , size , tag , tag2 );
				}
			}
			shared_data.efe_req_idx_start = (short)org_req_idx;
			// effect_data_num counts every entry, including ones skipped as already drawn.
			shared_data.effect_data_num++;
		}
		shared_data.efe_req_idx_start = 0;		//アニメリンク内での汎用のみ

		// wk holds the result of the last efe_req made, or -1 when no request was made.
		return wk;
	}

	/// <summary>
	/// Works like ani_link_req on anime_link_tbl2, but passes 1 as efe_req's eighth argument and
	/// reads its rows with a different layout.
	/// </summary>
	int ani_link_req2(int ani_no , int x , int y , int z , int mode, int wait , float size , UnityEngine.Vector3 tag , UnityEngine.Vector3 tag2) {
		int wk=-1;
		int i;
		int efe_no;
		int org_req_idx;	//アニメリンクの１つ分のみ
		int[] epos = new int[3];
		int org_mode = mode;
		ani_no -= 5100;

		org_req_idx = shared_data.efe_req_idx_start;
		// Effects are read at i*2+2 and request waits at i*2+3, so element 0 is not read as an
		// entry; the one-shot check and registration use the value at i*2+1.
		for(i = 0 ; anime_link_tbl2[ani_no][0 + i * 2 + 2] != -1 ; i++) {	
			efe_no = anime_link_tbl2[ani_no][0 + i * 2 + 2];
			if(efe_no < 0) {
				efe_no *= -1;
			}

			if(one_draw_efe_chk(efe_no , anime_link_tbl2[ani_no][0 + i * 2 + 1]) == 0) {
				if(anime_link_tbl2[ani_no][0 + i * 2 + 2] < 0) { //-0は使用しないだろう
					one_draw_efe_no_set(efe_no , anime_link_tbl2[ani_no][0 + i * 2 + 1]);
					if(mode > 0) gameLibWork.btl_req_wait_time[mode - 1] = 0;		//モーションのタイミングと調整
				}
		
				mode = org_mode;											//各エフェクトによって異なる可能性あり
				epos[0] = x;
				epos[1] = y;
				epos[2] = z;
				pos_mov_efe_chk(efe_no , mode , epos);	//位置変更

				if(anime_link_tbl2[ani_no][0 + i * 2 + 2] >= 8192) {				//相手の動きに合わせて
					efe_no = anime_link_tbl2[ani_no][0 + i * 2 + 2] - 8192;				
					if(mode - 1 != gameLibWork.btl_act_que_tbl[0]) {			//死亡したばあい
						wk = efe_req(0 , efe_no , epos[0] , epos[1] , epos[2] , mode , (anime_link_tbl2[ani_no][1 + i * 2 + 2] + wait * 100 / KEY_DIR_16)*-1 , 1 , size , tag , tag2 );
					}
				} else if(anime_link_tbl2[ani_no][1 + i * 2 + 2] < 0) {
					wk = efe_req(0 , efe_no , epos[0] , epos[1] , epos[2] , mode , anime_link_tbl2[ani_no][1 + i * 2 + 2] * -1 + wait , 1 , size , tag , tag2 );
				} else {
					wk = efe_req(0 , efe_no , epos[0] , epos[1] , epos[2] , mode , (anime_link_tbl2[ani_no][1 + i * 2 + 2] + wait * 100 / KEY_DIR_16)*-1 , 1 , size , tag , tag2 );
				}
			}
			shared_data.efe_req_idx_start = (short)org_req_idx;
			shared_data.effect_data_num++;
		}
		shared_data.efe_req_idx_start = 0;		//アニメリンク内での汎用のみ

		return wk;
	}
	
	//------------------------------------------------------*
	//	パーティクルの作成（追加）							*
	//------------------------------------------------------*
	void efe_particle_set(int no , float x , float y , float z , float rot_y , float x_vec , float size , float wait , UnityEngine.Vector3 tag , UnityEngine.Vector3 tag2 , string par_name) {
		// Spawns with no target (mode 0) and mo_flg true.
		efe_particle_set_sub(no , x , y , z , rot_y , x_vec , size , wait , tag , tag2 , par_name , 0 , true);
	}


	void efe_particle_set_sub(int no , float x , float y , float z , float rot_y , float x_vec , float size , float wait , UnityEngine.Vector3 tag , UnityEngine.Vector3 tag2 , string par_name , int mode , bool mo_flg) {
		// Speed, delay and size are left in the req_efe fields for the spawn that follows.
		req_efe_speed = 1.0f;
		req_efe_delay = wait;
		req_efe_size = 1f * size;
		// With a target, efe_pos_set fills efe_pos in hundredths, kept here divided by 100 as
		// now_tag_pos. now_tag_obj comes through scr_hensu[269 + slot] for slots below
		// btl_ply_max, else from cobj_data_obj index 9 upward: with btl_ply_max 4, mode 6 gives 9
		// + 5 - 4 = 10.
		if(mode > 0) {
			Glb.Wk.game_system.efe_pos_set(gameLibWork , mode - 1 , 0);
			now_tag_pos = new Vector3((float)gameLibWork.efe_pos[0] / 100 , (float)gameLibWork.efe_pos[1] / 100 , (float)gameLibWork.efe_pos[2] / 100); 
			if(mode - 1 < gameLibWork.btl_ply_max) {
				now_tag_obj = GSYS.cobj_data_obj[0 + gameLibWork.scr_hensu[269 + (mode - 1)]];
			} else {
				now_tag_obj = GSYS.cobj_data_obj[9 + (mode - 1) - gameLibWork.btl_ply_max];
			}
		}

		// The Particle2 object is looked up by name on every call.
		ParticleScript2 pao = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");	//for 4.6.3
		// The resource path is "efe/ef" plus the number zero-padded to three digits: 7 gives
		// "efe/ef007", 1234 gives "efe/ef1234". size scales all three axes, and
		// sys_save[KEY_DIR_12], the slot that gates non-BGM sound in snd_req_sub, goes in divided
		// by 100.
		pao.make_particle2("efe/ef" + string.Format("{0:D3}" , no), x , y , z , 1f * size , 1f * size , 1f * size , rot_y , x_vec , tag , tag2 , gameLibWork.sys_save[KEY_DIR_12] / 100f, par_name, mode, mo_flg);
	}

	//------------------------------------------------------*
	//	色設定												*
	//------------------------------------------------------*
	void _setColor(int col) {
		setColor(col);
	}
	
	//------------------------------------------------------*
	//	イメージ番号描画								*
	//------------------------------------------------------*
	void java__drawImageNum(int idx , int x , int y) {
		// Draws the whole texture of all_img[idx] at scale 1 in opaque white after doubling and
		// offsetting the position; an entry of -1 draws nothing.
		if(draw_pos_bai_flg != 0) {
			x = (int)(x*2);
			y = (int)(y*2);
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		if(shared_data.all_img[idx] != -1) {
			Color color = new Color(1f , 1f , 1f , 1f);
			drawImage(shared_data.all_img[idx] , x , y , 0 , 0 , tex_getWidth(shared_data.all_img[idx]) , tex_getHeight(shared_data.all_img[idx]) , 1.0f , 1.0f , 0.0f , (int)0 , (int)0 , color , color , color , color , 0 , shared_data.sprite_hanten_flg);
		}
	}
	
	//------------------------------------------------------*
	//	矩形描画（fill):角丸め								*
	//------------------------------------------------------*
	void fillRoundRect(int x , int y , int sx , int sy , int aw , int ah) {
	}

	//------------------------------------------------------*
	//	矩形描画（fill）									*
	//------------------------------------------------------*
	void fillRect(int x1 , int y1 , int sx , int dankai_sz) {
		// Passes the rectangle straight to __fillRect, without the full-screen widening, doubling
		// or offset that _fillRect applies.
		__fillRect(x1 , y1 , sx , dankai_sz);
	}

	//------------------------------------------------------*
	//	cos取得												*
	//------------------------------------------------------*
	int cos_get(int ang) {
		// Uses cos(a) = sin(90 - a), lifting a negative result by 360: cos_get(180) asks
		// sin_get(270), and cos_get(0) asks sin_get(90).
		ang = 90 - ang;
		if(ang < 0) {
			ang += 360;
		}
		return sin_get(ang);
	}

	//------------------------------------------------------*
	//	sin取得												*
	//------------------------------------------------------*
	int sin_get(int ang) {
		// sin90_tbl covers 0..90. One wrap brings ang into 0..359 for inputs from -360 to 719,
		// angles past 180 reuse the first half negated, and 91..180 mirror to 180 - ang, so
		// sin_get(270) returns -sin90_tbl[90] and sin_get(150) returns sin90_tbl[30].
		int bai = 1;
		
		if(ang < 0) {
			ang += 360;
		} else if(ang >= 360) {
			ang -= 360;
		}
		
		if(ang > 180) {
			ang -= 180;
			bai = -1;
		}

		if(ang <= 90) {
			bai = bai * (sin90_tbl[ang]);
		} else if(ang <= 180) {
			bai = bai * (sin90_tbl[180 - ang]);
		}
		return(bai);
	}

	void _fillRect(int x , int y , int sx , int sy) {
		// A rectangle of exactly (0, 0, 960, 640) counts as full screen: on an axis with a nonzero
		// screen offset it starts at -offset and spans the real screen size. This runs before
		// doubling, so the widened size is doubled too.
		if(x == 0 && y == 0 && sx == 960 && sy == 640) {
			if(screen_ofx != 0) {
				x = -screen_ofx;
				sx = screen_width;
			}
			if(screen_ofy != 0) {
				y = -screen_ofy;
				sy = screen_height;
			}
		}
		if(draw_pos_bai_flg != 0) {
			x = (int)(x*2);
			y = (int)(y*2);
			sx = (int)(sx*2);
			sy = (int)(sy*2);
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		
		__fillRect(x , y , sx , sy);
	}
	
	void _drawLine(int sx , int sy , int ex , int ey) {
		drawLine(sx , sy , ex , ey);
	}
	
	//------------------------------------------------------*
	//	データファイルの読み込み（サイズ切り捨て型）		*
	//------------------------------------------------------*
	int file_read(string fname , sbyte[] data , int sta_idx , int data_size) {
		int file_size;
		// Reads the whole file and copies at most data_size bytes into data from sta_idx; a file
		// size of 0 returns -1. For example, data_size 512 with a 300-byte file copies and returns
		// 300.
		byte[] data_adr = sysFile.fread_buff(fname , out file_size , japan);
		
		if(file_size == 0) {
			return -1;
		}
		if(data_size > file_size) {
			data_size = file_size;
		}
		
		// Buffer.BlockCopy moves raw bytes into the sbyte array, so a byte 0xFF reads back as -1,
		// and it throws if data has too little room from sta_idx.
		Buffer.BlockCopy(data_adr , 0 , data , sta_idx , data_size);	//c#
		data_adr = null;	//GC
		
		return data_size;
	}

	//------------------------------------------------------*
	//	文字列描画（センタリング）							*
	//------------------------------------------------------*
	int _drawStringWidthCenter(string str , int x , int y) {
		// Doubles and offsets the position the same way as _drawString before centering; the
		// return value is always 0.
		if(draw_pos_bai_flg != 0) {
			x = (int)(x*2);
			y = (int)(y*2);
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		_drawStringCenter(str , x , y);
		return 0;
	}

	//------------------------------------------------------*
	//	文字列描画（原点指定）								*
	//------------------------------------------------------*
	void _drawStringWidth(string str , int x , int y) {
		if(draw_pos_bai_flg != 0) {
			x = (int)(x*2);
			y = (int)(y*2);
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str , x , y);
	}

	//------------------------------------------------------*
	//	画像描画（アトラス無しタイプ）						*
	//------------------------------------------------------*
	void drawAtPointMapBuff_Write(int tex_idx , int x , int y , int wx , int wy , int szx , int szy , int mode) {
		// Position doubling follows draw_pos_bai_flg, while the source rectangle (wx, wy, szx,
		// szy) follows draw_cut_bai_flg separately.
		if(draw_pos_bai_flg != 0) {
			x = (int)(x*2);
			y = (int)(y*2);
		}
		if(draw_cut_bai_flg != 0) {
			wx = (int)(wx*2);
			wy = (int)(wy*2);
			szx = (int)(szx*2);
			szy = (int)(szy*2);
		}
		
		//モード「1」には「0」は適用できません。use brend 1.1
		if(mode != 0) {
			// Mode 0 draws at x and y with neither the 2D offset nor offwidth and offheight added.
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}

		// A texture index of -1 draws nothing.
		if(tex_idx != -1) {
			Color color = new Color(1f , 1f , 1f , 1f);
			drawImage(tex_idx , x , y , wx , wy , szx , szy , 1.0f , 1.0f , 0.0f , (int)0 , (int)0 , color , color , color , color , 0 , 0);
		}
	}
	
	//------------------------------------------------------*
	//	画像描画（アトラス無しタイプ＆拡大縮小）			*
	//------------------------------------------------------*
	void drawAtPointMapBuff_WriteScale(int tex_idx , int x , int y , int wx , int wy , int szx , int szy , int dsx , int dsy , int mode) {
		if(draw_pos_bai_flg != 0) {
			x = (int)(x*2);
			y = (int)(y*2);
		}
		if(draw_cut_bai_flg != 0) {
			wx = (int)(wx*2);
			wy = (int)(wy*2);
			szx = (int)(szx*2);
			szy = (int)(szy*2);
		}
		
		//モード「1」には「0」は適用できません。use brend 1.1
		if(mode != 0) {
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}

		if(tex_idx != -1) {
			float scale_x=1.0f, scale_y=1.0f;
			
			// Scale is destination size over source size. dsx and dsy are never doubled, so with
			// draw_cut_bai_flg set a 50-wide source drawn at 100 is measured as 100 and scales by
			// 1.0, not 2.0.
			if(szx != dsx || szy != dsy) {
				scale_x = (float)dsx / szx;
				scale_y = (float)dsy / szy;
			}
			
			Color color = new Color(1f , 1f , 1f , 1f);
			drawImage(tex_idx , x , y , wx , wy , szx , szy , scale_x , scale_y , 0.0f , (int)0 , (int)0 , color , color , color , color , 0 , 0);
		}
	}
	
	//------------------------------------------------------*
	//	角丸め矩形（draw）描画								*
	//------------------------------------------------------*
	void drawRoundRect(int x , int y , int sx , int sy , int aw , int ah) {
		// Draws in the current color shared_data.now_col; drawRoundRectPoly takes the sizes before
		// the position.
		drawRoundRectPoly(sx , sy , aw , ah , x , y , 0 , shared_data.now_col , 1);
	}

	void fillRectPolyAng(int x , int y , int z , int wh, int ht , int color , int flg , int ang) {
		// Repacks the color from bits 0-7, 8-15 and the byte at shift KEY_DIR_2, and sets the top
		// byte to 0x80 for flg 1 or 0xff for flg 2; other flg values draw nothing.
		if(flg == 1) {//魔法陣（加算）
			fillRectRGB((int)x , (int)y , (int)wh , (int)ht , color & 0xff & 0xff | ((color >> 8) & 0xff & 0xff) << 8 | ((color >> KEY_DIR_2) & 0xff & 0xff) << KEY_DIR_2 | unchecked((int)0x80000000), (int)0 , (int)1);
		} else if(flg == 2) {//魔法陣（半透過）
			// alpha_mode 1 makes fillRectRGB choose SPR_BLEND_ADD, and it returns to 0 right after
			// so later fills blend normally.
			shared_data.alpha_mode = 1;
			fillRectRGB((int)x , (int)y , (int)wh , (int)ht , color & 0xff & 0xff | ((color >> 8) & 0xff & 0xff) << 8 | ((color >> KEY_DIR_2) & 0xff & 0xff) << KEY_DIR_2 | unchecked((int)0xff000000), (int)0 , (int)1);
			shared_data.alpha_mode = 0;
		}
	}

	void drawPoly_col(int x , int y , int szx , int szy , int deg , int[] col , int col_cnt , int blend_mode) {
		// Fills the rectangle in col[0] only, packed as in fillRectPolyAng; blend modes other than
		// 1 and 2 draw nothing.
		if(blend_mode == 1) {
			//同じ色でいい
			fillRectRGB((int)x , (int)y , (int)szx , (int)szy , col[0] & 0xff & 0xff | ((col[0] >> 8) & 0xff & 0xff) << 8 | ((col[0] >> KEY_DIR_2) & 0xff & 0xff) << KEY_DIR_2 | unchecked((int)0x80000000), (int)0 , (int)1);
		} else if(blend_mode == 2) {
			//同じ色でいい
			shared_data.alpha_mode = 1;
			fillRectRGB((int)x , (int)y , (int)szx , (int)szy , col[0] & 0xff & 0xff | ((col[0] >> 8) & 0xff & 0xff) << 8 | ((col[0] >> KEY_DIR_2) & 0xff & 0xff) << KEY_DIR_2 | unchecked((int)0xff000000), (int)0 , (int)1);
			shared_data.alpha_mode = 0;
		}
	}

	void drawTriangle_col(int[] point , int point_cnt , int deg , int[] col , int col_cnt , int blend_mode) {
		int i;
		int alpha = 100;
		int mode = Glb.Def.SPR_BLEND_NORMAL;

		// Doubles the caller's point array in place, so the caller sees doubled values afterwards;
		// the first six entries are drawn as three x, y vertices.
		if(draw_pos_bai_flg != 0) {
			for(i = 0 ; i < point_cnt ; i++) {
				point[i] = (int)(point[i]*2);
			}
		}

		// Blend mode 1 lowers alpha from 100 to KEY_DIR_ANA_ALL percent; mode 2 draws additively
		// at full alpha.
		if(blend_mode == 1) {
			alpha = KEY_DIR_ANA_ALL;
		} else if(blend_mode == 2) {
			mode = Glb.Def.SPR_BLEND_ADD;
		}
		// Red is read at shift KEY_DIR_2, green at 8 and blue at 0 of col[0], each scaled into
		// 0..1.
		Color color = new Color((((col[0] >> KEY_DIR_2)&0xff)) / 255f ,(((col[0]>>8)&0xff)) / 255f,(((col[0]>>0)&0xff)) / 255f, alpha/100f);	//アルファ度→αの画像は作ってない
		fillTriangle((float)point[0] , (float)point[1] , (float)point[2] , (float)point[3] , (float)point[4] , (float)point[5] , mode , color , color , color);
	}
	
	//------------------------------------------------------*
	//	色設定（描画エフェクト対応）						*
	//------------------------------------------------------*
	void setColor(int r, int g, int b , int a ) {
		// Packs r, g and b, each masked to 8 bits, into the one-int color form; a takes no part in
		// the result.
		setColor((r&0xff)<<KEY_DIR_2 | (g&0xff)<<8 | b&0xff);
	}
	
	//------------------------------------------------------*
	//	現在のシステム時間（１／１０００秒）を返す			*
	//------------------------------------------------------*
	public long currentTimeMillis() {
		// Real time since startup in whole milliseconds, truncated; Unity's realtimeSinceStartup
		// ignores Time.timeScale.
		return (long)(Time.realtimeSinceStartup * 1000);
	}

	//------------------------------------------------------*
	//	フォント設定										*
	//------------------------------------------------------*
	int setFont(int fno , int size) {
		int i = 0;
		// Size 999 keeps the current size and a negative size is relative to it: with 20 current,
		// -4 sets 16. Returns the size in effect before the call, 20 in that example.
		if(size == 999) {
			size = old_font_size;
		} else if(size < 0) {
			size = old_font_size + size;
		}
		i = old_font_size;
		old_font_size = size;
		set_font_type2(size);
		return i;
	}

	//------------------------------------------------------*
	//	ソフトラベルの設定									*
	//------------------------------------------------------*
	void _setSoftLabel(GameLib app , int mode , string msg) {
		int i;
		
		// Mode 0 sets label slot 0 and any other mode slot 1. The text is matched exactly against
		// the table for the current language and the matching index goes to c_menu_return; with no
		// match that entry keeps its old value.
		if(mode == 0) {
			app.soft_label[0] = msg;
			if(japan) {
				for(i = 0 ; i < KEY_DIR_28; i++) {
					if(msg == sftKeyTbl[i]) {
						app.c_menu_return[0] = (sbyte)i;
						break;
					}
				}
			} else {
				for(i = 0 ; i < KEY_DIR_28; i++) {
					if(msg == e_sftKeyTbl[i]) {
						app.c_menu_return[0] = (sbyte)i;
						break;
					}
				}
			}
		} else {
			app.soft_label[1] = msg;
			if(japan) {
				for(i = 0 ; i < KEY_DIR_28; i++) {
					if(msg == sftKeyTbl[i]) {
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
			} else {
				for(i = 0 ; i < KEY_DIR_28; i++) {
					if(msg == e_sftKeyTbl[i]) {
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
			}
		}
	}

	//------------------------------------------------------*
	//	システムサウンドのリクエスト（共通処理）		*
	//------------------------------------------------------*
	void snd_req_sub(GameLib app , int no, int ch) {
		int t;
		
		t = 2;
		// BGM requests are gated by sys_save[2] and every other channel by sys_save[KEY_DIR_12];
		// both also need sys_save[KEY_DIR_6] to be 0, or the request is dropped.
		if(ch != Slb.AudioTable.CH_BGM) {
			t = KEY_DIR_12;
		}
		if(app.sys_save[t] != 0 && app.sys_save[KEY_DIR_6] == 0) {
			//外部再生
			Slb.SndDrv.se_req(no, ch);
		}
	}

	//------------------------------------------------------*
	//	矩形描画（fill）									*
	//------------------------------------------------------*
	public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri , int buff_mode) {
		// Same full-screen widening, doubling and offset as _fillRect. col carries 24-bit RGB in
		// its low bits and an alpha byte read at shift KEY_DIR_10; alpha_mode 1 switches the blend
		// to SPR_BLEND_ADD.
		if(sx == 0 && sy == 0 && szx == 960 && szy == 640) {
			if(screen_ofx != 0) {
				sx = -screen_ofx;
				szx = screen_width;
			}
			if(screen_ofy != 0) {
				sy = -screen_ofy;
				szy = screen_height;
			}
		}
		if(draw_pos_bai_flg != 0) {
			sx = (int)(sx*2);
			sy = (int)(sy*2);
			szx = (int)(szx*2);
			szy = (int)(szy*2);
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;
	
		if(shared_data.alpha_mode == 1) {
			fillRect_halfRGB(sx , sy , szx , szy , col & 0xFFFFFF , (col >> KEY_DIR_10) & 0xFF , Glb.Def.SPR_BLEND_ADD);
		} else {
			fillRect_halfRGB(sx , sy , szx , szy , col & 0xFFFFFF , (col >> KEY_DIR_10) & 0xFF , Glb.Def.SPR_BLEND_NORMAL);
		}
	}

	//------------------------------------------------------*
	//	矩形描画（fill GRADATION対応)						*
	//------------------------------------------------------*
	void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0 , int rgb1 , int alpha0 , int alpha1 , int vec) {
		// Doubles and offsets like fillRectRGB but without the full-screen widening; alpha_mode
		// again picks additive or normal blending.
		if(draw_pos_bai_flg != 0) {
			sx = (int)(sx*2);
			sy = (int)(sy*2);
			szx = (int)(szx*2);
			szy = (int)(szy*2);
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;

		if(shared_data.alpha_mode == 1) {
			fill_gradation(sx , sy , szx , szy , rgb0 , rgb1 , alpha0 , alpha1 , Glb.Def.SPR_BLEND_ADD , vec);
		} else {
			fill_gradation(sx , sy , szx , szy , rgb0 , rgb1 , alpha0 , alpha1 , Glb.Def.SPR_BLEND_NORMAL , vec);
		}
	}

	//------------------------------------------------------*
	//	JAVA環境下の文字フィールドの参照					*
	//------------------------------------------------------*
	void java_string_field_get(string field_name , int static_flg , string data) {
	}

	//------------------------------------------------------*
	//	停止												*
	//------------------------------------------------------*
	void snd_stop(GameLib app , int ch) {
		Slb.SndDrv.se_stop(ch);
	}

	//------------------------------------------------------*
	//	BGMリクエスト										*
	//------------------------------------------------------*
	void bgm_req(GameLib app , int no) {
		// Playback is gated like BGM in snd_req_sub, yet bgm_no records the number even when
		// nothing is played.
		if(app.sys_save[2] != 0 && app.sys_save[KEY_DIR_6] == 0) {
			//外部再生
			Slb.SndDrv.bgm_req(no);
		}
		shared_data.bgm_no = no;
	}

	//------------------------------------------------------*
	//	再生中のジングルファイルのチェック					*
	//------------------------------------------------------*
	void jingle_play_chk() {
		// Gated by the same save slots as non-BGM sound in snd_req_sub.
		if(gameLibWork.sys_save[KEY_DIR_12] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0) {
			//外部再生
			Slb.SndDrv.jingle_play_chk();
		}
	}
	
	//------------------------------------------------------*
	//	ボイス停止 											*
	//------------------------------------------------------*
	//DCVersion
	void voi_stop(GameLib app) {
	}
	
	//------------------------------------------------------*
	//	ボイスのリクエスト									*
	//	(英語版)											*
	//------------------------------------------------------*
	//DCVersion
	void voice_req_trans(string name , int no) {	//trans版
	}

	//------------------------------------------------------*
	//	ボス専用ボイスのテーブル番号参照					*
	//------------------------------------------------------*
	//	ジップヨロイ用はデモ専用のため対象外にします		*
	//------------------------------------------------------*
	int boss_voi_tbl_idx_get(int boss_idx) {
		// Returns -1 for every boss index.
		return(-1);
	}

	//------------------------------------------------------*
	//	ボイスのリクエスト									*
	// 無効にします								*
	//------------------------------------------------------*
	void voice_req(int no) {
	}

	//------------------------------------------------------*
	//	バトル用ボイスデータのすべて解放							*
	//------------------------------------------------------*
	//DCVersion
	void btl_voi_all_release() {
	}

	//------------------------------------------------------*
	//	バトル用ボイスデータの設定のすべて							*
	//------------------------------------------------------*
	//DCVersion
	void btl_voi_data_set(GameLib app , int btl_no) {
	}

	//------------------------------------------------------*
	//	文字列描画											*
	//------------------------------------------------------*
	void _drawString(string str , int x , int y) {
		if(draw_pos_bai_flg != 0) {
			x = (int)(x*2);
			y = (int)(y*2);
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str , x , y);
	}

	//------------------------------------------------------*
	//	文字列描画（センタリング）							*
	//------------------------------------------------------*
	void drawStringCenter(string str , int x , int y) {
		if(draw_pos_bai_flg != 0) {
			x = (int)(x*2);
			y = (int)(y*2);
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		
		_drawStringCenter(str , x , y);
	}

	//------------------------------------------------------*
	//	文字列描画（原点指定）								*
	//------------------------------------------------------*
	void _drawStringRight(string str , int x , int y) {
		if(draw_pos_bai_flg != 0) {
			x = (int)(x*2);
			y = (int)(y*2);
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawStringRight(str , x , y);
	}

	//------------------------------------------------------*
	//	右寄せ文字列描画									*
	//------------------------------------------------------*
	void drawStringRight_sub(GameLib app , String str , int x , int y , int type) {
		// Type bit 8 draws a one-pixel shadow in app.shadow_col, then restores shared_data.now_col
		// and draws the text; both are moved down by app.fonty, which the plain path does not add.
		if((type & 8) != 0) {
			_setColor(app.shadow_col);
			_drawStringRight(str , x + 1, y + 1 + app.fonty);
			__setColor(app , shared_data.now_col);
			_drawStringRight(str , x, y + app.fonty);
		} else {
			_drawStringRight(str , x, y);
		}
	}

	//------------------------------------------------------*
	//	実フレームのリセット		  						*
	//------------------------------------------------------*
	void str_canvas_flush() {
	}

	//------------------------------------------------------*
	//	制限付ランダム値									*
	//		[0 : max]										*
	//------------------------------------------------------*
	int srnd(GameLib app) {
		// Advances the four-word state in GameLib, element 0 of each array, by shift-and-xor
		// steps: the words move down one place and a new w is mixed from the old w and x. The
		// masks keep values within 32 bits; (t >> 8) & 0xFFFFFF acts as an unsigned 32-bit shift.
		long t = (app.srnd_x[0]^((app.srnd_x[0] << 11) & 0xFFFFFFFFL));
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		app.srnd_w[0] = app.srnd_w[0] ^ ((app.srnd_w[0] >> KEY_DIR_5) & 0x1FFFL) ^ (t ^ ((t >> 8) & 0xFFFFFFL));
		// Masking to 31 bits makes the result non-negative.
		return ((int)(app.srnd_w[0] & 0x7FFFFFFF));
	}

	//------------------------------------------------------*
	//	制限付ランダム値（独自）							*
	//		[0 : max]										*
	//------------------------------------------------------*
	int srnd_i(GameLib app , long max) {
		// Shares its state with srnd, so calls to either advance one sequence.
		long t = (app.srnd_x[0]^((app.srnd_x[0] << 11) & 0xFFFFFFFFL));
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		app.srnd_w[0] = app.srnd_w[0] ^ ((app.srnd_w[0] >> KEY_DIR_5) & 0x1FFFL) ^ (t ^ ((t >> 8) & 0xFFFFFFL));
		// The result is w modulo max, 0..max-1 for a positive max; a max of 0 raises
		// DivideByZeroException.
		return ((int)(app.srnd_w[0] % max));
	}

	//------------------------------------------------------*
	//	現在のランダム関数の状態を積む						*
	//------------------------------------------------------*
	void srnd_push(GameLib app) {
		// Saves the state on a stack sized by push_srnd_x; a push onto a full stack is ignored,
		// and srnd_pop restores saves last-in, first-out.
		if(app.srnd_push_idx < app.push_srnd_x.Length) {
			app.push_srnd_x[app.srnd_push_idx] = app.srnd_x[0];
			app.push_srnd_y[app.srnd_push_idx] = app.srnd_y[0];
			app.push_srnd_z[app.srnd_push_idx] = app.srnd_z[0];
			app.push_srnd_w[app.srnd_push_idx] = app.srnd_w[0];
			app.srnd_push_idx++;
		}
	}
	
	//------------------------------------------------------*
	//	保存したランダムシードを戻す						*
	//------------------------------------------------------*
	void srnd_pop(GameLib app) {
		// Popping an empty stack changes nothing.
		if(app.srnd_push_idx > 0) {
			app.srnd_push_idx--;
			app.srnd_x[0] = app.push_srnd_x[app.srnd_push_idx];
			app.srnd_y[0] = app.push_srnd_y[app.srnd_push_idx];
			app.srnd_z[0] = app.push_srnd_z[app.srnd_push_idx];
			app.srnd_w[0] = app.push_srnd_w[app.srnd_push_idx];
		}
	}
	
	//------------------------------------------------------*
	//	ランダムシードの保存								*
	//------------------------------------------------------*
	void get_seed(GameLib app , long[] ret) {
		// ret must hold at least four elements; it receives x, y, z and w in that order.
		ret[0] = app.srnd_x[0];
		ret[1] = app.srnd_y[0];
		ret[2] = app.srnd_z[0];
		ret[3] = app.srnd_w[0];
	}

	//------------------------------------------------------*
	//	ランダムシードの再設定								*
	//------------------------------------------------------*
	void set_seed(GameLib app , int idx , int seed) {
		// Indexes past the arrays are ignored. Each word is derived from the one before by xor
		// with its shifted copy, a multiply and a 32-bit mask, then 1, 2 or 3 is added. srnd and
		// srnd_i read only index 0, so other indexes do not affect them.
		if(idx >= app.srnd_x.Length) {
			return;
		}
		app.srnd_x[idx] = (1812433253L * (seed ^ (seed >> KEY_DIR_16))) & 0xFFFFFFFFL;
		app.srnd_y[idx] = ((1812433253L * (app.srnd_x[idx] ^ (app.srnd_x[idx] >> KEY_DIR_16))) & 0xFFFFFFFFL) + 1L;
		app.srnd_z[idx] = ((1812433253L * (app.srnd_y[idx] ^ (app.srnd_y[idx] >> KEY_DIR_16))) & 0xFFFFFFFFL) + 2L;
		app.srnd_w[idx] = ((1812433253L * (app.srnd_z[idx] ^ (app.srnd_z[idx] >> KEY_DIR_16))) & 0xFFFFFFFFL) + 3L;
	}
}
