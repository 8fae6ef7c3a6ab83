// Stand-in for UnityEngine's Space: whether Translate/Rotate work in world or local axes.
namespace UnityEngine {
	public enum Space { World = 0, Self = 1 }
}
