/*
 * Fills the host-game options screen from PlayerPrefs and writes the choices back. Start shows a
 * display name for selectedLevel, loads the game name, player count, goal and team. Depending on
 * gameType and isTeamOnly, it also hides option rows and relinks up and down around them.
 * savePrefs stores the values and marks the session as hosting.
 */
using UnityEngine;
using System.Collections.Generic;
using Whale;

public class MultiplayerGameOptionsMenu : MonoBehaviour
{
	public Calibration buttons;
	public Slider slider1;
	public Slider slider2;
	public MenuSelect teamSelector;
	public TextField nameField;
	MenuItem startGameButton;
	
	public GameObject points;
	
	public GameObject kills;
	
	string back;
	
	/// <summary>
	/// Maps scene names to display names. Dictionary.Add throws on a duplicate key, so each scene
	/// name can appear only once.
	/// </summary>
	public Dictionary<string, string> friendlyLevelNames = new Dictionary<string, string>();
	public TextMesh mapNameText;	

	void Start()
	{
		friendlyLevelNames.Add("1025", "Disappear");
		friendlyLevelNames.Add("Battle", "Climb");
		friendlyLevelNames.Add("BlackHole", "Black Hole");
		friendlyLevelNames.Add("Bounce", "Bounce");
		friendlyLevelNames.Add("BounceIndieMegabooth", "Bounce");
		friendlyLevelNames.Add("Cross", "Cross");
		friendlyLevelNames.Add("MovingDeath", "Rolling Death");
		friendlyLevelNames.Add("TutorialAgain", "Level 1");
		friendlyLevelNames.Add("NewNewNewLevel2", "Long Ago");
		friendlyLevelNames.Add("RealTwoFootballs", "Left and Right");
		friendlyLevelNames.Add("TwoSides", "Two Sides");
		friendlyLevelNames.Add("DemoLevel1", "Level 1");
		friendlyLevelNames.Add("DemoLevel2", "Level 2");
		friendlyLevelNames.Add("DemoLevel1Zeb", "Level 1");
		friendlyLevelNames.Add("DemoLevel2Zeb", "Snakes");
		friendlyLevelNames.Add("DemoLevel1Final", "Level 1");
		friendlyLevelNames.Add("RockyHell", "Rocky Hell");
		friendlyLevelNames.Add("BossLevel", "Boss");
		friendlyLevelNames.Add("cooperativelevel", "Co-op");
		friendlyLevelNames.Add("RockyBlackHole", "RockyBlackHole");
		friendlyLevelNames.Add("ArenaLevel1PAX", "Cave Tree");
		friendlyLevelNames.Add("DemoLevel2NewSwing", "Level 2");
		friendlyLevelNames.Add("NewNewLevel3", "Plantsss");
		friendlyLevelNames.Add("DemoLevel3Final", "Two Hooks");
	
		string selectedLevel = PlayerPrefs.GetString("selectedLevel", "Random");
		string friendlyName;
		// Unknown names, including the default "Random", are shown as they are.
		mapNameText.text = friendlyLevelNames.TryGetValue(selectedLevel, out friendlyName) ? friendlyName : selectedLevel;
	
		
		startGameButton = GameObject.Find("Start").GetComponent<MenuItem>();
		
		nameField.value = PlayerPrefs.GetString("playerName", "J. Doe")+"'s Game";
		slider1.value = PlayerPrefs.GetInt("maxPlayers", 4);
		slider2.value = PlayerPrefs.GetInt("gameGoesUntil", 5);
		int team = PlayerPrefs.GetInt("isTeam", 0);
		bool isTeamOnly = PlayerPrefs.GetInt("isTeamOnly", 0) == 1;
		// gameType 0 hides kills, 4 renames the deaths row to "Score", 2 hides points, and 3 hides
		// MenuItem3. Any other value changes nothing and leaves back unset.
		if(PlayerPrefs.GetInt("gameType") == 0)
		{
			kills.SetActive(false);
			back = "ArenaMaps";
		}
		else if(PlayerPrefs.GetInt("gameType") == 4)
		{
			GameObject.Find("MenuItemDeaths").GetComponent<TextMesh>().text = "Score";
			back = "BasketballMaps";
		}
		else if(PlayerPrefs.GetInt("gameType") == 2)
		{
			points.SetActive(false);
			back = "DeathMatchMaps";
		}
		else if(PlayerPrefs.GetInt("gameType") == 3)
		{
			GameObject.Find("MenuItem3").SetActive(false);
			
			if(!isTeamOnly)
			{
				// With MenuItem3 hidden, MenuItem2 links down to MenuItem4, or straight to Start
				// when team-only mode will hide MenuItem4 too.
				MenuItem downFrom2 = GameObject.Find("MenuItem2").GetComponent<MenuItem>();;
				MenuItem upFrom4 = GameObject.Find("MenuItem4").GetComponent<MenuItem>();
				downFrom2.down = upFrom4;
				upFrom4.up = downFrom2;
			}
			else
			{
				MenuItem downFrom2 = GameObject.Find("MenuItem2").GetComponent<MenuItem>();;
				downFrom2.down = startGameButton;
				startGameButton.up = downFrom2;
			}
			
			back = "RaceMaps";
		}
		
		if(isTeamOnly)
		{
			GameObject.Find("MenuItem4").SetActive(false);
			// GameObject.Find does not return inactive objects, and MenuItem3 was already
			// deactivated for gameType 3, so it is looked up only for the other types.
			if(PlayerPrefs.GetInt("gameType") != 3)
			{
				MenuItem downFrom3 = GameObject.Find("MenuItem3").GetComponent<MenuItem>();;
				downFrom3.down = startGameButton;
				startGameButton.up = downFrom3;
			}
		}
		
		// The saved team number picks the item at that position along the team selector's right
		// chain.
		teamSelector.selectX( team );
	}
	
	public void savePrefs()
	{
		
		if(PlayerPrefs.GetInt("gameType") != 3)
			PlayerPrefs.SetInt("gameGoesUntil", Mathf.Max((int)slider2.value, 5));
		// The selected item's value must parse as an integer, or int.Parse throws.
		PlayerPrefs.SetInt("isTeam", int.Parse(teamSelector.currentItem.value));
		
		PlayerPrefs.SetString("multiplayerGameName", nameField.value);
		PlayerPrefs.SetInt("maxPlayers", (int)slider1.value);
		
		// Marks this session as hosting and clears the join and single-player flags.
		PlayerPrefs.SetInt("hostMultiplayer", 1);
		PlayerPrefs.DeleteKey("joinMultiplayer");
		PlayerPrefs.DeleteKey("isSinglePlayer");
		
		PlayerPrefs.Save();
	}
}
