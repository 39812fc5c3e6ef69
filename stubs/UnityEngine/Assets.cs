// Stands in for the Unity engine's assets and scene parts (Resources, textures, materials, meshes,
// cameras, fonts, animations, asset bundles): a plain stand-in, no renderer, no audio output.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// the folder "Resources" beside the built program
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, null); }
		public static Object Load(string path, Type type)
		{
			string f = FindFile(path);
			if (f == null) return null;
			return LoadFile(f, Path.GetFileNameWithoutExtension(f), type);
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), nm = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			// A path that names the file with its extension is found here, while Unity expects the
			// extension left off and gives null otherwise.
			if (File.Exists(full)) return full;
			foreach (string f in Directory.GetFiles(dir, nm + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == nm) return f;
			return null;
		}

		internal static Object LoadFile(string f, string name, Type type)
		{
			string ext = Path.GetExtension(f).ToLowerInvariant();
			if (type == null || type == typeof(Object)) {
				if (ext == ".png" || ext == ".jpg") type = typeof(Texture2D);
				else if (ext == ".ttf" || ext == ".otf" || ext == ".fontsettings") type = typeof(Font);
				else if (ext == ".prefab") type = typeof(GameObject);
				else if (ext == ".wav" || ext == ".ogg" || ext == ".mp3") type = typeof(AudioClip);
				else type = typeof(TextAsset);
			}
			Object o;
			if (type == typeof(Texture2D) || type == typeof(Texture)) {
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(File.ReadAllBytes(f));
				o = t;
			} else if (type == typeof(Font)) o = new Font();
			else if (type == typeof(AudioClip)) o = AudioClip.FromFile(f);
			else if (type == typeof(GameObject)) o = new GameObject(name, false);
			else if (type == typeof(TextAsset)) o = new TextAsset(File.ReadAllBytes(f));
			else return null;
			o.name = name;
			return o;
		}

		/// <summary>
		/// Does nothing here, while Unity frees the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object o) { }
		/// <summary>
		/// Gives an operation that is already done, since isDone starts true, while in Unity the
		/// unload runs asynchronously and isDone turns true only when it finishes.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
	}

	public enum TextureFormat { ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// takes the size from a PNG header (pixels are not decoded); false for other data, as the engine
		public bool LoadImage(byte[] data)
		{
			// JPG data lands here as 8 by 8 and false, though Unity decodes JPG as well as PNG.
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G') {
				width = height = 8;
				return false;
			}
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
		/// <summary>
		/// ReadPixels and Apply do nothing here, while in Unity they copy screen pixels into the
		/// texture and upload the texture to the graphics device.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, where Unity gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		int[][] tris = new int[1][] { new int[0] };
		public int subMeshCount
		{
			get { return tris.Length; }
			set { Array.Resize(ref tris, value); for (int i = 0; i < value; i++) if (tris[i] == null) tris[i] = new int[0]; }
		}
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; tris = new int[1][] { new int[0] }; }
		public void SetTriangles(int[] t, int sub) { tris[sub] = (int[])t.Clone(); }
		/// <summary>
		/// Gives the stored array itself, so writing to it changes the mesh, unlike Unity, which
		/// gives a copy.
		/// </summary>
		public int[] GetTriangles(int sub) { return tris[sub]; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		public bool castShadows = true, receiveShadows = true;
		public Material[] materials = new Material[0];
	}

	public class MeshRenderer : Renderer { }

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3 }

	public static class Screen
	{
		// the host may set the window size
		public static int width = 960, height = 640;
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
		public Rect rect = new Rect(0, 0, 1, 1);
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public bool useOcclusionCulling = true;
		bool customView;
		Matrix4x4 view;

		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }
		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		float aspect { get { return pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; } }

		// world to camera space (camera looks down -z), from the transform unless the game set one
		public Matrix4x4 worldToCameraMatrix
		{
			get {
				if (customView) return view;
				Matrix4x4 flip = Matrix4x4.identity; flip.m22 = -1;
				return flip * Invert(Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one));
			}
			set { view = value; customView = true; }
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint(p);
			float d = -c.z, hy = orthographic ? orthographicSize : d * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			if (hy == 0) hy = 1e-6f;
			return new Vector3((c.x / (hy * aspect) + 1) / 2, (c.y / hy + 1) / 2, d);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float d = v.z, hy = orthographic ? orthographicSize : d * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			Vector3 c = new Vector3((v.x * 2 - 1) * hy * aspect, (v.y * 2 - 1) * hy, -d);
			return Invert(worldToCameraMatrix).MultiplyPoint(c);
		}

		static Matrix4x4 Invert(Matrix4x4 m)
		{
			Matrix4x4 r = Matrix4x4.identity;
			for (int c = 0; c < 4; c++) {
				int p = c;
				for (int i = c + 1; i < 4; i++) if (Math.Abs(m[i, c]) > Math.Abs(m[p, c])) p = i;
				if (m[p, c] == 0) return Matrix4x4.identity;
				for (int k = 0; k < 4; k++) { float t = m[c, k]; m[c, k] = m[p, k]; m[p, k] = t; t = r[c, k]; r[c, k] = r[p, k]; r[p, k] = t; }
				float d = m[c, c];
				for (int k = 0; k < 4; k++) { m[c, k] /= d; r[c, k] /= d; }
				for (int i = 0; i < 4; i++) {
					if (i == c) continue;
					float f = m[i, c];
					for (int k = 0; k < 4; k++) { m[i, k] -= f * m[c, k]; r[i, k] -= f * r[c, k]; }
				}
			}
			return r;
		}
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	public class Font : Object
	{
		// glyph cell size: wide characters take a full cell, others half
		const int fontSize = 31;
		public Material material;
		readonly HashSet<char> requested = new HashSet<char>();

		public Font()
		{
			material = new Material((Shader)null);
			material.mainTexture = new Texture2D(256, 256);
		}
		// the characters requested in the current frame, in order: the text drawn (tests read it)
		public static readonly System.Text.StringBuilder drawn = new System.Text.StringBuilder();
		static int drawn_frame = -1;
		// a dynamic font holds a character once it is requested
		public void RequestCharactersInTexture(string chars)
		{
			if (drawn_frame != Time.frameCount) { drawn_frame = Time.frameCount; drawn.Clear(); }
			drawn.Append(chars);
			foreach (char c in chars) requested.Add(c);
		}
		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			if (!requested.Contains(ch)) return false;
			// Every character gets a fixed cell here: 16 wide for codes below 0x100 and the
			// halfwidth range, 31 otherwise, where Unity gives each glyph its own metrics.
			int w = ch < 0x100 || (ch >= 0xff61 && ch <= 0xff9f) ? (fontSize + 1) / 2 : fontSize;
			info.index = ch;
			info.width = w;
			info.vert = new Rect(0, 0, w, -fontSize);
			info.uv = new Rect(0, 0, w / 256f, fontSize / 256f);
			return true;
		}
	}

	public enum WrapMode { Default = 0, Loop = 2, PingPong = 4 }
	public enum QueueMode { CompleteOthers = 0 }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }

	public class AnimationClip : Object
	{
		public float length = 1;
	}

	public class AnimationState
	{
		public string name;
		public float time, length = 1;
		internal float weight;
		public int layer;
		public WrapMode wrapMode;
		internal bool enabled;
		internal AnimationClip clip;
	}

	// Each state plays by Time.Step; a state not yet known is made on first use with a clip of 1 second.
	public class Animation : Behaviour
	{
		internal static readonly List<Animation> all = new List<Animation>();
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		readonly List<string> queue = new List<string>();
		public bool playAutomatically = true;
		public AnimationCullingType cullingType;
		public AnimationClip clip;

		public Animation() { all.Add(this); }

		public AnimationState this[string name]
		{
			get {
				AnimationState s;
				if (!states.TryGetValue(name, out s)) {
					s = new AnimationState();
					s.name = name;
					s.clip = new AnimationClip();
					s.clip.name = name;
					s.length = s.clip.length;
					states[name] = s;
					if (clip == null) clip = s.clip;
				}
				return s;
			}
		}
		public bool Play(string name)
		{
			foreach (AnimationState o in states.Values) if (o.layer == this[name].layer) o.enabled = false;
			AnimationState s = this[name];
			s.enabled = true; s.time = 0; s.weight = 1;
			// Always true, where Unity gives false when no clip of that name exists.
			return true;
		}
		public void PlayQueued(string name, QueueMode mode)
		{
			if (!IsPlaying()) Play(name);
			else queue.Add(name);
		}
		/// <summary>
		/// The fade is ignored and the switch is instant, where Unity blends the two states over
		/// the fade time.
		/// </summary>
		public void CrossFade(string name, float fade) { Play(name); }
		public void Blend(string name, float weight, float fade)
		{
			AnimationState s = this[name];
			if (!s.enabled) { s.enabled = true; s.time = 0; }
			s.weight = weight;
		}
		public void Rewind(string name) { this[name].time = 0; }
		public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0; } queue.Clear(); }
		public void Stop(string name) { AnimationState s = this[name]; s.enabled = false; s.time = 0; }
		internal bool IsPlaying() { foreach (AnimationState s in states.Values) if (s.enabled) return true; return false; }
		public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.enabled; }

		internal static void StepAll(float dt)
		{
			all.RemoveAll(a => a.destroyed);
			foreach (Animation a in all) a.Step(dt);
		}
		void Step(float dt)
		{
			foreach (AnimationState s in states.Values) {
				if (!s.enabled) continue;
				s.time += dt;
				if (s.time >= s.length && s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.PingPong) {
					s.enabled = false;
					s.time = 0;
				}
			}
			if (queue.Count > 0 && !IsPlaying()) { Play(queue[0]); queue.RemoveAt(0); }
		}
	}

	public class AssetBundle : Object
	{
		string dir;
		// a bundle stands as a folder of files (or the folder beside a file of that name)
		public static AssetBundle LoadFromFile(string path)
		{
			string d = Directory.Exists(path) ? path : Path.Combine(Path.GetDirectoryName(path) ?? "", Path.GetFileNameWithoutExtension(path));
			if (!Directory.Exists(d)) return null;
			AssetBundle b = new AssetBundle();
			b.dir = d;
			return b;
		}
		public Object LoadAsset(string name)
		{
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name)
					return Resources.LoadFile(f, name, null);
			return null;
		}
		/// <summary>
		/// Does nothing and ignores unloadAll, while Unity unloads the bundle and, when unloadAll
		/// is true, its loaded assets too.
		/// </summary>
		public void Unload(bool unloadAll) { }
	}
}
