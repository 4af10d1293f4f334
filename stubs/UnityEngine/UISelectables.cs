// Stand-in for Unity UI's controls (UnityEngine.UI.Selectable, Button, InputField, Dropdown): they hold their values and raise their events as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        // Interactable only if every CanvasGroup above it allows interaction (up to one that ignores its parents).
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // Host API (Unity keeps Press private): what a tap does, run onClick if the button is active and interactable.
        public void Press()
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        // Sent when the player ends an edit (not when the code sets text).
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text { get; set; } = string.Empty;
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int v;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        // As in Unity: clamped to the options, ignored when unchanged or when there are no options.
        public int value
        {
            get => v;
            set
            {
                if (value == v || options.Count == 0) return;
                v = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string s in texts) options.Add(new OptionData(s));
        }
    }
}
