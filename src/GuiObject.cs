using System;
using UnityEngine;

using float2 = UnityEngine.Vector2;
using float2x2 = UnityEngine.Matrix4x4;
using float4 = UnityEngine.Color;


/// <summary>
/// Monobehaviour, because we need to access things like game object and Find in specific sub classes.
/// </summary>
[System.Serializable]
public class GuiObject : MonoBehaviour
{
}
