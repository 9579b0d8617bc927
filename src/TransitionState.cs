/*
 * Enum naming the fade stages: none, fading out and fading in.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LD20_Game
{
    public enum TransitionState
    {
        None,
        FadingOut,
        FadingIn,
    }
}
