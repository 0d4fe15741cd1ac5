// Stand-in for the host program, acad.exe: acad.exe PLUGIN.dll [DRAWING...], then typed commands on
// standard input, one a line, each run on the main thread inside a Windows Forms message loop.
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace AcadHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: acad.exe PLUGIN.dll [DRAWING...]");
                return 1;
            }

            // Creating a control installs the Windows Forms synchronization context on this thread.
            Control mainThread = new Control();
            mainThread.CreateControl();
            Host.Start(args[0], args.Skip(1).ToArray());

            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null && !line.Trim().Equals("QUIT", StringComparison.OrdinalIgnoreCase))
                {
                    string command = line;
                    if (command.Trim().Length != 0)
                        mainThread.Invoke(new Action(() => Host.Execute(command)));
                }
                // Pending work finishes first: the host quits once the message queue is idle.
                mainThread.BeginInvoke(new Action(() => Application.Idle += OnIdleQuit));
            });
            reader.IsBackground = true;
            reader.Start();

            Application.Run();
            return 0;
        }

        private static void OnIdleQuit(object sender, EventArgs e)
        {
            // A modal dialog that is still open is pending work too.
            if (Application.OpenForms.Cast<Form>().Any(form => form.Modal))
                return;
            Application.Idle -= OnIdleQuit;
            Host.Stop();
            Application.ExitThread();
        }
    }
}
