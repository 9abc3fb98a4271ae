/*
 * Builds the behavior tree for a boss with the Talvavan.BehaviorTree node types and installs it on
 * the inherited BehaviorTreeController. Perception queries drive the branch choices, and the
 * actions run on Controller. A root selector tries an interactive branch first and then stun, QTE
 * and waiting branches. The interactive branch runs listener conditions and a hit action in
 * parallel with idle, pause, stamina recharge, pursuit and attack behaviors. Attacks are picked by
 * health tier and then by weighted chance. Three subtrees are built first so that several places
 * in the tree can share them.
 */
using UnityEngine;
using System;
using Talvavan.BehaviorTree;

/// <summary>
/// The attribute only requires the base BossPerceptionController; the cast in Perception below
/// needs the attached perception to be the WarlordFrorePerceptionController subtype.
/// </summary>
[RequireComponent (typeof(BossPerceptionController))]
public class WarlordFroreAIController : BossAIController {
  /// <summary>
  /// This hides the base Perception with the more specific type. Callers holding a BossAIController
  /// reference still see the base property.
  /// </summary>
  public new WarlordFrorePerceptionController Perception {
    get {
      // The `as` cast yields null instead of throwing when the perception is of another type, and
      // InitBehaviorTree would then fail when it reads any Perception member.
      return base.Perception as WarlordFrorePerceptionController;
    }
  }

  /// <summary>
  /// Perception and Controller are read here, when the tree is built, so both must be available by
  /// the time this override runs. All nodes receive the same BehaviorTreeController.
  /// </summary>
  protected override void InitBehaviorTree() {
    // Chooses a dash length by trying short, then mid, then long distance in that order, so the
    // first condition that holds wins. A target within short distance gets the short dash even if
    // it also counts as within mid distance. The same selector instance is placed inside both beam
    // sequences and in every health tier's dash entry, so any state the node keeps is shared
    // across all those positions.
    Selector dashAttackSel = new Selector(
        "Select a dash based on the distance to the player",
        BehaviorTreeController,
        new Sequence(
          "Short Dash",
          BehaviorTreeController,
          false,
          new Condition("Within Short Distance",
            Perception.IsTargetWithinShortAttackDistance,
            eStatus.kSuccess),
          new WarlordFroreController.AttackDashShortAction(Controller)),
        new Sequence(
          "Mid Dash",
          BehaviorTreeController,
          false,
          new Condition("Within Mid Distance",
            Perception.IsTargetWithinMidAttackDistance,
            eStatus.kSuccess),
          new WarlordFroreController.AttackDashMidAction(Controller)),
        new Sequence(
          "Long Dash",
          BehaviorTreeController,
          false,
          new Condition("Within Long Distance",
            Perception.IsTargetWithinLongAttackDistance,
            eStatus.kSuccess),
          new WarlordFroreController.AttackDashLongAction(Controller))
        );
    // Runs the beam attack, then continues to a dash only when Perception reports the target was
    // hit. If the hit check does not pass, the sequence stops before dashing. It is reused as the
    // low-health and mid-health "Jump Combo" entry and as the fallback "Beam Attack" entry.
    Sequence jumpAndBeam = new Sequence(
        "Beam and attack if enemy hit",
        BehaviorTreeController,
        false,// Reset Index
        new WarlordFroreController.AttackBeamAction(Controller),
        new Condition("Is target hit?",
          Perception.IsTargetHit,
          eStatus.kSuccess),
        dashAttackSel
        );
    // Same shape as jumpAndBeam, but it opens with the jump-beam combo action. It shares the dash
    // selector and also carries the same display name, so only the variable tells the two apart.
    Sequence jumpBeamComboInstead = new Sequence(
        "Beam and attack if enemy hit",
        BehaviorTreeController,
        false,// Reset Index
        new WarlordFroreController.AttackJumpBeamComboAction(Controller),
        new Condition("Is target hit?",
          Perception.IsTargetHit,
          eStatus.kSuccess),
        dashAttackSel
        );
    // The root tries its children in order: the interactive parallel, then stun, then QTE, then
    // waiting. In the interactive parallel, the listener conditions run beside the hit action and
    // the behavior selector, under the kOneFail and kOneComplete policies. Within "Behaviors" the
    // order is idle, pausing when waiting or the target is dead, stamina recharge (recharging, or
    // a floor stab if that fails), pursuit, and attacking. The attack branch picks a weighted
    // attack by tier: low health 0.25 each across four, mid health 0.2 for four and 0.1 for three,
    // high health 0.1 and then 0.3 for three.
    Selector Root = new Selector(
        "Root",
        BehaviorTreeController,
        new Parallel(
          "Interactive behaviors with conditions",
          BehaviorTreeController,
          Parallel.eFailurePolicy.kOneFail,
          Parallel.eCompletionPolicy.kOneComplete,
          new Condition("TargetNotVisibleListener",
            new TargetNotVisibleListener(this),
            BehaviorTreeController,
            eStatus.kFailure),
          new Condition("PauseListener",
            new PauseListener(this),
            BehaviorTreeController,
            eStatus.kFailure),
          new Condition("ResumeListener",
            new ResumeListener(this),
            BehaviorTreeController,
            eStatus.kFailure),
          new Condition("StunnedListener",
            new StunnedListener(this),
            BehaviorTreeController,
            eStatus.kFailure),
          new WarlordFroreController.WarlordFroreHitAction(Controller),
          new Selector(
            "Behaviors",
            BehaviorTreeController,
            new Selector(
              "Idle selector",
              BehaviorTreeController,
              new Parallel(
                "Idle With Conditions",
                BehaviorTreeController,
                Parallel.eFailurePolicy.kOneFail,
                Parallel.eCompletionPolicy.kOneComplete,
                new Condition("TargetVisibleListener",
                  new TargetVisibleListener(this),
                  BehaviorTreeController,
                  eStatus.kSuccess),
                new Sequence(
                  "Idle Sequence",
                  BehaviorTreeController,
                  true, // always reset idle
                  new Condition("Is Waiting",
                    Perception.IsWaiting,
                    eStatus.kFailure),
                  new Condition("Is Target Not Visible",
                    Perception.IsTargetVisible,
                    eStatus.kFailure),
                  new WarlordFroreController.WarlordFroreIdleAction(Controller)
                  )
                )
              ),
            // Workaround for the boss form getting reset when the target is dead
            new Sequence(
              "AI Pausing",
              BehaviorTreeController,
              true, // always reset the idle state
              new Selector(
                "Idle selector",
                BehaviorTreeController,
                new Condition("Is Waiting", Perception.IsWaiting,
                  eStatus.kSuccess),
                new Condition("Is Target Dead", Perception.IsTargetDead,
                  eStatus.kSuccess)
                ),
              new WarlordFroreController.WarlordFroreIdleAction(Controller)
              ),
          new Sequence(
            "Recharge stamina",
            BehaviorTreeController,
            false,// Reset Index
            new Condition("IsStaminaEmpty",
              Perception.IsStaminaEmpty,
              eStatus.kSuccess),
            new Selector(
              "Attack or if the player obstructed the path, attack him to make room",
              BehaviorTreeController,
              new WarlordFroreController.WarlordFroreRechargeAction(Controller),
              new WarlordFroreController.AttackFloorStabAction(Controller))
            ),
          new Parallel("Pursue With Conditions",
            BehaviorTreeController,
            Parallel.eFailurePolicy.kOneFail,
            Parallel.eCompletionPolicy.kOneComplete,
            new Condition("WithinAttackDistanceEvent",
              new TargetWithinAttackDistanceListener(this),
              BehaviorTreeController,
              eStatus.kFailure),
            new Sequence("Pursue",
              BehaviorTreeController,
              true, // always reset the idle state
              new Condition("IsWithinPursueDistance",
                Perception.IsTargetWithinPursueDistance, eStatus.kSuccess),
              new WarlordFroreController.WarlordFroreApproachTargetAction(Controller))),
          new Parallel("Pursue With Conditions",
            BehaviorTreeController,
            Parallel.eFailurePolicy.kOneFail,
            Parallel.eCompletionPolicy.kOneComplete,
            new Sequence(
              "Attack sequence",
              BehaviorTreeController,
              false,// Reset Index
              new WarlordFroreController.WarlordFroreTurnTowardsTargetAction(Controller),
              new Selector(
                "Select attack behavior",
                BehaviorTreeController,
                new Sequence(
                  "Normal attack sequence",
                  BehaviorTreeController,
                  false, // Reset Index
                  new Selector(
                    "Select attack based on distance",
                    BehaviorTreeController,
                    new Sequence(
                      "Tier 3 attack distance",
                      BehaviorTreeController,
                      false,// Reset Index
                      new Condition("Tier 3 agrresion on Low Health",
                        Perception.IsLowHealth,
                        eStatus.kSuccess),
                      new ProbabilitySelector(
                        "Select Attack",
                        BehaviorTreeController,
                        new ProbabilityBehavior("Dash Attack",
                          0.25f,
                          BehaviorTreeController,
                          dashAttackSel),
                        new ProbabilityBehavior("Floor Stab attack",
                          0.25f,
                          BehaviorTreeController,
                          new WarlordFroreController.AttackAirGroundStabAction(Controller)),
                        new ProbabilityBehavior("Jump Combo attack",
                          0.25f,
                          BehaviorTreeController,
                          jumpAndBeam),
                        new ProbabilityBehavior("Jump Beam attack",
                          0.25f,
                          BehaviorTreeController,
                          jumpBeamComboInstead)
                        )
                      ),
                    new Sequence("Tier 2 attack",
                      BehaviorTreeController,
                      false,// Reset Index
                      new Condition("Tier 2 agrresion on Mid Health",
                        Perception.IsMidHealth,
                        eStatus.kSuccess),
                      new ProbabilitySelector(
                        "Select Attack",
                        BehaviorTreeController,
                        new ProbabilityBehavior("Dash Attack",
                          0.2f,
                          BehaviorTreeController,
                          dashAttackSel),
                        new ProbabilityBehavior("Swipe Combo attack",
                          0.2f,
                          BehaviorTreeController,
                          new WarlordFroreController.AttackSwipeComboAction(Controller)),
                        new ProbabilityBehavior("Jump Combo attack",
                          0.2f,
                          BehaviorTreeController,
                          new WarlordFroreController.AttackJumpComboAction(Controller)),
                        new ProbabilityBehavior("Air Ground Stab attack",
                          0.2f,
                          BehaviorTreeController,
                          new WarlordFroreController.AttackAirGroundStabAction(Controller)),
                        new ProbabilityBehavior("Jump Combo attack",
                          0.1f,
                          BehaviorTreeController,
                          jumpAndBeam),
                        new ProbabilityBehavior("Jump Beam attack",
                          0.1f,
                          BehaviorTreeController,
                          jumpBeamComboInstead),
                        new ProbabilityBehavior("Floor stab attack",
                          0.1f,
                          BehaviorTreeController,
                          new WarlordFroreController.AttackFloorStabAction(Controller)))
                      ),
                    new Sequence("Tier 1 attack",
                      BehaviorTreeController,
                      false,// Reset Index
                      new Condition("Tier 1 agrresion on High Health",
                        Perception.IsHighHealth,
                        eStatus.kSuccess),
                      new ProbabilitySelector(
                        "Select Attack",
                        BehaviorTreeController,
                        new ProbabilityBehavior("Dash Attack",
                          0.1f,
                          BehaviorTreeController,
                          dashAttackSel),
                        new ProbabilityBehavior("Swipe Combo attack",
                          0.3f,
                          BehaviorTreeController,
                          new WarlordFroreController.AttackSwipeComboAction(Controller)),
                        new ProbabilityBehavior("Jump Combo attack",
                          0.3f,
                          BehaviorTreeController,
                          new WarlordFroreController.AttackJumpComboAction(Controller)),
                        new ProbabilityBehavior("Floor stab attack",
                          0.3f,
                          BehaviorTreeController,
                          new WarlordFroreController.AttackFloorStabAction(Controller)))
                      )
                    ),
                  new Selector(
                    "Select if we should taunt or not",
                    BehaviorTreeController,
                    new Sequence("Taunt on successful hit",
                      BehaviorTreeController,
                      false, // Reset Index
                      new Condition("Is Target Knockdowned",
                        Perception.IsTargetKnockdowned,
                        eStatus.kSuccess),
                      new WarlordFroreController.WarlordFroreTauntAction(Controller)),
                    new WarlordFroreController.WarlordFroreTurnTowardsTargetAction(Controller))),
                new Sequence(
                  "If none succeeded then retreat, idle, taunt or beam attack",
                  BehaviorTreeController,
                  false,// Reset Index
                  new ProbabilitySelector(
                    "Select behavior",
                    BehaviorTreeController,
                    new ProbabilityBehavior("Beam Attack",
                      0.2f,
                      BehaviorTreeController,
                      jumpAndBeam),
                    new ProbabilityBehavior("Retreat",
                      0.2f,
                      BehaviorTreeController,
                      new WarlordFroreController.WarlordFroreRetreatAwayFrameTargetAction(Controller)),
                    new ProbabilityBehavior("Idle",
                      0.3f,
                      BehaviorTreeController,
                      new WarlordFroreController.WarlordFroreIdleAction(Controller)),
                    new ProbabilityBehavior("Taunt",
                      0.3f,
                      BehaviorTreeController,
                      new WarlordFroreController.WarlordFroreTauntAction(Controller))))))))),
        new Sequence("Stunned Sequence",
          BehaviorTreeController,
          false, // Reset Index
          new Condition("IsStunned", Perception.IsStunned, eStatus.kSuccess),
          new WarlordFroreController.WarlordFroreStunnedAction(Controller)),
        new Sequence("QTE",
          BehaviorTreeController,
          false, // Reset Index
          new Condition("IsQte", Perception.IsQte, eStatus.kSuccess),
          new WarlordFroreController.WarlordFroreQteAction(Controller),
          new Sequence("Death",
            BehaviorTreeController,
            false, // Reset Index
            new Condition("IsDead", Perception.IsDead, eStatus.kSuccess),
            new WarlordFroreController.WarlordFroreDeathAction(Controller))),
        new Sequence("Waiting Sequence",
          BehaviorTreeController,
          false, // Reset Index
          new Condition("Need to wait?", Perception.IsWaiting, 
            eStatus.kSuccess),
          new Parallel(
            "Idle With Conditions",
            BehaviorTreeController,
            Parallel.eFailurePolicy.kOneFail,
            Parallel.eCompletionPolicy.kOneComplete,
            new Condition("Resume Event", new ResumeListener(this),
              BehaviorTreeController,
              eStatus.kFailure),
            new WarlordFroreController.WarlordFroreIdleAction(Controller)
            ))
        );
    // The tree only takes effect once it is assigned here. The death check is nested as the last
    // child of the QTE sequence, after the QTE condition and action, so it is reached only through
    // that branch. The waiting branch idles in parallel with a resume listener.
    BehaviorTreeController.Tree = Root;
  }
}
