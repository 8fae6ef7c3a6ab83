/*
 * Holds one taper's ghost settings (speed, facing, fire timing, active and creation times) and, in
 * NonSerialized fields, its runtime state, timers, angle, floor and Unity objects. Equality and
 * ToString cover the configured settings only.
 */
using System;
using UnityEngine;

[Serializable]
public class TaperGhostParamsVO
{
	public enum State
	{
		BeforeCreation = 0,
		WaitingForCreation = 1,
		Creating = 2,
		Chasing = 3,
		WaitingForVanish = 4,
		TouchedCharacter = 5,
		Dead = 6
	}

	public int taperIndex;
	public bool isActive;
	public float speed;
	public bool faceRight;
	public bool fireEnable;
	public float fireInterval;
	public float fireSpeed;
	public float fireDuration;
	public float activeTime;
	public float creationTime;
	
	/// <summary>
	/// The constructor never sets it, so it starts at BeforeCreation, the enum's 0 value.
	/// </summary>
	[NonSerialized]
	public State state;
	
	[NonSerialized]
	public float timeCounter;
	
	[NonSerialized]
	public float fireTimeCounter;
	
	[NonSerialized]
	public float currentAngle;
	
	/// <summary>
	/// Also left at its default 0 by the constructor.
	/// </summary>
	[NonSerialized]
	public int floorIndex;
	
	[NonSerialized]
	public GameObject ghostGameObject;
    [NonSerialized]
	public Animator ghostAnimator;

    [NonSerialized]
    public GhostScript ghostScript;

	public TaperGhostParamsVO(int pTaperIndex)
	{
		this.taperIndex = pTaperIndex;
		this.isActive = false;
		this.speed = 1.0f;
		this.faceRight = false;
		this.fireEnable = false;
		this.fireInterval = 3.0f;
		this.fireSpeed = 1.50f;
		this.fireDuration = 2.0f;
		this.activeTime = 10.0f;
		this.creationTime = 2.0f;
	}

	/// <summary>
	/// Compares the nine settings, skipping taperIndex and every runtime field; null or a foreign
	/// argument throws.
	/// </summary>
	public override bool Equals(object otherObj)
	{
		TaperGhostParamsVO otherTaperGhostParamsVO = (TaperGhostParamsVO)otherObj;

		if (this.isActive == otherTaperGhostParamsVO.isActive &&
		    	this.speed == otherTaperGhostParamsVO.speed &&
			this.activeTime == otherTaperGhostParamsVO.activeTime &&
			this.creationTime == otherTaperGhostParamsVO.creationTime &&
			this.faceRight == otherTaperGhostParamsVO.faceRight &&
			this.fireEnable == otherTaperGhostParamsVO.fireEnable &&
			this.fireInterval == otherTaperGhostParamsVO.fireInterval &&
			this.fireSpeed == otherTaperGhostParamsVO.fireSpeed &&
			this.fireDuration == otherTaperGhostParamsVO.fireDuration)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Bools print as True or False; taperIndex 0 with defaults and isActive set gives
	/// {"i":"1","sp":"1","ct":"2","fr":"False","fe":"False","fi":"3","fs":"1.5","fd":"2","at":"10"}.
	/// </summary>
	public override string ToString()
	{
		string str = string.Empty;

		if (this.isActive)
		{
			str += '{';

			str += "\"i\":\"" + (this.taperIndex + 1) + "\","; // indexing of taper on xml level should start from 1 and not 0 (could be a problem when comparing to another taper)
			str += "\"sp\":\"" + this.speed + "\",";
			str += "\"ct\":\"" + this.creationTime + "\",";
			str += "\"fr\":\"" + this.faceRight + "\",";
			str += "\"fe\":\"" + this.fireEnable + "\",";
			str += "\"fi\":\"" + this.fireInterval + "\",";
			str += "\"fs\":\"" + this.fireSpeed + "\",";
			str += "\"fd\":\"" + this.fireDuration + "\",";
			str += "\"at\":\"" + this.activeTime + "\"";

			str += '}';
		}

		return str;
	}
}
