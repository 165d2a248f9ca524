/*
 * A heavier enemy with nine hit points that may open by rolling toward the player, then walks up,
 * sometimes jumps in, and punches at random intervals while the player stays within reach.
 * Initialize builds a blood-splash sprite and the body strips, and draws two 2-in-5 chances:
 * whether the first chase starts with a roll and whether a jump is available. Update runs a
 * Chasing, Waiting and Attacking state machine on the horizontal distance to the controlling
 * player, and GetHit takes off HP according to the player's current move, then plays the hit or
 * death strip and places the splash. Strip events change speed, movement and the next frame
 * partway through an animation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima.Elements;
using static Ultima.Core;
using Ultima.Characters;
using Ultima.EArgs;
using Ultima_Platform;
using Ultima;


namespace NoPainNoBrain.Characters
{
    public class Fatty : PlatformEnemy
    {
        #region Vars

        public State State;
        private TimeSpan currentTime;
        private TimeSpan attackTime;
        private AnimSprite blood;
        /// <summary>
        /// Whether the next Chasing update starts a roll; cleared once the roll starts.
        /// </summary>
        private bool roll;
        /// <summary>
        /// Whether one jump is available in Waiting; re-rolled each time the player escapes from
        /// Attacking.
        /// </summary>
        private bool jump;
        /// <summary>
        /// X where the current roll began, used to end it after 600 units.
        /// </summary>
        private int startPos;

        #endregion


        #region Constructor

        public Fatty(string name) : base(name)
        {
            blood=new AnimSprite("blood");
        }

        public Fatty(string name, Vector2 position) : base(name, position)
        {
            blood = new AnimSprite("blood");
        }

        #endregion

        #region Initialize

        public override void Initialize()
        {
            this.Ground = 159;
            this.Transformation.BoundOffset = new Vector2(19, 16);
            this.Transformation.BoundSize = new Vector2(24, 32);
            this.Transformation.LayerDpth = 5;

            this.currentTime = TimeSpan.Zero;
            this.attackTime = TimeSpan.Zero;
            // Starts in Chasing, so the first Update may begin the roll.
            this.State = State.Chasing;

            //////////////////////////////////////////
            Strip strip = new Strip("hit");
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
            strip.FramesCount = 4;
            strip.Loop = true;
            this.AddAnimation(strip.Name, strip);
            this.SetIdle(strip.Name);

            //////////////////////////////////////////

            strip = new Strip("walk");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 100);
            strip.Size = 64;
            strip.RowIndex = 1;
            strip.FramesCount = 8;
            strip.Priority = 1;
            // Not looping: Waiting calls Play("walk") on each update while the fighter keeps
            // walking.
            strip.Loop = false;
            strip.Movement = new Vector2(15, 0);
            this.AddAnimation(strip.Name, strip);

            //////////////////////////////////////////

            strip = new Strip("punch");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 100);
            strip.Size = 64;
            strip.RowIndex = 2;
            strip.FramesCount = 4;
            strip.Priority = 2;
            strip.Loop = false;
            strip.HoldLastFrame = false;
            // Only frame 2 of the punch can land a hit.
            strip.StartCollisionFrame = 2;
            strip.EndCollisionFrame = 2;
            strip.ActiveRect = new Rectangle(0, 0, 15, 15);
            strip.ActiveOffset = new Vector2(25, -3);
            this.AddAnimation(strip.Name, strip);

            //////////////////////////////////////////

            strip = new Strip("jump");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 100);
            strip.Size = 64;
            strip.RowIndex = 4;
            strip.FramesCount = 8;
            strip.Priority = 6;
            strip.Loop = false;
            strip.HoldLastFrame = false;
            strip.ActiveRect = new Rectangle(0, 0, 16, 26);
            strip.ActiveOffset = new Vector2(10, 0);
            // Frames 4 to 8 are the airborne part: jumpStart fires at frame 4 and jumpEnd at frame
            // 8, matching the collision frames of the 16x26 active rectangle.
            strip.StartCondition = 4;
            strip.EndCondition = 8;
            strip.StartCollisionFrame = 4;
            strip.EndCollisionFrame = 8;
            strip.Movement = Vector2.Zero;
            // Removing before adding keeps handlers from being attached twice if Initialize runs
            // again.
            strip.OnStartCondition -= jumpStart;
            strip.OnStartCondition += jumpStart;
            strip.OnEndCondition -= jumpEnd;
            strip.OnEndCondition += jumpEnd;
            strip.OnFinish -= jumpFinish;
            strip.OnFinish += jumpFinish;
            this.AddAnimation(strip.Name, strip);


            ////////////////////////////////

            strip = new Strip("roll");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 100);
            strip.Size = 64;
            strip.RowIndex = 3;
            strip.FramesCount = 8;
            strip.Priority = 4;
            strip.Loop = false;
            strip.HoldLastFrame = false;
            // Collision runs from frame 4 to 8; onRollEnd restarts at frame 4, so a continued roll
            // stays harmful the whole time.
            strip.Movement = new Vector2(30, 0);
            strip.ActiveRect = new Rectangle(0, 0, 36, 36);
            strip.ActiveOffset = Vector2.Zero;
            strip.OnFinish -= onRollEnd;
            strip.OnFinish += onRollEnd;
            strip.StartCollisionFrame = 4;
            strip.EndCollisionFrame = 8;
            this.AddAnimation(strip.Name, strip);


            ///////////////////////////////////
            strip = new Strip("hit");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 100);
            strip.Size = 64;
            strip.RowIndex = 5;
            strip.FramesCount = 3;
            strip.Priority = 5;
            // A small backward shove during the three-frame flinch.
            strip.Movement = new Vector2(-2, 0);
            strip.Loop = false;
            strip.HoldLastFrame = false;
            // When the flinch ends, activateHit clears InCollision.
            strip.OnFinish -= this.activateHit;
            strip.OnFinish += this.activateHit;
            this.AddAnimation(strip.Name, strip);

            //////////////////////////////////////////
            strip = new Strip("death");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 240);
            strip.Size = 64;
            strip.RowIndex = 6;
            strip.FramesCount =4;
            strip.Priority = 7;
            strip.Loop = false;
            strip.HoldLastFrame = true;
            strip.Movement = new Vector2(-20, -10);
            strip.OnPlay -= backDown;
            strip.OnPlay += backDown;
            this.AddAnimation(strip.Name, strip);
            
            
            

            Random rnd = new Random();
            // Next(0, 5) returns 0 to 4, so values 3 and 4 make this true two times in five.
            if (rnd.Next(0, 5) >= 3)
            {
                roll = true;
            }
            else
            {
                roll = false;
            }

            if (rnd.Next(0, 5) >= 3)
            {
                jump = true;
            }
            else
            {
                jump = false;
            }

            startPos = 0;

            
            

            base.Initialize();
        }
        #endregion

        #region LoadContent

        public override void LoadContent()
        {
            // Hit points are set here in LoadContent rather than in Initialize.
            this.HP = 9;
            this.blood.LoadContent();
            base.LoadContent();
        }

        #endregion

        #region Draw

        public override void Draw()
        {
            base.Draw();
            if (blood.CurrentAnimation == "hit")
            {
                blood.Draw();
            }
        }

        #endregion

        #region Update
        public override void Update()
        {
            PlayerChar player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];
            // Positive distance means the fighter is to the player's right.
            float distance = this.Transformation.Position.X - player.Transformation.Position.X;

            

            if (blood.CurrentAnimation == "hit")
            {
                blood.Update();
            }


            if (CurrentAnimation != "hit")
            {
                // Outside the body's "hit" strip InCollision is cleared on every update, so it
                // stays set only during a flinch.
                this.InCollision = false;
            }

            // Once the player is dead, a living fighter drops any chase or attack and goes back to
            // Waiting.
            if (!player.IsAlive && this.State != State.Dead)
            {
                this.State = State.Waiting;

            }
           

            switch (State)
            {
                case State.Waiting:
                    // Beyond 32 units the fighter closes in; otherwise it starts an attack.
                    if (Math.Abs(distance) > 32)
                    {
                        // Between 33 and 63 units, with a jump available, it jumps once instead of
                        // walking.
                        if (Math.Abs(distance) < 64 && jump)
                        {
                            this.Play("jump");
                            jump = false;
                            break;
                        }
                        bool blocked = false;                        
                        // Left of the player it faces right; walking is blocked if the player's
                        // LCollision list has entries, and the right side checks RCollision in the
                        // same way.
                        if (distance <= 0 && CurrentAnimation != "jump")//align left
                        {
                            this.Transformation.Effects = SpriteEffects.None;
                            if (player.LCollision.Count != 0)
                                blocked = true;

                        }
                        if (distance > 0 && CurrentAnimation != "jump") //align right
                        {
                            this.Transformation.Effects = SpriteEffects.FlipHorizontally;
                            if (player.RCollision.Count != 0)
                                blocked = true;
                        }
                        if (!blocked)
                        {
                            this.Play("walk");
                        }
                        else if (CurrentAnimation != "idle")
                        {
                            // When blocked it stops walking but does not restart an idle strip
                            // that is already playing.
                            this.Stop();
                        }
                    }
                    else
                    {
                        if (CurrentAnimation == "walk")
                        {
                            this.Stop();

                        }

                        this.State = State.Attacking;
                        // First punch waits 100 ms plus 0 to 499 ms, so 100 to 599 ms.
                        this.attackTime = TimeSpan.FromMilliseconds(100 + new Random().Next(0, 500));

                    }
                    break;
                case State.Attacking:
                    // Attacking starts at 32 units but ends only beyond 40, so small steps in
                    // between do not flip the state back and forth.
                    if (Math.Abs(distance) > 40)
                    {
                        if (new Random().Next(0, 5) >= 3)
                        {
                            jump = true;
                        }
                        else
                        {
                            jump = false;
                        }
                        // Resetting the timer means the next approach starts its attack wait from
                        // zero.
                        this.currentTime = TimeSpan.Zero;
                        this.State = State.Waiting;
                    }
                    else
                    {
                        if (distance <= 0 && CurrentAnimation != "jump")//align left
                        {
                            this.Transformation.Effects = SpriteEffects.None;
                        }
                        if (distance > 0 && CurrentAnimation != "jump") //align right
                        {
                            this.Transformation.Effects = SpriteEffects.FlipHorizontally;
                        }

                        // Game time accumulates until the drawn wait is reached, then a punch
                        // plays and a new wait of 200 + 500..999, so 700 to 1199 ms, is drawn.
                        this.currentTime += GTime.ElapsedGameTime;
                        if (this.currentTime >= this.attackTime)
                        {
                            this.Play("punch");
                            this.currentTime = TimeSpan.Zero;
                            this.attackTime = TimeSpan.FromMilliseconds(200 + new Random().Next(500, 1000));
                        }
                    }
                    break;
                case State.Chasing:
                    // The roll starts facing the player, which sets which way its 30-unit movement
                    // carries it.
                    if (roll)
                    {
                        if (distance < 0)//align left
                        {
                            this.Transformation.Effects = SpriteEffects.None;
                        }
                        else //align right
                        {
                            this.Transformation.Effects = SpriteEffects.FlipHorizontally;
                        }

                        Play("roll");

                        this.startPos = (int)this.Transformation.Position.X;

                        roll = false;
                    }
                    else
                    {
                        // Without a pending roll, Chasing lasts until the roll strip is no longer
                        // current, then hands over to Waiting.
                        if (CurrentAnimation != "roll")
                        {
                            this.State = State.Waiting;
                        }

                    }
                    // A roll is cut after 600 units in its facing direction; starting at X 200
                    // facing right, it stops once X reaches 800.
                    if (this.Transformation.Effects == SpriteEffects.None && (int)this.Transformation.Position.X >= startPos + 600)
                    {
                        this.Stop();
                        this.State = State.Waiting;
                    }
                    if (this.Transformation.Effects == SpriteEffects.FlipHorizontally && (int)this.Transformation.Position.X <= startPos - 600)
                    {
                        this.Stop();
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
            base.Update();
        }
        #endregion

        #region Events
        public override void GetHit(PlayerChar player)
        {
            this.InCollision = true;

            // A jumping fighter takes no damage, though InCollision is already set.
            if (this.CurrentAnimation == "jump")
            {
                return;
            }

            // Resets the jump strip's duration and movement to its finished values, since
            // jumpStart may have changed them.
            this.jumpFinish(null, new AnimationArgs(this.Name, this.Animations["jump"]));

            // While rolling, only the player's "fire" move lands and it also ends the chase; any
            // other move is ignored.
            if (this.State == State.Chasing)
            {
                if (player.CurrentAnimation != "fire")
                {
                    return;
                }
                else
                {
                    this.State = State.Waiting;
                }
            }

            // No damage once HP is zero or less, so a dead fighter counts only once toward Killed.
            if (this.HP > 0)
            {
                if (player.CurrentAnimation == "kick" || player.CurrentAnimation == "melee" || player.CurrentAnimation == "heavy")
                {
                    // Melee takes 2 HP and one round of the player's ammo; kick, heavy and any
                    // other move take 1. From 9 HP, five melee hits go 9, 7, 5, 3, 1, -1, and
                    // death comes on the fifth.
                    if (player.CurrentAnimation == "melee")
                    {
                        this.HP -= 2;
                        player.Ammo--;
                    }
                    else
                    {
                        this.HP -= 1;
                    }
                }
                else
                {
                    this.HP -= 1;
                }
                
                this.Play("hit");
                AudioManager.Play("medium_hit", player.A_Listener, player.A_Emitter);

                if (this.HP <= 0)
                {
                    // The splash sits at the centre of the player's active rectangle, both on the
                    // killing blow and on an ordinary hit.
                    this.blood.Transformation.Position = new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2, player.ActiveRect.Y + player.ActiveRect.Height / 2);
                    this.blood.Play("hit");

                    Play("death");
                    // The death strip, raised layer depth and Dead state all change together, so
                    // Update stops chasing and attacking.
                    this.Transformation.LayerDpth += 3;
                    this.State = State.Dead;
                    EntityManager.Killed++;
                }
                else
                {
                    this.blood.Transformation.Position = new Vector2(player.ActiveRect.X+player.ActiveRect.Width/2 , player.ActiveRect.Y+player.ActiveRect.Height/2);
                    this.blood.Play("hit");
                }
               
            }
        }


        public void backDown(object sender, AnimationArgs e)
        {
            this.getDirection();
            // Restores the backward, upward death movement each time death starts.
            e.Sprite.Movement = new Vector2(-20, -10);
        }

        private void onRollEnd(object sender, AnimationArgs e)
        {
            // When a roll ends it restarts at frame 4, skipping frames 0 to 3, so the fighter
            // keeps rolling until Update stops it at 600 units or the strip changes.
            this.NextAnimation = "roll";
            this.NextFrame = 4;
            
            
        }

        public void onBackDownFrame(object sender, AnimationArgs e)
        { 
            e.Sprite.Movement = Vector2.Zero; 
        }

        void jumpStart(object sender, AnimationArgs e)
        {
            // At frame 4 the jump slows to 100 ms a frame and moves 40 units forward in the facing
            // direction.
            e.Sprite.Duration = TimeSpan.FromMilliseconds(100);
            e.Sprite.Movement = new Vector2(40, 0);
        }

        void jumpEnd(object sender, AnimationArgs e)
        {
            // At frame 8 forward movement stops and frames speed up to 80 ms.
            e.Sprite.Duration = TimeSpan.FromMilliseconds(80);
            e.Sprite.Movement = Vector2.Zero;

        }

        void jumpFinish(object sender, AnimationArgs e)
        {
            // Same values as jumpEnd; GetHit calls this directly to reset the jump strip.
            e.Sprite.Duration = TimeSpan.FromMilliseconds(80);
            e.Sprite.Movement = Vector2.Zero;
        }

        /// <summary>
        /// Facing as a unit vector: SpriteEffects.None gives (1,0), any flip gives (-1,0).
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

            // Called when the body's hit strip finishes, ending the flinch that GetHit started.
            this.InCollision = false;
        }
        #endregion
    }
}
