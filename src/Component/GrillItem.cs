/*
 * Keeps a grill's burning state in step with what sits on it. Attaching a burnable item, or
 * releasing one while burning, calls CheckState, which recomputes which smoke slots have a
 * burnable child over them. If any slot is lit, the state becomes Burn, a looping grilling sound
 * plays and the smoke effects are shown per slot; otherwise the sound is removed and every smoke
 * effect stops looping. While in Burn, LateUpdate calls Burn on each burnable child every frame.
 * Slots come from model children whose names start with "Efc", in child order, and that same index
 * is shared by smokeEnableds, efcIntervals, efcTrans and smokeEfcs.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Core;
using Game.Const;
using Game.Main.Model;
using Game.Manager;
using Game.XH;

namespace Game.Component
{
    /// <summary>
    /// 烤架
    /// </summary>
    public class GrillItem : BaseItem
    {
        public enum State
        {
            Normal,
            Burn,
        }
        /// <summary>
        /// Normal means no burnable child is over any slot; Burn makes LateUpdate heat burnable
        /// children.
        /// </summary>
        public State state;

        /// <summary>
        /// Slot anchor transforms, collected on the first ShowSmokeEffect; each spawned smoke
        /// effect is parented to one of them.
        /// </summary>
        private List<Transform> efcTrans;
        /// <summary>
        /// Spawned smoke effects; the one at index i sits under efcTrans[i].
        /// </summary>
        private List<Transform> smokeEfcs = new List<Transform>();
        /// <summary>
        /// One flag per slot, recomputed on every CheckState; null until the first call.
        /// </summary>
        private List<bool> smokeEnableds;
        /// <summary>
        /// Local x of each slot anchor, used as the right edge of that slot's range.
        /// </summary>
        private List<float> efcIntervals;

        public GrillItem() { }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (state == State.Normal)
            {
                return;
            }
            int count = childItems.Count;
            BaseItem item;
            for (int i = 0; i < count; ++i)
            {
                item = childItems[i];
                // Only children whose data allows burning are heated; other children are left
                // alone.
                if (item.itemData.canBurn)
                {
                    item.Burn(Time.deltaTime);
                }
            }
        }

        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            bool result = base.AttachItem(item, depthType, attachType, updatePosition);
            // The state is re-evaluated whatever the base attach returned, and only after that
            // does the item start burning.
            if (item.itemData.canBurn)
            {
                CheckState();
                item.StartBurn();
            }
            return result;
        }

        public override void ReleaseAttachItem(BaseItem item)
        {
            base.ReleaseAttachItem(item);
            // While Normal no slot is lit, and a release cannot light one, so the check is
            // skipped.
            if (state == State.Burn && item.itemData.canBurn)
            {
                CheckState();
            }
        }

        public void CheckState()
        {
            CalculateSmokeEnabled();
            bool anySmoke = false;
            for (int i = 0; i < smokeEnableds.Count; ++i)
            {
                if (smokeEnableds[i])
                {
                    anySmoke = true;
                    break;
                }
            }
            // A single lit slot is enough to put the whole grill into Burn.
            if (anySmoke)
            {
                state = State.Burn;
            }
            else
            {
                state = State.Normal;
            }

            if (state == State.Burn)
            {
                Singleton<AudioManager>.Instance.PlayAudio("sound_grilling", true, GetAudioPlayer(true));
                ShowSmokeEffect();
            }
            else
            {
                RemoveAudioPlayer();
                HideSmokeEffect();
            }
        }

        private void CalculateSmokeEnabled()
        {
            // Runs once: the slot lists are built from model children with the Efc prefix, in
            // child order.
            if (smokeEnableds == null)
            {
                smokeEnableds = new List<bool>();
                efcIntervals = new List<float>();
                Transform effect;
                int count = model.childCount;
                for (int i = 0; i < count; ++i)
                {
                    effect = model.GetChild(i);
                    if (effect.name.StartsWith("Efc"))
                    {
                        smokeEnableds.Add(false);
                        efcIntervals.Add(effect.localPosition.x);
                    }
                }
            }
            // With no Efc children every list is empty, so CheckState finds no smoke and the grill
            // stays Normal.
            int gCount = smokeEnableds.Count;
            if (gCount > 0)
            {
                for (int i = 0; i < gCount; ++i)
                {
                    smokeEnableds[i] = false;
                }
                int cCount = childItems.Count;
                int eCount = efcIntervals.Count;
                for (int i = 0; i < cCount; ++i)
                {
                    BaseItem item = childItems[i];
                    if (!item.itemData.canBurn)
                    {
                        continue;
                    }
                    for (int j = 0; j < eCount; ++j)
                    {
                        // Each burnable child lights the first slot whose x is at or beyond its
                        // own local x, and the last slot takes anything further right. Example:
                        // with slots at x = -1, 0 and 1, a child at 0.4 fails against -1 and 0 and
                        // lights slot 2. A child at 2.5 also lights slot 2, because it is the last
                        // slot. A child at -2 lights slot 0.
                        if (j == eCount - 1 || item.transform.localPosition.x <= efcIntervals[j])
                        {
                            if (!smokeEnableds[j])
                            {
                                smokeEnableds[j] = true;
                            }
                            break;
                        }
                    }
                }
            }
        }

        private void HideSmokeEffect()
        {
            int count = smokeEfcs.Count;
            for (int i = 0; i < count; ++i)
            {
                SetEffectLoop(smokeEfcs[i], false);
            }
        }

        public override void UpdateFrontDepth()
        {
            base.UpdateFrontDepth();

            // In the "1" layout the effect anchors sit just in front of the front thickness, so
            // their z follows that thickness each time this runs.
            if (efcTrans != null && itemData.scriptParams.Equals("1"))
            {
                int count = efcTrans.Count;
                for (int i = 0; i < count; ++i)
                {
                    XHTransform.SetLocalZ(efcTrans[i], -depthSystem.frontThickness - 0.00019f);
                }
            }
        }

        private void ShowSmokeEffect()
        {
            // An empty effect name means no smoke is spawned or shown.
            if (!string.IsNullOrEmpty(itemData.effect))
            {
                //烟雾效果
                if (efcTrans == null)
                {
                    Transform jEffect;
                    efcTrans = new List<Transform>();
                    int count = model.childCount;
                    for (int i = 0; i < count; ++i)
                    {
                        jEffect = model.GetChild(i);
                        // Every model child gets a z offset, not just the Efc anchors: just past
                        // the front thickness for scriptParams "1", and otherwise one inside gap
                        // negative.
                        if (itemData.scriptParams.Equals("1"))
                        {
                            XHTransform.SetLocalZ(jEffect, -depthSystem.frontThickness - 0.00019f);
                        }
                        else
                        {
                            XHTransform.SetLocalZ(jEffect, -ZAxisConst.ITEM_INSIDE_GAP);
                        }
                        if (jEffect.name.StartsWith("Efc"))
                        {
                            efcTrans.Add(jEffect);
                        }
                    }
                }
                // Effects are spawned once per slot, in slot order; if the pool returns null for a
                // slot the counts stay unequal and the missing slots are tried again next time.
                if (efcTrans.Count != smokeEfcs.Count)
                {
                    for (int i = smokeEfcs.Count; i < efcTrans.Count; i++)
                    {
                        Transform smokeEfc = Singleton<GamePoolManager>.Instance.Spawn(PathConst.EFFECT + itemData.effect);
                        if (smokeEfc != null)
                        {
                            // The anchor is picked by smokeEfcs.Count rather than i, so the next
                            // effect that spawns goes under the first slot still missing one, even
                            // after a failed spawn.
                            smokeEfc.SetParent(efcTrans[smokeEfcs.Count]);
                            smokeEfc.localPosition = Vector3.zero;
                            smokeEfc.localScale = Vector3.one;
                            smokeEfcs.Add(smokeEfc);
                        }
                    }
                }
                UpdateSmokeEfc();
            }
        }

        private void UpdateSmokeEfc()
        {
            int count = smokeEfcs.Count;
            for (int i = 0; i < count; ++i)
            {
                // Looping follows the slot flag with the same index; nothing changes while the
                // flags have not been built.
                if (smokeEnableds != null && smokeEnableds.Count > 0)
                {
                    if (smokeEnableds[i])
                    {
                        SetEffectLoop(smokeEfcs[i], true);
                    }
                    else
                    {
                        SetEffectLoop(smokeEfcs[i], false);
                    }
                }
            }
        }
    }
}
