/*
 * Raises EVENT__CHARACTER_HIT_LOG with this log when a character-tagged collider enters its
 * trigger.
 */
using UnityEngine;

public class LogBodyScript : MonoBehaviour
{

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == Constants.TAG__CHARACTER) {
			Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_HIT_LOG, gameObject);
		}
	}
}
