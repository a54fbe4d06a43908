/*
 * Captures timed snapshots of each non-ghost player, along with hook fire, return, reset and
 * attach events, and then writes them as text. startRecording resets the clock and the map and
 * seeds a frame at time zero. FixedUpdate then appends a frame per player at intervals, and the
 * hook methods append events stamped with seconds since the start. In debug mode the x button
 * toggles recording, and stopping that way also writes the files.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// Records each non-ghost player's frames and hook events while recording is on, and writes them as
/// text files per player under a timestamp folder, named time-player-game type-level.
/// </summary>
public class GameRecorder : MonoBehaviour
{

	const string BASE_PATH = "c:\\ropeHookPlaybacks\\";
	/// <summary>
	/// This is the minimum gap in seconds between samples, checked in FixedUpdate. With a 0.02 s
	/// physics step, samples land about every 0.16 s, the first step past 0.15.
	/// </summary>
	const float FRAME_DURATION = 0.15f;
	public bool debug;
	Calibration buttons;


	float recordingStartTime;
	float lastFrameTime;
	public bool isRecording;

	/// <summary>
	/// Keys are Player objects. A destroyed player stays as a key, and FixedUpdate detects it
	/// through Unity's null comparison.
	/// </summary>
	public Dictionary<Player, Recording> recordings = new Dictionary<Player, Recording>();



	void Start ()
	{
		buttons = Calibration.instances [0];
	}

	public void startRecording ()
	{
		print ("startRecording");

		isRecording = true;

		recordingStartTime = Time.time;
		// Clearing drops the previous session's data, so it must be written out before the next
		// start.
		recordings.Clear ();

		Player[] players = FindObjectsOfType (typeof(Player)) as Player[];
		
		foreach (Player player in players) {

			// Don't record ghosts
			if (player.isGhostPlayer) {
				continue;
			}

			recordings [player] = new Recording ();
			// Each recording begins with a frame stamped 0, captured at the moment recording
			// starts.
			recordings [player].playerFrames.Add (new PlayerFrame (player, 0));

		}

	}
	public void stopRecording ()
	{
		// Stopping only clears the flag. The data stays in recordings until the next
		// startRecording, so writeRecordingsToDisk still works afterwards.
		if (!isRecording)
			return;
		
		print ("stopRecording");

		isRecording = false;


		
	}
	bool xReleased = true;
	void Update ()
	{
		if (debug) {
			if (GameController.instance && !GameController.instance.pauseMenuOpen) {
				// xReleased makes one press toggle once; holding the button does not flip
				// recording every frame.
				if (xReleased && buttons.isButtonDown ("x")) {
					if (!isRecording) {
						startRecording ();
					} else {
						stopRecording ();
						writeRecordingsToDisk ();
					}
				}
				// This is sampled after the toggle check, so the next frame's check knows whether
				// x was already held.
				xReleased = !buttons.isButtonDown ("x");
			}
		}
	}

	public void writeRecordingsToDisk ()
	{
		// The timestamp is taken once, so every player's files share one folder and prefix.
		string timeString = string.Format ("{0:MM_dd_yy__HH_mm_ss}", DateTime.Now);
		
		foreach (KeyValuePair<Player,Recording> entry in recordings) {
			Player player = entry.Key;
			Recording recording = entry.Value;
			string path = Path.Combine (BASE_PATH, timeString);
			Directory.CreateDirectory (path);
			// The stored int is cast to GameType, so the enum name goes into the file name, or the
			// number if it is undefined.
			path = Path.Combine (path, timeString + "-" + player.playerName + "-" + (GameType) PlayerPrefs.GetInt ("gameType") + "-" + PlayerPrefs.GetString ("selectedLevel"));
			// The true argument opens the file in append mode, so a second write with the same
			// name adds to the file rather than replacing it.
			using (StreamWriter fileWriter = new StreamWriter(path + "-player.txt", true)) {
				//This is a bit janky, but we need to write the R, G, and B values

				fileWriter.WriteLine (string.Format (CultureInfo.InvariantCulture, "{0},{1},{2}", player.playerColor.r, player.playerColor.g, player.playerColor.b));

				foreach (PlayerFrame frame in recording.playerFrames) {
					fileWriter.WriteLine (frame);
				}
			}
			using (StreamWriter fileWriter = new StreamWriter(path + "-hooks.txt", true)) {
				
				foreach (HookFrame frame in recording.hookFrames) {
					fileWriter.WriteLine (frame);
				}
			}
		}
	}

	void FixedUpdate ()
	{

		// lastFrameTime is not reset by startRecording, so the first sample may follow the time-0
		// seed by a single physics step.
		if (isRecording && Time.time - lastFrameTime > FRAME_DURATION) {
		
			foreach (Player player in recordings.Keys) {

				// Player probably just died, so skip this
				if (player == null) {
					continue;
				}
					
				Recording rec = recordings [player];

				// Times are relative to startRecording, matching the hook event stamps.
				PlayerFrame frame = new PlayerFrame (player, Time.time - recordingStartTime);
				
				rec.playerFrames.Add (frame);
			}
			lastFrameTime = Time.time;
		}

	}

	public void fireHook (Player player, int whichHook, Vector3 p, Vector3 v)
	{
		if (!isRecording) {
			return;
		}

		// Ghosts and players spawned after startRecording have no entry, so their events are
		// dropped.
		if (!recordings.ContainsKey (player)) {
			return;
		}


		Recording rec = recordings [player];
		HookFrame hookFrame = new HookFrame (whichHook, p, v, Time.time - recordingStartTime);
		rec.hookFrames.Add (hookFrame);

	}

	public void returnHook (Player player, int whichHook)
	{
		if (!isRecording) {
			return;
		}
		
		if (!recordings.ContainsKey (player)) {
			return;
		}
		Recording rec = recordings [player];
		
		// Zero position and zero velocity mark a return.
		HookFrame hookFrame = new HookFrame (whichHook, Vector2.zero, Vector2.zero, Time.time - recordingStartTime);
		
		rec.hookFrames.Add (hookFrame);
	}

	public void resetHook (Player player, int whichHook)
	{
		if (!isRecording) {
			return;
		}
		
		if (!recordings.ContainsKey (player)) {
			return;
		}
		Recording rec = recordings [player];
		
		// Zero position with velocity (1,0) marks a reset, which keeps it apart from a return's
		// all-zero velocity.
		HookFrame hookFrame = new HookFrame (whichHook, Vector2.zero, Vector2.right, Time.time - recordingStartTime);
		
		rec.hookFrames.Add (hookFrame);
	}

	public void attachHook (Player player, Vector2 pos, int whichHook)
	{
		if (!isRecording) {
			return;
		}
		if (!recordings.ContainsKey (player)) {
			return;
		}

		Recording rec = recordings [player];

		//This is the same as a returnHook, but with a position instead of velocity.
		HookFrame hookFrame = new HookFrame (whichHook, pos, Vector2.zero, Time.time - recordingStartTime);

		rec.hookFrames.Add (hookFrame);

	}
}
