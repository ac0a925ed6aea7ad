// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Input reads what the host set (Input.SetKey, SetMouseButton, mousePosition, SetTouches).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		A, D, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Plus, Minus, Equals, LeftArrow, RightArrow
	}

	// Moved and Stationary let the host hold a touch down.
	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<int> buttons = new HashSet<int>();
		static readonly HashSet<int> buttonsDown = new HashSet<int>();
		static Touch[] touches = new Touch[0];

		// Host: a key pressed (true) or released (false). GetKeyDown is true during the next frame only.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) {
				if (keys.Add(key)) {
					keysDown.Add(key);
				}
			} else {
				keys.Remove(key);
				keysDown.Remove(key);
			}
		}

		// Host: a mouse button (0 left, 1 right, 2 middle) pressed or released.
		public static void SetMouseButton(int button, bool down)
		{
			if (down) {
				if (buttons.Add(button)) {
					buttonsDown.Add(button);
				}
			} else {
				buttons.Remove(button);
				buttonsDown.Remove(button);
			}
		}

		// Host: the touches on the screen; they stay as set until the next call.
		public static void SetTouches(params Touch[] current)
		{
			touches = current != null ? (Touch[])current.Clone() : new Touch[0];
		}

		// Screen pixels (settable by the host).
		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetMouseButton(int button) => buttons.Contains(button);
		public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

		public static int touchCount => touches.Length;

		public static Touch GetTouch(int index) => touches[index];

		// Keys and mouse buttons.
		public static bool anyKey => keys.Count > 0 || buttons.Count > 0;
		public static bool anyKeyDown => keysDown.Count > 0 || buttonsDown.Count > 0;

		internal static void EndFrame()
		{
			keysDown.Clear();
			buttonsDown.Clear();
		}

		internal static void ResetState()
		{
			keys.Clear();
			keysDown.Clear();
			buttons.Clear();
			buttonsDown.Clear();
			touches = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}
}
