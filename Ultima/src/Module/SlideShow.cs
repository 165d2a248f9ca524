/*
 * A state that shows one full-screen image between fades and then hands over to NextState.
 * LoadContent starts a fade in, the FadedIn callback starts the fade out, and the FadedOut
 * callback changes state. When the slideshow is skippable, pressing Start changes state at once.
 */
#region Usings

using System;
using Ultima.EArgs;
using Ultima.Elements;
using Ultima.Manager;
using Ultima.State;
#endregion

namespace Ultima.Module
{
	public class SlideShow : BaseState
	{
		#region Members

		TimeSpan duration;
		TimeSpan currentTime;
		bool skippable;
		#endregion

		#region Constructors

		public SlideShow(string name,bool skippable)
		{
			this.Name = name;
			this.skippable = skippable;
			this.NextState = "start_screen";
			this.duration = new TimeSpan(0,0,0,1);
			this.currentTime = TimeSpan.Zero;
		}

		//Uso repress
		public SlideShow(string name, string nextState, bool skippable)
		{
			this.Name = name;
			this.NextState = nextState;
			this.skippable = skippable;
			this.duration = new TimeSpan(0, 0, 0, 1);
			this.currentTime = TimeSpan.Zero;
		}

		//default
		public SlideShow()
		{
			this.Name = "intro";
			this.NextState = "start_screen";
			this.skippable = true;
			this.duration = new TimeSpan(0, 0, 0, 1);
			this.currentTime = TimeSpan.Zero;
		}
		#endregion

		#region Methods

		#region Initialize,Dispose
		public override void Initialize()
		{
			string sourceName;

			// The state named intro takes its image from the asset Ultima, and any other name is
			// used as the asset name.
			if(this.Name == "intro")
			{
				sourceName = "Ultima";
			}
			else
			{
				sourceName = this.Name;
			}

			Sprite slide = new Sprite(sourceName); 
			slide.Transformation.IsFullScreen = true;
			GraphicsElement.Add(slide);

			if (skippable)
			{
				Core.InputManager.Start_Pushed -= OnStartButton;
				Core.InputManager.Start_Pushed += OnStartButton;
			}

			// Handlers are removed before being added so a repeated Initialize registers them
			// once.
			Core.FadePanel.FadedIn -= FadeIn;
			Core.FadePanel.FadedIn += FadeIn;

			Core.FadePanel.FadedOut -= FadeOut;
			Core.FadePanel.FadedOut += FadeOut;

			base.Initialize();
		}

		public override void LoadContent()
		{
			Core.FadePanel.FadeIn(FadeSpeed.Normal);
			base.LoadContent();
		}

		public override void Dispose()
		{
			// Unhooking keeps this state from reacting to later Start presses or fades after it
			// has been left.
			Core.InputManager.Start_Pushed -= OnStartButton;
			Core.FadePanel.FadedIn -= FadeIn;
			Core.FadePanel.FadedOut -= FadeOut;
			base.Dispose();
		}
		#endregion

		#region Update,Draw
		public override void Update()
		{
			base.Update();
		}

		public override void Draw()
		{
			// The foreach casts every element to Sprite, so GraphicsElement must hold only sprites
			// here.
			foreach (Sprite slide in GraphicsElement)
			{
				slide.Draw();
			}
		}
		#endregion
		#endregion

		#region EventsMethods
		public virtual void OnStartButton(object sender, GPadArgs e)
		{
			// The fade in progress is halted before the state switch.
			Core.FadePanel.StopFade();

			if(skippable)
				Core.StateManager.ChangeState(this.NextState);
		}


		public void FadeIn(object sender,EventArgs e)
		{
			// Reaching full fade-in starts the fade out at once, so the slide stays on screen only
			// for the two fades.
			Core.FadePanel.FadeOut(FadeSpeed.Normal);
		}

		public void FadeOut(object sender, EventArgs e)
		{
			Core.StateManager.ChangeState(this.NextState);
		}
		#endregion
	}
}
