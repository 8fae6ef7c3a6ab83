/*
 * Holds one taper's fire-spitter settings (direction, timing, speed, height, trigger link, start
 * delay) plus runtime counters, angle and fireball object. Fields marked NonSerialized are skipped
 * when the object is serialized. Equality and ToString use only the configured settings.
 */
using System;
using UnityEngine;

[Serializable]
public class TaperFireSpitterParamsVO
{
	public enum Direction
    {
        Right = 0,
        Left = 1,
        Top = 2,
        Bottom = 3
    }

	public enum State
	{
		WaitingForTrigger = 0,
		Active = 1
	}
	
	public State state;
	public int taperIndex;
	public bool isActive;
	public Direction direction;
	public float interval;
	public float speed;
	public float duration;
	public float height;
	public int triggerIndex;
	public State triggerInitialState;
	public float startDelay;
	
	[NonSerialized]
	public float currentAngle;
	
	[NonSerialized]
	public GameObject fireballGameObject;
	
	/// <summary>
	/// Carries no NonSerialized attribute, unlike the other runtime counter, so its value is saved
	/// with the settings.
	/// </summary>
	public float intervalTimeCounter;
	
	[NonSerialized]
	public float durationTimeCounter;

	public TaperFireSpitterParamsVO(int pTaperIndex)
	{
		this.taperIndex = pTaperIndex;
		this.isActive = false;
		this.direction = Direction.Right;
		this.interval = 2.1f;
		this.speed = 1.0f;
		this.duration = 2.0f;
		this.intervalTimeCounter = 0.0f;
		this.durationTimeCounter = 0.0f;
		this.height = 0.0f;
		this.triggerIndex = 0;
		this.triggerInitialState = State.WaitingForTrigger;
		// state starts Active while triggerInitialState starts WaitingForTrigger; only
		// triggerInitialState is compared and written by ToString.
		this.state = State.Active;
		this.startDelay = 0.0f;
	}

	/// <summary>
	/// Ignores taperIndex, state, both counters, currentAngle and the fireball object; null or a
	/// foreign argument throws.
	/// </summary>
	public override bool Equals(object otherObj)
	{
		TaperFireSpitterParamsVO otherTaperFireSpitterParamsVO = (TaperFireSpitterParamsVO)otherObj;

		if (this.isActive == otherTaperFireSpitterParamsVO.isActive &&
			    this.direction == otherTaperFireSpitterParamsVO.direction &&
			    this.interval == otherTaperFireSpitterParamsVO.interval &&
			    this.speed == otherTaperFireSpitterParamsVO.speed &&
			    this.duration == otherTaperFireSpitterParamsVO.duration &&
			    this.triggerIndex == otherTaperFireSpitterParamsVO.triggerIndex &&
			    this.triggerInitialState == otherTaperFireSpitterParamsVO.triggerInitialState &&
			    this.height == otherTaperFireSpitterParamsVO.height &&
			    this.startDelay == otherTaperFireSpitterParamsVO.startDelay)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Enums go out as numbers: direction Left writes "dr":"1" and WaitingForTrigger writes
	/// "ts":"0"; the default interval appears as "in":"2.1".
	/// </summary>
	public override string ToString()
	{
		string str = string.Empty;

		if (this.isActive)
		{
			str += '{';

			str += "\"i\":\"" + (this.taperIndex + 1) + "\","; // indexing of taper on xml level should start from 1 and not 0 (could be a problem when comparing to another taper)
			str += "\"dr\":\"" + (int)this.direction + "\",";
			str += "\"in\":\"" + this.interval + "\",";
			str += "\"sp\":\"" + this.speed + "\",";
			str += "\"du\":\"" + this.duration + "\",";
			str += "\"he\":\"" + this.height + "\",";
			str += "\"ti\":\"" + this.triggerIndex.ToString() + "\",";
			str += "\"ts\":\"" + (int)this.triggerInitialState + "\",";
			str += "\"sd\":\"" + this.startDelay + "\"";

			str += '}';
		}

		return str;
	}
}
