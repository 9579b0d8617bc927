/*
 * Places an exit door by its top-left corner and draws it at its texture's size. Bounds is the
 * door's area shrunk by 10 pixels on every side, so an overlap only counts once the player is well
 * inside the door. DrawSign centres the sign horizontally above the door. Both sizes are read from
 * TextureManager on each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
    class ExitDoor
    {
        Vector2 location;

        /// <summary>
        /// Inset, in pixels, applied to each edge of the door's bounds.
        /// </summary>
        const float Shrinkage = 10;

        public BoundingBox Bounds
        {
            get
            {
                return new BoundingBox(new Vector3(location + new Vector2(Shrinkage), 0),
                    new Vector3(location.X + TextureManager.Textures["exitdoor"].Width - Shrinkage, location.Y + TextureManager.Textures["exitdoor"].Height - Shrinkage, 0));
            }
        }

        public ExitDoor(int x, int y)
        {
            location = new Vector2(x, y);
        }

        public ExitDoor(Vector2 loc)
        {
            location = loc;
        }

        public void DrawDoor(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TextureManager.Textures["exitdoor"], location, Color.White);
        }

        public void DrawSign(SpriteBatch spriteBatch)
        {
            // Integer half of the width difference centres the sign over the door; for example a
            // 60-wide door and a 40-wide sign give an offset of 10.
            int offsetv = (TextureManager.Textures["exitdoor"].Width - TextureManager.Textures["exitsign"].Width) / 2;

            // The sign's top sits one sign-height above the door, so its bottom edge rests on the
            // door's top.
            Rectangle signRect = new Rectangle((int)(location.X + offsetv), (int)(location.Y - TextureManager.Textures["exitsign"].Height),
                TextureManager.Textures["exitsign"].Width, TextureManager.Textures["exitsign"].Height);

            spriteBatch.Draw(TextureManager.Textures["exitsign"], signRect, Color.White);
        }
    }
}
