/*
 * Polls up to four game pads each frame and turns differences between the previous and current
 * reading into events: a Pushed and a Released event for each D-pad direction, face button,
 * shoulder, Start, Back and trigger, plus a disconnect event, each carrying the pad's PlayerIndex.
 * ControllingPlayer has four slots, and only pads held in non-null slots are polled; AddPlayer,
 * RemovePlayer and the bulk methods fill or clear slots. Initialize must run once before Update,
 * since it creates the slots and the state entries Update indexes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ultima.EArgs;

namespace Ultima.Manager
{
    public class InputManager
    {
        /// <summary>
        /// The current reading and the reading from the last time the pad was polled, keyed by pad;
        /// comparing them in Update is what detects presses and releases.
        /// </summary>
        private Dictionary<PlayerIndex, GamePadState> cGamePadState, pGamePadState;
        /// <summary>
        /// After Initialize this has exactly four entries, indexed 0 to 3, and a null entry means
        /// the slot has no pad.
        /// </summary>
        public List<PlayerIndex?> ControllingPlayer { get; private set; }

        public InputManager()
        {
            ControllingPlayer = new List<PlayerIndex?>();
            cGamePadState = new Dictionary<PlayerIndex, GamePadState>();
            pGamePadState = new Dictionary<PlayerIndex, GamePadState>();
        }

        /// <summary>
        /// Meant to run once: a second call would throw from Dictionary.Add on PlayerIndex.One
        /// after already adding four more slots.
        /// </summary>
        public void Initialize()
        {
            // All four pads start assigned, one per slot in order.
            ControllingPlayer.Add(PlayerIndex.One);
            ControllingPlayer.Add(PlayerIndex.Two);
            ControllingPlayer.Add(PlayerIndex.Three);
            ControllingPlayer.Add(PlayerIndex.Four);

            // Default states count as not connected with everything released, so on the first
            // Update a button already held fires Pushed, and no Disconnected event can fire.
            cGamePadState.Add(PlayerIndex.One, new GamePadState());
            cGamePadState.Add(PlayerIndex.Two, new GamePadState());
            cGamePadState.Add(PlayerIndex.Three, new GamePadState());
            cGamePadState.Add(PlayerIndex.Four, new GamePadState());

            pGamePadState.Add(PlayerIndex.One, new GamePadState());
            pGamePadState.Add(PlayerIndex.Two, new GamePadState());
            pGamePadState.Add(PlayerIndex.Three, new GamePadState());
            pGamePadState.Add(PlayerIndex.Four, new GamePadState());
        }

        public void Update()
        {
            // Walks the slots by position; the pad read is the one stored in the slot, so slot 0
            // may hold PlayerIndex.Three.
            for (ushort u = 0; u < 4; u++)
            {
                PlayerIndex PIndex; GamePadState CurrentState, PreviousState;

                if (ControllingPlayer[u] != null)
                {
                    PIndex = (PlayerIndex)ControllingPlayer[u];
                    // The new reading is stored before the comparison, and the previous one is
                    // replaced only at the end of the pass.
                    cGamePadState[PIndex] = GamePad.GetState(PIndex);
                    CurrentState = cGamePadState[PIndex];
                    PreviousState = pGamePadState[PIndex];

                    // Fires once on the change from connected to disconnected, not on every frame
                    // the pad stays missing.
                    if (!CurrentState.IsConnected && PreviousState.IsConnected)
                        if (Disconnected != null)
                            this.Disconnected(this, new GPadArgs(PIndex));

                    //DPAD
                    if (CurrentState.DPad.Up != PreviousState.DPad.Up)
                        if (PreviousState.DPad.Up == ButtonState.Released)
                        {
                            // A change whose previous state was Released means the control went
                            // down this frame, so Pushed fires; the else branch handles the
                            // opposite change and fires Released. A button held for many frames
                            // fires Pushed once.
                            if (UP_Pushed != null)
                                this.UP_Pushed(this, new GPadArgs(PIndex));    
                        }
                        else
                            if (UP_Released != null)
                                this.UP_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.DPad.Down != PreviousState.DPad.Down)
                        if (PreviousState.DPad.Down == ButtonState.Released)
                        {
                            // The else pairs with the inner check on the previous state, so
                            // Released fires only when the state actually changed.
                            if (DOWN_Pushed != null)
                                this.DOWN_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (DOWN_Released != null) this.DOWN_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.DPad.Left != PreviousState.DPad.Left)
                        if (PreviousState.DPad.Left == ButtonState.Released)
                        {
                            if ( LEFT_Pushed != null )
                                this.LEFT_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (LEFT_Released != null) this.LEFT_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.DPad.Right != PreviousState.DPad.Right)
                        if (PreviousState.DPad.Right == ButtonState.Released)
                        {
                            if (RIGHT_Pushed != null ) this.RIGHT_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (RIGHT_Released != null ) this.RIGHT_Released(this, new GPadArgs(PIndex));

                    //Buttons
                    if (CurrentState.Buttons.A != PreviousState.Buttons.A)
                        if (PreviousState.Buttons.A == ButtonState.Released)
                        {
                            // Face buttons, shoulders, Start and Back follow the same edge rule as
                            // the D-pad.
                            if (A_Pushed != null ) this.A_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (A_Released != null ) this.A_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.Buttons.B != PreviousState.Buttons.B)
                        if (PreviousState.Buttons.B == ButtonState.Released)
                        {
                            if (B_Pushed != null ) this.B_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (B_Released != null ) this.B_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.Buttons.X != PreviousState.Buttons.X)
                        if (PreviousState.Buttons.X == ButtonState.Released)
                        {
                            if (X_Pushed != null ) this.X_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (X_Released != null ) this.X_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.Buttons.Y != PreviousState.Buttons.Y)
                        if (PreviousState.Buttons.Y == ButtonState.Released)
                        {
                            if (Y_Pushed != null ) this.Y_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (Y_Released != null ) this.Y_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.Buttons.LeftShoulder != PreviousState.Buttons.LeftShoulder)
                        if (PreviousState.Buttons.LeftShoulder == ButtonState.Released)
                        {
                            if (LShoulder_Pushed != null ) this.LShoulder_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (LShoulder_Released != null ) this.LShoulder_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.Buttons.RightShoulder != PreviousState.Buttons.RightShoulder)
                        if (PreviousState.Buttons.RightShoulder == ButtonState.Released)
                        {
                            if (RShoulder_Pushed != null ) this.RShoulder_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (RShoulder_Released != null ) this.RShoulder_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.Buttons.Start != PreviousState.Buttons.Start)
                        if (PreviousState.Buttons.Start == ButtonState.Released)
                        {
                            if (Start_Pushed != null ) this.Start_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (Start_Released != null ) this.Start_Released(this, new GPadArgs(PIndex));

                    if (CurrentState.Buttons.Back != PreviousState.Buttons.Back)
                        if (PreviousState.Buttons.Back == ButtonState.Released)
                        {
                            if (Back_Pushed != null ) this.Back_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (Back_Released != null ) this.Back_Released(this, new GPadArgs(PIndex));

                    //Triggers
                    if ((CurrentState.Triggers.Left < .5f) != (PreviousState.Triggers.Left < .5f))
                        if (PreviousState.Triggers.Left < .5f)
                        {
                            // Triggers are analog and are reduced to a pressed flag at 0.5: going
                            // from 0.3 to 0.7 fires Pushed, 0.6 to 0.9 fires nothing, 0.7 to 0.2
                            // fires Released, and exactly 0.5 already counts as pressed.
                            if (LTrigger_Pushed != null ) this.LTrigger_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (LTrigger_Released != null ) this.LTrigger_Released(this, new GPadArgs(PIndex));

                    if ((CurrentState.Triggers.Right < .5f) != (PreviousState.Triggers.Right < .5f))
                        if (PreviousState.Triggers.Right < .5f)
                        {
                            if (RTrigger_Pushed != null ) this.RTrigger_Pushed(this, new GPadArgs(PIndex));
                        }
                        else
                            if (RTrigger_Released != null ) this.RTrigger_Released(this, new GPadArgs(PIndex));

                    // Saved only for polled pads; a pad in a null slot keeps its older reading, so
                    // once it is assigned again the first Update compares against that older
                    // reading and can fire events for changes made in between.
                    pGamePadState[PIndex] = CurrentState;
                }
            }
        }

        public void Debug()
        {
            // Draws only when Core.DebugType is 2, and uses Core.SpriteBatch, which must be
            // between Begin and End for DrawString to work.
            if (Core.DebugType != 2) return;

            // Lines start at y 75 and move down 25 per assigned slot, so three assigned pads print
            // at 75, 100 and 125; empty slots leave no gap.
            int p = 75;
            for (ushort u = 0;u<=3;u++)
            {
                if (ControllingPlayer[u] != null)
                {
                    Core.SpriteBatch.DrawString(Core.Fonts["debug"], "Players: " + (PlayerIndex)ControllingPlayer[u],
                        new Vector2(300, p),
                        Color.Red);
                    p += 25;
                }
            }
        }

        //Input Args
        public EventHandler<GPadArgs> UP_Pushed, DOWN_Pushed, LEFT_Pushed, RIGHT_Pushed, UP_Released, DOWN_Released, LEFT_Released, RIGHT_Released, A_Pushed, B_Pushed, X_Pushed, Y_Pushed, LShoulder_Pushed, RShoulder_Pushed, Start_Pushed, Back_Pushed,
            A_Released, B_Released, X_Released,Y_Released, LShoulder_Released, RShoulder_Released, Start_Released, Back_Released, LTrigger_Pushed, RTrigger_Pushed, LTrigger_Released, RTrigger_Released, Disconnected;

        //Publics

        public void AddPlayer(PlayerIndex pIndex)
        {
            // The pad takes the first free slot, unless it already holds one.
            if (!ControllingPlayer.Contains(pIndex))
                ControllingPlayer[ControllingPlayer.IndexOf(null)] = pIndex;
        }

        /// <summary>
        /// Overwrites all four slots with pads One to Four in order, whatever they held before.
        /// </summary>
        public void AddAllPlayers()
        {
            ControllingPlayer[0] = PlayerIndex.One;
            ControllingPlayer[1] = PlayerIndex.Two;
            ControllingPlayer[2] = PlayerIndex.Three;
            ControllingPlayer[3] = PlayerIndex.Four;
        }

        /// <summary>
        /// IndexOf returns the first match, so only the first slot holding the pad is cleared.
        /// </summary>
        public void RemovePlayer(PlayerIndex pIndex)
        {
            // Clears the slot that holds the pad, if any.
            if (ControllingPlayer.Contains(pIndex))
                ControllingPlayer[ControllingPlayer.IndexOf(pIndex)] = null;
        }

        /// <summary>
        /// With every slot null, Update polls no pad and raises no event until a player is added
        /// again.
        /// </summary>
        public void RemoveAllPlayer()
        {
            ControllingPlayer[0] = null;
            ControllingPlayer[1] = null;
            ControllingPlayer[2] = null;
            ControllingPlayer[3] = null;
        }
    }
}
