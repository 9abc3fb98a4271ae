/*
 * A scene component that plays one Cinema asset. Start builds a CinemaPlayer from CinemaData and,
 * when AutoPlay is set, calls PlayCinema. PlayCinema registers this component with CinemaManager
 * and either starts the player at once or lets Update count PlayDelay seconds first. While playing
 * and not paused, Update drives the player each frame and OnGUI forwards its GUI pass. When the
 * player reports finished, Update calls StopCinema, which disables the component and unregisters
 * it.
 */
using UnityEngine;

public class CinemaController : MonoBehaviour, IMustReset
{
    public string CinemaName = "Cinema";
    public float IconScale = 5.0f;
    public bool AutoPlay = true;
    public float PlayDelay;
    public Cinema CinemaData = new Cinema();
    public bool Debug;
    public bool SkipReset;

    /// <summary>
    /// The icon outline in local space, rebuilt on every gizmo draw so that IconScale edits show up
    /// at once.
    /// </summary>
    private Vector3[] mIconPoints = null;

    private CinemaPlayer mCinemaPlayer = null;

    private bool mPlayActivated = false;
    private bool mPlayPaused = false;
    /// <summary>
    /// Seconds since PlayCinema, used only for the PlayDelay wait; the player keeps its own cinema
    /// time.
    /// </summary>
    private float mPlayTime = 0.0f;

    #region "Public interface"

    public bool IsPlaying
    {
        get
        {
            bool result = false;

            if (mCinemaPlayer != null)
            {
                result = mCinemaPlayer.IsPlaying;
            }

            return result;
        }
    }

    public bool IsFinished
    {
        get
        {
            // Reports finished when no player exists yet, for example before Start.
            bool result = true;

            if (mCinemaPlayer != null)
            {
                result = mCinemaPlayer.Finished;
            }

            return result;
        }
    }

    public float CinemaTime
    {
        get
        {
            float result = 0.0f;

            if (mCinemaPlayer != null)
            {
                result = mCinemaPlayer.CinemaTime;
            }

            return result;
        }
    }

    public void PlayCinema()
    {
        // Each call adds another entry without a duplicate check, and StopCinema removes one.
        // Calls must be paired to keep CinemaManager.IsCinemaPlaying accurate.
        CinemaManager.RegisterPlayingCinema(this);

        enabled = true;

        mPlayActivated = true;
        mPlayPaused = false;
        mPlayTime = 0.0f;

        // Starts at once when there is no PlayDelay; otherwise Update starts the player after PlayDelay.
        if (PlayDelay <= 0.0f)
        {
            StartCinema();
        }
        else if (mCinemaPlayer != null)
        {
            // Clears any earlier run so that the delayed start begins from time zero.
            mCinemaPlayer.Reset();
        }
    }

    public void PauseCinema()
    {
        // While paused, Update and OnGUI do nothing, so neither the delay timer nor the cinema
        // time advances.
        mPlayPaused = true;
    }

    public void ResumeCinema()
    {
        mPlayPaused = false;
    }

    public void StopCinema()
    {
        enabled = false;

        mCinemaPlayer.Stop();

        CinemaManager.UnregisterPlayingCinema(this);

        mPlayActivated = false;
        mPlayPaused = false;
    }

    public int LengthInFrames
    {
        get
        {
            int result = 0;

            if (CinemaData != null)
            {
                result = CinemaData.LengthInFrames;
            }

            return result;
        }
    }

    public float LengthInSeconds
    {
        get
        {
            float result = 0;

            if (CinemaData != null)
            {
                result = CinemaData.LengthInSeconds;
            }

            return result;
        }
    }

    public void Reset()
    {
        // With SkipReset set, the player's state survives a reset.
        if (!SkipReset)
        {
            mCinemaPlayer.Reset();
        }
    }

    #endregion

    #region "MonoBehaviour methods"

    void Awake()
    {
    }

    void Start()
    {
        mCinemaPlayer = new CinemaPlayer(this, CinemaData);

        if (AutoPlay)
        {
            PlayCinema();
        }
    }

    void Update()
    {
        if (mPlayActivated && !mPlayPaused)
        {
            if (!mCinemaPlayer.Finished)
            {
                mPlayTime += Time.deltaTime;

                if (mCinemaPlayer.Started)
                {
                    mCinemaPlayer.Update();
                }

                else if (mPlayActivated && mPlayTime > PlayDelay)
                {
                    // The delay must be strictly exceeded. With PlayDelay 2 and frames of 0.5 s,
                    // the player starts on the fifth frame, at 2.5 s. The player is not updated on
                    // the frame it starts, so its clock begins on the next frame.
                    StartCinema();
                }
            }

            else
            {
                // Stopping here unregisters the cinema as soon as the player reports finished.
                StopCinema();
            }
        }
    }

    void OnGUI()
    {
        if (mPlayActivated && !mPlayPaused && !mCinemaPlayer.Finished && mCinemaPlayer.Started)
        {
            mCinemaPlayer.OnGUI();
        }
    }

    /// <summary>
    /// Called by Unity when in editor, for non selected objects.
    /// </summary>
    void OnDrawGizmos()
    {
        InitIcon();

        DrawIcon(Color.yellow);
    }

    /// <summary>
    /// Called by Unity when in editor, for selected objects.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        InitIcon();

        DrawIcon(Color.white);
    }

    #endregion

    #region "Private methods"

    private void StartCinema()
    {
        if (mCinemaPlayer != null)
        {
            mCinemaPlayer.Start();
        }
    }

    private void InitIcon()
    {
        mIconPoints = new Vector3[12];

        // Twelve points scaled by IconScale. With the default of 5, (0.5, 0.8) becomes (2.5, 4.0);
        // the first and last points are the same.
        mIconPoints[0] = new Vector3(0.5f, 0.8f, 0.0f) * IconScale;
        mIconPoints[1] = new Vector3(0.3f, 1.0f, 0.0f) * IconScale;
        mIconPoints[2] = new Vector3(-0.3f, 1.0f, 0.0f) * IconScale;
        mIconPoints[3] = new Vector3(-0.5f, 0.8f, 0.0f) * IconScale;
        mIconPoints[4] = new Vector3(-0.5f, 0.2f, 0.0f) * IconScale;
        mIconPoints[5] = new Vector3(-0.3f, 0.0f, 0.0f) * IconScale;
        mIconPoints[6] = new Vector3(0.3f, 0.0f, 0.0f) * IconScale;
        mIconPoints[7] = new Vector3(0.5f, 0.1f, 0.0f) * IconScale;
        mIconPoints[8] = new Vector3(0.5f, 0.2f, 0.0f) * IconScale;
        mIconPoints[9] = new Vector3(-0.3f, 0.2f, 0.0f) * IconScale;
        mIconPoints[10] = new Vector3(-0.3f, 0.8f, 0.0f) * IconScale;
        mIconPoints[11] = new Vector3(0.5f, 0.8f, 0.0f) * IconScale;
    }

    private void DrawIcon(Color color)
    {
        // Save old color
        Color savedColor = Gizmos.color;

        Gizmos.color = color;

        DrawGizmoLineList(mIconPoints);

        // Restore old color
        Gizmos.color = savedColor;
    }

    private void DrawGizmoLineList(Vector3[] points)
    {
        if (points != null)
        {
            int length = points.Length;

            // Joins consecutive points, so n points give n - 1 segments. A null, empty or
            // single-point array draws nothing.
            for (int i = 0, maxI = length - 1; i < maxI; i++)
            {
                Vector3 v0 = points[i];
                Vector3 v1 = points[i + 1];

                DrawGizmoLine(v0, v1);
            }
        }
    }

    private void DrawGizmoLine(Vector3 start, Vector3 end)
    {
        // Converting to world space makes the icon follow the object's position, rotation and
        // scale.
        Vector3 v0 = transform.TransformPoint(start);
        Vector3 v1 = transform.TransformPoint(end);

        Gizmos.DrawLine(v0, v1);
    }

    #endregion
}
