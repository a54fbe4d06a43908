using UnityEngine;

/// <summary>
/// A checkpoint (tag "Checkpoint"): a player who touched it respawns at spawnPosition.
/// </summary>
public class Checkpoint : MonoBehaviour {
	public GameObject spawnPosition;
}
