/*
 * Holds one item placed on a taper: its type, height, timer value, dome duration and two collected
 * flags, with settings equality and a JSON-like ToString that skips None.
 */
using System;

[Serializable]
public class TaperItemParamsVO
{
	public enum ItemType
	{
		None = 0,
		Coin = 1,
		Protection = 2,
		Wall = 3,
		Flag = 4,
		Bomb = 5,
		CheckPoint = 6,
		ResizeBig = 7,
		ResizeSmall = 8,
		Timer = 9
	}
	
	public int taperIndex;
	public ItemType itemType;
	public float itemHeight;
	public float timerValue;
	/// <summary>
	/// Both collected flags are left out of Equals and ToString.
	/// </summary>
	public bool isCollected;
	public bool isCollectedForCheckpoint;
	public int protectiveDomeDuration;
	
	public TaperItemParamsVO(int pTaperIndex, int pItemType)
	{
		this.taperIndex = pTaperIndex;
		// Cast without a range check, so 10 is stored as an unnamed ItemType value.
		this.itemType = (ItemType)pItemType;
		this.itemHeight = 0.25f;
		this.timerValue = 5.0f;
		this.isCollected = false;
		this.isCollectedForCheckpoint = false;
		this.protectiveDomeDuration = 5;
	}
	
	/// <summary>
	/// taperIndex and the collected flags are ignored; null or a foreign argument throws.
	/// </summary>
	public override bool Equals(object otherObj)
	{
		TaperItemParamsVO otherTaperItemParamsVO = (TaperItemParamsVO)otherObj;
		
		if (this.itemType == otherTaperItemParamsVO.itemType &&
		    this.itemHeight == otherTaperItemParamsVO.itemHeight &&
		    this.timerValue == otherTaperItemParamsVO.timerValue &&
		    this.protectiveDomeDuration == otherTaperItemParamsVO.protectiveDomeDuration)
			return true;
		else
			return false;
	}
	
	public override string ToString()
	{
		string str = string.Empty;
		
		if(!this.itemType.Equals(ItemType.None))
		{
			str += '{';
			
			str += "\"i\":\"" + (this.taperIndex + 1) + "\","; // indexing of taper on xml level should start from 1 and not 0 (could be a problem when comparing to another taper)
			str += "\"ty\":\"" + (int)this.itemType + "\",";
			str += "\"pdd\":\"" + this.protectiveDomeDuration + "\",";
			str += "\"ih\":\"" + this.itemHeight + "\",";
			// timerValue is truncated to int, so 5.9 writes "tv":"5", while itemHeight keeps its
			// fraction, as in "ih":"0.25".
			str += "\"tv\":\"" + (int)this.timerValue + "\"";
			
			str += '}';
		}
		
		return str;
	}
}
