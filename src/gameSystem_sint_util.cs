public partial class gameSystem
{ 
	/// <summary>
	/// Draws pattern ptn from the image that app.all_idx maps it to, choosing the path by that
	/// image's type. For type 1 it cuts the rectangle stored as four consecutive all_ptn entries at
	/// ptn*4. For type 2 it draws through drawTex3D_img. Any other type draws nothing.
	/// </summary>
	private void draw_ptn_trans(gameSystem.GameLib app, int ptn, int x, int y, int flg, int alpha)
	{
		if (app.img_type_tbl[(int)app.all_idx[ptn]] == 1)
		{
			int ofs = ptn * 4;
			IdrawImageNumCut((short)app.all_idx[ptn], x, y, (int)app.all_ptn[ofs], (int)app.all_ptn[ofs + 1], (int)app.all_ptn[ofs + 2], (int)app.all_ptn[ofs + 3]);
		}
		else if (app.img_type_tbl[(int)app.all_idx[ptn]] == 2)
		{
			// Only the single-bit values 1, 2, 4, 8, 16, 32 and 64 select transform modes 1 to 7.
			// Any other flg, including a mix of bits such as 3, gives mode 0.
			switch (flg)
			{
			case 1:
				app.trans_mode = 1;
				break;
			case 2:
				app.trans_mode = 2;
				break;
			case 4:
				app.trans_mode = 3;
				break;
			case 8:
				app.trans_mode = 4;
				break;
			case 16:
				app.trans_mode = 5;
				break;
			case 32:
				app.trans_mode = 6;
				break;
			case 64:
				app.trans_mode = 7;
				break;
			default:
				app.trans_mode = 0;
				break;
			}
			this.drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha, 100);
			// trans_mode is shared state on app that other draw calls read, so it is reset to 0 at
			// once and the transform does not leak into later draws.
			app.trans_mode = 0;
		}
	}
	/// <summary>
	/// Same as draw_ptn_trans, but the caller names the image instead of looking it up through
	/// all_idx. Type-2 images are drawn with alpha argument 0 and scale 100.
	/// </summary>
	private void draw_ptn_img(gameSystem.GameLib app, int ptn, int x, int y, int img)
	{
		if (app.img_type_tbl[img] == 1)
		{
			int ofs = ptn * 4;
			IdrawImageNumCut((short)img, x, y, (int)app.all_ptn[ofs], (int)app.all_ptn[ofs + 1], (int)app.all_ptn[ofs + 2], (int)app.all_ptn[ofs + 3]);
			return;
		}
		if (app.img_type_tbl[img] == 2)
		{
			this.drawTex3D_img(app, img, ptn, x, y, 0, 0, 100);
		}
	}
	/// <summary>
	/// Draws at a scale through SprReqSub for type-1 images. The rotation and mirror come from the
	/// current app.trans_mode. Modes 1, 2 and 3 rotate by 90, 180 and 270. Mode 4 only mirrors, and
	/// modes 5 to 7 mirror and also rotate by 90, 180 and 270.
	/// </summary>
	private void draw_ptn_img_scale(gameSystem.GameLib app, int ptn, int x, int y, int img, int scale, int flg)
	{
		if (app.img_type_tbl[img] == 1)
		{
			int ofs = ptn * 4;
			int turn = 0;
			switch (app.trans_mode)
			{
			case 5:
				this.shared_data.sprite_hanten_flg = 1;
				turn = 90;
				break;
			case 1:
				turn = 90;
				break;
			case 6:
				this.shared_data.sprite_hanten_flg = 1;
				turn = 180;
				break;
			case 2:
				turn = 180;
				break;
			case 7:
				this.shared_data.sprite_hanten_flg = 1;
				turn = 270;
				break;
			case 3:
				turn = 270;
				break;
			case 4:
				this.shared_data.sprite_hanten_flg = 1;
				break;
			}
			// flg 2 and flg 4 map to the sprite flag values 4096 and 8192. Every other flg passes
			// 0.
			int spr_flg = 0;
			if (flg == 2)
			{
				spr_flg = 4096;
			}
			else if (flg == 4)
			{
				spr_flg = 8192;
			}
			SprReqSub(this.shared_data.all_img[img], x, y, (int)app.all_ptn[ofs], (int)app.all_ptn[ofs + 1], (int)app.all_ptn[ofs + 2], (int)app.all_ptn[ofs + 3], 0, 0, scale, scale, turn, -1, spr_flg, 100, 100);
			// sprite_hanten_flg is shared and set above only for this one request, so it is
			// cleared again after the call.
			this.shared_data.sprite_hanten_flg = 0;
		}
		else if (app.img_type_tbl[img] == 2)
		{
			this.drawTex3D_img(app, img, ptn, x, y, 0, flg, scale);
		}
	}
	private void draw_kazu(gameSystem.GameLib app, long data, int zketa, int psX, int psY)
	{
		this.draw_kazu_img(app, data, zketa, psX, psY, 0, 0);
	}
	/// <summary>
	/// Draws the decimal digits of data from right to left, starting at psX and stepping left after
	/// each digit. Each digit picks the pattern ptn_top_tbl[col] + digit. zketa is a minimum digit
	/// count, so the number is zero-padded. For example, data 7 with zketa 3 draws 7, then 0, then
	/// 0. Because the loop is a do-while, data 0 with zketa 0 still draws one 0. Negative data is
	/// drawn as its absolute value.
	/// </summary>
	private void draw_kazu_img_sub(gameSystem.GameLib app, long data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size)
	{
		int alpha_flg = 0;
		int minus = 0;
		// Any request alpha other than 100 makes each digit draw with flag 5. Otherwise the flag
		// is 0.
		if (app.draw_req_alpha != 100)
		{
			alpha_flg = 5;
		}
		if (data < 0L)
		{
			minus = 1;
			data *= -1L;
		}
		do
		{
			int dig = (int)(data % 10L);
			data /= 10L;
			// With w_size 0, the scale and the step both come from the num_size_tbl row for
			// img_no. Otherwise the caller's scalex, scaley and the fixed pitch w_size are used.
			if (w_size == 0)
			{
				this.draw_ptn_sub(app, this.ptn_top_tbl[col] + dig, psX, psY, this.num_size_tbl[img_no, 0], this.num_size_tbl[img_no, 0], alpha_flg);
				psX -= this.num_size_tbl[img_no, 1];
			}
			else
			{
				this.draw_ptn_sub(app, this.ptn_top_tbl[col] + dig, psX, psY, scalex, scaley, 0);
				psX -= w_size;
			}
			if (zketa != 0)
			{
				zketa--;
			}
		}
		while (data != 0L || zketa != 0);
	}
	private void draw_kazu_img(gameSystem.GameLib app, long data, int zketa, int psX, int psY, int col, int img_no)
	{
		this.draw_kazu_img_sub(app, data, zketa, psX, psY, 100, 100, col, img_no, 0);
	}
	/// <summary>
	/// Text version of the digit drawer. Each digit moves left by the width of "1", and zketa
	/// zero-pads as in draw_kazu_img_sub. For negative input, "-" is drawn one step left of the
	/// leftmost digit.
	/// </summary>
	private void draw_kazu_str(gameSystem.GameLib app, int data, int zketa, int psX, int psY)
	{
		int minus = 0;
		if (data < 0)
		{
			minus = 1;
			data *= -1;
		}
		int str_width = this.get_str_width("1");
		do
		{
			int dig = data % 10;
			data /= 10;
			this._drawString(string.Empty + dig, psX, psY);
			psX -= str_width;
			if (zketa != 0)
			{
				zketa--;
			}
		}
		while (data != 0 || zketa != 0);
		if (minus != 0)
		{
			this._drawString("-", psX, psY);
		}
	}
	/// <summary>
	/// Adds up the width the digit loop in draw_kazu_str_sub will use for data, padded to zketa
	/// digits. It applies the same rule per digit: a fixed ofs when ofs is 0 or more, the width of
	/// "1" in mode 0, or else the width of that digit's num_str_large string. Callers pass data
	/// that is already non-negative.
	/// </summary>
	private int kazu_str_width_get(long data, int zketa, int mode, int ofs)
	{
		int width = 0;
		int one_w = this.get_str_width("1");
		do
		{
			int dig = (int)(data % 10L);
			data /= 10L;
			if (ofs >= 0)
			{
				width += ofs;
			}
			else if (mode == 0)
			{
				width += one_w;
			}
			else
			{
				width += this.get_str_width(this.num_str_large[dig]);
			}
			if (zketa != 0)
			{
				zketa--;
			}
		}
		while (data != 0L || zketa != 0);
		return width;
	}
	/// <summary>
	/// type bit 0 asks for the number to be centred on psX. mode 0 draws plain digits and any other
	/// mode draws num_str_large strings. The minus sign is minus_str[mode], so a negative value
	/// needs mode 0 or 1.
	/// </summary>
	private void draw_kazu_str_sub(gameSystem.GameLib app, long data, int zketa, int psX, int psY, int mode, int type, int ofs)
	{
		string[] minus_str = new string[]
		{
			"-",
			"－"
		};
		int minus = 0;
		int one_w = this.get_str_width("1");
		if (data < 0L)
		{
			minus = 1;
			data *= -1L;
		}
		if ((type & 1) != 0)
		{
			// psX is moved right by half the total width and then back by one digit step, so the
			// rightmost digit starts there. For example, three digits of width 10 at psX 100 give
			// 100 + 15 - 10 = 105. The digits then start at 105, 95 and 85 and span 85 to 115,
			// centred on 100.
			psX += this.kazu_str_width_get(data, zketa, mode, ofs) / 2;
			if (ofs >= 0)
			{
				psX -= ofs;
			}
			else if (mode == 0)
			{
				psX -= one_w;
			}
			else
			{
				psX -= this.get_str_width(this.num_str_large[0]);
			}
			// Bit 0 is cleared once the centring offset is applied, so drawString_sub never sees
			// it. The other type bits pass through.
			type &= -2;
		}
		do
		{
			int dig = (int)(data % 10L);
			data /= 10L;
			if (mode == 0)
			{
				this.drawString_sub(app, string.Empty + dig, psX, psY, type);
			}
			else
			{
				this.drawString_sub(app, string.Empty + this.num_str_large[dig], psX, psY, type);
			}
			if (ofs >= 0)
			{
				psX -= ofs;
			}
			else if (mode == 0)
			{
				psX -= one_w;
			}
			else
			{
				psX -= this.get_str_width(this.num_str_large[dig]);
			}
			if (zketa != 0)
			{
				zketa--;
			}
		}
		while (data != 0L || zketa != 0);
		if (minus != 0)
		{
			this.drawString_sub(app, minus_str[mode], psX, psY, type);
		}
	}
	/// <summary>
	/// Rebuilds the stored play time from scr_hensu[280] to scr_hensu[283], lowest word first. Each
	/// word is masked to 16 bits before shifting, so a negative short adds no sign bits.
	/// </summary>
	private long get_game_time(gameSystem.GameLib app)
	{
		short[] word = new short[4];
		for (int i = 0; i < 4; i++)
		{
			word[i] = app.scr_hensu[280 + i];
		}
		long result;
		long wk = (long)word[0] & 65535L;
		result = (wk & 65535L);
		wk = (long)word[1];
		result |= (wk & 65535L) << 16;
		wk = (long)word[2];
		result |= (wk & 65535L) << KEY_DIR_18;
		wk = (long)word[3];
		result |= (wk & 65535L) << KEY_DIR_SHARP;
		return result;
	}
	/// <summary>
	/// Adds the time elapsed since app.startGameTime to the stored time and caps the result.
	/// 3599999 * 1000 = 3599999000, which fits in 32 bits, so the mask leaves the cap unchanged.
	/// </summary>
	private long now_get_game_time(gameSystem.GameLib app)
	{
		long tim = this.get_game_time(app);
		tim += currentTimeMillis() - app.startGameTime;
		long tim_max = 3599999L;
		tim_max *= 1000L;
		tim_max &= 4294967295L;
		if (tim >= tim_max)
		{
			tim = tim_max;
		}
		return tim;
	}
	/// <summary>
	/// bit is 0-based: bit 10 is byte idx+1, bit 2. len is the field length in bytes, and any bit
	/// past it is ignored without a write.
	/// </summary>
	private void byte_bit_set(gameSystem.GameLib app, sbyte[] sdat, int idx, int len, int bit, int set)
	{
		int ofs = 0;
		len--;
		ofs = bit / 8;
		bit %= 8;
		if (len < ofs)
		{
			return;
		}
		if (set == 0)
		{
			sdat[idx + ofs] &= (sbyte)(~(1 << bit));
		}
		else
		{
			sdat[idx + ofs] |= (sbyte)(1 << bit);
		}
	}
	/// <summary>
	/// Uses the same addressing as byte_bit_set, and returns 0 for a bit beyond len bytes.
	/// </summary>
	private int byte_bit_get(gameSystem.GameLib app, sbyte[] sdat, int idx, int len, int bit)
	{
		int ofs = 0;
		len--;
		ofs = bit / 8;
		bit %= 8;
		if (len < ofs)
		{
			return 0;
		}
		if ((int)(sdat[idx + ofs] & (sbyte)(1 << bit)) != 0)
		{
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Unlike the byte version, bit here is 1-based. Bit 1 is word idx, bit 0, and bit 17 is word
	/// idx+1, bit 0. Bit numbers past len words are ignored.
	/// </summary>
	private void sint_bit_set(gameSystem.GameLib app, short[] sdat, int idx, int len, int bit, int set)
	{
		int ofs = 0;
		bit--;
		len--;
		ofs = bit / 16;
		bit %= 16;
		if (len < ofs)
		{
			return;
		}
		if (set == 0)
		{
			sdat[idx + ofs] &= (short)(~(1 << bit));
		}
		else
		{
			sdat[idx + ofs] |= (short)(1 << bit);
		}
	}
	private int sint_bit_get(gameSystem.GameLib app, short[] sdat, int idx, int len, int bit)
	{
		int ofs = 0;
		bit--;
		len--;
		ofs = bit / 16;
		bit %= 16;
		if (len < ofs)
		{
			return 0;
		}
		if ((int)(sdat[idx + ofs] & (short)(1 << bit)) != 0)
		{
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// The 1-based bit selects an entry of para, and that entry holds the sdat index of the word.
	/// Bits 1 to 16 use sdat[para[0]], and bits 17 to 32 use sdat[para[1]]. Bits past para.Length
	/// words are ignored.
	/// </summary>
	private void sint_bit_set2(gameSystem.GameLib app, short[] sdat, short[] para, int bit, int set)
	{
		int ofs = 0;
		int para_max = para.Length;
		bit--;
		para_max--;
		ofs = bit / 16;
		bit %= 16;
		if (para_max < ofs)
		{
			return;
		}
		if (set == 0)
		{
			sdat[(int)para[ofs]] &= (short)(~(1 << bit));
		}
		else
		{
			sdat[(int)para[ofs]] |= (short)(1 << bit);
		}
	}
	private int sint_bit_get2(gameSystem.GameLib app, short[] sdat, short[] para, int bit)
	{
		int ofs = 0;
		int para_max = para.Length;
		bit--;
		para_max--;
		ofs = bit / 16;
		bit %= 16;
		if (para_max < ofs)
		{
			return 0;
		}
		if ((int)(sdat[(int)para[ofs]] & (short)(1 << bit)) != 0)
		{
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Reads two words as a 32-bit value, low word first. The low word is masked, and the high word
	/// keeps its sign through the multiply. For example, words -1 and 1 give 65535 + 65536 =
	/// 131071.
	/// </summary>
	private int sint_get(gameSystem.GameLib app, short[] sdat, int idx)
	{
		int result = (int)(sdat[idx] & 65535) + (int)sdat[idx + 1] * 65536;
		return result;
	}
	private void sint_set(gameSystem.GameLib app, short[] sdat, int idx, int dat)
	{
		sdat[idx] = (short)(dat & 65535);
		sdat[idx + 1] = (short)(dat >> 16 & 65535);
	}
	/// <summary>
	/// Adds in int arithmetic, so a carry out of the low word reaches the high word, and overflow
	/// past 32 bits wraps.
	/// </summary>
	private void sint_add(gameSystem.GameLib app, short[] sdat, int idx, int add)
	{
		int val = (int)(sdat[idx] & 65535) + (int)sdat[idx + 1] * 65536;
		val += add;
		sdat[idx] = (short)(val & 65535);
		sdat[idx + 1] = (short)(val >> 16 & 65535);
	}
	/// <summary>
	/// Returns the stored value minus chk. Its sign tells whether the value is below, equal to or
	/// above chk.
	/// </summary>
	private int sint_cmp(gameSystem.GameLib app, short[] sdat, int idx, int chk)
	{
		int val = (int)(sdat[idx] & 65535) + (int)sdat[idx + 1] * 65536;
		return val - chk;
	}
	/// <summary>
	/// These overloads join two, three or four words from any indexes, listed lowest first, and
	/// each word is masked to 16 bits. The two-word form returns int, so a high word with its top
	/// bit set yields a negative result.
	/// </summary>
	private long sint_get2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4)
	{
		long w0 = (long)sdat[idx];
		long w1 = (long)sdat[idx2];
		long w2 = (long)sdat[idx3];
		long w3 = (long)sdat[idx4];
		long result = (w0 & 65535L) | ((w1 & 65535L) << 16) | ((w2 & 65535L) << KEY_DIR_18) | ((w3 & 65535L) << KEY_DIR_SHARP);
		return result;
	}
	private long sint_get2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3)
	{
		long w0 = (long)sdat[idx];
		long w1 = (long)sdat[idx2];
		long w2 = (long)sdat[idx3];
		long result = (w0 & 65535L) | ((w1 & 65535L) << 16) | ((w2 & 65535L) << KEY_DIR_18);
		return result;
	}
	private int sint_get2(gameSystem.GameLib app, short[] sdat, int idx, int idx2)
	{
		long w0 = (long)((int)sdat[idx] & 65535);
		long w1 = (long)((int)sdat[idx2] & 65535);
		int result = (int)((w0 & 65535L) | ((w1 & 65535L) << 16));
		return result;
	}
	/// <summary>
	/// Splits dat back into words, in the same order and at the same shifts as sint_get2.
	/// </summary>
	private void sint_set2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long dat)
	{
		sdat[idx] = (short)(dat & 65535L);
		sdat[idx2] = (short)(dat >> 16 & 65535L);
		sdat[idx3] = (short)(dat >> KEY_DIR_18 & 65535L);
		sdat[idx4] = (short)(dat >> KEY_DIR_SHARP & 65535L);
	}
	private void sint_set2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, long dat)
	{
		sdat[idx] = (short)(dat & 65535L);
		sdat[idx2] = (short)(dat >> 16 & 65535L);
		sdat[idx3] = (short)(dat >> KEY_DIR_18 & 65535L);
	}
	private void sint_set2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int dat)
	{
		sdat[idx] = (short)(dat & 65535);
		sdat[idx2] = (short)(dat >> 16 & 65535);
	}
	/// <summary>
	/// Reads, adds and writes back, so a carry crosses words. Bits above the top word are lost on
	/// the write.
	/// </summary>
	private void sint_add2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, int add)
	{
		long w0 = (long)sdat[idx];
		long w1 = (long)sdat[idx2];
		long w2 = (long)sdat[idx3];
		long w3 = (long)sdat[idx4];
		long val = (w0 & 65535L) | ((w1 & 65535L) << 16) | ((w2 & 65535L) << KEY_DIR_18) | ((w3 & 65535L) << KEY_DIR_SHARP);
		val += (long)add;
		sdat[idx] = (short)(val & 65535L);
		sdat[idx2] = (short)(val >> 16 & 65535L);
		sdat[idx3] = (short)(val >> KEY_DIR_18 & 65535L);
		sdat[idx4] = (short)(val >> KEY_DIR_SHARP & 65535L);
	}
	private void sint_add2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int add)
	{
		long w0 = (long)sdat[idx];
		long w1 = (long)sdat[idx2];
		long w2 = (long)sdat[idx3];
		long val = (w0 & 65535L) | ((w1 & 65535L) << 16) | ((w2 & 65535L) << KEY_DIR_18);
		val += (long)add;
		sdat[idx] = (short)(val & 65535L);
		sdat[idx2] = (short)(val >> 16 & 65535L);
		sdat[idx3] = (short)(val >> KEY_DIR_18 & 65535L);
	}
	private void sint_add2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int add)
	{
		long val = (long)((int)(sdat[idx] & 65535) | ((int)sdat[idx2] & 65535) << 16);
		val += (long)add;
		sdat[idx] = (short)(val & 65535L);
		sdat[idx2] = (short)(val >> 16 & 65535L);
	}
	/// <summary>
	/// Returns the joined value minus chk, as sint_cmp does for consecutive words.
	/// </summary>
	private long sint_cmp2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long chk)
	{
		long w0 = (long)sdat[idx];
		long w1 = (long)sdat[idx2];
		long w2 = (long)sdat[idx3];
		long w3 = (long)sdat[idx4];
		long val = (w0 & 65535L) | ((w1 & 65535L) << 16) | ((w2 & 65535L) << KEY_DIR_18) | ((w3 & 65535L) << KEY_DIR_SHARP);
		return val - chk;
	}
	private long sint_cmp2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, long chk)
	{
		long w0 = (long)sdat[idx];
		long w1 = (long)sdat[idx2];
		long w2 = (long)sdat[idx3];
		long val = (w0 & 65535L) | ((w1 & 65535L) << 16) | ((w2 & 65535L) << KEY_DIR_18);
		return val - chk;
	}
	private int sint_cmp2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int chk)
	{
		int val = (int)(sdat[idx] & 65535) | ((int)sdat[idx2] & 65535) << 16;
		return val - chk;
	}
	/// <summary>
	/// Reads siz bytes from idx as a little-endian number. For example, bytes 0x34 and 0x12 with
	/// siz 2 give 0x1234. With siz 4 and a top byte of 0x80 or more, the int is negative.
	/// </summary>
	private int bdat_get(gameSystem.GameLib app, sbyte[] bdat, int idx, int siz)
	{
		int ret = 0;
		for (int i = siz - 1; i >= 0; i--)
		{
			ret <<= 8;
			ret |= (int)(bdat[idx + i] & 255);
		}
		return ret;
	}
	/// <summary>
	/// Writes the low siz bytes of dat little-endian, so a value read back with bdat_get at the
	/// same siz matches.
	/// </summary>
	private void bdat_set(gameSystem.GameLib app, sbyte[] bdat, int idx, int dat, int siz)
	{
		for (int i = 0; i < siz; i++)
		{
			bdat[idx] = (sbyte)(dat & 255);
			idx++;
			dat >>= 8;
		}
	}
	/// <summary>
	/// Sets or clears 0-based flag num in the bit field of app.scr_flg that starts at byte idx.
	/// Flag 9 is byte idx+1, bit 1.
	/// </summary>
	private void bflg_set(gameSystem.GameLib app, int idx, int num, int bit)
	{
		int ofs = num / 8;
		num %= 8;
		if (bit != 0)
		{
			app.scr_flg[idx + ofs] |= (sbyte)(1 << num);
			return;
		}
		app.scr_flg[idx + ofs] &= (sbyte)(~(1 << num));
	}
	private int bflg_chk(gameSystem.GameLib app, int idx, int num)
	{
		int ofs = num / 8;
		num %= 8;
		if ((int)(app.scr_flg[idx + ofs] & (sbyte)(1 << num)) != 0)
		{
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Three consecutive words, lowest first, each masked to 16 bits. slong_set and slong_add use
	/// the same layout.
	/// </summary>
	private long slong_get(gameSystem.GameLib app, short[] sdat, int idx)
	{
		long w0 = (long)sdat[idx];
		long w1 = (long)sdat[idx + 1];
		long w2 = (long)sdat[idx + 2];
		long result = (w0 & 65535L) + ((w1 & 65535L) << 16) + ((w2 & 65535L) << KEY_DIR_18);
		return result;
	}
	private void slong_set(gameSystem.GameLib app, short[] sdat, int idx, long dat)
	{
		sdat[idx] = (short)(dat & 65535L);
		sdat[idx + 1] = (short)(dat >> 16 & 65535L);
		sdat[idx + 2] = (short)(dat >> KEY_DIR_18 & 65535L);
	}
	private void slong_add(gameSystem.GameLib app, short[] sdat, int idx, int add)
	{
		long w0 = (long)sdat[idx];
		long w1 = (long)sdat[idx + 1];
		long w2 = (long)sdat[idx + 2];
		long val = (w0 & 65535L) + ((w1 & 65535L) << 16) + ((w2 & 65535L) << KEY_DIR_18);
		val += (long)add;
		sdat[idx] = (short)(val & 65535L);
		sdat[idx + 1] = (short)(val >> 16 & 65535L);
		sdat[idx + 2] = (short)(val >> KEY_DIR_18 & 65535L);
	}
	/// <summary>
	/// The time value only matters for being 99, which never vibrates. Any other value vibrates
	/// only when sys_save[3] is nonzero.
	/// </summary>
	private void vib_time_set(gameSystem.GameLib app, int time)
	{
		if (app.sys_save[3] != 0 && time != 99)
		{
			this.vib_set();
		}
	}
	private int warp_use_chk(gameSystem.GameLib app, int chr)
	{
		int result = 0;
		return result;
	}
	private int all_warp_use_chk(gameSystem.GameLib app)
	{
		int result = 0;
		return result;
	}
	/// <summary>
	/// A negative scr_hensu[88] means there is no pending request, and the music is then chosen
	/// from scr_hensu[299] and several scr_flg entries, checked in order. map_bgm_tbl is indexed by
	/// scr_hensu[299] - 1, and 0 or less falls back to track 5.
	/// </summary>
	private void map_bgm_req_set(gameSystem.GameLib app)
	{
		if (app.scr_hensu[88] < 0)
		{
			if (app.scr_flg[103] != 0)
			{
				bgm_req(app, 1);
			}
			else if ((app.scr_hensu[299] == KEY_DIR_SC_UP && app.scr_flg[122] >= 1) || (app.scr_hensu[299] == 2 && app.scr_flg[122] >= 1))
			{
				bgm_req(app, 1);
			}
			else if (app.scr_hensu[299] == KEY_DIR_SC_UP && app.scr_flg[104] >= 1)
			{
				bgm_req(app, 4);
			}
			else if (app.scr_hensu[299] == 5 && app.scr_flg[KEY_ALL_WORK_IDX] >= 1)
			{
				bgm_req(app, 1);
			}
			else if (app.scr_hensu[299] == KEY_DIR_13 && app.scr_flg[105] >= 1)
			{
				bgm_req(app, 4);
			}
			else if (app.scr_hensu[299] == KEY_DIR_14 && app.scr_flg[105] >= 1)
			{
				bgm_req(app, 4);
			}
			else if (app.scr_hensu[299] <= 0)
			{
				bgm_req(app, 5);
			}
			else
			{
				bgm_req(app, (int)this.map_bgm_tbl[app.scr_hensu[299] - 1]);
			}
		}
		else
		{
			// A pending request is used once. The value 99 stops the music, any other value plays
			// that track, and 88 is then reset to -1.
			if (app.scr_hensu[88] == 99)
			{
				bgm_stop(app);
			}
			else
			{
				bgm_req(app, app.scr_hensu[88]);
			}
			app.scr_hensu[88] = -1;
		}
	}
	/// <summary>
	/// Resets the character, event, warp, menu and treasure-box state on app before a map's
	/// characters are set up. The loop counts fix how many entries are cleared: 200 in gchr_flg and
	/// gchr_flg2, 4 rows of map_item_max_keep_tbl and 8 mimic slots.
	/// </summary>
	private void gchr_init(gameSystem.GameLib app)
	{
		this.itemNumTbxTblMax = 0;
		gameSystem.gchr_tbox_flg = 0;
		this.gchr_rinsetu_idx = -1;
		app.mag_atk_cnt = 0;
		app.ply_atr_now_eve = -1;
		app.quick_save_flg = 0;
		app.movKey = (app.magTrg = 0);
		app.scr_flg[KEY_DIR_1] = 0;
		app.iniMesFlg = 0;
		app.selSys = (app.selMnu = (app.selItm = 0));
		app.cptDrw = 0;
		app.mnuFlg = 0;
		for (int i = 0; i < 200; i++)
		{
			app.gchr_flg[i] = 0;
			app.gchr_flg2[i] = 0;
		}
		for (int i = 0; i < 4; i++)
		{
			app.map_item_max_keep_tbl[i][0] = 0;
			app.map_item_max_keep_tbl[i][1] = 0;
		}
		for (int i = 0; i < USER_KEY_BUTTON_MAX; i++)
		{
			app.tbox_map_idx_tbl[i] = 0;
		}
		app.pshChr = -1;
		app.player_walk_end_flg = 0;
		app.eveChrCnt = 0;
		app.tboxIdx = -1;
		app.map_tbox_idx = -1;
		app.mov_vec = (app.mov_joy_old = 0);
		// Runs after the push, walk and event counters above are cleared and before the warp and
		// helper state below is reset.
		move_chr_init(app);
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			app.worp_flg[i] = 0;
		}
		app.worp_chr_idx = -1;
		app.worp_snd_flg = 0;
		// mst_chr_idx and obj_chr_idx both restart at 200.
		app.mst_chr_idx = (app.obj_chr_idx = 200);
		app.scr_hensu[84] = -1;
		this.fukidasi_ctrl(app, -1);
		for (int i = 0; i < 8; i++)
		{
			app.mimic_idx_tbl[i] = -1;
		}
		this.kakoi_init(app);
		this.kotei_flo_init(app);
		this.ship_btn_ctrl_init(app);
		app.jidou_muki = -1;
		app.heal_auto_pha = 0;
		app.libra_mode_flg = 0;
		app.world_map_ret_flg = 0;
		app.map_trap_menu_flg = 0;
		this.eat_data_init(app);
		app.tbox_wep_param[0] = 0;
		app.ply_next_move_not_cnt = 0;
		app.zenmetu_bonus_item_cnt = 0;
		app.map_full_flg = 0;
		app.efe_end_next_pha = 0;
		app.tbox_wep_idx = 0;
		app.scr_flg[66] = 0;
	}
}
