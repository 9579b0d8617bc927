/*
 * Checks single rules that the stage tests rely on, one rule per test, mostly inside the shared
 * game through Run. The sound test reads SoundManager's private lastPlayed map by reflection. The
 * mudslide test builds a trap directly and drives it with hand-made GameTime values, without a
 * scene or the game thread.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using LD20_Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static LD20_Game.Tests.GameDriver;

namespace LD20_Game.Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void ASecondTransitionDuringAFadeIsDropped()
        {
            Run(() =>
            {
                SceneManager.SwitchTo(new ControllerAlertScreen());
                Step(0.1);
                // The second call comes before any frame, while the first fade has begun. After
                // 0.6 s the title is current, not the ending.
                SceneManager.TransitionTo(new TitleScene());
                SceneManager.TransitionTo(new EndingScene());
                Step(0.6);
                Assert.IsType<TitleScene>(Scene);
            });
        }

        [Fact]
        public void ASoundDoesNotReplayWithinItsGap()
        {
            Run(() =>
            {
                var lastPlayed = (Dictionary<string, DateTime>)typeof(SoundManager)
                    .GetField("lastPlayed", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // lastPlayed holds wall-clock DateTime values, so the gap is waited out with real
                // sleeps. The test expects the gap to be under 50 ms yet longer than two
                // back-to-back calls take.
                Thread.Sleep(50);
                SoundManager.Play("tick");
                DateTime played = lastPlayed["tick"];
                SoundManager.Play("tick");
                // An unchanged timestamp means the replay inside the gap was skipped.
                Assert.Equal(played, lastPlayed["tick"]);
                Thread.Sleep(50);
                SoundManager.Play("tick");
                Assert.True(lastPlayed["tick"] > played);
            });
        }

        [Fact]
        public void ThePlayerJumpsFromTheFloorButNotInMidAir()
        {
            Run(() =>
            {
                InputManager.ControlMethod = ControlMethod.Keyboard;
                var level = new Level19Scene();
                SceneManager.SwitchTo(level);
                var player = Get<PlayerCharacter>(level, "player");
                player.GoTo(100, 502);
                Step(0.1);
                Hold(Keys.Space);
                Step(1 / 60.0);
                Release(Keys.Space);
                // From y 502, the first jump frame lifts the player exactly 8 px, to 494.
                Assert.Equal(494, player.Location.Y);
                Step(4 / 60.0);
                float y = player.Location.Y;
                Hold(Keys.Space);
                Step(1 / 60.0);
                Release(Keys.Space);
                // Four frames later the player is in the air, and a second press must raise it by
                // less than 6 px in one frame.
                Assert.True(player.Location.Y - y > -6);
            });
        }

        [Fact]
        public void LaddersHoldClimbAndLetThePlayerDropThroughOntoThem()
        {
            Run(() =>
            {
                InputManager.ControlMethod = ControlMethod.Keyboard;
                var level = new Level19Scene();
                SceneManager.SwitchTo(level);
                var player = Get<PlayerCharacter>(level, "player");

                // On a ladder between floors gravity does not pull; Up climbs.
                player.GoTo(620, 440);
                Step(0.5);
                // Half a second on the ladder at y 440 leaves Y unchanged, so gravity does not
                // pull there.
                Assert.Equal(440, player.Location.Y);
                Hold(Keys.Up);
                Step(0.2);
                Release(Keys.Up);
                Assert.True(player.Location.Y < 420);

                // Down on the floor away from a ladder does nothing.
                player.GoTo(300, 346);
                Hold(Keys.Down);
                Step(0.3);
                Release(Keys.Down);
                Assert.Equal(346, player.Location.Y);

                // Down over a ladder's top drops through the floor onto the ladder, where it hangs.
                player.GoTo(620, 346);
                Step(0.1);
                Hold(Keys.Down);
                Step(0.3);
                Release(Keys.Down);
                Step(1 / 60.0);
                float y = player.Location.Y;
                // The player ends below the floor at y 346 but above 500, on the ladder.
                Assert.InRange(y, 380, 500);
                Step(0.3);
                // A further 0.3 s with no key held leaves Y fixed, so the player hangs on the
                // ladder.
                Assert.Equal(y, player.Location.Y);
            });
        }

        [Fact]
        public void BuddiWarnsAgainOnlyAfterThreeSeconds()
        {
            Run(() =>
            {
                var level = new Level19Scene();
                SceneManager.SwitchTo(level);
                var buddi = Get<Buddi>(level, "buddi");
                Get<PlayerCharacter>(level, "player").GoTo(320, 502);
                Step(1 / 60.0);
                var first = Get<AlertBubble>(buddi, "alert");
                Assert.NotNull(first);
                // At about 2.92 s the same bubble is still the alert. At about 3.12 s a new one
                // has replaced it.
                Step(2.9);
                Assert.Same(first, Get<AlertBubble>(buddi, "alert"));
                Step(0.2);
                Assert.NotNull(Get<AlertBubble>(buddi, "alert"));
                Assert.NotSame(first, Get<AlertBubble>(buddi, "alert"));
            });
        }

        [Fact]
        public void AMudslideKeepsItsCountdownWhenTriggeredAgain()
        {
            var mud = new MudslideTrap(310, 263);
            mud.Activate(new GameTime(TimeSpan.FromSeconds(10), TimeSpan.Zero));
            mud.Activate(new GameTime(TimeSpan.FromSeconds(10.4), TimeSpan.Zero));
            // Update comes 0.55 s after the first Activate but only 0.15 s after the second. A
            // FatalArea with Max.Y above 0 shows that the countdown kept running from 10 s.
            mud.Update(new GameTime(TimeSpan.FromSeconds(10.55), TimeSpan.Zero));
            Assert.True(mud.FatalArea.Max.Y > 0);
        }
    }
}
