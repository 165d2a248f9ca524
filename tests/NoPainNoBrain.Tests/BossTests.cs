/*
 * Drives the four boss fights, the chapter dialog that follows a fight, and the finale, through
 * the shared GameFixture and the Stage helper. Every check runs inside game.Do or inside a
 * FramesUntil condition, so it reads Core on the game's own thread between frames. FramesUntil
 * tests its condition before each frame, so a wait that is already met costs no frame. Stage
 * indices go in through Core.GlobalVariable, and each test also reads that value back to see where
 * the game hands over next.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using NoPainNoBrain.Characters;
using NoPainNoBrain.Source;
using Ultima;
using Ultima.Characters;
using Ultima.Manager;
using Xunit;

namespace NoPainNoBrain.Tests
{
    [Collection("game")]
    public class BossTests
    {
        readonly GameFixture game;
        readonly Stage stage;

        public BossTests(GameFixture game) { this.game = game; stage = new Stage(game); }

        /// <summary>
        /// Strikes the boss each frame, through its own GetHit, until it falls. Jack is kept alive
        /// and away from the arena's edges, where some bosses never tire.
        /// </summary>
        void Beat(EnemyChar boss)
        {
            // The 9000-frame cap is 150 s of game time at 1/60 s a frame. The condition runs
            // before every frame, so the boss takes one blow per frame.
            Assert.True(game.FramesUntil(() =>
            {
                Jack jack = stage.Jack;
                int left = stage.Play.Level.Left, right = stage.Play.Level.Right;
                // Topping Jack up whenever he falls below 5 HP keeps the boss's own attacks from
                // ending the fight in a death restart.
                if (jack.HP < 5) jack.HP = 10;
                // Within 130 px of either edge, Jack is moved to the middle of the level at Y 125,
                // the height where the other tests find him standing.
                if (jack.Transformation.Position.X < left + 130 || jack.Transformation.Position.X > right - 130)
                    jack.Transformation.Position = new Vector2((left + right) / 2, 125);
                // InCollision is cleared before each GetHit, as Stage.KillEnemies also does, and a
                // boss at 0 HP is not struck again.
                if (boss.HP > 0) { boss.InCollision = false; boss.GetHit(jack); }
                return boss.HP <= 0;
            }, 9000));
        }

        /// <summary>
        /// Indices 2, 5, 8 and 11 are the boss stages, and EveryStageCanBeCrossedToTheNext leaves
        /// them out.
        /// </summary>
        [Theory]
        [InlineData(2)]
        [InlineData(5)]
        [InlineData(8)]
        [InlineData(11)]
        public void EachBossStrikesFallsToTheCutInAndHandsOverToTheChapterDialog(int index)
        {
            stage.EnterPlaying(index);
            EnemyChar boss = null;
            // Once the stage is playing, the boss is the first enemy in the list.
            game.Do(() => boss = Core.EntityManager.Enemy[0]);
            // Jack walks up to the boss.
            game.Hold(Stage.Right, true);
            // Jack walks right until he is within 150 px of the boss or 300 frames pass. The walk
            // itself is not asserted; only the hit that follows is.
            game.FramesUntil(() => System.Math.Abs(boss.Transformation.Position.X - stage.Jack.Transformation.Position.X) < 150, 300);
            game.Hold(Stage.Right, false);
            Assert.True(game.FramesUntil(() => stage.Jack.HP < 10, 3000));

            // Jack starts at full health, because Beat tops him up only when he is below 5.
            game.Do(() => stage.Jack.HP = 10);
            Beat(boss);
            // The boss's fall must switch the stage to BossEnd within 10 frames and turn on
            // Rallenty, the slow motion of the cut-in. The dialog then leaves GlobalVariable one
            // past the boss stage, so stage 2 leaves 3.
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.BossEnd, 10));
            game.Do(() => Assert.True(Core.EntityManager.Rallenty));
            Assert.True(game.FramesUntil(() => Core.StateManager.CurrentState.Name == "dialog", 1000));
            game.Do(() => Assert.Equal(index + 1, Core.GlobalVariable));
        }

        [Fact]
        public void DyingInABossArenaRevivesTheBossAtThreeHundred()
        {
            stage.EnterPlaying(2);
            EnemyChar boss = null;
            // Both changes land in one step, so Jack dies while the boss still has 1 HP. The
            // restart must then reuse the same boss object, set back at X 300 with its HP raised
            // again.
            game.Do(() => { boss = Core.EntityManager.Enemy[0]; boss.HP = 1; stage.Jack.HP = 0; });
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.FadingIn, 400));
            game.Do(() =>
            {
                Assert.Same(boss, Core.EntityManager.Enemy[0]);
                Assert.Equal(300, boss.Transformation.Position.X);
                Assert.True(boss.HP > 1);
            });
        }

        [Fact]
        public void TheChapterDialogStepsWithAAndStartFadesItOutToTheNextStage()
        {
            // GlobalVariable is set to 6 before the dialog starts, and Start must later enter
            // stage 6. The 170 frames let the fade-in end so that A and Start are taken.
            game.Do(() => { Core.InputManager.AddAllPlayers(); Core.GlobalVariable = 6; Core.StateManager.ChangeState("dialog"); });
            // A and Start take effect once the fade-in has ended.
            game.Frames(170);
            int step = 0, sounds = 0;
            int Step() => GameFixture.Field<int>(Core.StateManager.CurrentState, "currentDialog") * 10 + GameFixture.Field<int>(Core.StateManager.CurrentState, "currentIndex");
            game.Do(() => { step = Step(); sounds = Core.AudioManager.Effects.Count; });

            game.Press(() => Core.InputManager.A_Pushed);
            game.Do(() => Assert.NotEqual(step, Step()));
            game.Do(() => Assert.Equal(sounds + 1, Core.AudioManager.Effects.Count));

            game.Press(() => Core.InputManager.Start_Pushed);
            Assert.True(game.FramesUntil(() => Core.StateManager.CurrentState.Name == "game", 200));
            game.Do(() => Assert.Equal(6, stage.Index));
        }

        [Fact]
        public void LeavingTheLastStagePlaysTheFinaleBackToTheStartScreen()
        {
            // Crossing stage 13 hands over to the finale instead of a next stage, with
            // GlobalVariable back at 0.
            stage.EnterPlaying(13);
            stage.Cross();
            Assert.Equal("finale", game.State);
            game.Do(() => Assert.Equal(0, Core.GlobalVariable));

            // The hug and the credits each fade in from the black the last fade-out left.
            Assert.True(game.FramesUntil(() => GameFixture.Field<FinalState>(Core.StateManager.CurrentState, "state") == FinalState.Hug, 3000));
            // Each FinalState switch is checked at the moment it happens, so the fade panel must
            // already be running a fade into that scene. The start screen must follow within 5000
            // frames.
            game.Do(() => Assert.NotEqual(FadeState.None, GameFixture.Field<FadeState>(Core.FadePanel, "state")));
            Assert.True(game.FramesUntil(() => GameFixture.Field<FinalState>(Core.StateManager.CurrentState, "state") == FinalState.Credits, 1000));
            game.Do(() => Assert.NotEqual(FadeState.None, GameFixture.Field<FadeState>(Core.FadePanel, "state")));
            Assert.True(game.FramesUntil(() => Core.StateManager.CurrentState.Name == "start_screen", 5000));
        }
    }
}
