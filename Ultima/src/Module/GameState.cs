/*
 * Lists the top-level game phases: start fade, fade-in, intro, gameplay, end.
 */
namespace Ultima.Module
{
    public enum GameState
    {
        StartFade = 0,
        FadeIn,
        Intro,
        Game,
        End,
    }
}
