// Stand-in engine (not the real engine): the frame loop that runs the scripts, and its host-facing controls.
// A host (the start program or a test) creates objects, then calls Engine.Step() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		// The fixed time step of one frame, in seconds: runs repeat exactly.
		public const float FrameTime = 0.02f;
		public static bool QuitRequested { get; internal set; }
		// Exceptions thrown by scripts: logged and kept, as the engine carries on after them.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static float sFixedAccumulator;

		internal static void Register(GameObject go) { sObjects.Add(go); }
		internal static void Unregister(GameObject go) { sObjects.Remove(go); }
		internal static IEnumerable<GameObject> AllGameObjects() { return sObjects.Where(g => !g.mDestroyed).ToList(); }
		internal static void ScheduleDestroy(Object obj, float at) { sDestroys.Add(new KeyValuePair<Object, float>(obj, at)); }

		// Clears the world, time, input, render settings, the listener's volume and the quit flag: for a host that starts over (tests).
		public static void Reset()
		{
			foreach (GameObject go in sObjects.ToList()) if (go.mTransform.mParent == null) go.DestroyNow();
			sObjects.Clear(); sDestroys.Clear(); sCoroutines.Clear(); Exceptions.Clear();
			sFixedAccumulator = 0f; QuitRequested = false;
			Time.Reset(); Input.ResetAll(); Application.ResetLevels(); RenderSettings.Reset(); AudioListener.Reset();
		}

		// Creates an object the way a scene file would: inactive objects are created without waking their components.
		public static GameObject CreateInactive(string name) { return new GameObject(name, false); }

		public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Step(); }

		public static void Step()
		{
			// Every frame advances time by exactly FrameTime; Unity's frame time follows the real
			// clock, so Time.deltaTime varies there from frame to frame.
			Time.Advance(FrameTime);
			Input.BeginFrame();
			CallStarts();
			sFixedAccumulator += Time.deltaTime;
			while (sFixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				sFixedAccumulator -= Time.fixedDeltaTime;
				ForEachBehaviour("FixedUpdate");
				Guard(Physics.Simulate);
				ResumeCoroutines(c => c.mWait is WaitForFixedUpdate);
			}
			ForEachBehaviour("Update");
			ResumeCoroutines(c => !(c.mWait is WaitForFixedUpdate || c.mWait is WaitForEndOfFrame));
			foreach (Component c in LiveComponents()) if (c.mGameObject.activeInHierarchy) Guard(() => c.EngineUpdate(Time.deltaTime));
			ForEachBehaviour("LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame for each script here; Unity calls it at least twice a
			// frame (a layout and a repaint event), plus once for each input event.
			ForEachBehaviour("OnGUI", GUI.BeginOnGUI);
			GUI.EndFrame();
			ResumeCoroutines(c => c.mWait is WaitForEndOfFrame);
			ProcessDestroys();
			Input.EndFrame();
		}

		static IEnumerable<Component> LiveComponents()
		{
			return sObjects.ToList().Where(g => !g.mDestroyed).SelectMany(g => g.mComponents.ToList()).Where(c => !c.mDestroyed);
		}

		static void CallStarts()
		{
			foreach (MonoBehaviour mb in LiveComponents().OfType<MonoBehaviour>().ToList())
				if (!mb.mStarted && mb.mAwake && mb.enabled && mb.mGameObject.activeInHierarchy && !mb.mDestroyed)
				{
					mb.mStarted = true;
					Messages.Call(mb, "Start");
				}
		}

		static void ForEachBehaviour(string message, Action before = null)
		{
			foreach (MonoBehaviour mb in LiveComponents().OfType<MonoBehaviour>().ToList())
				if (mb.mStarted && mb.enabled && !mb.mDestroyed && mb.mGameObject.activeInHierarchy && Messages.Find(mb.GetType(), message) != null)
				{
					if (before != null) before();
					Messages.Call(mb, message);
				}
		}

		internal static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { LogException(e); }
		}
		internal static void LogException(Exception e)
		{
			while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// Lifecycle.
		internal static void AwakeComponent(Component c)
		{
			if (c.mAwake || c.mDestroyed) return;
			c.mAwake = true;
			var mb = c as MonoBehaviour;
			if (mb != null) Messages.Call(mb, "Awake");
			else if (c.mGameObject.activeInHierarchy) c.OnWake();
			var b = c as Behaviour;
			if (b != null && b.enabled && !c.mDestroyed && c.mGameObject.activeInHierarchy) EnableComponent(b);
		}
		internal static void EnableComponent(Behaviour b)
		{
			if (b.mEnabledCalled) return;
			b.mEnabledCalled = true;
			if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
		}
		internal static void DisableComponent(Component c)
		{
			var b = c as Behaviour;
			if (b == null || !b.mEnabledCalled) return;
			b.mEnabledCalled = false;
			if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
		}
		internal static void HierarchyActivationChanged(GameObject root, bool active)
		{
			foreach (Transform t in root.mTransform.SelfAndDescendants().ToList())
			{
				GameObject go = t.mGameObject;
				if (go.activeInHierarchy != active) continue;
				foreach (Component c in go.mComponents.ToList())
				{
					if (c.mDestroyed) continue;
					if (active)
					{
						if (!c.mAwake) AwakeComponent(c);
						else { var b = c as Behaviour; if (b != null && b.enabled) EnableComponent(b); c.OnWake(); }
					}
					else
					{
						DisableComponent(c);
						var mb = c as MonoBehaviour;
						if (mb != null) mb.StopAllCoroutines();
					}
				}
			}
		}

		// Coroutines.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine, methodName);
			owner.mCoroutines.Add(co);
			sCoroutines.Add(co);
			co.MoveNext();
			return co;
		}
		internal static void CoroutineEnded(Coroutine co) { sCoroutines.Remove(co); co.mOwner.mCoroutines.Remove(co); }

		static void ResumeCoroutines(Func<Coroutine, bool> phase)
		{
			foreach (Coroutine co in sCoroutines.ToList())
				if (!co.mDone && (co.mYieldFrame < Time.frameCount || co.mWait is WaitForEndOfFrame) && phase(co) && co.Ready()) co.MoveNext();
		}

		static void ProcessDestroys()
		{
			var due = sDestroys.Where(d => d.Value < 0f || d.Value <= Time.time + 1e-5f).ToList();
			foreach (var d in due)
			{
				sDestroys.Remove(d);
				if (!d.Key.mDestroyed) Guard(d.Key.DestroyNow);
			}
		}

		// Types named by string (AddComponent("Name"), GetComponent("Name")).
		internal static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t;
				try { t = asm.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x)); }
				catch (System.Reflection.ReflectionTypeLoadException) { continue; }
				if (t != null) return t;
			}
			return null;
		}
	}
}
