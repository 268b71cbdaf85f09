// A plain stand-in for the Unity engine: the UI components. They show only under a Canvas.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.black;
        public FontStyle fontStyle;
    }

    public class Image : MonoBehaviour
    {
    }

    /// <summary>
    /// A press reaches onClick only when the button is active in the hierarchy and interactable.
    /// </summary>
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }
}
