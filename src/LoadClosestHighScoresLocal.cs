/*
 * Shows a window of local high score rows around GameController's local player rank for the loaded
 * level. Names and times come from PlayerPrefs keys built from a prefix, the 0-based index and the
 * level name. Start finds the last stored index, clamps the window to 0 through that index while
 * shifting it so it keeps its size, and passes each filled slot to addRow.
 */
using UnityEngine;

public class LoadClosestHighScoresLocal : MonoBehaviour {
	
	public GameObject rowPrefab;
	
	public int numWorsePlayers;
	public int numBetterPlayers;
	
	// Use this for initialization
	void Start () {
		if(!GameController.instance)
			return;
		string loadedLevel = Application.loadedLevelName;
		int playerRank = GameController.instance.localPlayerRank;
		
		// This ends as the index before the first empty name. With no stored scores it becomes -1,
		// so the window loop never runs.
		int maxScoreIndex = 99;
		for(int i = 0; i < 99; i++) {
			string curName = PlayerPrefs.GetString("highScoreName" + i + (loadedLevel));
			if(curName == string.Empty) {
				maxScoreIndex = i-1;
				break;
			}
		}
		
		int minCheckRank = playerRank - numBetterPlayers;
		int extraAtBeginning = 0;
		if(minCheckRank < 0) {
			extraAtBeginning = -minCheckRank;
			minCheckRank = 0;
		}
		
		int maxCheckRank = playerRank + numWorsePlayers;
		int extraAtEnd = 0;
		if(maxCheckRank > maxScoreIndex) {
			extraAtEnd = maxCheckRank - maxScoreIndex;
			maxCheckRank = maxScoreIndex;
		}
		
		// Any overflow at one end moves the other end instead. With rank 1, 4 better, 4 worse and
		// last index 20, the start of -3 gives 3 extra, so the window is 0..8. With rank 18 and
		// last index 19, the window becomes 11..19.
		minCheckRank = Mathf.Max(minCheckRank - extraAtEnd, 0);
		maxCheckRank = Mathf.Min(maxCheckRank + extraAtBeginning, maxScoreIndex);
	
		for(int i=minCheckRank, realI=0; i <= maxCheckRank ; i ++, realI++) {
			
			string playerName = PlayerPrefs.GetString("highScoreName" + i + (loadedLevel));
			
			if(string.IsNullOrEmpty(playerName))
				continue;
			
			float raceTime = PlayerPrefs.GetFloat("highScore" + i + (loadedLevel));
			
			addRow(playerName, raceTime, i, realI, i == playerRank);
		}
	}
	
	/// <summary>
	/// rank is 0-based and shown plus one. pos sets the local height to -1.5 - 2 * pos.
	/// </summary>
	void addRow(string playerName, float raceTime, int rank, int pos, bool isBold=false) {
		string rowRank = "#" + (rank + 1);
		
		GameObject ObjectClone = Instantiate(rowPrefab) as GameObject;
		ObjectClone.transform.parent = transform;
		ObjectClone.transform.localPosition = (Vector3.down) * 1.5f - Vector3.up * pos * 2.0f;
		
		ObjectClone.transform.FindChild("Rank").GetComponent<TextMesh>().text = rowRank;
		ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().text = playerName.Substring(0, Mathf.Min(18, playerName.Length));
		ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>().text = Util.formatTime(raceTime, true, true); 
		
		if(isBold) {
			ObjectClone.transform.FindChild("Rank").GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
			ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
			ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
		}
	}
}
