// Stand-in for the post-processing stack v1 (UnityEngine.PostProcessing), not rebuilt: a renderer
// stand-in. Nothing is drawn; the behaviour holds its profile and the profile holds the chromatic
// aberration settings the game writes. MaterialFactory (src/) is the game's own file in this namespace.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile = new PostProcessingProfile();
    }

    [Serializable]
    public class PostProcessingProfile
    {
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
    }

    [Serializable]
    public class ChromaticAberrationModel
    {
        [Serializable]
        public struct Settings
        {
            public float intensity;
        }

        [SerializeField] Settings m_Settings;

        /// <summary>A copy: the game changes the copy and writes it back.</summary>
        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }

    public static class GraphicsUtils
    {
        public static void Destroy(UnityEngine.Object obj)
        {
            if (obj != null) UnityEngine.Object.Destroy(obj);
        }
    }
}
