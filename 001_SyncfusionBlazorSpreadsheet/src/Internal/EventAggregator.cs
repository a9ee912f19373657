/*
 * Routes named notifications to registered callbacks. Components add callbacks under a string
 * name. Notify then calls every callback under that name synchronously, in registration order,
 * with the same argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class EventAggregator
    {
        internal IDictionary<string, List<Action<object>>> _eventList = new Dictionary<string, List<Action<object>>>();

        public bool HasHandler(string name)
        {
            // A name whose handlers have all been removed stays in the dictionary with an empty
            // list, so the count check treats it as having no handler.
            return (name != null) && _eventList.TryGetValue(name, out var value) && value.Count > 0;
        }

        public void Notify(string name, object args = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (this.HasHandler(name))
            {
                // Handlers run on the caller's thread, over a snapshot: a handler may add or remove
                // handlers for the same name (a chart rendered on insert subscribes its own). An
                // exception from a handler stops the handlers after it.
                _eventList[name].ToList().ForEach((handler) => { handler.Invoke(args); });
            }
        }

        public void Add(string name, Action<object> handler)
        {
            if (string.IsNullOrEmpty(name) || handler == null)
            {
                return;
            }

            if (!_eventList.TryGetValue(name, out var value))
            {
                _eventList.Add(name, new List<Action<object>>());
            }

            // Adding an equal delegate twice keeps only one entry, so it runs once per Notify.
            if (!_eventList[name].Contains(handler))
            {
                _eventList[name].Add(handler);
            }
        }

        /// <summary>Adds a handler typed by its argument; an Action&lt;object&gt; is added as it is.</summary>
        public void Add<T>(string name, Action<T> handler)
        {
            this.Add(name, handler as Action<object>);
        }

        /// <summary>Removes a handler added through Add&lt;T&gt;.</summary>
        public void Remove<T>(string name, Action<T> handler)
        {
            this.Remove(name, handler as Action<object>);
        }

        public void Remove(string name, Action<object> handler)
        {
            if (string.IsNullOrEmpty(name) || handler == null)
            {
                return;
            }

            if (_eventList?.Any() ?? false)
            {
                List<Action<object>>? removableHandlers = null;
                if (_eventList.TryGetValue(name, out removableHandlers) && removableHandlers != null)
                {
                    // This removes only the first equal delegate; an unknown name or handler is
                    // ignored.
                    removableHandlers.Remove(handler);
                }
            }
        }
    }
}
