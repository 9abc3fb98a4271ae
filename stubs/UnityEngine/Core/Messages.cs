// Stand-in engine (not the real engine): calls script methods by name, as messages and lifecycle events do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> sCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (sCache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethods(Flags).Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				if (m != null) break;
			}
			sCache[key] = m;
			return m;
		}

		// Calls the method; a method returning IEnumerator is started as a coroutine unless the caller wants the routine.
		internal static object Invoke(MonoBehaviour mb, string name, object arg, bool wantRoutine)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
			object result = m.Invoke(mb, args);
			if (!wantRoutine && result is IEnumerator) return Engine.StartCoroutine(mb, (IEnumerator)result, null);
			return result;
		}

		static object Convert(object arg, Type type)
		{
			if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(arg)) return arg;
			if (type.IsPrimitive && arg is IConvertible) return System.Convert.ChangeType(arg, type);
			return arg;
		}

		// A lifecycle event on one component; exceptions are logged and the engine goes on.
		internal static void Call(Component c, string name)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			try { Invoke(mb, name, null, false); }
			catch (Exception e) { Engine.LogException(e); }
		}

		// An event on a data asset (a ScriptableObject's OnEnable).
		internal static void CallAsset(ScriptableObject so, string name)
		{
			MethodInfo m = so.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null) return;
			try { m.Invoke(so, null); }
			catch (Exception e) { Engine.LogException(e); }
		}

		// A message to every script on an active object; true when one had the method.
		internal static bool Send(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (MonoBehaviour mb in go.mComponents.OfType<MonoBehaviour>().ToList())
			{
				if (mb.mDestroyed || Find(mb.GetType(), name) == null) continue;
				received = true;
				try { Invoke(mb, name, arg, false); }
				catch (Exception e) { Engine.LogException(e); }
			}
			return received;
		}
	}
}
