/*
 * Sliding-door cabinet whose two doors each rest at the left or right slot of one shared track. A
 * quick touch on a door ray-casts the COLL layer and flips that door's state at once. LateUpdate
 * then slides the door at 3 units per second until it reaches its slot, and further touches are
 * ignored until the slide ends. Each state change reruns UpdatePlatformState, which enables
 * platform colliders behind uncovered openings and reshapes the main collider. Door states are
 * saved as two ints and restored without animation.
 */
using System;
using DG.Tweening;
using UnityEngine;
using SimpleJSON;
using Game.Core;
using Game.Const;
using Game.XH;
using Game.Main.View;
using Game.Manager;
using Game.Main.Model;

namespace Game.Component
{
	public class PushPullCabinetItem : BaseItem
	{
		public enum Anim
		{
			Static,
			LeftDoorMoveLeft,
			LeftDoorMoveRight,
			RightDoorMoveLeft,
			RightDoorMoveRight,
		}

		public enum State
		{
			Left,
			Right,
		}

		private Transform leftDoor;
		private Transform rightDoor;

		/// <summary>
		/// Local x of the left and right slots, read from where each door starts in the model; both
		/// doors move only between these two values.
		/// </summary>
		private float leftX;
		private float rightX;

		private State leftDoorState;
		/// <summary>
		/// The right door defaults to the right slot, but Init overwrites both states from the
		/// save.
		/// </summary>
		private State rightDoorState = State.Right;
		private Anim anim;

		private float curX;
		private Vector2 closeCollOffset;
		private Vector2 closeCollSize;

		public PushPullCabinetItem()
		{
		}

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);

			BoxCollider2D closeColl = model.GetComponent<BoxCollider2D>();
			closeCollOffset = closeColl.offset;
			closeCollSize = closeColl.size;
				
			leftDoor = model.Find("Front/LeftDoor");
			// Doors go on the COLL layer so QuicklyTouch's raycast, masked to that layer, can hit
			// them.
			leftDoor.gameObject.layer = (int)SortingLayerUtil.ID.COLL;
			rightDoor = model.Find("Front/RightDoor");
			rightDoor.gameObject.layer = (int)SortingLayerUtil.ID.COLL;
			// Offsets the right door's depth from the left door's, so the two are layered apart
			// where they overlap.
			XHTransform.SetLocalZ(rightDoor, -ZAxisConst.ITEM_INSIDE_GAP);
			leftX = leftDoor.localPosition.x;
			rightX = rightDoor.localPosition.x;
			SetLeftDoorState((State)data.intParam1);
			SetRightDoorState((State)data.intParam2);
			UpdatePlatformState();

			// Loaded states jump the doors straight to their slots instead of animating.
			if (leftDoorState == State.Right)
			{
				XHTransform.SetLocalX(leftDoor, rightX);
			}

			if (rightDoorState == State.Left)
			{
				XHTransform.SetLocalX(rightDoor, leftX);
			}
		}

		protected override void LateUpdate()
		{
			if (anim == Anim.Static)
			{
				return;
			}

			if (anim == Anim.LeftDoorMoveRight)
			{
				// Overshoot past the target slot is removed by snapping to it and ending the
				// animation.
				curX = curX + Time.deltaTime * 3;
				if (curX >= rightX)
				{
					XHTransform.SetLocalX(leftDoor, rightX);
					anim = Anim.Static;
				}
				else
				{
					XHTransform.SetLocalX(leftDoor, curX);
				}
			}
			else if (anim == Anim.LeftDoorMoveLeft)
			{
				curX = curX - Time.deltaTime * 3;
				if (curX <= leftX)
				{
					XHTransform.SetLocalX(leftDoor, leftX);
					anim = Anim.Static;
				}
				else
				{
					XHTransform.SetLocalX(leftDoor, curX);
				}
			}
			else if (anim == Anim.RightDoorMoveRight)
			{
				curX = curX + Time.deltaTime * 3;
				if (curX >= rightX)
				{
					XHTransform.SetLocalX(rightDoor, rightX);
					anim = Anim.Static;
				}
				else
				{
					XHTransform.SetLocalX(rightDoor, curX);
				}
			}
			else if (anim == Anim.RightDoorMoveLeft)
			{
				curX = curX - Time.deltaTime * 3;
				if (curX <= leftX)
				{
					XHTransform.SetLocalX(rightDoor, leftX);
					anim = Anim.Static;
				}
				else
				{
					XHTransform.SetLocalX(rightDoor, curX);
				}
			}
		}

		private void SetLeftDoorState(State val)
		{
			leftDoorState = val;
		}

		private void SetRightDoorState(State val)
		{
			rightDoorState = val;
		}

		private void UpdatePlatformState()
		{
			// Needs at least two platforms: the last one sits behind the right opening, and every
			// earlier one belongs to the left opening.
			if (platforms == null || platforms.Count < 2)
			{
				return;
			}
			
			bool leftCovered = true;
			bool rightCovered = true;
			// A door in the left slot hides the left opening, so its platforms are disabled; the
			// left side counts as open only when both doors are at the right.
			if (leftDoorState == State.Left || rightDoorState == State.Left)
			{
				for (int i = 0; i < platforms.Count - 1; i++)
				{
					platforms[i].GetComponent<Collider2D>().enabled = false;
				}
			}
			else
			{
				leftCovered = false;
				for (int i = 0; i < platforms.Count - 1; i++)
				{
					platforms[i].GetComponent<Collider2D>().enabled = true;
				}
			}

			if (leftDoorState == State.Right || rightDoorState == State.Right)
			{
				platforms[platforms.Count - 1].GetComponent<Collider2D>().enabled = false;
			}
			else
			{
				rightCovered = false;
				platforms[platforms.Count - 1].GetComponent<Collider2D>().enabled = true;
			}
			
			// Because each door covers one side, at least one side is always covered. Both covered
			// restores the closed shape; otherwise the LeftColl or RightColl child supplies the
			// shape for the covered side.
			if (leftCovered && rightCovered)
			{
				coll.offset = closeCollOffset;
				coll.size = closeCollSize;
			}
			else if (leftCovered)
			{
				BoxCollider2D collider = model.Find("LeftColl").GetComponent<BoxCollider2D>();
				coll.offset = collider.offset;
				coll.size = collider.size;
			}
			else if (rightCovered)
			{
				BoxCollider2D collider = model.Find("RightColl").GetComponent<BoxCollider2D>();
				coll.offset = collider.offset;
				coll.size = collider.size;
			}
		}

		public override void QuicklyTouch(TouchEventData touchEventData)
		{
			base.QuicklyTouch(touchEventData);

			if (anim != Anim.Static)
			{
				return;
			}

			// A zero-direction ray acts as a point test at the touch, limited to the COLL layer.
			RaycastHit2D hit = Physics2D.Raycast(touchEventData.curPos, Vector2.zero, 15, 1 << (int)SortingLayerUtil.ID.COLL);
			if (hit.collider != null)
			{
				if (hit.collider.transform == leftDoor)
				{
					if (leftDoorState == State.Left)
					{
						// The state flips when the slide starts, so platforms and collider update
						// before the door finishes moving.
						anim = Anim.LeftDoorMoveRight;
						SetLeftDoorState(State.Right);
						curX = leftX;
					}
					else
					{
						anim = Anim.LeftDoorMoveLeft;
						SetLeftDoorState(State.Left);
						curX = rightX;
					}
					UpdatePlatformState();
				}
				else if (hit.collider.transform == rightDoor)
				{
					if (rightDoorState == State.Left)
					{
						anim = Anim.RightDoorMoveRight;
						SetRightDoorState(State.Right);
						curX = leftX;
					}
					else
					{
						anim = Anim.RightDoorMoveLeft;
						SetRightDoorState(State.Left);
						curX = rightX;
					}
					UpdatePlatformState();
				}
				// The sound plays for any COLL hit, even one that is neither door.
				Singleton<AudioManager>.Instance.PlaySound("sound_push_pull_door");
			}
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			obj[AttributeName.LEFT_STATE] = (int)leftDoorState;
			obj[AttributeName.RIGHT_STATE] = (int)rightDoorState;
		}
	}
}
