using System;
using Ultima.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ultima_Platform
{
    /// <summary>
    /// Extension of the Ultima.PlayerChar class.
    /// Adds support for moving along the X axis for side-scrolling type games.
    /// </summary>
    public class PlatformPlayer : PlayerChar
    {
        /// <summary>
        /// Constructor that takes both the player index and name.
        /// </summary>
        /// <param name="pIndex"></param>
        /// <param name="characterName"></param>
        public PlatformPlayer(PlayerIndex pIndex, String characterName) :
            base(pIndex, characterName)
        { }

        /// <summary>
        /// Constructor that takes the player index and an existing object.
        /// </summary>
        /// <param name="pIndex"></param>
        /// <param name="player"></param>
        public PlatformPlayer(PlayerIndex pIndex, PlatformPlayer player) :
            base(pIndex, player)
        { }

        /// <summary>
        /// Initialize method.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Load content method.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Update method.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Draw method.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
        }

        /// <summary>
        /// Input manager.
        /// Edited to be suitable for side-scrollers.
        /// <para>This only supports left and right movement.</para>
        /// </summary>
        protected override void InputManaging()
        {
            // Without control, this returns before the base input handling, so State and
            // HDirection keep their previous values.
            if (IsControlled == false)
                return;

            // Each axis ends at -1, 0 or 1; opposite inputs cancel, so holding both left and right
            // gives 0.
            Int32 xMovement = 0;
            Int32 yMovement = 0;

            // The 0.3 dead zone keeps small stick drift from counting as input; the directional
            // pad ignores it.
            if (GamePad.GetState(pIndex).ThumbSticks.Left.X > 0.3f ||
                GamePad.GetState(pIndex).DPad.Right == ButtonState.Pressed)
            {
                xMovement += 1;
            }
            if (GamePad.GetState(pIndex).ThumbSticks.Left.X < -0.3f ||
                GamePad.GetState(pIndex).DPad.Left == ButtonState.Pressed)
            {
                xMovement -= 1;
            }
            // Screen Y grows downward, so pushing the stick down (negative Y) counts as +1 and
            // pushing up counts as -1.
            if (GamePad.GetState(pIndex).ThumbSticks.Left.Y < -0.3f ||
                GamePad.GetState(pIndex).DPad.Down == ButtonState.Pressed)
            {
                yMovement += 1;
            }
            if (GamePad.GetState(pIndex).ThumbSticks.Left.Y > 0.3f ||
                GamePad.GetState(pIndex).DPad.Up == ButtonState.Pressed)
            {
                yMovement -= 1;
            }

            // Animation is based on xMovement and yMovement parameters.

            switch (yMovement)
            {
                case -1:
                    // Up plus a horizontal input keeps the back pose and records the horizontal
                    // direction separately.
                    switch (xMovement)
                    {
                        // Face up.
                        case 0:
                            State = State.Back;
                            HDirection = HDirection.None;
                            break;
                        // Face upleft.
                        case -1:
                            State = State.Back;
                            HDirection = HDirection.Left;
                            break;
                        // Face upright.
                        default:
                            State = State.Back;
                            HDirection = HDirection.Right;
                            break;
                    }
                    break;
                case 1:
                    // Down plus a horizontal input faces sideways instead of front, so crouching
                    // or dropping while moving keeps the side-on pose.
                    switch (xMovement)
                    {
                        // Face down.
                        case 0:
                            State = State.Front;
                            HDirection = HDirection.None;
                            break;
                        // Face left.
                        case -1:
                            State = State.Walk;
                            HDirection = HDirection.Left;
                            break;
                        // Face right.
                        default:
                            State = State.Walk;
                            HDirection = HDirection.Right;
                            break;
                    }
                    break;
                default:
                    switch (xMovement)
                    {
                        // Idle.
                        case 0:
                            State = State.Idle;
                            HDirection = HDirection.None;
                            break;
                        // Face left.
                        case -1:
                            State = State.Walk;
                            HDirection = HDirection.Left;
                            break;
                        // Face right.
                        default:
                            State = State.Walk;
                            HDirection = HDirection.Right;
                            break;
                    }
                    break;
                    
            }
            // The shared logic runs after State and HDirection are set, so it acts on this frame's
            // facing.
            base.InputManaging();
        }
    }
}
