/*
 * Moves an axe sprite sideways while spinning it, but only once Status has left ReadyToGo. In that
 * status, Update and Draw both return early. Facing comes from Transformation.Effects: any flip
 * sends the axe left and reverses the spin. Initialize resets status, collision bounds and timers
 * so the axe can be reused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima.Elements;
using static Ultima.Core;

namespace NoPainNoBrain.Characters
{
    public class Axe : Sprite
    {
        public AxeStatus Status;
        public bool Collide;

        /// <summary>
        /// Update adds elapsed time here. Each time it reaches 20 ms the rotation steps by 45 and
        /// the counter restarts at zero, dropping any leftover time.
        /// </summary>
        private TimeSpan rotationTime;
        private TimeSpan currentTime;

        public Axe()
            : base("axe")
        {
            Transformation.LayerDpth = 3.0f;
        }

        public override void Initialize()
        {
            Status = AxeStatus.ReadyToGo;
            Transformation.Origin = new Vector2(32, 32);
            Transformation.BoundSize = new Vector2(32, 32);
            Transformation.BoundOffset = new Vector2(16, 16);
            rotationTime = TimeSpan.Zero;
            currentTime = TimeSpan.Zero;
            Collide = false;

            base.Initialize();
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Draw()
        {
            if (Status == AxeStatus.ReadyToGo)
                return;

            base.Draw();
        }

        public override void Update()
        {
            if (Status == AxeStatus.ReadyToGo)
                return;

            float rot = 45.0f;
            Vector2 speed = new Vector2(.15f, 0);

            if (Transformation.Effects != SpriteEffects.None)
            {
                speed *= new Vector2(-1, 1);
                rot *= -1;
            }

            // Speed is 0.15 px per ms of the frame's Milliseconds component, so a 16 ms frame
            // moves the axe 2.4 px.
            Transformation.Position += speed * GTime.ElapsedGameTime.Milliseconds;

            currentTime += GTime.ElapsedGameTime;

            if (currentTime >= TimeSpan.FromMilliseconds(20.0f))
            {
                Transformation.Rotation += rot;
                currentTime = TimeSpan.Zero;
            }

            base.Update();
        }

        public void Debug()
        {
            Ultima.Core.SpriteBatch.DrawRect(Transformation.CollisionRect, Color.Red, true);
        }
    }
}
