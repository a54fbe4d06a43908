// Single-player levels that each hold level mechanics of their own (sticky circles and node clusters, disappearing
// mushrooms, moving platforms, flow coins, particle checkpoints, wall rocks, fade overlays, camera triggers and the
// trigger helpers), each a small room around the spawn; and the audio plug-in's demo shooter. Art is a blank placeholder.
using System.Collections.Generic;
using UnityEngine;

static partial class Scenes {
	static void RegisterMechanicRooms() {
		// The wall rocks and the particle checkpoint take the Player from the collider that enters them: their layers meet
		// the players' bodies only, not the sub-blobs (nor the hooks' aiming cast, which looks at the Default layer).
		TouchesOnly("WallRock", "Player");
		TouchesOnly("ParticleCheckpoint", "Player");
		Engine.RegisterScene("StickyCircles", StickyCircles);
		Engine.RegisterScene("Mushrooms", Mushrooms);
		Engine.RegisterScene("Platforms", Platforms);
		Engine.RegisterScene("Checkpoints", Checkpoints);
		Engine.RegisterScene("WallRocks", WallRocks);
		Engine.RegisterScene("Triggers", Triggers);
		Engine.RegisterScene("CameraZones", CameraZones);
		Engine.RegisterScene("AudioDemo", AudioDemo);
	}

	// A room of its own: the Template, the level's times, the spawn at the origin, a floor, walls and a sticky ceiling.
	static void Room() {
		LevelStart(5f, 10f, 20f, "StoryLevel1");
		Make("SpawnPointSingleplayer");
		Make("SpawnPoint1").tag = "SpawnPoint";
		Block("Floor", "Untagged", 9f, -3f, 36f, 2f, false);
		Block("Ceiling", "StickySurface", 9f, 8f, 36f, 2f, false);
		Block("LeftWall", "Untagged", -8f, 2.5f, 2f, 9f, false);
		Block("RightWall", "StickySurface", 26f, 2.5f, 2f, 9f, false);
	}

	static MeshRenderer Faded(GameObject go, float fade) {
		MeshRenderer r = Visible(go);
		r.sharedMaterial.SetFloat("fade", fade);
		return r;
	}

	static SpriteRenderer Eye(GameObject parent, string name, float x, Sprite sprite) {
		return Add<SpriteRenderer>(Make(name, parent, x, 0.2f, -0.1f), s => s.sprite = sprite);
	}

	// Four hair quads around a circle, named as StickyCircle, StickyCirclePassthrough and Disappear look them up.
	static void Hair(GameObject circle, string name, float size) {
		for (int i = 1; i <= 4; i++) {
			GameObject hair = Make(name + (i == 1 ? "" : i.ToString()), circle, 0f, 0f, 0.5f);
			Faded(hair, 0.2f * i);
			Add<CircleHairQuad>(hair, q => { q.width = size; q.height = size; });
		}
	}

	// A solid sticky circle whose hair is set to the given length.
	static GameObject StickyCircleObject(string name, float x, float y, float hairLength) {
		GameObject go = Make(name, null, x, y);
		go.tag = "StickySurface";
		Visible(go);
		Add<SphereCollider>(go, c => c.radius = 1f);
		Hair(go, "CircleHair", 3f);
		Add<StickyCircle>(go, s => s.hairLength = hairLength);
		return go;
	}

	static readonly Sprite sleepingEye = Eyes("Sleeping Eye"), awakeEye = Eyes("Awake Eye"), touchedEyes = Eyes("Touched Eyes");

	// A node that players and hooks pass through; held at its place by a spring, it wakes and blinks when touched.
	static StickyCirclePassthrough Node(string name, float x, float y) {
		GameObject go = Make(name, null, x, y);
		go.tag = "StickySurface";
		Visible(go);
		Add<SphereCollider>(go, c => { c.radius = 0.6f; c.isTrigger = true; });
		Add<Rigidbody>(go, r => { r.useGravity = false; r.drag = 2f; r.freezeRotation = true; r.constraints = RigidbodyConstraints.FreezePositionZ; });
		Add<SpringJoint>(go, j => { j.connectedAnchor = new Vector3(x, y, 0f); j.spring = 20f; j.damper = 1f; });
		Hair(go, "PassthroughCircleHair", 5.2f);
		GameObject quad = Make("Quad", go);
		Visible(quad);
		Add<Quad>(quad);
		quad.SetActive(false);
		Visible(Make("TextureCircle", go));
		GameObject sleep = Make("SleepParticles", go, 0f, 1f);
		ParticleSystem particles = Add<ParticleSystem>(sleep, ps => ps.playOnAwake = true);
		return Add<StickyCirclePassthrough>(go, p => {
			p.leftEyeRenderer = Eye(go, "Left Eye", -0.2f, sleepingEye);
			p.rightEyeRenderer = Eye(go, "Right Eye", 0.2f, sleepingEye);
			p.sleepingEye = sleepingEye; p.awakeEye = awakeEye; p.beingTouchedEyes = touchedEyes;
			p.sleepParticles = particles;
			p.hairLength = 0.5f;
		});
	}

	// Sticky circles above the spawn (hair at three quarters and at no length) and a cluster of three sleeping nodes to the right.
	static void StickyCircles() {
		Room();
		StickyCircleObject("StickyCircle", -3f, 4f, 0.75f);
		StickyCircleObject("BaldStickyCircle", 3f, 5f, 0f);
		StickyCirclePassthrough[] nodes = { Node("Node1", 6f, 2f), Node("Node2", 8f, 3.5f), Node("Node3", 10f, 2f) };
		Add<NodeCluster>(Make("NodeCluster"), c => c.nodes = nodes);
	}

	// A mushroom that fades while hooked and vanishes: a sticky circle with its face and hair, held still by its body.
	static GameObject Mushroom(string name, float x, float y) {
		GameObject go = Make(name, null, x, y);
		go.tag = "StickySurface";
		Visible(go).sharedMaterial.name = "StickyColor";
		Add<SphereCollider>(go, c => c.radius = 0.5f);
		Add<Rigidbody>(go, r => { r.useGravity = false; r.mass = 1000f; r.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ; });
		Add<NetworkView>(go);
		Visible(Make("TextureCircle", go, 0f, 0f, -0.1f));
		Visible(Make("Left Eye", go, -0.15f, 0.1f, -0.2f));
		Visible(Make("Right Eye", go, 0.15f, 0.1f, -0.2f));
		Hair(go, "CircleHair", 2f);
		Add<Disappear>(go, d => d.disappearForSeconds = 2f);
		return go;
	}

	// One mushroom low to the left, near the wall where the player comes to rest; one high up to the right.
	static void Mushrooms() {
		Room();
		Mushroom("DisappearStickyCircle", -4.5f, 0f).transform.parent = Make("LowMushroom").transform;
		Mushroom("DisappearStickyCircle", 4f, 4f).transform.parent = Make("HighMushroom").transform;
	}

	// A platform that carries hooks back and forth under the ceiling: its sticky underside is a child that catches them.
	static void Platforms() {
		Room();
		GameObject point1 = Make("Point1", null, -3f, 4f), point2 = Make("Point2", null, 14f, 4f);
		GameObject platform = Make("MovingPlatform", null, -2f, 4f);
		Visible(platform);
		Add<MovingObject>(platform, m => { m.point1 = point1; m.point2 = point2; m.speed = 2f; m.moveTowardsPoint = 2; });
		GameObject underside = Make("StickyUnderside", platform);
		underside.tag = "StickySurface";
		Visible(underside);
		Add<BoxCollider>(underside, b => b.size = new Vector3(3f, 0.6f, 2f));
		Add<MovingObject>(underside, m => m.isChildObject = true);
	}

	static ParticleSystem Particles(string name, GameObject parent, bool playOnAwake, bool loop) {
		return Add<ParticleSystem>(Make(name, parent), p => { p.playOnAwake = playOnAwake; p.loop = loop; p.duration = 1f; p.startLifetime = 1f; });
	}

	static void Coin(GameObject coins, string name, float x, float y) {
		GameObject coin = Make(name, coins, x, y);
		coin.tag = "FlowCoin";
		Visible(coin);
		Add<SphereCollider>(coin, c => { c.radius = 0.5f; c.isTrigger = true; });
		Add<FlowCoin>(coin);
	}

	// Flow coins on the way up to the ceiling, a particle checkpoint that the way crosses, and spikes below the ceiling.
	static void Checkpoints() {
		Room();
		GameObject coins = Make("FlowCoins");
		Coin(coins, "FlowCoin1", 2f, 0.55f);
		Coin(coins, "FlowCoin2", 3.5f, 2.05f);
		Coin(coins, "FlowCoin3", 4.9f, 2f);
		GameObject checkpoint = Block("ParticleCheckpoint", "Checkpoint", 4f, 2f, 1f, 8f, true);
		checkpoint.layer = Layer("ParticleCheckpoint");
		checkpoint.renderer.sharedMaterial.color = new Color(1f, 0.5f, 0f);
		Add<Checkpoint>(checkpoint, c => c.spawnPosition = Make("CheckpointSpawn", checkpoint, 0f, -2f));
		GameObject before = Make("BeforeTexture", checkpoint), after = Make("AfterTexture", checkpoint);
		Visible(before);
		Visible(after);
		Add<ParticleCheckpoint>(checkpoint, c => {
			c.burstParticles = Particles("BurstParticles", checkpoint, false, false);
			c.defaultParticles = Particles("DefaultParticles", checkpoint, true, true);
			c.afterContactDefaultParticles = Particles("AfterContactParticles", checkpoint, false, true);
			c.swirlySystem = new ParticleSystem[0];
			c.beforeTexture = before;
			c.afterTexture = after;
		});
		Block("Spikes", "Death", 16f, -1.75f, 6f, 0.5f, true);
	}

	// Three rocks in the wall, on the player's way up to the ceiling; when all three are lit the final burst goes off.
	static void WallRocks() {
		Room();
		List<SpriteRenderer> rocks = new List<SpriteRenderer>();
		Vector2[] places = { new Vector2(2f, -0.3f), new Vector2(3.5f, 1f), new Vector2(5f, 2.1f) };
		for (int i = 0; i < places.Length; i++) {
			GameObject rock = Make("WallRock" + (i + 1), null, places[i].x, places[i].y);
			rock.layer = Layer("WallRock");
			rocks.Add(Add<SpriteRenderer>(rock, r => r.sprite = Eyes("Rock Glow")));
			Add<BoxCollider>(rock, b => { b.size = new Vector3(0.8f, 0.8f, 2f); b.isTrigger = true; });
			Add<LightUpWallRock>(rock);
		}
		GameObject burst = Make("FinalBurst", null, 6f, 6f);
		Add<FinalBurstWhenAllRocksLightUp>(burst, f => {
			f.rockSprites = rocks.ToArray();
			f.finalBurstParticles0 = Particles("FinalBurstParticles0", burst, false, false);
			f.finalBurstParticles1 = Particles("FinalBurstParticles1", burst, false, false);
		});
	}

	// A trigger zone (tag Trigger: hooks fly through it) carrying the given helper.
	static T Zone<T>(string name, float x, float y, float width, float height, GameObject parent = null) where T : Component {
		GameObject go = Make(name, parent, x, y);
		go.tag = "Trigger";
		Add<BoxCollider>(go, b => { b.size = new Vector3(width, height, 2f); b.isTrigger = true; });
		return Add<T>(go);
	}

	static Rigidbody Piece(string name, float x, float y, bool kinematic) {
		GameObject go = Make(name, null, x, y);
		Visible(go);
		Add<BoxCollider>(go, b => b.size = new Vector3(0.8f, 0.8f, 1f));
		return Add<Rigidbody>(go, r => { r.isKinematic = kinematic; r.freezeRotation = true; r.constraints = RigidbodyConstraints.FreezePositionZ; });
	}

	// Along the floor to the sticky right wall: the zone around the spawn that goes when left, a zone that drops two
	// crates, one that takes away a hanging block, one that lets two ground pieces fall and clears a black cover, a one-way
	// gate that closes behind, a zone that does nothing, and the goal by the wall; three links drop one after another
	// from the start. The one-way zone and the goal stand above the hook's line, in reach of the player's body only.
	static void Triggers() {
		Room();
		GameObject level = Make("Level");
		Zone<DisableWhenLeave>("StartZone", 0f, 0f, 3f, 4f, level);
		Rigidbody[] crates = { Piece("Crate1", 3f, 5f, true), Piece("Crate2", 4f, 5f, true) };
		Zone<ToggleRigidbodyKinematic>("DropZone", 3f, -1f, 1f, 2f).rigidbodies = crates;
		GameObject block = Make("HangingBlock", level, 7f, 5f);
		Visible(block);
		Add<BoxCollider>(block, b => b.size = new Vector3(2f, 1f, 1f));
		Zone<DisappearWhenTriggerHit>("BlockTrigger", 0f, -6f, 1f, 2f, block);
		GameObject cover = Make("Cover", null, 12f, 2f, -1f);
		Visible(cover);
		FadeOverlay fade = Zone<FadeOverlay>("FadeZone", 10f, -1f, 1f, 2f);
		fade.groundPieces = new[] { Piece("GroundPiece1", 13f, 3f, true), Piece("GroundPiece2", 14f, 3f, true) };
		fade.cover = cover.GetComponent<MeshFilter>();
		GameObject gate = Block("OneWayGate", "Untagged", 14f, 2.5f, 0.5f, 9f, false);
		gate.collider.enabled = false;
		Zone<StopBouncingBack>("OneWayZone", 16f, 0f, 1f, 2f).theCollider = gate.collider;
		GameObject nothing = Zone<ActivateChildrenTrigger>("ActivateChildrenZone", 19f, -1f, 1f, 2f).gameObject;
		Make("Child", nothing).SetActive(false);
		GameObject goal = Block("Goal", "Score", 24f, 1f, 1.8f, 3.8f, true);
		Add<Spin>(Make("GoalSprite", goal), g => g.speed = 2f);
		Add<Score>(goal, g => g.speedCurve = Curve(0f, 1f, 1f, 0f));
		Rigidbody[] links = new Rigidbody[3];
		for (int i = 0; i < 3; i++) {
			links[i] = Piece("Link" + (i + 1), 20f + i, 5f, false);
			Vector3 anchor = new Vector3(20f + i, 6f, 0f);
			Add<SpringJoint>(links[i].gameObject, j => { j.connectedAnchor = anchor; j.spring = 30f; j.damper = 1f; });
		}
		Add<DelaySprings>(Make("DelaySprings"), d => { d.objects = links; d.delay = 0.5f; });
		GhostThroughZone();
	}

	// A ghost player, queued by a playback trigger at the spawn, drifts right high above the floor through a zone that
	// turns its colliders off for a while.
	static void GhostThroughZone() {
		GameObject ghost = (GameObject)Object.Instantiate(Resources.Load("Player"));
		ghost.name = "GhostPlayer";
		ghost.transform.position = new Vector3(-4f, 3f, 0f);
		ghost.GetComponent<Player>().isGhostPlayer = true;
		Zone<TurnOffGhostCollidersTrigger>("GhostZone", 0f, 3f, 1f, 2f);
		// A frame: time, x, y, rotation z and w, then the handles' and gun arms' local positions.
		string handles = ",0,1,0,0.5,0,-0.5,0,0,0,0";
		NPCTrigger start = Zone<NPCTrigger>("GhostStart", 0f, 0f, 2f, 2f);
		start.ghostPlayer = ghost.GetComponent<Player>();
		start.player = new TextAsset { name = "GhostRun", text = "0.5,0.5,0.5\n0,-4,3" + handles + "\n2,4,3" + handles + "\n" };
		start.hooks = new TextAsset { name = "GhostHooks", text = "" };
	}

	// The level whose zone above the spawn fires "Next Track" (EventSounds) at the music's NextTrackEvent.
	const string nextTrackLevel = "CameraZones";

	// By the sticky right wall, a zone that lifts the camera's view by 3 and keeps its centre left of x 17.8; above the
	// spawn, the Next Track zone, which the player passes on the way up to the ceiling and falling back.
	static void CameraZones() {
		Room();
		Zone<EventSounds>("NextTrackZone", 0f, 2.5f, 3f, 1f).customEventName = "Next Track";
		CameraTrigger zone = Zone<CameraTrigger>("CameraZone", 22f, 2.5f, 8f, 9f);
		zone.influenceDirection = new Vector3(0f, 3f, 0f);
		zone.left = -10f; zone.right = 32f; zone.top = 12f; zone.bottom = -8f;
		zone.lerpSpeed = zone.limitsLerpSpeed = 0.02f;
	}

	// The audio plug-in's demo shooter: enemies fall from a spawner, a volley of lasers rises from below and the
	// player ship, off at first, is brought in by its spawner.
	static void AudioDemo() {
		CameraObject("Main Camera", "MainCamera");
		GameObject explosion = Engine.Template(() => {
			GameObject e = Make("Explosion");
			Add<ParticleSystem>(e, p => { p.playOnAwake = true; p.loop = false; p.duration = 0.5f; p.startLifetime = 0.5f; });
			Add<MA_DestroyFinishedParticle>(e);
			return e;
		});
		GameObject enemy = Engine.Template(() => {
			GameObject e = Make("Enemy");
			Visible(e);
			Add<SphereCollider>(e, c => c.radius = 0.4f);
			Add<Rigidbody>(e, r => { r.useGravity = false; r.freezeRotation = true; });
			Add<MA_EnemyOne>(e, m => m.ExplosionParticlePrefab = explosion);
			return e;
		});
		Add<MA_EnemySpawner>(Make("EnemySpawner", null, 0f, 6f), s => { s.Enemy = enemy; s.spawnerEnabled = true; });
		for (int i = 0; i < 3; i++) {
			GameObject laser = Make("Laser", null, 0f, -6f - 10f * i);
			Visible(laser);
			Add<BoxCollider>(laser, b => b.size = new Vector3(30f, 0.3f, 1f));
			Add<MA_Laser>(laser);
		}
		GameObject ship = Make("PlayerShip", Make("Ships"), 0f, -4f);
		Visible(ship);
		Add<BoxCollider>(ship, b => b.size = new Vector3(1f, 0.5f, 1f));
		ship.SetActive(false);
		Add<MA_PlayerSpawnerControl>(Make("PlayerSpawner"), p => p.Player = ship);
	}
}
