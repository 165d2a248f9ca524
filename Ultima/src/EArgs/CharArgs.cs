/*
 * Event data carrying the PlayerChar that a character event concerns.
 */
using System;
using Microsoft.Xna.Framework;
using Ultima.Characters;

namespace Ultima.EArgs
{
	public class CharArgs : EventArgs
	{
		public PlayerChar Character;

		public CharArgs(PlayerChar character) : base()
		{
			this.Character = character;
		}
	}
}
