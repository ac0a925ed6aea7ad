// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Which fields count as serialized (for Instantiate and JsonUtility), and the cloning of objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		// Public instance fields and non-public ones marked [SerializeField]; not static, readonly or
		// [NonSerialized], and only of a type that can be serialized. Auto-property backing fields are
		// therefore left out. Walks the base types; a field hidden by a derived one of the same name is skipped.
		public static FieldInfo[] Of(Type type)
		{
			lock (cache) {
				if (cache.TryGetValue(type, out var fields)) {
					return fields;
				}
				var list = new List<FieldInfo>();
				var names = new HashSet<string>();
				for (var t = type; t != null && t != typeof(object); t = t.BaseType) {
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) {
							continue;
						}
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) {
							continue;
						}
						if (!IsSerializable(f.FieldType) || !names.Add(f.Name)) {
							continue;
						}
						list.Add(f);
					}
				}
				fields = list.ToArray();
				cache[type] = fields;
				return fields;
			}
		}

		public static bool IsSerializable(Type t)
		{
			if (t.IsArray) {
				return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			}
			if (IsList(t)) {
				return IsElement(t.GetGenericArguments()[0]);
			}
			return IsElement(t);
		}

		static bool IsElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) {
				return true;
			}
			if (typeof(Object).IsAssignableFrom(t)) {
				return true;
			}
			if (t.IsArray || IsList(t) || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) {
				return false;
			}
			if (IsEngineStruct(t)) {
				return true;
			}
			return IsSerializableClass(t);
		}

		public static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		public static bool IsEngineStruct(Type t) => t.IsValueType && t.Assembly == typeof(Object).Assembly && !t.IsEnum;

		// A [Serializable] class or struct of the game (or of this stand-in), not of the base library.
		public static bool IsSerializableClass(Type t)
		{
			if (t.IsGenericTypeDefinition || t.Assembly == typeof(object).Assembly) {
				return false;
			}
			var ns = t.Namespace ?? "";
			if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal)) {
				return false;
			}
			return t.IsDefined(typeof(SerializableAttribute), false);
		}
	}

	internal static class Cloner
	{
		const int MaxDepth = 10;

		public static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original)) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcRoot = original as GameObject;
			if (original is Component comp) {
				srcRoot = comp.gameObject;
			}
			if (srcRoot == null) {
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, Object>(ReferenceEqualityComparer.Instance), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject cloneRoot;
			Engine.cloning++;
			try {
				cloneRoot = CloneObject(srcRoot, map, pairs);
				foreach (var pair in pairs) {
					CopyFields(pair.Key, pair.Value, map, 0);
				}
				cloneRoot.name = srcRoot.name + "(Clone)";
				var t = cloneRoot.transform;
				if (!Object.IsNull(parent)) {
					t.SetParentInternal(parent, false);
				}
				if (placed) {
					t.position = position;
					t.rotation = rotation;
				}
			} finally {
				Engine.cloning--;
			}
			foreach (var pair in pairs) {
				if (pair.Value is MonoBehaviour mb) {
					Engine.TryAwake(mb);
				}
			}
			return map[original];
		}

		static GameObject CloneObject(GameObject src, Dictionary<object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = new GameObject(src.name, src.transform is RectTransform);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.activeFlag = src.activeFlag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.transform, dst.transform));
			for (int i = 1; i < src.components.Count; i++) {
				var c = src.components[i];
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(copy);
				if (copy is MonoBehaviour mb) {
					Engine.behaviours.Add(mb);
				}
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in src.transform.children) {
				var childClone = CloneObject(child.gameObject, map, pairs);
				childClone.transform.parentInternal = dst.transform;
				dst.transform.children.Add(childClone.transform);
			}
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<object, Object> map, int depth)
		{
			foreach (var f in SerializedFields.Of(src.GetType())) {
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
			}
		}

		// Unity's rules: references into the cloned hierarchy point at the clone's counterparts, other
		// references are kept; arrays and lists are new collections; [Serializable] objects are deep
		// copies; a null string, array, list or [Serializable] object comes back empty (as Unity's
		// serializer hands them).
		static object CopyValue(object value, Type declared, Dictionary<object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(declared)) {
				if (value == null) {
					return null;
				}
				return map.TryGetValue(value, out var mapped) ? mapped : value;
			}
			if (declared == typeof(string)) {
				return value ?? "";
			}
			if (declared.IsPrimitive || declared.IsEnum || declared == typeof(decimal) || SerializedFields.IsEngineStruct(declared)) {
				return value;
			}
			if (declared.IsArray) {
				var elemType = declared.GetElementType();
				var src = (Array)value;
				int n = src?.Length ?? 0;
				var arr = Array.CreateInstance(elemType, n);
				for (int i = 0; i < n; i++) {
					arr.SetValue(CopyValue(src.GetValue(i), elemType, map, depth), i);
				}
				return arr;
			}
			if (SerializedFields.IsList(declared)) {
				var elemType = declared.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(declared);
				if (value != null) {
					foreach (var item in (IList)value) {
						list.Add(CopyValue(item, elemType, map, depth));
					}
				}
				return list;
			}
			if (depth >= MaxDepth) {
				return declared.IsValueType ? value : null;
			}
			if (value == null) {
				if (declared.IsAbstract) {
					return null;
				}
				return NewInstance(declared);
			}
			var type = value.GetType();
			var copy = NewInstance(type);
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}

		// A scene's scripts come as its file holds them (Unity's deserializer): a null string, array,
		// list or [Serializable] object field is an empty one.
		internal static void FillNulls(object o)
		{
			foreach (var f in SerializedFields.Of(o.GetType())) {
				if (f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType)) {
					f.SetValue(o, CopyValue(null, f.FieldType, null, 0));
				}
			}
		}

		// With the parameterless constructor when there is one (field initializers run), else uninitialized.
		internal static object NewInstance(Type type)
		{
			if (type.IsValueType) {
				return Activator.CreateInstance(type);
			}
			var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) {
				return ctor.Invoke(null);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
