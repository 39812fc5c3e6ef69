public partial class gameSystem
{
	/// <summary>
	/// Pairs a count with two pattern values. The constructor narrows each int argument to short,
	/// so any value outside -32768..32767 wraps instead of failing.
	/// </summary>
	private class PTN_DRAW
	{
		public short cnt;

		/// <summary>
		/// Allocated at its fixed length of 2 by the initializer, so the constructor can write both
		/// slots directly.
		/// </summary>
		public short[] ptn = new short[2];

		public PTN_DRAW(int _cnt, int ptn1, int ptn2)
		{
			this.cnt = (short)_cnt;
			this.ptn[0] = (short)ptn1;
			this.ptn[1] = (short)ptn2;
		}
	}

	/// <summary>
	/// Has no constructor, so tbl and cut stay null and the short fields stay 0 until a caller
	/// assigns them.
	/// </summary>
	private class GCHR_PTN_CTRL
	{
		public gameSystem.PTN_DRAW[] tbl;

		public short[] cut;

		public short num;

		public short img;

		public short ptn_idx;

		public short ptn_cnt;
	}

	/// <summary>
	/// The constructor narrows typ and ini to sbyte, which wraps outside -128..127, and narrows the
	/// other five arguments to short.
	/// </summary>
	private class COBWEB_DAT
	{
		public sbyte typ;

		public sbyte ini;

		public short posX;

		public short posY;

		public short sizX;

		public short sizY;

		public short ptntyp;

		public COBWEB_DAT(int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp)
		{
			this.typ = (sbyte)_typ;
			this.ini = (sbyte)_ini;
			this.posX = (short)_posX;
			this.posY = (short)_posY;
			this.sizX = (short)_sizX;
			this.sizY = (short)_sizY;
			this.ptntyp = (short)_ptntyp;
		}
	}

	/// <summary>
	/// Keeps the array reference it is given rather than a copy, so later edits to that array show
	/// through adr.
	/// </summary>
	private class COBWEB_TBL
	{
		public gameSystem.COBWEB_DAT[] adr;

		public short mapNum;

		public COBWEB_TBL(gameSystem.COBWEB_DAT[] _adr, int _mapNum)
		{
			this.adr = _adr;
			this.mapNum = (short)_mapNum;
		}
	}

	/// <summary>
	/// Every field starts at 0 because there is no constructor.
	/// </summary>
	private class COBWEB_TCB
	{
		public sbyte act;

		public sbyte ptn;

		public sbyte ptn_mem;

		public sbyte par;

		public short timer;
	}

	/// <summary>
	/// Repeats typ, ini, ptntyp and the pos/siz fields of COBWEB_DAT and adds map and count fields.
	/// tcb is null until a caller assigns an array.
	/// </summary>
	private class COBWEB_CTRL
	{
		public gameSystem.COBWEB_TCB[] tcb;

		public sbyte typ;

		public sbyte ini;

		public short ptntyp;

		public short posX;

		public short posY;

		public short sizX;

		public short sizY;

		public short mapX;

		public short mapY;

		public short cntX;

		public short cntY;
	}

	/// <summary>
	/// Holds two titles plus eight item values and eight rnd values. All three arrays are allocated
	/// at fixed lengths by their initializers, including when the empty constructor is used.
	/// </summary>
	public class SetumeiWinTbl
	{
		public string[] title = new string[2];

		public int[] item = new int[8];

		public int[] rnd = new int[8];

		public SetumeiWinTbl()
		{
		}

		/// <summary>
		/// Arguments arrive interleaved as item0, rnd0, item1, rnd1 and so on, but each half is
		/// stored in its own array. Passing them in any other order would mix items and rnd values
		/// silently.
		/// </summary>
		public SetumeiWinTbl(string title0, string title1, int item0, int rnd0, int item1, int rnd1, int item2, int rnd2, int item3, int rnd3, int item4, int rnd4, int item5, int rnd5, int item6, int rnd6, int item7, int rnd7)
		{
			this.title[0] = title0;
			this.title[1] = title1;
			this.item[0] = item0;
			this.item[1] = item1;
			this.item[2] = item2;
			this.item[3] = item3;
			this.item[4] = item4;
			this.item[5] = item5;
			this.item[6] = item6;
			this.item[7] = item7;
			this.rnd[0] = rnd0;
			this.rnd[1] = rnd1;
			this.rnd[2] = rnd2;
			this.rnd[3] = rnd3;
			this.rnd[4] = rnd4;
			this.rnd[5] = rnd5;
			this.rnd[6] = rnd6;
			this.rnd[7] = rnd7;
		}

		/// <summary>
		/// The nested initializers assign through the indexers of the arrays the new object already
		/// allocated, so the clone gets its own three arrays. Only the title strings are shared
		/// with the source, and strings cannot be changed in place.
		/// </summary>
		public gameSystem.SetumeiWinTbl CloneWinTbl()
		{
			return new gameSystem.SetumeiWinTbl
			{
				title = 
				{
					[0] = this.title[0],
					[1] = this.title[1]
				},
				item = 
				{
					[0] = this.item[0],
					[1] = this.item[1],
					[2] = this.item[2],
					[3] = this.item[3],
					[4] = this.item[4],
					[5] = this.item[5],
					[6] = this.item[6],
					[7] = this.item[7]
				},
				rnd = 
				{
					[0] = this.rnd[0],
					[1] = this.rnd[1],
					[2] = this.rnd[2],
					[3] = this.rnd[3],
					[4] = this.rnd[4],
					[5] = this.rnd[5],
					[6] = this.rnd[6],
					[7] = this.rnd[7]
				}
			};
		}
	}

	/// <summary>
	/// Holds the position, size, spacing and colour values for a window. clear marks the entry with
	/// num set to -1.
	/// </summary>
	public class SetumeiWinCtrl
	{
		public int type;

		public int num;

		public int pos;

		public int x;

		public int y;

		public int w;

		public int h;

		public int tofy;

		public int tady;

		public int iofy;

		public int iady;

		public int fsize;

		public int fcol;

		public int tcol;

		/// <summary>
		/// Initialising only sets num to -1. The other fields keep whatever they held until set
		/// runs.
		/// </summary>
		public void init()
		{
			this.clear();
		}

		public void clear()
		{
			this.num = -1;
		}

		/// <summary>
		/// Only the first cnt entries of para are read, in the order num, pos, y, w, h, type, and
		/// entries past the sixth are ignored. Any slot not supplied keeps its default. para must
		/// hold at least min(cnt, 6) values. Example: para {5, 10001}, cnt 2 and ofx 20 give num 5,
		/// x 618, y 88, w 362, h 392 and type 0.
		/// </summary>
		public void set(int[] para, int cnt, int ofx)
		{
			int newNum = -1;
			// pos is written to the field right away, unlike the other values, because the x
			// branch below reads this.pos. With cnt 0, pos stays -1, which is then used as x.
			this.pos = -1;
			int newX = 0;
			int newY = 88;
			int newW = 362;
			int newH = 392;
			int newType = 0;
			int titleOfsY = 14;
			int titleAddY = 22;
			int itemOfsY = 92;
			int itemAddY = 22;
			int fontSize = 18;
			// In hex these are 0xFFFFFF and 0x00FFFF.
			int fontCol = 16777215;
			int titleCol = 65535;
			if (cnt > 0)
			{
				newNum = para[0];
			}
			if (cnt > 1)
			{
				this.pos = para[1];
			}
			if (cnt > 2)
			{
				newY = para[2];
			}
			if (cnt > 3)
			{
				newW = para[3];
			}
			if (cnt > 4)
			{
				newH = para[4];
			}
			if (cnt > 5)
			{
				newType = para[5];
			}
			// 10000 and 10001 are sentinel values for pos. 10000 gives x = -ofx (with ofx 20, x is
			// -20). 10001 gives x = 598 + ofx. Any other pos is used as x unchanged.
			if (this.pos == 10000)
			{
				newX = 0 - ofx;
			}
			else if (this.pos == 10001)
			{
				newX = 598 + ofx;
			}
			else
			{
				newX = this.pos;
			}
			// Every other field is assigned only after all inputs are resolved, so a partial para
			// never leaves those fields half-updated.
			this.type = newType;
			this.num = newNum;
			this.x = newX;
			this.y = newY;
			this.w = newW;
			this.h = newH;
			this.tofy = titleOfsY;
			this.tady = titleAddY;
			this.iofy = itemOfsY;
			this.iady = itemAddY;
			this.fsize = fontSize;
			this.fcol = fontCol;
			this.tcol = titleCol;
		}
	}

	/// <summary>
	/// The three-argument constructor sets itemEd to 0, and the empty constructor leaves all four
	/// fields at 0.
	/// </summary>
	private class ItemTbxPicChangeTbl
	{
		public int picCl;

		public int picOp;

		public int itemSt;

		public int itemEd;

		public ItemTbxPicChangeTbl()
		{
		}

		public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt)
		{
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			this.itemEd = 0;
		}

		public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt, int itemEd)
		{
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			this.itemEd = itemEd;
		}
	}

	/// <summary>
	/// Stores the command string and the two integers exactly as given. cmd is not checked for
	/// null.
	/// </summary>
	public class MessageGameWaitPara
	{
		public string cmd;

		public int idx;

		public int dat;

		public MessageGameWaitPara(string cmd, int idx, int dat)
		{
			this.cmd = cmd;
			this.idx = idx;
			this.dat = dat;
		}
	}

	/// <summary>
	/// One shared object holding many unrelated pieces of sound, menu, font, key and effect state.
	/// Each array is allocated once at a fixed size and must not be indexed past it.
	/// </summary>
	private class SHARED_DATA
	{
		public long menuKeyChk;

		public long analog_key_dir_flg;

		public long analog_key_dir_flg_old;

		public float sound_main_vol;

		public int sound_init_flg;

		public int se_not_req;

		public int sound_all_stop_flg;

		public int _soundFlg;

		public int bgm_no;

		public int bgm_wait;

		public int offwidth;

		public int offheight;

		public int err_code;

		public int enable_vol;

		public int dialog_put_flg;

		public int crack_flg;

		public int spc_record_flg;

		public int touch_sensor_flg;

		public int sys_key_req_wait;

		public int analog_gage_y;

		public int analog_key_dir_idx_old;

		public int spr_req_cnt;

		public int frate_high;

		public int system_nor_font;

		public int system_small_font;

		public int system_font;

		public int sys_window_flg;

		public int syswindow_key_on_wait;

		public int chr_key_icon_flg;

		public int key_spr_not_draw;

		public int not_chg_bgm;

		public int menu_select_flg;

		public int StringEdgeFlg;

		public int texture_spr_zoom;

		public int main_menu_flg;

		public int menu_str_num;

		public int menu_spr_start_no;

		public int sys_spc_col_flg;

		public int sys_2d_ofs_x;

		public int sys_2d_ofs_y;

		public int fill_tex_no;

		public int map_write_texture;

		public int old_color_r;

		public int old_color_g;

		public int old_color_b;

		public int old_color_a;

		public int now_col;

		public int draw_string_add_x;

		public int code_string_add_x_w;

		public int sys_flag_3gs;

		public int dl_file_per;

		public int dl_file_mode;

		public int chg_bgm;

		public int scr_bgm_stop;

		public int menu_one_select;

		public int _cur_sel_wait;

		/// <summary>
		/// icade_key_csr_init sets this to -1 to mean "no cursor yet", and icade_key_csr_get then
		/// replaces it with the caller's value.
		/// </summary>
		public int _selNum;

		public int _cur_next;

		public int _cur;

		public int not_sel_cnt;

		public int key_off_stop_cnt;

		public int menu_timer;

		public int key_deg;

		public int efe_pri;

		public int eve_skip_adr;

		public int kyu_timer;

		public int btl_scr_ofs_x;

		public int btl_scr_ofs_x_sub;

		public int btl_scr_ofs_spd;

		public short menu_ply_idx;

		public short cut_cen_idx;

		public short draw_counter;

		public short efe_req_idx_start;

		public sbyte alpha_mode;

		public sbyte back_shake;

		public sbyte precious_menu_flg;

		public sbyte result_menu_flg;

		public sbyte pause_flg;

		public sbyte scr_bgm_set_flg;

		public sbyte system_key_wait;

		public bool gamIniFlg;

		public sbyte sprite_hanten_flg;

		public sbyte effect_data_num;

		public sbyte now_effect_draw_flg;

		public sbyte efe_chr_draw_flg;

		public sbyte wait_ofs;

		public sbyte draw_3d_flg;

		public sbyte effect_req_cnt;

		public int[] all_img = new int[256];

		public int[] analog_gage_x_w = new int[4];

		public int[] analog_gage_y_w = new int[4];

		public int[] sys_tex_font = new int[15];

		public short[] efe_tex_center = new short[436];

		/// <summary>
		/// The five efe_buff_data arrays all have length 200, so one index in 0..199 is valid for
		/// every one of them.
		/// </summary>
		public short[] efe_buff_data_x = new short[200];

		public short[] efe_buff_data_y = new short[200];

		public short[] efe_buff_data_z = new short[200];

		public short[] efe_buff_data_flg = new short[200];

		public short[,] menu_spr_ptn = new short[4, 4];

		/// <summary>
		/// The array has 11 slots, but each element stays null until a KeyOfs is stored in it.
		/// </summary>
		public gameSystem.KeyOfs[] key_disp_ofs = new gameSystem.KeyOfs[11];

		public short[] one_draw_efe_idx = new short[35];

		public short[] efe_buff_data_efe_no = new short[200];
	}

	private class KeyOfs
	{
		public short ofsX;

		public short ofsY;
	}

	/// <summary>
	/// Every int argument is narrowed to short, so values outside -32768..32767 wrap. rendou is
	/// kept by reference, not copied.
	/// </summary>
	private class KeyPos
	{
		public short posX;

		public short posY;

		public short sizX;

		public short sizY;

		public short ofsX;

		public short ofsY;

		public short hitX;

		public short hitY;

		public short minX;

		public short minY;

		public short maxX;

		public short maxY;

		public short areaL;

		public short areaR;

		public short areaU;

		public short areaD;

		public short[] rendou;

		public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou)
		{
			this.posX = (short)posX;
			this.posY = (short)posY;
			this.sizX = (short)sizX;
			this.sizY = (short)sizY;
			this.ofsX = (short)ofsX;
			this.ofsY = (short)ofsY;
			this.hitX = (short)hitX;
			this.hitY = (short)hitY;
			this.minX = (short)minX;
			this.minY = (short)minY;
			this.maxX = (short)maxX;
			this.maxY = (short)maxY;
			this.areaL = (short)areaL;
			this.areaR = (short)areaR;
			this.areaU = (short)areaU;
			this.areaD = (short)areaD;
			this.rendou = rendou;
		}
	}

	/// <summary>
	/// Has no constructor, so str starts null, col starts as the default Color with all four
	/// channels 0, and the numbers start at 0.
	/// </summary>
	private class FontStrReqPos
	{
		public float x;

		public float y;

		public float r;

		public float b;

		public UnityEngine.Color col;

		public int flg;

		public string str;

		public int cx;

		public int cy;

		public int cw;

		public int ch;

		public int font_idx;
	}

	public class KATAMUKI
	{
		public float x;

		public float y;

		public float z;

		public int init_wait;

		/// <summary>
		/// Sets explicitly the same zeros the fields would get by default.
		/// </summary>
		public KATAMUKI()
		{
			this.x = 0f;
			this.y = 0f;
			this.z = 0f;
			this.init_wait = 0;
		}
	}

	/// <summary>
	/// Handles two kinds of pending option input. The first is a one-shot trigger in
	/// icade_btn_num_trg, which is reset to -1 after use. The second is a request to assign the
	/// button icade_opt_chg_btn to the row that holds flat entry icade_opt_chg_num. Rows are
	/// indexed by check_dim_key_csr_y. idx_cnt_tbl gives the entry count of each row, and
	/// syssave_idx_tbl gives the sys_save slot of each row.
	/// </summary>
	private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
	{
		if (this.icade_btn_num_trg != -1)
		{
			if (this.icade_btn_num_trg == 1)
			{
				// With trigger 1 at column 0 the cursor wraps to the row's last column. Example:
				// if idx_cnt_tbl[y] is 3, x becomes 2.
				if (this.check_dim_key_csr_x == 0)
				{
					this.check_dim_key_csr_x = (int)(idx_cnt_tbl[this.check_dim_key_csr_y] - 1);
				}
				else
				{
					this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
				}
			}
			else if (this.icade_btn_num_trg == 3)
			{
				// Trigger 3 is the mirror case: from the last column, for example x = 2 in a
				// 3-entry row, the cursor wraps back to 0.
				if (this.check_dim_key_csr_x == (int)(idx_cnt_tbl[this.check_dim_key_csr_y] - 1))
				{
					this.check_dim_key_csr_x = 0;
				}
				else
				{
					this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
				}
			}
			// For triggers 0 and 2, a row of type 1 puts the cursor at column 0, while any other
			// row places it at the value saved in sys_save. If typ_tbl is null, every row counts
			// as type 0.
			if (this.icade_btn_num_trg == 0 || this.icade_btn_num_trg == 2)
			{
				int typ = 0;
				if (typ_tbl != null)
				{
					typ = (int)typ_tbl[this.check_dim_key_csr_y];
				}
				int saveIdx = (int)syssave_idx_tbl[this.check_dim_key_csr_y];
				if (typ == 1)
				{
					this.check_dim_key_csr_x = 0;
				}
				else
				{
					this.check_dim_key_csr_x = (int)this.gameLibWork.sys_save[saveIdx];
				}
				this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
			}
			this.icade_btn_num_trg = -1;
		}
		if (this.icade_opt_chg_btn != -1 && typ_tbl != null)
		{
			gameSystem.GameLib gameLib = this.gameLibWork;
			int i = 0;
			int total = 0;
			int cnt = 0;
			// Walks the row counts until the running total passes icade_opt_chg_num. Example:
			// counts {2, 3, 4} and num 3 give total 2 after row 0, then 3 < 5 stops at row 1. The
			// loop has no other stop, so num must be less than the sum of the counts.
			while (true)
			{
				cnt = (int)idx_cnt_tbl[i];
				if (this.icade_opt_chg_num < total + cnt)
				{
					break;
				}
				total += cnt;
				i++;
			}
			int row = i;
			int rowSaveIdx = (int)syssave_idx_tbl[row];
			int rowBtn = (int)this.gameLibWork.sys_save[rowSaveIdx];
			if (rowBtn != this.icade_opt_chg_btn)
			{
				i = 0;
				// Scans the rows until a save index of 0 ends the table. A swap only happens when
				// another type-1 row already holds the requested button. If none does, sys_save is
				// left unchanged.
				while (syssave_idx_tbl[i] != 0)
				{
					if (row != i && typ_tbl[i] == 1)
					{
						int otherSaveIdx = (int)syssave_idx_tbl[i];
						int otherBtn = (int)this.gameLibWork.sys_save[otherSaveIdx];
						if (otherBtn == this.icade_opt_chg_btn)
						{
							// Swaps the two values so the same button is not held by both rows.
							// Example: row A holds 5, the request is 7 and row B holds 7, so A
							// becomes 7 and B becomes 5. The sound request, the save and the joy
							// data refresh run only when a swap was written.
							this.gameLibWork.sys_save[otherSaveIdx] = (sbyte)rowBtn;
							this.gameLibWork.sys_save[rowSaveIdx] = (sbyte)this.icade_opt_chg_btn;
							this.snd_req_sub(gameLib, 23, 1);
							this.data_idx_save(gameLib, this.gameLibWork.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON);
							this.icade_joy_data_work_set();
						}
					}
					i++;
				}
			}
		}
	}

	/// <summary>
	/// Counts the entries before the -1 sentinel (12 here) and indexes by sysTim modulo that count.
	/// The result rises 100..105 and falls back, one step per tick. Example: sysTim 7 gives index
	/// 7, which is 104. sysTim must be non-negative, or the modulo gives a negative index.
	/// </summary>
	private int icade_csr_zoom_get()
	{
		int count = 0;
		int[] array = new int[]
		{
			100,
			101,
			102,
			103,
			104,
			105,
			105,
			104,
			103,
			102,
			101,
			100,
			-1
		};
		count = 0;
		while (array[count] != -1)
		{
			count++;
		}
		return array[this.gameLibWork.sysTim % count];
	}

	/// <summary>
	/// Uses a wait of 2, so each table value lasts two ticks and a full cycle takes 20.
	/// </summary>
	private int icade_col_par_get()
	{
		return this.icade_col_par_get_sub(2, this.gameLibWork.sysTim);
	}

	/// <summary>
	/// Index is time / wait modulo the 10 entries before the sentinel. Example: wait 2 and time 9
	/// give 4 % 10 = 4, which is 50. wait must not be 0, and time must be non-negative.
	/// </summary>
	private int icade_col_par_get_sub(int wait, int time)
	{
		int count = 0;
		int[] array = new int[]
		{
			100,
			87,
			75,
			62,
			50,
			50,
			62,
			75,
			87,
			100,
			-1
		};
		count = 0;
		while (array[count] != -1)
		{
			count++;
		}
		return array[time / wait % count];
	}

	/// <summary>
	/// Every entry is three equal bytes, stepping from 0xFFFFFF down to 0x808080 and back up. The
	/// index advances one entry per sysTim tick over the 10 entries.
	/// </summary>
	private int icade_fnt_col_get()
	{
		int count = 0;
		int[] array = new int[]
		{
			16777215,
			14737632,
			12632256,
			10526880,
			8421504,
			8421504,
			10526880,
			12632256,
			14737632,
			16777215,
			-1
		};
		count = 0;
		while (array[count] != -1)
		{
			count++;
		}
		return array[this.gameLibWork.sysTim % count];
	}

	/// <summary>
	/// Checks only slots 0..3, the four slots that icade_setState turns into cursor steps. The
	/// result is true as soon as any one of them is held.
	/// </summary>
	private bool icade_move_key_on()
	{
		bool result = false;
		for (int i = 0; i <= 3; i++)
		{
			if (this.icade_button_selected[i])
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// -1 marks the cursor as unset, so the next icade_key_csr_get adopts the value its caller
	/// passes.
	/// </summary>
	private void icade_key_csr_init()
	{
		this.shared_data._selNum = -1;
	}

	/// <summary>
	/// The csr argument only matters on the first call after a reset. After that the stored value
	/// is returned and csr is ignored.
	/// </summary>
	private int icade_key_csr_get(int csr)
	{
		if (this.shared_data._selNum == -1)
		{
			this.icade_key_csr_set(csr);
		}
		return this.shared_data._selNum;
	}

	/// <summary>
	/// Stores the cursor and also passes it to check_dem_key_csr_pos_set with -1 as the second
	/// argument, so the two stay in step.
	/// </summary>
	private void icade_key_csr_set(int csr)
	{
		this.shared_data._selNum = csr;
		this.check_dem_key_csr_pos_set(csr, -1);
	}

	/// <summary>
	/// Clears all 12 slots. icade_button_type_now goes back to -1, so icade_setState records no
	/// type bits until a key event sets a type.
	/// </summary>
	private void icade_init()
	{
		for (int i = 0; i < 12; i++)
		{
			this.icade_button_selected[i] = false;
			this.icade_button_type[i] = 0;
		}
		this.dim_key_reset();
		this.code_escape_on = (this.code_menu_on = false);
		this.icade_button_type_now = -1;
		this.icade_btn_on_cnt = 0;
		this.icade_joy_mem = 0L;
	}

	/// <summary>
	/// button must be a single bit from 1 to 2048, which maps to slot 0..11 (for example 16 gives
	/// slot 4). Zero or a multi-bit value leaves idx at -1 and is ignored. All input is also
	/// dropped while icade_active is false.
	/// </summary>
	private void icade_setState(bool state, int button)
	{
		int idx = -1;
		switch (button)
		{
		case 1:
			idx = 0;
			break;
		case 2:
			idx = 1;
			break;
		case 4:
			idx = 2;
			break;
		case 8:
			idx = 3;
			break;
		case 16:
			idx = 4;
			break;
		case 32:
			idx = 5;
			break;
		case 64:
			idx = 6;
			break;
		case 128:
			idx = 7;
			break;
		case 256:
			idx = 8;
			break;
		case 512:
			idx = 9;
			break;
		case 1024:
			idx = 10;
			break;
		case 2048:
			idx = 11;
			break;
		}
		if (idx >= 0 && this.icade_active)
		{
			// A press ORs in the bit for the current key type, for example type 2 adds 4. A
			// release clears the slot's whole type mask, not just one bit.
			if (this.icade_button_type_now != -1)
			{
				if (state)
				{
					this.icade_button_type[idx] |= (short)(1 << (int)this.icade_button_type_now);
				}
				else
				{
					this.icade_button_type[idx] = 0;
				}
			}
			// Only a change of state has any effect, so repeated presses or releases of a held
			// slot are ignored.
			if (this.icade_button_selected[idx] != state)
			{
				this.icade_button_selected[idx] = state;
				// A press starts a key cycle only while sys_key_flg is 0. It then sets the flag to
				// 1, a wait of 8 and the slot number. Slots 0..3 set a cursor step: slot 0 gives
				// (0, -1), 2 gives (0, 1), 3 gives (-1, 0) and 1 gives (1, 0). A slot of 4 or more
				// that equals sys_save[102] sets the select state instead.
				if (state && this.sys_key_flg == 0)
				{
					this.sys_key_flg = 1;
					this.sys_key_wait = 8;
					this.icade_btn_num = idx;
					if (idx >= 4)
					{
						if (idx == (int)this.gameLibWork.sys_save[102])
						{
							this.sys_menu_csr_select = 1;
						}
					}
					else
					{
						switch (idx)
						{
						case 0:
							this.sys_menu_csr_add_x = 0;
							this.sys_menu_csr_add_y = -1;
							break;
						case 2:
							this.sys_menu_csr_add_x = 0;
							this.sys_menu_csr_add_y = 1;
							break;
						case 3:
							this.sys_menu_csr_add_x = -1;
							this.sys_menu_csr_add_y = 0;
							break;
						case 1:
							this.sys_menu_csr_add_x = 1;
							this.sys_menu_csr_add_y = 0;
							break;
						}
					}
				}
				else
				{
					// This branch runs on every release and also on a press that arrives while
					// sys_key_flg is already non-zero. In both cases a non-zero flag becomes 3.
					if (this.sys_key_flg != 0)
					{
						this.sys_key_flg = 3;
					}
					if (idx >= 4)
					{
						// For slots 4 and up, select state 2 turns into -1 and any other value is
						// reset to 0.
						if (this.sys_menu_csr_select == 2)
						{
							this.sys_menu_csr_select = -1;
						}
						else
						{
							this.sys_menu_csr_select = 0;
						}
					}
				}
			}
		}
	}

	private void icade_buttonDown(int button)
	{
		this.icade_setState(true, button);
	}

	private void icade_buttonUp(int button)
	{
		this.icade_setState(false, button);
	}

	/// <summary>
	/// Linear search over column 0 of the table until the -1 sentinel row. Returns the first
	/// matching row, or -1 if none matches.
	/// </summary>
	private int icade_key_code_tbl_idx_get(int keyCode)
	{
		int idx = -1;
		for (int i = 0; gameSystem.icade_key_code_tbl[i][0] != -1; i++)
		{
			if ((int)gameSystem.icade_key_code_tbl[i][0] == keyCode)
			{
				idx = i;
				break;
			}
		}
		return idx;
	}

	/// <summary>
	/// Maps table key codes to a key-down this frame. Letter keys, Return and F1..F6 come from
	/// Unity input. Codes 24..27 test bits 1, 64, 8 and 128 of chk_real_ana_key_trg. Codes 28..33
	/// go to Input_GetButtonDown. Any code not listed returns false. The up and now checks below
	/// use the same mapping, so a change here must be made in all three.
	/// </summary>
	private bool key_code_event_down_chk(int code)
	{
		bool result = false;
		switch (code)
		{
		case 4:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Y);
			break;
		case 5:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.H);
			break;
		case 6:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.U);
			break;
		case 7:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.J);
			break;
		case 8:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.I);
			break;
		case 9:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.K);
			break;
		case 10:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.O);
			break;
		case 11:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.L);
			break;
		case 16:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.T);
			break;
		case 17:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.R);
			break;
		case 18:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F);
			break;
		case 19:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.N);
			break;
		case 20:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.M);
			break;
		case 21:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.P);
			break;
		case 22:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.G);
			break;
		case 23:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.V);
			break;
		case 24:
			if ((this.chk_real_ana_key_trg & 1L) != 0L)
			{
				result = true;
			}
			break;
		case 25:
			if ((this.chk_real_ana_key_trg & 64L) != 0L)
			{
				result = true;
			}
			break;
		case 26:
			if ((this.chk_real_ana_key_trg & 8L) != 0L)
			{
				result = true;
			}
			break;
		case 27:
			if ((this.chk_real_ana_key_trg & 128L) != 0L)
			{
				result = true;
			}
			break;
		case 28:
			result = this.Input_GetButtonDown(4);
			break;
		case 31:
			result = this.Input_GetButtonDown(5);
			break;
		case 29:
			result = this.Input_GetButtonDown(6);
			break;
		case 30:
			result = this.Input_GetButtonDown(7);
			break;
		case 32:
			result = this.Input_GetButtonDown(9);
			break;
		case 33:
			result = this.Input_GetButtonDown(8);
			break;
		case 34:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Return);
			break;
		case 35:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F1);
			break;
		case 36:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F2);
			break;
		case 37:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F3);
			break;
		case 38:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F4);
			break;
		case 39:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F5);
			break;
		case 40:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F6);
			break;
		}
		return result;
	}

	private bool key_code_event_up_chk(int code)
	{
		bool result = false;
		switch (code)
		{
		case 4:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Y);
			break;
		case 5:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.H);
			break;
		case 6:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.U);
			break;
		case 7:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.J);
			break;
		case 8:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.I);
			break;
		case 9:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.K);
			break;
		case 10:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.O);
			break;
		case 11:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.L);
			break;
		case 16:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.T);
			break;
		case 17:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.R);
			break;
		case 18:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F);
			break;
		case 19:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.N);
			break;
		case 20:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.M);
			break;
		case 21:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.P);
			break;
		case 22:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.G);
			break;
		case 23:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.V);
			break;
		case 24:
			// There is no separate release field for analog input, so a release is detected as a
			// bit set in chk_real_ana_key_old and clear in chk_real_ana_key.
			if ((this.chk_real_ana_key_old & 1L) != 0L && (this.chk_real_ana_key & 1L) == 0L)
			{
				result = true;
			}
			break;
		case 25:
			if ((this.chk_real_ana_key_old & 64L) != 0L && (this.chk_real_ana_key & 64L) == 0L)
			{
				result = true;
			}
			break;
		case 26:
			if ((this.chk_real_ana_key_old & 8L) != 0L && (this.chk_real_ana_key & 8L) == 0L)
			{
				result = true;
			}
			break;
		case 27:
			if ((this.chk_real_ana_key_old & 128L) != 0L && (this.chk_real_ana_key & 128L) == 0L)
			{
				result = true;
			}
			break;
		case 28:
			result = this.Input_GetButtonUp(4);
			break;
		case 31:
			result = this.Input_GetButtonUp(5);
			break;
		case 29:
			result = this.Input_GetButtonUp(6);
			break;
		case 30:
			result = this.Input_GetButtonUp(7);
			break;
		case 32:
			result = this.Input_GetButtonUp(9);
			break;
		case 33:
			result = this.Input_GetButtonUp(8);
			break;
		case 34:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Return);
			break;
		case 35:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F1);
			break;
		case 36:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F2);
			break;
		case 37:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F3);
			break;
		case 38:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F4);
			break;
		case 39:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F5);
			break;
		case 40:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F6);
			break;
		}
		return result;
	}

	/// <summary>
	/// Reports whether the key is held right now rather than an edge. icade_key_err_release_chk
	/// uses it to find slots whose release was missed.
	/// </summary>
	private bool key_code_event_now_chk(int code)
	{
		bool result = false;
		switch (code)
		{
		case 4:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.Y);
			break;
		case 5:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.H);
			break;
		case 6:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.U);
			break;
		case 7:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.J);
			break;
		case 8:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.I);
			break;
		case 9:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.K);
			break;
		case 10:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.O);
			break;
		case 11:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.L);
			break;
		case 16:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.T);
			break;
		case 17:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.R);
			break;
		case 18:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F);
			break;
		case 19:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.N);
			break;
		case 20:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.M);
			break;
		case 21:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.P);
			break;
		case 22:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.G);
			break;
		case 23:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.V);
			break;
		case 24:
			if ((this.chk_real_ana_key & 1L) != 0L)
			{
				result = true;
			}
			break;
		case 25:
			if ((this.chk_real_ana_key & 64L) != 0L)
			{
				result = true;
			}
			break;
		case 26:
			if ((this.chk_real_ana_key & 8L) != 0L)
			{
				result = true;
			}
			break;
		case 27:
			if ((this.chk_real_ana_key & 128L) != 0L)
			{
				result = true;
			}
			break;
		case 28:
			result = this.Input_GetButton(4);
			break;
		case 31:
			result = this.Input_GetButton(5);
			break;
		case 29:
			result = this.Input_GetButton(6);
			break;
		case 30:
			result = this.Input_GetButton(7);
			break;
		case 32:
			result = this.Input_GetButton(9);
			break;
		case 33:
			result = this.Input_GetButton(8);
			break;
		case 34:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.Return);
			break;
		case 35:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F1);
			break;
		case 36:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F2);
			break;
		case 37:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F3);
			break;
		case 38:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F4);
			break;
		case 39:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F5);
			break;
		case 40:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F6);
			break;
		}
		return result;
	}

	/// <summary>
	/// Column 3 chooses the event to watch for each row: 0 waits for key-down and any other value
	/// for key-up. Only the first row in table order that fired is returned, so one call yields at
	/// most one event.
	/// </summary>
	private int icade_key_idx_get()
	{
		int idx = -1;
		for (int i = 0; gameSystem.icade_key_code_tbl[i][0] != -1; i++)
		{
			if (gameSystem.icade_key_code_tbl[i][3] == 0)
			{
				if (this.key_code_event_down_chk((int)gameSystem.icade_key_code_tbl[i][0]))
				{
					idx = i;
					break;
				}
			}
			else if (this.key_code_event_up_chk((int)gameSystem.icade_key_code_tbl[i][0]))
			{
				idx = i;
				break;
			}
		}
		return idx;
	}

	private int icade_key_code_idx_get(int id)
	{
		// Column 2 gives the slot directly unless bit 4096 is set. In that case the low 12 bits
		// are a sys_save index that holds the slot. Example: 4096 | 102 reads sys_save[102].
		int btn = (int)gameSystem.icade_key_code_tbl[id][2];
		if ((btn & 4096) != 0)
		{
			btn &= 4095;
			btn = (int)this.gameLibWork.sys_save[btn];
		}
		return btn;
	}

	/// <summary>
	/// For rows that release on key-up, finds slots that are still held with that row's type bit
	/// set even though the key is no longer down, and releases them. keptMask makes any still-held
	/// row win for its slot. Example: rows of type 0 and type 1 both map to slot 5. If key 0 is up
	/// but key 1 is held, the slot is kept.
	/// </summary>
	private void icade_key_err_release_chk()
	{
		int i = 0;
		int btn = 0;
		int bit = 0;
		int keptMask = 0;
		int releaseMask = 0;
		while (gameSystem.icade_key_code_tbl[i][0] != -1)
		{
			if (gameSystem.icade_key_code_tbl[i][1] == 1 && gameSystem.icade_key_code_tbl[i][3] == 1)
			{
				btn = this.icade_key_code_idx_get(i);
				int type = (int)gameSystem.icade_key_code_tbl[i][4];
				if (this.icade_button_selected[btn] && (this.icade_button_type[btn] & 1 << type) != 0)
				{
					bit = 1 << btn;
					if ((keptMask & bit) == 0 && !this.key_code_event_now_chk((int)gameSystem.icade_key_code_tbl[i][0]))
					{
						// type_now ends up as the type of the last row marked for release. The
						// release clears the slot's whole type mask anyway.
						this.icade_button_type_now = (short)type;
						releaseMask |= bit;
					}
					else
					{
						keptMask |= bit;
						releaseMask &= ~bit;
					}
				}
			}
			i++;
		}
		if (releaseMask != 0)
		{
			i = 0;
			while (i < 12)
			{
				if ((releaseMask & 1 << i) != 0)
				{
					this.icade_buttonUp(1 << i);
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Per-frame entry point: takes at most one table event and turns it into a press or release of
	/// its slot. The row's type is set before dispatch so that icade_setState records the right
	/// type bit. When no event fired, it looks instead for releases that were missed.
	/// </summary>
	public void icade_key_event_chk()
	{
		int idx = this.icade_key_idx_get();
		if (idx >= 0)
		{
			int button = this.icade_key_code_idx_get(idx);
			this.icade_button_type_now = (short)gameSystem.icade_key_code_tbl[idx][4];
			if (gameSystem.icade_key_code_tbl[idx][1] == 0)
			{
				this.icade_buttonDown(1 << button);
			}
			else
			{
				this.icade_buttonUp(1 << button);
			}
		}
		else
		{
			this.icade_key_err_release_chk();
		}
		// This is set only after the dispatch above, so an event seen on the first call, while
		// icade_active is still false, is dropped by icade_setState.
		if (!this.icade_active)
		{
			this.icade_active = true;
		}
	}
}
