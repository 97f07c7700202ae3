using UnityEngine;

/// <summary>
/// The scenes of the build, in build order, as the engine's build settings list them.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("Main Menu", BuildMainMenu);
        Host.RegisterScene("Stage 1", BuildStage1);
        Host.RegisterScene("Tutorial Stage", BuildTutorialStage);
    }
}
