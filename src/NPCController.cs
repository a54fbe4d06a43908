using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;
using System;
using System.Globalization;

public class NPCController : MonoBehaviour {
	private Dictionary<NPCTrigger, Recording> recordings = new Dictionary<NPCTrigger, Recording> ();
	public Dictionary<Player, Queue<Recording>> ghostPlayerRecordingQueue = new Dictionary<Player, Queue<Recording>>();

	void Awake(){ // initializes recordings based on all the playback triggers in the scene
		NPCTrigger[] NPCTriggers = FindObjectsOfType (typeof(NPCTrigger)) as NPCTrigger[];
		Dictionary<TextAsset, Recording> recordingCache = new Dictionary<TextAsset,Recording>();
		foreach (NPCTrigger NPCTrigger in NPCTriggers) {
			if(NPCTrigger.ghostPlayer != null && !ghostPlayerRecordingQueue.ContainsKey(NPCTrigger.ghostPlayer)){ //initialize ghost player queue
				ghostPlayerRecordingQueue[NPCTrigger.ghostPlayer] = new Queue<Recording>();
			}
			NPCTrigger.controller = this;
			Recording rec;
			// Recordings are cached by their player TextAsset, so triggers sharing a file share
			// one Recording object; loop, trigger and playedOnce are then shared, and the last
			// trigger wins.
			if(!recordingCache.ContainsKey(NPCTrigger.player)) {
				rec = readNPCRecording(NPCTrigger.player, NPCTrigger.hooks);
				// Color only from the first trigger that reads a file; later ghosts reusing the
				// same file keep their color.
				StartCoroutine(setPlayerColor(NPCTrigger.ghostPlayer, rec.playerColor));
				recordingCache[NPCTrigger.player] = rec;
			} else {
				rec = recordingCache[NPCTrigger.player];
			}

			rec.trigger = NPCTrigger;
			rec.loop = NPCTrigger.loop;

			recordings.Add (NPCTrigger, rec);
		}
	}

	//reads the playback data and parses it into a recording
	public static Recording readNPCRecording(TextAsset playerData, TextAsset hookData){
		Recording rec = new Recording();

		string[] lines = playerData.text.Split('\n');
		int lineNum = 0;
		foreach(string line in lines){
			if(line == string.Empty) continue;
			// The first non-empty line holds the r,g,b color; every line after it is one player
			// frame.
			if(lineNum == 0) {
				string[] colors = line.Split (',');
				rec.playerColor = new Color(float.Parse (colors [0], CultureInfo.InvariantCulture), float.Parse(colors [1], CultureInfo.InvariantCulture), float.Parse (colors [2], CultureInfo.InvariantCulture));
			}else{
				PlayerFrame pf = new PlayerFrame (line);
				rec.playerFrames.Add (pf);
			}
			lineNum++;
		}
		
		lines = hookData.text.Split('\n');
		
		foreach(string line in lines){
			if(line == string.Empty) continue;
			HookFrame hf = new HookFrame(line);
			rec.hookFrames.Add (hf);
		}
		
		return rec;
	}

	IEnumerator setPlayerColor(Player ghostPlayer, Color color){
		if(ghostPlayer == null) yield break;
		// Waits one physics step before coloring the ghost.
		yield return new WaitForFixedUpdate(); // Ghost Players are set inactive, so they color will not be set at their Awake() call.
		ghostPlayer.setColor(new Color (color.r, color.g, color.b, 0.6f));	
		yield break;
	}

	//dequeues a new recording off the playback queue when the ghost player is not playing any recordings
	void FixedUpdate(){
		foreach(Player ghostPlayer in ghostPlayerRecordingQueue.Keys){
			// New recordings start only once both the movement and hook playback of this ghost
			// have ended.
			if(!ghostPlayer.isHookPlaybackActive && !ghostPlayer.isPlayerPlaybackActive){
				if(!ghostPlayerRecordingQueue.ContainsKey(ghostPlayer) || ghostPlayerRecordingQueue[ghostPlayer].Count == 0) continue;
				Recording nextRec = ghostPlayerRecordingQueue[ghostPlayer].Peek();

				//run through the queue of recordings and dequeue the the ones already run unless the recording is to be looped and the
				//only thing in your queue is the finished recording
				if(nextRec.playedOnce){
					// A finished looping recording is kept and replayed only while nothing else is
					// waiting behind it.
					if(!nextRec.loop || ghostPlayerRecordingQueue[ghostPlayer].Count > 1){
						ghostPlayerRecordingQueue[ghostPlayer].Dequeue();
						if(ghostPlayerRecordingQueue[ghostPlayer].Count == 0) continue;
						nextRec = ghostPlayerRecordingQueue[ghostPlayer].Peek();
					}
				}
				
				nextRec.playedOnce = true;
				StartCoroutine(GhostController.playRecording(ghostPlayer, nextRec));
				StartCoroutine(GhostController.playHookRecording(ghostPlayer, nextRec));
			}
		}
	}

	//enqueue a new recording if the player has not been enqueued already on triggerEnter and the recording has not been played already
	public void onTriggerEnter(NPCTrigger trigger){
		Recording newRec = recordings[trigger];

		// A trigger starts its recording once per reset; entering it again does nothing.
		if(newRec.playedOnce) {return;}

		// A trigger without a ghost player has no queue to add to.
		if(trigger.ghostPlayer != null && !ghostPlayerRecordingQueue[trigger.ghostPlayer].Contains(newRec)){
			ghostPlayerRecordingQueue[trigger.ghostPlayer].Enqueue(newRec);
		}

		return;
	}

	public void onTriggerExit(NPCTrigger trigger){

	}

	//can be used from certain behaviors for an NPC to enqueue his own instance of a recording to make his behavior more dynamic
	public void enqueueRecording(Player ghostPlayer, Recording rec){
		if(!ghostPlayerRecordingQueue.ContainsKey(ghostPlayer)){
			ghostPlayerRecordingQueue[ghostPlayer] = new Queue<Recording>();
		}
		ghostPlayerRecordingQueue[ghostPlayer].Enqueue(rec);
	}
	
	public void reset(){
		foreach (Recording rec in recordings.Values){
			rec.playedOnce = false;
		}
		foreach(Queue<Recording> queue in ghostPlayerRecordingQueue.Values){
			queue.Clear();
		}
		RaycastHit hit;
		// Casts from 100 units in front of the first local player back toward them, to find the
		// playback trigger they stand in and requeue its recording.
		if (Physics.Raycast (Player.localPlayers [0].transform.position + Vector3.forward * 100, -Vector3.forward, out hit, 100f, 1 << LayerMask.NameToLayer ("PlaybackTrigger"))) {
			NPCTrigger trigger = hit.collider.gameObject.GetComponent<NPCTrigger>();
			Recording rec = recordings[trigger];
			if (trigger.ghostPlayer == null) return;
			ghostPlayerRecordingQueue[trigger.ghostPlayer].Enqueue (rec);
			// Moves the ghost to the first recorded frame, where its playback starts.
			trigger.ghostPlayer.transform.position = new Vector3 (rec.playerFrames[0].x, rec.playerFrames[0].y, trigger.ghostPlayer.transform.position.z);
		}
	}
}
