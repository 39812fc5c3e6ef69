using UnityEngine;
using Xunit;

// The world map is map 0 (src/Resources/map000_0, mstr_001): 32 x 32 cells of floor that wrap at the
// edges (gctrl_map_png_set), with map 3's door at cell 16,15 (to map 3, cell 12,7, place 2). Map 3
// sets flag 97, the mode-0 flag of world_ride_map_flg_idx_tbl, so the field shows the world-map
// button (soft key 2, label 5) once option row 12 (sys_save[56]) is on. Its prompt's yes opens the
// map screen of gamPha 40/41 (escape on a field map, by map_escape_tbl's row for scr_hensu[260]).
public class WorldMapTests
{
	// title -> options, row 12 on -> new game on map 3
	static Driver OnMap3WithMapButton()
	{
		Driver d = new Driver();
		d.ToTitle();
		Assert.True(d.TapUntil(637, 551, () => d.app.gamPha == 19, 20));
		d.Until(() => false, 10);
		for (int i = 0; i < 3; i++) {
			Input.Tap(920, 320);		// next page: rows 12 to 15 at the last
			d.Until(() => false, 30);
		}
		Assert.True(d.TapUntil(480, 195, () => d.app.sys_save[gameSystem.KEY_DIR_MAX] != 0, 4));
		d.Press(KeyCode.Backspace);
		Assert.True(d.Until(() => d.app.gamPha == 7, 120));
		Driver.OnMap3(d);
		d.Until(() => false, 20);
		return d;
	}

	// the world-map button (885,105) and its prompt's yes: the map screen, back to the field after
	static void ToMapScreen(Driver d)
	{
		Assert.True(d.TapUntil(900, 120, () => d.app.world_map_ret_flg != 0, 10));
		for (int i = 0; i < 10 && d.app.gamPha != 41; i++) {
			d.Press(KeyCode.Return, 10);
		}
		Assert.Equal(41, d.app.gamPha);
		Assert.Equal(13, d.app.bk_gamPha);
		d.Until(() => false, 10);
	}

	// map screen -> escape -> yes -> the world map
	static void Escape(Driver d)
	{
		ToMapScreen(d);
		Assert.Equal(1, d.app.selOdr);
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.Return, 10);
		Assert.True(d.Until(() => d.app.gamPha == 13 && d.app.scr_hensu[299] == 0, 300));
		d.Until(() => false, 20);
	}

	// the escape icon (860,10) on a field map, by taps: its question's いいえ (left) closes it, はい escapes
	[Fact]
	public void TheEscapeIconAndItsQuestionAreTappedOnMap3()
	{
		Driver d = OnMap3WithMapButton();
		ToMapScreen(d);
		Assert.True(d.TapUntil(880, 30, () => d.app.selMnu == 1, 4));
		Assert.True(d.TapUntil(320, 360, () => d.app.selMnu == 0, 4));
		Assert.Equal(41, d.app.gamPha);
		Assert.True(d.TapUntil(880, 30, () => d.app.selMnu == 1, 4));
		d.TapUntil(640, 360, () => d.app.gamPha != 41, 4);
		Assert.True(d.Until(() => d.app.gamPha == 13 && d.app.scr_hensu[299] == 0, 300));
	}

	static void Walk(Driver d, KeyCode k, System.Func<bool> until)
	{
		Input.Hold(k);
		d.Until(until, 200);
		Input.Release(k);
		d.Until(() => false, 10);
	}

	[Fact]
	public void EscapeFromMap3LeadsOutToItsDoorOnTheWorldMap()
	{
		Driver d = OnMap3WithMapButton();
		Assert.Equal(2, d.app.scr_hensu[260]);
		Escape(d);
		// map 3's row: map 0, cell 16,16, place 0 (the hero walks in a little on his facing)
		Assert.Equal(0, d.app.scr_hensu[260]);
		Assert.InRange(d.X, 960 - 180, 960 + 180);
		Assert.InRange(d.Y, 960 - 180, 960 + 180);
		Assert.Equal(0, d.app.map_effect_mode);
		Assert.Equal(0, d.app.world_map_ret_flg);
	}

	[Fact]
	public void TheWorldMapIsWalkedAndItsDoorLeadsBackIntoMap3()
	{
		Driver d = OnMap3WithMapButton();
		Escape(d);
		Walk(d, d.X > 960 ? KeyCode.LeftArrow : KeyCode.RightArrow, () => d.X == 960);
		Walk(d, d.Y > 960 ? KeyCode.UpArrow : KeyCode.DownArrow, () => d.Y == 960);
		Input.Hold(KeyCode.UpArrow);
		Assert.True(d.Until(() => d.app.scr_hensu[299] == 3, 60));
		Input.Release(KeyCode.UpArrow);
		Assert.True(d.Until(() => d.app.gamPha == 13, 300));
		d.Until(() => false, 20);
		// cell 12,7 and the walk in on the door's facing (down)
		Assert.Equal(720, d.X);
		Assert.InRange(d.Y, 420, 540);
		Assert.Equal(2, d.app.scr_hensu[260]);
	}

	[Fact]
	public void EscapeWhereThePlaceHasNoRowIsRefusedAndSoftKey1GoesBackToTheField()
	{
		Driver d = OnMap3WithMapButton();
		// map 3's door to map 2 (cell 10,5) sets place 1, map 2's own, which has no row
		Walk(d, KeyCode.RightArrow, () => d.X >= 600);
		Input.Hold(KeyCode.DownArrow);
		Assert.True(d.Until(() => d.app.scr_hensu[299] == 2, 60));
		Input.Release(KeyCode.DownArrow);
		Assert.True(d.Until(() => d.app.gamPha == 13, 300));
		d.Until(() => false, 30);
		Assert.Equal(1, d.app.scr_hensu[260]);
		ToMapScreen(d);
		Assert.Equal(-1, d.app.selOdr);
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.Return, 10);
		Assert.Equal(0, d.app.selMnu);
		Assert.Equal(41, d.app.gamPha);
		// soft key 1 (the back button at 872,546) fades back to the field
		Assert.True(d.TapUntil(890, 560, () => d.app.gamPha == 13, 30));
		d.Until(() => false, 20);
		Assert.Equal(2, d.app.scr_hensu[299]);
		d.Walk(KeyCode.UpArrow, 30);
		Assert.True(d.Y < 240);
	}

	[Fact]
	public void TheWarpItemBoughtOnMap3TakesTheHeroToItsPlaceOnTheWorldMap()
	{
		Driver d = OnMap3WithMapButton();
		// the shopkeeper (cell 14,4): Buy, the fifth entry (item 6, 50), leave
		d.ToShopList();
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.scr_flg[720 + 6]);
		d.Press(KeyCode.Backspace);
		Assert.True(d.Until(() => d.app.scr_hensu[301] == 0 && d.app.scr_hensu[3] == 0, 20));
		Escape(d);
		Walk(d, KeyCode.DownArrow, () => d.Y >= 1200);		// away from the place
		d.OpenEntry(0);
		d.Press(KeyCode.Return, 10);		// the warp item: its list of places (map 3's)
		Assert.Equal(3, d.app.shop_item_list[0]);		// place 3, map 3's door
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.RightArrow);		// yes
		d.Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.gamPha == 13 && d.app.mnuFlg == 0 && d.Y < 1200, 300));
		d.Until(() => false, 20);
		Assert.Equal(0, d.app.scr_hensu[299]);
		Assert.Equal(0, d.app.scr_flg[720 + 6]);
		Assert.InRange(d.X, 960 - 180, 960 + 180);
		Assert.InRange(d.Y, 960 - 180, 960 + 180);
	}

	// the air ship (character 2, image 109, type 11) at cell 18,16: decide on its cell boards it (event 28,
	// flag 37 = 2); decide over the landing tile 22 at cell 18,20 brings it down (event 29), parked there
	// (remade from variables 93/94) and boarded again there
	[Fact]
	public void TheAirShipIsBoardedAndLeftOnItsLandingTile()
	{
		Driver d = OnMap3WithMapButton();
		Escape(d);
		Assert.Equal(1, d.app.scr_flg[58]);
		Walk(d, d.Y > 960 ? KeyCode.UpArrow : KeyCode.DownArrow, () => d.Y == 960);
		Walk(d, d.X > 1080 ? KeyCode.LeftArrow : KeyCode.RightArrow, () => d.X == 1080);
		d.Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.scr_flg[37] == 2 && d.app.air_ship_ofy == 96, 60));
		Assert.Equal(0, d.app.scr_flg[58]);
		Walk(d, KeyCode.DownArrow, () => d.Y >= 1170);		// in flight the hero stops off the cell; its centre counts
		d.Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.scr_flg[37] == 0, 60));
		Assert.Equal(1, d.app.scr_flg[58]);
		Assert.Equal(1080, d.app.scr_hensu[93]);
		Assert.Equal(1200, d.app.scr_hensu[94]);
		d.Until(() => false, 30);
		Assert.Equal(1080, d.app.gchr_x[2]);
		Assert.Equal(1200, d.app.gchr_y[2]);
		Input.Hold(KeyCode.RightArrow);		// on foot again: the world map's step of 10
		d.Until(() => d.X != 1080, 20);
		Assert.Equal(1090, d.X);
		Input.Release(KeyCode.RightArrow);
		Walk(d, KeyCode.LeftArrow, () => d.X == 1080);
		d.Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.scr_flg[37] == 2, 60));
	}
}
