/*
 * In single-player games only, waits delay seconds, fires the Earthquake audio event, then runs
 * the main camera's screen shake with these radii, interval, duration and falloff.
 */
using UnityEngine;
using System.Collections;

public class Earthquake : MonoBehaviour {
	public float delay = 5f;
	public float shakeInterval = 0.02f;
	public float minRadius = 0.25f;
	public float maxRadius = 0.4f;
	public float duration = 2f;
	public float fallOff = 0.01f;
	// Use this for initialization
	void Start () {
		if(GameController.instance.isSinglePlayer){
			StartCoroutine(shakeInABit());
		}
	}

	IEnumerator shakeInABit(){
		yield return new WaitForSeconds(delay);
		MasterAudio.FireCustomEvent("Earthquake");
		StartCoroutine(Camera.main.GetComponent<CameraScrolling>().shakeScreen(minRadius, maxRadius, shakeInterval, duration, fallOff));
	}
}
