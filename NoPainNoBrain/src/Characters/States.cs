/*
 * Declares the enums for character, item, weapon, crate, knife, axe and "Ex" states. Muslce's AI
 * reads and writes State, and Item chooses its ItemType from the sprite name.
 */
namespace NoPainNoBrain.Characters
{
    public enum State
    {
        Waiting, Chasing, Attacking, Jumping, Special, Dead
    }

    public enum ItemType
    {
        Hamburger, Bat, Gun, Pipe
    }

    public enum WeaponType
    {
        None, Bat, Pipe, Gun
    }

    public enum CrateStatus
    {
        ReadyToGo, Unbroken, Broken, BackToHim, Particle
    }

    public enum KnifeStatus
    {
        ReadyToGo, Thrown, OnWall
    }

    public enum AxeStatus
    {
        ReadyToGo, Thrown, OnWall
    }

    public enum ExStatus
    {
        Waiting, Chasing, Slashing,
        ReachingLeft, ReachingRight, UpThrow, DownThrow,
        LastChase, LastSlash, KnifeOnGround
    }
}
