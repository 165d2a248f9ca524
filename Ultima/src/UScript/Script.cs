/*
 * Defines actions that menu buttons can run. Each action parses its argument string into tokens
 * and acts through the shared Core state manager or game when Run is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ultima.Module;

namespace Ultima.UScript
{
	public class Script
	{
		protected List<string> args;

		public Script(string parseArgs)
		{
			// The argument string is split on '%' and spaces, and empty pieces are dropped; for
			// example "%options% reset" gives ["options", "reset"], and an empty string gives an
			// empty list.
			args = parseArgs.Split(new char[] { '%', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		public virtual void Run()
		{

		}
	}

	public class ExitGame : Script
	{
		public ExitGame() : base(string.Empty)
		{

		}

		public override void Run()
		{
			Ultima.Core.Game.Exit();
		}
	}
	
	public class ChangeState : Script
	{
		public ChangeState(string nextState) : base(nextState)
		{
			
		}

		public override void Run()
		{
			// Any second token chooses the two-argument overload with true, whatever that token
			// says. A lone token such as "options" uses the one-argument call.
			if(args.Count >= 2)
				Core.StateManager.ChangeState(args[0], true);
			else
				Core.StateManager.ChangeState(args[0]);
		}
	}

	public class ChangeGame : Script
	{
		public ChangeGame(string loadMode) : base(loadMode)
		{

		}

		public override void Run()
		{
			// The parsed argument is ignored; the call always switches to the "game" state with
			// true.
			Core.StateManager.ChangeState("game", true);
		}
	}
	
	public class ChangeScreen : Script
	{
		public ChangeScreen(string nextScreen) : base(nextScreen)
		{
			
		}

		public override void Run()
		{
			// The `as` cast yields null when the current state is not a MenuScreen.
			MenuScreen ms = Core.StateManager.CurrentState as MenuScreen;
			ms.ChangeMenu(args[0]);
		}
	}

	public class LoadGame : Script
	{
		public LoadGame(string gameName) : base(gameName)
		{

		}

		public override void Run()
		{

		}
	}

	public class SaveGame : Script
	{
		public SaveGame(string gameName) : base(gameName)
		{

		}

		public override void Run()
		{

		}
	}

	public class ToggleOsd : Script
	{
		public ToggleOsd() : base(string.Empty)
		{

		}

		public override void Run()
		{
			GamePlay2D gp = Core.StateManager.CurrentState as GamePlay2D;
			// Calls the gameplay state's start handler with a null sender and null args, as an
			// input event would.
			gp.OnStart(null, null);
		}
	}
}
