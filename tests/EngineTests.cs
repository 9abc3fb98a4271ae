/*
 * Checks that the engine calls a component's Start once, calls Update on every frame, and resumes
 * a coroutine after its WaitForSeconds has passed in simulated time.
 */
using System.Collections;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
	class Counter : MonoBehaviour
	{
		public int updates, starts;
		public bool done;
		void Start() { starts++; StartCoroutine(Wait()); }
		void Update() { updates++; }
		IEnumerator Wait() { yield return new WaitForSeconds(0.1f); done = true; }
	}

	[Fact]
	public void ScriptsStartUpdateAndWait()
	{
		Engine.Reset();
		var c = new GameObject("c").AddComponent<Counter>();
		Engine.Run(4);
		Assert.Equal(1, c.starts);
		Assert.Equal(4, c.updates);
		// The 0.1-second wait is still pending after four frames; two more end it.
		Assert.False(c.done);
		Engine.Run(2);
		Assert.True(c.done);
	}
}
