// Stand-in for the Unity engine API: Component and Behaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transformRef;
        public string tag { get => owner.tag; set => owner.tag = value; }

        public override string name
        {
            // An ownerless component keeps a name of its own here; in Unity every component
            // belongs to a GameObject and shares its name.
            get => (object)owner != null ? owner.name : base.name;
            set { if ((object)owner != null) owner.name = value; else base.name = value; }
        }

        public bool CompareTag(string tag) => owner.tag == tag;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                if (this is MonoBehaviour mb)
                    FrameLoop.Refresh(mb);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && !destroyed && owner.activeInHierarchy;
    }
}
