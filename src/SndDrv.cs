using UnityEngine;

namespace Slb {
	// AudioTable: the sound channels and where their clips lie under Resources.
	public static class AudioTable {
		public const int CH_BGM = 0;		// 1 sound effects, 2 voices, 3 jingles
		internal const int CH_MAX = 4;
		static readonly string[] dir = { "snd/bgm", "snd/se", "snd/voice", "snd/jingle" };

		// e.g. bgm 12 is "snd/bgm012"
		internal static string clip_name(int ch, int no) {
			return dir[ch] + no.ToString("D3");
		}
	}

	// SndDrv: the sound driver. One AudioSource a channel; a request is taken at the next
	// snd_drv_ctrl, once a frame. A jingle holds the BGM until it ends.
	public static class SndDrv {
		public static int last_snd_no = -1;	// the BGM asked for last

		static AudioSource[] src;
		static int[] req_no = new int[AudioTable.CH_MAX];
		static float[] vol = { 1f, 1f, 1f };	// BGM, sound effects (and jingles), voices
		static bool jingle_on;

		static AudioSource ch_src(int ch) {
			if (src == null) {
				GameObject obj = new GameObject("SndDrv");
				src = new AudioSource[AudioTable.CH_MAX];
				for (int i = 0; i < AudioTable.CH_MAX; i++) {
					src[i] = obj.AddComponent<AudioSource>();
					src[i].loop = i == AudioTable.CH_BGM;
					req_no[i] = -1;
				}
				vol_apply();
			}
			return src[ch];
		}

		static void vol_apply() {
			for (int ch = 0; ch < AudioTable.CH_MAX; ch++) {
				ch_src(ch).volume = vol[ch == AudioTable.CH_BGM ? 0 : ch == 2 ? 2 : 1];
			}
		}

		public static void bgm_req(int no) {
			last_snd_no = no;
			se_req(no, AudioTable.CH_BGM);
		}

		public static void se_req(int no, int ch) {
			ch_src(ch);
			req_no[ch] = no;
		}

		public static void se_stop(int ch) {
			ch_src(ch).Stop();
			req_no[ch] = -1;
			if (ch == 3) {
				jingle_on = false;
			}
		}

		// levels 0..1 for BGM (the game passes sys_save[2]), sound effects (sys_save[26]) and voices
		// (sys_save[27]); a negative level keeps that one
		public static void vol_set(float bgm, float se, float voice) {
			float[] v = { bgm, se, voice };
			for (int i = 0; i < 3; i++) {
				if (v[i] >= 0) {
					vol[i] = v[i];
				}
			}
			vol_apply();
		}

		// once a frame: plays the requests
		public static void snd_drv_ctrl() {
			for (int ch = 0; ch < AudioTable.CH_MAX; ch++) {
				if (req_no[ch] == -1) {
					continue;
				}
				AudioSource s = ch_src(ch);
				AudioClip clip = Resources.Load<AudioClip>(AudioTable.clip_name(ch, req_no[ch]));
				req_no[ch] = -1;
				// the BGM already playing goes on
				if (ch == AudioTable.CH_BGM && clip != null && s.clip != null && s.clip.name == clip.name && s.isPlaying) {
					continue;
				}
				s.Stop();
				s.clip = clip;
				if (clip == null) {
					continue;
				}
				if (ch == 3) {
					ch_src(AudioTable.CH_BGM).Pause();
					jingle_on = true;
				}
				if (ch == AudioTable.CH_BGM && jingle_on) {
					continue;	// starts when the jingle ends
				}
				s.Play();
			}
		}

		// once a frame: when the jingle has ended the BGM goes on
		public static void jingle_play_chk() {
			if (jingle_on && !ch_src(3).isPlaying) {
				jingle_on = false;
				AudioSource b = ch_src(AudioTable.CH_BGM);
				if (b.clip != null) {
					b.UnPause();
					if (!b.isPlaying) {
						b.Play();
					}
				}
			}
		}
	}
}
