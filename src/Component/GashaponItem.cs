/*
 * Capsule machine item that, on a quick tap, replaces itself with the first item in its createIds
 * list, drops the new item from its own position and plays an explosion sound with two effects
 * just in front of it. Without createIds it only logs an error.
 */
using SimpleJSON;
using UnityEngine;
using Game.Const;
using Game.XH;

namespace Game.Component
{
    /// <summary>
    /// 扭蛋机
    /// </summary>
    public class GashaponItem : BaseItem
    {
        public GashaponItem()
            : base()
        {
        }

        public override void Init(Game.Main.Model.ItemArchiveData data)
        {
            base.Init(data);
            Transform icon = model.Find("Icon");
            // The icon is offset by one inner gap in positive local z relative to the model.
            icon.SetLocalZ(ZAxisConst.ITEM_INSIDE_GAP);
        }

        public override void QuicklyTouch(Game.Main.Model.TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            if (itemData.createIds != null)
            {
                // Only the first configured id is used; the effects are placed ITEM_INSIDE_EFC
                // nearer in z than the new item.
                BaseItem newItem = Game.Core.Singleton<Game.Main.View.Scene>.Instance.ChangeItem(this, itemData.createIds[0]);
                if (newItem != null)
                {
                    newItem.DropDown(transform.position);
                    //播放音效
                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_explode");
                    Game.Core.Singleton<Game.Manager.EffectManager>.Instance.ShowEffect(Game.Const.PathConst.EFFECT + "efc_explode_1", newItem.transform.position + new Vector3(0, 0, -ZAxisConst.ITEM_INSIDE_EFC), 1);
                    Game.Core.Singleton<Game.Manager.EffectManager>.Instance.ShowEffect(Game.Const.PathConst.EFFECT + "efc_blink_1", newItem.transform.position + new Vector3(0, 0, -ZAxisConst.ITEM_INSIDE_EFC), 3);
                }
            }
            else
            {
                Trace.LogError("物件" + itemData.id + "未配置创建物件对象", null);
            }
        }
    }
}
