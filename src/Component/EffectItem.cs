using Game.Const;
using Game.Core;
using Game.Main.Model;
using Game.Manager;
using UnityEngine;

namespace Game.Component
{
	/// <summary>
	/// Item that shows its effect (scriptType 78): itemData.effect plays on, looping, at the
	/// Model/Efc point, as the oven shows its smoke there.
	/// </summary>
	public class EffectItem : BaseItem
	{
		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			Transform efcPoint = model.Find("Efc");
			if (efcPoint != null)
			{
				Transform efc = Singleton<GamePoolManager>.Instance.Spawn(PathConst.EFFECT + itemData.effect);
				if (efc != null)
				{
					efc.SetParent(efcPoint);
					efc.localPosition = Vector3.zero;
					efc.localScale = Vector3.one;
					SetEffectLoop(efc, true);
				}
			}
		}
	}
}
