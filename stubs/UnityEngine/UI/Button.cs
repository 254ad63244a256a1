// Stand-in for Unity's UnityEngine.UI.Button, written for this project: onClick with its listeners; the
// host's Click invokes it when the button is interactable.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        /// <summary>The click event: listeners run in the order added.</summary>
        [Serializable]
        public class ButtonClickedEvent
        {
            private readonly List<Action> m_Listeners = new List<Action>();
            // The button this event belongs to (null for a free-standing event).
            internal Button owner;

            public void AddListener(Action call)
            {
                if (call == null)
                    throw new ArgumentNullException("call");
                m_Listeners.Add(call);
            }

            public void RemoveAllListeners()
            {
                m_Listeners.Clear();
            }

            /// <summary>Runs the listeners present when called (one added or removed meanwhile counts from the
            /// next call).</summary>
            public void Invoke()
            {
                foreach (Action call in m_Listeners.ToArray())
                    call();
            }

            internal ButtonClickedEvent CopyFor(Button button)
            {
                ButtonClickedEvent copy = new ButtonClickedEvent();
                copy.m_Listeners.AddRange(m_Listeners);
                copy.owner = button;
                return copy;
            }
        }

        private ButtonClickedEvent m_OnClick;

        public Button()
        {
            m_OnClick = new ButtonClickedEvent();
            m_OnClick.owner = this;
        }

        /// <summary>
        /// The click event. A clone (Instantiate) starts with a copy of the original's listeners and then
        /// has its own: adding to one never adds to the other.
        /// </summary>
        public ButtonClickedEvent onClick
        {
            get
            {
                if (m_OnClick == null)
                {
                    m_OnClick = new ButtonClickedEvent();
                    m_OnClick.owner = this;
                }
                else if (!ReferenceEquals(m_OnClick.owner, this))
                {
                    m_OnClick = m_OnClick.CopyFor(this);
                }
                return m_OnClick;
            }
            set
            {
                m_OnClick = value;
                if (value != null && value.owner == null)
                    value.owner = this;
            }
        }
    }
}
