/*
 * Holds one level's geometry, floor list, weather start floors, time limit, camera offsets, theme
 * and fall settings as plain public fields with no behavior of its own.
 */
using System.Collections.Generic;

public class LevelDataVO {
	
	/// <summary>
	/// Members start at 1, so the value 0 names no theme; levelTheme below is given Stone
	/// explicitly for that reason.
	/// </summary>
	public enum LevelTheme {
		Stone = 1,
		Ice = 2,
		Asia = 3,
		Wood = 4
	}
	
    public uint levelId;
	public string levelName = string.Empty;
    public float cylinderSize;
    public float tapersRadius;
    public float floorHeight;
    public int taperPerFloor;
    public float taperHeight;
    public float taperDepth ;
    public float floorsHeightDifference;
    public float tapperWidthLongSide;
    public float tapperWidthShortSide;
    public float taperAngle;
    public float heightPerAngle;
    public int startIndex;
	/// <summary>
	/// Has no initializer, so it is null until a caller assigns a list.
	/// </summary>
	public List<FloorDataVO> floors;
	
	public int startRainFloor;
	public int startSnowFloor;
	public int startDustFloor;
	public int startFallFloor;
	public int timeLimit;
	
	public float cameraXZ = 5.0f;
	public float cameraY = 1.2f;
	
	public LevelTheme levelTheme = LevelTheme.Stone;
	public float buildingFallSpeed = 1.0f;
	public bool facingRight = true;
}
