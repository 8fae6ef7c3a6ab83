// Stand-in for UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): listener lists called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		readonly List<UnityAction> mCalls = new List<UnityAction>();

		public void AddListener(UnityAction call) { mCalls.Add(call); }

		// Removes every registration of that delegate, as Unity does.
		public void RemoveListener(UnityAction call) { mCalls.RemoveAll(c => c.Equals(call)); }

		// Listeners added or removed while it runs count from the next Invoke.
		public void Invoke() {
			foreach (UnityAction call in mCalls.ToArray())
				if (Live(call)) call();
		}

		// As Unity's InvokableCall: a listener whose target is a destroyed Object is skipped.
		internal static bool Live(Delegate call) {
			Object target = call.Target as Object;
			return ReferenceEquals(target, null) || target != null;
		}
	}

	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { mCalls.Add(call); }

		public void RemoveListener(UnityAction<T0> call) { mCalls.RemoveAll(c => c.Equals(call)); }

		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> call in mCalls.ToArray())
				if (UnityEvent.Live(call)) call(arg0);
		}
	}
}
