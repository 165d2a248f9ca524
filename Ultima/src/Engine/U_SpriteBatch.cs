/*
 * Extends SpriteBatch with helpers that draw outlines, filled rectangles, lines and full-screen
 * fades by stretching a texture over rectangles. A filled shape is a single Draw call. An outline
 * is four one-pixel strips laid along the rectangle's edges.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ultima.Engine
{
	public class U_SpriteBatch : SpriteBatch
	{
		public U_SpriteBatch(GraphicsDevice graphicsDevice) : base(graphicsDevice) {}

		/// <summary>
		/// The right strip is one pixel taller because the bottom strip ends at Right - 1; for rect
		/// (0,0,10,5) the bottom covers x 0..9 at y 5 and the right covers x 10, y 0..5, which
		/// closes the corner.
		/// </summary>
		public void DrawRect(Rectangle rect, Color color, bool empty)
		{
			if (!empty) {
				Draw(Core.EmptyTexture, rect, color);
				return;
			}

			Draw(Core.EmptyTexture, new Rectangle(rect.Left, rect.Top, rect.Width, 1), color); // - top
			Draw(Core.EmptyTexture, new Rectangle(rect.Left, rect.Bottom, rect.Width, 1), color); // - bottom
			Draw(Core.EmptyTexture, new Rectangle(rect.Left, rect.Top, 1, rect.Height), color); // - left
			Draw(Core.EmptyTexture, new Rectangle(rect.Right, rect.Top, 1, (rect.Height + 1)), color); // - right
		}

		public void DrawFade(Texture2D texture, Rectangle rect, Color color, bool empty)
		{
			if (!empty) {
				// The filled case passes layer depth 0.1f, so its order against other sprites
				// depends on the sort mode the batch was begun with.
				Draw(texture, rect, null, color, 0f, Vector2.Zero, SpriteEffects.None, 0.1f);
				return;
			}

			Draw(texture, new Rectangle(rect.Left, rect.Top, rect.Width, 1), color); // - top
			Draw(texture, new Rectangle(rect.Left, rect.Bottom, rect.Width, 1), color); // - bottom
			Draw(texture, new Rectangle(rect.Left, rect.Top, 1, rect.Height), color); // - left
			Draw(texture, new Rectangle(rect.Right, rect.Top, 1, (rect.Height + 1)), color); // - right
		}

		/// <summary>
		/// Length is cast to int, which truncates toward zero, so 3.9 draws a 3-pixel line;
		/// DrawHLine behaves the same way horizontally.
		/// </summary>
		public void DrawVLine(Point point1, float length, Color color)
		{
			Draw(Core.EmptyTexture, new Rectangle(point1.X, point1.Y, 1, (int)length), color);
		}

		public void DrawHLine(Point point1, float length, Color color)
		{
			Draw(Core.EmptyTexture, new Rectangle(point1.X, point1.Y, (int)length, 1), color);
		}
	}
}
