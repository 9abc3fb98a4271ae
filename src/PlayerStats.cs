/*
 * Shared movement constants; mGravity is read by the evade and move actions to get a per-frame
 * fall step.
 */
using UnityEngine;

public class playerStats
{
	public const float mWalkSpeed = 3.5f;
	public const float mRunSpeed = 7.5f;
    public const float mTurnSpeed = 8f;
    public const float mEvadeTurnSpeed = 6f;
    public const float mRunRadius = 5.25f;
    public const float mInvulnerableDuration = 2f;
    public const float mGravity = -9.8f;
}
