using UnityEngine;

/// <summary>
/// This class allows a user to skip the rest of the cinema.
/// </summary>
[System.Serializable]
public class CinemaSkipCinemaClip : CinemaClipBase {
    // Public Member Data

    public Texture2D SkipButtonTexture;
    public Vector2 SkipButtonPosition;

    // Private Member Data
    private bool mSkipActivated = false;
    /// <summary>
    /// Set once the SkipCinema command has been returned, so the skip is requested exactly once per
    /// clip run.
    /// </summary>
    private bool mSkipCommandSent = false;
    private Rect mSkipButtonRect = new Rect();
    private bool mFirstTimeRun = false;

    /// <summary>
    /// Registers this clip using the CinemaClipRegistry and sets up any necessary descriptor information.
    /// </summary>
    static CinemaSkipCinemaClip() {
        CinemaClipDescriptor descriptor = CinemaClipBase.CreateDescriptor<CinemaSkipCinemaClip>();
        descriptor.UiName = "Skip Cinema";
        descriptor.Tooltip = "Allows the player to skip the rest of the cinema";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    /// <summary>
    /// Gets the CinemaCommand for this clip.
    /// </summary>
    /// <returns>Requests that the CinemaController (or CinemaManager) stops</returns>
    public override CinemaCommand GetCinemaCommand() {
        CinemaCommand command = CinemaCommand.None;

        // Only the first call after a skip returns SkipCinema; later calls return None, so the
        // controller never receives the command twice.
        if ((mSkipActivated == true) && (mSkipCommandSent == false)) {
            command = CinemaCommand.SkipCinema;
            mSkipCommandSent = true;
        }

        return command;
    }

    /// <summary>
    /// This function can be used by the cinema controller in order to display graphical information.
    /// </summary>
    /// <param name="mode">The mode of the cinema</param>
    public override void OnGUI(CinemaMode mode) {
        // The button is hidden once skip is activated and is never drawn in attract mode.
        if (mSkipActivated == false && !CinemaManager.InAttractMode) {
            Matrix4x4 overideMatrix = GUI.matrix;
            // The button rect is in the game's reference GUI space, so the shared scaling matrix
            // must be applied before drawing and restored afterwards.
            GUI.matrix = Onslaught.mGUIMatrix;
            if (GUI.Button(mSkipButtonRect, SkipButtonTexture, GUIStyle.none)) {
                mSkipActivated = true;
            }

            // Restore matrix...
            GUI.matrix = overideMatrix;
        }
    }

    /// <summary>
    /// Contains code which executes when a clip starts.
    /// </summary>
    /// <param name="mode"></param>
    protected override void OnStartClip(CinemaMode mode) {
        // Both flags are cleared so a clip that is started again can be skipped again.
        mSkipActivated = false;
        mSkipCommandSent = false;

        // The button takes the texture's own pixel size, so SkipButtonTexture must be assigned
        // before the clip starts.
        int width = SkipButtonTexture.width;
        int height = SkipButtonTexture.height;

        mSkipButtonRect = new Rect(SkipButtonPosition.x, SkipButtonPosition.y, width, height);
    }

    /// <summary>
    /// Update code which gets called when a clip is active.
    /// </summary>
    protected override bool OnUpdateClip(CinemaMode mode) {
        //Super
        bool bFinished = base.OnUpdateClip(mode);

        // While time is paused (deltaTime near zero) no input is read; a skip already sent still
        // finishes the clip, so a fast-forward can end.
        if (Time.deltaTime < Mathf.Epsilon) {
            return mSkipActivated == true && mSkipCommandSent == true;
        }

        bool bKeyDown = Input.GetKeyDown(KeyCode.A);
        bool bButtonDown = Input.GetButtonDown("Select");

        if (bKeyDown) {
            mSkipActivated = true;
        }
        else if (bButtonDown) {
            // The Select button does not count as a skip when a left mouse press or touch arrived
            // that frame, so a tap on the screen does not skip by accident.
            bool bMouseDown = Input.GetMouseButtonDown(0);
            bool bTouchPressed = Input.touchCount > 0;

            if (!bMouseDown && !bTouchPressed) {
                mSkipActivated = true;
            }
        }

        // Is finished when skip is activated and command sent...
        if (mSkipActivated == true && mSkipCommandSent == true) {
            bFinished = true;
        }

        return bFinished;
    }
}
