using System.IO;
using UnityEngine;
using Xunit;

public class DragonflyQueueTests
{
	[Fact]
	public void DragonflyServesItsHighestPriorityRequestFirst()
	{
		TestGame.Start();
		GameObject chapter = new GameObject("Chapter");
		chapter.tag = "Chapter";
		chapter.AddComponent<chapterBase>().Player = new GameObject("Amira");
		GameObject df = new GameObject("DragonFly");
		df.transform.position = new Vector3(0, 1, 0);
		GameObject trail = new GameObject("ParticleTrail01");
		trail.transform.parent = df.transform;
		ParticleEmitter emitter = trail.AddComponent<ParticleEmitter>();
		dragonflyController dragonfly = df.AddComponent<dragonflyController>();
		Engine.Run(1);

		GameObject pickup = new GameObject("Pickup");
		pickup.transform.position = new Vector3(20, 1, 0);
		GameObject boss = new GameObject("Boss");
		boss.transform.position = new Vector3(-20, 1, 0);
		dragonfly.RequestPickup(pickup);
		dragonflyController.DFBehavior orbit = dragonfly.RequestOrbit(boss);
		Engine.Run(100);
		// The orbit (highest) is served before the pickup (normal) asked first: around the boss, with the special trail.
		Assert.True(Vector3.Distance(df.transform.position, boss.transform.position) < 3f);
		Assert.Equal(65f, emitter.maxEmission);

		dragonfly.CancelRequest(orbit);
		Engine.Run(50);
		// Then the pickup, over the default behaviour (lowest) that keeps to the player.
		Assert.True(Vector3.Distance(df.transform.position, pickup.transform.position) < 3f);
		Assert.Equal(13f, emitter.maxEmission);
	}
}
