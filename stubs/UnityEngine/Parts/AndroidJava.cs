// Stand-in for UnityEngine's AndroidJavaClass/AndroidJavaObject: there is no Java VM here, every use throws.
using System;

namespace UnityEngine {
	public class AndroidJavaObject {
		internal AndroidJavaObject() { throw NoVm(); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NoVm(); }

		public FieldType GetStatic<FieldType>(string fieldName) { throw NoVm(); }

		internal static Exception NoVm() { return new NotSupportedException("no Java VM in this host"); }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) {}
	}
}
