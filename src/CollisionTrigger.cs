/*
 * Pairs a flat box with a callback for a scene to test against. The owning scene checks overlap
 * with Bounds and calls Activate, which runs the callback it was built with. Draw fills the box in
 * green by stretching the one-pixel texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
    class CollisionTrigger
    {
        public delegate void TriggerAction();

        TriggerAction action;
        BoundingBox bounds;

        public BoundingBox Bounds
        {
            get { return bounds; }
        }

        public CollisionTrigger( BoundingBox b, TriggerAction act )
        {
            bounds = b;
            action = act;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TextureManager.Textures["onepixel"],
                new Rectangle((int)bounds.Min.X, (int)bounds.Min.Y, (int)(bounds.Max.X - bounds.Min.X), (int)(bounds.Max.Y - bounds.Min.Y)),
                Color.Green);
        }

        public void Activate()
        {
            action();
        }
    }
}
