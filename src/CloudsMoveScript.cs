/*
 * Scrolls a cloud image left at 3 units per second. Once it has moved a full image width past the
 * origin, it is sent back to the right.
 */
using UnityEngine;

public class CloudsMoveScript : MonoBehaviour 
{
	static float MOVE_SPEED = 3f;

	private float cloudsImageWidth;

	// Use this for initialization
	void Start () 
	{
		cloudsImageWidth = gameObject.transform.GetComponent<RectTransform>().rect.width;
	}
	
	// Update is called once per frame
	void Update () 
	{
		gameObject.transform.Translate(Vector3.left * MOVE_SPEED * Time.deltaTime);
		// Width comes from the RectTransform at Start. For example, a width of 500 at x -501 moves
		// to 499, which is two widths forward.
		if (gameObject.transform.localPosition.x < -cloudsImageWidth)
		{
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + cloudsImageWidth * 2, 
			                                                 gameObject.transform.localPosition.y, 
			                                                 gameObject.transform.localPosition.z);
		}
	}
}
