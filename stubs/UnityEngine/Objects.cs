// Stand-in for the Unity 4 engine (UnityEngine.dll): objects, components and transforms, with the
// engine's null rules for destroyed objects. Written for this project; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 660, 661

namespace UnityEngine {
    public class Object {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b) {
            return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Casting to GameObject makes a Component argument throw in this stub. Unity copies the
        /// component's whole object and returns the copied component.
        /// </summary>
        public static Object Instantiate(Object original) { return Engine.Copy((GameObject)original); }

        public static void DestroyImmediate(Object obj) {
            GameObject go = obj as GameObject;
            if (go != null) Engine.DestroyTree(go);
            else if (obj is Component) Engine.Remove((Component)obj);
            else if (!ReferenceEquals(obj, null)) obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target is Component ? ((Component)target).gameObject : (GameObject)target;
            go.transform.root.gameObject.keep = true;
        }
    }

    public sealed class GameObject : Object {
        public string tag = "Untagged";
        public int layer;
        internal bool active = true, prefab, keep;
        internal List<Component> components = new List<Component>();
        readonly Transform own_transform;

        public GameObject(string name) {
            this.name = name;
            prefab = Engine.building_prefab;
            own_transform = new Transform();
            Engine.Attach(this, own_transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return own_transform; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) {
            active = value;
            if (value) Engine.AwakeTree(this);
        }

        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type);
            Engine.Attach(this, c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        // Active objects only, this one and every child below it.
        public T[] GetComponentsInChildren<T>() where T : Component {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found) where T : Component {
            if (!activeInHierarchy) return;
            foreach (Component c in components) if (c is T && !c.destroyed) found.Add((T)c);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Collect(found);
        }

        public static GameObject FindWithTag(string tag) {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject go in Engine.objects) if (go.tag == tag && go.activeInHierarchy && !go.prefab && !go.destroyed) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return Engine.objects.FindAll(go => go.tag == tag && go.activeInHierarchy && !go.prefab && !go.destroyed).ToArray();
        }

        // Calls the method on every behaviour of this object that has it.
        public void SendMessage(string methodName, object value) {
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, methodName, value);
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
    }

    public class Component : Object {
        internal GameObject owner;
        internal bool awoken, started;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        // Runs the routine up to its first yield now; each later frame resumes it after Update.
        public void StartCoroutine(IEnumerator routine) {
            // Nothing is returned here, where Unity returns a Coroutine.
            if (routine.MoveNext()) Engine.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
        }
    }

    public enum Space { World, Self }

    public class Transform : Component {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal List<Transform> children = new List<Transform>();
        Transform parent_transform;

        public Transform parent {
            get { return parent_transform; }
            // Setting the parent keeps localPosition and localRotation in this stub, so the world
            // position moves with the new parent. Unity instead keeps the world position and
            // changes the local one.
            set {
                if (parent_transform != null) parent_transform.children.Remove(this);
                parent_transform = value;
                if (value != null) value.children.Add(this);
            }
        }

        public Transform root { get { return parent_transform == null ? this : parent_transform.root; } }

        public Vector3 position {
            // Parent scale is ignored here, unlike Unity, where the parent's scale also multiplies
            // the local position.
            get { return parent_transform == null ? localPosition : parent_transform.position + parent_transform.rotation * localPosition; }
            set { localPosition = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * (value - parent_transform.position); }
        }

        public Quaternion rotation {
            get { return parent_transform == null ? localRotation : parent_transform.rotation * localRotation; }
            set { localRotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 InverseTransformPoint(Vector3 point) { return Quaternion.Inverse(rotation) * (point - position); }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        // The older form: about an axis through this transform, the angle in radians.
        public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation; }

        public void Translate(float x, float y, float z, Space relativeTo) {
            Vector3 move = new Vector3(x, y, z);
            position += relativeTo == Space.Self ? rotation * move : move;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        /// <summary>
        /// The required type is ignored in this stub, so AddComponent never adds it. Unity adds the
        /// required component first.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
