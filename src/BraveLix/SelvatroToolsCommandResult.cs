/*
 * Bridges the four events of a SelvatroSession COM object to the PluginCommandResult events. The
 * constructor keeps the raw command result only if it is a SelvatroSession and then subscribes.
 * Each COM handler passes its arguments to the matching Raise method through the context's
 * Dispatcher. When the result is not a session, nothing is subscribed and no events are raised.
 * Dispose detaches the handlers and drops the session.
 */
using System;


namespace BraveLix
{
    /// <summary>
    /// Encapsulates SelvatroTools-specific command result.
    /// </summary>
    public partial class SelvatroToolsCommandResult : PluginCommandResult, IDisposable
    {
        /// <summary>
        /// This is null when the result passed in is not a SelvatroSession.
        /// </summary>
        private TToolsCOMLib.SelvatroSession m_Session;

        /// <summary>
        /// Creates an instance of SelvatroToolsCommandResult.
        /// </summary>
        /// <param name="context">The clone of the current CommandContext.</param>
        /// <param name="external_result">The result passed out of command execution.</param>
        public SelvatroToolsCommandResult(CommandContext context, Object external_result)
            : base(context)
        {
            // The as cast gives null, not an exception, for null or for any other result type.
            m_Session = external_result as TToolsCOMLib.SelvatroSession;

            SubscribeForEvents();
        }

        /// <summary>
        /// Releases underlying SelvatroSession instance and unsubscribes from events.
        /// </summary>
        public void Dispose()
        {
            UnSubscribeForEvents();
            // Cleared only after unsubscribing, because UnSubscribeForEvents needs the session. A
            // second Dispose then finds null and does nothing.
            m_Session = null;
        }

        private void SubscribeForEvents()
        {
            if (m_Session != null)
            {
                // Attached only when a session exists; UnSubscribeForEvents repeats the same null
                // check before removing.
                m_Session.OnSessionStatus += new TToolsCOMLib.OnSessionStatusEventHandler(SelvatroSession_OnSessionStatus);
                m_Session.OnSessionStarted += new TToolsCOMLib.OnSessionStartedEventHandler(SelvatroSession_OnSessionStarted);
                m_Session.OnSessionProgress += new TToolsCOMLib.OnSessionProgressEventHandler(SelvatroSession_OnSessionProgress);
                m_Session.OnSessionFinished += new TToolsCOMLib.OnSessionFinishedEventHandler(SelvatroSession_OnSessionFinished);
            }
        }

        private void UnSubscribeForEvents()
        {
            if (m_Session != null)
            {
                // Removing a new delegate instance works because delegate equality compares the
                // target and method, so it matches the one added in SubscribeForEvents.
                m_Session.OnSessionStatus -= new TToolsCOMLib.OnSessionStatusEventHandler(SelvatroSession_OnSessionStatus);
                m_Session.OnSessionStarted -= new TToolsCOMLib.OnSessionStartedEventHandler(SelvatroSession_OnSessionStarted);
                m_Session.OnSessionProgress -= new TToolsCOMLib.OnSessionProgressEventHandler(SelvatroSession_OnSessionProgress);
                m_Session.OnSessionFinished -= new TToolsCOMLib.OnSessionFinishedEventHandler(SelvatroSession_OnSessionFinished);
            }
        }

        //event handlers
        private void SelvatroSession_OnSessionStatus(string status)
        {
            m_Context.Dispatcher.Invoke(new OnSessionStatusDelegate(RaiseCommandStatus), status);
        }

        private void SelvatroSession_OnSessionStarted(object obj)
        {
            m_Context.Dispatcher.Invoke(new OnSessionStartedDelegate(RaiseCommandStarted), obj);
        }

        private void SelvatroSession_OnSessionProgress(int percent)
        {
            m_Context.Dispatcher.Invoke(new OnSessionProgressDelegate(RaiseCommandProgress), percent);
        }

        private void SelvatroSession_OnSessionFinished(object obj, int result)
        {
            // The session's result code is passed through unchanged, unlike the project-loaded
            // path, which always reports 0.
            m_Context.Dispatcher.Invoke(new OnSessionFinishedDelegate(RaiseCommandFinished), obj, result);
        }
    }
}
