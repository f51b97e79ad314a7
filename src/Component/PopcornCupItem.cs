/*
 * Popcorn cup that is either empty or full. An empty cup with nothing placed on it absorbs a
 * popcorn item that touches it, removing that item by event and showing its own Popcorn child. A
 * full cup refuses placements and reports itself edible. The state is saved only when it is not
 * empty.
 */
using System;
using DG.Tweening;
using UnityEngine;
using SimpleJSON;
using Game.Main.Model;
using Game.Core;
using Game.Const;
using Game.Utils;
using Game.Main.View;
using Game.Manager;

namespace Game.Component
{
	public class PopcornCupItem : BaseItem
	{
		public State state;

		public enum State
		{
			Empty,
			Full,
		}

		public PopcornCupItem()
		{
		}

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			SetState((State)data.state);
		}

		public override bool CanPlaceItem(BaseItem item)
		{
			if (state == State.Full)
			{
				return false;
			}
			return base.CanPlaceItem(item);
		}
			
		protected override void OnItemTriggerEnter(ColliderData collData)
		{
			base.OnItemTriggerEnter(collData);
			// The childItems check stops a cup that already holds something from swallowing
			// popcorn.
			if (state == State.Empty && collData.item.itemData.type == ItemTypeConst.POPCORN && childItems.Count < 1)
			{
				GlobalEventSystem.Fire(new BaseEvent("game.remove_item", collData.item.archiveData.index));
				SetState(State.Full);
			}
		}

		public void SetState(State val)
		{
			// Returns early when nothing changes; since state starts as Empty, loading an empty
			// cup leaves the Popcorn child as the model set it.
			if (this.state == val)
			{
				return;
			}
			this.state = val;
			if (state == State.Empty)
			{
				model.Find("Popcorn").gameObject.SetActive(false);
			}
			else
			{
				model.Find("Popcorn").gameObject.SetActive(true);
			}
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			if (state != State.Empty)
			{
				obj[AttributeName.STATE] = (int)state;
			}
		}

		public override bool CanEat()
		{
			return state == State.Full;
		}
	}

}
