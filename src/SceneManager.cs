/*
 * Holds the current scene and drives it each frame. A scene can be swapped instantly, or faded to
 * black first. TransitionTo stores the next scene and starts a fade-out; during it, Update stops
 * updating the current scene and raises the alpha of a black overlay until it reaches 1, then
 * switches. Draw always draws the current scene and adds the overlay while fading.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
    static class SceneManager
    {
        /// <summary>
        /// Alpha gained per second, so a fade lasts about half a second. At 60 frames per second
        /// each frame adds 2 × 0.0167 ≈ 0.033, which reaches 1 after about 30 frames.
        /// </summary>
        const float FadeSpeed = 2f;
        static BaseScene nextScene;
        static BaseScene currentScene;
        static TransitionState fadeState = TransitionState.None;
        static float transparency;

        public static BaseScene CurrentScene
        {
            get { return SceneManager.currentScene; }
        }

        /// <summary>
        /// Replaces the current scene with the newone instantly.
        /// </summary>
        public static void SwitchTo(BaseScene newScene)
        {
            // Resetting here also cancels a fade in progress, so calling SwitchTo during a fade
            // drops the pending next scene's turn.
            SceneManager.transparency = 0f;
            SceneManager.fadeState = TransitionState.None;
            SceneManager.currentScene = newScene;
        }

        public static void TransitionTo(BaseScene newScene)
        {
            // Calls made while a fade is running are ignored, so the first scene requested wins.
            if (fadeState == TransitionState.None)
            {
                transparency = 0f;
                nextScene = newScene;
                fadeState = TransitionState.FadingOut;
            }
        }

        static float GetAmountToFade(GameTime gameTime)
        {
            double totalSeconds = gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
            double amountToFade = FadeSpeed * totalSeconds;
            return (float)amountToFade;
        }

        public static void Update(GameTime gameTime)
        {
            if (fadeState == TransitionState.FadingOut)
            {
                transparency += GetAmountToFade(gameTime);
                if (transparency >= 1f)
                {
                    fadeState = TransitionState.None;
                    SwitchTo(nextScene);
                }
            }
            else
            {
                currentScene.UpdateScene(gameTime);
            }
        }

        public static void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {

            // The overlay is drawn in its own Begin/End after the scene, so it covers whatever the
            // scene drew.
            currentScene.DrawScene(spriteBatch, gameTime);
            if (fadeState == TransitionState.FadingOut)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                spriteBatch.Draw(TextureManager.Textures["onepixel"], spriteBatch.GraphicsDevice.Viewport.Bounds, new Color(0f, 0f, 0f, transparency));
                spriteBatch.End();
            }
        }
    }
}
