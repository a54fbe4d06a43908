using UnityEngine;
/// <summary>
/// NPCTrigger starts an NPC at the beginning of it's behavior cycle.
/// </summary>
public class NPCTrigger : MonoBehaviour {
	public Player ghostPlayer; //ghostPlayer to move

	public TextAsset player; //player playback data
	public TextAsset hooks; //hooks playback data
	public bool loop; //repeat playback when done.
	public bool destroyGhostPlayerWhenDone;
	public bool physicsGhostWhenDone;
	public float delay;
	public float startTime;
	public float endTime =  -1;
	[HideInInspector]
	public NPCController controller;

	void Start() {
		// Outside single-player, the ghost and its trigger are turned off.
		if (GameController.instance && !GameController.instance.isSinglePlayer && ghostPlayer) {
				ghostPlayer.gameObject.SetActive(false);
				gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter(Collider collider) {
		// Only colliders tagged Player are forwarded, and only once the controller has set itself
		// here in Awake.
		if(controller && collider.tag == "Player"){
			controller.onTriggerEnter (this);
		}
	}

	void OnTriggerExit(Collider collider) {
		if(controller && collider.tag == "Player"){
			controller.onTriggerExit(this);
		}
	}
}
