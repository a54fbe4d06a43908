/*
 * Each physics step, moves this object to the player's x and y, keeping its own z, unless the
 * player's x is -666.
 */
using UnityEngine;

public class BlobQuad : MonoBehaviour {
    public Player player;
	void FixedUpdate () {
        if (player) {
            if (player.transform.position.x != -666) {
                this.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, this.transform.position.z);
            }
        }
	}
}
