/*
 * Base for command results: it declares started, status, progress and finished events, and Raise
 * methods that wrap their arguments in CommandResultEventArgs and fire them. Subclasses catch
 * external session events and call these Raise methods through the protected delegates, passed to
 * m_Context's Dispatcher. Each On method copies its event into a local before the null check, so a
 * handler removed between the check and the call cannot cause a null invocation.
 */
using System;

namespace BraveLix
{
    public class PluginCommandResult
    {
        //delegates
        protected delegate void OnSessionStatusDelegate(string arg);
        protected delegate void OnSessionStartedDelegate(object arg);
        protected delegate void OnSessionProgressDelegate(int arg);
        /// <summary>
        /// These signatures match the four Raise methods, so subclasses can wrap them in delegates
        /// for Dispatcher.Invoke.
        /// </summary>
        protected delegate void OnSessionFinishedDelegate(object arg1, int arg2);

        //context
        protected CommandContext m_Context;

        public event EventHandler<CommandResultEventArgs> CommandProgress;
        public event EventHandler<CommandResultEventArgs> CommandFinished;
        public event EventHandler<CommandResultEventArgs> CommandStatus;
        public event EventHandler<CommandResultEventArgs> CommandStarted;

        public PluginCommandResult(CommandContext context)
        {
            m_Context = context;
        }

        public void RaiseCommandStarted(object obj)
        {
            // Each Raise method fills only the fields its event uses. Started carries the object,
            // status only the text, progress only the percent, and finished the object plus the
            // result code; unused fields are null, 0 or empty.
            CommandResultEventArgs args = new CommandResultEventArgs(obj, 0, string.Empty);
            OnCommandStarted(args);
        }

        public void RaiseCommandStatus(string text)
        {
            CommandResultEventArgs args = new CommandResultEventArgs(null, 0, text);
            OnCommandStatus(args);
        }

        public void RaiseCommandProgress(int percent)
        {
            CommandResultEventArgs args = new CommandResultEventArgs(null, percent, string.Empty);
            OnCommandProgress(args);
        }

        public void RaiseCommandFinished(object obj, int result)
        {
            CommandResultEventArgs args = new CommandResultEventArgs(obj, result, string.Empty);
            OnCommandFinished(args);
        }

        //event raisers
        protected virtual void OnCommandProgress(CommandResultEventArgs e)
        {
            EventHandler<CommandResultEventArgs> handler = CommandProgress;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Virtual so subclasses can intercept a notification before or instead of the subscribers.
        /// </summary>
        protected virtual void OnCommandFinished(CommandResultEventArgs e)
        {
            EventHandler<CommandResultEventArgs> handler = CommandFinished;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnCommandStatus(CommandResultEventArgs e)
        {
            EventHandler<CommandResultEventArgs> handler = CommandStatus;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnCommandStarted(CommandResultEventArgs e)
        {
            EventHandler<CommandResultEventArgs> handler = CommandStarted;
            if (handler != null) handler(this, e);
        }
    }
}
