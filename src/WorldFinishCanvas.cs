/*
 * Fills the world-completed screen. Start finds the header, the continue-button text and the
 * coming-soon label by name, then sets the header. For the final world it shows a different button
 * label and the coming-soon notice. Otherwise it shows the next-world label and hides the notice.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldFinishCanvas : MonoBehaviour 
{
    #region Members
    private Text mHeaderText;
	private Text mNextButtonText;
	private GameObject mComingSoonObject;
	#endregion
	#region MonoBehaviour
    // Use this for initialization
    void Start () 
	{
		Text[] texts = gameObject.GetComponentsInChildren<Text>();
		for (int i=0; i<texts.Length;i++)
		{
			if (texts[i].name == "Header")
			{
				mHeaderText = texts[i];
			}else if (texts[i].name == "ContinueButtonText")
			{
				mNextButtonText = texts[i];
			}else if (texts[i].name == "ComingSoonText")
			{
				mComingSoonObject = texts[i].gameObject;
			}
		}

		UpdateCanvasData();
    }

    public void UpdateCanvasData()
    {
        //set canvas data
		if (mHeaderText != null)
		{
			// The header null check lets UpdateCanvasData be called before Start without effect.
			mHeaderText.text = LangScript.getString("WORLD_COMPLETED");

			// The 0-based current world is compared with the last world index.
			if (GameManager.Instance.currentWorld == Constants.NUM_OF_WORLDS - 1)
			{
				mNextButtonText.text = LangScript.getString("OH_YA");
				mComingSoonObject.SetActive(true);
			}
			else
			{
				mNextButtonText.text = LangScript.getString("NEXT_WORLD");
				mComingSoonObject.SetActive(false);
			}
		}
	}

	#endregion
}
