using Game.Const;
using Game.Main.Model;
using Game.Main.View;
using Game.Manager;
using UnityEngine;

namespace Game.Component
{
	/// <summary>
	/// Slot machine. (scriptType 63) A tap pulls the handle (SLOT_MACHINE_1) and the reels spin
	/// for a second (SLOT_MACHINE_2, looped), as the capsule machine shakes; then it wins or loses
	/// at random (SLOT_MACHINE_SUCCESS or SLOT_MACHINE_FAILURE). A win pays one of createIds as
	/// the ATM does, while fewer than createAmount of them are out; else it is a loss.
	/// </summary>
	public class SlotMachineItem : BaseItem
	{
		public enum Anim
		{
			Static,
			Spin
		}

		private Anim anim;
		private float animTime;

		protected override void LateUpdate()
		{
			base.LateUpdate();
			if (anim == Anim.Spin)
			{
				animTime += Time.deltaTime;
				if (animTime >= 1.0f)
				{
					anim = Anim.Static;
					RemoveAudioPlayer();
					Stop();
				}
			}
		}

		public override void QuicklyTouch(TouchEventData touchEventData)
		{
			base.QuicklyTouch(touchEventData);
			// Taps while the reels spin are ignored.
			if (anim != Anim.Static)
			{
				return;
			}
			anim = Anim.Spin;
			animTime = 0;
			AudioManager.Instance.PlaySound(AudioConst.SLOT_MACHINE_1);
			AudioManager.Instance.PlayAudio(AudioConst.SLOT_MACHINE_2, true, GetAudioPlayer(true));
		}

		private void Stop()
		{
			if (Random.Range(0, 2) == 0 && itemData.createIds != null && archiveData.createIndexs.Count < itemData.createAmount)
			{
				int id = itemData.createIds[Random.Range(0, itemData.createIds.Length)];
				BaseItem item = Scene.Instance.CreateItem(id, transform.position + new Vector3(0, 1.4f, 0), ItemStatusType.CREATE);
				if (item != null)
				{
					AddCreateItem(item);
					item.DropDown(transform.position, false);
				}
				EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", transform.position + new Vector3(0, 1.7f, -ZAxisConst.ITEM_INSIDE_EFC), 2);
				AudioManager.Instance.PlaySound(AudioConst.SLOT_MACHINE_SUCCESS);
			}
			else
			{
				AudioManager.Instance.PlaySound(AudioConst.SLOT_MACHINE_FAILURE);
			}
		}
	}
}
