using System;
using Ultima.Elements;


namespace Ultima.EArgs
{
	/// <summary>
	/// Oggetto parametro usato dagli eventi che richiedono cambio di animazioni
	/// </summary>
	public class AnimationArgs : EventArgs
	{
		/// <summary>
		/// Carries the character name and the strip to switch its animation to.
		/// </summary>
		public Strip Sprite;
		public string Character;

		public AnimationArgs(string character,Strip sprite) : base()
		{
			this.Sprite = sprite;
			this.Character = character;
		}
	}
}
