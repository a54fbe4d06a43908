using System.IO;
using System.Linq;
using Xunit;

public class OptionsAndCalibrationTests {
	const string ToOptions = "0.5 key Return; 1 key DownArrow; 1.1 key DownArrow; 1.2 key Return; ";
	const string ToCalibration = "0.5 button 1 0; 1 key DownArrow; 1.1 key DownArrow; 1.2 key DownArrow; 1.25 key DownArrow; 1.3 button 1 0; ";
	// Start, back, then A on button 1 and B on button 0; the other controls in layout order.
	const string Calibrate = "2.6 button 1 7; 2.7 button 1 6; 2.8 button 1 1; 2.9 button 1 0; 3 button 1 2; 3.1 button 1 3; " +
		"3.2 axis 1 7 1; 3.3 axis 1 7 0; 3.4 axis 1 6 1; 3.5 axis 1 6 0; 3.6 axis 1 2 1; 3.7 axis 1 2 0; 3.8 axis 1 1 1; 3.9 axis 1 1 0; " +
		"4 button 1 4; 4.1 axis 1 9 1; 4.2 axis 1 9 0; 4.3 axis 1 5 1; 4.4 axis 1 5 0; 4.5 axis 1 4 1; 4.6 axis 1 4 0; 4.7 button 1 5; " +
		"4.8 axis 1 10 1; 4.9 axis 1 10 0; 5 show; ";

	// Sliders move with keys, the name is typed after a click, a preset is picked; Back saves them and a new run shows them.
	[Fact]
	public void OptionsAreSavedOnBackAndShownInANewRun() {
		string prefs = Path.GetTempFileName();
		File.Delete(prefs);
		HostRun.Run(ToOptions + "2.6 key RightArrow; 2.7 key RightArrow; 2.8 key DownArrow; 2.9 key LeftArrow; " +
			"3.1 mouse 900 360; 3.2 click; 3.3 type Alice; 3.4 mouse 750 288; 3.5 key RightArrow; 3.6 key RightArrow; 3.8 key Escape; 4 quit", prefs: prefs);
		Assert.Equal("0.8", HostRun.Pref(prefs, "musicVolume").Substring(0, 3));
		Assert.Equal("0.5", HostRun.Pref(prefs, "soundEffectsVolume"));
		Assert.Equal("Alice", HostRun.Pref(prefs, "playerName"));
		Assert.Equal(new[] { "0", "1", "0", "2" }, new[] { HostRun.Pref(prefs, "colorR"), HostRun.Pref(prefs, "colorG"), HostRun.Pref(prefs, "colorB"), HostRun.Pref(prefs, "colorIndex") });

		string output = HostRun.Run(ToOptions + "2.5 show", prefs: prefs);
		Assert.Contains("MenuSelect ColorSelection: Green", output);
		File.Delete(prefs);
	}

	// Each control pressed in turn is mapped; A (as just mapped) saves; in a new run the remapped button acts as A.
	[Fact]
	public void CalibrationIsSavedAndTheRemappedButtonActsInANewRun() {
		string prefs = Path.GetTempFileName();
		File.Delete(prefs);
		string output = HostRun.Run(ToCalibration + Calibrate + "5.1 button 1 1; 6 show", pads: 1, prefs: prefs);
		Assert.Contains("TextMesh SubText: Press <b>A</b> to continue game", output);
		Assert.Equal("Action2", HostRun.Pref(prefs, "button_action_0_a"));
		Assert.Equal("DPadRight", HostRun.Pref(prefs, "button_action_0_dPadHorizontal"));
		Assert.Contains("MenuSelect Selection: SinglePlayerItem", output.Substring(output.IndexOf("-- show at 6")));

		output = HostRun.Run("0.5 button 1 1; 0.6 show", pads: 1, prefs: prefs);
		Assert.Contains("MenuSelect Selection: SinglePlayerItem", output);
		File.Delete(prefs);
	}

	// B at the end starts over; Esc leaves without saving and opens the options.
	[Fact]
	public void CalibrationRestartsOnBAndEscLeavesWithoutSaving() {
		string prefs = Path.GetTempFileName();
		File.Delete(prefs);
		string output = HostRun.Run(ToCalibration + Calibrate + "5.1 button 1 0; 5.2 show; 5.3 key Escape; 6 show", pads: 1, prefs: prefs);
		string restarted = output.Substring(output.IndexOf("-- show at 5.20"));
		Assert.Contains("TextMesh SubText: Press              to begin", restarted);
		Assert.Contains("Loaded scene OptionsMenu", restarted);
		Assert.True(!File.Exists(prefs) || HostRun.Pref(prefs, "button_action_0_a") == null);
	}

	// With a pad: A leaves the splash, stick and d-pad move the highlight, A opens, B returns.
	[Fact]
	public void PadDrivesSplashAndMenu() {
		string output = HostRun.Run("0.5 button 1 0; 1 axis 1 2 -1; 1.1 show; 1.2 axis 1 2 0; 1.3 axis 1 7 -1; 1.4 show; 1.5 axis 1 7 0; " +
			"1.6 button 1 0; 3 show; 3.2 button 1 1; 3.5 show", pads: 1);
		Assert.Equal(new[] { "MultiplayerItem", "OptionsItem", "MusicVolume", "SinglePlayerItem" }, HostRun.Selections(output));
	}
}
