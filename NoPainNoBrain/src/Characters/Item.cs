/*
 * Represents a pickup item drawn as a sprite on layer 3. Initialize turns the sprite name into an
 * ItemType, sets up a collision box, and then hands off to the Sprite base class. Draw is
 * overridden with an empty body. Debug outlines the collision rectangle in red.
 */
using System;
using Microsoft.Xna.Framework;
using Ultima;
using static Ultima.Core;
using Ultima.Elements;

namespace NoPainNoBrain.Characters
{
    public class Item : Sprite
    {
        #region [ Fields ]

        public ItemType Type;

        #endregion
        #region [ Constructors ]

        public Item(string fileName) : base(fileName)
        {
            Transformation.LayerDpth = 3;
        }
        #endregion
        #region [ Methods ]

        public override void Initialize()
        {
            // The name checks are independent and exact. A name that matches none of them leaves
            // Type at its default, Hamburger, the enum's first member.
            if (Name == "pipe")
            {
                Type = ItemType.Pipe;
            }
            if (Name == "gun")
            {
                Type = ItemType.Gun;
            }
            if (Name == "bat")
            {
                Type = ItemType.Bat;
            }
            if (Name == "hamburger")
            {
                Type = ItemType.Hamburger;
            }

            // The origin is set to (32, 32). The collision box is 32 by 32 pixels, offset by 16 on
            // each axis.
            Transformation.Origin = new Vector2(32, 32);
            Transformation.BoundSize = new Vector2(32, 32);
            Transformation.BoundOffset = new Vector2(16, 16);

            base.Initialize();
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Draw()
        { }

        public override void Update()
        {
            base.Update();
        }

        public void Debug()
        {
            SpriteBatch.DrawRect(Transformation.CollisionRect, Color.Red, true);
        }
        #endregion
    }
}
