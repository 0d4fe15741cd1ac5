using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AcadHost;
using BraveLix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CADOnPlugin.Tests
{
    /// <summary>
    /// The plug-in loaded by the host stand-in on the test's thread, as acad.exe loads it, with
    /// standard output captured and a Windows Forms message loop pumped on demand.
    /// </summary>
    sealed class HostSession : IDisposable
    {
        public static readonly string UserProfile = Path.Combine(Path.GetTempPath(), "cadon-tests-profile");

        private readonly TextWriter m_console = Console.Out;
        private readonly StringWriter m_output = new StringWriter();
        private bool m_stopped;

        public HostSession(params string[] drawings)
        {
            Directory.CreateDirectory(UserProfile);
            Environment.SetEnvironmentVariable("USERPROFILE", UserProfile);
            Console.SetOut(TextWriter.Synchronized(m_output));
            new Control().CreateControl();
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Host.Start(typeof(PluginExtension).Assembly.Location, drawings);
        }

        public static PluginExtension Extension
        {
            get { return PluginExtension.Instance; }
        }

        public string Output
        {
            get { return m_output.ToString(); }
        }

        /// <summary>Runs a typed command and returns what it printed, before its posted work runs.</summary>
        public string Execute(string line)
        {
            int start = m_output.GetStringBuilder().Length;
            Host.Execute(line);
            return Output.Substring(start);
        }

        /// <summary>Runs a typed command, then lets the work it posted run.</summary>
        public void Run(string line)
        {
            Host.Execute(line);
            Pump();
        }

        public static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>The ribbon as the host's RIBBON command prints it.</summary>
        public string Ribbon()
        {
            Pump();
            return Execute("RIBBON");
        }

        public void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < end)
                Pump();
            Assert.True(condition(), Output);
        }

        /// <summary>Closes the first open form of type T from a timer once it is shown.</summary>
        public static void CloseWhenShown<T>(Action<T> inspect) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (form == null || !form.Visible)
                    return;
                timer.Stop();
                inspect(form);
                form.Close();
            };
            timer.Start();
        }

        public void Stop()
        {
            if (m_stopped)
                return;
            m_stopped = true;
            Pump();
            Host.Stop();
        }

        public void Dispose()
        {
            try
            {
                Stop();
            }
            finally
            {
                Console.SetOut(m_console);
            }
        }
    }
}
