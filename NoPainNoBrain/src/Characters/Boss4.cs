/*
 * Runs a boss enemy through its own attack cycle, kept in exStatus. The boss chases the player and
 * punches when close, and after enough completed punches walks to a wall. There it throws two
 * knives, rushes in for a final slash, and then rests for three seconds before starting again.
 * Update reads the player's position each frame and picks the animation for the current exStatus,
 * while callbacks attached to the animation strips in Initialize move exStatus forward and launch
 * the knives, so the cycle only advances when those strips reach their trigger frames or finish.
 * GetHit takes damage only outside the attack and wall-walking states, and drawExtra draws the
 * remaining HP as a row of icons. Initialize must run before LoadContent, Update or Draw, because
 * it creates the blood effect and both knives.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ultima;
using Ultima.Characters;
using static Ultima.Core;
using Ultima.EArgs;
using Ultima.Elements;
using Ultima_Platform;
namespace NoPainNoBrain.Characters
{
    /// <summary>
    /// The base State only ever becomes Waiting or Dead here; exStatus carries the real behaviour,
    /// and HP starts at 35.
    /// </summary>
    public class Boss4 : PlatformEnemy
    {
        public State State;
        /// <summary>
        /// Selects the branch of the switch in Update and is changed both there and by the
        /// animation callbacks.
        /// </summary>
        public ExStatus exStatus;
        /// <summary>
        /// currentTime adds up elapsed game time only while exStatus is KnifeOnGround, to time the
        /// three-second rest.
        /// </summary>
        private TimeSpan currentTime, attackTime;
        /// <summary>
        /// Counts finished punches; addHitCount resets it when it sends the boss to a wall.
        /// </summary>
        private int hitCount;
        /// <summary>
        /// Hit effect, updated and drawn only while its current animation is "hit".
        /// </summary>
        private AnimSprite blood;
        /// <summary>
        /// knife1 is launched by up_throw at height 120 and knife2 by down_throw at height 128.
        /// </summary>
        private Knife knife1, knife2;
        #region Constructor
        public Boss4() : base("boss4") { }
        public Boss4(string name, Vector2 position)
            : base(name, position) { }
        #endregion

        #region Initialization
        public override void Initialize()
        {
            #region Basic Setup
            Ground = 162f;
            Transformation.BoundOffset = new Vector2(48, 64);
            Transformation.BoundSize = new Vector2(32, 32);
            Transformation.LayerDpth = 5.0f;
            Transformation.Effects = SpriteEffects.FlipHorizontally;
            currentTime = TimeSpan.Zero;
            attackTime = TimeSpan.Zero;
            hitCount = 0;
            // The Y value 93 is also the floor that Update clamps to when backdown or death
            // carries the boss downward.
            Transformation.Position = new Vector2(300, 93);
            State = State.Waiting;
            knife1 = new Knife();
            knife2 = new Knife();
            #endregion

            #region Boss Life Setup
            // Registered under the key "boss4" so drawExtra can draw it behind the HP icons.
            Sprite lifeBar = new Ultima.Elements.Sprite("healthBoss4");
            lifeBar.Transformation.Position = new Vector2(101, 190);
            GUI.AddGeneric("boss4", lifeBar);
            #endregion

            #region Blood (hit effect)
            blood = new AnimSprite("blood");
            // Seven frames of 35 ms each, not looping, so one blood splash lasts about 245 ms.
            Strip animHit = new Strip("hit")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 35),
                Size = 32,
                RowIndex = 0,
                FramesCount = 7,
                OverwriteSameAnim = true,
                Loop = false
            };
            blood.Ground = 160f;
            blood.SetIdle(string.Empty);
            blood.AddAnimation(animHit.Name, animHit);
            blood.Transformation.Origin = new Vector2(16, 16);
            blood.Transformation.Size = 32;
            blood.Transformation.LayerDpth = 4.0f;
            blood.Initialize();
            #endregion

            #region Animations
            Strip animation = new Strip("idle")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 70),
                Size = 128,
                RowIndex = 0,
                FramesCount = 1,
                Loop = true
            };
            AddAnimation(animation.Name, animation);
            SetIdle("idle");
            // Walk moves the boss 30 units along X per play; ReachingLeft, ReachingRight, Chasing
            // and LastChase all depend on it.
            animation = new Strip("walk")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 70),
                Size = 128,
                RowIndex = 1,
                FramesCount = 7,
                Priority = 1,
                Loop = false,
                Movement = new Vector2(30.0f, 0.0f)
            };
            AddAnimation(animation.Name, animation);
            // The punch hurts only on frame 3, and each finished punch calls addHitCount, which
            // decides when the wall-and-knife phase begins.
            animation = new Strip("punch")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 100),
                Size = 128,
                RowIndex = 2,
                FramesCount = 5,
                Priority = 2,
                LayerDepht = 0.4f,
                Loop = false,
                HoldLastFrame = false,
                StartCollisionFrame = 3,
                EndCollisionFrame = 3,
                ActiveRect = new Rectangle(0, 0, 15, 15),
                ActiveOffset = new Vector2(26f, 32f)
            };
            // Removing the handler before adding it keeps a single subscription even if this code
            // runs again.
            animation.OnFinish -= addHitCount;
            animation.OnFinish += addHitCount;
            AddAnimation(animation.Name, animation);
            // onThrow launches a knife through OnStartCondition (StartCondition 3), and endThrow
            // moves exStatus on only when the strip finishes.
            animation = new Strip("up_throw")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 100),
                Size = 128,
                RowIndex = 3,
                FramesCount = 6,
                Priority = 2,
                Loop = false,
                StartCondition = 3,
            };
            animation.OnFinish -= endThrow;
            animation.OnFinish += endThrow;
            animation.OnStartCondition -= onThrow;
            animation.OnStartCondition += onThrow;
            AddAnimation(animation.Name, animation);
            animation = new Strip("down_throw")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 100),
                Size = 128,
                RowIndex = 4,
                FramesCount = 6,
                Priority = 2,
                Loop = false,
                StartCondition = 3,
            };
            animation.OnFinish -= endThrow;
            animation.OnFinish += endThrow;
            animation.OnStartCondition -= onThrow;
            animation.OnStartCondition += onThrow;
            AddAnimation(animation.Name, animation);
            // Both endHit and changeSpeed run on OnStartCondition in the order they are
            // subscribed, so the Movement of 50 that endHit sets is zeroed again by changeSpeed
            // straight after.
            animation = new Strip("last_hit")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 70),
                Size = 128,
                RowIndex = 7,
                FramesCount = 6,
                Priority = 2,
                Loop = false,
                HoldLastFrame = true,
                StartCondition = 5,
                Movement = new Vector2(40, 0),
                StartCollisionFrame = 4,
                EndCollisionFrame = 4,
                ActiveRect = new Rectangle(0, 0, 15, 15),
                ActiveOffset = new Vector2(26f, 32f)
            };
            animation.OnStartCondition -= endHit;
            animation.OnStartCondition += endHit;
            animation.OnStartCondition -= changeSpeed;
            animation.OnStartCondition += changeSpeed;
            AddAnimation(animation.Name, animation);
            // Priority 5 lets a hit reaction override walk and attack strips; activateHit on
            // finish allows the next hit to land.
            animation = new Strip("hit")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 100),
                Size = 128,
                RowIndex = 5,
                FramesCount = 3,
                Priority = 5,
                Loop = false,
                HoldLastFrame = false
            };
            animation.OnFinish -= activateHit;
            animation.OnFinish += activateHit;
            AddAnimation(animation.Name, animation);
            // Played when the boss is struck in KnifeOnGround; GetHit queues last_hit to follow
            // it.
            animation = new Strip("down_hit")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 100),
                Size = 128,
                RowIndex = 8,
                FramesCount = 3,
                Priority = 5,
                Loop = false,
                HoldLastFrame = false,
            };
            animation.OnFinish -= activateHit;
            animation.OnFinish += activateHit;
            AddAnimation(animation.Name, animation);
            // Sends the boss along (-20, -10) at first; Update adds downward speed each frame, and
            // onBackDownFrame stops the motion at StartCondition 4.
            animation = new Strip("backdown")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 120),
                Size = 128,
                RowIndex = 6,
                FramesCount = 6,
                Priority = 6,
                Loop = false,
                HoldLastFrame = false,
                Movement = new Vector2(-20.0f, -10.0f),
                StartCondition = 4
            };
            animation.OnFinish -= activateHit;
            animation.OnFinish += activateHit;
            animation.OnPlay -= backDown;
            animation.OnPlay += backDown;
            animation.OnStartCondition -= onBackDownFrame;
            animation.OnStartCondition += onBackDownFrame;
            AddAnimation(animation.Name, animation);
            // Uses the same sprite row as backdown but runs slower, has the highest priority, and
            // holds its last frame.
            animation = new Strip("death")
            {
                Duration = new TimeSpan(0, 0, 0, 0, 240),
                Size = 128,
                RowIndex = 6,
                FramesCount = 4,
                Priority = 7,
                Loop = false,
                HoldLastFrame = true,
                Movement = new Vector2(-20.0f, -10.0f)
            };
            animation.OnPlay -= backDown;
            animation.OnPlay += backDown;
            AddAnimation(animation.Name, animation);
            #endregion

            #region Knives
            knife1.Initialize();
            knife2.Initialize();
            #endregion

            // The animations are added before base.Initialize.
            base.Initialize();

            #region Life and Status
            // At one HP per ordinary hit, 35 hits defeat the boss; melee hits take two.
            HP = 35;
            exStatus = ExStatus.Waiting;
            #endregion
        }

        /// <summary>
        /// Restores every value that the fight changes, including the last_hit speed that
        /// KnifeOnGround raises to 50.
        /// </summary>
        public override void Restart()
        {
            currentTime = TimeSpan.Zero;
            attackTime = TimeSpan.Zero;
            hitCount = 0;
            Transformation.Position = new Vector2(300, 93);
            Transformation.Effects = SpriteEffects.FlipHorizontally;
            Transformation.LayerDpth = 5.0f;
            State = State.Waiting;
            exStatus = ExStatus.Waiting;
            // Puts both knives back to ReadyToGo so none stays in flight after a restart.
            knife1.Status = knife2.Status = KnifeStatus.ReadyToGo;
            Animations["last_hit"].Movement = new Vector2(40, 0);
            HP = 35;
            base.Restart();
        }
        #endregion

        #region Content & GUI
        public override void LoadContent()
        {
            // The blood effect and knives are separate sprites, so each loads its own content.
            blood.LoadContent();
            knife1.LoadContent();
            knife2.LoadContent();
            base.LoadContent();
        }
        #endregion

        #region Events
        /// <summary>
        /// Removing drawExtra before adding it means repeated registration cannot draw the health
        /// bar twice.
        /// </summary>
        public override void RegisterEvent()
        {
            GUI.DrawExtra -= drawExtra;
            GUI.DrawExtra += drawExtra;
        }

        public override void UnRegisterEvent()
        {
            GUI.DrawExtra -= drawExtra;
        }
        #endregion

        #region Logic
        #region Draw
        public override void Draw()
        {
            base.Draw();
            // The blood effect is drawn only while its hit animation is current.
            if (blood.CurrentAnimation == "hit")
            {
                blood.Draw();
            }
            knife1.Draw();
            knife2.Draw();
        }

        public override void Debug()
        {
            knife1.Debug();
            knife2.Debug();
            base.Debug();
        }

        #endregion

        #region Update
        public override void Update()
        {
            // Always tracks the player chosen by the first controlling input.
            PlayerChar player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];
            // A negative value means the player is to the right, so the boss faces with no flip.
            // Example: boss at 300, player at 380 gives -80, so it faces right and keeps chasing
            // because 80 is not below 50.
            float directionX = Transformation.Position.X - player.Transformation.Position.X;
            // Blood and knives are updated before the early returns below, so they keep moving
            // while the boss is knocked back or the player is down.
            if (blood.CurrentAnimation == "hit")
            {
                blood.Update();
            }
            knife1.Update();
            knife2.Update();
            // While the player is dead or inactive only base.Update runs, so exStatus stays
            // frozen.
            if (!player.IsAlive || !player.IsActive)
            {
                base.Update();
                return;
            }
            // A knife hurts only while Thrown, with Collide set, and when the player is not
            // rolling; resetting it to ReadyToGo makes each throw hit at most once.
            if(knife1.Transformation.CollisionRect.Intersects(player.Transformation.CollisionRect) && knife1.Collide && knife1.Status==KnifeStatus.Thrown && player.CurrentAnimation != "roll")
            {
                player.GetHit(this);
                knife1.Collide = false;
                knife1.Status = KnifeStatus.ReadyToGo;
            }
            if (knife2.Transformation.CollisionRect.Intersects(player.Transformation.CollisionRect) && knife2.Collide && knife2.Status == KnifeStatus.Thrown && player.CurrentAnimation != "roll")
            {
                player.GetHit(this);
                knife2.Collide = false;
                knife2.Status = KnifeStatus.ReadyToGo;
            }
            // The hit guard in GetHit is lifted as soon as the boss is out of every hit reaction.
            if (CurrentAnimation != "hit" &&
                CurrentAnimation != "down_hit" &&
                CurrentAnimation != "backdown")
            {
                InCollision = false;
            }
            // Backdown and death carry the boss through an arc, and the rest of the state machine
            // is skipped until they end.
            if (CurrentAnimation == "backdown" || CurrentAnimation == "death")
            {
                // Past the floor line the boss is pulled back to Y 93; if dying, it also stops
                // drifting and its frames slow to 150 ms.
                if (Transformation.Position.Y > 93)
                {
                    if (CurrentAnimation != "backdown")
                    {
                        Animation.Movement = Vector2.Zero;
                        Animation.Duration = TimeSpan.FromMilliseconds(150);
                        InCollision = false;
                    }
                    Transformation.Position = new Vector2(Transformation.Position.X, 93);
                }
                else
                {
                    // The death animation gets an extra UpdateAnimation call here on top of
                    // base.Update.
                    if (CurrentAnimation == "death")
                    {
                        UpdateAnimation();
                    }

                    // Acts as gravity on the arc. At 16 ms per frame, Y grows by 1.6 each frame,
                    // so the -10 from backDown turns downward after 7 frames. Once onBackDownFrame
                    // sets Y to zero, this check stops adding to it.
                    if (Animation.Movement.Y != 0)
                    {
                        Animation.Movement += Vector2.UnitY * 0.1f * GTime.ElapsedGameTime.Milliseconds;
                    }
                }
                base.Update();
                return;
            }
            if (!player.IsAlive)
            {
                State = State.Waiting;
            }

            switch (exStatus)
            {
                // Only turns to face the player, then moves to Chasing on the next frame.
                case ExStatus.Waiting:
                    #region Waiting
                    if (directionX < 0)
                    {
                        Transformation.Effects = SpriteEffects.None;
                    }
                    else
                    {
                        Transformation.Effects = SpriteEffects.FlipHorizontally;
                    }
                    exStatus = ExStatus.Chasing;
                    break;
                #endregion

                case ExStatus.Chasing:
                    #region Chasing
                    if (directionX < 0)
                    {
                        Transformation.Effects = SpriteEffects.None;
                    }
                    else
                    {
                        Transformation.Effects = SpriteEffects.FlipHorizontally;
                    }
                    Play("walk");
                    // Under 50 units the boss switches to punching; Slashing goes back to chasing
                    // only above 50, so a gap of exactly 50 keeps it punching.
                    if (Math.Abs(directionX) < 50)
                    {
                        exStatus = ExStatus.Slashing;
                    }
                    break;
                #endregion

                case ExStatus.Slashing:
                    #region Slashing
                    if (Math.Abs(directionX) > 50)
                    {
                        exStatus = ExStatus.Chasing;
                    }
                    else
                    {
                        // While punching, exStatus changes only through addHitCount when a punch
                        // finishes.
                        Play("punch");
                    }
                    break;
                #endregion

                // Facing is not updated here, so the boss keeps the direction it had when
                // addHitCount chose this state.
                case ExStatus.ReachingLeft:
                    #region Reaching left wall
                    Play("walk");
                    // Calling Stop ends the walk before the throw starts.
                    if (Transformation.Position.X <= 70)
                    {
                        Stop();
                        exStatus = ExStatus.UpThrow;
                    }
                    break;
                #endregion

                case ExStatus.ReachingRight:
                    #region Reaching right wall
                    Play("walk");
                    // The right-wall goal is X 500, the mirror of the left goal at X 70.
                    if (Transformation.Position.X >= 500)
                    {
                        Stop();
                        exStatus = ExStatus.UpThrow;
                    }
                    break;
                #endregion

                case ExStatus.UpThrow:
                    #region Upthrowing
                    if (directionX < 0)
                    {
                        Transformation.Effects = SpriteEffects.None;
                    }
                    else
                    {
                        Transformation.Effects = SpriteEffects.FlipHorizontally;
                    }
                    // Played every frame until endThrow moves exStatus to DownThrow.
                    Play("up_throw");
                    break;
                #endregion

                case ExStatus.DownThrow:
                    #region downthrowing
                    if (directionX < 0)
                    {
                        Transformation.Effects = SpriteEffects.None;
                    }
                    else
                    {
                        Transformation.Effects = SpriteEffects.FlipHorizontally;
                    }
                    // When this strip finishes, endThrow sends the boss to LastChase.
                    Play("down_throw");
                    break;
                #endregion

                case ExStatus.LastChase:
                    #region going to the player after the knife throws
                    if (directionX < 0)
                    {
                        Transformation.Effects = SpriteEffects.None;
                    }
                    else
                    {
                        Transformation.Effects = SpriteEffects.FlipHorizontally;
                    }
                    Play("walk");
                    // Uses a wider reach of 100 than the first chase because last_hit moves the
                    // boss forward as it strikes.
                    if (Math.Abs(directionX) < 100)
                    {
                        exStatus = ExStatus.LastSlash;
                    }
                    break;
                #endregion

                case ExStatus.LastSlash:
                    #region giving out the slash that will cause damage to a player
                    // endHit moves exStatus to KnifeOnGround when this strip reaches its start
                    // condition.
                    Play("last_hit");
                        break;
                #endregion

                case ExStatus.KnifeOnGround:
                    #region waiting after the last hit
                    // Adds up frame time until three seconds have passed, then starts the whole
                    // cycle again from Waiting.
                    currentTime = currentTime.Add(GTime.ElapsedGameTime);
                    if (currentTime >= TimeSpan.FromSeconds(3))
                    {
                        currentTime = TimeSpan.Zero;
                        exStatus = ExStatus.Waiting;
                        Stop();
                        // Every later last_hit starts at speed 50 instead of the 40 set in
                        // Initialize, until Restart sets it back.
                        Animations["last_hit"].Movement = new Vector2(50, 0);
                    }
                    break;
                    #endregion
            }
            base.Update();
        }
        #endregion

        #region Get Hit
        public override void GetHit(PlayerChar player)
        {
            // Stops a single hit reaction from taking several HP while the player's attack
            // overlaps the boss across frames.
            if (InCollision)
            {
                return;
            }
            // The boss cannot be damaged while punching, throwing, walking to a wall or doing its
            // final slash.
            if (exStatus == ExStatus.Slashing ||
                exStatus == ExStatus.LastSlash ||
                exStatus == ExStatus.UpThrow ||
                exStatus == ExStatus.DownThrow ||
                exStatus == ExStatus.ReachingRight ||
                exStatus == ExStatus.ReachingLeft)
            {
                return;
            }
            InCollision = true;
            if (HP > 0)
            {
                // The blood splash is placed at the centre of the player's active rectangle, where
                // the blow landed.
                blood.Transformation.Position = new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2, player.ActiveRect.Y + player.ActiveRect.Height / 2);
                blood.Play("hit");
                HP -= 1;
            }
            AudioManager.Play("heavy_hit", player.A_Listener, player.A_Emitter);
            // The boss turns toward its attacker, except while resting or walking to a wall.
            if (exStatus != ExStatus.KnifeOnGround &&
                exStatus != ExStatus.ReachingLeft &&
                exStatus != ExStatus.ReachingRight)
            {
                if (Transformation.Position.X < player.Transformation.Position.X)
                {
                    Transformation.Effects = SpriteEffects.None;
                }
                else
                {
                    Transformation.Effects = SpriteEffects.FlipHorizontally;
                }
            }
            if (player.CurrentAnimation == "crouch_punch")
            {
                Play("hit");
            }
            else if (player.CurrentAnimation == "kick" ||
                player.CurrentAnimation == "melee" ||
                player.CurrentAnimation == "heavy")
            {
                // A melee hit removes one more HP and uses up one of the player's Ammo. Example:
                // at HP 2 a melee hit takes HP to 1 and then to 0, so the boss plays its death
                // below.
                if (player.CurrentAnimation == "melee")
                {
                    if (HP > 0)
                    {
                        HP -= 1;
                    }
                    player.Ammo--;
                }
                // Heavy blows knock the boss back and reset its cycle to Waiting, clearing the
                // rest timer.
                Play("backdown");
                exStatus = ExStatus.Waiting;
                currentTime = TimeSpan.Zero;
            }
            else if (exStatus != ExStatus.KnifeOnGround)
            {
                Play("hit");
            }
            else
            {
                Play("down_hit");
                // After down_hit the boss goes back into last_hit at frame 5.
                NextAnimation = "last_hit";
                NextFrame = 5;
            }

            if (HP <= 0)
            {
                // Death has the highest priority, so it overrides the reaction chosen above, and
                // the higher layer depth changes its draw order.
                Play("death");
                State = State.Dead;
                Transformation.LayerDpth += 3.0f;
            }
        }
        #endregion
        #endregion

        #region Other
        /// <summary>
        /// Called each time backdown or death starts; it puts the strip's movement back to (-20,
        /// -10) because the gravity in Update and onBackDownFrame change it.
        /// </summary>
        public void backDown(object sender, AnimationArgs e)
        {
            getDirection();
            e.Sprite.Movement = new Vector2(-20, -10);
        }

        /// <summary>
        /// Setting movement to zero also stops the gravity step in Update, which only runs while
        /// Movement.Y is not zero.
        /// </summary>
        public void onBackDownFrame(object sender, AnimationArgs e)
        {
            e.Sprite.Movement = Vector2.Zero;
        }

        /// <summary>
        /// Returns +X when unflipped (facing right) and -X when flipped.
        /// </summary>
        public Vector2 getDirection()
        {
            if (Transformation.Effects == SpriteEffects.None)
            {
                return new Vector2(1, 0);
            }
            else
            {
                return new Vector2(-1, 0);
            }
        }

        /// <summary>
        /// Runs when a hit reaction ends, so the next player attack can land.
        /// </summary>
        public void activateHit(object sender, AnimationArgs e)
        {
            InCollision = false;
        }
        #endregion

        #region Animation EventHandling
        /// <summary>
        /// Tells the two throws apart by the strip name; each knife starts at the boss's X at a
        /// fixed height and takes the boss's facing.
        /// </summary>
        private void onThrow(object sender, AnimationArgs e)
        {
            if (e.Sprite.Name == "up_throw")
            {
                knife1.Status = KnifeStatus.Thrown;
                knife1.Transformation.Position = new Vector2(Transformation.Position.X, 120f);
                knife1.Transformation.Effects = Transformation.Effects;
                knife1.Collide = true;
            }
            else
            {
                knife2.Status = KnifeStatus.Thrown;
                knife2.Transformation.Position = new Vector2(Transformation.Position.X, 128f);
                knife2.Transformation.Effects = Transformation.Effects;
                knife2.Collide = true;
            }
        }

        /// <summary>
        /// Any throw other than the upward one leads to LastChase, so the order is always up, then
        /// down, then chase.
        /// </summary>
        private void endThrow(object sender, AnimationArgs e)
        {
            if (exStatus == ExStatus.UpThrow)
            {
                exStatus = ExStatus.DownThrow;
            }
            else
            {
                exStatus = ExStatus.LastChase;
            }
        }

        /// <summary>
        /// This speed is overwritten by changeSpeed, which runs right after it on the same event.
        /// </summary>
        private void endHit(object sender, AnimationArgs e)
        {
            exStatus = ExStatus.KnifeOnGround;
            e.Sprite.Movement = new Vector2(50, 0);
        }

        private void changeSpeed(object sender, AnimationArgs e)
        {
            e.Sprite.Movement = Vector2.Zero;
        }

        /// <summary>
        /// Switches to the wall phase when the count is already above 5. Starting from 0, finishes
        /// one to six raise it to 6, and the seventh finished punch resets it and sends the boss
        /// toward the wall it faces.
        /// </summary>
        private void addHitCount(object sender, AnimationArgs e)
        {
            if (hitCount > 5)
            {
                hitCount = 0;
                if (Transformation.Effects == SpriteEffects.None)//right
                {
                    exStatus = ExStatus.ReachingRight;
                }
                else
                {
                    exStatus = ExStatus.ReachingLeft;
                }
            }
            else
            {
                hitCount++;
            }
        }
        #endregion

        #region Draw event
        /// <summary>
        /// Reads HP from the first enemy in EntityManager and draws one icon per point, 5 pixels
        /// apart from X 120; at 35 HP the last icon sits at 290, and at zero HP or less no icons
        /// are drawn.
        /// </summary>
        private void drawExtra(object sender, EventArgs e)
        {
            EnemyChar boss = EntityManager.Enemy[0];
            //draw boss health
            GUI.Generics["boss4"].Draw();
            Vector2 pos = new Vector2(120, 201);
            for (int i = 1; i <= boss.HP; i++)
            {
                GUI.Generics["hp"].Draw(pos);
                pos += Vector2.UnitX * 5;
            }
        }
        #endregion
    }
}
