// Stand-in engine (not the real engine): Instantiate's copy of an object, its children and their components.
// Scripts' serialized fields (public or [SerializeField]) are copied; references to parts of the original point to the clone's parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly MethodInfo sMemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object CloneAsset(Object original)
		{
			var copy = (Object)sMemberwiseClone.Invoke(original, null);
			copy.mInstanceId = new Object().mInstanceId;
			return copy;
		}

		internal static GameObject CloneHierarchy(GameObject original, Vector3? position, Quaternion? rotation)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = CreateShells(original, null, map);
			Func<object, object> remap = null;
			remap = v => Remap(v, map, remap, 0);
			foreach (var pair in map.ToList())
			{
				if (pair.Key is GameObject) continue;
				CopyFields(pair.Key, pair.Value, remap);
				((Component)pair.Value).OnCloned(remap);
			}
			clone.name = original.name + "(Clone)";
			Transform src = original.transform;
			clone.transform.localPosition = position ?? src.position;
			clone.transform.localRotation = rotation ?? src.rotation;
			clone.transform.localScale = src.localScale;
			if (clone.activeInHierarchy) Engine.HierarchyActivationChanged(clone, true);
			return clone;
		}

		static GameObject CreateShells(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(original.name, false);
			go.tag = original.tag;
			go.layer = original.layer;
			map[original] = go;
			map[original.transform] = go.transform;
			if (parent != null) { go.mTransform.mParent = parent; parent.mChildren.Add(go.mTransform); }
			foreach (Component c in original.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.mGameObject = go;
				go.mComponents.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in original.transform.Children().ToList())
				CreateShells(child.gameObject, go.mTransform, map);
			go.mActiveSelf = original.mActiveSelf;
			return go;
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static void CopyFields(object from, object to, Func<object, object> remap)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engine && !IsSerialized(f)) continue;
					if (f.DeclaringType == typeof(Transform) && f.FieldType != typeof(Vector3) && f.FieldType != typeof(Quaternion)) continue;
					object value = f.GetValue(from);
					f.SetValue(to, engine ? RemapShallow(value, remap) : remap(value));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			// Any struct counts here, as do arrays and lists nested in one another. Unity's
			// serializer skips custom structs without [Serializable] and does not store nested
			// arrays or lists, so such fields reach the clone here but are not carried over there.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object RemapShallow(object value, Func<object, object> remap)
		{
			return value is Object ? remap(value) : value;
		}

		static object Remap(object value, Dictionary<Object, Object> map, Func<object, object> remap, int depth)
		{
			// A null field of a [Serializable] class stays null in the clone, and a copied value
			// keeps its own runtime type. Unity instead fills such a null with a new instance and
			// stores the value as the field's declared type.
			if (value == null) return null;
			var obj = value as Object;
			if (obj != null) { Object mapped; return map.TryGetValue(obj, out mapped) ? mapped : obj; }
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
			if (depth > 7) return null;
			var array = value as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map, remap, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(Remap(item, map, remap, depth + 1));
				return list;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !IsEngineType(t))
			{
				object copy = t.GetConstructor(Type.EmptyTypes) != null || t.GetConstructor(Fields, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(Fields))
						if (!f.IsNotSerialized && !f.IsInitOnly && IsSerialized(f)) f.SetValue(copy, Remap(f.GetValue(value), map, remap, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
