// Stand-in engine (not the real engine): the base of every engine object, with Destroy, Instantiate and the lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Engine objects count as equal to null once they are destroyed, through the bool conversion
	/// and the == operator; Destroy and Instantiate hand the work to Engine and Cloner.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public class Object
	{
		static int sNextId = 1;
		[NonSerialized] internal int mInstanceId = sNextId++;
		[NonSerialized] internal bool mDestroyed;
		[NonSerialized] internal bool mDestroyScheduled;
		[NonSerialized] internal bool mDontDestroyOnLoad;
		[NonSerialized] string mName = "";

		public virtual string name { get { return mName; } set { mName = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return mInstanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && !this); }
		public override int GetHashCode() { return mInstanceId; }

		static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }
		public static implicit operator bool(Object o) { return IsAlive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool aliveA = IsAlive(a), aliveB = IsAlive(b);
			if (!aliveA || !aliveB) return !aliveA && !aliveB;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			if (t > 0f) { Engine.ScheduleDestroy(obj, Time.time + t); return; }
			obj.mDestroyScheduled = true;
			Engine.ScheduleDestroy(obj, -1f);
		}
		public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) obj.DestroyNow(); }
		/// <summary>
		/// This stub ignores allowDestroyingAssets and destroys any live object, unlike Unity,
		/// which refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target)) return;
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.mDontDestroyOnLoad = true;
			else target.mDontDestroyOnLoad = true;
		}

		internal virtual void DestroyNow() { mDestroyed = true; }

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (comp != null) go = comp.gameObject;
			if (go == null)
			{
				Object copy = Cloner.CloneAsset(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject clone = Cloner.CloneHierarchy(go, position, rotation);
			if (comp == null) return clone;
			int index = go.mComponents.IndexOf(comp);
			return clone.mComponents[index];
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c) && !c.mDestroyed) found.Add(c);
			}
			// An array of the type asked for, as the scripts cast it.
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}
}
