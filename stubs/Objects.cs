// Stand-in for the Unity engine (namespace UnityEngine): scene objects, components and assets. It renders
// nothing; assets are blank placeholders named after their paths. Not Unity's code; written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum Space { World, Self }
    public enum PrimitiveType { Cube, Cylinder }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Removes the object, and recursively its children, at once; Unity delays destruction
        /// until after the current Update loop and also accepts components, which here fail the
        /// GameObject cast.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = (GameObject)obj;
            go.transform.parent = null;
            foreach (Transform child in go.transform.children.ToList())
            {
                Destroy(child.gameObject);
            }
            PlayerLoop.objects.Remove(go);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool active = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.Find(c => type.IsInstanceOfType(c)); }

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform.children)
            {
                child.gameObject.SetActiveRecursively(state);
            }
        }

        public static GameObject Find(string name)
        {
            return PlayerLoop.objects.Find(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<Renderer>();
            go.AddComponent<Collider>();
            return go;
        }

        /// <summary>
        /// Calls the named method, public or not, on each component that has it, with the value when
        /// the method takes one. An exception is printed, as Unity logs it, and the run goes on.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component c in components.ToList())
            {
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == methodName)
                    .OrderBy(x => x.GetParameters().Length == (value == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
                if (m != null)
                {
                    received = true;
                    PlayerLoop.Invoke(() => m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value }));
                }
            }
            if (!received)
            {
                Debug.Log("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Adds the parent's position only, ignoring its rotation and scale, unlike Unity,
            // which applies the parent's whole transform.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return new Coroutine(routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get { return PlayerLoop.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.camera).FirstOrDefault(); }
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }

        // A perspective view along the transform's forward axis (local z), its top along local y.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float halfHeight = v.z * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return transform.position + transform.rotation * new Vector3((2 * v.x - 1) * halfWidth, (2 * v.y - 1) * halfHeight, v.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(transform.position, (ScreenToWorldPoint(new Vector3(p.x, p.y, 1)) - transform.position).normalized);
        }
    }

    public class Collider : Component { }
    public class Texture : Object { }
    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioSource : Component
    {
        public void Play() { Console.WriteLine("sound: " + name); }
    }

    public static class Resources
    {
        /// <summary>
        /// Always returns a new Material named after the path, even when no such asset exists;
        /// Unity's Resources.Load returns null for a missing path.
        /// </summary>
        public static Object Load(string path) { return new Material { name = path }; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static void Quit()
        {
            foreach (GameObject go in PlayerLoop.objects.ToList())
            {
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>())
                {
                    PlayerLoop.Call(b, "OnApplicationQuit");
                }
            }
            PlayerLoop.quit = true;
        }
    }
}
