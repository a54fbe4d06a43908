// The networked-play scenes: the multiplayer menu (a map and game type per item, the lobby, the campaign), the game
// options that a host sets before starting, the lobby that lists hosted games, and the arenas that the menu offers.
// Art is a blank placeholder.
using UnityEngine;
using Whale;

static partial class Scenes {
	// The arena's name is one the game's menus know ("Climb").
	const string ArenaLevel = "Battle";

	static void RegisterMultiplayer() {
		Engine.RegisterScene("MultiplayerMenu", MultiplayerMenu);
		Engine.RegisterScene("MultiplayerGameOptionsMenu", MultiplayerGameOptionsMenu);
		Engine.RegisterScene("Lobby", LobbyScene);
		Engine.RegisterScene(ArenaLevel, Arena);
	}

	static MenuItemMultiplayerMap MapItem(MenuSelect menu, GameObject root, string name, float y, string level, GameType type) {
		MenuItemMultiplayerMap item = Item<MenuItemMultiplayerMap>(menu, root, name, type.ToString(), y, level);
		item.gameType = type;
		return item;
	}

	static void MultiplayerMenu() {
		GameObject root;
		MenuSelect menu = Menu("MultiplayerMenu", out root);
		MenuItemGoBack back = Item<MenuItemGoBack>(menu, root, "Back", "Back", -3.6f);
		back.sceneName = "MainMenu";
		Link(menu,
			MapItem(menu, root, "PointsMap", 3.6f, ArenaLevel, GameType.Points),
			MapItem(menu, root, "KillsMap", 2.8f, ArenaLevel, GameType.Kills),
			MapItem(menu, root, "DeathsMap", 2f, ArenaLevel, GameType.Deaths),
			MapItem(menu, root, "DynamicPointsMap", 1.2f, ArenaLevel, GameType.DynamicPoints),
			MapItem(menu, root, "RaceMap", 0.4f, ArenaLevel, GameType.Race),
			Item<MenuItemSceneChange>(menu, root, "LobbyItem", "Join a Game", -1.2f, "Lobby"),
			Item<MenuItemCampaign>(menu, root, "Campaign", "Campaign", -2.4f, "SinglePlayerMaps"),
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
		GameObject teamSelection = Make("TeamSelection", teamRow.gameObject, 0f, 0f, 2f);
		Visible(teamSelection);
		Add<Quad>(teamSelection);
		MenuSelect teamMenu = Add<MenuSelect>(teamSelection, m => m.isSubMenuSelect = true);
		Add<SubMenuListener>(teamSelection, l => l.superMenu = menu);
		options.teamSelector = teamMenu;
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

	// An arena: a floor with a strip of spikes, sticky walls and ceiling, a goal, and three spawn points.
	static void Arena() {
		Add<TemplateLoader>(Make("TemplateLoader"));
		float[][] spawns = { new[] { -4f, 0f }, new[] { 12f, 0f }, new[] { 4f, 4f } };
		for (int i = 0; i < spawns.Length; i++) {
			GameObject spawn = Make("SpawnPoint" + (i + 1), null, spawns[i][0], spawns[i][1]);
			spawn.tag = "SpawnPoint";
		}
		Block("Floor", "Untagged", 8f, -4f, 36f, 2f, false);
		Block("Ceiling", "StickySurface", 8f, 10f, 36f, 2f, false);
		Block("LeftWall", "StickySurface", -11f, 3f, 2f, 16f, false);
		Block("RightWall", "StickySurface", 27f, 3f, 2f, 16f, false);
		Block("Spikes", "Death", 22f, -2.75f, 4f, 0.5f, true);
		Block("Goal", "Score", 8f, 7.5f, 2f, 1f, true);
	}
}
