/*
 * Face-lift machine item that lets the player cycle eye, nose, brow, mouth, face-shape and
 * skin-colour choices on a preview head, then apply them to a character placed in it. Init lays
 * out the model's child transforms at fixed depths and restores the saved choices. TouchDown
 * raycasts taps onto the six option buttons or the confirm button, and TouchUp resets every button
 * graphic. Confirm picks a character from the first child item's children and starts a mask
 * animation that LateUpdate drives: slide right, pause and copy the choices onto the character,
 * then slide back. Each option change copies a sprite from the shared character resource model,
 * and PackData saves the same ids and colour index that Init reads.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using Game.Const;
using Game.XH;

namespace Game.Component
{
    /// <summary>
    /// 整容机
    /// </summary>
    public class FaceLiftMachineItem : BaseItem
    {
        /// <summary>
        /// Stages of the confirm animation; TouchDown only accepts input in Static, and LateUpdate
        /// advances MoveRight, StayRight, MoveLeft and back to Static.
        /// </summary>
        public enum Anim
        {
            Static,
            MoveRight,
            StayRight,
            MoveLeft
        }
        /// <summary>
        /// Current part ids shown on the preview head; each cycles 1..its MAX_* value through the
        /// Next* methods and is drawn by the matching Reset* method.
        /// </summary>
        private int eyeId;
        private int noseId;
        private int browId;
        private int mouthId;
        private int featureId;
        /// <summary>
        /// Index into colors for the skin tint; it is saved and restored through the generic STATE
        /// attribute.
        /// </summary>
        private int colorIndex;
        
        private Anim anim;
        /// <summary>
        /// Seconds elapsed in the current Anim stage; reset to 0 at each stage change so the
        /// one-second Lerp stages get a 0..1 factor.
        /// </summary>
        private float animTimer;//动画计时
        /// <summary>
        /// Mask local X at rest and at the far end of the slide; MoveRight lerps 0.6 to 3 and
        /// MoveLeft lerps back.
        /// </summary>
        private float ORIGINAL_X = 0.6f;//原始X位置
        private float TARGET_X = 3;//目标X位置

        private Transform head;
        private Transform face;
        private Transform mask;
        /// <summary>
        /// Button transforms collected in child order from the Btns node, so TouchUp can return all
        /// of them to the up graphic.
        /// </summary>
        private List<Transform> btns;
        /// <summary>
        /// 眼睛图标数量
        /// </summary>
        private int MAX_EYE_ID = 10;
        /// <summary>
        /// 鼻子图标数量
        /// </summary>
        private int MAX_NOSE_ID = 6;
        /// <summary>
        /// 眉毛图标数量
        /// </summary>
        private int MAX_BROW_ID = 16;
        /// <summary>
        /// 嘴巴图标数量
        /// </summary>
        private int MAX_MOUTH_ID = 13;
        /// <summary>
        /// 脸型图标数量
        /// </summary>
        private int MAX_FEATURE_ID = 11;

        /// <summary>
        /// Skin tints cycled by NextColor; entries 0 and 2 hold the same value, so InitColor given
        /// that colour returns index 0.
        /// </summary>
        private Color32[] colors = {
            new Color32(237, 178, 160, 255),
            new Color32(255, 222, 194, 255),
            new Color32(237, 178, 160, 255),
            new Color32(161, 114, 84, 255),
            new Color32(168, 100, 77, 255)
        };
        /// <summary>
        /// Character taken by the confirm button; it receives the chosen face and colour when the
        /// pause stage ends.
        /// </summary>
        private CharacterItem selectCharacter;
        
        public FaceLiftMachineItem() : base()
        {

        }

        public override void Init(Game.Main.Model.ItemArchiveData data)
        {
            base.Init(data);
            // Every child of Btns goes on the ITEM_CHECK_AREA layer so TouchDown's layer-masked
            // raycast can hit it; children after the third also get a one-gap z offset.
            Transform btns = model.Find("Btns");
            btns.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);
            this.btns = new List<Transform>();
            int nCount = btns.childCount;
            for (int i = 0; i < nCount; i++)
            {
                Transform trans = btns.GetChild(i);
                trans.gameObject.layer = LayerConst.ITEM_CHECK_AREA;
                if (i > 2) 
                {
                    trans.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);
                }
                this.btns.Add(trans);
            }

            // Depth layout in multiples of ITEM_INSIDE_GAP: head -2, face -3 inside the head,
            // feature +1 inside the face, body and hair back -1, hair and displayer -5, mask +2;
            // these offsets order the overlapping sprites.
            head = model.Find("Head");
            head.SetLocalZ(-2 * ZAxisConst.ITEM_INSIDE_GAP); 
            face = head.Find("Face");
            face.SetLocalZ(-3 * ZAxisConst.ITEM_INSIDE_GAP);
            Transform trans_feature = face.Find("Feature");
            trans_feature.SetLocalZ(ZAxisConst.ITEM_INSIDE_GAP); 

            Transform trans_body = model.Find("Body");
            trans_body.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);

            Transform trans_hair = model.Find("Hair");
            trans_hair.SetLocalZ(-5 * ZAxisConst.ITEM_INSIDE_GAP);
            Transform trans_hairBack = model.Find("HairBack");
            trans_hairBack.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);
            Transform trans_displayer = model.Find("Displayer");
            trans_displayer.SetLocalZ(-5 * ZAxisConst.ITEM_INSIDE_GAP);
            
            mask = model.Find("Mask");
            mask.SetLocalZ(2 * ZAxisConst.ITEM_INSIDE_GAP);

            // Runs after head is resolved, since every Reset* method looks up its part under head.
            InitFace(data.eyeId, data.noseId, data.browId, data.mouthId, data.featureId);

            // ResetColor leaves the tint unchanged when this saved index is past the end of
            // colors.
            colorIndex = data.state;
            ResetColor();
        }

        /// <summary>
        /// Sets all five part ids and refreshes their sprites; ids are not range-checked here, and
        /// an id with no matching resource node clears that part's sprite through ChangeSprite.
        /// </summary>
        public void InitFace(int eyeId, int noseId, int browId, int mouthId, int featureId) 
        {
            this.eyeId = eyeId;
            this.noseId = noseId;
            this.browId = browId;
            this.mouthId = mouthId;
            this.featureId = featureId;
            ResetEye();
            ResetNose();
            ResetBrow();
            ResetMouth();
            ResetFeature();
        }

        /// <summary>
        /// Maps a colour back to its index by exact Color32 equality, taking the first match; a
        /// colour not in the table falls back to index 0.
        /// </summary>
        public void InitColor(Color32 color) 
        {
            colorIndex = 0;
            for (int i = 0; i < colors.Length; i++)
            {
                if (color.Equals(colors[i])) 
                {
                    colorIndex = i;
                    break;
                }
            }
            ResetColor();
        }

        protected override void LateUpdate()
        {
            if (anim == Anim.Static) 
            {
                return;
            }

            // Mathf.Lerp clamps its factor to 0..1, so the frame where animTimer passes 1 still
            // lands exactly on the end position.
            animTimer += Time.deltaTime;
            if (anim == Anim.MoveRight)//播放压扁动画
            {
                mask.SetLocalX(Mathf.Lerp(ORIGINAL_X, TARGET_X, animTimer));
                // After one second the mask is fully right: switch to the pause stage and play the
                // explosion sound and effects two units left of the character, at the machine's
                // depth.
                if (animTimer >= 1) 
                {
                    anim = Anim.StayRight;
                    animTimer = 0;
                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_explode");

                    Vector3 expEffPos = selectCharacter.transform.position;
                    expEffPos = new Vector3(expEffPos.x - 2, selectCharacter.transform.position.y, this.transform.position.z);
                    Game.Core.Singleton<Game.Manager.EffectManager>.Instance.ShowEffect(Game.Const.PathConst.EFFECT + "efc_explode_1", expEffPos, 2);
                    Game.Core.Singleton<Game.Manager.EffectManager>.Instance.ShowEffect(Game.Const.PathConst.EFFECT + "efc_blink_1", expEffPos, 3);
                }
            }
            else if (anim == Anim.StayRight)//停顿动画
            {
                // After a 1.5 second pause the chosen ids and tint are copied onto the character,
                // and the collider switched off at confirm is turned back on.
                if (animTimer >= 1.5f) 
                {
                    anim = Anim.MoveLeft;
                    animTimer = 0;
                    if (selectCharacter != null)
                    {
                        selectCharacter.InitFace(browId, eyeId, noseId, mouthId, featureId);
                        selectCharacter.SetBodyColor(colors[colorIndex]);
                        selectCharacter.SetColliderEnabled(true);
                        Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_face_lift_machine_2");
                    }
                }
            }
            else if (anim == Anim.MoveLeft)//恢复动画
            {
                mask.SetLocalX(Mathf.Lerp(TARGET_X, ORIGINAL_X, animTimer));
                // One second later the mask is back at 0.6 and the machine accepts touches again.
                if (animTimer >= 1) 
                {
                    anim = Anim.Static;
                    animTimer = 0;
                }
            }
        }

        public override void TouchDown(Game.Main.Model.TouchEventData touchEventData)
        {
            base.TouchDown(touchEventData);
            // Taps during any animation stage are ignored, so options can't change while a
            // character is being processed.
            if (anim != Anim.Static) 
            {
                return;
            }
            // Zero-length ray at the touch point, limited to the button layer; the hit must be a
            // button whose parent's parent is this model, so buttons of another machine don't
            // count here.
            RaycastHit2D hit = Physics2D.Raycast(touchEventData.curPos, Vector2.zero, 15, 1 << LayerConst.ITEM_CHECK_AREA);
            if (hit.collider != null && hit.collider.transform.parent.parent == model)
            {
                string name = hit.collider.transform.name;
                // Btn1..Btn6 each advance one option, refresh its sprite or tint, and show the
                // pressed graphic until TouchUp.
                if (name.Equals("Btn1"))
                {
                    NextEye();
                    ResetEye();
                    SetBtnState(hit.collider.transform, true);
                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_btn_start");
                }
                else if (name.Equals("Btn2"))
                {
                    NextNose();
                    ResetNose();
                    SetBtnState(hit.collider.transform, true);
                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_btn_start");
                }
                else if (name.Equals("Btn3"))
                {
                    NextBrow();
                    ResetBrow();
                    SetBtnState(hit.collider.transform, true);
                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_btn_start");
                }
                else if (name.Equals("Btn4"))
                {
                    NextMouth();
                    ResetMouth();
                    SetBtnState(hit.collider.transform, true);
                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_btn_start");
                }
                else if (name.Equals("Btn5"))
                {
                    NextFeature();
                    ResetFeature();
                    SetBtnState(hit.collider.transform, true);
                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_btn_start");
                }
                else if (name.Equals("Btn6"))
                {
                    NextColor();
                    ResetColor();
                    SetBtnState(hit.collider.transform, true);
                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_btn_start");
                }
                else if (name.Equals("BtnConfirm"))
                {
                    SetBtnState(hit.collider.transform, true);
                    // The character must be a direct child of the first child item; the first
                    // CHARACTER found is taken and the scan stops there.
                    if (childItems.Count > 0 && childItems[0].childItems.Count > 0)
                    {
                        for (int i = 0; i < childItems[0].childItems.Count; i++) 
                        {
                            BaseItem bItem = childItems[0].childItems[i];
                            if (bItem.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                            {
                                selectCharacter = (CharacterItem)bItem;
                                // The collider stays off until the StayRight stage ends.
                                selectCharacter.SetColliderEnabled(false);
                                anim = Anim.MoveRight;
                                animTimer = 0;
                                Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_btn_start");
                                Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_face_lift_machine_1");
                                return;
                            }
                        }
                    }
                    // Reached when there is no child item or no character among its children.
                    Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlaySound("sound_error");
                }
            }
        }

        public override void TouchUp(Game.Main.Model.TouchEventData touchEventData)
        {
            base.TouchUp(touchEventData);
            // Releases every button, not only the one that was pressed.
            for (int i = 0; i < btns.Count; i++)
            {
                SetBtnState(btns[i], false);
            }
        }

        // 设置按钮状态
        private void SetBtnState(Transform trans, bool isDown)
        {
            // Shows the Down child and hides Up when pressed, the reverse when released.
            Game.XH.XHTransform.SetObjectActive(trans.Find("Down"), isDown);
            Game.XH.XHTransform.SetObjectActive(trans.Find("Up"), !isDown);
        }

        private void NextEye()
        {
            eyeId++;
            // Wraps past the maximum back to 1, never to 0: eyeId 10 becomes 11, then 1.
            if (eyeId > MAX_EYE_ID)
            {
                eyeId = 1;
            }
        }

        private void ResetEye()
        {
            Transform resourceModel = Game.Core.Singleton<Game.Manager.AssetBundleManager>.Instance.characterResource.transform;
            // Eye and mouth variants come from a Normal node under the numbered folder; nose, brow
            // and feature use the numbered node directly.
            ChangeSprite(head.Find("Face/Eye"), resourceModel.Find("Model/Body/Head/Face/Eye/" + eyeId + "/Normal"));
        }

        private void NextNose()
        {
            noseId++;
            if (noseId > MAX_NOSE_ID)
            {
                noseId = 1;
            }
        }

        private void ResetNose()
        {
            Transform resourceModel = Game.Core.Singleton<Game.Manager.AssetBundleManager>.Instance.characterResource.transform;
            ChangeSprite(head.Find("Face/Nose"), resourceModel.Find("Model/Body/Head/Face/Nose/" + noseId));
        }

        private void NextBrow()
        {
            browId++;
            if (browId > MAX_BROW_ID)
            {
                browId = 1;
            }
        }

        private void ResetBrow()
        {
            Transform resourceModel = Game.Core.Singleton<Game.Manager.AssetBundleManager>.Instance.characterResource.transform;
            ChangeSprite(head.Find("Face/Brow"), resourceModel.Find("Model/Body/Head/Face/Brow/" + browId));
        }

        private void NextMouth()
        {
            mouthId++;
            if (mouthId > MAX_MOUTH_ID)
            {
                mouthId = 1;
            }
        }

        private void ResetMouth()
        {
            Transform resourceModel = Game.Core.Singleton<Game.Manager.AssetBundleManager>.Instance.characterResource.transform;
            ChangeSprite(head.Find("Face/Mouth"), resourceModel.Find("Model/Body/Head/Face/Mouth/" + mouthId + "/Normal"));
        }

        private void NextFeature()
        {
            featureId++;
            if (featureId > MAX_FEATURE_ID)
            {
                featureId = 1;
            }
        }

        private void ResetFeature()
        {
            Transform resourceModel = Game.Core.Singleton<Game.Manager.AssetBundleManager>.Instance.characterResource.transform;
            ChangeSprite(head.Find("Face/Feature"), resourceModel.Find("Model/Body/Head/Face/Feature/" + featureId));
        }

        private void NextColor()
        {
            colorIndex++;
            // Wraps to 0 at colors.Length: index 4 becomes 5, then 0.
            if (colorIndex >= colors.Length)
            {
                colorIndex = 0;
            }
        }

        private void ResetColor() 
        {
            // Guards a saved index larger than the colour table; the current tint is then left as
            // it is.
            if (colorIndex >= colors.Length) 
            {
                return;
            }
            head.Find("Sprite").GetComponent<SpriteRenderer>().color = colors[colorIndex];
        }

        /// <summary>
        /// 改变显示对象
        /// </summary>
        protected void ChangeSprite(Transform trans, Transform copy) 
        {
            // Expects a child named Sprite with a SpriteRenderer under the target part.
            ChangeSprite(trans.Find("Sprite").GetComponent<SpriteRenderer>(), copy);
        }

        protected void ChangeSprite(SpriteRenderer spriteRenderer, Transform copy)
        {
            // A missing resource node clears the sprite instead of keeping the old one.
            if (copy != null)
            {
                SpriteRenderer copySprite = copy.GetComponent<SpriteRenderer>();
                ChangeSprite(spriteRenderer, copySprite);
            }
            else 
            {
                spriteRenderer.sprite = null;
            }
        }

        protected void ChangeSprite(SpriteRenderer spriteRenderer, SpriteRenderer copySpriteRenderer)
        {
            if (copySpriteRenderer != null)
            {
                // Copies the local offset too, so each part variant keeps the placement it has in
                // the resource model.
                spriteRenderer.sprite = copySpriteRenderer.sprite;
                spriteRenderer.transform.localPosition = copySpriteRenderer.transform.localPosition;
            }
            else
            {
                spriteRenderer.sprite = null;
            }
        }

        /// <summary>
        /// 打包数据
        /// </summary>
        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // Saves the ids and colour index that Init restores.
            obj[AttributeName.EYE_ID] = eyeId;//眼睛
            obj[AttributeName.BROW_ID] = browId;//眉毛
            obj[AttributeName.MOUTH_ID] = mouthId;//嘴巴
            obj[AttributeName.NOSE_ID] = noseId;
            obj[AttributeName.FEATURE_ID] = featureId;//脸型
            obj[AttributeName.STATE] = colorIndex;//肤色
        }
    }
}
