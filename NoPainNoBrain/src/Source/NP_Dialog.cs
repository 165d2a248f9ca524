/*
 * Runs a short dialog cutscene between the hero and a level-specific survivor, then switches to
 * the "game" state. Initialize builds both sprites, the per-level line counts and the event hooks.
 * LoadContent loads the level's three balloon textures and starts a fade-in, and only when that
 * fade-in finishes does the A button begin to work. Update shows the first balloon after 1.5 s,
 * then advances one line every 1.5 s through onAPushed, just as an A press does. After the last
 * line, or on Start, onStart fades out once, and the finished fade-out changes state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Ultima;
using Ultima.State;
using Ultima.Elements;
using Manager = Ultima.Manager;
using EventArguments = Ultima.EArgs;

namespace NoPainNoBrain.Source
{
    using static Ultima.Core;

    public class NP_Dialog : BaseState
    {
        AnimSprite survivor;
        AnimSprite hero;

        /// <summary>
        /// Three balloon textures for the current level, indexed by currentDialog 0 to 2; each
        /// holds stacked 19-pixel-tall lines of text.
        /// </summary>
        List<Texture2D> Dialogs;

        /// <summary>
        /// Maps level minus one to the number of lines in each of the three balloons; onAPushed
        /// reads the current balloon's count to decide when to move on.
        /// </summary>
        private Dictionary<int, int[]> dialogsCount;

        /// <summary>
        /// Time since the last line change, compared with toWait in Update for the automatic
        /// advance.
        /// </summary>
        private TimeSpan time;
        private TimeSpan toWait;
        private String gameLevel;

        private Texture2D background, foreground;

        /// <summary>
        /// currentDialog picks the balloon texture and currentIndex the line row within it.
        /// </summary>
        private int currentDialog;
        private int currentIndex;

        /// <summary>
        /// Set once the fade-out starts; after that onAPushed returns at once and onStart does
        /// nothing.
        /// </summary>
        private bool faded;
        private bool showDialog;
        private bool playMusic;

        public NP_Dialog()
        {
            Name = "dialog";
            NextState = "game";
        }

        public override void Initialize()
        {
            time = TimeSpan.Zero;
            toWait = TimeSpan.FromMilliseconds(1500);
            dialogsCount = new Dictionary<int, int[]>();

            Dialogs = new List<Texture2D>();

            // Integer division gives the level, e.g. GlobalVariable 7 gives "2"; it names the
            // survivor sprite here and the texture folder in LoadContent.
            gameLevel = (GlobalVariable / 3).ToString();

            showDialog = false;
            faded = false;
            playMusic = true;

            hero = new AnimSprite("Jack");
            survivor = new AnimSprite("PNG" + gameLevel);

            currentDialog = 0;
            currentIndex = 0;


            /*
             * number of the string corresponds to the level of the game
             * then it is divided into 3 value (each one representing the step that character is going
             * to speak)
             */

            dialogsCount.Add(0, new int[] { 3, 2, 3 });
            // Keys are level minus one, because Update and onAPushed read entry (GlobalVariable /
            // 3) - 1; e.g. level 2 uses {1, 2, 3}: one line in the first balloon, two in the
            // second, three in the third.
            dialogsCount.Add(1, new int[] { 1, 2, 3 });
            dialogsCount.Add(2, new int[] { 2, 2, 6 });
            dialogsCount.Add(3, new int[] { 5, 1, 3 });

            Strip anim = new Strip("idle");
            anim.Duration = new TimeSpan(0, 0, 0, 0, 100);
            anim.Size = 64;
            anim.RowIndex = 0;
            anim.FramesCount = 4;
            anim.Loop = true;
            hero.AddAnimation(anim.Name, anim);
            hero.SetIdle("idle");

            hero.Ground = 186;
            hero.Transformation.Position = new Vector2(180, 151);
            hero.Transformation.Effects = SpriteEffects.None;
            hero.Transformation.Size = 64;

            anim = new Strip("idle");
            anim.Duration = new TimeSpan(0, 0, 0, 0, 100);
            anim.Size = 64;
            anim.RowIndex = 0;
            anim.FramesCount = 1;
            anim.Loop = true;
            survivor.AddAnimation(anim.Name, anim);
            survivor.SetIdle("idle");

            survivor.Ground = 186;
            survivor.Transformation.Position = new Vector2(250, 151);
            // Mirrored relative to the hero, who is drawn unflipped 70 pixels to the left.
            survivor.Transformation.Effects = SpriteEffects.FlipHorizontally;
            survivor.Transformation.Size = 64;

            // Each handler is removed before it is added, so calling Initialize again does not
            // attach it twice and run it twice per event.
            FadePanel.FadedOut -= onFade;
            FadePanel.FadedOut += onFade;
            FadePanel.FadedIn -= onFadeIn;
            FadePanel.FadedIn += onFadeIn;
            InputManager.Start_Pushed -= onStart;
            InputManager.Start_Pushed += onStart;

            AudioManager.LoadMusic("intro");
            AudioManager.LoadSfx("baloon");

            base.Initialize();
        }

        public override void Dispose()
        {
            FadePanel.FadedOut -= onFade;
            // A_Pushed is attached only after the fade-in; removing a handler that was never
            // attached has no effect.
            InputManager.A_Pushed -= onAPushed;
            InputManager.Start_Pushed -= onStart;

            base.Dispose();
        }

        public override void LoadContent()
        {
            hero.LoadContent();
            survivor.LoadContent();

            gameLevel = (GlobalVariable / 3).ToString();

            Dialogs.Add(SharedCManager.Load<Texture2D>("Graphics\\Dialogs\\Level" + gameLevel + "\\01"));
            Dialogs.Add(SharedCManager.Load<Texture2D>("Graphics\\Dialogs\\Level" + gameLevel + "\\02"));
            Dialogs.Add(SharedCManager.Load<Texture2D>("Graphics\\Dialogs\\Level" + gameLevel + "\\03"));
            background = SharedCManager.Load<Texture2D>("Graphics\\Dialogs\\Level" + gameLevel + "\\background");
            foreground = SharedCManager.Load<Texture2D>("Graphics\\Dialogs\\Level" + gameLevel + "\\foreground");

            // When this fade-in finishes, onFadeIn attaches the A handler.
            FadePanel.FadeIn(Manager.FadeSpeed.Normal);

            base.LoadContent();
        }

        public override void Update()
        {
            // playMusic lets Play("intro") run on a single frame; onStart sets it again, so the
            // music is played once more when the fade-out begins.
            if(playMusic)
            {
                AudioManager.Play("intro");
                playMusic = false;
            }
            

            hero.Update();
            survivor.Update();

            time += GTime.ElapsedGameTime;

            // First phase: wait 1500 ms with no balloon, then show the first line and restart the
            // timer.
            if (!showDialog && !faded)
            {
                /*wait a little before show the first baloon's part*/
                if (time >= toWait)
                {
                    showDialog = true;
                    time = TimeSpan.Zero;
                    toWait = TimeSpan.FromMilliseconds(1500);
                }
            }
            else
            {
                // Once a balloon is shown, every 1500 ms counts as an A press; onAPushed resets
                // time, so a manual press also restarts this countdown.
                if (time >= toWait)
                {
                    onAPushed(null, null);
                }
            }

            if (!faded && currentDialog > dialogsCount[(GlobalVariable / 3) - 1].Length)
            {
                onStart(null, null);
            }
            
            base.Update();
        }

        public override void Draw()
        {
            Vector2 dialogPosition = new Vector2(220, 110);
            
            SpriteBatch.Draw(
                background,
                new Vector2(-100, 20),
                null,
                Color.White,
                0,
                Vector2.Zero,
                1,
                SpriteEffects.None,
                0.9f);

            hero.Draw();
            hero.DrawShadow(0.8f);
            survivor.Draw();
            survivor.DrawShadow(0.8f);


            if (showDialog)
            {
                // The source rectangle takes line currentIndex from the 129 by 19 strips, e.g.
                // index 2 reads rows 38 to 56. The second balloon (currentDialog 1) sits 119
                // pixels left, at x 101, toward the hero; the others sit 20 pixels left, at x 200,
                // toward the survivor.
                SpriteBatch.Draw(
                    Dialogs[currentDialog],
                    dialogPosition + ((currentDialog == 1) ? (Vector2.UnitX * -119) : (Vector2.UnitX * -20)),
                    new Rectangle(0, currentIndex * 19, 129, 19),
                    Color.White,
                    0,
                    Vector2.Zero,
                    1,
                    SpriteEffects.None,
                    0f);
            }

            // Drawn last, with the same offset as the background, so it covers the characters and
            // balloon.
            SpriteBatch.Draw(
                foreground,
                new Vector2(-100, 20),
                null,
                Color.White,
                0,
                Vector2.Zero,
                1,
                SpriteEffects.None,
                0f);
            

            base.Draw();
        }

        #region Event Handlers

        private void onFade(object sender, EventArgs e)
        {
            // Runs when the fade-out started by onStart finishes.
            StateManager.ChangeState("game");
        }

        private void onFadeIn(object sender, EventArgs e)
        {
            // A presses made during the fade-in are ignored, because this handler is attached only
            // once it ends.
            InputManager.A_Pushed -= onAPushed;
            InputManager.A_Pushed += onAPushed;
        }

        private void onAPushed(object sender, EventArguments.GPadArgs e)
        {
            if (faded)
            {
                return;
            }
            AudioManager.Play("baloon",true);
            if (currentIndex + 1 < dialogsCount[(GlobalVariable / 3) - 1][currentDialog])
            {
                currentIndex++;
                time = TimeSpan.Zero;
                return;
            }
            
            // Balloon finished: start the next one at its first line with a fresh 1500 ms wait.
            currentIndex = 0;
            toWait = TimeSpan.FromMilliseconds(1500);
            time = TimeSpan.Zero;

            if (currentDialog < 2)
            {
                currentDialog++;
            }
            else
            {
                onStart(null,null);
                showDialog = false;
            }
        }

        /// <summary>
        /// Starts the fade-out at most once, whether from Start, the last line or Update; setting
        /// faded stops any later line advances.
        /// </summary>
        private void onStart(object sender, EventArguments.GPadArgs e)
        {
            if (!faded)
            {
                FadePanel.FadeOut(Manager.FadeSpeed.Normal);
                faded = true;
                showDialog = false;
                playMusic = true;
            }
        }

        #endregion
    }
}
