// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Through Newtonsoft.Json with Unity's rules: fields only (public ones and [SerializeField] ones, not
// [NonSerialized], no properties), enums as numbers, lists replaced rather than appended to, and
// objects made without running their constructors.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			ContractResolver = new FieldsOnlyResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			TypeNameHandling = TypeNameHandling.None,
			Formatting = Formatting.None,
		};

		public static string ToJson(object obj)
		{
			if (obj == null) {
				return "";
			}
			return JsonConvert.SerializeObject(obj, settings);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) {
				throw new ArgumentNullException(nameof(objectToOverwrite));
			}
			if (string.IsNullOrEmpty(json)) {
				return;
			}
			JsonConvert.PopulateObject(json, objectToOverwrite, settings);
		}

		sealed class FieldsOnlyResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var list = new List<MemberInfo>();
				foreach (var f in SerializedFields.Of(objectType)) {
					// Engine object references are not written.
					if (typeof(Object).IsAssignableFrom(f.FieldType)) {
						continue;
					}
					list.Add(f);
				}
				return list;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.ValueProvider = new ReflectionValueProvider(member);
				p.Readable = true;
				p.Writable = true;
				p.Ignored = false;
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var contract = base.CreateObjectContract(objectType);
				if (!objectType.IsAbstract && !objectType.IsInterface) {
					contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
					contract.DefaultCreatorNonPublic = false;
				}
				return contract;
			}
		}
	}
}
