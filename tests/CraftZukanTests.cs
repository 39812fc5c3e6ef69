using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Bestiary (menu entry 4): a level a monster at scr_hensu[5400 + n / 2] (1 met, 2 defeated);
// crafting: gouse_make_tbl rows, materials are held creatures (scr_hensu 3229 + 6, 3245 + 100).
public class CraftZukanTests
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

	static int Zukan(Driver d, int mon) { return (int)Call(d, "monster_zukan_info", d.app, mon); }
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

	static void ToBattle(Driver d)
	{
		Walk(d, KeyCode.RightArrow, 20);
		Input.Hold(KeyCode.DownArrow);
		d.Until(() => Y(d) >= 420, 100);
		Input.Release(KeyCode.DownArrow);
		bool met = false;
		for (int i = 0; i < 40 && !met; i++) {
			KeyCode k = (i % 2 == 0) ? KeyCode.DownArrow : KeyCode.UpArrow;
			Input.Hold(k);
			met = d.Until(() => d.app.gamPha != 13, 8);
			Input.Release(k);
			met = d.Until(() => d.app.gamPha != 13, 4);
		}
		Assert.True(met);
		Assert.True(d.Until(() => d.app.gamPha == 34 && d.app.btl_pha == 2, 600));
	}

	[Fact]
	public void AMonsterBeatenInBattleIsShownInTheBestiaryAndAnUnmetOneStaysHidden()
	{
		Driver d = OnMap3();
		ToBattle(d);
		int mon = d.app.btl_emy_no[0];
		Assert.Equal(1, Zukan(d, mon));	// met
		for (int i = 0; i < 40 && d.app.gamPha == 34 && d.app.btl_pha != 19; i++) {
			if (d.app.btl_pha == 2) {
				Press(d, KeyCode.Return);
			}
			d.Until(() => false, 10);
		}
		Assert.Equal(19, d.app.btl_pha);
		d.Until(() => false, 20);
		Press(d, KeyCode.Return);
		Assert.True(d.Until(() => d.app.gamPha == 13, 300));
		d.Until(() => false, 5);
		Assert.Equal(2, Zukan(d, mon));	// defeated
		OpenEntry(d, 4);
		// the list follows mon_zukan_narabi_tbl: a heading, then monsters 0..4; unmet ones are -1
		Assert.Equal(6, d.app.have_item_list_max);
		for (int i = 1; i < 6; i++) {
			Assert.Equal(i - 1 == mon ? mon : -1, d.app.have_item_list[i]);
		}
		for (int i = 0; i < 8 && d.app.itemIdx != mon + 1; i++) {
			Press(d, KeyCode.DownArrow);
		}
		Assert.Equal(mon + 1, d.app.itemIdx);
		Assert.Equal(mon, d.app.zukan_monster_group_tbl[0]);
		d.Until(() => false, 10);
		Assert.Equal(0, d.app.genCnt);	// its model loaded
		Press(d, KeyCode.Backspace, 20);
		Assert.Equal(0x20, d.app.mnuFlg);
	}

	[Fact]
	public void EscapingLeavesTheMonsterMetButNotDefeated()
	{
		Driver d = OnMap3();
		ToBattle(d);
		int mon = d.app.btl_emy_no[0];
		Press(d, KeyCode.DownArrow);
		Press(d, KeyCode.Return);
		for (int i = 0; i < 60 && d.app.gamPha != 13; i++) {
			if (d.app.gamPha == 34 && d.app.btl_pha == 19) {
				Press(d, KeyCode.Return);
			}
			d.Until(() => false, 5);
		}
		Assert.Equal(13, d.app.gamPha);
		Assert.Equal(1, Zukan(d, mon));
	}

	// Materials are held creatures; monsters 0..2 are of attribute 2, 3 and 4 of attribute 3, and
	// the first material's group (gousei_group_tbl) picks the result column of the row.
	[Fact]
	public void TwoCreaturesOfTheRecipesAttributesMakeItsItemAndAreUsedUp()
	{
		Driver d = OnMap3();
		Call(d, "have_sozai_add", d.app, 0, 5, 0, 1, -1);	// stored slots 0 and 1
		Call(d, "have_sozai_add", d.app, 1, 5, 0, 1, -1);
		Assert.Equal(0, (int)Call(d, "gousei_item_make", d.app, 0, 1, -1, 0, 0));
		Assert.Equal(100, (int)Call(d, "gousei_item_make", d.app, 1, 0, -1, 0, 0));
		short[] soz = { -1, -1, -1 };
		Assert.Equal(1, (int)Call(d, "recipe_mon_search", d.app, 0, soz, 2));
		Assert.Equal(0, soz[0]);
		Assert.Equal(1, soz[1]);
		d.app.gousei_sozai[0] = soz[0];
		d.app.gousei_sozai[1] = soz[1];
		d.app.gousei_item_no = 0;
		Call(d, "sozai_gousei_end", d.app);
		Assert.Equal(0, (int)Call(d, "get_have_sozai_num", d.app, 1, -1));
		Assert.Equal(-1, d.app.gousei_item_no);
	}

	[Fact]
	public void WithoutTheRightMaterialsNoRecipeIsFound()
	{
		Driver d = OnMap3();
		short[] soz = { -1, -1, -1 };
		Assert.Equal(0, (int)Call(d, "recipe_mon_search", d.app, 0, soz, 2));
		Call(d, "have_sozai_add", d.app, 0, 5, 0, 1, -1);
		Assert.Equal(0, (int)Call(d, "recipe_mon_search", d.app, 0, soz, 2));
		Call(d, "have_sozai_add", d.app, 3, 5, 0, 1, -1);	// attribute 3: the pair makes item 1
		Assert.Equal(1, (int)Call(d, "recipe_mon_search", d.app, 1, soz, 2));
		Assert.Equal(0, soz[0]);
		Assert.Equal(1, soz[1]);
		Assert.Equal(0, (int)Call(d, "recipe_mon_search", d.app, 0, soz, 2));
		Assert.Equal(1, (int)Call(d, "get_have_sozai_num", d.app, 1, 3));
	}
}
