/*
 * Two objects handed to the enterprise service. EnterpriseServiceOwner identifies the application
 * with fixed values, supplies the SSO code and reads the service endpoint from an XML config under
 * the application directory. EnterpriseServiceApplicationCaller answers the request for the
 * current project in one of three modes, chosen by Download and FilePath: do nothing when
 * downloading, save the open drawing into the requested folder, or copy a given file's folder
 * there. Init must run before any request, because it records the context that saves are posted to
 * and, in save mode, hooks the drawing's save events.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;

using EntServiceAppLib;
using System.Runtime.InteropServices;  // used for GUID attributes

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using System.Threading;


namespace BraveLix
{
    [Guid("9E92D7C6-EFD3-419A-A46D-9A3E1D84724B")]
    class EnterpriseServiceOwner : IEntServiceOwner, IEndPointProvider, ISSOCodeProvider
    {
        static Guid m_appId = new Guid("223FBB71-18A2-4F11-9B00-E1C7B8F397A8");

        string m_appDir = "";
        string m_codeString = "";

        public EnterpriseServiceOwner(string app_dir, string code_string)
        {
            m_appDir = app_dir;
            m_codeString = code_string;
        }

        #region IEntServiceOwner Members

        public Guid ApplicationId
        {
            get { return m_appId; }
        }

        public string ConnectionId
        {
            get { return "EnterpriseDesktopConnection"; }
        }

        public string Name
        {
            get { return "[MAGNET CADOn]"; }
        }

        /// <summary>
        /// Re-reads the file on every access and uses only MESDK.RootURL; the SiteLINK entry is not
        /// read here. Any failure, such as a missing file, bad XML or no MESDK element, yields an
        /// empty string.
        /// </summary>
        public string EndPoint
        {
            get {
                try
                {
                    string configFileName = System.IO.Path.Combine(m_appDir, @"tpsdata\enterprise\EnterpriseRPC.xml");
                    XmlSerializer xs = new XmlSerializer(typeof(_ConfigFile));
                    using (System.IO.StreamReader file = new StreamReader(configFileName))
                    {
                        _ConfigFile tmpConfig = (_ConfigFile)xs.Deserialize(file);
                        return tmpConfig.MESDK.RootURL;
                    }
                }
                catch (System.Exception ex)
                {

                }
                return "";
            }
        }

        public string EndPointDesc
        {
            get { return ""; }
        }

        public string SiteLinkEndPointDesc
        {
            get { return ""; }
        }
        #endregion

        public string SSOCode
        {
            get { return m_codeString; }
        }
    }

    [Guid("B7BB60B3-C021-4E5E-85E1-C3ED04389EE7")]
    class EnterpriseServiceApplicationCaller : IEntServiceAppCaller
    {
        /// <summary>
        /// Handler of the request in progress. It stays non-null from the request until SetReady is
        /// called on it.
        /// </summary>
        IRequestEventsHandler m_pHandler;
        Document m_document;
        /// <summary>
        /// Empty means save the open drawing. During such a save it holds the target path so
        /// OnSaveComplete can recognise it, then it is reset to empty. Otherwise it names a file
        /// whose folder gets copied.
        /// </summary>
        public string FilePath { get; set; }
        public bool Download { get; set; }
        SynchronizationContext m_mainContext;

        public EnterpriseServiceApplicationCaller()
        {
            FilePath = String.Empty;
            Download = false;
        }

        public void Init(SynchronizationContext mainContext)
        {
            m_mainContext = mainContext;
            // Save events are hooked only in save mode; in copy or download mode m_document stays
            // null.
            if (!Download)
            {
                Database db = HostApplicationServices.WorkingDatabase;
                if (FilePath == String.Empty)
                {
                    // Document that owns the working database, i.e. the drawing active when the
                    // call is made.
                    m_document = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.GetDocument(db);
                    m_document.Database.BeginSave += new DatabaseIOEventHandler(OnBeginSave);
                    m_document.Database.SaveComplete += new DatabaseIOEventHandler(OnSaveComplete);
                }
            }
        }

        public void ImportFilesFromDirectoryAsync(string val, object pHandler)
        {
        }

        public bool IsProjectAvailable()
        {
            return !Download;
        }

        /// <summary>
        /// Copies every file of the source into the destination, creating the destination if
        /// needed, and with copySubDirs recurses into each subfolder. Files are copied without
        /// overwrite, so an existing file of the same name makes CopyTo throw IOException, which
        /// propagates to the caller.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// val is the destination folder given by the service. In download mode nothing happens.
        /// </summary>
        public void RequestCurrentProjectAsync(string val, object pHandler)
        {
            if (!Download)
            {
                if (FilePath == String.Empty)
                {
                    try
                    {
                        if (m_document != null)
                        {
                            // Example: val "dest" and a drawing named ...\site.dwg give
                            // "dest\site.dwg".
                            string save_path = val + "\\" + Path.GetFileName(m_document.Name);
                            FilePath = save_path;
                            m_pHandler = (IRequestEventsHandler)pHandler;

                            // The save is posted to the UI context rather than run here. SetReady
                            // comes later from OnSaveComplete, so the request completes
                            // asynchronously.
                            m_mainContext.Post(new SendOrPostCallback(SaveDrawing), save_path);
                        }

                    }
                    catch (System.Exception ex)
                    {
                    }
                }
                else
                {
                    // Example: FilePath ...\p\a.dwg copies the whole ...\p folder, subfolders
                    // included, into val. SetReady is then called before returning, and copy
                    // errors propagate to the service.
                    string folder = Path.GetDirectoryName(FilePath) + "\\";
                    if (!Directory.Exists(folder))
                    {
                        throw new DirectoryNotFoundException();
                    }
                    else
                    {
                        m_pHandler = (IRequestEventsHandler)pHandler;
                        
                        DirectoryCopy(folder, val, true);

                        m_pHandler.SetReady();
                    }
                }
            }
        }

        /// <summary>
        /// Saves in the AC1024 DWG format. Success is reported through the SaveComplete event, not
        /// here.
        /// </summary>
        private void SaveDrawing(object arg)
        {
            try
            {
                string save_path = arg as string; 
                m_document.Database.SaveAs(save_path, DwgVersion.AC1024);
            }
            catch (System.Exception ex)
            {
                // A failed save still releases the service, and the next request saves again.
                Trace.Message(ex);
                m_pHandler.SetReady();
                m_pHandler = null;
                FilePath = String.Empty;
            }
        }


        /// <summary>
        /// The exact string match means only the save started by RequestCurrentProjectAsync
        /// releases the handler; other saves of the drawing pass through.
        /// </summary>
        private void OnSaveComplete(object sender, DatabaseIOEventArgs e)
        {
            try
            {
                if (e.FileName == FilePath)
                {
                    if (m_pHandler != null)
                    {
                        m_pHandler.SetReady();

                        m_pHandler = null;
                        FilePath = String.Empty;
                    }
                }

            }
            catch (System.Exception ex)
            {
            }
        }

        private void OnBeginSave(object sender, DatabaseIOEventArgs e)
        {
            return;
        }
    }
}
