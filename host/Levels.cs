/*
 * Builds the game's prefabs once and registers two level builders with the engine: the menu level
 * "loader" and "1_Stadium". Register must run before Engine.Start. Engine.Assets calls
 * BuildPrefabs at once and fills the static prefab fields that Stadium later hands to InGameMenu,
 * DemoRecorder and Crowd. Each builder makes its objects by hand with Make and Add, naming
 * children as the scripts look them up and wiring prefabs, materials and clips into public fields.
 * Every body starts with the shared team A materials, and the scripts are given the team B ones to
 * switch to.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's two levels and its prefabs, built from the game's classes with only the objects,
/// names, tags, components and values that the scripts look up or read. Art is a named blank
/// placeholder.
/// </summary>
public static class Levels
{
	/// <summary>
	/// These fields are set only by BuildPrefabs, so Stadium reads null here unless Register has
	/// run first.
	/// </summary>
	static GameObject playerPrefab, footballPrefab, botPrefab, tutorialSpammerPrefab, demoBlobPrefab, photoFlashPrefab;
	static Material blobTeamA = Mat("blob-material.2"), blobTeamB = Mat("blob-material.3");
	static Material trailTeamA = Mat("trail-green"), trailTeamB = Mat("trail-yellow");

	/// <summary>Registers the levels and builds the prefabs; the first level is "loader".</summary>
	public static void Register()
	{
		// Engine.Assets runs BuildPrefabs straight away with asset mode on, so everything it makes
		// stays out of the scene and gets no Awake or Start until cloned.
		Engine.Assets(BuildPrefabs);
		// The order of AddLevel calls fixes each level's index in Engine.levelNames: "loader" is 0
		// and "1_Stadium" is 1.
		Engine.AddLevel("loader", Loader);
		Engine.AddLevel("1_Stadium", Stadium);
	}

	/// <summary>
	/// Every call makes a new material, so the two Mat("shadow") calls give two distinct objects.
	/// </summary>
	static Material Mat(string name) => new Material { name = name };

	static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

	static GameObject Make(string name, Transform parent = null, Vector3 position = default)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	static T Add<T>(GameObject go) where T : Component => (T)go.AddComponent(typeof(T));

	/// <summary>
	/// Every clip is 0.6 s long and named after an eBlobAni value, so BlobAni can cross-fade to it
	/// by name; the bot gets only run, jump and shoot.
	/// </summary>
	static Animation Clips(GameObject go, params string[] names)
	{
		Animation animation = Add<Animation>(go);
		foreach (string name in names)
			animation.AddClip(new AnimationClip { name = name, length = 0.6f }, name);
		return animation;
	}

	/// <summary>The figure parts the scripts find by name: the mesh under "spine" and the shadow plane.</summary>
	static void Body(GameObject go)
	{
		Add<SkinnedMeshRenderer>(Make("spine", go.transform)).material = blobTeamA;
		Add<MeshRenderer>(Make("shadowPlane", go.transform)).material = Mat("shadow");
		// The trail sits on the root object itself, where BlobControl finds it with
		// GetComponentInChildren.
		Add<TrailRenderer>(go).material = trailTeamA;
	}

	/// <summary>
	/// The spike goes after 0.5 s and the photo flash after 0.3 s.
	/// </summary>
	static GameObject Destructing(string name, float timeOut)
	{
		GameObject go = Make(name);
		Add<TimedObjectDestructor>(go).timeOut = timeOut;
		return go;
	}

	static void BuildPrefabs()
	{
		// One name tag prefab is shared by the player, the bot and the demo blob.
		GameObject nameTag = Make("NameTag");
		Add<TextMesh>(nameTag);
		GameObject confetti = Make("Confetti");
		Add<ParticleEmitter>(confetti);
		GameObject spike = Destructing("Spike", 0.5f);
		photoFlashPrefab = Destructing("PhotoFlash", 0.3f);

		playerPrefab = Make("Blob");
		playerPrefab.tag = "Player";
		// The player and bot prefabs are both tagged Player but differ in layer, 8 against 9.
		playerPrefab.layer = 8;
		CharacterController controller = Add<CharacterController>(playerPrefab);
		controller.center = new Vector3(0, 1, 0);
		NetworkView view = Add<NetworkView>(playerPrefab);
		BlobNetCode netCode = Add<BlobNetCode>(playerPrefab);
		// Pointing observed at the script makes the network view sync through BlobNetCode.
		view.observed = netCode;
		netCode.nameDisplayPrefab = nameTag;
		netCode.shadowWithArrowMat = Mat("shadow-arrow");
		netCode.blobTeamBMat = blobTeamB;
		netCode.trailTeamBMat = trailTeamB;
		netCode.confetti = confetti;
		netCode.jumpSounds = new[] { Clip("jump1", 0.4f), Clip("jump2", 0.4f) };
		// The engine's clone copies the enabled flag, so every spawned figure starts without
		// keyboard control until a script enables it.
		Add<BlobControl>(playerPrefab).enabled = false;
		Add<BlobAni>(playerPrefab);
		Clips(playerPrefab, "idle", "run", "jump", "shoot");
		Add<AudioSource>(playerPrefab);
		Body(playerPrefab);

		footballPrefab = Make("Football");
		Add<Rigidbody>(footballPrefab).drag = 0.4f;
		Add<SphereCollider>(footballPrefab).radius = 0.3f;
		view = Add<NetworkView>(footballPrefab);
		FootballBehaviour ball = Add<FootballBehaviour>(footballPrefab);
		view.observed = ball;
		ball.metallImpactAudioClip = Clip("metall", 0.5f);
		ball.blubImpactAudioClip = new[] { Clip("blub1", 0.3f), Clip("blub2", 0.3f) };
		ball.ballHitClips = new[] { Clip("kick1", 0.3f), Clip("kick2", 0.3f) };
		ball.spike = spike;
		Add<TrailRenderer>(footballPrefab).material = Mat("ball-trail");
		Add<AudioSource>(footballPrefab);
		Add<ParticleEmitter>(Make("GrassParticles", footballPrefab.transform));
		Add<MeshRenderer>(Make("ballShadow", footballPrefab.transform)).material = Mat("ball-shadow");

		botPrefab = Make("Bot");
		botPrefab.tag = "Player";
		botPrefab.layer = 9;
		BotAI bot = Add<BotAI>(botPrefab);
		bot.blobTeamBMat = blobTeamB;
		bot.trailTeamBMat = trailTeamB;
		bot.nameDisplayPrefab = nameTag;
		Add<CharacterController>(botPrefab).center = new Vector3(0, 1, 0);
		Clips(botPrefab, "run", "jump", "shoot");
		Body(botPrefab);

		tutorialSpammerPrefab = Make("TutorialSpammer");
		Add<TutorialSpammer>(tutorialSpammerPrefab);

		// The demo blob has no CharacterController and no trail; its spine and shadow plane are
		// built inline instead of with Body.
		demoBlobPrefab = Make("DemoBlob");
		demoBlobPrefab.tag = "Player";
		DemoBlob demoBlob = Add<DemoBlob>(demoBlobPrefab);
		demoBlob.nameDisplayPrefab = nameTag;
		demoBlob.greenMat = blobTeamA;
		demoBlob.yellowMat = blobTeamB;
		Add<SkinnedMeshRenderer>(Make("spine", demoBlobPrefab.transform)).material = blobTeamA;
		Add<MeshRenderer>(Make("shadowPlane", demoBlobPrefab.transform)).material = Mat("shadow");
	}

	/// <summary>The main menu. Its menu object outlives level loads, so a second visit keeps the first one.</summary>
	static void Loader()
	{
		// A GameMenu that survived an earlier level load is found here, and building a second menu
		// is skipped.
		if (UnityEngine.Object.FindObjectOfType(typeof(GameMenu)))
			return;
		GameObject menu = Make("Menu");
		Add<NetworkView>(menu);
		GameMenu gameMenu = Add<GameMenu>(menu);
		// This must match the name given to AddLevel for the stadium, or the menu would load a
		// level that is not registered.
		gameMenu.gameLevelName = "1_Stadium";
		gameMenu.version = Add<GUIText>(Make("version", menu.transform));
	}

	static void Stadium()
	{
		Add<LevelManager>(Make("LevelManager"));
		// (0, 12, -14) is CamFollow's own offset of height 12 and distance 14 from a target at the
		// origin, so the first LateUpdate has nothing to catch up.
		GameObject camera = Make("_MainCamera", null, new Vector3(0, 12, -14));
		Add<CamFollow>(camera);
		Add<AudioListener>(camera);
		Make("_Crosshair");

		GameObject refereeObject = Make("Referee");
		Add<NetworkView>(refereeObject);
		Referee referee = Add<Referee>(refereeObject);
		referee.refereeText = Add<GUIText>(Make("refereeText", refereeObject.transform));
		GameObject refereeBlob = Make("RefereeBlob", refereeObject.transform, new Vector3(0, 0, -20));
		referee.refAI = Add<RefereeBlob>(refereeBlob);
		Add<AudioSource>(refereeBlob).clip = Clip("whistle", 0.8f);
		Add<YLookAtBall>(refereeBlob);
		foreach (bool left in new[] { true, false })
		{
			// Each trigger lies over a whole goal line and reaches beyond it.
			GameObject goal = Make(left ? "GoalLeft" : "GoalRight", refereeObject.transform, new Vector3(left ? -26.5f : 26.5f, 2, 0));
			// With centre x = ±26.5 and width 3, each trigger spans x 25 to 28 on its side and z
			// -22 to 22; BlobControl's aim help targets x = ±25, the trigger's inner face.
			Add<GoalTrigger>(goal).isLeftGoal = left;
			BoxCollider box = Add<BoxCollider>(goal);
			box.isTrigger = true;
			box.size = new Vector3(3, 8, 44);
		}

		GameObject menu = Make("InGameMenu");
		Add<NetworkView>(menu);
		InGameMenu inGameMenu = Add<InGameMenu>(menu);
		// InGameMenu receives the prefabs built in asset mode, and the engine clones them into the
		// scene.
		inGameMenu.playerPrefab = playerPrefab;
		inGameMenu.footballPrefab = footballPrefab;
		inGameMenu.botPrefab = botPrefab;
		inGameMenu.TutorialSpammerPrefab = tutorialSpammerPrefab;
		inGameMenu.f1HelpTextureDE = new Texture { name = "help-de" };
		inGameMenu.f1HelpTextureEN = new Texture { name = "help-en" };

		GameObject chatObject = Make("Chat");
		Add<NetworkView>(chatObject);
		Chat chat = Add<Chat>(chatObject);
		chat.chatfont = new Font { name = "chat-font" };
		Add<AudioSource>(chatObject).clip = Clip("chat", 0.3f);

		DemoRecorder recorder = Add<DemoRecorder>(Make("DemoRecorder"));
		// The goalkeepers stand at x = ±24, just inside the goal triggers.
		recorder.goalk1 = Make("Goalkeeper1", null, new Vector3(-24, 0, 0)).transform;
		recorder.goalk2 = Make("Goalkeeper2", null, new Vector3(24, 0, 0)).transform;
		recorder.blobPrefab = demoBlobPrefab;
		// The recorder writes to the same GUIText that the referee uses.
		recorder.refereeText = referee.refereeText;
		recorder.chatScript = chat;

		GameObject crowdObject = Make("Crowd");
		Crowd crowd = Add<Crowd>(crowdObject);
		crowd.goalClip = Clip("goal", 3);
		crowd.photoFlash = photoFlashPrefab;
		Add<AudioSource>(crowdObject).clip = Clip("crowd", 10);

		GameObject hud = Make("HUD");
		Add<updateHUD>(hud);
		// The back bar frames the fitness bar by 2 pixels on every side: x from 18 to 38 against
		// 20 to 36, and height 204 against 200.
		Add<GUITexture>(Make("fitnessBar", hud.transform)).pixelInset = new Rect(20, 20, 16, 200);
		Add<GUITexture>(Make("fitnessBarBack", hud.transform)).pixelInset = new Rect(18, 18, 20, 204);
	}
}
