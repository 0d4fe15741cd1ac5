// Stand-in for the enterprise service COM library (EntServiceAppLib): a sign-in and storage service
// that reaches no network. Its end point, handed in by the owner, is a local folder it stores in.
using System;
using System.IO;

namespace EntServiceAppLib
{
    public interface IEntServiceOwner
    {
        string EndPoint { get; }
    }

    public interface IEndPointProvider
    {
        string EndPoint { get; }
    }

    public interface ISSOCodeProvider
    {
        string SSOCode { get; }
    }

    /// <summary>The application side of a request: it hands the current project over into a folder.</summary>
    public interface IEntServiceAppCaller
    {
        bool IsProjectAvailable();
        void RequestCurrentProjectAsync(string val, object pHandler);
    }

    public interface IRequestEventsHandler
    {
        void SetReady();
    }

    public delegate void OnlineChangedEventHandler(bool isOnline);

    public class BasicServiceControl
    {
        private IEntServiceOwner m_owner;
        private bool m_moduleAvailable;

        public event OnlineChangedEventHandler OnlineChanged;

        public bool IsOnline { get; private set; }

        public object CurrentProject
        {
            get { return null; }
        }

        /// <summary>The folder named by the owner's end point; a relative one lies beside this library.</summary>
        public string StorageFolder
        {
            get
            {
                string folder = Path.GetDirectoryName(typeof(BasicServiceControl).Assembly.Location);
                return Path.Combine(folder, m_owner.EndPoint);
            }
        }

        public void Connect(IEntServiceOwner owner)
        {
            m_owner = owner;
        }

        public void Disconnect()
        {
            m_owner = null;
        }

        /// <summary>No subscription unless a test's own call sets one with SetModuleAvailable.</summary>
        public bool IsModuleAvailable(int module)
        {
            return m_moduleAvailable;
        }

        public void SetModuleAvailable(bool available)
        {
            m_moduleAvailable = available;
        }

        public void ShowLogonDialog(int hWnd)
        {
            Console.WriteLine("ShowLogonDialog " + hWnd + ": signed in to " + StorageFolder);
            IsOnline = true;
            if (OnlineChanged != null) OnlineChanged(true);
        }

        public void ShowOptionsDialog(int hWnd)
        {
            Console.WriteLine("ShowOptionsDialog " + hWnd);
        }

        public void ShowCreateChatDialog(int hWnd)
        {
            Console.WriteLine("ShowCreateChatDialog " + hWnd);
        }

        public void ShowProjectManagerDialog(int hWnd)
        {
            Console.WriteLine("ShowProjectManagerDialog " + hWnd);
        }

        public void ShowUploadDialog(int hWnd, object caller)
        {
            Console.WriteLine("ShowUploadDialog " + hWnd);
        }

        public void ShowDownloadDialog(int hWnd, object caller)
        {
            Console.WriteLine("ShowDownloadDialog " + hWnd);
            RequestProject(caller);
        }

        public void ShowUploadCurrentProjectDialog(int hWnd, object caller)
        {
            Console.WriteLine("ShowUploadCurrentProjectDialog " + hWnd);
            RequestProject(caller);
        }

        /// <summary>Asks the caller for its current project in a new folder of the storage.</summary>
        private void RequestProject(object caller)
        {
            IEntServiceAppCaller appCaller = (IEntServiceAppCaller)caller;
            if (!appCaller.IsProjectAvailable())
                return;
            string folder = Path.Combine(StorageFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            appCaller.RequestCurrentProjectAsync(folder, new RequestEventsHandler(folder));
        }
    }

    /// <summary>On SetReady it lists the files that then stand in the request's folder.</summary>
    internal class RequestEventsHandler : IRequestEventsHandler
    {
        private readonly string m_folder;

        public RequestEventsHandler(string folder)
        {
            m_folder = folder;
        }

        public void SetReady()
        {
            foreach (string file in Directory.GetFiles(m_folder, "*", SearchOption.AllDirectories))
            {
                Console.WriteLine("Uploaded " + file);
            }
        }
    }
}
