/*
 * Stands in for UnityEngine.Debug. Static Log, LogWarning and LogError go through the singleton,
 * whose prepareMessage can prefix a UTC timestamp, and then to the matching UnityEngine.Debug
 * call. The other static members pass straight to UnityEngine.Debug, with DrawLine and DrawRay
 * substituting white for a null color.
 */
using System;
using UnityEngine;

public class Debug : Singleton<Debug> {

    #region member vars
	private static string[] STACK_PARSE_HELPER1 = new string[] {":"};
	private static string[] STACK_PARSE_HELPER2 = new string[] {"("};

	private bool showTimeStamp = true;
	private bool showModuleName = true;
	private bool showFunctionName = true;
    #endregion

	protected Debug() {}


	#region member vars accessors
	public bool isTimeStampShown {
		get {return showTimeStamp; }
		set{ showTimeStamp = value; }
	}

	public bool isModuleNameShown {
		get {return showModuleName; }
		set{ showModuleName = value; }
	}

	public bool isFunctionNameShown {
		get {return showFunctionName; }
		set{ showFunctionName = value; }
	}
    #endregion


    #region private method
	/// <summary>
	/// With the timestamp on, "hello" becomes "14:03:09  hello" (the format's trailing space plus
	/// the separator give two spaces); with it off it becomes " hello".
	/// </summary>
	private string prepareMessage(object obj) {
		string message = string.Empty;

        if (showTimeStamp) {
			// UtcNow, so the stamp shows UTC rather than device local time.
			message += DateTime.UtcNow.ToString("HH:mm:ss ");
		}

		message += " " + obj;
		
		return message;
	}
    #endregion


    #region public method
	public void printToConsole(object obj) {
		string message = prepareMessage (obj);
		// Fully qualified because the bare name Debug means this class here, so Debug.Log would
		// call the static Log below instead.
		UnityEngine.Debug.Log (message);
	}

	public void printWarningToConsole(object obj) {
		string message = prepareMessage (obj);
		UnityEngine.Debug.LogWarning (message);
	}

	public void printErrorToConsole(object obj) {
		string message = prepareMessage (obj);
		UnityEngine.Debug.LogError (message);
	}
    #endregion


    #region access by class name
	// by simple call conver the Unity functions into static instance call
	public static new void Log(object obj) {
		// Types in the global namespace take precedence over those imported by using UnityEngine,
		// so plain Debug.Log calls in the other files land here.
		Singleton<Debug>.Instance.printToConsole (obj);
	}

    public static new void LogError(object obj) {
		Singleton<Debug>.Instance.printErrorToConsole (obj);
	}

	public static new void LogWarning(object obj) {
		Singleton<Debug>.Instance.printWarningToConsole (obj);
	}

	public static new void LogException(Exception exception) {
		UnityEngine.Debug.LogException (exception);
	}



	// Static pass-throughs for the rest of the features available in UnityEngine.Debug
	public static new bool developerConsoleVisible
	{
		get { return UnityEngine.Debug.developerConsoleVisible;}
		set { UnityEngine.Debug.developerConsoleVisible = value;}
	}

	public static new bool isDebugBuild { 
		get { return UnityEngine.Debug.isDebugBuild; }
	}

	public static new void DrawLine(Vector3 start, Vector3 end, Color? color, float duration, bool depthTest)
	{
		// A nullable Color lets callers pass null for the default, which is white.
		Color debugColor = ((color != null) ? color.Value : Color.white);
		UnityEngine.Debug.DrawLine (start, end, debugColor, duration, depthTest);
	}

	public static new void DrawRay(Vector3 start, Vector3 dir, Color? color, float duration, bool depthTest)
	{
		Color debugColor = ((color != null) ? color.Value : Color.white);
		UnityEngine.Debug.DrawRay (start, dir, debugColor, duration, depthTest);
	}

	public static new void Break() {
		UnityEngine.Debug.Break ();
	}

	public static new void DebugBreak() {
		UnityEngine.Debug.DebugBreak ();
	}

	public static new void ClearDeveloperConsole() {
		UnityEngine.Debug.ClearDeveloperConsole ();
	}
    #endregion
}
