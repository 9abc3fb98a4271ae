/*
 * Builds the decision tree that drives this boss enemy and hands it to the behavior-tree
 * controller, and Unity's RequireComponent attribute makes sure a BossPerceptionController sits on
 * the same object. The root selector tries four branches in order: a parallel that runs event
 * listeners and a hit reaction beside the normal idle, pursue and attack behaviors, then a stunned
 * fallback, a quick-time-event branch, and finally a waiting branch that idles until a resume
 * event. Perception checks gate every branch, and the Bishop actions from ShadowBishopController
 * do the actual moving, attacking and animating.
 */
using UnityEngine;

using Talvavan.BehaviorTree;

/// <summary>
/// Youneed to define all possible enemy behaviors here.  This includes
/// attacks, retreat, search, and death.
/// </summary>

[RequireComponent(typeof(BossPerceptionController))]
public class ShadowBishopAIController : BossAIController 
{
	/// <summary>
	/// The tree is built only here and attached on the last line, so nothing runs until the
	/// controller's Tree is set. Each ProbabilitySelector's weights sum to 1.0: idle 0.1 against
	/// search 0.9, and the attack mixes short/mid/long of 0.5/0.4/0.1, 0.2/0.6/0.2 and 0.1/0.2/0.7
	/// for the short, mid and long distance bands. The bands are tested in the order short, mid,
	/// long, so a target inside the short distance takes the short mix even if it also counts as
	/// mid range. After an attack the boss taunts when the target was hit, and otherwise retreats
	/// under a LimitExecution of 2. The death sequence sits inside the QTE sequence after the QTE
	/// action, so death is reached only when the QTE check and the QTE action both succeed.
	/// </summary>
	protected override void InitBehaviorTree()
	{
		// Note that you can use the standard composites: sequences, selectors, and parallels
		// If you want to have a behavior chosen randomly, use the ProbabilitySelector composite.
		// The ProbabilitySelector requires giving a probability value to each behavior.
		// These probabilities should sum up to 1.0. 
		
		Selector treeRoot = new Selector("Root", BehaviorTreeController, 
			//Interactive Behaviors: Listens for all possible detectable events and overrides any other behavior
			new Parallel("Interactive behaviors with conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
				new Condition("PauseListener", new PauseListener(this), BehaviorTreeController, eStatus.kFailure),
				new Condition("ResumeListener", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
				new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), BehaviorTreeController, eStatus.kFailure),
				new Condition("StunnedListener", new StunnedListener(this), BehaviorTreeController, eStatus.kFailure),
				new Condition("IsTargetDead", new TargetDeadListener(this), BehaviorTreeController, eStatus.kFailure),
				new ShadowBishopController.BishopHitAction(Controller),
			//Primary Behaviors: The root behavior decides if Badguy is alive or dead / waiting or pursuing
			new Selector("Behaviors", BehaviorTreeController,
				// IDLE / SEARCH
				new Selector("Idle selector", BehaviorTreeController,
					new Parallel("Idle With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
						new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController, eStatus.kSuccess),
						new Sequence("Idle Sequence", BehaviorTreeController, true,
							new Condition("Is Waiting", Perception.IsWaiting, eStatus.kFailure),
							new Condition("Is Target Not Visible", Perception.IsTargetVisible, eStatus.kFailure),
							new ProbabilitySelector("Idle or search Selector", BehaviorTreeController,
								new ProbabilityBehavior("Idle", 0.1f, BehaviorTreeController, new LimitExecution("Idle for seconds", 3, BehaviorTreeController, new ShadowBishopController.BishopIdleAction(Controller))),
								new ProbabilityBehavior("Search", 0.9f, BehaviorTreeController, new LimitExecution("Search for seconds", 10, BehaviorTreeController, new ShadowBishopController.BishopSearchForTargetAction(Controller)))
							)
						)
					),
					new Sequence("AI Pausing", BehaviorTreeController, true,
						new Selector("Idle selector", BehaviorTreeController,
							new Condition("Is Waiting", Perception.IsWaiting, eStatus.kSuccess),
							new Condition("Is Target Dead", Perception.IsTargetDead, eStatus.kSuccess)
						),
						new ShadowBishopController.BishopIdleAction(Controller)
					)
				),
				// PURSUE / ATTACK
				new Parallel("Pursue With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
					new Condition("WithinAttackDistanceEvent", new TargetWithinAttackDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
					new Sequence("Pursue", BehaviorTreeController, false,
						new Condition("IsWithinPursueDistance", Perception.IsTargetWithinPursueDistance, eStatus.kSuccess),
						new ShadowBishopController.BishopApproachTargetAction(Controller)
					)
				),
				// ATTACK / RETREAT
				new Parallel("Pursue With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
					new Sequence("Attack sequence", BehaviorTreeController, false,
						new ShadowBishopController.BishopTurnTowardsTargetAction(Controller),
						new Selector("Select attack based on distance", BehaviorTreeController,
							new Sequence("Short attack distance", BehaviorTreeController, false,
								new Condition("IsWithinShortAttackDistance", Perception.IsTargetWithinShortAttackDistance, eStatus.kSuccess),
								new ProbabilitySelector("Select Attack", BehaviorTreeController,
									new ProbabilityBehavior("Short attack", 0.5f, BehaviorTreeController, new ShadowBishopController.BishopAttackShortAction(Controller)),
									new ProbabilityBehavior("Mid attack", 0.4f, BehaviorTreeController, new ShadowBishopController.BishopAttackMidAction(Controller)),
									new ProbabilityBehavior("Long attack", 0.1f, BehaviorTreeController, new ShadowBishopController.BishopAttackLongAction(Controller))
								)
							),
							new Sequence("Mid attack distance", BehaviorTreeController, false,
								new Condition("IsWithinMidAttackDistance", Perception.IsTargetWithinMidAttackDistance, eStatus.kSuccess),
								new ProbabilitySelector("Select Attack", BehaviorTreeController,
									new ProbabilityBehavior("Short attack", 0.2f, BehaviorTreeController, new ShadowBishopController.BishopAttackShortAction(Controller)),
									new ProbabilityBehavior("Mid attack", 0.6f, BehaviorTreeController, new ShadowBishopController.BishopAttackMidAction(Controller)),
									new ProbabilityBehavior("Long attack", 0.2f, BehaviorTreeController, new ShadowBishopController.BishopAttackLongAction(Controller))
								)
							),
							new Sequence("Long attack distance", BehaviorTreeController, false,
								new Condition("IsWithinLongAttackDistance", Perception.IsTargetWithinLongAttackDistance, eStatus.kSuccess),
								new ProbabilitySelector("Select Attack", BehaviorTreeController,
									new ProbabilityBehavior("Short attack", 0.1f, BehaviorTreeController, new ShadowBishopController.BishopAttackShortAction(Controller)),
									new ProbabilityBehavior("Mid attack", 0.2f, BehaviorTreeController, new ShadowBishopController.BishopAttackMidAction(Controller)),
									new ProbabilityBehavior("Long attack", 0.7f, BehaviorTreeController, new ShadowBishopController.BishopAttackLongAction(Controller))
								)
							)
						),
						new Selector("Taunt on hit or idle for three seconds", BehaviorTreeController,
							new Sequence("Taunt on successful hit", BehaviorTreeController, false,
								new Condition("Is Target Hit", Perception.IsTargetHit, eStatus.kSuccess),
								new ShadowBishopController.BishopTauntAction(Controller)
							),
							new LimitExecution("Retreat for seconds", 2, BehaviorTreeController, new ShadowBishopController.BishopRetreatAwayFromTargetAction(Controller))
						)
					)
				)
			)
			),
			//Final Fallback Behavior: Badguy is dead or waiting for some event to resume
			new Sequence("Stunned Sequence", BehaviorTreeController, false,
				new Condition("IsStunned", Perception.IsStunned, eStatus.kSuccess),
				new ShadowBishopController.BishopStunnedAction(Controller)
			),
			new Sequence("QTE", BehaviorTreeController, false,
				new Condition("IsQte", Perception.IsQte, eStatus.kSuccess),
				new ShadowBishopController.BishopQteAction(Controller),
				new Sequence("Death", BehaviorTreeController, false,
					new Condition("IsDead", Perception.IsDead, eStatus.kSuccess),
					new ShadowBishopController.BishopDeathAction(Controller)
				)
			),
			new Sequence("Waiting Sequence", BehaviorTreeController, false,
				new Condition("Need to wait?", Perception.IsWaiting, eStatus.kSuccess),
				new Parallel("Idle With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
						new Condition("Resume Event", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
						new ShadowBishopController.BishopIdleAction(Controller)
				)
			)
		);
		//Attach the behavior tree to the controller
		BehaviorTreeController.Tree = treeRoot;
	}
}
