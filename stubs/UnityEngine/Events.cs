// Stand-in for UnityEngine.Events: UnityAction and UnityEvent. Instantiate points a listener whose
// target lies inside the copied hierarchy at the copy's component, as Unity does for inspector wiring.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }

        internal UnityEvent Remapped(Dictionary<Object, Object> map)
        {
            var copy = new UnityEvent();
            foreach (var l in listeners)
            {
                if (l.Target is Object o && map.TryGetValue(o, out var m))
                    copy.listeners.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), m, l.Method));
                else
                    copy.listeners.Add(l);
            }
            return copy;
        }
    }
}
