/*
 * Declares fade phases, from transparent through fading and black to holding black, and five fade
 * speeds.
 */
using Microsoft.Xna.Framework;

namespace Ultima.Manager
{
    public enum FadeState
    {
        Transparent = 0,
        FadingIn,
        Black,
        FadingOut,
        HoldBlack,
        None,
    }

    public enum FadeSpeed
    {
        VerySlow = 0,
        Slow,
        Normal,
        Fast,
        VeryFast,
    }
}
