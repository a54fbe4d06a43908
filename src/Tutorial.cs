/*
 * In single-player, loads a looping recording for a ghost player. The ghost starts playing a set
 * time after the local player first moves an arm. Update watches both gun arms, then after
 * timeToStartPlayingAfter seconds it shows the ghost and queues the recording once with
 * NPCController.
 */
using UnityEngine;
using System.Collections;

public class Tutorial : MonoBehaviour {

	bool playerHasMovedArms = false;
	/// <summary>
	/// The large start value keeps Time.time minus this negative until the arms move. With a 5 s
	/// delay and a move at 12 s, the ghost starts after 17 s.
	/// </summary>
	float sceneZeroTime = 9999999;
	public Player tutorialGhost;
	public TextAsset playerRecording;
	public TextAsset hookRecording;
	public float timeToStartPlayingAfter;
	bool hasSetColor = false;
	
	Recording recording;
	
	void Start () {
		if(GameController.instance.isSinglePlayer){
			recording = NPCController.readNPCRecording(playerRecording, hookRecording);
			recording.loop = true;
			StartCoroutine(setPlayerColor(tutorialGhost, recording.playerColor));
		}
	}
	
	/// <summary>
	/// Colour is applied one fixed step later. The full-alpha colour from Start is later replaced
	/// by the 0.3-alpha one from Update.
	/// </summary>
	IEnumerator setPlayerColor(Player player, Color c){
		yield return new WaitForFixedUpdate();
		player.setColor(c);
	}
	
	// Update is called once per frame
	void Update () {
		if(GameController.instance.isSinglePlayer){
			if(Player.localPlayers != null){
				if(Time.time - sceneZeroTime > timeToStartPlayingAfter){
					tutorialGhost.gameObject.SetActive(true);
					NPCController npcController = GameObject.Find("NPCController").GetComponent<NPCController>();
					if(!hasSetColor){
						// Ghost colour is the recording's colour at alpha 0.3, set only once, when the
						// looping recording is queued.
						StartCoroutine(setPlayerColor(tutorialGhost, new Color(recording.playerColor.r, recording.playerColor.g, recording.playerColor.b, .3f)));
						hasSetColor = true;
						npcController.enqueueRecording(tutorialGhost, recording);
					}
				}
			}
			if(!playerHasMovedArms && Player.localPlayers != null){
				float blueAmount = Vector3.Magnitude(Player.localPlayers[0].blueGunArm.transform.localPosition);
			 	float redAmount = Vector3.Magnitude(Player.localPlayers[0].redGunArm.transform.localPosition);
				// A local position magnitude above 0.85 on either arm counts as a move and fixes
				// the start time.
				if(blueAmount > .85f || redAmount > .85f){
					playerHasMovedArms = true;
					sceneZeroTime = Time.time;
				}
			}
		}
	}
}
