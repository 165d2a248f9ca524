using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Ultima;
using Ultima.EArgs;
using Xunit;

namespace NoPainNoBrain.Tests
{
    /// <summary>
    /// The one game of the test run: Core's members are static, so every test shares it. It lives
    /// on a thread of its own, which holds the window and its GL context, and is stepped with
    /// RunOneFrame.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public global::NoPainNoBrain.NoPainNoBrain Game;

        // The pad the tests hold buttons on: an SDL virtual game controller in MonoGame's SDL.
        IntPtr pad;
        unsafe delegate* unmanaged<IntPtr, int, byte, int> setButton;
        unsafe delegate* unmanaged<IntPtr, int, short, int> setAxis;
        // The platform's event pump, which Game.Run calls before each frame and RunOneFrame does not.
        Action pumpEvents;

        public unsafe GameFixture()
        {
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            Do(() =>
            {
                Game = new global::NoPainNoBrain.NoPainNoBrain();
                object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
                pumpEvents = (Action)platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).CreateDelegate(typeof(Action), platform);

                IntPtr sdl = NativeLibrary.Load("libSDL2-2.0.so.0", typeof(Game).Assembly, null);
                var attach = (delegate* unmanaged<int, int, int, int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual");
                var open = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
                setButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
                setAxis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
                pad = open(attach(1, 6, 15, 0));
                Step();
            });
        }

        // Game time still goes 1/60 s a frame, but a frame need not wait for that much real time.
        static readonly FieldInfo accumulatedTime = typeof(Game).GetField("_accumulatedElapsedTime", BindingFlags.NonPublic | BindingFlags.Instance);

        void Step()
        {
            pumpEvents();
            accumulatedTime.SetValue(Game, Game.TargetElapsedTime);
            Game.RunOneFrame();
        }

        /// <summary>Holds or releases an SDL game-controller button (0 A, 1 B, 2 X, 3 Y, 4 Back, 6 Start, 11-14 up, down, left, right) on pad One.</summary>
        public unsafe void Hold(int button, bool down)
        {
            Do(() => setButton(pad, button, (byte)(down ? 1 : 0)));
        }

        /// <summary>Sets an SDL game-controller axis of pad One; the triggers (4 left, 5 right) go from -32768, released, to 32767.</summary>
        public unsafe void Axis(int axis, short value)
        {
            Do(() => setAxis(pad, axis, value));
        }

        /// <summary>Runs the action on the game's thread and rethrows what it threw.</summary>
        public void Do(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Frames(int count)
        {
            Do(() => { for (int i = 0; i < count; i++) Step(); });
        }

        /// <summary>Steps frames until the condition holds, at most the given count.</summary>
        public bool FramesUntil(Func<bool> condition, int count)
        {
            bool reached = false;
            Do(() => { for (int i = 0; i < count && !(reached = condition()); i++) Step(); });
            return reached;
        }

        /// <summary>Reads a non-public field of the object or of a class it derives from.</summary>
        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null) return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public string State { get { string name = null; Do(() => name = Core.StateManager.CurrentState.Name); return name; } }

        /// <summary>Raises a pad press as InputManager raises it, on the game's thread.</summary>
        public void Press(Func<EventHandler<GPadArgs>> handler, PlayerIndex pad = PlayerIndex.One)
        {
            Do(() => handler()?.Invoke(Core.InputManager, new GPadArgs(pad)));
        }

        public void Dispose()
        {
            Do(() => Game.Dispose());
            work.CompleteAdding();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
