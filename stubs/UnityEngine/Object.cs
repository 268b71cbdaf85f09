// A plain stand-in for the Unity engine: objects, components and the scene hierarchy.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// A deep copy of the object, its children and their components, at the scene's root.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = Copy(original);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject Copy(GameObject original)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                {
                    // Unity runs Awake on an active clone inside Instantiate; clearing these flags
                    // leaves Awake and Start to the host's next frame.
                    behaviour.awoken = behaviour.started = false;
                }
                if (clone is Button button)
                {
                    button.onClick = new UnityEvent();
                }
                if (clone is InputField field)
                {
                    field.onEndEdit = new UnityEvent<string>();
                }
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject).transform.parent = copy.transform;
            }
            return copy;
        }

        /// <summary>
        /// The object leaves its parent and the scene at once and gets no more messages.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            // Unity removes a destroyed object only after the current Update loop; this stub takes
            // it out of its parent and the roots at once.
            obj.transform.parent = null;
            Host.roots.Remove(obj.transform);
            obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.roots.Add(transform);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Unity calls OnEnable or OnDisable from SetActive; this stub only stores the flag.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The object itself first, then its children depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            // Unity's GetComponentInChildren without arguments skips inactive objects; this stub
            // searches every child whatever its active state.
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public void SendMessage(string methodName)
        {
            Host.Send(this, methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            Host.Send(this, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>
        /// Setting it moves the object to the end of the new parent's children, or of the scene's
        /// roots.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                (parentTransform == null ? Host.roots : parentTransform.children).Remove(this);
                parentTransform = value;
                (value == null ? Host.roots : value.children).Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }
}
