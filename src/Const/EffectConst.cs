/*
 * Names of visual effect assets, each with an efc_ prefix.
 */
namespace Game.Const
{
    public class EffectConst
    {
        public const string WATER_WAVE = "efc_water_wave";

        public const string WATER_FALL = "efc_water_fall";

        public const string BLINK_1 = "efc_blink_1";

        public const string EXPLODE_1 = "efc_explode_1";
    }
}
