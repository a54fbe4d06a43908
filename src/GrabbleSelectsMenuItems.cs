using UnityEngine;

public class GrabbleSelectsMenuItems : MonoBehaviour {

	public MenuSelect menuSelect;
	public Player menuSelectingPlayer;
	
	Vector2 posTemp;
	Vector3 tempV;
	bool alreadyShotHook = false;
	
	bool isCenterAimGrabble;
	
	// Use this for initialization
	public GrabbleSelectsMenuItems (){
	
	}
	
	void  Start (){
		
	}
	
	// Update is called once per frame
	void  Update (){
		
	}
	
	/// <summary>
	/// Both hooks are fired together, red before blue.
	/// </summary>
	void  shootHooks (){
		
		menuSelectingPlayer.hookScriptRed.fireOrAttach();
		menuSelectingPlayer.hookScriptBlue.fireOrAttach();
		
	}
	
}
