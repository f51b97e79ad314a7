/*
 * Keys for the fields of an item's JSON archive record, written as short numeric strings instead
 * of readable names. The values run from "0" to "63" with no gaps or repeats, so every key is
 * distinct, and a new field needs a value above 63. Changing an existing value would stop data
 * packed under the old key from being found under the new one.
 */
namespace Game.Const
{
    public class AttributeName
    {
        public const string INDEX = "0";

        public const string ID = "1";

        public const string X = "2";

        public const string Y = "3";

        public const string LAYER = "4";

        public const string DIR_X = "5";

        public const string CREATE_PARENT_INDEX = "6";

        public const string CREATE_INDEXS = "7";

        public const string FORCE_STAND = "8";

        public const string FRONT_NODES = "9";

        public const string AHEAD_NODES = "10";

        public const string BEHIND_NODES = "11";

        public const string BACK_NODES = "12";

        public const string HEAD_ID = "13";

        public const string HAIR_ID = "14";

        public const string BODY_ID = "15";

        public const string TOPS_ID = "16";

        public const string TOPS_ICON_ID = "17";

        public const string PANTS_ID = "18";

        public const string SHOES_ID = "19";

        public const string BROW_ID = "20";

        public const string EYE_ID = "21";

        public const string NOSE_ID = "22";

        public const string MOUTH_ID = "23";

        /// <summary>
        /// Each colour is stored as three keys, one per channel; the body, paint and two numbered
        /// colours below follow the same pattern.
        /// </summary>
        public const string HAIR_COLOR_R = "24";

        public const string HAIR_COLOR_G = "25";

        public const string HAIR_COLOR_B = "26";

        public const string BODY_COLOR_R = "27";

        public const string BODY_COLOR_G = "28";

        public const string BODY_COLOR_B = "29";

        public const string PAINT_COLOR_R = "30";

        public const string PAINT_COLOR_G = "31";

        public const string PAINT_COLOR_B = "32";

        public const string STATE = "33";

        /// <summary>
        /// WaterPipeItem.PackData writes this key and MODEL_Y as three-decimal strings. The two
        /// keys are 34 and 39, not adjacent, so neighbouring numbers say nothing about related
        /// fields.
        /// </summary>
        public const string MODEL_X = "34";

        public const string SELECT_CLOTHING_INDEX = "35";

        public const string LEFT_STATE = "36";

        public const string RIGHT_STATE = "37";

        public const string ANGLE = "38";

        public const string MODEL_Y = "39";

        public const string LEFT_TYRE_ID = "40";

        public const string RIGHT_TYRE_ID = "41";

        public const string COLOR_1_R = "42";

        public const string COLOR_1_G = "43";

        public const string COLOR_1_B = "44";

        public const string COLOR_2_R = "45";

        public const string COLOR_2_G = "46";

        public const string COLOR_2_B = "47";

        public const string INT_LIST = "48";

        public const string FLOAT_VALUE = "49";

        public const string FLOAT_Y = "50";

        public const string FLOAT_RANGE = "51";

        public const string WATER_HEIGHT = "52";

        public const string WATER_Y = "53";

        public const string MAP_ID = "54";

        public const string FEATURE_ID = "55";

        public const string IN_ELEVATOR = "56";

        public const string ELEVATOR_X = "57";

        public const string ELEVATOR_Y = "58";

        public const string MAP_X = "59";

        public const string MAP_Y = "60";

        public const string RESET_PLACE = "61";

        public const string PLACE_X = "62";

        public const string PLACE_Y = "63";
    }
}
