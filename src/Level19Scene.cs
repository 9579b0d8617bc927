/*
 * Runs one dark mine level: it places four platforms, two ladders, three traps and an exit, then
 * each frame reads input, moves the player, handles ladders and landings, and checks the traps.
 * Touching a trap's alert strip makes Buddi raise a warning, spaced out by Buddi's nextAlertAt,
 * and a mudslide also starts its fall. Touching a fatal area restarts the level with a new scene.
 * Jumping at the exit door moves on to Level18Scene. A lamp overlay, turned toward the mouse or
 * the right stick, covers everything drawn before it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
	class Level19Scene : BaseScene
	{
		PlayerCharacter player;

		List<Platform> platforms = new List<Platform>();
		List<Ladder> ladders = new List<Ladder>();
		List<BaseTrap> traps = new List<BaseTrap>();
		ExitDoor exit;

		Vector2 signLocation;

		Buddi buddi;
		Vector2 lampDirection = Directions.Right;
		bool lightsOff;

		/// <summary>
		/// The previous frame's states, kept so a jump counts only on the frame a button goes from
		/// up to down.
		/// </summary>
		GamePadState lastPad;
		KeyboardState lastKeyboard;

		

		public Level19Scene()
		{
			MusicManager.Play("cave2");
			player = new PlayerCharacter(new Vector2(40, 500));
			buddi = new Buddi();
			
			platforms.Add(new Platform(new Vector2(0, 575)));
			platforms.Add(new Platform(new Vector2(0, 419)));
			platforms.Add(new Platform(new Vector2(0, 263)));
			platforms.Add(new Platform(new Vector2(0, 107)));

			ladders.Add(new Ladder(615, 418));
			ladders.Add(new Ladder(50, 262));

			traps.Add(new SpikeTrap(420, 566));
			traps.Add(new MudslideTrap(310, 263));
			traps.Add(new SpikeTrap(400, 255));

			exit = new ExitDoor(600, 151);
			signLocation = new Vector2(100, 460);

			lightsOff = true;
		}

		/// <summary>
		/// With the keyboard, the lamp points from the head to the mouse, with Y negated so that up
		/// is positive for DrawLampOverlay. With a gamepad, a centred stick points the lamp the way
		/// the player faces. A stick pushed behind the player is replaced by the facing direction,
		/// so the lamp cannot point backward.
		/// </summary>
		private void UpdateLampDirection(GamePadState gs, KeyboardState ks)
		{
			if (InputManager.ControlMethod == ControlMethod.Keyboard)
			{
				MouseState mouseState = Mouse.GetState();

				lampDirection = new Vector2(mouseState.X - player.HeadLocation.X,
											-(mouseState.Y - player.HeadLocation.Y));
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

		bool PlayerPressingRight(GamePadState gs, KeyboardState ks)
		{
			if (InputManager.ControlMethod == ControlMethod.Gamepad)
			{
				if (gs.IsButtonDown(Buttons.DPadRight)) return true;
				if (gs.IsButtonDown(Buttons.LeftThumbstickRight)) return true;
			}

			if (InputManager.ControlMethod == ControlMethod.Keyboard)
			{
				if (ks.IsKeyDown(Keys.Right)) return true;
				if (ks.IsKeyDown(Keys.D)) return true;
			}

			return false;
		}

		bool PlayerPressingLeft(GamePadState gs, KeyboardState ks)
		{
			if (InputManager.ControlMethod == ControlMethod.Gamepad)
			{
				if (gs.IsButtonDown(Buttons.DPadLeft)) return true;
				if (gs.IsButtonDown(Buttons.LeftThumbstickLeft)) return true;
			}

			if (InputManager.ControlMethod == ControlMethod.Keyboard)
			{
				if (ks.IsKeyDown(Keys.Left)) return true;
				if (ks.IsKeyDown(Keys.A)) return true;
			}

			return false;
		}

		private void CheckForPlayerMovement(GameTime gameTime, GamePadState gs, KeyboardState ks)
		{
			if (PlayerPressingLeft(gs, ks)) player.MoveLeft(gameTime);

			if (PlayerPressingRight(gs, ks)) player.MoveRight(gameTime);

			if (PlayerPressingJump(gs, ks))
			{
				// Jumping while overlapping the exit door leaves the level instead; the return
				// skips the ladder checks for this frame.
				if (player.Bounds.Intersects(exit.Bounds))
				{
					SoundManager.Play("leveldone");
					SceneManager.TransitionTo(new Level18Scene());
					return;
				}

				if (!player.Falling) // Jumping is disallowed in mid-air!
				{
					SoundManager.Play("jump");
					
					Vector2 boost = GetBoostFromInput(gs, ks);
					player.Jump(boost);
				}
			}

			if (PlayerPressingClimb(gs, ks) && PlayerTouchingALadder()) player.Ascend();
			if (PlayerPressingDescend(gs, ks))
			{
				// Descending works from inside a ladder or from the strip just above it, so the
				// player can step down onto a ladder from the platform on top.
				if (PlayerTouchingALadder() || PlayerAboveALadder())
				{
					player.Descend();
				}
			}
		}

		private bool PlayerAboveALadder()
		{
			foreach (var ladder in ladders)
			{
				if (ladder.Overhead.Intersects(player.Bounds)) return true;
			}

			return false;
		}

		bool PlayerPressingDescend(GamePadState gs, KeyboardState ks)
		{
			if (InputManager.ControlMethod == ControlMethod.Gamepad)
			{
				if (gs.IsButtonDown(Buttons.DPadDown)) return true;
				if (gs.IsButtonDown(Buttons.LeftThumbstickDown)) return true;
			}

			if (InputManager.ControlMethod == ControlMethod.Keyboard)
			{
				if (ks.IsKeyDown(Keys.Down) || ks.IsKeyDown(Keys.S)) return true;
			}

			return false;
		}

		private bool PlayerTouchingALadder()
		{
			foreach (var ladder in ladders)
			{
				if (ladder.Bounds.Intersects(player.Bounds)) return true;
			}

			return false;
		}

		bool PlayerPressingClimb(GamePadState gs, KeyboardState ks)
		{
			if (InputManager.ControlMethod == ControlMethod.Gamepad)
			{
				if (gs.IsButtonDown(Buttons.DPadUp)) return true;
				if (gs.IsButtonDown(Buttons.LeftThumbstickUp)) return true;
			}

			if (InputManager.ControlMethod == ControlMethod.Keyboard)
			{
				if (ks.IsKeyDown(Keys.Up) || ks.IsKeyDown(Keys.W)) return true;
			}

			return false;
		}

		/// <summary>
		/// Gives the jump a horizontal kick of 4 to the left or right. Both devices are read
		/// whatever the control method, and the first match wins, so holding left and right on the
		/// keyboard jumps left.
		/// </summary>
		private Vector2 GetBoostFromInput(GamePadState gs, KeyboardState ks)
		{
			float power = 4f;

			// Keyboard input

			if (ks.IsKeyDown(Keys.A) || ks.IsKeyDown(Keys.Left)) return new Vector2(-power, 0);
			if (ks.IsKeyDown(Keys.D) || ks.IsKeyDown(Keys.Right)) return new Vector2(power, 0);

			// Gamepad input
			if (gs.IsButtonDown(Buttons.DPadLeft)) return new Vector2(-power, 0);
			if (gs.IsButtonDown(Buttons.DPadRight)) return new Vector2(power, 0);
			if (gs.IsButtonDown(Buttons.LeftThumbstickLeft)) return new Vector2(-power, 0);
			if (gs.IsButtonDown(Buttons.LeftThumbstickRight)) return new Vector2(power, 0);

			return Vector2.Zero;
		}

		bool PlayerPressingJump(GamePadState gs, KeyboardState ks)
		{
			if (InputManager.ControlMethod == ControlMethod.Gamepad)
			{
				if (gs.IsButtonDown(Buttons.A) && lastPad.IsButtonUp(Buttons.A)) return true;
				if (gs.IsButtonDown(Buttons.RightShoulder) && lastPad.IsButtonUp(Buttons.RightShoulder)) return true;
			}

			if (InputManager.ControlMethod == ControlMethod.Keyboard)
			{
				if (ks.IsKeyDown(Keys.Space) && lastKeyboard.IsKeyUp(Keys.Space)) return true;
			}

			return false;
		}

		/// <summary>
		/// Order matters here. Input and lamp come first, then gravity, which is held off on a
		/// ladder, then the player update, landing and clamping. Buddi then follows the new
		/// position before alerts and traps are checked. The last states are stored at the end so
		/// the next frame compares against this one.
		/// </summary>
		public override void UpdateScene(GameTime gameTime)
		{
			GamePadState gs = GamePad.GetState(InputManager.PlayerIndex);
			KeyboardState ks = Keyboard.GetState();

			CheckForPlayerMovement(gameTime, gs, ks);
			UpdateLampDirection(gs, ks);

			if (!PlayerTouchingALadder()) player.SuccumbToGravity();
			else player.StopFalling();

			player.Update(gameTime);

			CheckForPlatformLands(gameTime, gs, ks);
			ClampPlayerOntoMap();

			buddi.HoverOver(player.Location);
			buddi.Update(gameTime);

			CheckPlayerTouchedAlert(gameTime);

			UpdateAllTraps(gameTime);

			CheckPlayerHitATrap();

			lastPad = gs;
			lastKeyboard = ks;
			base.UpdateScene(gameTime);
		}

		private void UpdateAllTraps(GameTime gameTime)
		{
			foreach (var trap in traps)
			{
				trap.Update(gameTime);
			}
		}

		private void CheckPlayerHitATrap()
		{
			foreach (var trap in traps)
			{
				if (player.Bounds.Intersects(trap.FatalArea))
				{
					// Player is dead
					SoundManager.Play("dead");
					// A new scene restarts the level from its starting layout.
					SceneManager.TransitionTo(new Level19Scene());
				}
			}
		}

		private void CheckPlayerTouchedAlert(GameTime gameTime)
		{
			foreach (var trap in traps)
			{
				foreach (var alert in trap.Alerts)
				{
					if (player.Bounds.Intersects(alert))
					{
						// nextAlertAt lies three seconds after the last warning, so standing in a
						// strip does not raise one every frame. A mudslide is activated only when
						// a warning actually fires.
						if (gameTime.TotalGameTime > buddi.nextAlertAt)
						{
							SoundManager.PlayRandomWarning();
							buddi.RaiseAlert(trap.Type, gameTime);

							if (trap.Type == TrapType.Mudslide)
							{
								((MudslideTrap)trap).Activate(gameTime);
							}
						}
					}
				}
			}
		}

		private void ClampPlayerOntoMap()
		{
			if (player.Location.X < 0) player.GoTo(0, (int)player.Location.Y);
			if (player.Location.Y < 0) player.GoTo((int)player.Location.X, 0);
			// The limits keep the player's location inside 0 to 764 horizontally and 0 to 524
			// vertically.
			if (player.Location.X >= 765) player.GoTo(764, (int)player.Location.Y);
			if (player.Location.Y >= 525) player.GoTo((int)player.Location.X, 524);
		}

		private bool PlayerIsAbovePlatform(Platform plat)
		{
			// Figure out if the player is "on top" of the platform. We can do this by checking
			// if the player's legs are hanging over or have clipped into the platform's bounds
			int threshold = 16; // Number of pixels from the bottom of the player to consider
			// With feet at Y 580 and platform bounds starting at 575, 564 < 575, so the player
			// counts as on top. With feet at 600, 584 is not below 575, so the platform is
			// ignored.
			return ((player.FootLocation.Y - threshold) < plat.Bounds.Min.Y);
		}

		/// <summary>
		/// The first platform the player stands on wins: the player is snapped to its Y and stops
		/// falling. While the player presses down in a ladder's overhead strip, platforms are
		/// skipped so the player drops onto the ladder. If no platform matches, Falling is set,
		/// which also blocks jumping.
		/// </summary>
		private void CheckForPlatformLands(GameTime gameTime, GamePadState gs, KeyboardState ks)
		{
			foreach (Platform plat in platforms)
			{
				if (plat.Bounds.Intersects(player.Bounds) && PlayerIsAbovePlatform(plat))
				{
					if (PlayerAboveALadder() && PlayerPressingDescend(gs, ks))
					{
						// Continue falling until we reach the bottom of the ladder.
						continue;
					}

					player.StandAt(new Vector2(player.Location.X, plat.Location.Y));
					player.StopFalling();
					return;
				}
			}

			player.Falling = true;
		}

		public override void DrawScene(SpriteBatch spriteBatch, GameTime gameTime)
		{
			// Immediate mode draws in call order, so later draws cover earlier ones. The lamp
			// overlay darkens the background, door, platforms, ladders, traps and sign, while the
			// exit sign, player, Buddi and cursor stay on top.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

			spriteBatch.Draw(TextureManager.Textures["minebg"], Vector2.Zero, Color.White);

			exit.DrawDoor(spriteBatch);

			DrawAllPlatforms(spriteBatch);
			DrawAllLadders(spriteBatch);
			DrawAllTraps(spriteBatch);

			spriteBatch.Draw(TextureManager.Textures["level19sign"], signLocation, Color.White);

			if (lightsOff) DrawLampOverlay(spriteBatch);

			exit.DrawSign(spriteBatch);
			player.Draw(spriteBatch, gameTime);

			buddi.Draw(spriteBatch);

			if (InputManager.ControlMethod == ControlMethod.Keyboard) DrawMouseCursor(spriteBatch);

			base.DrawScene(spriteBatch, gameTime);

			spriteBatch.End();
		}

		private void DrawMouseCursor(SpriteBatch spriteBatch)
		{
			MouseState mouseState = Mouse.GetState();

			// Shifted 24 pixels up and left so that point of the cursor sprite sits on the
			// pointer.
			Vector2 loc = new Vector2(mouseState.X - 24, mouseState.Y - 24);

			spriteBatch.Draw(TextureManager.Textures["mousecursor"], loc, Color.White);
		}

		private void DrawAllTraps(SpriteBatch spriteBatch)
		{
			foreach (var trap in traps)
			{
				trap.Draw(spriteBatch);
			}
		}

		/// <summary>
		/// Atan2 takes X first, so the angle is measured from straight up. A mouse directly right
		/// of the head gives (dx, 0) and a rotation of pi/2, a quarter turn clockwise on screen.
		/// The texture turns about its point (1000, 1000), which is placed at the head.
		/// </summary>
		private void DrawLampOverlay(SpriteBatch spriteBatch)
		{
			// Rotation stuff
			float rotation = (float)Math.Atan2(lampDirection.X, lampDirection.Y);
			Vector2 origin = new Vector2(1000, 1000);

			Rectangle destination = new Rectangle((int)player.HeadLocation.X, (int)player.HeadLocation.Y, 2000, 2000);

			spriteBatch.Draw(TextureManager.Textures["lampoverlay"],
				destination,
				null,
				Color.White,
				rotation,
				origin,
				SpriteEffects.None,
				0);
		}

		private void DrawAllPlatforms(SpriteBatch spriteBatch)
		{
			foreach (Platform plat in platforms)
			{
				plat.Draw(spriteBatch);
			}
		}

		private void DrawAllLadders(SpriteBatch spriteBatch)
		{
			foreach (var ladder in ladders)
			{
				ladder.Draw(spriteBatch);
			}
		}
	}
}
