/*
 * Two-door refrigerator. A quick touch on either door opens it by playing that side's frame
 * animation, or closes the open side by playing its animation in reverse. Touches are ignored
 * while either animation plays. The state decides which animation object is visible and, through
 * UpdateState, reshapes the main collider and the first platform collider for the open side. Only
 * a non-closed state is saved, and Init restores it by jumping to the last frame.
 */
using DG.Tweening;
using UnityEngine;
using BasicScript.Component;
using SimpleJSON;
using Game.Core;
using Game.Main.Model;
using Game.Manager;
using Game.Const;
using Game.XH;

namespace Game.Component
{
	public class RefrigeratorItem : BaseItem
	{
		public enum State
		{
			Close,
			LeftOpen,
			RightOpen,
		}
		
		private Transform animTrans;
		private Transform leftDoor;
		private Transform rightDoor;

		private State state;
		private FrameAnimation leftAnim;
		private FrameAnimation rightAnim;

		public RefrigeratorItem()
		{
		}

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			leftDoor = model.Find("LeftDoor");
			// Doors go on the COLL layer so the masked raycast in QuicklyTouch can find them.
			leftDoor.gameObject.layer = (int)SortingLayerUtil.ID.COLL;
			rightDoor = model.Find("RightDoor");
			rightDoor.gameObject.layer = (int)SortingLayerUtil.ID.COLL;
			animTrans = frontMask.Find("Anim");
			XHTransform.SetLocalZ(animTrans, -ZAxisConst.ITEM_INSIDE_GAP);
			leftAnim = animTrans.Find("LeftAnim").GetComponent<FrameAnimation>();
			rightAnim = animTrans.Find("RightAnim").GetComponent<FrameAnimation>();
			// State starts as Close, so only saved open states need restoring.
			if (data.state != 0)
			{
				SetState((State)data.state);
			}
		}

		private void SetState(State val)
		{
			if (state == val)
			{
				return;
			}
			state = val;
			UpdateState();
			
			if (state == State.LeftOpen)
			{
				leftAnim.gameObject.SetActive(true);
				rightAnim.gameObject.SetActive(false);
				// Jumps straight to the open frame rather than playing, so a loaded fridge appears
				// already open.
				leftAnim.GotoLastFrame();
			}
			else if (state == State.RightOpen)
			{
				leftAnim.gameObject.SetActive(false);
				rightAnim.gameObject.SetActive(true);
				rightAnim.GotoLastFrame();
			}
		}

		public override void QuicklyTouch(TouchEventData touchEventData)
		{
			base.QuicklyTouch(touchEventData);
			
			if (leftAnim.isPlaying || rightAnim.isPlaying)
			{
				return;
			}
			
			RaycastHit2D hit = Physics2D.Raycast(touchEventData.curPos, Vector2.zero, 15, 1 << (int)SortingLayerUtil.ID.COLL);
			if (hit.collider != null)
			{
				if (hit.collider.transform == leftDoor)
				{
					// Touching either door while one side is open closes the fridge, even if the
					// touched door is not the open one.
					if (state == State.Close)
					{
						state = State.LeftOpen;
						rightAnim.gameObject.SetActive(false);
						leftAnim.gameObject.SetActive(true);
						leftAnim.Play();
						Singleton<AudioManager>.Instance.PlaySound("sound_refrigerator_open");
					}
					else
					{
						Singleton<AudioManager>.Instance.PlaySound("sound_refrigerator_close");
						CloseDoor();
					}
				}
				else if (hit.collider.transform == rightDoor)
				{
					if (state == State.Close)
					{
						state = State.RightOpen;
						leftAnim.gameObject.SetActive(false);
						rightAnim.gameObject.SetActive(true);
						rightAnim.Play();
						Singleton<AudioManager>.Instance.PlaySound("sound_refrigerator_open");
					}
					else
					{
						Singleton<AudioManager>.Instance.PlaySound("sound_refrigerator_close");
						CloseDoor();
					}
				}
				UpdateState();
			}
		}

		private void CloseDoor()
		{
			state = State.Close;
			// The active animation object is the side that was opened, since opening deactivates
			// the other one.
			if (leftAnim.gameObject.activeSelf)
			{
				leftAnim.PlayReversed();
			}
			else
			{
				rightAnim.PlayReversed();
			}
		}

		private void UpdateState()
		{
			if (coll != null)
			{
				BoxCollider2D platformCell = null;
				if (platforms != null && platforms.Count > 0)
				{
					platformCell = platforms[0].GetComponent<BoxCollider2D>();
				}

				// Closed: the main collider spans the whole front and the platform is off. Open:
				// the collider shrinks to the closed half, and the platform takes the same size
				// over the open half.
				if (state == State.Close)
				{
					coll.offset = new Vector2(0, -0.2f);
					coll.size = new Vector2(5.34f, 1.49f);
					platformCell.enabled = false;
				}
				else if (state == State.LeftOpen)
				{
					coll.offset = new Vector2(1.21f, -0.2f);
					coll.size = new Vector2(2.91f, 1.49f);
					platformCell.offset = new Vector2(-1.12f, -0.2f);
					platformCell.size = coll.size;
					platformCell.enabled = true;
				}
				else if (state == State.RightOpen)
				{
					coll.offset = new Vector2(-1.12f, -0.2f);
					coll.size = new Vector2(2.94f, 1.49f);
					platformCell.offset = new Vector2(1.21f, -0.2f);
					platformCell.size = coll.size;
					platformCell.enabled = true;
				}
			}
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);

			if (state != State.Close)
			{
				obj[AttributeName.STATE] = (int)state;
			}
		}
	}

}
