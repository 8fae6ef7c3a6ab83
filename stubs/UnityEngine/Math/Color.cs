// Stand-in for UnityEngine's Color: RGBA with components in 0..1.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) {}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

		// Unity: equal when closer than 1e-5 (as a 4D vector).
		public static bool operator ==(Color x, Color y) {
			float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}
		public static bool operator !=(Color x, Color y) { return !(x == y); }

		public override bool Equals(object other) {
			if (!(other is Color)) return false;
			Color c = (Color)other;
			return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
		}
		/// <summary>
		/// HashCode.Combine is randomly seeded per process, so hashes change between runs, unlike
		/// Unity's fixed formula.
		/// </summary>
		public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}
}
