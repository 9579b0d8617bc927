/*
 * Sets up an 800 by 600 window and loads every texture, sound and song into TextureManager,
 * SoundManager and MusicManager under string keys. Each frame's update and draw are handed to
 * SceneManager. When no scene is set yet, or while F2 is held, the game switches instantly to
 * ControllerAlertScreen, which starts the chain of scenes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LD20_Game
{
public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        public Game1()
        {
            // The full-screen images are drawn at the origin unscaled, and RalsaTraScene and
            // SceneManager size their drawing from the viewport, so all of them depend on this
            // back buffer size.
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            graphics.ApplyChanges();
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // Songs started through MediaPlayer loop until stopped.
            MediaPlayer.IsRepeating = true;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // This one SpriteBatch is passed to SceneManager.Draw every frame, and each scene
            // calls Begin and End on it itself.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            #region Textures

            // These keys are what scenes look up in TextureManager.Textures. A key a scene uses
            // but that is never added here throws KeyNotFoundException when that scene draws, and
            // adding the same key twice throws from Dictionary.Add.
            TextureManager.Add("onepixel", Content.Load<Texture2D>(@"Textures\onepixel"));
            TextureManager.Add("controller", Content.Load<Texture2D>(@"FullScreens\controller"));
            TextureManager.Add("ralsatra", Content.Load<Texture2D>(@"FullScreens\ralsatra"));
            TextureManager.Add("titlescreen", Content.Load<Texture2D>(@"FullScreens\titlescreen"));
            TextureManager.Add("pressanykey", Content.Load<Texture2D>(@"Textures\pressanykey"));
            TextureManager.Add("lockerroombg", Content.Load<Texture2D>(@"FullScreens\lockerroombg"));
            TextureManager.Add("buddi", Content.Load<Texture2D>(@"Textures\buddi"));
            TextureManager.Add("playersprite", Content.Load<Texture2D>(@"Textures\playersprite"));
            TextureManager.Add("platform", Content.Load<Texture2D>(@"Textures\platform"));
            TextureManager.Add("lampoverlay", Content.Load<Texture2D>(@"Textures\lampoverlay"));
            TextureManager.Add("exitdoor", Content.Load<Texture2D>(@"Textures\exitdoor"));
            TextureManager.Add("exitsign", Content.Load<Texture2D>(@"Textures\exitsign"));
            TextureManager.Add("goalone", Content.Load<Texture2D>(@"Textures\goalone"));
            TextureManager.Add("minebg", Content.Load<Texture2D>(@"FullScreens\minebg"));
            // Keys need not match asset names: level18sign loads LevelSigns\level18 and
            // mudslidewarning loads Warnings\mudwarning.
            TextureManager.Add("level18sign", Content.Load<Texture2D>(@"Textures\LevelSigns\level18"));
            TextureManager.Add("level19sign", Content.Load<Texture2D>(@"Textures\LevelSigns\level19sign"));
            TextureManager.Add("ladder", Content.Load<Texture2D>(@"Textures\ladder"));
            TextureManager.Add("spikes", Content.Load<Texture2D>(@"Textures\spikes"));
            TextureManager.Add("mudslidespawner", Content.Load<Texture2D>(@"Textures\mudslidespawner"));
            TextureManager.Add("mudslide", Content.Load<Texture2D>(@"Textures\mudslide"));
            TextureManager.Add("mousecursor", Content.Load<Texture2D>(@"Textures\mousecursor"));
            TextureManager.Add("ending", Content.Load<Texture2D>(@"FullScreens\ending"));
            TextureManager.Add("spikewarning", Content.Load<Texture2D>(@"Textures\Warnings\spikewarning"));
            TextureManager.Add("mudslidewarning", Content.Load<Texture2D>(@"Textures\Warnings\mudwarning"));

            #endregion

            #region Sounds
            // The number is the minimum gap in milliseconds between plays. RalsaTraScene asks for
            // tick on every draw, but it plays at most about once per 40 ms, and press-start and
            // collapse at most once a second.
            SoundManager.Add("tick", 40,Content.Load<SoundEffect>(@"Sounds\tick"));
            SoundManager.Add("press-start", 1000, Content.Load<SoundEffect>(@"Sounds\press-start"));
            SoundManager.Add("collapse", 1000, Content.Load<SoundEffect>(@"Sounds\collapsetrim"));
            // This overload uses a gap of 0, so these sounds play on any call made after any time
            // has passed since their last play.
            SoundManager.Add("jump",Content.Load<SoundEffect>(@"Sounds\jump"));
            SoundManager.Add("doorsaysno", Content.Load<SoundEffect>(@"Sounds\doorsaysno"));
            SoundManager.Add("welcometobuddi", Content.Load<SoundEffect>(@"Sounds\welcometobuddi"));
            // SoundManager.PlayRandomWarning builds the names "alarm1" to "alarm3", so these keys
            // must keep exactly this numbering.
            SoundManager.Add("alarm1", Content.Load<SoundEffect>(@"Sounds\alarm1"));
            SoundManager.Add("alarm2", Content.Load<SoundEffect>(@"Sounds\alarm2"));
            SoundManager.Add("alarm3", Content.Load<SoundEffect>(@"Sounds\alarm3"));
            SoundManager.Add("dead", Content.Load<SoundEffect>(@"Sounds\dead"));
            SoundManager.Add("leveldone", Content.Load<SoundEffect>(@"Sounds\leveldone"));
            
            #endregion

            #region Music

            MusicManager.Add("intro", Content.Load<Song>(@"Music\intro"));
            MusicManager.Add("cave1", Content.Load<Song>(@"Music\cave1"));
            MusicManager.Add("cave2", Content.Load<Song>(@"Music\cave2"));
            
            #endregion

        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // While F2 is held, a new ControllerAlertScreen replaces the scene every frame, so its
            // four-second timer only really starts once the key is released.
            if (Keyboard.GetState().IsKeyDown(Keys.F2))
            {
                SceneManager.SwitchTo(new ControllerAlertScreen());
            }

            // On the first frame there is no scene yet. SceneManager.Update and Draw use the
            // current scene without a null check, so one must be set here first.
            if (SceneManager.CurrentScene != null)
                SceneManager.Update(gameTime);
            else
                SceneManager.SwitchTo(new ControllerAlertScreen());

            
        }

        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);
            SceneManager.Draw(spriteBatch, gameTime);

            base.Draw(gameTime);
        }
    }
}
