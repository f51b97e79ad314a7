/*
 * Adds nothing to BaseItem; Init only runs the base setup.
 */
using BasicScript.Component;
using Game.Main.Model;

namespace Game.Component
{
    public class ZNullItem : BaseItem
    {
        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }
    }
}
