/*
 * Base for menu states that keeps named lists of buttons and shows one list at a time. Directional
 * input moves a single selection through that list or adjusts the selected button. The A button
 * runs the selected button's script. Handlers attach in Initialize and detach in Dispose, and
 * scripts switch lists through ChangeMenu. Most handlers index MenuButtons[currentMenu] directly,
 * so currentMenu must name a list that has buttons.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima.Elements;
using Ultima.Manager;
using Ultima.State;

namespace Ultima.Module
{
	public class MenuScreen : BaseState
	{
		protected Vector2 offset;

		protected string currentMenu;
		/// <summary>
		/// Index into the current list. It is an unsigned value, so OnUp stops at zero rather than
		/// going below it.
		/// </summary>
		protected ushort currentSelected;

		// All the buttons available
		protected Dictionary<string, List<Ultima.Elements.Button>> MenuButtons;

		// Sprite color
		protected Color sColor;

		public MenuScreen()
		{
			Name = "menu";
			MenuButtons = new Dictionary<string, List<Ultima.Elements.Button>>();
			offset = Vector2.Zero;
		}

		public override void Initialize()
		{
			// This only switches lists if a "main" entry already exists; otherwise currentMenu
			// keeps its value.
			ChangeMenu("main");
			// Each handler is removed before it is added, so running Initialize again does not
			// subscribe it twice. Removing a handler that is not attached does nothing.
			Core.InputManager.DOWN_Pushed -= new EventHandler<EArgs.GPadArgs>(OnDown);
			Core.InputManager.UP_Pushed -= new EventHandler<EArgs.GPadArgs>(OnUp);
			Core.InputManager.A_Pushed -= new EventHandler<EArgs.GPadArgs>(OnButtonA);
			Core.InputManager.B_Pushed -= new EventHandler<EArgs.GPadArgs>(OnButtonB);

			Core.InputManager.DOWN_Pushed += new EventHandler<EArgs.GPadArgs>(OnDown);
			Core.InputManager.LEFT_Pushed -= new EventHandler<EArgs.GPadArgs>(OnLeft);
			Core.InputManager.LEFT_Pushed += new EventHandler<EArgs.GPadArgs>(OnLeft);
			Core.InputManager.RIGHT_Pushed -= new EventHandler<EArgs.GPadArgs>(OnRight);
			Core.InputManager.RIGHT_Pushed += new EventHandler<EArgs.GPadArgs>(OnRight);
			Core.InputManager.UP_Pushed += new EventHandler<EArgs.GPadArgs>(OnUp);
			Core.InputManager.A_Pushed += new EventHandler<EArgs.GPadArgs>(OnButtonA);
			Core.InputManager.B_Pushed += new EventHandler<EArgs.GPadArgs>(OnButtonB);
			
			base.Initialize();
		}

		public override void LoadContent()
		{
			foreach (Ultima.Elements.Sprite sprite in GraphicsElement)
				sprite.LoadContent();
			// Loads only the current list's buttons; other lists are loaded when ChangeMenu
			// selects them.
			foreach (Ultima.Elements.Button button in MenuButtons[currentMenu])
				button.LoadContent();
			base.LoadContent();
		}

		public override void Dispose()
		{
			// Buttons are unselected before the dictionary is cleared, so they carry no highlight
			// if they are reused.
			foreach (Ultima.Elements.Button b in MenuButtons[currentMenu]) {
				b.UnSelected();
			}
			
			MenuButtons.Clear();
			UnHookEvent();
			ChangeMenu("main");

			base.Dispose();
		}

		public virtual void UnHookEvent()
		{
			Core.InputManager.DOWN_Pushed -= new EventHandler<EArgs.GPadArgs>(OnDown);
			Core.InputManager.UP_Pushed -= new EventHandler<EArgs.GPadArgs>(OnUp);
			Core.InputManager.LEFT_Pushed -= new EventHandler<EArgs.GPadArgs>(OnLeft);
			Core.InputManager.RIGHT_Pushed -= new EventHandler<EArgs.GPadArgs>(OnRight);
			Core.InputManager.A_Pushed -= new EventHandler<EArgs.GPadArgs>(OnButtonA);
			Core.InputManager.B_Pushed -= new EventHandler<EArgs.GPadArgs>(OnButtonB);
		}

		public override void Update()
		{
			base.Update();
		}

		public override void Draw()
		{
			// Draw checks that the menu exists, unlike the input handlers, which assume it does.
			if (currentMenu == null || !MenuButtons.ContainsKey(currentMenu))
				return;

			foreach (Ultima.Elements.Sprite sprite in GraphicsElement)
				sprite.Draw();
			foreach (Ultima.Elements.Button button in MenuButtons[currentMenu])
				button.Draw();
		}

		public void ChangeMenu(string menuName)
		{
			if (MenuButtons.ContainsKey(menuName)) {
				currentMenu = menuName;
				// The selection resets to the first button; the list must not be empty, because
				// index 0 is then selected.
				currentSelected = 0;

				if (currentMenu != null) {
					// Every button is unselected before the first one is selected, so exactly one
					// button ends up highlighted.
					foreach (Ultima.Elements.Button b in MenuButtons[currentMenu]) {
						b.UnSelected();
					}
				}

				MenuButtons[currentMenu][0].Selected();
				foreach (Ultima.Elements.Sprite sprite in MenuButtons[currentMenu])
					sprite.LoadContent();
			}
		}

		public virtual void OnDown (object sender, EArgs.GPadArgs e)
		{
			// With 3 buttons, the selection moves from 0 to 1 to 2 and then stops, because 2
			// equals Count - 1.
			if (currentSelected < (MenuButtons[currentMenu].Count - 1)) {
				currentSelected++;
				foreach (Ultima.Elements.Button b in MenuButtons[currentMenu]) {
					b.UnSelected();
				}
				MenuButtons[currentMenu][currentSelected].Selected();
			}
		}

		public virtual void OnUp (object sender, EArgs.GPadArgs e)
		{
			if (currentSelected > 0) {
				currentSelected--;
				foreach (Ultima.Elements.Button b in MenuButtons[currentMenu]) {
					b.UnSelected();
				}
				MenuButtons [currentMenu] [currentSelected].Selected ();
			}
		}

		/// <summary>
		/// Left and right are forwarded to the selected button, letting it change its own value
		/// rather than the selection.
		/// </summary>
		public virtual void OnLeft (object sender, EArgs.GPadArgs e)
		{
			MenuButtons [currentMenu] [currentSelected].Decrease ();
		}

		public virtual void OnRight (object sender, EArgs.GPadArgs e)
		{
			MenuButtons [currentMenu] [currentSelected].Increase ();
		}

		public virtual void OnButtonA (object sender, EArgs.GPadArgs e)
		{
			MenuButtons[currentMenu][currentSelected].ExecuteScript();
		}

		/// <summary>
		/// Does nothing here; derived menus can override it to handle going back.
		/// </summary>
		public virtual void OnButtonB (object sender, EArgs.GPadArgs e)
		{
		}
	}
}
