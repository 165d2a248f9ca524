/*
 * A ground enemy that walks back and forth across the level, turning at fixed X limits, and lunges
 * into a bite when the controlling player comes within 70 units; one hit kills it. Initialize
 * builds a separate blood-splash sprite and the dog's own strips, and Update runs a
 * Waiting/Attacking state machine except while the bite or death strip is playing, when it only
 * handles vertical arcs and the floor. GetHit starts the death strip, faces the dog toward the
 * player and places the splash on the player's active rectangle. The blood sprite is updated and
 * drawn only while its "hit" animation is current.
 */
using System;
using Ultima_Platform;
using Microsoft.Xna.Framework;
using Ultima.Elements;
using Microsoft.Xna.Framework.Graphics;
using static Ultima.Core;
using Ultima.EArgs;
using Ultima.Characters;

namespace NoPainNoBrain.Characters
{
    public class Dog:PlatformEnemy

    {
        #region Vars

        /// <summary>
        /// Public so other code can read it; GetHit sets it to Dead, but Update only switches on it
        /// when neither bite nor death is playing.
        /// </summary>
        public State State;
        private TimeSpan currentTime;
        private TimeSpan attackTime;
        private AnimSprite blood;
        /// <summary>
        /// Limits the dog to one bite per crossing: it is cleared when an attack starts and set
        /// again when the dog reaches either X limit.
        /// </summary>
        private bool jump;

        #endregion

        #region Constructor

        /// <summary>
        /// Only creates the blood sprite; bounds, facing and state come from Initialize.
        /// </summary>
        public Dog()
            : base("dog")
        {
            blood = new AnimSprite("blood");
        }
        public Dog(string name,Vector2 position)
            : base(name, position)
        {
            blood = new AnimSprite("blood");
            // Same bounds, state, facing and flag as Initialize sets again, so changes must be
            // made in both places.
            this.Transformation.BoundOffset = new Vector2(12, 36);
            this.Transformation.BoundSize = new Vector2(36, 27);
            this.currentTime = TimeSpan.Zero;
            this.attackTime = TimeSpan.Zero;
            this.State = State.Waiting;
            this.Transformation.Effects = SpriteEffects.FlipHorizontally;
            jump = true;
           

        }
        #endregion

        #region Init
        public override void Initialize()
        {
            this.Ground = 160;
            this.Transformation.BoundOffset = new Vector2(12, 36);
            this.Transformation.BoundSize = new Vector2(36, 27);
            this.Transformation.LayerDpth = 5;

            this.currentTime = TimeSpan.Zero;
            this.attackTime = TimeSpan.Zero;
            this.State = State.Waiting;
            this.Transformation.Effects = SpriteEffects.FlipHorizontally;
            jump = true;


          
            //////////////////////////////////////////

            Strip strip = new Strip("hit");
            // Seven 35 ms frames, so one splash lasts about 245 ms and does not loop.
            strip.Duration = new TimeSpan(0, 0, 0, 0, 35);
            strip.Size = 32;
            strip.RowIndex = 0;
            strip.FramesCount = 7;
            strip.OverwriteSameAnim = true;
            strip.Loop = false;
            blood.Ground = 160;
            blood.SetIdle(String.Empty);
            blood.AddAnimation(strip.Name, strip);
            blood.Transformation.Origin = new Vector2(16, 16);
            blood.Transformation.Size = 32;
            blood.Transformation.LayerDpth = 4;
            blood.Initialize();
            //////////////////////////////////////////
            strip = new Strip("idle");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 70);
            strip.Size = 64;
            strip.RowIndex = 0;
            strip.FramesCount =3;
            strip.Loop = false;
            strip.HoldLastFrame = true;
            this.AddAnimation(strip.Name, strip);
            this.SetIdle(strip.Name);
            //////////////////////////////////////////            
            strip = new Strip("walk");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 100);
            strip.Size = 64;
            strip.RowIndex = 1;
            strip.FramesCount = 7;
            strip.Priority = 1;
            strip.Loop = true;
            // Horizontal movement while walking; which way it goes follows the sprite's facing.
            strip.Movement = new Vector2(30, 0);
            this.AddAnimation(strip.Name, strip);

            //////////////////////////////////////////

            strip = new Strip("bite");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 120);
            strip.Size = 64;
            strip.RowIndex = 3;
            strip.FramesCount = 4;
            strip.Priority = 2;
            strip.Loop = false;
            strip.HoldLastFrame = true;
            // Removing before adding keeps a repeated Initialize from attaching onBite twice.
            strip.OnPlay -= this.onBite;
            strip.OnPlay += this.onBite;
            // The 15x15 active rectangle at offset (13,10) can hit only on frames 1 to 4 of the
            // bite.
            strip.StartCollisionFrame = 1;
            strip.EndCollisionFrame = 4;
            strip.ActiveRect = new Rectangle(0, 0, 15, 15);
            strip.ActiveOffset = new Vector2(13, 10);
            this.AddAnimation(strip.Name, strip);

            //////////////////////////////////////////


            strip = new Strip("death");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 240);
            strip.Size = 64;
            strip.RowIndex = 2;
            strip.FramesCount = 5;
            strip.Priority = 7;
            strip.Loop = false;
            strip.HoldLastFrame = true;
            // Starts the death as an upward, backward hop; Update bends it down and stops it at
            // the floor.
            strip.Movement = new Vector2(-20, -10);
            strip.OnPlay -= this.backDown;
            strip.OnPlay += this.backDown;
            this.AddAnimation(strip.Name, strip);

            base.Initialize();
            // With one HP, GetHit's single subtraction takes it to zero on the first hit.
            HP = 1;
        }
        #endregion

        #region LoadContent

        public override void LoadContent()
        {
            this.blood.LoadContent();
            base.LoadContent();
        }

        #endregion

        #region Draw

        public override void Draw()
        {
            base.Draw();
            // Drawn after the dog, and only while the splash is playing.
            if (blood.CurrentAnimation == "hit")
            {
                blood.Draw();
            }
        }
        #endregion


        #region Update
        public override void Update()
        {
            // The first controlling player is the target; distance is positive when the dog stands
            // to the player's right.
            PlayerChar player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];
            float distance = this.Transformation.Position.X - player.Transformation.Position.X;

            if (blood.CurrentAnimation == "hit")
            {
                blood.Update();
            }


            // During bite or death the state machine is skipped and Y 125 acts as the floor for
            // the strip's arc.
            if (CurrentAnimation == "death" || CurrentAnimation == "bite")
            {
                if (this.Transformation.Position.Y > 125)
                {
                    // Landing from death stops the drift, slows the remaining frames to 150 ms and
                    // clears InCollision; landing from a bite just stops it.
                    if (this.CurrentAnimation != "bite")
                    {
                        this.Animation.Movement = Vector2.Zero;
                        this.Animation.Duration = TimeSpan.FromMilliseconds(150);
                        this.InCollision = false;
                    }
                    else
                    {
                        this.Stop();
                    }
                    this.Transformation.Position = new Vector2(this.Transformation.Position.X, 125);
                }
                else
                {
                    if (CurrentAnimation == "death")
                    {
                        this.UpdateAnimation();
                    }
                    // Adds 0.1 per elapsed millisecond to vertical movement; at 16 ms a frame that
                    // is +1.6 per frame, so a bite's -30 turns downward after about 19 frames.
                    // Once landing has zeroed it, this no longer runs.
                    if (this.Animation.Movement.Y != 0)
                    {
                        this.Animation.Movement += Vector2.UnitY * 0.1f * GTime.ElapsedGameTime.Milliseconds;
                    }
                }
                base.Update();
                return;
            }

            #region Mechanics

            switch (State)
            {
                case State.Waiting:
                    // At X -100 the dog turns to face right, at 2100 to face left, and each turn
                    // re-enables a bite.
                    if (this.Transformation.Position.X <= -100)
                    {
                        this.Transformation.Effects = SpriteEffects.None;
                        jump = true;
                    }
                    if (this.Transformation.Position.X >= 2100)
                    {
                        this.Transformation.Effects = SpriteEffects.FlipHorizontally;
                        jump = true;
                    }

                    this.Play("walk");
                    // Within 70 units either side with a bite allowed, walking stops and the next
                    // update starts the attack.
                    if (Math.Abs(distance) < 70 && jump)
                    {
                        this.Stop();
                        this.State = State.Attacking;
                        jump = false;
                    }
                    break;
                case State.Attacking:
                    // Plays the bite and returns to Waiting at once; while the bite plays, the
                    // early branch above takes over.
                    if (this.CurrentAnimation != "bite")
                    {
                        this.Play("bite");
                        this.State = State.Waiting;
                    }
                    break;
                case State.Jumping:
                    break;
                case State.Special:
                    break;
                case State.Dead:
                    break;
            }
            #endregion

            base.Update();
        }
        #endregion

        #region Events
        public override void GetHit(PlayerChar player)
        {
            this.InCollision = true;
            this.HP -= 1;

            // Effects None means facing right, so the dog turns toward the player before the death
            // hop carries it away.
            this.State = State.Dead;
            if (this.Transformation.Position.X < player.Transformation.Position.X)
            {
                this.Transformation.Effects = SpriteEffects.None;
            }
            else
            {
                this.Transformation.Effects = SpriteEffects.FlipHorizontally;
            }

            if (player.CurrentAnimation == "melee")
            {
                player.Ammo--; 
            }

            // Centre of the player's active rectangle; for (100,50,20,10) the splash appears at
            // (110,55).
            this.blood.Transformation.Position = new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2, player.ActiveRect.Y + player.ActiveRect.Height / 2);
            this.blood.Play("hit");
            this.Play("death");
            this.Transformation.LayerDpth += 3;
            if (this.ActiveRect != Rectangle.Empty)
            {
                // Clears the dog's own attack rectangle so the dying dog's bite area is emptied.
                this.ActiveRect = Rectangle.Empty;
            }
            AudioManager.Play("dog_hit", player.A_Listener, player.A_Emitter);
        }


        public void backDown(object sender, AnimationArgs e)
        {
            this.getDirection();
            // Restores the death movement each time death starts, because landing in Update sets
            // it to zero.
            e.Sprite.Movement = new Vector2(-20, -10);
        }

        public void onBite(object sender, AnimationArgs e)
        {
            // Gives every bite a forward and upward lunge of (50,-30), which Update then bends
            // down and ends at Y 125.
            this.Animations["bite"].Movement = new Vector2(50, -30);
        }

        public void onBackDownFrame(object sender, AnimationArgs e)
        { e.Sprite.Movement = Vector2.Zero; }

        /// <summary>
        /// Unit vector of the facing: SpriteEffects.None gives (1,0), any flip gives (-1,0).
        /// </summary>
        public Vector2 getDirection()
        {
            if (this.Transformation.Effects == SpriteEffects.None)
            {
                return new Vector2(1, 0);
            }
            else
            {
                return new Vector2(-1, 0);
            }
        }

        public void activateHit(object sender, AnimationArgs e)
        {
            // After a crouch_hit the sprite continues into crouch from its frame 1.
            if (this.CurrentAnimation == "crouch_hit")
            {
                this.NextAnimation = "crouch";
                this.NextFrame = 1;
            }


            // Runs in every case, so whichever strip calls this ends the hit state.
            this.InCollision = false;
        }
        #endregion
    }
}
