using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

// Boot data download, sign-in and achievements buttons, the social post (the iCade settings:
// TitleMenuTests).
public class ServiceTests
{
	// GAME_DOWNLOAD_URL names a folder holding data01.bin and data01_hs.bin, its 16-byte MD5
	[Fact]
	public void TheBootDownloadsDataWhoseHashMatchesAndRefusesAWrongOne()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-dl-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		byte[] dat = { 1, 2, 3, 4 };
		File.WriteAllBytes(Path.Combine(dir, "data01.bin"), dat);
		File.WriteAllBytes(Path.Combine(dir, "data01_hs.bin"), new byte[16]);
		Environment.SetEnvironmentVariable("GAME_DOWNLOAD_URL", "file://" + dir + "/");
		try {
			Driver d = new Driver();
			Assert.True(d.Until(() => d.app.gamPha == 79));
			Assert.True(File.Exists(Path.Combine(d.data_path, "data01_hs.bin")));
			Assert.False(File.Exists(Path.Combine(d.data_path, "data01.bin")));
			File.WriteAllBytes(Path.Combine(dir, "data01_hs.bin"), MD5.HashData(dat));
			d = new Driver(d.data_path);
			Assert.True(d.Until(() => d.app.gamPha == 79));
			Assert.Equal(dat, File.ReadAllBytes(Path.Combine(d.data_path, "data01.bin")));
		} finally {
			Environment.SetEnvironmentVariable("GAME_DOWNLOAD_URL", null);
		}
	}

	// the field menu's SYSTEM page: the sign-in button top right (691, 5, 246x84), the
	// achievements button bottom centre (425, 545, 110x84, shown while signed in); the next boot
	// signs in again by the saved choice
	[Fact]
	public void TheSystemPageSignsInShowsAchievementsAndTheNextBootSignsInAgain()
	{
		gameSystem.GSYS.gpg_sign_in_ok = true;
		try {
			Driver d = Driver.OnMap3();
			d.OpenEntry(8);
			Input.Tap(814, 47);
			d.Until(() => false, 10);
			Assert.True(gameSystem.GSYS.gpg_stat_chk());
			Assert.Equal(1, File.ReadAllBytes(Path.Combine(d.data_path, "savedata0"))[50]);
			Input.Tap(814, 47);		// signs out, then in again after the 4-frame wait
			d.Until(() => false, 10);
			Assert.False(gameSystem.GSYS.gpg_stat_chk());
			Assert.Equal(0, File.ReadAllBytes(Path.Combine(d.data_path, "savedata0"))[50]);
			Input.Tap(814, 47);
			d.Until(() => false, 10);
			int shown = gameSystem.GSYS.gpg_achievement_show_cnt;
			Assert.True(d.TapUntil(480, 587, () => gameSystem.GSYS.gpg_achievement_show_cnt > shown, 60));

			gameSystem.GSYS.gpg_sign_out();		// a new start
			Driver again = new Driver(d.data_path);
			Assert.True(again.Until(() => again.app.gamPha == 7));
			Assert.True(gameSystem.GSYS.gpg_stat_chk());
		} finally {
			gameSystem.GSYS.gpg_sign_in_ok = false;
			gameSystem.GSYS.gpg_sign_out();
		}
	}

	// the title's options, last row (social post, sys_save[72]) on; in play the field menu's up key
	// moves to the post button, its prompt's right choice posts through Application.OpenURL
	[Fact]
	public void TheOptionRowLetsTheFieldMenuPostThroughTheBrowser()
	{
		Driver d = new Driver();
		d.ToTitle();
		Assert.True(d.TapUntil(637, 551, () => d.app.gamPha == 19, 20));
		d.Until(() => false, 10);
		Input.Tap(40, 320);		// the left arrow wraps to the last page: rows 20 to 22
		d.Until(() => false, 30);
		Assert.True(d.TapUntil(480, 400, () => d.app.sys_save[72] != 0, 4));
		d.Press(KeyCode.Backspace);
		Assert.True(d.Until(() => d.app.gamPha == 7, 120));
		Driver.OnMap3(d);
		d.Until(() => false, 20);
		d.Press(KeyCode.Menu);
		Assert.True(d.Until(() => d.app.menu_act_time == 0 && d.app.mnuFlg != 0, 30));
		int n = Application.openedURLs.Count;
		d.Press(KeyCode.UpArrow);
		d.Press(KeyCode.Return, 10);
		d.Press(KeyCode.RightArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(n + 1, Application.openedURLs.Count);
		Assert.StartsWith("https://twitter.com/intent/tweet?", Application.openedURLs[n]);
	}
}
