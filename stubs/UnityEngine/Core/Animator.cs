// Stand-in for UnityEngine's Animator and AnimatorStateInfo: keeps state, parameters and triggers; declared clips send their events.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
	public class Animator : Behaviour {
		sealed class Clip {
			internal float length;
			internal string startEvent, endEvent;
		}

		Dictionary<string, Clip> m_clips = new Dictionary<string, Clip>();
		Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		HashSet<string> m_triggers = new HashSet<string>();
		string m_state;
		int m_serial;   // bumped when another clip starts or the object is deactivated: drops a pending end event

		internal Animator() {}

		// Host: played whenever the object becomes active (first activation included).
		public string defaultState { get; set; }

		// Host: when Play(name) or SetTrigger(name) starts this clip, startEvent is sent at once and endEvent after
		// `length` seconds of scaled time, to the scripts on this GameObject.
		public void DeclareClip(string name, float length, string startEvent = null, string endEvent = null) {
			m_clips[name] = new Clip { length = length, startEvent = startEvent, endEvent = endEvent };
		}

		public void Play(string stateName) { Enter(stateName); }

		public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName); }

		// A trigger naming a declared clip starts it; any other is kept until reset.
		public void SetTrigger(string name) {
			if (m_clips.ContainsKey(name)) {
				m_triggers.Remove(name);
				Enter(name);
			} else {
				m_triggers.Add(name);
			}
		}

		public void ResetTrigger(string name) { m_triggers.Remove(name); }

		public void SetBool(string name, bool value) { m_bools[name] = value; }

		public bool GetBool(string name) {
			bool value;
			return m_bools.TryGetValue(name, out value) && value;
		}

		public void SetFloat(string name, float value) { m_floats[name] = value; }

		// Ends the recorder's playback mode; nothing is recorded here, so the current state goes on.
		public void StopPlayback() {}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_state); }

		// CRC-32 of the UTF-8 bytes, as Unity hashes names.
		public static int StringToHash(string name) {
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return unchecked((int)~crc);
		}

		// As in Unity, an Animator on an inactive object or a disabled one plays nothing (the state name is kept).
		bool Running { get { return enabled && !destroyed && Engine.IsLive(m_gameObject) && m_gameObject.activeInHierarchy; } }

		void Enter(string state) {
			m_state = state;
			int serial = ++m_serial;
			Clip clip;
			if (!Running || !m_clips.TryGetValue(state, out clip)) return;
			if (clip.startEvent != null) Host.Send(m_gameObject, clip.startEvent);
			if (clip.endEvent != null && serial == m_serial) {
				Engine.Schedule(this, clip.length, delegate {
					if (serial == m_serial && Running) Host.Send(m_gameObject, clip.endEvent);
				});
			}
		}

		internal override void OnActivated() {
			if (defaultState != null) Enter(defaultState);
		}

		internal override void OnDeactivated() { m_serial++; }

		internal override void ResetCopy() {
			base.ResetCopy();
			m_clips = new Dictionary<string, Clip>(m_clips);
			m_bools = new Dictionary<string, bool>(m_bools);
			m_floats = new Dictionary<string, float>(m_floats);
			m_triggers = new HashSet<string>();
			m_state = null;
			m_serial = 0;
		}
	}

	public struct AnimatorStateInfo {
		readonly string m_name;

		internal AnimatorStateInfo(string name) { m_name = name ?? ""; }

		// The state's name, or its path with the layer.
		public bool IsName(string name) { return name == m_name || name == "Base Layer." + m_name; }

		// As in Unity, the hash of the full path (layer and state), not of the bare state name.
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + m_name); } }
	}
}
