// Replacement for the Master Audio plug-in: the MasterAudio hub (custom events, receivers, buses, playlists, sound groups).
using System.Collections.Generic;
using UnityEngine;

/// <summary>A volume shared by the sound groups whose busName is this bus's name.</summary>
[System.Serializable]
public class GroupBus {
	public string name = "";
	public float volume = 1f;
}

/// <summary>A named list of music clips, played by a PlaylistController.</summary>
[System.Serializable]
public class Playlist {
	public string playlistName = "";
	public List<AudioClip> clips = new List<AudioClip>();
}

/// <summary>A named event and the sound groups (MasterAudio child names) it plays.</summary>
[System.Serializable]
public class CustomEvent {
	public string eventName = "";
	public List<string> soundGroups = new List<string>();
}

public class MasterAudio : MonoBehaviour {
	class Receiver {
		public ICustomEventReceiver receiver;
		public GameObject owner;
	}

	// Static so that receivers registered before (or between) MasterAudio objects still get events.
	static readonly List<Receiver> receivers = new List<Receiver>();

	public static MasterAudio Instance { get; private set; }

	public float masterPlaylistVolume = 1f;
	public List<GroupBus> groupBuses = new List<GroupBus>();
	public List<Playlist> musicPlaylists = new List<Playlist>();
	public List<CustomEvent> customEvents = new List<CustomEvent>();
	public bool persistBetweenScenes;

	void Awake() {
		if (persistBetweenScenes && Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		if (persistBetweenScenes) DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if ((object)Instance == this) Instance = null;
	}

	/// <summary>Tells every subscribed receiver about the event and plays the event's sound groups.</summary>
	public static void FireCustomEvent(string customEventName) {
		foreach (Receiver r in receivers.ToArray()) {
			if (!receivers.Contains(r)) continue;
			if ((object)r.owner != null && r.owner == null) {
				receivers.Remove(r);
				continue;
			}
			if (r.receiver.SubscribesToEvent(customEventName)) r.receiver.ReceiveEvent(customEventName);
		}
		MasterAudio ma = Instance;
		if (ma == null) return;
		CustomEvent ev = ma.FindEvent(customEventName);
		if (ev == null || ev.soundGroups == null) return;
		foreach (string groupName in ev.soundGroups.ToArray()) ma.PlaySoundGroup(groupName);
	}

	public static void AddCustomEventReceiver(ICustomEventReceiver receiver, GameObject receiverObject) {
		if (receiver == null) return;
		foreach (Receiver r in receivers) {
			if (r.receiver == receiver) {
				r.owner = receiverObject;
				return;
			}
		}
		receivers.Add(new Receiver { receiver = receiver, owner = receiverObject });
	}

	public static void RemoveCustomEventReceiver(ICustomEventReceiver receiver) {
		receivers.RemoveAll(r => r.receiver == receiver);
	}

	public static bool CustomEventExists(string customEventName) {
		return Instance != null && Instance.FindEvent(customEventName) != null;
	}

	CustomEvent FindEvent(string customEventName) {
		if (customEvents == null) return null;
		foreach (CustomEvent ev in customEvents)
			if (ev != null && ev.eventName == customEventName) return ev;
		return null;
	}

	internal Playlist FindPlaylist(string playlistName) {
		if (musicPlaylists == null) return null;
		foreach (Playlist p in musicPlaylists)
			if (p != null && p.playlistName == playlistName) return p;
		return null;
	}

	internal float BusVolume(string busName) {
		if (string.IsNullOrEmpty(busName) || groupBuses == null) return 1f;
		foreach (GroupBus bus in groupBuses)
			if (bus != null && bus.name == busName) return bus.volume;
		return 1f;
	}

	void PlaySoundGroup(string groupName) {
		foreach (Transform child in transform) {
			if (child.name != groupName) continue;
			MasterAudioGroup group = child.GetComponent<MasterAudioGroup>();
			if (group != null) {
				group.PlayVariation();
				return;
			}
		}
	}
}
