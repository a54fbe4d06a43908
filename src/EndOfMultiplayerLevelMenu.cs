/*
 * Shows the end-of-match menu for multiplayer games. Each frame it hides the menu unless the
 * shared GameController reports a finished multiplayer game. On the first frame it finds the menu
 * hidden, it records the time, titles the menu win or lose for the first local player and shows
 * the background. After 1.5 seconds, a positive button or a click on the current item calls
 * exitGame(false) when that item is named "Exit".
 */
using UnityEngine;

public class EndOfMultiplayerLevelMenu : MonoBehaviour
{	
	public GameObject endOfMultiplayerMenu;
	public GameObject background;
	
	private GameController gameController;
	public MenuSelect menuSelect;
	public Calibration buttons;
	public TextMesh titleText;
	
	public float startTime;
	
	// Use this for initialization
	void Start ()
	{
		gameController = GameController.instance;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!gameController || !gameController.gameOver || gameController.isSinglePlayer)
		{	
			endOfMultiplayerMenu.SetActive(false);
			return;
		}
		
		if(!endOfMultiplayerMenu.activeSelf)
		{
			startTime = Time.time;
			
			titleText.text = "You Lose!";	
			GameController.instance.titleGUITextOutline.updateOutline();
			
			// In team games, sharing the winner's team counts as a win; otherwise only being the
			// winner does.
			if((gameController.isTeam && Player.localPlayers[0].team == gameController.winnerPlayer.team) || Player.localPlayers[0] == gameController.winnerPlayer)
			{
				titleText.text = "You Win!";	
				GameController.instance.titleGUITextOutline.updateOutline();
			}
			
			endOfMultiplayerMenu.SetActive(true);
			background.renderer.enabled = true;
		}
		
		if(Time.time - startTime > 1.5f)
		{
			if(Calibration.isPositiveButtonDownAny() || Calibration.isMouseDownInCollider(menuSelect.currentItem.collider))
			{
				if(menuSelect.currentItem.name == "Exit")
				{
					GameController.instance.exitGame(false);
				}
			}
		}
	}
}
