using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheNoticeWaitsThreeSecondsThenATapOpensTheAnalyticsQuestion()
	{
		Driver d = new Driver();
		Assert.True(d.Until(() => d.app.gamPha == 79));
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
