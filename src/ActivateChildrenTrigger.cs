/*
 * A Unity component whose Start, trigger-enter and trigger-exit handlers have empty bodies.
 */
using UnityEngine;

public class ActivateChildrenTrigger : MonoBehaviour {
	private void Start () {
	
	}

	private void OnTriggerEnter () {
	}

	private void OnTriggerExit () {
	}


}
