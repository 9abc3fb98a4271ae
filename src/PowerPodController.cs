/*
 * Tracks a three-stage power pod. Each stage change restarts the looping stage sound, speeds up
 * the rotation, cross-fades the stage animation and activates the objects of the stage just
 * reached. Reaching the last stage fires onComplete. The stage number is saved and restored at
 * checkpoints.
 */
using UnityEngine;

public class PowerPodController : MonoBehaviour, ICheckPointSupport
{
  private int currentStage;
  public ActivateableGameObjects[] stages;
  public ActivateableGameObjects onComplete;
  AudioManager audioManager;

  private const string kCompleteSoundId = "sfx_pickupkey_4";
  private class CheckPointSupportData
  {
    public bool bValid;
    public int currentStage;
  }
  private CheckPointSupportData cpsd = new CheckPointSupportData();

  // Use this for initialization
  public void Start()
  {
    if (stages.Length != 3)
    {
      Debug.LogError("not all stages set");
    }
    for (int i = 0; i < stages.Length; ++i)
    {
      stages[i].Initialize();
    }
    onComplete.Initialize();
    audioManager = GetComponent<AudioManager>();
  }

  public int GetCurrentStage()
  {
    return currentStage;
  }

  private void SetStage(int stage)
  {
    currentStage = stage;
    if (audioManager != null)
    {
      audioManager.StopLoopingSounds();

      audioManager.Play("sfx_chapter3_powerpod_state" + (currentStage + 1) + "_loop", true);
    }
    Rotatable rotatable = GetComponent<Rotatable>();
    // Speed grows by 108 per stage: 54, 162, 270 and 378 for stages 0 to 3.
    rotatable.speed = 54 + currentStage * 2 * 54;
    rotatable.Activate();
    Animation animation = GetComponentInChildren<Animation>();
    animation.CrossFade("C3_R1_PowerPod_Vert_" + currentStage);
    // Stage 0 has no objects of its own, so stage N activates stages[N - 1].
    if (currentStage > 0 && currentStage <= stages.Length)
    {
      stages[currentStage - 1].Activate();
    }
  }

  public void NextStage()
  {
    SetStage(currentStage + 1);
    if (currentStage == stages.Length)
    {
      audioManager.PlayOneShot(kCompleteSoundId);
      onComplete.Activate();
    }
  }

  public void Reset()
  {
    for (int i = 0; i < stages.Length; ++i)
    {
      stages[i].Deactivate();
    }
    SetStage(0);
  }

  public void OnCheckPointRestore()
  {
    if (cpsd.bValid)
    {
      currentStage = cpsd.currentStage;
      for (int i = 0; i < stages.Length; ++i)
      {
        // Stages below the saved one are activated here and those from it upward are deactivated;
        // the saved stage's own objects are activated by the SetStage call below.
        if (i < currentStage - 1)
        {
          stages[i].Activate();
        }
        else if (i >= currentStage)
        {
          stages[i].Deactivate();
        }
      }
    }
    SetStage(currentStage);
  }

  public void OnCheckPointSave()
  {
    cpsd.bValid = true;
    cpsd.currentStage = currentStage;
  }
}
