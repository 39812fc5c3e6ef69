/*
 * Queues 2D draw requests (textured quads, filled rectangles, triangles, lines and font glyphs)
 * into parallel per-request arrays indexed by req_cnt. req_flush then turns that queue into one
 * Unity mesh, with one submesh and material for each run of requests that share flags and texture.
 * Drawing calls add the draw offsets, clip against the rectangle kept by setClip, rotate through
 * roll_vert and map texels through set_uv, and each queued primitive increments req_cnt. Textures
 * live in tex_tbl and are filled from files, byte buffers, asset bundles or Resources; slots 198
 * and 199 hold the two font atlases. Text goes through tex_font_req, which records glyph
 * placements in font_str_req_dict instead of the vertex arrays.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public partial class gameSystem {

	/// <summary>
	/// Mode 0 sorts the queue by a packed key before grouping; any other mode keeps queue order and
	/// marks every group transparent. The first pass over the queue counts vertices and splits it
	/// into materials. The second pass copies vertex data and builds one triangle list per
	/// material.
	/// </summary>
	public void req_flush(int mode) {
		int i;
		int j;
		int k;
		int flg_next=0;
		
		//メッシュ
		MeshRenderer mr = gobj2d.GetComponent<MeshRenderer> ();
		MeshFilter mf = gobj2d.GetComponent<MeshFilter> ();
		Mesh m= mf.mesh;
		
		// 元のデータ [6bit:TPNo] [10bit:描画命令SNo]
		int[] code = new int[1];
		
		//描画命令を結合した配列
		Vector3[] vert_t;
		Vector2[] uv_t;
		Color[] col_t;
		//1Materialで描画するトライアングルリスト
		int[][] tri;
		//Material
		Material[] mt;
		
		//カウンタ＆一時変数
		int vtx_cnt_total = 0;
		int idx_cnt_total = 0;
		int mtl_req_cnt = 0;
		
		int tri_cnt = 0;
		int ptr = 0;
		int vtx_idx_base = -1;
		int nRnd;
		
		dynamic_font_pos_recalc();

		// Clearing first drops the previous submeshes and index buffers, so the new vertex arrays
		// can have any length without conflicting with old triangle indices.
		m.Clear();

		if (mode == 0) {
			code = new int[req_cnt];
			{ //元データから小さい順にソートしやすくして配列に
				for (i = 0; i < req_cnt; i++) {
					int work=0;
					int flg1;
					int blendmode;
					// The low nibble of a request flag is 1 for textured requests; the next nibble
					// holds the blend mode, where 0x10 means blended.
					flg1 = req_flg[i] & 0x0000000f;
					
					blendmode = req_flg[i] & 0x00000f0;
					
					for (j = 0; j < req_vcnt[i]; j++) {
						if( req_col[i][j].a != 1.0f ) {
							work |= 0x2000000; //a成分が1未満だと透過扱い
							break;
						}
					}
					
					//ブレンド指定有りだと透過扱い
					if( blendmode == 0x10 ) {
						work |= 0x2000000;
					}
					
					//テクスチャ付の場合TPNo
					if( flg1 == 1 ) {
						work |= 0x1000000;
						
						work |= req_tno[i] << 12; //テクスチャ番号:+12 順序:上位
					}
					
					// Key layout: bit 25 is transparent, bit 24 is textured, the texture number
					// starts at bit 12, and the queue index sits in the low 12 bits. An ascending
					// sort gives opaque untextured requests first, then opaque textured ones
					// grouped by texture, then the transparent ones in the same order, with queue
					// order kept inside equal keys. For example, a transparent request at index 5
					// on texture 3 gets 0x3003005. Indexes above 0xFFF would spill into the
					// texture field.
					work |= i; //描画順
					
					code[i] = work;
				}
				
				//描画命令のソート
				Array.Sort(code);
			}
		}
		
		// 描画
		for(k = 0; k < req_cnt; k++) {
			if(mode == 0) {
				//元の描画順
				i = code[k] & 0xfff;
				// On the last element flg_next keeps its old value; the k == req_cnt-1 test below
				// short-circuits before that value is read, as it also does for k+1 in the other
				// mode.
				if(k < (req_cnt-1)) {
					flg_next = (code[(k+1)] & 0xfff); //次の描画命令
				}
			} else {
				i = k;
				flg_next = k + 1;
			}
			
			int flg1;
			
			flg1 = req_flg[i] & 0x0000000f;
				
			// req_mtl records the submesh each request falls in; the second pass uses it to switch
			// triangle lists.
			req_mtl[i] = mtl_req_cnt;
			vtx_cnt_total += req_vcnt[i];
			// A request with n vertices needs (n-2)*3 indices: 6 for a quad and 3 for a triangle.
			idx_cnt_total += (req_vcnt[i] - 2) * 3;
			
			//描画条件が変わったら 第n Materialとする
			if(
				(k == (req_cnt-1))
				|| (req_flg[i] != req_flg[flg_next])
				|| ((flg1 == 1) && ( req_tno[i] != req_tno[flg_next] ))
			) {
				//第n Materialのフラグと インデックス数 を書き込む
				mtl_tcnt[mtl_req_cnt] = idx_cnt_total;
				mtl_flg[mtl_req_cnt] = req_flg[i];
				mtl_tno[mtl_req_cnt] = req_tno[i];
				if(mode == 0) {
					// Only the transparent and textured bits of the key are kept, and only the
					// transparent bit is read later.
					mtl_s[mtl_req_cnt] = (code[k] & 0x7f000000); //Opaque 7F 透過ビット
				} else {
					mtl_s[mtl_req_cnt] = 0x2000000;
				}
				mtl_req_cnt++; //メッシュ側Materialリストある為
				idx_cnt_total = 0; // Material毎にリストありますので リセット
			}
		}
		
		// The submesh count must be set before SetTriangles is called with indexes up to
		// mtl_req_cnt-1.
		m.subMeshCount = mtl_req_cnt;
		// 描画
		vert_t = new Vector3[vtx_cnt_total];
		uv_t = new Vector2[vtx_cnt_total];
		col_t = new Color[vtx_cnt_total];
		tri = new int[mtl_req_cnt][];
		for(i = 0; i < mtl_req_cnt; i++) {
			tri[i] = new int[mtl_tcnt[i]];
		}
		mt = new Material[mtl_req_cnt];
		
		for(k = 0; k < req_cnt; k++) {
			if(mode == 0) {
				//元の描画順
				i = code[k] & 0xfff;
			} else {
				i = k;
			}
			
			int flg1 = req_flg[i] & 0x0000000f;
			int blendmode = req_flg[i] & 0x00000f0;
			
			// Requests of one group are consecutive in this order, so tri_cnt restarts exactly
			// when a new submesh begins, each submesh having its own index array.
			if(vtx_idx_base != req_mtl[i]) {
				tri_cnt = 0;
				vtx_idx_base = req_mtl[i];
			}
			
			for(j = 0; j < req_vcnt[i]; j++) {
				vert_t[(ptr+j)] = req_vert[i][j];
			}
			// Only textured requests carry UVs; the others keep the array's default zero UVs.
			if(flg1 == 1) {
				for(j = 0; j < req_vcnt[i]; j++) {
					uv_t[(ptr+j)] = req_uv[i][j];
				}
			}
			for(j = 0; j < req_vcnt[i]; j++) {
				col_t[(ptr+j)] = req_col[i][j];
			}
			
			// Indices point into the shared vertex array at ptr; a quad is split into (0,1,2) and
			// (2,3,0), and a triangle uses only the first.
			tri[vtx_idx_base][(tri_cnt+0)] = ptr + 0;
			tri[vtx_idx_base][(tri_cnt+1)] = ptr + 1;
			tri[vtx_idx_base][(tri_cnt+2)] = ptr + 2;
			
			if(req_vcnt[i] == 4) {
				tri[vtx_idx_base][(tri_cnt+3)] = ptr + 2;
				tri[vtx_idx_base][(tri_cnt+4)] = ptr + 3;
				tri[vtx_idx_base][(tri_cnt+5)] = ptr + 0;
			}
			
			ptr += req_vcnt[i];
			tri_cnt += (req_vcnt[i] - 2) * 3;
		}
		
		m.vertices = vert_t;
		m.uv = uv_t;
		m.colors = col_t;
		
		
		for(i = 0; i < mtl_req_cnt; i++) {
			int flg1 = mtl_flg[i] & 0x0000000f;
			int flg3 = mtl_flg[i] & 0x00000f0;
			// The blend nibble is shifted down, so 0x10 becomes 1.
			int sflg = flg3 >> 4;
			Material mtl = null;
			
			m.SetTriangles(tri[i], i);
			// Transparent groups pass 1 and opaque ones pass 0.
			nRnd = (mtl_s[i] & 0x2000000) == 0 ? 0 : 1; //RenderQueue調整 
			if(flg1 == 1) {
				// Slots 198 and above, which tex_font_init fills with the font atlases, use bank
				// 1.
				int texbank = (mtl_tno[i] < 198) ? 0 : 1;
				
				mtl = makeMaterial (0, nRnd, sflg, 1, 1, texbank, 0, mtl_tno [i], 0);
			} else {
				mtl = makeMaterial (0, nRnd, sflg, 1, 0, 0, 0, 0, 0);
			}
			
			mt[i] = mtl;
		}
		
		mr.materials = mt;
		
		// Counts reset and cam_layer advances only after a flush that had 2D or 3D requests.
		if (req_cnt > 0 || g3d_req_cnt > 0){
			req_cnt = 0;
			g3d_req_cnt = 0;
			cam_layer++;
		}
	}
	
	/// <summary>
	/// Destroys any texture in slot no, then decodes the named file into a fresh texture. LoadImage
	/// replaces the 4x4 size with the image's own size. Type 0 gives point filtering and any other
	/// value bilinear. Returns no, or -1 if any step throws.
	/// </summary>
	private int makeTexture(int no, string name, int type){
		int ret=-1;
		
		try {
			
			deleteTexture (no);
			
			if (type == 0){
				tex_tbl [no] = new Texture2D (4, 4, TextureFormat.ARGB32, false);
				tex_tbl [no].filterMode = FilterMode.Point;
			}else{
				tex_tbl [no] = new Texture2D (4, 4, TextureFormat.ARGB32, false);
				tex_tbl [no].filterMode = FilterMode.Bilinear;
			}
			                                         
			int dl;
			tex_tbl [no].LoadImage( sysFile.fread_buff(name, out dl, japan));
			ret = no;
		}catch (System.Exception){
		}
		return ret;
	}
	
	/// <summary>
	/// Same as the file overload, but decodes an in-memory buffer and also clears cobj_tex_del_flg
	/// for the slot.
	/// </summary>
	private int makeTexture(int no, byte[] buff, int type){
		int ret=-1;
		
		try {
			
			deleteTexture (no);
			
			if (type == 0){
				tex_tbl [no] = new Texture2D (4, 4, TextureFormat.ARGB32, false);
				tex_tbl [no].filterMode = FilterMode.Point;
			}else{
				tex_tbl [no] = new Texture2D (4, 4, TextureFormat.ARGB32, false);
				tex_tbl [no].filterMode = FilterMode.Bilinear;
			}
			
			tex_tbl [no].LoadImage (buff);
			cobj_tex_del_flg [no] = false;
			ret = no;
		}catch (System.Exception){
		}
		
		return ret;
	}
	
	/// <summary>
	/// Looks the name up in the first 200 entries of keep_read_tex_name and reuses that slot. On a
	/// miss it loads the texture into tex_idx and records the name there whatever makeTexture_png
	/// returns. set_material receives whichever slot was chosen.
	/// </summary>
	private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode){
		int i;
		int tex_chk=-1;
		
		for( i=0;i<200;i++){
			if (String.Compare(keep_read_tex_name[i], tex_name) == 0){
				tex_chk = i;
				break;
			}
		}
		
		if (tex_chk == -1){
			makeTexture_png(tex_idx, tex_name, 1);
			keep_read_tex_name[tex_idx] = tex_name;
			tex_chk = tex_idx;
		}
		GSYS.set_material(obj_idx, tex_chk, dblend, flg, reset_mode);
	}
	
	/// <summary>
	/// An asset bundle path is tried first; Unload(false) frees the bundle but keeps the loaded
	/// texture. Otherwise the texture comes from Resources. Returns -1 when neither source yields a
	/// texture.
	/// </summary>
	private int makeTexture_png(int no, string name, int type){
		int ret = -1;
		
		try {
			deleteTexture2 (no);
			
			string path = get_data_bundle_name(name);
			
			if( path != null ) {
				AssetBundle bundle = AssetBundle.LoadFromFile( path );
				tex_tbl[no] = bundle.LoadAsset(name) as Texture2D;
				bundle.Unload(false);
				
				if(tex_tbl[no] == null) {
					return -1;
				}
			} else {
				tex_tbl[no] = Resources.Load(name) as Texture2D;
				if(tex_tbl[no] == null) {
					return -1;
				}
			}

			cobj_tex_del_flg [no] = false;
			ret = no;
		}catch (System.Exception){
		}
		
		return ret;
	}
	
	/// <summary>
	/// Negative slots and empty slots are ignored. This uses Destroy, suited to textures created at
	/// runtime, while deleteTexture2 uses Resources.UnloadAsset for loaded assets.
	/// </summary>
	public void deleteTexture(int no) {
		if(no >= 0 && tex_tbl[no] != null) {
			UnityEngine.Object.Destroy(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}
	
	public void deleteTexture2(int no) {
		if(no >= 0 && tex_tbl[no] != null) {
			Resources.UnloadAsset(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}
	
	/// <summary>
	/// Returns 0 for a negative or empty slot, as tex_getHeight does.
	/// </summary>
	private int tex_getWidth(int no){
		if(no >= 0 && tex_tbl[no] != null) {
			return tex_tbl[no].width;
		}
		return 0;
	}
	
	private int tex_getHeight(int no){
		if(no >= 0 && tex_tbl[no] != null) {
			return tex_tbl[no].height;
		}
		return 0;
	}
	
	private void set_pofs(float ofs) {
		pofs = ofs;
	}
	
	private void set_draw_ofs(float ofx, float ofy) {
		draw_ofx = ofx;
		draw_ofy = ofy;
	}
	
// dynamic_font
	private void tex_font_init() {
		dynamic_font_tex_dict = new Dictionary<int, string>();
		font_str_req_dict = new Dictionary<int, FontStrReqPos>();
		tex_font_st= 0;
		tex_font_ed= 0;
		
		int i = 0;
		
		for (i =0; i < 2; i++) {
			// Each font's atlas texture is shared into slot 198 or 199, so draw calls can refer to
			// it by slot number.
			tex_font_res [i] = Resources.Load ("font/Nasu" + (i+1)) as Font;
			tex_tbl [198 + i] = (Texture2D)tex_font_res [i].material.mainTexture;
		}
		
		font_render_flg = 0;
		
		// The flag becomes 1 if either font already returns glyph data for 'A'. While it stays 0,
		// text routines request each character in font 0's atlas before looking it up.
		for (i = 0; i < 2; i++) {
			CharacterInfo ctmp;
			if (tex_font_res [i].GetCharacterInfo ('A', out ctmp)) {
				font_render_flg=1;
				break;
			}
		}
	}
	
	private void tex_font_req(string str, float x, float y, Color col) {
		int i, j;
		// Sizes scale against a 31-unit glyph cell; at font_size 20, fsx is about 0.645 and the
		// baseline moves down about 18.06.
		float fsx = (float)font_size / 31f;
		
		y += 28 * fsx;
		
		for (i = 0; i < str.Length; i++) {
			if (font_render_flg == 0) {
				tex_font_res [0].RequestCharactersInTexture (str.Substring(i, 1));
			}
			for (j = 0; j < 2; j++) {
				CharacterInfo cinfo;
				
				// Font 0 is tried first and font 1 is the fallback; the glyph is queued as a
				// placement record, not as vertices.
				if (tex_font_res [j].GetCharacterInfo (str [i], out cinfo)) {
					
					draw_dynamic_str_tex (198, x, y, fsx, fsx, col, 0, cinfo, j);
					// A full-width space advances one whole scaled cell instead of its glyph
					// width.
					if(str[i] == '　') {
						x += 31 * fsx;
					} else {
						x += (float)cinfo.width * fsx;
					}
					break;
				}
			}
			// j reaches 2 only when neither font had the glyph; the pen still advances one cell,
			// which is 20 units at font_size 20.
			if (j >= 2) {
				x += 31f * fsx;
			}
		}
	}
	
	/// <summary>
	/// Sums unscaled glyph widths, then scales once and rounds. For example, widths totaling 100 at
	/// font_size 20 give 64.52 plus 0.5, truncated to 65.
	/// </summary>
	private int str_getWidth(string str) {
		int i;
		int j;
		float fsx = (float)font_size / 31f;
		float x = 0;
		
		for (i = 0; i < str.Length; i++) {
			if (font_render_flg == 0) {
				tex_font_res [0].RequestCharactersInTexture (str.Substring(i, 1));
			}
			
			for (j = 0; j < 2; j++) {
				CharacterInfo cinfo;
				
				if (tex_font_res [j].GetCharacterInfo (str [i], out cinfo)) {
					x += cinfo.width;
					break;
				}
			}
		}
		return (int)(x * fsx + 0.5f);
	}
	
	private int str_getHeight() {
		float fsx = (float)font_size / 31f;
		
		// 31*fsx equals font_size, so font_size 20 returns 20.
		return (int)(31f * fsx + 0.5f);
	}
	
	/// <summary>
	/// z is the queue index at call time, giving each request its own depth; the draw offsets are
	/// added here.
	/// </summary>
	private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3) {
		vert[0] = new UnityEngine.Vector3((x0+draw_ofx), (y0+draw_ofy), req_cnt);
		vert[1] = new UnityEngine.Vector3((x1+draw_ofx), (y1+draw_ofy), req_cnt);
		vert[2] = new UnityEngine.Vector3((x2+draw_ofx), (y2+draw_ofy), req_cnt);
		vert[3] = new UnityEngine.Vector3((x3+draw_ofx), (y3+draw_ofy), req_cnt);
	}
	
	/// <summary>
	/// Rotates exactly four vertices by roll degrees about the pivot, which is shifted by the same
	/// draw offsets; z is kept. With roll 90, a point one unit right of the pivot moves to (rcx,
	/// rcy-1).
	/// </summary>
	private void roll_vert(UnityEngine.Vector3[] vert, float roll, float rcx, float rcy) {
		int i;
		float x1, y1, x2, y2;
		rcx += draw_ofx;
		rcy += draw_ofy;
		
		for(i = 0; i < 4; i++) {
			x1 = vert[i].x - rcx;
			y1 = vert[i].y - rcy;
			x2 = (float)(rcx + (x1*System.Math.Cos(toRadians(roll)) + y1*System.Math.Sin(toRadians(roll))));
			y2 = (float)(rcy - (x1*System.Math.Sin(toRadians(roll)) - y1*System.Math.Cos(toRadians(roll))));
			vert[i] = new UnityEngine.Vector3(x2, y2, vert[i].z);
		}
	}
	
	/// <summary>
	/// The source rectangle is inset by pofs on every side and divided by texture size, and v is
	/// flipped because Unity's UV origin is bottom-left. For example, width 256, x 0, w 32 and pofs
	/// 0.5 give u0 = 0.5/256 and u1 = 31.5/256. A nonzero hanten swaps u0 and u1 to mirror the
	/// image horizontally.
	/// </summary>
	private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten) {
		float u0, v0, u1, v1;
		
		u0 = (x+pofs)/tex_tbl[tno].width;
		v0 = 1.0f - (y+pofs)/tex_tbl[tno].height;
		u1 = (x+w-pofs)/tex_tbl[tno].width;
		v1 = 1.0f - (y+h-pofs)/tex_tbl[tno].height;
		
		if(hanten == 0) {
			uv[0] = new UnityEngine.Vector2(u0, v0);
			uv[1] = new UnityEngine.Vector2(u1, v0);
			uv[2] = new UnityEngine.Vector2(u1, v1);
			uv[3] = new UnityEngine.Vector2(u0, v1);
		} else {
			uv[0] = new UnityEngine.Vector2(u1, v0);
			uv[1] = new UnityEngine.Vector2(u0, v0);
			uv[2] = new UnityEngine.Vector2(u0, v1);
			uv[3] = new UnityEngine.Vector2(u1, v1);
		}
	}
	
	/// <summary>
	/// An empty texture slot queues nothing.
	/// </summary>
	private void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy, float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten) {
		if (tex_tbl [tno] == null) {
			return;
		}

		x -= draw_pofs;
		y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;

		// Clipping applies only to unrotated images. Screen overlap is divided by scale to get
		// source pixels; for example, x 10, clip_x 20 and sx 2 trim 5 source pixels and move x to
		// 20.
		if(clip_enable_flg && roll == 0) {
			if (x < clip_x) {
				w -= (float)((clip_x - x) / sx);
				// When mirrored, the left screen edge shows the right of the source, so a left
				// trim leaves u alone and the right-edge trim below shifts u instead.
				if (hanten == 0) {
					u += (float)((clip_x - x) / sx);
				}
				x = clip_x;
			}
			if (y < clip_y) {
				h -= (float)((clip_y - y) / sy);
				v += (float)((clip_y - y) / sy);
				y = clip_y;
			}
			if (x + w * sx > clip_x + clip_w) {
				if (hanten != 0) {
					u += w - (float)((clip_x + clip_w - x) / sx);
				}
				w = (float)((clip_x + clip_w - x) / sx);
			}
			if (y + h * sy > clip_y + clip_h) {
				h = (float)((clip_y + clip_h - y) / sy);
			}
			if (w <= 0 || h <= 0) {
				return;
			}
		}
		
		float x2 = x + w * sx;
		float y2 = y + h * sy;
		
		req_tno[req_cnt] = tno;
		set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		
		if (roll != 0) {
			// The angle is inverted before roll_vert, and the pivot rcx, rcy is given in source
			// pixels and scaled.
			roll = 360 - roll;
			roll_vert(req_vert[req_cnt], roll, x + rcx * sx, y + rcy * sy);
		}
		
		set_uv(req_uv[req_cnt], tno, u, v, w, h, hanten);

		req_vcnt[req_cnt] = 4;
		// Setting the low bit marks the request as textured for req_flush.
		req_flg[req_cnt] = flg | 1;
		
		req_cnt++;
	}
	
	private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3) {
		float x1;
		float y1;
		// Clipping here is in plain screen units because there is no scale or UV.
		if(clip_enable_flg) {
			if (x < clip_x) {
				w -= (float)(clip_x - x);
				x = clip_x;
			}
			if (y < clip_y) {
				h -= (float)(clip_y - y);
				y = clip_y;
			}
			if (x + w > clip_x + clip_w) {
				w = (float)(clip_x + clip_w - x);
			}
			if (y + h > clip_y + clip_h) {
				h = (float)(clip_y + clip_h - y);
			}
			if (w <= 0 || h <= 0) {
				return;
			}
		}
		
		x1 = x + w;
		y1 = y + h;
		set_vert(req_vert[req_cnt], x, y, x1, y, x1, y1, x, y1);
		
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg | 0;
		
		req_cnt++;
	}
	
	/// <summary>
	/// Queues four separate one-unit lines, so four requests.
	/// </summary>
	private void drawRect(float x, float y, float w, float h, Color col) {
		drawLine(x, y, x + w, y, col);
		drawLine(x, y + h, x + w, y + h, col);
		drawLine(x, y, x, y + h, col);
		drawLine(x + w, y, x + w, y + h, col);
	}
	
	private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col0, Color col1, Color col2) {
		//何故か Add 指定すると透過に・・ ２０１４１１７。
		//現状で安全処置
		//.. do not use Add at 3ref polygon
		if(flg == Glb.Def.SPR_BLEND_ADD) {
			flg = 0x10;
		}
		
		// The fourth vertex is written but ignored, since the vertex count is 3.
		set_vert (req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = flg | 0;
		
		req_cnt++;
	}

	private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col) {
		//何故か Add 指定すると透過に^^);^^!・・ ２０１４１１７。
		//現状で安全処置
		//.. do not Add at 3ref polygon
		if(flg == Glb.Def.SPR_BLEND_ADD) {
			flg = 0x10;
		}
		
		drawLine(x0, y0, x1, y1, col, 1, flg);
		drawLine(x1, y1, x2, y2, col, 1, flg);
		drawLine(x0, y0, x2, y2, col, 1, flg);
	}
	
	/// <summary>
	/// Builds a quad h thick along the segment, 1.4 longer than its length, then rotates it onto
	/// the segment.
	/// </summary>
	private void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg) {
		int i;
		
		x0 = x0;
		x1 = x1;
		// Centres the thickness on the given y; with h of 1 the shift is 0.
		y0 -= h / 2 - 0.5f;
		y1 -= h / 2 - 0.5f;
		
		float w = (float)System.Math.Sqrt((x1-x0)*(x1-x0) + (y1-y0)*(y1-y0)) + 1.4f;
		float x2 = x0 + w;
		float y2 = y0 + h;
		// Converts radians to degrees. The atan2 sign combined with roll_vert's rotation points
		// the quad at (x1,y1) with y growing downward; for example, (0,0) to (0,10) gives -90 and
		// the far end lands near y 11.4.
		float roll = (float)(System.Math.Atan2(y0-y1, x1-x0)/0.0174532925199432957);
		
		set_vert(req_vert[req_cnt], x0, y0, x2, y0, x2, y2, x0, y2);
		if (roll != 0) {
			roll_vert(req_vert[req_cnt], roll, x0 + 0.5f, y0 + h / 2);
		}
		for(i = 0; i < 4; i++) {
			req_col[req_cnt][i] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg | 0;
		
		req_cnt++;
	}
	
	private void drawLine(float x0, float y0, float x1, float y1, Color col) {
		drawLine(x0, y0, x1, y1, col, 1, 0);
	}
	
	private void setClip(int x, int y, int sx, int sy) {
		// Clamps to the screen; for example, x = -screen_ofx-10 with sx 100 becomes x =
		// -screen_ofx with sx 90.
		if (x < -screen_ofx) {
			sx += x - (-screen_ofx);
			x = -screen_ofx;
		}
		if (y < -screen_ofy) {
			sy += y - (-screen_ofy);
			y = -screen_ofy;
		}
		if (x + sx > screen_width) {
			sx = screen_width - x;
		}
		if (y + sy > screen_height) {
			sy = screen_height - y;
		}
		
		clip_x = x; clip_y = y; clip_w = sx; clip_h = sy;
	}
	
	private void setClip2(int x, int y, int sx, int sy) {
		// Stores the rectangle without clamping.
		clip_x = x; clip_y = y; clip_w = sx; clip_h = sy;
	}
	
	/// <summary>
	/// Pushes and pops must pair; the pop goes back through setClip, so the restored rectangle is
	/// clamped again.
	/// </summary>
	private void setClipPush() {
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx++;
	}
	
	private void setClipPop() {
		save_clip_idx--;
		setClip(save_clip[save_clip_idx][0], save_clip[save_clip_idx][1], save_clip[save_clip_idx][2], save_clip[save_clip_idx][3]);
	}
	
	public void req_end() {
		// end_cam_layer becomes cam_layer minus one when cam_layer is above 1, otherwise cam_layer
		// itself.
		int clayer = cam_layer;
		
		if(clayer > 1) {
			clayer--;
		}
		end_cam_layer = clayer;
	}
	
	private void setColor(int rgb) {
		// Takes 0xRRGGBB; for example, 0xFF8000 gives (1, 0.502, 0, 1).
		req_col2 = new Color(((rgb >> 16) & 0xff) / 255.0f, ((rgb >> 8) & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, 1f);
	}
	
	private void setColor(int rgb, int a) {
		req_col2 = new Color(((rgb >> 16) & 0xff) / 255.0f, ((rgb >> 8) & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, a / 255.0f);
	}
	
	/// <summary>
	/// Numbers 200 and up index a pattern table of four ints per entry, read as u, v, w, h by
	/// _drawImage_f; lower numbers return the whole texture's size.
	/// </summary>
	private int ptn_getWidth(int num) {
		if(num >= 200) {
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 2];
		}
		return tex_getWidth(num);
	}
	
	private int ptn_getHeight(int num) {
		if(num >= 200) {
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 3];
		}
		return tex_getHeight(num);
	}
	
	private void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha) {
		float w;
		float h;
		float u;
		float v;
		int idx;
		
		if(num >= 200) {
			num -= 200;
			// A pattern reaches its texture slot through all_idx and then all_img.
			idx = shared_data.all_img[gameLibWork.all_idx[num]];
			w = gameLibWork.all_ptn[num * 4 + 2];
			h = gameLibWork.all_ptn[num * 4 + 3];
			u = gameLibWork.all_ptn[num * 4];
			v = gameLibWork.all_ptn[num * 4 + 1];
		} else {
			idx = num;
			w = ptn_getWidth(num);
			h = ptn_getHeight(num);
			u = 0;
			v = 0;
		}
		
		// rgb_alpha scales all three channels equally, separately from alpha.
		Color col = new Color (rgb_alpha, rgb_alpha, rgb_alpha, alpha);
		
		drawImage(idx, x, y, u, v, w, h, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);
	}
	private void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha) {
		// Inputs are percentages, so perx 150 becomes scale 1.5.
		_drawImage_f(num, x, y, perx / 100.0f, pery / 100.0f, alpha / 100.0f, rgb_alpha / 100.0f);
	}
	
	private void _drawImage(int num, int x, int y, int perx, int pery) {
		_drawImage(num, x, y, perx, pery, 100, 100);
	}
	
	private void _drawImage(int num, int x, int y) {
		_drawImage(num, x, y, 100, 100);
	}
	private void _drawImageCenter(int num, int x, int y) {
		// Shifts left by half the width, using integer division.
		x -= ptn_getWidth(num) / 2;
		_drawImage(num, x, y);
	}

	private void fillRect(int x, int y, int w, int h, int flg) {
		fillRect (x, y, w, h, flg, req_col2, req_col2, req_col2, req_col2);
	}
	
	private void __fillRect(int x, int y, int w, int h) {
		fillRect(x, y, w, h, 0);
	}
	
	private void fillRect_half(int x, int y, int w, int h, int alpha) {
		// Alpha here is a percentage, while fillRect_halfRGB takes it on a 0-255 scale.
		Color halfcol = new Color (req_col2.r, req_col2.g, req_col2.b, alpha / 100.0f);
		
		fillRect (x, y, w, h, 0, halfcol, halfcol, halfcol, halfcol);
	}
	
	private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend) {
		float r = ((rgb >> 16) & 0xff) / 255.0f;
		float g = ((rgb >> 8) & 0xff) / 255.0f;
		float b = ((rgb >> 0) & 0xff) / 255.0f;
		
		Color halfcol = new Color (r, g, b, alpha / 255.0f);
		int flg = 0;
		
		// Add blending maps to flag 0x10, which req_flush treats as transparent and passes to
		// makeMaterial as 1.
		if(blend == Glb.Def.SPR_BLEND_ADD) {
			flg = 0x10;
		}
		
		fillRect (x, y, w, h, flg, halfcol, halfcol, halfcol, halfcol);
	}
	
	private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec) {
		Color halfcol0 = new Color (
			((rgb0 >> 16) & 0xff) / 255.0f
			, ((rgb0 >> 8) & 0xff) / 255.0f
			, ((rgb0 >> 0) & 0xff) / 255.0f
			, alpha0 / 100.0f
		);
		Color halfcol1 = new Color (
			((rgb1 >> 16) & 0xff) / 255.0f
			, ((rgb1 >> 8) & 0xff) / 255.0f
			, ((rgb1 >> 0) & 0xff) / 255.0f
			, alpha1 / 100.0f
		);
		int flg = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD) {
			flg = 0x10;
		}
		
		// vec 0 colours vertices 0 and 1 (top) with rgb0 and vertices 2 and 3 (bottom) with rgb1.
		// Any other vec colours the left pair with rgb0 and the right pair with rgb1, following
		// fillRect's vertex order.
		if (vec == 0) {
			fillRect (x, y, w, h, flg, halfcol0, halfcol0, halfcol1, halfcol1);
		} else {
			fillRect (x, y, w, h, flg, halfcol0, halfcol1, halfcol1, halfcol0);
		}
	}
	
	private void drawRect(int x, int y, int w, int h) {
		drawRect(x, y, w, h, req_col2);
	}

	private void drawLine(int x0, int y0, int x1, int y1) {
		drawLine(x0, y0, x1, y1, req_col2);
	}
	
	private void drawLineWidth(int x, int y, int w) {
		// Ends at x+w-1 so the line spans w pixels inclusive.
		drawLine(x, y, x + w - 1, y);
	}
	
	private void drawLineHeight(int x, int y, int h) {
		drawLine(x, y, x, y + h - 1);
	}
	
	private void font_init() {
		set_font_type(0);
	}
	
	private void set_font_type(int type) {
		// Types other than 0 and 1 leave font_size unchanged.
		switch(type) {
			case 0:
				if (japan) {
					font_size = 20;
				} else {
					font_size = 18;
				}
				break;
			case 1:
				if (japan) {
					font_size = 14;
				} else {
					font_size = 13;
				}
				break;
		}
	}
	
	private void set_font_type_eng(int size) {
		if (!japan) {
			font_size = size;
		}
	}
	
	private void set_font_type2(int size) {
		if (japan) {
			font_size = size - 2;
		} else {
			font_size = size - 3;
		}
	}
	
	/// <summary>
	/// Returns 0 for a null string but x for an empty one. Only the first moji_max characters are
	/// drawn and measured, and the return value is x plus their width.
	/// </summary>
	private int drawString_sub(string str, int x, int y, bool write_flg, int moji_max) {
		string s1;
		int i;
		int len_n = 0;
		string s2;
		
		Color save_col;
		save_col = req_col2;
		
		if(str == null) {
			return 0;
		}
		s2 = "";
		s1 = "";
		for(i = 0; i < str.Length; i++) {
			char ch = str[i];
			
			if(len_n >= moji_max) break;
			
			s1 += ch;
			len_n++;
		}
		if(s1 == s2) {
			return x;
		}
// 表示！
		if(write_flg) {
			drawString_wt(s1, x, y);
		}
// 表示後のX座標を返す
		x = x + str_getWidth(s1);
		
		req_col2 = save_col;
		
		return x;
	}

	private void drawString(string str, int x, int y) {
		drawString_sub (str, x, y, true, 255);
	}

	private void drawString_wt(string str, int x, int y) {
		// The outline copies are queued before the main text, so the main text follows them in
		// request order.
		if (bold_flg && bold_type == 1) {
			Color color = new Color ((bold_col >> 16 & 0xff) /255.0f, (bold_col >>  8 & 0xff) /255.0f, (bold_col >>  0 & 0xff) /255.0f);
			tex_font_req (str, x-1, y, color);
			tex_font_req (str, x+1, y, color);
			tex_font_req (str, x, y-1, color);
			tex_font_req (str, x, y+1, color);
		}
		tex_font_req (str, x, y, req_col2);
	}
	
	private void _drawStringCenter(string str, int x, int y) {
		x -= str_getWidth(str) / 2;
		drawString(str, x, y);
	}
	
	private void drawStringRight(string str, int x, int y) {
		x -= str_getWidth(str);
		drawString(str, x, y);
	}
	
	/// <summary>
	/// Computes the glyph box from CharacterInfo; y subtracts vert.y and is scaled by sx. The
	/// result is stored with a snapshot of the clip rectangle under the current req_cnt, and no
	/// vertex arrays are written for that slot. Dictionary.Add throws if font_str_req_dict already
	/// holds that key.
	/// </summary>
	private void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo, int font_idx) {
		float a;
		float b;
		float c;
		float d;
		float w;
		float h;
		
		float ol = 0.5f;
		
		c = cinfo.vert.x;
		d = cinfo.vert.y;
		w = cinfo.width;
		h = 31f;
		
		x -= draw_pofs;
		y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;
		
		Rect uvBox = cinfo.uv;
		Rect vertBox = cinfo.vert;
		bool flipped = cinfo.flipped;
		
		x += vertBox.x * sx;
		y -= vertBox.y * sx;
		
		a = x + vertBox.width * sx;
		b = y - vertBox.height * sy;
		
		FontStrReqPos fsrp = new FontStrReqPos();
		
		fsrp.x = x;
		fsrp.y = y;
		fsrp.r = a;
		fsrp.b = b;
		
		fsrp.col = col;
		fsrp.flg = flg;
		
		fsrp.str = ((char)cinfo.index).ToString();
		
		fsrp.cx = clip_x;
		fsrp.cy = clip_y;
		fsrp.cw = clip_w;
		fsrp.ch = clip_h;
		
		fsrp.font_idx = font_idx;
		
		font_str_req_dict.Add(req_cnt, fsrp);
		
		req_cnt++;
	}

}
