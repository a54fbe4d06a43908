// The host's input script: one line each, `<seconds> <command> [args]`: key K, hold K, release K, mouse X Y, click,
// type TEXT, button PAD N, axis PAD N VALUE, show, inspect NAME[,NAME...], wait S, quit. Each command is applied at the
// start of the first frame at or after its time; key, click and button press for that one frame; wait holds the run
// for S seconds of real time (no frames), so that other processes can act first.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Commands run in time order through the cursor `next`. Keys pressed for a single frame wait in
/// `releaseNext` until the following `Apply`. Because of this, the host has to call `Apply` once at
/// the start of every frame.
/// </summary>
class InputScript {
	/// <summary>
	/// Each entry keeps its time, its words split on spaces and the trimmed line. `type` and
	/// `inspect` read their argument from the line, so the spaces inside it survive.
	/// </summary>
	readonly List<(float time, string[] words, string line)> commands = new List<(float, string[], string)>();
	readonly List<KeyCode> releaseNext = new List<KeyCode>();
	/// <summary>
	/// The index of the first command that has not run yet. Every command before it has already
	/// run.
	/// </summary>
	int next;

	/// <summary>
	/// Blank lines and lines starting with # are skipped. The first word is parsed as seconds with
	/// the invariant culture, so "1.5" reads the same under any locale. A line whose first word is
	/// not a number throws a FormatException.
	/// </summary>
	public InputScript(string[] lines) {
		foreach (string raw in lines) {
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			commands.Add((float.Parse(words[0], CultureInfo.InvariantCulture), words, line));
		}
		commands.Sort((a, b) => a.time.CompareTo(b.time));
	}

	/// <summary>
	/// An empty script never reports finished. Otherwise it finishes one `Apply` after the last
	/// command, once that command's one-frame press has been released.
	/// </summary>
	public bool Finished { get { return commands.Count > 0 && next >= commands.Count && releaseNext.Count == 0; } }

	/// <summary>
	/// Last frame's one-frame presses are released before any new command runs, so a key pressed on
	/// two frames in a row is still up between them. The 1e-4 tolerance lets a command at 2.0 s run
	/// on a frame whose clock reads 1.99995 s.
	/// </summary>
	public void Apply() {
		foreach (KeyCode k in releaseNext) Input.SetKey(k, false);
		releaseNext.Clear();
		while (next < commands.Count && commands[next].time <= Time.realtimeSinceStartup + 1e-4f) Run(commands[next++]);
	}

	void Press(KeyCode key) {
		Input.SetKey(key, true);
		releaseNext.Add(key);
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
	/// <summary>
	/// Pads count from 1, buttons from 0, and each pad's codes follow the last pad's, 20 apart. For
	/// example, pad 2 button 3 gives Joystick1Button0 + 20 + 3.
	/// </summary>
	static KeyCode PadButton(string pad, string button) { return KeyCode.Joystick1Button0 + (int.Parse(pad) - 1) * 20 + int.Parse(button); }

	/// <summary>
	/// `w[0]` is the time and `w[1]` the command word. A missing argument throws
	/// IndexOutOfRangeException. `hold` and `release` stay in force until changed, unlike `key`,
	/// `click` and `button`.
	/// </summary>
	void Run((float time, string[] words, string line) command) {
		string[] w = command.words;
		switch (w[1]) {
			case "key": Press(Key(w[2])); break;
			case "hold": Input.SetKey(Key(w[2]), true); break;
			case "release": Input.SetKey(Key(w[2]), false); break;
			case "mouse": Input.SetMousePosition(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture)); break;
			case "click": Press(KeyCode.Mouse0); break;
			// The text is everything after "type" and one space in the raw line. For example, "3
			// type hello world" types "hello world" with its inner space.
			case "type": Input.Type(command.line.Substring(command.line.IndexOf("type", StringComparison.Ordinal) + 5)); break;
			case "button": Press(PadButton(w[2], w[3])); break;
			case "axis": Input.SetAxis("joystick " + w[2] + " axis " + w[3], float.Parse(w[4], CultureInfo.InvariantCulture)); break;
			case "show": Show(); break;
			// The offset skips "inspect" and one space, and the rest is split on commas. Print
			// trims each name, so "a, b" works.
			case "inspect": Inspect.Print(command.line.Substring(command.line.IndexOf("inspect", StringComparison.Ordinal) + 8).Split(',')); break;
			// The thread sleeps, so no frame passes. The real-time clock keeps running, though, so
			// commands that fall due during the wait run in this same loop right after it.
			case "wait": System.Threading.Thread.Sleep(TimeSpan.FromSeconds(float.Parse(w[2], CultureInfo.InvariantCulture))); break;
			case "quit": Application.Quit(); break;
			default: throw new FormatException("unknown input command: " + command.line);
		}
	}

	/// <summary>
	/// Null prints as empty, and newlines become \n, so each object stays on one output line.
	/// </summary>
	static string OneLine(string text) { return (text ?? "").Replace("\n", "\\n"); }

	internal static string XY(Vector3 v) { return v.x.ToString("0.00") + " " + v.y.ToString("0.00"); }

	/// <summary>
	/// Checks run in order: attached, then shooting, then returning. A hook that is none of these
	/// is ready.
	/// </summary>
	static string HookState(Hook h) { return h.isAttached || h.isAttachedToPlayer ? "attached" : h.isShooting ? "shooting" : h.isReturning ? "returning" : "ready"; }

	static void Show() {
		Console.WriteLine("-- show at " + Time.realtimeSinceStartup.ToString("0.00") + " s");
		// Text whose renderer is turned off is left out. Text without a renderer is printed.
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			if (t.renderer == null || t.renderer.enabled) Console.WriteLine("TextMesh " + t.name + ": " + OneLine(t.text) + (t.fontStyle == FontStyle.Bold ? " [bold]" : ""));
		// Root texts and texts whose parent has no GuiTextOutline are printed. A child of an
		// outlined text is printed only if it carries a GuiTextOutline itself.
		foreach (GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText>())
			if (t.transform.parent == null || !t.transform.parent.GetComponent<GuiTextOutline>() || t.GetComponent<GuiTextOutline>())
				Console.WriteLine("GUIText " + t.name + ": " + OneLine(t.text));
		foreach (MenuSelect m in UnityEngine.Object.FindObjectsOfType<MenuSelect>())
			Console.WriteLine("MenuSelect " + m.name + ": " + (m.currentItem ? m.currentItem.name : "none"));
		foreach (Player p in UnityEngine.Object.FindObjectsOfType<Player>()) {
			Console.WriteLine("Player " + p.playerName + ": " + XY(p.transform.position) + (p.isAlive ? "" : " dead"));
			// Only the red arm is checked, and the blue one is read with it. The same goes for the
			// hooks on the next line.
			if (p.redGunArm) Console.WriteLine("Arms " + p.playerName + ": " + XY(p.redGunArm.transform.position) + ", " + XY(p.blueGunArm.transform.position));
			if (p.hookScriptRed) Console.WriteLine("Hooks " + p.playerName + ": red " + HookState(p.hookScriptRed) + ", blue " + HookState(p.hookScriptBlue));
			Console.WriteLine("Colour " + p.playerName + ": " + p.playerColor.r.ToString("0.00") + " " + p.playerColor.g.ToString("0.00") + " " + p.playerColor.b.ToString("0.00"));
		}
		foreach (PlaylistController p in PlaylistController.Instances)
			Console.WriteLine("Playing " + (p.CurrentPlaylistClip ? p.CurrentPlaylistClip.name : "nothing"));
		Scenes.ShowMechanics();
		Scenes.ShowHelpers();
		Scenes.ShowGhosts();
		RenderShow.Print();
	}
}
