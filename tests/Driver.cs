// Drives the game as the host does: one GameObject with a camera and gameSystem, the Unity
// messages called in order, time, input and coroutines stepped once a frame.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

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

	// From a fresh save through the notice and the analytics question (answered "yes", the lower
	// row 「はい」) to the title.
	public void ToTitle()
	{
		TapUntil(480, 300, () => app.gamPha == 111);
		TapUntil(480, 460 + System.Array.IndexOf(gameSystem.analytics_qes_str, "はい") * 80 + 30, () => app.gamPha != 111);
		TapUntil(480, 300, () => app.gamPha == 7);
	}

	// title -> new game -> licence accepted -> easy mode, from a fresh save or d at the title
	public static Driver NewGame(Driver d = null)
	{
		if (d == null) {
			d = new Driver();
			d.ToTitle();
		}
		Assert.True(d.TapUntil(480, 430, () => d.app.gamPha == 113));
		Assert.True(d.TapUntil(480, 570, () => d.app.gamPha != 113, 20));
		Assert.Equal(1, d.app.sys_save[199]);
		Assert.True(d.TapUntil(243, 421, () => d.app.gamPha != 57, 20));
		return d;
	}

	// a new game on map 3, after the opening's name input (the name kept) and the first map's
	// event has warped the hero there
	public static Driver OnMap3(Driver d = null)
	{
		d = NewGame(d);
		d.KeepName();
		Assert.True(d.Until(() => d.app.gamPha == 13 && d.app.scr_hensu[299] == 3, 1500));
		d.Until(() => false, 10);
		return d;
	}

	// from map 3's arrival cell to the shopkeeper (cell 14,4), talking, Buy: his list open
	public void ToShopList()
	{
		Walk(KeyCode.RightArrow, 120);
		Walk(KeyCode.DownArrow, 30);
		Press(KeyCode.Return, 15);
		Press(KeyCode.Return);
		Assert.True(Until(() => app.scr_hensu[301] == 1, 60));
		Until(() => false, 10);
	}

	// the opening's name input (message game kind 14) as it stands: its OK key, then "yes"
	public void KeepName()
	{
		ToNameInput();
		Until(() => false, 10);
		NameOk();
	}

	// from a new game to the opening's question, a page of its own that the decide key closes, and on
	// into the name input
	public void ToNameInput()
	{
		Assert.True(Until(() => app.scr_msg[0] == "What is your name?" && app.scr_msg_wait == 1, 1500));
		for (int i = 0; i < 4 && app.scr_hensu[277] != 14; i++) {
			Press(KeyCode.Return, 10);
		}
		Assert.True(app.scr_hensu[276] == 2 && app.scr_hensu[277] == 14);
	}

	// the name input's OK key (the grid's bottom right), then "yes"
	public void NameOk()
	{
		Assert.True(TapUntil(852, 467, () => app.selGrp == 2, 10));
		for (int i = 0; i < 3 && app.scr_hensu[277] == 14; i++) {
			Press(KeyCode.Return);
		}
		Assert.Equal(0, app.scr_hensu[277]);
	}

	// from map 3's arrival cell right to cell 5,2, then talking up to the character on 5,1 until
	// his event battle (message game kind 0) waits for the hero's first command
	public void ToEventBattle()
	{
		Input.Hold(KeyCode.RightArrow);
		Until(() => X >= 300, 60);
		Input.Release(KeyCode.RightArrow);
		Until(() => false, 10);
		Walk(KeyCode.UpArrow, 10);
		for (int i = 0; i < 3 && app.gamPha == 13; i++) {
			Press(KeyCode.Return, 10);
		}
		Assert.True(Until(() => app.gamPha == 34 && app.btl_pha == 2, 600));
	}

	// attacks until the battle is won, then a tap on the result back to the field
	public void WinBattle()
	{
		for (int i = 0; i < 60 && app.gamPha == 34 && app.btl_pha != 19; i++) {
			if (app.btl_pha == 2) {
				while (app.selBtl != 3) {
					Press(KeyCode.UpArrow);
				}
				Press(KeyCode.Return);
			}
			Until(() => false, 10);
		}
		Assert.Equal(19, app.btl_pha);
		Until(() => false, 20);
		Input.Tap(480, 320);
		Assert.True(Until(() => app.gamPha == 13, 300));
	}

	// a new game on map 3, along row 2 to column 11, facing the chest on cell 11,1 (a seed), and
	// opening it with the decide key
	public static Driver SeedFromTheChest()
	{
		Driver d = OnMap3();
		Input.Hold(KeyCode.RightArrow);
		Assert.True(d.Until(() => d.X >= 660, 60));
		Input.Release(KeyCode.RightArrow);
		d.Until(() => false, 10);
		d.Walk(KeyCode.UpArrow, 5);
		Assert.Equal(120, d.Y);
		d.Press(KeyCode.Return);
		return d;
	}

	public int X { get { return app.gchr_x[app.plyIdx]; } }
	public int Y { get { return app.gchr_y[app.plyIdx]; } }

	// one of the game's own methods, by name and argument count
	public object Call(string name, params object[] a)
	{
		foreach (MethodInfo m in typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)) {
			if (m.Name == name && m.GetParameters().Length == a.Length) {
				return m.Invoke(game, a);
			}
		}
		throw new MissingMethodException(name);
	}

	public void Press(KeyCode k, int frames = 5)
	{
		Input.Press(k);
		Until(() => false, frames);
	}

	public void Walk(KeyCode k, int frames)
	{
		Input.Hold(k);
		Until(() => false, frames);
		Input.Release(k);
		Until(() => false, 10);
	}

	// opens the field menu's entry
	public void OpenEntry(int entry)
	{
		Press(KeyCode.Menu);
		Assert.True(Until(() => app.menu_act_time == 0 && app.mnuFlg != 0, 30));
		if (entry >= 6) {
			Press(KeyCode.DownArrow);
		}
		for (int i = 0; i < 8 && app.selMnu != entry; i++) {
			Press(KeyCode.RightArrow);
		}
		Assert.Equal(entry, app.selMnu);
		for (int i = 0; i < 3 && (app.mnuFlg & 0x10) == 0; i++) {
			Press(KeyCode.Return, 10);
		}
		Assert.NotEqual(0, app.mnuFlg & 0x10);
	}

	// from map 3 down into the encounter rows, up and down there until the hero's first command
	public void ToBattle()
	{
		Walk(KeyCode.RightArrow, 20);
		Input.Hold(KeyCode.DownArrow);
		Until(() => Y >= 420, 100);
		Input.Release(KeyCode.DownArrow);
		Assert.Equal(13, app.gamPha);
		bool met = false;
		for (int i = 0; i < 40 && !met; i++) {
			KeyCode k = (i % 2 == 0) ? KeyCode.DownArrow : KeyCode.UpArrow;
			Input.Hold(k);
			met = Until(() => app.gamPha != 13, 8);
			Input.Release(k);
			met = Until(() => app.gamPha != 13, 4);
		}
		Assert.True(met);
		Assert.True(Y >= 420);
		Assert.True(Until(() => app.gamPha == 34 && app.btl_pha == 2, 600));
	}
}
