using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LD20_Game
{
    /// <summary>
    /// Records which input started the game and, for a gamepad, which player's pad.
    /// </summary>
    class InputManager
    {
        public static PlayerIndex PlayerIndex;
        public static ControlMethod ControlMethod;
    }
}
