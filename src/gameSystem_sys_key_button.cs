/*
 * Turns gamepad, keyboard and touch input into per-frame key bitmasks for gameSystem.
 * Input_GetButtonDown and Input_GetButtonUp read Unity buttons and axes named by a platform
 * prefix, and fall back to fixed keyboard keys when no prefix is available. Touch areas are
 * registered into sys_button_key through sys_key_req and its variants. The down, move and off
 * handlers hit-test each touch against those areas, call the area's handler program and set bits
 * in two-slot on, off and up buffers. Once per frame sys_key_ctrl merges and consumes those
 * buffers, and sys_key_ctrl_end must follow it to finish same-frame taps.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Linq;
using System;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//452
public partial class gameSystem {
	/*
	************************************************************
	************************************************************
	  キー入力処理
	************************************************************
	************************************************************
	*/

/*
************************************************************
	touch control
************************************************************
*/

/*
============================================================
	input処理
============================================================
*/
	private bool Input_GetButtonDown(int no) {
		// The input-name prefix is looked up lazily and cached in ama_key_str. While
		// GetPlatformPrefix yields null, the keyboard table below is used instead and the lookup
		// is retried on every later call. Numbers 0 to 3 are up, down, right and left, and 4 to 12
		// map to the letter keys listed; any other number returns false.
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}

		if (ama_key_str == null) {
			switch (no) {
				case 0:
					if (Input.GetKeyDown (KeyCode.UpArrow) == true) {
						return true;
					}
					break;
				case 1:
					if (Input.GetKeyDown (KeyCode.DownArrow) == true) {
						return true;
					}
					break;
				case 2:
					if (Input.GetKeyDown (KeyCode.RightArrow) == true) {
						return true;
					}
					break;
				case 3:
					if (Input.GetKeyDown (KeyCode.LeftArrow) == true) {
						return true;
					}
					break;
				case 4:
					if (Input.GetKeyDown (KeyCode.A) == true) {
						return true;
					}
					break;
				case 5:
					if (Input.GetKeyDown (KeyCode.B) == true) {
						return true;
					}
					break;
				case 6:
					if (Input.GetKeyDown (KeyCode.X) == true) {
						return true;
					}
					break;
				case 7:
					if (Input.GetKeyDown (KeyCode.Y) == true) {
						return true;
					}
					break;
				case 8:
					if (Input.GetKeyDown (KeyCode.R) == true) {
						return true;
					}
					break;
				case 9:
					if (Input.GetKeyDown (KeyCode.L) == true) {
						return true;
					}
					break;
				case 10:
					if (Input.GetKeyDown (KeyCode.P) == true) {
						return true;
					}
					break;
				case 11:
					if (Input.GetKeyDown (KeyCode.M) == true) {
						return true;
					}
					break;
				case 12:
					if (Input.GetKeyDown (KeyCode.H) == true) {
						return true;
					}
					break;
				default:
					break;
			}
			return false;
		}
		// While sys_key_clr_time is positive every press is suppressed; Input_GetButtonUp returns
		// true for the same condition, so pad buttons read as released during that window.
		if (sys_key_clr_time > 0)
			return false;

		// Numbers 4 and up are read as named buttons built from the prefix plus ama_key[no].
		// Number 11 is never reported on the pad path, and 10 is read as an analog axis instead.
		if (no >= 4) {
			if ((no != 11) && (no != 10)) {
				if (UnityEngine.Input.GetButtonDown(ama_key_str + ama_key[no])) {
					return true;
				}
			} else if(no==10){
				// Button 10 counts as pressed when the axis magnitude reaches 0.2 and its bit in
				// l2r2_flg is clear; e.g. a raw value of -0.35 becomes 0.35 after the sign flip
				// and 35 after scaling, which passes the threshold of 20.
				float key_count = Input.GetAxisRaw(ama_key_str + ama_key[no]);
				if (key_count < 0) {
					key_count = -key_count;
				}
				key_count*=100;
				if ((key_count >= 20) && ((l2r2_flg & (1 << no)) == 0)) {
					return true;
				}
			}
			return false;
		}

		// Directions 0 to 3 come from the D-pad axes and test only the sign, so they report true
		// on every frame the pad is held, not just the first.
		float ax = Input.GetAxisRaw(ama_key_str + "DpadX");
		float ay = Input.GetAxisRaw(ama_key_str + "DpadY");
		switch (no) {
			case 0:
				if (ay > 0)
					return true;
				break;
			case 1:
				if (ay < 0)
					return true;
				break;
			case 2:
				if (ax > 0)
					return true;
				break;
			case 3:
				if (ax < 0)
					return true;
				break;
			default:
				break;
		}
		return false;


	}

	/// <summary>
	/// Mirror of Input_GetButtonDown using release events, with the same keyboard table, so both
	/// methods must change together.
	/// </summary>
	private bool Input_GetButtonUp(int no) {
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}

		if (ama_key_str == null) {
			switch (no) {
				case 0:
					if (Input.GetKeyUp (KeyCode.UpArrow) == true) {
						return true;
					}
					break;
				case 1:
					if (Input.GetKeyUp (KeyCode.DownArrow) == true) {
						return true;
					}
					break;
				case 2:
					if (Input.GetKeyUp (KeyCode.RightArrow) == true) {
						return true;
					}
					break;
				case 3:
					if (Input.GetKeyUp (KeyCode.LeftArrow) == true) {
						return true;
					}
					break;
				case 4:
					if (Input.GetKeyUp (KeyCode.A) == true) {
						return true;
					}
					break;
				case 5:
					if (Input.GetKeyUp (KeyCode.B) == true) {
						return true;
					}
					break;
				case 6:
					if (Input.GetKeyUp (KeyCode.X) == true) {
						return true;
					}
					break;
				case 7:
					if (Input.GetKeyUp (KeyCode.Y) == true) {
						return true;
					}
					break;
				case 8:
					if (Input.GetKeyUp (KeyCode.R) == true) {
						return true;
					}
					break;
				case 9:
					if (Input.GetKeyUp (KeyCode.L) == true) {
						return true;
					}
					break;
				case 10:
					if (Input.GetKeyUp (KeyCode.P) == true) {
						return true;
					}
					break;
				case 11:
					if (Input.GetKeyUp (KeyCode.M) == true) {
						return true;
					}
					break;
				case 12:
					if (Input.GetKeyUp (KeyCode.H) == true) {
						return true;
					}
					break;
				default:
					break;
			}
			return false;
		}
		if (sys_key_clr_time > 0)
			return true;

		if (no >= 4) {
			if ((no != 11) && (no != 10)) {
				if (UnityEngine.Input.GetButtonUp (ama_key_str + ama_key [no])) {
					return true;
				}
			} else if (no == 10) {
				// Button 10 is released when the axis magnitude drops under 0.2 while its l2r2_flg
				// bit is set; the bit is cleared here so the release is reported once.
				float key_count = Input.GetAxisRaw(ama_key_str + ama_key[no]);
				if (key_count < 0) {
					key_count = -key_count;
				}
				key_count*=100;
				if ((key_count < 20) && ((l2r2_flg & (1 << no)) != 0)) {
					l2r2_flg &=~(1<<no);
					return true;
				}
			}
			return false;
		}

		// D-pad directions have no release check on the pad path and always return false.
		return false;
	}

	/// <summary>
	/// Returns the raw left-stick X axis, or 0 when no platform prefix is available, so keyboard
	/// play yields no analog motion.
	/// </summary>
	private float get_ana_key_x() {
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}
		if (ama_key_str == null) {
			return 0;
		}
		float ax = Input.GetAxisRaw(ama_key_str + "LeftStickX");
		return ax;
	}

	/// <summary>
	/// Same lazy prefix lookup as get_ana_key_x, reading the left-stick Y axis.
	/// </summary>
	private float get_ana_key_y() {
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}
		if (ama_key_str == null) {
			return 0;
		}

		float ay = Input.GetAxisRaw(ama_key_str + "LeftStickY");
		return ay;
	}


/*
============================================================
	通常のキー制御
============================================================
*/

/*
============================================================
	初期化
============================================================
*/
	public void	touch_ctrl_init()
	{
		// Every touch work slot is marked unused by setting column 0 to -1. The touch timer,
		// end_off_key, the next-key trigger and four flick records are cleared before double-touch
		// state is reset.
		Int32	i;


		for( i = 0; i<TOUCH_CTRL_MAX; i++ ) {
			touch_posi_work[i,0] = -1;
		}
		touch_time = 0;
		end_off_key = 0;
		gameLibWork.next_key_trg = 0;

		for( i = 0; i<4; i++ ) {
			flick_start_x[i] = -1;
			flick_start_y[i] = -1;
			flick_time[i] = 0;
		}


		double_touch_init(false);


	}

/*
============================================================
	指定の座標のタッチエリアを探索
============================================================
*/
	public Int32 touch_posi_key_chk(Int32 xw, Int32 yw)
	{
		// Scans registered areas in index order and returns the first whose rectangle contains the
		// point, or -1. Columns 0 to 3 are x, y, width and height, and -1 in column 0 marks an
		// unregistered area. Both edges are inclusive, so an area at x=10 with width 20 accepts x
		// from 10 to 30.
		for( Int32 idx=0; idx<KEY_ALL_WORK_IDX; idx++ ) {
			if( ( sys_button_key[idx,0] != -1 ) &&
				( ( sys_button_key[idx,0] <= xw ) &&
					( xw <= ( sys_button_key[idx,0] + sys_button_key[idx,2] ) ) &&
					( sys_button_key[idx,1] <= yw ) &&
					( yw <= ( sys_button_key[idx,1] + sys_button_key[idx,3] ) ) ) ) {
				return( idx );
			}
		}
		return( (Int32)(-1) );
	}

/*
============================================================
	未使用のワークのインデックスを検索
============================================================
*/
	public Int32 touch_posi_idx_chk(Int32 x,Int32 y, Int32 mode )
	{
		// The result is the touch slot used by the button handlers: 0 when the first area hit at
		// this point is KEY_DIR_MOVE, 1 otherwise. Per-touch arrays such as last_sys_key_buff and
		// up_sys_key_buff are therefore indexed by 0 or 1.
		Int32	idx;

		idx = touch_posi_key_chk( x, y );
		if ( idx == gameSystem.KEY_DIR_MOVE ) {
			return( 0 );
		}
		return( 1 );
	}

/*
============================================================
	指定したワークを無効化
============================================================
*/
	public void	touch_posi_idx_free(Int32	idx)
	{
		// Returns one touch slot to the unused state; column 4, the area last stored for this
		// touch, is what sys_key_button_move compares against.
		touch_posi_work[idx,0] = -1;

		touch_posi_work[idx,1] = -1;
		touch_posi_work[idx,2] = -1;
		touch_posi_work[idx,3] = -1;

		touch_posi_work[idx,4] = -1;

	}

/*
============================================================
	座標管理の更新処理
============================================================
*/
	public Int32 touch_posi_ctrl()
	{
		// Returns 0 only when both the previous and the current input count are zero, meaning no
		// input across two samples. The current count is then saved for the next comparison, so
		// this must run once per frame to keep that history one frame deep.
		Int32	on_flg;

		on_flg = 1;
		if( ( sys_key_old_cnt_w == 0) && ( sys_key_old_cnt == 0) ) {
			on_flg = 0;
		}
		sys_key_old_cnt_w = sys_key_old_cnt;

		/* チャタリング防止 */
		touch_time++;


		return( on_flg );
	}

/*
============================================================
	入力バッファのフリップフロップを行う
============================================================
*/
	public Int32 sys_key_buff_idx_chg()
	{
		// Toggles the buffer index between 0 and 1 and returns the old value; e.g. 1 becomes 2,
		// masked to 0, and 1 is returned. The touch handlers write into the half the index points
		// at.
		Int32	prev_idx;

		prev_idx = (Int32)sys_key_buff_idx;
		sys_key_buff_idx++;
		sys_key_buff_idx &= ( 1 );

		return( prev_idx );
	}

/*
============================================================
	アナログ制御に変えるキーがあるか確認するよ
	in	void
	out	0:なし /* 1:あり
============================================================
*/
	public Int32	chk_key_req_ana()
	{
		// Returns 1 when the KEY_DIR_MOVE area is registered, i.e. directional input has a touch
		// area to come from.
		if ( sys_button_key[gameSystem.KEY_DIR_MOVE,0] != -1 ) {
			return( 1 );
		}

		return( 0 );
	}

/*
============================================================
	system

	ここに来るキーは検出する位置のタッチ情報が入っている
============================================================
*/
	public long sys_key_ctrl( Int32 idx, out long up_key )
	{
		// Returns the held-key bitmask and sets up_key to the keys released inside their area. It
		// returns -1 while sys_key_req_wait counts down, but the buffers are still consumed and
		// up_key is still set in that case.
		Int32	loop;
		long	off_key;
		long	on_key;
		long	_up_key;


		// After two idle samples the analog direction state and every pending press are discarded
		// before the merge.
		if ( touch_posi_ctrl() == 0 ) {
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;
			for( loop=0; loop<2; loop++ ) {
				sys_on_key_buff[loop] = 0;
			}
		}
		on_key = _up_key = off_key = 0;
		for( loop=0; loop<2; loop++ ) {
			on_key |= sys_on_key_buff[loop];
			off_key |= sys_off_key_buff[loop];
			_up_key |= up_sys_key_buff[loop];
		}

		/* off キー 新しいキー情報があるから残さないよ */
		end_off_key = on_key & off_key;
		// A key both pressed and released since the last call, e.g. a tap with bit 0x10 in both on
		// and off, stays in on_key for this frame and is kept in end_off_key so sys_key_ctrl_end
		// can clear it afterwards; without this a tap shorter than a frame would never be seen.
		off_key &= ~end_off_key;

		/* off と on を考慮 */
		on_key &= ~off_key;

		// A release only counts as an up event when the key is still reported as held this frame.
		up_key = on_key & _up_key;

		/* チェックしたキーをリセット */
		/* 通じるキーはon */
		for( loop=0; loop<2; loop++ ) {
			// Released keys leave the on buffers and the off and up buffers are emptied, so each
			// event is handled by one call only.
			sys_on_key_buff[loop] &= ~off_key;

			sys_off_key_buff[loop] = 0;
			up_sys_key_buff[loop] = 0;
		}

		/* 複数回ヒットを無くす処理 */
		if ( shared_data.sys_key_req_wait > 0 ) {
			// Callers receive -1 instead of keys until the wait reaches zero, and the touch
			// handlers ignore input while it is nonzero.
			shared_data.sys_key_req_wait--;
			return( (long)-1 );
		}

		return( on_key );
	}
/*
============================================================
	sys系キーのオンを許可する終了ね
============================================================
*/
	public void	sys_key_ctrl_end()
	{
		// Removes the same-frame taps kept by sys_key_ctrl from both on buffers, so a tap reads as
		// held for exactly one frame; it belongs after that frame's key handling.
		Int32	loop;


		for( loop=0; loop<2; loop++ ) {
			sys_on_key_buff[loop] &= ~end_off_key;
		}
	}

/////////////////////////////////////
///////////////////////////////////
//画面の初期化
/////////////////////////////////
////////////////////////////////
public void	sys_key_work_init(
)
{

	// Resets the key buffers and every touch area to the unregistered state. Off buffers are set
	// to -1, all bits, so every key reads as released at the next merge.
	Int32	loop;
	Int32	i;

	touch_ctrl_init();
	/* pc debug  ここから */
	sys_on_key_buff[0] = 0;
	sys_off_key_buff[0] = -1;

	sys_on_key_buff[1] = 0;
	sys_off_key_buff[1] = -1;
	/* pc debug  ここまで */

	last_sys_key_buff[0] = 0;
	last_sys_key_buff[1] = 0;
	up_sys_key_buff[0] = 0;
	up_sys_key_buff[1] = 0;

	sys_key_buff_idx = 0;

	//入力方向のワークをチェック

	for( loop=0; loop<KEY_ALL_WORK_IDX; loop++ ) {

		// Columns 0 to 7 hold the live and clipped rectangles; -1 in column 0 is what the hit
		// tests treat as no area.
		for( i=0; i<8; i++ ) {
			sys_button_key[loop,i] = -1;
		}
		sys_key_ana[loop,0] = 0;
		sys_key_ana[loop,1] = 0;

		for( i=0; i<3; i++ ) {
			for( int j=0; j<2; j++ ) {
				sys_button_set_move[loop,i,j] = -1;
			}
		}

		sys_key_proc[loop] = 0;
		sys_key_draw_proc[loop] = 0;
		sys_button_set_idx[loop] = -1;

/////////////////////////
		sys_button_key[loop,KEY_DIR_SC_UP] = -1;
/////////////////////////

	}

	// Called with -1 and 0, as sys_key_req_sub does after each request.
	sys_key_req_num_tag( ( (Int32)(-1) ), 0 );

	check_dim_key_init();
	check_dim_key_csr_init() ;

	return;
}

/////////////////////////////////////
///////////////////////////////////
//画面の初期化
/////////////////////////////////
////////////////////////////////
public void	sys_key_init(int sx,int sy)
{
	// Screen size is only replaced when sx is not -1. sys_key_work_init repeats touch_ctrl_init,
	// so touch state ends reset either way. sys_katamuki_init receives 11 and 9.
	dim_key_work_init();
	icade_init();
	touch_ctrl_init();
	if( sx != (Int32)(-1)  ) {
		SysScreenSizeX = sx;
		SysScreenSizeY = sy;
	}
	sys_key_work_init();
	drag_area_init();

	sys_key_spd_x = sys_key_spd_y = 0;

	sys_katamuki_init(9 * 2 - 7, 9);

	return;
}

public void	sys_key_all_draw_proc() {
	int				i;

	for( i=0; i<KEY_ALL_WORK_IDX; i++ ){
		switch( sys_key_draw_proc[i] ) {
			case	0:
				break;

			case	1:
				break;

			case	2:
				break;
		}
	}
}

/////////////////////////////////////
///////////////////////////////////
//リクエスト
/////////////////////////////////
////////////////////////////////
public void	sys_key_req(
Int32	key_dir,
Int32	x,
Int32	y,
Int32	szx,
Int32	szy,
Int32	draw_prog,
Int32	proc_prog
)
{
	// With the size correction flag set, a width or height from 1 up to USER_KEY_BUTTON_MAX-1 is
	// enlarged to that value, and the origin moves back by half the growth to keep the area
	// centred. With a limit of 64, x=100 and width 40 give (64-40)>>1 = 12, so x becomes 88 and
	// the width 64. Sizes of 0 or below, including the -1 clear request, pass unchanged.
	if(gameLibWork.sys_key_req_hosei_flg!=0){
		Int32 HOSEI_SZ=USER_KEY_BUTTON_MAX;
		if( ( szx > 0 ) && ( szx < HOSEI_SZ ) ) {
			x -= (HOSEI_SZ-szx)>>1;
			szx = HOSEI_SZ;
		}
		if( ( szy  > 0 ) && ( szy < HOSEI_SZ ) ) {
			y -= (HOSEI_SZ-szy)>>1;
			szy = HOSEI_SZ;
		}
	}
	sys_key_req_sub( key_dir, x, y, szx, szy, 0, 0, draw_prog, proc_prog );
	return;
}

/////////////////////////////////////
///////////////////////////////////
//リクエスト
/////////////////////////////////
////////////////////////////////
public void	sys_key_reqS(
Int32	key_dir,
Int32	x,
Int32	y,
Int32	szx,
Int32	szy,
Int32	draw_prog,
Int32	proc_prog
)
{
	// Takes coordinates at half scale and doubles all four before the size correction in
	// sys_key_req.
	sys_key_req( key_dir,
		x*2,
		y*2,
		szx*2,
		szy*2,
		draw_prog,
		proc_prog );
	return;
}

//アナログ
public void	sys_key_req_ana(
Int32	key_dir,
Int32	x,
Int32	y,
Int32	szx,
Int32	szy,
Int32	ana_x,
Int32	ana_y,
Int32	draw_prog,
Int32	proc_prog
)
{
	// Registers an area with analog values and skips the size correction applied by sys_key_req.
	sys_key_req_sub( key_dir, x, y, szx, szy, ana_x, ana_y, draw_prog, proc_prog );
	return;
}

/// <summary>
/// A non-negative key_dir handles one area after adding the draw offset. Negative values act on all
/// KEY_DIR_MAX areas: -2 only marks each for release, -3 clears the marked ones, and -1, -5 or any
/// other negative value rewrites every area with the given geometry.
/// </summary>
public void	sys_key_req_sub(
Int32	key_dir,
Int32	x,
Int32	y,
Int32	szx,
Int32	szy,
Int32	ana_x,
Int32	ana_y,
Int32	draw_prog,
Int32	proc_prog
)
{

	Int32	st;
	Int32	ana_no;
	Int32	rx = x;
	Int32	ry = y;

	Int32	dir;
	Int32	i;

	Int32	_szx = szx;
	Int32	_szy = szy;
	Int32	_ana_x = ana_x;
	Int32	_ana_y = ana_y;


	/*リクエスト範囲リセット対策*/
	if( key_dir < 0 ){
		// Bulk requests use raw coordinates, without draw_ofx or draw_ofy.
		i	= 0;
		dir = KEY_DIR_MAX;
		switch( key_dir ){
			case	-5:
				break;

			case	-1:
				/* なにもしない */
				break;

			case	-2:
				for( ; i<dir; i++ )  {
					sys_req_release_req[i] = 1;
				}
				return;	// 处理完毕

			case	-3:
				for( ; i<dir; i++ ) {
					if ( sys_req_release_req[i] != 0 ) {
						// Each marked area is cleared through sys_key_req with all geometry set to
						// -1, and its mark is dropped.
						sys_key_req(	(Int32)i,
							(Int32)(-1),
							(Int32)(-1),
							(Int32)(-1),
							(Int32)(-1),
							(Int32)0,
							(Int32)0 );
						sys_req_release_req[i] = 0;
					}
				}
				return;

			default:
				/* マイナスの値 */	/* ダメ*/
				break;
		}

	}
	else{
		x   += (Int32)draw_ofx;
		y   += (Int32)draw_ofy;
		rx	 = x;
		ry	 = y;
		i	 = key_dir;
		dir	 = key_dir+1;
	}

	// Per-area values are restored at the top of every pass because the clipping below rewrites
	// them.
	for( ; i<dir; i++ ) {
		Int32	clr_x;
		Int32	clr_y;

		clr_x = clr_y = 0;

		x = rx;
		y = ry;
		szx = _szx;
		szy = _szy;
		ana_x = _ana_x;
		ana_y = _ana_y;

		sys_req_release_req[i] = 0;

		// st records whether the area was unregistered before this request; only then is its press
		// state in sys_button_set_idx reset at the end, so re-registering a held area keeps its
		// press.
		st = 0;
		/* リクエストされていない所だけ初期化 */
		if( sys_button_key[i,0] == -1 ) {
			st = 1;
		}
		// Any geometry other than all four -1 registers the area; all four -1 clears it.
		if(( x != -1) || ( y != -1) || ( szx != -1) || ( szy != -1) ) {
			/* 画面の端をカバー */
			if( x < - screen_ofx ) {
				// Areas starting left of or above -screen_ofx or -screen_ofy are cut to start
				// there; e.g. with screen_ofx 0, x=-10 and width 50 become x=0 and width 40 with
				// clr_x=-10, and column 8 later stores 10 as the amount cut.
				szx = szx + x - (- (Int32)(screen_ofx) );
				clr_x = (Int32)( x - (- (Int32)(screen_ofx) ) );

				x   = - (Int32)(screen_ofx);
			}
			if( y < - screen_ofy ) {
				szy = szy + y - (- (Int32)(screen_ofy));
				clr_y = (Int32)( y - (- (Int32)(screen_ofy)) );

				y   = - (Int32)(screen_ofy);
			}
		}
		else {
			/* 初期化 */		/* たまに落ちるから保険をかけとく */
			if (  (i >= KEY_DIR_ANA_ALL) && (i <= KEY_DIR_ANA_ALL4 )  ) {
				// Clearing an analog area resets its gauge values and its current move point;
				// ana_no counts from KEY_DIR_ANA_ALL.
				ana_no = i - KEY_DIR_ANA_ALL;

				gameWork.analog_gage_x = 0;
				shared_data.analog_gage_y = 0;
				shared_data.analog_gage_x_w[ana_no] = 0;
				shared_data.analog_gage_y_w[ana_no] = 0;

				sys_button_set_move[i,2,0] = -1;
				sys_button_set_move[i,2,1] = -1;
			} else if ( i == KEY_DIR_MOVE ) {
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
			}

			// Unless key_dir is -5, the cleared key's bit is set in both off buffers and removed
			// from both on buffers, so it reads as released at the next merge.
			if( key_dir != -5 ) {
				sys_off_key_buff[0] |= key_idx_flg_tbl[i];
				sys_off_key_buff[1] |= key_idx_flg_tbl[i];

				sys_on_key_buff[0] &= ~key_idx_flg_tbl[i];
				sys_on_key_buff[1] &= ~key_idx_flg_tbl[i];
			}
		}


		// Columns 4 to 7 keep the clipped rectangle and 8 to 9 the clip amounts. For a clear
		// request, columns 0 to 3 become -1, which removes the area from every hit test.
		sys_button_key[i,4]  = x;
		sys_button_key[i,5]  = y;
		sys_button_key[i,6]  = szx;
		sys_button_key[i,7]  = szy;
		sys_button_key[i,8]  = -clr_x;
		sys_button_key[i,9]  = -clr_y;

		sys_button_key[i,0] = x ;
		sys_button_key[i,1] = y ;

		sys_key_ana[i,0] = ana_x;
		sys_key_ana[i,1] = ana_y;

		sys_button_key[i,2] = szx;
		sys_button_key[i,3] = szy;

		if( st!= 0 ) {
			sys_button_set_idx[i] = -1;
		}

		// Handler program 1 selects key_on_proc_menu, 2 key_on_proc and 3 key_on_proc_ana in the
		// touch handlers, and 0 calls none. Column 11 stores key_dir as passed, which is negative
		// for bulk requests.
		sys_key_proc[i] = proc_prog;
		sys_key_draw_proc[i] = draw_prog;

////////////////////////
		sys_button_key[i,11] = key_dir;
////////////////////////
		sys_button_key[i,KEY_DIR_SC_UP] = sys_key_req_num;
////////////////////////
		sys_button_key[i,KEY_DIR_SC_DN] = sys_key_req_tag;
////////////////////////
		sys_button_key[i,14] = 2;
	}

	sys_key_req_num_tag( ( (Int32)(-1) ), 0 );
	return;
}


/////////////////////////////////////
///////////////////////////////////
//リクエスト
/////////////////////////////////
////////////////////////////////
public void	sys_key_req_init()
{
	// Sends an off event to the handler of every registered area, then empties the key buffers as
	// sys_key_work_init does and cancels any request wait; the areas stay registered.
	Int32	i;

	touch_ctrl_init();
	for( i=0; i<KEY_ALL_WORK_IDX; i++ ) {
		if( sys_button_key[i,0] != -1 ) {
			switch( sys_key_proc[i] ) {
				case	0:
					break;

				case	1:
					key_on_proc_menu( i, SYS_KEY_BUTTON_OFF );
					break;

				case	2:
					key_on_proc( i, SYS_KEY_BUTTON_OFF );
					break;

				case	3:
					key_on_proc_ana( i, SYS_KEY_BUTTON_OFF );
					break;
			}
		}
	}

	sys_on_key_buff[0] = 0;
	sys_off_key_buff[0] = -1;

	sys_on_key_buff[1] = 0;
	sys_off_key_buff[1] = -1;

	last_sys_key_buff[0] = 0;
	last_sys_key_buff[1] = 0;

	up_sys_key_buff[0] = 0;
	up_sys_key_buff[1] = 0;

	shared_data.sys_key_req_wait = 0;

	return;
}


/////////////////////////////////////
///////////////////////////////////
//リクエスト
/////////////////////////////////
////////////////////////////////
public void	sys_key_release(
Int32	key_dir
)
{
	// Indices outside 0 to KEY_ALL_WORK_IDX-1 are ignored. Unlike a clear through sys_key_req_sub,
	// this leaves the key buffers, draw program and press state untouched.
	Int32	idx;
	Int32			i;

	idx = key_dir;
	if ( ( idx >= 0 ) && ( idx < KEY_ALL_WORK_IDX ) ) {

		for( i=0; i<8; i++ ) {
			sys_button_key[idx,i] = -1;
		}

		for( i=0; i<3; i++ ) {
			for( int j=0; j<2; j++ ) {
				sys_button_set_move[idx,i,j] = -1;
			}
		}

		sys_key_proc[idx] = 0;
	}
	return;
}


/////////////////////////////////////
///////////////////////////////////
//押されたかの確認
/////////////////////////////////
////////////////////////////////
public void	sys_key_button_on(
Int32	x,
Int32	y,
Int32	mode
)
{
	// Touch-down handler. Mode 0 only collects the bits of every area under the point in
	// in_key_work; any other mode presses the first area hit and returns.
	Int32	i;
	Int32	idx;

	Int32	rx;
	Int32	ry;

	/* 入力された座標からワークのインデックスを検索 */
	idx = touch_posi_idx_chk( (Int32)x, (Int32)y, (Int32)mode );
	if ( idx == (Int32)(-1) ) {
		/* 空きインデックスが無かった場合はなにもしない */
		return;
	}
	// No press is taken while a request wait is pending.
	if ( shared_data.sys_key_req_wait != 0 ) {
		return;
	}
	rx = x;
	ry = y;

	/* タッチワークのインデックスが未使用か */
	if ( idx != (Int32)(-1) ) {
		if ( mode != 0 ) {
			sys_buton_old_posi[idx,0] = rx;
			sys_buton_old_posi[idx,1] = ry;
			sys_buton_old_posi[idx,2] = -1;

			// icade_btn_on_cnt is capped at 2 on every non-test touch.
			if( icade_btn_on_cnt > 2 ){
				icade_btn_on_cnt=2;
			}
		}

		for( i=0; i<gameSystem.KEY_ALL_WORK_IDX; i++ ) {
			if( ( sys_button_key[i,0] != -1 ) &&
				( ( sys_button_key[i,0] <= rx ) &&
					( rx <= ( sys_button_key[i,0] + sys_button_key[i,2] ) ) &&
					( sys_button_key[i,1] <= ry ) &&
					( ry <= ( sys_button_key[i,1] + sys_button_key[i,3] ) ) ) ) {

				/* ここで処理 */
				if ( mode != 0 ) {
					sys_buton_old_posi[idx,2] = i;

					// Row 0 of sys_button_set_move is the touch-down point and row 1 is cleared.
					// Row 2, the current point, is only seeded when the area was idle.
					sys_button_set_move[i,0,0] = (Int32)x;
					sys_button_set_move[i,0,1] = (Int32)y;

					sys_button_set_move[i,1,0] = -1;
					sys_button_set_move[i,1,1] = -1;


					if( sys_button_set_idx[i] == -1 ) {
						sys_button_set_move[i,2,0] = (Int32)x;
						sys_button_set_move[i,2,1] = (Int32)y;
					}

					switch( sys_key_proc[i] ) {
						case	0:
							break;

						case	1:
							key_on_proc_menu( i, SYS_KEY_BUTTON_ON );
							break;

						case	2:
							key_on_proc( i, SYS_KEY_BUTTON_ON );
							break;

						case	3:
							key_on_proc_ana( i, SYS_KEY_BUTTON_ON );
							break;

					}
					// The press cancels a pending release in both buffer halves and is added to
					// the current half. last_sys_key_buff remembers which key this touch holds, so
					// a later release can clear it even away from the area.
					sys_off_key_buff[sys_key_buff_idx]					&= ~key_idx_flg_tbl[i];
					sys_off_key_buff[( sys_key_buff_idx + 1 )&1]		&= ~key_idx_flg_tbl[i];

					sys_on_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[i];

					last_sys_key_buff[idx] = key_idx_flg_tbl[i];

					sys_button_set_idx[i] = gameSystem.SYS_KEY_BUTTON_ON;
					return;
				}
				else		/* テストモード */
				{
					in_key_work |= key_idx_flg_tbl[i];
				}
			}
		}
	}
	return;
}

/////////////////////////////////////
///////////////////////////////////
//押されたかの確認
/////////////////////////////////
////////////////////////////////
public void	sys_key_button_move(
Int32	x,
Int32	y,
Int32	mode
)
{
	// Touch-drag handler. It compares the area under the point with the one stored for this touch
	// and releases the area the finger left. It then either continues a drag on the new area or,
	// for direction areas, starts a fresh press.
	Int32	i;
	Int32	idx;
	Int32	idx2;

	Int32	rx;
	Int32	ry;

	Int32	check_flg;

	Int32	idx_old;

	/* 入力された座標からワークのインデックスを検索 */
	idx = touch_posi_idx_chk( (Int32)x, (Int32)y, (Int32)mode );
	if ( idx == (Int32)(-1) ) {
		/* 空きインデックスが無かった場合はなにもしない */
		return;
	}
	if ( shared_data.sys_key_req_wait != 0 ) {
		return;
	}

	rx = x;
	ry = y;

	check_flg = 0;

	i = 0;
	idx2 = -1;
	// Stops at the first area containing the point, so overlapping areas resolve to the lowest
	// index.
	for( ; ( ( i<gameSystem.KEY_ALL_WORK_IDX ) && ( ( idx2 == -1 ) ) ); i++ ) {
		if( ( sys_button_key[i,0] != -1 ) &&
			( ( sys_button_key[i,0] <= rx ) &&
				( rx <= ( sys_button_key[i,0] + sys_button_key[i,2] ) ) &&
				( sys_button_key[i,1] <= ry ) &&
				( ry <= ( sys_button_key[i,1] + sys_button_key[i,3] ) ) ) ) {
			idx2 = i;
		}
	}

	idx_old = -1;
	if ( idx2 != -1 ) {
		if ( touch_posi_work[(Int32)idx,4] == idx2 ) {
			/* 変化のない所は何もしない */
/* mode が重要 */
		}
		else {
			idx_old = (Int32)touch_posi_work[(Int32)idx,4];
		}
	}
	else {
		// With no area under the finger and none stored, every area within 320 pixels on both axes
		// is released; the distance is 0 on an axis the point already spans. E.g. a point 310
		// right of an area and inside its height releases it, while 330 right does not.
		idx_old = (Int32)touch_posi_work[(Int32)idx,4];

		if ( ( idx_old != gameSystem.KEY_DIR_MOVE ) && ( idx_old == -1 ) ) {
			for( i=0; i<gameSystem.KEY_ALL_WORK_IDX; i++ ) {
				if( sys_button_key[i,0] != -1 ) {
					Int32 xw;
					Int32 yw;
					xw = yw = 0;

					if ( rx < sys_button_key[i,0] ) {
						xw = (Int32)( sys_button_key[i,0] - rx );
					}
					else if ( rx > ( sys_button_key[i,0] + sys_button_key[i,2] ) ) {
						xw = (Int32)( rx - ( sys_button_key[i,0] + sys_button_key[i,2] ) );
					}
					if ( ry < sys_button_key[i,1] ) {
						yw = (Int32)( sys_button_key[i,1] - ry );
					}
					else if ( ry > ( sys_button_key[i,1] + sys_button_key[i,3] ) ) {
						yw = (Int32)( ry - ( sys_button_key[i,1] + sys_button_key[i,3] ) );
					}

					if ( ( xw < 320 ) && ( yw < 320 ) ) {
						sys_button_set_move[i,1,0] = (Int32)x;
						sys_button_set_move[i,1,1] = (Int32)y;

						sys_button_set_move[i,2,0] = (Int32)x;
						sys_button_set_move[i,2,1] = (Int32)y;

						switch( sys_key_proc[i] ) {
						case	0:
							break;

						case	1:
							key_on_proc_menu( i, SYS_KEY_BUTTON_OFF );
							break;

						case	2:
							key_on_proc( i, SYS_KEY_BUTTON_OFF );
							break;

						case	3:
							key_on_proc_ana( i, SYS_KEY_BUTTON_OFF );
							break;
						}

						sys_off_key_buff[sys_key_buff_idx] 	|= key_idx_flg_tbl[i]|last_sys_key_buff[idx];
						last_sys_key_buff[idx] = 0;

						sys_button_set_idx[i] = -1;

						sys_buton_old_posi[idx,2] = -1;
					}
				}
			}
		}
	}

	/* ワークが移動方向ワークと更新する為のチェック */
	if ( idx_old == gameSystem.KEY_DIR_MOVE ) {
		// Leaving the KEY_DIR_MOVE area does not release it; the drag keeps targeting that area
		// instead.
		idx_old = -1;
		idx2 = gameSystem.KEY_DIR_MOVE;
	}
/* 古いタッチの位置は常に記録 */
	sys_buton_old_posi[idx,0] = rx;
	sys_buton_old_posi[idx,1] = ry;
	sys_buton_old_posi[idx,2] = -1;
	// The area the touch moved away from gets an off event, and its bit, plus the key this touch
	// last held, is queued as released.
	if ( ( idx_old != -1 ) && ( mode != 0 ) ) {
		i = idx_old;
		sys_button_set_move[i,1,0] = (Int32)x;
		sys_button_set_move[i,1,1] = (Int32)y;

		sys_button_set_move[i,2,0] = (Int32)x;
		sys_button_set_move[i,2,1] = (Int32)y;

		switch( sys_key_proc[i] ) {
			case	0:
				break;

			case	1:
				key_on_proc_menu( i, SYS_KEY_BUTTON_OFF );
				break;

			case	2:
				key_on_proc( i, SYS_KEY_BUTTON_OFF );
				break;

			case	3:
				key_on_proc_ana( i, SYS_KEY_BUTTON_OFF );
				break;
		}

		sys_off_key_buff[sys_key_buff_idx] 	|= key_idx_flg_tbl[i]|last_sys_key_buff[idx];
		last_sys_key_buff[idx] = 0;

		sys_button_set_idx[i] = -1;

		sys_buton_old_posi[idx,2] = -1;
	}


	// The containment test is repeated because idx2 may be KEY_DIR_MOVE carried over from a drag
	// outside it. Outside it horizontally, the code falls through to recording the point; inside
	// horizontally but outside vertically, it returns with nothing done.
	if ( idx2 != -1 ) {
		i = idx2;
		if( ( sys_button_key[i,0] <= rx ) &&
			( rx <= ( sys_button_key[i,0] + sys_button_key[i,2] ) ) ) {
			if( ( sys_button_key[i,1] <= ry ) &&
				( ry <= ( sys_button_key[i,1] + sys_button_key[i,3] ) ) ) {

/* ボタン登録 */
/* 種火団の場合はちょっと特殊 */
				if ( mode != 0 ) {
					/* 種火団パネルだけアナログで動かせるようにしています */
					/* 種火団ボタンのアナログキー表示をタッチ操作で動かせるようにアナログキーにしてみました */

					if ( ( key_idx_flg_tbl[i] & gameSystem._KEY_DIR_MOVE ) != 0 ) {
						// Areas carrying the _KEY_DIR_MOVE bit that are not yet in the move state
						// are handed to sys_key_button_on as a new press.
						if ( ( sys_button_set_idx[i] == -1 ) || ( ( sys_button_set_idx[i] & gameSystem.SYS_KEY_BUTTON_MOVE ) == 0 ) )	{
							
							sys_key_button_on(
								(Int32)rx,
								(Int32)ry,
								mode );
							return;
						}
					}
					
					if ( ( key_idx_flg_tbl[i] & gameSystem._KEY_DIR_MOVE ) == 0 ) {

						// Other areas continue a drag only when their state already has
						// SYS_KEY_BUTTON_MOVE set; otherwise the move is ignored.
						if ( ( sys_button_set_idx[i] == -1 ) || ( ( sys_button_set_idx[i] & gameSystem.SYS_KEY_BUTTON_MOVE ) == 0 ) ){
							return;
						}
					}

					// The key is reported as held and remembered for this touch. The area is
					// switched to the move state, and its handler gets a move event with the
					// current point.
					sys_on_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[i];
					last_sys_key_buff[idx] = key_idx_flg_tbl[i];

					sys_button_set_idx[i] = gameSystem.SYS_KEY_BUTTON_MOVE;

					sys_button_set_move[i,2,0] = (Int32)x;
					sys_button_set_move[i,2,1] = (Int32)y;


					switch( sys_key_proc[i] ) {
						case	0:
							break;

						case	1:
							key_on_proc_menu( i, SYS_KEY_BUTTON_MOVE );
							break;

						case	2:
							key_on_proc( i, SYS_KEY_BUTTON_MOVE );
							break;

						case	3:
							key_on_proc_ana( i, SYS_KEY_BUTTON_MOVE );
							break;
					}

					sys_buton_old_posi[idx,2] = i;
				}
				else		/* テストモード */
				{
					in_key_work |= key_idx_flg_tbl[i];
				}
			}
			return;
		}
	}


	// Records the point when no area took the drag.
	if ( mode != 0 ) {
		sys_buton_old_posi[idx,0] = rx;
		sys_buton_old_posi[idx,1] = ry;
		sys_buton_old_posi[idx,2] = -1;
	}

	return;
}

/////////////////////////////////////
///////////////////////////////////
//押されたかの確認
/////////////////////////////////
////////////////////////////////
public void	sys_key_button_off(
Int32	x,
Int32	y,
Int32	mode
)
{
	// Touch-up handler. It finds the area being released, first by position and then by the area
	// stored for this touch, and sends it an off event; an up event is queued only when the finger
	// is still inside the area.
	Int32	i;
	Int32	idx;

	Int32	rx;
	Int32	ry;

	Int32	hit_idx;
	Int32	ck_idx;

	/* 入力された座標からワークのインデックスを検索 */
	idx = touch_posi_idx_chk( (Int32)x, (Int32)y, (Int32)mode );
	if ( idx == (Int32)(-1) ) {
		/* 空きインデックスが無かった場合はなにもしない */
		return;
	}
	if ( shared_data.sys_key_req_wait != 0 ) {
		return;
	}
	rx = x;
	ry = y;

/* 古いタッチの位置は常に記録 */
	if ( mode != 0 ) {
		sys_buton_old_posi[idx,0] = rx;
		sys_buton_old_posi[idx,1] = ry;
	}

	i = 0;
	hit_idx = -1;
	ck_idx = -1;
	for( ; ( ( i<gameSystem.KEY_ALL_WORK_IDX ) && ( hit_idx == -1 ) ); i++ ) {
		if( ( sys_button_key[i,0] != -1 ) &&
			( ( sys_button_key[i,0] <= rx ) &&
				( rx <= ( sys_button_key[i,0] + sys_button_key[i,2] ) ) &&
				( sys_button_key[i,1] <= ry ) &&
				( ry <= ( sys_button_key[i,1] + sys_button_key[i,3] ) ) ) ) {

			hit_idx = i;
			ck_idx = i;
		}
	}
	// This fallback to the stored area lets a finger that slid off a button still release it.
	if ( hit_idx == -1 ) {
		hit_idx = (Int32)sys_buton_old_posi[idx,2];
	}

	if ( hit_idx == -1 ) {
		/* ボタンが当たらないので、離されたと判定 */
		i = 0;
		for( ; i<gameSystem.KEY_ALL_WORK_IDX; i++ ) {
			if( sys_button_key[i,0] != -1 ) {
				Int32 xw;
				Int32 yw;
				// Both distances start at 9999, so an area is released here only when the point
				// lies outside it on both axes within 160 pixels, e.g. 50 left and 30 above. A
				// point straight below an area leaves it untouched.
				xw = yw = 9999;

				if ( rx < sys_button_key[i,0] ) {
					xw = (Int32)( sys_button_key[i,0] - rx );
				}
				else if ( rx > ( sys_button_key[i,0] + sys_button_key[i,2] ) ) {
					xw = (Int32)( rx - ( sys_button_key[i,0] + sys_button_key[i,2] ) );
				}
				if ( ry < sys_button_key[i,1] ) {
					yw = (Int32)( sys_button_key[i,1] - ry );
				}
				else if ( ry > ( sys_button_key[i,1] + sys_button_key[i,3] ) ) {
					yw = (Int32)( ry - ( sys_button_key[i,1] + sys_button_key[i,3] ) );
				}

				if ( ( xw < 160 ) && ( yw < 160 ) ) {
					sys_button_set_move[i,1,0] = (Int32)x;
					sys_button_set_move[i,1,1] = (Int32)y;

					sys_button_set_move[i,2,0] = (Int32)x;
					sys_button_set_move[i,2,1] = (Int32)y;

					switch( sys_key_proc[i] ) {
						case	0:
							break;

						case	1:
							key_on_proc_menu( i, SYS_KEY_BUTTON_OFF );
							break;

						case	2:
							key_on_proc( i, SYS_KEY_BUTTON_OFF );
							break;

						case	3:
							key_on_proc_ana( i, SYS_KEY_BUTTON_OFF );
							break;
					}

					sys_off_key_buff[sys_key_buff_idx] 	|= key_idx_flg_tbl[i]|last_sys_key_buff[idx];
					last_sys_key_buff[idx] = 0;

					sys_button_set_idx[i] = -1;

					sys_buton_old_posi[idx,2] = -1;
				}
			}

		}

		return;
	}

	if ( hit_idx != -1 ) {
		i = hit_idx;

		/* 処理されたのでワークを初期化 */

		if ( idx != -1 ) {
			// The touch slot is freed first, so its column 4 no longer names an area for later
			// moves of this slot.
			touch_posi_idx_free( (Int32)idx );
		}


		if ( mode != 0 ) {
			sys_button_set_move[i,1,0] = (Int32)x;
			sys_button_set_move[i,1,1] = (Int32)y;

			sys_button_set_move[i,2,0] = (Int32)x;
			sys_button_set_move[i,2,1] = (Int32)y;

			switch( sys_key_proc[i] ) {
				case	0:
					break;

				case	1:
					key_on_proc_menu( i, SYS_KEY_BUTTON_OFF );
					break;

				case	2:
					key_on_proc( i, SYS_KEY_BUTTON_OFF );
					break;

				case	3:
					key_on_proc_ana( i, SYS_KEY_BUTTON_OFF );
					break;
			}

			sys_off_key_buff[sys_key_buff_idx] 	|= key_idx_flg_tbl[i]|last_sys_key_buff[idx];
			last_sys_key_buff[idx] = 0;

			sys_button_set_idx[i] = -1;

			sys_buton_old_posi[idx,2] = -1;

/* 複数回反応を臭くするためのチェック */
			if( ck_idx >= 0 ) {
				// ck_idx is set only by the position hit, so a release reached through the
				// stored-area fallback gives no up event; sys_key_ctrl reports the bit only if the
				// key is still held.
				up_sys_key_buff[idx] |= key_idx_flg_tbl[i];
			}
		}
		else		/* テストモード */
		{
			// Test mode collects released area bits in out_key_work.
			out_key_work |= key_idx_flg_tbl[hit_idx];
		}
	}

	return;
}
}
