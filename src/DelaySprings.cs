/*
 * Freezes every listed rigidbody at start, then releases them one at a time, waiting delay seconds
 * before each next one.
 */
using UnityEngine;
using System.Collections;

public class DelaySprings : MonoBehaviour {
	public Rigidbody[] objects;
	public float delay = 0.2f;

	void Start () {
		foreach(Rigidbody rb in objects){
			rb.isKinematic = true;
		}
		StartCoroutine(activateInSequence());
	}

	IEnumerator activateInSequence(){
		foreach(Rigidbody rb in objects){
			rb.isKinematic = false;
			rb.WakeUp();
			yield return new WaitForSeconds(delay);
		}
	}
}
