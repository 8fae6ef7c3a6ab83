/*
 * Records one element type and its height on a taper, with equality over those two and a JSON-like
 * ToString that skips None.
 */
using System;

[Serializable]
public class TaperElementParamsVO
{
	public enum ElementType
	{
		None = 0,
		PortalWindow = 1,
		TowerPiler = 2,
		TowerWindow = 3,
		Hole = 4
    }
	
	public int taperIndex;
	public ElementType elementType;
	public float elementHeight;

	public TaperElementParamsVO(int pTaperIndex, int pElementTypeCode)
	{
		this.taperIndex = pTaperIndex;
		// The int code is cast without a range check, so a code such as 7 is stored as an unnamed
		// ElementType value.
		this.elementType = (ElementType)pElementTypeCode;
		this.elementHeight = 0.0f;
	}

	/// <summary>
	/// taperIndex is ignored; a null or foreign argument throws.
	/// </summary>
	public override bool Equals(object otherObj)
	{
		TaperElementParamsVO otherTaperElementParamsVO = (TaperElementParamsVO)otherObj;

		if (this.elementType == otherTaperElementParamsVO.elementType &&
		    	this.elementHeight == otherTaperElementParamsVO.elementHeight)
			return true;
		else
			return false;
	}

	public override string ToString()
	{
		string str = string.Empty;

		if(!this.elementType.Equals(ElementType.None))
		{
			str += '{';
			
			str += "\"i\":\"" + (this.taperIndex + 1) + "\","; // indexing of taper on xml level should start from 1 and not 0 (could be a problem when comparing to another taper)
			// The type goes out as its number: TowerWindow at taperIndex 0 with height 0.5 gives
			// {"i":"1","ty":"3","eh":"0.5"}.
			str += "\"ty\":\"" + (int)this.elementType + "\",";
			str += "\"eh\":\"" + this.elementHeight + "\"";
			
			str += '}';
		}
		
		return str;
	}
}
