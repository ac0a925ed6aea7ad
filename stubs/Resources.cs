// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Text files under Resources.root load as TextAssets; any other path is art, for which a blank
// placeholder asset of the asked type comes back (the same one each time).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string content = "";

		internal TextAsset()
		{
		}

		internal TextAsset(string text)
		{
			content = text;
		}

		public string text => content;
	}

	public static class Resources
	{
		public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, GameObject> placeholders = new Dictionary<string, GameObject>();

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) {
				return null;
			}
			path = path.Replace('\\', '/').Trim('/');
			var type = systemTypeInstance;
			if (type == typeof(Object)) {
				type = null;
			}
			if (type != null && !typeof(Object).IsAssignableFrom(type) && !type.IsInterface) {
				return null;
			}
			string key = path + "|" + (type?.FullName ?? "");
			if (cache.TryGetValue(key, out var cached) && !Object.IsNull(cached)) {
				return cached;
			}
			Object result;
			if (type == null || type == typeof(TextAsset)) {
				string file = FindFile(path);
				if (file != null) {
					var asset = new TextAsset(File.ReadAllText(file));
					asset.name = Path.GetFileName(path);
					result = asset;
				} else if (type == typeof(TextAsset)) {
					return null;
				} else {
					result = Placeholder(path);
				}
			} else if (type == typeof(GameObject)) {
				result = Placeholder(path);
			} else if (typeof(Component).IsAssignableFrom(type) || type.IsInterface) {
				var go = Placeholder(path);
				Component c = null;
				foreach (var existing in go.components) {
					if (type.IsInstanceOfType(existing)) {
						c = existing;
						break;
					}
				}
				if (c == null) {
					if (type.IsAbstract || type.IsInterface) {
						return null;
					}
					// An asset: the component gets no Awake.
					c = go.AddComponent(type);
				}
				result = c;
			} else if (type.IsAbstract) {
				return null;
			} else {
				result = (Object)Activator.CreateInstance(type, true);
				result.name = LastSegment(path);
			}
			cache[key] = result;
			return result;
		}

		// What a 2D character prefab carries: a SpriteRenderer with a blank sprite, a 1×1 BoxCollider2D, an Animator.
		static GameObject Placeholder(string path)
		{
			if (placeholders.TryGetValue(path, out var go) && !Object.IsNull(go)) {
				return go;
			}
			go = Host.CreatePrefab(LastSegment(path));
			var sr = go.AddComponent<SpriteRenderer>();
			sr.sprite = new Sprite { name = LastSegment(path) };
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<Animator>();
			placeholders[path] = go;
			return go;
		}

		static string LastSegment(string path)
		{
			int i = path.LastIndexOf('/');
			return i >= 0 ? path.Substring(i + 1) : path;
		}

		// A file under root whose name without extension matches the path's last segment (case-insensitive).
		static string FindFile(string path)
		{
			if (string.IsNullOrEmpty(root)) {
				return null;
			}
			int i = path.LastIndexOf('/');
			string dir = Path.Combine(root, i >= 0 ? path.Substring(0, i) : "");
			string fileName = LastSegment(path);
			if (!Directory.Exists(dir)) {
				return null;
			}
			string best = null;
			foreach (var f in Directory.GetFiles(dir)) {
				var n = Path.GetFileName(f);
				if (n.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) {
					continue;
				}
				var stem = Path.GetFileNameWithoutExtension(f);
				if (stem == fileName) {
					return f;
				}
				if (best == null && string.Equals(stem, fileName, StringComparison.OrdinalIgnoreCase)) {
					best = f;
				}
			}
			return best;
		}

		internal static void ClearCache()
		{
			cache.Clear();
			placeholders.Clear();
		}
	}
}
