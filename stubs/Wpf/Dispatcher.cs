// Stand-in for WPF's System.Windows.Threading dispatcher (WindowsBase), which Mono leaves unimplemented.
using System;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>One dispatcher per thread; Invoke runs a delegate on the dispatcher's own thread.</summary>
    public sealed class Dispatcher
    {
        [ThreadStatic] private static Dispatcher s_current;

        private readonly Thread m_thread;
        private readonly SynchronizationContext m_context;

        private Dispatcher()
        {
            m_thread = Thread.CurrentThread;
            m_context = SynchronizationContext.Current;
        }

        public static Dispatcher CurrentDispatcher
        {
            get { return s_current ?? (s_current = new Dispatcher()); }
        }

        /// <summary>
        /// Runs at once on the dispatcher's thread; from another thread it is sent through the
        /// synchronization context that thread had when the dispatcher was made.
        /// </summary>
        public object Invoke(Delegate method, params object[] args)
        {
            if (Thread.CurrentThread == m_thread || m_context == null)
            {
                return method.DynamicInvoke(args);
            }
            object result = null;
            m_context.Send(delegate { result = method.DynamicInvoke(args); }, null);
            return result;
        }

        internal void BeginInvoke(SendOrPostCallback callback, object state)
        {
            if (m_context == null)
                callback(state);
            else
                m_context.Post(callback, state);
        }
    }

    /// <summary>A synchronization context that hands its work to a dispatcher.</summary>
    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher m_dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            m_dispatcher = dispatcher;
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            m_dispatcher.Invoke(d, state);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            m_dispatcher.BeginInvoke(d, state);
        }
    }
}
