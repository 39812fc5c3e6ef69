/*
 * Draws and applies the battle pop-ups queued in app.req_dam_tbl: damage and heal numbers, status
 * marks and one-shot effects. Each call to dam_draw advances every active entry by one frame.
 * Column 3 of an entry is a countdown that also picks the animation offset, and column 7 counts
 * frames shown, so HP, SP, combo and total-damage changes happen only on the frame where column 7
 * is 0. The KEY_DIR_* constants serve as entry kind codes in column 2. atk_hani_chg_soubi_chk
 * separately maps equipment effects to a range code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class gameSystem
{

	/// <summary>
	/// Kind codes compared against req_dam_tbl[i][2] in dam_draw; the values between them (0x0e,
	/// 0x13 and so on) are also tested as plain literals there.
	/// </summary>
	public  const int KEY_DIR_SC_UP       = 0x00000C;
	public  const int KEY_DIR_SC_DN       = 0x00000D;

	public  const int KEY_DIR_1			= 0x00000f;

	public  const int KEY_DIR_2			= 0x000010;

	public  const int KEY_DIR_3			= 0x000011;

	public  const int KEY_DIR_4			= 0x000012;

	public  const int KEY_DIR_6			= 0x000014;

	public  const int KEY_DIR_7			= 0x000015;

	public  const int KEY_DIR_10			= 0x000018;

	public  const int KEY_DIR_11			= 0x000019;

	public  const int KEY_DIR_13			= 0x00001b;

	public  const int KEY_DIR_14			= 0x00001c;

	public  const int KEY_DIR_15         = 0x00001D;
		
	public  const int KEY_DIR_16          = 0x00001E;
		
	/// <summary>
	/// Bit OR'd into app.other_flg when a kind-9 entry starts, or when a kind-3 entry reaches
	/// countdown 0 during a skill.
	/// </summary>
	public  const int SYS_KEY_BUTTON_OFF = 0x0200;
	
	/// <summary>
	/// Subtracted from every pop-up x position after the battle scroll offset is added.
	/// </summary>
	int screen_ofx;
	
	/// <summary>
	/// Indexed by the battle object number taken from scr_hensu[269 + target] to choose the hit
	/// animation type for player targets.
	/// </summary>
	public byte[] cobj_ani_type = new byte[Defines.OBJ_DATA_MAX];
	SHARED_DATA shared_data;
	/// <summary>
	/// dam_draw reads only entry [11, 6], which is 30 in every row, as an argument to both position
	/// requests.
	/// </summary>
	float[,] btl_cam_dat = {		// battle cameras: position, rotation, field of view
		{ 0f, 2f, -8f, 10f, 0f, 0f, 30f }, { 0f, 2f, -8f, 10f, 0f, 0f, 30f }, { 0f, 2f, -8f, 10f, 0f, 0f, 30f },
		{ 0f, 2f, -8f, 10f, 0f, 0f, 30f }, { 0f, 2f, -8f, 10f, 0f, 0f, 30f }, { 0f, 2f, -8f, 10f, 0f, 0f, 30f },
		{ 0f, 2f, -8f, 10f, 0f, 0f, 30f }, { 0f, 2f, -8f, 10f, 0f, 0f, 30f }, { 0f, 2f, -8f, 10f, 0f, 0f, 30f },
		{ 0f, 2f, -8f, 10f, 0f, 0f, 30f }, { 0f, 2f, -8f, 10f, 0f, 0f, 30f }, { 0f, 2f, -8f, 10f, 0f, 0f, 30f },
	};

	/// <summary>
	/// Indexed by 14 - countdown, so the countdown must be 0..14; dam_draw clamps it to 14 first.
	/// Countdown 9 gives the peak of 14 pixels.
	/// </summary>
	sbyte[] dam_move = { 0, 4, 8, 11, 13, 14, 13, 11, 8, 4, 0, 2, 3, 2, 0 };	// damage number bounce, by 14 - count
	/// <summary>
	/// Indexed by 10 - countdown, so status marks need a countdown of 0..10.
	/// </summary>
	sbyte[] up_move = { 0, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20 };	// rising marks, by 10 - count
	/// <summary>
	/// Seven x,y pairs, selected by req_dam_tbl[i][5], which must be 0..6.
	/// </summary>
	sbyte[] multi_dam_pos = { 0, 0, 24, -16, -24, -16, 24, 16, -24, 16, 48, 0, -48, 0 };	// x, y per hit of a combo
	
	/// <summary>
	/// Per-frame pass over the request table. Columns used: 0 target index (player below
	/// btl_ply_max, otherwise enemy), 2 kind, 3 countdown (-1 means idle), 4 start delay, 5 combo
	/// slot, 7 frames shown. The sign of req_dam_tbl_num picks damage (negative), heal (positive)
	/// or mark only (zero).
	/// </summary>
	void dam_draw( GameLib app ){

		int i, j, hp;
		int x, y;
		int kazu_ketasu;
		int hei,tate;

		x = y = kazu_ketasu = 0;
		hei = tate = 0;
		
		app.draw_dam_num_chk = false;
		// draw_dam_num_chk is true after the loop only if at least one entry was active this
		// frame.
		for( i = 0; i < app.dam_req_idx_max; i++ ){
			if( app.req_dam_tbl[i][0] == -1 || app.req_dam_tbl[i][3] == -1 ){
				continue;
			}
			app.draw_dam_num_chk = true;
			// The live check uses btl_chr_hp, not btl_chr_hp_write; a target already at 0 has its
			// entry stopped at once.
			if( app.btl_chr_hp[app.req_dam_tbl[i][0]] > 0 ){
				// Column 4 delays the entry; it is decremented each frame until it reaches 0, and
				// only then is the entry drawn.
				if( app.req_dam_tbl[i][4] == 0 ){
					// Kind 9 draws nothing. It sets the button flag, clears the target and amount,
					// and still runs the countdown below.
					if( app.req_dam_tbl[i][2] == 9 ){
						app.other_flg |= SYS_KEY_BUTTON_OFF;
						app.req_dam_tbl[i][0] = -1;
						app.req_dam_tbl_num[i] = 0;
						app.req_dam_tbl[i][2] = 0;
					}else{

						// Screen anchor: the target's centre, shifted by the battle scroll offset
						// and screen_ofx.
						x = pos_x_get( app,app.req_dam_tbl[i][0],app.btl_chr_cen_x[app.req_dam_tbl[i][0]] ) + shared_data.btl_scr_ofs_x - screen_ofx;

						// The y anchor is half the character height above its ground point, scaled
						// by btl_chr_scale[,1], unless flag bit 25 asks for the unscaled height.
						y = pos_y_get( app,app.req_dam_tbl[i][0],app.btl_chr_down_y[app.req_dam_tbl[i][0]] ) - ( (int)( app.btl_chr_height[app.req_dam_tbl[i][0]]* app.btl_chr_scale[app.req_dam_tbl[i][0],1] ) >> 1 );
						if( ( app.btl_chr_flg2[app.req_dam_tbl[i][0]]& 1<<25 ) != 0 ){
							y =  pos_y_get( app,app.req_dam_tbl[i][0],app.btl_chr_down_y[app.req_dam_tbl[i][0]] ) - ( app.btl_chr_height[app.req_dam_tbl[i][0]] >> 1 );
						}
						//特殊な敵のダメージ位置調整
						if( app.req_dam_tbl[i][0] >= app.btl_ply_max ){
						
							if( app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max ] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max ] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max ] == 999 ){
								x += 138;
								y -= 200;
							}else if( app.scr_hensu[317] == 999 ){//特殊条件下の調整　敵のダメージ位置
								y -= 200;							
							}
						}

						//HP減少
						hp = app.req_dam_tbl_num[i];
						
						// hp holds the magnitude only; the signed amount stays in req_dam_tbl_num
						// for the HP and SP arithmetic.
						if( hp < 0 ){
							hp *= -1;
						}
						
						int kesu_fg;
						// HP before this frame's change. A value above 1 lets the equipment check
						// 0x074 keep the target at 1 HP.
						kesu_fg = app.btl_chr_hp_write[app.req_dam_tbl[i][0]];
						
						// Damage branch. The counter and bar update just below are not gated on
						// column 7, so they run on each frame the entry is shown.
						if( app.req_dam_tbl_num[i] < 0 ){
							//1回目のダメージだけ,"DAMAGE"の数字を変えてやる!
							if( app.req_dam_tbl[i][2] != KEY_DIR_11 && app.req_dam_tbl[i][0] >= app.btl_ply_max ){
								app.dam_bar_write_flg[app.req_dam_tbl[i][0] - app.btl_ply_max] = true;
								Update_Counter( app, 1103, hp );
								if( app.btl_damage_max < hp ){
									app.btl_damage_max = hp;
								}
								
							}
							
							//ダメージはっせい
							kazu_ketasu = kazu_keta_get( app,hp );
							//連続攻撃用
							hei = multi_dam_pos[app.req_dam_tbl[i][5] * 2] / 4 * kazu_ketasu;
							
							// Combo offsets: x is the pair's x divided by 4, times the
							// kazu_keta_get result. For slot 1 with a result of 3, that is 24 / 4
							// * 3 = 18, and y is -16.
							tate = (sbyte)multi_dam_pos[app.req_dam_tbl[i][5] * 2 + 1];
							
							j = 0;

							// j selects the number colour passed to the draw call, 0 by default.
							if( app.req_dam_tbl[i][2] == 1 ){
								//オレンジ
								j = 6;
							}else if( app.req_dam_tbl[i][2] == 6 ){
								//レッド
								j = 1;
							}else if( app.req_dam_tbl[i][2] == KEY_DIR_16 ){
								//レッド
								j = 1;
							}
	 						
							if( app.req_dam_tbl[i][2] != KEY_DIR_11 && app.req_dam_tbl[i][2] != KEY_DIR_15 && app.req_dam_tbl[i][2] != KEY_DIR_14 ){
	 
								// The bouncing number is used below 4 from kazu_keta_get, or in
								// auto battle; otherwise btl_kazu_ani_draw animates the entry by
								// its slot index.
								if( kazu_ketasu < 4 || app.btl_auto_flg || app.btl_auto_flg_chg_chk_flg ){
									// Clamping to 14 keeps dam_move[14 - countdown] in range;
									// column 6 is given the clamped value too.
									if( app.req_dam_tbl[i][3] > 14 ){
										app.req_dam_tbl[i][3] = 14;
										app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
									}
									draw_btl_kazu_img( app,hp,1,x+hei,y-30-dam_move[14-app.req_dam_tbl[i][3]]+tate,j,0,0 );
								}else{
									btl_kazu_ani_draw( app,i,x+hei,y+5+tate,kazu_ketasu,j,0 );

								}
							}
							
							// In auto mode the countdown drops by 2 per frame, so forcing 2 to 0
							// makes the entry end on this frame.
							if( app.btl_auto_flg && app.req_dam_tbl[i][3] == 2 ){
								app.req_dam_tbl[i][3] = 0;
							}
							// Everything in this block runs only on the entry's first shown frame.
							if( app.req_dam_tbl[i][7] == 0 ){
								
								if( app.req_dam_tbl[i][0] < app.btl_ply_max ){
									//ＨＰを受ける
									if( app.req_dam_tbl[i][2] != KEY_DIR_11 && app.req_dam_tbl[i][2] != KEY_DIR_15 && app.req_dam_tbl[i][2] != KEY_DIR_14 ){
										Update_Counter( app, 1010, hp );
									}
									
									// For a player target, two position requests are queued: first
									// 0.2 further toward -x than the knock-back point, then the
									// knock-back point itself, each shifted by btl_chr_pos times
									// -0.35.
									if( app.req_dam_tbl[i][2] != KEY_DIR_10 && app.req_dam_tbl[i][2] != 0x007 && app.req_dam_tbl[i][2] != KEY_DIR_16 ){						
										btl_animation_req( app.scr_hensu[269+app.req_dam_tbl[i][0]],2,0.0f,0 );
										btl_animation_req2( app,app.scr_hensu[269+app.req_dam_tbl[i][0]],cobj_ani_type[0+app.scr_hensu[269+app.req_dam_tbl[i][0]]],0f,0,0x00F );
										btl_chr_trans_req_set( app,app.req_dam_tbl[i][0],new Vector3( app.btl_chr_pos_dat[app.req_dam_tbl[i][0],0]-0.2f+app.btl_chr_pos[app.req_dam_tbl[i][0]]*-0.35f,app.btl_chr_pos_dat[app.req_dam_tbl[i][0],1],app.btl_chr_pos_dat[app.req_dam_tbl[i][0],2] ),btl_cam_dat[0x00B,0x006],1,0 );
										btl_chr_trans_req_set( app,app.req_dam_tbl[i][0],new Vector3( app.btl_chr_pos_dat[app.req_dam_tbl[i][0],0]+app.btl_chr_pos[app.req_dam_tbl[i][0]]*-0.35f,app.btl_chr_pos_dat[app.req_dam_tbl[i][0],1],app.btl_chr_pos_dat[app.req_dam_tbl[i][0],2] ),btl_cam_dat[0x00B,0x006],3,5 );								
									}
								}else{
									//ＨＰを与える
									btl_emy_animation_req( app.req_dam_tbl[i][0] - app.btl_ply_max,btl_emy_ani_idx_chk( app,app.req_dam_tbl[i][0],4 ), 0.05f,1 );
								}
								//コンボ加算対象技
								if( app.req_dam_tbl[i][2] != KEY_DIR_10 && app.req_dam_tbl[i][2] != KEY_DIR_16 && app.req_dam_tbl[i][2] != 0x007 && app.req_dam_tbl[i][2] != 8 && app.req_dam_tbl[i][2] != KEY_DIR_6 ){
									// Combo count: 1 per hit plus the value of equipment effect
									// 0x7f for the index in column 1, capped at 999.
									app.skl_combo_draw_num_sub++;
									//連撃
									app.skl_combo_draw_num_sub += (short)soubi_kouka_chk( app,app.req_dam_tbl[i][1],0x7f );
									if( app.skl_combo_draw_num_sub > 999 ){
										app.skl_combo_draw_num_sub = 999;
									}
									app.skl_combo_num_flg = true;
									app.dam_draw_num++;
									//最大の表示
									if( app.btl_act_que_tbl[0] < app.btl_ply_max ){
										if( app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub ){
											app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub;
											Update_Counter( app, 1012, app.skl_combo_draw_num_max );
										}
									}
								}
								//即死以外の場合
								if( app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != KEY_DIR_13 && app.req_dam_tbl[i][2] != KEY_DIR_6 && app.req_dam_tbl[i][2] != 10 && app.req_dam_tbl[i][2] != KEY_DIR_14 && app.req_dam_tbl[i][2] != KEY_DIR_15 ){
									//HP減少
									if( app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] > 0 ){
										// The amount is negative here, so adding it lowers HP. A
										// target already at 0 is left unchanged.
										app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] += app.req_dam_tbl_num[i];
										// At 0 or below, HP is held at 1 for kind 8, when
										// non_death_chk is nonzero, or through equipment 0x074
										// when HP was above 1. Otherwise, if the target is the
										// acting combo player, the combo index jumps to its end.
										if( app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] <= 0 ){
											
											//フラグチェック
											if( app.req_dam_tbl[i][2] == 8 || non_death_chk( app,app.req_dam_tbl[i][0] ) != 0 || ( kesu_fg > 1 && soubi_kouka_chk( app,app.req_dam_tbl[i][0] ,0x074 ) != 0 ) ){
												//1を保持
												app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] = 1;
											}else if( app.req_dam_tbl[i][0] == app.btl_act_que_tbl[0] && app.bcombo_ply_flg ){
												//コンボ中の場合
												app.bcombo_num_idx = app.bcombo_num_max;
											}
										}
									}								
									//敵HPの最大値
									if( app.req_dam_tbl[i][0] >= app.btl_ply_max && app.scr_hensu[317] == 999 ){
										// With scr_hensu[317] at 999, enemy damage adds to a
										// running total with a record in scr_hensu slot 1079, and
										// the enemy's HP is then reset to full, so it never falls.
										app.btl_total_dam += app.req_dam_tbl_num[i] * -1;
										if( slong_get( app,app.scr_hensu,1079 ) < app.btl_total_dam ){
											//連続ダメージ最大
											slong_set(app,app.scr_hensu,1079,app.btl_total_dam);
											//連続ダメージ(1億)
											if( app.btl_total_dam >= 100000000 ){
												app.scr_flg[203] = 1;
											}
											//連続ダメージ最大
											app.scr_flg[204] = 1;
											//トロフィーチェック
											trophy_data_chk( app,1079 );
										}
										//連続ダメージ(1000万)
										if( app.btl_tw_flg_set == false ){
											// At most one milestone flag is set per battle,
											// because btl_tw_flg_set blocks the rest. The lowest
											// threshold not yet flagged in scr_flg or sys_save is
											// tried first.
											if( app.scr_flg[223] == 0 && app.sys_save[77] == 0 && app.btl_total_dam >= 10000000 ){
												app.scr_flg[223] = 1;
												app.btl_tw_flg_set = true;
											}else if( app.scr_flg[224] == 0 && app.sys_save[78] == 0 && app.btl_total_dam >= 50000000 ){//連続ダメージ(5000万)
												app.scr_flg[224] = 1;
												app.btl_tw_flg_set = true;
											}else if( app.scr_flg[225] == 0 && app.sys_save[79] == 0 && app.btl_total_dam >= 100000000 ){//連続ダメージ(1億)
												app.scr_flg[225] = 1;
												app.btl_tw_flg_set = true;
											}else if( app.scr_flg[226] == 0 && app.sys_save[80] == 0 && app.btl_total_dam >= 200000000 ){//連続ダメージ(2億)
												app.scr_flg[226] = 1;
												app.btl_tw_flg_set = true;
											}
										}

										//敵のHPを特殊化に強制回復させる。
										app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
									}
									// A second total skips kind 8 and saturates at 999999999.
									if( app.req_dam_tbl[i][2] != 8 ){
										app.btl_total_dam2 += app.req_dam_tbl_num[i] * -1;
										if( app.btl_total_dam2 > 999999999 ){
											app.btl_total_dam2 = 999999999;
										}
									}
								}else if( app.req_dam_tbl[i][2] ==  1 || app.req_dam_tbl[i][2] == KEY_DIR_6 || app.req_dam_tbl[i][2] == KEY_DIR_15 ){//アクションポイントを減らす
									// SP loss for kinds 1, KEY_DIR_6 and KEY_DIR_15, floored at 0.
									// Kinds KEY_DIR_13, 10 and KEY_DIR_14 change neither HP nor
									// SP.
									add_btl_chr_sp_write( app,app.req_dam_tbl[i][0],app.req_dam_tbl_num[i]);
									if( get_btl_chr_sp_write( app,app.req_dam_tbl[i][0] ) < 0 ){
										set_btl_chr_sp_write( app,app.req_dam_tbl[i][0],0);
									}
								}
							}
							
						}else if( app.req_dam_tbl_num[i] > 0 ){//回復でダメージ消去
							if( app.req_dam_tbl[i][2] == KEY_DIR_13 ){//オレンジは
								;
							}else if( app.req_dam_tbl[i][2] ==  1 || app.req_dam_tbl[i][2] == 10 || app.req_dam_tbl[i][2] == KEY_DIR_15 ){//アクションポイントを回復させる
								// Heal numbers rise 2 pixels per frame: countdown 10 draws at y,
								// countdown 4 at y - 12.
								draw_btl_kazu_img( app,hp,1,x,y-( (10-app.req_dam_tbl[i][3])<<1 ),3,0,0 );
								if( app.req_dam_tbl[i][7] == 0 ){
									add_btl_chr_sp_write( app,app.req_dam_tbl[i][0],app.req_dam_tbl_num[i]);
									// SP recovery is capped at btl_chr_sp_max.
									if( get_btl_chr_sp_write( app,app.req_dam_tbl[i][0] ) > app.btl_chr_sp_max[app.req_dam_tbl[i][0]] ){
										set_btl_chr_sp_write( app,app.req_dam_tbl[i][0],app.btl_chr_sp_max[app.req_dam_tbl[i][0]] );
									}
								}
							}else{
								if( app.req_dam_tbl[i][2] != KEY_DIR_11 && app.req_dam_tbl[i][2] != KEY_DIR_15 && app.req_dam_tbl[i][2] != KEY_DIR_14 ){
									draw_btl_kazu_img( app,hp,1,x,y-( (10-app.req_dam_tbl[i][3])<<1 ),2,0,0 );
								}
								// The enemy HP bar is flagged for redraw only while the enemy is
								// still alive.
								if( app.req_dam_tbl[i][0] >= app.btl_ply_max && app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] > 0 ){
									app.dam_bar_write_flg[app.req_dam_tbl[i][0] - app.btl_ply_max] = true;
								}
								// An HP heal applies only to a living target, and only once, on
								// the first frame.
								if( app.req_dam_tbl[i][7] == 0 && app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 10 && app.req_dam_tbl[i][2] != KEY_DIR_15 && app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] > 0 ){
									app.btl_chr_hp_write[app.req_dam_tbl[i][0] ]+= app.req_dam_tbl_num[i];
								}
							}
						}else if( app.req_dam_tbl[i][2] == 3 ){
							// Zero amount, kind 3: effect 0x066 is placed at the acting character
							// when btl_com_dat and the target's flag bits 16 or 14 match, and at
							// the target otherwise.
							if( app.req_dam_tbl[i][7] == 0 ){
								//非表示敵以外に紐づいた効果は特別処理
								if( ( app.btl_com_dat == 1 || app.btl_com_dat == 9 ) && ( app.btl_chr_flg2[app.req_dam_tbl[i][0]] & 1<<16 ) != 0 || app.btl_com_dat == 2 && ( app.btl_chr_flg2[app.req_dam_tbl[i][0]] & 1<<14 ) != 0 ){
									efe_pos_set( app,app.btl_act_que_tbl[0],0 );
								}else{
									efe_pos_set( app,app.req_dam_tbl[i][0],0 );
								}

								effect_request2( 0x066,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],0,0,1,Vector3.zero,Vector3.zero );
							}
							// Button flag is set on the last countdown frame, and only while a
							// skill is running.
							if( app.req_dam_tbl[i][3] == 0 && app.skill_act_flg ){
								app.other_flg |= SYS_KEY_BUTTON_OFF;
							}
						}else if( app.req_dam_tbl[i][2] == 4 ){
						}else if( app.req_dam_tbl[i][2] == 0x00b ){

							// These marks rise with up_move, pattern 205 at x and a second pattern
							// 28 pixels to its left.
							draw_ptn_sub( app,205,x,y-up_move[10-app.req_dam_tbl[i][3]],100,100,0 );
							draw_ptn_sub( app,187,x-28,y-up_move[10-app.req_dam_tbl[i][3]],100,100,0 );
						}else if( app.req_dam_tbl[i][2] == KEY_DIR_SC_UP ){//オパックの炎
							draw_ptn_sub( app,205,x,y-up_move[10-app.req_dam_tbl[i][3]],100,100,0 );
							draw_ptn_sub( app,185,x-28,y-up_move[10-app.req_dam_tbl[i][3]],100,100,0 );
						}else if( app.req_dam_tbl[i][2] == KEY_DIR_SC_DN ){//混乱
							draw_ptn_sub( app,205,x,y-up_move[10-app.req_dam_tbl[i][3]],100,100,0 );
							draw_ptn_sub( app,186,x-28,y-up_move[10-app.req_dam_tbl[i][3]],100,100,0 );
						}else if( app.req_dam_tbl[i][2] == 0x00e ){//猛毒
							draw_ptn_sub( app,205,x,y-up_move[10-app.req_dam_tbl[i][3]],100,100,0 );
							draw_ptn_sub( app,188,x-28,y-up_move[10-app.req_dam_tbl[i][3]],100,100,0 );
						}else if( app.req_dam_tbl[i][2] == 5 ){//混乱
						}else if( app.req_dam_tbl[i][2] == KEY_DIR_1 ){//スマイル
							// These marks sink 3 pixels per frame, from y - 30 at countdown 10 to
							// y at countdown 0.
							draw_ptn_sub( app,206,x,y-30+(10-app.req_dam_tbl[i][3])*3,100,100,0 );
							draw_ptn_sub( app,187,x-28,y-30+(10-app.req_dam_tbl[i][3])*3,100,100,0 );
						}else if( app.req_dam_tbl[i][2] == KEY_DIR_2 ){//スマイル
							draw_ptn_sub( app,206,x,y-30+(10-app.req_dam_tbl[i][3])*3,100,100,0 );
							draw_ptn_sub( app,185,x-28,y-30+(10-app.req_dam_tbl[i][3])*3,100,100,0 );
						}else if( app.req_dam_tbl[i][2] == KEY_DIR_3 ){//スマイル
							draw_ptn_sub( app,206,x,y-30+(10-app.req_dam_tbl[i][3])*3,100,100,0 );
							draw_ptn_sub( app,186,x-28,y-30+(10-app.req_dam_tbl[i][3])*3,100,100,0 );
						}else if( app.req_dam_tbl[i][2] == KEY_DIR_4 ){//スマイル
							draw_ptn_sub( app,206,x,y-30+(10-app.req_dam_tbl[i][3])*3,100,100,0 );
							draw_ptn_sub( app,188,x-28,y-30+(10-app.req_dam_tbl[i][3])*3,100,100,0 );
						}else if( app.req_dam_tbl[i][2] == KEY_DIR_7 ){
							// Effect 0x067 plays once, on the first frame.
							if( app.req_dam_tbl[i][7] == 0 ){
								efe_pos_set( app,app.req_dam_tbl[i][0],0 );
								effect_request2( 0x067,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2], 0,0,1,Vector3.zero,Vector3.zero );//ふわふわ
							}
						}else if( app.req_dam_tbl[i][7] == 0 ){//混乱
							efe_pos_set( app,app.req_dam_tbl[i][0],0 );
							effect_request2( 0x065,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2], 0,0,1,Vector3.zero,Vector3.zero );//麻痺
						}
						// Final clamp after any branch: HP is floored at 0, with the same rules as
						// above for keeping it at 1.
						if( app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] <= 0 ){
							app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] = 0;
							//フラグチェック
							if( non_death_chk( app,app.req_dam_tbl[i][0] ) != 0 || ( kesu_fg > 1 && soubi_kouka_chk( app,app.req_dam_tbl[i][0] ,0x074 ) != 0 ) ){//身代わり珠
								//1を保持
								app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] = 1;
							}
						}
						// Heals cannot raise HP above btl_chr_hp_max.
						if( app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] > app.btl_chr_hp_max[app.req_dam_tbl[i][0] ] ){
							app.btl_chr_hp_write[app.req_dam_tbl[i][0] ] = app.btl_chr_hp_max[app.req_dam_tbl[i][0] ];
						}
					}
					// The countdown advances once per frame, twice in auto battle. Column 7 counts
					// frames, so the one-time blocks above do not repeat.
					app.req_dam_tbl[i][3]--;
					if( app.btl_auto_flg ){
						app.req_dam_tbl[i][3]--;
					}
					app.req_dam_tbl[i][7]++;
					
					// When the countdown passes 0, the entry goes idle and its six btl_dam_moji
					// cells are cleared. Column 0 keeps its value, but the -1 in column 3 makes
					// the loop skip the entry.
					if( app.req_dam_tbl[i][3] < 0 ){
						app.req_dam_tbl[i][3] = -1;
						app.req_dam_tbl[i][7] = 0;
						app.req_dam_tbl[i][4] = 0;
						for( j = 0;j < 6;j++ ){
							app.btl_dam_moji[i][j][0] = -1;
							app.btl_dam_moji[i][j][1] = -1;
							app.btl_dam_moji[i][j][2] = 0;
						}
					}
				}else{
					// The delay counts down only while the entry is active.
					app.req_dam_tbl[i][4]--;
				}
			}else{
				// A defeated target's entry is stopped without drawing.
				app.req_dam_tbl[i][3] = -1;
				app.req_dam_tbl[i][6] = -1;
				app.req_dam_tbl[i][4] = 0;
			}
		}
	}
	
	/// <summary>
	/// Returns a range code from the character's equipment: 1 for effect 0x005, 2 for 0x004, 3 for
	/// 0x006, or 0 if none applies.
	/// </summary>
	int atk_hani_chg_soubi_chk( GameLib app,int idx,int mode ){

		int ret = 0;

		// Mode -1 tests all three in order, so the later match wins: a character with both 0x005
		// and 0x006 gets 3. Modes 0, 1 and 2 test one effect each, and any other mode returns 0.
		if( mode == -1 || mode == 0 ){
			if( soubi_kouka_chk( app,idx,0x005 ) != 0 ){//狭範囲
				ret = 1;
			}
		}
		if( mode == -1 || mode == 1 ){
			if( soubi_kouka_chk( app,idx,0x004 ) != 0 ){//広範囲
				ret = 2;
			}
		}
		if( mode == -1 || mode == 2 ){
			if( soubi_kouka_chk( app,idx,0x006 ) != 0 ){//必中
				ret = 3;
			}
		}
		return ret;
	}

}
