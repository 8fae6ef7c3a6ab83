// Stand-in for UnityEngine's Rect: a 2D rectangle from a corner (x, y) and a size.
namespace UnityEngine {
	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public Vector2 size {
			get { return new Vector2(width, height); }
			set { width = value.x; height = value.y; }
		}

		public override string ToString() {
			return "(x:" + Vector3.F1(x) + ", y:" + Vector3.F1(y) + ", width:" + Vector3.F1(width) + ", height:" + Vector3.F1(height) + ")";
		}
	}
}
