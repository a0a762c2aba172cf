/*
 * Checks that Co runs queued coroutines one after another, in the order they were added, and that
 * removing by key drops a coroutine that is still waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CoTests {
	static IEnumerator Step(List<string> log, string id, int frames) {
		for (int i = 0; i < frames; i++) { log.Add(id + i); yield return null; }
	}

	[Fact]
	public void QueueRunsOneAtATimeInOrderAndRemoveDropsOnlyPending() {
		Host.Reset();
		var log = new List<string>();
		Co co = new GameObject("co").AddComponent<Co>();
		co.Init();
		co.addCo("a", Step(log, "a", 2));
		co.addCo("b", Step(log, "b", 1));
		co.addCo("c", Step(log, "c", 1));
		co.removeCo("b");
		for (int i = 0; i < 10; i++) Host.Frame(0.02f);
		// Step logs its id plus the frame index, so the missing "b" entries show the removal
		// worked and "c0" after "a1" shows c waited for a to finish.
		Assert.Equal(new[] { "a0", "a1", "c0" }, log);
	}
}
