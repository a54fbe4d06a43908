// The scenes and prefabs that the editor would hold, built in code: just the objects that the scripts look up (by
// name, tag, layer or component) or that carry them, wired as the scripts expect; art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Whale;

static partial class Scenes {
	/// <summary>
	/// Maps each scene name to the method that builds it, and each resource name to a factory, for
	/// Engine to call when that scene is loaded or that resource is asked for (MenuPlayer, for one,
	/// loads "Player" this way). The OptionsMenu scene is built with inGame false, so its Back
	/// returns to MainMenu. "Blob" yields a shader looked up by name, not a GameObject.
	/// </summary>
	public static void Register() {
		Engine.RegisterScene("Splash", Splash);
		Engine.RegisterScene("MenuTemplate", MenuTemplate);
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("OptionsMenu", () => OptionsMenuObject(false));
		Engine.RegisterScene("CalibrateController", CalibrateController);
		Engine.RegisterResource("GlobalPersistent", GlobalPersistentObject);
		Engine.RegisterResource("Calibrations", CalibrationsObject);
		Engine.RegisterResource("MasterAudio", MasterAudioObject);
		Engine.RegisterResource("PlaylistController", PlaylistControllerObject);
		Engine.RegisterResource("Blob", () => Shader.Find("Blob"));
		// Each of these registers further scenes and resources; RegisterSinglePlayer, for example,
		// adds RaceMaps, HighScore, GhostPlayer and DeathMarker.
		RegisterPlay();
		RegisterMechanicRooms();
		RegisterSinglePlayer();
		RegisterGhosts();
		RegisterMultiplayer();
	}

	/// <summary>
	/// MasterAudioObject makes each name here both a custom event and a child sound group of the
	/// same name, and the event lists that group, so firing an event plays the group with its own
	/// name.
	/// </summary>
	static readonly string[] soundEvents = {
		"Attach to sticky", "Attempting to swing well", "Being pulled", "Blink eyes", "Calibration button accepted", "Calibration finished",
		"Checkpoint Activated", "Countdown", "Detach Hook", "Double Killer", "Earthquake", "End of singleplayer level",
		"ErrorButtonPressFail", "Exit Game", "Exit to desktop", "Final light up rock", "Fire Hook", "GainStar1",
		"GainStar2", "GainStar3", "Game start", "Game starting", "Going high speed", "Horizontal slider value change",
		"Horizontal submenu selected", "I got an assist", "I got hooked", "I hit goal", "I hooked other player",
		"I joined or started a game", "I readied up", "Killed by boss", "Killer", "Leave match", "Light up rock",
		"Loser", "Menu Back", "Menu Item Activated", "Menu Item Selected", "Murdered", "My team scores", "Other player joined",
		"Other player leaves", "Other player readied up", "Other team scores", "Pause Menu Closed", "Pause Menu Opened", "Pull Trigger",
		"Quad Killer", "Respawn", "Return Hook", "Returned hook", "Triple Killer", "Unstoppable Killer", "Winner"
	};

	// Besides the story levels, the levels that load the Template, each with a one-theme playlist named after it (the Next
	// Track level has songs of its own).
	static readonly string[] ownLevels = {
		"StickyCircles", "Mushrooms", "Platforms", "Checkpoints", "WallRocks", "Triggers", "TutorialAgain", ArenaLevel, PitLevel, CourtLevel
	};

	// Helpers.
	static GameObject Make(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f) {
		// The position is set after parenting, so x, y and z are local to the parent; with no
		// parent they are world coordinates.
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static T Add<T>(GameObject go, Action<T> setup = null) where T : Component {
		// The setup callback runs right after AddComponent, on the new component, before Add
		// returns it.
		T c = go.AddComponent<T>();
		if (setup != null) setup(c);
		return c;
	}

	/// <summary>
	/// A new material per call, on the shader found by the given name; Visible passes the object's
	/// name.
	/// </summary>
	static Material Blank(string name) { return new Material(Shader.Find(name)) { name = name }; }

	/// <summary>
	/// Each visible object gets its own material, so tinting one, as Swatch does, changes no other
	/// object.
	/// </summary>
	static MeshRenderer Visible(GameObject go) {
		Add<MeshFilter>(go);
		return Add<MeshRenderer>(go, r => r.sharedMaterial = Blank(go.name));
	}

	static TextMesh Label(GameObject go, string text) {
		Visible(go);
		return Add<TextMesh>(go, t => t.text = text);
	}

	/// <summary>
	/// Orthographic, half-height 5, at z -10. The tag is what tag-based lookups such as Camera.main
	/// go by.
	/// </summary>
	static Camera CameraObject(string name, string tag) {
		GameObject go = Make(name, null, 0f, 0f, -10f);
		go.tag = tag;
		return Add<Camera>(go, c => { c.orthographic = true; c.orthographicSize = 5f; });
	}

	// Persistent objects and their prefabs.
	static GameObject GlobalPersistentObject() {
		GameObject go = Make("GlobalPersistent");
		Add<GlobalPersistent>(go);
		return go;
	}

	/// <summary>
	/// Four Calibration children whose playerNumber runs 0 to 3 in child order; Splash reads child
	/// 0.
	/// </summary>
	static GameObject CalibrationsObject() {
		GameObject go = Make("Calibrations");
		for (int i = 0; i < 4; i++) {
			int slot = i;
			Add<Calibration>(Make("Calibration" + i, go), c => c.playerNumber = slot);
		}
		return go;
	}

	static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, seconds); }

	static GameObject MasterAudioObject() {
		GameObject go = Make("MasterAudio");
		MasterAudio ma = Add<MasterAudio>(go);
		// One bus, SFX, at volume 1; every sound group below is put on it.
		ma.persistBetweenScenes = true;
		ma.groupBuses = new List<GroupBus> { new GroupBus { name = "SFX", volume = 1f } };
		// A Menu playlist with two clips, then one per level name, named exactly after the level,
		// with a single 120 s theme.
		ma.musicPlaylists = new List<Playlist> {
			new Playlist { playlistName = "Menu", clips = new List<AudioClip> { Clip("Menu Theme", 95f), Clip("Menu Theme 2", 110f) } }
		};
		foreach (string level in storyLevels.Concat(ownLevels))
			ma.musicPlaylists.Add(new Playlist { playlistName = level, clips = new List<AudioClip> { Clip(level + " Theme", 120f) } });
		// The songs of the level with the Next Track zone are short, so that a song changes soon.
		Playlist songs = new Playlist { playlistName = nextTrackLevel };
		// Four 2 s songs, so the music changes every two seconds of playback.
		for (int i = 1; i <= 4; i++) songs.clips.Add(Clip(nextTrackLevel + " Song " + i, 2f));
		ma.musicPlaylists.Add(songs);
		ma.customEvents = new List<CustomEvent>();
		foreach (string name in soundEvents) {
			ma.customEvents.Add(new CustomEvent { eventName = name, soundGroups = new List<string> { name } });
			GameObject group = Make(name, go);
			Add<MasterAudioGroup>(group, g => g.busName = "SFX");
			// Each group plays a 0.5 s clip named after its event.
			Add<AudioSource>(group, s => s.clip = Clip(name, 0.5f));
		}
		GrassSound(go);
		// Next Track and Previous Track are events with no sound groups of their own.
		ma.customEvents.Add(new CustomEvent { eventName = "Next Track", soundGroups = new List<string>() });
		ma.customEvents.Add(new CustomEvent { eventName = "Previous Track", soundGroups = new List<string>() });
		return go;
	}

	// The music; its NextTrackEvent skips a song, or returns to the one kept, at the song change after a "Next Track".
	static GameObject PlaylistControllerObject() {
		GameObject go = Make("PlaylistController");
		Add<PlaylistController>(go, p => p.persistBetweenScenes = true);
		Add<AudioSource>(go);
		Add<NextTrackEvent>(go);
		return go;
	}

	// Scenes.
	static void Splash() {
		// The persistent objects are built straight into the first scene rather than loaded as
		// resources.
		GlobalPersistentObject();
		GameObject calibrations = CalibrationsObject();
		MasterAudioObject();
		PlaylistControllerObject();
		Add<AudioVolume>(Make("AudioVolume"));
		CameraObject("GUICamera", "GUICamera");
		CameraObject("Main Camera", "MainCamera");
		// The Splash reads its buttons from player 0's calibration, the first child of
		// Calibrations.
		Add<Splash>(Make("Splash"), s => s.buttons = calibrations.transform.GetChild(0).GetComponent<Calibration>());
	}

	static void MenuTemplate() {
		Add<LoadMenu>(Make("LoadMenu"));
		Camera guiCamera = CameraObject("GUICamera", "GUICamera");
		Visible(Make("Menu Background", null, 0f, 0f, 5f));
		Add<AudioSource>(Make("MenuMusic"));
		// Sets up the menu player, its cup and its splat pool; the GUI camera is then handed on to
		// the template's other objects.
		MenuPlayer();
		MenuTemplateHelpers(guiCamera);
	}

	// A menu root holding its Selection box; items are added with Item and linked top to bottom by Link.
	static MenuSelect Menu(string rootName, out GameObject root) {
		// The root goes back through the out parameter so that callers can parent items to it. The
		// MenuSelect sits on the Selection child, not on the root.
		root = Make(rootName);
		GameObject selection = Make("Selection", root, 0f, 0f, 2f);
		Visible(selection);
		Add<Quad>(selection);
		return Add<MenuSelect>(selection, m => m.borders = new Vector2(0.4f, 0.2f));
	}

	static T Item<T>(MenuSelect menu, GameObject root, string name, string label, float y, string value = "") where T : MenuItem {
		// Items are on the MenuItem layer with a 4 x 0.8 box. Their value is a scene name for
		// scene-change items and a URL for link items; it defaults to empty.
		GameObject go = Make(name, root, 0f, y);
		go.layer = LayerMask.NameToLayer("MenuItem");
		Label(go, label);
		Add<BoxCollider>(go, b => b.size = new Vector3(4f, 0.8f, 1f));
		return Add<T>(go, i => { i.menu = menu; i.value = value; });
	}

	// Widens an item's box to the right, over the control that sits beside its label.
	static T Wide<T>(T item) where T : MenuItem {
		// The box spans local x -2 to 10. That covers a slider at x 4, its number at x 6 and the
		// name field at x 4.
		BoxCollider box = item.GetComponent<BoxCollider>();
		box.size = new Vector3(12f, 0.8f, 1f);
		box.center = new Vector3(4f, 0f, 0f);
		return item;
	}

	static Slider VolumeSlider(MenuItem row, MenuSelect menu) {
		// A 3 x 0.3 bar at x 4, beside the label, with a SliderValue label at x 6 that reads it.
		GameObject bar = Make("Slider", row.gameObject, 4f, 0f);
		bar.transform.localScale = new Vector3(3f, 0.3f, 1f);
		Visible(bar);
		Slider slider = Add<Slider>(bar, s => { s.menu = menu; s.skin = new GUISkin(); s.keyboardIncrement = 0.1f; s.movementSpeed = 1f; });
		GameObject number = Make("SliderValue", row.gameObject, 6f, 0f);
		Label(number, "");
		Add<SliderValue>(number, v => v.slider = slider);
		return slider;
	}

	static void Link(MenuSelect menu, params MenuItem[] items) {
		// Needs at least one item, since items[0] becomes the start item. Links only go up and
		// down and do not wrap: the first item has no up and the last has no down.
		menu.startItem = items[0];
		for (int i = 0; i < items.Length; i++) {
			items[i].up = i > 0 ? items[i - 1] : null;
			items[i].down = i + 1 < items.Length ? items[i + 1] : null;
		}
	}

	static void MainMenu() {
		GameObject root;
		MenuSelect menu = Menu("MainMenu", out root);
		MenuItem options, link, exit;
		// Six rows, one unit apart, from y 2 down to y -3. Options, link and exit are kept so they
		// can go to MainMenuHelpers.
		Link(menu,
			Item<MenuItemSceneChange>(menu, root, "SinglePlayerItem", "Single Player", 2f, "SinglePlayerMaps"),
			Item<MenuItemSceneChange>(menu, root, "MultiplayerItem", "Multiplayer", 1f, "MultiplayerMenu"),
			options = Item<MenuItemSceneChange>(menu, root, "OptionsItem", "Options", 0f, "OptionsMenu"),
			link = Item<MenuItemOpenURL>(menu, root, "LinkItem", "Vote for us", -1f, linkUrl),
			Item<MenuItemCalibration>(menu, root, "CalibrationItem", "Calibrate Controller", -2f, "CalibrateController"),
			exit = Item<MenuItemExitGame>(menu, root, "ExitItem", "Exit", -3f));
		MainMenuHelpers(root, options, link, exit);
	}

	// The colours of the preset swatches; the Random swatch comes first, at index 0.
	static readonly (string name, Color color)[] presetColors = {
		("Yellow", Color.yellow), ("Green", Color.green), ("Cyan", Color.cyan), ("Blue", Color.blue), ("Magenta", Color.magenta),
		("Red", Color.red), ("Black", Color.black), ("Gray", Color.gray), ("White", Color.white)
	};

	// The options menu; in a game its Back returns to the pause menu.
	static GameObject OptionsMenuObject(bool inGame) {
		GameObject root;
		MenuSelect menu = Menu("OptionsMenu", out root);
		// OptionsMenu shares the Selection object with the MenuSelect. Each volume slider is given
		// to both OptionsMenu and its own row.
		OptionsMenu options = Add<OptionsMenu>(menu.gameObject);
		MenuItemMusicVolume music = Wide(Item<MenuItemMusicVolume>(menu, root, "MusicVolume", "Music Volume", 2f));
		MenuItemSoundEffectsVolume effects = Wide(Item<MenuItemSoundEffectsVolume>(menu, root, "EffectsVolume", "Effects Volume", 1f));
		options.slider1 = music.slider = VolumeSlider(music, menu);
		options.slider2 = effects.slider = VolumeSlider(effects, menu);

		MenuItem name = Wide(Item<MenuItem>(menu, root, "PlayerName", "Name", 0f));
		GameObject field = Make("NameField", name.gameObject, 4f, 0f);
		field.transform.localScale = new Vector3(4f, 0.6f, 1f);
		Visible(field);
		options.nameField = Add<TextField>(field, t => t.skin = new GUISkin());

		MenuItem colorRow = Wide(Item<MenuItem>(menu, root, "PlayerColor", "Colour", -1f));
		MenuSelect colorMenu = options.colorSelector = SubMenu(colorRow, menu, "ColorSelection");
		// Swatch index 0 is Random, at x 2. Preset i sits at index i + 1, so Yellow is at x 2.6
		// and White at x 2 + 0.6 × 9 = 7.4.
		List<MenuItem> swatches = new List<MenuItem> { Swatch<MenuItemRandomColor>(colorRow, colorMenu, "Random", 0, Color.white) };
		for (int i = 0; i < presetColors.Length; i++) {
			MenuItemColorSelector preset = Swatch<MenuItemColorSelector>(colorRow, colorMenu, presetColors[i].name, i + 1, presetColors[i].color);
			preset.colorMenu = colorMenu;
			swatches.Add(preset);
		}
		colorMenu.startItem = swatches[0];
		// The swatches are chained left and right only, with no wrap; the colour submenu starts at
		// Random.
		for (int i = 0; i < swatches.Count; i++) {
			swatches[i].left = i > 0 ? swatches[i - 1] : null;
			swatches[i].right = i + 1 < swatches.Count ? swatches[i + 1] : null;
		}

		// Back sits at y -3, leaving y -2 empty. Outside a game the cast to MenuItemGoBack lets
		// its scene be set, and it relies on MenuItemGoBackOptionsMenu deriving from
		// MenuItemGoBack.
		MenuItem back = inGame ? (MenuItem)Item<MenuItemOptionsBack>(menu, root, "Back", "Back", -3f) : Item<MenuItemGoBackOptionsMenu>(menu, root, "Back", "Back", -3f);
		if (!inGame) ((MenuItemGoBack)back).sceneName = "MainMenu";
		Link(menu, music, effects, name, colorRow, back);
		return root;
	}

	// A row's own selection box: a menu of the items beside the row's label, under the row's menu.
	static MenuSelect SubMenu(MenuItem row, MenuSelect superMenu, string name) {
		// Placed at z 2 under the row, marked as a submenu selection. Its SubMenuListener points
		// back at the enclosing menu.
		GameObject selection = Make(name, row.gameObject, 0f, 0f, 2f);
		Visible(selection);
		Add<Quad>(selection);
		MenuSelect select = Add<MenuSelect>(selection, m => m.isSubMenuSelect = true);
		Add<SubMenuListener>(selection, l => l.superMenu = superMenu);
		return select;
	}

	static T Swatch<T>(MenuItem row, MenuSelect colorMenu, string name, int index, Color color) where T : MenuItem {
		// Swatches are 0.6 apart with 0.5 boxes, leaving 0.1 between neighbours. Each one is
		// tinted through its own material and flagged as a submenu item of the colour menu.
		GameObject go = Make(name, row.gameObject, 2f + 0.6f * index, 0f);
		go.layer = LayerMask.NameToLayer("MenuItem");
		Visible(go).sharedMaterial.color = color;
		Add<BoxCollider>(go, b => b.size = new Vector3(0.5f, 0.5f, 1f));
		return Add<T>(go, i => { i.menu = colorMenu; i.isSubMenuItem = true; });
	}

	/// <summary>
	/// One ButtonText_ label is made per key, all at the same spot, y 1.
	/// </summary>
	static readonly string[] calibrationKeys = {
		"start", "select", "a", "b", "x", "y", "dPadVertical", "dPadHorizontal", "leftJoystickVertical", "leftJoystickHorizontal",
		"leftBumper", "leftTrigger", "rightJoystickVertical", "rightJoystickHorizontal", "rightBumper", "rightTrigger",
		"endOfCalibrationA", "endOfCalibrationB"
	};

	static void CalibrateController() {
		CameraObject("GUICamera", "GUICamera");
		Label(Make("TitleText2", null, 0f, 3f), "Calibrate your controller");
		Label(Make("TitleText3", null, 0f, 2.4f), "one control at a time");
		Label(Make("SubText", null, 0f, 1f), "");
		Label(Make("SubText2", null, 0f, 0.4f), "");
		Label(Make("SubText3", null, 0f, -0.2f), "");
		foreach (string key in calibrationKeys) Label(Make("ButtonText_" + key, null, 0f, 1f), key);
		GameObject exit = Make("Exit", null, 0f, -3f);
		Label(exit, "Back");
		Add<BoxCollider>(exit, b => b.size = new Vector3(3f, 0.8f, 1f));
		Add<ExitCalibration>(exit);
		// Calibrator is added by type name rather than by a generic type argument.
		Make("Calibrator").AddComponent("Calibrator");
	}
}
