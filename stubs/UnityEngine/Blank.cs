// Stand-in for Unity: blank art, sound, UI and ads that print what they are asked to do, and the scene loader.
namespace UnityEngine {
    public class Material : Object {
        public Color color;
    }

    public class MeshRenderer : Component {
        public Material material = new Material();
    }

    public class ParticleSystem : Component {
        public Color startColor;
    }

    public class Animator : Component {
        /// <summary>
        /// Does nothing here; in Unity it sets an animator trigger.
        /// </summary>
        public void SetTrigger (string name) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component {
        public void Play () { }
        public void PlayOneShot (AudioClip clip) { Debug.Log("sound: " + clip); }
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text;
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public int buildIndex;
    }

    public static class SceneManager {
        public static Scene GetActiveScene () { return new Scene(); }

        public static void LoadScene (int sceneBuildIndex) {
            Debug.Log("scene " + sceneBuildIndex + " loads");
            // Rebuilds the same scene after this frame, whatever the index.
            Engine.loadPending = true;
        }
    }
}

namespace UnityEngine.Advertisements {
    public static class Advertisement {
        public static void Show (string placementId) { Debug.Log("ad shown: '" + placementId + "'"); }
    }
}
