/*
 * Codes for kinds of placement spot, with NULL (0) meaning none. Values run from 0 to 15 except 7,
 * and CHARACTER stands apart at 1024.
 */
namespace Game.Const
{
    public class PlaceTypeConst
    {
        public const int NULL = 0;

        public const int NORMAL = 1;

        public const int GLASS = 2;

        public const int TOPS = 3;

        public const int ICE_CREAM = 4;

        public const int PANTS = 5;

        public const int CAR_TOOLS = 6;

        public const int MAIZE = 8;

        public const int POPER_CUP = 9;

        public const int SURFBOARD = 10;

        public const int GEM = 11;

        public const int CRAB = 12;

        public const int START_FISH = 13;

        public const int GLASSES = 14;

        public const int BREAK_MAKER_ITEM = 15;

        public const int CHARACTER = 1024;
    }
}
