/*
 * Declares the game's level substates and the states of the final sequence.
 */
namespace NoPainNoBrain.Source
{
    public enum SubState
    {
        FadingIn, StartDialog, HordeInitialize, HordeDialog, Horde, HordeEnd, HordeSpecial, NormalGame, EndLevel, BossEnd, BossDialog, RestartLevel
    }

    public enum FinalState
    {
        Wait, Run, WaitHug, Hug, Credits
    }
}
