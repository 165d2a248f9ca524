/*
 * A button that also draws a level bar for a setting kept in Core.Configurations under the
 * slider's Name, stepping it by 10. Increase and Decrease change that value and then raise the
 * sound and music volume-changed handlers, so listeners can read the new setting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ultima.Elements
{
    public class Slider : Button
    {
        public Slider(string fileName)
            : base(fileName)
        {
            BarOffset = Vector2.Zero;
            bar = null;
            asset = "Buttons/";
        }

        public Slider(Slider slider)
            : base(slider)
        {
            BarOffset = slider.BarOffset;
            // The copy shares the source's bar texture instead of loading its own.
            bar = slider.bar;
            asset = slider.asset;
        }

        private Texture2D bar;
        public Vector2 BarOffset;

        public override void Initialize()
        {
            status = ButtonStatus.UnSelected;
            base.Initialize();
        }

        public override void LoadContent()
        {
            bar = Core.SharedCManager.Load<Texture2D>("Graphics/Buttons/option_bar");
            base.LoadContent();
        }

        public override void Draw()
        {
            
            // The bar texture is cut into 11 rows of bar.Height/11, one per level; the row start
            // is Size times value/10, e.g. value 70 with Size 12 gives y 84.
            Rectangle r = new Rectangle(0,Transformation.Size*(Core.Configurations[Name]/10), bar.Width, bar.Height/11);

            
            
            // The bar is drawn after the button frame, at BarOffset from the button's position.
            base.Draw();
            Core.SpriteBatch.Draw(bar, Transformation.Position + BarOffset, r, color, Transformation.Rotation,
                Transformation.Origin, Transformation.Scale,Transformation.Effects,Transformation.LayerDpth);
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Increase()
        {
            // Raises only from 90 or below, so 90 becomes 100 and 100 stays 100; both handlers are
            // raised even when the value did not change.
            if (Core.Configurations[Name] <= 90)
                Core.Configurations[Name] += 10;
            if (Core.SfxVolumeChanged != null)
                Core.SfxVolumeChanged(null, null);
            if (Core.MusicVolumeChanged != null)
                Core.MusicVolumeChanged(null, null);


        }

        public override void Decrease()
        {
            // Lowers only from 10 or above, so 0 stays 0; the handlers still fire either way.
            if (Core.Configurations[Name] >= 10)
                Core.Configurations[Name] -= 10;
            if (Core.SfxVolumeChanged != null)
                Core.SfxVolumeChanged(null, null);
            if (Core.MusicVolumeChanged != null)
                Core.MusicVolumeChanged(null, null);

        }
    }
}
