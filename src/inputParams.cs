/*
 * Bundles one frame of player input into three payloads: the move vector, the attack type with its
 * direction, and the evade direction.
 */
using UnityEngine;

public class inputParams
{
	public class Move
	{
		public Vector3 mInput = Vector3.zero;
	}
	
	public class Attack
	{
		public amiraController.eAttackType mType;
		public Vector3 mDirection = Vector3.zero;
	}
	
	public class Evade
	{
		public Vector3 mDirection = Vector3.zero;
	}
	
	public Move mMove = new Move();			// Button 0
	public Attack mAttack = new Attack();	// Button 1
	public Evade mEvade = new Evade();		// Button 2
}
