/*
 * Builds, drives and draws the quest menu, and keeps the six accepted-quest slots held in
 * app.scr_hensu[1251..1256]. quest_list_make filters table quests by packed conditions against
 * app.scr_hensu and app.scr_flg, then appends up to five generated entries numbered 9000+n.
 * menu_mission_init must run first, because menu_mission_ctrl and menu_mission_draw both read
 * app.have_item_list[app.itemIdx] and switch on the shared app.selUse state. Accepting or
 * cancelling goes through quest_accept and quest_cancel, which update the slots and the per-quest
 * state that the next list build reads. The remaining helpers handle experience and rank, random
 * quest picks, and map and monster checks.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public partial class gameSystem  {	

	/// <summary>
	/// Counts the quests to show and, when list is not null, also writes their ids into it; called
	/// with null it only counts. The caller's array must hold at least the returned count. Quests
	/// are scanned in the order of quest_narabi_tbl[0] and then quest_narabi_tbl[1].
	/// </summary>
	private int quest_list_make( GameLib app, short[] list )
	{
		int					count;
		int					count2;
		short				i, j;
		short				c, go;
		int					size;
		int					nn;
		int	sw ;
		int	no;
		int	ok = 0 ;
		// Quest ids that get special treatment after the first qualifying quest has set ok; see
		// the ok branches below.
		int[] tbl = new int[]{			KEY_DIR_7,KEY_DIR_8,KEY_DIR_9,KEY_DIR_10	};
		
		count = 0 ;
		
		go = 0 ;

		for(nn = 0 ; nn < 2 ; nn++)
		{
			count2 = quest_narabi_tbl[nn].Length ;
			
			for( c = 0 ; c < count2 ; c++ )
			{
				// 9999 is the "did not qualify" sentinel, checked after the condition scan.
				i = 9999 ;
				
				// Quests whose flag at 400+id equals 2 are skipped outright.
				if( app.scr_flg[400+quest_narabi_tbl[nn][c]] != 2 )
				{
					if(quest_narabi_tbl[nn][c] < quest_make_tbl.Length){
					
					sw = 0 ;
					
					size = quest_make_tbl[quest_narabi_tbl[nn][c]].Length ;
					
					if( size > 0 )
					{
						for( j = 0 ; j < size ; j++ )
						{
							// Each condition packs an opcode in the top four bits, an index in
							// bits 16 to 27 and a value in the low 16 bits. For example, index
							// field 0x012 with value 5 gives idx 18 and val 5.
							long	a = quest_make_tbl[quest_narabi_tbl[nn][c]][j]&0xF0000000L;
							int		idx = (quest_make_tbl[quest_narabi_tbl[nn][c]][j] >> 16 ) & 0xfff ;
							int		val = quest_make_tbl[quest_narabi_tbl[nn][c]][j]&0xffff;
							
							// Every case sets sw to 1 when its comparison fails, so a quest is
							// listed only if all of its conditions hold. The bare numeric labels
							// are further values of the same top-nibble opcode.
							switch(a){
							case _KEY_DIR_14:
								if(app.scr_hensu[idx] < val){
									sw = 1 ;
								}
								break;
							case _KEY_DIR_15:
								if(app.scr_hensu[idx] != val ){
									sw = 1 ;
								}
								break;
							case 805306368:
								if(app.scr_hensu[idx] > val ){
									sw = 1 ;
								}
								break;
							case _KEY_DIR_16:
								if(	app.scr_flg[idx] < val ){
									sw = 1 ;
								}
								break;
							case 1342177280:
								if(	app.scr_flg[idx] != val ){
									sw = 1 ;
								}
								break;
							case 1610612736:
								if(	app.scr_flg[idx] > val ){
									sw = 1 ;
								}
								break;
							case 1879048192:
								// Passes sint_bit_get a value split from val, namely the bits
								// above KEY_DIR_SC_UP masked by KEY_DIR_1, and a position equal to
								// the low 12 bits plus one; a zero result fails the condition.
								if(sint_bit_get( app, app.scr_hensu, idx, (val >> KEY_DIR_SC_UP ) & KEY_DIR_1 , (val & 0x0fff) + 1 ) == 0 ){
									sw = 1;
								}
								break;
							}
							// Stops at the first failing condition.
							if( sw == 1 ) break ;
						}
					}
					else
					{
						// A quest with an empty condition list is never listed.
						sw = 1 ;
					}
					
					if( sw == 0 )
					{
						i = quest_narabi_tbl[nn][c] ;
					}
					}
				}
				
				if( i != 9999 )
				{
					go = 1 ;
					
					// The first qualifying quest decides ok. It becomes 1 if its id is below
					// KEY_DIR_3 and its flag at 400+id is 0, or 2 if its id is in tbl and its flag
					// is 0. That first quest is itself listed.
					if( ok == 0 )
					{
						if( i < KEY_DIR_3 && app.scr_flg[400+i] == 0 )
						{
							ok = 1 ;
						}
						else {
							
							for(no = 0 ; no < tbl.Length ; no++){
								if( i == tbl[no] && app.scr_flg[400+i] == 0){
									ok = 2 ;
									break ;
								}
							}
							
						}
					}
					else if(ok == 1)
					{

						for(no = 0 ; no < tbl.Length ; no++){
							if( i == tbl[no] && app.scr_flg[400+i] != 1){
								break ;
							}
						}
						if(no < tbl.Length){
							go = 0 ;
						}					
					}
					else
						{

						for(no = 0 ; no < tbl.Length ; no++){
							if( i == tbl[no] && app.scr_flg[400+i] != 1){
								break ;
							}
						}
						if(no < tbl.Length){
							go = 0 ;
						}					
					}
					
					if( go != 0 )
					{
						if( list != null )
						{
							list[count++] = i ;
						}
						else
						{
							count++ ;
						}
					}
				}
			}
		}
		
		// Generated quests come after all table quests. Any nonzero state at 3600+n lists entry
		// 9000+n, so both the accepted state 2 and the cancelled state 1 keep it visible.
		for( i = 0 ; i < 5 ; i++ )
		{
			if( app.scr_hensu[3600 + i] != 0 )
			{
				if( list != null )
				{
					list[count++] = (short)(9000+i) ;
				}
				else
				{
					count++ ;
				}
			}
		}
		
		return (int)count ;
	}
	
	/// <summary>
	/// Resets every cursor and selection field, then builds the list into app.have_item_list before
	/// the drag list is set up, because drag_button_init uses the count as its item total with six
	/// rows visible.
	/// </summary>
	private void menu_mission_init( GameLib app )
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selUse = 0;
		app.selAsk = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.selOptSta = 0;
		app.selOpt = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.have_item_list_max = (short)quest_list_make( app, app.have_item_list ) ;
		shared_data.sys_window_flg |= KEY_DIR_18 ;
		
		app.scr_hensu[1250] = 0 ;
		
		image_ptn_set_name_png( app, "set", 1, worldmap_ptn, 444, 11, KEY_ALL_WORK_IDX ) ;
		
		// Held at 1 while the menu is open; menu_mission_ctrl clears it on exit.
		app.auto_quest_lock_flg = 1 ;
		
		drag_button_init(	0, 1, 165+53+155, 18+43, app.have_item_list_max, 6, 1, app.itemIdxSta ) ;
	}

	/// <summary>
	/// Runs one frame of input and does nothing while a dialog is open. app.selUse is the state: 0
	/// is the list, 1 is the detail view, 2 and 4 are yes/no windows that call quest_cancel and
	/// quest_accept, and 3 is the result message.
	/// </summary>
	private void menu_mission_ctrl( GameLib app )
	{
		int				i , i2;
		
		int				anaLockSw = 0 ;
		
		app.cptDrw |= 0x1000 ;

		if( app.dialogFlg == 0 )
		{
			// The back key leaves the menu from state 0. From state 3 it returns to 0, from 4 to
			// 1, and otherwise it steps selUse down by one (2 to 1, 1 to 0).
			if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 )
			{
				snd_req_sub( app , KEY_DIR_9 , 1 ) ;

				if( app.selUse == 0 ){

					app.scr_hensu[3] = KEY_DIR_30;

					app.scr_hensu[0] = 1 ;
					app.scr_hensu[4] = 1 ;

					app.not_flip_cnt = 3 ;

					image_delete( app, 1 );

					app.genFlg = 0 ;
					app.genCnt = 0 ;

					app.auto_quest_lock_flg = 0;
									
				}else if( app.selUse == 3 ){

					app.selUse = 0 ;
				
				}else if( app.selUse == 4 ){

					app.selUse = 1 ;
				
				}else{

					app.selUse -- ;
					
				}
			}
			else
			{
				anaLockSw = 0 ;
				// Touch-key selection is read only while none of the 0x4C9 held bits are set and
				// the list has focus.
				if( ( app.joyCnt & 0x4C9L ) == 0 && app.selUse == 0 )
				{
					if( ( app.joyTrg & 0xFC000L ) != 0 )
					{
						i = get_sc_key_idx( app.joyTrg & 0xFC000L ) ;
						
						if( app.selEqu != i )	// 左右のキーを押して反応してない場合は無視
						{
							app.selEqu = i ;
							
							snd_req_sub( app , KEY_DIR_8 , 1 ) ;
						}
						else
						{
							anaLockSw = 1 ;
						}
					}
				}

				if( app.selUse == 0 )
				{
					i = app.itemIdx ;

					// During analog or drag scrolling, the cursor keeps its offset inside the
					// visible window. For example, with itemIdx 7 and itemIdxSta 5 the offset is
					// 2, so if the start moves to 6 the cursor becomes 8.
					if( ( app.joy & _KEY_DIR_ANA_ALL3 ) != 0 && drag_button_stat_chk(0) == 0 ){
						
						i2 = app.itemIdx - app.itemIdxSta ;
						
						analog_item_start_idx_move( app, 2, 218, 220, 62, 0, (int)app.have_item_list_max, 6, 1, ref app.itemIdxSta ) ;
						
						app.itemIdx = app.itemIdxSta + i2 ;
						
						drag_button_idx_chk(0, app.itemIdxSta);
						
					}else{
						app.itemIdx = item_list_ctrl( app, app.itemIdx, app.itemIdxSta, 0, 6, 0 );
					}

					// item_csr_ctrl runs only when the list control left the cursor where it was.
					if( i == app.itemIdx && drag_button_stat_chk(0) == 0)
					{
						item_csr_ctrl( app, 6, (int)app.have_item_list_max, 1 );

						drag_button_idx_chk(0, app.itemIdxSta);
					}

					// A confirm press is taken only on a frame where the cursor did not move and
					// no drag is active, so one press cannot both move and select.
					if( drag_button_stat_chk(0) == 0 && i == app.itemIdx )
					{
						if( ( app.joyTrg & 0x400 ) != 0 )
						{
							snd_req_sub( app , KEY_DIR_9 , 1 ) ;

							app.selUse = 1 ;
							app.selAsk = 1 ;
							app.genFlg = 0 ;
							app.genCnt = 0 ;
							
							// If the quest already sits in a slot, the detail view opens in cancel
							// mode (selOptSta 1) with the first answer preset. Otherwise it opens
							// in accept mode with the second answer preset.
							i = quest_hen_idx_get( app, app.have_item_list[app.itemIdx] ) ;
							if( i >= 0 )
							{
								app.selOptSta = 1 ;
								app.selAsk = 0;
							}
							else
							{
								app.selOptSta = 0 ;
							}
						}
					}
				}
				else if( app.selUse == 1 )
				{
					if( ( (int)app.joyCnt & 0x4C9 ) == 0 )
					{
						if( ( app.joyTrg & 0x0c000L ) != 0 )
						{
							app.selAsk = get_sc_key_idx( app.joyTrg & 0xC000L );

							anaLockSw = 1 ;
						}
						else if( ( app.joyTrg & 0x3000000L ) != 0 )
						{
							// Converts the touched tab's key index into the tab number held in
							// genFlg.
							app.genFlg = (sbyte)(get_sc_key_idx( app.joyTrg & 0x3000000L ) - 10);

							snd_req_sub( app , KEY_DIR_9 , 1 ) ;

							anaLockSw = 2 ;
						}
					}

					// genCnt decides where focus sits. When it is nonzero, the tab row has focus
					// and 0xc0 cycles genFlg; when it is zero, the answer buttons have focus and
					// 0xc0 toggles selAsk.
					if( app.genCnt != 0 && anaLockSw == 0 )
					{
						if( ( app.joyCnt & 0xc0L ) != 0 )
						{
							snd_req_sub( app , KEY_DIR_8 , 1 ) ;

							if( app.selOptSta == 0 ){
								// Accept mode toggles between two tabs. Cancel mode cycles through
								// 0 to 2 and wraps in both directions, so stepping up from 2 gives
								// 0.
								app.genFlg = (sbyte)((app.genFlg + 1) & 1);
							}else{
								if( ( app.joyCnt & 0x80 ) != 0 ){
									app.genFlg -- ;
									if( app.genFlg < 0 ){
										app.genFlg = 2 ;
									}
								}else{
									app.genFlg ++ ;
									if( app.genFlg > 2 ){
										app.genFlg = 0 ;
									}
								}
							}
							
						}
						else if( app.genFlg == 0 )
						{
							if( ( app.joyCnt & 0x9 ) != 0 )
							{
								snd_req_sub( app , KEY_DIR_8 , 1 ) ;

								app.genCnt = (sbyte)((app.genCnt + 1) & 1);
							}
						}
					}
					else
					{
						if( app.genFlg == 0 )
						{
							if( ( app.joyTrg & 0x400 ) != 0 || anaLockSw == 1 )
							{
								snd_req_sub( app , KEY_DIR_9 , 1 ) ;

								if( app.selAsk == 1 )
								{
									// Generated entries map to their real quest-table index
									// through scr_hensu[3690+n] before the table lookups below.
									i = app.have_item_list[app.itemIdx] ;
									if( i >= 9000 )
									{
										i = app.scr_hensu[3690+i-9000] ;
									}
									if( app.selOptSta == 0 )
									{
										// The checks run in this order: all six slots full, then
										// hunter rank below column 0 of quest_data_tbl, then ids
										// below KEY_DIR_11, which need the extra confirm state 4.
										// Any other quest is accepted at once and the result state
										// is shown.
										if( get_accept_quest( app ) >= 6 )
										{
											app.dialogFlg = 5;	/* 閉じる */
											dialog( app, "これ以上受けられません！" ) ;
										}
										else if( app.scr_hensu[KEY_DIR_12] < quest_data_tbl[i][0] )
										{
											app.dialogFlg = 5;	/* 閉じる */
											dialog( app, "ハンターランクが足りません！" ) ;
										}
										else if( i < KEY_DIR_11 )
										{
											app.selUse = 4 ;
											app.selOpt = 0 ;
										}
										else
										{
											quest_accept( app, app.have_item_list[app.itemIdx] );
											app.selUse = 3 ;
										}
									}
									else if( i < KEY_DIR_11 )
									{
										app.dialogFlg = 5;	/* 閉じる */
										dialog( app, "このクエストはキャンセルできません！" ) ;
									}
									else
									{
										app.selUse = 2 ;
										app.selOpt = 0 ;
									}
								}
								else
								{
									// Choosing the first answer returns to the list without
									// changing anything.
									app.selUse = 0 ;
								}
							}
							else if( ( app.joyCnt & 0xc0L ) != 0 )
							{
								snd_req_sub( app , KEY_DIR_8 , 1 ) ;

								app.selAsk = (sbyte)((app.selAsk + 1) & 1);
							}
							else if( app.genFlg == 0 )
							{
								if( ( app.joyCnt & 0x9L ) != 0 )
								{
									snd_req_sub( app , KEY_DIR_8 , 1 ) ;

									app.genCnt = (sbyte)((app.genCnt + 1) & 1);
								}
							}
						}
						else
						{
							if( ( app.joyCnt & 0xc0L ) != 0 )
							{
								snd_req_sub( app , KEY_DIR_8 , 1 ) ;

								app.selAsk = (sbyte)((app.selAsk + 1) & 1);
							}
							else if( app.genFlg == 0 )
							{
								if( ( app.joyCnt & 0x9L ) != 0 )
								{
									snd_req_sub( app , KEY_DIR_8 , 1 ) ;

									app.genCnt = (sbyte)((app.genCnt + 1) & 1);
								}
							}
						}
					}
				}
				else if( app.selUse == 2 )
				{
					if( ( (int)app.joyCnt & 0x4C9 ) == 0 )
					{
						if( ( app.joyTrg & 0x0c000 ) != 0 )
						{
							app.selOpt = get_sc_key_idx( app.joyTrg & 0xC000 );

							anaLockSw = 1 ;
						}
					}

					if( ( app.joyTrg & 0x400 ) != 0 || anaLockSw == 1 )
					{
						snd_req_sub( app , KEY_DIR_9 , 1 ) ;

						// A second-option answer cancels the quest. Otherwise the decrement
						// returns to the detail view (state 1).
						if( app.selOpt == 1 )
						{
							quest_cancel( app, app.have_item_list[app.itemIdx] ) ;
							app.selUse = 3 ;
						}
						else
						{
							app.selUse -- ;
						}
					}
					else if( ( app.joyCnt & 0xc0L ) != 0 )
					{
						snd_req_sub( app , KEY_DIR_8 , 1 ) ;

						app.selOpt = (sbyte)((app.selOpt + 1) & 1);
					}
				}
				else if( app.selUse == 3 )
				{
					// Either of the 0x4400 trigger bits dismisses the result message.
					if( ( (app.joyTrg) & 0x4400 ) != 0 )
					{
						snd_req_sub( app , KEY_DIR_9 , 1 ) ;

						app.selUse = 0 ;
					}
				}
				else if( app.selUse == 4 )
				{
					if( ( (int)app.joyCnt & 0x4C9 ) == 0 )
					{
						if( ( app.joyTrg & 0x0c000 ) != 0 )
						{
							app.selOpt = get_sc_key_idx( app.joyTrg & 0xC000 );

							anaLockSw = 1 ;
						}
					}

					if( ( app.joyTrg & 0x400 ) != 0 || anaLockSw == 1 )
					{
						snd_req_sub( app , KEY_DIR_9 , 1 ) ;

						if( app.selOpt == 1 )
						{
							quest_accept( app , app.have_item_list[app.itemIdx] ) ;
							app.selUse = 3 ;
						}
						else
						{
							app.selUse = 1 ;
						}
					}
					else if( ( app.joyCnt & 0xc0L ) != 0 )
					{
						snd_req_sub( app , KEY_DIR_8 , 1 ) ;

						app.selOpt = (sbyte)((app.selOpt + 1) & 1);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Redraws the whole menu each frame from the same state that menu_mission_ctrl updates. It
	/// draws the map marker for the highlighted quest, the list with its scrollbar and, when selUse
	/// is nonzero, an overlay with tabs, details or rewards, and the state-specific window.
	/// </summary>
	private void menu_mission_draw( GameLib app )
	{
		int				i , i2 , cnt , cnt2 , itmNo , itmCnt, y;
		
		int				x;
		
		int				sw , cp , alp2;
		
		short[,]		grp = new short[10,2];
		
		string[]		nam = new string[10] ;
		
		int		ofxx = 0;
		
		draw_menu_back( app ) ;
		
		window_draw( app, 11, 10, 184, KEY_DIR_MAX, 8192, 5, 100 );

		x = KEY_DIR_4;
		y = 138;
		
		draw_ptn_sub2( app, 444, ofxx+x, y+14, KEY_DIR_31, KEY_DIR_31, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
		
		window_draw( app, ofxx+x-8, y-8+14, 452, 324, SYS_KEY_BUTTON_OFF, 11, 100 );

		if( app.have_item_list_max > 0 )
		{
			// Any exception while looking up the marker position is swallowed, so only the marker
			// is left out.
			try{
				// Generated entries take their map from scr_hensu[3685+n]; table quests take it
				// from column 0 of quest_map_data_tbl.
				if( app.have_item_list[app.itemIdx] >= 9000 )
				{
					i = app.scr_hensu[3685+app.have_item_list[app.itemIdx]-9000] ;
				}
				else
				{
					i = quest_map_data_tbl[app.have_item_list[app.itemIdx],0] ;
				}
				
				i = map_land_chg( app, i, 1 ) ;
				
				if( i != -1 )
				{
					// Scales world_point_tbl coordinates by KEY_DIR_31/100 to fit the map drawn at
					// that size. It then subtracts half of the marker's width and height at 80% so
					// the marker is centred on the point.
					draw_ptn_sub2( app, 303, ofxx+x+world_point_tbl[i][0]*KEY_DIR_31/100-get_ptn_width(app,303)*80/100/2,
											y+14+(world_point_tbl[i][1]+KEY_DIR_26)*KEY_DIR_31/100-get_ptn_height(app,303)*80/100/2, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
				}
			}
			catch (System.Exception)
			{
			}
		}

		__setColor(app, 0xffffff ) ;
		drawString_sub(app,"クエスト",0+96,0+26, 9);

		window_draw( app, 468, 10, 481, KEY_DIR_MAX, 0x00020000,5, 100 );
		
		__setColor(app, 0xffffff ) ;
		drawString_sub(app,"クエスト一覧",0+564,0+26, 9);
		
		window_draw( app, 11, 572, 936, KEY_DIR_24, 4, 1, 100 );
		
		__setColor(app, 0xffffff ) ;
		drawString_sub(app,"クエストを選ぶと詳細が確認できます。",0+KEY_DIR_SC_UP,0+582, 8);
		
		// The scroll range is the count minus five, clamped at zero. For example, 12 quests give 7
		// steps and 3 quests give 0.
		i = (int)app.have_item_list_max - 5 ;
		if( i < 0 )
		{
			i = 0 ;
		}
		
		draw_item_bar_analog( app, 910, 188, 280, i*USER_KEY_BUTTON_MAX, USER_KEY_BUTTON_MAX, (int)app.itemIdxSta*62 ) ;

		drag_area_set( 0,
					495, 50,
					382, 472,
					0, 50,
					6, 1,
					382, 62,
					0, 70
				) ;
		
		item_list_draw( app, 495, 100, 382, 62, 0, 70, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 6, (int)app.have_item_list_max, 1, (int)app.itemIdx, -1, KEY_DIR_SC_DN, -1);
		

		if( app.selUse != 0 )
		{
			string[] kind = new string[]{
				"クエスト詳細",
				"クエスト報酬"
			};

			int[] nn = new int[2] ;
			int idx;

			fillRectRGB( ofxx+0, 0, 960, 640, 0x7f000000, 0, 1);
			
			// The unselected tab is drawn first, so the selected tab, drawn second, ends up on
			// top.
			if( app.genFlg == 0 )
			{
				nn[0] = 1 ;
				nn[1] = 0 ;
			}
			else
			{
				nn[0] = 0 ;
				nn[1] = 1 ;
			}

			for( i = 0 ; i < 2 ; i++ )
			{
				idx = nn[i] ;
				
				__setColor(app, 0xffffff ) ;
				
				sw = KEY_DIR_2 ;
				cp = 0;
				
				if( idx == app.genFlg )
				{
					if( app.genCnt != 0 && app.sys_save[KEY_DIR_17] != 0 )
					{
						sw |= 0x4000;
					}
					
					cp = 4;
					
					__setColor(app, 0xffff00 );
				}
				
				draw_win_cur_area( app, ofxx+KEY_DIR_24+(idx*226), 134, 280, KEY_SENSOR_INIT, sw, cp, 100, (long)(app.selUse==1 ? KEY_DIR_10+idx : 0 ) ) ;
				
				
				drawString_sub(app,kind[idx],0+ofxx+KEY_DIR_24+(idx*226)+140,0+149,9) ;
			}
			
			window_draw( app, ofxx+8, 0+185, 944, 270, 1, 5, 100 );
		
			__setColor(app, 0xffffff ) ;

			if( app.genFlg == 0 )
			{
				//  クエスト情報表示
				
				idx = app.have_item_list[app.itemIdx] ;
				
				// For generated entries, idx is replaced by the real quest index, which
				// quest_name_tbl also uses below. The first two text lines are then filled from
				// format strings with the map name, the monster name and a formatted number.
				if( app.have_item_list[app.itemIdx] >= 9000 )
				{
					idx = app.scr_hensu[3690+idx-9000] ;
					nam[0] = string.Format(quest_setumei_tbl[idx][0],quest_map_str[app.scr_hensu[3685+app.have_item_list[app.itemIdx]-9000]],monster_name_tbl[app.scr_hensu[3610+app.have_item_list[app.itemIdx]-9000]]) ;
			
					nam[1] = string.Format(quest_setumei_tbl[idx][1],get_str_large_num( app, app.scr_hensu[3615+app.have_item_list[app.itemIdx]-9000], 1 )) ;
			
					nam[2] = quest_setumei_tbl[idx][2] ;
				}
				else
				{
					// Table quests copy at most three lines; any nam entries beyond the table's
					// length keep their initial null.
					itmCnt = quest_setumei_tbl[idx].Length ;
					if( itmCnt >= 3 )
					{
						itmCnt = 3 ;
					}

					for( i = 0 ; i < itmCnt ; i++ )
					{
						nam[i] = quest_setumei_tbl[idx][i] ;
					}
				}

				__setColor(app, 0xffff00 ) ;

				drawString_sub(app,get_pname_chg( app, (quest_name_tbl[idx])),0+ofxx+480,0+212, 9) ;

				__setColor(app, 0xffffff ) ;
				
				for( i = 0 ; i < 3 ; i++ )
				{
					y = 212+((i+1)*KEY_DIR_14) ;

					drawString_sub(app,get_quest_setumei_chg( app, nam[i]),0+ofxx+480,0+y,9) ;
				}
				
				for( i = 0 ; i < 2 ; i++ )
				{
					__setColor(app, 0xffffff ) ;
					
					sw = KEY_DIR_2 ;
					cp = 0 ;
					alp2 = 100 ;
					
					if( i == app.selAsk && app.genCnt == 0 && app.sys_save[KEY_DIR_17] != 0 )
					{
						sw |= 0x4000 ;
						cp = 4 ;
						
						__setColor(app, 0xffff00 );
					}
					
					// Greys out the second answer in cancel mode for quests that menu_mission_ctrl
					// refuses to cancel.
					if( app.selOptSta == 1 && i == 1 && app.have_item_list[app.itemIdx] < 9000 && app.have_item_list[app.itemIdx] < KEY_DIR_11 )
					{
						alp2 = KEY_DIR_ANA_ALL ;
						__setColor(app, 0x949494 );
					}
					
					draw_win_cur_area( app, ofxx+ sel_btn_pos_tbl[1,0]+(i*sel_btn_pos_tbl[1,2]), 336, (int)sel_btn_pos_tbl[1,1], 70, sw, cp, alp2, (long)(app.selUse==1 && app.dialogFlg == 0 ? 14+i : 0 ) ) ;

					// Answer labels come from row 68 in accept mode and row 69 in cancel mode.
					if( app.selOptSta == 0 )
					{
						cnt2 = 68 ;
					}
					else
					{
						cnt2 = 69 ;
					}

					drawString_sub(app,menu_sel_ans_str_tbl[cnt2][i],0+ofxx+sel_btn_pos_tbl[1,0]+(i*sel_btn_pos_tbl[1,2])+sel_btn_pos_tbl[1,1]/2,0+352+8 , 9);
				}
			}
			else {

				//  クエスト報酬表示

				__setColor(app, 0xffffff ) ;
				
				if( app.have_item_list[app.itemIdx] >= 9000 )
				{
					int	grpCnt = 0 ;
					
					// Generated rewards are stored as raw item ids at 3630+n*10+i. Equal ids are
					// merged into up to ten (id, count) pairs, so ids 4, 4, 7 become (4,2) and
					// (7,1) with grpCnt 2. The counts start at zero from the new array.
					idx = app.scr_hensu[3625+app.have_item_list[app.itemIdx]-9000] ;	//報酬リストの件数
					
					for( i = 0 ; i < 10 ; i++ )
					{
						grp[i,0] = -1 ;
					}

					for( i = 0 ; i < idx ; i++ )	//狩猟リストの件数分検索して回る
					{
						for( i2 = 0 ; i2 < 10 ; i2++ )
						{
							if( grp[i2,0] == -1 || grp[i2,0] == (short)app.scr_hensu[3630+(app.have_item_list[app.itemIdx]-9000)*10+i] )
							{
								if( grp[i2,0] == -1 )
								{
									grpCnt++ ;
								}
								
								grp[i2,0] = (short)app.scr_hensu[3630+(app.have_item_list[app.itemIdx]-9000)*10+i] ;
								grp[i2,1]++ ;
								
								break ;
							}
						}
					}
					idx = grpCnt ;
				}
				else{
					// Table rewards are stored flat as id, count pairs, so half the row length is
					// the number of pairs.
					idx = quest_housyu_tbl[app.have_item_list[app.itemIdx]].Length / 2;
					
					for( i = 0 ; i < idx ; i++ )
					{
						grp[i,0] = (short)quest_housyu_tbl[app.have_item_list[app.itemIdx]][i*2+0] ;
						grp[i,1] = (short)quest_housyu_tbl[app.have_item_list[app.itemIdx]][i*2+1] ;
					}
				}

				for( i = 0 ; i < idx ; i++ )
				{
					y = 212+(i*KEY_DIR_16) ;
					
					cnt = grp[i,0] ;
					cnt2 = grp[i,1] ;

					itmNo = get_item_icon( cnt ) ;
					if( itmNo >= 0 )
					{
						draw_ptn_sub2( app, itmNo, ofxx+161, y, KEY_DIR_26, KEY_DIR_26, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
					}

					drawString_sub(app,item_nam_tbl[cnt],0+ofxx+208,0+y+2,8) ;
					
					drawString_sub(app,"×"+get_str_large_num( app, cnt2, 2 ),0+ofxx+608,0+y+2,8) ;
				}
			}
			
			if( app.selUse == 2 )
			{
				sel_window_draw( app, ofxx+8, 205, menu_sel_str_tbl[69], ask_str, 2, app.selOpt, 14,0 );
			}
			else if( app.selUse == 4 )
			{
				sel_window_draw( app, ofxx+8, 205, menu_sel_str_tbl[71], ask_str, 2, app.selOpt, 14,0 );
			}
			else if( app.selUse == 3 )
			{
				window_draw( app, ofxx+8, 0+205, 944, 230, 1, 5, 100 );
				
				__setColor(app, 0xffffff ) ;
				
				setShadowColor(app,0);

				if( app.selOptSta == 0 )
				{
					drawString_sub(app, "クエストを受けました。",0+ofxx+480,0+307,9);
				}
				else
				{
					drawString_sub(app, "クエストを諦めました。",0+ofxx+480,0+307,9);
				}
				
				// Advances the animated pattern every four ticks through five frames. For example,
				// sysTim 37 gives 9 % 5 = 4, so pattern 359 is drawn.
				draw_ptn( app, 204, 902, 355+((app.sysTim/4)%5)) ;

				sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
			}
		}

		time_gold_draw( app, ofxx+840, 491, -1 ) ;
	}
	
	/// <summary>
	/// Returns the scr_hensu index of the slot that holds quest_no, not a 0 to 5 position, or -1 if
	/// no slot holds it. Slots store the id plus one, so 0 means empty; quest 9001, for example, is
	/// stored as 9002.
	/// </summary>
	private int quest_hen_idx_get( GameLib app, int quest_no )
	{
		int			i ;
		int			idx = -1 ;
		
		for( i = 0 ; i < 6 ; i++ )
		{
			if( app.scr_hensu[1251+i] == quest_no+1 )
			{
				idx = 1251+i ;
				break ;
			}
		}
		
		return idx ;
	}
	
	/// <summary>
	/// Returns how many of the six slots are in use, from 0 to 6.
	/// </summary>
	private int get_accept_quest( GameLib app )
	{
		int			i ;
		int			cnt = 0 ;
		
		for( i = 0 ; i < 6 ; i++ )
		{
			if( app.scr_hensu[1251+i] != 0 )
			{
				cnt ++ ;
			}
		}
		
		return cnt ;
	}
	
	/// <summary>
	/// The dialog and chk_get_quest_monster run before the slot search, so they still run when all
	/// six slots are full and nothing gets stored.
	/// </summary>
	private void quest_accept( GameLib app, int quest_no )
	{
		int			i,ii;
		
		sys_dialog_req( app, "クエストクリア", "依頼されたクエストを受託しました。" ) ;
		
		chk_get_quest_monster( app, quest_no ) ;
		
		for( i = 0 ; i < 6 ; i++ )
		{
			if( app.scr_hensu[1251+i] == 0 )
			{
				app.scr_hensu[1251+i] = (short)(quest_no+1) ;
				
				if( quest_no >= 9000 )
				{
					// Generated quests get state 2, which keeps them listed, and their 3680+n
					// value is reset.
					app.scr_hensu[3600+quest_no-9000] = 2 ;
					app.scr_hensu[3680+quest_no-9000] = 0 ;
				}
				else
				{
					// Table quests get flag 1 at 400+id, which quest_list_make treats as accepted,
					// and script value 2 at KEY_ALL_WORK_IDX+id.
					app.scr_flg[400+quest_no] = 1 ;
					scr_hensu_set( app, (int)KEY_ALL_WORK_IDX+quest_no, 2 ) ;
					
					app.scr_flg[397]	= 1;			/* 受注フラグＯＮ */
					last_accept_quest_no = quest_no;
					
					{
						// Applies the accept operations in row 0 of quest_chg_set, decoded the
						// same way as quest_make_tbl. The first opcode sets position val+1 in the
						// bit field at 312 that auto_quest_map_open_chk reads; the other two write
						// val to scr_hensu[idx] or scr_flg[idx].
						int		m = quest_chg_set[quest_no][0].Length;
						
						
						for(ii=0;ii<m;ii++)
						{
							int		idx,val;
							long	a = quest_chg_set[quest_no][0][ii]&0xF0000000L;
							
							idx = (quest_chg_set[quest_no][0][ii] >> 16)&0xfff;
							val = (quest_chg_set[quest_no][0][ii])&0xffff;

							switch( a )
							{
							case _KEY_DIR_14:
								sint_bit_set( app, app.scr_hensu, 312, 3, val + 1, 1 );
								break ;
							case _KEY_DIR_15:
								app.scr_hensu[idx] = (short)val ;
								break ;
							case 805306368:
								app.scr_flg[idx] = (sbyte)val ;
								break ;
							}
						}
					}
				}
				
				break ;
			}
		}
	}
	
	/// <summary>
	/// Frees the slot holding quest_no and reverses its per-quest state. Generated quests go back
	/// to state 1, so they stay listed, and table quests get flag 0 and apply the operations in row
	/// 1 of quest_chg_set.
	/// </summary>
	private void quest_cancel( GameLib app, int quest_no )
	{
		int		i,ii;
		
		for( i = 0 ; i < 6 ; i++ )
		{
			if( app.scr_hensu[1251+i] == quest_no+1 )
			{
				app.scr_hensu[1251+i] = 0 ;

				if( quest_no >= 9000 )
				{
					app.scr_hensu[3600+quest_no-9000] = 1 ;
					app.scr_hensu[3680+quest_no-9000] = 0 ;
				}
				else
				{
					app.scr_flg[400+quest_no] = 0 ;
					
					{
						int		m = quest_chg_set[quest_no][1].Length;
						
						for(ii=0;ii<m;ii++)
						{
							int		idx,val;
							
							long	a = quest_chg_set[quest_no][1][ii]&0xF0000000L;

							idx = (quest_chg_set[quest_no][1][ii] >> 16)&0xfff;
							val = (quest_chg_set[quest_no][1][ii])&0xffff;
							
							switch( a )
							{
							case _KEY_DIR_15:
								app.scr_hensu[idx] = (short)val ;
								break ;
							case 805306368:
								app.scr_flg[idx] = (sbyte)val ;
								break ;
							}
						}
					}
				}
				
				break ;
			}
		}
		
		// After the break, i is the freed slot. Later slots move up by one and the last slot is
		// cleared, so [a,b,c,d,0,0] with b cancelled becomes [a,c,d,0,0,0]. If no slot matched, i
		// is 6 and nothing moves.
		if( i < 6 )
		{
			for( ; i < 5 ; i++ )
			{
				app.scr_hensu[1251+i] = app.scr_hensu[1251+i+1] ;
			}
			
			app.scr_hensu[1251+i] = 0 ;
		}
		
	}
	
	/// <summary>
	/// Returns the quest's experience. If the lookup throws it tries once more, and if that also
	/// throws it returns 0.
	/// </summary>
	private int quest_exp_get( GameLib app, int quest_no )
	{
		int exp = 0;
		try{
			return quest_exp_get_sub(app, quest_no);
		}catch (System.Exception){
			try{
				exp = quest_exp_get_sub(app, quest_no);
			}catch (System.Exception){
				exp = 0;
			}
		}
		return exp;
	}

	private int quest_exp_get_sub( GameLib app, int quest_no )
	{
		int		exp = 0;
		
		if( quest_no < 9000 )
		{
			// Column 0 of quest_data_tbl selects the base experience, and the optional column 2
			// scales it as a percentage with truncation. For example, base 500 at 150 gives 750.
			// Generated quests read their value from scr_hensu[3620+n].
			if( quest_data_tbl[quest_no].Length >= 3 )
			{
				exp = quest_exp[quest_data_tbl[quest_no][0]] ;
				exp = exp * quest_data_tbl[quest_no][2] / 100 ;
			}
			else
			{
				exp = quest_exp[quest_data_tbl[quest_no][0]] ;
			}
		}
		else
		{
			quest_no -= 9000 ;
			
			exp = app.scr_hensu[3620+quest_no] ;
		}
		
		return exp ;
	}

	private void quest_exp_add( GameLib app, int quest_no, int exp  )
	{
		int			i;
		Boolean		upLevelFlg = false ;

		int			afterRank = 0 ;
		
		// A given nonzero exp is used as it stands; with quest_no -1, exp is never looked up.
		if( quest_no != -1 && exp == 0 )
		{
			exp = quest_exp_get( app, quest_no ) ;
		}
		
		// Experience is gained only while the rank is below 8.
		if( app.scr_hensu[KEY_DIR_12] < 8 )
		{
			// The mask clears the sign bit, and the 30000 cap keeps the sum within the short it is
			// stored in.
			int		workExp = app.scr_hensu[1257]&0x7fff;

			workExp += exp ;
			
			if( workExp > 30000 ){
				workExp = 30000 ;
			}
			
			app.scr_hensu[1257] = (short)workExp ;
			
			// Counts how many thresholds in quest_up_tbl the total has reached, stopping at the
			// 99999 marker or at 8. The count is then lowered by one, so thresholds 0, 100, 300
			// with a total of 150 give rank 1.
			for( ; quest_up_tbl[afterRank] != 99999 && afterRank < 8 && app.scr_hensu[1257] >= quest_up_tbl[afterRank] ; afterRank++ );
			
			if( afterRank > 0 ){
				afterRank -- ;
			}
			
			if( app.scr_hensu[KEY_DIR_12] != (short)afterRank )
			{
				app.scr_hensu[KEY_DIR_12] = (short)afterRank ;
				upLevelFlg = true ;
			}
		}
		
		if( upLevelFlg )
		{
			notify_req("ハンターランクＵＰ","ハンターランクが「"+hunter_rank_str[afterRank]+"」に成りました。");
			
			// On a rank change, trophies 8 through 8+rank-1 are set again for every rank reached
			// so far.
			if( app.scr_hensu[KEY_DIR_12] >= 1)
			{
				for( i = 0 ; i < app.scr_hensu[KEY_DIR_12] ; i++ )
				{
					scr_trophy_set( app, 0, 8+i ) ;
				}
			}
		}
	}
	
	/// <summary>
	/// Every tenth call, starting when the counter at 1258 is 0, picks five distinct positions in
	/// quest_narabi_tbl[1] and marks them in the bit field at 1259 to 1261. Accepted quests of type
	/// 1 keep their positions and reduce the number of random picks. auto_quest_make runs on every
	/// call.
	/// </summary>
	private void random_quest_set( GameLib app, int mode = 0 )
	{
		int			i,cnt,idx ;
		
		int[]		tbl = new int[KEY_DIR_16] ;
		
		if( app.scr_hensu[1258] == 0 )
		{
			cnt = 5 ;
			
			app.scr_hensu[1259] = 0 ;
			app.scr_hensu[1260] = 0 ;
			app.scr_hensu[1261] = 0 ;
			
			for( i = 0 ; i < 6 ; i++ )
			{
				if( app.scr_hensu[1251+i] != 0 )
				{
					if( get_quest_type( app, app.scr_hensu[1251+i]-1 ) == 1 )
					{
						idx = System.Array.IndexOf<short>(quest_narabi_tbl[1], (short)(app.scr_hensu[1251+i]-1));

						sint_bit_set( app, app.scr_hensu, 1259, 3, idx+1, 1 ) ;
						
						tbl[idx] = 1 ;
						
						cnt-- ;
					}
				}
			}
		
			// Random draws repeat until an unmarked position turns up. If more than five accepted
			// quests were kept, cnt is already at or below zero and no draws happen.
			while( cnt > 0 )
			{
				i = srnd(app)%KEY_DIR_16 ;
				
				if( tbl[i] == 0 )
				{
					sint_bit_set( app, app.scr_hensu, 1259, 3, i+1, 1 ) ;
					
					tbl[i] = 1 ;
					
					cnt-- ;
				}
			}
		}

		app.scr_hensu[1258] ++ ;
		
		if( app.scr_hensu[1258] >= 10 )
		{
			app.scr_hensu[1258] = 0 ;
		}
		
		auto_quest_make( app ) ;
	}
	
	/// <summary>
	/// For the first row of change_ms_tbl that matches ms_no, whose land differs from the land of
	/// scr_hensu[260], and whose tracked value is below the row's limit, returns that row's
	/// replacement in column 3. Otherwise returns -1.
	/// </summary>
	private int chk_without_monster( GameLib app, int ms_no )
	{
		int		i;
		
		int		maxCnt = change_ms_tbl.GetLength(0);
		
		for( i = 0 ; i < maxCnt ; i++ )
		{
			if( ms_no == change_ms_tbl[i][0] && map_land_chg( app, app.scr_hensu[260], 1 ) != map_land_chg( app, change_ms_tbl[i][4], 1 ) && app.scr_hensu[change_ms_tbl[i][1]] < change_ms_tbl[i][2] ){
				return change_ms_tbl[i][3];
			}
		}
		
		return -1 ;
	}
	
	private int	auto_quest_map_open_chk( GameLib app, int map_no )
	{
		int		i ;
		
		// i+1 below undoes this -1, so the check reads position map_no of the bit field at 312,
		// the same field quest_accept sets at position val+1.
		i = map_no - 2 + 1 ;    /* クエストの地域番号に変換 */

		if( sint_bit_get( app, app.scr_hensu, 312, 3, i+1 ) != 0 )
		{
			return 1 ;
		}
		
		return 0 ;
	}
	
	/// <summary>
	/// Returns 1 if life's land, from mode 2 of map_land_chg, equals the land of any of the first
	/// map_cnt entries in map. An unknown land returns 0 at once; a known land with no match logs
	/// an error and returns 0.
	/// </summary>
	private int map_life_area_chk( GameLib app, int life, int[] map, int map_cnt )
	{
		int		i;
		int		land=map_land_chg( app, life, 2 );
		
		if( land == -1 )
		{
			return 0 ;
		}
		
		for( i = 0 ; i < map_cnt ; i++ )
		{
			if( land == map_land_chg( app, map[i], 2 ) )
			{
				return 1 ;
			}
		}
		
		Debug.LogError("map_life_area_chk ="+life) ;
		
		return 0 ;
	}
}
