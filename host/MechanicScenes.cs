// Level mechanics in the levels that reach them: rocks, a neutral platform, a rock spawner, the dog mouth
// and earthquakes in StoryLevel2; black-hole gravity and the asteroid belt in StoryLevel4; the boss level (the
// Hydra's snakes, the boss's laugh, a boss rock). Art is a blank placeholder.
using System;
using System.Collections.Generic;
using UnityEngine;

static partial class Scenes {
	static void RegisterMechanics() {
		// A rock's kill zone is for blobs: hooks catch the rock's body, not the zone around it.
		TouchesOnlyBlobs("Projectile");
		Engine.RegisterResource("Rock", () => RockObject("Rock", 0f, 0f));
	}

	// What a story level holds beyond its corridor.
	static void LevelMechanics(string level) {
		if (level == "StoryLevel2") RockLevel();
		else if (level == "StoryLevel4") BlackHoleLevel();
	}

	// A rock floats until a hook or gravity takes it; its Projectile zone kills the blobs that it touches; in a networked
	// game its state follows the server's through its network view.
	static GameObject RockObject(string name, float x, float y) {
		GameObject go = Make(name, null, x, y);
		go.tag = "Rock";
		Visible(go);
		Add<Rigidbody>(go, r => { r.mass = 5f; r.useGravity = false; r.freezeRotation = true; r.constraints = RigidbodyConstraints.FreezePositionZ; });
		SphereCollider body = Add<SphereCollider>(go, c => c.radius = 0.5f);
		Add<NetworkView>(go).observed = Add<NetworkRigidbody>(go);
		GameObject zone = Make("Projectile", go);
		zone.tag = "Projectile";
		zone.layer = Layer("Projectile");
		Add<SphereCollider>(zone, c => { c.radius = 0.8f; c.isTrigger = true; });
		List<GameObject> markers = new List<GameObject>();
		for (int i = 0; i < 4; i++) {
			GameObject marker = Make("ColoredBall" + i, go, 0.2f * (i % 2 * 2 - 1), 0.2f * (i / 2 * 2 - 1), -0.5f);
			Visible(marker);
			markers.Add(marker);
		}
		Add<Rock>(go, r => { r.theCollider = body; r.coloredBalls = markers; });
		return go;
	}

	// A rock above the start from its spawner, which makes last-touch rules and brings a rock back when it is gone; a
	// neutral platform under the start breaks rocks.
	static void RockLevel() {
		GameObject spawner = Make("RockSpawner", null, -3f, 2.5f);
		Add<NetworkView>(spawner);
		Add<RockSpawner>(spawner, s => { s.spawnTime = 3f; s.isBasketballMatch = true; });
		Add<NeutralPlatform>(Block("NeutralPlatform", "NeautralPlatform", -1f, -1.95f, 6f, 0.3f, false));
		DogMouth(12f);
		Add<Earthquake>(Make("Earthquake"), e => e.delay = 3f);
		Add<TriggerEarthQuake>(Block("EarthquakeZone", "Trigger", 22f, 1.5f, 2f, 7f, true));
	}

	// The jaw turns to face the first player and snaps on its hinge.
	static void DogMouth(float x) {
		GameObject mouth = Make("DogMouth", null, x, -1.5f);
		Visible(mouth);
		GameObject jaw = Make("DogMouthBottom", mouth);
		Visible(jaw);
		Add<Rigidbody>(jaw, r => { r.isKinematic = true; r.useGravity = false; });
		Add<BoxCollider>(jaw, b => b.size = new Vector3(1.5f, 0.4f, 1f));
		Add<HingeJoint>(jaw, h => {
			h.axis = Vector3.forward;
			h.spring = new JointSpring { spring = 200f, damper = 5f, targetPosition = 40f };
			h.motor = new JointMotor { force = 500f, targetVelocity = 0f };
			h.useMotor = true;
		});
		Add<DogMouthBottom>(jaw);
	}

	static GameObject AsteroidPrefab(string name, float size) {
		return Engine.Template(() => {
			GameObject go = Make(name);
			Visible(go);
			Add<Rigidbody>(go, r => { r.mass = 2f; r.useGravity = false; r.constraints = RigidbodyConstraints.FreezePositionZ; });
			Add<SphereCollider>(go, c => c.radius = size);
			Add<Asteroid>(go);
			return go;
		});
	}

	// A black hole beyond the goal: gravity turns toward it, with a fixed pull on the body and on each sub-blob that the
	// hooks cannot beat, only steer across. So the pull carries the blob along the corridor, past the checkpoint and over
	// the spikes, and holds it against a wall short of the goal; a hook to the sticky ceiling above lifts it over the
	// wall, and the pull takes it on through the goal. Asteroids circle the hole; loose debris falls into it, and so does
	// the rock once a hook has taken it: it floats low past the wall, out of the blob's way and with a clear fall (one
	// resting against the wall would kill each blob that the pull brings there).
	static void BlackHoleLevel() {
		GameObject hole = Make("BlackHole", null, 40f, 1.5f);
		Visible(hole);
		Add<SphereCollider>(hole, c => c.radius = 1f);
		Add<AsteroidBelt>(Make("AsteroidBelt", null, 40f, 1.5f), b => {
			b.asteroidPrefab1 = AsteroidPrefab("Asteroid1", 0.3f);
			b.asteroidPrefab2 = AsteroidPrefab("Asteroid2", 0.4f);
			b.asteroidPrefab3 = AsteroidPrefab("Asteroid3", 0.5f);
			b.numAsteroids = 4; b.radius = 3; b.thickness = 2;
			b.velocityMagnitude = 2f; b.velocityVariation = 0.5f;
		});
		// From the floor up to 2 below the ceiling: the blob rests against it, level with the hole, until hooked up.
		Block("HoleWall", "Untagged", 22f, 0.5f, 1f, 5f, false);
		RockObject("Rock", 26f, -1f);
		GameObject debris = Make("Debris", null, 24f, 3f);
		Visible(debris);
		Add<Rigidbody>(debris, r => { r.useGravity = false; r.constraints = RigidbodyConstraints.FreezePositionZ; });
		Add<SphereCollider>(debris, c => c.radius = 0.3f);
		Add<PutOnBlackHoleGravity>(debris);
	}

	// The boss level: the corridor, the boss (a Hydra whose snakes guard the middle, laughing when they kill), a
	// zone that wakes the snakes, a boss rock that falls when touched and an earthquake.
	static void BossLevel() {
		LevelStart(10f, 15f, 25f, "BossLevel");
		Make("SpawnPointSingleplayer", null, 0f, 0f);
		// The boss level respawns at a spawn point and looks at the point's parent for a checkpoint.
		GameObject spawn = Make("SpawnPoint1", Make("SpawnPoints"), 0f, 0f);
		spawn.tag = "SpawnPoint";
		Block("Floor", "Untagged", 25f, -3f, 70f, 2f, false);
		Block("Ceiling", "StickySurface", 25f, 6f, 70f, 2f, false);
		Block("LeftWall", "Untagged", -6f, 1.5f, 2f, 11f, false);
		Block("Goal", "Score", 30f, 1.5f, 1f, 7f, true);

		GameObject boss = Make("Boss", null, 20f, 1.5f);
		Visible(boss);
		Add<AudioSource>(boss, s => s.clip = Clip("Boss Laugh", 2f));
		Add<BossScript>(boss);
		Snake upper = SnakeObject(boss, "Snake1", 1f, true), lower = SnakeObject(boss, "Snake2", -2f, false);
		Add<Hydra>(boss, h => { h.restDuration = 2f; h.aboutToAttackDuration = 1f; h.attackDuration = 2f; });
		Add<DeactivateSnake>(Block("SnakeZone", "Trigger", 16f, 1.5f, 10f, 7f, true), d => d.snakes = new[] { upper, lower });

		GameObject rock = Make("BossRock", null, -2.3f, 3f);
		Visible(rock);
		Add<Rigidbody>(rock, r => { r.isKinematic = true; r.mass = 3f; r.constraints = RigidbodyConstraints.FreezePositionZ; });
		Add<SphereCollider>(rock, c => c.radius = 0.5f);
		Add<BossRock>(rock);

		Add<Earthquake>(Make("Earthquake"), e => e.delay = 4f);
	}

	// A snake: a chain of jointed segments from the boss to its head, whose death thing kills.
	static Snake SnakeObject(GameObject boss, string name, float y, bool wiggle) {
		GameObject snake = Make(name, boss, -2f, y);
		Rigidbody next = null;
		GameObject head = null;
		for (int i = 0; i < 3; i++) {
			GameObject part = Make(i == 2 ? "Head" : "Segment" + (i + 1), snake, -1.2f * i, 0f);
			Visible(part);
			Rigidbody rb = Add<Rigidbody>(part, r => { r.isKinematic = true; r.useGravity = false; });
			Rigidbody connected = next;
			Add<ConfigurableJoint>(part, j => { j.connectedBody = connected; j.axis = Vector3.forward; });
			Add<SnakeSegment>(part, s => s.isHead = i == 2);
			next = rb;
			head = part;
		}
		GameObject death = Make("DeathThing", head);
		death.tag = "Death";
		Add<SphereCollider>(death, c => { c.radius = 0.6f; c.isTrigger = true; });
		Add<SnakeDeathThing>(death);
		return Add<Snake>(snake, s => {
			s.head = head; s.deathThing = death;
			s.targetRotation0 = 10f; s.targetRotation1 = 45f; s.targetRotation2 = -30f;
			s.rotationDropOff0 = s.rotationDropOff1 = s.rotationDropOff2 = 0.5f;
			s.rotationLimit = 40f; s.limitDropOff = 0.5f; s.spring = 10f;
			s.motorForce0 = 100f; s.motorForce1 = 300f; s.motorForce2 = 1000f;
			s.wiggleWhileResting = wiggle;
		});
	}
}

static partial class Scenes {
	static string At(Transform t) { return InputScript.XY(t.position); }

	// At `show`: the state of the mechanics in the level, each line only where such objects are.
	public static void ShowMechanics() {
		foreach (Player p in UnityEngine.Object.FindObjectsOfType<Player>())
			if (p.kills + p.deaths > 0) Console.WriteLine("Record " + p.playerName + " " + (p.localPlayerNumber + 1) + ": kills " + p.kills + ", deaths " + p.deaths + ", suicides " + p.suicides);
		foreach (Rock r in UnityEngine.Object.FindObjectsOfType<Rock>())
			Console.WriteLine("Rock " + r.name + ": " + At(r.transform) + (r.whosPullingMe.Count > 0 ? ", pulled" : "") +
				(r.lastPlayerToTouchRock ? ", last touch " + (r.lastPlayerToTouchRock.localPlayerNumber + 1) : ""));
		foreach (BossRock r in UnityEngine.Object.FindObjectsOfType<BossRock>())
			Console.WriteLine("BossRock " + r.name + ": " + At(r.transform) + (r.rigidbody.isKinematic ? ", held" : ", loose"));
		foreach (Hydra h in UnityEngine.Object.FindObjectsOfType<Hydra>())
			foreach (Snake s in h.GetComponentsInChildren<Snake>(true)) {
				Console.WriteLine("Snake " + s.name + ": " + s.state + ", drive " + s.head.GetComponent<ConfigurableJoint>().angularYZDrive.positionSpring + (s.gameObject.activeInHierarchy ? "" : ", off"));
				Console.WriteLine("Wiggle " + s.name + ": " + (s.head.GetComponent<ConfigurableJoint>().targetRotation.z >= 0f ? "+" : "-"));
			}
		if (BossScript.boss && BossScript.boss.audio.isPlaying) Console.WriteLine("Boss: laughing");
		foreach (DogMouthBottom d in UnityEngine.Object.FindObjectsOfType<DogMouthBottom>())
			Console.WriteLine("DogMouth " + d.name + ": turned " + Math.Round(d.transform.parent.eulerAngles.y) + (d.hingeJoint.useMotor ? ", motor " + d.hingeJoint.motor.targetVelocity : "") + (d.hingeJoint.useSpring ? ", spring" : ""));
		foreach (PutOnBlackHoleGravity g in UnityEngine.Object.FindObjectsOfType<PutOnBlackHoleGravity>())
			Console.WriteLine("Falling " + g.name + ": " + At(g.transform));
		foreach (Asteroid a in UnityEngine.Object.FindObjectsOfType<Asteroid>())
			Console.WriteLine("Asteroid " + a.name + ": " + At(a.transform) + ", radius " + a.radius.ToString("0.00"));
		foreach (MasterAudioGroup g in UnityEngine.Object.FindObjectsOfType<MasterAudioGroup>())
			if ((g.name == "Earthquake" || g.name == "Killed by boss" || g.name == "Attempting to swing well") && g.audio.isPlaying) Console.WriteLine("Sound " + g.name);
	}
}
