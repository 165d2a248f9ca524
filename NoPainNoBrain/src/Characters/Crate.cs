/*
 * Runs a thrown crate as a small state machine that moves one step per frame. The crate hides in
 * ReadyToGo, then flies in an arc while Unbroken. It is knocked back horizontally in BackToHim if
 * it touches the controlling player's active rectangle. On reaching the ground it passes through
 * Particle for one frame and then falls apart as two halves in Broken. Update scales every
 * velocity by the elapsed milliseconds. Draw chooses the sprites and the flattened ground shadows
 * by the same status. Force must be set from outside, because Update rebuilds the horizontal speed
 * from it on every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Ultima.Characters;
using Ultima.Elements;

using System;

namespace NoPainNoBrain.Characters
{
    using static Ultima.Core;

    public class Crate : Sprite
    {
        /// <summary>
        /// Current phase; Update moves it through Unbroken, Particle, Broken and back to ReadyToGo,
        /// or Unbroken, BackToHim and ReadyToGo, but something outside this class must switch it
        /// out of ReadyToGo.
        /// </summary>
        public CrateStatus Status;
        /// <summary>
        /// Multiplier for the horizontal speed: Update sets speed to 0.25 times Force at the start
        /// of every frame, so Force 2 gives 0.5 pixels per millisecond before that frame's drag.
        /// </summary>
        public float Force;
        public bool Collide;
        /// <summary>
        /// Vertical velocity in pixels per millisecond, not an acceleration; it starts negative
        /// (upward) and each frame adds to it, so the path bends downward.
        /// </summary>
        public float gravity;

        private float speed;
        private Sprite leftPart;
        private Sprite rightPart;
        /// <summary>
        /// Accumulates elapsed time so the spin in Broken and BackToHim steps once per 100 ms
        /// instead of once per frame.
        /// </summary>
        private TimeSpan rotationTime;
        private TimeSpan currentTime;

        public Crate()
            : base("crate")
        {
            // The halves are created here so that Initialize and LoadContent can forward to them;
            // they are drawn only in the Broken phase.
            leftPart = new Sprite("leftCrate");
            rightPart = new Sprite("rightCrate");
        }

        public override void Initialize()
        {
            leftPart.Initialize();
            rightPart.Initialize();

            Status = CrateStatus.ReadyToGo;
            this.gravity = -0.15f;
            this.speed = 0.25f;
            
            // Transformations
            this.Transformation.Origin = new Vector2(16.0f, 16.0f);
            // The halves share the crate's origin, so they start centred on the crate and spin
            // about the same point.
            this.leftPart.Transformation.Origin = this.Transformation.Origin;
            this.rightPart.Transformation.Origin = this.Transformation.Origin;
            // A 16 by 16 collision box offset by 8, smaller than the 32 by 32 area implied by the
            // origin of 16,16; this box is what Update tests against the player.
            this.Transformation.BoundSize = new Vector2(16.0f, 16.0f);
            this.Transformation.BoundOffset = new Vector2(8.0f, 8.0f);

            // Other
            this.rotationTime = TimeSpan.Zero;
            this.currentTime = TimeSpan.Zero;
            this.Collide = false;

            base.Initialize();
        }

        public override void LoadContent()
        {
            leftPart.LoadContent();
            rightPart.LoadContent();

            base.LoadContent();
        }

        public override void Draw()
        {
            // Nothing is drawn in ReadyToGo or Particle, so the one Particle frame is invisible
            // before the halves appear.
            switch (this.Status)
            {
                case CrateStatus.ReadyToGo:
                    {
                        break;
                    }
                case CrateStatus.Unbroken:
                    {
                        // The shadow is the crate texture squashed to a tenth of its height,
                        // tinted dark blue and flipped, pinned at y 159 so it follows only the
                        // crate's X while the crate rises and falls.
                        base.Draw();
                        // Draw the Shadow
                        SpriteBatch.Draw(this.texture, new Vector2(this.Transformation.Position.X, 159f), null,
                            Color.DarkBlue, 0.0f,
                            this.Transformation.Origin, new Vector2(1.0f, .1f),
                            this.Transformation.Effects ^ SpriteEffects.FlipVertically,
                            8.0f);
                        break;
                    }
                case CrateStatus.Broken:
                    {
                        leftPart.Draw();
                        rightPart.Draw();

                        // Each half gets its own shadow at its own X; both use the crate's Effects
                        // so that they mirror the same way as the whole crate.
                        SpriteBatch.Draw(rightPart.texture, new Vector2(this.rightPart.Transformation.Position.X, 159f), null,
                           Color.DarkBlue, 0.0f,
                           this.rightPart.Transformation.Origin, new Vector2(1.0f, .1f),
                           this.Transformation.Effects ^ SpriteEffects.FlipVertically,
                           8.0f);
                        SpriteBatch.Draw(leftPart.texture, new Vector2(this.leftPart.Transformation.Position.X, 159f), null,
                           Color.DarkBlue, 0.0f,
                           this.leftPart.Transformation.Origin, new Vector2(1.0f, .1f),
                           this.Transformation.Effects ^ SpriteEffects.FlipVertically,
                           8.0f);
                        break;
                    }
                case CrateStatus.BackToHim:
                    {
                        base.Draw();
                        // Draw the Shadow
                        SpriteBatch.Draw(this.texture, new Vector2(this.Transformation.Position.X, 159f), null,
                            Color.DarkBlue, 0.0f,
                            this.Transformation.Origin, new Vector2(1.0f, .1f),
                            this.Transformation.Effects ^ SpriteEffects.FlipVertically,
                            8.0f);
                        break;
                    }
                case CrateStatus.Particle:
                    {
                        break;
                    }

            }
        }

        public override void Update()
        {
            // Looks up the player under the first controlling-input slot; the Unbroken collision
            // test below uses this player.
            PlayerChar player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];
            // Resetting speed here means the per-frame drag subtractions below only shorten the
            // current frame's step; for example Force 1 and 16 ms give 0.25 minus 0.00112, about
            // 3.98 pixels.
            speed = 0.25f * Force;

            switch (Status)
            {
                case CrateStatus.ReadyToGo:
                    {
                        this.currentTime = TimeSpan.Zero;
                        // Returning here skips base.Update, so a waiting crate is not advanced by
                        // the base sprite.
                        return;
                    }
                case CrateStatus.Unbroken:
                    {
                        // With 16 ms frames gravity grows by 0.0128 per frame, so the initial
                        // -0.15 turns downward after about 190 ms of flight.
                        this.gravity += 0.0008f * GTime.ElapsedGameTime.Milliseconds;
                        this.speed -= 0.00007f * GTime.ElapsedGameTime.Milliseconds;

                        Vector2 v = new Vector2(this.speed, this.gravity);
                        float r = 0.0f;

                        // A flipped crate travels left, so the horizontal component is mirrored.
                        if (this.Transformation.Effects != SpriteEffects.None)
                        {
                            v *= new Vector2(-1.0f, 1.0f);
                        }

                        this.Transformation.Position += v * GTime.ElapsedGameTime.Milliseconds;
                        this.Transformation.Rotation -= r;

                        // Landing clamps the crate to y 140 and hands it to Particle, which sets
                        // up the break on the next frame.
                        if (this.Transformation.Position.Y > 140.0f)
                        {
                            this.Transformation.Position = new Vector2(this.Transformation.Position.X, 140.0f);
                            this.Status = CrateStatus.Particle;
                        }

                        // Tested after the landing check, so if the crate hits the ground and the
                        // player in the same frame, BackToHim wins.
                        if (this.Transformation.CollisionRect.Intersects(player.ActiveRect))
                        {
                            this.Transformation.Rotation = 0.0f;
                            this.Status = CrateStatus.BackToHim;
                        }

                        break;
                    }
                case CrateStatus.Broken:
                    {
                        this.gravity += 0.0007f * GTime.ElapsedGameTime.Milliseconds;
                        this.speed -= 0.00007f * GTime.ElapsedGameTime.Milliseconds;

                        Vector2 v = new Vector2(this.speed, this.gravity);
                        float r = MathHelper.PiOver2;

                        if (this.Transformation.Effects != SpriteEffects.None)
                        {
                            v *= new Vector2(-1.0f, 1.0f);
                        }

                        // The left half mirrors the horizontal motion, so the two halves split
                        // apart at the same height.
                        leftPart.Transformation.Position += v * new Vector2(-1.0f, 1.0f) * GTime.ElapsedGameTime.Milliseconds;
                        rightPart.Transformation.Position += v * GTime.ElapsedGameTime.Milliseconds;

                        currentTime += GTime.ElapsedGameTime;

                        // Every 100 ms the halves turn a quarter turn in opposite directions.
                        if (currentTime >= TimeSpan.FromMilliseconds(100.0f))
                        {
                            leftPart.Transformation.Rotation += r;
                            rightPart.Transformation.Rotation -= r;
                            currentTime = TimeSpan.Zero;
                        }

                        // Only the left half is tested; both halves share the same vertical
                        // motion. Landing restores the launch values so the next throw starts from
                        // them.
                        if (leftPart.Transformation.Position.Y > 140.0f)
                        {
                            this.Status = CrateStatus.ReadyToGo;

                            this.gravity = -0.15f;
                            this.speed = 0.25f;
                        }

                        this.Collide = false;
                        break;
                    }
                // Knockback moves horizontally only: gravity is ignored and the crate keeps its
                // height.
                case CrateStatus.BackToHim:
                    {
                        this.speed -= 0.00007f * GTime.ElapsedGameTime.Milliseconds;

                        Vector2 v = new Vector2(this.speed, 0.0f);
                        float r = 90.0f;

                        // This sign test is the opposite of Unbroken's, so the crate moves and
                        // spins back the way it came.
                        if (this.Transformation.Effects != SpriteEffects.FlipHorizontally)
                        {
                            v *= new Vector2(-1.0f, 1.0f);
                            r *= -1.0f;
                        }

                        this.Transformation.Position += v * GTime.ElapsedGameTime.Milliseconds;
                        currentTime += GTime.ElapsedGameTime;

                        if (currentTime >= TimeSpan.FromMilliseconds(100.0f))
                        {
                            this.Transformation.Rotation += r;
                            currentTime = TimeSpan.Zero;
                        }

                        // The crate is parked once it is more than 200 pixels to either side of
                        // the camera position.
                        if (this.Transformation.Position.X < Camera.position.X - 200.0f ||
                            this.Transformation.Position.X > Camera.position.X + 200.0f)
                        {
                            this.Status = CrateStatus.ReadyToGo;
                        }
                        break;
                    }

                case CrateStatus.Particle:
                    {
                        // Random.Next(5, 10) yields 5 to 9, so gravity becomes -0.075 to -0.135
                        // and speed 0.075 to 0.135; speed is rebuilt from Force on the next
                        // Update, so only the new gravity carries into Broken.
                        Random rand = new Random();
                        this.gravity = rand.Next(5, 10) * -0.015f;
                        this.speed = rand.Next(5, 10) * 0.015f;
                        // Both halves start at the crate's landing spot before Broken moves them
                        // apart.
                        leftPart.Transformation.Position = this.Transformation.Position;
                        rightPart.Transformation.Position = this.Transformation.Position;

                        this.Transformation.Rotation = 0.0f;
                        this.Status = CrateStatus.Broken;
                        break;

                    }
            }
        
            base.Update();
        }

        public void Debug()
        {
            // Outlines the collision box used in the Unbroken player test.
            SpriteBatch.DrawRect(this.Transformation.CollisionRect, Color.Red, true);
        }
    }
}
