/*
 * Lists transition phases: not started, fading in, showing, fading out, completed.
 */
using Microsoft.Xna.Framework;

namespace Ultima.Module
{
    public enum TransitionState
    {
        NotStarted = 0,
        FadingIn,
        Showing,
        FadingOut,
        Completed,
    }
}
