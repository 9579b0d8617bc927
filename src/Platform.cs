/*
 * A fixed floor strip, 800 by 16, whose corner is the given point truncated to ints. Bounds is the
 * same rectangle as a flat box at Z 0, for overlap tests against the player. Draw stretches the
 * platform texture over the rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
    class Platform
    {
        private Rectangle location;

        public Rectangle Location
        {
            get
            {
                return location;
            }
        }

        public BoundingBox Bounds
        {
            get
            {
                return new BoundingBox(new Vector3(location.X, location.Y, 0), new Vector3(location.Right, location.Bottom, 0));
            }
        }

        public Platform(Vector2 loc)
        {
            location = new Rectangle((int)loc.X, (int)loc.Y, 800, 16);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TextureManager.Textures["platform"], location, Color.White);
        }
    }
}
