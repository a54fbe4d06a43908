/*
 * Fills the results table for a finished match from GameController's players. Start hides the
 * columns that do not apply, copies the players into an array and orders it by the measure of the
 * game type. It then calls addRow for each player in that order, and addRow clones rowPrefab and
 * writes the player's stats in the player's colour. The SortBy comparers at the end express the
 * same orders as the inline delegates in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadMultiplayerGameStats : MonoBehaviour {
	
	public GameObject rowPrefab;
	
	// Use this for initialization
	void Start () {
		if(!GameController.instance)
			return;
		GameController gc = GameController.instance;
		
		// The Points column is shown only in Points and Basketball games; Time only in single player or Race.
		if(GameController.instance.gameType != GameType.Points && GameController.instance.gameType != GameType.Basketball)
			transform.FindChild("Points").gameObject.SetActive(false);
		// The Time column is kept in single player or in Race games, the same cases in which
		// addRow fills it.
		if(!GameController.instance.isSinglePlayer && GameController.instance.gameType != GameType.Race) {
			transform.FindChild("Time").gameObject.SetActive(false);
		}
		
		Player[] players = new Player[gc.players.Count];
		
		int pCounter = 0;
		foreach (Player p in gc.players) {
			players[pCounter] = p;
			pCounter ++;
		};
		
		// Negating CompareTo sorts in descending order, so the highest score, kill count or
		// dynamic points comes first, while deaths sort ascending. Array.Sort is not stable, so
		// tied players can appear in any order. Game types with no case keep collection order.
		switch(gc.gameType) {
			case GameType.Points:
				System.Array.Sort <Player>(players,
						delegate(Player player, Player otherPlayer)
						{return -player.score.CompareTo( otherPlayer.score ); }
					);
				break;
			case GameType.Basketball:
				System.Array.Sort <Player>(players,
						delegate(Player player, Player otherPlayer)
						{return -player.score.CompareTo( otherPlayer.score ); }
					);
				break;
			case GameType.Kills:
				System.Array.Sort <Player>(players,
						delegate(Player player, Player otherPlayer)
						{return -player.kills.CompareTo( otherPlayer.kills ); }
					);
				break;
			case GameType.Deaths:
				System.Array.Sort <Player>(players,
						delegate(Player player, Player otherPlayer)
						{return player.deaths.CompareTo( otherPlayer.deaths ); }
					);
				break;
			case GameType.DynamicPoints:
				System.Array.Sort <Player>(players,
						delegate(Player player, Player otherPlayer)
						{return -player.dynamicPoints.CompareTo( otherPlayer.dynamicPoints ); }
					);
				break;	
			case GameType.Race:
				
				// Race only swaps the winner into first place. The other players keep collection
				// order, except the one moved into the winner's old index. If no player equals
				// winnerPlayer, nothing moves.
				for(int i = 0; i < players.Length; i++) {
					if(players[i] == gc.winnerPlayer) {
						Player swap = players[0];
						players[0] = players[i];
						players[i] = swap;
					}
				}
				
				break;
		}
		
		
		for(int i = 0; i < players.Length; i++) {
			addRow(players[i], i);
		}
		
		
	}
	
	void addRow(Player player, int i) {
		// The row is created at world height 10 - 1.8i and then parented. Setting transform.parent
		// keeps the world position, so rows stack 1.8 units apart wherever this object sits.
		GameObject ObjectClone = Instantiate(rowPrefab, Vector3.up * 10 - Vector3.up * i * 1.8f, Quaternion.identity) as GameObject;
		ObjectClone.SetActive(true);
		ObjectClone.transform.parent = transform;
		ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().text = player.playerName.Substring(0, Mathf.Min(11, player.playerName.Length));
		ObjectClone.transform.FindChild("Name").GetComponent<TextMesh>().color = player.playerColor;
		if(GameController.instance.gameType == GameType.Points || GameController.instance.gameType == GameType.Basketball) {
			ObjectClone.transform.FindChild("Points").GetComponent<TextMesh>().text = player.score.ToString();
			ObjectClone.transform.FindChild("Points").GetComponent<TextMesh>().color = player.playerColor;
		}
		ObjectClone.transform.FindChild("TeamSquare").renderer.material.color = player.renderer.material.color;
		
		ObjectClone.transform.FindChild("Deaths").GetComponent<TextMesh>().text = player.deaths.ToString();
		ObjectClone.transform.FindChild("Deaths").GetComponent<TextMesh>().color = player.playerColor;
		ObjectClone.transform.FindChild("Kills").GetComponent<TextMesh>().text = player.kills.ToString();
		ObjectClone.transform.FindChild("Kills").GetComponent<TextMesh>().color = player.playerColor;
		ObjectClone.transform.FindChild("Assists").GetComponent<TextMesh>().text = player.assists.ToString();
		ObjectClone.transform.FindChild("Assists").GetComponent<TextMesh>().color = player.playerColor;
		
		// In single player every row shows the final time. In Race only row 0 shows it, which is
		// the winner whenever one was found.
		if(GameController.instance.isSinglePlayer || (GameController.instance.gameType == GameType.Race && i == 0)) {
			ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>().text = Util.formatTime(GameController.instance.finalGameTime, true, true);
			ObjectClone.transform.FindChild("Time").GetComponent<TextMesh>().color = player.playerColor;
		}
		
		// Team games show the team square in the player's material colour, along with its outline.
		// In other games both are deactivated.
		if(GameController.instance.isTeam) {
			ObjectClone.transform.FindChild("TeamSquare").renderer.enabled = true;
			ObjectClone.transform.FindChild("TeamSquare").renderer.material.color = player.renderer.material.color;
			ObjectClone.transform.FindChild("TeamSquareOutline").renderer.enabled = true;
		} else {
			ObjectClone.transform.FindChild("TeamSquare").gameObject.SetActive(false);
			ObjectClone.transform.FindChild("TeamSquareOutline").gameObject.SetActive(false);
		}
	}
}

/// <summary>
/// Puts the highest score first, and equal scores compare as 0.
/// </summary>
public class SortByPoints : IComparer<Player> {
	public int Compare(Player c1, Player c2) {
		return c1.score == c2.score ? 0 : (c1.score > c2.score ? -1 : 1);
	}
}

public class SortByKills : IComparer<Player> {
	public int Compare(Player c1, Player c2) {
		return c1.kills == c2.kills ? 0 : (c1.kills > c2.kills ? -1 : 1);
	}
}

public class SortByDeaths : IComparer<Player> {
	public int Compare(Player c1, Player c2) {
		return c1.deaths == c2.deaths ? 0 : (c1.deaths < c2.deaths ? -1 : 1);
	}
}

public class SortByDynamicPoints : IComparer<Player> {
	public int Compare(Player c1, Player c2) {
		return c1.dynamicPoints == c2.dynamicPoints ? 0 : (c1.dynamicPoints > c2.dynamicPoints ? -1 : 1);
	}
}
