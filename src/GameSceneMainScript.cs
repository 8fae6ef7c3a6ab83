/*
 * Scene-side handlers for the game's buttons: Start asks GameManager to set up the level and
 * prepares the sound and music toggle images, and the other methods forward pause, resume,
 * restart, level-select and next-world actions to GameManager while starting or stopping the
 * matching audio.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneMainScript : MonoBehaviour
{
    private Image mToggleSoundsImage;
    private Image mToggleMusicImage;
    private Sprite mSoundsOnSprite;
    private Sprite mSoundsOffSprite;
    private Sprite mMusicOnSprite;
    private Sprite mMusicOffSprite;
    private Text mLevelNameText;

    void Start()
    {
        // Level setup runs first, with no checkpoint.
        Singleton<GameManager>.Instance.InitializeGame(true, null);

        // get buttons references
        mLevelNameText = GameObject.Find("LevelNameText").GetComponent<Text>();
        mToggleSoundsImage = GameObject.Find("ToggleSoundsImage").GetComponent<Image>();
        mToggleMusicImage = GameObject.Find("ToggleMusicImage").GetComponent<Image>();

        // The sprites the images carry at Start are taken as the on states; the off sprites are
        // loaded from Resources.
        mSoundsOnSprite = mToggleSoundsImage.sprite;
        mMusicOnSprite = mToggleMusicImage.sprite;

        mSoundsOffSprite = Resources.Load<Sprite>("pause-menu-bt-sounds-off");
        mMusicOffSprite = Resources.Load<Sprite>("pause-menu-bt-music-off");

        mToggleSoundsImage.sprite = Singleton<GameManager>.Instance.playerData.general.soundsEnabled ? mSoundsOnSprite : mSoundsOffSprite;
        mToggleMusicImage.sprite = Singleton<GameManager>.Instance.playerData.general.musicEnabled ? mMusicOnSprite : mMusicOffSprite;
    }
    
    private void UpdateScreen()
    {
        // update the level name
        mLevelNameText.text = "LVL " + (Singleton<GameManager>.Instance.absoluteLevelIndex + 1);
    }

    #region Game Canvas Events
    
    /// <summary>
    /// Saves first, so toggles changed in the pause menu are stored; the ring-of-fire sound
    /// restarts whatever the music setting is.
    /// </summary>
    public void OnPlayButtonPressed()
    {
        Singleton<GameManager>.Instance.SaveData();
        Singleton<GameManager>.Instance.OnPlayButtonPressed();

        if (Singleton<GameManager>.Instance.playerData.general.musicEnabled)
        {
            AudioManager.Instance.playGameScreenMusic();
        }
        AudioManager.Instance.playRingOfFireSound();
    }

    public void OnLevelButtonPressed()
    {
        // Hides the pause panel before leaving for level selection.
        GameObject.Find("PausedGameMainPanel").SetActive(false);
        Singleton<GameManager>.Instance.OnLevelsButtonPressed();
    }

    public void OnGamePause()
    {
        Singleton<GameManager>.Instance.OnGamePause();
        AudioManager.Instance.pauseGameScreenMusic();
        AudioManager.Instance.stopRingOfFireSound();
        AudioManager.Instance.stopDomeSound();
        // The level name text is refreshed on every pause.
        UpdateScreen();
    }

    public void OnRestartGame()
    {
        Singleton<GameManager>.Instance.OnGameRestart();
    }

    public void OnToggleSounds()
    {
        // Flips the setting in player data; the save in OnPlayButtonPressed stores it.
        Singleton<GameManager>.Instance.playerData.general.soundsEnabled = !Singleton<GameManager>.Instance.playerData.general.soundsEnabled;
        mToggleSoundsImage.sprite = Singleton<GameManager>.Instance.playerData.general.soundsEnabled ? mSoundsOnSprite : mSoundsOffSprite;
    }

    public void OnToggleMusic()
    {
        Singleton<GameManager>.Instance.playerData.general.musicEnabled = !Singleton<GameManager>.Instance.playerData.general.musicEnabled;
        mToggleMusicImage.sprite = Singleton<GameManager>.Instance.playerData.general.musicEnabled ? mMusicOnSprite : mMusicOffSprite;
    }

    #endregion

    #region World Finsished Canvas Events
    public void OnUIContinueToNextWorld()
    {
        Singleton<GameManager>.Instance.OnNextWorld();
    }

    #endregion
}
