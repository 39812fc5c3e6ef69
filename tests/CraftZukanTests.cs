using UnityEngine;
using Xunit;

// Bestiary (menu entry 4): a level a monster at scr_hensu[5400 + n / 2] (1 met, 2 defeated);
// crafting: gouse_make_tbl rows, materials are held creatures (scr_hensu 3229 + 6, 3245 + 100).
public class CraftZukanTests
{
	static int Zukan(Driver d, int mon) { return (int)d.Call("monster_zukan_info", d.app, mon); }

	[Fact]
	public void AMonsterBeatenInBattleIsShownInTheBestiaryAndAnUnmetOneStaysHidden()
	{
		Driver d = Driver.OnMap3();
		d.ToBattle();
		int mon = d.app.btl_emy_no[0];
		Assert.Equal(1, Zukan(d, mon));	// met
		for (int i = 0; i < 40 && d.app.gamPha == 34 && d.app.btl_pha != 19; i++) {
			if (d.app.btl_pha == 2) {
				d.Press(KeyCode.Return);
			}
			d.Until(() => false, 10);
		}
		Assert.Equal(19, d.app.btl_pha);
		d.Until(() => false, 20);
		d.Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.gamPha == 13, 300));
		d.Until(() => false, 5);
		Assert.Equal(2, Zukan(d, mon));	// defeated
		d.OpenEntry(4);
		// the list follows mon_zukan_narabi_tbl: a heading, then monsters 0..4; unmet ones are -1
		Assert.Equal(6, d.app.have_item_list_max);
		for (int i = 1; i < 6; i++) {
			Assert.Equal(i - 1 == mon ? mon : -1, d.app.have_item_list[i]);
		}
		for (int i = 0; i < 8 && d.app.itemIdx != mon + 1; i++) {
			d.Press(KeyCode.DownArrow);
		}
		Assert.Equal(mon + 1, d.app.itemIdx);
		Assert.Equal(mon, d.app.zukan_monster_group_tbl[0]);
		d.Until(() => false, 10);
		Assert.Equal(0, d.app.genCnt);	// its model loaded
		d.Press(KeyCode.Backspace, 20);
		Assert.Equal(0x20, d.app.mnuFlg);
	}

	[Fact]
	public void EscapingLeavesTheMonsterMetButNotDefeated()
	{
		Driver d = Driver.OnMap3();
		d.ToBattle();
		int mon = d.app.btl_emy_no[0];
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.Return);
		for (int i = 0; i < 60 && d.app.gamPha != 13; i++) {
			if (d.app.gamPha == 34 && d.app.btl_pha == 19) {
				d.Press(KeyCode.Return);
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
		Driver d = Driver.OnMap3();
		d.Call("have_sozai_add", d.app, 0, 5, 0, 1, -1);	// stored slots 0 and 1
		d.Call("have_sozai_add", d.app, 1, 5, 0, 1, -1);
		Assert.Equal(0, (int)d.Call("gousei_item_make", d.app, 0, 1, -1, 0, 0));
		Assert.Equal(100, (int)d.Call("gousei_item_make", d.app, 1, 0, -1, 0, 0));
		short[] soz = { -1, -1, -1 };
		Assert.Equal(1, (int)d.Call("recipe_mon_search", d.app, 0, soz, 2));
		Assert.Equal(0, soz[0]);
		Assert.Equal(1, soz[1]);
		d.app.gousei_sozai[0] = soz[0];
		d.app.gousei_sozai[1] = soz[1];
		d.app.gousei_item_no = 0;
		d.Call("sozai_gousei_end", d.app);
		Assert.Equal(0, (int)d.Call("get_have_sozai_num", d.app, 1, -1));
		Assert.Equal(-1, d.app.gousei_item_no);
	}

	[Fact]
	public void WithoutTheRightMaterialsNoRecipeIsFound()
	{
		Driver d = Driver.OnMap3();
		short[] soz = { -1, -1, -1 };
		Assert.Equal(0, (int)d.Call("recipe_mon_search", d.app, 0, soz, 2));
		d.Call("have_sozai_add", d.app, 0, 5, 0, 1, -1);
		Assert.Equal(0, (int)d.Call("recipe_mon_search", d.app, 0, soz, 2));
		d.Call("have_sozai_add", d.app, 3, 5, 0, 1, -1);	// attribute 3: the pair makes item 1
		Assert.Equal(0, (int)d.Call("recipe_mon_search", d.app, 0, soz, 2));	// a miss first
		Assert.Equal(1, (int)d.Call("recipe_mon_search", d.app, 1, soz, 2));
		Assert.Equal(0, soz[0]);
		Assert.Equal(1, soz[1]);
		Assert.Equal(0, (int)d.Call("recipe_mon_search", d.app, 0, soz, 2));
		Assert.Equal(1, (int)d.Call("get_have_sozai_num", d.app, 1, 3));
	}
}
