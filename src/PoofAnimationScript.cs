/*
 * Raises EVENT__POOF_ANIMATION_FINISHED with no payload when OnPoofAnimationFinished is called.
 */
using UnityEngine;

public class PoofAnimationScript : MonoBehaviour {

    public PoofAnimationScript()
        :base()
    {

    }


	public void OnPoofAnimationFinished() {
		Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__POOF_ANIMATION_FINISHED, null);	
	}

}
