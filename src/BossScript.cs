using UnityEngine;
using System.Collections;

/// <summary>
/// The boss; boss is set when it wakes. laugh plays the laugh on the boss's AudioSource and ends when
/// it has played.
/// </summary>
public class BossScript : MonoBehaviour {
	public static BossScript boss;

	void Awake() {
		boss = this;
	}

	public IEnumerator laugh() {
		AudioSource laughSound = audio;
		if (!laughSound) {
			yield break;
		}
		laughSound.Play();
		while (laughSound && laughSound.isPlaying) {
			yield return null;
		}
	}
}
