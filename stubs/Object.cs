// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
using System;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;

		internal readonly int instanceId = nextId++;
		internal bool destroyed;
		string objectName = "";

		public string name {
			get => GetName();
			set => SetName(value);
		}

		internal virtual string GetName() => objectName;
		internal virtual void SetName(string value) => objectName = value ?? "";

		// A destroyed object (or a real null) counts as null, as in Unity.
		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static implicit operator bool(Object o) => !IsNull(o);

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) {
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object other)
		{
			if (other is Object o) {
				return this == o;
			}
			return other == null && IsNull(this);
		}

		public override int GetHashCode() => instanceId;

		public override string ToString() => name + " (" + GetType().FullName + ")";

		// Clones a GameObject hierarchy (given the GameObject or one of its components) into the active
		// scene and returns the clone of what was given; see Cloner for the copy rules.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false, default, Quaternion.identity);
		}

		// Takes effect at the end of the current frame.
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) {
				return;
			}
			if (!Engine.pendingDestroy.Contains(obj)) {
				Engine.pendingDestroy.Add(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (target is Component c) {
				go = c.gameObject;
			}
			if (IsNull(go)) {
				return;
			}
			go.transform.rootTransform.gameObject.dontDestroyOnLoad = true;
		}
	}
}
