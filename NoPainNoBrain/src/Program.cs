namespace NoPainNoBrain
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game frees its graphics and content resources once Run returns.
            using (NoPainNoBrain game = new NoPainNoBrain())
            {
                game.Run();
            }
        }
    }
}
