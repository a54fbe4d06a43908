/*
 * Fades an object and its child materials (texture quad, eyes and four hair quads) by the time
 * elapsed since disappearZeroTime. While a hook is tracked, it hides the object after
 * disappearInSeconds by moving it far away and making its rigidbody kinematic, then returns it to
 * startingPosition after disappearForSeconds. The hide, reappear and speed-up steps are RPC
 * methods, called directly when GameController is local-only and broadcast over networkView
 * otherwise. When no hook is tracked, FixedUpdate runs the timer backwards so the object regains
 * opacity.
 */
using UnityEngine;

public class Disappear : MonoBehaviour {

	public bool shouldDisappear;
	public float disappearForSeconds = 5.0f;
	public float disappearInSeconds = 0.6f;
	/// <summary>
	/// The fade reference time: alpha falls by one per disappearInSeconds of time elapsed since
	/// this value. Start sets it to Time.time.
	/// </summary>
	public float disappearZeroTime = 666f;//avoids instantly disappearing
	public bool canReZero = true;//for graceful disappearing
	/// <summary>
	/// Added to the collider's half-width, this is the radius for both the reappear overlap test
	/// and the player distance check.
	/// </summary>
	float playerRadius = 2.4f;
	
	
	public float appearZeroTime;
	public bool shouldAppear;
	public Vector3 startingPosition;
	
	public GameObject parentObject;
	
	public GameObject attachedHook;
	
	public Hook trackedHookScript;
	public bool trackHook;
	public GameObject trackedHook;
	
	public bool showText;
	
	public Color newTransparencyColor;
	
	public bool trackPlayerDistance;
	
	public bool isPassThrough;
	public float transparencyRatio;
	
	public GameObject textureObject;//for the black quad that's put on some of the stuff
	public GameObject leftEye, rightEye;
	
	public GameObject circleHair1;
	public GameObject circleHair2;
	public GameObject circleHair3;
	public GameObject circleHair4;

	Material textureObjectMaterial;
	Material leftEyeMaterial;
	Material rightEyeMaterial;
	
	Material circleHair1Material;
	Material circleHair2Material;
	Material circleHair3Material;
	Material circleHair4Material;
	
	public float startingTransparency;
	Material material;
	Color textureObjectColor, leftEyeColor, rightEyeColor;
	Color circleHair1Color, circleHair2Color, circleHair3Color, circleHair4Color;
	Color tempColor;
	
	void  Start (){
		
		material = renderer.material;
		// Start requires children named "TextureCircle", "Left Eye" and "Right Eye".
		textureObject = transform.FindChild("TextureCircle").gameObject;
		leftEye = transform.FindChild("Left Eye").gameObject;
		rightEye = transform.FindChild("Right Eye").gameObject;
		
		// Only the first name is checked; whichever set it selects, all four hair children of that
		// set must exist.
		if(transform.FindChild("CircleHair")){
			circleHair1 = transform.FindChild("CircleHair").gameObject;
			circleHair2 = transform.FindChild("CircleHair2").gameObject;
			circleHair3 = transform.FindChild("CircleHair3").gameObject;
			circleHair4 = transform.FindChild("CircleHair4").gameObject;
		} else {
			circleHair1 = transform.FindChild("PassthroughCircleHair").gameObject;
			circleHair2 = transform.FindChild("PassthroughCircleHair2").gameObject;
			circleHair3 = transform.FindChild("PassthroughCircleHair3").gameObject;
			circleHair4 = transform.FindChild("PassthroughCircleHair4").gameObject;
			}
		
		// renderer.material returns a per-object material instance, so the alpha changes below
		// stay on this object.
		textureObjectMaterial = textureObject.renderer.material;
		leftEyeMaterial = leftEye.renderer.material;
		rightEyeMaterial = rightEye.renderer.material;
		
		textureObjectColor = textureObjectMaterial.color;
		leftEyeColor = leftEyeMaterial.color;
		rightEyeColor = rightEyeMaterial.color;
		
		circleHair1Material = circleHair1.renderer.material;
		circleHair2Material = circleHair2.renderer.material;
		circleHair3Material = circleHair3.renderer.material;
		circleHair4Material = circleHair4.renderer.material;
		
		circleHair1Color = circleHair1Material.color;
		circleHair2Color = circleHair2Material.color;
		circleHair3Color = circleHair3Material.color;
		circleHair4Color = circleHair4Material.color;
		
		startingTransparency = renderer.sharedMaterial.color.a;

		// Unity appends " (Instance)" to instanced material names. Pass-through objects subtract
		// an extra half of their starting alpha: 0.6 gives a transparencyRatio of 0.3.
		if(renderer.material.name == "StickyPassThroughColor (Instance)"){
			isPassThrough = true;
			transparencyRatio = renderer.material.color.a/2;
		}
		newTransparencyColor = renderer.material.color;
		
		startingPosition = transform.position;
		
		trackedHookScript = null;
		trackedHook = null;
		trackHook = false;
		
		canReZero = true;
		disappearZeroTime = Time.time;
		
		renderer.enabled = true;
		transform.position = startingPosition;
		shouldAppear = false;
	}
	
	void  Update (){
		
		if(shouldDisappear){
			
		} else if(shouldAppear && (Time.time - appearZeroTime) > disappearForSeconds){
			
			if(GameController.instance && GameController.instance.isLocalOnly){
				appearSticky();
			} else {
				networkView.RPC("appearSticky", RPCMode.All);
			}
			
		}
		
		
	}
	
	void  FixedUpdate (){
		
		float currentTime = Time.time;
		
		if(trackPlayerDistance){
			
			bool allPlayersAway = true;
			// The Vector3 positions convert to Vector2, so this distance ignores z.
			for(int i = 0; i < Player.localPlayers.Length; i++){
				// The collider, disabled on reappear, comes back once every local player is farther
				// away than playerRadius plus the half-width, so nobody spawns inside it.
				if(Vector2.Distance(gameObject.transform.position, Player.localPlayers[i].gameObject.transform.position) <= playerRadius + collider.bounds.extents.x){
					allPlayersAway = false;
				}
			}
			if(allPlayersAway){
				collider.enabled = true;
				trackPlayerDistance = false;
			}
			
		}
		
		if(isPassThrough){
			
			// Example: startingTransparency 1, disappearInSeconds 0.6 and 0.3 s elapsed give alpha
			// 0.5, or 0.0 before clamping on a pass-through object with ratio 0.5.
			newTransparencyColor[3] = startingTransparency - (currentTime - disappearZeroTime)/disappearInSeconds - transparencyRatio;
			
		} else {
			
			newTransparencyColor[3] = startingTransparency - (currentTime - disappearZeroTime)/disappearInSeconds;
			
		}
		
		// The clamp keeps the faded alpha at 0.1 or above; the object is hidden only by disabling
		// its renderer in disappearSticky.
		newTransparencyColor[3] = Mathf.Clamp(newTransparencyColor[3], 0.1f, 1.0f);
		
		material.color = newTransparencyColor;
		
		// Only textureObject is tested; the eyes are used whenever it exists.
		if(textureObject){
		
		  textureObjectColor.a = newTransparencyColor.a;
		  leftEyeColor.a = newTransparencyColor.a;
		  rightEyeColor.a = newTransparencyColor.a;
		  
		  textureObjectMaterial.color = textureObjectColor;
		  leftEyeMaterial.color = leftEyeColor;
		  rightEyeMaterial.color = rightEyeColor;
		  
		}
		
		// Only circleHair1 is tested before all four hair materials are written.
		if(circleHair1){
			circleHair1Color.a = newTransparencyColor.a;
			circleHair2Color.a = newTransparencyColor.a;
			circleHair3Color.a = newTransparencyColor.a;
			circleHair4Color.a = newTransparencyColor.a;
			
			circleHair1Material.color = circleHair1Color;
			circleHair2Material.color = circleHair2Color;
			circleHair3Material.color = circleHair3Color;
			circleHair4Material.color = circleHair4Color;
						
		}
		
		if(trackHook){
			
			// A tracked hook that is no longer attached ends tracking and triggers
			// increaseDisappearing, which moves the disappear time 0.5 s closer.
			if(trackedHookScript != null && !trackedHookScript.isAttachedToDisappear){
				
				//stop the bitch from tracking the hook
				trackHook = false;
				trackedHookScript = null;
				trackedHook = null;
				
				if(GameController.instance && GameController.instance.isLocalOnly){
					increaseDisappearing();
				} else {
					networkView.RPC("increaseDisappearing", RPCMode.All);
				}

			}
			
			// The check disappearZeroTime != -1 keeps -1 from triggering a disappear.
			if(currentTime - disappearZeroTime >= disappearInSeconds && disappearZeroTime != -1){
				//disappear
				
				if(GameController.instance && GameController.instance.isLocalOnly){
					disappearSticky();
				} else {
					networkView.RPC("disappearSticky", RPCMode.All);
				}
				
			}
			
			
			
		} else {
			//if trackhook is false, then the player has infinite time to appear without being disappeared
			//set the decay to go backwards
			
			if((currentTime - disappearZeroTime) > 0){
				
				// The reference time advances by 1.5 steps per step, so elapsed time shrinks at
				// half real speed. For example, 0.4 s elapsed returns to zero after 0.8 s.
				disappearZeroTime += Time.fixedDeltaTime*1.5f;
				//continue to decrease time so player can reapear
				
			} else {
				canReZero = true;
			}
		}
		
	}
	
	[RPC]
	void  increaseDisappearing (){
		
		// Moving the reference time back by 0.5 s adds 0.5 s of elapsed time. With
		// disappearInSeconds 0.6, a fresh timer then has 0.1 s left.
		disappearZeroTime -= 0.5f;
		if(trackedHookScript == null){
			trackHook = false;
		}
	}
	
	
	public void  OnTriggerEnter ( Collider collider  ){
		
		
	}
	

	[RPC]
	void  startDisappearActions (){
		//always start a new disappear timer, and then delete after the starting is deleted so you only have one hook object at a time per player
		//gets called on RPC
		if(canReZero){
			disappearZeroTime = Time.time;
			canReZero = false; //once the mushroom is attached
		}
		
		trackHook = true;
		
	}
	
	[RPC]
	void  disappearSticky (){
		
		canReZero = true;
		//disable renderer
		renderer.enabled = false;
		appearZeroTime = Time.time;
		
		rigidbody.isKinematic = true;
		// The object stays active while parked here, so its Update keeps running and can bring it
		// back.
		transform.position = new Vector3(999, 666, 666);
		
		shouldAppear = true;//call appear after a certain amount of time
		shouldDisappear = false;

		
		// For each local player, the blue or red hook attached to this object is returned, by RPC
		// when networked, and then unlinked.
		for(int i = 0; i < Player.localPlayers.Length; i++){
			//delete the associated hook, if there is one
			Player currentPlayer = Player.localPlayers[i];
			
			if(currentPlayer.hookScriptBlue.isAttachedToDisappear && currentPlayer.hookScriptBlue.attachedToThisObject == gameObject){
				if(GameController.instance.isLocalOnly){
					currentPlayer.hookScriptBlue.returnHook();
				} else {
					currentPlayer.hookScriptBlue.networkView.RPC("returnHook", RPCMode.All);
				}
				currentPlayer.hookScriptBlue.attachedToThisObject = null;
			}
			
			if(currentPlayer.hookScriptRed.isAttachedToDisappear && currentPlayer.hookScriptRed.attachedToThisObject == gameObject){
				if(GameController.instance.isLocalOnly){
					currentPlayer.hookScriptRed.returnHook();
				} else {
					currentPlayer.hookScriptRed.networkView.RPC("returnHook", RPCMode.All);
				}
				currentPlayer.hookScriptRed.attachedToThisObject = null;
			}

		}
		
		trackHook = false;
		trackedHook = null;
		
		// Resetting the reference time makes the fade start from startingTransparency again.
		disappearZeroTime = Time.time;
		
	}
	
	
	[RPC]
	void  appearSticky (){
		trackedHookScript = null;
		trackedHook = null;
		trackHook = false;
		canReZero = true;
		
		rigidbody.isKinematic = false;
		rigidbody.velocity = Vector3.zero;
		disappearZeroTime = Time.time;
		
		//if there's a player touching this trail, set trackPLayerDistance to true
		Collider[] colliders = Physics.OverlapSphere(startingPosition, playerRadius+collider.bounds.extents.x);
		
		for(int i = 0; i < colliders.Length; i++){
			
			if(colliders[i].tag == "Other Player" || colliders[i].tag == "Player"){
				trackPlayerDistance = true;
				collider.enabled = false;
			}
			
		}
		
		
		
		renderer.enabled = true;
		//make sure the owner doesn't reuse this attached to something
		transform.position = startingPosition;
		
		shouldAppear = false;
		
	}
	
	
	
	
	
	void  OnGUI (){
		if(showText){
			// Shows the elapsed fade time on screen when showText is set.
			string s = (Time.time - disappearZeroTime).ToString();
			GUI.Label(new Rect(100, 100, 400, 200), s);
		}
	}
}
