// Stand-in for the Unity engine: YieldInstruction, WaitForSeconds, Coroutine, AsyncOperation, ResourceRequest.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction
    {
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_WaitFrame;        // may resume only in a later frame
        internal double m_ResumeTime;    // scaled time (WaitForSeconds)

        internal Coroutine()
        {
        }
    }

    // Everything loads at once here, so every operation is done when it is returned.
    public partial class AsyncOperation : YieldInstruction
    {
    }

    public partial class ResourceRequest : AsyncOperation
    {
    }
}
