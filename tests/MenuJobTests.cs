using UnityEngine;
using Xunit;

// Field menu entries 3 (story / quest notes), 6 (skill rings) and 7 (formation / tactics); the party
// order is scr_hensu[269..274] (character numbers, -1 empty), a member's column scr_hensu[538 + chr].
// Accepted quests sit in scr_hensu[1251..1256] as quest number + 1, with scr_flg[400 + quest] set;
// the quests and their board conditions are in src/gameSystem_tbl_quest.cs.
public class MenuJobTests
{
	// Quest tab of entry 3: from the list, down to the tabs, right to the quest tab, up into its list.
	static void OpenQuestList(Driver d)
	{
		d.OpenEntry(3);
		d.Press(KeyCode.DownArrow, 10);
		d.Press(KeyCode.RightArrow, 10);
		d.Press(KeyCode.UpArrow, 10);
		Assert.Equal(1, d.app.show_quest);
	}

	[Fact]
	public void TheFormationSwapsTwoMembersAndTheNewOrderStaysAfterTheMenuCloses()
	{
		Driver d = Driver.OnMap3();
		d.app.scr_hensu[270] = 1;	// a second member
		d.app.scr_hensu[538 + 1] = 1;	// in the back column
		d.OpenEntry(7);
		Assert.Equal(2, d.app.player_max);
		d.Press(KeyCode.DownArrow, 10);	// from the tabs to the first member
		d.Press(KeyCode.Return, 10);	// pick him
		d.Press(KeyCode.DownArrow, 10);
		d.Press(KeyCode.Return, 10);	// put him in second place
		Assert.Equal(1, d.app.scr_hensu[269]);
		Assert.Equal(0, d.app.scr_hensu[270]);
		// each keeps his own column
		Assert.Equal(0, d.app.scr_hensu[538]);
		Assert.Equal(1, d.app.scr_hensu[538 + 1]);
		// picking and putting back in the same place changes nothing
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(1, d.app.scr_hensu[269]);
		d.Press(KeyCode.Backspace, 20);
		d.Press(KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		Assert.Equal(1, d.app.scr_hensu[269]);
		Assert.Equal(0, d.app.scr_hensu[270]);
	}

	[Fact]
	public void ASkillRingGoesFromTheBagIntoTheFirstSlotAndNoneTakesItBack()
	{
		Driver d = Driver.OnMap3();
		int chr = d.app.scr_hensu[269];
		d.app.scr_flg[720 + 358] = 1;	// ring 358 (kind bit 8)
		d.OpenEntry(6);
		Assert.Equal(3, d.app.selEqu);
		d.Press(KeyCode.Return, 10);	// the first slot's list
		Assert.Equal(1, d.app.selUse);
		Assert.Equal(358, d.app.have_item_list[0]);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(358, d.app.scr_hensu[530 + chr]);
		Assert.Equal(0, d.app.scr_flg[720 + 358]);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(9999, d.app.have_item_list[0]);	// "none" heads the list
		d.Press(KeyCode.Return, 10);
		Assert.Equal(-1, d.app.scr_hensu[530 + chr]);
		Assert.Equal(1, d.app.scr_flg[720 + 358]);
		// the second slot is locked below its level: its list does not open
		d.Press(KeyCode.DownArrow, 10);
		Assert.Equal(4, d.app.selEqu);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(0, d.app.selUse);
		d.Press(KeyCode.Backspace, 20);
		Assert.Equal(0x20, d.app.mnuFlg);
	}

	// Up from the slots: the options row, then the character row; down from there to the options
	// row, a tap on the party member's button takes the focus to the first slot, and from the
	// character row a tap on the skill-list button opens the list.
	[Fact]
	public void TapsOnTheSkillRingScreensPartyAndSkillListButtonsAreTakenFromAnyRow()
	{
		Driver d = Driver.OnMap3();
		d.OpenEntry(6);
		d.Press(KeyCode.UpArrow, 10);
		d.Press(KeyCode.UpArrow, 10);
		d.Press(KeyCode.DownArrow, 10);
		Assert.Equal(2, d.app.selOptSta);
		Input.Tap(557, 592);
		d.Until(() => false, 10);
		Assert.Equal(1, d.app.selOptSta);
		Assert.Equal(3, d.app.selEqu);
		d.Press(KeyCode.UpArrow, 10);
		d.Press(KeyCode.UpArrow, 10);
		Assert.Equal(0, d.app.selOptSta);
		Input.Tap(518, 40);
		d.Until(() => false, 10);
		Assert.Equal(1, d.app.skill_equ_flg);
	}

	// Skill 3 heals the party (kind 10, column 3 not 0) for power 30 x mind / 100 and costs 3 EN.
	[Fact]
	public void AHealingSkillUsedFromTheSkillListHealsByItsPowerAndCostsItsEnButNoUsesNothing()
	{
		Driver d = Driver.OnMap3();
		int chr = d.app.scr_hensu[269];
		d.Call("sint_bit_set", d.app, d.app.scr_hensu, 602 + chr * 15, 15, 3 + 1, 1);	// learnt
		d.Call("sint_set2", d.app, d.app.scr_hensu, 394 + chr, 1115 + chr, 10);	// hp 10
		int sp = (int)d.Call("get_chr_sp", d.app, chr);
		int mind = d.app.scr_hensu[498 + chr] + d.app.scr_hensu[586 + chr] + d.app.scr_hensu[960 + chr];
		d.OpenEntry(6);
		d.Press(KeyCode.UpArrow, 10);	// over the slots to the skill-list row
		d.Press(KeyCode.RightArrow, 10);	// the skill list
		Assert.Equal(3, d.app.have_item_list[0]);
		d.Press(KeyCode.DownArrow, 10);
		d.Press(KeyCode.Return, 10);	// use: "no" is first
		Assert.Equal(6, d.app.item_use_mode);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(0, d.app.item_use_mode);
		Assert.Equal(10, (int)d.Call("chr_para_get", d.app, chr, 6));
		Assert.Equal(sp, (int)d.Call("get_chr_sp", d.app, chr));
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.RightArrow, 10);	// yes
		d.Press(KeyCode.Return, 10);
		Assert.Equal(10 + 30 * mind / 100, (int)d.Call("chr_para_get", d.app, chr, 6));
		Assert.Equal(sp - 3, (int)d.Call("get_chr_sp", d.app, chr));
		d.Press(KeyCode.Backspace, 10);
		d.Press(KeyCode.Backspace, 10);
		d.Press(KeyCode.Backspace, 10);
		Assert.Equal(0x20, d.app.mnuFlg);
	}

	// The quest board is shop 6. On map 3 it stands on cell 2,1, right above the hero's start
	// (character 4, label 5 of src/Resources/mstr_004): its talk sets variable 301 to 6, which makes
	// the list. Leaving asks the map script for its label 44, which ends the talk (variable 3, flag 36).
	static void OpenBoard(Driver d)
	{
		Input.Hold(KeyCode.UpArrow);	// the board stops him: he only turns to face it
		d.Until(() => false, 10);
		Input.Release(KeyCode.UpArrow);
		d.Until(() => false, 10);
		Assert.Equal(120, d.app.gchr_y[d.app.plyIdx]);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(6, d.app.scr_hensu[301]);
		Assert.Equal(10, d.app.shop_mode);
		Assert.Equal(0, d.app.selUse);	// the key that talked opens no quest
	}

	[Fact]
	public void AQuestAcceptedOnTheBoardTakesTheFirstFreeSlotAndLeavingHandsBackToTheScript()
	{
		Driver d = Driver.OnMap3();
		OpenBoard(d);
		Assert.Equal(3, d.app.have_item_list_max);
		d.Press(KeyCode.Return, 10);	// details
		d.Press(KeyCode.Return, 10);	// accept, then the confirmation
		Assert.Equal(4, d.app.selUse);
		d.Press(KeyCode.RightArrow, 10);
		d.Press(KeyCode.Return, 10);	// yes
		Assert.Equal(1, d.app.scr_hensu[1251]);
		Assert.Equal(1, d.app.scr_flg[400]);
		Assert.Equal(1, d.app.scr_flg[397]);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(0, d.app.selUse);
		d.Press(KeyCode.Backspace, 1);
		Assert.Equal(0, d.app.scr_hensu[301]);
		Assert.Equal(44, d.app.scr_hensu[3]);	// leaving asks the map script for its label 44
		d.Until(() => false, 5);
		Assert.Equal(0, d.app.scr_hensu[3]);
		Assert.Equal(0, d.app.scr_flg[36]);
		// the lock is gone: the hero walks again
		int x = d.app.gchr_x[d.app.plyIdx];
		Input.Hold(KeyCode.RightArrow);
		d.Until(() => false, 10);
		Input.Release(KeyCode.RightArrow);
		Assert.True(d.app.gchr_x[d.app.plyIdx] > x);
	}

	[Fact]
	public void TheBoardRefusesAQuestAboveTheHuntersRankOrASeventhQuest()
	{
		Driver d = Driver.OnMap3();
		OpenBoard(d);
		d.Press(KeyCode.DownArrow, 10);
		d.Press(KeyCode.DownArrow, 10);
		Assert.Equal(2, d.app.itemIdx);	// quest 2 needs rank 1
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.Return, 10);
		Assert.NotEqual(0, d.app.dialogFlg);
		Assert.Equal(0, d.app.scr_flg[402]);
		Assert.Equal(0, d.app.scr_hensu[1251]);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(0, d.app.dialogFlg);
		d.Press(KeyCode.Backspace, 10);	// back to the list
		d.Press(KeyCode.UpArrow, 10);
		d.Press(KeyCode.UpArrow, 10);
		Assert.Equal(0, d.app.itemIdx);
		for (int i = 1251; i <= 1256; i++) {
			d.app.scr_hensu[i] = 9;
		}
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.Return, 10);
		Assert.NotEqual(0, d.app.dialogFlg);
		Assert.NotEqual(4, d.app.selUse);
		Assert.Equal(0, d.app.scr_flg[400]);
	}

	[Fact]
	public void AcceptedQuestsTakeTheFreeSlotsInTurnAndShowInTheMenusQuestList()
	{
		Driver d = Driver.OnMap3();
		d.app.scr_flg[400 + 3] = 1;	// the story entry (story list) is shown, not in the quest list
		d.OpenEntry(3);
		Assert.Equal(1, d.app.have_item_list_max);
		Assert.Equal(3, d.app.have_item_list[0]);
		d.Press(KeyCode.Backspace, 20);
		d.Press(KeyCode.Backspace, 20);
		OpenQuestList(d);
		Assert.Equal(0, d.app.have_item_list_max);
		d.Press(KeyCode.Backspace, 20);
		d.Press(KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		// as the script's QUEST_SET command does
		d.Call("quest_accept", d.app, 2);
		d.Call("quest_accept", d.app, 0);
		Assert.Equal(3, d.app.scr_hensu[1251]);
		Assert.Equal(1, d.app.scr_hensu[1252]);
		Assert.Equal(1, d.app.scr_flg[400]);
		Assert.Equal(1, d.app.scr_flg[402]);
		Assert.Equal(0, d.app.scr_flg[401]);
		Assert.Equal(1, d.app.scr_flg[397]);
		d.Until(() => false, 5);
		OpenQuestList(d);
		Assert.Equal(2, d.app.have_item_list_max);
		Assert.Equal(0, d.app.have_item_list[0]);	// in the list's own order
		Assert.Equal(2, d.app.have_item_list[1]);
		d.Press(KeyCode.Backspace, 20);
		d.Press(KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		// with all six slots taken a further quest is not stored
		for (int i = 1253; i <= 1256; i++) {
			d.app.scr_hensu[i] = 9;
		}
		d.Call("quest_accept", d.app, 1);
		Assert.Equal(0, d.app.scr_flg[401]);
		Assert.Equal(-1, (int)d.Call("quest_hen_idx_get", d.app, 1));
	}
}
