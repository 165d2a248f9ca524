/*
 * Base drawable. The name doubles as the texture file name: LoadContent loads Graphics/ plus the
 * asset folder plus the name through the shared content manager. The draw methods place that
 * texture by a Transformation2D with a tint color, either stretched over the viewport or at a
 * position. Initialize and Update are empty hooks for subclasses, and LoadContent must run before
 * any draw call so the texture is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ultima.Elements
{
    public class Sprite
    {
        public Transformation2D Transformation;

        public string Name;
        public bool Remove;

        /// <summary>
        /// Folder under Graphics/ used by LoadContent; Sprite uses Sprite/ and AnimSprite switches
        /// to Characters/.
        /// </summary>
        protected string asset;
        public Texture2D texture;
        /// <summary>
        /// Tint for Draw(), changed by ChangeColor and reset to white by RestoreColor.
        /// </summary>
        protected Color color;

        /// <summary>
        /// This will be the fileName e.g.: background for background.png
        /// </summary>
        public Sprite(string fileName)
        {
            Name = fileName;
            asset = "Sprite/";
            texture = null;
            color = Color.White;
            Remove = false;
            Transformation = new Transformation2D();
            // Default depth 0.9 unless the two-argument constructor gives one.
            Transformation.LayerDpth = 0.9f;
        }

        /// <summary>
        /// This will be the fileName e.g.: background for background.png
        /// </summary>
        public Sprite(string fileName, float layerD)
        {
            Name = fileName;
            asset = "Sprite/";
            texture = null;
            color = Color.White;
            Transformation = new Transformation2D();
            Transformation.LayerDpth = layerD;
        }


        public Sprite(Sprite sprite)
        {
            Name = sprite.Name;
            asset = sprite.asset;
            texture = sprite.texture;
            color = sprite.color;
            // The copy shares the texture object with the source.
            Transformation = sprite.Transformation;
        }

        /// <summary>
        /// initialize values
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Load texture2D file
        /// </summary>
        public virtual void LoadContent()
        {
            // For asset Sprite/ and name background this loads Graphics/Sprite/background.
            texture = Core.SharedCManager.Load<Texture2D>("Graphics/" + asset + Name);
            // Origin goes to the texture center with integer division, so a 33 by 20 texture gets
            // (16, 10).
            if (Transformation.DwarFromOrigin)
                Transformation.Origin = new Vector2(texture.Width / 2, texture.Height / 2);
        }

        public virtual void Dispose()
        {


        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual void Update()
        {
        }

        public virtual void Draw()
        {
            // Full screen stretches the texture over the viewport with origin zero, ignoring
            // Position, Origin and Scale.
            if (Transformation.IsFullScreen)
            {
                Core.SpriteBatch.Draw(texture, Core.SpriteBatch.GraphicsDevice.Viewport.Bounds, null,
                    color, Transformation.Rotation, Vector2.Zero, Transformation.Effects, Transformation.LayerDpth);
            }
            else
            {
                Core.SpriteBatch.Draw(texture, Transformation.Position, null,
                   color, Transformation.Rotation, Transformation.Origin, Transformation.Scale, Transformation.Effects,
                   Transformation.LayerDpth);
            }
        }

        /// <summary>
        /// The parameter hides the color field, so the tint applies to this call only.
        /// </summary>
        public virtual void Draw(Color color)
        {
            if (Transformation.IsFullScreen)
            {
                Core.SpriteBatch.Draw(texture, Core.SpriteBatch.GraphicsDevice.Viewport.Bounds, null,
                    color, Transformation.Rotation, Vector2.Zero, Transformation.Effects, Transformation.LayerDpth);
            }
            else
            {
                Core.SpriteBatch.Draw(texture, Transformation.Position, null,
                   color, Transformation.Rotation, Transformation.Origin, Transformation.Scale, Transformation.Effects,
                   Transformation.LayerDpth);
            }
        }

        public virtual void Draw(Vector2 position)
        {
            // Always draws at the given point, even for full-screen sprites.
            Core.SpriteBatch.Draw(texture, position, null,
                   color, Transformation.Rotation, Transformation.Origin, Transformation.Scale, Transformation.Effects,
                   Transformation.LayerDpth);
        }

        /// <summary>
        /// Debug method
        /// </summary>
        public void Debug()
        {
            // Draws the collision rectangle in red; AnimSprite hides this method with its own
            // Debug.
            Core.SpriteBatch.DrawRect(Transformation.CollisionRect, Color.Red, true);
        }

        /// <summary>
        /// Change the color
        /// </summary>
        /// <param name="color"></param>
        public virtual void ChangeColor(Color color)
        {
            this.color = color;
        }

        /// <summary>
        /// Restore to original color
        /// </summary>
        public virtual void RestoreColor()
        {
            color = Color.White;
        }
    }
}
