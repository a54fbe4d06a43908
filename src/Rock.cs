/*
 * Models a rock that player hooks attach to and pull. Hooks register through addAPullingBody; each
 * physics step colours up to four indicator balls by distinct players, applies gravity toward a
 * BlackHole object or downward, expires the damage and kill credit lists, and returns hooks whose
 * player has come close. Only the server or a local-only game applies the pull force, despawns an
 * idle rock and handles goal scoring. The lists whoPulledMe and noDamageZeroTime, and whoGetsKills
 * and noKillZeroTime, must stay index-aligned.
 */
using UnityEngine;
using System.Collections.Generic;

public class Rock : MonoBehaviour {

	/// <summary>
	/// Attached hooks, newest last; colouring and goal scoring read it from the end.
	/// </summary>
	public List<Hook> whosPullingMe = new List<Hook>();
	public List<Player> whoPulledMe = new List<Player>();
	public List<float> noDamageZeroTime = new List<float>();
	/// <summary>
	/// Goal scoring falls back to these players when no attached hook belongs to the scoring team.
	/// </summary>
	public List<Player> whoGetsKills = new List<Player>();
	public List<float> noKillZeroTime = new List<float>();
	/// <summary>
	/// Set by addAPullingBody and refreshed in attachedToMeActions; its time also drives the 15
	/// second despawn.
	/// </summary>
	public Player lastPlayerToTouchRock;
	public float lastPlayerToTouchRockZeroTime;
	private float dissapearRockAfterThisAmountOfSeconds = 15;
	public float damageTime = 4;
	public float killTime = 4;
	public float pullSpeed = 15200;
	public bool viewIDSet;
	private bool hitScore;
	public bool isBasketball;
	
	public List<GameObject> coloredBalls = new List<GameObject>();

	public bool isDeadly = true;
	private List<Player> playerBeenUsed = new List<Player>();

	public GameObject blackHole;

	public bool canBeAffectedByGravity;
	public SphereCollider theCollider;
	
	void Start(){
		blackHole = GameObject.Find("BlackHole");
		
		if (GameController.instance.gameType == GameType.Basketball) {
		}

		lastPlayerToTouchRockZeroTime = Time.time;
	}

	void FixedUpdate () {
		// Rebuilt each step so each player colours at most one ball.
		playerBeenUsed.Clear();
		int index = 0;
		// Hooks are walked newest first, so the latest puller takes ball 0; e.g. two hooks from
		// one player and one from another colour balls 0 and 1 and leave the rest gray. At most
		// four balls are coloured.
		for (int i = whosPullingMe.Count-1; i >= 0; --i) {
			if (index > 3) { break; }
			bool alreadyBeenUsed = false;
			for (int j = 0; j < playerBeenUsed.Count; j++) {
				if (whosPullingMe[i].playerScript == playerBeenUsed[j]) {
					alreadyBeenUsed = true;
				}
			}
			if (alreadyBeenUsed == false) {
				if (index < coloredBalls.Count) {
					if (coloredBalls[index]) {
						coloredBalls[index].renderer.material.color = whosPullingMe[i].player.renderer.material.color;
						
					}
					playerBeenUsed.Add(whosPullingMe[i].playerScript);
					index++;
				}
			}
		}
		
		// Recent pullers who no longer hold a hook fill the balls left over, again skipping
		// players already shown.
		for (int i = whoPulledMe.Count-1; i >= 0; --i) {
			if (index > 3) { break; }
			bool alreadyBeenUsed = false;
			for (int j = 0; j < playerBeenUsed.Count; j++) {
				if (whoPulledMe[i] == playerBeenUsed[j]) {
					alreadyBeenUsed = true;
				}
			}
			
			if (alreadyBeenUsed == false) {
				if (index < coloredBalls.Count) {
					if (coloredBalls[index]) {
						coloredBalls[index].renderer.material.color = whoPulledMe[i].renderer.material.color;
						
					}
					playerBeenUsed.Add(whoPulledMe[i]);
					index++;
				}
			}
		}
		
		
		// index equals i throughout this loop, so each remaining ball turns gray.
		if (index < coloredBalls.Count) {
			for (int i = index; i < coloredBalls.Count; i++) {
				if (coloredBalls[index]) {
					coloredBalls[index].renderer.material.color = Color.gray;
					
				}
				index++;
			}
		}



		if (canBeAffectedByGravity) {
			if (blackHole) {
				// Force is 9.8 × 200 × fixedDeltaTime, e.g. 39.2 per step at a 0.02 s step.
				rigidbody.AddForce( Vector3.Normalize(blackHole.transform.position-this.transform.position)*9.8f*200*Time.fixedDeltaTime);
			}else{
				rigidbody.AddForce( Vector3.down*9.8f*200*Time.fixedDeltaTime);
			}
		}

		// Drops damage credit older than damageTime seconds, removing the time at the same index
		// to keep both lists aligned.
		for (int i = 0; i < whoPulledMe.Count; ++i) {
			if (Time.time - noDamageZeroTime[i] > damageTime) {
				whoPulledMe.RemoveAt(i);
				noDamageZeroTime.RemoveAt(i);
			}
		}

		for (int i = 0; i < whoGetsKills.Count; ++i) {
			if (Time.time - noKillZeroTime[i] > killTime) {
				whoGetsKills.RemoveAt(i);
				noKillZeroTime.RemoveAt(i);
			}
		}

		for (int i = whosPullingMe.Count - 1; i >= 0; i--) {

			// A hook whose player is within 2 units is returned only by the peer owning that
			// player: directly in local-only games, by RPC to all otherwise.
			if (Vector3.Distance(whosPullingMe[i].player.transform.position, this.transform.position) < 2.0) {
				if (whosPullingMe[i].playerScript.networkPlayer == Network.player) {
					if (GameController.instance && GameController.instance.isLocalOnly) {
						whosPullingMe[i].returnHook();
					} else {
						whosPullingMe[i].networkView.RPC("returnHook", RPCMode.All);
					}
				}
			}
		}

		// In last-touch games, the touch credit lapses after killTime seconds without a refresh.
		if (GameController.instance && GameController.instance.lastTouchRockGame && Time.time - lastPlayerToTouchRockZeroTime > killTime) {
			lastPlayerToTouchRock =null;
		}

		attachedToMeActions();

		// Network.Destroy removes the rock for all peers; it goes only after 15 idle seconds with
		// no hook attached.
		if (Network.isServer || (GameController.instance && GameController.instance.isLocalOnly)) {
			if (Time.time - lastPlayerToTouchRockZeroTime > dissapearRockAfterThisAmountOfSeconds) {
				if (whosPullingMe.Count == 0) {
					if (GameController.instance.isLocalOnly) {
						Destroy(this.gameObject);
					} else {
						Network.Destroy(this.gameObject);
					}
				}
			}
		}
		
	}

	/// <summary>
	/// Any attached hook turns gravity on and pulls the rock along the sum of unit vectors toward
	/// each pulling player. Example: one puller gives 15200 × 0.02 = 304 per step; two pulling from
	/// opposite sides cancel to zero. In last-touch games the timer stays fresh only while the
	/// newest hook's player holds the credit.
	/// </summary>
	private void attachedToMeActions() {
		if (Network.isServer || (GameController.instance && GameController.instance.isLocalOnly)) {
			if (whosPullingMe.Count > 0) {
				canBeAffectedByGravity = true;
				if (GameController.instance.lastTouchRockGame) {
					if (lastPlayerToTouchRock == whosPullingMe[whosPullingMe.Count-1].playerScript) {
						lastPlayerToTouchRockZeroTime = Time.time;
					}
				} else {
					lastPlayerToTouchRockZeroTime = Time.time;
				}

				Vector3 pullVelocity = Vector3.zero;
				for (int i = 0; i < whosPullingMe.Count; i++) {
					pullVelocity += Vector3.Normalize(whosPullingMe[i].player.transform.position - this.transform.position);
				}
				if (whosPullingMe.Count > 1) {
					rigidbody.AddForce(pullVelocity * pullSpeed * Time.fixedDeltaTime);
				} else if (whosPullingMe.Count == 1) {
					rigidbody.AddForce(pullVelocity * pullSpeed * Time.fixedDeltaTime);
				}
			}
		}
	}

	/// <summary>
	/// RPC that adds a hook once and gives its player the touch credit with a fresh timer; a repeat
	/// call for the same hook changes nothing.
	/// </summary>
	[RPC]
	public void addAPullingBody(Player player, Hook whichHook) {
		bool alreadyAddedToList = false;
		for (int i = 0; i < whosPullingMe.Count; i++) {
			if (whosPullingMe[i] == whichHook) {
				alreadyAddedToList = true;
			}
		}

		if (alreadyAddedToList == false) {
			whosPullingMe.Add(whichHook);
			lastPlayerToTouchRock = player;
			lastPlayerToTouchRockZeroTime = Time.time;
		}
	}

	[RPC]
	void setNetworkID(NetworkViewID tempID) {
		networkView.viewID = tempID;
		viewIDSet = true;
	}

	/// <summary>
	/// Touching a NeautralPlatform-tagged collider destroys the rock locally with Destroy, in any
	/// network mode.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		if (collision.collider.tag == "NeautralPlatform") {
			Debug.Log("destroy rock");
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Turns collisions between theCollider and each sub-blob of a departing player back on, unless
	/// that player still has a hook on the rock.
	/// </summary>
	void OnTriggerExit(Collider collider) {
		if (Network.isServer || (GameController.instance && GameController.instance.isLocalOnly)) {
			if (collider.tag == "Player") {
				Player player = collider.GetComponent<Player>();

				if (player == null) {
					return;
				}

				for (int i = 0; i < whosPullingMe.Count; i++) {
					if (whosPullingMe[i].playerScript == player) {
						// don't uncollide because this player is pulling it
						return;
					}
				}

				for (int i = 0; i < player.subBlobs.Length; i++) {
					Physics.IgnoreCollision(theCollider, player.subBlobs[i].collider, false);
				}
				Debug.Log("unignoreing colisingions");
			}
		}
	}

	/// <summary>
	/// Goal2 scores for team 1 and Goal1 for team 0. One player gets the point: the newest attached
	/// hook of that team, else the newest kill-credit player, else the first player of that team in
	/// GameController's list. All hooks are then returned and the rock destroyed.
	/// </summary>
	void OnTriggerEnter(Collider collider) {
		if (Network.isServer || (GameController.instance && GameController.instance.isLocalOnly)) {
			// Nothing in this class clears this flag again.
			if (collider.tag == "Projectile") {
				canBeAffectedByGravity = true;
			}
			
			if (collider.tag == "Score") {
				if (collider.name == "Goal2") {
					bool found = false;
					for (int i = whosPullingMe.Count - 1; i >= 0; i--) {
						if (whosPullingMe[i].playerScript.team == 1) {
							if (GameController.instance && GameController.instance.isLocalOnly) {
								whosPullingMe[i].playerScript.playerScoreBasketball();
							} else {
								whosPullingMe[i].playerScript.networkView.RPC("playerScoreBasketball", RPCMode.All);
							}
							found = true;
							break;
						}
					}

					if (found == false) {
						for (int i = whoGetsKills.Count - 1; i >= 0; i--) {
							if (whoGetsKills[i].team == 1) {
								if (GameController.instance && GameController.instance.isLocalOnly) {
									whoGetsKills[i].playerScoreBasketball();
								} else {
									whoGetsKills[i].networkView.RPC("playerScoreBasketball", RPCMode.All);
								}
								found = true;
								break;
							}
						}

						if (found == false) {
							foreach (Player p in GameController.instance.players) {
								if (p.team == 1) {
									if (GameController.instance && GameController.instance.isLocalOnly) {
										p.playerScoreBasketball();
									} else {
										p.networkView.RPC("playerScoreBasketball", RPCMode.All);
									}
									break;
								}
							}
						}
					}

					for (int i = this.whosPullingMe.Count - 1; i >= 0; i--) {
						if (GameController.instance && GameController.instance.isLocalOnly) {
							whosPullingMe[i].returnHook();
						} else {
							whosPullingMe[i].networkView.RPC("returnHook", RPCMode.All);
						}
					}

					if (GameController.instance.isLocalOnly) {
						Destroy(this.gameObject);
					} else {
						Network.Destroy(this.gameObject);
					}
				}
				if (collider.name == "Goal1") {
					bool found = false;
					for (int i = whosPullingMe.Count - 1; i >= 0; i--) {
						if (whosPullingMe[i].playerScript.team == 0) {
							if (GameController.instance && GameController.instance.isLocalOnly) {
								whosPullingMe[i].playerScript.playerScoreBasketball();
							} else {
								whosPullingMe[i].playerScript.networkView.RPC("playerScoreBasketball", RPCMode.All);
							}
							found = true;
							break;
						}
					}

					if (found == false) {
						for (int i = whoGetsKills.Count - 1; i >= 0; i--) {
							if (whoGetsKills[i].team == 0) {
								if (GameController.instance && GameController.instance.isLocalOnly) {
									whoGetsKills[i].playerScoreBasketball();
								} else {
									whoGetsKills[i].networkView.RPC("playerScoreBasketball", RPCMode.All);
								}
								found = true;
								break;
							}
						}

						if (found == false) {
							foreach (Player p in GameController.instance.players) {
								if (p.team == 0) {
									if (GameController.instance && GameController.instance.isLocalOnly) {
										p.playerScoreBasketball();
									} else {
										p.networkView.RPC("playerScoreBasketball", RPCMode.All);
									}
									break;
								}
							}
						}
					}

					for (int i = this.whosPullingMe.Count - 1; i >= 0; i--) {
						if (GameController.instance && GameController.instance.isLocalOnly) {
							whosPullingMe[i].returnHook();
						} else {
							whosPullingMe[i].networkView.RPC("returnHook", RPCMode.All);
						}
					}

					if (GameController.instance.isLocalOnly) {
						Destroy(this.gameObject);
					} else {
						Network.Destroy(this.gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// RPC that enables the first two Collider components; the object must have at least two or
	/// this throws.
	/// </summary>
	[RPC]
	public void enableColliders() {
		Collider[] someColliders = GetComponents<Collider>();
		someColliders[0].enabled = true;
		someColliders[1].enabled = true;
	}

	/// <summary>
	/// Returns every attached hook whatever destroyed the rock, so none stays attached to a missing
	/// object.
	/// </summary>
	void OnDestroy() {
		for (int i = this.whosPullingMe.Count - 1; i >= 0; i--) {
			if (GameController.instance && GameController.instance.isLocalOnly) {
				whosPullingMe[i].returnHook();
			} else {
				whosPullingMe[i].networkView.RPC("returnHook", RPCMode.All);
			}
		}
	}
}
