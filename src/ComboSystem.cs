/*
 * Picks the next attack for a button press by looking up tables of attack ids. ProcessAttack sorts
 * the current action into idle, moving or turning. Outside an attack, it takes an opening attack
 * from mAttackBranchConnections by button type and that class. During an attack, it takes the
 * follow-up from mAttackConnections by the current attack's id and the button type, unless the
 * input reverses a grounded attack's direction, which uses the turning opening instead. An attack
 * that is still early and interruptable may swap its follow-up for an opening attack. A kNone
 * entry means no attack, and the method then returns false with nextAttack null.
 */
using UnityEngine;

public static class ComboSystem
{
	/// <summary>
	/// Column indices into mAttackBranchConnections; kBranchIdle is 0 by default.
	/// </summary>
	private class AttackBranchTypes
	{
		public static int kBranchIdle;
		public static int kBranchMoving 		= 1;
		public static int kBranchTurning 		= 2;
	}
	
	/// <summary>
	/// Opening attacks: the row is the button type cast from attackParams.mType and the column is
	/// the branch type, so type 0 while moving reads [0,1], kAttackDashForwardBranchWeakA. Row 2
	/// gives kAttack360 from every branch.
	/// </summary>
	private static int[,] mAttackBranchConnections = new int[,]{
				{	amiraController.AttackIds.kAttackForwardBranchWeakA, 			amiraController.AttackIds.kAttackDashForwardBranchWeakA, 		amiraController.AttackIds.kAttackForwardBranchWeakC },
				{	amiraController.AttackIds.kAttackForwardBranchStrongHeavyA, 	amiraController.AttackIds.kAttackDashForwardBranchStrongA, 	amiraController.AttackIds.kAttackDashForwardBranchStrongB },
				{	amiraController.AttackIds.kAttack360, 							amiraController.AttackIds.kAttack360, 						amiraController.AttackIds.kAttack360 }

	};
	
	/// <summary>
	/// Combo follow-ups: the row is the current attack's Id, so rows must stay in attack id order,
	/// and the column is the button type, of which only two columns exist. kNone marks an attack
	/// with no follow-up for that button.
	/// </summary>
	private static int[,] mAttackConnections = new int[,] {
	
				{	amiraController.AttackIds.kAttackForwardBranchWeakB,			amiraController.AttackIds.kAttackForwardBranchWeakE			},
				{	amiraController.AttackIds.kAttackForwardBranchWeakB,			amiraController.AttackIds.kAttackForwardBranchWeakE			},
				{	amiraController.AttackIds.kAttackForwardBranchWeakC,			amiraController.AttackIds.kAttackForwardBranchWeakF			},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kAttackForwardBranchWeakD			},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kAttackBladeSpin					},
				{	amiraController.AttackIds.kAttackForwardBranchStrongB,			amiraController.AttackIds.kAttackForwardBranchStrongC		},
				{	amiraController.AttackIds.kAttackForwardBranchStrongB,			amiraController.AttackIds.kAttackForwardBranchStrongE		},
				{	amiraController.AttackIds.kAttackForwardBranchStrongB,			amiraController.AttackIds.kAttackForwardBranchStrongC		},
				{	amiraController.AttackIds.kAttackForwardBranchStrongC2,			amiraController.AttackIds.kAttackForwardBranchStrongD		},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kAttackForwardBranchStrongD		},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								},
				{	amiraController.AttackIds.kAttackForwardBranchStrongC3,			amiraController.AttackIds.kAttackForwardBranchStrongC		},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kAttackForwardBranchStrongD		},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								},
				
				{	amiraController.AttackIds.kAttackForwardBranchStrongHeavyBFinish,	amiraController.AttackIds.kAttackForwardBranchStrongHeavyB	},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kAttackForwardBranchStrongHeavyC	},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kAttackForwardBranchStrongHeavyC	},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								},
				{	amiraController.AttackIds.kAttackBladeSpinCombo,				amiraController.AttackIds.kNone								},
				{	amiraController.AttackIds.kNone,								amiraController.AttackIds.kNone								}				
				
			};

	public static bool ProcessAttack(BaseAction currentAction, inputParams.Attack attackParams, out amiraController.Attack nextAttack)
	{
		int currentAttackBranchType = AttackBranchTypes.kBranchIdle;
		// Attacks from idle 	: 0
		// Attacks from moving 	: 1
		// Attacks from turning : 2
		
		nextAttack = null;
		int requestedAtttack = -1;
		// The branch class comes from the runtime type of the current action; any other action
		// type keeps the idle column.
		if(currentAction is MoveAction)
		{
			currentAttackBranchType = AttackBranchTypes.kBranchMoving;
		}
		else if(currentAction is TurnAction)
		{
			currentAttackBranchType = AttackBranchTypes.kBranchTurning;
		}
		else if(currentAction is IdleAction)
		{
			currentAttackBranchType = AttackBranchTypes.kBranchIdle;
		}
		
		
		if(currentAction is AttackAction)
		{
			AttackAction attackAction = currentAction as AttackAction;
			// Aerial attacks never count as turning. A negative dot product means the input points
			// more than 90 degrees away from the attack's direction: (1,0,0) against (-1,0,0)
			// gives -1 and turns, while a perpendicular input gives 0 and does not.
			if(attackAction.mAttackData.mAttack.SubType != amiraController.eSubAttackType.kAerialAttack && Vector3.Dot(attackAction.mAttackData.mDirection, attackParams.mDirection) < 0.0f){
				
				currentAttackBranchType = AttackBranchTypes.kBranchTurning;
				
			}
			// A turn skips the combo table and returns the turning opening attack, or false, at
			// once.
			if(currentAttackBranchType == AttackBranchTypes.kBranchTurning)
			{
				requestedAtttack = mAttackBranchConnections[(int)(attackParams.mType), (int)(currentAttackBranchType)];
				if(requestedAtttack != amiraController.AttackIds.kNone)
				{
					nextAttack = amiraController.Attacks[requestedAtttack];
					return true;
				}
				else
				{
					return false;
				}
			}
			
			
			// Follow-up lookup for a press during an attack that is not a turn.
			requestedAtttack = mAttackConnections[attackAction.mAttackData.mAttack.Id, (int)attackParams.mType];
			
		    
			if(requestedAtttack != amiraController.AttackIds.kNone)
			{
				nextAttack = amiraController.Attacks[requestedAtttack];
				
				// An attack still before its kEqual interrupt point lets a valid
				// opening attack override the combo follow-up.
				if(attackAction.Interruptable)
				{
						if(attackAction.InterruptType < BaseAction.eInterruptType.kEqual)
						{
							// The column used here is whichever branch class was set before the
							// AttackAction check.
							requestedAtttack 	= mAttackBranchConnections[(int)(attackParams.mType), (int)(currentAttackBranchType)];
							if(requestedAtttack != amiraController.AttackIds.kNone)
							{
								nextAttack = amiraController.Attacks[requestedAtttack];
								return true;
							}
						}
				}
				
				// When no opening attack applies, the follow-up from the combo table stands.
				return true;
				
			}
			else
			{
				// With no follow-up, only an early interruptable attack can still start an opening
				// attack; otherwise control falls through to return false.
				if(attackAction.Interruptable)
				{
						if(attackAction.InterruptType < BaseAction.eInterruptType.kEqual)
						{
							requestedAtttack 	= mAttackBranchConnections[(int)(attackParams.mType), (int)(currentAttackBranchType)];
							if(requestedAtttack != amiraController.AttackIds.kNone)
							{
								nextAttack = amiraController.Attacks[requestedAtttack];
								return true;
							}
						}
						
				}
			}
		}
		else
		{
			// Not attacking: a plain opening lookup by button type and branch class.
			requestedAtttack = mAttackBranchConnections[(int)(attackParams.mType), (int)(currentAttackBranchType)];
			if(requestedAtttack != amiraController.AttackIds.kNone)
			{
				nextAttack = amiraController.Attacks[requestedAtttack];
				return true;
			}
			else
			{
				return false;
			}
		}
		return false;
	
		
	}
}
