/*
 * Checks four game systems, each starting from a fresh Engine.Reset. They cover music volume as
 * the options volume times a pop-up multiplier, which of two overlapping health zones buffs the
 * player, a replay saved to a file and played back, and a navigator walking a seeker's path to its
 * goal. Each test builds only the objects its system reads and runs the engine a few frames before
 * asserting.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MusicAndZoneTests
{
	[Fact]
	public void MusicVolumeFollowsOptionsVolumeTimesPopUpMultiplier()
	{
		Engine.Reset();
		GameObject music = new GameObject("Music");
		music.AddComponent<AudioSource>();
		MusicController controller = music.AddComponent<MusicController>();
		controller.SetVolume(80 / 100.0f);
		controller.SetVolumeMultiplier(0.4f);
		// An options volume of 0.8 times the 0.4 multiplier gives 0.32, and setting the multiplier
		// back to 1 restores 0.8.
		Assert.Equal(0.32f, music.GetComponent<AudioSource>().volume, 4);
		controller.SetVolumeMultiplier(1.0f);
		Assert.Equal(0.8f, music.GetComponent<AudioSource>().volume, 4);
	}

	class BuffReceiver : MonoBehaviour
	{
		public List<BuffParams.Health> received = new List<BuffParams.Health>();
		void HealthBuffMessage(BuffParams.Health p) { received.Add(p); }
	}

	/// <summary>
	/// Builds a trigger sphere of radius 2 under the manager's object, with its priority and a
	/// health change on a one-second interval.
	/// </summary>
	static HealthModifier Zone(Transform parent, Vector3 at, int priority, int amount)
	{
		GameObject zone = new GameObject("zone" + priority);
		zone.transform.parent = parent;
		zone.transform.position = at;
		SphereCollider sphere = zone.AddComponent<SphereCollider>();
		sphere.radius = 2f;
		sphere.isTrigger = true;
		HealthModifier modifier = zone.AddComponent<HealthModifier>();
		modifier.mPriority = priority;
		modifier.HealthParams = new BuffParams.Health { mAmount = amount, mIntervalInSec = 1f };
		return modifier;
	}

	[Fact]
	public void PlayerInTwoHealthZonesGetsTheWinnersBuffThenNone()
	{
		Engine.Reset();
		GameObject zones = new GameObject("zones");
		zones.AddComponent<HealthModifierManager>();
		HealthModifier low = Zone(zones.transform, new Vector3(0, 0, 0), 1, -5);
		HealthModifier high = Zone(zones.transform, new Vector3(1, 0, 0), 2, 10);
		GameObject player = new GameObject("player");
		player.tag = "Player";
		player.AddComponent<CapsuleCollider>();
		// Unity raises trigger events only when one of the colliders has a rigidbody; making it
		// kinematic keeps physics from moving her.
		player.AddComponent<Rigidbody>().isKinematic = true;
		BuffReceiver receiver = player.AddComponent<BuffReceiver>();
		// She starts far outside both spheres, so moving in counts as entering.
		player.transform.position = new Vector3(-10, 0, 0);
		Engine.Run(2);
		// At x 0.5 she is 0.5 from each centre and inside both spheres, so the priority-2 zone
		// wins.
		player.transform.position = new Vector3(0.5f, 0, 0);
		Engine.Run(2);
		Assert.Same(high.HealthParams, receiver.received[receiver.received.Count - 1]);
		// At x -1.8 she is 1.8 from the low zone's centre but 2.8 from the high one's, which is
		// outside its radius of 2.
		player.transform.position = new Vector3(-1.8f, 0, 0);
		Engine.Run(2);
		Assert.Same(low.HealthParams, receiver.received[receiver.received.Count - 1]);
		player.transform.position = new Vector3(-20, 0, 0);
		Engine.Run(2);
		// Once she is outside both zones, the last message carries null.
		Assert.Null(receiver.received[receiver.received.Count - 1]);
	}
}

public class ReplayTests
{
	[Fact]
	public void RecordedReplayPlaysBackTheSameInputs()
	{
		Engine.Reset();
		GameReplayRecorder recorder = new GameReplayRecorder();
		recorder.Start();
		var recorded = new List<GameReplayInput>();
		for (int frame = 0; frame < 30; frame++)
		{
			GameReplayInput input = new GameReplayInput();
			input.MoveGuiTouch = new Vector3(frame, 2 * frame, 0);
			input.AttackHold = frame % 3 == 0;
			input.SpecialHold[4] = frame % 5 == 0;
			recorder.AddInput(input);
			recorder.RecordCharacterStates();
			recorded.Add(input);
			Engine.Run(2);
		}
		recorder.Stop();
		// A unique file name keeps runs from reading each other's replay; the file is read back
		// from the application-data folder and deleted.
		string name = "test-" + System.Guid.NewGuid().ToString("N") + ".replay";
		recorder.SaveReplayToFile(name);
		string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/" + name;
		GameReplay replay = GameReplay.ReadFromFile(path);
		File.Delete(path);

		// Playback starts from a fresh engine, so the inputs come only from the replay read from
		// the file.
		Engine.Reset();
		GameReplayPlayer player = new GameReplayPlayer();
		player.SetReplay(replay);
		player.Start();
		for (int frame = 0; frame < 30; frame++)
		{
			GameReplayInput input = player.GetInput();
			Assert.Equal(recorded[frame].MoveGuiTouch, input.MoveGuiTouch);
			Assert.Equal(recorded[frame].AttackHold, input.AttackHold);
			Assert.Equal(recorded[frame].SpecialHold[4], input.SpecialHold[4]);
			Engine.Run(2);
		}
	}
}

public class PathTests
{
	class Walker : MonoBehaviour
	{
		public PathNavigator navigator;
		public Vector3 goal = new Vector3(10, 0, 5);
		void Start()
		{
			navigator = new PathNavigator(this, 0.5f);
			navigator.CurrentPosition = transform.position;
			navigator.GoalPosition = goal;
			navigator.StartPath();
		}
		void Update()
		{
			navigator.CurrentPosition = transform.position;
			navigator.GoalPosition = goal;
			transform.position += navigator.Update() * 5f * Time.deltaTime;
		}
	}

	[Fact]
	public void NavigatorReachesItsGoalAlongTheSeekersPath()
	{
		Engine.Reset();
		new GameObject("A*").AddComponent<AstarPath>();
		GameObject enemy = new GameObject("enemy");
		enemy.AddComponent<Seeker>();
		Walker walker = enemy.AddComponent<Walker>();
		// The first frame runs Walker.Start, which creates the navigator that the loop reads.
		Engine.Run(1);
		// The loop runs up to 400 more frames and stops once the walker arrives.
		for (int i = 0; i < 400 && !walker.navigator.ArrivedAtGoal; i++) Engine.Run(1);
		Assert.True(walker.navigator.ArrivedAtGoal);
		Assert.True(Vector3.Distance(enemy.transform.position, walker.goal) <= 0.6f);
	}
}
