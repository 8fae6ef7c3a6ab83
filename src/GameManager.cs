/*
 * Runs one play session across scenes. Awake sets up audio, language, purchases, the parsed level
 * JSON, saved player data, analytics, energy and social sign-in. For each level, InitializeGame
 * either sends the player to level selection or finds the scene's canvases and weather, attaches a
 * GameScript and calls PrepareGame. GameIsPrepared then shows the canvas and starts play. When a
 * level ends, gameFinished records results, saves, and either re-enters InitializeGame or, after a
 * world's last level, shows the world-finished screen and waits for OnNextWorld. setGameState is
 * where canvases and screen-awake follow state changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using SimpleJSON;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Held in mCurrentGameState; setGameState only acts on GameRunning, GamePaused and
    /// ShowWorldFinished, while None is assigned directly when leaving for level selection.
    /// </summary>
    public enum GameState
    {
        None, GamePreparing, GameRunning, GamePaused, ShowWorldFinished
    }

    private GameState mCurrentGameState;

    private Animator mGameCanvasAnimator;

    /// <summary>
    /// Found by name under the Canvases object each time InitializeGame gets past its energy and
    /// star checks.
    /// </summary>
    [HideInInspector]
    public Canvas mGameCanvas;
    /// <summary>
    /// Cached from the game canvas; while it is null, InitializeGame looks it and the three weather
    /// objects up again, which is why OnLevelsButtonPressed clears it before a scene change.
    /// </summary>
    private GameCanvasScript mGameCanvasScript;
    [HideInInspector]
    public Canvas mPausedGameCanvas;
    [HideInInspector]
    public Canvas mWorldFinishedCanvas;

    [HideInInspector]
    public GameObject dragonGameObject;
    [HideInInspector]
    public Animator dragonPoofAnimation;
    [HideInInspector]
    public Animator dragonRockPoofAnimation;

    /// <summary>
    /// Set to true by OnLevelsButtonPressed just before the level selection scene loads.
    /// </summary>
    public bool backFromGame = false;
    /// <summary>
    /// Becomes true when leaving for level selection with the energy system enabled and zero lives
    /// left.
    /// </summary>
    public bool needToShowEnergyPopup = false;
	/// <summary>
	/// Set when the last level of a world is locked because the world's star total is below that
	/// level's minStars.
	/// </summary>
	public bool needToShowNoEnoughStarsPopup = false;

    /// <summary>
    /// Zero-based level inside currentWorld; -1 means no level is selected, as after
    /// OnLevelsButtonPressed.
    /// </summary>
    [HideInInspector]
    public int currentLevelInWorld = -1;
    [HideInInspector]
    public int currentWorld = -1;

	[HideInInspector]
	public PopupMessageScript mPopupMessageScript;
    private bool mShowLooseLifeAnimation = false;

	private PlayerDataVO mPlayerData;
    /// <summary>
    /// Parsed once in Awake from the levelData text resource.
    /// </summary>
    public JSONNode levelsDefinition;

    private GameScript mGameScript;

    /// <summary>
    /// Looked up by name in InitializeGame, hidden at each level start and when a world is
    /// finished, and turned on by MakeFloorChecking.
    /// </summary>
    public GameObject mWeatherDustStorm;
    public GameObject mWeatherRain;
    public GameObject mWeatherSnow;

    public LevelDataVO currentLevelData;

    /// <summary>
    /// Protected, so code outside the class hierarchy cannot create it with new.
    /// </summary>
    protected GameManager() {}

    public void Initialize()
    {
    }

    public GameState gameState
    {
        get { return mCurrentGameState; }
    }

    /// <summary>
    /// Flattens world and level into one zero-based index, or -1 if either is unset; if
    /// NUM_OF_LEVELS_IN_WORLD were 4, world 2 level 3 would give 2*4+3 = 11.
    /// </summary>
    public int absoluteLevelIndex
    {
        get
        {
            if (currentWorld == -1 || currentLevelInWorld == -1)
            {
                return -1;
            }
            return currentWorld * Constants.NUM_OF_LEVELS_IN_WORLD + currentLevelInWorld;
        }
    }

    public PlayerDataVO playerData
    {
        get { return mPlayerData; }
    }

    private int _totalLevelNumOfStas;
    public int totalLevelNumOfStas
    {
        get { return _totalLevelNumOfStas; }
        set { _totalLevelNumOfStas = value; }
    }

    private int _currentLevelNumOfStars;

    public int currentLevelNumOfStars
    {
        get
        {
            return _currentLevelNumOfStars;
        }
        // Every assignment, even of an unchanged value, logs and fires EVENT__STARS_COUNT_CHANGE
        // with the new count.
        set
        {
            _currentLevelNumOfStars = value;
            Debug.Log("currentLevelNumOfStars: " + _currentLevelNumOfStars);
            EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__STARS_COUNT_CHANGE, _currentLevelNumOfStars);
        }
    }

    /// <summary>
    /// Spawned when a world is finished and destroyed at the start of the next InitializeGame.
    /// </summary>
    private GameObject mFireworks;
    /// <summary>
    /// True only after the last level of the last world is won; OnNextWorld then goes to level
    /// selection instead of starting a level.
    /// </summary>
    private bool gameCompleted;

    #region Initialize Game Manager

    /// <summary>
    /// One-time setup; mPlayerData must exist before LoadData fills it, and the automatic sign-in
    /// check reads the loaded settings.
    /// </summary>
    void Awake()
    {
        Debug.Log("Device model: " + SystemInfo.deviceModel);
        Debug.Log("Language: " + Application.systemLanguage);

        AudioManager.Instance.Initialize();

        Application.targetFrameRate = 60;

        LangScript.setLanguage(Application.systemLanguage.ToString());

        GeneralUtilsScript.SetScreenAwake(false);

        // initialize IAP
        MyIAPManager.Instance.Initialize();

        // load levels data from JSON file
        TextAsset levelJSonAsset = (TextAsset)Resources.Load("levelData", typeof(TextAsset));
        levelsDefinition = JSON.Parse(levelJSonAsset.text);
        Debug.Log("Number of levels in game: " + levelsDefinition["levels"].Count);

        // create data structures
        currentLevelData = new LevelDataVO();

        mCurrentGameState = GameState.None;

        mPlayerData = new PlayerDataVO();
        // With nothing saved, the freshly constructed PlayerDataVO is kept as is.
        LoadData();

        AnalyticsUtils.Instance.StartSession();

        EnergySystemUtilsScript.Instance.Initialize();

        // init social services
        GooglePlayGames.PlayGamesPlatform.Activate();

        if (mPlayerData.general.signinToSocialAutomatically)
        {
            SocialServicesHelper.Instance.SignIn();
        }

        // Runs as a coroutine, so the server update spans frames instead of blocking Awake.
        StartCoroutine(ServerUtilsScript.Instance.UpdataDataFromServer());
    }

    /// <summary>
    /// Sets up one level. It clears leftover fireworks and enters GamePreparing. With no lives
    /// left, or a locked last level, it returns to level selection. Otherwise it wires scene
    /// objects, hides all canvases and asks GameScript to prepare; GameIsPrepared is the later step
    /// that shows the canvas and starts play.
    /// </summary>
    public void InitializeGame(bool takeOffOneLive, CheckPointDataVO checkPoint)
    {
        if (mFireworks != null)
        {
            UnityEngine.Object.Destroy(mFireworks);
            mFireworks = null;
        }

        setGameState(GameState.GamePreparing);

        // With the energy system enabled and no lives left, the player is sent back to level
        // selection instead of playing.
        if (!playerData.energySystem.enabled || playerData.energySystem.currentCount > 0)
        {
            // check if the player can play in the current level according to minStars
            bool isCurrentLevelIsLastInWorld = (currentLevelInWorld == (Constants.NUM_OF_LEVELS_IN_WORLD - 1));
            // Compared only when the level is the last in its world; for example, a world star
            // total of 20 against a minStars of 24 blocks play.
            int minStarsToPlayCurrentLevel = Singleton<GameManager>.Instance.playerData.worldsInfo[currentWorld].levels[currentLevelInWorld].minStars;
            bool needToShowStarsPopup = isCurrentLevelIsLastInWorld && (GeneralUtilsScript.GetStarsForWorld(currentWorld) < minStarsToPlayCurrentLevel);
            if (needToShowStarsPopup)
            {
                // show no enough stars popup;
                needToShowNoEnoughStarsPopup = true;
                OnLevelsButtonPressed();
                return;
            }

            // Dragon references are kept between levels and are only searched for while unset.
            if (dragonGameObject == null)
            {
                dragonGameObject = GameObject.Find("Dragon");
                dragonPoofAnimation = GameObject.Find("poof_animation").GetComponent<Animator>();
                dragonRockPoofAnimation = GameObject.Find("rock_poof").GetComponent<Animator>();
            }

            // A new GameScript is attached for every level; gameFinished destroys the previous one
            // before InitializeGame runs again.
            mGameScript = GameObject.Find("GameScene").AddComponent<GameScript>();
                        
            // Canvases are matched by exact GameObject name; a name not found leaves that field at
            // whatever it held before.
            Canvas[] canvasArray = GameObject.Find("Canvases").GetComponentsInChildren<Canvas>();
            for (int i = 0; i < canvasArray.Length; i++)
            {
                if (canvasArray[i].name == "GameCanvas")
                {
                    mGameCanvas = canvasArray[i];
                }
                else if (canvasArray[i].name == "PausedGameCanvas")
                {
                    mPausedGameCanvas = canvasArray[i];
                }
                else if (canvasArray[i].name == "WorldFinishedCanvas")
                {
                    mWorldFinishedCanvas = canvasArray[i];
                }
            }

            // The weather objects are fetched in this same branch, so they are refreshed whenever
            // the canvas script is.
            if (mGameCanvasScript == null)
            {
                mGameCanvasScript = mGameCanvas.GetComponentInChildren<GameCanvasScript>();

                mWeatherDustStorm = GameObject.Find("Weather_DustStorm");
                mWeatherRain   = GameObject.Find("Weather_Rain");
                mWeatherSnow   = GameObject.Find("Weather_Snow");
            }

            // Every level starts with all weather hidden; MakeFloorChecking turns effects on by
            // floor.
            mWeatherDustStorm.SetActive(false);
            mWeatherRain.SetActive(false);
            mWeatherSnow.SetActive(false);

            mGameCanvasAnimator = GameObject.Find("GameCanvas").GetComponent<Animator>();

            // All three canvases stay hidden while the level prepares.
            mGameCanvas.enabled = false;
            mPausedGameCanvas.enabled = false;
            mWorldFinishedCanvas.enabled = false;

            mGameCanvasScript.HideTimeOverText();

            mGameScript.PrepareGame(checkPoint);
            // After PrepareGame, which reads the new level's time limit.
            mGameCanvasScript.UpdateCanvasData();
        }
        else
        {
            OnLevelsButtonPressed();
        }
    }

    public void ShowTimeOverText()
    {
        mGameCanvasScript.ShowTimeOverText();
    }

    /// <summary>
    /// Shows the game canvas, starts GameScript and plays the level-name slide; entering
    /// GameRunning also hides the world-finished canvas and keeps the screen awake.
    /// </summary>
    public void GameIsPrepared()
    {
        mGameCanvas.enabled = true;
        mGameScript.StartGame();
        mGameCanvasAnimator.Play("LevelNameSlideAnimation");

        setGameState(GameState.GameRunning);
    }

    #endregion

    /// <summary>
    /// Serializes all player data to an XML string and stores it locally; called after every
    /// finished level and when resuming from pause.
    /// </summary>
    public void SaveData()
    {
        Debug.Log("Saving data");
        string dataStr = mPlayerData.ConvertToXMLStr();
        LocalStorage.SavePlayerData(dataStr);
    }

    public void LoadData()
    {
        Debug.Log("Loading data");
        string savedData = LocalStorage.LoadPlayerData();
        // An empty saved string counts as no save.
        if (savedData.Length > 0)
        {
             mPlayerData.LoadFromString(savedData);
        }
    }

    /// <summary>
    /// Handles a level's end. It destroys the level's GameScript and records shield explosions and
    /// rate-us counters. On a win it keeps the best star count, advances the level, handles world
    /// completion and reports achievements. On a loss with looseLife, it takes one life unless the
    /// full version is unlocked. It then saves and, unless a world was just finished, calls
    /// InitializeGame again.
    /// </summary>
    public void gameFinished(bool isWinner, bool looseLife, int numOfStars, CheckPointDataVO checkPoint, int numOfExplotionsWithShield)
    {
        // Stays true unless a world was just finished; when false, InitializeGame is not called
        // here and the world-finished screen waits for OnNextWorld.
        bool nextWorld = true;

        Destroy(mGameScript);

        playerData.worldsInfo[currentWorld].levels[currentLevelInWorld].explodeWithShield += numOfExplotionsWithShield;

        playerData.rateUsSystem.numOfGamesSinceLastShown++;
        playerData.rateUsSystem.lastGameWon = isWinner;

        if (isWinner)
        {
            gameCompleted = false;

            // Records whether this win started from a checkpoint.
            playerData.worldsInfo[currentWorld].levels[currentLevelInWorld].usedCheckpoint = (checkPoint==null) ? false : true;

			// update stars num
            if (numOfStars > playerData.worldsInfo[currentWorld].levels[currentLevelInWorld].numOfStars)
            {
                // Only a better result overwrites the stored stars; stored 2 and a new 1 keeps 2.
                playerData.worldsInfo[currentWorld].levels[currentLevelInWorld].numOfStars = numOfStars;
            }

            // Winning the last level (index NUM_OF_LEVELS_IN_WORLD - 1) makes this equal the
            // count, so it wraps to 0 below and the world-complete branch runs.
            currentLevelInWorld++;
            if (currentLevelInWorld == Constants.NUM_OF_LEVELS_IN_WORLD)
            {
                nextWorld = false;
                currentLevelInWorld = 0;

                // play world complete sound
                AudioManager.Instance.stopGameScreenMusic();
                AudioManager.Instance.stopEarthquakeSound();
                AudioManager.Instance.stopRingOfFireSound();
                AudioManager.Instance.playWorldCompleteMusic();

                // Fireworks are placed 15 units ahead of the main camera, then lowered 18 units.
                mFireworks = Instantiate((GameObject)Resources.Load("Fireworks"));
                mFireworks.transform.position = Camera.main.transform.position + (Camera.main.transform.forward * 15.0f); 
                mFireworks.transform.position = new Vector3(mFireworks.transform.position.x, mFireworks.transform.position.y - 18, mFireworks.transform.position.z);
                // The dragon switches to its fly animation with gravity off for the world-complete
                // scene.
                dragonGameObject.GetComponent<Animator>().Play("fly");
                dragonGameObject.GetComponent<Rigidbody>().useGravity = false;

                // replace weather
                mWeatherDustStorm.SetActive(false);
                mWeatherRain.SetActive(false);
                mWeatherSnow.SetActive(false);

                // show world complete screen
                setGameState(GameState.ShowWorldFinished);

                // Runs before currentWorld is advanced below.
                mWorldFinishedCanvas.gameObject.GetComponent<WorldFinishCanvas>().UpdateCanvasData();

                // After the last world, currentWorld is left unchanged and gameCompleted is set;
                // otherwise the next world begins at level 0.
                if (currentWorld + 1 == Constants.NUM_OF_WORLDS)
                {
                    gameCompleted = true;
                }
                else
                {
                    currentWorld++;
                }
            }

            // Marks the level now pointed to as started; skipped after the final world, since no
            // next level exists.
            if (!gameCompleted)
            {
                playerData.worldsInfo[currentWorld].levels[currentLevelInWorld].started = true;
            }

            // These two achievement checks only run when NUM_OF_LEVELS_IN_WORLD is 4, and each is
            // skipped once its flag in playerData.achievements is set.
            if (Constants.NUM_OF_LEVELS_IN_WORLD == 4)
            {
                if (playerData.worldsInfo[3].levels[Constants.NUM_OF_LEVELS_IN_WORLD - 1].started && !Singleton<GameManager>.Instance.playerData.achievements.reachedLevel60)
                {
                    SocialServicesHelper.Instance.MarkAchievment(Constants.ACHIEVMENT_SUPER_DRAGON__ID, 1);
                }
                if (playerData.worldsInfo[3].levels[6].numOfStars == 3 && !Singleton<GameManager>.Instance.playerData.achievements.allStar)
                {
                    SocialServicesHelper.Instance.MarkAchievment(Constants.ACHIEVMENT_ALL_STAR__ID, 100);
                }
            }
            if (playerData.worldsInfo[1].levels[11].started && !Singleton<GameManager>.Instance.playerData.achievements.completeLevel27WithoutScratch)
            {
                SocialServicesHelper.Instance.MarkAchievment(Constants.ACHIEVMENT_WITHOUT_A_SCRATCH__ID, 100);
            }
            if (!Singleton<GameManager>.Instance.playerData.achievements.explodeWithShield)
            {
                // Progress is reported as the value of GetTotalExplodeWithSheild.
                SocialServicesHelper.Instance.MarkAchievment(Constants.ACHIEVMENT_EXPLOSION_MASTER__ID, playerData.GetTotalExplodeWithSheild());
            }

            // The leaderboard gets the star total after every win.
            SocialServicesHelper.Instance.UpdateLeaderboardData(playerData.GetTotalNumberOfStars());
        }
        else if (looseLife && !Singleton<GameManager>.Instance.playerData.general.fullVersionUnlocked)
        {
            // decrease number of lives
            EnergySystemUtilsScript.Instance.decreaseLives(1);

            mGameCanvasAnimator.Play("LiveDecreaseAnimation");
        }

        // Saved before InitializeGame, which may leave the scene through OnLevelsButtonPressed.
        SaveData();

        if (nextWorld)
        {
            // On a loss currentLevelInWorld was not advanced, so the same level restarts with the
            // checkpoint passed along.
            InitializeGame(!isWinner, checkPoint);
        }
    }

    #region Game state

    /// <summary>
    /// Applies the canvas and screen-awake changes for a new state, then records it; setting the
    /// current state again does nothing. GamePreparing changes nothing visible, Paused to Running
    /// hides the pause canvas, and Running to ShowWorldFinished swaps the game canvas for the
    /// world-finished one.
    /// </summary>
    public void setGameState(GameState newGameState)
    {
        if (mCurrentGameState != newGameState)
        {
            switch (newGameState)
            {
                case GameState.GamePreparing:

                    break;

                case GameState.GameRunning:

                    if (mCurrentGameState == GameState.GamePaused)
                    {
                        mPausedGameCanvas.enabled = false;
                    }

                    mWorldFinishedCanvas.enabled = false;
                    mGameCanvas.enabled = true;

                    // The screen is kept awake only while playing; pausing releases it.
                    GeneralUtilsScript.SetScreenAwake(true);

                    break;
                
                case GameState.GamePaused:

                    mPausedGameCanvas.enabled = true;

                    GeneralUtilsScript.SetScreenAwake(false);

                    break;

                case GameState.ShowWorldFinished:
                    mGameCanvas.enabled = false;
                    mWorldFinishedCanvas.enabled = true;
                    break;
            }
            mCurrentGameState = newGameState;
        }
    }

    #endregion

    #region Game Options Canvas Events

    /// <summary>
    /// GameScript resumes before the state change re-enables the game canvas.
    /// </summary>
    public void OnPlayButtonPressed()
    {
        mGameScript.ResumeGame();
        setGameState(GameState.GameRunning);
    }

    /// <summary>
    /// Keeps this manager alive across the scene load, sets backFromGame and the energy popup flag,
    /// and resets state and indices to unset. It sets the state directly, bypassing setGameState,
    /// so no canvas is touched. It then restores normal time, stops looping sounds and loads level
    /// selection.
    /// </summary>
    public void OnLevelsButtonPressed()
    {
        DontDestroyOnLoad(gameObject);
        backFromGame = true;
        needToShowEnergyPopup = playerData.energySystem.enabled && playerData.energySystem.currentCount == 0;
        mCurrentGameState = GameState.None;
        currentLevelInWorld = -1;
        currentWorld = -1;
        // Cleared so the next InitializeGame looks up the new scene's canvas script and weather
        // objects.
        mGameCanvasScript = null;
        AudioManager.Instance.stopRingOfFireSound();
        AudioManager.Instance.stopEarthquakeSound();
        Time.timeScale = 1;
        SceneManager.LoadScene("LevelSelectionScene");
    }

    public void OnGamePause()
    {
        mGameScript.PauseGame();
        setGameState(GameState.GamePaused);
    }

    /// <summary>
    /// Resumes play and enters GameRunning before ending the level through GameScript.EndGame with
    /// both flags false.
    /// </summary>
    public void OnGameRestart()
    {
        Debug.Log("User restarted game");

        mGameScript.ResumeGame();

        setGameState(GameState.GameRunning);

        mGameScript.EndGame(false, false);
    }

    #endregion

    #region Canvas Events

    public void OnShowLevelNameAnimationFinished()
    {
        mGameScript.OnShowLevelNameAnimationFinished();
    }

    #endregion

    #region Unity Events

    /// <summary>
    /// In Unity the Escape key also receives the Android back button; the toggle goes through the
    /// scene script, so its audio handling runs too.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onBackPressed();
        }
    }

    void onBackPressed()
    {
        if (mCurrentGameState == GameState.GamePaused)
        {
            GameObject.Find("GameScene").GetComponent<GameSceneMainScript>().OnPlayButtonPressed();
        }
        else if (mCurrentGameState == GameState.GameRunning)
        {
            GameObject.Find("GameScene").GetComponent<GameSceneMainScript>().OnGamePause();
        }
    }

    /// <summary>
    /// Going to the background during play pauses the same way; returning does not resume on its
    /// own.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            if (mCurrentGameState == GameState.GameRunning)
            {
                GameObject.Find("GameScene").GetComponent<GameSceneMainScript>().OnGamePause();
            }
        }
    }

    #endregion

    public void ShowBrokenGlassImage(bool bShow)
    {
        mGameCanvasScript.ShowBrokenGlassImage(bShow);
    }

    public void MakeStarCollectAnimation(GameObject starGameObject)
    {
        mGameCanvasScript.MakeStarCollectAnimation(starGameObject);
    }

    /// <summary>
    /// Takes the floor reached. Each weather effect, and the building fall, starts once the floor
    /// reaches its configured start floor; a value of 0 or less means never. For example,
    /// startRainFloor 5 turns rain on at floor 5, and later calls leave it on.
    /// </summary>
    public void MakeFloorChecking(int floorIndex)
    {
        if (currentLevelData.startDustFloor > 0 && floorIndex >= currentLevelData.startDustFloor && !mWeatherDustStorm.activeSelf)
        {
            // show dust storm
            mWeatherDustStorm.SetActive(true);
        }
        if (currentLevelData.startRainFloor > 0 && floorIndex >= currentLevelData.startRainFloor && !mWeatherRain.activeSelf)
        {
            // show rain storm
            mWeatherRain.SetActive(true);
        }
        if (currentLevelData.startSnowFloor > 0 && floorIndex >= currentLevelData.startSnowFloor && !mWeatherSnow.activeSelf)
        {
            // show snow storm
            mWeatherSnow.SetActive(true);
        }
        if (currentLevelData.startFallFloor > 0 && floorIndex >= currentLevelData.startFallFloor && !mGameScript.IsBuildingFalling())
        {
            // show block falling
            mGameScript.StartBuildingFalling();
        }
    }

    /// <summary>
    /// Continues from the world-finished screen; gameFinished already advanced currentWorld and
    /// reset the level to 0, so InitializeGame starts the new world's first level.
    /// </summary>
    public void OnNextWorld()
    {
        if (gameCompleted)
        {
            // this is the last world
            OnLevelsButtonPressed();
        }
        else
        {
            Singleton<GameManager>.Instance.InitializeGame(false, null);
        }
    }
}
