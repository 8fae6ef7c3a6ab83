using UnityEngine;

public class PoofAnimationScript : MonoBehaviour {

    public PoofAnimationScript()
        :base()
    {

    }


	public void OnPoofAnimationFinished() {
		Singleton<EventManagerScript>.Instance.TriggerEvent("event_poofAnimationFinished", null);	
	}

}
