/*
 * Draws the Buddi sprite bobbing above a point that HoverOver sets each frame, and shows at most
 * one warning bubble above it. Call HoverOver before Update so the bob and the bubble position use
 * the current point. RaiseAlert replaces any bubble and sets nextAlertAt three seconds ahead, and
 * the caller checks that time to space alerts out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
	class Buddi
	{
		Vector2 hoverOffset = Vector2.Zero;
		float pathSpeed = 40; // Higher values are slower
		float pathLength = 20; // How far Buddi travels up and down

		public TimeSpan nextAlertAt = TimeSpan.MinValue;

		static Vector2 alertBubbleOffset = new Vector2(-24, -48); // How far the bubble is from the head

		static Vector2 offsetFromHead = new Vector2(-35, -30);
		Vector2 location;

		AlertBubble alert;

		public void HoverOver(Vector2 loc)
		{
			this.location = loc;
		}

		public void Update(GameTime gameTime)
		{
			// Turns the 0 to 39 step into a triangle wave that rises 0 to 20 and falls back to 1.
			// At 2500 ms: 2500 % 1600 = 900 and 900 / 40 = 22, so Y = 20 - 2 = 18.
			int movementFactor = GetBuddiMovementFactor(gameTime);

			if (movementFactor > pathLength - 1)
			{
				hoverOffset.Y = pathLength - (movementFactor - pathLength);
			}
			else hoverOffset.Y = movementFactor;

			if (alert != null && alert.ExpiresAt < gameTime.TotalGameTime)
			{
				alert = null;
			}

			if (alert != null)
			{
				alert.Location = location + hoverOffset + offsetFromHead + alertBubbleOffset;
			}
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			Vector2 buddiLocation = location + hoverOffset + offsetFromHead;
			spriteBatch.Draw(TextureManager.Textures["buddi"], buddiLocation, Color.White);

			if (alert != null) alert.Draw(spriteBatch);
		}

		public void RaiseAlert(TrapType type, GameTime gameTime)
		{
			nextAlertAt = gameTime.TotalGameTime + TimeSpan.FromSeconds(3);

			Vector2 alertLoc = location + hoverOffset + offsetFromHead + alertBubbleOffset;
			alert = new AlertBubble(alertLoc, type, nextAlertAt);
		}

		private int GetBuddiMovementFactor(GameTime gameTime)
		{
			double gameMs = gameTime.TotalGameTime.TotalMilliseconds % (pathSpeed * (pathLength * 2));
			return (int)(gameMs / pathSpeed);
		}
	}
}
