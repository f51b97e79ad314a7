/*
 * Resource folder prefixes, each ending in a slash so a name can be appended directly. They are
 * static fields, not const, so they can be reassigned at runtime.
 */
using UnityEngine;

namespace Game.Const
{
    public class PathConst
    {
        public static string UI = "assets/ui/";
        public static string EFFECT = "assets/effect/";
        public static string MODEL = "prefabs/model/";
        public static string AUDIO = "prefabs/audio/";
        public static string CONFIG = "prefabs/config/";
        public static string ORIGAMI = "prefabs/origami/";
        public static string PUZZLE = "prefabs/puzzle/";
    }
}
