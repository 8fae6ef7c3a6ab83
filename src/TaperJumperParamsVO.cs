/*
 * Holds the serializable jumper settings for one taper; instances compare by active flag and jump
 * strength only, and are written as a short JSON-style object when active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class TaperJumperParamsVO {  
	public int taperIndex;
    public bool isActive;
    public float jumpStreangh;

    public TaperJumperParamsVO(int pTaperIndex) {  
    	taperIndex = pTaperIndex;
    	isActive = false;
		jumpStreangh = 1.0f;
    }

	public override bool Equals(object otherObj) {
		TaperJumperParamsVO jumperParams = (TaperJumperParamsVO)otherObj;
        if (isActive == jumperParams.isActive &&
            jumpStreangh == jumperParams.jumpStreangh) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Inactive jumpers produce an empty string, and the index is written one-based, so taperIndex
	/// 0 with strength 1 gives {"i":"1","js":"1"}.
	/// </summary>
	public override string ToString() {
		string returnString = String.Empty;
		if (isActive) {  
			returnString += "{"; 
			returnString += "\"i\":\"" + (taperIndex+1) + "\""
				+ ",\"js\":\"" + jumpStreangh + "\"";
			returnString += "}";  
		}  
		return returnString;
	}
}  
