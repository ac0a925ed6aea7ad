// Stand-in for the Unity engine (UnityEngine.EventSystems): plain working replacement written for this project, not Unity's code.
namespace UnityEngine.EventSystems
{
	// The host creates one (new GameObject("EventSystem").AddComponent<EventSystem>()); the first one
	// added becomes current. Host.Reset clears current.
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }

		// Host: whether the pointer is over a UI object (IsPointerOverGameObject answers this).
		public bool pointerOverGameObject { get; set; }

		internal override void OnAttached()
		{
			if (current == null && !gameObject.isAsset) {
				current = this;
			}
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return pointerOverGameObject;
		}
	}
}
