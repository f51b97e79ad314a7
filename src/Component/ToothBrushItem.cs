/*
 * Toothbrush whose drag effect and drag sound are muted except while it touches a character's
 * mouth trigger. Entering such a trigger records it, opens the character's mouth and starts the
 * base effect and sound. Leaving that same trigger, or releasing the touch, closes the mouth and
 * clears the target.
 */
using UnityEngine;
using Game.Const;

namespace Game.Component
{
	public class ToothBrushItem : BaseItem
	{
		private CharacterItem targetItem;
		private ItemComponentTrigger targetTrigger;

		public ToothBrushItem()
		{
		}

		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init(data);
		}

        /// <summary>
        /// Left empty so that normal dragging shows no effect and plays no sound; the base versions
        /// are called directly when a mouth is entered.
        /// </summary>
        protected override void PlayDragEffect()
        {
        }

        protected override void PlayDragSound()
        {
        }

        protected override void OnItemCompTriggerEnter(ColliderData collData)
        {
            base.OnItemCompTriggerEnter(collData);

			if (collData.trigger.type == ItemComponentTrigger.Type.Mouth && collData.trigger.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER) {
				targetTrigger = collData.trigger;
				targetItem = (CharacterItem)collData.trigger.owner;
				targetItem.SetMouthState (Character.Face.MouthState.Open);

				base.PlayDragEffect ();
				base.PlayDragSound ();
			}
        }

        protected override void OnItemCompTriggerExit(ColliderData collData)
        {
            base.OnItemCompTriggerExit(collData);
			// Only the recorded mouth trigger ends the brushing; exits from other triggers are
			// ignored.
			if (collData.trigger == targetTrigger) {
				ResetTarget ();

				StopDragSound ();
				StopDragEffect ();
			}
        }

		public override void TouchUp (Main.Model.TouchEventData touchEventData)
		{
			base.TouchUp (touchEventData);
			ResetTarget ();
		}

		private void ResetTarget ()
		{
			if (targetItem != null) {
				targetItem.SetMouthState (Character.Face.MouthState.Normal);
				targetTrigger = null;
				targetItem = null;
			}
		}
	}
}
