/*
 * Global name-to-texture table filled by Game1.LoadContent and read by scenes. Textures exposes
 * the dictionary itself, and Add throws on duplicate names.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace LD20_Game
{
    static class TextureManager
    {
        static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public static Dictionary<string, Texture2D> Textures
        {
            get { return TextureManager.textures; }
        }

        public static void Add(string name, Texture2D texture)
        {
            textures.Add(name, texture);
        }
    }
}
