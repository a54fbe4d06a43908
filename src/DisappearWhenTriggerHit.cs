using UnityEngine;

public class DisappearWhenTriggerHit : MonoBehaviour {

	// Use this for initialization
	void  Start (){
	
	
	}
	
	// Update is called once per frame
	void  Update (){
	
	}
	
	void  OnTriggerEnter (  Collider collider  ){
		if(collider.tag == "Player"){
			//disable the parent, so all colliders are disabled
			transform.parent.gameObject.SetActive(false);
		}
	}
}
