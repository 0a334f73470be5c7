// Stand-in for what Unity's serializer gives: serialized lists, arrays, events and [Serializable] classes are
// never null, and Instantiate copies serialized fields deeply, pointing references inside the copy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Serialization
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Assembly s_Engine = typeof(Object).Assembly;

		private static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || typeof(Transform).IsAssignableFrom(t) || t == typeof(object);
		}

		// Fields that Unity would serialize; the stand-ins' own types keep all their state.
		private static IEnumerable<FieldInfo> SerializedFields(Type aType)
		{
			for (Type t = aType; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false) && t.Assembly != s_Engine) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (t.Assembly == s_Engine || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)))
					{
						yield return f;
					}
				}
			}
		}

		private static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
			// Nested containers such as int[][] or List<List<int>> pass here; Unity's serializer
			// skips fields of those types.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsInterface || t.IsAbstract && !t.IsSealed || t.IsGenericTypeDefinition) return false;
			// Every struct counts here; Unity serializes its own built-in structs but a custom
			// struct only when it is marked [Serializable].
			return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
		}

		private static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
		}

		internal static void FillNulls(object aTarget) { FillNulls(aTarget, 0); }

		private static void FillNulls(object aTarget, int aDepth)
		{
			// Objects are filled down to eight levels (depths 0 to 7) and deeper ones are left
			// alone; Unity's serializer stops at a depth of ten.
			if (aDepth > 7) return;
			foreach (FieldInfo f in SerializedFields(aTarget.GetType()))
			{
				if (f.DeclaringType.Assembly == s_Engine) continue;
				Type t = f.FieldType;
				object v = f.GetValue(aTarget);
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
					else if (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) v = Activator.CreateInstance(t);
					else if (IsSerializableClass(t)) v = New(t);
					if (v != null) f.SetValue(aTarget, v);
				}
				if (v != null && IsSerializableClass(v.GetType())) FillNulls(v, aDepth + 1);
			}
		}

		private static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static void CopyFields(object aFrom, object aTo, Dictionary<Object, Object> aMap)
		{
			foreach (FieldInfo f in SerializedFields(aFrom.GetType()))
			{
				f.SetValue(aTo, Copy(f.GetValue(aFrom), aMap));
			}
		}

		private static object Copy(object v, Dictionary<Object, Object> aMap)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object c;
				return aMap.TryGetValue(o, out c) ? c : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			UnityEventBase e = v as UnityEventBase;
			if (e != null) return e.Copy();
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), aMap), i);
				return n;
			}
			if (v is IList && t.IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object i in (IList)v) n.Add(Copy(i, aMap));
				return n;
			}
			if (IsSerializableClass(t))
			{
				object n = New(t);
				CopyFields(v, n, aMap);
				return n;
			}
			return v;
		}
	}
}
