/*
 * Supplies the drawing, byte-buffer, text-conversion and platform-glue helpers of gameSystem:
 * rounded shapes built from poly primitives, little-endian reads and writes, a Shift-JIS lookup
 * table loaded from a file, the exit/return-to-title dialog, screen capture, a web view and news
 * window, analytics batching, and an achievement/leaderboard flow. The interactive parts keep
 * their progress in shared fields (game_end_flg, web_view_ctrl_pha, news_flg, game_center_access)
 * and move forward by phases, one step per call. Every analytics event ends in analytics_send,
 * which drops the event while sys_save[KEY_DIR_SHARP] is zero.
 */
using System;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public partial class gameSystem
{
	private void drawCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		// alpha_mode 0 passes flag 1 and alpha_mode 1 passes flag 2 to drawCirclePoly; any other
		// alpha_mode draws nothing.
		if (shared_data.alpha_mode == 0)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		}
		else if (shared_data.alpha_mode == 1)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
	}

	private void _drawCircle(int x, int y, int rx, int ry)
	{
		// Passes the bounding box of the ellipse, with both corner sizes equal to the full width
		// and height, so the rounded corners take up the whole shape.
		drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	private void fillRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		fillRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}

	private void fillRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		int r2, r3;
		// Corner sizes are halved below, so odd sizes lose a pixel: rw 21 gives r2 10, and the top
		// and bottom strips are w-21 wide, which leaves a 1-pixel column at their right end
		// unfilled.
		if (rw > w) rw = w;			//	幅<角丸幅の場合は、幅ぴったりにする。 
		if (rh > h) rh = h;			//	高さ<角丸高さの場合は、高さぴったりにする。
		r2 = rw / 2;				//	指定した幅／２
		r3 = rh / 2;				//	指定した高さ／２

		//	矩形部分を塗る。(３回) 
		fillRectPoly(x + r2, y, z, w - rw, r3, color, flg);						//	上辺
		fillRectPoly(x, y + r3, z, w, h - rh, color, flg);						//	中央 
		fillRectPoly(x + r2, y + h - r3, z, w - rw, r3, color, flg);			//	下辺 

		//	角丸四隅を塗る。(４回)	
		fillCirclePoly(r2, r3, x + r2, y + r3, z, color, 	180, 269, flg);	//	左上角を丸く、
		fillCirclePoly(r2, r3, x + w - r2, y + r3, z, color, 270, 359, flg);	//	右上角を丸く、
		fillCirclePoly(r2, r3, x + w - r2, y + h - r3 - 1, z, color, 0 ,  89, flg);		//	右下角を丸く、
		fillCirclePoly(r2, r3, x + r2, y + h - r3 - 1, z, color, 90 , 179, flg);		//	左下角を丸く。

		return;
	}

	private void drawRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		drawRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}

	private void drawRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		int r2, r3;
		if (rw > w) rw = w;			//	幅<角丸幅の場合は、幅ぴったりにする。
		if (rh > h) rh = h;			//	高さ<角丸高さの場合は、高さぴったりにする。
		r2 = rw / 2;				//	指定した幅／２
		r3 = rh / 2;				//	指定した高さ／２

		//	外側を線で引く。(４回)
		drawLinePoly(x + r2, y, x + w - r2, y, z, color, flg);			//	上辺
		drawLinePoly(x + w, y + r3, x + w, y + h - r3, z, color, flg);	//	右辺 
		drawLinePoly(x + w - r2, y + h, x + r2, y + h, z, color, flg);	//	下辺
		drawLinePoly(x, y + h - r3, x, y + r3, z, color, flg);			//	左辺 

		//	角丸四隅を線で引く。(４回) 
		drawCirclePoly(r2, r3, x + r2, y + r3, z, color, 	180,  269, flg);	//	左上角を丸く、
		drawCirclePoly(r2, r3, x + w - r2, y + r3, z, color, 270,  359, flg);	//	右上角を丸く、
		drawCirclePoly(r2, r3, x + w - r2, y + h - r3 - 1, z, color, 0,  89, flg);		//	右下角を丸く、
		drawCirclePoly(r2, r3, x + r2, y + h - r3 - 1, z, color, 90, 179, flg);			//	左下角を丸く。

		return;
	}

	private void drawLineHalf(int x, int y, int x2, int y2, int z, int color)
	{
		if (shared_data.alpha_mode == 0)
		{
			// color is packed 0xRRGGBB. Example 0xff8000 unpacks to (1.0, 0.502, 0.0). alpha_mode
			// 0 draws at half alpha with normal blending.
			drawLine((float)x, (float)y, (float)x2, (float)y2, new Color(((color >> 16) & 0xff) / 255.0f, ((color >> 8) & 0xff) / 255.0f, (color & 0xff) / 255.0f, 0.5f), 1, Glb.Def.SPR_BLEND_NORMAL);
		}
		else
		{
			// Every alpha_mode other than 0 draws at full alpha with additive blending.
			drawLine((float)x, (float)y, (float)x2, (float)y2, new Color(((color >> 16) & 0xff) / 255.0f, ((color >> 8) & 0xff) / 255.0f, (color & 0xff) / 255.0f, 1.0f), 1, Glb.Def.SPR_BLEND_ADD);
		}
	}

	private void drawRect(float x, float y, float w, float h)
	{
		// Position and size are doubled first, and the system offset is added afterwards, so the
		// offset itself is never doubled.
		if(draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		// The colour comes from req_col2 and not from a parameter.
		drawRect(x, y, w, h, req_col2);
	}

	private short get_s_data_buff(byte[] buff, int pos)
	{
		// Reads a little-endian 16-bit value: bytes 0x34,0x12 give 0x1234. The cast to short makes
		// 0xff,0xff read back as -1.
		return (short)((buff[pos] & 0xff) + (buff[pos + 1] << 8));
	}
	private void set_s_data_buff(int data, byte[] buff, int pos)
	{
		for (int a = 0; a < 2; ++a)
		{
			// Writes the low byte first and ignores any bits above 16.
			buff[pos + a] =(byte)((data >> (a * 8)) & 0xff);
		}
	}

	private int get_i_data_buff(byte[] buff, int pos)
	{
		// Little-endian 32-bit read. The top byte is shifted without masking into bit 31, so 0xff
		// there yields a negative int.
		return ((buff[pos + 0] & 0xff) + ((buff[pos + 1] & 0xff) << 8) + ((buff[pos + 2] & 0xff) << 16) + ((buff[pos + 3]) << 24));
	}

	private void set_i_data_buff(int data, byte[] buff, int pos)
	{
		for (int a = 0; a < 4; ++a)
		{
			buff[pos + a] = (byte)((data >> (a * 8)) & 0xff);
		}
	}

	private float toRadians(float f)
	{
		return (float)(f * Math.PI / 180);
	}

	private int j_abs(int num)
	{
		if(num < 0) {
			num *= (-1);
		}

		return num;
	}

	public void sjis_tbl_set()
	{
		int a;
		int chg_flg = 0;
		int sjis_len;
		// The "sjis" file holds hexadecimal tokens separated by tab, comma or newline. The tokens
		// alternate between a Shift-JIS code and a UTF-16 code unit.
		byte[] sjis_buff = sysFile.fread_buff("sjis", out sjis_len, true);
		StringBuilder str_data = new StringBuilder();

		int unicode_key = 0;
		char unicode_char = '\0';

		for (a = 0; a < sjis_len; ++a) {
			if(sjis_buff[a] == '\t' || sjis_buff[a] == ',' || sjis_buff[a] == '\n') {
				// Two separators in a row produce an empty token, which is skipped without
				// flipping the key/value toggle.
				if(str_data.Length > 0) {
					if(chg_flg == 0) {
						// The first token of a pair is the key. For example, "8140" followed by
						// "3000" adds key 0x8140 mapped to char 0x3000.
						unicode_key = Convert.ToInt32(str_data.ToString(), 16);
						chg_flg = 1;
					}
					else {
						unicode_char = (Char)Convert.ToInt32(str_data.ToString(), 16);

						uni.Add(unicode_key, unicode_char);

						chg_flg = 0;
					}

					str_data.Length = 0;
				}
			}
			else {
				str_data.Append((Char)sjis_buff[a]);
			}
		}

		// Handles a final token that has no trailing separator. That token is always stored as a
		// value for the last key that was read.
		if(str_data.Length > 0) {
			unicode_char = (Char)Convert.ToInt32(str_data.ToString(), 16);
			uni.Add(unicode_key, unicode_char);
		}
	}

	private string sjis_to_unicode(sbyte[] buff, int start, int length)
	{
		int a, key;
		byte ch1, ch2;
		StringBuilder unicode = new StringBuilder();

		for (a = 0; (a < length) && (start + a < buff.Length); ++a)
		{
			ch1 = (byte)buff[start + a];

			// Bytes below 0x80 and in 0xa0..0xdf are single-byte codes and are looked up directly.
			// Every other byte is a lead byte and is combined with the byte after it.
			if (ch1 < 0x80 || (0xa0 <= ch1 && ch1 < 0xe0))
			{	// 半角ｶﾅ文字?
				key = ch1;
			}
			else
			{
				ch2 = (byte)buff[start + a + 1];
				++a;
				// Example: lead byte 0x82 and trail byte 0xA0 form key 0x82A0. Codes that are
				// missing from uni are dropped without output, in both branches.
				key = (ch1 << 8) | ch2;	
				if(uni.ContainsKey(key)) {
					char unicode_key = (Char)uni[key];
					unicode.Append(unicode_key);
				}
				continue;
			}

			if (uni.ContainsKey(key)) {
				unicode.Append(uni[key]);
			}
		}

		return unicode.ToString();
	}

	//終了時のダイアログ表示
	private void draw_end_dialog(GameLib app)
	{
		int up;
		int i;
		int y, h;
		int sp = 0;
		// Flag 2 marks the first call. It closes the news window and preselects index 1, which is
		// the "no" choice because index 0 takes the "yes" branch below. It then falls into the
		// block below, which sets flag 3, so drawing starts on the next call.
		if(gameLibWork.game_end_flg == 2)
		{
			news_window_release();

			gameLibWork.end_idx = 1;
			icade_key_csr_init();
		}

		if (gameLibWork.game_end_flg >= 2) {
			app.sysTim++;
			// curTim cycles through 0, 1, 2, one step per call while the dialog is active.
			app.curTim = app.sysTim % 3;

		if (gameLibWork.game_end_flg > 2) {
				setFont(0, 24);
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);

				window_draw(app, 8, 205, 944, 230, 8, 5, 100);//x, y, wd, ht

				app.end_idx = (byte)icade_key_csr_get(app.end_idx);
				__setColor(app, 0xffffff);
				// In game phases 7, 5 and 6, confirming quits the application. In all other
				// phases, confirming returns to the title, and an extra notice about load time is
				// shown.
				if(app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
				{
					if (japan) drawStringCenter("ゲームを終了しますか？", 480, 227);
					else drawStringCenter("End game?", 480, 227);
				}
				else
				{
					if(japan) drawStringCenter("タイトルに戻りますか？", 480, 227);
					else drawStringCenter("Return to title?", 480, 227);
					__setColor(app, 0xff432e);
					drawStringCenter("ご利用端末や端末内環境によって、アプリの起動や中断からのゲーム再開時、", 480, 450);
					drawStringCenter("データの読み込みに多少時間がかかる場合があります。", 480, 478);
				}

				//はい　いいえ 表示
				for(i = 0; i < 2; ++i) {
					y = 0;
					h = 8;
					__setColor(app, 0xffffff);
					// The highlighted choice is drawn 4 units lower, with bit 14 set in the window
					// argument and yellow text. This happens only when sys_save[KEY_DIR_17] is
					// non-zero.
					if(i == app.end_idx && app.sys_save[KEY_DIR_17] != 0) {
						y = 4;
						h |= (1 << 14);
						__setColor(app, 0xffff00);
					}
					sys_key_req_num_tag(i, 1);
					//sel_btn_pos[]　はyes noのタップ可能な座標を決める　マゼンタの四角いやつ
					window_draw(app,
						8 + sel_btn_pos_tbl[0 , 0] + (1 - i) * sel_btn_pos_tbl[0 , 2],//x
						328,//y
						sel_btn_pos_tbl[0 , 1], 70, h, y, 100);
					// The horizontal position uses (1-i), so choice 0 is drawn one pitch to the
					// right of choice 1. Each choice's label, ask_str[1-i], follows the same
					// mapping.
					drawString_sub(app, ask_str[(1 - i)],
						8 + sel_btn_pos_tbl[0 , 0] + (1 - i) * sel_btn_pos_tbl[0 , 2] + sel_btn_pos_tbl[0 , 1] / 2, 352, 9);
					// Registers the button as touch/key area 14+i, with the same rectangle that
					// was just drawn.
					sys_key_req(14 + i,
						8 + sel_btn_pos_tbl[0 , 0] + (1 - i) * sel_btn_pos_tbl[0 , 2],
						328, 
						sel_btn_pos_tbl[0, 1], 70, 1, 2);
				}

				// Input is handled only while the dialog is open. Flag 5 means "yes" was already
				// chosen, and the exit effect runs instead.
				if(app.game_end_flg != 5) {
					if ((app.joyTrg & 0xC000L) != 0) {
						up = get_sc_key_idx(app.joyTrg & 0xC000L);

						if (app.end_idx != up) {
							app.end_idx = (byte)up;
							icade_key_csr_set(app.end_idx);
							// With touch_mode 0, a press that moves the cursor only moves it and
							// plays a sound; sp then blocks the confirm step below. In other touch
							// modes sp stays 0, so one tap both selects and confirms.
							if(touch_mode == 0) {
								snd_req_sub(app, KEY_DIR_8, 1);
								sp = 1;
							}
						}
						if(app.end_idx == up && sp == 0) {	 // タッチはするけど移動はさせない
							snd_req_sub(app, KEY_DIR_9, 1);
							if(up == 0) {
								// Before leaving a battle, any AGP that was reserved for it is
								// added back to kakin_hensu and saved, so it is not lost.
								if(app.battle_flg && app.btl_shouhi_agp_num != 0) {
									sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
									data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
									kakin_point_update(app);
									app.btl_shouhi_agp_num = 0;
								}

								if(app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6) {
									Application.Quit();
								}
								else {
									efe_set(app, 14, 5, 0, 0, 0);	// はい
									app.game_end_flg = 5;
								}
							}
							else {
								// Flag 4 ends the dialog. In phase 7 the key work and cursor are
								// reset to selNum.
								app.game_end_flg = 4;
								if(app.gamPha == 7)
								{
									sys_key_work_init();
									check_dem_key_csr_pos_set(app.selNum, -1);
								}
							}
						}
					}
				}
				else {
					disp_efe_ctrl(app);
					// Bit 0x80 of efe_draw_flg marks the end of the effect. After that the screen
					// is cleared, the menu is reset if it is open, and the game moves to phase 5.
					if((app.efe_draw_flg & 0x80) != 0) {
						__setColor(app, 0);
						_fillRect(0, 0, 960, 640);

						if(app.mnuFlg != 0) {
							menu_work_init();
						}
						app.gamPha = 5;
						app.game_end_flg = 4;
						app.efe_draw_flg = 0;
					}
					else {
						efe_draw(app);
					}
				}
			} 
			else {
				gameLibWork.game_end_flg = 3;
			}
		}
		return ;
    }

	private void set_draw_pofs(float _pofs)
	{
		draw_pofs = _pofs;
	}

	public void init_start_draw()
	{
		__setColor(gameLibWork, 0);
		_fillRect(0, 0, 960, 640);

		clip_enable_flg = false;
		// The image is stretched to 1136x768 and placed at (-88,-64). This centres it over the
		// 960x640 area, with (1136-960)/2 = 88 and (768-640)/2 = 64 of overhang on each side.
		// Clipping is off so the overhang is drawn.
		SprReqSubF(shared_data.sys_tex_font[14], -88, -64, -1, -1, -1, -1, 
		0, 0, 1136.0f/Iget_image_width(shared_data.sys_tex_font[14]), 768.0f/Iget_image_height(shared_data.sys_tex_font[14]), 
		0, -1, 0, 100, 100);
		clip_enable_flg = true;
	}
	public void init_start_end()
	{
		deleteTexture2(shared_data.sys_tex_font[14]);
		// -1 marks the font texture slot as empty after the texture is deleted.
		shared_data.sys_tex_font[14] = -1;

		GSYS.res_unload_req_flg = 1;
	}

	public void play_movie(string fname)
	{
        Glb.Wk.mv_req_flg = 1;
		
		// A non-zero mv_nexus_flg selects Fill scaling, which stretches the movie to the screen,
		// instead of AspectFill.
		if (Glb.Wk.mv_nexus_flg == 0)
		{
			Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
			Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		}
		else
		{
			Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);	// Nexus7のみ動画が若干ズレている為、拡縮する
			Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);	// Nexus7のみ動画が若干ズレている為、拡縮する
		}
	}

	public void screen_capture()
	{
		Texture2D scr_tex = new Texture2D(camera.pixelWidth, camera.pixelHeight, TextureFormat.ARGB32, false);
		// ReadPixels copies from the render target that is currently active. Apply uploads the
		// pixels so the texture can be drawn from slot 197.
		scr_tex.ReadPixels(new Rect(0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0);
		scr_tex.Apply();

		tex_tbl[197] = scr_tex;
	}

	public void capture_draw_start()
	{
		// Sets up a full-viewport orthographic camera centred on the pixel area, so one world unit
		// equals one device pixel while capturing.
		gcam.GetComponent<Camera>().rect = new Rect(0f, 0.0f, 1f, 1f);
		gcam.GetComponent<Camera>().orthographicSize = (float)camera.pixelHeight / 2;
		gcam.GetComponent<Camera>().transform.position = new Vector3((float)camera.pixelWidth / 2, (float)camera.pixelHeight / 2, 5000);
		setClip2(0, 0, camera.pixelWidth, camera.pixelHeight);
	}

	public void capture_draw_end()
	{
		float tmp_x, tmp_y, tmp_w, tmp_h;
		int clip_num;

		// Pending draw requests are flushed before the camera is switched back, so they render
		// with the capture setup.
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer]);

		tmp_w = screen_width * view_scale;
		tmp_h = screen_height * view_scale;

		// Centres the game area in the device viewport. For example, a 1136x640 device showing
		// 960x640 at scale 1 gives tmp_x 88 and a viewport starting at 88/1136.
		tmp_x = (camera.pixelWidth - tmp_w) / 2;
		tmp_y = (camera.pixelHeight - tmp_h) / 2;

		gcam.GetComponent<Camera>().rect = new Rect(tmp_x / camera.pixelWidth, tmp_y / camera.pixelHeight, tmp_w / camera.pixelWidth, tmp_h / camera.pixelHeight);
		gcam.GetComponent<Camera>().orthographicSize = (float)(screen_height / 2);
		gcam.GetComponent<Camera>().transform.position = new Vector3((float)(screen_width / 2), (float)(screen_height / 2), 5000);
		clip_num = 0;
		setClip(clip_num, 0, screen_width, screen_height);
	}

	public void screen_capture_delete()
	{
		tex_tbl[197] = null;
	}

	//クラック&LBCチェック用
	private int crack_chk()
	{
		// The plugin is reset before the check and ended after it, and the same bracket wraps the
		// web-page and inquiry calls below.
		Binding.priritec_plugin_reset();
		int crack_flg = Binding.crack_chk();
		Binding.priritec_plugin_end();
		return crack_flg;
	}

	private int xplay_chk()
	{
		int xplay_flg = Binding.xplay_chk();
		return xplay_flg;
	}

	private int xplay_key_chk()
	{
		int key_flg = Binding.xplay_key_chk();
		return key_flg;
	}

	private bool network_act_chk(int mode)
	{
		// Only mode 0 queries the network again. Any other mode returns the last cached result.
		if (mode == 0) {
			network_act = Binding.netWorkCheck();
		}
		return network_act;
	}

	private int jump_web_page2(string url, string err_url)
	{
		Binding.priritec_plugin_reset();
		int chk_flg = Binding.jump_web_page2(url, err_url);
		Binding.priritec_plugin_end();
		return chk_flg;
	}

	private void otoiawase_req()
	{
		Binding.priritec_plugin_reset();
		Binding.otoiawase_req("YOUR_APP_ID");
		Binding.priritec_plugin_end();
	}

	private void news_window_init()
	{
		news_flg = 0;
	}
	private void news_window_ctrl()
	{
		// news_flg keeps the window from being requested twice. The window is anchored 4 pixels
		// right of view_x and 100 pixels above the bottom of the camera's pixel height.
		if (news_flg == 0)
		{
			int mx = (int)(view_x + 4);
			int my = (int)camera.pixelHeight - 100;
			news_flg = 1;
			Binding.priritec_plugin_reset();
			Binding.news_req(mx, my);
		}
	}

	private void news_window_release()
	{
		// Releases the window and ends the plugin session only if news_window_ctrl opened it. The
		// second release variant differs only in the Binding call it makes.
		if (news_flg != 0)
		{
			Binding.news_release();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}
	private void news_window_release2()
	{
		if (news_flg != 0)
		{
			Binding.news_release2();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}

	private int web_view_ctrl(GameLib app)
	{
		int ret = 0;
		// Phase 0 does nothing. Phase 1 opens the web view, or switches to the error phase 3 when
		// there is no network. Phase 2 runs the open view. The method returns 1 only on the call
		// that closes the view.
		switch (web_view_ctrl_pha)
		{
			case 1:
				if (network_act_chk(0)) {
					GSYS.webViewReq(web_view_url, web_view_ml, web_view_mt, web_view_mr, web_view_md);
					web_view_ctrl_pha = 2;
				}
				else {
					web_view_ctrl_pha = 3;
				}
				break;
			case 2:
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					GSYS.webViewExit();
					ret = 1;
					web_view_ctrl_pha = 0;
				}
				else if (Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.UpArrow)) {
					GSYS.webViewPageUp();
				}
				else if (Input.GetKeyDown(KeyCode.PageDown) || Input.GetKeyDown(KeyCode.DownArrow)) {
					GSYS.webViewPageDown();
				}
				break;
			case 3:
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					GSYS.webViewExit();
					ret = 1;
					web_view_ctrl_pha = 0;
				}
				break;
        }
		return ret;
	}

	private void web_view_ctrl_draw(GameLib app)
	{
		int x, y, w, h, px;
		px = 10;
		w = web_view_window_w + px * 2;
		h = web_view_window_h + px * 2;
		x = web_view_window_x - px;
		y = web_view_window_y - px;
		// Draws a translucent black frame (alpha 0x99) 10 units wider than the web view on every
		// side. In error phase 3 it also fills the inner area white and prints the network error
		// message.
		fillRectRGB(x, y, w, h, unchecked((int)0x99000000), 0x0, 1);
		switch(web_view_ctrl_pha) {
			case 3:
				px = 12;
				w = web_view_window_w;
				h = web_view_window_h;
				x = web_view_window_x;
				y = web_view_window_y;
				__setColor(app, 0xffffff);
				fillRect(x, y, w, h);
				__setColor(app, 0x000000);
				drawStringCenter("通信できませんでした。通信状況をご確認ください。", 480, y + h / 2 - px);
				break;
		}
	}
	private void web_view_req(string url, int mx, int my, int mw, int mh)
	{
		int x, y, screen_w, screen_h, remain_w, remain_h;
		float tmp_w, tmp_h, pos_left, pos_top;
		float tmp_scale = view_scale;
		float tmp_view_w = (float)Glb.Wk.main_camear.pixelWidth;
		float tmp_view_h = (float)Glb.Wk.main_camear.pixelHeight;

		screen_w = (int)screen_width;
		screen_h = (int)screen_height;

		// Converts the game-space rectangle into margins in device pixels. Example: a 1136x640
		// camera, 960x640 screen, scale 1, no offsets and mx=100, my=50, mw=400, mh=300 give
		// pos_left 88 and margins left 188, top 50, right 548, bottom 290.
		tmp_w = (float)System.Math.Round(screen_w * tmp_scale);
		tmp_h = (float)System.Math.Round(screen_h * tmp_scale);
		pos_left = (tmp_view_w - tmp_w) / 2;
		if (pos_left < 0) {
			pos_left = 0;
		}
		pos_top = (tmp_view_h - tmp_h) / 2;
		if (pos_top < 0) {
			pos_top = 0;
		}
		tmp_w = (float)System.Math.Round(mx * tmp_scale);
		tmp_h = (float)System.Math.Round((my + screen_ofy) * tmp_scale);
		x = (int)(tmp_w + pos_left);
		y = (int)(tmp_h + pos_top);

		tmp_w = (float)System.Math.Round((mx + mw) * tmp_scale);
		tmp_h = (float)System.Math.Round((my + mh + screen_ofy) * tmp_scale);
		remain_w = (int)(tmp_view_w - (tmp_w + pos_left));
		remain_h = (int)(tmp_view_h - (tmp_h + pos_top));

		// The frame position stored for drawing subtracts screen_ofx from x but keeps my as it is,
		// while the margins above add screen_ofy.
		web_view_window_x = mx + -screen_ofx;
		web_view_window_y = my;
		web_view_window_w = mw;
		web_view_window_h = mh;
		web_view_url = url;
		web_view_ml = x;
		web_view_mt = y;
		web_view_mr = remain_w;
		web_view_md = remain_h;
		// Phase 1 makes the next web_view_ctrl call check the network and open the view.
		web_view_ctrl_pha = 1;
	}

	private void web_view_exit()
	{
		GSYS.webViewExit();
	}

	private void web_view_pageUp()
	{
		GSYS.webViewPageUp();
	}

	private void web_view_pageDown()
	{
		GSYS.webViewPageDown();
	}

	// analytics item記録処理 Start
	private void analytics_item_init()
	{
		// Clears every accumulator slot. The count of slots in use goes back to 0.
		for (int a = 0; a < KEY_SENSOR_INIT; ++a) {
			analytics_item_req_idx[a] = -1;
			analytics_item_req_val[a] = 0;
		}
		analytics_item_cnt = 0;
	}

	private int analytics_item_send_idx_tbl_idx_get(int num, int base_cnt)
	{
		int a, idx = -1;

		// Scans rows until column 0 of analytics_item_send_idx_tbl is -1 or kakin_item_para runs
		// out. A row matches on item number (column 2), base count (column 3) and an enabled flag
		// of 1.
		for (a = 0; (analytics_item_send_idx_tbl[a][0] != -1) && (a < kakin_item_para.GetLength(0)); ++a) {
			if ((kakin_item_para[a, 2] == num) && (kakin_item_para[a, 3] == base_cnt) && (analytics_item_send_idx_tbl[a][1] == 1)) {
				idx = a;
				break;
			}
		}

		return idx;
	}

	private void analytics_item_req(int num, int cnt, int base_cnt)
	{
		int a;
		int tbl_idx = analytics_item_send_idx_tbl_idx_get(num, base_cnt);
		if (tbl_idx != -1) {
			int idx = analytics_item_send_idx_tbl[tbl_idx][0];
			// chg_cnt is the base count of the matched row, used below to turn raw amounts into
			// packs.
			int chg_cnt = kakin_item_para[tbl_idx, 3];
			if (idx != -1) {
				tbl_idx = -1;
				for (a = 0; a < analytics_item_cnt; ++a) {
					if (analytics_item_req_idx[a] == idx) {
						tbl_idx = a;
						break;
					}
				}
				// Events that are not yet batched get the next free slot. If all KEY_SENSOR_INIT
				// slots are taken, the amount is discarded.
				if (tbl_idx == -1) {
					tbl_idx = analytics_item_cnt;
					if (tbl_idx < KEY_SENSOR_INIT)
					{
						analytics_item_req_idx[tbl_idx] = idx;
						analytics_item_req_val[tbl_idx] = 0;
						++analytics_item_cnt;
					}
				}

				if (tbl_idx < KEY_SENSOR_INIT) {
					if (chg_cnt > 1) {
						// Integer division: cnt 25 with a base count of 10 records 2, and any
						// remainder is dropped.
						cnt /= chg_cnt;
					}
					analytics_item_req_val[tbl_idx] += cnt;
				}
			}
		}
	}

	private void analytics_item_send(GameLib app)
	{
		for (int a = 0; a < analytics_item_cnt; ++a) {
			int idx = analytics_item_req_idx[a];
			int val = analytics_item_req_val[a];
			// Each batched event is sent once with its summed value, and the batch is then
			// cleared.
			analytics_send_idx(app, idx, val);
		}
		analytics_item_init();
	}
	// analytics item記録処理 End

	// analytics きりばん記録処理 Start
	private void analytics_check_point(GameLib app, int idx)		// データ収集タイミング
	{
		int step = idx;
		switch (step)
		{
			// Only step 0 is handled. It sends one difficulty event (sys_save[KEY_DIR_14] values
			// 2, 3, 0, or anything else), one AGP-consume event and one check_station event.
			case 0:	// きりばんスタート or セーブ
				// 難易度
				if (app.sys_save[KEY_DIR_14] == 2) {			// スペシャル
					analytics_send_idx(app, KEY_DIR_21, 1);
				}
				else if (app.sys_save[KEY_DIR_14] == 3) {		// エキスパート
					analytics_send_idx(app, KEY_DIR_22, 1);
				}
				else if (app.sys_save[KEY_DIR_14] == 0) {		// ベテラン
					analytics_send_idx(app, KEY_DIR_23, 1);
				}
				else {											// ニュービー
					analytics_send_idx(app, KEY_DIR_24, 1);
				}
				// AGP
				if (app.sys_save[KEY_DIR_8] == 0) {				// AGP consume ON
					analytics_send_idx(app, KEY_DIR_26, 1);
				}
				else {											// AGP consume OFF
					analytics_send_idx(app, KEY_DIR_25, 1);
				}
				// check_station
				if (app.sys_save[88] == 0) {					// check_station ON
					analytics_send_idx(app, KEY_DIR_27, 1);
				}
				else {											// check_station OFF
					analytics_send_idx(app, KEY_DIR_28, 1);
				}
				break;
		}
	}

	private int get_story_quest_num(GameLib app)
	{
		int a, idx;
		int ret = 0;

		// Returns the 1-based position of the top non-companion quest in quest_narabi_tbl[0]. It
		// returns 0 when there is no such quest or the quest is not listed.
		set_quest_list(app, 0);		// クエスト一覧取得
		idx = get_top_quest_no(app);		// 仲間クエスト以外の先頭位置取得
		if (idx >= 0) {
			// メインクエスト or 隠し君主クエスト
			int id = app.have_item_list[idx];
			ret = 0;
			for (a = 0; a < quest_narabi_tbl[0].Length; ++a) {
				if (quest_narabi_tbl[0][a] == id) {
					ret = a + 1;
					break;
				}
			}
		}

		return ret;
	}

	// analytics きりばん記録処理 End

	// analytics レベルアップ記録処理 Start
	private void analytics_gameLV_change(GameLib app, int lv, int num, int mode)
	{
		int idx;
		int[][] analytics_item_tbl = new int[][] {
			new int[] {KEY_DIR_29, -1, KEY_DIR_30, -1},									// メインクエスト以外
			new int[] {KEY_DIR_31, -1, KEY_DIR_MENU, -1},									// 隠し君主クエスト以外
		};

		idx = -1;
		// Rows are indexed by mode and columns by lv. Example: mode 0, lv 2 sends KEY_DIR_30.
		// Out-of-range arguments and -1 entries send nothing.
		if (mode >= 0 && mode < analytics_item_tbl.Length && lv >= 0 && lv < analytics_item_tbl[mode].Length) {
			idx = analytics_item_tbl[mode][lv];	
		}

		if (idx >= 0 && idx < KEY_SENSOR_INIT) {
			analytics_send_idx(app, idx, 1);
		}
	}
	// analytics レベルアップ記録処理 End

	// analytics オプション状況変化記録処理　Start
	private void analytics_option_change_chk_init()
	{
		for(int a = 0; a < opt_chg_chk_tbl.Length; ++a) {
			// Allocates a two-value snapshot for each option row, matching the two watched
			// sys_save slots in columns 0 and 1.
			analytics_option_mem[a] = new sbyte[2];
		}
	}
	private void analytics_option_change_chk_start(GameLib app)
	{
		// Takes a snapshot of the watched sys_save values up to the sentinel row whose column 0 is
		// -1. A column holding -1 is not watched.
		for(int a = 0; opt_chg_chk_tbl[a][0] != -1; ++a) {
			for (int b = 0; b < 2; ++b) {
				int _sr = opt_chg_chk_tbl[a][b];
				if (_sr != -1) {
					analytics_option_mem[a][b] = app.sys_save[_sr];
				}
			}
		}
	}
	private void analytics_option_change_chk_exec(GameLib app)
	{
		for(int a = 0; opt_chg_chk_tbl[a][0] != -1; ++a) {
			int b, c, d;
			bool chg_flg = false;
			// Column 2 selects the trigger: 1 counts only a change to non-zero, 2 counts only a
			// change to zero, and any other value counts every change. Column 3 is the event to
			// send.
			c = opt_chg_chk_tbl[a][2];
			for (b = 0; b < 2; ++b) {
				d = opt_chg_chk_tbl[a][b];
				if (d != -1 && analytics_option_mem[a][b] != app.sys_save[d])
				{
					switch (c)
					{
						case 1:	// ONの場合だけ
							if (app.sys_save[d] != 0) {
								chg_flg = true;
							}
							break;
						case 2:	// OFFの場合だけ
							if (app.sys_save[d] == 0) {
								chg_flg = true;
							}
							break;
						default:
							chg_flg = true;
							break;
					}
				}
			}
			// Sends at most one event per row, even when both watched values changed.
			if (chg_flg) {
				d = opt_chg_chk_tbl[a][3];
				analytics_send_idx(app, d, 1);
			}
		}
	}
	// analytics オプション状況変化記録処理　End

	private void analytics_init()
	{
		analytics_option_change_chk_init();
	}

	private void analytics_on()
	{
		Binding.analytics_create();
	}

	private void analytics_off()
	{
		Binding.analytics_destroy();
	}

	private void analytics_setting(GameLib app)
	{
		// Creates the analytics binding when sys_save[KEY_DIR_SHARP] is non-zero and destroys it
		// otherwise.
		if (app.sys_save[KEY_DIR_SHARP] != 0) {
			analytics_on();
		}
		else {
			analytics_off();
		}
	}

	/* Analytics送信 */
	private void analytics_send_idx(GameLib app, int idx, long value)
	{
		// analytics_send_str[idx] holds category, action and label. An idx outside
		// 0..KEY_SENSOR_INIT-1 sends nothing.
		if (idx >= 0 && idx < KEY_SENSOR_INIT) {
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], analytics_send_str[idx][2], value);
		}
	}
	private void analytics_send_idx(GameLib app, int idx, string label, long value)
	{
		if (idx >= 0 && idx < KEY_SENSOR_INIT) {
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], label, value);
		}
	}
	private void analytics_send_idx_label_num(GameLib app, int idx, long value, int num)
	{
		if (idx >= 0 && idx < KEY_SENSOR_INIT) {
			// The stored label is a format string, and num fills its {0} placeholder.
			string label = String.Format(analytics_send_str[idx][2], num);
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], label, value);
		}
	}

	private void analytics_send(GameLib app, string category, string action, string label, long value)
	{
		// Checks the same setting that analytics_setting uses, so events are dropped while
		// analytics is switched off.
		if (app.sys_save[KEY_DIR_SHARP] != 0) {
			Binding.analytics_send(category, action, label, value);
		}
	}

	private void game_center_ctrl_init(GameLib app)
	{
		game_center_access = 0;
		game_center_chk_timer = 0;
		gc_authenticateLocalPlayer_result = 0;
		code_trophy_num = 0;

		// If the save load returns 0 or less, the first 8 entries of both progress arrays are
		// zeroed.
		if(game_center_data_load() <= 0) {			// セーブファイルロード
			for (int a = 0; a < 8; ++a)
			{
				game_center_save[a] = 0;
				game_center_save_trans[a] = 0;
			}
		}

		// The back copies hold the state that is being synchronised. The flow below updates them
		// and copies them back only after every trophy has been reported.
		Buffer.BlockCopy(game_center_save, 0, game_center_save_back, 0, game_center_save.Length);
		Buffer.BlockCopy(game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);

		gc_signin_chk_flg = 0;
	}

	// Game Center 連携処理
	// return 1:処理中	return 0:非ゲームセンター連携処理（通常遷移）
	private const int GAME_CENTER_WAIT_COUNT = 2;		// Game Center 連携チェック回数
	private int game_center_ctrl(GameLib app)
	{
		int cont;
		do
		{
			cont = 0;
			// State machine, one step per call. 1 to 2 checks availability, 3 waits for sign-in, 4
			// and 11/12 report trophies, 8/10/9 show the board, 6/7 handle errors, and 5 finishes.
			// A result of -1 is treated as still waiting.
			if (game_center_access != 0)
			{
				// not_flip_cnt is set to 2 on every call while the flow is active.
				app.not_flip_cnt = 2;

				switch (game_center_access)
				{
					case 1:		// Game Centerランキング or トロフィー表示初期化
						game_center_access = 2;
						return 1;
					case 2:		// Game Centerランキング or トロフィー表示可能かチェック
						game_center_chk_timer = 0;
						game_center_access = 3;
						bool isAvailable = gc_isGameCenterAvailable();
						if (!isAvailable)
						{
							game_center_access = 6;
						}
						else
						{
							gc_authenticateLocalPlayer_result = 1;
						}
						return 1;
					case 3:		// リーダーボード表示可能かをチェック
						game_center_chk_timer++;
						// Waits while the result is -1, but for no more than
						// GAME_CENTER_WAIT_COUNT calls. After that, any result other than -1 or 0
						// counts as signed in.
						if (game_center_chk_timer < GAME_CENTER_WAIT_COUNT && gc_authenticateLocalPlayer_result == -1)
						{
							return 1;
						}
						if (gc_authenticateLocalPlayer_result != -1 && gc_authenticateLocalPlayer_result != 0)
						{
							game_center_access = 4;
						}
						else
						{
							game_center_access = 6;
						}
						return 1;
					case 4:		// trophy達成状況送信初期化
						Buffer.BlockCopy(game_center_save, 0, game_center_save_back, 0, game_center_save.Length);		// 同期中の値を残す
						Buffer.BlockCopy(game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);		// 送信位置を残す
						loop_trophy = 0;
						idx_trophy = 0;
						game_center_access = 11;
						return 1;
					case 11:	// trophy達成状況送信
						// When there is nothing to send for this index, the result is set to 1 so
						// that state 12 moves straight on to the next index.
						string tid = trophy_id_chk_trans(game_center_save_back, game_center_save_back_trans, loop_trophy, idx_trophy, 2);
						if (tid != null)
						{
							string query = tid;
							if (query != null)
							{
								gc_reportAchievement(100.0f, query);
							}
							else
							{
								game_center_access = 6;
							}
						}
						else
						{
							gc_authenticateLocalPlayer_result = 1;
						}

						game_center_access = 12;
						goto case 12;
					case 12:	// trophy達成状況チェック
						if (gc_authenticateLocalPlayer_result == -1) return 1;
						// On success, cont loops back to state 11 within the same call for the
						// next index. After KEY_DIR_16 indices, the back copies are committed and
						// saved.
						if (gc_authenticateLocalPlayer_result == 1)
						{
							cont = 1;
							game_center_access = 11;
							++idx_trophy;
							if (idx_trophy >= KEY_DIR_16)
							{
								Buffer.BlockCopy(game_center_save_back, 0, game_center_save, 0, game_center_save.Length);		// 同期中の値を残す
								Buffer.BlockCopy(game_center_save_back_trans, 0, game_center_save_trans, 0, game_center_save_trans.Length);		// 送信位置を残す
								game_center_data_save();										// 送信完了したので、セーブ情報を書込む
								game_center_access = 8;
								gc_authenticateLocalPlayer_result = 1;
							}
						}
						else
						{
							// On a failed report the break leaves cont at 0, so this call returns
							// 0, and state 6 is handled on the next call. The live progress arrays
							// keep their values from before the sync.
							game_center_access = 6;
						}
						break;
					case 8:		// リーダーボード表示可能かをチェック
						if (gc_authenticateLocalPlayer_result == -1) return 1;
						game_center_access = 10;
						return 1;
					case 10:	// リーダーボード表示
						game_center_access = 9;
						goto case 9;
					case 9:		// リーダーボード表示
						if (gc_authenticateLocalPlayer_result == 1)
						{
							// Mode 1 shows the leaderboard and mode 2 shows the trophy board. Any
							// other mode shows nothing and ends the flow.
							if (game_center_access_mode == 1)
							{
								gc_showLeaderboard();
							}
							else if(game_center_access_mode == 2)
							{
								gc_showTrophyboard();
							}

							game_center_access = 5;
						}
						else
						{
							game_center_access = 6;
						}
						return 1;
					case 6:		// エラー表示
						game_center_access = 7;
						return 1;
					case 7:		// エラー表示チェック
						{
							game_center_access = 5;
						}
						return 1;
					case 5:		// Game Centerランキング or トロフィー表示終了
						game_center_access = 0;
						return 1;
				}
			}

		} while (cont == 1);
		return 0;
	}

	private bool gc_isGameCenterAvailable()
	{
		return GSYS.gpg_stat_chk();
	}

	private void gc_resign_in_chk(GameLib app)
	{
		bool isAvailable;

		// Runs once until gc_signin_chk_flg is cleared. It starts a sign-in only when the service
		// reports that it is unavailable.
		if (gc_signin_chk_flg == 0)
		{
			gc_signin_chk_flg = 1;
			isAvailable = gc_isGameCenterAvailable();
			if (!isAvailable)
			{
				gc_SignIn();
			}
		}
	}

	private void gc_SignIn()
	{
        GSYS.gpg_sign_in();
	}

	private void gc_SignOut()
	{
        GSYS.gpg_sign_out();
	}

	private void gc_reportScore(long score, string category)
	{
	}
}
