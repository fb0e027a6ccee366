// Stands in for UnityEngine.Events (UnityAction and UnityEvent: a list of listeners called on Invoke).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public partial class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        // Listeners added while invoking take effect on the next Invoke.
        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray())
            {
                call();
            }
        }
    }
}
