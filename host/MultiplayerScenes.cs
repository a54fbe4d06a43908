// The networked-play scenes: the multiplayer menu (a map and game type per item, the lobby, the campaign), the game
// options that a host sets before starting, the lobby that lists hosted games, the maps that the menu offers with
// their death zones, goals and rocks, and the end-of-match menu with its stats table. Art is a blank placeholder.
using UnityEngine;
using Whale;

static partial class Scenes {
	// The maps go by names that the game's menus know: "Climb" with a goal, "Cross" without, "Left and Right" for basketball.
	const string ArenaLevel = "Battle", PitLevel = "Cross", CourtLevel = "RealTwoFootballs";

	static void RegisterMultiplayer() {
		Engine.RegisterScene("MultiplayerMenu", MultiplayerMenu);
		Engine.RegisterScene("MultiplayerGameOptionsMenu", MultiplayerGameOptionsMenu);
		Engine.RegisterScene("Lobby", LobbyScene);
		Engine.RegisterScene(ArenaLevel, () => Arena(true));
		Engine.RegisterScene(PitLevel, () => Arena(false));
		Engine.RegisterScene(CourtLevel, Court);
	}

	static MenuItemMultiplayerMap MapItem(MenuSelect menu, GameObject root, string name, float y, string level, GameType type) {
		MenuItemMultiplayerMap item = Item<MenuItemMultiplayerMap>(menu, root, name, type.ToString(), y, level);
		item.gameType = type;
		return item;
	}

	static void MultiplayerMenu() {
		GameObject root;
		MenuSelect menu = Menu("MultiplayerMenu", out root);
		MenuItemGoBack back = Item<MenuItemGoBack>(menu, root, "Back", "Back", -3.8f);
		back.sceneName = "MainMenu";
		Link(menu,
			MapItem(menu, root, "PointsMap", 3.6f, ArenaLevel, GameType.Points),
			MapItem(menu, root, "KillsMap", 2.8f, PitLevel, GameType.Kills),
			MapItem(menu, root, "DeathsMap", 2f, PitLevel, GameType.Deaths),
			MapItem(menu, root, "DynamicPointsMap", 1.2f, PitLevel, GameType.DynamicPoints),
			MapItem(menu, root, "RaceMap", 0.4f, ArenaLevel, GameType.Race),
			MapItem(menu, root, "BasketballMap", -0.4f, CourtLevel, GameType.Basketball),
			Item<MenuItemSceneChange>(menu, root, "LobbyItem", "Join a Game", -1.2f, "Lobby"),
			Item<MenuItemCampaign>(menu, root, "Campaign", "Campaign", -2.4f, "SinglePlayerMaps"),
			Item<MenuItemSceneChange>(menu, root, "RaceItem", "Race Maps", -3f, "RaceMaps"),
			back);
	}

	// A slider row: the bar, its whole-number value beside it, moved one step a key press.
	static Slider StepSlider(MenuItem row, MenuSelect menu, float min, float max) {
		Slider slider = VolumeSlider(row, menu);
		slider.minValue = min;
		slider.maxValue = max;
		slider.keyboardIncrement = 1f;
		slider.movementSpeed = 10f;
		return slider;
	}

	static void MultiplayerGameOptionsMenu() {
		GameObject root;
		MenuSelect menu = Menu("MultiplayerGameOptionsMenu", out root);
		MultiplayerGameOptionsMenu options = Add<MultiplayerGameOptionsMenu>(root);
		options.mapNameText = Label(Make("MapName", root, 0f, 4.2f), "");

		MenuItem name = Wide(Item<MenuItem>(menu, root, "MenuItem1", "Game Name", 2.4f));
		GameObject field = Make("GameNameField", name.gameObject, 4f, 0f);
		field.transform.localScale = new Vector3(4f, 0.6f, 1f);
		Visible(field);
		options.nameField = Add<TextField>(field, t => t.skin = new GUISkin());

		MenuItem players = Wide(Item<MenuItem>(menu, root, "MenuItem2", "Max Players", 1.4f));
		options.slider1 = StepSlider(players, menu, 2f, 8f);

		// The goal row; its label names what is counted, as the game type shows it.
		MenuItem goal = Wide(Item<MenuItem>(menu, root, "MenuItem3", "Game Goes Until", 0.4f));
		options.slider2 = StepSlider(goal, menu, 5f, 25f);
		Label(Make("MenuItemDeaths", goal.gameObject, 8f, 0f), "Deaths");
		options.points = Make("Points", goal.gameObject, 8f, 0.4f);
		Label(options.points, "Points");
		options.kills = Make("Kills", goal.gameObject, 8f, -0.4f);
		Label(options.kills, "Kills");

		MenuItem teamRow = Wide(Item<MenuItem>(menu, root, "MenuItem4", "Teams", -0.6f));
		MenuSelect teamMenu = options.teamSelector = SubMenu(teamRow, menu, "TeamSelection");
		MenuItem noTeams = TeamChoice(teamRow, teamMenu, "NoTeams", "No", 3f, "0");
		MenuItem teams = TeamChoice(teamRow, teamMenu, "Teams", "Yes", 5f, "1");
		noTeams.right = teams;
		teams.left = noTeams;
		teamMenu.startItem = noTeams;

		MenuItem start = Item<MenuItemStartMultiplayerGame>(menu, root, "Start", "Start", -1.8f);
		MenuItem back = Item<MenuItemGoBackMultiplayerOptionsMenu>(menu, root, "Back", "Back", -3f);
		Link(menu, name, players, goal, teamRow, start, back);
	}

	static MenuItem TeamChoice(MenuItem row, MenuSelect teamMenu, string name, string label, float x, string value) {
		GameObject go = Make(name, row.gameObject, x, 0f);
		go.layer = LayerMask.NameToLayer("MenuItem");
		Label(go, label);
		Add<BoxCollider>(go, b => b.size = new Vector3(1.5f, 0.6f, 1f));
		return Add<MenuItem>(go, i => { i.menu = teamMenu; i.isSubMenuItem = true; i.value = value; });
	}

	// A lobby row: one hosted game, its columns filled in by Lobby.
	static GameObject LobbyRowPrefab() {
		GameObject row = Make("LobbyRow");
		row.tag = "Lobby Menu Item";
		Add<BoxCollider>(row, b => { b.size = new Vector3(14f, 1.5f, 1f); b.center = new Vector3(5f, 0f, 0f); });
		string[] columns = { "Name", "Map", "Type", "Team", "Players" };
		for (int i = 0; i < columns.Length; i++) Label(Make(columns[i], row, -2f + 3f * i, 0f), "");
		Add<MenuItemLobbyGame>(row);
		return row;
	}

	static void LobbyScene() {
		GameObject root;
		MenuSelect menu = Menu("Lobby", out root);
		MenuItem refresh = Item<MenuItemRefresh>(menu, root, "Refresh", "Refresh", 3.5f);
		MenuItemGoBack back = Item<MenuItemGoBack>(menu, root, "Back", "Back", -4f);
		back.sceneName = "MultiplayerMenu";
		Link(menu, refresh, back);
		GameObject rowPrefab = Engine.Template(LobbyRowPrefab);
		Add<Lobby>(Make("GameList", root, -3f, 2f), l => { l.rowPrefab = rowPrefab; l.menu = menu; });
		Label(Make("PressPlayText", root, 0f, -3f), "Press A to join");
	}

	// The end-of-match menu that EndOfMultiplayerLevelMenu shows at game over: the title, Exit, and the stats table
	// that LoadMultiplayerGameStats fills with a row per player when the menu appears.
	static void MatchEndMenu() {
		GameObject listener = Make("EndOfMultiplayerLevelMenu");
		GameObject shown = Make("EndOfMultiplayerMenu", listener, 0f, 0f, -3f);
		GameObject background = Make("EndBackground", shown, 0f, 0f, 2f);
		Visible(background).enabled = false;
		GameObject root;
		MenuSelect menu = Menu("EndMenu", out root);
		root.transform.parent = shown.transform;
		Link(menu, Item<MenuItem>(menu, root, "Exit", "Exit", -4f));
		GameObject stats = Make("Stats", shown, -4f, -6f);
		Label(Make("Points", stats, 3f, 11f), "Points");
		Label(Make("Time", stats, 9f, 11f), "Time");
		GameObject row = Engine.Template(() => {
			GameObject r = Make("StatsRow");
			string[] columns = { "Name", "Points", "Kills", "Deaths", "Assists", "Time" };
			for (int i = 0; i < columns.Length; i++) Label(Make(columns[i], r, 1.5f * i, 0f), "");
			Visible(Make("TeamSquare", r, -1f, 0f)).enabled = false;
			Visible(Make("TeamSquareOutline", r, -1f, 0f)).enabled = false;
			return r;
		});
		Add<LoadMultiplayerGameStats>(stats, l => l.rowPrefab = row);
		Add<EndOfMultiplayerLevelMenu>(listener, e => {
			e.endOfMultiplayerMenu = shown;
			e.background = background;
			e.menuSelect = menu;
			e.titleText = Label(Make("EndTitle", shown, 0f, 6f), "");
		});
		shown.SetActive(false);
	}

	static void Spawns(params float[] xys) {
		for (int i = 0; i < xys.Length / 2; i++) Make("SpawnPoint" + (i + 1), null, xys[2 * i], xys[2 * i + 1]).tag = "SpawnPoint";
	}

	// The walls and ceiling that hooks stick to around a 24-wide play area.
	static void StickyBox() {
		Block("LeftWall", "StickySurface", -13f, 0f, 2f, 24f, false);
		Block("RightWall", "StickySurface", 13f, 0f, 2f, 24f, false);
		Block("Ceiling", "StickySurface", 0f, 11f, 28f, 2f, false);
	}

	// A pit arena: two ledges, the pit between them a death zone at its bottom, sticky walls and ceiling; the spawn points
	// stand over the right ledge. With a goal, the Score plate lies on the left ledge at the foot of the wall.
	static void Arena(bool goal) {
		Add<TemplateLoader>(Make("TemplateLoader"));
		Spawns(9f, 0f, 10.5f, 3f, 8f, 5f);
		Block("LeftLedge", "Untagged", -9.5f, -7.5f, 7f, 9f, false);
		Block("RightLedge", "Untagged", 9.5f, -7.5f, 7f, 9f, false);
		StickyBox();
		Block("Pit", "Death", 0f, -10f, 12f, 2f, true);
		if (goal) Block("Goal", "Score", -11.3f, -2.9f, 1.4f, 0.2f, true);
		MatchEndMenu();
	}

	// The basketball court: a floor with a rock spawner right of the middle, the spawn points left of it, and a goal plate
	// on the floor on each side of the rock (Goal2, on the spawn side, scores for team 1, which the first player to join
	// is on; Goal1 for team 0): low enough that a hook fired along the floor passes over it while the rock that it pulls
	// in rolls across it.
	static void Court() {
		Add<TemplateLoader>(Make("TemplateLoader"));
		Spawns(-6f, 0f, -5f, 2f, -7f, 4f);
		Block("Floor", "Untagged", 0f, -4f, 24f, 2f, false);
		StickyBox();
		Block("Goal2", "Score", 1.5f, -2.9f, 3f, 0.2f, true);
		Block("Goal1", "Score", 8.5f, -2.9f, 3f, 0.2f, true);
		GameObject spawner = Make("RockSpawner", null, 4f, 2f);
		Add<NetworkView>(spawner);
		Add<RockSpawner>(spawner, r => { r.isBasketballMatch = true; r.shouldFreeFallSpawn = true; });
		MatchEndMenu();
	}
}
