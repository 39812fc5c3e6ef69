using UnityEngine;

// Glb: what the scene shares. Wk holds the running objects, Def the drawing constants.
public static class Glb {
	public static class Def {
		// blend modes passed to the 2D request list (req_flg bits 4..7)
		public const int SPR_BLEND_NORMAL = 0;
		public const int SPR_BLEND_ADD = 0x10;

		// map_img_set_cnt steps: fonts, resident images, map images
		public const int IMG_MAP_SET_FONT = 0;
		public const int IMG_MAP_SET_JYOU = 1;
		public const int IMG_MAP_SET_HIJYOU = 2;
	}

	public static class Wk {
		public static gameSystem game_system;		// the running game, set by its Awake
		public static Camera main_camear;
		public static TouchParticle touch_particle;
		public static int mv_req_flg;			// 1 while a movie is asked for
		public static int mv_nexus_flg;			// not 0: the device cannot play movies

		// the scene's own objects: the main camera, the touch particle and "Particle2"
		static Wk() {
			main_camear = new GameObject("Main Camera").AddComponent<Camera>();
			touch_particle = new GameObject("TouchParticle").AddComponent<TouchParticle>();
			new GameObject("Particle2").AddComponent<ParticleScript2>();
		}
	}
}

// the spark drawn where the screen is touched (no renderer: keeps the last point)
public class TouchParticle : MonoBehaviour {
	int px = -1, py = -1;

	public void make_particle(int x, int y) {
		px = x;
		py = y;
	}
}
