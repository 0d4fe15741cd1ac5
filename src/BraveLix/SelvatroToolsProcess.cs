/*
 * Holds one Process in a static field, so the Process property of every instance reads and writes
 * the same shared value.
 */
using Microsoft.Win32.SafeHandles;
using System.Diagnostics;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace BraveLix
{
    class SelvatroToolsProcess
    {
        private static Process TToolsProcess = null;

        public Process Process
        {
            get { return SelvatroToolsProcess.TToolsProcess; }
            set { SelvatroToolsProcess.TToolsProcess = value; }
        }
    }
}
