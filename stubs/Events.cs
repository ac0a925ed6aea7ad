// Stand-in for the Unity engine (UnityEngine.Events): plain working replacement written for this project, not Unity's code.
// Listeners added at run time only; an exception in one is logged (Host.errors) and the others still run.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	// [Serializable]: a clone gets its own event, without the run-time listeners (as Unity's).
	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			if (call != null) {
				listeners.Add(call);
			}
		}

		public void Invoke()
		{
			foreach (var l in listeners.ToArray()) {
				Engine.Call(() => l());
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			if (call != null) {
				listeners.Add(call);
			}
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			listeners.Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (var l in listeners.ToArray()) {
				Engine.Call(() => l(arg0));
			}
		}
	}
}
