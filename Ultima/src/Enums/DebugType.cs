namespace Ultima.Enums
{
    /// <summary>
    /// Values of Core.DebugType, which the Back button cycles 0, 1, 2 in debug.
    /// </summary>
    public static class DebugType
    {
        /// <summary>EntityManager.Debug prints the players' positions and animations.</summary>
        public const ushort Entity = 1;
    }
}
