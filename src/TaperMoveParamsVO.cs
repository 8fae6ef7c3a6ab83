using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class TaperMoveParamsVO {
	public enum State {  
        WaitingForTrigger,
        Active
    }
	public State state;
	public TaperUtils.MovementType movementType;
	public int taperIndex;
	public float startMoveTime;
	public float moveTimeSec;
	public TaperUtils.MoveDirection mMoveDirection;
	public float taperAngle;
	public float originalFloorHeight;  // this means : when taper start moving, how much level this taper is in 

	public float waitInTime;  // this wait mean -> to wait UP time or wait RIGHT time or wait CW time
	public float waitOutTime;  // this wait mean -> to wait DOWN time or wait LEFT time or wait CCW time

	public float movementLength;  // this is for UP length or RIGHT length or CW angle. 

	// The trigger items
	public int triggerIndex;  
	public State triggerInitialState;

	public float timeCounter = 0;

	/// <summary>
	/// movementTypeCode is cast straight to the enum with no range check. The defaults are a 1
	/// second move over length 1 with no waits.
	/// </summary>
	public TaperMoveParamsVO(int pTaperIndex, int movementTypeCode, float pStartMoveTime) {
		taperIndex = pTaperIndex;  
		movementType = (TaperUtils.MovementType) movementTypeCode;
		startMoveTime = pStartMoveTime; 
		taperAngle = 0; 
		moveTimeSec = 1.0f;
		movementLength = 1.0f;
		waitInTime = 0;
		waitOutTime = 0;

		//Trigger
		triggerIndex = 0;  
		triggerInitialState = State.WaitingForTrigger;
		// The runtime state starts Active, while triggerInitialState starts WaitingForTrigger.
		// Only triggerInitialState is compared and written out.
		state = State.Active;
	}

	/// <summary>
	/// taperIndex, taperAngle, originalFloorHeight and timeCounter take no part in equality. The
	/// cast throws on another type.
	/// </summary>
	public override bool Equals(object otherObj) {
		TaperMoveParamsVO moveParams = (TaperMoveParamsVO)otherObj;
		if (movementType == moveParams.movementType &&
			startMoveTime == moveParams.startMoveTime &&
			moveTimeSec == moveParams.moveTimeSec &&
			mMoveDirection == moveParams.mMoveDirection &&
			moveTimeSec == moveParams.moveTimeSec &&
			movementLength == moveParams.movementLength &&
			waitInTime == moveParams.waitInTime &&
			triggerIndex == moveParams.triggerIndex &&
			triggerInitialState == moveParams.triggerInitialState &&
			waitOutTime == moveParams.waitOutTime) {
			return true;
		}
		return false;
	}

	public override string ToString() {
		string returnString = String.Empty;
		// A taper whose movement type is None writes nothing at all.
		if (!movementType.Equals(TaperUtils.MovementType.None)) {  
			returnString += "{"; 
			// Floats are written with the current culture's ToString, so a comma-decimal locale
			// writes "0,5" instead of "0.5". A reader must use the same culture.
			returnString += "\"i\":\"" + (taperIndex+1) + "\"" + ",\"ty\":\"" + (int)movementType 
				+ "\",\"mt\":\"" + moveTimeSec + "\"" 
				+ ",\"ml\":\"" + movementLength + "\""
				+ ",\"wi\":\"" + waitInTime + "\""
				+ ",\"wo\":\"" + waitOutTime + "\""
				+ ",\"md\":\"" + (int)mMoveDirection + "\""
				+ ",\"st\":\"" + startMoveTime.ToString() + "\"" 
				+ ",\"ti\":\"" + triggerIndex.ToString() + "\"" 
				+ ",\"ts\":\"" + (int)triggerInitialState + "\"";
			returnString += "}";  
		}  
		return returnString;
	}
}
