/*
 * A GUI button sprite whose texture is a vertical strip of frames, each Transformation.Size pixels
 * tall: unselected on top, selected next, pushed third. Selected, UnSelected and the colour calls
 * set the state, Draw shows the matching frame, and ExecuteScript marks it pushed and runs its
 * scripts in list order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima.UScript;

namespace Ultima.Elements
{
    public class Button : Sprite
    {
        protected ButtonStatus status;
        public List<Script> ScriptList;

        public Button(string fileName)
            : base(fileName)
        {
            // Default frame height of 12 pixels, so Draw reads rows starting at y 0, 12 and 24.
            Transformation.Size = 12;
            ScriptList = new List<Script>();
            asset = "Buttons/";
        }

        public Button(Button button)
            : base(button)
        {
            Transformation.Size = button.Transformation.Size;
            // The copy shares the same list object, so adding a script to either button adds it to
            // both.
            ScriptList = button.ScriptList;
            asset = button.asset;
        }
        public override void Initialize()
        {
            status = ButtonStatus.UnSelected;
            base.Initialize();
        }

        public override void LoadContent()
        {
            texture = Core.SharedCManager.Load<Texture2D>("Graphics/" +asset+ Name);
        }

        public override void Draw()
        {
            Rectangle r = new Rectangle();


            // The source rectangle is as wide as the texture and one frame tall, starting at Size
            // times 0, 1 or 2; e.g. Size 12 while Pushed reads y 24 to 35.
            if (status == ButtonStatus.UnSelected)
                r = new Rectangle(0, 0, texture.Width, Transformation.Size);
            if (status == ButtonStatus.Selected)
                r = new Rectangle(0, Transformation.Size, texture.Width, Transformation.Size);
            if (status == ButtonStatus.Pushed)
                r = new Rectangle(0, Transformation.Size*2, texture.Width, Transformation.Size);
            

            Core.SpriteBatch.Draw(texture, Transformation.Position, r, color, Transformation.Rotation,
                Transformation.Origin, Transformation.Scale, Transformation.Effects, Transformation.LayerDpth);
            
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// A colour change also highlights the button, and RestoreColor undoes both by returning to
        /// UnSelected and white.
        /// </summary>
        public override void ChangeColor(Color color)
        {
            status = ButtonStatus.Selected;
            base.ChangeColor(color);
        }

        public override void RestoreColor()
        {
            status = ButtonStatus.UnSelected;
            base.ChangeColor(Color.White);
        }

        public virtual void Selected()
        {
            status = ButtonStatus.Selected;
        }

        public virtual void UnSelected()
        {
            status = ButtonStatus.UnSelected;
        }

        public virtual void Increase()
        {
            
        }

        public virtual void Decrease()
        {
            
        }

        public virtual void ExecuteScript()
        {
            // Only textures taller than two frames have a pushed row: with Size 12, a 24-pixel
            // texture keeps its state, a 36-pixel one switches to Pushed.
            if (texture.Height > Transformation.Size*2)
            {
                status = ButtonStatus.Pushed;
            }
            foreach (Script S in ScriptList)
            {
                S.Run();
            }
        }


    }
}
