// Stand-in for Unity's UI, events and TextMesh Pro components that the game calls: plain data
// holders whose events run their listeners; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEventBase {
        internal List<Delegate> listeners = new List<Delegate>();

        internal UnityEventBase Copy() {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>(listeners);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) { call(); } }
    }

    public class UnityEvent<T> : UnityEventBase {
        public void AddListener(UnityAction<T> call) { listeners.Add(call); }
        public void Invoke(T arg) { foreach (UnityAction<T> call in listeners.ToList()) { call(arg); } }
    }
}

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        public Color color = new Color(1, 1, 1);
        public Material material;
    }

    public class Image : Graphic {
        public enum Type { Simple, Filled }
        public Type type;
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic {
        public Texture texture;
    }

    public class Button : Behaviour {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class Slider : Behaviour {
        /// <summary>
        /// A plain field in this stub: assigning it neither clamps to a range nor raises
        /// onValueChanged, which setting Unity's Slider.value does.
        /// </summary>
        public float value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
    }
}

namespace TMPro {
    public enum TextAlignmentOptions { Left, Center }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic {
        public string text = "";
        public TextAlignmentOptions alignment;
    }

    public class TMP_InputField : UnityEngine.Behaviour {
        /// <summary>
        /// Assigning text here raises no onValueChanged, unlike TMP_InputField's text property.
        /// </summary>
        public string text = "";
        public bool interactable = true;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class TMP_Dropdown : UnityEngine.Behaviour {
        public int value;
    }
}
