// Single player around the levels: the menu player in MenuTemplate, the stars and high-score button of the maps,
// the race maps (the hard maps, where several pads hide the first map), the end-of-level menu in the Template, the
// HighScore screen with its local and global lists (and a pulse from the player's colour), and the ghost that replays
// a picked run. Art is a blank placeholder.
using UnityEngine;
using Whale;

static partial class Scenes {
	static void RegisterSinglePlayer() {
		Engine.RegisterScene("RaceMaps", () => SinglePlayerMaps("RaceMaps", true));
		Engine.RegisterScene("HighScore", HighScore);
		Engine.RegisterResource("GhostPlayer", GhostPlayerPrefab);
		Engine.RegisterResource("DeathMarker", () => { GameObject m = Make("DeathMarker"); Visible(m); return m; });
	}

	// A player that only replays a picked run beside the local player, and goes when the run ends. It carries no
	// ReplaceGhostWithPlayerWhenDonePlaying: that belongs on a level object that hands a scene ghost's end to the player
	// (TutorialAgain), as the replay switches the ghost off and on, which would end its wait with the camera held.
	static GameObject GhostPlayerPrefab() {
		GameObject go = PlayerPrefab();
		go.name = "GhostPlayer";
		go.GetComponent<Player>().isGhostPlayer = true;
		return go;
	}

	// The player that the menu items aim at and shoot from, standing in a cup left of the menus; its splats.
	static void MenuPlayer() {
		Make("SplatPool").AddComponent("SplatPool");
		Make("SpawnPoint1", null, -6.5f, -0.5f);
		Block("MenuPlayerCup", "Untagged", -6.5f, -1.75f, 3f, 0.5f, false);
		Block("MenuPlayerCupLeft", "Untagged", -8.25f, -1.35f, 0.5f, 0.3f, false);
		Block("MenuPlayerCupRight", "Untagged", -4.75f, -1.35f, 0.5f, 0.3f, false);
		GameObject player = (GameObject)Object.Instantiate(Resources.Load("Player"), new Vector3(-6.5f, -0.5f, 0f), Quaternion.identity);
		player.name = "Player";
	}

	// Each map's three stars, lit by its best star count; the button that opens the high scores of the first map.
	static void MapStarsAndHighScores(GameObject root, MenuItemSinglePlayerMap[] maps) {
		for (int i = 0; i < maps.Length; i++) {
			MenuItemSinglePlayerMap map = maps[i];
			GameObject[] stars = new GameObject[3];
			for (int s = 0; s < 3; s++) {
				stars[s] = Make("Map" + (i + 1) + "Star" + (s + 1), map.gameObject, -0.6f + 0.6f * s, -0.8f);
				Label(stars[s], "*");
				stars[s].SetActive(false);
			}
			Add<starsForSinglePlayerMenu>(Make("Stars", map.gameObject), c => { c.linkedMap = map; c.star1 = stars[0]; c.star2 = stars[1]; c.star3 = stars[2]; });
		}
		maps[0].altValue = maps[0].value;
		GameObject button = Make("HighScores", root, -6f, -2f);
		Label(button, "High Scores");
		Add<BoxCollider>(button, b => b.size = new Vector3(3f, 0.8f, 1f));
		Add<GoToHighScores>(button, g => g.menuItem = maps[0]);
	}

	// A high-score row: rank, name and time.
	static GameObject ScoreRow(GameObject row) {
		Label(Make("Rank", row, 0f, 0f), "");
		Label(Make("Name", row, 1.5f, 0f), "");
		Label(Make("Time", row, 6f, 0f), "");
		return row;
	}

	static GameObject LocalScoreRow() { return Engine.Template(() => ScoreRow(Make("HighScoreRow"))); }

	// A global row is an item of the screen's menu: picking it replays its run.
	static GameObject GlobalScoreRow(MenuSelect menu) {
		return Engine.Template(() => {
			GameObject row = ScoreRow(Make("GlobalHighScoreRow"));
			row.layer = LayerMask.NameToLayer("MenuItem");
			Add<BoxCollider>(row, b => { b.size = new Vector3(9f, 0.8f, 1f); b.center = new Vector3(4f, 0f, 0f); });
			Add<MenuItemHighScore>(row, i => i.menu = menu);
			return row;
		});
	}

	// The HighScore screen, over the maps: the selected level's local table, the global list from the server and Back.
	static void HighScore() {
		GameObject root;
		MenuSelect menu = Menu("HighScore", out root);
		MenuItemGoBack back = Item<MenuItemGoBack>(menu, root, "Back", "Back", -4f);
		back.sceneName = "SinglePlayerMaps";
		Link(menu, back);
		GameObject local = Make("LocalHighScores", root, -8f, 4f);
		local.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
		Label(local, "Local High Scores");
		Add<LoadLocalHighScores>(local, l => l.rowPrefab = LocalScoreRow());
		GameObject global = Make("GlobalHighScores", root, 1f, 4f);
		global.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
		Label(global, "Global High Scores");
		GameObject separator = Make("Separator", global, 0f, -22f);
		Label(separator, "...");
		separator.SetActive(false);
		Add<LoadGlobalHighScores>(global, l => { l.rowPrefab = GlobalScoreRow(menu); l.menuSelect = menu; l.separator = separator; });
		PlayerColourPulse(root, 0f, 5f);
	}

	// What the end menu makes when it opens: the high-score panel with the global rows closest to the run, and a child
	// with the local ones.
	static GameObject HighScoresPanel() {
		return Engine.Template(() => {
			GameObject panel = Make("HighScoresPanel", null, 4f, 3f);
			Label(panel, "");
			Add<LoadClosestHighScoresGlobal>(panel, l => l.rowPrefab = LocalScoreRow());
			GameObject local = Make("ClosestLocalHighScores", panel, 0f, -6f);
			Label(local, "Local High Scores");
			Add<LoadClosestHighScoresLocal>(local, l => { l.rowPrefab = LocalScoreRow(); l.numWorsePlayers = 4; l.numBetterPlayers = 4; });
			return panel;
		});
	}

	// The end of a single-player level: title, times, stars and their outlines, and the menu (Continue, Retry,
	// Level select, Main menu, then the two links that the boss level keeps).
	static void EndOfSinglePlayerLevelMenuObject(GameObject listener, GameController controller) {
		GameObject root;
		MenuSelect menu = Menu("EndOfSinglePlayerLevelMenu", out root);
		menu.selectEnabled = false;
		MenuItemContinue next = Item<MenuItemContinue>(menu, root, "MenuItem0", "Continue", 0.5f);
		MenuItemRetry retry = Item<MenuItemRetry>(menu, root, "MenuItem1", "Retry", -0.5f);
		MenuItemLevelSelect levels = Item<MenuItemLevelSelect>(menu, root, "MenuItem2", "Level Select", -1.5f);
		MenuItemMainMenu main = Item<MenuItemMainMenu>(menu, root, "MenuItem3", "Main Menu", -2.5f);
		MenuItemOpenURL kickstarter = Item<MenuItemOpenURL>(menu, root, "KickstarterButton", "Back us", -3.5f, backUrl);
		MenuItemOpenURL greenlight = Item<MenuItemOpenURL>(menu, root, "GreenlightButton", "Vote for us", -3.5f, linkUrl);
		kickstarter.transform.localPosition = new Vector3(-2.5f, -3.5f, 0f);
		greenlight.transform.localPosition = new Vector3(2.5f, -3.5f, 0f);
		Link(menu, next, retry, levels, main, kickstarter);
		kickstarter.right = greenlight; greenlight.left = kickstarter; greenlight.up = main;
		menu.retryItem = retry;

		Label(Make("TimeToBeatStatic", root, -5f, 3f), "Times to beat");
		TextMesh[] times = new TextMesh[3];
		GameObject[] stars = new GameObject[3], outlines = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			times[i] = Label(Make("Time" + (i + 1), root, -6f + 1.5f * i, 2.4f), "");
			outlines[i] = Make("Star" + (i + 1) + "Outline", root, -6f + 1.5f * i, 1.6f);
			Visible(outlines[i]);
			stars[i] = Make("Star" + (i + 1), root, -6f + 1.5f * i, 1.6f, -0.1f);
			Label(stars[i], "*");
			stars[i].SetActive(false);
		}
		root.SetActive(false);

		Add<EndOfSinglePlayerLevelMenu>(listener, e => {
			e.endOfSinglePlayerLevelMenu = e.menuSelect = menu;
			e.endOfSinglePlayerLevelMenuGameObject = root;
			e.gameController = controller;
			e.star1 = stars[0]; e.star2 = stars[1]; e.star3 = stars[2];
			e.star1Outline = outlines[0]; e.star2Outline = outlines[1]; e.star3Outline = outlines[2];
			e.globalHighScores = HighScoresPanel();
			e.time1 = times[0]; e.time2 = times[1]; e.time3 = times[2];
			e.titleText = Label(Make("EndTitle", root, 0f, 4f), "");
			e.levelComplete = Label(Make("LevelComplete", root, 0f, 3.2f), "Level Complete!");
			e.finalTime = Label(Make("FinalTime", root, 0f, 2.4f), "");
			e.starCurve = Curve(0f, 0f, 0.2f, 0.5f, 0.6f, 0f);
			e.timeCurve = Curve(0f, 0f, 0.3f, 1.2f, 0.6f, 1f);
			e.titleCurve = Curve(0f, 0f, 0.3f, 1.2f, 0.6f, 1f);
			e.continueItem = next; e.retryItem = retry; e.levelSelectItem = levels; e.mainMenuItem = main;
			e.kickstarterButton = kickstarter; e.greenlightButton = greenlight;
		});
	}
}
