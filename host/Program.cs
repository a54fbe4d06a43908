// The start: does the engine player's part. Builds the first scene, then runs frames of 1/60 s until
// Application.Quit, the input script's end or the given seconds, printing scene loads, log lines and `show`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program {
	static int Main(string[] args) {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string scene = "Splash", inputFile = null;
		int pads = 0;
		float seconds = -1f;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			switch (args[i]) {
				case "--scene": scene = args[i + 1]; break;
				case "--pads": pads = int.Parse(args[i + 1]); break;
				case "--input": inputFile = args[i + 1]; break;
				case "--seconds": seconds = float.Parse(args[i + 1]); break;
				case "--recorder-debug": Scenes.recorderDebug = args[i + 1] == "on"; break;
				default: Console.Error.WriteLine("usage: Host [--scene NAME] [--pads N] [--input FILE] [--seconds S] [--recorder-debug on]"); return 2;
			}
		}
		string[] names = new string[pads];
		for (int i = 0; i < pads; i++) names[i] = "Pad " + (i + 1);
		Input.SetJoystickNames(names);

		InputScript script = new InputScript(inputFile != null ? File.ReadAllLines(inputFile) : new string[0]);
		if (seconds < 0f) seconds = inputFile != null ? float.MaxValue : 10f;
		Scenes.Register();
		Engine.SceneLoaded += name => Console.WriteLine("Loaded scene " + name);
		Engine.BeforeFrame += script.Apply;
		Engine.Start(scene);
		while (!Engine.QuitRequested && !script.Finished && Time.realtimeSinceStartup < seconds) Engine.Step();
		if (Engine.QuitRequested) PlayerPrefs.Save();
		WWW.WaitForPending(TimeSpan.FromSeconds(5));
		return 0;
	}
}
