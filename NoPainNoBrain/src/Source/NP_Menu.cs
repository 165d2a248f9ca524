/*
 * Builds the title screen on top of the engine's menu screen. Initialize registers named button
 * lists, and the base class moves through them by currentMenu and currentSelected. Initialize also
 * builds the overlay sprites, the hero animation and the menu sounds. Choosing the first or fifth
 * main entry does not act at once. It plays the hero's disappear animation, sets pushed to lock
 * all input, and lets the hero rise off screen. Once the hero has left, Update passes the press to
 * the base handler, which runs the chosen button's scripts. In trial mode, X and Back open and
 * leave a buy screen, where A and B go to the marketplace or to messages after a
 * purchase-privilege check.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Ultima;
using static Ultima.Core;
using Ultima.Elements;
using Ultima.EArgs;




namespace NoPainNoBrain.Source
{
	class NP_Menu : Ultima.Module.MenuScreen
	{
		 #region Fields

        private Sprite option;
        private AnimSprite hero;
        private Sprite bg, fg;

        private Sprite htp;
        private Sprite credits;
        private Sprite buyGame;
        private Sprite buyScreen;
        private Sprite findUs;

        /// <summary>
        /// Set when a New Game or exit choice starts the hero animation; every input handler
        /// returns early while it is set, and only Initialize clears it.
        /// </summary>
        private bool pushed;
        /// <summary>
        /// Set once the rising hero passes y -25; together with pushed it lets Update finish the
        /// delayed button press.
        /// </summary>
        private bool ready;
        /// <summary>
        /// Set by the disappear strip's start-condition handler; from then on Update lifts the hero
        /// each frame.
        /// </summary>
        private bool movehero;
         
        #endregion


        #region Initialization


		public NP_Menu()
		{
            option = new Sprite("Options");
            htp = new Sprite("howtoplay");
            credits = new Sprite("credits");
            buyGame = new Sprite("pressXButton");
            buyScreen = new Sprite("BUYSCREEN");
            findUs = new Sprite("findUS");

            base.offset = new Vector2(0.0f, 20.0f);
		}

		public override void Initialize()
		{
            pushed = false;
            ready = false;
            movehero = false;
            
            htp.Transformation.Position = new Vector2(0.0f, 20.0f);
            credits.Transformation.Position = new Vector2(0.0f, 20.0f);
            buyScreen.Transformation.Position = new Vector2(0.0f, 20.0f);

            findUs.Transformation.Position = new Vector2(294.0f, 174.0f);

            bg = new Sprite("intro1");
            // Background and foreground are shifted 200 pixels left and drawn around the hero, so
            // the hero appears between the two layers.
            bg.Transformation.Position -= Vector2.UnitX * 200.0f;

            fg = new Sprite("intro2");
            fg.Transformation.Position -= Vector2.UnitX * 200.0f;

            GraphicsElement.Add(new Sprite("logomenu"));
            // Positions whichever element sits at index 0, which is this logo only when the list
            // was empty before the Add.
            GraphicsElement[0].Transformation.Position = new Vector2(25.0f, 31.0f);

            buyGame.Transformation.Position = new Vector2(176.0f, 35.0f);

			// Main
            List<Button> buttons = new List<Button>();


			// List order sets the selection index: NewGame 0, Options 1, Credits 2, HowToPlay 3,
			// BackToTheDashboard 4; OnButtonA tests indices 0 and 4, so reordering these buttons
			// changes which choices play the hero animation.
			Button button = new Button("NewGame");
            button.Transformation.Position = new Vector2(25.0f, 130.0f);
            button.Transformation.LayerDpth = 0.4f;
            button.ScriptList.Add(ScriptEngine.Get("ChangeState", "game"));
            // Scripts are added in order, so the state change to the game is listed before the
            // save.
            button.ScriptList.Add(ScriptEngine.Get("SaveGame", "NoPainNoBrain"));
			buttons.Add(button);

			button = new Button("Options");
            button.Transformation.Position = new Vector2(25.0f, 145.0f);
            button.Transformation.LayerDpth = 0.4f;
			button.ScriptList.Add(ScriptEngine.Get("ChangeScreen", "options"));
			buttons.Add(button);

            button = new Button("Credits");
            button.Transformation.Position = new Vector2(25.0f, 160.0f);
            button.Transformation.LayerDpth = 0.4f;
            button.ScriptList.Add(ScriptEngine.Get("ChangeScreen", "credits"));
            buttons.Add(button);

            button = new Button("HowToPlay");
            button.Transformation.Position = new Vector2(25.0f, 175.0f);
            button.Transformation.LayerDpth = 0.4f;
            button.ScriptList.Add(ScriptEngine.Get("ChangeScreen", "howtoplay"));
            buttons.Add(button);

            button = new Button("BackToTheDashboard");
            button.Transformation.Position = new Vector2(25.0f, 190.0f);
            button.Transformation.LayerDpth = 0.4f;
            button.ScriptList.Add(ScriptEngine.Get("ExitGame"));
            buttons.Add(button);

			this.MenuButtons.Add("main", buttons);

			// Options
			option = new Sprite("Options");
			option.Transformation.Position = new Vector2(25.0f, 130.0f);
			option.Transformation.Size = 12;
			buttons = new List<Button>();

			Slider slider = new Slider("Music");
            slider.Transformation.Position = new Vector2(25.0f, 145.0f);
            slider.BarOffset = new Vector2(150.0f, 0.0f);
            slider.Transformation.LayerDpth = 0.4f;
			buttons.Add(slider);

			slider = new Slider("Sfx");
            slider.Transformation.Position = new Vector2(25.0f, 160.0f);
            slider.BarOffset = new Vector2(150.0f, 0.0f);
            slider.Transformation.LayerDpth = 0.4f;
			buttons.Add(slider);

			// Index 2 of the options list; OnButtonA plays the back sound instead of the confirm
			// sound for this entry.
			button = new Button("Back");
            button.Transformation.Position = new Vector2(25.0f, 175.0f);
            button.Transformation.LayerDpth = 0.4f;
			button.ScriptList.Add(ScriptEngine.Get("ChangeScreen", "main"));
			buttons.Add(button);

            this.MenuButtons.Add("options", buttons);

            // Credits
            buttons = new List<Button>();
            // Each info screen gets one placeholder entry so the base menu has something selected;
            // leaving is done through OnButtonB.
            button = new Button("Empty");
            button.Transformation.Position = new Vector2(25.0f, 190.0f);
            button.Transformation.LayerDpth = 0.4f;
            buttons.Add(button);
            this.MenuButtons.Add("credits", buttons);

            // How To play
            buttons = new List<Button>();
            button = new Button("Empty");
            button.Transformation.Position = new Vector2(25.0f, 190.0f);
            button.Transformation.LayerDpth = 0.4f;
            buttons.Add(button);
            this.MenuButtons.Add("howtoplay", buttons);

            //Buy Screen
            buttons = new List<Button>();
            button = new Button("Empty");
            button.Transformation.Position = new Vector2(25.0f, 190.0f);
            button.Transformation.LayerDpth = 0.4f;
            buttons.Add(button);
            this.MenuButtons.Add("buyscreen", buttons);

			// Animation
			hero = new AnimSprite("hero");

			Strip idle = new Strip("idle");
			idle.Duration = new TimeSpan(0, 0, 0, 0, 100);
			idle.Size = 64;
			idle.RowIndex = 0;
			idle.FramesCount = 1;
			idle.Loop = true;
			idle.HoldLastFrame = true;

			hero.AddAnimation(idle.Name, idle);

			// Twelve frames at 80 ms; move is wired to the start condition (6) and change to the
			// end condition (11), and the last frame is held.
			Strip teleport_in = new Strip("disappear");
			teleport_in.Duration = new TimeSpan(0, 0, 0, 0, 80);
			teleport_in.Size = 64;
			teleport_in.RowIndex = 0;
			teleport_in.FramesCount = 12;
			teleport_in.Priority = 2;
			teleport_in.Loop = false;
			teleport_in.HoldLastFrame = true;
			teleport_in.StartCondition = 6;
			teleport_in.EndCondition = 11;

			// Removing each handler before adding it keeps a single subscription when Initialize
			// runs again.
			teleport_in.OnStartCondition -= move;
			teleport_in.OnStartCondition += move;
			teleport_in.OnEndCondition -= change;
			teleport_in.OnEndCondition += change;

			hero.AddAnimation(teleport_in.Name, teleport_in);

			hero.SetIdle("idle");

            hero.Transformation.Position = new Vector2(287.0f, 136.0f);
            hero.Transformation.Effects = SpriteEffects.FlipHorizontally;
			hero.Transformation.Size = 64;

            AudioManager.LoadSfx("menu_confirm");
            AudioManager.LoadSfx("menu_back");
            AudioManager.LoadSfx("menu_move");
            AudioManager.LoadSfx("menu_animation");

            // The X and Back handlers are wired only in trial mode, so the buy screen can be
            // reached only there; Dispose removes them either way.
            if (Guide.IsTrialMode)
            {
                InputManager.X_Pushed -= OnButtonX;
                InputManager.X_Pushed += OnButtonX;
                InputManager.Back_Pushed -= OnButtonBack;
                InputManager.Back_Pushed += OnButtonBack;
            }

			base.Initialize();
		}

		public override void LoadContent()
		{
			option.LoadContent();
			hero.LoadContent();

            credits.LoadContent();
            buyGame.LoadContent();
            htp.LoadContent();

            buyScreen.LoadContent();
            findUs.LoadContent();

            bg.LoadContent();
            fg.LoadContent();

			base.LoadContent();
		}

		public override void Dispose()
		{
			option.Dispose();

			// Unhooks the animation and input handlers added in Initialize.
			hero.Animations["disappear"].OnStartCondition -= move;
			hero.Animations["disappear"].OnEndCondition -= change;

            InputManager.X_Pushed -= OnButtonX;
            InputManager.Back_Pushed -= OnButtonBack;

			base.Dispose();
		}
		#endregion


		#region Update and Draw

		public override void Update()
		{
            if (this.currentMenu == "options")
                this.option.Update();

			hero.Update();

			if (movehero == true)
			{
				// The hero rises 0.2 pixels per millisecond; from y 136 to -25 is 161 pixels,
				// about 0.8 seconds.
				hero.Transformation.Position -= Vector2.UnitY * 0.2f * GTime.ElapsedGameTime.Milliseconds;

				if (hero.Transformation.Position.Y <= -25.0f)
					ready = true;
			}

			// Calls the base handler directly, skipping this class's pushed guard; it runs on
			// every Update while both flags stay set.
			if (ready == true && pushed == true)
				base.OnButtonA(null, null);

			base.Update();
		}

		public override void Draw()
		{
            bg.Draw();
            hero.Draw();
            fg.Draw();

			base.Draw();

            this.findUs.Draw();

            if (Guide.IsTrialMode)
                buyGame.Draw();

            if (this.currentMenu == "options")
                option.Draw();

            if (this.currentMenu == "credits")
                this.credits.Draw();

            if (this.currentMenu == "howtoplay")
                this.htp.Draw();

            if (this.currentMenu == "buyscreen")
                this.buyScreen.Draw();
		}
		#endregion


		#region Input Handling

		public override void OnButtonA(object sender, GPadArgs e)
		{
			// Block the multiple events if pushed
			if (pushed)
				return;


            #region FREE CONTENT CHECK

            // On the buy screen, the controller's signed-in gamer must be allowed to buy content;
            // otherwise the sign-in guide opens and the press goes no further. Nothing here runs
            // while the guide is already visible.
            if (this.currentMenu == "buyscreen")
            {
                if (!Guide.IsVisible)
                {
                    bool canPurchase = false;

                    for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                        if (Gamer.SignedInGamers[i].PlayerIndex == e.PlayerIndex)
                            if (Gamer.SignedInGamers[i].Privileges.AllowPurchaseContent)
                            {
                                canPurchase = true;
                                break;
                            }

                    if (!canPurchase)
                    {
                        Guide.ShowSignIn(1, true);
                        return;
                    }

                    Guide.ShowMarketplace(e.PlayerIndex);
                }
            }

            #endregion

            #region Audio
            if (this.currentMenu == "options" && this.currentSelected == 2)
                AudioManager.Play("menu_back", true);
            else
                AudioManager.Play("menu_confirm", true);
            #endregion

			// New Game and exit are held back until the hero has left; the base handler is called
			// later from Update, so the button scripts run after the animation.
			if (this.currentMenu == "main")
			{
				switch (this.currentSelected)
				{
					case 0:
					case 4:
                        {
					        hero.Play("disappear");
					        pushed = true;

                            this.UnHookEvent();
					        return;
                        }
				}
			}

			base.OnButtonA(sender, e);
		}

		public override void OnButtonB(object sender, GPadArgs e)
		{
			if (pushed)
				return;
			

            // On the buy screen B opens messages after the same privilege check and always
            // returns, so it never changes the screen.
            if (this.currentMenu == "buyscreen")
            {
                if (!Guide.IsVisible)
                {
                    bool canPurchase = false;

                    for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                        if (Gamer.SignedInGamers[i].PlayerIndex == e.PlayerIndex)
                            if (Gamer.SignedInGamers[i].Privileges.AllowPurchaseContent)
                            {
                                canPurchase = true;
                                break;
                            }

                    if (!canPurchase)
                    {
                        Guide.ShowSignIn(1, true);
                        return;
                    }

                    Guide.ShowMessages(e.PlayerIndex);
                }

                return;
            }

            // From the options, credits or how-to-play menus B returns to main; on main it does
            // nothing.
            if (this.currentMenu != "main")
                ScriptEngine.Run("ChangeScreen", "main");
		}

        public void OnButtonX(object sender, GPadArgs e)
        {
            if (pushed)
                return;

            // X opens the buy screen from any menu other than the buy screen itself.
            if (this.currentMenu != "buyscreen")
                ScriptEngine.Run("ChangeScreen", "buyscreen");
        }

        public void OnButtonBack(object sender, GPadArgs e)
        {
            if (pushed)
                return;

            // Back quits the game, but only from the buy screen.
            if (this.currentMenu == "buyscreen")
                Core.Game.Exit();
        }

        public override void OnDown(object sender, GPadArgs e)
        {
            // The move sound plays only when a lower entry exists; on the five-button main list
            // nothing sounds at index 4.
            if (this.currentSelected < this.MenuButtons[this.currentMenu].Count - 1)
                AudioManager.Play("menu_move", true);
            base.OnDown(sender, e);
        }

        public override void OnUp(object sender, GPadArgs e)
        {
            // Likewise no sound at index 0, where the selection cannot move up.
            if (this.currentSelected > 0)
                AudioManager.Play("menu_move", true);
            base.OnUp(sender, e);
        }
		#endregion


		#region Private Methods
        /// <summary>
        /// End-condition handler for the disappear strip; its body is empty, so reaching that point
        /// has no effect.
        /// </summary>
        private void change(object sender, AnimationArgs e)
		{

		}

		private void move(object sender, AnimationArgs e)
		{
			// Starts the hero's climb in Update and plays the animation sound.
			movehero = true;
            AudioManager.Play("menu_animation", true);
		}
		#endregion
	}
}
