/*
 * Animates one leg as an upper segment with a child lower segment, clothing on each and a shoe on
 * the lower one. In Default it swings like an arm: AddUpPower and AddDownPower queue an angle that
 * LateUpdate spends at MOVE_SPEED degrees per second within -30 to 30, easing back to 0 when idle.
 * targetList collects items registered through AddTargetItem. While the list is non-empty the leg
 * takes the bent ReadyToSit pose, and the Sit and Lie states hold fixed poses that freeze the
 * swing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.XH;

namespace Game.Component.Character
{
	public class Leg : CharacterComponent
	{
		public enum Dir
		{
			Left,
			Right,
		}

		public enum State
		{
			Default,
			ReadyToSit,
			Sit,
			LieLeft,
			LieRight,
		}

        /// <summary>
        /// Distinct items registered by AddTargetItem; only its count decides between ReadyToSit
        /// and Default.
        /// </summary>
        public List<BaseItem> targetList = new List<BaseItem>();

        /// <summary>
        /// One unit of power is 20 degrees of pending swing, spent at 240 degrees per second.
        /// </summary>
        const float POWER_FACTOR = 20;
        const float MOVE_SPEED = 240;
        const float DECELERATION = 20;

        const float LIE_LEFT_UPPER_ANGLE = 20;
        const float LIE_LEFT_LOWER_ANGLE = 30;

        /// <summary>
        /// Swing limits; the rest angle normalUpperAngle is never assigned, so it stays 0.
        /// </summary>
        float minUpperAngle = -30;
        float maxUpperAngle = 30;

        public Dir dir;
		public State state;
        public int clothingId = 0;
        public int shoesId = 0;
        public int bodyId = 0;

        Transform upperLeg;
        Transform upperLegClothing;
        Transform lowerLeg;
        Transform lowerLegClothing;
        Transform shoe;

        float eachUpAngle;
        float upAngle;
        float eachDownAngle;
        float downAngle;
        float upperAngle;
        float normalUpperAngle;

        #region 基础

        public Leg(Transform trans, Dir dir) : base(trans)
        {
            this.dir = dir;
            upperAngle = normalUpperAngle;

            // Segments, clothing and shoe are looked up by child path, and each is given its own
            // local Z offset.
            upperLeg = trans.Find("UpperLeg");
            upperLeg.SetLocalZ(2.0f / 100000);

            upperLegClothing = trans.Find("UpperLeg/Clothing");
            upperLegClothing.SetLocalZ(-1.0f / 100000);

            lowerLeg = trans.Find("UpperLeg/LowerLeg");
            lowerLeg.SetLocalZ(3.0f / 100000);

            lowerLegClothing = trans.Find("UpperLeg/LowerLeg/Clothing");
            lowerLegClothing.SetLocalZ(-2.0f / 100000);

            shoe = trans.Find("UpperLeg/LowerLeg/Shoe");
            shoe.SetLocalZ(-1.0f / 100000);
        }

        public void SetBody(int id, Transform upperCopy, Transform lowerCopy, Color32 color)
        {
            if (bodyId == id)
            {
                return;
            }

            bodyId = id;

            ChangeSprite(upperLeg, upperCopy);
            ChangeSprite(lowerLeg, lowerCopy);
            SetColor(color);
        }

        public void SetColor(Color32 color)
        {
            ChangeSpriteColor(upperLeg, color);
            ChangeSpriteColor(lowerLeg, color);
        }

        public void SetClothing(int id, Transform upperCopy, Transform lowerCopy)
        {
            if (clothingId == id)
            {
                return;
            }

            clothingId = id;

            // Leg clothing goes through the base ChangeSprite, unlike Hand, which copies into a
            // child named Sprite.
            ChangeSprite(upperLegClothing, upperCopy);
            ChangeSprite(lowerLegClothing, lowerCopy);
        }

        public void SetShoes(int id, Transform copy)
        {
            if (shoesId == id)
            {
                return;
            }

            shoesId = id;

            ChangeSprite(shoe, copy);
        }

        public void AddTargetItem(BaseItem item)
        {
            if (!targetList.Contains(item))
            {
                targetList.Add(item);
            }

            // Any registered item switches a non-sitting leg to ReadyToSit, including from a Lie
            // pose; a sitting leg stays seated.
            if (targetList.Count > 0 && state != State.Sit)
            {
                ChangeState(State.ReadyToSit);
            }
        }

        public void RemoveTargetItem(BaseItem item)
        {
            targetList.Remove(item);
            // Only ReadyToSit falls back to Default once the list empties; Sit and Lie are left to
            // explicit ChangeState calls, and removing an absent item changes nothing.
            if (targetList.Count <= 0 && state == State.ReadyToSit)
            {
                ChangeState(State.Default);
            }
        }

        public void ChangeState(State val)
		{
			if (state == val)
			{
				return;
			}

			state = val;
            if (state == State.Default)
            {
                // Default zeroes pending up swing and straightens both segments; downAngle and
                // upperAngle keep their values.
                upAngle = 0;

                upperLeg.localEulerAngles = new Vector3(0, 0, 0);
                lowerLeg.localEulerAngles = new Vector3(0, 0, 0);
                lowerLeg.localScale = new Vector3(1, 1, 1);
            }
            else if (state == State.ReadyToSit || state == State.Sit)
            {
                // ReadyToSit and Sit share one bent pose: thigh 30, shin -20.
                upperLeg.localEulerAngles = new Vector3(0, 0, 30);
                lowerLeg.localEulerAngles = new Vector3(0, 0, -20);
                lowerLeg.localScale = new Vector3(1, 1, 1);
            }
            else if (state == State.LieLeft)
            {
                // Lie poses mirror by side: the leg on the lying side gets thigh 20 and shin -30,
                // and the other leg gets -20 and 30 with the shin flipped on X.
                if (dir == Dir.Left)
                {
                    upperLeg.localEulerAngles = new Vector3(0, 0, LIE_LEFT_UPPER_ANGLE);
                    lowerLeg.localEulerAngles = new Vector3(0, 0, -LIE_LEFT_LOWER_ANGLE);
                    lowerLeg.localScale = new Vector3(1, 1, 1);
                }
                else
                {
                    upperLeg.localEulerAngles = new Vector3(0, 0, -LIE_LEFT_UPPER_ANGLE);
                    lowerLeg.localEulerAngles = new Vector3(0, 0, LIE_LEFT_LOWER_ANGLE);
                    lowerLeg.localScale = new Vector3(-1, 1, 1);
                }
            }
            else if (state == State.LieRight)
            {
                if (dir == Dir.Left)
                {
                    upperLeg.localEulerAngles = new Vector3(0, 0, -LIE_LEFT_UPPER_ANGLE);
                    lowerLeg.localEulerAngles = new Vector3(0, 0, LIE_LEFT_LOWER_ANGLE);
                    lowerLeg.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    upperLeg.localEulerAngles = new Vector3(0, 0, LIE_LEFT_UPPER_ANGLE);
                    lowerLeg.localEulerAngles = new Vector3(0, 0, -LIE_LEFT_LOWER_ANGLE);
                    lowerLeg.localScale = new Vector3(1, 1, 1);
                }
            }
        }

        public void LateUpdate()
        {
            if (state != State.Default)
            {
                return;
            }

            if (downAngle > 0)
            {
                eachDownAngle = MOVE_SPEED * Time.deltaTime;
                downAngle -= eachDownAngle;
                upperAngle -= eachDownAngle;

                // Reaching -30 discards all pending swing.
                if (upperAngle <= minUpperAngle)
                {
                    upperAngle = minUpperAngle;
                    upAngle = 0;
                    downAngle = 0;
                }

                upperLeg.localEulerAngles = new Vector3(0, 0, upperAngle);
            }
            else if (upAngle > 0)
            {
                eachUpAngle = MOVE_SPEED * Time.deltaTime;
                // Unlike Hand, the last up step is trimmed to what is left: with upAngle 2 and a
                // 3.84 degree step (240 x 0.016 s), only 2 degrees are added.
                if (eachUpAngle > upAngle)
                {
                    eachUpAngle = upAngle;
                    upAngle = 0;
                }
                else
                {
                    upAngle -= eachUpAngle;
                }
                upperAngle += eachUpAngle;

                if (upperAngle >= maxUpperAngle)
                {
                    upperAngle = maxUpperAngle;
                    upAngle = 0;
                }
                else if (upAngle <= 0)
                {
                    upAngle = 0;
                }

                upperLeg.localEulerAngles = new Vector3(0, 0, upperAngle);
            }
            else if (upperAngle != normalUpperAngle)
            {
                if (Mathf.Abs(upperAngle - normalUpperAngle) < 0.3f)
                {
                    upperAngle = normalUpperAngle;
                }
                else
                {
                    // Eases to 0 with a factor of 5 x deltaTime, faster than the arm's 3; within
                    // 0.3 degrees it snaps.
                    upperAngle = Mathf.Lerp(upperAngle, normalUpperAngle, Time.deltaTime * 5f);
                }

                upperLeg.localEulerAngles = new Vector3(0, 0, upperAngle);
            }
        }

		public void SetTriggerEnabled(bool val)
		{
			// Sets the trigger flag on a Collider2D of this leg's transform; with none attached,
			// nothing happens.
			Collider2D collider = transform.GetComponent<Collider2D>();
			if (collider != null)
			{
				collider.isTrigger = val;
			}
		}

        public void AddUpPower(float val)
        {
            if (state != State.Default)
            {
                return;
            }

            // Works only in Default; up power cancels any pending down swing entirely rather than
            // offsetting it, so val 0.5 adds 10 degrees.
            downAngle = 0;
            upAngle += val * POWER_FACTOR;
        }

        public void AddDownPower(float val)
        {
            if (state != State.Default)
            {
                return;
            }

            // Down power likewise drops pending up swing and queues val x 20 degrees.
            upAngle = 0;
            downAngle += val * POWER_FACTOR;
        }

        #endregion
    }
}
