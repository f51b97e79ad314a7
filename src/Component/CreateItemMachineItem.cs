/*
 * Keeps one generated item at the machine. Whenever the machine is reset, or an attached or
 * created item leaves it, CreateItem spawns the first id in createIds.
 */
namespace Game.Component
{
    using Game.Core;
    using Game.Main.Model;
    using Game.Main.View;
    using System;
    using UnityEngine;

    public class CreateItemMachineItem : BaseItem
    {
        private void CreateItem()
        {
            // All three conditions must hold: nothing attached, an id list configured, and fewer
            // created indexes than createAmount; e.g. with createAmount 3 and three created
            // indexes, nothing spawns.
            if (((this.childItems.Count <= 0) && (this.itemData.createIds != null)) && (this.archiveData.createIndexs.Count < this.itemData.createAmount))
            {
                Transform t = this.model.Find("CreatePoint");
                // The item appears at the optional CreatePoint child, or else at the machine's own
                // position, and is attached behind the machine without being repositioned.
                Vector3 worldPos = (t != null) ? t.position : base.transform.position;
                BaseItem item = Singleton<Scene>.Instance.CreateItem(this.itemData.createIds[0], worldPos, 0);
                this.AttachItem(item, DepthType.Back, AttachType.Place, false);
                item.depthSystem.SortBaseNode();
                this.AddCreateItem(item);
            }
        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        public override void RemoveCreateItem(BaseItem item)
        {
            base.RemoveCreateItem(item);
            this.CreateItem();
        }

        public override void ReleaseAttachItem(BaseItem item)
        {
            base.ReleaseAttachItem(item);
            this.CreateItem();
        }

        public override void ResetState()
        {
            base.ResetState();
            this.CreateItem();
        }
    }
}
