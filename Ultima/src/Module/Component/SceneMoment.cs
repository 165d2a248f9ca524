/*
 * Orders a scene's stages from not started through fade-in, dialog and ending.
 */
namespace Ultima.Module.Component
{
    public enum SceneMoment
    {
        NotStarted = 0,
        FadeIn,
        Loaded,
        PrepareDialog,
        Dialog,
        EndDialog,
        Ended,
        SceneEnded
    }
}
