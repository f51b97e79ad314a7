/*
 * Vibrator that jitters its first platform while a character on it is static. Attaching a
 * character records it, shows the scanner displayer and plays a looping sound. Releasing that
 * character hides the displayer and removes the audio player. Both paths then defer to the base
 * attach or release.
 */
using UnityEngine;
using Game.Manager;
using Game.Core;
using Game.Const;

namespace Game.Component
{
	public class VibratorItem : BaseItem 
	{
		private CharacterItem character;
		private Transform targetPlatform;
		private Vector3 originalPosition;
		private bool isChangeToOriginal;

		public VibratorItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);

			targetPlatform = platforms [0];
			// Rest position that the jitter offsets are added to and that is restored afterwards.
			originalPosition = targetPlatform.localPosition;
		}
		
		protected override void LateUpdate ()
		{
			if(character != null && character.IsStatic())
			{
				// Each frame picks a new offset within 0.05 in x and 0.02 in y of the rest
				// position.
				platforms [0].localPosition = originalPosition + new Vector3(Random.Range(-0.05f, 0.05f), Random.Range(-0.02f, 0.02f));
				isChangeToOriginal = false;
			}
			else if(!isChangeToOriginal)
			{
				// isChangeToOriginal makes this reset happen once, not on every idle frame.
				targetPlatform.localPosition = originalPosition;
				isChangeToOriginal = true;
			}
		}

		public override bool AttachItem(BaseItem item, DepthType depthType, BaseItem.AttachType attachType, bool updatePosition)
		{
			if(item.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
			{
				character = (CharacterItem)item;

				// 显示环视显示器
				ScannerDisplayerItem scannerDisplayerItem = (ScannerDisplayerItem)Core.Singleton<Main.View.Scene>.Instance.GetItemByScriptType(ItemScriptTypeConst.SCANNER_DISPLAYER);
				// The sound starts only when the displayer exists, matching its removal on
				// release.
				if(scannerDisplayerItem != null)
				{
					scannerDisplayerItem.IsShowDisplayer(true);
					Singleton<AudioManager>.Instance.PlayAudio("sound_vibrator", true, GetAudioPlayer(true));
				}
			}
			return base.AttachItem(item, depthType, attachType, updatePosition);
		}

		public override void ReleaseAttachItem (BaseItem item)
		{
			if(item == character)
			{
				character = null;
				ScannerDisplayerItem scannerDisplayerItem = (ScannerDisplayerItem)Core.Singleton<Main.View.Scene>.Instance.GetItemByScriptType(ItemScriptTypeConst.SCANNER_DISPLAYER);
				if(scannerDisplayerItem != null)
				{
					scannerDisplayerItem.IsShowDisplayer(false);
					RemoveAudioPlayer();
				}
			}
			base.ReleaseAttachItem (item);
		}
	}
}
