// The scenes the Host can start, each built in code as its scene file would hold it.
using UnityEngine;

static class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene("launcher", LauncherScene.Build);
        EngineLoop.RegisterScene("configurator", ConfiguratorScene.Build);
        EngineLoop.RegisterScene("level", LevelScene.Build);
    }
}
