/*
 * Initializes the GameManager singleton when this object's Awake runs.
 */
using UnityEngine;

public class GameStarterScript : MonoBehaviour
{
	void Awake() {
		Singleton<GameManager>.Instance.Initialize();
	}
}
