/*
 * Plays sprite-sheet animations. Named Strip objects live in Animations, and Update moves a
 * zero-based frame index forward each time the strip's Duration of game time has passed, cutting a
 * square frame from the sheet row RowIndex. Each step also switches the hit rectangle around the
 * strip's collision frames and fires its condition callbacks. At the last frame the strip loops,
 * holds, or finishes, then plays the queued NextAnimation or falls back to idle; Stop clears the
 * strip so the next Update restarts idle.
 */
namespace Ultima.Elements
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class AnimSprite : Sprite
    {

        /// <summary>
        /// Ground for shadow effect draw @see: <code> DrawShadow</code>
        /// </summary>
        public float Ground;
        public Dictionary<string, Strip> Animations;        //Sprite sheet animations
        public Strip Animation;                             //Current Sprite sheet animation

        /// <summary>
        /// Rectangle frame of the Sprite sheet animation 
        /// </summary>
        private Rectangle rectangle;

        /// <summary>
        /// Zero-based column of the current frame on the sheet row.
        /// </summary>
        private int index;
        private TimeSpan currTime;

        public string IdleAnimation;

        /// <summary>
        /// Queued animation and start frame, used only when a strip that neither loops nor holds
        /// its last frame finishes, then reset to empty and 0.
        /// </summary>
        public string NextAnimation;
        public int NextFrame;

        public string CurrentAnimation;
        public string LastAnimation;
        /// <summary>
        /// Copied from the strip during its collision frames and Rectangle.Empty outside them;
        /// subclasses may reposition it, as PlayerChar does.
        /// </summary>
        public Rectangle ActiveRect;

        #region Construtor

        /// <summary>
        /// Animation sprite and Base animation
        /// </summary>
        /// <param name="charName"></param>
        public AnimSprite(string charName)
            : base(charName)
        {
            // Keeps Sprite.LoadContent from putting the origin at the center of the whole sheet
            // texture.
            Transformation.DwarFromOrigin = false;
            Animations = new Dictionary<string, Strip>();
            CurrentAnimation = string.Empty;
            IdleAnimation = null;
            Animation = null;
            NextAnimation = null;
            rectangle = new Rectangle();

            ActiveRect = new Rectangle();

            asset = "Characters/";
            Ground = 0;
        }

        public AnimSprite(AnimSprite animSprite)
            : base(animSprite)
        {
            Transformation.DwarFromOrigin = animSprite.Transformation.DwarFromOrigin;
            CurrentAnimation = animSprite.CurrentAnimation;
            // Animations and Animation are shared by reference, so copies use the same Strip
            // objects and callbacks as the source; index and timer start at their defaults.
            Animations = animSprite.Animations;
            IdleAnimation = animSprite.IdleAnimation;
            Animation = animSprite.Animation;
            NextAnimation = animSprite.NextAnimation;
            rectangle = animSprite.rectangle;
            ActiveRect = animSprite.ActiveRect;
            asset = animSprite.asset;
        }
        #endregion
        public override void Initialize()
        {
            index = 0;
            currTime = TimeSpan.Zero;

            CurrentAnimation = string.Empty;
            LastAnimation = string.Empty;
            NextAnimation = string.Empty;
            NextFrame = 0;


            // The idle strip is selected without Play, so OnPlay does not fire and
            // CurrentAnimation stays empty until a Play call; an idle name missing from Animations
            // throws KeyNotFoundException.
            if (IdleAnimation != string.Empty && IdleAnimation != null)
            {
                Animation = Animations[IdleAnimation];
                Transformation.Size = Animation.Size;
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public virtual void Dispose()
        {
        }
        public override void Update()
        {
            if (Animation == null)//if null
            {
                // With no strip, a named idle strip is started through Play, which skips the
                // priority check since nothing is current.
                if (IdleAnimation != string.Empty && IdleAnimation != null)
                { //if the Idle animation has a name
                    Play(IdleAnimation); //play Idle, 
                }
                else //don't play any animations
                {
                    return;
                }
            }

            // The source rectangle uses the index before this update's step, so a new frame shows
            // from the next Update on.
            rectangle = GetRectangle();

            currTime += Core.GTime.ElapsedGameTime;

            // Duration is time per frame: with 100 ms and 16 ms updates the step happens on the
            // seventh call at 112 ms, and the extra 12 ms are dropped when currTime is reset.
            if (currTime < Animation.Duration)
            {
                return;
            }

            if (index < Animation.FramesCount - 1)
            {
                index++;

                // An EndCollisionFrame of 0 means the strip has no collision window and ActiveRect
                // is left as it is; with 2 to 4, frames 2, 3 and 4 carry the strip's rectangle.
                if (Animation.EndCollisionFrame != 0)
                {
                    if (index >= Animation.StartCollisionFrame && index <= Animation.EndCollisionFrame)
                    {
                        ActiveRect = Animation.ActiveRect;
                    }
                    else
                    {
                        ActiveRect = Rectangle.Empty;
                    }
                }

                // Conditions count frames from 1, so 3 fires when index reaches 2; since index is
                // at least 1 after the increment, a condition of 1 never fires here.
                if (index + 1 == Animation.StartCondition && Animation.OnStartCondition != null)
                {
                    Animation.OnStartCondition(this, new EArgs.AnimationArgs(Name, Animation));
                }
                if (index + 1 == Animation.EndCondition && Animation.OnEndCondition != null)
                {
                    Animation.OnEndCondition(this, new EArgs.AnimationArgs(Name, Animation));
                }
            }
            else if (Animation.Loop)
            {
                // Looping returns to frame 0 and fires OnPlay again for each new pass.
                index = 0;
                if (Animation.OnPlay != null)
                {
                    Animation.OnPlay(this, new EArgs.AnimationArgs(Name, Animation));
                }
            }
            else if (!Animation.HoldLastFrame)
            {
                if (Animation.OnFinish != null)
                {
                    Animation.OnFinish(this, new EArgs.AnimationArgs(Name, Animation));
                }
                if (NextAnimation != string.Empty)
                {
                    if (Animation.OnNextPlay != null)
                    {
                        Animation.OnNextPlay(this, new EArgs.AnimationArgs(Name, Animation));
                    }
                    playNxt(NextAnimation, NextFrame);
                    NextAnimation = string.Empty;
                    NextFrame = 0;
                }
                else
                {
                    if (IdleAnimation != string.Empty && IdleAnimation != null)
                    {

                        // Stop clears the strip first so Play cannot be refused by the finished
                        // strip's priority or same-name check.
                        Stop();
                        Play(IdleAnimation);
                    }
                    else
                    {
                        // With no idle strip the sprite stops animating, and Update returns early
                        // until Play is called.
                        Animation = null;
                    }
                }
            }
            else if (Animation.OnHold != null)
            {
                // A holding strip stays on its last frame and fires OnHold once per Duration.
                Animation.OnHold(this, new EArgs.AnimationArgs(Name, Animation));
            }
            currTime = TimeSpan.Zero;
        }

        public override void Draw()
        {
            float LayerDpth = this.Transformation.LayerDpth;
            if (Animation != null && Animation.LayerDepht != 0)
            {
                LayerDpth = Animation.LayerDepht;
            }
            Core.SpriteBatch.Draw(texture, Transformation.Position, rectangle, color,
                        Transformation.Rotation, Transformation.Origin, Transformation.Scale, Transformation.Effects,
                    LayerDpth);

            // Shadow: the same frame drawn at height Ground, squashed to a tenth of its height,
            // tinted dark blue, flipped vertically on top of the current flip, at fixed depth 8.
            Core.SpriteBatch.Draw(texture, new Vector2(Transformation.Position.X, Ground), rectangle, Color.DarkBlue,
                        Transformation.Rotation, Transformation.Origin, new Vector2(1, 0.1f), Transformation.Effects ^ SpriteEffects.FlipVertically, 8f);
        }

        public virtual void DrawShadow(float layerDP)
        {
            Core.SpriteBatch.Draw(texture, new Vector2(Transformation.Position.X, Ground), rectangle, Color.DarkBlue,
                        Transformation.Rotation, Transformation.Origin, new Vector2(1, 0.1f), Transformation.Effects ^ SpriteEffects.FlipVertically, layerDP);
        }

        /// <summary>
        /// Declared virtual without override, so it hides Sprite.Debug; a call through a Sprite
        /// reference runs Sprite's version.
        /// </summary>
        public virtual void Debug()
        {
            if (Core.DbPosition)
            {
                Rectangle rectangle = new Rectangle((int)(Transformation.Position.X - Transformation.Origin.X), (int)(Transformation.Position.Y - Transformation.Origin.Y), Transformation.Size, Transformation.Size);
                Rectangle point = new Rectangle((int)(Transformation.Position.X - 1), (int)(Transformation.Position.Y - 1), 3, 3);
                Core.SpriteBatch.DrawRect(rectangle, Color.GreenYellow, true);
                Core.SpriteBatch.DrawRect(point, Color.Crimson, false);
            }
        }

        /// <summary>
        /// Add animation to be usable at the object
        /// </summary>
        /// <param name="name">nome of the animation</param>
        /// <param name="strip">Object already with settings</param>
        public virtual void AddAnimation(string name, Strip strip)
        {
            // A name already present is ignored, so the first strip added under a name wins.
            if (!Animations.ContainsKey(name))
            {
                Animations.Add(name, strip);
            }
        }

        /// <summary>
        /// Get the frame in the Sprite sheet animation
        /// </summary>
        /// <returns></returns>
        private Rectangle GetRectangle()
        {
            // Frames are squares of Size on row RowIndex: index 3, row 2, Size 64 gives (192, 128,
            // 64, 64).
            return new Rectangle(index * Animation.Size, Animation.RowIndex * Animation.Size, Animation.Size, Animation.Size);
        }

        /// <summary>
        /// Define the animation to be played when no animation passed as a parameter
        /// </summary>
        /// <param name="idleName">name of the idle animation</param>
        public void SetIdle(string idleName)
        {
            IdleAnimation = idleName;
        }

        /// <summary>
        /// Play Sprite sheet animation with the given name base from the <code>Animations</code> dict.
        /// </summary>
        /// <param name="animation">name of the animation</param>
        public void Play(string animation)
        {
            if (Animation != null)
            {
                // A current strip with higher Priority refuses the change, and an equal or higher
                // incoming priority replaces it; replaying the current strip also needs its
                // OverwriteSameAnim. An unknown name throws KeyNotFoundException. playNxt works
                // the same but skips both checks.
                if (Animation.Priority > Animations[animation].Priority) { return; }
                if (Animation.Name == animation && !Animation.OverwriteSameAnim) { return; }
            }

            Animation = Animations[animation];
            CurrentAnimation = Animation.Name;
            index = 0;
            currTime = TimeSpan.Zero;

            if (Animation.OnPlay != null)
            {
                Animation.OnPlay(this, new EArgs.AnimationArgs(Name, Animation));
            }
        }

        public void Play(string animation, int frame)
        {
            if (Animation != null)
            {
                if (Animation.Priority > Animations[animation].Priority) { return; }
                if (Animation.Name == animation && !Animation.OverwriteSameAnim) { return; }
            }
            Animation = Animations[animation];
            CurrentAnimation = Animation.Name;
            // Frame 0 starts at index 1 and values out of range go to the last frame.
            if (frame < Animation.FramesCount && frame > 0)
            {
                // With FramesCount 6: frame 3 gives index 3, 0 gives 1, and 9 or -2 give 5.
                index = frame;
            }
            else if (frame == 0)
            {
                index = 1;
            }
            else
            {
                index = Animation.FramesCount - 1;
            }

            currTime = TimeSpan.Zero;

            if (Animation.OnPlay != null)
            {
                Animation.OnPlay(this, new EArgs.AnimationArgs(Name, Animation));
            }
        }

        public void playNxt(string animation, int frame)
        {

            Animation = Animations[animation];
            CurrentAnimation = Animation.Name;

            if (frame < Animation.FramesCount && frame > 0)
            {
                index = frame;
            }
            else if (frame == 0)
            {
                index = 1;
            }
            else
            {
                index = Animation.FramesCount - 1;
            }

            currTime = TimeSpan.Zero;

            if (Animation.OnPlay != null)
            {
                Animation.OnPlay(this, new EArgs.AnimationArgs(Name, Animation));
            }
        }

        /// <summary>
        /// Stop and go to the IdleAnimation progress
        /// </summary>
        public void Stop()
        {
            Animation = null;
            ActiveRect = Rectangle.Empty;
            // CurrentAnimation names the idle strip even though none is playing; it starts on the
            // next Update, and the name checks in PlayerChar already see it.
            CurrentAnimation = IdleAnimation;

        }
    }
}
