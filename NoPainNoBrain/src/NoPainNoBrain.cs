/*
 * Sets up the game on the Ultima Core: Initialize registers the scenes with the StateManager, with
 * logo as the first scene, preloads the three menu sound effects and then calls base.Initialize.
 * LoadContent, UnloadContent, Update and Draw only forward to the base class.
 */
namespace NoPainNoBrain
{
    using global::NoPainNoBrain.Source;
    using Ultima;
    using static Ultima.Core;
    using Ultima.Module;
    using Ultima.State;

    public class NoPainNoBrain : Core
    {
        public NoPainNoBrain()
        {
        }

        #region Overrides

        protected override void Initialize()
        {            
            // StartScene logo matches the first name given to a SlideShow; the two SlideShows link
            // logo to intro and intro to presentation by name.
            StateManager.StartScene = "logo";
            StateManager.AddState(new NP_Intro());
            StateManager.AddState(new SlideShow("logo", "intro", true));
            StateManager.AddState(new SlideShow("intro", "presentation", true));
            StateManager.AddState(new NP_StartScreen());           
            StateManager.AddState(new NP_Menu());
            StateManager.AddState(new NP_GamePlay());            
            StateManager.AddState(new NP_Dialog());          
            StateManager.AddState(new NP_Finale());

            AudioManager.LoadSfx("menu_confirm");
            AudioManager.LoadSfx("menu_back");
            AudioManager.LoadSfx("menu_move");
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        protected override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Draw(gameTime);
        }      

        #endregion      
    }
}
