/*
 * Draws one page of a grid of list cells for many menu screens, choosing by draw_type how each
 * entry is dimmed, highlighted and filled with icons, names, counts, stats and prices.
 * item_list_draw2 first derives get_mnu_flg from app menu, shop, option, system and dialog state;
 * that flag decides whether each cell also registers a touch key through sys_key_req. When
 * app.menu_pos_add_x is nonzero, drawing goes into an offset, zoomed request with clipping off.
 * The current page and a neighbour page 960 pixels away are then both drawn, and the request and
 * clipping are restored at the end, so those two steps must stay paired. Cells at or past list_max
 * are drawn as empty windows.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem  {
/// <summary>
/// Parameters as the code uses them: list holds entry numbers read from draw_idx_sta on;
/// draw_dip_max cells are laid out x_line per row with xwh by yht spacing; wh and ht size each
/// window; now_sel is the list index to highlight and stop_sel picks its style; sys_key_st is the
/// first touch key id, and a negative value registers none.
/// </summary>
void item_list_draw2( GameLib app, int sx, int sy, int wh, int ht, int xwh, int yht, short[] list, string[] draw_str_tbl, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st )
{
	int get_mnu_flg;
	int i;
	int j;
	int ii;
	int x;
	int y;
	int aa;
	int bb;
	int p_now_sel	;
	int p_chr_idx	;
	int ptn_sprno;
	int draw_sta;
	// A nonzero get_mnu_flg suppresses touch-key registration for every cell in this call. Each
	// draw_type checks its own state flags, and an open dialog or a page slide sets the flag
	// regardless.
	get_mnu_flg = 0;	
	int chr_idx;
	p_chr_idx=-1;
	p_now_sel=-1;
	int add_x=0;
	int draw_time=1;

	int wp=0;
	int jj;
	int atk_plus;
	int vvv;
	
	if(draw_type==0 || draw_type==9)
	{
		if(( app.mnuFlg	& 0x18080001	)!=0)
		{
			get_mnu_flg=1;
		}
	}
	else if(draw_type==2 || draw_type==1 || draw_type==3 || draw_type==11)
	{
		if((app.mnuFlg	& 0x2080	)!=0)
		{
			get_mnu_flg=1;
		}
		
		// For skill lists the shown character's slot is turned into a character index through
		// scr_hensu[269+show_chr]; skill_use_chk below receives that index.
		p_chr_idx=app.scr_hensu[269	+app.show_chr	];
		p_now_sel=app.show_chr;
	}
	else if(draw_type==6)
	{
		if(app.shop_sel_flg!=0)get_mnu_flg=1;
	}
	else if(draw_type==10)
	{
		if(app.selOpt>0)get_mnu_flg=1;
		p_chr_idx=app.scr_hensu[269	+app.show_chr	];
		p_now_sel=app.show_chr;
	}
	
	else if(draw_type==15 || draw_type==16)
	{
		if(app.selSys!=0)get_mnu_flg=1;
	}
	
	else if(draw_type==18)
	{
		wp=app.now_max_cost-combo_cost_get(app,app.scr_hensu[269	+app.show_chr	],-1);
	}
	
	if(app.dialogFlg!=0)get_mnu_flg=1;
	
	int sx2=sx;
	int sy2=sy;
	
	
		if(app.menu_pos_add_x!=0)
		{
			
			// Pending draw requests are flushed before the request state changes, so earlier draws
			// keep the old layer settings; the flush and reset after the loop restore the state.
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer],0+screen_ofx,sy2-screen_ofy,960,yht*(draw_dip_max/x_line),480,yht*(draw_dip_max/x_line)/2);

clip_enable_flg=false;
			
			// Inside the offset request the origin becomes relative: sx2 becomes sx-screen_ofx,
			// and sy2 becomes sy-(sy+screen_ofy), which is -screen_ofy, because the request itself
			// already starts at sy-screen_ofy.
			sx2	-=(0+screen_ofx);
			sy2	-=(sy+screen_ofy);
			// Pass 0 draws the current page and pass 1 the neighbouring page; key registration is
			// off for both.
			draw_time=2;
			get_mnu_flg=1;
			
		}
		
		int size_v=sy2;
		int size_i=draw_idx_sta;
		for(vvv=0;vvv<draw_time;vvv++)
		{
			
			int size_h=sx2+app.menu_pos_add_x;
			
			// size_a picks the neighbour's side: a positive menu_pos_add_x makes pass 1 show the
			// earlier page 960 to the left, otherwise the later page 960 to the right.
			int size_a=1;
			if(vvv!=0)
			{
				if(app.menu_pos_add_x>0)size_a=-1;
			}
			
			// Example with draw_dip_max 8, draw_idx_sta 16 and menu_pos_add_x 100: pass 1 starts
			// at index 8 at x offset sx2+100-960; with -100 it starts at 24 at sx2-100+960. A
			// non-negative menu_flick_jump_idx replaces the neighbour's start index outright.
			if(app.menu_flick_jump_idx>=0 && vvv>0)
			{
				size_i	=app.menu_flick_jump_idx;	
			}
			else
			{
				size_i	+=draw_dip_max*(vvv*size_a);
			}
			
			size_h+=960*(vvv*size_a);
			
			int _ii	;
			_ii=size_i;
			
			for(i=0;i<draw_dip_max;i++)
			{
				// Cell i sits at column i%x_line and row i/x_line; with x_line 2 and i 5 that is
				// column 1, row 2, so aa is xwh and bb is 2*yht.
				aa=(i%x_line)*xwh;
				bb=(i/x_line)*yht;
				
				// x and y stay in screen space from sx and sy, so touch rectangles ignore the
				// slide offset applied to _hh and _vv.
				x=sx+aa;
				y=sy+bb;
				
				int _hh	;
				int _vv	;
				_hh=size_h+aa;
				_vv	=size_v+bb;
			if(_ii	>=list_max)
			{
				window_draw(app,_hh,_vv,wh,ht,KEY_DIR_2	,5,100);
			}
			else
			{
				// a_trans1 starts at 100 for a normal entry. The checks below switch it to
				// KEY_DIR_ANA_ALL to dim the entry, and any value other than 100 later turns the
				// text grey.
				int a_trans1=100;
				int item_no=list[_ii	];
				
				int windows_type=KEY_DIR_2	;
				__setColor(app,0xffffff	);
				setShadowColor(app,0	);
				int wd_pat;
				
				wd_pat=0;
				// The selected cell gets pattern 4 and yellow text only when stop_sel is 0 or 2
				// and no slide is in progress; only stop_sel 0 also sets the 0x4000 window bit.
				if(_ii	==now_sel)
				{
					
					if(stop_sel==0 || stop_sel==2)
					{
						if(app.menu_pos_add_x==0)
						{
							wd_pat=4;
							if(stop_sel==0)
							{
								windows_type|=0x4000;
							}
							__setColor(app,0xffff00);
						}
					}
				}
				
				if(draw_type	==0)
				{
					// In draw_type 0 outside battle with selGrp 0, an item whose item_dat_tbl
					// column 0 lacks the KEY_DIR_2 bit is dimmed.
					if((item_dat_tbl[list[_ii	]][0	]&KEY_DIR_2	)==0 && app.selGrp==0 && app.battle_flg==false)
					{
						// Resetting windows_type to KEY_DIR_2 while keeping only the 0x4000 bit
						// drops other flags but preserves the selection style; later branches use
						// the same reset.
						windows_type=KEY_DIR_2	|(windows_type&0x4000);
						a_trans1=KEY_DIR_ANA_ALL;
					}
					// In battle, items whose column 2 is KEY_DIR_31 or 79 skip these checks.
					// KEY_DIR_19 and KEY_DIR_20 items dim when living_chr_get plus jyogai_chk
					// equals btl_ply_max, and the rest dim when exp_up_item_use_chk returns 0.
					if(app.battle_flg==true)
					{
						if(item_dat_tbl[list[_ii	]][2	]!=KEY_DIR_31	 && item_dat_tbl[list[_ii	]][2	]!=79)
						{
							if((item_dat_tbl[list[_ii	]][2	]==KEY_DIR_19	 || item_dat_tbl[list[_ii	]][2	]==KEY_DIR_20) && living_chr_get(app,0)+jyogai_chk(app,0	)==app.btl_ply_max )
							{
								a_trans1=KEY_DIR_ANA_ALL;
							}
							else if(exp_up_item_use_chk(app,list[_ii	])==0)
							{
								a_trans1=KEY_DIR_ANA_ALL;
							}
							else if((item_effect_no_tbl[list[_ii	]][2	]&65536)!=0)
							{
								if(app.scr_hensu[317]==999 || app.scr_hensu[317]==999 || app.scr_hensu[317]==999)a_trans1=KEY_DIR_ANA_ALL;
							}
							
						}
					}
				}
				else if(draw_type==2 || draw_type==1	)
				{
					int ret;
					ret=0;

					// With option 0, skill_use_chk's result is used directly, and any nonzero
					// result dims the skill.
					if(option==0)
					{
						if(draw_type==1)
						{
							ret=skill_use_chk(app,p_chr_idx,list[_ii	]	,get_chr_sp(app,p_chr_idx	)	,0);
						}
						else
						{
							ret=skill_use_chk(app,p_chr_idx,list[_ii	],get_chr_sp(app,p_chr_idx	),0);
						}
					}
					else if(option==1)
					{
						// Option 1 starts dimmed. ret is cleared when bcombo_ply_flg is set, or
						// when skill_use_chk returns 0 for the acting unit at btl_act_que_tbl[0],
						// using battle SP for draw_type 2 and BP for draw_type 1. Other option
						// values leave ret at 0.
						ret=1;
						if(app.bcombo_ply_flg==true || (draw_type==2	&& skill_use_chk(app,p_chr_idx,(int)list[_ii	],get_btl_chr_sp_write(app,app.btl_act_que_tbl[0]),1)==0) || (draw_type==1 && skill_use_chk(app,p_chr_idx,(int)list[_ii	],app.btl_chr_bp_write[app.btl_act_que_tbl[0]],1)==0))ret=0;
					}
					
					if(ret!=0)
					{
						a_trans1=KEY_DIR_ANA_ALL;
						windows_type=KEY_DIR_2	|(windows_type&0x4000);
					}
				
 					if(app.battle_flg==true)
 					{
 						// In battle, a skill whose skill_data_tbl column 8 equals KEY_DIR_8 is
 						// also dimmed by the same living-plus-excluded count test used for items.
 						if(skill_data_tbl[list[_ii	]][8]==KEY_DIR_8	)
 						{
 							if(living_chr_get(app,0)+jyogai_chk(app,0	)==app.btl_ply_max)
 							{
								a_trans1=KEY_DIR_ANA_ALL;
								windows_type=KEY_DIR_2	|(windows_type&0x4000);
							}
						}
					}
				}
				else if(draw_type==6)
				{
					// A shop row is dimmed when its price is negative, or by shop_mode. Mode 0
					// dims when sint_cmp against scr_hensu from 308 is below zero, or when the
					// count plus the pending purchase reaches 99 (column 0 bit 0 clear) or
					// get_now_wep_have_max (bit 0 set). Mode 4 uses sint_cmp2 over 255 and 1249
					// and the 99 cap. Mode 8 uses the kakin_hensu balance and the
					// kakin_item_para[_ii,4] cap, and also dims rows past the kakin_item_para rows
					// while scr_hensu[90] is 0.
					if(app.shop_price_list[_ii	]<0 || (app.shop_mode==0 && (sint_cmp(app,app.scr_hensu,308,app.shop_price_list[_ii	])	<0 || ((item_dat_tbl[list[_ii	]][0]&1)==0 && get_have_item_num(app,list[_ii	],0,0)+app.shop_buy_num_list[_ii	]>=99) || ((item_dat_tbl[list[_ii	]][0]&1)!=0 && get_have_wep_num(app)+app.shop_buy_num_list[_ii	]>=get_now_wep_have_max(app))) || (app.shop_mode==4 && (sint_cmp2(app,app.scr_hensu,255,1249,app.shop_price_list[_ii	])	<0 || (get_have_item_num(app,list[_ii	],0,0)+app.shop_buy_num_list[_ii	])>=99)) || (app.shop_mode==8 && (sint_get(app,app.kakin_hensu,0	)-app.shop_price_list[_ii	]<0 || (get_have_item_num(app,list[_ii	],0,1)+app.shop_buy_num_list[_ii	])>=kakin_item_para[_ii,4]))) || (app.shop_mode==8 && app.scr_hensu[90]==0 && _ii>=kakin_item_para.GetLength(0)))
					{
						a_trans1=KEY_DIR_ANA_ALL;
						windows_type=KEY_DIR_2	|(windows_type&0x4000);
					}
					
					if(app.shop_mode==1 || app.shop_mode==7)
					{
						// In modes 1 and 7 with shop_sell_type 0, the highlight is removed when
						// selOdr and sys_save[KEY_DIR_17] are both nonzero.
						if(app.shop_sell_type==0 && app.selOdr!=0 && app.sys_save[KEY_DIR_17]!=0)
						{
							windows_type&=~(0x4000);
							wd_pat=0;
							__setColor(app,0xffffff);
						}
					}
					
					if(app.shop_mode==1 || app.shop_mode==7)
					{
						if(app.shop_sell_type==0)
						{
							// scr_hensu[1700+n] packs two bytes: bits 8 to 15 give the value
							// passed to get_wep_param and wep_option_draw, and the low byte plus
							// 100 gives an item number, so 0x0312 yields 3 and 118. A nonzero
							// get_wep_param column 14 dims the row here.
							wp= (short)((app.scr_hensu[1700	+app.have_item_list[_ii	]	]>>8)&0xff);
							if(get_wep_param(app,wp,14	)!=0)
							{
								a_trans1=KEY_DIR_ANA_ALL;
								windows_type=KEY_DIR_2	|(windows_type&0x4000);
							}
							
						}
					}
				
				}
				else if(draw_type==5)
				{
					if(list[_ii	]!=9999 && app.selEqu>=2)
					{
						// Checked only for selEqu 2 and above. The entry dims when column 2 is 0,
						// chr_soubi_chk is nonzero and the character's value in slot
						// soubi_idx_tbl[selEqu] differs from this entry, or when ring_soubi_ok_chk
						// returns anything but 1.
						if((item_dat_tbl[list[_ii	]][2	]==0 && chr_soubi_chk(app,app.show_chr,list[_ii	])!=0 && app.scr_hensu[soubi_idx_tbl[app.selEqu]+app.scr_hensu[269	+app.show_chr	]]!=list[_ii	]) || ring_soubi_ok_chk(app,app.show_chr,app.selEqu-2,list[_ii	])!=1)
						{
							a_trans1=KEY_DIR_ANA_ALL;
							windows_type=KEY_DIR_2	|(windows_type&0x4000);
						}
					}
				}
				else if(draw_type==10)
				{
					if(app.selOpt>0)
					{
						windows_type&=~(0x4000);
					}
				}
				else if(draw_type==11)
				{
					// Entry numbers from 151 map three per character through (n-151)/3+1, so 151
					// to 153 give 1 and 157 gives 3. btl_narabi_idx_get turns that into a battle
					// slot, and dimming follows from its HP, status bits 3072, flag bits 17301508,
					// and whether scr_hensu[393] equals scr_hensu[762].
					chr_idx=btl_narabi_idx_get(app,((list[_ii	]-151)/3)+1);
					if(app.scr_hensu[393]!=app.scr_hensu[762] || app.btl_chr_hp[chr_idx	]<=0 || (app.btl_chr_stat[chr_idx	]&3072)!=0 || (app.btl_chr_flg[chr_idx	]&17301508)!=0)a_trans1=KEY_DIR_ANA_ALL;
				}
				
				else if(draw_type	==KEY_DIR_SC_UP	)
				{
					if(app.selAsk==0 && app.selEqu==0)
					{
						windows_type&=~(0x4000);
						wd_pat=0;
						__setColor(app,0xffffff);
					}
				}
				else if(draw_type	==KEY_DIR_SC_DN	)
				{
					// Entries pack a 4-bit value in bits 12 to 15 and an index plus one in bits 0
					// to 11, so 0x3005 gives 3 and index 4. Dimming applies only while
					// skill_gousei[0]'s index is below 87 and chr_zoku_chk returns 0.
					if((short)((app.skill_gousei[0]&0xfff)-1)<87  && chr_zoku_chk(app,(short)((list[_ii	]>>12)&0xf),(short)((list[_ii	]&0xfff)-1))==0)
					{
						a_trans1=KEY_DIR_ANA_ALL;
					}
				}
				else if(draw_type==KEY_DIR_1	|| draw_type==KEY_DIR_2	)
				{
					if(app.selOpt!=0 && app.sys_save[KEY_DIR_17]!=0)
					{
						windows_type&=~(0x4000);
						wd_pat=0;
						__setColor(app,0xffffff);
					}
				}
				else if(draw_type==KEY_DIR_7	)
				{
					// have_item_list values of 150 or more read their parameter from
					// scr_hensu[1694+(v-150)] instead of the packed byte. A get_wep_param column 1
					// of 999 or more sets window bit 32768.
					if(app.have_item_list[_ii	]>=150)
					{
						wp=app.scr_hensu[1694+(app.have_item_list[_ii	]-150)];
					}
					else
					{
						wp=(short)((app.scr_hensu[1700	+app.have_item_list[_ii	]	]>>8)&0xff);
					}
					if(get_wep_param(app,wp,1	)>=999)
					{
						windows_type|=32768;
					}
				}
				
				// The window is drawn before its contents, so icons and text land on top of it.
				window_draw(app,_hh=size_h+aa,_vv=size_v+bb,wh,ht,windows_type,wd_pat,a_trans1);
				
				// Dimmed entries switch to grey here, so all following text in this cell is grey
				// unless a later call sets another color.
				if(a_trans1!=100)
				{
					__setColor(app,0x949494);
				}

				// wd_pat is reset so icons are drawn with pattern 0, even on the selected cell.
				wd_pat=0;
				if(draw_type==0 || draw_type==5 || draw_type==9)
				{
					if(draw_type==9)
					{
						// draw_type 9 takes the icon and the ATK table index from list, and the
						// name, option byte and plus value from shop_item_list; the plus value is
						// drawn only when get_have_wep_atk is positive.
						ptn_sprno=get_item_icon(item_no);
						if(ptn_sprno>=0)
						{
							draw_ptn_sub2(app,ptn_sprno,_hh+KEY_DIR_SC_DN,_vv+KEY_DIR_17,60,60,wd_pat,100,a_trans1,0,0,0,0,0,0);
						}
						
						draw_sta=app.shop_item_list[_ii	];
						
						wep_name_draw(app,(int)draw_sta,60+_hh,_vv+10,0,8);
						int aw;
						aw=(short)((app.scr_hensu[1700	+app.shop_item_list[_ii	]	]>>8)&0xff);
						wep_option_draw(app,58+_hh,_vv+KEY_DIR_24	,aw,0);
						
						drawString_sub(app,"ＡＴＫ",_hh+(189-KEY_DIR_2),_vv+69,8);
						draw_kazu_str_sub(app,wep_str_tbl[item_no-100],1,_hh+(366-80),_vv+69,1,8,KEY_DIR_1	);
						wp=get_have_wep_atk(app,(int)app.shop_item_list[_ii	],2);
						if(wp	>0)
						{
							drawString_sub(app,"＋",_hh+(366+6-USER_KEY_BUTTON_MAX),_vv+69,8);
							draw_kazu_str_sub(app,wp,1,_hh+(366),_vv+69,1,8,KEY_DIR_1	);
						}

						wp=(short)((app.scr_hensu[1700	+app.shop_item_list[_ii	]	]>>8)&0xff);
						// A nonzero column 14 shows pattern 136. Otherwise pattern 179 is drawn
						// over a small red square, which appears only when the row's shop price is
						// nonzero.
						if(get_wep_param(app,wp,14	)!=0)
						{
							draw_ptn(app,136,_hh+(390+3),_vv+KEY_DIR_23);
						}
						else
						{
							if(app.shop_price_list[_ii	]!=0)
							{
								__setColor(app,0xff0700);
								_fillRect(_hh+(390+6),_vv+KEY_DIR_23+6,KEY_DIR_2,KEY_DIR_2);
							}
							draw_ptn(app,179,_hh+(390),_vv+KEY_DIR_23);
						}
						
						// Items with the USER_KEY_BUTTON_MAX bit set in column 0 get a
						// half-transparent black overlay (alpha 0x7f) across the whole cell.
						if((item_dat_tbl[item_no][0	]&USER_KEY_BUTTON_MAX	)!=0)
						{
							
							fillRectRGB(_hh,_vv,wh,ht,0x7f000000,0,1);
						}
					}
					else if(draw_type==0 || item_no!=9999)
					{
						// draw_type 5 with selEqu 0 lists packed indices, so the item number comes
						// from the low byte plus 100.
						if(draw_type==5 && app.selEqu==0)item_no=(short)(app.scr_hensu[1700+list[_ii]]&0xff)+100;
						ptn_sprno=get_item_icon(item_no);
						if(ptn_sprno>=0)
						{
							if(app.battle_flg	==false)
							{
								draw_ptn_sub2(app,ptn_sprno,_hh+KEY_DIR_SC_DN,_vv+KEY_DIR_3,60,60,wd_pat,100,a_trans1,0,0,0,0,0,0);
							}
							else
							{
								draw_ptn_sub2(app,ptn_sprno,_hh+KEY_DIR_4,_vv+9,60,60,wd_pat,100,a_trans1,0,0,0,0,0,0);
							}
						}
						
						// From here a_trans1 holds the owned count, not the transparency, since
						// the icon is already drawn. Numbers below 465 read scr_flg[720+n] and
						// higher ones read scr_flg[600+(n-465)], so 470 reads scr_flg[605].
						if(item_no<465)a_trans1=app.scr_flg[720+item_no];
						else	a_trans1=app.scr_flg[600+(item_no-465	)];

						// Numbers 260 to 357 show a DEF value from amr_def_tbl[list-260], and 100
						// to 259 show name and option through wep_name_draw and wep_option_draw.
						// Everything else shows the count and a name from draw_str_tbl.
						if(item_no>=260 && item_no<358)
						{
						
							draw_kazu_str_sub(app,a_trans1,1,_hh+(357-KEY_DIR_2),_vv+10,1,8,KEY_DIR_1	);
							
							drawString_sub(app,draw_str_tbl[item_no],_hh+60,_vv+10,8);

							drawString_sub(app,"ＤＥＦ",_hh+(260-KEY_DIR_18-3),_vv+KEY_DIR_28	,8);

							draw_kazu_str_sub(app,amr_def_tbl[list[_ii]-260],1,_hh+((260+97)-KEY_DIR_2-2),_vv+KEY_DIR_28,1,8,KEY_DIR_1	);
						}
						else if(item_no>=100 && item_no<260)
						{
							
							wep_name_draw(app,list[_ii],_hh+60,_vv+10,0,8);
							wep_option_draw(app,58+_hh,_vv+KEY_DIR_24	,(short)((app.scr_hensu[1700	+list[_ii	]	]>>8)&0xff),0);
						}
						else
						{
							if(app.battle_flg==true)
							{
								// In battle the count uses another font, and KEY_DIR_10 is
								// restored before the name is drawn.
								setFont(0,KEY_DIR_2);							
								draw_kazu_str_sub(app,a_trans1,1,_hh+350,_vv+KEY_DIR_4,1,8,KEY_DIR_1	);
								setFont(0,KEY_DIR_10);
								drawString_sub(app,draw_str_tbl[item_no],_hh+USER_KEY_BUTTON_MAX+add_x,_vv+14,8);
							}
							else
							{
								draw_kazu_str_sub(app,a_trans1,1,_hh+(360-KEY_DIR_2),_vv+KEY_DIR_11,1,8,KEY_DIR_1	);
								// Outside battle in draw_type 5, names failing ring_soubi_ok_chk
								// are greyed even when the window was not dimmed.
								if(draw_type!=0 && ring_soubi_ok_chk(app,app.show_chr,app.selEqu-2,item_no)!=1)
								{
									__setColor(app,0x949494);
								}
								
								drawString_sub(app,draw_str_tbl[item_no],_hh+60+add_x,_vv+KEY_DIR_11,8);
							}
						}
					}
					else
					{
						drawString_sub(app,"装備を外す",_hh+60,_vv+KEY_DIR_11,8);
					}
				}
				else if(draw_type==KEY_DIR_8	)
				{
					// A -1 entry shows only a fixed label. Otherwise the icon comes from
					// mon_zoku_icon_tbl by entry and the name from monster_name_tbl by
					// shop_item_list, not by list.
					if(list[_ii	]!=-1)
					{
						ptn_sprno=mon_zoku_icon_tbl[list[_ii	]];
						draw_ptn_sub2(app,ptn_sprno,_hh+KEY_DIR_4,_vv+KEY_DIR_5,60,60,wd_pat,100,a_trans1,0,0,0,0,0,0);
						
						drawString_sub(app,monster_name_tbl[  app.shop_item_list[_ii]  ],_hh+USER_KEY_BUTTON_MAX,_vv+14,8);
						
						if (app.shop_price_list[_ii] != 0)
						{
							__setColor(app, 0xff0700);
							_fillRect(_hh+334+6, _vv+10+6, KEY_DIR_2, KEY_DIR_2);
						}
						draw_ptn(app, 179, _hh+334, _vv+10);
					}
					else
					{
						drawString_sub(app,"捕獲していません",_hh+USER_KEY_BUTTON_MAX,_vv+14,8);
					}
				}
				else if(draw_type==2	 || draw_type==1	|| draw_type==3	|| draw_type==KEY_DIR_5	)
				{
					// Negative skill numbers leave the cell as a bare window.
					if(item_no<=-1)
					{
					}
					else
					{
						skill_data_draw(app,_hh,_vv,app.show_chr,item_no,a_trans1);
					}
				}
		
				else if(draw_type==11 || draw_type == 10)
				{
					// The portrait index uses the same (n-151)/3+1 mapping as draw_type 11's
					// dimming.
					draw_ptn_sub2(app,menu_bup_start_tbl[(item_no-151)/3+1]+KEY_DIR_1,_hh+618,_vv+6,100,100,wd_pat,100,a_trans1,0,0,0,0,0,0);
					setFont(0,KEY_DIR_18);
					drawString_sub(app,draw_str_tbl[item_no],_hh+wh/2,_vv+10,9);
					setFont(0,KEY_DIR_10);
					
				}
				else if(draw_type==KEY_DIR_SC_UP || draw_type==KEY_DIR_SC_DN)
				{
					// The low 12 bits minus one select both the icon and the name. For
					// KEY_DIR_SC_DN the top 4 bits go to menu_bup_draw_sub, with 1 passed when the
					// row is dimmed.
					ii=(short)((item_no&0xfff)-1);
					draw_ptn_sub2(app,get_skill_icon(ii),_hh+KEY_DIR_SC_DN,_vv+KEY_DIR_3,60,60,wd_pat,100,a_trans1,0,0,0,0,0,0);
					
					if(draw_type==KEY_DIR_SC_DN)menu_bup_draw_sub(app,209+_hh,8+_vv,(short)((item_no>>12)&0xf),6,0,a_trans1==100?0:1,0,-1);
					
					drawString_sub(app,draw_str_tbl[ii],_hh+60,_vv+KEY_DIR_11,8);
				}
				else if(draw_type==14 || draw_type == KEY_DIR_1 || draw_type == KEY_DIR_2 || draw_type == KEY_DIR_3 || draw_type == KEY_DIR_7  )
				{
					// draw_type 14 and KEY_DIR_3 take the stored value j from have_item_list, and
					// the others take it from shop_item_list; list still provides item_no.
					if(draw_type==14 || draw_type == KEY_DIR_3 )
					{
						j=app.have_item_list[_ii	];
					}
					else
					{
						j=app.shop_item_list[_ii	];
					}
					// 9999 is displayed as item number 532. Values of 150 or more resolve through
					// scr_hensu[514+...] and scr_hensu[1694+...] and get an extra marker, and
					// smaller values decode j's packed word.
					if(item_no == 9999)item_no=532;
					else if(item_no>=150)
					{
						item_no=app.scr_hensu[514+(item_no-150)];
						wp=app.scr_hensu[1694+(j-150)];
						drawString_sub(app,"Ｅ",_hh+60-KEY_DIR_16,_vv+10,8);

					}
					else
					{
						item_no=(short)(app.scr_hensu[1700	+j	]&0xff)+100;
						wp= (short)((app.scr_hensu[1700	+j	]>>8)&0xff);
					}
					ptn_sprno=get_item_icon(item_no);
					if(ptn_sprno>=0)
					{
						draw_ptn_sub2(app,ptn_sprno,_hh+KEY_DIR_SC_DN,_vv+KEY_DIR_17,60,60,wd_pat,100,a_trans1,0,0,0,0,0,0);
					}
					
					// When j is 9999 the ATK block is skipped and a count from
					// scr_flg[600+item_no-465] is drawn; for item number 532 that is scr_flg[667].
					if(j!=9999)
					{
						wep_name_draw(app,j,_hh+(60),_vv+10,0,8);
						wep_option_draw(app,58+_hh,_vv+KEY_DIR_24	,wp,0);
						
						drawString_sub(app,"ＡＴＫ",_hh+(189-KEY_DIR_2),_vv+72,8);
						draw_kazu_str_sub(app,wep_str_tbl[item_no-100],1,_hh+(366-80),_vv+72,1,8,KEY_DIR_1	);
						
						atk_plus=get_have_wep_atk(app,(int)j,2);
						
						if(atk_plus	>0)
						{
							drawString_sub(app,"＋",_hh+(366-USER_KEY_BUTTON_MAX+4),_vv+72,8);
							draw_kazu_str_sub(app,atk_plus,1,_hh+(366),_vv+72,1,8,KEY_DIR_1	);
						}
						
						int plus_ptn;
						
						plus_ptn=SYS_KEY_BUTTON_ON;

						draw_ptn(app,plus_ptn,_hh+KEY_DIR_27,_vv+76);

						draw_kazu_str_sub(app,get_wep_param(app,wp,0),1,_hh+(58+60+1-4),_vv+(KEY_DIR_24+5+KEY_DIR_15),1,8,KEY_DIR_1	);

						// The end marker differs by type. KEY_DIR_1 works like draw_type 9 but
						// keys the red square on shop_buy_num_list, KEY_DIR_2 only shows 136, and
						// KEY_DIR_3 shows 137 when column 14 is 0 and 136 otherwise.
						if(draw_type==KEY_DIR_1	)
						{
							if(get_wep_param(app,wp,14	)!=0)
							{
								draw_ptn(app,136,_hh+(390+3),_vv+KEY_DIR_23);
							}
							else
							{
								if(app.shop_buy_num_list[_ii	]!=0)
								{
									__setColor(app,0xff0700);
									_fillRect(_hh+(390+6),_vv+KEY_DIR_23+6,KEY_DIR_2,KEY_DIR_2);
								}
								draw_ptn(app,179,_hh+(390),_vv+KEY_DIR_23);
							}
						}
						else if(draw_type==KEY_DIR_2	)
						{
							if(get_wep_param(app,wp,14	)!=0)
							{
								draw_ptn(app,136,_hh+(390+3),_vv+KEY_DIR_23);
							}
						}
						else if(draw_type==KEY_DIR_3	)
						{
							if(get_wep_param(app,wp,14	)==0)
							{
								draw_ptn(app,137,_hh+(390-8),_vv+(KEY_DIR_23-1));
							}
							else
							{
									// lock_ani_time counts down by one per draw while pattern 136
									// shakes by one pixel using a_i. Because it indexes a
									// four-entry array, a nonzero value must lie between 1 and 4.
									if(app.lock_ani_time!=0 && app.lock_ani_wep_idx==wp)
									{
										int [] a_i={-1,1,-1,1};
										
										draw_ptn(app,136,_hh+(390-7+a_i[app.lock_ani_time-1]),_vv+KEY_DIR_23+2);
										app.lock_ani_time--;
									}
									else
									{
											draw_ptn(app,136,_hh+(390-7),_vv+KEY_DIR_23+2);
									}
							}
						}
					}
					else
					{
						draw_kazu_str_sub(app,app.scr_flg[600+item_no-465],1,_hh+360,_vv+(KEY_DIR_24),1,8,KEY_DIR_1	);
						drawString_sub(app,draw_str_tbl[ item_no ],_hh+(60),_vv+KEY_DIR_24,8);
					}
				}
				else if(draw_type==6	)
				{
					ptn_sprno=get_item_icon(item_no);
					if(ptn_sprno>=0)
					{
						draw_ptn_sub2(app,ptn_sprno,_hh+KEY_DIR_SC_DN,_vv+KEY_DIR_17,60,60,0,100,a_trans1,0,0,0,0,0,0);
					}
					
					
					// Sell rows with shop_sell_type 0 are named from have_item_list via
					// wep_name_draw, passing 1 when dimmed. Other rows index draw_str_tbl by row
					// position, not by item number.
					if(app.shop_mode==1 || app.shop_mode==7)
					{
					
						if(app.shop_sell_type==0)
						{
							wd_pat=0;
							if(a_trans1!=100)wd_pat=1;
						
							wep_name_draw(app,app.have_item_list[_ii]	,_hh+(60),_vv+10,wd_pat,8);
						}
						else
						{
							drawString_sub(app,draw_str_tbl[_ii	],_hh+(60),_vv+(KEY_DIR_9),8);
						}
					}
					else
					{
						drawString_sub(app,draw_str_tbl[_ii	],_hh+(60),_vv+(KEY_DIR_9),8);
					}
					// Mode 8 rows past kakin_item_para while scr_hensu[90] is 0 show a fixed note
					// instead of counts, matching the dimming rule above.
					if(app.shop_mode==8 && app.scr_hensu[90]==0 && _ii>=kakin_item_para.GetLength(0))
					{
						drawString_sub(app,"■付きデータの物語終盤で利用可",_hh+(60),_vv+60,8);
					}
					else if((item_dat_tbl[item_no][0	]&7)!=0)
					{
						// Sell rows show option, ATK and any plus value, then the price
						// (minus_draw_str when negative), a suffix chosen by mode 7, and the
						// marker keyed on shop_buy_num_list.
						if((app.shop_mode==1 || app.shop_mode==7) && app.shop_sell_type==0)
						{
							wp=(short)((app.scr_hensu[1700	+app.have_item_list[_ii	]	]>>8)&0xff);
							wep_option_draw(app,58+_hh,_vv+KEY_DIR_24	,wp,0);

							drawString_sub(app,"ＡＴＫ",_hh+((189-KEY_DIR_2)-126),_vv+72,8,KEY_DIR_6	);
							draw_kazu_str_sub(app,wep_str_tbl[item_no-100],1,_hh+((366-80)-126),_vv+72,1,8,KEY_DIR_2	);
							wp=get_have_wep_atk(app,(int)app.have_item_list[_ii	],2);
							if(wp	>0)
							{
								
								drawString_sub(app,"＋",_hh+((366-USER_KEY_BUTTON_MAX+5)-126),_vv+72,8);
								draw_kazu_str_sub(app,wp,1,_hh+(366-130),_vv+72,1,8,KEY_DIR_1	);
							}

							if(app.shop_price_list[_ii	]>=0)
							{
								draw_kazu_str_sub(app,app.shop_price_list[_ii	],1,_hh+(360+10-3-5),_vv+71,1,8,KEY_DIR_1	);
							}
							else
							{
								minus_draw_str(app,_hh+(360+10-3-5),_vv+71,5,1,8,KEY_DIR_2	);
							}
							__setColor(app,0xffba00);
							if(app.shop_mode	==7)
							{
								drawString_sub(app,"枚",_hh+((370+KEY_DIR_2+5)-3-5),_vv+71,8);
							}
							else
							{
								drawString_sub(app,"EN",_hh+((370+KEY_DIR_2+5)-3-5),_vv+71,8);
							}

							wp=(short)((app.scr_hensu[1700	+app.have_item_list[_ii	]	]>>8)&0xff);
							if(get_wep_param(app,wp,14	)!=0)
							{
								draw_ptn(app,136,_hh+(390+3),_vv+KEY_DIR_23);
							}
							else
							{
								if(app.shop_buy_num_list[_ii	]!=0)
								{
									__setColor(app,0xff0700);
									_fillRect(_hh+(390+6),_vv+KEY_DIR_23+6,KEY_DIR_2,KEY_DIR_2);
								}
								draw_ptn(app,179,_hh+(390),_vv+KEY_DIR_23);
							}
						}
						else
						{
							// Bit 0 selects ATK with get_have_wep_num counts, otherwise DEF with
							// get_have_item_num counts; wp and jj hold the flag-0 and flag-1
							// results.
							if((item_dat_tbl[item_no][0	]&1)==1)
							{
								drawString_sub(app,"ＡＴＫ",_hh+(270-3),_vv+60,8,KEY_DIR_6	);
								draw_kazu_str_sub(app,wep_str_tbl[item_no-100],1,_hh+(370-2),_vv+60,1,8,KEY_DIR_1	);
								wp=get_have_wep_num(app,item_no,0);
								jj=get_have_wep_num(app,item_no,1);
								
							}
							else
							{
								drawString_sub(app,"ＤＥＦ",_hh+(270-3),_vv+60,8,KEY_DIR_6	);
								draw_kazu_str_sub(app,amr_def_tbl[item_no-260],1,_hh+(370-2),_vv+60,1,8,KEY_DIR_1	);
								
								wp=get_have_item_num(app,item_no,0,0);
								jj=get_have_item_num(app,item_no,1,0);
							}
							
							
							// Mode 8 shows wp-jj and then wp. Other modes show wp, a separator and
							// jj, shifted left by KEY_DIR_9 for rows with bit 0 set.
							if(app.shop_mode	==8)
							{
								drawString_sub(app,"装備中",_hh+60,_vv+60,8);
								draw_kazu_str_sub(app,wp-jj,1,_hh+(60+90),_vv+60,1,8,KEY_DIR_1	);

								drawString_sub(app,"総数",_hh+178,_vv+60,8);
								draw_kazu_str_sub(app,wp,1,_hh+(178+70),_vv+60,1,8,KEY_DIR_1	);
							}
							else if((item_dat_tbl[item_no][0	]&1)==1)
							{
								drawString_sub(app,"所持数",_hh+(84-KEY_DIR_9),_vv+60,8);
								draw_kazu_str_sub(app,wp,1,_hh+(240),_vv+60,1,8,KEY_DIR_1	);

								drawString_sub(app,"／",_hh+(240-KEY_DIR_18-4-KEY_DIR_4),_vv+60,8);
								draw_kazu_str_sub(app,jj,1,_hh+(240-KEY_DIR_SHARP-8-KEY_DIR_4),_vv+60,1,8,KEY_DIR_1	);
							}
							else
							{
								drawString_sub(app,"所持数",_hh+(84),_vv+60,8);
								draw_kazu_str_sub(app,wp,1,_hh+(240),_vv+60,1,8,KEY_DIR_1	);

								drawString_sub(app,"／",_hh+(240-KEY_DIR_18-4),_vv+60,8);
								draw_kazu_str_sub(app,jj,1,_hh+(240-KEY_DIR_SHARP-8),_vv+60,1,8,KEY_DIR_1	);
							}
						}
					}
					else if(app.shop_mode==8 && (item_dat_tbl[item_no][0	]&264)!=0)
					{
						drawString_sub(app,"装備中",_hh+(84),_vv+60,8);
						draw_kazu_str_sub(app,get_have_item_num(app,item_no,0,0)-get_have_item_num(app,item_no,1,0),1,_hh+(84+90),_vv+60,1,8,KEY_DIR_1	);

						drawString_sub(app,"総数",_hh+(84+90+KEY_DIR_26),_vv+60,8);
						draw_kazu_str_sub(app,get_have_item_num(app,item_no,0,0),1,_hh+(84+90+KEY_DIR_26+70),_vv+60,1,8,KEY_DIR_1	);
					}
					else
					{
						draw_kazu_str_sub(app,get_have_item_num(app,item_no,0,0),1,_hh+(240),_vv+60,1,8,KEY_DIR_1	);
					
						if((item_dat_tbl[item_no][0	]&264)!=0)
						{
							drawString_sub(app,"／",_hh+(240-KEY_DIR_18-4),_vv+60,8);
							draw_kazu_str_sub(app,get_have_item_num(app,item_no,1,0),1,_hh+(240-KEY_DIR_SHARP-8),_vv+60,1,8,KEY_DIR_1	);
						}
						else if(app.shop_mode==8 && kakin_item_para[_ii,3]>1)
						{
							drawString_sub(app,kakin_item_para[_ii,3]+"個セット",_hh+(290),_vv+60,8);
						}
						
						drawString_sub(app,"所持数",_hh+(84),_vv+60,8);
					}
					// Every row except sell rows with shop_sell_type 0 draws the price, then a
					// unit chosen by mode: icon 264 for mode 8, one suffix for modes 4 and 7, and
					// another otherwise.
					if((app.shop_mode!=1 && app.shop_mode!=7) || app.shop_sell_type!=0)
					{
						if(app.shop_price_list[_ii	]>=0)
						{
							if(app.shop_mode==8)
							{
								draw_kazu_str_sub(app,app.shop_price_list[_ii	],1,_hh+(370+KEY_DIR_2),_vv+KEY_DIR_13,1,8,KEY_DIR_1	);
							}
							else
							{
								draw_kazu_str_sub(app,app.shop_price_list[_ii	],1,_hh+(360+10-3),_vv+KEY_DIR_13,1,8,KEY_DIR_1	);
							}
						}
						else
						{
							minus_draw_str(app,_hh+(360+10-3),_vv+KEY_DIR_13,5,1,8,KEY_DIR_2	);
						}
						
						if(app.shop_mode==8)
						{
							draw_ptn(app,264,_hh+(370-KEY_DIR_29),_vv+(KEY_DIR_13-5));
						}
						else if(app.shop_mode	==4	|| app.shop_mode==7)
						{
							__setColor(app,0xffba00);
							drawString_sub(app,"枚",_hh+((370+KEY_DIR_2+7)-3),_vv+KEY_DIR_13,8);
						}
						else
						{
							__setColor(app,0xffba00);
							drawString_sub(app,"EN",_hh+((370+KEY_DIR_2+5)-3),_vv+KEY_DIR_13,8);
						}
					}
					
				}
				else if(draw_type==KEY_DIR_4	)
				{
					draw_ptn_sub2(app,get_skill_icon(item_no),_hh+KEY_DIR_SC_DN,_vv+KEY_DIR_3,60,60,0,100,a_trans1,0,0,0,0,0,0);
					
					
					drawString_sub(app,draw_str_tbl[item_no],_hh+(KEY_DIR_SHARP+5),_vv+11,8);
				}
	
				// Key ids follow the cell position i, not the list index, so a page always uses
				// sys_key_st through sys_key_st+draw_dip_max-1. Empty cells register none.
				if(sys_key_st>=0 && get_mnu_flg==0)
				{
					sys_key_req(sys_key_st+i,x,y,wh,ht,1,2	);
				}
			}
				// _ii advances for every cell, filled or empty, so the second pass and later rows
				// stay aligned with the list.
				_ii++;
			}
		}
		// Undoes the slide setup: the offset requests are flushed, the request is reset to the
		// layer's plain zoom, and clipping is re-enabled.
		if(app.menu_pos_add_x!=0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
clip_enable_flg=true;
		}
}
}
