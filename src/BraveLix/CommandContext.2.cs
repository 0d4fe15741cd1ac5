using System.Windows.Threading;
using Autodesk.AutoCAD.ApplicationServices;

namespace BraveLix
{
    /// <summary>
    /// Shared state handed to command delegates and their result objects.
    /// </summary>
    public class CommandContext
    {
        /// <summary>
        /// Result classes call Invoke on this, so it must be set before they receive events.
        /// </summary>
        public Dispatcher Dispatcher;
        public Document Document;
        public bool IsRunning = false;
    }
}
