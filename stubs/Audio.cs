// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// No sound: an AudioSource only keeps its settings and whether it is playing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; settable by the host.
		public float length { get; set; } = 1;
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1;
		[SerializeField] bool m_Mute;
		[SerializeField] bool m_Loop;
		bool playing;
		double playEnd;

		public AudioClip clip {
			get => m_Clip;
			set => m_Clip = value;
		}

		// Kept within 0..1.
		public float volume {
			get => m_Volume;
			set => m_Volume = Mathf.Clamp(value, 0, 1);
		}

		public bool mute {
			get => m_Mute;
			set => m_Mute = value;
		}

		public bool loop {
			get => m_Loop;
			set => m_Loop = value;
		}

		// A looping source plays until Stop; another one stops once its clip's length of (unscaled)
		// game time has passed. Without a clip nothing plays.
		public bool isPlaying {
			get {
				if (playing && !m_Loop && Engine.realtime >= playEnd - 1e-7) {
					playing = false;
				}
				return playing;
			}
		}

		public void Play()
		{
			if (m_Clip == null) {
				playing = false;
				return;
			}
			playing = true;
			playEnd = Engine.realtime + m_Clip.length;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
