using LD20_Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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
                Assert.InRange(StepUntil(() => Scene is RalsaTraScene, 6), 4.4, 4.7);
                Assert.InRange(StepUntil(() => Scene is TitleScene, 4), 2.9, 3.2);
            });
        }
    }
}
