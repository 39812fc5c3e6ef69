// Stands in for the Unity engine's UI, scene, event and navigation parts: a plain stand-in,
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
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Image : Behaviour { }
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
	public class EventSystem : Behaviour { }
}

namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour { }
}
