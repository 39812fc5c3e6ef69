// Stands in for the Unity engine's input: a plain stand-in, no devices. The host sets what is pressed
// (Press/Hold/Release, Tap/TouchHold/TouchRelease, SetAxis) and calls Input.Step once a frame before the game's
// Update; GetKey* / touches / mouse then answer for that frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Backspace = 8, Return = 13,
		A = 97, B = 98, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110,
		O = 111, P = 112, R = 114, T = 116, U = 117, V = 118, X = 120, Y = 121,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, Menu = 319
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), once = new HashSet<KeyCode>();
		static HashSet<KeyCode> cur = new HashSet<KeyCode>(), prev = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Dictionary<string, float> curAxes = new Dictionary<string, float>(), prevAxes = new Dictionary<string, float>();
		static bool touchHeld, tapOnce, touchDown, touchWas;
		static Vector2 touchPos, lastPos;
		static Touch touch;
		static int count;

		// ---- host side ----
		// key down for the next frame only (released the frame after)
		public static void Press(KeyCode k) { once.Add(k); }
		public static void Hold(KeyCode k) { held.Add(k); }
		public static void Release(KeyCode k) { held.Remove(k); }
		// a finger (and mouse button 0) down at x,y for the next frame only; x,y from the top left of the screen
		public static void Tap(float x, float y) { tapOnce = true; touchPos = new Vector2(x, Screen.height - y); }
		// a finger kept down (moving to x,y) until TouchRelease
		public static void TouchHold(float x, float y) { touchHeld = true; touchPos = new Vector2(x, Screen.height - y); }
		public static void TouchRelease() { touchHeld = false; }
		// an axis or button value (buttons count as down while not 0) until set again
		public static void SetAxis(string name, float v) { axes[name] = v; }

		// builds this frame's state from what the host set
		public static void Step()
		{
			prev = cur;
			cur = new HashSet<KeyCode>(held);
			cur.UnionWith(once);
			once.Clear();
			prevAxes = curAxes;
			curAxes = new Dictionary<string, float>(axes);

			touchWas = touchDown;
			touchDown = touchHeld || tapOnce;
			tapOnce = false;
			count = touchDown || touchWas ? 1 : 0;
			touch.fingerId = 0;
			if (touchDown) {
				touch.phase = !touchWas ? TouchPhase.Began : touchPos.x != lastPos.x || touchPos.y != lastPos.y ? TouchPhase.Moved : TouchPhase.Stationary;
				touch.position = touchPos;
			} else touch.phase = TouchPhase.Ended;
			lastPos = touchPos;
		}

		// ---- game side ----
		public static bool GetKey(KeyCode k) { return cur.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return cur.Contains(k) && !prev.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return !cur.Contains(k) && prev.Contains(k); }

		static float Ax(Dictionary<string, float> d, string n) { float v; return d.TryGetValue(n, out v) ? v : 0; }
		public static float GetAxisRaw(string name) { return Ax(curAxes, name); }
		public static bool GetButton(string name) { return Ax(curAxes, name) != 0; }
		public static bool GetButtonDown(string name) { return Ax(curAxes, name) != 0 && Ax(prevAxes, name) == 0; }
		public static bool GetButtonUp(string name) { return Ax(curAxes, name) == 0 && Ax(prevAxes, name) != 0; }

		public static int touchCount { get { return count; } }
		public static Touch GetTouch(int i) { return touch; }
		public static Vector3 mousePosition { get { return touch.position; } }
		public static bool GetMouseButton(int b) { return b == 0 && touchDown; }
		public static bool GetMouseButtonDown(int b) { return b == 0 && touchDown && !touchWas; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && !touchDown && touchWas; }
	}
}
