/*
 * Drives a hair-changing machine. It has a preview head, left and right buttons that step through
 * a hair id range, and a confirm button on the head cover. Init moves the buttons to the
 * check-area layer, sets z offsets, reads the id range from scriptParams as "min,max" and restores
 * the saved hair id from the archive state. Confirm looks through sittable children for a seated
 * character; if one is found, LateUpdate runs a timed sequence that lowers the cover, gives the
 * character the previewed hair with effects and raises the cover again. With no seated character,
 * the cover bobs briefly in the Error state, and PackData saves the chosen id.
 */
using UnityEngine;
using Game.Core;
using Game.Const;
using Game.Main.Model;
using Game.Manager;
using Game.XH;

namespace Game.Component
{
    /// <summary>
    /// 美发机
    /// </summary>
    public class HairDressingMachineItem : BaseItem
    {
        /// <summary>
        /// Local y of the head cover when raised and when lowered; the BACK pair are the matching
        /// heights for backMask, which moves with the cover.
        /// </summary>
        private const float UP_POSITION = 5;
        private const float DOWN_POSITION = 4.54f;
        private const float BACK_UP_POSITION = 2.6f;
        private const float BACK_DOWN_POSITION = 2.14f;

        /// <summary>
        /// Only Static accepts input; every other state advances stateTime in LateUpdate and
        /// eventually returns to Static.
        /// </summary>
        public enum State
        {
            Static,
            MoveDown,
            StayDown1,
            StayDown2,
            MoveUp,
            Error,
        }

        /// <summary>
        /// SetHair keeps it within minHairId..maxHairId, wrapping at both ends.
        /// </summary>
        private int hairId;
        private int minHairId;
        private int maxHairId;
        private State state;
        private Transform display;
        private Transform headCover;
        private SpriteRenderer frontHair;
        private SpriteRenderer backHair;
        /// <summary>
        /// Set by a successful confirm; this character receives the hair partway through the
        /// sequence.
        /// </summary>
        private CharacterItem selectCharacter;
        private float stateTime;

        public HairDressingMachineItem() { }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            headCover = model.Find("HeadCover");
            // The buttons go on the check-area layer because the raycast in TouchDown only tests
            // that layer.
            headCover.Find("ConfirmBtn").gameObject.layer = LayerConst.ITEM_CHECK_AREA;
            XHTransform.SetLocalZ(headCover.Find("ConfirmBtn"), -ZAxisConst.ITEM_INSIDE_GAP);
            headCover.localPosition = new Vector3(headCover.localPosition.x, headCover.localPosition.y, 2 * ZAxisConst.ITEM_INSIDE_GAP);
            display = model.Find("Display");
            display.Find("LeftBtn").gameObject.layer = LayerConst.ITEM_CHECK_AREA;
            XHTransform.SetLocalZ(display.Find("LeftBtn"), -ZAxisConst.ITEM_INSIDE_GAP);
            display.Find("RightBtn").gameObject.layer = LayerConst.ITEM_CHECK_AREA;
            XHTransform.SetLocalZ(display.Find("RightBtn"), -ZAxisConst.ITEM_INSIDE_GAP);
            XHTransform.SetLocalZ(display.Find("Head"), -ZAxisConst.ITEM_INSIDE_GAP);
            XHTransform.SetLocalZ(display.Find("Head/Face"), -ZAxisConst.ITEM_INSIDE_GAP);
            Transform color = display.Find("Color");
            XHTransform.SetLocalZ(color, ZAxisConst.ITEM_INSIDE_GAP);
            SpriteRenderer colorRenderer = color.GetComponent<SpriteRenderer>();
            // Tints the Color part with the item's body colour.
            colorRenderer.color = itemData.bodyColor;
            frontHair = display.Find("Head/FrontHair/Sprite").GetComponent<SpriteRenderer>();
            XHTransform.SetLocalZ(display.Find("Head/FrontHair"), -ZAxisConst.ITEM_INSIDE_GAP);
            backHair = display.Find("Head/BackHair/Sprite").GetComponent<SpriteRenderer>();
            XHTransform.SetLocalZ(display.Find("Head/BackHair"), ZAxisConst.ITEM_INSIDE_GAP);

            // An archived state of 0 is treated as unset and falls back to minHairId.
            hairId = data.state;
            // scriptParams needs at least two comma-separated integers, the lowest and highest
            // hair id; fewer values or non-numbers throw here.
            string[] values = itemData.scriptParams.Split(new char[] { ',' });
            minHairId = int.Parse(values[0]);
            maxHairId = int.Parse(values[1]);
            if (hairId == 0)
            {
                hairId = minHairId;
            }
            SetHair(hairId);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (state != State.Static)
            {
                stateTime += Time.deltaTime;
                if (state == State.MoveDown)
                {
                    // stateTime * 2 reaches 1 at 0.5 s and Lerp clamps t, so the cover rests fully
                    // down for the last 0.2 s before the switch at 0.7 s.
                    XHTransform.SetLocalY(headCover, Mathf.Lerp(UP_POSITION, DOWN_POSITION, stateTime * 2));
                    XHTransform.SetLocalY(backMask, Mathf.Lerp(BACK_UP_POSITION, BACK_DOWN_POSITION, stateTime * 2));
                    if (stateTime >= 0.7)
                    {
                        stateTime = 0;
                        state = State.StayDown1;
                        if (selectCharacter != null)
                        {
                            Singleton<AudioManager>.Instance.PlaySound("sound_hair_change", 0);
                        }
                    }
                }
                else if (state == State.StayDown1)
                {
                    // After 0.65 s down, the character gets the previewed hair id, and the
                    // collider that was turned off at confirm is re-enabled.
                    if (stateTime > 0.65f)
                    {
                        stateTime = 0;
                        state = State.StayDown2;
                        if (selectCharacter != null)
                        {
                            selectCharacter.SetHair(hairId);
                            selectCharacter.SetColliderEnabled(true);
                            // Both effects appear 2.8 above the character's position and slightly
                            // in front of it.
                            Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", selectCharacter.transform.position + new Vector3(0, 2.8f, -0.001f), 2);
                            Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1", selectCharacter.transform.position + new Vector3(0, 2.8f, -0.001f), 3);
                        }
                    }
                }
                else if (state == State.StayDown2)
                {
                    // Keeps the cover down another 1.6 s before it rises.
                    if (stateTime > 1.6f)
                    {
                        stateTime = 0;
                        state = State.MoveUp;
                    }
                }
                else if (state == State.MoveUp)
                {
                    // The rise finishes at 0.5 s, the same moment the state returns to Static.
                    XHTransform.SetLocalY(headCover, Mathf.Lerp(DOWN_POSITION, UP_POSITION, stateTime * 2));
                    XHTransform.SetLocalY(backMask, Mathf.Lerp(BACK_DOWN_POSITION, BACK_UP_POSITION, stateTime * 2));
                    if (stateTime >= 0.5f)
                    {
                        stateTime = 0;
                        state = State.Static;
                    }
                }
                else if (state == State.Error)
                {
                    // Error moves the cover 0.2 down over 0.2 s and back up over the next 0.2 s;
                    // multiplying by 5 maps each 0.2 s leg onto 0..1.
                    if (stateTime <= 0.2f)
                    {
                        XHTransform.SetLocalY(headCover, Mathf.Lerp(UP_POSITION, UP_POSITION - 0.2f, stateTime * 5));
                        XHTransform.SetLocalY(backMask, Mathf.Lerp(BACK_UP_POSITION, BACK_UP_POSITION - 0.2f, stateTime * 5));
                    }
                    else if (stateTime <= 0.4f)
                    {
                        XHTransform.SetLocalY(headCover, Mathf.Lerp(UP_POSITION - 0.2f, UP_POSITION, (stateTime - 0.2f) * 5));
                        XHTransform.SetLocalY(backMask, Mathf.Lerp(BACK_UP_POSITION - 0.2f, BACK_UP_POSITION, (stateTime - 0.2f) * 5));
                    } else {
                        // stateTime is not reset here because each entry into MoveDown or Error
                        // zeroes it first.
                        state = State.Static;
                    }
                }
            }
        }

        private void SetHair(int id)
        {
            // Out-of-range ids wrap around. Example: with min 3 and max 7, stepping left from 3
            // passes 2 and lands on 7; stepping right from 7 passes 8 and lands on 3.
            if (id < minHairId)
            {
                hairId = maxHairId;
            } else if (id > maxHairId) {
                hairId = minHairId;
            } else {
                hairId = id;
            }

            // Sprites and their offsets are copied from the shared character resource's hair
            // children named by id; a missing child blanks that layer.
            Transform resource = Singleton<AssetBundleManager>.Instance.characterResource.transform;
            Transform jHair = resource.Find("Model/Body/Head/FrontHair/" + hairId);
            if (jHair == null)
            {
                frontHair.sprite = null;
            } else {
                frontHair.transform.localPosition = jHair.localPosition;
                frontHair.sprite = jHair.GetComponent<SpriteRenderer>().sprite;
            }
            jHair = resource.Find("Model/Body/Head/BackHair/" + hairId);
            if (jHair == null)
            {
                backHair.sprite = null;
            } else {
                backHair.transform.localPosition = jHair.localPosition;
                backHair.sprite = jHair.GetComponent<SpriteRenderer>().sprite;
            }
        }

        public override void TouchDown(TouchEventData touchEventData)
        {
            // Ignores input mid-sequence, so a second confirm cannot restart it.
            if (state != State.Static)
            {
                return;
            }
            // A cast with a zero direction tests only the touch point, and only against the
            // check-area layer.
            RaycastHit2D hit = Physics2D.Raycast(touchEventData.curPos, Vector2.zero, 15, 1 << LayerConst.ITEM_CHECK_AREA);
            // The button's grandparent must be this model, so a button belonging to another
            // machine at the same point is ignored.
            if (hit.collider != null && hit.collider.transform.parent.parent == model)
            {
                if (hit.collider.transform.name.Equals("ConfirmBtn"))
                {
                    int count = childItems.Count;
                    // The state test in the loop condition stops the outer loop once a character
                    // is chosen; the inner break only leaves that child's list.
                    for (int i = 0; i < count && state == State.Static; ++i)
                    {
                        BaseItem jItem = childItems[i];
                        if (jItem.itemData.canSit)
                        {
                            int childCount = jItem.childItems.Count;
                            for (int j = 0; j < childCount; ++j)
                            {
                                BaseItem child = jItem.childItems[j];
                                // scriptType 1 marks a character; the first one found is chosen
                                // (the outer loop stops once the state has changed).
                                if (child.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                                {
                                    selectCharacter = (CharacterItem)child;
                                    selectCharacter.SetColliderEnabled(false);
                                    state = State.MoveDown;
                                    stateTime = 0;
                                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
                                    break;
                                }
                            }
                        }
                    }
                    // Still Static means no seated character was found, so the error bob starts
                    // instead.
                    if (state == State.Static)
                    {
                        state = State.Error;
                        stateTime = 0;
                        Singleton<AudioManager>.Instance.PlaySound("sound_error", 0);
                    }

                    SetBtnConfirmState(true);
                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
                }
                else if (hit.collider.transform.name.Equals("LeftBtn"))
                {
                    // The pre-decrement passes the new id, and SetHair wraps it into range; the
                    // right button does the same upward.
                    SetHair(--hairId);
                    SetBtnLeftState(true);
                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
                }
                else if (hit.collider.transform.name.Equals("RightBtn"))
                {
                    SetHair(++hairId);
                    SetBtnRightState(true);
                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
                }
            }
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            base.TouchUp(touchEventData);
            // Releasing the touch puts every button back to its up look, whichever one was
            // pressed.
            SetBtnConfirmState(false);
            SetBtnLeftState(false);
            SetBtnRightState(false);
        }

        private void SetBtnLeftState(bool isDown)
        {
            // Each button has Down and Up children, and only one of them is active at a time.
            XHTransform.SetObjectActive(display.Find("LeftBtn/Down"), isDown);
            XHTransform.SetObjectActive(display.Find("LeftBtn/Up"), !isDown);
        }

        private void SetBtnRightState(bool isDown)
        {
            XHTransform.SetObjectActive(display.Find("RightBtn/Down"), isDown);
            XHTransform.SetObjectActive(display.Find("RightBtn/Up"), !isDown);
        }

        private void SetBtnConfirmState(bool isDown)
        {
            XHTransform.SetObjectActive(headCover.Find("ConfirmBtn/Down"), isDown);
            XHTransform.SetObjectActive(headCover.Find("ConfirmBtn/Up"), !isDown);
        }

        public override void PackData(SimpleJSON.JSONObject obj)
        {
            base.PackData(obj);
            // Saved every time so that Init can restore the previewed id.
            obj[AttributeName.STATE] = hairId;
        }
    }
}
