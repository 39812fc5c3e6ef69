using System;
using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem {
	// GSYS: the system side shared by every screen: 3D model slots, touch routes on the map,
	// licence (EULA), web view and sign-in service.
	public static class GSYS {
		public const int Kakin = 6;		// data_idx_save_short slot of kakin_hensu

		// 3D model slots: 0.. party, 9.. enemies, 60.. shadows
		public static GameObject[] cobj_data_obj = new GameObject[Defines.OBJ_DATA_MAX];
		public static GameObject[] gobj3d_tbl = new GameObject[Defines.OBJ_DATA_MAX];	// the loaded model asset
		public static string[] keep_read_fbx_name = new string[Defines.OBJ_DATA_MAX];
		public static string[] cobj_ply_motion_name = new string[Defines.OBJ_DATA_MAX];

		public static int res_unload_req_flg;		// 1: unused assets may be unloaded
		public static bool game_btl_flg;		// in battle
		public static bool btl_release_tex_flg;		// battle textures were released (restore on return)
		public static bool btl_release_tex_flg2;
		public static bool emy_tex_png_flg;

		public static int next_pause_wait;		// frames left before the game may pause
		public static int next_pause_on;		// 1 while the game is paused

		// Quarters of a 60 px map cell, top-left, top-right, bottom-left, bottom-right; '#' is blocked.
		// Row n blocks the quarters whose bit is set in n.
		public static char[,] char_map_hit_tbl = {
			{ ' ', ' ', ' ', ' ' }, { '#', ' ', ' ', ' ' }, { ' ', '#', ' ', ' ' }, { '#', '#', ' ', ' ' },
			{ ' ', ' ', '#', ' ' }, { '#', ' ', '#', ' ' }, { ' ', '#', '#', ' ' }, { '#', '#', '#', ' ' },
			{ ' ', ' ', ' ', '#' }, { '#', ' ', ' ', '#' }, { ' ', '#', ' ', '#' }, { '#', '#', ' ', '#' },
			{ ' ', ' ', '#', '#' }, { '#', ' ', '#', '#' }, { ' ', '#', '#', '#' }, { '#', '#', '#', '#' },
		};

		static gameSystem gs { get { return Glb.Wk.game_system; } }

		//------------------------------------------------------------
		//	3D models
		//------------------------------------------------------------
		// Loads model "name" (a prefab under Resources) into slot idx, unless that slot already holds it.
		public static void fbx_data_read(int idx, string name) {
			if (keep_read_fbx_name[idx] == name && cobj_data_obj[idx] != null) {
				return;
			}
			if (cobj_data_obj[idx] != null) {
				UnityEngine.Object.Destroy(cobj_data_obj[idx]);
				cobj_data_obj[idx] = null;
			}
			gobj3d_tbl[idx] = Resources.Load<GameObject>(name);
			keep_read_fbx_name[idx] = name;
			cobj_ply_motion_name[idx] = string.Empty;
			if (gobj3d_tbl[idx] == null) {
				return;
			}
			cobj_data_obj[idx] = UnityEngine.Object.Instantiate(gobj3d_tbl[idx]);
			// every model is driven through its Animation
			if (cobj_data_obj[idx].GetComponent<Animation>() == null) {
				cobj_data_obj[idx].AddComponent<Animation>();
			}
			gs.cobj_data_del_flg[idx] = false;
		}

		// Gives every renderer of slot obj_idx the material of texture slot tex (-2: the party
		// model's own slots 100 body, 114 weapon, 119 armour, 124 head, plus obj_idx, in renderer
		// order); dblend and flg pick the shader, reset_mode remakes a cached material.
		public static void set_material(int obj_idx, int tex, int dblend, int flg, int reset_mode) {
			int[] parts = { 100, 114, 119, 124 };
			if (cobj_data_obj[obj_idx] == null) {
				return;
			}
			Renderer[] lren = cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>();
			for (int i = 0; i < lren.Length; i++) {
				int tno = tex == -2 ? parts[i % 4] + obj_idx : tex;
				Material mt = gs.makeMaterial(0, 1, dblend, 1, 1, flg, 0, tno, reset_mode);
				Material[] mts = new Material[lren[i].materials.Length];
				for (int j = 0; j < mts.Length; j++) {
					mts[j] = mt;
				}
				lren[i].materials = mts;
			}
		}

		// Hangs slot child under slot parent, named name.
		public static void obj_parent_set(int parent, int child, string name) {
			if (cobj_data_obj[parent] == null || cobj_data_obj[child] == null) {
				return;
			}
			cobj_data_obj[child].name = name;
			cobj_data_obj[child].transform.SetParent(cobj_data_obj[parent].transform, false);
		}

		//------------------------------------------------------------
		//	touch routes: map cells of 60, positions in map pixels
		//------------------------------------------------------------
		public static int route_key_wait;		// frames before a new route is taken
		static List<int> route = new List<int>();	// waypoints still to walk, cell x | cell y << 16
		static int old_x = -1, old_y = -1;		// player position at the last route request
		static int old_hx = -1, old_hy = -1;		// last 30 px grid point the player stood on

		// 1 when a route was running and is dropped.
		public static int route_ctrl_init(int mode) {
			int ret = route.Count != 0 ? 1 : 0;
			route.Clear();
			if (mode != 0) {
				route_key_wait = 0;
				old_x = old_y = old_hx = old_hy = -1;
			}
			return ret;
		}

		public static void route_ctrl_exec() {
			if (route_key_wait > 0) {
				route_key_wait--;
			}
		}

		public static void next_map_old_set(int x, int y) {
			old_x = x;
			old_y = y;
		}

		public static void next_map_posi_set_old(int hx, int hy) {
			old_hx = hx;
			old_hy = hy;
		}

		// 1 when the player at x, y can take one 30 px step by dx, dy (-1, 0 or 1), 0 when blocked.
		public static int easy_map_chk(int x, int y, int dx, int dy) {
			GameLib app = gs.gameLibWork;
			return walk_ok(app, (x + dx * 30 + 30) / 60, (y + dy * 30 + 30) / 60) ? 1 : 0;
		}

		static bool walk_ok(GameLib app, int mx, int my) {
			if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y) {
				return false;
			}
			return gs.map_hit_get(app, app.plyIdx, mx, my, 0) < app.atrWlk[1];
		}

		// Finds a route from the player at x, y to the touched point tx, ty and keeps its waypoints.
		// Returns the goal; when the touched cell holds a character, box or warp (touch_mon not -1)
		// and cannot be walked on, the goal is the nearest cell beside it, given negated (no marker).
		// -1, -1 when there is no route.
		public static Pnt.Point2D next_map_posi_get(int x, int y, int tx, int ty, int touch_mon) {
			GameLib app = gs.gameLibWork;
			Pnt.Point2D ret = new Pnt.Point2D(-1, -1);
			int sx = (x + 30) / 60, sy = (y + 30) / 60;
			int gx = tx / 60, gy = ty / 60;
			int w = app.map_size_x, h = app.map_size_y;
			bool beside = false;

			route.Clear();
			if (tx < 0 || ty < 0 || gx >= w || gy >= h || sx >= w || sy >= h) {
				return ret;
			}
			if (!walk_ok(app, gx, gy)) {
				if (touch_mon == -1) {
					return ret;
				}
				beside = true;
			}
			// breadth first from the player's cell; from[] holds the cell each was reached from
			int[] from = new int[w * h];
			for (int i = 0; i < from.Length; i++) {
				from[i] = -1;
			}
			Queue<int> que = new Queue<int>();
			int[] vx = { 0, 1, 0, -1 };
			int[] vy = { -1, 0, 1, 0 };
			int start = sx + sy * w, end = -1;
			from[start] = start;
			que.Enqueue(start);
			while (que.Count > 0) {
				int c = que.Dequeue();
				int cx = c % w, cy = c / w;
				if ((!beside && cx == gx && cy == gy) ||
					(beside && System.Math.Abs(cx - gx) + System.Math.Abs(cy - gy) == 1)) {
					end = c;
					break;
				}
				for (int k = 0; k < 4; k++) {
					int nx = cx + vx[k], ny = cy + vy[k];
					if (nx < 0 || ny < 0 || nx >= w || ny >= h || from[nx + ny * w] != -1 || !walk_ok(app, nx, ny)) {
						continue;
					}
					from[nx + ny * w] = c;
					que.Enqueue(nx + ny * w);
				}
			}
			if (end == -1) {
				return ret;
			}
			for (int c = end; c != start; c = from[c]) {
				route.Insert(0, (c % w) | ((c / w) << 16));
			}
			ret.x = (end % w) * 60;
			ret.y = (end / w) * 60;
			if (beside) {
				ret.x *= -1;
				ret.y *= -1;
			}
			return ret;
		}

		// The next waypoint of the kept route for the player at x, y; waypoints reached are
		// dropped. -1, -1 when the route is done.
		public static Pnt.Point2D next_map_posi_ctrl(int x, int y) {
			while (route.Count > 0 && (route[0] & 0xffff) * 60 == x && (route[0] >> 16) * 60 == y) {
				route.RemoveAt(0);
			}
			if (route.Count == 0) {
				return new Pnt.Point2D(-1, -1);
			}
			return new Pnt.Point2D((route[0] & 0xffff) * 60, (route[0] >> 16) * 60);
		}

		//------------------------------------------------------------
		//	licence (EULA): accepted version kept in PlayerPrefs
		//------------------------------------------------------------
		const string EULA_VER = "1.0";

		public static string eulaVer() {
			return EULA_VER;
		}

		// true while this version of the licence has not been accepted
		public static bool eulaCheck() {
			return PlayerPrefs.GetString("eula_ver", "") != EULA_VER;
		}

		public static void eulaCheckOK() {
			PlayerPrefs.SetString("eula_ver", EULA_VER);
			PlayerPrefs.Save();
		}

		// opens the licence text that ships beside the program
		public static void eulaView() {
			Application.OpenURL("file://" + System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "eula.txt"));
		}

		//------------------------------------------------------------
		//	web view (no view on this machine: keeps the page asked for)
		//------------------------------------------------------------
		static string web_url;
		static int web_page;

		// url shown inside the margins left, top, right, bottom (screen pixels)
		public static void webViewReq(string url, int ml, int mt, int mr, int md) {
			web_url = url;
			web_page = 0;
		}

		public static void webViewExit() {
			web_url = null;
		}

		public static void webViewPageUp() {
			if (web_url != null && web_page > 0) {
				web_page--;
			}
		}

		public static void webViewPageDown() {
			if (web_url != null) {
				web_page++;
			}
		}

		//------------------------------------------------------------
		//	game service sign-in (stand-in: not signed in unless a test sets gpg_sign_in_ok)
		//------------------------------------------------------------
		public static bool gpg_sign_in_ok;
		static bool gpg_signed;

		public static bool gpg_stat_chk() {
			return gpg_signed;
		}

		public static void gpg_sign_in() {
			gpg_signed = gpg_sign_in_ok;
		}

		public static void gpg_sign_out() {
			gpg_signed = false;
		}

		public static void gpg_achievement_set(string identifier, float percent) {
		}

		// counts the requests for the achievements view (a test reads it)
		public static int gpg_achievement_show_cnt;

		public static void gpg_achievement_show() {
			gpg_achievement_show_cnt++;
		}
	}
}
