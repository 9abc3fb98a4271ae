using UnityEngine;
using System.Collections;

public class setResolution : MonoBehaviour
{
    Texture2D	mBlackTexture;                                          // black tex for splash

    /// <summary>
    /// Remove the splash screen component
    /// </summary>
    void RemoveSplashScreen()
    {
       // destroy the splashscreen component
          
       SplashScreenGUI splashGUI = Onslaught.Instance.GetComponent<SplashScreenGUI>();
       if(splashGUI != null)
       {
          Destroy(splashGUI);       
       }
    }

    /// <summary>
    /// Set video settings.
    /// </summary>
    public void SetGameQualitySettings()
    {
      Application.targetFrameRate = 30;
      // -1 is SleepTimeout.NeverSleep: the screen never dims during play.
      Screen.sleepTimeout = -1;
      // Onslaught.UpdateDimensions must have run first, or the render size is zero.
      Screen.SetResolution((int)Onslaught.mRenderWidth, (int)Onslaught.mRenderHeight, true);
    }

    /// <summary>
    /// Creates the black texture.
    /// </summary>
    void Awake()
    {
        // A 1x1 texture stretched full screen by OnGUI hides the screen while the resolution
        // changes.
        mBlackTexture = new Texture2D(1, 1);

        Color lBlack = new Color(0, 0, 0, 1);
        mBlackTexture.SetPixel(0, 0, lBlack);
        mBlackTexture.Apply(false);
    }

   /// <summary>
   /// Post initialization work
   /// </summary>
   void Start()
   {
      StartCoroutine(SetResolutionDelayed(1.0f));
   }

    void OnGUI()
    {
        Color c = GUI.color;
        // Opaque, so nothing shows through.
        c.a = 1.0f;
        GUI.color = c;

        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mBlackTexture);
    }

	IEnumerator SetResolutionDelayed(float seconds)
	{
		RemoveSplashScreen();
		SetGameQualitySettings();
		
		
		// Waits half the given time: 0.5 s for the 1.0 passed from Start.
		yield return new WaitForSeconds(seconds * 0.5f);

		Onslaught.Instance.EntryPoint();
        // don't need the black screen anymore
        enabled = false;
	}

    void OnDisable()
    {
        // Disabling destroys the component, so this runs only once.
        Destroy(this);
    }
}
