using UnityEngine;

public partial class gameSystem
{

	// KEY_DIR_n stands for the number n + 14 (see gameSystem.partial.cs); it also names the
	// sys_key_req button index n + 14, whose joy bit is _KEY_DIR_n = 1L << (n + 14).
	public  const int KEY_DIR_5 = 0x000013;
	public  const int KEY_DIR_8 = 0x000016;
	public  const int KEY_DIR_9 = 0x000017;
	public  const int KEY_DIR_12 = 0x00001a;
	public  const int KEY_DIR_17 = 0x00001f;
	public  const int KEY_DIR_18 = 0x000020;
	public  const int KEY_DIR_19 = 0x000021;
	public  const int KEY_DIR_20 = 0x000022;
	public  const int KEY_DIR_21 = 0x000023;
	public  const int KEY_DIR_22 = 0x000024;
	public  const int KEY_DIR_23 = 0x000025;
	public  const int KEY_DIR_24 = 0x000026;
	public  const int KEY_DIR_25 = 0x000027;
	public  const int KEY_DIR_26 = 0x000028;
	public  const int KEY_DIR_27 = 0x000029;
	public  const int KEY_DIR_28 = 0x00002a;
	public  const int KEY_DIR_29 = 0x00002b;
	public  const int KEY_DIR_30 = 0x00002c;
	public  const int KEY_DIR_31 = 0x00002d;
	public  const int KEY_DIR_MENU = 0x00002e;
	public  const int KEY_DIR_ASTER = 0x00002f;
	public  const int KEY_DIR_SHARP = 0x000030;
	public  const int KEY_DIR_MOVE = 0x000031;
	public  const int KEY_DIR_ANA_ALL = 0x000032;
	public  const int KEY_DIR_ANA_ALL2 = 0x000033;
	public  const int KEY_DIR_ANA_ALL3 = 0x000034;
	public  const int KEY_DIR_ANA_ALL4 = 0x000035;
	public  const int KEY_SENSOR_INIT = 0x000036;
	public  const int KEY_DIR_ALL = 0x000037;
	public  const int KEY_DIR_MAX = 0x000038;
	public  const int USER_KEY_BUTTON_MAX = 0x000040;
	public  const int KEY_ALL_WORK_IDX = 120;		// sys_button_key rows

	// joy bits: 1 up, 8 down, 64 right, 128 left, 256 cancel, 1024 decide;
	// bit n + 14 is the touch button n + 14 (choice n).
	public  const long DEF_KEY_UP = 0x0001;
	public  const long DEF_KEY_DOWN = 0x0008;
	public  const long DEF_KEY_RIGHT = 0x0040;
	public  const long DEF_KEY_LEFT = 0x0080;
	public  const long DEF_KEY_MOVE = DEF_KEY_UP | DEF_KEY_DOWN | DEF_KEY_RIGHT | DEF_KEY_LEFT;
	public  const long KEY_DIR_SOFT1 = 0x0100;
	public  const long KEY_DIR_SELECT = 0x0400;
	public  const long PAD_KEY_DIR_SELECT = 0x0400;
	public  const long KEY_ENTER = 0x0400;
	public  const long KEY_LEFT_CLICK = 0x4000;
	public  const long _KEY_DIR_SOFT1 = 0x0100;
	public  const long _KEY_DIR_SELECT = 0x0400;
	public  const long _KEY_DIR_SC_UP = 1L << KEY_DIR_SC_UP;
	public  const long _KEY_DIR_SC_DN = 1L << KEY_DIR_SC_DN;
	public  const long _KEY_DIR_0 = 1L << 14;
	public  const long _KEY_DIR_1 = 1L << KEY_DIR_1;
	public  const long _KEY_DIR_2 = 1L << KEY_DIR_2;
	public  const long _KEY_DIR_3 = 1L << KEY_DIR_3;
	public  const long _KEY_DIR_4 = 1L << KEY_DIR_4;
	public  const long _KEY_DIR_5 = 1L << KEY_DIR_5;
	public  const long _KEY_DIR_6 = 1L << KEY_DIR_6;
	public  const long _KEY_DIR_8 = 1L << KEY_DIR_8;
	public  const long _KEY_DIR_9 = 1L << KEY_DIR_9;
	public  const long _KEY_DIR_14 = 1L << KEY_DIR_14;
	public  const long _KEY_DIR_15 = 1L << KEY_DIR_15;
	public  const long _KEY_DIR_16 = 1L << KEY_DIR_16;
	public  const long _KEY_DIR_17 = 1L << KEY_DIR_17;
	public  const long _KEY_DIR_19 = 1L << KEY_DIR_19;
	public  const long _KEY_DIR_20 = 1L << KEY_DIR_20;
	public  const long _KEY_DIR_21 = 1L << KEY_DIR_21;
	public  const long _KEY_DIR_MENU = 1L << KEY_DIR_MENU;
	public  const long _KEY_DIR_MOVE = 1L << KEY_DIR_MOVE;
	public  const long _KEY_DIR_ANA_ALL2 = 1L << KEY_DIR_ANA_ALL2;
	public  const long _KEY_DIR_ANA_ALL3 = 1L << KEY_DIR_ANA_ALL3;
	public  const long _KEY_DIR_ANA_ALL4 = 1L << KEY_DIR_ANA_ALL4;
	public  const long _KEY_DIR_NUM = 0x3ffc000L;		// choices 0..11
	public  const int _KEY_DIR_DOWN_R = KEY_DIR_2;		// button index of the licence view
	public  const int KEY_LADDER = KEY_DIR_10;		// button index of the contact button

	// Touch button states (sys_button_set_idx, key_on_proc modes) and camera-key tags.
	public  const int SYS_KEY_BUTTON_ON = 0x0100;
	public  const int SYS_KEY_BUTTON_MOVE = SYS_KEY_BUTTON_ON | SYS_KEY_BUTTON_OFF;
	public  const int SYS_KEY_BUTTON_MOVE_END = 0x0400;
	public  const int SYS_TOUCH_MAX = 32;		// touch events kept per frame
	public  const int TOUCH_CTRL_MAX = 3;

	// Pad sectors in 4096ths of a turn, straight and diagonal, as the stick in dim_key_move_ctrl
	// uses them: 4 * (607 + 417) = 4096.
	public  const int E_DIR_4DIR = 607;
	public  const int E_DIR_8DIR = 417;
	public  const float PI = 3.14159265f;
	public  const int BFIXED = 4096;		// fix_mul / fix_div unit

	public  const int FONT_MIN = 18;
	public  const int FONT_NORMAL = 24;
	public  const int FONT_NAME = 28;
	public  const int FONT_BIG = 32;

	public  const int CPT_STK_TEST = 0x00100000;		// cptDrw: paid shop shown
	public  const int FILE_IMG_SYS03 = KEY_DIR_SHARP;		// image slot of sys03
	public  const int IMG_ALPHA_ADD = KEY_DIR_6;
	public  const int IMG_ALPHA_8B = KEY_DIR_12;
	public  const int MENU_SND_PAGE_MOVE = KEY_DIR_9;
	public  const int MENU_SND_BUTTON_OK = KEY_DIR_8;
	public  const int SD_SID_CURSOR2 = KEY_DIR_8;
	public  const int SD_SID_ENTER = KEY_DIR_9;
	public  const int HENSU_SHOP_KAKUSHIN_LVUP = 5820;		// scr_hensu: gacha level counters
	public  const int HENSU_SHOP_KAKUSHIN_LVUP2 = 5821;
	public  const int GATYA_KAKUSHIN_01_LEVEL_MAX = 30;
	// page_window_touch_ctrl of the gacha list: y 23, slot width 28, pitch 36.
	public  const int SA_STR_SHIFT = 8;
	public  const int SA_CHECK_INTBASE = KEY_DIR_9 << SA_STR_SHIFT;
	public  const int KAKIN_GATYA_LIST_YL = KEY_DIR_14;
	public  const int WINDOW_TOUCH_CLICK_Y_LINE_06 = KEY_DIR_22;

	readonly int ONE_PAGE_SAVE = 10;		// most pages the page indicator shows

	// Touch event codes and touch-key constants of the key system.
	enum fNum_Key
	{
		TOUCH_PRESS = 0,			// onTouchEventSub ev: 0 down, 1 up, 2 move (its thinning is for 2)
		TOUCH_RELEASE = 1,
		TOUCH_MOVE = 2,
		SYS_TOUCH_NEW = -2,			// sys_key_req: mark every area for release
		KEY_SFT_ATK = 0x12,			// sys_window_flg bits
		KEY_SFT_DER = 0x40,
		SYS_SOFT1 = 0x100,			// joy bit of the cancel key
	}

	enum fNum_SysKey
	{
		SYS_TOUCH_RESET = -3,		// sys_key_req: release the marked areas
		SYS_KEY_SC_DN = KEY_DIR_SC_DN,
	}

	enum fNum_SysKeyBtn
	{
		SYS_KEY_BTN_MAP = 10,		// button index of the map button
		SYS_KEY_BTN_MOVE = KEY_DIR_MOVE,
		SYS_KEY_BTN_ANALOG = 5,		// tag kept out of the pad cursor
	}

	enum fNum_game_Key
	{
		SAVE_BUTTON_TYPE = 28,		// sys_save indices
		SAVE_KEYMETHOD = 31,
	}

	enum fNum_If_Button
	{
		SYS_BUTTON_ON = SYS_KEY_BUTTON_ON,		// sys_save bytes loaded and saved
	}

	// monster_dat_tbl[][KEY_DIR_7] flag
	enum QADATA1
	{
		CUSTOM = 0x0800,
	}

	// equipment effect numbers for soubi_kouka_chk
	enum skillAcEffect
	{
		AniRyac = 160,
		FlyDown = 161,
		Investigator = 162,
		MerAce = 163,
	}

	// analytics index
	enum unityID
	{
		moveMode = 60,
	}
}
