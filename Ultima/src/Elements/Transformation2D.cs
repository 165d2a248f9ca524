using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ultima.Elements
{
	/// <summary>
	/// Holds draw parameters plus an axis-aligned collision box. The box is recomputed from
	/// position, bound offset and origin whenever one of the setters below runs.
	/// </summary>
	public class Transformation2D
	{
		/// <summary>Overriding the position - scale - rotation - layerDepth system for using directly the full screen</summary>
		public bool IsFullScreen;

		/// <summary>Use this if you have sprite with offset that you draw from top left corner(0,0), so it will draw back with no offset</summary>
		public bool DwarFromOrigin;

		/// <summary>The scale</summary>
		private float scale;
		public float Scale { get { return scale; } set { scale = value; } }

		/// <summary>the rotation of the thing to Draw</summary>
		private float rotation;
		public float Rotation { get { return rotation; } set { rotation = value; } }

		/// <summary>The Depth of the thing to Draw</summary>
		private float layerDpth;
		public float LayerDpth { get { return layerDpth; } set { layerDpth = value; } }

		/// <summary>The position of the thing to Draw</summary>
		private Vector2 position;
		public Vector2 Position {
			get {
				return position;
			}
			set {
				position = value;
				// The box follows the object while keeping its current size. The Origin setter
				// does not move it, so setting Origin alone leaves the box stale until the next
				// Position, BoundOffset or BoundSize assignment.
				collisionRect = new Rectangle((int)(position.X + boundOffset.X - origin.X), (int)(position.Y + boundOffset.Y - origin.Y), collisionRect.Width, collisionRect.Height);
			}
		}

		/// <summary>The offset of the thing to Draw</summary>
		private Vector2 origin;
		public Vector2 Origin { get { return origin; } set { origin = value; } }

		/// <summary>The CRect of the thing to Draw</summary>
		private Rectangle collisionRect;
		public Rectangle CollisionRect { get { return collisionRect; } set { collisionRect = value; } }

		/// <summary>The size of the sprite, only for texture sprite</summary>
		private int size;
		public int Size {
			get {
				return size;
			}
			// Set Scale before Size, because both the box size and the origin read the current
			// scale.
			set {
				size = value;

				// Only an unsized box is given the sprite size. A size already set through
				// BoundSize or an earlier Size is kept.
				if(collisionRect.Width == 0)
					collisionRect = new Rectangle((int)(position.X - origin.X), (int)(position.Y - origin.Y), (int)(size * scale), (int)(size * scale));

				// Integer halving comes first: a size of 33 at scale 2 gives origin (32, 32). The
				// box above was placed with the previous origin.
				Origin = new Vector2((size / 2) * scale, (size / 2) * scale);
			}
		}

		/// <summary>Move the bounding box relative to the object, not the sprite</summary>
		private Vector2 boundOffset;
		public Vector2 BoundOffset {
			get {
				return boundOffset;
			}
			set {
				boundOffset = value;
				collisionRect = new Rectangle((int)(position.X + boundOffset.X -origin.X), (int)(position.Y + boundOffset.Y - origin.Y), collisionRect.Width, collisionRect.Height);
			}
		}

		/// <summary>Change the bounding box size, so the Collision Size</summary>
		private Vector2 boundSize;
		/// <summary>
		/// Replaces both size and placement of the box. Fractional sizes are truncated.
		/// </summary>
		public Vector2 BoundSize { get { return boundSize; } set { boundSize = value; collisionRect = new Rectangle((int)(position.X + boundOffset.X - origin.X), (int)(position.Y + boundOffset.Y - origin.Y), (int)boundSize.X, (int)boundSize.Y); } }

		/// <summary>Flip the sprite horizontal or vertical</summary>
		private SpriteEffects effects;
		public SpriteEffects Effects {
			get {
				return effects;
			}
			set {
				effects = value;
			}
		}

		/// <summary>Create the transfomation of the Sprite or Texture2D</summary>
		public Transformation2D()
		{
			IsFullScreen = false;
			DwarFromOrigin = false;

			CollisionRect = new Rectangle();

			Scale = 1.0f;
			Rotation = 0.0f;
			LayerDpth = 0.45f;

			// Runs while origin and offset are still zero, so the box starts at (0,0) with zero
			// size.
			Position = new Vector2();
			Origin = new Vector2();

			BoundOffset = new Vector2();

			Effects = SpriteEffects.None;
		}
	}
}
