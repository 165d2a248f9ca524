/*
 * Runs the opening presentation. Two background sprites and the hero drift left while a story text
 * scrolls up. A press-any-button prompt blinks once the backgrounds have moved far enough, and a
 * trial notice shows in trial mode. When the first background reaches X -200, or when Start is
 * pressed, a very slow fade out begins and the faded flag freezes Update; the finished fade out
 * switches to the start screen. Initialize builds the sprites and subscribes the handlers, and
 * Dispose removes the same ones.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima.State;
using Ultima.Elements;
using Ultima.EArgs;
using static Ultima.Core;
using Microsoft.Xna.Framework.GamerServices;

namespace NoPainNoBrain.Source
{
    public class NP_Intro : BaseState
    {
        AnimSprite hero;
        Sprite story;
        Sprite button;
        /// <summary>
        /// Set once the closing fade out has been requested; it stops Update and keeps a second
        /// request from being made.
        /// </summary>
        bool faded = false;
        bool movehero;

        Sprite trial;
        TimeSpan current;

        public NP_Intro()
        {
            Name = "presentation";
            NextState = "start_screen";
        }

        public override void Initialize()
        {
            faded = false;
            movehero = false;
            current = TimeSpan.Zero;

            hero = new AnimSprite("hero");

            GraphicsElement.Add(new Sprite("intro1"));
            GraphicsElement.Add(new Sprite("intro2"));

            story = new Sprite("story");
            story.Transformation.Position = new Vector2(25, 250);

            button = new Sprite("pressanybutton");
            button.Transformation.Position = new Vector2(155, 195);

            trial = new Sprite("trial");
            trial.Transformation.Position += new Vector2(0, 20);

            // Handlers are removed before being added, so a repeated Initialize does not subscribe
            // them twice.
            FadePanel.FadedOut -= new EventHandler<EventArgs>(onFade);
            FadePanel.FadedOut += new EventHandler<EventArgs>(onFade);

            InputManager.Start_Pushed -= new EventHandler<GPadArgs>(onStart);
            InputManager.Start_Pushed += new EventHandler<GPadArgs>(onStart);

            Strip idle = new Strip("idle");
            idle.Duration = TimeSpan.FromMilliseconds(100f);
            idle.Size = 64;
            idle.RowIndex = 0;
            idle.FramesCount = 1;
            idle.Loop = true;
            idle.HoldLastFrame = true;
            hero.AddAnimation(idle.Name, idle);

            Strip disappear = new Strip("disappear");
            disappear.Duration = TimeSpan.FromMilliseconds(80f);
            disappear.Size = 64;
            disappear.RowIndex = 0;
            disappear.FramesCount = 12;
            disappear.Priority = 2;
            disappear.Loop = false;
            disappear.HoldLastFrame = true;
            disappear.StartCondition = 6;
            disappear.EndCondition = 11;
            disappear.OnStartCondition -= new EventHandler<AnimationArgs>(onMove);
            disappear.OnStartCondition += new EventHandler<AnimationArgs>(onMove);
            disappear.OnEndCondition -= new EventHandler<AnimationArgs>(onFinish);
            disappear.OnEndCondition += new EventHandler<AnimationArgs>(onFinish);
            hero.AddAnimation(disappear.Name, disappear);

            hero.SetIdle("idle");
            hero.Transformation.Position = new Vector2(487, 136);
            hero.Transformation.Effects = SpriteEffects.FlipHorizontally;
            hero.Transformation.Size = 64;

            AudioManager.LoadMusic("intro");
            AudioManager.Play("intro");

            base.Initialize();
        }

        public override void Dispose()
        {
            FadePanel.FadedOut -= new EventHandler<EventArgs>(onFade);
            InputManager.Start_Pushed -= new EventHandler<GPadArgs>(onStart);
            // The disappear strip's handlers are reached through hero.Animations by name, so this
            // relies on the strip added in Initialize.
            hero.Animations["disappear"].OnStartCondition -= new EventHandler<AnimationArgs>(onMove);
            hero.Animations["disappear"].OnEndCondition -= new EventHandler<AnimationArgs>(onFinish);

            base.Dispose();
        }

        public override void LoadContent()
        {
            story.LoadContent();
            hero.LoadContent();
            button.LoadContent();
            trial.LoadContent();

            FadePanel.FadeIn(Ultima.Manager.FadeSpeed.VerySlow);

            base.LoadContent();
        }

        public override void Update()
        {
            if (faded)
                return;

            // The cast to int truncates toward zero, so any X in (-201, -200] counts as arrived. A
            // larger overshoot pins every background to -200. The scroll below then moves them on,
            // for a 16 ms frame to -200.064, which the next frame treats as arrived and starts the
            // fade out.
            if (GraphicsElement[0].Transformation.Position.X <= -200)
            {
                if ((int)GraphicsElement[0].Transformation.Position.X == -200)
                {
                    hero.Update();

                    if (!faded)
                    {
                        FadePanel.FadeOut(Ultima.Manager.FadeSpeed.VerySlow);
                        faded = true;
                    }

                    return;
                }

                // Every background is pinned to X -200.
                foreach (Sprite s in GraphicsElement)
                    s.Transformation.Position = new Vector2(-200, 0);
            }

            // The story rises at 0.012 px per ms, three times the 0.004 px per ms of the
            // backgrounds and hero, so a 16 ms frame lifts it 0.192 px.
            story.Transformation.Position -= Vector2.UnitY * .012f * GTime.ElapsedGameTime.Milliseconds;

            foreach (Sprite s in GraphicsElement)
                s.Transformation.Position -= Vector2.UnitX * .004f * GTime.ElapsedGameTime.Milliseconds;

            hero.Transformation.Position -= Vector2.UnitX * .004f * GTime.ElapsedGameTime.Milliseconds;

            hero.Update();

            base.Update();
        }

        public override void Draw()
        {
            base.Draw();

            hero.Draw();
            GraphicsElement[1].Draw();

            // The prompt appears only after the first background has scrolled to X -134.
            // Milliseconds is the 0–999 part of current, so the cycle repeats each second: the
            // prompt shows from 0 to 750 ms and is hidden for the rest.
            if (GraphicsElement[0].Transformation.Position.X <= -134)
            {
                current += GTime.ElapsedGameTime;

                if (current.Milliseconds <= 1000)
                {
                    if (current.Milliseconds <= 750)
                        button.Draw();
                }
                else current = TimeSpan.Zero;
            }

            story.Draw();
            if (Guide.IsTrialMode)
                trial.Draw();
       }

        /// <summary>
        /// Runs when the closing fade out finishes and changes to the start screen by name.
        /// </summary>
        private void onFade(object sender, EventArgs e)
        {
            StateManager.ChangeState("start_screen");
        }

        private void onMove(object sender, AnimationArgs e)
        {
            movehero = true;
        }

        private void onFinish(object sender, AnimationArgs e)
        {
        }

        /// <summary>
        /// Pressing Start requests the same fade out early; the faded check lets only the first
        /// press do so.
        /// </summary>
        private void onStart(object sender, GPadArgs e)
        {
            if (!faded)
            {
                FadePanel.FadeOut(Ultima.Manager.FadeSpeed.VerySlow);
                faded = true;
            }
        }
    }
}
