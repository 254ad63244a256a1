// Stand-in for Unity's UnityEngine.MonoBehaviour, written for this project: the base of game scripts.
// The engine's frame loop (Engine) calls their Awake, OnEnable, Start, FixedUpdate, Update, OnDisable and
// OnDestroy; Invoke and coroutines run on the same loop in scaled time.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by Engine.
        internal bool m_Awoken;
        internal bool m_Started;
        internal Engine.Magic m_Magic;

        /// <summary>Calls the method of that name (no parameters, any access) after time seconds of scaled time.
        /// It runs even while this component is disabled or its object inactive; destroying the component
        /// cancels it.</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.ScheduleInvoke(this, methodName, time, -1f);
        }

        /// <summary>As Invoke, then again every repeatRate seconds until cancelled.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.ScheduleInvoke(this, methodName, time, repeatRate);
        }

        /// <summary>Cancels every Invoke and InvokeRepeating of this component.</summary>
        public void CancelInvoke()
        {
            Engine.CancelInvokes(this);
        }

        /// <summary>Runs routine now up to its first yield, then on later frames: null waits a frame,
        /// WaitForSeconds waits scaled time, a nested IEnumerator runs to its end first, an AsyncOperation
        /// waits until done. It stops when this component is destroyed or its object deactivated.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine, null);
        }

        /// <summary>Starts the method of that name (returning IEnumerator, no parameters) as a coroutine.</summary>
        public void StartCoroutine(string methodName)
        {
            Engine.StartCoroutine(this, null, methodName);
        }
    }
}
