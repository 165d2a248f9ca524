/*
 * Keeps the players, enemies and items of a level and drives them through initialize, load,
 * update, draw and dispose. Players are keyed by pad index. Enemies come from named templates:
 * AddToDict registers a template once, and GetEnemy copies it into a fresh instance. Each Update
 * builds the left and right collision lists of players and live enemies, applies hits, and assigns
 * picked-up items. It then runs player updates before enemy updates. While slow motion is on, the
 * whole update runs only once per 100 ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Ultima.Characters;
using Ultima.Elements;
using Ultima.Enums;

namespace Ultima.Manager
{
    public class EntityManager
    {
        public Dictionary<PlayerIndex, PlayerChar> Players = new Dictionary<PlayerIndex, PlayerChar>();
        /// <summary>
        /// Templates keyed by enemy name, which GetEnemy copies; Update and Draw here never touch
        /// them.
        /// </summary>
        public Dictionary<string, EnemyChar> EnemyDict = new Dictionary<string, EnemyChar>();
        public List<EnemyChar> Enemy = new List<EnemyChar>();
        public List<Sprite> Item = new List<Sprite>();
        public int Killed;

        /// <summary>
        /// When true, Update accumulates frame time and runs only once at least 100 ms have passed.
        /// </summary>
        public bool Rallenty;
        private TimeSpan rallentyTime;

        public void Initialize()
        {
            foreach (PlayerChar player in Players.Values)
                player.Initialize();

            Killed = 0;
            Rallenty = false;
            rallentyTime = TimeSpan.Zero;
        }

        /// <summary>
        /// Templates are loaded in AddToDict rather than here, and items are not loaded here.
        /// </summary>
        public void LoadContent()
        {
            foreach (PlayerChar player in Players.Values)
                player.LoadContent();

            foreach (EnemyChar enemy in Enemy)
                enemy.LoadContent();
        }

        /// <summary>
        /// After disposal all four collections are empty, so they must be refilled before the
        /// manager is used again.
        /// </summary>
        public void Dispose()
        {
            foreach (PlayerChar player in Players.Values)
                player.Dispose();

            foreach (string key in EnemyDict.Keys)
                EnemyDict[key].Dispose();

            foreach (EnemyChar enemy in Enemy)
                enemy.Dispose();

            foreach (Sprite elem in Item)
                elem.Dispose();

            Players.Clear();
            EnemyDict.Clear();
            Enemy.Clear();
            Item.Clear();
        }

        public void Update()
        {
            // With about 16.7 ms per frame, the first five frames return early at up to 83 ms, and
            // the sixth reaches about 100 ms, resets the timer and runs.
            if (Rallenty)
            {
                rallentyTime += Core.GTime.ElapsedGameTime;
                if (rallentyTime >= TimeSpan.FromMilliseconds(100))
                    rallentyTime = TimeSpan.Zero;
                else
                    return;
            }

            foreach (PlayerChar player in Players.Values)
            {
                // Players get fresh lists each frame, while enemy lists gather entries from every
                // player and are cleared only after the enemy updates.
                player.LCollision = new List<AnimSprite>();
                player.RCollision = new List<AnimSprite>();

                foreach (EnemyChar enemy in Enemy)
                {
                    if (enemy.IsAlive)
                    {
                        bool collided = player.Transformation.CollisionRect.Intersects(enemy.Transformation.CollisionRect);

                        if (collided)
                        {
                            // Equal X counts as the enemy being on the player's right, so the
                            // player goes into the enemy's left list.
                            if (player.Transformation.Position.X <= enemy.Transformation.Position.X)
                            {
                                player.RCollision.Add(enemy);
                                enemy.LCollision.Add(player);
                            }
                            else
                            {
                                player.LCollision.Add(enemy);
                                enemy.RCollision.Add(player);
                            }
                        }

                        // Hits are checked apart from body contact: the attacker's active
                        // rectangle must be non-empty and the target must not already be
                        // InCollision.
                        if (player.ActiveRect != Rectangle.Empty &&
                            !enemy.InCollision &&
                            player.ActiveRect.Intersects(enemy.Transformation.CollisionRect))
                        {
                            enemy.GetHit(player);
                        }

                        if (enemy.ActiveRect != Rectangle.Empty &&
                            !player.InCollision &&
                            enemy.ActiveRect.Intersects(player.Transformation.CollisionRect))
                        {
                            player.GetHit(enemy);
                        }

                    }
                }

                foreach (Sprite elem in Item)
                {
                    // Contains needs the item's rectangle to lie wholly inside the player's; when
                    // several match, the last in the list is kept, and this loop does not clear
                    // player.Item when none does.
                    bool collided = player.Transformation.CollisionRect.Contains(elem.Transformation.CollisionRect);
                    
                    if (collided)
                    {
                        player.Item = elem;
                    }
                }

                // The player updates with this frame's collision lists and hits already applied.
                player.Update();
            }

            foreach (EnemyChar enemy in Enemy)
            {
                enemy.Update();
                // Dead enemies keep their last collision lists.
                if (enemy.IsAlive)
                {
                    enemy.LCollision.Clear();
                    enemy.RCollision.Clear();
                }
            }
        }

        public void Draw()
        {
            foreach (PlayerChar player in Players.Values)
                player.Draw();

            foreach (EnemyChar enemy in Enemy)
                enemy.Draw();

            foreach (Sprite elem in Item)
                elem.Draw();
        }

        public void Debug()
        {
            // Drawn only in entity debug mode; the "0" format rounds positions to whole numbers.
            if (Core.DebugType != DebugType.Entity)
                return;

            var y = 200;

            foreach (var player in Players.Values)
            {
                var animation = string.Empty;
                if (player.Animation != null)
                    animation = player.Animation.Name;

                Core.SpriteBatch.DrawString(Core.Fonts["debug"],
                                            player + " -> X: " + player.Transformation.Position.X.ToString("0") + " Y: " +
                                            player.Transformation.Position.Y.ToString("0") + " - Animation: " +
                                            player.CurrentAnimation,
                                            new Vector2(25, y),
                                            Color.Red);
            }
        }

        public bool AddToDict(EnemyChar enemy)
        {
            // A duplicate name returns false and leaves the stored template unchanged; a new
            // template is initialized and loaded once here.
            if (!EnemyDict.ContainsKey(enemy.Name))
            {
                EnemyDict.Add(enemy.Name, enemy);
                EnemyDict[enemy.Name].Initialize();
                EnemyDict[enemy.Name].LoadContent();
                return true;
            }
            return false;
        }

        public EnemyChar GetEnemy(string name)
        {
            // Throws KeyNotFoundException when no template was registered under name with
            // AddToDict.
            var newEnemy = new EnemyChar(name);
            var dictEnemy = EnemyDict[name];

            newEnemy.Initialize();
            newEnemy.LoadContent();
            // Set after the new enemy's own Initialize and LoadContent, so the template's values
            // are the ones left in place before SetIdle runs.
            newEnemy.Animation = dictEnemy.Animation;
            newEnemy.Animations = dictEnemy.Animations;
            newEnemy.Transformation = dictEnemy.Transformation;
            newEnemy.IdleAnimation = dictEnemy.IdleAnimation;
            newEnemy.SetIdle(dictEnemy.IdleAnimation);
            
            return newEnemy;
        }
    }
}
