/*
 * Runs one level of a game played on a spiral of tiles around a central tower, with positions
 * given as an angle around the vertical axis (x = sin·radius, z = cos·radius). Awake caches scene
 * objects. PrepareGame reads the level's JSON into GameManager.currentLevelData, builds floors and
 * tiles, and places the character on the start or checkpoint tile. StartGame starts the countdown.
 * OnShowLevelNameAnimationFinished subscribes the event handlers and lets Update run. From then
 * on, handlers for collisions, input and animation ends change shared fields, and Update reads
 * them each frame to move the character, hazards and camera. EndGame unsubscribes, and
 * MakeGameEndArrangments tears the level down and reports stars and checkpoint to the GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

public class GameScript : MonoBehaviour
{
    /// <summary>
    /// Seconds without running or jumping before the animator's idle flag is set; Update adds frame
    /// time to the counter and running frames zero it first.
    /// </summary>
    private static float TIME_FOR_GETTING_INTO_IDLE = 4f;

    private GameObject mBackgroundNear;
    private GameObject mBackgroundFar;
    private GameObject mGround;
    private Rigidbody dragonRigidbody;
    private SkinnedMeshRenderer dragonMainMesh;
    private Animator mCharacterAnimator;
    private Animator mGameCanvasAnimator;
    private Camera followCamera;
    /// <summary>
    /// Holds every particle system found anywhere under the character, collected when an explosion
    /// child exists; all of them play when a bomb is touched without the dome.
    /// </summary>
    private ParticleSystem[] mExplotionParticleSystems;
    /// <summary>
    /// Set by the first log crash and left set for the rest of the run; while true, Update skips
    /// movement and input and the camera stops following, so the character flies toward a fixed
    /// camera.
    /// </summary>
    private bool mCharacterHitLog;
    /// <summary>
    /// Set while the character rides a tile whose movement type is Right. Update then shifts the
    /// character by that tile's angle change since the last frame, using the next two fields.
    /// </summary>
    private bool mOnSideMovingTapper;
    private TaperScript mSideMovingTaperScript;
    private float mSideMovingTaperPreiviousAngle;
    /// <summary>
    /// Character angle around the tower in radians. Running right lowers it and running left raises
    /// it, and Update rebuilds the character's x and z from it every frame.
    /// </summary>
    private float mCurrentCharacterAnglePosition;
    /// <summary>
    /// Angle correction still to apply. Update eases it to zero at twice the frame time while
    /// moving the character one frame time the other way, so a value of 0.4 shifts the character by
    /// about 0.2 radians over 0.2 seconds.
    /// </summary>
    private float mNeedToAdjustAngle;
    /// <summary>
    /// Angle stored at the end of the previous frame. The difference from the current angle drives
    /// the background and ground rotation.
    /// </summary>
    private float mPreviousCharacterAnglePosition;
    /// <summary>
    /// Bombs and balls absorbed by the dome; passed to gameFinished at the end.
    /// </summary>
    private int mNumOfExplotionsWithShield;
    /// <summary>
    /// Floor number derived from the character's height each frame; a change from the last frame's
    /// value calls MakeFloorChecking.
    /// </summary>
    private int mCurrentCharacterFloor;
    private int mLastCharacterFloor;
    /// <summary>
    /// Running count of tiles across the whole level, used to give each tile holder a unique name.
    /// </summary>
    private int totalTapersCreated;
    private CharacterRunningState mCharacterRunningState;
    private bool mIsCharacterDead;
    private float mIdleTimeCounter;
    private GameObject towerGameObject;
    /// <summary>
    /// Rolling balls and their phase data; every access in this class except pause and resume goes
    /// through badBallListLock.
    /// </summary>
    private List<BadBallInfo> badBallsList;
    private Gyroscope gyroscope;
    /// <summary>
    /// Extra camera height built up from the gyroscope's x rotation rate and clamped to the range 0
    /// to 2.
    /// </summary>
    private float gyroscopeDeltaX;
    private GameObject dragonGameObject;
    /// <summary>
    /// Set once by EndGame. It blocks a second end and switches Update from gameplay to the end
    /// walk-off motion.
    /// </summary>
    public bool bGameHasEnded;
    /// <summary>
    /// Ghost records registered by onGhostCreated; UpdateGhosts moves the ones in the Chasing
    /// state.
    /// </summary>
    private List<TaperGhostParamsVO> mGhostsList;
    /// <summary>
    /// Live fireballs from ghosts and spitters, each with its own lifetime counter; removed when
    /// the counter runs out or at teardown.
    /// </summary>
    private List<TaperFireSpitterParamsVO> mFireballs;
    /// <summary>
    /// Latest checkpoint snapshot, either passed into PrepareGame or taken by
    /// onCharacterTouchCheckpoint. It is handed back only on a loss that costs a life.
    /// </summary>
    private CheckPointDataVO mCheckpoint;
    /// <summary>
    /// When set, Update sinks the tower a little every frame and jitters it sideways.
    /// </summary>
    private bool mBBuildingFalling;
    /// <summary>
    /// Time of the last jumper touch. Landing events within 0.05 seconds of it do not clear the
    /// jump flag, so the jumper tile's own contact does not cancel the launch.
    /// </summary>
    private float mLastJumperTouchTime;
    /// <summary>
    /// Set on entering a trigger tile's volume. It stops running in the facing direction until the
    /// character turns around or leaves the volume.
    /// </summary>
    private bool mCharacterIsBlocked;
    /// <summary>
    /// True while the on-screen right or left button holds the run; releasing either arrow key
    /// clears both.
    /// </summary>
    private bool mRightUIButtonIsPressed;
    private bool mLeftUIButtonIsPressed;
    private DragonResize mDragonResize;
    /// <summary>
    /// Tiles whose fire spitter, log or movement is tied to a nonzero trigger index;
    /// OnTriggerElement asks each of them to react to a fired index.
    /// </summary>
    private List<TaperParamsVO> mTriggerList;
    /// <summary>
    /// Time of the last jump. Update clears a jump flag that has stayed on for more than 2.5
    /// seconds after it.
    /// </summary>
    private float mLastJumpTimeForWatchdog;
    /// <summary>
    /// Update does no gameplay until the level-name animation has ended.
    /// </summary>
    private bool mShowLevelAnimationFinished;
    /// <summary>
    /// Seconds left. HandleGameTimer counts it down, timer items raise it, and checkpoints store
    /// it.
    /// </summary>
    private int mGameTimeCounter;
    private Coroutine mTimerRoutine;
    private float mGameStartTime;
    /// <summary>
    /// Facing decides the character's rotation, which side a block applies to, and the side of the
    /// rock poof.
    /// </summary>
    private bool mIsCharacterFacingRight = true;
    private Object badBallListLock = new Object();
    private FastForward mFastForward = new FastForward();
    private ProtectiveDome mProtectiveDome = new ProtectiveDome();
    private CharacterWinGameAnimation mCharacterWinGameAnimation = new CharacterWinGameAnimation();

    /// <summary>
    /// Caches scene objects and the character's components. The loop checks direct children by
    /// name: the explosion child causes the full particle list to be collected, the dome child is
    /// wired to the dome helper, and a mesh child is kept so it can be hidden on death. The
    /// gyroscope is used only if the device has one and the player enabled it, and it stays
    /// disabled until the intro ends.
    /// </summary>
    private void Awake()
    {
        badBallsList = new List<BadBallInfo>();
        mBackgroundNear = GameObject.Find("BackgroundNear");
        mBackgroundFar = GameObject.Find("BackgroundFar");
        towerGameObject = GameObject.Find("towerGameObject");
        followCamera = Camera.main;

        GameManager gameManager = Singleton<GameManager>.Instance;
        dragonGameObject = gameManager.dragonGameObject;
        gameManager.dragonPoofAnimation.gameObject.SetActive(false);
        gameManager.dragonRockPoofAnimation.gameObject.SetActive(false);

        dragonRigidbody = dragonGameObject.GetComponent<Rigidbody>();
        dragonRigidbody.useGravity = true;
        mCharacterAnimator = dragonGameObject.GetComponent<Animator>();
        mGameCanvasAnimator = GameObject.Find("GameCanvas").GetComponent<Animator>();

        for (int i = 0; i < dragonGameObject.transform.childCount; i++)
        {
            GameObject child = dragonGameObject.transform.GetChild(i).gameObject;
            if (child.name == "ExplosionMobile")
            {
                // Searches the whole character hierarchy, not just this child.
                mExplotionParticleSystems = dragonGameObject.GetComponentsInChildren<ParticleSystem>();
            }
            else if (child.name == "ProtectiveDome")
            {
                mProtectiveDome.domeObject = child;
                mProtectiveDome.animator = child.GetComponent<Animator>();
                // The state setter deactivates the dome object and stops its sound, so domeObject
                // has to be assigned before this line.
                mProtectiveDome.state = ProtectiveDome.ProtectiveDomeState.Disabled;
            }
            else if (child.name == "Object002")
            {
                dragonMainMesh = child.GetComponent<SkinnedMeshRenderer>();
            }
        }

        mGround = GameObject.Find("Ground");
        mDragonResize = new DragonResize();
        mTriggerList = new List<TaperParamsVO>();

        if (SystemInfo.supportsGyroscope && gameManager.playerData.general.gyroEnabled)
        {
            gyroscope = Input.gyro;
        }
    }

    /// <summary>
    /// Resets per-run state, loads the level node into currentLevelData and builds the tower, then
    /// places the character. With a checkpoint, it restores size, start tile, facing, remaining
    /// time, collected items and vanished tiles. Without one, the character starts big at the
    /// level's start index with the full time limit. If the level node is missing, it logs and
    /// returns before GameIsPrepared.
    /// </summary>
    public void PrepareGame(CheckPointDataVO lastCheckPoint)
    {
        mCharacterHitLog = false;
        mIsCharacterDead = false;
        mCharacterIsBlocked = false;
        mRightUIButtonIsPressed = false;
        mLeftUIButtonIsPressed = false;
        mIdleTimeCounter = 0f;
        mLastJumperTouchTime = 0f;
        mBBuildingFalling = false;
        mNumOfExplotionsWithShield = 0;
        mShowLevelAnimationFinished = false;
        mCurrentCharacterFloor = 0;
        mLastCharacterFloor = 0;
        mLastJumpTimeForWatchdog = 0f;

        GameManager gameManager = Singleton<GameManager>.Instance;
        gameManager.totalLevelNumOfStas = 0;
        gameManager.currentLevelNumOfStars = 0;
        mGhostsList = new List<TaperGhostParamsVO>();
        mFireballs = new List<TaperFireSpitterParamsVO>();
        dragonRigidbody.useGravity = true;
        gameManager.ShowBrokenGlassImage(false);

        // Puts the tower back at the origin under the scene root, so sinking offsets from a
        // previous run do not carry over.
        towerGameObject.transform.localPosition = Vector3.zero;
        towerGameObject.transform.parent = GameObject.Find("GameScene").transform;

        JSONNode levelNode = GeneralUtilsScript.GetLevelNode(gameManager.absoluteLevelIndex);
        if (levelNode == null)
        {
            Debug.LogError("level data not found");
            return;
        }

        var levelData = gameManager.currentLevelData;
        levelData.floorHeight = levelNode["floorHeight"].AsFloat;
        levelData.taperPerFloor = levelNode["taperPerFloor"].AsInt;
        levelData.taperHeight = levelNode["taperHeight"].AsFloat;
        levelData.taperDepth = levelNode["taperDepth"].AsFloat;
        levelData.tapersRadius = levelNode["tapersRadius"].AsFloat;
        levelData.cylinderSize = levelNode["cylinderSize"].AsFloat;
        levelData.cameraXZ = levelNode["cameraXZ"].AsFloat;
        levelData.cameraY = levelNode["cameraY"].AsFloat;
        levelData.startIndex = levelNode["startIndex"].AsInt;
        // The tiles climb one floor per full turn, so this is the rise per radian; with
        // floorHeight 6 it is about 0.955. Ghosts and fireballs use it to follow the spiral.
        levelData.heightPerAngle = levelData.floorHeight / (Mathf.PI * 2f);
        levelData.levelTheme = (LevelDataVO.LevelTheme)levelNode["theme"].AsInt;
        levelData.startRainFloor = levelNode["startRainFloor"].AsInt;
        levelData.startSnowFloor = levelNode["startSnowFloor"].AsInt;
        levelData.startDustFloor = levelNode["startDustFloor"].AsInt;
        levelData.startFallFloor = levelNode["startFallFloor"].AsInt;
        levelData.buildingFallSpeed = levelNode["buildingFallSpeed"].AsFloat;
        levelData.timeLimit = levelNode["timeLimit"].AsInt;

        // If the facingRight value parses as a JSON object, facing right is set to true; otherwise
        // the value is read as a boolean.
        JSONClass facingRightObject = levelNode["facingRight"].AsObject;
        if (facingRightObject == null)
        {
            levelData.facingRight = levelNode["facingRight"].AsBool;
        }
        else
        {
            levelData.facingRight = true;
        }

        // A regular polygon with n sides whose centre-to-side distance is r has sides
        // 2·r·tan(π/n). The outer edge uses radius plus half the depth and the inner edge radius
        // minus half the depth. With 12 tiles, radius 2 and depth 1, tan 15° ≈ 0.268, so the long
        // side ≈ 1.34 and the short side ≈ 0.80.
        float sideFactor = Mathf.Tan(Mathf.PI / levelData.taperPerFloor);
        levelData.tapperWidthLongSide = 2f * (levelData.tapersRadius + levelData.taperDepth / 2f) * sideFactor;
        levelData.tapperWidthShortSide = 2f * (levelData.tapersRadius - levelData.taperDepth / 2f) * sideFactor;

        JSONNode floorsNode = levelNode["floors"];
        int numOfFloors = floorsNode.Count;
        Debug.Log("numOfFloors: " + numOfFloors);
        levelData.floors = new List<FloorDataVO>();
        // addFloor both names tiles with this count and increments it, so it must start at zero
        // here.
        totalTapersCreated = 0;
        for (int floorIndex = 0; floorIndex < numOfFloors; floorIndex++)
        {
            GameObject floorGameObject = new GameObject();
            floorGameObject.name = "floor" + floorIndex;
            floorGameObject.transform.parent = towerGameObject.transform;
            // Floors hang under the tower object, so sinking the tower moves every tile with it.
            levelData.floors.Add(addFloor(floorGameObject, floorsNode[floorIndex], floorIndex));
        }
        Debug.Log("Total stars for level: " + gameManager.totalLevelNumOfStas);

        GameObject towerExtras = new GameObject("towerExtras");
        towerExtras.transform.parent = towerGameObject.transform;
        // Adds extra shaft segments one floor below the first (index −1) and one above the last,
        // so the cylinder reaches past the tiles at both ends.
        addCylinderToBuilding(towerExtras, -1f);
        addCylinderToBuilding(towerExtras, numOfFloors).name = "towerTopCylinder";

        int theme = (int)levelData.levelTheme;
        GameObject towerTop = Instantiate((GameObject)Resources.Load("TowerTopWorld" + theme));
        towerTop.name = "towerTop";
        towerTop.transform.parent = towerExtras.transform;
        // The top model is scaled relative to a cylinder size of 2.5.
        towerTop.transform.localScale = towerTop.transform.localScale * levelData.cylinderSize / 2.5f;
        // Sets the top at floorHeight·(numOfFloors + 1); with 10 floors of height 6 that is y =
        // 66.
        towerTop.transform.position = new Vector3(0f, levelData.floorHeight + levelData.floorHeight * numOfFloors, 0f);

        mNeedToAdjustAngle = 0f;
        if (lastCheckPoint != null)
        {
            mDragonResize.state = lastCheckPoint.isBig ? DragonResize.State.Big : DragonResize.State.Small;
        }
        else
        {
            mDragonResize.state = DragonResize.State.Big;
        }

        // The starting scale is set directly with no transition. The camera factor matches the end
        // value UpdateDragonResize would reach: 1 when big, 0.9 when small.
        if (mDragonResize.state == DragonResize.State.Big)
        {
            dragonGameObject.transform.localScale = Vector3.one * DragonResize.MAX_SIZE;
            mDragonResize.cameraExtra = 1f;
        }
        else
        {
            dragonGameObject.transform.localScale = Vector3.one * DragonResize.MIN_SIZE;
            mDragonResize.cameraExtra = 0.9f;
        }

        // This index counts tiles across all floors, not within one floor.
        int startTaperIndex = levelData.startIndex;
        if (lastCheckPoint != null)
        {
            startTaperIndex = lastCheckPoint.taperIndex;
            mCheckpoint = lastCheckPoint;
            levelData.facingRight = mCheckpoint.isFacingRight;
            mGameTimeCounter = mCheckpoint.currentTimer;
            Debug.Log("Time left for this game: " + mGameTimeCounter + " seconds");
        }
        else
        {
            Debug.Log("There is time limit for this level: " + levelData.timeLimit + " seconds");
            mGameTimeCounter = levelData.timeLimit;
        }

        // Splits the level-wide index into floor and tile; with 12 tiles per floor, index 30 is
        // floor 2, tile 6. Every floor is built with taperPerFloor tiles, so floor 0's count holds
        // for all.
        int tapersInFloor = levelData.floors[0].taperParams.Length;
        TaperScript startTaper = levelData.floors[startTaperIndex / tapersInFloor].taperParams[startTaperIndex % tapersInFloor].taperScript;
        mPreviousCharacterAnglePosition = mCurrentCharacterAnglePosition = startTaper.angle;
        // Starts the character 0.2 above the tile so it drops onto it.
        dragonGameObject.transform.position = startTaper.gameObject.transform.position + Vector3.up * 0.2f;
        // Looks at the tower axis at its own height and then turns 90°, so the character faces
        // along the tangent; Update repeats this pair every frame.
        dragonGameObject.transform.LookAt(new Vector3(0f, dragonGameObject.transform.localPosition.y, 0f));
        dragonGameObject.transform.Rotate(Vector3.down, levelData.facingRight ? -90f : 90f);
        mIsCharacterFacingRight = levelData.facingRight;

        // Rewinds every tile to the checkpoint moment. isCollected is reset from the value frozen
        // when the checkpoint was taken, so items picked up later reappear. Tiles stored as
        // vanished start vanished. Coins collected before the checkpoint are counted again,
        // because the star counter was zeroed above. Checkpoint items are not re-applied, and the
        // start tile is marked as reached so standing on it does not save again.
        if (lastCheckPoint != null)
        {
            for (int floorIndex = 0; floorIndex < levelData.floors.Count; floorIndex++)
            {
                for (int taperIndex = 0; taperIndex < levelData.taperPerFloor; taperIndex++)
                {
                    TaperScript taperScript = levelData.floors[floorIndex].taperParams[taperIndex].taperScript;
                    mCheckpoint.itemParams[floorIndex, taperIndex].isCollected = mCheckpoint.itemParams[floorIndex, taperIndex].isCollectedForCheckpoint;
                    if (mCheckpoint.vanishedTapersIndex[floorIndex, taperIndex])
                    {
                        taperScript.MarkTaperAsVanished();
                    }
                    if (mCheckpoint.itemParams[floorIndex, taperIndex].itemType != TaperItemParamsVO.ItemType.CheckPoint)
                    {
                        taperScript.setItemParams(lastCheckPoint.itemParams[floorIndex, taperIndex]);
                        if (mCheckpoint.itemParams[floorIndex, taperIndex].itemType == TaperItemParamsVO.ItemType.Coin
                            && mCheckpoint.itemParams[floorIndex, taperIndex].isCollectedForCheckpoint)
                        {
                            gameManager.currentLevelNumOfStars++;
                        }
                    }
                }
            }
            startTaper.MarkCheckpointAsAlreadyReached();
        }

        mBackgroundNear.GetComponent<Renderer>().material = Resources.Load("near_background_world" + theme, typeof(Material)) as Material;
        mBackgroundFar.GetComponent<Renderer>().material = Resources.Load("far_background_world" + theme, typeof(Material)) as Material;

        // Resets the animator to standing idle with the hit, jump and idle flags cleared and speed
        // zero.
        mCharacterAnimator.Play("idle");
        mCharacterAnimator.SetBool("isGettingHit", false);
        mCharacterAnimator.SetBool("isJumping", false);
        mCharacterAnimator.SetTrigger("restart");
        mCharacterAnimator.SetBool("idle", false);
        mCharacterAnimator.SetFloat("speed", 0f);
        gameManager.GameIsPrepared();
    }

    /// <summary>
    /// Records the start time used for play time in analytics. The countdown coroutine runs only
    /// when the level has a positive time limit, and its handle is kept so EndGame can stop it.
    /// </summary>
    public void StartGame()
    {
        mIdleTimeCounter = 0f;
        gyroscopeDeltaX = 0f;
        mGameStartTime = Time.time;
        if (Singleton<GameManager>.Instance.currentLevelData.timeLimit > 0)
        {
            mTimerRoutine = StartCoroutine(HandleGameTimer());
            GameObject.Find("GameTimerText").GetComponent<Animator>().SetTrigger("TimerAnimation");
        }
        else
        {
            mTimerRoutine = null;
        }
        Singleton<AudioManager>.Instance.playGameScreenMusic();
        Singleton<AudioManager>.Instance.playRingOfFireSound();
        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(AnalyticsUtils.SCREEN_GAME);
        Singleton<AnalyticsUtils>.Instance.SendLevelStart(Singleton<GameManager>.Instance.absoluteLevelIndex);
    }

    /// <summary>
    /// Broadcasts the current value once, then once per second lowers it and broadcasts it unless
    /// the character is dead. The tick sound plays in the last TIME_FOR_TICK_COUNT seconds but not
    /// at zero. Because timer items add to the same counter, the loop simply runs longer.
    /// WaitForSeconds uses scaled time, so pausing with timeScale 0 freezes the countdown. If the
    /// counter is already 0 or less, the loop is skipped and time-over follows at once.
    /// </summary>
    private IEnumerator HandleGameTimer()
    {
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__GAME_TIME_TICK, mGameTimeCounter);
        while (mGameTimeCounter > 0)
        {
            yield return new WaitForSeconds(1f);
            mGameTimeCounter--;
            if (!mIsCharacterDead)
            {
                Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__GAME_TIME_TICK, mGameTimeCounter);
            }
            if (mGameTimeCounter <= AppConfigurationScript.TIME_FOR_TICK_COUNT && mGameTimeCounter > 0)
            {
                Singleton<AudioManager>.Instance.playClockTickSound();
            }
        }
        // Time-over kills the character through GotHit, the same path as a bomb, so the game ends
        // when the death animation finishes.
        if (!mIsCharacterDead)
        {
            Debug.Log("Time ended");
            Singleton<AudioManager>.Instance.playBuzzerSound();
            Singleton<GameManager>.Instance.ShowTimeOverText();
            GotHit();
        }
    }

    /// <summary>
    /// Gameplay in Update starts only after this runs, and the event handlers are subscribed here
    /// rather than in StartGame.
    /// </summary>
    public void OnShowLevelNameAnimationFinished()
    {
        registerToGameEvents();
        mShowLevelAnimationFinished = true;
        if (gyroscope != null)
        {
            gyroscope.enabled = true;
        }
    }

    /// <summary>
    /// Builds the one table of event names and handlers used for both subscribing and
    /// unsubscribing. Each call creates new delegates, but C# delegates for the same instance
    /// method on the same object compare equal, so the pairs match between the two calls.
    /// </summary>
    private Dictionary<string, UnityAction<object>> CreateGameEventHandlers()
    {
        return new Dictionary<string, UnityAction<object>>
        {
            { EventManagerScript.EVENT__TAPER_COLLISION, onTaperCollision },
            { EventManagerScript.EVENT__CHARACTER_COLLISION_WITH_BAD_BALL, onCharacterCollisionWithBadBall },
            { EventManagerScript.EVENT__ACTIVATE_PROTECTION_DOME, onActivateProtectionDome },
            { EventManagerScript.EVENT__CREATE_BAD_BALL, onCreateBadBall },
            { EventManagerScript.EVENT__DESTROY_BAD_BALL, onDestroyBadBall },
            { EventManagerScript.EVENT__BAD_BALL_REACH_EXIT, onBadBallReachExit },
            { EventManagerScript.EVENT__CHARACTER_HIT_LOG, onCharacterHitLog },
            { EventManagerScript.EVENT__CHARACTER_COLLECT_STAR, onCharacterCollectStar },
            { EventManagerScript.EVENT__CHARACTER_REACH_FLAG, onCharacterReachFlag },
            { EventManagerScript.EVENT__CHARACTER_TOUCH_BOMB, onCharacterTouchBomb },
            { EventManagerScript.EVENT__CHARACTER_HIT_FIREBALL, onCharacterHitFireball },
            { EventManagerScript.EVENT__CHARACTER_TOUCH_FAST_FORWARD, onCharacterTouchFastForward },
            { EventManagerScript.EVENT__CHARACTER_TOUCH_JUMPER, onCharacterTouchJumper },
            { EventManagerScript.EVENT__CHARACTER_TOUCH_GHOST, onCharacterTouchGhost },
            { EventManagerScript.EVENT__CHARACTER_TOUCH_CHECKPOINT, onCharacterTouchCheckpoint },
            { EventManagerScript.EVENT__CHARACTER_HIT_CAMERA, onCharacterHitCamera },
            { EventManagerScript.EVENT__CHARACTER_GO_RIGHT, onCharacterGoRight },
            { EventManagerScript.EVENT__CHARACTER_STOP, onCharacterStop },
            { EventManagerScript.EVENT__CHARACTER_GO_LEFT, onCharacterGoLeft },
            { EventManagerScript.EVENT__CHARACTER_JUMP, onCharacterJump },
            { EventManagerScript.EVENT__DEATH_ANIMATION_FINISHED, onDeathAnimationFinished },
            { EventManagerScript.EVENT__HIT_ANIMATION_FINISHED, onHitAnimationFinished },
            { EventManagerScript.EVENT__IDLE_ANIMATION_FINISHED, onIdleAnimationFinished },
            { EventManagerScript.EVENT__GHOST_CREATED, onGhostCreated },
            { EventManagerScript.EVENT__GHOST_FIRE_CREATED, onGhostFireCreated },
            { EventManagerScript.EVENT__FIRE_SPITTER_FIRE, onFireSpitterFire },
            { EventManagerScript.EVENT__CHARACTER_TRIGGER_TAPER_ENTER, OnCharacterTriggerTaperEnter },
            { EventManagerScript.EVENT__CHARACTER_TRIGGER_TAPER_EXIT, OnCharacterTriggerTaperExit },
            { EventManagerScript.EVENT__CHARACTER_RESIZE_BIG, OnCharacterResizeBig },
            { EventManagerScript.EVENT__CHARACTER_RESIZE_SMALL, OnCharacterResizeSmall },
            { EventManagerScript.EVENT__POOF_ANIMATION_FINISHED, OnPoofAnimationFinished },
            { EventManagerScript.EVENT__TRIGGER_ELEMENT, OnTriggerElement },
            { EventManagerScript.EVENT__TIMER_ITEM, OnTimerItem },
        };
    }

    private void registerToGameEvents()
    {
        foreach (KeyValuePair<string, UnityAction<object>> handler in CreateGameEventHandlers())
        {
            Singleton<EventManagerScript>.Instance.StartListening(handler.Key, handler.Value);
        }
    }

    private void unRegisterToGameEvents()
    {
        foreach (KeyValuePair<string, UnityAction<object>> handler in CreateGameEventHandlers())
        {
            Singleton<EventManagerScript>.Instance.StopListening(handler.Key, handler.Value);
        }
    }

    /// <summary>
    /// Builds one floor's data from its JSON node. Each feature list gives a 1-based tile number,
    /// under "i" or as a bare number for missing tiles and ball exits, which is turned into an
    /// array slot and attached to that tile's params. Entries past the end of the floor are
    /// skipped. Tiles with a nonzero trigger index for a spitter, log or movement join
    /// mTriggerList. Coins raise the level's star total. The method then sets tile heights, adds
    /// the floor's cylinder and creates every tile object linked to its params.
    /// </summary>
    private FloorDataVO addFloor(GameObject floorGameObject, JSONNode floorNode, int floorIndex)
    {
        Debug.Log("Adding floor (" + floorIndex + ")");
        var levelData = Singleton<GameManager>.Instance.currentLevelData;
        FloorDataVO floorData = new FloorDataVO(levelData.taperPerFloor);
        floorData.gameObject = floorGameObject;
        floorData.floorIndex = floorIndex;
        TaperParamsVO[] tapers = floorData.taperParams;

        JSONNode missingTiles = floorNode["missingTiles"];
        for (int i = 0; i < missingTiles.Count; i++)
        {
            // Tile numbers in the data start at 1, so entry 1 is array slot 0.
            int taperIndex = missingTiles[i].AsInt - 1;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].isMissing = true;
            }
        }

        JSONNode vanishTapers = floorNode["vanishTapers"];
        for (int i = 0; i < vanishTapers.Count; i++)
        {
            JSONNode node = vanishTapers[i];
            int taperIndex = node["i"].AsInt - 1;
            TaperVanishParamsVO vanishParams = new TaperVanishParamsVO(taperIndex);
            vanishParams.isVanish = true;
            vanishParams.vanishTime = node["vt"].AsFloat;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].vanishParams = vanishParams;
            }
        }

        JSONNode fireSpitters = floorNode["fireSpitter"];
        for (int i = 0; i < fireSpitters.Count; i++)
        {
            JSONNode node = fireSpitters[i];
            int taperIndex = node["i"].AsInt - 1;
            int triggerIndex = node["ti"].AsInt;
            float startDelay = node["sd"].AsFloat;
            TaperFireSpitterParamsVO fireSpitterParams = new TaperFireSpitterParamsVO(taperIndex);
            fireSpitterParams.isActive = true;
            fireSpitterParams.direction = (TaperFireSpitterParamsVO.Direction)node["dr"].AsInt;
            fireSpitterParams.interval = node["in"].AsFloat;
            fireSpitterParams.speed = node["sp"].AsFloat;
            fireSpitterParams.duration = node["du"].AsFloat;
            fireSpitterParams.triggerIndex = triggerIndex;
            fireSpitterParams.triggerInitialState = (TaperFireSpitterParamsVO.State)node["ts"].AsInt;
            fireSpitterParams.height = node["he"].AsFloat;
            fireSpitterParams.startDelay = startDelay;
            // The interval counter starts at the start delay rather than at the interval.
            fireSpitterParams.intervalTimeCounter = startDelay;
            // The list holds the tile's params object, and Contains keeps one entry per tile even
            // if several of its features are triggered.
            if (triggerIndex != 0 && !mTriggerList.Contains(tapers[taperIndex]))
            {
                mTriggerList.Add(tapers[taperIndex]);
            }
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].fireSpitterParams = fireSpitterParams;
            }
        }

        JSONNode ghosts = floorNode["ghost"];
        for (int i = 0; i < ghosts.Count; i++)
        {
            JSONNode node = ghosts[i];
            int taperIndex = node["i"].AsInt - 1;
            TaperGhostParamsVO ghostParams = new TaperGhostParamsVO(taperIndex);
            ghostParams.isActive = true;
            ghostParams.speed = node["sp"].AsFloat;
            ghostParams.creationTime = node["ct"].AsFloat;
            ghostParams.activeTime = node["at"].AsFloat;
            ghostParams.faceRight = node["fr"].AsBool;
            ghostParams.fireEnable = node["fe"].AsBool;
            ghostParams.fireInterval = node["fi"].AsFloat;
            ghostParams.fireSpeed = node["fs"].AsFloat;
            ghostParams.fireDuration = node["fd"].AsFloat;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].ghostParams = ghostParams;
            }
        }

        JSONNode triggers = floorNode["trigger"];
        for (int i = 0; i < triggers.Count; i++)
        {
            JSONNode node = triggers[i];
            int taperIndex = node["i"].AsInt - 1;
            TaperTriggerParamsVO triggerParams = new TaperTriggerParamsVO(taperIndex);
            triggerParams.isActive = true;
            triggerParams.triggerOnce = node["to"].AsBool;
            triggerParams.triggerHeight = node["th"].AsFloat;
            triggerParams.triggerIndex = node["ti"].AsInt;
            triggerParams.initiallyOn = node["io"].AsBool;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].triggerParams = triggerParams;
            }
        }

        JSONNode logs = floorNode["log"];
        for (int i = 0; i < logs.Count; i++)
        {
            JSONNode node = logs[i];
            int taperIndex = node["i"].AsInt - 1;
            int triggerIndex = node["ti"].AsInt;
            TaperLogParamsVO logParams = new TaperLogParamsVO(taperIndex);
            logParams.isActive = true;
            logParams.startMoveTime = node["smt"].AsFloat;
            logParams.height = node["he"].AsFloat;
            logParams.triggerIndex = triggerIndex;
            logParams.triggerInitialState = (TaperLogParamsVO.State)node["ts"].AsInt;
            if (triggerIndex != 0 && !mTriggerList.Contains(tapers[taperIndex]))
            {
                mTriggerList.Add(tapers[taperIndex]);
            }
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].logParams = logParams;
            }
        }

        JSONNode movingTapers = floorNode["movingTapers"];
        for (int i = 0; i < movingTapers.Count; i++)
        {
            JSONNode node = movingTapers[i];
            int taperIndex = node["i"].AsInt - 1;
            int triggerIndex = node["ti"].AsInt;
            TaperMoveParamsVO moveParams = new TaperMoveParamsVO(taperIndex, node["ty"].AsInt, node["st"].AsFloat);
            moveParams.moveTimeSec = node["mt"].AsFloat;
            moveParams.movementLength = node["ml"].AsFloat;
            moveParams.waitInTime = node["wi"].AsFloat;
            moveParams.waitOutTime = node["wo"].AsFloat;
            moveParams.mMoveDirection = (TaperUtils.MoveDirection)node["md"].AsInt;
            moveParams.triggerIndex = triggerIndex;
            moveParams.triggerInitialState = (TaperMoveParamsVO.State)node["ts"].AsInt;
            if (triggerIndex != 0 && !mTriggerList.Contains(tapers[taperIndex]))
            {
                mTriggerList.Add(tapers[taperIndex]);
            }
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].moveParams = moveParams;
            }
        }

        JSONNode elements = floorNode["elements"];
        for (int i = 0; i < elements.Count; i++)
        {
            JSONNode node = elements[i];
            int taperIndex = node["i"].AsInt - 1;
            TaperElementParamsVO elementParams = new TaperElementParamsVO(taperIndex, node["ty"].AsInt);
            elementParams.elementHeight = node["eh"].AsFloat;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].elementParams = elementParams;
            }
        }

        JSONNode ballEntries = floorNode["ballEntry"];
        for (int i = 0; i < ballEntries.Count; i++)
        {
            JSONNode node = ballEntries[i];
            int taperIndex = node["i"].AsInt - 1;
            TaperBallEnteryParamsVO ballEnterParams = new TaperBallEnteryParamsVO(taperIndex);
            ballEnterParams.isActive = true;
            ballEnterParams.creationIntervalMin = node["cimin"].AsFloat;
            ballEnterParams.creationIntervalMax = node["cimax"].AsFloat;
            ballEnterParams.speed = node["sp"].AsFloat;
            ballEnterParams.height = node["he"].AsFloat;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].ballEnterParams = ballEnterParams;
            }
        }

        JSONNode jumpers = floorNode["jumper"];
        for (int i = 0; i < jumpers.Count; i++)
        {
            int taperIndex = jumpers[i]["i"].AsInt - 1;
            TaperJumperParamsVO jumperParams = new TaperJumperParamsVO(taperIndex);
            jumperParams.isActive = true;
            jumperParams.jumpStreangh = jumpers[i]["js"].AsFloat;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].jumperParams = jumperParams;
            }
        }

        JSONNode fastForwards = floorNode["fastFoward"];
        for (int i = 0; i < fastForwards.Count; i++)
        {
            int taperIndex = fastForwards[i]["i"].AsInt - 1;
            TaperFastForwardParamsVO fastForwardParams = new TaperFastForwardParamsVO(taperIndex);
            fastForwardParams.isActive = true;
            fastForwardParams.duration = fastForwards[i]["dr"].AsFloat;
            fastForwardParams.speed = fastForwards[i]["sp"].AsFloat;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].fastForwardParams = fastForwardParams;
            }
        }

        JSONNode items = floorNode["items"];
        for (int i = 0; i < items.Count; i++)
        {
            JSONNode node = items[i];
            int taperIndex = node["i"].AsInt - 1;
            int itemType = node["ty"].AsInt;
            TaperItemParamsVO itemParams = new TaperItemParamsVO(taperIndex, itemType);
            itemParams.itemHeight = node["ih"].AsFloat;
            itemParams.timerValue = node["tv"].AsFloat;
            itemParams.protectiveDomeDuration = node["pdd"].AsInt;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].itemParams = itemParams;
                // Coins count toward the level's star total, which sets the denominator of the star
                // rating.
                if (itemParams.itemType == TaperItemParamsVO.ItemType.Coin)
                {
                    Singleton<GameManager>.Instance.totalLevelNumOfStas++;
                }
            }
        }

        // The height array needs one value per tile on the floor.
        for (int i = 0; i < levelData.taperPerFloor; i++)
        {
            tapers[i].height = floorNode["height"][i].AsFloat;
        }

        JSONNode ballExits = floorNode["ballExit"];
        for (int i = 0; i < ballExits.Count; i++)
        {
            int taperIndex = ballExits[i].AsInt - 1;
            if (taperIndex < tapers.Length)
            {
                tapers[taperIndex].isBallExit = true;
            }
        }

        addCylinderToBuilding(floorGameObject, floorIndex);

        // Both lines reduce to a per-tile rise of floorHeight·(n−2)/(n−1)², with taperHeight
        // cancelling out. With floorHeight 6 and 12 tiles, the first step is 6/11 ≈ 0.545 and the
        // rise is (6 − 0.545)/11 ≈ 0.496. The same value is recomputed for every floor, and
        // createTaperObject and createATapper need it before any tile is built.
        float firstHeightDifference = 2f * (((levelData.floorHeight + levelData.taperHeight + levelData.taperHeight) / 2f - levelData.taperHeight) / (levelData.taperPerFloor - 1));
        levelData.floorsHeightDifference = 2f * (((levelData.floorHeight + levelData.taperHeight * 2f - firstHeightDifference) / 2f - levelData.taperHeight) / (levelData.taperPerFloor - 1));
        // Slope of a tile's top in degrees: atan(rise / short width). With the rise 0.496 and
        // short width 0.80 above, that is about 31.8°.
        levelData.taperAngle = Mathf.Rad2Deg * Mathf.Atan(levelData.floorsHeightDifference / levelData.tapperWidthShortSide);

        // Creates each tile and links both ways: the params get the TaperScript, and the script
        // gets its angle, floor and params. The floor mesh's world height at build time is stored
        // as the moving tile's reference height.
        for (int taperIndex = 0; taperIndex < levelData.taperPerFloor; taperIndex++)
        {
            float angle;
            GameObject taperObject = createATapper(floorData, floorIndex, taperIndex, out angle);
            TaperScript taperScript = taperObject.GetComponentInChildren<TaperScript>();
            TaperParamsVO taperParams = tapers[taperIndex];
            taperParams.moveParams.taperAngle = angle;
            taperParams.moveParams.originalFloorHeight = taperScript.mTaperFloor.transform.position.y;
            taperScript.towerGameObject = towerGameObject;
            taperParams.taperScript = taperScript;
            taperScript.angle = angle;
            taperScript.floorIndex = floorIndex;
            taperScript.setTaperParams(taperParams);
            totalTapersCreated++;
        }
        return floorData;
    }

    /// <summary>
    /// Adds one tower segment. It is scaled cylinderSize wide and floorHeight/2 on Y, and centred
    /// at floorHeight·(index + 0.5): floor 2 with height 6 sits at y = 15, and index −1 at y = −3.
    /// The index is a float so the extra segment below floor 0 can use −1.
    /// </summary>
    private GameObject addCylinderToBuilding(GameObject floorGameObject, float floorIndex)
    {
        var levelData = Singleton<GameManager>.Instance.currentLevelData;
        GameObject cylinder = Instantiate((GameObject)Resources.Load("FloorCylinder"));
        cylinder.transform.parent = floorGameObject.transform;
        cylinder.transform.localScale = new Vector3(levelData.cylinderSize, levelData.floorHeight / 2f, levelData.cylinderSize);
        cylinder.transform.position = new Vector3(0f, levelData.floorHeight / 2f + levelData.floorHeight * floorIndex, 0f);
        int theme = (int)levelData.levelTheme;
        // Clears any rotation left after parenting.
        cylinder.transform.localEulerAngles = Vector3.zero;
        cylinder.GetComponent<Renderer>().material = Resources.Load("Tower/TowerCycleMatWorld" + theme, typeof(Material)) as Material;
        return cylinder;
    }

    /// <summary>
    /// Places tile i of a floor at angle −2π·i/n, so tile numbers advance in the same direction as
    /// running right; with 12 tiles, tile 3 is at −π/2. Height is (floor·n + i)·rise −
    /// taperHeight/2, so each tile sits one rise above the previous one across floor boundaries.
    /// Returns the holder object, and the angle goes out through the parameter.
    /// </summary>
    private GameObject createATapper(FloorDataVO floorData, int floorIndex, int taperIndex, out float angle)
    {
        var levelData = Singleton<GameManager>.Instance.currentLevelData;
        float fraction = (float)taperIndex / levelData.taperPerFloor;
        angle = -fraction * Mathf.PI * 2f;
        Vector3 position = new Vector3(
            Mathf.Sin(angle) * levelData.tapersRadius,
            (floorIndex * levelData.taperPerFloor + taperIndex) * levelData.floorsHeightDifference - levelData.taperHeight / 2f,
            Mathf.Cos(angle) * levelData.tapersRadius);

        GameObject taperObject = new GameObject("taperObject" + totalTapersCreated);
        taperObject.transform.parent = floorData.gameObject.transform;
        TaperScript taperScript = taperObject.AddComponent<TaperScript>();
        // A thin trigger box, taperDepth wide, half a unit tall and 0.1 deep, raised 0.25 so its
        // bottom sits at the holder's origin. TaperScript receives it with the tile mesh.
        BoxCollider triggerCollider = taperObject.AddComponent<BoxCollider>();
        triggerCollider.center = new Vector3(0f, 0.25f, 0f);
        triggerCollider.size = new Vector3(levelData.taperDepth, 0.5f, 0.1f);
        triggerCollider.isTrigger = true;

        GameObject taperFloor = createTaperObject(floorData, taperIndex);
        taperFloor.tag = Constants.TAG__TAPPER;
        taperFloor.name = "taperFloor";
        taperScript.setTaperFloorObject(taperFloor, triggerCollider);
        taperFloor.transform.parent = taperObject.transform;

        taperObject.transform.localPosition = position;
        // A Y rotation of the angle in degrees points the holder's forward axis outward from the
        // tower; the extra −90° turns it along the tangent.
        taperObject.transform.Rotate(Vector3.up, angle * Mathf.Rad2Deg - 90f);
        taperFloor.transform.localScale = Vector3.one;
        return taperObject;
    }

    /// <summary>
    /// Gameplay runs only while GameManager reports a running game, the character is active, the
    /// game has not ended and the intro has finished. Inside that block, everything up to the
    /// background rotation is skipped after a log crash, but balls and floor tracking keep
    /// updating. The gyroscope, camera or fall check, and end walk-off run outside the block in
    /// every state.
    /// </summary>
    private void Update()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        var levelData = gameManager.currentLevelData;

        if (gameManager.gameState == GameManager.GameState.GameRunning && dragonGameObject.activeInHierarchy && !bGameHasEnded && mShowLevelAnimationFinished)
        {
            // Watchdog for a jump that never landed: more than 2.5 seconds after the jump, the
            // flag is released so jumping is allowed again.
            if (Time.time - mLastJumpTimeForWatchdog > 2.5f && mCharacterAnimator.GetBool("isJumping"))
            {
                Debug.Log("Jump watchdog released jump");
                mCharacterAnimator.SetBool("isJumping", false);
            }

            if (!mCharacterHitLog)
            {
                float angleDelta = 0f;

                UpdateDragonResize();

                // The tower sinks by buildingFallSpeed/10 units per second; speed 5 gives 0.5 per
                // second. Each frame it gets a fresh random x and z offset of 0 to 0.02, replacing
                // the previous one.
                if (mBBuildingFalling)
                {
                    float shakeX = Random.Range(0f, 0.02f);
                    float shakeZ = Random.Range(0f, 0.02f);
                    towerGameObject.transform.localPosition = new Vector3(shakeX, towerGameObject.transform.localPosition.y - Time.deltaTime * levelData.buildingFallSpeed / 10f, shakeZ);
                }

                if (mNeedToAdjustAngle > 0f)
                {
                    mCurrentCharacterAnglePosition -= Time.deltaTime;
                    mNeedToAdjustAngle -= Time.deltaTime * 2f;
                    if (mNeedToAdjustAngle < 0f)
                    {
                        mNeedToAdjustAngle = 0f;
                    }
                }
                else if (mNeedToAdjustAngle < 0f)
                {
                    mCurrentCharacterAnglePosition += Time.deltaTime;
                    mNeedToAdjustAngle += Time.deltaTime * 2f;
                    if (mNeedToAdjustAngle > 0f)
                    {
                        mNeedToAdjustAngle = 0f;
                    }
                }

                // Carries the character by the ridden tile's angle change. If the character also
                // runs this frame, the running branch's delta already includes this shift, because
                // it compares against the angle stored last frame.
                if (mOnSideMovingTapper && !mIsCharacterDead)
                {
                    float taperDelta = mSideMovingTaperPreiviousAngle - mSideMovingTaperScript.angle;
                    mSideMovingTaperPreiviousAngle = mSideMovingTaperScript.angle;
                    mCurrentCharacterAnglePosition -= taperDelta;
                    angleDelta = taperDelta;
                }

                UpdateProtectiveDome();
                UpdateGhosts();
                UpdateFireballs();
                UpdateFastForward();

                // The Z key jumps through the same handler as the jump event.
                if (Input.GetKeyDown(KeyCode.Z))
                {
                    onCharacterJump(null);
                }

                bool allowedToRun = CheckIfCharacterAllowedToRun();
                bool rightKeyPressed = Input.GetKey(KeyCode.RightArrow);
                bool leftKeyPressed = Input.GetKey(KeyCode.LeftArrow);
                // Releasing either arrow key cancels any UI-held run as well and returns to Idle.
                bool arrowReleased = Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.RightArrow);
                if (arrowReleased)
                {
                    mRightUIButtonIsPressed = false;
                    mLeftUIButtonIsPressed = false;
                    mCharacterRunningState = CharacterRunningState.Idle;
                }

                // Near the end of a slowdown, once the speed is at or below the normal rate of 1,
                // pressing a direction ends fast-forward and keeps running that way.
                bool canStopSlowdown = mFastForward.state == FastForward.FastForwardState.SlowingDownToStop && mFastForward.speed <= 1f;
                if ((leftKeyPressed || mLeftUIButtonIsPressed) && canStopSlowdown)
                {
                    Debug.Log("Disabling FF slowdown because player pressed left arrow");
                    mFastForward.state = FastForward.FastForwardState.Disabled;
                    mCharacterRunningState = CharacterRunningState.RunningLeft;
                }
                else if ((rightKeyPressed || mRightUIButtonIsPressed) && canStopSlowdown)
                {
                    Debug.Log("Disabling FF slowdown because player pressed right arrow");
                    mFastForward.state = FastForward.FastForwardState.Disabled;
                    mCharacterRunningState = CharacterRunningState.RunningRight;
                }

                // A block applies only in the facing direction, so running the other way is still
                // possible and clears the block.
                bool blockedRight = mIsCharacterFacingRight && mCharacterIsBlocked;
                bool blockedLeft = !mIsCharacterFacingRight && mCharacterIsBlocked;

                // Any active fast-forward state forces running right, whatever the input, block or
                // allowedToRun says. Normal running moves 1 radian per second. Fast-forward moves
                // speed radians per second, and during the slowdown the speed drops by
                // slowdownPerTime each second, for example from 4 to 0 over 1 second.
                if (mFastForward.state != FastForward.FastForwardState.Disabled
                    || allowedToRun && !blockedRight && (rightKeyPressed || mCharacterRunningState == CharacterRunningState.RunningRight))
                {
                    if (mCharacterIsBlocked)
                    {
                        Debug.Log("character is unblocked because of moving right");
                        mCharacterIsBlocked = false;
                    }
                    mIdleTimeCounter = 0f;
                    mCharacterAnimator.SetBool("idle", false);
                    mIsCharacterFacingRight = true;
                    mCharacterAnimator.SetFloat("speed", 1f);
                    if (mFastForward.state == FastForward.FastForwardState.Enabled)
                    {
                        mCurrentCharacterAnglePosition -= Time.deltaTime * mFastForward.speed;
                    }
                    else if (mFastForward.state == FastForward.FastForwardState.SlowingDownToStop)
                    {
                        mFastForward.speed -= Time.deltaTime * mFastForward.slowdownPerTime;
                        mCurrentCharacterAnglePosition -= Time.deltaTime * mFastForward.speed;
                    }
                    else
                    {
                        mCurrentCharacterAnglePosition -= Time.deltaTime;
                    }
                    angleDelta = mPreviousCharacterAnglePosition - mCurrentCharacterAnglePosition;
                    mPreviousCharacterAnglePosition = mCurrentCharacterAnglePosition;
                }
                else if (allowedToRun && !blockedLeft && (leftKeyPressed || mCharacterRunningState == CharacterRunningState.RunningLeft))
                {
                    if (mCharacterIsBlocked)
                    {
                        Debug.Log("character is unblocked because of moving left");
                        mCharacterIsBlocked = false;
                    }
                    mIdleTimeCounter = 0f;
                    mCharacterAnimator.SetBool("idle", false);
                    mIsCharacterFacingRight = false;
                    mCharacterAnimator.SetFloat("speed", 1f);
                    mCurrentCharacterAnglePosition += Time.deltaTime;
                    angleDelta = mPreviousCharacterAnglePosition - mCurrentCharacterAnglePosition;
                    mPreviousCharacterAnglePosition = mCurrentCharacterAnglePosition;
                }
                else
                {
                    // Standing still keeps the angle and syncs the stored previous angle, so the
                    // next running frame's delta covers only that frame.
                    mCharacterAnimator.SetFloat("speed", 0f);
                    mPreviousCharacterAnglePosition = mCurrentCharacterAnglePosition;
                }

                // Running and jumping zero the counter, so this passes the limit only after more
                // than 4 seconds without either.
                mIdleTimeCounter += Time.deltaTime;
                if (mIdleTimeCounter > TIME_FOR_GETTING_INTO_IDLE)
                {
                    mIdleTimeCounter = 0f;
                    mCharacterAnimator.SetBool("idle", true);
                }

                // Only x and z come from the angle; y is left to the rigidbody, so gravity, jumps
                // and landings decide the height.
                dragonGameObject.transform.localPosition = new Vector3(
                    Mathf.Sin(mCurrentCharacterAnglePosition) * levelData.tapersRadius,
                    dragonGameObject.transform.localPosition.y,
                    Mathf.Cos(mCurrentCharacterAnglePosition) * levelData.tapersRadius);
                dragonGameObject.transform.LookAt(new Vector3(0f, dragonGameObject.transform.localPosition.y, 0f));
                dragonGameObject.transform.Rotate(Vector3.down, mIsCharacterFacingRight ? -90f : 90f);

                // The angle change is converted to degrees and negated. Each layer turns at its
                // own configured speed factor, which gives parallax as the character circles the
                // tower.
                if (angleDelta != 0f)
                {
                    float degrees = -angleDelta * Mathf.Rad2Deg;
                    mBackgroundNear.transform.Rotate(Vector3.forward, degrees * AppConfigurationScript.GAME_BACKGROUND_NEAR_SPEED);
                    mBackgroundFar.transform.Rotate(Vector3.forward, degrees * AppConfigurationScript.GAME_BACKGROUND_FAR_SPEED);
                    mGround.transform.Rotate(Vector3.up, degrees * AppConfigurationScript.GAME_GROUND_SPEED);
                }
            }

            UpdateBadBalls();

            mLastCharacterFloor = mCurrentCharacterFloor;
            // Floor = truncated height / floorHeight + 1: height 7 with floorHeight 6 gives 2.17,
            // so floor 2; anything from 0 up to floorHeight is floor 1.
            float characterFloor = dragonGameObject.transform.localPosition.y / levelData.floorHeight + 1f;
            mCurrentCharacterFloor = (int)characterFloor;
            if (mLastCharacterFloor != mCurrentCharacterFloor)
            {
                gameManager.MakeFloorChecking(mCurrentCharacterFloor);
            }
        }

        if (gyroscope != null)
        {
            // The tilt rate is integrated at double strength per second and clamped to 0 to 2,
            // then added to the camera height.
            gyroscopeDeltaX += gyroscope.rotationRate.x * Time.deltaTime * 2f;
            gyroscopeDeltaX = Mathf.Clamp(gyroscopeDeltaX, 0f, 2f);
        }

        if (!bGameHasEnded)
        {
            // Above −0.55 the camera follows: its x and z are the character's scaled by cameraXZ
            // and the size factor, so with cameraXZ 2 it sits twice as far from the axis on the
            // same side, cameraY plus the gyro amount higher, looking at the character.
            bool aboveGround = dragonGameObject.transform.position.y > -0.55f;
            if (aboveGround && !mCharacterHitLog)
            {
                Vector3 dragonPosition = dragonGameObject.transform.position;
                float cameraY = dragonPosition.y + levelData.cameraY + gyroscopeDeltaX;
                followCamera.transform.position = new Vector3(
                    dragonPosition.x * levelData.cameraXZ * mDragonResize.cameraExtra,
                    cameraY,
                    dragonPosition.z * levelData.cameraXZ * mDragonResize.cameraExtra);
                followCamera.transform.LookAt(dragonPosition);
            }
            else if (!mCharacterHitLog && !mIsCharacterDead)
            {
                Debug.Log("Character is falling");
                mIsCharacterDead = true;
                if (mProtectiveDome.state != ProtectiveDome.ProtectiveDomeState.Disabled)
                {
                    mProtectiveDome.state = ProtectiveDome.ProtectiveDomeState.Disabled;
                }
                gameManager.dragonPoofAnimation.gameObject.SetActive(true);
                Singleton<AudioManager>.Instance.playBurnedSound();
                dragonMainMesh.enabled = false;
                dragonRigidbody.useGravity = false;
                dragonRigidbody.velocity = Vector3.zero;
            }
        }

        // After EndGame, the character turns 90° per second and walks 0.5 units per second along
        // its forward axis. After 2 seconds, by then turned 180° and 1 unit away, it calls
        // MakeGameEndArrangments as a win.
        if (bGameHasEnded)
        {
            mCharacterWinGameAnimation.timeCounter += Time.deltaTime;
            dragonGameObject.transform.Rotate((mIsCharacterFacingRight ? Vector3.down : Vector3.up) * Time.deltaTime * mCharacterWinGameAnimation.rotationPerTime);
            dragonGameObject.transform.Translate(dragonGameObject.transform.forward * Time.deltaTime * mCharacterWinGameAnimation.distancePerTime, Space.World);
            if (mCharacterWinGameAnimation.timeCounter >= CharacterWinGameAnimation.ANIMATION_TIME)
            {
                MakeGameEndArrangments(true, false);
            }
        }
    }

    /// <summary>
    /// Counts the counter down from transitionTime (0.5 s). When shrinking, progress falls from 1
    /// to 0, so size = 0.7·progress + 1.3 goes from 2 to 1.3 and the camera factor from 1.0 to 0.9;
    /// halfway, with the counter at 0.25, the size is 1.65 and the factor 0.95. Growing mirrors
    /// this with progress = 1 − counter/transition. The state flips to Small or Big in the frame
    /// the counter passes zero.
    /// </summary>
    private void UpdateDragonResize()
    {
        if (mDragonResize.state == DragonResize.State.GettingSmall)
        {
            mDragonResize.timeCounter -= Time.deltaTime;
            if (mDragonResize.timeCounter < 0f)
            {
                mDragonResize.timeCounter = 0f;
                mDragonResize.state = DragonResize.State.Small;
            }
            float progress = mDragonResize.timeCounter / mDragonResize.transitionTime;
            mDragonResize.cameraExtra = 0.9f + progress / 10f;
            float size = (DragonResize.MAX_SIZE - DragonResize.MIN_SIZE) * progress + DragonResize.MIN_SIZE;
            dragonGameObject.transform.localScale = new Vector3(size, size, size);
        }
        else if (mDragonResize.state == DragonResize.State.GettingBig)
        {
            mDragonResize.timeCounter -= Time.deltaTime;
            if (mDragonResize.timeCounter < 0f)
            {
                mDragonResize.timeCounter = 0f;
                mDragonResize.state = DragonResize.State.Big;
            }
            float progress = 1f - mDragonResize.timeCounter / mDragonResize.transitionTime;
            mDragonResize.cameraExtra = 1f - (1f - progress) / 10f;
            float size = (DragonResize.MAX_SIZE - DragonResize.MIN_SIZE) * progress + DragonResize.MIN_SIZE;
            dragonGameObject.transform.localScale = new Vector3(size, size, size);
        }
    }

    /// <summary>
    /// Advances the dome through its states; each state change reloads the counter in the setter.
    /// Fade-in counts up to 1 second, Running counts down from runningTime − 5, Warning lasts 3
    /// seconds and FadeOut 1 second, so runningTime 10 gives 1 + 5 + 3 + 1 = 10 seconds. If
    /// runningTime is under 5, Running ends on its first frame.
    /// </summary>
    private void UpdateProtectiveDome()
    {
        if (mProtectiveDome.state == ProtectiveDome.ProtectiveDomeState.Disabled)
        {
            return;
        }

        if (mProtectiveDome.state == ProtectiveDome.ProtectiveDomeState.FadeIn)
        {
            mProtectiveDome.durationCounter += Time.deltaTime;
            if (mProtectiveDome.durationCounter >= 1f)
            {
                mProtectiveDome.state = ProtectiveDome.ProtectiveDomeState.Running;
            }
        }
        else if (mProtectiveDome.state == ProtectiveDome.ProtectiveDomeState.Running)
        {
            mProtectiveDome.durationCounter -= Time.deltaTime;
            if (mProtectiveDome.durationCounter <= 0f)
            {
                mProtectiveDome.state = ProtectiveDome.ProtectiveDomeState.Warning;
            }
        }
        else if (mProtectiveDome.state == ProtectiveDome.ProtectiveDomeState.Warning)
        {
            mProtectiveDome.durationCounter -= Time.deltaTime;
            if (mProtectiveDome.durationCounter <= 0f)
            {
                mProtectiveDome.state = ProtectiveDome.ProtectiveDomeState.FadeOut;
            }
        }

        // A separate if, not an else, so a dome entering FadeOut this frame starts counting it
        // down at once.
        if (mProtectiveDome.state == ProtectiveDome.ProtectiveDomeState.FadeOut)
        {
            mProtectiveDome.durationCounter -= Time.deltaTime;
            if (mProtectiveDome.durationCounter <= 0f)
            {
                mProtectiveDome.state = ProtectiveDome.ProtectiveDomeState.Disabled;
            }
        }
    }

    /// <summary>
    /// Moves each chasing ghost by speed radians per second. Facing right lowers the angle and
    /// climbs heightPerAngle per radian, so the ghost follows the tile spiral upward; facing left
    /// descends it. Other states are left where they are.
    /// </summary>
    private void UpdateGhosts()
    {
        var levelData = Singleton<GameManager>.Instance.currentLevelData;
        for (int i = 0; i < mGhostsList.Count; i++)
        {
            TaperGhostParamsVO ghost = mGhostsList[i];
            if (ghost.state != TaperGhostParamsVO.State.Chasing)
            {
                continue;
            }

            float step = Time.deltaTime * ghost.speed;
            float heightStep;
            if (ghost.faceRight)
            {
                ghost.currentAngle -= step;
                heightStep = levelData.heightPerAngle * step;
            }
            else
            {
                ghost.currentAngle += step;
                heightStep = -levelData.heightPerAngle * step;
            }

            Transform ghostTransform = ghost.ghostGameObject.transform;
            ghostTransform.position = new Vector3(
                Mathf.Sin(ghost.currentAngle) * levelData.tapersRadius,
                ghostTransform.position.y + heightStep,
                Mathf.Cos(ghost.currentAngle) * levelData.tapersRadius);
            ghostTransform.LookAt(new Vector3(0f, ghostTransform.position.y, 0f));
            ghostTransform.Rotate(Vector3.down, ghost.faceRight ? -90f : 90f);
        }
    }

    /// <summary>
    /// Lowers every fireball's lifetime and removes expired ones; the i-- keeps the next entry from
    /// being skipped after Remove shifts the list. Right and Left follow the spiral the way ghosts
    /// do, at speed radians per second. Top and Bottom move straight up or down at speed units per
    /// second. Ghost fireballs are always given Right or Left.
    /// </summary>
    private void UpdateFireballs()
    {
        var levelData = Singleton<GameManager>.Instance.currentLevelData;
        for (int i = 0; i < mFireballs.Count; i++)
        {
            TaperFireSpitterParamsVO fireball = mFireballs[i];
            fireball.durationTimeCounter -= Time.deltaTime;
            Transform fireballTransform = fireball.fireballGameObject != null ? fireball.fireballGameObject.transform : null;

            if (fireball.durationTimeCounter <= 0f)
            {
                Debug.Log("Ghost fire ball finished");
                Destroy(fireball.fireballGameObject);
                mFireballs.Remove(fireball);
                i--;
            }
            else if (fireball.direction == TaperFireSpitterParamsVO.Direction.Right)
            {
                float step = Time.deltaTime * fireball.speed;
                fireball.currentAngle -= step;
                fireballTransform.position = new Vector3(
                    Mathf.Sin(fireball.currentAngle) * levelData.tapersRadius,
                    fireballTransform.position.y + levelData.heightPerAngle * step,
                    Mathf.Cos(fireball.currentAngle) * levelData.tapersRadius);
            }
            else if (fireball.direction == TaperFireSpitterParamsVO.Direction.Left)
            {
                float step = Time.deltaTime * fireball.speed;
                fireball.currentAngle += step;
                fireballTransform.position = new Vector3(
                    Mathf.Sin(fireball.currentAngle) * levelData.tapersRadius,
                    fireballTransform.position.y - levelData.heightPerAngle * step,
                    Mathf.Cos(fireball.currentAngle) * levelData.tapersRadius);
            }
            else if (fireball.direction == TaperFireSpitterParamsVO.Direction.Top)
            {
                fireballTransform.position += new Vector3(0f, Time.deltaTime * fireball.speed, 0f);
            }
            else if (fireball.direction == TaperFireSpitterParamsVO.Direction.Bottom)
            {
                fireballTransform.position -= new Vector3(0f, Time.deltaTime * fireball.speed, 0f);
            }
        }
    }

    /// <summary>
    /// Enabled counts the pickup's duration down, then switches to SlowingDownToStop for
    /// slowDownTime seconds, during which Update lowers the speed. When the slowdown runs out, the
    /// running state goes back to Idle, so the character stops unless a key or button keeps it
    /// going. Duration 3 at speed 4 gives 3 seconds at 4 radians per second, then 1 second slowing
    /// to 0.
    /// </summary>
    private void UpdateFastForward()
    {
        if (mFastForward.state == FastForward.FastForwardState.Enabled)
        {
            mFastForward.durationCounter -= Time.deltaTime;
            if (mFastForward.durationCounter < 0f)
            {
                mFastForward.durationCounter = mFastForward.slowDownTime;
                mFastForward.state = FastForward.FastForwardState.SlowingDownToStop;
                Debug.Log("FF going into slowing down mode for " + mFastForward.durationCounter + " seconds");
            }
        }
        else if (mFastForward.state == FastForward.FastForwardState.SlowingDownToStop)
        {
            mFastForward.durationCounter -= Time.deltaTime;
            if (mFastForward.durationCounter < 0f)
            {
                mFastForward.state = FastForward.FastForwardState.Disabled;
                mCharacterRunningState = CharacterRunningState.Idle;
                Debug.Log("FF is disabled");
            }
        }
    }

    /// <summary>
    /// Runs each ball through three phases. It emerges from the wall while outCounter drops from
    /// half the tile depth to 0, widening the radius to the full tile radius, then turns on its
    /// trigger collider and rolls. Rolling raises the angle at ballSpeed radians per second with
    /// hops at random times. Entering an exit reverses the emergence and destroys the ball at half
    /// the depth. C# locks are re-entrant on the same thread, so onDestroyBadBall can take the lock
    /// again here; the i-- compensates for its RemoveAt.
    /// </summary>
    private void UpdateBadBalls()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        var levelData = gameManager.currentLevelData;
        lock (badBallListLock)
        {
            for (int i = 0; i < badBallsList.Count; i++)
            {
                BadBallInfo ball = badBallsList[i];
                Transform ballTransform = ball.badBall.transform;

                if (ball.state == BadBallInfo.State.GoingOutOfWall)
                {
                    float radius = levelData.tapersRadius - ball.outCounter;
                    ballTransform.position = new Vector3(Mathf.Sin(ball.angle) * radius, ballTransform.position.y, Mathf.Cos(ball.angle) * radius);
                    ball.outCounter -= Time.deltaTime;
                    if (ball.outCounter <= 0f)
                    {
                        ball.outCounter = 0f;
                        ball.state = BadBallInfo.State.Rolling;
                        ball.ballCollider.enabled = true;
                        // Next hop comes after a random 0 to 2 seconds.
                        ball.littleJumpCounter = Random.Range(0f, 2f);
                    }
                }
                else if (ball.state == BadBallInfo.State.Rolling)
                {
                    ball.angle += Time.deltaTime * ball.ballSpeed;
                    ballTransform.position = new Vector3(
                        Mathf.Sin(ball.angle) * levelData.tapersRadius,
                        ballTransform.position.y,
                        Mathf.Cos(ball.angle) * levelData.tapersRadius);
                    ball.littleJumpCounter -= Time.deltaTime;
                    if (ball.littleJumpCounter <= 0f)
                    {
                        ball.badBall.GetComponent<Rigidbody>().AddForce(Vector3.up * Random.Range(30f, 50f));
                        ball.littleJumpCounter = Random.Range(0f, 2f);
                    }
                    // Silences the ball while it falls faster than 1 unit per second; it is
                    // unmuted afterwards only if sounds are enabled.
                    if (ball.rigidbody.velocity.y < -1f)
                    {
                        ball.audioSource.mute = true;
                    }
                    else if (ball.audioSource.mute && gameManager.playerData.general.soundsEnabled)
                    {
                        ball.audioSource.mute = false;
                    }
                }
                else if (ball.state == BadBallInfo.State.GettingIntoWall)
                {
                    float radius = levelData.tapersRadius - ball.outCounter;
                    ballTransform.position = new Vector3(Mathf.Sin(ball.angle) * radius, ballTransform.position.y, Mathf.Cos(ball.angle) * radius);
                    ball.outCounter += Time.deltaTime;
                    if (ball.outCounter >= levelData.taperDepth / 2f)
                    {
                        onDestroyBadBall(ball.badBall);
                        i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// No jump while a jump is in progress, while dead, or during the hit animation.
    /// </summary>
    private bool CheckIfCharacterAllowedToJump()
    {
        bool isJumping = mCharacterAnimator.GetBool("isJumping");
        return !isJumping && !mIsCharacterDead && !mCharacterAnimator.GetBool("isGettingHit");
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so an enabled fast-forward permits running even when dead
    /// or hit.
    /// </summary>
    private bool CheckIfCharacterAllowedToRun()
    {
        return !mIsCharacterDead && !mCharacterAnimator.GetBool("isGettingHit") || mFastForward.state == FastForward.FastForwardState.Enabled;
    }

    /// <summary>
    /// Builds a tile's mesh from the level's rise, depth, height and both widths. A vanishing tile
    /// is thinner by VANISH_TAPER_HEIGHT_DIVIDER and lifted by taperHeight/2·(1 − 1/(2·divider));
    /// with height 1 and divider 2 it is 0.5 thick and lifted 0.375. Vanish takes precedence over
    /// Move when choosing the material set.
    /// </summary>
    private GameObject createTaperObject(FloorDataVO floorData, int tileIndex)
    {
        var levelData = Singleton<GameManager>.Instance.currentLevelData;
        GameObject taperObject = new GameObject();
        bool isVanish = floorData.taperParams[tileIndex].vanishParams.isVanish;
        bool isMoving = floorData.taperParams[tileIndex].moveParams.movementType != TaperUtils.MovementType.None;
        float taperHeight = isVanish ? levelData.taperHeight / AppConfigurationScript.VANISH_TAPER_HEIGHT_DIVIDER : levelData.taperHeight;

        MeshFilter meshFilter = taperObject.AddComponent<MeshFilter>();
        meshFilter.mesh = TaperUtils.CreateTaper(levelData.floorsHeightDifference, levelData.taperDepth, taperHeight, levelData.tapperWidthLongSide, levelData.tapperWidthShortSide);
        MeshRenderer meshRenderer = taperObject.AddComponent<MeshRenderer>();

        string variant = "";
        if (isVanish)
        {
            variant = "Vanish";
            taperObject.transform.localPosition = new Vector3(0f, levelData.taperHeight / 2f * (1f - 1f / AppConfigurationScript.VANISH_TAPER_HEIGHT_DIVIDER / 2f), 0f);
        }
        else if (isMoving)
        {
            variant = "Move";
        }

        // Material names combine the theme number, the part and the variant. The six slots are
        // bottom, three sides, face and top.
        string materialPrefix = "Tower/Taper" + (int)levelData.levelTheme;
        Material topMaterial = Resources.Load(materialPrefix + "Top" + variant + "Mat", typeof(Material)) as Material;
        Material bottomMaterial = Resources.Load(materialPrefix + "Bottom" + variant + "Mat", typeof(Material)) as Material;
        Material sideMaterial = Resources.Load(materialPrefix + "Side" + variant + "Mat", typeof(Material)) as Material;
        Material faceMaterial = Resources.Load(materialPrefix + "Face" + variant + "Mat", typeof(Material)) as Material;

        meshRenderer.sharedMaterials = new Material[] { bottomMaterial, sideMaterial, sideMaterial, sideMaterial, faceMaterial, topMaterial };
        // The collider is added after the mesh is set on the MeshFilter.
        taperObject.AddComponent<MeshCollider>();
        return taperObject;
    }

    /// <summary>
    /// Called when the character lands on a tile. Landing on a Right-moving tile starts the ride
    /// and remembers that tile's angle; landing on any other type ends it. Landing on a second
    /// Right-moving tile while already riding keeps tracking the first one. The jump flag is
    /// cleared on landing unless a jumper fired within 0.05 seconds.
    /// </summary>
    public void onTaperCollision(object obj)
    {
        TaperScript taperScript = (TaperScript)obj;
        bool isSideMoving = taperScript.mTaperParams.moveParams.movementType == TaperUtils.MovementType.Right;
        if (!mOnSideMovingTapper && isSideMoving)
        {
            Debug.Log("On moving to size tapper");
            mSideMovingTaperScript = taperScript;
            mSideMovingTaperPreiviousAngle = mSideMovingTaperScript.angle;
            mOnSideMovingTapper = true;
        }
        else if (mOnSideMovingTapper && !isSideMoving)
        {
            Debug.Log("Stopped side moving of character because steped on non moving taper");
            mOnSideMovingTapper = false;
        }

        float timeSinceJumper = Time.time - mLastJumperTouchTime;
        if (mCharacterAnimator.GetBool("isJumping") && timeSinceJumper > 0.05f)
        {
            mCharacterAnimator.SetBool("isJumping", false);
        }
    }

    /// <summary>
    /// The item's direct parent holds the TaperScript. Setting FadeIn restarts the whole dome cycle
    /// even if a dome is already up, and Running later reads runningTime, so runningTime is set
    /// first.
    /// </summary>
    private void onActivateProtectionDome(object obj)
    {
        GameObject item = (GameObject)obj;
        TaperScript taperScript = item.transform.parent.gameObject.GetComponent<TaperScript>();
        taperScript.ItemCollected();
        mProtectiveDome.runningTime = taperScript.mTaperParams.itemParams.protectiveDomeDuration;
        mProtectiveDome.state = ProtectiveDome.ProtectiveDomeState.FadeIn;
    }

    /// <summary>
    /// Spawns a ball half a tile depth inside the wall at the tile's angle, at the tile's height
    /// plus half the tile height, the ball's own height and the configured extra. The first trigger
    /// collider found is kept and disabled, so the ball cannot hit the character until
    /// UpdateBadBalls has moved it fully out.
    /// </summary>
    public void onCreateBadBall(object obj)
    {
        TaperParamsVO taperParams = obj as TaperParamsVO;
        Debug.Log("Creating bad ball for taper");
        var levelData = Singleton<GameManager>.Instance.currentLevelData;
        GameObject badBall = Instantiate((GameObject)Resources.Load("BadBall"));
        float heightAboveTaper = badBall.GetComponent<Renderer>().bounds.size.y + taperParams.ballEnterParams.height;

        BadBallInfo ballInfo = new BadBallInfo();
        ballInfo.badBall = badBall;
        ballInfo.ballSpeed = taperParams.ballEnterParams.speed;
        ballInfo.angle = taperParams.taperScript.angle;
        ballInfo.state = BadBallInfo.State.GoingOutOfWall;
        ballInfo.outCounter = levelData.taperDepth / 2f;
        ballInfo.audioSource = badBall.GetComponent<AudioSource>();
        ballInfo.rigidbody = badBall.GetComponent<Rigidbody>();
        foreach (Collider collider in badBall.GetComponents<Collider>())
        {
            if (collider.isTrigger)
            {
                ballInfo.ballCollider = collider;
                break;
            }
        }
        ballInfo.ballCollider.enabled = false;

        float radius = levelData.tapersRadius - ballInfo.outCounter;
        badBall.transform.position = new Vector3(
            Mathf.Sin(taperParams.taperScript.angle) * radius,
            taperParams.taperScript.gameObject.transform.position.y + levelData.taperHeight / 2f + heightAboveTaper,
            Mathf.Cos(taperParams.taperScript.angle) * radius);

        lock (badBallListLock)
        {
            badBallsList.Add(ballInfo);
        }
    }

    /// <summary>
    /// Removes the first list entry holding this object, then destroys the object even if no entry
    /// matched.
    /// </summary>
    private void onDestroyBadBall(object obj)
    {
        GameObject badBall = (GameObject)obj;
        lock (badBallListLock)
        {
            for (int i = 0; i < badBallsList.Count; i++)
            {
                if (badBall == badBallsList[i].badBall)
                {
                    badBallsList.RemoveAt(i);
                    break;
                }
            }
        }
        Destroy(badBall);
    }

    /// <summary>
    /// Switches the ball to sinking into the wall. A rolling ball's outCounter is 0, so the radius
    /// shrinks from the full tile radius, and its collider is off so it can no longer hit the
    /// character.
    /// </summary>
    private void onBadBallReachExit(object obj)
    {
        GameObject badBall = (GameObject)obj;
        lock (badBallListLock)
        {
            for (int i = 0; i < badBallsList.Count; i++)
            {
                if (badBall == badBallsList[i].badBall)
                {
                    badBallsList[i].state = BadBallInfo.State.GettingIntoWall;
                    badBallsList[i].ballCollider.enabled = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Handled once per run. The character plays the crash, gravity and motion are cleared, and a
    /// push of 70 times the vector toward a point 0.2 below the camera sends it at the camera,
    /// which has stopped following.
    /// </summary>
    private void onCharacterHitLog(object obj)
    {
        if (mCharacterHitLog)
        {
            return;
        }

        Debug.Log("Character hit log");
        mCharacterHitLog = true;
        mCharacterAnimator.SetBool("isJumping", false);
        mCharacterAnimator.SetFloat("speed", 0f);
        mCharacterAnimator.SetTrigger("crash");
        mCharacterAnimator.Play("crash");
        Singleton<AudioManager>.Instance.playHitSound();
        Singleton<AudioManager>.Instance.playFallAndScreemSound();
        Vector3 towardsCamera = Camera.main.gameObject.transform.position - dragonGameObject.transform.position - new Vector3(0f, 0.2f, 0f);
        dragonRigidbody.useGravity = false;
        dragonRigidbody.velocity = Vector3.zero;
        dragonRigidbody.angularVelocity = Vector3.zero;
        dragonRigidbody.AddForce(towardsCamera * 70f);
    }

    /// <summary>
    /// Each star raises the collected count that CheckNumOfStarsForLevel divides by the level
    /// total.
    /// </summary>
    private void onCharacterCollectStar(object obj)
    {
        Singleton<GameManager>.Instance.MakeStarCollectAnimation((GameObject)obj);
        GameObject star = (GameObject)obj;
        TaperScript taperScript = star.transform.parent.gameObject.GetComponent<TaperScript>();
        taperScript.ItemCollected();
        Singleton<AudioManager>.Instance.playPickupCoinSound();
        Singleton<GameManager>.Instance.currentLevelNumOfStars++;
    }

    private void onCharacterReachFlag(object obj)
    {
        // A win leaves teardown to Update's walk-off, which calls MakeGameEndArrangments after 2
        // seconds.
        EndGame(true, false);
    }

    /// <summary>
    /// With any dome state other than Disabled, the bomb is absorbed: the tile's item is marked
    /// collected and the bomb counted. Without the dome the explosion plays and GotHit starts the
    /// death animation; the tile's item is not marked collected in that case.
    /// </summary>
    private void onCharacterTouchBomb(object obj)
    {
        GameObject bomb = (GameObject)obj;
        if (mProtectiveDome.state != ProtectiveDome.ProtectiveDomeState.Disabled)
        {
            Debug.Log("dome collision with ball");
            TaperScript taperScript = bomb.transform.parent.gameObject.GetComponent<TaperScript>();
            taperScript.ItemCollected();
            Destroy(bomb);
            mNumOfExplotionsWithShield++;
            Singleton<AudioManager>.Instance.playBallHitMagicFSound();
        }
        else
        {
            Debug.Log("Character touched bomb");
            foreach (ParticleSystem explosion in mExplotionParticleSystems)
            {
                explosion.Play();
            }
            Destroy(bomb);
            Singleton<AudioManager>.Instance.playBadBallCollisionSound();
            GotHit();
        }
    }

    private void onCharacterHitFireball(object obj)
    {
        if (!mIsCharacterDead)
        {
            Debug.Log("Character touched fireball");
            KillCharacterWithPoof();
        }
    }

    /// <summary>
    /// Same visual death as a fall, but the dome is not switched off here. The game ends when
    /// OnPoofAnimationFinished runs.
    /// </summary>
    private void KillCharacterWithPoof()
    {
        mIsCharacterDead = true;
        Singleton<GameManager>.Instance.dragonPoofAnimation.gameObject.SetActive(true);
        Singleton<AudioManager>.Instance.playBurnedSound();
        dragonMainMesh.enabled = false;
        dragonRigidbody.useGravity = false;
        dragonRigidbody.velocity = Vector3.zero;
    }

    /// <summary>
    /// The pickup sits two levels below the TaperScript holder. The slowdown rate is set so the
    /// speed reaches 0 exactly at the end of the slowdown: speed 4 over 1 second drops 4 per
    /// second. The pickup also forces running right.
    /// </summary>
    private void onCharacterTouchFastForward(object obj)
    {
        mCharacterRunningState = CharacterRunningState.RunningRight;
        GameObject fastForwardObject = (GameObject)obj;
        TaperScript taperScript = fastForwardObject.transform.parent.parent.gameObject.GetComponent<TaperScript>();
        mFastForward.durationCounter = taperScript.mTaperParams.fastForwardParams.duration;
        mFastForward.speed = taperScript.mTaperParams.fastForwardParams.speed;
        mFastForward.slowdownPerTime = mFastForward.speed / mFastForward.slowDownTime;
        Debug.Log("Speed is: " + mFastForward.speed);
        mFastForward.state = FastForward.FastForwardState.Enabled;
        Singleton<AudioManager>.Instance.playFFSound();
    }

    /// <summary>
    /// Unlike a normal jump, this checks only that the character is alive. It sets vertical
    /// velocity directly to 3.75 times the jumper strength (strength 2 gives 7.5), keeps x and
    /// zeroes z, and records the time used for the landing grace.
    /// </summary>
    private void onCharacterTouchJumper(object obj)
    {
        bool isAlive = !mIsCharacterDead;
        Debug.Log("Touch jumper");
        if (!isAlive)
        {
            return;
        }

        GameObject jumperObject = (GameObject)obj;
        TaperScript taperScript = jumperObject.transform.parent.parent.gameObject.GetComponent<TaperScript>();
        float jumpStrength = taperScript.mTaperParams.jumperParams.jumpStreangh;
        mIdleTimeCounter = 0f;
        mCharacterAnimator.SetBool("idle", false);
        mLastJumpTimeForWatchdog = Time.time;
        mCharacterAnimator.SetBool("isJumping", true);
        mCharacterAnimator.Play("jump", 0, 0f);
        dragonRigidbody.velocity = new Vector3(dragonRigidbody.velocity.x, 3.75f * jumpStrength, 0f);
        Singleton<AudioManager>.Instance.playBoingSound();
        taperScript.ActiveJumper();
        mLastJumperTouchTime = Time.time;
        if (mOnSideMovingTapper)
        {
            mOnSideMovingTapper = false;
            Debug.Log("Stopped side moving of character because of jump");
        }
    }

    /// <summary>
    /// Marking the ghost TouchedCharacter takes it out of the Chasing state, so UpdateGhosts stops
    /// moving it.
    /// </summary>
    private void onCharacterTouchGhost(object obj)
    {
        if (!mIsCharacterDead)
        {
            Debug.Log("Character touch ghost!");
            TaperScript taperScript = ((GameObject)obj).transform.parent.gameObject.GetComponent<TaperScript>();
            taperScript.mTaperParams.ghostParams.state = TaperGhostParamsVO.State.TouchedCharacter;
            KillCharacterWithPoof();
        }
    }

    /// <summary>
    /// Saves a snapshot once per checkpoint tile. The level-wide index is floor·tilesPerFloor +
    /// tile slot, so floor 2, slot 5 with 12 per floor gives 29, which PrepareGame splits back
    /// apart. A growing character counts as big. isCollectedForCheckpoint freezes each item's
    /// collected flag at this moment, and PrepareGame restores isCollected from it.
    /// </summary>
    private void onCharacterTouchCheckpoint(object obj)
    {
        Debug.Log("Character touch checkpoint!");
        TaperScript taperScript = ((GameObject)obj).GetComponent<TaperScript>();
        if (taperScript.checkpointReached())
        {
            return;
        }

        taperScript.MarkCheckpoint();
        Singleton<AudioManager>.Instance.playCheckpointReachedSound();

        var levelData = Singleton<GameManager>.Instance.currentLevelData;
        int floorCount = levelData.floors.Count;
        mCheckpoint = new CheckPointDataVO();
        mCheckpoint.isBig = mDragonResize.state == DragonResize.State.Big || mDragonResize.state == DragonResize.State.GettingBig;
        mCheckpoint.taperIndex = taperScript.floorIndex * levelData.taperPerFloor + taperScript.mTaperParams.itemParams.taperIndex;
        mCheckpoint.itemParams = new TaperItemParamsVO[floorCount, levelData.taperPerFloor];
        mCheckpoint.vanishedTapersIndex = new bool[floorCount, levelData.taperPerFloor];
        mCheckpoint.isFacingRight = mIsCharacterFacingRight;
        mCheckpoint.currentTimer = mGameTimeCounter;

        for (int floorIndex = 0; floorIndex < floorCount; floorIndex++)
        {
            for (int taperIndex = 0; taperIndex < levelData.taperPerFloor; taperIndex++)
            {
                TaperParamsVO taperParams = levelData.floors[floorIndex].taperParams[taperIndex];
                // Only vanishing tiles that have left their first state are stored as gone, so they
                // come back already vanished.
                mCheckpoint.vanishedTapersIndex[floorIndex, taperIndex] = taperParams.vanishParams.isVanish
                    && taperParams.vanishParams.vanishState != TaperVanishParamsVO.VanishState.BeforVanish;
                mCheckpoint.itemParams[floorIndex, taperIndex] = taperParams.taperScript.mTaperParams.itemParams;
                mCheckpoint.itemParams[floorIndex, taperIndex].isCollectedForCheckpoint = mCheckpoint.itemParams[floorIndex, taperIndex].isCollected;
            }
        }
    }

    /// <summary>
    /// Freezes the character, shows broken glass, then after 1 second resets position and animator,
    /// and after another second ends the game with a lost life. Invoke delays use scaled time.
    /// </summary>
    private void onCharacterHitCamera(object obj)
    {
        dragonRigidbody.velocity = Vector3.zero;
        Singleton<AudioManager>.Instance.playBrokenGlassSound();
        Singleton<GameManager>.Instance.ShowBrokenGlassImage(true);
        Invoke("WaitForCharaterCameraCrashEffect1", 1f);
    }

    private void WaitForCharaterCameraCrashEffect1()
    {
        dragonGameObject.transform.position = Vector3.zero;
        mCharacterAnimator.SetTrigger("restart");
        Invoke("WaitForCharaterCameraCrashEffect2", 1f);
    }

    private void WaitForCharaterCameraCrashEffect2()
    {
        EndGame(false, true);
    }

    /// <summary>
    /// Public so the Z key can call it too. Only a fully Big character uses the regular jump force;
    /// Small and both transition states use the small one. A jump also ends a side-moving ride.
    /// </summary>
    public void onCharacterJump(object obj)
    {
        if (!CheckIfCharacterAllowedToJump())
        {
            return;
        }

        if (mOnSideMovingTapper)
        {
            mOnSideMovingTapper = false;
            Debug.Log("Stopped side moving of character because of jump");
        }
        mIdleTimeCounter = 0f;
        mCharacterAnimator.SetBool("idle", false);
        mLastJumpTimeForWatchdog = Time.time;
        mCharacterAnimator.SetBool("isJumping", true);
        mCharacterAnimator.Play("jump", 0, 0f);
        float jumpForce = mDragonResize.state == DragonResize.State.Big
            ? AppConfigurationScript.JUMP_HEIGHT_REGULAR_SIZE
            : AppConfigurationScript.JUMP_HEIGHT_SMALL_SIZE;
        dragonRigidbody.AddForce(new Vector3(0f, jumpForce, 0f));
        Singleton<AudioManager>.Instance.playJumpSound();
    }

    /// <summary>
    /// Reached after GotHit's die animation finishes, and ends the run with a lost life.
    /// </summary>
    private void onDeathAnimationFinished(object obj)
    {
        EndGame(false, true);
    }

    /// <summary>
    /// Clearing this flag allows running and jumping again.
    /// </summary>
    private void onHitAnimationFinished(object obj)
    {
        mCharacterAnimator.SetBool("isGettingHit", false);
    }

    private void onIdleAnimationFinished(object obj)
    {
        mCharacterAnimator.SetBool("idle", false);
    }

    private void onGhostCreated(object obj)
    {
        TaperScript taperScript = (TaperScript)obj;
        mGhostsList.Add(taperScript.mTaperParams.ghostParams);
    }

    /// <summary>
    /// Spawns a fireball at the ghost, raised by half the ghost's height, and parents it to the
    /// tile while keeping its world position. It flies the way the ghost faces, at the ghost's fire
    /// speed, for the ghost's fire duration.
    /// </summary>
    private void onGhostFireCreated(object obj)
    {
        Debug.Log("Adding fire to ghost");
        TaperScript taperScript = (TaperScript)obj;
        TaperGhostParamsVO ghostParams = taperScript.mTaperParams.ghostParams;
        GameObject fireball = Instantiate((GameObject)Resources.Load("GhostFireball"));
        fireball.transform.position = ghostParams.ghostGameObject.transform.position;
        float ghostHeight = ghostParams.ghostGameObject.GetComponentInChildren<Renderer>().bounds.size.y;
        fireball.transform.Translate(Vector3.up * (ghostHeight / 2f));
        fireball.transform.SetParent(taperScript.gameObject.transform, true);

        TaperFireSpitterParamsVO fireParams = new TaperFireSpitterParamsVO(0);
        fireParams.currentAngle = ghostParams.currentAngle;
        fireParams.fireballGameObject = fireball;
        fireParams.speed = ghostParams.fireSpeed;
        fireParams.duration = ghostParams.fireDuration;
        fireParams.durationTimeCounter = fireParams.duration;
        fireParams.direction = ghostParams.faceRight ? TaperFireSpitterParamsVO.Direction.Right : TaperFireSpitterParamsVO.Direction.Left;
        mFireballs.Add(fireParams);
        Singleton<AudioManager>.Instance.playFireShoot();
    }

    /// <summary>
    /// Ignored unless the spitter is Active. The fireball takes the spitter's height but is placed
    /// on the tile circle at the tile's angle.
    /// </summary>
    private void onFireSpitterFire(object obj)
    {
        TaperScript taperScript = (TaperScript)obj;
        TaperFireSpitterParamsVO fireSpitterParams = taperScript.mTaperParams.fireSpitterParams;
        if (fireSpitterParams.state != TaperFireSpitterParamsVO.State.Active)
        {
            return;
        }

        Debug.Log("Adding fire to fire spitter");
        var levelData = Singleton<GameManager>.Instance.currentLevelData;
        GameObject fireball = Instantiate((GameObject)Resources.Load("GhostFireball"));
        fireball.transform.position = taperScript.mFireSpitterGameObject.transform.position;
        fireball.transform.SetParent(taperScript.gameObject.transform, true);
        fireball.transform.position = new Vector3(
            Mathf.Sin(taperScript.angle) * levelData.tapersRadius,
            fireball.transform.position.y,
            Mathf.Cos(taperScript.angle) * levelData.tapersRadius);
        // Each shot gets its own copy of the spitter's record, with a fresh lifetime.
        fireSpitterParams = ObjectCopier.Clone(fireSpitterParams);
        fireSpitterParams.fireballGameObject = fireball;
        fireSpitterParams.currentAngle = taperScript.angle;
        fireSpitterParams.durationTimeCounter = fireSpitterParams.duration;
        mFireballs.Add(fireSpitterParams);
        Singleton<AudioManager>.Instance.playFireShoot();
    }

    private void OnCharacterTriggerTaperEnter(object obj)
    {
        Debug.Log("character is blocked because of taper enter");
        mCharacterIsBlocked = true;
    }

    private void OnCharacterTriggerTaperExit(object obj)
    {
        Debug.Log("character is unblocked because of taper exi!");
        mCharacterIsBlocked = false;
    }

    /// <summary>
    /// Does nothing to size if already big or growing, but the item is always collected. A reversal
    /// mid-way restarts the counter at full time, so the size jumps to the start value: growing
    /// from 1.65 mid-shrink begins at 1.3.
    /// </summary>
    private void OnCharacterResizeBig(object obj)
    {
        if (mDragonResize.state == DragonResize.State.Small || mDragonResize.state == DragonResize.State.GettingSmall)
        {
            mDragonResize.timeCounter = mDragonResize.transitionTime;
            mDragonResize.state = DragonResize.State.GettingBig;
        }
        CollectItemOfTaper((GameObject)obj);
    }

    /// <summary>
    /// Mirror of the grow handler: ignored if already small or shrinking, item always collected.
    /// </summary>
    private void OnCharacterResizeSmall(object obj)
    {
        if (mDragonResize.state == DragonResize.State.Big || mDragonResize.state == DragonResize.State.GettingBig)
        {
            mDragonResize.timeCounter = mDragonResize.transitionTime;
            mDragonResize.state = DragonResize.State.GettingSmall;
        }
        CollectItemOfTaper((GameObject)obj);
    }

    /// <summary>
    /// The item's direct parent holds the TaperScript.
    /// </summary>
    private void CollectItemOfTaper(GameObject item)
    {
        TaperScript taperScript = item.transform.parent.gameObject.GetComponent<TaperScript>();
        taperScript.ItemCollected();
        Singleton<AudioManager>.Instance.playPickupCoinSound();
    }

    private void OnPoofAnimationFinished(object obj)
    {
        EndGame(false, true);
    }

    /// <summary>
    /// Once-only triggers fire a single time; others ignore touches within 1 second of the last
    /// activation. Every tile in mTriggerList is asked to react to the index, and the last nonzero
    /// answer wins: 1 plays the on animation (once or toggle style), −1 plays the toggle-off one,
    /// and 0 plays nothing. The touch counts as an activation even when the result is 0.
    /// </summary>
    private void OnTriggerElement(object obj)
    {
        TaperScript taperScript = ((GameObject)obj).transform.parent.gameObject.GetComponent<TaperScript>();
        TaperTriggerParamsVO triggerParams = taperScript.mTaperParams.triggerParams;

        bool shouldTrigger = true;
        if (triggerParams.triggerOnce && triggerParams.alreadyTriggered)
        {
            shouldTrigger = false;
        }
        else if (triggerParams.alreadyTriggered && Time.time - triggerParams.lastActivationTime < 1f)
        {
            shouldTrigger = false;
        }

        if (!shouldTrigger)
        {
            return;
        }

        int triggerIndex = triggerParams.triggerIndex;
        triggerParams.lastActivationTime = Time.time;
        triggerParams.alreadyTriggered = true;
        Debug.Log("Triggered element # " + triggerIndex);

        int triggerResult = 0;
        for (int i = 0; i < mTriggerList.Count; i++)
        {
            int result = mTriggerList[i].taperScript.ActivateTrigger(triggerIndex);
            if (result != 0)
            {
                triggerResult = result;
            }
        }

        if (triggerResult == 1)
        {
            Animator triggerAnimator = taperScript.mTriggerGameObject.GetComponent<Animator>();
            if (triggerParams.triggerOnce)
            {
                triggerAnimator.Play("Trigger1OnAnimation", 0, 0f);
            }
            else
            {
                triggerAnimator.Play("Trigger2AnimationOn", 0, 0f);
            }
            Singleton<AudioManager>.Instance.playTriggerClick();
        }
        else if (triggerResult == -1)
        {
            Animator triggerAnimator = taperScript.mTriggerGameObject.GetComponent<Animator>();
            triggerAnimator.Play("Trigger2AnimationOff", 0, 0f);
            Singleton<AudioManager>.Instance.playTriggerClick();
        }
    }

    /// <summary>
    /// The value is truncated to whole seconds, so 7.9 adds 7. The event carries the new total and
    /// the amount added.
    /// </summary>
    private void OnTimerItem(object obj)
    {
        TaperScript taperScript = ((GameObject)obj).transform.parent.gameObject.GetComponent<TaperScript>();
        int secondsAdded = (int)taperScript.mTaperParams.itemParams.timerValue;
        Debug.Log(secondsAdded + " seconds added");
        mGameTimeCounter += secondsAdded;
        taperScript.ItemCollected();
        mGameCanvasAnimator.Play("TimeAddedAnimation");
        Singleton<AudioManager>.Instance.playPickupCoinSound();
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__GAME_TIME_ADDED, new int[] { mGameTimeCounter, secondsAdded });
    }

    /// <summary>
    /// The running state set here persists after the button is released, until a stop event or an
    /// arrow-key release.
    /// </summary>
    private void onCharacterGoRight(object obj)
    {
        mRightUIButtonIsPressed = true;
        mLeftUIButtonIsPressed = false;
        mCharacterRunningState = CharacterRunningState.RunningRight;
    }

    private void onCharacterStop(object obj)
    {
        mRightUIButtonIsPressed = false;
        mLeftUIButtonIsPressed = false;
        mCharacterRunningState = CharacterRunningState.Idle;
    }

    private void onCharacterGoLeft(object obj)
    {
        mRightUIButtonIsPressed = false;
        mLeftUIButtonIsPressed = true;
        mCharacterRunningState = CharacterRunningState.RunningLeft;
    }

    private void onCharacterPointerUp(object obj)
    {
        mRightUIButtonIsPressed = false;
        mLeftUIButtonIsPressed = false;
        mCharacterRunningState = CharacterRunningState.Idle;
    }

    /// <summary>
    /// The argument must be a boxed float. Offsets below −40 run right, above 40 run left, and
    /// anything within ±40 stops.
    /// </summary>
    private void onCharacterPointerDrag(object obj)
    {
        float xPosition = (float)obj;
        Debug.Log("xPOsition: " + xPosition);
        if (xPosition < -40f)
        {
            onCharacterGoRight(obj);
        }
        else if (xPosition > 40f)
        {
            onCharacterGoLeft(obj);
        }
        else
        {
            onCharacterStop(obj);
        }
    }

    /// <summary>
    /// Dead characters ignore balls. With a dome the ball is destroyed and counted. Without one the
    /// rock poof is shown on the facing side, mirrored by flipping the sign of its x scale, the
    /// ball is removed and GotHit starts the death animation.
    /// </summary>
    private void onCharacterCollisionWithBadBall(object obj)
    {
        if (mIsCharacterDead)
        {
            return;
        }

        if (mProtectiveDome.state != ProtectiveDome.ProtectiveDomeState.Disabled)
        {
            Debug.Log("dome collision with ball");
            onDestroyBadBall(obj);
            mNumOfExplotionsWithShield++;
            Singleton<AudioManager>.Instance.playBallHitMagicFSound();
        }
        else
        {
            Debug.Log("Character collision with ball");
            Transform poofTransform = Singleton<GameManager>.Instance.dragonRockPoofAnimation.gameObject.transform;
            poofTransform.gameObject.SetActive(true);
            poofTransform.localPosition = new Vector3(mIsCharacterFacingRight ? 0.062f : -0.062f, poofTransform.localPosition.y, poofTransform.localPosition.z);
            poofTransform.localScale = new Vector3(mIsCharacterFacingRight ? -0.4f : 0.4f, poofTransform.localScale.y, poofTransform.localScale.z);
            onDestroyBadBall(obj);
            Singleton<AudioManager>.Instance.playBadBallCollisionSound();
            GotHit();
        }
    }

    /// <summary>
    /// Runs once per game. It disables the dome, stops the timer and unsubscribes events. Play time
    /// uses scaled time, so paused stretches are not counted. A win turns off gravity and leaves
    /// teardown to Update's walk-off. A loss stops the music and tears down at once.
    /// </summary>
    public void EndGame(bool isWinner, bool looseLife)
    {
        Debug.Log("Game ended, isWinner: " + isWinner);
        if (bGameHasEnded)
        {
            return;
        }

        bGameHasEnded = true;
        float playTime = Time.time - mGameStartTime;
        if (mProtectiveDome.state != ProtectiveDome.ProtectiveDomeState.Disabled)
        {
            mProtectiveDome.state = ProtectiveDome.ProtectiveDomeState.Disabled;
        }
        if (mTimerRoutine != null)
        {
            StopCoroutine(mTimerRoutine);
            mTimerRoutine = null;
        }
        unRegisterToGameEvents();

        int levelIndex = Singleton<GameManager>.Instance.absoluteLevelIndex;
        if (isWinner)
        {
            Singleton<AudioManager>.Instance.playLevelWinSound();
            Singleton<AnalyticsUtils>.Instance.SendLevelFinish(levelIndex, playTime);
            dragonRigidbody.useGravity = false;
        }
        else
        {
            Singleton<AudioManager>.Instance.stopGameScreenMusic();
            Singleton<AnalyticsUtils>.Instance.SendLevelFailed(levelIndex, playTime);
            MakeGameEndArrangments(false, looseLife);
        }
    }

    /// <summary>
    /// Destroys floors, extras, balls and fireballs, turns off the gyroscope and dome, and clears
    /// the trigger list so the next PrepareGame starts empty. A win places the character in the
    /// pose and scale used after the walk-off. The checkpoint goes back only when the player lost
    /// and a life was lost, so a later retry can resume from it.
    /// </summary>
    private void MakeGameEndArrangments(bool isWinner, bool looseLife)
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        foreach (FloorDataVO floor in gameManager.currentLevelData.floors)
        {
            Destroy(floor.gameObject);
        }
        gameManager.currentLevelData.floors.Clear();
        dragonMainMesh.enabled = true;
        Destroy(GameObject.Find("towerExtras"));
        Singleton<AudioManager>.Instance.stopEarthquakeSound();

        lock (badBallListLock)
        {
            foreach (BadBallInfo ball in badBallsList)
            {
                Destroy(ball.badBall);
            }
            badBallsList.Clear();
        }

        if (gyroscope != null)
        {
            gyroscope.enabled = false;
        }

        foreach (TaperFireSpitterParamsVO fireball in mFireballs)
        {
            Destroy(fireball.fireballGameObject);
        }
        mFireballs.Clear();
        mProtectiveDome.state = ProtectiveDome.ProtectiveDomeState.Disabled;

        if (isWinner)
        {
            dragonGameObject.transform.eulerAngles = new Vector3(0f, 35f, 0f);
            dragonGameObject.transform.Translate(Vector3.down * 1.2f);
            dragonGameObject.transform.localScale = new Vector3(6.5f, 6.5f, 6.5f);
        }

        mTriggerList.Clear();
        int stars = CheckNumOfStarsForLevel();
        CheckPointDataVO checkpoint = !isWinner && looseLife ? mCheckpoint : null;
        gameManager.gameFinished(isWinner, looseLife, stars, checkpoint, mNumOfExplotionsWithShield);
    }

    /// <summary>
    /// Compares the collected fraction against the configured thresholds from highest to lowest: 7
    /// of 10 is 0.7. With no coins in the level, 0/0 gives NaN, every comparison is false and the
    /// result is 0.
    /// </summary>
    private int CheckNumOfStarsForLevel()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        float collectedPart = (float)gameManager.currentLevelNumOfStars / gameManager.totalLevelNumOfStas;
        if (collectedPart >= AppConfigurationScript.GAME_STAR3_PLACE)
        {
            return 3;
        }
        if (collectedPart >= AppConfigurationScript.GAME_STAR2_PLACE)
        {
            return 2;
        }
        if (collectedPart >= AppConfigurationScript.GAME_STAR1_PLACE)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// timeScale 0 freezes Time.deltaTime, physics and WaitForSeconds, which stops Update movement
    /// and the countdown; ball sounds are muted separately.
    /// </summary>
    public void PauseGame()
    {
        Time.timeScale = 0f;
        foreach (BadBallInfo ball in badBallsList)
        {
            ball.audioSource.mute = true;
        }
    }

    /// <summary>
    /// Restores normal speed, with ball sounds muted or not according to the player's sound
    /// setting.
    /// </summary>
    public void ResumeGame()
    {
        Time.timeScale = 1f;
        bool soundsEnabled = Singleton<GameManager>.Instance.playerData.general.soundsEnabled;
        foreach (BadBallInfo ball in badBallsList)
        {
            ball.audioSource.mute = !soundsEnabled;
        }
    }

    /// <summary>
    /// Starts the death animation; the game ends when its finish event arrives. A running
    /// fast-forward is cut, but a slowdown already in progress is left alone. The restart trigger
    /// is reset so it cannot cancel the die trigger.
    /// </summary>
    private void GotHit()
    {
        if (mFastForward.state == FastForward.FastForwardState.Enabled)
        {
            mFastForward.state = FastForward.FastForwardState.Disabled;
        }
        mCharacterAnimator.SetBool("isJumping", false);
        mIdleTimeCounter = 0f;
        mCharacterAnimator.SetBool("idle", false);
        mCharacterAnimator.ResetTrigger("restart");
        mCharacterAnimator.SetTrigger("die");
        mIsCharacterDead = true;
    }

    public bool IsBuildingFalling()
    {
        return mBBuildingFalling;
    }

    /// <summary>
    /// Starts the sinking once, with its warning, alarm and earthquake sound; teardown stops the
    /// earthquake sound.
    /// </summary>
    public void StartBuildingFalling()
    {
        if (!mBBuildingFalling)
        {
            mBBuildingFalling = true;
            mGameCanvasAnimator.Play("WarningAnimation");
            Singleton<AudioManager>.Instance.playAlarmSound();
            Singleton<AudioManager>.Instance.playEarthquakeSound();
        }
    }

    /// <summary>
    /// Dome state machine whose setter does the side effects: showing or hiding the dome object,
    /// starting or stopping its sound and animations, and loading the counter for the new state.
    /// </summary>
    private class ProtectiveDome
    {
        private ProtectiveDomeState _state;
        public float durationCounter;
        public float runningTime;
        public GameObject domeObject;
        public Animator animator;
        public float fadeTime = 1.5f;

        public ProtectiveDomeState state
        {
            get
            {
                return _state;
            }
            set
            {
                Debug.Log("State changed from " + state + " to " + value);
                _state = value;
                switch (_state)
                {
                    case ProtectiveDomeState.Disabled:
                        domeObject.SetActive(false);
                        Singleton<AudioManager>.Instance.stopDomeSound();
                        break;
                    case ProtectiveDomeState.FadeIn:
                        domeObject.SetActive(true);
                        durationCounter = 0f;
                        Singleton<AudioManager>.Instance.playDomeSound();
                        animator.Play("ProtectiveDomeFadeIn");
                        break;
                    case ProtectiveDomeState.Running:
                        // Subtracting 2 for fade-in and fade-out and 3 for the warning makes the
                        // dome's total life equal runningTime.
                        durationCounter = runningTime - 2f - 3f;
                        break;
                    case ProtectiveDomeState.Warning:
                        durationCounter = 3f;
                        animator.Play("ProtectiveDomeWarningAnimation");
                        break;
                    case ProtectiveDomeState.FadeOut:
                        durationCounter = 1f;
                        animator.Play("ProtectiveDomeFadeOut");
                        break;
                }
            }
        }

        public enum ProtectiveDomeState
        {
            Disabled = 0,
            FadeIn = 1,
            Running = 2,
            Warning = 3,
            FadeOut = 4,
        }
    }

    /// <summary>
    /// Fast-forward state. Update's running branch and UpdateFastForward read and change speed and
    /// the counter.
    /// </summary>
    private class FastForward
    {
        public FastForwardState state;
        public float speed;
        public float slowdownPerTime;
        public float durationCounter;
        public float slowDownTime = 1f;

        public enum FastForwardState
        {
            Disabled = 0,
            Enabled = 1,
            SlowingDownToStop = 2,
        }
    }

    /// <summary>
    /// End walk-off rates: 90° per second of turning and 0.5 units per second of travel over 2
    /// seconds.
    /// </summary>
    private class CharacterWinGameAnimation
    {
        public static float ANIMATION_TIME = 2f;
        public static float TURNING_TIME = 1f;
        public static float DISTANCE = 1f;

        public float timeCounter;
        public float rotationPerTime;
        public float distancePerTime;

        public CharacterWinGameAnimation()
        {
            rotationPerTime = 90f / TURNING_TIME;
            distancePerTime = DISTANCE / ANIMATION_TIME;
        }
    }

    /// <summary>
    /// Per-ball state. outCounter is how far inside the wall surface the ball is, and angle is its
    /// position around the tower in radians.
    /// </summary>
    private class BadBallInfo
    {
        public Collider ballCollider;
        public Rigidbody rigidbody;
        public float angle;
        public State state;
        public AudioSource audioSource;
        public float ballSpeed = 1f;
        public float outCounter = 0.2f;
        public float littleJumpCounter = 0.2f;

        public GameObject badBall { get; set; }

        public enum State
        {
            GoingOutOfWall = 0,
            Rolling = 1,
            GettingIntoWall = 2,
        }
    }

    /// <summary>
    /// Character size states and sizes; cameraExtra pulls the follow camera in toward the tower as
    /// the character shrinks.
    /// </summary>
    public class DragonResize
    {
        public static float MAX_SIZE = 2f;
        public static float MIN_SIZE = 1.3f;

        public float timeCounter;
        public State state = State.Big;
        public float transitionTime = 0.5f;
        public float cameraExtra = 1f;

        public enum State
        {
            Small = 0,
            GettingBig = 1,
            Big = 2,
            GettingSmall = 3,
        }
    }

    /// <summary>
    /// Running intent set by UI events, fast-forward and key presses, and cleared by stop events,
    /// arrow-key release or the end of a slowdown.
    /// </summary>
    private enum CharacterRunningState
    {
        Idle = 0,
        RunningLeft = 1,
        RunningRight = 2,
    }
}
