// A plain stand-in for the Unity engine: the host's side. It plays frames and sends the engine's
// messages, takes clicks, presses and edits, and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<string> log = new List<string>();
        static Dictionary<GameObject, (string path, string line)> shown = new Dictionary<GameObject, (string, string)>();
        static bool clicked;

        /// <summary>
        /// Empties the scene, for a new one to be built.
        /// </summary>
        public static void Clear()
        {
            roots.Clear();
            log.Clear();
            shown.Clear();
            clicked = false;
        }

        /// <summary>
        /// Awake once for every new behaviour, then Start once, then Update, then OnRenderImage on
        /// the behaviours of each camera's object.
        /// </summary>
        public static void Frame(float step)
        {
            Time.deltaTime = step;
            Input.mouseDown = clicked;
            clicked = false;
            List<(GameObject obj, string path, bool ui)> active = Active();
            List<MonoBehaviour> behaviours = active.SelectMany(a => a.obj.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                Call(behaviour, "Update");
            }
            foreach (Camera camera in active.Select(a => a.obj.GetComponent<Camera>()).Where(c => c != null))
            {
                foreach (MonoBehaviour behaviour in camera.gameObject.components.OfType<MonoBehaviour>())
                {
                    Call(behaviour, "OnRenderImage", camera.source, camera.target);
                }
            }
            Input.mouseDown = false;
        }

        /// <summary>
        /// A mouse click, seen by the next frame.
        /// </summary>
        public static void Click()
        {
            clicked = true;
        }

        /// <summary>
        /// Presses the button if it is shown and interactable, and says whether it did.
        /// </summary>
        public static bool Press(Button button)
        {
            if (!button.gameObject.activeInHierarchy || !button.interactable)
            {
                return false;
            }
            Try(() => button.onClick.Invoke());
            return true;
        }

        public static void EndEdit(InputField field, string text)
        {
            field.text = text;
            Try(() => field.onEndEdit.Invoke(text));
        }

        /// <summary>
        /// What changed on screen since the last print, one line per object, then the clips played
        /// and the errors logged.
        /// </summary>
        public static string Render()
        {
            List<string> lines = new List<string>();
            Dictionary<GameObject, (string path, string line)> now = new Dictionary<GameObject, (string, string)>();
            foreach ((GameObject obj, string path, bool ui) in Active())
            {
                string line = Describe(obj, path, ui);
                if (line == null)
                {
                    continue;
                }
                now[obj] = (path, line);
                if (!shown.TryGetValue(obj, out (string path, string line) old) || old.line != line)
                {
                    lines.Add(line);
                }
            }
            // An object that goes with its shown parent is not named again.
            foreach (KeyValuePair<GameObject, (string path, string line)> old in shown.Where(s => !now.ContainsKey(s.Key) && !Hidden(s.Key.transform.parent, now)))
            {
                lines.Add(old.Value.path + ": hidden");
            }
            lines.AddRange(log);
            log.Clear();
            shown = now;
            return string.Join(Environment.NewLine, lines);
        }

        static bool Hidden(Transform parent, Dictionary<GameObject, (string path, string line)> now)
        {
            return parent != null && shown.ContainsKey(parent.gameObject) && !now.ContainsKey(parent.gameObject);
        }

        static string Describe(GameObject obj, string path, bool ui)
        {
            List<string> parts = new List<string>();
            bool drawn = false;
            foreach (Component component in obj.components)
            {
                switch (component)
                {
                    case Text text when ui:
                        parts.Add("\"" + text.text + "\"" + (text.color.Equals(Color.red) ? " red" : "") + (text.fontStyle == FontStyle.Bold ? " bold" : ""));
                        break;
                    case InputField field when ui:
                        parts.Add("field \"" + field.text + "\"");
                        break;
                    case Button button when ui:
                        drawn = true;
                        if (!button.interactable)
                        {
                            parts.Add("disabled");
                        }
                        break;
                    case Image when ui:
                        drawn = true;
                        break;
                    case SpriteRenderer renderer:
                        parts.Add(renderer.sprite?.name ?? "no sprite");
                        break;
                    case Animator animator:
                        drawn = true;
                        parts.AddRange(animator.parameters.Where(p => p.Value).Select(p => p.Key));
                        break;
                    case Camera camera:
                        parts.Add("size " + Number(camera.orthographicSize));
                        if (camera.target.floats.TryGetValue("_Progress", out float progress))
                        {
                            parts.Add("progress " + Number(progress));
                        }
                        break;
                    case Canvas canvas:
                        parts.Add("scale factor " + Number(canvas.scaleFactor));
                        break;
                }
            }
            if (obj.transform.localScale.x != 1)
            {
                parts.Add("scale " + Number(obj.transform.localScale.x));
            }
            if (parts.Count == 0)
            {
                return drawn ? path : null;
            }
            return path + ": " + string.Join(", ", parts);
        }

        static string Number(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>
        /// The objects active in the hierarchy, depth first, with their paths and whether they lie
        /// under a Canvas.
        /// </summary>
        static List<(GameObject obj, string path, bool ui)> Active()
        {
            List<(GameObject, string, bool)> found = new List<(GameObject, string, bool)>();
            foreach (Transform root in roots.ToList())
            {
                Walk(root, "", false, found);
            }
            return found;
        }

        static void Walk(Transform transform, string path, bool ui, List<(GameObject, string, bool)> found)
        {
            GameObject obj = transform.gameObject;
            if (!obj.activeSelf)
            {
                return;
            }
            path += obj.name;
            ui |= obj.GetComponent<Canvas>() != null;
            found.Add((obj, path, ui));
            foreach (Transform child in transform.children.ToList())
            {
                Walk(child, path + "/", ui, found);
            }
        }

        internal static void Send(GameObject obj, string methodName, params object[] args)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToList())
            {
                received |= Call(behaviour, methodName, args);
            }
            if (!received)
            {
                log.Add("error: SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// Calls the message on a behaviour still active in the hierarchy, public or private, and
        /// says whether it has one.
        /// </summary>
        static bool Call(MonoBehaviour behaviour, string methodName, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || !behaviour.gameObject.activeInHierarchy)
            {
                return false;
            }
            Try(() => method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null));
            return true;
        }

        /// <summary>
        /// An exception is logged as an error line, and play goes on.
        /// </summary>
        static void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                log.Add("error: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
