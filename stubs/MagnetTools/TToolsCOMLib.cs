// Stand-in for the MAGNET Tools COM library (TToolsCOMLib): no MAGNET Tools logic and no licence logic.
// Each call prints a line with what it was given; events are raised through the
// SynchronizationContext that was current at the call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace TToolsCOMLib
{
    public enum EPATH
    {
        PATH_ROOT = 0
    }

    public interface IAppInit
    {
        string AppDir { get; }
        string AppName { get; }
        object AppVer { get; }
        object Language { get; }
        object License { get; }
        object LicenseKey { get; }
    }

    public interface IProtection
    {
        string get_Value(string section, string name);
    }

    public delegate void OnProjectLoadedEventHandler(object project);
    public delegate void OnSessionStatusEventHandler(string status);
    public delegate void OnSessionStartedEventHandler(object obj);
    public delegate void OnSessionProgressEventHandler(int percent);
    public delegate void OnSessionFinishedEventHandler(object obj, int result);

    public interface TToolsApp
    {
        void Init(IAppInit init, object reserved);
        void Fin();
        string get_Directory(EPATH path);
        object Protection { get; }
        long HWND { get; set; }
        object Commands { get; }
        void CreateProject(string name, string path, string configuration, string configurationFile);
        void CloseProject();
        event OnProjectLoadedEventHandler OnProjectLoaded;
    }

    public class TToolsAppClass : TToolsApp
    {
        private readonly CommandsCollection m_commands = new CommandsCollection();

        public event OnProjectLoadedEventHandler OnProjectLoaded;

        /// <summary>Keeps the licence and key paths it is handed; it checks and grants nothing.</summary>
        public void Init(IAppInit init, object reserved)
        {
            License = init.License as string;
            LicenseKey = init.LicenseKey as string;
            Console.WriteLine("Init " + init.AppName + " license=" + License + " key=" + LicenseKey);
        }

        public string License { get; private set; }

        public string LicenseKey { get; private set; }

        public void Fin()
        {
            Console.WriteLine("Fin");
        }

        public string get_Directory(EPATH path)
        {
            return Path.GetDirectoryName(typeof(TToolsAppClass).Assembly.Location);
        }

        /// <summary>Unlicensed: there is no protection object.</summary>
        public object Protection
        {
            get { return null; }
        }

        public long HWND { get; set; }

        public object Commands
        {
            get { return m_commands; }
        }

        /// <summary>Writes the project file, then raises the project-loaded event.</summary>
        public void CreateProject(string name, string path, string configuration, string configurationFile)
        {
            Console.WriteLine("CreateProject " + name + ", " + path + ", " + configuration + ", " + configurationFile);
            string projectFile = Path.Combine(path, name + ".mjt");
            File.WriteAllText(projectFile, configuration);
            SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
            context.Post(delegate { if (OnProjectLoaded != null) OnProjectLoaded(projectFile); }, null);
        }

        public void CloseProject()
        {
            Console.WriteLine("CloseProject");
        }
    }

    public class CommandsCollection
    {
        public object this[object id]
        {
            get { return new SelvatroCommand((string)id); }
        }
    }

    public class SelvatroCommand
    {
        private const string ExportToFile = "{64F898BB-C459-4c6d-BCE3-0A650EA52099}.0";

        /// <summary>The commands that run a session: export drawing, export to file, import, create drawing.</summary>
        private static readonly List<string> SessionCommands = new List<string>
        {
            "{41DE9D62-D3E5-4df8-AEF6-139C4400E6C3}.0",
            ExportToFile,
            "{1B082FE0-EE41-4694-83F8-1DBB1DB7BA2A}.0",
            "{DC283591-F00D-432a-98EC-82BBBB1CE2E1}.0"
        };

        private readonly string m_id;

        public SelvatroCommand(string id)
        {
            m_id = id;
        }

        public bool get_CanExecute(string parameters)
        {
            return true;
        }

        /// <summary>Gives a session for the session commands, null for the others (the licence dialog).</summary>
        public void Execute(string mode, out object result)
        {
            Console.WriteLine("Command " + m_id + " mode=" + mode);
            result = null;
            if (!SessionCommands.Contains(m_id))
                return;

            if (m_id == ExportToFile && mode != null)
            {
                string[] fields = mode.Split(',');
                if (fields.Length > 2 && fields[2] != string.Empty)
                    File.WriteAllText(fields[2], m_id);
            }

            SelvatroSession session = new SelvatroSession();
            session.Run(SynchronizationContext.Current ?? new SynchronizationContext());
            result = session;
        }
    }

    public class SelvatroSession
    {
        public event OnSessionStatusEventHandler OnSessionStatus;
        public event OnSessionStartedEventHandler OnSessionStarted;
        public event OnSessionProgressEventHandler OnSessionProgress;
        public event OnSessionFinishedEventHandler OnSessionFinished;

        /// <summary>Raises Started, a status text, progress up to 100, then Finished with 0.</summary>
        internal void Run(SynchronizationContext context)
        {
            context.Post(delegate { if (OnSessionStarted != null) OnSessionStarted(this); }, null);
            context.Post(delegate { if (OnSessionStatus != null) OnSessionStatus("Working"); }, null);
            foreach (int percent in new int[] { 50, 100 })
            {
                int value = percent;
                context.Post(delegate { if (OnSessionProgress != null) OnSessionProgress(value); }, null);
            }
            context.Post(delegate { if (OnSessionFinished != null) OnSessionFinished(this, 0); }, null);
        }
    }
}
