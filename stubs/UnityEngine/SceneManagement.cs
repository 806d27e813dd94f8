// Stand-in for the Unity engine: SceneManager with scenes built by code the host registers
// (not the real engine). AddScene is stand-in only.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; private set; }
        public int buildIndex { get; private set; }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static Scene active = new Scene("", -1);
        static int pending = -1;

        // Raised after the loaded scene's Awake/OnEnable pass.
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Stand-in only: the build index is the order of adding; adding a name again replaces its
        // builder and keeps its index. The builder creates the scene's objects; no Awake/OnEnable
        // is sent while it runs.
        public static void AddScene(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.Key == name);
            if (i >= 0) scenes[i] = new KeyValuePair<string, Action>(name, build);
            else scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene() { return active; }

        // Loads at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            pending = scenes.FindIndex(s => s.Key == sceneName);
            if (pending < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added (SceneManager.AddScene)");
        }

        internal static void Reset()
        {
            active = new Scene("", -1);
            pending = -1;
            sceneLoaded = null;
        }

        // Destroys the scene's roots not kept by DontDestroyOnLoad, builds the scene (an exception
        // in the builder goes to the caller), wakes it (Awake then OnEnable per component), then
        // raises sceneLoaded.
        internal static void LoadPending()
        {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parentT, null) && !go.isPrefab && !go.keep) Engine.DestroyNow(go);
            }
            Engine.hold++;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                Engine.hold--;
            }
            active = new Scene(scenes[index].Key, index);
            Engine.WakeAll();
            try
            {
                sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
