/*
 * Draws text, map chips, lines, arcs, textured patterns, buttons, gauges and characters, mostly by
 * handing coordinates to lower-level sprite and primitive calls. Text goes through drawString_sub,
 * whose type bits pick centering, outline and shadow, using shadow_col and huti_col from GameLib.
 * The current color is kept in shared_data.now_col by __setColor, so the shadow pass and
 * draw_ptn_key_sub can restore it after changing color. Primitive drawing doubles coordinates when
 * draw_pos_bai_flg is set and then adds sys_2d_ofs. Effect requests queue into a ten-slot table
 * and are issued once by draw_2d_req_draw_sub.
 */
using UnityEngine;
using System;

//------------------------------------------------------*
//	描画サブ（色・文字・ポリゴン・画像）				*
//------------------------------------------------------*
public partial class gameSystem {
	//------------------------------------------------------*
	//	色設定（現在色として記録）							*
	//------------------------------------------------------*
	void __setColor(GameLib app , int col) {
		// The color is recorded before it is applied, because the shadow pass in drawString_sub
		// calls _setColor directly and then reads now_col to get the text color back.
		shared_data.now_col = col;
		_setColor(col);
	}

	//------------------------------------------------------*
	//	フォント設定（サイズのみ）							*
	//------------------------------------------------------*
	int setFont(int size) {
		// Passes 0 as the first argument; drawString_sub's size overload keeps the return value of
		// the two-argument form as the size to restore.
		return setFont(0 , size);
	}

	//------------------------------------------------------*
	//	影の色設定											*
	//------------------------------------------------------*
	void setShadowColor(GameLib app , int col) {
		// Read by drawString_sub when type bit 3 (shadow) is set.
		app.shadow_col = col;
	}

	//------------------------------------------------------*
	//	フチの色設定										*
	//------------------------------------------------------*
	void setHutiColor(GameLib app , int col) {
		// Read by drawString_sub when type bit 2 (outline) is set.
		app.huti_col = col;
	}

	//------------------------------------------------------*
	//	文字フォントセット									*
	//------------------------------------------------------*
	void char_font_set(GameLib app , int flg) {
		// Every character set comes from the dynamic font (tex_font_init), so the bitmap sets
		// this once chose by flg need no loading.
	}

	//------------------------------------------------------*
	//	文字列描画（type: bit0 センタリング bit2 フチ bit3 影）*
	//------------------------------------------------------*
	void drawString_sub(GameLib app , string str , int x , int y , int type) {
		// A null string draws nothing and leaves the bold settings untouched.
		if(str == null) {
			return;
		}
		if((type & 1) != 0) {
			// Bit 0 moves x left by half the string width, so x becomes the center; a 100-dot
			// string asked at x=200 starts at 150.
			x -= get_str_width(str) / 2;
		}
		if((type & 4) != 0) {
			// The outline is drawn by drawString_wt from bold_col.
			bold_flg = true;
			bold_type = 1;
			bold_col = app.huti_col;
		}
		// As in drawStringRight_sub, a shadowed string is shifted down by fonty.
		if((type & 8) != 0) {
			// The shadow is drawn first, one dot right and down, so the string drawn after it
			// covers it.
			_setColor(app.shadow_col);
			_drawString(str , x + 1 , y + 1 + app.fonty);
			// now_col still holds the caller's color, because _setColor above did not record the
			// shadow color.
			__setColor(app , shared_data.now_col);
			_drawString(str , x , y + app.fonty);
		} else {
			// Without a shadow the string is drawn at y itself, with no fonty shift.
			_drawString(str , x , y);
		}
		// Cleared on every path so an outline asked for one string does not carry over to the
		// next.
		bold_flg = false;
	}

	void drawString_sub(GameLib app , string str , int x , int y , int type , int size) {
		// setFont returns the size in force before the change, and it is put back after drawing so
		// the caller's font is unchanged.
		int old = setFont(0 , size);
		drawString_sub(app , str , x , y , type);
		setFont(0 , old);
	}

	//------------------------------------------------------*
	//	イメージ番号描画									*
	//------------------------------------------------------*
	void _drawImageNum(GameLib app , int idx , int x , int y) {
		java__drawImageNum(idx , x , y);
	}

	//------------------------------------------------------*
	//	マップチップ描画（idx: チップ番号 -1 は描かない）	*
	//------------------------------------------------------*
	void id_drawImageNum(GameLib app , int idx , int x , int y) {
		int ix , iy;
		// Negative chip numbers and a -1 chip-image entry draw nothing.
		if(idx < 0 || shared_data.all_img[KEY_DIR_ANA_ALL] == -1) {
			return;
		}
		// Chips sit in 60-dot cells, map_haba to a row of the chip texture.
		iy = idx / app.map_haba * 60;
		// The division runs before the multiply, so with map_haba 8 chip 10 is row 1 and column 2:
		// iy = 1*60 = 60 and ix = 2*60 = 120.
		ix = idx % app.map_haba * 60;
		// The stored image entry is masked to its low 15 bits, and one map_cel_size square is
		// taken from the 60-dot source cell.
		drawAtPointMapBuff_Write_id(shared_data.all_img[KEY_DIR_ANA_ALL] & 0x7fff , x , y , ix , iy , app.map_cel_size , app.map_cel_size , 1);
	}

	//------------------------------------------------------*
	//	桁数取得											*
	//------------------------------------------------------*
	int kazu_keta_get(GameLib app , long num) {
		int keta = 1;
		if(num < 0) {
			num = -num;
		}
		// Counts decimal digits of the magnitude: 0 gives 1 and -1234 gives 4.
		while(num >= 10) {
			num /= 10;
			keta++;
		}
		return keta;
	}

	//------------------------------------------------------*
	//	固定小数点乗算（16.16）								*
	//------------------------------------------------------*
	short mulFX(GameLib app , int a , int b) {
		// The speeds it makes are stored as short.
		return (short)(((long)a * b) >> 16);
	}

	int abs(int num) {
		return (num < 0) ? -num : num;
	}

	float absf(float num) {
		return (num < 0) ? -num : num;
	}

	//------------------------------------------------------*
	//	ポリゴン色（flg 1:半透明 2:加算）					*
	//------------------------------------------------------*
	Color poly_col_get(int color , int flg) {
		// flg 1 halves the alpha and any other value is opaque; 0xff8000 becomes red 1.0, green
		// about 0.5, blue 0, alpha 1.
		float a = (flg == 1) ? 0.5f : 1.0f;
		return new Color(((color >> 16) & 0xff) / 255.0f , ((color >> 8) & 0xff) / 255.0f , (color & 0xff) / 255.0f , a);
	}

	void drawLinePoly(int x , int y , int x2 , int y2 , int z , int color , int flg) {
		// Doubling comes before the offset, so the offset itself is never doubled: x=10 with
		// sys_2d_ofs_x 20 ends at 40.
		if(draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
			x2 *= 2;
			y2 *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		x2 += shared_data.sys_2d_ofs_x;
		y2 += shared_data.sys_2d_ofs_y;
		// Lines are one dot wide, and only flg 2 selects additive blending.
		drawLine((float)x , (float)y , (float)x2 , (float)y2 , poly_col_get(color , flg) , 1 , (flg == 2) ? Glb.Def.SPR_BLEND_ADD : Glb.Def.SPR_BLEND_NORMAL);
	}

	void fillRectPoly(int x , int y , int z , int wh , int ht , int color , int flg) {
		// A plain rectangle is the angled version with angle 0.
		fillRectPolyAng(x , y , z , wh , ht , color , flg , 0);
	}

	//------------------------------------------------------*
	//	楕円弧（角度は fast_angle から angle_max まで、下向きが正）*
	//------------------------------------------------------*
	void circle_poly_pos(int rx , int ry , int cen_x , int cen_y , int ang , float[] pos) {
		// Degrees are turned into radians; since screen y grows downward, 90 degrees with ry 20
		// lands 20 dots below the center.
		float r = ang * 0.0174532925199432957f;
		pos[0] = cen_x + rx * (float)Math.Cos(r);
		pos[1] = cen_y + ry * (float)Math.Sin(r);
		// Doubling and offset are applied after the trigonometry, matching drawLinePoly.
		if(draw_pos_bai_flg != 0) {
			pos[0] *= 2;
			pos[1] *= 2;
		}
		pos[0] += shared_data.sys_2d_ofs_x;
		pos[1] += shared_data.sys_2d_ofs_y;
	}

	void drawCirclePoly(int rx , int ry , int cen_x , int cen_y , int z , int color , int fast_angle , int angle_max , int flg) {
		float[] p0 = new float[2];
		float[] p1 = new float[2];
		int ang , next;
		Color col = poly_col_get(color , flg);
		int blend = (flg == 2) ? Glb.Def.SPR_BLEND_ADD : Glb.Def.SPR_BLEND_NORMAL;
		// The start point is computed once, and each segment reuses the last end point so the
		// segments join. fast_angle 0 and angle_max 25 give 0-10, 10-20 and 20-25, and an
		// angle_max not above fast_angle draws nothing.
		circle_poly_pos(rx , ry , cen_x , cen_y , fast_angle , p0);
		// One segment per 10 degrees; the last one ends exactly at angle_max.
		for(ang = fast_angle ; ang < angle_max ; ang = next) {
			next = ang + 10;
			if(next > angle_max) next = angle_max;
			circle_poly_pos(rx , ry , cen_x , cen_y , next , p1);
			drawLine(p0[0] , p0[1] , p1[0] , p1[1] , col , 1 , blend);
			p0[0] = p1[0];
			p0[1] = p1[1];
		}
	}

	void fillCirclePoly(int rx , int ry , int cen_x , int cen_y , int z , int color , int fast_angle , int angle_max , int flg) {
		float[] p0 = new float[2];
		float[] p1 = new float[2];
		float[] c = new float[2];
		int ang , next;
		Color col = poly_col_get(color , flg);
		int blend = (flg == 2) ? Glb.Def.SPR_BLEND_ADD : Glb.Def.SPR_BLEND_NORMAL;
		// The center goes through circle_poly_pos with zero radii so it gets the same doubling and
		// offset as the rim points.
		circle_poly_pos(0 , 0 , cen_x , cen_y , 0 , c);
		circle_poly_pos(rx , ry , cen_x , cen_y , fast_angle , p0);
		for(ang = fast_angle ; ang < angle_max ; ang = next) {
			next = ang + 10;
			if(next > angle_max) next = angle_max;
			circle_poly_pos(rx , ry , cen_x , cen_y , next , p1);
			// The arc is filled as a fan of triangles from the center, one per 10-degree step, all
			// in one color.
			fillTriangle(c[0] , c[1] , p0[0] , p0[1] , p1[0] , p1[1] , blend , col , col , col);
			p0[0] = p1[0];
			p0[1] = p1[1];
		}
	}

	//------------------------------------------------------*
	//	３Ｄテクスチャ画像描画（img_type_tbl 2 の画像）		*
	//------------------------------------------------------*
	void drawTex3D_img(GameLib app , int img_idx , int ptn , int x , int y , int z , int alpha_flg , int size) {
		// all_ptn holds four ints per pattern; the low 16 bits of entries 2 and 3 are the width
		// and height, so the whole pattern is drawn as its own visible part.
		int sa = ptn * 4;
		drawTex3D_img_sub(app , img_idx , ptn , x , y , z , alpha_flg , size , x , y , app.all_ptn[sa + 2] & 0xffff , app.all_ptn[sa + 3] & 0xffff);
	}

	void drawTex3D_img_sub(GameLib app , int img_idx , int ptn , int x , int y , int z , int alpha_flg , int size , int cx , int cy , int cwh , int cht) {
		int sa = ptn * 4;
		int a = 100;
		int flg = 0;
		// An empty visible part draws nothing.
		if(cwh <= 0 || cht <= 0) {
			return;
		}
		if(alpha_flg == 1) {
			// alpha_flg 1 uses KEY_DIR_ANA_ALL as the alpha, 2 passes flag 4096 at full alpha, and
			// any other value draws opaque with no flag.
			a = KEY_DIR_ANA_ALL;
		} else if(alpha_flg == 2) {
			flg = 4096;
		}
		// (cx, cy, cwh, cht) is the visible part of the pattern drawn at (x, y).
		SprReqSub(shared_data.all_img[img_idx] , cx , cy , app.all_ptn[sa] + (cx - x) , app.all_ptn[sa + 1] + (cy - y) , cwh , cht , 0 , 0 , size , size , 0 , -1 , flg , a , 100);
	}

	//------------------------------------------------------*
	//	切り取り描画（tbl: 切り取り x,y,幅,高さ）			*
	//------------------------------------------------------*
	void drawTex_cut(GameLib app , int img_idx , int x , int y , int alpha , int z , int size , int[] tbl) {
		int rot = 0;
		int a = 100;
		// trans_mode 1 to 3 turn by 90, 180 and 270 degrees, 4 to 7 also mirror (as draw_ptn_sub).
		switch(app.trans_mode) {
			case 1: rot = 90; break;
			case 2: rot = 180; break;
			case 3: rot = 270; break;
			// Unlike draw_ptn_sub2's hanten overload, this method leaves sprite_hanten_flg at 1
			// after it returns.
			case 5: rot = 90; shared_data.sprite_hanten_flg = 1; break;
			case 6: rot = 180; shared_data.sprite_hanten_flg = 1; break;
			case 7: rot = 270; shared_data.sprite_hanten_flg = 1; break;
			case 4: shared_data.sprite_hanten_flg = 1; break;
		}
		if(alpha != 0) {
			a = KEY_DIR_ANA_ALL;
		}
		// size is a whole multiplier, turned into the percentage scale that other calls here give
		// as 100; size 2 draws at 200.
		SprReqSub(shared_data.all_img[img_idx] , x , y , tbl[0] , tbl[1] , tbl[2] , tbl[3] , 0 , 0 , size * 100 , size * 100 , rot , -1 , 0 , a , 100);
	}

	//------------------------------------------------------*
	//	パターン描画（回転中心指定付き）					*
	//------------------------------------------------------*
	private void draw_ptn_sub2(GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri, int hanten) {
		// The mirror flag is set just for this one draw and is reset to 0 afterwards, even when
		// hanten was 0, so later sprites are not mirrored.
		if(hanten != 0) {
			shared_data.sprite_hanten_flg = 1;
		}
		draw_ptn_sub2(_p_app , ptn , x , y , zoomx , zoomy , flg , alpha , rgb_alpha , ofx , ofy , ofw , ofh , deg , pri);
		shared_data.sprite_hanten_flg = 0;
	}

	private void i3d_flush(GameLib app) {
		i3d_flush();
	}

	//------------------------------------------------------*
	//	２Ｄエフェクトリクエスト							*
	//	draw_2d_req_efe_tbl[i] = {番号, x, y, 発行済み}		*
	//------------------------------------------------------*
	void draw_2d_req_init(GameLib app) {
		// Slot entry 0 set to -1 marks a free slot; entry 3 is the issued mark.
		for(int i = 0 ; i < 10 ; i++) {
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}
	}

	void draw_2d_req(GameLib app , int no , int x , int y) {
		for(int i = 0 ; i < 10 ; i++) {
			// The first free slot takes the request; when all ten are in use the request is
			// dropped without notice.
			if(app.draw_2d_req_efe_tbl[i][0] == -1) {
				app.draw_2d_req_efe_tbl[i][0] = no;
				app.draw_2d_req_efe_tbl[i][1] = x;
				app.draw_2d_req_efe_tbl[i][2] = y;
				app.draw_2d_req_efe_tbl[i][3] = 0;
				break;
			}
		}
	}

	void draw_2d_req_draw(GameLib app) {
		draw_2d_req_draw_sub(app , 0);
	}

	void draw_2d_req_draw_sub(GameLib app , int z) {
		// Each request is issued once, as a particle made at once (the caller counts it in
		// req_efe_idx, as the farm does); the effect then runs on its own until it ends.
		for(int i = 0 ; i < 10 ; i++) {
			// Only used slots not yet issued start a particle. Here a slot is freed only by
			// draw_2d_req_init, so an issued request keeps its slot.
			if(app.draw_2d_req_efe_tbl[i][0] != -1 && app.draw_2d_req_efe_tbl[i][3] == 0) {
				efe_particle_set(app.draw_2d_req_efe_tbl[i][0] , app.draw_2d_req_efe_tbl[i][1] , app.draw_2d_req_efe_tbl[i][2] , z , 0 , 1 , 1.0f , 0 , Vector3.zero , Vector3.zero , "");
				app.draw_2d_req_efe_tbl[i][3] = 1;
			}
		}
	}

	//------------------------------------------------------*
	//	戦闘カメラ設定（btl_cam_dat: 位置,回転,画角）		*
	//------------------------------------------------------*
	void set_3d_camera(GameLib app , int type , int mode , int ofx , int ofy) {
		// Each btl_cam_dat row holds position in columns 0-2, Euler rotation in 3-5 and field of
		// view in 6.
		Vector3 pos = new Vector3(btl_cam_dat[type , 0] , btl_cam_dat[type , 1] , btl_cam_dat[type , 2]);
		Vector3 rot = new Vector3(btl_cam_dat[type , 3] , btl_cam_dat[type , 4] , btl_cam_dat[type , 5]);
		app.btl_gcam_type = type;
		if(mode == 1) {
			// Moves over 10 frames from where the camera is now.
			app.kp_cam = _cam;
			btl_chr_trans_req_set(app , KEY_DIR_8 , pos , btl_cam_dat[type , 6] , 10 , 0);
			btl_chr_rotate_req_set(app , KEY_DIR_8 , rot , 10 , 0);
		} else {
			// Any mode other than 1 sets position, rotation and field of view at once.
			_cam = pos;
			_rot = Quaternion.Euler(rot.x , rot.y , rot.z);
			field_of_view = btl_cam_dat[type , 6];
			app.kp_cam = _cam;
		}
	}

	//------------------------------------------------------*
	//	ロードゲージ（len: 0～360）							*
	//------------------------------------------------------*
	void draw_gage(GameLib app , int len) {
		// The 360-dot bar spans x 300 to 660, centered on x=480; the grey background is drawn
		// first and the white fill of len dots over it.
		int x = 480 - 180;
		int y = 440;
		__setColor(app , 0x404040);
		_fillRect(x , y , 360 , 8);
		__setColor(app , 0xffffff);
		_fillRect(x , y , len , 8);
	}

	//------------------------------------------------------*
	//	時間表示（h:m:s、h が -1 なら未記録）				*
	//------------------------------------------------------*
	void time_draw(GameLib app , int x , int y , int mode , int h , int m , int s) {
		if(h < 0) {
			// Type 9 centers the placeholder and gives it a shadow.
			drawString_sub(app , "－－：－－：－－" , x , y , 9);
			return;
		}
		// Fields are placed from their own x offsets; type 8 gives each a shadow without
		// centering.
		draw_kazu_str_sub(app , s , 2 , x + 86 , y , mode , 8 , KEY_DIR_1);
		drawString_sub(app , "：" , x + 54 , y , 8);
		draw_kazu_str_sub(app , m , 2 , x + 38 , y , mode , 8 , KEY_DIR_1);
		drawString_sub(app , "：" , x + 6 , y , 8);
		draw_kazu_str_sub(app , h , 1 , x - 10 , y , mode , 8 , KEY_DIR_1);
	}

	//------------------------------------------------------*
	//	プレイ時間・所持金表示（x は右端）					*
	//------------------------------------------------------*
	void time_gold_draw(GameLib app , int x , int y , int mode) {
		// scr_hensu[284] holds the hours and [285] the seconds within the hour.
		setShadowColor(app , 0);
		__setColor(app , 0xffa600);
		drawString_sub(app , "プレイ時間" , x - 258 , y , 8);
		__setColor(app , 0xffffff);
		// Seconds within the hour are split into minutes and seconds: 125 gives 2 and 5.
		time_draw(app , x - 120 , y , 1 , app.scr_hensu[284] , app.scr_hensu[285] / 60 , app.scr_hensu[285] % 60);
		__setColor(app , 0xffa600);
		drawString_sub(app , "所持金" , x - 258 , y + 34 , 8);
		__setColor(app , 0xffffff);
		// The money value is read by sint_get from scr_hensu at 308 and drawn to the left of the
		// EN label.
		draw_kazu_str_sub(app , sint_get(app , app.scr_hensu , 308) , 1 , x - 54 , y + 34 , 1 , 8 , KEY_DIR_1);
		__setColor(app , 0xffa600);
		drawString_sub(app , "EN" , x - 33 , y + 34 , 8);
	}

	//------------------------------------------------------*
	//	タイトル等のボタン描画								*
	//	key: タッチキー番号 idx: ボタン番号 dis: 1 で選べない	*
	//------------------------------------------------------*
	void draw_ptn_key_sub(GameLib app , string str , int x , int y , int w , int h , int key , int idx , int sel , int dis) {
		// The caller's color is saved so it can be put back after the white, grey or yellow text.
		int now_col = shared_data.now_col;
		int col = KEY_DIR_2;
		int deco = 0;
		int alpha = 100;
		// White text, yellow on the cursor, grey when it cannot be chosen.
		__setColor(app , 0xffffff);
		// The disabled case is tested first, so a disabled button is never highlighted even under
		// the cursor.
		if(dis != 0) {
			__setColor(app , 0x949494);
			alpha = KEY_DIR_ANA_ALL;
		} else if(sel == idx && app.sys_save[KEY_DIR_17] != 0) {
			col = 0x4010;
			deco = 4;
			__setColor(app , 0xffff00);
		}
		sys_key_req_num_tag(idx , 1);		// choice idx for the key cursor
		draw_win_cur_area(app , x , y , w , h , col , deco , alpha , key);
		// Type 5 centers the text on the button and outlines it; with h 72 and font_size 24 the
		// text starts 24 dots below y.
		drawString_sub(app , str , x + w / 2 , y + (h - font_size) / 2 , 5);
		__setColor(app , now_col);
	}

	void draw_ptn_key(GameLib app , string str , int x , int y , int key , int idx , int sel) {
		// Both wrappers use a fixed 266 by 72 button; only draw_ptn_key2 can disable it.
		draw_ptn_key_sub(app , str , x , y , 266 , 72 , key , idx , sel , 0);
	}

	void draw_ptn_key2(GameLib app , string str , int x , int y , int key , int idx , int sel , int dis) {
		draw_ptn_key_sub(app , str , x , y , 266 , 72 , key , idx , sel , dis);
	}

	//------------------------------------------------------*
	//	フィールドのボタン（1:調べる 2:マップ）				*
	//------------------------------------------------------*
	int select_btn_typ_get(GameLib app) {
		// Next to a character the check button (drawn by the caller) takes this place.
		if(gchr_rinsetu_idx != -1) {
			return 0;
		}
		return 2;
	}

	void select_btn_draw(GameLib app , int typ , int x , int y , int percent) {
		// typ is taken from 1, so callers must pass at least 1. percent goes in the slot where
		// drawTex_cut passes its alpha.
		SprReqSub(shared_data.sys_tex_font[typ - 1] , x , y , -1 , -1 , -1 , -1 , 0 , 0 , 100 , 100 , 0 , -1 , 0 , percent , 100);
	}

	//------------------------------------------------------*
	//	キャラクタ描画（足元の y が小さい順）				*
	//------------------------------------------------------*
	void char_disp_sort(GameLib app , int mode) {
		int i , j , k , n = 0;
		// The index array is sized for every character, since any of them may pass the filter.
		int[] idx = new int[app.eveChrCnt];
		for(i = 0 ; i < app.eveChrCnt ; i++) {
			if(gchr_chk_life(app , i) == false) {
				continue;
			}
			// mode 0: normal characters, 1: raised (gchr_z > 0) drawn over the upper map layer,
			// 2: flat ones (gchr_flg bit 32, no hit) drawn under the lower map layer.
			k = 0;
			// The flat flag wins over height, so a raised flat character is drawn in mode 2.
			if((app.gchr_flg[i] & 32) != 0) {
				k = 2;
			} else if(app.gchr_z[i] > 0) {
				k = 1;
			}
			if(k != mode) {
				continue;
			}
			// An insertion sort on foot y (gchr_y plus gchr_atr_size_y). The strict greater-than
			// keeps equal feet in index order; feet 50, 30, 50 give the order 30, 50, 50.
			for(j = n ; j > 0 && app.gchr_y[idx[j - 1]] + app.gchr_atr_size_y[idx[j - 1]] > app.gchr_y[i] + app.gchr_atr_size_y[i] ; j--) {
				idx[j] = idx[j - 1];
			}
			idx[j] = i;
			n++;
		}
		for(i = 0 ; i < n ; i++) {
			// Drawing from smallest foot y up puts characters lower on screen over those above
			// them.
			gchr_disp(app , idx[i]);
		}
	}

	void char_disp(GameLib app) {
		char_disp_sort(app , 0);
	}

	void char_disp_sub(GameLib app) {
		char_disp_sort(app , 1);
	}

	void char_disp_sub2(GameLib app) {
		char_disp_sort(app , 2);
	}

	//------------------------------------------------------*
	//	キャンバス初期化									*
	//------------------------------------------------------*
	void appCanvas(GameLib app) {
		tex_font_init();
		font_init();
		app.fonty = 0;
		// The height is read after font_init, so it reflects the font just set up.
		app.fontHeight = str_getHeight();
		// Shadow and outline start at color 0 and fonty at 0, so text is not shifted until these
		// are changed.
		app.shadow_col = 0;
		app.huti_col = 0;
	}
}
