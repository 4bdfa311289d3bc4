// Stand-in for Unity: objects, components, behaviours and transforms of the running scene.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        public override string ToString () { return name; }

        public static T FindObjectOfType<T> () where T : Component {
            foreach (GameObject g in Engine.objects) if (g.activeInHierarchy && g.GetComponent<T>() != null) return g.GetComponent<T>();
            return null;
        }

        public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
            GameObject g = Copy(original);
            g.transform.position = position;
            g.transform.rotation = rotation;
            return g;
        }

        static GameObject Copy (GameObject original) {
            GameObject g = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            // Fields are copied shallowly, so a reference to an object inside the original still
            // points at the original, where Unity retargets it to the matching clone.
            foreach (Component c in original.components) if (!(c is Transform)) g.components.Add(c.Clone(g));
            foreach (Transform child in original.transform.children) {
                Transform t = Copy(child.gameObject).transform;
                t.parent = g.transform;
                t.localPosition = child.localPosition;
                t.localRotation = child.localRotation;
            }
            return g;
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject (string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only sets the flag; Unity would also send OnEnable or OnDisable.
        /// </summary>
        public void SetActive (bool value) { activeSelf = value; }
        public T GetComponent<T> () where T : Component { return components.Find(c => c is T) as T; }

        public T AddComponent<T> () where T : Component, new() {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public bool CompareTag (string tag) { return gameObject.tag == tag; }
        public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T>(); }

        internal Component Clone (GameObject g) {
            // MemberwiseClone also copies started, so cloning a behaviour that has already started
            // gives a copy that never receives Start, unlike Unity.
            Component c = (Component)MemberwiseClone();
            c.gameObject = g;
            if (c is MeshRenderer r) r.material = new Material { color = r.material.color };
            return c;
        }
    }

    public class MonoBehaviour : Component {
        internal bool started;

        internal object Send (string message, params object[] args) {
            MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m == null ? null : m.Invoke(this, args);
        }

        public void Invoke (string methodName, float time) { Engine.After(time, () => Send(methodName)); }
        public void StartCoroutine (string methodName, object value) { Engine.Step((IEnumerator)Send(methodName, value)); }
        public static void print (object message) { Debug.Log(message); }
    }

    public class Transform : Component {
        public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.identity;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 position {
            // Parent scale is ignored here, unlike Unity, whose world position scales by each
            // parent's localScale.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Transform parent {
            get { return parentTransform; }
            set {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Transform GetChild (int index) { return children[index]; }
    }
}
