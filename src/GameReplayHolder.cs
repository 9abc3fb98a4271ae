using UnityEngine;

/// <summary>
/// The asset that holds a replay, such as the "AttractMode" run the HUD plays in attract mode.
/// </summary>
public class GameReplayHolder : ScriptableObject
{
	public GameReplay Replay;
}
