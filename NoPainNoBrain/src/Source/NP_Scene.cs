/*
 * Plays an animated dialog scene on top of the Scene base: four background layers (two of them
 * scrolling), a dialog backdrop that pops open and closed, Emily who talks during the dialog, and
 * four dialog pages loaded from a folder named after the scene. Update drives everything from the
 * base's moment value. PrepareDialog grows the backdrop with a squelch, Dialog loops Emily's talk
 * strip, and Ended shrinks the backdrop. Draw adds Emily, an overlay face and a trial banner after
 * the base drawing, and EndScene moves a running scene to Ended.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

using Ultima.Module.Component;
using Ultima.Elements;
using static Ultima.Core;


namespace NoPainNoBrain.Source
{
    class NP_Scene : Scene
    {
        AnimSprite Emily;
        Sprite strangeFace;
        Sprite trial;

        public NP_Scene(string name)
            : base(name, 0)
        {
            // Created in the constructor; every other sprite is created in Initialize.
            Emily = new AnimSprite("Dialogs/emily");
        }

        public override void Initialize()
        {
            // Layers are used by index: Update scrolls layers 1 and 2, so the order of these adds
            // decides which layers move.
            BackGrounds.Add(new Sprite("Dialogs/layer1"));
            BackGrounds.Add(new Sprite("Dialogs/layer2"));
            BackGrounds.Add(new Sprite("Dialogs/layer3"));
            BackGrounds.Add(new Sprite("Dialogs/layer4"));
            
            // The backdrop starts at scale 0.1 and scales around origin (65, 64); Update grows it
            // to 1 in PrepareDialog and shrinks it to 0 once Ended.
            DialogBackGround = new Sprite("Dialogs/dialogBG");
            DialogBackGround.Transformation.Position = new Vector2(321, 90);
            DialogBackGround.Transformation.Origin = new Vector2(65, 64);

            DialogBackGround.Transformation.Scale = 0.1f;


            strangeFace = new Sprite("Dialogs/layer6");

            // Pages come from Dialogs/<scene name>/1 through 4, all placed at (285, 95).
            Sprite dialogPage = new Sprite("Dialogs/" + name + "/1");
            dialogPage.Transformation.Position = new Vector2(285, 95);
            Dialogs.Add(dialogPage);

            dialogPage = new Sprite("Dialogs/" + name + "/2");
            dialogPage.Transformation.Position = new Vector2(285, 95);
            Dialogs.Add(dialogPage);

            dialogPage = new Sprite("Dialogs/" + name + "/3");
            dialogPage.Transformation.Position = new Vector2(285, 95);
            Dialogs.Add(dialogPage);

            dialogPage = new Sprite("Dialogs/" + name + "/4");
            dialogPage.Transformation.Position = new Vector2(285, 95);
            Dialogs.Add(dialogPage);

            // Emily has two strips: notalk holds one frame from row 0, and talk loops two frames
            // from row 1 at 150 ms each.
            Strip strip = new Strip("notalk");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 200);
            strip.RowIndex = 0;
            strip.FramesCount = 1;
            strip.Priority = 0;
            strip.Size = 64;
            strip.HoldLastFrame = true;

            Emily.AddAnimation(strip.Name, strip);

            strip = new Strip("talk");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 150);
            strip.RowIndex = 1;
            strip.FramesCount = 2;
            strip.Priority = 1;
            strip.Size = 64;
            strip.Loop = true;

            Emily.AddAnimation(strip.Name, strip);

            Emily.Transformation.Position = new Vector2(332, 59);
            Emily.Transformation.Size = 64;

            trial = new Sprite("trial");
            // Moved 20 pixels down from its starting position.
            trial.Transformation.Position += new Vector2(0, 20);

            AudioManager.LoadSfx("squelch");
            AudioManager.LoadSfx("emily");

            base.Initialize();
        }
        
        public override void LoadContent()
        {
            Emily.LoadContent();
            strangeFace.LoadContent();
            trial.LoadContent();

            base.LoadContent();
        }

        public override void Update()
        {
            // Layers 1 and 2 scroll left at 0.07 and 0.1 pixels per ms; Milliseconds is the
            // whole-millisecond part of the frame time, so a 16.7 ms frame moves layer 1 by 16 ×
            // 0.07 = 1.12 pixels.
            BackGrounds[1].Transformation.Position += Vector2.UnitX * -0.07f * GTime.ElapsedGameTime.Milliseconds;
            BackGrounds[2].Transformation.Position += Vector2.UnitX * -0.1f * GTime.ElapsedGameTime.Milliseconds;

            // A layer that reaches x 0 jumps back to 77 (layer 1) or 106 (layer 2), repeating the
            // scroll.
            if (BackGrounds[1].Transformation.Position.X <= 0)
            {
                BackGrounds[1].Transformation.Position = new Vector2(77, 0f);
            }

            if (BackGrounds[2].Transformation.Position.X <= 0)
            {
                BackGrounds[2].Transformation.Position = new Vector2(106, 0f);
            }

            if (moment == SceneMoment.PrepareDialog)
            {
                // Grows 0.005 per ms: with 16 ms frames, 0.1 becomes 0.18 after one frame and
                // passes 1 after about 12 frames, where it is clamped.
                if (DialogBackGround.Transformation.Scale < 1.0f)
                {
                    // The squelch plays only while the scale is still near its start of 0.1, so in
                    // that example it plays on the first growth frame.
                    if (DialogBackGround.Transformation.Scale <= 0.11f)
                    {
                        // Listener and emitter are both at the origin, so the positional Play
                        // overload gets no offset between them.
                        AudioListener listener = new AudioListener();
                        AudioEmitter emitter = new AudioEmitter();

                        listener.Position = Vector3.Zero;
                        emitter.Position = Vector3.Zero;

                        AudioManager.Play("squelch", listener, emitter);
                    }

                    DialogBackGround.Transformation.Scale += 0.005f * GTime.ElapsedGameTime.Milliseconds;
                }
                else
                {
                    DialogBackGround.Transformation.Scale = 1;
                }
            }

            if (moment == SceneMoment.Ended)
            {
                if (DialogBackGround.Transformation.Scale > 0)
                {
                    // While shrinking, the squelch plays only while the scale is still at or above
                    // 0.89, near full size; at or below 0 the scale is clamped to 0.
                    if (DialogBackGround.Transformation.Scale >= 0.89f)
                    {
                        AudioListener listener = new AudioListener();
                        AudioEmitter emitter = new AudioEmitter();

                        listener.Position = Vector3.Zero;
                        emitter.Position = Vector3.Zero;

                        AudioManager.Play("squelch", listener, emitter);
                    }

                    DialogBackGround.Transformation.Scale -= 0.005f * GTime.ElapsedGameTime.Milliseconds;
                }
                else
                {
                    DialogBackGround.Transformation.Scale = 0;
                }
            }

            // Emily shows the single-frame notalk strip while the backdrop opens and in EndDialog;
            // only EndDialog calls Stop before it is requested.
            if (moment == SceneMoment.PrepareDialog || moment == SceneMoment.EndDialog)
            {
                if (moment == SceneMoment.EndDialog)
                {
                    Emily.Stop();
                }

                Emily.Play("notalk");
                Emily.Update();
            }

            if (moment == SceneMoment.Dialog)
            {
                Emily.Play("talk");
                Emily.Update();
            }
            base.Update();
        }

        public override void Draw()
        {
            base.Draw();

            // While opening or closing, Emily is drawn only from backdrop scale 0.8 upward, so she
            // appears when the backdrop is mostly open.
            if (moment == SceneMoment.PrepareDialog || moment == SceneMoment.EndDialog)
            {
                if (DialogBackGround.Transformation.Scale >= 0.8f)
                {
                    Emily.Draw();
                }

                strangeFace.Draw();
            }

            if (moment == SceneMoment.Dialog)
            {
                Emily.Draw();
                strangeFace.Draw();
            }

            // Guide.IsTrialMode is the XNA GamerServices flag, so the trial sprite is drawn only
            // when the game runs as a trial.
            if (Guide.IsTrialMode)
            {
                trial.Draw();
            }
        }

        public override void EndScene()
        {
            // A scene that is already ending or ended returns here, so a second call does not stop
            // a fade or restart the shrink.
            if (moment == SceneMoment.Ended || moment == SceneMoment.SceneEnded)
            {
                return;
            }

            // Stops any running fade, then sets Ended, which Update uses to shrink the backdrop to
            // 0.
            FadePanel.StopFade();
            
            moment = SceneMoment.Ended;
        }
    }
}
