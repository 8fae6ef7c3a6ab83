// Stand-in for UnityEngine's RectTransformUtility.
namespace UnityEngine {
	public static class RectTransformUtility {
		// The host reports touches already in the panel's local units, so the point is returned as is.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			localPoint = screenPoint;
			return true;
		}
	}
}
