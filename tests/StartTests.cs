/*
 * Drives the start-up screens by tapping screen points. The notice at gamPha 79 leads to the
 * analytics question at 111. There, an answer sets sys_save[KEY_DIR_MOVE] to 1, stores the value
 * in KEY_DIR_SHARP and saves it to savedata0, and a later boot then reaches gamPha 7 directly. The
 * licence prompt at 113 is reached from the title, and refusing it returns to 7 with the flags
 * left at zero.
 */
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheNoticeWaitsThreeSecondsThenATapOpensTheAnalyticsQuestion()
	{
		Driver d = new Driver();
		Assert.True(d.Until(() => d.app.gamPha == 79));
		// Up to 20 taps must leave the phase at 79, so early taps are ignored on the notice.
		d.TapUntil(480, 300, () => d.app.gamPha != 79, 20);
		Assert.Equal(79, d.app.gamPha);
		Assert.True(d.TapUntil(480, 300, () => d.app.gamPha == 111));
	}

	[Fact]
	public void ATapOnAnAnalyticsAnswerStoresItAndSavesIt()
	{
		Driver d = new Driver();
		d.TapUntil(480, 300, () => d.app.gamPha == 111);
		Assert.True(d.TapUntil(480, 570, () => d.app.sys_save[gameSystem.KEY_DIR_MOVE] == 1));
		Assert.Equal(1, d.app.sys_save[gameSystem.KEY_DIR_SHARP]);
		byte[] save = File.ReadAllBytes(Path.Combine(d.data_path, "savedata0"));
		Assert.Equal(1, save[gameSystem.KEY_DIR_SHARP]);

		// answered once, the next boot goes straight to the logo and the title
		Driver again = new Driver(d.data_path);
		Assert.True(again.Until(() => again.app.gamPha == 7));
	}

	// the answer rows stand at y 460 and 540, 60 high
	[Theory]
	[InlineData("はい", 1, "analytics_create")]
	[InlineData("いいえ", 0, "analytics_destroy")]
	public void TheAnalyticsAnswerTappedByItsLabelTurnsAnalyticsOnOrLeavesItOff(string label, int stored, string call)
	{
		Driver d = new Driver();
		d.TapUntil(480, 300, () => d.app.gamPha == 111);
		// Binding.calls is cleared so that the Contains check only sees calls made from this point
		// on.
		Binding.calls.Clear();
		// The label's index picks the row. Index 0 gives 460 + 0 + 30 = 490, and index 1 gives 460
		// + 80 + 30 = 570, the middle of the row at 540. A missing label gives -1 and y = 410,
		// above both rows.
		int y = 460 + System.Array.IndexOf(gameSystem.analytics_qes_str, label) * 80 + 30;
		Assert.True(d.TapUntil(480, y, () => d.app.sys_save[gameSystem.KEY_DIR_MOVE] == 1));
		Assert.Equal(stored, d.app.sys_save[gameSystem.KEY_DIR_SHARP]);
		Assert.Contains(call, Binding.calls);
	}

	[Fact]
	public void NewGameAsksForTheLicenceAndRefusingItGoesBackToTheTitle()
	{
		Driver d = new Driver();
		d.ToTitle();
		Assert.True(d.TapUntil(480, 430, () => d.app.gamPha == 113));
		Assert.True(d.TapUntil(480, 490, () => d.app.gamPha != 113));
		Assert.Equal(0, d.app.sys_save[199]);
		Assert.Equal(0, d.app.sys_save[gameSystem.KEY_DIR_SHARP]);
		Assert.True(d.Until(() => d.app.gamPha == 7));
	}
}
