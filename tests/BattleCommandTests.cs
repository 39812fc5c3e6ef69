using System;
using UnityEngine;
using Xunit;

// In battle, right (or left) on the command list moves to its second column: item (selBtl 1)
// and skill (selBtl 2). Return there opens the list, Return in the list goes to the target
// choice, Return there acts; back steps out one level at a time. The hero starts knowing skill
// 87 (2 EN, a cut at one enemy); item 0 heals 50. Battles come from map 3's encounter rows.
public class BattleCommandTests
{
	// New game to map 3, down into the encounter rows and up and down there until the hero's
	// first command.
	static Driver ToBattle(Action<Driver> before = null)
	{
		Driver d = Driver.OnMap3();
		if (before != null) {
			before(d);
		}
		d.ToBattle();
		d.Until(() => d.app.command_ini_wait_time == 0, 60);
		// the random state is seeded from the clock; fixed here so a hit never turns into a miss
		d.app.srnd_x[0] = 123456789;
		d.app.srnd_y[0] = 362436069;
		d.app.srnd_z[0] = 521288629;
		d.app.srnd_w[0] = 88675123;
		return d;
	}

	static int EnemyHp(Driver d)
	{
		int n = 0;
		for (int i = d.app.btl_ply_max; i < d.app.btl_chr_max; i++) {
			n += d.app.btl_chr_hp_write[i];
		}
		return n;
	}

	[Fact]
	public void ASkillChosenFromTheBattleListCostsItsEnAndHurtsTheEnemy()
	{
		Driver d = ToBattle();
		int en = d.app.btl_energy_write, hp = EnemyHp(d);
		d.Press(KeyCode.RightArrow);
		Assert.Equal(2, d.app.selBtl);
		d.Press(KeyCode.Return);
		Assert.Equal(2, d.app.btl_com_pha);
		Assert.Equal(87, d.app.have_item_list[d.app.itemIdx]);
		d.Press(KeyCode.Return, 15);	// choosing locks the keys a few frames
		Assert.Equal(7, d.app.btl_pha);
		d.Press(KeyCode.Return);
		Assert.Equal(en - 2, d.app.btl_energy_write);
		Assert.True(d.Until(() => d.app.btl_pha != 4, 400));
		Assert.True(EnemyHp(d) < hp);
	}

	[Fact]
	public void AHealingItemUsedInBattleHealsTheHeroAndIsUsedUp()
	{
		Driver d = ToBattle(g => {
			g.app.scr_flg[720] = 2;
			g.Call("sint_set2", g.app, g.app.scr_hensu, 394 + g.app.scr_hensu[269], 1115 + g.app.scr_hensu[269], 10);
		});
		Assert.Equal(10, d.app.btl_chr_hp_write[0]);
		d.Press(KeyCode.LeftArrow);
		d.Press(KeyCode.DownArrow);
		Assert.Equal(1, d.app.selBtl);
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.item_show_mode);
		d.Press(KeyCode.Return, 15);
		Assert.Equal(6, d.app.btl_pha);
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.scr_flg[720]);
		Assert.True(d.Until(() => d.app.btl_pha != 4, 400));
		Assert.Equal(60, d.app.btl_chr_hp_write[0]);
	}

	[Fact]
	public void BackLeavesTheTargetChoiceAndTheListAndASkillBeyondTheEnIsRefused()
	{
		Driver d = ToBattle();
		d.Press(KeyCode.RightArrow);
		d.Press(KeyCode.Return);
		d.Press(KeyCode.Return, 15);	// choosing locks the keys a few frames
		Assert.Equal(7, d.app.btl_pha);
		d.Press(KeyCode.Backspace);
		Assert.Equal(2, d.app.btl_pha);
		Assert.Equal(2, d.app.btl_com_pha);
		d.Press(KeyCode.Backspace);
		Assert.Equal(1, d.app.btl_com_pha);
		// with 1 EN the skill stays in the list, and attack still works from the first column
		d.app.btl_energy_write = 1;
		d.Press(KeyCode.Return);
		d.Press(KeyCode.Return);
		Assert.Equal(2, d.app.btl_pha);
		Assert.Equal(1, d.app.btl_energy_write);
		d.Press(KeyCode.Backspace);
		d.Press(KeyCode.RightArrow);
		d.Press(KeyCode.DownArrow);
		Assert.Equal(0, d.app.btl_com_pha);
		Assert.Equal(3, d.app.selBtl);
		int hp = EnemyHp(d);
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.btl_com_dat);
		Assert.True(d.Until(() => d.app.btl_pha != 4, 400));
		Assert.True(EnemyHp(d) < hp);
	}

	// the shown hit count climbs each frame toward the hits landed; the most it reaches
	static int MostHits(Driver d)
	{
		int n = 0;
		d.Until(() => { n = Math.Max(n, d.app.skl_combo_draw_num); return d.app.btl_pha != 4; }, 400);
		d.Until(() => { n = Math.Max(n, d.app.skl_combo_draw_num); return false; }, 10);
		return n;
	}

	[Fact]
	public void OneHitDrawsNoHitCountAndTwoHitsDrawTwo()
	{
		Driver d = ToBattle();
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.btl_com_dat);
		Assert.Equal(1, MostHits(d));
		d = ToBattle();
		d.game.skill_data_tbl[87][11] = 2;	// the hero's skill hits twice
		d.Press(KeyCode.RightArrow);
		d.Press(KeyCode.Return);
		d.Press(KeyCode.Return, 15);
		d.Press(KeyCode.Return);
		Assert.Equal(2, MostHits(d));
	}

	// the rows are 40 high from y 404: attack (4th) at 120,544, skill (right, 2nd) at 330,504
	[Fact]
	public void ATapPicksABattleCommandAndASecondTapDecidesIt()
	{
		Driver d = ToBattle();
		Assert.True(d.TapUntil(330, 504, () => d.app.btl_com_pha == 1, 1));
		Assert.Equal(2, d.app.selBtl);
		Assert.True(d.TapUntil(330, 504, () => d.app.btl_com_pha == 2, 1));
		Assert.Equal(2, d.app.item_show_mode);
		d.Until(() => false, 10);
		d.Press(KeyCode.Backspace);
		Assert.True(d.TapUntil(120, 544, () => d.app.btl_com_pha == 0, 1));
		Assert.Equal(3, d.app.selBtl);
		Assert.Equal(2, d.app.btl_pha);
		Assert.True(d.TapUntil(120, 544, () => d.app.btl_pha != 2, 1));
		Assert.Equal(1, d.app.btl_com_dat);
	}
}
