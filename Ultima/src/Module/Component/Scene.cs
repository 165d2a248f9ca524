/*
 * Runs a timed cutscene as a state machine over SceneMoment. Update advances the timers and moves
 * between phases, Draw picks what to render for the current phase, and the shared fade panel's
 * callbacks handle the moves into and out of the fades. The sequence is a fade in, a pause on the
 * backgrounds, the dialog box, each dialog sprite in turn and a closing pause. It ends with a fade
 * out whose callback stops the music and raises Ended. Initialize and then LoadContent must run
 * before Update and Draw.
 */
using System;
using System.Collections.Generic;
using Ultima.Elements;
using Ultima.Manager;
using Microsoft.Xna.Framework.Graphics;

namespace Ultima.Module.Component
{
	public class Scene
	{
		#region Members

		protected SceneMoment moment;
		protected string name;

		/// <summary>
		/// Index into Dialogs of the text shown during the Dialog phase.
		/// </summary>
		protected int dialogIndex;

		/// <summary>
		/// Timer e CurrentTime per eventi temporizzati all'interno della scena
		/// </summary>
		protected TimeSpan timer, currentTime;

		//elementi della scena. E' poi lo stato a gestirne lo sviluppo.
		//sfondo dietro dialogo
		protected List<Sprite> BackGrounds;
		//sfondo dialogo
		protected Sprite DialogBackGround;

		/// <summary>
		/// Sprite contenente il testo del dialogo
		/// </summary>
		protected List<Sprite> Dialogs;

		//Stato della scena
		public bool IsActive;
		/// <summary>
		/// Raised once by onFadeOut, with null sender and arguments, when the scene finishes.
		/// </summary>
		public EventHandler<EventArgs> Ended;

		#endregion

		#region Constructor

		public Scene(string name, int dialogNumber)
		{
			this.name = name;
			// Starts null, so DialogBackGround must be assigned before LoadContent, which calls
			// into it.
			this.DialogBackGround = null;
			this.BackGrounds = new List<Sprite>();
			this.Dialogs = new List<Sprite>();
		}
		#endregion

		#region Methods


		public virtual void Initialize()
		{
			this.moment = SceneMoment.NotStarted;
			this.dialogIndex = 0;
			this.IsActive = true;
			this.timer = TimeSpan.FromMilliseconds(2000);
			this.currentTime = TimeSpan.Zero;

			// Each handler is removed before being added so it is registered once per run.
			Core.FadePanel.FadedIn -= onFadeIn;
			Core.FadePanel.FadedIn += onFadeIn;

			Core.FadePanel.FadedOut -= onFadeOut;
			Core.FadePanel.FadedOut += onFadeOut;
		}

		public virtual void LoadContent()
		{
			DialogBackGround.LoadContent();

			foreach (Sprite BackGround in BackGrounds)
			{
				BackGround.LoadContent();
			}

			foreach (Sprite Dialog in Dialogs)
			{
				Dialog.LoadContent();
			}

			// Loaded here because the NotStarted step of Update plays it.
			Core.AudioManager.LoadMusic("intro");
			this.moment = SceneMoment.NotStarted;
		}

		public virtual void Update()
		{
			switch (this.moment)
			{
				case SceneMoment.NotStarted:

					// The FadeIn phase has no Update case, so the scene waits there until onFadeIn
					// moves it to Loaded.
					Core.FadePanel.FadeIn(FadeSpeed.Normal);
					this.moment = SceneMoment.FadeIn;

					Core.AudioManager.Play("intro");
					break;

				//Stato comunicato dal CallBack di fine fade
				case SceneMoment.Loaded:
					// Each timed phase resets currentTime to zero when it expires, dropping any
					// overshoot. From Loaded the phases last 2000 ms, 2000 ms with the dialog box,
					// 4000 ms per dialog, 2000 ms, then 3000 ms before the fade out. With 3
					// dialogs that is 2000 + 2000 + 12000 + 2000 + 3000 = 21000 ms.
					this.currentTime += Core.GTime.ElapsedGameTime;

					if (this.currentTime >= timer)
					{
						this.currentTime = TimeSpan.Zero;
						this.timer = TimeSpan.FromMilliseconds(2000);
						this.moment = SceneMoment.PrepareDialog;
					}
					break;
				case SceneMoment.PrepareDialog:
					this.currentTime += Core.GTime.ElapsedGameTime;

					if (this.currentTime >= timer)
					{
						this.currentTime = TimeSpan.Zero;
						this.timer = TimeSpan.FromMilliseconds(4000);
						this.moment = SceneMoment.Dialog;
					}
					break;
				case SceneMoment.Dialog:
					this.currentTime += Core.GTime.ElapsedGameTime;

					if (this.currentTime >= timer)
					{
						this.currentTime = TimeSpan.Zero;

						//cambio le dialog
						if (dialogIndex < this.Dialogs.Count - 1)
						{
							dialogIndex++;
						}
						else
						{
							this.moment = SceneMoment.EndDialog;
							

							this.currentTime = TimeSpan.Zero;
							this.timer = TimeSpan.FromMilliseconds(2000);
						}
					}

					break;

				case SceneMoment.EndDialog:
					this.currentTime += Core.GTime.ElapsedGameTime;

					if (this.currentTime >= timer)
					{
						this.currentTime = TimeSpan.Zero;
						this.timer = TimeSpan.FromMilliseconds(3000);
						this.moment = SceneMoment.Ended;
					}

					break;

				case SceneMoment.Ended:
					this.currentTime += Core.GTime.ElapsedGameTime;

					if (this.currentTime >= timer)
					{
						this.currentTime = TimeSpan.Zero;
						this.timer = TimeSpan.FromMilliseconds(3000);
						Core.FadePanel.FadeOut(FadeSpeed.Normal);
						// SceneEnded has no Update case, so the scene stays there until onFadeOut
						// runs.
						this.moment = SceneMoment.SceneEnded;
					}
					break;

					
			}
		}

		public virtual void Draw()
		{
			// NotStarted has no case, so nothing is drawn before the fade begins.
			switch (this.moment)
			{
				//frame di fade in
				case SceneMoment.FadeIn:
					foreach (Sprite BackGround in BackGrounds)
					{
						BackGround.Draw();
					}
					break;

				case SceneMoment.Loaded:					
					//mostra le le BackGround
					foreach (Sprite BackGround in BackGrounds)
					{
						BackGround.Draw();
					}
					break;

				case SceneMoment.PrepareDialog:
					//mostra il Dialogbox + Le BackGround
					foreach (Sprite BackGround in BackGrounds)
					{
						BackGround.Draw();
					}

					DialogBackGround.Draw();
					break;

				case SceneMoment.Dialog:
					//mostra il Dialogbox + Le BackGround
					foreach (Sprite BackGround in BackGrounds)
					{
						BackGround.Draw();
					}
					DialogBackGround.Draw();

					// This draws the current dialog text, so the Dialog phase needs at least one
					// entry in Dialogs.
					Dialogs[dialogIndex].Draw();
					break;

				case SceneMoment.EndDialog:
					//mostra il Dialogbox + Le BackGround
					foreach (Sprite BackGround in BackGrounds)
					{
						BackGround.Draw();
					}

					DialogBackGround.Draw();
					break;
				case SceneMoment.Ended:
					foreach (Sprite BackGround in BackGrounds)
					{
						BackGround.Draw();
					}

					DialogBackGround.Draw();
					break;

				case SceneMoment.SceneEnded:
					foreach (Sprite BackGround in BackGrounds)
					{
						BackGround.Draw();
					}
					break;
			}
		}

		#endregion

		#region EventsMethods

		private void onFadeIn(object sender, EventArgs e)
		{
			this.moment = SceneMoment.Loaded;
		}


		protected void onFadeOut(object sender, EventArgs e)
		{
			// The guard makes a later or repeated fade-out callback do nothing once the scene has
			// ended.
			if (!IsActive)
				return;

			Core.FadePanel.StopFade();
			Core.AudioManager.Stop();
			IsActive = false;
			// Initialize hooks the fade handlers again for the next run of the scene.
			Core.FadePanel.FadedIn -= onFadeIn;
			Core.FadePanel.FadedOut -= onFadeOut;

			if(Ended != null)
			{
				Ended.Invoke(null,null);
			}
		}
		#endregion


		#region Sistemazione Dialog
		public virtual void EndScene()
		{
			
		}
		#endregion
	}
}
