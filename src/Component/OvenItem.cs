/*
 * Cooks burnable items placed in an oven container. Attaching a burnable item switches burning on
 * and starts that item burning. While the oven burns, LateUpdate passes each frame's elapsed time
 * to every burnable child. Releasing a burnable item switches burning off once no burnable child
 * remains. IsBurn starts or stops the smoke effect and the looping grill sound.
 */
using Game.Core;
using Game.Manager;
using Game.Main.Model;
using UnityEngine;
using static Game.Component.BaseItem;
using Game.Const;

namespace Game.Component
{
    public class OvenItem : ContainerItem
    {
        public bool isBurn;

        private Transform smokeEfc;

        public OvenItem() : base()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (isBurn == false)
                return;

            // Non-burnable children sit in the oven unaffected.
            for (int i = 0; i < childItems.Count; i++)
            {
                if (childItems[i].itemData.canBurn)
                {
                    childItems[i].Burn(Time.deltaTime);
                }
            }
        }
        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            bool result = base.AttachItem(item, depthType, attachType, updatePosition);
            if (result && item.itemData.canBurn)
            {
                // Burning starts only once the base attach has taken the burnable item.
                IsBurn(true);
                item.StartBurn();
            }

            return result;
        }

        public override void ReleaseAttachItem(BaseItem item)
        {
            base.ReleaseAttachItem(item);

            // Only the removal of a burnable item can turn the oven off, and only when none of the
            // remaining children can burn.
            if (isBurn && item.itemData.canBurn)
            {
                bool hasCook = false;
                for (int i = 0; i < childItems.Count; i++)
                {
                    if (childItems[i].itemData.canBurn)
                    {
                        hasCook = true;
                        break;
                    }
                }
                if (!hasCook)
                {
                    IsBurn(hasCook);
                }
            }
        }

        public void IsBurn(bool val)
        {
            // A call with the current value returns early, so a second burnable item does not
            // restart the smoke or the sound.
            if (isBurn == val)
                return;

            isBurn = val;

            if (isBurn)
            {
                ShowSmokeEffect();

                Singleton<AudioManager>.Instance.PlayAudio("sound_grilling", true, GetAudioPlayer(true));
            }
            else
            {
                // Stopping only ends the effect's loop; the spawned effect stays attached and is
                // reused when burning resumes.
                SetEffectLoop(smokeEfc, false);

                RemoveAudioPlayer();
            }
        }

        private void ShowSmokeEffect()
        {
            if (!string.IsNullOrEmpty(itemData.effect))
            {
                // The effect is spawned from the pool once, on the first burn, and only if the
                // model has an "Efc" point; it is parented there at zero offset and unit scale.
                if (smokeEfc == null)
                {
                    Transform efcPoint = model.Find("Efc");
                    if (efcPoint != null)
                    {
                        smokeEfc = Singleton<GamePoolManager>.Instance.Spawn(PathConst.EFFECT + itemData.effect);
                        if (smokeEfc != null)
                        {
                            smokeEfc.SetParent(efcPoint);
                            smokeEfc.localPosition = Vector3.zero;
                            smokeEfc.localScale = Vector3.one;
                        }
                    }
                }

                SetEffectLoop(smokeEfc, true);
            }
        }
    }
}
