// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;

		public Transform transform => go?.transform;

		public string tag {
			get => go.tag;
			set => go.tag = value;
		}

		internal override string GetName() => go != null ? go.name : "";
		internal override void SetName(string value)
		{
			if (go != null) {
				go.name = value;
			}
		}

		// Called once the component sits on its GameObject (before any Awake).
		internal virtual void OnAttached()
		{
		}

		// First component on this GameObject assignable to T (T may be an interface).
		public T GetComponent<T>()
		{
			foreach (var c in go.components) {
				if (c is T t) {
					return t;
				}
			}
			return default;
		}

		// Self first, then the children depth-first; objects inactive in the hierarchy are skipped.
		public T GetComponentInChildren<T>()
		{
			var list = new List<T>();
			Collect(go, list, true);
			return list.Count > 0 ? list[0] : default;
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(go, list, false);
			return list.ToArray();
		}

		static bool Collect<T>(GameObject g, List<T> list, bool firstOnly)
		{
			if (!g.activeInHierarchy) {
				return false;
			}
			foreach (var c in g.components) {
				if (c is T t) {
					list.Add(t);
					if (firstOnly) {
						return true;
					}
				}
			}
			foreach (var child in g.transform.children) {
				if (Collect(child.gameObject, list, firstOnly) && firstOnly) {
					return true;
				}
			}
			return false;
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled {
			get => m_Enabled;
			set => m_Enabled = value;
		}
	}
}
