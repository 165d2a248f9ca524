/*
 * Plays the stages through the real pad and the game's own state machine. Stage starts a stage by
 * setting Core.GlobalVariable and changing to the game state, then reads the playing state's
 * private SubState, LevelIndex and Scene by reflection. Where walking there would only cost
 * frames, it moves Jack, the camera and enemies directly. StageTests uses it to check Jack's
 * moves, items, hordes, each kind of enemy, death, the pause screen and crossing every stage
 * without a boss. Frame caps bound each wait, so a stage that stops progressing fails at that step
 * instead of hanging.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NoPainNoBrain.Characters;
using NoPainNoBrain.Source;
using Ultima;
using Ultima.Characters;
using Ultima.EArgs;
using Ultima.Module.Component;
using Xunit;

namespace NoPainNoBrain.Tests
{
    /// <summary>Starts stages as the game does, through GlobalVariable and the "game" state.</summary>
    public class Stage
    {
        // SDL game-controller buttons of the test pad.
        public const int A = 0, B = 1, X = 2, Y = 3, Start = 6, Up = 11, Down = 12, Left = 13, Right = 14;

        readonly GameFixture game;

        public Stage(GameFixture game) { this.game = game; }

        /// <summary>
        /// This is valid only while the current state is the playing state, since the current state
        /// is cast to it.
        /// </summary>
        public NP_GamePlay Play { get { return (NP_GamePlay)Core.StateManager.CurrentState; } }
        /// <summary>
        /// Jack is the player entity of pad One.
        /// </summary>
        public Jack Jack { get { return (Jack)Core.EntityManager.Players[PlayerIndex.One]; } }
        /// <summary>
        /// SubState, LevelIndex and Scene are not public, so they are read through
        /// GameFixture.Field, which also searches base classes.
        /// </summary>
        public SubState SubState { get { return GameFixture.Field<SubState>(Play, "SubState"); } }
        public int Index { get { return GameFixture.Field<int>(Play, "LevelIndex"); } }
        public Scene Scene { get { return GameFixture.Field<Scene>(Play, "Scene"); } }

        public void Enter(int index)
        {
            game.Do(() =>
            {
                // AddAllPlayers lets the test pad drive the stage, and GlobalVariable picks the
                // stage that the game state opens.
                Core.InputManager.AddAllPlayers();
                Core.GlobalVariable = index;
                Core.StateManager.ChangeState("game");
            });
        }

        /// <summary>Enters the stage and steps until the player has control, skipping its cut-scene.</summary>
        public void EnterPlaying(int index)
        {
            // Two frames let the stage begin before Start, which skips the opening cut-scene. The
            // stage is then stepped until it reaches NormalGame, at most 1500 frames.
            Enter(index);
            game.Frames(2);
            game.Press(() => Core.InputManager.Start_Pushed);
            Assert.True(game.FramesUntil(() => Core.StateManager.CurrentState.Name == "game" && SubState == SubState.NormalGame, 1500));
        }

        /// <summary>Holds a pad button for the given frames, then releases it.</summary>
        public void Hold(int button, int frames)
        {
            // The extra frame after the release lets the game see the button up before the next
            // input.
            game.Hold(button, true);
            game.Frames(frames);
            game.Hold(button, false);
            game.Frames(1);
        }

        /// <summary>Places Jack, and the camera with him, on the item's spot: its box must lie wholly inside his.</summary>
        public void PlaceOn(string item)
        {
            game.Do(() =>
            {
                // Jack goes 32 px right of the item's position at Y 125, and the camera takes the
                // same X so he stays on screen. Crouching there is what the tests below use to
                // take the item.
                float x = Core.EntityManager.Item.First(i => i.Name == item).Transformation.Position.X + 32;
                Core.Camera.Position = new Vector2(x, Core.Camera.Position.Y);
                Jack.Transformation.Position = new Vector2(x, 125);
            });
        }

        /// <summary>Kills every live enemy through its own GetHit, as Jack's blows do.</summary>
        public void KillEnemies()
        {
            // Each round strikes every live enemy once and then runs 8 frames. The loop ends when
            // a round finds no enemy left, or after 100 rounds without failing.
            for (int blow = 0; blow < 100; blow++)
            {
                bool any = false;
                game.Do(() =>
                {
                    // The loop walks a copy of the enemy list, so a GetHit that changes the list
                    // does not break it. InCollision is cleared before each blow.
                    foreach (EnemyChar enemy in Core.EntityManager.Enemy.ToList())
                        if (enemy.IsAlive && enemy.HP > 0) { any = true; enemy.InCollision = false; enemy.GetHit(Jack); }
                });
                if (!any) return;
                game.Frames(8);
            }
        }

        /// <summary>Walks Jack to the stage's next point by placing him on it.</summary>
        public Vector2 ReachNextPoint()
        {
            Vector2 point = Vector2.Zero;
            game.Do(() =>
            {
                // Level.Enemy is keyed by point, and its first key is taken as the next point. A
                // cleared point leaves the dictionary, as
                // AHordeHoldsTheCameraUntilItsCountIsKilled checks.
                point = Play.Level.Enemy.Keys.First();
                // Only X moves, so Jack keeps his height; the frame that follows lets the stage
                // react to his new position.
                Jack.Transformation.Position = new Vector2(point.X, Jack.Transformation.Position.Y);
            });
            game.Frames(1);
            return point;
        }

        /// <summary>Crosses the stage point by point, clearing each horde, until it hands over.</summary>
        public void Cross()
        {
            // The starting index tells the final check whether the next stage has been entered.
            int start = 0;
            game.Do(() => start = Index);
            // There are twelve points at most. If one point is left before Jack moves, it is the
            // exit: he is placed on it and the loop ends. Otherwise the point starts a horde, and
            // two points left marks it as the last horde. For example, with three points left the
            // first horde is ordinary, the second is last and must show HordeSpecial with
            // Rallenty, and the third is the exit.
            for (int point = 0; point < 12; point++)
            {
                bool exit = false;
                game.Do(() => exit = Play.Level.Enemy.Count == 1);
                ReachNextPoint();
                if (exit) break;
                Assert.True(game.FramesUntil(() => SubState == SubState.Horde, 400));
                bool last = false;
                game.Do(() => last = Play.Level.Enemy.Count == 2);
                KillEnemies();
                // Clearing the last horde plays the slow-motion cut-in.
                if (last) Assert.True(game.FramesUntil(() => SubState == SubState.HordeSpecial && Core.EntityManager.Rallenty, 10));
                Assert.True(game.FramesUntil(() => SubState == SubState.NormalGame, 700));
            }
            // After the exit, the game either leaves the game state, as stage 13 does for the
            // finale, or loads stage start + 1 and reaches NormalGame.
            Assert.True(game.FramesUntil(() => Core.StateManager.CurrentState.Name != "game" || (Index == start + 1 && SubState == SubState.NormalGame), 1500));
        }
    }

    [Collection("game")]
    public class StageTests
    {
        readonly GameFixture game;
        readonly Stage stage;

        public StageTests(GameFixture game) { this.game = game; stage = new Stage(game); }

        [Fact]
        public void NewGameDrivesTheTruckInPlaysTheSceneAndWalksJackOff()
        {
            // Going through the menu with GlobalVariable at 0 starts stage 0 with its scene
            // running, and Start after 60 frames ends the scene within 600.
            game.Do(() => { Core.InputManager.AddAllPlayers(); Core.GlobalVariable = 0; Core.StateManager.ChangeState("menu"); });
            game.Press(() => Core.InputManager.A_Pushed);
            Assert.True(game.FramesUntil(() => Core.StateManager.CurrentState.Name == "game", 200));
            game.Do(() => Assert.Equal(0, stage.Index));
            game.Do(() => Assert.True(stage.Scene.IsActive));

            game.Frames(60);
            game.Press(() => Core.InputManager.Start_Pushed);
            Assert.True(game.FramesUntil(() => !stage.Scene.IsActive, 600));

            float truck = 0;
            // ForeGrounds[2] is the truck of the opening. Its X is taken after the scene and must
            // have grown by StartDialog, with Jack past X 250 and not yet active.
            game.Do(() => truck = stage.Play.Level.ForeGrounds[2].Transformation.Position.X);
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.StartDialog, 1200));
            game.Do(() =>
            {
                Assert.True(stage.Play.Level.ForeGrounds[2].Transformation.Position.X > truck);
                Assert.True(stage.Jack.Transformation.Position.X > 250);
                Assert.False(stage.Jack.IsActive);
            });

            // StartDialog must still hold after 150 more frames and end within 60 frames after
            // that, handing Jack control.
            game.Frames(150);
            game.Do(() => Assert.Equal(SubState.StartDialog, stage.SubState));
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.NormalGame, 60));
            game.Do(() => Assert.True(stage.Jack.IsActive && stage.Jack.IsControlled));
        }

        [Fact]
        public void ThePadWalksTurnsCrouchesJumpsAndStrikes()
        {
            stage.EnterPlaying(1);
            float x = 0;
            game.Do(() => x = stage.Jack.Transformation.Position.X);

            // Holding Right for 30 frames must show walk. Two frames after the release, Jack must
            // be right of where he started.
            game.Hold(Stage.Right, true);
            game.Frames(30);
            game.Do(() => Assert.Equal("walk", stage.Jack.CurrentAnimation));
            game.Hold(Stage.Right, false);
            game.Frames(2);
            game.Do(() => Assert.True(stage.Jack.Transformation.Position.X > x));

            // Ten frames of Left turn Jack, which shows as a horizontal flip.
            stage.Hold(Stage.Left, 10);
            game.Do(() => Assert.Equal(SpriteEffects.FlipHorizontally, stage.Jack.Transformation.Effects));

            // Down held for 5 frames must show crouch, and 30 frames pass before the punches.
            game.Hold(Stage.Down, true);
            game.Frames(5);
            game.Do(() => Assert.Equal("crouch", stage.Jack.CurrentAnimation));
            game.Hold(Stage.Down, false);
            game.Frames(30);

            // X punches, and the private combo flag must open within 30 frames; a second X then
            // leads to punch2. Sixty frames pass before the jump.
            stage.Hold(Stage.X, 2);
            game.Do(() => Assert.Equal("punch", stage.Jack.CurrentAnimation));
            Assert.True(game.FramesUntil(() => GameFixture.Field<bool>(stage.Jack, "combo"), 30));
            stage.Hold(Stage.X, 2);
            Assert.True(game.FramesUntil(() => stage.Jack.CurrentAnimation == "punch2", 60));
            game.Frames(60);

            // A jumps, and 8 frames into the jump X gives a kick. Jack must then land back at idle
            // at Y 125, and the kick animation's Duration must be 30 ms.
            stage.Hold(Stage.A, 2);
            game.Do(() => Assert.Equal("jump", stage.Jack.CurrentAnimation));
            game.Frames(8);
            stage.Hold(Stage.X, 2);
            game.Do(() => Assert.Equal("kick", stage.Jack.CurrentAnimation));
            Assert.True(game.FramesUntil(() => stage.Jack.CurrentAnimation == "idle", 120));
            game.Do(() => Assert.Equal(125, stage.Jack.Transformation.Position.Y));
            game.Do(() => Assert.Equal(System.TimeSpan.FromMilliseconds(30), stage.Jack.Animations["kick"].Duration));

            // Y gives the heavy blow, and B gives the roll within 60 frames.
            stage.Hold(Stage.Y, 2);
            game.Do(() => Assert.Equal("heavy", stage.Jack.CurrentAnimation));
            Assert.True(game.FramesUntil(() => stage.Jack.CurrentAnimation == "idle", 120));

            stage.Hold(Stage.B, 2);
            Assert.True(game.FramesUntil(() => stage.Jack.CurrentAnimation == "roll", 60));
        }

        [Fact]
        public void RollingJackTakesNoHit()
        {
            // A zombie made on the spot hits Jack in mid-roll, and his HP must stay at 10.
            stage.EnterPlaying(1);
            stage.Hold(Stage.B, 2);
            Assert.True(game.FramesUntil(() => stage.Jack.CurrentAnimation == "roll", 60));
            game.Do(() =>
            {
                Zombie zombie = new Zombie("zombie1");
                zombie.Initialize();
                zombie.LoadContent();
                stage.Jack.GetHit(zombie);
                Assert.Equal(10, stage.Jack.HP);
            });
        }

        [Fact]
        public void ACrouchPunchDucksTheSwatsShot()
        {
            // Stage index 7 holds exactly one SWAT. With Down held, X gives crouch_punch; the fire
            // animation's start condition is then run by hand, and Jack must keep 10 HP.
            stage.EnterPlaying(7);
            game.Hold(Stage.Down, true);
            game.Frames(5);
            stage.Hold(Stage.X, 2);
            game.Hold(Stage.Down, false);
            game.Do(() =>
            {
                Assert.Equal("crouch_punch", stage.Jack.CurrentAnimation);
                // The SWAT's fire strip raises its shot as the animation raises it.
                EnemyChar swat = Core.EntityManager.Enemy.Single();
                swat.Animations["fire"].OnStartCondition(swat, new AnimationArgs(swat.Name, swat.Animations["fire"]));
                Assert.Equal(10, stage.Jack.HP);
            });
        }

        [Fact]
        public void IdlingFiveSecondsBlinksGo()
        {
            // 250 frames are about 4.2 s of game time, short of five seconds, so Go is not shown
            // yet. The sparkle must start within 120 more frames, by about 6.2 s.
            stage.EnterPlaying(1);
            game.Frames(250);
            game.Do(() => Assert.False(GameFixture.Field<bool>(stage.Play, "gogoDisplay")));
            Assert.True(game.FramesUntil(() => GameFixture.Field<bool>(stage.Play, "gogoSparkle"), 120));
        }

        [Fact]
        public void TheCameraFollowsJackWithinTheStageBounds()
        {
            // Sixty frames of Right must move the camera, and 200 frames of Left must then stop
            // Jack exactly at Level.Left.
            stage.EnterPlaying(1);
            float camera = 0;
            game.Do(() => camera = Core.Camera.Position.X);
            stage.Hold(Stage.Right, 60);
            game.Frames(30);
            game.Do(() => Assert.True(Core.Camera.Position.X > camera));

            stage.Hold(Stage.Left, 200);
            game.Do(() => Assert.Equal(stage.Play.Level.Left, stage.Jack.Transformation.Position.X));
        }

        [Fact]
        public void CrouchingOnAWeaponTakesItWithItsUses()
        {
            // Stage 0 has a pipe. Crouching on it must give the Pipe weapon with 4 uses and remove
            // the item, and Y then swings it as melee.
            stage.EnterPlaying(0);
            stage.PlaceOn("pipe");
            stage.Hold(Stage.Down, 5);
            game.Frames(30);
            game.Do(() =>
            {
                Assert.Equal(WeaponType.Pipe, stage.Jack.Weapon);
                Assert.Equal(4, stage.Jack.Ammo);
                Assert.DoesNotContain(Core.EntityManager.Item, i => i.Name == "pipe");
            });
            stage.Hold(Stage.Y, 2);
            game.Do(() => Assert.Equal("melee", stage.Jack.CurrentAnimation));
        }

        [Fact]
        public void HealingNeverPassesTen()
        {
            // Starting at 9 HP, the hamburger must leave Jack at exactly 10 and the item list
            // empty.
            stage.EnterPlaying(1);
            game.Do(() => stage.Jack.HP = 9);
            stage.PlaceOn("hamburger");
            stage.Hold(Stage.Down, 5);
            game.Do(() => Assert.Equal(10, stage.Jack.HP));
            game.Do(() => Assert.Empty(Core.EntityManager.Item));
        }

        [Fact]
        public void AHordeHoldsTheCameraUntilItsCountIsKilled()
        {
            // Reaching the first point of stage 0 must start HordeDialog within 5 frames with the
            // camera blocked, then Horde within 400. The horde's one zombie must appear 200 to 220
            // px right of the camera.
            stage.EnterPlaying(0);
            Vector2 point = stage.ReachNextPoint();
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.HordeDialog, 5));
            game.Do(() => Assert.True(GameFixture.Field<bool>(stage.Play, "BlockCamera")));
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.Horde, 400));
            game.Do(() =>
            {
                EnemyChar zombie = Core.EntityManager.Enemy.Single();
                Assert.InRange(zombie.Transformation.Position.X, Core.Camera.Position.X + 200, Core.Camera.Position.X + 220);
            });

            // Killing the zombie ends the horde: HordeEnd within 10 frames, NormalGame within 400,
            // and the point leaves Level.Enemy.
            stage.KillEnemies();
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.HordeEnd, 10));
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.NormalGame, 400));
            game.Do(() => Assert.DoesNotContain(point, stage.Play.Level.Enemy.Keys));

            // The next horde counts two kills: one is not enough.
            stage.ReachNextPoint();
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.Horde, 400));
            // Three GetHit calls on the first enemy, without clearing InCollision, must leave it
            // not alive or at 0 HP. The horde must stay on, because it needs a second kill.
            game.Do(() => { EnemyChar first = Core.EntityManager.Enemy[0]; first.GetHit(stage.Jack); first.GetHit(stage.Jack); first.GetHit(stage.Jack); });
            game.Frames(10);
            game.Do(() => Assert.False(Core.EntityManager.Enemy[0].IsAlive && Core.EntityManager.Enemy[0].HP > 0));
            game.Do(() => Assert.Equal(SubState.Horde, stage.SubState));
        }

        [Theory]
        [InlineData("zombie1")]
        [InlineData("fatzombie1")]
        [InlineData("bigzombie1")]
        [InlineData("dog")]
        [InlineData("swat")]
        public void EnemiesComeToJackStrikeAndDieCounted(string name)
        {
            // The SWAT waits in stage 8; the others come in hordes, here set down as a horde sets them.
            stage.EnterPlaying(name == "swat" ? 7 : 1);
            EnemyChar enemy = null;
            float distance = 0;
            game.Do(() =>
            {
                if (name == "swat") enemy = Core.EntityManager.Enemy.Single();
                else
                {
                    // Each name picks a class: zombie names take Zombie, fat names Fatty, dog
                    // takes Dog, and any other name, here bigzombie1, takes Muslce(1). The enemy
                    // is placed 220 px right of the camera at Y 125 and added to the list.
                    enemy = name.StartsWith("zombie") ? new Zombie(name) : name.StartsWith("fat") ? new Fatty(name) : name == "dog" ? new Dog() : (EnemyChar)new Muslce(1);
                    enemy.Initialize();
                    enemy.LoadContent();
                    enemy.Transformation.Position = new Vector2(Core.Camera.Position.X + 220, 125);
                    Core.EntityManager.Enemy.Add(enemy);
                }
                // The starting gap is the baseline that the approach check below measures against.
                distance = System.Math.Abs(enemy.Transformation.Position.X - stage.Jack.Transformation.Position.X);
            });

            if (name == "swat")
            {
                // The SWAT slides down its rope once Jack comes within 150 px.
                game.Hold(Stage.Right, true);
                // This gap is signed because the SWAT stands to Jack's right; Jack walks until the
                // SWAT is less than 140 px away.
                Assert.True(game.FramesUntil(() => enemy.Transformation.Position.X - stage.Jack.Transformation.Position.X < 140, 300));
                game.Hold(Stage.Right, false);
            }
            else
            {
                // Any other enemy must close the gap by 20 px within 600 frames. After that, every
                // kind must hurt Jack within 2000 frames.
                Assert.True(game.FramesUntil(() => System.Math.Abs(enemy.Transformation.Position.X - stage.Jack.Transformation.Position.X) < distance - 20, 600));
            }
            Assert.True(game.FramesUntil(() => stage.Jack.HP < 10, 2000));

            // Each kill counts toward the horde, but the dog's and the SWAT's: no horde counts them.
            game.Do(() => Core.EntityManager.Killed = 0);
            // Killed is zeroed first, so it counts only this kill: 1 for the horde kinds and 0 for
            // the dog and the SWAT.
            stage.KillEnemies();
            game.Do(() => Assert.Equal(name == "dog" || name == "swat" ? 0 : 1, Core.EntityManager.Killed));
            // The enemy must then be dead or at 0 HP within 200 frames.
            Assert.True(game.FramesUntil(() => !enemy.IsAlive || enemy.HP <= 0, 200));
        }

        [Fact]
        public void DeathRestartsTheSameStageWithFullHealth()
        {
            stage.EnterPlaying(0);
            // At zero HP the stage must switch to RestartLevel within 5 frames, with Jack in
            // backdown. Once the stage is fading in, stage 0 is reloaded with 10 HP, the truck
            // back at X -630 and the pipe laid out again.
            game.Do(() => stage.Jack.HP = 0);
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.RestartLevel, 5));
            game.Do(() => Assert.Equal("backdown", stage.Jack.CurrentAnimation));
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.FadingIn, 400));
            game.Do(() =>
            {
                Assert.Equal(0, stage.Index);
                Assert.Equal(10, stage.Jack.HP);
                Assert.Equal(-630, stage.Play.Level.ForeGrounds[2].Transformation.Position.X);
                Assert.Contains(Core.EntityManager.Item, i => i.Name == "pipe");
            });
            // Control returns within 1200 frames.
            Assert.True(game.FramesUntil(() => stage.SubState == SubState.NormalGame, 1200));
        }

        [Fact]
        public void StartPausesIntoTheOsdAndBackToTheMainMenuStartsOver()
        {
            stage.EnterPlaying(1);
            // Start pauses both the playing state and Core.Pause. Twenty frames of Right must
            // leave Jack where he was, and a second Start resumes play.
            game.Press(() => Core.InputManager.Start_Pushed);
            game.Do(() => Assert.True(stage.Play.IsPaused && Core.Pause));
            float x = 0;
            game.Do(() => x = stage.Jack.Transformation.Position.X);
            stage.Hold(Stage.Right, 20);
            game.Do(() => Assert.Equal(x, stage.Jack.Transformation.Position.X));

            game.Press(() => Core.InputManager.Start_Pushed);
            game.Do(() => Assert.False(stage.Play.IsPaused || Core.Pause));

            // In the pause screen, Down and Right step the second entry, Music, to 60, which
            // assumes it starts at 50. Left puts it back before Up and A on the first entry resume
            // play.
            game.Press(() => Core.InputManager.Start_Pushed);
            game.Press(() => Core.InputManager.DOWN_Pushed);
            game.Press(() => Core.InputManager.RIGHT_Pushed);
            game.Do(() => Assert.Equal(60, Core.Configurations["Music"]));
            game.Press(() => Core.InputManager.LEFT_Pushed);
            game.Press(() => Core.InputManager.UP_Pushed);
            game.Press(() => Core.InputManager.A_Pushed);
            game.Do(() => Assert.False(stage.Play.IsPaused || Core.Pause));

            // The fourth entry of the pause screen, three Downs away, returns to the menu and
            // resets GlobalVariable to 0.
            game.Press(() => Core.InputManager.Start_Pushed);
            for (int i = 0; i < 3; i++) game.Press(() => Core.InputManager.DOWN_Pushed);
            game.Press(() => Core.InputManager.A_Pushed);
            Assert.Equal("menu", game.State);
            game.Do(() => Assert.Equal(0, Core.GlobalVariable));
        }

        /// <summary>
        /// Boss stages 2, 5, 8 and 11 are played in BossTests instead. Stage 13 ends in the finale,
        /// which Cross accepts as leaving the game state.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(6)]
        [InlineData(7)]
        [InlineData(9)]
        [InlineData(10)]
        [InlineData(12)]
        [InlineData(13)]
        public void EveryStageCanBeCrossedToTheNext(int index)
        {
            stage.EnterPlaying(index);
            stage.Cross();
        }
    }
}
