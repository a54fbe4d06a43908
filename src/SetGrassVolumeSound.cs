/*
 * Sets the grass sound group's volume from this rigidbody's speed on entering a trigger: speed 15
 * gives 0.5, speed 30 gives 1.
 */
using UnityEngine;

public class SetGrassVolumeSound : MonoBehaviour {
	private MasterAudioGroup soundGroup;

	// Use this for initialization
	void Start () {
		soundGroup = GameObject.Find("GrassCrunch2").GetComponent<MasterAudioGroup>();
	}
	
	void OnTriggerEnter(Collider collider) {
		if (soundGroup) {
			soundGroup.groupMasterVolume = rigidbody.velocity.magnitude / 30f;
		}
	}
}
