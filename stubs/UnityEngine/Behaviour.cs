// Stand-in for Unity's engine (Behaviour), written for this project: a component that can be enabled; for a
// MonoBehaviour, enabling/disabling sends OnEnable/OnDisable (when its object is active).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour mb)
                {
                    StandIn.Runtime.Sync(mb);
                }
                else
                {
                    StandInEnabledChanged();
                }
            }
        }

        internal virtual void StandInEnabledChanged()
        {
        }
    }
}
