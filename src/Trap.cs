/*
 * Defines traps that kill on contact with a fatal area and carry alert strips that make Buddi warn
 * the player. The spike area is fixed, while a mudslide's area follows its payload only while it
 * falls after Activate. The base constructor builds the alert strips through a virtual call that
 * runs before the subclass constructor body, so overrides may use only constants and static
 * fields. AlertBubble is the warning sprite that Buddi shows, chosen by trap type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
	abstract class BaseTrap
	{
		protected Vector2 location;
		protected TrapType type;

		// Areas that make Buddi warn the player when they are touched.
		protected List<BoundingBox> buddiAlerts = new List<BoundingBox>();

		public abstract BoundingBox FatalArea { get; }
		public List<BoundingBox> Alerts { get { return buddiAlerts; } }

		public TrapType Type { get { return type; } }

		public BaseTrap(int x, int y)
			: this(new Vector2(x, y))
		{

		}

		public BaseTrap(Vector2 loc)
		{
			location = loc;
			CreateBuddiAlerts(loc);
		}

		protected virtual void CreateBuddiAlerts(Vector2 pos)
		{

		}

		public virtual void Update(GameTime gameTime)
		{
			
		}

		public virtual void Draw(SpriteBatch spriteBatch)
		{

		}
	}

	class SpikeTrap : BaseTrap
	{
		private const int SpikeWidth = 63;
		private const int spikeHeight = 10;

		static Vector2 alertOffset = new Vector2(70, -100);
		static Vector2 alertSize = new Vector2(5, 80);

		public override BoundingBox FatalArea
		{
			get
			{
				// Shrunk by 10 pixels on each side and 2 at top and bottom. Spikes at (420, 566)
				// kill in X 430 to 473 and Y 568 to 574.
				return new BoundingBox(
					new Vector3(location.X + Shrinkage.X, location.Y + Shrinkage.Y, 0),
					new Vector3(location.X + SpikeWidth - Shrinkage.X, location.Y + spikeHeight - Shrinkage.Y, 0));
			}
		}

		public SpikeTrap(int x, int y) : this(new Vector2(x, y)) { }
		public SpikeTrap(Vector2 loc)
            : base(loc)
		{
			type = TrapType.Spike;
		}

		/// <summary>
		/// Builds two thin 5 by 80 strips, one 70 pixels beyond each side, starting 100 pixels
		/// above the trap. For spikes at (420, 566) they span X 350-355 and 553-558, and Y 466-546.
		/// </summary>
		protected override void CreateBuddiAlerts(Vector2 pos)
		{
			// Left
			int x = (int)(pos.X - alertOffset.X);
			int y = (int)(pos.Y + alertOffset.Y);

			buddiAlerts.Add(new BoundingBox(
				new Vector3(x, y, 0),
				new Vector3(x + alertSize.X, y + alertSize.Y, 0)));

			// Right
			x = (int)(pos.X + SpikeWidth + alertOffset.X);
			y = (int)(pos.Y + alertOffset.Y);

			buddiAlerts.Add(new BoundingBox(
				new Vector3(x, y, 0),
				new Vector3(x + alertSize.X, y + alertSize.Y, 0)));
		}

		static Vector2 Shrinkage = new Vector2(10, 2);

		public override void Draw(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(TextureManager.Textures["spikes"], location, Color.White);

			base.Draw(spriteBatch);
		}
	}

	class AlertBubble
	{
		Vector2 location;
		TrapType trapType;

		public TimeSpan ExpiresAt;

		public Vector2 Location
		{
			get { return location; }
			set { location = value; }
		}

		public AlertBubble(Vector2 loc, TrapType type, TimeSpan expiresAt)
		{
			this.ExpiresAt = expiresAt;
			this.Location = loc;
			this.trapType = type;
		}

		static Vector2 speechTipOffset = new Vector2(24, 48);

		public void Draw(SpriteBatch spriteBatch)
		{
			// Only Spike and Mudslide have a sprite; any other type draws nothing.
			if (trapType == TrapType.Spike)
				spriteBatch.Draw(TextureManager.Textures["spikewarning"], Location, Color.White);

			if (trapType == TrapType.Mudslide)
				spriteBatch.Draw(TextureManager.Textures["mudslidewarning"], Location, Color.White);

		}
	}

	class MudslideTrap : BaseTrap
	{
		private const int TrapWidth = 82;
		private const int TrapHeight = 16;

		/// <summary>
		/// primed means a fall is scheduled at fallDownAt; falling means the payload is moving and
		/// has a fatal area.
		/// </summary>
		private bool primed;
		private bool falling;

		private TimeSpan fallDownAt = TimeSpan.MinValue;

		Vector2 payloadOffset;

		static Vector2 alertOffset = new Vector2(60, 50);
		static Vector2 alertSize = new Vector2(5, 80);
		static Vector2 payloadSpeed = new Vector2(0, 10);
		static Vector2 payloadSize = new Vector2(82, 120);
		static Vector2 payloadSpawnOffset = new Vector2(0, -150);

		static float payloadTravelDist = 200f;

		public MudslideTrap(int x, int y)
			: this(new Vector2(x, y))
		{

		}

		public MudslideTrap(Vector2 loc)
			: base(loc)
		{
			primed = false;
			type = TrapType.Mudslide;
			payloadOffset = Vector2.Zero;
		}

		public override void Update(GameTime gameTime)
		{
			if (primed && !falling && gameTime.TotalGameTime > fallDownAt)
			{
				primed = false;
				falling = true;
			}

			if (falling)
			{
				// Do falls

				if (payloadOffset.Y > payloadTravelDist)
				{
					falling = false;
				}
				else
				{
					payloadOffset += payloadSpeed;
				}
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// The strips start 50 pixels below the trap. At (310, 263) they span X 250-255 and
		/// 452-457, and Y 313-393.
		/// </summary>
		protected override void CreateBuddiAlerts(Vector2 pos)
		{
			// Left
			int x = (int)(pos.X - alertOffset.X);
			int y = (int)(pos.Y + alertOffset.Y);

			buddiAlerts.Add(new BoundingBox(
				new Vector3(x, y, 0),
				new Vector3(x + alertSize.X, y + alertSize.Y, 0)));

			// Right
			x = (int)(pos.X + TrapWidth + alertOffset.X);
			y = (int)(pos.Y + alertOffset.Y);

			buddiAlerts.Add(new BoundingBox(
				new Vector3(x, y, 0),
				new Vector3(x + alertSize.X, y + alertSize.Y, 0)));
		}

		public void Activate(GameTime gameTime)
		{
			// Ignored while already primed, so repeated triggers do not push the fall back. The
			// payload starts 150 pixels above and drops 500 ms later.
			if (!primed)
			{
				payloadOffset = payloadSpawnOffset;
				primed = true;
				fallDownAt = gameTime.TotalGameTime + TimeSpan.FromMilliseconds(500);
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// The spawner should be drawn before the payload!
			spriteBatch.Draw(TextureManager.Textures["mudslidespawner"], location, Color.White);

			if (falling) spriteBatch.Draw(TextureManager.Textures["mudslide"], location + payloadOffset, Color.White);

			base.Draw(spriteBatch);
		}

		public override BoundingBox FatalArea
		{
			get
			{
				// Covers the 82 by 120 payload at its current offset.
				if (falling) return new BoundingBox(
					new Vector3(location.X, location.Y + payloadOffset.Y, 0),
					new Vector3(location.X + payloadSize.X, location.Y + payloadOffset.Y + payloadSize.Y, 0));
				else return new BoundingBox();
			}
		}
	}
}
