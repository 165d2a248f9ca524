// Stand-in for the game pad, which these machines lack. Loaded as a .NET startup hook
// (DOTNET_STARTUP_HOOKS=<path>/VirtualGamePad.dll), it leaves the program as it is: once MonoGame
// has started SDL's game-controller subsystem, it attaches one SDL virtual game controller and copies the
// keyboard onto its buttons every few milliseconds, so MonoGame reports a connected pad as
// PlayerIndex.One and the game's own input path runs unchanged.
//
// Keys: arrows = D-pad, Enter = Start, Backspace = Back, Z = A, X = B, C = X, V = Y.
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal static unsafe class StartupHook
{
    const int SdlInitGameController = 0x2000, SdlJoystickTypeGameController = 1, SdlControllerButtons = 15;
    const int RtldNow = 2, RtldNoLoad = 4;

    // SDL scancode for each SDL game-controller button, by button number (0 = unused).
    static readonly int[] KeyOfButton =
    {
        29, // A: Z
        27, // B: X
        6,  // X: C
        25, // Y: V
        42, // Back: Backspace
        0,  // Guide
        40, // Start: Enter
        0, 0, 0, 0, // sticks and shoulders
        82, // D-pad up: Up
        81, // D-pad down: Down
        80, // D-pad left: Left
        79, // D-pad right: Right
    };

    [DllImport("libc.so.6")]
    static extern IntPtr dlopen(string file, int mode);

    public static void Initialize()
    {
        new Thread(Run) { IsBackground = true, Name = "VirtualGamePad" }.Start();
    }

    static void Run()
    {
        // Waits for the SDL library that MonoGame loaded, and for its game-controller subsystem, so that
        // the new controller is announced to MonoGame as a game pad.
        IntPtr sdl;
        while ((sdl = dlopen("libSDL2-2.0.so.0", RtldNow | RtldNoLoad)) == IntPtr.Zero)
            Thread.Sleep(20);

        var wasInit = (delegate* unmanaged<uint, uint>)NativeLibrary.GetExport(sdl, "SDL_WasInit");
        var attach = (delegate* unmanaged<int, int, int, int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual");
        var open = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
        var setButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
        var keyboard = (delegate* unmanaged<int*, byte*>)NativeLibrary.GetExport(sdl, "SDL_GetKeyboardState");

        while ((wasInit(SdlInitGameController) & SdlInitGameController) == 0)
            Thread.Sleep(20);

        IntPtr pad = open(attach(SdlJoystickTypeGameController, 6, SdlControllerButtons, 0));
        byte* keys = keyboard(null);

        while (true)
        {
            for (int button = 0; button < SdlControllerButtons; button++)
                if (KeyOfButton[button] != 0)
                    setButton(pad, button, keys[KeyOfButton[button]]);
            Thread.Sleep(5);
        }
    }
}
