/*
 * Runs a full-screen black fade as a small state machine. FadeIn, FadeOut and BlackScreen set a
 * start state, a target state and an alpha. Update then steps the state and writes the current
 * alpha into a 1x1 texture. Draw stretches that texture over the viewport with a black tint.
 * Initialize and LoadContent must run before any fade call, because the fade calls write to the
 * texture that LoadContent creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Ultima.Manager
{
	public class FadePanel
	{
		private Texture2D fadingTexture;

		private FadeState state;
		/// <summary>
		/// Target state that Update checks on each frame to choose the next state and to decide
		/// which completion event to raise.
		/// </summary>
		private FadeState	toReach;

		private FadeSpeed speed;
		private float speedCooef;

		/// <summary>
		/// Opacity runs from about 0 to 256. It is clamped to 0..255 whenever it is written to the
		/// texture.
		/// </summary>
		private float alpha;

		private bool  inOut;

		/// <summary>
		/// Both events are raised with a null sender and null args when a fade reaches its target
		/// and the panel returns to None.
		/// </summary>
		public EventHandler<EventArgs> FadedIn;
		public EventHandler<EventArgs> FadedOut;

		public FadePanel()
		{
			fadingTexture = null;
		}

		public void Initialize()
		{
			state = FadeState.None;
			toReach 	= FadeState.None;

			speed 		= FadeSpeed.Normal;
			inOut		= false;

			alpha		= 256.0f;
			speedCooef	= 0.1f;
		}

		public void LoadContent()
		{
			// Init the fading texture
			fadingTexture = new Texture2D(Core.SpriteBatch.GraphicsDevice, 1, 1);
			fadingTexture.SetData(
				new[] { new Color(256, 256, 256, 256) }
			);
		}

		public void Update()
		{
			if (state == FadeState.None)
				return;

			// FadeIn goes Black, then FadingIn, then Transparent, then None and raises FadedIn.
			// FadeOut goes Transparent, then FadingOut, then Black, then None and raises FadedOut.
			// Each step takes one Update call.
			switch (state) {
				case FadeState.Black:
					if (toReach == FadeState.Transparent)
						state = FadeState.FadingIn;
					if (toReach == FadeState.HoldBlack)
						state = FadeState.HoldBlack;
					if (toReach == FadeState.Black) {
						state = FadeState.None;
						if(FadedOut != null)
							FadedOut(null, null);
					}
					break;
				case FadeState.Transparent:
					if (toReach == FadeState.Transparent) {
						state = FadeState.None;
						if(FadedIn != null)
							FadedIn(null, null);
					}
					if (toReach == FadeState.Black)
						state = FadeState.FadingOut;
					break;
				case FadeState.FadingIn:
					// The step is proportional to frame time. At Normal (0.1 per ms) with 16 ms
					// frames, alpha drops by 1.6 per frame, so a full fade from 256 takes about
					// 2560 ms.
					alpha -= speedCooef * Core.GTime.ElapsedGameTime.Milliseconds;
					if (alpha <= 0)
						state = FadeState.Transparent;
					break;
				case FadeState.FadingOut:
					alpha += speedCooef * Core.GTime.ElapsedGameTime.Milliseconds;
					if (alpha >= 256)
						state = FadeState.Black;
					break;
				case FadeState.HoldBlack:
					break;
			}

			// The texture is rewritten on every frame while a fade is active, including while
			// holding black.
			fadingTexture.SetData(
				new[] { new Color(256, 256, 256, (byte)MathHelper.Clamp(alpha, 0, 255)) }
			);
		}

		public void Draw()
		{
			if (state == FadeState.None)
				return;

			// The tint multiplies the white texel, so the result is black with the texel's alpha
			// as opacity.
			Core.SpriteBatch.DrawFade(fadingTexture, Core.SpriteBatch.GraphicsDevice.Viewport.Bounds, Color.Black, false);
		}

		public void FadeIn(FadeSpeed speed)
		{
			alpha		= 256.0f;
			fadingTexture.SetData(new[] { new Color(256, 256, 256, 256) });

			state = FadeState.Black;
			toReach		= FadeState.Transparent;

			speedCheck(speed);
		}

		public void FadeOut(FadeSpeed speed)
		{
			alpha		= 0.0f;
			fadingTexture.SetData(new[] { new Color(256, 256, 256, 0) });

			state = FadeState.Transparent;
			toReach		= FadeState.Black;

			speedCheck(speed);
		}

		public void FadeAndHold()
		{
			
		}

		public void StopFade()
		{
			alpha		= 256.0f;
			fadingTexture.SetData(new[] { new Color(256, 256, 256, 256) });

			state = FadeState.None;
			toReach		= FadeState.None;
		}

		/// <summary>
		/// Holds an opaque overlay with no target to reach. Update leaves it in place until
		/// StopFade, FadeIn or FadeOut changes the state.
		/// </summary>
		public void BlackScreen()
		{
			alpha		= 256.0f;
			fadingTexture.SetData(new[] { new Color(256, 256, 256, 256) });

			state = FadeState.HoldBlack;
			toReach		= FadeState.HoldBlack;
		}

		/// <summary>
		/// Maps the enum to alpha units per millisecond. VeryFast (1.0) fades in about 256 ms. A
		/// value matching no case keeps the previous coefficient.
		/// </summary>
		private void speedCheck(FadeSpeed speed)
		{
			this.speed = speed;

			if (this.speed == FadeSpeed.VerySlow)
				speedCooef = 0.01f;
			if (this.speed == FadeSpeed.Slow)
				speedCooef = 0.05f;
			if (this.speed == FadeSpeed.Normal)
				speedCooef = 0.1f;
			if (this.speed == FadeSpeed.Fast)
				speedCooef = 0.5f;
			if (this.speed == FadeSpeed.VeryFast)
				speedCooef = 1.0f;
		}
	}
}
