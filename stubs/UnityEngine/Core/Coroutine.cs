// Stand-in engine (not the real engine): coroutines and what they can wait for.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour mOwner;
		internal readonly IEnumerator mRoutine;
		internal readonly string mMethodName;
		internal object mWait;
		internal float mWaitUntil;
		internal int mYieldFrame;
		internal bool mDone;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			mOwner = owner; mRoutine = routine; mMethodName = methodName;
		}

		internal bool Ready()
		{
			if (mWait is WaitForSeconds) return Time.time + 1e-5f >= mWaitUntil;
			var co = mWait as Coroutine;
			if (co != null) return co.mDone;
			var op = mWait as AsyncOperation;
			if (op != null) return op.isDone;
			var www = mWait as WWW;
			if (www != null) return www.isDone;
			return true;
		}

		internal void MoveNext()
		{
			if (mDone) return;
			bool more;
			try { more = mRoutine.MoveNext(); }
			catch (Exception e) { Engine.LogException(e); more = false; }
			if (!more || mOwner.mDestroyed) { Stop(); return; }
			mWait = mRoutine.Current;
			mYieldFrame = Time.frameCount;
			var seconds = mWait as WaitForSeconds;
			if (seconds != null) mWaitUntil = Time.time + seconds.mSeconds;
		}

		internal void Stop()
		{
			if (mDone) return;
			mDone = true;
			Engine.CoroutineEnded(this);
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int mDoneFrame;
		public bool isDone { get { return Time.frameCount >= mDoneFrame; } }
		/// <summary>
		/// progress jumps from 0 to 1 the frame after creation, and allowSceneActivation is only
		/// stored. In Unity, setting it to false holds progress at 0.9 and keeps isDone false.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; }
		internal AsyncOperation() { mDoneFrame = Time.frameCount + 1; allowSceneActivation = true; }
	}
}
