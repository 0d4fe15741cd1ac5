/*
 * Keeps a list of CommandContext entries and looks them up by DocumentPath, comparing paths
 * case-insensitively by upper-casing both sides. Disposing the collection disposes every non-null
 * entry and drops the list, so no Add or lookup should follow it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

using EntServiceAppLib;
using System.Runtime.InteropServices;  // used for GUID attributes
using Autodesk.AECC.Interop.Land;
using Autodesk.AECC.Interop.UiLand;

namespace BraveLix
{
    internal class ContextCollection : IDisposable
    {
        List<CommandContext> Collection;

        public ContextCollection()
        {
            Collection = new List<CommandContext>();
        }


        public void Add(CommandContext context)
        {
            Collection.Add(context);
        }


        /// <summary>
        /// Linear scan. A null path throws on ToUpper, and so does an entry whose DocumentPath is
        /// null. With duplicate paths, Find returns the first one added.
        /// </summary>
        public bool Contains(string path)
        {
            string path_up = path.ToUpper();
            foreach (CommandContext cc in Collection)
            {
                string s_up = cc.DocumentPath.ToUpper();
                if (s_up == path_up)
                    return true;
            }
            return false;
        }


        public CommandContext Find(string path)
        {
            string path_up = path.ToUpper();
            foreach (CommandContext cc in Collection)
            {
                string s_up = cc.DocumentPath.ToUpper();
                if (s_up == path_up)
                    return cc;
            }
            return null;
        }

        public void Dispose()
        {
            if (Collection != null)
            {
                foreach (CommandContext cc in Collection)
                {
                    if (cc != null)
                        cc.Dispose();
                }
                // Nulling the list makes a second Dispose a no-op.
                Collection = null;
            }
            System.GC.SuppressFinalize(this);
        }
    }
}
