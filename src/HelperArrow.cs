/*
 * Bobs an arrow sprite up and down by 30 pixels from a fixed point, driven by total game time
 * rather than frame count. Update splits each 600 ms window into 30 steps of 20 ms and turns the
 * step into a vertical offset. A direction flag mirrors every other window, so the arrow goes down
 * in one window and back up in the next. Draw adds the offset only while Visible is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
    class HelperArrow
    {
        Vector2 location;

        /// <summary>
        /// While set, the step count is mirrored so the offset falls from 30 back toward 0, moving
        /// the arrow up on screen.
        /// </summary>
        bool rising;
        
        Vector2 offset;

        /// <summary>
        /// Step seen on the last Update; -1 makes the first call always proceed.
        /// </summary>
        int lastStep = -1;

        const float pathLength = 30;
        const float pathSpeed = 20;

        public bool Visible;

        public HelperArrow(int x, int y, bool visible)
        {
            location = new Vector2(x,y);
            offset = Vector2.Zero;
            Visible = visible;
        }

        public void Update(GameTime gameTime)
        {
            int yPos = GetYPosition(gameTime);

            // Two frames can fall in one 20 ms step; only the first may flip the direction.
            if (yPos == lastStep)
            {
                return;
            }
            lastStep = yPos;

            if (rising)
            {
                // Mirrors the step; for example step 2 while rising gives an offset of 28.
                yPos = (int)pathLength - yPos;
            }

            offset.Y = yPos;

            // Snapping to the ends and flipping there gives a full down-and-up cycle of 1200 ms.
            if (offset.Y >= pathLength - 1)
            {
                offset.Y = pathLength;
                rising = true;
            }

            if (offset.Y <= 1)
            {
                offset.Y = 0;
                rising = false;
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (Visible)
            {
                spriteBatch.Draw(TextureManager.Textures["goalone"], location + offset, Color.White);
            }
        }

        /// <summary>
        /// Returns the 20 ms step within the current 600 ms window, from 0 to 29; for example 1250
        /// ms gives 50 % 600 / 20 = 2.
        /// </summary>
        private int GetYPosition(GameTime gameTime)
        {
            double gameTimeMarker = gameTime.TotalGameTime.TotalMilliseconds % 600;
            return (int)(gameTimeMarker / pathSpeed);
        }
    }
}
