/*
 * Draws the chapter loading screen: a loading caption, a progress bar whose fill comes from
 * LoadingProgress (set from outside, as chapterBaseLoader does each frame), and a stack of
 * progress frames that build up one at a time with the newest one fading in. OnEnable loads every
 * texture through the resource manager and OnDisable unloads them and resets progress, so each
 * enable starts fresh. Start lays out the rectangles from the sizes of those textures, so it
 * relies on OnEnable having loaded them first. Update only advances the frame index and fade
 * opacity, and OnGUI reads them to draw.
 */
using UnityEngine;

//-------------------------------------------
//-------------------------------------------
public class chapterLoadGUI : OnslaughtBaseGUI 
{
	/// <summary>
	/// Indexes both mWaitTimes and ProgressTextures; Update keeps it between 1 and 3, so frame 0 is
	/// never the animated one and is drawn as the static base layer.
	/// </summary>
	private	int						mLoadIndex 					= 1;
	private	float[]					mWaitTimes					= new float[] {1.0f, 1.0f, 1.0f, 2.0f};
	private	float					mLoadingProgress			= 0.1f;

	private	Texture					LoadingTextTexture;
	private	Texture[]				ProgressTextures;
	private	Texture[]				ProgressBarTextures;
	private	Rect					mProgressBarTotalRect;
	private	Rect					mProgressBarFillRect;
	
	private	float					mTime						= 0.0f;
	private	float					mAnimOpacity				= 0.0f;
	
	private	Rect					mLoadingGroupRect;
	private	Rect					mLoadingTextRect;
	private	Rect					mLoadingProgressRect;

	private	GUIStyle				mTipStyle					= null;
	private	Rect					mTipRect 					= new Rect(183.0f, 600.0f, 1000.0f, 150.0f);

	private	string					mTipString;


	/// <summary>
	/// Fraction of the bar to fill; OnGUI uses it both as the fill width multiplier and as the
	/// horizontal texture coordinate extent.
	/// </summary>
	public float LoadingProgress
	{
		get	{ return mLoadingProgress; }

		set	
		{ 
			// Values above 1 are only logged, not clamped, and are still stored on the next line.
			if (value > 1.0f)
				Debug.Log("Current value set to " + value + ". Progress range must be between 0.0 ... 1.0!");

			mLoadingProgress = value; 
		}
	}
	//-------------------------------------------
	protected override void OnEnable()
	{
		mClearBackground = true;
		mShowBackground = false;
		mShowBackButton = false;
		mWaitForGamepad = false;

		base.OnEnable();

		//No music here
		Onslaught.Instance.MusicController.Stop();

		// The four progress frames and the two bar states (index 0 empty, index 1 full) are looked
		// up by position, so their order here matters to OnGUI.
		LoadingTextTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("Loading_Text");
		ProgressTextures = new Texture2D[4];
		ProgressTextures[0] = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("Loading_01");
		ProgressTextures[1] = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("Loading_02");
		ProgressTextures[2] = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("Loading_03");
		ProgressTextures[3] = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("Loading_04");

		ProgressBarTextures = new Texture2D[2];
		ProgressBarTextures[0] = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("Loading_Bar_Empty");
		ProgressBarTextures[1] = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("Loading_Bar_Full");
	}

	//-------------------------------------------
	protected override void OnDisable()
	{
		base.OnDisable();

		// Every texture loaded in OnEnable is released here, and the arrays are nulled so the next
		// OnEnable rebuilds them.
		Resources.UnloadAsset(LoadingTextTexture);
		LoadingTextTexture = null;
		for (int t = 0; t < ProgressTextures.Length; ++t)
		{
			Resources.UnloadAsset(ProgressTextures[t]);
		}
		ProgressTextures = null;
		for (int t = 0; t < ProgressBarTextures.Length; ++t)
		{
			Resources.UnloadAsset(ProgressBarTextures[t]);
		}
		ProgressBarTextures = null;

		//reset this for next loadscreen.
		// default to 10 percent so we don't appear frozen on start.
		mLoadingProgress = 0.1f;
	}

	//-------------------------------------------
	protected override void Start()
	{
		// The base does a lot of stuff buy only on the pc - so needs to be here
		base.Start();

		mTipStyle = mFrontEndSkin.GetStyle("Tips");

		//Calculate position and size of the elements of the loading group
		mLoadingGroupRect = new Rect((1366.0f - (LoadingTextTexture.width + ProgressTextures[0].width)) / 2.0f,
		                             (768.0f - ProgressTextures[0].height) / 2.0f,
		                             LoadingTextTexture.width + ProgressTextures[0].width,
		                             ProgressTextures[0].height);

		// Coordinates from here on are relative to mLoadingGroupRect, because OnGUI draws them
		// inside GUI.BeginGroup; the caption is centred vertically against the taller progress
		// frame.
		mLoadingTextRect = new Rect(0.0f, 
		                            (ProgressTextures[0].height - LoadingTextTexture.height) / 2.0f,
		                            LoadingTextTexture.width,
		                            LoadingTextTexture.height);

		// Progress frames sit directly to the right of the caption, so the group width is the sum
		// of both widths.
		mLoadingProgressRect = new Rect(LoadingTextTexture.width,
		                                0.0f,
		                                ProgressTextures[0].width,
		                                ProgressTextures[0].height);

		// The bar starts 60 units in from the group's left edge and 20 units below the caption's
		// bottom edge.
		mProgressBarTotalRect = new Rect(60f,
		                                 mLoadingTextRect.yMax + 20.0f,
		                                 ProgressBarTextures[0].width,
		                                 ProgressBarTextures[0].height);

	}

	//-------------------------------------------
	protected override void Update()
	{
		mTime += Time.deltaTime;
		// With mWaitTimes {1,1,1,2}, index 1 lasts one second, index 2 one second, index 3 two
		// seconds, then the cycle wraps back to 1; mWaitTimes[0] is never read.
		if (mTime > mWaitTimes[mLoadIndex])
		{
			mTime = 0.0f;

			mLoadIndex ++;
			if (mLoadIndex > 3)
				mLoadIndex = 1;
		}

		// Mathf.Lerp clamps its factor, so the newest frame fades in over the first second of its
		// slot and stays fully opaque for the rest of index 3's two seconds.
		mAnimOpacity = Mathf.Lerp(0.0f, 1.0f, mTime / 1.0f);
	}

	//-------------------------------------------
	protected override void OnGUI()
	{
		base.OnGUI();

		if (!LoadingTextTexture)
		{
			Debug.LogError("chapterLoadGUI, loading text texture not assigned - assign a texture in the inspector.");
			return;
		}
		if (ProgressTextures.Length < 2)
		{
			Debug.LogError("chapterLoadGUI, loading progress textures not assigned - assign at leat two textures in the inspector.");
			return;
		}

		//Draw loading group
		GUI.BeginGroup(mLoadingGroupRect);

		//Draw loading text
		GUI.DrawTexture(mLoadingTextRect, LoadingTextTexture);

		//Draw loading progress bar
		GUI.DrawTexture(mProgressBarTotalRect, ProgressBarTextures[0]);
		// The fill rectangle is the full bar shrunk in width, and the texture coordinates crop the
		// full texture to the same fraction so it is not squashed; for example progress 0.4 on a
		// 500 wide bar draws 200 units showing the left 40% of the full texture.
		mProgressBarFillRect = mProgressBarTotalRect;
		mProgressBarFillRect.width = mProgressBarTotalRect.width * mLoadingProgress;
		GUI.DrawTextureWithTexCoords(mProgressBarFillRect, ProgressBarTextures[1], new Rect(0.0f, 0.0f, mLoadingProgress, 1.0f));

		//Draw animating progress textures
		GUI.DrawTexture(mLoadingProgressRect, ProgressTextures[0]);
		// Frames before the current index are drawn fully opaque on top of the base; with
		// mLoadIndex 3, frames 1 and 2 are solid and frame 3 fades.
		for (int t = 1; t < mLoadIndex; ++t)
				GUI.DrawTexture(mLoadingProgressRect, ProgressTextures[t]);
			
		// Only the current frame gets the animated alpha; restoring alpha to 1 afterwards keeps
		// the tip text and later GUI drawing unfaded.
		Color color = GUI.color;
		color.a = mAnimOpacity;
		GUI.color = color;
		GUI.DrawTexture(mLoadingProgressRect, ProgressTextures[mLoadIndex]);
		color.a = 1.0f;
		GUI.color = color;
		
		GUI.EndGroup();


		//Tips 
		if(mTipString != null)
		{
			//Draw the tips text
			GUI.Label(mTipRect,mTipString,mTipStyle);
		}

	}
}
