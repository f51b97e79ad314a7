using Game.Const;
using Game.Main.Model;
using SimpleJSON;

namespace Game.Component
{
	/// <summary>
	/// Elevator that carries items between maps. (scriptType 73) What stands in it saves its spot
	/// there (keys 56 to 58, written by BaseItem for every child of an elevator), and on entering
	/// a place Scene puts it back in that place's elevator at that spot. A character in it is kept
	/// in the drawer's archive, which every place shares, so it comes out of the elevator of the
	/// next place entered: that entry is a transfer, and the camera starts at the elevator.
	/// </summary>
	public class ElevatorItem : BaseItem
	{
		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			for (int i = 0; i < childItems.Count; i++)
			{
				if (childItems[i].itemData.scriptType == ItemScriptTypeConst.CHARACTER)
				{
					SceneModel.Instance.isElevatorTransfer = true;
				}
			}
		}
	}
}
