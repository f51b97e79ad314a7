/*
 * Integer codes naming an item's behaviour type, one per kind of interactive object. Values run
 * from 0 to 94, with 39 the only unused number, so each code is distinct. These codes are a
 * separate space from ItemTypeConst: CHARACTER is 1 in both, but GRILL is 28 here and 17 there.
 */
namespace Game.Const
{
    public class ItemScriptTypeConst
    {
        /// <summary>
        /// The zero code, so an int field left at its default reads as this type.
        /// </summary>
        public const int DEAULT = 0;

        public const int CHARACTER = 1;

        public const int PAINT_BOARD = 2;

        public const int BRUSH = 3;

        public const int BOARD_ERASER = 4;

        public const int SUN = 5;

        public const int STAR = 6;

        public const int CONTAINER = 7;

        public const int SLIDING_DOOR = 8;

        public const int HAIR_DYE = 9;

        public const int HAIR_DRESSING_MACHINE = 10;

        public const int RAZOR = 11;

        public const int CAMERA = 12;

        public const int PHOTO = 13;

        public const int CLOTHING = 14;

        public const int SHOES = 15;

        public const int ICE_CREAM = 16;

        public const int CLOTHING_MACHINE = 17;

        public const int CAR_BRUSH = 18;

        public const int DRYER = 19;

        public const int PUSH_PULL_CABINET = 20;

        public const int FAN = 21;

        /// <summary>
        /// Shares its name with WaterPipeItem, but nothing in these constants ties a code to a
        /// class.
        /// </summary>
        public const int WATER_PIPE = 22;

        public const int KIDDIE_RIDE = 23;

        public const int CAR = 24;

        public const int TYRE = 25;

        public const int CAR_SPARY = 26;

        public const int LIFT = 27;

        public const int GRILL = 28;

        public const int POPCORN_CUP = 29;

        public const int FOOD = 30;

        public const int PACKER = 31;

        public const int PACKING_BOX = 32;

        public const int GASHAPON_MACHINE = 33;

        public const int GASHAPON = 34;

        public const int POPPER = 35;

        public const int CUP = 36;

        public const int WATER_DISPENSER = 37;

        public const int CREATE_ITEM_MACHINE = 38;

        /// <summary>
        /// After CREATE_ITEM_MACHINE at 38 the next code is 40; 39 is skipped.
        /// </summary>
        public const int WATER = 40;

        public const int REFRIGERATOR = 41;

        public const int SEA_ROCK = 42;

        public const int SEA_ROCK_BOX = 43;

        public const int STATUE = 44;

        public const int SURFBOARD = 45;

        public const int SCISSOR = 46;

        public const int CURTAIN = 47;

        public const int CURTAIN_ROPE = 48;

        /// <summary>
        /// The trash can is 49 here but TRASH_CAN is 2 in ItemTypeConst, so a value has to be
        /// compared against the right class.
        /// </summary>
        public const int TRASHCAN = 49;

        public const int WAXING_MACHINE = 50;

        public const int DRAG_MODEL = 51;

        /// <summary>ATM</summary>
        public const int ATM = 52;

        public const int JEWELRY_HOLDER = 53;

        public const int ID_PLATFORM = 54;

        public const int CLOSESTOOL = 55;

        public const int OVEN = 56;

        public const int UMBRELLA = 57;

        public const int FAUCET = 58;

        public const int BREAD_MAKER = 59;

        public const int CAT_MACHINE = 60;

        public const int TISSUE_BOX = 61;

        public const int SUITCASE = 62;

        public const int SLOT_MACHINE = 63;

        public const int SHOWER_NOZZLE = 64;

        public const int VENDING_MACHINE = 65;

        public const int VENDING_MACHINE_BOX = 66;

        public const int FACE_LIFT_MACHINE = 67;

        public const int FACE_LIFT_MACHINE_BED = 68;

        public const int FACE_LIFT_LIGHT = 69;

        public const int VIBRATOR = 70;

        public const int SCANNER = 71;

        public const int SCANNER_DISPLAYER = 72;

        public const int ELEVATOR = 73;

        public const int CURTAIN_B = 74;

        public const int CLOCK = 75;

        public const int LAMP = 76;

        public const int CLICK_CHANGER = 77;

        public const int EFFECT = 78;

        public const int CLICK_SHOW = 79;

        public const int TOOTH_BRUSH = 80;

        /// <summary>
        /// CAT_MACHINE_BOX is 81 while CAT_MACHINE is 60. Related items do not get neighbouring
        /// codes, so a numeric range cannot test for a family of items.
        /// </summary>
        public const int CAT_MACHINE_BOX = 81;

        public const int GAS_STOVE = 82;

        public const int WIND_BELL = 83;

        public const int TV = 84;

        public const int CLICK_ANIM_CHANGER = 85;

        public const int SPEAKER = 86;

        /// <summary>车站电视</summary>
        public const int TVB = 87;
        /// <summary>吹风机</summary>
        public const int HAIR_DRYER = 88;
        /// <summary>油壶</summary>
        public const int OIL_BOTTLE = 89;
        /// <summary>车库工具</summary>
        public const int CAR_TOOL = 90;
        /// <summary>燃烧物</summary>
        public const int BURN = 91;
        /// <summary>洗碗机</summary>
        public const int DISH_WASHER = 92;
        /// <summary>饮料</summary>
        public const int BEVERAGE = 93;
        /// <summary>唇釉</summary>
        public const int LIPSTICK = 94;
    }
}
