/*
 * Runs a 2D side-scrolling gameplay state on top of BaseState. StartLevel makes one entry of
 * Levels the current Level, registers its enemies, creates its item sprites and moves to
 * StartFade. Initialize, Update, Draw and Debug all dereference Level, so a level must be set
 * first. Update advances the level and the shared EntityManager, or only the OSD while paused. It
 * then moves the camera horizontally after CameraTarget, clamped to the level, and publishes the
 * camera as Core.Camera. Draw reopens Core's sprite batch with the camera transform for the world,
 * then leaves a screen-space batch open. Subclasses fill in UpdateIntro, UpdateEnd, UpdateFade,
 * SpecialDraw and CallScene.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ultima.Characters;
using Ultima.EArgs;
using Ultima.Elements;
using Ultima.Enums;
using Ultima.Module.Component;
using Ultima.State;

namespace Ultima.Module
{
    public class GamePlay2D : BaseState
    {
        /// <summary>
        /// The camera follows this transformation's Position.
        /// </summary>
        protected Transformation2D CameraTarget;
        protected Osd OSDMenu;
        protected GameState state;
        protected Engine.Camera2D Camera;
        protected int cameraMinTemp;
        protected int cameraMaxTemp;
        /// <summary>
        /// When true, Update leaves the camera where it is.
        /// </summary>
        protected bool BlockCamera;

        public List<Level> Levels;
        public Level Level;
        public bool IsPaused;
        /// <summary>
        /// When true, StartLevel skips CallScene.
        /// </summary>
        public bool SkippScene;

        public GamePlay2D()
        {
            Name = "game";
            IsPaused = false;
            BlockCamera = false;

            state = GameState.Intro;
            Camera = new Engine.Camera2D();

            CameraTarget = new Transformation2D();
            OSDMenu = null;
            Level = null;
            Levels = new List<Level>();
        }

        public override void Initialize()
        {
            cameraMinTemp = 0;
            cameraMaxTemp = 0;

            // A level with zero width and zero height takes the viewport size, for example
            // 400x240.
            if (Level.Height == 0 && Level.Width == 0)
            {
                Level.Width = Core.SpriteBatch.GraphicsDevice.Viewport.Bounds.Width;
                Level.Height = Core.SpriteBatch.GraphicsDevice.Viewport.Bounds.Height;
            }

            Core.EntityManager.Initialize();
            if (OSDMenu != null) OSDMenu.Initialize();

            IsPaused = false;
            Camera.Initialize();
            // If the whole view fits around the target, the camera centres on it. Otherwise the
            // view is clamped to the level. With a view 400 wide and a level 1000 wide, a target
            // at x=100 gives x=200, and one at x=950 gives x=800.
            if (CameraTarget.Position.X - Camera.ViewRectangle.Width / 2 >= 0
                    && CameraTarget.Position.X + Camera.ViewRectangle.Width / 2 <= Level.Width
                    && CameraTarget.Position.Y - Camera.ViewRectangle.Height / 2 >= 0
                    && CameraTarget.Position.Y + Camera.ViewRectangle.Height / 2 <= Level.Height)
            {

                Camera.Position = CameraTarget.Position;

            }
            else
            {
                int x = (int)CameraTarget.Position.X;
                int y = (int)CameraTarget.Position.Y;

                // Overrunning the left edge snaps x to half the view width, and overrunning the
                // right edge to the level width less half the view width.
                if (CameraTarget.Position.X - Camera.ViewRectangle.Width / 2 < 0)
                    x = Camera.ViewRectangle.Width / 2;
                else if (CameraTarget.Position.X + Camera.ViewRectangle.Width / 2 > Level.Width)
                    x = Level.Width - Camera.ViewRectangle.Width / 2;

                // Either vertical overrun sets y to half the view height, at the top edge or the
                // bottom.
                if (CameraTarget.Position.Y - Camera.ViewRectangle.Height / 2 < 0
                        || CameraTarget.Position.Y + Camera.ViewRectangle.Height / 2 > Level.Height)
                    y = Camera.ViewRectangle.Height / 2;

                Camera.position = new Vector2(x, y);
            }

            // Removing the handler before adding it keeps one subscription across repeated
            // Initialize calls. Dispose removes it again.
            Core.InputManager.Start_Pushed -= OnStart;
            Core.InputManager.Start_Pushed += OnStart;

            base.Initialize();
        }
        public override void LoadContent()
        {
            Core.EntityManager.LoadContent();
            if (OSDMenu != null) OSDMenu.LoadContent();
            base.LoadContent();
        }
        public override void Dispose()
        {
            Core.EntityManager.Dispose();

            Level = null;
            Levels.Clear();
            if (OSDMenu != null) OSDMenu.Dispose();
            Core.InputManager.Start_Pushed -= OnStart;
            base.Dispose();
        }

        public override void Update()
        {
            // While paused, only the OSD updates and the GUI is hidden. The level, the entities
            // and the camera stay frozen.
            if (IsPaused)
            {
                if (OSDMenu != null) OSDMenu.Update();
                Core.GUI.DrawGUI = false;
                base.Update();
                return;
            }

            // Only the Game state updates the Level and shows the GUI. Other states update the
            // entities and hand off to updateSub.
            if (state == GameState.Game)
            {
                Core.GUI.DrawGUI = true;
                Level.Update();
                Core.EntityManager.Update();
            }
            else
            {
                Core.GUI.DrawGUI = false;
                Core.EntityManager.Update();
                updateSub();
            }

            if (!BlockCamera)
            {
                int minLimitCamera = 0;
                int maxLimitCamera = Level.Width;

                float x = (int)CameraTarget.Position.X;
                float y = (int)CameraTarget.Position.Y;

                // Inside the level, the camera eases toward the target at 0.25 px per millisecond
                // once the gap exceeds 10 px, and snaps to it otherwise. At a 16 ms frame with the
                // camera at 500 and the target at 530, the gap is −30, so x becomes 504. Y is
                // always fixed at Level.Height/2.
                if (CameraTarget.Position.X - Camera.ViewRectangle.Width / 2 >= 0 && CameraTarget.Position.X + Camera.ViewRectangle.Width / 2 <= maxLimitCamera)
                {
                    float value = Camera.Position.X - x;
                    if (Math.Abs(value) > 10)
                    {
                        if (value < 0)
                            x = Camera.Position.X + ((0.25f) * Core.GTime.ElapsedGameTime.Milliseconds);
                        else
                            x = Camera.Position.X - ((0.25f) * Core.GTime.ElapsedGameTime.Milliseconds);
                    }

                    Camera.Position = new Vector2(x, Level.Height / 2);
                }
                else
                {
                    // Near an edge, the camera jumps to the clamped position with no easing.
                    if (CameraTarget.Position.X - Camera.ViewRectangle.Width / 2 < minLimitCamera)
                        x = (Camera.ViewRectangle.Width / 2);
                    if (CameraTarget.Position.X + Camera.ViewRectangle.Width / 2 > maxLimitCamera)
                        x = (Level.Width - Camera.ViewRectangle.Width / 2);

                    y = Level.Height / 2;

                    Camera.position = new Vector2(x, y);
                }
            }

            // Other code reads the camera through Core.Camera, so it is republished every update.
            Core.Camera = this.Camera;
            base.Update();
        }
        /// <summary>
        /// Only Intro, End and FadeIn have handlers. Any other non-Game state, such as the
        /// StartFade set by StartLevel, does nothing here.
        /// </summary>
        protected virtual void updateSub()
        {
            if (state == GameState.Intro) UpdateIntro();
            if (state == GameState.End) UpdateEnd();
            if (state == GameState.FadeIn) UpdateFade();
        }
        protected virtual void UpdateIntro()
        { }
        protected virtual void UpdateEnd()
        { }
        protected virtual void UpdateFade()
        { }

        /// <summary>
        /// Ends the batch Core.Draw opened and draws the world with the camera transform.
        /// BackToFront sorting orders the sprites by layer depth. A deferred screen-space batch is
        /// left open for SpecialDraw, the OSD and Core.Draw's remaining calls and End.
        /// </summary>
        public override void Draw()
        {
            Core.SpriteBatch.End();
            Core.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, Camera.Transformation());
            Level.DrawBG();
            Core.EntityManager.Draw();
            Level.DrawFG();
            Core.SpriteBatch.End();

            Core.SpriteBatch.Begin(SpriteSortMode.Deferred, null);
            SpecialDraw();
            if (IsPaused && OSDMenu != null) OSDMenu.Draw();
            base.Draw();
        }

        /// <summary>
        /// Begins and ends its own batch, so it can only run while no batch is open.
        /// </summary>
        protected virtual void DrawOSD()
        {
            if (IsPaused)
            {
                Core.SpriteBatch.Begin(SpriteSortMode.Immediate, null);
                if (OSDMenu != null) OSDMenu.Draw();
                Core.SpriteBatch.End();
            }
        }

        protected virtual void SpecialDraw()
        {

        }

        /// <summary>
        /// Redraws in world space using the camera transform. The grid spacing is 100/25 by
        /// default. A left trigger at 0.3 or more gives 50/10, and both triggers give 25/5. The
        /// last player in the loop decides.
        /// </summary>
        public override void Debug()
        {
            Core.SpriteBatch.End();
            Core.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Camera.Transformation());
            int grid = 100;
            int grid2 = 25;

            foreach (PlayerIndex player in Core.EntityManager.Players.Keys)
            {
                if (GamePad.GetState(player).Triggers.Left >= .3f)
                {
                    if (GamePad.GetState(player).Triggers.Right >= .3f)
                    {
                        grid = 25;
                        grid2 = 5;
                    }
                    else
                    {
                        grid = 50;
                        grid2 = 10;
                    }
                }
            }
            if (Core.DbGrid)
            {
                // Beige minor lines come first, then blue major lines with coordinate labels, then
                // red lines through the level centre.
                for (int x = 0; x <= Level.Width; x += grid2)
                    Core.SpriteBatch.DrawVLine(new Point(x, 0), Level.Height, Color.Beige);

                for (int y = 0; y <= Level.Height; y += grid2)
                    Core.SpriteBatch.DrawHLine(new Point(0, y), Level.Width, Color.Beige);

                for (int x = 0; x <= Level.Width; x += grid)
                {
                    Core.SpriteBatch.DrawVLine(new Point(x, 0), Level.Height, Color.Blue);
                    Core.SpriteBatch.DrawString(Core.Fonts["debug"], x.ToString(), new Vector2(x, 0), Color.Blue);
                }

                for (int y = 0; y <= Level.Height; y += grid)
                {
                    Core.SpriteBatch.DrawHLine(new Point(0, y), Level.Width, Color.Blue);
                    Core.SpriteBatch.DrawString(Core.Fonts["debug"], y.ToString(), new Vector2(0, y), Color.Blue);
                }

                Core.SpriteBatch.DrawVLine(new Point(Level.Width / 2, 0), Level.Height, Color.Red);
                Core.SpriteBatch.DrawHLine(new Point(0, Level.Height / 2), Level.Width, Color.Red);
            }

            foreach (PlayerChar p in Core.EntityManager.Players.Values)
            {
                p.Debug();
            }
            foreach (EnemyChar e in Core.EntityManager.Enemy)
            {
                e.Debug();
            }
            foreach (Sprite s in Core.EntityManager.Item)
            {
                s.Debug();
            }
            base.Debug();
            Core.SpriteBatch.End();

            // Reopens a screen-space batch for Core.Draw to end. The level bounds rectangle here
            // is drawn without the camera transform.
            Core.SpriteBatch.Begin(SpriteSortMode.Deferred, null);
            Core.SpriteBatch.DrawRect(new Rectangle(0, 0, Level.Width, Level.Height), Color.DarkViolet, true);
            Core.SpriteBatch.DrawString(Core.Fonts["debug"], "Camera: " + Camera.position, new Vector2(400, 50), Color.Red);
        }

        /// <summary>
        /// Start pauses and resumes only during the Game state. It mirrors the flag into Core.Pause
        /// and toggles the OSD.
        /// </summary>
        public virtual void OnStart(object sender, GPadArgs e)
        {
            if (state == GameState.Game)
            {
                IsPaused = !IsPaused;
                Core.Pause = IsPaused;

                if (OSDMenu != null) OSDMenu.Toggle();
            }
        }

        public virtual void CallScene(string sceneName)
        { }

        public override void LoadData()
        { }
        /// <summary>
        /// The level is initialized and loaded before use. Right defaults to Width. Static enemies
        /// are registered with the EntityManager. Enemies at spawn points are only initialized and
        /// loaded, not registered.
        /// </summary>
        public virtual void StartLevel(int levelIndex)
        {
            Level = Levels[levelIndex].GetProperties();
            Level.Initialize();
            Level.LoadContent();

            if (Level.Right == 0) Level.Right = Level.Width;

            foreach (EnemyChar enemy in Level.StaticEnemy)
            {
                enemy.RegisterEvent();
                Core.EntityManager.Enemy.Add(enemy);
            }
            
            foreach (SpawnPoint spawns in Level.Enemy.Values)
            {
                foreach (EnemyChar enemy in spawns.LeftSpawn)
                {
                    enemy.Initialize();
                    enemy.LoadContent();
                }
                foreach (EnemyChar enemy in spawns.RightSpawn)
                {
                    enemy.Initialize();
                    enemy.LoadContent();
                }
            }

            foreach (Vector2 pos in Level.Items.Keys)
            {
                // Each item becomes a Sprite with a 16x16 bound at offset (24, 16). Its position
                // is set after Initialize. Items is cleared afterwards.
                Sprite item = new Sprite(Level.Items[pos]);
                item.LoadContent();
                item.Transformation.BoundOffset = new Vector2(24f,16);
                item.Transformation.BoundSize = new Vector2(16,16);
                item.Initialize();
                item.Transformation.Position = pos;

                Core.EntityManager.Item.Add(item);
            }
            Level.Items.Clear();

            state = GameState.StartFade;
            if (!SkippScene) CallScene(Level.SceneName);
        }
    }
}
