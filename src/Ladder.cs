/*
 * Holds a ladder's position and gives the scene two boxes. Bounds is for being on the ladder;
 * Overhead is a 20-pixel strip just above its top, so a player standing there can start climbing
 * down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
	class Ladder
	{
		private const int LadderWidth = 53;
		private const int LadderHeight = 171;
		
		private const int LadderOverhead = 20;

		Vector2 location;

		public BoundingBox Bounds
		{
			get
			{
				// Starts 18 pixels below the drawn top and ends at the ladder's full height.
				return new BoundingBox(
					new Vector3(location.X, location.Y + 18, 0),
					new Vector3(location.X + LadderWidth, location.Y + LadderHeight, 0));
			}
		}

		public BoundingBox Overhead
		{
			get
			{
				return new BoundingBox(
					new Vector3(location.X, location.Y - LadderOverhead, 0),
					new Vector3(location.X + LadderWidth, location.Y, 0));
			}
		}

		public Ladder(int x, int y)
		{
			location = new Vector2(x, y);
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(TextureManager.Textures["ladder"], location, Color.White);
		}
	}
}
