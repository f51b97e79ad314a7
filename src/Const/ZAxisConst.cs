/*
 * Z depths for layers and for dragged or stored items, plus small steps for stacking. At the 0.001
 * item gap, 1000 items span only 1.0 in z.
 */
namespace Game.Const
{
    public class ZAxisConst
    {
        public const float ITEM_GAP = 0.001f;

        public const float ITEM_INSIDE_GAP = 0.00001f;
        
        public const float ITEM_INSIDE_EFC = 0.0003f;

        public const float DRAG_ITEM = -5f;

        public const float DRAG_ITEM_GAP = 0.00001f;

        public const float SCENE_LAYER_Z = 0f;

        public const float SCENE_LAYER_TEXTURE_Z = 5f;

        public const float DIST_LAYER_Z = 6f;

        public const float STORAGE_BOX_Z = -1f;
    }
}
