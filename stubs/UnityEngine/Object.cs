// Stand-in for the Unity engine: objects, components, transforms and MonoBehaviour messages and
// coroutines, written from what the game's scripts call. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Equals is plain reference equality here. Unity's Equals uses the same null-aware
        /// comparison as ==, so there a destroyed object equals null.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Gives only the name. Unity's Object.ToString appends the type in parentheses after the
        /// name.
        /// </summary>
        public override string ToString() { return name; }

        /// <summary>Clones the hierarchy with its components; references into it point at the clone.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, null, map);
            clone.name = original.name + "(Clone)";
            clone.transform.localPosition = original.transform.position;
            clone.transform.localRotation = original.transform.rotation;
            foreach (var pair in map)
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    foreach (FieldInfo field in Host.SerializedFields(source.GetType()))
                        field.SetValue(pair.Value, Remap(field.GetValue(source), map));
                }
            }
            if (clone.activeInHierarchy) clone.Propagate(true);
            return clone;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { selfActive = source.selfActive };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.Attach(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (!(value is IList list)) return value;
            IList copy = value is Array array
                ? Array.CreateInstance(array.GetType().GetElementType(), array.Length)
                : (IList)Activator.CreateInstance(value.GetType());
            for (int i = 0; i < list.Count; i++)
            {
                if (copy is Array) copy[i] = Remap(list[i], map);
                else copy.Add(Remap(list[i], map));
            }
            return copy;
        }

        /// <summary>Removes the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Host.destroyQueue.Add(obj);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T found && (!(c is Behaviour b) || b.enabled)) return found;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get { return selfActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal Component Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
            if (activeInHierarchy && c is MonoBehaviour mb) mb.Activate();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        // This object's activeInHierarchy just turned on or off: tell its components and children.
        internal void Propagate(bool on)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (on) mb.Activate();
                    else mb.Deactivate();
                }
                else if (!on) c.Deactivated();
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.selfActive) child.gameObject.Propagate(on);
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
                received |= mb.Send(methodName);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        /// <summary>Depth first through the active hierarchy, this object included.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                found = child.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        internal virtual void Deactivated() { }

        internal virtual void Tick(float deltaTime) { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy) mb.Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && gameObject.activeInHierarchy) Send("OnEnable");
        }

        internal void Deactivate()
        {
            if (awoken && enabled) Send("OnDisable");
            StopAllCoroutines();
        }

        /// <summary>Finds the message by name, the most derived first; an exception is logged, as Unity does.</summary>
        internal bool Send(string methodName, params object[] args)
        {
            MethodInfo method = Host.FindMethod(GetType(), methodName, args.Length);
            if (method == null) return false;
            try { method.Invoke(this, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            return true;
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Host.FindMethod(GetType(), methodName, 1) ?? Host.FindMethod(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!Startable()) return null;
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return Begin((IEnumerator)method.Invoke(this, args), methodName);
        }

        bool Startable()
        {
            if (gameObject.activeInHierarchy) return true;
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return false;
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (!Startable()) return null;
            var c = new Coroutine { routine = routine, methodName = methodName, owner = this };
            routines.Add(c);
            Host.Advance(c);
            return c;
        }

        /// <summary>Stops the coroutines started with that method name only.</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in routines.Where(r => r.methodName == methodName).ToArray()) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in routines.ToArray()) c.Stop();
        }

        /// <summary>Calls the method later; it fires while the object is inactive too.</summary>
        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new KeyValuePair<double, Action>(Time.time + time, () => { if (!destroyed) Send(methodName); }));
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal string methodName;
        internal MonoBehaviour owner;
        internal Coroutine waiter;
        internal double resumeAt;
        internal int stepFrame;
        internal bool done, stopped;

        internal void Stop()
        {
            stopped = true;
            owner.routines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }

        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        /// <summary>
        /// Private here, while Unity exposes lossyScale as a public read-only property.
        /// </summary>
        Vector3 lossyScale { get { return parent == null ? localScl : Vector3.Scale(parent.lossyScale, localScl); } }

        public Vector3 position
        {
            get { return parent == null ? localPos : parent.rotation * Vector3.Scale(parent.lossyScale, localPos) + parent.position; }
            set { localPos = parent == null ? value : Vector3.Unscale(Quaternion.Inverse(parent.rotation) * (value - parent.position), parent.lossyScale); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRot : parent.rotation * localRot; }
            set { localRot = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0f, 0f, 1f); }
            set { if (value.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right { get { return rotation * new Vector3(1f, 0f, 0f); } }

        /// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                bool wasActive = gameObject.activeInHierarchy;
                Attach(value);
                rotation = worldRotation;
                position = worldPosition;
                localScl = value == null ? worldScale : Vector3.Unscale(worldScale, value.lossyScale);
                if (wasActive != gameObject.activeInHierarchy) gameObject.Propagate(!wasActive);
            }
        }

        internal void Attach(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>Moves in this transform's own space.</summary>
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : rotation * translation; }

        public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }
    }
}
