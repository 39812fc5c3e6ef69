public partial class gameSystem
{
	// name characters: A-Z 0-25, a-z 26-51, digits and signs 52-66, hiragana 67-147, katakana 148-228, accented capitals 229-252 and small letters 253-276
	public string name_str_tbl = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-!?. あいうえおかきくけこさしすせそたちつてとなにぬねのはひふへほまみむめもやゆよらりるれろわをんがぎぐげござじずぜぞだぢづでどばびぶべぼぱぴぷぺぽぁぃぅぇぉっゃゅょーアイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワヲンガギグゲゴザジズゼゾダヂヅデドバビブベボパピプペポァィゥェォッャュョーÀÁÂÄÇÈÉÊËÌÍÎÏÑÒÓÔÖÙÚÛÜÝŒàáâäçèéêëìíîïñòóôöùúûüýœ";

	// per input mode and button: the characters one press cycles through
	public short[][][] name_input_btn_tbl = new short[][][]
	{
		new short[][] { new short[] { 0, 1, 2 }, new short[] { 3, 4, 5 }, new short[] { 6, 7, 8 }, new short[] { 9, 10, 11 }, new short[] { 12, 13, 14 }, new short[] { 15, 16, 17, 18 }, new short[] { 19, 20, 21 }, new short[] { 22, 23, 24, 25 } },
		new short[][] { new short[] { 26, 27, 28 }, new short[] { 29, 30, 31 }, new short[] { 32, 33, 34 }, new short[] { 35, 36, 37 }, new short[] { 38, 39, 40 }, new short[] { 41, 42, 43, 44 }, new short[] { 45, 46, 47 }, new short[] { 48, 49, 50, 51 } },
		new short[][] { new short[] { 52, 53, 54, 55, 56 }, new short[] { 57, 58, 59, 60, 61 }, new short[] { 62, 63, 64, 65, 66 } },
		new short[][] { new short[] { 67, 68, 69, 70, 71 }, new short[] { 72, 73, 74, 75, 76 }, new short[] { 77, 78, 79, 80, 81 }, new short[] { 82, 83, 84, 85, 86 }, new short[] { 87, 88, 89, 90, 91 }, new short[] { 92, 93, 94, 95, 96 }, new short[] { 97, 98, 99, 100, 101 }, new short[] { 102, 103, 104 }, new short[] { 105, 106, 107, 108, 109 }, new short[] { 110, 111, 112 } },
		new short[][] { new short[] { 148, 149, 150, 151, 152 }, new short[] { 153, 154, 155, 156, 157 }, new short[] { 158, 159, 160, 161, 162 }, new short[] { 163, 164, 165, 166, 167 }, new short[] { 168, 169, 170, 171, 172 }, new short[] { 173, 174, 175, 176, 177 }, new short[] { 178, 179, 180, 181, 182 }, new short[] { 183, 184, 185 }, new short[] { 186, 187, 188, 189, 190 }, new short[] { 191, 192, 193 } },
		// mode 5, the panel of column 4's row 2 (pages of 15): the voiced, half-voiced and small kana and ー
		new short[][] { new short[] { 113 }, new short[] { 114 }, new short[] { 115 }, new short[] { 116 }, new short[] { 117 }, new short[] { 118 }, new short[] { 119 }, new short[] { 120 }, new short[] { 121 }, new short[] { 122 }, new short[] { 123 }, new short[] { 124 }, new short[] { 125 }, new short[] { 126 }, new short[] { 127 }, new short[] { 128 }, new short[] { 129 }, new short[] { 130 }, new short[] { 131 }, new short[] { 132 }, new short[] { 133 }, new short[] { 134 }, new short[] { 135 }, new short[] { 136 }, new short[] { 137 }, new short[] { 138 }, new short[] { 139 }, new short[] { 140 }, new short[] { 141 }, new short[] { 142 }, new short[] { 143 }, new short[] { 144 }, new short[] { 145 }, new short[] { 146 }, new short[] { 147 } },
	};

	/// <summary>
	/// Button labels for each input mode, parallel to name_input_btn_tbl, which gives the same mode
	/// and button the characters a press cycles through. Mode 0's "PQRS" is button 5, which cycles
	/// indices 15-18 of name_str_tbl (P, Q, R, S). Mode 2's "0-4" covers 52-56, and "-!?" covers
	/// 62-66, so that button also reaches the last two of its five characters, which its label does
	/// not show. Mode 5 label i pairs with the single index 113 + i, so "が" at 0 is 113 and "ー" at
	/// 34 is 147.
	/// </summary>
	public string[][] name_input_btn_str_tbl = new string[][]
	{
		new string[] { "ABC", "DEF", "GHI", "JKL", "MNO", "PQRS", "TUV", "WXYZ" },
		new string[] { "abc", "def", "ghi", "jkl", "mno", "pqrs", "tuv", "wxyz" },
		new string[] { "0-4", "5-9", "-!?" },
		new string[] { "あ", "か", "さ", "た", "な", "は", "ま", "や", "ら", "わ" },
		new string[] { "ア", "カ", "サ", "タ", "ナ", "ハ", "マ", "ヤ", "ラ", "ワ" },
		new string[] { "が", "ぎ", "ぐ", "げ", "ご", "ざ", "じ", "ず", "ぜ", "ぞ", "だ", "ぢ", "づ", "で", "ど", "ば", "び", "ぶ", "べ", "ぼ", "ぱ", "ぴ", "ぷ", "ぺ", "ぽ", "ぁ", "ぃ", "ぅ", "ぇ", "ぉ", "っ", "ゃ", "ゅ", "ょ", "ー" },
	};

	// column 0 of the grid, rows 0-3 (name_input_ctrl): modes 0-2, then "ret", drawn 削除, deletes
	public string[] name_input_str_tbl = new string[]
	{
		"ABC", "abc", "0-9", "ret",
	};

	// column 4, rows 0-3: modes 3 and 4, the mode 5 panel, then OK
	public string[] name_input_str2_tbl = new string[]
	{
		"かな", "カナ", "゛゜小", "決定",
	};

	// the panel's side buttons (selUse 0-3): page back, page on, back to the grid, delete
	public string[] name_input_str3_tbl = new string[]
	{
		"前へ", "次へ", "戻る", "削除",
	};

	/// <summary>
	/// One name per index 0-7, eight in all, the same count as the "1人目" to "8人目" answers of the
	/// eight-way pickers in menu_sel_ans_str_tbl. Being static, it is shared by every gameSystem
	/// instance. An index of 8 or more throws IndexOutOfRangeException.
	/// </summary>
	public static string[] chr_name_tbl = new string[]
	{
		"アレン", "リナ", "ガルド", "ミオ", "カイ", "セラ", "ドルフ", "ノア",
	};

	// question lines of each confirm window
	public string[][] menu_sel_str_tbl = new string[][]
	{
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "タイトルに戻りますか？", "" },
		new string[] { "回復しますか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "音量を初期値に戻しますか？", "" },
		new string[] { "設定を初期値に戻しますか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "使いますか？", "" },
		new string[] { "使いますか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "{0}へ移動しますか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "キャラを選んでください。", "" },
		new string[] { "キャラを選んでください。", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "キャラを選んでください。", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "成長剤を{0}個使いますか？", "" },
		new string[] { "{0}ANPを使いますか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
		new string[] { "よろしいですか？", "" },
	};

	// answers of each confirm window, in the order drawn: はい sits on the button whose answer does what is
	// asked (most windows act on answer 1, or draw selAsk 0 as button 1 by (selAsk + 1) & 1; 59 acts on 0)
	public string[][] menu_sel_ans_str_tbl = new string[][]
	{
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "1人目", "2人目", "3人目", "4人目", "5人目", "6人目", "7人目", "8人目" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "並び替え", "作戦" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "いいえ", "はい" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "ストーリー", "クエスト" },	// 21, 29: tab labels (tactics menu, quest memo)
		new string[] { "1人目", "2人目", "3人目", "4人目", "5人目", "6人目", "7人目", "8人目" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "%P" },	// 33, 34, 49: the custom menu's character pickers (icons)
		new string[] { "%P" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "1人目", "2人目", "3人目", "4人目", "5人目", "6人目", "7人目", "8人目" },
		new string[] { "はい", "いいえ" },
		new string[] { "いいえ", "はい" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "%P" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい", "スキル" },	// 57: 0 cancels, 1 sets the crystal, 2 opens its skills
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "はい", "いいえ" },
		new string[] { "いいえ", "はい" },
		new string[] { "はい", "いいえ" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "はい", "いいえ" },
	};

	// [1] is the top button
	public static string[] ask_str = new string[]
	{
		"いいえ", "はい",
	};

	/// <summary>
	/// Holds the same two answers as ask_str in the opposite order, so はい is [0] here and いいえ is
	/// [1]. Which table a window uses decides which stored answer value means yes, so swapping one
	/// for the other inverts the result the caller acts on.
	/// </summary>
	public static string[] ask_str2 = new string[]
	{
		"はい", "いいえ",
	};

	/// <summary>
	/// Three choices; by sel_btn_pos_tbl's count - 2 rule they take row 1: x 180, button width 280,
	/// step 320. Taking the step per button, that puts the three buttons at 180, 500 and 820. The
	/// choice index a caller receives matches this order: 0 for 復活する, 1 for リトライ, 2 for タイトルへ.
	/// </summary>
	public static string[] retry_str = new string[]
	{
		"復活する", "リトライ", "タイトルへ",
	};

	// choice layouts by count - 2: x, button width, step
	public static int[,] sel_btn_pos_tbl = new int[,]
	{
		{ 180, 280, 320 }, { 180, 280, 320 },
		{ 80, 240, 270 }, { 40, 200, 220 },
		{ 20, 170, 185 }, { 10, 140, 155 },
		{ 10, 120, 132 }, { 10, 100, 115 },
	};

	// line orders for shuffled choices
	public static int[][] rnd_sel_tbl = new int[][]
	{
		new int[] { 0, 1, 2, 3 }, new int[] { 1, 0, 2, 3 }, new int[] { 2, 0, 1, 3 }, new int[] { 1, 2, 0, 3 },
		new int[] { 0, 2, 1, 3 }, new int[] { 2, 1, 0, 3 }, new int[] { 3, 1, 2, 0 }, new int[] { 1, 3, 0, 2 },
	};

	// per shop: plate, buy, sell, other
	public string[,] shop_sel_msg_tbl = new string[,]
	{
		{ "いらっしゃい！", "何を買うかい？", "何を売るかい？", "ほかに用はあるかい？" },
		{ "いらっしゃい！", "何を買うかい？", "何を売るかい？", "ほかに用はあるかい？" },
		{ "いらっしゃい！", "何を買うかい？", "何を売るかい？", "ほかに用はあるかい？" },
		{ "いらっしゃい！", "何を買うかい？", "何を売るかい？", "ほかに用はあるかい？" },
		{ "いらっしゃい！", "何を買うかい？", "何を売るかい？", "ほかに用はあるかい？" },
		{ "いらっしゃい！", "何を買うかい？", "何を売るかい？", "ほかに用はあるかい？" },
		{ "いらっしゃい！", "何を買うかい？", "何を売るかい？", "ほかに用はあるかい？" },
		{ "いらっしゃい！", "何を買うかい？", "何を売るかい？", "ほかに用はあるかい？" },
	};

	// two answers per choice page, per speaker
	public static string[][] pre_response_tbl = new string[][]
	{
		new string[] { "そうだね。", "ちがうよ。", "たのむ。", "まかせて。" },
		new string[] { "そうだね。", "ちがうよ。", "たのむ。", "まかせて。" },
		new string[] { "そうだね。", "ちがうよ。", "たのむ。", "まかせて。" },
		new string[] { "そうだね。", "ちがうよ。", "たのむ。", "まかせて。" },
		new string[] { "そうだね。", "ちがうよ。", "たのむ。", "まかせて。" },
		new string[] { "そうだね。", "ちがうよ。", "たのむ。", "まかせて。" },
		new string[] { "そうだね。", "ちがうよ。", "たのむ。", "まかせて。" },
		new string[] { "そうだね。", "ちがうよ。", "たのむ。", "まかせて。" },
	};

	/// <summary>
	/// The title menu's five entries; an entry's position is the index that identifies that choice.
	/// Adding, removing or reordering an entry moves every later entry's index.
	/// </summary>
	public static string[] title_str_tbl = new string[]
	{
		"はじめから", "つづきから", "オプション", "ヘルプ", "サウンドテスト",
	};

	/// <summary>
	/// Five int values written as six hex digits each, so every value fits in 24 bits. The table is
	/// static and indexed 0-4; an index of 5 or more throws IndexOutOfRangeException.
	/// </summary>
	public static int[] top_msg_col_tbl = new int[]
	{
		0xffffff, 0xffff00, 0xff8080, 0x80ff80, 0x80c0ff,
	};

	/// <summary>
	/// Nine numbers, 0 to 8, one per name in sound_test_str_tbl; entry i pairs with name i. As
	/// shown, each number equals its own position, so adding a tenth name needs a matching tenth
	/// number here or the two tables fall out of step.
	/// </summary>
	public static short[] sound_test_num_tbl = new short[]
	{
		0, 1, 2, 3, 4, 5, 6, 7, 8,
	};

	/// <summary>
	/// Nine labels, each paired by position with sound_test_num_tbl, so "タイトル" pairs with 0 and
	/// "エンディング" with 8. Both tables must keep the same length and order.
	/// </summary>
	public static string[] sound_test_str_tbl = new string[]
	{
		"タイトル", "フィールド", "町", "ダンジョン", "戦闘",
		"ボス戦", "勝利", "イベント", "エンディング",
	};

	// title, message
	public string[][] notify_achievement_tbl = new string[][]
	{
		new string[] { "実績解除", "はじめての戦闘に勝った。" },
		new string[] { "実績解除", "はじめての戦闘に勝った。" },
		new string[] { "実績解除", "はじめての戦闘に勝った。" },
		new string[] { "実績解除", "はじめての戦闘に勝った。" },
	};

	/// <summary>
	/// Three lines, held in display order; a caller walking the array from 0 shows them top to
	/// bottom.
	/// </summary>
	public static string[] shokai_msg_str = new string[]
	{
		"ようこそ！",
		"このゲームは王道のRPGです。",
		"冒険の旅に出かけましょう。",
	};

	/// <summary>
	/// The two lines of the analytics question. The answers are in analytics_qes_str, where the
	/// chosen position is also the stored value, so いいえ at 0 stores 0 and はい at 1 stores 1.
	/// </summary>
	public static string[] analytics_qes_msg_str = new string[]
	{
		"アプリの品質向上のため",
		"利用状況の情報を送信してもよろしいですか？",
	};

	// option 0 stores 0 (analytics off), option 1 stores 1 (on)
	public static string[] analytics_qes_str = new string[]
	{
		"いいえ", "はい",
	};

	/// <summary>
	/// The Japanese two-line agreement prompt. e_eula_qes_msg_str holds the same prompt in English
	/// with the same line count, so either table can be drawn with the same line index 0 or 1.
	/// </summary>
	public static string[] eula_qes_msg_str = new string[]
	{
		"利用規約とプライバシーポリシーを",
		"お読みのうえ、同意してください。",
	};

	/// <summary>
	/// The English twin of eula_qes_msg_str, line for line. Keep both at two lines: a loop sized by
	/// one table and reading the other would go out of range if their lengths differ.
	/// </summary>
	public static string[] e_eula_qes_msg_str = new string[]
	{
		"Please read the Terms of Use and",
		"the Privacy Policy, and agree to them.",
	};

	/// <summary>
	/// The agreement answers in the same order as ask_str and analytics_qes_str: refusal at 0,
	/// acceptance at 1. Agreeing therefore yields 1, consistent with those tables.
	/// </summary>
	public static string[] eula_qes_str = new string[]
	{
		"同意しない", "同意する",
	};

	/// <summary>
	/// The English answers in the same order as eula_qes_str, Disagree at 0 and Agree at 1, so the
	/// index a choice returns means the same in both languages.
	/// </summary>
	public static string[] e_eula_qes_str = new string[]
	{
		"Disagree", "Agree",
	};

	/// <summary>
	/// Labels for the two documents the agreement prompt names: 0 is the terms of use, 1 the
	/// privacy policy. e_eula_pp_str holds the same pair in English at the same indices.
	/// </summary>
	public static string[] eula_pp_str = new string[]
	{
		"利用規約", "プライバシーポリシー",
	};

	/// <summary>
	/// The English pair for eula_pp_str, in the same order, so index 0 is always the terms and
	/// index 1 the privacy policy in either language.
	/// </summary>
	public static string[] e_eula_pp_str = new string[]
	{
		"Terms of Use", "Privacy Policy",
	};

	// colour, line
	public static string[][] prologue2_str = new string[][]
	{
		new string[] { "0", "遠い昔、この世界には" },
		new string[] { "0", "古代の力が眠っていた。" },
		new string[] { "1", "そして今、新たな冒険が始まる。" },
	};

	// image per prologue step, -1 none
	public static int[][][] prologue_img_tbl = new int[][][]
	{
		new int[][] { new int[] { -1 } },
		new int[][] { new int[] { -1 } },
	};

	// option rows; rows 0 (BGM, sys_save[2]) and 1 (sound effects, sys_save[KEY_DIR_12]) are volume gauges,
	// 2 resets volumes, 8 opens the settings screen, 18 the sound test; 21 the difficulty (row 6);
	// 22 opens the iCade settings (gamPha 58) from the title, its slot KEY_DIR_4 (ICADE調整) stays 0
	public static string[] opt_idx_str = new string[]
	{
		"BGM", "効果音", "音量リセット", "バトル演出", "ミニマップ", "16方向移動", "メッセージ速度",
		"操作モード", "詳細設定", "戦闘スキップ", "回復ボタン", "サブメニューボタン", "ショートカットボタン", "振動",
		"ウィンドウ不透明", "かんたん設定", "他プレイヤー立ち絵", "小矢印表示", "サウンドテスト", "キーパッド", "ユーザーキーパッド",
		"難易度", "iCade設定", "ツイッター連携",
	};

	// choice labels per option row, indexed by the slot's value
	public static string[][] opt_dat_str = new string[][]
	{
		new string[] { "" },
		new string[] { "" },
		new string[] { "実行" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "通常", "全体" },
		new string[] { "OFF", "ON" },
		new string[] { "遅い", "速い", "瞬間" },
		new string[] { "タッチA", "タッチB", "キーA", "キーB" },
		new string[] { "設定" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
		new string[] { "再生" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
		new string[] { "さくさく", "", "じっくり" },	// the new game's modes 0 and 2
		new string[] { "設定" },
		new string[] { "OFF", "ON" },
	};

	// three lines per option
	public static string[] opt_setumei_tbl = new string[]
	{
		"BGMの音量を変更します。", "", "",
		"効果音の音量を変更します。", "", "",
		"音量を初期値に戻します。", "", "",
		"バトル演出の表示を切り替えます。", "", "",
		"ミニマップの表示を切り替えます。", "", "",
		"キー操作の16方向移動を切り替えます。", "", "",
		"メッセージの表示速度を変更します。", "", "",
		"操作モードを切り替えます。", "", "",
		"詳細な設定を行います。", "", "",
		"弱い敵との戦闘のスキップを切り替えます。", "", "",
		"回復ボタンの表示を切り替えます。", "", "",
		"サブメニューボタンの表示を切り替えます。", "", "",
		"ショートカットボタンの表示を切り替えます。", "", "",
		"振動を切り替えます。", "", "",
		"ウィンドウの不透明表示を切り替えます。", "", "",
		"かんたん設定を切り替えます。", "", "",
		"他のプレイヤーの立ち絵を切り替えます。", "", "",
		"小矢印の表示を切り替えます。", "", "",
		"曲を選んで再生します。", "", "",
		"キーパッドの表示を切り替えます。", "", "",
		"ユーザーキーパッドを切り替えます。", "", "",
		"敵の強さを切り替えます。", "さくさく：敵は弱め", "じっくり：敵は強め",
		"iCadeのボタンの割り当てを設定します。", "タイトルのオプションから開けます。", "",
		"ツイッター連携を切り替えます。", "ONでメニューからツイートできます。", "",
	};

	// sys_save index of each option row (the slots the reset-all branch of menu_option_ctrl names, and
	// 72, the social post twitter_req needs), -1 none
	public static int[] sys_sav_tbl = new int[]
	{
		2, gameSystem.KEY_DIR_12, -1, gameSystem.KEY_DIR_8, 65, gameSystem.KEY_DIR_ANA_ALL2, 6,
		gameSystem.KEY_DIR_14, -1, gameSystem.KEY_DIR_31, gameSystem.KEY_DIR_15, gameSystem.KEY_DIR_ALL, gameSystem.KEY_DIR_MAX, 3,
		63, 61, 67, gameSystem.KEY_DIR_16, -1, gameSystem.KEY_DIR_MENU, gameSystem.USER_KEY_BUTTON_MAX,
		gameSystem.KEY_DIR_11, gameSystem.KEY_DIR_4, 72,
	};

	// ended by -1
	public static int[][] opt_chg_chk_tbl = new int[][]
	{
		new int[] { -1, 0, 0, 0 },
	};

	// the three rows icade_config_ctrl draws: slots 101 (on/off), 102 (decide), 103 (cancel)
	public static string[] icade_opt_str = new string[]
	{
		"iCade", "決定", "キャンセル",
	};

	/// <summary>
	/// The English rows for icade_config_ctrl, in the same order as icade_opt_str, so row i still
	/// maps to slot 101 + i: 0 is the on/off switch at 101, 1 decide at 102, 2 cancel at 103.
	/// </summary>
	public static string[] eng_icade_opt_str = new string[]
	{
		"iCade", "OK", "Cancel",
	};

	// names of the iCade buttons 4..11 (index button - 4)
	public static string[] icade_opt_btn_str = new string[]
	{
		"Aボタン", "Bボタン", "Cボタン", "Dボタン", "Eボタン", "Fボタン", "Gボタン", "Hボタン",
	};

	/// <summary>
	/// The English names of iCade buttons 4 to 11, indexed as button - 4 like icade_opt_btn_str.
	/// Button 11 gives 11 - 4 = 7, "H button"; a button below 4 or above 11 gives an index outside
	/// 0-7 and throws.
	/// </summary>
	public static string[] eng_icade_opt_btn_str = new string[]
	{
		"A button", "B button", "C button", "D button", "E button", "F button", "G button", "H button",
	};
}
