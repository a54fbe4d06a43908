/*
 * Drives one grappling hook owned by a Player: fireOrAttach aims it from a touch or the gun ball,
 * and it then either attaches at once to a sticky surface or flies out under physics. While it
 * flies, OnTriggerEnter only records what was hit in flags and fields, and FixedUpdate turns those
 * flags into one attach or return per physics step, locally or by RPC to every peer. Attaching to
 * a player or a rock registers this hook in that object's pulling list; detach and releasePlayer
 * undo it. returnHook steers the hook back until reset hides it, and line drawing goes through
 * either a LineRenderer or the metaball renderer's line and quad.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hook: MonoBehaviour { 
	/// <summary>
	/// Cleared by fireOrAttach whenever it attaches to a sticky surface or fires.
	/// </summary>
	public bool canFire = true;
	public bool isAttached  			= false;
	public bool isAttachedToDisappear   = false;
	public bool isAttachedToMovingPlatform = false;
	/// <summary>
	/// True while the hook is home; reset sets it and fire clears it, and returnHook only plays its
	/// sound while it is false.
	/// </summary>
	public bool isReturned 				= true; 
	public GameObject player;
	public Color playerColor;
	public Player playerScript;
	
   	public bool isAttachedToPlayer;
	public GameObject playerAttachedTo;
	
	public LineRenderer lineRendererBasic;
    public Line     lineRendererAdvanced;
	
	public bool	isShooting			= false;
	public bool  	isReturning			= false;
	/// <summary>
	/// Refreshed with realtimeSinceStartup on every physics step while isAttached is true.
	/// </summary>
	public float  	lastHookTime		= 0f;
	public GameObject	lastCollidedObject	= null;
	public Rigidbody	lastCollidedRigidbody;
	/// <summary>
	/// Offset of the hook from the hit object at contact time, so FixedUpdate can keep the hook on
	/// a moving sticky object or menu item.
	/// </summary>
	private Vector3 lastCollidedObjectRelativePosition 			;
	
	public GameObject attachedToThisObject;
	/// <summary>
	/// These four flags are set in OnTriggerEnter and read and cleared together in FixedUpdate,
	/// which picks the first one set in the order player, sticky, rock, non-sticky.
	/// </summary>
	private bool triggerHitSticky = false;
	private bool triggerHitPlayer = false;
	private bool triggerHitNonSticky = false;
	private bool triggerHitRock = false;
	
	private Ball gunBall;
	public Ball hookBall;
	private GameObject blobQuad;
    private GameObject lineQuad;
	
	private GameRecorder gameRecorder;
	public bool isLeft;
	
	private Vector3 		firedFrom ;
	/// <summary>
	/// Copied from the SphereCollider in Start and used as the SphereCast radius in fireOrAttach.
	/// </summary>
	public float			radius ;
	
	public bool isAttachedToRock = false;
	public GameObject attachedRock;
	private NetworkViewID colliderViewID; // used to discover ID of rock hook attach to
	
	private Rigidbody rb;
    public GameObject transparentColor;

    /// <summary>
    /// Finger whose touch aims this hook; fireOrAttach ignores every other touch.
    /// </summary>
    public int touchID;
    /// <summary>
    /// Scratch vector reused in updateLineQuad, first for the quad position and then for its euler
    /// angles.
    /// </summary>
    private Vector3 lineQuadPos = new Vector3();
	
	/// <summary>
	/// Must run before Start, since Start and setLineRendererEnabled use the renderer chosen here.
	/// With a metaball renderer it builds a line between player and hook plus a quad registered
	/// with that renderer; otherwise it colours the attached LineRenderer with the player's colour.
	/// </summary>
	public void init(Player playerScript, NetworkViewID hookID, Ball gun, GameObject handle, GameObject hook) {
		this.playerScript = playerScript;
		rb = gameObject.rigidbody;
		networkView.viewID = hookID;
		player = playerScript.gameObject;
		gunBall = gun;
		playerColor = playerScript.gameObject.renderer.material.color;
		
        if (playerScript.metaballRenderer && !playerScript.useShitRenderer) {
            lineRendererAdvanced        = new LineBetweenObjects(player, hook);
            lineRendererAdvanced.color  = playerColor;
            // The line starts hidden and setLineRendererEnabled shows it when the hook fires or
            // attaches.
            lineRendererAdvanced.disabled  = true;

            playerScript.metaballRenderer.addLine(lineRendererAdvanced);


            lineQuad = Object.Instantiate(Resources.Load("Quad")) as GameObject;
            lineQuad.transform.position = new Vector3(0f, 0f, 0f);
            // Below shader level 30 the quad mesh is built with 15 by 40 subdivisions instead of a
            // single cell.
            if (SystemInfo.graphicsShaderLevel < 30) {
                (lineQuad.GetComponent("Quad") as Quad).updateMesh(1f, 1f, 15, 40);
            } else {
                (lineQuad.GetComponent("Quad") as Quad).updateMesh(1f, 1f, 1, 1);  
            }
            playerScript.metaballRenderer.addQuad(lineQuad);
            
		} else {
			lineRendererBasic = GetComponent<LineRenderer>();
			lineRendererBasic.SetColors(playerColor, playerColor);
	        lineRendererBasic.material.color =  playerColor;
		}
	}
	
	void Start() {
		radius = GetComponent<SphereCollider>().radius;
		
		if (GameObject.Find("PositionRecorder") != null) { 
			gameRecorder  =  GameObject.Find("PositionRecorder").GetComponent<GameRecorder>();
		}		
		
		// Hides the line before any shot; on the basic path this needs lineRendererBasic, which
		// init has already set.
		setLineRendererEnabled(false);
		if (lineRendererBasic != null) lineRendererBasic.SetWidth(0.3f,0.3f);
		
		if (GameController.instance != null) {
	        if (!GameController.instance.isLocalOnly || GameController.instance == null) { // So for single player games we don't need this
	            // In a networked game, hooks owned by other peers get a separate tag.
	            if (!networkView.isMine) gameObject.tag = "Other Hook";
	        }
		}
	}

    /// <summary>
    /// Lays the quad along the segment from player to hook. Example: player at (0,0), hook at (3,4)
    /// gives distance 5, a midpoint of (1.5,2), and a 36.87 degree angle from up, negated to -36.87
    /// because the hook is to the right. The quad is scaled to (2,10,1), with 5 units added to its
    /// length.
    /// </summary>
    private void updateLineQuad() {

        if (isShooting || isAttached || isAttachedToPlayer || isReturning) {
            if (playerScript.metaballRenderer) {
                // the header can be as tall as the distance from the hook to player.
                float distance = Vector3.Distance(transform.position, player.transform.position);
                // the Y should move based on this distance.
                float newY = (transform.position.x + player.transform.position.x) / 2;
                float newZ = (transform.position.y + player.transform.position.y) / 2; //i know, its confusing.
                // Only x and y take the midpoint; the quad keeps its own z depth.
                lineQuadPos.Set(newY, newZ, lineQuad.transform.position.z);
                lineQuad.transform.position = lineQuadPos;



                // have the header 'follow' the hook as it is thrown

                float angle = Vector3.Angle(new Vector3 (0,1,0), transform.position - player.transform.position);

                // Vector3.Angle has no sign, so the angle is negated when the hook lies to the
                // right; otherwise the quad would lean the wrong way.
                if (transform.position.x > player.transform.position.x) {
                    angle *= -1;
                }

                lineQuadPos.Set(0, 0, angle);
                lineQuad.transform.eulerAngles = lineQuadPos;
                lineQuad.transform.localScale = new Vector3(2f, distance + 5f, 1f);
            }
        }
    }
	
	void FixedUpdate() {
		// While on a rock the hook is pinned to the rock's centre each physics step.
		if (isAttachedToRock && attachedRock) {
			transform.position = attachedRock.transform.position;
		}
		if (isAttached) lastHookTime = Time.realtimeSinceStartup;
	
		// Exactly one way of following is applied per step: the hooked player's pull handle first,
		// then a sticky passthrough or menu item plus the stored offset, and otherwise the return
		// steering.
		if (isAttachedToPlayer && playerAttachedTo != null) {
			transform.position = playerAttachedTo.GetComponent<Player>().pullHandle.transform.position;
        }else
		if (!playerScript.isGhostPlayer && isAttached && lastCollidedObject && lastCollidedRigidbody &&
			(lastCollidedObject.GetComponent<StickyCirclePassthrough>() != null	||
             lastCollidedObject.GetComponent<Whale.MenuItem>() != null)){
				transform.position = lastCollidedObject.transform.position + lastCollidedObjectRelativePosition ;
		}else 
		//then return nicely
		if (isReturning == true) {
			// Sets the velocity straight at the gun ball every step, so the hook curves after a
			// moving player; inside 0.5 units it counts as home and is reset.
			if (Vector3.Distance(gunBall.ob.transform.position, transform.position)> 0.5f) {
                if (!rb.isKinematic)
				    rb.velocity = Vector3.Normalize(gunBall.ob.transform.position-transform.position) * playerScript.hookReturnSpeed;
			} else {
				// An owned hook in a networked game resets on every peer through an RPC; ghost
				// hooks, non-owned hooks and local games reset only here.
				if (!playerScript.isGhostPlayer && networkView.isMine && GameController.instance != null) { // Not local player
                    if (!GameController.instance.isLocalOnly) // If Multiplayer
					    networkView.RPC("reset", RPCMode.All);
                    else // If Single
                        reset();
				}else {
					reset();
				}
			}
		}

		if (playerScript.isGhostPlayer == false){
		    // Only the owning peer, or any peer in a local game, resolves trigger hits, so each
		    // hit leads to a single attach or return.
		    if ( GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly || networkView.isMine)) {
			    // A player hit only counts when the collided object has a Player that is not a
			    // ghost.
			    if (triggerHitPlayer == true && lastCollidedObject.GetComponent<Player>() && lastCollidedObject.GetComponent<Player>().isGhostPlayer == false) {
			        if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly))
			            attachToPlayer(lastCollidedObject.GetComponent<Player>());
			        else
			            networkView.RPC("attachToPlayer", RPCMode.All, lastCollidedObject.networkView.viewID);
			    }
			    else if(triggerHitSticky == true) {
			        if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly))
			            attachToSticky(transform.position);
			        else
			            networkView.RPC("attachToSticky", RPCMode.All, transform.position);
			    } else if(triggerHitRock == true) {
			        if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly))
			            attachToRock(lastCollidedObject.GetComponent<Rock>());
			        else
			         	networkView.RPC("attachToRockNetworked", RPCMode.All, colliderViewID);
			    } else if(triggerHitNonSticky == true) {
			        if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly))
				        returnHook();
			        else
			            networkView.RPC("returnHook", RPCMode.All);
				}
			    // Flags are cleared even when none of the branches ran, so a hit never carries
			    // over to a later step.
			    triggerHitSticky = triggerHitPlayer = triggerHitNonSticky = triggerHitRock = false;
			}
		}
			//while attached, apply force onto sticky objs
			if (!playerScript.isGhostPlayer &&  isAttached && lastCollidedObject && lastCollidedRigidbody)
				if (lastCollidedObject.GetComponent<StickyCirclePassthrough>() != null	||
                    lastCollidedObject.GetComponent<Whale.MenuItem>() != null) {
					// Pulls the attached object toward the player with a constant force of 10
					// every physics step.
					lastCollidedRigidbody.AddForce((player.transform.position - transform.position).normalized * 10 , ForceMode.Force);
			}
            updateLineQuad();

	}
	
	/// <summary>
	/// Runs after movement, so the basic line's two ends match the hook and player positions drawn
	/// this frame.
	/// </summary>
	void LateUpdate() {
        if (!playerScript.metaballRenderer) {
	      if (lineRendererBasic != null) {
		    lineRendererBasic.SetPosition(0, transform.position);
            lineRendererBasic.SetPosition(1, player.transform.position);
		  }
	    }
    }
	
	/// <summary>
	/// Only reacts while shooting and not yet attached, and only on a ghost, the owning peer or in
	/// a local game. It stores what was hit and leaves the actual attaching to FixedUpdate.
	/// </summary>
	void OnTriggerEnter(Collider collider)	{
		if (isShooting == true ) {
			if (playerScript.isGhostPlayer || GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly || networkView.isMine)) {
            if (!isAttached) {
				string     otherTag = collider.tag;
				string     name = collider.name;
				

				if (otherTag == "StickySurface" || otherTag == "Map Menu Item") {


					// Checked again inside the branch, so a hook already on a player does not also
					// mark a sticky hit.
					if (!isAttachedToPlayer && !isAttached) {
					  triggerHitSticky = true;
					}
				
					// For disappearing sticky objects, the other peers are told to start
					// disappearing. The zero time is stamped only once, guarded by canReZero, and
					// the object is told which hook to track.
					if (name == "DisappearStickyCirclePassthrough" ||
				  		name == "DisappearStickyCircle") {
					  Disappear disappearScript = collider.GetComponent<Disappear>();
					  if (GameController.instance != null && !GameController.instance.isLocalOnly) disappearScript.networkView.RPC("startDisappearActions", RPCMode.Others);
					    
					//set init zero time
					  if (disappearScript.canReZero) {
					    disappearScript.disappearZeroTime = Time.time;
					    disappearScript.canReZero = false;
					  }
					  disappearScript.trackHook = true;
					  disappearScript.trackedHook = gameObject;
					  disappearScript.trackedHookScript = disappearScript.trackedHook.GetComponent("Hook") as Hook;
					  disappearScript.trackedHookScript.isAttachedToDisappear = true;
					  disappearScript.trackedHookScript.attachedToThisObject = collider.gameObject;
					}
				
					lastCollidedObjectRelativePosition =  transform.position - collider.gameObject.transform.position;
					lastCollidedObject = collider.gameObject;
				lastCollidedRigidbody = lastCollidedObject.rigidbody;

				}else
				if (otherTag == "Other Player" || otherTag == "Player") {
					// Ignores players closer to the owner than four times the owner's collider
					// half-height. For example, a half-height of 0.5 means the target must be more
					// than 2 units away. This check is skipped on menu templates.
					if (!playerScript.isMenuTemplate && !isAttached && !isAttachedToPlayer && 
						Vector2.Distance(player.transform.position, collider.transform.position) > player.collider.bounds.extents.y * 4f) {
					
	                        // The trigger may sit on a child of the player, so the parent is used
	                        // when the collider has no Player.
	                        if (collider.gameObject.GetComponent<Player>() != null)
					            lastCollidedObject = collider.gameObject;
                            else
                                lastCollidedObject = collider.gameObject.transform.parent.gameObject;
				        lastCollidedRigidbody = lastCollidedObject.rigidbody;
						triggerHitPlayer = true;
					}
				} else if (otherTag == "Rock") {
					if (!isAttached) {
						triggerHitRock = true;
						
						// Saves the rock's network ID for the attachToRockNetworked RPC sent from
						// FixedUpdate.
						colliderViewID = collider.networkView.viewID;
						lastCollidedObjectRelativePosition =  transform.position - collider.gameObject.transform.position;
						lastCollidedObject = collider.gameObject;
			            lastCollidedRigidbody = lastCollidedObject.rigidbody;



					}
				} else if (otherTag != "Player" &&
						   otherTag != "Checkpoint" &&
						   otherTag != "FlowCoin"	&&
                           otherTag != "Trigger") {
				   	// Any tag not listed (except Checkpoint, FlowCoin and Trigger) counts as a
				   	// non-sticky hit, which sends the hook back.
				   	Debug.Log(collider.gameObject.name);
					triggerHitNonSticky = true;
					lastCollidedObjectRelativePosition =  transform.position - collider.gameObject.transform.position;
					lastCollidedObject = collider.gameObject;
			        lastCollidedRigidbody = lastCollidedObject.rigidbody;
				}
			} 
			}
		}
	}

	/// <summary>
	/// Attaches the hook at pos; it is called directly or as an RPC on every peer. The hook becomes
	/// kinematic and stops moving, and the display switches from the gun ball to the hook.
	/// </summary>
	[RPC]
	public void attachToSticky(Vector3 pos) {
		
		//if main
		if (!playerScript.isGhostPlayer) {
			if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly || networkView.isMine)) {
                // The attach sound plays only for the owning, non-ghost player.
                MasterAudio.FireCustomEvent("Attach to sticky");
            }
		}
		
		//make it seem like the role has ended before it actually has
		collider.enabled = false;
		
		// Ghost players replay recorded actions, so only live players are recorded.
		if (gameRecorder && !playerScript.isGhostPlayer) //we don't have records all ready
			gameRecorder.attachHook(playerScript,pos, (isLeft ? 1 : 0));
		transform.position = pos;
		rigidbody.isKinematic = true;
		isAttached  = true;
		isAttachedToPlayer = false;
		isReturning = false;
		setLineRendererEnabled(true);
        if (playerScript.metaballRenderer) {
            gunBall.disabled = true;
            hookBall.disabled = false;
        } else {
	        gunBall.ob.renderer.enabled = false;
	        renderer.enabled = true;
        }
	}
	
	/// <summary>
	/// Stops the rock from colliding with every one of the player's sub-blobs while pulled, and
	/// adds this hook to the rock's pullers; FixedUpdate then pins the hook to the rock.
	/// </summary>
	public void attachToRock(Rock rock) {
		for (int i = 0; i < playerScript.subBlobs.Length; i++) {
			Physics.IgnoreCollision(rock.collider,playerScript.subBlobs[i].collider, true);
		}
		rock.addAPullingBody(playerScript, this);
		attachedRock = rock.gameObject;
		isAttachedToRock = true;
		isAttached = true;
	}
	
	[RPC]
	public void attachToRockNetworked(NetworkViewID rockNetID) {
		// Scans every Rock and attaches to each one whose view ID matches.
		foreach (Rock rock in FindObjectsOfType(typeof(Rock))) {	
			if (rock.networkView.viewID == rockNetID) attachToRock(rock);
		}
	}
	
	[RPC]
	private void attachToPlayer(NetworkViewID hookedPlayerID) {
        // Resolves the network ID against GameController's player list. This RPC needs
        // GameController.instance to exist.
        for (int i = 0; i < GameController.instance.players.Count; i++) {
            Player thisPlayer = GameController.instance.players[i];
            if (thisPlayer.networkView.viewID == hookedPlayerID) {
                attachToPlayer(thisPlayer);
            }
        }
	}
	private void attachToPlayer(Player attachedToPlayer) {
		//so that the hooked player doesn't also sounds for the hooking player
		if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly || networkView.isMine))
            MasterAudio.FireCustomEvent("I hooked other player"); 
		
		// The hook stays kinematic and FixedUpdate moves it onto the hooked player's pull handle.
		rigidbody.isKinematic = true;
		isAttached  = true;
		isAttachedToPlayer = true;
		playerAttachedTo = attachedToPlayer.gameObject;
		
		// Only the peer that owns the hooked player, or a local game, adds the puller, so the pull
		// is registered once.
		if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly || attachedToPlayer.GetComponent<NetworkView>().isMine)) {
			MasterAudio.FireCustomEvent("I got hooked"); 
		    attachedToPlayer.addAPullingBody(playerScript, playerScript.team);
		}
	}
	
	/// <summary>
	/// Aims at the gun ball's position, or at the matching touch converted to world space with z
	/// forced to 0. A sphere cast from the player toward that point decides the outcome: a sticky
	/// surface attaches at once at the aim point, any other solid hit does nothing, and a clear
	/// path fires the hook.
	/// </summary>
	public void fireOrAttach() {
		Vector3 clickWorldPos = gunBall.ob.transform.position;
        if (Input.touchCount > 0) {
            for (int i = 0; i < Input.touchCount; i++) {
                if (Input.touches[i].fingerId != touchID) continue;
                clickWorldPos = Camera.main.ScreenToWorldPoint(Input.touches[i].position);
                clickWorldPos.z = 0f;
                break;
            }
        }

        
		
		//only play the sfx for main player
		if (!playerScript.isGhostPlayer) 
			MasterAudio.FireCustomEvent("Pull Trigger"); 
        
       
		//base on ray
		bool didHit = false;
       
        RaycastHit hit;
        Vector3 direction = clickWorldPos - player.transform.position;
        Ray ray = new Ray(player.transform.position, direction);
        // The cast runs only as far as the aim point and only against the Default layer.
        bool rayIsHit = Physics.SphereCast(ray, radius, out hit, direction.magnitude, 1<<LayerMask.NameToLayer("Default"));
       
		if (rayIsHit) {		
            Collider collider = hit.collider;
  			
  			// Non-trigger colliders count as blocking unless they are tagged Player, Checkpoint or
  			// FlowCoin; a blocking hit stops the shot below.
  			if (!collider.isTrigger &&
  				collider.tag != "Player" &&
				collider.tag != "Checkpoint" &&
				collider.tag != "FlowCoin"	) { 
		    	didHit = true;
		  	}  
		  	
			if (collider.tag == "StickySurface") {
				if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly))
				    attachToSticky(new Vector3(clickWorldPos.x, clickWorldPos.y, 0f)); // we don't want hook to be inside platform, but be inside circle
				else
				    networkView.RPC("attachToSticky", RPCMode.All, new Vector3(clickWorldPos.x, clickWorldPos.y, 0f));
			    
				lastCollidedObjectRelativePosition =  transform.position - collider.transform.position;
				lastCollidedObject = collider.gameObject;
                lastCollidedRigidbody = lastCollidedObject.rigidbody;

				canFire = false;
				
				if((collider.GetComponent("Disappear") as Disappear) != null) {
					Disappear disappearScript = collider.gameObject.GetComponent<Disappear>();
					
					//set init zero time
              		disappearScript.networkView.RPC("startDisappearActions", RPCMode.Others);
					if (disappearScript.canReZero) {
					    disappearScript.disappearZeroTime = Time.time;
					    disappearScript.canReZero = false;
					  }
				  	
					disappearScript.trackHook = true;
					disappearScript.trackedHook = gameObject;
					disappearScript.trackedHookScript = disappearScript.trackedHook.GetComponent("Hook") as Hook;
					disappearScript.trackedHookScript.isAttachedToDisappear = true;
					disappearScript.trackedHookScript.attachedToThisObject = collider.gameObject;
				}
				if ((collider.gameObject.GetComponent("MovingObject") as MovingObject) != null) {
					MovingObject movingObj = collider.gameObject.GetComponent("MovingObject") as MovingObject;
					// Passes the hook's own collider to the moving object, as if the hook had
					// entered its trigger.
					movingObj.OnTriggerEnter(this.collider);
				}
			}
		} 
		
		// Aim points within hookRadius of the player do not fire. Velocity is the unit direction
		// times hookSpeed, so the speed is the same however far the aim point is.
		if (!didHit && 
			Vector2.Distance(clickWorldPos, player.transform.position) > playerScript.hookRadius)
        {
            if (!playerScript.isGhostPlayer)
			  MasterAudio.FireCustomEvent("Fire Hook");
            
		    if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly)) // Single Player
	            fire(clickWorldPos , Vector3.Normalize(clickWorldPos - player.transform.position) * playerScript.hookSpeed);
			else // Multiplayer
            	networkView.RPC("fire", RPCMode.All, 
		                   clickWorldPos , 
		                   Vector3.Normalize(clickWorldPos - player.transform.position) * playerScript.hookSpeed);
			canFire = false;
		}
	}
	
	/// <summary>
	/// Places the hook at p and launches it with velocity v. It clears every attach state and
	/// re-enables the collider, so OnTriggerEnter can catch hits.
	/// </summary>
	[RPC]
	public void fire(Vector3 p, Vector3 v )
	{
		firedFrom = p;
		
		if (gameRecorder && !playerScript.isGhostPlayer) //we don't have records all ready
			gameRecorder.fireHook(playerScript,(isLeft ? 1 : 0),p,v);
		
		transform.position = p;
		rigidbody.isKinematic = false;
		rigidbody.velocity = v;
		isShooting = true;
		isReturning = false;
		isAttached  = false;
		isAttachedToPlayer = false;
		playerAttachedTo = null;
		setLineRendererEnabled(true);
        if (playerScript.metaballRenderer) {
            gunBall.disabled = true;
            hookBall.disabled = false;
        } else {
	        gunBall.ob.renderer.enabled = false;
	        renderer.enabled = true;
        }
		collider.enabled = true;
		
		isReturned = false;
	}
	
	[RPC]
	public void returnHook() {
		if (gameRecorder && !playerScript.isGhostPlayer) //we don't have records all ready
			gameRecorder.returnHook(playerScript,(isLeft ? 1 : 0));
		
		detach();
		
		if (networkView && !isReturned) { 
            if (GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly || networkView.isMine))
		        MasterAudio.FireCustomEvent("Return Hook");
		}
		
		isReturning = true;
		rigidbody.isKinematic = false;
		collider.enabled = false;
	}
	
	/// <summary>
	/// Clears every attached state. A rock detach leaves kill and damage credit on the rock, and a
	/// player detach is undone through releasePlayer.
	/// </summary>
	private void detach() {

		if (isAttachedToRock) {
			// check all the rocks
			isAttachedToRock = false;
			Rock [] rocks = FindObjectsOfType(typeof(Rock)) as Rock [];
			foreach(Rock rock in rocks)
			{
				for (int i = 0; i < rock.whosPullingMe.Count; i++) {
					// Each matching entry adds this player to the rock's credit lists stamped with
					// the current time, then removes this hook from the pullers.
					if (rock.whosPullingMe[i] == this) {
						rock.whoPulledMe.Add(playerScript);
						rock.noDamageZeroTime.Add(Time.time); //reset the 3 sec safe timer.
						rock.whoGetsKills.Add(playerScript);
						rock.noKillZeroTime.Add(Time.time);
						rock.lastPlayerToTouchRockZeroTime 	= 	Time.time;
						// The last-toucher field only changes in games with GameController's
						// lastTouchRockGame set.
						if (GameController.instance.lastTouchRockGame)
							rock.lastPlayerToTouchRock 		= 	playerScript;
						rock.whosPullingMe.Remove(this);
                        //try to do the collision reset
                        if (!Physics.CheckSphere(rock.transform.position, rock.GetComponent<SphereCollider>().radius * rock.transform.localScale.x, 1 << LayerMask.NameToLayer("Character"))) {
                            for (int j = 0; j < playerScript.subBlobs.Length; j++) {
                                Physics.IgnoreCollision(rock.collider,playerScript.subBlobs[j].collider, false);
                            }
                            Debug.Log("totally not overlapping player");
                        }
					}
				}
			}
		}
		
		if (isAttached && !playerScript.isGhostPlayer)
            MasterAudio.FireCustomEvent("Detach Hook");
		
		releasePlayer();
		
		isShooting = false;
		isAttached = false;
		isAttachedToMovingPlatform = false;
		isAttachedToDisappear = false;
	}

	[RPC]
	public void reset() {
		//since this is a looong play, added some condition to reduce sfx
		if (!playerScript.isGhostPlayer){
		    if ( GameController.instance == null || GameController.instance == null || (GameController.instance != null && GameController.instance.isLocalOnly || networkView.isMine))
		        MasterAudio.FireCustomEvent("Returned hook");
		}
		isReturned = true;
		if (gameRecorder && !playerScript.isGhostPlayer) //we don't have records all ready
			gameRecorder.resetHook(playerScript,(isLeft ? 1 : 0));
				
		setLineRendererEnabled(false);
		detach();
		// The collider comes back on here; returnHook had disabled it for the trip home.
		collider.enabled = true; 
		isReturning = false;
		rigidbody.isKinematic = true;
        if (playerScript.metaballRenderer) {
            gunBall.disabled = false;
            hookBall.disabled = true;
        } else {
	        gunBall.ob.renderer.enabled = true;
	        renderer.enabled = false;
        }
        
		transform.position = Player.vector666;	//teleport the hook to a space we dont usually use
	}
	
	/// <summary>
	/// Does nothing unless the hook holds a player.
	/// </summary>
	private void releasePlayer() {
		if (!isAttachedToPlayer || playerAttachedTo == null) return;
		Player hookedPlayer  = playerAttachedTo.GetComponent<Player>();
		// Iterates backwards so RemoveAt does not skip an entry when this player appears more than
		// once.
		for (int i = hookedPlayer.whosPullingMe.Count-1; i >= 0; i--) {
			if (hookedPlayer.whosPullingMe[i] == playerScript) {
				
                // Opponents, or anyone in a non-team game, become the hooked player's last
                // toucher.
                if (hookedPlayer.team != playerScript.team || !GameController.instance.isTeam) {
					hookedPlayer.lastPlayerToTouchMeZeroTime = Time.time;
					hookedPlayer.lastPlayerToTouchMe = playerScript;
                    // The assist timer is only written on the peer whose Network.player matches
                    // the hooked player's networkPlayer.
                    if (hookedPlayer.networkPlayer == Network.player) // Reset the assist timeout
                        hookedPlayer.assistZeroTimeArray[playerScript] = Time.time;
				}
			
				hookedPlayer.whosPullingMe.RemoveAt(i);
		
			}
		}
		
		isAttachedToPlayer = false;
		playerAttachedTo = null;
	}
	
	/// <summary>
	/// On the basic path both ends are placed before the renderer is shown, so the line never
	/// appears at old positions.
	/// </summary>
	private void setLineRendererEnabled(bool enabled) {
	    if (enabled && !playerScript.metaballRenderer) {
	        lineRendererBasic.SetPosition(0, transform.position);
			lineRendererBasic.SetPosition(1, player.transform.position);
        }
        if (!playerScript.metaballRenderer) {
            lineRendererBasic.renderer.enabled = enabled;
        } else {
            lineRendererAdvanced.disabled = !enabled;
        }
        // The quad is only toggled when the metaball renderer's useShitRenderer flag is set.
        if (((playerScript.metaballRenderer) && playerScript.metaballRenderer.useShitRenderer)) {
            lineQuad.SetActive(enabled);
        }
	} 
	
	void OnDestroy() {
		// lineQuad was created in init without a parent, so it is destroyed explicitly along with
		// this hook.
		Destroy(blobQuad);
        Destroy(lineQuad);
	}
}
