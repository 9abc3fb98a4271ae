/*
 * Measures frame rate while a benchmark cinema plays and then shows the result. The state moves
 * from initialization to logging when StartBenchmarking finds and plays the "BenchmarkCinema"
 * object. It moves to reporting when Update sees the cinema finish and calls StopBenchmarking.
 * While logging, each frame past the configured start time counts toward a short rolling FPS
 * window and toward the whole-sequence total. On stop, the sequence average is written to the
 * config log and drawn with a fade-in; instead, the game quits under auto-run, or the run restarts
 * when looping is set. Drawing waits until Start has loaded the skin and built a GUI scale matrix.
 */
using UnityEngine;
using System.Collections;

public class benchmark : MonoBehaviour
{
	/// <summary>
	/// Layout is done in a 1366 by 768 space, and mGUIMatrix scales it to the actual screen.
	/// </summary>
	private const float mkNativeResWidth = 1366.0f;
	private const float mkNativeResHeight = 768.0f;
	private const float mkFPSLabelWidth = 350.0f;
	private const float mkFPSLabelHeight = 60.0f;
	private const float mkAverageFPSLabelWidth = 350.0f;
	private const float mkAverageFPSLabelHeight = 60.0f;
	private const float mkJogLabelWidth = 500.0f;
	private const float mkJogLabelHeight = 60.0f;
	private const float kReportFadeInDuration = 2.0f;
	
	private enum eBenchmarkState
	{
		kInitialization,
		kLogging,
		kReporting
	}
	
	public chapterBase mParent;
	
	protected GUISkin mSkin;
	protected GUISkin mLargeFontSkin;
	protected bool mResourcesLoaded;
	
	private Rect mFPSLabelRect;
	private Rect mAverageFPSLabelRect;
	private Rect mJogLabelRect;
	private float mReportingTimeStart;
	private Matrix4x4 mGUIMatrix;
	private Matrix4x4 mGUIMatrixInverse;
	
	private bool mVisible;
	
	private int mNumFrames;
	private float mStartTime;
	private float mCurrentFPS;
	
	private float mSequenceStartTime;
	private int mSequenceNumFrames;
	private float mSequenceFPS;
	private float mSequenceDuration;
	
	private bool mOneFrameBenchmark;
	
	private eBenchmarkState mState;
	
	private GameObject mBenchmarkCinema;
	private CinemaController mBenchmarkCinemaController;
	
	public bool Started
	{
		get { return (mState != eBenchmarkState.kInitialization); }
	}
	
	public bool Visible
	{
		get { return mVisible; }
		set { mVisible = value; }
	}
	
	public bool OneFrameBenchmark
	{
		get { return mOneFrameBenchmark; }
		set { mOneFrameBenchmark = value; }
	}
	
	public int NumSequenceFrames
	{
		get { return mSequenceNumFrames; }
	}
	
	IEnumerator Start()
	{

		string benchmarkAssetBundlePath = onslaughtMain.AssetBundleBaseURL + "benchmark.assetbundle";
       	yield return StartCoroutine( mParent.ResourceManager.LoadResource( "OnslaughtBenchmarkSkin", benchmarkAssetBundlePath, typeof( GUISkin ) ) );
       	mSkin = mParent.ResourceManager.GetResource<GUISkin>( "OnslaughtBenchmarkSkin" );
		
		// With these sizes the FPS label sits at x 508 (683 - 175) and the jog label at x 433. The
		// average label is vertically centred at y 354 ((768 - 60) / 2).
		mFPSLabelRect = new Rect(mkNativeResWidth * 0.5f - mkFPSLabelWidth * 0.5f, 0.0f, mkFPSLabelWidth, mkFPSLabelHeight);
		mAverageFPSLabelRect = new Rect(mkNativeResWidth * 0.5f - mkAverageFPSLabelWidth * 0.5f, (mkNativeResHeight - mkFPSLabelHeight) * 0.5f, mkAverageFPSLabelWidth, mkFPSLabelHeight);
		mJogLabelRect = new Rect(mkNativeResWidth * 0.5f - mkJogLabelWidth * 0.5f, 0.0f, mkJogLabelWidth, mkJogLabelHeight);
		
		// Scale example: on a 683 by 384 screen both factors are 0.5, so the 1366-wide layout
		// exactly fills the screen.
		mGUIMatrix = Matrix4x4.TRS(new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity, new Vector3(Screen.width / mkNativeResWidth, Screen.height / mkNativeResHeight, 1.0f));
		
		// OnGUI draws nothing until this flag is set, so no label appears before the skin load has
		// been awaited.
		mResourcesLoaded = true;
	}
	
	// tell the benchmark to start benchmarking, this involves setting up all start conditions and the cinema that will be played
	public bool StartBenchmarking()
	{
		mBenchmarkCinemaController = null;
		mBenchmarkCinema = GameObject.Find("BenchmarkCinema");
		if (mBenchmarkCinema == null)
		{
			Debug.LogError("Attempting to Start Benchmarking without BenchmarkCinema GameObject in scene");
			return false;
		}
		
		mBenchmarkCinemaController = mBenchmarkCinema.GetComponent<CinemaController>();
		if (mBenchmarkCinemaController == null)
		{
			Debug.LogError("Unable to find CinemaController component in BenchmarkCinema");
			return false;
		}
		
		mBenchmarkCinemaController.PlayCinema();
		enabled = true;
		
		StartLogging();
		
		Time.timeScale = 1.0f;
		
		// Set after StartLogging, which clears the one-frame flag; a value set before that call
		// would be lost.
		if (Onslaught.Instance.ConfigSettings.bOneFrameBenchmark)
		{
			OneFrameBenchmark = true;
		}
		return true;
	}

	// tell the benchmarker to stop benchmarking, this ends the current run
    public void StopBenchmarking()
    {
        // Acts only while logging, so repeated calls after the cinema ends do nothing until a new
        // run starts.
        if (mState == eBenchmarkState.kReporting ||
            mState == eBenchmarkState.kInitialization)
        {
            return;
        }
		
		// A time scale of 0 freezes the game for the report; Update restores 1 when the player
		// clicks to leave.
		Time.timeScale = 0.0f;
		StopLogging();
		
		if (Onslaught.Instance.ConfigSettings.bAutoRunBenchmark)
		{
			Onslaught.Instance.Quit();
			return;
		}
		
		// Benchmarking will automatically reset.
		chapterBase activeChapter = Onslaught.Instance.ActiveChapter;
		if (activeChapter != null) {
			activeChapter.Reset();
		}
		
		// Looping restarts at once, so the state goes straight back to logging and the report is
		// not drawn.
		if (Onslaught.Instance.ConfigSettings.bBenchmarkLooping)
		{
			StartBenchmarking();
		}
    }
	
	public bool IsReporting()
	{
		return mState == eBenchmarkState.kReporting;
	}
	
	// initializes all the frame and sequence counters for logging
	public void StartLogging()
	{
		mNumFrames = 0;
		
		mSequenceNumFrames = 0;
		mSequenceStartTime = Time.realtimeSinceStartup;
		mOneFrameBenchmark = false;
		
		mState = eBenchmarkState.kLogging;
	}
	
	// stops all logging, records in the log file the average fps for the total sequence
    public void StopLogging()
    {
        ComputeSequenceFPS();
		
		mState = eBenchmarkState.kReporting;
		mReportingTimeStart = Time.realtimeSinceStartup;
    }
	
	// draws the fps counters for the current frame rate
	void OnGUI()
	{
		if (!mResourcesLoaded)
		{
			return;
		}
		
		if (mSkin != null)
		{
			GUI.skin = mSkin;
		}
		
		GUI.matrix = mGUIMatrix;
		
		switch(mState)
		{
		case eBenchmarkState.kLogging:
			// Update measures no frames before the configured start time, so the positioning label
			// is shown for those frames instead.
			if (mBenchmarkCinemaController.CinemaTime < Onslaught.Instance.ConfigSettings.fBenchmarkStartTime)
			{
				DrawJog();
			}
			else if (Onslaught.Instance.ConfigSettings.bOnScreenFPS)
			{
				DrawFPS();
			}
			break;
			
		case eBenchmarkState.kReporting:
			if (mLargeFontSkin != null)
			{
				GUI.skin = mLargeFontSkin;
			}
			DrawAverageFPS();
			break;
		}
	}
	
	void Update()
	{
		if ((mState == eBenchmarkState.kLogging) && (mBenchmarkCinemaController != null) && mBenchmarkCinemaController.IsFinished)
		{
			StopBenchmarking();
		}
		
		if (mBenchmarkCinemaController.CinemaTime < Onslaught.Instance.ConfigSettings.fBenchmarkStartTime)
		{
			return;
		}
		
		if (Onslaught.Instance.ConfigSettings.bSingleFrameBenchmark)
		{
			Time.timeScale = 0.0f;
		}

		// In one-frame mode, counting stops after the first measured frame, so the sequence total
		// stays at 1.
		if (OneFrameBenchmark && mSequenceNumFrames == 1 && mState == eBenchmarkState.kLogging)
		{
			return;
		}
		
		switch(mState)
		{
		case eBenchmarkState.kLogging:
			ComputeFPS();
			break;
			
		case eBenchmarkState.kReporting:
			if (Input.GetMouseButton(0))
			{
				Time.timeScale = 1.0f;
				Onslaught.Instance.ActivateMainMenu();
				return;
			}
			break;
		}
		
	}
	
	// computes the average frame rate for the entire sequence
	void ComputeSequenceFPS()
	{
		mSequenceDuration = Time.realtimeSinceStartup - mSequenceStartTime;
		// Example: 1200 frames over 40 seconds logs "FPS: 30.00 (1200 frames in 40.00 seconds)".
		// The duration is wall-clock time since StartLogging.
		mSequenceFPS = (float)mSequenceNumFrames / mSequenceDuration;
		Onslaught.Instance.ConfigSettings.Log("FPS: " + mSequenceFPS.ToString("#.00") + " (" + mSequenceNumFrames + " frames in " + mSequenceDuration.ToString("#.00") + " seconds)");
	}
	
	// computes the frame rate for the current frame and the frame rate for the current unit of time as
	// defined in the config.  This also counts the frame towards the total frames for the entire sequence;
	void ComputeFPS()
	{
		onslaughtPauseGUI pauseGUI = GetComponent<onslaughtPauseGUI>();
		// Frames drawn while the pause menu is up are counted in neither the window nor the
		// sequence total.
		if (pauseGUI.enabled)
		{
			return;
		}
		
		++mNumFrames;
		
		float currentTime = Time.realtimeSinceStartup;
		// The window closes on the first frame past the configured increment. With 60 frames
		// counted and 1.2 seconds elapsed, the shown rate becomes 50.00 and a new window starts.
		if (currentTime > mStartTime + Onslaught.Instance.ConfigSettings.fOnScreenFPSIncrement)
		{
			mCurrentFPS = (float)mNumFrames / (currentTime - mStartTime);
			mNumFrames = 0;
			mStartTime = currentTime;
			
			if(Onslaught.Instance.ConfigSettings.bOnScreenLogFPS) {
                Onslaught.Instance.ConfigSettings.Log(mCurrentFPS.ToString("#.00") + " fps");
            }
		}
		
		++mSequenceNumFrames;
	}
	
	// draws the FPS text
	void DrawFPS()
	{
		GUI.Label(mFPSLabelRect, mCurrentFPS.ToString("#.00") + " fps");
	}
	
	void DrawJog()
	{
		GUI.Label(mJogLabelRect, "Positioning...");
	}
	
	// draws the average FPS after the benchmark is complete
	void DrawAverageFPS()
	{
		Color fpsColour = GUI.color;
		// Alpha ramps linearly over two seconds: 0.5 seconds into reporting it is 0.25, and from 2
		// seconds on it stays at 1.
		if (Time.realtimeSinceStartup - mReportingTimeStart > kReportFadeInDuration)
		{
			fpsColour.a = 1.0f;
		}
		else
		{
			fpsColour.a = (Time.realtimeSinceStartup - mReportingTimeStart) / kReportFadeInDuration;
		}
		GUI.color = fpsColour;
		
		GUI.Label(mAverageFPSLabelRect, mSequenceFPS.ToString("#.00") + " fps", "LargeGreenFont");
	}
}
