/*
 * Covers the screen with an image that fades out over one second, then asks the game to deactivate
 * this screen; pausing stays off while it is enabled.
 */
using UnityEngine;

public class onslaughtPlayerRestartGUI : MonoBehaviour
{
    const float mEndTime = 1.0f;
	
	public Texture	mPlayerAliveScreenTexture;
	private float	mStartTime;
  
    void Start()															// initialize variable
	{ 
		Initialize();
	}
	
    void OnGUI()															// render screen grab
    {        
        float lDeltaTime = (Time.time - mStartTime) / mEndTime;
		
		// Alpha falls linearly from 1 to 0 over mEndTime: at 0.25 s it is 0.75, and the clamp
		// holds it at 0 after 1 s.
		float lDeltaAlpha = Mathf.Clamp( 1.0f - lDeltaTime, 0.0f, 1.0f );

        Color newColor = new Color( GUI.color.r, GUI.color.g, GUI.color.b, lDeltaAlpha );
        GUI.color = newColor;
		GUI.DrawTexture( new Rect(0, 0, Screen.width, Screen.height), mPlayerAliveScreenTexture );

		// The ratio reaches 1.0 after one second, once the image is fully transparent.
		if(lDeltaTime >= mEndTime)
		{
			Onslaught.Instance.DeactivatePlayerRestartGUI();
		}
    }
	
	void Initialize()														// initialize variables
	{
		mStartTime = Time.time;
	}

    void OnEnable()															// on enable
	{
		// Resetting the start time on each enable makes every restart fade from full opacity.
		Initialize();
		
		chapterBase lActiveChapter = Onslaught.Instance.ActiveChapter;
		if (lActiveChapter != null)
		{
			lActiveChapter.PauseEnabled = false;
		}
		
    }
	
	void OnDisable()														// on disable
	{
		chapterBase lActiveChapter = Onslaught.Instance.ActiveChapter;
		if (lActiveChapter != null)
		{
			lActiveChapter.PauseEnabled = true;
		}
    }
	
}
