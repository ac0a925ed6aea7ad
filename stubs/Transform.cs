// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Positions ignore rotation: world position = parent's position + local position × parent's lossy scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[SerializeField] internal Vector3 localPositionValue;
		[SerializeField] internal Quaternion localRotationValue = Quaternion.identity;
		[SerializeField] internal Vector3 localScaleValue = Vector3.one;
		internal Transform parentInternal;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		internal Transform rootTransform {
			get {
				var t = this;
				while (!ReferenceEquals(t.parentInternal, null)) {
					t = t.parentInternal;
				}
				return t;
			}
		}

		public Vector3 localPosition {
			get => localPositionValue;
			set => localPositionValue = value;
		}

		public Vector3 position {
			get {
				if (ReferenceEquals(parentInternal, null)) {
					return localPositionValue;
				}
				return parentInternal.position + Vector3.Scale(localPositionValue, parentInternal.lossyScale);
			}
			set {
				if (ReferenceEquals(parentInternal, null)) {
					localPositionValue = value;
				} else {
					localPositionValue = Vector3.Divide(value - parentInternal.position, parentInternal.lossyScale);
				}
			}
		}

		public Quaternion localRotation {
			get => localRotationValue;
			set => localRotationValue = value;
		}

		public Quaternion rotation {
			get {
				if (ReferenceEquals(parentInternal, null)) {
					return localRotationValue;
				}
				return Quaternion.Multiply(parentInternal.rotation, localRotationValue);
			}
			set {
				if (ReferenceEquals(parentInternal, null)) {
					localRotationValue = value;
				} else {
					localRotationValue = Quaternion.Multiply(Quaternion.Inverse(parentInternal.rotation), value);
				}
			}
		}

		public Vector3 localScale {
			get => localScaleValue;
			set => localScaleValue = value;
		}

		public Vector3 lossyScale {
			get {
				if (ReferenceEquals(parentInternal, null)) {
					return localScaleValue;
				}
				return Vector3.Scale(parentInternal.lossyScale, localScaleValue);
			}
		}

		// The setter keeps the world position (as SetParent).
		public Transform parent {
			get => parentInternal;
			set => SetParent(value);
		}

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children.Count) {
				throw new UnityException("Transform child out of bounds");
			}
			return children[index];
		}

		// A direct child by name, or a path of names separated by '/'.
		public Transform Find(string n)
		{
			if (n == null) {
				return null;
			}
			var t = this;
			foreach (var part in n.Split('/')) {
				if (part.Length == 0) {
					continue;
				}
				Transform found = null;
				foreach (var child in t.children) {
					if (child.name == part) {
						found = child;
						break;
					}
				}
				if (ReferenceEquals(found, null)) {
					return null;
				}
				t = found;
			}
			return t;
		}

		// Keeps the world position, rotation and scale.
		public void SetParent(Transform p)
		{
			SetParentInternal(p, true);
		}

		internal void SetParentInternal(Transform p, bool keepWorld)
		{
			if (IsNull(p)) {
				p = null;
			}
			if (ReferenceEquals(p, parentInternal)) {
				return;
			}
			for (var t = p; !ReferenceEquals(t, null); t = t.parentInternal) {
				if (ReferenceEquals(t, this)) {
					Debug.LogError("Cannot make a transform a child of itself or of its own children: " + name);
					return;
				}
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if (!ReferenceEquals(parentInternal, null)) {
				parentInternal.children.Remove(this);
			}
			parentInternal = p;
			if (p != null) {
				p.children.Add(this);
			}
			if (keepWorld) {
				position = worldPos;
				rotation = worldRot;
				localScaleValue = ReferenceEquals(p, null) ? worldScale : Vector3.Divide(worldScale, p.lossyScale);
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (!wasActive && nowActive) {
				Engine.AwakeSubtree(gameObject);
			} else if (wasActive && !nowActive) {
				Engine.StopInactive(gameObject);
			}
		}

		/// <summary>
		/// Moves in world space, ignoring rotation. Unity's Translate(Vector3) defaults to
		/// Space.Self and moves along the transform's own rotated axes, so the two agree only while
		/// the rotation is identity.
		/// </summary>
		public void Translate(Vector3 translation)
		{
			position = position + translation;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		[SerializeField] Rect m_Rect = new Rect(0, 0, 100, 100);
		[SerializeField] Vector2 m_OffsetMin;
		[SerializeField] Vector2 m_OffsetMax;

		internal RectTransform()
		{
		}

		// Settable by the host (Unity computes it from the layout).
		public Rect rect {
			get => m_Rect;
			set => m_Rect = value;
		}

		/// <summary>
		/// Plain stored values in this stub: setting them leaves rect and position unchanged. In
		/// Unity, setting offsetMin or offsetMax moves and resizes the rectangle.
		/// </summary>
		public Vector2 offsetMin {
			get => m_OffsetMin;
			set => m_OffsetMin = value;
		}

		public Vector2 offsetMax {
			get => m_OffsetMax;
			set => m_OffsetMax = value;
		}
	}

	internal class UnityException : System.Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
