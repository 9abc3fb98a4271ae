using UnityEngine;
using System.Collections.Generic;

/*This code handles the gui for the messages. In onslaught, when you pass certain checkpoints, or mid-way in a level, a message will appear
* within a rect in the middle of the screen. 
* The player can click and the next message in that set of messages will appear, or click again and it will disappear.
* 
*/



public class OnslaughtMessageGUI : MonoBehaviour {

    //this stores the message text.
    protected List<string> mMessage;

    //this keeps track of which index in the message list. used for when scrolling through a multi-message set part way in a level.
    protected int mVisibleTextIndex = -1;

    //reference to the background image for the message box.
    Texture BackgroundTexture;
	
	//message box rect storage
	Rect mMenuRect;
	
	// The screen size the GUI was prepared for
	const float mkNativeResWidth = 1366.0f;
	const float mkNativeResHeight = 768.0f;

    //transform matrix to map lines in native resolution onto screen; updated in Awake()
    private Matrix4x4 mGUIMatrix;

    // Three lines for displaying the message
    private Rect[] mLineRects;

    private GUIStyle mWindowStyle = new GUIStyle();
	
    //style for the message text
    public GUIStyle TextStyle;

    /// <summary>
    /// The list is copied so later changes to the caller's list do not alter the message being
    /// shown; index 0 makes it visible.
    /// </summary>
    public void ShowMessage(List<string> message) {
        mMessage = new List<string>(message);
        mVisibleTextIndex = 0;
    }

    void Awake() {
        mLineRects = new Rect[3];

        float x= 115;
        float w= 800;
        float y= 60;
        float h= 32;
        float lineSpacing = 16;

        mLineRects[0] = new Rect(x, y, w, h);
        mLineRects[1] = new Rect(x, y + h + lineSpacing, w, h);
        mLineRects[2] = new Rect(x, y + h + h + (lineSpacing * 2), w, h);

        // Scales GUI drawn at 1366 by 768 to the current screen; it is computed once, so a
        // resolution change afterwards is not reflected.
        mGUIMatrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(Screen.width / mkNativeResWidth, Screen.height / mkNativeResHeight, 1));
    }
	
	void OnEnable() {
		BackgroundTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("Message_box");
	    // Centres the box in native-resolution coordinates, the same space as mGUIMatrix and
	    // ScreenSpaceToGui.
	    mMenuRect = new Rect(1366/2 - BackgroundTexture.width / 2f, 768/2 - BackgroundTexture.height / 2f, BackgroundTexture.width, BackgroundTexture.height);
	}
	
	void OnDisable() {
	    Resources.UnloadAsset(BackgroundTexture);		
	}

    void Update()
    {
        //if any key, click or screen touch, advance to next message in window.
        if (Input.GetButtonDown("Select") || Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape) ||
            (Input.touchCount == 0 && Input.GetMouseButtonDown(0) && mMenuRect.Contains(this.ScreenSpaceToGui(Input.mousePosition))) ||
            (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began && mMenuRect.Contains(this.ScreenSpaceToGui(Input.touches[0].position))))
        {

            // Moving past the last message hides the box, restores time scale to 1 and disables
            // this component.
            if (mVisibleTextIndex >= 0) {
                mVisibleTextIndex++;
                if (mVisibleTextIndex >= mMessage.Count) {
                    mVisibleTextIndex = -1;
                    Time.timeScale = 1;                    
                    OnslaughtMessageGUI msg = gameObject.GetComponent<OnslaughtMessageGUI>();
                    msg.enabled = false;
                }
            }
        }
    }

    private void OnMessageWindow(int windowId) {
        // Only the first three lines are shown; a single line goes on the middle row and longer
        // messages start at the top.
        string[] txt = mMessage[mVisibleTextIndex].Split(new char[] {'\n'});
        int lineIdx;
        if (txt.Length == 1) {
            // single line message goes in the middle
            lineIdx = 1;
        } else {
            lineIdx = 0;
        }

        for (int ndx = 0; (ndx < txt.Length) && (ndx < 3); ndx++) {
            GUI.Label(mLineRects[lineIdx++], txt[ndx], TextStyle);
        }
    }
	
	
    void OnGUI() {
        GUI.matrix = this.mGUIMatrix;
        if (mVisibleTextIndex >= 0) {
		    mMenuRect = GUI.Window(0, mMenuRect, OnMessageWindow, BackgroundTexture, mWindowStyle);
        }
    }

    protected Vector3 ScreenSpaceToGui(Vector3 screenPt)
    {
        //This method converts screen space into gui space for click detection
        Vector3 pt = new Vector3(screenPt.x, Screen.height - screenPt.y, 0);

        //Convert screen space to native resolution space
        Vector3 guiSpace = Onslaught.mGUIMatrixInverse.MultiplyPoint(pt);

        return guiSpace;
    }
}
