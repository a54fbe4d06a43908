using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Spawns ghost players and drives them from recordings, either the stored high score run or runs
/// downloaded from the web service.
/// </summary>
public class GhostController : MonoBehaviour
{

	public const int INT_SIZE = 4;
	public const int FLOAT_SIZE = 4;

	Recording highScoreRecording;
	Player highScoreGhost;


	static bool showDeathMarkers = true;

	List<Recording> playbackRecordings = new List<Recording>();

	/// <summary>
	/// Static flag and result shared between downloadRecordingData and its caller; only one
	/// download may run at a time or results overwrite each other.
	/// </summary>
	static bool downloadFinished;
	static Recording lastDownloadedRecording;

	void Start ()
	{
		
		GlobalPersistent globalPersistent = GlobalPersistent.instance;
		if (globalPersistent) {
			highScoreRecording = globalPersistent.highScoreRecording;
		}
	
		
		if (highScoreRecording != null) {
			StartCoroutine (spawnHighScoreGhostInAWhile ());
		}


	}

	/// <summary>
	/// Fetches up to 20 recent matches for this level, one "playerID,matchID" per line, downloading
	/// each in turn before spawning ghosts for all of them.
	/// </summary>
	IEnumerator downloadAndPlayRecentRecordings ()
	{

		WWWForm form = new WWWForm ();
		form.AddField ("level", Application.loadedLevelName);
		form.AddField ("count", 20);
		WWW w = new WWW (@"http://games.example/services/getRecentMatches.php", form);
		yield return w;
		if (!string.IsNullOrEmpty (w.error)) {
			print (w.error);
			yield break;
		}

		string[] rows = w.text.Split ('\n');

		foreach (string row in rows) {
			if (string.IsNullOrEmpty (row))
				continue;
			string[] parts = row.Split (',');
			print (row);
			int playerID = int.Parse (parts [0]);
			int matchID = int.Parse (parts [1]);
			

			//Start downloading, and wait for it to end
			downloadFinished = false;
			StartCoroutine (downloadRecordingData (playerID, matchID));
			while(!downloadFinished){
				yield return new WaitForFixedUpdate();
			}
			print ("download done");

			//Get the recording, if the download produced one
			if (lastDownloadedRecording != null)
				playbackRecordings.Add (lastDownloadedRecording);
				
		}


		// Ghosts are only spawned once the local players exist.
		while (Player.localPlayers == null) {
			yield return new WaitForFixedUpdate ();
		}
		
		//Hack to give the hook scripts time to initialize
		yield return new WaitForFixedUpdate ();
		
		foreach (Recording rec in playbackRecordings) {
			if (rec.playerFrames.Count == 0)
				continue;
			GameObject ghostPlayerObject = Instantiate (
				Resources.Load ("GhostPlayer")) as GameObject;
			
			Player ghostPlayer = ghostPlayerObject.GetComponent<Player> ();
			
			PlayerFrame firstFrame = rec.playerFrames [0];
			
			ghostPlayer.transform.position =
			new Vector3 (firstFrame.x, firstFrame.y, 0);
			
			StartCoroutine(setPlayerColor(ghostPlayer, rec.playerColor));
		
			StartCoroutine (playRecording (ghostPlayer, rec));

			StartCoroutine (playHookRecording (ghostPlayer, rec));
		
		}
	}

	/// <summary>
	/// Binary layout: three floats for RGB, an int frame count, the player frames, an int hook
	/// count, then the hook frames.
	/// </summary>
	static IEnumerator	downloadRecordingData (int playerID, int matchID)
	{
		
		// A skipped or failed download leaves no recording for the caller.
		lastDownloadedRecording = null;
		if (!GlobalPersistent.instance.analyticsEnabled) {
			downloadFinished = true;
			yield break;
		}
		
		downloadFinished = false;
	
		WWWForm form = new WWWForm ();
		form.AddField ("player_id", playerID.ToString ());
		form.AddField ("match_id", matchID.ToString ());
		WWW w = new WWW (@"http://games.example/services/getRecording.php", form);
		yield return w;
		downloadFinished = true;
		if (!string.IsNullOrEmpty (w.error)) {
			print (w.error);
			
		}
		else
		{
			byte[] data = w.bytes;	
			
		
			lastDownloadedRecording = new Recording ();
			
			int offset = 0;
			
			// The header needs 3 * 4 + 4 = 16 bytes before any frame can be read.
			if (data == null || data.Length < 3 * FLOAT_SIZE + INT_SIZE) {
				print ("Recording data is truncated");
				yield break;
			}
			 
			float r = 	System.BitConverter.ToSingle (data, offset);
			offset += FLOAT_SIZE;
			float g = 	System.BitConverter.ToSingle (data, offset);
			offset += FLOAT_SIZE;
			float b = 	System.BitConverter.ToSingle (data, offset);
			offset += FLOAT_SIZE;
			
			lastDownloadedRecording.playerColor = new Color (r, g, b);
			
			//Next 4 bytes are an int for the number of playerframes that exist
			int numPlayerFrames = 	System.BitConverter.ToInt32 (data, offset);
			offset += INT_SIZE;
			
			// Rejects negative counts and counts larger than the remaining bytes can hold, so the
			// read loop cannot run past the buffer.
			if (numPlayerFrames < 0 || numPlayerFrames > (data.Length - offset) / PlayerFrame.BYTE_SIZE) {
				print ("Recording data has an invalid player frame count");
				yield break;
			}
			
			for (int i=0; i<numPlayerFrames; i++) {
				PlayerFrame frame = new PlayerFrame (data, offset);
				
				offset += PlayerFrame.BYTE_SIZE;
				
				lastDownloadedRecording.playerFrames.Add (frame);
			}
			
			if (data.Length - offset < INT_SIZE) {
				print ("Recording data is truncated");
				yield break;
			}
			
			int numHookFrames = System.BitConverter.ToInt32 (data, offset);
			offset += INT_SIZE;
			
			if (numHookFrames < 0 || numHookFrames > (data.Length - offset) / HookFrame.BYTE_SIZE) {
				print ("Recording data has an invalid hook frame count");
				yield break;
			}
			
			for (int i=0; i<numHookFrames; i++) {
			
				HookFrame frame = new HookFrame (data, offset);
				
				offset += HookFrame.BYTE_SIZE;
				lastDownloadedRecording.hookFrames.Add (frame);
			}
		}
	}
	public void restartHighScoreRecording ()
	{
		//Stop the high score recording if its running, and restart it. Used in the pause panel
		StopCoroutine ("playHighScoreRecording");
		StopCoroutine ("playHighScoreHookRecording");
		
		// The ghost is destroyed once its run has ended, so it is spawned again.
		if (!highScoreGhost) {
			StartCoroutine (spawnHighScoreGhostInAWhile ());
			return;
		}
		
		// Assumes the high score recording has at least one frame.
		PlayerFrame firstFrame = highScoreRecording.playerFrames [0];
		
		highScoreGhost.transform.position = new Vector3 (firstFrame.x, firstFrame.y, 0);
		StartCoroutine ("playHighScoreRecording");
		StartCoroutine ("playHighScoreHookRecording");
	}
	public IEnumerator spawnHighScoreGhostInAWhile ()
	{

		while (Player.localPlayers == null) {
			yield return new WaitForFixedUpdate ();
		}

		//Hack to give the hook scripts time to initialize
		yield return new WaitForFixedUpdate ();

		GameObject ghostPlayerObject = Instantiate (
				Resources.Load ("GhostPlayer")) as GameObject;

		highScoreGhost = ghostPlayerObject.GetComponent<Player> ();

		PlayerFrame firstFrame = highScoreRecording.playerFrames [0];
				
		highScoreGhost.transform.position = new Vector3 (firstFrame.x, firstFrame.y, 0);

		StartCoroutine(setPlayerColor(highScoreGhost, highScoreRecording.playerColor));

		StartCoroutine ("playHighScoreRecording");
		StartCoroutine ("playHighScoreHookRecording");
	}

	static IEnumerator setPlayerColor(Player player, Color c)
	{
		yield return new WaitForFixedUpdate ();
		// Forces the ghost fully opaque whatever alpha the recording carried.
		c.a = 1.0f;
		player.setColor(c);
	}
	public	IEnumerator playHighScoreRecording ()
	{
		return playRecording (highScoreGhost, highScoreRecording);
	}

	public	IEnumerator playHighScoreHookRecording ()
	{
		return playHookRecording (highScoreGhost, highScoreRecording);
	}
	/// <summary>
	/// Moves the ghost by interpolating between consecutive frames on each fixed update, honouring
	/// the optional trigger delay, start offset and end time.
	/// </summary>
	public	static IEnumerator playRecording (Player ghostPlayer, Recording rec)
	{

		//Check if this recording has a trigger, if so, wait for the trigger's delay
		yield return new WaitForFixedUpdate ();
		if (rec.trigger && rec.trigger.delay != 0) {
			yield return new WaitForSeconds (rec.trigger.delay);
		}

		ghostPlayer.isPlayerPlaybackActive = true;

		List<PlayerFrame> frames = rec.playerFrames;

		float playbackStartTime = Time.time;
		if (rec.trigger) {
			// Subtracting startTime makes playback begin partway into the recording.
			playbackStartTime -= rec.trigger.startTime;
		}


		PlayerFrame startFrame = new PlayerFrame (ghostPlayer, 0);
		ghostPlayer.gameObject.SetActive (false);


		ghostPlayer.transform.position = new Vector3 (startFrame.x, startFrame.y, ghostPlayer.transform.position.z);

		ghostPlayer.gameObject.SetActive (true);
		
		int i = 0;
		foreach (PlayerFrame frame in frames) {

			// The last frame has no successor to interpolate toward, so it is only reached as
			// nextFrame.
			if (i == frames.Count - 1) {

				// This will happen for the last frame

				continue;
			}
			//Before we interpolate, we need to make sure that we've waited the correct amount of time

			float timeSinceStart = Time.time - playbackStartTime;

			if (rec.trigger && rec.trigger.endTime != -1 && timeSinceStart > rec.trigger.endTime) {

				break;
			}
			PlayerFrame nextFrame = frames [i + 1];

			// A zero duration between two frames would make lerpPercent divide by zero.
			float frameDuration = nextFrame.t - frame.t;



			// Playback waits for a pair that starts later, such as a first frame above zero.
			while (timeSinceStart < frame.t) {
				yield return new WaitForFixedUpdate ();
				timeSinceStart = Time.time - playbackStartTime;
			}

			// If playback is already past nextFrame.t this loop is skipped and the next pair is
			// tried, so late frames are dropped rather than replayed.
			while (timeSinceStart >= frame.t && timeSinceStart <= nextFrame.t) {

				if (timeSinceStart > nextFrame.t) {
					//We missed the next frame. oh well, we were for the most part spot on.
					continue;
				}


				//This is how much we're between this frame and the next.
				float lerpPercent = (timeSinceStart - frame.t) / frameDuration;



				//Execute the frame
				if (!ghostPlayer) {
					break;
				}

				lerpPlayer (ghostPlayer, frame, nextFrame, lerpPercent);

				//Wait for the next fixed update
				yield return new WaitForFixedUpdate ();
				timeSinceStart = (Time.time - playbackStartTime);

			}
			//If this frame is the last frame before the ghost player died, we need to stop
			//		but because the hook play loop is running concurrently, we need to disable it
			if (rec.stop) {
				ghostPlayer.isPlayerPlaybackActive = false;
				ghostPlayer.hookScriptRed.reset ();
				ghostPlayer.hookScriptBlue.reset ();
				yield break;
			}
				
			i++;
		}
		//We're done with this recording, so set everything to false
		ghostPlayer.hookScriptRed.reset ();
		ghostPlayer.hookScriptBlue.reset ();
		ghostPlayer.isPlayerPlaybackActive = false;

		yield return new WaitForFixedUpdate ();
		yield return new WaitForEndOfFrame ();

		
		//This needs to happen in the end, as it needs to be a separate instance for delays
		if (!rec.loop && (!rec.trigger || rec.trigger.destroyGhostPlayerWhenDone)) {
			
			Destroy (ghostPlayer.gameObject);
		}

			

	}


	

	/// <summary>
	/// Replays hook events in time order on the matching hook script: a zero position resets, a
	/// zero velocity attaches, anything else fires.
	/// </summary>
	public static IEnumerator playHookRecording (Player ghostPlayer, Recording rec)
	{
		//Check if this recording has a trigger, if so, wait for the trigger's delay
		yield return new WaitForFixedUpdate ();
		if (rec.trigger && rec.trigger.delay != 0) {
			yield return new WaitForSeconds (rec.trigger.delay);
		}

		ghostPlayer.isHookPlaybackActive = true;

		//This method is quite similar to the playRecording method, but instead, we call
		//	fire and return on the hook scripts

		List<HookFrame> frames = rec.hookFrames;
		float playbackStartTime = Time.time;
		if (rec.trigger) {
			playbackStartTime -= rec.trigger.startTime;
		}
		ghostPlayer.hookScriptRed.reset ();
		ghostPlayer.hookScriptBlue.reset ();
	
		foreach (HookFrame frame in frames) {

			float timeSinceStart = Time.time - playbackStartTime;
			if (rec.trigger && rec.trigger.endTime != -1 && timeSinceStart > rec.trigger.endTime) {
				break;
			}

			while (timeSinceStart < frame.t) {
				yield return new WaitForFixedUpdate ();
				timeSinceStart = Time.time - playbackStartTime;

				// This only leaves the wait loop; the current frame is still applied before the
				// outer check stops playback.
				if (rec.trigger && rec.trigger.endTime != -1 && timeSinceStart > rec.trigger.endTime) {
					break;
				}
			}

			Hook hook;
			// Hook 1 is blue; every other value drives the red hook.
			if (frame.whichHook == 1) {
				hook = ghostPlayer.hookScriptBlue;
			} else {
				hook = ghostPlayer.hookScriptRed;
			}

			if (frame.x == 0 && frame.y == 0) {
			
				hook.reset ();
			
			} else if (frame.vx == 0 && frame.vy == 0) {
				//This is actually an attachToSticky command
				if (frame.x != 0 || frame.y != 0) {
					hook.attachToSticky (new Vector2 (frame.x, frame.y));
				}
				
			} else {
				hook.fire (new Vector3 (frame.x, frame.y), new Vector3 (frame.vx, frame.vy));
			}
			
				
				
			
		
			if (rec.stop) {
				ghostPlayer.isHookPlaybackActive = false;
				ghostPlayer.hookScriptRed.reset ();
				ghostPlayer.hookScriptBlue.reset ();
				yield break;
			}
		}
		
		ghostPlayer.hookScriptRed.reset ();
		ghostPlayer.hookScriptBlue.reset ();
		
		ghostPlayer.isHookPlaybackActive = false;
	}

	static void lerpPlayer (Player ghostPlayer, PlayerFrame frame, PlayerFrame nextFrame, float lerpPercent)
	{
		
		// (-666, -666) marks a frame where the player was dead; the first such frame leaves a
		// death marker and parks the ghost at that point.
		if (nextFrame.x == -666 && nextFrame.y == -666
			&& (ghostPlayer.transform.position.x != -666 || ghostPlayer.transform.position.y != -666)) {
				
			if (showDeathMarkers) {
				GameObject marker = 	Instantiate (
					Resources.Load ("DeathMarker"), 
					new Vector3 (frame.x, frame.y, 0),
					Quaternion.identity) as GameObject;
				marker.renderer.material.color = 
				new Color (
					ghostPlayer.renderer.material.color.r,	
					ghostPlayer.renderer.material.color.g,
					ghostPlayer.renderer.material.color.b,
					0.5f
					);

			}

			ghostPlayer.hookScriptRed.reset ();
			ghostPlayer.hookScriptBlue.reset ();
			ghostPlayer.transform.position = new Vector3 (-666,
			                                              -666,
			                                              ghostPlayer.transform.position.z);

		} else if ((nextFrame.x == -666 && nextFrame.y == -666) ||
					(frame.x == -666 && frame.y == -666)) {
			ghostPlayer.hookScriptRed.reset ();
			ghostPlayer.hookScriptBlue.reset ();
		} else {
		
		
			//Interpolate
			float lerpedX = frame.x * (1 - lerpPercent) + nextFrame.x * lerpPercent;
			float lerpedY = frame.y * (1 - lerpPercent) + nextFrame.y * lerpPercent;
	
			float lerpedBlueHandleX = frame.blueHandleX * (1 - lerpPercent) + nextFrame.blueHandleX * lerpPercent;
			float lerpedBlueHandleY = frame.blueHandleY * (1 - lerpPercent) + nextFrame.blueHandleY * lerpPercent;
	
			float lerpedRedHandleX = frame.redHandleX * (1 - lerpPercent) + nextFrame.redHandleX * lerpPercent;
			float lerpedRedHandleY = frame.redHandleY * (1 - lerpPercent) + nextFrame.redHandleY * lerpPercent;
	
			float lerpedBlueGunArmX = frame.blueGunArmX * (1 - lerpPercent) + nextFrame.blueGunArmX * lerpPercent;
			float lerpedBlueGunArmY = frame.blueGunArmY * (1 - lerpPercent) + nextFrame.blueGunArmY * lerpPercent;
	
			float lerpedRedGunArmX = frame.redGunArmX * (1 - lerpPercent) + nextFrame.redGunArmX * lerpPercent;
			float lerpedRedGunArmY = frame.redGunArmY * (1 - lerpPercent) + nextFrame.redGunArmY * lerpPercent;
				
				
			ghostPlayer.transform.position = new Vector3 (lerpedX, lerpedY, ghostPlayer.transform.position.z);
		
			ghostPlayer.transform.rotation = Quaternion.Lerp (frame.rotation, nextFrame.rotation, lerpPercent);

		
			ghostPlayer.blueHandle.transform.localPosition = new Vector3 (lerpedBlueHandleX, lerpedBlueHandleY, ghostPlayer.blueHandle.transform.localPosition.z);
			ghostPlayer.redHandle.transform.localPosition = new Vector3 (lerpedRedHandleX, lerpedRedHandleY, ghostPlayer.redHandle.transform.localPosition.z);
		
			ghostPlayer.blueGunArm.transform.localPosition = new Vector3 (lerpedBlueGunArmX, lerpedBlueGunArmY, ghostPlayer.blueGunArm.transform.localPosition.z);
			ghostPlayer.redGunArm.transform.localPosition = new Vector3 (lerpedRedGunArmX, lerpedRedGunArmY, ghostPlayer.redGunArm.transform.localPosition.z);

		}
		
	}
}
