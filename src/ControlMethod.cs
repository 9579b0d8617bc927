using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LD20_Game
{
    /// <summary>
    /// If the player intends to use a controller
    /// </summary>
    public enum ControlMethod
    {
        /// <summary>
        /// haven't decided yet
        /// </summary>
        Open,
        /// <summary>
        /// will use the mouse/keyboard
        /// </summary>
        Keyboard,
        /// <summary>
        /// using the gamepad
        /// </summary>
        Gamepad,
    }
}
