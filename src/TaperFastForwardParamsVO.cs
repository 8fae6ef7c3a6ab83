/*
 * Holds a taper's fast-forward duration and speed with an active flag, settings equality and a
 * JSON-like ToString.
 */
using System;
using UnityEngine;

[Serializable]
public class TaperFastForwardParamsVO
{
	public int taperIndex;
	public bool isActive;
	public float duration;
	public float speed;

	public TaperFastForwardParamsVO(int pTaperIndex)
	{
		this.taperIndex = pTaperIndex;
		this.isActive = false;
		this.duration = 1.0f;
		this.speed = 5.0f;
	}

	public override bool Equals(object otherObj)
	{
        // Null returns false here, but an object of another type still throws at the cast below.
        if (otherObj == null) return false;

		TaperFastForwardParamsVO otherTaperFastForwardParamsVO = (TaperFastForwardParamsVO)otherObj;

		// taperIndex is left out of the comparison.
		if (this.isActive == otherTaperFastForwardParamsVO.isActive &&
			this.duration == otherTaperFastForwardParamsVO.duration &&
			this.speed == otherTaperFastForwardParamsVO.speed)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Empty when inactive; taperIndex 0 with defaults and isActive set gives
	/// {"i":"1","dr":"1","sp":"5"}.
	/// </summary>
	public override string ToString()
	{
		string str = string.Empty;

		if (this.isActive)
		{
			str += '{';

			str += "\"i\":\"" + (this.taperIndex + 1) + "\","; // indexing of taper on xml level should start from 1 and not 0 (could be a problem when comparing to another taper)
			str += "\"dr\":\"" + this.duration + "\",";
            str += "\"sp\":\"" + this.speed + "\"";

			str += '}';
		}

		return str;
	}
}
