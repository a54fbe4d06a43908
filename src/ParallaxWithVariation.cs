/*
 * Adds a Parallax to each child, with amount varied by up to plus or minus variation and the child
 * moved along z by the same value. With the defaults, amounts fall between 0.49 and 0.51.
 */
using UnityEngine;

public class ParallaxWithVariation : MonoBehaviour {
	public float amount = 0.5f;
	public float variation = 0.01f;

	// Use this for initialization
	void Awake () {
		int previousSeed = Random.seed;
		// A fixed seed gives the same spread every run, and the old seed is restored afterwards so
		// later Random calls continue from it.
		Random.seed = 42;
		for (int i = 0; i < transform.childCount; i++) {
			GameObject child = transform.GetChild(i).gameObject;
			float ammountVariation = Random.Range(-variation, variation);
			child.AddComponent<Parallax>().amount = amount + ammountVariation;
			child.transform.position = child.transform.position + Vector3.forward * ammountVariation;
		}
		Random.seed = previousSeed;
	}
}
