/*
 * Runs one match scene from start to finish. Awake loads the match settings from PlayerPrefs and
 * publishes this object through the static instance field. Outside code then calls playerJoined,
 * playerReady, playerScored, playerDied and playerLeft. These calls update per-player and per-team
 * tallies and call endGame once a tally reaches gameGoesUntil. A match moves from waiting, to
 * ready, to the countDown coroutine, to startGame, to endGame. When isLocalOnly is set, each step
 * runs as a direct call; otherwise it runs as an RPC through Unity's legacy networking. Pause,
 * race high scores, exit and form uploads share the same state flags.
 */
using UnityEngine;
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;

public class GameController : MonoBehaviour {

	public Calibration buttons;

	public ScoreBoard scoreBoard;

	public GUIText titleText;
	public GUIText subtitleText;
	public GUIText timeText;
	public GUIText bestTimeText;

	public GUIText raceTime;

	public GUIText errorText;
	
	public GuiTextOutline titleGUITextOutline;
	public GuiTextOutline subtitleGUITextOutline;
	public GuiTextOutline timeGUITextOutline;
	public GuiTextOutline bestTimeGUITextOutline;
	public GuiTextOutline raceGUITextOutline;

	public GuiTextOutline errorGUITextOutline;

	/// <summary>
	/// Flat list of every joined Player, in join order; player counts, team balancing and team
	/// point sums all read it.
	/// </summary>
	public List<Player> players = new List<Player>();
	/// <summary>
	/// Maps each network connection to the Player objects it owns, since one connection can own
	/// several local players. playerLeft removes the whole entry at once.
	/// </summary>
	public Dictionary<NetworkPlayer, List<Player>> networkPlayers = new Dictionary<NetworkPlayer, List<Player>>();

	public NetworkManager networkManager;

	public GameObject pauseMenu;

	public NPCController npcController;

	public GameRecorder gameRecorder;

	public GameObject loadingScreen;

	float gameEndTime;

	/// <summary>
	/// Goes up by one per playerJoined call and down by one per Player removed in playerLeft.
	/// </summary>
	public int joinedPlayerCount;
	/// <summary>
	/// Compared against maxPlayers in playerReady to decide when the countdown starts;
	/// playerUnReady lowers it.
	/// </summary>
	public int readyPlayerCount;
	public int maxPlayers;
	public bool gameStarted = false;
	public bool gameOver = false;
	public GameType gameType;
	public bool hostMultiplayer;
	public bool joinMultiplayer;
	public bool isTeam;
	public bool isLocalOnly;
	public int gameGoesUntil;
	public int numTeams;

	public static GameController instance;

	public bool pauseMenuOpen = false;

	/// <summary>
	/// One flag per slot index. It is allocated once, in initGame. getNewPlayerSlot hands out the
	/// lowest index that is still false, and playerLeft clears the leaving player's flag.
	/// </summary>
	bool[] claimedSlots;

	public float gameStartTime;
	public float finalGameTime;

	/// <summary>
	/// Set by startGame and cleared by endGame; while it is true, Update refreshes the race clock
	/// each frame.
	/// </summary>
	bool runTimer = false;

	public bool sendDataAsBytes = true;

	public TextMesh rematchTime;

	public GameObject menuBackground;
	/// <summary>
	/// True only during the countdown, while players are disabled and kinematic, so that Update can
	/// keep calling aimGun for every local player.
	/// </summary>
	bool canAimGunWhileStarting = false;

	public int matchID;

	public Player winnerPlayer;

	bool isIntentionallyExiting = false;

	/// <summary>
	/// Index of the high-score slot that endGame wrote the winning race time into.
	/// </summary>
	public int localPlayerRank;

	/// <summary>
	/// Byte widths used to size and lay out the binary recording buffer in sendRecording; both
	/// match what BitConverter.GetBytes returns for an int and a float.
	/// </summary>
	public const int INT_SIZE = 4;
	public const int FLOAT_SIZE = 4;

	/// <summary>
	/// Base fixed time step. The pause coroutines scale Time.fixedDeltaTime from it so physics
	/// steps stay in step with Time.timeScale. slowlyPause overwrites it with .005, so after a
	/// pause every later restore uses that value.
	/// </summary>
	float oldFixeDeltaTime;

	public bool useShitRenderer;

	public MetaballRenderer levelMetaballRenderer;

	/// <summary>
	/// The team tallies start with ten entries and are indexed by player.team; initGame and
	/// startGame reallocate them to numTeams entries.
	/// </summary>
	int[] teamScores = new int[10];
	int[] teamDeaths = new int[10];
	int[] teamKills = new int[10];
	int[] teamDynamicPoints = new int[10];

	public bool sameScreenMultiplayer = false;
	public bool lastTouchRockGame;

	public bool debugMode = false;

	public bool hasJoysticks;
	public bool startedCountdown;

	/// <summary>
	/// Once startGameRPC sets this, endGame returns at once, so no threshold ends the match.
	/// </summary>
	bool foreverGame = false;

	public bool isSinglePlayer;

	public bool isBossLevel;
	// Use this for initialization
	public void Awake () {

		// Input setup runs only once across scene loads: the inputInitialized flag on the
		// GlobalPersistent object guards it. XInput is enabled only on platforms other than iOS
		// and Android.
		GlobalPersistent g = GameObject.FindObjectOfType<GlobalPersistent>();
		if(!g.inputInitialized)
		{
			g.inputInitialized = true;

			if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			{
				InControl.InputManager.EnableXInput = true;
	        	InControl.InputManager.Setup();
			}

			// Any joystick name reported by Unity counts as having joysticks.
			g.hasJoysticks = Input.GetJoystickNames().Length != 0;

		}

		//if there is a boss lets treat this as a boss level
		if(GameObject.Find("Boss"))
		{
			// On a boss level, the current level name is stored as selectedLevel, the key that the
			// high-score, listing and recording code also read.
			isBossLevel = true;
			PlayerPrefs.SetString("selectedLevel", Application.loadedLevelName);
		}

		// Saved before any pause coroutine changes the fixed step, so exitGame and unpausing have
		// a base value to restore.
		oldFixeDeltaTime = Time.fixedDeltaTime;

		//This menu may be present at the beginning of a level, so we shouldn't update the time if thats the case
		if(GameObject.Find("EndOfSinglePlayerLevelMenuListener"))
		{
			GameObject.Find("EndOfSinglePlayerLevelMenuListener").GetComponent<EndOfSinglePlayerLevelMenu>().endOfSinglePlayerLevelMenuGameObject.SetActive(true);
		}

		//Find the menu background, used as the background that lights up when the menu is up
		menuBackground = GameObject.Find("Menu Background");

		//Enable gravity. This doesn't work in constructors.
		Physics.gravity = new Vector3(0f, -9.8f, 0f);

		// Set before initGame so that code run during initialisation can already reach
		// GameController.instance.
		instance = this;

		//Only use settings from the option menu if not in debug mode
		if(!debugMode)
		{
			//Import settings
			gameType = (GameType) PlayerPrefs.GetInt("gameType");
			gameGoesUntil = PlayerPrefs.GetInt("gameGoesUntil");
			hostMultiplayer = PlayerPrefs.GetInt("hostMultiplayer") == 1;
			joinMultiplayer = PlayerPrefs.GetInt("joinMultiplayer") == 1;
			isSinglePlayer = PlayerPrefs.GetInt("isSinglePlayer") == 1;
			isTeam = PlayerPrefs.GetInt("isTeam") == 1;
			// A missing numTeams key falls back to two teams.
			numTeams = PlayerPrefs.GetInt("numTeams", 2);
			isLocalOnly = isSinglePlayer;
			// Local-only play is the same as single player here: there is one slot per input
			// device, with at least one. For example, zero devices gives maxPlayers 1 and three
			// pads give 3.
			if(isLocalOnly)
			{
				maxPlayers = Mathf.Max(InControl.InputManager.Devices.Count, 1);
			}
			else
			{
				maxPlayers = PlayerPrefs.GetInt("maxPlayers", 1);
			}
			if(gameType == GameType.Race)
			{
				// In a race the first score is the finish, so the goal is forced to 1 whatever was
				// stored.
				gameGoesUntil = 1;
			}
		}

		// Passing true skips the server re-registration in initGame, because the host is not yet
		// listed at this point.
		initGame(true);

		//Do fun camera stuff
		CameraScrolling c = Camera.main.GetComponent<CameraScrolling>();

		if(isSinglePlayer && c.startZoom != null)
		{
			StartCoroutine(c.doStartZoom());
		}
	}

	/// <summary>
	/// Resets a match to the waiting state. It clears per-player stats and ready flags, pushes the
	/// zeros to the scoreboard, and shows the waiting text in multiplayer. On a server after the
	/// first call it also reopens connections: for example, maxPlayers 4 allows 3 connections,
	/// because the host fills one slot.
	/// </summary>
	void initGame(bool firstInit = false)
	{
		Debug.Log("init game");
		if(Network.isServer && !firstInit)
		{
			Network.maxConnections = maxPlayers - 1;
			networkManager.registerHost();
		}

		menuBackground.renderer.enabled = false;

		gameOver = false;

		gameStarted = false;
		startedCountdown = false;
		readyPlayerCount = 0;
		pauseMenuOpen = false;
		foreach(List<Player> playerList in networkPlayers.Values)
		{
			foreach(Player player in playerList)
			{
				player.score = 0;

				player.deaths = 0;
				player.kills = 0;
				player.assists = 0;
				player.dynamicPoints = 0;
				player.suicides = 0;

				player.ready = false;
				player.latestCheckpoint = Vector3.zero;
				scoreBoard.updateScoreForPlayer(player, player.kills, player.deaths, player.score, player.suicides, player.assists, player.dynamicPoints);
			}
		}

		if(!isSinglePlayer)
		{
			titleText.text = "Waiting for players...";
			titleText.fontSize = 35;
			titleText.gameObject.SetActive(true);
			subtitleText.gameObject.SetActive(true);
			// Places the title 70 pixels above the subtitle; both are shifted down by half the
			// screen height.
			titleText.guiText.pixelOffset = new Vector2(0, -Screen.height/2 + 70);
			subtitleText.guiText.pixelOffset = new Vector2(0, -Screen.height/2);
			subtitleGUITextOutline.updateOutline();
			titleGUITextOutline.updateOutline();

			scoreBoard.setNumPlayers(maxPlayers);

			if(isTeam)
			{
				// Only the first two team labels are reset here, while the team score and death
				// arrays are resized to numTeams.
				scoreBoard.teamScores[0].text = "" + 0;
				scoreBoard.teamScores[1].text = "" + 0;

				teamScores = new int[numTeams];
				teamDeaths = new int[numTeams];

			}
		}

		// Sized to the larger of maxPlayers and the input device count, with a minimum of 1. For
		// example, maxPlayers 2 with three pads gives three slots. Because the array is created
		// only once, later resets keep the existing slot claims.
		if(claimedSlots == null)
		{
			claimedSlots = new bool[Mathf.Max(maxPlayers, Mathf.Max(InControl.InputManager.Devices.Count, 1))];
		}
	}

	/// <summary>
	/// Hides the error text, the race clock and the best-time text at scene start. The team score
	/// panel stays visible only in a team match that is not a race.
	/// </summary>
	void Start()
	{

		titleText.gameObject.SetActive(true);
		subtitleText.gameObject.SetActive(true);
		errorText.gameObject.SetActive(false);
		raceTime.gameObject.SetActive(false);
		bestTimeText.gameObject.SetActive(false);
		timeText.gameObject.SetActive(false);
		if(!isTeam || gameType == GameType.Race)
		{
			scoreBoard.hideTeamScores();
		}

		StartCoroutine(hideLoadingScreenInABit());
	}

	/// <summary>
	/// Polls once per fixed update, up to 60*8 = 480 times, for loadingScreen to be assigned, then
	/// starts that screen's hide coroutine.
	/// </summary>
	IEnumerator hideLoadingScreenInABit()
	{
		int sanityCount = 0;
		
		while(loadingScreen == null && sanityCount < 60*8)
		{
			yield return new WaitForFixedUpdate();
			sanityCount++;
		}
		
		StartCoroutine(loadingScreen.GetComponent<LoadingScreen>().hideLoadingScreen());
	}

	/// <summary>
	/// Each frame runs these steps in order: aiming during the countdown, the host's start key, the
	/// pause toggles, and then the race clock. The method returns early while no local players
	/// exist.
	/// </summary>
	void Update()
	{
		if(canAimGunWhileStarting)
		{
			for(int i = 0; i < Player.localPlayers.Length; i++)
			{
				Player.localPlayers[i].aimGun();
			}
		}

		if(Player.localPlayers == null)
		{
			return;
		}

		if(Network.isServer && !startedCountdown)
		{
			// Only the host can start, only before the countdown, and only with at least two
			// players; otherwise an error sound plays. A networked match sends the start as an RPC
			// to all machines, so each machine runs its own countdown.
			if(Input.GetKeyDown(KeyCode.Y) || Calibration.buttonPressedAny("y"))
			{
				if(players.Count > 1)
				{
					if(isLocalOnly)
					{
						startGameRPC(foreverGame);
					}
					else
					{
						networkView.RPC("startGameRPC", RPCMode.All, foreverGame);
					}
				}
				else
				{
					MasterAudio.FireCustomEvent("ErrorButtonPressFail");
				}
			}
		}

		// Stops the back button from closing the pause menu in the same frame that the start
		// button opened it.
		bool poppingPauseMenu = false;
		if(!gameOver)
		{

			if(Calibration.buttonPressedAny("start") || Input.GetKeyDown(KeyCode.Escape))
			{
				poppingPauseMenu = true;
				togglePauseMenu();
			}
		}
		if(!gameOver && pauseMenuOpen && Calibration.negativeButtonPressedAny && !poppingPauseMenu)
		{
			togglePauseMenu();
		}

		if(runTimer)
		{
			if(gameType == GameType.Race)
			{
				updateTimeText(Time.time - gameStartTime, raceTime, raceGUITextOutline);
			}
		}
	}

	/// <summary>
	/// Registers a newly spawned player. It adds the player to the flat list and to its
	/// connection's list, seeds assist timers, picks a sound, and lets the server or local game
	/// assign a slot and team. A player who arrives after the start is brought up to date.
	/// </summary>
	public void playerJoined(Player player)
	{
		Debug.Log("player joined " + player.localPlayerNumber);
		players.Add(player);

		// The server refreshes its master-server listing only when there are more players than
		// local input devices, which means at least one remote player is counted.
		if(Network.isServer && players.Count > Mathf.Max(InControl.InputManager.Devices.Count, 1))
		{
			StartCoroutine(reRegisterHostInABit());
		}

		if(!networkPlayers.ContainsKey(player.networkPlayer))
		{
			networkPlayers[player.networkPlayer] = new List<Player>();
		}
		if(!networkPlayers[player.networkPlayer].Contains(player))
		{
			networkPlayers[player.networkPlayer].Add(player);
		}

		for(int i = 0; i < Player.localPlayers.Length; i++)
		{
			// The seed is -killByTouchTime, so the assist window check in playerDied fails until a
			// real touch time is stored. For example, with a 2 s window at time 0.5: 0.5 - (-2) =
			// 2.5, which is not below 2.
			Player.localPlayers[i].assistZeroTimeArray.Add(player, -player.killByTouchTime);
		}

		// A remote player's join plays the other-player sound; the player's own join, or any join
		// in single player, plays the local one.
		if(!isSinglePlayer && !player.networkView.isMine)
		{
			MasterAudio.FireCustomEvent("Other player joined");
		}
		else
		{
			MasterAudio.FireCustomEvent("I joined or started a game");	
		}
	

		//Claim a slot
		if(Network.isServer || isLocalOnly)
		{
			player.slot = getNewPlayerSlot();
			claimedSlots[player.slot] = true;
		}
		
		if(!isSinglePlayer)
		{
			//If the player is the host, change the subtitle
			if(Network.isServer)
			{
				if(players.Count > 1)
				{
					subtitleText.gameObject.SetActive(true);
					subtitleText.text = "Press <b>''Y''</b> to start the game.";
					subtitleGUITextOutline.updateOutline();
				}
				else
				{
					subtitleText.gameObject.SetActive(false);
				}

				// Team balancing runs only on the server in multiplayer; elsewhere the player's
				// team value is left as it was.
				player.team = getNewPlayerTeam();
			}
			else
			{
				subtitleText.text = "Waiting for the host to start the game.";
				subtitleGUITextOutline.updateOutline();
			}
		}



		joinedPlayerCount++;

		//If the game has already started and the host is here, send a message to everyone that a new player has joined in and reset scores
		if(gameStarted)
		{
			if(Network.isServer || isLocalOnly)
			{
				networkView.RPC("rejoinGame", player.networkPlayer, gameStartTime, teamScores[0], teamScores[1]);
				//Send the scores to the player who just joined
				foreach(List<Player> playerList in networkPlayers.Values)
				{ 
					foreach(Player p in playerList)
					{
						p.networkView.RPC("setPlayerState", player.networkPlayer, p.score, p.deaths, p.kills, p.suicides, p.assists, p.dynamicPoints);
		
					}
				}
			}
		}

		if(isLocalOnly)
		{
			player.assignSlot(player.slot, player.team);
		}
		else if(Network.isServer)
		{
			// AllBuffered keeps the RPC in the buffer, so players who connect later also receive
			// every earlier slot and team assignment.
			player.networkView.RPC("assignSlot", RPCMode.AllBuffered, player.slot, player.team);
		}
	}

	/// <summary>
	/// Republishes the master-server listing after a 0.02 s wait. The listing comment joins the
	/// level, game type, goal, team flag, max players, current player count and version with '-'.
	/// Local games skip it.
	/// </summary>
	IEnumerator reRegisterHostInABit()
	{
		if(isLocalOnly)
		{
			yield break;
		}
		yield return new WaitForSeconds(.02f);
		Debug.Log("Registeringhostintrnqwer");
		Debug.Log(PlayerPrefs.GetString("selectedLevel") + "-" + PlayerPrefs.GetInt("gameType") + "-" + PlayerPrefs.GetInt("gameGoesUntil") + "-" + PlayerPrefs.GetInt("isTeam") + "-" + PlayerPrefs.GetInt("maxPlayers") + "-" + players.Count + "-" + GlobalPersistent.VERSION);
		MasterServer.RegisterHost(NetworkManager.gameName, PlayerPrefs.GetString("multiplayerGameName"), PlayerPrefs.GetString("selectedLevel") + "-" + PlayerPrefs.GetInt("gameType") + "-" + PlayerPrefs.GetInt("gameGoesUntil") + "-" + PlayerPrefs.GetInt("isTeam") + "-" + PlayerPrefs.GetInt("maxPlayers") + "-" + players.Count + "-" + GlobalPersistent.VERSION);
	}

	[RPC]
	void startGameRPC(bool isForeverGame)
	{
		// foreverGame can only be switched on here, never off, so one forever start carries over
		// to later rounds.
		if(isForeverGame)
		{
			foreverGame = true;
		}
		StartCoroutine(countDown());
	}

	/// <summary>
	/// Joins a match that has already started. startGame zeroes the team tallies and sets
	/// gameStartTime to now, so the host's scores and start time are written after it; in the other
	/// order they would be wiped.
	/// </summary>
	[RPC]
	void rejoinGame(float startTime, int team1Score, int team2Score)
	{
		gameStarted = true;
		startGame();
		teamScores[0] = team1Score;
		teamScores[1] = team2Score;
		scoreBoard.updateScoreForTeam(0, team1Score);
		scoreBoard.updateScoreForTeam(1, team2Score);
		gameStartTime = startTime;
	}

	/// <summary>
	/// Returns the lowest unclaimed slot index, or -1 when every slot is claimed.
	/// </summary>
	int getNewPlayerSlot()
	{
		for(int i = 0; i < claimedSlots.Length; i++)
		{
			if(!claimedSlots[i])
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Removes every Player owned by the connection, walking the list backwards. A ready player is
	/// first unreadied so readyPlayerCount stays right, and each player's slot is freed. Only the
	/// authority runs networkCleanUp. Unknown connections are ignored, except for the leave sound,
	/// which plays first in every case.
	/// </summary>
	public void playerLeft(NetworkPlayer networkPlayer)
	{

		MasterAudio.FireCustomEvent("Other player leaves");

		if(!networkPlayers.ContainsKey(networkPlayer))
		{
			return;
		}

		List<Player> playerList = networkPlayers[networkPlayer];

		for(int i = playerList.Count - 1; i >= 0; i--)
		{
			Player player = playerList[i];
			if(player.ready)
			{
				playerUnReady(player);
			}
			scoreBoard.clearSlot(player, player.slot);
			claimedSlots[player.slot] = false;

			if(Network.isServer || isLocalOnly)
			{
				player.networkCleanUp();
			}
			//Remove the player from the list of networkplayers
			networkPlayers.Remove(networkPlayer);

			joinedPlayerCount--;
			Destroy(player.gameObject);
			players.Remove(player);

		}

		// change the player count on the server browser
		if(Network.isServer && players.Count >= Mathf.Max(InControl.InputManager.Devices.Count, 1))
		{
			StartCoroutine(reRegisterHostInABit());
		}
	}

	/// <summary>
	/// Records the slot and team and shows the player on the scoreboard. In team mode, team 0 is
	/// coloured black and every other team white.
	/// </summary>
	public void claimSlot(Player player, int slot, int team)
	{
		player.team = team;
		player.slot = slot;

		if(isTeam)
		{
			Debug.Log("Claim dat slot!");
			if(team == 0)
			{
				player.setBodyColor(Color.black);
			}
			else
			{
				player.setBodyColor(Color.white);
			}
		}

		scoreBoard.claimSlot(player, slot);
	}

	//Called on all computers, serverside
	public void playerScored(Player player)
	{
		// Ghost players never score and never trigger a win.
		if(player.isGhostPlayer)
		{
			return;
		}

		player.score++;

		//If this is the local player
		Player localPlayer = Player.getLocalPlayer(player.networkView.viewID);
		if(localPlayer && gameType != GameType.Race)
		{
			if(isTeam)
			{
				// Multiplying by 2 and then subtracting black doubles the RGB values and turns
				// alpha a into 2a - 1. For example, (0.3, 0.2, 0.1, 1) becomes (0.6, 0.4, 0.2, 1).
				localPlayer.scoredText.color = localPlayer.blueGun.renderer.material.color * 2 - Color.black;
			}
			else
			{
				localPlayer.scoredText.color = localPlayer.renderer.material.color;
			}
			localPlayer.scoredText.gameObject.SetActive(true);
			localPlayer.scoredTextZeroTime = Time.time;
			localPlayer.scoredText.transform.position = new Vector3(localPlayer.transform.position.x, localPlayer.transform.position.y, -5f);
		}

		// In Points and Basketball, a team match compares the team total with the goal and a solo
		// match compares the player's own score. For example, with gameGoesUntil 5, a team at 4
		// that scores reaches 5, and endGame runs with the scorer as winner.
		if(gameType == GameType.Points || gameType == GameType.Basketball)
		{
			scoreBoard.updateScoreForPlayer(player, player.kills, player.deaths, player.score, player.suicides, player.assists, player.dynamicPoints);

			if(isTeam)
			{
				teamScores[player.team]++;
				scoreBoard.updateScoreForTeam(player.team, teamScores[player.team]);
				if(teamScores[player.team] >= gameGoesUntil && gameStarted)
				{
					endGame(player);
				}
			}
			else
			{
				if(player.score >= gameGoesUntil && gameStarted)
				{
					endGame(player);
				}
			}
		}
		else if(gameType == GameType.Race)
		{
			// In a race any score while the match is running is the finish, and the scorer wins.
			if(gameStarted)
			{
				endGame(player);
			}
		}
	}

	/// <summary>
	/// Applies only to DynamicPoints matches. Points are kills*10 - deaths*5 + assists*2; for
	/// example, 3 kills, 2 deaths and 1 assist give 30 - 10 + 2 = 22. The team total is summed
	/// again from every player on the same team rather than changed by a difference.
	/// </summary>
	void updateDynamicPoints(Player player)
	{
		if(gameType == GameType.DynamicPoints)
		{
			player.dynamicPoints = player.kills * 10 - player.deaths * 5 + player.assists * 2;
			if(player.dynamicPoints >= gameGoesUntil && gameStarted)
			{
				endGame(player);
			}

			if(isTeam)
			{
				int teamPoints = 0;
				for(int i = 0; i < players.Count; i++)
				{
					if(players[i].team == player.team)
					{
						teamPoints += players[i].dynamicPoints;
					}
				}
				teamDynamicPoints[player.team] = teamPoints;
				scoreBoard.updateScoreForTeam(player.team, teamDynamicPoints[player.team]);
			}
		}
	}

	/// <summary>
	/// RPC entry point: resolves the network view id to the matching players and hands each one to
	/// the Player overload.
	/// </summary>
	[RPC]
	public void gainAnAssist(NetworkViewID assistNetID, Vector3 deadsColor)
	{
		for(int i = 0; i < players.Count; i++)
		{
			//If you have found the player that had an assist
			if(players[i].networkView.viewID == assistNetID)
			{
				gainAnAssist(players[i], deadsColor);
			}
		}	
	}

	/// <summary>
	/// Adds the assist, recomputes dynamic points, and shows the assist popup in the dead player's
	/// colour when the assisting player is local.
	/// </summary>
	public void gainAnAssist(Player assistingPlayer, Vector3 deadsColor)
	{
		assistingPlayer.assists++;
		updateDynamicPoints(assistingPlayer);
		scoreBoard.updateScoreForPlayer(assistingPlayer);

		//If this is the local player
		Player localPlayer = Player.getLocalPlayer(assistingPlayer.networkView.viewID);
		if(isLocalOnly || localPlayer)
		{
			MasterAudio.FireCustomEvent("I got an assist");

			localPlayer.assistText.gameObject.SetActive(true);
			localPlayer.assistText.color = new Color(deadsColor.x, deadsColor.y, deadsColor.z);
			localPlayer.assistTextZeroTime = Time.time;
			localPlayer.assistText.transform.position = new Vector3(assistingPlayer.transform.position.x, assistingPlayer.transform.position.y, -5f);
		}
	}

	//A player died from another player. Called on server computer.
	public void playerDied(Player playerThatDied, Player playerThatKilled)
	{

		//If this is the local player
		Player localPlayer = Player.getLocalPlayer(playerThatDied.networkView.viewID);

		//If there is a playerThatKilled.. if not this was a suicide
		if(playerThatKilled != null)
		{

			//If this is the local player
			Player localPlayerThatKilled = Player.getLocalPlayer(playerThatKilled.networkView.viewID);


			playerThatKilled.kills++;
			playerThatKilled.killStreak++;
			playerThatKilled.lastKillTime = Time.time;
			updateDynamicPoints(playerThatKilled);
			scoreBoard.updateScoreForPlayer(playerThatKilled);

			// Team kill totals are counted only in Kills matches; other modes keep team totals
			// elsewhere.
			if(isTeam && gameType == GameType.Kills)
			{
				teamKills[playerThatKilled.team]++;
				scoreBoard.updateScoreForTeam(playerThatKilled.team, teamKills[playerThatKilled.team]);
				
			}

			if(localPlayerThatKilled)
			{
				// Streaks 1 to 4 each have their own sound and text; every streak of 5 or more
				// shares the last one.
				if(localPlayerThatKilled.killStreak == 1)
				{
					MasterAudio.FireCustomEvent("Killer");
					localPlayerThatKilled.killText.text = "YEAH!";
				}
				else if(localPlayerThatKilled.killStreak == 2)
				{
					MasterAudio.FireCustomEvent("Double Killer");
					localPlayerThatKilled.killText.text = "SUPER YEAH!";
				}
				else if(localPlayerThatKilled.killStreak == 3)
				{
					MasterAudio.FireCustomEvent("Triple Killer");
					localPlayerThatKilled.killText.text = "MEGA YEAH!";
				}
				else if(localPlayerThatKilled.killStreak == 4)
				{
					MasterAudio.FireCustomEvent("Quad Killer");
					localPlayerThatKilled.killText.text = "ULTRA YEAH!";
				}
				else if(localPlayerThatKilled.killStreak >= 5)
				{
					MasterAudio.FireCustomEvent("Unstoppable Killer");
					localPlayerThatKilled.killText.text = "AWESOME SAUCE!";
				}

				if(!isTeam)
				{
					localPlayerThatKilled.killText.color = playerThatDied.renderer.material.color;
				}
				else
				{
					localPlayerThatKilled.killText.color = playerThatDied.blueGun.renderer.material.color * 2 - Color.black;
				}

				localPlayerThatKilled.killText.gameObject.SetActive(true);
				localPlayerThatKilled.killTextZeroTime = Time.time;

				// When the killer's transform sits at Player.vector666, the popup goes to the
				// killer's latestDeathPosition instead.
				if(localPlayerThatKilled.transform.position == Player.vector666)
				{
					localPlayerThatKilled.killText.transform.position = new Vector3(localPlayerThatKilled.latestDeathPosition.x, localPlayerThatKilled.latestDeathPosition.y, -5f);
				}
				else
				{
					localPlayerThatKilled.killText.transform.position = new Vector3(localPlayerThatKilled.transform.position.x, localPlayerThatKilled.transform.position.y, -5f);
				}

			}
		}

		//Player that died has no kill streak
		playerThatDied.killStreak = 0;
		
		playerThatDied.deaths++;

		if(isTeam)
		{
			teamDeaths[playerThatDied.team]++;
		}

		//Sum a player as an assist if the player that died hasn't yet touched the ground after she touched this other player
		if(playerThatDied.networkPlayer == Network.player)
		{
			for(int i = 0; i < players.Count; i++)
			{

				// A player earns an assist when they touched the victim within killByTouchTime and
				// did not land the kill. For example, with a 3 s window, a touch at 10 and a death
				// at 12 give 2 < 3. After the entry is set to 0, the gap at time 12 becomes 12.
				if(Time.time - playerThatDied.assistZeroTimeArray[players[i]] < playerThatDied.killByTouchTime && players[i] != playerThatKilled)
				{
					if(isLocalOnly)
					{
						gainAnAssist(players[i], new Vector3(playerThatDied.playerColor.r, playerThatDied.playerColor.g, playerThatDied.playerColor.b));
					}
					else
					{
						networkView.RPC("gainAnAssist", RPCMode.All, players[i].networkView.viewID, new Vector3(playerThatDied.playerColor.r, playerThatDied.playerColor.g, playerThatDied.playerColor.b));
					}
					playerThatDied.assistZeroTimeArray[players[i]] = 0; //Hack so it sums only one assist per killing session
				}
			}

		}

		if(localPlayer)
		{
			if(playerThatKilled)
			{

				localPlayer.killedText.color = playerThatKilled.playerColor;
				if(UnityEngine.Random.value > .5f)
				{
					localPlayer.killedText.text = "OW!";
				}
				else
				{
					localPlayer.killedText.text = "OOF!";
				}
				Debug.Log("murdered");
				localPlayer.killedTextObject.SetActive(true);
				localPlayer.killedTextZeroTime = Time.time;
				localPlayer.killedText.transform.position = new Vector3(localPlayer.transform.position.x, localPlayer.transform.position.y + 2f, -5f);
	
				MasterAudio.FireCustomEvent("Murdered");
			}
			//If this was a suicide
			else
			{
				// Suicides are counted only on the machine where the dead player is local.
				playerThatDied.suicides++;
				
				if(!isSinglePlayer)
				{
					localPlayer.suicideText.color = playerThatDied.blueGun.renderer.material.color * 2 - Color.black;
					localPlayer.suicideText.gameObject.SetActive(true);
					localPlayer.suicideTextZeroTime = Time.time;
					localPlayer.suicideText.transform.position = new Vector3(playerThatDied.transform.position.x, playerThatDied.transform.position.y + 2f, -5f);
				}
				
			}
		}
		// Run after deaths++ so the death penalty is included in the new total.
		updateDynamicPoints(playerThatDied);

		if(!isSinglePlayer)
		{
			scoreBoard.updateScoreForPlayer(playerThatDied);
		}

		//Hmm, weird bugs happen if this doesn't happen, but with extremely unlikely conditions to happen normally.
		Snake.resetAllSnakes();

		//Has the max amount of kills been reached?
		if(gameType == GameType.Kills && gameStarted)
		{
			if(isTeam)
			{
				if(playerThatKilled && teamKills[playerThatKilled.team] >= gameGoesUntil)
				{
					endGame(playerThatKilled);
				}
			}
			else if(playerThatKilled)
			{
				if(playerThatKilled.kills >= gameGoesUntil)
				{
					endGame(playerThatKilled);
				}
			}
		}
	}

	/// <summary>
	/// Plays a ready sound and marks the scoreboard. Remote ready sounds are muted during the first
	/// second after the level loads. Once readyPlayerCount reaches maxPlayers, the countdown
	/// starts, but only if no match or countdown is already under way.
	/// </summary>
	public void playerReady(Player player)
	{
		if(isLocalOnly || player.networkView.isMine)
		{
			MasterAudio.FireCustomEvent("I readied up");
		}
		else if(Time.timeSinceLevelLoad>1)
		{
			MasterAudio.FireCustomEvent("Other player readied up");
		}

		scoreBoard.playerReady(player);
		readyPlayerCount++;

		if(readyPlayerCount >= maxPlayers && !gameStarted && !startedCountdown)
		{
			if(isLocalOnly)
			{
				startGameRPC(foreverGame);
			}
			else
			{
				networkView.RPC("startGameRPC", RPCMode.All, foreverGame);
			}
		}
		else
		{
			if(isLocalOnly || player.networkView.isMine)
			{
				subtitleText.gameObject.SetActive(false);
			}
		}
	}

	//called in two seperate places on server and client only it is clearly a terrible way to organzie ourselves!
	public void playerUnReady(Player player)
	{

		scoreBoard.playerUnReady(player);
		readyPlayerCount--;
	}

	/// <summary>
	/// Sets startedCountdown at once so no second start can begin. It shows "Game Starting" for 2
	/// s, spawns and freezes the local players, counts 3, 2, 1 one second apart, then releases the
	/// players on "Go!" and calls startGame.
	/// </summary>
	IEnumerator countDown()
	{
		startedCountdown = true;
		
		//Tell the master server this game is closed
		MasterServer.RegisterHost("TwoHooks_Alpha", PlayerPrefs.GetString("multiplayerGameName"), "Closed");


		//Start the countdown
		MasterAudio.FireCustomEvent("Game starting");

		subtitleText.gameObject.SetActive(false);
		// The font size grows threefold, then fourfold, then returns to normal. For example, 35
		// becomes 105, then 105/3*4 = 140, then 140/4 = 35.
		titleText.fontSize *= 3;
		titleText.text = "Game Starting";
		titleGUITextOutline.updateOutline();
		yield return new WaitForSeconds(2f);

		if(gameType == GameType.Race)
		{
			for(int i = 0; i < Player.localPlayers.Length; i++)
			{
				if(isLocalOnly)
				{
					Player.localPlayers[i].startSpawn(UnityEngine.Random.value);
				}
				else
				{
					Player.localPlayers[i].networkView.RPC("startSpawn", RPCMode.All, UnityEngine.Random.value);
				}
			}
		}
		else
		{
			for(int i = 0; i < Player.localPlayers.Length; i++)
			{ 
				if(isLocalOnly)
				{
					Player.localPlayers[i].respawn(UnityEngine.Random.value);
				}
				else
				{
					Player.localPlayers[i].networkView.RPC("respawn", RPCMode.All, UnityEngine.Random.value);
				}
			}
		}
	
	
		// During the countdown the players stay still: the Player component is off, the rigidbody
		// is kinematic and both hooks are reset. Only aiming continues, through
		// canAimGunWhileStarting.
		foreach(Player localPlayer in Player.localPlayers)
		{
			(localPlayer.GetComponent("Player") as Player).enabled = false;
			localPlayer.GetComponent<Blob>().updateMetaballQuadPosition();
			localPlayer.hookScriptBlue.reset();
			localPlayer.hookScriptRed.reset();
			localPlayer.rigidbody.isKinematic = true;
		}
		canAimGunWhileStarting = true;
		
		titleText.fontSize /= 3;
		titleText.fontSize *= 4;
		titleText.text = "3";
		MasterAudio.FireCustomEvent("Countdown");
		titleGUITextOutline.updateOutline();
		yield return new WaitForSeconds(1f);
		titleText.text = "2";
		titleGUITextOutline.updateOutline();
		yield return new WaitForSeconds(1f);
		titleText.text = "1";
		titleGUITextOutline.updateOutline();
		yield return new WaitForSeconds(1f);
		titleText.text = "Go!";
		titleGUITextOutline.updateOutline();

		foreach(Player localPlayer in Player.localPlayers)
		{
			localPlayer.blueGun.SetActive(true);
			localPlayer.redGun.SetActive(true);
			localPlayer.redGunArm.SetActive(true);
			localPlayer.blueGunArm.SetActive(true);
			(localPlayer.GetComponent("Player") as Player).enabled = true;
			localPlayer.rigidbody.isKinematic = false;
			localPlayer.hookBlue.SetActive(true);
			localPlayer.hookRed.SetActive(true);
			
			if(localPlayer.blackHole)
			{
				// (y, -x) and (-y, x) are both perpendicular to the direction away from the black
				// hole, so the handle gets a 400-unit sideways velocity in a random direction. For
				// example, a direction of (1, 0) gives (0, -400) or (0, 400).
				Vector3 directionBlackHole = Vector3.Normalize(localPlayer.transform.position - localPlayer.blackHolePosition);
				if(!localPlayer.pullHandle.rigidbody.isKinematic)
				{
					if(UnityEngine.Random.value>.5f)
					{
						localPlayer.pullHandle.rigidbody.velocity = new Vector3(directionBlackHole.y * 400f, -directionBlackHole.x * 400f);
					}
					else
					{
						localPlayer.pullHandle.rigidbody.velocity = new Vector3(-directionBlackHole.y * 400f, directionBlackHole.x * 400f);
					}
				}
			}
		}
		canAimGunWhileStarting = false;

		startGame();

		yield return new WaitForSeconds(1f);
		titleText.gameObject.SetActive(false);
		titleText.fontSize = titleText.fontSize / 4;

	}

	//Server and clients only
	public void startGame()
	{
		if(!isSinglePlayer)
		{
			MasterAudio.FireCustomEvent("Game start");
			Debug.Log("game start");
			scoreBoard.getRidOfUnusedCircles();
		}

		if(isSinglePlayer)
		{
			bestTimeText.gameObject.SetActive(true);
		}

		//Start recording, but only on the server or if we are in the same screen
		if(Network.isServer || isLocalOnly)
		{
			// Recording is skipped on iOS and Android. A recording still running from an earlier
			// round is stopped before a new one starts.
			if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			{
				if(gameRecorder.isRecording)
				{
					gameRecorder.stopRecording();
				}
				gameRecorder.startRecording();
			}
		}

		//Set up everything for the races

		if(gameType == GameType.Race)
		{

			raceTime.gameObject.SetActive(true);
			titleText.gameObject.SetActive(false);
			
			//Get the previous record
			float bestTime = PlayerPrefs.GetFloat("highScore0" + Application.loadedLevelName, -1);
			//Did the best time exist?
		
			if(bestTime != -1)
			{
				updateTimeText(bestTime, bestTimeText, bestTimeGUITextOutline);
			}
		}
		
		// The NPC reset waits for one fixed update.
		StartCoroutine(resetNPCController());

		titleText.gameObject.SetActive(false);
		subtitleText.gameObject.SetActive(false);

		for(int i = 0; i < Player.localPlayers.Length; i++)
		{
			Player.localPlayers[i].latestCheckpoint = Vector3.zero;
		}
		gameStarted = true;
		teamScores = new int[numTeams];
		teamDeaths = new int[numTeams];
		teamKills = new int[numTeams];
		for(int i = 0; i < numTeams; i++)
		{
			scoreBoard.updateScoreForTeam(i, 0);
		}
		gameOver = false;

		if(gameType != GameType.Race)
		{
			scoreBoard.reset();

			if(isTeam)
			{
				scoreBoard.showTeamScores(numTeams);
			}
		}

		foreach(Player player in players)
		{
			player.kills = 0;
			player.deaths = 0;
			player.score = 0;
			player.suicides = 0;
			player.assists = 0;
		}
		gameStartTime = Time.time;
		runTimer = true;

		//Let all the other players know we started
		if(Network.isServer)
		{
			// Only the server reports the match start.
			StartCoroutine(sendStartEvent());
		}

		//Respawn in kinematic for a race
		if(gameType == GameType.Race)
		{
			for(int i = 0; i < Player.localPlayers.Length; i++)
			{
				Player.localPlayers[i].startSpawn(UnityEngine.Random.value);
			}
		}
	}

	/// <summary>
	/// Posts this machine's network guid when analytics are on, and logs any request error.
	/// </summary>
	IEnumerator sendStartEvent()
	{
		if(GlobalPersistent.instance.analyticsEnabled)
		{
			WWWForm form = new WWWForm();
			form.AddField("guid", Network.player.guid);
			WWW w = new WWW("http://fenteza.com/services/startMatch.php", form);
			yield return w;
			if(!string.IsNullOrEmpty(w.error))
			{
				Debug.Log(w.error);
			}
		}
		yield break;
	}

	IEnumerator resetNPCController()
	{
		yield return new WaitForFixedUpdate();
		npcController.reset();
	}

	//Run from player script on all computers, from host
	public void endGame(Player winner)
	{
		if(foreverGame)
		{
			return;
		}

		for(int i = 0; i < Player.localPlayers.Length; i++)
		{
			//if network, has to be implemented as a network view for now
			if(Network.isClient || Network.isServer)
			{
				Player.localPlayers[i].networkView.RPC("unReady", RPCMode.AllBuffered);
			}
		}

		// A second win in the same match leaves the result as it is.
		if(!gameStarted || gameOver)
		{
			return;
		}
		//Set up game over stuff
		if(pauseMenuOpen)
		{
			pauseMenuClosed();
		}
		gameEndTime = Time.time;
		winnerPlayer = winner;

		// The board has 100 slots per level, from highScore0 (fastest) to highScore99, with
		// matching name keys. The walk runs from 99 up to 0, so slower entries move down one slot
		// until the new time fits. For example, with [10, 20, 30], a time of 25 moves 30 to slot
		// 3, puts 25 in slot 2 (rank 2), and leaves slot 1 alone because 25 is not below 20.
		if(gameType == GameType.Race)
		{
			//Get the final game time of the match (we stop the timer a few lines downn)
			finalGameTime = Time.time - gameStartTime;
			
			//See if the final game time is faster than the slowest time on our highscore board
			if(finalGameTime < PlayerPrefs.GetFloat("highScore99" + Application.loadedLevelName, float.MaxValue))
			{	 
				//We found a faster score than the slowest score.. so now lets find the position in the list and do some tidying
				float[] localHighScores = new float[100];
				
				//For each highscore (in reverse order), see if our score is faster than any of them
				for(int i = localHighScores.Length -1; i >= 0; i--)
				{
					float currentHighScore = PlayerPrefs.GetFloat("highScore" + i + Application.loadedLevelName, float.MaxValue);

					//if the score is not set, set it to float max so we don't accidentally set it as our new highscore
					currentHighScore = currentHighScore == 0 ? float.MaxValue : currentHighScore;

					//If the we have found a place on the highscore board replace the higher time with our shinny new time and replace our name with the nameholder above us until we have the old board
					if(finalGameTime < currentHighScore)
					{
						//If this is not the leading score
						if(i != 0)
						{
							//If the holder above us was not double initialized to the float max value pass it on down.. otherwise leave it blank, double initializing to float.max could cause some errors, including possibly impossible to beat runs forever
							float holderAboveUs = PlayerPrefs.GetFloat("highScore" + (i-1) + Application.loadedLevelName, float.MaxValue);
							holderAboveUs = (holderAboveUs == 0) ? float.MaxValue : holderAboveUs;
							// When the slot above is as fast or faster, this is where the new time belongs;
							// otherwise the slot above moves down one place.
							if(holderAboveUs <= finalGameTime)
							{
								PlayerPrefs.SetFloat("highScore" + (i) + Application.loadedLevelName, finalGameTime);
								PlayerPrefs.SetString("highScoreName" + i + Application.loadedLevelName, winner.playerName);
								localPlayerRank = i;
							}
							else
							{
								PlayerPrefs.SetFloat("highScore" + i + Application.loadedLevelName, holderAboveUs);
								PlayerPrefs.SetString("highScoreName" + i + Application.loadedLevelName, PlayerPrefs.GetString("highScoreName" + (i-1) + Application.loadedLevelName));
							}
						}
					
						//If this is the leading score
						else
						{
							PlayerPrefs.SetFloat("highScore" + i + Application.loadedLevelName, finalGameTime);
							PlayerPrefs.SetString("highScoreName" + i + Application.loadedLevelName, winner.playerName);
							localPlayerRank = i;
		
							// Only a new fastest time updates the on-screen best time.
							bestTimeText.gameObject.SetActive(true);
							updateTimeText(finalGameTime, bestTimeText, bestTimeGUITextOutline);
						}
					}
				}

				//Save the new and shiny highscore board
				PlayerPrefs.Save();
			}



		}

		runTimer = false;
		gameOver = true;

		if(!isSinglePlayer)
		{
			//Send the winner/loser text
			for(int i = 0; i < Player.localPlayers.Length; i++)
			{
				// A local player loses when on a different team from the winner, or, outside team
				// mode, when not the winner.
				if(Player.localPlayers[i].team != winner.team || (!isTeam && Player.localPlayers[i] != winner))
				{
					MasterAudio.FireCustomEvent("Loser");
					Player.localPlayers[i].winText.text = "Loser!";	
					Player.localPlayers[i].winText.transform.parent = Player.localPlayers[i].transform;
					Player.localPlayers[i].winText.gameObject.SetActive(true);
					Player.localPlayers[i].winText.transform.localPosition = new Vector3(0f, 1f, -5f);
					
				}
				else
				{
					MasterAudio.FireCustomEvent("Winner");
					Player.localPlayers[i].winText.text = "Winner!";
					Player.localPlayers[i].winText.transform.parent = Player.localPlayers[i].transform;
					Player.localPlayers[i].winText.gameObject.SetActive(true);
					Player.localPlayers[i].winText.transform.localPosition = new Vector3(0f, 1f, -5f);
				}
			}
		}

		//Stop recording, but only on the server or if we are in the same screen
		if(Network.isServer || isSinglePlayer || isLocalOnly)
		{
			gameRecorder.stopRecording();
			StartCoroutine(sendEndGameData(Network.isServer));
		}
		
		StartCoroutine(sendLeaveMatchData());
		
	}

	/// <summary>
	/// Formats the time with Util.formatTime and redraws the text's outline to match.
	/// </summary>
	public void updateTimeText(float time, GUIText text, GuiTextOutline guiTextOutline)
	{
		text.text = Util.formatTime(time, true, true);
		guiTextOutline.updateOutline();
	}

	[RPC]
	public void spawnAtLastCheckpoint(float randomValue)
	{

	}

	/// <summary>
	/// Plays the open or close sound for the current state and then switches it.
	/// </summary>
	public void togglePauseMenu()
	{
		if(!pauseMenuOpen)
		{
			MasterAudio.FireCustomEvent("Pause Menu Opened");
		}
		else
		{
			MasterAudio.FireCustomEvent("Pause Menu Closed");
		}
		setPauseMenuVisible(!pauseMenuOpen);
		

	}

	public void pauseMenuOpened()
	{	
		setPauseMenuVisible(true);
	}

	public void pauseMenuClosed()
	{	
		setPauseMenuVisible(false);
	}

	/// <summary>
	/// Shows or hides the pause menu; asking for the state it is already in does nothing. On close,
	/// the menu's selection is turned off before the object is hidden. On open, the object is shown
	/// first and then selection is turned on. Only local games change the time scale.
	/// </summary>
	void setPauseMenuVisible(bool visible)
	{
		//We don't need to anything new with the pausemenu
		if(pauseMenu.gameObject.activeSelf == visible)
		{
			return;
		}

		if(!visible)
		{ 
			//If the game is local, stop the pause coroutine and bring timescale and fixeddeltatime back smoothly
			pauseMenu.GetComponentInChildren<MenuSelect>().selectEnabled = visible;
			pauseMenu.GetComponentInChildren<MenuSelect>().updateTarget();
			pauseMenu.SetActive(visible);
			if(isLocalOnly)
			{
				// The coroutines are started by name so that StopCoroutine with the same name can
				// cancel them; this stops a half-done pause and unpause from fighting.
				StopCoroutine("quicklyUnPause");
				StopCoroutine("slowlyPause");
				StartCoroutine("quicklyUnPause");
			}
		}
		else
		{
			pauseMenu.SetActive(visible);
			pauseMenu.GetComponentInChildren<MenuSelect>().selectEnabled = visible;
			pauseMenu.GetComponentInChildren<MenuSelect>().updateTarget();
			if(isLocalOnly)
			{
				StopCoroutine("slowlyPause");
				StopCoroutine("quicklyUnPause");
				StartCoroutine("slowlyPause");
			}
		}

		pauseMenuOpen = visible;

		// After a networked match ends, the result texts are hidden while the menu covers them.
		if(gameOver && !isLocalOnly)
		{
			titleText.gameObject.SetActive(!pauseMenuOpen);
			subtitleText.gameObject.SetActive(!pauseMenuOpen);
		}

		//Light the menu background up/dark
		menuBackground.renderer.enabled = pauseMenuOpen;

		// GameObject.Find only sees active objects, so this hides an options submenu that is still
		// open when the pause menu closes.
		if(GameObject.Find("OptionsMenu") && !visible)
		{
			GameObject.Find("OptionsMenu").SetActive(visible);
		}
		
	}

	/// <summary>
	/// Starts from a stopped game and raises timeScale by 0.2 every 0.05 s: 0.2, 0.4, 0.6, 0.8,
	/// 1.0. The fixed step is scaled along with it. Reopening the menu stops the ramp; the last
	/// lines force full speed in either case.
	/// </summary>
	IEnumerator quicklyUnPause()
	{
		Time.timeScale = 0f;
		while(Time.timeScale < 1 && !pauseMenu.activeSelf)
		{
			Time.timeScale = Mathf.Min(Time.timeScale + .2f, 1f);
			Time.fixedDeltaTime = oldFixeDeltaTime * Time.timeScale;
			yield return new WaitForSeconds(.05f);
		}
		Time.timeScale = 1;
		Time.fixedDeltaTime = oldFixeDeltaTime * Time.timeScale;
	}

	/// <summary>
	/// Drops timeScale from 0.4 by 0.1 every 0.05 s (0.4, 0.3, 0.2, 0.1, 0) while the menu stays
	/// open. The fixed step is scaled from a base of 0.005.
	/// </summary>
	IEnumerator slowlyPause()
	{
		oldFixeDeltaTime = .005f;
		
		Time.timeScale = .4f;
		Time.fixedDeltaTime = oldFixeDeltaTime * Time.timeScale;
		
		while(Time.timeScale > 0f && pauseMenu.activeSelf)
		{
			Time.timeScale = Mathf.Max(Time.timeScale - .1f, 0f);
			Time.fixedDeltaTime = oldFixeDeltaTime * Time.timeScale;
			yield return new WaitForSeconds(.05f);
		}
	}

	/// <summary>
	/// Restores normal time and marks the exit as intentional, so disconnectedFromServer shows no
	/// error. It then disconnects and clears the static instance and local player list. Unless the
	/// application is quitting, it uploads the recording and then loads the menu scene.
	/// </summary>
	public void exitGame(bool applicationQuit)
	{
		MasterAudio.FireCustomEvent("Leave match");
		
		StopCoroutine("slowlyPause");
		
		Time.fixedDeltaTime = oldFixeDeltaTime;
		Time.timeScale = 1f;

		isIntentionallyExiting = true;

		Network.Disconnect();


		instance = null;
		

		Player.localPlayers = null;
		canAimGunWhileStarting = false;
		if(!applicationQuit)
		{
			
			StartCoroutine(sendRecording(true));
		}



	}

	/// <summary>
	/// For each recorded player on the server or local game, uploads the recording when analytics
	/// are on, waiting for each upload before the next. With exiting true it then stores which menu
	/// to open and loads the menu scene.
	/// </summary>
	IEnumerator sendRecording(bool exiting)
	{
		if(GlobalPersistent.instance.analyticsEnabled)
		{
			//if we are the host or the game is local serve
			if(Network.isServer || isLocalOnly)
			{
				// Uses a timestamp so that each match's uploads get their own file names.
				string dateTime = String.Format("{0:MM_dd_yy__HH_mm_ss}", DateTime.Now);

				// Each recorded player is uploaded with a form of its own.
				foreach(Player player in gameRecorder.recordings.Keys)
				{
					WWWForm form = new WWWForm();
					Recording rec = gameRecorder.recordings[player];

					string file_name = PlayerPrefs.GetString("selectedLevel") + "_" + dateTime + "_" + player.playerName;

					byte[] data = null;
					StringBuilder playerString = null;
					StringBuilder hookString = null;
					if(sendDataAsBytes)
					{
						int numBytes = 0;

						// The binary layout is 3 colour floats, the player frame count, the player
						// frames, the hook frame count and then the hook frames. With no frames,
						// this comes to 12 + 4 + 4 = 20 bytes.
						numBytes += 3*FLOAT_SIZE; //color
						numBytes += INT_SIZE;	//number of player frames
						numBytes += INT_SIZE;	//number of hook frames

						numBytes += rec.playerFrames.Count * PlayerFrame.BYTE_SIZE;
						numBytes += rec.hookFrames.Count * HookFrame.BYTE_SIZE;

						data = new byte[numBytes];
						
						int offset = 0;
						
						// BitConverter writes in the machine's own byte order; each write moves
						// the offset forward by the width just copied.
						Array.Copy(BitConverter.GetBytes(player.playerColor.r), 0, data, offset, FLOAT_SIZE);
						offset += FLOAT_SIZE;
						Array.Copy(BitConverter.GetBytes(player.playerColor.g), 0, data, offset, FLOAT_SIZE);
						offset += FLOAT_SIZE;
						Array.Copy(BitConverter.GetBytes(player.playerColor.b), 0, data, offset, FLOAT_SIZE);
						offset += FLOAT_SIZE;
						
						Array.Copy(BitConverter.GetBytes(rec.playerFrames.Count), 0, data, offset, INT_SIZE);
						offset += INT_SIZE;
						foreach(PlayerFrame frame in rec.playerFrames)
						{
							// copyBytes returns the offset just past the frame it wrote, so the
							// frames follow one another in the buffer.
							offset = frame.copyBytes(ref data, offset);
						}
						Array.Copy(BitConverter.GetBytes(rec.hookFrames.Count), 0, data, offset, INT_SIZE);
						offset += INT_SIZE;
						foreach(HookFrame frame in rec.hookFrames)
						{
							offset = frame.copyBytes(ref data, offset);
						}
					}
					else
					{

						//So slow
						playerString = new StringBuilder();
						hookString = new StringBuilder();
						// The text form uses the invariant culture, so the colour is written with
						// '.' decimals in every locale.
						playerString.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", player.playerColor.r, player.playerColor.g, player.playerColor.b));
						foreach(PlayerFrame frame in rec.playerFrames)
						{
							playerString.AppendLine(frame.ToString());
						}
						foreach(HookFrame frame in rec.hookFrames)
						{
							hookString.AppendLine(frame.ToString());
						}
					}

					form.AddField("name", PlayerPrefs.GetString("playerName", "J. Doe"));
					form.AddField("ip", Network.player.ipAddress);
					form.AddField("guid", Network.player.guid);

					if(sendDataAsBytes)
					{
						form.AddBinaryData("recording", data, file_name, "application/octet-stream");
					}
					else
					{
						byte[] playerFile = Encoding.ASCII.GetBytes(playerString.ToString());
						form.AddBinaryData("player", playerFile, file_name + "-player", "text/plain");
						byte[] hookFile = Encoding.ASCII.GetBytes(hookString.ToString());
						form.AddBinaryData("hooks", hookFile, file_name + "-hooks", "text/plain");
					}
					
					WWW w = new WWW("http://fenteza.com/services/storeGameRecording.php", form);

					Debug.Log("Sending player recording");
					yield return w;
					
					Debug.Log("Recording sent");
					if(!String.IsNullOrEmpty(w.error))
					{
						Debug.Log(w.error);
					}
					else
					{
						Debug.Log(w.text);
					}
				}
			}
		}

		if(exiting)
		{
			if(isSinglePlayer)
			{
				PlayerPrefs.SetString("loadMenu", "SinglePlayerMaps");
			}
			else
			{
				PlayerPrefs.SetString("loadMenu", "MultiplayerMenu");
			}
		
			PlayerPrefs.Save();
			Application.LoadLevel("MenuTemplate");
			
		}
	}

	/// <summary>
	/// Posts one end-of-match form per player when analytics are on. It then uploads the recording
	/// with exiting false, so the scene stays loaded.
	/// </summary>
	IEnumerator sendEndGameData(bool isServer)
	{
		Debug.Log("Send end game data damnit");
		if(GlobalPersistent.instance.analyticsEnabled)
		{
			foreach(List<Player> players in networkPlayers.Values)
			{
				foreach(Player player in players)
				{
					WWWForm form = new WWWForm();
					form.AddField("name", player.playerName);
					form.AddField("ip", Network.player.ipAddress);
					form.AddField("guid", Network.player.guid);
					form.AddField("winner_id", 0);
					form.AddField("winningTeam", 0);
					
					WWW w = new WWW("http://fenteza.com/services/endMatch.php", form);
					yield return w;
					Debug.Log("End of game data sent");
					if(!String.IsNullOrEmpty(w.error))
					{
						Debug.Log(w.error);
					}
					else
					{
						Debug.Log(w.text);
					}
				}
			}
		}
		StartCoroutine(sendRecording(false));
		yield break;
	}

	void OnApplicationQuit()
	{
		exitGame(true);
		instance = null;
	}

	/// <summary>
	/// Counts team 0 against every other team. A new player joins team 1 only when team 0 is
	/// strictly larger: 2 against 1 gives team 1, and 1 against 1 gives team 0. With one team or
	/// fewer the answer is always 0.
	/// </summary>
	public int getNewPlayerTeam()
	{
		if(numTeams <= 1)
		{
			return 0;
		}
		int numTeam1 = 0;
		int numTeam2 = 0;
		foreach(Player player in players)
		{
			if(player.team == 0)
			{
				numTeam1++;
			}
			else
			{
				numTeam2++;
			}
		}
		//Tie or team 1 has less people
		if(numTeam1 > numTeam2)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Posts each local player's stats. The host or a local game sends its own guid; a client sends
	/// the game guid stored in PlayerPrefs.
	/// </summary>
	public IEnumerator sendLeaveMatchData()
	{
		if(!GlobalPersistent.instance.analyticsEnabled)
		{
			yield break;
		}
		
		// exitGame clears Player.localPlayers while the uploads below are pending, so the loop
		// keeps its own reference.
		Player[] localPlayers = Player.localPlayers;
		for(int i = 0; i < localPlayers.Length; i++)
		{
			
			Player localPlayer = localPlayers[i];

			WWWForm form = new WWWForm();
			if(Network.isServer || isLocalOnly)
			{
				form.AddField("guid", Network.player.guid);
			}
			else
			{
				form.AddField("guid", PlayerPrefs.GetString("currentGameGUID"));
			}
			form.AddField("ip", Network.player.ipAddress);
			form.AddField("name", localPlayer.playerName);
			form.AddField("scores", localPlayer.score);
			form.AddField("deaths", localPlayer.deaths);
			form.AddField("kills", localPlayer.kills);
			form.AddField("suicides", localPlayer.suicides);
			// The race time is only sent for the winner once the match is over; otherwise 0 is sent.
			if(gameOver && localPlayer == winnerPlayer)
			{
				form.AddField("raceTime", finalGameTime.ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				form.AddField("raceTime", 0);
			}

			WWW w = new WWW("http://fenteza.com/services/leaveMatch.php", form);
			yield return w;
			if(!String.IsNullOrEmpty(w.error))
			{
				Debug.Log(w.error);
			}
			else
			{
				Debug.Log(w.text);
			}
		}
	}

	/// <summary>
	/// Only a disconnect that is neither intentional nor after game over shows "Server
	/// disconnected" and leaves after a delay.
	/// </summary>
	public void disconnectedFromServer(NetworkDisconnection con)
	{	
		if(!isIntentionallyExiting && !gameOver)
		{
			errorText.gameObject.SetActive(true);

			errorText.text = "Server disconnected";
			errorText.GetComponent<GuiTextOutline>().updateOutline();
			titleText.gameObject.SetActive(false);
			subtitleText.gameObject.SetActive(false);

			StartCoroutine(exitInAWhile());
		}
	}

	/// <summary>
	/// A full server and any other connection failure differ only in the message shown; both leave
	/// after the same delay.
	/// </summary>
	public void failedToConnect(NetworkConnectionError error)
	{
		if(error == NetworkConnectionError.TooManyConnectedPlayers)
		{
			errorText.gameObject.SetActive(true);
			errorText.text = "Game is full";
			StartCoroutine(exitInAWhile());
		}
		else
		{
			errorText.gameObject.SetActive(true);
			errorText.text = "Failed to connect to server";

			StartCoroutine(exitInAWhile());
		}
	}

	/// <summary>
	/// Gives the error message 3.5 s on screen, then exits with a recording upload and a menu load.
	/// </summary>
	IEnumerator exitInAWhile()
	{
		yield return new WaitForSeconds(3.5f);
		exitGame(false);
	}

	public void activatePauseMenuNextFrame()
	{
		StartCoroutine(reallyActivatePauseMenuNextFrame());
	}

	/// <summary>
	/// Waits two end-of-frame points and then activates the menu object directly. This bypasses
	/// setPauseMenuVisible, so pauseMenuOpen, the sounds and the time scale stay unchanged.
	/// </summary>
	IEnumerator reallyActivatePauseMenuNextFrame()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		pauseMenu.SetActive(true);
	}
}
