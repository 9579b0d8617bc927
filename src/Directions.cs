/*
 * Unit direction vectors in screen space, where Y grows downward, so Up is (0, -1).
 */
using Microsoft.Xna.Framework;

namespace LD20_Game
{
    class Directions
    {
        public static Vector2 Up = new Vector2(0, -1);
        public static Vector2 Down = new Vector2(0, 1);
        public static Vector2 Left = new Vector2(-1, 0);
        public static Vector2 Right = new Vector2(1, 0);
    }
}
