/*
 * Builds one world's level grid inside a given rectangle. It sizes itself, splits the padded area
 * into rows of three boxes, creates a normal box prefab for each level and a boss prefab for the
 * last one, and gives each box its global level index. Initialize builds only after Start has run
 * and only once. Earlier calls just store the rectangle and world, and Start replays them.
 */
using UnityEngine;

public class LevelSelectionScript : MonoBehaviour 
{
	private static int NUM_OF_LEVELS_IN_ROW = 3;
	private static float PADDING_TOP = 0.125f;
	private static float PADDING_LEFT = 0.1f;
	private static float PADDING_RIGHT = 0.1f;

	private bool hasStarted = false;
	private bool initialized = false;

	private Rect pendingRect;
	private int pendingWorldIndex;

	void Start () 
	{
		hasStarted = true;
		Initialize(pendingRect, pendingWorldIndex);
	}

	void onLevelClick(int levelIndex)
	{
		Debug.Log("Level click " + levelIndex);
	}

	public void Initialize(Rect rect, int worldIndex)
	{
		if (hasStarted && !initialized)
		{
			//set rect size
			RectTransform rectTransform = GetComponent<RectTransform>();
			rectTransform.sizeDelta = new Vector2(rect.width, rect.height);

			//calculate number of rows
			int numOfRows = (int)Mathf.Ceil((float)Constants.NUM_OF_LEVELS_IN_WORLD/NUM_OF_LEVELS_IN_ROW);

			//calculate offsets
			float paddingTop = rectTransform.rect.height * PADDING_TOP;
			// Bottom padding reuses the top ratio.
			float paddingBottom = rectTransform.rect.height * PADDING_TOP;
			float paddingLeft = rectTransform.rect.width * PADDING_LEFT;
			float paddingRight = rectTransform.rect.width * PADDING_RIGHT;
			
			float contentWidth = rectTransform.rect.width - paddingLeft - paddingRight;
			float contentHeight = rectTransform.rect.height - paddingBottom - paddingTop;
			
			//calculate boxes sizes
			float boxWidth = contentWidth/NUM_OF_LEVELS_IN_ROW;
			float boxHeight = contentHeight/numOfRows;
			
			//calculate grid
			int xMin = -(NUM_OF_LEVELS_IN_ROW/2);
			int xMax = NUM_OF_LEVELS_IN_ROW/2;
			
			int yMin = -(numOfRows/2);
			int yMax = numOfRows/2;
			
			int levelIndex = 0;
			
			for (int y=yMax; y>=yMin; y--)
			{
				for (int x=xMin; x<=xMax; x++)
				{
					//break if we already place all levels
					levelIndex++;
					// The break leaves only the inner loop. Later rows hit it again at once, so no
					// extra box is created.
					if (levelIndex > Constants.NUM_OF_LEVELS_IN_WORLD)
					{
						break;
					}

					//place level box
					string prefabPath = (levelIndex == Constants.NUM_OF_LEVELS_IN_WORLD) ? "UI/LevelBossBoxUI" : "UI/LevelBoxUI";
					GameObject levelBox = (GameObject)Instantiate(Resources.Load(prefabPath),
					                                              Vector3.zero,
					                                              Quaternion.identity);

					//parent and position levels
					levelBox.transform.SetParent(gameObject.transform);
					// Box positions are offsets from the middle, shifted down by 90 units.
					levelBox.transform.localPosition = new Vector2(x * boxWidth, y*boxHeight - 90);
					levelBox.transform.localScale = Vector3.one;

					//set data for box
					levelBox.GetComponentInChildren<LevelBoxScript>().setParams(levelIndex + worldIndex * Constants.NUM_OF_LEVELS_IN_WORLD);
				}
			}

			initialized = true;
		}
		else
		{
			// Before Start these values are stored, and Start passes them back in.
			pendingRect = rect;
			pendingWorldIndex = worldIndex;
		}
	}
}
