// Stand-in for the WPF members of System.Windows (PresentationCore, PresentationFramework) that the plug-in calls.
using System;

namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    /// <summary>Writes the message as a line to standard output; no window is shown.</summary>
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
        }
    }
}
