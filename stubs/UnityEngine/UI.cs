// Stands in for the Unity engine's UI, scene, event, audio-mixer and navigation parts: a plain stand-in,
// no renderer, no audio output. Only what the game names.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
	}

	public class Image : Graphic { }
}

namespace UnityEngine.SceneManagement
{
	// loading a scene only records its name
	public static class SceneManager
	{
		public static readonly List<string> loaded = new List<string>();
		public static void LoadScene(string name) { loaded.Add(name); }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object { }
}

namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour { }
}
