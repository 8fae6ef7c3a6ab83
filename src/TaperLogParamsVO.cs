/*
 * Holds the serializable log settings for one taper, including which trigger controls it and the
 * state it starts in. Equals ignores taperIndex and the runtime state, and ToString writes an
 * object only when isActive.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class TaperLogParamsVO{
	public enum State {  
        WaitingForTrigger,
        Active
    }
	public State state;
	public int taperIndex;
	public bool isActive;
	public float startMoveTime;
	public float height;

	// The trigger items
	public int triggerIndex;  
	public State triggerInitialState;

	public TaperLogParamsVO(int pTaperIndex) {  
		taperIndex = pTaperIndex;
		isActive = false;
		startMoveTime = 0;
		height = 0;

		//Trigger
		triggerIndex = 0;  
		triggerInitialState = State.WaitingForTrigger;
		// The log itself starts Active while triggerInitialState defaults to WaitingForTrigger;
		// state is neither compared nor written out.
		state = State.Active;
	}

	public override bool Equals(object otherObj) {
		TaperLogParamsVO logParams = (TaperLogParamsVO)otherObj;
		if (startMoveTime == logParams.startMoveTime &&
			isActive == logParams.isActive &&
			triggerIndex == logParams.triggerIndex &&
			triggerInitialState == logParams.triggerInitialState &&
			height == logParams.height) {
			return true;
		}
		return false;
	}

	public override string ToString() {
		string returnString = String.Empty;

		if(isActive) {  
			returnString += "{"; 
			returnString += "\"i\":\"" + (taperIndex+1) + "\"" + ",\"smt\":\"" + startMoveTime + "\"" + ",\"he\":\"" + height + "\"" 
				+ ",\"ti\":\"" + triggerIndex.ToString() + "\"" 
				+ ",\"ts\":\"" + (int)triggerInitialState + "\"";
			returnString += "}";
		}

		return returnString;
	}
}
