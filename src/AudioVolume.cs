/*
 * On start, copies the saved music and sound-effect volumes into the audio system. Each volume
 * falls back to 0.6 when nothing has been saved.
 */
using UnityEngine;


public class AudioVolume : MonoBehaviour {
	public AudioVolume () {
	}

	void Awake () {
	}

	void Start () {
		// update AudioVolume to equal Prefs values
		MasterAudio.Instance.masterPlaylistVolume = PlayerPrefs.GetFloat("musicVolume", 0.6f);
		// Each playlist controller is told to pick up the master playlist volume that was just
		// changed.
		foreach (PlaylistController pc in PlaylistController.Instances) {
			pc.UpdateMasterVolume();
		}

		foreach (GroupBus b in MasterAudio.Instance.groupBuses) {
			b.volume = PlayerPrefs.GetFloat("soundEffectsVolume", 0.6f);
		}
	}
}
