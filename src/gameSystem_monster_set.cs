/*
 * Builds the enemy party for a battle and fills in each enemy's level-scaled stats, then provides
 * battle helpers for targeting, stealing, normal attacks, enemy names and enemy drawing.
 * now_monster_set fills app.now_monster_group_tbl with up to four monster numbers, and unused
 * slots stay at -1. monster_set later turns those numbers into app.monster_dat_tbl rows and
 * app.btl_emy_lv. monster_set reads the stat pack that monster_data_all_read cached in
 * app.monster_all_data, so that read must happen first, while shoukan_mon_set reads the same pack
 * file again into app.any_buff. Every helper reads and writes shared state on the GameLib
 * instance, indexed by combined character index where players come first and enemies start at
 * app.btl_ply_max.
 */
using UnityEngine;
using System;

using UnityEngine.Networking;

using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.AI;

public partial class gameSystem{

	/*------------------------------------------------------------*/
	/*  敵モンスター、シナリオモンスター設定						*/
	/*------------------------------------------------------------*/
	private void now_monster_set( GameLib app, int tbl_idx, int mode ) {
		int		i, cnt, kaishin_cnt = 0, cnt_max, cnt_timeout;
		sbyte	mst_no_keep_tbl_idx = 0;
		short	level_sa_per = 0, level_sa_sub = 0;
		int		play_eff_range_sa = 4;		//	プレイヤーエフェクト範囲補正値

		//獣傷、悪魔傷 出現チェック
		level_sa_per += (short)soubi_kouka_chk( app, -1, 90 );
		level_sa_sub += (short)soubi_kouka_chk( app, -1, 91 );

		//出現予定狙いキープテーブル初期化
		for( i = 0; i < 4; i++ ) {
			// Holds each distinct monster number chosen in this call; mst_no_keep_tbl_idx starts
			// at 0 on every call, so entries are appended from the front.
			app.mst_no_keep_tbl[ i ] = 0;
		}

		//以前の敵チームデータ削除
		for( i = 0; i < 4; i++ ) {
			// -1 marks an empty enemy slot. monster_set skips negative entries, so slots past the
			// chosen count stay empty.
			app.now_monster_group_tbl[ i ] = -1;
			app.mon_set_area_tbl[ i ] = -1;
		}

		cnt_max = 0;

		int		mon_no_wk = -1;

		//モンスター個体指定
		if( tbl_idx != -1 && ( tbl_idx & 0x00004000 ) != 0 ) {
			// The low 10 bits carry a monster number: for example 0x4025 gives monster 37. tbl_idx
			// becomes 0 so group row 0 still supplies the min/max count.
			mon_no_wk = tbl_idx & 0x000003FF;
			tbl_idx = 0;
		}


		// Rows 0 to 249 are random groups with a count range and weighted columns. Any higher row
		// is copied as a fixed list in the else branch.
		if( tbl_idx >= 0 && tbl_idx < 250 ) {

			//最小値～最大値同値の場合、乱数チェック不要
			if( monster_group_tbl[ tbl_idx ][ 5 ] == monster_group_tbl[ tbl_idx ][ 4 ] ) {
				cnt = monster_group_tbl[ tbl_idx ][ 5 ];
			}
			else {
				// Columns 4 and 5 are the inclusive min and max count. For example, min 2 and max
				// 4 give srnd % 3 + 2, which is 2, 3 or 4.
				cnt = srnd( app ) % ( monster_group_tbl[ tbl_idx ][ 5 ] - monster_group_tbl[ tbl_idx ][ 4 ] + 1 ) + monster_group_tbl[ tbl_idx ][ 4 ];
			}

			short	mon_no_keep_bak;

			int		rand_tmp, kaishin_cnt2;

			mon_no_keep_bak = -1;
			if( mon_no_wk == -1 ) {
				// Column 6 names a monster whose appearances are capped by column 7. The cap is
				// checked only in random mode, not when one monster is forced.
				mon_no_keep_bak = monster_group_tbl[ tbl_idx ][ 6 ];
			}
			cnt_timeout = 0;
			kaishin_cnt2 = 0;

			//個体指定時の出現数制限
			if( mon_no_wk != -1 ) {
				// Column 1 of monster_dat_tbl2 limits a forced monster: values 2, 3 and 7 allow
				// one copy, and value 1 allows at most two.
				if( monster_dat_tbl2[ mon_no_wk ][ 1 ] == 2 || monster_dat_tbl2[ mon_no_wk ][ 1 ] == 7 || monster_dat_tbl2[ mon_no_wk ][ 1 ] == 3 ) {
					cnt = 1;
				}
				else if( monster_dat_tbl2[ mon_no_wk ][ 1 ] == 1 && cnt > 2 ) {
					cnt = 2;
				}
			}

			//---------予定リスト作成---------
			kaishin_cnt = 0;
			// kaishin_cnt rises only when a pick is accepted, so a rejected pick rewrites the same
			// slot on the next pass. cnt_max stays 0 throughout, so slots fill from index 0.
			while( kaishin_cnt < cnt ) {
				if( mon_no_wk != -1 ) {
					app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] = (short)mon_no_wk;
				}
				else {
					//0 - 99%での出力値をモンスター決定の為に使う
					rand_tmp = srnd( app ) % 100;
					//40未満は最優先
					if( rand_tmp < KEY_DIR_26 ) {
						app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] = monster_group_tbl[ tbl_idx ][ 0 ];
					}
					//66未満:次点、マップで出現しないモンスターがあれば、50%で出現
					else if( rand_tmp < 66 ) {
						// When the map has monsters listed in map_not_set_monster_tbl, one of them
						// may replace column 1, chosen by srnd % 100 modulo that list's length.
						if( map_not_set_monster_tbl_cnt > 0 && srnd( app ) % 100 < KEY_DIR_ANA_ALL ) {
							app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] = (short)map_not_set_monster_tbl[ ( srnd( app ) % 100 ) % map_not_set_monster_tbl_cnt ];
						}
						else {
							app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] = monster_group_tbl[ tbl_idx ][ 1 ];
						}
					}
					//90未満:次点
					else if( rand_tmp < 90 ) {
						app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] = monster_group_tbl[ tbl_idx ][ 2 ];
					}
					//90 - :次点
					else {
						app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] = monster_group_tbl[ tbl_idx ][ 3 ];
					}
				}
				
				int		mon_set_tmp;
				
				//出現させないモンスターの差し替えチェック
				if( ( mon_set_tmp = chk_without_monster( app, app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] ) ) != -1 ) {
					app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] = (short)mon_set_tmp;
				}

				// A slot left at -1 is not counted and is retried. A pick equal to the capped
				// monster is accepted only while kaishin_cnt2 is below column 7. With a cap of 1,
				// the second pick of that monster is dropped and the loop tries again.
				if( app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] != -1 ) {
					//出現数制限のあるモンスターの場合
					if( mon_no_keep_bak != -1 && monster_group_tbl[ tbl_idx ][ 7 ] != -1 && mon_no_keep_bak == app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] ) {
						//出現上限値未満なら確定
						if( kaishin_cnt2 < monster_group_tbl[ tbl_idx ][ 7 ] ) {
							//二重出現チェック
							int		same_chk;
							for( same_chk = 0; same_chk < 4; same_chk++ ) {
								if( app.mst_no_keep_tbl[ same_chk ] == app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] ) {
									break;
								}
							}
							// Reaching 4 means the monster was not found, so it is appended as a
							// new distinct entry.
							if( same_chk == 4 ) {
								app.mst_no_keep_tbl[ mst_no_keep_tbl_idx++ ] = app.now_monster_group_tbl[ kaishin_cnt + cnt_max ];
							}
							kaishin_cnt2++;
							//モンスター出現数カウンタ加算
							kaishin_cnt += 1;
						}
					}
					//通常モンスターならモンスター出現数カウンタ加算
					else {
						//二重出現チェック、モンスター出現数カウンタ加算
						int		same_chk;
						for( same_chk = 0; same_chk < 4; same_chk++ ) {
							if( app.mst_no_keep_tbl[ same_chk ] == app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] ) {
								break;
							}
						}
						// Same de-duplication as the capped branch: only monster numbers not yet
						// in mst_no_keep_tbl are appended.
						if( same_chk == 4 ) {
							app.mst_no_keep_tbl[ mst_no_keep_tbl_idx++ ] =  app.now_monster_group_tbl[ kaishin_cnt + cnt_max ];
						}
						kaishin_cnt += 1;
					}
				}
				
				//試行回数が上限を超えた場合
				cnt_timeout += 1;
				// Every pass counts toward the limit, accepted or not. After more than 200 passes,
				// the current slot gets KEY_DIR_16 and the loop ends, so a group whose picks keep
				// being rejected still finishes.
				if( cnt_timeout > 200 ) {
					app.now_monster_group_tbl[ kaishin_cnt + cnt_max ] = KEY_DIR_16;
					kaishin_cnt += 1;
					break;
				}
			}
			//---------予定リスト作成終了---------
		}
		//リスト指定
		else if( tbl_idx >= 0 ) {
			// Copies the whole row. A row longer than now_monster_group_tbl would throw
			// IndexOutOfRangeException.
			int		tbl_len = monster_group_tbl[ tbl_idx ].Length;
			for( i = 0; i < tbl_len; i++ ) {
				app.now_monster_group_tbl[ i + cnt_max ] = monster_group_tbl[ tbl_idx ][ i ];
			}
		}
	}

	/*------------------------------------------------------------*/
	/*  召喚モンスター個体ステータス作成							*/
	/*------------------------------------------------------------*/
	private void shoukan_mon_set( GameLib app, int mon_no ) {
		//パックデータ読み込み
		string	fn = string.Format( "set1_{0:D3}", KEY_DIR_8 );
		// Loads the stat pack into the shared app.any_buff, overwriting whatever it held, with up
		// to 0x80000 bytes.
		int	data_len = file_read( fn, app.any_buff, 0x00 /*dst*/, 0x00080000 );

		int		org = 0;
		// The header is two little-endian 16-bit counts: bytes 0–1 and bytes 2–3, the latter being
		// the number of stats per monster.
		int		mon_max    =  ( app.any_buff[ org + 1 ] & 255 ) << 8 | ( app.any_buff[ org ] & 255 );
		int		stat_max   =  ( app.any_buff[ org + 3 ] & 255 ) << 8 | ( app.any_buff[ org + 2 ] & 255 );

		int[]	wk_tbl = new int[ stat_max ];

		int		cnt = mon_no;
		int		j = 0, i = 0;

		for( j = 0; j <= 5; j++ ) {
			// Columns 0 to 5 are copied from monster_dat_tbl2. Column 3 is the level that the
			// scaling below reads.
			app.monster_dat_tbl_uni[ j ] = monster_dat_tbl2[ cnt ][ j ];
		}

		//ステータス
		for( j = 0; j < stat_max; j++ ) {

			//原種モンスターの場合は+1
			if( app.scr_flg[ 140 ] == 2 && cnt >= 200 ) {
				// Each stat is a 4-byte value after the 4-byte header. For cnt 3, stat_max 10 and
				// j 2: 4 + (32 << 2) = 132. When scr_flg[140] is 2, monsters 200 and above read
				// the record 100 further on.
				org = 4 + ( ( ( cnt + 100 ) * stat_max + j ) << 2 );
			}
			else {
				org = 4 + ( ( cnt * stat_max + j ) << 2 );
			}
			// Assembles a little-endian signed 32-bit value from the four bytes.
			wk_tbl[ j ] = ( ( app.any_buff[ org + 3 ] & 255 ) << 24 ) | ( ( app.any_buff[ org + 2 ] & 255 ) << 16 ) | ( ( app.any_buff[ org + 1 ] & 255 ) << 8 ) | ( app.any_buff[ org ] & 255 );

			//レベルに対応したレベルインデックス取得
			int		level_idx_tmp, level_idx_sub;
			// The level index is level - 1, capped at 98. Any excess is kept in level_idx_sub. For
			// example, level 105 gives index 104, which becomes 98 with 6 left over.
			level_idx_sub = level_idx_tmp = app.monster_dat_tbl_uni[ 3 ] - 1;

			//最大レベル補正
			if( level_idx_tmp >= 98 ) {
				level_idx_tmp = 98;
			}
			level_idx_sub -= level_idx_tmp;
			
			i = 6 + j;
			// These slots take the raw pack value unscaled: slot KEY_DIR_SC_DN, every slot at or
			// above KEY_DIR_2, and slot 9 when its raw value is -1.
			if( i == KEY_DIR_SC_DN || i >= KEY_DIR_2 || i == 9 && wk_tbl[ j ] == -1 ) {
				app.monster_dat_tbl_uni[ i ] = wk_tbl[ j ];
			}
			else {
				i = j;
				// monster_stat_tbl has no column for slot KEY_DIR_SC_DN, so stats past it use the
				// previous column index.
				if( 6 + j >= KEY_DIR_SC_DN ) {
					i -= 1;
				}
				// The table entry acts as a percentage, and the +50 rounds to nearest. For
				// example, 120 × 50 + 50 = 6050, and 6050 / 100 gives 60.
				wk_tbl[ j ] = (short)monster_stat_tbl[ level_idx_tmp ][ i ] * wk_tbl[ j ] + 50;
				
				app.monster_dat_tbl_uni[ 6 + j ] = wk_tbl[ j ] / 100;

				//ステータスが0以下になった場合は1をセット
				if( app.monster_dat_tbl_uni[ 6 + j ] <= 0 ) {
					app.monster_dat_tbl_uni[ 6 + j ] = 1;
				}
				//最大レベルを超えた分を補正値として加算
				if( level_idx_sub > 0 && 6 + j != KEY_DIR_SC_UP ) {
					// Each level beyond the cap adds 2, except on slot KEY_DIR_SC_UP. In the level
					// 105 example, 6 excess levels add 12.
					app.monster_dat_tbl_uni[ 6 + j ] += level_idx_sub * 2;
				}
			}
		}
	}
	
	
	/*------------------------------------------------------------*/
	/*  モンスターデータ読み込み									*/
	/*------------------------------------------------------------*/
	private void monster_data_all_read( GameLib app ) {
		// Cleared first so that a failed or empty read leaves null, and monster_set then does
		// nothing.
		app.monster_all_data	= null;

		//パックデータ読み込み
		string	fn = string.Format( "set1_{0:D3}", KEY_DIR_8 );
		int data_len = file_read( fn, app.any_buff, 0x00 /*dst*/, 0x00080000 );
		if( data_len > 0 ) {
			int		org = 0;
			int		mon_max  = ( app.any_buff[ org + 1 ] & 255 ) << 8 | ( app.any_buff[ org ] & 255 );
			int		stat_max = ( app.any_buff[ org + 3 ] & 255 ) << 8 | ( app.any_buff[ org + 2 ] & 255 );

			// Copies only the bytes actually read, so monster_all_data keeps the pack after
			// any_buff is reused elsewhere.
			app.monster_all_data = new byte[ data_len ];
			Buffer.BlockCopy( app.any_buff, 0, app.monster_all_data, 0, data_len );
		}
	}

	/*------------------------------------------------------------*/
	/*  出現モンスターステータス作成								*/
	/*------------------------------------------------------------*/
	private void monster_set( GameLib app, int tbl_idx ) {

		// Does nothing when the pack was never cached, so monster_data_all_read must run before
		// this.
		if( app.monster_all_data != null ) {
			int		uv;
			int		mst_no;
			int		i, j;
			int		address;
			int		level_idx, lv_nokori, uaa, uab;

			int		mon_max    = ( app.monster_all_data[ 1 ] & 255 ) << 8 | ( app.monster_all_data[ 0 ] & 255 );
			int		stat_max   = ( app.monster_all_data[ 3 ] & 255 ) << 8 | ( app.monster_all_data[ 2 ] & 255 );

			int[]	wk_tbl = new int[ stat_max ];

			int		tbl_cnt;
			short[]	mon_tbl;
			int		sp_mode = 0;

			//図鑑表示以外の出現モンスター情報を作成する場合はtbl_idxをマイナスにして図鑑用の分岐を回避して下さい.
			if( tbl_idx != -1 && ( tbl_idx & 0x00008000 ) != 0 ) {
				// Bit 0x8000 selects bestiary mode for one monster, whose number is the low 15
				// bits. Stats go to zukan_monster_dat_tbl, and the level is used without
				// monster_lv_hosei.
				app.zukan_monster_group_tbl[ 0 ] = (short)( tbl_idx & 0x00007FFF );
				mon_tbl  = app.zukan_monster_group_tbl;
				tbl_cnt = 1;
				sp_mode = 1;
			}
			else if( tbl_idx == -1 ) {
				// -1 reuses whatever monster number is already in zukan_monster_group_tbl[0], and
				// its level goes through monster_lv_hosei.
				mon_tbl  = app.zukan_monster_group_tbl;
				tbl_cnt = 1;
				sp_mode = 1;
			}
			else {
				// Battle mode reads all four slots filled by now_monster_set.
				mon_tbl  = app.now_monster_group_tbl;
				tbl_cnt = 4;
			}

			i = 0;
			for( j = 0; j < tbl_cnt; j++ ) {
				mst_no = mon_tbl[ j ];
				// Negative slots are skipped and i advances only for filled ones, so enemies are
				// packed into monster_dat_tbl and btl_emy_lv from index 0 even when there are
				// gaps.
				if( mst_no >= 0 ) {
					int[]	ptr;
					if( sp_mode != 0 || tbl_idx == -1 ) {
						ptr = app.zukan_monster_dat_tbl;
					}
					else {
						ptr = app.monster_dat_tbl[ i ];
					}

					//名前、HP、MP、レベルをセット
					for( uv = 0; uv <= 5; uv++ ) {
						ptr[ uv ] = monster_dat_tbl2[ mst_no ][ uv ];

						//独自設定がある場合はそちらを使用
						if( uv == 5 ) {
							// A monster_life_tbl entry whose low 16 bits are all set means there
							// is no override, and column 5 keeps its monster_dat_tbl2 value.
							if( ( monster_life_tbl[ mst_no ] & 0x0000FFFF ) != 0x0000FFFF ) {
								ptr[ uv ] = monster_life_tbl[ mst_no ];
							}
						}
					}
					
					//敵レベルをセット
					if( tbl_idx != -1 && ( tbl_idx & 0x00008000 ) != 0 ) {
						// btl_emy_lv[i] is written in bestiary modes too, and there i is 0.
						app.btl_emy_lv[ i ] = monster_dat_tbl2[ mst_no ][ 3 ];
					}
					else {
						app.btl_emy_lv[ i ] = (short)monster_lv_hosei( app, monster_dat_tbl2[ mst_no ][ 3 ] );
					}

					//戦闘力をセット
					for( uv = 0; uv < stat_max; uv++ ) {
						//原種モンスターの場合は+1
						if( app.scr_flg[ 140 ] == 2 && mst_no >= 200 ) {
							// Uses the same record layout and scr_flg[140] offset as
							// shoukan_mon_set, but reads from the cached monster_all_data.
							address = 4 + ( uv + ( mst_no + 100 ) * stat_max ) * 4;
						}
						else {
							address = 4 + ( uv + mst_no * stat_max ) * 4;
						}

						wk_tbl[ uv ] = ( ( app.monster_all_data[ address + 3 ] & 255 ) << 24 ) | ( ( app.monster_all_data[ address + 2 ] & 255 ) << 16 ) | ( ( app.monster_all_data[ address + 1 ] & 255 ) << 8 ) | ( app.monster_all_data[ address ] & 255 );

						//レベルに対応したレベルインデックス取得
						if( tbl_idx != -1 && ( tbl_idx & 0x00008000 ) != 0 ) {
							lv_nokori = level_idx = ptr[ 3 ] - 1;
						}
						else {
							lv_nokori = level_idx = monster_lv_hosei( app, ptr[ 3 ] ) - 1;
						}

						//最大レベル補正
						if( level_idx > 98 ) {
							level_idx = 98;
						}
						lv_nokori -= level_idx;

						uab = 6 + uv;
						if( uab == KEY_DIR_SC_DN || uab >= KEY_DIR_2 || uab == 9 && wk_tbl[ uv ] == -1 ) {
							ptr[ uab ] = wk_tbl[ uv ];
						}
						else {
							uaa = uv;
							if( uab >= KEY_DIR_SC_DN ) {
								uaa -= 1;
							}
							// Same rounding and column shift as in shoukan_mon_set, and a result
							// of 0 or below is raised to 1.
							wk_tbl[ uv ] = monster_stat_tbl[ level_idx ][ uaa ] * wk_tbl[ uv ] + 50;
							
							ptr[ uab ] = wk_tbl[ uv ] / 100;

							//ステータスが0以下になった場合は1をセット
							if( ptr[ uab ] <= 0 ) {
								ptr[ uab ] = 1;
							}
							//最大レベルを超えた分を補正値として加算
							if( lv_nokori > 0 && uab != KEY_DIR_SC_UP ) {
								ptr[ uab ] += lv_nokori * 2;
							}
						}
					}

					i += 1;
				}
			}
		}
	}

	/*------------------------------------------------------------*/
	/*  戦闘メッセージをセット									*/
	/*------------------------------------------------------------*/
	private void btl_msg_set( GameLib app, int sp_idx, int time ) {
		// The table has one entry, so only sp_idx 0 is valid.
		string[] wk_str = new string[]{
			"会　心"
		};

		btl_msg_log_set( app, "", wk_str[ sp_idx ], time );
	}

	/*------------------------------------------------------------*/
	/*  ミラーアーマー・身代わりの判定								*/
	/*------------------------------------------------------------*/
	private int reflect_chk( GameLib app, int idx ) {
		// Returns 0 for skills excluded from reflection: command 2 with column 8 equal to
		// KEY_DIR_27 or 135, and any skill index from 87 to 150. Otherwise it returns 1 only when
		// the target has flag 0x2000 and the command is 2.
		int		mir_type = 0;

		//反射させない特技の判定
		if((app.btl_com_dat == 2 && ( skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_27 || skill_data_tbl[app.skillIdxSta][8] == 135)) ||
		   (app.skillIdxSta >= 87 && app.skillIdxSta < 151)) {
			return mir_type;
		}

		//身代わり判定
		if( ( app.btl_chr_flg[ idx ] & 0x00002000 ) != 0 ) {
			mir_type = 1;

			if( app.btl_com_dat != 2 ) {
				mir_type = 0;
			}
		}
		return mir_type;
	}

	
	/*------------------------------------------------------------*/
	/*  敵描画処理												*/
	/*------------------------------------------------------------*/
	private void emy_draw_ptn_sub( GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg ) {

		int	col, up, uv, gaku, uaa, uab, uac, uad, uae, ft_bak;
		int	hosei = 1;

		hosei += app.emy_draw_add_cnt;
		ft_bak = flg;
		float	kageofs = fuyuu_pos_ofs[ app.sysTim % KEY_DIR_6 ];
		col    = emy_draw_rate_get( app, idx );
		int		falg   = 0;
		gaku   = falg;
		int		val;
		int		flg_  = falg;
		val    = falg;
		flg = ft_bak;

		//フワフワ指定
		if( flg == 0 && ( app.btl_chr_flg2[ idx ] & SYS_KEY_BUTTON_MOVE_END ) != 0 ) {
			flg = 1;
		}

		//敵オブジェクトの描画とアニメーション
		if( GSYS.cobj_data_obj[ 9 + idx - app.btl_ply_max ] != null ) {
			// Enemy objects start at slot 9. With btl_ply_max 4, idx 5 is enemy 1, which uses
			// object 10.
			g3d_req( GSYS.cobj_data_obj[ 9 + idx - app.btl_ply_max ] );

			// Animation is skipped only when the monster flag bit is set, the enemy number is 999
			// or more, and btl_chr_agl is 0.
			if( ( app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_7 ] & SYS_KEY_BUTTON_ON ) == 0 || app.btl_emy_no[ idx - app.btl_ply_max ] < 999 || app.btl_chr_agl[ idx ] != 0 ) {
				btl_emy_ani_ctrl( app, idx - app.btl_ply_max, -1 );			
			}

		}

		flg = ft_bak;

		// trans_mode is reset to 0 after each enemy is drawn.
		app.trans_mode = 0;
	}
	
	
	private int emy_draw_rate_get( GameLib app, int idx ) {
		int		tmp = 100;

		// The rate is a constant 100 for every enemy.
		return tmp;
	}
	
	
	private string emy_name_get( GameLib app, int idx ) {
		// Mode 1 lets emy_name_get_sub append the level text.
		return emy_name_get_sub( app, idx, 1 );
	}
	
	
	
	/*------------------------------------------------------------*/
	/*  敵名文字列セット											*/
	/*------------------------------------------------------------*/
	private string emy_name_get_sub( GameLib app, int idx, int mode ) {

		string	text = "";

		// Player indices fall through and return an empty string.
		if( idx >= app.btl_ply_max ) {

			//箱ならば箱の名前を表示
			if( app.btl_emy_no[ idx - app.btl_ply_max ] >= 999
				&& app.btl_emy_no[ idx - app.btl_ply_max ] < 1005
				&& app.btl_chr_agl[ idx ] == 0 ) {
					// Enemy numbers 999 to 1004 with btl_chr_agl 0 use hako_name_tbl entries 0 to
					// 5.
					text +=  hako_name_tbl[ app.btl_emy_no[ idx - app.btl_ply_max ] - 999 ];
			}
			else {
				text += app.btl_mon_name[ idx - app.btl_ply_max ];
			}

			//敵レベルを表示
			if( mode != 0 ) {
				// The level suffix appears only when scr_hensu[317] is 999 and the enemy number is
				// not 999, and it shows btl_toppa_klv + 1.
				if( app.scr_hensu[ 317 ] == 999 || app.scr_hensu[ 317 ] == 999 || app.scr_hensu[ 317 ] == 999 || app.scr_hensu[ 317 ] == 999 ) {
					if( app.btl_emy_no[ idx - app.btl_ply_max ] != 999 && app.btl_emy_no[ idx - app.btl_ply_max ] != 999 && app.btl_emy_no[ idx - app.btl_ply_max ] != 999 && app.btl_emy_no[ idx - app.btl_ply_max ] != 999  ) {
						text += "ＬＶ" + get_str_large_num( app, (int)( app.btl_toppa_klv + 1 ), 1 );
					}
				}
			}
		}
		return text;
	}



	
	/*------------------------------------------------------------*/
	/*  攻撃の乱数取得												*/
	/*------------------------------------------------------------*/
	private int datk_rand_get( GameLib app, int idx ) {
		// Returns 100 when equipment effect 72 is present, otherwise 0.
		int		dbg_v = 0;
		if( soubi_kouka_chk( app, idx, 72 ) != 0 ) {
			dbg_v = 100;
		}
		return dbg_v;
	}
	
	/*------------------------------------------------------------*/
	/*  攻撃チェック												*/
	/*------------------------------------------------------------*/
	private int btl_atk_chk( GameLib app, int tag ) {
		int		db = 0;

		//攻撃範囲変更装備かチェック
		int		chk_b = atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[ 0 ], -1 );
		//プレイヤーのみ判定
		if( app.btl_com_dat != 1 ) {
			chk_b = 0;
		}


		//攻撃不可の状態でなければ攻撃可
		if( ( app.btl_chr_flg[ tag ] & 0x010A0000 ) == 0 ) {
			// The attack is allowed when none of the bits in 0x010A0000 are set on the target.
			db = 1;
		}
		return db;
	}
	
	/*------------------------------------------------------------*/
	/*  アイテムウインドウの行数を計算							*/
	/*------------------------------------------------------------*/
	private int get_item_draw_height( GameLib app ) {
		int		cnt = 0;
		
		// The inner loop has no body, so j always ends at -1 and each item adds one row, plus one
		// more row when any item exists. For example, 3 items give 4.
		for( int i = 0; i < app.get_item_cnt; i++ ) {
			int	j = i - 1;
			for( ; j >= 0 ; j-- ) {
			}
			if( j < 0 ) {
				cnt += 1;
			}
		}
		if( app.get_item_cnt > 0 ) {
			cnt += 1;
		}
		
		return cnt;
	}
	
	/*------------------------------------------------------------*/
	/*  混乱時のターゲット変更処理								*/
	/*------------------------------------------------------------*/
	private int konran_skl_tag_chk( GameLib app, int idx, int tag, int skl_idx ) {
		int		flg;
		int		m;
		int		r_tmp;

		//自分自身が対象の特技判定
		if( app.btl_com_dat == 2 || app.btl_com_dat == 9 ) {
			// For commands 2 and 9, a skill whose column 11 is -2 always keeps the caster as its
			// own target.
			if( skill_data_tbl[ skl_idx ][ 11 ] == -2 ) {
				return idx;
			}
		} 
		//20%でターゲット変更なし
		if( srnd( app ) % 100 < KEY_DIR_6 ) {
			// KEY_DIR_6 percent of the time the target stays unchanged.
			return tag;
		}
		flg = 0;
		if( srnd( app ) % 100 < KEY_DIR_ANA_ALL ) {
			flg = 1;
		}
		//ターゲット変更の判定
		if( tag_emy_chr_chg_chk( app ) == 0 ) {
			return tag;
		}
		//同じ陣営からランダムに選び直す
		if( tag >= app.btl_ply_max ) {
			// The new target is drawn from the original target's side. Enemies span btl_ply_max to
			// btl_ply_max + btl_emy_max - 1, and the draw is then passed through target_reset.
			r_tmp = srnd( app ) % app.btl_emy_max + app.btl_ply_max;
			tag = target_reset( app, r_tmp, 1 );
		}
		else {
			r_tmp = srnd( app ) % app.btl_ply_max;
			tag = target_reset( app, r_tmp, 1 );
		}
		return tag;
	}
	
	/*------------------------------------------------------------*/
	/*  盗み決定													*/
	/*------------------------------------------------------------*/
	private void skill_steal_set( GameLib app, int idx, int mode ) {
		int		lv_tmp_max = 80;
		int		r_tmp, i, cnt;
		int		lv_tmp2_max = 95;
		int		item_idx = 0;
		bool	f_50 = false;
		bool	f_100 = false;

		// Skill column 12 equal to 4 makes three attempts at 100 percent, and column 13 equal to
		// 99 raises the success chance to 100.
		cnt = 1;
		if( skill_data_tbl[ app.skillIdxSta ][ 13 ] == 99 ) {
			lv_tmp_max = 100;
		}
		//ごっそり
		if( skill_data_tbl[ app.skillIdxSta ][ 12 ] == 4 ) {
			cnt = 3;
			lv_tmp_max = 100;
		}
		for( i = 0; i < cnt; i++ ) {
		// Each attempt writes one message slot, and attempts stop writing once steal_msg_idx
		// reaches KEY_DIR_2.
		if( app.steal_msg_idx < KEY_DIR_2 ) {
			if( idx >= app.btl_ply_max ) {
				//3つ目の盗めるアイテムが無い場合はフラグをリセット
				if( app.monster_dat_tbl[ idx - app.btl_ply_max ][ 18 ] == -1 ) {
					// A missing third item clears its taken flag, so the any-left check below
					// treats that slot as still open.
					app.steal_end_chk[ idx - app.btl_ply_max ][ 2 ] = false;
				}
				if( !app.steal_end_chk[ idx - app.btl_ply_max ][ 0 ] || !app.steal_end_chk[ idx - app.btl_ply_max ][ 1 ] || !app.steal_end_chk[ idx - app.btl_ply_max ][ 2 ] ) {

					//特技による確率変更
					if( skill_data_tbl[ app.skillIdxSta ][ 12 ] == 2 ) {
						lv_tmp2_max = 91;
					}

					// This roll decides whether anything is taken. r_tmp then picks among item
					// columns 16, 17 and 18 of monster_dat_tbl.
					if( srnd( app ) % 100 < lv_tmp_max ) {
						r_tmp = srnd( app ) % 100;
						//特技による確率補正
						if( skill_data_tbl[ app.skillIdxSta ][ 11 ] == 1 ) {
							if( srnd( app ) % 100 < KEY_DIR_11 ) {
								f_50 = true;
							}
						}
						else if( skill_data_tbl[ app.skillIdxSta ][ 11 ] == 2 ) {
							if( srnd( app ) % 100 < KEY_DIR_1 ) {
								f_100 = true;
							}
							else if( srnd( app ) % 100 < KEY_DIR_11 ) {
								f_50 = true;
							}
						}
						if( skill_data_tbl[ app.skillIdxSta ][ 12 ] == 3 ) {
							if( srnd( app ) % 100 < skill_data_tbl[ app.skillIdxSta ][ 13 ] ) {
								f_50 = true;
							}
						}
						//ごっそり
						if( skill_data_tbl[ app.skillIdxSta ][ 12 ] == 4 ) {
							// The three-attempt skill forces the order: attempt 0 sets r_tmp to 0
							// for column 16, attempt 1 takes column 17, and attempt 2 takes column
							// 18.
							f_50 = f_100 = false;
							if( i == 0 ) {
								r_tmp = 0;
							}
							else if( i == 1 ) {
								f_50 = true;
							}
							else if( i == 2 ) {
								f_100 = true;
							}
						}

						app.steal_item_no[ app.steal_msg_idx ] = -1;
						// Column 16 is tried when r_tmp is below 80, or always when column 12 is
						// 0, provided no f_50 or f_100 is set.
						if( r_tmp < 80 || skill_data_tbl[ app.skillIdxSta ][ 12 ] == 0 ) {
							if( ( skill_data_tbl[ app.skillIdxSta ][ 12 ] < 2 || skill_data_tbl[ app.skillIdxSta ][ 12 ] == 4 ) && !f_50 && !f_100 ) {
								if( !app.steal_end_chk[ idx - app.btl_ply_max ][ 0 ] && app.monster_dat_tbl[ idx - app.btl_ply_max ][ 16 ] != -1 ) {
									app.steal_item_no[ app.steal_msg_idx ] = (short)app.monster_dat_tbl[ idx - app.btl_ply_max ][ 16 ];
									app.steal_end_chk[ idx - app.btl_ply_max ][ 0 ] = true;
									item_idx = 0;
									efe_pos_set( app, idx, 0 );
									effect_request2( drop_item_efe_no_get( app, app.monster_dat_tbl[ idx - app.btl_ply_max ][ 16 ], 0 ), app.efe_pos[ 0 ], app.efe_pos[ 1 ], app.efe_pos[ 2 ], idx + 1, 0, btl_efe_size_get( app, idx ), tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx ) );
								}
								// Jumps past the other columns even when column 16 is empty or
								// already taken, so a failed pick here yields no item.
								goto E_STL;
							}
						}
						// Column 17 is tried when r_tmp is below lv_tmp2_max (95, or 91 when
						// column 12 is 2) or when f_50 is set, unless f_100 is set.
						if( r_tmp < lv_tmp2_max || f_50 ) {
							if( !f_100 ) {
								if( !app.steal_end_chk[ idx - app.btl_ply_max ][ 1 ] && app.monster_dat_tbl[ idx - app.btl_ply_max ][ 17 ] != -1 ) {
									app.steal_item_no[ app.steal_msg_idx ] = (short)app.monster_dat_tbl[ idx - app.btl_ply_max ][ 17 ];
									app.steal_end_chk[ idx - app.btl_ply_max ][ 1 ] = true;
									item_idx = 1;
									efe_pos_set( app, idx, 0 );
									effect_request2( drop_item_efe_no_get( app, app.monster_dat_tbl[ idx - app.btl_ply_max ][ 17 ], 1 ), app.efe_pos[ 0 ], app.efe_pos[ 1 ], app.efe_pos[ 2 ], idx + 1, 0 + i * 5, btl_efe_size_get( app, idx ), tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx ) );
								}
								goto E_STL;
							}
						}
						// Column 18 is reached only by the remaining rolls or by f_100, and it is
						// never reached when column 12 is 3.
						if( skill_data_tbl[ app.skillIdxSta ][ 12 ] != 3 && !app.steal_end_chk[ idx - app.btl_ply_max ][ 2 ] && app.monster_dat_tbl[ idx - app.btl_ply_max ][ 18 ] != -1 ) {
							app.steal_item_no[ app.steal_msg_idx ] = (short)app.monster_dat_tbl[ idx - app.btl_ply_max ][ 18 ];
							app.steal_end_chk[ idx - app.btl_ply_max ][ 2 ] = true;
							item_idx = 2;
							efe_pos_set( app, idx, 0 );
							effect_request2( drop_item_efe_no_get( app, app.monster_dat_tbl[ idx - app.btl_ply_max ][ 18 ], 2 ), app.efe_pos[ 0 ], app.efe_pos[ 1 ], app.efe_pos[ 2 ], idx + 1, 0 + i * 5, btl_efe_size_get( app, idx ), tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx ) );
						}

					E_STL:;
						//盗み成功
						if( app.steal_item_no[ app.steal_msg_idx ] != -1 ) {
							//武器、防具は別配列へ
							if( app.steal_item_no[ app.steal_msg_idx ] >= 100 && app.steal_item_no[ app.steal_msg_idx ] < 260 ) {
								//持ち数チェック
								if( get_have_wep_num( app ) < get_now_wep_have_max( app ) ) {
									// Item numbers 100 to 259 go through btl_wep_get as equipment,
									// but only while the equipment count is below the carry limit.
									app.steal_wep_set_idx[ app.steal_msg_idx ] = (short)btl_wep_get( app, app.steal_item_no[ app.steal_msg_idx ], app.btl_emy_lv[ idx - app.btl_ply_max ], item_idx );
									app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}を盗んだ", get_have_wep_name_code( app, app.steal_wep_set_idx[app.steal_msg_idx], 0 ) );

									Update_Counter(app, 1073, 1); //モンスター盗難数
								}
								else {
									app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}を盗んだが持ちきれない", item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ] );
								}
							}
							//道具
							else {
								//持てるか
								if( get_have_item_num( app, app.steal_item_no[ app.steal_msg_idx ], 0, 0 ) < 99 ) {
									// Other items are added only while fewer than 99 are held.
									// Skill column 8 equal to 204 uses the dropped wording instead
									// of stolen.
									item_chk( app, app.steal_item_no[ app.steal_msg_idx ], 1 );
									if( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
										app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}を落とした", item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ] );
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}を盗んだ", item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ] );
									}
									
								} 
								else {
									if( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
										app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}を落としたが持ちきれない", item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ] );
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}を盗んだが持ちきれない", item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ] );
									}
								}
							}
						}
						else {
							// No item was taken. The message tells apart an enemy that has items
							// left from one whose three columns are all -1.
							if( skill_data_tbl[ app.skillIdxSta ][ 12 ] != 4 ) {
								if( app.monster_dat_tbl[ idx - app.btl_ply_max ][ 16 ] != -1 || app.monster_dat_tbl[ idx - app.btl_ply_max ][ 17 ] != -1 || app.monster_dat_tbl[ idx - app.btl_ply_max ][ 18 ] != -1 ) {
									if( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
										app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}は落とさなかった", emy_name_get( app, idx ) );
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}から盗めなかった", emy_name_get( app, idx ) );
									}
								}
								else {
									if( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
										app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}は落とす物がない", emy_name_get( app, idx ) );
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}は盗める物がない", emy_name_get( app, idx ) );
									}
								}
							}
							else {
								app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}はこれ以上盗める物がない", emy_name_get( app, idx ) );
							}
						}
					}
					else {
						//全部アイテムが無い場合
						if( app.monster_dat_tbl[ idx - app.btl_ply_max ][ 16 ] == -1 && app.monster_dat_tbl[ idx - app.btl_ply_max ][ 17 ] == -1 && app.monster_dat_tbl[ idx - app.btl_ply_max ][ 18 ] == -1 ) {
							// All three flags are set, so later attempts go straight to the
							// nothing-to-steal message.
							app.steal_end_chk[ idx - app.btl_ply_max ][ 0 ] = true;
							app.steal_end_chk[ idx - app.btl_ply_max ][ 1 ] = true;
							app.steal_end_chk[ idx - app.btl_ply_max ][ 2 ] = true;
							if( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
								app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}は落とす物がない", emy_name_get( app, idx ) );
							}
							else {
								app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}は盗める物がない", emy_name_get( app, idx ) );
							}
						}
						else {
							if( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
								app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}は落とさなかった", emy_name_get( app, idx ) );
							}
							else {
								app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}から盗めなかった", emy_name_get( app, idx ) );
							}
						}
					}
				}
				else {
					if( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
						app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}は落とす物がない", emy_name_get( app, idx ) );
					}
					else {
						app.steal_msg[ app.steal_msg_idx ] = string.Format( "{0}は盗める物がない", emy_name_get( app, idx ) );
					}
				}
			}
			else {
				// Targeting a party member gives a fixed message and takes nothing.
				app.steal_msg[ app.steal_msg_idx ] = "仲間から盗むなんてとんでもない！";
			}
			// Each attempt takes a message slot, including failures.
			app.steal_msg_idx += 1;
		}
		}
	}

	/*------------------------------------------------------------*/
	/*  全体攻撃会心、当たりフラグリセット						*/
	/*------------------------------------------------------------*/
	private void nor_atk_flg_reset( GameLib app ) {
		// 12 slots cover every combined character index, and nor_atk_tag_set writes hit flags by
		// target index.
		for( int i = 0; i < 12; i++ ) {
			app.nor_atk_hit_flg[ i ] = false;
			app.nor_atk_cri_flg[ i ] = false;
		}
	}
	
	/*------------------------------------------------------------*/
	/*  通常攻撃ターゲット設定									*/
	/*------------------------------------------------------------*/
	private int nor_atk_tag_set( GameLib app, int act_chr_idx, int tag_idx ) {
		int		cnt, up, uv, uaa, uab;
		
		int		tag_idx_ket = tag_idx;
		// After the first entry, pairs from index 2 give an animation number and
		// btl_animation_req2's last argument: (10,10), (11,13), (12,18) and (0,30). Entry 1 is not
		// read.
		int[]	a_tb1 = new int[ 10 ]{ 13, 0, 10, 10, 11, 13, 12, 18, 0, 30 };

		btl_target_reset( app );
		
		//混乱時の処理
		if( ( app.btl_chr_stat[ act_chr_idx ] & 0x00002000 ) != 0 ) {
			// While confused, the target may be redirected before the range is set, and the
			// possibly changed tag_idx is returned.
			tag_idx = (short)konran_skl_tag_chk( app, act_chr_idx, tag_idx, 0 );
		}
		
		cnt = 0;
		
		// The first equipment mode that matches sets the range value passed to skl_target_set:
		// mode 1 gives 12, mode 0 gives 7, and mode 2 gives 10.
		if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[ 0 ], 1 ) != 0 ) {
			cnt = 12;
		}
		else if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[ 0 ], 0 ) != 0 ) {
			cnt = 7;
		}
		else if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[ 0 ], 2 ) != 0 ) {
			cnt = 10;
		}
		
		skl_target_set( app, tag_idx, cnt );


		//対象が単体の場合、移動座標を設定
		if( app.tag_set_idx_max != 1 ) {
			// The approach move is set only for a single enemy target hit by a player.
			// Multi-target attacks clear atk_btl_wait.
			app.atk_btl_wait = 0;
		}
		else if( app.btl_tag_set_tbl[ 0 ] >= app.btl_ply_max && act_chr_idx < app.btl_ply_max ) {
			// Both the enemy object and the actor's object, chosen by scr_hensu[269 + queue head],
			// must exist before positions are read.
			if( GSYS.cobj_data_obj[ 9 + app.btl_tag_set_tbl[ 0 ] - app.btl_ply_max ] != null && GSYS.cobj_data_obj[ app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] ] != null ) {
				Vector3		tag_pos;
				Vector3		act_pos;

				tag_pos = GSYS.cobj_data_obj[ 9 + app.btl_tag_set_tbl[ 0 ] - app.btl_ply_max ].transform.position;
				act_pos = GSYS.cobj_data_obj[ app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] ].transform.position;

				//プレイヤーなら
				if( app.btl_act_que_tbl[ 0 ] < app.btl_ply_max ) {
					// The target point is nudged: z is raised by 15 for a player, then x is pulled
					// back by 1 + width × 105 / 100 / 200. For example, width 200 gives 2.05.
					tag_pos.z += 15;
				}

				//ターゲットの幅に合わせて位置調整
				tag_pos.x -= 1f + app.btl_chr_width[ (int)app.btl_tag_set_tbl[ 0 ] ] * 105 / 100 / 200f;  
				//上方修正
				if( app.scr_hensu[ 317 ] == 999 ) {
					tag_pos.y += 2;
				}

				// Actors whose scr_hensu entry is 2 do not move. Otherwise two requests are
				// queued, to the target and then back to act_pos, with the return's last argument
				// at 18 in the full mode or 10 otherwise.
				if( app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] != 2 ) {
					if( !app.btl_auto_flg_chg_chk_flg && app.sys_save[ KEY_DIR_8 ] == 1 && !app.btl_auto_flg ) {
						btl_chr_trans_req_set( app, app.btl_act_que_tbl[ 0 ], tag_pos, 10, app.atk_btl_wait, 0 );
						btl_chr_trans_req_set( app, app.btl_act_que_tbl[ 0 ], act_pos, 10, app.atk_btl_wait, 18 );
					}
					else {
						btl_chr_trans_req_set( app, app.btl_act_que_tbl[ 0 ], tag_pos, 10, app.atk_btl_wait, 0 );
						btl_chr_trans_req_set( app, app.btl_act_que_tbl[ 0 ], act_pos, 10, app.atk_btl_wait, 10 );
					}
				}
			}
		}


		//アクション
		if( !app.btl_auto_flg_chg_chk_flg && app.sys_save[ KEY_DIR_8 ] == 1 && !app.btl_auto_flg ) {
			// Full mode plays the five-step sequence from a_tb1. The other mode plays a shorter
			// three-step one.
			for( up = 0; up < 5; up++ ) {
				if( up == 0 ) {
					btl_animation_req( app.scr_hensu[ 269 + act_chr_idx ], a_tb1[ up ], 0f, 0 );
				} else {
					btl_animation_req2( app, app.scr_hensu[ 269 + act_chr_idx ], a_tb1[ up * 2 ], 0f, 0, a_tb1[ up * 2 + 1 ] );
				}
			}
		}
		else {
			btl_animation_req( app.scr_hensu[ 269 + act_chr_idx ], 11, 0f, 0 );
			btl_animation_req2( app, app.scr_hensu[ 269 + act_chr_idx ], 12, 0f, 0, 3 );
			btl_animation_req2( app, app.scr_hensu[ 269 + act_chr_idx ], 0, 0f, 0, 10 );
		}

		//ターゲットごとの命中判定とエフェクト設定
		for( up = 0; up < app.tag_set_idx_max; up++ ) {
			// atk_hit_chk leaves its result in app.attack_hit_flg, which is copied per target.
			// Effects receive target index + 1, and the last argument is 0 or -7 depending on the
			// mode.
			if( app.btl_tag_set_tbl[ up ] != -1 ) {
				atk_hit_chk( app, act_chr_idx, app.btl_tag_set_tbl[ up ], 0 );
				app.nor_atk_hit_flg[ app.btl_tag_set_tbl[ up ] ] = app.attack_hit_flg;
				if( !app.btl_auto_flg_chg_chk_flg && app.sys_save[ KEY_DIR_8 ] == 1 && !app.btl_auto_flg ) {
					app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, act_chr_idx, app.btl_tag_set_tbl[ up ] + 1, 0 );
				}
				else {
					app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, act_chr_idx, app.btl_tag_set_tbl[ up ] + 1, -7 );
				}
				if( srnd( app ) % 100 < KEY_DIR_19 ) {
				}
			}
		}
		return tag_idx;

		}
	
	
	
	/*------------------------------------------------------------*/
	/*  待ち時間リセット											*/
	/*------------------------------------------------------------*/
	private void tag_req_wait_reset( GameLib app ) {
		// Clears the request wait time for all 12 character indices.
		for( int up = 0; up < 12; up++ ) {
			app.btl_req_wait_time[ up ] = 0;
		}
	}

}
