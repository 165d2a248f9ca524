/*
 * Declares a level type that adds nothing to Level; its empty constructor leaves all setup and
 * behaviour to the base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ultima.Module.Component;
using static Ultima.Core;
using Ultima.Elements;
using Ultima.EArgs;
using Microsoft.Xna.Framework.Audio;
using NoPainNoBrain.Characters;
using NoPainNoBrain.Source;

namespace NoPainNoBrain.Levels
{
    public class NP_Level : Level
    {
        public NP_Level()
        {
        }
    }
}
