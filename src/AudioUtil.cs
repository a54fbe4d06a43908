/*
 * Gives playback position as a percentage of clip length; 3s of 12s gives 25.
 */
using UnityEngine;
public static class AudioUtil {
	public static float GetAudioPlayedPercentage(AudioSource source) {
		float playedPercentage = source.time / source.clip.length * 100f;
		return playedPercentage;
	}
}
