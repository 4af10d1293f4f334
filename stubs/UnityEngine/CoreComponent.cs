// Stand-in for Unity's Component and Behaviour (UnityEngine): what every component reaches through its GameObject, and the enabled flag.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        public override string name
        {
            get => m_GameObject != null ? m_GameObject.name : base.name;
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Live;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && !m_Destroyed) Lifecycle.RefreshOne(this);
            }
        }

        public bool isActiveAndEnabled => m_Live;

        internal bool ShouldBeLive =>
            m_Enabled && !m_Destroyed && m_GameObject != null && !m_GameObject.m_Prefab && !m_GameObject.m_Held && m_GameObject.activeInHierarchy;

        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
    }
}
