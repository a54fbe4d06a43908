/*
 * Lists joinable network games from the master server as a vertical menu. Start points
 * MasterServer at a fixed address, hides the join prompt, fills a map from level scene names to
 * display names and sets refresh. Update then clears old rows, requests the host list and polls it
 * every frame until hosts arrive. Each host's comment is split into fields, filtered by version
 * and free slots, and turned into a row that is linked with the Refresh item into a wrap-around
 * list. The first row is selected at the end of the frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lobby : MonoBehaviour {
	public string gameName = "TwoHooks_Alpha";
	private HostData[] hostData;
	/// <summary>
	/// Setting this to true makes the next Update destroy the listed rows and request a new host
	/// list.
	/// </summary>
	public bool refresh = false;
	private bool refreshing = false;
	
	public Dictionary<string, string> friendlyLevelNames = new Dictionary<string, string>();
	
	public GameObject rowPrefab;
	public MenuSelect menu;
	
	private GameObject pressPlayToJoin;
	
	void Start () {
		pressPlayToJoin = GameObject.Find("PressPlayText");
		pressPlayToJoin.renderer.enabled = false;
		refresh = true;
		MasterServer.ipAddress = "203.0.113.10";
		
		friendlyLevelNames["1025"] = "Disappear";
		friendlyLevelNames["Battle"] = "Climb";
		friendlyLevelNames["BlackHole"] = "Black Hole";
		friendlyLevelNames["Bounce"] = "Bounce";
		friendlyLevelNames["BounceIndieMegabooth"] = "Bounce";
		friendlyLevelNames["Cross"] = "Cross";
		friendlyLevelNames["MovingDeath"] = "Rolling Death";
		friendlyLevelNames["TutorialAgain"] = "Level 1";
		friendlyLevelNames["NewNewNewLevel2"] = "Long Ago";
		friendlyLevelNames["RealTwoFootballs"] = "Left and Right";
		friendlyLevelNames["TwoSides"] = "Two Sides";
		friendlyLevelNames["DemoLevel1"] = "Level 1";
		friendlyLevelNames["DemoLevel2"] = "Level 2";
		friendlyLevelNames["DemoLevel1Zeb"] = "Level 1";
		friendlyLevelNames["DemoLevel2Zeb"] = "Snakes";
		friendlyLevelNames["DemoLevel1Final"] = "Level 1";
		friendlyLevelNames["RockyHell"] = "Rocky Hell";
		friendlyLevelNames["BossLevel"] = "Boss";
		friendlyLevelNames["cooperativelevel"] = "Co-op";
		friendlyLevelNames["RockyBlackHole"] = "RockyBlackHole";
		friendlyLevelNames["ArenaLevel1PAX"] = "Cave Tree";
		friendlyLevelNames["DemoLevel2NewSwing"] = "Level 2";
		friendlyLevelNames["NewNewLevel3"] = "Plantsss";
		friendlyLevelNames["DemoLevel3Final"] = "Two Hooks";
	}

	void Update () {
		if (refresh) {
			GameObject[] lobbyMenuItems = GameObject.FindGameObjectsWithTag("Lobby Menu Item");
			for(int i = 0; i < lobbyMenuItems.Length; i ++) {
				Destroy(lobbyMenuItems[i]);
			}
			MasterServer.ClearHostList();
			MasterServer.RequestHostList(gameName);
			refresh = false;
			refreshing = true;
		}
 
		if (refreshing) {
			// Polling goes on every frame while the list is empty, so an empty server answer
			// leaves refreshing set.
			if (MasterServer.PollHostList().Length > 0) {
				refreshing = false;
				hostData = MasterServer.PollHostList();
				
				GameObject lastMenuItem = null;
				Whale.MenuItem firstMenuItem = null;
				
				int nonClosedCounter = 0;
				
				for (int i = 0; i < hostData.Length; i++) {
				
					if(hostData[i].comment == "Closed")
						continue;
				
					// Appending the guid puts it in split field 7. Fields 0 to 6 are read as level
					// name, game type index, the count shown before Kills or Points, team flag,
					// maximum players, connected players and version.
					hostData[i].comment += "-" + hostData[i].guid;
					
					string[] splitData = hostData[i].comment.Split(new char[] {'-'});
					if(splitData.Length < 7)
						continue;
					
					int version;
					if(!int.TryParse(splitData[6], out version) || version != GlobalPersistent.VERSION)
						continue;
					
					int connectedPlayers;
					int maxPlayers;
					if(!int.TryParse(splitData[5], out connectedPlayers) || !int.TryParse(splitData[4], out maxPlayers))
						continue;
					
					// Hides games without room for every local input device, counting at least one
					// device. With 3 of 4 connected and 2 devices, 5 > 4, so the game is skipped.
					if(connectedPlayers + Mathf.Max(InControl.InputManager.Devices.Count, 1) > maxPlayers)
						continue;
					
					int gameTypeIndex;
					int teamFlag;
					if(!int.TryParse(splitData[1], out gameTypeIndex) || !int.TryParse(splitData[3], out teamFlag))
						continue;
					
					GameObject ObjectClone = Instantiate(rowPrefab, transform.position, Quaternion.identity) as GameObject;
					foreach(Transform t in ObjectClone.GetComponentsInChildren<Transform>(true)) {
						t.gameObject.layer = LayerMask.NameToLayer("Menu");
					}
					ObjectClone.layer = LayerMask.NameToLayer("MenuItem");
					Whale.MenuItem menuItem = ObjectClone.GetComponent<Whale.MenuItem>();
					menuItem.menu = menu;
					
					if(nonClosedCounter == 0)
						firstMenuItem = menuItem;
					
					menuItem.value = hostData[i].comment + "-" + hostData[i].guid;
					if(lastMenuItem != null) {
						menuItem.up = lastMenuItem.GetComponent<Whale.MenuItem>();
						lastMenuItem.GetComponent<Whale.MenuItem>().down = menuItem;
					}
					// Refresh links to both ends: it sits above the first row and below each newly
					// added row. After the loop, moving down from the last row returns to Refresh.
					if(nonClosedCounter == 0) {
						menuItem.up = GameObject.Find("Refresh").GetComponent<Whale.MenuItem>();
						GameObject.Find("Refresh").GetComponent<Whale.MenuItem>().down = menuItem;
					}
					
					menuItem.down = GameObject.Find("Refresh").GetComponent<Whale.MenuItem>();
					GameObject.Find("Refresh").GetComponent<Whale.MenuItem>().up = menuItem;
					
					ObjectClone.transform.parent = transform;
					// Rows step down 2.25 units each, and only hosts that passed the filters are
					// counted.
					ObjectClone.transform.localPosition = Vector3.zero - Vector3.up * 2.25f * nonClosedCounter;
					ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().text = hostData[i].gameName.Substring(0, Mathf.Min(14, hostData[i].gameName.Length));
					ObjectClone.transform.FindChild("Players").GetComponent<TextMesh>().text = splitData[5] + "/" + splitData[4];
					
					if(splitData.Length >= 3) {
						Debug.Log(splitData[0]);
						string mapName;
						if(!friendlyLevelNames.TryGetValue(splitData[0], out mapName))
							mapName = splitData[0];
						ObjectClone.transform.FindChild("Map").GetComponent<TextMesh>().text = mapName;
						// Type index 2 shows the count with Kills, 0 or 4 shows it with Points,
						// and any other index shows Story.
						if(gameTypeIndex == 2)
							ObjectClone.transform.FindChild("Type").GetComponent<TextMesh>().text = splitData[2] + " Kills";
						else if(gameTypeIndex == 0 || gameTypeIndex == 4)
							ObjectClone.transform.FindChild("Type").GetComponent<TextMesh>().text = splitData[2] + " Points";
						else
							ObjectClone.transform.FindChild("Type").GetComponent<TextMesh>().text = "Story";
						if(teamFlag == 0)
							ObjectClone.transform.FindChild("Team").GetComponent<TextMesh>().text = "No";
						else
							ObjectClone.transform.FindChild("Team").GetComponent<TextMesh>().text = "Yes";
					}
					
					lastMenuItem = ObjectClone;
					nonClosedCounter++;
				}
				
				if(nonClosedCounter != 0)
					StartCoroutine(selectInAMoment(firstMenuItem));
			}
		}
		
		// The join prompt is visible only while the current menu item is tagged Lobby Menu Item.
		if(menu.currentItem) {
			pressPlayToJoin.renderer.enabled = menu.currentItem.tag == "Lobby Menu Item";
		}
		
	}
	
	/// <summary>
	/// Waits for the end of the frame, then selects the first row through the MenuSelect on the
	/// object named Selection.
	/// </summary>
	IEnumerator selectInAMoment(Whale.MenuItem firstRowMenuItem) {
		yield return new WaitForEndOfFrame();
		GameObject.Find("Selection").GetComponent<MenuSelect>().selectItem(firstRowMenuItem);
	}
}
