/*
 * Runs plugin commands against one drawing as ordered chains of actions. CommandActionChain is a
 * locked first-in, first-out queue of CommandAction wrappers around ActionFunc delegates, and
 * every action gets the parameter given to the chain. ProcessCommandResult dequeues and runs
 * actions until one returns a non-null PluginCommandResult, subscribes to that result's events and
 * returns; its CommandFinished handler resumes the same loop. A chain therefore alternates between
 * synchronous steps and waits on asynchronous results. Progress events go to the context's
 * ProgressBar, and ribbon state is refreshed through the extension on the context's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using System.Windows.Threading;

namespace BraveLix
{
    /// <summary>
    /// represents a class, implementing single context command to be performed
    /// </summary>
    [System.Runtime.InteropServices.Guid("F1DDE6E0-8CC5-41c7-B062-301941C3A53F")]
    public class CommandAction
    {
        /// <summary>
        /// Called with the context, the parameter shared by the chain and an out result.
        /// </summary>
        private ActionFunc Func;
     
        public CommandAction(ActionFunc af)
        {
            Func = af;
        }

        public void Execute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            Func(context, parameter, out result);
        }
    }

    /// <summary>
    /// represents a chain of command actions
    /// </summary>
    public class CommandActionChain
    {
        /// <summary>
        /// Pending actions in execution order; also the lock object for every method of the chain.
        /// </summary>
        private List<CommandAction> m_Actions;

        private object m_Parameter;

        /// <summary>
        /// Action most recently dequeued; null when the queue was empty or an action threw.
        /// </summary>
        private CommandAction m_CurrentAction;

        /// <summary>
        /// constructor with a parameter, associated with every command method
        /// </summary>
        /// <param name="parameter"></param>
        public CommandActionChain(object parameter)
        {
            m_Parameter = parameter;
            m_Actions = new List<CommandAction>();
            m_CurrentAction = null;
        }

        /// <summary>
        /// execute next action
        /// </summary>
        public void ExecuteNext(CommandContext context, out PluginCommandResult result)
        {
            // result starts as null, so an empty queue, or an action that throws before assigning
            // it, yields null to the caller.
            result = null;
            try
            {
                // lock ourselves for editing
                Monitor.Enter(m_Actions);      // get critical section lock
                try
                {
                    if (m_Actions.Count != 0)
                    {
                        m_CurrentAction = m_Actions[0];
                        m_Actions.RemoveAt(0);

                        // The action runs while the lock is held, so AddAction and IsEmpty on
                        // other threads wait until it returns; calls made on the same thread go
                        // through because Monitor is reentrant.
                        m_CurrentAction.Execute(context, m_Parameter, out result);
                    }
                    else
                    {
                        m_CurrentAction = null;
                    }
                }
                finally
                {
                    // release the LOCK
                    Monitor.Exit(m_Actions);
                }
            }
            catch(System.Exception exception)
            {
                Trace.Message(exception);

                m_CurrentAction = null;
            }
        }

        /// <summary>
        /// add another action to the chain
        /// </summary>
        /// <param name="af"></param>
        public void AddAction(ActionFunc af)
        {
            // lock ourselves for editing
            Monitor.Enter(m_Actions);      // get critical section lock
            try
            {
                // Appends at the end, so actions run in the order they were added.
                m_Actions.Add(new CommandAction(af));
            }
            finally
            {
                // release the LOCK
                Monitor.Exit(m_Actions);
            }

        }

        /// <summary>
        /// The count is read under the lock, but another thread can change it as soon as this
        /// returns.
        /// </summary>
        public bool IsEmpty()
        {
            bool is_empty = false;

            // lock ourselves for editing
            Monitor.Enter(m_Actions);      // get critical section lock
            try
            {
                is_empty = m_Actions.Count == 0;
            }
            finally
            {
                // release the LOCK
                Monitor.Exit(m_Actions);
            }

            return is_empty;
        }
    }

    public partial class CommandContext : IDisposable
    {
        /// <summary>
        /// Progress display driven by the events of the result currently being waited on.
        /// </summary>
        private ProgressBar m_ProgressBar;

        private PluginExtension m_Extension;

        /// <summary>
        /// Dispatcher captured at creation; UpdateUI runs the ribbon update on it.
        /// </summary>
        private System.Windows.Threading.Dispatcher m_Dispatcher;

        private string m_DocumentPath;

        private Autodesk.AutoCAD.Interop.AcadDocument m_Document;

        // currently running plugin command result - will be nulled at the pipeline completion
        private PluginCommandResult m_CurrentCommandResult;

        // curently running comman pipeline object
        private CommandActionChain m_CurrentActionChain;



        /// <summary>
        /// The document path is not set here; GetContextForDrawing assigns it right after
        /// construction.
        /// </summary>
        public CommandContext(PluginExtension extension, Dispatcher dispatcher)
        {
            m_Extension = extension;
            m_Dispatcher = dispatcher;
            m_ProgressBar = new ProgressBar();
          
            m_CurrentCommandResult = null;
        }

        public ProgressBar ContextProgressBar
        {
            get
            {
                return m_ProgressBar;
            }
        }

        public TToolsCOMLib.TToolsApp Application
        {
            get
            {
                // Reads the extension's COM application on every access.
                return m_Extension.Application;
            }
        }

        /// <summary>
        /// First set to the drawing name by GetContextForDrawing, and later replaced by
        /// OnDocumentEndSave.
        /// </summary>
        public string DocumentPath
        {
            get
            {
                return m_DocumentPath;
            }
            set
            {
                m_DocumentPath = value;
            }
        }

        public Autodesk.AutoCAD.Interop.AcadDocument Document
        {
            get
            {
                return m_Document;
            }
        }

        // special functions to handle TCOM commands
        public void OnDocumentEndSave(string fileName)
        {
            // Handler for the drawing's EndSave event; keeps DocumentPath on the file most
            // recently saved.
            m_DocumentPath = fileName;
        }

        // functions to handle command results
        public void ProcessCommandResult(CommandActionChain chain)
        {
            try
            {
                // Replaces any earlier chain, so HasCommandInAction now reports on this one.
                m_CurrentActionChain = chain;

                PluginCommandResult result = null;

                // Actions that return no result run one after another, each followed by a ribbon
                // refresh. The first non-null result stops the loop until its CommandFinished
                // arrives; for a chain A (null), B (result), C, action C stays queued after B's
                // handlers are attached.
                while (!m_CurrentActionChain.IsEmpty())
                {

                    m_CurrentActionChain.ExecuteNext(this, out result);

                    // Holds the result being waited on; Dispose and the finish handler detach from
                    // it.
                    m_CurrentCommandResult = result;

                    if (m_CurrentCommandResult != null)
                    {
                        // All four handlers are attached before returning, so events raised later
                        // go to the progress bar and to the finish handler.
                        m_CurrentCommandResult.CommandFinished += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandFinished);
                        m_CurrentCommandResult.CommandProgress += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandProgress);
                        m_CurrentCommandResult.CommandStarted += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandStarted);
                        m_CurrentCommandResult.CommandStatus += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandStatus);

                        // exit from pipeline, wait for results to return
                        break;
                    }
                    else
                    {
                        // there was something wrong with the command pipeline, let's just continue running the pipeline
                        UpdateUI();
                    }
                }
            }
            catch (System.Exception exception)
            {
                Trace.Message(exception);
            }
        }

        void CurrentCommandResult_CommandStatus(object sender, CommandResultEventArgs e)
        {
            ContextProgressBar.OnSessionStatus(e.Text);
        }

        void CurrentCommandResult_CommandStarted(object sender, CommandResultEventArgs e)
        {
            ContextProgressBar.OnSessionStarted(e.Object);
        }

        void CurrentCommandResult_CommandProgress(object sender, CommandResultEventArgs e)
        {
            ContextProgressBar.OnSessionProgress(e.Param);
        }

        /// <summary>
        /// Detaches from the finished result so its later events no longer reach this context, then
        /// resumes the chain. Unlike ProcessCommandResult, it refreshes the ribbon only once at the
        /// end, not after each synchronous step.
        /// </summary>
        void CurrentCommandResult_CommandFinished(object sender, CommandResultEventArgs e)
        {
            ContextProgressBar.OnSessionFinished(e.Param);

            if (m_CurrentCommandResult != null)
            {
                m_CurrentCommandResult.CommandFinished -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandFinished);
                m_CurrentCommandResult.CommandProgress -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandProgress);
                m_CurrentCommandResult.CommandStarted -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandStarted);
                m_CurrentCommandResult.CommandStatus -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandStatus);
            }

            // run next step in command pipeline
            PluginCommandResult result = null;

            while (!m_CurrentActionChain.IsEmpty())
            {
                m_CurrentActionChain.ExecuteNext(this, out result);

                m_CurrentCommandResult = result;

                if (m_CurrentCommandResult != null)
                {
                    m_CurrentCommandResult.CommandFinished += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandFinished);
                    m_CurrentCommandResult.CommandProgress += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandProgress);
                    m_CurrentCommandResult.CommandStarted += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandStarted);
                    m_CurrentCommandResult.CommandStatus += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandStatus);

                    // exit from pipeline, wait for results to return
                    break;
                }
            }

            // update UI
            UpdateUI();
        }

        /// <summary>
        /// calss TTools command and retrieves output object
        /// </summary>
        /// <param name="command_id"></param>
        /// <param name="cmd_param"></param>
        /// <param name="obj"></param>
        public void ExecuteSelvatroToolsCommand(string command_id, string cmd_param, out Object obj)
        {
            // obj stays null when the lookup in the COM command collection yields null.
            obj = null;

            TToolsCOMLib.CommandsCollection app_cmds = (TToolsCOMLib.CommandsCollection)m_Extension.Application.Commands;
            TToolsCOMLib.SelvatroCommand cmd = (TToolsCOMLib.SelvatroCommand)app_cmds[command_id];
            if (cmd != null)
            {
                cmd.Execute(cmd_param, out obj);
            }
        }

        /// <summary>
        /// checls TTools command execution state
        /// </summary>
        /// <param name="command_id"></param>
        /// <param name="cmd_param"></param>
        public bool CanExecuteSelvatroToolsCommand(string command_id, string cmd_param)
        {
            TToolsCOMLib.CommandsCollection app_cmds = (TToolsCOMLib.CommandsCollection)m_Extension.Application.Commands;
            TToolsCOMLib.SelvatroCommand cmd = (TToolsCOMLib.SelvatroCommand)app_cmds[command_id];
            if (cmd != null)
            {
                // A null lookup reports false.
                return cmd.get_CanExecute(cmd_param);
            }
            return false;
        }

        public Dispatcher Dispatcher
        {
            get
            {
                return m_Dispatcher;
            }
        }

        /// <summary>
        /// disposes this context by freeing all the managed resources
        /// </summary>
        public void Dispose()
        {
            // Handlers are detached only from the result still awaited; finished results were
            // already detached in the finish handler.
            if (m_CurrentCommandResult != null)
            {
                m_CurrentCommandResult.CommandFinished -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandFinished);
                m_CurrentCommandResult.CommandProgress -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandProgress);
                m_CurrentCommandResult.CommandStarted -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandStarted);
                m_CurrentCommandResult.CommandStatus -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandStatus);
            }

            // clean all objects we created
            m_Document = null;
            m_CurrentCommandResult = null;
            m_Extension = null;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// called on any result completion to update ribbon buttons state
        /// </summary>
        private void UpdateUI()
        {
            // Invoke is synchronous: the calling thread waits until UpdateRibbon has run on the
            // context's dispatcher.
            Dispatcher.Invoke(new Action(()=> { m_Extension.UpdateRibbon(); }));
        }

        /// <summary>
        /// return true if context has command in action pipeline
        /// </summary>
        /// <returns></returns>
        public bool HasCommandInAction()
        {
            // True only while actions remain queued; the last action is dequeued before it runs,
            // so while it runs, or while its result is awaited, this returns false.
            return m_CurrentActionChain != null && !m_CurrentActionChain.IsEmpty();
        }
    }

}
