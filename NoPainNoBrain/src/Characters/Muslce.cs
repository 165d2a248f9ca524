/*
 * Runs a large melee enemy's AI, animation set and damage handling. Initialize creates a
 * blood-splash sprite and all of the enemy's animation strips, then attaches handlers to their
 * events. Each Update checks how far the enemy is horizontally from the first controlling player
 * and moves a state machine through chasing, waiting, attacking and the slam special. While the
 * knockback or death animation plays, Update instead runs a simple arc and clamps the enemy to the
 * floor height. GetHit subtracts HP, selects a hit reaction and can trigger a counter punch. The
 * animation handlers chain the two punches and change the slam timing.
 */
using System;
using Ultima;
using static Ultima.Core;
using Ultima.Characters;
using Ultima.Elements;
using Ultima.Module;
using Microsoft.Xna.Framework;
using Ultima_Platform;
using Microsoft.Xna.Framework.Graphics;
using Ultima.EArgs;

namespace NoPainNoBrain.Characters
{
    public class Muslce : PlatformEnemy
    {
        #region [ Fields ]

        /// <summary>
        /// The switch in Update reads this value. GetHit also sets it (to Attacking or Dead), and
        /// punch2End sets it back to Waiting.
        /// </summary>
        public State State;

        /// <summary>
        /// Counts up while the player is in range in Waiting and gains 20 ms for each hit taken in
        /// GetHit. When it reaches attackTime, a punch starts and the counter resets.
        /// </summary>
        private TimeSpan currentTime;
        private TimeSpan attackTime;

        /// <summary>
        /// The blood splash is updated and drawn only while its "hit" strip is playing.
        /// </summary>
        private AnimSprite blood;

        /// <summary>
        /// When true, the enemy runs rather than walks, starts attacking at 70 pixels instead of
        /// 40, and follows Attacking with a slam. It is cleared once the slam and expose animations
        /// have finished.
        /// </summary>
        private bool run;
        
        #endregion

        #region [ Constructors ]

        /// <summary>
        /// The sprite name is built from the type number; for example, 2 gives "bigzombie2".
        /// </summary>
        public Muslce(int type) : base("bigzombie" + type.ToString())
        { }

        public Muslce(string name, Vector2 position)
            : base(name, position)
        { }

        #endregion

        #region [ Base Methods ]

        public override void Initialize()
        {
            // Transformation specs
            Ground = 159;
            Transformation.BoundOffset = new Vector2(52, 48);
            Transformation.BoundSize = new Vector2(24, 32);
            Transformation.LayerDpth = 5f;

            //Inizializing fields
            currentTime = TimeSpan.Zero;
            attackTime = TimeSpan.Zero;
            State = State.Waiting;

            blood = new AnimSprite("blood");
            Strip bloodHit = new Strip("hit");

            // The splash has 7 frames of 35 ms each, about 245 ms in total, and plays once.
            bloodHit.Duration = new TimeSpan(0, 0, 0, 0, 35);
            bloodHit.Size = 32;
            bloodHit.RowIndex = 0;
            bloodHit.FramesCount = 7;
            bloodHit.OverwriteSameAnim = true;
            bloodHit.Loop = false;

            blood.Ground = 160;
            blood.SetIdle("");
            blood.AddAnimation(bloodHit.Name, bloodHit);
            blood.Transformation.Origin = new Vector2(16, 16);
            blood.Transformation.Size = 32;
            blood.Transformation.LayerDpth = 4f;

            blood.Initialize();

            Strip idle = new Strip("idle");
            idle.Duration = new TimeSpan(0, 0, 0, 0, 70);
            idle.Size = 128; // la dimensione in pixel di un frame
            idle.RowIndex = 0; //la riga degli sprite del pg
            idle.FramesCount = 4; //Quanti frame ci sono
            idle.Loop = true; //animazione looppante
            AddAnimation(idle.Name, idle);

            SetIdle("idle");
		
			Strip walk = new Strip("walk");
			walk.Duration = new TimeSpan(0, 0, 0, 0, 100);
			walk.Size = 128;
			walk.RowIndex = 1;
			walk.FramesCount = 8;
            walk.Priority = 1;
			walk.Loop = false;
			walk.Movement = new Vector2(12,0);
			AddAnimation(walk.Name, walk);

            Strip runStrip = new Strip("run");
            runStrip.Duration = new TimeSpan(0, 0, 0, 0, 120);
            runStrip.Size = 128;
            runStrip.RowIndex = 5;
            runStrip.FramesCount = 6;
            runStrip.Priority = 1;
            runStrip.Loop = true;
            runStrip.Movement = new Vector2(30, 0);
            AddAnimation(runStrip.Name, runStrip);

		    // The hurtbox is active only on collision frame 1: a 15×15 rectangle offset by (35,
		    // -7). When the strip finishes, punch1End queues punch2.
		    Strip punch1 = new Strip("punch1");
			punch1.Duration = new TimeSpan(0, 0, 0, 0, 100);
			punch1.Size = 128;
			punch1.RowIndex = 2;
			punch1.FramesCount = 3;
			punch1.Priority = 2;
			punch1.Loop = false;
            punch1.HoldLastFrame = false;
            punch1.StartCollisionFrame = 1;
            punch1.EndCollisionFrame = 1;
            punch1.ActiveRect = new Rectangle(0,0,15,15);
            punch1.ActiveOffset = new Vector2(35, -7);
            punch1.OnFinish += punch1End;
			AddAnimation(punch1.Name, punch1);

            // Uses the same sprite row as punch1 but with 6 frames, and its only collision frame
            // is frame 5. Its finish handler returns State to Waiting.
            Strip punch2 = new Strip("punch2");
            punch2.Duration = new TimeSpan(0, 0, 0, 0, 100);
            punch2.Size = 128;
            punch2.RowIndex = 2;
            punch2.FramesCount = 6;
            punch2.Priority = 2;
            punch2.Loop = false;
            punch2.HoldLastFrame = false;
            punch2.StartCollisionFrame = 5;
            punch2.EndCollisionFrame = 5;
            punch2.ActiveRect = new Rectangle(0, 0, 15, 15);
            punch2.ActiveOffset = new Vector2(35, -7);
            punch2.OnFinish += punch2End;
            AddAnimation(punch2.Name, punch2);

            Strip slam = new Strip("slam");
            slam.Duration = new TimeSpan(0, 0, 0, 0, 180);
            slam.Size = 128;
            slam.RowIndex = 6;
            slam.FramesCount = 5;
            slam.Priority = 4;
            slam.Loop = false;
            slam.HoldLastFrame = false;
            slam.Movement = new Vector2(40, 0);
            
            // Reaching these condition values fires slamStart and slamEnd. They change the slam's
            // frame duration to 300 ms and then to 120 ms.
            slam.StartCondition = 2;
            slam.EndCondition = 3;
            
            slam.OnStartCondition += slamStart;
            slam.OnEndCondition += slamEnd;

            slam.StartCollisionFrame = 1;
            slam.EndCollisionFrame = 1;
            slam.ActiveRect = new Rectangle(0,0,32,32);
            slam.ActiveOffset = new Vector2(-16, -16);
            
            AddAnimation(slam.Name, slam);

            Strip expose = new Strip("expose");
            expose.Duration = new TimeSpan(0,0,0,0,200);
            expose.Size = 128;
            expose.RowIndex = 7;
            expose.FramesCount = 4;
            expose.Priority = 4;
            expose.Loop = false;
            expose.HoldLastFrame = false;
            expose.Movement = Vector2.Zero;
            AddAnimation(expose.Name, expose);

            Strip hit = new Strip("hit");
            hit.Duration = new TimeSpan(0, 0, 0, 0, 100);
            hit.Size = 128;
            hit.RowIndex = 3;
            hit.FramesCount = 3;
            // The priority values go up from 1 for walk and run, to 2 for the punches, 4 for slam
            // and expose, 5 for hit and 7 for death and backdown.
            hit.Priority = 5;
            hit.Movement = new Vector2(-2, 0);
            hit.Loop = false;
            hit.HoldLastFrame = false;
            AddAnimation(hit.Name, hit);

            Strip death = new Strip("death");
            death.Duration = new TimeSpan(0, 0, 0, 0, 120);
            death.Size = 128;
            death.RowIndex = 4;
            death.FramesCount = 5;
            death.Priority = 7;
            death.Loop = false;
            death.HoldLastFrame = true;
            death.Movement = new Vector2(-20, -10);
            // backDown runs whenever death starts. It sets the movement back to (-20, -10) because
            // gravity in Update and onBackDownFrame change that value.
            death.OnPlay += backDown;
            AddAnimation(death.Name, death);

            Strip backdown = new Strip("backdown");
            backdown.Duration = new TimeSpan(0, 0, 0, 0, 120);
            backdown.Size = 128;
            backdown.RowIndex = 4;
            backdown.FramesCount = 7;
            backdown.Priority = 7;
            backdown.Loop = false;
            backdown.HoldLastFrame = false;
            backdown.Movement = new Vector2(-20, -10);
            // When condition 4 is reached, onBackDownFrame sets the movement to zero, and that
            // stops the gravity step in Update.
            backdown.StartCondition = 4;
            backdown.OnPlay += backDown;
            backdown.OnStartCondition += onBackDownFrame;
            AddAnimation(backdown.Name, backdown);


            run = false;
	        Random rand = new Random();
            if (rand.Next(0, 10) >= 5)
            {
                run = true;
            }
            run = true;
            State = State.Chasing;
            
            // Next(500, 1000) returns 500 to 999, so the first attack delay is between 700 and
            // 1199 ms. Later delays use a base of 700 instead, which gives 1200 to 1699 ms.
            attackTime = TimeSpan.FromMilliseconds(200 + new Random().Next(500, 1000));

            base.Initialize();
        }

        public override void LoadContent()
        {
            // HP is set here in LoadContent, not in Initialize. Every value of 0 or below counts
            // as dead in GetHit.
            HP = 15;
            blood.LoadContent();
            base.LoadContent();
        }

        public override void Draw()
        {
            base.Draw();
            if (blood.CurrentAnimation == "hit")
                blood.Draw();
        }

        public override void Update()
        {
            // The target is the player entity indexed by the first controlling player.
            PlayerChar player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];

            // When dx is positive the enemy is to the right of the player, so it flips
            // horizontally to face left.
            float dx = Transformation.Position.X - player.Transformation.Position.X;

            if (blood.CurrentAnimation == "hit")
            {
                blood.Update();
            }

            // Once the player is dead the AI is skipped, so the later !player.IsAlive check never sets
            // Waiting.
            if (!player.IsAlive)
            {
                base.Update();
                return;
            }

            // This handles the knockback and death arc. Once Y passes 125, the enemy is clamped
            // back to 125. For death, landing also sets movement to zero, slows the frames to 150
            // ms and clears InCollision.
            if (CurrentAnimation == "backdown" || CurrentAnimation == "death")
            {
                if (Transformation.Position.Y > 125f)
                {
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
                    // While in the air, death advances its animation one extra step on top of the
                    // one base.Update does.
                    if (CurrentAnimation == "death")
                        UpdateAnimation();
                    // This is gravity. Each update adds 0.1 × elapsed milliseconds to the vertical
                    // movement. At 16 ms per frame that adds 1.6, so a starting Y of -10 turns
                    // positive after 7 frames (-10 + 11.2 = 1.2) and the enemy falls back down.
                    if (Animation.Movement.Y != 0)
                        Animation.Movement += Vector2.UnitY * 0.1f * GTime.ElapsedGameTime.Milliseconds;
                }
                base.Update();
                return;
            }

            // InCollision stays set only while a hit reaction set by GetHit is still playing.
            if (CurrentAnimation != "hit" && CurrentAnimation != "crouch_hit" && CurrentAnimation != "backdown")
                InCollision = false;

            if (!player.IsAlive)
                State = State.Waiting;

            switch (State)
            {
                case State.Waiting:
                    if (dx > 0)
                    {
                        Transformation.Effects = SpriteEffects.FlipHorizontally;
                    }
                    else
                    {
                        Transformation.Effects = SpriteEffects.None;
                    }
                    // When the player moves more than 45 pixels away, the enemy goes back to
                    // chasing. Otherwise it counts time toward its next punch.
                    if (Math.Abs(dx) > 45)
                    {
                        State = State.Chasing;
                        Stop();
                    }
                    else
                    {
                        currentTime += GTime.ElapsedGameTime;
                        if (currentTime >= attackTime)
                        {
                            State = State.Attacking;
                            Play("punch1");
                            currentTime = TimeSpan.Zero;
                            // Each new attack delay is drawn at random between 1200 and 1699 ms.
                            attackTime = TimeSpan.FromMilliseconds(700 + new Random().Next(500, 1000));
                        }
                    }
                    break;

                case State.Attacking:
                    // This runs on the update after a punch starts. With run set, the slam
                    // replaces the punch. Without it, the enemy goes straight back to Waiting and
                    // the punch keeps playing.
                    if (run == true)
                    {
                        State = State.Special;
                        Play("slam");
                    }
                    else
                    {
                        State = State.Waiting;
                    }
                    break;

                case State.Special:
                    // Special lasts until neither slam nor expose is playing. It then clears run,
                    // so later chases walk and use the 40-pixel range.
                    if (CurrentAnimation != "slam" && CurrentAnimation != "expose")
                    {
                        run = false;
                        State = State.Waiting;
                    }
                    break;

                case State.Chasing:
                    // Example: with dx = -60, a running enemy is inside 70 and attacks. A walking
                    // one is outside 40, so it keeps walking toward the player with no flip.
                    float distance = 40;
                    if (run == true)
                    {
                        distance = 70;
                    }
                    if (Math.Abs(dx) < distance)
                    {
                        if (run == true)
                        {
                            State = State.Attacking;
                        }
                        else
                        {
                            State = State.Waiting;
                        }
                        Stop();
                    }
                    else
                    {
                        if (dx > 0)
                        {
                            Transformation.Effects = SpriteEffects.FlipHorizontally;

                        }
                        else
                        {
                            Transformation.Effects = SpriteEffects.None;
                        }
                        if (run == true)
                        {
                            Play("run");
                        }
                        else
                        {
                            Play("walk");
                        }
                    }
                    break;

                case State.Dead:
                    break;
            }

            base.Update();
        }

        public override void GetHit(PlayerChar player)
        {
            // Hits do nothing during the slam special.
            if (State == State.Special)
                return;

            // Each hit moves the attack timer on by 20 ms. If the timer reaches attackTime, the
            // enemy counter-punches and takes no damage from that hit.
            currentTime += TimeSpan.FromMilliseconds(20);

            if (currentTime >= attackTime)
            {
                State = State.Attacking;
                Play("punch1");
                currentTime = TimeSpan.Zero;
                attackTime = TimeSpan.FromMilliseconds(700 + new Random().Next(500, 1000));
                return;
            }

            // Once the enemy is dead, further hits are ignored.
            if (HP <= 0)
                return;

            InCollision = true;

            // Melee costs 2 HP and uses up one of the player's Ammo. Kick and heavy cost 1 HP. All
            // three cause knockback with backdown, and any other attack costs 1 HP and plays the
            // plain hit reaction.
            if (player.CurrentAnimation == "kick" || player.CurrentAnimation == "melee" || player.CurrentAnimation == "heavy")
            {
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

            AudioManager.Play("heavy_hit", player.A_Listener, player.A_Emitter);

            if (HP <= 0)
            {
                // The blood splash is placed at the centre of the player's active rectangle.
                // Adding 3 to the layer depth on death moves it from 5 to 8, and the kill counter
                // goes up.
                blood.Transformation.Position = new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2, player.ActiveRect.Y + player.ActiveRect.Height / 2);
                blood.Play("hit");
                Play("death");
                Transformation.LayerDpth += 3f;
                State = State.Dead;
                EntityManager.Killed ++;
            }
            else
            {
                blood.Transformation.Position = new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2, player.ActiveRect.Y + player.ActiveRect.Height / 2);
                blood.Play("hit");
            }
        }

        #endregion

        #region [ Animations event handlers ]

        public void backDown(object sender, AnimationArgs e)
        {
            getDirection();
            e.Sprite.Movement = new Vector2(-20, -10);
        }

        public void onBackDownFrame(object sender, AnimationArgs e)
        {
            e.Sprite.Movement = Vector2.Zero;
        }

        void punch1End(object sender, AnimationArgs e)
        {
            // Starts punch2 at frame 4 after punch1 ends.
            NextAnimation = "punch2";
            NextFrame = 4;
        }

        void punch2End(object sender, AnimationArgs e)
        {
            State = State.Waiting;
        }

        void slamStart(object sender, EventArgs e)
        {
            Animations["slam"].Duration = TimeSpan.FromMilliseconds(300);
        }

        void slamEnd(object sender, EventArgs e)
        {
            Animations["slam"].Duration = TimeSpan.FromMilliseconds(120);
        }
        #endregion
        #region [ Properties ]

        public Vector2 getDirection()
        {
            // Returns +X when the sprite is not flipped and -X when it is flipped horizontally.
            return (Transformation.Effects == SpriteEffects.None) ? new Vector2(1, 0) : new Vector2(-1, 0);
        }

        #endregion
    }
}
