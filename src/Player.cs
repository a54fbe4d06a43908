/*
 * Drives one player's blob body in a grappling-hook game. Each frame it reads touch, mouse,
 * keyboard or controller input, and each physics step it turns the held buttons into firing,
 * pulling and releasing two hooks, then applies swing and pull forces. Collisions and triggers
 * only set flags for checkpoint, death, score and own goal, and the next FixedUpdate turns those
 * flags into death, scoring or checkpoint updates. Death parks the body far off-screen as
 * kinematic, picks the next spawn and glides the camera target there; once the respawn delay
 * passes, FixedUpdate respawns the player. In networked games the owner sends these events as RPCs
 * to all peers, while local-only games call the same methods directly. init must run before the
 * body moves, because it creates the hooks, handles, metaball balls and colours.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using InControl;

public class Player : Blob
{
	// ----------------------------------------------------------------------------
	// variables
	// public
	
	// identifying
	public string playerName;
	public int localPlayerNumber;
	/// <summary>
	/// Shared by all Player instances; init stores this machine's players in it by
	/// localPlayerNumber, and getLocalPlayer searches it.
	/// </summary>
	public static Player[] localPlayers;
	public GameController gameController;
	
	// for other classes to know
	public int team = 0;
	public int score = 0;
	public int deaths = 0;
	public int kills = 0;
	public int suicides = 0;
	public int assists = 0;
	public int slot = -1;
	public int dynamicPoints = 0;
	public int flowPoints = 0;
	
	// hook
	public GameObject hookBlue;
	public GameObject hookRed;
	public Hook hookScriptRed;
	public Hook hookScriptBlue;
	
	// handle
	public GameObject redHandle;
	public GameObject blueHandle;
	public GameObject pullHandle;
	
	// gun
	public GameObject redGun;
	public GameObject blueGun;
	public GameObject redGunArm;
	public GameObject blueGunArm;
	
	public Ball redGunBall;
	public Ball blueGunBall;
	
	public Ball redGunArmBall;
	public Ball blueGunArmBall;
	
	public AudioSource leftTriggerSound;
	public AudioSource flowCoinSound;
	
	public bool ready = false; // Player is ready to play, or accepted the games conditions
	
	// eyes
	public SpriteRenderer eyesRenderer;
	public Sprite defaultEyes;
	public Sprite closedEyes;
	public Sprite collidedEyes;
	public Sprite squintyEyes;
	public Sprite angryEyes;
	/// <summary>
	/// Time of the last pain-eye change; whichEyesToUse holds the other expressions back until
	/// eyesMinimumTime has passed since then.
	/// </summary>
	public float eyesZeroTime;
	private bool blinking;
	public bool showPainEyes = false;
	private int blinkCounter;
	private float eyesMinimumTime = 0.8f;
	/// <summary>
	/// Players whose hooks are pulling this body; addAPullingBody appends to it and
	/// attachedToMeActions turns its entries into pull velocity.
	/// </summary>
	public List<Player>        whosPullingMe                 = new List<Player>();
	public float               hookRadius;
	public float               gunRadius;
	public float               gunArmRadius;
	public Vector3             spawnPoint1;
	public Vector3             spawnPoint2;
	public Vector3             spawnPoint3;
	
	/// <summary>
	/// Seconds after lastPlayerToTouchMeZeroTime at which updateKillTouch forgets the last toucher,
	/// so a later death is not credited to them.
	/// </summary>
	public float killByTouchTime = 3.5f;
	public ArrayList touchZeroTime = new ArrayList ();
	public ArrayList recentTouchNetIDS = new ArrayList ();
	public bool isAlive = true;
	
	private float colorShiftMax = .4f;
	private float colorShiftSpeed = .01f;
	
	private float playerRadius = 1;
	
	/// <summary>
	/// Window in seconds after a button goes down in which hookActions may still fire; a button
	/// held longer than 0.1 s without firing cannot fire until it is released and pressed again.
	/// </summary>
	private float timeSinceButtonPressToAttachWithinRadius = 0.1f;
	private float singlePlayerRespawnTime = 1.8f;
	
	//swing settings
	private Vector2  bothHookVelocity;
	/// <summary>
	/// Filled in init with every object tagged SpawnPoint; respawn and death turn a random value in
	/// 0..1 into an index into this list.
	/// </summary>
	private ArrayList spawnPoints=new ArrayList();
	private ArrayList spawnPointsLastSpawnTime=new ArrayList();
	
	//movement speeds
	public float hookSpeed;
	public float pullSpeed;
	public float SwingSpeed;
	public float freeMoveSpeed;
	public float hookReturnSpeed;
	
	/// <summary>
	/// FixedUpdate respawns a dead multiplayer player once Time.time minus deathRespawnZeroTime
	/// exceeds this delay; death sets the zero time.
	/// </summary>
	public float multiplayerDeathRespawnTime;
	public float deathRespawnZeroTime;
	
	/// <summary>
	/// Button state for the two hooks, rebuilt in every Update; the zero times are
	/// realtimeSinceStartup values taken on the frame a button went from up to down.
	/// </summary>
	public bool redButtonWasPressed;
	public bool blueButtonWasPressed;
	public float redButtonWasPressedZeroTime;
	public float blueButtonWasPressedZeroTime;
	
	/// <summary>
	/// Start reads false as meaning init has not been called by other code yet; init sets it true
	/// for non-ghost players, and Update reads input only while it is true.
	/// </summary>
	public bool shouldUpdate = false;
	
	//level specific
	public Vector3 latestCheckpoint;
	private CameraScrolling cameraScrollingScript;
	
	//all touch events passed vars
	public Player lastPlayerToTouchMe = null;
	/// <summary>
	/// When nonzero, updateKillTouch clears lastPlayerToTouchMe once killByTouchTime seconds have
	/// passed since this time.
	/// </summary>
	public float lastPlayerToTouchMeZeroTime = 0;
	
	/// <summary>
	/// Set by OnTriggerEnter, then consumed and cleared by the next local FixedUpdate, so collision
	/// callbacks never kill or score directly.
	/// </summary>
	private bool hitCheckPoint = false;
	private bool hitDeath = false;
	private bool hitScore = false;
	private bool hitOwnGoal = false;
	
	private GameObject lastCollidedObject;
	
	/// <summary>
	/// Set in Start when a BlackHole object exists; gravity is then zeroed and FixedUpdate pulls
	/// the body and arms toward blackHolePosition instead.
	/// </summary>
	public bool blackHole = false;
	public Vector3 blackHolePosition;
	
	public Calibration controller;
	
	public NetworkPlayer networkPlayer;
	public bool spawnAtBegining = false;
	/// <summary>
	/// Ghost players get no network identity, skip input in Update and most of FixedUpdate, and
	/// ignore triggers.
	/// </summary>
	public bool isGhostPlayer = false;
	
	//Color shifting when grabbing rocks
	public Color playerColor; // RGB, Alpha
	public Color shiftedPlayerColor;
	private float colorShiftAmount = 0;
	private bool colorShiftingLighter = false;
	
	//ghost playback
	public bool isHookPlaybackActive = false;
	public bool isPlayerPlaybackActive = false;
	
	//death animation
	public Vector3 latestDeathPosition;
	public GameObject deathAnimationPrefab;
	
	//screen messages for kill score
	private GameObject singlePlayerSpawn;
	private Vector3 armPosition;
	private Vector2 aimDirection;
	public float lastKillTime = 0;
	public bool activePlayer = true;
	public float killTextScreenTime = 1.2f;
	public float killedTextScreenTime = 1.2f;
	public float suicideTextScreenTime = 1.2f;
	public float scoredTextScreenTime = 1.2f;
	private float assistTextScreenTime = 1.2f;
	
	public int killStreak = 0;
	public Rock hitByThisRock;
	
	public bool dontChangeEyes = true;
	
	private Color transparentWhite = new Color (1,1,1,0);
	private Color transparentRed = new Color (1,0,0,0);
	private LineRenderer lineRenderer;
	private int lineRendererPositionCount;
	
	// splats for walls
	public Material splatMaterial1;
	public Material splatMaterial2;
	public Material splatMaterial3;
	
	/// <summary>
	/// While true, the two-hook velocity boost rises from 1.25 to 2.25 per physics step and a held,
	/// attached hook returns once it is close; Update clears it shouldHoldShootingTime seconds
	/// after its zero time.
	/// </summary>
	public bool shouldHoldShooting;
	public float shouldHoldShootingZeroTime;
	
	public bool isMenuTemplate = false;
	public bool redWasFalse;
	public bool blueWasFalse;
	/// <summary>
	/// Parking position far outside the level, used for freshly created hooks and for dead bodies.
	/// </summary>
	public static Vector3 vector666 = new Vector3(-666,-666,-666);
	/// <summary>
	/// Last time each opposing player started pulling this one, keyed by that player.
	/// </summary>
	public Dictionary<Player,float> assistZeroTimeArray = new Dictionary<Player,float> ();
	public AnimationCurve playerSlowDown;
	public GameObject cameraTarget;
	private float timeLastActive;
	private float lastActiveZeroTime;
	private float playerInactivatesAfterThisManySeconds = 10f;
	public float shouldHoldShootingTime = 0.8f;
	
	public GameObject aboveHeadText;
	public GameObject killTextObject;
	public GameObject killedTextObject;
	public GameObject scoredTextObject;
	public GameObject assistTextObject;
	public GameObject winTextObject;
	public GameObject suicideTextObject;
	
	public TextMesh killText;
	public float killTextZeroTime;
	public TextMesh killedText;
	public float killedTextZeroTime;
	public TextMesh suicideText;
	public float suicideTextZeroTime;
	public TextMesh scoredText;
	public float scoredTextZeroTime;
	public TextMesh assistText;
	public float assistTextZeroTime;
	public TextMesh winText;
	
	public ParticleSystem lastCollidedCheckpointParticleSystem;
	/// <summary>
	/// Spawn index chosen at death, so the camera glide and the later respawn use the same point;
	/// -1 until the first death, and while it is -1 FixedUpdate draws a fresh random spawn.
	/// </summary>
	private int nextSpawnIndex = -1;
	
	/// <summary>
	/// Start clears this when joysticks are present or on iPhone or Android, which switches aimGun
	/// and Update from mouse input to controller or touch.
	/// </summary>
	private bool mouseControlsOnly = true;
	
	/// <summary>
	/// Looks up the scene's GameController and single-player spawn, and copies the three splat
	/// materials from resources so setGunAndHookColor can tint the copies without changing the
	/// shared originals.
	/// </summary>
	void Awake() {
		if(GameObject.Find("GameController")) {
			gameController = GameObject.Find("GameController").GetComponent<GameController>();
		}
		
		singlePlayerSpawn = GameObject.Find("SpawnPointSingleplayer");
	
		splatMaterial1 = new Material(((GameObject)Resources.Load("Splat1")).renderer.sharedMaterial);
		splatMaterial2 = new Material(((GameObject)Resources.Load("Splat2")).renderer.sharedMaterial);
		splatMaterial3 = new Material(((GameObject)Resources.Load("Splat3")).renderer.sharedMaterial);
	}
	
	void Start () {
		// The menu flag makes init pick a random colour and makes FixedUpdate destroy the player
		// once it is flung more than 50 units from the origin.
		if (Application.loadedLevelName == "MenuTemplate") {
			isMenuTemplate = true;
		}
		
		if (!isGhostPlayer) {
			if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly || networkView.isMine))) {
				// Local players after the first use the names that the in-game options save under their number.
				playerName = PlayerPrefs.GetString("playerName" + (localPlayerNumber == 0 ? "" : "" + localPlayerNumber), "J. Doe"); // Faceless name? All is anonymous...
			}
		}
		if (!shouldUpdate) {
			// A player not set up through init by other code initialises itself here, and one that
			// is not a ghost as local player 0.
			if (!isGhostPlayer) localPlayers = new Player[1];
			// Each channel falls back to a random value when no colour is saved, so a player with
			// no saved colour gets a random one.
			Color savedColor = new Color(
				PlayerPrefs.GetFloat("colorR", Random.value),
				PlayerPrefs.GetFloat("colorG", Random.value),
				PlayerPrefs.GetFloat("colorB", Random.value));
			// All seven view IDs are unassigned here; init still writes the unassigned player ID
			// onto this object's network view for a non-ghost player.
			init(Network.player, NetworkViewID.unassigned, savedColor, NetworkViewID.unassigned, NetworkViewID.unassigned, NetworkViewID.unassigned, NetworkViewID.unassigned, NetworkViewID.unassigned, NetworkViewID.unassigned, NetworkViewID.unassigned, 0);
		}
		
		if (GameController.instance) {
			cameraScrollingScript = (CameraScrolling)Camera.main.GetComponent("CameraScrolling");
		}
		
		// Named spawn objects override the positions init found by tag; SpawnPoint3 is read only
		// here.
		if (GameObject.Find("SpawnPoint1"))
			spawnPoint1 = GameObject.Find("SpawnPoint1").transform.position;
		if (GameObject.Find("SpawnPoint2"))
			spawnPoint2 = GameObject.Find("SpawnPoint2").transform.position;
		if (GameObject.Find("SpawnPoint3") != null)
			spawnPoint3 = GameObject.Find("SpawnPoint3").transform.position;
		
		if (GameObject.Find("BlackHole") != null) {
			blackHole = true;
			Physics.gravity = Vector3.zero;
			blackHolePosition = GameObject.Find("BlackHole").transform.position;
		}
		else {
			blackHole = false;
		}
		
		if (!isGhostPlayer) {
			// Controller or touch input replaces mouse aiming when joysticks are present or on
			// mobile platforms.
			if (GlobalPersistent.instance.hasJoysticks || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) { // for now...
				mouseControlsOnly = false;
			}
			
		    if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly || networkView.isMine))) {
				// Only the owning side of a networked game sends its name, buffered so that peers
				// joining later still receive it.
				if (GameController.instance != null && (GameController.instance && !GameController.instance.isLocalOnly) && Application.loadedLevelName != "MenuTemplate") {
					networkView.RPC("setPlayerName", RPCMode.OthersBuffered, new object[] { playerName });
				}
			}
			
			// The first spawn is decided once: directly in local games, or by the server as an RPC
			// to all peers so every peer uses the same random value.
			if (Network.isServer || GameController.instance == null || (GameController.instance && GameController.instance.isLocalOnly)) {
				if (GameController.instance == null || (GameController.instance && GameController.instance.isLocalOnly)) {
					respawn(Random.value);
				}
				else if (Application.loadedLevelName != "MenuTemplate") {
					networkView.RPC("respawn", RPCMode.All, Random.value);
				}
			}
			
			if (gameController && gameController.isSinglePlayer) {
				// only one person playing,  start the game!
				gameController.startGame();
			}
		}
		
		// Eyes start closed, and dontChangeEyes keeps them that way until the first blink call;
		// that call comes after 5 s in DemoLevel1Final and at once elsewhere, and then every 0.2
		// s.
		eyesRenderer.sprite = closedEyes;
		if (Application.loadedLevelName == "DemoLevel1Final" ) {
			InvokeRepeating("blink", 5, .2f);
		}
		else  {
			InvokeRepeating("blink", 0, .2f);
		}
		
		Vector3 previousEyesPosition = eyesRenderer.transform.localPosition;
		eyesRenderer.transform.parent = this.blobQuad.transform;
		// make sure .... the eyesRenderer is maintained if moved manually
		eyesRenderer.transform.localPosition = previousEyesPosition;
	}
	
	// Side effects of whichEyesToUse, sets eyesRenderer sprite, blinking, showPainEyes, dontChangeEyes
	void whichEyesToUse () { //Sets current eye sprite
		if (dontChangeEyes) {
			return;
		}
		if (!blinking) {
			if (hookScriptRed.isAttached || hookScriptBlue.isAttached) {
				if (Time.time - eyesZeroTime > eyesMinimumTime) {
					eyesRenderer.sprite = squintyEyes;
				}
			}
			if (!hookScriptRed.isAttached && !hookScriptBlue.isAttached && Time.time - eyesZeroTime > eyesMinimumTime) {
				eyesRenderer.sprite = defaultEyes;
			}
			if (hookScriptRed.isAttached && hookScriptBlue.isAttached && Time.time - eyesZeroTime > eyesMinimumTime) {
				eyesRenderer.sprite = angryEyes;
			}
			if(showPainEyes){ 
				showPainEyes = false;
				eyesRenderer.sprite = collidedEyes;
				eyesZeroTime = Time.time;
			}
		}
		else {
			eyesRenderer.sprite = closedEyes;
		}
	}
	
	/// <summary>
	/// Called every 0.2 s. Random.Range(0, 10) returns 0 to 9, so only 9 passes, and each call
	/// starts or continues a blink with a 1 in 10 chance. The sound plays only when the eyes close
	/// and only for this network peer's player.
	/// </summary>
	void blink() { //Sets blink
		dontChangeEyes = false;
		if(Random.Range(0, 10) > 8){
			if (!blinking) {
				if (networkPlayer == Network.player) {
					MasterAudio.FireCustomEvent("Blink eyes");
				}
			}
			blinking = true;
		}
		else{
			blinking = false;
		}
	}
	
	/// <summary>
	/// Sets the player up for local, remote or ghost use, and must run before the player moves. It
	/// registers local players, assigns network IDs, creates both hooks, picks three sub-blobs as
	/// handles, builds the metaball balls, sets colours and creates the hidden above-head texts.
	/// Non-ghost players leave it with shouldUpdate set, which Start and Update read.
	/// </summary>
	public void init(NetworkPlayer networkPlayer, NetworkViewID playerID, Color c, 
		NetworkViewID hookID1, 			//2
		NetworkViewID hookID2,			//3
		NetworkViewID redGunArmID,		//4
		NetworkViewID blueGunArmID,		//5
		NetworkViewID handleID1,		//6
		NetworkViewID handleID2,		//7
		NetworkViewID handleID3,		//8
		int playerNumber = 0) {
		
		localPlayerNumber = playerNumber;
		
		if (Application.loadedLevelName == "CalibrateController" || Application.loadedLevelName == "MenuTemplate") {
			// In these scenes there is one slot per input device, at least 1, indexed by
			// localPlayerNumber; players initialised earlier keep their slots.
			if (localPlayers == null || localPlayers.Length != Mathf.Max(InputManager.Devices.Count, 1)) {
				localPlayers = new Player[Mathf.Max(InputManager.Devices.Count, 1)];
			}
		}
		
		// Only this machine's non-ghost players get a calibration controller, a slot in
		// localPlayers and a camera target object that follows them.
		if (!isGhostPlayer && networkPlayer == Network.player && localPlayers != null) {
			controller = Calibration.instances[localPlayerNumber];
			localPlayers[localPlayerNumber] = this;
			TrackPlayerIfNotDead trackPlayerScript;
			this.cameraTarget = new GameObject("Player Camera Target");
			trackPlayerScript = this.cameraTarget.AddComponent<TrackPlayerIfNotDead>();
			trackPlayerScript.playerToTrack = this;
		}
		if (!isGhostPlayer) { // Can't have real networkViewID
			this.gameObject.networkView.viewID = playerID;
			this.networkPlayer = networkPlayer;
		}
		
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("SpawnPoint")) {
			spawnPoints.Add(g);
			if (g.name == "SpawnPoint1") {
				spawnPoint1 = g.transform.position;
			}
			if (g.name == "SpawnPoint2") {
				spawnPoint2 = g.transform.position;
			}
		}
		
		base.init(c);
		
		// Both hooks are created at the parking position and stay there until fired.
		hookRed = (GameObject)Instantiate(Resources.Load("Hook"), vector666, Quaternion.identity);
		hookBlue = (GameObject)Instantiate(Resources.Load("Hook"), vector666, Quaternion.identity);
		
		// Ghost hooks lose their network views, so they take no part in network traffic.
		if (isGhostPlayer) {
			Destroy(hookRed.networkView);
			Destroy(hookBlue.networkView);
		} 
			
		hookScriptRed = hookRed.GetComponent("Hook") as Hook;
		hookScriptBlue = hookBlue.GetComponent("Hook") as Hook;
		
		// Blue is the left hook and red the right; touch finger 0 drives red and finger 1 drives
		// blue.
		hookScriptBlue.isLeft = true;
		hookScriptRed.isLeft = false;
		
		hookScriptRed.touchID = 0;
		hookScriptBlue.touchID = 1;
		
		// With 16 sub-blobs, for example, the red, blue and pull handles are sub-blobs 0, 8 and 4.
		redHandle = subBlobs[0]; //redhandle starts at front
		blueHandle = subBlobs[numSubBlobs / 2]; //bluehandle is half way through the loop
		pullHandle = subBlobs[numSubBlobs / 4]; //pullHandle is on the backside, starts at the left of player
		
		// In networked games the server-issued IDs are written onto the arm and handle views, and
		// rigidbody sync is switched on for the handles.
		if (!isGhostPlayer && GameController.instance && !GameController.instance.isLocalOnly) {
			redGunArm.networkView.viewID = redGunArmID;
			blueGunArm.networkView.viewID = blueGunArmID;
			redHandle.networkView.viewID = handleID1;
			blueHandle.networkView.viewID = handleID2;
			pullHandle.networkView.viewID = handleID3;
			
			redHandle.networkView.enabled = true;
			blueHandle.networkView.enabled = true;
			pullHandle.networkView.enabled = true;
		
			redHandle.GetComponent<NetworkRigidbody>().enabled = true;
			blueHandle.GetComponent<NetworkRigidbody>().enabled = true;
			pullHandle.GetComponent<NetworkRigidbody>().enabled = true;
		}
		
		// Bodies simulated elsewhere, meaning ghosts or other peers' players, are made kinematic
		// so only synced positions move them; a ghost's pull handle stays non-kinematic.
		if (isGhostPlayer || ((GameController.instance != null) && (GameController.instance && !GameController.instance.isLocalOnly) && !networkView.isMine)) {
			tag = "Other Player";
			redHandle.rigidbody.isKinematic = true;
			blueHandle.rigidbody.isKinematic = true;
			if (!isGhostPlayer) {
				pullHandle.rigidbody.isKinematic = true;
			}
			rigidbody.isKinematic = true;
		}
		
		redGunBall = new Ball(redGun, gunRadius);
		blueGunBall = new Ball(blueGun, gunRadius);
		
		hookScriptRed.hookBall = new Ball(hookRed, hookRadius);
		hookScriptBlue.hookBall = new Ball(hookBlue, hookRadius);
		
		// With a metaball renderer, the guns, arms and hooks are drawn as metaballs, so their own
		// renderers and this body's renderer are switched off.
		if (metaballRenderer) {
			blueGunArmBall = new Ball(blueGunArm, gunArmRadius);
			redGunArmBall = new Ball(redGunArm, gunArmRadius);
			
			metaballRenderer.addBall(redGunBall);
			metaballRenderer.addBall(blueGunBall);
			
			metaballRenderer.addBall(redGunArmBall);
			metaballRenderer.addBall(blueGunArmBall);
			
			metaballRenderer.addBall(hookScriptRed.hookBall);
			metaballRenderer.addBall(hookScriptBlue.hookBall);
			
			blueGun.renderer.enabled = false;
			redGun.renderer.enabled = false;
			redGunArm.renderer.enabled = false;
			blueGunArm.renderer.enabled = false;
			hookRed.renderer.enabled = false;
			hookBlue.renderer.enabled = false;
			this.renderer.enabled = false;
			
		}
		// The gun balls created above are passed in here, so they must exist before this call.
		hookScriptRed.init(this, hookID1, redGunBall, redHandle, this.hookRed);
		hookScriptBlue.init(this, hookID2, blueGunBall, blueHandle, this.hookBlue);
		
		if (isMenuTemplate) {
			setColor (new Color (Random.Range(0.0f, 1f), Random.Range(0.0f, 1f), Random.Range(0.0f, 1f)));
		}
		else {
			setColor(c);
		}

		// The owner's rigidbody sync stays off until respawnAtIndex or death turns it back on.
		if (!isGhostPlayer && networkView.isMine) {
			setNetworkingEnabled(false);
		}
		
		if (!isGhostPlayer) {
			shouldUpdate = true;
			
			// Without a game controller, a non-menu player spawns at once.
			if (!gameController && Application.loadedLevelName != "MenuTemplate") {
				respawn(Random.value);
			}
		}
		
		// Each above-head message is its own copy of the aboveHeadText template, hidden until an
		// event shows it; Update hides them again after their screen time.
		if (aboveHeadText) {
			killedTextObject = (GameObject)Instantiate(aboveHeadText);
			killedText = killedTextObject.GetComponent<TextMesh>();
			killedText.text = "OW!";
			killTextObject = (GameObject)Instantiate(aboveHeadText);
			killText = killTextObject.GetComponent<TextMesh>();
			killText.text = "YEAH!";
			assistTextObject = (GameObject)Instantiate(aboveHeadText);
			assistText = assistTextObject.GetComponent<TextMesh>();
			assistText.text = "You Helped!";
			scoredTextObject = (GameObject)Instantiate(aboveHeadText);
			scoredText = scoredTextObject.GetComponent<TextMesh>();
			scoredText.text = "Scored!";
			suicideTextObject = (GameObject)Instantiate(aboveHeadText);
			suicideText = suicideTextObject.GetComponent<TextMesh>();
			suicideText.text = "Ugh!";
			winTextObject = (GameObject)Instantiate(aboveHeadText);
			winText = winTextObject.GetComponent<TextMesh>();
			
			winTextObject.SetActive(false);
			killedTextObject.SetActive(false);
			killTextObject.SetActive(false);
			assistTextObject.SetActive(false);
			scoredTextObject.SetActive(false);
			suicideTextObject.SetActive(false);
		}
		lastActiveZeroTime = Time.time;
	}
	
	[RPC] public void playerJoined () {
		gameController.playerJoined(this);
	}
	
	/// <summary>
	/// Runs each physics step. It resets the sub-blob collision guard and updates the eyes; for a
	/// locally controlled player it then handles respawn after death, drives both hooks, resolves
	/// the trigger flags set since the last step, boosts and steers swing velocity, and applies the
	/// black-hole pull.
	/// </summary>
	protected override void FixedUpdate () {
		base.FixedUpdate ();
		onCollisionAlreadyCalledBySubBlobThisFrame = false;
		if (isMenuTemplate && Vector3.Distance (Vector3.zero, transform.position) > 50f) {
			Destroy (this.gameObject);
		}
		
		whichEyesToUse();
		
		if (isGhostPlayer) {
			return;
		}
		
		if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly || networkView.isMine))) { // Local player pulling stuff
			// Above 23 units per second the high-speed sound event fires on every step.
			if (this.rigidbody.velocity.magnitude > 23) { // I am going quite fast
				MasterAudio.FireCustomEvent("Going high speed");
			}
			// A kinematic body here means the player is dead and waiting, because death sets
			// isKinematic and deathRespawnZeroTime. Multiplayer waits multiplayerDeathRespawnTime,
			// and single player waits singlePlayerRespawnTime, which is 1.8 s.
			if (gameController && !gameController.isSinglePlayer && Time.time - deathRespawnZeroTime > multiplayerDeathRespawnTime && this.rigidbody.isKinematic) {
				if ((GameController.instance == null || (GameController.instance && GameController.instance.isLocalOnly))) {
					// After the first death nextSpawnIndex holds the spawn chosen at death, which
					// is where setCameraTargetPosition moved the camera target.
					if (nextSpawnIndex == -1) {
						respawn(Random.value);
					}
					else {
						respawnAtIndex(nextSpawnIndex);
					}
				}
				else if (Application.loadedLevelName != "MenuTemplate") {
					if (nextSpawnIndex == -1) {
						networkView.RPC("respawn", RPCMode.All, Random.value);
					}
					else {
						networkView.RPC("respawnAtIndex", RPCMode.All, nextSpawnIndex);
					}
				}
				
				// Camera scrolling comes back on, and the body restarts from rest with a small
				// downward push.
				cameraScrollingScript.enabled = true;
				rigidbody.isKinematic = false;
				rigidbody.velocity = Vector3.zero;
				rigidbody.AddForce(Vector3.down);
			}
			else if (gameController && gameController.isSinglePlayer && Time.time - deathRespawnZeroTime > singlePlayerRespawnTime && this.rigidbody.isKinematic) {
				if ((GameController.instance == null || (GameController.instance && GameController.instance.isLocalOnly))) {
					if (nextSpawnIndex == -1) {
						respawn(Random.value);
					}
					else {
						respawnAtIndex(nextSpawnIndex);
					}
				}
				else if (Application.loadedLevelName != "MenuTemplate") {
					if (nextSpawnIndex == -1) {
						networkView.RPC("respawn", RPCMode.All, Random.value);
					}
					else {
						networkView.RPC("respawnAtIndex", RPCMode.All, nextSpawnIndex);
					}
				}
				
				cameraScrollingScript.enabled = true;
				rigidbody.isKinematic = false;
				rigidbody.velocity = Vector3.zero;
				rigidbody.AddForce(Vector3.down);
			}

			if (isAlive) {
				hookActions(blueButtonWasPressed, hookBlue, hookScriptBlue, blueHandle, blueGunBall, "blue", blueButtonWasPressedZeroTime);
				hookActions(redButtonWasPressed, hookRed, hookScriptRed, redHandle, redGunBall, "red", redButtonWasPressedZeroTime);

				// The flags are handled in priority order: checkpoint, then death, then score,
				// then own goal. Only one is acted on per step, and all are cleared after the
				// swing code below.
				if (hitCheckPoint) {
					latestCheckpoint = ((Checkpoint)lastCollidedObject.GetComponent("Checkpoint")).spawnPosition.transform.position;
				}
				else if (hitDeath) {
					// For a rock hit nothing happens in Basketball; other game types choose the
					// killer below.
					if (hitByThisRock) {
						if (gameController.gameType == GameType.Basketball) {
							
						}
						else {
							// Game Type kills or race
							
							if (GameController.instance.lastTouchRockGame) {
								if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
									death(Random.value, hitByThisRock.lastPlayerToTouchRock, rigidbody.velocity);
								}
								else {
									// Networked deaths send the killer as a view ID, and the RPC
									// overload of death turns it back into a player on each peer.
									networkView.RPC("death", RPCMode.All, Random.value, hitByThisRock.lastPlayerToTouchRock.networkView.viewID, rigidbody.velocity);
								}
							} else {
								// Killer search: first the rock's current pullers, scanned from
								// the last entry, taking the first that is not this player and is
								// an opponent, or any player when teams are off. Failing that, the
								// same test runs over whoGetsKills, and if both fail the death has
								// no killer.
								bool hitByPullingBody = false;
								for (int i = hitByThisRock.whosPullingMe.Count -1; i >= 0; i--) {
									if (hitByThisRock.whosPullingMe[i].playerScript.team != team || GameController.instance.isTeam == false) {
										if (hitByThisRock.whosPullingMe[i].playerScript != this) {
											if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
												death(Random.value, hitByThisRock.whosPullingMe[i].playerScript, rigidbody.velocity);
											}
											else {
												networkView.RPC("death", RPCMode.All, Random.value, hitByThisRock.whosPullingMe[i].playerScript.networkView.viewID, rigidbody.velocity);
											}
											
											hitByPullingBody = true;
											break;
										}
									}
								}
								if (!hitByPullingBody) {
									for (int i = hitByThisRock.whoGetsKills.Count -1; i >= 0; i--) {
										if (hitByThisRock.whoGetsKills[i].team != team || GameController.instance.isTeam == false) {
											if (hitByThisRock.whoGetsKills[i] != this) {
												if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
													death(Random.value, hitByThisRock.whoGetsKills[i], rigidbody.velocity);
												}
												else {
													networkView.RPC("death", RPCMode.All, Random.value, hitByThisRock.whoGetsKills[i].networkView.viewID, rigidbody.velocity);
												}
												hitByPullingBody = true;
												break;
											}
										}
									}
									
									if (!hitByPullingBody) {
										if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
											death(Random.value, null, rigidbody.velocity);
										}
										else {
											networkView.RPC("death", RPCMode.All, Random.value, NetworkViewID.unassigned, rigidbody.velocity);
										}
										
									}								
								}
							}
						}
					}
					else {
						// A death without a rock, such as touching a Death object, is credited to
						// lastPlayerToTouchMe, which updateKillTouch may already have cleared.
						if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
							death(Random.value, lastPlayerToTouchMe, rigidbody.velocity);							
						}
						else {
							// A null toucher is sent as an unassigned view ID, which the RPC
							// overload maps back to no killer.
							if (lastPlayerToTouchMe == null) {
								networkView.RPC("death", RPCMode.All, Random.value, NetworkViewID.unassigned, rigidbody.velocity);								
							}
							else {
								networkView.RPC("death", RPCMode.All, Random.value, lastPlayerToTouchMe.networkView.viewID, rigidbody.velocity);	
							}
						}
					}
				}
				else if (hitScore) {
					if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
						playerScore(Random.value);
					}
					else {
						networkView.RPC("playerScore", RPCMode.All, Random.value);	
					}
				}
				else if (hitOwnGoal) {
					// An own goal counts as a death credited to the last toucher.
					if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
						death(Random.value, lastPlayerToTouchMe, rigidbody.velocity);							
					} else {
						if (lastPlayerToTouchMe == null) {
							networkView.RPC("death", RPCMode.All, Random.value, NetworkViewID.unassigned, rigidbody.velocity);
						}
						else {
							networkView.RPC("death", RPCMode.All, Random.value, lastPlayerToTouchMe.networkView.viewID, rigidbody.velocity);	
						}
					}
				}
				
				// With both hooks attached, the handle velocities are multiplied on every physics
				// step, so the speed compounds: 4 becomes 5 after one step at 1.25, or 9 at 2.25.
				if (hookScriptBlue.isAttached && hookScriptRed.isAttached) {
					
					if (hookScriptRed.isAttachedToRock && hookScriptBlue.isAttachedToRock) {
						redHandle.rigidbody.velocity *= 1.25f;
						blueHandle.rigidbody.velocity *= 1.25f;
					}
					else if (shouldHoldShooting) {
						// clutch action, increase power to attack player 2.25f
						redHandle.rigidbody.velocity *= 2.25f;
						blueHandle.rigidbody.velocity *= 2.25f;
					}
					else {
						// preserve velocities, hook  around
						redHandle.rigidbody.velocity *= 1.25f;
						blueHandle.rigidbody.velocity *= 1.25f;
					}
				}
				
				attachedToMeActions();
			}
			// These speeds are read after the boost; the swing code below changes only the
			// direction and then restores these magnitudes.
			var redMagnitude = Vector3.Magnitude (redHandle.rigidbody.velocity);
			var blueMagnitude = Vector3.Magnitude (blueHandle.rigidbody.velocity);
			// p is the player-to-hook vector rotated 90 degrees, which is the swing tangent, and
			// the gun's offset is projected onto it, so aiming along the tangent adds speed that
			// way. For a hook straight above, the tangent is (1,0), and a gun offset of (0.8,0.6)
			// projects to (0.8,0). The sum is renormalised to the old speed. Dot(p,p) is 1 here
			// because p was normalised. An unattached hook instead pushes the body toward its gun
			// with freeMoveSpeed.
			if (this.hookScriptRed.isAttached) {
				Vector2 p = hookRed.transform.position - transform.position;
				 p.Set(p.y,-p.x);
				p.Normalize ();
				p = p * Vector2.Dot ((Vector2)redGun.transform.position - (Vector2)this.transform.position, p) / Vector2.Dot (p, p);
				if (p.magnitude > 1.5f) {
					MasterAudio.FireCustomEvent ("Attempting to swing well");
				}
				redHandle.rigidbody.isKinematic = false;
				redHandle.rigidbody.velocity += (Vector3) p * SwingSpeed;
				redHandle.rigidbody.velocity = Vector3.Normalize (redHandle.rigidbody.velocity);
				redHandle.rigidbody.velocity *= redMagnitude;
			} else {
				rigidbody.AddForce ((redGun.transform.position - transform.position) * freeMoveSpeed);
			}
			if (this.hookScriptBlue.isAttached) {
				Vector2 q = hookBlue.transform.position - transform.position;
				q.Set (q.y, -q.x);
				q.Normalize ();
				q = q * Vector2.Dot ((Vector2)blueGun.transform.position - (Vector2)this.transform.position, q) / Vector2.Dot (q, q);
				if (q.magnitude > 1.5f) {
					MasterAudio.FireCustomEvent ("Attempting to swing well");
				}
				blueHandle.rigidbody.isKinematic = false;
				blueHandle.rigidbody.velocity += (Vector3) q * SwingSpeed;
				blueHandle.rigidbody.velocity = Vector3.Normalize (blueHandle.rigidbody.velocity);
				blueHandle.rigidbody.velocity *= blueMagnitude;
			} else {
				rigidbody.AddForce ((blueGun.transform.position - transform.position) * freeMoveSpeed);
			}
			// Cleared here so each trigger event is acted on at most once.
			hitCheckPoint = false;
			hitDeath = false;
			hitScore = false;
			hitOwnGoal = false;
			
			// The negated away-vector points at the black hole, so each part gets a constant force
			// of 19.6 toward it.
			if (blackHole) {
				redGunArm.rigidbody.AddForce(Vector3.Normalize ((this.transform.position - blackHolePosition)) * -19.6f);
				blueGunArm.rigidbody.AddForce(Vector3.Normalize ((this.transform.position - blackHolePosition)) * -19.6f);
				rigidbody.AddForce(Vector3.Normalize ((this.transform.position - blackHolePosition)) * -19.6f);
			}
		}
	}
	
	void lerpThatCameraTarget (Vector3 endPosition) {
	}
	
	/// <summary>
	/// Each frame it hides expired above-head texts. For a locally controlled player it then aims
	/// both arms, ends an old kill streak, expires the last toucher, and samples touch, controller,
	/// mouse and keyboard into the two button flags that the next FixedUpdate passes to
	/// hookActions.
	/// </summary>
	void Update () {
		if (isGhostPlayer) {
			return;
		}
		
		if (killText && Time.time - killTextZeroTime > killTextScreenTime) {
			killText.gameObject.SetActive(false);
		}
		if (killText && Time.time - killedTextZeroTime > killedTextScreenTime) {
			killedText.gameObject.SetActive(false);
		}
		if (killText && Time.time - suicideTextZeroTime > suicideTextScreenTime) {
			suicideText.gameObject.SetActive(false);
		}
		if (scoredText && scoredText.gameObject.activeSelf) {
			// The scored text follows the player, 2.5 units above it.
			scoredText.transform.position = new Vector3(transform.position.x, transform.position.y + 2.5f, -5);
		}
		if (scoredText && Time.time - scoredTextZeroTime > scoredTextScreenTime) {
			scoredText.gameObject.SetActive(false);
		}
		if (scoredText && Time.time - assistTextZeroTime > assistTextScreenTime) {
			assistText.gameObject.SetActive(false);
		}
		
		if ((GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly || networkView.isMine)))) { // Local player, control stuff
			if (shouldUpdate) {
				if (gameController && !gameController.pauseMenu.activeSelf || Application.loadedLevelName == "CalibrateController") {
					aimGun();
				}
				// After 5 s without a kill the streak ends; the large lastKillTime keeps this
				// check false until a new kill sets it again.
				if (killStreak > 0 && (Time.time - lastKillTime) > 5f) {
					lastKillTime = 100000000f;
					killStreak = 0;
				}
				updateKillTouch();
				 // Handle Touches, keyboard, or joystick button presses!
				bool redWasUp = false, blueWasUp = false;
				if (!redButtonWasPressed) {
					redWasUp = true;
				}
				if (!blueButtonWasPressed) {
					blueWasUp = true;
				}
				// The flags are cleared and rebuilt every frame, so a button counts as pressed
				// only while some input still holds it.
				redButtonWasPressed = blueButtonWasPressed = false;
				
			 	if (Input.touchCount > 0) {
				    for (int i = 0; i < Input.touchCount; ++i) {
				        Touch t = Input.GetTouch (i);
				        if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary) {
				            // Finger 0 is the red hook and finger 1 the blue one, as set in init.
				            if (Input.touches[i].fingerId == hookScriptRed.touchID) {
								redButtonWasPressed = true;
				            	if (redWasUp) {
									redButtonWasPressedZeroTime = Time.realtimeSinceStartup;
								}
							}
				            else if (Input.touches[i].fingerId == hookScriptBlue.touchID) {
								blueButtonWasPressed = true;
								if (blueWasUp) {
									blueButtonWasPressedZeroTime = Time.realtimeSinceStartup;
								}
							}
				        }
				    }
				}
								
				if (!isMenuTemplate) {
					// The red hook is held by the left bumper, the left trigger past half, the
					// left mouse button in mouse mode, or left Ctrl.
					if (controller && (controller.isButtonDown("leftBumper") || controller.getValue("leftTrigger") > 0.5f) || (mouseControlsOnly && Input.GetMouseButton(0)) || Input.GetKey(KeyCode.LeftControl)) {
						if (redWasUp) {
							redButtonWasPressedZeroTime = Time.realtimeSinceStartup;
						}
						redButtonWasPressed = true;
					}
					// The blue hook is held by the right bumper, the right trigger, the right or
					// middle mouse button, Shift with a left click, or right Ctrl. Shift-click
					// also passes red's left-click test, so it holds both hooks.
					if (controller && (controller.isButtonDown("rightBumper") || controller.getValue("rightTrigger") > 0.5f) || (mouseControlsOnly && (Input.GetMouseButton(1) || Input.GetMouseButton(2) || (Input.GetMouseButton(0) && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift))))) || Input.GetKey(KeyCode.RightControl)) {
						if (blueWasUp) {
							blueButtonWasPressedZeroTime = Time.realtimeSinceStartup;
						}
						blueButtonWasPressed = true;
					}
				}
				if (Time.time - shouldHoldShootingZeroTime > shouldHoldShootingTime) {
					if (shouldHoldShooting)
						Debug.Log("should hold = false");
					shouldHoldShooting = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Appends the current position as one more vertex of the line renderer, so the trail grows by
	/// one point per call.
	/// </summary>
	void drawGhostLines () {
		lineRenderer.SetVertexCount(lineRendererPositionCount + 1);
		lineRenderer.SetPosition(lineRendererPositionCount, transform.position);
		lineRendererPositionCount++;
	}
	
	/// <summary>
	/// Each matching puller adds a unit vector pointing toward itself, and the sum becomes the pull
	/// handle's velocity: 1.07 times pullSpeed for one puller, 1.25 times for several. Two pullers
	/// on opposite sides cancel out, and two at right angles give a sum of length about 1.41.
	/// </summary>
	void attachedToMeActions () {
		if (whosPullingMe.Count > 0) {
			MasterAudio.FireCustomEvent("Being pulled");
			Vector3 totalVelocity = Vector3.zero;
			for (int i = 0; i < whosPullingMe.Count; ++i) {
				foreach (Player p in gameController.players) {
					// A puller matches a listed player by network view ID when it belongs to a
					// different network player, or by being the same object.
					if (networkPlayer != whosPullingMe[i].networkPlayer && p.networkView.viewID == whosPullingMe[i].networkView.viewID || p == whosPullingMe[i]) {
						totalVelocity += Vector3.Normalize(p.transform.position - transform.position);
					}
				}
			}
			if (whosPullingMe.Count > 1) {
				pullHandle.rigidbody.velocity = totalVelocity * 1.25f * pullSpeed;
			}
			else if(whosPullingMe.Count == 1) {
				pullHandle.rigidbody.velocity = totalVelocity * 1.07f * pullSpeed;
			}
		}

	}
	
	public const float letGoMultiplier = 4f;
	/// <summary>
	/// Distance beyond which a flying hook is pulled back while its button is held.
	/// </summary>
	private const float maxHookLength = 27;
	
	/// <summary>
	/// Runs one hook for one physics step from its button state. While held, a flying hook beyond
	/// maxHookLength returns. An attached hook returns when shouldHoldShooting is set and it is
	/// within one collider height, or when it is attached to a player within two heights; otherwise
	/// its handle is driven toward the hook, at a tenth of pullSpeed on rocks. A ready hook fires
	/// only within 0.1 s of the press.
	/// </summary>
	void hookActions(bool buttonWasPressed, GameObject hook, Hook hookScript, GameObject handle, Ball gunBall, string color, float buttonWasPressedZeroTime) {
		if (buttonWasPressed) {
			if (hookScript.isShooting && Vector3.Distance(hook.transform.position, transform.position) > maxHookLength) { // Stop spawning infinite hooks!
				if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
					hookScript.returnHook();
				}
				else {
					hookScript.networkView.RPC("returnHook", RPCMode.All);
				}
			}
			else if (hookScript.isAttached) {
				if (shouldHoldShooting) {
					if (((Vector3.Distance(hook.transform.position, transform.position)) < this.collider.bounds.extents.y * 2)) {
						if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
							shouldHoldShooting = false;
							hookScript.returnHook();
						}
						else {
							shouldHoldShooting = false;
							hookScript.networkView.RPC("returnHook", RPCMode.All);
						}
					}
				}
				if (hookScript.isAttachedToPlayer && (Vector3.Distance(hookScript.playerAttachedTo.transform.position, transform.position)) < this.collider.bounds.extents.y * 4) {
					if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
						hookScript.returnHook();
					}
					else {
						hookScript.networkView.RPC("returnHook", RPCMode.All);
					}
				}
				else if (hookScript.isAttachedToRock) {
					Vector3 handleToHook = hook.transform.position - handle.transform.position;
					// Normalising only beyond 1 unit makes the pull slow down linearly inside the
					// last unit: at 0.5 units away the handle moves at half speed.
					if (handleToHook.magnitude > 1) {
						handleToHook.Normalize();
					}
					handle.rigidbody.velocity = handleToHook * pullSpeed * 0.1f;
				}
				else {
					Vector3 handleToHook = hook.transform.position - handle.transform.position;
					if (handleToHook.magnitude > 1) {
						handleToHook.Normalize();
					}
					handle.rigidbody.velocity = handleToHook * pullSpeed;
				}
			} else if (hookScript.canFire && !hookScript.isShooting && Time.realtimeSinceStartup - buttonWasPressedZeroTime < timeSinceButtonPressToAttachWithinRadius) {
				hookScript.fireOrAttach ();
			}
		} else if (!buttonWasPressed) {
			// Releasing the button returns any hook that is out or attached, then sets canFire
			// back to true.
			if (!hookScript.canFire || hookScript.isAttached || hookScript.isAttachedToPlayer || hookScript.isShooting) {
				if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
					hookScript.returnHook();
				}
				else {
					hookScript.networkView.RPC("returnHook", RPCMode.All);
				}
			}
			hookScript.canFire = true;
		}
	}
	
	/// <summary>
	/// Places the two gun arms within playerRadius of the body. Blue follows the right stick or the
	/// blue touch finger, red follows the left stick or the red touch finger, and both follow the
	/// mouse in mouse mode. Stick values are scaled by 1.25 and clamped to unit length, so a stick
	/// pushed 0.8 of the way already reaches the rim, and smaller aims sit inside it.
	/// </summary>
	public void aimGun() {
		if(!redGunArm) { return; }
		
		if (mouseControlsOnly) {
			 // mouse movements, left updates redGun(Red), right updates blueGun(blue)
			aimDirection = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - (Vector2)this.transform.position;
		}
		else if (controller) {
			aimDirection.Set(controller.getValue("rightJoystickHorizontal") * 1.25f, controller.getValue("rightJoystickVertical") * 1.25f);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			for (int i = 0; i < Input.touchCount; ++i) {
				if (Input.touches[i].fingerId == hookScriptBlue.touchID) {
					aimDirection = (Vector2)Camera.main.ScreenToWorldPoint(Input.touches[i].position) - (Vector2)this.transform.position;
					break;
				}
			}
		}
		
		if (aimDirection.magnitude > playerRadius) {
			aimDirection.Normalize();
		}
		armPosition.Set(this.transform.position.x + aimDirection.x * playerRadius, this.transform.position.y + aimDirection.y * playerRadius, 0);
		blueGunArm.transform.position = armPosition;
		
		if (mouseControlsOnly) {
			 // mouse movements, left updates redGun(Red), right updates blueGun(blue)
			aimDirection = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - (Vector2)this.transform.position;
		}
		else if (controller) {
			aimDirection.Set(controller.getValue("leftJoystickHorizontal") * 1.25f, controller.getValue("leftJoystickVertical") * 1.25f);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			for (int i = 0; i < Input.touchCount; ++i) {
				if (Input.touches[i].fingerId == hookScriptRed.touchID) {
					aimDirection = (Vector2)Camera.main.ScreenToWorldPoint(Input.touches[i].position) - (Vector2)this.transform.position;
					break;
				}
			}
		}
		
		if (aimDirection.magnitude > playerRadius) {
			aimDirection.Normalize();
		}
		armPosition.Set(this.transform.position.x + aimDirection.x * playerRadius, this.transform.position.y + aimDirection.y * playerRadius, 0);
		redGunArm.transform.position = armPosition;
		
		
		// keep the two arms from pointing the same way
		var deg = Vector3.Angle((this.transform.position - this.blueGunArm.transform.position), (this.transform.position - this.redGunArm.transform.position));
		
		// When the arms are less than 20 degrees apart and both extended, both move to the average
		// direction; oldRedArmPosition keeps red's old position for blue's calculation.
		if (deg < 20f && (Vector3.Magnitude(this.transform.position - this.blueGunArm.transform.position) > 0.5f) && (Vector3.Magnitude(this.transform.position - this.redGunArm.transform.position) > 0.5f)) {
			Vector3 oldRedArmPosition = redGunArm.transform.position;
			
			// Both arms move to the centre minus the average of their offsets, which is their mean
			// position: red at (1,0) and blue at (0.95,0.31) from the body both end at
			// (0.975,0.155).
			redGunArm.transform.position = this.transform.position - (((this.transform.position - this.blueGunArm.transform.position) + (this.transform.position - this.redGunArm.transform.position))/2);
			blueGunArm.transform.position = this.transform.position - (((this.transform.position - this.blueGunArm.transform.position) + (this.transform.position - oldRedArmPosition))/2);
		}
	}
	
	  
	  /// <summary>
	  /// Moves the camera 1/9 of a unit from the player toward the given position, at camera depth
	  /// -10, then waits 0.05 s.
	  /// </summary>
	  IEnumerator screenShake(Vector3 pullingBodyPosition) {
		Vector3 normalizedVector = Vector3.Normalize(pullingBodyPosition - transform.position);
		cameraScrollingScript.transform.position = new Vector3 (this.transform.position.x + normalizedVector.x / 9f, this.transform.position.y + normalizedVector.y / 9f, -10f);
		yield return new WaitForSeconds(0.05f);
	}
	
	/// <summary>
	/// Picks one of four sign quadrants with equal chance and fills x and y with magnitudes between
	/// min and max; z is -10, the camera depth used by the shakes.
	/// </summary>
	Vector3 randomVectorPositiveOrNegative (float min, float max) {
		float rand = Random.value;
		if (rand > .75f) {
			return new Vector3(Random.Range(min, max), Random.Range(min, max), -10);
		}
		else if ( rand > .5f ) {
			return new Vector3(Random.Range(-min, -max), Random.Range(-min, -max), -10);
		}
		else if ( rand > .25f ) {
			return new Vector3(Random.Range(min, max), Random.Range(-min, -max), -10);
		}
		else {
			return new Vector3(Random.Range(-min, -max), Random.Range(min, max), -10);
		}
	}
	
	/// <summary>
	/// Shifts the camera five times, 0.025 s apart, by offsets whose range shrinks at each step;
	/// the offsets add up rather than reset. With 0.5 and 0.1, as addAPullingBody passes, the
	/// ranges are 0.4 to 0.5, 0.3 to 0.4, 0.2 to 0.3, 0.1 to 0.2 and finally 0.05 to 0.1.
	/// </summary>
	IEnumerator earthQuakeScreenShake(float maxRadius, float lowerRadiusByThisAmount) {
		Vector3 randomizedVector = randomVectorPositiveOrNegative(maxRadius - lowerRadiusByThisAmount, maxRadius);
		cameraScrollingScript.transform.position = new Vector3 (cameraScrollingScript.transform.position.x + randomizedVector.x, cameraScrollingScript.transform.position.y + randomizedVector.y, -10f);
		yield return new WaitForSeconds(0.025f);
		
		randomizedVector = randomVectorPositiveOrNegative(maxRadius - lowerRadiusByThisAmount*2, maxRadius - lowerRadiusByThisAmount);
		cameraScrollingScript.transform.position = new Vector3 (cameraScrollingScript.transform.position.x + randomizedVector.x, cameraScrollingScript.transform.position.y + randomizedVector.y, -10f);
		yield return new WaitForSeconds(0.025f);
		
		randomizedVector = randomVectorPositiveOrNegative(maxRadius - lowerRadiusByThisAmount*3, maxRadius - lowerRadiusByThisAmount*2);
		cameraScrollingScript.transform.position = new Vector3 (cameraScrollingScript.transform.position.x + randomizedVector.x, cameraScrollingScript.transform.position.y + randomizedVector.y, -10f);
		yield return new WaitForSeconds(0.025f);
		
		randomizedVector = randomVectorPositiveOrNegative(maxRadius - lowerRadiusByThisAmount*4, maxRadius - lowerRadiusByThisAmount*3);
		cameraScrollingScript.transform.position = new Vector3 (cameraScrollingScript.transform.position.x + randomizedVector.x, cameraScrollingScript.transform.position.y + randomizedVector.y, -10f);
		yield return new WaitForSeconds(0.025f);
		
		randomizedVector = randomVectorPositiveOrNegative(0.05f, maxRadius - lowerRadiusByThisAmount*4);
		cameraScrollingScript.transform.position = new Vector3 (cameraScrollingScript.transform.position.x + randomizedVector.x, cameraScrollingScript.transform.position.y + randomizedVector.y, -10f);
		yield return new WaitForSeconds(0.025f);
	}
	
	/// <summary>
	/// An opponent, or anyone when teams are off, becomes the last toucher with a zero time of 0,
	/// which updateKillTouch never expires, and gets an assist time stamp. The camera shakes unless
	/// players share a screen. The puller is appended after these checks whatever their outcome.
	/// </summary>
	public void addAPullingBody(Player playerPullingMe, int pullingTeam) {
		if (playerPullingMe != null) {
			if (pullingTeam != team || gameController.isTeam == false) {
				lastPlayerToTouchMe = playerPullingMe;
				lastPlayerToTouchMeZeroTime = 0;
				assistZeroTimeArray[playerPullingMe] = Time.time;
			}
		}
		if (GameController.instance.sameScreenMultiplayer == false) {
			StartCoroutine(earthQuakeScreenShake(.5f, (.1f)));
		}
		whosPullingMe.Add (playerPullingMe);
	}
	
	/// <summary>
	/// Makes every listed player's hook that is attached to this body return, directly or by RPC;
	/// it does nothing without a game controller. Both death and respawn call it so that no hook
	/// stays on a body that is about to be parked or moved.
	/// </summary>
	void unhookFromRespawningPlayer() {
		if (!gameController) return;
		for (int i = 0; i < gameController.players.Count; ++i) {
			Player p = gameController.players[i];
			if (p) {
				if (p.hookScriptBlue.playerAttachedTo == this.gameObject) {
					print ("yes");
					if (gameController.isLocalOnly) {
						p.hookScriptBlue.returnHook();
					}
					else {
						p.hookScriptBlue.networkView.RPC("returnHook", RPCMode.All);
					}
				}
				if (p.hookScriptRed.playerAttachedTo == this.gameObject) {
					print ("yes");
					if (gameController.isLocalOnly) {
						p.hookScriptRed.returnHook();
					}
					else {
						p.hookScriptRed.networkView.RPC("returnHook", RPCMode.All);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Moves each sub-blob back to its starting local position and re-enables its collider; on
	/// peers that do not own this player, enabled rigidbody syncs also have their timestamp count
	/// zeroed.
	/// </summary>
	public void resetSubBlobs() {
		
		subBlobs = GetComponent<Blob> ().subBlobs;
		
		for (int i = 0; i < subBlobs.Length; i++) {
			subBlobs[i].transform.localPosition = subBlobs[i].GetComponent<SubBlob>().startingLocalPosition;
			subBlobs[i].collider.enabled = true;
			
			NetworkRigidbody nRigidBody = subBlobs[i].GetComponent<NetworkRigidbody>();
					
			if (GameController.instance != null && (GameController.instance && !GameController.instance.isLocalOnly)) {
				if (!this.networkView.isMine  && nRigidBody.enabled) {
					nRigidBody.m_TimestampCount = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Stops the body, every non-kinematic sub-blob and each sub-blob's first child, and disables
	/// the body and sub-blob colliders so the teleport that follows touches nothing; respawnAtIndex
	/// turns them back on. A ghost's body collider stays on.
	/// </summary>
	public void resetPlayerPhysics() {
		rigidbody.isKinematic = false;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		if (!isGhostPlayer) {
			collider.enabled = false;
		}
		
		GameObject[] subBlobs = GetComponent<Blob> ().subBlobs;
		for (int i = 0; i < subBlobs.Length; i++) {
			
			// M U C H I   N E C E S S A R Y ! ! ! ! ! 
			if (!subBlobs[i].rigidbody.isKinematic) {
				subBlobs[i].rigidbody.velocity = Vector3.zero;
				subBlobs[i].rigidbody.angularVelocity = Vector3.zero;
			}
			subBlobs[i].transform.GetChild(0).rigidbody.velocity = Vector3.zero;
			subBlobs[i].transform.GetChild(0).rigidbody.angularVelocity = Vector3.zero;
			
			subBlobs[i].collider.enabled = false;
		}
	}
	
	/// <summary>
	/// Forces a start-of-match spawn: spawnAtBegining selects the starting-position branch in
	/// respawnAtIndex, and the cleared checkpoint drops any race progress.
	/// </summary>
	[RPC] public void startSpawn(float randomValue) {
		spawnAtBegining = true;
		latestCheckpoint = Vector3.zero;
		respawn(randomValue);
	}
	
	[RPC] public void teamChange(int changedTeam) {
		team = changedTeam;
	}
	
	/// <summary>
	/// Maps a random value in 0..1 to a spawn index: 0.73 with 4 spawn points gives 2, and a value
	/// of exactly 1 gives 4, which clampSpawnIndex lowers to 3. Taking the value as a parameter
	/// lets every peer that receives the RPC pick the same spawn.
	/// </summary>
	[RPC] public void respawn(float randomValue) {
		print("respawn");
		int spawnIndex = (int)(randomValue * spawnPoints.Count);
		respawnAtIndex(spawnIndex);
	}
	
	/// <summary>
	/// Keeps an index inside spawnPoints; with no spawn points the index passes through unchanged.
	/// </summary>
	private int clampSpawnIndex(int index) {
		if (spawnPoints.Count == 0) {
			return index;
		}
		return Mathf.Clamp(index, 0, spawnPoints.Count - 1);
	}
	
	/// <summary>
	/// Shows the eyes and blob quad, clears hooks and physics, picks a position by game mode, then
	/// re-enables colliders and network sync and marks the player alive. Boss levels use the
	/// indexed spawn, races use the latest checkpoint or spawnPoint1, and a start spawn outside
	/// team games uses the single-player spawn or spawnPoint1. Otherwise free-for-all and Kills
	/// games use the indexed spawn, and team games pick spawnPoint1 or spawnPoint2.
	/// </summary>
	[RPC] public void respawnAtIndex(int spawnIndex) {
		print("Respawn");
		spawnIndex = clampSpawnIndex(spawnIndex);
		eyesRenderer.enabled = true;
		
		// When useShitRenderer is false and the shader level is below 30, the blob quad that death
		// hid is shown again.
		if (!useShitRenderer) { // Shader exists
			if (SystemInfo.graphicsShaderLevel < 30)      { blobQuad.SetActive(true); }
		}
		
		// Ghosts only get their eyes and quad back.
		if (isGhostPlayer) {
			return;
		}
		

		if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly || networkView.isMine))) { // Local player, control stuff
			if (Application.loadedLevelName == "MenuTemplate" || Camera.main.GetComponent<CameraScrolling>()) {
				// The respawn sound plays only in multiplayer and only after this player has died
				// at least once.
				if (GameController.instance != null && !GameController.instance.isSinglePlayer && deaths > 0) {
					MasterAudio.FireCustomEvent ("Respawn");
				}
				if (Camera.main)
					Camera.main.GetComponent<CameraScrolling>().target = null;
			}
		}
		
		unhookFromRespawningPlayer();
		resetHooks ();
		resetPlayerPhysics ();
		
		this.rigidbody.isKinematic = false;

		if (gameController && gameController.isBossLevel) {
			if (((GameObject)spawnPoints[spawnIndex]).transform.parent.GetComponent<ParticleCheckpoint>()) {
				((GameObject)spawnPoints[spawnIndex]).transform.parent.GetComponent<ParticleCheckpoint>().burstParticles.Play ();
			}
			transform.position = ((GameObject)spawnPoints[spawnIndex]).transform.position;
		}
		else if (gameController && gameController.gameType == GameType.Race && !spawnAtBegining) {
			// Vector3.zero means no checkpoint has been reached yet.
			if (latestCheckpoint != Vector3.zero) {
				if(lastCollidedObject && lastCollidedObject.GetComponent<ParticleCheckpoint>()) {
					lastCollidedObject.GetComponent<ParticleCheckpoint>().burstParticles.Play ();
				}
				transform.position = latestCheckpoint;
				if (lastCollidedCheckpointParticleSystem) {
					Debug.Log ("Play that funky beat");
					lastCollidedCheckpointParticleSystem.Play();
				}
			}
			else {
				transform.position = spawnPoint1;
			}
		}
		else if (spawnAtBegining && !gameController.isTeam) {
		
		if (gameController && gameController.isSinglePlayer && singlePlayerSpawn) {
				transform.position = singlePlayerSpawn.transform.position;
			}
			else {
				transform.position = spawnPoint1;
			}
			
			spawnAtBegining = false;
		}
		else { // Respawn in a team or free for all
			if ( gameController && (!gameController.isTeam || gameController.gameType == GameType.Kills) ) { // Random
				transform.position = ((GameObject)spawnPoints[spawnIndex]).transform.position;
				// In black-hole levels the pull handle is launched at 400 units per second along
				// one of the two directions perpendicular to the line from the black hole, chosen
				// at random, so the body starts out moving sideways rather than straight in.
				if (blackHole) {
					Vector3 awayFromBlackHole = Vector3.Normalize(transform.position - blackHolePosition);
					if (!pullHandle.rigidbody.isKinematic) {
						if (Random.value > 0.5f) {
							pullHandle.rigidbody.velocity = new Vector3(awayFromBlackHole.y * 400f, -awayFromBlackHole.x * 400f);
						}
						else {
							pullHandle.rigidbody.velocity = new Vector3(-awayFromBlackHole.y * 400f, awayFromBlackHole.x * 400f);
						}
					}
				}
				if (transform.position == Vector3.zero) {
					transform.position = spawnPoint1;
				}
			}
			else { // If team mode, can only respawn at two points
				// A spawnPoint2 left at zero makes every team spawn use spawnPoint1.
				if (spawnPoint2 != Vector3.zero) {
					if (Random.value > .5f) {
						transform.position = spawnPoint2;
					}
					else {
						transform.position = spawnPoint1;
					}
				}
				else {
					transform.position = spawnPoint1;
				}
			}
		}
		
		// This undoes resetPlayerPhysics: colliders come back on and the sub-blobs return to their
		// starting shape.
		this.collider.enabled = true;
		subBlobs = GetComponent<Blob> ().subBlobs;
		for (int i = 0; i < subBlobs.Length; i++) {
			subBlobs[i].transform.localPosition = subBlobs[i].GetComponent<SubBlob>().startingLocalPosition;
			subBlobs[i].collider.enabled = true;
			
			NetworkRigidbody nRigidBody = subBlobs[i].GetComponent<NetworkRigidbody>();
					
			if (GameController.instance != null && (GameController.instance && !GameController.instance.isLocalOnly)) {
				if (!this.networkView.isMine  && nRigidBody.enabled) {
					nRigidBody.m_TimestampCount = 0;
				}
			}
		}
		
		// The owner resumes rigidbody sync; otherwise the arms are recentred and the sync
		// timestamp counts zeroed.
		if (networkView.isMine && Camera.main && Camera.main.GetComponent<CameraScrolling>()) {
			setNetworkingEnabled (true);
		}
		
		else {
			redGunArm.GetComponent<NetworkRigidbody>().m_TimestampCount = 0;
			blueGunArm.GetComponent<NetworkRigidbody>().m_TimestampCount = 0;
			redGunArm.transform.localPosition = Vector3.zero;
			blueGunArm.transform.localPosition = Vector3.zero;
			GetComponent<NetworkRigidbody>().m_TimestampCount = 0;
		}
		
		spawnAtBegining = false;
		isAlive = true;
		
	}
	
	// Remote players (basically)
	[RPC] public void death (float randomValue, NetworkViewID playerWhoLastTouchedThisPlayerWithinKillTime, Vector3 deathPosition) {
		// Translates the killer's view ID into a Player by scanning
		// GameController.instance.players, then calls the other overload; an unassigned ID means
		// no killer. An ID that matches no player calls nothing, so the death is not applied on
		// that peer.
		if (playerWhoLastTouchedThisPlayerWithinKillTime != NetworkViewID.unassigned) {
			for (int i = 0; i < GameController.instance.players.Count; i++) {
				if (GameController.instance.players[i].networkView.viewID == playerWhoLastTouchedThisPlayerWithinKillTime) {
					death(randomValue, GameController.instance.players[i], deathPosition); // set death with a lastplayertouching killer
				}
			}
		}
		else {
			death (randomValue, null, deathPosition);
		}
	}
	
	/// <summary>
	/// Waits half the respawn delay, then glides the camera target from the death position to the
	/// respawn point over the other half, arriving as the respawn happens; a 3 s multiplayer delay
	/// gives a 1.5 s wait and a 1.5 s glide. Single-player and race games aim at the latest
	/// checkpoint, set to spawnPoint1 when none was reached; other games aim at nextSpawnIndex,
	/// which death sets before starting this.
	/// </summary>
	IEnumerator setCameraTargetPosition () {
		float duration = 0;
		Vector3 endPosition = Vector3.zero;
		if (GameController.instance.isSinglePlayer) {
			duration = singlePlayerRespawnTime / 2;
			yield return new WaitForSeconds(duration);
		}
		else {
			duration = multiplayerDeathRespawnTime / 2;
			yield return new WaitForSeconds(multiplayerDeathRespawnTime / 2);
		}
		if (GameController.instance.isSinglePlayer || GameController.instance.gameType == GameType.Race) {
			
			if (latestCheckpoint == Vector3.zero) {
				latestCheckpoint = spawnPoint1;
			}
			endPosition = latestCheckpoint;
		}
		else {
			endPosition = ((GameObject)spawnPoints [nextSpawnIndex]).transform.position;
		}
		
		float startTime = Time.time;
		// Each pass waits for the next physics step, so the glide advances once per FixedUpdate.
		while (Time.time - startTime < duration) {
			cameraTarget.transform.position = Vector3.Lerp (latestDeathPosition, endPosition, (Time.time - startTime) / duration);
			yield return new WaitForFixedUpdate();
		}
		cameraTarget.transform.position = endPosition;
	}
	
	/// <summary>
	/// Kills the player on this peer. It picks nextSpawnIndex, spawns a death animation, tells the
	/// game controller unless the game is over, releases hooks and physics, and then makes the body
	/// kinematic and parks it at vector666. FixedUpdate reads the kinematic body together with
	/// deathRespawnZeroTime as dead and waiting, and respawns it later.
	/// </summary>
	public void death (float randomValue, Player playerWhoLastTouchedThisPlayerWithinFourSeconds, Vector3 deathPosition) {
		isAlive = false;
		nextSpawnIndex = clampSpawnIndex((int)(randomValue * spawnPoints.Count));
		
		if (networkPlayer == Network.player) {
			StartCoroutine(setCameraTargetPosition());
		}
		
		// The animation copies this body's colour and is pushed by deathPosition times 20; callers
		// in this class pass the body's velocity there, so the splash flies the way the player was
		// moving.
		GameObject deathAni = Instantiate (deathAnimationPrefab) as GameObject;
		deathAni.transform.position = new Vector3 (transform.position.x, transform.position.y + 0.5f, 0);
		((Rigidbody)deathAni.GetComponent("Rigidbody")).AddForce(deathPosition * 20f);
		deathAni.renderer.material.color = this.renderer.material.color;
		Destroy (deathAni, 2); //Destroy in 2 seconds
		
		latestDeathPosition = transform.position;
		// The blob quad is hidden here and shown again by respawnAtIndex under the same shader
		// condition.
		if (SystemInfo.graphicsShaderLevel < 30 && !useShitRenderer) {
			blobQuad.SetActive(false);
		}

		deathRespawnZeroTime = Time.time;
		if (!gameController.gameOver) {
			gameController.playerDied(this, playerWhoLastTouchedThisPlayerWithinFourSeconds);
		}
		unhookFromRespawningPlayer();
		resetHooks ();
		resetPlayerPhysics ();
		// The kinematic state is the dead-and-waiting marker that FixedUpdate checks before
		// respawning.
		rigidbody.isKinematic = true;
		if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly || networkView.isMine))) {
			Camera.main.GetComponent<CameraScrolling>().target = null;
		}
		
		transform.position = vector666;
		subBlobs = GetComponent<Blob> ().subBlobs;
		for (int i = 0; i < subBlobs.Length; i++) {
			subBlobs[i].transform.localPosition = subBlobs[i].GetComponent<SubBlob>().startingLocalPosition;
			
			NetworkRigidbody nRigidBody = subBlobs[i].GetComponent<NetworkRigidbody>();
			if (GameController.instance != null && (GameController.instance && !GameController.instance.isLocalOnly)) {
				if (!this.networkView.isMine  && nRigidBody.enabled) {
					nRigidBody.m_TimestampCount = 0;
				}
			}
		}
		
		if (networkPlayer == Network.player && Application.loadedLevelName == "BossLevel") {
			MasterAudio.FireCustomEvent("Killed by boss");
			StartCoroutine(BossScript.boss.laugh());
		}
		
		// The owner resumes rigidbody sync so the parked body is sent to peers; other peers
		// recentre the arms and zero the sync timestamp counts.
		if (networkView.isMine) {
			setNetworkingEnabled (true);
		}
		else {
			redGunArm.GetComponent<NetworkRigidbody>().m_TimestampCount = 0;
			blueGunArm.GetComponent<NetworkRigidbody>().m_TimestampCount = 0;
			redGunArm.transform.localPosition = Vector3.zero;
			blueGunArm.transform.localPosition = Vector3.zero;
			GetComponent<NetworkRigidbody>().m_TimestampCount = 0;
		}
		eyesRenderer.enabled = false;
	}
	
	/// <summary>
	/// Unlike playerScore, it neither respawns the player nor checks gameOver before crediting the
	/// score.
	/// </summary>
	[RPC] public void playerScoreBasketball() {
		if (networkView.isMine) {
			MasterAudio.FireCustomEvent("I hit goal");
		}
		gameController.playerScored (this);
	}
	
	/// <summary>
	/// In multiplayer the scorer respawns at once at the spawn chosen from randomValue; in single
	/// player the player stays put. The score is credited only while the game is not over.
	/// </summary>
	[RPC] public void playerScore(float randomValue) {
		if (networkView.isMine) {
			MasterAudio.FireCustomEvent("I hit goal");
		}
		else if (GameController.instance.isSinglePlayer) {
			MasterAudio.FireCustomEvent("End of singleplayer level");
		}
		
		if (!gameController.isSinglePlayer) {
			respawn(randomValue);
		}

		if (!gameController.gameOver) {
			// increments player's score
			gameController.playerScored (this);
		}
	}
	
	/// <summary>
	/// Turns rigidbody sync on or off for the body, both arms and the three handles together;
	/// local-only games have no sync to change.
	/// </summary>
	public void setNetworkingEnabled (bool enabled) {
		if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly))) {
			return; // Don't need networking
		}
		GetComponent<NetworkRigidbody>().enabled = enabled;
		redGunArm.GetComponent<NetworkRigidbody>().enabled = enabled;
		blueGunArm.GetComponent<NetworkRigidbody>().enabled = enabled;
		redHandle.GetComponent<NetworkRigidbody>().enabled = enabled;
		blueHandle.GetComponent<NetworkRigidbody>().enabled = enabled;
		pullHandle.GetComponent<NetworkRigidbody>().enabled = enabled;
	}
	
	/// <summary>
	/// Cleared at the start of each FixedUpdate, so the guard lasts one physics step rather than
	/// one rendered frame.
	/// </summary>
	bool onCollisionAlreadyCalledBySubBlobThisFrame = false;
	
	public void subBlobCollided (Collision collision) { // a hack to make sure we don't call OnCollision more than once per blob per frame...
		if (onCollisionAlreadyCalledBySubBlobThisFrame) {
			return;
		}
		onCollisionAlreadyCalledBySubBlobThisFrame = true;
		OnCollisionEnter (collision);
	}
	
	float lastRockHit;
	
	/// <summary>
	/// Hitting a rock other than the one a hook is attached to returns both hooks, and impacts
	/// faster than 10 units per second (100 squared) trigger pain eyes. A splat size mixes the
	/// impact speed with how directly the body moved into the surface. The collision is then passed
	/// to OnTriggerEnter, so tagged solid objects set the same flags as triggers do.
	/// </summary>
	public void OnCollisionEnter(Collision collision) {
		Collider collider = collision.collider;
		if(collider.tag == "Rock") {
			if(hookScriptRed.isAttached && hookScriptRed.lastCollidedObject == collider.gameObject){
			}
			else if(hookScriptBlue.isAttached && hookScriptBlue.lastCollidedObject == collider.gameObject){
			}
			else{
				hookScriptRed.returnHook();
				hookScriptBlue.returnHook();
			}
		}
		if(collision.relativeVelocity.sqrMagnitude > 100){
			showPainEyes = true;
			eyesZeroTime = Time.time;
		}
		// Three times the relative speed, plus 90 minus the angle between the body's velocity and
		// the inward surface normal. Head-on at 30 units per second gives 90 + 90 = 180, a large
		// splat; 15 units at 30 degrees gives 45 + 60 = 105, a small one; 80 or below gives none.
		var splatScale = collision.relativeVelocity.magnitude*3 + (90-Vector3.Angle(rigidbody.velocity, -collision.contacts[0].normal));
		
		if (splatScale > 80) {
			Vector3 contactP = collision.contacts[0].point;
			Vector3 normal = collision.contacts[0].normal;
			Quaternion rotation = Quaternion.FromToRotation(Vector3.up, normal);
			Transform t;
			// Below 120 uses pool 2 and the third material, below 150 pool 1 and the second, and
			// anything larger pool 0 and the first; bigger splats push their shadow further along
			// the negated normal (0.5, 0.8, then 1.2).
			if (splatScale < 120) {
				GameObject splat = SplatPool.getSplat(2);
				t = splat.transform;
				// The splat sits 11 units further along +z than the contact point, and its shadow
				// copy sits 0.2 nearer on z and offset back along the normal.
				t.position = contactP + Vector3.forward*11f;
				t.rotation = rotation;
				GameObject splatShadow = SplatPool.getSplat(2);
				t = splatShadow.transform;
				t.position = contactP -normal*0.5f - Vector3.forward*0.2f;
				t.rotation = rotation;
				
				splat.renderer.sharedMaterial = splatMaterial3;
				splatShadow.renderer.sharedMaterial = splatMaterial3;
				
			} else if (splatScale < 150) {
				GameObject splat = SplatPool.getSplat(1);
				t = splat.transform;
				t.position = contactP + Vector3.forward*11f;
				t.rotation = rotation;
				GameObject splatShadow = SplatPool.getSplat(1);
				t = splatShadow.transform;
				t.position = contactP - normal*0.8f - Vector3.forward*0.2f;
				t.rotation = rotation;
				
				splat.renderer.sharedMaterial = splatMaterial2;
				splatShadow.renderer.sharedMaterial = splatMaterial2;
				
			} else {
				GameObject splat = SplatPool.getSplat(0);
				t = splat.transform;
				t.position = contactP + Vector3.forward*11f;
				t.rotation = rotation;
				GameObject splatShadow = SplatPool.getSplat(0);
				t = splatShadow.transform;
				t.position = contactP - normal*1.2f - Vector3.forward*0.2f;
				t.rotation = rotation;
				
				splat.renderer.sharedMaterial = splatMaterial1;
				splatShadow.renderer.sharedMaterial = splatMaterial1;
			}
		}
		OnTriggerEnter (collision.collider);
	}
	
	/// <summary>
	/// Only records what was hit, and FixedUpdate acts on it in the next step. A checkpoint stores
	/// the object; outside Basketball a deadly projectile sets hitDeath unless it is excused; a
	/// Death object always does; and a Score object sets hitScore or hitOwnGoal.
	/// </summary>
	public void OnTriggerEnter(Collider collider) {
		if (isGhostPlayer) {
			return;
		}
		string tagString = collider.tag;
		if (GameController.instance == null || (GameController.instance && (GameController.instance.isLocalOnly || networkView.isMine)) ) { // Local player, control stuff
			if (tagString == "Checkpoint") {
				lastCollidedObject = collider.gameObject;
				hitCheckPoint = true;
			}
			if (gameController && gameController.gameType != GameType.Basketball) {
				// Cleared on every trigger entry outside Basketball, so only a projectile from the
				// latest callback is remembered.
				hitByThisRock = null;
				if (isAlive && tagString == "Projectile") {
					Rock rockScript = (Rock)collider.transform.parent.GetComponent("Rock");
					// The rock is excused when this player or, in a team game, a teammate is
					// pulling it, or when this player pulled it earlier.
					bool canClearDeath = false;
					for (int i = 0; i < rockScript.whosPullingMe.Count; i++) {
						if ((rockScript.whosPullingMe[i].playerScript.team == team && GameController.instance.isTeam) || rockScript.whosPullingMe[i].playerScript ==  this)
						{
							canClearDeath = true;
						}
					}
					for (int i = 0; i < rockScript.whoPulledMe.Count; i++) {
						if (rockScript.whoPulledMe[i] == this) {
							canClearDeath = true;
						}
					}
					// In last-touch games only that rule applies: any deadly rock last touched by
					// someone else kills, and the excuse above is ignored.
					if (GameController.instance.lastTouchRockGame) {
						if (rockScript.lastPlayerToTouchRock != this) {
							Debug.Log ("hit by not my rock");
							hitByThisRock = rockScript;
							if (rockScript.isDeadly) {
								hitDeath = true;
							}
						} else {
							Debug.Log ("hit by own rock");
						}
					} else if (canClearDeath == false) {
						Debug.Log ("can ignore = false");
						hitByThisRock = rockScript;
						if (rockScript.isDeadly) {
							hitDeath = true;
						}
					}
				}
			}
			if (isAlive && tagString == "Death") {
				hitDeath = true;
			}
			
			if (isAlive && tagString == "Score") {
				//check if goal is own
				if (GameController.instance.gameType != GameType.Basketball && ((collider.gameObject.name == "Goal" || (gameController.isTeam && ((team == 0 && collider.gameObject.name == "Goal1") || (team == 1 && collider.gameObject.name == "Goal2")))))) {
					hitScore = true;
				}
				else {
					hitOwnGoal = true;
				}
			}
		}
	}
	
	public void resetHooks() {
		hookScriptRed.reset();
		hookScriptBlue.reset();
	}
	
	
	/// <summary>
	/// A zero time of 0 means the last toucher never expires through this check.
	/// </summary>
	void updateKillTouch() {
		if (lastPlayerToTouchMeZeroTime != 0 && Time.time - lastPlayerToTouchMeZeroTime > killByTouchTime) {
			lastPlayerToTouchMe = null;
		}
	}
	
	/// <summary>
	/// Overwrites all the stats sent by the owner, then refreshes this player's scoreboard row.
	/// </summary>
	[RPC] public void setPlayerState(int score, int deaths, int kills, int suicides, int assists, int dynamicPoints){
		this.score = score;
		this.deaths = deaths;
		this.kills = kills;
		this.suicides = suicides;
		this.assists = assists;
		this.dynamicPoints = dynamicPoints;
		gameController.scoreBoard.updateScoreForPlayer (this); // At level start, after player connects send up their state
	}
	
	// READY SECTION
	
	[RPC] public void playerReady() {
		ready = true;
		gameController.playerReady(this);
	}
	
	[RPC] public void unReady() {
		ready = false;
		gameController.playerUnReady(this);
		
	}
	
	[RPC] public void assignSlot(int slot, int team) {
		gameController.claimSlot(this, slot, team); // Assign this player to that slot
	}
	
	/// <summary>
	/// The colour arrives as three floats, and the new Color takes the default alpha of 1.
	/// </summary>
	[RPC] public void setColor(float r, float g, float b) {
		setColor(new Color(r,g,b));
	}


	/// <summary>
	/// Tints the body and both arms and flags the arm balls so the metaball renderer picks up the
	/// new colour.
	/// </summary>
	public void setBodyColor(Color c) { // full body color for free for all
		renderer.material.color = c;
		redGunArm.renderer.material.color = c;
		blueGunArm.renderer.material.color = c;
		redGunArmBall.shouldUpdateColor = true;
		blueGunArmBall.shouldUpdateColor = true;
		base.setColor(c);
	}
	
	/// <summary>
	/// Colours guns, hooks, hook lines and splats from one base colour. The blue side is averaged
	/// with black and the red side with white, so (0.6, 0.2, 0.4) gives a blue gun of (0.3, 0.1,
	/// 0.2) and a red gun of (0.8, 0.6, 0.7). Splat materials take the colour at 0.1 alpha, and the
	/// gun and hook balls are flagged to refresh.
	/// </summary>
	public void setGunAndHookColor(Color c) { // Just Replacement
		playerColor = c;
		shiftedPlayerColor = c;
		
		// The lighter or darker shift direction is decided by the red channel alone.
		if(c.r > .5f) {// color is light
			colorShiftingLighter = true;
		} else {
			colorShiftingLighter = false;
		}
		
		splatMaterial1.color = new Color (c.r, c.g, c.b, 0.1f);
		splatMaterial2.color = new Color (c.r, c.g, c.b, 0.1f);
		splatMaterial3.color = new Color (c.r, c.g, c.b, 0.1f);
		
		if (metaballRenderer) {
			hookScriptRed.lineRendererAdvanced.color = c;
			hookScriptBlue.lineRendererAdvanced.color = c;
		} else {
			hookScriptRed.lineRendererBasic.SetColors(c,c);
			hookScriptRed.lineRendererBasic.material.color = c;
			hookScriptBlue.lineRendererBasic.SetColors(c,c);
			hookScriptBlue.lineRendererBasic.material.color = c;
		}
		
		
		blueGun.renderer.material.color = (c + Color.black) / 2;
		redGun.renderer.material.color = (c + Color.white) / 2;
		hookBlue.renderer.material.color = (c + Color.black) / 2;
		hookRed.renderer.material.color = (c + Color.white) / 2;
		blueGunBall.shouldUpdateColor = true;
		redGunBall.shouldUpdateColor = true;
		hookScriptRed.hookBall.shouldUpdateColor = true;
		hookScriptBlue.hookBall.shouldUpdateColor = true;
	}
	
	/// <summary>
	/// Multiplies the body's and every sub-blob's velocity by the playerSlowDown curve value at
	/// timePassed: a value of 0.5 halves them, and 1 leaves them unchanged.
	/// </summary>
	public void slowTheFuckDown (float timePassed) {
		rigidbody.velocity = rigidbody.velocity * playerSlowDown.Evaluate(timePassed);
		for (int i = 0; i < subBlobs.Length; i++) {
				subBlobs[i].rigidbody.velocity = subBlobs[i].rigidbody.velocity * playerSlowDown.Evaluate(timePassed);
		}
	}
	
	/// <summary>
	/// Until init has assigned the handles and arms, only the scoreboard part runs. The body is
	/// recoloured only without a game controller or outside team games, while guns and hooks always
	/// follow c.
	/// </summary>
	public override void setColor(Color c) {
		if (redHandle && blueHandle && pullHandle && redGunArm && blueGunArm) { //This be for initialization
			if (!gameController || !gameController.isTeam) {
				setBodyColor(c);
			}
			setGunAndHookColor (c);
		}
		if (gameController && !isGhostPlayer && gameController.scoreBoard) {
			gameController.scoreBoard.changePlayerColor(c.r, c.g, c.b, this);
		}
	}
	
	[RPC] public void setPlayerName(string playerName) {
		this.playerName = playerName;
	}
	
	// cleanup
	public override void OnDestroy () {
		base.OnDestroy();
		
		// The hooks are separate objects, destroyed together with the player when a metaball
		// renderer exists.
		if (metaballRenderer != null) {	
			Destroy (hookRed.gameObject);
			Destroy (hookBlue.gameObject);
		}

	}
	
	/// <summary>
	/// Drops the buffered RPCs of all eight network views of this player, so that peers joining
	/// later do not replay them.
	/// </summary>
	public void clearRPCBuffer () {
		Network.RemoveRPCs(base.networkView.viewID);
		Network.RemoveRPCs(hookRed.networkView.viewID);
		Network.RemoveRPCs(hookBlue.networkView.viewID);
		Network.RemoveRPCs(redGunArm.networkView.viewID);
		Network.RemoveRPCs(blueGunArm.networkView.viewID);
		Network.RemoveRPCs(redHandle.networkView.viewID);
		Network.RemoveRPCs(blueHandle.networkView.viewID);
		Network.RemoveRPCs(pullHandle.networkView.viewID);
	}
	
	public void networkCleanUp () {
		// Buffers are cleared first, while the view IDs are still assigned, because the removal is
		// keyed by those IDs.
		clearRPCBuffer ();
		base.networkView.viewID = NetworkViewID.unassigned;
		hookRed.networkView.viewID = NetworkViewID.unassigned;
		hookBlue.networkView.viewID = NetworkViewID.unassigned;
		redGunArm.networkView.viewID = NetworkViewID.unassigned;
		blueGunArm.networkView.viewID = NetworkViewID.unassigned;
		redHandle.networkView.viewID = NetworkViewID.unassigned;
		blueHandle.networkView.viewID = NetworkViewID.unassigned;
		pullHandle.networkView.viewID = NetworkViewID.unassigned;
	}
	
	
	// methods to find a local player
	public static Player getLocalPlayer(NetworkViewID viewID) {
		// Returns the first local player whose view has this ID, and only when the ID belongs to
		// this peer; otherwise it returns null.
		for (int i = 0; i < localPlayers.Length; i++) {
			if (localPlayers[i].networkView.viewID == viewID && viewID.isMine) {
				return localPlayers[i];
			}
		}
		return null;
	}
	
}
