// NPC ghosts and the tutorial in the level TutorialAgain (a room of its own, started with --scene from a single-player
// profile): playback triggers that queue recorded runs for a scene ghost, the player taking that ghost's place when its
// first replay ends, and the tutorial's looping ghost. The runs are the text files that GameRecorder wrote in real runs
// of this level (host/Recordings). The GhostMenu, loaded beside the menu template (by the profile's loadMenu), lists the
// recordings on disk. Art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Whale;

static partial class Scenes {
	// The GameRecorder's debug switch in the Template (host option --recorder-debug on).
	public static bool recorderDebug;

	static void RegisterGhosts() {
		Engine.RegisterScene("TutorialAgain", TutorialAgain);
		Engine.RegisterScene("GhostMenu", GhostMenuScene);
	}

	// A run as GameRecorder wrote it: "<name>-player.txt" or "<name>-hooks.txt".
	static TextAsset Recorded(string file) {
		return new TextAsset { name = file, text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Recordings", file + ".txt")) };
	}

	// A player of the level that only replays runs.
	static Player SceneGhost(string name, string playerName, float x, float y) {
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Player"));
		go.name = name;
		go.transform.position = new Vector3(x, y, 0f);
		Player ghost = go.GetComponent<Player>();
		ghost.isGhostPlayer = true;
		ghost.playerName = playerName;
		return ghost;
	}

	// A playback trigger that queues a run for the ghost; hooks fly through it (tag Trigger).
	static NPCTrigger PlaybackTrigger(string name, float x, float y, float width, float height, Player ghost, string run) {
		GameObject go = Make(name, null, x, y);
		go.layer = Layer("PlaybackTrigger");
		go.tag = "Trigger";
		Add<BoxCollider>(go, b => { b.size = new Vector3(width, height, 2f); b.isTrigger = true; });
		return Add<NPCTrigger>(go, t => { t.ghostPlayer = ghost; t.player = Recorded(run + "-player"); t.hooks = Recorded(run + "-hooks"); });
	}

	// The spawn stands in the first trigger; the second spans the room on the way up right. A level object (so that the
	// ghost's replay, which turns the ghost off and on, does not end its wait) puts the player where the NPC ghost ends
	// its first run. The tutorial's ghost waits high on the left, on from the start.
	static void TutorialAgain() {
		Room();
		Player npc = SceneGhost("NPCGhost", "NPC", -5f, -1.5f);
		PlaybackTrigger("NPCTrigger1", 0f, 0f, 3f, 4f, npc, "NPCRun1");
		PlaybackTrigger("NPCTrigger2", 5f, 2.5f, 1f, 9f, npc, "NPCRun2");
		Add<ReplaceGhostWithPlayerWhenDonePlaying>(Make("ReplaceGhostWithPlayer"), r => {
			r.ghostPlayer = npc;
			r.singleplayerSpawnPoint = GameObject.Find("SpawnPointSingleplayer");
		});
		Player tutorialGhost = SceneGhost("TutorialGhost", "Tutorial", -6f, 5f);
		Add<Tutorial>(Make("Tutorial"), t => {
			t.tutorialGhost = tutorialGhost;
			t.playerRecording = Recorded("TutorialRun-player");
			t.hookRecording = Recorded("TutorialRun-hooks");
			t.timeToStartPlayingAfter = 1f;
		});
	}

	// A row of the ghost menu: the recording's name, players, map and type.
	static GameObject GhostRow(MenuSelect menu) {
		return Engine.Template(() => {
			GameObject row = Make("GhostRow");
			row.tag = "Lobby Menu Item";
			row.layer = Layer("MenuItem");
			Add<BoxCollider>(row, b => { b.size = new Vector3(12f, 0.8f, 1f); b.center = new Vector3(5f, 0f, 0f); });
			string[] columns = { "Name", "Players", "Map", "Type" };
			for (int i = 0; i < columns.Length; i++) Label(Make(columns[i], row, 3f * i, 0f), "");
			Add<MenuItem>(row, m => m.menu = menu);
			return row;
		});
	}

	// Beside the menu template: the list of recordings under Back and Refresh; Back's value is the menu it goes back to.
	// Its buttons are the first pad's, kept from the splash.
	static void GhostMenuScene() {
		GameObject root;
		MenuSelect menu = Menu("GhostMenu", out root);
		MenuItem back = Item<MenuItem>(menu, root, "Back", "Back", 4f, "MainMenu");
		MenuItem refresh = Item<MenuItem>(menu, root, "Refresh", "Refresh", 4f);
		refresh.transform.localPosition = new Vector3(5f, 4f, 0f);
		Link(menu, back);
		back.right = refresh;
		refresh.left = back;
		Add<GhostMenu>(Make("GameList", root, -6f, 2.5f), g => { g.rowPrefab = GhostRow(menu); g.menu = menu; g.buttons = Calibration.instances[0]; });
	}

	// For `show`: each ghost's queue of runs, named by their triggers ("played" once started), a run repeated in a row once
	// with its count; "gone" for a ghost that has been destroyed.
	public static void ShowGhosts() {
		foreach (NPCController c in UnityEngine.Object.FindObjectsOfType<NPCController>())
			foreach (var queue in c.ghostPlayerRecordingQueue) {
				string[] runs = queue.Value.Select(r => (r.trigger ? r.trigger.name : "no trigger") + (r.playedOnce ? " played" : "")).ToArray();
				List<string> shown = new List<string>();
				for (int i = 0, n = 1; i < runs.Length; i++, n++) {
					if (i + 1 < runs.Length && runs[i + 1] == runs[i]) continue;
					shown.Add(n > 1 ? runs[i] + " x" + n : runs[i]);
					n = 0;
				}
				Console.WriteLine("Queue " + queue.Key.playerName + (queue.Key ? "" : " (gone)") + ": " + string.Join(", ", shown));
			}
	}
}
