/*
 * At Start, times 10,000 reads of transform.position and then 10,000 reads of
 * transform.localPosition, logging each Stopwatch tick count divided by 10,000,000.
 */
using UnityEngine;
using System.Diagnostics;

public class TestTransformSpeed : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Stopwatch stopWatch = new Stopwatch();
		stopWatch.Start();
		for (int i=0; i<10000; i++){
			Vector3 v = this.transform.position;
		}	
		stopWatch.Stop();
		UnityEngine.Debug.Log(stopWatch.ElapsedTicks/10000000f);

		// Reset clears the elapsed ticks so the second figure covers only the second loop.
		stopWatch.Reset();
		stopWatch.Start();
		for (int i=0; i<10000; i++){
			Vector3 v = this.transform.localPosition;
		}	
		stopWatch.Stop();
		UnityEngine.Debug.Log(stopWatch.ElapsedTicks/10000000f);

	}
}
