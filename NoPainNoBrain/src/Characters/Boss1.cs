/*
 * Drives a boss enemy that walks between two X stops, 465 and 100, and fights the controlling
 * player from there. Initialize builds its animation strips and wires their frame and finish
 * events to handlers here, so much of the flow runs through those callbacks: throw launches the
 * crate, charge and last_charge return the boss to walking, and hit and backdown release
 * collision. Update runs the Waiting, Attacking and Chasing phases and checks crate collisions,
 * while GetHit applies damage, flips the target stop and starts the chase. The boss owns and
 * updates one crate and one blood splash, and drawExtra paints its health pips.
 */
namespace NoPainNoBrain.Characters
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Ultima;
    using Ultima.Characters;
    using static Ultima.Core;
    using Ultima.Elements;
    using Ultima.EArgs;
    using Ultima_Platform;

    /// <summary>
    /// Hit points start at 35. The first two crate hits cost 2 each and the third costs 1, while
    /// body hits cost 1, or 2 from a melee.
    /// </summary>
    public class Boss1 : PlatformEnemy
    {
        /// <summary>
        /// Current phase read by Update's switch and set by Update, GetHit and onCharge; it is
        /// public, so other code can read or change it.
        /// </summary>
        public State State;
        /// <summary>
        /// The one crate the boss throws, reused for every throw; its Status decides when the next
        /// throw may start and when it hurts the boss or the player.
        /// </summary>
        private Crate crate;
        /// <summary>
        /// Time accumulated in Attacking since the last throw or punch; both attacks share it, so
        /// either one restarts the wait.
        /// </summary>
        private TimeSpan currentTime;
        /// <summary>
        /// Wait before the next attack; it starts at zero so the first attack fires on the first
        /// eligible frame, then is redrawn between 700 and 1199 ms.
        /// </summary>
        private TimeSpan attackTime;
        private AnimSprite blood;
        /// <summary>
        /// Number of charge strips finished in the current chase: after charge it is 0 and
        /// last_charge is queued, after last_charge it is 1 and the chase ends.
        /// </summary>
        private int chargeCounter;
        /// <summary>
        /// X stop the boss walks to in Waiting; GetHit toggles it between 465 and 100, so each
        /// accepted knock sends the boss to the other side.
        /// </summary>
        private int toReach;
        /// <summary>
        /// Hits taken on the crate since the last knockback; the third one triggers backdown and
        /// resets it to 0.
        /// </summary>
        private int crateCounter;
        /// <summary>
        /// Set until the first active Update, which turns the boss to face right for the opening
        /// walk.
        /// </summary>
        private bool firstTime;

        #region Constructor

        /// <summary>
        /// The parameterless form uses the asset name boss1; Initialize places it at (300, 95) in
        /// either case.
        /// </summary>
        public Boss1()
            : base("boss1")
        {           
        }

        public Boss1(string name, Vector2 position)
            : base(name, position)
        {
        }

        #endregion

        #region Initialization

        public override void Initialize()
        {
            this.Ground = 164f;
            this.firstTime = true;
            this.Transformation.BoundOffset = new Vector2(48, 64);
            this.Transformation.BoundSize = new Vector2(32, 32);
            this.Transformation.LayerDpth = 5f;
            this.Transformation.Effects = SpriteEffects.FlipHorizontally;

            this.currentTime = TimeSpan.Zero;
            this.attackTime = TimeSpan.Zero;

            // Starting at X 300, the opening walk, which faces right after the first Update,
            // covers 165 units to the 465 stop.
            this.Transformation.Position = new Vector2(300, 95);
            this.State = State.Waiting;
            this.chargeCounter = 0;
            this.toReach = 465;
            this.crateCounter = 0;
            this.crate = new Crate();

            // The health bar frame is registered in the GUI under boss1 so drawExtra can fetch it
            // by that key.
            Sprite healthBar = new Sprite("healthBoss1");
            healthBar.Transformation.Position = new Vector2(101, 190);
            GUI.AddGeneric("boss1", healthBar);

            // Initialization of the blood
            this.blood = new AnimSprite("blood");
            // Blood splash: seven 35 ms frames, about a quarter second, not looped; Draw and
            // Update only touch it while this strip is current.
            Strip hit = new Strip("hit");
            hit.Duration = new TimeSpan(0, 0, 0, 0, 35);
            hit.Size = 32;
            hit.RowIndex = 0;
            hit.FramesCount = 7;
            hit.OverwriteSameAnim = true;
            hit.Loop = false;
            this.blood.Ground = 160;
            this.blood.SetIdle(string.Empty);
            this.blood.AddAnimation(hit.Name, hit);
            this.blood.Transformation.Origin = new Vector2(16, 16);
            this.blood.Transformation.Size = 32;
            this.blood.Transformation.LayerDpth = 4f;
            this.blood.Initialize();

            // Create Idle state animation
            Strip strip = new Strip("idle");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 70);
            strip.Size = 128;
            strip.RowIndex = 0;
            strip.FramesCount = 4;
            strip.Loop = true;

            this.AddAnimation(strip.Name, strip);
            this.SetIdle("idle");

            // Create walk animation
            strip = new Strip("walk");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 70);
            strip.Size = 128;
            strip.RowIndex = 1;
            strip.FramesCount = 4;
            strip.Priority = 1;
            strip.Loop = false;
            // Walk carries Movement (60, 0); Waiting ends the walk by position rather than by the
            // strip finishing.
            strip.Movement = new Vector2(60, 0);
            strip.StartCollisionFrame = 0;
            strip.EndCollisionFrame = 5;
            strip.ActiveRect = new Rectangle(0, 0, 16, 32);
            strip.ActiveOffset = new Vector2(16, 16);

            this.AddAnimation(strip.Name, strip);

            // Create punch animation
            strip = new Strip("punch");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 100);
            strip.Size = 128;
            strip.RowIndex = 5;
            strip.FramesCount = 6;
            strip.Priority = 2;
            strip.LayerDepht = 0.4f;
            strip.Loop = false;
            strip.HoldLastFrame = false;
            // Punch's active rectangle is live only on frame 3, the single frame where it can
            // land.
            strip.StartCollisionFrame = 3;
            strip.EndCollisionFrame = 3;
            strip.ActiveRect = new Rectangle(0, 0, 15, 15);
            strip.ActiveOffset = new Vector2(26, 32);

            this.AddAnimation(strip.Name, strip);

            // Create throw
            strip = new Strip("throw");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 100);
            strip.Size = 128;
            strip.RowIndex = 2;
            strip.FramesCount = 5;
            strip.Priority = 2;
            strip.Loop = false;
            // When the throw reaches frame 4, onThrow releases the crate.
            strip.StartCondition = 4;
            strip.OnStartCondition -= this.onThrow;
            strip.OnStartCondition += this.onThrow;

            this.AddAnimation(strip.Name, strip);

            // Create charge
            strip = new Strip("charge");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 70);
            strip.Size = 128;
            strip.RowIndex = 6;
            strip.FramesCount = 4;
            strip.Priority = 4;
            strip.Loop = false;
            strip.HoldLastFrame = false;
            // Both charge and last_charge end in onCharge, which counts them to chain charge into
            // last_charge and then back to walking.
            strip.OnFinish -= this.onCharge;
            strip.OnFinish += this.onCharge;

            this.AddAnimation(strip.Name, strip);

            // Create last_charge
            strip = new Strip("last_charge");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 130);
            strip.Size = 128;
            // last_charge reuses row 6 of charge with one more frame and a slower 130 ms step.
            strip.RowIndex = 6;
            strip.FramesCount = 5;
            strip.Priority = 4;
            strip.Loop = false;
            strip.HoldLastFrame = false;
            strip.OnFinish -= this.onCharge;
            strip.OnFinish += this.onCharge;

            this.AddAnimation(strip.Name, strip);

            // Create crate hit animation
            strip = new Strip("hit");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 100);
            strip.Size = 128;
            strip.RowIndex = 3;
            strip.FramesCount = 3;
            strip.Priority = 5;
            strip.Loop = false;
            strip.HoldLastFrame = false;
            // Finishing the hit strip clears InCollision through activateHit.
            strip.OnFinish -= this.activateHit;
            strip.OnFinish += this.activateHit;

            this.AddAnimation(strip.Name, strip);

            // Create hit from the player
            strip = new Strip("backdown");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 120);
            strip.Size = 128;
            strip.RowIndex = 4;
            strip.FramesCount = 8;
            strip.Priority = 6;
            strip.Loop = false;
            strip.HoldLastFrame = false;
            // Knockback launches up and back with (-20, -10); backDown restores it on every play,
            // onBackDownFrame cancels it at frame 4, and Update adds gravity and lands it.
            strip.Movement = new Vector2(-20, -10);
            strip.StartCondition = 4;
            strip.OnFinish -= this.activateHit;
            strip.OnFinish += this.activateHit;
            strip.OnPlay -= this.backDown;
            strip.OnPlay += this.backDown;
            strip.OnStartCondition -= this.onBackDownFrame;
            strip.OnStartCondition += this.onBackDownFrame;

            this.AddAnimation(strip.Name, strip);

            // Create death
            strip = new Strip("death");
            strip.Duration = new TimeSpan(0, 0, 0, 0, 240);
            strip.Size = 128;
            strip.RowIndex = 4;
            strip.FramesCount = 5;
            strip.Priority = 7;
            strip.Loop = false;
            // Death holds its last frame so the body stays down; it shares row 4 and the knockback
            // launch with backdown.
            strip.HoldLastFrame = true;
            strip.Movement = new Vector2(-20, -10);
            strip.OnPlay -= this.backDown;
            strip.OnPlay += this.backDown;

            this.AddAnimation(strip.Name, strip);

            this.crate.Initialize();

            base.Initialize();

            // HP is set after base.Initialize, so any value the base assigns there is replaced by
            // 35.
            this.HP = 35;
        }

        /// <summary>
        /// Resets the fight state to the values Initialize sets, without rebuilding the strips, the
        /// crate or the health bar.
        /// </summary>
        public override void Restart()
        {
            this.currentTime = TimeSpan.Zero;
            this.attackTime = TimeSpan.Zero;

            this.Transformation.Position = new Vector2(300, 95);
            this.Transformation.Effects = SpriteEffects.FlipHorizontally;
            this.State = State.Waiting;
            this.chargeCounter = 0;
            this.toReach = 465;
            this.crateCounter = 0;
            this.firstTime = true;
            this.HP = 35;
            this.Transformation.LayerDpth = 5f;

            base.Restart();
        }

        public override void LoadContent()
        {
            this.blood.LoadContent();
            this.crate.LoadContent();
            base.LoadContent();
        }

        public override void RegisterEvent()
        {
            // Removing before adding keeps drawExtra from being attached twice when RegisterEvent
            // runs more than once.
            GUI.DrawExtra -= this.drawExtra;
            GUI.DrawExtra += this.drawExtra;
        }

        public override void UnRegisterEvent()
        {
            GUI.DrawExtra -= this.drawExtra;
        }

        #endregion

        #region Methods

        public override void Draw()
        {
            base.Draw();
            // The blood is drawn only while it plays hit, so no splash shows between hits.
            if (this.blood.CurrentAnimation == "hit") {
                this.blood.Draw();
            }

            this.crate.Draw();
        }

        public override void Debug()
        {
            this.crate.Debug();
            base.Debug();
        }

        public override void Update()
        {
            // The boss always targets the first controlling player; the player's X offset from the
            // boss drives facing and the choice of attack.
            PlayerChar player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];
            // Positive when the player is left of the boss and negative when right; for example,
            // the boss at 465 and the player at 400 give 65, inside the throw band.
            float lengthXBetw = this.Transformation.Position.X - player.Transformation.Position.X;

            // Checks if the blood animation is played, if yes, update it
            if (this.blood.CurrentAnimation == "hit") {
                this.blood.Update();
            }

            this.crate.Update();
            // Checks crate and Boss collision
            if (this.crate.Status == CrateStatus.BackToHim) {
                if (this.crate.Transformation.CollisionRect.Intersects(this.Transformation.CollisionRect)) {
                    this.crate.Status = CrateStatus.Particle;
                    this.GetHit(player);
                }
            }

            // While the player is dead or inactive, the boss skips crate damage to the player,
            // phase logic and facing changes and only runs base.Update.
            if (!player.IsAlive || !player.IsActive) {
                base.Update();
                return;
            }

            // Checks crate and player
            if (this.crate.Transformation.CollisionRect.Intersects( player.Transformation.CollisionRect) && this.crate.Collide) {
                this.crate.Status = CrateStatus.Particle;
                player.GetHit(this);
                this.crate.Collide = false;
            }

            // Update when touched 
            if (this.CurrentAnimation == "backdown" || this.CurrentAnimation == "death") {
                // Y above 100 means the body has dropped back below the ground line, so it is
                // snapped to Y 95. For death only, the slide stops, the remaining frames slow to
                // 150 ms and collision is cleared.
                if (this.Transformation.Position.Y > 100f) {
                    if (this.CurrentAnimation != "backdown") {
                        this.Animation.Movement = Vector2.Zero;
                        this.Animation.Duration = TimeSpan.FromMilliseconds(150d);
                        this.InCollision = false;
                    }

                    this.Transformation.Position = new Vector2(this.Transformation.Position.X, 95);
                }
                else {
                    if (this.CurrentAnimation == "death") {
                        this.UpdateAnimation();
                    }

                    // Gravity: each frame adds 0.1 per elapsed millisecond to the vertical
                    // movement. At 16 ms steps that is 1.6, which turns the -10 launch downward
                    // after about seven frames. A Y of zero, as left by onBackDownFrame or the
                    // landing step, stays unchanged.
                    if (this.Animation.Movement.Y != 0) {
                        this.Animation.Movement += Vector2.UnitY * 0.1f
                            * GTime.ElapsedGameTime.Milliseconds;
                    }
                }

                base.Update();
                return;
            }

            // Checks when the Boss is not on collision
            if (this.CurrentAnimation != "hit" && this.CurrentAnimation != "crouch_hit" &&
                this.CurrentAnimation != "backdown") {
                this.InCollision = false;
            }

            // Checks when the player is dead
            if (!player.IsAlive) {
                this.State = State.Waiting;
            }

            // Initialize and Restart leave the boss flipped, and on the first active frame this
            // turns it to face right, toward the 465 stop.
            if (firstTime) {
                this.firstTime = false;
                this.Transformation.Effects = SpriteEffects.None;
            }

            switch (this.State) {
                case State.Waiting:
                    this.Play("walk");
                    // Facing sets the walk direction: unflipped heads toward higher X and stops at
                    // or past toReach, flipped heads toward lower X. Snapping to exactly toReach
                    // removes any overshoot from the last step.
                    if (this.Transformation.Effects == SpriteEffects.None) {
                        if (this.Transformation.Position.X >= toReach) {
                            this.Stop();
                            this.Transformation.Position = new Vector2(toReach, 95);
                            this.State = State.Attacking;
                        }
                    }
                    else {
                        if (this.Transformation.Position.X <= toReach) {
                            this.Stop();
                            this.Transformation.Position = new Vector2(toReach, 95);
                            this.State = State.Attacking;
                        }
                    }
                    break;
                case State.Attacking:
                    #region State Attacking

                    // Face the player: a negative offset means the player is to the right.
                    if (lengthXBetw < 0) {
                        this.Transformation.Effects = SpriteEffects.None;
                    }
                    else {
                        this.Transformation.Effects = SpriteEffects.FlipHorizontally;
                    }

                    // The throw band is more than 45 and less than 200 units away. Beyond 200 the
                    // boss neither attacks nor advances the timer.
                    if ((Math.Abs(lengthXBetw) > 45) && (Math.Abs(lengthXBetw) < 200)) {
                        // Throws are held back until the crate is ready again, so one crate is in
                        // flight at a time.
                        if (this.crate.Status != CrateStatus.ReadyToGo) break;
                        this.currentTime += GTime.ElapsedGameTime;
                        if (this.currentTime >= this.attackTime) {
                            this.Play("throw");
                            this.currentTime = TimeSpan.Zero;
                            // The next wait is 200 plus Next(500, 1000), which returns 500 to 999,
                            // so 700 to 1199 ms.
                            this.attackTime = TimeSpan.FromMilliseconds(200 + new Random().Next(500, 1000));
                        }
                    }
                    // Within 45 units the boss punches instead, on the same shared timer.
                    if (Math.Abs(lengthXBetw) <= 45) {
                        this.currentTime += GTime.ElapsedGameTime;
                        if (this.currentTime >= this.attackTime) {
                            this.Play("punch");
                            this.currentTime = TimeSpan.Zero;
                            this.attackTime = TimeSpan.FromMilliseconds(200 + new Random().Next(500, 1000));
                        }
                    }

                    #endregion
                    break;
                case State.Chasing:
                    // The charge faces the new stop: right when heading to 465, left when heading
                    // to 100. After last_charge, onCharge moves to Waiting, and Waiting walks the
                    // boss there.
                    if (this.toReach == 465) {
                        this.Transformation.Effects = SpriteEffects.None;
                    }
                    else {
                        this.Transformation.Effects = SpriteEffects.FlipHorizontally;
                    }
               
                    this.Play("charge");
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

        /// <summary>
        /// Defines when the boss takes a hit
        /// </summary>
        /// <param name="player"></param>
        public override void GetHit(PlayerChar player)
        {
            // Hits are taken only while Attacking, so in any other phase the boss cannot be hurt.
            if (this.State != State.Attacking)
                return;

            // Cleared again by activateHit or Update once the hit or backdown strip is over.
            this.InCollision = true;

            // Resetting chargeCounter makes the chase that follows start from charge.
            this.chargeCounter = 0;
            AudioManager.Play("heavy_hit", player.A_Listener, player.A_Emitter);

            if (this.State == State.Attacking) {
                // Checks if the crate is hit instead of the boss body
                if (this.crate.Transformation.CollisionRect.Intersects(this.Transformation.CollisionRect)) {
                    // Takes two hit on the crate
                    if (this.crateCounter < 2) {
                        this.Play("hit");
                        this.crateCounter++;

                        if (this.HP > 0) {
                            // Blood sits 16 units right of the crate when flipped and 16 units
                            // left otherwise, and 5 units lower.
                            if (this.Transformation.Effects == SpriteEffects.FlipHorizontally) {
                                this.blood.Transformation.Position = new Vector2(
                                    crate.Transformation.Position.X + 16, crate.Transformation.Position.Y + 5);
                            }
                            else {
                                this.blood.Transformation.Position = new Vector2(
                                    crate.Transformation.Position.X - 16, crate.Transformation.Position.Y + 5);
                            }

                            this.blood.Play("hit");

                            // Each of the first two crate hits costs 2 HP, clamped at 0; for
                            // example, 1 HP drops to 0 rather than -1.
                            if (this.HP >= 2) {
                                this.HP -= 2;
                            }
                            else {
                                this.HP = 0;
                            }
                        }
                    }
                    else {
                        // Decide of the direction of the change
                        this.Play("backdown");
                        // The third crate hit knocks the boss back, resets the count and sends the
                        // boss to the other stop; this blow costs only 1 HP.
                        this.State = State.Chasing;
                        this.crateCounter = 0;

                        if (this.toReach == 465) {
                            this.toReach = 100;
                        }
                        else {
                            this.toReach = 465;
                        }
                        // Checks for the hp
                        if (this.HP > 0) {
                            if (this.Transformation.Effects == SpriteEffects.FlipHorizontally) {
                                this.blood.Transformation.Position = new Vector2(
                                    this.crate.Transformation.Position.X + 16, this.crate.Transformation.Position.Y + 5);
                            }
                            else {
                                this.blood.Transformation.Position = new Vector2(
                                    this.crate.Transformation.Position.X - 16, this.crate.Transformation.Position.Y + 5);
                            }

                            this.blood.Play("hit");

                            this.HP -= 1;
                        }
                    }
                }
                else {
                    // A body hit costs 1 HP, with the blood placed at the centre of the player's
                    // active rectangle.
                    if (this.HP > 0) {
                        this.blood.Transformation.Position = new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2,
                            player.ActiveRect.Y + player.ActiveRect.Height / 2);
                        this.blood.Play("hit");
                        this.HP -= 1;
                    }

                    // Every body hit also swaps the target stop, so the boss charges and walks to
                    // the other side.
                    if (this.toReach == 465) {
                        this.toReach = 100;
                    }
                    else {
                        this.toReach = 465;
                    }
                    // Turn toward the attacker before the reaction plays.
                    if (this.Transformation.Position.X < player.Transformation.Position.X) {
                        this.Transformation.Effects = SpriteEffects.None;
                    }
                    else {
                        this.Transformation.Effects = SpriteEffects.FlipHorizontally;
                    }
                    // The reaction depends on the player's move. crouch_punch and unlisted moves
                    // give a flinch, while kick, melee and heavy give a backdown. A melee also
                    // takes 1 more HP and one of the player's Ammo, so it costs 2 HP in total.
                    if (player.CurrentAnimation == "crouch_punch") {
                        this.Play("hit");
                    }
                    else if (player.CurrentAnimation == "kick" || player.CurrentAnimation == "melee" || player.CurrentAnimation == "heavy") {
                        if (player.CurrentAnimation == "melee") {
                            if (this.HP > 0) {
                                this.HP -= 1;
                            }

                            player.Ammo--;
                        }

                        this.Play("backdown");
                    }
                    else {
                        this.Play("hit");
                    }

                    this.State = State.Chasing;
                }

            }

            // Checked on every accepted hit. Death raises the layer depth by 3 and sets Dead;
            // Update handles the death strip before the switch is reached.
            if (HP <= 0) {
                this.Play("death");
                this.State = State.Dead;
                this.Transformation.LayerDpth += 3f;
            }
        }

        /// <summary>
        /// Runs when backdown or death starts and resets the playing animation's movement to the
        /// (-20, -10) launch, because onBackDownFrame and Update's fall and landing steps change it
        /// during play.
        /// </summary>
        public void backDown(object sender, AnimationArgs e)
        {
            this.getDirection();

            e.Sprite.Movement = new Vector2(-20, -10);  
        }

        /// <summary>
        /// At backdown's frame 4 the knockback movement stops, so the slide covers only the first
        /// frames and Update's gravity no longer changes it.
        /// </summary>
        public void onBackDownFrame(object sender, AnimationArgs e)
        {
            e.Sprite.Movement = Vector2.Zero;
        }

        /// <summary>
        /// Gets the direction to calculate the intervectors
        /// </summary>
        /// <returns>A 2D vector with the good direction</returns>
        public Vector2 getDirection()
        {
            // Returns (1, 0) for an unflipped sprite and (-1, 0) for a flipped one.
            if (this.Transformation.Effects == SpriteEffects.None) {
                return new Vector2(1, 0);
            }
            
            return new Vector2(-1, 0);    
        }

        /// <summary>
        /// Runs when hit or backdown finishes: a crouch_hit continues into crouch from frame 1, and
        /// collision is released.
        /// </summary>
        public void activateHit(object sender, AnimationArgs e)
        {
            if (this.CurrentAnimation == "crouch_hit") {
                this.NextAnimation = "crouch";
                this.NextFrame = 1;
            }

            this.InCollision = false;
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Runs at throw's frame 4: the crate starts Unbroken from the boss's position and facing,
        /// armed to hit the player.
        /// </summary>
        private void onThrow(object sender, AnimationArgs e)
        {
            this.crate.Status = CrateStatus.Unbroken;
            this.crate.Transformation.Position = this.Transformation.Position;
            this.crate.Transformation.Effects = this.Transformation.Effects;

            float distance = this.Transformation.Position.X
                                - EntityManager.Players[InputManager.ControllingPlayer[0].Value].Transformation.Position.X;
            // Force and gravity scale with the horizontal distance, so a farther player gets a
            // larger force and a stronger pull. For example, 140 units give Force 1 and gravity
            // about -0.112, and 70 units give Force 0.5 and about -0.056.
            this.crate.Force = Math.Abs(distance) / 140;
            this.crate.gravity = (-0.12f * (Math.Abs(distance) / 150));

            this.crate.Collide = true;
        }

        /// <summary>
        /// Runs at the end of each charge strip. After charge it queues last_charge and counts it;
        /// after last_charge, with the counter at 1, it queues walk, returns to Waiting and resets
        /// the count.
        /// </summary>
        private void onCharge(object sender, AnimationArgs e)
        {
            if (this.chargeCounter >= 1) {
                this.NextAnimation = "walk";
                this.State = State.Waiting;
                chargeCounter = 0;
                return;
            }

            this.NextAnimation = "last_charge";
            this.chargeCounter++;
        }

        /// <summary>
        /// Drawn through GUI.DrawExtra: first the health bar frame, then one hp pip per HP point, 5
        /// units apart from (120, 201). At 35 HP the last pip sits at X 290, and at 0 HP no pip is
        /// drawn.
        /// </summary>
        private void drawExtra(object sender, EventArgs e)
        {
            GUI.Generics["boss1"].Draw();
            Vector2 pos = new Vector2(120, 201);
            for (int i = 1; i <= this.HP; i++) {
                GUI.Generics["hp"].Draw(pos);
                pos += Vector2.UnitX * 5;
            }
        }

        #endregion

    }
}
