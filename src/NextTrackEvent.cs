/*
 * Reacts to the "Next Track" MasterAudio custom event by changing what the first
 * PlaylistController plays at its next song change. ReceiveEvent records that the trigger was hit
 * and, unless already switched, remembers the current clip. SongChanged then alternates between
 * skipping to the next song and returning to the remembered clip. Receiver registration follows
 * OnEnable and OnDisable, while the SongChanged subscription lasts from Start until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class NextTrackEvent : MonoBehaviour, ICustomEventReceiver {
    private List<string> eventsSubscribedTo = new List<string>() { "Next Track", "Previous Track" };

    private GameObject go;

    bool triggerWasHit = false, hasBeenTriggered = false;
    AudioClip previousClip;

    void Awake() {
		go = gameObject;
	}

	void Start() {
        CheckForIllegalCustomEvents();
        PlaylistController.Instances[0].SongChanged += SongChanged;
	}

    void SongChanged(string newSongName) {
        if (!triggerWasHit) { return; }
        
        // Cleared before the song is changed, so any SongChanged raised by that change returns at
        // the top instead of toggling again.
        triggerWasHit = false;
        if (hasBeenTriggered) {
            PlaylistController.Instances[0].TriggerPlaylistClip(previousClip.name);
            hasBeenTriggered = false;
        }
        else {
            PlaylistController.Instances[0].PlayNextSong();
            hasBeenTriggered = true;
        }

        Debug.Log("Song changed to: " + newSongName);
    }

	void OnEnable() {
		RegisterReceiver();
	}

	void OnDestroy() {
		// Unsubscribes only when a controller still exists, since indexing an empty list would
		// throw.
		if (PlaylistController.Instances.Count > 0) PlaylistController.Instances[0].SongChanged -= SongChanged;
	}

	void OnDisable() {
		UnregisterReceiver();
	}

    public void CheckForIllegalCustomEvents() {
        for (var j = 0; j < eventsSubscribedTo.Count; j++) {
            var anEvent = eventsSubscribedTo[j];

            if (!MasterAudio.CustomEventExists(anEvent)) {
                Debug.LogError("Custom Event, listened to by '" + name + "', could not be found in MasterAudio.");
            }
        }
    }

	public void ReceiveEvent(string customEventName) {
		switch (customEventName)
		{
			case "Next Track":
                triggerWasHit = true;
                
                // While switched, the remembered clip is kept so the next change can return to it.
                if (!hasBeenTriggered) {
                    previousClip = PlaylistController.Instances[0].CurrentPlaylistClip;
                }
				break;

			default:
				break;
		}
	}

	public bool SubscribesToEvent(string customEventName) {
		if (string.IsNullOrEmpty(customEventName)) { return false; }

		return eventsSubscribedTo.Contains(customEventName);
	}

	public void RegisterReceiver() {
		MasterAudio.AddCustomEventReceiver(this, go);
	}

	public void UnregisterReceiver() {
		MasterAudio.RemoveCustomEventReceiver(this);
	}
}
