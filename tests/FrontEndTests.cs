using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FrontEndTests
{
	static string[] Buttons() { return GUI.LastFrameControls.Where(c => c.Kind == "Button").Select(c => c.StyleName).ToArray(); }

	static void Start()
	{
		Engine.Reset();
		string data = Path.Combine(Path.GetTempPath(), "onslaught-test-" + System.Guid.NewGuid().ToString("N"));
		Application.SetDataFolder(data);
		FirstScene.Build();
		Engine.Run(100);
	}

	[Fact]
	public void StartReachesMainMenuWithItsMusic()
	{
		Start();
		Assert.Equal(new[] { "Campaign", "Options", "Credits" }, Buttons());
		Assert.Equal("Amira_MainTheme", GameObject.Find("Music").GetComponent<AudioSource>().clip.name);
	}

	[Fact]
	public void CampaignWithNoSaveOpensLoadingAndAsksForChapterOne()
	{
		Start();
		Input.PressButton("Select");
		Engine.Run(3);
		Assert.Contains("chapter1", Application.LevelsRequested);
		Assert.Contains(GUI.LastFrameControls, c => c.TextureName == "Loading_Text");
	}
}
