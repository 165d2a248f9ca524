/*
 * Hosts the game loop and exposes the shared engine objects through public static fields, so other
 * code reaches them as Core.X. The constructor sets the graphics preferences, creates the shared
 * containers and builds every manager. Initialize hooks up the services and the default volumes
 * and initializes the managers. LoadContent creates the sprite batch, fonts and a white pixel
 * texture. Each frame, Update runs the fade panel, state, input, audio and GUI in that order. Draw
 * opens one sprite batch and paints, in order, the state, the GUI, the trial overlay, the fade
 * panel, two black bands and, in debug mode, the debug overlay.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Ultima.EArgs;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Ultima.Engine;
using Ultima.Manager;
using Ultima.Module.Component;
using Ultima.UScript;

namespace Ultima
{
    public class Core : Game
    {
        [ContentSerializerIgnore]
        GraphicsDeviceManager graphics;
        #region Debug

        [ContentSerializerIgnore]
        Texture2D Trial;
        /// <summary>
        /// InDebug enables the debug overlay in Draw and decides whether the gamepad debug handlers
        /// are attached. DbPosition and DbGrid are toggled by the shoulder buttons.
        /// GamePlay2D.Debug reads DbGrid to draw its grid.
        /// </summary>
        public static bool InDebug, DbPosition, DbGrid;
        /// <summary>
        /// Stepped by the Back button through 0, 1, 2 and back to 0.
        /// </summary>
        public static ushort DebugType;
        
        #endregion
        
        #region Behavior

        public static Game Game;
        public static GameTime GTime;
        public static Texture2D EmptyTexture;
        public static U_SpriteBatch SpriteBatch;
        public static ContentManager SharedCManager;
        public static GameServiceContainer ServiceList;
        public static Camera2D Camera;
        public static bool Pause;

        public static Dictionary<string, SpriteFont> Fonts;
        public static Dictionary<string, int> Configurations;
        public static int GlobalVariable;

        #endregion

        #region Manager

        public static StateManager StateManager;
        public static InputManager InputManager;
        public static ScriptEngine ScriptEngine;
        public static EntityManager EntityManager;
        public static AudioBank AudioManager;
        public static FadePanel FadePanel;
        public static GUIManager GUI;

        #endregion

        #region Event

        public static EventHandler<EventArgs> SfxVolumeChanged;
        public static EventHandler<EventArgs> MusicVolumeChanged;

        #endregion
        
        public Core()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);

            #region Template
            #region Medium

            graphics.PreferredBackBufferFormat = SurfaceFormat.Color;
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24;
            graphics.PreferMultiSampling = true;
            // MonoGame asks for the most samples it knows of; 4 is what the GL here offers.
            graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;

            #endregion
            #region Low
            // The 400x240 buffer matches constants hard-coded in Draw: the trial overlay at
            // (0,20,400,200) and the 20-pixel bands at the top and bottom. A change in resolution
            // must be carried into those numbers.
            graphics.PreferredBackBufferWidth = 400;
            graphics.PreferredBackBufferHeight = 240;
            #endregion

            graphics.ApplyChanges();
            #endregion

            Content.RootDirectory = "Content";

            #region Debug
            InDebug = false;
            DbPosition = false;
            DbGrid = false;
            
            Guide.SimulateTrialMode = false;
            DebugType = 0;
            #endregion
            
            #region Behavior
            
            GlobalVariable = 0;

            #endregion

            #region Core
            Core.Game = this;
            // This placeholder is replaced by the real GameTime on the first Update that runs
            // while the Guide is hidden.
            Core.GTime = new GameTime();

            // The first shared content manager is built on this empty container. LoadContent calls
            // CManagerUnload, which rebuilds it on the container that Initialize assigns, which is
            // Game.Services.
            Core.ServiceList = new GameServiceContainer();
            Core.SharedCManager = new ContentManager(Core.ServiceList, "Content");
            Core.SharedCManager.RootDirectory = "Content";

            Core.Configurations = new Dictionary<string, int>();
            Core.Fonts = new Dictionary<string, SpriteFont>();
            Core.Camera = new Camera2D();

            // The Guide calls in Update and Draw depend on this gamer services component.
            Components.Add(new GamerServicesComponent(this));
            #endregion

            #region Manager

            // The managers exist from construction onward. Their Initialize and LoadContent run
            // later, from this class's overrides.
            StateManager = new StateManager();
            InputManager = new InputManager();
            ScriptEngine = new ScriptEngine();
            EntityManager = new EntityManager();
            AudioManager = new AudioBank();
            FadePanel = new FadePanel();
            GUI = new GUIManager();
            #endregion
        }

        protected override void Initialize()
        {
            Core.ServiceList = Services;
            Core.Pause = false;
            
            // Dictionary.Add throws if the key already exists, so these defaults can be added only
            // once per run.
            Configurations.Add("Music", 50);
            Configurations.Add("Sfx", 50);
            
            FadePanel.Initialize();
            StateManager.Initialize();
            InputManager.Initialize();
            AudioManager.Initialize();
            GUI.Initialize();

            // The handlers are attached only if InDebug is already true at this point. Each one is
            // removed before it is added, so a repeated Initialize leaves a single subscription.
            if (InDebug)
            {
                InputManager.LShoulder_Pushed -= OnLeftShoulder;
                InputManager.RShoulder_Pushed -= OnRightShoulder;
                InputManager.Back_Pushed -= OnBack;

                InputManager.LShoulder_Pushed += OnLeftShoulder;
                InputManager.RShoulder_Pushed += OnRightShoulder;
                InputManager.Back_Pushed += OnBack;
            }

            base.Initialize();
        }

        protected override void LoadContent()
        {
            SpriteBatch = new U_SpriteBatch(GraphicsDevice);
            // Runs after Initialize has set ServiceList, so the rebuilt shared content manager
            // gets the game's real services.
            CManagerUnload();
            
            Trial = Content.Load<Texture2D>("Graphics/Sprite/trial");
            
            SpriteFont debugF = Content.Load<SpriteFont>("Fonts/debug");
            Fonts.Add("debug", debugF);

            // A 1x1 texture in SurfaceFormat.Color.
            EmptyTexture = new Texture2D(Core.SpriteBatch.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            // One opaque white pixel, used as a fill texture.
            EmptyTexture.SetData(new Color[] { Color.White });

            FadePanel.LoadContent();
            StateManager.LoadContent();
            AudioManager.LoadContent();
            GUI.LoadContent();
        }

        protected override void UnloadContent()
        {}

        protected override void Update(GameTime gameTime)
        {
            // While the Guide is showing, none of the game's managers update and GTime keeps its
            // last value.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }
            
            // GTime is stored before any manager runs, so their code reads this frame's time.
            // GamePlay2D scales its camera easing by ElapsedGameTime.
            Core.GTime = gameTime;
            FadePanel.Update();

            StateManager.Update();
            InputManager.Update();
            AudioManager.Update();
            GUI.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Begin() uses deferred sorting, so each later call paints over the earlier ones.
            // States may end and reopen the batch, but they must leave one open for the End below.
            SpriteBatch.GraphicsDevice.Clear(Color.Black);
            SpriteBatch.Begin();
            StateManager.Draw();
            GUI.Draw();

            // Shown only while SimulateTrialMode is set, which the constructor clears. It is
            // skipped on the states named "logo", "intro" and "menu".
            if (Guide.SimulateTrialMode && StateManager.CurrentState.Name != "logo" && StateManager.CurrentState.Name != "intro" && StateManager.CurrentState.Name != "menu")
                SpriteBatch.Draw(Trial, new Rectangle(0, 20, 400, 200), Color.White);
            
            FadePanel.Draw();

            #region CameraSkirt

            // The bands cover y 0–20 and y 220–240 over everything drawn before them. The trial
            // image at y 20, 200 high, fits exactly between them.
            Core.SpriteBatch.DrawRect(new Rectangle(0, 0, 400, 20), Color.Black, false);
            Core.SpriteBatch.DrawRect(new Rectangle(0, 220, 400, 20), Color.Black, false);
            #endregion

            if (Core.InDebug)
                Debug();

            SpriteBatch.End();
            base.Draw(gameTime);
        }

        protected virtual void Debug()
        {
            // The rectangle is inset by 5% on each side. At 400x240 that gives (20, 12, 360, 216).
            // The centre marker is a 2x2 square at (199, 119).
            Rectangle safeArea = new Rectangle((int)(GraphicsDevice.Viewport.Width * 0.05f), (int)(GraphicsDevice.Viewport.Height * 0.05f),
                            (int)(GraphicsDevice.Viewport.Width * 0.9f), (int)(GraphicsDevice.Viewport.Height * 0.9f));
            Rectangle centre = new Rectangle(GraphicsDevice.Viewport.Width / 2 - 1, GraphicsDevice.Viewport.Height / 2 - 1, 2, 2);

            StateManager.Debug();
            InputManager.Debug();
            EntityManager.Debug();

            SpriteBatch.DrawRect(safeArea, Color.Red, true);
            SpriteBatch.DrawRect(centre, Color.Red, true);
        }

        /// <summary>
        /// Disposes the current background music, unloads everything the shared content manager
        /// loaded and replaces it with a fresh manager. Anything loaded from the old manager must
        /// not be used afterwards.
        /// </summary>
        public static void CManagerUnload()
        {
            // XNA disposed a sound's instances with it and MonoGame does not, so the music playing
            // from this content is disposed here, as AudioBank expects.
            if (Core.AudioManager.BgMusic != null)
                Core.AudioManager.BgMusic.Dispose();
            Core.SharedCManager.Unload();
            Core.SharedCManager = new ContentManager(Core.ServiceList, "Content");
            Core.SharedCManager.RootDirectory = "Content";
        }

        void OnLeftShoulder(object sender, GPadArgs e)
        {
            // Returns early only when InDebug is false and DebugType is 0. With DebugType nonzero,
            // the toggle still happens.
            if (!InDebug && DebugType == 0)
                return;

            DbPosition = !DbPosition;
        }
        void OnRightShoulder(object sender, GPadArgs e)
        {
            if (!InDebug && DebugType == 0)
                return;

            DbGrid = !DbGrid;
        }
        void OnBack(object sender, GPadArgs e)
        {
            if (!InDebug)
                return;

            // A press at 2 wraps back to 0, so the values run 0 → 1 → 2 → 0.
            if (DebugType >= 2)
            {
                DebugType = 0;
                return;
            }

            DebugType++;
        }
    }
}
