using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Whale;
using Xunit;

// Runs the engine in this process: one test at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

[Collection("Engine")]
public class AudioTests {
	static MasterAudio AudioScene(string scene, params AudioClip[] clips) {
		Engine.RegisterScene(scene, () => {
			GameObject audio = new GameObject("MasterAudio");
			MasterAudio ma = audio.AddComponent<MasterAudio>();
			ma.groupBuses = new List<GroupBus> { new GroupBus { name = "SFX" } };
			ma.musicPlaylists = new List<Playlist> { new Playlist { playlistName = "Level", clips = new List<AudioClip>(clips) } };
			ma.customEvents = new List<CustomEvent> {
				new CustomEvent { eventName = "Next Track" }, new CustomEvent { eventName = "Previous Track" },
				new CustomEvent { eventName = "Fire Hook", soundGroups = new List<string> { "Fire Hook" } }
			};
			GameObject group = new GameObject("Fire Hook");
			group.transform.parent = audio.transform;
			group.AddComponent<MasterAudioGroup>().busName = "SFX";
			group.AddComponent<AudioSource>().clip = AudioClip.Create("shot", 0.5f);
			new GameObject("Music").AddComponent<PlaylistController>().startPlaylistName = "Level";
			new GameObject("GUICamera") { tag = "GUICamera" }.AddComponent<Camera>();
		});
		Engine.Start(scene);
		Engine.Step();
		return MasterAudio.Instance;
	}

	static void RunSeconds(float seconds) {
		for (int i = 0; i < seconds * 60; i++) Engine.Step();
	}

	// The volume items apply their sliders to the music and to the sound groups' buses.
	[Fact]
	public void VolumeItemsApplyTheirSliders() {
		MasterAudio ma = AudioScene("VolumeTest", AudioClip.Create("Song", 60f));
		GameObject row = new GameObject("Volumes");
		MenuItemMusicVolume music = row.AddComponent<MenuItemMusicVolume>();
		MenuItemSoundEffectsVolume effects = row.AddComponent<MenuItemSoundEffectsVolume>();
		music.slider = effects.slider = row.AddComponent<Slider>();
		music.slider.value = 0.3f;
		music.selected();
		effects.selected();
		MasterAudio.FireCustomEvent("Fire Hook");
		Engine.Step();

		AudioSource musicSource = PlaylistController.Instances[0].GetComponent<AudioSource>();
		AudioSource shot = ma.transform.Find("Fire Hook").GetComponent<AudioSource>();
		Assert.Equal(0.3f, musicSource.volume, 3);
		Assert.True(shot.isPlaying);
		Assert.Equal(0.3f, shot.volume, 3);
	}

	// A "Next Track" event reaches NextTrackEvent, which moves on a song at the next change and returns at the one after.
	[Fact]
	public void NextTrackEventMovesOnAndReturns() {
		AudioScene("MusicTest", AudioClip.Create("A", 1f), AudioClip.Create("B", 1f), AudioClip.Create("C", 1f), AudioClip.Create("D", 1f));
		new GameObject("Trigger").AddComponent<NextTrackEvent>();
		Engine.Step();
		PlaylistController music = PlaylistController.Instances[0];
		Assert.Equal("A", music.CurrentPlaylistClip.name);

		MasterAudio.FireCustomEvent("Next Track");
		RunSeconds(1.1f);
		Assert.Equal("C", music.CurrentPlaylistClip.name);

		MasterAudio.FireCustomEvent("Next Track");
		RunSeconds(1f);
		Assert.Equal("A", music.CurrentPlaylistClip.name);
	}

	// Through the host: in CameraZones (2 s songs) the player, pulled up to the ceiling through the zone above the
	// spawn, skips Song 2 at the first change; falling back through it, the next change returns to Song 1.
	[Fact]
	public void NextTrackZoneSkipsASongAndReturns() {
		string prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "isSinglePlayer\ti\t1\ngameType\ti\t3\n");
		string output = HostRun.Run("0.5 axis 1 2 1; 0.6 hold LeftControl; 1.9 show; 2.2 show; 2.3 release LeftControl; 3.9 show; 4.2 show; 4.3 quit",
			1, prefs: prefs, extraArgs: "--scene CameraZones");
		File.Delete(prefs);
		Assert.Equal("1331", string.Concat(Regex.Matches(output, @"Playing CameraZones Song (\d)").Select(m => m.Groups[1].Value)));
	}
}
