/*
 * Spawns a random item from the configured list on each quick touch, until the number of created
 * items reaches createAmount. Once that limit is reached, the model's sprite is swapped to the
 * sprite of its "Empty" child. Removing a created item swaps it back.
 */
using UnityEngine;
using Game.Const;
using Game.Core;
using Game.Main.Model;
using Game.Main.View;
using Game.Manager;

namespace Game.Component
{
    public class ATMItem : BaseItem
    {
        public enum State
        {
            Full,
            Empty
        }

        /// <summary>
        /// Defaults to Full, the first enum value. CheckState changes the sprite only when this
        /// value flips.
        /// </summary>
        private State state;
        /// <summary>
        /// Captured only when switching to Empty, so the original sprite can be restored later.
        /// </summary>
        private Sprite fullSprite;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            CheckState();
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);

            if (itemData.createIds != null && archiveData.createIndexs.Count < itemData.createAmount)
            {
                // The integer Random.Range excludes its max, so the index stays within the array.
                int id = itemData.createIds[UnityEngine.Random.Range(0, itemData.createIds.Length)];
                BaseItem item = Scene.Instance.CreateItem(
                    id, 
                    transform.position + new Vector3(0, 1.4f, 0), 
                    ItemStatusType.CREATE);
                
                if (item != null)
                {
                    AddCreateItem(item);
                    item.DropDown(transform.position, false);
                    // For example, with createAmount 3, adding the third item makes the count 3
                    // and switches to Empty.
                    CheckState();
                }

                // The effect and sound still play when CreateItem returned null.
                EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", transform.position + new Vector3(0, 1.7f, -ZAxisConst.ITEM_INSIDE_EFC), 2);
                AudioManager.Instance.PlaySound("sound_atm");
            }
            else
                AudioManager.Instance.PlaySound("sound_atm_error");

        }

        void CheckState()
        {
            if (archiveData.createIndexs.Count < itemData.createAmount)
            {
                if (state == State.Empty)
                {
                    SpriteRenderer renderer = model.GetComponent<SpriteRenderer>();
                    renderer.sprite = fullSprite;
                    state = State.Full;
                }
            }
            else
            {
                if (state == State.Full)
                {
                    SpriteRenderer renderer = model.GetComponent<SpriteRenderer>();
                    fullSprite = renderer.sprite;
                    renderer.sprite = model.Find("Empty").GetComponent<SpriteRenderer>().sprite;
                    state = State.Empty;
                }
            }
        }

        public override void RemoveCreateItem(BaseItem item)
        {
            base.RemoveCreateItem(item);
            // Removal can drop the count below createAmount, which restores the full sprite.
            CheckState();
        }
    }
}
