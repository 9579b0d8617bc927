/*
 * Covers two cases beside the main stages. Start on the fourth pad at the title picks that pad and
 * the gamepad. F2 pressed during a death fade on Level 19 goes back to the notice screen.
 */
using LD20_Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static LD20_Game.Tests.GameDriver;

namespace LD20_Game.Tests
{
    public class SlipTests
    {
        [Fact]
        public void StartOnTheFourthPadChoosesThatPadAndStartsTheIntro()
        {
            Run(() =>
            {
                SceneManager.SwitchTo(new TitleScene());
                Step(0.1);
                // The first PadButton call attaches four virtual pads, so index Four exists.
                PadButton(PlayerIndex.Four, PadStart, true);
                Step(1 / 60.0);
                PadButton(PlayerIndex.Four, PadStart, false);
                Assert.Equal(ControlMethod.Gamepad, InputManager.ControlMethod);
                Assert.Equal(PlayerIndex.Four, InputManager.PlayerIndex);
                StepUntil(() => Scene is IntroLevel, 2);
            });
        }

        [Fact]
        public void F2DuringAFadeRestartsAtTheNotice()
        {
            Run(() =>
            {
                var level = new Level19Scene();
                SceneManager.SwitchTo(level);
                Step(0.1);
                // Standing on the spikes at (420, 502) kills the player and starts the restart
                // fade, which F2 then overrides.
                Get<PlayerCharacter>(level, "player").GoTo(420, 502);
                Step(1 / 60.0);
                Hold(Keys.F2);
                Step(1 / 60.0);
                Release(Keys.F2);
                Step(0.6);
                Assert.IsType<ControllerAlertScreen>(Scene);
            });
        }
    }
}
