// Stands in for the Unity engine's audio: a plain stand-in, no audio output. A source "plays" a clip
// for the clip's length as Time runs (for the length, a .wav header is read; other files count as 0 s).
using System;
using System.IO;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;

		internal static AudioClip FromFile(string f)
		{
			AudioClip c = new AudioClip();
			byte[] d = File.ReadAllBytes(f);
			if (d.Length < 12 || d[0] != 'R' || d[1] != 'I' || d[2] != 'F' || d[3] != 'F') return c;
			int rate = 0;
			for (int i = 12; i + 8 <= d.Length;) {
				int n = BitConverter.ToInt32(d, i + 4);
				string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
				if (id == "fmt " && i + 16 <= d.Length) rate = BitConverter.ToInt32(d, i + 16);
				if (id == "data" && rate > 0) { c.length = (float)n / rate; break; }
				i += 8 + n + (n & 1);
			}
			return c;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		bool playing, paused;
		float started, pausedAt;

		public bool isPlaying
		{
			get { return playing && !paused && clip != null && (loop || Time.time - started < clip.length); }
		}
		public void Play() { playing = true; paused = false; started = Time.time; }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (isPlaying) { paused = true; pausedAt = Time.time; } }
		public void UnPause() { if (paused) { paused = false; started += Time.time - pausedAt; } }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object { }
}
