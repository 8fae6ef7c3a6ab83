/*
 * Lives on the character and turns animation callbacks and physics contacts into
 * EventManagerScript events. OnTriggerEnter tests the touched object's tag in a fixed order, and
 * the first match wins. Most one-shot pickups and hazards disable the touched collider before
 * broadcasting so they report only once. OnTriggerExit reports leaving a taper floor or wall.
 * OnCollisionEnter tells head hits on tapers from landings by the vertical impulse and notifies
 * the taper's TaperScript directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class dragonNewScript : MonoBehaviour {


    /// <summary>
    /// The three animation callbacks only broadcast. Whoever listens decides what follows the
    /// animation.
    /// </summary>
    public void OnIdleAnimationFinished()
    {
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__IDLE_ANIMATION_FINISHED);
    }

    public void OnDeathAnimationFinished()
    {
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__DEATH_ANIMATION_FINISHED);
    }

    public void OnHitAnimationnFinished()
    {
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__HIT_ANIMATION_FINISHED);
    }

    void OnTriggerEnter(Collider collider)
    {
        // Tags are checked in this order, with one name check for "taperFloor" in the middle, so
        // an object matching several tests goes to the first one listed.
        if (collider.gameObject.tag.Equals(Constants.TAG__COIN))
        {
            // Disabling the collider before broadcasting stops further trigger calls from the same
            // object while it stays in place, so the pickup counts once.
            collider.enabled = false;
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_COLLECT_STAR, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__SHEILD))
        {
            collider.enabled = false;
            // The shield is the only branch that plays a sound here.
            Singleton<AudioManager>.Instance.playPickupCoinSound();
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__ACTIVATE_PROTECTION_DOME, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__FLAG))
        {
            collider.enabled = false;
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_REACH_FLAG, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__BOMB))
        {
            collider.enabled = false;
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_TOUCH_BOMB, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__FAST_FORWARD))
        {
            // Fast-forward, jumper, taper floor, wall and trigger-element colliders stay enabled,
            // so they fire again each time the character re-enters them.
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_TOUCH_FAST_FORWARD, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__JUMPER))
        {

            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_TOUCH_JUMPER, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__GHOST))
        {
            collider.enabled = false;
            // Ghost and checkpoint send their parent object rather than the touched one, so those
            // colliders must sit on a child; a collider with no parent would throw here.
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_TOUCH_GHOST, collider.gameObject.transform.parent.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__CHECK_POINT))
        {
            collider.enabled = false;
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_TOUCH_CHECKPOINT, collider.gameObject.transform.parent.gameObject);
        }

        else if (collider.gameObject.tag.Equals(Constants.TAG__BAD_BALL))
        {
            collider.enabled = false;
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_COLLISION_WITH_BAD_BALL, collider.gameObject);
        }
        // taperFloor
        else if (collider.gameObject.name.Equals("taperFloor"))
        {
            // Taper floors are matched by object name, not tag, and share the taper-enter event
            // with walls below.
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_TRIGGER_TAPER_ENTER, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__RESIZE_BIG))
        {
            collider.enabled = false;
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_RESIZE_BIG, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__RESIZE_SMALL))
        {
            collider.enabled = false;
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_RESIZE_SMALL, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__GHOST_FIREBALL))
        {
            collider.enabled = false;

            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_HIT_FIREBALL, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__WALL))
        {
            // Walls send the same taper-enter event as taper floors, and OnTriggerExit mirrors
            // both with the taper-exit event.
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_TRIGGER_TAPER_ENTER, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__TRIGGER_ELEMENT))
        {
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__TRIGGER_ELEMENT, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__TIMER_ITEM))
        {
            collider.enabled = false;
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__TIMER_ITEM, collider.gameObject);
        }

    }
    /// <summary>
    /// Only taper floors and walls report exits. Every other trigger is handled on entry alone.
    /// </summary>
    void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.name.Equals("taperFloor"))
        {


            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_TRIGGER_TAPER_EXIT, collider.gameObject);
        }
        else if (collider.gameObject.tag.Equals(Constants.TAG__WALL))
        {
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CHARACTER_TRIGGER_TAPER_EXIT, collider.gameObject);
        }
    }
    void OnCollisionEnter(Collision other)
    {

        if (other.gameObject.tag.Equals(Constants.TAG__TAPPER) || other.gameObject.tag.Equals(Constants.TAG__WALL))
        {
                // A vertical impulse below -1 is treated as a head hit, as the log says, e.g. -3
                // goes here while -0.5 or any positive value goes to the landing branch.
                if( other.impulse.y  < -1 )
                {
                    Debug.Log("Character collide from above (head), impolse: " + other.impulse.y);
                    // The TaperScript is read from the collider's parent, so tapers and walls hit
                    // here need a parent carrying that component or this call throws.
                    TaperScript taper = other.gameObject.transform.parent.gameObject.GetComponent<TaperScript>();
                    // On a head hit only vanishing tapers react, and no taper-collision event is
                    // sent.
                    if (taper.mTaperParams.vanishParams.isVanish)
                    {
                        taper.OnCharacterEnter();
                    }
                    
                }
                else {

                    // On every other contact the taper is told first, then the TaperScript itself
                    // is broadcast as the payload.
                    TaperScript taper = other.gameObject.transform.parent.gameObject.GetComponent<TaperScript>();
                    taper.OnCharacterEnter();
                    Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__TAPER_COLLISION, taper);
                }
        }
     
    }
}
