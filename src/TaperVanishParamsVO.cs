/*
 * Holds the serializable vanish settings for one taper: whether it vanishes and over what time.
 * The NonSerialized fields are runtime data for the vanish animation and are never saved, compared
 * or written out.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TaperVanishParamsVO {
	public enum VanishState {  
        BeforVanish,
        Shaking,
        Falling,
        AfterVanish
    }
	public int taperIndex;
	public bool isVanish = false;
	public float vanishTime = 1.0f;

	[NonSerialized]
	public VanishState vanishState;
	[NonSerialized]
	public float alphaToDecreasePerTime;  // This is used only inside VanishScript. leave it to zero at BOOKING
	[NonSerialized]
	public float timeCounter;  // This is used only inside VanishScript. leave it to zero at BOOKING
	[NonSerialized]
	public float heightLosePerTimeUnit;
	[NonSerialized]
	public MeshRenderer taperFloorMeshRenderer;
	[NonSerialized]
	public MeshCollider taperFloorMeshCollider;

	public TaperVanishParamsVO(int pTaperIndex) {
		taperIndex = pTaperIndex;
		isVanish = false;
		vanishTime = 1.0f;
	}

	/// <summary>
	/// Compares only isVanish and vanishTime.
	/// </summary>
	public override bool Equals(object otherObj) {
		TaperVanishParamsVO vanishParams = (TaperVanishParamsVO)otherObj;
		if (isVanish == vanishParams.isVanish &&
		    	vanishTime == vanishParams.vanishTime) {
			return true;
		}
		return false;
	}

	public override string ToString() {
		string returnString = String.Empty;
		if(isVanish) {  
			returnString += "{"; 
			// For example, taperIndex 4 with the default time gives {"i":"5","vt":"1"}.
			returnString += "\"i\":\"" + (taperIndex+1) + "\"" + ",\"vt\":\"" + vanishTime + "\"";
			returnString += "}";  
		}
		return returnString;
	} 
}  
