// Stand-in for the Unity engine (UnityEngine.SceneManagement): plain working replacement written for this project, not Unity's code.
// Scenes are what the host registered (Host.RegisterScene); loading happens at the end of the frame.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single
	}

	public struct Scene
	{
		readonly string sceneName;

		internal Scene(string name)
		{
			sceneName = name;
		}

		public string name => sceneName ?? "";
	}

	public static class SceneManager
	{
		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return new Scene(Engine.activeScene);
		}

		// Loads at the end of the current frame.
		public static void LoadScene(string sceneName)
		{
			if (!Registered(sceneName)) {
				return;
			}
			Engine.pendingLoads.Add(new Engine.PendingLoad { name = sceneName });
		}

		// Loads at the end of the first frame in which allowSceneActivation is true; isDone then.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!Registered(sceneName)) {
				return null;
			}
			var op = new AsyncOperation();
			Engine.pendingLoads.Add(new Engine.PendingLoad { name = sceneName, op = op });
			return op;
		}

		static bool Registered(string sceneName)
		{
			if (sceneName != null && Engine.scenes.ContainsKey(sceneName)) {
				return true;
			}
			Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered (Host.RegisterScene)");
			return false;
		}

		internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			var handlers = sceneLoaded;
			if (handlers == null) {
				return;
			}
			foreach (var d in handlers.GetInvocationList()) {
				var h = (UnityEngine.Events.UnityAction<Scene, LoadSceneMode>)d;
				Engine.Call(() => h(scene, mode));
			}
		}

		internal static void ClearHandlers()
		{
			sceneLoaded = null;
		}
	}
}
