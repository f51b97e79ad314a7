/*
 * Manages a storage box whose character items are stacked in a vertical column centered on the
 * box, and keeps the limits used to clamp the box's y. Init loads the prefab asynchronously;
 * OnResourceLoadComplete builds it, caches its child transforms and fires LOAD_COMPLETE, after
 * which the other methods can run. The item list and boxHeight change together: each add or remove
 * adjusts the total by the item's characterHeight plus CHARACTER_GAP. UpdateStorageBoxItemPosition
 * then turns that total into item positions and clamp ranges. While the box is closed, LateUpdate
 * periodically wiggles the open button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Game.Core;
using Game.Core.Loader;
using Game.Component;
using Game;
using Game.Main.Event;
using BasicScript.Component;
using Game.Utils;
using Game.Main.Controller;
using Game.XH;
using Game.Const;

namespace Game.Main.View
{
    public class StorageBox : EventObject
    {
        private const float CHARACTER_HEIGHT = 3;
        private const float CHARACTER_GAP = 0.4f;
        private const float EXTEND_HEIGHT = 3;

        public Transform storageBox;
        public Transform floor;
        public Transform box;
        public Transform itemTrans;
        public float difValX;

        /// <summary>
        /// Columns up to this height fit without any static travel range; see
        /// UpdateStorageBoxItemPosition.
        /// </summary>
        private float screenHeight = 10.24f;

        private List<CharacterItem> items = new List<CharacterItem>();

        private float screenHalfWidth;
        private float boxHeight;

        private float boxStaticMinY;
        private float boxStaticMaxY;
        private float boxMoveMinY;
        private float boxMoveMaxY;

        private float itemStartY;
        private float itemEndBoxY;

        private bool isOpen;
        private float waitTimer;

        private float animTimer;
        private Transform btnTrans;
        private GameObject lockMask;
        private GameObject btn;
        private Collider2D floorColl;
        private FrameAnimation btnAnim;

        public StorageBox()
        {

        }

		public override void Init ()
		{
			ResourceLoader loader = new ResourceLoader("prefabs/map/storagebox", "storagebox.prefab");
			loader.Bind(LoadEvent.LOAD_COMPLETE, OnResourceLoadComplete);
			loader.Load();
		}

        public void LateUpdate()
        {
            if (!this.isOpen)
            {
                // After 5 idle seconds animTimer rises 4 per second. From 0 to 16 (4 seconds)
                // nothing moves, and from 16 to 24 (2 seconds) the button rotates by GetCurveValue
                // times 5 degrees, then the cycle restarts. IsOpen resets both timers.
                if (this.waitTimer >= 5)
                {
                    this.animTimer += Time.deltaTime * 4f;
                    if (this.animTimer > 16)
                    {
                        this.btnTrans.localEulerAngles = new Vector3(0, 0, MathUtil.GetCurveValue(this.animTimer) * 5f);
                        if (this.animTimer > 24)
                        {
                            this.animTimer = 0;
                        }
                    }
                }
                else
                {
                    this.waitTimer += Time.deltaTime;
                }
            }
        }

        private void OnResourceLoadComplete(BaseEvent evt)
        {
            ResourceLoader loader = evt.sender as ResourceLoader;
            this.storageBox = GameObject.Instantiate(loader.resource as GameObject).transform;
            this.storageBox.name = "StorageBox";
            this.storageBox.position = new Vector3(0, 0, ZAxisConst.STORAGE_BOX_Z);

            this.floor = this.storageBox.Find("Floor");
            this.box = this.floor.Find("Anchor/Box");
            this.itemTrans = this.box.Find("Item");
            this.itemTrans.SetLocalZ(-0.1f);
            this.lockMask = this.floor.Find("Anchor/LockMask").gameObject;
            this.floorColl = this.floor.GetComponent<BoxCollider2D>();
            this.SetFloorColliderEnabled(false);

            this.btnTrans = this.storageBox.Find("Btn");
            this.btn = this.btnTrans.Find("Open").gameObject;
            this.btnAnim = this.btn.GetComponent<FrameAnimation>();

            // Listeners should wait for this event, since the other methods use the transforms
            // found above.
            this.Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
        }

		public void IsLock(bool val)
		{
			this.lockMask.SetActive(val);
			for (int i = 0; i < items.Count; ++i)
			{
				var item = items[i];
				if (item != null)
				{
					item.IsLock(val);
				}
			}
		}

        public void SetScreenWidth(float halfWidth)
        {
            this.screenHalfWidth = halfWidth;
        }

        public void SetPositionX(float x)
        {
            // Adds the half width stored by SetScreenWidth and subtracts difValX, so
            // SetScreenWidth has to be called first for the offset to apply.
            this.storageBox.position = new Vector3(x + this.screenHalfWidth - this.difValX, this.storageBox.position.y, this.storageBox.position.z);
        }

        public void InitStorageBoxItems()
        {
            // Rebuilds the list and boxHeight from scratch, counting only Item children with a
            // BaseItem whose script type is CHARACTER. The items are then sorted by their current
            // y, snapped into place without animation, and the floor is hidden.
            this.items.Clear();
            this.boxHeight = 0;
            int count = this.itemTrans.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform tempTrans = this.itemTrans.GetChild(i);
                BaseItem item = tempTrans.GetComponent<BaseItem>();
                if (item != null && item.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                {
                    this.items.Add(item as CharacterItem);
                    this.boxHeight += (item as CharacterItem).characterHeight + CHARACTER_GAP;
                }
            }
            this.SortItemsByY();
            this.UpdateStorageBoxItemPosition(true);
            this.SetFloorVisible(false);
        }

        /// <summary>
        /// Opening renames the button object to Close and plays its frame animation forward, while
        /// closing renames it to Open and plays it in reverse. In both cases the idle wiggle
        /// restarts from zero and the rotation is cleared.
        /// </summary>
        public void IsOpen(bool val)
        {
            if (val)
            {
                this.btn.name = "Close";
                this.btnAnim.Play();
            }
            else
            {
                this.btn.name = "Open";
                this.btnAnim.PlayReversed();
            }
            this.isOpen = val;
            this.waitTimer = 0;
            this.animTimer = 0;
            this.btnTrans.localEulerAngles = Vector3.zero;
        }

        public void UpdateStorageBoxItemPosition(bool needUpdatePosition, BaseItem newItem = null)
        {
            // The column runs upward from -boxHeight/2. For two items of height 3 and 2, boxHeight
            // is 3.4 + 2.4 = 5.8, so the first sits at -2.9 and the second at -2.9 + 3.4 = 0.5.
            this.itemEndBoxY = this.boxHeight / 2;
            this.itemStartY = -this.itemEndBoxY;

            // A column that fits in screenHeight gets a static range of 0 to 0 and a move range of
            // -3 to 3. A column with boxHeight 14.24 gets a static range of -2 to 2 and a move
            // range of -5 to 5.
            if (this.boxHeight <= this.screenHeight)
            {
                this.boxMoveMaxY = EXTEND_HEIGHT;
                this.boxStaticMaxY = 0;
            }
            else
            {
                this.boxStaticMaxY = (this.boxHeight - this.screenHeight) / 2;
                this.boxMoveMaxY = this.boxStaticMaxY + EXTEND_HEIGHT;
            }
            this.boxMoveMinY = -this.boxMoveMaxY;
            this.boxStaticMinY = -this.boxStaticMaxY;

            float currY = this.itemStartY;
            int length = this.items.Count;
            for (int i = 0; i < length; i++)
            {
                CharacterItem item = this.items[i];
                if (item != null)
                {
                    // true snaps each item with SetLocalPosition; false sends it there with
                    // MoveToLocalPosition.
                    if (needUpdatePosition)
                    {
                        item.SetLocalPosition(0, currY);
                    }
                    else
                    {
                        if (item == newItem)
                        {
                            item.MoveToLocalPosition(new Vector2(0, currY));
                        }
                        else
                        {
                            item.MoveToLocalPosition(new Vector2(0, currY));
                        }
                    }
                    // Null entries are skipped without advancing currY.
                    currY += CHARACTER_GAP + item.characterHeight;
                }
            }
        }

        public void SetFloorVisible(bool val)
        {
            this.floor.gameObject.SetActive(val);
        }

        public void SetFloorColliderEnabled(bool val)
        {
            this.floorColl.enabled = val;
        }

        public void AddItem(BaseItem item)
        {
            if (item.itemData.scriptType != ItemScriptTypeConst.CHARACTER)
            {
                return;
            }
            // An item already in the list only triggers a re-layout, so its height is not counted
            // twice.
            if (this.items.Contains(item as CharacterItem))
            {
                this.UpdateStorageBoxItemPosition(false);
            }
            else
            {
                this.boxHeight += (item as CharacterItem).characterHeight + CHARACTER_GAP;
                this.items.Add(item as CharacterItem);
                // Sorting by world y before layout keeps the stacking order matching where the
                // items currently are, so a new item takes the slot that matches its height on
                // screen.
                this.SortItemsByY();
                this.UpdateStorageBoxItemPosition(false, item);
            }
        }

        /// <summary>
        /// Bubble sort by world y in ascending order; each outer pass moves the lowest remaining
        /// item down to index i, and adjacent equal values are not swapped.
        /// </summary>
        private void SortItemsByY()
        {
            int length = this.items.Count;
            for (int i = 0; i < length - 1; i++)
            {
                for (int j = length - 1; j > i; j--)
                {
                    Vector3 itemPos = this.items[j - 1].transform.position;
                    if (itemPos.y > this.items[j].transform.position.y)
                    {
                        CharacterItem tempItem = this.items[j];
                        this.items[j] = this.items[j - 1];
                        this.items[j - 1] = tempItem;
                    }
                }
            }
        }

        public void RemoveItem(BaseItem item, bool needUpdateBox = true)
        {
            if (item.itemData.scriptType != ItemScriptTypeConst.CHARACTER)
            {
                return;
            }

            // boxHeight shrinks only if the item was actually in the list; needUpdateBox false
            // leaves positions and clamp ranges unchanged until a later layout call.
            bool isRemove = this.items.Remove(item as CharacterItem);
            if (isRemove)
            {
                this.boxHeight -= (item as CharacterItem).characterHeight + CHARACTER_GAP;
                if (needUpdateBox)
                {
                    this.UpdateStorageBoxItemPosition(false);
                }
            }
        }

        public void SetBoxY(float val)
        {
            this.box.localPosition = new Vector3(this.box.localPosition.x, val, 0);
        }

        public float GetBoxY()
        {
            return this.box.localPosition.y;
        }

        /// <summary>
        /// Clamps to the move range, which extends EXTEND_HEIGHT beyond the static range on each
        /// side.
        /// </summary>
        public float CalBoxMoveY(float val)
        {
            return Mathf.Clamp(val, this.boxMoveMinY, this.boxMoveMaxY);
        }

        /// <summary>
        /// Clamps to the static range, which is 0 to 0 when the column fits on screen.
        /// </summary>
        public float CalBoxStaticY(float val)
        {
            return Mathf.Clamp(val, this.boxStaticMinY, this.boxStaticMaxY);
        }

        public void Clear()
        {
            if (this.storageBox != null)
            {
                GameObject.Destroy(this.storageBox.gameObject);
                this.storageBox = null;
            }
        }
    }
}
