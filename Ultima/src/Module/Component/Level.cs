/*
 * Describes one scene: background and foreground sprites, bounds, spawn points and items keyed by
 * position, sample enemies, an icon and a music name. Initialize readies the sprites and resets
 * Core.EntityManager's enemy dictionary to this level's samples, and LoadContent loads the sprites
 * and registers the icon with the GUI. Update advances only the backgrounds, while DrawBG and
 * DrawFG are separate calls, so the caller decides what is drawn between them. GetProperties
 * returns a new Level that shares this level's collections instead of copying them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ultima.Characters;
using Ultima.Elements;
using Ultima.Manager;

namespace Ultima.Module.Component
{
    public class Level
    {
        //Public Instances
        public List<Sprite> BackGrounds, ForeGrounds;
        public string SceneName, Icon;
        public List<EnemyChar> StaticEnemy;

        //Scene size
        public int Right, Left, Width, Height;

        /// <summary>
        /// Keyed by exact position, so two spawn points cannot share a position; adding a second at
        /// the same key throws.
        /// </summary>
        public Dictionary<Vector2, SpawnPoint> Enemy;
        /// <summary>
        /// Item names by position, with the same one-entry-per-position rule.
        /// </summary>
        public Dictionary<Vector2, String> Items;

        //Enemys Samples
        public Dictionary<String, EnemyChar> EnemySample;

        public string Music;

        public Level()
        {
            //Initialize Variables
            BackGrounds = new List<Sprite>();
            ForeGrounds = new List<Sprite>();
            // Unset text fields are empty strings, not null; LoadContent compares Icon with
            // string.Empty to decide whether an icon exists.
            SceneName = string.Empty;
            Icon = string.Empty;
            Right = 0;
            Left = 0;
            Height = 0;
            Width = 0;
            Music = string.Empty;

            Enemy = new Dictionary<Vector2, SpawnPoint>();
            Items = new Dictionary<Vector2, string>();
            StaticEnemy = new List<EnemyChar>();
            EnemySample = new Dictionary<string, EnemyChar>();
        }

        //Scene Management
        public virtual void Initialize()
        {
            foreach (Sprite bg in BackGrounds)
            {
                bg.Initialize();
            }
            foreach (Sprite fg in ForeGrounds)
            {
                fg.Initialize();
            }

            //Enemy spawn point instances
            Core.EntityManager.EnemyDict.Clear();

            foreach (EnemyChar enemy in EnemySample.Values)
            {
                Core.EntityManager.AddToDict(enemy);
            }
        }

        public virtual void LoadContent()
        {
            foreach (Sprite bg in BackGrounds)
            {
                bg.LoadContent();
            }
            foreach (Sprite fg in ForeGrounds)
            {
                fg.LoadContent();
            }
            if (Icon != string.Empty)
            {
                Sprite sprite = new Sprite(Icon);
                sprite.Transformation.Origin = new Vector2(15, 45);
                sprite.Transformation.Position = new Vector2(190, 100);
                // Registered under the icon's own name, so AddGeneric initializes and loads it; if
                // that name is already registered, this new sprite is dropped and the earlier one
                // stays.
                Core.GUI.AddGeneric(Icon, sprite);
            }
        }

        /// <summary>
        /// Clears the lists without disposing their sprites and leaves Items, EnemySample, Music
        /// and the bounds as they are. Because GetProperties shares these collections, clearing
        /// here also empties them in any level built from or by this one.
        /// </summary>
        public virtual void Dispose()
        {
            ForeGrounds.Clear();
            BackGrounds.Clear();
            StaticEnemy.Clear();
            Enemy.Clear();
        }

        //Scene Controll
        public virtual void Update()
        {
            // Only backgrounds get Update; foreground sprites are drawn but not updated here.
            foreach (Sprite bg in BackGrounds)
            {
                bg.Update();
            }
        }

        public virtual void DrawBG()
        {
            foreach (Sprite bg in BackGrounds)
            {
                bg.Draw();
            }
        }

        public virtual void DrawFG()
        {
            foreach (Sprite fg in ForeGrounds)
            {
                fg.Draw();
            }
        }

        //Static Importat
        public virtual Level GetProperties()
        {
            // Collections are passed by reference, so the returned level and this one share them:
            // adding a background to either shows up in both, and Dispose on either clears them
            // for both. Strings and ints are copied, and the result is a plain Level even when
            // called on a subclass that does not override this.
            Level level = new Level();
            level.BackGrounds = BackGrounds;
            level.ForeGrounds = ForeGrounds;
            level.SceneName = SceneName;
            level.Icon = Icon;
            level.StaticEnemy = StaticEnemy;
            level.EnemySample = EnemySample;
            level.Items = Items;
            level.Height = Height;
            level.Width = Width;
            level.Right = Right;
            level.Left = Left;
            level.Music = Music;
            level.Enemy = Enemy;
            return level;
        }
    }
}
