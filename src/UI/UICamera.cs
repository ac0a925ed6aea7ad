/*
 * Caches, on the first instance to wake, that object's Transform and Camera in static properties;
 * later instances leave them unchanged.
 */
using UnityEngine;

namespace UI {
  public class UICamera : MonoBehaviour {
    public static UICamera instance { get; private set; }
    public static Transform thisTransform { get; private set; }
	  public static Camera thisCamera { get; private set; }

		private void Awake () {
      if (instance == null) {
        instance = this;
        thisTransform = transform;
        thisCamera = thisTransform.GetComponent<Camera> ();
      }
    }
  }
}
