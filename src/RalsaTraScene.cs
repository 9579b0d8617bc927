/*
 * Shows the ralsatra splash and, more than three seconds after its first update, switches
 * instantly to TitleScene. Each draw outside a blackout window, from 0.25 s to 1.3 s after the
 * first update, lays a fresh random scatter of black bars over the image. It also asks for the
 * tick sound, which SoundManager's 40 ms gap throttles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace LD20_Game
{
    class RalsaTraScene : BaseScene
    {
        /// <summary>
        /// With an 800 by 600 viewport the grid is 800/22 = 36 columns, with integer division
        /// leaving 8 pixels uncovered at the right, by 600/3 = 200 rows.
        /// </summary>
        const int BarWidth = 22;
        const int BarHeight = 3;
        /// <summary>
        /// Rerolled to 0 to 9 on each draw. A cell gets a bar when a 0 to 999 roll is at most this,
        /// so the odds per cell run from 1 in 1000 up to 10 in 1000.
        /// </summary>
        int chancePerSquare;

        TimeSpan timeOver = TimeSpan.MinValue;
        TimeSpan sceneStartedAt = TimeSpan.MinValue;

        /// <summary>
        /// These hold offsets until the first update adds the start time, which turns them into
        /// absolute game times for InBlackout.
        /// </summary>
        TimeSpan startBlackout = TimeSpan.FromSeconds(0.25f);
        TimeSpan endBlackout = TimeSpan.FromSeconds(1.3f);

        Random rand = new Random();

        public RalsaTraScene()
        {
        }

        public override void InitalizeScene()
        {
        }

        public override void UpdateScene(GameTime gameTime)
        {
            // MinValue means the scene has not started, so this block runs only once.
            if (sceneStartedAt == TimeSpan.MinValue)
            {
                sceneStartedAt = gameTime.TotalGameTime;
                startBlackout += sceneStartedAt;
                endBlackout += sceneStartedAt;
            }
            if (timeOver == TimeSpan.MinValue)
            {
                timeOver = gameTime.TotalGameTime + TimeSpan.FromSeconds(3);
            }

            if (timeOver < gameTime.TotalGameTime)
            {
                SceneManager.SwitchTo(new TitleScene());
            }

            base.UpdateScene(gameTime);
        }

        public override void DrawScene(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            spriteBatch.Draw(TextureManager.Textures["ralsatra"], Vector2.Zero, Color.White);
            if (!InBlackout(gameTime))
            {
                SoundManager.Play("tick");
                DrawAllBars(spriteBatch);
            }
            spriteBatch.End();
        }

        bool InBlackout(GameTime gameTime)
        {
            // Both bounds are inclusive: a time exactly at the start or end of the window counts
            // as blackout.
            if (gameTime.TotalGameTime < startBlackout)
                return false;
            if (gameTime.TotalGameTime > endBlackout)
                return false;

            return true;
        }

        void DrawAllBars(SpriteBatch spriteBatch)
        {
            chancePerSquare = rand.Next(0, 10);

            int numX, numY, x, y;
            
            var viewPort = spriteBatch.GraphicsDevice.Viewport;
            numX = viewPort.Width / BarWidth;
            numY = spriteBatch.GraphicsDevice.Viewport.Height / BarHeight;

            for (x = 0; x < numX; x++)
            {
                for (y = 0; y < numY; y++)
                {
                    if (PlaceBarHere())
                    {
                        DrawOneBar(new Vector2(x * BarWidth, y * BarHeight), spriteBatch);
                    }
                }
            }
        }

        bool PlaceBarHere()
        {
            int random = rand.Next(0, 1000);
            // Example: with chancePerSquare 4, rolls 0 to 4 pass, which is 5 in 1000. Over 36 ×
            // 200 = 7200 cells that gives about 36 bars in that frame.
            if (random <= chancePerSquare)
            {
                return true;
            }
            return false;
        }

        void DrawOneBar(Vector2 position, SpriteBatch spriteBatch)
        {
            var destRect = new Rectangle((int)Math.Floor(position.X), (int)Math.Floor(position.Y), BarWidth, BarHeight);
            spriteBatch.Draw(TextureManager.Textures["onepixel"], destRect, Color.Black);
        }
    }
}
