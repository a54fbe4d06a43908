/*
 * Each physics step moves this object onto the tracked player, defaulting to the first local
 * player when none is set. It holds still while stopTracking is set, the player is not alive, or
 * the player sits at x and y of -666, the coordinates SplatPool spawns splats at.
 */
using UnityEngine;

public class TrackPlayerIfNotDead : MonoBehaviour
{
		public Player playerToTrack;
		public bool stopTracking;

		// Use this for initialization
		void Start ()
		{
	
		}
	
		// Update is called once per frame
		void FixedUpdate ()
		{
			if (playerToTrack == null){
				if (Player.localPlayers != null){
					if (Player.localPlayers.Length >= 1)
						playerToTrack = Player.localPlayers[0];
				}
			}

				if (playerToTrack != null && !stopTracking) {
						if (playerToTrack.transform.position.x == -666 && playerToTrack.transform.position.y == -666) {
							//dead
						}
						else {
							if (playerToTrack.isAlive) {
									transform.position = playerToTrack.transform.position;
							}
						}
				}
		}
}
