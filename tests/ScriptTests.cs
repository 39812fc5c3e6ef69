using UnityEngine;
using Xunit;

// Map 2 (src/Resources/mstr_003) also holds a villager (character 1) at cell 8,7 facing right, of
// move type 11: he walks his way a cell at a time and turns back at a wall; held up (or talked to)
// he runs his event once a visit (flag 217).
public class ScriptTests
{
	// title -> new game -> first map -> its warp to map 3 -> the door back to map 2 (hero at 180,240)
	static Driver BackOnMap2()
	{
		Driver d = Driver.OnMap3();
		Input.Hold(KeyCode.RightArrow);
		Assert.True(d.Until(() => d.app.gchr_x[d.app.plyIdx] >= 600, 60));
		Input.Release(KeyCode.RightArrow);
		d.Until(() => false, 10);
		Input.Hold(KeyCode.DownArrow);
		Assert.True(d.Until(() => d.app.scr_hensu[299] == 2, 60));
		Input.Release(KeyCode.DownArrow);
		Assert.True(d.Until(() => d.app.gamPha == 13, 60));
		return d;
	}

	[Fact]
	public void AWalkingVillagerGoesHisWayAnimatingAndTurnsBackAtTheWall()
	{
		Driver d = BackOnMap2();
		int x = d.app.gchr_x[1], ptn = d.app.gchr_ptn_cnt[1];
		d.Until(() => false, 10);
		Assert.True(d.app.gchr_x[1] > x);
		Assert.NotEqual(ptn, d.app.gchr_ptn_cnt[1]);
		// cell 15 is wall: he stops on cell 14 and walks back
		Assert.True(d.Until(() => d.app.gchr_x[1] == 840, 150));
		Assert.True(d.Until(() => d.app.gchr_x[1] < 840, 10));
		Assert.Equal(2, d.app.gchr_move_muki[1]);
		Assert.Equal(420, d.app.gchr_y[1]);
		Assert.Equal(180, d.app.gchr_x[d.app.plyIdx]);
		Assert.Equal(240, d.app.gchr_y[d.app.plyIdx]);
	}

	[Fact]
	public void TheHeroStandingInHisWayStopsTheVillagerOnTheNextCell()
	{
		Driver d = BackOnMap2();
		d.Until(() => false, 40);
		// three cells down: the hero stands on cell 3,7, in the villager's row
		Input.Hold(KeyCode.DownArrow);
		Assert.True(d.Until(() => d.app.gchr_y[d.app.plyIdx] >= 405, 30));
		Input.Release(KeyCode.DownArrow);
		d.Until(() => false, 5);
		Assert.Equal(420, d.app.gchr_y[d.app.plyIdx]);
		int min = 9999;
		Assert.False(d.Until(() => (min = System.Math.Min(min, d.app.gchr_x[1])) < 240, 300));
		Assert.Equal(240, d.app.gchr_x[1]);
		Assert.Equal(180, d.app.gchr_x[d.app.plyIdx]);
	}

	[Fact]
	public void HeldUpByTheHeroHeRunsHisEventOnceAVisitAndItEnds()
	{
		Driver d = BackOnMap2();
		d.Until(() => false, 40);
		Input.Hold(KeyCode.DownArrow);
		Assert.True(d.Until(() => d.Y >= 405, 30));
		Input.Release(KeyCode.DownArrow);
		// he walks up to the hero and, held up, runs his event
		Assert.True(d.Until(() => d.app.scr_msg[0] == "Excuse me.", 400));
		Assert.Equal(1, d.app.eve_chr_num);
		for (int i = 0; i < 6 && d.app.scr_flg[36] != 0; i++) {
			d.Press(KeyCode.Return);
		}
		Assert.Equal(0, d.app.scr_flg[36]);
		Assert.Equal(0, d.app.scr_hensu[3]);
		// still held up, he asks no more this visit; the hero walks on
		Assert.False(d.Until(() => d.app.scr_flg[36] != 0 || d.app.scr_msg_idx != -1, 200));
		Assert.Equal(240, d.app.gchr_x[1]);
		d.Walk(KeyCode.UpArrow, 20);
		Assert.True(d.Y < 420);
	}

	// %c(FRND=flag,max,not): a random value below max other than not (-2: other than the one
	// stored); with one value to draw the exclusion is dropped and it gives 0
	[Fact]
	public void ARandomFlagWithOneValueToDrawEndsAtZeroThoughTheStoredZeroIsExcluded()
	{
		Driver d = Driver.OnMap3();
		d.app.scr_flg[1900] = 0;
		Assert.True(System.Threading.Tasks.Task.Run(() => d.Call("_code_drawString", d.app, "%c(FRND=1900,1,-2)", 0, 0, 0, 0, 0, 0xfffe)).Wait(5000));
		Assert.Equal(0, d.app.scr_flg[1900]);
	}
}
