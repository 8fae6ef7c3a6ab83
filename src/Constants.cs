/*
 * Holds game-wide settings as static fields: world and level counts, a reference screen size,
 * GameObject tag names, and leaderboard and achievement ids. The fields are static but neither
 * const nor readonly, so any code can change them at runtime.
 */
using UnityEngine;

public class Constants : MonoBehaviour {

	//general
	public static int NUM_OF_LEVELS_IN_WORLD = 15;
	public static int NUM_OF_WORLDS = 3;

	/// <summary>
	/// A portrait reference size, 1080 wide by 1920 high.
	/// </summary>
	public static float SCREEN_WIDTH = 1080f;
	public static float SCREEN_HEIGHT = 1920f;

	public static int NUMBER_OR_CYLINDER_TYPES = 3;

	public static int SCREEN_AWAKE_TIME_NOT_DURING_GAME = 120;

	//tags
	public static string TAG__TAPPER = "tapper";
	public static string TAG__BAD_BALL = "badBall";
	public static string TAG__COIN = "coin";
	public static string TAG__SHEILD = "shield";
	public static string TAG__PROTECTIVE_DOME = "protectiveDome";
	public static string TAG__CHARACTER = "character";
	public static string TAG__FLAG = "flag";
	public static string TAG__BOMB = "bomb";
	public static string TAG__JUMPER = "jumper";
	public static string TAG__JUMPER_SPRING = "jumperSpring";
	public static string TAG__FAST_FORWARD = "fastForward";
	public static string TAG__GHOST = "ghost";
	public static string TAG__CHECK_POINT = "checkpoint";
	public static string TAG__WALL = "wall";
	public static string TAG__RESIZE_BIG = "resizeBig";
	public static string TAG__RESIZE_SMALL = "resizeSmall";
	public static string TAG__GHOST_FIREBALL = "fireBall";
	public static string TAG__TRIGGER_ELEMENT = "triggerElement";
	public static string TAG__TIMER_ITEM = "timerItem";

	//leader boards & achievements
	public static string LEADERBOARD_STARS_COLLECTED__ID = "YOUR_LEADERBOARD_STARS_COLLECTED_ID";
	public static string ACHIEVMENT_INVESTIGATOR = "YOUR_ACHIEVEMENT_INVESTIGATOR_ID";
	public static string ACHIEVMENT_WITHOUT_A_SCRATCH__ID = "YOUR_ACHIEVEMENT_WITHOUT_A_SCRATCH_ID";
	public static string ACHIEVMENT_EXPLOSION_MASTER__ID = "YOUR_ACHIEVEMENT_EXPLOSION_MASTER_ID";
	public static string ACHIEVMENT_SUPER_DRAGON__ID = "YOUR_ACHIEVEMENT_SUPER_DRAGON_ID";
	public static string ACHIEVMENT_ALL_STAR__ID = "YOUR_ACHIEVEMENT_ALL_STAR_ID";

}
