using UnityEngine;
using System.Collections;
using System.Globalization;
using Whale;

public class LoadGlobalHighScores : MonoBehaviour {
	
	public GameObject rowPrefab;
	public MenuSelect menuSelect;
	public GameObject separator;
	
	private MenuItem lastMenuItem;
	
	// Use this for initialization
	private IEnumerator Start () {
		if(GlobalPersistent.instance.analyticsEnabled == false)
			yield break;
		WWWForm form = new WWWForm();
		
		form.AddField("ip", Network.player.ipAddress);
		
		form.AddField( "name", PlayerPrefs.GetString("playerName", "J. Doe") );
		form.AddField( "level", PlayerPrefs.GetString("selectedLevel") );
		WWW w = new WWW( "http://fenteza.com/services/getHighScoreList.php", form );
		yield return w;

		if (!string.IsNullOrEmpty(w.error)) {
			print( w.error );
		} else {
			
			string[] rows = w.text.Split ('\n');
			string[] playerRow = null;
			int playerRank;
			// An empty player line sets the rank to int.MaxValue. No row is then bolded, and
			// because playerRow stays null, none of the branches below add anything.
			if (string.IsNullOrEmpty(rows[1])) {
				playerRank = int.MaxValue;
			} else {
				playerRow = rows[1].Split (',');
				playerRank = int.Parse(playerRow[4]);
			}
			
			for(int i=3, realI=0; i < Mathf.Min(rows.Length, 13) ; i ++, realI++) {
				if(string.IsNullOrEmpty(rows[i]))
					continue;
				
				string[] row = rows[i].Split(',');
				addRow(row, realI, playerRank);
			}
			
			if(playerRank == 11) {
				
				addRow(playerRow, 10, playerRank);
				
				if(!string.IsNullOrEmpty(rows[2])) {
					string[] row = rows[2].Split(',');
					addRow(row, 11, playerRank);
				}
				
			} else if(playerRank == 12) {
				
				string[] row = rows[0].Split(',');
				addRow(row, 10, playerRank);
				
				addRow(playerRow, 11, playerRank);
				
				if(!string.IsNullOrEmpty(rows[2])) {
					row = rows[2].Split(',');
					addRow(row, 12, playerRank);
				}
				
			} else if(playerRank >= 13 && playerRow != null) {
				
				separator.SetActive(true);
				
				string[] row = rows[0].Split(',');
				addRow(row, 10.5f, playerRank);
				
				addRow(playerRow, 11.5f, playerRank);
				
				if(!string.IsNullOrEmpty(rows[2])) {
					row = rows[2].Split(',');
					addRow(row, 12.5f, playerRank);
				}
			}
		}
	}
	
	
	void addRow(string[] row, float i, int playerRank) {
		string playerName = row[2];
		float raceTime = float.Parse(row[3], CultureInfo.InvariantCulture);
		string rank = "#" + row[4];
		int intRank = int.Parse(row[4]);
		
		GameObject ObjectClone = Instantiate(rowPrefab) as GameObject;
		
		ObjectClone.transform.parent = transform;
		ObjectClone.transform.localPosition = (Vector3.down * 2) - Vector3.up * i * 2;
		
		ObjectClone.transform.FindChild("Rank").GetComponent<TextMesh>().text = rank;
		ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().text = playerName.Substring(0, Mathf.Min(18, playerName.Length));
		ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>().text = Util.formatTime(raceTime, true, true); 
		
		if(intRank == playerRank) {
			ObjectClone.transform.FindChild("Rank").GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
			ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
			ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
		}
		
		MenuItem menuItem = ObjectClone.GetComponent<MenuItem>();
		
		// Slot 0 has to be the first row added. It becomes MenuSelect's start and current item,
		// and every later call links to the lastMenuItem left by the call before it.
		if(i == 0) {
			menuSelect.startItem = menuItem;
			menuSelect.currentItem = menuSelect.startItem;
			StartCoroutine(selectInAMoment(menuItem));
		} else {
			lastMenuItem.down = menuItem;
			menuItem.up = lastMenuItem;
		}
		menuItem.value = row[0] + "_" + row[1];
		lastMenuItem = menuItem;
	}
	
	/// <summary>
	/// Waits until the end of the frame, then sets the first row as the current item on the
	/// MenuSelect of the object named Selection and calls updateTarget.
	/// </summary>
	IEnumerator selectInAMoment(MenuItem firstRowMenuItem) {
		yield return new WaitForEndOfFrame();
		GameObject.Find("Selection").GetComponent<MenuSelect>().currentItem = firstRowMenuItem;
		GameObject.Find("Selection").GetComponent<MenuSelect>().updateTarget();
	}
}
