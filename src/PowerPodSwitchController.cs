/*
 * Advances the power pod when its switch is pressed in order, ignores a repeat press of the
 * current stage, and resets the pod otherwise.
 */
using UnityEngine;

public class PowerPodSwitchController : ButtonTrigger
{
  public PowerPodController powerPod;
  public int stage;

  public override void OnActivate()
  {
    base.OnActivate();

    if (powerPod.GetCurrentStage() + 1 == stage)
    {
      powerPod.NextStage();
    }
    else
      if (powerPod.GetCurrentStage() != stage)
      {
        powerPod.Reset();
      }

  }
}
