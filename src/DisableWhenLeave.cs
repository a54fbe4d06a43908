/*
 * Deactivates its own GameObject when a collider tagged "Player" leaves its trigger.
 */
using UnityEngine;

public class DisableWhenLeave : MonoBehaviour {
	
	
	void OnTriggerExit(Collider collider){
		
		if(collider.tag == "Player"){
			
			gameObject.SetActive(false);
			
		}
		
	}
	
	
}
