/*
 * Animates one arm as an upper segment with a child lower segment, each wearing a clothing sprite,
 * plus a TakePoint on the forearm. Callers push swing power through AddUpPower and AddDownPower,
 * which becomes a pending angle that LateUpdate spends at MOVE_SPEED degrees per second within the
 * current min and max. With nothing pending, the upper arm eases back to its rest angle; a set
 * targetItem instead turns it to a fixed 50 degrees. ChangeState switches between free, holding
 * and lying poses and swaps the rest and limit angles that LateUpdate uses.
 */
using System.Linq;
using UnityEngine;
using Game.XH;

namespace Game.Component.Character
{
    public class Hand : CharacterComponent
    {
        public enum Dir
        {
            Left,
            Right,
        }

        public enum State
        {
            Default,
            Take,
            LieLeft,
            LieRight,
        }

        /// <summary>
        /// Swing rate in degrees per second; POWER_FACTOR turns one unit of power into 20 degrees
        /// of pending swing.
        /// </summary>
        const float MOVE_SPEED = 180;
        const float POWER_FACTOR = 20;
        const float DECELERATION = 140;
        /// <summary>
        /// Rotation speed and fixed angle used while targetItem is set.
        /// </summary>
        const float FOLLOW_ITEM_MOVE_SPEED = 90;
        const float FOLLOW_ITEM_ANGLE = 50;
        const float TAKE_UPPER_ANGLE = 30;
        const float TAKE_LOWER_ANGLE = 80;
        const float NORMAL_UPPER_ANGLE = 30;

        /// <summary>
        /// Rest and limit angles for the current state: 30, 10 and 84 in Default, and 30, 20 and 60
        /// while in Take.
        /// </summary>
        float normalUpperAngle = NORMAL_UPPER_ANGLE;
        float minUpperAngle = 10;
        float maxUpperAngle = 84;

        public Dir dir;
        public State state;
        public Transform takePoint;
        public int clothingId = 0;
        public int bodyId = 0;

        Transform upperArm;
        Transform upperArmClothing;
        Transform lowerArm;
        Transform lowerArmClothing;

        /// <summary>
        /// upAngle and downAngle hold swing still to be spent by LateUpdate, the each* fields hold
        /// only the current frame's step, and upperAngle is the upper arm's current rotation.
        /// </summary>
        float eachUpAngle;
        float upAngle;
        float eachDownAngle;
        float downAngle;
        float upperAngle;
        public float targetDistY;
        public BaseItem targetItem;

        #region 基础

        public Hand(Transform trans, Dir dir) : base(trans)
        {
            this.dir = dir;
            upperAngle = normalUpperAngle;

            upperArm = trans.Find("UpperArm");
            upperArm.localEulerAngles = new Vector3(0, 0, upperAngle);
            upperArm.SetLocalZ(4.0f / 100000);

            upperArmClothing = trans.Find("UpperArm/Clothing");
            upperArmClothing.SetLocalZ(-2.0f / 100000);

            lowerArm = trans.Find("UpperArm/LowerArm");
            lowerArm.SetLocalZ(-1.0f / 100000);

            lowerArmClothing = trans.Find("UpperArm/LowerArm/Clothing");
            lowerArmClothing.SetLocalZ(-2.0f / 100000);

            takePoint = trans.Find("UpperArm/LowerArm/TakePoint");
            // The take point is rotated to 80 + TAKE_UPPER_ANGLE, which is 110 degrees.
            takePoint.localEulerAngles = new Vector3(0, 0, 80 + TAKE_UPPER_ANGLE);
        }

        public void SetBody(int id, Transform upperCopy, Transform lowerCopy, Color32 color)
        {
            if (bodyId == id)
            {
                return;
            }

            bodyId = id;

            ChangeSprite(upperArm, upperCopy);
            ChangeSprite(lowerArm, lowerCopy);
            SetColor(color);
        }

        public void SetColor(Color32 color)
        {
            ChangeSpriteColor(upperArm, color);
            ChangeSpriteColor(lowerArm, color);
        }

        public void SetClothing(int id, Transform upperCopy, Transform lowerCopy)
        {
            if (clothingId == id)
            {
                return;
            }

            clothingId = id;

            ChangeClothing(upperArmClothing, upperCopy);
            ChangeClothing(lowerArmClothing, lowerCopy);
        }

        /// <summary>
        /// Copies sprite and local position from the source's SpriteRenderer into the child named
        /// Sprite; a null source, or one without a renderer, clears the sprite instead.
        /// </summary>
        void ChangeClothing(Transform trans, Transform copy)
        {
            SpriteRenderer spriteRenderer = trans.Find("Sprite").GetComponent<SpriteRenderer>();
            if (copy != null)
            {
                SpriteRenderer copySpriteRenderer = copy.GetComponent<SpriteRenderer>();
                if (copySpriteRenderer != null)
                {
                    spriteRenderer.sprite = copySpriteRenderer.sprite;
                    spriteRenderer.transform.localPosition = copySpriteRenderer.transform.localPosition;
                    return;
                }
            }

            spriteRenderer.sprite = null;
        }

        public BaseItem takeItem;
        public void SetTakeItem(BaseItem item)
        {
            // The item is stored before the state change because ChangeState refuses to leave Take
            // while takeItem is non-null; clearing it first lets a null item bring the arm back to
            // Default.
            takeItem = item;

            if (item == null)
            {
                ChangeState(State.Default);
            }
            else
            {
                ChangeState(State.Take);
            }
        }

        public void ChangeState(State val)
        {
            if (state == val)
            {
                return;
            }

            // From Default any target state is accepted and posed directly; Take also narrows the
            // swing range, while the Lie poses set the upper arm outright and leave LateUpdate
            // idle.
            if (state == State.Default)
            {
                state = val;
                if (state == State.Take)
                {
                    lowerArm.localEulerAngles = new Vector3(0, 0, TAKE_LOWER_ANGLE);
                    lowerArm.localScale = new Vector3(-1, 1, 1);

                    normalUpperAngle = TAKE_UPPER_ANGLE;
                    minUpperAngle = 20;
                    maxUpperAngle = 60;
                }
                else if (state == State.LieLeft)
                {
                    // Lying on the left raises the left arm to 90 with the forearm at 100, and
                    // drops the right arm to 20 with a straight forearm; LieRight mirrors this by
                    // side.
                    if (dir == Dir.Left)
                    {
                        SetUpperAngle(90);

                        lowerArm.localEulerAngles = new Vector3(0, 0, 100);
                        lowerArm.localScale = new Vector3(1, 1, 1);
                    }
                    else
                    {
                        SetUpperAngle(20);

                        lowerArm.localEulerAngles = new Vector3(0, 0, 0);
                    }
                }
                else if (state == State.LieRight)
                {
                    if (dir == Dir.Left)
                    {
                        SetUpperAngle(20);

                        lowerArm.localEulerAngles = new Vector3(0, 0, 0);
                    }
                    else
                    {
                        SetUpperAngle(90);

                        lowerArm.localEulerAngles = new Vector3(0, 0, 100);
                        lowerArm.localScale = new Vector3(1, 1, 1);
                    }
                }
                return;
            }

            // When leaving a non-Default state, a held item locks Take, and only Default or Take
            // are accepted, so moving between Lie poses has to pass through Default.
            if (state == State.Take && takeItem != null)
            {
                return;
            }

            if (val != State.Default && val != State.Take)
            {
                return;
            }

            state = val;
            // Restores the straight forearm and default limits; upperAngle is not set here, so
            // LateUpdate eases it from wherever it was toward 30.
            if (val == State.Default)
            {
                lowerArm.localEulerAngles = new Vector3(0, 0, 0);
                lowerArm.localScale = new Vector3(1, 1, 1);

                normalUpperAngle = NORMAL_UPPER_ANGLE;
                minUpperAngle = 10;
                maxUpperAngle = 84;
            }
            else if (state == State.Take)
            {
                lowerArm.localEulerAngles = new Vector3(0, 0, TAKE_LOWER_ANGLE);
                lowerArm.localScale = new Vector3(-1, 1, 1);

                normalUpperAngle = TAKE_UPPER_ANGLE;
                minUpperAngle = 20;
                maxUpperAngle = 60;
            }
        }

        void SetUpperAngle(float angle)
        {
            upperAngle = angle;
            upperArm.localEulerAngles = new Vector3(0, 0, angle);
        }

        public void LateUpdate()
        {
            if (state != State.Default && state != State.Take)
            {
                return;
            }

            // Following an item overrides power swings: for example, from 30 at 90 deg/s with a
            // 0.1 s frame the arm reaches 39, and it stops exactly at 50.
            if (targetItem != null)
            {
                if (upperAngle == FOLLOW_ITEM_ANGLE)
                {
                    return;
                }

                eachUpAngle = FOLLOW_ITEM_MOVE_SPEED * Time.deltaTime;
                if (upperAngle > FOLLOW_ITEM_ANGLE)
                {
                    upperAngle -= eachUpAngle;
                    if (upperAngle <= FOLLOW_ITEM_ANGLE)
                    {
                        upperAngle = FOLLOW_ITEM_ANGLE;
                    }
                }
                else if (upperAngle < FOLLOW_ITEM_ANGLE)
                {
                    upperAngle += eachUpAngle;
                    if (upperAngle >= FOLLOW_ITEM_ANGLE)
                    {
                        upperAngle = FOLLOW_ITEM_ANGLE;
                    }
                }

                upperArm.localEulerAngles = new Vector3(0, 0, upperAngle);
                return;
            }

            // Pending down swing takes priority over pending up swing. Hitting the lower limit
            // drops all pending swing; otherwise downAngle may end slightly negative, which simply
            // ends this branch on the next frame.
            if (downAngle > 0)
            {
                eachDownAngle = MOVE_SPEED * Time.deltaTime;
                downAngle -= eachDownAngle;
                upperAngle -= eachDownAngle;

                if (upperAngle <= minUpperAngle)
                {
                    upperAngle = minUpperAngle;
                    upAngle = 0;
                    downAngle = 0;
                }

                upperArm.localEulerAngles = new Vector3(0, 0, upperAngle);
            }
            else if (upAngle > 0)
            {
                eachUpAngle = MOVE_SPEED * Time.deltaTime;
                upAngle -= eachUpAngle;
                upperAngle += eachUpAngle;

                // At the upper limit any leftover up swing is dropped; the step is not trimmed to
                // upAngle, so the final frame can add up to one step more than was queued.
                if (upperAngle >= maxUpperAngle)
                {
                    upperAngle = maxUpperAngle;
                    upAngle = 0;
                }
                else if (upAngle <= 0)
                {
                    upAngle = 0;
                    downAngle = 0;
                }

                upperArm.localEulerAngles = new Vector3(0, 0, upperAngle);
            }
            else if (upperAngle != normalUpperAngle)
            {
                // Eases back to rest: from 60 with rest 30 and a 0.02 s frame, the Lerp factor of
                // 0.06 moves it to 58.2, and within 0.3 degrees it snaps exactly.
                if (Mathf.Abs(upperAngle - normalUpperAngle) < 0.3f)
                {
                    upperAngle = normalUpperAngle;
                }
                else
                {
                    upperAngle = Mathf.Lerp(upperAngle, normalUpperAngle, Time.deltaTime * 3f);
                }

                upperArm.localEulerAngles = new Vector3(0, 0, upperAngle);
            }
        }

        public void AddUpPower(float val)
        {
            // Up power first cancels pending down swing and carries only the remainder upward.
            // With downAngle 30 and val 2, downAngle becomes -10 and val 0.5, so downAngle is
            // cleared and upAngle gains 10. With val 1, downAngle only drops to 10.
            if (downAngle > 0)
            {
                downAngle -= val * POWER_FACTOR;
                val = -downAngle / POWER_FACTOR;
            }

            if (downAngle <= 0)
            {
                downAngle = 0;
                upAngle += val * POWER_FACTOR;
            }
        }

        public void AddDownPower(float val)
        {
            // Down power discards any pending up swing outright and, unlike Leg, is accepted in
            // every state.
            upAngle = 0;
            downAngle += val * POWER_FACTOR;
        }

        #endregion
	}
}
