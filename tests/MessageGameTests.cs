using UnityEngine;
using Xunit;

// Message games (\G in a script's message, run by run_scr by kind). Map 2's opening asks the
// hero's name (kind 14, the name input, for character 0) on the first visit. Map 3's script holds a
// character on cell 5,1 whose event starts battle kind 0 with group 3 (\G(G=0,P=3)); after the win
// it sets flag 1515, shows a line and asks for the ending (variable 6 = 7): the credits, then the
// clear save's list, from which the round button leads back to the title.
public class MessageGameTests
{
	[Fact]
	public void TheNameGivenInTheOpeningShowsOnTheStatusScreen()
	{
		Driver d = Driver.NewGame();
		d.ToNameInput();
		d.Until(() => false, 10);
		// the first key of the kana grid adds its first kana to the name
		Assert.True(d.TapUntil(320, 137, () => d.app.input_name[6] != -1, 10));
		d.Until(() => false, 25);
		d.NameOk();
		Assert.True(d.Until(() => d.app.gamPha == 13 && d.app.scr_hensu[299] == 3, 1500));
		d.Until(() => false, 10);
		d.OpenEntry(2);
		Assert.Equal(gameSystem.chr_name_tbl[0] + "あ", d.Call("get_chr_name", d.app, d.app.scr_hensu[269 + d.app.show_chr]));
	}

	[Fact]
	public void TheNameInputTakesArrowsReturnAndBackspace()
	{
		Driver d = Driver.NewGame();
		d.ToNameInput();
		d.Until(() => false, 10);
		// the grid's cell 1 (あ) and cell 6 (た), typed at once after it, add a kana each; the left
		// column's row 3 (削除) takes the last one back off
		d.Press(KeyCode.RightArrow);
		d.Press(KeyCode.Return);
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.Return, 25);
		d.Press(KeyCode.LeftArrow);
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.DownArrow);
		Assert.Equal(15, d.app.itemIdx);
		d.Press(KeyCode.Return);
		// the back key asks whether to stop, and a second one answers no
		d.Press(KeyCode.Backspace);
		Assert.Equal(3, d.app.selGrp);
		d.Press(KeyCode.Backspace);
		Assert.Equal(1, d.app.selGrp);
		// left from the left column wraps to 決定, and Return keeps the name (answer 1 of row 31)
		d.Press(KeyCode.LeftArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(2, d.app.selGrp);
		d.Press(KeyCode.Return);
		Assert.Equal(0, d.app.scr_hensu[277]);
		Assert.Equal(gameSystem.chr_name_tbl[0] + "あ", d.Call("get_chr_name", d.app, d.app.scr_hensu[269 + d.app.show_chr]));
	}

	[Fact]
	public void AWonEventBattleCannotBeEscapedAndTheScriptGoesOn()
	{
		Driver d = Driver.OnMap3();
		d.ToEventBattle();
		Assert.False(d.app.btl_esc_flg);
		// escape is refused: the battle goes on to the hero's next command
		d.Press(KeyCode.DownArrow);
		Assert.Equal(0, d.app.selBtl);
		d.Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.btl_pha == 2, 600));
		Assert.Equal(34, d.app.gamPha);
		Assert.True(d.app.btl_mst_max > 0);
		Assert.Equal(0, d.app.scr_flg[1515]);
		d.WinBattle();
		Assert.True(d.Until(() => d.app.scr_flg[1515] == 1 && d.app.scr_msg[0] == "Well fought. The way is open.", 30));
	}

	[Fact]
	public void TheEndingAfterTheEventBattleReturnsToTheTitle()
	{
		Driver d = Driver.OnMap3();
		d.ToEventBattle();
		d.WinBattle();
		Assert.True(d.Until(() => d.app.scr_msg[0] == "Well fought. The way is open.", 30));
		for (int i = 0; i < 5 && d.app.gamPha == 13; i++) {
			d.Press(KeyCode.Return, 10);
		}
		Assert.Equal(44, d.app.gamPha);
		// a tap once the credits take input: the clear save's list, whose round button (soft key
		// label 9) asks whether to leave; 「はい」 is the left choice
		Assert.True(d.TapUntil(480, 320, () => d.app.gamPha == 25, 40));
		Assert.Equal(1, d.app.clr_save_flg);
		Assert.True(d.TapUntil(888, 562, () => d.app.genCnt == 1, 10));
		d.Press(KeyCode.LeftArrow);
		d.Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.gamPha == 7, 300));
	}

	[Fact]
	public void ThePointShopKindEndsAtOnceUnderTheLicenceCheck()
	{
		Driver d = Driver.OnMap3();
		// as a script's \G(G=9) leaves it: the message waits for the game's end
		d.app.scr_hensu[276] = 2;
		d.app.scr_hensu[277] = 9;
		d.app.scr_msg_wait = 5;
		d.Until(() => false, 2);
		Assert.Equal(0, d.app.scr_hensu[276]);
		Assert.Equal(0, d.app.scr_hensu[277]);
		Assert.Equal(0, d.app.mnuFlg);
		Assert.Equal(13, d.app.gamPha);
	}
}
