/*
 * Fires the character-hit-camera event, with the character object, when anything tagged character
 * enters the camera's trigger.
 */
using UnityEngine;

public class GameCameraScript : MonoBehaviour {


	void OnTriggerEnter (Collider collider) {

		if (collider.gameObject.tag.Equals(Constants.TAG__CHARACTER)) {
			EventManagerScript.Instance.TriggerEvent (EventManagerScript.EVENT__CHARACTER_HIT_CAMERA,collider.gameObject);
		}

	}

}
