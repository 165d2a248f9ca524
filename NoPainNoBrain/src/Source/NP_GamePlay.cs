/*
 * Runs the stage flow of a side-scrolling game. Initialize builds fourteen Level objects with
 * backgrounds, items, spawn points and bosses, registers HUD sprites and audio, then starts at the
 * level index held in Core.GlobalVariable. Each Update either forwards to an active cut-scene or
 * drives a SubState machine: fade-in, an optional truck intro, a three-second speech balloon, free
 * play until Jack reaches the next spawn point, a horde fight, and then an exit or a boss-defeat
 * sequence. The fade events tie these steps together: fadedIn starts the intro and subscribes
 * fadedOut, and fadedOut either switches to the "dialog" or "finale" state or calls StartLevel for
 * the next or the same level. generalTimer, dialogIdx and dialogCurrent are shared by every timed
 * sub-state and by SpecialDraw, which picks balloon and cut-in frames from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Ultima;
using Ultima.Module;
using Ultima.Module.Component;
using Ultima.Characters;
using Ultima.Elements;
using Ultima.Manager;
using NoPainNoBrain.Characters;
using Ultima.EArgs;

namespace NoPainNoBrain.Source
{
    using static Ultima.Core;

    /// <summary>
    /// Levels are indexed 0 to 13. Indices 0, 3, 6, 9 and 12 have a truck intro and a SceneName,
    /// and 2, 5, 8 and 11 are boss arenas with no spawn points. These index lists are repeated as
    /// literal checks in Update, SpecialDraw, fadedIn, fadedOut and StartLevel, so adding, removing
    /// or reordering a level means updating every one of them.
    /// </summary>
    public class NP_GamePlay : GamePlay2D
    {
        /// <summary>
        /// Cut-scene that takes over Update and Draw completely while its IsActive is true;
        /// CallScene replaces it.
        /// </summary>
        private Scene Scene;
        /// <summary>
        /// Speed of the intro truck. The truck moves truckSpeed × elapsed ms / 2 pixels per frame,
        /// and a negative value marks the truck as stopped, which lets Jack walk out.
        /// </summary>
        float truckSpeed;
        /// <summary>
        /// Phase inside the game state. The switch in Update and the balloon drawing in SpecialDraw
        /// both branch on it, and OnStart uses it to decide whether Start can pause.
        /// </summary>
        private SubState SubState;
        /// <summary>
        /// EnemyCount of the spawn point currently being fought; the horde ends once
        /// EntityManager.Killed reaches it.
        /// </summary>
        int enemyToKill;

        /// <summary>
        /// Index into Levels of the level in play. It is raised before the fade-out that ends a
        /// level, so fadedOut and StartLevel already see the next level's index.
        /// </summary>
        int LevelIndex;

        /// <summary>
        /// Controlling player, read again from EntityManager at the start of every Update that
        /// isn't running a cut-scene.
        /// </summary>
        public Jack Jack;

        public NP_GamePlay()
            : base()
        {
            // Created without Initialize or LoadContent; CallScene is the path that builds a scene
            // fully.
            Scene = new NP_Scene("01");
        }

        public override void Initialize()
        {
            // The first controlling player is the one whose character is created, followed by the
            // camera and clamped to the screen every frame.
            PlayerIndex playerIndex = InputManager.ControllingPlayer[0].Value;
            // Only the first run creates the player. On later runs the existing character is kept
            // with its state but loses its weapon, which relies on the Jack field having been set
            // by an earlier Update.
            if (EntityManager.Players.Count == 0)
            {
                EntityManager.Players.Add(playerIndex, new Jack(playerIndex));
            }
            else
            {
                Jack.Weapon = WeaponType.None;
            }

            // Truck speed and the horde target start fresh; StartLevel zeroes the horde counters
            // again for every level.
            truckSpeed = 0.5f;
            enemyToKill = 0;

            EntityManager.Killed = 0;
            
            // The camera follows the player's transformation object, so it tracks Jack until
            // BlockCamera holds it during a horde.
            CameraTarget = EntityManager.Players[playerIndex].Transformation;
            BlockCamera = false;
            SkippScene = false;
            // Removing before adding keeps exactly one fadedIn subscription even if Initialize
            // runs more than once on this object.
            Core.FadePanel.FadedIn -= new EventHandler<EventArgs>(fadedIn);
            Core.FadePanel.FadedIn += new EventHandler<EventArgs>(fadedIn);
            OSDMenu = new NP_OSD();
            // First Level

            Level l = new Level();
            // Level 0, the first truck level. Spawn points are keyed by their trigger position;
            // the one at X 1800 with EnemyCount 0 is the exit marker that ends the level when Jack
            // reaches it.
            l.Width = 2000;
            l.Height = 200;

            l.BackGrounds.Add(new Sprite("Levels/01/stage1layer3", 9.9f));
            l.BackGrounds.Add(new Sprite("Levels/01/stage1layer2", 9.8f));
            l.ForeGrounds.Add(new Sprite("Levels/01/stage1layer1", 1.1f));
            l.Music = "master";
            // The shadow and the truck must stay at ForeGrounds indices 1 and 2, right after the
            // layer sprite, because UpdateIntro and StartLevel move them by index.
            Sprite t = new Sprite("shadowtruck", 1.3f);
            t.Transformation.Position = new Vector2(-630, 175f);
            l.ForeGrounds.Add(t);

            t = new Sprite("truck", 1.2f);
            t.Transformation.Position = new Vector2(-630, 45f);
            l.ForeGrounds.Add(t);

            l.SceneName = "01";

            l.Icon = "Levels/Stage1";

            // Items map a world position to an item name; StartLevel clears the entity item list
            // only on a normal start, not on a restart.
            l.Items.Add(new Vector2(1000, 105f), "pipe");
            SpawnPoint sp = new SpawnPoint();
            // Enemies are created once here and are added to EntityManager.Enemy only when their
            // horde starts. EnemyCount, not the size of the two spawn lists, decides when the
            // horde counts as beaten.
            sp.RightSpawn.Add(new Zombie("zombie1"));
            sp.EnemyCount = 1;
            l.Enemy.Add(new Vector2(300f, 125f), sp);

            sp = new SpawnPoint();
            sp.RightSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Zombie("zombie2"));
            sp.EnemyCount = 2;
            l.Enemy.Add(new Vector2(500f, 125f), sp);

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.RightSpawn.Add(new Zombie("zombie3"));
            sp.EnemyCount = 2;
            l.Enemy.Add(new Vector2(800f, 125f), sp);

            // Five enemies are placed at this point while EnemyCount is 4, so the horde ends after
            // the fourth kill.
            sp = new SpawnPoint();
            sp.RightSpawn.Add(new Dog());
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.RightSpawn.Add(new Zombie("zombie3"));
            sp.EnemyCount = 4;
            l.Enemy.Add(new Vector2(1200f, 125f), sp);

            // Exit marker: reaching X 1800 with a count of 0 raises LevelIndex and fades out
            // instead of starting a horde.
            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(1800f, 125f), sp);

            Levels.Add(l);

            // Level 2
            l = new Level();
            l.Width = 2000;
            l.Height = 200;
            // Left is 60, so the position clamp in Update keeps Jack at X 60 or more in this
            // level.
            l.Left = 60;

            l.BackGrounds.Add(new Sprite("Levels/02/stage2layer2", 9.8f));
            l.ForeGrounds.Add(new Sprite("Levels/02/stage2layer1", 1.1f));
            l.Music = "master";

            // Level 1 sets no truck sprites, SceneName or Icon, so its intro and icon depend only
            // on what Level holds when those are left unset.
            l.Items.Add(new Vector2(1591, 105f), "hamburger");

            sp = new SpawnPoint();
            sp.RightSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Zombie("zombie2"));
            sp.RightSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.EnemyCount = 6;
            l.Enemy.Add(new Vector2(672f, 125f), sp);

            sp = new SpawnPoint();
            sp.RightSpawn.Add(new Fatty("fatzombie1"));
            sp.EnemyCount = 1;
            l.Enemy.Add(new Vector2(1021, 125f), sp);
            
            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.RightSpawn.Add(new Fatty("fatzombie2"));
            sp.EnemyCount = 4;
            l.Enemy.Add(new Vector2(1520, 125f), sp);

            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(1823, 125f), sp);
            
            Levels.Add(l);
            
            // Level 3
            l = new Level();
            l.Width = 548;
            l.Height = 200;
            l.Left = 55;

            l.BackGrounds.Add(new Sprite("Levels/03/stage3layer2", 9.8f));
            l.ForeGrounds.Add(new Sprite("Levels/03/stage3layer1", 1.1f));
            l.Music = "market";
            // Index 2, the first boss arena. It has no spawn points, so Update's spawn check finds
            // no keys and the level ends only through the boss HP check. The boss is initialized
            // and its content loaded here, at build time.
            Boss1 b = new Boss1();
            b.Initialize();
            b.LoadContent();
            l.StaticEnemy.Add(b);
            Levels.Add(l);
            
            // Level 4
            l = new Level();
            l.Width = 2000;
            l.Height = 200;

            l.BackGrounds.Add(new Sprite("Levels/04/stage4layer2", 9.9f));
            l.ForeGrounds.Add(new Sprite("Levels/04/stage4layer1", 1.1f));

            // Index 3, second truck level, with the same ForeGrounds layout as index 0 so the
            // truck code can address it by index.
            t = new Sprite("shadowtruck", 1.3f);
            t.Transformation.Position = new Vector2(-630, 175f);
            l.ForeGrounds.Add(t);

            t = new Sprite("truck", 1.2f);
            t.Transformation.Position = new Vector2(-630, 45f);
            l.ForeGrounds.Add(t);

            l.SceneName = "02";
            l.Icon = "Levels/Stage2";
            l.Music = "danger";

            l.Items.Add(new Vector2(634, 105f), "bat");
            l.Items.Add(new Vector2(1315, 105f), "hamburger");

            sp = new SpawnPoint();
            sp.RightSpawn.Add(new Fatty("fatzombie2"));
            sp.EnemyCount = 1;
            // Only one of the two enemies placed at this point has to be beaten, since EnemyCount
            // is 1.
            l.Enemy.Add(new Vector2(500f, 125f), sp);

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Dog());
            sp.RightSpawn.Add(new Muslce(1));
            sp.EnemyCount = 1;
            l.Enemy.Add(new Vector2(800f, 125f), sp);

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Muslce(1));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.RightSpawn.Add(new Fatty("fatzombie1"));
            sp.RightSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Zombie("zombie2"));
            sp.EnemyCount = 6;
            l.Enemy.Add(new Vector2(1200f, 125f), sp);

            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(1800f, 125f), sp);

            Levels.Add(l);

            // level 5

            l = new Level();
            l.Width = 2000;
            l.Height = 200;

            // Left 100 keeps Jack at X 100 or more throughout this level.
            l.Left = 100;
            l.BackGrounds.Add(new Sprite("Levels/05/stage5layer2", 9.9f));
            l.Music = "danger";
            l.Items.Add(new Vector2(1450, 105f), "medkit");
            l.Items.Add(new Vector2(1528, 105f), "pipe");

            sp = new SpawnPoint();
            sp.RightSpawn.Add(new Muslce(2));
            sp.LeftSpawn.Add(new Fatty("fatzombie1"));
            sp.EnemyCount = 2;
            l.Enemy.Add(new Vector2(300f, 125f), sp);

            sp = new SpawnPoint();
            sp.RightSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Zombie("zombie2"));
            sp.RightSpawn.Add(new Fatty("fatzombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.LeftSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Fatty("fatzombie2"));
            sp.EnemyCount = 6;
            l.Enemy.Add(new Vector2(500f, 125f), sp);

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Muslce(1));
            sp.RightSpawn.Add(new Muslce(2));
            sp.EnemyCount = 2;
            l.Enemy.Add(new Vector2(800f, 125f), sp);

            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(1800f, 125f), sp);

            Levels.Add(l);

            // boss2
            l = new Level();
            // Index 5 boss arena, fenced on both sides by Left 55 and Right 625 through the clamp
            // in Update.
            l.Width = 676;
            l.Height = 200;

            l.Left = 55;
            l.Right = 625;
            l.BackGrounds.Add(new Sprite("Levels/06/stage6layer2", 9.8f));
            l.ForeGrounds.Add(new Sprite("Levels/06/stage6layer1", 1.1f));
            l.Music = "show";
            // Like the other bosses, this one is initialized and loaded before it is put into
            // StaticEnemy.
            Boss2 b2 = new Boss2();
            b2.Initialize();
            b2.LoadContent();
            l.StaticEnemy.Add(b2);
            Levels.Add(l);

            // level 7
            l = new Level();
            l.Width = 2000;
            l.Height = 200;

            l.BackGrounds.Add(new Sprite("Levels/07/stage7layer2", 9.9f));
            l.ForeGrounds.Add(new Sprite("Levels/07/stage7layer1", 1.1f));

            t = new Sprite("shadowtruck", 1.3f);
            t.Transformation.Position = new Vector2(-630, 175f);
            l.ForeGrounds.Add(t);

            t = new Sprite("truck", 1.2f);
            t.Transformation.Position = new Vector2(-630, 45f);
            l.ForeGrounds.Add(t);

            // Index 6 is the third truck level and uses scene "03".
            l.SceneName = "03";
            l.Icon = "Levels/Stage3";
            l.Music = "rotfl";

            l.Items.Add(new Vector2(1357, 105f), "pipe");

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Dog());
            sp.RightSpawn.Add(new Muslce(2));
            sp.EnemyCount = 1;
            l.Enemy.Add(new Vector2(500f, 125f), sp);

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Fatty("fatzombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie3"));
            sp.RightSpawn.Add(new Dog());
            sp.RightSpawn.Add(new Muslce(2));
            sp.RightSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Zombie("zombie2"));
            sp.EnemyCount = 6;
            l.Enemy.Add(new Vector2(800f, 125f), sp);
            
            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Dog());
            sp.LeftSpawn.Add(new Muslce(1));
            sp.EnemyCount = 1;
            l.Enemy.Add(new Vector2(1200f, 125f), sp);

            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(1800f, 125f), sp);

            Levels.Add(l);
            // level 8 
            l = new Level();
            l.Width = 2000;
            l.Height = 200;

            l.BackGrounds.Add(new Sprite("Levels/08/stage8layer2", 9.9f));
            l.ForeGrounds.Add(new Sprite("Levels/08/stage8layer1", 1.1f));

            l.Music = "rotfl";

            l.Items.Add(new Vector2(585, 105f), "pipe");
            l.Items.Add(new Vector2(849, 105f), "hamburger");
            l.Items.Add(new Vector2(1394, 105f), "medkit");

            // Index 7 carries a Swat placed at X 340 in StaticEnemy, alongside the normal spawn
            // points.
            Swat swat = new Swat();
            swat.Transformation.Position = new Vector2(340, 0);
            swat.Initialize();
            swat.LoadContent();
            l.StaticEnemy.Add(swat);
            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Muslce(2));
            sp.RightSpawn.Add(new Muslce(1));
            sp.EnemyCount = 2;
            l.Enemy.Add(new Vector2(500f, 125f), sp);

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Fatty("fatzombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Fatty("fatzombie2"));
            sp.RightSpawn.Add(new Zombie("zombie3"));
            sp.EnemyCount = 4;
            l.Enemy.Add(new Vector2(800f, 125f), sp);

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Fatty("fatzombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.LeftSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.LeftSpawn.Add(new Zombie("zombie2"));

            // Ten left-side enemies spawn at camera X − 220, − 260 and so on down to − 580, since
            // each one moves 40 pixels further out.
            sp.EnemyCount = 10;
            l.Enemy.Add(new Vector2(1200f, 125f), sp);

            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(1800f, 125f), sp);

            Levels.Add(l);

            // boss3
            l = new Level();
            // Index 8 boss arena, with Left 88 and Right 568 as its bounds.
            l.Width = 676;
            l.Height = 200;

            l.Left = 88;
            l.Right = 568;
            l.BackGrounds.Add(new Sprite("Levels/09/stage9layer2", 9.8f));
            l.ForeGrounds.Add(new Sprite("Levels/09/stage9layer1", 1.1f));
            l.Music = "wah";
            Boss3 b3 = new Boss3();
            b3.Initialize();
            b3.LoadContent();
            l.StaticEnemy.Add(b3);
            Levels.Add(l);

            // level 10
            l = new Level();
            l.Width = 2000;
            l.Height = 200;

            l.BackGrounds.Add(new Sprite("Levels/10/stage10layer2", 9.9f));
            l.ForeGrounds.Add(new Sprite("Levels/10/stage10layer1", 1.1f));

            t = new Sprite("shadowtruck", 1.3f);
            t.Transformation.Position = new Vector2(-630, 175f);
            l.ForeGrounds.Add(t);

            t = new Sprite("truck", 1.2f);
            t.Transformation.Position = new Vector2(-630, 45f);
            l.ForeGrounds.Add(t);

            // Index 9 is the fourth truck level and uses scene "04".
            l.SceneName = "04";

            l.Icon = "Levels/Stage4";
            l.Music = "corpse";

            l.Items.Add(new Vector2(491, 105f), "pipe");
            l.Items.Add(new Vector2(1668, 105f), "hamburger");

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Muslce(2));
            sp.RightSpawn.Add(new Muslce(1));
            sp.EnemyCount = 2;
            l.Enemy.Add(new Vector2(300f, 125f), sp);

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Fatty("fatzombie2"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Muslce(1));
            sp.RightSpawn.Add(new Zombie("zombie3"));
            sp.EnemyCount = 4;
            l.Enemy.Add(new Vector2(500f, 125f), sp);
            
            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Fatty("fatzombie1"));
            sp.RightSpawn.Add(new Fatty("fatzombie1"));
            sp.RightSpawn.Add(new Muslce(1));
            sp.EnemyCount = 3;
            l.Enemy.Add(new Vector2(800f, 125f), sp);

            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(1800f, 125f), sp);

            Levels.Add(l);

            // Level 11
            l = new Level();
            l.Width = 2000;
            l.Height = 200;
            
            l.BackGrounds.Add(new Sprite("Levels/11/stage11layer2", 9.9f));
            l.ForeGrounds.Add(new Sprite("Levels/11/stage11layer1", 1.1f));
            l.Music = "corpse";

            l.Items.Add(new Vector2(490, 105f), "medkit");
            l.Items.Add(new Vector2(1648, 105f), "medkit");

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Fatty("fatzombie2"));
            sp.LeftSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Muslce(1));
            sp.RightSpawn.Add(new Zombie("zombie2"));
            sp.RightSpawn.Add(new Zombie("zombie2"));
            sp.RightSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Zombie("zombie3"));
            // Both sides together hold ten enemies here, matching the count of 10.
            sp.EnemyCount = 10;
            l.Enemy.Add(new Vector2(500f, 125f), sp);

            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Muslce(1));
            sp.LeftSpawn.Add(new Fatty("fatzombie2"));
            sp.RightSpawn.Add(new Fatty("fatzombie1"));
            sp.RightSpawn.Add(new Muslce(2));
            sp.EnemyCount = 4;
            l.Enemy.Add(new Vector2(800f, 125f), sp);
            sp = new SpawnPoint();
            sp.LeftSpawn.Add(new Muslce(2));
            sp.LeftSpawn.Add(new Zombie("zombie2"));
            sp.LeftSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Zombie("zombie3"));
            sp.LeftSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Fatty("fatzombie1"));
            sp.RightSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Zombie("zombie1"));
            sp.RightSpawn.Add(new Zombie("zombie2"));
            sp.RightSpawn.Add(new Zombie("zombie3"));
            sp.EnemyCount = 10;
            l.Enemy.Add(new Vector2(1200f, 125f), sp);

            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(1800f, 125f), sp);

            Levels.Add(l);
            // boss4
            l = new Level();
            // Index 11, the last boss arena; finishing it raises LevelIndex to 12, which fadedOut
            // sends to the "dialog" state.
            l.Width = 676;
            l.Height = 200;

            l.Left = 55;
            l.Right = 626;
            l.BackGrounds.Add(new Sprite("Levels/12/stage12layer2", 9.8f));
            l.ForeGrounds.Add(new Sprite("Levels/12/stage12layer1", 1.1f));
            l.Music = "spooky";
            Boss4 b4 = new Boss4();
            b4.Initialize();
            b4.LoadContent();
            l.StaticEnemy.Add(b4);
            Levels.Add(l);
            // level 13
            l = new Level();
            // Index 12, the last truck level, has only the exit marker at X 826, so reaching it
            // ends the level without a fight.
            l.Width = 1158;
            l.Height = 200;

            l.BackGrounds.Add(new Sprite("Levels/13/stage13layer1", 9.9f));
            l.ForeGrounds.Add(new Sprite("Levels/13/stage13layer2", 1.1f));

            t = new Sprite("shadowtruck", 1.3f);
            t.Transformation.Position = new Vector2(-630, 175f);
            l.ForeGrounds.Add(t);

            t = new Sprite("truck", 1.2f);
            t.Transformation.Position = new Vector2(-630, 45f);
            l.ForeGrounds.Add(t);

            l.SceneName = "05";
            l.Music = "spooky";

            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(826, 125f), sp);

            Levels.Add(l);

            // Level 14
            l = new Level();
            // Index 13, the final level. Its exit marker raises LevelIndex to 14, one past the
            // last level, which fadedOut sends to the "finale" state.
            l.Width = 915;
            l.Height = 200;

            l.BackGrounds.Add(new Sprite("Levels/14/stage14layer1", 9.9f));

            l.Music = "spooky";
            sp = new SpawnPoint();
            sp.EnemyCount = 0;
            l.Enemy.Add(new Vector2(749, 125f), sp);

            Levels.Add(l);

            // HUD pieces are registered with Core.GUI under string keys; SpecialDraw looks up "GO"
            // by the same key, and the three weapon icons share the slot at (85, 59).
            Sprite PlayerHealth = new Sprite("player_health");
            PlayerHealth.Transformation.Position = new Vector2(40, 30);
            Sprite weaponEquip = new Sprite("weaponEquip");
            weaponEquip.Transformation.Position = new Vector2(40, 56);
            Sprite hp = new Sprite("hp");
            Sprite icon = new Sprite("batIcon");
            icon.Transformation.Position = new Vector2(85, 59);
            Core.GUI.AddGeneric("batIcon", icon);
            icon = new Sprite("gunIcon");
            icon.Transformation.Position = new Vector2(85, 59);
            Core.GUI.AddGeneric("gunIcon", icon);
            icon = new Sprite("pipeIcon");
            icon.Transformation.Position = new Vector2(85, 59);
            Core.GUI.AddGeneric("pipeIcon", icon);

            Core.GUI.AddGame("player", PlayerHealth);
            Core.GUI.AddGame("weaponEquip", weaponEquip);
            Core.GUI.AddGeneric("hp", hp);

            // GO prompt, flashed by SpecialDraw while Jack stays idle during free play.
            Sprite goPrompt = new Sprite("GO");
            goPrompt.Transformation.Position = new Vector2(300, 70);
            Core.GUI.AddGeneric("GO", goPrompt);

            // Sfx to load
            Core.AudioManager.LoadSfx("attack");
            // Effects are loaded once here by name; "exit" and "tir" are the ones this class plays
            // itself.
            Core.AudioManager.LoadSfx("dodge");
            Core.AudioManager.LoadSfx("jump");
            Core.AudioManager.LoadSfx("light_hit");
            Core.AudioManager.LoadSfx("medium_hit");
            Core.AudioManager.LoadSfx("heavy_hit");
            Core.AudioManager.LoadSfx("melee");
            Core.AudioManager.LoadSfx("dog_hit");
            Core.AudioManager.LoadSfx("tir");
            Core.AudioManager.LoadSfx("energy");
            Core.AudioManager.LoadSfx("grab");
           
            Core.AudioManager.LoadSfx("exit");

            // Music to load
            Core.AudioManager.LoadMusic("master");
            // Every Level.Music name used above is in this list, since Update plays Level.Music at
            // the start of each fade-in.
            Core.AudioManager.LoadMusic("market");
            Core.AudioManager.LoadMusic("danger");
            Core.AudioManager.LoadMusic("show");
            Core.AudioManager.LoadMusic("rotfl");
            Core.AudioManager.LoadMusic("wah");
            Core.AudioManager.LoadMusic("corpse");
            Core.AudioManager.LoadMusic("spooky");
            // The starting level comes from Core.GlobalVariable, which fadedOut sets to the next
            // index before switching to the "dialog" state and to 0 before the "finale" state.
            LevelIndex = Core.GlobalVariable;
            generalTimer = TimeSpan.Zero;
            gogoTime = TimeSpan.Zero;
            gogoDisplay = false;
            gogoSparkle = false;
            gogoNumber = 0;
            dialogIdx = 0;
            dialogCurrent = 0;
            cineticsIndex = 0;
            // One balloon sheet per boss, indexed by LevelIndex / 3 in SpecialDraw. It has to
            // exist before LoadContent fills it.
            bossDialogs = new Texture2D[4];
            trial = new Sprite("trial");
            trial.Transformation.Position += new Vector2(0, 20);
            // StartLevel places Jack and the camera and sets SubState to FadingIn before
            // base.Initialize runs.
            StartLevel(LevelIndex);
            base.Initialize();
        }
        public override void LoadContent()
        {
            // Textures come from SharedCManager. bossDialogs and trial are created in Initialize,
            // so Initialize must run before this method.
            dialogs = SharedCManager.Load<Texture2D>(@"Graphics\Rbaloons");
            bossDialogs[0] = SharedCManager.Load<Texture2D>(@"Graphics\boss1");
            bossDialogs[1] = SharedCManager.Load<Texture2D>(@"Graphics\boss2");
            bossDialogs[2] = SharedCManager.Load<Texture2D>(@"Graphics\boss3");
            bossDialogs[3] = SharedCManager.Load<Texture2D>(@"Graphics\boss4");
            cinetics = SharedCManager.Load<Texture2D>(@"Graphics\cinetics");
            trial.LoadContent();
            base.LoadContent();
        }

 

        public override void Dispose()
        {
            // Shared GUI and entity managers are torn down together with the current level and
            // every built level.
            Core.GUI.Dispose();
            Core.EntityManager.Dispose();
            Level.Dispose();

            foreach (Level level in Levels)
            {
                level.Dispose();
            }

            // These delegates compare equal to the ones added in Initialize and fadedIn, so both
            // handlers are removed.
            Core.FadePanel.FadedIn -= new EventHandler<EventArgs>(fadedIn);
            Core.FadePanel.FadedOut -= new EventHandler<EventArgs>(fadedOut);
            base.Dispose();
        }

        public override void Update()
        {
            // While a cut-scene is active, gameplay is frozen: none of the code below runs,
            // including the position clamp and base.Update.
            if (Scene.IsActive)
            {
                Scene.Update();
            }
            else
            {
                // StartFade lasts one frame: the level music starts, skipped when Level.Music is
                // empty, and a slow fade-in begins.
                if (state == GameState.StartFade)
                {
                    if (Level.Music != string.Empty)
                    {
                        Core.AudioManager.Play(Level.Music);
                    }

                    Core.FadePanel.FadeIn(FadeSpeed.Slow);
                    state = GameState.FadeIn;
                }

                // Cast to Jack, so the controlling player must be a Jack; the field is what
                // Initialize uses on later runs.
                Jack = (Jack)Core.EntityManager.Players[Core.InputManager.ControllingPlayer[0].Value];

                // Jack can't act while the intro or fade-in is still running.
                if (state == GameState.Intro || state == GameState.FadeIn)
                {
                    Jack.IsActive = false;
                }

                // Death is checked before the switch. RestartLevel has no case below, so nothing
                // more happens until the fade-out finishes and fadedOut reloads the same
                // LevelIndex.
                if (!Jack.IsAlive && SubState != SubState.RestartLevel)
                {
                    Core.FadePanel.FadeOut(FadeSpeed.Normal);
                    SubState = SubState.RestartLevel;
                    Jack.IsControlled = false;
                    Jack.VDirection = Ultima.Characters.VDirection.None;
                    Jack.HDirection = Ultima.Characters.HDirection.None;
                    Jack.State = Ultima.Characters.State.Idle;
                }

                switch (SubState)
                {
                    case SubState.FadingIn:

                        // This runs every frame until the intro moves on. Truck levels 0, 3, 6, 9
                        // and 12 keep Jack hidden here, because UpdateIntro reveals him as he
                        // walks out of the truck.
                        Jack.IsActive = false;
                        Jack.InCollision = false;
                        if (LevelIndex != 0 && LevelIndex != 3 && LevelIndex != 6 && LevelIndex != 9 && LevelIndex != 12)
                        {
                            Jack.IsDrawable = true;
                        }
                        // Random.Next(0, 7) returns 0 to 6, one of seven balloon rows, each 60
                        // pixels tall in the sheet.
                        dialogIdx = new Random().Next(0, 7);
                        dialogCurrent = 0;
                        break;
                    case SubState.StartDialog:

                        // Shows the start balloon for three seconds of unpaused time.
                        // dialogCurrent moves to the next 20-pixel line at 1 s and 2 s; at 3 s it
                        // reaches 3 in the same frame as the reset to 0, so that line is never
                        // drawn.
                        if (!Core.Pause)
                        {
                            generalTimer += Core.GTime.ElapsedGameTime;

                            if (generalTimer >= TimeSpan.FromSeconds(dialogCurrent + 1))
                                dialogCurrent++;

                            if (generalTimer >= TimeSpan.FromSeconds(3))
                            {
                                SubState = SubState.NormalGame;
                                generalTimer = TimeSpan.Zero;
                                dialogCurrent = 0;
                                // Control goes back to the player only here, after the balloon is
                                // done.
                                Jack.IsActive = true;
                                Jack.IsControlled = true;
                            }
                        }
                        break;

                    case SubState.NormalGame:

                        // GO prompt flashing: 5 s of idle shows it, then it toggles every 300 ms;
                        // after the sixth toggle gogoNumber is 6, which is over 5, so about 1.8 s
                        // later it hides and the 5 s wait starts again. Any other animation resets
                        // all four fields.
                        if (Jack.CurrentAnimation == "idle")
                        {
                            gogoTime += Core.GTime.ElapsedGameTime;
                            if (!gogoDisplay)
                            {
                                if (gogoTime >= TimeSpan.FromMilliseconds(5000))
                                {
                                    gogoDisplay = true;
                                    gogoSparkle = true;
                                    gogoTime = TimeSpan.Zero;
                                }
                            }
                            else
                            {
                                if (gogoTime >= TimeSpan.FromMilliseconds(300))
                                {
                                    gogoSparkle = !gogoSparkle;
                                    gogoNumber++;
                                    gogoTime = TimeSpan.Zero;

                                    if (gogoNumber > 5)
                                    {
                                        gogoTime = TimeSpan.Zero;
                                        gogoDisplay = false;
                                        gogoSparkle = false;
                                        gogoNumber = 0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            gogoTime = TimeSpan.Zero;
                            gogoDisplay = false;
                            gogoSparkle = false;
                            gogoNumber = 0;
                        }


                        // The first key is taken as the next spawn point to reach. Points are
                        // added in ascending X, and HordeEnd removes the first key once its horde
                        // is done, so each point is handled once.
                        if (Level.Enemy.Keys.Count > 0)
                        {
                            Vector2 limit = Level.Enemy.Keys.ToArray()[0];
                            // Example: at index 0, Jack reaching X 300 triggers the first point,
                            // at (300, 125), and its one-enemy horde.
                            if (Jack.Transformation.Position.X >= limit.X)
                            {
                                dialogIdx = new Random().Next(0, 7);
                                dialogCurrent = 0;
                                generalTimer = TimeSpan.Zero;
                                // BlockCamera is set for both outcomes; the Horde case clears it
                                // after a fight, while on the exit path it stays set until
                                // StartLevel clears it.
                                BlockCamera = true;

                                EntityManager.Killed = 0;

                                enemyToKill = Level.Enemy[limit].EnemyCount;

                                // A zero count marks the exit: no horde, and the level ends with a
                                // fade-out, with LevelIndex already pointing at the next level.
                                if (enemyToKill == 0)
                                {
                                    LevelIndex++;

                                    Core.FadePanel.FadeOut(FadeSpeed.Normal);
                                    Core.AudioManager.Play("exit", Jack.A_Listener, Jack.A_Emitter);
                                    SubState = SubState.EndLevel;
                                    Jack.IsControlled = false;

                                }
                                else
                                {
                                    SubState = SubState.HordeDialog;
                                }
                            }
                        }
                        // Boss levels have no spawn points, so this HP check is the only way they
                        // advance. EntityManager.Enemy[0] is read as the boss, and the SubState
                        // test makes the switch to BossEnd happen once.
                        if (LevelIndex == 2 || LevelIndex == 5 || LevelIndex == 8 || LevelIndex == 11)
                        {
                            if (EntityManager.Enemy[0].HP <= 0 && SubState == SubState.NormalGame)
                            {
                                generalTimer = TimeSpan.Zero;
                                SubState = SubState.BossEnd;
                                EntityManager.Rallenty = true;
                            }
                        }
                        break;

                    case SubState.HordeDialog:

                        // Same three-second balloon timing as StartDialog, with Jack still in
                        // control, before the horde is placed.
                        if (!Core.Pause)
                        {
                            generalTimer += Core.GTime.ElapsedGameTime;

                            if (generalTimer >= TimeSpan.FromSeconds(dialogCurrent + 1))
                                dialogCurrent++;

                            if (generalTimer >= TimeSpan.FromSeconds(3))
                            {
                                SubState = SubState.HordeInitialize;
                                generalTimer = TimeSpan.Zero;
                                dialogCurrent = 0;
                            }
                        }
                        break;

                    case SubState.HordeInitialize:
                        // Runs for a single frame: the current point's enemies are placed just
                        // outside the camera view and the fight starts.
                        Vector2 key = Level.Enemy.Keys.ToArray()[0];
                        SpawnPoint spawn = Level.Enemy[key];
                        // Left enemies line up at camera X − 220, − 260 and so on, right ones at +
                        // 220, + 260 and so on, all at Y 125. depthOffset keeps growing across
                        // both lists, so with two left and one right enemy their layer depths drop
                        // by 0.05, 0.10 and 0.15.
                        int marginLeft = -220, marginRight = 220;
                        float depthOffset = 0.05f;
                        foreach (EnemyChar enemy in spawn.LeftSpawn)
                        {

                            enemy.Transformation.Position = new Vector2(Camera.position.X + marginLeft, 125f);
                            enemy.Transformation.LayerDpth -= depthOffset;
                            EntityManager.Enemy.Add(enemy);
                            depthOffset += 0.05f;
                            marginLeft -= 40;
                        }

                        foreach (EnemyChar enemy in spawn.RightSpawn)
                        {

                            enemy.Transformation.Position = new Vector2(Camera.position.X + marginRight, 125f);
                            enemy.Transformation.LayerDpth -= depthOffset;
                            EntityManager.Enemy.Add(enemy);
                            depthOffset += 0.05f;
                            marginRight += 40;
                        }

                        SubState = SubState.Horde;

                        break;
                    case SubState.Horde:
                        // Uses >= so kills beyond the count still finish the horde.
                        if (EntityManager.Killed >= enemyToKill)
                        {
                            BlockCamera = false;
                            enemyToKill = 0;
                            EntityManager.Killed = 0;
                            dialogIdx = new Random().Next(0, 7);
                            dialogCurrent = 0;
                            generalTimer = TimeSpan.Zero;

                            // The current point's key is removed only in HordeEnd, so two keys
                            // left means the horde just beaten is the last one before the exit
                            // marker, and it gets the slow-motion cut-in before the usual end
                            // balloon.
                            if (Level.Enemy.Keys.Count == 2)
                            {
                                SubState = SubState.HordeSpecial;
                                EntityManager.Rallenty = true;
                                cineticsIndex = 0;
                            }
                            else
                            {

                                SubState = SubState.HordeEnd;
                            }

                        }
                        break;
                    case SubState.HordeSpecial:
                        if (!Core.Pause)
                        {
                            generalTimer += Core.GTime.ElapsedGameTime;
                            // Zoom climbs by 0.001 per ms, so from 1.0 it reaches the 1.5 cap
                            // after about 500 ms.
                            if (Camera.Zoom < 1.5f)
                            {
                                Camera.Zoom += (float)(0.001f * Core.GTime.ElapsedGameTime.TotalMilliseconds);
                            }
                            else
                            {
                                Camera.Zoom = 1.5f;
                            }
                            // generalTimer isn't reset here, so once 260 ms have passed
                            // cineticsIndex advances on every unpaused frame; SpecialDraw uses it
                            // modulo 3.
                            if (generalTimer >= TimeSpan.FromMilliseconds(260))
                            {
                                cineticsIndex++;

                            }
                            // After 4 s the slow motion ends and HordeEnd starts with a fresh
                            // balloon row.
                            if (generalTimer >= TimeSpan.FromSeconds(4))
                            {
                                SubState = SubState.HordeEnd;
                                EntityManager.Rallenty = false;
                                dialogIdx = new Random().Next(0, 7);
                                dialogCurrent = 0;
                                generalTimer = TimeSpan.Zero;
                            }
                        }

                        break;
                    case SubState.HordeEnd:
                        if (!Core.Pause)
                        {
                            generalTimer += Core.GTime.ElapsedGameTime;
                            // Zooms back toward 1.0 at the same 0.001 per ms while the end balloon
                            // plays; after a normal horde the zoom is already 1.0 and is just held
                            // there.
                            if (Camera.Zoom > 1f)
                            {
                                Camera.Zoom -= (float)(0.001f * Core.GTime.ElapsedGameTime.TotalMilliseconds);
                            }
                            else
                            {
                                Camera.Zoom = 1f;
                            }
                            if (generalTimer >= TimeSpan.FromSeconds(dialogCurrent + 1))
                                dialogCurrent++;

                            if (generalTimer >= TimeSpan.FromSeconds(3))
                            {
                                SubState = SubState.NormalGame;
                                generalTimer = TimeSpan.Zero;
                                dialogCurrent = 0;

                                // Removing the first key is what lets NormalGame move on to the
                                // next spawn point.
                                Level.Enemy.Remove(Level.Enemy.Keys.ToArray()[0]);
                            }
                        }
                        break;

                    case SubState.EndLevel:
                        // Until fadedOut reloads, Jack is forced back to idle unless he is already
                        // idle, jumping or kicking, so he stops moving during the fade-out.
                        if (Jack.CurrentAnimation != "idle" && Jack.CurrentAnimation != "jump" && Jack.CurrentAnimation != "kick")
                        {
                            Jack.Stop();
                            Jack.VDirection = Ultima.Characters.VDirection.None;
                            Jack.HDirection = Ultima.Characters.HDirection.None;
                            Jack.State = Ultima.Characters.State.Idle;
                            Jack.Play("idle");
                        }
                        break;

                    case SubState.BossEnd:
                        if (!Core.Pause)
                        {
                            generalTimer += Core.GTime.ElapsedGameTime;
                            // Same cut-in timing as HordeSpecial under slow motion, but without
                            // zoom. After 4 s slow motion ends, Jack loses control and is set to
                            // idle unless he is idle, jumping or kicking.
                            if (generalTimer >= TimeSpan.FromMilliseconds(260))
                            {
                                cineticsIndex++;
                            }
                            if (generalTimer >= TimeSpan.FromSeconds(4))
                            {
                                generalTimer = TimeSpan.Zero;
                                EntityManager.Rallenty = false;
                                SubState = SubState.BossDialog;
                                Jack.IsControlled = false;
                                if (Jack.CurrentAnimation != "idle" && Jack.CurrentAnimation != "jump" && Jack.CurrentAnimation != "kick")
                                {
                                    Jack.Stop();
                                    Jack.VDirection = Ultima.Characters.VDirection.None;
                                    Jack.HDirection = Ultima.Characters.HDirection.None;
                                    Jack.State = Ultima.Characters.State.Idle;
                                    Jack.Play("idle");
                                }
                            }
                        }
                        break;

                    case SubState.BossDialog:
                        // Runs for one frame: LevelIndex is raised, so fadedOut sees 3, 6, 9 or 12
                        // and opens the "dialog" state instead of loading the level directly.
                        Core.FadePanel.FadeOut(FadeSpeed.Normal);
                        Core.AudioManager.Play("exit", Jack.A_Listener, Jack.A_Emitter);
                        LevelIndex++;
                        SubState = SubState.EndLevel;
                        state = GameState.End;
                        break;
                }

                #region position limit
                // Jack is held within 200 pixels either side of the camera, then within Level.Left
                // and Level.Right. The level bounds are applied last, so they win when the two
                // clash: with the camera at X 150 and Left 60, the range starts at X 60, not − 50.
                if (Jack.Transformation.Position.X < Camera.Position.X - 200)
                {
                    Jack.Transformation.Position = new Vector2(Camera.Position.X - 200, Jack.Transformation.Position.Y);
                }

                if (Jack.Transformation.Position.X > Camera.Position.X + 200)
                {
                    Jack.Transformation.Position = new Vector2(Camera.Position.X + 200, Jack.Transformation.Position.Y);
                }

                if (Jack.Transformation.Position.X < Level.Left)
                {
                    Jack.Transformation.Position = new Vector2(Level.Left, Jack.Transformation.Position.Y);
                }

                if (Jack.Transformation.Position.X > Level.Right)
                {
                    Jack.Transformation.Position = new Vector2(Level.Right, Jack.Transformation.Position.Y);
                }
                #endregion
                // base.Update runs only outside cut-scenes, after the sub-state logic and the
                // clamp.
                base.Update();
            }
        }

        public override void Draw()
        {

            if (Scene.IsActive)
            {
                Scene.Draw();
            }
            else
            {
                base.Draw(); 
                // The level icon is drawn over the world during the intro and fade-in. It is
                // looked up in Core.GUI.Generics by the Level.Icon string, and an empty Icon skips
                // it.
                if (state == GameState.Intro || state == GameState.FadeIn)
                {
                    if (Level.Icon != string.Empty)
                    {
                        Core.GUI.Generics[Level.Icon].Draw();
                    }

                }
            }
        }

        /// <summary>
        /// Number of GO toggles in the current flash cycle.
        /// </summary>
        int gogoNumber;
        /// <summary>
        /// Idle time before the prompt shows, then the time since the last toggle.
        /// </summary>
        TimeSpan gogoTime;
        bool gogoDisplay;
        /// <summary>
        /// Whether GO is drawn this frame.
        /// </summary>
        bool gogoSparkle;
        /// <summary>
        /// Cut-in sheet of 400 × 200 frames placed side by side, chosen by cineticsIndex % 3.
        /// </summary>
        Texture2D cinetics;
        int cineticsIndex;
        /// <summary>
        /// Balloon sheet with columns at X 0, 129 and 258 for start, horde and horde-end lines, and
        /// one 60-pixel row per dialogIdx holding three 20-pixel lines.
        /// </summary>
        Texture2D dialogs;
        Texture2D[] bossDialogs;
        /// <summary>
        /// Shared by StartDialog, HordeDialog, HordeSpecial, HordeEnd and BossEnd; each of them
        /// zeroes it when it moves on, so the next phase always starts counting from zero.
        /// </summary>
        TimeSpan generalTimer;
        int dialogIdx, dialogCurrent;
        /// <summary>
        /// Drawn over everything while the game runs in trial mode.
        /// </summary>
        Sprite trial;

        protected override void SpecialDraw()
        {

            // GO is drawn only during free play, on the frames where gogoSparkle is set.
            if (SubState == SubState.NormalGame && gogoSparkle)
            {
                Core.GUI.Generics["GO"].Draw();
            }
            // Balloons and cut-ins are drawn in world space, so the batch is restarted with the
            // camera matrix. Afterwards it is ended and begun again with defaults, so later
            // drawing in this pass uses screen coordinates. With Deferred sorting, the layer
            // depths 0.9 and 0.1 don't change the draw order.
            if (SubState == SubState.StartDialog || SubState == SubState.HordeDialog || SubState == SubState.HordeEnd || SubState == SubState.HordeSpecial || SubState == SubState.BossEnd)
            {
                SpriteBatch.End();
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Camera.Transformation());

                PlayerChar Jack = Core.EntityManager.Players[Core.InputManager.ControllingPlayer[0].Value];
                if (SubState == SubState.StartDialog)
                {
                    // Boss levels use the boss's own sheet: index 2 uses bossDialogs[0], 5 uses 1,
                    // 8 uses 2 and 11 uses 3, always with row 0.
                    Texture2D balloons = dialogs;
                    if (LevelIndex == 2 || LevelIndex == 5 || LevelIndex == 8 || LevelIndex == 11)
                    {
                        balloons = bossDialogs[LevelIndex / 3];
                        dialogIdx = 0;
                    }
                    // The balloon sits 10 pixels right of and 40 above Jack's position. Example:
                    // dialogIdx 3 and dialogCurrent 2 select the 129 × 19 strip at Y 3 × 60 + 2 ×
                    // 20 = 220.
                    SpriteBatch.Draw(balloons, Jack.Transformation.Position - new Vector2(-10, 40),
                    new Rectangle(0, dialogIdx * 60 + dialogCurrent * 20, 129, 19), Color.White, 0,
                    Vector2.Zero, Vector2.One, SpriteEffects.None, 0.9f);

                }
                if (SubState == SubState.HordeDialog)
                {

                    // Same row arithmetic as the start balloon, taken from the second column at X
                    // 129.
                    SpriteBatch.Draw(dialogs, Jack.Transformation.Position - new Vector2(-10, 40),
                new Rectangle(129, dialogIdx * 60 + dialogCurrent * 20, 129, 19), Color.White, 0,
                Vector2.Zero, Vector2.One, SpriteEffects.None, 0.1f);
                }
                if (SubState == SubState.HordeEnd)
                {

                    // End-of-horde line from the third column at X 258.
                    SpriteBatch.Draw(dialogs, Jack.Transformation.Position - new Vector2(-10, 40),
                new Rectangle(258, dialogIdx * 60 + dialogCurrent * 20, 129, 19), Color.White, 0,
                Vector2.Zero, Vector2.One, SpriteEffects.None, 0.1f);
                }
                if (SubState == SubState.HordeSpecial || SubState == SubState.BossEnd)
                {
                    // The 400 × 200 cut-in is placed at camera position − (200, 100). With
                    // cineticsIndex 4 the frame is 4 % 3 = 1, starting at X 400.
                    SpriteBatch.Draw(cinetics, Core.Camera.Position - new Vector2(200, 100),
                        new Rectangle(400 * (cineticsIndex % 3), 0, 400, 200), Color.White, 0,
                        Vector2.Zero, Vector2.One, SpriteEffects.None, 0.1f);
                }


                SpriteBatch.End();
                SpriteBatch.Begin();
            }
            // Guide.IsTrialMode is the XNA Gamer Services flag for a trial copy.
            if (Guide.IsTrialMode)
            {
                trial.Draw();
            }

            base.SpecialDraw();
        }

        public override void LoadData()
        {

            
        }

        public override void OnStart(object sender, GPadArgs e)
        {
            if (Scene.IsActive)
            {
                Scene.EndScene();
            }

            // Start still ends a running cut-scene. Pause is ignored while a stage ends, while it
            // fades in, and during a restart.
            if (SubState == SubState.EndLevel || SubState == SubState.FadingIn || SubState == SubState.RestartLevel)
            {
                return;
            }
            // In other sub-states the press goes on to the base handler.
            base.OnStart(sender, e);
        }

        #region Scene method
        /// <summary>
        /// Builds and loads a new NP_Scene by name; an empty name leaves the current Scene
        /// unchanged. While the new scene is active, Update and Draw route only to it.
        /// </summary>
        public override void CallScene(string sceneName)
        {
            if (sceneName != string.Empty)
            {
                Scene = new NP_Scene(sceneName);
                Scene.Initialize();
                Scene.LoadContent();
            }
        }

        #endregion

        #region helper method
        /// <summary>
        /// Levels with an empty SceneName skip the truck and go straight to the start balloon.
        /// Otherwise the truck slows by 0.00042 × ms / 2 each frame while both truck sprites move
        /// by truckSpeed × ms / 2; with 16 ms frames the speed drops 0.00336 per frame, so it stops
        /// after about 149 frames, having covered roughly 300 pixels.
        /// </summary>
        protected override void UpdateIntro()
        {

            PlayerChar Jack = Core.EntityManager.Players[Core.InputManager.ControllingPlayer[0].Value];

            if (Level.SceneName == string.Empty)
            {
                Jack.Stop();
                state = GameState.Game;
                SubState = SubState.StartDialog;
                return;
            }
            if (truckSpeed < 0)
            {
                // While truckSpeed is negative, Jack walks right from the X 150 start set in
                // StartLevel. Each frame at or left of X 250 reapplies the walk, and the return
                // keeps the truck still.
                if (Jack.Transformation.Position.X <= 250)
                {

                    Jack.State = Ultima.Characters.State.Walk;
                    Jack.HDirection = Ultima.Characters.HDirection.Right;
                    Jack.VDirection = Ultima.Characters.VDirection.None;
                    Jack.Play("walk");
                    Jack.IsDrawable = true;
                    Jack.InCollision = false;
                    return;
                }
                Jack.State = Ultima.Characters.State.Idle;
                Jack.HDirection = Ultima.Characters.HDirection.None;
                Jack.VDirection = Ultima.Characters.VDirection.None;
                // Reset so that a restart on a truck level replays the whole drive.
                truckSpeed = 0.5f;
                state = GameState.Game;
                SubState = SubState.StartDialog;
                Jack.Stop();
                return;
            }
            // ElapsedGameTime.Milliseconds is only the millisecond part of the frame time, as an
            // int.
            truckSpeed -= 0.00042f * Core.GTime.ElapsedGameTime.Milliseconds / 2f;
            Level.ForeGrounds[1].Transformation.Position += Vector2.UnitX * truckSpeed * Core.GTime.ElapsedGameTime.Milliseconds / 2f;
            Level.ForeGrounds[2].Transformation.Position += Vector2.UnitX * truckSpeed * Core.GTime.ElapsedGameTime.Milliseconds / 2f;
        }


        protected override void UpdateFade()
        {

            PlayerChar Jack = Core.EntityManager.Players[Core.InputManager.ControllingPlayer[0].Value];
            // Levels with a scene keep Jack hidden and inactive for the whole fade, because he
            // only appears when the truck intro walks him out.
            if (Level.SceneName != string.Empty)
            {
                Jack.IsActive = false;
                Jack.IsDrawable = false;
            }

            base.UpdateFade();
        }

        /// <summary>
        /// Fade-in finished. Outside cut-scenes the intro begins and truck levels play the "tir"
        /// sound; fadedOut is then subscribed, removing it first so it is never registered twice.
        /// </summary>
        private void fadedIn(object sender, EventArgs e)
        {
            if (!Scene.IsActive)
            {
                state = GameState.Intro;

                if (LevelIndex == 0 || LevelIndex == 3 || LevelIndex == 6 || LevelIndex == 9 || LevelIndex == 12)
                {
                    Core.AudioManager.Play("tir", true);
                }
            }

            if (!Scene.IsActive)
            {
                Core.FadePanel.FadedOut -= new EventHandler<EventArgs>(fadedOut);
                Core.FadePanel.FadedOut += new EventHandler<EventArgs>(fadedOut);
            }
        }

        /// <summary>
        /// End of a fade-out. Unless the player is restarting, a finished boss level, now at 3, 6,
        /// 9 or 12, hands over to the "dialog" state with the next index in Core.GlobalVariable.
        /// Index 14, one past the last of the fourteen levels, goes to "finale" even during a
        /// restart. Any other index is reloaded here and faded back in.
        /// </summary>
        private void fadedOut(object sender, EventArgs e)
        {
            if (SubState != SubState.RestartLevel)
            {
                if (LevelIndex == 3 || LevelIndex == 6 || LevelIndex == 9 || LevelIndex == 12)
                {
                    Core.GlobalVariable = LevelIndex;
                    Core.StateManager.ChangeState("dialog");
                    Core.StateManager.CurrentState.Initialize();
                    Core.StateManager.CurrentState.LoadContent();
                    return;
                }
            }
            if (LevelIndex == 14)
            {
                Core.GlobalVariable = 0;
                Core.StateManager.ChangeState("finale");
                Core.StateManager.CurrentState.Initialize();
                Core.StateManager.CurrentState.LoadContent();
                // Leaves this object in the fade-in sub-state while the finale state runs.
                state = GameState.FadeIn;
                SubState = SubState.FadingIn;
                return;
            }
            // Unsubscribed before reloading; fadedIn subscribes it again when the next fade-in
            // completes.
            Core.FadePanel.FadedOut -= new EventHandler<EventArgs>(fadedOut);
            StartLevel(LevelIndex);
            PlayerChar Jack = Core.EntityManager.Players[Core.InputManager.ControllingPlayer[0].Value];
            Jack.IsActive = false;
            Jack.HDirection = Ultima.Characters.HDirection.None;
            Jack.VDirection = Ultima.Characters.VDirection.None;
            Jack.Stop();
            Jack.State = Ultima.Characters.State.Idle;
            // Jack stays inactive and idle until the fade-in and intro let him move again.
            state = GameState.FadeIn;
            Core.FadePanel.FadeIn(FadeSpeed.Normal);
        }

        /// <summary>
        /// On a restart after death, Jack is restarted, the scene is skipped, a boss is put back at
        /// X 300, and the truck sprites return to their start so the intro replays; items already
        /// in play stay. A normal start clears the items instead. Both paths clear enemies and
        /// counters and put the camera and Jack at (150, 125) before base.StartLevel.
        /// </summary>
        public override void StartLevel(int levelIndex)
        {
            LevelIndex = levelIndex;
            PlayerChar Jack = Core.EntityManager.Players[Core.InputManager.ControllingPlayer[0].Value];
            SkippScene = false;
            if (SubState == SubState.RestartLevel)
            {
                Jack.Restart(true);
                SkippScene = true;
                if (LevelIndex == 2 || LevelIndex == 5 || LevelIndex == 8 || LevelIndex == 11)
                {

                    // The boss is read from Enemy[0] before the Clear further down empties the
                    // list.
                    EntityManager.Enemy[0].Restart();
                    EntityManager.Enemy[0].Transformation.Position = new Vector2(300, EntityManager.Enemy[0].Transformation.Position.Y);
                }
                if (LevelIndex == 0 || LevelIndex == 3 || LevelIndex == 6 || LevelIndex == 9 || LevelIndex == 12)
                {
                    // The same start positions as in Initialize, so the truck drives in again from
                    // X − 630.
                    Level.ForeGrounds[1].Transformation.Position = new Vector2(-630, 175f);
                    Level.ForeGrounds[2].Transformation.Position = new Vector2(-630, 45f);
                }
                state = GameState.Intro;
            }
            else
            {
                EntityManager.Item.Clear();
            }

            // Every start, normal or restart, begins in FadingIn, which also leaves the
            // RestartLevel sub-state so death can be detected again.
            SubState = SubState.FadingIn;
            BlockCamera = false;
            enemyToKill = 0;
            EntityManager.Killed = 0;
            EntityManager.Enemy.Clear();
            Core.Camera.Position = new Vector2(150, 125f);
            Jack.Transformation.Position = new Vector2(150f, 125f);

            base.StartLevel(levelIndex);
        }
        #endregion

    }
}
