/*
 * Boots a fresh Driver until gamPha reaches 78 and checks that savedata0 exists, is 256 bytes,
 * starts with 1 and holds zero in four ints. A second Driver on the same data path runs until
 * gamMod is 2, after which at least one of those ints must be nonzero.
 */
using System.IO;
using Xunit;

public class BootTests
{
	[Fact]
	public void FirstBootCreatesTheSystemSaveAndTheNextBootSeedsIt()
	{
		Driver d = new Driver();
		Assert.True(d.Until(() => d.app.gamPha == 78));
		byte[] save = File.ReadAllBytes(Path.Combine(d.data_path, "savedata0"));
		Assert.Equal(256, save.Length);
		Assert.Equal(1, save[0]);
		// Offsets 110, 114, 118 and 122 are four consecutive 4-byte ints.
		Assert.All(new[] { 110, 114, 118, 122 }, i => Assert.Equal(0, System.BitConverter.ToInt32(save, i)));

		Driver again = new Driver(d.data_path);
		Assert.True(again.Until(() => again.app.gamMod == 2));
		save = File.ReadAllBytes(Path.Combine(d.data_path, "savedata0"));
		// ORing the four ints gives nonzero as soon as any one of them is nonzero.
		Assert.NotEqual(0, System.BitConverter.ToInt32(save, 110) | System.BitConverter.ToInt32(save, 114)
			| System.BitConverter.ToInt32(save, 118) | System.BitConverter.ToInt32(save, 122));
	}
}
