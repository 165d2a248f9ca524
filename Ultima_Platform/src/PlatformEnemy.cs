using System;
using Ultima.Characters;
using Microsoft.Xna.Framework;

namespace Ultima_Platform
{
    /// <summary>
    /// Extension of the Ultima.EnemyChar class.
    /// The enemy counterpart of PlatformPlayer for side-scrolling type games.
    /// </summary>
    public class PlatformEnemy : EnemyChar
    {
        /// <summary>
        /// Constructor that takes the enemy name.
        /// </summary>
        /// <param name="name"></param>
        public PlatformEnemy(String name) :
            base(name)
        { }

        /// <summary>
        /// Constructor that copies the template of that name and places it.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="position"></param>
        public PlatformEnemy(String name, Vector2 position) :
            base(name, position)
        { }
    }
}
