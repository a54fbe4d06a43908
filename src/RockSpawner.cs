/*
 * Keeps one rock in play on the server or in local-only games. Update spawns a rock whenever none
 * exists, and when the game starts it destroys the current rock and spawns a fresh one. Spawning
 * runs through spawnRock, called directly offline or as an RPC to all peers with a view ID
 * allocated here, so every copy shares one network identity.
 */
using UnityEngine;

public class RockSpawner : MonoBehaviour {

	public float spawnTime;

	GameObject newRock;
	Rock newRockScript;

	bool shouldSpawn = false;

	public bool isBasketballMatch;
	bool gameStarted = false;

	public bool shouldFreeFallSpawn;

	// Use this for initialization
	void Start () {
		if(isBasketballMatch) {
			GameController.instance.lastTouchRockGame = true; // the host of the game that uses lastTouchRockGame, changes this variable as the game progresses
		} else {
			GameController.instance.lastTouchRockGame = false;
		}
	}

	void Update() {

		if(Network.isServer || (GameController.instance && GameController.instance.isLocalOnly)) {
			if(!gameStarted && GameController.instance.gameStarted) {
				if(newRock) {
					Network.Destroy(newRock);
				}
				shouldSpawn = true;
				gameStarted = true;
			}

			if(shouldSpawn) {
				shouldSpawn = false;
				
				NetworkViewID newRockID = Network.AllocateViewID();

				if(GameController.instance && GameController.instance.isLocalOnly) {
					spawnRock(newRockID);
				} else {
					networkView.RPC("spawnRock", RPCMode.All, newRockID);
				}
			}

			// detect if the rock is gone
			if(!newRock) {
				// Loss is seen here a frame late, so the respawn runs on the next Update.
				shouldSpawn = true;
			}
		}

	}

	[RPC]
	void spawnRock(NetworkViewID newRockID) {
		newRock = Object.Instantiate(Resources.Load("Rock")) as GameObject;
		if(shouldFreeFallSpawn) {
			newRock.GetComponent<Rock>().canBeAffectedByGravity = true;
		}
		newRock.transform.position = transform.position;
		newRock.networkView.viewID = newRockID;
	}
}
