using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class ModesTests
{
	class MessageLog : MonoBehaviour
	{
		public List<string> received = new List<string>();
		void AttackMessage(inputParams.Attack p) { received.Add(p.mType.ToString()); }
		void MoveDirectionMessage(inputParams.Move p) { received.Add("Move " + p.mInput); }
	}

	// Amira as amiraController reads her: her components, and the model child with a clip for each of her animations.
	static void Amira(GameObject amira)
	{
		amira.tag = "Player";
		amira.AddComponent<CharacterController>();
		amira.AddComponent<EffectManager>();
		GameObject model = new GameObject("Amira_Costume2");
		model.transform.parent = amira.transform;
		Animation animation = model.AddComponent<Animation>();
		foreach (var f in typeof(amiraController.AnimationIds).GetFields().Where(f => f.FieldType == typeof(string)))
			animation.AddClip(new AnimationClip((string)f.GetValue(null), 0.7f), (string)f.GetValue(null));
		model.AddComponent<AnimationController>();
		model.AddComponent<AmiraEventHandler>();
		GameObject trails = new GameObject("Trails");
		trails.transform.parent = model.transform;
		trails.AddComponent<WeaponTrailManager>().trailPrefabs = new List<GameObject>();
		amira.AddComponent<amiraController>();
	}

	// Attract mode: the HUD loads the "AttractMode" replay and plays its inputs through its own controls, with no one
	// touching the device: the recorded stick forward, then three swings, a turn and a strong attack.
	[Fact]
	public void AttractModePlaysTheAttractModeReplayThroughTheHud()
	{
		Start().AttractMode = true;
		GameObject.Find("Main Camera").AddComponent<CameraFollow>();
		ChapterScene("chapter1", 1);
		chapterBase chapter = GameObject.FindWithTag("Chapter").GetComponent<chapterBase>();
		GameObject.FindWithTag("HUD").GetComponent<chapterBaseGUI>().mParent = chapter;
		Amira(chapter.Player);
		MessageLog log = chapter.Player.AddComponent<MessageLog>();
		chapter.ActivateChapterGUI();
		Engine.Run(110);
		Assert.Equal("Move " + Vector3.forward, log.received[0]);
		Assert.Equal(new[] { "kWeakAttack", "kWeakAttack", "kWeakAttack", "kStrongAttack" }, log.received.Where(m => !m.StartsWith("Move")));
		Assert.Equal("Move " + Vector3.right, log.received[log.received.Count - 2]);
	}
}
