/*
 * Describes one animation strip of a sprite sheet. It holds the row, the frame count and frame
 * size, the duration, the movement, the priority and playback flags, the start and end condition
 * codes, and a frame window paired with an active rectangle and offset. Public handler fields let
 * callers hook the strip's play, frame, hold, finish and condition events. The constructor only
 * fills in defaults.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Ultima.EArgs;

namespace Ultima.Elements
{
    public class Strip
    {
        public EventHandler<AnimationArgs> OnFrame;
        public EventHandler<AnimationArgs> OnPlay;
        public EventHandler<AnimationArgs> OnFinish;
        public EventHandler<AnimationArgs> OnHold;
        public EventHandler<AnimationArgs> OnNextPlay;
        public EventHandler<AnimationArgs> OnStartCondition;
        public EventHandler<AnimationArgs> OnEndCondition;

        public string Name;
        public int RowIndex;
        public int FramesCount;
        public int Size;
        public float LayerDepht;
        public TimeSpan Duration;
        public Vector2 Movement;
        public int StartCondition;
        public int EndCondition;
        public ushort Priority;
        public bool HoldLastFrame;
        public bool OverwriteSameAnim;
        public bool Loop;
        
        public Rectangle ActiveRect;
        public Vector2 ActiveOffset;
        public int StartCollisionFrame;
        public int EndCollisionFrame;

        public Strip(string stripName)
        {
            Name = stripName;
            RowIndex = 0;
            FramesCount = 0;
            // The default frame size is 32. FramesCount starts at 0 and must be set before the
            // strip has any frames.
            Size = 32;
            LayerDepht = 0;
            Priority = 0;

            StartCondition = 0;
            EndCondition = 0;
            // The default Duration is 60 milliseconds.
            Duration = new TimeSpan(0, 0, 0, 0, 60);
            Movement = Vector2.Zero;

            HoldLastFrame = false;
            OverwriteSameAnim = false;
            Loop = false;

            ActiveRect = new Rectangle();
            ActiveOffset = Vector2.Zero;

            // Both collision frame bounds start at 0, together with an empty ActiveRect.
            StartCollisionFrame = 0;
            EndCollisionFrame = 0;
        }
    }
}
