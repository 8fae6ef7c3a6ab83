/*
 * Rotates the object every frame about its own position around the world X, Y or Z axis, turning
 * speed degrees per second in the negative direction.
 */
using UnityEngine;

public class ObjectSpinnerScript : MonoBehaviour
{
	public enum TurnDirection
	{
		X,Y,Z
	}
	
	public TurnDirection turnDirection = TurnDirection.Y;
	public float speed = 200f;
	
	void Update ()
	{
		Vector3 rotTowards = Vector3.up;
		if (turnDirection == TurnDirection.X) {
			rotTowards = Vector3.right;
		} else if (turnDirection == TurnDirection.Z) {
			rotTowards = Vector3.forward;
		}
		transform.RotateAround (transform.position, rotTowards, -1.0f * Time.deltaTime * speed);
	}
}
