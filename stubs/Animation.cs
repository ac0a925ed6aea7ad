// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// No clip is played: the Animator records what it is told (states played, triggers, parameters) for
// the host and tests to read; animation events are the host's part.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		CullCompletely
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate
	}

	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

		// Seconds; settable by the host.
		public float length { get; set; } = 1;

		// Get: a new array holding the clip's events; set: the clip's events become these.
		public AnimationEvent[] events {
			get => eventList.ToArray();
			set {
				eventList.Clear();
				foreach (var evt in value ?? new AnimationEvent[0]) {
					AddEvent(evt);
				}
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			if (evt != null) {
				eventList.Add(evt);
			}
		}
	}

	public class RuntimeAnimatorController : Object
	{
		AnimationClip[] clips = new AnimationClip[0];

		// Empty unless the host sets it.
		public virtual AnimationClip[] animationClips {
			get => (AnimationClip[])clips.Clone();
			set => clips = value ?? new AnimationClip[0];
		}
	}

	// Clips of its runtimeAnimatorController, each replaceable by name.
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

		public AnimatorOverrideController()
		{
		}

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		// The controller's clips, with the overrides put in their places.
		public override AnimationClip[] animationClips {
			get {
				var baseClips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0];
				for (int i = 0; i < baseClips.Length; i++) {
					if (baseClips[i] != null && overrides.TryGetValue(baseClips[i].name, out var o) && o != null) {
						baseClips[i] = o;
					}
				}
				return baseClips;
			}
		}

		// The override for the clip of that name, or the controller's own clip when there is none.
		public AnimationClip this[string name] {
			get {
				if (overrides.TryGetValue(name, out var o) && o != null) {
					return o;
				}
				if (runtimeAnimatorController != null) {
					foreach (var c in runtimeAnimatorController.animationClips) {
						if (c != null && c.name == name) {
							return c;
						}
					}
				}
				return null;
			}
			set => overrides[name] = value;
		}
	}

	public struct AnimatorStateInfo
	{
		internal float lengthValue;

		public float length => lengthValue;
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		[SerializeField] float m_Speed = 1;
		[SerializeField] AnimatorCullingMode m_CullingMode;

		// What it was told, for the host and tests.
		public readonly Dictionary<int, string> layerStates = new Dictionary<int, string>();
		public readonly HashSet<string> triggers = new HashSet<string>();
		public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public readonly Dictionary<string, int> integers = new Dictionary<string, int>();

		public float speed {
			get => m_Speed;
			set => m_Speed = value;
		}

		public AnimatorCullingMode cullingMode {
			get => m_CullingMode;
			set => m_CullingMode = value;
		}

		public RuntimeAnimatorController runtimeAnimatorController {
			get => m_Controller;
			set => m_Controller = value;
		}

		public void Play(string stateName)
		{
			Play(stateName, 0);
		}

		public void Play(string stateName, int layer)
		{
			if (layer < 0) {
				layer = 0;
			}
			layerStates[layer] = stateName;
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Play(stateName, layer);
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration)
		{
			Play(stateName, 0);
		}

		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			triggers.Remove(name);
		}

		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

		public void SetBool(string name, bool value) => bools[name] = value;

		public void SetFloat(string name, float value) => floats[name] = value;

		public void SetInteger(string name, int value) => integers[name] = value;

		// A state played here applies at once and no clip plays, so there is nothing to advance.
		public void Update(float deltaTime)
		{
		}

		// length: that of the controller's clip named as the layer's state, else 1 second.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float length = 1;
			if (layerStates.TryGetValue(layerIndex, out var state) && m_Controller != null) {
				foreach (var clip in m_Controller.animationClips) {
					if (clip != null && clip.name == state) {
						length = clip.length;
						break;
					}
				}
			}
			return new AnimatorStateInfo { lengthValue = length };
		}
	}

	public class AnimationState
	{
		public string name { get; internal set; }
	}

	// Legacy animation: the states it holds (none: no clips are loaded); Play and Stop are recorded.
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		[SerializeField] AnimationCullingType m_CullingType;

		public AnimationCullingType cullingType {
			get => m_CullingType;
			set => m_CullingType = value;
		}

		// The state last played, null when stopped.
		public string playing { get; private set; }

		public bool Play(string animation)
		{
			foreach (var s in states) {
				if (s.name == animation) {
					playing = animation;
					return true;
				}
			}
			return false;
		}

		public void Stop()
		{
			playing = null;
		}

		public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
	}
}
