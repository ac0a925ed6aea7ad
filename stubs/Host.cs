// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Host.cs: the host API (what Unity's player loop does) and the engine's inner state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// The host drives the stand-in engine: it registers scenes, loads them and steps frames.
	//
	// Assets (prefabs): an object is an asset when the root of its hierarchy is one: Host.CreatePrefab
	// makes such a root (or, given a parent, a child of a prefab), and Resources' placeholders are assets.
	// A `new GameObject` parented under an asset becomes part of that asset from then on, but components
	// added to it before it was parented there have already had their Awake; so build prefab children
	// with Host.CreatePrefab(name, parent) (or parent them first, then add components).
	// Assets get no Awake/Start/Update, are not in any scene and survive scene loads; Object.Instantiate
	// clones them into the active scene, where the clone lives.
	public static class Host
	{
		public static readonly List<Exception> errors = new List<Exception>();
		// When false, Debug output is not written to the console.
		public static bool echoLog = true;

		public static void Step(float deltaTime = 1f / 60f)
		{
			Engine.Step(deltaTime);
		}

		// Steps frames for that span of unscaled game time.
		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
			for (int i = 0; i < frames; i++) {
				Engine.Step(deltaTime);
			}
		}

		// Steps until condition is true (checked before each frame and after the last); false when
		// maxSeconds of unscaled game time passed first.
		public static bool RunUntil(Func<bool> condition, float maxSeconds, float deltaTime = 1f / 60f)
		{
			double elapsed = 0;
			while (true) {
				if (condition()) {
					return true;
				}
				if (elapsed >= maxSeconds - 1e-6) {
					return false;
				}
				Engine.Step(deltaTime);
				elapsed += deltaTime;
			}
		}

		public static void Reset()
		{
			Engine.Reset();
		}

		public static void RegisterScene(string name, Action build)
		{
			Engine.scenes[name] = build;
		}

		// Loads a scene at once (outside a frame), then applies the Destroys its Awakes asked for.
		public static void LoadScene(string name)
		{
			if (!Engine.scenes.ContainsKey(name)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
				return;
			}
			Engine.LoadSceneNow(name);
			Engine.ProcessDestroys();
		}

		// Runs an action at the next frame (after its Starts, before its Updates).
		public static void Post(Action action)
		{
			Engine.posted.Add(action);
		}

		// A prefab asset (see the rule above); with a parent it is a child of that asset.
		public static GameObject CreatePrefab(string name, Transform parent = null)
		{
			var go = new GameObject(name);
			if (ReferenceEquals(parent, null)) {
				go.assetRoot = true;
			} else {
				go.transform.SetParentInternal(parent, false);
			}
			return go;
		}

		// Calls OnApplicationPause(paused) on every live active behaviour, as the player does when the app
		// goes to or comes back from the background.
		public static void ApplicationPause(bool paused)
		{
			foreach (var mb in Engine.behaviours.ToArray()) {
				if (!Engine.IsLive(mb) || !mb.gameObject.activeInHierarchy) {
					continue;
				}
				var m = Lifecycle.Of(mb.GetType()).pause;
				if (m != null) {
					Engine.Call(() => m.Invoke(mb, new object[] { paused }));
				}
			}
		}

		// Clicks a Button (onClick) or a Toggle (flips isOn) as a person would: only when it is alive,
		// active, enabled, interactable and no CanvasGroup above it blocks input. Returns whether it clicked.
		public static bool Click(UI.Selectable selectable)
		{
			if (selectable == null || !selectable.gameObject.activeInHierarchy || !selectable.enabled || !selectable.interactable) {
				return false;
			}
			for (var t = selectable.transform; !ReferenceEquals(t, null); t = t.parentInternal) {
				foreach (var c in t.gameObject.components) {
					if (c is CanvasGroup g && g.enabled && (!g.interactable || !g.blocksRaycasts)) {
						return false;
					}
				}
			}
			if (selectable is UI.Button b) {
				b.onClick.Invoke();
			} else if (selectable is UI.Toggle tg) {
				tg.isOn = !tg.isOn;
			} else {
				return false;
			}
			return true;
		}

		// Live scene objects' components of type T (not assets), in creation order.
		public static T[] FindAll<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			foreach (var go in Engine.objects) {
				if (go.destroyed || go.isAsset || (!includeInactive && !go.activeInHierarchy)) {
					continue;
				}
				foreach (var c in go.components) {
					if (c is T t) {
						list.Add(t);
					}
				}
			}
			return list.ToArray();
		}

		public static T Find<T>(bool includeInactive = false)
		{
			var all = FindAll<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}
	}

	// Which lifecycle methods a behaviour type declares (found by name, private or public, on the type or its bases).
	internal sealed class Lifecycle
	{
		public MethodInfo awake, start, update, lateUpdate, pause;
		public bool startIsCoroutine;

		static readonly Dictionary<Type, Lifecycle> cache = new Dictionary<Type, Lifecycle>();

		public static Lifecycle Of(Type type)
		{
			if (cache.TryGetValue(type, out var l)) {
				return l;
			}
			l = new Lifecycle {
				awake = Find(type, "Awake", null),
				start = Find(type, "Start", null),
				update = Find(type, "Update", null),
				lateUpdate = Find(type, "LateUpdate", null),
				pause = Find(type, "OnApplicationPause", typeof(bool)),
			};
			l.startIsCoroutine = l.start != null && typeof(IEnumerator).IsAssignableFrom(l.start.ReturnType);
			cache[type] = l;
			return l;
		}

		static MethodInfo Find(Type type, string name, Type arg)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition) {
						continue;
					}
					var ps = m.GetParameters();
					if (arg == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType == arg) {
						return m;
					}
				}
			}
			return null;
		}
	}

	internal static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		public static readonly List<Coroutine> coroutines = new List<Coroutine>();
		public static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		public static readonly List<Object> pendingDestroy = new List<Object>();
		public static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
		public static List<Action> posted = new List<Action>();
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		// While > 0, Awake is held back (scene build, cloning); deferred lists what waits for the build's end.
		public static int building;
		public static int cloning;
		static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();

		public static string activeScene = "";
		public static int frameCount;
		public static double time, realtime;
		public static bool inFrame;

		public sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public bool cancelled;
		}

		public sealed class PendingLoad
		{
			public string name;
			public AsyncOperation op;
		}

		// ---- error reporting

		public static void Report(Exception e)
		{
			if (e is TargetInvocationException tie && tie.InnerException != null) {
				e = tie.InnerException;
			}
			Host.errors.Add(e);
			Debug.LogError(e);
		}

		public static void Call(Action a)
		{
			try {
				a();
			} catch (Exception e) {
				Report(e);
			}
		}

		public static void CallMethod(MethodInfo m, object target)
		{
			try {
				m.Invoke(target, null);
			} catch (Exception e) {
				Report(e);
			}
		}

		// ---- objects and lifecycle

		public static bool IsLive(MonoBehaviour mb)
		{
			return !mb.destroyed && !mb.gameObject.isAsset;
		}

		public static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb) {
				behaviours.Add(mb);
				TryAwake(mb);
			}
		}

		public static void TryAwake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed) {
				return;
			}
			if (building > 0 || cloning > 0) {
				if (building > 0 && !deferred.Contains(mb)) {
					deferred.Add(mb);
				}
				return;
			}
			var go = mb.gameObject;
			if (go.isAsset || !go.activeInHierarchy) {
				return;
			}
			mb.awoken = true;
			var m = Lifecycle.Of(mb.GetType()).awake;
			if (m != null) {
				CallMethod(m, mb);
			}
		}

		// Awake for every behaviour in the subtree that became active in the hierarchy.
		public static void AwakeSubtree(GameObject root)
		{
			foreach (var go in Subtree(root)) {
				if (!go.activeInHierarchy) {
					continue;
				}
				foreach (var c in go.components.ToArray()) {
					if (c is MonoBehaviour mb) {
						TryAwake(mb);
					}
				}
			}
		}

		// Coroutines and invokes of behaviours whose object is no longer active in the hierarchy stop.
		public static void StopInactive(GameObject root)
		{
			foreach (var go in Subtree(root)) {
				if (go.activeInHierarchy) {
					continue;
				}
				foreach (var c in go.components) {
					if (c is MonoBehaviour mb) {
						StopAllOf(mb);
					}
				}
			}
		}

		public static List<GameObject> Subtree(GameObject root)
		{
			var list = new List<GameObject>();
			void Walk(GameObject g)
			{
				list.Add(g);
				foreach (var child in g.transform.children) {
					Walk(child.gameObject);
				}
			}
			Walk(root);
			return list;
		}

		// ---- frame loop

		public static void Step(float dt)
		{
			if (inFrame) {
				throw new InvalidOperationException("Host.Step called from inside a frame");
			}
			inFrame = true;
			try {
				frameCount++;
				Time.deltaTimeValue = dt * Time.timeScale;
				time += Time.deltaTimeValue;
				realtime += dt;

				// Actions posted before this frame (as a plugin's callbacks arrive): after the Starts,
				// before the Updates.
				var actions = posted;
				posted = new List<Action>();

				RunStarts();

				foreach (var a in actions) {
					Call(a);
				}

				RunPhase(l => l.update);
				RunCoroutines();
				RunInvokes();
				RunPhase(l => l.lateUpdate);
				ProcessLoads();
				ProcessDestroys();
			} finally {
				Input.EndFrame();
				inFrame = false;
			}
		}

		static bool Runnable(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.isAsset;
		}

		static void RunStarts()
		{
			bool any = true;
			while (any) {
				any = false;
				foreach (var mb in behaviours.ToArray()) {
					if (mb.started || !Runnable(mb)) {
						continue;
					}
					mb.started = true;
					any = true;
					var l = Lifecycle.Of(mb.GetType());
					if (l.start == null) {
						continue;
					}
					if (l.startIsCoroutine) {
						IEnumerator routine = null;
						try {
							routine = (IEnumerator)l.start.Invoke(mb, null);
						} catch (Exception e) {
							Report(e);
						}
						if (routine != null) {
							mb.StartCoroutine(routine);
						}
					} else {
						CallMethod(l.start, mb);
					}
				}
			}
		}

		static void RunPhase(Func<Lifecycle, MethodInfo> pick)
		{
			foreach (var mb in behaviours.ToArray()) {
				if (!mb.started || !Runnable(mb)) {
					continue;
				}
				var m = pick(Lifecycle.Of(mb.GetType()));
				if (m != null) {
					CallMethod(m, mb);
				}
			}
		}

		// ---- coroutines

		public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, Coroutine nestedIn)
		{
			var c = new Coroutine { owner = owner, routine = routine, nestedIn = nestedIn };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void RunCoroutines()
		{
			foreach (var c in coroutines.ToArray()) {
				if (c.finished || c.running || !Ready(c)) {
					continue;
				}
				c.wait = Coroutine.Wait.None;
				Advance(c);
			}
			coroutines.RemoveAll(c => c.finished);
		}

		static bool Ready(Coroutine c)
		{
			switch (c.wait) {
				case Coroutine.Wait.Frame:
					return frameCount > c.yieldFrame;
				case Coroutine.Wait.Seconds:
					return frameCount > c.yieldFrame && time >= c.resumeAt - 1e-7;
				case Coroutine.Wait.Async:
					return frameCount > c.yieldFrame && c.async.isDone;
				case Coroutine.Wait.None:
					return true;
				default:
					return false;
			}
		}

		static void Advance(Coroutine c)
		{
			if (c.finished) {
				return;
			}
			c.running = true;
			try {
				while (true) {
					bool more;
					try {
						more = c.routine.MoveNext();
					} catch (Exception e) {
						Report(e);
						Finish(c);
						return;
					}
					if (c.finished) {
						return;
					}
					if (!more) {
						Finish(c);
						return;
					}
					object y = c.routine.Current;
					c.yieldFrame = frameCount;
					if (y == null) {
						c.wait = Coroutine.Wait.Frame;
						return;
					}
					if (y is WaitForSeconds w) {
						c.wait = Coroutine.Wait.Seconds;
						c.resumeAt = time + w.seconds;
						return;
					}
					if (y is AsyncOperation op) {
						c.wait = Coroutine.Wait.Async;
						c.async = op;
						return;
					}
					if (y is Coroutine other) {
						if (other.finished) {
							continue;
						}
						c.wait = Coroutine.Wait.Child;
						c.waitingOn = other;
						other.waiters.Add(c);
						return;
					}
					if (y is IEnumerator nested) {
						c.wait = Coroutine.Wait.Child;
						var child = new Coroutine { owner = c.owner, routine = nested, nestedIn = c };
						c.waitingOn = child;
						child.waiters.Add(c);
						coroutines.Add(child);
						Advance(child);
						if (child.finished) {
							continue;
						}
						return;
					}
					// Anything else waits one frame.
					c.wait = Coroutine.Wait.Frame;
					return;
				}
			} finally {
				c.running = false;
			}
		}

		static void Finish(Coroutine c)
		{
			c.finished = true;
			foreach (var w in c.waiters.ToArray()) {
				if (!w.finished && w.wait == Coroutine.Wait.Child && ReferenceEquals(w.waitingOn, c)) {
					w.wait = Coroutine.Wait.None;
					w.waitingOn = null;
					if (!w.running) {
						Advance(w);
					}
				}
			}
			c.waiters.Clear();
		}

		// Stopping a coroutine also stops the nested IEnumerator it waits on; whoever waits on a stopped
		// coroutine keeps waiting (as Unity).
		public static void Stop(Coroutine c)
		{
			if (c == null || c.finished) {
				return;
			}
			c.finished = true;
			var child = c.waitingOn;
			if (child != null && ReferenceEquals(child.nestedIn, c)) {
				Stop(child);
			}
		}

		public static void StopAllOf(MonoBehaviour mb)
		{
			foreach (var c in coroutines) {
				if (ReferenceEquals(c.owner, mb)) {
					c.finished = true;
				}
			}
			foreach (var i in invokes) {
				if (ReferenceEquals(i.owner, mb)) {
					i.cancelled = true;
				}
			}
		}

		// ---- invokes

		static void RunInvokes()
		{
			foreach (var entry in invokes.ToArray()) {
				if (entry.cancelled || entry.due > time + 1e-7) {
					continue;
				}
				entry.cancelled = true;
				var mb = entry.owner;
				if (mb.destroyed) {
					continue;
				}
				MethodInfo m = null;
				for (var t = mb.GetType(); t != null && m == null; t = t.BaseType) {
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == entry.method && x.GetParameters().Length == 0);
				}
				if (m == null) {
					Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + entry.method + " couldn't be called.");
					continue;
				}
				CallMethod(m, mb);
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---- scenes

		public static void ProcessLoads()
		{
			var loads = pendingLoads.ToArray();
			foreach (var load in loads) {
				if (load.op != null && !load.op.allowSceneActivation) {
					continue;
				}
				pendingLoads.Remove(load);
				LoadSceneNow(load.name);
				if (load.op != null) {
					load.op.isDone = true;
				}
			}
		}

		public static void LoadSceneNow(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
				return;
			}
			foreach (var go in objects.ToArray()) {
				if (!go.destroyed && !go.isAsset && ReferenceEquals(go.transform.parentInternal, null) && !go.dontDestroyOnLoad) {
					DestroyNow(go);
				}
			}
			Compact();
			activeScene = name;
			building++;
			try {
				build();
			} catch (Exception e) {
				Report(e);
			} finally {
				building--;
			}
			if (building == 0) {
				var list = deferred.ToArray();
				deferred.Clear();
				foreach (var mb in list) {
					Cloner.FillNulls(mb);
				}
				foreach (var mb in list) {
					TryAwake(mb);
				}
			}
			SceneManager.RaiseSceneLoaded(new Scene(name), LoadSceneMode.Single);
		}

		// ---- destroying

		public static void ProcessDestroys()
		{
			while (pendingDestroy.Count > 0) {
				var list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (var o in list) {
					DestroyNow(o);
				}
			}
			Compact();
		}

		public static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) {
				return;
			}
			if (o is GameObject go) {
				var parent = go.transform.parentInternal;
				if (!ReferenceEquals(parent, null)) {
					parent.children.Remove(go.transform);
					go.transform.parentInternal = null;
				}
				foreach (var g in Subtree(go)) {
					g.destroyed = true;
					foreach (var c in g.components) {
						c.destroyed = true;
						if (c is MonoBehaviour mb) {
							StopAllOf(mb);
						}
					}
				}
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (o is Component comp) {
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
				if (comp is MonoBehaviour mb) {
					StopAllOf(mb);
				}
			} else {
				o.destroyed = true;
			}
		}

		static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.finished);
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---- reset (tests)

		public static void Reset()
		{
			foreach (var go in objects.ToArray()) {
				foreach (var g in Subtree(go)) {
					g.destroyed = true;
					foreach (var c in g.components) {
						c.destroyed = true;
					}
				}
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			pendingLoads.Clear();
			posted = new List<Action>();
			deferred.Clear();
			building = 0;
			cloning = 0;
			activeScene = "";
			frameCount = 0;
			time = 0;
			realtime = 0;
			inFrame = false;
			Time.deltaTimeValue = 0;
			Time.timeScale = 1;
			Input.ResetState();
			SceneManager.ClearHandlers();
			Resources.ClearCache();
			Application.ResetState();
			Screen.orientation = ScreenOrientation.AutoRotation;
			Purchasing.UnityPurchasing.ResetState();
			Advertisements.Advertisement.ResetState();
			EventSystem.current = null;
			Host.errors.Clear();
		}
	}
}
