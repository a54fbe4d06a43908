// Menu and scene helpers: the main menu's link item, its exit item that the web hides and the hints for pad or
// mouse users; the menu template's logo and its full-screen button in the screen's corner; in the third story level
// the widescreen bars of its start, the story text, a camera that keeps to the player, a crate with its tracking marker
// that crunches the grass, and the debug scripts on the goal and on their own. Art is a blank placeholder.
using System;
using UnityEngine;
using Whale;

static partial class Scenes {
	const string linkUrl = "http://games.example/vote";
	const string backUrl = "http://games.example/back";
	const string helperLevel = "StoryLevel3";

	// The main menu's helpers: off the web the exit item stays (on the web options would link to the link item); a hint
	// each for pad and for mouse users, kept by the devices at start.
	static void MainMenuHelpers(GameObject root, MenuItem options, MenuItem link, MenuItem exit) {
		Add<HideExitIfWeb>(exit.gameObject, h => { h.options = options; h.greenlightButton = link; });
		Add<OnlyControllerUsersSeeThisObject>(Label(Make("ControllerHint", root, 0f, -4.2f), "A: select, B: back").gameObject);
		Add<OnlyMouseUsersSeeThisObject>(Label(Make("MouseHint", root, 0f, -4.2f), "Click: select, Esc: back").gameObject);
	}

	// Over every menu: the outlined logo, shown only on the main and multiplayer menus, and the full-screen button held
	// in the bottom-right corner of the GUI camera's view.
	static void MenuTemplateHelpers(Camera guiCamera) {
		GameObject logo = Make("Logo", null, 0f, 3.6f);
		Label(logo, "Logo");
		Add<HideLogoSometimes>(logo);
		Add<TextOutline>(logo);
		GameObject button = Make("FullscreenButton");
		Label(button, "Full screen");
		Add<BoxCollider>(button, b => { b.size = new Vector3(2f, 0.6f, 1f); b.isTrigger = true; });
		Add<SetScreenPosition>(button, s => { s.camera = guiCamera; s.useRight = true; s.relativeToBottomRight = new Vector3(1.5f, 0.5f, 0f); });
		Add<Fullscreen>(button);
	}

	// The grass's crunch sound in the persistent sound groups.
	static void GrassSound(GameObject masterAudio) {
		GameObject group = Make("GrassCrunch2", masterAudio);
		Add<MasterAudioGroup>(group, g => g.busName = "SFX");
		Add<AudioSource>(group, s => s.clip = Clip("GrassCrunch2", 0.5f));
	}

	// The third story level's helpers.
	static void HelperParts(string level) {
		if (level != helperLevel) return;
		// Black bars over the top and bottom of the first view, sliding away after a second.
		GameObject bars = Make("WidescreenBars", null, 0f, 0f, -5f);
		GameObject top = Make("TopBar", bars, 0f, 7f), bottom = Make("BottomBar", bars, 0f, -7f);
		top.transform.localScale = bottom.transform.localScale = new Vector3(30f, 2f, 1f);
		Visible(top).sharedMaterial.color = Visible(bottom).sharedMaterial.color = Color.black;
		Add<WidescreenBars>(bars, w => { w.top = top; w.bottom = bottom; w.delay = 1f; w.speed = 5f; });

		// The story text above the start, outlined, fading between white and black.
		GameObject story = Make("StoryText", null, 0f, 4f);
		Label(story, "Long ago, the blobs learnt to swing");
		Add<storyTextFade>(story);
		Add<TextOutline>(story);

		Add<SimpleCamera>(Make("SimpleCamera"));

		// Left of the start, a crate falls into the grass on the floor; a marker above it keeps its place over it.
		GameObject crate = Make("Crate", null, -3.5f, 5f);
		Visible(crate);
		Add<BoxCollider>(crate, b => b.size = new Vector3(1f, 1f, 1f));
		Rigidbody body = Add<Rigidbody>(crate, r => { r.mass = 2f; r.freezeRotation = true; r.constraints = RigidbodyConstraints.FreezePositionZ; });
		Add<SetGrassVolumeSound>(crate);
		Add<TrackRigidbody>(Visible(Make("CrateMarker", null, -3.5f, 6.5f)).gameObject, t => t.rigidbody = body);
		GameObject grass = Make("Grass", null, -3.5f, -1.5f);
		Add<BoxCollider>(grass, b => { b.size = new Vector3(3f, 1f, 2f); b.isTrigger = true; });

		Add<TestGoalsTriggers>(GameObject.Find("Goal"));
		Add<TestTransformSpeed>(Make("TransformSpeedTest"));
	}

	// At `show`: the screen's size and mode beside the full-screen button, the grass crunch's volume in its level.
	public static void ShowHelpers() {
		if (UnityEngine.Object.FindObjectOfType<Fullscreen>())
			Console.WriteLine("Screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : " windowed"));
		GameObject grass = UnityEngine.Object.FindObjectOfType<SetGrassVolumeSound>() ? GameObject.Find("GrassCrunch2") : null;
		if (grass) Console.WriteLine("Sound GrassCrunch2: volume " + grass.GetComponent<MasterAudioGroup>().groupMasterVolume.ToString("0.00"));
	}
}
