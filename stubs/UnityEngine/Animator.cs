// Stand-in for Unity's UnityEngine.Animator, written for this project: parameters set and read back. Clips
// are assets, so nothing animates; the host registers which method an animation event calls when a
// trigger's clip ends, and SetTrigger sends it after the clip length (scaled time).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private struct AnimationEvent
        {
            public string method;
            public float clipLength;
        }

        // trigger name -> events sent when that trigger's clip ends
        private static readonly Dictionary<string, List<AnimationEvent>> s_Events =
            new Dictionary<string, List<AnimationEvent>>();

        private Dictionary<string, float> m_Floats;
        private Dictionary<string, int> m_Ints;
        private Dictionary<string, bool> m_Bools;
        // Instance id of the animator these dictionaries belong to (an id, not a reference, so that
        // Instantiate's field copy keeps pointing at the original): a clone makes its own copies.
        private int m_ParamsOwner;

        public void SetBool(string name, bool value) { Bools()[name] = value; }

        public void SetFloat(string name, float value) { Floats()[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return Floats().TryGetValue(name, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value) { Ints()[name] = value; }

        /// <summary>
        /// Fires the trigger. An animator that is disabled or on an inactive object plays nothing, so no
        /// event follows; otherwise each event registered for the trigger is sent to this GameObject after
        /// its clip length, if the animator is then still alive, enabled and active.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (!IsPlaying())
                return;
            List<AnimationEvent> events;
            if (!s_Events.TryGetValue(name, out events))
                return;
            foreach (AnimationEvent ev in events.ToArray())
            {
                string method = ev.method;
                Engine.After(ev.clipLength, () =>
                {
                    if (this == null || !IsPlaying())
                        return;
                    gameObject.SendMessage(method);
                });
            }
        }

        private bool IsPlaying()
        {
            GameObject go = gameObject;
            return enabled && go != null && go.activeInHierarchy;
        }

        private void OwnParams()
        {
            if (m_ParamsOwner == m_InstanceId && m_Floats != null)
                return;
            m_Floats = m_Floats == null ? new Dictionary<string, float>() : new Dictionary<string, float>(m_Floats);
            m_Ints = m_Ints == null ? new Dictionary<string, int>() : new Dictionary<string, int>(m_Ints);
            m_Bools = m_Bools == null ? new Dictionary<string, bool>() : new Dictionary<string, bool>(m_Bools);
            m_ParamsOwner = m_InstanceId;
        }

        private Dictionary<string, float> Floats() { OwnParams(); return m_Floats; }
        private Dictionary<string, int> Ints() { OwnParams(); return m_Ints; }
        private Dictionary<string, bool> Bools() { OwnParams(); return m_Bools; }

        /// <summary>Host.RegisterAnimationEvent: when SetTrigger(trigger) is called on any animator, after
        /// clipLength scaled seconds `method` is sent to that animator's GameObject. Registering the same
        /// trigger and method again replaces the clip length.</summary>
        internal static void RegisterEventForHost(string trigger, string method, float clipLength)
        {
            if (trigger == null)
                throw new ArgumentNullException("trigger");
            if (method == null)
                throw new ArgumentNullException("method");
            List<AnimationEvent> events;
            if (!s_Events.TryGetValue(trigger, out events))
            {
                events = new List<AnimationEvent>();
                s_Events.Add(trigger, events);
            }
            events.RemoveAll(e => e.method == method);
            events.Add(new AnimationEvent { method = method, clipLength = clipLength < 0f ? 0f : clipLength });
        }

        /// <summary>Host.Reset: forgets the registered animation events.</summary>
        internal static void ResetForHost()
        {
            s_Events.Clear();
        }
    }
}
