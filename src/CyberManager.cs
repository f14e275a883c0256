/*
 * Runs the game's screen flow, round loop and purchase hooks from one scene-wide singleton.
 * StartGame lays out a random board through ResetBoard, spawns an ordered chain of collectibles
 * with matching HUD icons, and starts PlayerSpawnIn, which sets gameRunning once the spawn delay
 * has passed. CyberPlayer reports pickups to HitCollectible, which either lights the next
 * collectible in order or, when the exit is reached, raises the round, the enemy cap and the
 * collectible count and rebuilds the board. CanSpawnEnemy checks enemiesList, which UpdateEnemies
 * and RemoveEnemy keep current. A death goes through PlayerDied to ShowGameOver, which stores the
 * high score and may show an ad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CyberManager : Singleton<CyberManager> {

	public GameObject titleScreenUI;
	public GameObject gameScreenUI;
	public GameObject gameOverScreenUI;
	public GameObject pauseScreenUI;
	public GameObject instructionsScreenUI;
	public GameObject optionsScreenUI;
	public GameObject iconRoot;
	public CyberCollectIcon collectIconPrefab;
	public Color32 emptyIconColor;
	public Color32 filledIconColor;
    public GameObject clearMessageRoot;
    public GameObject clearMessagePrefab;
    public GameObject startMessagePrefab;

	public GameObject[] removeAdsButtons;
    public float playerDeathTime = 2.0f;
    public float playerPreSpawnTime = 0.2f;
    public float playerSpawnTime = 1.5f;
    public int gamesBeforeFirstAd = 2;
    public float timeBeforeFirstAd = 240.0f;

    // Player stuffs
    public CyberPlayer player;
    public GameObject boardResetAttack;
    public AudioSet boardResetSFX;

    // score stuffs
    public UILabel scoreLabel;
	public UILabel gameOverScoreLabel;

    // collectible stuff
    public GameObject collectible;
	public GameObject cyberExit;
    /// <summary>
    /// Collectibles of the current round in spawn order; SpawnCollectibles gives entry i the
    /// CollectibleIndex i, so HitCollectible can compare an index with Count.
    /// </summary>
    private List<CyberCollectible> collectibleList = new List<CyberCollectible>();
    /// <summary>
    /// Free spawn points gathered from the placed tiles in ResetBoard; SpawnCollectibles removes
    /// each point it uses, so no two collectibles share a spot, and the exit is placed on one of
    /// the points left over.
    /// </summary>
    private List<GameObject> collectibleLocations = new List<GameObject>();

    // enemy stuffs
    public ObjectSpawner[] enemySpawners;
    private List<GameObject> enemiesList = new List<GameObject>();
    /// <summary>
    /// Score multiplier; it starts at 1 in StartGame and goes up by one each time the exit is
    /// taken.
    /// </summary>
    private int round = 1;

    // VARIABLES FOR GAMEPLAY
    public int numCollectiblesAtStart;
    public int maxNumCollectibles;
    public float collectibleTimer;
    public int maxNumberEnemies;
    public int startingNumberEnemies;
    public int enemyIncreaseAmount;
    public float doNotSpawnEnemyWithinThisRadius;
	public float doNotSpawnCollectibleWithinThisRadius;
	// END VARIABLES
	
    // music for start screen
    public AudioSet titleSound;

	// current parameters of game play
	int currentScore;
	int currentNumCollectibles;
	/// <summary>
	/// Enemy cap read by CanSpawnEnemy; it starts at startingNumberEnemies and grows each round,
	/// clamped to maxNumberEnemies.
	/// </summary>
	int currentNumberMaxEnemies;
	float currentCollectTimer;
	bool gameRunning;
	/// <summary>
	/// Index of the collectible that must be taken next; when it equals collectibleList.Count, the
	/// exit is the target.
	/// </summary>
	int currentCollectibleIndex;

	// hud icons
	private List<CyberCollectIcon> collectIconList = new List<CyberCollectIcon>();
	
	/// <summary>
	/// Held so ResetBoard can remove the previous round's exit.
	/// </summary>
	GameObject lastExit;

    // high score stuff
    int highScore;
    public UILabel[] highScoreLabel;

    // current number of games played
    int numberOfPlayedGames;

    bool pingPong;
	
	
	// room generation stuff
    public CyberBoardTile[] boardTiles;
    public GameObject[] tileLocations;
    public GameObject[] outsideTiles;
    private List<CyberBoardTile> listOfBoardTiles = new List<CyberBoardTile>();
    public bool GameRunning {
		get { return gameRunning; }
		set { gameRunning = value; }
	}
	
	public int Score {
        get { return currentScore; }
    }

    public int GetNumEnemies()
    {
        return enemiesList.Count;
    }

	/// <summary>
	/// A timeScale of 0 stops Time.time and deltaTime, and gameRunning false also stops
	/// CyberPlayer.Update from moving the ship.
	/// </summary>
	public void PauseGame() {
		gameRunning = false;
		Kamcord.Pause();
	    Time.timeScale = 0;
		pauseScreenUI.SetActive(true);
		gameScreenUI.SetActive(false);
	}
	
	public void UnPauseGame() {
		gameRunning = true;
	    Time.timeScale = 1;
		pauseScreenUI.SetActive(false);
		gameScreenUI.SetActive(true);
		Kamcord.Resume();
	}
	
	public void ShowHowToPlayFromInGame() {
		titleScreenUI.SetActive(false);
		optionsScreenUI.SetActive(false);
		instructionsScreenUI.SetActive(true);
		CyberInstructionsScreen instr = instructionsScreenUI.GetComponent<CyberInstructionsScreen>();
		if (instr) {
            Logger.Log("from game");
            instr.ShowInstructions(false);
        }
        Singleton<CyberSave>.Instance.SetInstructionsShown(true);
	}
	
	public void ShowHowToPlayFromOptions() {
		titleScreenUI.SetActive(false);
		optionsScreenUI.SetActive(false);
		instructionsScreenUI.SetActive(true);
		CyberInstructionsScreen instr = instructionsScreenUI.GetComponent<CyberInstructionsScreen>();
		if (instr) {
            Logger.Log("from options");
            instr.ShowInstructions(true);
        }
	}
	
	/// <summary>
	/// Squared distances avoid a square root: a radius of 5 gives a threshold of 25, so a spawner 4
	/// units away (16) is refused, as is any spawn once enemiesList reaches the cap.
	/// </summary>
	public bool CanSpawnEnemy(ObjectSpawner spawner) {
		bool val = true;
		
		Vector3 dist = (spawner.transform.position - player.transform.position);
		
		if (enemiesList.Count >= currentNumberMaxEnemies || (dist.sqrMagnitude < (doNotSpawnEnemyWithinThisRadius * doNotSpawnEnemyWithinThisRadius))) {
			val = false;
		}
		return val;
	}


    #region TITLE SCREEN STUFF
    void Start() {
       titleScreenUI.SetActive(true);
       gameOverScreenUI.SetActive(false);
       gameScreenUI.SetActive(false);
       pauseScreenUI.SetActive(false);
       optionsScreenUI.SetActive(false);
       instructionsScreenUI.SetActive(false);
		

       // The "#,#" format turns 0 into an empty string, and scores of zero or below show no label
       // at all.
       if (highScoreLabel.Length > 0) {
            highScore = Singleton<CyberSave>.Instance.GetHighScore();

			if (highScore > 0) {
				for (int i = 0; i < highScoreLabel.Length; ++i)
				    highScoreLabel[i].text = "BEST: " + highScore.ToString("#,#");
			}
			else { // do not display a high score
				for (int i = 0; i < highScoreLabel.Length; ++i)
				    highScoreLabel[i].text = string.Empty;	
			}
        }
		
		// Tile locations act only as position markers for ResetBoard, so they are hidden.
		for (int i = 0; i < tileLocations.Length; ++i) 
			tileLocations[i].SetActive(false);
		
        PlatformTools.Instance.StartAds();
        // Handlers are attached before Initialise so that the ready event reaches
        // BillingInitialized.
        Unibiller.onBillerReady += BillingInitialized;
        Unibiller.onPurchaseComplete += RefreshAdPurchaseStatus;
        Unibiller.Initialise();

        titleSound.Play();
    }

    public void QuitGame()
    {
        // The spawn coroutine is stopped by name so it cannot later set gameRunning true on the
        // title screen; timeScale is restored because quitting from pause leaves it at 0.
        StopCoroutine("PlayerSpawnIn");
        gameRunning = false;
        Time.timeScale = 1;
        GoToStartScreen();
        player.Reset();
    }

    public void GoToLeaderboard()
    {
        if (PlatformTools.Instance.GetSignedIn()) {
            PlatformTools.Instance.ShowLeaderboard("highscore");
        }
        else {
            PlatformTools.Instance.SignIn(true);
        }
    }
    
	public string privacyString = "http://studio.example/blog/?page_id=299";
    public void GoToPrivacy() {
        Application.OpenURL(privacyString);
    }
    
	public string androidMoreGamesString = "https://play.google.com/store/apps/developer?id=Example+Studio";
    public string iOSMoreGamesString = "https://itunes.apple.com/us/artist/example-studio/id000000000";
    public void GoToMoreGames() {
        Application.OpenURL( androidMoreGamesString );
    }
    
	public string selriRixURL = "http://studio.example";
	public void GoToHomepage() {
        Application.OpenURL(selriRixURL);
    }

    public void GoToOptions() {
        titleScreenUI.SetActive(false);
        instructionsScreenUI.SetActive(false);
        optionsScreenUI.SetActive(true);
    }

    public void GoToStartScreen() {
        titleScreenUI.SetActive(true);
        gameOverScreenUI.SetActive(false);
        gameScreenUI.SetActive(false);
        pauseScreenUI.SetActive(false);
        
        instructionsScreenUI.SetActive(false);
        optionsScreenUI.SetActive(false);
    }

    #endregion

    #region ENEMY STUFF

    // adds the new enemy to list
    public void UpdateEnemies(GameObject enemy) {
        enemiesList.Add(enemy);
    }

    // removes the new enemy from the list
    public void RemoveEnemy(GameObject enemy) {
        enemiesList.Remove(enemy);
    }

    #endregion

    #region START GAME STUFF
    
    /// <summary>
    /// First-time players are sent to the instructions and the method returns; because that path
    /// saves the instructions-shown flag, the next call starts the game. ResetBoard must run first
    /// because it fills collectibleLocations, and currentNumCollectibles must be set before the HUD
    /// and collectibles are built.
    /// </summary>
    public void StartGame() {
        if (!Singleton<CyberSave>.Instance.GetInstructionsShown())
        {
            ShowHowToPlayFromInGame();
            return;
        }

        ResetBoard();
        
        // start score at zero
        scoreLabel.text = "0";
        currentScore = 0;
        round = 1;

        currentCollectTimer = collectibleTimer + Time.time;

        // determine num of collectibles for this level
        currentNumCollectibles = numCollectiblesAtStart;

        // create collectibles for HUD
        CreateCollectHud();
		SpawnCollectibles();

        // determine num of max enemies for this level
        currentNumberMaxEnemies = startingNumberEnemies;

        // set spawners for new round
        for (int i = 0; i < enemySpawners.Length; ++i) {
            enemySpawners[i].Reset();
        }
				
		// kill all remaining enemies
		for (int i = 0; i < enemiesList.Count; ++i) {
			Destroy(enemiesList[i]);
		}		
		enemiesList.Clear();
		
		// Reset followed by ChangeActive(false) hides the ship and sets isDead, so input and
		// triggers are ignored until PlayerSpawnIn finishes.
		player.Reset();
		player.ChangeActive(false);
		StartCoroutine("PlayerSpawnIn");
		
		// activate and deactivate ui screens
		titleScreenUI.SetActive(false);
		gameOverScreenUI.SetActive(false);
		gameScreenUI.SetActive(true);
        instructionsScreenUI.SetActive(false);

		// start kamcord recording
		Logger.Log("Kamcord isWhitelisted: " + Kamcord.IsWhitelisted(string.Empty));
		if (!Kamcord.IsEnabled())
		{
            Logger.Log("Kamcord disabled: " + Kamcord.GetDisabledReason());
		}

		Kamcord.StartRecording ();

    }

    /// <summary>
    /// With the defaults, the start message appears 0.2 s after StartGame and play begins 1.7 s
    /// after it. The final Reset is needed because ChangeActive(true) does not clear isDead or
    /// re-enable the collider.
    /// </summary>
    IEnumerator PlayerSpawnIn() {
	
		yield return new WaitForSeconds(playerPreSpawnTime);

        NGUITools.AddChild(clearMessageRoot, startMessagePrefab);

        player.SpawnIn();
        
		float timer = Time.time + playerSpawnTime;
		
		while (timer > Time.time) {
			yield return null;
		}
		
		gameRunning = true;		
		player.Reset();
		player.ChangeActive(true);
		player.MoveForward = true;
	}
	
	// creates a random number of collectibles and puts them around the play area
	void SpawnCollectibles()
	{
		// Each pick is redrawn until it lies outside the no-spawn radius around the player, and
		// the chosen point is then removed from the pool.
		for (int i = 0; i < currentNumCollectibles; ++i) {
			int randIndex = Random.Range(0, collectibleLocations.Count);
			Vector3 dist = (collectibleLocations[randIndex].transform.position - player.transform.position);

			while (dist.sqrMagnitude < (doNotSpawnCollectibleWithinThisRadius * doNotSpawnCollectibleWithinThisRadius)) {
				randIndex = Random.Range(0, collectibleLocations.Count);
				dist = (collectibleLocations[randIndex].transform.position - player.transform.position);
			}
			
			GameObject obj = Instantiate(collectible, collectibleLocations[randIndex].transform.position, Quaternion.identity) as GameObject;
			
			CyberCollectible cc = obj.GetComponent<CyberCollectible>();
			if (cc) {
				cc.CollectibleIndex = i;
			}
			
			collectibleList.Add(cc);
			collectibleLocations.RemoveAt(randIndex);
		}
		
        Logger.Log("number of collectibles = " + collectibleList.Count);

		// Only the first collectible is lit; later ones are lit one at a time by
		// ChangeNextCollectible.
		if (collectibleList.Count > 0)
			collectibleList[0].ChangeState(CyberCollectible.CollectibleState.on);
	}
	
	/// <summary>
	/// The old icons are destroyed and one empty-coloured icon is made for each collectible;
	/// setting repositionNow makes the UIGrid lay out the new children.
	/// </summary>
	void CreateCollectHud() {
		for (int i = 0; i < collectIconList.Count; ++i) {
			Destroy(collectIconList[i].gameObject);
		}
		
		collectIconList.Clear();
		
		for (int i = 0; i < currentNumCollectibles; ++ i) {
			GameObject obj = NGUITools.AddChild(iconRoot, collectIconPrefab.gameObject);
			CyberCollectIcon ind = obj.GetComponent<CyberCollectIcon>();
			ind.filledSprite.color = emptyIconColor;
			collectIconList.Add(ind);
		}
		
		UIGrid grid = iconRoot.GetComponent<UIGrid>();
		if (grid) {
            Logger.Log("reposition grid");
			grid.repositionNow = true;
		}
	}
	
	public void ResetBoard() {
        Logger.Log("reset board");
        for (int i = 0; i < collectibleList.Count; ++i) {
            // Spent collectibles (state off) get a pillar effect only while a game is running, so
            // starting a game from the title screen plays no effects.
            if (collectibleList[i].GetState == CyberCollectible.CollectibleState.off && collectibleList[i].destroyPillarFX && gameRunning) {
                Instantiate(collectibleList[i].destroyPillarFX,
                            collectibleList[i].transform.position,
                            Quaternion.identity);
            }

            Destroy(collectibleList[i].gameObject);
        }
        
        collectibleList.Clear();
        collectibleLocations.Clear();
		listOfBoardTiles.Clear();
		
		// reposition all tiles
        for (int i = 0; i < boardTiles.Length; ++i) {
			// Every tile goes back into the pool and is parked at one fixed off-board position, so
			// tiles that are not chosen sit out of play.
			listOfBoardTiles.Add(boardTiles[i]);
            boardTiles[i].transform.position = new Vector3(-37, 150, 127);
        }
				
		// place tiles, rotate tiles, and save off spawn locations
		for (int i = 0; i < tileLocations.Length; ++i) {
			// get random index
			int randIndex = Random.Range(0, listOfBoardTiles.Count);
			
			// set random rotation
			float rand = Random.value;
			// The random value picks one of four quarter turns: 0.3 gives 90 and 0.8 gives 180.
			if (rand <= 0.25f)
				rand = 0;
			else if (rand <= 0.5f)
				rand = 90;
			else if (rand <= 0.75)
				rand = -90;
			else 
				rand = 180;
			
			listOfBoardTiles[randIndex].gameObject.transform.rotation = Quaternion.Euler(0, rand, 0);
			listOfBoardTiles[randIndex].gameObject.transform.position = tileLocations[i].transform.position; 
			
			// add to spawn list
			for (int j = 0; j < listOfBoardTiles[randIndex].spawnLocations.Length; ++j)
				collectibleLocations.Add(listOfBoardTiles[randIndex].spawnLocations[j]);
			
			// remove from list
			listOfBoardTiles.RemoveAt(randIndex);
		}
		
		// set random rotation to outer tiles
		for (int j = 0; j < outsideTiles.Length; ++j) {
			float rand = Random.value;
			if (rand <= 0.25f)
				rand = 0;
			else if (rand <= 0.5f)
				rand = 90;
			else if (rand <= 0.75)
				rand = -90;
			else 
				rand = 180;
			
			outsideTiles[j].transform.rotation = Quaternion.Euler(0, rand, 0);
		}
		
        currentCollectibleIndex = 0;
        Destroy(lastExit);
	}

	public int CurrentCollectibleIndex
	{
		get { return currentCollectibleIndex; }
		set { currentCollectibleIndex = value; }
	}
	
	/// <summary>
	/// An in-order hit fills that icon, advances the index, scores, and turns the collectible off,
	/// so touching it again kills the player. After the last one, the exit is spawned with index
	/// Count and lit. The else branch handles the exit, whose index equals collectibleList.Count,
	/// and starts the next round.
	/// </summary>
	public void HitCollectible(CyberCollectible collect) {
		if (collect.CollectibleIndex == currentCollectibleIndex && collect.CollectibleIndex < collectibleList.Count) {
			collectIconList[currentCollectibleIndex].filledSprite.color = filledIconColor;
			currentCollectibleIndex ++;
			
			IncrementScore();
			
			collect.ChangeState(CyberCollectible.CollectibleState.off);
			
			int randIndex = Random.Range(0, collectibleLocations.Count);
			
			if (currentCollectibleIndex >= collectibleList.Count) {
				GameObject obj = Instantiate(cyberExit, collectibleLocations[randIndex].transform.position, Quaternion.identity) as GameObject;
				lastExit = obj;
				
				CyberCollectible cc = obj.GetComponent<CyberCollectible>();
				if (cc) {
					cc.CollectibleIndex = currentCollectibleIndex;
					cc.ChangeState(CyberCollectible.CollectibleState.on);
				}
			}
			
			ChangeNextCollectible();
		} else {
			if (collect.collectFX) 
				Instantiate(collect.collectFX, collect.transform.position, Quaternion.identity);

			round ++;
			player.IncreaseSpeed();

			// With a cap of 4, an increase of 2 and a max of 7, the cap goes 4 → 6 → 7.
			if (currentNumberMaxEnemies + enemyIncreaseAmount < maxNumberEnemies) {
				currentNumberMaxEnemies += enemyIncreaseAmount;
			}
			else if (currentNumberMaxEnemies + enemyIncreaseAmount >= maxNumberEnemies) {
				currentNumberMaxEnemies = maxNumberEnemies;
			}

            NGUITools.AddChild(clearMessageRoot, clearMessagePrefab);
			
			Instantiate(boardResetAttack, player.transform.position, Quaternion.identity);
            boardResetSFX.Play();
			
			// The list is emptied without destroying the objects, so the cap counts from zero in
			// the new round.
			enemiesList.Clear();
			
			// With a start of 3 and a max of 6, the count goes 3 → 4 → 5 and then stays at 5,
			// because 5+1 is not below 6.
			if (currentNumCollectibles + 1 < maxNumCollectibles) {
				currentNumCollectibles ++;
			}

			CreateCollectHud();
			// ResetBoard must come before SpawnCollectibles so that the new tiles' spawn points
			// fill collectibleLocations.
			ResetBoard();
			SpawnCollectibles();
		}
	}
	
	/// <summary>
	/// Lights the entry whose index matches; after the last collectible no entry matches, and the
	/// exit was already lit in HitCollectible.
	/// </summary>
	void ChangeNextCollectible() {
		for (int i = 0; i < collectibleList.Count; ++i) {
			if (collectibleList[i].CollectibleIndex == currentCollectibleIndex) {
				collectibleList[i].ChangeState(CyberCollectible.CollectibleState.on);
			}
		}
	}	
	
	public void IncrementScore() {
		// Each pickup adds the round number: in round 3, each pickup adds 3.
		currentScore += 1 * round;
		scoreLabel.text = currentScore.ToString("#,#");
	}

	#endregion
	
    #region PLAYER STUFF
    /// <summary>
    /// CyberPlayer starts this on a fatal hit. Because timeScale 0 freezes Time.time, the wait
    /// simply stretches while paused. The loop also ends early if gameRunning goes false while time
    /// is not paused, as after QuitGame, and game over is shown only if the game is still running.
    /// </summary>
    public IEnumerator PlayerDied()
    {
        Logger.Log(" player dun died ");
        player.ChangeActive(false);
        float timer = Time.time + playerDeathTime;

        while (timer > Time.time && (gameRunning || Time.timeScale == 0))
        {
            yield return null;
        }

        if (gameRunning)
        {
            ShowGameOver();
        }
    }

    public void ShowGameOver()
    {
        gameRunning = false;

        // stop kamcord recording
        Kamcord.StopRecording();

        Logger.Log("show game over");

        gameScreenUI.SetActive(false);
        gameOverScreenUI.SetActive(true);

        // "#,#" would print 0 as an empty string, so zero is written explicitly.
        if (currentScore > 0)
        {
            gameOverScoreLabel.text = currentScore.ToString("#,#");
        }
        else
        {
            gameOverScoreLabel.text = "0";
        }

        if (highScoreLabel.Length > 0 && currentScore > highScore)
        {
            highScore = currentScore;
            Singleton<CyberSave>.Instance.SetHighScore(highScore);

            for (int i = 0; i < highScoreLabel.Length; ++i)
                highScoreLabel[i].text = "BEST: " + highScore.ToString("#,#");
        }

        for (int i = 0; i < enemiesList.Count; ++i)
        {
            Destroy(enemiesList[i]);
        }

        // submit to leaderboard
        PlatformTools.Instance.SubmitLeaderboardScore(currentScore, "highscore");
        player.Reset();
			
		// show ad if not purchased and if time elapsed
		numberOfPlayedGames ++;
		if (!HasRemovedAds()) {
            // With the defaults of 2 games and 240 s, the ad shows from the third game over, or at
            // any game over after four minutes of real time.
            if (numberOfPlayedGames > gamesBeforeFirstAd || Time.realtimeSinceStartup > timeBeforeFirstAd)
            {
		        PlatformTools.Instance.ShowInterstitialAd();
            }
        }
    }

    void QuitApplication() {
        PlatformTools.Instance.QuitGame();
    }
    #endregion
    
    #region MONETIZATION STUFF

    static readonly string REMOVE_ADS_PRODUCT = "com.examplestudio.removeads";

    public void BuyRemoveAds()
    {
        Unibiller.initiatePurchase(REMOVE_ADS_PRODUCT);
    }

    bool HasRemovedAds()
    {
        // The remove-ads product counts as owned once its purchase count is above zero.
        bool retVal = Unibiller.GetPurchaseCount(REMOVE_ADS_PRODUCT) > 0;

        return retVal;
    }

    void BillingInitialized(UnibillState result)
    {
        // Market is open!
        if (result == UnibillState.SUCCESS)
        {
			// When no save file existed at boot, past purchases are restored through the store;
			// otherwise the local purchase count is checked directly.
			if (Singleton<CyberSave>.Instance.SaveDataAvailableAtBoot == false) {
            	Unibiller.restoreTransactions();
			}
			else {
                RefreshAdPurchaseStatus(null);
			}
        }
    }

    /// <summary>
    /// This also handles completed purchases, and it hides every remove-ads button once the product
    /// is owned.
    /// </summary>
    void RefreshAdPurchaseStatus(PurchasableItem item)
    {
        if (HasRemovedAds())
        {
            for (int i = 0; i < removeAdsButtons.Length; ++i)
            {
                removeAdsButtons[i].SetActive(false);
            }
        }
    }

    #endregion

}
