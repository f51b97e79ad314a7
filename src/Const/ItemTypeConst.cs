/*
 * Codes for a coarser item category, numbered 0 to 17 with no gaps and independent of
 * ItemScriptTypeConst even where names match. The HOME_ entries name fixtures such as the oven,
 * curtain and safe box.
 */
namespace Game.Const
{
    public class ItemTypeConst
    {
        public const int DEFAULT = 0;

        public const int CHARACTER = 1;

        public const int TRASH_CAN = 2;

        public const int COAT_HANGER = 3;

        public const int TOPS = 4;

        public const int PANTS = 5;

        public const int ICE_CREAM_MACHINE = 6;

        public const int TOOL_PANEL = 7;

        public const int STACK_FOOD = 8;

        public const int POPCORN = 9;

        public const int HOME_REGRIGERATOR = 10;

        public const int HAIR_CABINET = 11;

        public const int HOME_CLOTH_CURTAIN = 12;

        public const int HOME_SAFE_BOX = 13;

        public const int HOME_OVEN = 14;

        public const int HOME_DISH_WASHER = 15;

        public const int HOME_CURTAIN = 16;

        public const int GRILL = 17;
    }
}
