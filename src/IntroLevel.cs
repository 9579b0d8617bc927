/*
 * Runs the opening scene on a single floor with an invisible strip at x 600 to 605. Crossing the
 * strip stops the music, plays a collapse sound and freezes the player. About a second before that
 * sound ends, the cave music starts and the lights go off, and a lamp overlay aimed by mouse or
 * right stick darkens the background. Only then can the buddi be picked up by touching its box; it
 * is then drawn bobbing beside the player. Jumping at the exit door moves to Level19Scene once the
 * buddi is held; before that, the jump is refused and the helper arrow appears.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;


namespace LD20_Game
{
    class IntroLevel : BaseScene
    {
        List<Platform> platforms = new List<Platform>();
        /// <summary>
        /// Each trigger fires once and is then removed from this list.
        /// </summary>
        List<CollisionTrigger> triggers = new List<CollisionTrigger>();

        bool buddiTaken;
        /// <summary>
        /// Set only when the freeze after the collapse ends; it gates both buddi pickup and the
        /// lamp overlay.
        /// </summary>
        bool lightsOff;
        PlayerCharacter player;
        /// <summary>
        /// Vertical bob added to the carried buddi's drawing position, recomputed every frame from
        /// game time.
        /// </summary>
        Vector2 fakeBuddiOffset = Vector2.Zero;

        /// <summary>
        /// Milliseconds per one-pixel step of the bob; with a length of 20, one full up-and-down
        /// cycle takes 40 * 40 = 1600 ms.
        /// </summary>
        float fakeBuddipathSpeed = 40.0f;
        float fakeBuddipathLength = 20.0f;

        /// <summary>
        /// Uses Y-up coordinates: mouse deltas are negated and thumbstick Y already grows upward.
        /// </summary>
        Vector2 lampDirection = Directions.Right;
        
        ExitDoor exit;

        HelperArrow arrow;

        /// <summary>
        /// Builds the level: one 800-wide floor at y 560, the collapse trigger strip, the exit
        /// door, a hidden arrow and a 28 by 28 box where the buddi waits.
        /// </summary>
        public IntroLevel()
        {
            MusicManager.Play("intro");

            player = new PlayerCharacter(new Vector2(200, 450));

            platforms.Add(new Platform(new Vector2(0, 560)));

            BoundingBox trigBox = new BoundingBox(new Vector3(600, 0, 0), new Vector3(605, 600, 0));
            triggers.Add(new CollisionTrigger(trigBox, StartCollapse));

            exit = new ExitDoor(675, 450);

            arrow = new HelperArrow(59, 380, false);

            unusedBuddiLocation = new BoundingBox(new Vector3(109, 513, 0), new Vector3(137, 541, 0));

            lightsOff = false;
        }

        /// <summary>
        /// Set by StartCollapse; while true, movement and jump input are ignored, though gravity
        /// and the lamp still update.
        /// </summary>
        bool playerIsFrozen;

        public override void UpdateScene(GameTime gameTime)
        {
            UpdateFakeBuddiPosition(gameTime);

            // On the first frozen frame the release time is scheduled once, 1000 ms before the
            // collapse sound ends; for example a 5 s sound starting at 12 s releases at 16 s.
            if (playerIsFrozen && canMoveAgainAt == TimeSpan.MinValue)
            {
                canMoveAgainAt = gameTime.TotalGameTime + SoundManager.Sounds["collapse"].Duration - TimeSpan.FromMilliseconds(1000);
            }

            if (playerIsFrozen && gameTime.TotalGameTime > canMoveAgainAt)
            {
                MusicManager.Play("cave1");
                lightsOff = true;
                playerIsFrozen = false;
            }

            // Pickup cannot happen before the lights go off, even if the player walks through the
            // box earlier.
            if (!buddiTaken && lightsOff && PlayerGrabbedBuddi())
            {
                SoundManager.Play("welcometobuddi");
                buddiTaken = true;
                arrow.Visible = false;
            }

            // Input is read once per frame so every check below sees the same snapshot.
            var gs = GamePad.GetState(InputManager.PlayerIndex);
            var ks = Keyboard.GetState();

            if (!playerIsFrozen)
            {
                CheckForPlayerMovement(gameTime, gs, ks);
            }

            UpdateLampDirection(gs, ks);

            // Velocity is applied before collision, so CheckForCollisions can snap the player back
            // onto a platform in the same frame. Movement input also comes before player.Update,
            // which needs the walk flag set beforehand.
            player.SuccumbToGravity();
            player.Update(gameTime);
            CheckForCollisions(gameTime);
            CheckForTriggeredTriggers();

            arrow.Update(gameTime);

            // Clamping runs last so the position kept for drawing is always on the map.
            ClampPlayerOntoMap();

            // Stored after every input check so the next frame's PlayerPressingJump can compare
            // against this frame.
            lastPad = gs;
            lastKeyboard = ks;
            base.UpdateScene(gameTime);
        }

        /// <summary>
        /// Keeps the top-left location within 0 to 764 horizontally and 0 to 524 vertically. GoTo
        /// takes ints, so clamping one axis also drops the fraction of the other.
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

            // Anything at or below 525 is moved back to 524.
            if (player.Location.Y >= 525)
            {
                player.GoTo((int)player.Location.X, 524);
            }
        }

        /// <summary>
        /// Turns the 0 to 39 factor into a triangle wave: 0 to 19 are used as they are, and 20 and
        /// above fold back as 20 - (f - 20). For example f 25 gives 15 and f 39 gives 1.
        /// </summary>
        private void UpdateFakeBuddiPosition(GameTime gameTime)
        {
            int yPos = GetBuddiMovementFactor(gameTime);

            if (yPos > fakeBuddipathLength - 1)
            {
                fakeBuddiOffset.Y = fakeBuddipathLength - (yPos - fakeBuddipathLength);
                return;
            }

            fakeBuddiOffset.Y = yPos;
        }

        /// <summary>
        /// Time modulo 1600 ms divided by 40 gives a factor from 0 to 39; for example 1000 ms gives
        /// 25.
        /// </summary>
        private int GetBuddiMovementFactor(GameTime gameTime)
        {
            double gameTimeMarker = gameTime.TotalGameTime.TotalMilliseconds % (fakeBuddipathSpeed * (fakeBuddipathLength * 2));
            return (int)(gameTimeMarker / fakeBuddipathSpeed);
        }

        private bool PlayerGrabbedBuddi()
        {
            return unusedBuddiLocation.Intersects(player.Bounds);
        }

        /// <summary>
        /// Callback for the collapse trigger; UpdateScene then schedules the release and the lights
        /// going off.
        /// </summary>
        private void StartCollapse()
        {
            MusicManager.StopAllMusic();
            SoundManager.Play("collapse");
            playerIsFrozen = true;
        }

        /// <summary>
        /// Activating before removal runs the callback while the trigger is still listed, and
        /// removal keeps it from firing again on later frames.
        /// </summary>
        private void CheckForTriggeredTriggers()
        {
            for (int i = 0; i < triggers.Count; i++)
            {
                if (player.Bounds.Intersects(triggers[i].Bounds))
                {
                    triggers[i].Activate();
                    triggers.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// With the keyboard, the lamp aims from the player's head toward the mouse. With a
        /// gamepad, a resting stick aims the way the player faces. A stick pointing behind the
        /// player is replaced by the facing direction, so the beam never points backwards; for
        /// example facing left with stick X 0.5 gives Left.
        /// </summary>
        private void UpdateLampDirection(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                var ms = Mouse.GetState();

                lampDirection = new Vector2(ms.X - player.HeadLocation.X, -(ms.Y - player.HeadLocation.Y));
            }

            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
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

                Vector2 dir = gs.ThumbSticks.Right;

                if (player.Mirrored)
                {
                    if (Math.Sign(gs.ThumbSticks.Right.X) == 1)
                    {
                        dir = Directions.Left;
                    }
                }

                if (!player.Mirrored)
                {
                    if (Math.Sign(gs.ThumbSticks.Right.X) == -1)
                    {
                        dir = Directions.Right;
                    }
                }

                lampDirection = dir;
            }
        }

        /// <summary>
        /// Held-state check, true on every frame the input is down, and only for the active control
        /// method.
        /// </summary>
        private bool PlayerPressingRight(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
                if (gs.IsButtonDown(Buttons.DPadRight))
                {
                    return true;
                }

                if (gs.IsButtonDown(Buttons.RightTrigger))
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
        /// Mirror of PlayerPressingRight for the left inputs; it is also a held-state check.
        /// </summary>
        private bool PlayerPressingLeft(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
                if (gs.IsButtonDown(Buttons.DPadLeft))
                {
                    return true;
                }

                if (gs.IsButtonDown(Buttons.LeftTrigger))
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
        /// Left and right are checked separately, so holding both applies both moves in the same
        /// frame.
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

            if (PlayerPressingJump(gs,ks))
            {
                bool shouldNotJump = false;

                // A jump press while overlapping the door's shrunken bounds counts as using the
                // door instead of jumping.
                if (player.Bounds.Intersects(exit.Bounds))
                {
                    if (buddiTaken)
                    {
                        SoundManager.Play("leveldone");
                        SceneManager.TransitionTo(new Level19Scene());
                        // Returning here skips the jump so the player does not leave the ground
                        // during the transition.
                        return;
                    }

                    shouldNotJump = true;

                    SoundManager.Play("doorsaysno");

                    arrow.Visible = true;
                }

                // Falling is cleared only by landing, so this blocks a second jump in mid-air.
                if (!player.Falling && !shouldNotJump)
                {
                    SoundManager.Play("jump");
                    var boost = GetBoostFromInput(gs, ks);
                    player.Jump(boost);
                }
            }
        }

        /// <summary>
        /// Reads keyboard and pad whatever the control method and returns the first match in order.
        /// The 4 becomes horizontal velocity that PlayerCharacter adds to its location every frame
        /// until landing zeroes it.
        /// </summary>
        private Vector2 GetBoostFromInput(GamePadState gs, KeyboardState ks)
        {
            float jumpMomentumBoost = 4;

            if (ks.IsKeyDown(Keys.A) || ks.IsKeyDown(Keys.Left))
            {
                return new Vector2(-jumpMomentumBoost, 0);
            }

            if (ks.IsKeyDown(Keys.D) || ks.IsKeyDown(Keys.Right))
            {
                return new Vector2(jumpMomentumBoost, 0);
            }


            if (gs.IsButtonDown(Buttons.DPadLeft))
            {
                return new Vector2(-jumpMomentumBoost, 0);
            }

            if (gs.IsButtonDown(Buttons.DPadRight))
            {
                return new Vector2(jumpMomentumBoost, 0);
            }

            if (gs.IsButtonDown(Buttons.LeftTrigger))
            {
                return new Vector2(-jumpMomentumBoost, 0);
            }

            if (gs.IsButtonDown(Buttons.RightTrigger))
            {
                return new Vector2(jumpMomentumBoost, 0);
            }

            if (gs.IsButtonDown(Buttons.RightTrigger))
            {
                return new Vector2(jumpMomentumBoost, 0);
            }

            return Vector2.Zero;
        }

        /// <summary>
        /// Edge detection: true only on the frame the button goes from up to down, so a held button
        /// jumps once.
        /// </summary>
        private bool PlayerPressingJump(GamePadState gs, KeyboardState ks)
        {
            if (InputManager.ControlMethod == ControlMethod.Gamepad)
            {
                if (gs.IsButtonDown(Buttons.A) && lastPad.IsButtonUp(Buttons.A))
                {
                    return true;
                }

                if (gs.IsButtonDown(Buttons.LeftShoulder) && lastPad.IsButtonUp(Buttons.LeftShoulder))
                {
                    return true;
                }
            }

            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                if (ks.IsKeyDown(Keys.Space) && lastKeyboard.IsKeyUp(Keys.Space))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// On the first platform hit, the player is snapped to stand on its top and vertical motion
        /// stops. The return keeps Falling from being set. With no hit, Falling turns on so gravity
        /// builds from the next frame.
        /// </summary>
        private void CheckForCollisions(GameTime gameTime)
        {
            foreach (var platform in platforms)
            {
                if (platform.Bounds.Intersects(player.Bounds))
                {
                    player.StandAt(new Vector2(player.Location.X, platform.Location.Y));
                    player.StopFalling();
                    return;
                }
            }

            player.Falling = true;
        }

        /// <summary>
        /// Immediate mode draws in call order, so everything before the lamp overlay is darkened by
        /// it. The buddi, player, arrow and cursor are drawn after it and stay bright.
        /// </summary>
        public override void DrawScene(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            spriteBatch.Draw(TextureManager.Textures["lockerroombg"], Vector2.Zero, Color.White);

            exit.DrawDoor(spriteBatch);

            DrawAllPlatforms(spriteBatch);


            if (lightsOff)
            {
                DrawLampOverlay(spriteBatch);
            }

            exit.DrawSign(spriteBatch); //drawing the exit sign here so that it isn't darkened on screen

            if (buddiTaken)
            {
                // The carried buddi follows the player's top-left corner, shifted by
                // fakeBuddiLocation and the current bob.
                Vector2 buddiLocation = player.Location + fakeBuddiLocation + fakeBuddiOffset;
                spriteBatch.Draw(TextureManager.Textures["buddi"], buddiLocation, Color.White);
            }
            else
            {
                Vector2 buddiLocation = new Vector2(unusedBuddiLocation.Min.X, unusedBuddiLocation.Min.Y);
                spriteBatch.Draw(TextureManager.Textures["buddi"], buddiLocation, Color.White);
            }

            player.Draw(spriteBatch, gameTime);


            arrow.Draw(spriteBatch, gameTime);

            if (InputManager.ControlMethod == ControlMethod.Keyboard)
            {
                DrawMouseCursor(spriteBatch);
            }

            spriteBatch.End();
            base.DrawScene(spriteBatch, gameTime);
        }

        /// <summary>
        /// Draws the cursor texture 24 pixels up and left of the mouse point.
        /// </summary>
        private void DrawMouseCursor(SpriteBatch spriteBatch)
        {
            var ms = Mouse.GetState();

            Vector2 msposition = new Vector2(ms.X - 24, ms.Y - 24);

            spriteBatch.Draw(TextureManager.Textures["mousecursor"], msposition, Color.White);
        }

        private void DrawCollisionTriggers(SpriteBatch spriteBatch)
        {
            foreach (var trigger in triggers)
            {
                trigger.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Offset from the player's top-left corner where the carried buddi is drawn: 30 left and 8
        /// up.
        /// </summary>
        private static Vector2 fakeBuddiLocation = new Vector2(-30, -8);

        private void DrawLampOverlay(SpriteBatch spriteBatch)
        {
            // Atan2 with X first gives the clockwise angle from straight up, which matches the
            // clockwise on-screen rotation of SpriteBatch; for example Right (1, 0) gives pi/2.
            float angle = (float)Math.Atan2(lampDirection.X, lampDirection.Y);

            // The overlay is stretched to 2000 by 2000, and the texture point (1000, 1000) is
            // placed at the player's head as the centre of rotation.
            Rectangle target = new Rectangle((int)player.HeadLocation.X, (int)player.HeadLocation.Y, 2000, 2000);

            spriteBatch.Draw(TextureManager.Textures["lampoverlay"], target, null, Color.White,
                angle,
                new Vector2(1000f, 1000f),
                SpriteEffects.None,
                0);
        }

        /// <summary>
        /// Pickup box and, through Min, the drawing position of the buddi before it is taken.
        /// </summary>
        BoundingBox unusedBuddiLocation;

        private void DrawAllPlatforms(SpriteBatch spriteBatch)
        {
            foreach (var platform in platforms)
            {
                platform.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// MinValue means no release is scheduled yet.
        /// </summary>
        TimeSpan canMoveAgainAt = TimeSpan.MinValue;

        /// <summary>
        /// Previous frame's input, used for jump edge detection; it holds default states before the
        /// first frame.
        /// </summary>
        GamePadState lastPad;
        KeyboardState lastKeyboard;
    }
}
