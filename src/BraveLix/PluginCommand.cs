/*
 * Defines the plugin's drawing commands for AutoCAD and the shared plumbing that dispatches them.
 * Each command's static CommandMethod entry point passes its own type and a parameter to the
 * shared PluginExtension's ExecutePluginCommand. CallExecute asks the derived Execute for a
 * CommandActionChain of step methods and hands that chain to the extension's current context.
 * Every step has the same signature and receives the context and the original parameter. Commands
 * that need data across steps keep it in instance fields, so the steps must run in the order they
 * were added. CanExecute, IsApplicable and IsChecked tie availability to the extension's
 * Standalone, Online, HasSubscription and project-connection flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Resources;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Exception = System.Exception;

namespace BraveLix
{
    //  Defines properties for plugin command
    [Guid("892C4C8C-26FE-4090-AC89-437B5680F816")]
    public abstract class PluginCommandImpl
    {
        //  Reference to shared plugin extension
        private static PluginExtension m_Extension = null;

        //  Returns reference to shared plugin extension
        public static PluginExtension Extension
        {
            // The backing field is static, so one extension is shared by every command type and
            // instance; it stays null until something assigns it.
            get { return m_Extension; }
            // Assign this before any command is constructed: the base constructor reads it to
            // register the new instance, and a command built earlier is never registered.
            set { m_Extension = value; }
        }


        /// <summary>
        /// Runs for every derived command, before the derived constructor body. Registration
        /// happens only when Extension is already set; otherwise the instance is silently left out.
        /// </summary>
        public PluginCommandImpl()
        {
            //  Link self with shared plugin extension
            if (Extension != null)
                Extension.RegisterPluginCommand(this);
        }

        // This section handles CanExecuteChanged events

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Tells subscribers to query CallCanExecute again. CADOnToolsCommand calls it after
        /// starting the external process and again when that process exits, because its
        /// availability depends on whether the process is running.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // With no subscribers the event field is null and nothing happens; each call passes a
            // fresh EventArgs.
            if (CanExecuteChanged != null) CanExecuteChanged(this, new EventArgs());
        }

        //  Define execute and can execute methods
        public void CallExecute(object parameter)
        {
            //  Check is public context is assigned
            if (Extension.CurrentContext == null)
            {
                // Without a current context the command returns quietly. Execute is never called,
                // so no action chain is built and no result is processed.
                return;
            }

            //  Execute command
            CommandActionChain result = null;
            // The derived Execute only builds the chain of step delegates. None of those steps
            // runs inside Execute itself.
            Execute(parameter, out result);
            // The chain from Execute, together with its steps and parameter, goes to the current
            // context. Execute runs none of the actions it adds, so this hand-off is the only way
            // the context can act on them.
            Extension.CurrentContext.ProcessCommandResult(result);
        }

        /// <summary>
        /// Delegates straight to the derived CanExecute, so the availability rules live entirely in
        /// each command class.
        /// </summary>
        public bool CallCanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        //  Implemented in derived command
        //  Ex: Execute comamnd
        public abstract void Execute(object parameter, out CommandActionChain result);

        //  Implemented in derived command
        //  Ex: Define if command available or not
        public abstract bool CanExecute(object parameter);

        //  Implemented in derived command
        //  Ex: Define if command applicable or not
        public abstract bool IsApplicable(object parameter);

        //  Implemented in derived command
        //  Ex: Define if command checked or not
        public abstract bool IsChecked(object parameter);
    }


    //  Defines template for plugin command
    public abstract class PluginCommand<DerivedCommand> : PluginCommandImpl
    {
        //  Executed from plugin extension
        public static void CommandMethodImpl(object parameter)
        {
            //  get type of derived command object
            Type t = typeof(DerivedCommand);

            //  execute plugin command
            PluginCommandImpl.Extension.ExecutePluginCommand(t, parameter);
        }

        //  Overrides base implementation
        public override bool IsApplicable(object parameter)
        {
            // Default when a command does not override it: the command applies in every mode,
            // standalone or not.
            return true;
        }

        //  Overrides base implementation
        public override bool IsChecked(object parameter)
        {
            // Default when a command does not override it: the command has no checked state.
            // Commands such as the logon and project-manager commands override this to reflect
            // connection flags.
            return false;
        }
    }


    //  CADOnTools command
    [Guid("A400BF12-68DA-46cb-9A8C-CA134E4CD6EA")]
    public partial class CADOnToolsCommand : PluginCommand<CADOnToolsCommand>
    {
        /// <summary>
        /// Win32 imports from user32, used only by SwitchToSelvatroTools to restore and activate
        /// another process's main window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SetActiveWindow(IntPtr hWnd);
        /// <summary>
        /// SetLastError is declared here, but the method returns void and the error code is never
        /// read afterwards.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
        //将不是全屏的应用程序显示恢复
        public const int SW_RESTORE = 9;
        /// <summary>
        /// IsIconic reports whether the window is minimized. ShowWindowAsync posts the show request
        /// without waiting for the target window's thread.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Holds the process started by RunSelvatroTools. OnSelvatroToolsExited resets its Process
        /// to null when that process ends.
        /// </summary>
        private SelvatroToolsProcess m_TTProcess;
        /// <summary>
        /// The COM document that received the EndSave subscription. Keeping it in a field keeps
        /// that wrapper referenced for as long as the command lives.
        /// </summary>
        private Autodesk.AutoCAD.Interop.AcadDocument m_AcadDocument;
        /// <summary>
        /// Set to the active drawing's name when the external process starts, then replaced by the
        /// file name from every EndSave. DocumentName and CADOnToolsWorkingDocumentHolder read it.
        /// </summary>
        private string m_DocumentName;

        //  切换到TopconTools软件窗口
        public void SwitchToSelvatroTools(object parameter)
        {
            // Any failure while finding or activating the window is traced and swallowed, so the
            // caller never sees an exception.
            try
            {
                // A fresh SelvatroToolsProcess is queried instead of m_TTProcess, so the switch
                // does not depend on what RunSelvatroTools stored.
                SelvatroToolsProcess process = new SelvatroToolsProcess();
                if (process.Process != null)
                {
                    // MainWindowHandle is IntPtr.Zero when the process has no visible main window.
                    // The calls below then receive a zero handle.
                    IntPtr hWnd = process.Process.MainWindowHandle;

                    // A minimized window is restored first with SW_RESTORE (9); otherwise
                    // activating it would leave it iconic.
                    if (IsIconic(hWnd))
                    {
                        ShowWindowAsync(hWnd, SW_RESTORE);
                    }
                    // Two activation calls are made in a row, SetActiveWindow and then
                    // SwitchToThisWindow with fAltTab false, to bring the window to the front.
                    SetActiveWindow(hWnd);
                    SwitchToThisWindow(hWnd, false);
                }
            }
            catch (Exception ex)
            {
                // The exception goes only to the trace log; the user gets no message.
                Trace.Message(ex);
            }
        }

        /// <summary>
        /// The base constructor has already registered this instance with the extension, if one was
        /// set, before this field is created.
        /// </summary>
        public CADOnToolsCommand()
        {
            m_TTProcess = new SelvatroToolsProcess();
        }

        /// <summary>
        /// The command is available only while no SelvatroToolsProcess process is found, so it
        /// cannot start a second instance.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            //  判断是否已经存在TTSoft程序
            SelvatroToolsProcess ttProcess = new SelvatroToolsProcess();
            // A new process object is built on every query, so availability follows what
            // SelvatroToolsProcess finds now, not the m_TTProcess field.
            if (ttProcess.Process != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The chain has a single step, DoExecute, which receives the same parameter the command
        /// was dispatched with.
        /// </summary>
        public override void Execute(object parameter, out CommandActionChain result)
        {
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(DoExecute));
            result = commandChain;
        }

        /// <summary>
        /// Not applicable when the extension runs standalone; in that mode MagnetTools shows its
        /// warning before dispatching.
        /// </summary>
        public override bool IsApplicable(object parameter)
        {
            return !Extension.Standalone;
        }

        /// <summary>
        /// A null result gives the context no result to process for this step; all the work is the
        /// launch in RunSelvatroTools.
        /// </summary>
        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            result = null;
            RunSelvatroTools(parameter);
        }

        /// <summary>
        /// Read-only view of m_DocumentName. It is null until RunSelvatroTools has run once in this
        /// instance.
        /// </summary>
        public string DocumentName
        {
            get
            {
                return m_DocumentName;
            }
        }

        /// <summary>
        /// Each save of the watched drawing replaces the stored name, so after a save-as the holder
        /// reports the new file name.
        /// </summary>
        private void OnAcadDocument_EndSave(string file_name)
        {
            m_DocumentName = file_name;
        }

        /// <summary>
        /// In standalone mode the warning is shown, but control still falls through to
        /// CommandMethodImpl below. Whether anything runs after that is decided by the extension's
        /// dispatch, not here.
        /// </summary>
        [CommandMethod("MAGNET_TOOLS")]
        public void MagnetTools()
        {
            // PluginExtension.Instance is read here, while the base class uses the static
            // Extension property. Both refer to the extension object.
            if (PluginExtension.Instance.Standalone)
            {
                //  Show warning message
                try
                {
                    // Strings are looked up by this fixed resource base name in the executing
                    // assembly. The empty catch means a missing resource or a display failure
                    // simply skips the warning.
                    ResourceManager resourceManager = new ResourceManager("CADOnPlugin2011.resources.Strings", Assembly.GetExecutingAssembly());

                    // string.Format with string.Empty fills a {0} placeholder in the resource
                    // text, if there is one, with nothing.
                    string szWarning =
                        string.Format(resourceManager.GetString("MagnetToolsIsNotAvailableWarning"), string.Empty);

                    System.Windows.MessageBox.Show(szWarning);
                }
                catch (Exception)
                {
                }
            }

            // Dispatches with typeof(CADOnToolsCommand) and an empty string; nothing in
            // CADOnToolsCommand reads that parameter.
            CommandMethodImpl(string.Empty);
        }

        /// <summary>
        /// Starts MAGNET Tools from its root folder and keeps the process while it runs, so that
        /// CanExecute stays false until it exits. The active drawing becomes the working document.
        /// </summary>
        private void RunSelvatroTools(object parameter)
        {
            // The executable path is built by MagnetToolsExecutablePath, and the application
            // directory is also used as the working directory. For a directory D the process
            // starts as D\MAGNETTools.exe with current directory D.
            ProcessStartInfo startInfo = new ProcessStartInfo(MagnetToolsExecutablePath);
            startInfo.WorkingDirectory = PluginExtension.Instance.ApplicationDirectory;

            Process process = Process.Start(startInfo);
            // .NET raises Process.Exited only when EnableRaisingEvents is true, so this must be
            // set for OnSelvatroToolsExited to run.
            process.EnableRaisingEvents = true;
            process.Exited += new EventHandler(OnSelvatroToolsExited);
            // The started process is kept in the shared field so the exit handler can clear it.
            m_TTProcess.Process = process;

            // The drawing active at launch becomes the working document; later switches between
            // drawings do not change it.
            Document document = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            m_AcadDocument = (Autodesk.AutoCAD.Interop.AcadDocument)document.AcadDocument;
            // The subscription goes to the COM document object; the handler receives the saved
            // file's name.
            m_AcadDocument.EndSave += new Autodesk.AutoCAD.Interop._DAcadDocumentEvents_EndSaveEventHandler(OnAcadDocument_EndSave);
            // Document.Name gives the initial value, which holds until the first EndSave.
            m_DocumentName = document.Name;

            // Subscribers now re-query CanExecute and should see false while the launched process
            // is found.
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Process.Exited is raised on a thread-pool thread unless a SynchronizingObject is set, so
        /// this handler and the CanExecuteChanged subscribers it triggers run off the AutoCAD
        /// thread.
        /// </summary>
        private void OnSelvatroToolsExited(object sender, EventArgs e)
        {
            m_TTProcess.Process = null;
            RaiseCanExecuteChanged();
        }

        private string MagnetToolsExecutablePath
        {
            get
            {
                // Path.Combine inserts a separator only when the directory does not already end
                // with one.
                return System.IO.Path.Combine(PluginExtension.Instance.ApplicationDirectory, "MAGNETTools.exe");
            }
        }
    }


    /// <summary>
    /// Exposed to COM through this Guid and ProgId so an outside process can ask which drawing is
    /// the working document.
    /// </summary>
    [Guid("B0DDB2C0-7DEC-4a05-AE86-093F59794B9D")]
    [ProgId("BraveLix.CADOnToolsWorkingDocumentHolder")]
    public class CADOnToolsWorkingDocumentHolder : ICADOnToolsWorkingDocumentHolder
    {
        //  ICADOnToolsWorkingDocumentHolder implementation
        public void GetWorkingDocumentName(out string name)
        {
            // The name starts empty, so any failure below returns an empty string instead of
            // leaving the out value unset.
            name = string.Empty;

            try
            {
                //  get instance of CADOnTools comamnd
                CADOnToolsCommand command = (CADOnToolsCommand)PluginCommandImpl.Extension.GetPluginCommand(typeof(CADOnToolsCommand));

                //  get name of current working CADOn document
                name = command.DocumentName;
            }
            catch (Exception ex)
            {
                // Failures here, such as a missing extension, no registered CADOnToolsCommand, or
                // a registered object of another type, are traced, and the caller receives the
                // empty name.
                Trace.Message(ex);
            }
        }
    }


    /// <summary>
    /// Registers no state of its own; its availability and action come only from the extension's
    /// flags and the enterprise service client.
    /// </summary>
    public class EnterpriseChatCommand : PluginCommand<EnterpriseChatCommand>
    {
        public EnterpriseChatCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Standalone needs both online and a subscription; otherwise online alone is enough.
            // For example, standalone, online and without a subscription gives false;
            // non-standalone and online gives true.
            if (Extension.Standalone)
                return Extension.Online && Extension.HasSubscription;
            else
                return Extension.Online;
        }

        //  Overrrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Single-step chain. The parameter reaches DoExecute but is not used there.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(DoExecute));
            result = commandChain;
        }

        //  Show Create chat dialog
        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // The step returns a null result. The EnterpriseMethodCaller instance is created only
            // for what its constructor does and is not stored.
            result = null;
            new EnterpriseMethodCaller("ShowCreateChatDialog",
                        Extension.EnterpriseServiceClient);
        }

        /// <summary>
        /// AutoCAD command entry point. It passes an empty string, which this command does not
        /// read.
        /// </summary>
        [CommandMethod("SELVATRO_ENTERPRISE_CHAT")]
        public static void SelvatroEnterpriseChat()
        {
            CommandMethodImpl(string.Empty);
        }
    }


    /// <summary>
    /// Unlike the other enterprise commands, logon has no Online requirement, so it can be started
    /// while offline.
    /// </summary>
    public class EnterpriseLogonCommand : PluginCommand<EnterpriseLogonCommand>
    {
        public EnterpriseLogonCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Always available, in both standalone and non-standalone mode.
            return true;
        }

        //  Overrrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Single-step chain whose only step opens the logon dialog through the service client.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(DoExecute));
            result = commandChain;
        }

        //  Overrides base implementation
        public override bool IsChecked(object parameter)
        {
            // The checked state mirrors the extension's Online flag, so it shows whether a session
            // is active.
            return Extension.Online;
        }

        //  Show Login dialog
        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // No result is produced; what the dialog does is up to the service client.
            result = null;
            new EnterpriseMethodCaller("ShowLogonDialog",
                        Extension.EnterpriseServiceClient);
        }

        /// <summary>
        /// Dispatches with an empty string parameter, like the other single-dialog commands.
        /// </summary>
        [CommandMethod("SELVATRO_ENTERPRISE_LOGON")]
        public static void SelvatroEnterpriseLogon()
        {
            CommandMethodImpl(string.Empty);
        }
    }


    /// <summary>
    /// Options are available whatever the connection or subscription state.
    /// </summary>
    public class EnterpriseOptionsCommand : PluginCommand<EnterpriseOptionsCommand>
    {
        public EnterpriseOptionsCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Returns true unconditionally.
            return true;
        }

        //  Overrrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Single-step chain that opens the options dialog.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(DoExecute));
            result = commandChain;
        }

        //  Show Options dialog
        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Null result: the context has nothing to process for this step.
            result = null;
            new EnterpriseMethodCaller("ShowOptionsDialog",
                        Extension.EnterpriseServiceClient);
        }

        /// <summary>
        /// AutoCAD command entry point for the options dialog.
        /// </summary>
        [CommandMethod("SELVATRO_ENTERPRISE_OPTIONS")]
        public static void SelvatroEnterpriseOptions()
        {
            CommandMethodImpl(string.Empty);
        }
    }



    /// <summary>
    /// Same availability rule as chat and upload; the checked state follows the project connection
    /// instead of the login.
    /// </summary>
    public class EnterpriseProjectManagerCommand : PluginCommand<EnterpriseProjectManagerCommand>
    {
        public EnterpriseProjectManagerCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Standalone requires online and subscription; otherwise online suffices.
            if (Extension.Standalone)
                return Extension.Online && Extension.HasSubscription;
            else
                return Extension.Online;
        }

        //  Overrrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Single-step chain that opens the project manager dialog.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(DoExecute));
            result = commandChain;
        }

        //  Overrides base implementation
        public override bool IsChecked(object parameter)
        {
            // Checked while the extension reports a connected project, separate from the Online
            // flag used for availability.
            return Extension.IsProjectConnected;
        }

        //  Show Project manager dialog
        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // The result is null, so this step leaves nothing for the context to process.
            result = null;
            new EnterpriseMethodCaller("ShowProjectManagerDialog",
                        Extension.EnterpriseServiceClient);
        }

        /// <summary>
        /// AutoCAD command entry point for the project manager.
        /// </summary>
        [CommandMethod("SELVATRO_ENTERPRISE_PROJECT_MANAGER")]
        public static void SelvatroEnterpriseProjectManager()
        {
            CommandMethodImpl(string.Empty);
        }
    }


    /// <summary>
    /// Exports the active drawing to a temporary file in a chosen format and opens the enterprise
    /// upload dialog with that file. The parameter must be a List&lt;string&gt; holding a file
    /// extension at index 0 and an identifier string at index 1; the two static entry points supply
    /// these pairs.
    /// </summary>
    public class EnterpriseUploadAsCommand : PluginCommand<EnterpriseUploadAsCommand>
    {
        //  Auxiliary form required to launch Enterpriese methods
        private EnterpriseAuxiliaryForm m_form = null;
        //  Flag indicating if method is called
        private bool m_bMethodCalled = false;

        //  This information should be passed from 
        //  Method completion to Enterprise method completion
        private CommandContext m_context;
        /// <summary>
        /// m_context, m_parameter and m_result are read and written only by the auxiliary form
        /// handlers below.
        /// </summary>
        private object m_parameter;
        private PluginCommandResult m_result;
        /// <summary>
        /// Written by ExportSelvatroToolsProjectToFile and read by UploadFileToEnterprise, so the
        /// two steps must run in that order on the same instance.
        /// </summary>
        private string m_tmpFilePath;

        /// <summary>
        /// The form is created once per command instance, hidden, and only its Shown and Activated
        /// events are wired here.
        /// </summary>
        public EnterpriseUploadAsCommand()
        {
            //  Create auxiliary form
            m_form = new EnterpriseAuxiliaryForm();
            // Visible is set false before any handler is attached, so building the form does not
            // show it.
            m_form.Visible = false;

            //  Subscribe auxiliary form event handlers
            m_form.Shown += new EventHandler(OnAuxiliaryFormShown);
            // OnAuxiliaryFormActivated removes this subscription itself once the method has been
            // called.
            m_form.Activated += new EventHandler(OnAuxiliaryFormActivated);
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Standalone needs online and a subscription; otherwise online only.
            if (Extension.Standalone)
                return Extension.Online && Extension.HasSubscription;
            else
                return Extension.Online;
        }

        //  Overrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Five steps in fixed order: create a temporary project, fill it from the drawing,
            // write it to a file, upload that file, and close the project. Each step receives the
            // same List<string> parameter.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(CreateSelvatroToolsProject));
            commandChain.AddAction(new ActionFunc(ExportDrawingToSelvatroToolsProject));
            commandChain.AddAction(new ActionFunc(ExportSelvatroToolsProjectToFile));
            commandChain.AddAction(new ActionFunc(UploadFileToEnterprise));
            commandChain.AddAction(new ActionFunc(CloseSelvatroToolsProject));
            result = commandChain;
        }

        //  Overrides base implementation
        public override bool IsApplicable(object parameter)
        {
            // Overrides the base default with the same value: applicable in standalone and
            // non-standalone mode alike.
            return true;
        }

        //  Create new instance of MAGNET Tools project
        private void CreateSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
        {
            //  prepare undo context
            result = new CreateSelvatroToolsProjectCommandResult(context);

            //  create new MAGNET Tools project
            try
            {
                //  generate random temporary file name
                string tmp_path = System.IO.Path.GetTempFileName();

                // GetTempFileName creates an empty file with a unique name. Deleting it keeps only
                // the unique name, which is then reused with the mjt extension.
                System.IO.File.Delete(tmp_path);

                //  change extension to mjt
                string name_path = System.IO.Path.ChangeExtension(tmp_path, "mjt");

                // For a temporary name like tmp1A2B.tmp the project path becomes tmp1A2B.mjt, the
                // name tmp1A2B, and the path the temp directory.
                string name = System.IO.Path.GetFileNameWithoutExtension(name_path);
                // The directory part becomes the project location passed to CreateProject.
                string path = System.IO.Path.GetDirectoryName(name_path);

                // The project file and the options and settings files derived from it are all
                // handed to Trash.MoveFileToTrash before the project is created under that name.
                Trash.MoveFileToTrash(name_path);
                Trash.MoveFileToTrash(FileUtils.MakeOptionsFileName(name_path));
                Trash.MoveFileToTrash(FileUtils.MakeSettingsFileName(name_path));

                // The configuration file is ConfigurationDirectory combined with the configuration
                // name plus ".ttcfg"; for a name C this is ConfigurationDirectory\C.ttcfg. An
                // exception here is only traced, and the chain continues with the next step.
                context.Application.CreateProject(System.IO.Path.GetFileNameWithoutExtension(name),
                                                    path,
                                                    ApplicationUtils.GetConfigurationName(),
                                                    System.IO.Path.Combine(PluginExtension.Instance.ConfigurationDirectory, ApplicationUtils.GetConfigurationName()) + ".ttcfg");
            }
            catch (Exception ex)
            {
                // The undo result was assigned before the try, so the step still returns it when
                // project creation fails.
                Trace.Message(ex);
            }
        }

        //  Exports CADOn drawing to MAGNET Tools project
        private void ExportDrawingToSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Progress messages come from the extension's resource strings; string.Format with no
            // arguments returns the text unchanged.
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessagePreparingDataForExport")));

            object create_project_result = null;
            string create_project_mode = "Silent";

            // Runs the external command named by this identifier in "Silent" mode; its result
            // comes back through the out parameter.
            context.ExecuteSelvatroToolsCommand("{41DE9D62-D3E5-4df8-AEF6-139C4400E6C3}.0", create_project_mode, out create_project_result);

            // The result is wrapped even when it is null; ExportSelvatroToolsProjectToFile instead
            // returns null in that case.
            result = new SelvatroToolsCommandResult(context, create_project_result);
        }

        //  Exports MAGNET Tools project to file
        private void ExportSelvatroToolsProjectToFile(CommandContext context, object parameter, out PluginCommandResult result)
        {
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageDataPrepared")));
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExportingDataToFile")));

            // Filled by the export command; it stays null when the export is cancelled.
            object export_field_data_result = null;

            //  generate random temporary file name
            string tmp_path = System.IO.Path.GetTempFileName();
            //  delete file created after call to GetTempFileName
            System.IO.File.Delete(tmp_path);
            // The unique temporary name is reused as a directory, and the exported file is written
            // inside it.
            System.IO.Directory.CreateDirectory(tmp_path);//create a folder
            // The directory path goes to the same trash helper used for the other temporary paths.
            Trash.MoveFileToTrash(tmp_path);
            // Only the drawing's base name is kept. For DocumentPath ending in Site.dwg and a
            // ".tp3" entry, the file is <tempdir>\Site.tp3.
            string drawingname = System.IO.Path.GetFileNameWithoutExtension(context.DocumentPath);
            // Any parameter that is not a List<string> becomes null, and indexing it then throws,
            // so the chain relies on the entry points passing the two-item list.
            List<string> strNamePathAndFormat = parameter as List<string>;
            // The extension string is appended directly, so it must include its leading dot, as
            // ".mjfzip" and ".tp3" do.
            m_tmpFilePath = tmp_path + "\\" + drawingname + strNamePathAndFormat[0];

            // Builds four comma-separated fields: empty, "1", the target file path, and the
            // identifier from index 1. ExportFileCommand passes the same command ",,,<id>",
            // leaving the second and third fields empty.
            string mode = ",1," + m_tmpFilePath + "," + strNamePathAndFormat[1];

            context.ExecuteSelvatroToolsCommand("{64F898BB-C459-4c6d-BCE3-0A650EA52099}.0", mode, out export_field_data_result);

            // A null result means the export did not finish. It is traced as cancelled, and the
            // step returns null instead of a wrapped result.
            if (export_field_data_result == null)
            {
                Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExecutionCancelled")));
                result = null;
                return;
            }

            result = new SelvatroToolsCommandResult(context, export_field_data_result);
        }

        //  Uploads exported project file to Enterprise
        private void UploadFileToEnterprise(CommandContext context, object parameter, out PluginCommandResult result)
        {
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageUploadingFileToEnterprise")));
            // This step produces no result of its own for the context to handle.
            result = null;
            // The file written by ExportSelvatroToolsProjectToFile is passed to the upload dialog.
            new EnterpriseMethodCaller("ShowUploadCurrentProjectDialog",
                        Extension.EnterpriseServiceClient, m_tmpFilePath);
        }

        //  Close MAGNET Tools project
        private void CloseSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Closing is attempted whether or not the earlier steps succeeded; a failure is only
            // traced.
            try
            {
                context.Application.CloseProject();
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }

            // The finish message is logged even when CloseProject threw.
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageUploadFinished")));
            result = null;
        }

        //  Shown event handler for auxiliary form
        private void OnAuxiliaryFormShown(object sender, EventArgs e)
        {
            //  Hide form
            m_form.Width = 1;
            m_form.Height = 1;
            m_form.Left = -100;
            m_form.Top = -100;

            //  Get from HWND 
            long hWndForm = (int)m_form.Handle.ToInt64();

            //  Set app hWnd
            Extension.set_HWND(hWndForm);

            //  Call Enterprice method
            object qei_method_result = null;
            // m_parameter is expected to hold the command identifier as a string; any other type
            // gives null here.
            string method = m_parameter as string;
            m_context.ExecuteSelvatroToolsCommand(
                method, string.Empty, out qei_method_result);

            // A null method result is stored as a null m_result; anything else is wrapped together
            // with m_context.
            if (qei_method_result == null)
            {
                m_result = null;
            }
            else
                m_result = new SelvatroToolsCommandResult(m_context, qei_method_result);

            // Setting the flag lets the next Activated event close the form.
            m_bMethodCalled = true;
        }

        //  Activated event handler for auxiliary form
        private void OnAuxiliaryFormActivated(object sender, EventArgs e)
        {
            // Activations before the method has run do nothing; the first one after it closes the
            // form.
            if (m_bMethodCalled)//when the form finishe 
            {
                //  Unsubscribe event handler
                m_form.Activated -= new EventHandler(OnAuxiliaryFormActivated);

                //  reset
                m_bMethodCalled = false;

                //  Close auxiliary form
                m_form.Close();
            }
        }

        /// <summary>
        /// Dispatches with the ".mjfzip" extension and its identifier string.
        /// ExportSelvatroToolsProjectToFile reads them as the file suffix and the fourth mode
        /// field.
        /// </summary>
        [CommandMethod("SELVATRO_EXPORT_TO_ENTERPRISE_MJF")]
        public static void SelvatroExportToEnterpriseMJF()
        {
            CommandMethodImpl(new List<string>()//config the format and uploadfileform 
            {  
                ".mjfzip",
                 "{C7631B61-D10F-4C19-BFA3-C7CCA0FFB497}"
               
            });
        }

        /// <summary>
        /// Same two-item shape, with ".tp3" and an identifier that also appears in
        /// ExportFileCommand's SELVATRO_EXPORT_TO_TP3.
        /// </summary>
        [CommandMethod("SELVATRO_EXPORT_TO_ENTERPRISE_TP3")]
        public static void SelvatroExportToEnterpriseTP3()
        {
            CommandMethodImpl(new List<string>()//config the format and uploadfileform 
            {  
                ".tp3",
                 "{3B86237C-C4FC-48FF-A728-816B9BA6A26A}"
               
            });
        }
    }

    /// <summary>
    /// Opens the general upload dialog without exporting anything first, unlike
    /// EnterpriseUploadAsCommand.
    /// </summary>
    public class EnterpriseUploadCommand : PluginCommand<EnterpriseUploadCommand>
    {
        public EnterpriseUploadCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Standalone needs online and a subscription; otherwise online suffices.
            if (Extension.Standalone)
                return Extension.Online && Extension.HasSubscription;
            else
                return Extension.Online;
        }

        //  Overrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Single-step chain that opens the upload dialog.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(DoExecute));
            result = commandChain;
        }

        //  Show Upload dialog
        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Logs the upload message, then opens the dialog through the service client with no
            // file argument.
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageUploadingFileToEnterprise")));
            result = null;
            new EnterpriseMethodCaller("ShowUploadDialog",
                        Extension.EnterpriseServiceClient);
        }

        /// <summary>
        /// AutoCAD command entry point for a plain upload.
        /// </summary>
        [CommandMethod("SELVATRO_ENTERPRISE_UPLOAD")]
        public static void SelvatroEnterpriseUpload()
        {
            CommandMethodImpl(string.Empty);
        }
    }

    /// <summary>
    /// Opens the same upload-current-project dialog that EnterpriseUploadAsCommand uses, but
    /// without exporting a file or passing a path.
    /// </summary>
    public class EnterpriseUploadCurrentDrawingCommand : PluginCommand<EnterpriseUploadCurrentDrawingCommand>
    {
        public EnterpriseUploadCurrentDrawingCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Standalone needs online and a subscription; otherwise online only.
            if (Extension.Standalone)
                return Extension.Online && Extension.HasSubscription;
            else
                return Extension.Online;
        }

        //  Overrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Single-step chain that opens the dialog.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(DoExecute));
            result = commandChain;
        }

        //  Show Upload current project dialog
        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // No result for the context; the dialog runs through the service client.
            result = null;
            new EnterpriseMethodCaller("ShowUploadCurrentProjectDialog",
                        Extension.EnterpriseServiceClient);
        }

        /// <summary>
        /// AutoCAD command entry point for uploading the current drawing.
        /// </summary>
        [CommandMethod("SELVATRO_EXPORT_TO_ENTERPRISE_CURRENT_DRAWING")]
        public static void SelvatroExportToEnterpriseCurrentDrawing()
        {
            CommandMethodImpl(string.Empty);
        }
    }


    /// <summary>
    /// Opens the enterprise download dialog through the service client.
    /// </summary>
    public class EnterpriseDownloadCommand : PluginCommand<EnterpriseDownloadCommand>
    {
        public EnterpriseDownloadCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Standalone needs online and a subscription; otherwise online only.
            if (Extension.Standalone)
                return Extension.Online && Extension.HasSubscription;
            else
                return Extension.Online;
        }

        //  Overrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Single-step chain that opens the download dialog.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(DoExecute));
            result = commandChain;
        }

        /// <summary>
        /// Like the upload step, it returns a null result.
        /// </summary>
        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Logs progress, then opens the download dialog with an extra true argument passed to
            // EnterpriseMethodCaller.
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageDownloadingFileFromEnterprise")));
            result = null;
            // The boolean argument is the only difference from the other single-dialog calls.
            new EnterpriseMethodCaller("ShowDownloadDialog",
                        Extension.EnterpriseServiceClient, true);
        }

        /// <summary>
        /// AutoCAD command entry point for downloading.
        /// </summary>
        [CommandMethod("SELVATRO_ENTERPRISE_DOWNLOAD")]
        public static void SelvatroEnterpriseDownload()
        {
            CommandMethodImpl(string.Empty);
        }
    }

    //  Export cad data
    [Guid("4F83E269-501F-4871-A541-877270DCEDBE")]
    public class ExportFileCommand : PluginCommand<ExportFileCommand>
    {
        /// <summary>
        /// The same create, export and close steps as EnterpriseUploadAsCommand, without the
        /// upload. The export mode is a plain string instead of a list.
        /// </summary>
        public ExportFileCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Outside standalone mode the command is available even offline. In standalone mode it
            // needs online and a subscription.
            if (Extension.Standalone)
                return Extension.Online && Extension.HasSubscription;
            else
                return true;
        }

        //  Overrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Four steps in order: create a project, fill it from the drawing, export it with the
            // given mode, and close it.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(CreateSelvatroToolsProject));
            commandChain.AddAction(new ActionFunc(ExportDrawingToSelvatroToolsProject));
            commandChain.AddAction(new ActionFunc(ExportSelvatroToolsProjectToFile));
            commandChain.AddAction(new ActionFunc(CloseSelvatroToolsProject));
            result = commandChain;
        }

        //  Create new instance of MAGNET Tools project
        private void CreateSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
        {
            //  prepare undo context
            result = new CreateSelvatroToolsProjectCommandResult(context);

            //  create new MAGNET Tools project
            try
            {
                //  generate random temporary file name
                string tmp_path = System.IO.Path.GetTempFileName();

                // The empty file from GetTempFileName is removed so only its unique name is reused
                // with the mjt extension.
                System.IO.File.Delete(tmp_path);

                //  change extension to mjt
                string name_path = System.IO.Path.ChangeExtension(tmp_path, "mjt");

                // For tmp1A2B.tmp this yields the name tmp1A2B and the temp directory as the
                // project location.
                string name = System.IO.Path.GetFileNameWithoutExtension(name_path);
                // The directory part becomes the project location.
                string path = System.IO.Path.GetDirectoryName(name_path);

                // The mjt path and its derived options and settings file names go to the trash
                // helper before creation.
                Trash.MoveFileToTrash(name_path);
                Trash.MoveFileToTrash(FileUtils.MakeOptionsFileName(name_path));
                Trash.MoveFileToTrash(FileUtils.MakeSettingsFileName(name_path));

                // The configuration file is built as ConfigurationDirectory\<configuration
                // name>.ttcfg. Failures are traced, and the chain goes on.
                context.Application.CreateProject(System.IO.Path.GetFileNameWithoutExtension(name),
                                                    path,
                                                    ApplicationUtils.GetConfigurationName(),
                                                    System.IO.Path.Combine(PluginExtension.Instance.ConfigurationDirectory, ApplicationUtils.GetConfigurationName()) + ".ttcfg");
            }
            catch (Exception ex)
            {
                // The undo result from before the try is still returned after a failure.
                Trace.Message(ex);
            }
        }

        //  Exports CADOn drawing to MAGNET Tools project
        private void ExportDrawingToSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Logs the preparing message before the silent export into the project.
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessagePreparingDataForExport")));

            // Filled by the external command; it stays null if the command gives no result.
            object create_project_result = null;
            string create_project_mode = "Silent";

            // The identifier string and the "Silent" mode are the same as in
            // EnterpriseUploadAsCommand.
            context.ExecuteSelvatroToolsCommand("{41DE9D62-D3E5-4df8-AEF6-139C4400E6C3}.0", create_project_mode, out create_project_result);

            // The result is wrapped even when null, unlike the next step.
            result = new SelvatroToolsCommandResult(context, create_project_result);
        }

        //  Exports MAGNET Tools project to file
        private void ExportSelvatroToolsProjectToFile(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Two progress messages are logged before the export starts.
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageDataPrepared")));
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExportingDataToFile")));

            object export_field_data_result = null;
            // Export modes arrive as plain strings. SELVATRO_EXPORT passes an empty string, so no
            // format is preselected; a non-string parameter becomes null.
            string mode = parameter as string;

            // The mode string from the entry point is passed through unchanged to the export
            // command.
            context.ExecuteSelvatroToolsCommand("{64F898BB-C459-4c6d-BCE3-0A650EA52099}.0", mode, out export_field_data_result);

            // A null result is traced as cancelled, and the step returns null.
            if (export_field_data_result == null)
            {
                Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExecutionCancelled")));
                result = null;
                return;
            }

            // A non-null export result is wrapped for the context.
            result = new SelvatroToolsCommandResult(context, export_field_data_result);
        }

        //  Close MAGNET Tools project
        private void CloseSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Closing is attempted whatever happened earlier; an exception is only traced.
            try
            {
                context.Application.CloseProject();
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }

            // Logs the export-finished message, while the upload variant logs an upload-finished
            // message.
            Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExportFinished")));
            result = null;
        }

        /// <summary>
        /// Passes an empty string, so the export command gets no preset mode.
        /// </summary>
        [CommandMethod("SELVATRO_EXPORT")]
        public static void SelvatroExport()
        {
            CommandMethodImpl(string.Empty);
        }

        [CommandMethod("SELVATRO_EXPORT_TO_MJF")]
        public static void SelvatroExportToMJF()
        {
            // Three empty fields followed by the identifier, giving ",,,{...}". The same layout is
            // used by every SELVATRO_EXPORT_TO_* command here; only the identifier changes.
            string parameter = ",,," + "{063BDB45-D741-4CDD-B57E-BDA35FEAC7C3}";
            CommandMethodImpl(parameter);
        }

        [CommandMethod("SELVATRO_EXPORT_TO_LN3")]
        public static void SelvatroExportToLN3()
        {
            // Same ",,," prefix with a different identifier string.
            string parameter = ",,," + "{690567E3-0DF2-4D88-8354-F9BBE4010A68}";
            CommandMethodImpl(parameter);
        }

        [CommandMethod("SELVATRO_EXPORT_TO_PT3")]
        public static void SelvatroExportToPT3()
        {
            // Same four-field layout; only the identifier differs.
            string parameter = ",,," + "{1A58A4B4-3146-4509-932D-06F48D5BE2A6}";
            CommandMethodImpl(parameter);
        }

        [CommandMethod("SELVATRO_EXPORT_TO_RD3")]
        public static void SelvatroExportToRD3()
        {
            // Same four-field layout with its own identifier.
            string parameter = ",,," + "{BB1814CD-3729-40DC-85FA-428EBF93E4E1}";
            CommandMethodImpl(parameter);
        }

        [CommandMethod("SELVATRO_EXPORT_TO_TN3")]
        public static void SelvatroExportToTN3()
        {
            // Same four-field layout with its own identifier.
            string parameter = ",,," + "{DEC51073-CCF4-4A93-A2F8-E43B448D5E49}";
            CommandMethodImpl(parameter);
        }

        [CommandMethod("SELVATRO_EXPORT_TO_GC3")]
        public static void SelvatroExportToGC3()
        {
            // Same four-field layout with its own identifier.
            string parameter = ",,," + "{C91FE634-5567-484D-B066-6C71AC27487D}";
            CommandMethodImpl(parameter);
        }

        [CommandMethod("SELVATRO_EXPORT_TO_TP3")]
        public static void SelvatroExportToTP3()
        {
            // This identifier string is the same one used by EnterpriseUploadAsCommand's TP3 entry
            // point.
            string parameter = ",,," + "{3B86237C-C4FC-48FF-A728-816B9BA6A26A}";
            CommandMethodImpl(parameter);
        }

        [CommandMethod("SELVATRO_EXPORT_TO_MJT")]
        public static void SelvatroExportToMJT()
        {
            // Same four-field layout with its own identifier.
            string parameter = ",,," + "{294F7464-D722-4F11-8DC0-9D3715532F6C}";
            CommandMethodImpl(parameter);
        }

    }


    //  Import cad data
    [Guid("61561CFE-24E6-48be-867D-AB3B750338BB")]
    public class ImportFileCommand : PluginCommand<ImportFileCommand>
    {
        /// <summary>
        /// Imports a file into a temporary project and then builds drawing content from it. It has
        /// no availability conditions.
        /// </summary>
        public ImportFileCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Available regardless of standalone mode, login or subscription.
            return true;
        }

        //  Overrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Four steps in order: create an empty project, import a file into it, create drawing
            // content from the project, and close it.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(CreateSelvatroToolsProject));
            commandChain.AddAction(new ActionFunc(ImportFileToSelvatroToolsProject));
            commandChain.AddAction(new ActionFunc(ImportSelvatroToolsProjectToDrawing));
            commandChain.AddAction(new ActionFunc(CloseSelvatroToolsProject));
            result = commandChain;
        }

        //  Create new instance of MAGNET Tools project
        private void CreateSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
        {
            //  prepare undo context
            result = new CreateSelvatroToolsProjectCommandResult(context);

            //  create new MAGNET Tools project
            try
            {
                //  generate random temporary file name
                string tmp_path = System.IO.Path.GetTempFileName();
                //  delete file created after call to GetTempFileName
                System.IO.File.Delete(tmp_path);
                //  change extension to mjt
                string name_path = System.IO.Path.ChangeExtension(tmp_path, "mjt");
                //  extract only file name
                string name = System.IO.Path.GetFileNameWithoutExtension(name_path);
                //  get temp directory
                string path = System.IO.Path.GetDirectoryName(name_path);

                // Logs the resource message with the project name as {0} and its directory as {1}.
                Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageCreatingMagnetToolsProject"),
                                            name, path));

                // The mjt path and its derived options and settings names go to the trash helper
                // before the project is created.
                Trash.MoveFileToTrash(name_path);
                Trash.MoveFileToTrash(FileUtils.MakeOptionsFileName(name_path));
                Trash.MoveFileToTrash(FileUtils.MakeSettingsFileName(name_path));

                // Unlike the export commands, both configuration arguments are empty strings here.
                context.Application.CreateProject(System.IO.Path.GetFileNameWithoutExtension(name), path,
                                                  string.Empty,
                                                  string.Empty);
            }
            catch (Exception ex)
            {
                // Creation failures are traced, and the undo result assigned earlier is still
                // returned.
                Trace.Message(ex);
            }
        }

        //  Import field data file to MAGNET Tools project
        private void ImportFileToSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Filled by the import command; its value is passed on as the step result.
            object import_field_data_result = null;
            // A non-string parameter becomes null; SELVATRO_IMPORT passes an empty string.
            context.ExecuteSelvatroToolsCommand("{1B082FE0-EE41-4694-83F8-1DBB1DB7BA2A}.0", parameter as string, 
                                                  out import_field_data_result);

            // The import result is wrapped even when null, so the chain continues to the drawing
            // step.
            result = new SelvatroToolsCommandResult(context, import_field_data_result);
        }

        //  Import field data MAGNET Tools project to CADOn drawing
        private void ImportSelvatroToolsProjectToDrawing(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Filled by the drawing command; null means no drawing result was produced.
            object create_drawing_result = null;
            string create_drawing_mode = "Silent";

            // Runs the external command with this identifier in "Silent" mode to create the
            // drawing content.
            context.ExecuteSelvatroToolsCommand("{DC283591-F00D-432a-98EC-82BBBB1CE2E1}.0", create_drawing_mode, out create_drawing_result);

            // A null result makes the step return null instead of a wrapped result.
            if (create_drawing_result == null)
            {
                result = null;
                return;
            }

            // A non-null result is wrapped together with the context.
            result = new SelvatroToolsCommandResult(context, create_drawing_result);
        }

        //  Close MAGNET Tools project
        private void CloseSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // Closing is attempted in every run of the chain; failures are only traced.
            try
            {
                context.Application.CloseProject();
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }

            // Unlike the export variants, closing logs no finish message.
            result = null;
        }

        [CommandMethod("SELVATRO_IMPORT")]
        public static void SelvatroImport()
        {
            CommandMethodImpl(string.Empty);
        }
    }


    //  Opens "License dialog"
    public class LicenseDialogCommand : PluginCommand<LicenseDialogCommand>
    {
        /// <summary>
        /// Opens the license dialog through an external command. The command is not applicable in
        /// standalone mode.
        /// </summary>
        public LicenseDialogCommand()
        {
        }

        //  Overrides base implementation
        public override bool CanExecute(object parameter)
        {
            // Always available when applicable.
            return true;
        }

        //  Overrides base implementation
        public override void Execute(object parameter, out CommandActionChain result)
        {
            // Single-step chain that runs the license command.
            CommandActionChain commandChain = new CommandActionChain(parameter);
            commandChain.AddAction(new ActionFunc(DoExecute));
            result = commandChain;
        }

        //  Overrides base implementation
        public override bool IsApplicable(object parameter)
        {
            // Hidden in standalone mode, like CADOnToolsCommand.
            return !Extension.Standalone;
        }

        //  Overrides base implementation
        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            // The step result is null, and the command's own result below is read by nothing.
            result = null;
            object license_dialog_result = null;
            // This is the only external command here run with a null mode.
            context.ExecuteSelvatroToolsCommand("{23073BA0-95F9-4967-BEF8-E06C51AC0DA9}.0", null, out license_dialog_result);
        }


        /// <summary>
        /// AutoCAD command entry point; the empty string parameter is not used by DoExecute.
        /// </summary>
        [CommandMethod("SELVATRO_LICENSE")]
        public static void SelvatroLicense()
        {
            CommandMethodImpl(string.Empty);
        }
    }
}
