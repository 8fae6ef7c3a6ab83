/*
 * Holds the serializable trigger-switch settings for one taper: its trigger index, whether it
 * fires once or toggles, its height and its initial on state, plus runtime bookkeeping.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class TaperTriggerParamsVO {
	public int taperIndex;
	public bool isActive;  
	public int triggerIndex;  
	public bool triggerOnce; // if false then will work as toggle button
	public float triggerHeight;
	public bool alreadyTriggered;  // for stop trigger after pressing for one time (and triggerOnce = true)
	/// <summary>
	/// Like alreadyTriggered, this is left out of both Equals and ToString.
	/// </summary>
	public float lastActivationTime = 0;
	public bool initiallyOn;

	public TaperTriggerParamsVO(int pTaperIndex) {  
		taperIndex = pTaperIndex;
		isActive = false;  
		triggerIndex = 0;  
		triggerOnce = false;
		triggerHeight = 0;
		alreadyTriggered = false;
		initiallyOn = false;
	}

	/// <summary>
	/// Compares only the configured fields; taperIndex, alreadyTriggered and lastActivationTime are
	/// ignored.
	/// </summary>
	public override bool Equals(object otherObj) {
		TaperTriggerParamsVO triggerParams = (TaperTriggerParamsVO)otherObj;
		if (isActive == triggerParams.isActive &&
			triggerOnce == triggerParams.triggerOnce &&
			triggerHeight == triggerParams.triggerHeight &&
			triggerIndex == triggerParams.triggerIndex &&
			initiallyOn == triggerParams.initiallyOn) {
			return true;
		}
		return false;
	}

	public override string ToString() {
		string returnString = String.Empty;
		if (isActive) {  
			returnString += "{"; 
			// Bools are written with C# casing, so an active trigger at taperIndex 2 with defaults
			// gives {"i":"3","ti":"0","to":"False","th":"0","io":"False"}.
			returnString += "\"i\":\"" + (taperIndex+1) + "\"" + ",\"ti\":\"" + triggerIndex + "\""
				+ ",\"to\":\"" + triggerOnce + "\""
				+ ",\"th\":\"" + triggerHeight + "\"" 
				+ ",\"io\":\"" + initiallyOn + "\"";
			returnString += "}";  
		}  
		return returnString;
	}
}  
