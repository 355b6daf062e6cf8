namespace Brimerel.MassCalculator.Me {
    using System;

    /// <summary>
    /// Calls delay once on construction and resume once on dispose, so a using block brackets a
    /// span of work; the finalizer calls resume if the caller never disposes. An exception from
    /// resume reaches the caller of Dispose; the finalizer, which has no caller, drops it.
    /// </summary>
    internal class DelayedChange : IDisposable {
        private SimpleDelegate m_resume;
        private object m_arg;

        internal DelayedChange(SimpleDelegate delay, SimpleDelegate resume, object arg) {
            this.m_arg = arg;
            this.m_resume = resume;
            if (!ReferenceEquals(delay, null)) {
                delay(arg);
            }
        }

        ~DelayedChange() {
            try {
                this.Dispose();
            }
            catch {
            }
        }

        public void Dispose() {
            if (m_resume != null) {
                SimpleDelegate del = m_resume;
                // Cleared before calling so a second Dispose, or the finalizer after Dispose,
                // never resumes twice.
                m_resume = null;
                del(m_arg);
            }
        }
    }
}
