/*
 * Returns to sceneName from a sub-menu. It loads that scene additively, destroys this item's
 * parent and records the scene on GlobalPersistent. Update watches the negative button on any
 * device; with a sticky circle it selects itself, aims and fires the player's hooks, and delays
 * through waitABit, while without one it goes back at once.
 */
using UnityEngine;
using System.Collections;

namespace Whale{
	public class MenuItemGoBack : MenuItem {
		
		public string sceneName; // scene to load
		
		public override void Update ()
		{
			
			// shoot options button to go back
			if(Calibration.negativeButtonPressedAny)
			{
				// This path forces this item to be the selection so LateUpdate treats it as
				// current; the base Update is skipped on this frame.
				if(stickyCircleObject)
				{
					menu.currentItem.isSelected = false;
					isSelected = true;
					menu.selectItem(this);
					
					if(menuItemPlayer)
					{
						menuItemPlayer.shouldHoldShooting = true;
						menuItemPlayer.shouldHoldShootingZeroTime = Time.time;
						
						Vector2 aimDirection;
						
						aimDirection = stickyCircleObject.transform.position-menuItemPlayer.transform.position;
						aimDirection.Normalize();
						// Both arms and both guns are moved one unit from the player toward the
						// sticky circle, and the gun balls are refreshed to follow.
						Vector3 armPosition  = new Vector3(menuItemPlayer.transform.position.x + aimDirection.x*1.0f, menuItemPlayer.transform.position.y+ aimDirection.y*1.0f, 0);
						
						menuItemPlayer.redGunArm.transform.position = armPosition;
						menuItemPlayer.blueGunArm.transform.position = armPosition;
						menuItemPlayer.redGun.transform.position = armPosition;
						menuItemPlayer.blueGun.transform.position = armPosition;
						
						menuItemPlayer.blueGunBall.update();
						menuItemPlayer.redGunBall.update();

						// Fires only if no item has fired this menu's hooks yet, sharing the flag
						// that MenuItem.Update sets.
						if(!menu.menuPlayerAlreadyShotHook)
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
					
					
					// waitABit ends by calling activated, which here calls goBack.
					StartCoroutine(waitABit());
				}else{
					goBack();
				}
			}else
			{
				// Normal aiming and hair animation run only on frames without a back press.
				base.Update();
			}
			
		}

		private void LateUpdate () {
			
			
			base.LateUpdate();
			
			 
		}
		
		public override void activated ()
		{
			goBack();
		}
		
		//go back to the previous scene
		public virtual void goBack(){
			
			
			// Going back always clears the campaign flag.
			PlayerPrefs.DeleteKey("CampaignMode");
			PlayerPrefs.Save();
			
			//SFX
			MasterAudio.FireCustomEvent("Menu Back");
			StartCoroutine(loadLevelAdditiveAsync(sceneName));
		}
		
		//async loads a new scene
		IEnumerator loadLevelAdditiveAsync(string level){
			
			// The additive load starts before the parent is destroyed, and the Destroy takes
			// effect only at the end of the frame.
			AsyncOperation async = Application.LoadLevelAdditiveAsync(level);
			
			//destroy current scene (options or whatever), now that the next scene is loadd
			Destroy(transform.parent.gameObject);
			
			//remember last loaded scene
			GlobalPersistent.instance.lastLoadedScene = level;
			

			// Wait until scene is instantiated
			yield return async;
			
		}
	}
}
