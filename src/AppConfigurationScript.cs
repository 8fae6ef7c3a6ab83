using UnityEngine;

public class AppConfigurationScript : MonoBehaviour {

	public static int DBVersion = 1;
    public static string DefaultLanguage = "English";
	
    public static string GAME_VER = "1";
    /// <summary>
    /// Also serves as the key argument for decrypting the remote settings, so changing it breaks
    /// reading the server file.
    /// </summary>
    public static string SCREEN_SIZE_MAX = "1024x800";
    /// <summary>
    /// Changing this name points storage at a different local file.
    /// </summary>
    public static string LocalStorageFileName = "gameData7";

    public static float GAME_BACKGROUND_NEAR_SPEED = 0.9f;
    public static float GAME_BACKGROUND_FAR_SPEED = 0.95f;
    public static float GAME_GROUND_SPEED = 0.8f;

	// This is the limits of Taper move time
	public static float MIN_TAPER_MOVE_TIME = 0.5f;
	public static float MAX_TAPER_MOVE_TIME = 100f;
	public static float MAX_TAPER_MOVE_START_OFFSET = 50f;
    public static float GYROSCOPE_X_MAX_ROTATION = 0.8f;

	public static float GHOST_SHOW_EFFECT_TIME = 0.5f;
	public static float GHOST_HIDE_EFFECT_TIME = 0.5f;

	public static float VANISH_TAPER_HEIGHT_DIVIDER = 1;  // This is to make vanish taper higher so it will be better feeling that little tapers DOESNT vanish but bigger tapers DOES vanish

	/// <summary>
	/// Star thresholds as fractions of progress, in ascending order.
	/// </summary>
	public static float GAME_STAR1_PLACE = 0.3f;
	public static float GAME_STAR2_PLACE = 0.8f;
	public static float GAME_STAR3_PLACE = 1.0f;

	public static float JUMP_HEIGHT_REGULAR_SIZE = 190f;
	public static float JUMP_HEIGHT_SMALL_SIZE = 140f;

    public static int TIME_FOR_TICK_COUNT = 5;

    public static string SERVER_CONF_URL = "https://config.example/TowerClimb/proj_config_enc.txt";
   
}
