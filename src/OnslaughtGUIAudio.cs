using UnityEngine;

/// <summary>
/// The AudioManager on "GUIAudio" that plays the front end's and the HUD's sounds.
/// </summary>
public class OnslaughtGUIAudio : AudioManager
{
}
