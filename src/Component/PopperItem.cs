/*
 * Drives the popper's shake from LateUpdate. QuicklyTouch starts it only when idle and remembers
 * the position. Each frame then jitters the item up to 0.04 units around that spot, and at one
 * second it snaps back and spawns the item listed first in createIds, attached behind the popper.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Game.Main.Model;
using Game.Core;
using Game.Main.View;
using Game.Const;
using Game.Manager;

namespace Game.Component
{
	/// <summary>
	/// Popcorn popper: a quick touch shakes it for one second, then one popcorn pops out over it.
	/// </summary>
	public class PopperItem : BaseItem
	{
		public enum Anim
		{
			Static,
			Shake,
		}

		private Anim anim;
		private float animTime;
		private Vector3 originalPos;

		public PopperItem()
		{
		}

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
		}

		protected override void LateUpdate()
		{
			if (anim == Anim.Shake)
			{
				animTime += Time.deltaTime;
				if (animTime >= 1.0f)
				{
					anim = Anim.Static;
					SetPosition(originalPos.x, originalPos.y);
					CreatePopcorn();
				}
				else
				{
					SetPosition(originalPos.x + UnityEngine.Random.Range(-0.04f, 0.04f), originalPos.y + UnityEngine.Random.Range(-0.04f, 0.04f));
				}
			}
		}

		public override void QuicklyTouch(TouchEventData touchEventData)
		{
			base.QuicklyTouch(touchEventData);
			// Touches during a shake are ignored, so repeated taps do not restart the timer.
			if (anim != Anim.Static)
			{
				return;
			}
			anim = Anim.Shake;
			animTime = 0.0f;
			originalPos = transform.position;
		}
			
		private void CreatePopcorn()
		{
			// The spawn point is offset at random above and to the sides of the popper; the new
			// item's depth nodes are re-sorted after it is attached.
			BaseItem item = Singleton<Scene>.Instance.CreateItem(itemData.createIds[0], transform.position + new Vector3(UnityEngine.Random.Range(-0.39f, 0.36f), UnityEngine.Random.Range(0f, 0.18f)), 0);
			if (item != null)
			{
				AttachItem(item, DepthType.Back, AttachType.Place, false);
				item.depthSystem.SortBaseNode();
			}
		}
	}
}
