using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the parent of a group of HealthModifier zones. Of the zones the player stands in, the one
/// with the highest priority gives its health buff to the player; when the player leaves the last
/// one, the buff is cancelled.
/// </summary>
public class HealthModifierManager : MonoBehaviour
{
	private List<HealthModifier> mActiveModifiers = new List<HealthModifier>();
	private HealthModifier mWinner = null;

	public void Add(HealthModifier modifier)
	{
		if (!mActiveModifiers.Contains(modifier))
		{
			mActiveModifiers.Add(modifier);
		}
		UpdateBuff();
	}

	public void Remove(HealthModifier modifier)
	{
		mActiveModifiers.Remove(modifier);
		UpdateBuff();
	}

	private void UpdateBuff()
	{
		HealthModifier winner = null;
		foreach (HealthModifier modifier in mActiveModifiers)
		{
			if (winner == null || modifier.Priority > winner.Priority)
			{
				winner = modifier;
			}
		}
		if (winner == mWinner)
			return;
		mWinner = winner;

		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			player.SendMessage("HealthBuffMessage", winner != null ? winner.HealthParams : null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
