/*
 * Groups named events and lets callers hold them back. While at least one scope from
 * GetDelayedUpdate is open, Fire only marks the named event. When the last scope closes, each
 * marked event fires once with the owner as sender. Nested scopes are counted, so only the
 * outermost Dispose delivers. A name is created on first use by Register, Unregister or Fire.
 */
namespace Brimerel.MassCalculator.Me {
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;

    internal class DelayedUpdateAdapter : IDelayedUpdateAdapter {
        private object m_owner;
        /// <summary>
        /// Number of open delay scopes; zero means Fire delivers at once.
        /// </summary>
        private int m_delayCount = 0;
        private EventCluster m_cluster = new EventCluster();

        internal DelayedUpdateAdapter(object owner) {
            this.m_owner = owner;
        }

        public void Register(string name, EventHandler eh) {
            this.m_cluster[name].TheEvent += eh;
        }

        public void Unregister(string name, EventHandler eh) {
            this.m_cluster[name].TheEvent -= eh;
        }

        public void Fire(string name) {
            var ev = this.m_cluster[name];
            // Marking instead of firing merges repeats. For example, three Fire("X") calls inside
            // a scope leave X marked once, so its handlers run one time when the scope closes.
            if ((m_delayCount == 0)) {
                ev.Fire(m_owner);
            }
            else {
                ev.Delayed = true;
            }
        }

        #region IDelayedUpdate Members
        /// <summary>
        /// Each call opens a scope. DelayedChange raises the count right away and lowers it on
        /// Dispose, or in its finalizer if Dispose is never called.
        /// </summary>
        public IDisposable GetDelayedUpdate() { return new DelayedChange(SuspendOnChanged, ResumeOnChanged, null); }

        protected object SuspendOnChanged(object arg) {
            m_delayCount += 1;
            return null;
        }

        protected object ResumeOnChanged(object arg) {
            // An extra resume with no open scope does nothing, which keeps the count from going
            // below zero.
            if (m_delayCount == 0) {
                return null;
            }
            m_delayCount -= 1;
            if ((m_delayCount == 0)) {
                Exception error = null;
                // A copy, because a handler may add a name to the cluster. A handler that throws
                // stops none of the other events; the first exception is passed on afterwards.
                foreach (var ev in new List<DelayedEvent>(m_cluster.Events)) {
                    if (ev.Delayed) {
                        try {
                            ev.Fire(m_owner);
                        }
                        catch (Exception e) {
                            error = error ?? e;
                        }
                    }
                }
                if (error != null) {
                    // The first handler exception is rethrown with its original stack trace, but
                    // only after every marked event has been fired.
                    ExceptionDispatchInfo.Capture(error).Throw();
                }
            }
            return null;
        }
        #endregion
        #region EventCluster
        private class EventCluster {
            /// <summary>
            /// An unknown name gets an empty event added, so Fire on a name nobody registered only
            /// clears or sets its flag.
            /// </summary>
            public DelayedEvent this[string name] {
                get {
                    DelayedEvent item;
                    if ((!this.m_cluster.TryGetValue(name, out item))) {
                        item = new DelayedEvent();
                        this.m_cluster.Add(name, item);
                    }
                    return item;
                }
            }
            public IEnumerable<DelayedEvent> Events {
                get { return this.m_cluster.Values; }
            }
            private Dictionary<string, DelayedEvent> m_cluster = new Dictionary<string, DelayedEvent>();
        }

        #endregion
        #region DelayedEvent

        private class DelayedEvent {
            public bool Delayed = false;
            public event EventHandler TheEvent;

            public void Fire(object sender) {
                // The flag is cleared before handlers run, so the event counts as delivered even
                // if a handler throws. A handler that calls Fire for the same name then marks or
                // fires it anew.
                Delayed = false;
                if ((TheEvent != null)) {
                    TheEvent(sender, EventArgs.Empty);
                }
            }
        }
        #endregion
    }
}
