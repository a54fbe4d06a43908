/*
 * Drives one selectable menu entry. It notices when it becomes the menu's current item, recolors
 * its text, plays sound events and, on a confirm input, calls the overridable activated hook that
 * subclasses fill with the real action. In the MenuTemplate scene it also turns a Player's two gun
 * arms toward a point near the selected entry and fires both hooks once per menu, guarded by the
 * menu's menuPlayerAlreadyShotHook flag. Start caches the text, hair materials, player and sticky
 * circle that the per-frame methods read. Update handles aiming and hair length, while LateUpdate
 * handles selection and activation.
 */
using UnityEngine;
using System.Collections;
using InControl;

namespace Whale {


	/// <summary>
	/// Represents an item in a menu, holds different times of text values and moves to different menu items when various
	/// buttons are pressed.
	/// </summary>
	public class MenuItem : MonoBehaviour {
		public int index;
		/// <summary>
		/// Neighbors in each direction; waitABit clears all four during its 0.7 second delay and
		/// then puts them back.
		/// </summary>
		public MenuItem up, down, left, right;
		/// <summary>
		/// Payload read by subclasses, for example a scene name, a URL, or a record split on dashes
		/// or underscores.
		/// </summary>
		public string value;
		public string altValue;
		public bool isSubMenuItem;
		protected Calibration input;
		public MenuSelect menu;
		public bool isSelected = false;
		public Color selectedTint = Color.white;
		private float selectionChangeTime;
		
		/// <summary>
		/// Set in Start to the last Player returned by FindObjectsOfType; stays null when the scene
		/// has no Player, which turns off aiming and hold-shooting.
		/// </summary>
		public Player menuItemPlayer;
		
		private bool isLeftBumperDown = false;
		/// <summary>
		/// Start sets this when any of the map-list objects exists; the arm then aims at the menu's
		/// own position instead of at a point beside it.
		/// </summary>
		public bool isCenterAimGrabble = false;
		public GameObject stickyCircleObject;
		private StickyCircle stickyCircle;
		private StickyCirclePassthrough stickyCirclePassthrough;
		
		private Vector2 aimDirection;
		private Vector3 armPosition;
		private bool isMenuTemplate;
		
		private GameObject meshHair1Ob, meshHair2Ob, meshHair3Ob, meshHair4Ob;
		private MeshHair meshHair1, meshHair2, meshHair3, meshHair4;
		
		private Material meshHairMaterial1, meshHairMaterial2, meshHairMaterial3, meshHairMaterial4;
		/// <summary>
		/// Starting fade value of each hair material, kept so setMeshHairLength scales from it
		/// rather than from its own last result.
		/// </summary>
		private float originalHairFade1, originalHairFade2, originalHairFade3, originalHairFade4;
		
		public AnimationCurve hairLengthAnimation;
		/// <summary>
		/// Clock fed to hairLengthAnimation; it climbs while selected until it reaches 0.6 and
		/// falls while unselected until it drops below zero.
		/// </summary>
		private float animatedHairTime = 0.0f;

		
		private TextMesh text;
		private Color originalTextColor = Color.white;
		
		public bool useTargetPosition = false;
		public Vector3 grabbleTargetPosition;
		/// <summary>
		/// Static, so it is shared by every MenuItem and the aim glides from the previous selection
		/// to the new one; Vector3.zero marks it as unset, and the next aim then snaps straight to
		/// the target.
		/// </summary>
		private static Vector3 target = Vector3.zero;
		

		/// <summary>
		/// start stuff
		/// </summary>
		public virtual void Start(){
			// Components are cached first because the rest of Start and all the per-frame methods
			// read these fields.
			text = GetComponent<TextMesh>();
			
			// hair on menu items
			if(transform.FindChild("hair1"))
			{
				// Only hair1 is looked up as a test; hair2 to hair4 are fetched on the assumption
				// that they sit beside it.
				meshHair1Ob = transform.FindChild("hair1").gameObject;
				meshHair2Ob = transform.FindChild("hair2").gameObject;
				meshHair3Ob = transform.FindChild("hair3").gameObject;
				meshHair4Ob = transform.FindChild("hair4").gameObject;
				
				meshHair1 = meshHair1Ob.GetComponent<MeshHair>();
				meshHair2 = meshHair2Ob.GetComponent<MeshHair>();
				meshHair3 = meshHair3Ob.GetComponent<MeshHair>();
				meshHair4 = meshHair4Ob.GetComponent<MeshHair>();
				
				meshHairMaterial1 = meshHair1.renderer.material;
				meshHairMaterial2 = meshHair2.renderer.material;
				meshHairMaterial3 = meshHair3.renderer.material;
				meshHairMaterial4 = meshHair4.renderer.material;
				
				originalHairFade1 = meshHairMaterial1.GetFloat("fade");
				originalHairFade2 = meshHairMaterial2.GetFloat("fade");
				originalHairFade3 = meshHairMaterial3.GetFloat("fade");
				originalHairFade4 = meshHairMaterial4.GetFloat("fade");
				
			}
			
			if(text)
			{
				originalTextColor = text.color;
			}
			
			// Any one of these map-list objects in the scene switches the arm to centered aiming.
			if(GameObject.Find("SinglePlayer")||
				GameObject.Find("DeathMatchMaps")||
				GameObject.Find("ArenaMaps")||
				GameObject.Find("RaceMaps"))
			{
				isCenterAimGrabble = true;
			}
			
			input = Calibration.instances[0];
			
			// The loop overwrites the field on each pass, so the last Player in the array is the
			// one kept.
			Player[] playerArr = FindObjectsOfType(typeof(Player)) as Player[];
			foreach (Player player  in playerArr ) {
				menuItemPlayer = player;
			}

			if(Application.loadedLevelName == "MenuTemplate")
			{
				isMenuTemplate = true;
			}
			
			// The object holds either a StickyCircle or, failing that, a StickyCirclePassthrough;
			// whichever is found starts with a hair length of 0.2.
			if(stickyCircleObject){
				if(stickyCircleObject.GetComponent<StickyCircle>())
				{
					stickyCircle = stickyCircleObject.GetComponent<StickyCircle>();
					stickyCircle.setHairLength(0.2f);
				}else{
					stickyCirclePassthrough = stickyCircleObject.GetComponent<StickyCirclePassthrough>();
					stickyCirclePassthrough.setHairLength(0.2f);
				}
			}
			
		}


		/// <summary>
		/// update stuff
		/// </summary>
		public virtual void Update () {
			
			// animating player gun arm (pointing at selected menu item)
			if(isMenuTemplate && menuItemPlayer)
			{
				if(menu)
				{
					// Once any item fires the hooks, this flag stays set and aiming and firing
					// stop for the whole menu until the flag is cleared, as MenuItemOpenURL does.
					if(!menu.menuPlayerAlreadyShotHook)
					{
						if(menu && menuItemPlayer && isSelected)
						{
							// aims at grabble points
							if(useTargetPosition)
							{
								// Targets are tried in this order: a fixed offset from this item,
								// the sticky circle, a point half the menu's width to the left and
								// a fifth of its height up, and finally the menu center.
								if(target == Vector3.zero)
								{
									target = transform.position+grabbleTargetPosition;
								}
								// A Lerp factor of 10*deltaTime eases toward the target; at 60
								// frames per second it covers about 0.17 of the remaining gap each
								// frame.
								target = Vector3.Lerp(target, transform.position+grabbleTargetPosition, 10*Time.deltaTime);
							}else if(stickyCircleObject){
								if(target == Vector3.zero)
								{
									target = stickyCircleObject.transform.position;
								}
								target = Vector3.Lerp(target, stickyCircleObject.transform.position, 10*Time.deltaTime);
							}
							else if(!isCenterAimGrabble)
							{
								if(target == Vector3.zero)
								{
									target = menu.transform.position-new Vector3(menu.targetDimensions.x/2, -(menu.targetDimensions.y/5), 0);
								}
								target = Vector3.Lerp(target, menu.transform.position-new Vector3(menu.targetDimensions.x/2, -(menu.targetDimensions.y/5), 0), 10*Time.deltaTime);
							}
							else
							{
								if(target == Vector3.zero)
								{
									target = menu.transform.position;
								}
								target = Vector3.Lerp(target, menu.transform.position, 10*Time.deltaTime);
							}
							
							// After normalizing, both arms sit exactly one unit from the player
							// along the aim line; a target 3 units to the right puts the arms at
							// the player's x+1.
							aimDirection = target-menuItemPlayer.transform.position;
							aimDirection.Normalize();
							armPosition.Set(menuItemPlayer.transform.position.x + aimDirection.x, menuItemPlayer.transform.position.y+ aimDirection.y, 0);
							menuItemPlayer.redGunArm.transform.position = armPosition;
							menuItemPlayer.blueGunArm.transform.position = armPosition;
							
							// Any confirm input stamps both press times and fires both hooks; the
							// menu flag is set first, so later frames and other items skip this
							// block.
							if((menu.currentItem && menu.currentItem.gameObject && menu.currentItem.gameObject.activeSelf && Calibration.positiveButtonPressedAny) 
								|| Calibration.isMouseDownInCollider(collider)
								|| menuItemPlayer.controller.isButtonDown("leftBumper") 
								|| menuItemPlayer.controller.getValue("leftTrigger") > 0.5f
								|| menuItemPlayer.controller.isButtonDown("rightBumper")
								|| menuItemPlayer.controller.getValue("rightTrigger") > 0.5f )
							{
								menu.menuPlayerAlreadyShotHook = true;
								menuItemPlayer.blueButtonWasPressedZeroTime = Time.realtimeSinceStartup;
								menuItemPlayer.blueButtonWasPressed = true;
								
								menuItemPlayer.redButtonWasPressedZeroTime = Time.realtimeSinceStartup;
								menuItemPlayer.redButtonWasPressed = true;
								
								
								menuItemPlayer.hookScriptRed.fireOrAttach();
								menuItemPlayer.hookScriptBlue.fireOrAttach();
							}
						}
					}
				}
				
				// animating hair length
				
				if(hairLengthAnimation != null)
				{
					// The limit is tested before each step, so the timer can end up to one frame
					// past 0.6 or slightly below 0.
					if(isSelected)
					{
						if(animatedHairTime < 0.6f)
						{
							animatedHairTime += Time.deltaTime;
						}
					}else{
						if(animatedHairTime >= 0.0f)
						{
							animatedHairTime -= Time.deltaTime;
						}
					}
					
					
					if(stickyCircleObject)
					{
						if(stickyCircle)
						{
							stickyCircle.setHairLength(hairLengthAnimation.Evaluate(animatedHairTime));
						}else if(stickyCirclePassthrough)
						{
							stickyCirclePassthrough.setHairLength(hairLengthAnimation.Evaluate(animatedHairTime));
						}
					}
					
					// Selected hair follows the curve, while unselected hair shrinks by 2 per
					// second from its last length instead of replaying the curve backwards.
					if(meshHair1)
					{
						if(isSelected)
						{
							setMeshHairLength(hairLengthAnimation.Evaluate(animatedHairTime));
						}else{
							setMeshHairLength(hairLength-Time.deltaTime*2.0f);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Last length passed to setMeshHairLength; Update subtracts from it each frame to shrink
		/// unselected hair.
		/// </summary>
		private float hairLength;
		/// <summary>
		/// Sets each hair fade to original times (4 - 4 * length): length 0 gives four times the
		/// original, 0.75 gives the original, and 1 gives zero. All four hair objects turn off at
		/// length 0 or less and back on above 0, judged by hair1's active state alone.
		/// </summary>
		public void setMeshHairLength(float length)
		{
			hairLength = length;
			
			// no material, no render
			if(meshHairMaterial1 == null)
			{
				// No hair was found in Start, so only the length is recorded.
				return;
			}
			meshHairMaterial1.SetFloat("fade", originalHairFade1*(4.0f-4.0f*hairLength));
			meshHairMaterial2.SetFloat("fade", originalHairFade2*(4.0f-4.0f*hairLength));
			meshHairMaterial3.SetFloat("fade", originalHairFade3*(4.0f-4.0f*hairLength));
			meshHairMaterial4.SetFloat("fade", originalHairFade4*(4.0f-4.0f*hairLength));

			
			if(length <= 0 && meshHair1Ob.activeSelf)
			{
				meshHair1Ob.SetActive(false);
				meshHair2Ob.SetActive(false);
				meshHair3Ob.SetActive(false);
				meshHair4Ob.SetActive(false);	
				
			}else if(length > 0 && !meshHair1Ob.activeSelf){
				meshHair1Ob.SetActive(true);
				meshHair2Ob.SetActive(true);
				meshHair3Ob.SetActive(true);
				meshHair4Ob.SetActive(true);	
				
			}
			
		}
		
		/// <summary>
		/// lateupdate stuff
		/// </summary>
		public virtual void LateUpdate(){


			// Only the menu's current item reacts to input, and only while the menu allows
			// selection; any other item that still has isSelected set is deselected in the else
			// branch.
			if(menu && menu.currentItem == this && menu.selectEnabled ){

				// justBecameSelected runs once on the transition; selected then runs every frame,
				// and subclasses use it for live updates.
				if(!isSelected){
					justBecameSelected();
				}
				selected();
				// The hold-shooting setup is skipped when the options menu was the last loaded
				// scene.
				if(menuItemPlayer && isMenuTemplate && GlobalPersistent.instance.lastLoadedScene!= "OptionsMenu" )
				{
					
					// shouldHoldShooting is part of this test, so once it is set the block repeats
					// every frame; its start time is stamped only on the first frame.
					if((menuItemPlayer.controller && 
						(menuItemPlayer.controller.buttonPressed("leftBumper") || 
					  	menuItemPlayer.controller.getValue("leftTrigger") > 0.5f ||
					  	menuItemPlayer.controller.buttonPressed("rightBumper")  ||
					 	menuItemPlayer.controller.getValue("rightTrigger") > 0.5f)) ||
						Calibration.isMouseDownInCollider(collider) ||
						Calibration.positiveButtonPressedAny ||
						menuItemPlayer.shouldHoldShooting ){

							if(!menuItemPlayer.shouldHoldShooting){
								menuItemPlayer.shouldHoldShooting = true;
								menuItemPlayer.shouldHoldShootingZeroTime = Time.time;
							}
						

							// The red press time is restamped only while redWasFalse is set, but
							// the pressed flag is set on every pass.
							if(menuItemPlayer.redWasFalse){
								menuItemPlayer.redButtonWasPressedZeroTime = Time.realtimeSinceStartup;
							}
							menuItemPlayer.redButtonWasPressed = true;
					}
				
					// Mirrors the red block for the blue side, using the same inputs in a
					// different order.
					if((menuItemPlayer.controller && 
						(menuItemPlayer.controller.buttonPressed("rightBumper") || 
					  	menuItemPlayer.controller.getValue("rightTrigger") > 0.5f ||
					  	menuItemPlayer.controller.buttonPressed("leftBumper")  ||
					 	menuItemPlayer.controller.getValue("leftTrigger") > 0.5f)) ||
						Calibration.isMouseDownInCollider(collider) ||
						Calibration.positiveButtonPressedAny ||
						menuItemPlayer.shouldHoldShooting ){

							if(!menuItemPlayer.shouldHoldShooting){
								menuItemPlayer.shouldHoldShooting = true;
								menuItemPlayer.shouldHoldShootingZeroTime = Time.time;
							}
					

							if(menuItemPlayer.blueWasFalse){
								menuItemPlayer.blueButtonWasPressedZeroTime = Time.realtimeSinceStartup;
							}
							menuItemPlayer.blueButtonWasPressed = true;
					}
				}

				// Activation uses the same buttons but leaves out shouldHoldShooting, so it needs
				// an actual press or a held trigger on this frame.
				if(Calibration.positiveButtonPressedAny ||
					Calibration.isMouseDownInCollider(collider) ||
					(isMenuTemplate && menuItemPlayer && 
						(menuItemPlayer.controller.buttonPressed("rightBumper")  ||
					  	menuItemPlayer.controller.getValue("rightTrigger") > 0.5f ||
					  	menuItemPlayer.controller.buttonPressed("leftBumper") ||
					  	menuItemPlayer.controller.getValue("leftTrigger") > 0.5f)))
				{
					// individual fire animation
					if(Application.loadedLevelName == "MenuTemplate" && GlobalPersistent.instance.lastLoadedScene != "OptionsMenu" &&
						 (!GameObject.Find("MultiplayerGameOptionsMenu")) &&
						 (!GameObject.Find("Lobby")) 
						)
					{
						// A held trigger keeps asking; the wait already running hides the menu.
						if(menu.gameObject.activeSelf)
							StartCoroutine(waitABit());
					}else{
						// Outside the menu template, after the options menu, or while a
						// multiplayer options menu or lobby exists, the action runs at once with
						// no delay.
						activated();
					}
				}



				// Y on any device or on the keyboard triggers the secondary action, which by
				// default only plays the activation sound.
				if(Calibration.buttonPressedAny("y") || Input.GetKeyDown(KeyCode.Y ))
				{
					activatedSecondary();
				}
			}else{
				if(isSelected)
				{
					justBecameUnselected();
				}
			}
		}
		


		/// <summary>
		/// If an override skips base, isSelected never turns true and LateUpdate calls this again
		/// on every frame.
		/// </summary>
		public virtual void justBecameSelected()
		{
			isSelected = true;
			selectionChangeTime = Time.time;
			if(text)
			{
				text.color = selectedTint;
				
			}
			
			//SFX
			MasterAudio.FireCustomEvent("Menu Item Selected");
		}
		/// <summary>
		/// Restores the text color captured in Start and clears the flag, so the next selection
		/// goes through justBecameSelected again.
		/// </summary>
		public virtual void justBecameUnselected()
		{
			selectionChangeTime = Time.time;
			
			if(text)
			{
				text.color = originalTextColor;
				
			}
			isSelected = false;
		}

		/// <summary>
		/// Per-frame hook while this item is current; it does nothing here.
		/// </summary>
		public virtual void selected(){
		}

		/// <summary>
		/// The default action only plays the activation sound; subclasses call base to keep that
		/// sound, or leave it out.
		/// </summary>
		public virtual void activated(){
			//SFX
			MasterAudio.FireCustomEvent("Menu Item Activated");

		}
		
		public virtual void activatedSecondary(){	
			//SFX
			MasterAudio.FireCustomEvent("Menu Item Activated");
		}
		
		/// <summary>
		/// Hides the menu and cuts all four navigation links for 0.7 seconds so no other item can
		/// be reached, then restores both and calls activated. The links are copied into locals
		/// first because the fields are nulled during the wait.
		/// </summary>
		public IEnumerator waitABit()
		{
			menu.gameObject.SetActive(false);
			MenuItem oldUp = up;
			MenuItem oldDown = down;
			MenuItem oldLeft = left;
			MenuItem oldRight = right;
			
			up = null;
			down = null;
			left = null;
			right = null;
			
			yield return new WaitForSeconds(0.7f);

			
			up = oldUp;
			down = oldDown;
			left = oldLeft;
			right = oldRight;
			menu.gameObject.SetActive(true);
			
			activated();
		}
	}
}
