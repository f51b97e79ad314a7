/*
 * Holds the game version as a compile-time string.
 */
namespace Game.Const
{
    public class GameConfig
    {
        public const string GAME_VERSION = "1.2";
    }
}
