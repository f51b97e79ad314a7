/*
 * Trash can that squashes briefly when destroying an item, and accepts an item for destruction
 * only when it is at or above its DestroyPoint.
 */
using UnityEngine;
using Game.Core;
using Game.Manager;
using Game.XH;

namespace Game.Component
{
	public class TrashcanItem : BaseItem 
	{
		public enum Anim
		{
			Static,
			Shake
		}
		protected Anim anim;
		protected float animTimer;

		private Transform destroyPoint;

		public TrashcanItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);

			destroyPoint = model.Find ("DestroyPoint");
		}

		protected override void LateUpdate ()
		{
			if (anim == Anim.Static)
			{
				return;
			}
			
			if (anim == Anim.Shake)
			{
				animTimer += Time.deltaTime;
				// The shake runs in two 0.1 second halves: the scale goes to 1.1 wide and 0.9
				// tall, then back. Example: at 0.05 s the scale is 1.05 by 0.95; after 0.2 s it
				// snaps to 1 and the animation stops.
				if (animTimer <= 0.1f)
				{
					transform.SetLocalScaleXY (Mathf.Lerp (1.0f, 1.1f, animTimer * 10), Mathf.Lerp (1.0f, 0.9f, animTimer * 10));
				}
				else if (animTimer <= 0.2f)
				{
					transform.SetLocalScaleXY (Mathf.Lerp (1.1f, 1.0f, (animTimer - 0.1f) * 10), Mathf.Lerp (0.9f, 1.0f, (animTimer - 0.1f) * 10));
				}
				else
				{
					transform.SetLocalScaleXY (1.0f, 1.0f);
					anim = Anim.Static;
				}
			}
		}

		public override void PlayDestroyShakeAnim ()
		{
			base.PlayDestroyShakeAnim();
			anim = Anim.Shake;
			animTimer = 0;
		}

		public override bool CanDestroyItem(BaseItem item)
		{
			Vector3 itemPos = item.transform.position;

			// Compares world y only; x is ignored.
			if (itemPos.y >= destroyPoint.position.y)
			{
				return true;
			}

			return false;
		}
	}
}
