/*
 * Food item that can stack onto other stackable food, change into another item when dropped from
 * height, and brown while burning. ScriptCheckColls looks through current collisions for a free
 * stackable food, optionally swaps both items for their changeId variants, and attaches this item
 * on top through AttachItem's StackUp branch. TouchUp flags a high free-fall drop, and
 * FreeFallComplete performs the swap once the landing finishes. Burn darkens bodyColor step by
 * step and passes burn time on to burnable children; Init and PackData carry the colour through
 * saves, writing it only when it differs from white.
 */
using Game.Main.Model;
using SimpleJSON;
using UnityEngine;
using Game.Const;

namespace Game.Component
{
    /// <summary>
    /// 食物
    /// </summary>
    public class FoodItem : BaseItem
    {
        protected SpriteRenderer modelSprite;//模型
        private Color32 bodyColor = new Color32(255, 255, 255, 255);//身体颜色
        /// <summary>
        /// Seconds accumulated toward the next browning step in Burn.
        /// </summary>
        private float burnTime;
        /// <summary>
        /// Set by TouchUp for a qualifying drop and consumed once by FreeFallComplete.
        /// </summary>
        private bool isChangeWhenFall;

        public FoodItem() : base()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            modelSprite = model.GetComponent<SpriteRenderer>();
            // A saved colour is applied only when all three channels are nonzero; otherwise the
            // default white stays.
            if (data.bodyColor.r != 0 && data.bodyColor.g != 0 && data.bodyColor.b != 0)
            {
                SetColor(data.bodyColor);
            }
        }

        protected override bool ScriptCheckColls()
        {
            // Only STACK_FOOD items try to stack; the first suitable collision is used and the
            // method returns true right after it.
            if (itemData.type == ItemTypeConst.STACK_FOOD)
            {
                for (int i = 0; i < itemColls.Count; i++)
                {
                    BaseItem item = itemColls[i].item;
                    // Items already attached below this one are skipped.
                    if (!ContainsChild(item))
                    {
                        if (item.itemData.scriptType == ItemScriptTypeConst.FOOD)
                        {
                            if (item.itemData.type == ItemTypeConst.STACK_FOOD)
                            {
                                FoodItem food = (FoodItem)item;
                                if (food.CanStackUp())
                                {
                                    BaseItem newItem1 = this;
                                    BaseItem newItem2 = item;

                                    // Either item is swapped for its changeId variant only while
                                    // it carries nothing; if ChangeItem returns null the original
                                    // item is kept.
                                    if (itemData.changeId > 0 && childItems.Count <= 0) 
                                    {
                                        BaseItem newItem = Game.Core.Singleton<Game.Main.View.Scene>.Instance.ChangeItem(this, itemData.changeId);
                                        if (newItem != null) 
                                        {
                                            newItem1 = newItem;
                                        }
                                    }
                                    if (item.itemData.changeId > 0 && item.childItems.Count <= 0) 
                                    {
                                        bool isTake = false;
                                        BaseItem take = null;
                                        DepthType depth = DepthType.Ahead;
                                        AttachType attach = AttachType.None;
                                        // If the lower item is held in a character's hand, its
                                        // depth and attach type are recorded so the replacement
                                        // goes back into the same hand; otherwise the replacement
                                        // drops at the old position.
                                        if (item.parentItem != null && item.parentItem.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                                        {
                                            if (item.attachType == AttachType.LeftHandTake || item.attachType == AttachType.RightHandTake)
                                            {
                                                isTake = true;
                                                take = item.parentItem;
                                                depth = item.depthSystem.depthType;
                                                attach = item.attachType;
                                            }
                                        }
                                        BaseItem newItem = Game.Core.Singleton<Game.Main.View.Scene>.Instance.ChangeItem(item, item.itemData.changeId);
                                        if (newItem != null)
                                        {
                                            newItem2 = newItem;
                                        }
                                        if (isTake)
                                        {
                                            take.AttachItem(newItem2, depth, attach);
                                        }
                                        else
                                        {
                                            newItem2.DropDown(item.transform.position);
                                        }
                                    }

                                    // This item, or its replacement, goes on top of the other as a
                                    // StackUp child, then the lower item's depth nodes are
                                    // re-sorted.
                                    newItem2.AttachItem(newItem1, DepthType.Front, AttachType.StackUp);
                                    newItem2.depthSystem.SortBaseNode();

                                    //爆炸效果
                                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_explode");
                                    if (newItem1 != null)
                                    {
                                        Vector3 expEffPos = newItem1.transform.position;
                                        // Effects sit 0.2 above the top item, placed in z one item
                                        // gap plus the effect offset below the lower item's depth.
                                        expEffPos = new Vector3(expEffPos.x, newItem1.transform.position.y + 0.2f, newItem2.transform.position.z - ZAxisConst.ITEM_GAP - ZAxisConst.ITEM_INSIDE_EFC);
                                        Game.Core.Singleton<Game.Manager.EffectManager>.Instance.ShowEffect(Game.Const.PathConst.EFFECT + "efc_explode_1", expEffPos, 1);
                                        Game.Core.Singleton<Game.Manager.EffectManager>.Instance.ShowEffect(Game.Const.PathConst.EFFECT + "efc_blink_1", expEffPos, 3);
                                    }

                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            base.TouchUp(touchEventData);
            // Only food whose script parameter is "1" can change by falling; the release point
            // must be more than 1.4 units above the fall's end point, e.g. released at y 3.0 with
            // an end point of 1.5.
            if (itemData.scriptParams.Equals("1")) 
            {
                if (moveAnimType == MoveAnimType.FreeFall) 
                {
                    if (itemData.changeId > 0 && childItems.Count <= 0) 
                    {
                        if (transform.position.y - moveEndPoint.y > 1.4f) 
                        {
                            // Rebound is cancelled so the fall ends in a single landing before
                            // FreeFallComplete swaps the item.
                            needRebound = false;
                            isChangeWhenFall = true;
                        }
                    }
                }
            }
        }

        protected override void FreeFallComplete()
        {
            base.FreeFallComplete();

            if (isChangeWhenFall) 
            {
                // The flag is cleared before the swap, so it is consumed once even when ChangeItem
                // returns null.
                isChangeWhenFall = false;
                BaseItem newItem = Game.Core.Singleton<Game.Main.View.Scene>.Instance.ChangeItem(this, itemData.changeId);
                if (newItem == null)
                {
                    return;
                }
                newItem.DropDown(newItem.transform.position);
                Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_explode");
                Vector3 expEffPos = newItem.transform.position;
                expEffPos = new Vector3(expEffPos.x, newItem.transform.position.y + 0.2f, newItem.transform.position.z - ZAxisConst.ITEM_GAP - ZAxisConst.ITEM_INSIDE_EFC);
                Game.Core.Singleton<Game.Manager.EffectManager>.Instance.ShowEffect(Game.Const.PathConst.EFFECT + "efc_explode_1", expEffPos, 1);
                Game.Core.Singleton<Game.Manager.EffectManager>.Instance.ShowEffect(Game.Const.PathConst.EFFECT + "efc_blink_1", expEffPos, 3);
            }
        }

        /// <summary>
        /// 是否可以堆叠
        /// </summary>
        public bool CanStackUp()
        {
            // Food that already carries something can't be stacked on.
            if (childItems.Count > 0) 
            {
                return false;
            }
            if (!InGroundOrHand())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否在地面或手中
        /// </summary>
        public bool InGroundOrHand()
        {
            // Walks up through stacked food: no parent counts as on the ground, a character parent
            // of any attach type counts as held, and any other parent fails; food on food held by
            // a character returns true.
            if (parentItem == null)
            {
                return true;
            }
            else if (parentItem.itemData.scriptType == ItemScriptTypeConst.FOOD)
            {
                FoodItem food = (FoodItem)parentItem;
                return food.InGroundOrHand();
            }
            else if (parentItem.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
            {
                return true;
            }
            return false;
        }

        private void SetEfcColor(Transform efc, Color32 colorVal)
        {
            if (efc == null)
            {
                return;
            }
            // Applies one flat start colour to every particle system under efc, nested ones
            // included.
            ParticleSystem[] inners = efc.GetComponentsInChildren<ParticleSystem>();
            ParticleSystem.MinMaxGradient startColor = new ParticleSystem.MinMaxGradient();
            startColor.color = colorVal;
            for (int i = 0; i < inners.Length; i++)
            {
                var main = inners[i].main;
                main.startColor = startColor;
            }
        }

        public override void StartBurn()
        {
            base.StartBurn();
            // Burning starts from a fresh step timer and spreads to every burnable child.
            burnTime = 0;
            //燃烧子物件
            for (int i = 0; i < childItems.Count; i++)
            {
                if (childItems[i].itemData.canBurn)
                {
                    childItems[i].StartBurn();
                }
            }
        }

        public override void Burn(float time)
        {
            burnTime += time;
            // Each step needs more than 0.6 s because the timer is reset to 0, not reduced. From
            // white, g drops 255, 249 and on to 189 over 11 steps; then the colour is set to
            // (255,190,160) and later steps change nothing.
            if (burnTime> 0.6f) 
            {
                burnTime = 0;
                if (bodyColor.g > 190) 
                {
                    bodyColor.g -= 6;
                    bodyColor.b -= 9;
                    if (bodyColor.g <= 190)
                    {
                        bodyColor.r = 255;
                        bodyColor.g = 190;
                        bodyColor.b = 160;
                    }
                    SetColor(bodyColor);
                }
            }
            //燃烧子物件
            for (int i = 0; i < childItems.Count; i++)
            {
                if (childItems[i].itemData.canBurn)
                {
                    childItems[i].Burn(time);
                }
            }
        }

        private void SetColor(Color32 color) 
        {
            bodyColor = color;
            modelSprite.color = color;
        }

        /// <summary>
        /// 打包数据
        /// </summary>
        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // White is the default, so it is left out of the saved data.
            if (bodyColor.r != 255 || bodyColor.g != 255 || bodyColor.b != 255) 
            {
                obj[AttributeName.BODY_COLOR_R] = bodyColor.r;//模型颜色R
                obj[AttributeName.BODY_COLOR_G] = bodyColor.g;//模型颜色G
                obj[AttributeName.BODY_COLOR_B] = bodyColor.b;//模型颜色B
            }
        }

        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            // An item already attached elsewhere is refused, returning false without calling the
            // base.
            if (item.parentItem != null)
            {
                return false;
            }
            if (attachType == AttachType.StackUp)
            {
                // StackUp parents the item to the stack point and centres it there when
                // updatePosition is set, before the base attach runs.
                item.SetParent(GetStackPoint());
                if (updatePosition)
                {
                    item.SetLocalPosition(0, 0);
                }
            }
            return base.AttachItem(item, depthType, attachType, updatePosition);
        }
    }
}
