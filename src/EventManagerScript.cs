/*
 * Passes messages between components by name: each event string maps to one ObjectEvent, and every
 * listener registered for it is called with a single object payload. StartListening creates the
 * entry on first subscription, StopListening removes a listener, and TriggerEvent invokes
 * everything currently registered for the name. Triggering a name nobody has subscribed to does
 * nothing, and nothing is queued for listeners that subscribe later, so listeners must register
 * before the event they need is raised. The constants below are the names used across the program,
 * such as the energy events raised by EnergySystemUtilsScript.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventManagerScript : Singleton<EventManagerScript>
{


    /// <summary>
    /// Matching is on the string values, not on the constant names, so a listener and a trigger
    /// only meet when their text is identical.
    /// </summary>
    public const string EVENT__IN_APP_PURCHASE_COMPLETE = "event_inAppPurchaseCompleted";
    public const string EVENT__STARS_COUNT_CHANGE = "event_startCountChange";
    public const string EVENT__TRIGGER_ELEMENT = "event_triggerElement";
    public const string EVENT__TIMER_ITEM = "event_timerItem";
    public const string EVENT__FIRE_SPITTER_FIRE = "event_fireSpitterFire";
    public const string EVENT__POOF_ANIMATION_FINISHED = "event_poofAnimationFinished";
    public const string EVENT__CHARACTER_TRIGGER_TAPER_ENTER = "event_characterTriggerTaperEnter";
    public const string EVENT__CHARACTER_TRIGGER_TAPER_EXIT = "event_characterTriggerTaperExit";
    public const string EVENT__CHARACTER_RESIZE_BIG = "event_characterResizeBig";
    public const string EVENT__CHARACTER_RESIZE_SMALL = "event_characterResizeSmall";
    public const string EVENT__CHARACTER_HIT_FIREBALL = "event_characterHitFireball";
    public const string EVENT__CHARACTER_COLLISION_WITH_BAD_BALL = "event_characterCollisionWithBadBall";
    public const string EVENT__TO_SIGNIN_TO_SOCIAL_SERVICES_RESPONSE = "event_failedToSigninToSocialServicesResponse";
    public const string EVENT__ACTIVATE_PROTECTION_DOME = "event_activateProtectionDome";
    public const string EVENT__CHARACTER_COLLECT_STAR = "event_characterCollectStar";
    public const string EVENT__CHARACTER_HIT_LOG = "event_characterHitLog";
    public const string EVENT__CREATE_BAD_BALL = "event_CreateBadBall";
    public const string EVENT__BAD_BALL_REACH_EXIT = "event_badBallReachExit";
    public const string EVENT__DESTROY_BAD_BALL = "event_destroyBadBall";
    public const string EVENT__TAPER_COLLISION = "event_taperCollision";
    public const string EVENT__CHARACTER_REACH_FLAG = "event_characterReachFlag";
    public const string EVENT__CHARACTER_TOUCH_BOMB = "event_characterTouchBomb";
    public const string EVENT__CHARACTER_TOUCH_JUMPER = "event_characterTouchJumper";
    public const string EVENT__CHARACTER_TOUCH_GHOST = "event_characterTouchGhost";
    public const string EVENT__CHARACTER_TOUCH_CHECKPOINT = "event_characterTouchCheckpoint";
    public const string EVENT__CHARACTER_TOUCH_FAST_FORWARD = "event_characterTouchFastForward";
	public const string EVENT__LEVEL_SELECTED = "event_levelSelected";
    /// <summary>
    /// Raised by EnergySystemUtilsScript once per second while its refill loop runs, with a null
    /// payload.
    /// </summary>
    public const string EVENT__ENERGY_SYSTEM__TIME_CHANGE = "event_timeEnergyChange";
    /// <summary>
    /// Raised by EnergySystemUtilsScript after each change to the lives count and on initialization
    /// or resume, with a null payload.
    /// </summary>
    public const string EVENT__ENERGY_SYSTEM__COUNT_CHANGE = "event_CountEnergyChange";
    public const string EVENT__CHARACTER_HIT_CAMERA = "event_characterHitCamera";
    public const string EVENT__CHARACTER_GO_LEFT = "event_characterGoLeft";
    public const string EVENT__CHARACTER_GO_RIGHT = "event_characterGoRight";
    public const string EVENT__CHARACTER_STOP = "event_characterStop";
    public const string EVENT__CHARACTER_JUMP = "event_characterJump";
    public const string EVENT__POPUP_MESSAGE_SHOW_ANIMATION_FINISHED = "event_popupMessageShowAnimationFinished";
    public const string EVENT__POPUP_MESSAGE_HIDE_ANIMATION_FINISHED = "event_popupMessageHideAnimationFinished";
    public const string EVENT__POPUP_MESSAGE_BUTTON1_CLICK = "event_popupMessageButton1Click";
    public const string EVENT__POPUP_MESSAGE_BUTTON2_CLICK = "event_popupMessageButton2Click";
    public const string EVENT__POPUP_MESSAGE_BUTTON3_CLICK = "event_popupMessageButton3Click";
    public const string EVENT__POPUP_MESSAGE_CLOSE_BUTTON_CLICK = "event_popupMessageCloseButtonClick";
    public const string EVENT__DEATH_ANIMATION_FINISHED = "event_deathAnimationFinished";
    public const string EVENT__HIT_ANIMATION_FINISHED = "event_hitAnimationFinished";
    public const string EVENT__IDLE_ANIMATION_FINISHED = "event_idleAnimationFinished";
    public const string EVENT__ON_SETTINGS_SHOW_ANIMATION_FINISHED = "event_onSettingsShowAnimationFinished";
    public const string EVENT__ON_SETTINGS_HIDE_ANIMATION_FINISHED = "event_onSettingsHideAnimationFinished";
    public const string EVENT__CLOSE_SETTINGS = "event_closeSettings";
    public const string EVENT__GHOST_CREATED = "event_ghostCreated";
    public const string EVENT__GHOST_FIRE_CREATED = "event_ghostFireCreated";

    public const string EVENT__GAME_TIME_TICK = "event_gameTimeTick";
    public const string EVENT__GAME_TIME_ADDED = "event_gameTimmeAdded";

    /// <summary>
    /// Concrete UnityEvent type whose listeners each take one object argument; the payload's actual
    /// type is whatever the trigger passes, so listeners must cast it themselves.
    /// </summary>
    public class ObjectEvent : UnityEvent<object> { };
    /// <summary>
    /// Holds one entry per event name that has ever had a listener; entries stay even after all
    /// their listeners are removed.
    /// </summary>
    private Dictionary<string, ObjectEvent> eventDictionary;

    /// <summary>
    /// Init runs in the constructor so the dictionary exists before any listener or trigger call.
    /// </summary>
    protected EventManagerScript() { Init(); }

    private void Init()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, ObjectEvent>();
        }
    }

    /// <summary>
    /// The first subscription to a name creates its ObjectEvent, and later subscriptions add to the
    /// same one.
    /// </summary>
    public void StartListening(string eventName, UnityAction<object> listener)
    {
        ObjectEvent thisEvent = null;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new ObjectEvent();
            thisEvent.AddListener(listener);
            eventDictionary.Add(eventName, thisEvent);
        }
    }

    /// <summary>
    /// Removing a listener from a name that was never subscribed to does nothing.
    /// </summary>
    public void StopListening(string eventName, UnityAction<object> listener)
    {
        ObjectEvent thisEvent = null;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public void TriggerEvent(string eventName, object obj = null)
    {
        ObjectEvent thisEvent = null;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            // Listeners run synchronously inside this call, before TriggerEvent returns.
            thisEvent.Invoke(obj);
        }
    }
}
