/*
 * Adds a public IsRunning flag, which starts as false, to CommandContext.
 */
using System.Windows.Threading;
using Autodesk.AutoCAD.ApplicationServices;

namespace BraveLix
{
    public partial class CommandContext
    {
        public bool IsRunning = false;
    }
}
