namespace Brimerel.MassCalculator.Me {
    using System;

    /// <summary>
    /// Calls delay once on construction and resume once on dispose, so a using block brackets a
    /// span of work; the finalizer calls resume if the caller never disposes.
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
            this.Dispose();
        }

        public void Dispose() {
            if (m_resume != null) {
                try {
                    SimpleDelegate del = m_resume;
                    // Cleared before calling so a second Dispose, or the finalizer after Dispose,
                    // never resumes twice.
                    m_resume = null;
                    del(m_arg);
                }
                catch {
                }
            }
        }
    }
}
