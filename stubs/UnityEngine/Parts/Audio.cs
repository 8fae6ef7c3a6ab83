// Stand-in for UnityEngine's AudioSource, AudioClip and AudioRolloffMode: nothing is heard, a played clip prints its name.
using System;

namespace UnityEngine {
	public enum AudioRolloffMode { Logarithmic, Linear }

	public class AudioClip : Object {
		public AudioClip() {}
	}

	public class AudioSource : Behaviour {
		bool mPlaying;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float spatialBlend { get; set; }
		public float spread { get; set; }
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

		// No clip lengths here: a started source plays until Stop or Pause.
		public bool isPlaying { get { return mPlaying; } }

		// As in Unity, a disabled or inactive source does not play.
		bool CanPlay { get { return enabled && gameObject.activeInHierarchy; } }

		public void Play() {
			if (clip == null || !CanPlay) return;
			mPlaying = true;
			if (!mute) Console.WriteLine("sound: " + clip.name);
		}

		public void PlayOneShot(AudioClip clip) {
			if (clip == null || !CanPlay) return;
			if (!mute) Console.WriteLine("sound: " + clip.name);
		}

		public void Pause() { mPlaying = false; }

		public void Stop() { mPlaying = false; }
	}
}
