using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class StartSequencerTests
{
	private class Receiver : MonoBehaviour
	{
		public static readonly List<string> calls = new List<string>();
		private void ApiStart() { calls.Add(name + " started at frame " + Time.frameCount + (gameObject.activeSelf ? "" : " inactive")); }
	}

	[Fact]
	public void ObjectsAreSwitchedOffThenOnOneAFrameThenStartedThenOnLoadFires()
	{
		TestScene.Reset();
		Receiver.calls.Clear();
		GameObject tFirst = new GameObject("First", typeof(Receiver));
		GameObject tSecond = new GameObject("Second", typeof(Receiver));
		bool tLoaded = false;
		UnityEvent tOnLoad = new UnityEvent();
		tOnLoad.AddListener(() => tLoaded = true);

		GameObject tRoot = TestScene.Inactive("Sequencer");
		tRoot.AddComponent<StartSequencer>().Set("_objects", new[] { tFirst, tSecond }).Set("_onLoad", tOnLoad);
		tRoot.SetActive(true);

		Assert.False(tFirst.activeSelf);
		Assert.False(tSecond.activeSelf);
		EngineLoop.Step(1);
		Assert.True(tFirst.activeSelf);
		Assert.False(tSecond.activeSelf);
		EngineLoop.Step(1);
		Assert.True(tSecond.activeSelf);
		Assert.Empty(Receiver.calls);

		EngineLoop.Step(3);
		Assert.Equal(new[] { "First started at frame 4", "Second started at frame 5" }, Receiver.calls);
		Assert.False(tLoaded);
		EngineLoop.Step(1);
		Assert.True(tLoaded);
	}
}
