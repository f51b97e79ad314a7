/*
 * Unity layer indices: 5 is the built-in UI layer, and 8 to 15 are user layers that have to match
 * the project's layer settings.
 */
namespace Game.Const
{
    public class LayerConst
    {
        public const int UI = 5;

        public const int GROUND = 8;

        public const int ITEM = 9;

        public const int PLATFORM = 10;

        public const int PLATFORM_CHECK_AREA = 11;

        public const int ITEM_COMPONENT = 12;

        public const int STORAGE_BOX = 13;

        public const int STORAGE_BOX_BTN = 14;

        public const int ITEM_CHECK_AREA = 15;
    }
}
