/*
 * A cinema clip that shows an abort button while it runs and turns a press into a single abort
 * request for the cinema player. OnStartClip clears both latches and builds the button rectangle
 * and a screen-scaling GUI matrix. OnGUI then polls for input until an abort is activated,
 * GetCinemaCommand hands out AbortCinema once, and OnUpdateClip ends the clip after that.
 */
using UnityEngine;

[System.Serializable]
public class CinemaAbortCinemaClip : CinemaClipBase
{
    public CinemaObject Parent = new CinemaObject();
    public GameObject PrefabSource = null;
    public Texture2D AbortButtonTexture = null;
    public Vector2 AbortButtonPosition;

    private bool mAbortActivated = false;
    /// <summary>
    /// Latched once AbortCinema has been returned, so the command goes out only once per start of
    /// the clip.
    /// </summary>
    private bool mAbortCommandSent = false;
    private Rect mAbortButtonRect;
    private Matrix4x4 mGUIMatrix;

    static CinemaAbortCinemaClip()
    {
        CinemaClipDescriptor descriptor = CinemaClipBase.CreateDescriptor<CinemaAbortCinemaClip>();

        descriptor.UiName = "Abort Cinema";
        descriptor.Tooltip = "Abort everything and instantiate the abort command";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    public override CinemaCommand GetCinemaCommand()
    {
        CinemaCommand command = CinemaCommand.None;

        if (mAbortActivated && !mAbortCommandSent)
        {
            command = CinemaCommand.AbortCinema;

            mAbortCommandSent = true;
        }

        return command;
    }

    public override void OnGUI(CinemaMode mode)
    {
        // Nothing is drawn or polled in attract mode, or after an abort has been activated.
        if (!mAbortActivated && !CinemaManager.InAttractMode)
        {
            Matrix4x4 oldMatrix = GUI.matrix;

            GUI.matrix = mGUIMatrix;

            bool buttonPressed = GUI.Button(mAbortButtonRect, AbortButtonTexture, GUIStyle.none);

            // Check if the button on the keyboard is pressed, for debug proposes
            bool keyPressed = Input.GetKeyDown(KeyCode.A);

            // Check to see if the return button on the gamepad is pressed
            bool gamepadPressed = Input.GetButtonDown("Select");

            if (buttonPressed || keyPressed)
            {
                mAbortActivated = true;
            }

            else if (gamepadPressed)
            {
                // Select counts only when there is no left mouse press and no touch in the same
                // frame.
                bool mousePressed = Input.GetMouseButtonDown(0);
                bool touchPressed = Input.touchCount > 0;

                if (!mousePressed && !touchPressed)
                {
                    mAbortActivated = true;
                }
            }

            GUI.matrix = oldMatrix;
        }
    }

    protected override void OnResetClip()
    {
        base.OnResetClip();
    }

    protected override void OnAbortClip()
    {
        if (PrefabSource != null)
        {
            // If Parent does not resolve to an object, the instance stays at the scene root.
            GameObject objectInstance = Object.Instantiate(PrefabSource) as GameObject;

            GameObject parentObject = Parent.GameObject;

            if (parentObject != null)
            {
                objectInstance.transform.parent = parentObject.transform;
            }
        }
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        mAbortActivated = false;
        mAbortCommandSent = false;

        // Position and texture size are given in a fixed 1366x768 layout that the matrix scales to
        // the screen. On a 2732x1536 screen the scale is (2, 2), so a 64x32 button at (100, 50) is
        // drawn at (200, 100) with a size of 128x64.
        float staticWidth = 1366.0f;
        float staticHeight = 768.0f;

        int w = AbortButtonTexture.width;
        int h = AbortButtonTexture.height;

        mAbortButtonRect = new Rect(AbortButtonPosition.x, AbortButtonPosition.y, w, h);
        Vector3 scale = new Vector3(Screen.width / staticWidth, Screen.height / staticHeight, 1.0f);

        mGUIMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
    }

    protected override bool OnUpdateClip(CinemaMode mode)
    {
        bool endClip = base.OnUpdateClip(mode);

        if (mAbortActivated && mAbortCommandSent)
        {
            endClip = true;
        }

        return endClip;
    }
}
