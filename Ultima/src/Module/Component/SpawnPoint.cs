/*
 * Holds two enemy lists, both created empty, and an EnemyCount field that starts at zero; nothing
 * here ties the count to the lists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ultima.Module.Component
/// <summary>
/// Spawn point ms2
/// contain 2 list of enemies
/// </summary>
{
    public class SpawnPoint
    {
        public List<Characters.EnemyChar> LeftSpawn;

        public List<Characters.EnemyChar> RightSpawn;

        public int EnemyCount;

        public SpawnPoint()
        {
            LeftSpawn = new List<Characters.EnemyChar>();
            RightSpawn = new List<Characters.EnemyChar>();
        }
        
    }
}
