/*
 * Benchmark setup screen that lets the player choose single- or multi-frame benchmarking, start a
 * run or go back to the main menu, using keys, input axes and buttons, mouse or touch. Start lays
 * out one rectangle per control id. Update turns input into a selected index and presses. OnGUI
 * draws the controls under names that match the ids, so the selected one gets focus. Every press
 * goes through OnControlPressed, which either writes the choice into the shared config settings or
 * leaves the screen.
 */
using UnityEngine;

public class OnslaughtBenchmarkGUI : OnslaughtBaseGUI {
    private enum eControlIds {
        /// <summary>
        /// kStart and kEnd are bounds only: kStart keeps the real controls away from index 0, and
        /// kEnd sizes the rect array.
        /// </summary>
        kStart,
		
        kSingleFrame,
        kMultiFrame,
        kStartBenchmarking,
        kBack,
		
        kEnd
    }
	
    private const float mkBackPlateX = 20.0f;
    private const float mkBackPlateY = 360.0f;
    private const float mkBackPlateWidth = 500.0f;
    private const float mkBackPlateHeight = 300.0f;
	
    public Texture BenchmarkBackPlateTexture;
	
    private GUIStyle mBackButtonStyle;
    private GUIStyle mStartButtonStyle;
    private GUIStyle mButtonStyle;
	
    private Rect mOptionsRect;
    private Rect mBackButtonRect;
	
    protected override void Start() {
        base.Start();
        mSelectedControlIndex = (int)eControlIds.kBack;
		
        mBackButtonStyle = mSkin.GetStyle("Back");
        mStartButtonStyle = mSkin.GetStyle("Start");
		
        mControlRects = new Rect[(int)eControlIds.kEnd];
		
        mControlRects[(int)eControlIds.kStart] = new Rect();
		
        // The buttons sit 60 units apart, at y 390, 450 and 510, all inside the back plate that
        // spans y 360 to 660.
        const float kFirstButtonY = 390.0f;
        float buttonY = kFirstButtonY;
        mControlRects[(int)eControlIds.kSingleFrame] =  new Rect(150.0f, buttonY, 240.0f, 32.0f);
        buttonY += 60.0f;
        mControlRects[(int)eControlIds.kMultiFrame] = new Rect(150.0f, buttonY, 240.0f, 32.0f);
        buttonY += 60.0f;
        // Centred on x 270, the middle of the back plate (20 + 500 / 2), and sized to the style's
        // background texture.
        mControlRects[(int)eControlIds.kStartBenchmarking] = new Rect(270.0f - mStartButtonStyle.normal.background.width * 0.5f, buttonY, mStartButtonStyle.normal.background.width, mStartButtonStyle.normal.background.height);
		
        mControlRects[(int)eControlIds.kBack] = new Rect(0.0f, 768.0f - mBackButtonStyle.normal.background.height, mBackButtonStyle.normal.background.width, mBackButtonStyle.normal.background.height);
    }
	
    protected override void Update() {
        base.Update();
		// Auto-run presses start at once; that press disables this component, so it fires on a
		// single frame.
		if (Onslaught.Instance.ConfigSettings.bAutoRunBenchmark)
		{
			OnControlPressed(eControlIds.kStartBenchmarking);
			return;
		}
		
        // A step needs the timer at 0.5. The first frame of a push steps at once; while the stick
        // stays held the timer counts down and resets to 0.5 after about half a second, giving a
        // repeat step roughly every half second.
        if((mSelectionTimer >= 0.5f)  &&
            ((Input.GetAxis("Vertical") > 0.50f) || Input.GetKeyDown(KeyCode.UpArrow))) {
            StepGUISelection(-1);
        }
        else if((mSelectionTimer >= 0.50f) &&
                ((Input.GetAxis("Vertical") < -0.50f) || Input.GetKeyDown(KeyCode.DownArrow))) {
            StepGUISelection(1);
        }
		
        // Starts at 1 to skip the empty kStart rect; when several rects hold the pointer, the last
        // one wins.
        for(int i = 1; i < mControlRects.Length; i++) {
            if((mControlRects[i].Contains(ScreenSpaceToGui(Input.mousePosition)) ||
                (Input.touchCount > 0 && mControlRects[i].Contains(ScreenSpaceToGui(Input.touches[0].position))))) {
                mSelectedControlIndex = i;
            }
        }
		
        if(Input.GetButtonDown("Select") || Input.GetKeyDown(KeyCode.A)) {
            OnControlPressed((eControlIds)mSelectedControlIndex);
        }
		
        if(Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown("Back")) {
            OnControlPressed(eControlIds.kBack);
        }
		
		
        if(Mathf.Abs(Input.GetAxis("Vertical")) < 0.1f && !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.DownArrow)) {
            mSelectionTimer = 0.5f;
        }
        else {
            mSelectionTimer -= Time.deltaTime;
            if(mSelectionTimer <= 0.0f) {
                mSelectionTimer = 0.5f;
            }
        }
    }
	
    /// <summary>
    /// Wraps between the real controls: from kSingleFrame (1), a step of -1 gives 0, which becomes
    /// kBack (4); from kBack, +1 gives 5, equal to kEnd, which becomes kSingleFrame.
    /// </summary>
    private void StepGUISelection(int offset) {
        mSelectedControlIndex = mSelectedControlIndex + offset;
        if(mSelectedControlIndex <= 0) {
            mSelectedControlIndex = (int)eControlIds.kBack;
        }
        else if(mSelectedControlIndex >= (int)eControlIds.kEnd) {
            mSelectedControlIndex = (int)eControlIds.kSingleFrame;
        }
    }
	
    private void OnControlPressed(eControlIds ctrlId) {
        switch(ctrlId) {
		
        case eControlIds.kBack: {
            enabled = false;
            mParent.ActivateMainMenu();
            break;
        }
		
        case eControlIds.kSingleFrame:
            mParent.ConfigSettings.bSingleFrameBenchmark = true;
            break;
			
        case eControlIds.kMultiFrame:
            mParent.ConfigSettings.bSingleFrameBenchmark = false;
            break;
			
        case eControlIds.kStartBenchmarking:
            Onslaught.Instance.BackgroundMusic.Stop();
            Onslaught.Instance.BackgroundMusic.clip = null;
            Onslaught.Instance.BenchmarkMode = true;
            StartCoroutine(Parent.LoadChapter("benchmark"));
            enabled = false;
            break;
        }
    }
	
    protected override void OnGUI() {
        base.OnGUI();
		
        // Focus is keyed by the enum name, which matches the SetNextControlName calls below, so
        // the selected index decides which control is highlighted.
        GUI.FocusControl(((eControlIds)mSelectedControlIndex).ToString());
		
		
        GUI.DrawTexture(new Rect(mkBackPlateX, mkBackPlateY, mkBackPlateWidth, mkBackPlateHeight), BenchmarkBackPlateTexture);
        GUI.SetNextControlName(eControlIds.kBack.ToString());
        if(GUI.Button(mControlRects[(int)eControlIds.kBack], string.Empty, mBackButtonStyle)) {
            OnControlPressed(eControlIds.kBack);
        }
        GUI.SetNextControlName(eControlIds.kSingleFrame.ToString());
        // Toggle returns its state each frame, so while single frame is on this re-applies it
        // every frame. Clicking the toggle that is off turns it on and flips the flag, so the two
        // toggles act as a pair.
        if(GUI.Toggle(mControlRects[(int)eControlIds.kSingleFrame], mParent.ConfigSettings.bSingleFrameBenchmark, "Single Frame")) {
            OnControlPressed(eControlIds.kSingleFrame);
        }
        GUI.SetNextControlName(eControlIds.kMultiFrame.ToString());
        if(GUI.Toggle(mControlRects[(int)eControlIds.kMultiFrame], !mParent.ConfigSettings.bSingleFrameBenchmark, "Multiple Frames")) {
            OnControlPressed(eControlIds.kMultiFrame);
        }
        GUI.SetNextControlName(eControlIds.kStartBenchmarking.ToString());
        if(GUI.Button(mControlRects[(int)eControlIds.kStartBenchmarking], string.Empty, mStartButtonStyle)) {
            OnControlPressed(eControlIds.kStartBenchmarking);
        }
    }
}
