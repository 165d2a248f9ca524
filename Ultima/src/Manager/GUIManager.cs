/*
 * Keeps two name-keyed sets of GUI sprites, Generics and Game, and drives them together:
 * Initialize, LoadContent and Dispose walk both sets. Draw renders only the Game sprites and then
 * the DrawExtra handler, and only while DrawGUI is true. AddGeneric and AddGame initialize and
 * load a sprite as they add it, so it is ready at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Ultima.Elements;

namespace Ultima.Manager
{
    public class GUIManager
    {
        public Dictionary<string, Sprite> Generics;
        public Dictionary<string, Sprite> Game;

        public bool DrawGUI;


        public GUIManager()
        {
            Generics = new Dictionary<string, Sprite>();
            Game = new Dictionary<string, Sprite>();
        }

        public void Initialize()
        {
            foreach (Sprite G in Generics.Values)
            {
                G.Initialize();
            }
            foreach (Sprite G in Game.Values)
            {
                G.Initialize();
                // Set after the sprite's own Initialize, so it overrides whatever depth that call
                // chose.
                G.Transformation.LayerDpth = 0;
            }
            // The GUI starts hidden; DrawGUI must be set to true before Draw renders anything.
            DrawGUI = false;
        }

        public void LoadContent()
        {
            foreach (Sprite G in Generics.Values)
            {
                G.LoadContent();
            }
            foreach (Sprite G in Game.Values)
            {
                G.LoadContent();
            }
        }

        public void Dispose()
        {
            foreach (Sprite G in Generics.Values)
            {
                G.Dispose();
            }
            foreach (Sprite G in Game.Values)
            {
                G.Dispose();
            }
            // Emptied after disposing, so later Draw or LoadContent calls find no sprites until
            // new ones are added.
            Generics.Clear();
            Game.Clear();
        }

        public void Update()
        { }
        public EventHandler DrawExtra;

        public void Draw()
        {
            // Generics are not drawn by this method; DrawExtra runs after the Game sprites, so
            // whatever it draws is issued last.
            if (DrawGUI)
            {
                foreach (Sprite G in Game.Values)
                {
                    G.Draw();
                }
                if (DrawExtra != null)
                {
                    DrawExtra(null,null);
                }
            }
        }

        public void AddGeneric(string name, Sprite sprite)
        {
            // A duplicate name is ignored: the existing sprite stays, and the new one is neither
            // initialized nor loaded.
            if (Generics.ContainsKey(name)) return;

            sprite.Initialize();
            sprite.LoadContent();
            Generics.Add(name, sprite);
        }

        public void AddGame(string name, Sprite sprite)
        {
            // Same rule as AddGeneric: a name already in Game leaves the new sprite unused.
            if (Game.ContainsKey(name)) return;

            sprite.Initialize();
            sprite.LoadContent();
            Game.Add(name, sprite);
        }
    }
}
