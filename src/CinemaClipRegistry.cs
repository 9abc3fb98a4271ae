/*
 * A static list of clip descriptors shared across the program, where adding the same descriptor
 * object twice is ignored. Both lookups scan the whole list and keep the last match, so a later
 * registration with the same type or UI name wins.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public static class CinemaClipRegistry
{
  private static List<CinemaClipDescriptor> mClipDescriptors =
          new List<CinemaClipDescriptor>();

  public static System.Collections.ObjectModel.ReadOnlyCollection<CinemaClipDescriptor> ClipDescriptors {
    get {
      // AsReadOnly wraps the list rather than copying it, so callers see later registrations but
      // cannot add to it.
      return mClipDescriptors.AsReadOnly();
    }
  }

  public static void RegisterClipType(CinemaClipDescriptor descriptor)
  {
    // The descriptor does not override Equals, so this is a reference check. Two separately built
    // descriptors for the same type are both kept.
    if (!mClipDescriptors.Contains(descriptor))
    {
      mClipDescriptors.Add(descriptor);
    }
  }


  public static CinemaClipDescriptor FindDescriptorByType(System.Type type)
  {
    CinemaClipDescriptor descriptor = null;
    for (int i=0; i<mClipDescriptors.Count; ++i)
    {
      CinemaClipDescriptor d = mClipDescriptors[i];
      if (d.ClipType == type)
      {
        descriptor = d;
      }
    }
    return descriptor;
  }


  public static CinemaClipDescriptor FindDescriptorByUiName(string uiName)
  {
    CinemaClipDescriptor descriptor = null;
    for (int i=0; i<mClipDescriptors.Count; ++i)
    {
      CinemaClipDescriptor d = mClipDescriptors[i];
      if (d.UiName == uiName)
      {
        descriptor = d;
      }
    }
    return descriptor;
  }
}
