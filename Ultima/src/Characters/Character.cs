using Microsoft.Xna.Framework;

namespace Ultima.Characters
{
    public enum HDirection
    {
        Right = 1,
        Left = -1,
        None = 0,
    }

    public enum VDirection
    {
        Up = -1,
        Down = 1,
        None = 0,
    }

    /// <summary>
    /// Several members share values: LeftDown equals Left, RightDown equals Right, and LeftUp and
    /// RightUp equal Up. The pad's names do too: Idle is None, Back is Up, Front and Crouch are Down.
    /// </summary>
    public enum State
    {
        None = 0,
        Left = -1,
        Right = 1,
        Down = -2,
        Up = 2,
        LeftDown = -1,
        LeftUp = 2,
        RightDown = 1,
        RightUp = 2,
        Idle = None,
        Back = Up,
        Front = Down,
        Crouch = Down,
        Walk = 3,
        Run = 4,
    }
}
