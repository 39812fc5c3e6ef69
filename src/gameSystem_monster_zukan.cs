/*
 * Draws and maintains the monster encyclopedia screen: the selected entry's 3D model, its stats
 * panel, the scrolling entry list, three command buttons and an optional world-map overlay. Each
 * monster's discovery level is one byte packed two per short in app.scr_hensu starting at index
 * 5400; monster_zukan_info reads it and monster_zukan_info_set only ever raises it. Raises can be
 * queued with monster_zukan_info_set_req and applied in one batch by monster_zukan_info_set_ctrl,
 * which also posts the update notification. Level 2 means fully registered and is the only level
 * at which numbers, drops and the model are shown.
 */
using UnityEngine;

public partial class gameSystem {
	/* 図鑑用 */
	void menu_zukan_draw(GameLib app)
	{
		int	i;
		string str = string.Empty;
		string[]	cmd_str = {
			"ＮＥＷ検索","頭出し検索","出現場所",
		} ;

		__setColor( app , 0xffffff );
		// A negative list entry has no monster, so no level is read and no model or loading text
		// is drawn for it.
		if ( app.have_item_list[app.itemIdx] > -1 ) {
			int		vx,vy, mx,my;
			int dat = monster_zukan_info(app,app.have_item_list[app.itemIdx]);
			// While genCnt is nonzero (for example the three frames set by menu_zukan_map_init)
			// the model in object slot 9 is not rendered and only the loading text appears.
			if ( app.genCnt == 0 ) {
				vx = 0;
				vy = 0;
				vx = 0;
				my = 100;
				draw3d_start( 0 , 0 , 960 , 640 );
				draw3d_camera2( _cam , _rot , app._up , field_of_view );
				if( dat == 2 ){
					if (GSYS.cobj_data_obj[9]) {
						g3d_req( GSYS.cobj_data_obj[9]);
					}
				}
				draw3d_end( );
			}
			else
			{
				if( dat == 2 ){
					__setColor( app ,0xffffff );
					drawStringCenter("Now Loading...",280,320);
				}
			}
		}
		window_draw( app , 10 , 18 , 938,96 , 4 , 1 , 100 );
		__setColor( app , 0xffffff );
		setShadowColor( app , 0 );
		setFont(0,18);
		if ( app.have_item_list[app.itemIdx] >= -1 ) {
			drawString_sub( app , "Ｎｏ．" , 38 , 26 , 8 );
			// zukan_no_get turns the list position into the displayed number by skipping heading
			// rows.
			draw_kazu_str_sub( app , zukan_no_get(app,app.itemIdx) ,3, 110 , 26 , 1 , 8, 13 );
			if ( monster_trap_only_chk( app , app.have_item_list[app.itemIdx] )!=0 ) {
				__setColor( app , 0xE01010 );
				setFont(0,16);
				drawString_sub( app , "【罠】" , 117 , 27 , 8 );
				setFont(0,18);
				__setColor( app , 0xffffff );
			}
		}
		// Mode 0 shows the full panel even when the stored level is 0; it is chosen when bit
		// mon_no*2 of the flag block at 1601 is set. Otherwise mode 1 hides details for a level-0
		// monster.
		if ( app.have_item_list[app.itemIdx] > -1 && byte_bit_get(app, app.scr_flg, 1601, 100, app.have_item_list[app.itemIdx] <<1 ) != 0 ) {
			zukan_emy_status_draw( app , app.have_item_list[app.itemIdx] , 10 , 18 , 0 );
		}
		else if ( app.have_item_list[app.itemIdx] >= -1 ) {
			zukan_emy_status_draw( app , app.have_item_list[app.itemIdx] , 10 , 18 , 1 );
		}
		setFont(0,24);
		// The list rows are 0x4a (74) pixels tall, and the same height is used for the scroll bar
		// below.
		drag_area_set(0, 534,72 , 320 , 544 , 0 , 50 , 6 , 1 , 320 , 0x42 , 0 , 0x4A );
		int			sel;
		sel = -1;
		if ( app.selGrp != 0 ) sel = -2;
		item_list_draw( app , 534,122 , 320 , 0x42 , 0 , 0x4a , app.have_item_list , app.menu_one_page_data , ref app.itemIdxSta , 6 , app.have_item_list_max , 1 , app.itemIdx , sel , 9 , -1 );

		for ( i = 0 ; i < 3 ; i++ ) {
			int		win_no , vy , diff;
			win_no = 8;
			vy = 0;
			diff = 100;
			__setColor( app , 0xffffff );
			setShadowColor( app , 0 );
			// A button is highlighted only while the command group has focus, it is the current
			// choice and sys_save[31] is nonzero; the 0x4000 window flag is added only outside map
			// mode.
			if ( app.selGrp != 0 && i == app.selAsk && app.sys_save[31] != 0 ) {
				if ( app.zukan_jump_flg == 0 ) {
					win_no |= 0x4000;
				}
				vy = 4;
				__setColor( app , 0xFFFF00 );
			}
			if ( i == 2 ) {
				// The location button is greyed out when there is no monster or
				// zukan_monster_dat_tbl[5] holds no location (-1).
				if ( app.have_item_list[app.itemIdx] < 0 || app.zukan_monster_dat_tbl[5] == -1 ) {
					__setColor( app , 0x949494 );
					diff = 50;
				}
			}
			// Buttons are 170 px apart, and the last argument is 20+i only outside map mode.
			draw_win_cur_area( app , 14+i*170 , 542 , 164 , 0x42 , win_no , vy , diff , app.zukan_jump_flg == 0 ? 20+i : 0 );
			drawString_sub( app , cmd_str[i] ,14+i*170 + 0x52 , 559 , 9 );
		}
		int	scr_y;
		// Five rows fit on screen, so the scroll range is max-5 rows clamped at 0. With 12 entries
		// it is 7*74 = 518 px.
		scr_y = app.have_item_list_max - 5;
		if ( scr_y < 0 ) scr_y = 0;
		draw_item_bar_analog(app , 892 , 198 , 324 , scr_y*0x4a , 0x4a , app.itemIdxSta*0x4a );

		if ( app.zukan_jump_flg != 0 ) {
			world_map_show( app );
		}
	}
	void menu_zukan_ret( GameLib app )
	{
		// While an effect is still drawing the menu does not close; only the return sound is
		// suppressed.
		if ( app.efe_draw_flg == 0 ) {
			app.genCnt = 0;
			app.sftKeyChg2 = 0;
			app.sub_cock_draw_cancel_flg = 0;
			zukan_mon_img_del( app , 0 );
			sel_ctrl_sub_init( app , 2 , app.selMnu , 0xc , 6 , 1 );
			// The cursor position is kept in scr_hensu[3570], so it survives after the menu is
			// killed.
			app.scr_hensu[3570] = (short)app.itemIdx;
			kill_menu();
		}
		else {
			menu_ret_snd_cancel_flg = 1;
		}
	}

	void monster_zukan_ctrl_all_init(){
		monster_zukan_ctrl_init();
		monster_info_req_work_cnt = 0;
	}
	void monster_zukan_ctrl_init(){
		monster_zukan_set_flg = 0;
	}

	/// <summary>
	/// monster_zukan_set_flg counts level-1 raises made by monster_zukan_info_set. Any count above
	/// 1 gets the plural message, and the counter is cleared after one notification.
	/// </summary>
	void monster_zukan_ctrl(){
		if( monster_zukan_set_flg != 0 ){
			if( monster_zukan_set_flg > 1 ){
				notify_req( "図鑑情報更新","複数の図鑑にオニゴの情報が一部追加されました。" );
			}
			else {
				notify_req( "図鑑情報更新","図鑑にオニゴの情報が一部追加されました。" );
			}
			monster_zukan_set_flg = 0;
		}
	}

	/// <summary>
	/// Linear search of the encyclopedia order table; returns 1 if mon_no appears in it, else 0.
	/// </summary>
	int mon_zukan_narabi_tbl_chk( GameLib app  ,int  mon_no ){
		int len = mon_zukan_narabi_tbl.Length;
		for( int i = 0 ; i < len ; i ++ ){
			if( mon_zukan_narabi_tbl[i] == mon_no )return 1;
		}
		return 0;
	}
	void monster_zukan_info_set_req( GameLib app  ,int  mon_no  , int  dat ){
		int		i;

		// Monsters absent from the order table are never queued.
		if( mon_zukan_narabi_tbl_chk( app , mon_no ) == 0)return ;

		for( i = 0 ; i < monster_info_req_work_cnt ; i ++ ){
			if( monster_info_req_work[i] == mon_no ){
				// A duplicate request keeps the higher level, so queueing 2 then 1 still leaves 2.
				if( monster_info_req_dat[i] > dat )return ;
				monster_info_req_dat[i] = dat ;
				return ;
			}
		}
		monster_info_req_work[monster_info_req_work_cnt] = mon_no ;
		monster_info_req_dat[monster_info_req_work_cnt] = dat ;
		monster_info_req_work_cnt ++;
	}

	void monster_zukan_info_set_ctrl( GameLib app ){
		int		i;
		int	monster_zukan_set_kill_flg = 0;
		// Only level-2 requests are written to the save data here. Level-1 requests are just
		// counted to pick the singular or plural notification.
		for( i = 0 ; i < monster_info_req_work_cnt ; i ++ ){
			monster_zukan_set_flg = 0;
			if( monster_info_req_dat[i] == 2 ){
				monster_zukan_info_set( app , monster_info_req_work[i] , monster_info_req_dat[i]);
			}
			else if( monster_info_req_dat[i] == 1 ){
				monster_zukan_set_kill_flg ++;
			}
		}

		if( monster_zukan_set_kill_flg > 1 ){
			notify_req( "図鑑情報更新","複数の図鑑にオニゴの情報が一部追加されました。" );
		}
		else if( monster_zukan_set_kill_flg == 1 ){
			notify_req( "図鑑情報更新","図鑑にオニゴの情報が一部追加されました。" );
		}
		monster_zukan_set_flg = 0;

		// Emptying the queue ends the batch, so each request is handled once.
		monster_info_req_work_cnt = 0;
	}

	void monster_zukan_info_set( GameLib app  ,int  mon_no  , int  mode ) {
		// Two monsters share one short: even numbers use the low byte and odd numbers the high
		// byte.
		int		high_no = mon_no / 2;
		int		dat;
		int		low_no = (mon_no & 1) * 8;

		int		max = 0xff;
		int		dat2;

		dat2 = monster_zukan_info( app , mon_no );
		// The level only rises. A request equal to or below the stored level changes nothing and
		// posts no notice.
		if ( mode > dat2 ) {
			if( mode == 1 ){
				monster_zukan_set_flg ++;
			}
			else {
				if( mon_zukan_narabi_tbl_chk( app , mon_no ) != 0 ){
					// Monster 226 is registered and counted toward counter 3190 without posting
					// the named message.
					if( mon_no != 226 ){
						notify_req( "図鑑情報更新","[ " + monster_name_tbl[mon_no] + " ]の情報が埋まりました。" );
					}
					//途中報酬
					Update_Counter(app , 3190 , 1);
				}
			}

			// For an odd monster the new level is shifted into the high byte and the low byte is
			// kept. For an even one the high byte is kept and the level goes into the cleared low
			// byte. For example, mon_no 7 with scr_hensu[5403] = 0x0102 and mode 2 gives (0x0102 &
			// 0xff) | 0x0200 = 0x0202.
			if ( low_no > 0 ) {
				mode <<= low_no;
				mode &= 0xff00;
				max = 0xff;
			}
			else {
				max = 0xff00;
			}
			dat = (short)(app.scr_hensu[high_no + 5400] & max | mode);

			// byte_bit_set is called on bit mon_no*2+1 of the block at 1601 only when the stored
			// short actually changed.
			if ( dat != app.scr_hensu[high_no + 5400] ) {
				byte_bit_set( app , app.scr_flg , 1601 , 100 , (mon_no*2)+1 , 0 );
			}
			app.scr_hensu[high_no + 5400] = (short)dat;
		}
	}

	int monster_zukan_info( GameLib app  ,int  mon_no ) {
		int		high_no = mon_no / 2;
		int		dat;
		int		low_no = (mon_no & 1) * 8;

		// Reading mon_no 7 from 0x0202: high_no 3, shift by 8, mask 0xff, result 2.
		dat = app.scr_hensu[high_no + 5400];
		if ( low_no > 0 ) {
			dat >>= low_no;
		}
		dat &= 0xff;
		return dat;
	}

	/// <summary>
	/// 0 maps to 0 and 1 maps to 1; every other value, including ones outside 2 to 8, falls through
	/// to 2.
	/// </summary>
	int monster_size_chg( int	dat_size ) {
		switch ( dat_size ) {
		case		0	:{
			return		0;
		}
		case		1	:{
			return		1;
		}

		case		2	:
		case		3	:
		case		4	:
		case		5	:
		case		6	:
		case		7	:
		case		8	:
			break;
		}
		return		2;
	}

	/// <summary>
	/// Bits are tested in a fixed priority order, so the first set bit wins: 0x8400 returns 0
	/// because 0x400 is tested first. With none of these bits set the result is 1.
	/// </summary>
	int monster_kind_chg( int	kind ) {
		if ( ( kind &		0x400 ) != 0 ) {
			return		0;
		}
		if ( ( kind &		0x8000 ) != 0 ) {
			return		1;
		}
		if ( ( kind &		0x10000 ) != 0 ) {
			return		2;
		}
		if ( ( kind &		0x20000 ) != 0 ) {
			return		3;
		}
		if ( ( kind &		0x40000 ) != 0 ) {
			return		4;
		}
		return		1;
	}

	/// <summary>
	/// Returns 1 for the listed monster numbers; for these the status panel hides the capture
	/// class, capture size and area.
	/// </summary>
	int monster_human_chk( GameLib app , int mon_no ) {
		switch ( mon_no ) {
		case		0xd4	:
		case		0xd5	:
		case		0xd7	:
		case		0xda	:
		case		0xdb	:
		case		0xde	:
		case		0xe1	:
		case		0xe2	:
		case		0xc9	:
		case		0xd0	:
		case		0x12d	:
			return		1;
		}
		return		0;
	}
	/// <summary>
	/// Returns 1 for the listed numbers; monster_trap_only_chk uses it to exclude them from the
	/// trap marking.
	/// </summary>
	int monster_boss_chk( GameLib app , int mon_no ) {
		switch(  mon_no ){
		case 0xa4:
		case 0xa5:
		case 0xa6:
		case 200:
		case 201:
		case 202:
		case 203:
		case 204:
		case 205:
		case 206:
		case 207:
		case 208:
		case 209:
		case 210:
		case 211:
		case 212:
		case 213:
		case 214:
		case 215:
		case 216:
		case 217:
		case 218:
		case 219:
		case 220:
		case 221:
		case 222:
		case 223:
		case 224:
		case 225:
		case 226:
		case 227:
		case 228:
		case 229:
		case 230:
		case 231:
		case 232:
		case 233:
		case 234:
		case 235:
		case 236:
		case 237:
		case 238:
		case 239:
		case 240:
		case 241:
		case 0xf3:
		case 0xf4:
		case 0xf5:
		case 0xf6:
		case 0xf7:
		case 0xf8:
		case 0x54:
		case 0x55:
		case 0x56:
		case 0x57:
		case 0x58:
		case 0x59:
		case 0x12d:
			return 1 ;
		}
		return 0 ;
	}

	int monster_trap_only_chk( GameLib app , int mon_no ) {
		if ( mon_no == -1 ) {
			return 0;
		}
		// Numbers beyond the life table, like -1, are never trap-only.
		if ( monster_life_tbl.GetLength(0) <= mon_no ) {
			return 0;
		}
		// A monster counts as trap-only when the low 16 bits of its life entry are all ones and it
		// is not in the boss list.
		if ( ( monster_life_tbl[mon_no] & 0xffff ) == 0xffff && monster_boss_chk(app , mon_no) == 0 ) {
			return 1;
		}
		return 0;
	}

	void zukan_emy_status_draw( GameLib app , int mon_no , int x , int y , int mode ) {
		int		i;
		int		hp , exp , energy;
		string	str;
		int dat = monster_zukan_info(app , mon_no);
		if ( mon_no != -1 ) {
			// The zukan_monster_dat_tbl fields read below are read after this monster_set call
			// with bit 0x8000 added to the number.
			monster_set(app , mon_no | 0x8000 );
		}
		// Details show when mode 0 forces them or when the monster has any discovery level;
		// otherwise the dash placeholders in the final branch are drawn.
		if ( mon_no != -1 && ( mode == 0 || dat != 0 ) ) {	//安全対策
			hp = app.zukan_monster_dat_tbl[6];
			if ( ( app.zukan_monster_dat_tbl[21] & 1 ) != 0 ) {
				// Bit 1 of field 21 multiplies HP by ten before the difficulty percentage is
				// applied. For example, 500 becomes 5000, and at 120 percent it becomes 6000.
				hp *= 10;

			}
			int per = 100;
			per = emy_nanido_per_tbl[(app.zukan_monster_dat_tbl[0] >= 0 ? app.zukan_monster_dat_tbl[0] & 0xff : -1),(int)app.scr_flg[140],0];
			hp = ( hp * per ) / 100;

			// The HP display is capped at 99999999.
			if ( hp > 99999999 ) {
				hp = 99999999;
			}
			__setColor( app , 16777215 );
			str = string.Format("属性：{0}" , zukan_zoku_name_tbl[app.zukan_monster_dat_tbl[13]] );
			drawString_sub( app , str , x+182+32+40+2 , y+8 , 8 );
			drawString_sub( app , "素材No :"  + get_str_large_num( app , gousei_group_tbl[mon_no]+1,2 ) , x+160-4 , y+8 , 8 );

			drawString_sub( app , "ＨＰ" , x+284 + 40+4 , y+8 , 8 );
			// Below level 2 each number is drawn in red as unknown, and an HP of 0 is drawn as
			// infinity.
			if ( dat != 2 ) {
				__setColor( app , 0xE00000 );
				drawString_sub( app , "不明" , x+420 - 52 + 40 + 16, y+8 , 8 );
				__setColor( app , 16777215 );
			}
			else if ( hp == 0 ) {
				drawString_sub( app , "∞" , x+420 - 32 + 40 + 16, y+8 , 8 );
			}
			else {
				draw_kazu_str_sub( app , hp ,1,x+420+16+16,y+8 , 1 , 8 , 15 );
			}

			exp = energy = 0;
			
			// Bit 2048 of field 21 multiplies EXP and ENERGY by ten. They are then scaled by
			// columns 6 and 7 of the same difficulty row used for HP.
			if ( ( app.zukan_monster_dat_tbl[21] & 2048 ) != 0 ) {
				exp = (app.zukan_monster_dat_tbl[14]*100/100) * 10;
				energy += (app.zukan_monster_dat_tbl[15]*100/100) * 10;
			}
			else {
				exp = (app.zukan_monster_dat_tbl[14]*100/100);
				energy += (app.zukan_monster_dat_tbl[15]*100/100);
			}
			exp = ( exp * emy_nanido_per_tbl[(app.zukan_monster_dat_tbl[0] >= 0 ? app.zukan_monster_dat_tbl[0] & 0xff : -1),(int)app.scr_flg[140] , 6] / 100 );
			energy = ( energy * emy_nanido_per_tbl[(app.zukan_monster_dat_tbl[0] >= 0 ? app.zukan_monster_dat_tbl[0] & 0xff : -1),(int)app.scr_flg[140] , 7] / 100 );

			drawString_sub( app , "ＥＸＰ" , x+454+16+20 , y+8 , 8 );
			if ( dat != 2 ) {
				__setColor( app , 0xE00000 );
				drawString_sub( app , "不明" , x+642 - 52 + 16, y+8 , 8 );
				__setColor( app , 16777215 );
			}
			else {
				draw_kazu_str_sub( app , exp ,1 , x+642+16 , y+8 , 1 ,8 ,15 ) ;
			}
			drawString_sub( app , "ENERGY" , x+676+16 + 20 , y+8 , 8 );
			if ( dat != 2 ) {
				__setColor( app , 0xE00000 );
				drawString_sub( app , "不明" , x+878 - 52 + 16, y+8 , 8 );
				__setColor( app , 16777215 );
			}
			else {
				draw_kazu_str_sub( app , energy ,1 , x+878 , y+8 , 1 ,8 ,15 ) ;
			}

			drawString_sub( app , "ドロップ　　：" , x+26 , y+30 , 8 );
			if ( dat != 2 ) {
				__setColor( app , 0xE00000 );
				drawString_sub( app , "不明" , x+224-40 , y+30 , 8 );
				__setColor( app , 16777215 );
			}
			else if ( app.zukan_monster_dat_tbl[16] == -1 ) {
				drawString_sub( app , "なし" , x+224-40 , y+30 , 8 );
			}
			else {
				draw_ptn_sub( app , get_item_icon(app.zukan_monster_dat_tbl[16]),x+206-60 , y+30 , 25,25,0);
				drawString_sub( app , item_nam_tbl[app.zukan_monster_dat_tbl[16]] , x+224-60 , y+30 , 8 );
			}
			drawString_sub( app , "レアドロップ：" , x+26 , y+50 , 8 );
			if ( dat != 2 ) {
				__setColor( app , 0xE00000 );
				drawString_sub( app , "不明" , x+224-40 , y+50 , 8 );
				__setColor( app , 16777215 );
			}
			else if ( app.zukan_monster_dat_tbl[17] == -1 ) {
				drawString_sub( app , "なし" , x+224-40 , y+50 , 8 );
			}
			else {
				draw_ptn_sub( app , get_item_icon(app.zukan_monster_dat_tbl[17]),x+206-60 , y+50 , 25,25,0);
				drawString_sub( app , item_nam_tbl[app.zukan_monster_dat_tbl[17]] , x+224-60 , y+50 , 8 );
			}

			// Trap-only monsters get a different area label, but the area name comes from the same
			// field 5 lookup.
			if ( monster_trap_only_chk(app,mon_no) != 0 ) {
				drawString_sub( app , "出現エリア【罠専用】：" , x+454 , y+30 , 8 );
				if ( monster_human_chk( app , mon_no ) == 0 && app.zukan_monster_dat_tbl[5] != -1 ) {
					drawString_sub( app , string.Empty + seisoku_point_name[app.zukan_monster_dat_tbl[5]] , x+700 , y+30 , 8 );
				}
				else {
					drawString_sub( app , "不明" , x+700 , y+30 , 8 );
				}
			}
			else {
				drawString_sub( app , "おおよその出現エリア：" , x+454 , y+30 , 8 );
				if ( monster_human_chk( app , mon_no ) == 0 && app.zukan_monster_dat_tbl[5] != -1 ) {
					drawString_sub( app , string.Empty + seisoku_point_name[app.zukan_monster_dat_tbl[5]] , x+700 , y+30 , 8 );
				}
				else {
					drawString_sub( app , "不明" , x+700 , y+30 , 8 );
				}
			}
			if ( monster_human_chk( app , mon_no ) == 0 ) {
				int		kind;

				kind = monster_kind_chg( app.zukan_monster_dat_tbl[21] );
				switch ( kind ) {
				case		0	:{
					str = "竜属";
				} break;
				case		1	:{
					str = "自然属";
				} break;
				case		2	:{
					str = "獣属";
				} break;
				case		3	:{
					str = "鳥属";
				} break;
				case		4	:{
					str = "物質属";
				} break;
				default:{
					str = "自然属";
				} break;
				}
				drawString_sub( app , "捕獲属性　　：" , x+66-40 , y+70 , 8 );
				drawString_sub( app , string.Empty + str , x+66+138-40 , y+70 , 8 );

				kind = monster_size_chg( app.zukan_monster_dat_tbl[1] );
				string	size_str = "普通";
				switch ( kind ) {
				case		0	:{
					size_str = "小さい";
				} break;
				case		1	:{
					size_str = "普通";
				} break;
				default:{
					size_str = "大きい";
				} break;
				}
				drawString_sub( app , "捕獲サイズ　：" , x+280-40 , y+70 , 8 );
				drawString_sub( app , string.Empty + size_str , x+280+138-40 , y+70 , 8 );
				// The food and extra-info lines appear only when get_mon_setume returns a positive
				// value; it is followed by reads of monster_like_msg and monster_place_msg.
				if ( get_mon_setume(app,mon_no) > 0 ) {
					drawString_sub( app , "好物　　　： " + monster_like_msg , x+454 , y+50 , 8 );
					drawString_sub( app , "補足情報　： " + monster_place_msg , x+454 , y+70 , 8 );
				}

			}
			else {
				drawString_sub( app , "捕獲属性　　：" , x+66-40 , y+70 , 8 );
				drawString_sub( app , "－－－" , x+66+138-40 , y+70 , 8 );
				drawString_sub( app , "捕獲サイズ　：" , x+280-40 , y+70 , 8 );
				drawString_sub( app , "－－－" , x+280+138-40 , y+70 , 8 );
				if ( get_mon_setume(app,mon_no) > 0 ) {
					drawString_sub( app , "好物　　　： " + monster_like_msg , x+454 , y+50 , 8 );
					drawString_sub( app , "補足情報　： " + monster_place_msg , x+454 , y+70 , 8 );
				}
				else {
					drawString_sub( app , "好物　　　： －－－"  , x+454 , y+50 , 8 );
					drawString_sub( app , "補足情報　： －－－"  , x+454 , y+70 , 8 );
				}
			}
		}
		else {
			drawString_sub( app , "属性：－" , x+182+32+40+2 , y+8 , 8 );
			drawString_sub( app , "素材No :－－"  , x+160-4 , y+8 , 8 );

			drawString_sub( app , "ＨＰ" , x+284 + 40+4 , y+8 , 8 );
			minus_draw_str( app , x+420 + 32 , y+8 , 5,1 , 8 , 16 );

			drawString_sub( app , "ＥＸＰ" , x+454+16+20 , y+8 , 8 );
			minus_draw_str( app , x+642 - 32+16 , y+8 , 5,1 , 8 , 16 );

			drawString_sub( app , "ENERGY" , x+676+16 + 20 , y+8 , 8 );
			minus_draw_str( app , x+878 - 32+16 , y+8 , 5,1 , 8 , 16 );

			drawString_sub( app , "ドロップ　　：" , x+66-40 , y+30 , 8 );
			drawString_sub( app , "－－－－－－－－" , x+66+138-40 , y+30 , 8 );
			drawString_sub( app , "レアドロップ：" , x+66-40 , y+50 , 8 );
			drawString_sub( app , "－－－－－－－－" , x+66+138-40 , y+50 , 8 );
			drawString_sub( app , "おおよその出現エリア：" , x+454 , y+30 , 8 );
			drawString_sub( app , "－－－－－－－－" , x+700 , y+30 , 8 );
			drawString_sub( app , "捕獲属性　　：" , x+66-40 , y+70 , 8 );
			drawString_sub( app , "－－－" , x+66+138-40 , y+70 , 8 );
			drawString_sub( app , "捕獲サイズ　：" , x+280-40 , y+70 , 8 );
			drawString_sub( app , "－－－" , x+280+138-40 , y+70 , 8 );
		}
	}

	int		zukan_no_get( GameLib app , int idx ) {
		//idxから図鑑番号を取得する
		int		i;

		// The heading positions are stored in ascending order, so the loop stops at the first
		// heading after idx; i is then the count of headings at or before idx.
		for ( i = 0 ; i < app.mon_zukan_atama_tbl_max ; i++ ) {
			if ( app.mon_zukan_atama_tbl[i] > idx ) {
				break;
			}
		}
		// With headings at 0, 10 and 25 and idx 12, i is 2 and the result is 11. That is a 1-based
		// number that skips both heading rows.
		return idx - ( i - 1 );
	}

	void zukan_atama_init( GameLib app ){
		//見出しのリストを取得
		if ( app.mon_zukan_atama_tbl == null ) {
			app.mon_zukan_atama_tbl = new short[15];
			app.mon_zukan_atama_tbl_max = 0;
			int len = mon_zukan_narabi_tbl.Length;
			for( int i = 0 ; i < len ; i ++ ){
				if( mon_zukan_narabi_tbl[i] < 0 ){
					app.mon_zukan_atama_tbl[app.mon_zukan_atama_tbl_max ++] = (short)i;
				}
			}
		}
	}

	void zukan_mon_img_get( GameLib app , int img_no , int idx , float scalex , float scaley , float scalez )
	{
		// The low byte of img_no and the next byte are passed separately, and a negative img_no
		// passes -1. The model goes into object slot 9+idx, and slot 9 is the one menu_zukan_draw
		// renders.
		btl_mon_fbx_road( app , img_no >= 0 ? img_no & 0xff : -1 , ( img_no >> 8 ) & 0xff , idx , -2 );
		if ( GSYS.cobj_data_obj[9+idx] ) {
			M_postScale( 9+idx , scalex , scaley , scalez );
		}
	}

	void zukan_mon_img_del( GameLib app , int idx )
	{
		// Object slot 9+idx and texture slot 108+idx are the pair used by zukan_mon_img_get.
		deleteGameObjectRec( 9+idx );
		deleteTexRec( 108+idx );
		keep_read_tex_name_reset();
		GSYS.res_unload_req_flg = 1;
	}

	void menu_zukan_map_init( GameLib app )
	{
		world_map_show_init( app );
		// genCnt 3 keeps the 3D model hidden until menu_zukan_map_ctrl has counted it down to 0.
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.not_flip_cnt = 1;
		// The map submenu reuses menu_zukan_draw, which adds the world map while zukan_jump_flg is
		// set.
		add_menu( menu_zukan_map_ctrl , menu_zukan_draw , menu_zukan_map_ret );
	}

	void menu_zukan_map_ctrl( GameLib app )
	{
		if ( app.genCnt != 0 ) {
			app.genCnt--;
		}
	}

	void menu_zukan_map_ret( GameLib app )
	{
		image_delete( app , 1 );
		// Clearing zukan_jump_flg removes the map overlay and re-enables button highlighting in
		// menu_zukan_draw.
		app.zukan_jump_flg = 0;
		app.zukan_map_new_flg = 0;
		kill_menu();
	}
}
