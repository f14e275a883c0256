/*
 * Plays the whole game through the command strings passed to Do: messages sent to named objects,
 * screen presses and releases, the back key, collisions between two named objects, and frame
 * steps. Checks look at the active screens, label texts, printed lines, the save file and the
 * scene objects. Helpers find objects by name, list the active objects whose names end in
 * "Screen", and read the ship's yaw. A store purchase is completed by writing the billing class's
 * private static fields through reflection, which also works before the game has started.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// The Cyber game as the example builds and plays it.
public abstract class CyberTest : GameTest
{
	protected CyberTest() : base("cyber") { Frames(1); }

	protected static CyberManager Manager { get { return Singleton<CyberManager>.Instance; } }
	protected static GameObject Find(string name) { return Game.Find(name); }
	protected static bool Active(string name) { return Find(name).activeInHierarchy; }
	protected static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }
	protected static float Heading() { return Find("Ship").transform.eulerAngles.y; }
	/// <summary>
	/// Lists names in scene order; the tests compare against one-element arrays, so exactly one
	/// screen must be active.
	/// </summary>
	protected static string[] Screens() { return EngineHost.SceneObjects().Where(o => o.activeInHierarchy && o.name.EndsWith("Screen")).Select(o => o.name).ToArray(); }

	/// The first start shows how-to-play; the second starts the game, which runs once the ship is in.
	protected void StartPlaying()
	{
		// At 60 frames a second, 110 frames is about 1.8 s.
		Do("send CyberManager StartGame", "send CyberManager StartGame", "frames 110");
		Assert.True(Manager.GameRunning);
	}

	protected void Die()
	{
		// Hitting the floor kills the ship. After 130 frames the game-over screen is up, which
		// takes between 101 and 131 frames in the game-over test.
		Do("hit Ship Floor", "frames 130");
	}

	/// The store answers paid: set by the tests alone.
	protected static void BuyRemoveAdsInTheStore()
	{
		// Sets the stored count for the remove-ads product to 1, then calls the purchase-complete
		// handler if one is registered, with a new PurchasableItem as its single argument.
		const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
		System.Collections.Generic.Dictionary<string, int> counts =
			(System.Collections.Generic.Dictionary<string, int>)typeof(Unibiller).GetField("purchaseCounts", hidden).GetValue(null);
		counts["com.examplestudio.removeads"] = 1;
		Delegate complete = (Delegate)typeof(Unibiller).GetField("onPurchaseComplete", hidden).GetValue(null);
		// Before the game has booted no handler may be registered, so only the count changes, and
		// the next boot reads it.
		if (complete != null)
			complete.DynamicInvoke(new PurchasableItem());
	}
}

public class CyberTitleTests : CyberTest
{
	[Fact]
	public void TheTitleScreenShowsAtStart()
	{
		// A fresh save shows an empty best label, and billing restore runs once per boot.
		Assert.Equal(new[] { "TitleScreen" }, Screens());
		Assert.Equal("", Text("TitleBest"));
		Assert.Contains("Ads: configured", Output);
		Assert.Equal(1, Times("Billing: no purchases to restore"));
		Assert.Contains("Audio: title", Output);
		Assert.Empty(EngineHost.exceptions);
	}

	[Fact]
	public void MenusAndTheBackKey()
	{
		Do("send OptionsButton OnClick");
		Assert.Equal(new[] { "OptionsScreen" }, Screens());
		// From how-to-play the back key steps out one screen at a time, playing the cancel sound:
		// first to options, then to the title.
		Do("send HowToPlayButton OnClick");
		Assert.Equal(new[] { "HowToPlayScreen" }, Screens());
		Assert.True(Active("BackToOptionsButton"));
		Assert.False(Active("PlayButton"));
		Do("key escape", "frames 1");
		Assert.Equal(new[] { "OptionsScreen" }, Screens());
		Assert.Contains("Audio: cancel", Output);
		Do("key escape", "frames 1");
		Assert.Equal(new[] { "TitleScreen" }, Screens());

		// Opened by the first start, how-to-play shows PlayButton instead of the back button, and
		// the back key goes on into the game. In the game it pauses.
		Do("send CyberManager StartGame");
		Assert.True(Active("PlayButton"));
		Do("key escape", "frames 1");
		Assert.Equal(new[] { "GameScreen" }, Screens());
		Do("key escape", "frames 1");
		Assert.Equal(new[] { "PauseScreen" }, Screens());
	}

	[Fact]
	public void LinksOpenTheirPages()
	{
		// Signed out, the first click only signs in; the second click, now signed in, shows the
		// leaderboard.
		PlatformTools.Instance.SignOut();
		Do("send LeaderboardButton OnClick");
		Assert.Contains("Android: currentActivity.signIn()", Output);
		Assert.DoesNotContain("showLeaderboard", Output);
		Do("send LeaderboardButton OnClick");
		Assert.Contains("Android: currentActivity.showLeaderboard()", Output);

		Do("send OptionsButton OnClick", "send PrivacyButton OnClick", "send MoreGamesButton OnClick", "send HomepageButton OnClick");
		Assert.Contains("Open URL: http://studio.example/blog/?page_id=299", Output);
		Assert.Contains("Open URL: https://play.google.com/store/apps/developer?id=Example+Studio", Output);
		// Line endings are normalized and the newline is matched, so the bare homepage link is
		// told apart from the longer links that begin with it.
		Assert.Contains("Open URL: http://studio.example\n", Output.Replace("\r", ""));
	}

	[Fact]
	public void RemovingAdsGoesToTheStoreAndAPurchaseHidesTheButtons()
	{
		// With no purchase stored, the store reports the purchase as not completed and the button
		// stays.
		Do("send TitleRemoveAdsButton OnClick");
		Assert.Contains("Billing: purchase of com.examplestudio.removeads not completed", Output);
		Assert.True(Find("TitleRemoveAdsButton").activeSelf);
		BuyRemoveAdsInTheStore();
		Assert.False(Find("TitleRemoveAdsButton").activeSelf);
		Assert.False(Find("OptionsRemoveAdsButton").activeSelf);
	}

	[Fact]
	public void UISoundsOnButtonPress()
	{
		Do("send StartButton OnPress", "send QuitButton OnPress");
		StartPlaying();
		Do("send PauseButton OnPress", "send PauseButton OnClick", "send ResumeButton OnPress");
		// Each of the four UI sounds plays exactly once for these presses and clicks.
		Assert.True(new[] { "confirm", "cancel", "pause", "unpause" }.All(s => Times("Audio: " + s) == 1));
	}

	[Fact]
	public void TheBackKeyOnTheTitleQuitsTheApplication()
	{
		Do("key escape", "frames 1");
		Assert.Contains("Android: currentActivity.quitGame()", Output);
	}

	[Fact]
	public void SceneHelpers()
	{
		// The leaderboard button is active and the app store badge hidden. Twenty frames after the
		// game starts, a spawn effect exists; it is gone 90 frames later.
		Assert.True(Active("LeaderboardButton"));
		Assert.False(Active("AppStoreBadge"));
		Do("send CyberManager StartGame", "send CyberManager StartGame", "frames 20");
		Assert.Equal(1, Count("SpawnFX(Clone)"));
		Do("frames 90");
		Assert.Equal(0, Count("SpawnFX(Clone)"));

		Camera ui = Find("UICamera").GetComponent<Camera>();
		Vector3 topLeft = ui.WorldToScreenPoint(Find("RadarTopLeft").transform.position);
		Vector3 bottomRight = ui.WorldToScreenPoint(Find("RadarBottomRight").transform.position);
		Camera radar = Find("RadarCamera").GetComponent<Camera>();
		// The radar camera's viewport lines up with the two corner markers as seen by the UI
		// camera. Its orthographic size is 20 times the viewport height, so a height of 0.25 gives
		// 5.
		Assert.Equal(topLeft.x / Screen.width, radar.rect.x, 4);
		Assert.Equal((topLeft.y - bottomRight.y) / Screen.height, radar.rect.height, 4);
		Assert.Equal(20f * radar.rect.height, radar.orthographicSize, 4);
	}

	[Fact]
	public void TheFPSCounterShowsTheFrameRate()
	{
		Do("frames 70");
		// Seventy frames stepped by the host read as 60.00 frames a second.
		Assert.Equal("60.00", Text("FPS"));
	}
}

public class CyberPlayTests : CyberTest
{
	[Fact]
	public void TheFirstStartShowsHowToPlayAndLaterStartsBuildABoard()
	{
		Do("send CyberManager StartGame");
		Assert.Equal(new[] { "HowToPlayScreen" }, Screens());
		// The first start shows how-to-play and records in the save that it was shown.
		Assert.True(Singleton<CyberSave>.Instance.GetInstructionsShown());

		Do("send CyberManager StartGame", "frames 1");
		Assert.Equal(new[] { "GameScreen" }, Screens());
		foreach (GameObject location in Manager.tileLocations) {
			// Each tile location has exactly one tile within 0.01 units, turned by a whole number
			// of right angles.
			CyberBoardTile tile = Manager.boardTiles.Single(t => (t.transform.position - location.transform.position).magnitude < 0.01f);
			Assert.Contains(Math.Round(tile.transform.eulerAngles.y), new[] { 0.0, 90.0, 180.0, 270.0 });
		}
		CyberCollectible[] pillars = EngineHost.SceneObjects().Select(o => o.GetComponent<CyberCollectible>()).Where(c => c).ToArray();
		// Pillars start with one lit and two waiting, with one icon each.
		Assert.Equal(new[] { CyberCollectible.CollectibleState.on, CyberCollectible.CollectibleState.waiting, CyberCollectible.CollectibleState.waiting },
			pillars.Select(p => p.GetState));
		Assert.Equal(3, Find("Icons").transform.childCount);

		// At 15 frames the warp sound plays and GO! shows, but play has not begun; it has 90
		// frames later.
		Do("frames 15");
		Assert.Contains("Audio: warp", Output);
		Assert.Equal("GO!", Text("StartMessage(Clone)"));
		Assert.False(Manager.GameRunning);
		Do("frames 90");
		Assert.True(Manager.GameRunning);
	}

	[Fact]
	public void TheShipSteersByTheHalfOfTheScreenTouched()
	{
		StartPlaying();
		// x 100 is on the left half of the 1280-pixel screen. Thirty frames of pressing turn the
		// ship to between 290 and 310 degrees, and it keeps that heading after release, moving
		// toward -x and +z.
		Do("press 100 360", "frames 30");
		Assert.InRange(Heading(), 290f, 310f);
		Do("release", "frames 1");
		Vector3 before = Find("Ship").transform.position;
		Do("frames 30");
		Assert.InRange(Heading(), 290f, 310f);
		Vector3 moved = Find("Ship").transform.position - before;
		Assert.True(moved.x < 0f && moved.z > 0f);

		// Two ten-frame taps on the right half turn the ship back from about 300 degrees to
		// 335–345, and each tap plays one turn sound.
		Do("press 1200 360", "frames 10", "release", "frames 1", "press 1200 360", "frames 10", "release", "frames 1");
		Assert.InRange(Heading(), 335f, 345f);
		Assert.Equal(2, Times("Audio: turn"));

		Vector3 pause = UICamera.mainCamera.WorldToScreenPoint(Find("PauseButton").transform.position);
		// Holding a press on the pause button's screen point does not steer the ship.
		Do("press " + pause.x.ToString("F0") + " " + pause.y.ToString("F0"), "frames 30", "release", "frames 1");
		Assert.InRange(Heading(), 335f, 345f);
	}

	[Fact]
	public void EnemiesSpawnHuntTheShipAndDie()
	{
		StartPlaying();
		while (Count("Enemy(Clone)") == 0)
			Do("frames 1");
		Do("frames 1");
		Transform enemy = Find("Enemy(Clone)").transform;
		Vector3 toShip = Find("Ship").transform.position - enemy.position;
		// Atan2(x, z) gives a yaw measured from +z, as eulerAngles.y is. DeltaAngle wraps the
		// difference into -180..180, and the enemy must face the ship within 22 degrees.
		Assert.InRange(Mathf.DeltaAngle(Mathf.Atan2(toShip.x, toShip.z) * Mathf.Rad2Deg, enemy.eulerAngles.y), -22f, 22f);
		Transform ship = Find("Ship").transform;
		Vector3 flying = ship.position;
		// A spawner the ship stands on cannot spawn, but the others still can.
		ship.position = Manager.enemySpawners[0].transform.position;
		Assert.False(Manager.CanSpawnEnemy(Manager.enemySpawners[0]));
		Assert.True(Manager.CanSpawnEnemy(Manager.enemySpawners[1]));
		ship.position = flying;
		// Nine hundred frames (15 s) into the first round there are four enemies.
		Do("frames 900");
		Assert.Equal(4, Count("Enemy(Clone)"));
		Assert.Equal(4, Manager.GetNumEnemies());

		float heading = Find("Enemy(Clone)").transform.eulerAngles.y;
		Do("hit Enemy(Clone) WallNorth");
		// A wall reverses an enemy's heading; Repeat wraps heading + 180 into 0–360.
		Assert.Equal(Mathf.Repeat(heading + 180f, 360f), Find("Enemy(Clone)").transform.eulerAngles.y, 2);
		Do("hit Enemy(Clone) Pillar(Clone)#2");
		// A waiting pillar leaves the heading as it is, while the lit pillar reverses it again,
		// back to the first heading.
		Assert.Equal(Mathf.Repeat(heading + 180f, 360f), Find("Enemy(Clone)").transform.eulerAngles.y, 2);
		Do("hit Enemy(Clone) Pillar(Clone)#1");
		Assert.Equal(heading, Find("Enemy(Clone)").transform.eulerAngles.y, 2);

		GameObject first = Find("Enemy(Clone)#1"), second = Find("Enemy(Clone)#2");
		Do("hit Enemy(Clone)#1 Ship", "hit Enemy(Clone)#2 Floor", "frames 1");
		// Enemies that hit the ship or the floor are destroyed within the frame, and each leaves a
		// death effect.
		Assert.False(first || second);
		Assert.Equal(2, Count("EnemyDeathFX(Clone)"));
		Assert.Contains("Audio: enemyExplode", Output);
	}

	[Fact]
	public void LitPillarsScoreInOrderAndTheExitClearsTheRound()
	{
		StartPlaying();
		// A waiting pillar scores nothing. The lit one scores 1, fills the first icon and lights
		// pillar 2.
		Do("hit Ship Pillar(Clone)#2");
		Assert.Equal("0", Text("Score"));
		Do("hit Ship Pillar(Clone)#1");
		Assert.Equal("1", Text("Score"));
		Assert.Equal((Color)Manager.filledIconColor, Find("Icons").transform.Cast<Transform>().First().GetComponent<UISprite>().color);
		Assert.Equal(CyberCollectible.CollectibleState.on, Find("Pillar(Clone)#2").GetComponent<CyberCollectible>().GetState);
		Do("frames 40");
		// Forty frames after being collected, pillar 1 shows only its Off child.
		Assert.Equal("Off", Find("Pillar(Clone)").transform.Cast<Transform>().Single(t => t.gameObject.activeSelf).name);

		Do("hit Ship Pillar(Clone)#2", "hit Ship Pillar(Clone)#3");
		Assert.Equal("3", Text("Score"));
		// Scoring every pillar lights the exit.
		Assert.Equal(CyberCollectible.CollectibleState.on, Find("Exit(Clone)").GetComponent<CyberCollectible>().GetState);

		Vector3 start = Find("Ship").transform.position;
		Do("frames 60");
		// The ship's distance over 60 frames measures its speed before the round is cleared.
		float speed = (Find("Ship").transform.position - start).magnitude;
		Do("hit Ship Exit(Clone)", "frames 1");
		Assert.Equal("ROUND CLEAR!", Text("ClearMessage(Clone)"));
		Assert.Equal(1, Count("RoundClearAttack(Clone)"));
		Assert.Equal(4, Count("Pillar(Clone)"));
		Assert.Equal(0, Count("Exit(Clone)"));
		Assert.Equal(4, Find("Icons").transform.childCount);
		start = Find("Ship").transform.position;
		Do("frames 60");
		// After the round clears, the ship covers 1.1 times that distance in the same 60 frames.
		Assert.Equal(speed * 1.1f, (Find("Ship").transform.position - start).magnitude, 2);

		Do("hit Ship Pillar(Clone)#1");
		Assert.Equal("5", Text("Score"));
		Do("frames 900");
		// The second round holds six enemies after 900 frames, against four in the first.
		Assert.Equal(6, Manager.GetNumEnemies());
	}
}

public class CyberGameOverTests : CyberTest
{
	[Fact]
	public void DeathShowsTheGameOverScreenAndSavesANewBest()
	{
		StartPlaying();
		Do("hit Ship Pillar(Clone)#1", "hit Ship Floor", "frames 1");
		Assert.Contains("Audio: explode", Output);
		Assert.Equal(1, Count("DeathFX(Clone)"));
		// The game screen is still up 101 frames after death; the game-over screen has taken over
		// by 131 frames.
		Do("frames 100");
		Assert.Equal(new[] { "GameScreen" }, Screens());
		Do("frames 30");
		Assert.Equal(new[] { "GameOverScreen" }, Screens());
		Assert.Equal("1", Text("FinalScore"));
		Assert.Equal("BEST: 1", Text("GameOverBest"));
		Assert.Equal("BEST: 1", Text("TitleBest"));
		Assert.Equal(1, Singleton<CyberSave>.Instance.GetHighScore());
		Assert.Contains("Android: currentActivity.submitLeaderboardScore(1)", Output);

		Do("send CyberManager StartGame", "frames 110");
		Die();
		Assert.Equal("0", Text("FinalScore"));
		Assert.Equal("BEST: 1", Text("GameOverBest"));
		// A scoreless game leaves the saved best at 1: only a higher score replaces it.
		Assert.Equal(1, Singleton<CyberSave>.Instance.GetHighScore());
	}

	[Fact]
	public void EnemiesAndSpentPillarsKillTheShipButWaitingPillarsDoNot()
	{
		StartPlaying();
		// Touching a waiting pillar does not kill the ship over 300 frames, but touching pillar 1
		// again once it is spent does. Game over clears the enemies.
		Do("hit Ship Pillar(Clone)#3", "hit Ship Pillar(Clone)#1", "frames 300");
		Assert.False(Find("Ship").GetComponent<CyberPlayer>().IsDead);
		Do("hit Ship Pillar(Clone)#1", "frames 130");
		Assert.Equal(new[] { "GameOverScreen" }, Screens());
		Assert.Equal(0, Count("Enemy(Clone)"));

		// After a retry, a collision with an enemy also ends the game.
		Do("send RetryButton OnClick", "frames 400", "hit Ship Enemy(Clone)", "frames 130");
		Assert.Equal(new[] { "GameOverScreen" }, Screens());
	}

	[Fact]
	public void AnAdShowsAfterTheFirstGames()
	{
		StartPlaying();
		// No video ad follows the first two deaths; one follows the third.
		Die();
		Do("send CyberManager StartGame", "frames 110");
		Die();
		Assert.DoesNotContain("Ads: video ad shown", Output);
		Do("send CyberManager StartGame", "frames 110");
		Die();
		Assert.Contains("Ads: video ad shown in zone YOUR_ADCOLONY_ZONE_ID", Output);
	}

	[Fact]
	public void NoAdShowsOnceAdsAreRemoved()
	{
		BuyRemoveAdsInTheStore();
		for (int i = 0; i < 3; i++) {
			// StartGame is sent twice each time, since the first start on a fresh save shows
			// how-to-play.
			Do("send CyberManager StartGame", "send CyberManager StartGame", "frames 110");
			Die();
		}
		Assert.Equal(new[] { "GameOverScreen" }, Screens());
		Assert.DoesNotContain("Ads: video ad shown", Output);
	}

	[Fact]
	public void SharingTakesAScreenshotWithTheListedUIHidden()
	{
		StartPlaying();
		Die();
		Do("send FacebookButton OnClick");
		// With a score of 0, the share carries no image path.
		Assert.Contains("Android: currentActivity.shareImage(I scored 0 in the grid!, null)", Output);

		StartPlaying();
		Do("hit Ship Pillar(Clone)#1");
		Die();
		Do("send TwitterButton OnClick", "frames 1");
		// The listed buttons are hidden during the capture frame and come back afterwards. The
		// screenshot is then the one PNG in the data folder, and its path goes with the share.
		Assert.False(Active("GameOverButtons"));
		Do("frames 2");
		string path = Directory.GetFiles(Application.persistentDataPath, "*.png").Single();
		Assert.Contains("Android: currentActivity.shareImage(I scored 1 in the grid!, " + path + ")", Output);
		Assert.True(Active("GameOverButtons"));
	}

	[Fact]
	public void PauseResumeAndQuitToTheTitle()
	{
		StartPlaying();
		Do("send PauseButton OnClick");
		Assert.Equal(new[] { "PauseScreen" }, Screens());
		Vector3 position = Find("Ship").transform.position;
		Do("frames 60");
		// While paused the ship does not move. The back key resumes play.
		Assert.Equal(position, Find("Ship").transform.position);
		Do("key escape", "frames 2");
		Assert.Equal(new[] { "GameScreen" }, Screens());
		Assert.NotEqual(position, Find("Ship").transform.position);

		Do("send PauseButton OnClick", "send QuitToTitleButton OnClick", "frames 1");
		Assert.Equal(new[] { "TitleScreen" }, Screens());
		Assert.Equal(1f, Time.timeScale);
		// Quitting to the title restores timeScale to 1 and puts the ship back at its start.
		Assert.Equal(new Vector3(0f, 1f, -6f), Find("Ship").transform.position);

		// A quit sent before the ship is in keeps the game from ever running.
		Do("send CyberManager StartGame", "send CyberManager QuitGame", "frames 120");
		Assert.False(Manager.GameRunning);
	}

	[Fact]
	public void TheCameraFollowsTheShip()
	{
		StartPlaying();
		Do("press 100 360", "frames 45", "release", "frames 180");
		Transform camera = Camera.main.transform;
		Transform ship = Find("Ship").transform;
		Vector3 offset = camera.position - ship.position;
		// After the turn settles, the camera is 10 units from the ship horizontally, looks toward
		// it, and stays behind the ship's heading.
		Assert.Equal(10f, new Vector3(offset.x, 0f, offset.z).magnitude, 2);
		Assert.True(Vector3.Dot(camera.rotation * Vector3.forward, -offset.normalized) > 0.99f);
		Assert.True(Vector3.Dot(ship.rotation * Vector3.forward, -new Vector3(offset.x, 0f, offset.z).normalized) > 0.9f);
	}
}

public class CyberSaveTests : CyberTest
{
	[Fact]
	public void TheBestAndHowToPlayPersistInTheEncryptedSave()
	{
		StartPlaying();
		Do("hit Ship Pillar(Clone)#1");
		Die();
		byte[] file = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "localData.bin"));
		// The saved bytes never hold the key name as plain ASCII.
		Assert.DoesNotContain("highScore", System.Text.Encoding.ASCII.GetString(file));

		// The host is reset and the game booted again. The best, the single restore and the
		// skipped how-to-play all come back from the save.
		EngineHost.Reset();
		game = Game.Start("cyber");
		Frames(1);
		Assert.Equal("BEST: 1", Text("TitleBest"));
		Assert.Equal(1, Times("Billing: no purchases to restore"));
		Do("send CyberManager StartGame");
		Assert.Equal(new[] { "GameScreen" }, Screens());
	}

	[Fact]
	public void ALaterBootRefreshesTheRemoveAdsButtons()
	{
		Do("send CyberManager StartGame");
		EngineHost.Reset();
		// The purchase is stored while no game is running, and the new boot hides the button from
		// the stored count alone.
		BuyRemoveAdsInTheStore();
		game = Game.Start("cyber");
		Frames(1);
		Assert.False(Find("TitleRemoveAdsButton").activeSelf);
	}
}
