using UnityEngine;
using Xunit;

// Map 3's script (src/Resources/mstr_004) also holds a shopkeeper (character 3) at cell 14,4. Talking
// to him (scene 3, shop 0) offers Buy / Sell / Leave; Buy sets variable 301 to 1 and Sell to 2, which
// opens the list (shop_menu_make), and the script waits until the list's back key sets 301 to 0.
// Shop 0 sells items 0, 1, 2, 4 and 6 (the warp item) for 10, 40, 60, 100 and 50 (and the trap's bait
// 45 and device 48); a new game starts with 300.
public class ShopTests
{
	static Driver d;

	static int Money() { return d.app.scr_hensu[308]; }
	static int Have(int item) { return d.app.scr_flg[720 + item]; }

	static void Press(KeyCode k)
	{
		Input.Press(k);
		d.Until(() => false, 5);
	}

	static void Walk(KeyCode k, int frames)
	{
		Input.Hold(k);
		d.Until(() => false, frames);
		Input.Release(k);
		d.Until(() => false, 10);
	}

	// new game -> map 3 -> to the wall on the hero's row, then down until the shopkeeper stops him
	static void ToShopkeeper()
	{
		d = Driver.OnMap3();
		Walk(KeyCode.RightArrow, 120);
		Walk(KeyCode.DownArrow, 30);
		Assert.Equal(840, d.app.gchr_x[d.app.plyIdx]);
		Assert.Equal(180, d.app.gchr_y[d.app.plyIdx]);
	}

	// talk, move the choice cursor down `down` times and confirm (the window closes after a short wait)
	static void Choose(int down)
	{
		Press(KeyCode.Return);
		Assert.Equal(2, d.app.scr_msg_wait);
		// the choice takes keys once its window is fully shown
		d.Until(() => false, 10);
		for (int i = 0; i < down; i++) {
			Press(KeyCode.DownArrow);
		}
		Press(KeyCode.Return);
		Assert.True(d.Until(() => d.app.scr_msg_wait != 2, 40));
		d.Until(() => false, 10);
	}

	static void Leave()
	{
		Press(KeyCode.Backspace);
		Assert.True(d.Until(() => d.app.scr_hensu[301] == 0 && d.app.scr_hensu[3] == 0, 20));
		d.Until(() => false, 5);
	}

	[Fact]
	public void BuyingFromTheShopkeeperTakesThePriceAddsTheItemAndLeavingEndsHisEvent()
	{
		ToShopkeeper();
		Choose(0);
		Assert.Equal(1, d.app.scr_hensu[301]);
		Assert.Equal(7, d.app.mnuMax);
		Assert.Equal(300, Money());
		Press(KeyCode.Return);
		Assert.Equal(290, Money());
		Assert.Equal(1, Have(0));
		// one frame of a held cursor key moves once, and down is the next row of two
		Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		Assert.Equal(230, Money());
		Assert.Equal(1, Have(2));
		Leave();
		Assert.Equal(0, d.app.scr_flg[36]);
		Assert.Equal(-1, d.app.scr_msg_idx);
		// his event can start again
		Press(KeyCode.Return);
		Assert.Equal(2, d.app.scr_msg_wait);
	}

	[Fact]
	public void EachRowOfTheListIsNamedAfterItsItem()
	{
		ToShopkeeper();
		Choose(0);
		// row 5 of the first page holds item 45, the bait
		Assert.Equal(45, d.app.shop_item_list[5]);
		Assert.Contains(d.game.item_nam_tbl[45], Font.drawn.ToString());
	}

	[Fact]
	public void BuyingWhatTheMoneyDoesNotCoverIsRefused()
	{
		ToShopkeeper();
		Choose(0);
		Press(KeyCode.DownArrow);
		Press(KeyCode.RightArrow);
		Assert.Equal(4, d.app.shop_item_list[d.app.menu_csr]);
		for (int i = 0; i < 3; i++) {
			Press(KeyCode.Return);
		}
		Assert.Equal(0, Money());
		Assert.Equal(3, Have(4));
		Press(KeyCode.Return);
		Assert.Equal(0, Money());
		Assert.Equal(3, Have(4));
	}

	[Fact]
	public void SellingGivesHalfThePriceBackAndRemovesTheItemFromTheList()
	{
		ToShopkeeper();
		Choose(0);
		Press(KeyCode.Return);
		Press(KeyCode.Return);
		Assert.Equal(2, Have(0));
		Assert.Equal(280, Money());
		Leave();

		Choose(1);
		Assert.Equal(2, d.app.scr_hensu[301]);
		Assert.Equal(1, d.app.mnuMax);
		Assert.Equal(5, d.app.shop_price_list[0]);
		Press(KeyCode.Return);
		Assert.Equal(285, Money());
		Assert.Equal(1, Have(0));
		Press(KeyCode.Return);
		Assert.Equal(290, Money());
		Assert.Equal(0, Have(0));
		Assert.Equal(0, d.app.mnuMax);
		// nothing left to sell
		Press(KeyCode.Return);
		Assert.Equal(290, Money());
		Leave();
	}

	[Fact]
	public void TheLeaveChoiceOpensNoShopAndEndsHisEvent()
	{
		ToShopkeeper();
		Choose(2);
		d.Until(() => false, 5);
		Assert.Equal(0, d.app.scr_hensu[301]);
		Assert.Equal(0, d.app.scr_hensu[3]);
		Assert.Equal(0, d.app.scr_flg[36]);
		Assert.Equal(300, Money());
	}
}
