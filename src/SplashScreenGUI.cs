using UnityEngine;

/// <summary>
/// Draws the splash image full screen and fades the logo in over it.
/// </summary>
public class SplashScreenGUI : MonoBehaviour
{
    private const float kUnityLogoSpaceX = 31.0f;
    private const float kUnityLogoSpaceY = 22.0f;

    public Texture2D mSplashScreenTexture = null;
    public Texture2D mUnityLogoTexture = null;

    private float mAlphaOpacity;

    void Start()
    {
        mAlphaOpacity = 0.0f;
    }

	void OnGUI()
	{
        // Draws in a fixed 1366x768 space scaled by Onslaught.mGUIMatrix, which is why the sizes
        // below are fixed.
        GUI.matrix = Onslaught.mGUIMatrix;

        GL.Clear(false, true, Color.black);
        GUI.DrawTexture(new Rect(0.0f, 0.0f, 1366.0f, 768.0f), mSplashScreenTexture);

        // In the repaint pass alpha rises by half the frame time, reaching full opacity after 2 seconds.
        if (Event.current.type == EventType.Repaint)
            mAlphaOpacity += Time.deltaTime * 0.5f;

        Color oldColor = GUI.color;
        oldColor.a = mAlphaOpacity;
        GUI.color = oldColor;
        // Logo sits 31 units from the left and 22 units above the bottom edge of the 768 unit high
        // layout.
        GUI.DrawTexture(new Rect(kUnityLogoSpaceX, 768.0f - mUnityLogoTexture.height - kUnityLogoSpaceY, mUnityLogoTexture.width, mUnityLogoTexture.height), mUnityLogoTexture);
	}

    void OnDestroy()
    {
        // Unloads the texture assets from memory; they are reloaded from disk when next used.
        Resources.UnloadAsset(mSplashScreenTexture);
        Resources.UnloadAsset(mUnityLogoTexture);
    }
}
