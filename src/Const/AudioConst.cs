/*
 * Names of audio clips, handed to the audio manager's PlayAudio as plain strings. The item classes
 * shown pass their clip names as literals instead of these constants. So changing a value here
 * does not change what those items play, and changing their literals does not update these
 * constants.
 */
namespace Game.Const
{
    public class AudioConst
    {
        /// <summary>
        /// MAIN_VIEW and MAIN_SCENE are the only entries with a music_ prefix; every other value
        /// starts with sound_.
        /// </summary>
        public const string MAIN_VIEW = "music_main_view";

        public const string MAIN_SCENE = "music_main_scene";

        public const string RESET = "sound_btn_reset";

        public const string DRAG = "sound_drag";

        public const string PUT_DOWN = "sound_put_down";

        public const string GRILLING = "sound_grilling";

        public const string EXPLODE = "sound_explode";

        public const string BLINK = "sound_blink";

        public const string FRUIT_MACHINE = "sound_fruit_machine";

        public const string DRINKING = "sound_drinking";

        public const string EMBED = "sound_embed";

        public const string REFRIGERATOR_OPEN = "sound_refrigerator_open";

        public const string REFRIGERATOR_CLOSE = "sound_refrigerator_close";

        public const string CAR_1 = "sound_car_1";

        public const string CAR_2 = "sound_car_2";

        public const string KIDDIE_RIDE = "sound_kiddie_ride";

        public const string CAR_BRUSH_1 = "sound_car_brush_1";

        public const string CAR_BRUSH_2 = "sound_car_brush_2";

        public const string DRYER_OPEN = "sound_dryer_open";

        public const string DRYER_CLOSE = "sound_dryer_close";

        public const string CAR_DRYER = "sound_car_dryer";

        public const string CAR_CLEAN = "sound_car_clean";

        /// <summary>
        /// Same text as the literal WaterPipeItem plays on TouchDown; the two have to be edited
        /// together to stay the same clip.
        /// </summary>
        public const string CAR_WATER = "sound_car_water";

        public const string CAR_MOP = "sound_car_mop";

        /// <summary>
        /// The constant's name has a CAR_ prefix that its value lacks, so search by the value when
        /// tracing where this clip is played.
        /// </summary>
        public const string CAR_EXTINGUISHER = "sound_extinguisher";

        public const string FAN = "sound_fan";

        public const string CAR_SPRAY = "sound_car_spray";

        public const string CAR_LIFT = "sound_car_lift";

        public const string PUSH_PULL_DOOR = "sound_push_pull_door";

        public const string ATM = "sound_atm";

        public const string ATM_ERROR = "sound_atm_error";

        public const string ERROR = "sound_error";

        public const string BTN_START = "sound_btn_start";

        public const string CABINET_OPEN = "sound_cabinet_open";

        public const string HAIR_CHANGE = "sound_hair_change";

        public const string HAIR_PAINT = "sound_hair_paint";

        public const string SCISSORS = "sound_scissors";

        public const string COMB = "sound_comb";

        public const string RAZOR = "sound_razor";

        public const string HAIR_DRYER = "sound_hair_dryer";

        public const string TAKE_PHOTO = "sound_take_photo";

        public const string CLOTH_CURTAIN_OPEN = "sound_cloth_curtain_open";

        public const string CAT_DOOR_MOVE_OPEN = "sound_cat_door_move_open";

        public const string CAT_DOOR_MOVE_CLOSE = "sound_cat_door_move_close";

        public const string SAFE_BOX_OPEN = "sound_safe_box_open";

        public const string SAFE_BOX_CLOSE = "sound_safe_box_close";

        public const string SLIDING_DOOR = "sound_sliding_door";

        public const string WATER = "sound_water";

        public const string WATER_2 = "sound_water_2";

        public const string OVEN_OPEN = "sound_oven_open";

        public const string OVEN_CLOSE = "sound_oven_close";

        public const string PAPER = "sound_paper";

        /// <summary>
        /// The only value ending in an underscore, so unlike the others it is not a complete clip
        /// name as it stands.
        /// </summary>
        public const string CAT_ = "sound_cat_";

        public const string EAT = "sound_eat";

        public const string FALL_INTO_WATER = "sound_fall_into_water";

        /// <summary>window or curtain</summary>
        public const string CURTAIN = "sound_curtain";

        /// <summary>window or curtain</summary>
        public const string CURTAIN_OPEN = "sound_curtain_open";

        /// <summary>window or curtain</summary>
        public const string CURTAIN_CLOSE = "sound_curtain_close";

        public const string LAMP_OPEN_CLOSE = "sound_lamp_open_close";

        public const string SELECT_PAINT = "sound_select_paint";

        public const string CLOSESTOOL_OPEN_CLOSE = "sound_closestool_open_close";

        public const string GAS_STOVE = "sound_gas_stove";

        public const string BREAK_MAKER_1 = "sound_break_maker_1";

        public const string BREAK_MAKER_2 = "sound_break_maker_2";

        /// <summary>
        /// Same text as the literal WindBellItem plays in QuicklyTouch, so a rename here has to be
        /// repeated there.
        /// </summary>
        public const string WIND_BELL = "sound_wind_bell";

        public const string UMBERLLA = "sound_umberlla";

        public const string TV_CHANGE = "sound_tv_change";

        public const string ELEVATOR_CLOSE = "sound_elevator_close";

        public const string POPPER = "sound_popper";

        public const string SLOT_MACHINE_1 = "sound_slot_machine_1";

        public const string SLOT_MACHINE_2 = "sound_slot_machine_2";

        public const string SLOT_MACHINE_FAILURE = "sound_slot_machine_failure";

        public const string SLOT_MACHINE_SUCCESS = "sound_slot_machine_success";

        public const string FACE_LIFT_MACHINE_1 = "sound_face_lift_machine_1";

        public const string FACE_LIFT_MACHINE_2 = "sound_face_lift_machine_2";

        public const string FACE_LIFT_LIGHT = "sound_face_lift_light";

        public const string VIBRATOR = "sound_vibrator";
    }
}
