/*
 * A title state that waits for Start from any gamepad. With ForceSignIn set, it opens the sign-in
 * guide when nobody is signed in. Otherwise it passes the pad that pressed Start to NextState as
 * the only controlling player.
 */
#region Usings

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Ultima.EArgs;
using Ultima.State;

#endregion

namespace Ultima.Module
{
	/// Schermata iniziale (Default con press start)
	public class StartScreen : BaseState
	{
		#region Members

		private bool ForceSignIn;

		#endregion

		#region Constructors

		public StartScreen(string name, bool forceSignIn)
		{
			Name = name;
			ForceSignIn = forceSignIn;
		}

		//default
		public StartScreen()
		{
			Name = "start_screen";
			NextState = "menu";
			ForceSignIn = true;
		}

		#endregion

		#region Initialize

		public override void Initialize()
		{
			// All pads are registered so that any of them can press Start.
			Core.InputManager.AddAllPlayers();

			Core.InputManager.Start_Pushed -= OnStartButton;
			Core.InputManager.Start_Pushed += OnStartButton;

			SignedInGamer.SignedIn -= SignedIn;
			SignedInGamer.SignedIn += SignedIn;

			base.Initialize();
		}

		public override void LoadContent()
		{
			base.LoadContent();
		}

		#endregion

		#region Dispose

		public override void Dispose()
		{
			Core.InputManager.Start_Pushed -= OnStartButton;
			SignedInGamer.SignedIn -= SignedIn;
			base.Dispose();
		}

		#endregion

		#region Update and Draw

		public override void Update()
		{
			base.Update();
		}

		public override void Draw()
		{
			base.Draw();
		}

		#endregion

		#region EventMethods
		public virtual void OnStartButton(object sender, GPadArgs e)
		{
			if (ForceSignIn)
			{
				// The guide opens only when no gamer is signed in and it is not already visible.
				// ShowSignIn asks for one pane and does not limit the choice to online profiles.
				if (SignedInGamer.SignedInGamers.Count == 0 && !Guide.IsVisible)
				{
					Guide.ShowSignIn(1, false);
				}
			}
			else
			{
				System.Collections.Generic.List<PlayerIndex> controllingPlayer;
				controllingPlayer = new System.Collections.Generic.List<PlayerIndex>();
				controllingPlayer.Add(e.PlayerIndex);

				// Unhooks the Start and sign-in handlers before the state switch.
				Dispose();
				Core.StateManager.ChangeState(NextState, controllingPlayer);
			}
		}

		protected virtual void SignedIn(object sender, SignedInEventArgs e)
		{

		}

		protected virtual void SignedOut(object sender, SignedInEventArgs e)
		{

		}
		#endregion
	}
}
