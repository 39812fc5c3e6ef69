// The game's small index and flag types, with the members the code names.

// SID: skill numbers (skill_data_tbl rows) and one sys_save index; const so sys_save[SID.x] needs no cast.
public static class SID {
	public const int BattleSpeedUp = 22;		// sys_save: battle effects on (same index as KEY_DIR_8)
	public const int Botan_Kaihuku = 0;		// first skill of the command-2 range (below 87)
	public const int Chr2_128_MeteoEX = 87;		// 87..150 is the command-9 range
	public const int Mahou_Str_Kaihi = 151;		// first skill after it
}

// CND: index into kakin_hensu (the paid-point balance read by sint_get)
public enum CND {
	gold = 0,
}

// MODE: gamPha values
public enum MODE {
	btl_field_index = 34,		// pha_btl
	rank_movie_index = 47,		// pha_btl_end_ini
	loc_index = 49,			// pha_btl_retry_ini
}

// FLG: scr_flg indices
public enum FLG {
	セーブ禁止 = 141,
	ゲームオーバー中 = 142,		// 2: the battle may be ended from the game-over screen
}

// HEN: scr_hensu indices
public enum HEN {
	抽出Max = 305,
	現在のボス番号 = 317,
}

// STAT: btl_chr_stat bits
public enum STAT {
	RATION = 0x00004000,		// floating, set with CHRFLG2.STICK
}

// SAVEVAR: scr_hensu counters kept by Update_Counter
public enum SAVEVAR {
	CNT_BTLCONT = 1075,
	CNT_BTLWIN = 1099,
}

// CHRFLG1..3: btl_chr_flg, btl_chr_flg2, btl_chr_flg3 bits
public enum CHRFLG1 {
	DELWAIT = 0x00200000,
	DMMAD = 0x00800000,
	GLASSMASK = 0x10000000,
}

public enum CHRFLG2 {
	STICK = 0x00000004,		// floating
	SECRET = 0x00400000,		// large rare enemy; kept by btl_chr_clear
	GLASSMASK = 0x01000000,		// small rare enemy (blue); kept by btl_chr_clear
	SEALCUSTOM = 0x08000000,	// kept by btl_chr_clear
	DRAGONICON = 0x40000000,
}

public enum CHRFLG3 {
	YINYANG = 0x00000004,
	AOYASHI = 0x00000008,
	NO_DEATH = 0x00000010,
	MADMADDO = 0x04000000,		// ghost bound to madmaddo_idx
}

// BATTLE_TARGET: skill_data_tbl column 8 codes of skills whose target never changes
public enum BATTLE_TARGET {
	SraightAll = 274,
	Extra_inferno,
	Name_flare,
	Perfect_gate,
	Con_trass,
	Cardinal,
	Cosmic,
	Out_logi,
	Crimson,
	Meteo_ex,
	Intention,
	Alice_idle,
	Punish_stab,
}

public static class Defines {
	public const int SCREEN_WIDTH = 960;
	public const int SCREEN_HEIGHT = 640;
	public const int OBJ_DATA_MAX = 100;		// cobj_data_obj slots (shadows at 60..65)
	public const int TEX_MAX = 200;			// tex_tbl slots (font atlases at 198, 199)
}
