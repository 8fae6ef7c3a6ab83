// Stand-in for UnityEngine's MonoBehaviour, Coroutine, YieldInstruction and WaitForSeconds: game scripts, their coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, live;   // Awake sent, Start sent, OnEnable sent (and OnDisable not yet)
		internal List<Coroutine> routines = new List<Coroutine>();

		public MonoBehaviour() {}

		// Runs the routine at once up to its first yield.
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!m_gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			routines.Add(c);
			Engine.coroutines.Add(c);
			Engine.Advance(c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value) {
			Engine.Message m = Engine.FindMethod(GetType(), methodName, value != null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.method.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.param == null ? null : new object[] { Engine.ConvertArg(value, m.param) };
			return StartCoroutine((IEnumerator)m.method.Invoke(this, args));
		}

		public void StopCoroutine(Coroutine routine) {
			if (routine != null) Engine.Stop(routine);
		}

		// Calls the method after `time` seconds of scaled time.
		public void Invoke(string methodName, float time) {
			Engine.Message m = Engine.FindMethod(GetType(), methodName, false);
			if (m == null) {
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			Engine.Schedule(this, time, delegate { Engine.Call(this, m, null); });
		}

		internal override void ResetCopy() {
			base.ResetCopy();
			awoken = started = live = false;
			routines = new List<Coroutine>();
		}
	}

	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		internal object waitFor;       // what the last yield returned
		internal int resumeFrame;      // not before this frame
		internal double resumeTime;    // WaitForSeconds: scaled time to reach
		internal Coroutine waiter;     // a coroutine waiting for this one

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}
	}
}
