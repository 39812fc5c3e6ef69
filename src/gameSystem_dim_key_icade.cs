/*
 * Turns analog stick and pad buttons into bits on the shared GameLib joy words each frame, and
 * moves a cursor over a grid built from the on-screen buttons in sys_button_key. icade_key_ctrl
 * first has check_dim_key_get rebuild check_key_dim_tbl, then dim_key_move_ctrl reads input, moves
 * the cursor through dim_key_csr_move and, on a select, hit-tests the chosen button with
 * sys_key_chk. Pad assignments live in sys_save slots 102..108; icade_joy_data_work_set maps them
 * into icade_joy_data_idx and icade_joy_act_chk, which icade_joy_data_get reads to turn pad
 * buttons into joy bits or escape/menu flags. Requests made through sys_key_req_num_tag
 * (tag_typ_flg, dim_key_flg) last one frame, because dim_key_move_ctrl clears them at its end.
 */
using UnityEngine;

public partial class gameSystem {
	private void dim_key_move_ctrl(){
		int i;
		int j;
		int k=0;
		long l,l2 ;
		
		long w_joyp_trg;
		long l_joyp=0;
		long l_joyp_org=0;
		
		bool esc_flg=false;
		int w_check_esc=0;
		
		int im=0;
		
		bool w_on_slct=false;
		
		// Set to 2 when back or menu fires below; the decrement runs before the check at the
		// escape/menu step, so only the one following frame is blocked (2→1 blocked, then 1→0
		// allowed).
		if(menu_ok_wait>0){
			// キーで決定を行った場合２フレーム待たせる
			menu_ok_wait--;
		}
		
		
		if(sys_key_clr_time>0){
			sys_key_clr_time--;
		}
		
		l_code_escape_on=false;
		esc_flg=false;
		
		code_escape_on=false;
		code_menu_on=false;
		
		GameLib w_gl=gameLibWork;
		
		real_ana_key_old=real_ana_key;
		real_ana_key=0;
		
		// Snapshot of grid mode taken before dim_key_flg is cleared at the end of this method.
		i=dim_key_flg;
		trb_button_ret=0;
		map_trb_button_ret=0;
		icade_opt_chg_btn=-1;		// 全く非対応な物を決めたらそのボタンを選択
		icade_page_over=0;			// ページをまたいだ
		icade_joy_mem=0;			// 使用中のアサインマスク
		
		
		if(w_gl.kakin_save_flg!=0){
			w_check_esc=1;
		}
		
		
		int w_x=0,w_y=0,w3_x=0,w3_y=0;
		float l_fwork1=0 ,l_fwork2=0;
		// l_fwork1 and l_fwork2 were just set to 0, so only w_check_esc decides whether the stick
		// is read.
		if(w_check_esc==0
		   && l_fwork1==0
		   && l_fwork2==0){
			// 移動キーの情報
			l_fwork1=get_ana_key_x() * 1000;
			// Both axes are scaled by 1000 and truncated, and under 100 on both axes counts as no
			// input. Example: 0.05 and 0.08 become 50 and 80, so both are zeroed.
			l_fwork2=get_ana_key_y() * 1000;

			if(not_game_pad_time>0){
				l_fwork1=0;
				l_fwork2=0;
			}
			w3_x=w_x =(int)l_fwork1;
			w3_y=w_y =(int)l_fwork2;
			if(w_x<0){
				w_x*=-1;
			}
			if(w_y<0){
				w_y*=-1;
			}
			if(w_x<100 && w_y<100){
				l_fwork1=l_fwork2=0;
			}
		}

		if(l_fwork1!=0 || l_fwork2!=0){
			if (w_x>=100 || w_y>=100){
				int l_wy ;
				// (v+1000)/10 moves the ±1000 range onto 0..200 with the rest point at (100,100).
				// The result is then mirrored, offset by SYS_KEY_BUTTON_OFF and wrapped into
				// 0..4095.
				l_wy = search_deg4096(100 ,100 ,(w3_x+1000)/10 ,(w3_y+1000)/10);
				
				l_wy= 4096 - l_wy;
				l_wy+=SYS_KEY_BUTTON_OFF;
				
				// Sectors alternate 607 and 417 wide, and four pairs sum to 4096. The 417 sectors
				// set two bits at once (72=64|8, 136=128|8, 129=128|1, 65=64|1). Example: 700 lies
				// in 607..1023, so bits 72.
				int l_x1=417;
				int l_x2=607;
				while(l_wy< 0){
					l_wy += 4096;
				}
				while(l_wy>= 4096){
					l_wy -= 4096;
				}
				if (l_wy< l_x2){
					real_ana_key|=64L;
				}else if(l_wy< l_x2+l_x1){
					real_ana_key|=72L;
				}else if(l_wy< l_x2+l_x1+l_x2){
					real_ana_key|=8L;
				}else if(l_wy< l_x2+l_x1+l_x2+l_x1){
					real_ana_key|=136L;
				}else if(l_wy< l_x2+l_x1+l_x2+l_x1+l_x2){
					real_ana_key|=128L;
				}else if(l_wy< l_x2+l_x1+l_x2+l_x1+l_x2+l_x1){
					real_ana_key|=129L;
				}else if(l_wy< l_x2+l_x1+l_x2+l_x1+l_x2+l_x1+l_x2){
					real_ana_key|=1L;
				}else{
					real_ana_key|=65L;
				}
				
				// A deflected stick overrides the buttons, which are not read this frame.
				im=1;
			}
		} 
		if(im==0){
			// Buttons 0..3 set the same single bits as the straight sectors. Button 4 only sets
			// w_on_slct, which drives the select counter at the end.
			if(Input_GetButton(0) || Input_GetButtonDown(0)){
				real_ana_key|=1L;
			}
			if(Input_GetButton(1) || Input_GetButtonDown(1)){
				real_ana_key|=8L;
			}
			if(Input_GetButton(2) || Input_GetButtonDown(2)){
				real_ana_key|=64L;
			}
			if(Input_GetButton(3) || Input_GetButtonDown(3)){
				real_ana_key|=128L;
			}
			if(Input_GetButton(4)){
				w_on_slct=true;
			}
		}
		// Bits new this frame. Example: old 8 and new 72 give 64.
		real_ana_key_trg=real_ana_key & ~real_ana_key_old ;
		
		chk_real_ana_key_trg=real_ana_key_trg;
		chk_real_ana_key=real_ana_key;
		chk_real_ana_key_old=real_ana_key_old;
		
		// ボタンオート用処理
		// オートバックボタン受付カウンタの減算
		if(battle_auto_wait>0){
			battle_auto_wait--;
		}
		// オートボタン受付カウンタの減算
		if(battle_auto_trg>0){
			battle_auto_trg--;
		}
		// セミオートボタン受付カウンタの減算
		if(battle_semi_auto_trg>0){
			battle_semi_auto_trg--;
		}
		// スペシャルボタン受付カウンタの減算
		if(battle_waza_trg>0){
			battle_waza_trg--;
		}
		// オート・セミオート終了ボタン受付カウンタの減算
		if(battle_auto_cancel>0){
			battle_auto_cancel--;
		}
		
		// T5848 ExtensionをiCade対応する(Logic)　-----
		if((tag_typ_flg & 4096 )!=0
		   && sys_key_flg==1 && icade_btn_num>=4
		   ){
			// -1 marks an empty grid cell.
			j=check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
			if(j!=-1){
				int l_n=(int)sys_button_key[j,KEY_DIR_SC_DN];
				if(l_n==KEY_DIR_SC_UP){
					int l_n2=(int)sys_button_key[j,KEY_DIR_SC_UP];
					icade_opt_chg_num=l_n2;
					icade_opt_chg_btn=icade_btn_num;
					sys_key_flg=0;
				}
			}
		}
		
		if(sys_menu_csr_select==1){
			// 決定
			sys_key_clr_time=2;			// 一瞬だけ決定ボタンを受け付けないようにする
			sys_key_flg=0;
			sys_menu_csr_select=2;
			if(i!=0){
				j=check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
				if(j!=-1){
					sys_menu_csr_select_idx=j;
					sys_key_chk((int)sys_button_key[j,0],(int)sys_button_key[j,1],1);
				}
			}else{
				l2= icade_joy_data_get( icade_btn_num);
				// The bits reach the triggers only while icade_btn_on_cnt is positive, but they
				// are always recorded in icade_joy_mem.
				if(icade_btn_on_cnt>0){
					gameLibWork.joyTrg|=l2;
					gameLibWork.joyNowTrg|=l2;		// T5963 ExtensionをiCade対応する(機能拡張JOYPAD)　-----
				}
				icade_joy_mem|=l2;
			}
			sys_menu_csr_add_x=sys_menu_csr_add_y=0;
		}else if(sys_menu_csr_select<0){
			// キャンセル
			sys_key_flg=0;
			sys_menu_csr_select=0;
			if(i!=0){
				// With action 2, sys_key_chk reshapes the hit rectangles, and the matched buttons
				// change no joy state.
				sys_key_chk((int)sys_button_key[sys_menu_csr_select_idx,0],(int)sys_button_key[sys_menu_csr_select_idx,1],2);
			}
			sys_menu_csr_add_x=sys_menu_csr_add_y=0;
		}
		
		reset_gpad_key=0;
		
		old_gpad_key=new_gpad_key;
		
		ios_save_scut_flg=0;
		ios_btag_scut_flg=0;
		
		// J3263  片方のパッドのLR＋の方向キー＋決定キー押しと、片方のパッドのその他の方向キー＋キャンセルキー押しで、クラッシュしてしまう　-----
		global_joy=l_joyp=l_joyp_org;
		l_joyp&=~201L;
		// With C# precedence, & binds before ^, so this is org & ~old: bits in the pad word that
		// were not held last frame.
		w_joyp_trg=global_trg=(old_gpad_key & l_joyp_org ^ -1) & l_joyp_org;		// 改善
		
		// パッド情報からリセット用情報抜き
		reset_gpad_key= old_gpad_key & ( l_joyp ^ -1)^ -1;		// J3758 コアモンスター名前入力中に方向キー２個以上同時押したままで決定ボタン押した　-----
		new_gpad_key=l_joyp;
		
		if((l_joyp_org & _KEY_DIR_SELECT) ==0){
			// sys_key_flg 1 becomes 2, so this one-shot block runs once per cursor-mode entry.
			// Resetting sys_move_key_timer restarts the cursor auto-repeat.
			if(esc_flg || l_code_escape_on || w_joyp_trg!=0 || sys_key_flg==1){
				////////////////////////////////////////////
				
				sys_move_key_timer=0;
				
				if(sys_key_flg==1){
					sys_key_flg=2;
				}
				// icade_joy_data_get clears and may set code_escape_on/code_menu_on when an
				// assigned button maps to -2 or -3. Those flags are consumed just below, before
				// the call after this block clears them again.
				l=icade_joy_data_get( icade_btn_num ) | w_joyp_trg;
				
				// Tag bits 8192/16384/32768/65536 mask bits 64/128/8/1. The same mask is applied
				// to the held word below, and dim_key_csr_move raises these bits when the cursor
				// wraps.
				if((tag_typ_flg & 8192 )!=0){
					l &=~64L;		// -65
				}
				if((tag_typ_flg & 16384 )!=0){
					l &=~128L;		// -129
				}
				if((tag_typ_flg & 32768 )!=0){
					l &=~8L;
				}
				if((tag_typ_flg & 65536 )!=0){
					l &=~1L;
				}
				
				gameLibWork.joyTrg |= l;
				gameLibWork.joyAddTrg |= l;
				gameLibWork.joyNowTrg |= l;	// 押したままを有効にした
				icade_joy_mem |= l;		// 使用中のアサインマスク
				
				// T4349 カメラ5
				btntrg_tag_typ_set();
				
				if(menu_ok_wait>0){
					/// 決定ボタンの直後は ESC、menuを無効にする
					l_code_escape_on=false;
					code_escape_on=false;
					esc_flg=false;
					code_menu_on=false;
				}
				
				if(l_code_escape_on || code_escape_on){
					menu_ok_wait=2;		// キャンセルの場合は２フレーム待たせる
					onKeyEventBack(1);
				}
				if(esc_flg || code_menu_on){
					menu_ok_wait=2;		// キャンセルの場合は２フレーム待たせる
					onKeyEventMenu();
				}
				////////////////////////////////////////////
				
			}
		}
		
		// J3702  ステータス を横に回転させて正面を向かせると、横に向けたまま固定される　-----
		l= icade_joy_data_get( KEY_DIR_SC_UP ) ;
		l|= dim_key_tag_dir_btn_get( 1920 );	// 方向ボタン
		l|= l_joyp;		// J3702対応  ソフトキーボードを押した瞬間はパッドの情報を残したい ただ、vitaではソフトキーボードを閉じる時にキャンセルキーを押しているようでこれが意味がない。
		l &=reset_gpad_key;
		
		// J4035 台パン回避のカメラが固定される時がある　-----
		if(trb_button_ret !=0 || k!=0 || zoom_up_down_flg_old!=0) {
			l &=~64L;		// Rキー
			l &=~128L;		// Lキー
			l &=~8L;		// ↓キー
			l &=~1L;		// ↑キー
			reset_gpad_key |= DEF_KEY_MOVE;	// パッド情報からリセット用情報抜き
		}
		if(zoom_up_down_flg_old>0) {
			zoom_up_down_flg_old--;
		}
		if( k !=0 ) {
			// ズームアップ、ダウンフラグの発生時はzu_flgに２を入れておく(１ラップの間継続している不具合を改善)
			zoom_up_down_flg_old = 2;
		}
		else if(trb_button_ret !=0 && zoom_up_down_flg_old==0 ) {
			// Set only from 0, so a trb_button_ret strip lasts this frame and the next.
			zoom_up_down_flg_old = 1;
		}
		
		if((tag_typ_flg & 8192 )!=0){
			l &=~64L;		// -65
		}
		if((tag_typ_flg & 16384 )!=0){
			l &=~128L;		// -129
		}
		if((tag_typ_flg & 32768 )!=0){
			l &=~8L;
		}
		if((tag_typ_flg & 65536 )!=0){
			l &=~1L;
		}
		
		// 反映
		gameLibWork.joy &=reset_gpad_key;
		gameLibWork.joyAdd &=reset_gpad_key;
		gameLibWork.joy |= l;
		gameLibWork.joyAdd |= l;
		icade_joy_mem |= l;		// 使用中のアサインマスク
		
		////////////////////////
		
		if(sys_key_flg!=0){
			// Auto-repeat for the cursor. It moves on the trigger frame (timer 0), repeats at
			// timer 8 with the delta saved then, and is knocked back to 4, so repeats follow every
			// 4 frames. The delta is restored before btntrg_tag_typ_set so it sees the repeated
			// direction.
			if(sys_move_key_timer==0 || sys_move_key_timer>=8){
				if(sys_move_key_timer>=8){
					sys_move_key_timer=4;
					sys_menu_csr_add_x=sys_menu_csr_add_x_old;
					sys_menu_csr_add_y=sys_menu_csr_add_y_old;
					// T4349 カメラ5
					btntrg_tag_typ_set();
				}else{
					sys_menu_csr_add_x_old=sys_menu_csr_add_x;
					sys_menu_csr_add_y_old=sys_menu_csr_add_y;
				}
				dim_key_csr_move(sys_menu_csr_add_x,sys_menu_csr_add_y);
				sys_menu_csr_add_x=sys_menu_csr_add_y=0;
			}
		}
		if(sys_key_flg==3){
			sys_key_flg=0;
		}
		if(sys_key_flg==0 && sys_key_wait>0){
			sys_key_wait--;
		}
		// Counts frames since the last trigger, which resets it to 0.
		sys_move_key_timer++;
		///////////////////////////
		
		dim_key_flg=0;
		
		//////////////////
		// J3956_サウンドが同時になる
		tag_typ_flg=0;
		
		// T5074 ExtensionをiCade対応する(Logic)　★ -----
		icade_cur_snd_ok=1;
		icade_cur_loop_typ=0;
		// One-shot pad actions are cleared after this frame's icade_joy_data_get calls have read
		// them.
		icase_joy_act_clr();
		
		// T5068 ExtensionをiCade対応する(機能拡張JOYPAD)　★ -----
		// 押した時点でスロウをオフにする
		// 押しっぱなしは０
		if(icade_joy_mem!=0){
			// Pinned at 99999 while any assigned bit was used this frame. The countdown skips
			// 99999, so that value stays until something else changes it.
			icade_btn_on_cnt=99999;
		}else{
			if(icade_btn_on_cnt>0 && icade_btn_on_cnt!=99999){
				icade_btn_on_cnt--;
			}
		}
		
		// J3820_ズームシステムに、iOSで使われてるものが混ざっている　-----
		if(zoom_down_flg!=0 || zoom_up_flg!=0){
			// 201 = 1|8|64|128, the four move bits, removed from every joy word during zoom.
			global_trg&=~201L;
			global_joy&=~201L;
			global_trg&=~201L;
			gameLibWork.joy&=~201L;
			gameLibWork.joyAdd&=~201L;
			gameLibWork.joyTrg&=~201L;
			gameLibWork.joyAddTrg&=~201L;
			icade_joy_mem&=~201L;
		}
		
		w_gl.joyCntPad=0;
		w_gl.joyPad=0;
		if(w_gl.joyCntPadCnt>0){
			w_gl.joyCntPadCnt--;
		}
		// Select pulses joyCntPad on the press, repeats 6 frames later (counter 10 falls to 4,
		// gets 5 added) and then every 5 frames. joyPad stays set while held.
		if(w_on_slct){
			if(w_gl.joyCntPadCnt==0){
				w_gl.joyCntPad=_KEY_DIR_SELECT;
				w_gl.joyCntPadCnt=10;		// J4442
			}else if(w_gl.joyCntPadCnt<5){
				w_gl.joyCntPadCnt+=5;
				w_gl.joyCntPad=_KEY_DIR_SELECT;
			}
			w_gl.joyPad=_KEY_DIR_SELECT;
		}
		
		st_select_key=0;
	}
	//==========================================================
	// 全角文字キー、機能拡張キー作成の時にタッチボタンを押したのと同じ効果を与える
	private void btntrg_tag_typ_set(){
		GameLib w_gl=gameLibWork;
		int w_i=-1;
		long l2;
		
		if(sys_menu_csr_add_x<0){
			w_i=3;
		}else if(sys_menu_csr_add_x>0){
			w_i=1;
		}else if(sys_menu_csr_add_y<0){
			w_i=0;
		}else if(sys_menu_csr_add_y>0){
			w_i=2;
		}
		
		if((tag_typ_flg & 2048 )!=0){
			if(w_i==3 || w_i==1 || w_i==0 || w_i==2){
				// カメラキーだけ
				icade_btn_num_trg=w_i;
			}
		}
		if((tag_typ_flg & 128 )!=0 && w_i==0){
			l2=dim_key_tag_dir_btn_get(128);		// 機能拡張　カメラキー
			gameLibWork.joyTrg |= l2;
			gameLibWork.joyAddTrg |= l2;
			gameLibWork.joyNowTrg |= l2;		// 押したままを有効にした
			icade_joy_mem |= l2;		// 使用中のアサインマスク
		}else if((tag_typ_flg &SYS_KEY_BUTTON_OFF) !=0 && w_i==2){
			l2=dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);		// 機能拡張　カメラキー
			gameLibWork.joyTrg |= l2;
			gameLibWork.joyAddTrg |= l2;
			gameLibWork.joyNowTrg |= l2;		// 押したままを有効にした
			icade_joy_mem |= l2;		// 使用中のアサインマスク
		}
		
		if((tag_typ_flg &SYS_KEY_BUTTON_MOVE_END) !=0 && w_i==3){
			l2=dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);		// 機能拡張　カメラキー
			gameLibWork.joyTrg |= l2;
			gameLibWork.joyAddTrg |= l2;
			gameLibWork.joyNowTrg |= l2;		// 押したままを有効にした
			icade_joy_mem |= l2;		// 使用中のアサインマスク
		}else if((tag_typ_flg & SYS_KEY_BUTTON_ON )!=0 && w_i==1){
			l2=dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);		// 機能拡張　カメラキー
			gameLibWork.joyTrg |= l2;
			gameLibWork.joyAddTrg |= l2;
			gameLibWork.joyNowTrg |= l2;		// 押したままを有効にした
			icade_joy_mem |= l2;		// 使用中のアサインマスク
		}
	}
	
		
	
	/// <summary>
	/// Does nothing when the grid has no rows. The row index wraps both ways, and a negative column
	/// adds 10, the table's row width.
	/// </summary>
	private void dim_key_csr_move(int addx , int addy ){
		int l_mx,l_my;
		int l_x=0;
		int l_y=0;
		if(check_key_dim_y>0){
			//カーソル移動したか
			if(addx!=0 || addy!=0){
				l_mx=check_dim_key_csr_x;
				l_my=check_dim_key_csr_y;
				
				check_dim_key_csr_x+=addx;
				check_dim_key_csr_y+=addy;
				
				while(check_dim_key_csr_y<0){
					check_dim_key_csr_y+=check_key_dim_y;
				}
				while(check_dim_key_csr_y>=check_key_dim_y){
					check_dim_key_csr_y=0;
				}
				while(check_dim_key_csr_x<0){
					check_dim_key_csr_x+=10;
				}
				
				// J4441　カーソルを置く場所の判定
				l_x=l_y=0;
				// Steps off empty cells. Moving right wraps to column 0. Moving left, or any move
				// when icade_cur_loop_typ is 0, steps left. Example: column 5 moved down into a
				// row with two buttons steps 5→4→3→2→1. Loop type 1 also steps the row.
				while(
				      check_dim_key_csr_x >=0 && // ←こことy軸の反対の条件を入れると全くアサインされていない行等を飛び越すのを防げる
				      check_dim_key_csr_y >= 0 &&  // T4469 アビリティ一覧画面でiCadeのキーを左に押下すると強制終了する　-----
				      check_key_dim_tbl[	check_dim_key_csr_x][check_dim_key_csr_y]==-1){
					if(addx > 0){
						// J4971	X軸のループ判定がおかしい(前項【項目】参照)
						check_dim_key_csr_x=0;
						l_x=1;
					}else if(addx <0 || icade_cur_loop_typ==0){
						check_dim_key_csr_x--;
						l_x=-1;
					}
					
					if(icade_cur_loop_typ==1){
						if(addy > 0){
							check_dim_key_csr_y=0;
							l_y=1;
						}else if(addy <0){
							check_dim_key_csr_y--;
							l_y=-1;
						}
					}
				}
				
				// The loop can leave an index at -1, so both are clamped to 0.
				if(check_dim_key_csr_x<0){
					check_dim_key_csr_x=0;
				}
				if(check_dim_key_csr_y<0){
					check_dim_key_csr_y=0;
				}
				
				int w_snd2=icade_cur_snd_ok;
				
				// J5005 ExtensionをiCade対応する(入力の切替)　★ -----
				if(l_x!=0 ||l_y!=0 ){
					GameLib w_p=gameLibWork;
					long l_joy2=0;
					if(l_x>0 && (tag_typ_flg & 8192 )!=0 ){
						l_joy2|=64L;
					}else if(l_x<0 && (tag_typ_flg & 16384 )!=0 ){
						l_joy2|=128L;
					}
					
					if(l_y>0 && (tag_typ_flg & 32768 )!=0  ){
						l_joy2|=8L;
					}else if(l_y<0 && (tag_typ_flg & 65536 )!=0 ){
						l_joy2|=1L;
					}
					if(l_joy2!=0){
						gameLibWork.joyTrg |= l_joy2;
						gameLibWork.joyAddTrg |= l_joy2;
						gameLibWork.joyNowTrg |= l_joy2;		// 押したままを有効にした
						icade_joy_mem |= l_joy2;		// 使用中のアサインマスク
						icade_page_over=1;
						icade_page_over_x=check_dim_key_csr_x;
						icade_page_over_y=check_dim_key_csr_y;
						w_snd2=0;
					}
					
				}
				
				// selNum is updated only for a real position change in grid mode.
				if(l_mx !=check_dim_key_csr_x ||
				   l_my !=check_dim_key_csr_y){
					//カーソルの位置から選択肢番号をだして sys_menu_csr_select_numをセットする
					if(dim_key_flg!=0){
					    icade_csr_move_num_set( check_dim_key_csr_x,check_dim_key_csr_y ,w_snd2);
					    // T5068 ExtensionをiCade対応する(機能拡張JOYPAD)　★
				    }
				}
				
				
			}
		}
	}
	// J3922_パッドのアナログキーをオンにするためのスタンバイ
	//===========================================================
	// ディマキーの当たり判定で必要な情報を得る
	void check_dim_key_get(){
		int i;
		
		int l_x,l_y;
		int l_max;
		
		check_key_dim_min_idx=-1;
		check_key_dim_x=check_key_dim_y=0;
		check_key_dim_x_max=check_key_dim_y_max=0;
		
		int l_flg=0;
		
		while(l_flg==0){
			///////////////////////////////
			i=chk_dim_near_idx(check_key_dim_min_idx);
			
			if(check_key_dim_min_idx==-1 && i!=-1){
				check_key_dim_sx = 0;
				check_key_dim_sy = 0;
				check_key_dim_min_idx=i;
			}else if(i!=-1){
				l_x=(int)sys_button_key[i ,0]/4;
				l_y=(int)sys_button_key[i ,1]/4;
				
				if(l_y>check_key_dim_min_y){
					// 行が変わる時にそれまでの行未設定を確認
					for(int ii=check_key_dim_x ;ii<10 ;ii++){
						check_key_dim_tbl[ii][check_key_dim_y]=-1;
					}
					check_key_dim_y++;
					check_key_dim_y_max=check_key_dim_y;
					
					if(check_key_dim_x_max<check_key_dim_x){
						check_key_dim_x_max=check_key_dim_x;
					}
					check_key_dim_x=0;
				}
				// 前回の値を取得
				check_key_dim_min_idx=i;
			}else{
				l_flg=1;
			}
			
			if(l_flg==0 && check_key_dim_min_idx!=-1){
				check_key_dim_tbl[check_key_dim_x][check_key_dim_y]=check_key_dim_min_idx;
				
				check_key_dim_min_x = (int)(sys_button_key[check_key_dim_min_idx, 0])/4;
				check_key_dim_min_y = (int)(sys_button_key[check_key_dim_min_idx, 1])/4;
				check_key_dim_x++;
			}
			///////////////////////////////
		}
		
		// Closes the last row, which the loop leaves open.
		if(check_key_dim_x>0){
			// 処理漏れ対応
			for(int ii=check_key_dim_x ;ii<10 ;ii++){
				check_key_dim_tbl[ii][check_key_dim_y]=-1;
			}
			check_key_dim_y++;
			
			check_key_dim_y_max=check_key_dim_y;
			if(check_key_dim_x_max<check_key_dim_x){
				check_key_dim_x_max=check_key_dim_x;
			}
		}
		
		// Restores the cursor by option number. A negative wait means stand-by until the grid has
		// cells. A positive wait counts down. At 0 the grid is searched, and if nothing matches,
		// l_hit stays 0 and the cursor goes to (0,0).
		if(check_dim_key_csr_num!=-1){
			// カーソルをスタンバイ中とし、専用タグが選択肢に表示されてから

			if(check_dim_key_csr_num_chg_wait<0 && check_key_dim_x_max>0 && check_key_dim_y_max>0){
				//カーソルをスタンバイをOFF
				check_dim_key_csr_num_chg_wait=0;
			}
			if(check_dim_key_csr_num_chg_wait==0){
				// カーソル数値から矩形座標を取得する
				if(check_key_dim_x_max>0 && check_key_dim_y_max>0){
					int l_hit_x,l_hit_y;
					// カーソル位置再設定(初期化)
					l_hit_x=l_hit_y=0;
					l_max=0;
					for(l_y =0 ;l_y < check_key_dim_y_max ;l_y++){
						for(l_x =0 ;l_x < check_key_dim_x_max ;l_x++){
							// 設定済みか
							check_key_dim_min_idx = check_key_dim_tbl[l_x][l_y];
							if(check_key_dim_min_idx != -1){
								// 選択肢番号テーブルを再設定
								i=(int)sys_button_key[check_key_dim_min_idx ,KEY_DIR_SC_UP];
								if(i==check_dim_key_csr_num){
									l_hit_x=l_x;
									l_hit_y=l_y;
									l_max=1;
									break;
								}
					    	}
						}
						if(l_max!=0){
							break;
						}
					}
					// 何処かでヒットしたら値を再設定する
					check_dim_key_csr_x=l_hit_x;
					check_dim_key_csr_y=l_hit_y;
				}else{
					// カーソル位置再設定(初期化)
					check_dim_key_csr_x=check_dim_key_csr_y=0;
				}
				
				check_dim_key_csr_num=-1;
			}else if(check_dim_key_csr_num_chg_wait>0){
				check_dim_key_csr_num_chg_wait--;
			}
		}
	}
	// T5173 ExtensionをiCade対応する(Logic)　-----
	int chk_dim_near_idx(int idx){
		int i;
		int l_ret=-1;
		
		int l_dist=9999999;
		int px,py;
		
		px=py=0;
		l_ret=-1;
		
		if(idx!=-1){
			px=(int)sys_button_key[idx,0] /4 ;
			py=(int)sys_button_key[idx,1] /4 ;
			idx= py * SYS_KEY_BUTTON_MOVE_END +px;
		}
		
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			if(sys_button_key[i,KEY_DIR_SC_UP]!=-1){
				// Only buttons with column 11 equal to 10 or 14..44 take part in the grid.
				switch((int)sys_button_key[i,11]){
				case 10:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
				case 27:
				case 28:
				case 29:
				case 30:
				case 31:
				case 32:
				case 33:
				case 34:
				case 35:
				case 36:
				case 37:
				case 38:
				case 39:
				case 40:
				case 41:
				case 42:
				case 43:
				case 44:
					// タッチボタンは最初から除く
					
					// X軸とy軸を掛け合わせる
					px=(int)sys_button_key[i,0] /4 ;
					py=(int)sys_button_key[i,1] /4 ;
					int l_pos2=py * SYS_KEY_BUTTON_MOVE_END +px;
					
					if(l_pos2< l_dist && l_pos2 > idx){
						l_dist=l_pos2;
						l_ret=i;
					}
					
					break;
				}
			}
		}
		return l_ret;
	}


	//***////////////////////////////////////////////////////
	void sys_key_resize(){
		
		int i;
		int w_i;
		
		int px,py;
		int sx,sy;
		
		int ww,hh,x,y;
		
		int l_x,l_y,l_flg;
		
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			int l_num=(int)sys_button_key[i,KEY_DIR_SC_UP];
			if(l_num!=-1){
				// 現在座標への変更
				sys_button_key[i,0]=sys_button_key[i,4];		// 基準座標	よろしく表示処理用
				sys_button_key[i,1]=sys_button_key[i,5];		// 基準座標
				sys_button_key[i,2]=sys_button_key[i,6];		// 基準座標
				sys_button_key[i,3]=sys_button_key[i,7];		// 基準座標
			}
		}
		
		// 個別の当たり判定の調整
		for(sx = 0;sx<KEY_DIR_1;sx++){
			for(i=0;i<KEY_ALL_WORK_IDX;i++){
				int l_num=(int)sys_button_key[i,KEY_DIR_SC_UP];
				if(l_num!=-1){
					for(sy=0 ;sy<4; sy++){
						l_x = (int)sys_button_key[i,0];
						l_y = (int)sys_button_key[i,1];

						x = (int)sys_button_key[i,0] + (int)sys_button_key[i,2];
						y = (int)sys_button_key[i,1] + (int)sys_button_key[i,3];
						
						l_flg=0;
						
						switch(sy){
						case 0:
							// 左方向
							l_x--;
							break;
						case 1:
							// 上方向
							l_y--;
							break;
						case 2:
							// 右方向
							x++;
							break;
						case 3:
							// 下方向
							y++;
							break;
						}
						
						for(w_i = 0;w_i <KEY_ALL_WORK_IDX ;w_i++){
							int l_num2=(int)sys_button_key[w_i,KEY_DIR_SC_UP];
							int l_num3=(int)sys_button_key[w_i,KEY_DIR_SC_DN];
							
							if(l_num2!=-1 && i!=w_i && l_num3!=5){
								//　こちらが見えてる物の場合で判定する
								// T5786 ExtensionをiCade対応する(機能拡張JOYPAD)　★ -----
								ww = (int)sys_button_key[w_i,0];
								hh = (int)sys_button_key[w_i,1];
								
								px = (int)sys_button_key[w_i,0] + (int)sys_button_key[w_i,2];
								py = (int)sys_button_key[w_i,1] + (int)sys_button_key[w_i,3];
								
								// Strict comparisons let edges touch. Example: A spans 0..10 and B
								// starts at 12. A's right edge grows to 11, then 12, and stops
								// because 13>12 overlaps.
								if(l_x < px && x > ww &&
								   l_y < py && y > hh ){
									l_flg=1;
									break;
								}
							}
						}
						
						
						
						if(l_flg==0){
							sys_button_key[i,0 ] = l_x ;
							sys_button_key[i,1 ] = l_y ;
							sys_button_key[i,2 ] = x -l_x;		// ←アナログ判定の時に使われる
							sys_button_key[i,3 ] = y -l_y;		// ←アナログ判定の時に使われる
						}
						
					}
				}
			}
		}
	}
	//***////////////////////////////////////////////////////
	void sys_key_chk(int x , int y , int action){
		GameLib w_gl=gameLibWork;
		/////////////////
		// プレイヤーの選択肢クリック中に省電気機能などで意味なくクリックしたことになるのを防ぐ
		if(action ==1 || action==3 || action==2 ){
			
		}else{
			return;
		}

		
		int i;
		
		long l_num2;

		int w_flg=0;
		
		// T5786 ExtensionをiCade対応する(機能拡張JOYPAD)　★ -----
		sys_key_resize();

		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			int l_num=(int)sys_button_key[i,KEY_DIR_SC_UP];

			// Half-open test on the resized rectangle. Every live button containing the point is
			// handled, until a DN-5 button is reached after one has already applied bits.
			if(l_num!=-1 && x >= sys_button_key[i,0] && x < sys_button_key[i,0] + sys_button_key[i,2]
			   && y >= sys_button_key[i,1] && y < sys_button_key[i,1] + sys_button_key[i,3]){
				// 見えてるボタンと枠をタッチしたか
				
				if(action==1 || action==3){
					// 決定ボタンを押した時行う処理（単語タッチを追加する場合もここにタグを配置
					bool w_flg2=false;
					
					l_num2=(int)sys_button_key[i,KEY_DIR_SC_DN];
					switch( l_num2){
					case 1:
						w_gl.selNum = shared_data._selNum = l_num;
						w_flg2=true;
						break;
					default:
						w_flg2=true;
						break;
					}
					
					if(w_flg>0 && (int)sys_button_key[i,KEY_DIR_SC_DN]==5){
						// T5692 シノビ学園でこちらの有利で尚且つ相手が先に動いてる時に上下キーを押すと矢印？が残る症状　-----
						break;
					}
					////////////////////////////////////////
					
					// ここにディマキーパッド追加
					if(w_flg2 && icade_not_flip_flg==0  ){
						// The button's column 11 picks the joy bit. Held bits need
						// icade_btn_on_cnt>0, and only action 1 also sets triggers and
						// menu_select_flg.
						long l_jj=1L<<(int)sys_button_key[i,11];
						// 現在ページでアサインされているボタンで、アサインされているもの
						// J3820_ズームシステムに、iOSで使われてるものが混ざっている　-----
						if(icade_btn_on_cnt>0){
							gameLibWork.joy |= l_jj;
							gameLibWork.joyAdd |= l_jj;
							if(action ==1){
								gameLibWork.joyTrg |= l_jj;
								gameLibWork.joyAddTrg |= l_jj;
								gameLibWork.joyNowTrg |= l_jj;		// 押したままを有効にした
								
								this.shared_data.menu_select_flg=1;
							}
							w_flg++;
						}
						icade_joy_mem |= l_jj;		// 使用中のアサインマスク
					}
					// ここまでディマキーパッド追加
				}
				
				
			}
		}
		
	}
	//***////////////////////////////////////////////////////
	void sys_key_time_chk(){
		int i;
		
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			int l_num=(int)sys_button_key[i,KEY_DIR_SC_UP];
			if(l_num!=-1){
				sys_button_key[i,14]--;
				if(sys_button_key[i,14]<=0){
					sys_button_key[i,KEY_DIR_SC_UP]=-1;
				}
			}
		}
	}
	//***////////////////////////////////////////////////////
	// 定義の選択
	void sys_key_req_num_tag( int num , int tag ){
		switch(tag){
		case 1:
			dim_key_flg=1;
			break;
		}
		if(tag!=0){
			// Each nonzero tag adds one bit to tag_typ_flg, and tag 1 also turns on grid mode for
			// this frame.
			tag_typ_flg|= (1 << (tag&KEY_DIR_17)) ;
		}
		
		sys_key_req_num=num;
		sys_key_req_tag=tag;
	}
	// ディマキー ここから *******************************
	
	// J3504　ディマキーのアサインは片方のパッドの時に相手側にリセットがかかる
	
	
	// T5653 ExtensionをiCade対応する(機能拡張JOYPAD)　★ -----
	void icade_btn_data_init(){
		int i;
		GameLib w_gl=gameLibWork;
		short[] l_tbl=
			{
			9,
			11,
			4,
			8,
			10,
			7,
			5,
			// 最後
			-1
			};
		// Writes the seven default assignments into sys_save[102..108], stopping at the -1
		// terminator.
		for(i=0 ;l_tbl[i]!=-1 ;i++){
			gameLibWork.sys_save[102+i]=(sbyte)l_tbl[i];
		}
	}
	
	// J4438 ExtensionをiCade対応する(機能拡張JOYPAD)　★ -----
	bool icade_btn_data_init_chk(){
		// 初回済みかもチェック
		// 初期化対象かチェック
		bool l_flg=false;
		
		// True when any of the seven slots is 0, meaning the defaults still need writing.
		if(gameLibWork.sys_save[102+0]==0){
			l_flg=true;
		}
		if(l_flg==false){
			for(int ii=102+0 ;ii<=(102+6) ;ii++){
				if(gameLibWork.sys_save[ii]==0){
					l_flg=true;
					break;
				}
			}
		}
		return l_flg;
	}
	
	void icade_key_ctrl(){
		// The grid must be rebuilt before input handling reads it.
		check_dim_key_get();		// ディマキー選択肢情報のチェック
		dim_key_move_ctrl();
	}
	
	void icase_joy_act_clr(){
		for(int ii =0 ;ii< KEY_DIR_SC_UP;ii++){
			icade_joy_act[ii]=0;
		}
	}
	void xplay_btn_act_req(int keyCode,int type){
		// ゲームコードを設定されたパッドボタンに変換
		int l_idx=icade_key_code_tbl_idx_get( keyCode);
		if(l_idx!=-1){
			int l_idx2=icade_key_code_idx_get( l_idx);
			icase_joy_act_req_set(l_idx2 ,type );
		}
	}
	void icase_joy_act_req(int idx , int type ){
		// Only slots 102..108 are accepted, and the slot's value is the pad index.
		if(idx>=102 && idx<=(102+6)){
			int l_jm=gameLibWork.sys_save[idx];
			icase_joy_act_req_set(l_jm ,type );
		}
	}
	void icase_joy_act_req_set(int idx , int type){
		// Only one-shot indices (4 up to KEY_DIR_SC_UP, act_chk nonzero) store a request. type+1
		// is stored so 0 means none.
		if(idx>=4 && idx<KEY_DIR_SC_UP && icade_joy_act_chk[idx]!=0){
			// 決定から割当
			icade_joy_act[idx]=(sbyte)(type+1);
		}
	}
	/// <summary>
	/// One-shot buttons return column type of their icade_joy_tbl row only when requested this
	/// frame. Always-on buttons return column 0. Example: type 0 stored as 1 reads column 0.
	/// </summary>
	long icase_joy_act_chk(int idx){
		int ii;
		long l_ret=0;
		
		ii=icade_joy_data_idx[idx];

		if(icade_joy_act_chk[idx]!=0){
			int l_aa=icade_joy_act[idx];

			if(l_aa>0){
				l_ret=icade_joy_tbl[ii][l_aa-1];	/// 設定値
			}
			
		}else{
			// 常時発動タイプはこちら
			l_ret=icade_joy_tbl[ii][0]; /// 設定値
		}
		
		return l_ret;
	}
	// ディマキー ここまで *******************************
	
	void icade_joy_data_work_set(){
		int i;
		int j;
		int k;
		
		GameLib w_gl=gameLibWork;
		// アサインなしの場合は
		// 左 0
		// 右 1
		// 上 2
		// 下 3
		// アサインあり又はオプションで使用しない場合
		// 左
		// 右
		// 上
		// 決定
		// キャンセル
		// メニュー
		// 闘技倍速
		// 自動闘技
		
		
		sbyte[] l_dat=new sbyte []{0,0,0,1,1,1,1};

		// Indices 0..3 are fixed to rows 0..3 and always on.
		icade_joy_data_idx[0]=0;
		icade_joy_data_idx[1]=1;
		icade_joy_data_idx[2]=2;
		icade_joy_data_idx[3]=3;
		
		icade_joy_act_chk[0]=0;
		icade_joy_act_chk[1]=0;
		icade_joy_act_chk[2]=0;
		icade_joy_act_chk[3]=0;
		
		// For each pad index, the first save slot holding it picks row 4+offset. The first three
		// slots are always-on and the last four one-shot. Example: sys_save[105]==8 gives idx[8]=7
		// and act_chk[8]=1. Unassigned indices keep their previous values.
		for(i=4;i<KEY_DIR_SC_UP;i++){
			k=-1;
			for(j=102 ;j<=(102+6) ;j++){
				if(gameLibWork.sys_save[j]==i){
					k=j;
					break;
				}
			}
			
			if(k!=-1){
				int l_j=(k-102);
				icade_joy_data_idx[i]=(sbyte)(4+l_j);
				icade_joy_act_chk[i]=l_dat[l_j];
			}
		}
		icase_joy_act_clr();
	}
	long icade_joy_data_get(int btnNum){
		long l_ret=0;
		 
		// Cleared first, so the flags report only this call.
		code_escape_on=code_menu_on=false;
		
		if(btnNum<0){
			return 0;
		}
		// J3893 シノビ学園でシノビを使うと子分を余計に移動させることがある
		if(icade_not_flip_flg !=0){
			return 0;
		}
		
		int ii,l_n;
		if(btnNum>=KEY_DIR_SC_UP){
			// A button number of KEY_DIR_SC_UP or more asks for all indices at once through mask
			// 4095.
			l_n=4095;
		}else{
			l_n=1<<btnNum;		// ビットを作成 J5548 ExtensionをiCade対応する(機能拡張JOYPAD) -----
		}
		
		for(ii=0 ;ii<KEY_DIR_SC_UP ;ii++){
			if((l_n & (1 << ii))!=0){
				if(icade_button_selected[ii]==true){		// アサインされているものか
					long l_jm=icase_joy_act_chk(ii);

					// Table values -2 and -3 become the escape and menu flags instead of joy bits.
					if(l_jm==-2){
						code_escape_on=true;
					}else if(l_jm==-3){
						code_menu_on=true;
					}else if(l_jm!=0){
						// アサインされているもの
						l_ret|=l_jm;
					}
				}

			}
		}
		
		return l_ret;
	}
	// T5061 ExtensionをiCade対応する(機能拡張JOYPAD)　★ -----
	// 設定情報から対象データを探し出す
	int sys_button_key_idx_get(int typ,int dat){
		int i;
		int l_ret=-1;
		
		// Returns the first live button whose column typ equals dat, else -1.
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			int l_num=(int)sys_button_key[i,KEY_DIR_SC_UP];
			int l_j=(int)sys_button_key[i,typ];
			
			if(l_num!=-1 && l_j==dat){
				l_ret=i;
				break;
			}
		}
		return l_ret;
	}
	
	long dim_key_tag_joy_get(int tag){		// T5061 ExtensionをiCade対応する(機能拡張JOYPAD)　★
		long l_ret=0;
		if(tag !=0){
			int l_idx=sys_button_key_idx_get(KEY_DIR_SC_DN,tag);
			if(l_idx!=-1){
				int l_joy=(int)sys_button_key[l_idx,11];
				// A column-11 value of 0 yields no bit.
				if(l_joy !=0){	// T5351 ExtensionをiCade対応する(機能拡張JOYPAD)　-----
					l_ret=1L<<l_joy;
				}
			}
		}
		return l_ret;
	}
	long dim_key_tag_dir_btn_get(int tagFlg){
		long l_ret=0;
		
		int l_n=0;
		
		// 対象のボタンを追加
		if((tagFlg & 128 )!=0 && icade_button_selected[0]==true){
			l_n=7;		// カメラキー
		}else if((tagFlg & SYS_KEY_BUTTON_OFF )!=0 && icade_button_selected[2]==true){
			l_n=9;		// カメラキー2
		}
		l_ret |= dim_key_tag_joy_get(l_n);
		
		// 対象のボタンを追加
		l_n=0;
		if((tagFlg & SYS_KEY_BUTTON_MOVE_END )!=0 && icade_button_selected[3]==true){
			l_n=10;		// カメラキー
		}else if((tagFlg & SYS_KEY_BUTTON_ON )!=0 && icade_button_selected[1]==true){
			l_n=8;		// カメラキー
		}
		l_ret |= dim_key_tag_joy_get(l_n );
		
		
		return l_ret;
	}
	int icade_pos_num_get(int x , int y){
		int l_i;
		int l_ret;
		GameLib w_gl=gameLibWork;
		
		l_i=check_key_dim_tbl[ x][ y];
		l_ret=-1;
		// An empty cell yields -1.
		if(l_i!=-1){
			l_ret=(int)sys_button_key[ l_i ,KEY_DIR_SC_UP];
		}
		
		return l_ret;
	}
	void icade_csr_move_num_set(int x ,int y,int snd){
		
		int l_num ;
		GameLib w_gl=gameLibWork;
		
		l_num=icade_pos_num_get( x,y);
		// Negative option numbers leave selNum unchanged, and the sound plays only when snd is
		// nonzero.
		if(l_num>=0){
			w_gl.selNum = shared_data._selNum = l_num;
			if(snd!=0){
				snd_req_sub( w_gl ,KEY_DIR_8 , 1);
			}
		}
	}
}
