// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement), for running the game's
// scripts without Unity. The host registers a builder per scene (Engine.RegisterScene).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // At the end of the frame (at once outside a frame): the scene's objects are destroyed
        // (not the kept ones), then the builder runs.
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            Scene scene = new Scene();
            scene.name = Engine.ActiveScene;
            return scene;
        }
    }
}
