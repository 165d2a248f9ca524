/*
 * Holds game states by name and runs the current state's Initialize, LoadContent, Update, Draw and
 * Debug calls. AddState registers states and makes the first one added current, and Initialize
 * switches to StartScene when it is set. Each ChangeState overload disposes the outgoing state,
 * unloads shared content, then initializes and loads the incoming one. Some overloads also call
 * LoadData or reset the controlling players.
 */
using System.Collections.Generic;
using Ultima.State;
using Ultima.Module;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace Ultima.Manager
{
	/// <summary>
	/// Classe responsabile della gestione degli stati
	/// </summary>
	public class StateManager
	{
		#region Member

		/// <summary>
		/// Keyed by each state's Name, so AddState throws on a duplicate name.
		/// </summary>
		Dictionary<string,Ultima.State.BaseState> stateList;
		public Ultima.State.BaseState CurrentState;

		/// <summary>
		/// Nome scena iniziale
		/// </summary>
		public string StartScene;
		  
		#endregion

		#region Constructors
		
		public StateManager()
		{
			StartScene = string.Empty;
			// A bare BaseState placeholder gives calls made before any AddState a target.
			CurrentState = new Ultima.State.BaseState();
			stateList = new Dictionary<string,Ultima.State.BaseState>();
		}

		#endregion

		#region Methods

		public void Initialize()
		{
			if (StartScene != string.Empty)
			{
				CurrentState = stateList[StartScene];
			}

			// When StartScene is empty, CurrentState is the first state added, or the placeholder
			// if no state was added.
			CurrentState.Initialize();
		}

		public void LoadContent()
		{
			CurrentState.LoadContent();
		}

		public void Update()
		{
			CurrentState.Update();
		}

		public void Draw()
		{
			CurrentState.Draw();
		}

		public void Debug()
		{
			// Any nonzero DebugType shows Debug, and a DebugType of 2 also shows AdditionalInfo.
			if (Core.DebugType != 0)
			{
				CurrentState.Debug();
			}

			if (Core.DebugType == 2)
			{
				CurrentState.AdditionalInfo();
			}
			
		}
		#endregion

		#region Properties
		//Setter ChangeState

		public void ChangeState(string nextState)
		{
			// The old name is captured before CurrentState is replaced. An unknown nextState
			// throws at the lookup below, before anything is disposed.
			string oldStateName = CurrentState.Name;
			
			CurrentState = stateList[nextState];
			stateList[oldStateName].Dispose();

			Core.CManagerUnload();
			CurrentState.Initialize();
			CurrentState.LoadContent();
		}

		public void ChangeState(string nextState,bool load)
		{
			string oldStateName = CurrentState.Name;
			
			CurrentState = stateList[nextState];
			stateList[oldStateName].Dispose();

			Core.CManagerUnload();
			CurrentState.Initialize();
			CurrentState.LoadContent();

			if (load)
			{
				// LoadData runs last, after the new state's content is loaded.
				CurrentState.LoadData();
			}
		}

		public void ChangeState(string nextState, List<PlayerIndex> controllingPlayer)
		{
			string oldStateName = CurrentState.Name;
			
			// Input players are replaced before the state lookup, so an unknown nextState still
			// leaves only the new players registered.
			Core.InputManager.RemoveAllPlayer();

			foreach(PlayerIndex item in controllingPlayer)
			{
				Core.InputManager.AddPlayer(item);
			}

			CurrentState = stateList[nextState];
			Core.CManagerUnload();

			stateList[oldStateName].Dispose();

			
			CurrentState.Initialize();
			CurrentState.LoadContent();
		}

		public void ChangeState(string nextState, bool load, List<PlayerIndex> controllingPlayer)
		{
			string oldStateName = CurrentState.Name;
			
			//logica di switch tra player controllers
			Core.InputManager.RemoveAllPlayer();

			foreach (PlayerIndex item in controllingPlayer)
			{
				Core.InputManager.AddPlayer(item);
			}

			CurrentState = stateList[nextState];
			Core.CManagerUnload();
			
			stateList[oldStateName].Dispose();
			
			CurrentState.Initialize();
			CurrentState.LoadContent();

			if (load)
			{
				CurrentState.LoadData();
			}
		}

		public void AddState(BaseState state)
		{
			stateList.Add(state.Name, state);

			if (stateList.Count == 1)
			{
				CurrentState = state;
			}
		}

		public void ChangeMenuScreen(string screenName)
		{
			// Valid only while the current state is a MenuScreen; otherwise the cast yields null
			// and the call throws.
			MenuScreen ms = this.CurrentState as MenuScreen;

			ms.ChangeMenu(screenName);
		}
		#endregion
	}
}
