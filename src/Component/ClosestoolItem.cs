/*
 * A trash-can item with a lid that opens or closes on each quick tap, and that leaves destruction
 * to the base check only while open. Opening swaps the Closestool child's sprite and position, and
 * the item's collider, for those of the Open child, after first caching the closed values in the
 * public fields. Closing restores the cached values. LateUpdate here only runs the inherited Shake
 * scale effect.
 */
using UnityEngine;
using Game.Core;
using Game.XH;
using Game.Manager;
using Game.Main.Model;
using SimpleJSON;
using Game.Const;

namespace Game.Component
{
    public class ClosestoolItem : TrashcanItem
    {
        public enum State
        {
            Close, Open
        }
        State state;

        /// <summary>
        /// Closed sprite, position and collider, captured from the model the first time it opens
        /// unless closeSprite is already set.
        /// </summary>
        public float closeX, closeY;
        public Sprite closeSprite;
        public Vector2 closeCollOffset;
        public Vector2 closeCollSize;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            // The state field starts at Close, so an archived Close changes nothing and the model
            // keeps its own closed look.
            SetState((State)data.state);
        }

        protected override void LateUpdate()
        {
            if (anim == Anim.Static)
                return;
            if (anim == Anim.Shake)
            {
                animTimer += Time.deltaTime;
                if (animTimer <= 0.1f)
                {
                    // Shake takes 0.2 seconds: the first 0.1 s lerps scale toward (1.1, 0.9), the
                    // next 0.1 s lerps back to (1, 1), then the scale snaps to 1 and the shake
                    // stops.
                    XHTransform.SetLocalScaleXY(model, Mathf.Lerp(1, 1.1f, animTimer * 10), Mathf.Lerp(1, 0.9f, animTimer * 10));
                }
                else if (animTimer <= 0.2f)
                {
                    XHTransform.SetLocalScaleXY(model, Mathf.Lerp(1.1f, 1, (animTimer - 0.1f) * 10), Mathf.Lerp(0.9f, 1, (animTimer - 0.1f) * 10));
                }
                else
                {
                    XHTransform.SetLocalScaleXY(model, 1, 1);
                    anim = Anim.Static;
                }
            }
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            if (state == State.Close)
            {
                SetState(State.Open);
            }
            else if (state == State.Open)
            {
                SetState(State.Close);
            }
            Singleton<AudioManager>.Instance.PlaySound("sound_closestool_open_close");
        }

        void SetState(State val)
        {
            if (state == val) return;
            state = val;
            Transform close = model.Find("Closestool");
            SpriteRenderer sr = close.GetComponent<SpriteRenderer>();
            BoxCollider2D c = model.GetComponent<BoxCollider2D>();
            if (state == State.Close)
            {
                sr.sprite = closeSprite;
                c.offset = closeCollOffset;
                c.size = closeCollSize;
                XHTransform.SetLocalXY(close, closeX, closeY);
            }
            else if (state == State.Open)
            {
                if (closeSprite == null)
                {
                    closeX = close.localPosition.x;
                    closeY = close.localPosition.y;
                    closeSprite = sr.sprite;
                    closeCollOffset = c.offset;
                    closeCollSize = c.size;
                }
                Transform open = model.Find("Open");
                sr.sprite = open.GetComponent<SpriteRenderer>().sprite;
                BoxCollider2D bc2d = open.GetComponent<BoxCollider2D>();
                c.offset = bc2d.offset;
                c.size = bc2d.size;
                // The Open child's local position is used as an offset from the cached closed
                // position, so repeated opens do not drift.
                XHTransform.SetLocalXY(close, closeX + open.localPosition.x, closeY + open.localPosition.y);
            }
        }

        public override bool CanDestroyItem(BaseItem item)
        {
            // A closed lid refuses destruction regardless of the base checks.
            if (state == State.Open)
            {
                return base.CanDestroyItem(item);
            }
            return false;
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.STATE] = (int)state;
        }
    }
}
