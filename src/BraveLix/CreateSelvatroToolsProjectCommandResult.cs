/*
 * Turns the context application's project-loaded COM event into this result's CommandFinished
 * event and runs it through the context's Dispatcher. The handler is attached in the constructor
 * and removed only in Dispose, so the object has to be disposed to detach it.
 */
using System;

namespace BraveLix
{
    public partial class CreateSelvatroToolsProjectCommandResult : PluginCommandResult, IDisposable
    {
        public CreateSelvatroToolsProjectCommandResult(CommandContext context)
            : base(context)
        {
            SubscribeForEvents();
        }

        public void Dispose()
        {
            UnSubscribeForEvents();
        }

        private void SubscribeForEvents()
        {
            m_Context.Application.OnProjectLoaded += new TToolsCOMLib.OnProjectLoadedEventHandler(Application_OnProjectLoaded);
        }

        private void UnSubscribeForEvents()
        {
            m_Context.Application.OnProjectLoaded -= new TToolsCOMLib.OnProjectLoadedEventHandler(Application_OnProjectLoaded);
        }

        private void Application_OnProjectLoaded(object obj)
        {
            // The loaded object becomes the event payload, and the result code is always 0 on this
            // path.
            m_Context.Dispatcher.Invoke(new OnSessionFinishedDelegate(RaiseCommandFinished), obj, 0);
        }
    }
}
