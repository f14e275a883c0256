/*
 * Builds the Cyber level when EngineHost.LoadLevel calls Build. Build creates the services, the
 * walled board, the ship, the pillar, exit and enemy prefabs, the tuning values and the follow
 * camera, then hands the CyberManager to BuildUI, which fills the manager's screen, label and
 * button fields. Prefabs made here stay out of the scene and are reached only through fields.
 * Objects created under a prefab belong to that prefab. No script is woken while this runs; the
 * loader wakes them once the whole level exists, so the order of field assignments here does not
 * race any Awake.
 */
using UnityEngine;
using static SceneKit;

/// The Cyber game's scene, built from the project's own components with plain values. The
/// services come first, so that input is read before the ship reads it.
public static class CyberScene
{
	public static void Build()
	{
		Object("Input").AddComponent<TouchInput>();
		Object("Save").AddComponent<CyberSave>();
		GameObject audio = Object("Audio");
		AudioChannelBank bank = audio.AddComponent<AudioChannelBank>();
		// Eight channels for the bank that AudioManager is given on the next line.
		bank.m_channelCount = 8;
		audio.AddComponent<AudioManager>().audioBank = bank;
		audio.AddComponent<LoopingAudioRegistry>();
		UISoundPlayer uiSounds = audio.AddComponent<UISoundPlayer>();
		// Each Sound call makes its own AudioSet holding one blank half-second clip, so no two
		// fields share a set.
		uiSounds.confirmSFX = Sound("confirm");
		uiSounds.cancelSFX = Sound("cancel");
		uiSounds.pauseSFX = Sound("pause");
		uiSounds.unpauseSFX = Sound("unpause");

		GameObject managerObject = Object("CyberManager");
		// Made before the world so that every later step can write its fields; BuildUI also needs
		// it for button targets.
		CyberManager manager = managerObject.AddComponent<CyberManager>();

		// The world: floor, walls, board tiles with their spawn points, where the tiles go.
		Object("Floor", tag: "Floor").AddComponent<Collider>();
		Object("WallNorth", z: 22f).AddComponent<Collider>();
		Object("WallSouth", z: -22f).AddComponent<Collider>();
		Object("WallEast", x: 22f).AddComponent<Collider>();
		Object("WallWest", x: -22f).AddComponent<Collider>();
		// Five tiles, each holding four spawn points at ±4 on x and z and one unit up, made as
		// children of their tile.
		manager.boardTiles = new CyberBoardTile[5];
		for (int i = 0; i < manager.boardTiles.Length; i++) {
			GameObject tile = Object("Tile" + (i + 1));
			manager.boardTiles[i] = tile.AddComponent<CyberBoardTile>();
			manager.boardTiles[i].spawnLocations = new[] {
				Object("Spawn", tile, -4f, 1f, -4f), Object("Spawn", tile, 4f, 1f, -4f),
				Object("Spawn", tile, -4f, 1f, 4f), Object("Spawn", tile, 4f, 1f, 4f)
			};
		}
		// Four tile locations at (±10, ±10) and four outside positions 30 units out on each axis;
		// there are five tiles for these four locations.
		manager.tileLocations = new[] {
			Object("TileLocation1", x: -10f, z: -10f), Object("TileLocation2", x: 10f, z: -10f),
			Object("TileLocation3", x: -10f, z: 10f), Object("TileLocation4", x: 10f, z: 10f)
		};
		manager.outsideTiles = new[] {
			Object("OutsideTile1", x: -30f), Object("OutsideTile2", x: 30f),
			Object("OutsideTile3", z: -30f), Object("OutsideTile4", z: 30f)
		};

		// The ship.
		GameObject ship = Object("Ship", y: 1f, z: -6f, tag: "Player");
		CyberPlayer player = ship.AddComponent<CyberPlayer>();
		// The same radius as the enemy's sphere.
		player.collide = Sphere(ship, 0.5f);
		player.speed = 8f;
		player.maxSpeed = 16f;
		player.rotationSpeed = 120f;
		player.maxRotationSpeed = 240f;
		player.increaseSpeedFactor = 1.1f;
		player.turnCooldownTime = 0.3f;
		// Effect prefabs with lifetimes in seconds; they are separate prefabs, not children of the
		// ship.
		player.spawnFX = Effect("SpawnFX", 1.5f);
		player.deathFX = Effect("DeathFX", 1f);
		player.explodeSFX = Sound("explode");
		player.collectSFX = Sound("collect");
		player.turnSFX = Sound("turn");
		player.warpSFX = Sound("warp");
		// ShipArt is a child of the ship, so it moves with it.
		player.playerArt = new[] { Object("ShipArt", ship) };
		manager.player = player;

		// Pillars, the exit, enemies and the round-clear attack.
		manager.collectible = Collectible("Pillar");
		manager.cyberExit = Collectible("Exit");
		// The enemy is a prefab tagged "Monster"; Game.Show counts visible objects with that tag.
		GameObject enemy = Prefab("Enemy", "Monster");
		Sphere(enemy, 0.5f);
		CyberEnemy cyberEnemy = enemy.AddComponent<CyberEnemy>();
		cyberEnemy.lowSpeed = 3f;
		cyberEnemy.highSpeed = 6f;
		cyberEnemy.angleVariation = 20f;
		cyberEnemy.explodeSFX = Sound("enemyExplode");
		cyberEnemy.deathFX = Effect("EnemyDeathFX", 1f);
		// The particle systems are children of the enemy prefab, so when the engine's Instantiate
		// copies an enemy, these fields point at the copy's own particle systems rather than the
		// prefab's.
		cyberEnemy.crazyParticles = Object("CrazyParticles", enemy).AddComponent<ParticleSystem>();
		cyberEnemy.billboardParticle = Object("BillboardParticle", enemy).AddComponent<ParticleSystem>();
		// Both spawners share the one enemy prefab and differ only in x.
		manager.enemySpawners = new[] { Spawner("SpawnerWest", -18f, enemy, manager), Spawner("SpawnerEast", 18f, enemy, manager) };
		// A 0.5 s effect tagged "Attack" whose sphere has radius 30.
		GameObject attack = Effect("RoundClearAttack", 0.5f);
		attack.tag = "Attack";
		Sphere(attack, 30f);
		manager.boardResetAttack = attack;
		manager.boardResetSFX = Sound("boardReset");
		manager.titleSound = Sound("title");

		// Collectibles start at 3 with a ceiling of 8, and enemies start at 4 with a ceiling of
		// 20, in steps of 2.
		manager.numCollectiblesAtStart = 3;
		manager.maxNumCollectibles = 8;
		manager.collectibleTimer = 5f;
		manager.startingNumberEnemies = 4;
		manager.maxNumberEnemies = 20;
		manager.enemyIncreaseAmount = 2;
		manager.doNotSpawnEnemyWithinThisRadius = 8f;
		manager.doNotSpawnCollectibleWithinThisRadius = 4f;
		// Icon colours as RGBA: opaque dark grey for empty, opaque cyan for filled.
		manager.emptyIconColor = new Color32(60, 60, 60, 255);
		manager.filledIconColor = new Color32(0, 255, 255, 255);

		// The camera sits 10 units behind and 5 above the ship's start and is turned to look at
		// it.
		MainCamera(0f, 6f, -16f, ship.transform);
		// Last, so the manager and its scene fields exist before the UI fields are set.
		BuildUI(manager);
	}

	/// <summary>
	/// Builds a prefab tagged "Health" with On, Off and Waiting children. Game.Show names the first
	/// active one of these; for a copy with On active it prints "Pillar(Clone)#1 On".
	/// </summary>
	static GameObject Collectible(string name)
	{
		GameObject prefab = Prefab(name, "Health");
		CyberCollectible collectible = prefab.AddComponent<CyberCollectible>();
		collectible.onObject = Object("On", prefab);
		collectible.offObject = Object("Off", prefab);
		collectible.waitingObject = Object("Waiting", prefab);
		collectible.sphereCollider = Sphere(prefab, 1f);
		// The effect names carry the prefab's name, so the pillar and the exit each get their own
		// three effects. Being outside the prefab, these effects are shared by every copy.
		collectible.collectFX = Effect(name + "CollectFX", 1f);
		collectible.destroyPillarFX = Effect(name + "DestroyFX", 1f);
		collectible.activateFX = Effect(name + "ActivateFX", 1f);
		collectible.pillarSFX = Sound("pillar");
		return prefab;
	}

	/// <summary>
	/// Places an enemy spawner at (x, 1, 18), inside the walls at 22.
	/// </summary>
	static ObjectSpawner Spawner(string name, float x, GameObject enemy, CyberManager manager)
	{
		ObjectSpawner spawner = Object(name, x: x, y: 1f, z: 18f).AddComponent<ObjectSpawner>();
		spawner.spawnedObjects = new[] { enemy };
		spawner.manager = manager;
		// Timing values in seconds: a 3 s delay and times between spawns of 2 and 4.
		spawner.delayTime = 3f;
		spawner.timeBetween = 2f;
		spawner.timeBetweenHigh = 4f;
		return spawner;
	}

	/// The user interface: a UI camera far above the board and a screen for each menu. Buttons are
	/// wired to the manager as the scene wires them; the back key on each screen presses one.
	static void BuildUI(CyberManager manager)
	{
		GameObject root = Object("UIRoot", y: 1000f);
		// Must be set before any child is created, because Object copies the parent's layer only
		// when the child is made. Every screen and its buttons inherit GuiLayer this way.
		root.layer = GuiLayer;
		GameObject uiCamera = Object("UICamera", root, 0f, 1000f, -10f);
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<UICamera>();
		FPSCounter fps = Object("FPS", root).AddComponent<FPSCounter>();
		// The FPS counter's label sits on the same object.
		fps.label = fps.gameObject.AddComponent<UILabel>();

		// Six screens, all children of the UI root.
		manager.titleScreenUI = Object("TitleScreen", root);
		manager.gameScreenUI = Object("GameScreen", root);
		manager.gameOverScreenUI = Object("GameOverScreen", root);
		manager.pauseScreenUI = Object("PauseScreen", root);
		manager.instructionsScreenUI = Object("HowToPlayScreen", root);
		manager.optionsScreenUI = Object("OptionsScreen", root);

		GameObject title = manager.titleScreenUI;
		// Kept in a local so the game-over code below can pair it with that screen's best-score
		// label.
		UILabel titleBest = Label("TitleBest", title);
		Button("StartButton", title, manager, "StartGame", PlayUISFX.SFXType.confirm);
		Button("OptionsButton", title, manager, "GoToOptions", PlayUISFX.SFXType.confirm);
		// These ShowOnPlatform flags mark the leaderboard button for Android and the badge for
		// iOS.
		Button("LeaderboardButton", title, manager, "GoToLeaderboard", PlayUISFX.SFXType.confirm).AddComponent<ShowOnPlatform>().android = true;
		Object("AppStoreBadge", title).AddComponent<ShowOnPlatform>().iOS = true;
		GameObject titleRemoveAds = Button("TitleRemoveAdsButton", title, manager, "BuyRemoveAds", PlayUISFX.SFXType.confirm);
		// The quit button is both made and handed to BackKey here, so the title screen's back key
		// sends it OnClick.
		BackKey(title, Button("QuitButton", title, manager, "QuitApplication", PlayUISFX.SFXType.cancel), "OnClick");

		GameObject game = manager.gameScreenUI;
		manager.scoreLabel = Label("Score", game, "0");
		// UIGrid lays the icons out in a row one unit apart at (-8, 1004, 0), on the frame after
		// its repositionNow is set.
		manager.iconRoot = Object("Icons", game, -8f, 1004f, 0f);
		manager.iconRoot.AddComponent<UIGrid>().cellWidth = 1f;
		GameObject icon = Prefab("Icon");
		manager.collectIconPrefab = icon.AddComponent<CyberCollectIcon>();
		// The filled sprite is a UISprite on the icon object itself.
		manager.collectIconPrefab.filledSprite = icon.AddComponent<UISprite>();
		manager.clearMessageRoot = Object("Messages", game);
		// Both messages are Effect prefabs with a 1.5 s lifetime and a fixed label text.
		manager.startMessagePrefab = Message("StartMessage", "GO!");
		manager.clearMessagePrefab = Message("ClearMessage", "ROUND CLEAR!");
		GameObject pause = Button("PauseButton", game, manager, "PauseGame", PlayUISFX.SFXType.pause);
		// Moved to a fixed world point after creation, since Button places it at the origin.
		pause.transform.position = new Vector3(9f, 1004f, 0f);
		Sphere(pause, 1f);
		BackKey(game, pause, "OnClick");
		GameObject radar = Object("RadarCamera", game);
		radar.AddComponent<Camera>();
		UIViewport viewport = radar.AddComponent<UIViewport>();
		// The radar viewport is measured against the UI camera. Its corners at (-10, 1005) and
		// (-6, 1001) span a 4 by 4 square.
		viewport.sourceCamera = uiCamera.GetComponent<Camera>();
		viewport.topLeft = Object("RadarTopLeft", game, -10f, 1005f, 0f).transform;
		viewport.bottomRight = Object("RadarBottomRight", game, -6f, 1001f, 0f).transform;
		viewport.fullSize = 20f;

		GameObject paused = manager.pauseScreenUI;
		BackKey(paused, Button("ResumeButton", paused, manager, "UnPauseGame", PlayUISFX.SFXType.unpause), "OnClick");
		Button("QuitToTitleButton", paused, manager, "QuitGame", PlayUISFX.SFXType.cancel);

		GameObject over = manager.gameOverScreenUI;
		manager.gameOverScoreLabel = Label("FinalScore", over);
		// One array holds the best-score label of both the title and game-over screens.
		manager.highScoreLabel = new[] { titleBest, Label("GameOverBest", over) };
		GameObject buttons = Object("GameOverButtons", over);
		Button("RetryButton", buttons, manager, "StartGame", PlayUISFX.SFXType.confirm);
		BackKey(over, Button("TitleButton", buttons, manager, "GoToStartScreen", PlayUISFX.SFXType.cancel), "OnClick");
		// Twitter includes a screenshot and Facebook does not; both hide the game-over buttons
		// while the shot is taken.
		Share("TwitterButton", over, SocialNetworkScreenshot.socialPlatform.Twitter, true, buttons);
		Share("FacebookButton", over, SocialNetworkScreenshot.socialPlatform.Facebook, false, buttons);

		GameObject howTo = manager.instructionsScreenUI;
		CyberInstructionsScreen instructions = howTo.AddComponent<CyberInstructionsScreen>();
		instructions.goToOptionsMenu = Button("BackToOptionsButton", howTo, manager, "GoToOptions", PlayUISFX.SFXType.cancel);
		instructions.goToGame = Button("PlayButton", howTo, manager, "StartGame", PlayUISFX.SFXType.confirm);
		// With trigger OnPress, UIButtonMessage ignores OnClick and sends its function on the
		// press down.
		instructions.goToOptionsMenu.GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnPress;
		instructions.goToGame.GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnPress;
		// Here the screen itself, not a button, receives the back key's message, "HitBackKey".
		BackKey(howTo, howTo, "HitBackKey");

		GameObject options = manager.optionsScreenUI;
		Button("HowToPlayButton", options, manager, "ShowHowToPlayFromOptions", PlayUISFX.SFXType.confirm);
		Button("PrivacyButton", options, manager, "GoToPrivacy", PlayUISFX.SFXType.confirm);
		Button("MoreGamesButton", options, manager, "GoToMoreGames", PlayUISFX.SFXType.confirm);
		Button("HomepageButton", options, manager, "GoToHomepage", PlayUISFX.SFXType.confirm);
		GameObject optionsRemoveAds = Button("OptionsRemoveAdsButton", options, manager, "BuyRemoveAds", PlayUISFX.SFXType.confirm);
		BackKey(options, Button("BackButton", options, manager, "GoToStartScreen", PlayUISFX.SFXType.cancel), "OnClick");
		// Both remove-ads buttons are collected so the manager holds them together.
		manager.removeAdsButtons = new[] { titleRemoveAds, optionsRemoveAds };
	}

	/// <summary>
	/// Wires a new child button to send function to the manager's object, with the button as
	/// argument. SendMessage is told DontRequireReceiver, so a function name the manager lacks does
	/// nothing.
	/// </summary>
	static GameObject Button(string name, GameObject parent, CyberManager manager, string function, PlayUISFX.SFXType sound)
	{
		GameObject button = Object(name, parent);
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = manager.gameObject;
		message.functionName = function;
		button.AddComponent<PlayUISFX>().type = sound;
		return button;
	}

	static void BackKey(GameObject screen, GameObject recipient, string message)
	{
		// The component goes on the screen, not on the recipient.
		RespondToBackKey back = screen.AddComponent<RespondToBackKey>();
		back.recipient = recipient;
		back.messageSent = message;
	}

	static GameObject Message(string name, string text)
	{
		GameObject message = Effect(name, 1.5f);
		message.AddComponent<UILabel>().text = text;
		return message;
	}

	static void Share(string name, GameObject parent, SocialNetworkScreenshot.socialPlatform platform, bool screenshot, GameObject hide)
	{
		SocialNetworkScreenshot share = Object(name, parent).AddComponent<SocialNetworkScreenshot>();
		share.platform = platform;
		share.includeScreenshot = screenshot;
		share.respondToClick = true;
		// {0} is the format placeholder in the share text.
		share.messageFormatString = "I scored {0} in the grid!";
		share.hideForShot = new[] { hide };
	}
}
