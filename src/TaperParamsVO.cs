/*
 * Bundles every kind of per-taper parameter set into one serializable record, plus a runtime link
 * to the taper's script that isn't saved.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class TaperParamsVO  {
	/// <summary>
	/// Both flags default to false and height to 0, since the constructor doesn't set them.
	/// </summary>
	public bool isMissing = false;
	public bool isBallExit = false;
	public float height;
	public TaperMoveParamsVO moveParams;
	public TaperElementParamsVO elementParams;
	public TaperBallEnteryParamsVO ballEnterParams;
	public TaperJumperParamsVO jumperParams;
	public TaperFastForwardParamsVO fastForwardParams;
	public TaperItemParamsVO itemParams;
	public TaperVanishParamsVO vanishParams;
	public TaperFireSpitterParamsVO fireSpitterParams;
	public TaperGhostParamsVO ghostParams;
	public TaperLogParamsVO logParams;
	public TaperTriggerParamsVO triggerParams;  

    //--- Runtime Vars (not for save) ---//

    [NonSerialized]
    public TaperScript taperScript;

	/// <summary>
	/// Every sub-object is created with the same taperIndex, so none of them is null after
	/// construction and each writes the same one-based index in its ToString. The move and element
	/// sets also get code 0, and the move set gets a start time of 0.
	/// </summary>
	public TaperParamsVO(int taperIndex) {
		moveParams = new TaperMoveParamsVO (taperIndex, 0, 0); 
		elementParams = new TaperElementParamsVO (taperIndex, 0); 
		ballEnterParams = new TaperBallEnteryParamsVO (taperIndex);
		jumperParams = new TaperJumperParamsVO (taperIndex);
		fastForwardParams = new TaperFastForwardParamsVO (taperIndex);
		itemParams = new TaperItemParamsVO (taperIndex, 0);
		vanishParams = new TaperVanishParamsVO (taperIndex);
		fireSpitterParams = new TaperFireSpitterParamsVO (taperIndex);
		ghostParams = new TaperGhostParamsVO (taperIndex);
		logParams = new TaperLogParamsVO (taperIndex);
		triggerParams = new TaperTriggerParamsVO (taperIndex);
	}
}
