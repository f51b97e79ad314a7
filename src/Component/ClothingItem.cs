/*
 * A top or a pair of pants that either sits folded as an icon or unfolds into a full set of body
 * sprites, and that can be put onto a character. TouchDown unfolds it. TouchUp and ResetState call
 * CheckState, which hides the item when worn, unfolds it on a parent of type 3 or scriptType 17,
 * and folds it otherwise. InitBody fills the body sprites once from the shared character resource,
 * using the item's tops or pants id. While the item is dragged, CheckColls looks for a character's
 * body or leg trigger and hands the clothing over through ChangeTops or ChangePants, after which
 * the pants are removed by an event.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Game.Const;
using Game.Core;
using Game.Main.Model;
using Game.XH;
using Game.Manager;
using BasicScript.Component;

namespace Game.Component
{
    public class ClothingItem : BaseItem
    {
        public enum State
        {
            Fold,//折叠
            Unfold//展开
        }

        public State state;
        public Transform body;
        /// <summary>
        /// Id of the icon printed on the top; SetIcon compares against it and PackData archives it.
        /// </summary>
        public int topsIconId;
        /// <summary>
        /// Guards InitBody so the sprites are copied only once per instance.
        /// </summary>
        bool isInitBody;

        SpriteAssets spriteAssets;
        Transform icon;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            body = model.Find("Body");
            // The icon is set here, since SetIcon returns early on an unchanged id.
            SetIcon(data.topsIconId);
            // icon must be found before SetFoldSprite below, which reads its SpriteRenderer.
            icon = model.Find("Icon");
            // spriteAssets must be assigned before SetFoldSprite, because GetSprite returns null
            // without it.
            spriteAssets = transform.GetComponent<SpriteAssets>();
            if (itemData.type == ItemTypeConst.TOPS)
                SetFoldSprite(itemData.topsId);
            else
                SetFoldSprite(itemData.pantsId);
        }

        public void SetState(State val)
        {
            // Returns when the value is unchanged, so a first call with the field's current value
            // applies nothing to the icon, body or collider.
            if (state == val) return;
            state = val;
            if (state == State.Fold)
            {
                icon.gameObject.SetActive(true);
                body.gameObject.SetActive(false);
                if (itemData.type == ItemTypeConst.TOPS)//上装
                {
                    coll.offset = new Vector2(0, 0.21f);
                    coll.size = new Vector2(0.57f, 0.426f);
                }
                else//下装
                {
                    coll.offset = new Vector2(0, 0.19f);
                    coll.size = new Vector2(0.58f, 0.38f);
                }
                SetPlatformColliderEnable(true);
            }
            else if (state == State.Unfold)
            {
                icon.gameObject.SetActive(false);
                // InitBody runs before the body is shown, so the sprites are in place on the first
                // reveal.
                InitBody();
                body.gameObject.SetActive(true);
                if (itemData.type == ItemTypeConst.TOPS)//上装
                {
                    coll.offset = new Vector2(0, 0.38f);
                    coll.size = new Vector2(0.5f, 0.6f);
                }
                else//下装
                {
                    coll.offset = new Vector2(0, 0.24f);
                    coll.size = new Vector2(0.5f, 0.6f);
                }
                SetPlatformColliderEnable(false);
            }
        }

        public void InitBody()
        {
            if (!isInitBody)
            {
                isInitBody = true;

                // Source sprites are looked up in the shared character resource by paths such as
                // Model/Body/Tops/ followed by the id; a missing path clears the target sprite in
                // ChangeSprite.
                Transform sd = Singleton<AssetBundleManager>.Instance.characterResource.transform;
                if (itemData.type == ItemTypeConst.TOPS)
                {
                    // Z offsets in multiples of ITEM_INSIDE_GAP set the draw order of the upper
                    // arms, lower arms, tops icon and back within the body.
                    body.Find("LeftHand/UpperArm").localPosition = new Vector3(0, 0, 2 * ZAxisConst.ITEM_INSIDE_GAP);
                    XHTransform.SetLocalZ(body.Find("LeftHand/UpperArm/LowerArm"), -ZAxisConst.ITEM_INSIDE_GAP);
                    body.Find("RightHand/UpperArm").localPosition = new Vector3(0, 0, 2 * ZAxisConst.ITEM_INSIDE_GAP);
                    XHTransform.SetLocalZ(body.Find("RightHand/UpperArm/LowerArm"), -ZAxisConst.ITEM_INSIDE_GAP);
                    XHTransform.SetLocalZ(body.Find("Tops/Icon"), -ZAxisConst.ITEM_INSIDE_GAP);
                    XHTransform.SetLocalZ(body.Find("Tops/Back"), ZAxisConst.ITEM_INSIDE_GAP);

                    SetIcon(topsIconId);
                    ChangeSprite(body.Find("Tops/Sprite"), sd.Find("Model/Body/Tops/" + itemData.topsId));
                    ChangeSprite(body.Find("Tops/Back/Sprite"), sd.Find("Model/Body/Tops/" + itemData.topsId + "Back"));

                    ChangeSprite(body.Find("LeftHand/UpperArm/Clothing/Sprite"), sd.Find("Model/Body/LeftHand/UpperArm/Clothing/" + itemData.topsId));
                    ChangeSprite(body.Find("LeftHand/UpperArm/LowerArm/Clothing/Sprite"), sd.Find("Model/Body/LeftHand/UpperArm/LowerArm/Clothing/" + itemData.topsId));

                    ChangeSprite(body.Find("RightHand/UpperArm/Clothing/Sprite"), sd.Find("Model/Body/RightHand/UpperArm/Clothing/" + itemData.topsId));
                    ChangeSprite(body.Find("RightHand/UpperArm/LowerArm/Clothing/Sprite"), sd.Find("Model/Body/RightHand/UpperArm/LowerArm/Clothing/" + itemData.topsId));
                }
                else if (itemData.type == ItemTypeConst.PANTS)
                {
                    // The legs use a single gap for both the upper and lower leg, unlike the arms,
                    // which use 2 gaps for the upper arm and a negative gap for the lower arm.
                    body.Find("LeftLeg/UpperLeg").localPosition = new Vector3(0, 0, ZAxisConst.ITEM_INSIDE_GAP);
                    XHTransform.SetLocalZ(body.Find("LeftLeg/UpperLeg/LowerLeg"), ZAxisConst.ITEM_INSIDE_GAP);
                    body.Find("RightLeg/UpperLeg").localPosition = new Vector3(0, 0, ZAxisConst.ITEM_INSIDE_GAP);
                    XHTransform.SetLocalZ(body.Find("RightLeg/UpperLeg/LowerLeg"), ZAxisConst.ITEM_INSIDE_GAP);

                    ChangeSprite(body.Find("Pants/Sprite"), sd.Find("Model/Body/Pants/" + itemData.pantsId));

                    ChangeSprite(body.Find("LeftLeg/UpperLeg/Clothing/Sprite"), sd.Find("Model/Body/LeftLeg/UpperLeg/Clothing/" + itemData.pantsId));
                    ChangeSprite(body.Find("LeftLeg/UpperLeg/LowerLeg/Clothing/Sprite"), sd.Find("Model/Body/LeftLeg/UpperLeg/LowerLeg/Clothing/" + itemData.pantsId));

                    ChangeSprite(body.Find("RightLeg/UpperLeg/Clothing/Sprite"), sd.Find("Model/Body/RightLeg/UpperLeg/Clothing/" + itemData.pantsId));
                    ChangeSprite(body.Find("RightLeg/UpperLeg/LowerLeg/Clothing/Sprite"), sd.Find("Model/Body/RightLeg/UpperLeg/LowerLeg/Clothing/" + itemData.pantsId));
                }
            }
        }

        public override bool CanAttatchItem()
        {
            // Clothing that already carries child items cannot itself be attached.
            if (childItems.Count > 0) return false;
            return base.CanAttatchItem();
        }

        public void SetIcon(int id)
        {
            if (topsIconId == id) return;
            topsIconId = id;
            // An id below 1 clears the printed icon; for example, 0 sets the sprite to null.
            if (topsIconId < 1)
                body.Find("Tops/Icon/Sprite").GetComponent<SpriteRenderer>().sprite = null;
            else
                body.Find("Tops/Icon/Sprite").GetComponent<SpriteRenderer>().sprite = Singleton<AssetBundleManager>.Instance.GetTopsIcon(topsIconId);
        }

        public void SetFoldSprite(int id)
        {
            SpriteRenderer spriteRenderer = icon.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = GetSprite(id.ToString());
            // Raises the icon by half its sprite height, so its bottom edge sits on the item's
            // origin when the sprite pivot is centred.
            icon.localPosition = new Vector3(0, spriteRenderer.bounds.size.y / 2, 0);
        }

        private Sprite GetSprite(string id)
        {
            if (spriteAssets != null)
            {
                // Linear search by sprite name against the id's decimal string; the first match
                // wins and no match gives null.
                for (int i = 0; i < spriteAssets.data.sprites.Count; i++)
                {
                    if (spriteAssets.data.sprites[i].name.Equals(id))
                    {
                        return spriteAssets.data.sprites[i];
                    }
                }
            }
            return null;
        }

        void ChangeSprite(Transform targetTrans, Transform spriteTrans)
        {
            if (spriteTrans == null)
            {
                targetTrans.GetComponent<SpriteRenderer>().sprite = null;
                return;
            }
            targetTrans.GetComponent<SpriteRenderer>().sprite = spriteTrans.GetComponent<SpriteRenderer>().sprite;
            // The source's local position is copied too, so each sprite keeps its offset within
            // the character rig.
            targetTrans.localPosition = spriteTrans.localPosition;
        }

        public override void ResetState()
        {
            base.ResetState();
            CheckState();
        }

        public override void TouchDown(TouchEventData touchEventData)
        {
            // Unfolds only when nothing rests on it; with children it keeps its current state.
            if (childItems.Count < 1)
            {
                SetState(State.Unfold);
            }
            base.TouchDown(touchEventData);
        }

        public void CheckState()
        {
            if (attachType == AttachType.Wear)
            {
                // Worn clothing is hidden entirely, and SetState is not called.
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                if (parentItem != null)
                {
                    // On a parent of type 3 or scriptType 17 the clothing stays unfolded; any
                    // other parent, or no parent, folds it.
                    if (parentItem.itemData.type == 3 || parentItem.itemData.scriptType == 17)//床和沙发
                    {
                        SetState(State.Unfold);
                        return;
                    }
                }
                SetState(State.Fold);
            }
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            base.TouchUp(touchEventData);
            CheckState();
        }

        protected override void OnTriggerEnter2D(Collider2D collision)
        {
            // While dragged and unfolded, left and right hand triggers are dropped before reaching
            // the base handler; every other trigger falls through.
            if (isDrag && state == State.Unfold && collision.gameObject.layer == LayerConst.ITEM_COMPONENT)
            {
                ItemComponentTrigger t = collision.gameObject.GetComponent<ItemComponentTrigger>();
                if (t != null)
                {
                    if (t.type == ItemComponentTrigger.Type.LeftHand ||
                        t.type == ItemComponentTrigger.Type.RightHand)
                    {
                        return;
                    }
                }
            }
            base.OnTriggerEnter2D(collision);
        }

        protected override void CheckColls()
        {
            // Dressing is tried only when nothing rests on the clothing; the first trigger whose
            // character accepts the clothing ends the loop.
            if (childItems.Count < 1)
            {
                for (int i = 0; i < itemCompColls.Count; i++)
                {
                    ItemComponentTrigger.Type type = itemCompColls[i].trigger.type;
                    if (itemData.type == ItemTypeConst.TOPS)
                    {
                        if (type == ItemComponentTrigger.Type.Body)
                        {
                            if (itemCompColls[i].trigger.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                            {
                                // On success, CheckState re-evaluates visibility and folding, and
                                // base.CheckColls is skipped.
                                if (((CharacterItem)itemCompColls[i].trigger.owner).ChangeTops(this))
                                {
                                    CheckState();
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any type other than tops, pants included, matches on left or right leg
                        // triggers.
                        if (type == ItemComponentTrigger.Type.LeftLeg ||
                            type == ItemComponentTrigger.Type.RightLeg)
                        {
                            if (itemCompColls[i].trigger.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                            {
                                // Pants pass only their id; on success the item is removed through
                                // the game.remove_item event with its archive index, and
                                // base.CheckColls is skipped.
                                if (((CharacterItem)itemCompColls[i].trigger.owner).ChangePants(itemData.pantsId))
                                {
                                    GlobalEventSystem.Fire(new BaseEvent("game.remove_item", archiveData.index));
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            base.CheckColls();
        }

        protected override bool CanPlaceOnPlatform(BaseItem item)
        {
            // While it carries children, an item of type 3 is refused; otherwise the base decides.
            if (childItems.Count > 0)
            {
                if (item.itemData.type == 3)//床
                {
                    return false;
                }
            }
            return base.CanPlaceOnPlatform(item);
        }

        /// <summary>
        /// Bubble sort from the end that moves type 3 entries toward the front and otherwise orders
        /// entries by ascending world z. Null entries, or entries without an item, are left in
        /// place. For example, two non-type-3 entries with z values [3, 1] swap to [1, 3], while a
        /// non-type-3 entry followed by a type 3 entry always swaps.
        /// </summary>
        protected override void SortCollList(List<ColliderData> list)
        {
            for (int j = 0; j < list.Count - 1; j++)
            {
                for (int i = list.Count - 1; i > j; i--)
                {
                    if (list[i] == null || list[i].item == null || list[i - 1] == null || list[i - 1].item == null)
                    {
                        continue;
                    }
                    if (list[i - 1].item.itemData.type == 3)
                    {
                        continue;
                    }
                    if (list[i].item.itemData.type != 3)
                    {
                        if (list[i - 1].coll.transform.position.z <= list[i].coll.transform.position.z)
                        {
                            continue;
                        }
                    }
                    ColliderData tempData = list[i];
                    list[i] = list[i - 1];
                    list[i - 1] = tempData;
                }
            }
        }

        /// <summary>
        /// Adds topsIconId so Init can restore the printed icon.
        /// </summary>
        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.TOPS_ICON_ID] = topsIconId;
        }
    }
}
