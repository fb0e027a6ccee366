// Stands in for UnityEngine.Animator and RuntimeAnimatorController (records triggers and played states; nothing animates).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
    }

    public partial class Animator : Behaviour
    {
        List<string> m_Triggers;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Every trigger set, oldest first.
        public List<string> triggers
        {
            get
            {
                if (m_Triggers == null)
                {
                    m_Triggers = new List<string>();
                }
                return m_Triggers;
            }
        }

        // The state last given to Play, or null.
        public string playedState { get; private set; }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            playedState = stateName;
        }
    }
}
