/*
 * Base type for scenes; SceneManager calls UpdateScene and DrawScene on its current scene each
 * frame, and the default bodies do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD20_Game
{
    abstract class BaseScene
    {
        public BaseScene()
        {
        }

        public virtual void InitalizeScene()
        {
        }

        public virtual void UpdateScene(GameTime gameTime)
        {
        }

        public virtual void DrawScene(SpriteBatch spriteBatch, GameTime gameTime)
        {
        }
    }
}
