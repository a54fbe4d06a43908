// Replacement for the Master Audio plug-in: a sound group, whose AudioSources (variations) play at group volume × bus volume.
using UnityEngine;

public class MasterAudioGroup : MonoBehaviour {
	public float groupMasterVolume = 1f;
	public string busName = "";

	int nextVariation;

	void Update() {
		ApplyVolume();
	}

	float Volume() {
		MasterAudio ma = transform.parent != null ? transform.parent.GetComponent<MasterAudio>() : null;
		if (ma == null) ma = MasterAudio.Instance;
		return groupMasterVolume * (ma != null ? ma.BusVolume(busName) : 1f);
	}

	void ApplyVolume() {
		float volume = Volume();
		foreach (AudioSource source in GetComponentsInChildren<AudioSource>()) source.volume = volume;
	}

	/// <summary>Plays the next variation in turn (the AudioSources on this object and its children).</summary>
	internal void PlayVariation() {
		AudioSource[] variations = GetComponentsInChildren<AudioSource>();
		if (variations.Length == 0) return;
		AudioSource source = variations[nextVariation % variations.Length];
		nextVariation = (nextVariation + 1) % variations.Length;
		source.volume = Volume();
		source.Play();
	}
}
