/*
 * Runs the title screen. Initialize creates two intro backgrounds shifted 200 pixels left, a logo,
 * a single-frame hero sprite, a push-start prompt and a trial banner. LoadContent starts the
 * "corpse" music and a normal-speed fade-in. Draw layers the hero and the second intro image over
 * the base drawing and makes the start prompt blink. When Start is pressed, the "LoadGame" script
 * runs before the base handler, and the screen's next state is "menu".
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using static Ultima.Core;
using Ultima.Elements;
using Ultima.EArgs;
using Ultima.Module;

namespace NoPainNoBrain.Source
{
    public class NP_StartScreen : StartScreen
    {
        AnimSprite hero;

        Sprite start;
        Sprite trial;

        TimeSpan current;

        public NP_StartScreen()
            : base("start_screen", false)
        {
            NextState = "menu";
        }

        public override void Initialize()
        {
            hero = new AnimSprite("hero");
            start = new Sprite("push_start");
            start.Transformation.Position = new Vector2(96 + 48, 180);

            current = TimeSpan.Zero;

            GraphicsElement.Add(new Sprite("intro1"));
            // The elements are reached by their order in GraphicsElement: 0 is intro1, 1 is intro2
            // and 2 is the logo.
            GraphicsElement[0].Transformation.Position -= Vector2.UnitX * 200;
            GraphicsElement.Add(new Sprite("intro2"));
            GraphicsElement[1].Transformation.Position -= Vector2.UnitX * 200;
            GraphicsElement.Add(new Sprite("logomenu"));
            GraphicsElement[2].Transformation.Position = new Vector2(25, 31);

            trial = new Sprite("trial");
            trial.Transformation.Position += new Vector2(0, 20);

            Strip idle = new Strip("idle");
            idle.Duration = new TimeSpan(0, 0, 0, 0, 100);
            idle.Size = 64;
            idle.RowIndex = 0;
            idle.FramesCount = 1;
            idle.Loop = true;
            idle.HoldLastFrame = true;
            
            hero.AddAnimation(idle.Name, idle);
            hero.SetIdle("idle");
            
            hero.Transformation.Position = new Vector2(287, 136);
            hero.Transformation.Effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
            hero.Transformation.Size = 64;

            base.Initialize();
        }

        public override void LoadContent()
        {
            AudioManager.LoadMusic("corpse");
            AudioManager.Play("corpse");

            hero.LoadContent();
            start.LoadContent();
            trial.LoadContent();
            
            FadePanel.FadeIn(Ultima.Manager.FadeSpeed.Normal);

            base.LoadContent();
        }

        public override void Update()
        {
            hero.Update();
            base.Update();
        }

        public override void Draw()
        {
            base.Draw();
            hero.Draw();
            GraphicsElement[1].Draw();

            // The blink timer is advanced in Draw, not in Update.
            current += GTime.ElapsedGameTime;

            // The prompt is drawn only while the millisecond part of the running total is 750 or
            // less, so it appears for about three quarters of each second.
            if (current.Milliseconds <= 1000)
            {
                if (current.Milliseconds <= 750)
                {
                    start.Draw();
                }
            }
            else
            {
                current = TimeSpan.Zero;
            }

            // The banner is shown only while the game runs in trial mode.
            if (Guide.IsTrialMode)
                trial.Draw();
        }

        public override void OnStartButton(object sender, GPadArgs e)
        {
            // The "LoadGame" script runs first, and then the base handler takes over the Start
            // press.
            ScriptEngine.Run("LoadGame", "NoPainNoBrain");
            base.OnStartButton(sender, e);
        }
    }
}
