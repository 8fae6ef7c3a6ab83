// Stand-in for UnityEngine's Bounds: an axis-aligned box given by its centre and size.
namespace UnityEngine {
	public struct Bounds {
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		internal Vector3 min { get { return center - size * 0.5f; } }
		internal Vector3 max { get { return center + size * 0.5f; } }

		// Grow to contain the point.
		internal void Encapsulate(Vector3 point) {
			Vector3 lo = min, hi = max;
			lo = new Vector3(System.Math.Min(lo.x, point.x), System.Math.Min(lo.y, point.y), System.Math.Min(lo.z, point.z));
			hi = new Vector3(System.Math.Max(hi.x, point.x), System.Math.Max(hi.y, point.y), System.Math.Max(hi.z, point.z));
			center = (lo + hi) * 0.5f;
			size = hi - lo;
		}

		public override string ToString() { return "Center: " + center + ", Extents: " + size * 0.5f; }
	}
}
