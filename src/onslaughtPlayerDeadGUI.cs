/*
 * Fades a full-screen death image in, swaps the music for a randomly chosen death track, and calls
 * mPlayerDeadHandlerCallback once the fade ends. OnGUI only sets a flag, and Update then
 * deactivates this screen and calls the handler. Pausing is off while the screen is enabled;
 * OnDisable turns it back on and restores the saved music.
 */
using UnityEngine;

public class onslaughtPlayerDeadGUI : MonoBehaviour
{
    public      delegate            void        PlayerDeadHandlerFn();
    const       float               mEndTime = 2.0f;
	
	public		Texture				mPlayerDeadScreenTexture;
	private		float				mStartTime;

    private     bool                mActivateCallback;
    public      PlayerDeadHandlerFn mPlayerDeadHandlerCallback;

    private     string[]            mMusicBags = {"Onslaught_death_1",
                                               "Onslaught_death_2",
                                               "Onslaught_death_3"};

    private     AudioClip[]         mBackgroundMusic;
    private     AudioClip           mSavedBackgroundMusic;

	void Start()															// initialize variable
	{ 
		Initialize();
	}
	
	void Update()															// update
    {
        if(mActivateCallback)
        {
            Onslaught.Instance.DeactivatePlayerDeadGUI();
            mPlayerDeadHandlerCallback();
        }
    }

    void OnGUI()															// render screen grab
    {        
        // Alpha is elapsed seconds divided by 2, so it is 0.5 at 1 s and fully opaque at 2 s; the
        // flag below is set when this ratio reaches 2.0, after 4 s.
        float lDeltaTime = (Time.time - mStartTime) / mEndTime;

        Color newColor = new Color( GUI.color.r, GUI.color.g, GUI.color.b, lDeltaTime );
        GUI.color = newColor;
		GUI.DrawTexture( new Rect(0, 0, Screen.width, Screen.height), mPlayerDeadScreenTexture );

		if( lDeltaTime >= mEndTime)
		{
            mActivateCallback = true;
        }
    }
	
	void Initialize()														// initialize variables
	{
		mStartTime = Time.time;
		
		// Clips are loaded only on the first call, while the start time is reset on every call.
		if(mBackgroundMusic == null)
        {
            mBackgroundMusic = new AudioClip[mMusicBags.Length];

            for(int i = 0; i < mMusicBags.Length; i++)
            {
                mBackgroundMusic[i] = Resources.Load(mMusicBags[i]) as AudioClip;
            }
        }
	}

    void OnEnable()															// on enable
	{      
        Initialize();

        // Cleared on each enable so the flag left over from a previous death does not fire the
        // handler at once.
        mActivateCallback = false;
		
		chapterBase lActiveChapter = Onslaught.Instance.ActiveChapter;
		if (lActiveChapter != null)
		{
			lActiveChapter.PauseEnabled = false;
		}
		
		// Integer Random.Range excludes its maximum, giving 0 to 2 for three tracks.
		int index = Random.Range(0, (int)mMusicBags.Length);

		if(index >= mMusicBags.Length)
		{
			index = mMusicBags.Length - 1;
		}

        // Kept so that OnDisable can go back to the clip that was playing before the death.
        mSavedBackgroundMusic = Onslaught.Instance.MusicController.Clip;
		Onslaught.Instance.MusicController.Stop();
		Onslaught.Instance.MusicController.Play(mBackgroundMusic[index], 6.0f);
    }
	
	void OnDisable()														// on disable
	{       
		chapterBase lActiveChapter = Onslaught.Instance.ActiveChapter;
		if (lActiveChapter != null)
		{
			lActiveChapter.PauseEnabled = true;
		}
        Onslaught.Instance.MusicController.Play(mSavedBackgroundMusic, 0.0f);
    }
	
}
