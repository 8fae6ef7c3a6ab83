/*
 * Holds one taper's settings for entering balls, with equality over those settings and a compact
 * JSON-like ToString.
 */
using System;
using UnityEngine;

[Serializable]
public class TaperBallEnteryParamsVO
{
	public int taperIndex;
	public bool isActive;
	public float creationIntervalMin;
	public float creationIntervalMax;
	public float speed;
	public float height;

	public TaperBallEnteryParamsVO(int pTaperIndex)
	{
		this.taperIndex = pTaperIndex;
		this.isActive = false;
		this.creationIntervalMin = 1.0f;
		this.creationIntervalMax = 2.0f;
		this.speed = 1.0f;
		this.height = 0.0f;
	}

	/// <summary>
	/// taperIndex is not compared, so identical settings on different tapers are equal. Another
	/// type throws at the cast; null throws on the first member access.
	/// </summary>
	public override bool Equals(object otherObj)
	{
		TaperBallEnteryParamsVO otherTaperBallEnteryParamsVO = (TaperBallEnteryParamsVO)otherObj;

		if (this.isActive == otherTaperBallEnteryParamsVO.isActive &&
		    	this.creationIntervalMin == otherTaperBallEnteryParamsVO.creationIntervalMin &&
			this.creationIntervalMax == otherTaperBallEnteryParamsVO.creationIntervalMax &&
			this.height == otherTaperBallEnteryParamsVO.height &&
		    	this.speed == otherTaperBallEnteryParamsVO.speed)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Inactive entries give an empty string; an active one at taperIndex 2 with default values
	/// gives {"i":"3","cimin":"1","cimax":"2","sp":"1","he":"0"}.
	/// </summary>
	public override string ToString()
	{
		string str = string.Empty;

		if (this.isActive)
		{
			str += '{';

			str += "\"i\":\"" + (this.taperIndex + 1) + "\","; // indexing of taper on xml level should start from 1 and not 0 (could be a problem when comparing to another taper)
			str += "\"cimin\":\"" + this.creationIntervalMin + "\",";
			str += "\"cimax\":\"" + this.creationIntervalMax + "\",";
			str += "\"sp\":\"" + this.speed + "\",";
			str += "\"he\":\"" + this.height + "\"";

			str += '}';
		}

		return str;
	}
}
