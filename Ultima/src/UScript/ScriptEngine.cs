using Ultima.Enums;
using Ultima.Module;

namespace Ultima.UScript
{
    public class ScriptEngine
    {
        public ScriptEngine()
        { }

        /// <summary>
        /// Run a script from a name
        /// </summary>
        /// <param name="script">Script class name</param>
        /// <param name="parseArgs">the paht,index etc..</param>
        public void Run(string script, string parseArgs)
        {
            // Unknown names are ignored silently; Get gives an empty Script for them instead.
            switch (script)
            {
                case "ExitGame":
                    new ExitGame().Run();
                    break;
                case "ChangeState":
                    // parseArgs goes to the script as given; Run(string) passes an empty string,
                    // which scripts needing a path or index receive unchanged.
                    new ChangeState(parseArgs).Run();
                    break;
                case "ChangeScreen":
                    new ChangeScreen(parseArgs).Run();
                    break;
                case "LoadGame":
                    new LoadGame(parseArgs).Run();
                    break;
                case "SaveGame":
                    new SaveGame(parseArgs).Run();
                    break;
                case "ToggleOSD":
                    new ToggleOsd().Run();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Run a script from a name
        /// </summary>
        /// <param name="script">Script class name</param>
        public void Run(string script)
        {
            // Only for scripts that need no arguments, such as ExitGame and ToggleOSD.
            Run(script, string.Empty);
        }

        /// <summary>
        /// Create Script instance
        /// </summary>
        /// <param name="script">Script class name</param>
        /// <param name="parseArgs">the paht,index etc..</param>
        public Script Get(string script, string parseArgs)
        {
            // Each call builds a new instance, so callers may keep or change it without affecting
            // later calls.
            switch (script)
            {
                case "ExitGame":
                    return new ExitGame();
                case "ChangeState":
                    return new ChangeState(parseArgs);
                case "ChangeScreen":
                    return new ChangeScreen(parseArgs);
                case "LoadGame":
                    return new LoadGame(parseArgs);
                case "SaveGame":
                    return new SaveGame(parseArgs);
                case "ToggleOSD":
                    return new ToggleOsd();
                default:
                    // Names not in the list give an empty Script rather than null, so callers need
                    // not check for null.
                    return new Script(string.Empty);
            }
        }

        /// <summary>
        /// Create Script instance
        /// </summary>
        /// <param name="script">Script class name</param>
        public Script Get(string script)
        {
            return Get(script, string.Empty);
        }
    }
}
