/*
 * Builds the decision tree for the Lady Tombre boss and hands it to BehaviorTreeController. Leaf
 * actions are LadyTombreController action objects bound to Controller. Tests either call
 * Perception methods bound as ConditionFn delegates or use AIController listeners bound to this
 * instance. The root tries four branches in a fixed order. The first is the interactive branch,
 * which covers listeners, hit reaction, idle or search, pursuit, health-tiered attacks and taunts.
 * Then come stunned, QTE followed by death, and waiting. InitBehaviorTree is an override, so the
 * base class decides when it runs, and Perception must be non-null by then because its methods are
 * bound as delegates.
 */
using UnityEngine;

/// <summary>
/// Unity adds a BossPerceptionController to the GameObject when this component is added, and keeps
/// it from being removed while this component remains.
/// </summary>
[RequireComponent(typeof(BossPerceptionController))]
public class LadyTombreAIController : BossAIController
{
	#region PROTECTED_METHODS
	
	/// <summary>
	/// The two combo sequences are built first so the tree below can reference them.
	/// dualSwingSequence chains two Swing3x actions and tripSwingSequence chains three; the labels
	/// are display strings only, and the counts come from the arrays. tripSwingSequence appears
	/// only in the low-health attack pool, at weight 0.3. dualSwingSequence appears only in the
	/// mid-health pool, at 0.2. The high-health pool uses a single Swing3x action at 0.1 instead.
	/// Each sequence is one instance referenced from one place, so changing its children affects
	/// only that tier.
	/// </summary>
	protected override void InitBehaviorTree()
	{
		// Double Swing (behavior node wrappers)
		Talvavan.BehaviorTree.Sequence dualSwingSequence =
			new Talvavan.BehaviorTree.Sequence("Double Swing 3x", BehaviorTreeController, false, new Talvavan.BehaviorTree.Behavior[] {
			new LadyTombreController.LadyTombreAttackSwing3xAction(Controller),
			new LadyTombreController.LadyTombreAttackSwing3xAction(Controller),
		});

		// Triple Swing (behavior node wrappers)
		Talvavan.BehaviorTree.Sequence tripSwingSequence =
			new Talvavan.BehaviorTree.Sequence("Triple Swing 3x", BehaviorTreeController, false, new Talvavan.BehaviorTree.Behavior[] {
			new LadyTombreController.LadyTombreAttackSwing3xAction(Controller),
			new LadyTombreController.LadyTombreAttackSwing3xAction(Controller),
			new LadyTombreController.LadyTombreAttackSwing3xAction(Controller),
		});
		
		// The root's children are listed in this order: the interactive Parallel, then Stunned,
		// then QTE, then Waiting. In the QTE sequence, the Death sequence comes after the QTE
		// action. In the interactive branch, the four listeners sit beside the hit action and the
		// Behaviors selector, under policies kOneFail and kOneComplete. Behaviors lists idle or
		// search first, then pursuit within pursue distance, then attack within attack distance.
		// Idle or search picks idle at 0.1, limited to 3 seconds, or search at 0.9, limited to 10
		// seconds. Attack tiers test low, then mid, then high health. The low-health weights 0.2,
		// 0.2, 0.1, 0.3 and 0.2 sum to 1.0. The taunt step needs IsTargetHit or
		// IsTargetKnockdowned to succeed.
		Talvavan.BehaviorTree.Selector selectorRoot =
			new Talvavan.BehaviorTree.Selector("Root", BehaviorTreeController, new Talvavan.BehaviorTree.Behavior[] {
			
			// Normal Events with Conditions
			new Talvavan.BehaviorTree.Parallel("Interactive behaviors with conditions", BehaviorTreeController,
			                                   Talvavan.BehaviorTree.Parallel.eFailurePolicy.kOneFail,
			                                   Talvavan.BehaviorTree.Parallel.eCompletionPolicy.kOneComplete,
			                                   new Talvavan.BehaviorTree.Behavior[] {
				new Talvavan.BehaviorTree.Condition("PauseListener",
				                                    new AIController.PauseListener(this),
				                                    BehaviorTreeController, 
				                                    Talvavan.BehaviorTree.eStatus.kFailure),
				new Talvavan.BehaviorTree.Condition("ResumeListener",
				                                    new AIController.ResumeListener(this),
				                                    BehaviorTreeController, 
				                                    Talvavan.BehaviorTree.eStatus.kFailure),
				new Talvavan.BehaviorTree.Condition("TargetNotVisibleListener",
				                                    new AIController.TargetNotVisibleListener(this),
				                                    BehaviorTreeController,
				                                    Talvavan.BehaviorTree.eStatus.kFailure),
				new Talvavan.BehaviorTree.Condition("StunnedListener",
				                                    new AIController.StunnedListener(this),
				                                    BehaviorTreeController,
				                                    Talvavan.BehaviorTree.eStatus.kFailure),
				new LadyTombreController.LadyTombreHitAction(Controller),
				new Talvavan.BehaviorTree.Selector("Behaviors", BehaviorTreeController,
				                                   new Talvavan.BehaviorTree.Behavior[] {
					new Talvavan.BehaviorTree.Selector("Idle selector", BehaviorTreeController,
					                                   new Talvavan.BehaviorTree.Behavior[] {
						new Talvavan.BehaviorTree.Parallel("Idle With Conditions", BehaviorTreeController,
						                                   Talvavan.BehaviorTree.Parallel.eFailurePolicy.kOneFail,
						                                   Talvavan.BehaviorTree.Parallel.eCompletionPolicy.kOneComplete,
						                                   new Talvavan.BehaviorTree.Behavior[] {
							new Talvavan.BehaviorTree.Condition("TargetVisibleListener",
							                                    new AIController.TargetVisibleListener(this),
							                                    BehaviorTreeController, 
							                                    Talvavan.BehaviorTree.eStatus.kSuccess),
							new Talvavan.BehaviorTree.Sequence("Idle Sequence", BehaviorTreeController,
							                                   true, new Talvavan.BehaviorTree.Behavior[] {
								new Talvavan.BehaviorTree.Condition("Is Waiting",
								                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsWaiting),
								                                    Talvavan.BehaviorTree.eStatus.kFailure),
								new Talvavan.BehaviorTree.Condition("Is Target Not Visible",
								                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsTargetVisible),
								                                    Talvavan.BehaviorTree.eStatus.kFailure),
								new Talvavan.BehaviorTree.ProbabilitySelector("Idle or search Selector", BehaviorTreeController, new Talvavan.BehaviorTree.ProbabilityBehavior[] {
									new Talvavan.BehaviorTree.ProbabilityBehavior("Idle", 0.1f, BehaviorTreeController, 
									new Talvavan.BehaviorTree.LimitExecution("Idle for seconds", 3f, BehaviorTreeController, 
									new LadyTombreController.LadyTombreIdleAction(Controller))),
									
									new Talvavan.BehaviorTree.ProbabilityBehavior("Search", 0.9f, BehaviorTreeController, 
									new Talvavan.BehaviorTree.LimitExecution("Search for seconds", 10f, BehaviorTreeController, 
									new LadyTombreController.LadyTombreSearchForTargetAction(Controller))),
								}),	
							}),
						}),
						new Talvavan.BehaviorTree.Sequence("AI Pausing", BehaviorTreeController, 
						                                   true, new Talvavan.BehaviorTree.Behavior[] {
							new Talvavan.BehaviorTree.Selector("Idle selector", BehaviorTreeController,
							                                   new Talvavan.BehaviorTree.Behavior[] {
								new Talvavan.BehaviorTree.Condition("Is Waiting",
								                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsWaiting),
								                                    Talvavan.BehaviorTree.eStatus.kSuccess),
								new Talvavan.BehaviorTree.Condition("Is Target Dead",
								                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsTargetDead),
								                                    Talvavan.BehaviorTree.eStatus.kSuccess),
							}),
							new LadyTombreController.LadyTombreDanceAction(Controller),
						}),
					}),
					new Talvavan.BehaviorTree.Parallel("Pursue With Conditions", BehaviorTreeController,
					                                   Talvavan.BehaviorTree.Parallel.eFailurePolicy.kOneFail,
					                                   Talvavan.BehaviorTree.Parallel.eCompletionPolicy.kOneComplete,
					                                   new Talvavan.BehaviorTree.Behavior[] {
						new Talvavan.BehaviorTree.Sequence("Pursue", BehaviorTreeController,
						                                   true, new Talvavan.BehaviorTree.Behavior[] {
							new Talvavan.BehaviorTree.Condition("IsWithinPursueDistance",
							                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsTargetWithinPursueDistance),
							                                    Talvavan.BehaviorTree.eStatus.kSuccess),
							new LadyTombreController.LadyTombreApproachTargetAction(Controller),
						}),
					}),
					new Talvavan.BehaviorTree.Parallel("Pursue With Conditions", BehaviorTreeController,
					                                   Talvavan.BehaviorTree.Parallel.eFailurePolicy.kOneFail,
					                                   Talvavan.BehaviorTree.Parallel.eCompletionPolicy.kOneComplete,
					                                   new Talvavan.BehaviorTree.Behavior[] {
						new Talvavan.BehaviorTree.Sequence("Attack sequence", BehaviorTreeController,
						                                   false, new Talvavan.BehaviorTree.Behavior[] {
							new Talvavan.BehaviorTree.Condition("IsWithinAttackDistance",
							                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsTargetWithinAttackDistance),
							                                    Talvavan.BehaviorTree.eStatus.kSuccess),
							new Talvavan.BehaviorTree.Selector("Select attack based on health", BehaviorTreeController, new Talvavan.BehaviorTree.Behavior[] {
								new Talvavan.BehaviorTree.Sequence("Short attack distance", BehaviorTreeController, false, new Talvavan.BehaviorTree.Behavior[] {
									new Talvavan.BehaviorTree.Condition("Tier 3 agrresion on Low Health",
									                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsLowHealth),
									                                    Talvavan.BehaviorTree.eStatus.kSuccess),
									new Talvavan.BehaviorTree.ProbabilitySelector("Select Attack", BehaviorTreeController, new Talvavan.BehaviorTree.ProbabilityBehavior[] {
										new Talvavan.BehaviorTree.ProbabilityBehavior("Swing attack", 0.2f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackSwingAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("Jab attack", 0.2f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackJabAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("HeadStab attack", 0.1f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackHeadStabAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("Triple Swing 3x attack", 0.3f, BehaviorTreeController, tripSwingSequence),
										new Talvavan.BehaviorTree.ProbabilityBehavior("EchoWake 3x attack", 0.2f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackEchoWake3xAction(Controller)),
									}),
								}),
						
								new Talvavan.BehaviorTree.Sequence("Mid attack distance", BehaviorTreeController, false, new Talvavan.BehaviorTree.Behavior[] {
									new Talvavan.BehaviorTree.Condition("Tier 2 agrresion on Mid Health",
									                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsMidHealth),
									                                    Talvavan.BehaviorTree.eStatus.kSuccess),
									new Talvavan.BehaviorTree.ProbabilitySelector("Select Attack", BehaviorTreeController, new Talvavan.BehaviorTree.ProbabilityBehavior[] {
										new Talvavan.BehaviorTree.ProbabilityBehavior("Jab attack", 0.3f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackJabAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("EchoWake attack", 0.2f, BehaviorTreeController,  new LadyTombreController.LadyTombreAttackEchoWakeAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("HeadStab attack", 0.2f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackHeadStabAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("Swing 3x attack", 0.2f, BehaviorTreeController, dualSwingSequence),
										new Talvavan.BehaviorTree.ProbabilityBehavior("EchoWake 3x attack", 0.2f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackEchoWake3xAction(Controller)),
									}),
								}),
						
								new Talvavan.BehaviorTree.Sequence("Long attack distance", BehaviorTreeController, false, new Talvavan.BehaviorTree.Behavior[] {
									new Talvavan.BehaviorTree.Condition("Tier 1 agrresion on High Health",
									                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsHighHealth),
									                                    Talvavan.BehaviorTree.eStatus.kSuccess),
									new Talvavan.BehaviorTree.ProbabilitySelector("Select Attack", BehaviorTreeController, new Talvavan.BehaviorTree.ProbabilityBehavior[] {
										new Talvavan.BehaviorTree.ProbabilityBehavior("Swing attack", 0.2f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackSwingAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("Jab attack", 0.2f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackJabAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("EchoWake attack", 0.2f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackEchoWakeAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("HeadStab attack", 0.3f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackHeadStabAction(Controller)),
										new Talvavan.BehaviorTree.ProbabilityBehavior("Swing 3x attack", 0.1f, BehaviorTreeController, new LadyTombreController.LadyTombreAttackSwing3xAction(Controller)),
									}),
								}),
							}),
							
							new Talvavan.BehaviorTree.Selector("Taunt on hit or idle for three seconds", BehaviorTreeController,
							                                   new Talvavan.BehaviorTree.Behavior[] {
								new Talvavan.BehaviorTree.Sequence("Taunt on successful hit", BehaviorTreeController, false, new Talvavan.BehaviorTree.Behavior[] {
									new Talvavan.BehaviorTree.Selector("Taunt selector", BehaviorTreeController,
									                                   new Talvavan.BehaviorTree.Behavior[] {
										new Talvavan.BehaviorTree.Condition("Is Target Hit",
										                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsTargetHit),
										                                    Talvavan.BehaviorTree.eStatus.kSuccess),
										new Talvavan.BehaviorTree.Condition("Is Target Knockdowned",
										                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsTargetKnockdowned),
										                                    Talvavan.BehaviorTree.eStatus.kSuccess),
									}),
									new LadyTombreController.LadyTombreTauntAction(Controller),
								}),	
							}),
						}),
					}),
				}),
			}),
			// Stunned Sequence
			new Talvavan.BehaviorTree.Sequence("Stunned Sequence", BehaviorTreeController,
			                                   false, new Talvavan.BehaviorTree.Behavior[] {
				
				new Talvavan.BehaviorTree.Condition("IsStunned",
				                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsStunned),
				                                    Talvavan.BehaviorTree.eStatus.kSuccess),
				new LadyTombreController.LadyTombreStunnedAction(Controller),
			}),
			// QTE Sequence
			new Talvavan.BehaviorTree.Sequence("QTE", BehaviorTreeController,
			    false, new Talvavan.BehaviorTree.Behavior[] {
				
				new Talvavan.BehaviorTree.Condition("IsQte",
				    new Talvavan.BehaviorTree.ConditionFn(Perception.IsQte),
				    Talvavan.BehaviorTree.eStatus.kSuccess),
				new LadyTombreController.LadyTombreQteAction(Controller),

				new Talvavan.BehaviorTree.Sequence("Death", BehaviorTreeController,
				    false, new Talvavan.BehaviorTree.Behavior[] {
					new Talvavan.BehaviorTree.Condition("IsDead",
				  	    new Talvavan.BehaviorTree.ConditionFn(Perception.IsDead),
					    Talvavan.BehaviorTree.eStatus.kSuccess),
					new LadyTombreController.LadyTombreDeathAction(Controller),
				}),
					
			}),
			// Waiting Sequence
			new Talvavan.BehaviorTree.Sequence("Waiting Sequence", BehaviorTreeController,
			                                   false, new Talvavan.BehaviorTree.Behavior[] {
				new Talvavan.BehaviorTree.Condition("Need to wait?",
				                                    new Talvavan.BehaviorTree.ConditionFn(Perception.IsWaiting),
				                                    Talvavan.BehaviorTree.eStatus.kSuccess),
				new Talvavan.BehaviorTree.Parallel("Idle With Conditions", BehaviorTreeController,
				                                   Talvavan.BehaviorTree.Parallel.eFailurePolicy.kOneFail,
				                                   Talvavan.BehaviorTree.Parallel.eCompletionPolicy.kOneComplete,
				                                   new Talvavan.BehaviorTree.Behavior[] {
					new Talvavan.BehaviorTree.Condition("Resume Event",
					                                    new AIController.ResumeListener(this),
					                                    BehaviorTreeController, 
					                                    Talvavan.BehaviorTree.eStatus.kFailure),
					new LadyTombreController.LadyTombreIdleAction(Controller),
				}),
			}),
		});
		
		// Every node above was given this same BehaviorTreeController and is reachable only
		// through selectorRoot, so this assignment is what puts the tree in use.
		BehaviorTreeController.Tree = selectorRoot;
	}
	#endregion
}
