using UnityEngine;

public static class MethodExtensionForMonoBehaviourTransform {

	// Get Or Add Component of specified type
	public static  T GetOrAddComponent<T>(this Component child) where T: Component {
		T result  = child.GetComponent<T>();

		if (result == null) {
			result = child.gameObject.AddComponent<T>();
		}

		return result;
	}
}
