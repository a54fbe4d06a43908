// Replacement for the Master Audio plug-in: a music player that plays MasterAudio's playlists on its own AudioSource.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaylistController : MonoBehaviour {
	public static List<PlaylistController> Instances = new List<PlaylistController>();

	public float playlistVolume = 1f;
	public string startPlaylistName = "";
	public bool persistBetweenScenes;

	public event Action<string> SongChanged;

	AudioSource source;
	Playlist playlist;
	int clipIndex = -1;
	AudioClip currentClip;

	public AudioClip CurrentPlaylistClip { get { return currentClip; } }

	void Awake() {
		Instances.Add(this);
		Source();
		if (persistBetweenScenes) DontDestroyOnLoad(gameObject);
	}

	AudioSource Source() {
		if (source == null) {
			source = GetComponent<AudioSource>();
			if (source == null) source = gameObject.AddComponent<AudioSource>();
			source.loop = false;
		}
		return source;
	}

	void Start() {
		if (playlist == null && !string.IsNullOrEmpty(startPlaylistName)) ChangePlaylist(startPlaylistName, true);
	}

	void OnDestroy() {
		Instances.Remove(this);
	}

	void Update() {
		if (source == null || source.clip == null || currentClip == null) return;
		if (!source.isPlaying && source.clip.length > 0f && source.time >= source.clip.length) PlayNextSong();
	}

	/// <summary>Switches to MasterAudio's playlist of that name; plays its first clip now, or after the current song.</summary>
	public void ChangePlaylist(string playlistName, bool playFirstClip) {
		MasterAudio ma = MasterAudio.Instance;
		Playlist found = ma != null ? ma.FindPlaylist(playlistName) : null;
		if (found == null) {
			Debug.LogError("PlaylistController: no playlist named '" + playlistName + "' in MasterAudio.");
			return;
		}
		playlist = found;
		clipIndex = -1;
		if (playFirstClip) PlayNextSong();
	}

	/// <summary>Plays the next clip of the current playlist, wrapping to the first.</summary>
	public void PlayNextSong() {
		if (playlist == null || playlist.clips == null || playlist.clips.Count == 0) return;
		PlayClip((clipIndex + 1) % playlist.clips.Count);
	}

	/// <summary>Plays the current playlist's clip of that name.</summary>
	public void TriggerPlaylistClip(string clipName) {
		if (playlist != null && playlist.clips != null) {
			for (int i = 0; i < playlist.clips.Count; i++) {
				if (playlist.clips[i] != null && playlist.clips[i].name == clipName) {
					PlayClip(i);
					return;
				}
			}
		}
		Debug.LogError("PlaylistController: no clip named '" + clipName + "' in the current playlist.");
	}

	/// <summary>Sets the source's volume from MasterAudio's masterPlaylistVolume.</summary>
	public void UpdateMasterVolume() {
		Source().volume = Volume();
	}

	float Volume() {
		MasterAudio ma = MasterAudio.Instance;
		return (ma != null ? ma.masterPlaylistVolume : 1f) * playlistVolume;
	}

	// All state is set before SongChanged fires, since a handler may switch songs again.
	void PlayClip(int index) {
		clipIndex = index;
		currentClip = playlist.clips[index];
		Source().clip = currentClip;
		source.volume = Volume();
		source.Play();
		if (SongChanged != null && currentClip != null) SongChanged(currentClip.name);
	}
}
