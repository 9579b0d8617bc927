/*
 * Runs one playable cave level. The constructor lays out fixed platforms, ladders, spike and
 * mudslide traps, an exit door and a sign. Each update reads the gamepad and keyboard once and
 * passes those states through movement, lamp aiming, gravity, landing, clamping, alerts and trap
 * checks. Drawing layers the level, then a rotated lamp overlay, then the player and Buddi on top.
 * Jump presses are edge-triggered against the previous frame's states, which UpdateScene saves at
 * its end. A trap's fatal area restarts the level with a fresh instance, and jumping on the exit
 * moves on to the ending scene.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace LD20_Game
{
    class Level18Scene : BaseScene
    {
        private PlayerCharacter player;
        private List<Platform> platforms = new List<Platform>();
        private List<Ladder> ladders = new List<Ladder>();
        private List<BaseTrap> traps = new List<BaseTrap>();
        /// <summary>
        /// Overlapping its bounds while pressing jump ends the level.
        /// </summary>
        private ExitDoor exit;
        private Vector2 signLocation;
        /// <summary>
        /// Aim of the lamp with Y pointing up, the opposite sign of screen Y.
        /// </summary>
        private Vector2 lampDirection = Directions.Right;
        private Buddi buddi;
        /// <summary>
        /// When true, DrawScene covers the level with the lamp overlay.
        /// </summary>
        private bool lightsOff;
        /// <summary>
        /// States from the previous update, compared in PlayerPressingJump so a held button jumps
        /// only once; they start as default states with nothing pressed.
        /// </summary>
        private GamePadState lastPad;
        private KeyboardState lastKeyboard;

        /// <summary>
        /// A death creates a new Level18Scene, so this constructor is also the reset: it rebuilds
        /// every platform, ladder and trap, puts the player back at (45, 325) and calls
        /// MusicManager.Play again.
        /// </summary>
        public Level18Scene() : base()
        {
            MusicManager.Play("cave2");
            player = new PlayerCharacter(new Vector2(45, 325));
            buddi = new Buddi();
            // Four platforms stacked at x 0, each 156 px apart: 575, 419, 263 and 107.
            platforms.Add(new Platform(new Vector2(0, 575)));
            platforms.Add(new Platform(new Vector2(0, 419)));
            platforms.Add(new Platform(new Vector2(0, 263)));
            platforms.Add(new Platform(new Vector2(0, 107)));
            ladders.Add(new Ladder(201, 418));
            ladders.Add(new Ladder(550, 418));
            ladders.Add(new Ladder(650, 262));
            traps.Add(new SpikeTrap(310, 410));
            traps.Add(new SpikeTrap(370, 410));
            traps.Add(new SpikeTrap(430, 410));
            // The mudslide sits at the top platform's Y of 107, and its alerts lead to Activate in
            // CheckPlayerTouchedAlert.
            traps.Add(new MudslideTrap(360, 107));
            exit = new ExitDoor(100, 151);
            signLocation = new Vector2(105, 316);
            // Nothing else in this class changes lightsOff, so the lamp overlay is always drawn in
            // this level.
            lightsOff = true;
        }

        #region Drawing
        public override void DrawScene(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Immediate mode draws in call order, so later draws cover earlier ones and the order
            // below sets the layers.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            spriteBatch.Draw(TextureManager.Textures["minebg"], Vector2.Zero, Color.White);
            exit.DrawDoor(spriteBatch);
            DrawAllPlatforms(spriteBatch);
            DrawAllLadders(spriteBatch);
            DrawAllTraps(spriteBatch);
            spriteBatch.Draw(TextureManager.Textures["level18sign"], signLocation, Color.White);
            // The overlay comes after the level and before the exit sign, player and Buddi, so
            // those three stay uncovered.
            if (lightsOff)
            {
                DrawLampOverlay(spriteBatch);
            }
            exit.DrawSign(spriteBatch);
            player.Draw(spriteBatch, gameTime);
            buddi.Draw(spriteBatch);

            // The cursor is drawn only for keyboard control, where the mouse aims the lamp.
            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                DrawMouseCursor(spriteBatch);
            }

            // base.DrawScene is called before End, so it draws into the same batch.
            base.DrawScene(spriteBatch, gameTime);

            spriteBatch.End();
        }

        /// <summary>
        /// Sets lampDirection from the mouse or the right stick. With ControlMethod.Open neither
        /// branch runs and the previous direction is kept.
        /// </summary>
        private void UpdateLampDirection(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                var mouse = Mouse.GetState();
                // Y is negated because screen Y grows downward: with the head at (100, 300) and
                // the mouse at (100, 250), the result is (0, 50), pointing up.
                lampDirection = new Vector2((mouse.X) - player.HeadLocation.X, -((mouse.Y) - player.HeadLocation.Y));
            }

            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
                Vector2 aim;
                // A centred stick falls back to the facing side, which is Left when Mirrored.
                if (gs.ThumbSticks.Right == Vector2.Zero)
                {
                    if (player.Mirrored)
                    {
                        lampDirection = Directions.Left;
                    }
                    else
                    {
                        lampDirection = Directions.Right;
                    }

                    return;
                }
                aim = gs.ThumbSticks.Right;
                // The lamp can't point behind the player: a stick X opposite the facing side is
                // replaced by the facing direction. Mirrored with stick (0.6, 0.3) gives Left,
                // while a purely vertical stick has X sign 0 and is kept as is.
                if (player.Mirrored)
                {
                    if (Math.Sign(gs.ThumbSticks.Right.X) == 1)
                    {
                        aim = Directions.Left;
                    }
                }
                if (!player.Mirrored)
                {
                    if (Math.Sign(gs.ThumbSticks.Right.X) == -1)
                    {
                        aim = Directions.Right;
                    }
                }
                lampDirection = aim;
            }
        }

        private void DrawMouseCursor(SpriteBatch spriteBatch)
        {
            var mouse = Mouse.GetState();
            // Shifts the cursor texture 24 px up and left of the pointer.
            var pos = new Vector2(mouse.X - 24, mouse.Y - 24);
            spriteBatch.Draw(TextureManager.Textures["mousecursor"], pos, Color.White);
        }

        private void DrawAllTraps(SpriteBatch spriteBatch)
        {
            foreach (var item in traps)
            {
                item.Draw(spriteBatch);
            }
        }

        private void DrawLampOverlay(SpriteBatch spriteBatch)
        {
            // Atan2(X, Y) measures the angle from straight up toward +X. (0, 1) gives 0 and (1, 0)
            // gives π/2, a quarter turn clockwise on screen, so the overlay turns to follow the
            // aim.
            float radians = (float)Math.Atan2(lampDirection.X, lampDirection.Y);
            // A 2000 by 2000 destination placed at the head. The origin (1000, 1000), in texture
            // pixels, is the pivot that lands on the head position.
            Rectangle location = new Rectangle((int)player.HeadLocation.X, (int)player.HeadLocation.Y, 2000, 2000);
            spriteBatch.Draw(TextureManager.Textures["lampoverlay"], location, null, Color.White, radians, new Vector2(1000, 1000), SpriteEffects.None, 0f);
        }

        private void DrawAllPlatforms(SpriteBatch spriteBatch)
        {
            foreach (var item in platforms)
            {
                item.Draw(spriteBatch);
            }
        }

        private void DrawAllLadders(SpriteBatch spriteBatch)
        {
            foreach (var item in ladders)
            {
                item.Draw(spriteBatch);
            }
        }
        #endregion

        #region Logic

        #region Control
        /// <summary>
        /// Only the active control method's inputs count, so with Open this returns false. It
        /// accepts the stick or D-pad on a gamepad, and Right or D on the keyboard.
        /// </summary>
        private bool PlayerPressingRight(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
                if (gs.IsButtonDown(Buttons.LeftThumbstickRight))
                {
                    return true;
                }
                if (gs.IsButtonDown(Buttons.DPadRight))
                {
                    return true;
                }
            }
            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                if (ks.IsKeyDown(Keys.Right))
                {
                    return true;
                }
                if (ks.IsKeyDown(Keys.D))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors PlayerPressingRight: the stick or D-pad on a gamepad, Left or A on the keyboard,
        /// and false for Open.
        /// </summary>
        private bool PlayerPressingLeft(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
                if (gs.IsButtonDown(Buttons.LeftThumbstickLeft))
                {
                    return true;
                }
                if (gs.IsButtonDown(Buttons.DPadLeft))
                {
                    return true;
                }
            }
            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                if (ks.IsKeyDown(Keys.Left))
                {
                    return true;
                }
                if (ks.IsKeyDown(Keys.A))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks left, right, jump, climb and descend in that order; if left and right are both
        /// held, both moves are applied.
        /// </summary>
        private void CheckForPlayerMovement(GameTime gameTime, GamePadState gs, KeyboardState ks)
        {
            if (PlayerPressingLeft(gs, ks))
            {
                player.MoveLeft(gameTime);
            }
            if (PlayerPressingRight(gs, ks))
            {
                player.MoveRight(gameTime);
            }
            if (PlayerPressingJump(gs, ks))
            {
                // Jumping while overlapping the exit ends the level instead of jumping, and the
                // return skips the climb and descend checks for this frame.
                if (player.Bounds.Intersects(exit.Bounds))
                {
                    SoundManager.Play("leveldone");
                    SceneManager.TransitionTo(new EndingScene());
                    return;
                }
                else
                {
                    // A jump starts only when not Falling; StopFalling on a platform or ladder
                    // clears that flag.
                    if (player.Falling == false)
                    {
                        SoundManager.Play("jump");
                        // The boost adds sideways push from whichever direction is held.
                        var dir = GetBoostFromInput(gs, ks);
                        player.Jump(dir);
                    }
                }
            }
            if (PlayerPressingClimb(gs, ks))
            {
                if (PlayerTouchingALadder())
                {
                    player.Ascend();
                }
            }
            if (PlayerPressingDescend(gs, ks))
            {
                // Descending also works from a ladder's Overhead area, so a player standing above
                // a ladder can step onto it.
                if (PlayerTouchingALadder() || PlayerAboveALadder())
                {
                    player.Descend();
                }
            }
        }

        /// <summary>
        /// True when the player overlaps any ladder's Overhead rectangle, and false for an empty
        /// ladder list.
        /// </summary>
        private bool PlayerAboveALadder()
        {
            foreach (var item in ladders)
            {
                if (item.Overhead.Intersects(player.Bounds))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Down or S on the keyboard, D-pad or stick down on a gamepad, and false for Open.
        /// </summary>
        private bool PlayerPressingDescend(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
                if (gs.IsButtonDown(Buttons.DPadDown))
                {
                    return true;
                }
                if (gs.IsButtonDown(Buttons.LeftThumbstickDown))
                {
                    return true;
                }
            }
            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                if (ks.IsKeyDown(Keys.Down) || ks.IsKeyDown(Keys.S))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the player overlaps any ladder's Bounds, and false for an empty ladder list.
        /// </summary>
        private bool PlayerTouchingALadder()
        {
            foreach (var item in ladders)
            {
                if (item.Bounds.Intersects(player.Bounds)) 
                {
                    return true;
                }
            }
            return false;
        }

        private bool PlayerPressingClimb(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
                if (gs.IsButtonDown(Buttons.DPadUp))
                {
                    return true;
                }
                if (gs.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    return true;
                }
            }
            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                if (ks.IsKeyDown(Keys.Up) || ks.IsKeyDown(Keys.W))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a push of ±4 on X from the first held direction found, checking keys, then
        /// D-pad, then left stick, without looking at ControlMethod. Left wins over right within
        /// each source, and A held with DPadRight gives (-4, 0). With nothing held it returns zero.
        /// </summary>
        private Vector2 GetBoostFromInput(GamePadState gs, KeyboardState ks)
        {
            float pushAmount = 4;
            
            if (ks.IsKeyDown(Keys.A) || ks.IsKeyDown(Keys.Left))
            {
                return new Vector2(-pushAmount, 0);
            }
            if (ks.IsKeyDown(Keys.D) || ks.IsKeyDown(Keys.Right))
            {
                return new Vector2(pushAmount, 0);
            }
            if (gs.IsButtonDown(Buttons.DPadLeft))
            {
                return new Vector2(-pushAmount, 0);
            }
            if (gs.IsButtonDown(Buttons.DPadRight))
            {
                return new Vector2(pushAmount, 0);
            }
            if (gs.IsButtonDown(Buttons.LeftThumbstickLeft))
            {
                return new Vector2(-pushAmount, 0);
            }
            if (gs.IsButtonDown(Buttons.LeftThumbstickRight))
            {
                return new Vector2(pushAmount, 0);
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// Edge-triggered: true only on the frame the button or Space goes down, since lastPad and
        /// lastKeyboard hold the previous frame. Holding the button keeps it false.
        /// </summary>
        private bool PlayerPressingJump(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
                if (gs.IsButtonDown(Buttons.A) && lastPad.IsButtonUp(Buttons.A))
                {
                    return true;
                }
                if (gs.IsButtonDown(Buttons.RightShoulder) && lastPad.IsButtonUp(Buttons.RightShoulder))
                {
                    return true;
                }
            }
            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                if (ks.IsKeyDown(Keys.Space))
                {
                    if (lastKeyboard.IsKeyUp(Keys.Space))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
        
        public override void UpdateScene(GameTime gameTime)
        {
            // Each device is read once per frame, and every check gets the same states, so they
            // agree.
            var gs = GamePad.GetState(InputManager.PlayerIndex);
            var ks = Keyboard.GetState();
            
            CheckForPlayerMovement(gameTime, gs, ks);
            UpdateLampDirection(gs, ks);
            
            // Ladder contact cancels gravity before player.Update moves the player.
            if (PlayerTouchingALadder())
            {
                player.StopFalling();
            }
            else
            {
                player.SuccumbToGravity();
            }

            player.Update(gameTime);

            // Landing and clamping run after player.Update, so they correct the position it just
            // produced.
            CheckForPlatformLands(gameTime, gs, ks);
            ClampPlayerOntoMap();
            
            buddi.HoverOver(player.Location);
            buddi.Update(gameTime);
            // Alerts are checked before the traps update and before the fatal check.
            CheckPlayerTouchedAlert(gameTime);
            UpdateAllTraps(gameTime);
            CheckPlayerHitATrap();

            // Saved last, after every check has used the current states, so the next frame's jump
            // test compares against this frame.
            lastPad = gs;
            lastKeyboard = ks;

            base.UpdateScene(gameTime);
        }

        private void UpdateAllTraps(GameTime gameTime)
        {
            foreach (var item in traps)
            {
                item.Update(gameTime);
            }
        }

        /// <summary>
        /// Any overlap with a trap's FatalArea plays the death sound and transitions to a new
        /// Level18Scene, restarting from its constructor.
        /// </summary>
        private void CheckPlayerHitATrap()
        {
            foreach (var item in traps)
            {
                if (player.Bounds.Intersects(item.FatalArea))
                {
                    SoundManager.Play("dead");
                    SceneManager.TransitionTo(new Level18Scene());
                }
            }
        }

        /// <summary>
        /// For each alert rectangle of each trap that the player overlaps, a warning fires only
        /// once game time has passed buddi.nextAlertAt. A mudslide alert also calls Activate on
        /// that trap, cast from BaseTrap because its Type is Mudslide.
        /// </summary>
        private void CheckPlayerTouchedAlert(GameTime gameTime)
        {
            foreach (var item in traps)
            {
                foreach (var alert in item.Alerts)
                {
                    if (player.Bounds.Intersects(alert) && gameTime.TotalGameTime > buddi.nextAlertAt)
                    {
                        SoundManager.PlayRandomWarning();
                        buddi.RaiseAlert(item.Type, gameTime);
                        if (item.Type == TrapType.Mudslide)
                        {
                            ((MudslideTrap)item).Activate(gameTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps X within 0 to 764, fixing each axis separately and truncating the other coordinate
        /// to int. For example, (770.5, 530) becomes (764, 530) and then (764, 524).
        /// </summary>
        private void ClampPlayerOntoMap()
        {
            if (player.Location.X < 0)
            {
                player.GoTo(0, (int)player.Location.Y);
            }
            if (player.Location.Y < 0)
            {
                player.GoTo((int)player.Location.X, 0);
            }
            if (player.Location.X >= 765)
            {
                player.GoTo(764, (int)player.Location.Y);
            }
            // Bottom edge: Y is kept within 0 to 524.
            if (player.Location.Y >= 525)
            {
                player.GoTo((int)player.Location.X, 524);
            }
        }

        /// <summary>
        /// Screen Y grows downward, so this checks that the feet, lifted 16 px, are still above the
        /// platform top. Feet at 580 over a top at 575 give 564 &lt; 575, a landing; feet at 600
        /// give 584 and no landing.
        /// </summary>
        private bool PlayerIsAbovePlatform(Platform plat)
        {
            return player.FootLocation.Y - 16 < plat.Bounds.Min.Y;
        }

        /// <summary>
        /// The first intersecting platform the player is above snaps the player to its Location.Y
        /// with StandAt, clears falling and returns. If no platform qualifies, Falling is set to
        /// true after the loop.
        /// </summary>
        private void CheckForPlatformLands(GameTime gameTime, GamePadState gs, KeyboardState ks)
        {
            foreach (var item in platforms)
            {
                if (item.Bounds.Intersects(player.Bounds))
                {
                    if (PlayerIsAbovePlatform(item))
                    {
                        bool isAboveALadder = PlayerAboveALadder();
                        bool descendButtonPressed = PlayerPressingDescend(gs, ks);

                        //When the player is above the ladder and pressing the Descend key, we don't want to mark them as standing on a platform.

                        if (isAboveALadder && descendButtonPressed)
                        {
                            // continue rather than return, so another intersecting platform can
                            // still catch the player.
                            continue;
                        }
                        player.StandAt(new Vector2(player.Location.X, item.Location.Y));
                        player.StopFalling();
                        return;
                    }
                }
            }

            //You're not touching a platform, unfortunately.
            player.Falling = true;
        }

        #endregion
    }
}
