/*
 * Plays the ending: the hero and a second character walk toward each other, a hug animation plays,
 * then credits scroll before control passes to the start screen. The FinalState field decides what
 * Update and Draw handle. The fade panel's FadedOut and FadedIn events advance that field. Update
 * requests fade outs at set points, and onFadeOut moves to the next stage while the screen is
 * dark, then fades back in. Initialize builds every sprite and subscribes the handlers;
 * LoadContent starts the first very slow fade in, whose completion starts the walk.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima.State;
using Ultima.Elements;
using Ultima.EArgs;

namespace NoPainNoBrain.Source
{
    using static Ultima.Core;

    public class NP_Finale : BaseState
    {
        private AnimSprite emily;
        private AnimSprite hero;
        private AnimSprite hugAnimation;
        /// <summary>
        /// Stage of the finale; Update, Draw and both fade handlers branch on it.
        /// </summary>
        private FinalState state;
        private TimeSpan time;
        private Texture2D background;
        private Texture2D hugSplash;
        private Texture2D credits;
        /// <summary>
        /// Vertical draw position of the credits texture; it starts at 40 and decreases as the
        /// credits scroll up.
        /// </summary>
        private float creditsPosition;

        public NP_Finale()
        {
            Name = "finale";
            NextState = "start_screen";
        }

        public override void Initialize()
        {
            time = TimeSpan.Zero;
            state = FinalState.Wait;
            hero = new AnimSprite("Jack");
            emily = new AnimSprite("PNG5");
            hugAnimation = new AnimSprite("finaleAnim");
            hugAnimation.Transformation.Position = new Vector2(0, 20);

            creditsPosition = 40.0f;

            Strip Idle = new Strip("idle");
            Idle.Duration = TimeSpan.FromMilliseconds(250f);
            Idle.Size = 64;
            Idle.RowIndex = 0;
            Idle.FramesCount = 4;
            Idle.Loop = true;
            hero.AddAnimation(Idle.Name, Idle);
            hero.SetIdle("idle");
            Strip Run = new Strip("walk");
            Run.Duration = TimeSpan.FromMilliseconds(250f);
            Run.Size = 64;
            Run.RowIndex = 1;
            Run.FramesCount = 6;
            Run.Priority = 1;
            Run.Loop = true;
            // While walk plays, Update applies this strip Movement of 8 along X to the hero each
            // frame.
            Run.Movement = new Vector2(8f, 0.0f);
            hero.AddAnimation(Run.Name, Run);
            hero.Ground = 195f;
            hero.Transformation.Position = new Vector2(93, 161);
            hero.Transformation.Effects = SpriteEffects.None;
            hero.Transformation.Size = 64;

            Strip EmilyIdle = new Strip("idle");
            EmilyIdle.Duration = TimeSpan.FromMilliseconds(250f);
            EmilyIdle.Size = 64;
            EmilyIdle.RowIndex = 0;
            EmilyIdle.FramesCount = 1;
            EmilyIdle.Loop = true;
            emily.AddAnimation(EmilyIdle.Name, EmilyIdle);
            emily.SetIdle("idle");
            Strip EmilyWalk = new Strip("walk");
            EmilyWalk.Duration = TimeSpan.FromMilliseconds(250f);
            EmilyWalk.Size = 64;
            EmilyWalk.RowIndex = 1;
            EmilyWalk.FramesCount = 7;
            EmilyWalk.Priority = 1;
            EmilyWalk.Loop = true;
            EmilyWalk.Movement = new Vector2(8f, 0.0f);
            emily.AddAnimation(EmilyWalk.Name, EmilyWalk);
            emily.Ground = 195f;
            emily.Transformation.Position = new Vector2(380, 161);
            emily.Transformation.Effects = SpriteEffects.FlipHorizontally;
            emily.Transformation.Size = 64;

            Strip hugIdle = new Strip("idle");
            hugIdle.Duration = TimeSpan.FromMilliseconds(100f);
            hugIdle.Size = 400;
            hugIdle.RowIndex = 0;
            hugIdle.FramesCount = 4;
            hugIdle.Loop = true;
            hugAnimation.AddAnimation(hugIdle.Name, hugIdle);
            hugAnimation.SetIdle("idle");

            // Each handler is removed before being added, so running Initialize again leaves one
            // subscription rather than two.
            FadePanel.FadedOut -= new EventHandler<EventArgs>(onFadeOut);
            FadePanel.FadedOut += new EventHandler<EventArgs>(onFadeOut);

            FadePanel.FadedIn -= new EventHandler<EventArgs>(onFadeIn);
            FadePanel.FadedIn += new EventHandler<EventArgs>(onFadeIn);

            GUI.DrawGUI = false;

            AudioManager.LoadMusic("happy");
            AudioManager.Play("happy");

            base.Initialize();
        }

        /// <summary>
        /// Unsubscribes the fade handlers so a disposed finale no longer reacts to fades raised
        /// later.
        /// </summary>
        public override void Dispose()
        {
            FadePanel.FadedOut -= new EventHandler<EventArgs>(onFadeOut);
            FadePanel.FadedIn -= new EventHandler<EventArgs>(onFadeIn);

            base.Dispose();
        }

        public override void LoadContent()
        {
            hero.LoadContent();
            emily.LoadContent();
            hugAnimation.LoadContent();

            background = SharedCManager.Load<Texture2D>("Graphics\\Sprite\\Levels\\15\\stage15layer1");
            hugSplash = SharedCManager.Load<Texture2D>("Graphics\\Sprite\\Levels\\15\\finale");
            credits = SharedCManager.Load<Texture2D>("Graphics\\Sprite\\Levels\\15\\creditstext");

            // This fade in finishes while state is still Wait, so its FadedIn event makes onFadeIn
            // start the walk.
            FadePanel.FadeIn(Ultima.Manager.FadeSpeed.VerySlow);

            base.LoadContent();
        }

        public override void Update()
        {
            if (state == FinalState.Run || state == FinalState.Wait || state == FinalState.WaitHug)
            {
                hero.Update();
                emily.Update();

                // The strip's Movement is divided by the frame time. With Movement 8 and a 16 ms
                // frame, the hero gains 0.5 px in X and the other character loses 0.5 px, so they
                // move toward each other.
                hero.Transformation.Position += hero.Animation.Movement / (float)GTime.ElapsedGameTime.TotalMilliseconds;
                emily.Transformation.Position -= emily.Animation.Movement / (float)GTime.ElapsedGameTime.TotalMilliseconds;

                // The hero starts at X 93, so the fade out begins after it has crossed 62 px.
                // Switching to WaitHug first keeps the request from repeating on later frames.
                if (hero.Transformation.Position.X > 155 && state != FinalState.WaitHug)
                {
                    state = FinalState.WaitHug;
                    FadePanel.FadeOut(Ultima.Manager.FadeSpeed.Normal);
                }
            }

            if (state == FinalState.Hug)
            {
                time += GTime.ElapsedGameTime;

                hugAnimation.Update();

                // After 5 s of hugging a slow fade out begins. It is requested only on the frame
                // that passes 5 s: the fade lasts longer than 5 s, and a new request restarts it.
                if (time >= TimeSpan.FromMilliseconds(5000) && time - GTime.ElapsedGameTime < TimeSpan.FromMilliseconds(5000))
                {
                    FadePanel.FadeOut(Ultima.Manager.FadeSpeed.Slow);
                }
            }

            if (state == FinalState.Credits)
            {
                // The credits start at 40 and fall 0.01 px per ms, so they cover 600 px and reach
                // -560 after about 60 s. Then one slow fade out is requested and the position
                // jumps to -800. That is below -700, so this branch does not request the fade
                // again.
                if (creditsPosition <= -560)
                {
                    if (creditsPosition > -700)
                    {
                        FadePanel.FadeOut(Ultima.Manager.FadeSpeed.Slow);
                        creditsPosition = -800;
                    }
                }
                else
                    creditsPosition -= .01f * GTime.ElapsedGameTime.Milliseconds;
            }

            base.Update();
        }

        public override void Draw()
        {
            if (state == FinalState.Run || state == FinalState.Wait || state == FinalState.WaitHug)
            {
                SpriteBatch.Draw(background, new Vector2(0, 20), Color.White);

                hero.Draw();
                hero.DrawShadow(.8f);

                emily.Draw();
                emily.DrawShadow(.8f);
            }

            // The hug animation is drawn first and the hugSplash texture over it.
            if (state == FinalState.Hug)
            {
                hugAnimation.Draw();
                SpriteBatch.Draw(hugSplash, new Vector2(0, 20), Color.White);
            }

            if (state == FinalState.Credits)
                SpriteBatch.Draw(credits, new Vector2(0, creditsPosition), Color.White);

            base.Draw();
        }

        /// <summary>
        /// Advances the stages on each completed fade out: WaitHug to Hug, Hug to Credits, and
        /// Credits to the NextState set in the constructor. In any other stage the screen is simply
        /// faded back in.
        /// </summary>
        private void onFadeOut(object sender, EventArgs e)
        {
            if (state == FinalState.WaitHug)
            {
                // The new stage is entered while the screen is black and then faded in.
                state = FinalState.Hug;
                FadePanel.FadeIn(Ultima.Manager.FadeSpeed.Slow);
                return;
            }

            if (state == FinalState.Hug)
            {
                state = FinalState.Credits;
                FadePanel.FadeIn(Ultima.Manager.FadeSpeed.Slow);
                return;
            }

            if (state == FinalState.Credits)
            {
                Ultima.Core.StateManager.ChangeState(NextState);
                return;
            }

            FadePanel.FadeIn(Ultima.Manager.FadeSpeed.Slow);
        }

        /// <summary>
        /// A fade in that finishes in Wait starts both walk animations; fade ins in the later
        /// stages do nothing here.
        /// </summary>
        private void onFadeIn(object sender, EventArgs e)
        {
            if (state == FinalState.Wait)
            {
                hero.Play("walk");
                emily.Play("walk");
            }
        }
    }
}
