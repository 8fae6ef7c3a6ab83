// The two scenes and the prefabs the scripts look up, laid out as the Unity editor held them:
// names, components, tags, parents, button targets and the animation clips' events. No art.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		// The builders are only handed to Host here; none of them runs inside Register.
		Host.RegisterScene("LevelSelectionScene", BuildLevelSelection);
		Host.RegisterScene("GameScene", BuildGame);
		RegisterPrefabs();
	}

	// ---- building helpers ----

	static GameObject Go(string name, GameObject parent = null, string tag = null)
	{
		GameObject g = new GameObject(name);
		// With worldPositionStays false, the new object keeps its local zero position, so it sits
		// exactly at its parent.
		if (parent != null) g.transform.SetParent(parent.transform, false);
		// A null tag leaves the object's default tag in place.
		if (tag != null) g.tag = tag;
		return g;
	}

	static GameObject Ui(string name, GameObject parent, float w = 100f, float h = 100f, float x = 0f, float y = 0f)
	{
		GameObject g = new GameObject(name);
		// When the object is a canvas, its RectTransform holds the size that Commands.OnScreen
		// tests against.
		RectTransform rt = g.AddComponent<RectTransform>();
		rt.sizeDelta = new Vector2(w, h);
		if (parent != null) g.transform.SetParent(parent.transform, false);
		// x and y are local offsets from the parent's centre. This offset is what
		// Commands.OnScreen measures against a canvas's half size.
		g.transform.localPosition = new Vector3(x, y, 0f);
		return g;
	}

	static GameObject CanvasObject(string name, GameObject parent = null)
	{
		// Every canvas is one screen in size, the rectangle Commands.OnScreen uses to decide what
		// a player can see.
		GameObject g = Ui(name, parent, Constants.SCREEN_WIDTH, Constants.SCREEN_HEIGHT);
		g.AddComponent<Canvas>();
		return g;
	}

	static Image Img(string name, GameObject parent, string sprite = null, float w = 100f, float h = 100f, float x = 0f, float y = 0f)
	{
		Image image = Ui(name, parent, w, h, x, y).AddComponent<Image>();
		// Without a sprite path, the Image keeps no sprite.
		if (sprite != null) image.sprite = Resources.Load<Sprite>(sprite);
		return image;
	}

	static Text Label(string name, GameObject parent, string text = "", float x = 0f, float y = 0f)
	{
		// Every label is 400 by 80, whatever its text.
		Text t = Ui(name, parent, 400f, 80f, x, y).AddComponent<Text>();
		t.text = text;
		return t;
	}

	// A button whose onClick calls `method` on `target`'s scripts, as wired in the inspector.
	static GameObject Btn(string name, GameObject parent, GameObject target, string method, float x = 0f, float y = 0f, string sprite = null)
	{
		// The button is a 200 by 120 Image plus a Button. With a null target its onClick stays
		// empty, so the click command finds a Button, reports no error and calls nothing.
		GameObject g = Img(name, parent, sprite, 200f, 120f, x, y).gameObject;
		Button button = g.AddComponent<Button>();
		if (target != null) button.onClick.AddListener(Call(target, method));
		return g;
	}

	static UnityAction Call(GameObject target, string method)
	{
		// The method is sent by name on each click to every script on target. The count Send
		// returns is discarded, so a click never reports a name that no script has.
		return () => Host.Send(target, method);
	}

	static GameObject Mesh(string name, GameObject parent = null, string tag = null)
	{
		GameObject g = Go(name, parent, tag);
		// Only a MeshRenderer is added: no mesh, material or collider.
		g.AddComponent<MeshRenderer>();
		return g;
	}

	static AudioClip Clip(string name)
	{
		// The `as` cast gives null when what loads is not an AudioClip.
		return Resources.Load(name, typeof(AudioClip)) as AudioClip;
	}

	// ---- LevelSelectionScene ----

	static void BuildLevelSelection()
	{
		// GameStarter is the first object built, so its script is first among this scene's
		// components.
		Go("GameStarter").AddComponent<GameStarterScript>();

		// Added before the canvases' scripts: its Start hides LevelSelectionCanvas before that
		// canvas's script would start.
		GameObject opening = Go("OpeningScreensScene");
		opening.AddComponent<Animator>();
		AudioSource music = opening.AddComponent<AudioSource>();
		// The opening music loops; this object's Animator declares no clips.
		music.clip = Clip("opening_screen_music");
		music.loop = true;
		opening.AddComponent<OpneningScreensScript>();

		Mesh("3DBackground");
		GameObject towers = Go("Towers");
		// There is one tower per world, Tower1 up to Tower plus Constants.NUM_OF_WORLDS, all
		// children of Towers.
		for (int i = 1; i <= Constants.NUM_OF_WORLDS; i++) Mesh("Tower" + i, towers);

		GameObject welcome = CanvasObject("WelcomeScreenCanvas");
		Animator welcomeAnimator = welcome.AddComponent<Animator>();
		// Each clip takes a length in seconds, a method sent at its start and one sent at its end.
		// Here each 0.5 s clip only names an end method for this canvas's scripts.
		welcomeAnimator.DeclareClip("OpeningScreenShowAnimation", 0.5f, null, "OnShowAnimationFinished");
		welcomeAnimator.DeclareClip("OpeningScreenHideAnimation", 0.5f, null, "OnHideAnimationFinished");
		welcome.AddComponent<WelcomeScreenScript>();
		// Everything on the welcome screen except PlayButton hangs under this 1080 by 1920 panel;
		// PlayButton is a direct child of the canvas.
		GameObject rest = Ui("AllBesidePlayButton", welcome, 1080f, 1920f);
		// Both cloud strips are 2160 wide, twice their panel's 1080, and each moves with
		// CloudsMoveScript. The far strip sits higher, at y = 600 against 300.
		Img("CloudsFarImage", rest, "clouds-far", 2160f, 400f, 0f, 600f).gameObject.AddComponent<CloudsMoveScript>();
		Img("CloudsNearImage", rest, "clouds-near", 2160f, 400f, 0f, 300f).gameObject.AddComponent<CloudsMoveScript>();
		Img("LogoImage", rest, "logo", 800f, 300f, 0f, 650f);
		// The settings button messages the opening-screens object, not the settings canvas.
		Btn("SettingsButton", rest, opening, "OnSettingsToggle", -420f, -840f);
		Btn("GooglePlayButton", rest, welcome, "OnGooglePlayButtonPressed", 420f, -840f);
		// GameCenterButton has no listener. It shares x = 420, y = -840 with GooglePlayButton and
		// GooglePlayAchievementButton.
		Btn("GameCenterButton", rest, null, null, 420f, -840f);
		Btn("GooglePlayAchievementButton", rest, welcome, "OnGoogleAchievementButtonPressed", 420f, -840f);
		Btn("GooglePlayLeaderboardButton", rest, welcome, "OnGoogleLeaderboardButtonPressed", 250f, -840f);
		GameObject head = Img("DragonHeadImage", rest, "dragon-head", 400f, 400f, 0f, -450f).gameObject;
		head.AddComponent<CharacterHeadMoveScript>();
		// The closed eyes: hidden but for the blinks.
		Image eyes = Img("DragonEyesImage", head, "dragon-eyes", 200f, 80f);
		eyes.enabled = false;
		eyes.gameObject.AddComponent<CharacterBlinkScript>();
		// The play button sends OnPlayPressed to the opening object; its ring is a child image
		// turned by RotatePlayButtonRing.
		GameObject play = Btn("PlayButton", welcome, opening, "OnPlayPressed", 0f, 0f, "play-button");
		Img("PlayRingImage", play, "play-ring", 300f, 300f).gameObject.AddComponent<RotatePlayButtonRing>();

		GameObject levels = CanvasObject("LevelSelectionCanvas");
		Animator levelsAnimator = levels.AddComponent<Animator>();
		// These end methods are sent to this canvas's scripts, including the LevelsSelectionScript
		// added next.
		levelsAnimator.DeclareClip("ShowLevelSelectionAnimation", 0.5f, null, "OnShowAnimationFinished");
		levelsAnimator.DeclareClip("BackToWelcomeScreenAnimation", 0.5f, null, "OnBackToWelcomeScreenAnimationFinished");
		levels.AddComponent<LevelsSelectionScript>();
		// WorldsScrollPanel starts empty; CenterReference is a 10 by 10 marker at the canvas
		// centre.
		Ui("WorldsScrollPanel", levels, 1080f, 1920f);
		Ui("CenterReference", levels, 10f, 10f);
		// The heart panel sits at the top left, at (-300, 860). Its PlusButton sends OnAddLives to
		// the opening object.
		GameObject hearts = Ui("HeartPanel", levels, 400f, 120f, -300f, 860f);
		Img("HeartImage", hearts, "heart");
		Label("EnergyCount", hearts);
		Label("TimerText", hearts, "", 0f, -60f);
		Btn("PlusButton", hearts, opening, "OnAddLives", 150f, 0f);
		Label("LevelNameText", levels, "", 0f, 700f);
		Ui("DotsPanel", levels, 300f, 60f, 0f, -860f);
		// Method names are matched exactly as written, so onBackPressed keeps its lower-case first
		// letter.
		Btn("BackButton", levels, opening, "onBackPressed", -450f, -860f);

		GameObject settings = CanvasObject("SettingsPanelCanvas");
		Animator settingsAnimator = settings.AddComponent<Animator>();
		settingsAnimator.DeclareClip("ShowSettingsAnimation", 0.5f, null, "OnSettingShowAnimationFinished");
		settingsAnimator.DeclareClip("HideSettingsAnimation", 0.5f, null, "OnSettingHideAnimationFinished");
		settings.AddComponent<SettingsScript>();
		Label("VersionText", settings, "", 0f, -800f);
		// The two toggle buttons are named as images, start with the "on" sprites and message the
		// settings canvas's own script. RateUsButton alone goes to the opening object.
		Btn("ToggleSoundsImage", settings, settings, "OnToggleSounds", -150f, 300f, "pause-menu-bt-sounds-on");
		Btn("ToggleMusicImage", settings, settings, "OnToggleMusic", 150f, 300f, "pause-menu-bt-music-on");
		Btn("RestorePurchaseButton", settings, settings, "OnRestorePurchase", 0f, 100f);
		Btn("RateUsButton", settings, opening, "OnSettingsShowRateUsBox", 0f, -50f);
		Btn("AboutButton", settings, settings, "OnAbout", 0f, -200f);
		Btn("CloseSettingsButton", settings, settings, "OnCloseSettings", 420f, 800f);
		// AboutTextPanel is 900 by 1600, placed at y = -407.
		Ui("AboutTextPanel", settings, 900f, 1600f, 0f, -407f);

		GameObject popup = CanvasObject("PopupMessageCanvas");
		Animator popupAnimator = popup.AddComponent<Animator>();
		popupAnimator.DeclareClip("ShowPopupMessageAnimation", 0.5f, null, "OnShowAnimationFinished");
		popupAnimator.DeclareClip("HidePopupMessageAnimation", 0.5f, null, "OnHideAnimationFinished");
		popup.AddComponent<PopupMessageScript>();
		// The message panel holds the text, a dragon image and four buttons, none of which gets a
		// listener here.
		GameObject panel = Ui("MessagePanel", popup, 800f, 600f);
		Label("MessageText", panel, "", 0f, 100f);
		Img("DragonImage", panel, "popup-dragon", 200f, 200f, 0f, 250f);
		// Button i takes buttonX[i - 1], so Button1 sits at x = -200, Button2 at 200 and Button3
		// at 0, all at y = -200. Each has a label child named Button1Text, Button2Text or
		// Button3Text.
		float[] buttonX = { -200f, 200f, 0f };
		for (int i = 1; i <= 3; i++)
			Label("Button" + i + "Text", Btn("Button" + i, panel, null, null, buttonX[i - 1], -200f));
		Btn("CloseButton", panel, null, null, 350f, 250f);
	}

	// ---- GameScene ----

	static void BuildGame()
	{
		GameObject scene = Go("GameScene");
		// The scene object's AudioSource loops but gets no clip here.
		scene.AddComponent<AudioSource>().loop = true;

		// The camera is tagged MainCamera, the tag Unity's Camera.main looks for, and carries a
		// trigger BoxCollider.
		GameObject camera = Go("Main Camera", null, "MainCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<BoxCollider>().isTrigger = true;
		camera.AddComponent<GameCameraScript>();

		// The dragon's BoxCollider is solid. With Commands.Touch it therefore gets collision
		// messages from solid objects and trigger messages from the trigger items among the
		// prefabs.
		GameObject dragon = Go("Dragon", null, Constants.TAG__CHARACTER);
		Animator dragonAnimator = dragon.AddComponent<Animator>();
		// die and crash each last 1 s and name their end methods exactly as dragonNewScript must
		// declare them.
		dragonAnimator.DeclareClip("die", 1f, null, "OnDeathAnimationFinished");
		dragonAnimator.DeclareClip("crash", 1f, null, "OnHitAnimationnFinished");
		dragon.AddComponent<Rigidbody>();
		dragon.AddComponent<BoxCollider>();
		dragon.AddComponent<dragonNewScript>();
		Go("ExplosionMobile", dragon).AddComponent<ParticleSystem>();
		Go("ProtectiveDome", dragon).AddComponent<Animator>();
		Go("Object002", dragon).AddComponent<SkinnedMeshRenderer>();
		GameObject poof = Go("poof_animation", dragon);
		Animator poofAnimator = poof.AddComponent<Animator>();
		poofAnimator.DeclareClip("poof_animation", 0.5f, null, "OnPoofAnimationFinished");
		// As the default state, poof_animation plays when the object is shown and sends
		// OnPoofAnimationFinished 0.5 s later.
		poofAnimator.defaultState = "poof_animation";
		poof.AddComponent<PoofAnimationScript>();
		// The rock poof is a one-shot sprite sheet that its clip starts when it is shown. The event
		// sits at the clip's time 0, which Unity sends in the animation step after the sheet's Start.
		GameObject rockPoof = Mesh("rock_poof", dragon);
		Animator rockPoofAnimator = rockPoof.AddComponent<Animator>();
		rockPoofAnimator.DeclareClip("rock_poof", 0f, null, "StartWork");
		rockPoofAnimator.defaultState = "rock_poof";
		SpriteSheet rockSheet = rockPoof.AddComponent<SpriteSheet>();
		// The sheet is cut into 4 columns by 2 rows, 8 tiles, played at 16 per second.
		rockSheet._uvTieX = 4;
		rockSheet._uvTieY = 2;
		rockSheet._fps = 16;

		// The paused canvas comes first so that GameObject.Find("LevelNameText") in
		// GameSceneMainScript finds its own text, as in the editor's scene.
		GameObject canvases = Go("Canvases");
		// All three game canvases are children of Canvases, the paused one first.
		GameObject paused = CanvasObject("PausedGameCanvas", canvases);
		GameObject pausedPanel = Ui("PausedGameMainPanel", paused, 900f, 1200f);
		Label("LevelNameText", pausedPanel, "", 0f, 450f);
		// The pause menu's buttons all message the GameScene object, whose GameSceneMainScript is
		// added at the end of this method.
		Btn("ToggleSoundsImage", pausedPanel, scene, "OnToggleSounds", -150f, 200f, "pause-menu-bt-sounds-on");
		Btn("ToggleMusicImage", pausedPanel, scene, "OnToggleMusic", 150f, 200f, "pause-menu-bt-music-on");
		Btn("PlayButton", pausedPanel, scene, "OnPlayButtonPressed", 0f, 0f);
		Btn("RestartButton", pausedPanel, scene, "OnRestartGame", -250f, -250f);
		Btn("LevelsButton", pausedPanel, scene, "OnLevelButtonPressed", 250f, -250f);

		GameObject game = CanvasObject("GameCanvas", canvases);
		Animator gameAnimator = game.AddComponent<Animator>();
		// LevelNameSlideAnimation and LiveDecreaseAnimation name a start method as well as an end
		// method.
		gameAnimator.DeclareClip("LevelNameSlideAnimation", 1f, "OnShowLevelNameAnimationStarted", "OnShowLevelAnimationFinished");
		gameAnimator.DeclareClip("LiveDecreaseAnimation", 1f, "OnShowHeartLooseAnimationStart", "OnShowHeartLooseAnimationFinish");
		gameAnimator.DeclareClip("TimeAddedAnimation", 1f, null, "OnTimeItemAnimationFinished");
		game.AddComponent<GameCanvasScript>();
		Img("BrokenGlassImage", game, "broken-glass", 1080f, 1920f);
		Img("StarImage", game, "star-on", 80f, 80f);
		// The lives panel sits at the top left, at (-400, 860), holding the heart, LivesText and
		// NewLivesText.
		GameObject lives = Ui("LivesPanel", game, 300f, 100f, -400f, 860f);
		Img("HeartImage", lives, "heart");
		Label("LivesText", lives);
		Label("NewLivesText", lives);
		GameObject bar = Ui("StarsBarPanel", game, 500f, 60f, 0f, 860f);
		// The progress image starts 70 wide inside the 500-wide bar.
		Img("StarsBarProgressImage", bar, "stars-bar", 70f, 40f);
		GameObject starRow = Ui("StarsPanel", bar, 500f, 60f);
		// One star-off sprite is loaded and given to all three stars, Star1Image to Star3Image,
		// which get no sprite path of their own.
		Sprite starOff = Resources.Load<Sprite>("star-off");
		for (int i = 1; i <= 3; i++) Img("Star" + i + "Image", starRow, null, 60f, 60f).sprite = starOff;
		// This is the second LevelNameText: GameObject.Find meets the paused canvas's copy first.
		Label("LevelNameText", game, "", 0f, 300f);
		GameObject timer = Ui("TimerPanel", game, 300f, 100f, 400f, 760f);
		// The timer label carries its own Animator, with no clips declared.
		Label("GameTimerText", timer).gameObject.AddComponent<Animator>();
		Label("TimeItemIndicator", timer, "", 0f, -80f);
		// TIME OVER is set at build time, so the screen command lists it whenever this label
		// counts as shown.
		Label("TimeOverText", game, "TIME OVER");
		GameObject gamePanel = Ui("GamePanel", game, 1080f, 1920f);
		// GamePanel covers the whole canvas and holds the steering images and GamePanelScript.
		gamePanel.AddComponent<GamePanelScript>();
		// Its top edge (y + height) is the panel's y = 0: touches below it steer the dragon.
		Img("SideButtonsBKImage", gamePanel, "side-buttons-bk", 1080f, 400f, 0f, -400f);
		// The three controls sit at y = -760: left at x = -410, right at -125 and jump at 385.
		Img("LeftImage", gamePanel, "run-bt-left-up", 200f, 200f, -410f, -760f);
		Img("RightImage", gamePanel, "run-bt-right-up", 200f, 200f, -125f, -760f);
		Img("JumpImage", gamePanel, "jump-bt-up", 200f, 200f, 385f, -760f);
		// The pause button sits at the top right, at (450, 860), and messages the GameScene
		// object.
		Btn("PauseButton", game, scene, "OnGamePause", 450f, 860f);

		GameObject finished = CanvasObject("WorldFinishedCanvas", canvases);
		finished.AddComponent<WorldFinishCanvas>();
		Label("Header", finished, "", 0f, 600f);
		// The continue button carries a ContinueButtonText label and sends OnUIContinueToNextWorld
		// to the GameScene object.
		Label("ContinueButtonText", Btn("ContinueButton", finished, scene, "OnUIContinueToNextWorld", 0f, -500f));
		Label("ComingSoonText", finished, "More worlds are coming soon", 0f, -300f);

		// The stars and the three weather effects are root objects with only a ParticleSystem
		// each.
		Go("StarsParticleSystem").AddComponent<ParticleSystem>();
		Go("Weather_DustStorm").AddComponent<ParticleSystem>();
		Go("Weather_Rain").AddComponent<ParticleSystem>();
		Go("Weather_Snow").AddComponent<ParticleSystem>();
		Mesh("BackgroundNear");
		Mesh("BackgroundFar");
		Mesh("Ground");
		Go("towerGameObject");
		// The floor plane sits one unit below the origin with a trigger collider, so
		// Commands.Touch gives it trigger messages.
		GameObject floor = Go("FloorPlane");
		floor.transform.position = new Vector3(0f, -1f, 0f);
		floor.AddComponent<BoxCollider>().isTrigger = true;
		floor.AddComponent<FloorPlaneScript>();

		// Last: its Start (InitializeGame) needs the canvases' scripts started.
		scene.AddComponent<GameSceneMainScript>();
	}

	// ---- prefabs ----

	static void RegisterPrefabs()
	{
		// Each builder makes a fresh root with its children and returns it; a null parent keeps
		// the root at the top of its tree.
		Host.RegisterPrefab("UI/BirdImage", () => {
			GameObject g = Img("BirdImage", null, "bird", 100f, 60f).gameObject;
			g.AddComponent<Animator>();
			return g;
		});
		Host.RegisterPrefab("UI/WorldSelectionUI", () => {
			GameObject g = Ui("WorldSelectionUI", null, 1080f, 1920f);
			// LevelSelectionScript sits on the LevelsGrid child, not on the prefab's root.
			Ui("LevelsGrid", g, 1080f, 1920f).AddComponent<LevelSelectionScript>();
			return g;
		});
		Host.RegisterPrefab("UI/LevelBoxUI", () => {
			GameObject g = LevelBox("LevelBoxUI");
			Label("LevelText", g);
			// The three stars sit at x = (i - 2) * 60, that is -60, 0 and 60, and 70 units below
			// the box centre.
			for (int i = 1; i <= 3; i++) Img("Start" + i + "Image", g, "level-star", 50f, 50f, (i - 2) * 60f, -70f);
			return g;
		});
		Host.RegisterPrefab("UI/LevelBossBoxUI", () => {
			GameObject g = LevelBox("LevelBossBoxUI");
			Label("MinStarsText", g, "", 0f, -70f);
			Img("LockImage", g, "lock");
			// The boss box shows a lock and a single star at x = -80, beside MinStarsText.
			Img("StarImage", g, "level-star", 50f, 50f, -80f, -70f);
			return g;
		});
		Host.RegisterPrefab("UI/DotToggleButton", () => {
			GameObject g = Img("DotToggleButton", null, "dot", 40f, 40f).gameObject;
			// The dot carries a Toggle, so the click command flips its isOn.
			g.AddComponent<Toggle>();
			return g;
		});

		Host.RegisterPrefab("FloorCylinder", () => Mesh("FloorCylinder"));
		for (int i = 1; i <= 4; i++)
		{
			// name is declared inside the loop so each lambda keeps its own string. Building the
			// name from i inside the lambda would give every builder the value i has after the
			// loop, 5.
			string name = "TowerTopWorld" + i;
			Host.RegisterPrefab(name, () => Mesh(name));
		}
		Host.RegisterPrefab("Fireworks", () => Mesh("Fireworks"));

		// AddComponent returns the script, so .gameObject hands the builder's root back.
		Host.RegisterPrefab("Coin", () => Item("Coin", Constants.TAG__COIN).AddComponent<ObjectSpinnerScript>().gameObject);
		Host.RegisterPrefab("Shield Metal", () => Item("Shield Metal", Constants.TAG__SHEILD).AddComponent<FloatingItemScript>().gameObject);
		Host.RegisterPrefab("Wall", () => Item("Wall", Constants.TAG__WALL));
		Host.RegisterPrefab("WavingFlag", () => Item("WavingFlag", Constants.TAG__FLAG));
		Host.RegisterPrefab("Bomb", () => Item("Bomb", Constants.TAG__BOMB).AddComponent<FloatingItemScript>().gameObject);
		Host.RegisterPrefab("ResizeBig", () => Item("ResizeBig", Constants.TAG__RESIZE_BIG).AddComponent<ObjectSpinnerScript>().gameObject);
		Host.RegisterPrefab("ResizeSmall", () => Item("ResizeSmall", Constants.TAG__RESIZE_SMALL).AddComponent<ObjectSpinnerScript>().gameObject);
		Host.RegisterPrefab("TimerItem", () => Item("TimerItem", Constants.TAG__TIMER_ITEM).AddComponent<ObjectSpinnerScript>().gameObject);
		// The flame uses 4 by 4 tiles at 16 per second.
		Host.RegisterPrefab("GhostFireball", () => {
			AnimatedTextureUV flame = Item("GhostFireball", Constants.TAG__GHOST_FIREBALL).AddComponent<AnimatedTextureUV>();
			flame._uvTieX = 4;
			flame._uvTieY = 4;
			flame._fps = 16;
			return flame.gameObject;
		});
		Host.RegisterPrefab("CheckPoint", () => {
			// The checkpoint's trigger collider and CheckpointScript are on the root; Flag is a
			// child mesh.
			GameObject g = Item("CheckPoint", Constants.TAG__CHECK_POINT);
			g.AddComponent<CheckpointScript>();
			Mesh("Flag", g);
			return g;
		});
		// The ghost's root has the Animator and GhostScript but no collider. The tagged trigger
		// collider sits on its Character child, so a touch by tag matches that child, and
		// Commands.Deliver walks up to the root's GhostScript when the child has no script for the
		// message.
		Host.RegisterPrefab("Ghost", () => {
			GameObject g = Go("Ghost");
			g.AddComponent<Animator>();
			g.AddComponent<GhostScript>();
			Item("Character", Constants.TAG__GHOST).transform.SetParent(g.transform, false);
			return g;
		});
		Host.RegisterPrefab("BadBall", () => {
			// Unlike the other items, the ball gets a Rigidbody, and its rolling sound loops.
			GameObject g = Item("BadBall", Constants.TAG__BAD_BALL);
			g.AddComponent<Rigidbody>();
			AudioSource rolling = g.AddComponent<AudioSource>();
			rolling.clip = Clip("ball_rolling_sound");
			rolling.loop = true;
			return g;
		});
		Host.RegisterPrefab("LogElement", () => {
			GameObject g = Go("LogElement");
			g.AddComponent<LogMovement>();
			g.AddComponent<AudioSource>().clip = Clip("log_out_sound");
			// LogBody gets a null tag, so it keeps its default tag. It carries the trigger
			// collider and LogBodyScript, while LogMovement and the log-out sound sit on the root.
			GameObject body = Item("LogBody", null);
			body.transform.SetParent(g.transform, false);
			body.AddComponent<LogBodyScript>();
			Mesh("log ring", g);
			return g;
		});
		Host.RegisterPrefab("Jumper", () => Animated(Item("Jumper", Constants.TAG__JUMPER)));
		Host.RegisterPrefab("FastForwardArrows", () => {
			// This prefab is built without Item, so the root has no renderer. The trigger collider
			// sits on the root, and the three arrow meshes are children.
			GameObject g = Go("FastForwardArrows", null, Constants.TAG__FAST_FORWARD);
			g.AddComponent<BoxCollider>().isTrigger = true;
			g.AddComponent<FastForwardScript>();
			for (int i = 1; i <= 3; i++) Mesh("Arrow" + i, g);
			return g;
		});
		Host.RegisterPrefab("TriggerElement1", () => Animated(Item("TriggerElement1", Constants.TAG__TRIGGER_ELEMENT)));
		Host.RegisterPrefab("TriggerElement2", () => Animated(Item("TriggerElement2", Constants.TAG__TRIGGER_ELEMENT)));
		Host.RegisterPrefab("FireSpitter", () => Animated(Mesh("FireSpitter")));
		// Each of these four is an empty root with one child mesh named after it; for example,
		// TowerPortal holds TowerPortalMesh.
		foreach (string element in new string[] { "TowerPortal", "TowerPiller", "TowerWindow", "HoleObject" })
		{
			string name = element;
			Host.RegisterPrefab(name, () => {
				GameObject g = Go(name);
				Mesh(name + "Mesh", g);
				return g;
			});
		}
	}

	static GameObject LevelBox(string name)
	{
		// A level box is a 200 by 200 Image with an empty Button and LevelBoxScript.
		GameObject g = Img(name, null, "level-box", 200f, 200f).gameObject;
		g.AddComponent<Button>();
		g.AddComponent<LevelBoxScript>();
		return g;
	}

	// A pickup or hazard: a renderer and a trigger collider, tagged for dragonNewScript.
	static GameObject Item(string name, string tag)
	{
		GameObject g = Mesh(name, null, tag);
		g.AddComponent<BoxCollider>().isTrigger = true;
		return g;
	}

	static GameObject Animated(GameObject g)
	{
		// Adds an Animator with no clips and returns the same object, so it can wrap Item or Mesh
		// in one expression.
		g.AddComponent<Animator>();
		return g;
	}
}
