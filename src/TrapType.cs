/*
 * Enum of trap kinds; a Mudslide alert makes CheckPlayerTouchedAlert activate that trap.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
    public enum TrapType
    {
        Spike,
        Mudslide,
    }
}
