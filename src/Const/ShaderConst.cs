/*
 * Shader names looked up by string; each one has to equal the name a shader declares, including
 * its Sprites/ or Custom/ path.
 */
namespace Game.Const
{
    public class ShaderConst
    {
        public const string DIFFUSE = "Sprites/Diffuse";

        public const string FILL = "Sprites/DiffuseFill";

        public const string WATER = "Sprites/DiffuseWater";

        public const string WATER_FILL = "Sprites/DiffuseWaterFill";

        public const string UI_GREY = "Custom/UIGrey";
    }
}
