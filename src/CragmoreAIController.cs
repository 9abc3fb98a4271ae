/*
 * Builds the boss's behavior tree and installs it on BehaviorTreeController. The root selector
 * tries four branches in order: a parallel that runs event listeners, the hit reaction and the
 * normal behaviors side by side, then the stunned, QTE and waiting sequences. Normal behaviors
 * fall through idle, pursuit and attack. An attack is chosen by health tier with weighted picks,
 * and a taunt can follow if the target was hit or knocked down. Conditions read the inherited
 * Perception member and actions are built with the inherited Controller member.
 */
using Talvavan.BehaviorTree;
using UnityEngine;

/// <summary>
/// Unity adds a BossPerceptionController whenever this component is attached, so the object always
/// carries one.
/// </summary>
[RequireComponent(typeof(BossPerceptionController))]
public class CragmoreAIController : BossAIController
{
	/// <summary>
	/// Each call constructs a new node graph. The listener conditions are given this controller.
	/// Actions such as CragmoreIdleAction and CragmoreGetIntoEngageFormationAction get a separate
	/// instance at every place they appear; the combo below is the exception.
	/// </summary>
	protected override void InitBehaviorTree()
	{
		// The combo runs AttackFootStompAction and then AttackSwordSwipeAction as one sequence.
		// The same instance is the 'Sword Swipe attack' entry at tier 3 and the 'Foot Stomp
		// attack' entry at tier 2, so changing it changes both tiers; tier 1 uses a separate foot
		// stomp action instead.
		Sequence footStompSwordSwipe = new Sequence("Foot Stop Sword Swipe Combo", BehaviorTreeController, false,
			new CragmoreController.AttackFootStompAction(Controller),new CragmoreController.AttackSwordSwipeAction(Controller));
			
		// Attack tiers are tried in order: low, then mid, then high health, with the
		// engage-formation action as the selector's last child. In each ProbabilitySelector the
		// weights add up to 1.0. Tier 3 gives 0.3, 0.2, 0.2 and 0.3. Tier 2 gives 0.2 to each of
		// five attacks. Tier 1 gives Fire Breath 0.0, Sword Chop and Sword Swipe 0.3 each, and
		// Foot Stomp and Wing Spawn 0.2 each. Only tier 3 offers WingSpawn3x. The Death sequence
		// is the last child of the QTE sequence, after the QTE condition and action.
		Selector root = new Selector("Root", BehaviorTreeController, 
			new Parallel("Interactive behaviors with conditions", BehaviorTreeController,
				Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
				new Condition("PauseListener", new PauseListener(this), BehaviorTreeController, eStatus.kFailure), 
				new Condition("ResumeListener", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
				new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), BehaviorTreeController, eStatus.kFailure),
				new Condition("StunnedListener", new StunnedListener(this), BehaviorTreeController, eStatus.kFailure),
				new CragmoreController.CragmoreHitAction(Controller),
				new Selector("Behaviors", BehaviorTreeController, 
					new Selector("Idle selector", BehaviorTreeController, 
						new Parallel("Idle With Conditions", BehaviorTreeController,
							Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
							new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController, eStatus.kSuccess), 
							new Sequence("Idle Sequence", BehaviorTreeController, true,
								new Condition("Is Waiting", Perception.IsWaiting, eStatus.kFailure), 
								new Condition("Is Target Not Visible", Perception.IsTargetVisible, eStatus.kFailure), 
								new CragmoreController.CragmoreIdleAction(Controller))
							),
						new Sequence("AI Pausing", BehaviorTreeController, true,
							new Selector("Idle selector", BehaviorTreeController, 
								new Condition("Is Waiting", Perception.IsWaiting, eStatus.kSuccess), 
								new Condition("Is Target Dead", Perception.IsTargetDead, eStatus.kSuccess)), 
							new CragmoreController.CragmoreIdleAction(Controller))
						),
					new Parallel("Pursue With Conditions", BehaviorTreeController,
						Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete, 
						new Sequence("Pursue", BehaviorTreeController, false, 
							new Condition("IsWithinPursueDistance", Perception.IsTargetWithinPursueDistance, eStatus.kSuccess), 
							new CragmoreController.CragmoreGetIntoEngageFormationAction(Controller))
						),
					new Parallel("Pursue With Conditions", BehaviorTreeController,
						Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete, 
						new Sequence("Attack sequence", BehaviorTreeController, false, 
							new CragmoreController.CragmoreTurnTowardsTargetAction(Controller), 
							new Selector("Select attack behavior", BehaviorTreeController, 
						        new Sequence("Normal attack sequence", BehaviorTreeController, false,
							        new Selector("Select attack based on distance", BehaviorTreeController,
							            new Sequence("Tier 3 attack distance", BehaviorTreeController, false, 
								            new Condition("Tier 3 agrresion on Low Health", Perception.IsLowHealth, eStatus.kSuccess),
								            new ProbabilitySelector("Select Attack", BehaviorTreeController,
									            new ProbabilityBehavior("Fire Breath attack", 0.3f,BehaviorTreeController, new CragmoreController.AttackFireBreatheAction(Controller)),
									            new ProbabilityBehavior("Sword Chop attack", 0.2f,BehaviorTreeController, new CragmoreController.AttackSwordChopAction(Controller)),
									            new ProbabilityBehavior("Sword Swipe attack", 0.2f,BehaviorTreeController, footStompSwordSwipe),
									            new ProbabilityBehavior("Wing Spawn 3x attack", 0.3f,BehaviorTreeController, new CragmoreController.AttackWingSpawn3xAction(Controller))
								            )
							            ),
							            new Sequence("Tier 2 attack", BehaviorTreeController, false, 
								            new Condition("Tier 2 agrresion on Mid Health", Perception.IsMidHealth, eStatus.kSuccess),
								            new ProbabilitySelector("Select Attack", BehaviorTreeController,
									            new ProbabilityBehavior("Fire Breath attack", 0.2f,BehaviorTreeController, new CragmoreController.AttackFireBreatheAction(Controller)),
									            new ProbabilityBehavior("Foot Stomp attack", 0.2f,BehaviorTreeController, footStompSwordSwipe),
									            new ProbabilityBehavior("Sword Chop attack", 0.2f,BehaviorTreeController, new CragmoreController.AttackSwordChopAction(Controller)),
									            new ProbabilityBehavior("Sword Swipe attack", 0.2f,BehaviorTreeController, new CragmoreController.AttackSwordSwipeAction(Controller)),
									            new ProbabilityBehavior("Wing Spawn attack", 0.2f,BehaviorTreeController, new CragmoreController.AttackWingSpawnAction(Controller))
								            )
							            ),
							            new Sequence("Tier 1 attack", BehaviorTreeController, false, 
								            new Condition("Tier 1 agrresion on High Health", Perception.IsHighHealth, eStatus.kSuccess),
								            new ProbabilitySelector("Select Attack", BehaviorTreeController,
									            new ProbabilityBehavior("Fire Breath attack", 0.0f,BehaviorTreeController, new CragmoreController.AttackFireBreatheAction(Controller)),
									            new ProbabilityBehavior("Foot Stomp attack", 0.2f,BehaviorTreeController, new CragmoreController.AttackFootStompAction(Controller)),
									            new ProbabilityBehavior("Sword Chop attack", 0.3f,BehaviorTreeController, new CragmoreController.AttackSwordChopAction(Controller)),
									            new ProbabilityBehavior("Sword Swipe attack", 0.3f,BehaviorTreeController, new CragmoreController.AttackSwordSwipeAction(Controller)),
									            new ProbabilityBehavior("Wing Spawn attack", 0.2f,BehaviorTreeController, new CragmoreController.AttackWingSpawnAction(Controller))
								            )
							            ),
							            new CragmoreController.CragmoreGetIntoEngageFormationAction(Controller)
						            ),
						            new Sequence("Taunt on successful hit", BehaviorTreeController, false,
						                new Selector("Taunt selector", BehaviorTreeController, 
							                new Condition("Is Target Hit", Perception.IsTargetHit, eStatus.kSuccess), 
							                new Condition("Is Target Knockdowned", Perception.IsTargetKnockdowned, eStatus.kSuccess)), 
							            new CragmoreController.CragmoreTauntAction(Controller)
						            ))))))),
				new Sequence("Stunned Sequence", BehaviorTreeController, false, 
					new Condition("IsStunned",Perception.IsStunned, eStatus.kSuccess),
					new CragmoreController.CragmoreStunnedAction(Controller),
					new CragmoreController.CragmoreGetIntoEngageFormationAction(Controller)),
				new Sequence("QTE", BehaviorTreeController, false, 
					new Condition("IsQte",Perception.IsQte, eStatus.kSuccess),
					new CragmoreController.CragmoreQteAction(Controller),
					new Sequence("Death", BehaviorTreeController ,false, 
					             new Condition("IsDead",Perception.IsDead, eStatus.kSuccess),
					             new CragmoreController.CragmoreDeathAction(Controller))
					),
				new Sequence("Waiting Sequence", BehaviorTreeController, false, 
				             new Condition("Need to wait?", Perception.IsWaiting, eStatus.kSuccess), 
				             new Parallel("Idle With Conditions", BehaviorTreeController,
						     Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
						     new Condition("Resume Event", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure), 
						     new CragmoreController.CragmoreIdleAction(Controller)))
			);

		// Installing root is the method's only effect beyond building nodes, so none of the nodes
		// above take part until this line runs.
		BehaviorTreeController.Tree = root; 

	}
}
