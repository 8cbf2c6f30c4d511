// Stand-in for Unity's scene loading (not Unity): one loaded scene, built again by the builder that
// the host registered for its name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        internal static Scene _loaded;

        /// <summary>The host names the builder that stands for a scene file.</summary>
        public static void RegisterBuilder(string sceneName, Action build) => _builders[sceneName] = build;

        /// <summary>Destroys every object, then builds the scene again.</summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in GameObject._all.ToArray())
            {
                Object.Destroy(go);
            }
            _loaded = new Scene { name = sceneName };
            _builders[sceneName]();
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            foreach (GameObject go in GameObject._all.Where(go => go.scene.name == sourceScene.name))
            {
                go.scene = destinationScene;
            }
        }
    }
}
