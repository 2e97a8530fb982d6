/*
 * Stand-in for Unity's serializer, as far as the scripts rely on it: which fields are serialized
 * (public or [SerializeField], of a serializable type), what a new component's empty serialized
 * fields get (empty string, empty array or list, a new [Serializable] object), and Instantiate's
 * copy of a hierarchy, whose references into the copied hierarchy (fields, arrays, lists and
 * UnityEvent listeners made from its components' methods) point at the copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>
	/// The serializer stops filling and copying nested custom objects past depth 7, leaving deeper
	/// ones null or shared with the original, where Unity allows 10 levels.
	/// </summary>
	internal static class Serializer
	{
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (fields.TryGetValue(type, out result)) return result;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)));
			return fields[type] = list.ToArray();
		}

		static bool IsSerializable(Type t)
		{
			Type element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
				: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			return element != null ? IsElement(element) : IsElement(t);
		}

		static bool IsElement(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsCustom(t);
		}

		static bool IsCustom(Type t)
		{
			return t.IsSerializable && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object Create(Type t)
		{
			return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		/// <summary>Gives the serialized fields left null the values the engine's serializer gives them.</summary>
		internal static void FillDefaults(object obj, int depth)
		{
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(obj);
				if (value == null)
				{
					if (t == typeof(string)) value = string.Empty;
					else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType || IsCustom(t) && depth < MaxDepth) value = Create(t);
					else continue;
					f.SetValue(obj, value);
				}
				if (IsCustom(t) && depth < MaxDepth)
				{
					FillDefaults(value, depth + 1);
					if (t.IsValueType) f.SetValue(obj, value);
				}
			}
		}

		internal static T Instantiate<T>(T original, Vector3? position, Quaternion rotation) where T : Object
		{
			// Only a GameObject or a Component can be copied here, and any other Object throws an
			// InvalidCastException, while Unity also instantiates assets such as a
			// ScriptableObject.
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root = CloneNode(source, null, map, pairs);
			foreach (var (from, to) in pairs)
				foreach (FieldInfo f in Fields(from.GetType()))
					f.SetValue(to, Copy(f.GetValue(from), map, 0));
			root.name = source.name + "(Clone)";
			root.transform.localPos = position ?? source.transform.position;
			root.transform.localRot = position.HasValue ? rotation : source.transform.rotation;
			World.Instantiated(root);
			return (T)map[original];
		}

		static GameObject CloneNode(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			Transform from = source.transform;
			var go = new GameObject(source.name, from is RectTransform) { tag = source.tag, active = source.active };
			Transform to = go.transform;
			map[source] = go;
			map[from] = to;
			to.localPos = from.localPos;
			to.localRot = from.localRot;
			to.localScl = from.localScl;
			if (to is RectTransform rect) rect.size = ((RectTransform)from).size;
			if (!(parent is null)) { to.parentT = parent; parent.children.Add(to); }
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				var copy = (Component)Create(c.GetType());
				World.Attach(go, copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform child in from.children.ToList())
				CloneNode(child.gameObject, to, map, pairs);
			return go;
		}

		static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			object mapped;
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out mapped) ? mapped : o;
				case string _: return value;
				case UnityEventBase e: return e.CopyWith(map);
				case Array a:
					Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map, depth), i);
					return array;
				case IList list:
					var newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) newList.Add(Copy(item, map, depth));
					return newList;
			}
			Type t = value.GetType();
			if (!IsCustom(t) || depth >= MaxDepth) return value;
			object copy = Create(t);
			foreach (FieldInfo f in Fields(t)) f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
			return copy;
		}
	}
}
