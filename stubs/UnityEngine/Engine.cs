// Stand-in for Unity: the frame loop, time, input, camera, physics, saved preferences and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Engine {
        public static List<GameObject> objects = new List<GameObject>();
        internal static bool loadPending;
        static Action buildScene;
        static List<(float due, Action run)> timers = new List<(float, Action)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void Load (Action build) {
            buildScene = build;
            objects.Clear();
            timers.Clear();
            touching.Clear();
            Time.timeSinceLevelLoad = 0;
            build();
        }

        public static GameObject Asset (GameObject g) {
            objects.Remove(g);
            foreach (Transform child in g.transform.children) Asset(child.gameObject);
            return g;
        }

        internal static void After (float delay, Action run) { timers.Add((Time.timeSinceLevelLoad + delay, run)); }
        /// <summary>
        /// A yield other than WaitForSeconds can resume later in the same frame's timer pass here,
        /// where Unity resumes it the next frame.
        /// </summary>
        internal static void Step (IEnumerator routine) { if (routine.MoveNext()) After((routine.Current as WaitForSeconds)?.seconds ?? 0, () => Step(routine)); }
        static MonoBehaviour[] Behaviours (GameObject g) { return g.activeInHierarchy ? g.components.OfType<MonoBehaviour>().ToArray() : new MonoBehaviour[0]; }

        public static void Frame () {
            for (int i = 0; i < objects.Count; i++) {
                foreach (MonoBehaviour b in Behaviours(objects[i])) if (!b.started) {
                    b.started = true;
                    b.Send("Start");
                }
            }
            Triggers();
            foreach (GameObject g in objects.ToArray()) foreach (MonoBehaviour b in Behaviours(g)) if (b.started) b.Send("Update");
            float now = Time.timeSinceLevelLoad + 0.001f;
            var due = timers.FindAll(t => t.due <= now);
            timers.RemoveAll(t => t.due <= now);
            foreach (var t in due) t.run();
            Time.timeSinceLevelLoad += Time.deltaTime;
            Input.keys.Clear();
            Array.Clear(Input.down);
            if (loadPending) {
                loadPending = false;
                Load(buildScene);
            }
        }

        internal static List<(Collider collider, Vector3 centre)> Colliders () {
            var list = new List<(Collider, Vector3)>();
            foreach (GameObject g in objects) if (g.activeInHierarchy && g.GetComponent<Collider>() != null) list.Add((g.GetComponent<Collider>(), g.transform.position));
            return list;
        }

        /// <summary>
        /// Only OnTriggerEnter is sent here, never OnTriggerStay or OnTriggerExit as in Unity.
        /// </summary>
        static void Triggers () {
            var all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var t in all) if (t.collider.isTrigger) foreach (var c in all) if (!c.collider.isTrigger && Overlap(t.centre - c.centre, (t.collider.size + c.collider.size) * 0.5f)) now.Add((t.collider, c.collider));
            foreach (var (t, c) in now) if (!touching.Contains((t, c))) {
                foreach (MonoBehaviour b in Behaviours(t.gameObject)) b.Send("OnTriggerEnter", c);
                foreach (MonoBehaviour b in Behaviours(c.gameObject)) b.Send("OnTriggerEnter", t);
            }
            touching = now;
        }

        internal static bool Overlap (Vector3 d, Vector3 half) { return Math.Abs(d.x) < half.x && Math.Abs(d.y) < half.y && Math.Abs(d.z) < half.z; }
    }

    public static class Time {
        /// <summary>
        /// Time advances a fixed 1/30 s per frame here, where Unity's deltaTime follows real frame
        /// length.
        /// </summary>
        public static float deltaTime = 1 / 30f, timeSinceLevelLoad;
    }

    public static class Input {
        public static HashSet<string> keys = new HashSet<string>();
        public static bool[] down = new bool[3], held = new bool[3];
        public static Vector3 mousePosition;
        public static bool GetKeyDown (string name) { return keys.Contains(name); }
        public static bool GetMouseButtonDown (int button) { return down[button]; }
        public static bool GetMouseButton (int button) { return held[button]; }
    }

    public static class Screen {
        /// <summary>
        /// Fixed here, where Unity reports the actual display size.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public class Camera : Component {
        public static Camera main { get { return Engine.objects.Find(g => g.tag == "MainCamera" && g.activeInHierarchy)?.GetComponent<Camera>(); } }
        public Vector3 ScreenToViewportPoint (Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
    }

    public class Collider : Component {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;
    }

    public struct RaycastHit {
        public Collider collider;
    }

    public static class Physics {
        /// <summary>
        /// Boxes are axis-aligned here, ignoring rotation and scale, unlike Unity colliders.
        /// </summary>
        public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = new RaycastHit();
            direction = direction * (1 / direction.magnitude);
            foreach (var (c, centre) in Engine.Colliders()) {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                Vector3 half = c.size * 0.5f;
                if (Engine.Overlap(origin - centre, half)) continue;
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3; i++) {
                    if (Math.Abs(direction[i]) < 1e-6f) {
                        if (Math.Abs(origin[i] - centre[i]) >= half[i]) far = -1;
                        continue;
                    }
                    float t1 = (centre[i] - half[i] - origin[i]) / direction[i], t2 = (centre[i] + half[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) {
                    maxDistance = near;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class WaitForSeconds {
        public float seconds;
        public WaitForSeconds (float seconds) { this.seconds = seconds; }
    }

    public static class PlayerPrefs {
        /// <summary>
        /// Unlike Unity, values are kept only as ints, one key=value line each, in this text file
        /// in the working directory.
        /// </summary>
        const string file = "PlayerPrefs.txt";

        static Dictionary<string, int> Read () {
            return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
        }

        public static bool HasKey (string key) { return Read().ContainsKey(key); }
        public static int GetInt (string key) { return Read().GetValueOrDefault(key); }

        public static void SetInt (string key, int value) {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug {
        public static void Log (object message) { Console.WriteLine(message); }
        /// <summary>
        /// Only logs here; Unity pauses the editor.
        /// </summary>
        public static void Break () { Log("Debug.Break: paused"); }
    }
}
