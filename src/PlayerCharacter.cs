/*
 * Moves and animates the player, whose location is the top-left of a 45 by 75 sprite frame. Each
 * frame the scene calls the move methods, then SuccumbToGravity, then Update, and then resolves
 * landing through StandAt and StopFalling or by setting Falling. Velocity carries jump impulse,
 * horizontal boost and gravity, and is applied every frame. The move methods raise a walk flag
 * that Update reads and then clears; with no move since the last Update, the animation drops to
 * idle. Draw cuts the current frame from a sprite sheet row chosen by animation state and flips it
 * when facing left.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
    class PlayerCharacter
    {
        /// <summary>
        /// Walking speed, scaled by frame time in GetDistanceToMove.
        /// </summary>
        const int MovementSpeedPixelsPerSecond = 150;

        Vector2 location;

        public Vector2 Location
        {
            get { return location; }
        }

        /// <summary>
        /// Fixed vertical step per Ascend or Descend call, independent of frame time.
        /// </summary>
        static Vector2 ClimbSpeed = new Vector2(0, 4);
        /// <summary>
        /// Added to velocity once per frame while Falling; after a -8 jump, vertical velocity
        /// reaches zero after about 13 frames.
        /// </summary>
        static Vector2 Gravity = new Vector2(0, 0.6f);
        static Vector2 JumpImpulse = new Vector2(0, -8 );

        public BoundingBox Bounds
        {
            get
            {
                return new BoundingBox(new Vector3(location.X, location.Y, 0),
                    new Vector3(location.X + FrameWidth, location.Y + FrameHeight, 0));
            }
        }

        public Vector2 FootLocation
        {
            get
            {
                return location + new Vector2(0, FrameHeight);
            }
        }

        /// <summary>
        /// The head point mirrors with the sprite: 18 in from the left when facing right and 27 in
        /// when facing left, always 9 down.
        /// </summary>
        public Vector2 HeadLocation
        {
            get
            {
                if (mirrorSprite)
                {
                    return location + new Vector2(FrameWidth - 18, 9);
                }

                return location + new Vector2(18, 9);
            }
        }

        public bool Falling;
        private int FrameWidth = 45;
        private int FrameHeight = 75;

        /// <summary>
        /// Per-state frame count, sheet row and frame delay. A state missing from these tables
        /// throws in Update or Draw.
        /// </summary>
        Dictionary<AnimationStates, int> numAnimFrames = new Dictionary<AnimationStates, int>();
        Dictionary<AnimationStates, int> animationRows = new Dictionary<AnimationStates, int>();
        Dictionary<AnimationStates, TimeSpan> animationDelay = new Dictionary<AnimationStates, TimeSpan>();

        AnimationStates animState;
        int currentFrame;
        bool mirrorSprite;

        /// <summary>
        /// MinValue makes the first Update advance a frame at once.
        /// </summary>
        TimeSpan nextFrameAt = TimeSpan.MinValue;

        public bool Mirrored
        {
            get { return mirrorSprite; }
        }

        public PlayerCharacter(Vector2 loc)
        {
            numAnimFrames.Add(AnimationStates.Idle, 2);
            numAnimFrames.Add(AnimationStates.Walking, 4);

            animationRows.Add(AnimationStates.Idle, 0);
            animationRows.Add(AnimationStates.Walking, 1);

            animationDelay.Add(AnimationStates.Idle, TimeSpan.FromMilliseconds(400));
            animationDelay.Add(AnimationStates.Walking, TimeSpan.FromMilliseconds(200));
            location = loc;
        }

        /// <summary>
        /// Set by the move methods and cleared at the end of Update. HandleAnimation reads it at
        /// the start of Update, so moves must be called before Update in a frame to keep the walk
        /// animation.
        /// </summary>
        bool hasWalked;

        /// <summary>
        /// State as of the last HandleAnimation; the move methods compare against it so the walk
        /// animation restarts only on the change from idle.
        /// </summary>
        AnimationStates lastAnimationState;

        public void Update(GameTime gameTime)
        {
            HandleAnimation(gameTime);

            if (gameTime.TotalGameTime > nextFrameAt)
            {
                // Wraps the frame index; for example the walk animation goes from frame 3 back to
                // 0.
                currentFrame = ++currentFrame%numAnimFrames[animState];

                nextFrameAt = gameTime.TotalGameTime + animationDelay[animState];
            }

            hasWalked = false;
        }

        public void Ascend()
        {
            location -= ClimbSpeed;
        }

        public void Descend()
        {
            location += ClimbSpeed;
        }

        /// <summary>
        /// Adds to the existing velocity instead of replacing it; the scene only calls this when
        /// not Falling.
        /// </summary>
        public void Jump( Vector2 horizontalBoost )
        {
            currentVelocity += JumpImpulse;
            currentVelocity += horizontalBoost;
        }

        private Vector2 currentVelocity = Vector2.Zero;

        /// <summary>
        /// Zeroing both components also ends any horizontal jump boost on landing.
        /// </summary>
        public void StopFalling()
        {
            currentVelocity = Vector2.Zero;
            Falling = false;
        }

        /// <summary>
        /// Velocity is applied even when not falling, which is how a jump's first frame lifts off
        /// before Falling is set.
        /// </summary>
        public void SuccumbToGravity()
        {
            if (Falling)
            {
                currentVelocity += Gravity;
            }

            location += currentVelocity;
        }

        /// <summary>
        /// The Left vector's X is overwritten with a positive distance and then subtracted; at
        /// about 16.7 ms per frame this moves about 2.5 pixels.
        /// </summary>
        public void MoveLeft(GameTime gameTime)
        {
            Vector2 moveDir = Directions.Left;
            moveDir.X = GetDistanceToMove(gameTime);
            location -= moveDir;

            if (lastAnimationState != AnimationStates.Walking)
            {
                animState = AnimationStates.Walking;
                nextFrameAt = gameTime.TotalGameTime + animationDelay[animState];
                currentFrame = 0;
            }

            mirrorSprite = true;
            hasWalked = true;
        }

        public void MoveRight(GameTime gameTime)
        {
            Vector2 moveDir = Directions.Right;
            moveDir.X = GetDistanceToMove(gameTime);
            location += moveDir;

            if (lastAnimationState != AnimationStates.Walking)
            {
                animState = AnimationStates.Walking;
                nextFrameAt = gameTime.TotalGameTime + animationDelay[animState];
                currentFrame = 0;
            }

            mirrorSprite = false;
            hasWalked = true;
        }

        /// <summary>
        /// Switches to idle and restarts its timing only on the first Update without a move.
        /// </summary>
        private void HandleAnimation(GameTime gameTime)
        {
            if (!hasWalked && lastAnimationState != AnimationStates.Idle)
            {
                animState = AnimationStates.Idle;

                nextFrameAt = gameTime.TotalGameTime + animationDelay[animState];

                currentFrame = 0;
            }

            lastAnimationState = animState;
        }

        /// <summary>
        /// Distance is 150 times the elapsed seconds; for example 20 ms gives 3 pixels.
        /// </summary>
        private float GetDistanceToMove(GameTime gameTime)
        {
            double elapsedSeconds = gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;

            double distToMove = MovementSpeedPixelsPerSecond*elapsedSeconds;

            return (float)distToMove;
        }

        public void GoTo(int x, int y)
        {
            location = new Vector2(x,y);
        }

        /// <summary>
        /// Sets the top 73 pixels above the given point, so the 75-high bounds overlap a platform
        /// top by 2. That overlap keeps the next frame's collision test hitting.
        /// </summary>
        public void StandAt(Vector2 loc)
        {
            location = loc - new Vector2(0, FrameHeight - 2);
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Source cell: column from currentFrame and row from the state; for example walking
            // frame 2 starts at (90, 75).
            Rectangle target = new Rectangle(currentFrame*FrameWidth, animationRows[animState]*FrameHeight, FrameWidth, FrameHeight);

            SpriteEffects effect;

            if (mirrorSprite)
            {
                effect = SpriteEffects.FlipHorizontally;
            }
            else
            {
                effect = SpriteEffects.None;
            }

            spriteBatch.Draw(TextureManager.Textures["playersprite"],
                new Rectangle((int)location.X, (int)location.Y, FrameWidth, FrameHeight),
                target,
                Color.White, 
                0, 
                Vector2.Zero,
                effect,
                0);
        }
    }
}
