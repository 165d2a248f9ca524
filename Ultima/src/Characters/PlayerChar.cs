/*
 * Player character built on AnimSprite. Each Update, while alive, it runs the input hook if
 * IsActive, moves by the current strip's Movement, re-centers the strip's hit rectangle on the
 * character and places the audio emitter and listener, then lets AnimSprite advance the frame. The
 * direction and state setters act only while an idle or walk strip is current, and State also
 * accepts crouch. Setting HP to zero marks the character dead and raises OnDeath. Subclasses fill
 * the empty virtual hooks for input, events, hits, restart and data exchange.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
namespace Ultima.Characters
{
    public class PlayerChar : Elements.AnimSprite
    {
        #region Events
        /// <summary>
        /// Raised by the HP setter on every assignment of 0, with the character wrapped in
        /// CharArgs.
        /// </summary>
        public EventHandler<EArgs.CharArgs> OnDeath;
        #endregion //Events

        protected PlayerIndex pIndex;

        /// <summary>
        /// Backing fields for the properties below; Initialize writes them directly, skipping the
        /// animation guard and the flip in the setters.
        /// </summary>
        protected HDirection Hdirection;
        protected VDirection Vdirection;
        protected State state;

        private ushort hp;
        protected List<Elements.AnimSprite> lCollision;
        protected List<Elements.AnimSprite> rCollision;
        public int Ammo;

        public Elements.Sprite Item;


        /// <summary>
        /// IsAlive gates Update's movement and input, IsActive gates input, IsDrawable gates Draw
        /// and IsControlled gates the activate methods; InCollision only colors the debug
        /// rectangle.
        /// </summary>
        public bool InCollision, IsAlive, IsActive, IsDrawable, IsControlled;

        #region Properties

        public HDirection HDirection
        {
            get { return Hdirection; }
            set
            {
                if (CurrentAnimation != "idle" && CurrentAnimation != "walk") return;
                if (Hdirection != value)
                {
                    // Left mirrors the sheet and Right restores it; None is stored but keeps the
                    // current flip.
                    if (value == HDirection.Left)
                        Transformation.Effects = SpriteEffects.FlipHorizontally;
                    else if (value == HDirection.Right)
                        Transformation.Effects = SpriteEffects.None;
                }
                Hdirection = value;
            }


        }

        public VDirection VDirection
        {
            get { return Vdirection; }
            set
            {
                Vdirection = value;
            }
        }

   
        public State State
        {
            get { return state; }
            set
            {
                if (CurrentAnimation != "idle" && CurrentAnimation != "walk" && CurrentAnimation != "crouch") return;
                // Returning to None from another state calls Stop, which clears the strip so
                // AnimSprite.Update starts the idle strip on its next call.
                if (state != value && value == State.None)
                {
                    Stop();
                }
                state = value;
            }
        }


        /// <summary>
        /// Assigning 0 sets IsAlive false and raises OnDeath, and does so again on each further 0;
        /// a nonzero value never sets IsAlive back to true.
        /// </summary>
        public ushort HP { get { return hp; } set {hp = value; if (hp == 0) { IsAlive = false; if (OnDeath != null) { OnDeath(this, new EArgs.CharArgs(this)); } } } }

        public List<Elements.AnimSprite> LCollision { get { return lCollision; } set { lCollision = value; } }
        public List<Elements.AnimSprite> RCollision { get { return rCollision; } set { rCollision = value; } }

        public AudioListener A_Listener;
        public AudioEmitter A_Emitter;
        #endregion
        #region Constructor

        /// <summary>
        /// Only this constructor sets HP to 3 and depth 7. The other constructors leave hp at 0.
        /// </summary>
        public PlayerChar()
            : base(string.Empty)
        {
            lCollision = new List<Elements.AnimSprite>();
            rCollision = new List<Elements.AnimSprite>();
            A_Emitter = new AudioEmitter();
            A_Listener = new AudioListener();
            Transformation.LayerDpth = 7;
            hp = 3;
            Ammo = 0;

        }

        public PlayerChar(PlayerIndex index, string charName)
            : base(charName)
        {
            lCollision = new List<Elements.AnimSprite>();
            rCollision = new List<Elements.AnimSprite>();
            A_Emitter = new AudioEmitter();
            A_Listener = new AudioListener();
            
            pIndex = index;
            // The parameterless constructor leaves IsDrawable false, so Draw skips characters made
            // that way until a caller sets it.
            IsDrawable = true;
        }

        /// <summary>
        /// Base to the players_chars
        /// Null and Base animation
        /// </summary>
        /// <param name="index"></param>
        public PlayerChar(PlayerIndex index, PlayerChar character)
            : base(character)
        {
            // The copy gets collision lists of its own, so its contacts stay apart from the source.
            lCollision = new List<Elements.AnimSprite>();
            rCollision = new List<Elements.AnimSprite>();
            A_Emitter = new AudioEmitter();
            A_Listener = new AudioListener();
            pIndex = index;
            IsDrawable = character.IsDrawable;
        }
        #endregion
        #region Override

        public override void Initialize()
        {
            // Input stays off until a caller sets IsActive, while IsControlled is set so
            // DeactivatePlayer can unregister.
            IsAlive = true;
            IsActive = false;
            IsControlled = true;
            Hdirection = HDirection.None;
            Vdirection = VDirection.None;
            state = State.None;
            // Unregistering first keeps a repeated Initialize from registering an override's
            // handlers twice.
            unRegisterEvent();
            registerEvent();
            base.Initialize();
        }
        public virtual void Restart(bool restoreLife)
        {

        }

        public override void LoadContent()

        {
            base.LoadContent();
        }

        /// <summary>
        /// Declared virtual rather than override, so it hides AnimSprite.Dispose; a call through an
        /// AnimSprite or Sprite reference does not reach it.
        /// </summary>
        public virtual void Dispose()
        {
            unRegisterEvent();
        }
        #endregion //Override

        #region Virtual Function

        /// <summary>
        /// Register events
        /// </summary>
        protected virtual void registerEvent()
        {

        }

        /// <summary>
        /// Unregister events
        /// </summary>
        protected virtual void unRegisterEvent()
        {

        }
        #endregion //Virtual Function.

        #region Functions

        public void ActivatePlayer()
        {
            // Neither ActivatePlayer nor DeactivatePlayer changes IsControlled, so after
            // Initialize ActivatePlayer returns at once and DeactivatePlayer can run repeatedly.
            if (IsControlled) { return; }
            registerEvent();
        }

        public void DeactivatePlayer()
        {
            if (!IsControlled)
            {
                return;
            }
            unRegisterEvent();
        }
        
        public override void Update()
        {
            // A dead character keeps animating but skips input, movement, hit rectangle placement
            // and audio positioning.
            if (!IsAlive)//!normal
            {
                base.Update();
                return;//dont do cool stuff
            }

            if (IsActive)
            {
                InputManaging();
            }

            if (Animation != null)
            {
                // Movement is per update, divided by elapsed milliseconds and scaled by
                // Hdirection's numeric value; for example Movement (32, 8) with 16 ms elapsed adds
                // (2 times that value, 0.5).
                Transformation.Position +=
                    new Vector2(Animation.Movement.X * (int)Hdirection, Animation.Movement.Y) / (float)Core.GTime.ElapsedGameTime.Milliseconds;
            }

            
            

            // ActiveRect is empty outside a strip's collision frames, so it is only moved while it
            // is set.
            if (ActiveRect != Rectangle.Empty && Animation != null)
            {
                int x = 0;
                int y = 0;

                    if (Transformation.Effects == SpriteEffects.None)
                    {
                        x = (int)Animation.ActiveOffset.X;
                    }
                    else
                    {
                        x = -(int)Animation.ActiveOffset.X;
                    }

                    y = (int)Animation.ActiveOffset.Y;

                // The offsets center the rectangle on Position plus the offset: a 20 by 10 rect
                // centered at (110, 55), with Position (200, 300) and offset (15, 0), ends
                // centered at (215, 300), and repeating this each update does not drift.
                ActiveRect.Offset(-ActiveRect.Center.X, -ActiveRect.Center.Y);
                ActiveRect.Offset((int)Transformation.Position.X + x, (int)Transformation.Position.Y + y);
            }


            A_Emitter.Position = new Vector3(Transformation.Position, 1);
            A_Listener.Position = new Vector3(Transformation.Position, 1);
            base.Update();

        }
        /// <summary>
        /// Moves and advances frames without input, hit rectangle or audio updates, taking facing
        /// from the sprite flip as +1 or -1 instead of Hdirection; it runs even when dead.
        /// </summary>
        public virtual void UpdateAnimation()
        {
             

            if (Animation != null)
            {
                int dir;
                if (Transformation.Effects == SpriteEffects.None){
                    dir = 1;
                }
                else
                {
                    dir = -1;
                }
                Transformation.Position +=
                    new Vector2(Animation.Movement.X * dir, Animation.Movement.Y) / (float)Core.GTime.ElapsedGameTime.Milliseconds;
            }
            base.Update();
        }

        public override void Draw()
        {

            if (!IsDrawable)
            {
                return;
            }
            base.Draw();


        }

        public override void Debug()
        {
            Color color = Color.Green;

            if (Core.DbPosition)
            {
                Core.SpriteBatch.DrawString(Core.Fonts["debug"], Name, Transformation.Position - Transformation.Origin, Color.GreenYellow);
                Core.SpriteBatch.DrawString(Core.Fonts["debug"], "X: " + Transformation.Position.X.ToString("0"), Transformation.Position - Transformation.Origin - new Vector2(0, 40), Color.Crimson);
                Core.SpriteBatch.DrawString(Core.Fonts["debug"], "Y: " + Transformation.Position.Y.ToString("0"), Transformation.Position - Transformation.Origin - new Vector2(0, 21), Color.Crimson);
            }


            Core.SpriteBatch.DrawRect(ActiveRect, Color.PapayaWhip, true);


            if (InCollision)
                color = Color.Red;

            Core.SpriteBatch.DrawRect(Transformation.CollisionRect, color, true);

            base.Debug();
        }

        /// <summary>
        /// Hit by the enemy
        /// </summary>
        /// <param name="enemy"></param>
        public virtual void GetHit(EnemyChar enemy)
        {
        }

        /// <summary>
        /// Base
        /// </summary>
        protected virtual void InputManaging()
        {
        }

        /// <summary>
        /// Empty hook; nothing in this class calls ReciveData or SendData.
        /// </summary>
        public virtual void ReciveData()
        { 
        }

        public virtual void SendData()
        {
        }
        #endregion //Functions
    }
}
