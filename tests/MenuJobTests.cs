using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Field menu entries 3 (story / quest notes), 6 (skill rings) and 7 (formation / tactics); the party
// order is scr_hensu[269..274] (character numbers, -1 empty), a member's column scr_hensu[538 + chr].
// Accepted quests sit in scr_hensu[1251..1256] as quest number + 1, with scr_flg[400 + quest] set;
// the quests and their board conditions are in src/gameSystem_tbl_quest.cs.
public class MenuJobTests
{
	static Driver OnMap3()
	{
		Driver d = new Driver();
		d.ToTitle();
		Assert.True(d.TapUntil(480, 430, () => d.app.gamPha == 113));
		Assert.True(d.TapUntil(480, 570, () => d.app.gamPha != 113, 20));
		Assert.True(d.TapUntil(243, 421, () => d.app.gamPha != 57, 20));
		Assert.True(d.Until(() => d.app.gamPha == 13 && d.app.scr_hensu[299] == 3, 1500));
		d.Until(() => false, 10);
		return d;
	}

	static object Call(Driver d, string name, params object[] a)
	{
		foreach (MethodInfo m in typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)) {
			if (m.Name == name && m.GetParameters().Length == a.Length) {
				return m.Invoke(d.game, a);
			}
		}
		throw new MissingMethodException(name);
	}

	static void Press(Driver d, KeyCode k, int frames = 5)
	{
		Input.Press(k);
		d.Until(() => false, frames);
	}

	static void OpenEntry(Driver d, int entry)
	{
		Press(d, KeyCode.Menu);
		Assert.True(d.Until(() => d.app.menu_act_time == 0 && d.app.mnuFlg != 0, 30));
		if (entry >= 6) {
			Press(d, KeyCode.DownArrow);
		}
		for (int i = 0; i < 8 && d.app.selMnu != entry; i++) {
			Press(d, KeyCode.RightArrow);
		}
		Assert.Equal(entry, d.app.selMnu);
		for (int i = 0; i < 3 && (d.app.mnuFlg & 0x10) == 0; i++) {
			Press(d, KeyCode.Return, 10);
		}
		Assert.NotEqual(0, d.app.mnuFlg & 0x10);
	}

	// Quest tab of entry 3: from the list, down to the tabs, right to the quest tab, up into its list.
	static void OpenQuestList(Driver d)
	{
		OpenEntry(d, 3);
		Press(d, KeyCode.DownArrow, 10);
		Press(d, KeyCode.RightArrow, 10);
		Press(d, KeyCode.UpArrow, 10);
		Assert.Equal(1, d.app.show_quest);
	}

	[Fact]
	public void TheFormationSwapsTwoMembersAndTheNewOrderStaysAfterTheMenuCloses()
	{
		Driver d = OnMap3();
		d.app.scr_hensu[270] = 1;	// a second member
		d.app.scr_hensu[538 + 1] = 1;	// in the back column
		OpenEntry(d, 7);
		Assert.Equal(2, d.app.player_max);
		Press(d, KeyCode.DownArrow, 10);	// from the tabs to the first member
		Press(d, KeyCode.Return, 10);	// pick him
		Press(d, KeyCode.DownArrow, 10);
		Press(d, KeyCode.Return, 10);	// put him in second place
		Assert.Equal(1, d.app.scr_hensu[269]);
		Assert.Equal(0, d.app.scr_hensu[270]);
		// each keeps his own column
		Assert.Equal(0, d.app.scr_hensu[538]);
		Assert.Equal(1, d.app.scr_hensu[538 + 1]);
		// picking and putting back in the same place changes nothing
		Press(d, KeyCode.Return, 10);
		Press(d, KeyCode.Return, 10);
		Assert.Equal(1, d.app.scr_hensu[269]);
		Press(d, KeyCode.Backspace, 20);
		Press(d, KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		Assert.Equal(1, d.app.scr_hensu[269]);
		Assert.Equal(0, d.app.scr_hensu[270]);
	}

	[Fact]
	public void ASkillRingGoesFromTheBagIntoTheFirstSlotAndNoneTakesItBack()
	{
		Driver d = OnMap3();
		int chr = d.app.scr_hensu[269];
		d.app.scr_flg[720 + 358] = 1;	// ring 358 (kind bit 8)
		OpenEntry(d, 6);
		Assert.Equal(3, d.app.selEqu);
		Press(d, KeyCode.Return, 10);	// the first slot's list
		Assert.Equal(1, d.app.selUse);
		Assert.Equal(358, d.app.have_item_list[0]);
		Press(d, KeyCode.Return, 10);
		Assert.Equal(358, d.app.scr_hensu[530 + chr]);
		Assert.Equal(0, d.app.scr_flg[720 + 358]);
		Press(d, KeyCode.Return, 10);
		Assert.Equal(9999, d.app.have_item_list[0]);	// "none" heads the list
		Press(d, KeyCode.Return, 10);
		Assert.Equal(-1, d.app.scr_hensu[530 + chr]);
		Assert.Equal(1, d.app.scr_flg[720 + 358]);
		// the second slot is locked below its level: its list does not open
		Press(d, KeyCode.DownArrow, 10);
		Assert.Equal(4, d.app.selEqu);
		Press(d, KeyCode.Return, 10);
		Assert.Equal(0, d.app.selUse);
		Press(d, KeyCode.Backspace, 20);
		Assert.Equal(0x20, d.app.mnuFlg);
	}

	// Skill 3 heals the party (kind 10, column 3 not 0) for power 30 x mind / 100 and costs 3 EN.
	[Fact]
	public void AHealingSkillUsedFromTheSkillListHealsByItsPowerAndCostsItsEnButNoUsesNothing()
	{
		Driver d = OnMap3();
		int chr = d.app.scr_hensu[269];
		Call(d, "sint_bit_set", d.app, d.app.scr_hensu, 602 + chr * 15, 15, 3 + 1, 1);	// learnt
		Call(d, "sint_set2", d.app, d.app.scr_hensu, 394 + chr, 1115 + chr, 10);	// hp 10
		int sp = (int)Call(d, "get_chr_sp", d.app, chr);
		int mind = d.app.scr_hensu[498 + chr] + d.app.scr_hensu[586 + chr] + d.app.scr_hensu[960 + chr];
		OpenEntry(d, 6);
		Press(d, KeyCode.UpArrow, 10);	// over the slots to the skill-list row
		Press(d, KeyCode.RightArrow, 10);	// the skill list
		Assert.Equal(3, d.app.have_item_list[0]);
		Press(d, KeyCode.DownArrow, 10);
		Press(d, KeyCode.Return, 10);	// use: "no" is first
		Assert.Equal(6, d.app.item_use_mode);
		Press(d, KeyCode.Return, 10);
		Assert.Equal(0, d.app.item_use_mode);
		Assert.Equal(10, (int)Call(d, "chr_para_get", d.app, chr, 6));
		Assert.Equal(sp, (int)Call(d, "get_chr_sp", d.app, chr));
		Press(d, KeyCode.Return, 10);
		Press(d, KeyCode.RightArrow, 10);	// yes
		Press(d, KeyCode.Return, 10);
		Assert.Equal(10 + 30 * mind / 100, (int)Call(d, "chr_para_get", d.app, chr, 6));
		Assert.Equal(sp - 3, (int)Call(d, "get_chr_sp", d.app, chr));
		Press(d, KeyCode.Backspace, 10);
		Press(d, KeyCode.Backspace, 10);
		Press(d, KeyCode.Backspace, 10);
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
		Press(d, KeyCode.Return, 10);
		Assert.Equal(6, d.app.scr_hensu[301]);
		Assert.Equal(10, d.app.shop_mode);
		Assert.Equal(0, d.app.selUse);	// the key that talked opens no quest
	}

	[Fact]
	public void AQuestAcceptedOnTheBoardTakesTheFirstFreeSlotAndLeavingHandsBackToTheScript()
	{
		Driver d = OnMap3();
		OpenBoard(d);
		Assert.Equal(3, d.app.have_item_list_max);
		Press(d, KeyCode.Return, 10);	// details
		Press(d, KeyCode.Return, 10);	// accept, then the confirmation
		Assert.Equal(4, d.app.selUse);
		Press(d, KeyCode.RightArrow, 10);
		Press(d, KeyCode.Return, 10);	// yes
		Assert.Equal(1, d.app.scr_hensu[1251]);
		Assert.Equal(1, d.app.scr_flg[400]);
		Assert.Equal(1, d.app.scr_flg[397]);
		Press(d, KeyCode.Return, 10);
		Assert.Equal(0, d.app.selUse);
		Press(d, KeyCode.Backspace, 1);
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
		Driver d = OnMap3();
		OpenBoard(d);
		Press(d, KeyCode.DownArrow, 10);
		Press(d, KeyCode.DownArrow, 10);
		Assert.Equal(2, d.app.itemIdx);	// quest 2 needs rank 1
		Press(d, KeyCode.Return, 10);
		Press(d, KeyCode.Return, 10);
		Assert.NotEqual(0, d.app.dialogFlg);
		Assert.Equal(0, d.app.scr_flg[402]);
		Assert.Equal(0, d.app.scr_hensu[1251]);
		Press(d, KeyCode.Return, 10);
		Assert.Equal(0, d.app.dialogFlg);
		Press(d, KeyCode.Backspace, 10);	// back to the list
		Press(d, KeyCode.UpArrow, 10);
		Press(d, KeyCode.UpArrow, 10);
		Assert.Equal(0, d.app.itemIdx);
		for (int i = 1251; i <= 1256; i++) {
			d.app.scr_hensu[i] = 9;
		}
		Press(d, KeyCode.Return, 10);
		Press(d, KeyCode.Return, 10);
		Assert.NotEqual(0, d.app.dialogFlg);
		Assert.NotEqual(4, d.app.selUse);
		Assert.Equal(0, d.app.scr_flg[400]);
	}

	[Fact]
	public void AcceptedQuestsTakeTheFreeSlotsInTurnAndShowInTheMenusQuestList()
	{
		Driver d = OnMap3();
		d.app.scr_flg[400 + 3] = 1;	// the story entry (story list) is shown, not in the quest list
		OpenEntry(d, 3);
		Assert.Equal(1, d.app.have_item_list_max);
		Assert.Equal(3, d.app.have_item_list[0]);
		Press(d, KeyCode.Backspace, 20);
		Press(d, KeyCode.Backspace, 20);
		OpenQuestList(d);
		Assert.Equal(0, d.app.have_item_list_max);
		Press(d, KeyCode.Backspace, 20);
		Press(d, KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		// as the script's QUEST_SET command does
		Call(d, "quest_accept", d.app, 2);
		Call(d, "quest_accept", d.app, 0);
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
		Press(d, KeyCode.Backspace, 20);
		Press(d, KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		// with all six slots taken a further quest is not stored
		for (int i = 1253; i <= 1256; i++) {
			d.app.scr_hensu[i] = 9;
		}
		Call(d, "quest_accept", d.app, 1);
		Assert.Equal(0, d.app.scr_flg[401]);
		Assert.Equal(-1, (int)Call(d, "quest_hen_idx_get", d.app, 1));
	}
}
