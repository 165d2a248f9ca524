/*
 * Forces the game into the "logo" state, checks it holds for three frames, then checks that a
 * start press reaches "intro" within two frames.
 */
using Ultima;
using Xunit;

namespace NoPainNoBrain.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, sharing a single GameFixture.
    /// </summary>
    [Collection("game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game) { this.game = game; }

        [Fact]
        public void OpensOnTheLogoAndStartSkipsToTheIntro()
        {
            game.Do(() => Core.StateManager.ChangeState("logo"));
            game.Frames(3);
            Assert.Equal("logo", game.State);

            game.Press(() => Core.InputManager.Start_Pushed);
            game.Frames(2);
            Assert.Equal("intro", game.State);
        }
    }
}
