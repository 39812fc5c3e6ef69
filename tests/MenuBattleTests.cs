using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The field menu opens with the menu key (KeyCode.Menu) while the hero stands still; its twelve
// entries are two rows of six (0 items, 1 equipment, ... 8 system/save, 11 the paid shop). Map 3
// (src/Resources/map003_5) has encounter group 0 on rows 7 to 9; monster stats are in set1_022.
public class MenuBattleTests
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

	static int Hp(Driver d) { return (int)Call(d, "chr_para_get", d.app, d.app.scr_hensu[269], 6); }
	static void SetHp(Driver d, int hp) { Call(d, "sint_set2", d.app, d.app.scr_hensu, 394 + d.app.scr_hensu[269], 1115 + d.app.scr_hensu[269], hp); }
	static int Exp(Driver d) { return (int)Call(d, "sint_get", d.app, d.app.scr_hensu, 808 + d.app.scr_hensu[269] * 2); }
	static int Money(Driver d) { return (int)Call(d, "sint_get", d.app, d.app.scr_hensu, 308); }
	static int X(Driver d) { return d.app.gchr_x[d.app.plyIdx]; }
	static int Y(Driver d) { return d.app.gchr_y[d.app.plyIdx]; }

	static void Press(Driver d, KeyCode k, int frames = 5)
	{
		Input.Press(k);
		d.Until(() => false, frames);
	}

	static void Walk(Driver d, KeyCode k, int frames)
	{
		Input.Hold(k);
		d.Until(() => false, frames);
		Input.Release(k);
		d.Until(() => false, 10);
	}

	// Opens the field menu and the given entry (a key may first only switch to key mode).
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

	// Walks down from the start into the encounter rows, then up and down on them, until a
	// battle takes the screen; it comes after a few steps there, never on the way down.
	static void ToBattle(Driver d)
	{
		Walk(d, KeyCode.RightArrow, 20);
		Input.Hold(KeyCode.DownArrow);
		d.Until(() => Y(d) >= 420, 100);
		Input.Release(KeyCode.DownArrow);
		Assert.Equal(13, d.app.gamPha);
		bool met = false;
		for (int i = 0; i < 40 && !met; i++) {
			KeyCode k = (i % 2 == 0) ? KeyCode.DownArrow : KeyCode.UpArrow;
			Input.Hold(k);
			met = d.Until(() => d.app.gamPha != 13, 8);
			Input.Release(k);
			met = d.Until(() => d.app.gamPha != 13, 4);
		}
		Assert.True(met);
		Assert.True(Y(d) >= 420);
		Assert.True(d.Until(() => d.app.gamPha == 34 && d.app.btl_pha == 2, 600));
	}

	[Fact]
	public void AHealingItemFromTheMenuHealsTheHurtHeroUpToHisMaximumAndIsUsedUp()
	{
		Driver d = OnMap3();
		int max = (int)Call(d, "chr_para_get", d.app, d.app.scr_hensu[269], 8);
		d.app.scr_flg[720] = 2;		// item 0 heals 50
		SetHp(d, 10);
		OpenEntry(d, 0);
		Assert.Equal(1, d.app.have_item_list_max);
		Press(d, KeyCode.Return);	// the item, then the member
		Press(d, KeyCode.Return);
		Assert.Equal(60, Hp(d));
		Assert.Equal(1, d.app.scr_flg[720]);
		Press(d, KeyCode.Return);
		Assert.Equal(max, Hp(d));
		Assert.Equal(0, d.app.scr_flg[720]);
		// the empty list goes back to the groups; back twice closes the menu
		Press(d, KeyCode.Return, 20);
		Assert.Equal(0, d.app.item_use_mode);
		Press(d, KeyCode.Backspace, 10);
		Press(d, KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		Walk(d, KeyCode.RightArrow, 20);
		Assert.True(X(d) > 120);
	}

	[Fact]
	public void AHealingItemOnAHeroAtFullHealthIsRefusedAndKept()
	{
		Driver d = OnMap3();
		int max = Hp(d);
		d.app.scr_flg[720] = 1;
		OpenEntry(d, 0);
		Press(d, KeyCode.Return);
		Press(d, KeyCode.Return);
		Assert.NotEqual(0, d.app.dialogFlg);
		Assert.Equal(1, d.app.scr_flg[720]);
		Assert.Equal(max, Hp(d));
		Press(d, KeyCode.Return);
		Assert.Equal(0, d.app.dialogFlg);
	}

	[Fact]
	public void TheMenuOpensEachEntryAndBackLeavesItButThePaidShopStaysRefused()
	{
		Driver d = OnMap3();
		OpenEntry(d, 1);
		Press(d, KeyCode.Backspace, 20);
		Assert.Equal(0x20, d.app.mnuFlg);
		for (int i = 0; i < 8; i++) {
			Press(d, KeyCode.RightArrow);
		}
		Press(d, KeyCode.DownArrow);
		for (int i = 0; i < 12 && d.app.selMnu != 11; i++) {
			Press(d, KeyCode.LeftArrow);
		}
		Assert.Equal(11, d.app.selMnu);
		Press(d, KeyCode.Return, 10);
		Press(d, KeyCode.Return, 10);
		Assert.Equal(0x20, d.app.mnuFlg);
		Assert.Equal(0, d.app.kakin_shop_flg);
	}

	[Fact]
	public void SavingInASlotAndLoadingItFromTheTitleRestoresTheFlagsAndThePosition()
	{
		Driver d = OnMap3();
		Walk(d, KeyCode.RightArrow, 20);
		int x = X(d);
		d.app.scr_flg[1600] = 7;
		OpenEntry(d, 8);
		Press(d, KeyCode.Return, 10);	// save
		Assert.Equal(25, d.app.sys_menu_pha);
		Press(d, KeyCode.Return, 10);	// slot 1
		Press(d, KeyCode.Return, 10);	// yes
		Assert.Equal(27, d.app.sys_menu_pha);
		Press(d, KeyCode.Return, 10);	// the "saved" note
		Assert.Equal(25, d.app.sys_menu_pha);
		Press(d, KeyCode.Backspace, 10);
		Press(d, KeyCode.Backspace, 10);
		Press(d, KeyCode.Backspace, 20);
		Assert.Equal(0, d.app.mnuFlg);
		// later play (and its quick save) that the slot must not bring back
		d.app.scr_flg[1600] = 9;
		Walk(d, KeyCode.RightArrow, 20);
		Assert.NotEqual(x, X(d));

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
			Press(g, KeyCode.Return, 10);
		}
		Assert.True(g.Until(() => g.app.gamPha == 13, 300));
		g.Until(() => false, 5);
		Assert.Equal(3, g.app.scr_hensu[299]);
		Assert.Equal(x, X(g));
		Assert.Equal(120, Y(g));
		Assert.Equal(7, g.app.scr_flg[1600]);
	}

	[Fact]
	public void WalkingOnTheEncounterRowsStartsABattleThatAttacksWinWithExperienceAndMoney()
	{
		Driver d = OnMap3();
		int chr = d.app.scr_hensu[269];
		int money = Money(d);
		int lv = d.app.scr_hensu[738 + chr];
		int max = (int)Call(d, "chr_para_get", d.app, chr, 8);
		Call(d, "sint_set", d.app, d.app.scr_hensu, 746 + chr * 2, 5);	// 5 to the next level
		ToBattle(d);
		int x = X(d), y = Y(d);
		Assert.True(y >= 420);
		Assert.True(d.app.btl_mst_max > 0);
		for (int i = 0; i < 40 && d.app.gamPha == 34 && d.app.btl_pha != 19; i++) {
			if (d.app.btl_pha == 2) {
				Assert.Equal(3, d.app.selBtl);	// attack is the first choice
				Press(d, KeyCode.Return);
			}
			d.Until(() => false, 10);
		}
		Assert.Equal(19, d.app.btl_pha);
		int exp = d.app.btl_get_exp, gold = d.app.btl_get_gold;
		Assert.True(exp > 0);
		Assert.True(gold > 0);
		d.Until(() => false, 20);
		Press(d, KeyCode.Return);
		Assert.True(d.Until(() => d.app.gamPha == 13, 300));
		d.Until(() => false, 5);
		Assert.Equal(exp, Exp(d));
		Assert.Equal(money + gold, Money(d));
		Assert.Equal(x, X(d));
		Assert.Equal(y, Y(d));
		Assert.Equal(lv + 1, d.app.scr_hensu[738 + chr]);
		Assert.True((int)Call(d, "chr_para_get", d.app, chr, 8) > max);
		Assert.True((int)Call(d, "sint_get", d.app, d.app.scr_hensu, 746 + chr * 2) > 0);
	}

	[Fact]
	public void EscapingEndsTheBattleWithNothingGained()
	{
		Driver d = OnMap3();
		int money = Money(d);
		ToBattle(d);
		Press(d, KeyCode.DownArrow);
		Assert.Equal(0, d.app.selBtl);
		Press(d, KeyCode.Return);
		for (int i = 0; i < 60 && d.app.gamPha != 13; i++) {
			if (d.app.gamPha == 34 && d.app.btl_pha == 19) {
				Press(d, KeyCode.Return);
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
		Driver d = OnMap3();
		int chr = d.app.scr_hensu[269];
		Call(d, "add_have_wep_item", d.app, 101, 0, new short[0]);	// attack 15
		int atk = (int)Call(d, "get_equ_wep_atk", d.app, chr, 0);
		OpenEntry(d, 1);
		Press(d, KeyCode.Return, 10);	// weapon
		Press(d, KeyCode.Return, 10);	// the first in the list
		Assert.Equal(101, d.app.scr_hensu[514 + chr]);
		Assert.Equal(atk + 15, (int)Call(d, "get_equ_wep_atk", d.app, chr, 0));
		Assert.Equal(-1, d.app.scr_hensu[1700]);
		Press(d, KeyCode.Return, 10);	// weapon
		Press(d, KeyCode.Return, 10);	// "none" heads the list
		Assert.Equal(-1, d.app.scr_hensu[514 + chr]);
		Assert.Equal(atk, (int)Call(d, "get_equ_wep_atk", d.app, chr, 0));
		Assert.Equal(101, (d.app.scr_hensu[1700] & 0xff) + 100);
		Press(d, KeyCode.Backspace, 20);
		Assert.Equal(0x20, d.app.mnuFlg);
	}
	[Fact]
	public void LosingTheBattleEndsInGameOverWhoseTitleChoiceLeadsBackToTheTitle()
	{
		Driver d = OnMap3();
		SetHp(d, 1);
		ToBattle(d);
		for (int i = 0; i < 40 && d.app.gamPha == 34; i++) {
			if (d.app.btl_pha == 2) {
				Press(d, KeyCode.UpArrow);
				Press(d, KeyCode.UpArrow);
				Assert.Equal(1, d.app.selBtl);	// defend
				Press(d, KeyCode.Return);
			}
			d.Until(() => false, 10);
		}
		Assert.True(d.Until(() => d.app.gamPha == 39 && d.app.q_active == 1, 100));
		d.Until(() => false, 10);
		// revive, retry, to the title; the last asks again with "no" first
		Press(d, KeyCode.DownArrow);
		Press(d, KeyCode.DownArrow);
		Assert.Equal(2, d.app.selAsk);
		Press(d, KeyCode.Return);
		Assert.Equal(3, d.app.q_active2);
		Press(d, KeyCode.UpArrow);
		Press(d, KeyCode.Return);
		Assert.True(d.Until(() => d.app.gamPha == 7, 100));
	}
}
