// Stand-in for the outside DotNetFramework.Extension framework (not served by any registry):
// the events that the modules raise and the views listen to. Written from its callers.
using System;
using System.Collections.Generic;

namespace DotNetFramework.Extension.Events
{
    /// <summary>
    /// An event without a payload; the program only creates these.
    /// </summary>
    public class FrameworkEvent
    {
    }

    /// <summary>
    /// An event with a payload: listeners are called in the order they were added, on the thread
    /// that invokes it.
    /// </summary>
    public class FrameworkEvent<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> listener)
        {
            lock (listeners)
            {
                listeners.Add(listener);
            }
        }

        public void RemoveListener(Action<T> listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        public void Invoke(T value)
        {
            Action<T>[] current;
            lock (listeners)
            {
                current = listeners.ToArray();
            }
            foreach (var listener in current)
            {
                listener(value);
            }
        }
    }
}
