// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds a game object's component list, with its Transform or RectTransform always at index 0,
	/// and its own active flag, and passes activation changes and newly added components on to the
	/// engine.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool dontDestroyOnLoad;
		internal bool assetRoot;
		string goName;
		Transform cachedTransform;

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool rectTransform)
		{
			goName = name ?? "";
			Engine.objects.Add(this);
			var t = rectTransform ? new RectTransform() : new Transform();
			t.go = this;
			components.Add(t);
			cachedTransform = t;
		}

		internal override string GetName() => goName;
		internal override void SetName(string value) => goName = value ?? "";

		public Transform transform => cachedTransform;

		public int layer { get; set; }

		/// <summary>
		/// This stub accepts any string as a tag, while Unity throws for a tag that is not defined
		/// in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf => activeFlag;

		internal bool activeInHierarchy {
			get {
				for (var t = cachedTransform; !ReferenceEquals(t, null); t = t.parentInternal) {
					if (!t.gameObject.activeFlag) {
						return false;
					}
				}
				return true;
			}
		}

		// Part of an asset (prefab or Resources placeholder) when the root of its hierarchy is one.
		internal bool isAsset => cachedTransform.rootTransform.gameObject.assetRoot;

		public void SetActive(bool value)
		{
			if (activeFlag == value) {
				return;
			}
			activeFlag = value;
			if (value) {
				Engine.AwakeSubtree(this);
			} else {
				Engine.StopInactive(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) {
				Debug.LogError("Can't add component 'Transform' to " + name + " because such a component is already added to the game object!");
				return null;
			}
			if (type.IsAbstract) {
				Debug.LogError("Can't add component of abstract type " + type.Name);
				return null;
			}
			if (type == typeof(RectTransform)) {
				return ReplaceTransform();
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.ComponentAdded(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			c.OnAttached();
		}

		// RectTransform replaces the Transform, keeping its place in the hierarchy and its local values.
		internal RectTransform ReplaceTransform()
		{
			if (cachedTransform is RectTransform rt) {
				return rt;
			}
			var old = cachedTransform;
			var t = new RectTransform();
			t.go = this;
			t.localPositionValue = old.localPositionValue;
			t.localRotationValue = old.localRotationValue;
			t.localScaleValue = old.localScaleValue;
			t.parentInternal = old.parentInternal;
			if (!ReferenceEquals(t.parentInternal, null)) {
				int i = t.parentInternal.children.IndexOf(old);
				t.parentInternal.children[i] = t;
			}
			foreach (var child in old.children) {
				child.parentInternal = t;
				t.children.Add(child);
			}
			old.children.Clear();
			old.destroyed = true;
			components[0] = t;
			cachedTransform = t;
			return t;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return cachedTransform.GetComponentsInChildren<T>();
		}
	}
}
