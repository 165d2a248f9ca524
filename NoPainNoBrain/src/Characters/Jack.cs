/*
 * Drives the player character Jack. Initialize builds his animation strips and three helper
 * sprites (bat, pipe and blood), then binds gamepad buttons X, Y, B and A to the punch, weapon,
 * roll and jump handlers, and adds a hook that draws the HUD. Button handlers only start strips.
 * Strip callbacks (OnPlay, OnStartCondition, OnEndCondition, OnFinish) then retune strip duration
 * and movement and queue follow-up animations through NextAnimation. Each Update handles pickups
 * while crouched, jump and knockdown arcs over a floor at Y 125, switching of the firing pose, and
 * the helper sprites. Initialize must run before LoadContent, which loads the sprites that
 * Initialize creates.
 */
using System;
using System.Collections.Generic;
using Ultima;
using static Ultima.Core;
using Ultima.Characters;
using Ultima.Elements;
using Ultima.EArgs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ultima_Platform;

namespace NoPainNoBrain.Characters
{
    /// <summary>
    /// The fields combo, nextAttack, canMove and rollCount pass state between input handlers, strip
    /// callbacks and Update. Restart and GetHit both clear them so that no half-finished combo or
    /// aim carries over.
    /// </summary>
    public class Jack : PlatformPlayer
    {
        #region -------------------Campos-------------------------------

        /// <summary>
        /// Set only by the crouch pickups in Update, and cleared back to None by Update whenever
        /// Ammo drops below 1. It decides which branch the Y handler takes and which weapon sprite
        /// is updated and drawn during "melee".
        /// </summary>
        private WeaponType weaponType;              // El arma actual de Jack
        /// <summary>
        /// True from the moment punch or punch2 starts until that strip finishes. While it is true,
        /// X only buffers a follow-up and Y does nothing.
        /// </summary>
        private bool combo;                         // Para armar el combo de golpes
        /// <summary>
        /// Set by an X press while combo is open. nextAttackEnd reads it to queue the next punch in
        /// the chain, then clears it.
        /// </summary>
        private bool nextAttack;                    // Para checar si viene otro golpe, o que se termine la animación de golpe
        /// <summary>
        /// Becomes true when a shot's start condition fires (canMovePlayer). While it is true,
        /// Update reads the stick to switch between standing and crouched fire. Punch, roll, jump,
        /// GetHit and any horizontal input clear it.
        /// </summary>
        private bool canMove;
        /// <summary>
        /// Counts roll OnPlay callbacks. The roll handler resets it to 0 before each roll, and
        /// rollMe ends the roll once it passes 3.
        /// </summary>
        private int rollCount;

        /// <summary>
        /// Played only alongside Jack's "melee" strip while the bat is held. The weapon handler
        /// positions it 32 px in front of Jack and 32 px up.
        /// </summary>
        private AnimSprite batSprite;               // Sprite del bate
        private AnimSprite pipeSprite;              // Sprite del tubo de metal
        /// <summary>
        /// Placed at the centre of the enemy's active rectangle by GetHit. It is updated and drawn
        /// only while its "hit" strip is current.
        /// </summary>
        private AnimSprite blood;                   // Animación cuando Jack es golpeado

        #endregion

        #region -------------------Propiedades--------------------------

        /// <summary>
        /// Propiedad para el tipo de arma que esta esgrimiendo jack
        /// </summary>
        public WeaponType Weapon { get { return weaponType; } set { weaponType = value; } }

        #endregion
        

        #region -------------------Constructores------------------------

        /// <summary>
        /// Constructor de Jack
        /// </summary>
        public Jack(PlayerIndex index) : base(index, "Jack") { }

        #endregion

        #region -------------------Métodos------------------------------

        #region -------------------Métodos heredados--------------------

        /// <summary>
        /// Inicializa el objeto Jack
        /// </summary>
        public override void Initialize()
        {
            // Ground is separate from the Y value of 125 that Update and jump use as the floor for
            // airborne animations.
            Ground = 159; // Piso estandar

            Transformation.Position = new Vector2(150, 125); // Posición inicial

            Transformation.BoundOffset = new Vector2(16, 16); // Offset de la bounding box
            Transformation.BoundSize = new Vector2(32, 32); // Tamaño de la bounding box

            Transformation.LayerDpth = 7; // Prioridad de dibujado

            // Valores iniciales
            Weapon = WeaponType.None;
            // Restart and GetHit reset these same flags, so a new flag added here usually needs
            // resetting in both of those places too.
            combo = false;
            nextAttack = false;
            canMove = false;
            Item = null;
            rollCount = 0;
            Ammo = 0;
            HP = 10;
            IsDrawable = false;

            #region -------------------- Client sprites -------------------------

            #region Bat

            // The bat and pipe sprites are built identically: one four-frame "hit" strip of 128-px
            // frames with origin at its centre. They differ only in the texture name.
            batSprite = new AnimSprite("baseball");

            Strip strip = new Strip("hit");
            strip.Duration = TimeSpan.FromMilliseconds(140);
            strip.Size = 128;
            strip.RowIndex = 0;
            strip.FramesCount = 4;
            strip.LayerDepht = 2;
            // The strip is registered under its own Name, so later lookups such as
            // Animations["hit"] in the heavy-attack callbacks depend on this name staying "hit".
            batSprite.AddAnimation(strip.Name, strip);
            batSprite.SetIdle("hit");
            batSprite.Ground = 160;
            batSprite.Transformation.Origin = new Vector2(64, 64);
            batSprite.Transformation.Size = 128;
            batSprite.Initialize();

            #endregion

            #region Pipe

            pipeSprite = new AnimSprite("pipe");

            strip = new Strip("hit");
            strip.Duration = TimeSpan.FromMilliseconds(140);
            strip.Size = 128;
            strip.RowIndex = 0;
            strip.FramesCount = 4;
            strip.LayerDepht = 2;
            pipeSprite.AddAnimation(strip.Name, strip);
            pipeSprite.SetIdle("hit");
            pipeSprite.Ground = 160;
            pipeSprite.Transformation.Origin = new Vector2(64, 64);
            pipeSprite.Transformation.Size = 128;
            pipeSprite.Initialize();

            #endregion

            #region Blood

            // Seven frames of 35 ms each, about 245 ms in total. It does not loop, and
            // blood.CurrentAnimation == "hit" is the only test Update and Draw use to keep it
            // running.
            blood = new AnimSprite("blood");

            strip = new Strip("hit");
            strip.Duration = TimeSpan.FromMilliseconds(35);
            strip.Size = 32;
            strip.RowIndex = 0;
            strip.FramesCount = 7;
            strip.LayerDepht = 6;
            // With OverwriteSameAnim set, a second hit while the blood is still playing restarts
            // it at the new position instead of being ignored.
            strip.OverwriteSameAnim = true;
            strip.Loop = false;
            blood.Ground = 160;
            blood.SetIdle(String.Empty);
            blood.AddAnimation(strip.Name, strip);
            blood.Transformation.Origin = new Vector2(16, 16);
            blood.Transformation.Size = 32;
            blood.Initialize();

            #endregion

            #endregion

            #region ------------------ Animaciones ---------------------------

            #region idle
            strip = new Strip("idle")
            {
                Duration = TimeSpan.FromMilliseconds(100),
                Size = 64,
                RowIndex = 0,
                FramesCount = 4,
                Loop = true
            };

            AddAnimation(strip.Name, strip);
            #endregion

            #region walk
            // Walk carries its own horizontal Movement of 30. Update replays it every frame while
            // State is Walk or Run, so Loop is false here.
            strip = new Strip("walk")
            {
                Duration = TimeSpan.FromMilliseconds(100),
                Size = 64,
                RowIndex = 1,
                FramesCount = 6,
                Priority = 1,
                Loop = false,
                Movement = new Vector2(30, 0)
            };

            AddAnimation(strip.Name, strip);
            #endregion
            
            #region crouch
            // HoldLastFrame keeps Jack crouched on the last frame while State stays Crouch,
            // because Update calls Play("crouch") every frame.
            strip = new Strip("crouch")
            {
                Duration = TimeSpan.FromMilliseconds(100),
                Size = 64,
                RowIndex = 2,
                FramesCount = 2,
                Priority = 1,
                Loop = false,
                HoldLastFrame = true
            };

            // crouchMe runs each time crouch starts and restarts it from a later point when it
            // follows a crouch punch.
            strip.OnPlay -= crouchMe;
            strip.OnPlay += crouchMe;

            AddAnimation(strip.Name, strip);
            #endregion

            #region crouch_roll
            // Uses the same row and frame count as crouch but with priority 5 and no held frame.
            // The roll handler plays it from a standing pose and queues "roll" after it.
            strip = new Strip("crouch_roll")
            {
                Duration = TimeSpan.FromMilliseconds(100),
                Size = 64,
                RowIndex = 2,
                FramesCount = 2,
                Priority = 5,
                Loop = false,
                HoldLastFrame = false
            };

            AddAnimation(strip.Name, strip);
            #endregion

            #region punch
            // Only punch and punch2 get nextAttackChance and nextAttackEnd, so the X-button chain
            // is at most punch, punch2 and punch3.
            strip = new Strip("punch")
            {
                Duration = TimeSpan.FromMilliseconds(50),
                Size = 64,
                RowIndex = 3,
                FramesCount = 5,
                Priority = 2,
                LayerDepht = 3,
                StartCollisionFrame = 2,
                EndCollisionFrame = 2,
                ActiveRect = new Rectangle(0, 0, 15, 15),
                ActiveOffset = new Vector2(23, 0)
            };

            // OnPlay opens the combo window and plays the attack sound. OnFinish closes the window
            // and, if X was pressed meanwhile, queues the next punch.
            strip.OnPlay -= nextAttackChance;
            strip.OnPlay += nextAttackChance;
            strip.OnPlay -= playSound;
            strip.OnPlay += playSound;
            strip.OnFinish -= nextAttackEnd;
            strip.OnFinish += nextAttackEnd;

            AddAnimation(strip.Name, strip);
            #endregion

            #region punch2
            // Collision spans frames 3 to 4, longer than punch's single frame 2, and the active
            // box sits 3 px higher.
            strip = new Strip("punch2")
            {
                Duration = TimeSpan.FromMilliseconds(50),
                Size = 64,
                RowIndex = 4,
                FramesCount = 7,
                Priority = 3,
                LayerDepht = 3,
                StartCollisionFrame = 3,
                EndCollisionFrame = 4,
                ActiveRect = new Rectangle(0, 0, 15, 15),
                ActiveOffset = new Vector2(23, -3),
                Loop = false,
                HoldLastFrame = false
            };

            strip.OnPlay -= nextAttackChance;
            strip.OnPlay += nextAttackChance;
            strip.OnPlay -= playSound;
            strip.OnPlay += playSound;
            strip.OnFinish -= nextAttackEnd;
            strip.OnFinish += nextAttackEnd;

            AddAnimation(strip.Name, strip);
            #endregion

            #region punch3
            // The final hit of the chain has no combo callbacks, so further X presses during it
            // fall through to Play("punch") once combo is false.
            strip = new Strip("punch3")
            {
                Duration = TimeSpan.FromMilliseconds(70),
                Size = 64,
                RowIndex = 5,
                FramesCount = 6,
                Priority = 5,
                LayerDepht = 3,
                StartCollisionFrame = 3,
                EndCollisionFrame = 3
            };
            strip.OnPlay -= playSound;
            strip.OnPlay += playSound;
            strip.ActiveRect = new Rectangle(0, 0, 15, 15);
            strip.ActiveOffset = new Vector2(26, -7);
            strip.Loop = false;
            strip.HoldLastFrame = false;
            strip.Movement = new Vector2(10, 0);

            AddAnimation(strip.Name, strip);
            #endregion

            #region heavy
            // Shares row 5 with punch3 but runs at 140 ms. Its StartCondition and EndCondition
            // callbacks retime the swing mid-animation: 70 ms with a forward push while unarmed.
            // heavyAttackFinish restores 140 ms afterwards.
            strip = new Strip("heavy")
            {
                Duration = TimeSpan.FromMilliseconds(140),
                Size = 64,
                RowIndex = 5,
                FramesCount = 6,
                Priority = 4,
                Loop = false,
                HoldLastFrame = false,
                LayerDepht = 3,
                StartCollisionFrame = 3,
                EndCollisionFrame = 3
            };

            strip.ActiveRect = new Rectangle(0, 0, 15, 15);
            strip.ActiveOffset = new Vector2(26, -7);
            strip.Movement = Vector2.Zero;
            // Unlike melee, whose EndCondition is 4, heavy uses 6, the same as its FramesCount.
            strip.StartCondition = 2;
            strip.EndCondition = 6;
            strip.OnStartCondition -= heavyAttackStart;
            strip.OnStartCondition += heavyAttackStart;
            strip.OnEndCondition -= heavyAttackEnd;
            strip.OnEndCondition += heavyAttackEnd;
            strip.OnFinish -= heavyAttackFinish;
            strip.OnFinish += heavyAttackFinish;

            AddAnimation(strip.Name, strip);
            #endregion

            #region crouch_punch
            // Used only from the crouch poses. The punch handler queues "crouch" at NextFrame 1
            // after it.
            strip = new Strip("crouch_punch")
            {
                Duration = TimeSpan.FromMilliseconds(50),
                Size = 64,
                RowIndex = 10,
                FramesCount = 4,
                Priority = 4,
                LayerDepht = 3,
                Loop = false,
                HoldLastFrame = false,
                StartCollisionFrame = 2,
                EndCollisionFrame = 2
            };

            strip.OnPlay -= playSound;
            strip.OnPlay += playSound;
            strip.ActiveRect = new Rectangle(0, 0, 15, 15);
            strip.ActiveOffset = new Vector2(20, 7);

            AddAnimation(strip.Name, strip);
            #endregion

            #region kick
            // Two 30 ms frames with HoldLastFrame. It is played only in mid-air from the punch
            // handler, and Update's landing check stops it when Y passes 125.
            strip = new Strip("kick")
            {
                Duration = TimeSpan.FromMilliseconds(30),
                Size = 64,
                RowIndex = 8,
                FramesCount = 2,
                Priority = 6,
                LayerDepht = 3,
                Loop = false,
                HoldLastFrame = true,
                StartCollisionFrame = 1,
                EndCollisionFrame = 1
            };

            strip.OnPlay -= playSound;
            strip.OnPlay += playSound;
            strip.ActiveRect = new Rectangle(0, 0, 15, 15);
            strip.ActiveOffset = new Vector2(19, 13);

            AddAnimation(strip.Name, strip);
            #endregion
            
            #region fire
            // At StartCondition 4 the shot is resolved through canMovePlayer. The strip then holds
            // its last frame, and the aim logic in Update takes over.
            strip = new Strip("fire")
            {
                Duration = TimeSpan.FromMilliseconds(50),
                Size = 64,
                RowIndex = 11,
                FramesCount = 5,
                Priority = 2,
                LayerDepht = 3,
                Loop = false,
                HoldLastFrame = true,
                OverwriteSameAnim = true,
                StartCondition = 4
            };

            // canMovePlayer both damages the nearest enemy in front of Jack and sets canMove. For
            // that reason each standing or crouched shot depends on this subscription.
            strip.OnStartCondition -= canMovePlayer;
            strip.OnStartCondition += canMovePlayer;
            AddAnimation(strip.Name, strip);
            #endregion

            #region crouch_fire
            strip = new Strip("crouch_fire")
            {
                Duration = TimeSpan.FromMilliseconds(50),
                Size = 64,
                RowIndex = 12,
                FramesCount = 5,
                Priority = 2,
                LayerDepht = 3,
                Loop = false,
                HoldLastFrame = true,
                OverwriteSameAnim = true,
                StartCondition = 4
            };

            strip.OnStartCondition -= canMovePlayer;
            strip.OnStartCondition += canMovePlayer;
            AddAnimation(strip.Name, strip);
            #endregion
            
            #region Hit
            // Priority 7 is the highest value used here and is shared by hit, crouch_hit, backdown
            // and standup.
            strip = new Strip("hit")
            {
                Duration = TimeSpan.FromMilliseconds(70),
                Size = 64,
                RowIndex = 13,
                FramesCount = 2,
                Priority = 7,
                Loop = false,
                Movement = new Vector2(-2, 0)
            };

            // activateHit clears InCollision, which GetHit set, when the flinch ends.
            strip.OnFinish -= activateHit;
            strip.OnFinish += activateHit;
            AddAnimation(strip.Name, strip);
            #endregion

            #region crouch_hit
            strip = new Strip("crouch_hit")
            {
                Duration = TimeSpan.FromMilliseconds(70),
                Size = 64,
                RowIndex = 14,
                FramesCount = 2,
                Priority = 7,
                Loop = false,
                Movement = new Vector2(-2, 0)
            };

            strip.OnFinish -= activateHit;
            strip.OnFinish += activateHit;
            AddAnimation(strip.Name, strip);
            #endregion

            #region backdown
            // backDown overwrites this Movement every time the strip starts, because Update's
            // landing code zeroes its vertical part.
            strip = new Strip("backdown")
            {
                Duration = TimeSpan.FromMilliseconds(100),
                Size = 64,
                RowIndex = 15,
                FramesCount = 6,
                Priority = 7,
                Loop = false,
                HoldLastFrame = false,
                Movement = new Vector2(-30, -10),
                StartCondition = 4
            };

            // backDown decides whether Jack stays down (HP 0) or gets up through "standup".
            strip.OnPlay -= backDown;
            strip.OnPlay += backDown;
            AddAnimation(strip.Name, strip);
            #endregion

            #region standup
            strip = new Strip("standup")
            {
                Duration = TimeSpan.FromMilliseconds(120),
                Size = 64,
                RowIndex = 16,
                FramesCount = 5,
                Priority = 7,
                Loop = false
            };

            // After a knockdown, collision is cleared only when standup finishes, not when
            // backdown does.
            strip.OnFinish -= activateHit;
            strip.OnFinish += activateHit;
            AddAnimation(strip.Name, strip);
            #endregion

            #region melee
            // The armed heavy swing. The weapon handler plays it together with the bat or pipe
            // sprite's "hit", and the heavy-attack callbacks retime both sprites at the same
            // frames.
            strip = new Strip("melee")
            {
                Duration = TimeSpan.FromMilliseconds(140),
                Size = 64,
                RowIndex = 9,
                FramesCount = 4,
                Priority = 4,
                LayerDepht = 3,
                StartCollisionFrame = 2,
                EndCollisionFrame = 2,
            };

            strip.ActiveRect = new Rectangle(0, 0, 15, 15);
            strip.ActiveOffset = new Vector2(32, -7);
            strip.StartCondition = 2;
            strip.EndCondition = 4;
            strip.OnStartCondition -= heavyAttackStart;
            strip.OnStartCondition += heavyAttackStart;
            strip.OnEndCondition -= heavyAttackEnd;
            strip.OnEndCondition += heavyAttackEnd;
            strip.OnFinish -= heavyAttackFinish;
            strip.OnFinish += heavyAttackFinish;

            AddAnimation(strip.Name, strip);
            #endregion
            
            #region roll
            // Looping roll with forward Movement 30. rollMe counts each OnPlay and stops the loop
            // after three counted plays.
            strip = new Strip("roll")
            {
                Duration = TimeSpan.FromMilliseconds(65),
                Size = 64,
                RowIndex = 6,
                FramesCount = 6,
                Priority = 5,
                Loop = true,
                HoldLastFrame = false,
                Movement = new Vector2(30, 0)
            };

            strip.OnPlay -= rollMe;
            strip.OnPlay += rollMe;
            AddAnimation(strip.Name, strip);
            #endregion
            
            #region jump
            // Starts with zero movement. At StartCondition 2, jumpFrame gives it the (30, -36)
            // launch, and Update then adds downward pull until Y passes 125.
            strip = new Strip("jump")
            {
                Duration = TimeSpan.FromMilliseconds(150),
                Size = 64,
                RowIndex = 7,
                FramesCount = 3,
                Priority = 5,
                Loop = false,
                HoldLastFrame = true,
                Movement = new Vector2(0, -10),
                StartCondition = 2
            };

            strip.OnStartCondition -= jumpFrame;
            strip.OnStartCondition += jumpFrame;
            strip.OnFinish -= jumpFinish;
            strip.OnFinish += jumpFinish;
            AddAnimation(strip.Name, strip);
            #endregion
            
            #endregion

            #region -------------------Activamos la entrada-----------------
            // Idle is the fallback strip when nothing else plays. That is why the Idle case in
            // Update does nothing.
            SetIdle("idle");

            InputManager.X_Pushed -= punch; // Evitar añadir múltiples eventos(por ende girar infinitamente)
            InputManager.X_Pushed += punch;
            InputManager.Y_Pushed -= weapon; // Evitar añadir múltiples eventos(por ende girar infinitamente)
            InputManager.Y_Pushed += weapon;
            InputManager.B_Pushed -= roll; // Evitar añadir múltiples eventos(por ende girar infinitamente)
            InputManager.B_Pushed += roll;
            InputManager.A_Pushed -= jump; // Evitar añadir múltiples eventos(por ende girar infinitamente)
            InputManager.A_Pushed += jump;
            #endregion

            // Same remove-then-add pattern as the input events, so that repeated Initialize calls
            // leave a single HUD hook.
            GUI.DrawExtra -= drawExtra;
            GUI.DrawExtra += drawExtra;

            // Runs last so that the base class sees the strips, idle and subscriptions set above.
            base.Initialize();
        }

        /// <summary>
        /// Restaura los valores iniciales de Player 1
        /// </summary>
        public override void Restart(bool restoreLife)
        {
            // idle is played before Stop, so Stop rewinds idle rather than whatever Jack was
            // doing.
            Play("idle"); // Comenzamos la animación de idle

            NextAnimation = String.Empty;

            Transformation.Position = new Vector2(150, 125); // Posición inicial
            Transformation.Effects = SpriteEffects.None; // Orientación inicial
            VDirection = VDirection.None; // Dirección vertical nula
            HDirection = Ultima.Characters.HDirection.None; // Dirección horizontal nula
            State = Ultima.Characters.State.Idle; // Estado de idle

            Stop(); // Detenemos la animación actual, restaurandola a 0

            Weapon = WeaponType.None;
            combo = false;
            nextAttack = false;
            canMove = false;
            rollCount = 0;
            Ammo = 0;
            // Restart leaves Jack hidden and inactive. Input handlers return early on !IsActive
            // until the caller enables him again.
            IsDrawable = false;
            IsActive = false;
            Item = null;
            IsAlive = true;

            // With restoreLife false, HP keeps its current value, so HP 0 stays 0 even though
            // IsAlive is set back to true.
            if (restoreLife) // Si se necesita restaurar la vida
            {
                HP = 10;
            }
        }

        /// <summary>
        /// Carga el contenido del personaje
        /// </summary>
        public override void LoadContent()
        {
            // These sprites exist only after Initialize, so LoadContent must follow it.
            batSprite.LoadContent();
            pipeSprite.LoadContent();
            blood.LoadContent();

            base.LoadContent();
        }

        /// <summary>
        /// Liberamos los recursos del personaje
        /// </summary>
        public override void Dispose() { }

        /// <summary>
        /// Each frame Update picks strips from State, applies pickups, resolves airborne motion and
        /// aim, and ticks the helper sprites. It clears Item before base.Update.
        /// </summary>
        public override void Update()
        {
            #region --Animaciones

            if (IsAlive)
            { 
                // Only Crouch, Walk, Idle and Run are handled. Other states leave the current
                // strip as it is.
                switch (State)
                {
                    #region Crouch

                    case Ultima.Characters.State.Crouch:

                        Play("crouch");
                        // Item is whatever this frame's collision left there. Only while crouching
                        // is a pickup consumed, and every branch removes it from
                        // EntityManager.Item before breaking.
                        if (Item == null) { break; }

                        // A weapon pickup replaces any held weapon and resets Ammo: pipe 4, gun
                        // 10, bat 3.
                        if (Item.Name == "pipe") { AudioManager.Play("grab", A_Listener, A_Emitter); Weapon = WeaponType.Pipe; EntityManager.Item.Remove(Item); Ammo = 4; Item = null; break; }
                        if (Item.Name == "gun") { AudioManager.Play("grab", A_Listener, A_Emitter); Weapon = WeaponType.Gun; EntityManager.Item.Remove(Item); Ammo = 10; Item = null; break; }
                        if (Item.Name == "bat") { AudioManager.Play("grab", A_Listener, A_Emitter); Weapon = WeaponType.Bat; EntityManager.Item.Remove(Item); Ammo = 3; Item = null; break; }

                        // Healing is capped at 10. For example, HP 8 plus a medkit gives 13, which
                        // is clamped to 10.
                        if (Item.Name == "hamburger") { AudioManager.Play("energy", A_Listener, A_Emitter); EntityManager.Item.Remove(Item); HP += 3; if (HP > 10) { HP = 10; } Item = null; break; }
                        if (Item.Name == "medkit") { AudioManager.Play("energy", A_Listener, A_Emitter); EntityManager.Item.Remove(Item); HP += 5; if (HP > 10) { HP = 10; } Item = null; break; }

                        break;

                    #endregion

                    #region Walk

                    case Ultima.Characters.State.Walk:
                        Play("walk");
                        break;

                    #endregion

                    #region Idle

                    case Ultima.Characters.State.Idle:
                        break;

                    #endregion

                    #region Run

                    case Ultima.Characters.State.Run:
                        Play("walk");
                        break;
                    #endregion
                }
            }

            // Replayed every frame while dead. backDown's HoldLastFrame then keeps the body on the
            // ground at HP 0.
            if (!IsAlive)
            {
                Play("backdown");
            }

            // Any weapon whose Ammo falls below 1 is dropped here, even without a shot, so a
            // pickup with Ammo 0 would not last a frame.
            if (Ammo < 1)
            {
                Weapon = WeaponType.None;
            }

            #region ------ Actualizar movimientos de animaciones en el aire -------

            // Screen Y grows downward here: Y above 125 means below the floor line, which triggers
            // the landing.
            if (CurrentAnimation == "jump" || CurrentAnimation == "kick" || CurrentAnimation == "backdown")
            {
                if (Transformation.Position.Y > 125)
                {

                    // On landing, jump and kick are stopped, their movement is zeroed and the jump
                    // strip's duration is restored to its default. backdown keeps only its
                    // horizontal slide so the knockdown skids along the floor.
                    if (CurrentAnimation != "backdown")
                    {
                        Animation.Movement = Vector2.Zero;
                        Animations["jump"].Duration = TimeSpan.FromMilliseconds(150);

                        Stop();
                    }
                    else
                    {
                        Animation.Movement *= Vector2.UnitX;
                    }
                    // Snapping to 125 keeps later frames from reading Y > 125 again and
                    // re-landing.
                    Transformation.Position = new Vector2(Transformation.Position.X, 125);
                }
                else if (Animation.Movement.Y != 0)
                {

                   // Gravity adds 0.1 per elapsed millisecond to vertical movement. At 16 ms per
                   // frame that is 1.6 per Update, so jumpFrame's -36 reaches zero after about 23
                   // frames and then turns downward.
                   Animation.Movement += (Vector2.UnitY * 0.1f) * GTime.ElapsedGameTime.Milliseconds;

                }
            }

            #endregion

            #region ------ Forzar al personaje a reubicarse en el suelo (cuando muere) -------

            // A dead Jack below 125 is clamped and stilled. Above 125, UpdateAnimation is called
            // here in addition to the base update.
            if (!IsAlive)
            {
                if (Transformation.Position.Y > 125)
                {
                    Animation.Movement = Vector2.Zero;
                    Transformation.Position = new Vector2(Transformation.Position.X, 125);
                }

                if (Transformation.Position.Y < 125)
                {
                    UpdateAnimation();
                }
            }

            #endregion

            #region -------- Update de las dirreciones (puesto que se dispara) --------

            // canMove is true only after a shot's StartCondition. Horizontal input cancels the
            // firing pose, and vertical input swaps between the standing and crouched shot.
            if (canMove)
            {
                Vector2 dir = getDirection();

                if (dir != Vector2.Zero)
                {
                    // Horizontal input wins over vertical: any X component stops firing, even on a
                    // diagonal.
                    if (dir.X != 0)
                    {
                        canMove = false;
                        Stop();
                    }
                    else
                    {
                        // Up (Y > 0) returns to standing fire and down (Y < 0) to crouched fire.
                        // Each is restarted at 4, the strips' StartCondition value, and only when
                        // it is not already current.
                        if (dir.Y > 0 && CurrentAnimation != "fire")
                        {
                            Stop();
                            Play("fire", 4);
                        }

                        if (dir.Y < 0 && CurrentAnimation != "crouch_fire")
                        {
                            Stop();
                            Play("crouch_fire", 4);
                        }
                    }
                }
            }

            #endregion

            #endregion

            #region -------Armas-------

            // The weapon sprites advance only during melee with the matching weapon, mirroring the
            // checks in Draw.
            if (CurrentAnimation == "melee" && Weapon == WeaponType.Bat)
            {
                batSprite.Update();
            }

            if (CurrentAnimation == "melee" && Weapon == WeaponType.Pipe)
            {
                pipeSprite.Update();
            }

            if (blood.CurrentAnimation == "hit")
            {
                blood.Update();
            }

            #endregion

            Item = null; // Siempre setear el item a null, en caso de que ya no se este chocando

            // Item is cleared before base.Update, so only collisions detected after this point in
            // the frame can set it for the next Update.
            base.Update(); // Actualizamos
        }

        public override void Draw()
        {
            // Jack is drawn first, then the weapon and blood overlays, using the same conditions
            // as Update so only sprites being updated are drawn.
            base.Draw(); // Dibujamos

            if (CurrentAnimation == "melee" && Weapon == WeaponType.Bat)
            {
                batSprite.Draw();
            }

            if (CurrentAnimation == "melee" && Weapon == WeaponType.Pipe)
            {
                pipeSprite.Draw();
            }

            if (blood.CurrentAnimation == "hit")
            {
                blood.Draw();
            }

        }
        #endregion

        #region -------------------Métodos propios----------------------

        /// <summary>
        /// Evento para ejecutar el golpe
        /// </summary>
        private void punch(object sender, GPadArgs e)
        {
            // The X handler starts a punch, a crouch punch or an air kick, or buffers the next
            // combo hit. Like the other button handlers, it acts only for the player index stored
            // in ControllingPlayer[0].
            if (!IsActive || Core.Pause) { return; }
            if (!IsControlled) { return; }

            // Players que controlan a jack
            if (InputManager.ControllingPlayer[0] != e.PlayerIndex || !InputManager.ControllingPlayer[0].HasValue) { return; }

            // Any attack leaves the firing pose, so the aim logic in Update stops reacting to the
            // stick.
            canMove = false;

            if (!combo)
            {
                // Crouched punches return to crouch at NextFrame 1 instead of replaying the
                // crouch-down from its first frame.
                if (CurrentAnimation == "crouch" || CurrentAnimation == "crouch_fire") { Play("crouch_punch"); NextAnimation = "crouch"; NextFrame = 1; return; }

                // A kick is allowed only while the jump still has vertical movement. The jump's
                // motion is saved, cleared on the jump strip and copied onto the kick so that Jack
                // keeps his arc. A jump with zero vertical movement ignores X entirely.
                if (CurrentAnimation == "jump") { if (Animation.Movement.Y != 0) { Vector2 movement = Animation.Movement; Animation.Movement = Vector2.Zero; Play("kick"); Animation.Movement = movement; return; } }
                else { Play("punch"); return; }
            }
            else
            {
                // Only buffered. nextAttackEnd turns it into punch2 or punch3 when the current
                // punch finishes.
                nextAttack = true;
            }
        }

        /// <summary>
        /// Evento para para cambiar de arma
        /// </summary>
        private void weapon(object sender, GPadArgs e)
        {
            // The Y handler uses the held weapon: an unarmed heavy blow, a gun shot, or a bat or
            // pipe swing.
            if (!IsActive || Core.Pause) { return; }
            if (!IsControlled) { return; }

            // Players que controlan a jack
            if (InputManager.ControllingPlayer[0] != e.PlayerIndex || !InputManager.ControllingPlayer[0].HasValue) { return; }

            if (!combo)
            {
                // The unarmed heavy blow has no checkAnimation test. forceMove sets the horizontal
                // direction from the facing so the swing moves forward.
                if (Weapon == WeaponType.None) { forceMove(); Play("heavy"); }

                if (Weapon == WeaponType.Gun && checkAnimation())
                {
                    // Each shot spends one Ammo before playing. At 0 Ammo the gun is dropped and
                    // nothing plays. Standing or crouched fire follows the current pose.
                    if (CurrentAnimation != "crouch" && CurrentAnimation != "crouch_fire") { if (Ammo > 0) { Ammo--; } else { Weapon = WeaponType.None; return; } Play("fire"); }
                    else { if (Ammo > 0) { Ammo--; } else { Weapon = WeaponType.None; return; } Play("crouch_fire"); }
                }

                if (Weapon == WeaponType.Bat && checkAnimation())
                {
                    // Facing right (Effects None), offsetX becomes -32, so the bat sits at
                    // Position + (32, -32). For Jack at (150, 125) that is (182, 93); facing left
                    // it is (118, 93).
                    int offsetX = 32;

                    if (Transformation.Effects == SpriteEffects.None)
                    {
                        offsetX *= -1;
                    }

                    batSprite.Transformation.Position = Transformation.Position - new Vector2(offsetX, 32);
                    batSprite.Transformation.Effects = Transformation.Effects;

                    // melee and the weapon's "hit" start together, so their frames line up for the
                    // heavy-attack callbacks.
                    Play("melee");
                    batSprite.Play("hit");
                }

                if (Weapon == WeaponType.Pipe && checkAnimation())
                {
                    int offsetX = 32;

                    if (Transformation.Effects == SpriteEffects.None)
                    {
                        offsetX *= -1;
                    }

                    pipeSprite.Transformation.Position = Transformation.Position - new Vector2(offsetX, 32);
                    pipeSprite.Transformation.Effects = Transformation.Effects;

                    Play("melee");
                    pipeSprite.Play("hit");
                }
            }
        }

        /// <summary>
        /// Evento para rodar
        /// </summary>
        private void roll(object sender, GPadArgs e)
        {
            // The B handler starts a roll only from a ground pose and never restarts one that is
            // already running.
            if (!IsActive || Core.Pause) { return; }
            if (!IsControlled) { return; }

            // Players que controlan a jack
            if (InputManager.ControllingPlayer[0] != e.PlayerIndex || !InputManager.ControllingPlayer[0].HasValue) { return; }

            // Leaving the firing pose here keeps Update from replaying fire over the roll.
            canMove = false;

            // Starting a roll also cancels any open combo and buffered punch.
            if (checkAnimation() && CurrentAnimation != "roll")
            {
                rollCount = 0;
                combo = false;
                nextAttack = false;

                // From a standing pose Jack first ducks through crouch_roll and rolls after it.
                // Already crouched, he rolls at once.
                if (CurrentAnimation != "crouch")
                {
                    forceMove();
                    Play("crouch_roll");
                    NextAnimation = "roll";
                    return;
                }

                forceMove();
                Play("roll");
            }
        }

        /// <summary>
        /// Evento para considerar que puedes montar combos
        /// </summary>
        private void nextAttackChance(object sender, AnimationArgs e)
        {
            // Runs on every play of punch or punch2, opening the window in which X buffers the
            // next hit.
            combo = true;
        }

        /// <summary>
        /// Terminar el ataque y checar si comienza el otro
        /// </summary>
        private void nextAttackEnd(object sender, AnimationArgs e)
        {
            // Closing the window before the check means an X press after this point starts a fresh
            // punch.
            combo = false;

            if (nextAttack)
            {
                // punch leads to punch2 and punch2 to punch3. Any other strip name sets nothing,
                // but nextAttack is still cleared.
                if (e.Sprite.Name == "punch")
                {
                    NextAnimation = "punch2";
                }
                if(e.Sprite.Name == "punch2")
                {
                    NextAnimation = "punch3";
                }

                nextAttack = false;
            }
        }

        /// <summary>
        /// Inicio del ataque pesado, depende del arma
        /// </summary>
        private void heavyAttackStart(object sender, AnimationArgs e)
        {
            // Unarmed, the swing speeds up to 70 ms and pushes forward 30 px per movement step.
            // Armed, Jack and the weapon sprite both slow to 80 ms.
            if (Weapon == WeaponType.None)
            {
                e.Sprite.Duration = TimeSpan.FromMilliseconds(70);
                e.Sprite.Movement = new Vector2(30, 0);
                AudioManager.Play("attack", A_Listener, A_Emitter);
            }
            else
            {
                // The else branch handles every weapon except None, and any weapon other than Bat
                // retimes the pipe sprite.
                AudioManager.Play("melee", A_Listener, A_Emitter);
                e.Sprite.Duration = TimeSpan.FromMilliseconds(80);

                if (Weapon == WeaponType.Bat)
                {
                    batSprite.Animation.Duration = TimeSpan.FromMilliseconds(80);
                }
                else
                {
                    pipeSprite.Animation.Duration = TimeSpan.FromMilliseconds(80);
                }
            }
        }

        /// <summary>
        /// Golpe final/aterrizaje, depende del arma
        /// </summary>
        private void heavyAttackEnd(object sender, AnimationArgs e)
        {
            // GetHit calls this with a non-null args object. The check only guards the event path.
            if (e == null) { return; }

            if (Weapon == WeaponType.None)
            {
                // Unarmed, the last frames return to 140 ms with no movement; armed, they slow to
                // 160 ms. heavyAttackFinish then restores the authored 140 ms for the next swing.
                e.Sprite.Duration = TimeSpan.FromMilliseconds(140);
                e.Sprite.Movement = Vector2.Zero;
            }
            else
            {
                // The weapon sprite's "hit" strip is retimed by name here, while heavyAttackStart
                // retimed it through Animation, its current strip.
                e.Sprite.Duration = TimeSpan.FromMilliseconds(160);

                if (Weapon == WeaponType.Bat)
                {
                    batSprite.Animations["hit"].Duration = TimeSpan.FromMilliseconds(160);
                }
                else
                {
                    pipeSprite.Animations["hit"].Duration = TimeSpan.FromMilliseconds(160);
                }
            }
        }

        /// <summary>
        /// Termino de la animación final, depende del arma
        /// </summary>
        private void heavyAttackFinish(object sender, AnimationArgs e)
        {
            // Restores the authored 140 ms so the next heavy or melee swing starts at its normal
            // speed. GetHit calls it as well to undo a swing cut short by a hit.
            if (Weapon == WeaponType.None)
            {
                e.Sprite.Duration = TimeSpan.FromMilliseconds(140);
                e.Sprite.Movement = Vector2.Zero;
            }
            else
            {
                e.Sprite.Duration = TimeSpan.FromMilliseconds(140);

                if (Weapon == WeaponType.Bat)
                {
                    batSprite.Animations["hit"].Duration = TimeSpan.FromMilliseconds(140);
                    // Stopping the weapon sprite ends its "hit", and it is not shown again until
                    // the next melee play.
                    batSprite.Stop();
                }
                else
                {
                    pipeSprite.Animations["hit"].Duration = TimeSpan.FromMilliseconds(140);
                    pipeSprite.Stop();
                }
            }
        }

        /// <summary>
        /// Si la animación anterior fue el golpe agachado, reinicia la animación de agachado desde su segundo cuadro
        /// </summary>
        private void crouchMe(object sender, AnimationArgs e)
        {
            // Runs each time the crouch strip starts.
            if (LastAnimation == "crouch_punch")
            {
                Stop();
                Play("crouch", 2);
            }
        }

        /// <summary>
        /// Rodar (contador de rolls)
        /// </summary>
        private void rollMe(object sender, AnimationArgs e)
        {
            // With roll looping, each counted play adds 1. Counts 1 to 3 play the dodge sound, and
            // count 4 resets to 0 and stops the roll silently.
            rollCount++;

            if (rollCount > 3)
            {
                rollCount = 0;
                Stop();
                return;
            }

            AudioManager.Play("dodge", A_Listener, A_Emitter);
        }

        /// <summary>
        /// Reproducción de sonido
        /// </summary>
        private void playSound(object sender, AnimationArgs e)
        {
            // Shared OnPlay handler for every punch, crouch punch and kick strip.
            AudioManager.Play("attack", A_Listener, A_Emitter);
        }

        /// <summary>
        /// Evento para que el personaje caiga
        /// </summary>
        public void backDown(object sender, AnimationArgs e)
        {
            getDirection();

            // Reinstated on each play because Update's landing code clears the vertical part and
            // GetHit may change the strip.
            e.Sprite.Movement = new Vector2(-30, -10);

            // At HP 0 the last frame is held so that Jack stays down. Otherwise the strip ends and
            // standup is queued.
            if (HP > 0) 
            {
                e.Sprite.HoldLastFrame = false;
            }
            else
            {
                e.Sprite.HoldLastFrame = true;
            }

            if (HP > 0)
            {
                NextAnimation = "standup";
            }
        }

        /// <summary>
        /// Activar la bandera de colisión en caso de terminar la animación
        /// </summary>
        public void activateHit(object sender, AnimationArgs e)
        {
            // Clears the flag GetHit sets. It runs when hit, crouch_hit or standup finishes.
            InCollision = false;
        }

        /// <summary>
        /// Saltar 
        /// </summary>
        private void jump(object sender, GPadArgs e)
        {
            if (!IsActive || Core.Pause) { return; }
            if (!IsControlled) { return; }

            // Players que controlan a jack
            if (InputManager.ControllingPlayer[0] != e.PlayerIndex || !InputManager.ControllingPlayer[0].HasValue) { return; }


            // A jump cancels the firing pose like the other actions.
            canMove = false;

            // The jump starts from the floor line with no movement. jumpFrame adds the launch at
            // StartCondition 2, and Update's gravity brings Jack back down.
            if (checkAnimation())
            {
                Play("jump");
                Animation.Movement = Vector2.Zero;
                Transformation.Position = new Vector2(Transformation.Position.X, 125);
            }
        }

        /// <summary>
        /// Estado on Start para aplicar el movimiento al saltar
        /// </summary>
        public void jumpFrame(object sender, AnimationArgs e)
        {
            // The launch replaces the strip's resting values: forward 30, up 36, and 100 ms frames
            // while airborne. jumpFinish and the landing code restore 150 ms.
            e.Sprite.Movement = new Vector2(30, -36);
            e.Sprite.Duration = TimeSpan.FromMilliseconds(100);
            AudioManager.Play("jump", A_Listener, A_Emitter);
        }

        /// <summary>
        /// Aterrizar del salto
        /// </summary>
        public void jumpFinish(object sender, AnimationArgs e)
        {
            // GetHit passes args built around the jump strip to reset it even when Jack was not
            // jumping.
            if (e == null) { return; }

            e.Sprite.Movement = Vector2.Zero;
            e.Sprite.Duration = TimeSpan.FromMilliseconds(150);
        }

        /// <summary>
        /// Forzar direccion de camino de Jack
        /// </summary>
        private void forceMove()
        {
            // Facing right (Effects None) maps to Right and anything else to Left, so forced moves
            // always go in the direction Jack is facing.
            if (Transformation.Effects == SpriteEffects.None) { Hdirection = Ultima.Characters.HDirection.Right; }
            else { Hdirection = Ultima.Characters.HDirection.Left; }
        }

        /// <summary>
        /// Evento para que el player se mueva, aplica un daño, y checa direcciones
        /// </summary>
        public void canMovePlayer(object sender, AnimationArgs e)
        {
            // Called at the fire strips' StartCondition, so damage lands once per shot start and
            // aiming becomes available at the same moment.
            fireDamage();

            canMove = true;
        }

        /// <summary>
        /// Dirección que contempla el flujo vectorial desde el thumbsticks o de los dpads
        /// </summary>
        public Vector2 getDirection()
        {
            // Reads the pad of pIndex directly rather than through InputManager events. Each axis
            // adds one +1 check and one -1 check, so opposing inputs cancel to 0.
            var gamepadState = GamePad.GetState(pIndex);

            int x = 0;
            int y = 0;

            // A stick counts only when pushed to at least 0.9 along an axis. Smaller tilts add
            // nothing.
            if (gamepadState.DPad.Left == ButtonState.Pressed || gamepadState.ThumbSticks.Left.X >= 0.9)
            {
                x++;
            }

            if (gamepadState.DPad.Right == ButtonState.Pressed || gamepadState.ThumbSticks.Left.X <= -0.9)
            {
                x--;
            }

            if (gamepadState.DPad.Up == ButtonState.Pressed || gamepadState.ThumbSticks.Left.Y >= 0.9)
            {
                y++;
            }

            if (gamepadState.DPad.Down == ButtonState.Pressed || gamepadState.ThumbSticks.Left.Y <= -0.9)
            {
                y--;
            }

            // Each component is -1, 0 or 1. For example, D-pad up alone gives (0, 1).
            return new Vector2(x, y);
        }

        #endregion

        #region -------------------Métodos para los enemigos------------

        /// <summary>
        /// Golpear a Jack
        /// </summary>
        override public void GetHit(EnemyChar enemy)
        {
            // Only the roll strip makes Jack immune. Every other animation, including crouch_roll,
            // takes the hit.
            if (CurrentAnimation == "roll") { return; }

            // Stays true until activateHit runs at the end of the flinch or standup.
            InCollision = true;
            if (HP > 0)
            {
                // Integer centre of the enemy's active box. For ActiveRect (200, 100, 16, 16) the
                // blood appears at (208, 108).
                blood.Transformation.Position = new Vector2(enemy.ActiveRect.X + enemy.ActiveRect.Width / 2, enemy.ActiveRect.Y + enemy.ActiveRect.Height / 2);
                blood.Play("hit");
                HP--;
            }

            // A hit cancels combos, buffered punches, aiming and roll counting so that no
            // follow-up fires after the flinch.
            combo = false;
            nextAttack = false;
            canMove = false;
            rollCount = 0;

            // Reusing one args object, melee, heavy and jump are each reset to their resting
            // duration and movement. For an armed Jack this also stops the weapon sprites.
            AnimationArgs args = new AnimationArgs("Jack", null);

            args.Sprite = Animations["melee"];
            heavyAttackEnd(null, args);
            heavyAttackFinish(null, args);

            args.Sprite = Animations["heavy"];
            heavyAttackEnd(null, args);
            heavyAttackFinish(null, args);
            args.Sprite = Animations["jump"];
            jumpFinish(null, args); 
            
            getDirection();
            // Turns the knockback direction to match the current facing before the reaction strip
            // plays.
            forceMove();

            // The enemy's current animation picks the reaction. A slam exposes the attacker and
            // knocks Jack down.
            if (enemy.CurrentAnimation == "slam")
            {
                enemy.NextAnimation = "expose";
                Play("backdown");
            }
            else if (enemy.CurrentAnimation == "roll" || enemy.CurrentAnimation == "jump" || enemy.CurrentAnimation == "jump_kick" || enemy.CurrentAnimation == "slide" || enemy.CurrentAnimation == "axe")
            {
                // roll and jump are handled as Fatty attacks. A rolling Fatty is stopped and set
                // to Waiting, and a jumping one has its movement turned into -0.2 of its
                // horizontal part. For example, (30, -20) becomes (-6, 0).
                if (enemy.CurrentAnimation == "roll" || enemy.CurrentAnimation == "jump")
                {
                    Fatty fatty = enemy as Fatty;

                    if (enemy.CurrentAnimation == "roll")
                    {
                        fatty.Stop();
                        fatty.State = global::NoPainNoBrain.Characters.State.Waiting;
                    }

                    if (enemy.CurrentAnimation == "jump")
                    {
                        enemy.Animation.Movement *= Vector2.UnitX * -0.2f;
                    }
                }

                // An axe hit queues the attacker's "lol" strip, and Jack is knocked down like the
                // other heavy attacks.
                if (enemy.CurrentAnimation == "axe")
                {
                    enemy.NextAnimation = "lol";
                }

                Play("backdown");
            }
            else if (CurrentAnimation == "crouch" || CurrentAnimation == "crouch_fire")
            {
                // A crouched hit flinches in place and returns to crouch at NextFrame 1.
                Play("crouch_hit");
                NextAnimation = "crouch";
                NextFrame = 1;
            }
            else if (CurrentAnimation == "jump" || CurrentAnimation == "kick" || enemy.Name == "boss1" || HP == 0)
            {
                // Airborne Jack, a hit from boss1, or the blow that brings HP to 0 knocks him
                // down. At HP 0 the current strip is stopped first so that backdown can start.
                if (HP == 0) { Stop(); }
                Play("backdown");
            }
            else
            {
                // The ordinary flinch with a 2 px push back.
                Play("hit");
            }
        }

        #endregion

        #region-------------------Metodos nuevos------------------------

        /// <summary>
        /// Metodo auxiliar para los juegos de estados.
        /// </summary>
        private bool checkAnimation()
        {
            // The ground poses from which jump, roll and armed attacks may start. Attack, hit and
            // airborne strips return false and block those inputs.
            if (CurrentAnimation == "walk" || CurrentAnimation == "idle" || CurrentAnimation == "crouch" || CurrentAnimation == "fire" || CurrentAnimation == "crouch_fire")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lo dibuja en el GUI
        /// </summary>
        private void drawExtra(object sender, EventArgs e)
        {
            // HP pips start at (59, 40) and step 5 px right. HP 3 draws them at x 59, 64 and 69.
            Vector2 position = new Vector2(56 + 3, 37 + 3);

            if (Core.StateManager.CurrentState.Name == "game")
            {
                // The HP shown is that of the player ControllingPlayer[0] points at, read through
                // EntityManager.Players.
                for (int i = 1; i <= EntityManager.Players[InputManager.ControllingPlayer[0].Value].HP; i++)
                {
                    GUI.Generics["hp"].Draw(position);
                    position += Vector2.UnitX * 5;
                }

                // At most one icon is drawn, since Weapon holds a single value.
                if (Weapon == WeaponType.Bat)
                {
                    GUI.Generics["batIcon"].Draw();
                }

                if (Weapon == WeaponType.Pipe)
                {
                    GUI.Generics["pipeIcon"].Draw();
                }

                if (Weapon == WeaponType.Gun)
                {
                    GUI.Generics["gunIcon"].Draw();
                }
            }
        }

        /// <summary>
        /// Golpea con el arma de fuego al enemigo vivo más cercano
        /// en la dirección hacia la que mira el personaje
        /// </summary>
        private void fireDamage()
        {
            // distance holds the best signed gap found so far. It stays 0 while no living enemy on
            // the facing side has been seen.
            float distance = 0;
            float lastDistance = 0;

            // near keeps this initial value only when no living enemy lies on the facing side, and
            // then GetHit is not called.
            EnemyChar near = new EnemyChar("zombie1");
            // Facing right, candidates have a larger X, so their gaps are negative, and the
            // largest gap is the nearest. With Jack at 100 and enemies at 150 and 130, the gaps
            // -50 and -30 leave the enemy at 130 chosen.
            if (Transformation.Effects == SpriteEffects.None)
            {
                foreach (EnemyChar enemy in EntityManager.Enemy)
                {
                    if (enemy.IsAlive)
                    {
                        // An enemy at exactly Jack's X gives 0 and is skipped on both sides.
                        lastDistance = Transformation.Position.X - enemy.Transformation.Position.X;
                        if (lastDistance < 0)
                        {
                            if (distance == 0)
                            {
                                distance = lastDistance;
                            }

                            // The first candidate sets distance and then passes this test, so it
                            // becomes near. Later ones replace it only if they are at least as
                            // close.
                            if (lastDistance >= distance)
                            {
                                distance = lastDistance;
                                near = enemy;
                            }
                        }
                    }
                }
            }

            // Facing left mirrors the search: gaps are positive, and the smallest one marks the
            // nearest enemy.
            if (Transformation.Effects == SpriteEffects.FlipHorizontally)
            {
                foreach (EnemyChar enemy in EntityManager.Enemy)
                {
                    if (enemy.IsAlive)
                    {
                        lastDistance = Transformation.Position.X - enemy.Transformation.Position.X;
                        if (lastDistance > 0)
                        {
                            if (distance == 0)
                            {
                                distance = lastDistance;
                            }

                            // Ties go to the later enemy in EntityManager.Enemy, since <= lets an
                            // equal gap replace the current choice.
                            if (lastDistance <= distance)
                            {
                                distance = lastDistance;
                                near = enemy;
                            }
                        }
                    }
                }
            }

            // distance is only non-zero once a target on the facing side was chosen.
            if (distance != 0)
            {
                near.GetHit(this);
            }
        }

        #endregion

        #endregion

    }
}
