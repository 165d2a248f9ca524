/*
 * Builds the in-game pause menu from four entries: a Resume button, Music and Sfx sliders and a
 * button back to the main menu, all kept in the inherited buttons list. OnButtonA adds a player
 * reset for the last entry, then hands every press to the base handler. The other overrides only
 * forward to the base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Ultima.Elements;
using Ultima.Module.Component;
using static Ultima.Core;
using Ultima.Characters;
using EventArguments = Ultima.EArgs;

namespace NoPainNoBrain.Source
{
    public class NP_OSD : Osd
    {
        public NP_OSD() :
            base("osd")
        {
        }

        public override void Initialize()
        {
            // Entries go in on-screen order 15 pixels apart; the order sets the index OnButtonA
            // checks.
            Button button = new Button("Resume");
            button.Transformation.Position = new Vector2(100, 120);
            button.Transformation.LayerDpth = 0.4f;
            // Resume carries only the ToggleOSD script, with an empty argument.
            button.ScriptList.Add(ScriptEngine.Get("ToggleOSD", string.Empty));
            buttons.Add(button);

            Slider music = new Slider("Music");
            music.Transformation.Position = new Vector2(100, 135);
            // Each slider's bar sits 150 pixels to the right of its label position.
            music.BarOffset = new Vector2(150, 0);
            music.Transformation.LayerDpth = 0.4f;
            buttons.Add(music);

            Slider sfx = new Slider("Sfx");
            sfx.Transformation.Position = new Vector2(100, 150);
            sfx.BarOffset = new Vector2(150, 0);
            sfx.Transformation.LayerDpth = 0.4f;
            buttons.Add(sfx);

            button = new Button("BackToTheMainMenu");
            button.Transformation.Position = new Vector2(100, 165);
            button.Transformation.LayerDpth = 0.4f;
            // Scripts are added in order, ToggleOSD first and then ChangeState with "menu".
            button.ScriptList.Add(ScriptEngine.Get("ToggleOSD", string.Empty));
            button.ScriptList.Add(ScriptEngine.Get("ChangeState", "menu"));
            buttons.Add(button);

            // The base call comes last, once the list holds all four entries.
            base.Initialize();
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// Left empty, so this menu never calls the base Dispose.
        /// </summary>
        public override void Dispose()
        {
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Draw()
        {
            base.Draw();
        }

        public override void OnButtonA(object sender, EventArguments.GPadArgs e)
        {
            // Index 3 is the fourth entry, "BackToTheMainMenu": before the base scripts leave for
            // the menu, the game level resets to 0 and the controlling player restarts.
            if (currentSelected == 3)
            {
                // The player is looked up through the first controlling-player slot.
                PlayerChar player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];
                GlobalVariable = 0;
                player.Restart(true);
            }

            // Reached for every entry, and for index 3 only after the level and player reset
            // above.
            base.OnButtonA(sender, e);
        }
    }
}
