using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using LD20_Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LD20_Game.Tests
{
    /// <summary>
    /// The one Game1 of the test run, on a thread of its own that keeps its GL context. Frames are
    /// stepped through the game's own DoUpdate and DoDraw with a clock that the tests advance;
    /// keys go into the list that Keyboard.GetState reads, and pads are SDL virtual joysticks.
    /// </summary>
    static class GameDriver
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static Game1 game;
        static TimeSpan clock;
        static readonly List<IntPtr> pads = new List<IntPtr>();

        static GameDriver()
        {
            new Thread(() => { foreach (var job in work.GetConsumingEnumerable()) job(); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs a test's body on the game's thread, making the game on the first call, and
        /// rethrows what the body throws.
        /// </summary>
        public static void Run(Action body)
        {
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        if (game == null)
                        {
                            game = new Game1();
                            game.RunOneFrame();
                        }
                        HeldKeys.Clear();
                        body();
                    }
                    catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null) failure.Throw();
        }

        public static BaseScene Scene { get { return SceneManager.CurrentScene; } }

        /// <summary>Advances the clock by frames of the given length, each one Update and Draw.</summary>
        public static void Step(double seconds, double frame = 1 / 60.0)
        {
            for (long n = (long)Math.Round(seconds / frame); n > 0; n--)
            {
                Frame(frame);
            }
        }

        /// <summary>Steps frames until the condition holds and returns the seconds that took.</summary>
        public static double StepUntil(Func<bool> condition, double limit, double frame = 1 / 60.0)
        {
            double seconds = 0;
            while (!condition())
            {
                Assert.True(seconds < limit, "not reached within " + limit + " s");
                Frame(frame);
                seconds += frame;
            }
            return seconds;
        }

        static void Frame(double frame)
        {
            var elapsed = TimeSpan.FromSeconds(frame);
            clock += elapsed;
            var gameTime = new GameTime(clock, elapsed);
            Call("DoUpdate", gameTime);
            Call("DoDraw", gameTime);
        }

        static void Call(string name, GameTime gameTime)
        {
            typeof(Game).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, new object[] { gameTime });
        }

        static List<Keys> HeldKeys
        {
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        public static void Hold(Keys key) { HeldKeys.Add(key); }
        public static void Release(Keys key) { HeldKeys.Remove(key); }

        /// <summary>Presses a key for one frame and lets it go on the next.</summary>
        public static void Tap(Keys key)
        {
            Hold(key);
            Step(1 / 60.0);
            Release(key);
            Step(1 / 60.0);
        }

        /// <summary>Sets a button (SDL game-controller numbering) on pad 1 to 4.</summary>
        public static void PadButton(PlayerIndex index, int button, bool down)
        {
            while (pads.Count < 4)
            {
                int device = SDL_JoystickAttachVirtual(1, 6, 15, 0);
                pads.Add(SDL_JoystickOpen(device));
                typeof(GamePad).GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { device });
            }
            SDL_JoystickSetVirtualButton(pads[(int)index], button, (byte)(down ? 1 : 0));
            SDL_JoystickUpdate();
        }

        public const int PadA = 0, PadStart = 6, PadDPadRight = 14;

        /// <summary>Reads a private field of one of the game's objects.</summary>
        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int device);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();
    }
}
