/*
 * Runs enterprise service methods from AutoCAD through an EntServiceAppLib BasicServiceControl.
 * EnterpriseServiceClient owns the control: it connects with an EnterpriseServiceOwner, marshals
 * OnlineChanged back to the creating thread, and exposes status flags that read false instead of
 * throwing. EnterpriseMethodCaller makes one call per instance. Its constructor opens a hidden
 * modal form, the Shown handler invokes the named method by reflection with the form's handle, and
 * a later activation closes the form, which returns control to the constructor.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Threading;

using System.Reflection;

using EntServiceAppLib;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using BraveLix;

namespace BraveLix
{
    internal class EnterpriseMethodCaller
    {
        private EnterpriseServiceClient m_oClient;
        private EnterpriseServiceApplicationCaller m_oCaller;
        private EnterpriseAuxiliaryForm m_form;
        private string m_methodName;
        /// <summary>
        /// Set only after the service method returns. Activated checks it, so an activation raised
        /// before Shown, when nothing has been called yet, does not close the form.
        /// </summary>
        private bool m_bMethodCalled; 

        public EnterpriseMethodCaller(string methodName, EnterpriseServiceClient client)
        {
            m_oClient = client;
            m_oCaller = new EnterpriseServiceApplicationCaller();

            m_methodName = methodName;

            m_form = new EnterpriseAuxiliaryForm();
            m_form.Visible = false;

            m_form.Shown += new EventHandler(OnAuxiliaryFormShown);
            m_form.Activated += new EventHandler(OnAuxiliaryFormActivated);

            // Blocks until OnAuxiliaryFormActivated closes the form, so the whole service call
            // happens inside this modal loop.
            m_form.ShowDialog();
            m_form.Dispose();

        }

        /// <summary>
        /// Same flow, but the caller gets a file path, which switches it from saving the open
        /// drawing to copying that file's folder.
        /// </summary>
        public EnterpriseMethodCaller(string methodName, EnterpriseServiceClient client, string filePath)
        {
            m_oClient = client;
            m_oCaller = new EnterpriseServiceApplicationCaller();
            m_oCaller.FilePath = filePath;

            m_methodName = methodName;

            m_form = new EnterpriseAuxiliaryForm();
            m_form.Visible = false;

            m_form.Shown += new EventHandler(OnAuxiliaryFormShown);
            m_form.Activated += new EventHandler(OnAuxiliaryFormActivated);

            m_form.ShowDialog();
            m_form.Dispose();

        }

        /// <summary>
        /// Same flow. With bDownload true, the caller skips hooking the drawing and reports
        /// projects as unavailable.
        /// </summary>
        public EnterpriseMethodCaller(string methodName, EnterpriseServiceClient client, bool bDownload)
        {
            m_oClient = client;
            m_oCaller = new EnterpriseServiceApplicationCaller();
            m_oCaller.Download = bDownload;

            m_methodName = methodName;

            m_form = new EnterpriseAuxiliaryForm();
            m_form.Visible = false;

            m_form.Shown += new EventHandler(OnAuxiliaryFormShown);
            m_form.Activated += new EventHandler(OnAuxiliaryFormActivated);

            m_form.ShowDialog();
            m_form.Dispose();

        }

        /// <summary>
        /// Runs inside the modal loop, so SynchronizationContext.Current here is the UI context
        /// that the caller later posts saves to.
        /// </summary>
        void OnAuxiliaryFormShown(object sender, EventArgs e)
        {
            //set the main synchronization context
            m_oCaller.Init(SynchronizationContext.Current);

            // Shrinks the form to 1x1 pixels and moves it off-screen, so it stays out of sight
            // while still owning a real window.
            m_form.Width = 1;
            m_form.Height = 1;
            m_form.Left = -100;
            m_form.Top = -100;

            int handle = (int)m_form.Handle;
            CallEnterpriseServiceMethod(m_methodName, handle);

            m_bMethodCalled = true;
        }
        void OnAuxiliaryFormActivated(object sender, EventArgs e)
        {
            if (m_bMethodCalled)
            {
                // Removing a newly built delegate works because delegates compare equal by target
                // and method.
                m_form.Activated -= new EventHandler(OnAuxiliaryFormActivated); //fire only once, otherwise Autocad hangs
                m_bMethodCalled = false;

                // Closing ends ShowDialog, after which the constructor disposes the form.
                m_form.Close();
            }
        }

        /// <summary>
        /// First tries the named method with the handle alone. If that throws for any reason, it
        /// retries with the handle plus the caller object. A retry failure goes to Trace.Message,
        /// and a missing client or control skips the call silently, so the caller never sees an
        /// error.
        /// </summary>
        private void CallEnterpriseServiceMethod(string methodName, int handle)
        {
            try
            {
                if (m_oClient != null && m_oClient.BasicServiceControl != null)
                {
                    try
                    {
                        m_oClient.BasicServiceControl.GetType().InvokeMember(
                                    methodName,
                                    BindingFlags.InvokeMethod,
                                    null,
                                    m_oClient.BasicServiceControl,
                                    new object[] { handle });//it works for C#
                    }
                    catch (Exception ex)
                    {
                        m_oClient.BasicServiceControl.GetType().InvokeMember(
                                    methodName,
                                    BindingFlags.InvokeMethod,
                                    null,
                                    m_oClient.BasicServiceControl,
                                    new object[] { handle, m_oCaller }); //it works for VB.NET
                    }


                }
            }
            catch (System.Exception ex)
            {
                Trace.Message(ex);
            }
        }
    }

    public partial class EnterpriseServiceClient : IDisposable
    {
        public delegate void OnOnlineChangedDelegate(object val);

        private EntServiceAppLib.BasicServiceControl m_oBasicServiceControl;
        private SynchronizationContext m_mainContext;
        private OnOnlineChangedDelegate m_onlineChangedDelegate;

        /// <summary>
        /// Must be created on the main thread: its synchronization context is kept, and online
        /// changes are posted to it.
        /// </summary>
        public EnterpriseServiceClient(string appDir, OnOnlineChangedDelegate onlineChangedDelegate, string ssoCode)
        {
            m_onlineChangedDelegate = onlineChangedDelegate;
            m_mainContext = SynchronizationContext.Current;
            CodeString = ssoCode;

            m_oBasicServiceControl = new EntServiceAppLib.BasicServiceControl();
            m_oBasicServiceControl.OnlineChanged += new OnlineChangedEventHandler(OnOnlineChanged);
            m_oBasicServiceControl.Connect(new EnterpriseServiceOwner(appDir, CodeString));
        }

        /// <summary>
        /// Detaches the handler, disconnects and drops the control. After this, BasicServiceControl
        /// is null and the status properties read false. A second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_oBasicServiceControl != null)
            {
                m_oBasicServiceControl.OnlineChanged -= new OnlineChangedEventHandler(OnOnlineChanged);
                m_oBasicServiceControl.Disconnect();
                m_oBasicServiceControl = null;
            }
            m_onlineChangedDelegate = null;
        }

        /// <summary>
        /// Post queues the work asynchronously on the captured context and returns at once,
        /// whatever thread the control raised the event on.
        /// </summary>
        private void OnOnlineChanged(bool val)
        {
            m_mainContext.Post(new SendOrPostCallback(OnOnlineChangedImpl), val);
        }

        /// <summary>
        /// A posted change can run after Dispose has cleared the delegate, hence the null check.
        /// </summary>
        private void OnOnlineChangedImpl(object val)
        {
            if (m_onlineChangedDelegate != null)
                m_onlineChangedDelegate(val);
        }

        /// <summary>
        /// Any exception, including the null access after Dispose, reads as offline.
        /// </summary>
        public bool Online
        {
            get
            {
                try
                {
                    return m_oBasicServiceControl.IsOnline;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool IsProjectConnected
        {
            get
            {
                try
                {
                    return m_oBasicServiceControl.CurrentProject != null;
                }
                catch
                {
                    return false;
                }

            }
        }

        public EntServiceAppLib.BasicServiceControl BasicServiceControl
        {
            get
            {
                return m_oBasicServiceControl;
            }
        }

        /// <summary>
        /// Asks the control whether module 2 is available; any error reads as no subscription.
        /// </summary>
        public bool HasSubscription
        {
            get
            {
                try
                {
                    return m_oBasicServiceControl.IsModuleAvailable(2);
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// SSO code handed to the owner on connect; it cannot be changed after construction.
        /// </summary>
        public string CodeString { get; private set; }
    }
}
