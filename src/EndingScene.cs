/*
 * Shows the ending image for about six seconds and then moves to the title scene. Each update
 * stops all music and sets a deadline on its first call. Once game time passes that deadline, it
 * transitions once, guarded by sceneOver, which SceneFinished exposes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
    class EndingScene : BaseScene
    {
        bool sceneOver;
        public bool SceneFinished
        {
            get { return sceneOver; }
        }

        /// <summary>
        /// MinValue marks that no deadline has been set yet.
        /// </summary>
        TimeSpan timeOver = TimeSpan.MinValue;
        
        public EndingScene() : base() { }

        public override void InitalizeScene()
        {
            //don't recreate the level
        }

        public override void UpdateScene(GameTime gameTime)
        {
            MusicManager.StopAllMusic();
            if (timeOver == TimeSpan.MinValue)
            {
                // The first update fixes the deadline: an update at 120 s sets 126 s.
                timeOver = gameTime.TotalGameTime + TimeSpan.FromSeconds(6);
            }
            if (timeOver < gameTime.TotalGameTime && !sceneOver)
            {
                sceneOver = true;
                SceneManager.TransitionTo(new TitleScene());
            }

            base.UpdateScene(gameTime);
        }

        public override void DrawScene(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            spriteBatch.Draw(TextureManager.Textures["ending"], Vector2.Zero, Color.White);
            spriteBatch.End();
        }
    }
}
