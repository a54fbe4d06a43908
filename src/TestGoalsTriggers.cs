using UnityEngine;

public class TestGoalsTriggers : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Unity still calls a parameterless OnTriggerEnter, just without the collider.
	/// </summary>
	void OnTriggerEnter() {
		Debug.Log("whats this?");
	}
}
