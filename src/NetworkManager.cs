/*
 * Sets up a match's players and passes Unity's legacy networking callbacks on to the
 * GameController. init runs after Awake has created the loading screen. It links to the scene's
 * GameController, posts a match record when analytics are on, and then takes one of three routes:
 * it builds local players at once, starts a server and lists it on the master server, or connects
 * to a chosen game. When the server starts or the connection succeeds, initPlayerOnAllBoxes
 * creates one player per local input device, through a direct initPlayer call or a buffered RPC
 * that reaches every peer.
 */
using UnityEngine;
using InControl;

public class NetworkManager : MonoBehaviour {
	/// <summary>
	/// Game type key passed to MasterServer.RegisterHost, so hosted games are listed under it.
	/// </summary>
	public static string gameName = "TwoHooks_Alpha";
	public GameController gameController;
	public GameObject loadingScreenPrefab;
	private GameObject loadingScreen;
	public NetworkManager () {
	}

	public void Awake () {
		// Created in Awake so that init finds it already set when it hands it to the
		// GameController.
		loadingScreen = Instantiate(loadingScreenPrefab) as GameObject;
	}

	private CameraScrolling camScrolling1;

	private bool gameChosen = false;
	private Color playerColor = Color.magenta;

	private bool firstUpdate = true;


	public void init () {
		gameController = GameObject.Find("GameController").GetComponent<GameController>();
		gameController.networkManager = this;
		gameController.loadingScreen = loadingScreen;
		camScrolling1 = Camera.main.GetComponent<CameraScrolling>();
		

		// The master server and NAT facilitator addresses are set unless a GameController exists
		// and is marked local-only; they are also set when there is no GameController instance at
		// all.
		if (GameController.instance == null || (GameController.instance && !GameController.instance.isLocalOnly)) {
			MasterServer.ipAddress = "203.0.113.10";
			Network.natFacilitatorIP = "203.0.113.10";
		}

		// Each channel falls back to a fresh random value when its saved key is missing, so an
		// unsaved colour differs from run to run.
		playerColor = new Color(PlayerPrefs.GetFloat("colorR", Random.value), 
								PlayerPrefs.GetFloat("colorG", Random.value), 
								PlayerPrefs.GetFloat("colorB", Random.value));

		// Started only after playerColor is set, because the coroutine packs that colour into its
		// request.
		StartCoroutine(sendEventToServer());

		// Check what kind to go
		if (gameController.isSinglePlayer) {
			Debug.Log("Init server single player");
			// Local players are built at once as if hosting, and the component is then disabled.
			initPlayerOnAllBoxes(true);
			this.enabled = false;
		}
		else if (gameController.hostMultiplayer) {
			Debug.Log("Init server multiplayer");
			// The host fills one of the maxPlayers slots, so the connection limit is one less: a
			// saved maxPlayers of 4 allows 3 clients. NAT punch-through is used only when the
			// machine has no public address. Success is reported later through
			// OnServerInitialized.
			Network.InitializeServer(PlayerPrefs.GetInt("maxPlayers") - 1, 48736, !Network.HavePublicAddress());
			registerHost();
		}
		else if (gameController.joinMultiplayer) {
			Debug.Log("Join game");
			// Connects using the GUID saved when a game was picked; OnConnectedToServer or
			// OnFailedToConnect follows.
			Network.Connect(PlayerPrefs.GetString("currentGameGUID"));
		}

	}

	public void registerHost () {
		// The listing comment joins with dashes the level, game type, gameGoesUntil, team flag,
		// maxPlayers, local device count (at least 1) and VERSION. The team flag is read from
		// "isTeamOnly" in this branch, where it is always 1, and from "isTeam" in the other
		// branch.
		if (PlayerPrefs.GetInt("isTeamOnly") == 1) {
				Debug.Log(PlayerPrefs.GetString("selectedLevel") + "-" + PlayerPrefs.GetInt("gameType") + "-" + PlayerPrefs.GetInt("gameGoesUntil") + "-" + PlayerPrefs.GetInt("isTeamOnly") + "-" + PlayerPrefs.GetInt("maxPlayers")
				                                   + "-" + Mathf.Max(InputManager.Devices.Count, 1) + "-" + GlobalPersistent.VERSION);

			MasterServer.RegisterHost(gameName, PlayerPrefs.GetString("multiplayerGameName"), 
			                          PlayerPrefs.GetString("selectedLevel") + "-" + PlayerPrefs.GetInt("gameType") + "-" + PlayerPrefs.GetInt("gameGoesUntil") + "-" + PlayerPrefs.GetInt("isTeamOnly") + "-" + PlayerPrefs.GetInt("maxPlayers")
				                                   + "-" + Mathf.Max(InputManager.Devices.Count, 1) + "-" + GlobalPersistent.VERSION);
		} else {
			Debug.Log("Registering host here");
			Debug.Log(PlayerPrefs.GetString("selectedLevel") + "-" + PlayerPrefs.GetInt("gameType") + "-" + PlayerPrefs.GetInt("gameGoesUntil") + "-" + PlayerPrefs.GetInt("isTeam") + "-" + PlayerPrefs.GetInt("maxPlayers")
			          + "-" + Mathf.Max(InputManager.Devices.Count, 1) + "-" + GlobalPersistent.VERSION);
			MasterServer.RegisterHost(gameName, PlayerPrefs.GetString("multiplayerGameName"),
			                          PlayerPrefs.GetString("selectedLevel") + "-" + PlayerPrefs.GetInt("gameType") + "-" + PlayerPrefs.GetInt("gameGoesUntil") + "-" + PlayerPrefs.GetInt("isTeam") + "-" + PlayerPrefs.GetInt("maxPlayers")
				                                   + "-" + Mathf.Max(InputManager.Devices.Count, 1) + "-" + GlobalPersistent.VERSION);

		}
	}

	/// <summary>
	/// Posts a join record when joining, or a host record otherwise (single player included), then
	/// waits for the reply and logs either the error or the response body. It ends at once when
	/// analytics are off.
	/// </summary>
	private System.Collections.IEnumerator sendEventToServer () {

		if (!GlobalPersistent.instance.analyticsEnabled) {
			yield break;
		}
		
		WWWForm form = new WWWForm();
		WWW w; 
		
		if (gameController.joinMultiplayer) {
			form.AddField("ip", Network.player.ipAddress);
			form.AddField("name", PlayerPrefs.GetString("playerName","J. Doe"));
			form.AddField("guid", PlayerPrefs.GetString("currentGameGUID"));
			form.AddField("team", 0);
			if(Input.GetJoystickNames().Length > 0){
				form.AddField("controller", Input.GetJoystickNames()[0]);
			}
			else {
				form.AddField("controller", "Mouse");
			}
			Color32 intColor = playerColor;
			// Packs RGBA bytes into one number. For example, (1,2,3,255) gives
			// 16777216+131072+768+255 = 16909311. Alpha is always 255, because the colour is built
			// from three channels.
			form.AddField("color", ((long)intColor.r * 16777216 + intColor.g * 65536 + intColor.b * 256 + intColor.a).ToString());
			w = new WWW("http://matchmaking.example/services/joinMatch.php", form);

		} else {
			form.AddField ("guid", Network.player.guid);
			form.AddField ("ip", Network.player.ipAddress);
			form.AddField ("name", PlayerPrefs.GetString ("playerName", "J. Doe"));
			form.AddField ("level", Application.loadedLevelName);
			form.AddField ("isTeam", gameController.isTeam ? 1 : 0);
			form.AddField ("numPlayers", gameController.maxPlayers);
			form.AddField("gameType", gameController.gameType.ToString());
			form.AddField("hostTeam", 0);
			if (Input.GetJoystickNames ().Length > 0) {
				form.AddField ("controller", Input.GetJoystickNames () [0]);
			} else {
				form.AddField ("controller", "Mouse");
			}
			Color32 intColor = playerColor;
			form.AddField ("hostColor", ((long)intColor.r * 16777216 + intColor.g * 65536 + intColor.b * 256 + intColor.a).ToString());
			
			w = new WWW ("http://matchmaking.example/services/hostMatch.php", form);
		}
		
		// Yielding the WWW suspends the coroutine until the request finishes or fails.
		yield return w;

		if (!string.IsNullOrEmpty (w.error)) {
			Debug.Log (w.error);
		} else {
			Debug.Log(w.text);
		}
	}

	/// <summary>
	/// Runs on the server when a client leaves. The buffered RPC reaches every current peer and is
	/// replayed to peers that connect later.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player) {
		Debug.Log("Sending player disconnected message");
		networkView.RPC ("playerDisconnected", RPCMode.AllBuffered, new object[]{player});
	}

	[RPC] void disconnectPlayer (NetworkPlayer player) {
		// Every peer receives this RPC, but only the peer whose own NetworkPlayer matches
		// disconnects itself.
		if (Network.player == player) {
			Network.Disconnect();
		}
	}

	[RPC] void playerDisconnected (NetworkPlayer networkPlayer) {
		Debug.Log("Receiving player disconnected message");
		// The departed player's own peer skips this; every other peer tells the GameController
		// which player left.
		if (networkPlayer != Network.player) {
			gameController.playerLeft(networkPlayer);
		}
	}

	void OnDisconnectedFromServer (NetworkDisconnection con) {
		Debug.Log("disconnected");
		gameController.disconnectedFromServer(con);
	}

	void OnFailedToConnect (NetworkConnectionError error) {
		Debug.Log(error.ToString());
		gameController.failedToConnect(error);
	}

	[RPC] public void initPlayer(NetworkPlayer networkPlayer, NetworkViewID playerNetID, bool fromServer, NetworkViewID hookNetID1, NetworkViewID hookNetID2, NetworkViewID weaponArmID1, NetworkViewID weaponArmID2, NetworkViewID handleID1, NetworkViewID handleID2, NetworkViewID handleID3, float r, float g, float b, int loadedLevel, int playerNumber, int numLocalPlayers, int version) {
		// A rejected request stops here on every peer, and the server also drops the sender.
		// Example: with 3 players present, maxPlayers 4 and a sender bringing 2 local devices, 3 +
		// 2 > 4, so the request is rejected.
		if (version != GlobalPersistent.VERSION || gameController.players.Count + numLocalPlayers > gameController.maxPlayers || gameController.gameStarted || gameController.startedCountdown) {
			if (Network.isServer) {
				Network.CloseConnection(networkPlayer, true);
			}
			return; // Not correct version
		}
		// Only the server checks the level. On a mismatch it sends the sender its own level index
		// and builds nothing for that request.
		if (Network.isServer && loadedLevel != Application.loadedLevel) {
			networkView.RPC("tellPlayerToChangeLevel",networkPlayer, Application.loadedLevel);
			return;
		}
		GameObject playerObject = Instantiate(Resources.Load("Player"), Player.vector666, Quaternion.identity) as GameObject;
		// Player.init receives all eight view IDs, the colour and the local slot number.
		playerObject.GetComponent<Player>().init(networkPlayer, playerNetID, new Color(r,g,b),
		                                         			hookNetID1, hookNetID2, weaponArmID1, weaponArmID2, handleID1, handleID2, handleID3, playerNumber);
		// More than one input device on this machine marks the match as shared-screen.
		if (InputManager.Devices.Count > 1) {
			GameController.instance.sameScreenMultiplayer = true;
		}
		
		// On the server the camera follows the server's own players; on a client it follows only
		// players whose view ID this client allocated, so remote players never take the camera.
		if ((Network.isServer && fromServer) || (Network.isClient && !fromServer && playerNetID.isMine)) {
			camScrolling1.SetTarget(playerObject.transform);
		}
	}

	/// <summary>
	/// Loads by build index, using the value the server sent from initPlayer.
	/// </summary>
	[RPC] public void tellPlayerToChangeLevel(int level) {
		Application.LoadLevel(level);
	}
	
	public void OnServerInitialized() {
		Debug.Log ("Server initialized");
		initPlayerOnAllBoxes(true);
	}
	
	public void OnConnectedToServer() {
		Debug.Log ("Connected to server");
		initPlayerOnAllBoxes(false);
	}

	/// <summary>
	/// Creates one player per input device, or one player when no device is connected.
	/// </summary>
	public void initPlayerOnAllBoxes(bool isServer) {
		// The array is created empty here and read in the second loop, so the set-up started by
		// initPlayer must have filled every slot by then.
		Player.localPlayers = new Player[Mathf.Max(InputManager.Devices.Count, 1)];
		for (int i = 0; i < Mathf.Max(InputManager.Devices.Count, 1); i++) {
			NetworkViewID viewID = NetworkViewID.unassigned;
			NetworkViewID hookID1 = NetworkViewID.unassigned;
			NetworkViewID weaponArmID1 = NetworkViewID.unassigned;
			NetworkViewID hookID2 = NetworkViewID.unassigned;
			NetworkViewID weaponArmID2 = NetworkViewID.unassigned;
			NetworkViewID handleID1 = NetworkViewID.unassigned;
			NetworkViewID handleID2 = NetworkViewID.unassigned;
			NetworkViewID handleID3 = NetworkViewID.unassigned;
			// The eight view IDs are allocated only when networked; in local-only play they stay
			// unassigned.
			if (GameController.instance && !GameController.instance.isLocalOnly) {
				viewID = Network.AllocateViewID();
				hookID1 = Network.AllocateViewID();
				weaponArmID1 = Network.AllocateViewID();
				hookID2 = Network.AllocateViewID();
				weaponArmID2 = Network.AllocateViewID();
				handleID1 = Network.AllocateViewID();
				handleID2 = Network.AllocateViewID();
				handleID3 = Network.AllocateViewID();
			}
			// Slot 0 reads colorR, colorG and colorB, while slot i above 0 reads the same keys
			// with i appended. Any missing key gives a random channel value.
			Color playerColorModified = new Color(PlayerPrefs.GetFloat("colorR", Random.value), 
			                              PlayerPrefs.GetFloat("colorG", Random.value), 
			                              PlayerPrefs.GetFloat("colorB", Random.value));
			if (i != 0) {
				playerColorModified = new Color(PlayerPrefs.GetFloat("colorR" + i, Random.value), 
			                              PlayerPrefs.GetFloat("colorG" + i, Random.value), 
			                              PlayerPrefs.GetFloat("colorB" + i, Random.value));
								
			}
			// With local-only play or no GameController, initPlayer runs directly. Otherwise the
			// buffered RPC to all runs it on this peer too and replays it to peers that join
			// later.
			if (GameController.instance == null || (GameController.instance && GameController.instance.isLocalOnly)) {
				initPlayer(Network.player, viewID, isServer, hookID1, hookID2, weaponArmID1, weaponArmID2, handleID1, handleID2, handleID3,
							playerColorModified.r, playerColorModified.g, playerColorModified.b, Application.loadedLevel, i, Mathf.Max(InputManager.Devices.Count, 1), GlobalPersistent.VERSION);
			} else {
				networkView.RPC("initPlayer", RPCMode.AllBuffered, Network.player, viewID, isServer, hookID1, hookID2, weaponArmID1, weaponArmID2, handleID1, handleID2, handleID3, 
					playerColorModified.r, playerColorModified.g, playerColorModified.b, Application.loadedLevel, i, Mathf.Max(InputManager.Devices.Count, 1), GlobalPersistent.VERSION);
			}


		}
		for (int i = 0; i < Mathf.Max(InputManager.Devices.Count, 1); i++) {
			if (GameController.instance && !GameController.instance.isLocalOnly) {
				// Announces each local player to the other peers, buffered for later joiners; the
				// following line then runs playerJoined locally.
				Player.localPlayers[i].networkView.RPC("playerJoined", RPCMode.OthersBuffered);
			} 
			Player.localPlayers[i].playerJoined();

		}
		Debug.Log ("send init player rpc");
	}
}
