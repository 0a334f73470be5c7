// Stand-in for Unity's UnityEngine.JsonUtility, handed on to Newtonsoft.Json under Unity's rules: public or
// [SerializeField] fields only, [Serializable] nested classes, no dictionaries, objects made without their constructor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private class UnityRules : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> tFields = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
						if (Supported(f.FieldType)) tFields.Insert(0, f);
					}
				}
				return tFields;
			}

			internal static bool Supported(Type t)
			{
				if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
				if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
				if (t.IsArray) return Supported(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Supported(t.GetGenericArguments()[0]);
				if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
				return t.IsDefined(typeof(SerializableAttribute), false);
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract c = base.CreateObjectContract(objectType);
				if (!objectType.IsValueType && !objectType.IsAbstract)
				{
					c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
					c.DefaultCreatorNonPublic = false;
				}
				return c;
			}
		}

		private static readonly UnityRules s_Rules = new UnityRules();

		// Unity writes a null string as "", a null array or list as [] and a null nested class with its defaults,
		// down to ten levels.
		private static JToken ToToken(object aValue, Type aType, int aDepth)
		{
			if (aType == typeof(string)) return new JValue((string)aValue ?? "");
			if (aType.IsEnum) return new JValue(Convert.ToInt64(aValue));
			if (aType.IsPrimitive) return new JValue(aValue);
			Type tElement = aType.IsArray ? aType.GetElementType() : aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof(List<>) ? aType.GetGenericArguments()[0] : null;
			if (tElement != null)
			{
				JArray tArray = new JArray();
				if (aValue != null && aDepth < 10)
				{
					foreach (object o in (System.Collections.IEnumerable)aValue) tArray.Add(ToToken(o, tElement, aDepth + 1));
				}
				return tArray;
			}
			JObject tObject = new JObject();
			if (aDepth >= 10) return tObject;
			if (aValue == null) aValue = RuntimeHelpers.GetUninitializedObject(aType);
			JsonObjectContract tContract = (JsonObjectContract)s_Rules.ResolveContract(aType);
			foreach (JsonProperty p in tContract.Properties)
			{
				tObject[p.PropertyName] = ToToken(p.ValueProvider.GetValue(aValue), p.PropertyType, aDepth + 1);
			}
			return tObject;
		}

		private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = s_Rules,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			NullValueHandling = NullValueHandling.Include,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			// Unity throws an ArgumentException for an engine object other than a MonoBehaviour or
			// ScriptableObject; this stub writes its fields like any other object.
			if (obj == null) return "";
			return ToToken(obj, obj.GetType(), 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (json.TrimStart().StartsWith("[")) throw new ArgumentException("JSON must represent an object type.");
			// Unity throws this for abstract types and every UnityEngine.Object type as well; this
			// stub checks only these two.
			if (typeof(ScriptableObject).IsAssignableFrom(type) || typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			}
			object tTarget = type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
			JsonConvert.PopulateObject(json, tTarget, s_Settings);
			return tTarget;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			// Unity returns at once on null or empty text, throws ArgumentNullException on a null
			// target and refuses other engine objects; this stub checks none of these.
			JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
		}
	}
}
