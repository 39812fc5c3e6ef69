/*
 * Low-level helpers for the partial gameSystem class: a seeded random generator, byte/short buffer
 * packing, retried save-file reads and writes, texture slot loading and freeing, sprite and
 * primitive drawing, bundle path lookup and padded number/string formatting. Most drawing helpers
 * first double coordinates when draw_pos_bai_flg or draw_cut_bai_flg is set, then add
 * shared_data.sys_2d_ofs_x/y, then pass a tint Color and blend flag to drawImage. Image slots live
 * in shared_data.all_img, where -1 means empty, and img_load_type records which delete call each
 * slot needs. Pattern loaders fill app.all_idx and app.all_ptn so that draw_ptn_sub2 can later
 * turn a pattern number into a texture handle and cut rectangle.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System;
using Slb;

public partial class gameSystem
{
    /// <summary>
    /// Stores the four state words of generator idx; an idx past the end of srnd_x is ignored. Call
    /// this before srnd_i so that the stream starts from known values.
    /// </summary>
    private void set_seed(GameLib app, int idx, long seed_x, long seed_y, long seed_z, long seed_w)
    {
        if (idx >= app.srnd_x.Length) return;
        app.srnd_x[idx] = seed_x;
        app.srnd_y[idx] = seed_y;
        app.srnd_z[idx] = seed_z;
        app.srnd_w[idx] = seed_w;
    }
    /// <summary>
    /// Steps the four-word xorshift-style generator for stream idx and returns srnd_w % max; for
    /// example max 6 gives 0..5, and max 0 throws DivideByZeroException. An idx out of range
    /// returns 0 and leaves every state unchanged.
    /// </summary>
    private int srnd_i(GameLib app, int idx, long max)
    {
        if (idx >= app.srnd_x.Length) return 0;
        // The masks keep each shifted value within 32 bits, because the state is held in 64-bit
        // longs.
        long t = app.srnd_x[idx] ^ ((app.srnd_x[idx] << 11) & 0xffffffff);
        app.srnd_x[idx] = app.srnd_y[idx];
        app.srnd_y[idx] = app.srnd_z[idx];
        app.srnd_z[idx] = app.srnd_w[idx];
        app.srnd_w[idx] = (app.srnd_w[idx] ^ ((app.srnd_w[idx] >> KEY_DIR_5) & 0x1fff) ^ (t ^ ((t >> 8) & 0xffffff)));
        // Stream 1 writes its state into sys_save at offsets 110, 114, 118 and 122, four bytes
        // each, on every draw, so that its sequence is stored with the save buffer.
        if (idx == 1)
        {
            bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xffffffff), 4);
            bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xffffffff), 4);
            bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xffffffff), 4);
            bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xffffffff), 4);
        }
        return (int)(app.srnd_w[idx] % max);
    }
    /// <summary>
    /// Stops whatever plays on the BGM channel and sets bgm_no to -1, so later code sees that no
    /// track is playing.
    /// </summary>
    private void bgm_stop(GameLib app)
    {
        SndDrv.se_stop(AudioTable.CH_BGM);
        shared_data.bgm_no = -1;
    }
    private int get_str_width(string str)
    {
        return str_getWidth(str);
    }
    /// <summary>
    /// Forwards to the single-argument get_sqrt; app is not read.
    /// </summary>
    private int get_sqrt(GameLib app, long r)
    {
        return get_sqrt(r);
    }
    /// <summary>
    /// Copies size bytes from sbuf[sofs..] into dbuf[dofs..], one byte at a time.
    /// </summary>
    private void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size)
    {
        int i;
        int d = dofs;
        for (i = sofs; i < sofs + size; i++)
            dbuf[d++] = sbuf[i];
    }
    /// <summary>
    /// Splits each short into two bytes with the low byte first, so size counts shorts and bbuf
    /// receives 2*size bytes; for example 0x1234 is written as 0x34, 0x12.
    /// </summary>
    private void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size)
    {
        int i;
        int b = bofs;
        for (i = sofs; i < sofs + size; i++)
        {
            bbuf[b++] = (sbyte)(sbuf[i] & 0x00ff);
            bbuf[b++] = (sbyte)((sbuf[i] >> 8) & 0x00ff);
        }
    }
    /// <summary>
    /// Reverse of data_move_short2byte: it reads two bytes per short, and C# left-to-right
    /// evaluation makes the first b++ the low byte. The &amp; 0xff turns each signed byte into
    /// 0..255 before it is combined with the second byte scaled by SYS_KEY_BUTTON_ON.
    /// </summary>
    private void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size)
    {
        int i;
        int b = bofs;
        for (i = sofs; i < sofs + size; i++)
            sbuf[i] = (short)((bbuf[b++] & 0xff) + (bbuf[b++] & 0xff) * SYS_KEY_BUTTON_ON);
    }
	/// <summary>
	/// Writes the first len bytes of data to mem_path + name, replacing any existing file, and
	/// tries up to five times; it returns len on success or -1 after five failed attempts.
	/// </summary>
	public int setRecordName(GameLib app, string name, sbyte[] data, int len)
    {
        byte[] data_s = new byte[len];
        string savename;
        // BlockCopy moves raw bytes, so sbyte values such as -1 reach the file as 0xFF.
        System.Buffer.BlockCopy(data, 0, data_s, 0, len);
        savename = name;
        FileStream fs = null;
        int i;
        for (i = 0; i < 5; ++i)
        {
            int bad = 0;
            try
            {
                fs = new FileStream(mem_path + savename, FileMode.Create, FileAccess.Write);
                fs.Write(data_s, 0, len);
            }
            catch (System.Exception)
            {
                bad = 1;
            }
            finally
            {
                // A failure in Close or Dispose also marks the attempt bad, so that attempt is
                // retried even if Write succeeded.
                try
                {
                    // WinPhoneでここのCloseが引っかるので、try-Catchしました
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                }
                catch (System.Exception)
                {
                    bad = 1;
                }
            }
            if (bad == 0) break;
        }
        // i only reaches 5 when no attempt cleared bad.
        if (i >= 5) return -1;

        return len;
    }

	/// <summary>
	/// Reads the whole file mem_path + name, trying up to five times, then copies at most len bytes
	/// into data and returns that count, or -1 if no attempt succeeded. A file shorter than len
	/// shortens the result; for example a 40-byte file read with len 100 returns 40.
	/// </summary>
	public int getRecordName(GameLib app, string name, sbyte[] data, int len)
    {
        byte[] data_s = null;
        int offset, read_count, i, file_len;
        string savename = name;
        FileStream fs = null;
        for (i = 0; i < 5; ++i)
        {
            int bad = 0;
            try
            {
                fs = new FileStream(mem_path + savename, FileMode.Open, FileAccess.Read);
                file_len = (int)fs.Length;
                if (data_s != null)
                    data_s = null;
                data_s = new byte[file_len];
                offset = 0;
                // Read may return fewer bytes than asked, so this loop advances offset until the
                // whole file length has been taken.
                while (file_len > 0)
                {
                    read_count = fs.Read(data_s, offset, file_len);
                    offset += read_count;
                    file_len -= read_count;
                }
                // Leaving the try by break still runs the finally block, so the stream is closed
                // on success too.
                break;
            }
            catch (System.Exception)
            {
                bad = 1;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
            if (bad == 0) break;
        }
        if (i >= 5) return -1;
        // data_s is non-null here, because reaching this line means an attempt completed its read.
        if (len > data_s.Length)
            len = data_s.Length;

        System.Buffer.BlockCopy(data_s, 0, data, 0, len);

        return len;
    }

    /// <summary>
    /// Same retried write as setRecordName, but the file name comes from the slot number: num 3
    /// writes mem_path + "savedata3".
    /// </summary>
    private int setRecord(GameLib app, int num, sbyte[] data, int len)
    {
        FileStream fs = null;
        byte[] data_s = new byte[len];
        string savename = string.Format("savedata{0}", num);
        System.Buffer.BlockCopy(data, 0, data_s, 0, len);
        int i;
        for (i = 0; i < 5; ++i)
        {
            int bad = 0;
            try
            {
                fs = new FileStream(mem_path + savename, FileMode.Create, FileAccess.Write);
                fs.Write(data_s, 0, len);
            }
            catch (System.Exception)
            {
                bad = 1;
            }
            finally
            {
                try
                {
                    // WinPhoneでここのCloseが引っかるので、try-Catchしました
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                }
                catch (System.Exception)
                {
                    bad = 1;
                }
            }
            if (bad == 0) break;
        }
        if (i >= 5) return -1;
        return len;
    }
    /// <summary>
    /// Same retried read as getRecordName for file "savedata" + num under mem_path; it returns the
    /// bytes copied, clamped to len, or -1.
    /// </summary>
    private int getRecord(GameLib app, int num, sbyte[] data, int len)
    {
        FileStream fs = null;
        byte[] data_s = null;
        int file_len, offset, read_count, i;
        string savename = string.Format("savedata{0}", num);
        for (i = 0; i < 5; ++i)
        {
            int bad = 0;
            try
            {
                fs = new FileStream(mem_path + savename, FileMode.Open, FileAccess.Read);
                file_len = (int)fs.Length;
                if (data_s != null)
                    data_s = null;
                data_s = new byte[file_len];
                offset = 0;
                while (file_len > 0)
                {
                    read_count = fs.Read(data_s, offset, file_len);
                    offset += read_count;
                    file_len -= read_count;
                }
                break;
            }
            catch (System.Exception)
            {
                bad = 1;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
            if (bad == 0) break;
        }
        if (i >= 5) return -1;
        if (len > data_s.Length)
            len = data_s.Length;

        System.Buffer.BlockCopy(data_s, 0, data, 0, len);

        return len;
    }

    /// <summary>
    /// Always returns 0 and does not touch buff.
    /// </summary>
    private int java_get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs)
    {
        return 0;
    }

    /// <summary>
    /// Draws a cut of width/height szx/szy from (wx, wy) of texture handle tex_idx at (x, y),
    /// unscaled, untinted and unrotated. Position and cut are doubled independently by the two
    /// flags; mode nonzero also adds the 2D offset plus offwidth/offheight.
    /// </summary>
    private void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
    {
        // WVGA対応
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        if (draw_cut_bai_flg != 0)
        {
            wx *= 2;
            wy *= 2;
            szx *= 2;
            szy *= 2;
        }

        if (mode != 0)
        {
            x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
            y += shared_data.sys_2d_ofs_y + shared_data.offheight;
        }

        // The scaling above runs before this check, but as locals only, so an empty handle just
        // skips the draw.
        if (tex_idx == -1) return;
        Color col = new Color(1.0F, 1.0F, 1.0F, 1.0F);
        drawImage(tex_idx, x, y, wx, wy, szx, szy, 1.0F, 1.0F, 0.0F, 0, 0, col, col, col, col, 0, 0);	// 画像描画
    }
    /// <summary>
    /// Unlike the sprite helpers, this doubles the size as well as the position under
    /// draw_pos_bai_flg, and it does not read draw_cut_bai_flg.
    /// </summary>
    void _drawRect(int x, int y, int sx, int sy)
    {
        // WVGA対応
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
            sx *= 2;
            sy *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;

        drawRect(x, y, sx, sy);
    }
    /// <summary>
    /// Releases the texture in slot num through the delete call that matches how it was loaded
    /// (type 1, set by the png loader, uses deleteTexture2) and marks the slot empty. An already
    /// empty slot returns at once and keeps its load type. Setting GSYS.res_unload_req_flg flags
    /// resources for unloading.
    /// </summary>
    void Iimage_free(int num)
    {
        if (shared_data.all_img[num] == -1) return;
        if (img_load_type[num] == 1)
        {
            deleteTexture2(shared_data.all_img[num]);
        }
        else
        {
            deleteTexture(shared_data.all_img[num]);
        }
        shared_data.all_img[num] = -1;
        img_load_type[num] = 0;
        GSYS.res_unload_req_flg = 1;
    }

    private void spr_req_font_set(int no)
    {
    }
    /// <summary>
    /// Stores the value in the pofs field.
    /// </summary>
    private void set_tex_pofs(float _pofs)
    {
        pofs = _pofs;
    }
    private void tex_req_start(int num)
    {
    }

    private void tex_req_end()
    {
    }
    private void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int pat_cnt, int cen_flg)
    {
    }

    /// <summary>
    /// Loads the first size bytes of buf as a texture into slot imgIdx, after freeing what the slot
    /// held, and returns the new handle, which makeTexture may make -1.
    /// </summary>
    private int java_image_set(sbyte[] buf, int imgIdx, int size)
    {
        byte[] data;

        Iimage_free(imgIdx);
        data = new byte[size];
        System.Buffer.BlockCopy(buf, 0, data, 0, size);
        // img_load_type is not set here, so while it stays 0 this slot is later freed through
        // deleteTexture rather than deleteTexture2.
        shared_data.all_img[imgIdx] = makeTexture(imgIdx, data, 1);
        return shared_data.all_img[imgIdx];
    }

    /// <summary>
    /// Takes a texture handle, not a slot index; -1 gives width 0 instead of querying the texture.
    /// </summary>
    private int Iget_image_width(int no)
    {
        if (no == -1) return 0;
        return tex_getWidth(no);
    }
    private int Iget_image_height(int no)
    {
        if (no == -1) return 0;
        return tex_getHeight(no);
    }

    /// <summary>
    /// Draws cut (cutx, cuty, sizex, sizey) of texture handle no at (x, y) with percent zoom, where
    /// 100 becomes 1.0F and 50 becomes 0.5F, a white tint and no rotation. cutx == -1 selects the
    /// whole texture.
    /// </summary>
    private void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg)
    {
        // WVGA対応
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;

        // The position is scaled and offset before this check, but only as locals, so an empty
        // handle just skips the draw.
        if (no == -1) return;
        if (cutx == -1)
        {
            cutx = 0;
            cuty = 0;
            sizex = tex_getWidth(no);
            sizey = tex_getHeight(no);
        }
        // WVGA対応
        if (draw_cut_bai_flg != 0)
        {
            cutx *= 2;
            cuty *= 2;
            sizex *= 2;
            sizey *= 2;
            cenx *= 2;
            ceny *= 2;
        }
        Color col = new Color(1.0F, 1.0F, 1.0F, 1.0F);
        drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0F, zoomy / 100.0F, 0.0F, 0, 0, col, col, col, col, 0, shared_data.sprite_hanten_flg);
    }

    /// <summary>
    /// Tinted, rotatable form of SprReq. rgb_alpha darkens all three channels by the same percent,
    /// alpha sets opacity, and turn is passed as the angle with the pivot at the centre of the cut.
    /// For example alpha 50, rgb_alpha 100 and flg 0 give Color(1, 1, 1, 0.5) with normal blending.
    /// </summary>
    private void SprReqSub(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
    {
        // WVGA対応
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;

        if (no == -1) return;
        if (cutx == -1)
        {
            cutx = 0;
            cuty = 0;
            sizex = tex_getWidth(no);
            sizey = tex_getHeight(no);
        }
        // WVGA対応
        if (draw_cut_bai_flg != 0)
        {
            cutx *= 2;
            cuty *= 2;
            sizex *= 2;
            sizey *= 2;
            cenx *= 2;
            ceny *= 2;
        }
        float ca = 1.0F, c2;
        float cr = 1.0F, cg = 1.0F, cb = 1.0F;
        Color col;
        if (rgb_alpha != 100)
        {
            float ra = (float)rgb_alpha / 100.0F;
            cr = ra;
            cg = ra;
            cb = ra;
        }
        if (alpha != 100)
        {
            ca = (float)alpha / 100.0F;
        }
        // Only two flg values survive: 4096 becomes blend flag KEY_DIR_2, and 8192 forces a 0.3
        // grey tint over any rgb_alpha. Any other value, including 8192, is passed to drawImage as
        // 0.
        if (flg == 4096)
        {
            flg = gameSystem.KEY_DIR_2; // 加算ブレンデイング
        }
        else if (flg == 8192)
        {
            c2 = 0.3F;
            cr = c2;
            cg = c2;
            cb = c2;
        }
        else
        {
            flg = 0;
        }
        // Blue and red are swapped against Unity's Color(r, g, b, a) order, which has no effect
        // here because the three channels always hold equal values.
        col = new Color(cb, cg, cr, ca);
        // The pivot uses sizex / 2 and sizey / 2 after any doubling, so it stays at the centre of
        // the drawn cut.
        drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0F, zoomy / 100.0F, (float)turn, sizex / 2, sizey / 2, col, col, col, col, flg, shared_data.sprite_hanten_flg);

    }

    /// <summary>
    /// Same as SprReqSub except that zoomx and zoomy are used as direct scale factors (1.0F is
    /// normal size), not percents.
    /// </summary>
    private void SprReqSubF(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
    {
        // WVGA対応
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;

        if (no == -1) return;
        if (cutx == -1)
        {
            cutx = 0;
            cuty = 0;
            sizex = tex_getWidth(no);
            sizey = tex_getHeight(no);
        }
        // WVGA対応
        if (draw_cut_bai_flg != 0)
        {
            cutx *= 2;
            cuty *= 2;
            sizex *= 2;
            sizey *= 2;
            cenx *= 2;
            ceny *= 2;
        }
        float ca = 1.0F, c2;
        float cr = 1.0F, cg = 1.0F, cb = 1.0F;
        Color col;
        if (rgb_alpha != 100)
        {
            float ra = (float)rgb_alpha / 100.0F;
            cr = ra;
            cg = ra;
            cb = ra;
        }
        if (alpha != 100)
        {
            ca = (float)alpha / 100.0F;
        }
        if (flg == 4096)
        {
            flg = gameSystem.KEY_DIR_2; // 加算ブレンデイング
        }
        else if (flg == 8192)
        {
            c2 = 0.3F;
            cr = c2;
            cg = c2;
            cb = c2;
        }
        else
        {
            flg = 0;
        }
        col = new Color(cb, cg, cr, ca);
        drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, (float)turn, sizex / 2, sizey / 2, col, col, col, col, flg, shared_data.sprite_hanten_flg);

    }
    /// <summary>
    /// Tints with a packed colour: blue from bits 0-7, green from bits 8-15, red from rgb shifted
    /// right by KEY_DIR_2; for example rgb 0x80FF gives green 128/255 ≈ 0.50 and blue 1.0. Only flg
    /// 4096 is mapped to a blend mode; there is no grey 8192 case here.
    /// </summary>
    private void SprReqSubRGB(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb)
    {
        // WVGA対応
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;

        if (no == -1) return;
        if (cutx == -1)
        {
            cutx = 0;
            cuty = 0;
            sizex = tex_getWidth(no);
            sizey = tex_getHeight(no);
        }
        // WVGA対応
        if (draw_cut_bai_flg != 0)
        {
            cutx *= 2;
            cuty *= 2;
            sizex *= 2;
            sizey *= 2;
            cenx *= 2;
            ceny *= 2;
        }
        Color col;
        float ca = 1.0F;
        float cr = (float)((rgb >> gameSystem.KEY_DIR_2) & 255) / 255.0F;
        float cg = (float)((rgb >> 8) & 255) / 255.0F;
        float cb = (float)(rgb & 255) / 255.0F;
        if (alpha != 100)
        {
            ca = (float)alpha / 100.0F;
        }
        if (flg == 4096)
        {
            flg = gameSystem.KEY_DIR_2; // 加算ブレンデイング
        }
        else
        {
            flg = 0;
        }
        // Channels here are in true r, g, b order, unlike the equal-channel helpers.
        col = new Color(cr, cg, cb, ca);
        drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, (float)turn, sizex / 2, sizey / 2, col, col, col, col, flg, shared_data.sprite_hanten_flg);

    }
    /// <summary>
    /// Draws like SprReqSub but with two tints: col goes to the first two corner colours of
    /// drawImage and col2 to the last two, giving a gradient between them. alpha2 is always
    /// converted, so alpha2 0 makes that side fully transparent; with flg 8192 both sides become
    /// 0.3 grey while keeping their own alphas.
    /// </summary>
    private void SprReqSubGrad(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int alpha2, int rgb_alpha, int rgb_alpha2)
    {
        // WVGA対応
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;

        if (no == -1) return;
        if (cutx == -1)
        {
            cutx = 0;
            cuty = 0;
            sizex = tex_getWidth(no);
            sizey = tex_getHeight(no);
        }
        // WVGA対応
        if (draw_cut_bai_flg != 0)
        {
            cutx *= 2;
            cuty *= 2;
            sizex *= 2;
            sizey *= 2;
            cenx *= 2;
            ceny *= 2;
        }
        float ca = 1.0F, cd = 1.0F;
        float c2;
        float cr = 1.0F, cg = 1.0F, cb = 1.0F;
        float cr2 = 1.0F, cg2 = 1.0F, cb2 = 1.0F;
        Color col; Color col2;
        if (rgb_alpha != 100)
        {
            float ra = (float)rgb_alpha / 100.0F;
            cr = ra;
            cg = ra;
            cb = ra;
        }
        if (rgb_alpha2 != 100)
        {
            float ra2 = (float)rgb_alpha2 / 100.0F;
            cr2 = ra2;
            cg2 = ra2;
            cb2 = ra2;
        }
        cd = (float)alpha2 / 100.0F;
        if (alpha != 100)
        {
            ca = (float)alpha / 100.0F;
        }
        if (flg == 4096)
        {
            flg = gameSystem.KEY_DIR_2; // 加算ブレンデイング
        }
        else if (flg == 8192)
        {
            c2 = 0.3F;
            cr = c2;
            cg = c2;
            cb = c2;
            cr2 = c2;
            cg2 = c2;
            cb2 = c2;
        }
        else
        {
            flg = 0;
        }
        col = new Color(cb, cg, cr, ca);
        col2 = new Color(cb2, cg2, cr2, cd);
        drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0F, zoomy / 100.0F, (float)turn, sizex / 2, sizey / 2, col, col, col2, col2, flg, shared_data.sprite_hanten_flg);

    }

    /// <summary>
    /// Unlike the SprReq helpers, num is a slot index that is looked up in shared_data.all_img.
    /// Rotation comes from the low two bits of gameLibWork.trans_mode (1, 2, 3 give 90, 180, 270
    /// degrees) about the centre of the already doubled cut, and chr_draw_scale_half_flg halves the
    /// scale.
    /// </summary>
    private void IdrawImageNumCut(int num, int x, int y, int px, int py, int sx, int sy)
    {
        int rot;
        int rot_sx, rot_sy;
        Color col;
        float sc = 1.0F;

        // WVGA対応
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        // WVGA対応
        if (draw_cut_bai_flg != 0)
        {
            px *= 2;
            py *= 2;
            sx *= 2;
            sy *= 2;
        }

        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        rot_sx = rot_sy = 0;
        rot = gameLibWork.trans_mode & 3;
        if (rot != 0)
        {
            rot *= 90;
            rot_sx = sx / 2;
            rot_sy = sy / 2;
        }

        // The empty-slot check follows the coordinate work, which only touches locals.
        if (shared_data.all_img[num] == -1) return;
        col = new Color(1.0F, 1.0F, 1.0F, 1.0F);
        if (chr_draw_scale_half_flg != 0)
        {
            sc = 0.5F;
        }
        drawImage(shared_data.all_img[num], x, y, px, py, sx, sy, sc, sc, (float)rot, rot_sx, rot_sy, col, col, col, col, 0, shared_data.sprite_hanten_flg);
    }

    /// <summary>
    /// Loads image data file into slot imgIdx, optionally overwrites part of it with palette bytes,
    /// makes the texture, then registers the pattern table. When pal differs from KEY_ALL_WORK_IDX,
    /// palette file "set_" + (9999 + pal) is read (pal 1 gives "set_10000") and its bytes are
    /// copied into the image data starting at index KEY_DIR_27. Every exception is caught and
    /// ignored, so a failure part-way can leave the slot or the tables partly filled.
    /// </summary>
    private void java_image_ptn_set_file(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
    {
        int i, cnt, idx, n, len;
        int cen_cnt = shared_data.cut_cen_idx;
        try
        {
            Iimage_free(imgIdx);
            byte[] im_data = sysFile.fread_buff(file, out len, japan);
            if (len <= 0) return;	// 画像なし
            if (pal != KEY_ALL_WORK_IDX)
            {
                string pf = string.Format("set_{0:D3}", 9999 + pal);
                byte[] pal_data = sysFile.fread_buff(pf, out len, japan);
                if (len > 0)
                {
                    for (i = 0; i < len; i++)
                    {
                        im_data[KEY_DIR_27 + i] = pal_data[i];
                    }
                }
            }
            shared_data.all_img[imgIdx] = makeTexture(imgIdx, im_data, 1);
            if (shared_data.all_img[imgIdx] == -1) return;	// 画像の取得に失敗
            // A null table, ptnIdx -1 or ptnIdx 1471 or more keeps the texture but registers no
            // patterns.
            if (ptnTbl == null || ptnIdx == -1 || ptnIdx >= 1471) return;
            idx = ptnIdx;
            n = ptnIdx * 4;
            cnt = ptnTbl.Length;
            // With cen_flg each pattern takes six entries: the first four go to all_ptn, the last
            // two are halved into efe_tex_center from shared_data.cut_cen_idx on; without it each
            // takes four. For example cen_flg 1, 12 entries and ptnIdx 10 set all_idx[10] and
            // all_idx[11] to imgIdx, fill all_ptn[40..47] from entries 0-3 and 6-9, and store
            // entries 4, 5, 10 and 11 halved.
            for (i = 0; i < cnt; i++)
            {
                if (cen_flg != 0)
                {
                    if ((i % 6) == 0)
                    {
                        app.all_idx[idx++] = (sbyte)imgIdx;
                    }
                    if ((i % 6) < 4)
                    {
                        app.all_ptn[n++] = ptnTbl[i];
                    }
                    else
                    {
                        // cen_cnt is a local copy, so shared_data.cut_cen_idx itself is not
                        // advanced by this loader.
                        shared_data.efe_tex_center[cen_cnt++] = (short)(ptnTbl[i] / 2);
                    }
                }
                else
                {
                    if ((i % 4) == 0)
                    {
                        app.all_idx[idx++] = (sbyte)imgIdx;
                    }
                    app.all_ptn[n++] = ptnTbl[i];
                }
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// PNG form of java_image_ptn_set_file with the same pattern registration; there is no palette
    /// step. When japan is false, a file name starting with "set" first tries "e" + file and falls
    /// back to the plain name if that texture fails.
    /// </summary>
    private void java_image_ptn_set_file_png(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
    {
        int i, cnt, idx, n;
        int cen_cnt = shared_data.cut_cen_idx;
        try
        {
            Iimage_free(imgIdx);
            if (!japan)
            {
                if (file.IndexOf("set") == 0)
                {
                    shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, "e" + file, 1);
                    if (shared_data.all_img[imgIdx] == -1)
                    {
                        shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
                    }
                }
                else
                {
                    shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
                }
            }
            else
            {
                shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
            }
            // Type 1 is set even if loading failed, so that Iimage_free later frees this slot with
            // deleteTexture2.
            img_load_type[imgIdx] = 1;
            if (shared_data.all_img[imgIdx] == -1) return;	// 画像の取得に失敗
            if (ptnTbl == null || ptnIdx == -1 || ptnIdx >= 1471) return;
            idx = ptnIdx;
            n = ptnIdx * 4;
            cnt = ptnTbl.Length;
            for (i = 0; i < cnt; i++)
            {
                if (cen_flg != 0)
                {
                    if ((i % 6) == 0)
                    {
                        app.all_idx[idx++] = (sbyte)imgIdx;
                    }
                    if ((i % 6) < 4)
                    {
                        app.all_ptn[n++] = ptnTbl[i];
                    }
                    else
                    {
                        shared_data.efe_tex_center[cen_cnt++] = (short)(ptnTbl[i] / 2);
                    }
                }
                else
                {
                    if ((i % 4) == 0)
                    {
                        app.all_idx[idx++] = (sbyte)imgIdx;
                    }
                    app.all_ptn[n++] = ptnTbl[i];
                }
            }
        }
        catch (System.Exception)
        {
        }
    }
    /// <summary>
    /// Maps a data file name to the bundle that holds it: row p of data_in_bundle_tbl gives "data"
    /// + (p + 1) as two digits + ".bin" under sdcard_path when storage_mode is 1, else under
    /// mem_path; for example a match in row 2 gives "data03.bin". The first match in table order
    /// wins, and null means no bundle lists the name.
    /// </summary>
    public string get_data_bundle_name(string fname)
    {
        string save_path;
        string bundle_name;
        int p, p2;

        if (storage_mode == 1)
        {
            save_path = sdcard_path;
        }
        else
        {
            save_path = mem_path;
        }

        for (p = 0; p < data_in_bundle_tbl.Length; p++)
        {
            for (p2 = 0; p2 < data_in_bundle_tbl[p].Length; p2++)
            {
                if (data_in_bundle_tbl[p][p2] == fname) // 完全一致
                {
                    bundle_name = string.Format("{0}{1}{2:D2}.bin", save_path, "data", (p + 1));
                    return bundle_name;
                }
                // An entry starting with '@' matches any name that contains the rest of the entry,
                // but names containing "png" can only match exactly.
                if (data_in_bundle_tbl[p][p2][0] == '@') // 名前のみ
                {
                    if (fname.IndexOf("png") >= 0) continue;
                    if (fname.IndexOf(data_in_bundle_tbl[p][p2].Substring(1)) >= 0)
                    {
                        bundle_name = string.Format("{0}{1}{2:D2}.bin", save_path, "data", (p + 1));
                        return bundle_name;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The BGM bundle is always "data00.bin" under the storage path that storage_mode selects.
    /// </summary>
    public string get_bgm_bundle_name()
    {
        string save_path;
        string bundle_name;
        bundle_name = string.Format("{0}{1:D2}.bin", "data", 0);
        if (storage_mode == 1)
        {
            save_path = sdcard_path;
        }
        else
        {
            save_path = mem_path;
        }
        bundle_name = save_path + bundle_name;
        return bundle_name;
    }

    /// <summary>
    /// Voice bundle path: "data08.bin" under the same storage-mode path choice.
    /// </summary>
    public string get_bvoice_bundle_name()
    {
        string save_path;
        string bundle_name;
        bundle_name = string.Format("{0}{1:D2}.bin", "data", 8);
        if (storage_mode == 1)
        {
            save_path = sdcard_path;
        }
        else
        {
            save_path = mem_path;
        }
        bundle_name = save_path + bundle_name;
        return bundle_name;
    }

    private void vib_set()
    {
        // Sets gameLibWork.vib_cnt to 1.
        gameLibWork.vib_cnt = 1;
    }
    private bool drawAtPointMapBuff_Write_id_init()
    {
        return true;
    }
    private void drawAtPointMapBuff_Write_id_end()
    {
    }
    private void SprReqSort(int st, int ed)
    {
    }
    private void SprReqTrans(int st, int ed, int mode)
    {
    }
    /// <summary>
    /// Pads str with spaces to keta characters: below 10 the spaces go in front (right-aligned),
    /// and 10 or more takes keta % 10 with spaces added after. For example "ab" with 5 gives "
    /// ab", and with 15 gives "ab   ". Strings already that long are returned unchanged.
    /// </summary>
    private string StrKeta(GameLib app, string str, int keta)
    {
        int i;
        int reverse_flg = 0;
        if (keta >= 10)
        {
            reverse_flg = 1;
            keta %= 10;
        }
        for (i = str.Length; i < keta; i++)
        {
            if (reverse_flg != 0) str += " ";
            else str = " " + str;
        }
        return str;
    }

    /// <summary>
    /// Formats num to a width of keta, with keta of 10 or more taking keta % 10 and the other
    /// branch. Without that flag, num_keta_tbl[keta] is added to num and the first character of the
    /// result is dropped; a negative number spends one digit of the width on the '-' that replaces
    /// that first character.
    /// </summary>
    private string NumKeta(GameLib app, int num, int keta)
    {
        int reverse_flg = 0;
        if (keta >= 10)
        {
            reverse_flg = 1;
            keta %= 10;
        }
        String str;
        if (reverse_flg == 0)
        {
            if (num < 0)
            {
                num *= -1;
                keta--;
                str = string.Empty + (num + num_keta_tbl[keta]);
                str = "-" + str.Substring(1);
            }
            else
            {
                str = string.Empty + (num + num_keta_tbl[keta]);
                if (keta != 0)
                    str = str.Substring(1);
            }
        }
        else
        {
            // This branch prefixes the nums string and keeps the text from index 9 - keta onward;
            // a negative number keeps one character fewer.
            if (num < 0) keta--;
            str = nums + num;
            str = str.Substring(9 - keta);
        }
        return str;
    }

    private void key_make(GameLib app)
    {
    }

    /// <summary>
    /// Scales and offsets the position like the sprite helpers, then calls the three-argument
    /// drawString.
    /// </summary>
    private void drawString(string str, int x, int y, int pri, int buff_mode)
    {
        // WVGA対応
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        drawString(str, x, y);
    }

    /// <summary>
    /// Loads font/system texture idx from texture_tbl, or from e_texture_tbl when japan is false,
    /// into texture slot 77 + idx (idx 3 uses slot 80), and stores the handle in sys_tex_font[idx].
    /// Only idx 14 gets "1" appended to its name, and app_image_load never reaches that index.
    /// </summary>
    public void image_set_tbl(int idx)
    {
        string p;
        if (japan)
        {
            p = texture_tbl[idx];
        }
        else
        {
            p = e_texture_tbl[idx];
        }
        if (idx == 14)
        {
            p = p + "1";
        }
        shared_data.sys_tex_font[idx] = makeTexture_png(77 + idx, p, 1);
    }

    /// <summary>
    /// Loads sys_tex_font entries 0 to 13 through image_set_tbl.
    /// </summary>
    void app_image_load()
    {
        int i;
        for (i = 0; i < 14; i++)
        {
            image_set_tbl(i);
        }
    }
    /// <summary>
    /// Frees the same 14 entries with deleteTexture2, matching their PNG loading, and marks each
    /// one -1 so that stale handles are not drawn.
    /// </summary>
    void app_image_delate(GameLib app)
    {
        int i;
        for (i = 0; i < 14; i++)
        {
            deleteTexture2(shared_data.sys_tex_font[i]);
            shared_data.sys_tex_font[i] = -1;
            GSYS.res_unload_req_flg = 1;
        }
    }
    /// <summary>
    /// Uses the first tex_tbl index from 77 up to 196 whose entry is null, loads texture_tbl[idx]
    /// (e_texture_tbl[idx] when japan is false) there, and returns the handle, or -1 if all 120
    /// entries are in use.
    /// </summary>
    int FontReq(int idx)
    {
        int i;
        int tex = -1;
        for (i = 77; i < 197; i++)
        {
            if (tex_tbl[i] == null) break;
        }
        if (i < 197)
        {
            if (japan)
            {
                tex = makeTexture(i, texture_tbl[idx], 1);
            }
            else
            {
                tex = makeTexture(i, e_texture_tbl[idx], 1);
            }
        }
        return tex;
    }
    /// <summary>
    /// Releases a handle from FontReq through deleteTexture and, unlike Iimage_free, does not set
    /// the unload flag.
    /// </summary>
    void FontFree(int no)
    {
        deleteTexture(no);
    }

    /// <summary>
    /// Draws pattern img_idx through draw_ptn_sub2, using size as a percent zoom on both axes.
    /// alpha_flg 1 sets opacity to KEY_DIR_ANA_ALL percent, and alpha_flg 2 passes flg 4096, which
    /// SprReqSub maps to its blend mode.
    /// </summary>
    private void drawTex3D_old(GameLib _p_app, int img_idx, int x, int y, int z, int alpha_flg, int size, int ang, int hanten, int pri)
    {
        int ptn = img_idx * 4;
        int idx = _p_app.all_idx[img_idx];
        int a = 100;
        int flg = 0;
        if (alpha_flg == 1)
        {
            a = gameSystem.KEY_DIR_ANA_ALL;
        }
        if (alpha_flg == 2)
        {
            flg = 4096;
        }
        // sprite_hanten_flg is shared state read by every sprite helper, so it is set only for
        // this draw and then cleared to 0, whatever value it held before.
        if (hanten != 0)
        {
            shared_data.sprite_hanten_flg = 1;
        }
        draw_ptn_sub2(_p_app, img_idx, x, y, size, size, flg, a, 100, 0, 0, 0, 0, ang, pri);
        if (hanten != 0)
        {
            shared_data.sprite_hanten_flg = 0;
        }
    }

    /// <summary>
    /// Turns pattern number ptn into a draw: all_idx[ptn] gives the image slot, all_img gives the
    /// handle, and all_ptn[ptn*4 .. ptn*4+3] give cutx, cuty, width and height, each shifted by
    /// ofx, ofy, ofw, ofh. For example ptn 5 reads all_ptn[20..23]. Zoom stays in percent for
    /// SprReqSub.
    /// </summary>
    private void draw_ptn_sub2(GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
    {
        int a, cutx, cuty, sizex, sizey;
        int idx = _p_app.all_idx[ptn];
        if (shared_data.all_img[idx] == -1) return;
        a = ptn * 4;
        // プリミティブ作った時にデータはWVGAサイズで作り直したので WVGA判定は不要
        int bai = 1;
        cutx = _p_app.all_ptn[a + 0] + ofx;
        cuty = _p_app.all_ptn[a + 1] + ofy;
        sizex = _p_app.all_ptn[a + 2] + ofw;
        sizey = _p_app.all_ptn[a + 3] + ofh;
        SprReqSub(shared_data.all_img[idx], x, y, cutx, cuty, sizex, sizey, 0, 0, zoomx * bai, zoomy * bai, deg, pri, flg, alpha, rgb_alpha);
    }
    /// <summary>
    /// Float-zoom form of draw_ptn_sub2; the zoom goes to SprReqSubF as a direct scale factor, so
    /// 1.0F is normal size, not 100.
    /// </summary>
    private void draw_ptn_sub2f(GameLib _p_app, int ptn, int x, int y, float zoomx, float zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
    {
        int a, cutx, cuty, sizex, sizey;
        int idx = _p_app.all_idx[ptn];
        if (shared_data.all_img[idx] == -1) return;
        a = ptn * 4;
        // プリミティブ作った時にデータはWVGAサイズで作り直したので WVGA判定は不要
        int bai = 1;
        cutx = _p_app.all_ptn[a + 0] + ofx;
        cuty = _p_app.all_ptn[a + 1] + ofy;
        sizex = _p_app.all_ptn[a + 2] + ofw;
        sizey = _p_app.all_ptn[a + 3] + ofh;
        SprReqSubF(shared_data.all_img[idx], x, y, cutx, cuty, sizex, sizey, 0, 0, zoomx, zoomy, deg, pri, flg, alpha, rgb_alpha);
    }

    /// <summary>
    /// Fills a rotated rectangle, picking the drawing flag from shared_data.alpha_mode: 0 gives
    /// flag 1, 1 gives flag 2, and any other mode gives flag 3.
    /// </summary>
    private void fillRectHalfAng(int x, int y, int z, int wh, int ht, int color, int ang)
    {
        if (shared_data.alpha_mode == 0)
        {
            fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
        }
        else if (shared_data.alpha_mode == 1)
        {
            fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
        }
        else
        {
            // 輝度減算は、普通に四角を使う.
            fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
        }
    }

    /// <summary>
    /// Draws a rectangle outline with flag 1, whatever the alpha mode.
    /// </summary>
    private void drawRectHalf(int x, int y, int z, int w, int h, int color, int ang)
    {
        drawRectPolyAng(x, y, z, w, h, color, 1, ang);
    }
    /// <summary>
    /// Builds the four corners in order (x,y), (x+w,y), (x+w,y+h), (x,y+h), rotates each about the
    /// centre when ang is nonzero, and joins them with four lines, the last closing back to the
    /// first.
    /// </summary>
    private void drawRectPolyAng(int x, int y, int z, int w, int h, int color, int flg, int ang)
    {
        int[] pos = new int[8];
        pos[0] = x;
        pos[1] = y;
        pos[2] = x + w; pos[3] = y;
        pos[4] = x + w; pos[5] = y + h;
        pos[6] = x; pos[7] = y + h;
        // ang is first brought into 0..359, so -90 becomes 270 and 450 becomes 90. The centre uses
        // w >> 1, so an odd width 5 pivots 2 pixels in. e_pos is a field used as scratch space for
        // spr_rotate2, one corner at a time.
        if (ang != 0)
        {
            while (ang >= 360) ang -= 360;
            while (ang < 0) ang += 360;
            e_pos[0] = pos[0];
            e_pos[1] = pos[1];
            spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
            pos[0] = e_pos[0];
            pos[1] = e_pos[1];

            e_pos[0] = pos[2];
            e_pos[1] = pos[3];
            spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
            pos[2] = e_pos[0];
            pos[3] = e_pos[1];

            e_pos[0] = pos[4];
            e_pos[1] = pos[5];
            spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
            pos[4] = e_pos[0];
            pos[5] = e_pos[1];

            e_pos[0] = pos[6];
            e_pos[1] = pos[7];
            spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
            pos[6] = e_pos[0];
            pos[7] = e_pos[1];
        }
        drawLinePoly(pos[0], pos[1], pos[2], pos[3], z, color, flg);
        drawLinePoly(pos[2], pos[3], pos[4], pos[5], z, color, flg);
        drawLinePoly(pos[4], pos[5], pos[6], pos[7], z, color, flg);
        drawLinePoly(pos[6], pos[7], pos[0], pos[1], z, color, flg);
    }

    /// <summary>
    /// Fills a circle or arc with flag 1 when alpha_mode is 0 and flag 2 when it is 1; any other
    /// alpha_mode draws nothing.
    /// </summary>
    private void fillCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
    {
        if (shared_data.alpha_mode == 0)
        {
            fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        }
        else if (shared_data.alpha_mode == 1)
        {
            fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
        }
    }

    /// <summary>
    /// Turns a centre and radii into a bounding box whose arc width and height equal the box size;
    /// for example x 50 with rx 10 gives a box starting at 40, 20 wide.
    /// </summary>
    private void _fillCircle(int x, int y, int rx, int ry)
    {
        fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }
}
