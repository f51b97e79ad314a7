/*
 * Dispenses attached items one at a time from a machine. ResetState reads the model's "Gashapons"
 * children, whose names must parse as item ids. Each id not yet in usedIds is recorded as unused,
 * and if no attached child already has that id, a scene item is created at that child's position
 * and attached. A quick touch, accepted only while idle with some id unused, starts a one-second
 * shake. When the shake ends, LateUpdate calls CreateGashapon, which releases one random unused
 * item below the machine and moves its id to usedIds. Init restores usedIds from the archive's int
 * list and PackData writes it back.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Main.Model;
using Game.Const;

namespace Game.Component
{
    /// <summary>
    /// 扭蛋机
    /// </summary>
    public class GashaponMachineItem : BaseItem
    {
        public enum Anim
        {
            Static,
            Shake,
        }

        /// <summary>
        /// Static while idle; Shake only for the one second between an accepted touch and the
        /// dispense.
        /// </summary>
        private Anim anim;
        private float animTime;
        /// <summary>
        /// Captured when the shake starts; every jitter is offset from it, and it is restored
        /// exactly when the shake ends.
        /// </summary>
        private Vector3 originalPos;

        /// <summary>
        /// Ids still attached and available to dispense; ResetState adds to it and CreateGashapon
        /// removes from it.
        /// </summary>
        private List<int> unusedIds = new List<int>();
        private List<int> usedIds = new List<int>();
        private List<Transform> gashapons = new List<Transform>();

        public GashaponMachineItem() { }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            if (data.intList != null)
            {
                // List is a reference type, so the archived list object itself is kept, and later
                // additions from CreateGashapon go into it.
                usedIds = data.intList;
            }
        }

        public override void ResetState()
        {
            base.ResetState();
            Transform _gashapons = model.Find("Gashapons");
            int jCount = _gashapons.childCount;
            Transform jGashapon;
            for (int j = 0; j < jCount; j++)
            {
                jGashapon = _gashapons.GetChild(j);
                // Every child name must be an integer item id; int.Parse throws on anything else.
                int id = int.Parse(_gashapons.GetChild(j).name);
                if (!usedIds.Contains(id))
                {
                    unusedIds.Add(id);
                    // Skips creation when an attached child already carries this id.
                    if (!ContainsChild(id))
                    {
                        BaseItem item = Game.Core.Singleton<Game.Main.View.Scene>.Instance.CreateItem(id, jGashapon.position, 0);
                        if (item != null)
                        {
                            AttachItem(item, DepthType.Behind, AttachType.Place, false);
                        }
                    }
                }
                gashapons.Add(jGashapon);
            }
        }

        private bool ContainsChild(int id)
        {
            int jCount = childItems.Count;
            for (int j = 0; j < jCount; ++j)
            {
                if (childItems[j].itemData.id == id)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void LateUpdate()
        {
            if (anim == Anim.Shake)
            {
                animTime += Time.deltaTime;
                // Shaking lasts one second; each earlier frame moves x and y by up to 0.04 either
                // way from originalPos.
                if (animTime >= 1.0f)
                {
                    anim = Anim.Static;
                    CreateGashapon();
                    SetPosition(originalPos.x, originalPos.y);
                }
                else
                {
                    SetPosition(originalPos.x + Random.Range(-0.04f, 0.04f), originalPos.y + Random.Range(-0.04f, 0.04f));
                }
            }
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            // Ignores touches while a shake is running or once no unused id remains.
            if (anim != Anim.Static || unusedIds.Count <= 0)
            {
                return;
            }
            anim = Anim.Shake;
            animTime = 0.0f;
            originalPos = transform.position;
        }

        private void CreateGashapon()
        {
            if (unusedIds.Count > 0)
            {
                // With int arguments Random.Range excludes the upper bound, so any index from 0 to
                // Count - 1 can be chosen.
                int id = unusedIds[Random.Range(0, unusedIds.Count)];
                BaseItem item = null;
                int count = childItems.Count;
                for (int i = 0; i < count; ++i)
                {
                    if (childItems[i].itemData.id == id)
                    {
                        item = childItems[i];
                        break;
                    }
                }
                // If no attached child has the chosen id, nothing moves and the id stays unused.
                if (item != null)
                {
                    ReleaseAttachItem(item);
                    // Drops the item 0.1 below the machine's archived position and stores that as
                    // the item's own saved position.
                    item.SetPosition(archiveData.x, archiveData.y - 0.1f);
                    item.SetArchiveDataPosition(item.transform.position);
                    item.depthSystem.SortBaseNode();
                    unusedIds.Remove(id);
                    usedIds.Add(id);
                }
            }
        }

        public override void PackData(SimpleJSON.JSONObject obj)
        {
            base.PackData(obj);

            // While nothing has been dispensed the key is left out, so Init keeps the empty list.
            if (usedIds.Count > 0)
            {
                obj[AttributeName.INT_LIST] = PackIntList(usedIds);
            }
        }
    }
}
