// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Lifecycle methods (Awake, Start or IEnumerator Start, Update, LateUpdate, OnApplicationPause) are
	// found by name on the script's type; Host runs them.
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		// Runs the routine's first step at once; the rest runs in the frames after, while this
		// behaviour's object stays active and alive.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) {
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (destroyed || !gameObject.activeInHierarchy || gameObject.isAsset) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine, null);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in Engine.coroutines.ToArray()) {
				if (!c.finished && ReferenceEquals(c.owner, this) && ReferenceEquals(c.routine, routine)) {
					Engine.Stop(c);
				}
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.owner, this)) {
				Engine.Stop(routine);
			}
		}

		public void StopAllCoroutines()
		{
			foreach (var c in Engine.coroutines) {
				if (ReferenceEquals(c.owner, this)) {
					c.finished = true;
				}
			}
		}

		// Calls the method (found by name, private too) after delay seconds of scaled time.
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Engine.time + time });
		}

		public void CancelInvoke()
		{
			foreach (var i in Engine.invokes) {
				if (ReferenceEquals(i.owner, this)) {
					i.cancelled = true;
				}
			}
		}

		public void CancelInvoke(string methodName)
		{
			foreach (var i in Engine.invokes) {
				if (ReferenceEquals(i.owner, this) && i.method == methodName) {
					i.cancelled = true;
				}
			}
		}
	}

	public sealed class Coroutine
	{
		internal enum Wait { None, Frame, Seconds, Async, Child }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Coroutine nestedIn;
		internal Coroutine waitingOn;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal Wait wait;
		internal int yieldFrame;
		internal double resumeAt;
		internal AsyncOperation async;
		internal bool finished;
		internal bool running;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// A scene load in progress (SceneManager.LoadSceneAsync).
	public class AsyncOperation
	{
		public bool allowSceneActivation { get; set; } = true;

		public bool isDone { get; internal set; }

		internal AsyncOperation()
		{
		}
	}
}
