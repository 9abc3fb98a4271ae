/*
 * Extends AIController for bosses: Perception is re-typed as BossPerceptionController, and
 * QteListener subscribes its handler to the perception's QteEvent while it is active.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BossPerceptionController))]
public class BossAIController : AIController
{
    public new BossPerceptionController Perception
    {
        get
        {
            // Yields null if the base perception is not a BossPerceptionController.
            return base.Perception as BossPerceptionController;
        }
    }

    public class QteListener : BaseEventListener
    {
        public const string mId = "QteListener";

        public QteListener(BossAIController controller)
            : base(controller)
        {
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            // Uses the "QteEvent" entry that BossPerceptionController.OnAwake registers. Enter and
            // Exit must be paired; a second Enter without an Exit would add the handler again.
            base.Enter();

            ((BossAIController)mController).Perception.EventsDictionary["QteEvent"].Add(mCachedEventHandler);
        }

        public override void Exit()
        {
            base.Exit();

            ((BossAIController)mController).Perception.EventsDictionary["QteEvent"].Remove(mCachedEventHandler);
        }
    }
}
