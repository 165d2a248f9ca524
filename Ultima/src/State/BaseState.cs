using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ultima.State
{
    /// <summary>
    /// Made to be inherited by other classes
    /// Base of a State in a game
    /// </summary>
    public class BaseState
    {
        // GameStates 
        public string Name;
        public string NextState;
        #region Inherited

        //Sprite of the state
        public List<Elements.Sprite> GraphicsElement;

        /// <summary>
        /// Constructor base 
        /// </summary>
        public BaseState()
        {
            // Name starts empty so AdditionalInfo can print it before a subclass sets one.
            Name = string.Empty;
            GraphicsElement = new List<Elements.Sprite>();
        }

        // Initialize the sprites
        public virtual void Initialize()
        {
            foreach (Elements.Sprite element in GraphicsElement)
            {
                element.Initialize();
            }
        }

        /// <summary>
        /// Content load
        /// </summary>
        public virtual void LoadContent()
        {
            foreach (Elements.Sprite element in GraphicsElement)
            {
                element.LoadContent();
            }
        }

        /// <summary>
        /// All elements dispose
        /// </summary>
        public virtual void Dispose()
        {
            // Disposes every sprite, then empties the list, so a later LoadContent or Draw on this
            // state finds no sprites until new ones are added.
            foreach (Elements.Sprite element in GraphicsElement)
            {
                element.Dispose();
            }
            
            // Clearing after the loop keeps the list from changing while it is being enumerated.
            GraphicsElement.Clear();
        }

        /// <summary>
        /// Update frame by frame
        /// </summary>
        public virtual void Update()
        {
            foreach (Elements.Sprite element in GraphicsElement)
            {
                element.Update();
            }
        }

        /// <summary>
        /// Draw on the screen
        /// </summary>
        public virtual void Draw()
        {
            foreach (Elements.Sprite element in GraphicsElement)
            {
                element.Draw();
            }
        }

        public virtual void Debug()
        {

        }

        /// <summary>
        /// Writes the state names and one line per sprite position, moving down 25 pixels per
        /// sprite from y = 75, so four sprites end at y = 150.
        /// </summary>
        public virtual void AdditionalInfo()
        {
            // Needs a font registered under "debug" in Core.Fonts, or the lookup throws.
            Core.SpriteBatch.DrawString(Core.Fonts["debug"], "State: " + Name,
                new Vector2(25, 25), Color.Red);
            Core.SpriteBatch.DrawString(Core.Fonts["debug"], "NextState: " + NextState ,
               new Vector2(25, 50), Color.Red);
            int y = 75;
            foreach (Elements.Sprite element in GraphicsElement)
            {
                Core.SpriteBatch.DrawString(Core.Fonts["debug"], "Element: " + element.Transformation.Position.ToString(),
                new Vector2(50, y), Color.Red);
                y += 25;
            }
        }

        /// <summary>
        /// Load the serealized data
        /// </summary>
        public virtual void LoadData()
        {

        }
        #endregion Inherited
    }
}
