/*
 * Event data carrying the EnemyChar that an enemy event concerns.
 */
using System;
using Microsoft.Xna.Framework;
using Ultima.Characters;

namespace Ultima.EArgs
{
	public class EnemArgs:EventArgs 
	{
		public EnemyChar Character;

		public EnemArgs(EnemyChar character) : base()
		{
			this.Character = character;
		}
	}
}
