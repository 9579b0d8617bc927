/*
 * Plays each stage of the game, from start-up to the ending, through the one Game1 that GameDriver
 * drives, with one test per stage. Each test enters its stage with SceneManager.SwitchTo on a new
 * scene and sets the control method where input matters, so it does not depend on the test before
 * it. Time moves only through Step and StepUntil, so every duration checked is game time in 1/60 s
 * frames. Get reads private fields such as player, buddi and traps.
 */
using LD20_Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static LD20_Game.Tests.GameDriver;

namespace LD20_Game.Tests
{
    /// <summary>One test for each job of the game, played through Game1 as it runs.</summary>
    public class JobTests
    {
        [Fact]
        public void StartUpGoesFromTheNoticeThroughTheLogoToTheTitle()
        {
            Run(() =>
            {
                SceneManager.SwitchTo(new ControllerAlertScreen());
                // StepUntil counts frames from the switch, so the notice must give way to the logo
                // 4.4 to 4.7 s in. The second window is measured from that moment, not from the
                // start.
                Assert.InRange(StepUntil(() => Scene is RalsaTraScene, 6), 4.4, 4.7);
                Assert.InRange(StepUntil(() => Scene is TitleScene, 4), 2.9, 3.2);
            });
        }

        [Fact]
        public void AKeyAtTheTitleChoosesTheKeyboardAndStartsTheIntroAfterTheStartSound()
        {
            Run(() =>
            {
                SceneManager.SwitchTo(new TitleScene());
                Step(0.1);
                Hold(Keys.Enter);
                Step(1 / 60.0);
                Release(Keys.Enter);
                Assert.Equal(ControlMethod.Keyboard, InputManager.ControlMethod);
                double wait = SoundManager.Sounds["press-start"].Duration.TotalSeconds + 0.5;
                // The frame stepped while Enter was held is part of the wait, hence the extra 1/60
                // s. With a press-start sound of 1.2 s, the intro must appear between 1.65 and
                // 1.75 s after the press.
                Assert.InRange(StepUntil(() => Scene is IntroLevel, 3) + 1 / 60.0, wait - 0.05, wait + 0.05);
            });
        }

        [Fact]
        public void IntroCollapsesGoesDarkGivesBuddiAndLetsTheDoorLeadToLevel19()
        {
            Run(() =>
            {
                InputManager.ControlMethod = ControlMethod.Keyboard;
                var level = new IntroLevel();
                SceneManager.SwitchTo(level);
                var player = Get<PlayerCharacter>(level, "player");
                Step(0.5);

                // Buddi stays put while the lights are on.
                player.GoTo(110, 487);
                Step(0.1);
                Assert.False(Get<bool>(level, "buddiTaken"));

                // A jump while walking gets a sideways push.
                Hold(Keys.Right);
                Step(0.1);
                float x = player.Location.X;
                Hold(Keys.Space);
                Step(1 / 60.0);
                Release(Keys.Space);
                Assert.True(player.Location.X - x > 6);

                // Past x 600 the collapse freezes the player until the lights go out.
                StepUntil(() => Get<bool>(level, "playerIsFrozen"), 5);
                x = player.Location.X;
                Step(1);
                // Right is still held here, so an exactly unchanged X shows the freeze and not a
                // lack of input.
                Assert.Equal(x, player.Location.X);
                Assert.False(Get<bool>(level, "lightsOff"));
                StepUntil(() => Get<bool>(level, "lightsOff"), 2);
                // Once it is dark, the held Right walks the player on to x 660, the spot used for
                // the door below.
                StepUntil(() => player.Location.X >= 660, 1);
                Release(Keys.Right);
                Step(0.1);

                // The lamp follows the mouse.
                Mouse.SetPosition((int)player.HeadLocation.X - 200, (int)player.HeadLocation.Y - 200);
                Step(1 / 60.0);
                var lamp = Get<Vector2>(level, "lampDirection");
                // The mouse is at screen offset (-200, -200) from the head, and for that offset
                // the test expects negative X and positive Y.
                Assert.True(lamp.X < 0 && lamp.Y > 0);

                // The door refuses without Buddi, shows the arrow, and the press does not jump.
                float y = player.Location.Y;
                Tap(Keys.Space);
                Assert.True(Get<HelperArrow>(level, "arrow").Visible);
                // Tap has stepped two frames, so an unchanged Y shows that Space went to the door
                // and not to a jump.
                Assert.Equal(y, player.Location.Y);
                Assert.Same(level, Scene);

                // Back at the start spot, now in the dark, Buddi is taken, unlike the same visit
                // while the lights were on.
                player.GoTo(110, 487);
                Step(0.1);
                Assert.True(Get<bool>(level, "buddiTaken"));

                player.GoTo(660, 487);
                Step(0.1);
                Tap(Keys.Space);
                StepUntil(() => Scene is Level19Scene, 1);
            });
        }

        [Fact]
        public void Level19WarnsKillsRestartsAndItsDoorLeadsToLevel18()
        {
            Run(() =>
            {
                InputManager.ControlMethod = ControlMethod.Gamepad;
                InputManager.PlayerIndex = PlayerIndex.One;
                var level = new Level19Scene();
                SceneManager.SwitchTo(level);
                var player = Get<PlayerCharacter>(level, "player");
                var buddi = Get<Buddi>(level, "buddi");
                Step(0.3);

                // Walking right on the pad reaches the spikes' alert zone; a jump clears them.
                PadButton(PlayerIndex.One, PadDPadRight, true);
                StepUntil(() => Get<AlertBubble>(buddi, "alert") != null, 3);
                Assert.Equal(TrapType.Spike, Get<TrapType>(Get<AlertBubble>(buddi, "alert"), "trapType"));
                PadButton(PlayerIndex.One, PadA, true);
                Step(1 / 60.0);
                PadButton(PlayerIndex.One, PadA, false);
                StepUntil(() => !player.Falling, 1);
                PadButton(PlayerIndex.One, PadDPadRight, false);
                Assert.True(player.Location.X > 473);
                Assert.Same(level, Scene);

                // The mudslide's alert zone warns of mud, which falls half a second later and kills.
                Step(3);
                // Relies on the mudslide being second in the level's trap list.
                var mud = (MudslideTrap)Get<System.Collections.Generic.List<BaseTrap>>(level, "traps")[1];
                player.GoTo(450, 346);
                Step(0.1);
                Assert.Equal(TrapType.Mudslide, Get<TrapType>(Get<AlertBubble>(buddi, "alert"), "trapType"));
                Assert.False(Get<bool>(mud, "falling"));
                // The fall comes 0.35 to 0.5 s after the 0.1 s step that placed the player.
                Assert.InRange(StepUntil(() => Get<bool>(mud, "falling"), 1), 0.35, 0.5);
                player.GoTo(330, 346);
                // A death brings in a new Level19Scene, so the check looks for a different
                // instance rather than a different type.
                StepUntil(() => Scene is Level19Scene && Scene != level, 1.5);

                // Spikes kill too, and the level starts again.
                level = (Level19Scene)Scene;
                Get<PlayerCharacter>(level, "player").GoTo(420, 502);
                StepUntil(() => Scene != level, 1);
                Assert.IsType<Level19Scene>(Scene);

                level = (Level19Scene)Scene;
                Get<PlayerCharacter>(level, "player").GoTo(600, 190);
                Step(0.1);
                PadButton(PlayerIndex.One, PadA, true);
                Step(1 / 60.0);
                PadButton(PlayerIndex.One, PadA, false);
                // At this door, pad A enters it instead of jumping.
                StepUntil(() => Scene is Level18Scene, 1);
            });
        }

        [Fact]
        public void Level18sDoorLeadsToTheEnding()
        {
            Run(() =>
            {
                InputManager.ControlMethod = ControlMethod.Keyboard;
                var level = new Level18Scene();
                SceneManager.SwitchTo(level);
                Step(0.1);
                Get<PlayerCharacter>(level, "player").GoTo(100, 190);
                Step(0.1);
                Tap(Keys.Space);
                StepUntil(() => Scene is EndingScene, 1);
            });
        }

        [Fact]
        public void EndingStopsTheMusicAndReturnsToTheTitle()
        {
            Run(() =>
            {
                // Music is started first, so Stopped after one ending frame shows that the ending
                // stopped it.
                MusicManager.Play("cave2");
                SceneManager.SwitchTo(new EndingScene());
                Step(1 / 60.0);
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                Assert.InRange(StepUntil(() => Scene is TitleScene, 8), 6.4, 6.6);
            });
        }
    }
}
