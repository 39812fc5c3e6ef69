// The host example: it does Unity's part for the game and no more. It makes the GameObject with
// its camera and gameSystem, calls the Unity messages (Awake and Start once, Update and
// LateUpdate each frame), steps time and coroutines, and turns each typed line into input for
// the next frame: a key name (Return, Backspace, UpArrow, ...), "tap X Y", or an empty line for a
// frame with no input. The end of input, or the game's Application.Quit, ends the program.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		GameObject obj = new GameObject("Main Camera");
		obj.AddComponent<Camera>();
		obj.AddComponent<gameSystem>();
		MonoBehaviour.Broadcast("Awake");
		MonoBehaviour.Broadcast("Start");
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			KeyCode key;
			if (w.Length == 3 && w[0] == "tap") {
				Input.Tap(float.Parse(w[1]), float.Parse(w[2]));
			} else if (w.Length == 1 && Enum.TryParse(w[0], out key)) {
				Input.Press(key);
			} else if (w.Length != 0) {
				Console.Error.WriteLine("unknown input: " + line);
			}
			Frame();
		}
		return 0;
	}

	public static void Frame()
	{
		Time.Step(1f / 30f);
		Input.Step();
		MonoBehaviour.Broadcast("Update");
		MonoBehaviour.Broadcast("LateUpdate");
		MonoBehaviour.StepCoroutines();
	}
}
