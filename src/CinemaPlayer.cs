/*
 * Runs a Cinema on behalf of its CinemaController. Start creates one CinemaClipPlayer per clip
 * across all tracks and resets them. Each Update then advances the cinema clock by the frame time,
 * updates the running clips, and starts clips whose start time has come. The cinema is marked
 * finished once every clip player has finished. Clips steer playback through commands: SkipCinema
 * switches to skip mode, which hands over to a matching skip cinema or fast-forwards to the end,
 * and AbortCinema aborts every clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class CinemaPlayer
{
    private CinemaController mController = null;
    private Cinema mCinema = null;

    private List<CinemaClipPlayer> mClipPlayers = new List<CinemaClipPlayer>();

    private CinemaMode mPlayMode = CinemaMode.Play;
    private bool mStarted = false;
    private bool mFinished = false;
    private float mTime = 0.0f;

    #region "Public interface"

    public CinemaPlayer(CinemaController controller, Cinema cinema)
    {
        mController = controller;

        mCinema = cinema;
    }

    public bool Started
    {
        get
        {
            return mStarted;
        }
    }

    public bool Finished
    {
        get
        {
            return mFinished;
        }
    }

    public bool IsPlaying
    {
        get
        {
            bool result = mStarted && !mFinished;

            return result;
        }
    }

    public float CinemaTime
    {
        get
        {
            return mTime;
        }
    }

    public void Reset()
    {
        for (int i = 0; i < mClipPlayers.Count; i++)
        {
            CinemaClipPlayer player = mClipPlayers[i];

            player.Reset();
        }

        mPlayMode = CinemaMode.Play;

        mStarted = false;
        mFinished = false;

        mTime = 0.0f;
    }

    public void Start()
    {
        // Clip players are rebuilt from the Cinema data on every start, then reset to time zero.
        InitClips();

        Reset();

        mStarted = true;
    }

    public void Stop()
    {
        mFinished = true;
    }

    public void Update()
    {
        if (mStarted && !mFinished)
        {
            mTime += Time.deltaTime;

            UpdateClips();

            UpdateFinished();

            // A skip mode set by a clip command this frame takes effect right after the normal
            // update.
            if (mPlayMode == CinemaMode.Skip)
            {
                PlaySkipCinema();

                UpdateCinemaToTheEnd();
            }
        }
    }

    public void OnGUI()
    {
        // Run OnGUI for Clips

        if (mStarted && !mFinished)
        {
            for (int i = 0; i < mClipPlayers.Count; i++)
            {
                CinemaClipPlayer player = mClipPlayers[i];

                if (player.Started)
                {
                    player.OnGUI(mPlayMode);
                }
            }
        }
    }

    #endregion

    private void PlaySkipCinema()
    {
        // Searches the active CinemaControllers under this controller's parent, ignoring case, for
        // one whose name contains both this controller's name and "skip". For a controller named
        // Intro, one named Intro_Skip matches.
        CinemaController[] controllers = mController.transform.parent.GetComponentsInChildren<CinemaController>();

        for (int i = 0; i < controllers.Length; i++)
        {
            if (controllers[i].name.ToLower().Contains(mController.name.ToLower()) &&
                controllers[i].name.ToLower().Contains("skip"))
            {
                // Stop the present cinema
                mController.StopCinema();

                // Start the skip cinema
                controllers[i].PlayCinema();
                // StopCinema has already marked this player finished, so the fast-forward that
                // Update runs next exits at once.
                return;
            }
        }

        // If we reached this point, then we could not find the correct skip CinemaController.
        Debug.Log("CinemaController with name: " + mController.name + " Skip not found. Fast forwarding cinematic...");
    }

    private void UpdateCinemaToTheEnd()
    {
        if (mStarted)
        {
            // Fast-forward steps the clock one frame's worth at a time, as given by
            // Cinema.FramesToSeconds, and runs the same clip updates until every clip player
            // finishes.
            float frameTime = Cinema.FramesToSeconds(1);

            while (!mFinished)
            {
                mTime += frameTime;

                UpdateClips();
                UpdateFinished();
            }
        }
    }

    private void InitClips()
    {
        mClipPlayers.Clear();

        if (mCinema != null)
        {
            for (int i = 0; i < mCinema.Tracks.Count; i++)
            {
                CinemaTrack track = mCinema.Tracks[i];

                for (int j = 0; j < track.Clips.Count; j++)
                {
                    CinemaClip clip = track.Clips[j];

                    // Each clip gets a link to the owning controller before its player is built.
                    clip.CinemaController = mController;

                    CinemaClipPlayer clipPlayer = new CinemaClipPlayer(clip);

                    mClipPlayers.Add(clipPlayer);
                }
            }
        }
    }

    private void UpdateClips()
    {
        bool abortCinema = false;

        // First pass, update the clips already playing commands

        for (int i = 0; i < mClipPlayers.Count; i++)
        {
            CinemaClipPlayer clipPlayer = mClipPlayers[i];

            if (clipPlayer.Started)
            {
                // Only clips that are already running are updated here. A clip started in the
                // second pass gets its first Update on the next frame.
                clipPlayer.Update(mTime, mPlayMode);

                // Check if there are any commands coming from the clip

                CinemaCommand command = clipPlayer.GetCinemaCommand();

                if (command == CinemaCommand.SkipCinema)
                {
                    mPlayMode = CinemaMode.Skip;
                }

                else if (command == CinemaCommand.AbortCinema)
                {
                    abortCinema = true;
                }
            }
        }

        // Any abort commands called this frame? Tell everyone to abort

        if (abortCinema)
        {
            // An abort from any clip aborts every clip player and skips starting new clips this
            // frame.
            for (int i = 0; i < mClipPlayers.Count; i++)
            {
                CinemaClipPlayer clipPlayer = mClipPlayers[i];

                clipPlayer.Abort();
            }

            return;
        }

        // Second pass, run the clips not yet started

        for (int i = 0; i < mClipPlayers.Count; i++)
        {
            CinemaClipPlayer clipPlayer = mClipPlayers[i];

            if (!clipPlayer.Started)
            {
                if (mTime >= clipPlayer.StartTime)
                {
                    clipPlayer.Start(mTime, mPlayMode);
                }
            }
        }
    }

    private void UpdateFinished()
    {
        // The cinema is assumed finished until an unfinished clip player is found. With no clips
        // at all, it finishes on its first update.
        mFinished = true;

        for (int i = 0; i < mClipPlayers.Count; i++)
        {
            CinemaClipPlayer clipPlayer = mClipPlayers[i];

            if (!clipPlayer.Finished)
            {
                mFinished = false;
                break;
            }
        }
    }
}
