// A stand-in for the engine's UI button, text and events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Nothing in this stub fires onClick or reads interactable; Unity's Button fires onClick on a
    /// click only while interactable.
    /// </summary>
    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Text : Component
    {
        public string text = "";
    }
}
