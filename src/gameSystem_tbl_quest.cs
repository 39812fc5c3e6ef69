public partial class gameSystem
{
	// least hunter rank, icon, exp row
	public static int[][] quest_data_tbl = new int[][]
	{
		new int[] { 0, 0, 1 }, new int[] { 0, 1, 1 }, new int[] { 1, 2, 1 }, new int[] { 0, 0, 1 },
		new int[] { 0, 0, 1 },
	};

	public static string[] quest_name_tbl = new string[]
	{
		"スライム退治", "薬草あつめ", "ゴブリン討伐", "旅立ち", "討伐依頼",
	};

	public static string[] quest_mini_setumei_tbl = new string[]
	{
		"スライムを倒そう。", "やくそうを集めよう。", "ゴブリンを倒そう。", "村を出よう。", "魔物を倒そう。",
	};

	// lines; row 4 is the generated quests' template (auto_quest_use_map): map and monster go into
	// line 0, the count into line 1
	public static string[][] quest_setumei_tbl = new string[][]
	{
		new string[] { "スライムを倒してください。", "", "" },
		new string[] { "やくそうを集めてください。", "", "" },
		new string[] { "ゴブリンを倒してください。", "", "" },
		new string[] { "村を出て草原へ向かおう。", "", "" },
		new string[] { "{0}に出る{1}を", "{0}匹倒してください。", "報酬が出ます。" },
	};

	// quest order of the story list and the quest list (neither empty; the board lists both, so no
	// quest is in two)
	public short[][] quest_narabi_tbl = new short[][]
	{
		new short[] { 3 }, new short[] { 0, 1, 2 },
	};

	// board conditions (operator << 28 | index << 16 | value), all must hold; none means never shown.
	// 0x101A0000: scr_hensu[26] (hunter rank) >= 0
	public static int[][] quest_make_tbl = new int[][]
	{
		new int[] { 0x101A0000 }, new int[] { 0x101A0000 }, new int[] { 0x101A0000 }, new int[] { },
		new int[] { },
	};

	// reward item, count pairs
	public static int[][] quest_housyu_tbl = new int[][]
	{
		new int[] { 0, 3 }, new int[] { 1, 2 }, new int[] { 2, 1 }, new int[] { }, new int[] { },
	};

	// map of each quest
	public static int[,] quest_map_data_tbl = new int[,]
	{
		{ 2 }, { 2 }, { 3 }, { 2 }, { 2 },
	};

	// area name per map
	public static string[] quest_map_str = new string[]
	{
		"", "はじまりの村", "草原", "森", "", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "",
	};

	// points for each hunter rank; 99999 ends
	public static int[] quest_up_tbl = new int[]
	{
		0, 10, 30, 60, 100, 150, 210, 280, 99999,
	};

	public static string[] hunter_rank_str = new string[]
	{
		"F", "E", "D", "C", "B", "A", "S", "SS",
		"SSS",
	};

	// map, mode, chance, spread, n (monster, exp, chance) triples, m (item, chance) pairs
	public static int[][] hunt_auto_tbl = new int[][]
	{
		new int[] { 2, 0, 100, 1, 1, 0, 10, 100, 1, 0, 50 },
	};

	// map, x, y, facing, scr_hensu index (-1 none), value
	public static short[,] home_map_data_tbl = new short[,]
	{
		{ 1, 5, 5, 0, -1, 0 }, { 1, 5, 5, 0, -1, 0 }, { 1, 5, 5, 0, -1, 0 }, { 1, 5, 5, 0, -1, 0 },
	};

	public static int[,] home_point_pos_tbl = new int[,]
	{
		{ 300, 200 }, { 500, 240 }, { 400, 360 }, { 600, 320 },
	};

	public static int[,] home_point_win_tbl = new int[,]
	{
		{ -60, 40 }, { -60, 100 }, { -60, 160 }, { -60, 220 },
	};

	// [7] [8] values, [9] frames, [10] image, [12] name
	public static int[][] bos_war_item_stat_tbl = new int[][]
	{
		new int[] { 0, 0, 0, 0, 0, 0, 0, 10, 0, 300, 0, 0, 0 }, new int[] { 0, 0, 0, 0, 0, 0, 0, 10, 0, 300, 0, 0, 1 },
		new int[] { 0, 0, 0, 0, 0, 0, 0, 10, 0, 300, 0, 0, 2 }, new int[] { 0, 0, 0, 0, 0, 0, 0, 10, 0, 300, 0, 0, 3 },
		new int[] { 0, 0, 0, 0, 0, 0, 0, 10, 0, 300, 0, 0, 4 },
	};

	public static string[] bos_war_item_name_tbl = new string[]
	{
		"攻撃アップ", "防御アップ", "速さアップ", "回復", "無敵",
	};

	// event battles that allow escape
	public static int[] eve_btl_esc_tbl = new int[]
	{
		-1,
	};
}
