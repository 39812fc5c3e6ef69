// Drives the game as the host does: one GameObject with a camera and gameSystem, the Unity
// messages called in order, time, input and coroutines stepped once a frame.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Driver
{
	static GameObject last;
	public readonly gameSystem game;
	public readonly string data_path;

	public gameSystem.GameLib app { get { return game.gameLibWork; } }

	// A new game on a fresh persistent data folder, or on the folder of an earlier run.
	public Driver(string path = null)
	{
		data_path = path ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data_path);
		if (last != null) {
			UnityEngine.Object.Destroy(last);
		}
		last = new GameObject("Main Camera");
		last.AddComponent<Camera>();
		game = last.AddComponent<gameSystem>();
		MonoBehaviour.Broadcast("Awake");
		MonoBehaviour.Broadcast("Start");
	}

	public void Frame()
	{
		Time.Step(1f / 30f);
		Input.Step();
		MonoBehaviour.Broadcast("Update");
		MonoBehaviour.Broadcast("LateUpdate");
		MonoBehaviour.StepCoroutines();
	}

	// Runs frames until the condition holds; false when it never does within max frames.
	public bool Until(Func<bool> cond, int max = 600)
	{
		for (int i = 0; i < max; i++) {
			if (cond()) {
				return true;
			}
			Frame();
		}
		return cond();
	}

	// Taps at x, y (as the host's "tap X Y") until the condition holds.
	public bool TapUntil(int x, int y, Func<bool> cond, int max = 300)
	{
		for (int i = 0; i < max && !cond(); i++) {
			Input.Tap(x, y);
			Frame();
			Frame();
		}
		return cond();
	}

	// From a fresh save through the notice and the analytics question (answered "yes") to the title.
	public void ToTitle()
	{
		TapUntil(480, 300, () => app.gamPha == 111);
		TapUntil(480, 570, () => app.gamPha != 111);
		TapUntil(480, 300, () => app.gamPha == 7);
	}
}
