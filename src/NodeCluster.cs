/*
 * Groups sticky nodes. Awake gives each node its cluster, and wakeUp wakes the triggering node at
 * once and the others after random delays of 0 to 0.3 seconds.
 */
using UnityEngine;

public class NodeCluster : MonoBehaviour {


	public StickyCirclePassthrough[] nodes;

	// Use this for initialization
	void Awake () {
		for (int i = 0; i < nodes.Length; i++) {
			nodes[i].cluster = this;
		}
	}

	public void wakeUp (StickyCirclePassthrough triggerNode) {
		for (int i = 0; i < nodes.Length; i++) {
			if (nodes[i] == triggerNode) {
				StartCoroutine(nodes[i].wakeUp(0));
			} else {
				StartCoroutine(nodes[i].wakeUp(Random.Range(0f, 0.3f)));
			}
		}
	}
}
