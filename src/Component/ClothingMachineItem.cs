/*
 * Runs a clothing machine where the player pages through top icons with left and right buttons,
 * picks a garment from a row of selector buttons, and then receives that garment already showing
 * the chosen icon. TouchDown reads which button was hit and starts a door sequence, and LateUpdate
 * advances that sequence frame by frame. The sequence lowers the door if an item is inside, holds
 * it down for two seconds while lights blink, replaces held clothing with the new item, then
 * raises the door. The door rests down while the machine holds no child item and up while it holds
 * one, and ReleaseAttachItem lowers it again when the last child leaves. The icon id is saved as
 * the item's state and restored in Init.
 */
namespace Game.Component
{
    using BasicScript.Component;
    using Game.Core;
    using Game.Const;
    using Game.Main.Model;
    using Game.Main.View;
    using Game.Manager;
    using Game.XH;
    using SimpleJSON;
    using System;
    using UnityEngine;

    public class ClothingMachineItem : BaseItem
    {
        /// <summary>
        /// Seconds elapsed in the current door phase; it doubles as the lerp factor, so each move
        /// phase lasts one second.
        /// </summary>
        private float animTimer;
        private AssetBundleManager abManager;
        private Anim anim;
        /// <summary>
        /// Local Y of the lowered door; UP_POSITION below is its raised height.
        /// </summary>
        private const float DOWN_POSITION = 0.58f;
        private Transform leftBtn;
        private FrameAnimation leftLightAnim;
        /// <summary>
        /// Icons are numbered from 1 to the count of top icons in the asset bundle manager, and
        /// SetIcon wraps between these two bounds.
        /// </summary>
        private int maxIconId;
        private int minIconId;
        private Transform rightBtn;
        private FrameAnimation rightLightAnim;
        private SpriteRenderer displaySpriteRenderer;
        private Transform clothingSelector;
        private Transform door;
        private FrameAnimation tipsAnim;
        private const float UP_POSITION = 1.84f;
        private int iconId;
        /// <summary>
        /// Index of the pressed selector child; that child's name is parsed as the id of the item
        /// to create.
        /// </summary>
        private int selectClothingIndex;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            Transform display = this.model.Find("Front/Display");
            // Display, selector and mask parts are moved along negative Z in multiples of
            // ITEM_INSIDE_GAP, which fixes their draw order relative to the machine body.
            display.SetLocalZ(-2 * ZAxisConst.ITEM_INSIDE_GAP);
            this.leftBtn = display.Find("LeftBtn");
            // Buttons go on the check-area layer because TouchDown raycasts only against that
            // layer.
            this.leftBtn.gameObject.layer = LayerConst.ITEM_CHECK_AREA;
            this.rightBtn = display.Find("RightBtn");
            this.rightBtn.gameObject.layer = LayerConst.ITEM_CHECK_AREA;
            this.displaySpriteRenderer = display.GetComponent<SpriteRenderer>();
            this.clothingSelector = this.model.Find("Front/ClothingSelector");
            this.clothingSelector.SetLocalZ(-2 * ZAxisConst.ITEM_INSIDE_GAP);
            int childCount = this.clothingSelector.childCount;
            for (int i = 0; i < childCount; i++)
            {
                this.clothingSelector.GetChild(i).gameObject.layer = LayerConst.ITEM_CHECK_AREA;
            }
            this.abManager = Singleton<AssetBundleManager>.Instance;
            this.minIconId = 1;
            this.maxIconId = this.abManager.topsIcons.Count;
            this.door = this.frontMask.Find("Door");
            Transform mask = this.frontMask.Find("Mask");
            mask.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);
            Transform lightLeft = mask.Find("LightLeft");
            lightLeft.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);
            this.leftLightAnim = lightLeft.GetComponent<FrameAnimation>();
            Transform lightRight = mask.Find("LightRight");
            lightRight.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);
            this.rightLightAnim = lightRight.GetComponent<FrameAnimation>();
            Transform tips = mask.Find("Tips");
            tips.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);
            this.tipsAnim = tips.GetComponent<FrameAnimation>();
            Transform tipsMask = mask.Find("TipsMask");
            tipsMask.SetLocalZ(-2 * ZAxisConst.ITEM_INSIDE_GAP);
            // The saved state holds the icon id; a stored 0 is below minIconId, so SetIcon turns
            // it into maxIconId.
            this.iconId = data.state;
            this.SetIcon(this.iconId);
            // An empty machine starts with its door already lowered, the same resting position
            // that ReleaseAttachItem leaves it in.
            if (this.childItems.Count < 1)
            {
                this.door.SetLocalY(DOWN_POSITION);
            }
        }

        protected override void LateUpdate()
        {
            if (this.anim != Anim.Static)
            {
                // MoveDown1 is the first step of a spawn sequence and continues into StayDown;
                // MoveDown2 only closes the door after the last item is taken out and ends in
                // Static.
                if ((this.anim == Anim.MoveDown1) || (this.anim == Anim.MoveDown2))
                {
                    this.animTimer += Time.deltaTime;
                    // With animTimer as the factor, the door travels from 1.84 to 0.58 in one
                    // second; e.g. after 0.5 s it sits at 1.21.
                    this.door.SetLocalY(Mathf.Lerp(UP_POSITION, DOWN_POSITION, this.animTimer));
                    if (this.animTimer >= 1f)
                    {
                        this.animTimer = 0f;
                        if (this.anim == Anim.MoveDown1)
                        {
                            this.anim = Anim.StayDown;
                            this.leftLightAnim.Play(true);
                            this.rightLightAnim.Play(true);
                            this.tipsAnim.Play(true);
                        }
                        else
                        {
                            this.anim = Anim.Static;
                        }
                    }
                }
                else if (this.anim == Anim.StayDown)
                {
                    this.animTimer += Time.deltaTime;
                    // The door stays down for two seconds while the lights and tips blink before
                    // the new garment is created.
                    if (this.animTimer >= 2f)
                    {
                        // Fires game.remove_item with the archive index of each clothing child
                        // currently held.
                        for (int i = 0; i < this.childItems.Count; i++)
                        {
                            if (this.childItems[i].itemData.scriptType == ItemScriptTypeConst.CLOTHING)
                            {
                                GlobalEventSystem.Fire(new BaseEvent("game.remove_item", this.childItems[i].archiveData.index));
                            }
                        }
                        // The selector child's name must be a numeric item id; int.Parse throws on
                        // any other name.
                        Transform child = this.clothingSelector.GetChild(this.selectClothingIndex);
                        BaseItem item = Singleton<Scene>.Instance.CreateItem(int.Parse(child.name), base.transform.position, 0);
                        if (item != null)
                        {
                            // The new item is attached at the machine's front place point, given
                            // the current icon, recorded through AddCreateItem, and kept
                            // untouchable until the door has risen.
                            this.AttachItem(item, DepthType.Front, AttachType.PlacePoint, true);
                            ((ClothingItem) item).CheckState();
                            ((ClothingItem) item).SetIcon(this.iconId);
                            this.AddCreateItem(item);
                            item.SetColliderEnabled(false);
                            item.depthSystem.SortBaseNode();
                            Singleton<AudioManager>.Instance.PlaySound("sound_explode", 0);
                            // Both effects are placed 5.39 units below the machine's origin and
                            // slightly toward the camera.
                            Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", base.transform.position + new Vector3(0f, -5.39f, -0.002f), 1f);
                            Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1", base.transform.position + new Vector3(0f, -5.39f, -0.002f), 3f);
                        }
                        this.animTimer = 0f;
                        this.anim = Anim.MoveUp1;
                    }
                }
                else if (this.anim == Anim.MoveUp1)
                {
                    this.animTimer += Time.deltaTime;
                    // The door rises from 0.58 back to 1.84 over one second; only when it is fully
                    // up are the held clothing colliders turned on again so the garment can be
                    // dragged out.
                    this.door.SetLocalY(Mathf.Lerp(DOWN_POSITION, UP_POSITION, this.animTimer));
                    if (this.animTimer >= 1f)
                    {
                        this.animTimer = 0f;
                        this.anim = Anim.Static;
                        for (int j = 0; j < this.childItems.Count; j++)
                        {
                            if (this.childItems[j].itemData.scriptType == ItemScriptTypeConst.CLOTHING)
                            {
                                this.childItems[j].SetColliderEnabled(true);
                            }
                        }
                    }
                    // The lights and tips are stopped and rewound on every frame of the rise, so
                    // they stay dark for the whole upward move.
                    this.leftLightAnim.Stop();
                    this.leftLightAnim.GotoFirstFrame();
                    this.rightLightAnim.Stop();
                    this.rightLightAnim.GotoFirstFrame();
                    this.tipsAnim.Stop();
                    this.tipsAnim.GotoFirstFrame();
                }
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // Storing iconId as the state is what lets Init restore the displayed icon.
            obj[AttributeName.STATE] = this.iconId;
        }

        public override void ReleaseAttachItem(BaseItem item)
        {
            base.ReleaseAttachItem(item);
            // When the last child is taken out, the door drops back to its low resting position
            // through MoveDown2.
            if (this.childItems.Count < 1)
            {
                this.anim = Anim.MoveDown2;
                this.animTimer = 0f;
            }
        }

        /// <summary>
        /// Each button has a Down and an Up child, and exactly one of them is active to show the
        /// pressed or released look.
        /// </summary>
        private void SetBtnState(Transform trans, bool isDown)
        {
            trans.Find("Down").SetObjectActive(isDown);
            trans.Find("Up").SetObjectActive(!isDown);
        }

        /// <summary>
        /// The bounds are checked on the field iconId, not on id, so callers change iconId first
        /// and then pass it in. Out-of-range values wrap around; e.g. with 8 icons, 0 becomes 8 and
        /// 9 becomes 1.
        /// </summary>
        private void SetIcon(int id)
        {
            if (this.iconId < this.minIconId)
            {
                this.iconId = this.maxIconId;
            }
            else if (this.iconId > this.maxIconId)
            {
                this.iconId = this.minIconId;
            }
            else
            {
                this.iconId = id;
            }
            this.displaySpriteRenderer.sprite = this.abManager.GetTopsIcon(this.iconId);
        }

        public override void TouchDown(TouchEventData touchEventData)
        {
            base.TouchDown(touchEventData);
            // Touches are ignored while any door phase is running, so a sequence cannot be
            // restarted midway.
            if (this.anim == Anim.Static)
            {
                RaycastHit2D hit = Physics2D.Raycast(touchEventData.curPos, Vector2.zero, 15f, 1 << LayerConst.ITEM_CHECK_AREA);
                // Buttons and selector children all sit three levels below the model
                // (model/Front/Display/… or model/Front/ClothingSelector/…), so this test accepts
                // only hits on this machine's own parts.
                if (((hit.collider != null) && (hit.collider.transform.parent.parent.parent != null)) && (hit.collider.transform.parent.parent.parent == this.model))
                {
                    if (Equals(hit.collider.transform.name, "LeftBtn"))
                    {
                        this.iconId--;
                        this.SetIcon(this.iconId);
                        this.SetBtnState(this.leftBtn, true);
                        Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
                    }
                    else if (Equals(hit.collider.transform.name, "RightBtn"))
                    {
                        this.iconId++;
                        this.SetIcon(this.iconId);
                        this.SetBtnState(this.rightBtn, true);
                        Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
                    }
                    else if (hit.collider.transform.parent == this.clothingSelector)
                    {
                        // Once this machine has created createAmount items, a selection only plays
                        // the error sound.
                        if (this.archiveData.createIndexs.Count >= this.itemData.createAmount)
                        {
                            Singleton<AudioManager>.Instance.PlaySound("sound_error", 0);
                        }
                        else
                        {
                            int childCount = this.clothingSelector.childCount;
                            for (int i = 0; i < childCount; i++)
                            {
                                if (this.clothingSelector.GetChild(i) == hit.collider.transform)
                                {
                                    this.selectClothingIndex = i;
                                    this.SetBtnState(hit.collider.transform, true);
                                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
                                    // Held clothing is made untouchable so it cannot be dragged
                                    // away while the door sequence runs.
                                    for (int j = 0; j < this.childItems.Count; j++)
                                    {
                                        if (this.childItems[j].itemData.scriptType == ItemScriptTypeConst.CLOTHING)
                                        {
                                            this.childItems[j].SetColliderEnabled(false);
                                        }
                                    }
                                    // With an item inside, the door is up and must be lowered
                                    // first; an empty machine already has its door down, so it
                                    // goes straight to the two-second hold.
                                    if (this.childItems.Count > 0)
                                    {
                                        this.anim = Anim.MoveDown1;
                                    }
                                    else
                                    {
                                        this.anim = Anim.StayDown;
                                        this.leftLightAnim.Play(true);
                                        this.rightLightAnim.Play(true);
                                        this.tipsAnim.Play(true);
                                    }
                                    this.animTimer = 0f;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            base.TouchUp(touchEventData);
            // On release every button is reset to its up look, whichever one was pressed.
            int childCount = this.clothingSelector.childCount;
            for (int i = 0; i < childCount; i++)
            {
                this.SetBtnState(this.clothingSelector.GetChild(i), false);
            }
            this.SetBtnState(this.leftBtn, false);
            this.SetBtnState(this.rightBtn, false);
        }

        /// <summary>
        /// Static is 0, so a new instance starts idle. The spawn sequence runs MoveDown1, StayDown,
        /// MoveUp1 and then Static; the closing move runs MoveDown2 and then Static.
        /// </summary>
        public enum Anim
        {
            MoveUp1 = 1,
            Static = 0,
            StayDown = 2,
            MoveDown1 = 3,
            MoveDown2 = 4
        }
    }
}
