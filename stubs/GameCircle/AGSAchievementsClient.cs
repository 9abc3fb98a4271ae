// Stand-in (not the real plug-in): the store's GameCircle achievements client. No service is reached: the client keeps the
// achievements in memory, those a host seeds (SetAchievements) and those the game reports, and answers requests and progress
// updates from them at once. Like the real service, which knows the game's ids from its developer console, it takes any id:
// one it hasn't seen starts at 0 progress.
using System;
using System.Collections.Generic;
using System.Linq;

public class AGSAchievement
{
	public string id;
	public string title;
	public float progress;
}

public static class AGSAchievementsClient
{
	public static event Action<string, string> UpdateAchievementFailedEvent;
	public static event Action<string> UpdateAchievementSucceededEvent;
	public static event Action<string> RequestAchievementsFailedEvent;
	public static event Action<List<AGSAchievement>> RequestAchievementsSucceededEvent;

	// Host-facing: whether a player is signed in to the service; requests and updates fail while not.
	public static bool SignedIn = true;
	static readonly List<AGSAchievement> sAchievements = new List<AGSAchievement>();

	// Host-facing: replaces the achievements the service holds for the player.
	public static void SetAchievements(IEnumerable<AGSAchievement> achievements)
	{
		sAchievements.Clear();
		sAchievements.AddRange(achievements.Select(Copy));
	}

	public static void RequestAchievements()
	{
		if (!SignedIn) { if (RequestAchievementsFailedEvent != null) RequestAchievementsFailedEvent("Not signed in"); return; }
		if (RequestAchievementsSucceededEvent != null) RequestAchievementsSucceededEvent(sAchievements.Select(Copy).ToList());
	}

	// Progress is a percentage, kept at its highest value: a lower report leaves it as it is.
	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
		if (!SignedIn) { if (UpdateAchievementFailedEvent != null) UpdateAchievementFailedEvent(achievementId, "Not signed in"); return; }
		AGSAchievement a = sAchievements.Find(x => x.id == achievementId);
		if (a == null) sAchievements.Add(a = new AGSAchievement { id = achievementId, title = achievementId });
		a.progress = Math.Max(a.progress, Math.Min(Math.Max(progress, 0f), 100f));
		if (UpdateAchievementSucceededEvent != null) UpdateAchievementSucceededEvent(achievementId);
	}

	static AGSAchievement Copy(AGSAchievement a) { return new AGSAchievement { id = a.id, title = a.title, progress = a.progress }; }
}
