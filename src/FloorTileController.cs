/*
 * Drives repeating waves of flipping floor tiles, with one independent wave sequence for each
 * entry in pulses. Every per-pulse setting array is indexed by that pulse's number. Start
 * configures each tile's spin and flips the first tile of any pulse that has no start delay.
 * Update then starts the delayed pulses, passes each wave from tile to tile, and launches a new
 * wave from the first tile once TimeBetweenWaves has passed. Progress is kept in tileStartTimes,
 * which holds the StartTime a tile's Spinable reports after activation; zero means the tile has
 * not flipped yet.
 */
using UnityEngine;

public class FloorTileController : MonoBehaviour, ICheckPointSupport {

  public int TileCount = 38;
  public ActivateableGameObjects[] pulses;
  public float[] TimeBetweenWaves;
  public float[] WaveSpeeds;
  public float[] TileFlipSpeeds;
  public bool[] WaitForEachTile;
  public bool[] ReverseDirection;
  public float[] StartDelay;
  AudioManager audioManager;
  /// <summary>
  /// Wait-mode cursor: the list position of the tile that the single moving wave is currently on.
  /// </summary>
  int[] currentObj;
  float[] lastWaveStartTime;
  bool[] started;
  float[] sequenceStartTime;
  /// <summary>
  /// Indexed by pulse and by each tile's own TileIndex rather than by its list position, so every
  /// TileIndex must be below TileCount.
  /// </summary>
  float[,] tileStartTimes;

  private const string kCompleteSoundId = "sfx_pickupkey_4";
  private class CheckPointSupportData
  {
    public bool bValid;
  }
  private CheckPointSupportData cpsd = new CheckPointSupportData();
	// Use this for initialization
	public void Start () {
    if (pulses != null)
    {
      if (pulses.Length == 0)
      {
        Debug.LogError("Need at least one pulse set for floor tiles");
      }
      currentObj = new int[pulses.Length];
      lastWaveStartTime = new float[pulses.Length];
      started = new bool[pulses.Length];
      sequenceStartTime = new float[pulses.Length];

      // A new array starts with every entry at zero, which Update reads as "not yet flipped".
      tileStartTimes = new float[pulses.Length, TileCount];
      for (int i = 0; i < pulses.Length; ++i)
      {
        pulses[i].Initialize();
        for (int iObj = 0; iObj < pulses[i].mActivateables.Count; ++iObj)
        {
          tileStartTimes[i, iObj] = 0.0f;
          ActivateableGameObject activatable = pulses[i].mActivateables[iObj];
          IActivateable next = activatable.iActivateable;
          // With a zero StartDelay the first tile flips right away. Otherwise the pulse stays
          // unstarted, and Update fires it once StartDelay seconds have passed since
          // sequenceStartTime.
          if (iObj == 0 && next != null && StartDelay[i] == 0.0f)
          {
            next.Activate();
            lastWaveStartTime[i] = Time.time;
            started[i] = true;
          }
          else if (iObj == 0)
          {
            started[i] = false;
          }
          sequenceStartTime[i] = Time.time;

          GameObject obj = activatable.mGameObject;
          Spinable tile = obj.GetComponent<Spinable>();
          // Flip speed and direction are applied to every tile of the pulse, whether or not the
          // pulse has started.
          tile.Speed = TileFlipSpeeds[i];
          tile.ReverseRotation = ReverseDirection[i];
          if (iObj == 0 && started[i])
          {
            int index = tile.TileIndex;
            tileStartTimes[i, index] = tile.StartTime;
          }
        }
        currentObj[i] = 0;
      }
    }
    audioManager = GetComponent<AudioManager>();
  }

  // Update is called once per frame
  public void Update()
  {
    if (pulses != null)
    {
      for (int i = 0; i < pulses.Length; ++i)
      {
        float now = Time.time;
        if (started[i])
        {
          // Wait mode runs one wave at a time: the next tile flips only after the current one has
          // a recorded start, has finished rotating, and WaveSpeeds seconds have passed since it
          // started.
          if (WaitForEachTile[i])
          {
            int origObj = currentObj[i];
            ActivateableGameObject activatable = pulses[i].mActivateables[origObj];
            if (activatable != null)
            {
              GameObject obj = activatable.mGameObject;
              Spinable tile = obj.GetComponent<Spinable>();
              int index = tile.TileIndex;
              if (tileStartTimes[i, index] != 0.0f && tile.IsRotationComplete && (Time.time - tileStartTimes[i, index]) >= WaveSpeeds[i])
              {
                origObj += 1;
                if (origObj >= pulses[i].mActivateables.Count)
                {
                  // Past the last tile the cursor wraps to the first one, so the chain loops.
                  origObj = 0;
                }
                currentObj[i] = origObj;
                activatable = pulses[i].mActivateables[origObj];
                IActivateable next = activatable.iActivateable;
                if (next != null)
                {
                  next.Activate();
                  obj = activatable.mGameObject;
                  tile = obj.GetComponent<Spinable>();
                  index = tile.TileIndex;
                  tileStartTimes[i, index] = tile.StartTime;
                }
              }
            }
          }
          else
          {
            float delay = lastWaveStartTime[i];
            for (int j = 0; j < pulses[i].mActivateables.Count; ++j)
            {
              ActivateableGameObject activatable = pulses[i].mActivateables[j];
              if (activatable != null)
              {
                GameObject obj = activatable.mGameObject;
                Spinable tile = obj.GetComponent<Spinable>();
                int index = tile.TileIndex;
                // Free-running mode lets several waves travel at once: any tile that has flipped
                // hands the wave to the next tile in the list WaveSpeeds seconds after its own
                // start, without waiting for its rotation to end.
                if (tileStartTimes[i, index] != 0.0f)
                {
                  int objindex = j + 1;
                  if (objindex < pulses[i].mActivateables.Count)
                  {
                    delay += WaveSpeeds[i];
                    ActivateableGameObject nextactivatable = pulses[i].mActivateables[objindex];
                    if (nextactivatable != null)
                    {
                      GameObject nextobj = nextactivatable.mGameObject;
                      Spinable nexttile = nextobj.GetComponent<Spinable>();
                      int nextindex = nexttile.TileIndex;
                      // The next tile is due if it never flipped, or if its last flip is older
                      // than this tile's, which means it still belongs to an earlier wave.
                      // Example: with WaveSpeeds 0.2, tile 3 started at 10.0 and tile 4 last
                      // flipped at 7.0, so tile 4 flips on the first frame at or after 10.2.
                      if ((tileStartTimes[i, nextindex] == 0.0f || tileStartTimes[i, nextindex] < tileStartTimes[i, index]) && (Time.time - tileStartTimes[i, index]) >= WaveSpeeds[i])
                      {
                        IActivateable next = nextactivatable.iActivateable;
                        if (next != null)
                        {
                          next.Activate();
                          tileStartTimes[i, nextindex] = nexttile.StartTime;
                        }
                      }
                    }
                  }
                }
              }
            }
          }

          now = Time.time;
          // A new wave starts from the first tile every TimeBetweenWaves seconds, measured from
          // the previous wave's start.
          if ((now - lastWaveStartTime[i]) >= TimeBetweenWaves[i])
          {
            bool allowNext = true;
            ActivateableGameObject nextactivatable = pulses[i].mActivateables[0];
            IActivateable next = nextactivatable.iActivateable;
            if (WaitForEachTile[i])
            {
              int objindex = pulses[i].mActivateables.Count - 1;
              ActivateableGameObject activatable = pulses[i].mActivateables[objindex];
              GameObject obj = activatable.mGameObject;
              Spinable cur = obj.GetComponent<Spinable>();
              obj = nextactivatable.mGameObject;
              Spinable tile = obj.GetComponent<Spinable>();
              int index = tile.TileIndex;
              int curindex = cur.TileIndex;
              // In wait mode a new wave is held back in two cases: the first tile's start is later
              // than the last tile's, meaning the current wave has not reached the end yet, or the
              // last tile is still rotating.
              if (tileStartTimes[i, index] > tileStartTimes[i, curindex] || cur.IsRotationComplete == false)
              {
                allowNext = false;
              }
            }
            if (allowNext)
            {
              lastWaveStartTime[i] = now;
              next.Activate();
              GameObject obj = nextactivatable.mGameObject;
              Spinable tile = obj.GetComponent<Spinable>();
              int index = tile.TileIndex;
              tileStartTimes[i, index] = tile.StartTime;
            }
          }
        }
        else if ((now - sequenceStartTime[i]) >= StartDelay[i])
        {
          ActivateableGameObject activatable = pulses[i].mActivateables[0];
          IActivateable next = activatable.iActivateable;
          if (next != null)
          {
            next.Activate();
            lastWaveStartTime[i] = Time.time;
            started[i] = true;
            GameObject obj = activatable.mGameObject;
            Spinable tile = obj.GetComponent<Spinable>();
            int index = tile.TileIndex;
            tileStartTimes[i, index] = tile.StartTime;
          }
        }
      }
    }
  }

  public void Reset()
  {
    if (pulses != null)
    {
      for (int i = 0; i < pulses.Length; ++i)
      {
        // Only the pulse objects and the wait-mode cursor are reset; start times, wave timers and
        // started flags keep their values.
        pulses[i].Deactivate();
        currentObj[i] = 0;
      }
    }
  }

  public void OnCheckPointRestore()
  {
    if (cpsd.bValid)
    {
    }
  }

  public void OnCheckPointSave()
  {
    // Records that a save happened; OnCheckPointRestore reads this flag.
    cpsd.bValid = true;
  }
}
