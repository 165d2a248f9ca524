/*
 * Implements a melee enemy that walks up to the controlled player, punches after random delays,
 * and reacts to hits with hurt, knock-back and death animations and a blood splash. Initialize
 * registers the animation strips and the blood sprite. Update runs a small State machine against
 * the player's position each frame, and GetHit lowers HP and picks the reaction. The animation
 * event handlers clear InCollision, play sounds and shape the knock-back arc that Update also
 * changes.
 */
#region

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima;
using Ultima.Characters;
using static Ultima.Core;
using Ultima.EArgs;
using Ultima.Elements;
using Ultima_Platform;

#endregion

namespace NoPainNoBrain.Characters
{
    public class Zombie : PlatformEnemy
    {
        #region Atributos Privados

        /// <summary>
        /// Selects the branch of the AI switch in Update; only Waiting and Attacking have
        /// behaviour.
        /// </summary>
        public State State;
        /// <summary>
        /// Time built up toward attackTime while in Attacking.
        /// </summary>
        private TimeSpan currentTime;
        /// <summary>
        /// Random delay before the next attack, from 700 to 1199 ms: 200 plus Random.Next(500,
        /// 1000), whose upper bound is exclusive.
        /// </summary>
        private TimeSpan attackTime;
        /// <summary>
        /// Separate one-shot splash sprite, placed at the player's active rectangle on each hit.
        /// </summary>
        private AnimSprite blood;

        #endregion

        #region C:tor

        public Zombie(string name) : base(name)
        {
        }

        public Zombie(string name, Vector2 position) : base(name, position)
        {
        }

        #endregion

        #region IGameElement

        public override void Initialize()
        {
            Ground = 159f;
            Transformation.BoundOffset = new Vector2(19, 16);
            Transformation.BoundSize = new Vector2(24, 32);
            Transformation.LayerDpth = 5f;
            currentTime = TimeSpan.Zero;
            attackTime = TimeSpan.Zero;
            State = State.Waiting;
            blood = new AnimSprite("blood");

            var bloodHit = new Strip("hit");
            bloodHit.Duration = new TimeSpan(0, 0, 0, 0, 35);
            bloodHit.Size = 32;
            bloodHit.RowIndex = 0;
            bloodHit.FramesCount = 7;
            bloodHit.LayerDepht = 4f;
            bloodHit.OverwriteSameAnim = true;
            // Seven 35 ms frames with no loop, about 245 ms, so the splash plays once per hit.
            bloodHit.Loop = false;
            blood.Ground = 160;
            blood.SetIdle(string.Empty);
            blood.AddAnimation(bloodHit.Name, bloodHit);
            blood.Transformation.Origin = new Vector2(16, 16);
            blood.Transformation.Size = 32;
            blood.Transformation.LayerDpth = 4f;
            blood.Initialize();

            var idle = new Strip("idle");
            idle.Duration = new TimeSpan(0, 0, 0, 0, 70);
            idle.Size = 64;
            idle.RowIndex = 0;
            idle.FramesCount = 4;
            idle.Loop = true;
            AddAnimation(idle.Name, idle);
            SetIdle("idle");

            var walk = new Strip("walk");
            walk.Duration = new TimeSpan(0, 0, 0, 0, 100);
            walk.Size = 64;
            walk.RowIndex = 1;
            walk.FramesCount = 6;
            walk.Priority = 1;
            walk.Loop = false;
            walk.Movement = new Vector2(15, 0);

            AddAnimation(walk.Name, walk);

            var punch = new Strip("punch");
            punch.Duration = new TimeSpan(0, 0, 0, 0, 100);
            punch.Size = 64;
            punch.RowIndex = 2;
            punch.FramesCount = 4;
            punch.Priority = 2;
            punch.Loop = false;
            punch.HoldLastFrame = false;
            // The punch collides only on frame 2, with a 15 by 15 rectangle offset 23 pixels
            // forward.
            punch.StartCollisionFrame = 2;
            punch.EndCollisionFrame = 2;
            punch.ActiveRect = new Rectangle(0, 0, 15, 15);
            punch.ActiveOffset = new Vector2(23, 0);
            punch.OnPlay -= playSound;
            punch.OnPlay += playSound;

            AddAnimation(punch.Name, punch);

            var crouch = new Strip("crouch");
            crouch.Duration = new TimeSpan(0, 0, 0, 0, 100);
            crouch.Size = 64;
            crouch.RowIndex = 3;
            crouch.FramesCount = 2;
            crouch.Priority = 1;
            crouch.Loop = false;
            // Crouch holds its last frame, so the zombie stays down until another animation
            // replaces it.
            crouch.HoldLastFrame = true;

            AddAnimation(crouch.Name, crouch);

            var crouchPunch = new Strip("crouch_punch");
            crouchPunch.Duration = new TimeSpan(0, 0, 0, 0, 50);
            crouchPunch.Size = 64;
            crouchPunch.RowIndex = 4;
            crouchPunch.FramesCount = 3;
            crouchPunch.Priority = 4;
            crouchPunch.Loop = false;
            crouchPunch.HoldLastFrame = false;
            crouchPunch.StartCollisionFrame = 1;
            crouchPunch.EndCollisionFrame = 1;
            crouchPunch.ActiveRect = new Rectangle(0, 0, 15, 15);
            // Same active rectangle as punch, but 7 pixels lower to match the crouched pose.
            crouchPunch.ActiveOffset = new Vector2(23, 7);
            crouchPunch.OnPlay -= playSound;
            crouchPunch.OnPlay += playSound;

            AddAnimation(crouchPunch.Name, crouchPunch);

            var hit = new Strip("hit");
            hit.Duration = new TimeSpan(0, 0, 0, 0, 100);
            hit.Size = 64;
            hit.RowIndex = 6;
            hit.FramesCount = 3;
            hit.Priority = 5;
            // Small backward drift while reeling from a hit.
            hit.Movement = new Vector2(-2, 0);
            hit.Loop = false;
            hit.HoldLastFrame = false;
            hit.OnFinish -= activateHit;
            hit.OnFinish += activateHit;

            AddAnimation(hit.Name, hit);
            var crouchHit = new Strip("crouch_hit");
            crouchHit.Duration = new TimeSpan(0, 0, 0, 0, 100);
            crouchHit.Size = 64;
            crouchHit.RowIndex = 7;
            crouchHit.FramesCount = 3;
            crouchHit.Priority = 5;
            crouchHit.Loop = false;
            crouchHit.HoldLastFrame = false;
            crouchHit.Movement = new Vector2(-2, 0);
            crouchHit.OnFinish -= activateHit;
            crouchHit.OnFinish += activateHit;

            AddAnimation(crouchHit.Name, crouchHit);

            var backdown = new Strip("backdown");
            backdown.Duration = new TimeSpan(0, 0, 0, 0, 120);
            backdown.Size = 64;
            backdown.RowIndex = 8;
            backdown.FramesCount = 7;
            backdown.Priority = 6;
            backdown.Loop = false;
            backdown.HoldLastFrame = false;
            // The knock-back launches with movement (-20, -10). Update adds downward acceleration
            // to Y each frame, and onBackDownFrame zeroes the movement at StartCondition 4.
            backdown.Movement = new Vector2(-20, -10);
            backdown.StartCondition = 4;
            backdown.OnFinish -= activateHit;
            backdown.OnFinish += activateHit;
            backdown.OnPlay -= backDown;
            backdown.OnPlay += backDown;
            backdown.OnStartCondition -= onBackDownFrame;
            backdown.OnStartCondition += onBackDownFrame;

            AddAnimation(backdown.Name, backdown);

            var death = new Strip("death");
            death.Duration = new TimeSpan(0, 0, 0, 0, 240);
            death.Size = 64;
            // Death reuses row 8 of the backdown strip but stops after 5 frames and holds the last
            // one, leaving the body down.
            death.RowIndex = 8;
            death.FramesCount = 5;
            death.Priority = 7;
            death.Loop = false;
            death.HoldLastFrame = true;
            death.Movement = new Vector2(-20, -10);
            death.OnPlay -= backDown;
            death.OnPlay += backDown;

            AddAnimation(death.Name, death);

            base.Initialize();
        }

        public override void LoadContent()
        {
            blood.LoadContent();
            base.LoadContent();
        }

        public override void Draw()
        {
            // The splash is drawn after the body and only while its hit animation is current.
            base.Draw();
            if (blood.CurrentAnimation == "hit")
            {
                blood.Draw();
            }
        }

        public override void Update()
        {
            // Targets the player held by the first input slot; every distance below is measured
            // against it.
            var player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];

            // A negative deltaX means the player is at greater X, to the right.
            var deltaX = Transformation.Position.X - player.Transformation.Position.X;

            if (blood.CurrentAnimation == "hit")
            {
                blood.Update();
            }

            // Knock-back and death bypass the AI. While Y is greater than 125 it is clamped back
            // to 125; otherwise the arc continues.
            if (CurrentAnimation == "backdown" || CurrentAnimation == "death")
            {
                if (Transformation.Position.Y > 125)
                {
                    // Landing during death stops the movement, slows the remaining frames to 150
                    // ms and clears InCollision; backdown keeps its own timing.
                    if (CurrentAnimation != "backdown")
                    {
                        Animation.Movement = Vector2.Zero;
                        Animation.Duration = TimeSpan.FromMilliseconds(150);
                        InCollision = false;
                    }

                    Transformation.Position = new Vector2(Transformation.Position.X, 125);
                }
                else
                {
                    if (CurrentAnimation == "death")
                    {
                        // While death is still above Y 125, UpdateAnimation is called here as well
                        // as the base.Update below.
                        UpdateAnimation();
                    }

                    if (Animation.Movement.Y != 0)
                    {
                        // Gravity: each frame adds 0.1 per elapsed millisecond to Y movement. For
                        // example, 16 ms adds 1.6, so the starting -10 reaches about zero after
                        // 100 ms. It is skipped once Y is exactly zero, so zeroed movement stays
                        // still.
                        Animation.Movement += Vector2.UnitY * .1f * GTime.ElapsedGameTime.Milliseconds;
                    }
                }

                base.Update();
                return;
            }

            // InCollision stays set only during hit reactions; activateHit clears it when they
            // finish.
            if (CurrentAnimation != "hit" && CurrentAnimation != "crouch_hit" && CurrentAnimation != "backdown")
            {
                InCollision = false;
            }

            // Forcing Waiting every frame means the Attacking case never runs while the player is
            // dead, so no attacks start.
            if (!player.IsAlive)
            {
                State = State.Waiting;
            }

            switch (State)
            {
                case State.Waiting:
                    // Beyond 32 pixels the zombie turns and walks toward the player; within 32 it
                    // switches to Attacking. Attacking only gives up past 35, so between 32 and 35
                    // pixels it keeps attacking.
                    if (Math.Abs(deltaX) > 32)
                    {
                        var noWay = false;
                        if (deltaX < 0)
                        {
                            Transformation.Effects = SpriteEffects.None;

                            // If the player's collision list on the side facing the zombie is not
                            // empty, the approach is blocked and the zombie stops instead of
                            // walking.
                            if (player.LCollision.Count != 0)
                            {
                                noWay = true;
                            }
                        }
                        else
                        {
                            Transformation.Effects = SpriteEffects.FlipHorizontally;
                            if (player.RCollision.Count != 0)
                            {
                                noWay = true;
                            }
                        }

                        if (!noWay)
                        {
                            Play("walk");
                        }
                        else if (CurrentAnimation != "idle")
                        {
                            // Stop is skipped when the zombie is already idle.
                            Stop();
                        }
                    }
                    else
                    {
                        if (CurrentAnimation == "walk")
                        {
                            Stop();
                        }

                        State = State.Attacking;
                        attackTime = TimeSpan.FromMilliseconds(200 + new Random().Next(500, 1000));
                    }

                    break;
                case State.Attacking:
                    if (Math.Abs(deltaX) > 35)
                    {
                        currentTime = TimeSpan.Zero;
                        State = State.Waiting;
                    }
                    else
                    {
                        if (deltaX < 0)
                        {
                            Transformation.Effects = SpriteEffects.None;
                        }
                        else
                        {
                            Transformation.Effects = SpriteEffects.FlipHorizontally;
                        }

                        // Once the delay runs out, the attack chosen matches the player's stance.
                        currentTime += GTime.ElapsedGameTime;
                        if (currentTime >= attackTime)
                        {
                            if (player.CurrentAnimation != "crouch" && player.CurrentAnimation != "crouch_punch")
                            {
                                // A standing player is punched. Crouch is stopped first because it
                                // holds its last frame.
                                if (CurrentAnimation == "crouch")
                                {
                                    Stop();
                                }

                                Play("punch");
                            }
                            else
                            {
                                // Against a crouching player the zombie first crouches. Only at
                                // the next elapsed delay does it throw crouch_punch, then it
                                // returns to frame 1 of crouch.
                                if (CurrentAnimation != "crouch")
                                {
                                    Play("crouch");
                                }
                                else
                                {
                                    Play("crouch_punch");
                                    NextAnimation = "crouch";
                                    NextFrame = 1;
                                }
                            }

                            currentTime = TimeSpan.Zero;
                            attackTime = TimeSpan.FromMilliseconds(200 + new Random().Next(500, 1000));
                        }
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

        public override void GetHit(PlayerChar player)
        {
            // A dead zombie ignores further hits, so EntityManager.Killed counts each zombie once.
            if (HP <= 0)
            {
                return;
            }

            // Set on every accepted hit; Update leaves it set while a reaction animation plays.
            InCollision = true;

            if (player.CurrentAnimation == "crouch_punch")
            {
                HP -= 1;
                Play("crouch_hit");
            }
            else if (player.CurrentAnimation == "kick" || player.CurrentAnimation == "melee" || player.CurrentAnimation == "heavy")
            {
                // Kick, melee and heavy all knock the zombie back. Melee costs 2 HP and one unit
                // of player ammo; the other two cost 1 HP.
                if (player.CurrentAnimation == "melee")
                {
                    HP -= 2;
                    player.Ammo--;
                }
                else
                {
                    HP -= 1;
                }

                Play("backdown");
            }
            else
            {
                HP -= 1;
                Play("hit");
            }

            AudioManager.Play("light_hit", player.A_Listener, player.A_Emitter);
            if (HP <= 0)
            {
                // The splash is centred on the player's active rectangle using integer division: X
                // 100 and width 15 give 107.
                blood.Transformation.Position = new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2, player.ActiveRect.Y + player.ActiveRect.Height / 2);
                blood.Play("hit");
                Play("death");
                // Layer depth rises from 5 to 8 on death.
                Transformation.LayerDpth += 3f;
                State = State.Dead;
                EntityManager.Killed++;
            }
            else
            {
                blood.Transformation.Position = new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2, player.ActiveRect.Y + player.ActiveRect.Height / 2);
                blood.Play("hit");
            }
        }
        #endregion

        #region Events

        public void backDown(object sender, AnimationArgs e)
        {
            getDirection();
            // Resets the launch movement each time backdown or death begins, because Update's
            // gravity changes it during the arc.
            e.Sprite.Movement = new Vector2(-20, -10);
        }

        public void onBackDownFrame(object sender, AnimationArgs e)
        {
            // Fired at backdown's StartCondition of 4, ending the knock-back drift.
            e.Sprite.Movement = Vector2.Zero;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unflipped means facing positive X, matching Update setting Effects to None when deltaX
        /// is negative.
        /// </summary>
        public Vector2 getDirection()
        {
            if (Transformation.Effects == SpriteEffects.None)
            {
                return new Vector2(1, 0);
            }

            return new Vector2(-1, 0);
        }

        public void activateHit(object sender, AnimationArgs e)
        {
            // After a crouching hit, the zombie returns to the held crouch pose at frame 1 instead
            // of idle.
            if (CurrentAnimation == "crouch_hit")
            {
                NextAnimation = "crouch";
                NextFrame = 1;
            }

            // Runs when hit, crouch_hit and backdown finish.
            InCollision = false;
        }

        private void playSound(object sender, EventArgs e)
        {
            // Hooked to OnPlay of punch and crouch_punch, so each attack start plays the attack
            // sound.
            AudioManager.Play("attack", true);
        }

        #endregion
    }
}
