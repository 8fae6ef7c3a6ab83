/*
 * Animates three arrows as a chase: every 0.15 seconds the highlight moves to the next arrow and
 * leaves a tail color on the one behind. All three then stay normal for five idle steps before the
 * round restarts.
 */
using UnityEngine;

public class FastForwardScript : MonoBehaviour {

	private Renderer[] renderers;

	private float changeColorTimeCounter;
	private float changeColorRate = 0.15f;
	private int numOfDelayBetweenRounds = 5;

	private int currentArrowIndex;

	private Color normalColor = new Color (112f/256f, 121f/256f, 126f/256f);
	private Color highlitedColor = new Color (190f/256f, 256f/256f, 61f/256f);
	private Color tailColor = new Color (175f/256f, 191f/256f, 0.55f);

	// Use this for initialization
	void Start () {
		
		// Needs at least three renderers on this object and its children, since Update indexes 0
		// to 2.
		renderers = GetComponentsInChildren<Renderer> ();
		renderers [0].material.color = highlitedColor;

		changeColorTimeCounter = 0f;
		currentArrowIndex = 0;
	}
	
	// Update is called once per frame
	void Update () {
		
		changeColorTimeCounter += Time.deltaTime;
		if (changeColorTimeCounter >= changeColorRate) {
			changeColorTimeCounter = 0f;
			currentArrowIndex++;
			// A round lasts Length plus 5 steps, e.g. 3 renderers give 8 steps, or 1.2 seconds;
			// steps 5 to 7 match no case, so the colors hold.
			if (currentArrowIndex == (renderers.Length+numOfDelayBetweenRounds)) {
				currentArrowIndex = 0;
			} 

			switch (currentArrowIndex) {
			case 0:
				renderers [0].material.color = highlitedColor;
				renderers [1].material.color = normalColor;
				renderers [2].material.color = normalColor;
				break;
			case 1:
				renderers [0].material.color = tailColor;
				renderers [1].material.color = highlitedColor;
				renderers [2].material.color = normalColor;
				break;
			case 2:
				renderers [0].material.color = normalColor;
				renderers [1].material.color = tailColor;
				renderers [2].material.color = highlitedColor;
				break;
			case 3:
				renderers [1].material.color = normalColor;
				renderers [2].material.color = tailColor;
				break;
			case 4:
				renderers [2].material.color = normalColor;
				break;
			}
				
		}
			
	}

}
