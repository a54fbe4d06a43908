/*
 * In a networked game this destroys its parent and stops. Otherwise it loops until GameController
 * reports gameOver: after a 1–1.5 s wait it switches the hinge to its spring for 0.3 s, then
 * drives the motor at target velocity -6000. FixedUpdate turns the parent to face the first local
 * player along x.
 */
using UnityEngine;
using System.Collections;

public class DogMouthBottom : MonoBehaviour {

	IEnumerator Start (){
		
		if(GameController.instance && !GameController.instance.isLocalOnly){
			Destroy(gameObject.transform.parent.gameObject);
			yield break;
		}
		
		while(!GameController.instance || !GameController.instance.gameOver){
			
			// Random.value/2 adds 0 to 0.5 s, so the waits vary between cycles.
			yield return new WaitForSeconds(1.0f + Random.value/2);
			
			hingeJoint.useMotor = false;
			// Joint spring and motor are structs, so they are read, changed and assigned back to
			// take effect.
			JointSpring jointSpring = hingeJoint.spring;
			hingeJoint.useSpring = true;
			hingeJoint.spring = jointSpring;
			
			yield return new WaitForSeconds(0.3f);
			
			hingeJoint.useMotor = true;
			hingeJoint.useSpring = false;
			JointMotor motor = hingeJoint.motor;
			motor.targetVelocity = -6000;
			hingeJoint.motor = motor;
		}
	}
	
	void  FixedUpdate (){
		
		if(Player.localPlayers == null || Player.localPlayers.Length == 0){
			return;
		}
		
		Player player = Player.localPlayers[0];
		
		if(player.transform.position.x < transform.position.x && transform.parent.eulerAngles.y != 180){
			transform.parent.rotation = Quaternion.Euler(0, 180, 0);
		} else if(player.transform.position.x > transform.position.x && transform.parent.eulerAngles.y != 0){
			transform.parent.rotation = Quaternion.Euler(0, 0, 0);
		}
	}
}
