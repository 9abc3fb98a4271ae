/*
 * Plays a hit reaction picked by mType and mDirectionType, takes mDamageTaken from health, resets
 * the runner timer and zeroes the attack-press counter on every entry. Knockdowns rotate the
 * character toward the hit side before the shared KNOCKDOWN clip, then chain into KNOCKDOWN_GETUP
 * when it ends; any other animation end finishes the action. Petri-freeze stops animation on the
 * IDLE pose. It ends after kPetriFreezeDuration seconds or once the attack presses reach
 * kPetriFreezeBreakOnAttackButtonCount. A non-freeze stun breaks an active freeze and snaps once
 * to mFaceDirection.
 */
using UnityEngine;



    public class StunAction : BaseAction
    {
        private const int kPetriFreezeBreakOnAttackButtonCount = 4;
        private const float kPetriFreezeDuration = 3.0f;

        public enum eStunType
        {
            kNone,
            kHitWeak,
            kHitMedium,
            kKnockdown,
            kKnockdownGetUp,
            kPetriFreeze,
        }

        public float mDamageTaken;
        public amiraController.eDirectionType mDirectionType;
        public eStunType mType;
        
        /// <summary>
        /// Raised outside this class through AttackButtonPressed while frozen; OnEnter resets it to
        /// zero.
        /// </summary>
        public int mAttackButtonPressedCount = 0;

        /// <summary>
        /// A one-shot facing: it is applied on the first update and then cleared, and OnExit clears
        /// it as well.
        /// </summary>
        public Vector3 mFaceDirection = Vector3.zero;

        public StunAction(amiraController controller, ActionManager manager)
            : base(controller, manager)
        {
            mId = ActionManager.ActionIds.Stun;
            mPriority = ActionManager.ActionPriority.Stun;
            Preemptable = false;
        }

        public int AttackButtonPressed
        {
            get
            {
                return this.mAttackButtonPressedCount;
            }
            set
            {
                this.mAttackButtonPressedCount = value;
            }
        }

        protected override void OnEnter()
        {
            base.OnEnter();

            switch (mType)
            {
                case eStunType.kHitWeak:
                    switch (mDirectionType)
                    {
                        // A weak hit from behind uses the medium behind clip, because no weak one
                        // is used.
                        case amiraController.eDirectionType.kReverse:
                            CrossFadeAnimation("TAKEDAMAGE_MED_BEHIND");
                            break;
                        case amiraController.eDirectionType.kLeft:
                            CrossFadeAnimation("TAKEDAMAGE_WEAK_LEFT");
                            break;
                        case amiraController.eDirectionType.kRight:
                            CrossFadeAnimation("TAKEDAMAGE_WEAK_RIGHT");
                            break;
                        default:
                            
                            // Forward or unlisted directions in the dragon mini-game also trigger
                            // a chapter-level reaction.
                            if( Onslaught.Instance.ActiveChapter.IsDragonMiniGame )
                            {
                                Onslaught.Instance.ActiveChapter.PlayShadowBishopHandHitReactionInDragonMiniGame();
                                CrossFadeAnimation( "SHADOW_BISHOP_HAND_HIT_REACTION" );
                            }
                            else
                            {
                                CrossFadeAnimation("TAKEDAMAGE_WEAK");
                            }
                            break;
                    }
                    break;

                case eStunType.kHitMedium:
                    switch (mDirectionType)
                    {
                        case amiraController.eDirectionType.kReverse:
                            CrossFadeAnimation("TAKEDAMAGE_MED_BEHIND");
                            break;
                        case amiraController.eDirectionType.kLeft:
                            CrossFadeAnimation("TAKEDAMAGE_MED_LEFT");
                            break;
                        case amiraController.eDirectionType.kRight:
                            CrossFadeAnimation("TAKEDAMAGE_MED_RIGHT");
                            break;
                        default:
                            CrossFadeAnimation("TAKEDAMAGE_MED");
                            break;
                    }
                    break;

                case eStunType.kKnockdown:
                    switch (mDirectionType)
                    {
                        case amiraController.eDirectionType.kReverse:
                            // Rotation is about world up and happens before the clip, so a single
                            // KNOCKDOWN clip serves every side: 180 for behind, −90 for left, +90
                            // for right.
                            mController.transform.Rotate(Vector3.up, 180.0f, Space.World);
                            CrossFadeAnimation("KNOCKDOWN");
                            break;
                        case amiraController.eDirectionType.kLeft:
                            mController.transform.Rotate(Vector3.up, -90.0f, Space.World);
                            CrossFadeAnimation("KNOCKDOWN");
                            break;
                        case amiraController.eDirectionType.kRight:
                            mController.transform.Rotate(Vector3.up, 90.0f, Space.World);
                            CrossFadeAnimation("KNOCKDOWN");
                            break;
                        default:
                            CrossFadeAnimation("KNOCKDOWN");
                            break;
                    }
                    break;

                case eStunType.kPetriFreeze:
                    mController.SendMessage("PetriFreezeMessage", kPetriFreezeDuration );
                    // Stopping and then sampling IDLE at time 0 holds the character still in the
                    // idle pose for the freeze.
                    mController.AnimationController.Stop();
                    mController.PlaySound("sfx_petri_freeze", false);
                    mController.AnimationController.Sample("IDLE", 0);
                    
                    //Setting this incase Belter damages player and overwrites the state
                    mInterruptable = true;
                    mInterruptType = BaseAction.eInterruptType.kEqual;
                    break;
            }

            // Runs for every stun type, including kNone and kKnockdownGetUp, which start no
            // animation in the switch.
            Onslaught.Instance.ResetRunnerTimerOnHit();
            mController.ModifyHealth(-mDamageTaken);
            this.mAttackButtonPressedCount = 0;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (this.mType == eStunType.kPetriFreeze)
            {
                // mStartTime comes from the base class. The press test is an exact match, so four
                // presses within 3 s end the freeze early.
                if (Time.time - this.mStartTime > kPetriFreezeDuration || mAttackButtonPressedCount == kPetriFreezeBreakOnAttackButtonCount)
                {
                    mController.SendMessage("StopPetriFreezeMessage");
                    this.mFinished = true;
                }
            }
            else
            {  
                // Any other stun that arrives during a freeze ends the freeze.
                if( mController.IsPetriFrozen )
                {         
                    mController.SendMessage( "StopPetriFreezeMessage" );
                }
                
                // Knockdown types skip the snap, because OnEnter already rotated the character
                // toward the hit.
                if (mFaceDirection != Vector3.zero && mType != StunAction.eStunType.kKnockdown && mType != StunAction.eStunType.kKnockdownGetUp)
                {
                    mController.FaceDirection(mFaceDirection);
                    mFaceDirection = Vector3.zero;
                }
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
            mFaceDirection = Vector3.zero;
        }

        protected override void OnAnimationEnd(string animationId)
        {
            if (mType == StunAction.eStunType.kKnockdown)
            {
                CrossFadeAnimation("KNOCKDOWN_GETUP");
                // Changing the type makes the get-up clip's end fall into the else branch and
                // finish the stun.
                mType = eStunType.kKnockdownGetUp;
            }
            else
            {
                mFinished = true;
            }
        }
    }
