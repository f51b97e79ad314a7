/*
 * Razor that shaves a character. While it is dragged, its model jitters slightly around its start
 * position. When its trigger has stayed on a character's head for more than 0.6 seconds, it calls
 * SetHair(0) on that character, plays a sound and an effect, then forgets the target. Releasing it
 * clears the target and timer and resets the model's offset.
 */
using System;
using DG.Tweening;
using UnityEngine;
using SimpleJSON;
using Game.Main.Model;
using Game.Core;
using Game.Main.View;
using Game.Const;
using Game.Utils;
using Game.Manager;

namespace Game.Component
{
	public class RazorItem : BaseItem
	{
		private GameObject targetObject;
		private BaseItem targetItem;
		private float stayTime;
		private Vector3 originalPos;
		
		public RazorItem()
		{
		}

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			originalPos = model.localPosition;
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
		
			if (targetItem != null)
			{
				stayTime += Time.deltaTime;
				if (stayTime > 0.6f)
				{
					((CharacterItem)targetItem).SetHair(0);
					Singleton<AudioManager>.Instance.PlaySound("sound_blink");
					Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1", targetItem.transform.position + new Vector3(0, 2.8f, -ZAxisConst.ITEM_INSIDE_EFC), 3);
					targetObject = null;
					targetItem = null;
				}
			}

			if (isDrag)
			{
				// The jitter moves the child model, not the item, so the dragged position itself
				// is unaffected.
				XH.XHTransform.SetLocalXY(model, originalPos.x + UnityEngine.Random.Range(-0.01f, 0.01f), originalPos.y + UnityEngine.Random.Range(-0.01f, 0.01f));
			}
		}
			
		protected override void OnItemCompTriggerEnter(ColliderData collData)
		{
			base.OnItemCompTriggerEnter(collData);
			// Keeps the first character's head only; other heads are ignored until the current one
			// is left.
			if (targetObject == null && collData.trigger.type == ItemComponentTrigger.Type.Head
				&& collData.trigger.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
			{
				targetObject = collData.coll.gameObject;
				targetItem = collData.trigger.owner;
				stayTime = 0;
			}
		}

		protected override void OnItemCompTriggerExit(ColliderData collData)
		{
			base.OnItemCompTriggerExit(collData);
			// Only leaving the tracked collider resets the timer; leaving any other trigger
			// changes nothing.
			if (targetObject != null && collData.coll.gameObject == targetObject)
			{
				targetObject = null;
				targetItem = null;
				stayTime = 0;
			}
		}

		public override void TouchUp(TouchEventData touchEventData)
		{
			targetObject = null;
			targetItem = null;
			stayTime = 0;
			XH.XHTransform.SetLocalXY(model, originalPos.x, originalPos.y);
			base.TouchUp(touchEventData);
		}
	}

}
