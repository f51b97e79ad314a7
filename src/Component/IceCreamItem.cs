/*
 * Tracks whether the container holds ice cream. It fills when an ice-cream-machine item enters its
 * trigger while it is empty and has no children, and while full it refuses placed items. SetState
 * shows or hides the model's IceCream child, and the state is restored from the archive and saved
 * only when not Empty.
 */
using Game.Const;
using Game.Main.Model;

namespace Game.Component
{
    /// <summary>
    /// 冰淇淋桶
    /// </summary>
    public class IceCreamItem:BaseItem
    {
        public enum State
        {
            Empty,
            Full,
        }

        public State state;

        public IceCreamItem() { }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            SetState((State)data.state);
        }

        public override bool CanPlaceItem(BaseItem item)
        {
            // A full container accepts nothing more.
            if (state == State.Full)
            {
                return false;
            }
            return base.CanPlaceItem(item);
        }

        protected override void OnItemTriggerEnter(ColliderData collData)
        {            
            base.OnItemTriggerEnter(collData);
            if (state == State.Empty && collData.item.itemData.type == ItemTypeConst.ICE_CREAM_MACHINE && childItems.Count < 1)
            {
                SetState(State.Full);
            }
        }

        public void SetState(State val)
        {
            // Repeating the current state does nothing, so the IceCream child is toggled only on a
            // real change.
            if (state == val)
            {
                return;
            }
            state = val;
            if (state == State.Empty)
            {
                model.Find("IceCream").gameObject.SetActive(false);
            }
            else
            {
                model.Find("IceCream").gameObject.SetActive(true);
            }
        }

        public override void PackData(SimpleJSON.JSONObject obj)
        {
            base.PackData(obj);
            // Empty is left out of the save.
            if (state != State.Empty)
            {
                obj[AttributeName.STATE] = (int)state;
            }
        }
    }
}
