using DG.Tweening;

namespace Game.Component.Character
{
    /// <summary>
    /// Maps a whole-body pose to states for two hands and two legs, and passes push forces to the
    /// limbs while the character is idle. Repeated requests for the same pose are ignored.
    /// LieCenter uses the same limb states as Idle.
    /// </summary>
    public class CharacterAnimator
    {
        private Hand leftHand;
        private Hand rightHand;
        private Leg leftLeg;
        private Leg rightLeg;
        public AnimName animName;
        
        public CharacterAnimator(Hand leftHand, Hand rightHand, Leg leftLeg, Leg rightLeg)
        {
            this.leftHand = leftHand;
            this.rightHand = rightHand;
            this.leftLeg = leftLeg;
            this.rightLeg = rightLeg;
        }

        /// <summary>
        /// The early return means a pose is applied only when it changes; the limbs' own
        /// ChangeState calls are not repeated.
        /// </summary>
        public void ChangeAnimation(AnimName val)
        {
            if(animName == val)
            {
                return;
            }

            animName = val;
            // Sit changes only the legs; both hands keep their default state.
            if(animName == AnimName.Idle)
            {
                leftLeg.ChangeState(Leg.State.Default);
                rightLeg.ChangeState(Leg.State.Default);
                leftHand.ChangeState(Hand.State.Default);
                rightHand.ChangeState(Hand.State.Default);
            }
            else if(animName == AnimName.Sit)
            {
                leftLeg.ChangeState(Leg.State.Sit);
                rightLeg.ChangeState(Leg.State.Sit);
                leftHand.ChangeState(Hand.State.Default);
                rightHand.ChangeState(Hand.State.Default);
            }
            else if(animName == AnimName.LieLeft)
            {
                leftLeg.ChangeState(Leg.State.LieLeft);
                rightLeg.ChangeState(Leg.State.LieLeft);
                leftHand.ChangeState(Hand.State.LieLeft);
                rightHand.ChangeState(Hand.State.LieLeft);
            }
            else if(animName == AnimName.LieRight)
            {
                leftLeg.ChangeState(Leg.State.LieRight);
                rightLeg.ChangeState(Leg.State.LieRight);
                leftHand.ChangeState(Hand.State.LieRight);
                rightHand.ChangeState(Hand.State.LieRight);
            }
            else if(animName == AnimName.LieCenter)
            {
                leftLeg.ChangeState(Leg.State.Default);
                rightLeg.ChangeState(Leg.State.Default);
                leftHand.ChangeState(Hand.State.Default);
                rightHand.ChangeState(Hand.State.Default);
            }
        }

        /// <summary>
        /// Push forces only take effect in Idle; in every other pose they are dropped. Direction 0
        /// lifts both hands. Direction 1 pushes the left limbs down and the right limbs up, and
        /// direction 2 does the mirror image. Any other value does nothing.
        /// </summary>
        public void AddPower(int dir, float val)
        {
            if(animName == AnimName.Idle)
            {
                if (dir == 0)
                {
                    leftHand.AddUpPower(val);
                    rightHand.AddUpPower(val);
                }
                else if (dir == 1)
                {
                    leftHand.AddDownPower(val);
                    rightHand.AddUpPower(val);
                    leftLeg.AddDownPower(val);
                    rightLeg.AddUpPower(val);
                }
                else if (dir == 2)
                {
                    leftHand.AddUpPower(val);
                    rightHand.AddDownPower(val);
                    leftLeg.AddUpPower(val);
                    rightLeg.AddDownPower(val);
                }
            }
        }

        public enum AnimName
        {
            Idle,
            Sit,
            LieLeft,
            LieRight,
            LieCenter
        }


    }
}
