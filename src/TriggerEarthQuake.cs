/*
 * On every entry by a collider tagged Player or Other Player, fires the Earthquake audio event and
 * runs the main camera's shakeScreen coroutine with these radius, interval, duration and fall-off
 * values.
 */
using UnityEngine;

public class TriggerEarthQuake : MonoBehaviour {

	public float delay = 5;
	public float shakeInterval = .02f;
	public float minRadius = .25f;
	public float maxRadius = .4f;
	public float duration = 2;
	public float fallOff = .01f;

	void OnTriggerEnter(Collider collider) {
		if (collider.tag == "Player" || collider.tag == "Other Player") {
			MasterAudio.FireCustomEvent("Earthquake");
   		    StartCoroutine(Camera.main.GetComponent<CameraScrolling> ().shakeScreen(minRadius, maxRadius, shakeInterval, duration, fallOff));
		}
	}
}
