/*
 * Builds the tundra beast's behavior tree from listener conditions, perception checks and
 * TundraBeastController actions, and installs it on the inherited BehaviorTreeController. The root
 * Selector has two children: a Parallel that runs five listeners beside a Behaviors selector, and
 * a Hit Sequence. Behaviors holds an idle selector with idle and pause branches, an engage branch
 * keyed on attack distance and an attack branch keyed on pursue distance. Random choices use
 * ProbabilitySelector nodes with fixed weights, and every listener receives this controller.
 */
using Talvavan.BehaviorTree;



public class TundraBeastAIController : AIController {

	/// <summary>
	/// Only constructs nodes and assigns the tree. Perception must be non-null when this runs,
	/// because its members are read while the nodes are built. Every leaf gets its own action
	/// instance; TundraBeastIdleAction alone is created four times, each time from the inherited
	/// Controller.
	/// </summary>
	protected override void InitBehaviorTree()
	{
		  // In each ProbabilitySelector with several children the weights sum to 1.0. Engage picks
		  // Idle at 0.8 or Special Idle at 0.2. An attack picks Foot Tramp or Head Butt at 0.5
		  // each. The non-attacking side of Attack Parallel picks Idle at 0.7 or Special Idle at
		  // 0.3. The first idle selector has a single Idle child weighted 0.1. The Attack sequence
		  // needs both attack distance and a running target before choosing an attack, and it is
		  // listed ahead of the idle pick. The Hit Sequence runs IsHit, the hit action, IsDead and
		  // then the death action, in that order.
		  Selector root = new Selector("Root", BehaviorTreeController,
          new Parallel("Interactive behaviors with conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
         new Condition("DamageListener", new DamageListener(this), BehaviorTreeController, eStatus.kFailure),
         new Condition("TargetNotVisibleListener", new TargetNotVisibleListener(this), BehaviorTreeController, eStatus.kFailure),
         new Condition("PauseListener", new PauseListener(this), BehaviorTreeController, eStatus.kFailure),
         new Condition("ResumeListener", new ResumeListener(this), BehaviorTreeController, eStatus.kFailure),
         new Condition("TargetDeadListener", new TargetDeadListener(this), BehaviorTreeController, eStatus.kFailure),
         new Selector("Behaviors", BehaviorTreeController,
          new Selector("Idle selector", BehaviorTreeController,                        
            new Parallel("Idle With Conditions", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,
                         new Condition("TargetVisibleListener", new TargetVisibleListener(this), BehaviorTreeController, eStatus.kSuccess),
                         new Sequence("Idle Sequence", BehaviorTreeController, true,
                                          new Condition("Is Waiting", Perception.IsWaiting, eStatus.kFailure),
                                          new Condition("Is Target Not Visible", Perception.IsTargetVisible, eStatus.kFailure),
                                          new ProbabilitySelector("Idle or search Selector", BehaviorTreeController,
                                                                  new ProbabilityBehavior("Idle", 0.1f, BehaviorTreeController, new TundraBeastController.TundraBeastIdleAction(Controller))                                                                                                                                    
                                                                                                       
                         ))),
           new Sequence("AI Pausing", BehaviorTreeController, true,
                        new Selector("Idle selector", BehaviorTreeController,
                                      new Condition("Is Waiting", Perception.IsWaiting, eStatus.kSuccess),
                                      new Condition("Is Target Dead", Perception.IsTargetDead, eStatus.kSuccess)),
                        new TundraBeastController.TundraBeastIdleAction(Controller))),                                                   
         new Parallel("Engage Parallel", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete, 
                        new Condition("Within Pursue Distance Event", new TargetWithinAttackDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
                        new Sequence("attack if we are at attack distance", BehaviorTreeController, false,
                                     new Condition("Is Within Attack Distance", Perception.IsTargetWithinAttackDistance, eStatus.kFailure),
                                     new ProbabilitySelector("Select Idle or special idle", BehaviorTreeController,
                                              new ProbabilityBehavior("Idle", 0.8f, BehaviorTreeController, new TundraBeastController.TundraBeastIdleAction(Controller)),
                                              new ProbabilityBehavior("Special Idle", 0.2f, BehaviorTreeController, new TundraBeastController.TundraBeastSpecialIdleAction(Controller))))
                    ),
         new Parallel("Attack Parallel", BehaviorTreeController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kOneComplete,                      
                        new Condition("Within Pursue Distance Event", new TargetWithinPursueDistanceListener(this), BehaviorTreeController, eStatus.kFailure),
                        new Selector("Attack if scared else idle", BehaviorTreeController,
                                      new Sequence("Attack", BehaviorTreeController, false,
                                                   new Condition("Is Within Attack Distance", Perception.IsTargetWithinAttackDistance, eStatus.kSuccess),
                                                   new Condition("Is Target Running and scaring me", Perception.IsTargetRunning, eStatus.kSuccess),
                                                   new ProbabilitySelector("Select wether to attack or retreat", BehaviorTreeController,
                                                            new ProbabilityBehavior("Attack Foot Tramp", 0.5f, BehaviorTreeController, new TundraBeastController.TundraBeastFootTrampAttackAction(Controller)),
                                                            new ProbabilityBehavior("Attack Head Butt", 0.5f, BehaviorTreeController, new TundraBeastController.TundraBeastHeadButtAttackAction(Controller))
                                                            )
                                                   ),
									  new ProbabilitySelector("Select Idle or special idle", BehaviorTreeController,
                                                            new ProbabilityBehavior("Idle", 0.7f, BehaviorTreeController, new TundraBeastController.TundraBeastIdleAction(Controller)),
                                                            new ProbabilityBehavior("Special Idle", 0.3f, BehaviorTreeController, new TundraBeastController.TundraBeastSpecialIdleAction(Controller))
                                                           )                 
                                     )                                                                
                    )                                                                                               
            )),
           new Sequence("Hit Sequence", BehaviorTreeController, false,
                        new Condition("IsHit", Perception.IsHit, eStatus.kSuccess),
                        new TundraBeastController.TundraBeastHitAction(Controller),
                        new Condition("IsDead", Perception.IsDead, eStatus.kSuccess),
                        new TundraBeastController.TundraBeastDeathAction(Controller)                        
          ));

		
		// Assigning the root here is the only step that makes the tree reachable; this class keeps
		// no other reference to the nodes built above.
		BehaviorTreeController.Tree = root;
	}


}
