/*
 * Reports each bad ball entering this trigger as a destroy-bad-ball event, passing the ball object
 * along.
 */
using UnityEngine;

public class FloorPlaneScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}


	void OnTriggerEnter (Collider other) {
		
		if (other.gameObject.tag == Constants.TAG__BAD_BALL) {
			EventManagerScript.Instance.TriggerEvent (EventManagerScript.EVENT__DESTROY_BAD_BALL, other.gameObject);
		}
	}
}
