// Stand-in for UnityEngine's Camera: finds the main camera and projects points; nothing is rendered.
using System;

namespace UnityEngine {
	public class Camera : Behaviour {
		// Unity's defaults; there is no screen, so a 16:9 landscape view is assumed.
		const float FieldOfView = 60f;
		const float Aspect = 16f / 9f;

		// The first enabled camera on an active object tagged "MainCamera", or null.
		public static Camera main {
			get {
				foreach (GameObject go in Host.AllObjects) {
					if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
					Camera camera = go.GetComponent<Camera>();
					if (camera != null && camera.enabled) return camera;
				}
				return null;
			}
		}

		// A plain perspective projection from the camera's position along its forward axis (no roll):
		// x and y run 0..1 across the view, a point straight ahead maps to (0.5, 0.5), z is its depth in world units.
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 f = transform.forward;
			Vector3 r = Cross(new Vector3(0f, 1f, 0f), f);
			float length = (float)Math.Sqrt(Dot(r, r));
			r = length < 1e-6f ? new Vector3(1f, 0f, 0f) : r / length;
			Vector3 u = Cross(f, r);
			Vector3 d = position - transform.position;
			float depth = Dot(d, f);
			float halfHeight = Math.Max(Math.Abs(depth), 1e-4f) * (float)Math.Tan(FieldOfView * Math.PI / 360.0);
			return new Vector3(0.5f + Dot(d, r) / (2f * halfHeight * Aspect), 0.5f + Dot(d, u) / (2f * halfHeight), depth);
		}

		static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
	}
}
