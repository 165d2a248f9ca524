/*
 * An enemy character built on AnimSprite: each Update runs the AI hook, moves the sprite by the
 * current strip's Movement, and keeps the hit box and audio positions following it. Facing lives
 * in HDirection, whose setter mirrors the sprite, and the sign of each horizontal move is read
 * back from that mirroring. Health lives in HP, whose setter marks the enemy dead and raises
 * OnDeath at zero; after that, Update only plays the animation. Subclasses supply behaviour
 * through AI, GetHit, Clone, Restart and the RegisterEvent and UnRegisterEvent pair, which the
 * template constructor and Dispose call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
namespace Ultima.Characters
{
    public class EnemyChar : Elements.AnimSprite
    {
        #region Events
        /// <summary>
        /// Event made when the char dies
        /// </summary>
        public EventHandler<EArgs.EnemArgs> OnDeath;
        #endregion Events

        #region Local Variables

        private PlayerIndex pIndex;

        private HDirection Hdirection;
        private VDirection Vdirection;
        private State state;

        private int hp;

        /// <summary>
        /// Each constructor gives the enemy its own empty contact lists, so contacts are never
        /// shared with the template or other enemies.
        /// </summary>
        protected List<Elements.AnimSprite> lCollision;
        protected List<Elements.AnimSprite> rCollision;

        /// <summary>
        /// IsAlive goes false when HP reaches 0 and back to true in Initialize; InCollision only
        /// picks the colour of the collision box in Debug.
        /// </summary>
        public bool InCollision, IsAlive;
        protected bool playerControlling;

        public AudioListener A_Listener;
        public AudioEmitter A_Emitter;
        #endregion Local Variables

        #region Properties
        public HDirection HDirection
        {
            get { return Hdirection; }
            set
            {
                Hdirection = value;
                // A value of None leaves Effects as it was, so the sprite keeps being drawn facing
                // its last side.
                if (Hdirection == HDirection.Right)
                {
                    Transformation.Effects = SpriteEffects.None;
                }
                else if (Hdirection == HDirection.Left)
                    Transformation.Effects = SpriteEffects.FlipHorizontally;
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
                // Any change of state stops the current animation, unlike the player, which has no
                // animation guard here.
                if (state != value)
                {
                    // Stop clears Animation and the hit box and sets CurrentAnimation to the idle
                    // name, so the next Update starts the idle strip.
                    Stop();
                }
                state = value;
            }
        }

        /// <summary>
        /// health
        /// </summary>
        public int HP
        {
            get { return hp; }
            set
            {
                hp = value;
                // OnDeath fires on every set to exactly 0. Values below 0 never trigger it.
                if (hp == 0)
                {
                    IsAlive = false;
                    if (OnDeath != null)
                    {
                        // The handler runs inside the setter, before the assignment that set HP to
                        // 0 returns.
                        OnDeath(this, new EArgs.EnemArgs(this));
                    }
                }
            }
        }

        public List<Elements.AnimSprite> LCollision { get { return lCollision; } set { lCollision = value; } }
        public List<Elements.AnimSprite> RCollision { get { return rCollision; } set { rCollision = value; } }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Unlike the template constructor, this one sets layer depth 5 and does not call
        /// RegisterEvent; hp stays 0 until Initialize.
        /// </summary>
        public EnemyChar(string enemyName)
            : base(enemyName)
        {
            lCollision = new List<Elements.AnimSprite>();
            rCollision = new List<Elements.AnimSprite>();
            A_Emitter = new AudioEmitter();
            A_Listener = new AudioListener();
            Transformation.LayerDpth = 5;
        }

        /// <summary>
        /// Builds the enemy from a template in Core.EntityManager.EnemyDict; a missing name throws.
        /// Events are registered here because this constructor runs no Initialize.
        /// </summary>
        public EnemyChar(string name, Vector2 position)
            : base(Core.EntityManager.EnemyDict[name])
        {
            Transformation.Position = position;
            lCollision = new List<Elements.AnimSprite>();
            rCollision = new List<Elements.AnimSprite>();
            A_Emitter = new AudioEmitter();
            A_Listener = new AudioListener();
            RegisterEvent();
        }
        #endregion Constructor

        #region Override

        public override void Initialize()
        {
            // Setting HP through the property means a handler is not run here unless the value is
            // 0.
            HP = 3;

            IsAlive = true;
            playerControlling = true;
            InCollision = false;

            // These fields are set directly, so the HDirection setter does not touch Effects and
            // the State setter does not call Stop.
            Hdirection = HDirection.None;
            Vdirection = VDirection.None;
            state = State.None;
            // This comes last, so the animation index and timers are reset and the idle strip is
            // chosen after the enemy's own fields.
            base.Initialize();

        }

        public virtual void Restart()
        {

        }

        public override void LoadContent()
        {
            base.LoadContent();

        }

        public virtual void Dispose()
        {
            // Subclass handlers are removed before the shared animations are cleared.
            UnRegisterEvent();
            // Clearing Animations also empties the dictionary shared with enemies copied from the
            // same template.
            Animations.Clear();

        }

        public virtual void RegisterEvent()
        {
        }

        public virtual void UnRegisterEvent()
        {
        }

        #endregion //Override

        #region Functions

        public override void Update()
        {
            if (!IsAlive)//!normal
            {
                // base.Update keeps the animation running, so a death animation can play out while
                // position, hit box and audio stay where they were.
                base.Update();
                return;//dont do cool stuff
            }

            AI();
            if (Animation != null)
            {
                // Direction comes from the sprite flip, so an enemy with HDirection None still
                // moves the way it last faced.
                int dir = 1;
                if (Transformation.Effects == SpriteEffects.FlipHorizontally)
                {
                    dir *= -1;
                }
                // The move is scaled by the frame's elapsed milliseconds; at 16 ms a Movement of
                // (32, 4) on a flipped sprite moves (-2, 0.25).
                Transformation.Position +=
                    new Vector2(Animation.Movement.X * dir, Animation.Movement.Y) / (float)Core.GTime.ElapsedGameTime.Milliseconds;

                // The hit box is only moved while an animation is playing.
                if (ActiveRect != Rectangle.Empty)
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


                    // The box is first centred on the origin, then moved by the position plus the
                    // offset. A box at position (100, 50) with ActiveOffset (8, 0) is centred on
                    // (108, 50), or on (92, 50) when flipped.
                    ActiveRect.Offset(-ActiveRect.Center.X, -ActiveRect.Center.Y);
                    ActiveRect.Offset((int)Transformation.Position.X + x, (int)Transformation.Position.Y + y);
                }
            }

            // Emitter and listener share the enemy's 2D position with a fixed Z of 1.
            A_Emitter.Position = new Vector3(Transformation.Position, 1);
            A_Listener.Position = new Vector3(Transformation.Position, 1);


            base.Update();

        }




        /// <summary>
        /// This moves by facing and advances the animation, but it skips AI, the hit box and audio,
        /// and does not check IsAlive. Calling it and Update in the same frame applies the move
        /// twice.
        /// </summary>
        public virtual void UpdateAnimation()
        {


            if (Animation != null)
            {
                int dir;
                if (Transformation.Effects == SpriteEffects.None)
                {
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
            base.Draw();
        }


        /// <summary>
        /// The name and coordinates are drawn only when Core.DbPosition is set; the hit box and the
        /// collision box, red while InCollision, are always drawn.
        /// </summary>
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
        /// Enemy behaviour, run on each update
        /// </summary>
        protected virtual void AI()
        {


        }

        /// <summary>
        /// GetHit by the player
        /// </summary>
        /// <param name="player"></param>
        public virtual void GetHit(PlayerChar player)
        {
        }

        /// <summary>
        /// An empty hook that subclasses can use to create a copy at the given position.
        /// </summary>
        public virtual void Clone(Vector2 position)
        {
        }

        #endregion //Functions
    }
}
