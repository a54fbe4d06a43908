/*
 * Lists saved playback folders as selectable menu rows. Start reads the subfolders of the playback
 * directory, and buildRows turns each into a row, stacked downward and chained into up/down
 * navigation that wraps through the Back and Refresh items. Update acts on the positive button: a
 * lobby row saves its folder path as ghostFile, Refresh saves "null" and raises the refresh flag
 * on GameList's GhostMenu, and Back returns to the scene named by Back's value, as the negative
 * button also does.
 */
using UnityEngine;
using System.IO;
using System;

public class GhostMenu : MonoBehaviour
{
	string[] folders;
	public bool refresh = false;
	bool refreshing = false;
	
	public GameObject rowPrefab;
	
	public Calibration buttons;
	public MenuSelect menu;
	
	Whale.MenuItem back;
	
	GameObject pressPlayToJoin;
	
	void Start ()
	{
		// Without the folder (no run saved yet) there is nothing to list.
		folders = Directory.Exists("c:\\ropeHookPlaybacks\\") ? Directory.GetDirectories("c:\\ropeHookPlaybacks\\", "*") : new string[0];
		Debug.Log("filescount " + folders.Length);
		
		if(GameObject.Find("Back"))
		{
			back = GameObject.Find("Back").GetComponent<Whale.MenuItem>();
		}
		
		
		buildRows();
	}
	
	void buildRows()
	{
		// With no folders, no rows are made and the Back and Refresh links stay as the scene set
		// them.
		if(folders.Length > 0)
		{
			refreshing = false;
			GameObject previous = null;
			
			for(int i = 0; i < folders.Length; i++ )
			{
				GameObject playerChoice = (GameObject)Instantiate(rowPrefab, transform.position, Quaternion.identity);	
				
				Transform[] playerChoiceChildren= playerChoice.GetComponentsInChildren<Transform>(true);
				
				foreach (Transform child in playerChoiceChildren)
				{
					// Every child of the row, including inactive ones, goes on the Menu layer.
					child.gameObject.layer = LayerMask.NameToLayer("Menu");
				}
				
				Whale.MenuItem current = playerChoice.GetComponent<Whale.MenuItem>();
				
				// The row keeps its full folder path, which Update saves as ghostFile when the row
				// is chosen.
				current.value = folders[i];
				
				if(previous != null)
				{
						current.up = previous.GetComponent<Whale.MenuItem>();
						previous.GetComponent<Whale.MenuItem>().down = current;
				}
				
				// The first and last rows close the loop. With three folders, Back and Refresh
				// point down to row 0 and up to row 2, row 0 points up to Back, and row 2 points
				// down to Back; a single row gets both ends.
				if(i == 0)
				{
					current.up = GameObject.Find("Back").GetComponent<Whale.MenuItem>();
					
					GameObject.Find("Back").GetComponent<Whale.MenuItem>().down = current;
					GameObject.Find("Refresh").GetComponent<Whale.MenuItem>().down = current;
				}
				if(i == folders.Length -1)
				{
					current.down = GameObject.Find("Back").GetComponent<Whale.MenuItem>();
					GameObject.Find("Back").GetComponent<Whale.MenuItem>().up = current;
					GameObject.Find("Refresh").GetComponent<Whale.MenuItem>().up = current;
				}
				
				playerChoice.transform.parent = transform;
				// Rows sit 2.25 units apart below the parent, so row 3 lands at y = -6.75.
				playerChoice.transform.localPosition = Vector3.zero - (Vector3.up * i * 2.25f);
				
				// A folder's file ending in "-player.txt" has a name of at least four dash-separated
				// parts; token 1 is the name, 2 the type and 3 the map. A folder without one keeps
				// its row's labels blank.
				string[] metafile = Directory.GetFiles(folders[i], "*-player.txt");
				if(metafile.Length == 0)
				{
					previous = playerChoice;
					continue;
				}
				// Only the file name is split, so a dash in the folder path shifts no token.
				string[] tokens = Path.GetFileName(metafile[0]).Split('-');
				
				playerChoice.transform.FindChild("Name").GetComponent<TextMesh>().text = tokens[1];
				playerChoice.transform.FindChild("Players").GetComponent<TextMesh>().text = null;
				playerChoice.transform.FindChild("Map").GetComponent<TextMesh>().text = tokens[3];
				playerChoice.transform.FindChild("Type").GetComponent<TextMesh>().text = tokens[2];
				
				previous = playerChoice;
			}
		}
	}
	
	void Update ()
	{
		if(buttons.positiveButtonPressed)
		{
			if(menu.currentItem.tag == "Lobby Menu Item")
			{
				PlayerPrefs.SetString("ghostFile", menu.currentItem.value);
				PlayerPrefs.Save();
				
				if(GameObject.Find("MenuMusic"))
					Destroy(GameObject.Find("MenuMusic"));
			}
			else if(menu.currentItem.name == "Refresh")
			{
				PlayerPrefs.SetString("ghostFile", "null");
				GameObject.Find("GameList").GetComponent<GhostMenu>().refresh = true;
			}
			else if(menu.currentItem.name == "Back")
			{
				goBack();
			}
		}
		
		if(back && buttons.negativeButtonPressed)
		{
			goBack();
		}
	}
	
	/// <summary>
	/// The parent object is destroyed before back.value is loaded additively; back is set in Start
	/// only when an object named Back exists.
	/// </summary>
	void goBack()
	{
		if(transform.parent.gameObject)
		{
			Destroy(transform.parent.gameObject);
		}
		
		Application.LoadLevelAdditive(back.value);	
	}
}
