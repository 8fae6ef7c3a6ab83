// Stand-in for UnityEngine's inspector attributes HideInInspector and PropertyAttribute (markers only).
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute {
		protected PropertyAttribute() {}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : PropertyAttribute {
		public HideInInspector() {}
	}
}
