using UnityEngine;
using Xunit;

// Map 3 also holds a crafting keeper at cell 7,1 (message game kind 13, the crafting screen) and a
// tavern keeper at cell 8,1 (kind 5: the purchase list of shop 3, items 3 and 5). Slimes (monster
// 0, map 3's encounters) are capturable: one beaten is stored (scr_hensu 3245 + n) as a material.
public class ShopKindTests
{
	static int Have(Driver d, int item) { return d.app.scr_flg[720 + item]; }

	static void Move(Driver d, KeyCode k, System.Func<bool> near)
	{
		Input.Hold(k);
		d.Until(near, 300);
		Input.Release(k);
		d.Until(() => false, 5);
	}

	// out of the encounter rows to row 6, along it to column x, up to the keeper on row 1 and
	// talk (a held key moves 15 pixels a frame and stops a frame after its release)
	static void TalkFromBelow(Driver d, int x)
	{
		if (d.Y > 360) {
			Move(d, KeyCode.UpArrow, () => d.Y <= 375);
		}
		Move(d, d.X < x * 60 ? KeyCode.RightArrow : KeyCode.LeftArrow, () => System.Math.Abs(d.X - x * 60) <= 15);
		Move(d, KeyCode.UpArrow, () => d.Y <= 135);
		Assert.Equal(x * 60, d.X);
		Assert.Equal(120, d.Y);
		d.Walk(KeyCode.UpArrow, 5);
		// talk, then close the keeper's words, a page of their own before his message game
		for (int i = 0; i < 4 && d.app.scr_hensu[276] != 2; i++) {
			d.Press(KeyCode.Return, 10);
		}
		Assert.True(d.Until(() => d.app.scr_hensu[276] == 2, 100));
		d.Until(() => false, 5);
	}

	[Fact]
	public void TwoCapturedSlimesAreCraftedIntoAHerbAndUsedUp()
	{
		Driver d = Driver.OnMap3();
		for (int n = 0; n < 4 && d.app.scr_hensu[3246] == 0; n++) {
			d.ToBattle();
			for (int i = 0; i < 40 && d.app.btl_pha != 19; i++) {
				if (d.app.btl_pha == 2) {
					d.Press(KeyCode.Return);
				}
				d.Until(() => false, 10);
			}
			d.Until(() => false, 20);
			d.Press(KeyCode.Return);
			Assert.True(d.Until(() => d.app.gamPha == 13, 300));
			d.Until(() => false, 5);
		}
		Assert.Equal(0, d.app.scr_hensu[3245] & 0x1FF);
		Assert.Equal(0, d.app.scr_hensu[3246] & 0x1FF);
		Assert.NotEqual(0, d.app.scr_hensu[3246]);
		int herbs = Have(d, 0);	// battles drop herbs too
		TalkFromBelow(d, 7);
		Assert.Equal(13, d.app.scr_hensu[277]);
		// slot 0: the list is the heading, then the two slimes
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.selOptSta);
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(0, d.app.selOptSta);
		Assert.Equal(-1, d.app.gousei_item_no);
		// slot 1: the first slime is taken, the other is the one left
		d.Press(KeyCode.RightArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(2, d.app.have_item_list_max);
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(0, d.app.gousei_item_no);	// two of attribute 2, the slime's group: the herb
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.selEqu);
		d.Press(KeyCode.Return);
		Assert.Equal(2, d.app.selEqu);
		Assert.Equal(herbs + 1, Have(d, 0));
		d.Press(KeyCode.Return);
		Assert.Equal(0, d.app.scr_hensu[3245]);
		Assert.Equal(0, d.app.scr_hensu[3246]);
		Assert.Equal(-1, d.app.gousei_item_no);
		d.Press(KeyCode.Backspace);
		Assert.True(d.Until(() => d.app.scr_hensu[276] == 0 && d.app.scr_msg_idx == -1, 60));
		Assert.Equal(herbs + 1, Have(d, 0));
	}

	[Fact]
	public void TheTavernSellsItsOwnListAndLeavingEndsTheMessage()
	{
		Driver d = Driver.OnMap3();
		TalkFromBelow(d, 8);
		Assert.Equal(5, d.app.scr_hensu[277]);
		Assert.Equal(1, d.app.scr_hensu[301]);
		Assert.Equal(2, d.app.mnuMax);
		Assert.Equal(3, d.app.shop_item_list[0]);
		Assert.Equal(5, d.app.shop_item_list[1]);
		d.Press(KeyCode.RightArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(100, d.app.scr_hensu[308]);
		Assert.Equal(1, Have(d, 5));
		d.Press(KeyCode.Backspace);
		Assert.True(d.Until(() => d.app.scr_hensu[276] == 0 && d.app.scr_msg_idx == -1, 60));
		Assert.Equal(0, d.app.scr_hensu[301]);
		Assert.Equal(0, d.app.scr_flg[36]);
	}
}
