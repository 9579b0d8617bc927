/*
 * Shows the controller image full-screen and, more than four seconds after its first update, asks
 * SceneManager to fade out to RalsaTraScene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace LD20_Game
{
    class ControllerAlertScreen : BaseScene
    {
        bool sceneOver;
        public bool SceneFinished
        {
            get { return sceneOver; }
        }

        /// <summary>
        /// TimeSpan.MinValue means no deadline yet, so the four seconds are counted from the first
        /// UpdateScene call, not from construction.
        /// </summary>
        TimeSpan timeOver = TimeSpan.MinValue;

        public ControllerAlertScreen()
        {

        }

        public override void InitalizeScene()
        {
            
        }

        public override void UpdateScene(GameTime gameTime)
        {
            if (timeOver == TimeSpan.MinValue)
            {
                timeOver = gameTime.TotalGameTime + TimeSpan.FromSeconds(4);
            }

            // sceneOver makes the fade request happen once, even if later updates still run.
            if (timeOver < gameTime.TotalGameTime && !sceneOver)
            {
                sceneOver = true;
                SceneManager.TransitionTo(new RalsaTraScene());
            }

            base.UpdateScene(gameTime);
        }

        public override void DrawScene(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            spriteBatch.Draw(TextureManager.Textures["controller"], Vector2.Zero, Color.White);
            spriteBatch.End();
        }
    }
}
