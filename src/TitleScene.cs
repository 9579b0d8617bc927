/*
 * Title screen whose press-any-key image pulses in alpha between 0.4 and 1 while it polls the
 * keyboard and all four gamepads. Any key, or A or Start on a pad, records the control method in
 * InputManager, and for a pad its index too. It then plays press-start, raises the pulse speed to
 * 6 per second and sets an exit time, which is the sound's length plus 500 ms. Once that time has
 * passed, the scene switches instantly to IntroLevel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace LD20_Game
{
    class TitleScene : BaseScene
    {
        Vector2 pressAnyKeyPos = new Vector2(190, 380);

        /// <summary>
        /// Alpha change per second. At 2, one swing from 1 down to 0.4 takes 0.3 s.
        /// </summary>
        float FadeAmountPerSecond = 2;
        const float MaxFadeAmount = 0.4f;
        float transparency = 1f;
        bool fading = true;

        /// <summary>
        /// MaxValue means no exit is scheduled, so the check below never passes until ExitScene
        /// sets a time.
        /// </summary>
        TimeSpan exitScreenAt = TimeSpan.MaxValue;

        public override void UpdateScene(GameTime gameTime)
        {
            if (exitScreenAt < gameTime.TotalGameTime)
                SceneManager.SwitchTo(new IntroLevel());

            // Held input calls ExitScene every frame and moves the exit time forward each time, so
            // the switch comes only after release, plus the sound's length and 500 ms.
            CheckGamepadsForStartButton(gameTime);
            CheckKeyboardForAnyKey(gameTime);

            float amountToFade = GetAmountToFade(gameTime);
            if (fading)
                transparency -= amountToFade;
            else
                transparency += amountToFade;

            // Clamp and reverse direction. For example, at 0.45 falling by 0.067 the alpha becomes
            // 0.383, is clamped to 0.4, and starts rising.
            if (transparency < MaxFadeAmount)
            {
                transparency = MaxFadeAmount;
                fading = false;
            }

            if (transparency > 1f)
            {
                transparency = 1f;
                fading = true;
            }
            base.UpdateScene(gameTime);
        }

        void CheckKeyboardForAnyKey(GameTime gameTime)
        {
            var keysPressed = Keyboard.GetState().GetPressedKeys();
            if (keysPressed.Length > 0)
            {
                InputManager.ControlMethod = ControlMethod.Keyboard;
                ExitScene(gameTime);
            }
        }

        void CheckGamepadsForStartButton(GameTime gameTime)
        {
            // All four pads, PlayerIndex One to Four, are polled.
            for (int i = 0; i < 4; i++)
            {
                var gamepadState = GamePad.GetState((PlayerIndex)i);
                if (gamepadState.Buttons.A == ButtonState.Pressed || gamepadState.Buttons.Start == ButtonState.Pressed)
                {
                    InputManager.ControlMethod = ControlMethod.Gamepad;
                    // If several pads press on the same frame, the highest index polled is the one
                    // kept.
                    InputManager.PlayerIndex = (PlayerIndex)i;
                    ExitScene(gameTime);
                }
            }
        }

        void ExitScene(GameTime gameTime)
        {
            FadeAmountPerSecond = 6;
            exitScreenAt = gameTime.TotalGameTime + SoundManager.Sounds["press-start"].Duration + TimeSpan.FromMilliseconds(500);
            SoundManager.Play("press-start");
        }

        float GetAmountToFade(GameTime gameTime)
        {
            double totalSeconds = gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
            double amountToFade = FadeAmountPerSecond * totalSeconds;
            return (float)amountToFade;
        }

        public override void DrawScene(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(TextureManager.Textures["titlescreen"], Vector2.Zero, Color.White);
            // With NonPremultiplied blending, the pulsing alpha fades this image over the title
            // screen.
            spriteBatch.Draw(TextureManager.Textures["pressanykey"], pressAnyKeyPos, new Color(255, 255, 255, transparency));
            spriteBatch.End();
            base.DrawScene(spriteBatch, gameTime);
        }

    }
}
