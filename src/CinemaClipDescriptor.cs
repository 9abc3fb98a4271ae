/*
 * Describes a clip type for the editor; Create stores the type and uses its name as both UI label
 * and tooltip.
 */
using System;
using UnityEngine;


[Serializable]
public class CinemaClipDescriptor
{
  public System.Type ClipType;
  public string UiName;
  public string Tooltip;


  public static CinemaClipDescriptor Create<T>() where T : ICinemaClip
  {
    var d = new CinemaClipDescriptor();
    d.ClipType = typeof(T);
    d.UiName = d.ClipType.ToString();
    d.Tooltip = d.UiName;
    return d;
  }
}
