/*
 * Drives the on-screen scoreboard: an array of player panels, each with Dot, Ring, Text, Kills,
 * Deaths and Assists children, plus per-team score labels. claimSlot binds a Player to a panel in
 * the stats dictionary, and later calls for that player (colour, ready ring, score updates,
 * clearSlot) find the panel through it, so claimSlot must come first. The Text child shows the
 * figure the current GameType scores by, while Update swaps in Kills, Deaths and Assists only
 * while select is held. reset and Update index the first ten panels, so playerStats needs at least
 * ten entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreBoard : MonoBehaviour
{
		/// <summary>
		/// Holds each claimed player's panel from claimSlot until clearSlot; methods that use the
		/// indexer without ContainsKey throw KeyNotFoundException for unclaimed players.
		/// </summary>
		private Dictionary<Player, GameObject> stats = new Dictionary<Player, GameObject> ();
		public GameObject[] playerStats;
		public GUIText[] teamScores;
		private Calibration buttons;
		public GameController gameController;
		/// <summary>
		/// Its active state records whether the kills/deaths/assists view is showing, which lets
		/// Update switch views once per press and once per release instead of every frame.
		/// </summary>
		public GameObject KDS;

		// Use this for initialization
		public void Start ()
		{
				buttons = Calibration.instances [0];
		}

		/// <summary>
		/// Lights the panel at index in the player's colour and zeroes its score, then records the
		/// pairing; if the player already has an entry, this panel is still lit but the dictionary
		/// keeps the earlier panel.
		/// </summary>
		public void claimSlot (Player player, int index)
		{
				Debug.Log ("claim slot " + player.localPlayerNumber + " " + index);
				playerStats [index].transform.FindChild ("Dot").GetComponent<GUITexture> ().enabled = true;
				// Dividing a Color by 2 halves all four channels, alpha included: (1, 0.4, 0, 1)
				// becomes (0.5, 0.2, 0, 0.5).
				playerStats [index].transform.FindChild ("Dot").GetComponent<GUITexture> ().color = player.playerColor / 2f;
				// Race keeps the score text hidden, though its value is still set to 0 below.
				if (gameController.gameType != GameType.Race) {
						playerStats [index].transform.FindChild ("Text").gameObject.SetActive (true);
				}
				playerStats [index].transform.FindChild ("Text").GetComponent<GUIText> ().text = "0";
				playerStats [index].transform.FindChild ("Text").GetComponent<GuiTextOutline> ().updateOutline ();
		
				if (!stats.ContainsKey (player)) {
						Debug.Log ("Adding stats slot for player " + player.localPlayerNumber);
						stats.Add (player, playerStats [index]);
				}
		}

		/// <summary>
		/// Does nothing for players without a slot; the new colour is built with alpha 1 and then
		/// halved, as in claimSlot.
		/// </summary>
		public void changePlayerColor (float r, float g, float b, Player player)
		{
				if (stats.ContainsKey (player)) {
						stats [player].transform.FindChild ("Dot").GetComponent<GUITexture> ().color = new Color (r, g, b) / 2f;
				}
		}

		/// <summary>
		/// The panel is found through the dictionary; its Dot is hidden and Ring reset to half
		/// white before the entry is dropped.
		/// </summary>
		public void clearSlot (Player player, int index)
		{
				if (stats.ContainsKey (player)) {
						stats [player].transform.FindChild ("Dot").GetComponent<GUITexture> ().enabled = false;
						stats [player].transform.FindChild ("Ring").GetComponent<GUITexture> ().color = Color.white / 2f;
						stats.Remove (player);
				}
		}

		/// <summary>
		/// Text shows score for Points and Basketball, kills for Kills and dynamicPoints for
		/// DynamicPoints; for Deaths and Race it keeps its previous value. Kills, Deaths and
		/// Assists are written for every game type.
		/// </summary>
		public void updateScoreForPlayer (Player player, int kills, int deaths, int scores, int suicides, int assists, int dynamicPoints)
		{
			if (gameController.gameType == GameType.Points || gameController.gameType == GameType.Basketball) {
					stats [player].transform.FindChild ("Text").GetComponent<GUIText> ().text = scores.ToString ();
			}
			else if (gameController.gameType == GameType.Kills) {
				stats [player].transform.FindChild ("Text").GetComponent<GUIText> ().text = kills.ToString ();
			}
			else if (gameController.gameType == GameType.DynamicPoints) {
				stats [player].transform.FindChild ("Text").GetComponent<GUIText> ().text = dynamicPoints.ToString ();
			}
				stats [player].transform.FindChild ("Text").GetComponent<GuiTextOutline> ().updateOutline ();


				stats [player].transform.FindChild ("Kills").GetComponent<GUIText> ().text = kills.ToString ();
				stats [player].transform.FindChild ("Kills").GetComponent<GuiTextOutline> ().updateOutline ();
				stats [player].transform.FindChild ("Deaths").GetComponent<GUIText> ().text = deaths.ToString ();
				stats [player].transform.FindChild ("Deaths").GetComponent<GuiTextOutline> ().updateOutline ();
				stats [player].transform.FindChild ("Assists").GetComponent<GUIText> ().text = assists.ToString ();
				stats [player].transform.FindChild ("Assists").GetComponent<GuiTextOutline> ().updateOutline ();
		}

		/// <summary>
		/// A disabled Dot marks a panel that was never claimed or has been cleared, so only
		/// occupied panels stay visible.
		/// </summary>
		public void getRidOfUnusedCircles ()
		{
				for (int i = 0; i < playerStats.Length; i++) {
						if (!playerStats [i].transform.FindChild ("Dot").GetComponent<GUITexture> ().enabled) {
								playerStats [i].gameObject.SetActive (false);
						}
				}
		}

		/// <summary>
		/// The sound depends on whether the scoring team matches the first local player's team;
		/// team is used directly as the index into teamScores.
		/// </summary>
		public void updateScoreForTeam (int team, int score)
		{
				if (team == Player.localPlayers [0].team) {
						MasterAudio.FireCustomEvent ("My team scores");
				} else {
						MasterAudio.FireCustomEvent ("Other team scores");
				}
				teamScores [team].text = score.ToString ();
				teamScores [team].GetComponent<GuiTextOutline> ().updateOutline ();
		}

		public void setNumPlayers (int numPlayers)
		{
				// Activates the first numPlayers panels, capped at ten; panels past that are left
				// as they were, not deactivated.
				for (int i = 0; i < numPlayers && i < 10; i++) {
						playerStats [i].SetActive (true);
				}
		}

		/// <summary>
		/// Green ring means ready and half white means not ready; both this and playerUnReady need
		/// a claimed slot.
		/// </summary>
		public void playerReady (Player player)
		{
				stats [player].transform.FindChild ("Ring").GetComponent<GUITexture> ().color = Color.green / 2f;
		}

		public void playerUnReady (Player player)
		{
				stats [player].transform.FindChild ("Ring").GetComponent<GUITexture> ().color = Color.white / 2f;
		}

		/// <summary>
		/// Zeroes both team labels and every ring; in Race the per-player figures are left
		/// untouched. Reads GameController.instance here rather than the gameController field.
		/// </summary>
		public void reset ()
		{
				teamScores [0].text = "0";
				teamScores [1].text = "0";
				for (int i = 0; i < 10; i++) {
						playerStats [i].transform.FindChild ("Ring").GetComponent<GUITexture> ().color = Color.white / 2f;
						if (GameController.instance.gameType != GameType.Race){
							playerStats [i].transform.FindChild ("Text").GetComponent<GUIText> ().text = "0";
							playerStats [i].transform.FindChild ("Text").GetComponent<GuiTextOutline> ().updateOutline ();
		
							playerStats [i].transform.FindChild ("Kills").GetComponent<GUIText> ().text = "0";
							playerStats [i].transform.FindChild ("Kills").GetComponent<GuiTextOutline> ().updateOutline ();
							playerStats [i].transform.FindChild ("Deaths").GetComponent<GUIText> ().text = "0";
							playerStats [i].transform.FindChild ("Deaths").GetComponent<GuiTextOutline> ().updateOutline ();
							playerStats [i].transform.FindChild ("Assists").GetComponent<GUIText> ().text = "0";
							playerStats [i].transform.FindChild ("Assists").GetComponent<GuiTextOutline> ().updateOutline ();
						}
				}
		}

		public void showTeamScores (int numTeams)
		{
			if (gameController.gameType != GameType.Race){ //Race doesn't show team scores
				// Shows at most numTeams labels, bounded by the array length; outlines are toggled
				// only where a GuiTextOutline component exists.
				for (int i = 0; i < numTeams && i < teamScores.Length; i++) {
						teamScores [i].enabled = true;
						if (teamScores [i].gameObject.GetComponent<GuiTextOutline> ()) {
								teamScores [i].gameObject.GetComponent<GuiTextOutline> ().enableOutline ();
						}
				}
		}
		}

		public void hideTeamScores ()
		{
				for (int i = 0; i < teamScores.Length; i++) {
						teamScores [i].enabled = false;
						if (teamScores [i].gameObject.GetComponent<GuiTextOutline> ()) {
								teamScores [i].gameObject.GetComponent<GuiTextOutline> ().disableOutline ();
						}
				}
		}

		// Update is called once per frame
		public void Update ()
		{
				//show KDS if select is held
				if (Calibration.isButtonDownAny ("select")) {
					// Single player never shows this view; the activeSelf check makes the swap run
					// only on the first frame select is down.
					if (!gameController.isSinglePlayer && !KDS.gameObject.activeSelf) {
						KDS.gameObject.SetActive (true);
						
						for (int i = 0; i < 10; i++) {
								if (playerStats [i].activeSelf) {//show kills and deaths
									playerStats [i].transform.FindChild ("Text").gameObject.SetActive (false);
									playerStats [i].transform.FindChild ("Kills").gameObject.SetActive (true);
									playerStats [i].transform.FindChild ("Deaths").gameObject.SetActive (true);
										playerStats [i].transform.FindChild ("Assists").gameObject.SetActive (true);
								}
						}
					}
				}
				//show scores as default, hide KDS if select is released
				if (!Calibration.isButtonDownAny ("select") && KDS.gameObject.activeSelf) {
						// Runs once on release, restoring the score Text on every active panel.
						KDS.gameObject.SetActive (false);
						for (int i = 0; i < 10; i++) {
								if (playerStats [i].activeSelf) {
										playerStats [i].transform.FindChild ("Text").gameObject.SetActive (true);
										playerStats [i].transform.FindChild ("Kills").gameObject.SetActive (false);
										playerStats [i].transform.FindChild ("Deaths").gameObject.SetActive (false);
										playerStats [i].transform.FindChild ("Assists").gameObject.SetActive (false);
								}
						}
				}
		}

		/// <summary>
		/// Reads every figure from the Player itself and passes them to the overload above.
		/// </summary>
		public void updateScoreForPlayer (Player player)
		{
				updateScoreForPlayer (player, player.kills, player.deaths, player.score, player.suicides, player.assists, player.dynamicPoints);
		}

}
