// Stand-in for the Xbox LIVE gamer services (Microsoft.Xna.Framework.GamerServices), which
// MonoGame does not have. Sign-in and billing are not rebuilt: the copy is an unpaid trial,
// nobody is signed in, the guide never opens and nothing is bought. Only the members the game
// calls are here.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("NoPainNoBrain.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>The system guide: it never shows, and every copy is in trial.</summary>
    public static class Guide
    {
        /// <summary>True for an unpaid copy; only a test may set it otherwise.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static bool SimulateTrialMode { get; set; }

        public static bool IsVisible { get { return false; } }

        /// <summary>Opens nothing and signs nobody in.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly) { }

        /// <summary>Opens nothing and buys nothing.</summary>
        public static void ShowMarketplace(PlayerIndex player) { }

        public static void ShowMessages(PlayerIndex player) { }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public abstract class Gamer
    {
        /// <summary>The gamers signed in: always empty here.</summary>
        public static List<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>();
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; internal set; }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        public static event EventHandler<SignedInEventArgs> SignedIn;
    }

    public class SignedInEventArgs : EventArgs
    {
    }
}
