/*
 * Gives a flow point only to the player whose networkPlayer matches this machine's Network.player,
 * then deactivates the coin.
 */
using UnityEngine;

public class FlowCoin : MonoBehaviour {

	GUIText flowPointsText;

	public FlowCoin(){

	}
	
	void  Start (){
	
	}
	
	// Update is called once per frame
	void  Update (){
	
	}

	void  OnTriggerEnter ( Collider collider  ){
		
		Player player = collider.GetComponent<Player>();
		
		if(player != null && player.networkPlayer == Network.player){
			player.flowPoints++;
			
			gameObject.SetActive(false);
			
		}
		
		
	}
}
