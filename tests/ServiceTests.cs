using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

// Boot data download, sign-in and achievements buttons, iCade settings from the options.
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
}
