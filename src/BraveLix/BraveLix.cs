/*
 * Starts the plugin inside AutoCAD and keeps its ribbon buttons in step with the state of its
 * commands. Initialize prepares a dispatcher synchronization context and starts a TToolsCOMLib
 * application with a license file and a temporary key file. It then creates the plugin command
 * types by reflection, gives each open drawing its own CommandContext, and wires the ribbon,
 * document and CanExecuteChanged events. CheckRibbon removes buttons whose command is not
 * applicable, and UpdateRibbon sets enabled and checked state; both match a button's macro against
 * the global names of CommandMethod attributes on the registered commands. Terminate removes the
 * subscriptions and disposes the contexts before finishing the COM application.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;
using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;

using Autodesk.Windows;

/// <summary>
/// Selvatro civil and civil advanved plugins for AutoCAD
/// </summary>
namespace BraveLix
{
    /// <summary>
    /// AutoCAD creates this class through IExtensionApplication, calls Initialize when the assembly
    /// loads and Terminate on unload; other code reaches the running instance through the static
    /// Instance property.
    /// </summary>
    public class PluginExtension : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        /// <summary>
        /// Contexts already created for drawings, looked up by drawing name in GetContextForDrawing
        /// and disposed in Terminate.
        /// </summary>
        private ContextCollection m_Contexts;

        /// <summary>
        /// Filled through RegisterPluginCommand; every ribbon pass, ExecutePluginCommand and
        /// GetPluginCommand walk this list, and it is null after Terminate.
        /// </summary>
        private List<PluginCommandImpl> m_PluginCommands;

        /// <summary>
        /// Static, so every instance shares one resource manager, created lazily by the
        /// ResourceManager property.
        /// </summary>
        private static System.Resources.ResourceManager m_resourceManager = null;

        /// <summary>
        /// The main synchronization context of the PluginExtension class instance
        /// </summary>
        private SynchronizationContext m_mainSynchronizationContext;

        // internal instance 
        private static PluginExtension m_Instance;

        /// <summary>
        /// Created as the last step of DoInitialize and disposed in Terminate; Online,
        /// HasSubscription and IsProjectConnected report false while it is null.
        /// </summary>
        private EnterpriseServiceClient m_enterpriseServiceClient;


        /// <summary>
        /// Assigned as the first step of Initialize, so code running during DoInitialize can
        /// already reach it; null before that.
        /// </summary>
        public static PluginExtension Instance
        {
            get
            {
                return m_Instance;
            }
        }

        /// <summary>
        /// COM application created in DoInitialize and set to null after Fin in Terminate;
        /// CommandContext reads it through its own Application property.
        /// </summary>
        public TToolsCOMLib.TToolsApp Application
        {
            get;
            private set;

        }

        // IExtensionApplication interfface methods
        public void Initialize()
        {
            // Set before the try block so the instance is available even when DoInitialize fails
            // part-way.
            m_Instance = this;
            
            // A failure here is shown in a message box instead of reaching AutoCAD, so
            // initialization can stop part-way, with later steps skipped and fields such as
            // m_enterpriseServiceClient still null.
            try
            {
                DoInitialize();
            }
            catch (System.Exception exception)
            {
                string str_msg = ">Exception thrown, \nStack trace : " + exception.StackTrace
                    + "\nMessage : " + exception.Message;
                MessageBox.Show(str_msg);
            }
        }


        /// <summary>
        /// The steps run in a fixed order: the synchronization context is captured before any
        /// command exists, the COM application is initialized before contexts are created, and
        /// commands are loaded before CanExecuteChanged handlers are attached, since only commands
        /// already in m_PluginCommands get a handler.
        /// </summary>
        private void DoInitialize()
        {
            // creating dispatcher synchronization context, if it is not created
            if (SynchronizationContext.Current == null)
            {
                // On a thread without a context, a WPF dispatcher context is installed, so the
                // posts made in PluginCommand_CanExecuteChanged come back to this thread.
                DispatcherSynchronizationContext syncContext = new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher);
                SynchronizationContext.SetSynchronizationContext(syncContext);
            }

            // Kept so PluginCommand_CanExecuteChanged can post ribbon updates here from whatever
            // thread raised the event.
            m_mainSynchronizationContext = SynchronizationContext.Current;

            // create plugin commands
            m_PluginCommands = new List<PluginCommandImpl>();
            // Set before any command is created, so the commands built in LoadPluginCommands can
            // already refer to this extension.
            PluginCommandImpl.Extension = this;

            // creating plugin COM instance
            Application = new TToolsCOMLib.TToolsAppClass();

            // Both license files are looked for in the folder that holds the plugin assembly.
            string assemblyPath = Path.GetDirectoryName (System.Reflection.Assembly.GetExecutingAssembly().Location);
            string licensePath = Path.Combine(assemblyPath, "mtacad.lic");
            // When the first license file is missing, the second name is used without checking
            // that it exists. Standalone then changes the ribbon tab name and the assembly title
            // and product text.
            if (!File.Exists(licensePath))
            {
                licensePath = Path.Combine(assemblyPath, "meacad.lic");
                Standalone = true;
            }

            // The embedded key bytes go to a new temporary file, because AppInit passes the key to
            // the COM initializer as a file path through LicenseKey.
            String keyPath = System.IO.Path.GetTempFileName();
            // Create the file, or overwrite if the file exists.
            using (FileStream stream = File.Open(keyPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // FileMode.Create truncates the empty file that GetTempFileName made, and
                // FileShare.None keeps other handles off it while the bytes are written.
                stream.Write(CADOnPlugin2011.resources.Resources.key, 0, CADOnPlugin2011.resources.Resources.key.Length);
            }

            // The using block above has already closed the key file, so its full contents are on
            // disk when Init receives the path.
            Application.Init(new AppInit(licensePath, keyPath), null);

            // Trash is emptied first and then handed the temporary key file after Init; Terminate
            // calls EmptyTrash again at unload.
            Trash.EmptyTrash();
            Trash.MoveFileToTrash(keyPath);

            // creating context collection
            m_Contexts = new ContextCollection();
            // Stays null until a drawing becomes current, so code that reads CurrentContext checks
            // it for null first.
            CurrentContext = null;

            // load plugin command objects
            LoadPluginCommands();

            // subscribe for the CanExecute change events
            foreach (PluginCommandImpl plugin in m_PluginCommands)
            {
                // Each change is posted back to the main context and leads to a full UpdateRibbon.
                plugin.CanExecuteChanged += new EventHandler(this.PluginCommand_CanExecuteChanged);
            }

            // register for the ribbon creation event
            if (RibbonServices.RibbonPaletteSet == null)
            {
                // If the ribbon palette set does not exist yet, the hookup continues when it is
                // created; otherwise it runs at once.
                RibbonServices.RibbonPaletteSetCreated += new EventHandler(OnRibbonPaletteSetCreated);
            }
            else
            {
                OnRibbonPaletteSetCreatedImpl();
            }


            // register for the DocumentManager.DocumentBecameCurrent event

            Acad.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(this.OnDocumentBecameCurrent);

            // process the first document
            Document first_document = Acad.DocumentManager.MdiActiveDocument;
            // A drawing that is already active at load time gets its context here rather than
            // waiting for DocumentBecameCurrent.
            if (first_document != null)
            {
                CurrentContext = GetContextForDrawing(first_document);
            }


            // ======================================================
            // Work with Selvatro enterprise service
            // ======================================================
            TToolsCOMLib.IProtection protection = Application.Protection as TToolsCOMLib.IProtection;

            // The client receives the application's root directory, OnOnlineChanged as its
            // callback, and the SSO Target value from the protection object, or an empty string
            // when Application.Protection is not an IProtection.
            m_enterpriseServiceClient = new EnterpriseServiceClient(Application.get_Directory(TToolsCOMLib.EPATH.PATH_ROOT),
                                    OnOnlineChanged,
                                    protection==null? string.Empty: protection.get_Value("SSO", "Target"));
              
        }

        /// <summary>
        /// The enterprise client and the COM application are each released inside their own try
        /// block, so a failure in either is shown in a message box and the rest of the teardown
        /// still runs.
        /// </summary>
        public void Terminate()
        {
            try
            {
                // free enterprise service
                m_enterpriseServiceClient.Dispose();
                m_enterpriseServiceClient = null;
            }
            catch (System.Exception exception)
            {
                MessageBox.Show(exception.Message);
            }

            Trash.EmptyTrash();

            // unsubscribe from RibbonServices events
            RibbonServices.RibbonPaletteSetCreated -= new EventHandler(OnRibbonPaletteSetCreated);

            // unsubscribe from DocumentManager events
            Acad.DocumentManager.DocumentBecameCurrent -= new DocumentCollectionEventHandler(this.OnDocumentBecameCurrent);

            // unsubscribe from the CanExecuteChanged events and delete the commands
            foreach (PluginCommandImpl plugin in m_PluginCommands)
            {
                // Removing through a new delegate works because delegates bound to the same method
                // and target compare equal.
                plugin.CanExecuteChanged -= new EventHandler(this.PluginCommand_CanExecuteChanged);
            }

            m_PluginCommands = null;

            // delete the active ContextCollection object
            if (CurrentContext != null)
            {
                // The current context is also an entry of m_Contexts, since every context comes
                // from GetContextForDrawing.
                CurrentContext.Dispose();
                CurrentContext = null;
            }

            if (m_Contexts != null)
            {
                m_Contexts.Dispose();
                m_Contexts = null;
            }

            // close plugin
            try
            {
                // Fin is the counterpart of the Init call in DoInitialize and comes after every
                // context has been disposed.
                Application.Fin();
                Application = null;
            }
            catch (System.Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Passes a window handle on to the COM application; the call does nothing before
        /// initialization or after Terminate has cleared Application.
        /// </summary>
        public void set_HWND(long hWnd)
        {
            if (Application != null)
            {
                Application.HWND = hWnd;
            }
        }


        // event handlers

        private void OnDocumentBecameCurrent(Object sender, DocumentCollectionEventArgs e)
        {
            // new document has been activated
            Trace.Message(ResourceManager.GetString("TraceMessageCurrentDocumentChanged"));

            // Changing the active drawing changes the context, so CheckRibbon first removes
            // commands that no longer apply and UpdateRibbon then sets the state of the buttons
            // that remain.
            CurrentContext = GetContextForDrawing(e.Document);

            // check if we need to replace controls on our palettes
            CheckRibbon();

            // update ribbon state based on the current context
            UpdateRibbon();
        }

        /// <summary>
        /// Used when the palette set appears after DoInitialize has run.
        /// </summary>
        private void OnRibbonPaletteSetCreated(Object sender, EventArgs e)
        {
            // call our local metod
            OnRibbonPaletteSetCreatedImpl();
        }


        /// <summary>
        /// Continues the ribbon hookup once a palette set exists, so the render event that applies
        /// ribbon state can be attached.
        /// </summary>
        private void OnRibbonPaletteSetCreatedImpl()
        {
            if (RibbonServices.RibbonPaletteSet.RibbonControl == null)
            {
                // control have not been created, wait for the Loaded event
                RibbonServices.RibbonPaletteSet.RibbonControl.Loaded += new RoutedEventHandler(OnRibbonControlLoaded);
            }
            else
            {
                // custom controls have already been added, just call our local handler
                OnRibbonControlLoadedImpl();
            }
        }

        private void OnRibbonControlLoaded(Object sender, RoutedEventArgs e)
        {
            // call our local method
            OnRibbonControlLoadedImpl();
        }

        /// <summary>
        /// Each BackgroundRenderFinished that follows runs CheckRibbon and UpdateRibbon.
        /// </summary>
        private void OnRibbonControlLoadedImpl()
        {
            // control subscription to events
            RibbonServices.RibbonPaletteSet.RibbonControl.BackgroundRenderFinished += new EventHandler(OnRibbonBackgroundRenderFinished);
        }

        /// <summary>
        /// Appends without checking for duplicates; the order of the list is the order in which
        /// ribbon passes visit the commands.
        /// </summary>
        public void RegisterPluginCommand(PluginCommandImpl plugin_command)
        {
            m_PluginCommands.Add(plugin_command);
        }

        /// <summary>
        /// Each drawing keeps one context, found again by its path; the first call for a drawing
        /// creates it.
        /// </summary>
        private CommandContext GetContextForDrawing(Document document)
        {
            // The drawing name is the key stored in DocumentPath. A new context is added only when
            // Find returns null, so each name gets one context.
            CommandContext context = m_Contexts.Find(document.Name);
            if (context == null)
            {
                // Dispatcher.CurrentDispatcher belongs to the thread making this call; the context
                // later uses it for synchronous ribbon updates.
                context = new CommandContext(this, Dispatcher.CurrentDispatcher);
                // The EndSave subscription on the next line updates the context's DocumentPath to
                // the name of each file the drawing is saved to.
                context.DocumentPath = document.Name;
                ((Autodesk.AutoCAD.Interop.AcadDocument)document.AcadDocument).EndSave += new Autodesk.AutoCAD.Interop._DAcadDocumentEvents_EndSaveEventHandler(context.OnDocumentEndSave);
                m_Contexts.Add(context);
            }
            return context;
        }

        /// <summary>
        /// Context of the active drawing; null before any drawing is active and after Terminate.
        /// </summary>
        public CommandContext CurrentContext
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds the plugin's folder to AutoCAD's TRUSTEDPATHS system variable when the list does
        /// not contain it yet; any failure is only traced.
        /// </summary>
        public void AddAssemblyPathToTrusted()
        {
            try
            {
                string trusted_paths = Acad.GetSystemVariable("TRUSTEDPATHS").ToString();

                string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Plain substring test against the whole semicolon-separated list.
                if ( ! trusted_paths.Contains(assemblyPath))
                {
                    // assembly is not trusted - add

                    StringBuilder str_builder = new StringBuilder();
                    str_builder.Append(trusted_paths);

                    // A separator is added only between entries: C:\A becomes C:\A;<folder>;,
                    // C:\A; becomes C:\A;<folder>;, and an empty list becomes <folder>;.
                    if ( ! trusted_paths.EndsWith(";") && trusted_paths != string.Empty)
                    {
                        str_builder.Append(";");
                    }

                    str_builder.Append(assemblyPath);
                    str_builder.Append(";");


                    Acad.SetSystemVariable("TRUSTEDPATHS", str_builder.ToString());
                }
            }
            catch (System.Exception exception)
            {
                Trace.Message(exception);
            }
        }

        /// <summary>
        /// Walks one item collection, descending into split buttons, looking for a command button
        /// whose trimmed macro equals the global name. The first such button whose command reports
        /// IsApplicable(null) as false is removed. Returns true only when something was removed;
        /// matching buttons whose command is applicable are passed over.
        /// </summary>
        private bool RemoveNonapplicableCommand(PluginCommandImpl pc, string command_attribute_name, RibbonItemCollection ribbon_items)
        {
            RibbonCommandButton cmd_button = null;
            string macro_name;

            foreach (var item in ribbon_items)
            {
                cmd_button = item as RibbonCommandButton;
                if (cmd_button != null)
                {
                    macro_name = cmd_button.Macro.Trim();
                    // string.Compare with no options is case-sensitive, so the macro must match
                    // the global name exactly apart from surrounding whitespace.
                    if (string.Compare(macro_name, command_attribute_name) != 0)
                    {
                        continue;
                    }

                    // has command applicability flag changed?
                    if (!pc.IsApplicable(null))
                    {
                        // Returning right after Remove keeps the foreach from moving on through
                        // the collection it has just changed.
                        ribbon_items.Remove(item);
                        return true;
                    }
                }
                else
                {
                    RibbonSplitButton split_cmd_button = item as RibbonSplitButton;
                    if (split_cmd_button != null)
                    {
                        // A split button left with no items is removed from its parent as well;
                        // for example, a split holding one non-applicable button loses that button
                        // and then disappears itself.
                        bool remove_some_items = RemoveNonapplicableCommand(pc, command_attribute_name, split_cmd_button.Items);

                        // if control is empty, remove it
                        if (remove_some_items)
                        {
                            if (split_cmd_button.Items.Count == 0)
                            {
                                ribbon_items.Remove(split_cmd_button);
                            }

                            // update and exit
                            return true;
                        }
                    }
                }
            }

            // Nothing was removed in this collection or in any split button inside it.
            return false;
        }

        
        /// <summary>
        /// For each registered command and each CommandMethod attribute on its public methods,
        /// searches the plugin's tabs and removes buttons whose command is not applicable. Does
        /// nothing while no palette set exists, and any exception is traced.
        /// </summary>
        private void CheckRibbon()
        {
            try
            {
                if (RibbonServices.RibbonPaletteSet == null)
                {
                    return;
                }

                RibbonControl rib_ctrl = RibbonServices.RibbonPaletteSet.RibbonControl;

                foreach (RibbonTab tab in rib_ctrl.Tabs)
                {
                    // Only tabs whose Id contains CUIRootName are touched, so Standalone decides
                    // which tab set this pass manages.
                    if (tab.Id.Contains(CUIRootName))
                    {
                        foreach (PluginCommandImpl pc in m_PluginCommands)
                        {
                            // get reflection type object
                            Type reflectionType = pc.GetType();

                            // get the list of methods in the class
                            MethodInfo[] methods = reflectionType.GetMethods();

                            // loo for the methods that have CommandMethod attribute, update control state
                            foreach (MethodInfo method in methods)
                            {
                                // GetMethods returns public methods, inherited ones included, and
                                // inherit is true, so attributes declared on base-class methods
                                // count too.
                                object[] method_attributes = method.GetCustomAttributes(typeof(CommandMethodAttribute), true);
                                foreach (Object attr in method_attributes)
                                {
                                    CommandMethodAttribute cm = attr as CommandMethodAttribute;
                                    if (cm != null)
                                    {
                                        // we found out method with the CommandMethod attribute, now update all ribbon buttons, connected with it
                                        // for each ribbon panel within the tab look for the control with matching macro name
                                        foreach (RibbonPanel panel in tab.Panels)
                                        {
                                            // After the first removal the remaining panels are
                                            // skipped for this attribute; they are checked again
                                            // on the next pass.
                                            bool next_panel = RemoveNonapplicableCommand(pc, cm.GlobalName, panel.Source.Items);
                                            if (next_panel)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                Trace.Message(exception);
            }
        }

        /// <summary>
        /// Called when Ribbon control background rendering is complete. 
        /// Can be called multiple times during the UI lifetime.
        /// </summary>
        /// <param name="Object"></param>
        /// <param name="e"></param>
        private void OnRibbonBackgroundRenderFinished(Object Object, EventArgs e)
        {
            // Rendering can finish many times, and each time non-applicable commands are removed
            // before enabled and checked states are refreshed.
            CheckRibbon();
            UpdateRibbon();
        }

        /// <summary>
        /// Update single command ribbon element, ether RibbonCommandButton or RibbonSplitButton and all its enclosed items
        /// </summary>
        private bool UpdateRibbonControls(PluginCommandImpl pc, string command_attribute_name, RibbonItemCollection ribbon_items)
        {
            // Updates the first command button, here or inside a split button, whose trimmed macro
            // equals the global name; returns true once a match has been updated, so later
            // duplicates in the same collection are left as they are.
            RibbonCommandButton cmd_button = null;
            string macro_name;

            foreach (var item in ribbon_items)
            {
                cmd_button = item as RibbonCommandButton;
                if (cmd_button != null)
                {
                    macro_name = cmd_button.Macro.Trim();
                    if (string.Compare(macro_name, command_attribute_name) != 0)
                    {
                        continue;
                    }

                    // A button is enabled only when the command can execute and the current
                    // context has no pipeline in progress; CanExecute true while
                    // HasCommandInAction is also true leaves it disabled.
                    cmd_button.IsEnabled = pc.CanExecute(null) && (CurrentContext == null || !CurrentContext.HasCommandInAction());
                    cmd_button.IsChecked = pc.IsChecked(null);

                    // exit out of foreach loop
                    return true;
                }
                else
                {
                    RibbonSplitButton split_cmd_button = item as RibbonSplitButton;
                    if (split_cmd_button != null)
                    {
                        bool all_hidden = UpdateRibbonControls(pc, command_attribute_name, split_cmd_button.Items);

                        // update enabled state of the whole split control
                        if (all_hidden)
                        {
                            // The split control ends up enabled when at least one of its command
                            // buttons is enabled: control_enabled becomes false at the first
                            // enabled child and is then negated. With children enabled and
                            // disabled the result is true; with all disabled it is false.
                            bool control_enabled = true;
                            foreach (var button in split_cmd_button.Items)
                            {
                                RibbonCommandButton rcbb = button as RibbonCommandButton;
                                if (rcbb != null && rcbb.IsEnabled)
                                {
                                    control_enabled = false;
                                    break;
                                }
                            }

                            split_cmd_button.IsEnabled = !control_enabled;

                            // update and exit
                            return true;
                        }
                    }
                }
            }

            // No matching button here, so the caller goes on to the other panels.
            return false;
        }

        /// <summary>
        /// Update ribbon tabs UI
        /// </summary>
        public void UpdateRibbon()
        {
            // Same walk as CheckRibbon, but it removes nothing and updates every panel for each
            // attribute instead of stopping at the first match; it returns early when no palette
            // set exists, and exceptions are traced.
            try
            {
                if (RibbonServices.RibbonPaletteSet == null)
                {
                    return;
                }

                RibbonControl rib_ctrl = RibbonServices.RibbonPaletteSet.RibbonControl;

                foreach (RibbonTab tab in rib_ctrl.Tabs)
                {
                    if (tab.Id.Contains(CUIRootName))
                    {
                        foreach (PluginCommandImpl pc in m_PluginCommands)
                        {
                            // get reflection type object
                            Type reflectionType = pc.GetType();

                            // get the list of methods in the class
                            MethodInfo[] methods = reflectionType.GetMethods();

                            // loo for the methods that have CommandMethod attribute, update control state
                            foreach (MethodInfo method in methods)
                            {
                                object[] method_attributes = method.GetCustomAttributes(typeof(CommandMethodAttribute), true);
                                foreach (Object attr in method_attributes)
                                {
                                    CommandMethodAttribute cm = attr as CommandMethodAttribute;
                                    if (cm != null)
                                    {
                                        // we found out method with the CommandMethod attribute, now update all ribbon buttons, connected with it
                                        // for each ribbon panel within the tab look for the control with matching macro name
                                        foreach (RibbonPanel panel in tab.Panels)
                                        {
                                            // The return value is ignored, because a command may
                                            // have buttons on several panels.
                                            UpdateRibbonControls(pc, cm.GlobalName, panel.Source.Items);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                Trace.Message(exception);
            }
        }

        /// <summary>
        /// Passed to the enterprise client at construction; each call refreshes the whole ribbon.
        /// </summary>
        public void OnOnlineChanged(Object val)
        {
            UpdateRibbon();
        }

        /// <summary>
        /// Running plugin command not requiring enterprise service
        /// </summary>
        public bool Standalone
        {
            get;
            private set;
        }

        /// <summary>
        /// plugin Application object
        /// </summary>

        public string ApplicationDirectory
        {
            get
            {
                // Read from the COM application on every access.
                return Application.get_Directory(TToolsCOMLib.EPATH.PATH_ROOT);
            }
        }

        /// <summary>
        /// Path to Selvatro configuration directory
        /// </summary>

        public string ConfigurationDirectory
        {
            get
            {

                // A folder under the application root; a root of D:\App gives
                // D:\App\Configurations\CADOnPlugin.
                return Path.Combine(ApplicationDirectory, @"Configurations\CADOnPlugin");
            }
        }

        /// <summary>
        /// Creates one instance of every non-generic subclass of PluginCommandImpl in this assembly
        /// through its public parameterless constructor. The instances are not kept here; within
        /// this class only RegisterPluginCommand adds to m_PluginCommands.
        /// </summary>
        private void LoadPluginCommands()
        {
            Assembly extensionAssembly = Assembly.GetExecutingAssembly();

            foreach (Type type in extensionAssembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(PluginCommandImpl)) && !type.ContainsGenericParameters)
                {
                    Activator.CreateInstance(type);
                }
            }
        }

        public void ExecutePluginCommand(Type t, Object parameter)
        {
            // Runs the registered instance of type t after three checks in order: CanExecute,
            // IsApplicable, and no pipeline in progress in the current context. A failed check
            // shows a resource message and returns. For an unregistered type GetPluginCommand
            // returns null, and the exception that follows is caught and traced below.
            try
            {
                // get plugin command instance
                PluginCommandImpl plugin_command = GetPluginCommand(t);
                if (!plugin_command.CanExecute(parameter))
                {
                    MessageBox.Show(ResourceManager.GetString("MessageCommandCannotBeExecuted"));
                    return;
                }
                if (!plugin_command.IsApplicable(parameter))
                {
                    MessageBox.Show(ResourceManager.GetString("MessageCommandCannotBeExecutedAsNotApplicable"));
                    return;
                }

                if(CurrentContext != null && CurrentContext.HasCommandInAction())
                {

                    MessageBox.Show(ResourceManager.GetString("MessageCannotExecuteCommandWhileAntotherCommandRunning"));
                    return;
                }

                // actually execute the command
                plugin_command.CallExecute(parameter);
            }
            catch (System.Exception exception)
            {
                Trace.Message(exception);
            }
        }

        /// <summary>
        /// Compares exact types, so a subclass instance does not match its base type; the first
        /// registered instance of the type is returned.
        /// </summary>
        public PluginCommandImpl GetPluginCommand(Type t)
        {
            foreach (PluginCommandImpl command in m_PluginCommands)
            {
                if (command.GetType() == t)
                {
                    return command;
                }
            }
            return null;
        }

        public System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first use; the base name has to match the embedded string resources
                // of this assembly.
                if (m_resourceManager == null)
                {
                    m_resourceManager = new System.Resources.ResourceManager(
                        "CADOnPlugin2011.resources.Strings", System.Reflection.Assembly.GetExecutingAssembly());
                }
                return m_resourceManager;
            }
        }

        private string CUIRootName
        {
            get
            {
                // The substring of tab Ids that CheckRibbon and UpdateRibbon manage; which one
                // applies depends on the license file found at start-up.
                if (Standalone)
                {
                    return "SELVATRO_MAGNET_STANDALONE";
                }
                else
                {
                    return "SELVATRO_MAGNET";
                }
            }
        }


        private void PluginCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            try
            {
                // Post is asynchronous, so whoever raised the event does not wait; UpdateRibbon
                // runs on the thread that owns the main context. Several changes in a row each
                // queue a full update.
                m_mainSynchronizationContext.Post(new SendOrPostCallback(OnActionCanExecuteChanged), null);
            }
            catch (System.Exception exception)
            {
                Trace.Message(exception);
            }
        }

        private void OnActionCanExecuteChanged(object val)
        {
            UpdateRibbon();
        }

        private void OnPostUpdateRibbon(object val)
        {
            UpdateRibbon();
        }

        /// <summary>
        /// Magnet is conneted to the enterprise service, can run online commands
        /// </summary>
        public bool Online
        {
            get
            {
                // False before the client exists and after Terminate clears it; the two properties
                // below follow the same rule.
                return (m_enterpriseServiceClient != null && m_enterpriseServiceClient.Online);
            }
        }

        /// <summary>
        /// Connected to Selvatro enterprise service and has subscription to service. 
        /// Project info can be retrieved for current user. 
        /// </summary>
        public bool HasSubscription
        {
            get
            {
                return (m_enterpriseServiceClient != null && m_enterpriseServiceClient.HasSubscription);
            }
        }

        public bool IsProjectConnected
        {
            get
            {
                return (m_enterpriseServiceClient != null && m_enterpriseServiceClient.IsProjectConnected);
            }
        }

        public EnterpriseServiceClient EnterpriseServiceClient
        {
            get
            {
                return m_enterpriseServiceClient;
            }
        }

        #region Assembly Attribute Accessors

        /// <summary>
        /// In Standalone mode a non-empty resource title wins. Otherwise the first AssemblyTitle
        /// attribute is used if it is non-empty, and failing that the assembly file name without
        /// extension, taken from CodeBase.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {

                if (Standalone)
                {
                    string title = Instance.ResourceManager.GetString("AssemblyTitleStandalone");
                    if (title != string.Empty)
                    {
                        return title;
                    }
                }

                // Get all Title attributes on this assembly
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    System.Reflection.AssemblyTitleAttribute titleAttribute = (System.Reflection.AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != string.Empty)
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

                return ver.Major.ToString() + "." + ver.Minor.ToString() + "." + ver.Build.ToString();
            }
        }

        public string AssemblyDescription
        {
            get
            {
                // Get all Description attributes on this assembly
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
                // If there aren't any Description attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Description attribute, return its value
                return ((System.Reflection.AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                // Same standalone override as AssemblyTitle, but without a file-name fallback:
                // with no Product attribute the result is an empty string.
                if (Standalone)
                {
                    string title = Instance.ResourceManager.GetString("AssemblyProductStandalone");
                    if (title != string.Empty)
                    {
                        return title;
                    }
                }

                // Get all Product attributes on this assembly
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
                // If there aren't any Product attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Product attribute, return its value
                return ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                // Get all Copyright attributes on this assembly
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
                // If there aren't any Copyright attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Copyright attribute, return its value
                return ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyBuildDate
        {
            get
            {
                // The resource string is a format whose first and second placeholders receive the
                // stamp and the revision.
                string format = Instance.ResourceManager.GetString("AssemblyBuildDate");
                return string.Format(format, BuildDateStamp.Stamp, BuildDateStamp.Revision);
            }
        }
        #endregion

        /// <summary>
        /// Registers an AutoCAD command that shows the about dialog modally; exceptions are traced.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SELVATRO_ABOUT")]
        public void SelvatroAbout()
        {
            try
            {
                AboutDialog aboutDlg = new AboutDialog();
                aboutDlg.ShowDialog();
            }
            catch (System.Exception exception)
            {
                Trace.Message(exception);
            }
        }
    }

    // implements the init interface
    class AppInit : TToolsCOMLib.IAppInit
    {
        string LicPath;
        string KeyPath;

        /// <summary>
        /// Stores the two paths that License and LicenseKey return to the COM application.
        /// </summary>
        public AppInit(string lic_path, string key_path)
        {
            LicPath = lic_path;
            KeyPath = key_path;
        }

        public string AppDir
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string AppName
        {
            get
            {
                return "MAGNET Tools";
            }
        }

        public object AppVer
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public object Language
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public object License
        {
            get
            {
                return LicPath;
            }
        }

        public object  LicenseKey
        {
            get
            {
                return KeyPath;
            }
        }

    }
}
