using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TitleMenuTests
{
	// Title buttons with the licence check refusing (crack_flg set), centres of 266x72 keys.
	const int HELP_X = 322, OPTION_X = 637, LOWER_Y = 551;
	const int CONTINUE_X = 165, UPPER_Y = 431;

	static void Frames(Driver d, int n)
	{
		for (int i = 0; i < n; i++) {
			d.Frame();
		}
	}

	static void Tap(Driver d, int x, int y)
	{
		Input.Tap(x, y);
		Frames(d, 2);
	}

	static void Key(Driver d, KeyCode k)
	{
		Input.Press(k);
		Frames(d, 2);
	}

	// The title first waits for a tap before it shows its buttons.
	static Driver Title()
	{
		Driver d = new Driver();
		d.ToTitle();
		Assert.True(d.TapUntil(480, 300, () => d.app.logo_cnt == -1, 20));
		Frames(d, 5);
		return d;
	}

	static int point(Driver d)
	{
		return (d.app.kakin_hensu[0] & 0xffff) + d.app.kakin_hensu[1] * 65536;
	}

	[Fact]
	public void AnOptionChangedOnTheOptionsScreenIsSavedAndReadBackAtTheNextBoot()
	{
		Driver d = new Driver();
		d.ToTitle();
		Assert.True(d.TapUntil(OPTION_X, LOWER_Y, () => d.app.gamPha == 19, 20));
		Frames(d, 10);
		Tap(d, 920, 320);		// next page: rows 4 to 7
		Frames(d, 30);
		Assert.Equal(4, d.app.selOptSta);
		sbyte[] before = (sbyte[])d.app.sys_save.Clone();
		Tap(d, 480, 300);		// the first tap picks row 5, the second changes it
		Assert.Equal(5, d.app.selOpt);
		Tap(d, 480, 300);
		int changed = -1;
		for (int i = 0; i < before.Length; i++) {
			if (before[i] != d.app.sys_save[i]) {
				Assert.Equal(-1, changed);
				changed = i;
			}
		}
		Assert.NotEqual(-1, changed);
		sbyte now = d.app.sys_save[changed];

		Key(d, KeyCode.Backspace);
		Assert.True(d.Until(() => d.app.gamPha == 7, 120));
		Assert.Equal((byte)now, File.ReadAllBytes(Path.Combine(d.data_path, "savedata0"))[changed]);

		Driver again = new Driver(d.data_path);
		Assert.True(again.Until(() => again.app.gamPha == 7));
		Assert.Equal(now, again.app.sys_save[changed]);
	}

	static Driver Options()
	{
		Driver d = new Driver();
		d.ToTitle();
		Assert.True(d.TapUntil(OPTION_X, LOWER_Y, () => d.app.gamPha == 19, 20));
		Frames(d, 10);
		return d;
	}

	[Fact]
	public void TheControlModeRowLandsInKeyDir14AndItsTouchOrKeySubSlot()
	{
		Driver d = Options();
		Tap(d, 920, 320);		// next page: rows 4 to 7
		Frames(d, 30);
		Tap(d, 480, 510);		// picks row 7
		Assert.Equal(7, d.app.selOpt);
		sbyte[] before = (sbyte[])d.app.sys_save.Clone();
		Tap(d, 480, 510);
		for (int i = 0; i < before.Length; i++) {
			bool mine = i == gameSystem.KEY_DIR_14 || i == 62;
			Assert.True(mine ? d.app.sys_save[i] == 1 : before[i] == d.app.sys_save[i], "slot " + i);
		}
		Tap(d, 480, 510);
		Tap(d, 480, 510);
		Assert.Equal(3, d.app.sys_save[gameSystem.KEY_DIR_14]);		// read as the key mode
		Assert.Equal(1, d.app.sys_save[gameSystem.KEY_DIR_28]);
		Tap(d, 480, 510);
		Assert.Equal(0, d.app.sys_save[gameSystem.KEY_DIR_14]);
	}

	// the question window's two answers are 280 wide at x 188 and 508, y 328 to 398
	[Theory]
	[InlineData("はい", gameSystem.KEY_DIR_26, 60)]
	[InlineData("いいえ", 0, 0)]
	public void TheVolumeResetAsksAboutResettingAndResetsOnYes(string answer, int vol2, int vol26)
	{
		Driver d = Options();
		d.app.sys_save[2] = 0;
		d.app.sys_save[gameSystem.KEY_DIR_12] = 0;
		Tap(d, 480, 460);		// picks row 2, then opens its question
		Tap(d, 480, 460);
		Assert.Equal(1, d.app.selSubMnu);
		Assert.Equal("音量を初期値に戻しますか？", d.game.menu_sel_str_tbl[8][0]);
		Frames(d, 2);
		Tap(d, 328 + System.Array.IndexOf(d.game.menu_sel_ans_str_tbl[8], answer) * 320, 363);
		Assert.Equal(0, d.app.selSubMnu);
		Assert.Equal(vol2, d.app.sys_save[2]);
		Assert.Equal(vol26, d.app.sys_save[gameSystem.KEY_DIR_12]);
	}

	[Fact]
	public void ResetAllPutsEveryOptionRowBackOnOneOfItsChoices()
	{
		Driver d = Options();
		int[] cnt = (int[])typeof(gameSystem).GetField("opt_idx_cnt", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d.game);
		foreach (int s in gameSystem.sys_sav_tbl) {
			if (s >= 0 && s != gameSystem.KEY_DIR_11 && s != 72) {		// the difficulty and the social post are kept
				d.app.sys_save[s] = -1;
			}
		}
		// the reset-all branch (selOpt 99, answer yes) that no row reaches in play
		d.app.selOpt = 99;
		d.app.selSubMnu = 1;
		d.app.selAsk = 0;
		d.app.joyTrg = gameSystem._KEY_DIR_SELECT;
		typeof(gameSystem).GetMethod("menu_option_ctrl", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(d.game, new object[] { d.app });
		for (int r = 0; r < gameSystem.sys_sav_tbl.Length; r++) {
			int s = gameSystem.sys_sav_tbl[r];
			if (s >= 0) {
				Assert.InRange(d.app.sys_save[s], 0, cnt[r] - 1);
			}
		}
		Assert.Equal(60, d.app.sys_save[gameSystem.KEY_DIR_12]);
		Assert.Equal(1, d.app.sys_save[3]);
		d.app.selOpt = 0;
		Frames(d, 5);		// every row draws its reset choice
	}

	// the last row opens the iCade settings; on the decide row (slot 102) the iCade button L
	// (11, the cancel row's button, released with V) swaps the two; back returns to the options
	[Fact]
	public void TheICadeRowOpensItsSettingsWhereAButtonIsSwappedAndBackReturns()
	{
		Driver d = Options();
		Tap(d, 40, 320);		// the left arrow wraps to the last page: rows 20 and 21
		Frames(d, 30);
		Tap(d, 480, 300);
		Assert.Equal(21, d.app.selOpt);
		Tap(d, 480, 300);
		Assert.True(d.Until(() => d.app.gamPha == 59, 5));
		Key(d, KeyCode.DownArrow);
		Frames(d, 3);
		Key(d, KeyCode.L);
		Key(d, KeyCode.V);
		Assert.Equal(new sbyte[] { 11, 9 }, new[] { d.app.sys_save[102], d.app.sys_save[103] });
		Assert.Equal(11, File.ReadAllBytes(Path.Combine(d.data_path, "savedata0"))[102]);
		Key(d, KeyCode.Backspace);
		Assert.Equal(19, d.app.gamPha);
	}

	[Fact]
	public void HelpOpensATopicAndBackLeadsToTheListThenToTheTitle()
	{
		Driver d = new Driver();
		d.ToTitle();
		Assert.True(d.TapUntil(HELP_X, LOWER_Y, () => d.app.gamPha == 18, 20));
		Frames(d, 10);
		Key(d, KeyCode.Return);		// the first key after taps only turns the key cursor on
		Key(d, KeyCode.Return);
		Assert.Equal(1, d.app.sys_menu_pha);
		Key(d, KeyCode.DownArrow);		// scrolls the page within its lines
		Key(d, KeyCode.RightArrow);
		Frames(d, 10);
		Assert.Equal(1, d.app.sys_menu_pha);
		Key(d, KeyCode.Backspace);
		Frames(d, 10);
		Assert.Equal(0, d.app.sys_menu_pha);
		Assert.Equal(18, d.app.gamPha);
		Key(d, KeyCode.Backspace);
		Assert.True(d.Until(() => d.app.gamPha == 7, 120));
	}

	// a dynamic font holds a character once a draw has asked for it
	[Fact]
	public void AHelpTopicOpenedFromTheTitleDrawsItsFirstLine()
	{
		Driver d = new Driver();
		d.ToTitle();
		Assert.True(d.TapUntil(HELP_X, LOWER_Y, () => d.app.gamPha == 18, 20));
		Frames(d, 10);
		BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
		Font font = ((Font[])typeof(gameSystem).GetField("tex_font_res", f).GetValue(d.game))[0];
		string line = ((string[][])typeof(gameSystem).GetField("help", f).GetValue(d.game))[0][0];
		Assert.Contains(line, c => !font.GetCharacterInfo(c, out CharacterInfo _));
		Key(d, KeyCode.Return);
		Key(d, KeyCode.Return);
		Assert.Equal(1, d.app.sys_menu_pha);
		Assert.All(line, c => Assert.True(font.GetCharacterInfo(c, out CharacterInfo _)));
	}

	[Fact]
	public void ContinueWithoutAQuickSaveIsRefusedAndTheTitleStays()
	{
		Driver d = Title();
		Tap(d, CONTINUE_X, UPPER_Y);
		Assert.Equal(1, d.app.selNum);
		Frames(d, 20);
		Assert.Equal(7, d.app.gamPha);

		Key(d, KeyCode.Return);		// key cursor on, at new game
		Key(d, KeyCode.LeftArrow);
		Assert.Equal(1, d.app.selNum);
		Key(d, KeyCode.Return);
		Frames(d, 20);
		Assert.Equal(7, d.app.gamPha);
		Assert.Equal(0, d.app.continue_flg);
	}

	[Fact]
	public void TheLicenceCheckDropsTheReviewButtonAndCentresOptions()
	{
		Driver d = Title();
		Tap(d, 795, LOWER_Y);		// where review stands when the check passes
		Frames(d, 10);
		Assert.Equal(7, d.app.gamPha);
		Assert.True(d.TapUntil(740, LOWER_Y, () => d.app.gamPha == 19, 20));
	}

	[Fact]
	public void TheInquiryAndPageButtonsOnlyOpenTheStandInWindowsAndComeBack()
	{
		Driver d = Title();
		Binding.calls.Clear();
		Tap(d, 850, 20);
		Assert.True(d.Until(() => d.app.gamPha == 7, 60));
		Assert.Contains(Binding.calls, c => c.StartsWith("otoiawase_req"));
		Frames(d, 10);
		Tap(d, 50, 20);
		Assert.True(d.Until(() => d.app.gamPha == 7, 60));
		Assert.Contains(Binding.calls, c => c.StartsWith("jump_web_page2"));
	}

	[Fact]
	public void APurchaseCreditsOnlyThePointsTheStoreReportsAndOnlyOnce()
	{
		Driver d = new Driver();
		d.ToTitle();
		FieldInfo req = typeof(gameSystem).GetField("kakin_req_flg", BindingFlags.NonPublic | BindingFlags.Instance);
		Binding.point_add = 0;
		Binding.calls.Clear();
		req.SetValue(d.game, 6);		// what the save before a purchase leaves
		Frames(d, 5);
		Assert.Contains("priritec_point_buy", Binding.calls);
		Assert.Equal(0, (int)req.GetValue(d.game));
		Assert.Equal(0, point(d));

		Binding.point_add = 500;
		req.SetValue(d.game, 6);
		Frames(d, 5);
		Assert.Equal(500, point(d));
		req.SetValue(d.game, 7);		// a later point check with nothing new bought
		Frames(d, 5);
		Assert.Equal(500, point(d));

		Driver again = new Driver(d.data_path);
		Assert.True(again.Until(() => again.app.gamPha == 7));
		Assert.Equal(500, point(again));
	}

	// Backspace on the title asks 「ゲームを終了しますか？」 (game_end_flg 3 on a title phase);
	// いいえ (left, 188..468) leaves the title taking taps, はい (right, 508..788) quits
	[Fact]
	public void BackOnTheTitleAsksToEndTheGameNoStaysAndYesQuits()
	{
		Driver d = Title();
		Application.quitRequested = false;
		Key(d, KeyCode.Backspace);
		Assert.Equal(3, d.app.game_end_flg);
		Tap(d, 328, 363);
		Assert.True(d.Until(() => d.app.game_end_flg == 0, 3));
		Tap(d, CONTINUE_X, UPPER_Y);
		Assert.Equal(1, d.app.selNum);
		Key(d, KeyCode.Backspace);
		Assert.Equal(3, d.app.game_end_flg);
		Assert.True(d.TapUntil(648, 363, () => Application.quitRequested, 3));
	}
}
