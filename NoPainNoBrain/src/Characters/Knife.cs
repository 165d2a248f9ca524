/*
 * Drives a thrown knife through three states. ReadyToGo keeps it idle and hidden. Thrown moves and
 * spins it on each Update and draws the knife sprite. OnWall freezes it and draws a separate,
 * unrotated wall sprite. Initialize builds the wall sprite, and its LoadContent has to run before
 * Draw can show it.
 */
#region

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static Ultima.Core;
using Ultima.Elements;

#endregion

namespace NoPainNoBrain.Characters
{
    public class Knife : Sprite
    {
        #region Public Vars

        public KnifeStatus Status;
        public bool Collide;

        #endregion

        #region Private Vars

        private TimeSpan rotationTime;
        private TimeSpan currentTime;
        private Sprite wallKnife;

        #endregion

        #region C:tors

        public Knife() : base("knife")
        {
            Transformation.LayerDpth = 3f;
        }

        #endregion

        #region IGameElement

        public override void Initialize()
        {
            Status = KnifeStatus.ReadyToGo;
            // Second sprite that is shown once the knife sticks; it takes over the knife's
            // transform when the wall is reached.
            wallKnife = new Sprite("wallKnife");
            Transformation.Origin = new Vector2(11f, 11f);
            Transformation.BoundSize = new Vector2(22, 22);
            Transformation.BoundOffset = Vector2.Zero;
            rotationTime = TimeSpan.Zero;
            currentTime = TimeSpan.Zero;
            Collide = false;
            wallKnife.Transformation.Origin = new Vector2(11f, 11f);
            wallKnife.Initialize();

            base.Initialize();
        }

        public override void LoadContent()
        {
            wallKnife.LoadContent();
            base.LoadContent();
        }

        public override void Draw()
        {
            if (Status == KnifeStatus.Thrown)
            {
                base.Draw();
            }

            if (Status == KnifeStatus.OnWall)
            {
                wallKnife.Draw();
            }
        }

        public override void Update()
        {
            // Only the Thrown state moves the knife; the other states also skip base.Update.
            if (Status == KnifeStatus.ReadyToGo || Status == KnifeStatus.OnWall)
            {
                return;
            }

            float rotationSpeed = 45;
            // Speed is 0.15 pixels per millisecond, so a frame whose ElapsedGameTime has a
            // Milliseconds component of 16 moves the knife 2.4 pixels.
            var move = new Vector2(0.15f, 0.00f);

            // Any flip mirrors both travel and spin, so a flipped knife moves toward negative X.
            if (Transformation.Effects != SpriteEffects.None)
            {
                move *= new Vector2(-1, 1);
                rotationSpeed *= -1;
            }

            Transformation.Position += move * GTime.ElapsedGameTime.Milliseconds;

            currentTime += GTime.ElapsedGameTime;

            // Spin goes in steps: one 45 increment per 20 ms window, and the timer resets to zero,
            // so any time past 20 ms is dropped.
            if (currentTime >= TimeSpan.FromMilliseconds(20))
            {
                Transformation.Rotation += rotationSpeed;
                currentTime = TimeSpan.Zero;
            }

            // The knife sticks only at the edge it is heading toward: below 0 when flipped, past
            // 626 when unflipped.
            if ((Transformation.Position.X < 0 && Transformation.Effects == SpriteEffects.FlipHorizontally) || (Transformation.Position.X > 626 && Transformation.Effects == SpriteEffects.None))
            {
                wallKnife.Transformation = Transformation;
                // The wall sprite is drawn without the spin the flying knife had.
                wallKnife.Transformation.Rotation = 0;
                Status = KnifeStatus.OnWall;
            }

            base.Update();
        }

        public void Debug()
        {
            Ultima.Core.SpriteBatch.DrawRect(Transformation.CollisionRect, Color.Red, true);
        }

        #endregion
    }
}
