/*
 * Runs one draggable scene item from touch to rest: TouchDown starts a drag, and LateUpdate then
 * runs a fixed chain of per-frame animations (finger follow, model offset, fall or move, zoom,
 * lift, rotation, water line). While the item is dragged, trigger callbacks collect the colliders
 * it touches into lists. TouchUp sorts those lists and CheckColls tries each outcome in turn:
 * head, face, body or hand slots, a character's mouth, platforms, water, composing with another
 * item, subclass rules, a destroying item, and finally the ground. Attaching links items into a
 * tree through parentItem and childItems, mirrored in the DepthSystem, and InWater, SetLayer and
 * the collider toggles walk that tree. The same state is written to JSON by PackData and read back
 * by UnpackData, and CreateBasicData builds the record for a new item.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Component.Character;
using Game.Const;
using Game.Core;
using Game.Main.Model;
using Game.Main.View;
using Game.Manager;
using Game.Utils;
using Game.XH;
using SimpleJSON;
using UnityEngine;

namespace Game.Component
{
    /// <summary>
    /// MonoBehaviour base for scene items. It owns dragging, placement, fall physics, water
    /// floating and save data, and leaves empty virtual hooks (OnItemTriggerEnter,
    /// ScriptCheckColls, FreeFallComplete, CanPutHead, CanDestroyItem and others) for subclasses to
    /// add item-specific rules.
    /// </summary>
    public class BaseItem : MonoBehaviour
    {
        /// <summary>
        /// State of LateUpdateRotateAnim: Rotation keeps easing curRotateAngle toward
        /// targetRotateAngle until the shortest gap is under 0.4 degrees, then snaps and falls back
        /// to Static.
        /// </summary>
        public enum RotateAnimType
        {
            Static,
            Rotation
        }

        /// <summary>
        /// Selects which branch LateUpdateMoveAnim runs each frame. Each moving state sets itself
        /// back to Static when it arrives, and Static still drives the water bob when the direct
        /// parent is water.
        /// </summary>
        public enum MoveAnimType
        {
            Static,
            MoveToPoint,
            MoveToLocalPoint,
            MoveToTransform,
            WalkToLocalPoint,
            FreeFall
        }

        /// <summary>
        /// ZoomIn grows the scale linearly to 1.12 times itemData.scale over MAX_ZOOM_TIME, and
        /// ZoomOut runs the same curve back down from wherever zoomTime currently is.
        /// </summary>
        public enum ZoomAnimType
        {
            Static,
            ZoomIn,
            ZoomOut
        }

        /// <summary>
        /// MoveUp blends the drag offset toward itemData.dragX and dragY over
        /// DRAG_MOVE_UP_ANIM_TIME, then returns to Static.
        /// </summary>
        public enum DragMoveAnimType
        {
            Static,
            MoveUp
        }

        /// <summary>
        /// With Hand, a MoveToTransform target gets itemData.holdX and holdY added to the
        /// transform's world position.
        /// </summary>
        public enum MoveToTransType
        {
            None,
            Hand
        }

        /// <summary>
        /// ChangeShader swaps each sprite between the plain and water variants of the two shader
        /// pairs it knows.
        /// </summary>
        public enum ShaderType
        {
            Default,
            Water
        }

        /// <summary>
        /// Stored on the child by AttachItem and checked on children by CanSit, CanLie and
        /// CanPlacePoint. PackNodeData saves it as its int value, so reordering or inserting
        /// members changes the meaning of existing saves.
        /// </summary>
        public enum AttachType
        {
            None,
            Place,
            PlacePoint,
            LeftHandTake,
            RightHandTake,
            Sit,
            LieLeft,
            LieRight,
            PutHead,
            PutFace,
            PutBody,
            Wear,
            StackUp,
            Pack,
            LieCenter
        }

        /// <summary>
        /// Items attached under this one by AttachItem, kept in step with each child's parentItem.
        /// ContainsChild, SetLayer, InWater and the collider toggles walk it recursively.
        /// </summary>
        public List<BaseItem> childItems = new List<BaseItem>();

        /// <summary>
        /// Extra local y under the place point used when the parent's itemData.type is 3, both by
        /// AttachItem with updatePosition and by the fall target in CheckPlatforms.
        /// </summary>
        public const float COAT_HANGER_Y = -0.68f;

        /// <summary>
        /// The child named "Model", found in Init. It may be null, so the point getters fall back
        /// to the root transform.
        /// </summary>
        public Transform model;

        /// <summary>
        /// Save record that also carries itemData. LateUpdate does nothing until it is set.
        /// </summary>
        public ItemArchiveData archiveData;

        public DepthSystem depthSystem;

        /// <summary>
        /// Item this one is attached to, or null when it lies directly in a scene layer.
        /// </summary>
        public BaseItem parentItem;

        public AttachType attachType;

        public Transform frontMask;
        public Transform backMask;
        
        /// <summary>
        /// Set once this item has been handed to a destroying item, so TouchUp skips the
        /// rotate-back animation for it.
        /// </summary>
        private bool isDestroy = false;

        /// <summary>
        /// Every SpriteRenderer under model, collected in Init. ChangeShader and
        /// SetShaderWaterHeight work on each of them.
        /// </summary>
        protected SpriteRenderer[] sprites;

        protected AudioPlayer audioPlayer;

        /// <summary>
        /// Current local x of model. LateUpdateModelMoveAnim moves it toward targetModelOffsetX at
        /// 4 units per second.
        /// </summary>
        private float curModelOffsetX;
        private float targetModelOffsetX;

        private float curModelOffsetY;
        /// <summary>
        /// Model offsets as authored, restored as the target when the item goes back to an angle of
        /// 0.
        /// </summary>
        private float originalModelOffsetX;
        private float originalModelOffsetY;
        private float targetModelOffsetY;

        private float modelMoveTime;

        /// <summary>
        /// Current motion mode. TouchDown resets it to Static so the finger takes over from any
        /// fall in progress.
        /// </summary>
        protected MoveAnimType moveAnimType;
        
        protected Vector2 tempPoint;
        /// <summary>
        /// End of the current motion: a world point for FreeFall and MoveToTransform, a local point
        /// for WalkToLocalPoint and MoveToLocalPoint.
        /// </summary>
        protected Vector2 moveEndPoint;
        protected Transform moveToTrans;
        protected MoveToTransType moveToTransType;

        /// <summary>
        /// Whether a FreeFall may bounce on landing. Water landings pass false.
        /// </summary>
        protected bool needRebound;

        /// <summary>
        /// Magnitude of the acceleration in FreeFall, split into accSpeedX and accSpeedY along the
        /// start-to-end direction.
        /// </summary>
        private float accSpeed = 30;

        /// <summary>
        /// Start of the current fall segment. Each bounce restarts the quadratic motion from the
        /// new apex.
        /// </summary>
        private float startMoveX;

        private float startMoveY;

        /// <summary>
        /// Seconds since the current segment began for FreeFall and MoveToLocalPoint.
        /// MoveToTransform advances it four times as fast and uses it as a 0 to 1 lerp factor.
        /// </summary>
        private float moveTime;

        /// <summary>
        /// Signed acceleration on x. A value of zero freezes x at its current position and counts
        /// that axis as arrived.
        /// </summary>
        private float accSpeedX;

        private float accSpeedY;

        /// <summary>
        /// Upward launch speed of a bounce. After the final landing it holds 40% of the impact
        /// speed, which speeds up the water bob until it decays to 1.
        /// </summary>
        private float moveYInitV;

        private float newX;

        private float newY;

        /// <summary>
        /// Bounces done in the current fall. Landing with more than 5 ends the fall, so at most six
        /// bounces occur.
        /// </summary>
        private int reboundNum;

        /// <summary>
        /// True while falling toward moveEndPoint, false while rising after a bounce.
        /// </summary>
        private bool isDown;

        private bool isArriveX;

        private bool isArriveY;

        /// <summary>
        /// Shared by every item: a counter cycling from 1 to 100 that gives each new drag a z slot
        /// further forward.
        /// </summary>
        public static int globalDragIndex;

        /// <summary>
        /// This item's slot from GenarateDragIndex. LateUpdateDrag subtracts dragIndex times
        /// DRAG_ITEM_GAP from the drag z.
        /// </summary>
        private int dragIndex;

        /// <summary>
        /// Horizontal grab offset at touch-down. LateUpdateDragMoveAnim shrinks it toward 0 so the
        /// item slides under the finger.
        /// </summary>
        private float originalDifValX;

        private float originalDifValY;

        /// <summary>
        /// Offset from the finger to the item's pivot, added to dragPosition by LateUpdateDrag.
        /// </summary>
        private Vector2 dragDifVal = Vector2.zero;

        /// <summary>
        /// Latest finger position in world units, set by TouchDown and TouchMove.
        /// </summary>
        private Vector2 dragPosition;

        /// <summary>
        /// Pooled drag effect, spawned on the first drag and reused; only its looping is switched
        /// after that.
        /// </summary>
        protected Transform dragEfc;

        /// <summary>
        /// Collider on model. It is a trigger only during a drag, so drops can overlap other items,
        /// and solid otherwise.
        /// </summary>
        protected BoxCollider2D coll;

        protected bool isDrag;
        private const float MAX_ZOOM_TIME = 0.14f;

        private ZoomAnimType zoomAnimType;

        private float zoomTime;

        private float zoomSize;

        /// <summary>
        /// Also the quick-tap window in TouchUp: a release within 0.2 s of touch-down counts as a
        /// tap.
        /// </summary>
        private const float DRAG_MOVE_UP_ANIM_TIME = 0.2f;

        private DragMoveAnimType dragMoveAnimType;

        private float dragMoveUpTime;

        private float dragMoveUpTimePercent;

        private Vector2 lastTouchPoint;

        /// <summary>
        /// Horizontal finger travel since the last TouchMove, positive when moving toward negative
        /// x. Above 0.32 in either direction the item flips.
        /// </summary>
        private float moveSpeedX;

        /// <summary>
        /// Mirrors touchEventData.inSBArea. While it is set, LateUpdateDrag and TouchMove leave the
        /// item where it is.
        /// </summary>
        protected bool isInSBArea;

        protected RotateAnimType rotateAnimType;

        protected float curRotateAngle;

        protected float targetRotateAngle;

        /// <summary>
        /// When set, CalculateAngle returns 0 whatever the parent. Cleared at each drag start and
        /// set by CalculatePlacePoint's normal-width branch.
        /// </summary>
        private bool forceStand;

        private float angleDif;

        /// <summary>
        /// Children of model whose names start with "Platform", collected by InitPlatform. The
        /// first one is the parent for Place attachments.
        /// </summary>
        protected List<Transform> platforms;

        protected bool inWater;

        /// <summary>
        /// Phase of the sine bob in water. PackBasicData saves it modulo 2 pi.
        /// </summary>
        private float floatValue;

        /// <summary>
        /// Centre y of the bob, worked out by CalculateFloatData.
        /// </summary>
        private float floatY;

        /// <summary>
        /// Amplitude of the bob, 10% of the item's upright size.
        /// </summary>
        private float floatRange;

        /// <summary>
        /// World y of the water surface, passed to the sprite shaders and used to place the wave
        /// line.
        /// </summary>
        public float waterHeight = 0;

        private float waterY = 0;

        /// <summary>
        /// Pooled wave effect shown at the surface while the item sits in a water parent.
        /// </summary>
        private Transform waterLine;

        private bool isMuteInWater;

        /// <summary>
        /// Item colliders touched during the current drag, one entry per item. TouchUp sorts them
        /// and ClearColls empties them.
        /// </summary>
        protected List<ColliderData> itemColls = new List<ColliderData>();

        protected List<ColliderData> itemCompColls = new List<ColliderData>();

        protected List<ColliderData> platformColls = new List<ColliderData>();

        /// <summary>
        /// Storage box colliders touched while dragging. Only characters record them on enter, but
        /// exit removes them for any item.
        /// </summary>
        protected List<Collider2D> storageBoxColls = new List<Collider2D>();

        /// <summary>
        /// The 16 ray directions CheckPlatform tries, in order: straight down and up first, then
        /// diagonals widening outward, then level left and right. With onlyCheckDown the seven
        /// entries with positive y are skipped, leaving nine.
        /// </summary>
        private Vector2[] checkDirs = new Vector2[]
        {
            new Vector2(0, -2), new Vector2(0, 2), new Vector2(-1, -2), new Vector2(1, -2),
            new Vector2(-1, 2), new Vector2(1, 2), new Vector2(-2, -2), new Vector2(2, -2),
            new Vector2(-2, 2), new Vector2(2, 2), new Vector2(-2, -1), new Vector2(2, -1),
            new Vector2(-2, 1), new Vector2(2, 1), new Vector2(-2, 0), new Vector2(2, 0)
        };

        /// <summary>
        /// Real time of the last TouchDown, compared in TouchUp to detect a quick tap.
        /// </summary>
        private float touchDownTime;

        /// <summary>
        /// Reads through archiveData, so it can be used only after Init has set the record.
        /// </summary>
        public ItemData itemData
        {
            get { return archiveData.itemData; }
        }

        /// <summary>
        /// Expects a child named "Model". Its collider is put on layer 9, and the Front and Back
        /// masks get a small z offset so they sort just in front of and behind the sprites, which
        /// are looked up under Model.
        /// </summary>
        public virtual void Init(ItemArchiveData data)
        {
            // Must run first: InitPlatform below reads itemData, which goes through archiveData.
            InitData(data);

            model = transform.Find("Model");
            if (model != null)
            {
                coll = model.GetComponent<BoxCollider2D>();
                // The original offsets are kept so PlayDragRotateAnim can move the model back to
                // them when the angle returns to 0.
                originalModelOffsetX = model.localPosition.x;
                curModelOffsetX = originalModelOffsetX;
                targetModelOffsetX = curModelOffsetX;
                originalModelOffsetY = model.localPosition.y;
                curModelOffsetY = originalModelOffsetY;
                targetModelOffsetY = curModelOffsetY;
                model.gameObject.layer = LayerConst.ITEM;
                frontMask = model.Find("Front");
                XHTransform.SetLocalZ(frontMask, -ZAxisConst.ITEM_INSIDE_GAP);
                backMask = model.Find("Back");
                XHTransform.SetLocalZ(backMask, ZAxisConst.ITEM_INSIDE_GAP);
                // Platform children are found and given their layers before the sprite list is
                // built.
                InitPlatform();
                sprites = model.GetComponentsInChildren<SpriteRenderer>();
            }

            depthSystem = new DepthSystem(this);

            // The collider starts solid; TouchDown makes it a trigger for the drag and TouchUp
            // makes it solid again.
            SetColliderTriggerEnabled(false);
        }

        private void InitData(ItemArchiveData data)
        {
            archiveData = data;
            forceStand = data.forceStand;
            // Water data is copied only when the record holds a surface height or a float centre;
            // otherwise these fields keep the values they already have.
            if (data.waterHeight != 0 || data.floatY != 0)
            {
                waterHeight = data.waterHeight;
                floatY = data.floatY;
                floatValue = data.floatValue;
                floatRange = data.floatRange;
                waterY = data.waterY;
            }
        }

        /// <summary>
        /// The order matters: drag follow sets the position first, later steps adjust scale and
        /// rotation, and the water line reads the settled y last.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (archiveData == null)
            {
                return;
            }

            LateUpdateDrag();
            LateUpdateModelMoveAnim();
            LateUpdateMoveAnim();
            LateUpdateZoomAnim();
            LateUpdateDragMoveAnim();
            LateUpdateRotateAnim();
            LateUpdateWaterLine();
        }

        protected void LateUpdateDrag()
        {
            if (isDrag)
            {
                if (isInSBArea)
                {
                    return;
                }

                // Only a free item follows the finger; an attached one moves with its parent,
                // though OnMove still fires.
                if (parentItem == null)
                {
                    // Smoothing: each frame closes deltaTime times 20 of the gap, about a third at
                    // 60 fps, and Lerp clamps so frames of 0.05 s or longer snap straight to the
                    // target. The z is pulled forward by the drag slot so the newest dragged item
                    // draws in front.
                    SetPosition(
                        Mathf.Lerp(transform.position.x, dragPosition.x + dragDifVal.x, Time.deltaTime * 20),
                        Mathf.Lerp(transform.position.y, dragPosition.y + dragDifVal.y, Time.deltaTime * 20),
                        ZAxisConst.DRAG_ITEM - (dragIndex * ZAxisConst.DRAG_ITEM_GAP));
                }

                OnMove();
            }
        }

        protected void LateUpdateWaterLine()
        {
            if (waterLine != null)
            {
                // The wave shows only while the item's pivot is at or below the surface, and it is
                // pinned to the surface y.
                if (transform.position.y <= waterHeight)
                {
                    waterLine.gameObject.SetActive(true);
                    waterLine.SetY(waterHeight);
                }
                else
                {
                    waterLine.gameObject.SetActive(false);
                }
            }
        }

        protected void LateUpdateModelMoveAnim()
        {
            // Each axis moves at a constant 4 units per second and is clamped at its target so it
            // never overshoots; for example, a gap of 0.5 closes in 0.125 s.
            if (curModelOffsetX != targetModelOffsetX || curModelOffsetY != targetModelOffsetY)
            {
                if (curModelOffsetX > targetModelOffsetX)
                {
                    curModelOffsetX -= Time.deltaTime * 4f;
                    if (curModelOffsetX < targetModelOffsetX)
                    {
                        curModelOffsetX = targetModelOffsetX;
                    }
                }
                else
                {
                    curModelOffsetX += Time.deltaTime * 4f;
                    if (curModelOffsetX > targetModelOffsetX)
                    {
                        curModelOffsetX = targetModelOffsetX;
                    }
                }

                if (curModelOffsetY > targetModelOffsetY)
                {
                    curModelOffsetY -= Time.deltaTime * 4f;
                    if (curModelOffsetY < targetModelOffsetY)
                    {
                        curModelOffsetY = targetModelOffsetY;
                    }
                }
                else
                {
                    curModelOffsetY += Time.deltaTime * 4f;
                    if (curModelOffsetY > targetModelOffsetY)
                    {
                        curModelOffsetY = targetModelOffsetY;
                    }
                }

                model.SetLocalXY(curModelOffsetX, curModelOffsetY);
            }
        }

        protected void LateUpdateMoveAnim()
        {
            if (moveAnimType == MoveAnimType.Static)
            {
                // Only an item whose direct parent is water bobs; any other static item just
                // returns.
                if (ParentIsWater())
                {
                    // After a fall into water moveYInitV holds the impact speed. It drops by 0.5
                    // per second down to 1, so the phase advances fast at first and settles at one
                    // radian per second. A 1-unit straight drop lands at about 3.1 and settles in
                    // about 4 s.
                    if (moveYInitV > 1)
                    {
                        moveYInitV -= Time.deltaTime / 2;
                        if (moveYInitV <= 1)
                        {
                            moveYInitV = 1;
                        }

                        floatValue += Time.deltaTime * moveYInitV;
                        ResetFloatPosition();
                    }
                    else
                    {
                        floatValue += Time.deltaTime;
                        ResetFloatPosition();
                    }
                }

                // Static frames return before OnMove, so the hook runs only while the item is
                // moving.
                return;
            }

            if (moveAnimType == MoveAnimType.FreeFall)
            {
                moveTime += Time.deltaTime;
                if (isDown)
                {
                    isArriveY = false;
                    // A zero x acceleration means a purely vertical fall: x stays where it is and
                    // counts as arrived.
                    if (accSpeedX == 0)
                    {
                        newX = transform.position.x;
                        isArriveX = true;
                    }
                    else
                    {
                        isArriveX = false;
                        // Motion from rest under constant acceleration, x0 + a·t²/2. The clamp is
                        // chosen by which side of the end the motion started, so any overshoot
                        // snaps onto the end point.
                        newX = startMoveX + 0.5f * accSpeedX * moveTime * moveTime;
                        if (startMoveX >= moveEndPoint.x)
                        {
                            if (newX <= moveEndPoint.x)
                            {
                                newX = moveEndPoint.x;
                                isArriveX = true;
                            }
                        }
                        else
                        {
                            if (newX >= moveEndPoint.x)
                            {
                                newX = moveEndPoint.x;
                                isArriveX = true;
                            }
                        }
                    }

                    if (accSpeedY == 0)
                    {
                        isArriveY = true;
                        newY = transform.position.y;
                    }
                    else
                    {
                        isArriveY = false;
                        // Same formula on y. Falling down means startMoveY is at or above the end,
                        // so the first clamp catches it.
                        newY = startMoveY + 0.5f * accSpeedY * moveTime * moveTime;
                        if (startMoveY >= moveEndPoint.y)
                        {
                            if (newY <= moveEndPoint.y)
                            {
                                newY = moveEndPoint.y;
                                isArriveY = true;
                            }
                        }
                        else
                        {
                            if (newY >= moveEndPoint.y)
                            {
                                newY = moveEndPoint.y;
                                isArriveY = true;
                            }
                        }
                    }

                    SetPosition(newX, newY);

                    if (isArriveX && isArriveY)
                    {
                        // Only the first touchdown makes a sound; bounces are silent. A landing
                        // into a water parent plays the splash sound and effect unless
                        // isMuteInWater is set.
                        if (reboundNum == 0)
                        {
                            if (inWater && parentItem != null && parentItem.itemData.scriptType == ItemScriptTypeConst.WATER)
                            {
                                if (!isMuteInWater)
                                {
                                    AudioManager.Instance.PlaySound("sound_fall_into_water");
                                    EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_water_fall",
                                        new Vector3(transform.position.x, archiveData.y, transform.position.z - ZAxisConst.ITEM_INSIDE_EFC),
                                        3);
                                }
                            }
                            else
                            {
                                AudioManager.Instance.PlaySound("sound_put_down");
                            }
                        }

                        // The fall ends with rebounds off or after six bounces. moveYInitV keeps
                        // 40% of the impact speed for the water bob, and FreeFallComplete runs
                        // only from this branch.
                        if (!needRebound || reboundNum > 5)
                        {
                            moveYInitV = Mathf.Abs(accSpeedY * moveTime * 0.4f);
                            moveAnimType = MoveAnimType.Static;
                            FreeFallComplete();
                        }
                        else
                        {
                            isDown = false;
                            // A bounce happens only when the last drop was more than 0.2 units. It
                            // launches at 40% of the landing speed with x frozen, so each height
                            // is 16% of the one before; a 1-unit drop bounces 0.16 high and then
                            // ends here as Static.
                            if (startMoveY - newY > 0.2)
                            {
                                accSpeedY = Mathf.Abs(accSpeedY);
                                moveYInitV = accSpeedY * moveTime * 0.4f;
                                moveTime = 0;

                                accSpeedX = 0;

                                reboundNum++;
                            }
                            else
                            {
                                moveAnimType = MoveAnimType.Static;
                            }
                        }
                    }
                }
                else
                {
                    if (accSpeedY == 0)
                    {
                        SetPosition(moveEndPoint.x, moveEndPoint.y);
                        moveAnimType = MoveAnimType.Static;
                    }
                    else
                    {
                        isArriveY = false;
                        // Rising: y goes up from the end point at launch speed minus deceleration.
                        // The apex is reached when moveYInitV − accSpeedY·t is no longer positive,
                        // and the item then starts falling from there with accSpeedY negated.
                        newY = moveEndPoint.y + moveYInitV * moveTime - 0.5f * accSpeedY * moveTime * moveTime;
                        if (moveYInitV - moveTime * accSpeedY <= 0)
                        {
                            isArriveY = true;
                        }

                        SetPosition(moveEndPoint.x, newY);
                        if (isArriveY)
                        {
                            startMoveY = newY;
                            isDown = true;
                            accSpeedY = -accSpeedY;
                            moveTime = 0;
                        }
                    }
                }
            }
            else if (moveAnimType == MoveAnimType.MoveToTransform)
            {
                // The lerp runs from the current position with a factor growing 4 per second, so
                // the item eases in and lands exactly on the target after 0.25 s.
                moveTime += Time.deltaTime * 4;
                if (moveToTrans == null)
                {
                    // If the target transform is gone or was cleared, the motion just stops.
                    moveAnimType = MoveAnimType.Static;
                }
                else
                {
                    // The target is read again every frame so the item follows a moving transform
                    // such as a hand.
                    moveEndPoint = moveToTrans.position;
                    if (moveToTransType == MoveToTransType.Hand)
                    {
                        moveEndPoint.x += itemData.holdX;
                        moveEndPoint.y += itemData.holdY;
                    }

                    tempPoint = Vector2.Lerp(transform.position, moveEndPoint, moveTime);
                    SetPosition(tempPoint.x, tempPoint.y);

                    if (moveTime >= 1)
                    {
                        moveToTrans = null;
                        moveAnimType = MoveAnimType.Static;
                    }
                }
            }
            else if (moveAnimType == MoveAnimType.WalkToLocalPoint)
            {
                // The item walks down to the end's y at 4 units per second, then right to its x; one
                // right of it steps straight there.
                if (transform.localPosition.y > moveEndPoint.y)
                {
                    newX = transform.localPosition.x;
                    newY = transform.localPosition.y - 4 * Time.deltaTime;
                    if (newY <= moveEndPoint.y)
                    {
                        newY = moveEndPoint.y;
                    }
                }
                else
                {
                    newY = moveEndPoint.y;
                    if (transform.localPosition.x < moveEndPoint.x)
                    {
                        newX = transform.localPosition.x + 4 * Time.deltaTime;
                        if (newX >= moveEndPoint.x)
                        {
                            newX = moveEndPoint.x;
                        }
                    }
                    else
                    {
                        newX = moveEndPoint.x;
                    }
                }

                // Arrival needs exact equality, which the clamps above give by assigning the end
                // values.
                if (newX == moveEndPoint.x && newY == moveEndPoint.y)
                {
                    SetLocalPosition(moveEndPoint.x, moveEndPoint.y);
                    moveAnimType = MoveAnimType.Static;
                }
                else
                {
                    SetLocalPosition(newX, newY);
                }
            }
            else if (moveAnimType == MoveAnimType.MoveToLocalPoint)
            {
                // Lerping from the current local position with a rising factor closes a growing
                // share of the gap each frame. Lerp clamps, so the item sits exactly on the end
                // once moveTime reaches 1, after one second.
                moveTime += Time.deltaTime;
                tempPoint = Vector2.Lerp(transform.localPosition, moveEndPoint, moveTime);
                SetLocalPosition(tempPoint.x, tempPoint.y);

                if (moveTime >= 1)
                {
                    moveAnimType = MoveAnimType.Static;
                }
            }

            // Subclass hook. It also runs on the frame that switches the motion to Static.
            OnMove();
        }

        /// <summary>
        /// Runs once when a FreeFall ends through the arrival branch with no more bounces.
        /// </summary>
        protected virtual void FreeFallComplete()
        {
        }

        protected void LateUpdateZoomAnim()
        {
            if (zoomAnimType == ZoomAnimType.Static)
            {
                return;
            }

            if (zoomAnimType == ZoomAnimType.ZoomIn)
            {
                zoomTime += Time.deltaTime;
                if (zoomTime >= MAX_ZOOM_TIME)
                {
                    zoomTime = MAX_ZOOM_TIME;
                    zoomAnimType = ZoomAnimType.Static;
                }

                // Scale grows linearly from itemData.scale to 1.12 times it; with scale 1 it
                // reaches 1.12 after 0.14 s.
                zoomSize = itemData.scale * (1 + 0.12f * (zoomTime / MAX_ZOOM_TIME));

                SetLocalScale(new Vector3(zoomSize, zoomSize, 1f));
            }
            else if (zoomAnimType == ZoomAnimType.ZoomOut)
            {
                // ZoomOut counts down from the current zoomTime, so a release during the zoom-in
                // shrinks back from the size reached so far.
                zoomTime -= Time.deltaTime;
                if (zoomTime <= 0)
                {
                    zoomTime = 0;
                    zoomAnimType = ZoomAnimType.Static;
                }

                zoomSize = itemData.scale * (1 + 0.12f * (zoomTime / MAX_ZOOM_TIME));

                SetLocalScale(new Vector3(zoomSize, zoomSize, 1f));
            }
        }

        protected void LateUpdateDragMoveAnim()
        {
            if (dragMoveAnimType == DragMoveAnimType.MoveUp)
            {
                dragMoveUpTime += Time.deltaTime;
                if (dragMoveUpTime >= DRAG_MOVE_UP_ANIM_TIME)
                {
                    dragMoveUpTime = DRAG_MOVE_UP_ANIM_TIME;
                    dragMoveAnimType = DragMoveAnimType.Static;
                }

                dragMoveUpTimePercent = dragMoveUpTime / DRAG_MOVE_UP_ANIM_TIME;

                // The x grab offset is lerped toward 0 with a rising factor, so it is gone at the
                // end, while the y grab offset stays. dragX and dragY are added in proportion to
                // the elapsed fraction, so the item lifts by exactly that amount.
                originalDifValX =
                    Mathf.Lerp(originalDifValX, 0, dragMoveUpTimePercent);
                dragDifVal.x = originalDifValX + itemData.dragX * dragMoveUpTimePercent;
                dragDifVal.y = originalDifValY + itemData.dragY * dragMoveUpTimePercent;
            }
        }

        protected void LateUpdateRotateAnim()
        {
            if (rotateAnimType == RotateAnimType.Static)
            {
                return;
            }

            if (rotateAnimType == RotateAnimType.Rotation)
            {
                angleDif = Mathf.Abs(curRotateAngle - targetRotateAngle);
                // Shortest angular distance: a current angle of 350 and a target of 10 give 340,
                // folded to 20.
                float shortestDif = (angleDif > 180) ? Mathf.Abs(angleDif - 360) : angleDif;
                if (shortestDif < 0.4f)
                {
                    curRotateAngle = targetRotateAngle;
                    rotateAnimType = RotateAnimType.Static;
                }
                else
                {
                    // LerpAngle takes the short way round and closes 10·deltaTime of the gap each
                    // frame.
                    curRotateAngle = Mathf.LerpAngle(curRotateAngle, targetRotateAngle, Time.deltaTime * 10);
                }

                SetLocalRotation(new Vector3(0, 0, curRotateAngle));
            }
        }

        public Vector3 GetLocalScale()
        {
            return transform.localScale;
        }

        /// <summary>
        /// Takes magnitudes from val and picks the local x sign so the world facing (the sign of
        /// lossyScale.x) matches archiveData.dirX. When the parent chain mirrors the item, the
        /// local sign is inverted relative to its current one to cancel it.
        /// </summary>
        public void SetLocalScale(Vector3 val)
        {
            if (archiveData.dirX >= 0)
            {
                if (transform.lossyScale.x >= 0)
                {
                    transform.localScale =
                        new Vector3(Mathf.Abs(val.x) * (transform.localScale.x >= 0 ? 1 : -1), val.y, val.z);
                }
                else
                {
                    transform.localScale =
                        new Vector3(Mathf.Abs(val.x) * (transform.localScale.x >= 0 ? -1 : 1), val.y, val.z);
                }
            }
            else
            {
                if (transform.lossyScale.x >= 0)
                {
                    transform.localScale =
                        new Vector3(Mathf.Abs(val.x) * (transform.localScale.x >= 0 ? -1 : 1), val.y, val.z);
                }
                else
                {
                    transform.localScale =
                        new Vector3(Mathf.Abs(val.x) * (transform.localScale.x >= 0 ? 1 : -1), val.y, val.z);
                }
            }
        }

        public void SetVisible(bool val)
        {
            if (transform != null)
            {
                transform.gameObject.SetActive(val);
            }
        }

        /// <summary>
        /// turnToFront sets dirX to 1, otherwise to −1; nothing happens when the item already faces
        /// that way. The sign change is made by SetLocalScale with the current magnitudes.
        /// </summary>
        public void FlipHorizontal(bool turnToFront)
        {
            if (turnToFront)
            {
                if (archiveData.dirX < 0)
                {
                    archiveData.dirX = 1;
                    SetLocalScale(GetLocalScale());
                    ResetChildScale();
                }
            }
            else
            {
                if (archiveData.dirX >= 0)
                {
                    archiveData.dirX = -1;
                    SetLocalScale(GetLocalScale());
                    ResetChildScale();
                }
            }
        }

        /// <summary>
        /// Each direct child re-applies its own scale so its world facing matches its own dirX
        /// again. One level is enough because a child that compensates leaves the world facing of
        /// its own children unchanged.
        /// </summary>
        private void ResetChildScale()
        {
            for (int i = 0; i < childItems.Count; i++)
            {
                childItems[i].SetLocalScale(childItems[i].GetLocalScale());
            }
        }

        public void SetParent(Transform parent)
        {
            transform.SetParent(parent);
        }

        public void SetPosition(float x, float y)
        {
            SetPosition(x, y, transform.position.z);
        }

        public void SetPosition(float x, float y, float z)
        {
            transform.position = new Vector3(x, y, z);
        }

        /// <summary>
        /// A false canSit always refuses. sitType 2 takes any number of sitters; any other sitType
        /// takes one, so an existing Sit child blocks a second one.
        /// </summary>
        public bool CanSit()
        {
            if (itemData.canSit)
            {
                if (itemData.sitType == 2)
                {
                    return true;
                }

                for (int i = 0; i < childItems.Count; i++)
                {
                    if (childItems[i].attachType == AttachType.Sit)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Base items never take items to destroy. Subclasses that return true receive the item in
        /// CheckColls.
        /// </summary>
        public virtual bool CanDestroyItem(BaseItem item)
        {
            return false;
        }

        /// <summary>
        /// lieType 0 refuses. Otherwise a single lying child of any of the three lie kinds blocks
        /// another.
        /// </summary>
        public bool CanLie()
        {
            if (itemData.lieType != 0)
            {
                for (int i = 0; i < childItems.Count; i++)
                {
                    if (childItems[i].attachType == AttachType.LieLeft ||
                        childItems[i].attachType == AttachType.LieRight ||
                        childItems[i].attachType == AttachType.LieCenter)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only one PlacePoint child is allowed.
        /// </summary>
        public bool CanPlacePoint()
        {
            for (int i = 0; i < childItems.Count; i++)
            {
                if (childItems[i].attachType == AttachType.PlacePoint)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// CheckColls asks the owner of a Head, Face or Body trigger through these, so only
        /// subclasses that override them accept items there.
        /// </summary>
        public virtual bool CanPutHead()
        {
            return false;
        }

        public virtual bool CanPutFace()
        {
            return false;
        }

        public virtual bool CanPutBody()
        {
            return false;
        }

        /// <summary>
        /// Contacts are recorded only while dragging, and TouchUp reads them on release. The layer
        /// decides the list and how the owning BaseItem is found from the collider.
        /// </summary>
        protected virtual void OnTriggerEnter2D(Collider2D collision)
        {
            if (!isDrag)
            {
                return;
            }

            if (collision.gameObject.layer == LayerConst.ITEM)
            {
                // Item colliders sit on the Model child, so the BaseItem is on its parent.
                BaseItem item =  collision.transform.parent.GetComponent<BaseItem>();
                if (item != null && !ContainsItemColl(item, null, null, itemColls))
                {
                    ColliderData itemCollData = new ColliderData(collision, item);
                    itemColls.Add(itemCollData);
                    OnItemTriggerEnter(itemCollData);
                }
            }
            else if (collision.gameObject.layer == LayerConst.PLATFORM_CHECK_AREA)
            {
                // Platform check areas are Platform children of Model, so the BaseItem is two
                // levels up.
                BaseItem platformCheck = collision.transform.parent.parent.GetComponent<BaseItem>();
                if (platformCheck != null && !ContainsItemColl(null, null, collision, platformColls))
                {
                    ColliderData platformCollData = new ColliderData(collision, platformCheck);
                    platformColls.Add(platformCollData);
                    OnPlatformCheckAreaTriggerEnter(platformCollData);
                }
            }
            else if (collision.gameObject.layer == LayerConst.ITEM_COMPONENT)
            {
                ItemComponentTrigger trigger = collision.gameObject.GetComponent<ItemComponentTrigger>();
                if (trigger != null && !ContainsItemColl(null, trigger, null, itemCompColls))
                {
                    ColliderData triggerCollData = new ColliderData(collision, trigger);
                    itemCompColls.Add(triggerCollData);
                    // The trigger's own enter callback fires straight away, before the subclass
                    // hook.
                    if (trigger.OnEnterCollision != null)
                    {
                        trigger.OnEnterCollision(this,trigger);
                    }
                    OnItemCompTriggerEnter(triggerCollData);
                }
            }else if (itemData.scriptType == ItemScriptTypeConst.CHARACTER)
            {
                if (collision.gameObject.layer == LayerConst.STORAGE_BOX)
                {
                    if (!storageBoxColls.Contains(collision))
                    {
                        storageBoxColls.Add(collision);
                    } 
                }
            }
        }

        protected virtual void OnItemTriggerEnter(ColliderData collData)
        {
        }

        protected virtual void OnPlatformCheckAreaTriggerEnter(ColliderData collData)
        {
        }

        protected virtual void OnItemCompTriggerEnter(ColliderData collData)
        {
        }

        /// <summary>
        /// Matches on the first non-null key among item, trigger and coll. Items are therefore
        /// recorded once however many colliders touch, while platform areas are recorded per
        /// collider. With all three keys null it returns false.
        /// </summary>
        private bool ContainsItemColl(BaseItem item, ItemComponentTrigger trigger, Collider2D coll,
            List<ColliderData> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (item != null)
                {
                    if (list[i].item == item)
                    {
                        return true;
                    } 
                }
                else if(trigger != null)
                {
                    if (list[i].trigger == trigger)
                    {
                        return true;
                    }
                }else if (coll != null)
                {
                    if (list[i].coll == coll)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Exits are matched by collider, not by item, through RemoveColl.
        /// </summary>
        protected virtual void OnTriggerExit2D(Collider2D collision)
        {
            if (!isDrag)
            {
                return;
            }

            if (collision.gameObject.layer == LayerConst.ITEM)
            {
                ColliderData itemColl = RemoveColl(itemColls, collision);
                if (itemColl != null)
                {
                    OnItemTriggerExit(itemColl);
                }
            }
            else if (collision.gameObject.layer == LayerConst.PLATFORM_CHECK_AREA)
            {
                ColliderData colData = RemoveColl(platformColls, collision);
                if (colData != null)
                {
                    OnPlatformCheckAreaTriggerExit(colData);
                }
            }
            else if (collision.gameObject.layer == LayerConst.ITEM_COMPONENT)
            {
                ColliderData trData = RemoveColl(itemCompColls, collision);
                if (trData != null)
                {
                    if (trData.trigger.OnExitCollision != null)
                    {
                        trData.trigger.OnExitCollision(this,trData.trigger);
                    }
                    OnItemCompTriggerExit(trData);
                }
            }else if (collision.gameObject.layer == LayerConst.STORAGE_BOX)
            {
                storageBoxColls.Remove(collision);
            }
        }

        protected virtual void OnItemTriggerExit(ColliderData collData)
        {
        }

        protected virtual void OnPlatformCheckAreaTriggerExit(ColliderData collData)
        {
        }

        protected virtual void OnItemCompTriggerExit(ColliderData collData)
        {
        }

        /// <summary>
        /// Removes and returns the first entry whose collider matches, or null when none does.
        /// </summary>
        private ColliderData RemoveColl(List<ColliderData> list, Collider2D coll)
        {
            for (int i = 0; i < list.Count; i++)
            {
                ColliderData cd = list[i];
                if (cd.coll == coll)
                {
                    list.RemoveAt(i);
                    return cd;
                }
            }

            return null;
        }

        /// <summary>
        /// Every component trigger still in the list gets its exit callback, so its owner sees an
        /// exit to match each enter. The other lists are simply emptied.
        /// </summary>
        private void ClearColls()
        {
            itemColls.Clear();
            platformColls.Clear();
            storageBoxColls.Clear();
            for (int i = 0; i < itemCompColls.Count; i++)
            {
                if (itemCompColls[i].trigger != null)
                {
                    if (itemCompColls[i].trigger.OnExitCollision != null)
                    {
                        itemCompColls[i].trigger.OnExitCollision(this,itemCompColls[i].trigger);
                    }
                }
            }
            itemCompColls.Clear();
        }

        private void SetColliderTriggerEnabled(bool val)
        {
            if (coll != null)
            {
                coll.isTrigger = val;
            }
        }

        public virtual void TouchDown(TouchEventData touchEventData)
        {
            // Recorded on every touch, before any other check, for the quick-tap test in TouchUp.
            touchDownTime = Time.realtimeSinceStartup;
            if (archiveData == null)
            {
                return;
            }

            // Contacts left from an earlier drag are dropped, and any fall or move in progress is
            // cancelled so the finger takes over.
            ClearColls();
            moveAnimType = MoveAnimType.Static;

            PlayClickSound();

            // Items that cannot be dragged still get the click sound, the cleared lists and the
            // cancelled motion.
            if (itemData.canDrag)
            {
                // Detaching first lets ReleaseAttachItem hand the item to scene layer 0, so its
                // position and scale are set in that layer from here on.
                if (parentItem != null)
                {
                    parentItem.ReleaseAttachItem(this);
                }

                ResetComponentState();
                // Leaving the water restores the default shaders and zeroes the float data and
                // surface height.
                InWater(false, 0);
                isDrag = true;

                forceStand = false;

                isInSBArea = touchEventData.inSBArea;
                dragIndex = GenarateDragIndex();

                SetComponentTriggerEnabled(true);
                // Component triggers and the item's own collider become triggers so the dragged
                // item can overlap others without being pushed.
                SetColliderTriggerEnabled(true);

                lastTouchPoint = touchEventData.curPos;

                // Grab offset from finger to pivot, kept so the item does not jump to the finger
                // at touch-down; MoveUp then shrinks its x part.
                dragDifVal = (Vector2)transform.position - touchEventData.curPos;

                originalDifValX = dragDifVal.x;
                originalDifValY = dragDifVal.y;

                dragPosition = touchEventData.curPos;

                ZoomIn();
                MoveUp();
                // false rotates to itemData.dragAngle; TouchUp later passes true to rotate to the
                // resting angle.
                PlayDragRotateAnim(false);
                PlayDragEffect();
                PlayDragSound();
                AudioManager.Instance.PlaySound("sound_drag");
            }
        }

        /// <summary>
        /// Plays only when itemData names an effect and model has a "DragEfc" child. The spawned
        /// effect is parented there, reset to identity, and kept for later drags.
        /// </summary>
        protected virtual void PlayDragEffect()
        {
            if (!string.IsNullOrEmpty(itemData.dragEfc))
            {
                if (dragEfc == null)
                {
                    Transform efcParent = model.Find("DragEfc");
                    if (efcParent != null)
                    {
                        efcParent.SetLocalZ(-ZAxisConst.ITEM_INSIDE_EFC);
                        dragEfc = GamePoolManager.Instance.Spawn(PathConst.EFFECT + itemData.dragEfc);
                        if (dragEfc != null)
                        {
                            dragEfc.SetParent(efcParent);
                            dragEfc.localPosition = Vector3.zero;
                            dragEfc.localScale = Vector3.one;
                            dragEfc.localEulerAngles = Vector3.zero;
                        }
                    }
                }

                SetEffectLoop(dragEfc, true);
            }
        }

        /// <summary>
        /// Only turns looping off: particles already playing finish their cycle and nothing is
        /// despawned.
        /// </summary>
        protected void StopDragEffect()
        {
            SetEffectLoop(dragEfc, false);
        }

        public void PlayClickSound()
        {
            if (itemData.clickSound != null)
            {
                // Random.Range with int bounds excludes the upper bound, so every index of the
                // array can be picked.
                AudioManager.Instance.PlaySound(itemData.clickSound[UnityEngine.Random.Range(0, itemData.clickSound.Length)]);
            }
        }

        public virtual void PlayQuicklyClickSound()
        {
            if (itemData.quicklyClickSound != null)
            {
                AudioManager.Instance.PlaySound(itemData.quicklyClickSound[UnityEngine.Random.Range(0, itemData.quicklyClickSound.Length)]);
            }
        }

        /// <summary>
        /// The sound loops on this item's own audio player, created on demand, so StopDragSound can
        /// end it by removing that player.
        /// </summary>
        protected virtual void PlayDragSound()
        {
            if (itemData.dragSound != null)
            {
                AudioManager.Instance.PlayAudio(itemData.dragSound[UnityEngine.Random.Range(0, itemData.dragSound.Length)], true,
                    GetAudioPlayer(true));
            }
        }

        protected virtual void StopDragSound()
        {
            if (itemData.dragSound != null)
            {
                RemoveAudioPlayer();
            }
        }

        /// <summary>
        /// Setting loop to true also restarts every particle system; false only stops further
        /// loops.
        /// </summary>
        protected void SetEffectLoop(Transform efc, bool val)
        {
            if (efc != null)
            {
                ParticleSystem[] ps = efc.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; i++)
                {
                    ParticleSystem.MainModule mainModule = ps[i].main;
                    mainModule.loop = val;
                    if (val)
                    {
                        ps[i].Play();
                    }
                }
            }
        }

        /// <summary>
        /// Guarded by the current state, so a repeated call does nothing and a new height passed
        /// with an unchanged state is ignored.
        /// </summary>
        public void InWater(bool val, float newWaterHeight)
        {
            if (inWater == val)
            {
                return;
            }

            inWater = val;

            waterHeight = newWaterHeight;
            if (inWater)
            {
                ChangeShader(ShaderType.Water);
                SetShaderWaterHeight(waterHeight);
                // The wave line appears only when the direct parent is water; an item in water
                // through another parent only gets the shader.
                if (ParentIsWater())
                {
                    AddWaterLine();
                }

                // The saved y is set to waterY, which callers store before attaching the item to
                // water.
                archiveData.y = waterY;
            }
            else
            {
                ChangeShader(ShaderType.Default);
                RemoveWaterLine();
                floatValue = 0;
                floatY = 0;
                floatRange = 0;
                waterHeight = 0;
                waterY = 0;
            }

            // Children follow with the same surface height, recursively through their own InWater.
            for (int i = 0; i < childItems.Count; i++)
            {
                childItems[i].InWater(val, waterHeight);
            }
        }

        public bool ParentIsWater()
        {
            if (inWater && parentItem != null && parentItem.itemData.scriptType == ItemScriptTypeConst.WATER)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks up the whole parent chain, so an item held by something a character holds also
        /// counts.
        /// </summary>
        public bool ParentIsCharacter()
        {
            if (parentItem != null)
            {
                if (parentItem.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                {
                    return true;
                }

                return parentItem.ParentIsCharacter();
            }

            return false;
        }

        /// <summary>
        /// Only the two known shader pairs are swapped; any other shader is left alone. Reading
        /// .material gives each renderer its own material instance.
        /// </summary>
        private void ChangeShader(ShaderType shaderType)
        {
            if (sprites != null)
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    string shaderName = sprites[i].material.shader.name;
                    if (shaderType == ShaderType.Default)
                    {
                        if (shaderName.Equals("Sprites/DiffuseWater"))
                        {
                            sprites[i].material.shader =
                                AssetBundleManager.Instance.GetShader("Sprites/Diffuse");
                        }
                        else if (shaderName.Equals("Sprites/DiffuseWaterFill"))
                        {
                            sprites[i].material.shader =
                                AssetBundleManager.Instance.GetShader("Sprites/DiffuseFill");
                        }
                    }
                    else if (shaderType == ShaderType.Water)
                    {
                        if (shaderName.Equals("Sprites/Diffuse"))
                        {
                            sprites[i].material.shader =
                                AssetBundleManager.Instance.GetShader("Sprites/DiffuseWater");
                        }
                        else if (shaderName.Equals("Sprites/DiffuseFill"))
                        {
                            sprites[i].material.shader =
                                AssetBundleManager.Instance.GetShader("Sprites/DiffuseWaterFill");
                        }
                    }
                }
            }
        }

        private void SetShaderWaterHeight(float val)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].material.SetFloat("_WaterHeight", val);
            }
        }

        /// <summary>
        /// Only floatType 0 and 2 get a wave line, and only one is spawned; it is placed at the
        /// saved x on the surface.
        /// </summary>
        private void AddWaterLine()
        {
            if (waterLine == null)
            {
                if (itemData.floatType == 0 || itemData.floatType == 2)
                {
                    waterLine = GamePoolManager.Instance.Spawn(PathConst.EFFECT + "efc_water_wave");
                    waterLine.position = new Vector3(archiveData.x, waterHeight);
                    waterLine.localScale = new Vector3(CalculateWaterLineScale(), 1, 1);
                    UpdateFrontDepth();
                }
            }
        }

        /// <summary>
        /// Collider width in world units with the drag zoom divided out (itemData.scale over the
        /// current local scale), times 1.44. A rotated item uses the collider height. For example,
        /// size.x 2 and lossy scale 0.5 at rest give 2 × 0.5 × 1.44 = 1.44.
        /// </summary>
        private float CalculateWaterLineScale()
        {
            if (coll != null)
            {
                if (CalculateAngle() == 0)
                {
                    float scaleX = coll.transform.lossyScale.x * (itemData.scale / GetLocalScale().x);
                    return coll.size.x * scaleX * 1.44f;
                }
                else
                {
                    float scaleY = coll.transform.lossyScale.y * (itemData.scale / GetLocalScale().y);
                    return coll.size.y * scaleY * 1.44f;
                }
            }

            return 0;
        }

        public bool IsStatic()
        {
            return moveAnimType == MoveAnimType.Static;
        }

        private void RemoveWaterLine()
        {
            if (waterLine != null)
            {
                GamePoolManager.Instance.Despawn(waterLine);
                waterLine = null;
            }
        }

        protected virtual void ResetComponentState()
        {
        }

        protected virtual void SetComponentTriggerEnabled(bool val)
        {
        }

        /// <summary>
        /// isBack rotates to the resting angle from CalculateAngle, otherwise to the drag angle.
        /// Beyond ±60 degrees the model shifts by half the collider width toward one side; between
        /// those, except at 0, the target offset stays as it was.
        /// </summary>
        protected virtual void PlayDragRotateAnim(bool isBack)
        {
            int newAngle = 0;
            if (isBack)
            {
                newAngle = CalculateAngle();
            }
            else
            {
                newAngle = itemData.dragAngle;
            }

            RotateToAngle(newAngle);

            if (coll != null)
            {
                if (newAngle == 0)
                {
                    targetModelOffsetX = originalModelOffsetX;
                    targetModelOffsetY = originalModelOffsetY;
                }
                else
                {
                    if (newAngle > 60)
                    {
                        // For example, size.x 2 and offset.x 0.2 at 90 degrees give a target
                        // offset of 1 − 0.2 = 0.8.
                        targetModelOffsetX = coll.size.x / 2 - coll.offset.x;
                        targetModelOffsetY = 0;
                    }
                    else if (newAngle < -60)
                    {
                        targetModelOffsetX = -coll.size.x / 2 - coll.offset.x;
                        targetModelOffsetY = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the transform's z angle, which Unity reports in 0 to 360. A target of −90
        /// against a reported 270 still starts an animation, which ends on its first frame because
        /// the folded distance is 0.
        /// </summary>
        public void RotateToAngle(float angle)
        {
            targetRotateAngle = angle;
            curRotateAngle = GetLocalRotation().eulerAngles.z;

            if (curRotateAngle != targetRotateAngle)
            {
                rotateAnimType = RotateAnimType.Rotation;
            }
            else
            {
                rotateAnimType = RotateAnimType.Static;
            }
        }

        public void ResetAngle()
        {
            SetLocalRotation(new Vector3(0, 0, CalculateAngle()));
        }

        /// <summary>
        /// Snaps angle and model offset, then restores the local place position that PackBasicData
        /// saved when the item was Place-attached.
        /// </summary>
        public virtual void ResetState()
        {
            ResetAngle();
            ResetModelOffset();
            if (archiveData.resetPlace)
            {
                transform.SetLocalXY(archiveData.placeX, archiveData.placeY);
            }
        }

        /// <summary>
        /// Hand-held items keep their offset. Any z rotation makes the quaternion's z component
        /// non-zero, and its sign picks the side. Only x is snapped here; the y target of 0 is
        /// reached later by LateUpdateModelMoveAnim.
        /// </summary>
        public void ResetModelOffset()
        {
            if (attachType != AttachType.LeftHandTake && attachType != AttachType.RightHandTake)
            {
                Quaternion q = GetLocalRotation();
                if (q.z != 0)
                {
                    CalculateModelOffset(GetLocalRotation().z > 0);
                    curModelOffsetX = targetModelOffsetX;
                    model.SetLocalX(curModelOffsetX);
                }
            }
        }

        /// <summary>
        /// y = floatY + floatRange·sin(floatValue). CalculateFloatData starts the phase at pi, so
        /// the bob begins at the centre heading down.
        /// </summary>
        private void ResetFloatPosition()
        {
            SetPosition(transform.position.x, floatY + floatRange * Mathf.Sin(floatValue));
        }

        /// <summary>
        /// Priority order: forceStand gives 0, a held item uses holdAngle, then the first entry of
        /// parentAngleTyes that the parent lists in canPlaceTypes picks the matching parentAngles
        /// value; otherwise normalAngle. With no parent it is always normalAngle unless forceStand
        /// is set.
        /// </summary>
        protected virtual int CalculateAngle()
        {
            if (forceStand)
            {
                return 0;
            }

            if (parentItem != null)
            {
                if (attachType == AttachType.LeftHandTake || attachType == AttachType.RightHandTake)
                {
                    return itemData.holdAngle;
                }
                else
                {
                    if (parentItem.itemData.canPlaceTypes != null && itemData.parentAngleTyes != null)
                    {
                        for (int i = 0; i < itemData.parentAngleTyes.Length; i++)
                        {
                            int type = itemData.parentAngleTyes[i];
                            for (int j = 0; j < parentItem.itemData.canPlaceTypes.Length; j++)
                            {
                                if (parentItem.itemData.canPlaceTypes[j] == type)
                                {
                                    return itemData.parentAngles[i];
                                }
                            }
                        }
                    }
                }
            }

            return itemData.normalAngle;
        }

        private void MoveUp()
        {
            // The lift starts only when there is a drag offset to add or an x grab offset to
            // remove.
            if (itemData.dragX > 0 || itemData.dragY > 0 || originalDifValX != 0)
            {
                dragMoveUpTime = 0;
                dragMoveAnimType = DragMoveAnimType.MoveUp;
            }
        }

        private void ZoomIn()
        {
            // Changing direction keeps zoomTime, so the size reverses from where it is instead of
            // jumping.
            if (zoomAnimType != ZoomAnimType.ZoomIn)
            {
                zoomAnimType = ZoomAnimType.ZoomIn;
            }
        }

        private void ZoomOut()
        {
            if (zoomAnimType != ZoomAnimType.ZoomOut)
            {
                zoomAnimType = ZoomAnimType.ZoomOut;
            }
        }

        public virtual void TouchMove(TouchEventData touchEventData)
        {
            isInSBArea = touchEventData.inSBArea;
            if (isInSBArea)
            {
                return;
            }

            if (isDrag)
            {
                if (itemData.canFlip)
                {
                    // lastTouchPoint updates on every move, so only the travel since the last
                    // event counts, not a running total.
                    moveSpeedX = lastTouchPoint.x - touchEventData.curPos.x;
                    
                    if (moveSpeedX > 0.32f)
                    {
                        FlipHorizontal(false);
                    }else if (moveSpeedX < -0.32f)
                    {
                        FlipHorizontal(true);
                    }

                    lastTouchPoint = touchEventData.curPos;
                }

                dragPosition = touchEventData.curPos;
            }
        }

        public virtual void TriggerTouchUpEvent()
        {
        }

        public virtual void TouchUp(TouchEventData touchEventData)
        {
            // A release within 0.2 s of touch-down also counts as a quick tap, and the drag
            // handling still runs after it, unless the tap removed the item (a box burst, a
            // capsule changed into its toy).
            if (Time.realtimeSinceStartup - touchDownTime < DRAG_MOVE_UP_ANIM_TIME)
            {
                QuicklyTouch(touchEventData);
                // Looking the index up in the scene tells whether the tap replaced or removed this
                // item.
                if (Scene.Instance.GetItem(archiveData.index) != this)
                {
                    return;
                }
            }
            
            if (isDrag)
            {
                isDrag = false;
                ZoomOut();
                // A release inside the inSBArea region skips placement, so the item gets no new
                // parent or fall.
                if (!touchEventData.inSBArea)
                {
                    // Sorted before CheckColls so candidates flagged collForceFront, then those
                    // with lower z, are tried first.
                    SortCollList(itemColls);
                    SortCollList(itemCompColls);
                    SortCollList(platformColls);
                    CheckColls();    
                }

                if (!isDestroy)
                {
                    PlayDragRotateAnim(true);    
                }
                SetComponentTriggerEnabled(false);
                SetColliderTriggerEnabled(false);
                
                // Depth is re-sorted after the possible reparenting in CheckColls.
                depthSystem.baseNode.SortSelf(true); 
                StopDragEffect();
                StopDragSound();
            }
            // Runs for taps and non-draggable items too, so no contact list outlives a touch.
            ClearColls();
        }

        /// <summary>
        /// Drops an item from a point without a drag. A zero-direction ray asks for the colliders
        /// overlapping that point; with needCheckPlatform the first platform area that accepts the
        /// item wins. Otherwise the ground is searched from position, while the fall itself starts
        /// at the current transform position.
        /// </summary>
        public void DropDown(Vector3 position, bool needCheckPlatform = false)
        {
            if (needCheckPlatform)
            {
                RaycastHit2D[] hits = Physics2D.RaycastAll(position, Vector2.zero, 15f, 1 << LayerConst.PLATFORM_CHECK_AREA);
                List<ColliderData> platforms = new List<ColliderData>();
                for (int i = 0; i < hits.Length; i++)
                {
                    BaseItem platformCheck = hits[i].collider.transform.parent.parent.GetComponent<BaseItem>();
                    if (platformCheck != null && !ContainsItemColl(null, null, hits[i].collider, platforms))
                    {
                        ColliderData colData = new ColliderData(hits[i].collider, platformCheck);
                        platforms.Add(colData);
                    }
                }

                if (CheckPlatforms(platforms))
                {
                    depthSystem.baseNode.SortSelf(true);
                    return;
                }
            }

            PlacePointData poData = CheckPlatform(position, LayerConst.GROUND, null, false, true,
                itemData.normalAngle);
            if (poData.result)
            {
                FreeFall(transform.position, poData.position, true);

                Scene.Instance.AttachItemToLayer(this, 0);
                depthSystem.baseNode.SortSelf(true);
            }
        }

        public virtual void QuicklyTouch(TouchEventData touchEventData)
        {
            PlayQuicklyClickSound();
        }

        public void SetArchiveDataPosition(Vector2 point)
        {
            archiveData.x = point.x;
            archiveData.y = point.y;
        }

        /// <summary>
        /// The first outcome that succeeds wins, in this order: head, face, body, hand, mouth,
        /// platform, water, composing, subclass rules, destroyer, then ground. Each branch returns
        /// once it has handled the item.
        /// </summary>
        protected virtual void CheckColls()
        {
            if (itemData.canPutHead)
            {
                for (int i = 0; i < itemCompColls.Count; i++)
                {
                    if (itemCompColls[i].trigger != null && itemCompColls[i].trigger.type == ItemComponentTrigger.Type.Head
                                                         && itemCompColls[i].trigger.OnAttachItem != null && itemCompColls[i].trigger.owner.CanPutHead())
                    {
                        // OnAttachItem returns the transform the item settles into, or null to
                        // decline so the loop tries the next trigger. On success the item eases to
                        // its configured local offset.
                        moveToTrans = itemCompColls[i].trigger.OnAttachItem(this, itemCompColls[i].trigger);
                        if (moveToTrans != null)
                        {
                            MoveToLocalPosition(new Vector2(itemData.putHeadX, itemData.putHeadY));
                            return;
                        }
                    }
                }
            }

            if (itemData.canPutFace)
            {
                for (int i = 0; i < itemCompColls.Count; i++)
                {
                    if (itemCompColls[i].trigger != null && itemCompColls[i].trigger.type == ItemComponentTrigger.Type.Face
                                                         && itemCompColls[i].trigger.OnAttachItem != null && itemCompColls[i].trigger.owner.CanPutFace())
                    {
                        moveToTrans = itemCompColls[i].trigger.OnAttachItem(this, itemCompColls[i].trigger);
                        if (moveToTrans != null)
                        {
                            MoveToLocalPosition(new Vector2(itemData.putFaceX, itemData.putFaceY));
                            return;
                        }
                    }
                }
            }

            if (itemData.canPutBody)
            {
                for (int i = 0; i < itemCompColls.Count; i++)
                {
                    if (itemCompColls[i].trigger != null && itemCompColls[i].trigger.type == ItemComponentTrigger.Type.Body
                                                         && itemCompColls[i].trigger.OnAttachItem != null && itemCompColls[i].trigger.owner.CanPutBody())
                    {
                        moveToTrans = itemCompColls[i].trigger.OnAttachItem(this, itemCompColls[i].trigger);
                        if (moveToTrans != null)
                        {
                            MoveToLocalPosition(new Vector2(itemData.putBodyX, itemData.putBodyY));
                            return;
                        }
                    }
                }
            }

            if (itemData.canHold)
            {
                for (int i = 0; i < itemCompColls.Count; i++)
                {
                    // Hands belonging to anything attached under this item are skipped, so an item
                    // cannot be held by its own child.
                    if (itemCompColls[i].trigger != null && !ContainsChild(itemCompColls[i].trigger.owner))
                    {
                        if (itemCompColls[i].trigger.type == ItemComponentTrigger.Type.LeftHand ||
                            itemCompColls[i].trigger.type == ItemComponentTrigger.Type.RightHand)
                        {
                            if (itemCompColls[i].trigger.OnAttachItem != null)
                            {
                                moveToTrans = itemCompColls[i].trigger.OnAttachItem(this, itemCompColls[i].trigger);
                                if (moveToTrans != null)
                                {
                                    MoveToLocalPosition(new Vector2(itemData.holdX, itemData.holdY));
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            if (CanEat())
            {
                for (int i = 0; i < itemCompColls.Count; i++)
                {
                    if (itemCompColls[i].trigger.type == ItemComponentTrigger.Type.Mouth)
                    {
                        if (itemCompColls[i].trigger.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                        {
                            CharacterItem character = (CharacterItem) itemCompColls[i].trigger.owner;
                            if (character.CanEatThings())
                            {
                                character.EatThings();
                                // Removal goes through the global "game.remove_item" event with
                                // this item's index rather than destroying it here.
                                GlobalEventSystem.Fire(new BaseEvent("game.remove_item", archiveData.index));
                                return;
                            }
                        }
                    }
                }
            }

            if (CanPlacePlatform())
            {
                if (CheckPlatforms(platformColls))
                {
                    return;
                }
            }

            if (CheckWater(platformColls))
            {
                return;
            }

            // Composing needs both items free: this one with no children, the other with no parent
            // and no children. A recipe matches in either id order, and the product spawns at the
            // other item's position.
            if (itemData.composeData != null && childItems.Count <= 0)
            {
                for (int i = 0; i < itemColls.Count; i++)
                {
                    BaseItem it = itemColls[i].item;
                    if (it.parentItem == null && it.childItems.Count <= 0)
                    {
                        for (int j = 0; j < itemData.composeData.Count; j++)
                        {
                            if ((itemData.composeData[j].id1 == itemData.id &&
                                 itemData.composeData[j].id2 == it.itemData.id) ||
                                (itemData.composeData[j].id2 == itemData.id &&
                                 itemData.composeData[j].id1 == it.itemData.id))
                            {
                                BaseItem newItem = Scene.Instance.CreateItem(itemData.composeData[j].id3,
                                    it.transform.position, 0);

                                // Whether or not creation succeeds, a matched recipe ends the
                                // checks.
                                if (newItem != null)
                                {
                                    GlobalEventSystem.Fire(new BaseEvent("game.remove_item", archiveData.index));
                                    GlobalEventSystem.Fire(new BaseEvent("game.remove_item", it.archiveData.index));

                                    AudioManager.Instance.PlaySound("sound_explode");
                                    EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1",
                                        newItem.transform.position + new Vector3(0, 0.4f, -ZAxisConst.ITEM_INSIDE_EFC), 1);
                                    EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1",
                                        newItem.transform.position + new Vector3(0, 0.4f, -ZAxisConst.ITEM_INSIDE_EFC), 3);
                                }

                                return;
                            }
                        }
                    }
                }
            }

            if (ScriptCheckColls())
            {
                return;
            }

            // Items of type 1 are never handed to a destroyer. The first touched item whose
            // CanDestroyItem accepts this one takes it.
            if (itemData.canDestroy && itemData.type != 1)
            {
                for (int i = 0; i < itemColls.Count; i++)
                {
                    BaseItem item = itemColls[i].item;
                    if (item.CanDestroyItem(this))
                    {
                        isDestroy = true;
                        SetColliderEnabled(true);
                        item.AttachItem(this, DepthType.Front, AttachType.Place, false);
                        // The item shrinks to 0.2 and jumps (0.6 high, one hop, 0.35 s) to the
                        // destroy point offset by −ITEM_GAP in z; the shake and the removal event
                        // fire when the jump completes.
                        transform.DOScale(new Vector3(0.2f, 0.2f, 1), 0.35f);
                        transform.DOJump(item.GetDestroyPoint().position + new Vector3(0,0,-ZAxisConst.ITEM_GAP), 0.6f, 1, 0.35f).onComplete = ()=>
                        {
                            item.PlayDestroyShakeAnim();
                            GlobalEventSystem.Fire(new BaseEvent("game.remove_item", archiveData.index));
                        };
                        return;
                    }
                }
            }

            // Last resort: ground rays from the release point. On success the item falls there in
            // scene layer 0; otherwise it stays in place and that position is saved.
            PlacePointData poData = CheckPlatform(transform.position, LayerConst.GROUND, null, false, true,
                itemData.normalAngle);
            if (poData.result)
            {
                FreeFall(transform.position, poData.position, true);
                Scene.Instance.AttachItemToLayer(this, 0);
            }
            else
            {
                Trace.LogWarning("物品未找到可以放置的地表" + itemData.id);
                SetArchiveDataPosition(transform.position);
                Scene.Instance.AttachItemToLayer(this, 0);
            }
        }

        /// <summary>
        /// Tries candidates in list order. placeAttachType 1 uses the single Platform/Point and
        /// needs it free; any other value searches that area's surfaces, downward only when
        /// checkDirType is 0.
        /// </summary>
        private bool CheckPlatforms(List<ColliderData> platforms)
        {
            for (int i = 0; i < platforms.Count; i++)
            {
                ColliderData platform = platforms[i];
                if (platform == null || platform.item == null)
                {
                    continue;
                }

                BaseItem platformItem = platform.item;
                if (platformItem.CanAttatchItem())
                {
                    if (!CanPlaceOnPlatform(platformItem))
                    {
                        continue;
                    }
                    
                    if (platformItem.itemData.placeAttachType == 1)
                    {
                        //放置点
                        if (platformItem.CanPlacePoint() &&
                            PlaceOnPlatform(platformItem, platform.coll.transform, true, false))
                        {
                            if (platformItem.AttachItem(this, (DepthType) platformItem.itemData.placeSortType,
                                AttachType.PlacePoint, false))
                            {
                                if (platformItem.itemData.type == 3)
                                {
                                    FreeFall(transform.position,
                                        platformItem.GetPlacePoint().position +
                                        new Vector3(0, COAT_HANGER_Y, 0), true);
                                }
                                else
                                {
                                    FreeFall(transform.position, platformItem.GetPlacePoint().position, true);
                                }
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (PlaceOnPlatform(platformItem, platform.coll.transform, false,
                            platformItem.itemData.checkDirType == 0))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Water is left to CheckWater, the item's own descendants are refused so no cycle forms,
        /// and a placeAmount of 0 or less means no limit.
        /// </summary>
        protected virtual bool CanPlaceOnPlatform(BaseItem item)
        {
             if(item.itemData.scriptType == ItemScriptTypeConst.WATER)
             {
                return false;
             }
            
            if (ContainsChild(item))
            {
                return false;
            }

            if (item.itemData.placeAmount > 0)
            {
                if (item.childItems.Count >= item.itemData.placeAmount)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only water items are used here. A landing point is searched on the surfaces under that
        /// water item's area, the float centre is worked out, and the item falls there without
        /// bouncing. The position, waterHeight and waterY are set to the surface point before
        /// attaching.
        /// </summary>
        private bool CheckWater(List<ColliderData> platforms)
        {
            for (int i = 0; i < platforms.Count; i++)
            {
                ColliderData platform = platforms[i];
                if (platform == null || platform.item == null)
                {
                    continue;
                }

                BaseItem platformItem = platform.item;
                if (platformItem.itemData.scriptType != ItemScriptTypeConst.WATER)
                {
                    continue;
                }

                float placeAngle = CalculatePlaceAngle(platformItem);
                PlacePointData poData = CheckPlatform(transform.position, LayerConst.PLATFORM,
                    platform.coll.transform, false, true, placeAngle);
                if (poData.result)
                {
                    CalculateFloatData(poData.position, placeAngle, false);

                    SetArchiveDataPosition(poData.position);
                    waterHeight = archiveData.y;
                    waterY = archiveData.y;
                    platformItem.AttachItem(this, (DepthType) platformItem.itemData.placeSortType,
                        AttachType.Place, false);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// placeType 0 means the item cannot go on platforms.
        /// </summary>
        public virtual bool CanPlacePlatform()
        {
            return itemData.placeType != 0;
        }

        public virtual bool CanAttatchItem()
        {
            return true;
        }

        public virtual bool CanEat()
        {
            return itemData.canEat;
        }

        /// <summary>
        /// Upright size in world units with zoom removed: height when the angle is 0, width when
        /// rotated. floatRange is 10% of it and the centre sits 0.4 of it below the surface (1.1
        /// for floatType 1). A height of 1 at surface 0 gives centre −0.4, bobbing between −0.5 and
        /// −0.3.
        /// </summary>
        private void CalculateFloatData(Vector2 position, float placeAngle, bool isMute)
        {
            if (placeAngle == 0)
            {
                float scaleY = coll.transform.lossyScale.y * (itemData.scale / GetLocalScale().y);
                float h = coll.size.y * scaleY;
                floatRange = h * 0.1f;

                if (itemData.floatType == 1)
                {
                    floatY = position.y - h * 1.1f;
                }
                else
                {
                    floatY = position.y - h * 0.4f;
                }
            }
            else
            {
                float scaleX = coll.transform.lossyScale.x * (itemData.scale / GetLocalScale().x);
                float w = coll.size.x * scaleX;
                floatRange = w * 0.1f;

                if (itemData.floatType == 1)
                {
                    floatY = position.y - w * 1.1f;
                }
                else
                {
                    floatY = position.y - w * 0.4f;
                }
            }


            // The fall uses no rebound; its landing sets moveYInitV, which speeds up the first
            // part of the bob.
            FreeFall(transform.position, new Vector2(position.x, floatY), false);
            floatValue = 3.1415926f;
            isMuteInWater = isMute;
        }

        /// <summary>
        /// Subclass hook in CheckColls: returning true claims the drop and stops the later checks.
        /// </summary>
        protected virtual bool ScriptCheckColls()
        {
            return false;
        }

        public void SetPlatformEnabled(bool val)
        {
            if (platforms != null)
            {
                for (int i = 0; i < platforms.Count; i++)
                {
                    platforms[i].gameObject.SetActive(val);
                }
            }
        }

        /// <summary>
        /// Recursive: the item, its platform colliders, then every child's colliders the same way.
        /// </summary>
        public void SetAllCollidersEnabled(bool val)
        {
            SetColliderEnabled(val);
            SetPlatformColliderEnable(val);
            SetChildsColliderEnabled(val);
        }

        public void SetColliderEnabled(bool val)
        {
            if (coll != null)
            {
                coll.enabled = val;
            }
        }

        public void SetPlatformColliderEnable(bool val)
        {
            if (platforms != null)
            {
                for (int i = 0; i < platforms.Count; i++)
                {
                    platforms[i].GetComponent<Collider2D>().enabled = val;
                }
            }
        }

        public void SetChildsColliderEnabled(bool val)
        {
            for (int i = 0; i < childItems.Count; i++)
            {
                BaseItem child = childItems[i];
                if (child != null)
                {
                    child.SetAllCollidersEnabled(val);
                }
            }
        }

        /// <summary>
        /// Depth-first search through the whole subtree, not just direct children.
        /// </summary>
        public bool ContainsChild(BaseItem item)
        {
            for (int i = 0; i < childItems.Count; i++)
            {
                if (childItems[i] == item)
                {
                    return true;
                }

                if (childItems[i].ContainsChild(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Bubble pass from the end. Entries flagged collForceFront rise to the front and no entry
        /// moves ahead of one, and the rest end up in ascending collider z: z values 0.3, 0.1, 0.2
        /// become 0.1, 0.2, 0.3. Entries with a null item are never swapped.
        /// </summary>
        protected virtual void SortCollList(List<ColliderData> list)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                for (int j = list.Count - 1; j > i; j--)
                {
                    if (list[j] == null || list[j].item == null || list[j - 1] == null ||
                        list[j - 1].item == null)
                    {
                        continue;
                    }

                    if (CollNeedFront(list[j - 1].item))
                    {
                        continue;
                    }

                    if (CollNeedFront(list[j].item) || list[j - 1].coll.transform.position.z >
                        list[j].coll.transform.position.z)
                    {
                        ColliderData temp = list[j];
                        list[j] = list[j - 1];
                        list[j - 1] = temp;
                    }
                }
            }
        }

        protected bool CollNeedFront(BaseItem item)
        {
            if (item != null && item.itemData.collForceFront)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// With onlyCheckPlace it only reports whether the platform accepts the item. Otherwise it
        /// searches that platform's surfaces for a landing point, then falls there and attaches.
        /// </summary>
        private bool PlaceOnPlatform(BaseItem platform, Transform platformTrans, bool onlyCheckPlace,
            bool onlyCheckDown)
        {
            if (platform != null && platform.CanPlaceItem(this))
            {
                if (onlyCheckPlace)
                {
                    return true;
                }

                PlacePointData poData = CheckPlatform(transform.position, LayerConst.PLATFORM, platformTrans,
                    onlyCheckDown, true, CalculatePlaceAngle(platform));
                if (poData.result)
                {
                    FreeFall(transform.position, poData.position, true);
                    platform.AttachItem(this, (DepthType) platform.itemData.placeSortType, AttachType.Place, false);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A type 0 entry accepts any item whose placeType is non-zero, a non-zero entry accepts
        /// the same placeType, and the CHARACTER place type also accepts any character.
        /// canPlaceTypes {0} takes placeType 2 but not 0, and a null list accepts nothing.
        /// </summary>
        public virtual bool CanPlaceItem(BaseItem item)
        {
            if (itemData.canPlaceTypes != null)
            {
                for (int i = 0; i < itemData.canPlaceTypes.Length; i++)
                {
                    int type = itemData.canPlaceTypes[i];
                    if ((type == 0 && item.itemData.placeType != type) ||
                        (type != 0 && type == item.itemData.placeType) ||
                        (type == PlaceTypeConst.CHARACTER && item.itemData.scriptType == ItemScriptTypeConst.CHARACTER))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same matching as CalculateAngle, but against the given item; the parameter hides the
        /// parentItem field.
        /// </summary>
        public float CalculatePlaceAngle(BaseItem parentItem)
        {
            if (itemData.parentAngleTyes != null)
            {
                for (int i = 0; i < itemData.parentAngleTyes.Length; i++)
                {
                    int type = itemData.parentAngleTyes[i];
                    for (int j = 0; j < parentItem.itemData.canPlaceTypes.Length; j++)
                    {
                        if (parentItem.itemData.canPlaceTypes[j] == type)
                        {
                            return itemData.parentAngles[i];
                        }
                    }
                }
            }

            return itemData.normalAngle;
        }

        public virtual void PlayDestroyShakeAnim()
        {
        }

        /// <summary>
        /// A zero-length ray is a point test at the item's position. Surface colliders sit three
        /// levels below their item (surface, Platform child, Model, item root). The item is
        /// attached with no fall: in water the float data is recomputed muted, otherwise
        /// CalculatePlacePoint runs and its returned point is not used, though it can set
        /// forceStand.
        /// </summary>
        public void PutBackPlatform()
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.zero, 0, 1 << LayerConst.PLATFORM);
            if (hit.collider != null)
            {
                BaseItem item = hit.collider.transform.parent.parent.parent.GetComponent<BaseItem>();
                if (item != null)
                {
                    if (PlaceOnPlatform(item, hit.transform, true, true))
                    {
                        if (item.itemData.scriptType == ItemScriptTypeConst.WATER)
                        {
                            waterHeight = archiveData.y;
                            waterY = archiveData.y;
                            CalculateFloatData(transform.position, CalculatePlaceAngle(item), true);
                            item.AttachItem(this, (DepthType) item.itemData.placeSortType, AttachType.Place, false);
                        }
                        else
                        {
                            item.AttachItem(this, (DepthType) item.itemData.placeSortType, AttachType.Place, false);
                            if (hit.collider is BoxCollider2D)
                            {
                                CalculatePlacePoint(hit.point, (BoxCollider2D) hit.collider, true, true,
                                    CalculatePlaceAngle(item)); 
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Casts checkDirs rays of length 20 from startPoint and looks at each collider once. With
        /// a parent given, only colliders whose direct parent is that transform count, so the
        /// search stays on one Platform child. The first valid place point wins; with none the
        /// result is false at zero.
        /// </summary>
        protected PlacePointData CheckPlatform(Vector3 startPoint, int layer, Transform parent = null,
            bool onlyCheckDown = false, bool calPlacePoint = true, float placeAngle = 0)
        {
            List<Transform> checkItems = new List<Transform>();
            for (int i = 0; i < checkDirs.Length; i++)
            {
                if (onlyCheckDown && checkDirs[i].y > 0)
                {
                    continue;
                }

                RaycastHit2D[] hits = RaycastAll(checkDirs[i], startPoint, layer);
                for (int j = 0; j < hits.Length; j++)
                {
                    if (hits[j].collider != null)
                    {
                        if (checkItems.Contains(hits[j].collider.transform))
                        {
                            continue;
                        }

                        // Recorded before the parent filter, so a filtered collider hit again by a
                        // later ray is skipped at once.
                        checkItems.Add(hits[j].collider.transform);
                        if (parent != null && hits[j].collider.transform.parent != parent)
                        {
                            continue;
                        }

                        PlacePointData p = GetPlacePoint(hits[j], layer, calPlacePoint, placeAngle);
                        if (p.result)
                        {
                            return p;
                        }
                    }
                }
            }

            return new PlacePointData(false, Vector2.zero);
        }

        /// <summary>
        /// Ground colliders choose which edges to keep the item inside by name suffix: "_L" left,
        /// "_R" right, "_LR" both. Any other ground name, a non-box collider or a missing collider
        /// gives the raw hit point; other layers keep both edges.
        /// </summary>
        private PlacePointData GetPlacePoint(RaycastHit2D hit, int layer, bool calculatePoint, float placeAngle)
        {
            if (calculatePoint && coll != null)
            {
                Collider2D c2d = hit.collider;
                if (c2d is BoxCollider2D)
                {
                    if (layer == LayerConst.GROUND)
                    {
                        if (c2d.gameObject.name.EndsWith("_L"))
                        {
                            return CalculatePlacePoint(hit.point, (BoxCollider2D) c2d, true, false, placeAngle);
                        }
                        else if (c2d.gameObject.name.EndsWith("_R"))
                        {
                            return CalculatePlacePoint(hit.point, (BoxCollider2D) c2d, false, true, placeAngle);
                        }
                        else if (c2d.gameObject.name.EndsWith("_LR"))
                        {
                            return CalculatePlacePoint(hit.point, (BoxCollider2D) c2d, true, true, placeAngle);
                        }
                    }
                    else
                    {
                        return CalculatePlacePoint(hit.point, (BoxCollider2D) c2d, true, true, placeAngle);
                    }
                }
            }

            return new PlacePointData(true, hit.point);
        }

        /// <summary>
        /// Slides the point so the item's footprint stays on the surface, trying the left edge
        /// first and correcting at most one side. A footprint wider than the surface fails. On a
        /// surface from 0 to 4, a width of 1 centred at 3.8 spans 3.3 to 4.3 and shifts left by 0.3
        /// to 3.5, with zero offsets assumed.
        /// </summary>
        private PlacePointData CalculatePlacePoint(Vector2 point, BoxCollider2D pColl, bool checkLeft, bool checkRight, float placeAngle)
        {
            if (coll == null)
            {
                return new PlacePointData(true, point);
            }

            float scaleX = Mathf.Abs(coll.transform.lossyScale.x * (itemData.scale / GetLocalScale().x));
            float scaleY = Mathf.Abs(coll.transform.lossyScale.y * (itemData.scale / GetLocalScale().y));
            
            float curWidth = coll.size.x * scaleX;
            float pw = Mathf.Abs(pColl.size.x * pColl.transform.lossyScale.x);
            float pStartX = pColl.transform.position.x - pw / 2 + pColl.offset.x * pColl.transform.lossyScale.x;
            float pEndX = pStartX + pw;

            if (curWidth > pw)
            {
                return new PlacePointData(false, point);
            }

            float s, e;
            // A rotated item uses its collider height as its footprint, centred on the point.
            // Otherwise the normal footprint is used and forceStand is set, so CalculateAngle
            // returns 0 from then on.
            if (placeAngle != 0 && coll.size.y <= pw)
            {
                //立放物品显示的宽度。
                float lw = coll.size.y * scaleY;
                s = point.x - lw / 2;
                e = s + lw;
            }
            else
            {
                //正常情况物品显示的宽度。
                s = point.x - curWidth / 2 + coll.offset.x * scaleX + model.localPosition.x * scaleX;
                e = s + curWidth;
                forceStand = true;
            }

            if (checkLeft && s < pStartX)
            {
                return new PlacePointData(true, new Vector2(point.x + (pStartX - s), point.y));
            }

            if (checkRight && e > pEndX)
            {
                return new PlacePointData(true, new Vector2(point.x - (e - pEndX), point.y));
            }

            return new PlacePointData(true, point);
        }

        /// <summary>
        /// Shifts the model by half the collider width, minus its offset, to one side.
        /// </summary>
        private void CalculateModelOffset(bool isLeft)
        {
            if (isLeft)
            {
                targetModelOffsetX = coll.size.x / 2 - coll.offset.x;
                targetModelOffsetY = 0;
            }
            else
            {
                targetModelOffsetX = -coll.size.x / 2 - coll.offset.x;
                targetModelOffsetY = 0;
            }
        }

        /// <summary>
        /// The save position is set to the end point at once, before the animation finishes. An
        /// acceleration of 30 is split along the start-to-end vector: from (0,2) to (0,0) gives
        /// accSpeedX 0 and accSpeedY −30, a fall of sqrt(2·2/30) ≈ 0.37 s.
        /// </summary>
        protected void FreeFall(Vector2 startPoint, Vector2 endPoint, bool rebound = true)
        {
            moveAnimType = MoveAnimType.FreeFall;
            startMoveX = startPoint.x;
            startMoveY = startPoint.y;
            moveEndPoint = endPoint;
            moveTime = 0;
            isDown = true;
            reboundNum = 0;
            needRebound = rebound;
            SetArchiveDataPosition(endPoint);

            // Start equal to end plays a hop instead: launch speed 3 against a deceleration of 30
            // peaks 0.15 higher after 0.1 s, then falls back.
            if (startMoveX == moveEndPoint.x && startMoveY == moveEndPoint.y)
            {
                isDown = false;
                accSpeedX = 0;
                accSpeedY = accSpeed;
                moveYInitV = 3;
            }
            else
            {
                float w = 0;
                if (startMoveX > moveEndPoint.x)
                {
                    w = -(startMoveX - moveEndPoint.x);
                }
                else if (startMoveX < moveEndPoint.x)
                {
                    w = moveEndPoint.x - startMoveX;
                }
                else
                {
                    w = 0;
                }

                float h = 0;
                if (startMoveY > moveEndPoint.y)
                {
                    h = -(startMoveY - moveEndPoint.y);
                }
                else if (startMoveY < moveEndPoint.y)
                {
                    h = moveEndPoint.y - startMoveY;
                }
                else
                {
                    h = 0;
                }

                float l = Mathf.Sqrt(w * w + h * h);
                accSpeedX = accSpeed * w / l;
                accSpeedY = accSpeed * h / l;
            }
        }

        private RaycastHit2D[] RaycastAll(Vector2 dir, Vector3 pos, int layer)
        {
            return Physics2D.RaycastAll(pos, dir, 20, 1 << layer);
        }

        protected virtual void OnMove()
        {
        }

        /// <summary>
        /// Links creator and created item both ways; an index already in the list is ignored.
        /// </summary>
        public virtual void AddCreateItem(BaseItem item)
        {
            if (item != null && !archiveData.createIndexs.Contains(item.archiveData.index))
            {
                archiveData.createIndexs.Add(item.archiveData.index);
                item.archiveData.createParentIndex = archiveData.index;
            }
        }

        public virtual void RemoveCreateItem(BaseItem item)
        {
            if (item != null)
            {
                archiveData.createIndexs.Remove(item.archiveData.index);
                item.archiveData.createParentIndex = 0;
            }
        }

        /// <summary>
        /// Refuses items that already have a parent. Place and PlacePoint reparent to the platform
        /// or the place point; Sit and the lie types switch the character's animation and return
        /// false with nothing linked if it did not take. Other attach types are linked without
        /// reparenting.
        /// </summary>
        public virtual bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition = true)
        {
            if (item.parentItem != null)
            {
                return false;
            }

            if (attachType == AttachType.Place)
            {
                // SetParent keeps the world position, so the item stays where its fall begins and
                // lands under the platform.
                item.SetParent(GetPlatformPoint());
            }
            else if (attachType == AttachType.PlacePoint)
            {
                item.SetParent(GetPlacePoint());
                if (updatePosition)
                {
                    if (itemData.type == 3)
                    {
                        item.SetLocalPosition(0, COAT_HANGER_Y);
                    }
                    else
                    {
                        item.SetLocalPosition(0, 0);
                    }
                }
            }
            else if (attachType == AttachType.Sit)
            {
                if (item.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                {
                    ((CharacterItem) item).ChangeAnimation(CharacterAnimator.AnimName.Sit);
                }

                if (((CharacterItem) item).animator.animName == CharacterAnimator.AnimName.Sit)
                {
                    // sitType 1 puts the character on SitPoint, lowered by SIT_Y_GAP when
                    // positioning; other sit types parent it to model.
                    if (itemData.sitType == 1)
                    {
                        item.SetParent(GetSitPoint());
                        if (updatePosition)
                        {
                            item.SetLocalPosition(0, -CharacterItem.SIT_Y_GAP);
                        }
                    }
                    else
                    {
                        item.SetParent(model);
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (attachType == AttachType.LieLeft)
            {
                if (item.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                {
                    CharacterItem character = (CharacterItem) item;
                    character.ChangeAnimation(CharacterAnimator.AnimName.LieLeft);
                    if (character.animator.animName == CharacterAnimator.AnimName.LieLeft)
                    {
                        item.SetParent(GetLiePoint());
                        character.ChangeFaceAnimation(Face.State.Sleep);
                        if (updatePosition)
                        {
                            item.SetLocalPosition(0, 0);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (attachType == AttachType.LieRight)
            {
                if (item.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                {
                    CharacterItem character = (CharacterItem) item;
                    character.ChangeAnimation(CharacterAnimator.AnimName.LieRight);
                    if (character.animator.animName == CharacterAnimator.AnimName.LieRight)
                    {
                        item.SetParent(GetLiePoint());
                        character.ChangeFaceAnimation(Face.State.Sleep);
                        if (updatePosition)
                        {
                            item.SetLocalPosition(0, 0);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }else if (attachType == AttachType.LieCenter)
            {
                if (item.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                {
                    CharacterItem character = (CharacterItem) item;
                    character.ChangeAnimation(CharacterAnimator.AnimName.LieCenter);
                    if (character.animator.animName == CharacterAnimator.AnimName.LieCenter)
                    {
                        item.SetParent(GetLiePoint());
                        character.ChangeFaceAnimation(Face.State.Sleep);
                        if (updatePosition)
                        {
                            item.SetLocalPosition(0, 0);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // The link is set only after every refusal path above has had its chance, so a refused
            // item stays unlinked.
            item.parentItem = this;
            if (!childItems.Contains(item))
            {
                childItems.Add(item);
            }

            // A child placed on an item that is in water joins it at the same surface height.
            if (inWater)
            {
                item.InWater(true, waterHeight);
            }

            item.attachType = attachType;
            if (attachType == AttachType.LeftHandTake || attachType == AttachType.RightHandTake)
            {
                depthSystem.AddChildNode(item.depthSystem, depthType, true);
            }
            else
            {
                depthSystem.AddChildNode(item.depthSystem, depthType, false);
            }

            // The child and its subtree take this item's layer and map id.
            item.SetLayer(archiveData.layer, archiveData.mapId);
            item.OnAttachItemComplete(updatePosition);
            return true;
        }

        public virtual void OnAttachItemComplete(bool updatePosition)
        {
        }

        /// <summary>
        /// Walks backward because ReleaseAttachItem removes each child from the list.
        /// </summary>
        public void ReleaseAllAttachItems()
        {
            for (int i = childItems.Count - 1; i >= 0; i--)
            {
                ReleaseAttachItem(childItems[i]);
            }
        }

        /// <summary>
        /// The child is moved to scene layer 0 before the link is cleared, then its
        /// OnReleaseAttachItem hook runs.
        /// </summary>
        public virtual void ReleaseAttachItem(BaseItem item)
        {
            Scene.Instance.AttachItemToLayer(item, 0);

            item.parentItem = null;
            childItems.Remove(item);
            item.attachType = AttachType.None;
            item.OnReleaseAttachItem();
        }

        public virtual void OnReleaseAttachItem()
        {
        }

        /// <summary>
        /// Named anchor under model. When it is missing, a warning is logged and model is used, or
        /// the root when model is absent; the getters below follow the same pattern.
        /// </summary>
        public Transform GetDestroyPoint()
        {
            if (model != null)
            {
                Transform destroyPoint = model.Find("DestroyPoint");
                if (destroyPoint != null)
                {
                    return destroyPoint;
                }
                else
                {
                    Trace.LogWarning("物件" + itemData.id + " 未配置DestroyPoint");
                    return model;
                }
            }
            else
            {
                Trace.LogWarning("物件" + itemData.id + " 未配置DestroyPoint");
                return transform;
            }
        }

        public Transform GetSitPoint()
        {
            if (model != null)
            {
                Transform sitPoint = model.Find("SitPoint");
                if (sitPoint != null)
                {
                    return sitPoint;
                }
                else
                {
                    Trace.LogWarning("物件" + itemData.id + " 未配置SitPoint");
                    return model;
                }
            }
            else
            {
                Trace.LogWarning("物件" + itemData.id + " 未配置SitPoint");
                return transform;
            }
        }

        /// <summary>
        /// The first platform child, or model when there is none.
        /// </summary>
        public Transform GetPlatform()
        {
            if (platforms != null && platforms.Count > 0)
            {
                return platforms[0];
            }

            return model;
        }

        /// <summary>
        /// Created once and reused, so is3DAudio matters only on the first call.
        /// </summary>
        public virtual AudioPlayer GetAudioPlayer(bool is3DAudio = true)
        {
            if (audioPlayer == null)
            {
                audioPlayer = AudioManager.Instance.CreateAudioPlayer(transform, is3DAudio);
            }

            return audioPlayer;
        }

        public Transform GetLiePoint()
        {
            if (model != null)
            {
                Transform liePoint = model.Find("LiePoint");
                if (liePoint != null)
                {
                    return liePoint;
                }
                else
                {
                    Trace.LogWarning("物件" + itemData.id + " 未配置LiePoint");
                    return model;
                }
            }
            else
            {
                Trace.LogWarning("物件" + itemData.id + " 未配置LiePoint");
                return transform;
            }
        }
        
        public Transform GetStackPoint()
        {
            if (model != null)
            {
                Transform stackPoint = model.Find("StackPoint");
                if (stackPoint != null)
                {
                    return stackPoint;
                }
                else
                {
                    Trace.LogWarning("物件" + itemData.id + " 未配置StackPoint");
                    return model;
                }
            }
            else
            {
                Trace.LogWarning("物件" + itemData.id + " 未配置StackPoint");
                return transform;
            }
        }

        public float GetBodyHeight()
        {
            if (coll != null)
            {
            }

            return 0;
        }

        /// <summary>
        /// Where Place attachments go: first platform child, else model, else the root.
        /// </summary>
        public Transform GetPlatformPoint()
        {
            if (platforms != null && platforms.Count > 0)
            {
                return platforms[0];
            }

            if (model != null)
            {
                return model;
            }

            return transform;
        }

        /// <summary>
        /// "Platform/Point" resolves under the first child of model named "Platform".
        /// </summary>
        public Transform GetPlacePoint()
        {
            if (model != null)
            {
                Transform placePoint = model.Find("Platform/Point");
                if (placePoint != null)
                {
                    return placePoint;
                }
                else
                {
                    Trace.LogWarning("物件" + itemData.id + " 未配置PlacePoint");
                    return model;
                }
            }
            else
            {
                Trace.LogWarning("物件" + itemData.id + " 未配置PlacePoint");
                return transform;
            }
        }

        /// <summary>
        /// Cycles 1 to 100. Each new drag sits one DRAG_ITEM_GAP further forward than the last,
        /// until the counter wraps.
        /// </summary>
        public static int GenarateDragIndex()
        {
            globalDragIndex++;
            if (globalDragIndex > 100)
            {
                globalDragIndex = 1;
            }

            return globalDragIndex;
        }

        public void SetLocalPosition(float x, float y)
        {
            transform.localPosition = new Vector3(x, y, transform.localPosition.z);
        }

        public void SetRotation(Vector3 val)
        {
            transform.eulerAngles = val;
        }

        public void SetLocalRotation(Vector3 val)
        {
            transform.localEulerAngles = val;
        }

        public Quaternion GetRotation()
        {
            return transform.rotation;
        }

        public Quaternion GetLocalRotation()
        {
            return transform.localRotation;
        }

        /// <summary>
        /// Front mask and wave line are pushed past the front thickness by slightly different
        /// amounts (0.0002 and 0.00021), so the two never share a z.
        /// </summary>
        public virtual void UpdateFrontDepth()
        {
            if (frontMask != null)
            {
                frontMask.SetLocalZ(-depthSystem.frontThickness - 0.0002f);
            }

            if (waterLine != null)
            {
                waterLine.SetZ(transform.position.z - depthSystem.frontThickness - 0.00021f);
            }
        }

        /// <summary>
        /// Head and body items take their back mask from the parent's back depth instead of their
        /// own.
        /// </summary>
        public void UpdateBackDepth()
        {
            if (backMask != null)
            {
                if (parentItem != null && (attachType==AttachType.PutHead||attachType==AttachType.PutBody))
                {
                    backMask.SetZ(parentItem.transform.position.z + parentItem.depthSystem.backThickness + 0.0001f);
                }
                else
                {
                    backMask.SetZ(transform.position.z + depthSystem.backThickness + 0.00011f);
                }
            }
        }

        /// <summary>
        /// Walking moves at a fixed speed, so moveTime is not reset here.
        /// </summary>
        public void WalkToLocalPosition(Vector2 position)
        {
            moveEndPoint = position;
            moveAnimType = MoveAnimType.WalkToLocalPoint;
        }

        /// <summary>
        /// moveTime is reset because MoveToLocalPoint uses it as the lerp factor.
        /// </summary>
        public void MoveToLocalPosition(Vector2 position)
        {
            moveEndPoint = position;
            moveTime = 0;
            moveAnimType = MoveAnimType.MoveToLocalPoint;
        }

        public void SetLayer(int layer, int mapId)
        {
            archiveData.layer = layer;
            archiveData.mapId = mapId;
            for (int i = 0; i < childItems.Count; i++)
            {
                childItems[i].SetLayer(layer, mapId);
            }
        }

        /// <summary>
        /// Only items that accept placement scan for children named "Platform…". Each goes on the
        /// check-area layer, and with placeAttachType 0 its direct children become PLATFORM
        /// surfaces for CheckPlatform. An error is logged when none is found.
        /// </summary>
        private void InitPlatform()
        {
            if (itemData.canPlaceTypes != null)
            {
                int childCount = model.childCount;
                platforms = null;
                for (int i = 0; i < childCount; i++)
                {
                    Transform child = model.GetChild(i);
                    if (child.name.StartsWith("Platform"))
                    {
                        child.gameObject.layer = LayerConst.PLATFORM_CHECK_AREA;
                        if (platforms == null)
                        {
                            platforms = new List<Transform>();
                        }

                        platforms.Add(child);

                        if (itemData.placeAttachType == 0)
                        {
                            int surfaceCount = child.childCount;
                            for (int j = 0; j < surfaceCount; j++)
                            {
                                child.GetChild(j).gameObject.layer = LayerConst.PLATFORM;
                            }
                        }
                    }
                }

                if (platforms == null)
                {
                    Trace.LogError("物件" + itemData.id + "未配置平台检测区域");
                }
            }
        }

        public virtual void StartBurn()
        {
        }

        public virtual void Burn(float time)
        {
        }

        /// <summary>
        /// Frees the audio player when the GameObject goes away.
        /// </summary>
        private void OnDestroy()
        {
            RemoveAudioPlayer();
        }

        protected void RemoveAudioPlayer()
        {
            if (audioPlayer != null)
            {
                AudioManager.Instance.RemoveAudio(audioPlayer);
                audioPlayer = null;
            }
        }

        /// <summary>
        /// Order: unlink from the parent (which moves the item to layer 0), detach the depth node,
        /// then destroy the GameObject.
        /// </summary>
        public void DestroySelf()
        {
            if (parentItem != null)
            {
                parentItem.ReleaseAttachItem(this);
            }

            if (depthSystem != null)
            {
                depthSystem.RemoveFromParent();
            }

            Destroy(gameObject);
        }

        public virtual void PackData(JSONObject obj)
        {
            PackBasicData(obj);
        }

        /// <summary>
        /// Floats are written as invariant-culture strings, so the record does not depend on the
        /// device locale.
        /// </summary>
        protected void PackBasicData(JSONObject obj)
        {
            obj[AttributeName.INDEX] = archiveData.index;
            obj[AttributeName.MAP_ID] = archiveData.mapId;
            obj[AttributeName.ID] = archiveData.itemData.id;
            obj[AttributeName.X] = transform.position.x.ToString("F5", System.Globalization.CultureInfo.InvariantCulture);
            obj[AttributeName.Y] = transform.position.y.ToString("F5", System.Globalization.CultureInfo.InvariantCulture);

            // A Place-attached item also saves its local position, which ResetState restores.
            if (attachType == AttachType.Place)
            {
                obj[AttributeName.RESET_PLACE] = 1;
                obj[AttributeName.PLACE_X] = transform.localPosition.x.ToString("F5", System.Globalization.CultureInfo.InvariantCulture);
                obj[AttributeName.PLACE_Y] = transform.localPosition.y.ToString("F5", System.Globalization.CultureInfo.InvariantCulture);
            }

            obj[AttributeName.LAYER] = archiveData.layer;
            obj[AttributeName.DIR_X] = archiveData.dirX;


            if (floatValue != 0)
            {
                // Only the phase modulo 2 pi is stored, with 2 decimals, so the bob resumes at the
                // same point after loading without an ever-growing number.
                obj[AttributeName.FLOAT_VALUE] = (floatValue % (2 * 3.1415926f)).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            }

            // Zero float and water values are left out of the record.
            if (floatY != 0)
            {
                obj[AttributeName.FLOAT_Y] = floatY.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            }

            if (floatRange != 0)
            {
                obj[AttributeName.FLOAT_RANGE] = floatRange.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            }

            if (waterHeight != 0)
            {
                obj[AttributeName.WATER_HEIGHT] = waterHeight.ToString("F4", System.Globalization.CultureInfo.InvariantCulture);
            }

            if (waterY != 0)
            {
                obj[AttributeName.WATER_Y] = waterY.ToString("F5", System.Globalization.CultureInfo.InvariantCulture);
            }

            if (archiveData.createParentIndex > 0)
            {
                obj[AttributeName.CREATE_PARENT_INDEX] = archiveData.createParentIndex;
            }

            if (archiveData.createIndexs.Count > 0)
            {
                obj[AttributeName.CREATE_INDEXS] = PackIntList(archiveData.createIndexs);
            }

            if (forceStand)
            {
                obj[AttributeName.FORCE_STAND] = forceStand;
            }

            // Each of the four depth lists is saved only when it holds nodes.
            if (depthSystem != null)
            {
                if (depthSystem.frontNodes.Count > 0)
                {
                    obj[AttributeName.FRONT_NODES] = PackNodeData(depthSystem.frontNodes);
                }

                if (depthSystem.aheadNodes.Count > 0)
                {
                    obj[AttributeName.AHEAD_NODES] = PackNodeData(depthSystem.aheadNodes);
                }
                
                if (depthSystem.behindNodes.Count > 0)
                {
                    obj[AttributeName.BEHIND_NODES] = PackNodeData(depthSystem.behindNodes);
                }
                
                if (depthSystem.backNodes.Count > 0)
                {
                    obj[AttributeName.BACK_NODES] = PackNodeData(depthSystem.backNodes);
                }
            }

            // An item inside an elevator also saves its local offset within it.
            if (parentItem != null && parentItem.itemData.scriptType == ItemScriptTypeConst.ELEVATOR)
            {
                obj[AttributeName.IN_ELEVATOR] = 1;
                obj[AttributeName.ELEVATOR_X] = transform.localPosition.x;
                obj[AttributeName.ELEVATOR_Y] = transform.localPosition.y;
            }
        }

        /// <summary>
        /// Comma-joined, so [3, 7] becomes "3,7"; an empty list gives an empty string.
        /// </summary>
        protected virtual string PackIntList(List<int> list)
        {
            if (list.Count > 0)
            {
                string str = string.Empty;
                for (int i = 0; i < list.Count; i++)
                {
                    str += list[i] + ",";
                }

                return str.Substring(0, str.Length - 1);
            }

            return string.Empty;
        }

        /// <summary>
        /// Writes index,attachType pairs joined by '|', such as "12,1|15,4". Callers pass only
        /// non-empty lists, since the last '|' is trimmed with Substring.
        /// </summary>
        private string PackNodeData(List<DepthSystem> list)
        {
            string str = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                str += list[i].item.archiveData.index + "," + (int) list[i].item.attachType + "|";
            }

            str = str.Substring(0, str.Length - 1);
            return str;
        }

        /// <summary>
        /// Reads the common fields, then extras by script type. Fields go through SimpleJSON's
        /// implicit conversions, and every colour gets alpha 255.
        /// </summary>
        public static ItemArchiveData UnpackData(JSONObject obj, ItemData itemData)
        {
            ItemArchiveData itemArchiveData = new ItemArchiveData();
            itemArchiveData.itemData = itemData;
            itemArchiveData.index = obj[AttributeName.INDEX];
            itemArchiveData.mapId = obj[AttributeName.MAP_ID];
            itemArchiveData.x = obj[AttributeName.X];
            itemArchiveData.y = obj[AttributeName.Y];
            // The value is cast through byte, so only 0 to 255 round-trips.
            itemArchiveData.layer = (byte) (int) obj[AttributeName.LAYER];
            itemArchiveData.dirX = obj[AttributeName.DIR_X];
            itemArchiveData.createParentIndex = obj[AttributeName.CREATE_PARENT_INDEX];
            itemArchiveData.floatValue = obj[AttributeName.FLOAT_VALUE];
            itemArchiveData.floatY = obj[AttributeName.FLOAT_Y];
            itemArchiveData.floatRange = obj[AttributeName.FLOAT_RANGE];
            itemArchiveData.waterY = obj[AttributeName.WATER_Y];
            itemArchiveData.waterHeight = obj[AttributeName.WATER_HEIGHT];
            itemArchiveData.state = obj[AttributeName.STATE];
            string childIndexs = obj[AttributeName.CREATE_INDEXS];
            if (!string.IsNullOrEmpty(childIndexs))
            {
                string[] indexs = childIndexs.Split(',');
                for (int i = 0; i < indexs.Length; i++)
                {
                    itemArchiveData.createIndexs.Add(int.Parse(indexs[i]));
                }
            }

            itemArchiveData.forceStand = obj[AttributeName.FORCE_STAND];
            itemArchiveData.frontNodes = UnpackNodeData(obj[AttributeName.FRONT_NODES]);
            itemArchiveData.aheadNodes = UnpackNodeData(obj[AttributeName.AHEAD_NODES]);
            itemArchiveData.behindNodes = UnpackNodeData(obj[AttributeName.BEHIND_NODES]);
            itemArchiveData.backNodes = UnpackNodeData(obj[AttributeName.BACK_NODES]);
            itemArchiveData.inElevator = (byte) (int) obj[AttributeName.IN_ELEVATOR];
            itemArchiveData.elevatorX = obj[AttributeName.ELEVATOR_X];
            itemArchiveData.elevatorY = obj[AttributeName.ELEVATOR_Y];
            itemArchiveData.resetPlace = obj[AttributeName.RESET_PLACE] == 1;
            itemArchiveData.placeX = obj[AttributeName.PLACE_X];
            itemArchiveData.placeY = obj[AttributeName.PLACE_Y];
            if (itemData.scriptType == ItemScriptTypeConst.CHARACTER)
            {
                itemArchiveData.headId = obj[AttributeName.HEAD_ID];
                itemArchiveData.hairId = obj[AttributeName.HAIR_ID];
                itemArchiveData.bodyId = obj[AttributeName.BODY_ID];
                itemArchiveData.topsId = obj[AttributeName.TOPS_ID];
                itemArchiveData.topsIconId = obj[AttributeName.TOPS_ICON_ID];
                itemArchiveData.pantsId = obj[AttributeName.PANTS_ID];
                itemArchiveData.shoesId = obj[AttributeName.SHOES_ID];
                itemArchiveData.browId = obj[AttributeName.BROW_ID];
                itemArchiveData.eyeId = obj[AttributeName.EYE_ID];
                itemArchiveData.noseId = obj[AttributeName.NOSE_ID];
                itemArchiveData.mouthId = obj[AttributeName.MOUTH_ID];
                itemArchiveData.featureId = obj[AttributeName.FEATURE_ID];
                itemArchiveData.hairColor = new Color32((byte) (int) obj[AttributeName.HAIR_COLOR_R],
                    (byte) (int) obj[AttributeName.HAIR_COLOR_G], (byte) (int) obj[AttributeName.HAIR_COLOR_B], 255);
                itemArchiveData.bodyColor = new Color32((byte) (int) obj[AttributeName.BODY_COLOR_R],
                    (byte) (int) obj[AttributeName.BODY_COLOR_G], (byte) (int) obj[AttributeName.BODY_COLOR_B], 255);
                itemArchiveData.mapX = obj[AttributeName.MAP_X];
                itemArchiveData.mapY = obj[AttributeName.MAP_Y];
            }
            else if (itemData.scriptType == ItemScriptTypeConst.PAINT_BOARD)
            {
                // The paint board's pixels come from SaveManager, not from this record.
                itemArchiveData.pixels = Compressor.UncompressToBytes(SaveManager.Instance.paintBoard);
                itemArchiveData.paintColor = new Color32((byte) (int) obj[AttributeName.PAINT_COLOR_R],
                    (byte) (int) obj[AttributeName.PAINT_COLOR_G], (byte) (int) obj[AttributeName.PAINT_COLOR_B], 255);
            }
            else if (itemData.scriptType == ItemScriptTypeConst.BRUSH)
            {
                itemArchiveData.paintColor = new Color32((byte) (int) obj[AttributeName.PAINT_COLOR_R],
                    (byte) (int) obj[AttributeName.PAINT_COLOR_G], (byte) (int) obj[AttributeName.PAINT_COLOR_B], 255);
            }
            else if (itemData.scriptType == ItemScriptTypeConst.SLIDING_DOOR)
            {
                itemArchiveData.modelX = obj[AttributeName.MODEL_X];
            }
            else if (itemData.scriptType == ItemScriptTypeConst.CLOTHING_MACHINE)
            {
                itemArchiveData.intParam1 = obj[AttributeName.SELECT_CLOTHING_INDEX];
            }
            else if (itemData.scriptType == ItemScriptTypeConst.CLOTHING)
            {
                itemArchiveData.topsIconId = obj[AttributeName.TOPS_ICON_ID];
            }
            else if (itemData.scriptType == ItemScriptTypeConst.PUSH_PULL_CABINET)
            {
                itemArchiveData.intParam1 = obj[AttributeName.LEFT_STATE];
                itemArchiveData.intParam2 = obj[AttributeName.RIGHT_STATE];
            }
            else if (itemData.scriptType == ItemScriptTypeConst.FAN)
            {
                itemArchiveData.intParam1 = obj[AttributeName.ANGLE];
            }
            else if (itemData.scriptType == ItemScriptTypeConst.WATER_PIPE || itemData.scriptType == ItemScriptTypeConst.SCANNER ||
                     itemData.scriptType == ItemScriptTypeConst.SCANNER_DISPLAYER || itemData.scriptType == ItemScriptTypeConst.CURTAIN_B)
            {
                itemArchiveData.modelX = obj[AttributeName.MODEL_X];
                itemArchiveData.modelY = obj[AttributeName.MODEL_Y];
            }
            else if (itemData.scriptType == ItemScriptTypeConst.CAR)
            {
                itemArchiveData.intParam1 = obj[AttributeName.LEFT_TYRE_ID];
                itemArchiveData.intParam2 = obj[AttributeName.RIGHT_TYRE_ID];
                itemArchiveData.bodyColor = new Color32((byte) (int) obj[AttributeName.COLOR_1_R],
                    (byte) (int) obj[AttributeName.COLOR_1_G], (byte) (int) obj[AttributeName.COLOR_1_B], 255);
                itemArchiveData.paintColor = new Color32((byte) (int) obj[AttributeName.COLOR_2_R],
                    (byte) (int) obj[AttributeName.COLOR_2_G], (byte) (int) obj[AttributeName.COLOR_2_B], 255);
            }
            else if (itemData.scriptType == ItemScriptTypeConst.FOOD)
            {
                itemArchiveData.bodyColor = new Color32((byte) (int) obj[AttributeName.BODY_COLOR_R],
                    (byte) (int) obj[AttributeName.BODY_COLOR_G], (byte) (int) obj[AttributeName.BODY_COLOR_B], 255);
            }else if (itemData.scriptType == ItemScriptTypeConst.GASHAPON_MACHINE)
            {
                itemArchiveData.intList = UnpackIntList(obj[AttributeName.INT_LIST]);
            }else if (itemData.scriptType == ItemScriptTypeConst.FACE_LIFT_MACHINE)
            {
                itemArchiveData.browId = obj[AttributeName.BROW_ID];
                itemArchiveData.eyeId = obj[AttributeName.EYE_ID];
                itemArchiveData.noseId = obj[AttributeName.NOSE_ID];
                itemArchiveData.mouthId = obj[AttributeName.MOUTH_ID];
                itemArchiveData.featureId = obj[AttributeName.FEATURE_ID];
            }else if (itemData.scriptType == ItemScriptTypeConst.CUP)
            {
                itemArchiveData.modelY = obj[AttributeName.MODEL_Y];
                itemArchiveData.bodyColor = new Color32((byte) (int) obj[AttributeName.BODY_COLOR_R],
                    (byte) (int) obj[AttributeName.BODY_COLOR_G], (byte) (int) obj[AttributeName.BODY_COLOR_B], 255);
            }
            return itemArchiveData;
        }

        /// <summary>
        /// Returns null, not an empty list, for empty input.
        /// </summary>
        protected static List<int> UnpackIntList(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            string[] arr = data.Split(',');
            List<int> list = new List<int>();
            for (int i = 0; i < arr.Length; i++)
            {
                list.Add(int.Parse(arr[i]));
            }

            return list;
        }

        /// <summary>
        /// Reverses PackNodeData: "12,1|15,4" gives two entries. Returns null for empty input.
        /// </summary>
        protected static List<ChildNodeData> UnpackNodeData(string nodeData)
        {
            if (string.IsNullOrEmpty(nodeData))
            {
                return null;
            }

            string[] nds = nodeData.Split('|');
            List<ChildNodeData> list = new List<ChildNodeData>();
            for (int i = 0; i < nds.Length; i++)
            {
                string[] nd = nds[i].Split(',');
                ChildNodeData cnd = new ChildNodeData(int.Parse(nd[0]), int.Parse(nd[1]));
                list.Add(cnd);
            }

            return list;
        }

        /// <summary>
        /// Fresh record for a new item: index −1, facing front (dirX 1), white colour. Items with
        /// floatType 2 start floating, with the surface at the spawn y and the float centre
        /// floatWaterHeight below it.
        /// </summary>
        public static ItemArchiveData CreateBasicData(ItemData itemData, int layer, float x, float y, bool needNodes)
        {
            ItemArchiveData itemArchiveData = new ItemArchiveData();
            itemArchiveData.index = -1;
            itemArchiveData.x = x;
            itemArchiveData.y = y;
            itemArchiveData.layer = layer;
            itemArchiveData.dirX = 1;
            itemArchiveData.itemData = itemData;
            itemArchiveData.colorR = 255;
            itemArchiveData.colorG = 255;
            itemArchiveData.colorB = 255;
            itemArchiveData.forceStand = itemData.forceStand;
            itemArchiveData.state = itemData.state;
            if (itemData.floatType == 2)
            {
                itemArchiveData.waterHeight = y;
                itemArchiveData.floatY = y - itemData.floatWaterHeight;
                itemArchiveData.waterY = y;
            }

            if (itemData.scriptType == ItemScriptTypeConst.CHARACTER)
            {
                itemArchiveData.headId = itemData.headId;
                itemArchiveData.hairId = itemData.hairId;
                itemArchiveData.bodyId = itemData.bodyId;
                itemArchiveData.topsId = itemData.topsId;
                itemArchiveData.topsIconId = itemData.topsIconId;
                itemArchiveData.pantsId = itemData.pantsId;
                itemArchiveData.shoesId = itemData.shoesId;
                itemArchiveData.browId = itemData.browId;
                itemArchiveData.eyeId = itemData.eyeId;
                itemArchiveData.noseId = itemData.noseId;
                itemArchiveData.mouthId = itemData.mouthId;
                itemArchiveData.featureId = itemData.featureId;
                itemArchiveData.hairColor = itemData.hairColor;
                itemArchiveData.bodyColor = itemData.bodyColor;
                itemArchiveData.mapX = x;
                itemArchiveData.mapY = y;
            }
            else if (itemData.scriptType == ItemScriptTypeConst.PAINT_BOARD)
            {
                itemArchiveData.pixels = null;
                itemArchiveData.paintColor = itemData.color;
            }
            else if (itemData.scriptType == ItemScriptTypeConst.BRUSH)
            {
                itemArchiveData.paintColor = itemData.color;
            }
            else if (itemData.scriptType == ItemScriptTypeConst.CLOTHING)
            {
                itemArchiveData.topsIconId = itemData.topsIconId;
            }
            else if (itemData.scriptType == ItemScriptTypeConst.PUSH_PULL_CABINET)
            {
                itemArchiveData.intParam1 = 0;
                itemArchiveData.intParam2 = 1;
            }
            else if (itemData.scriptType == ItemScriptTypeConst.CAR)
            {
                itemArchiveData.bodyColor = itemData.bodyColor;
                itemArchiveData.paintColor = itemData.color;
                itemArchiveData.intParam1 = itemData.tyreId;
                itemArchiveData.intParam2 = itemData.tyreId;
            }
            else if (itemData.scriptType == ItemScriptTypeConst.FACE_LIFT_MACHINE)
            {
                // The face-lift machine starts with fixed feature ids and state 1.
                itemArchiveData.browId = 4;
                itemArchiveData.eyeId = 2;
                itemArchiveData.noseId = 3;
                itemArchiveData.mouthId = 8;
                itemArchiveData.featureId = 6;
                itemArchiveData.state = 1;
            }

            return itemArchiveData;
        }
    }
}
