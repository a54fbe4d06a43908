/*
 * Posts the finished race's time, the level and the player name to a high score service as a form,
 * then builds a short table of rows around the player's rank from the newline-separated reply.
 * Start runs as a coroutine and returns early when there is no GameController or when analytics
 * are off. The first reply line holds the player's rank. The chosen lines are split on commas and
 * passed to addRow, which places and fills a clone of rowPrefab under this object and highlights
 * the player's own row.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class LoadClosestHighScoresGlobal : MonoBehaviour {
	
	public GameObject rowPrefab;
	
	// Use this for initialization
	private IEnumerator Start () {
		if(GameController.instance == null)
			yield break;
		if(GlobalPersistent.instance.analyticsEnabled == false)
			yield break;
		WWWForm form = new WWWForm();
		
		form.AddField("ip", Network.player.ipAddress);
		
		form.AddField( "name", PlayerPrefs.GetString("playerName", "J. Doe") );
		form.AddField( "level", PlayerPrefs.GetString("selectedLevel") );
		// The invariant culture keeps the decimal separator a period on every device locale, which
		// matches the invariant float.Parse of times in addRow.
		form.AddField( "raceTime", GameController.instance.finalGameTime.ToString(CultureInfo.InvariantCulture) );
		form.AddField( "numTopScores", 5);
		form.AddField( "numWorsePlayers", 4 );
		form.AddField( "numBetterPlayers", 4 );
		
		print(Network.player.ipAddress);
		print(PlayerPrefs.GetString("playerName", "J. Doe"));
		print(PlayerPrefs.GetString("selectedLevel"));
		print(GameController.instance.finalGameTime.ToString());
		
		WWW w = new WWW( "http://fenteza.com/services/getMiniHighScoreList.php", form );
		yield return w;

		// When the request reports an error, the error is printed and no rows are built.
		if (!string.IsNullOrEmpty(w.error)) {
			print( w.error );
		} else {
			Debug.Log(w.text);
			string[] rows = w.text.Split ('\n');
			int playerRank = int.Parse(rows[0]);
			
			
			if(playerRank < 4) {
				for(int i=10, realI=0; i < rows.Length ; i ++, realI++) {
					if(string.IsNullOrEmpty(rows[i]))
						continue;
					string[] row = rows[i].Split(',');
					addRow(row, realI, playerRank);
				}
			} else {
				if(string.IsNullOrEmpty(rows[7])) {
					Debug.Log("A");
					for(int i=2, realI=0; i < 7 ; i ++, realI++) {
						if(string.IsNullOrEmpty(rows[i]))
							continue;
						string[] row = rows[i].Split(',');
						addRow(row, realI, playerRank);
					}
				} else if(string.IsNullOrEmpty(rows[8])) {
					Debug.Log("B");
					for(int i=3, realI=0; i < 8 ; i ++, realI++) {
						if(string.IsNullOrEmpty(rows[i]))
							continue;
						string[] row = rows[i].Split(',');
						addRow(row, realI, playerRank);
					}
				} else {
					Debug.Log("C");
					for(int i=3, realI=0; i < 8 ; i ++, realI++) {
						if(string.IsNullOrEmpty(rows[i]))
							continue;
						string[] row = rows[i].Split(',');
						addRow(row, realI, playerRank);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Takes the name from field 2, the time from field 3 and the rank from field 4 of a
	/// comma-split reply line. Slot i sets the local height to -1.5 - 2i, so slot 2 sits at -5.5.
	/// </summary>
	void addRow(string[] row, float i, int playerRank) {
		string playerName = row[2];
		float raceTime = float.Parse(row[3], CultureInfo.InvariantCulture);
		string rank = "#" + row[4];
		int intRank = int.Parse(row[4]);
		
		GameObject ObjectClone = Instantiate(rowPrefab) as GameObject;
		ObjectClone.transform.parent = transform;
		ObjectClone.transform.localPosition = (Vector3.down) * 1.5f - Vector3.up * i * 2.0f;
		
		ObjectClone.transform.FindChild("Rank").GetComponent<TextMesh>().text = rank;
		ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().text = playerName.Substring(0, Mathf.Min(18, playerName.Length));
		ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>().text = Util.formatTime(raceTime, true, true); 
		
		// A row whose rank equals the player's rank is bolded, and each of its three texts grows
		// by 0.1 in character size.
		if(intRank == playerRank) {
			TextMesh rankTextMesh = ObjectClone.transform.FindChild("Rank").GetComponent<TextMesh>();
			TextMesh timeTextMesh = ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>();
			TextMesh nameTextMesh = ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>();
			rankTextMesh.fontStyle = FontStyle.Bold;
			timeTextMesh.fontStyle = FontStyle.Bold;
			nameTextMesh.fontStyle = FontStyle.Bold;
			rankTextMesh.characterSize = rankTextMesh.characterSize + 0.1f;
			timeTextMesh.characterSize = timeTextMesh.characterSize + 0.1f;
			nameTextMesh.characterSize = nameTextMesh.characterSize + 0.1f;
		}
	}
}
