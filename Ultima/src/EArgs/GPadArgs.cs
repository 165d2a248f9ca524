/*
 * Event data naming which gamepad PlayerIndex raised an input event.
 */
using System;
using Microsoft.Xna.Framework;

namespace Ultima.EArgs
{
	public class GPadArgs:EventArgs 
	{
		public PlayerIndex PlayerIndex;

		public GPadArgs(PlayerIndex pIndex) : base()
		{
			this.PlayerIndex = pIndex;
		}
	}
}
