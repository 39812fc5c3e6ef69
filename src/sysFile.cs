using System;
using System.IO;

// sysFile: reads the game's data files from the Resources folder beside the built program.
public static class sysFile {
	static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

	// The whole file "name" (any extension, as Resources.Load finds it); size 0 and an empty
	// buffer when there is none. Both languages read the same file.
	public static byte[] fread_buff(string name, out int size, bool japan) {
		string path = find(name);
		byte[] buff = path == null ? new byte[0] : File.ReadAllBytes(path);
		size = buff.Length;
		return buff;
	}

	static string find(string name) {
		string full = Path.Combine(root, name);
		if (File.Exists(full)) {
			return full;
		}
		string dir = Path.GetDirectoryName(full);
		if (!Directory.Exists(dir)) {
			return null;
		}
		foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*")) {
			if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) {
				return f;
			}
		}
		return null;
	}
}
