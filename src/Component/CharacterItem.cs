/*
 * Drives a dressable character in the scene. Init wraps the model's child transforms in part
 * objects (body, head, face, hair, hands, legs), registers trigger callbacks on those parts and
 * dresses them from the archive ids. Trigger enter and exit callbacks record what a hand may hold,
 * open the mouth for edible items and collect seats for the legs. The attach callback and the
 * AttachItem override then parent items to a hand, the head or the body, and ReleaseAttachItem
 * undoes each case. The Change* methods swap clothing by dropping the old piece as a new scene
 * item, LateUpdate runs hair jitter, blinking and the eating and illness timers each frame, and
 * PackData writes the look and map position back to JSON.
 */
using UnityEngine;
using SimpleJSON;
using Game.Component.Character;
using Game.Main.View;
using Game.Core;
using Game.Main.Model;
using Game.Manager;
using Game.Const;
using DG.Tweening;

namespace Game.Component
{
    /// <summary>
    /// Extends BaseItem; the part wrappers below are created in Init, so members that touch them
    /// assume Init has run.
    /// </summary>
    public class CharacterItem : BaseItem
    {
        /// <summary>
        /// Z rotation applied when lying on a lieType 1 item; CalculateAngle and CheckColls use +90
        /// for LieLeft and -90 for LieRight.
        /// </summary>
        public const float LIE_LEFT_ANGLE = 90f;
        /// <summary>
        /// Vertical offset between a seat and the character's origin: sitting lands the character
        /// this far below the seat, and dropped clothing spawns this far above the origin.
        /// </summary>
        public const float SIT_Y_GAP = 0.852f;
        /// <summary>
        /// Base height used by CalculateHeight; hair and head items can only raise characterHeight
        /// above this, never lower it.
        /// </summary>
        public const float CHARACTER_HEIGHT = 2.9f;
        /// <summary>
        /// Current total height, recomputed by CalculateHeight whenever hair or head and face items
        /// change.
        /// </summary>
        public float characterHeight = CHARACTER_HEIGHT;
        /// <summary>
        /// Head's local y, captured in Init; head and face item heights are measured from it.
        /// </summary>
        public float headStartY;
        /// <summary>
        /// Head y plus the front hair's local y, captured in Init; both front and back hair heights
        /// are added to this single base.
        /// </summary>
        public float hairStartY;
        /// <summary>
        /// An x of -100 marks that OnMove has not yet recorded a position, so the first move adds
        /// no animator power.
        /// </summary>
        private Vector2 lastMovePos = new Vector2(-100f, -100f);

        public Head head;
        public Body body;
        public Hand leftHand;
        public Hand rightHand;
        public Leg leftLeg;
        public Leg rightLeg;
        public Face face;
        public Hair frontHair;
        public Hair backHair;
        /// <summary>
        /// Built in Init from the four limbs; OnMove feeds it movement power and ChangeAnimation
        /// switches its animation.
        /// </summary>
        public CharacterAnimator animator;
        /// <summary>
        /// Meal counter: EatThings adds 5, LateUpdateIll drains it by elapsed seconds, and 15
        /// triggers illness.
        /// </summary>
        private float eatTimer = 0f;
        private bool isIll = false;
        /// <summary>
        /// Seconds of illness left; set to 30 at onset and extended by 5 per meal while ill.
        /// </summary>
        private float illTimer = 0f;
        private float hairAnimTimer;
        private bool isPlayBlowHairAnim;
        /// <summary>
        /// Random scale factor and angle chosen each frame while the blow-hair jitter runs; both
        /// hair halves share them, so they move together.
        /// </summary>
        private float tempHairScale;
        private float tempHairAngle;
        /// <summary>
        /// Seconds until the next blink, reset to a random 7–12 seconds after each blink.
        /// </summary>
        private float blinkTime;
        private int topsIndex;
        /// <summary>
        /// When true, clothing changes, eating, taking and putting items, and trigger enter
        /// reactions are all refused.
        /// </summary>
        private bool isLock = false;
        /// <summary>
        /// Order matters: the part wrappers must exist before the triggers, the animator and the
        /// Init* dressing calls use them. The head and hair start heights are read before any hair
        /// is set, because SetHair calls CalculateHeight, which needs hairStartY.
        /// </summary>
        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            // Each part wraps a fixed child path under the model; Transform.Find returns null if a
            // child with that path is absent.
            body = new Body(model.Find("Body"));
            head = new Head(model.Find("Body/Head"));
            face = new Face(model.Find("Body/Head/Face"));
            frontHair = new Hair(model.Find("Body/Head/FrontHair"), Hair.Dir.Front);
            backHair = new Hair(model.Find("Body/Head/BackHair"), Hair.Dir.Back);
            leftHand = new Hand(model.Find("Body/LeftHand"), Hand.Dir.Left);
            rightHand = new Hand(model.Find("Body/RightHand"), Hand.Dir.Right);
            leftLeg = new Leg(model.Find("Body/LeftLeg"), Leg.Dir.Left);
            rightLeg = new Leg(model.Find("Body/RightLeg"), Leg.Dir.Right);

            headStartY = head.transform.localPosition.y;
            // Example: a head local y of 1.8 and a front hair local y of 0.3 give a hairStartY of
            // 2.1.
            hairStartY = headStartY + frontHair.transform.localPosition.y;

            // Hand triggers sit on the upper arm and handle enter, exit and attach. Leg and mouth
            // triggers only track enter and exit, and the head, face and body only accept
            // attachments.
            GameObject part = model.Find("Body/LeftHand/UpperArm").gameObject;
            InitComponentTrigger(part, ItemComponentTrigger.Type.LeftHand, OnComponentEnterTrigger, OnComponentExitTrigger, OnComponentAttachItemTrigger);
            part = model.Find("Body/RightHand/UpperArm").gameObject;
            InitComponentTrigger(part, ItemComponentTrigger.Type.RightHand, OnComponentEnterTrigger, OnComponentExitTrigger, OnComponentAttachItemTrigger);
            part = leftLeg.transform.gameObject;
            InitComponentTrigger(part, ItemComponentTrigger.Type.LeftLeg, OnComponentEnterTrigger, OnComponentExitTrigger, null);
            part = rightLeg.transform.gameObject;
            InitComponentTrigger(part, ItemComponentTrigger.Type.RightLeg, OnComponentEnterTrigger, OnComponentExitTrigger, null);
            part = head.transform.gameObject;
            InitComponentTrigger(part, ItemComponentTrigger.Type.Head, null, null, OnComponentAttachItemTrigger);
            part = face.transform.gameObject;
            InitComponentTrigger(part, ItemComponentTrigger.Type.Face, null, null, OnComponentAttachItemTrigger);
            part = face.mouth.gameObject;
            InitComponentTrigger(part, ItemComponentTrigger.Type.Mouth, OnComponentEnterTrigger, OnComponentExitTrigger, null);
            part = body.transform.gameObject;
            InitComponentTrigger(part, ItemComponentTrigger.Type.Body, null, null, OnComponentAttachItemTrigger);

            // The animator receives only the limbs; face and hair are animated by this class
            // directly.
            animator = new CharacterAnimator(leftHand, rightHand, leftLeg, rightLeg);


            // Restores the saved look; these Init* calls only swap models, and unlike the Change*
            // methods they spawn no dropped item and play no effect.
            InitTops(archiveData.topsId);
            InitTopsIcon(archiveData.topsIconId);
            InitPants(archiveData.pantsId);
            InitShoes(archiveData.shoesId);
            InitHead(archiveData.headId);
            InitBody(archiveData.bodyId, archiveData.bodyColor);
            InitHair(archiveData.hairId, archiveData.hairColor);
            InitFace(archiveData.browId, archiveData.eyeId, archiveData.noseId, archiveData.mouthId, archiveData.featureId);
            ResetBlinkTime();
        }

        /// <summary>
        /// The character is placed at its saved coordinates only when its saved map is the one now
        /// loaded. The resulting transform position is then written back to the archive, so the
        /// stored value matches wherever SetPosition actually put it.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();

            if (archiveData.mapId == Scene.Instance.GetMapId())
            {
                SetPosition(archiveData.mapX, archiveData.mapY);
                SetArchiveDataPosition(transform.position);
            }
        }

        /// <summary>
        /// Takes the greatest of the base height, the top of the taller hair (only while front hair
        /// is visible) and the top of each head or face item. Example: hairStartY 2.1 with hair
        /// heights 1.0 and 0.6 gives 3.1, which beats 2.9. A hat at local y 0.5 whose model sits at
        /// 0.4 gives headStartY 1.8 + 0.5 + 0.8 = 3.1 as well.
        /// </summary>
        public void CalculateHeight()
        {
            float h = CHARACTER_HEIGHT;
            float tempH = 0f;

            // Hidden hair contributes nothing. Only the front hair's visibility is checked, since
            // hideHair items hide and show both halves together.
            if (frontHair.IsVisibled())
            {
                if (frontHair.hairHeight >= backHair.hairHeight)
                {
                    tempH = hairStartY + frontHair.hairHeight;
                }
                else
                {
                    tempH = hairStartY + backHair.hairHeight;
                }

                if (tempH > h)
                {
                    h = tempH;
                }
            }

            for (int i = 0; i < childItems.Count; i++)
            {
                if (childItems[i].attachType == AttachType.PutHead || childItems[i].attachType == AttachType.PutFace)
                {
                    tempH = headStartY + childItems[i].transform.localPosition.y + childItems[i].model.localPosition.y * 2;
                    if (tempH > h)
                    {
                        h = tempH;
                    }
                }
            }

            characterHeight = h;
        }

        /// <summary>
        /// Returns false only when locked; otherwise it returns true, even if no old tops could be
        /// dropped. The old tops leave as a scene object: the worn clothing child if there is one,
        /// else an item spawned from the tops id baked into the body.
        /// </summary>
        public bool ChangeTops(ClothingItem tops)
        {
            if (isLock)
            {
                return false;
            }

            bool hasTops = false;

            for (int i = 0; i < childItems.Count; i++)
            {
                BaseItem child = childItems[i];
                // Only the first clothing child attached with Wear is removed; the break stops the
                // search after it.
                if (child.attachType == AttachType.Wear && child.itemData.scriptType == ItemScriptTypeConst.CLOTHING)
                {
                    // Moved to chest height (SIT_Y_GAP above the origin) before release, so the
                    // drop starts there and falls to 0.48 below the origin.
                    child.SetPosition(transform.position.x, transform.position.y + SIT_Y_GAP);
                    ReleaseAttachItem(child);
                    ((ClothingItem)child).CheckState();
                    child.DropDown(transform.position + new Vector3(0f, -0.48f, 0f), false);
                    hasTops = true;
                    break;
                }
            }

            if (!hasTops)
            {
                // No worn item: spawn the item form of the tops id held by the body, if the data
                // maps one to it.
                ItemData data = SceneModel.Instance.GetItemDataByTopsId(body.topsId);
                if (data != null)
                {
                    BaseItem item = Scene.Instance.CreateItem(data.id, transform.position + new Vector3(0f, SIT_Y_GAP), 0);
                    ((ClothingItem)item).SetIcon(body.topsIconId);
                    item.DropDown(transform.position + new Vector3(0f, -0.48f, 0f), false);
                }
            }

            // For these two tops ids, pants and shoes are cleared as well; ChangePants(0) and
            // ChangeShoes(0) each drop their old item and play their own effect.
            if (tops.itemData.topsId == 66 || tops.itemData.topsId == 34)
            {
                ChangePants(0);
                ChangeShoes(0);
            }
            
            // The new tops is applied both as body models and as a child attached with Wear, which
            // parents it to the body; that attached child is what a later ChangeTops finds and
            // drops.
            InitTops(tops.itemData.topsId);
            InitTopsIcon(tops.topsIconId);
            AttachItem(tops, DepthType.Front, AttachType.Wear, false);

            // Effects are placed about chest height and offset slightly in z from the character.
            AudioManager.Instance.PlaySound("sound_explode");
            EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", transform.position + new Vector3(0f, 1.2f, -0.003f), 1f);
            EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1", transform.position + new Vector3(0, 1f, -0.003f), 3f);
            return true;
        }

        public void IsLock(bool val)
        {
            isLock = val;
        }

        /// <summary>
        /// Looks up the front and back body models by the id and by the id with a Back suffix, plus
        /// the upper and lower sleeve models for each arm, in the shared character resource. A
        /// missing path yields null from Find, which the parts receive as is.
        /// </summary>
        public void InitTops(int id)
        {
            Transform resource = AssetBundleManager.Instance.characterResource.transform;
            body.SetTops(id, resource.Find("Model/Body/Tops/" + id), resource.Find("Model/Body/Tops/" + id + "Back"));
            leftHand.SetClothing(id, resource.Find("Model/Body/LeftHand/UpperArm/Clothing/" + id), resource.Find("Model/Body/LeftHand/UpperArm/LowerArm/Clothing/" + id));
            rightHand.SetClothing(id, resource.Find("Model/Body/RightHand/UpperArm/Clothing/" + id), resource.Find("Model/Body/RightHand/UpperArm/LowerArm/Clothing/" + id));
        }

        public void InitTopsIcon(int id)
        {
            body.SetTopsIcon(id);
        }

        /// <summary>
        /// Swaps only the mouth model and leaves the brow, eyes, nose and feature untouched; unlike
        /// ChangePants it drops nothing and plays no effect.
        /// </summary>
        public void ChangeMouth(int id)
        {
            Transform resource = AssetBundleManager.Instance.characterResource.transform;
            face.SetMouth(id, resource.Find("Model/Body/Head/Face/Mouth/" + id));
        }

        /// <summary>
        /// The current pants come from body.pantsId; if that id maps to an item, the item is
        /// spawned at chest height and dropped to 0.4 below the origin. Returns false only when
        /// locked.
        /// </summary>
        public bool ChangePants(int id)
        {
            if (isLock)
            {
                return false;
            }

            ItemData data = SceneModel.Instance.GetItemDataByPantsId(body.pantsId);
            if (data != null)
            {
                BaseItem item = Scene.Instance.CreateItem(data.id, transform.position + new Vector3(0f, SIT_Y_GAP), 0);
                item.DropDown(transform.position + new Vector3(0f, -0.4f, 0f), false);
            }

            // These pants ids also strip the shoes, which drops the old shoes as a separate item.
            if (id == 16 || id == 34 || id == 35 || id == 36 || id == 37)
            {
                ChangeShoes(0);
            }
            
            InitPants(id);

            AudioManager.Instance.PlaySound("sound_explode");
            EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", transform.position + new Vector3(0f, 0.4f, -0.003f), 1f);
            EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1", transform.position + new Vector3(0, 0.4f, -0.003f), 3f);
            return true;
        }

        public void InitPants(int id)
        {
            Transform resource = AssetBundleManager.Instance.characterResource.transform;
            body.SetPants(id, resource.Find("Model/Body/Pants/" + id));
            leftLeg.SetClothing(id, resource.Find("Model/Body/LeftLeg/UpperLeg/Clothing/" + id), resource.Find("Model/Body/LeftLeg/UpperLeg/LowerLeg/Clothing/" + id));
            rightLeg.SetClothing(id, resource.Find("Model/Body/RightLeg/UpperLeg/Clothing/" + id), resource.Find("Model/Body/RightLeg/UpperLeg/LowerLeg/Clothing/" + id));
        }

        /// <summary>
        /// The current shoes are read from the left leg only; InitShoes sets both legs to the same
        /// id. The old shoes spawn at the origin rather than at chest height and drop to 0.5 below
        /// it.
        /// </summary>
        public bool ChangeShoes(int id)
        {
            if (isLock)
            {
                return false;
            }

            ItemData data = SceneModel.Instance.GetItemDataByShoesId(leftLeg.shoesId);
            if (data != null)
            {
                BaseItem item = Scene.Instance.CreateItem(data.id, transform.position, 0);
                item.DropDown(transform.position + new Vector3(0f, -0.5f, 0f), false);
            }

            InitShoes(id);

            AudioManager.Instance.PlaySound("sound_explode");
            EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", transform.position + new Vector3(0f, 0.6f, -0.003f), 1f);
            EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1", transform.position + new Vector3(0, 0.2f, -0.003f), 3f);
            return true;
        }

        public void InitShoes(int id)
        {
            Transform resource = AssetBundleManager.Instance.characterResource.transform;
            leftLeg.SetShoes(id, resource.Find("Model/Body/LeftLeg/UpperLeg/LowerLeg/Shoe/" + id));
            rightLeg.SetShoes(id, resource.Find("Model/Body/RightLeg/UpperLeg/LowerLeg/Shoe/" + id));
        }

        public void InitHair(int id, Color32 color)
        {
            SetHair(id);
            SetHairColor(color);
        }

        /// <summary>
        /// Front and back hair get the same id here, which is why GetHairId reads only frontHair.
        /// Height is recomputed because hair height feeds CalculateHeight.
        /// </summary>
        public void SetHair(int id)
        {
            Transform resource = AssetBundleManager.Instance.characterResource.transform;
            frontHair.SetHair(id, resource.Find("Model/Body/Head/FrontHair/" + id));
            backHair.SetHair(id, resource.Find("Model/Body/Head/BackHair/" + id));

            CalculateHeight();
        }

        public int GetHairId()
        {
            return frontHair.hairId;
        }

        public void SetHairColor(Color32 color)
        {
            frontHair.SetHairColor(color);
            backHair.SetHairColor(color);
        }

        /// <summary>
        /// Front hair alone is read, because SetHairColor gives both halves the same colour.
        /// </summary>
        public Color32 GetHairColor()
        {
            return frontHair.color;
        }

        public void InitHead(int id)
        {
            Transform resource = AssetBundleManager.Instance.characterResource.transform;
            head.SetHead(id, resource.Find("Model/Body/Head/" + id));
        }

        /// <summary>
        /// One body id and skin colour go to the torso and all four limbs. The head only takes the
        /// colour here; its model comes from InitHead.
        /// </summary>
        public void InitBody(int id, Color32 color)
        {
            Transform resource = AssetBundleManager.Instance.characterResource.transform;
            head.SetColor(color);
            body.SetBody(id, resource.Find("Model/Body/" + id), color);
            leftHand.SetBody(id, resource.Find("Model/Body/LeftHand/UpperArm/" + id), resource.Find("Model/Body/LeftHand/UpperArm/LowerArm/" + id), color);
            rightHand.SetBody(id, resource.Find("Model/Body/RightHand/UpperArm/" + id), resource.Find("Model/Body/RightHand/UpperArm/LowerArm/" + id), color);
            leftLeg.SetBody(id, resource.Find("Model/Body/LeftLeg/UpperLeg/" + id), resource.Find("Model/Body/LeftLeg/UpperLeg/LowerLeg/" + id), color);
            rightLeg.SetBody(id, resource.Find("Model/Body/RightLeg/UpperLeg/" + id), resource.Find("Model/Body/RightLeg/UpperLeg/LowerLeg/" + id), color);
        }

        /// <summary>
        /// Recolours every body part without swapping any model.
        /// </summary>
        public void SetBodyColor(Color32 color)
        {
            head.SetColor(color);
            body.SetColor(color);
            leftHand.SetColor(color);
            rightHand.SetColor(color);
            leftLeg.SetColor(color);
            rightLeg.SetColor(color);
        }

        /// <summary>
        /// Each facial feature is looked up under its own folder by its own id, so the five ids are
        /// independent.
        /// </summary>
        public void InitFace(int browId, int eyeId, int noseId, int mouthId, int featureId)
        {
            Transform resource = AssetBundleManager.Instance.characterResource.transform;
            face.SetBrow(browId, resource.Find("Model/Body/Head/Face/Brow/" + browId));
            face.SetEye(eyeId, resource.Find("Model/Body/Head/Face/Eye/" + eyeId));
            face.SetNose(noseId, resource.Find("Model/Body/Head/Face/Nose/" + noseId));
            face.SetMouth(mouthId, resource.Find("Model/Body/Head/Face/Mouth/" + mouthId));
            face.SetFeature(featureId, resource.Find("Model/Body/Head/Face/Feature/" + featureId));
        }

        public int GetBrowId()
        {
            return face.browId;
        }

        public int GetEyeId()
        {
            return face.eyeId;
        }

        public int GetNoseId()
        {
            return face.noseId;
        }

        public int GetMouthId()
        {
            return face.mouthId;
        }

        public int GetFeatureId()
        {
            return face.featureId;
        }

        public Color32 GetBodyColor()
        {
            return body.bodyColor;
        }

        /// <summary>
        /// Extends the base toggle to the legs' own triggers; the null checks let this run before
        /// Init has created the legs.
        /// </summary>
        protected override void SetComponentTriggerEnabled(bool val)
        {
            base.SetComponentTriggerEnabled(val);
            if (leftLeg != null)
            {
                leftLeg.SetTriggerEnabled(val);
            }
            if (rightLeg != null)
            {
                rightLeg.SetTriggerEnabled(val);
            }
        }

        /// <summary>
        /// Only raises the flag; LateUpdateHairAnim applies the jitter every frame until
        /// StopBlowHairAnim is called.
        /// </summary>
        public void PlayBlowHairAnim()
        {
            isPlayBlowHairAnim = true;
        }

        /// <summary>
        /// Restores the original scales and a zero rotation, since the jitter overwrites both every
        /// frame and would otherwise leave its last random values in place.
        /// </summary>
        public void StopBlowHairAnim()
        {
            isPlayBlowHairAnim = false;
            frontHair.transform.localScale = frontHair.originalScale;
            backHair.transform.localScale = backHair.originalScale;
            frontHair.transform.localEulerAngles = Vector3.zero;
            backHair.transform.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Eating, taking and putting items share one rule: refused when locked or when the face is
        /// asleep. A missing face counts as awake.
        /// </summary>
        public bool CanEatThings()
        {
            if (isLock)
            {
                return false;
            }

            if (face != null && face.state == Face.State.Sleep)
            {
                return false;
            }

            return true;
        }

        private bool CanTakeThings()
        {
            if (isLock)
            {
                return false;
            }   

            if (face != null && face.state == Face.State.Sleep)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule as CanEatThings, applied to items put on the head.
        /// </summary>
        public override bool CanPutHead()
        {
            if (isLock)
            {
                return false;
            }

            if (face != null && face.state == Face.State.Sleep)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule as CanEatThings, applied to items put on the face.
        /// </summary>
        public override bool CanPutFace()
        {
            if (isLock)
            {
                return false;
            }

            if (face != null && face.state == Face.State.Sleep)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule as CanEatThings, applied to items put on the body.
        /// </summary>
        public override bool CanPutBody()
        {
            if (isLock)
            {
                return false;
            }

            if (face != null && face.state == Face.State.Sleep)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides where the character lands after a drop, in order of priority: a storage box,
        /// then a seat touched by the legs, then an item to lie on beneath it, then the base
        /// handling. Each branch that succeeds returns, so no lower-priority option is tried.
        /// </summary>
        protected override void CheckColls()
        {
            if (storageBoxColls.Count > 0)
            {
                // Any storage box overlap moves the character to layer 9 and ends the check.
                Scene.Instance.AttachItemToLayer(this, 9);
                return;
            }

            // Both legs receive the same seat targets, so the left leg's list covers contacts from
            // either leg; only its first entry is tried.
            if (leftLeg.targetList.Count > 0)
            {
                if (leftLeg.targetList[0].AttachItem(this, DepthType.Front, AttachType.Sit, false))
                {
                    // Seats with sitType 1 supply an explicit sit point, and the character lands
                    // SIT_Y_GAP below it; for example, a sit point at y 3.0 puts the origin at
                    // 2.148.
                    if (leftLeg.targetList[0].itemData.sitType == 1)
                    {
                        FreeFall(transform.position, leftLeg.targetList[0].GetSitPoint().position - new Vector3(0f, SIT_Y_GAP), true);
                    }
                    else
                    {
                        // Other seats probe for a platform from chest height; the seat's model
                        // position is the fallback when no platform is found.
                        PlacePointData data = CheckPlatform(transform.position + new Vector3(0f, SIT_Y_GAP), LayerConst.PLATFORM, leftLeg.targetList[0].GetPlatform(), false, true);
                        if (data.result)
                        {
                            FreeFall(transform.position, data.position - new Vector2(0f, SIT_Y_GAP), true);
                        }
                        else
                        {
                            FreeFall(transform.position, leftLeg.targetList[0].model.position - new Vector3(0f, SIT_Y_GAP), true);
                        }
                    }
                    return;
                }
            }

            //碰撞检测
            for (int i = 0; i < itemColls.Count; i++)
            {
                ColliderData collData = itemColls[i];
                Vector3 collPosition = collData.coll.transform.position;
                // Only colliders at or below the character's origin count, so an item overhead is
                // never lain on.
                if (collPosition.y <= transform.position.y)
                {
                    if (collData.item.CanLie())
                    {
                        // lieType chooses the pose: 1 attaches LieLeft and rotates +90, 2 attaches
                        // LieRight and rotates -90, and 3 attaches LieCenter with no rotation. Any
                        // other value is skipped.
                        if (collData.item.itemData.lieType == 1)
                        {
                            if (collData.item.AttachItem(this, DepthType.Ahead, AttachType.LieLeft, false))
                            {
                                FreeFall(transform.position, collData.item.GetLiePoint().position, true);
                                RotateToAngle(LIE_LEFT_ANGLE);
                                return;
                            }
                        }
                        else if (collData.item.itemData.lieType == 2)
                        {
                            if (collData.item.AttachItem(this, DepthType.Ahead, AttachType.LieRight, false))
                            {
                                FreeFall(transform.position, collData.item.GetLiePoint().position, true);
                                RotateToAngle(-LIE_LEFT_ANGLE);
                                return;
                            }
                        }
                        else if (collData.item.itemData.lieType == 3)
                        {
                            if (collData.item.AttachItem(this, DepthType.Ahead, AttachType.LieCenter, false))
                            {
                                FreeFall(transform.position, collData.item.GetLiePoint().position, true);
                                return;
                            }
                        }
                    }
                }
            }

            base.CheckColls();
        }

        public void ChangeAnimation(CharacterAnimator.AnimName animName)
        {
            animator.ChangeAnimation(animName);
        }

        /// <summary>
        /// Returns the limbs to the idle animation whenever the base resets component state.
        /// </summary>
        protected override void ResetComponentState()
        {
            ChangeAnimation(CharacterAnimator.AnimName.Idle);
        }

        /// <summary>
        /// Moves the part onto the item-component layer and adds a trigger that reports to this
        /// character; null is passed for events the part does not handle.
        /// </summary>
        private void InitComponentTrigger(GameObject part, ItemComponentTrigger.Type type, ItemComponentTrigger.EnterCollision onEnter, ItemComponentTrigger.ExitCollision onExit, ItemComponentTrigger.AttachItem onAttachItem)
        {
            part.layer = LayerConst.ITEM_COMPONENT;
            ItemComponentTrigger trigger = part.AddComponent<ItemComponentTrigger>();
            trigger.Init(this, type, onEnter, onExit, onAttachItem);
        }

        /// <summary>
        /// Ignores the item this character is itself attached to, and ignores everything while
        /// locked.
        /// </summary>
        public void OnComponentEnterTrigger(BaseItem item, ItemComponentTrigger trigger)
        {
            if (parentItem == item || isLock)
            {
                return;
            }

            if (trigger.type == ItemComponentTrigger.Type.LeftHand)
            {
                // A hand records a target only when the item is holdable, the hand has no target
                // yet and is in its default state, and the character is awake. A second item does
                // not replace the first.
                if (item.itemData.canHold && leftHand.targetItem == null && leftHand.state == Hand.State.Default && face.state != Face.State.Sleep)
                {
                    leftHand.targetItem = item;
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.RightHand)
            {
                if (item.itemData.canHold && rightHand.targetItem == null && rightHand.state == Hand.State.Default && face.state != Face.State.Sleep)
                {
                    rightHand.targetItem = item;
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.Mouth)
            {
                // An edible item near the mouth resets the face to default and opens the mouth;
                // the exit callback closes it again.
                if (item.CanEat() && CanEatThings())
                {
                    ChangeFaceAnimation(Face.State.Default);
                    SetMouthState(Face.MouthState.Open);
                }
            }
            else
            {
                // Seats are collected only while the character is being dragged and isInSBArea is
                // false. Both legs get the entry, so CheckColls can read either list.
                if (isDrag && !isInSBArea)
                {
                    if (trigger.type == ItemComponentTrigger.Type.LeftLeg || trigger.type == ItemComponentTrigger.Type.RightLeg)
                    {
                        if (item.CanSit())
                        {
                            leftLeg.AddTargetItem(item);
                            rightLeg.AddTargetItem(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exit is handled even while locked, so targets recorded before locking are still cleared.
        /// </summary>
        public void OnComponentExitTrigger(BaseItem item, ItemComponentTrigger trigger)
        {
            if (trigger.type == ItemComponentTrigger.Type.LeftHand)
            {
                // Cleared only if it is the same item, so one item leaving does not remove a
                // different target.
                if (leftHand.targetItem == item)
                {
                    leftHand.targetItem = null;
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.RightHand)
            {
                if (rightHand.targetItem == item)
                {
                    rightHand.targetItem = null;
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.Mouth)
            {
                // Checked again on exit: if the character fell asleep or was locked in the
                // meantime, the mouth is left as it is.
                if (item.CanEat() && CanEatThings())
                {
                    SetMouthState(Face.MouthState.Normal);
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.LeftLeg || trigger.type == ItemComponentTrigger.Type.RightLeg)
            {
                leftLeg.RemoveTargetItem(item);
                rightLeg.RemoveTargetItem(item);
            }
        }

        /// <summary>
        /// Returns the transform the item was parented to, or null when taking is refused or
        /// AttachItem fails. The face branch returns the head because face items are parented to
        /// the head.
        /// </summary>
        public Transform OnComponentAttachItemTrigger(BaseItem item, ItemComponentTrigger trigger)
        {
            if (!CanTakeThings())
            {
                return null;
            }

            if (trigger.type == ItemComponentTrigger.Type.LeftHand)
            {
                if (AttachItem(item, DepthType.Front, AttachType.LeftHandTake, false))
                {
                    return leftHand.takePoint;
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.RightHand)
            {
                if (AttachItem(item, DepthType.Front, AttachType.RightHandTake, false))
                {
                    return rightHand.takePoint;
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.Head)
            {
                if (AttachItem(item, DepthType.Front, AttachType.PutHead, false))
                {
                    return head.transform;
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.Face)
            {
                if (AttachItem(item, DepthType.Front, AttachType.PutFace, false))
                {
                    return head.transform;
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.Body)
            {
                if (AttachItem(item, DepthType.Front, AttachType.PutBody, false))
                {
                    return body.transform;
                }
            }

            return null;
        }

        /// <summary>
        /// Refuses items that already have a parent. Attaching to a hand requires the hand's
        /// default state unless updatePosition is set, and attach types not listed here go straight
        /// to the base. Height is recomputed after head and face attaches, so characterHeight
        /// includes the new item.
        /// </summary>
        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            if (item.parentItem != null)
            {
                return false;
            }

            bool success;

            if (attachType == AttachType.LeftHandTake)
            {
                if (!updatePosition && leftHand.state != Hand.State.Default)
                {
                    return false;
                }

                AttachItemToHand(leftHand, item, updatePosition);
            }
            else if (attachType == AttachType.RightHandTake)
            {
                if (!updatePosition && rightHand.state != Hand.State.Default)
                {
                    return false;
                }

                AttachItemToHand(rightHand, item, updatePosition);
            }
            else if (attachType == AttachType.PutHead)
            {
                AttachItemToHead(item, updatePosition);
            }
            else if (attachType == AttachType.PutFace)
            {
                AttachItemToFace(item, updatePosition);
            }
            else if (attachType == AttachType.PutBody)
            {
                AttachItemToBody(item, updatePosition);
            }
            else if (attachType == AttachType.Wear)
            {
                // Worn clothing is parented to the body; no local position is set here.
                item.SetParent(body.transform);
            }

            // The base attach runs after the part-specific parenting for every type, and its
            // result is returned as is.
            success = base.AttachItem(item, depthType, attachType, updatePosition);

            if (attachType == AttachType.PutHead || attachType == AttachType.PutFace)
            {
                CalculateHeight();
            }

            return success;
        }

        /// <summary>
        /// Parents the item to the head and hides both hair halves if the item requires it; the
        /// item's head offset is applied only when updatePosition is true.
        /// </summary>
        private void AttachItemToHead(BaseItem item, bool updatePosition)
        {
            item.SetParent(head.transform);

            if (item.itemData.hideHair)
            {
                frontHair.SetHairVisible(false);
                backHair.SetHairVisible(false);
            }

            if (updatePosition)
            {
                item.SetLocalPosition(item.itemData.putHeadX, item.itemData.putHeadY);
            }
        }

        /// <summary>
        /// Face items share the head as parent and follow the same hair rule, but use their own
        /// face offsets.
        /// </summary>
        private void AttachItemToFace(BaseItem item, bool updatePosition)
        {
            item.SetParent(head.transform);

            if (item.itemData.hideHair)
            {
                frontHair.SetHairVisible(false);
                backHair.SetHairVisible(false);
            }

            if (updatePosition)
            {
                item.SetLocalPosition(item.itemData.putFaceX, item.itemData.putFaceY);
            }
        }

        private void AttachItemToBody(BaseItem item, bool updatePosition)
        {
            item.SetParent(body.transform);

            if (updatePosition)
            {
                item.SetLocalPosition(item.itemData.putBodyX, item.itemData.putBodyY);
            }
        }

        /// <summary>
        /// Registers the item with the hand, parents it to the hand's take point, mirrors it for
        /// the right hand when holdFlip is set and applies holdAngle as a local z rotation.
        /// </summary>
        private void AttachItemToHand(Hand hand, BaseItem item, bool updatePosition)
        {
            hand.SetTakeItem(item);
            item.SetParent(hand.takePoint);
            if (item.itemData.holdFlip && hand.dir == Hand.Dir.Right)
            {
                item.FlipHorizontal(false);
            }

            item.SetLocalRotation(new Vector3(0f, 0f, (float)item.itemData.holdAngle));

            if (updatePosition)
            {
                item.SetLocalPosition(item.itemData.holdX, item.itemData.holdY);
            }
        }

        /// <summary>
        /// Undoes the part-specific side of each attach type before the base release. Height is
        /// recomputed only for head and face items, and only after the base release has run.
        /// </summary>
        public override void ReleaseAttachItem(BaseItem item)
        {
            bool recalculateHeight = false;

            if (item.attachType == AttachType.LeftHandTake)
            {
                ReleaseAttachItemFromHand(leftHand, item);
            }
            else if (item.attachType == AttachType.RightHandTake)
            {
                ReleaseAttachItemFromHand(rightHand, item);
            }
            else if (item.attachType == AttachType.PutHead)
            {
                ReleaseAttachItemFromHead(item);
                recalculateHeight = true;
            }
            else if (item.attachType == AttachType.PutFace)
            {
                ReleaseAttachItemFromFace(item);
                recalculateHeight = true;
            }

            base.ReleaseAttachItem(item);

            if (recalculateHeight)
            {
                CalculateHeight();
            }
        }

        /// <summary>
        /// Ignores items this hand is not holding.
        /// </summary>
        private void ReleaseAttachItemFromHand(Hand hand, BaseItem item)
        {
            if (hand.takeItem != item)
            {
                return;
            }

            // The z rotation read here is applied again after the item moves to layer 0, so it
            // keeps the tilt it had while held; an item held at 30 degrees stays at 30.
            float rotateZ = item.GetRotation().eulerAngles.z;
            Scene.Instance.AttachItemToLayer(item, 0);
            hand.SetTakeItem(null);
            item.SetRotation(new Vector3(0f, 0f, rotateZ));

            // Reverses the flip made in AttachItemToHand.
            if (item.itemData.holdFlip && hand.dir == Hand.Dir.Right)
            {
                item.FlipHorizontal(true);
            }
        }

        /// <summary>
        /// Hair is shown again only if no other head or face item also hides it. With a hideHair
        /// hat and a hideHair mask both worn, removing the hat leaves the hair hidden.
        /// </summary>
        private void ReleaseAttachItemFromHead(BaseItem item)
        {
            if (item.itemData.hideHair)
            {
                for (int i = 0; i < childItems.Count; i++)
                {
                    if (childItems[i] != item)
                    {
                        if (childItems[i].attachType == AttachType.PutHead || childItems[i].attachType == AttachType.PutFace)
                        {
                            if (childItems[i].itemData.hideHair)
                            {
                                return;
                            }
                        }
                    }
                }
                
                frontHair.SetHairVisible(true);
                backHair.SetHairVisible(true);
            }
        }

        /// <summary>
        /// Same check as ReleaseAttachItemFromHead, since head and face items share the hair-hiding
        /// rule.
        /// </summary>
        private void ReleaseAttachItemFromFace(BaseItem item)
        {
            if (item.itemData.hideHair)
            {
                for (int i = 0; i < childItems.Count; i++)
                {
                    if (childItems[i] != item)
                    {
                        if (childItems[i].attachType == AttachType.PutHead || childItems[i].attachType == AttachType.PutFace)
                        {
                            if (childItems[i].itemData.hideHair)
                            {
                                return;
                            }
                        }
                    }
                }

                frontHair.SetHairVisible(true);
                backHair.SetHairVisible(true);
            }
        }


        /// <summary>
        /// Characters can always be placed on a platform.
        /// </summary>
        public override bool CanPlacePlatform()
        {
            return true;
        }

        /// <summary>
        /// Starting a drag resets the face to its default animation; isDrag is checked after the
        /// base call has run.
        /// </summary>
        public override void TouchDown(TouchEventData touchEventData)
        {
            base.TouchDown(touchEventData);
            if (isDrag)
            {
                ChangeFaceAnimation(Face.State.Default);
            }
        }

        /// <summary>
        /// Matches the rotations applied in CheckColls: 90 for LieLeft, -90 for LieRight and 0 for
        /// every other attach type.
        /// </summary>
        protected override int CalculateAngle()
        {
            if (attachType == AttachType.LieLeft)
            {
                return (int)LIE_LEFT_ANGLE;
            }
            else if (attachType == AttachType.LieRight)
            {
                return -(int)LIE_LEFT_ANGLE;
            }

            return 0;
        }

        /// <summary>
        /// Each meal adds 5 to the eat counter, and reaching 15 makes the character ill. Three
        /// meals in quick succession trigger it: 5, 10, 15. Slower eating lets LateUpdateIll drain
        /// the counter in between. While ill, meals extend the illness by 5 seconds each instead of
        /// counting toward a new one.
        /// </summary>
        public void EatThings()
        {
            if (isIll)
            {
                illTimer += 5f;
            }
            else
            {
                eatTimer += 5f;
                if (eatTimer >= 15f)
                {
                    eatTimer = 0f;
                    face.IsIll(true);
                    isIll = true;
                    illTimer = 30f;
                }
            }

            // The eat face animation and sound play on every meal, whether the character is ill or
            // not.
            ChangeFaceAnimation(Face.State.Eat);
            AudioManager.Instance.PlaySound("sound_eat");
        }

        /// <summary>
        /// The null guards let face changes be requested before Init has built the face.
        /// </summary>
        public void ChangeFaceAnimation(Face.State anim)
        {
            if (face != null)
            {
                face.ChangeAnimation(anim);
            }
        }

        public void SetMouthState(Face.MouthState state)
        {
            if (face != null)
            {
                face.ChangeMouthState(state);
            }
        }

        public void SetBrowState()
        {

        }

        /// <summary>
        /// Runs the base update first, then this class's timers, then each part's own late update.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();
            LateUpdateHairAnim();
            LateUpdateBlink();
            LateUpdateIll();
            face.LateUpdate();
            leftHand.LateUpdate();
            rightHand.LateUpdate();
            leftLeg.LateUpdate();
            rightLeg.LateUpdate();
        }

        private void LateUpdateHairAnim()
        {
            if (isPlayBlowHairAnim)
            {
                // Scale multiplies the original scale rather than the current one, so the jitter
                // stays within ±2% instead of compounding across frames; the angle stays within ±2
                // degrees.
                tempHairScale = Random.Range(0.98f, 1.02f);
                frontHair.transform.localScale = frontHair.originalScale * tempHairScale;
                backHair.transform.localScale = backHair.originalScale * tempHairScale;
                tempHairAngle = Random.Range(-2f, 2f);
                frontHair.transform.localEulerAngles = new Vector3(0f, 0f, tempHairAngle);
                backHair.transform.localEulerAngles = new Vector3(0f, 0f, tempHairAngle);
            }
        }

        private void LateUpdateBlink()
        {
            // Counts down by frame time; the timer is reset before the blink is started.
            blinkTime -= Time.deltaTime;
            if (blinkTime <= 0f)
            {
                ResetBlinkTime();
                face.ChangeAnimation(Face.State.Blink);
            }
        }

        private void LateUpdateIll()
        {
            if (isIll)
            {
                illTimer -= Time.deltaTime;
                if (illTimer <= 0f)
                {
                    isIll = false;
                    if (face != null)
                    {
                        face.IsIll(false);
                    }
                }
            }
            // The meal counter drains one unit per second, ill or not, and can end slightly below
            // zero. With meals 3 s apart it climbs 5, 7, 9, 11, 13, 15, so the sixth meal causes
            // illness; with meals 5 s or more apart it never builds up.
            if (eatTimer > 0f)
            {
                eatTimer -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Turns movement since the last call into animator power. The x change is previous minus
        /// current with a 0.2 dead zone, so moving from 5.0 to 4.5 gives AddPower(1, 0.3). Only
        /// inside the dead zone does a fall in y feed index 0, with the full drop.
        /// </summary>
        protected override void OnMove()
        {
            if (lastMovePos.x != -100f && animator != null)
            {
                float moveDistance = lastMovePos.x - transform.position.x;
                if (moveDistance > 0.2f)
                {
                    animator.AddPower(1, moveDistance - 0.2f);
                }
                else if (moveDistance < -0.2f)
                {
                    // Mirrors the left branch: the power is |moveDistance| - 0.2.
                    animator.AddPower(2, -moveDistance - 0.2f);
                }
                else
                {
                    float topValue = lastMovePos.y - transform.position.y;
                    if (topValue > 0)
                    {
                        animator.AddPower(0, topValue);
                    }
                }
            }

            // Stored as a Vector2, which drops z. It is updated on every call, so each step is
            // measured against the one before.
            lastMovePos = transform.position;
        }

        private void ResetBlinkTime()
        {
            blinkTime = Random.Range(7f, 12f);
        }

        /// <summary>
        /// Saves the look as ids and 0–255 colour channels. Shoes are read from the left leg and
        /// hair colour from the front hair, since both sides are kept equal.
        /// </summary>
        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);

            obj[AttributeName.HEAD_ID] = head.headId;
            obj[AttributeName.HAIR_ID] = frontHair.hairId;
            obj[AttributeName.BODY_ID] = body.bodyId;
            obj[AttributeName.TOPS_ID] = body.topsId;
            obj[AttributeName.TOPS_ICON_ID] = body.topsIconId;
            obj[AttributeName.PANTS_ID] = body.pantsId;
            obj[AttributeName.SHOES_ID] = leftLeg.shoesId;
            obj[AttributeName.BROW_ID] = face.browId;
            obj[AttributeName.EYE_ID] = face.eyeId;
            obj[AttributeName.NOSE_ID] = face.noseId;
            obj[AttributeName.MOUTH_ID] = face.mouthId;
            obj[AttributeName.FEATURE_ID] = face.featureId;
            obj[AttributeName.HAIR_COLOR_R] = frontHair.color.r;
            obj[AttributeName.HAIR_COLOR_G] = frontHair.color.g;
            obj[AttributeName.HAIR_COLOR_B] = frontHair.color.b;
            obj[AttributeName.BODY_COLOR_R] = body.bodyColor.r;
            obj[AttributeName.BODY_COLOR_G] = body.bodyColor.g;
            obj[AttributeName.BODY_COLOR_B] = body.bodyColor.b;

            // Position is saved only when the map id is nonzero: the live position while that map
            // is loaded, otherwise the archived coordinates, so a map that is not loaded keeps its
            // last saved spot.
            if (archiveData.mapId != 0)
            {
                if (archiveData.mapId == Scene.Instance.GetMapId())
                {
                    // F5 with the invariant culture always writes a dot separator and five
                    // decimals, so 3.1415926 becomes "3.14159" whatever the device's locale.
                    obj[AttributeName.MAP_X] = this.transform.position.x.ToString("F5", System.Globalization.CultureInfo.InvariantCulture);
                    obj[AttributeName.MAP_Y] = this.transform.position.y.ToString("F5", System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    obj[AttributeName.MAP_X] = archiveData.mapX.ToString("F5", System.Globalization.CultureInfo.InvariantCulture);
                    obj[AttributeName.MAP_Y] = archiveData.mapY.ToString("F5", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
