using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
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

        public GameFixture()
        {
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            Do(() => { Game = new global::NoPainNoBrain.NoPainNoBrain(); Game.RunOneFrame(); });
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
            Do(() => { for (int i = 0; i < count; i++) Game.RunOneFrame(); });
        }

        /// <summary>Steps frames until the condition holds, at most the given count.</summary>
        public bool FramesUntil(Func<bool> condition, int count)
        {
            bool reached = false;
            Do(() => { for (int i = 0; i < count && !(reached = condition()); i++) Game.RunOneFrame(); });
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
