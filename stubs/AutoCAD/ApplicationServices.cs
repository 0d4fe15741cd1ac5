// Stand-in for AutoCAD's application API (Autodesk.AutoCAD.ApplicationServices) as the plug-in calls it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        private static Dictionary<string, object> s_systemVariables;

        public static DocumentCollection DocumentManager { get; private set; }

        /// <summary>A new session: no drawings, and the system variables as at start.</summary>
        internal static void Reset()
        {
            DocumentManager = new DocumentCollection();
            s_systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            s_systemVariables["TRUSTEDPATHS"] = string.Empty;
        }

        public static object GetSystemVariable(string name)
        {
            if (string.Equals(name, "INSUNITS", StringComparison.OrdinalIgnoreCase))
                return (short)HostApplicationServices.WorkingDatabase.Insunits;
            return s_systemVariables[name];
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (string.Equals(name, "INSUNITS", StringComparison.OrdinalIgnoreCase))
                HostApplicationServices.WorkingDatabase.Insunits = (UnitsValue)Convert.ToInt32(value);
            else
                s_systemVariables[name] = value;
        }

        public static void ShowModelessDialog(Form form)
        {
            // The form opens with no owner here, unlike AutoCAD's ShowModelessDialog, which shows
            // it as a child of the main AutoCAD window.
            form.Show();
        }
    }

    public class Document
    {
        internal Document(string name)
        {
            Name = name;
            Database = new Database();
            Editor = new Editor();
            AcadDocument = new Autodesk.AutoCAD.Interop.AcadDocumentClass();
        }

        public string Name { get; internal set; }

        public Database Database { get; private set; }

        public Editor Editor { get; private set; }

        /// <summary>The drawing's COM document (an Autodesk.AutoCAD.Interop.AcadDocument).</summary>
        public object AcadDocument { get; private set; }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollection
    {
        private readonly List<Document> m_documents = new List<Document>();

        public event DocumentCollectionEventHandler DocumentBecameCurrent;

        public Document MdiActiveDocument { get; private set; }

        public Document GetDocument(Database database)
        {
            return m_documents.Find(d => d.Database == database);
        }

        /// <summary>Opens the drawing, or finds it when it is open already.</summary>
        internal Document Open(string path)
        {
            string name = path == null ? "Drawing1.dwg" : Path.GetFullPath(path);
            Document document = m_documents.Find(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
            if (document == null)
            {
                document = new Document(name);
                m_documents.Add(document);
            }
            // Only the first drawing opened becomes active, and DocumentBecameCurrent is not
            // raised here; Activate is what raises it. In AutoCAD, a drawing that opens becomes
            // the current one and raises that event.
            if (MdiActiveDocument == null)
                MdiActiveDocument = document;
            return document;
        }

        internal void Activate(Document document)
        {
            MdiActiveDocument = document;
            if (DocumentBecameCurrent != null)
                DocumentBecameCurrent(this, new DocumentCollectionEventArgs(document));
        }
    }
}
