/*
 * A menu of buttons drawn over an optional background sprite and driven by gamepad events while it
 * is active. Toggle subscribes or unsubscribes the input handlers, and on activation it highlights
 * the first button. Up and Down move the selection index within the list, Left and Right adjust
 * the selected button, and A runs its script. Initialize and LoadContent must run before Update
 * and Draw, which pass each call on to the background and every button.
 */
#region Usings
using System.Collections.Generic;
using Ultima.EArgs;
using Ultima.Elements;
#endregion


namespace Ultima.Module.Component
{
	public class Osd
	{
		#region Members
		public bool IsActive;

		protected List<Button> buttons;
		protected Sprite backGround;
		/// <summary>
		/// Index into buttons of the highlighted entry, reset to 0 by Initialize.
		/// </summary>
		protected int currentSelected;
		#endregion

		#region Constructors
		public Osd()
		{
			buttons = new List<Button>();
			backGround = null;
		}

		public Osd(string bgName)
		{
			buttons = new List<Button>();
			backGround = new Sprite(bgName);
		}
		#endregion

		#region Methods

		#region Initialize, Dispose
		public virtual void Initialize()
		{
			currentSelected = 0;
			
			if (backGround != null)
			{
				backGround.Initialize();
				// The background and the buttons get different layer depths, 0.2 and 0.1.
				backGround.Transformation.LayerDpth = 0.2f;
			}

			foreach(Button picture in buttons)
			{
				picture.Initialize();
				picture.Transformation.LayerDpth = 0.1f;
			}


		}

		public virtual void LoadContent()
		{
			if(backGround != null)
			{
				backGround.LoadContent();
			}

			foreach (Button picture in buttons)
			{
				picture.LoadContent();
			}
		}

		
		public virtual void Dispose()
		{

		}
		#endregion

		#region Update,Draw

		public virtual void Update()
		{
			if (backGround != null)
			{
				backGround.Update();
			}

			foreach (Button picture in buttons)
			{
				picture.Update();
			}

		}


		public virtual void Draw()
		{
			if (backGround != null)
			{
				backGround.Draw();
			}

			foreach (Button picture in buttons)
			{
				picture.Draw();
			}

		}

		#endregion

		#region Toggle
		public virtual void Toggle()
		{
			if (IsActive)
			{
				IsActive = false;

				Core.InputManager.DOWN_Pushed -= OnDown;
				Core.InputManager.UP_Pushed -= OnUp;
				Core.InputManager.LEFT_Pushed -= OnLeft;
				Core.InputManager.RIGHT_Pushed -= OnRight;
				Core.InputManager.A_Pushed -= OnButtonA;
			}
			else
			{
				IsActive = true;
				// Removing before adding keeps each handler registered once across repeated
				// activations.
				Core.InputManager.DOWN_Pushed -= OnDown;
				Core.InputManager.UP_Pushed -= OnUp;
				Core.InputManager.LEFT_Pushed -= OnLeft;
				Core.InputManager.RIGHT_Pushed -= OnRight;
				Core.InputManager.A_Pushed -= OnButtonA;

				Core.InputManager.DOWN_Pushed += OnDown;
				Core.InputManager.UP_Pushed += OnUp;
				Core.InputManager.LEFT_Pushed += OnLeft;
				Core.InputManager.RIGHT_Pushed += OnRight;
				Core.InputManager.A_Pushed += OnButtonA;

				
				foreach(Button button in buttons)
				{
					button.UnSelected();
				}

				// Activation needs at least one button, because an empty list throws here.
				buttons[0].Selected();
			}
		}
		#endregion
		#endregion

		#region Events
		public virtual void OnDown(object sender, GPadArgs e)
		{
			// The selection stops at the last entry: with 3 buttons, index 2 stays 2.
			if (currentSelected < buttons.Count - 1)
			{
				currentSelected++;

				foreach (Button button in buttons)
				{
					button.UnSelected();
				}

				buttons[currentSelected].Selected();
			}
		}

		public virtual void OnUp(object sender, GPadArgs e)
		{
			// The selection stops at the first entry, so index 0 stays 0.
			if (currentSelected > 0)
			{
				currentSelected--;

				foreach (Button button in buttons)
				{
					button.UnSelected();
				}

				buttons[currentSelected].Selected();
			}
		}

		public virtual void OnLeft(object sender, GPadArgs e)
		{
			// Left, Right and A act on the entry at currentSelected, which the Up and Down
			// handlers keep in range.
			buttons[currentSelected].Decrease();
		}
		public virtual void OnRight(object sender, GPadArgs e)
		{
			buttons[currentSelected].Increase();

		}

		public virtual void OnButtonA(object sender, GPadArgs e)
		{
			buttons[currentSelected].ExecuteScript();
		}
		#endregion
	}

}
