/*
 * Exercises the front end: the logo and slide shows, the start screen, and the main menu with its
 * options, credits, buy and exit screens. It also covers the background music, the fade panel and
 * the pad input layer. Presses are raised directly on InputManager's events through game.Press, so
 * a screen's reaction can be asserted at once, while waits for fades and timed changes step frames
 * with FramesUntil. The game's exit requests are counted and cancelled so the shared game keeps
 * running. Tests that change shared state, such as the controlling players, the volumes or the
 * trial flag, set it back before they end.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Ultima;
using Ultima.EArgs;
using Ultima.Elements;
using Ultima.Manager;
using Ultima.Module;
using Xunit;

namespace NoPainNoBrain.Tests
{
    [Collection("game")]
    public class FrontEndTests : System.IDisposable
    {
        readonly GameFixture game;
        /// <summary>
        /// Counts the exit requests seen by this test. xUnit builds a fresh instance for each test,
        /// so every test starts at 0.
        /// </summary>
        int exits;

        /// <summary>
        /// Subscribing here and unsubscribing in Dispose keeps each test's counter from seeing
        /// another test's exits.
        /// </summary>
        public FrontEndTests(GameFixture game) { this.game = game; game.Game.Exiting += CountExit; }

        T MenuField<T>(string name)
        {
            T value = default(T);
            // The read goes through Do, so the menu state's private field is taken on the game's
            // thread between frames and not while a frame is running.
            game.Do(() => value = GameFixture.Field<T>(Core.StateManager.CurrentState, name));
            return value;
        }

        string Menu { get { return MenuField<string>("currentMenu"); } }

        void EnterMenu()
        {
            // AddAllPlayers lets pad One's presses reach the menu, and the two frames run the menu
            // before the first press arrives.
            game.Do(() => { Core.InputManager.AddAllPlayers(); Core.StateManager.ChangeState("menu"); });
            game.Frames(2);
        }

        /// <summary>Counts the game's exit requests, cancelling each so the shared game goes on.</summary>
        void CountExit(object sender, ExitingEventArgs e) { exits++; e.Cancel = true; }

        public void Dispose() { game.Game.Exiting -= CountExit; }

        [Fact]
        public void SlidesFadeOnTheirOwnAndStartSkipsThemToTheStartScreen()
        {
            game.Do(() => Core.StateManager.ChangeState("logo"));
            // The logo moves on to the intro by itself within 600 frames. Start on the intro
            // switches to the presentation at once, because Press runs the handler synchronously
            // on the game's thread.
            Assert.True(game.FramesUntil(() => Core.StateManager.CurrentState.Name == "intro", 600));

            game.Press(() => Core.InputManager.Start_Pushed);
            Assert.Equal("presentation", game.State);
            game.Frames(2);
            game.Do(() => Assert.Equal(SoundState.Playing, Core.AudioManager.BgMusic.State));

            // Start only begins the slow fade-out; the state changes once it has ended.
            game.Press(() => Core.InputManager.Start_Pushed);
            game.Frames(2);
            Assert.Equal("presentation", game.State);
            Assert.True(game.FramesUntil(() => Core.StateManager.CurrentState.Name == "start_screen", 2000));
            game.Frames(2);
            game.Do(() => Assert.Equal(SoundState.Playing, Core.AudioManager.BgMusic.State));
        }

        [Fact]
        public void StartDoesNotSkipASlideBuiltUnskippable()
        {
            // A SlideShow built with false as its third argument must ignore Start and keep its
            // own state name.
            game.Do(() => { Core.StateManager.AddState(new SlideShow("Ultima", "start_screen", false)); Core.StateManager.ChangeState("Ultima"); });
            game.Frames(2);
            game.Press(() => Core.InputManager.Start_Pushed);
            Assert.Equal("Ultima", game.State);
        }

        [Fact]
        public void StoppedMusicStaysStopped()
        {
            // Play and Stop run in one step, followed by two frames; the updates in those frames
            // must not start the track again.
            game.Do(() => { Core.AudioManager.LoadMusic("corpse"); Core.AudioManager.Play("corpse"); Core.AudioManager.Stop(); });
            game.Frames(2);
            game.Do(() => Assert.Equal(SoundState.Stopped, Core.AudioManager.BgMusic.State));
        }

        [Fact]
        public void BlackScreenDrawsTheFadeOpaque()
        {
            game.Do(() => Core.FadePanel.BlackScreen());
            game.Frames(1);
            game.Do(() =>
            {
                // A one-element array reads back the first texel of the fade texture, and an alpha
                // of 255 means the black screen is fully opaque. StopFade then clears the fade so
                // the next test does not start behind it.
                Color[] fade = new Color[1];
                GameFixture.Field<Texture2D>(Core.FadePanel, "fadingTexture").GetData(fade);
                Assert.NotEqual(FadeState.None, GameFixture.Field<FadeState>(Core.FadePanel, "state"));
                Assert.Equal(255, fade[0].A);
                Core.FadePanel.StopFade();
            });
        }

        [Fact]
        public void ATriggerPushesOnceAsItPassesHalfAndReleasesOnceAsItFallsBack()
        {
            int pushed = 0, released = 0;
            EventHandler<GPadArgs> push = (s, e) => pushed++, release = (s, e) => released++;
            // Axis 4 is the test pad's left trigger. The handlers are added on the game's thread
            // and removed in finally, so a failed assert leaves no counter attached.
            game.Do(() => { Core.InputManager.AddAllPlayers(); Core.InputManager.LTrigger_Pushed += push; Core.InputManager.LTrigger_Released += release; });
            try
            {
                // Squeezed by steps to 0.9, then eased to 0.35 and let go.
                foreach (short value in new short[] { -26000, -10000, 10000, 26000, 16000, -10000, -32768 })
                {
                    // One frame per value lets InputManager compare each frame with the last. The
                    // values rise from -26000 to 26000, ease to 16000, then drop to -10000 and to
                    // -32768, which is released. By 26000 exactly one push and no release must
                    // have fired, and after the drop exactly one release.
                    game.Axis(4, value);
                    game.Frames(1);
                    if (value == 26000) Assert.Equal((1, 0), (pushed, released));
                }
                Assert.Equal((1, 1), (pushed, released));
            }
            finally { game.Do(() => { Core.InputManager.LTrigger_Pushed -= push; Core.InputManager.LTrigger_Released -= release; }); }
        }

        [Fact]
        public void EachPadHandedToTheNextStateTakesASlotOfItsOwnUntilRemoved()
        {
            // Handing pads One and Three to the menu fills the first two slots in that order and
            // leaves the rest null. Removing Three empties its slot without moving the others up,
            // and AddAllPlayers puts every pad back for the tests that follow.
            game.Do(() => Core.StateManager.ChangeState("menu", new List<PlayerIndex> { PlayerIndex.One, PlayerIndex.Three }));
            game.Do(() => Assert.Equal(new PlayerIndex?[] { PlayerIndex.One, PlayerIndex.Three, null, null }, Core.InputManager.ControllingPlayer));

            game.Do(() => Core.InputManager.RemovePlayer(PlayerIndex.Three));
            game.Do(() => Assert.Equal(new PlayerIndex?[] { PlayerIndex.One, null, null, null }, Core.InputManager.ControllingPlayer));
            game.Do(() => Core.InputManager.AddAllPlayers());
        }

        [Fact]
        public void StartOnTheStartScreenGivesThatPadAloneTheMenu()
        {
            game.Do(() => { Core.InputManager.AddAllPlayers(); Core.StateManager.ChangeState("start_screen"); });
            game.Frames(2);

            // Start comes from pad Two only, and the menu must then hold Two alone in the first
            // slot.
            game.Press(() => Core.InputManager.Start_Pushed, PlayerIndex.Two);

            Assert.Equal("menu", game.State);
            game.Do(() => Assert.Equal(new PlayerIndex?[] { PlayerIndex.Two, null, null, null }, Core.InputManager.ControllingPlayer));
            game.Do(() => Core.InputManager.AddAllPlayers());
        }

        [Fact]
        public void UpAndDownMoveWithinTheListWithTheMoveSound()
        {
            EnterMenu();
            int sounds = 0;
            game.Do(() => sounds = Core.AudioManager.Effects.Count);

            // Up at the top entry keeps the selection at 0 and plays nothing, while Down moves to
            // 1 with one sound. Five more Downs would reach 6 but stop at the last entry, 4.
            game.Press(() => Core.InputManager.UP_Pushed);
            Assert.Equal(0, MenuField<ushort>("currentSelected"));
            game.Do(() => Assert.Equal(sounds, Core.AudioManager.Effects.Count));

            game.Press(() => Core.InputManager.DOWN_Pushed);
            Assert.Equal(1, MenuField<ushort>("currentSelected"));
            game.Do(() => Assert.Equal(sounds + 1, Core.AudioManager.Effects.Count));

            for (int i = 0; i < 5; i++) game.Press(() => Core.InputManager.DOWN_Pushed);
            Assert.Equal(4, MenuField<ushort>("currentSelected"));
        }

        [Fact]
        public void AOpensTheSelectedScreenAndBReturnsToMain()
        {
            EnterMenu();
            // Two Downs select entry 2, which A opens as the credits screen; B then returns to
            // main.
            for (int i = 0; i < 2; i++) game.Press(() => Core.InputManager.DOWN_Pushed);

            game.Press(() => Core.InputManager.A_Pushed);
            Assert.Equal("credits", Menu);

            game.Press(() => Core.InputManager.B_Pushed);
            Assert.Equal("main", Menu);
        }

        [Fact]
        public void OptionSlidersStepByTenWithinTheRangeAndSetThePlayingVolume()
        {
            EnterMenu();
            // One Down and A open the options screen. Both volumes are set to 50 and the music is
            // started, so the sliders' effect on the playing track can be read.
            game.Press(() => Core.InputManager.DOWN_Pushed);
            game.Press(() => Core.InputManager.A_Pushed);
            game.Do(() =>
            {
                Core.Configurations["Music"] = 50;
                Core.Configurations["Sfx"] = 50;
                Core.AudioManager.LoadMusic("corpse");
                Core.AudioManager.Play("corpse");
            });

            // Right steps Music from 50 to 60, and the playing track's volume follows as 60 / 100
            // = 0.6.
            game.Press(() => Core.InputManager.RIGHT_Pushed);
            game.Do(() => Assert.Equal(60, Core.Configurations["Music"]));
            game.Do(() => Assert.Equal(0.6f, Core.AudioManager.BgMusic.Volume, 3));

            // Six more steps would make 120, but the slider stops at 100.
            for (int i = 0; i < 6; i++) game.Press(() => Core.InputManager.RIGHT_Pushed);
            game.Do(() => Assert.Equal(100, Core.Configurations["Music"]));

            game.Press(() => Core.InputManager.DOWN_Pushed);
            // Seven Lefts on Sfx would go from 50 to -20, but the slider stops at 0 and Music is
            // left untouched.
            for (int i = 0; i < 7; i++) game.Press(() => Core.InputManager.LEFT_Pushed);
            game.Do(() => Assert.Equal(0, Core.Configurations["Sfx"]));
            game.Do(() => Assert.Equal(100, Core.Configurations["Music"]));

            // With A, the entry below Sfx returns to main. Both volumes go back to 50 because
            // Configurations is shared with later tests.
            game.Press(() => Core.InputManager.DOWN_Pushed);
            game.Press(() => Core.InputManager.A_Pushed);
            Assert.Equal("main", Menu);
            game.Do(() => { Core.Configurations["Music"] = 50; Core.Configurations["Sfx"] = 50; });
        }

        [Fact]
        public void TrialOpensTheBuyScreenWhichBuysNothingAndBackThereExits()
        {
            EnterMenu();
            // In trial mode X opens the buy screen. A and B there change nothing and cause no
            // exit, while Back asks the game to exit once.
            game.Press(() => Core.InputManager.X_Pushed);
            Assert.Equal("buyscreen", Menu);

            game.Press(() => Core.InputManager.A_Pushed);
            game.Press(() => Core.InputManager.B_Pushed);
            game.Frames(2);
            Assert.Equal("buyscreen", Menu);
            Assert.Equal(0, exits);

            game.Press(() => Core.InputManager.Back_Pushed);
            game.Frames(2);
            Assert.Equal(1, exits);
        }

        [Fact]
        public void AFullCopyHasNoBuyScreen()
        {
            // The tests may use IsTrialMode's internal setter. The finally block restores trial
            // mode for the other tests; in a full copy, X leaves the menu on main.
            game.Do(() => Guide.IsTrialMode = false);
            try
            {
                EnterMenu();
                game.Press(() => Core.InputManager.X_Pushed);
                Assert.Equal("main", Menu);
            }
            finally { game.Do(() => Guide.IsTrialMode = true); }
        }

        [Fact]
        public void BackToTheDashboardPlaysTheHeroAwayThenExits()
        {
            EnterMenu();
            // Four Downs select the last entry. A starts the hero's disappear animation first, and
            // the exit request comes later, within 300 frames.
            for (int i = 0; i < 4; i++) game.Press(() => Core.InputManager.DOWN_Pushed);

            game.Press(() => Core.InputManager.A_Pushed);
            game.Frames(1);
            game.Do(() => Assert.Equal("disappear", GameFixture.Field<AnimSprite>(Core.StateManager.CurrentState, "hero").CurrentAnimation));
            Assert.Equal(0, exits);

            Assert.True(game.FramesUntil(() => exits > 0, 300));
        }

        [Fact]
        public void NewGameChangesToTheGameState()
        {
            EnterMenu();
            // A on New Game does not leave the menu at once; the switch to the game state comes
            // within 200 frames.
            game.Press(() => Core.InputManager.A_Pushed);
            Assert.Equal("menu", game.State);

            Assert.True(game.FramesUntil(() => Core.StateManager.CurrentState.Name == "game", 200));
        }
    }
}
