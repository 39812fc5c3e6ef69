/*
 * Drives the game through a Driver that starts on map 3, feeding it key presses, screen taps and
 * frame waits, then asserts on the app's fields after each step. The tests cover using and
 * equipping items from the field menu, saving and loading through the title, the clear save, and
 * battles that are won, escaped or lost. Every test builds its own Driver, so nothing carries over
 * between tests. The save tests are the exception: the slot is written under d.data_path and read
 * back by a second Driver built on that same path.
 */
using UnityEngine;
using Xunit;

// The field menu opens with the menu key (KeyCode.Menu) while the hero stands still; its twelve
// entries are two rows of six (0 items, 1 equipment, ... 8 system/save, 11 the paid shop). Map 3
// (src/Resources/map003_5) has encounter group 0 on rows 7 to 9; monster stats are in set1_022.
public class MenuBattleTests
{
	/// <summary>
	/// Asks chr_para_get for parameter 6 of the lead party member (scr_hensu[269]). The tests
	/// compare it against parameter 8, which they read as the maximum.
	/// </summary>
	static int Hp(Driver d) { return (int)d.Call("chr_para_get", d.app, d.app.scr_hensu[269], 6); }
	/// <summary>
	/// Writes the lead member's hit points through sint_set2 at the index pair 394 + chr and 1115 +
	/// chr. Hp reads the result back, so SetHp(d, 10) followed by a 50-point heal reads 60.
	/// </summary>
	static void SetHp(Driver d, int hp) { d.Call("sint_set2", d.app, d.app.scr_hensu, 394 + d.app.scr_hensu[269], 1115 + d.app.scr_hensu[269], hp); }
	/// <summary>
	/// Experience cells are two apart per character, at 808 + chr * 2. A fresh hero reads 0, which
	/// the escape test relies on.
	/// </summary>
	static int Exp(Driver d) { return (int)d.Call("sint_get", d.app, d.app.scr_hensu, 808 + d.app.scr_hensu[269] * 2); }
	static int Money(Driver d) { return (int)d.Call("sint_get", d.app, d.app.scr_hensu, 308); }

	[Fact]
	public void AHealingItemFromTheMenuHealsTheHurtHeroUpToHisMaximumAndIsUsedUp()
	{
		Driver d = Driver.OnMap3();
		int max = (int)d.Call("chr_para_get", d.app, d.app.scr_hensu[269], 8);
		d.app.scr_flg[720] = 2;		// item 0 heals 50
		SetHp(d, 10);
		d.OpenEntry(0);
		Assert.Equal(1, d.app.have_item_list_max);
		d.Press(KeyCode.Return);	// the item, then the member
		d.Press(KeyCode.Return);
		Assert.Equal(60, Hp(d));
		Assert.Equal(1, d.app.scr_flg[720]);
		d.Press(KeyCode.Return);
		Assert.Equal(max, Hp(d));
		Assert.Equal(0, d.app.scr_flg[720]);
		// the empty list goes back to the groups; back twice closes the menu
		d.Press(KeyCode.Return, 20);
		Assert.Equal(0, d.app.item_use_mode);
		d.Press(KeyCode.Backspace, 10);
		d.Press(KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		d.Walk(KeyCode.RightArrow, 20);
		Assert.True(d.X > 120);
	}

	[Fact]
	public void AHealingItemOnAHeroAtFullHealthIsRefusedAndKept()
	{
		Driver d = Driver.OnMap3();
		int max = Hp(d);
		d.app.scr_flg[720] = 1;
		d.OpenEntry(0);
		d.Press(KeyCode.Return);
		d.Press(KeyCode.Return);
		// The refusal shows a dialog and leaves both the item count and HP untouched. Return then
		// closes that dialog.
		Assert.NotEqual(0, d.app.dialogFlg);
		Assert.Equal(1, d.app.scr_flg[720]);
		Assert.Equal(max, Hp(d));
		d.Press(KeyCode.Return);
		Assert.Equal(0, d.app.dialogFlg);
	}

	[Fact]
	public void TheGaugeLoweringItemEmptiesTheGaugeAndIsUsedUpButAnEmptyGaugeRefusesIt()
	{
		Driver d = Driver.OnMap3();
		// The lead member's gauge cell is 800 + chr.
		int gauge = 800 + d.app.scr_hensu[269];
		d.app.scr_flg[727] = 2;		// item 7, kind 71
		d.app.scr_hensu[gauge] = 50;
		d.OpenEntry(0);
		d.Press(KeyCode.Return);
		d.Press(KeyCode.Return);
		Assert.Equal(0, d.app.scr_hensu[gauge]);
		Assert.Equal(1, d.app.scr_flg[727]);
		// The gauge is now 0, so a second use is refused and the count stays at 1.
		d.Press(KeyCode.Return);
		Assert.NotEqual(0, d.app.dialogFlg);
		Assert.Equal(1, d.app.scr_flg[727]);
	}

	[Fact]
	public void TheMenuOpensEachEntryAndBackLeavesItButThePaidShopStaysRefused()
	{
		Driver d = Driver.OnMap3();
		d.OpenEntry(1);
		d.Press(KeyCode.Backspace, 20);
		// A mnuFlg of 0x20 means the field menu is still open at its top level after backing out
		// of an entry.
		Assert.Equal(0x20, d.app.mnuFlg);
		for (int i = 0; i < 8; i++) {
			d.Press(KeyCode.RightArrow);
		}
		d.Press(KeyCode.DownArrow);
		// The loop stops as soon as entry 11 is selected, with at most 12 presses, so it works
		// wherever the earlier moves left the cursor.
		for (int i = 0; i < 12 && d.app.selMnu != 11; i++) {
			d.Press(KeyCode.LeftArrow);
		}
		Assert.Equal(11, d.app.selMnu);
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(0x20, d.app.mnuFlg);
		Assert.Equal(0, d.app.kakin_shop_flg);
	}

	[Fact]
	public void SavingInASlotAndLoadingItFromTheTitleRestoresTheFlagsAndThePosition()
	{
		Driver d = Driver.OnMap3();
		d.Walk(KeyCode.RightArrow, 20);
		int x = d.X;
		d.app.scr_flg[1600] = 7;
		d.OpenEntry(8);
		d.Press(KeyCode.Return, 10);	// save
		// The phases seen here are 25 for the slot list, 26 for the yes/no question and 27 for the
		// "saved" note.
		Assert.Equal(25, d.app.sys_menu_pha);
		d.Press(KeyCode.Return, 10);	// slot 1
		d.Press(KeyCode.Return, 10);	// yes
		Assert.Equal(27, d.app.sys_menu_pha);
		d.Press(KeyCode.Return, 10);	// the "saved" note
		Assert.Equal(25, d.app.sys_menu_pha);
		d.Press(KeyCode.Backspace, 10);
		d.Press(KeyCode.Backspace, 10);
		d.Press(KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		// later play (and its quick save) that the slot must not bring back
		d.app.scr_flg[1600] = 9;
		d.Walk(KeyCode.RightArrow, 20);
		Assert.NotEqual(x, d.X);

		// A second Driver on the same data path starts from the title and can only get its
		// position back from the slot.
		Driver g = new Driver(d.data_path);
		Assert.True(g.Until(() => g.app.gamPha == 7));
		Assert.True(g.TapUntil(480, 300, () => g.app.logo_cnt == -1, 20));
		g.Until(() => false, 5);
		Assert.Equal(1, g.app.ttlDsp);
		// the first tap picks Load Game, the second opens its list
		for (int i = 0; i < 2; i++) {
			Input.Tap(795, 431);
			g.Until(() => false, 4);
		}
		Assert.Equal(21, g.app.gamPha);
		// (key mode), slot 1, yes
		for (int i = 0; i < 4 && g.app.gamPha == 21; i++) {
			g.Press(KeyCode.Return, 10);
		}
		Assert.True(g.Until(() => g.app.gamPha == 13, 300));
		g.Until(() => false, 5);
		Assert.Equal(3, g.app.scr_hensu[299]);
		Assert.Equal(x, g.X);
		// The hero only walked right on row 2, so Y is unchanged at 120.
		Assert.Equal(120, g.Y);
		Assert.Equal(7, g.app.scr_flg[1600]);
	}

	// the ending's clear save (◆) in slot 1, loaded from the title: map 1, the hero on cell 39,33
	// (clear_save_make's scr_hensu[294], [295]), walking and opening the menu
	[Fact]
	public void AClearSaveLoadsOnMap1WhereTheHeroWalks()
	{
		Driver d = Driver.OnMap3();
		d.ToEventBattle();
		d.WinBattle();
		// Each Return advances the ending script until the game leaves the field phase (13).
		for (int i = 0; i < 8 && d.app.gamPha == 13; i++) {
			d.Press(KeyCode.Return, 10);
		}
		Assert.True(d.TapUntil(480, 320, () => d.app.gamPha == 25, 40));
		d.Press(KeyCode.Return, 10);	// slot 1, yes, the "saved" note
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.Return, 10);
		// Bits 1 and 2 of slot 1's first byte, taken by (v & 6) >> 1, must read 1. A byte of 2
		// gives 1, and a byte of 6 would give 3.
		Assert.Equal(1, (d.app.sav_tmp_dat[0][0] & 6) >> 1);
		Assert.True(d.TapUntil(888, 562, () => d.app.genCnt == 1, 10));
		d.Press(KeyCode.LeftArrow);
		d.Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.gamPha == 7, 300));
		Assert.True(d.TapUntil(480, 300, () => d.app.logo_cnt == -1, 20));
		d.Until(() => false, 5);
		for (int i = 0; i < 2; i++) {
			Input.Tap(795, 431);
			d.Until(() => false, 4);
		}
		for (int i = 0; i < 4 && d.app.gamPha == 21; i++) {
			d.Press(KeyCode.Return, 10);
		}
		Assert.True(d.Until(() => d.app.gamPha == 13, 300));
		d.Until(() => false, 5);
		Assert.Equal(1, d.app.scr_hensu[299]);
		// Cell 39,33 at 60 pixels per cell gives 39 * 60 = 2340 and 33 * 60 = 1980.
		Assert.Equal(2340, d.X);
		Assert.Equal(1980, d.Y);
		d.Walk(KeyCode.UpArrow, 20);
		Assert.True(d.Y < 1980);
		Assert.Equal(1, d.app.scr_hensu[299]);
		d.OpenEntry(8);
	}

	// the question window's answers are 280 wide at x 188 and 508, y 328 to 398
	[Fact]
	public void TappingYesOnTheSaveQuestionSavesInTheSlot()
	{
		Driver d = Driver.OnMap3();
		d.OpenEntry(8);
		d.Press(KeyCode.Return, 10);	// save
		d.Press(KeyCode.Return, 10);	// slot 1: its question
		Assert.Equal(26, d.app.sys_menu_pha);
		// A first byte of 0 shows the slot is empty before the answer.
		Assert.Equal(0, d.app.sav_tmp_dat[0][0]);
		// Answer index 0 taps x 328, the middle of 188 to 468; index 1 taps 648, the middle of 508
		// to 788. Y 363 is halfway between 328 and 398.
		Input.Tap(328 + System.Array.IndexOf(d.game.menu_sel_ans_str_tbl[6], "はい") * 320, 363);
		d.Until(() => false, 4);
		Assert.Equal(27, d.app.sys_menu_pha);
		Assert.NotEqual(0, d.app.sav_tmp_dat[0][0]);
	}

	[Fact]
	public void WalkingOnTheEncounterRowsStartsABattleThatAttacksWinWithExperienceAndMoney()
	{
		Driver d = Driver.OnMap3();
		int chr = d.app.scr_hensu[269];
		int money = Money(d);
		int lv = d.app.scr_hensu[738 + chr];
		int max = (int)d.Call("chr_para_get", d.app, chr, 8);
		// Only 5 points are left to the next level, so any win should level the hero up.
		d.Call("sint_set", d.app, d.app.scr_hensu, 746 + chr * 2, 5);	// 5 to the next level
		d.ToBattle();
		int x = d.X, y = d.Y;
		// Encounter rows start at row 7, which is 7 * 60 = 420 pixels.
		Assert.True(y >= 420);
		Assert.True(d.app.btl_mst_max > 0);
		// The loop runs at most 40 rounds of 10 frames, pressing attack whenever the battle waits
		// for a command (phase 2), and stops at the result screen (phase 19).
		for (int i = 0; i < 40 && d.app.gamPha == 34 && d.app.btl_pha != 19; i++) {
			if (d.app.btl_pha == 2) {
				Assert.Equal(3, d.app.selBtl);	// attack is the first choice
				d.Press(KeyCode.Return);
			}
			d.Until(() => false, 10);
		}
		Assert.Equal(19, d.app.btl_pha);
		int exp = d.app.btl_get_exp, gold = d.app.btl_get_gold;
		Assert.True(exp > 0);
		Assert.True(gold > 0);
		d.Until(() => false, 20);
		d.Press(KeyCode.Return);
		// The hero returns to the field on the cell where the battle started.
		Assert.True(d.Until(() => d.app.gamPha == 13, 300));
		d.Until(() => false, 5);
		Assert.Equal(exp, Exp(d));
		Assert.Equal(money + gold, Money(d));
		Assert.Equal(x, d.X);
		Assert.Equal(y, d.Y);
		Assert.Equal(lv + 1, d.app.scr_hensu[738 + chr]);
		Assert.True((int)d.Call("chr_para_get", d.app, chr, 8) > max);
		Assert.True((int)d.Call("sint_get", d.app, d.app.scr_hensu, 746 + chr * 2) > 0);
	}

	[Fact]
	public void AfterAWonBattleTheHeroKeepsTheHurtOfItTillAHealingItemFromTheMenu()
	{
		Driver d = Driver.OnMap3();
		int max = Hp(d);
		d.ToBattle();
		for (int i = 0; i < 2; i++) {	// defend twice: the monster's hit lands
			d.Press(KeyCode.UpArrow);
			d.Press(KeyCode.UpArrow);
			d.Press(KeyCode.Return);
			Assert.True(d.Until(() => d.app.btl_pha == 2, 600));
		}
		d.WinBattle();
		d.Until(() => false, 5);
		// The battle's remaining HP carries over unchanged to the field value.
		Assert.True(d.app.btl_chr_hp[0] < max);
		Assert.Equal(d.app.btl_chr_hp[0], Hp(d));
		d.app.scr_flg[720] = 1;		// item 0 heals 50
		d.OpenEntry(0);
		d.Press(KeyCode.Return);	// the item, then the member
		d.Press(KeyCode.Return);
		// The 50-point heal reaches max, showing the loss was under 50.
		Assert.Equal(max, Hp(d));
		Assert.Equal(0, d.app.scr_flg[720]);
	}

	[Fact]
	public void EscapingEndsTheBattleWithNothingGained()
	{
		Driver d = Driver.OnMap3();
		int money = Money(d);
		d.ToBattle();
		// One Down press moves from attack (3) to escape (0).
		d.Press(KeyCode.DownArrow);
		Assert.Equal(0, d.app.selBtl);
		d.Press(KeyCode.Return);
		for (int i = 0; i < 60 && d.app.gamPha != 13; i++) {
			if (d.app.gamPha == 34 && d.app.btl_pha == 19) {
				// Any result screen is pressed through so the loop can reach the field.
				d.Press(KeyCode.Return);
			}
			d.Until(() => false, 5);
		}
		Assert.Equal(13, d.app.gamPha);
		Assert.Equal(0, Exp(d));
		Assert.Equal(money, Money(d));
	}
	[Fact]
	public void EquippingAWeaponRaisesAttackAndTakingItOffPutsItBackInTheBag()
	{
		Driver d = Driver.OnMap3();
		int chr = d.app.scr_hensu[269];
		// Puts weapon 101 into the bag; the last argument is an empty short array.
		d.Call("add_have_wep_item", d.app, 101, 0, new short[0]);	// attack 15
		int atk = (int)d.Call("get_equ_wep_atk", d.app, chr, 0);
		SetHp(d, 10);
		d.OpenEntry(1);
		d.Press(KeyCode.Return, 10);	// weapon
		Assert.Equal(10, Hp(d));	// the list's trial equip heals nothing
		d.Press(KeyCode.Return, 10);	// the first in the list
		Assert.Equal(101, d.app.scr_hensu[514 + chr]);
		Assert.Equal(10, Hp(d));
		Assert.Equal(atk + 15, (int)d.Call("get_equ_wep_atk", d.app, chr, 0));
		// Cell 1700 holds -1 while nothing has been taken off.
		Assert.Equal(-1, d.app.scr_hensu[1700]);
		d.Press(KeyCode.Return, 10);	// weapon
		d.Press(KeyCode.Return, 10);	// "none" heads the list
		Assert.Equal(-1, d.app.scr_hensu[514 + chr]);
		Assert.Equal(atk, (int)d.Call("get_equ_wep_atk", d.app, chr, 0));
		// Taking the weapon off stores its number minus 100 in the low byte, so 101 is stored as
		// 1.
		Assert.Equal(101, (d.app.scr_hensu[1700] & 0xff) + 100);
		d.Press(KeyCode.Backspace, 20);
		Assert.Equal(0x20, d.app.mnuFlg);
	}
	[Fact]
	public void LosingTheBattleEndsInGameOverWhoseTitleChoiceLeadsBackToTheTitle()
	{
		Driver d = Driver.OnMap3();
		// One HP, so the monster's first hit ends the party.
		SetHp(d, 1);
		d.ToBattle();
		for (int i = 0; i < 40 && d.app.gamPha == 34; i++) {
			if (d.app.btl_pha == 2) {
				d.Press(KeyCode.UpArrow);
				d.Press(KeyCode.UpArrow);
				Assert.Equal(1, d.app.selBtl);	// defend
				d.Press(KeyCode.Return);
			}
			d.Until(() => false, 10);
		}
		// Phase 39 with q_active 1 is the game-over question.
		Assert.True(d.Until(() => d.app.gamPha == 39 && d.app.q_active == 1, 100));
		d.Until(() => false, 10);
		// revive, retry, to the title; the last asks again with "no" first
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.DownArrow);
		// The third choice (index 2) leads to the title. Its follow-up question (q_active2 3) puts
		// "no" first, so one Up press picks yes.
		Assert.Equal(2, d.app.selAsk);
		d.Press(KeyCode.Return);
		Assert.Equal(3, d.app.q_active2);
		d.Press(KeyCode.UpArrow);
		d.Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.gamPha == 7, 100));
	}
}
