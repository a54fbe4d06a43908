/*
 * Lists up to ten local high scores for the level stored in the selectedLevel preference. Each
 * slot's time and name are read from PlayerPrefs, and one row is built for each non-empty name.
 */
using UnityEngine;

public class LoadLocalHighScores : MonoBehaviour {
	
	public GameObject rowPrefab;
	
	// Use this for initialization
	void Start () {
		Debug.Log("Start");
		// When no first time is stored, GetFloat returns the -1 default, so no rows are built.
		if(PlayerPrefs.GetFloat("highScore0" + (PlayerPrefs.GetString("selectedLevel")), -1) == -1)
			return;
			
		for(int i=0;i<10; i ++) {
			
			float raceTime = PlayerPrefs.GetFloat("highScore" + i + (PlayerPrefs.GetString("selectedLevel")));
		
			string playerName = PlayerPrefs.GetString("highScoreName" + i + (PlayerPrefs.GetString("selectedLevel")));
			
			if(playerName == string.Empty)
				continue;
			
			addRow(playerName, raceTime, i);
		}
	}
	
	/// <summary>
	/// Rows are placed by rank at height -1 - 2 * rank, so skipped slots leave gaps. Every row
	/// whose name matches the stored player name is bolded.
	/// </summary>
	void addRow(string playerName, float raceTime, int intRank) {
		string rank = "#" + (intRank+1).ToString();
		
		GameObject ObjectClone = Instantiate(rowPrefab) as GameObject;
		ObjectClone.transform.parent = transform;
		ObjectClone.transform.localPosition = (Vector3.down) * 1.0f - Vector3.up * intRank * 2.0f;
		
		ObjectClone.transform.FindChild("Rank").GetComponent<TextMesh>().text = rank;
		ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().text = playerName.Substring(0, Mathf.Min(18, playerName.Length));
		ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>().text = Util.formatTime(raceTime, true, true); 
		
		if(playerName == PlayerPrefs.GetString("playerName", "J. Doe")) {
			ObjectClone.transform.FindChild("Rank").GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
			ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
			ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
		}
	}
}
