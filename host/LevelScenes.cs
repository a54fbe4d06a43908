// The prefabs and scenes of play: the Player, its hooks and quads, the Template that TemplateLoader adds to every
// level (GameController, ScoreBoard, NetworkManager, recorder, camera, pause and options menus), the single-player
// maps and the levels they load. Art is a blank placeholder.
using System.Collections.Generic;
using UnityEngine;
using Whale;

static partial class Scenes {
	/// <summary>
	/// NameToLayer returns -1 for a name that is not in the project's layers.
	/// </summary>
	static int Layer(string name) { return LayerMask.NameToLayer(name); }

	// The players' layers: the body on Player, the sub-blobs around it (and its arms and guns) on Character, which the
	// hooks' rock check (Hook.cs) reads as the sub-blobs' layer.
	static readonly string[] blobLayers = { "Player", "Character" };

	// The project's layer collision matrix: a player's own parts don't collide with each other nor with the menus
	// shown over a level; hooks only trigger.
	static void LayerSettings() {
		// Every ordered pair of blob layers is ignored, including each layer with itself:
		// Player–Player, Player–Character and Character–Character. Each blob layer is also ignored
		// against MenuItem.
		foreach (string blob in blobLayers) {
			foreach (string other in blobLayers) Physics.IgnoreLayerCollision(Layer(blob), Layer(other));
			Physics.IgnoreLayerCollision(Layer(blob), Layer("MenuItem"));
		}
	}

	// A layer whose colliders meet only the given layers.
	static void TouchesOnly(string layerName, params string[] layers) {
		// Every one of the 32 layers that is not listed is ignored, including `layerName` itself.
		// For example, `TouchesOnly("X", "Player")` lets X meet only Player, not other X
		// colliders.
		int[] kept = System.Array.ConvertAll(layers, Layer);
		for (int layer = 0; layer < 32; layer++)
			if (System.Array.IndexOf(kept, layer) < 0) Physics.IgnoreLayerCollision(Layer(layerName), layer);
	}

	// A layer whose colliders meet the players' blobs (body and sub-blobs) and nothing else.
	static void TouchesOnlyBlobs(string layerName) { TouchesOnly(layerName, blobLayers); }

	/// <summary>
	/// The collision matrix is set at registration, before any scene is built.
	/// </summary>
	static void RegisterPlay() {
		LayerSettings();
		Engine.RegisterScene("SinglePlayerMaps", () => SinglePlayerMaps("SinglePlayerMaps", false));
		Engine.RegisterScene("Template", Template);
		foreach (string level in storyLevels) {
			// Each lambda captures its own copy of the level name. BossLevel gets its own builder,
			// and the other levels share `StoryLevel`.
			string name = level;
			Engine.RegisterScene(name, name == "BossLevel" ? BossLevel : () => StoryLevel(name));
		}
		Engine.RegisterResource("Player", PlayerPrefab);
		Engine.RegisterResource("Hook", HookPrefab);
		Engine.RegisterResource("Quad", QuadPrefab);
		RegisterMechanics();
		for (int i = 1; i <= 3; i++) {
			// Declared inside the loop, so each of Splat1 to Splat3 registers a builder for its
			// own name rather than the last one.
			string name = "Splat" + i;
			Engine.RegisterResource(name, () => { GameObject s = Make(name); Visible(s); return s; });
		}
	}

	/// <summary>
	/// Values come in time-value pairs, and an odd last value is dropped by the integer division.
	/// For example, `Curve(0, 1, 1, 0.9)` gives keys (0, 1) and (1, 0.9).
	/// </summary>
	static AnimationCurve Curve(params float[] timesAndValues) {
		Keyframe[] keys = new Keyframe[timesAndValues.Length / 2];
		for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(timesAndValues[2 * i], timesAndValues[2 * i + 1]);
		return new AnimationCurve(keys);
	}

	/// <summary>
	/// An empty sprite that only carries a name, for the eye slots.
	/// </summary>
	static Sprite Eyes(string name) { return new Sprite { name = name }; }

	// Prefabs.
	static GameObject QuadPrefab() {
		GameObject go = Make("Quad");
		Visible(go);
		Add<Quad>(go, q => q.useBoxCollider = false);
		return go;
	}

	static GameObject HookPrefab() {
		GameObject go = Make("Hook");
		go.tag = "Hook";
		go.layer = Layer("Hook");
		Visible(go);
		Add<NetworkView>(go);
		// The body is kinematic and has no gravity, and its sphere is a trigger. The hook moves
		// only by its own script and only reports the colliders it passes.
		Add<Rigidbody>(go, r => { r.useGravity = false; r.isKinematic = true; r.mass = 0.1f; r.constraints = RigidbodyConstraints.FreezePositionZ; });
		Add<SphereCollider>(go, c => { c.radius = 0.25f; c.isTrigger = true; });
		Add<LineRenderer>(go, l => l.sharedMaterial = Blank("Hook Line"));
		Add<Hook>(go);
		return go;
	}

	/// <summary>
	/// Each call builds a new sub-blob, which `PlayerPrefab` hands to `Player` as the prefab for
	/// its sub-blobs. The two spring joints go to `SubBlob` as `spring1` and `spring2`, and their
	/// connected bodies are not set here.
	/// </summary>
	static GameObject SubBlobPrefab() {
		GameObject go = Make("SubBlob");
		go.tag = "Player";
		go.layer = Layer("Character");
		Visible(go);
		Add<Rigidbody>(go, r => { r.mass = 0.1f; r.drag = 0.5f; r.freezeRotation = true; r.constraints = RigidbodyConstraints.FreezePositionZ; });
		Add<SphereCollider>(go, c => c.radius = 0.25f);
		SpringJoint ring = Add<SpringJoint>(go, j => { j.spring = 40f; j.damper = 0.5f; });
		SpringJoint centre = Add<SpringJoint>(go, j => { j.spring = 40f; j.damper = 0.5f; });
		// The network view watches the sub-blob's NetworkRigidbody, and both start turned off.
		Add<NetworkView>(go, v => v.enabled = false).observed = Add<NetworkRigidbody>(go, n => n.enabled = false);
		Add<SubBlob>(go, s => { s.radius = 0.25f; s.spring1 = ring; s.spring2 = centre; });
		// The inner body that Player.resetPlayerPhysics stills with the sub-blob.
		GameObject core = Make("Core", go);
		Add<Rigidbody>(core, r => { r.isKinematic = true; r.useGravity = false; });
		return go;
	}

	/// <summary>
	/// A kinematic body on the Character layer, so `LayerSettings` keeps it from colliding with its
	/// own player's parts. Its network view sends its state like the body's.
	/// </summary>
	static GameObject Arm(GameObject player, string name) {
		GameObject arm = Make(name, player);
		arm.layer = Layer("Character");
		Visible(arm);
		Add<Rigidbody>(arm, r => { r.isKinematic = true; r.useGravity = false; });
		Add<NetworkView>(arm).observed = Add<NetworkRigidbody>(arm);
		return arm;
	}

	static GameObject GunObject(GameObject player, string name, GameObject arm) {
		GameObject gun = Make(name, player);
		gun.layer = Layer("Character");
		Visible(gun);
		// Its radius sizes the gun's quad; the gun itself touches nothing.
		Add<SphereCollider>(gun, c => { c.radius = 0.3f; c.isTrigger = true; c.enabled = false; });
		Add<Gun>(gun, g => g.gunArm = arm.transform);
		return gun;
	}

	static GameObject PlayerPrefab() {
		GameObject go = Make("Player");
		go.tag = "Player";
		go.layer = Layer("Player");
		Visible(go);
		Add<Rigidbody>(go, r => { r.mass = 1f; r.drag = 0.2f; r.freezeRotation = true; r.constraints = RigidbodyConstraints.FreezePositionZ; });
		Add<SphereCollider>(go, c => c.radius = 0.5f);
		// Each network view sends its rigidbody's state; a remote copy follows it.
		Add<NetworkView>(go).observed = Add<NetworkRigidbody>(go);
		GameObject redArm = Arm(go, "RedGunArm"), blueArm = Arm(go, "BlueGunArm");
		GameObject redGun = GunObject(go, "RedGun", redArm), blueGun = GunObject(go, "BlueGun", blueArm);
		GameObject eyes = Make("Eyes", go, 0f, 0.1f, -0.5f);
		SpriteRenderer eyesRenderer = Add<SpriteRenderer>(eyes);

		// These three objects are made at the root, not under the player, and `Player` receives
		// them as prefabs.
		GameObject metaballs = Make("MetaballRenderer");
		Add<MetaballRenderer>(metaballs, m => { m.width = 10f; m.height = 10f; m.quads = new List<GameObject>(); });
		GameObject aboveHead = Make("AboveHeadText");
		Label(aboveHead, "");
		GameObject death = Make("DeathAnimation");
		Visible(death);
		Add<Rigidbody>(death, r => r.useGravity = true);

		Add<Player>(go, p => {
			// Sixteen sub-blobs, with the gun, arm and hook radii matching the radii of the shapes
			// built above.
			p.numSubBlobs = 16;
			p.radius = 0.5f;
			p.subBlobPrefab = SubBlobPrefab();
			p.metaballRendererPrefab = metaballs;
			p.redGun = redGun; p.blueGun = blueGun;
			p.redGunArm = redArm; p.blueGunArm = blueArm;
			p.eyesRenderer = eyesRenderer;
			p.defaultEyes = Eyes("Default Eyes"); p.closedEyes = Eyes("Closed Eyes"); p.collidedEyes = Eyes("Collided Eyes");
			p.squintyEyes = Eyes("Squinty Eyes"); p.angryEyes = Eyes("Angry Eyes");
			p.hookRadius = 0.3f; p.gunRadius = 0.3f; p.gunArmRadius = 0.2f;
			p.hookSpeed = 40f; p.pullSpeed = 14f; p.SwingSpeed = 1f; p.freeMoveSpeed = 1f; p.hookReturnSpeed = 50f;
			p.multiplayerDeathRespawnTime = 3f;
			p.deathAnimationPrefab = death;
			p.aboveHeadText = aboveHead;
			// The slow-down falls from 1 at time 0 to 0.9 at time 1.
			p.playerSlowDown = Curve(0f, 1f, 1f, 0.9f);
		});
		return go;
	}

	// The parts of the Template scene.
	static GUIText Text(string name, GameObject parent, string text, bool outline, out GuiTextOutline textOutline) {
		GameObject go = Make(name, parent);
		GUIText t = Add<GUIText>(go, g => g.text = text);
		textOutline = outline ? Add<GuiTextOutline>(go, o => o.numberOfCopies = 4) : null;
		return t;
	}

	/// <summary>
	/// The short form is always outlined, and its outline is not kept.
	/// </summary>
	static GUIText Text(string name, GameObject parent, string text) {
		GuiTextOutline unused;
		return Text(name, parent, text, true, out unused);
	}

	/// <summary>
	/// Ten player slots, each with a hidden dot, a ring, and a name text and three stat texts that
	/// all start inactive. Every slot and the K / D / A header start inactive too.
	/// </summary>
	static ScoreBoard ScoreBoardObject(GameController controller) {
		GameObject go = Make("ScoreBoard");
		GameObject[] slots = new GameObject[10];
		for (int i = 0; i < slots.Length; i++) {
			GameObject slot = slots[i] = Make("PlayerStats" + i, go);
			Add<GUITexture>(Make("Dot", slot), d => d.enabled = false);
			Add<GUITexture>(Make("Ring", slot));
			Text("Text", slot, "0").gameObject.SetActive(false);
			foreach (string stat in new[] { "Kills", "Deaths", "Assists" }) Text(stat, slot, "0").gameObject.SetActive(false);
			slot.SetActive(false);
		}
		GameObject kds = Make("KDS", go);
		Text("KDSLabel", kds, "K / D / A");
		kds.SetActive(false);
		return Add<ScoreBoard>(go, s => {
			s.playerStats = slots;
			s.teamScores = new[] { Text("TeamScore1", go, "0"), Text("TeamScore2", go, "0") };
			s.gameController = controller;
			s.KDS = kds;
		});
	}

	static MenuSelect PauseMenu(out GameObject root, OptionsMenu options) {
		MenuSelect menu = Menu("PauseMenu", out root);
		MenuItemOptions optionsItem;
		// The four items stand one unit apart, from 1.5 down to -1.5. The options item is caught
		// inside the argument list so it can be wired to the options menu afterwards.
		Link(menu,
			Item<MenuItemLastCheckpoint>(menu, root, "MenuItem0", "Last Checkpoint", 1.5f),
			Item<MenuItemStartOver>(menu, root, "MenuItem1", "Restart", 0.5f),
			optionsItem = Item<MenuItemOptions>(menu, root, "MenuItem2", "Options", -0.5f),
			Item<MenuItemQuit>(menu, root, "MenuItem3", "Quit Map", -1.5f));
		optionsItem.optionsMenu = options;
		return menu;
	}

	static void Template() {
		// First, so that its Start finds the race time before the GameController's Start hides it.
		GameObject endMenuListener = Make("EndOfSinglePlayerLevelMenuListener");
		Camera camera = CameraObject("Main Camera", "MainCamera");
		camera.orthographicSize = 8f;
		Add<CameraScrolling>(camera.gameObject, c => {
			c.targets = new Transform[0];
			// The horizontal bounds match the story floor. At x 25 with width 70, it spans -10 to
			// 60.
			c.left = -10f; c.right = 60f; c.top = 12f; c.bottom = -8f;
			c.startZoom = new AnimationCurve();
			RenderCamera(c);
		});
		CameraObject("GUICamera", "GUICamera");
		Visible(Make("Menu Background", null, 0f, 0f, 5f));
		Make("SplatPool").AddComponent("SplatPool");

		GameObject controllerObject = Make("GameController");
		Add<NetworkView>(controllerObject);
		// Added bare, because its texts, outlines and menus are set field by field below.
		GameController controller = controllerObject.AddComponent<GameController>();
		GuiTextOutline title, subtitle, time, best, race, error;
		controller.titleText = Text("TitleText", controllerObject, "", true, out title);
		controller.subtitleText = Text("SubtitleText", controllerObject, "", true, out subtitle);
		controller.timeText = Text("TimeText", controllerObject, "", true, out time);
		controller.bestTimeText = Text("BestTimeText", controllerObject, "", true, out best);
		// Unlike the other texts, the race time sits at the root instead of under the controller.
		controller.raceTime = Text("RaceTime", null, "", true, out race);
		controller.errorText = Text("ErrorText", controllerObject, "", true, out error);
		controller.titleGUITextOutline = title; controller.subtitleGUITextOutline = subtitle;
		controller.timeGUITextOutline = time; controller.bestTimeGUITextOutline = best;
		controller.raceGUITextOutline = race; controller.errorGUITextOutline = error;
		controller.scoreBoard = ScoreBoardObject(controller);
		controller.rematchTime = Label(Make("RematchTime", controllerObject), "");

		GameObject recorder = Make("PositionRecorder");
		// `recorderDebug` is read when the Template is built, so it has to be set before that.
		controller.gameRecorder = Add<GameRecorder>(recorder, r => r.debug = recorderDebug);
		controller.npcController = Add<NPCController>(Make("NPCController"));
		Add<GhostController>(Make("GhostController"));

		GameObject loading = Engine.Template(() => {
			GameObject l = Make("LoadingScreen");
			Visible(l);
			Add<LoadingScreen>(l);
			return l;
		});
		GameObject network = Make("NetworkManager");
		Add<NetworkView>(network);
		Add<NetworkManager>(network, n => { n.gameController = controller; n.loadingScreenPrefab = loading; });

		// The in-game options sit beside the pause menu, both hidden until asked for.
		GameObject optionsRoot = OptionsMenuObject(true);
		// GetComponentInChildren without its include-inactive flag skips inactive objects. The
		// options are therefore found while their root is still active, before it is turned off
		// below.
		OptionsMenu options = optionsRoot.GetComponentInChildren<OptionsMenu>();
		GameObject pauseRoot;
		MenuSelect pause = PauseMenu(out pauseRoot, options);
		// Selection starts off, and both menus are wired while active and only then deactivated.
		pause.selectEnabled = false;
		controller.pauseMenu = pauseRoot;
		Add<PauseMenuListener>(Make("PauseMenuListener"), l => { l.pauseMenu = pause; l.optionsMenu = optionsRoot; l.optionsMenuScript = options; });
		optionsRoot.SetActive(false);
		pauseRoot.SetActive(false);
		EndOfSinglePlayerLevelMenuObject(endMenuListener, controller);
	}

	// The single-player maps: the values name the levels that the host builds.
	static readonly string[] storyLevels = { "StoryLevel1", "StoryLevel2", "StoryLevel3", "StoryLevel4", "BossLevel" };

	static GameObject Veil(GameObject root, string name, float x) {
		GameObject veil = Make(name, root, x, 0.5f, 1f);
		Visible(veil);
		return veil;
	}

	// The story maps, or the hard maps (isHardMaps) under another root name.
	static void SinglePlayerMaps(string rootName, bool hard) {
		GameObject root;
		MenuSelect menu = Menu(rootName, out root);
		MenuItemSinglePlayerMap[] maps = new MenuItemSinglePlayerMap[4];
		// The y of 1 given here is set again by the `localPosition` of the next line.
		for (int i = 0; i < 4; i++) maps[i] = Item<MenuItemSinglePlayerMap>(menu, root, "Level" + (i + 1), "Map " + (i + 1), 1f, storyLevels[i]);
		for (int i = 0; i < 4; i++) maps[i].transform.localPosition = new Vector3(-6f + 4f * i, 1f, 0f);
		MenuItemSceneChange bonus = Item<MenuItemSceneChange>(menu, root, "Level5", "Bonus", 1f, storyLevels[4]);
		bonus.transform.localPosition = new Vector3(10f, 1f, 0f);
		bonus.additive = false;
		MenuItemGoBack back = Item<MenuItemGoBack>(menu, root, "Back", "Back", -3f);
		back.sceneName = hard ? "MultiplayerMenu" : "MainMenu";
		menu.startItem = maps[0];
		maps[0].down = back;
		back.up = maps[0];
		GameObject teach = Make("TeachControls", root, 0f, -1.5f, 5f);
		Label(teach, "Aim with the mouse, hold the buttons to hook");
		GameObject notice = Make("MultiplePeopleCannotPlayThisMap", root, -6f, -0.5f);
		Label(notice, "One player only");
		notice.SetActive(false);
		Add<SinglePlayer>(Make("SinglePlayer", root), s => {
			s.level1 = maps[0]; s.level2 = maps[1]; s.level3 = maps[2]; s.level4 = maps[3]; s.level5 = bonus;
			s.back = back;
			s.level2veil = Veil(root, "Level2Veil", -2f);
			s.level3veil = Veil(root, "Level3Veil", 2f);
			s.level4veil = Veil(root, "Level4Veil", 6f);
			s.level5veil = Veil(root, "Level5Veil", 10f);
			s.level5veil2 = Veil(root, "Level5Veil2", 10f);
			s.getStarsUnlock = Label(Make("GetStarsUnlock", root, 10f, 2f), "");
			s.getStarsUnlock2 = Label(Make("GetStarsUnlock2", root, 10f, 1.5f), "more stars");
			s.multiplePeopleCannotPlayThisMap = notice;
			s.select = menu;
			s.isHardMaps = hard;
		});
		MapStarsAndHighScores(root, maps);
		for (int i = 1; i < 4; i++) maps[i].gameObject.SetActive(false);
		bonus.gameObject.SetActive(false);
	}

	// A level: a corridor with a plain floor, a sticky ceiling to hook, a checkpoint, a strip of spikes and the goal.
	static GameObject Block(string name, string tag, float x, float y, float width, float height, bool trigger) {
		GameObject go = Make(name, null, x, y);
		go.tag = tag;
		Visible(go);
		Add<BoxCollider>(go, b => { b.size = new Vector3(width, height, 2f); b.isTrigger = trigger; });
		return go;
	}

	// What every single-player level starts with: the loader of the Template and the level's three times and next level.
	static void LevelStart(float time1, float time2, float time3, string nextLevel) {
		Add<TemplateLoader>(Make("TemplateLoader"));
		Add<LevelProperties>(Make("LevelProperties"), l => {
			l.time1 = time1; l.time2 = time2; l.time3 = time3;
			l.stringTime1 = "0:" + time1.ToString("00"); l.stringTime2 = "0:" + time2.ToString("00"); l.stringTime3 = "0:" + time3.ToString("00");
			l.nextLevelName = nextLevel;
			l.fadeIn = Curve(0f, 1f, 0.5f, 0f);
		});
	}

	static void StoryLevel(string name) {
		int index = System.Array.IndexOf(storyLevels, name);
		// The next level is the one after this in `storyLevels`, held at the last entry. For
		// example, StoryLevel4 leads to BossLevel, and a name not in the list (index -1) leads to
		// StoryLevel1.
		LevelStart(8f, 12f, 20f, storyLevels[Mathf.Min(index + 1, storyLevels.Length - 1)]);
		Make("SpawnPointSingleplayer", null, 0f, 0f);
		GameObject spawn = Make("SpawnPoint1", null, 0f, 0f);
		spawn.tag = "SpawnPoint";
		// The floor's top is at y -2 and the ceiling's bottom at y 5, so the corridor is 7 high.
		// That matches the 7-high checkpoint and goal at y 1.5. The spikes span x 14 to 18,
		// between the checkpoint at 8 and the goal at 30.
		Block("Floor", "Untagged", 25f, -3f, 70f, 2f, false);
		Block("Ceiling", "StickySurface", 25f, 6f, 70f, 2f, false);
		Block("LeftWall", "Untagged", -6f, 1.5f, 2f, 11f, false);
		GameObject checkpoint = Block("Checkpoint", "Checkpoint", 8f, 1.5f, 1f, 7f, true);
		Add<Checkpoint>(checkpoint, c => c.spawnPosition = Make("CheckpointSpawn", checkpoint, 0f, -1f));
		Block("Spikes", "Death", 16f, -1.75f, 4f, 0.5f, true);
		Block("Goal", "Score", 30f, 1.5f, 1f, 7f, true);
		// The level-specific parts go on after the shared layout. `HelperParts` builds nothing for
		// any level but StoryLevel3.
		LevelMechanics(name);
		RenderParts(name);
		HelperParts(name);
	}
}
