#region Usings

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Ultima.Engine
{
	public class Camera2D
	{
		#region Members

		public Matrix transform;
		public Vector2 position;
		protected float rotation;

		protected float zoom;
		public Rectangle ViewRectangle;

		#endregion

		#region Properties

		/// <summary>
		/// Posizione della camera
		/// </summary>
		public Vector2 Position
		{
			set { position = value; }
			get { return position; }
		}

		/// <summary>
		/// Rotazione della camera
		/// </summary>
		public float Rotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		/// <summary>
		/// Zoom della camera
		/// </summary>
		public float Zoom
		{
			get { return zoom; }
			set
			{
				zoom = value;
				// Zoom is kept at 0.1 or more so the scale never reaches zero or turns negative.
				if (zoom < .1f) zoom = .1f;
			}
		}
		#endregion

		#region Constructor

		public Camera2D()
		{
			zoom = 1.0f;
			rotation = 0.0f;
			position = Vector2.Zero;
			transform = new Matrix();
			ViewRectangle = new Rectangle();
		}

		#endregion

		#region Private methods

		public void Initialize()
		{
			this.zoom = 1.0f;
			this.rotation = 0.0f;
			this.position = Vector2.Zero;

			// Needs Core.SpriteBatch to exist before this call.
			this.ViewRectangle = Core.SpriteBatch.GraphicsDevice.Viewport.Bounds;
		}
		#endregion

		/// <summary>
		/// Ogni qual volta viene chiamato il Begin bisogna passare a parametro
		/// questo metodo per la matrice di trasformazione in modo che
		/// tutto quello che viene disegnato sarà influenzato da Posizione,Zoom e Rotazione della camera
		/// </summary>
		/// <returns></returns>
		public Matrix Transformation()
		{
			// Order matters: move the world so Position sits at the origin, rotate and scale
			// around it, then shift to the screen centre. With an 800x480 viewport, Position
			// (100,50) and zoom 1, world point (100,50) is drawn at (400,240). Z scale 0 flattens
			// depth.
			this.transform = Matrix.CreateTranslation(new Vector3(-this.position.X,-this.position.Y,0)) *
					   Matrix.CreateRotationZ(this.Rotation) *
					   Matrix.CreateScale(new Vector3(this.Zoom,this.Zoom,0)) *
					   Matrix.CreateTranslation(new Vector3(Core.SpriteBatch.GraphicsDevice.Viewport.Bounds.Width * 0.5f, Core.SpriteBatch.GraphicsDevice.Viewport.Bounds.Height * 0.5f,0));
			return this.transform;
		}
	}
}
