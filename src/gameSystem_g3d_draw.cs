/*
 * Builds per-frame draw requests for a Unity renderer that mixes 2D quads with 3D objects.
 * fillRect, fillTriangle and drawLine each write one slot of the shared req_vert, req_col,
 * req_vcnt and req_flg arrays at req_cnt and then advance it. dynamic_font_pos_recalc writes glyph
 * quads into slots keyed by font_str_req_dict instead. draw3d_start flushes the pending requests
 * and points the layer camera at a screen rectangle, and draw3d_end flushes again and hands
 * control back to 2D. The remaining methods recolour, reposition, animate and re-layer
 * GameObjects, mostly addressed by index into GSYS.cobj_data_obj.
 */
using System;
using System.Linq;
using UnityEngine;

public partial class gameSystem {

//*/*/==============================================dynamic width font
    //(指定付近位置の表示幅分だけ余白を小さく)
    void dynamic_font_pos_recalc(){
    //フォント登録
	    if(font_render_flg==0){
	        // Glyphs are only requested while font_render_flg is 0, so the characters are in the
	        // font texture before GetCharacterInfo reads them below.
	        foreach(var p in font_str_req_dict.Values){
	            tex_font_res[p.font_idx].RequestCharactersInTexture(p.str);
	        }
	    }
	
        CharacterInfo ch;
        float my;
        float pcx, pcy, pcr, pcb;
        Rect rc;
        FontStrReqPos last_pos;
        int xu, nu;
		
	    // Each dictionary key is the request slot the glyph quad is written into. Only the first
	    // character of each string is looked up. If the lookup fails, the slot is left untouched,
	    // but the entry is still dropped by the Clear at the end.
	    foreach(var key in font_str_req_dict.Keys){
	        last_pos = font_str_req_dict[key];
	        if(tex_font_res[last_pos.font_idx].GetCharacterInfo(last_pos.str[0], out ch)){
	            rc=ch.uv;
	            // Half a pixel. It is added to the bottom edge in screen units and later divided
	            // by the texture size so the UVs stretch by the same half texel.
	            my=1.0f/2.0f;

	            //フォント用位置決め
	            pcx=pcy=pcb=pcr=0f;
	            // Each of these four blocks clamps the quad to the clip rectangle (cx, cy, cw, ch)
	            // and keeps the trimmed amount in pixels. For example, x=10 and cx=14 give pcx=4,
	            // and x moves to 14.
	            if(last_pos.x<last_pos.cx){
	                pcx = last_pos.cx - last_pos.x;
	                last_pos.x  = last_pos.cx;
	            }
	            if(last_pos.y<last_pos.cy){
	                pcy = last_pos.cy - last_pos.y;
	                last_pos.y  = last_pos.cy;
	            }
	            if(last_pos.r >last_pos.cx+last_pos.cw){
	                pcr  = last_pos.r  - (last_pos.cx + last_pos.cw );
	                last_pos.r  = last_pos.cx + last_pos.cw; 
	            }
	            if(last_pos.b>last_pos.cy+last_pos.ch){
	                pcb	 = last_pos.b   - (last_pos.cy + last_pos.ch );
	                last_pos.b  = last_pos.cy + last_pos.ch;
	            }
	            // Texture number for this font. The same number indexes tex_tbl below to get the
	            // pixel size.
	            nu = 198 + last_pos.font_idx;
	            req_tno[key]=nu;

	            set_vert(req_vert[key],
	                    last_pos.x, last_pos.y,
	                    last_pos.r, last_pos.y,
	                    last_pos.r, last_pos.b + my,
	                    last_pos.x, last_pos.b + my );

	            // A flipped glyph is stored rotated in the atlas, so horizontal trims are divided
	            // by texture height and vertical trims by width, and the corners map to swapped UV
	            // axes. For example, with a 256-wide texture, pcy=4 becomes 0.015625.
	            if(ch.flipped){
	                my /= tex_tbl[nu].width;
	                if(pcx!=0) pcx/=tex_tbl[nu].height;
	                if(pcy!=0) pcy/=tex_tbl[nu].width;
	                if(pcr!=0) pcr/=tex_tbl[nu].height;
	                if(pcb!=0) pcb/=tex_tbl[nu].width;

	                req_uv[key][0] = new Vector2(rc.x + rc.width - pcy, rc.y - pcx);
	                req_uv[key][1] = new Vector2(rc.x + rc.width - pcy, rc.y + rc.height + pcr);
	                req_uv[key][2] = new Vector2(rc.x - my + pcb      , rc.y + rc.height + pcr);
	                req_uv[key][3] = new Vector2(rc.x - my + pcb      , rc.y - pcx);
	            }else{
	                // Unflipped case: horizontal trims divide by width and vertical trims by
	                // height. The trimmed fractions move each UV edge inward by the same share
	                // that the quad lost.
	                my /= tex_tbl[nu].height;
	                if(pcx!=0) pcx/=tex_tbl[nu].width;
	                if(pcy!=0) pcy/=tex_tbl[nu].height;
	                if(pcr!=0) pcr/=tex_tbl[nu].width;
	                if(pcb!=0) pcb/=tex_tbl[nu].height;
	
	                req_uv[key][0] = new Vector2(rc.x       + pcx, rc.y + rc.height + pcy);
	                req_uv[key][1] = new Vector2(rc.x+rc.width - pcr, rc.y + rc.height + pcy);
	                req_uv[key][2] = new Vector2(rc.x+rc.width - pcr, rc.y + my - pcb);
	                req_uv[key][3] = new Vector2(rc.x       + pcx, rc.y + my - pcb);
	            }
	
	            for(xu=0; xu<4; xu++) req_col[key][xu] = last_pos.col;
	            req_vcnt[key]=4;
	            // Bit 0 is forced on here, whereas fillRect and fillTriangle store flg unchanged.
	            req_flg[key]=last_pos.flg | 1;
	        }
	    }
	    // Every request is consumed each call, so strings must be re-registered every frame they
	    // are shown.
	    font_str_req_dict.Clear();
    }
//==========================================



    void g3d_init(){

    }

    void g3d_camera_init ( float x , float y , float w , float h , float near , float far ){
        // The camera gets depth and culling mask from cam_layer, so it draws only objects placed
        // on that layer, such as those passed to g3d_req.
        gcam.GetComponent<Camera>().depth = cam_layer;
        gcam.GetComponent<Camera>().cullingMask = 1<<cam_layer ;
        // Converts the pixel rectangle to the normalized viewport rect. For example, x=160 with a
        // 640-pixel-wide main camera gives 0.25.
        gcam.GetComponent<Camera>().rect = new Rect( x/camera.pixelWidth , y/camera.pixelHeight , w/camera.pixelWidth , h/camera.pixelHeight );
        gcam.GetComponent<Camera>().orthographic = true;
        gcam.GetComponent<Camera>().orthographicSize = 3; //視点から上下方向に何ユニット分表示するか
        gcam.GetComponent<Camera>().near = near;
        gcam.GetComponent<Camera>().far  = far;
        gcam.GetComponent<Camera>().transform.position = new Vector3( 0.0f , 0.0f , 0.0f );
        gcam.GetComponent<Camera>().transform.rotation = new Quaternion( 0 , 0 , 0 , 0 );
    }

    void g3d_req_init ( float x , float y , float w , float h , float near , float far ){

	    gcam = gcam_tbl[cam_layer];
	    gobj2d = gobj2d_tbl[cam_layer];
	    // Flips y from a top-left origin to Unity's bottom-left viewport origin. With
	    // screen_height 480, y=0 and h=100 the result is 380.
	    y = screen_height - ( y + h );

	    // Screen coordinates are scaled by view_scale and offset by view_x and view_y before the
	    // camera rect is computed.
	    g3d_camera_init ( view_x+x*view_scale, view_y+y*view_scale, 
	                      w*view_scale, h*view_scale, near, far );

	    gcam.SetActiveRecursively(true);
	    gobj2d.SetActiveRecursively(true); //2D描画待ち状態でスタートする
	}

    void set_vert(Vector3[] vert, float x0, float y0, float z0, float x1, float y1, float z1, float x2, float y2, float z2, float x3, float y3, float z3){
        vert[0] = new Vector3(x0, y0, z0);
        vert[1] = new Vector3(x1, y1, z1);
        vert[2] = new Vector3(x2, y2, z2);
        vert[3] = new Vector3(x3, y3, z3);
    }

    void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3,
         int flg, Color col0, Color col1, Color col2, Color col3){

	//カラー
	req_col[req_cnt][0] = col0;
	req_col[req_cnt][1] = col1;
	req_col[req_cnt][2] = col2;
	req_col[req_cnt][3] = col3;

	    //矩形
	    set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, 
	                                ver1.x, ver1.y, ver1.z, 
	                                ver2.x, ver2.y, ver2.z, 
	                                ver3.x, ver3.y, ver3.z );
	    req_vcnt[req_cnt] = 4;
	    // OR with 0 leaves flg unchanged; the glyph path sets bit 0 instead.
	    req_flg[req_cnt] = flg | 0;
	    
	    req_cnt++;
    }

    void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2,
                      int flg, Color col0, Color col1, Color col2){
	    //カラー
	    req_col[req_cnt][0] = col0;
	    req_col[req_cnt][1] = col1;
	    req_col[req_cnt][2] = col2;

	    //三角形
	    set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 
	                                0.0f, 0.0f, 0.0f );
	    req_vcnt[req_cnt] = 3;
	    req_flg[req_cnt] = flg | 0;

	    req_cnt++;
	}

    void drawLine(Vector3 ver0, Vector3 ver1, Color col0, Color col1, float h){
	    
	    // Both endpoints are projected to viewport space so the line can be built with a fixed
	    // pixel thickness h regardless of depth.
	    ver0 = gcam.GetComponent<Camera>().WorldToViewportPoint(ver0);
	    ver1 = gcam.GetComponent<Camera>().WorldToViewportPoint(ver1);

	    float x0 = ver0.x * screen_width;
	    // Viewport y grows upward, so 1-y converts it to top-down screen pixels.
	    float y0 = (1-ver0.y) * screen_height;
	    float x1 = ver1.x * screen_width;
	    float y1 = (1-ver1.y) * screen_height;
	    x0 = x0 - 0.5f;
	    x1 = x1 - 0.5f;
	    y0 = y0 - h/2.0f;
	    y1 = y1 - h/2.0f;
	    // The length gets one extra pixel so the quad covers both end pixels. For example,
	    // endpoints 3 apart horizontally give a 4-pixel-long quad.
	    float mag = (float)Math.Sqrt((x1-x0)*(x1-x0) + (y1-y0)*(y1-y0)) + 1.0f;
	    float X2 = x0 + mag;
	    float y2 = y0 + h;
	    
	    // The quad is built horizontal from x0 and then turned by this angle in degrees. Screen y
	    // points down, so y0-y1 is used. For (0,10) to (10,0), atan2(10,10) gives 45.
	    float r = (float)(Math.Atan2(y0-y1, x1-x0) / (Math.PI / 180.0));
	    
	    set_vert(req_vert[req_cnt], x0, y0, X2, y0, X2, y2, x0, y2);
	    if(r!=0){
	    	// The angle and the pivot, which is the line start at half thickness, are passed to
	    	// roll_vert; a zero angle skips the call.
	    	roll_vert(req_vert[req_cnt], r, x0 + 0.5f, y0 + h / 2);	//0.5fですが3Dレンダでピッタリになる
	    }
	    
	    // Corners are mapped back to world space. The left corners keep ver0's depth and the right
	    // corners keep ver1's, so the quad spans the original depth range.
	    req_vert[req_cnt][0] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][0].x/screen_width, 1-req_vert[req_cnt][0].y/screen_height, ver0.z));
	    req_vert[req_cnt][1] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][1].x/screen_width, 1-req_vert[req_cnt][1].y/screen_height, ver1.z));
	    req_vert[req_cnt][2] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][2].x/screen_width, 1-req_vert[req_cnt][2].y/screen_height, ver1.z));
	    req_vert[req_cnt][3] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][3].x/screen_width, 1-req_vert[req_cnt][3].y/screen_height, ver0.z));
	    

	    //カラー
	    req_col[req_cnt][0] = req_col[req_cnt][3] = col0;
	    req_col[req_cnt][1] = req_col[req_cnt][2] = col1;
	    req_vcnt[req_cnt] = 4;
	    req_flg[req_cnt] = 0;
	    
	    req_cnt++;
    }

    void g3d_req ( GameObject gobj ){
    //ゲームオブジェクトを3Dレンダ要求とすることで毎フレームレンダリングされるように

	    if(gobj!=null){			//指定のゲームオブジェクトが存在するなら
	        
	        // The object and every descendant that GetComponentsInChildren returns are moved onto
	        // cam_layer, so only the layer camera renders them.
	        gobj.layer = cam_layer;
	        //アクティブにしたゲームオブジェクト以下を再起的に調べ、
	        //ゲームオブジェクトならレイヤーの変更を行う
	        int i,j,l;
	        Transform[] ltr = gobj.GetComponentsInChildren<Transform>();
	        l = ltr.Length;
	        for(i=0; i<l ;i++){
	            
	            ltr[i].gameObject.layer = cam_layer;
	            
	        }
	        
	        //========================================
	        Renderer[] lren = gobj.GetComponentsInChildren<Renderer>();	//レンダラー
	        // Reading Renderer.materials gives per-renderer material instances, so the queue
	        // change does not touch shared materials. Each requested object gets the next queue
	        // value, so objects requested later draw later.
	        l = lren.Length;
	        for(i=0;i<l;i++) {
	            for(j=0;j<lren[i].materials.Length;j++)
	                lren[i].materials[j].renderQueue = g3d_req_cnt;
	        }
	        //========================================
	        g3d_req_cnt++;
	    }
	}

    void g3d_del_req ( GameObject gobj ){

	    int i,j,l;
	
	    if(gobj!=null){			//指定のゲームオブジェクトが存在するなら
	        
	        // Undoes g3d_req: the hierarchy moves to layer KEY_DIR_6 and every material's
	        // renderQueue is set to 200.
	        gobj.layer = KEY_DIR_6;
	        //アクティブにしたゲームオブジェクト以下を再起的に調べ、
	        //ゲームオブジェクトならレイヤーの変更を行う
	        Transform[] transform_tbl = gobj.GetComponentsInChildren<Transform>();
	        l = transform_tbl.Length;
	        for(i=0; i<l ;i++){
	            
	            transform_tbl[i].gameObject.layer = KEY_DIR_6;
	            
	        }
	        
	        //========================================
	        Renderer[] lren = gobj.GetComponentsInChildren<Renderer>();	//レンダラー
	        l = lren.Length;
	        for(i=0;i<l;i++) {
	            for(j=0;j<lren[i].materials.Length;j++)
	                lren[i].materials[j].renderQueue = 200;
	        }
	        //========================================
	    }
	}
	/// <summary>
	/// Passes hako_idx -1 and an empty renderer name, so the whole object is coloured and the
	/// second visibility branch below never runs.
	/// </summary>
	private void g3d_col_set_chr(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs){
		g3d_col_set_chr_sub(app, chr_idx, r, g, b, a, max_ofs, -1, "");
	}
	private void g3d_col_set_chr_sub(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs, int hako_idx, string ren_name){
	    int gno;
	    float tmp_a = a;
	    
	    // Picks the target object. Indices below btl_ply_max+max_ofs are looked up through
	    // scr_hensu. Others map to 9 + chr_idx - btl_ply_max; for example, btl_ply_max 4 and
	    // chr_idx 6 give 11.
	    if(chr_idx < app.btl_ply_max+max_ofs){
	    	gno = 0 + app.scr_hensu[269 +chr_idx];
	    	if(ren_name == ""){
		        // The final colour is the current field's ambient row scaled by r, g, b and a. An
		        // empty ren_name colours every renderer; otherwise only renderers with that exact
		        // name are coloured.
		        g3d_col_set ( gno, new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0]*r, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1]*g, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2]*b, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3]*a));
	    	}else{
		    	g3d_col_set2 ( gno, new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0]*r, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1]*g, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2]*b, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3]*a), ren_name);
		    }
		}else{
	        gno = 9 +chr_idx-app.btl_ply_max;
	        if(ren_name == ""){
		        g3d_col_set ( gno, new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0]*r, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1]*g, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2]*b, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3]*a));
	    	}else{
		    	g3d_col_set2 ( gno, new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0]*r, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1]*g, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2]*b, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3]*a), ren_name);
		    }

		}
		
	    //影の色設定
	    if((max_ofs == 0) && (app.shadow_use_flg == false)){
		    int shadow_gno;
	        if(chr_idx < app.btl_ply_max+max_ofs){
		    	shadow_gno = KEY_DIR_ANA_ALL3 + app.scr_hensu[269 +chr_idx];
	        }else{
		    	shadow_gno = 60 +chr_idx-app.btl_ply_max;
	        }
		    g3d_col_set ( shadow_gno, new Color(1.0f, 1.0f, 1.0f , a*0.7f ));
	    }

	    //barrierも同じ関数に乗っかるので
	    if(chr_idx - app.btl_ply_max != 5){
	        if(max_ofs==0){
				if(tmp_a == 0){			//元はアルファ無
					if(GSYS.cobj_data_obj[gno]!=null){
				    	Vector3 v = GSYS.cobj_data_obj[gno].transform.position;
				    	v.y = -7.0f;
				    	GSYS.cobj_data_obj[gno].transform.position = v;
				    }
				}else{
			        if(app.btl_chr_alpha_now[chr_idx] == 0 && tmp_a != 0){		//元アルファ無で今アルファ有のとき
						if(GSYS.cobj_data_obj[gno]!=null){
					    	Vector3 v = GSYS.cobj_data_obj[gno].transform.position;
					    	if(chr_idx < app.btl_ply_max){
						    	v.y = 0;
						    }else{
						    	v.y = emy_pos_get(app, chr_idx  , app.btl_chr_area[chr_idx] - 5, 1);
						    }
					    	GSYS.cobj_data_obj[gno].transform.position = v;
					    }
					}
				}
		    	// Records the alpha so the next call can detect the change from invisible to
		    	// visible. The hako_idx branch below does not update this record.
		    	app.btl_chr_alpha_now[chr_idx] = tmp_a;
			}
		}else if((hako_idx != -1) && (max_ofs==0)){		//barrier同時処理時の2周目
			if(tmp_a == 0){			//元はアルファ無
				if(GSYS.cobj_data_obj[gno]!=null){
			    	Vector3 v = GSYS.cobj_data_obj[gno].transform.position;
			    	v.y = -7.0f;
			    	GSYS.cobj_data_obj[gno].transform.position = v;
			    }
			}else{
		        if(app.btl_chr_alpha_now[hako_idx] == 0 && tmp_a != 0){		//元アルファ無で今アルファ有のとき
					if(GSYS.cobj_data_obj[gno]!=null){
				    	Vector3 v = GSYS.cobj_data_obj[gno].transform.position;
				    	v.y = emy_pos_get(app, hako_idx , app.btl_chr_area[hako_idx] - 5, 1);
				    	
				    	GSYS.cobj_data_obj[gno].transform.position = v;
				    }
				}
			}
		}
	}

    void g3d_col_set (int gobj_idx, Color col ){
    //3Dレンダー用ゲームオブジェクトの面を特定の色に
	
        g3d_col_set_sub ( GSYS.cobj_data_obj[gobj_idx] , col );
	}
    void g3d_col_set_sub (GameObject obj , Color col ){
	
	    // A null entry is skipped silently. Otherwise every material of every renderer in the
	    // hierarchy gets the same colour.
	    if(obj!=null){			//指定のゲームオブジェクトが存在するなら
	        int i, j, l;
	        Renderer[] lren = obj.GetComponentsInChildren<Renderer>();	//レンダラー
	        l = lren.Length;
	        
	        //対象のゲームオブジェクトのレンダラーカラー変更

	        for(i=0; i<l; i++){	
	            int m=lren[i].materials.Length;
	            for(j=0; j<m; j++){	//レンダラー内のマテリアル
	                lren[i].materials[j].color = col;
	            }
	        }
	    }
    }
    void g3d_col_set2 (int gobj_idx, Color col, string ren_name ){
	//３Ｄレンダー用ゲームオブジェクトの元に属したオブジェクト名指定で選択してから面を特定の色に
	
        g3d_col_set_sub2 ( GSYS.cobj_data_obj[gobj_idx] , col, ren_name );
	}
    void g3d_col_set_sub2 (GameObject obj , Color col, string ren_name ){
	    if(obj!=null){			//指定のゲームオブジェクトが存在するなら
	        int i, j, l;
	        Renderer[] lren = obj.GetComponentsInChildren<Renderer>();	//レンダラー
	        l = lren.Length;
	        //対象のゲームオブジェクトのレンダラーカラー変更
	        for(i=0; i<l; i++){	
	        	// Matches on the renderer's GameObject name, so only exactly named children are
	        	// recoloured.
	        	if(ren_name == lren[i].name){
	            	int m=lren[i].materials.Length;
	            	for(j=0; j<m; j++){	//レンダラー内のマテリアル
	                	lren[i].materials[j].color = col;
	           		}
	            }
	        }
	    }
    }

    void g3d_animation(GameObject gobj, float time, bool loop) {
        if (gobj != null)
        {
            // Scrubs the Animation's default clip to an absolute time. When loop is set, time
            // wraps by the clip length; for example, 5 seconds on a 2-second clip becomes 1.
            if (loop)
                time %= gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].length;

            gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].time = time;
        }
    }

    void M_animate2(int cobj_num) {
        int time = cobj_ani_tim[cobj_num] + cobj_ani_st[cobj_num];

        // Frame is start plus elapsed frames. When the stop flag is set and the frame reaches or
        // passes the end, it is clamped to the end frame.
        if (cobj_ani_st[cobj_num] + cobj_ani_tim[cobj_num] >= cobj_ani_ed[cobj_num] && cobj_ani_stop[cobj_num] != 0)
        {
            time = cobj_ani_ed[cobj_num];
        }

        M_animate2_sub(cobj_num, time, cobj_ani_loop_flg[cobj_num]);
    }

    void M_animate2_sub(int cobj_num, int time, bool loop)
    {
        // Frame counts are converted to seconds at 30 per second; for example, 45 frames give 1.5
        // seconds.
        float sub_time = time / 30f;

        g3d_animation(GSYS.cobj_data_obj[cobj_num], sub_time, loop);
    }

    void draw3d_start_sub ( int x, int y, int w, int h , float c_near, float c_far){
	    //カメラ中継用ゲームオブジェクトへ空きレイヤの設定を行い、
	    //空きレイヤーに対応した次元カメラを使用して、
	    //2D画像に対し別のオブジェクト名で表示を行う

	    //現在の矩形描画を終わらせる    
	    req_flush ( 1 );	//ここまで描画スタックしたのを空に
		g3d_req_init ( x, y, w, h, c_near, c_far );
	}

    void draw3d_start ( int x, int y ,int w, int h ){
	//3D描画開始
		draw3d_start_sub ( x, y, w, h, -50.0f, 1000.0f );
	}

    void draw3d_end ( ){
    //3D描画終了させる

	    req_flush   (  1 );	
		
	    // Flushes the 3D batch, then restarts 2D request mode.
	    g2d_req_init ( 1.0f ); //2D描画スタートして、3D描画を防ぐ
    }

	private Vector3 draw3d_camera_pos_get (){
	//カメラ位置を３次元ベクトルで返す
	    return gcam.GetComponent<Camera>().transform.position;
	}
	private Quaternion draw3d_camera_rot_get(){
		return gcam.GetComponent<Camera>().transform.rotation;
	}

    Vector3 shake_cam_chk(Vector3 cam_vec){

	    //ゆれ計算
	    if(cam_shake_flg){
	        // The frame counter halved and masked gives a cycle of 8 frames: frames 0-1 raise y by
	        // 0.1, frames 4-5 shift x by 0.2 and lower y by 0.1, and the rest leave the vector as
	        // is.
	        int  cam_shake_wk = ( cam_shake_time/2 ) & 0x3;
	        if(cam_shake_wk==0){
	            cam_vec.y += 0.1f;
	        }else if(cam_shake_wk==2){
	            cam_vec.x += 0.2f;
	            cam_vec.y -= 0.1f;
	        }
	        
	        // While cam_shake_flg is set, this counter only increases. The second shake counts
	        // cam_shake_time2 down to 0 and then stops.
	        cam_shake_time++;
	        
	    }else if( cam_shake_time2!=0 ){
	        int  cam_shake_wk = ( cam_shake_time2 ) & 0x2;
	        if(cam_shake_wk==0){
	            cam_vec.y += 0.01f;
	            cam_vec.x += 0.01f;
	        }else if(cam_shake_wk==1){
	            cam_vec.x -= 0.01f;
	            cam_vec.y -= 0.01f;
	        }

	        cam_shake_time2--;
	    }
	    return cam_vec;
	}

    void cam_aspect_chk(){
        float aspect;
        aspect =  screen_height/(float)screen_width;
        //起動直後のカメラユニットスケールはAspect=1みたいだが
        gcam.GetComponent<Camera>().rect = new Rect(0f,0f,1f,1f);
        float aspect2;
        aspect2 =  gcam.GetComponent<Camera>().pixelHeight/(float)gcam.GetComponent<Camera>().pixelWidth;
        float tmp;
        // If the target is taller than the display, a centred pillarbox is used; otherwise a
        // centred letterbox. For example, a target of 0.75 (480/640) on a display of 0.5625 gives
        // width 0.75 starting at x 0.125.
        if(aspect > aspect2){
            tmp = aspect2/aspect;
            gcam.GetComponent<Camera>().rect =  new Rect((1.0f-tmp)*0.5f , 0 , tmp , 1.0f);
        }else{
            tmp = aspect/aspect2;
            gcam.GetComponent<Camera>().rect =  new Rect(0 , (1.0f-tmp)*0.5f , 1.0f ,tmp);
        }
    }

    void draw3d_camera2 ( Vector3 cam, Quaternion rot , Vector3 up, float fov){

        // The shake offset is applied to the requested position each call.
        gcam.GetComponent<Camera>().transform.position = shake_cam_chk(cam);
        gcam.GetComponent<Camera>().transform.up = up;
	    // Setting rotation after up means rot decides the final orientation.
	    gcam.GetComponent<Camera>().transform.rotation = rot;
	    gcam.GetComponent<Camera>().fieldOfView = fov;

          cam_aspect_chk();

    }
    void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up){
    //ただ位置を移動させるだけ
	    gcam.GetComponent<Camera>().transform.position = cam;
        gcam.GetComponent<Camera>().transform.up = up;
	    // LookAt sets the camera orientation toward the given point.
	    gcam.GetComponent<Camera>().transform.LookAt( look );
    }
	private void draw3d_camera(Matrix4x4 mat){
	    // Sets the view matrix directly. Unity then uses this matrix in place of the transform
	    // until it is reset.
	    gcam.GetComponent<Camera>().worldToCameraMatrix = mat;
	}

    void M_postTranslate2 ( int cobj_num , float x, float y ,float z ){
	//[]=postTranslate ( 数値, 数値, 数値 )
	    Vector3 v;
	    v = new Vector3(x,y,z);
        if(GSYS.cobj_data_obj[cobj_num]!=null){ //==============対象パーツ存在チェック
           // Sets an absolute world position rather than adding to the current one.
           GSYS.cobj_data_obj[cobj_num].transform.position = v;
		}
	}

    void M_postRotate2(int cobj_num , float x, float y , float z ){
	//[]=postRotate ( 移動量ｘ, 移動量ｙ, 移動量ｚ )  移動量の度数は-に
	    Vector3 v;
	    v = new Vector3(x,y,z);
        if(GSYS.cobj_data_obj[cobj_num]!=null){ //==============対象パーツ存在チェック
            // Transform.Rotate adds these Euler degrees to the current rotation, in local space by
            // default.
            GSYS.cobj_data_obj[cobj_num].transform.Rotate(v);
        }
	}
    void M_postRotate(int cobj_num , float x, float y, float z ){
	//self,(移動量ｘ,移動量ｙ,移動量ｚ)  移動量の度数は-に
	    Vector3 v;
	    v = new Vector3(x,y,z);
        if(GSYS.cobj_data_obj[cobj_num]!=null){ //==============対象パーツ存在チェック
           // Unlike M_postRotate2, this replaces the rotation outright with the given Euler
           // angles.
           GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler(v);
        }
	}
	void M_postScale(int cobj_num, float x, float y, float z){
	//[]=postScale ( 変倍率ｘ, 変倍率ｙ, 変倍率ｚ )
	    Vector3 v;
	    v = new Vector3(x,y,z);
        if(GSYS.cobj_data_obj[cobj_num]!=null){ //==============対象パーツ存在チェック
           // Sets local scale, so the parent's scale still multiplies it.
           GSYS.cobj_data_obj[cobj_num].transform.localScale = v;
        }
	}

	private void keep_read_tex_name_reset(){
		// Clears the first 200 entries of keep_read_tex_name.
		for(int i=0; i<200; i++){
			keep_read_tex_name[i]="";
		}
	}

   	private int hard_shadow_chk(int mode){
   		string GC;
   		int retC = 0;
   		// In mode 0, the OS string and graphics device name are compared against listed
   		// substrings; every match assigns retC 0.
   		if(mode == 0){
   			GC = SystemInfo.operatingSystem;
   			if(GC.Contains("OS 2")){
   				retC = 0;
   			}
   			GC = SystemInfo.graphicsDeviceName;
   			if(GC.Contains("Tegra")){
   				retC = 0;
   			}
   			if(GC.Contains("Adreno (TM) 205") || GC.Contains("Adreno (TM) 220")){
   				retC = 0;
   			}
   			if(GC.Contains("PowerVR")){
   				retC = 0;
   			}
   		}
		return retC;
	}
}
